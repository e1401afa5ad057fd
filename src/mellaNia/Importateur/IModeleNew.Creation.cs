using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using logger;
using LoadResources;
using mellaNia.Utilitaire;
using ralrifen_GestionStock.Metier.BaseSetup;
using ralrifen_GestionStock.Metier.Mouvement;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using RepGestionSQL;
using RepMetier;
using TemplateObjet;
using TemplateObjet.API;
using TemplateObjet.ParamsControl.LocalComportement;

namespace mellaNia.Importateur
{
    public partial class IModeleNew : Extracteur, IModeleRef
    {
        public static string CreationModele(ContexteMetier contextemetier, IModeleNew.StructureModele stModele, bool ModifModele)
        {
            global::System.Collections.Generic.List<string> list = new global::System.Collections.Generic.List<string>();
            global::System.Collections.Generic.List<string> list2 = new global::System.Collections.Generic.List<string>();
            try
            {
                Instructions instructions = new Instructions();
                ForceChampsDefaut(ref stModele.Classification);
                ForceChampsDefaut(ref stModele.Categorie1);
                ForceChampsDefaut(ref stModele.Categorie2);
                ForceChampsDefaut(ref stModele.Categorie3);
                ForceChampsDefaut(ref stModele.Categorie4);
                global::System.Collections.Generic.Dictionary<long?, global::System.Collections.Generic.Dictionary<string, IModeleNew._ITaille>> grilles = IModeleNew.GetGrilles(contextemetier);
                if (grilles == null)
                {
                    return string.Join("<br/>", list);
                }
                else
                {
                    if (IModeleNew.IsNullOrZero(stModele.GrilleTaille.No))
                    {
                        throw new UEG_Exception(16777319, new object[]
                        {
                            LoadPack.Translate("Grille de taille")
                        });
                    }
                    if (stModele.Classification.No == null)
                    {
                        throw new UEG_Exception(16777319, new object[]
                        {
                            LoadPack.Translate("Classification")
                        });
                    }
                    string text2 = "";
                    string text3 = "";
                    if (stModele.Classification.No != 16384L)
                    {
                        contextemetier.SQLReader(string.Format("SELECT no_groupe_taxe, no_etiquette FROM sous_famille WHERE no_sous_famille = '{0}'", stModele.Classification.No), delegate(SQLReaderResult data)
                        {
                            text3 = data.DataReader.IsDBNull(0) ? "" : data.DataReader.GetString(0);
                            text2 = data.DataReader.IsDBNull(1) ? "" : data.DataReader.GetString(1);
                        });
                    }
                    if (text3 == "")
                    {
                        text3 = contextemetier.UserParams.LocalComportement.TaxeDefault;
                        if (text3 == "")
                        {
                            text3 = ((object)contextemetier.SQLReader(string.Format("SELECT no_groupe_taxe FROM (SELECT no_groupe_taxe,  count(*) as cpt FROM sous_famille WHERE no_groupe_taxe is not null GROUP BY no_groupe_taxe) As t ORDER BY cpt  desc LIMIT 1", new object[0])))?.ToString();
                        }
                    }
                    if (text2 == "")
                    {
                        text2 = contextemetier.UserParams.LocalComportement.EtiquetteDefault;
                        if (text2 == "")
                        {
                            text2 = ((object)contextemetier.SQLReader(string.Format("SELECT no_etiquette FROM (SELECT no_etiquette,  count(*) as cpt FROM sous_famille WHERE no_etiquette is not null GROUP BY no_etiquette) As t ORDER BY cpt  desc LIMIT 1", new object[0])))?.ToString();
                        }
                    }
                    if (contextemetier.UserParams.LocalComportement.ForceEtiquette)
                    {
                        text2 = contextemetier.UserParams.LocalComportement.EtiquetteDefault;
                    }
                    if (contextemetier.UserParams.LocalComportement.ForceTaxe)
                    {
                        text3 = contextemetier.UserParams.LocalComportement.TaxeDefault;
                    }
                    if (IModeleNew.IsNullOrZero(stModele.No_Modele))
                    {
                        string text4 = string.Format("m.code_modele = '{0}'", stModele.Code_Modele.Replace("'", "''"));
                        if (stModele.Marque.No != null)
                        {
                            text4 += string.Format(" AND m.No_Marque = '{0}'", stModele.Marque.No);
                        }
                        if (stModele.Categorie1.No != null)
                        {
                            text4 += string.Format(" AND m.no_categorie1 = '{0}'", stModele.Categorie1.No);
                        }
                        if (stModele.Categorie2.No != null)
                        {
                            text4 += string.Format(" AND m.no_categorie2 = '{0}'", stModele.Categorie2.No);
                        }
                        if (stModele.Categorie3.No != null)
                        {
                            text4 += string.Format(" AND m.no_categorie3 = '{0}'", stModele.Categorie3.No);
                        }
                        if (stModele.Categorie4.No != null)
                        {
                            text4 += string.Format(" AND m.no_categorie4 = '{0}'", stModele.Categorie4.No);
                        }
                        if (stModele.Classification.No != null)
                        {
                            text4 += string.Format(" AND m.no_classification = '{0}'", stModele.Classification.No);
                        }
                        stModele.No_Modele = (long?)contextemetier.SQLReader(string.Format("SELECT m.no_modele FROM modele as m WHERE {0}", text4));
                    }
                    if (!IModeleNew.IsNullOrZero(stModele.No_Modele) && IModeleNew.IsNullOrZero(stModele.No_CritMod))
                    {
                        string text5 = string.Format("c.no_modele = '{0}'", stModele.No_Modele);
                        text5 += string.Format(" AND n1.libelle = '{0}' ", RepCommon.StringSQL.AddSlash(stModele.Niveau1.LibellePolaris ?? ""));
                        text5 += string.Format(" AND n2.libelle = '{0}' ", RepCommon.StringSQL.AddSlash(stModele.Niveau2.LibellePolaris ?? ""));
                        text5 += string.Format(" AND n3.libelle = '{0}' ", RepCommon.StringSQL.AddSlash(stModele.Niveau3.LibellePolaris ?? ""));
                        text5 += string.Format(" AND n4.libelle = '{0}' ", RepCommon.StringSQL.AddSlash(stModele.Niveau4.LibellePolaris ?? ""));
                        stModele.No_CritMod = (long?)contextemetier.SQLReader(string.Format("SELECT c.no_critmod FROM critmod as c LEFT JOIN niveau1 as n1 ON(n1.no_niveau1 = c.no_niveau1) LEFT JOIN niveau2 as n2 ON(n2.no_niveau2 = c.no_niveau2) LEFT JOIN niveau3 as n3 ON(n3.no_niveau3 = c.no_niveau3) LEFT JOIN niveau4 as n4 ON(n4.no_niveau4 = c.no_niveau4) WHERE {0}", text5));
                    }
                    MetierModele metierModele;
                    MetierModele.CritMod critmod;
                    if (!IModeleNew.IsNullOrZero(stModele.No_CritMod))
                    {
                        metierModele = MetierModele.LoadFromCritMod(contextemetier, Convert.ToInt64(stModele.No_CritMod), null);
                        critmod = metierModele.GetCritMod((long)stModele.No_CritMod);
                        stModele.No_Modele = metierModele.GetModeleNoModele();
                    }
                    else if (!IModeleNew.IsNullOrZero(stModele.No_Modele))
                    {
                        metierModele = MetierModele.LoadFromModeleOnly(contextemetier, Convert.ToInt64(stModele.No_Modele), false, null);
                        critmod = metierModele.GetCritMod(metierModele.AddCritMod());
                    }
                    else
                    {
                        metierModele = new MetierModele();
                        critmod = metierModele.GetCritMod(metierModele.AddCritMod());
                    }
                    metierModele.SetModeleGrilleTaille(stModele.GrilleTaille != null ? stModele.GrilleTaille.No : null);
                    metierModele.SetModeleSous_Famille((stModele.Classification == null) ? null : new long?(stModele.Classification.No.Value));
                    metierModele.SetModeleCategorie(1, (stModele.Categorie1 == null) ? null : new long?(stModele.Categorie1.No.Value), "");
                    metierModele.SetModeleCategorie(2, (stModele.Categorie2 == null) ? null : new long?(stModele.Categorie2.No.Value), "");
                    metierModele.SetModeleCategorie(3, (stModele.Categorie3 == null) ? null : new long?(stModele.Categorie3.No.Value), "");
                    metierModele.SetModeleCategorie(4, (stModele.Categorie4 == null) ? null : new long?(stModele.Categorie4.No.Value), "");
                    metierModele.SetModeleMarque(new long?(Convert.ToInt64(stModele.Marque?.No)));
                    metierModele.SetModeleLibelle(stModele.LibelleModele);
                    metierModele.SetModeleCode_Modele(stModele.Code_Modele);
                    metierModele.SetModeleGroupeTaxe(new long?(Convert.ToInt64(text3)));
                    metierModele.SetModeleEtiquette(new long?(Convert.ToInt64(text2)));
                    metierModele.SetModeleEcoTaxe(stModele.Ecotaxe);
                    if (metierModele.GetModeleCodeRef() != null)
                    {
                        metierModele.SetModeleCodeRef(stModele.MCodeReg);
                    }
                    if (!string.IsNullOrEmpty(stModele.ZoneModele) && metierModele.GetModeleZonage() != stModele.ZoneModele)
                    {
                        metierModele.SetModeleZonage(stModele.ZoneModele);
                    }
                    metierModele.SetModeleCodeDouane(stModele.CodeDouane);
                    metierModele.SetModelePays((stModele.Pays != null) ? stModele.Pays.No : null);
                    if (stModele.Indices != "")
                    {
                        metierModele.SetModeleEncombrement(Convert.ToInt32(stModele.Indices));
                    }
                    if (stModele.Poids != "")
                    {
                        metierModele.SetModelePoids(Convert.ToInt32(stModele.Poids), UnitePoid.Gramme);
                    }
                    if (stModele.Longueurs != "" && stModele.Largeurs != "" && stModele.Hauteurs != "")
                    {
                        metierModele.SetModeleHauteur(Convert.ToInt32(stModele.Hauteurs), UniteMettre.Centimetre);
                        metierModele.SetModeleLargeur(Convert.ToInt32(stModele.Largeurs), UniteMettre.Centimetre);
                        metierModele.SetModeleLongueur(Convert.ToInt32(stModele.Longueurs), UniteMettre.Centimetre);
                    }
                    for (byte b = 1; b <= stModele.ProprieteModele.Length; b += 1)
                    {
                        if (b > 60)
                        {
                            break;
                        }
                        TypePropriete typePropriete = (TypePropriete)contextemetier.UserParams.GetInt32("ParamsModTypePropriete" + b.ToString());
                        string @string = contextemetier.UserParams.GetString("ParamsModFormulePropriete" + b.ToString());
                        if (typePropriete == TypePropriete.Montant)
                        {
                            string text6 = stModele.ProprieteModele[(int)(b - 1)];
                            metierModele.SetModelePropriete(b, "", false);
                            if (text6 != null && text6 != "" && FormatString.IsNumeric(text6))
                            {
                                text6 = text6.Replace(NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator, "").Trim();
                                text6 = text6.Replace(".", NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);
                                metierModele.SetModelePropriete(b, Convert.ToDecimal(text6).ToString(), false);
                            }
                        }
                        else if (typePropriete == TypePropriete.Caractere || typePropriete == TypePropriete.HTML)
                        {
                            metierModele.SetModelePropriete(b, calculFormule(stModele.ProprieteModele[(int)(b - 1)], @string, stModele), typePropriete == TypePropriete.HTML);
                        }
                        else
                        {
                            metierModele.SetModelePropriete(b, stModele.ProprieteModele[(int)(b - 1)], false);
                        }
                    }
                    if (!string.IsNullOrEmpty(stModele.ZoneCritmod) && critmod.Zonage != stModele.ZoneCritmod)
                    {
                        critmod.SetZonage(stModele.ZoneCritmod);
                    }
                    critmod.SetNoSequencePhoto(ZeroToNull(stModele.No_SequencePhoto));
                    critmod.SetNiveau(1, (stModele.Niveau1 == null) ? null : stModele.Niveau1.No, (stModele.Niveau1 == null) ? "" : (stModele.Niveau1.LibellePolaris ?? ""));
                    critmod.SetNiveau(2, (stModele.Niveau2 == null) ? null : stModele.Niveau2.No, (stModele.Niveau2 == null) ? "" : (stModele.Niveau2.LibellePolaris ?? ""));
                    critmod.SetNiveau(3, (stModele.Niveau3 == null) ? null : stModele.Niveau3.No, (stModele.Niveau3 == null) ? "" : (stModele.Niveau3.LibellePolaris ?? ""));
                    critmod.SetNiveau(4, (stModele.Niveau4 == null) ? null : stModele.Niveau4.No, (stModele.Niveau4 == null) ? "" : (stModele.Niveau4.LibellePolaris ?? ""));
                    critmod.SetLibelle(stModele.LibelleCritere);
                    critmod.SetTag(stModele.TagCritere);
                    critmod.SetCollection(new long?(Convert.ToInt64(stModele.Collection?.No)), "");
                    critmod.SetSaison(new long?(Convert.ToInt64(stModele.Saison?.No)), "");
                    critmod.SetPrixDif(new bool?(stModele.Pm));
                    critmod.SetVrac(stModele.Vrac.GetValueOrDefault());
                    if (critmod.CodeRef != null)
                    {
                        critmod.CodeRef = stModele.CCodeReg;
                    }
                    for (byte b2 = 1; b2 <= stModele.ProprieteCritmod.Length; b2 += 1)
                    {
                        if (b2 > 20)
                        {
                            break;
                        }
                        TypePropriete typePropriete2 = (TypePropriete)contextemetier.UserParams.GetInt32("ParamsCritTypePropriete" + b2.ToString());
                        string string2 = contextemetier.UserParams.GetString("ParamsCritFormulePropriete" + b2.ToString());
                        if (typePropriete2 == TypePropriete.Montant)
                        {
                            string text7 = stModele.ProprieteCritmod[(int)(b2 - 1)];
                            critmod.SetPropriete(b2, "", false);
                            if (text7 != null && text7 != "" && FormatString.IsNumeric(text7))
                            {
                                text7 = text7.Replace(NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator, "").Trim();
                                text7 = text7.Replace(".", NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);
                                critmod.SetPropriete(b2, Convert.ToDecimal(text7).ToString(), false);
                            }
                        }
                        else if (typePropriete2 == TypePropriete.Caractere || typePropriete2 == TypePropriete.HTML)
                        {
                            critmod.SetPropriete(b2, calculFormule(stModele.ProprieteCritmod[(int)(b2 - 1)], string2, stModele), typePropriete2 == TypePropriete.HTML);
                        }
                        else
                        {
                            critmod.SetPropriete(b2, stModele.ProprieteCritmod[(int)(b2 - 1)], false);
                        }
                    }
                    if (!string.IsNullOrEmpty(stModele.GrilleCollis.LibelleFourn))
                    {
                        MetierColis metierColis = MetierColis.LoadFromColisGrilleLibelle(contextemetier, stModele.GrilleCollis.LibelleFourn);
                        critmod.SetNoColisGrille(metierColis.GetColisGrilleNoColisGrille());
                    }
                    else
                    {
                        critmod.SetNoColisGrille(null);
                    }
                    decimal num7 = decimal.MinusOne;
                    decimal num8 = decimal.MinusOne;
                    decimal num9 = decimal.MinusOne;
                    decimal num10 = decimal.MinusOne;
                    TTypeDeCode typeGencodbrut = TTypeDeCode.ean13;
                    bool generationAuto = true;
                    MetierGencod metierGencod = metierModele.AddGencod(contextemetier, true, generationAuto, typeGencodbrut);
                    if (!grilles.ContainsKey(stModele.GrilleTaille.No))
                    {
                        list.Add(LoadPack.StringFormat("La grille de taille du modèle est en quarantaine : {0}", new object[]
                        {
                            IModeleNew.CodageModele(stModele)
                        }));
                        return string.Join("<br/>", list);
                    }
                    else
                    {
                        global::System.Collections.Generic.Dictionary<string, IModeleNew._ITaille> dictionary = grilles[stModele.GrilleTaille.No];
                        foreach (IModeleNew.structureTaille structureTaille in stModele._Tailles.Values)
                        {
                            if (dictionary.ContainsKey(structureTaille.Taille))
                            {
                                if (!string.IsNullOrEmpty(structureTaille.Gencod))
                                {
                                    long? no_Code = metierGencod.AddGencod(critmod, metierModele.GetTaille(Convert.ToInt64(dictionary[structureTaille.Taille].No_LibTaille)), structureTaille.Gencod).No_Code;
                                    if (no_Code == null)
                                    {
                                        ModifModele = true;
                                    }
                                }
                                else
                                {
                                    int num11 = string.IsNullOrEmpty(structureTaille.TailleFour) ? 0 : 1;
                                    if (num11 == 0)
                                    {
                                        foreach (IModeleNew.CdeMagasin cdeMagasin in structureTaille.CdeMagasins)
                                        {
                                            num11 += cdeMagasin.Qte;
                                        }
                                    }
                                    if (num11 > 0)
                                    {
                                        long? no_Code2 = metierGencod.AddGencod(critmod, metierModele.GetTaille(Convert.ToInt64(dictionary[structureTaille.Taille].No_LibTaille)), default(TTypeDeCode)).No_Code;
                                        if (no_Code2 == null)
                                        {
                                            ModifModele = true;
                                        }
                                    }
                                }
                            }
                            if (num7 != decimal.MinusOne && !(num7 == structureTaille.PCF && num8 == structureTaille.Pv && num10 == structureTaille.PA_Reel && num9 == structureTaille.PvHT))
                            {
                                if (!stModele.No_CritMod.HasValue)
                                {
                                    stModele.Pm = true;
                                    critmod.SetPrixDif(new bool?(true));
                                }
                                else if (!critmod.Pm)
                                {
                                    critmod.SetPrixDif(new bool?(true));
                                    ModifModele = true;
                                    stModele.Pm = true;
                                }
                            }
                            decimal? num12 = ZeroToNull(structureTaille.PCF);
                            num7 = num12.HasValue ? num12.GetValueOrDefault() : stModele.PCF.GetValueOrDefault();
                            num12 = ZeroToNull(structureTaille.Pv);
                            num8 = num12.HasValue ? num12.GetValueOrDefault() : stModele.Pv.GetValueOrDefault();
                            num12 = ZeroToNull(structureTaille.PvHT);
                            num9 = num12.HasValue ? num12.GetValueOrDefault() : stModele.PvHT.GetValueOrDefault();
                            num12 = ZeroToNull(structureTaille.PA_Reel);
                            num10 = num12.HasValue ? num12.GetValueOrDefault() : stModele.PA_Reel.GetValueOrDefault();
                        }
                        global::System.Collections.Generic.List<long> list3 = new global::System.Collections.Generic.List<long>();
                        if (stModele.NoMagasins.Count > 0)
                        {
                            global::System.Collections.Generic.List<long> collection = Enumerable.ToList<long>(Enumerable.Select<IModeleNew.GroupRef, long>(stModele.NoMagasins, (IModeleNew.GroupRef x) => x.No.Value));
                            list3.AddRange(collection);
                        }
                        else
                        {
                            list3.Add(Convert.ToInt64(contextemetier.RepNoMagasin));
                        }
                        bool flag = false;
                        using (global::System.Collections.Generic.IEnumerator<long> enumerator2 = list3.GetEnumerator())
                        {
                            while (enumerator2.MoveNext())
                            {
                                long o_MagasinUnique = enumerator2.Current;
                                global::System.Collections.Generic.Dictionary<string, int> dictionary2 = new global::System.Collections.Generic.Dictionary<string, int>();
                                decimal num13 = default(decimal);
                                decimal r_pcf = default(decimal);
                                decimal g_pv = default(decimal);
                                decimal r_PvHT = default(decimal);
                                bool test = false;
                                if (stModele.No_CritMod != null)
                                {
                                    if (!stModele.Pm)
                                    {
                                        contextemetier.SQLReader(string.Format("SELECT a.pa_hc, a.pa, a.pva, a.pamp, a.pvaht FROM article AS a WHERE a.no_critmod = '{0}' AND a.no_magasin = '{1}' LIMIT 1", stModele.No_CritMod, o_MagasinUnique), delegate(SQLReaderResult data)
                                        {
                                            test = true;
                                            r_pcf = data.DataReader.GetDecimal(0);
                                            num13 = data.DataReader.GetDecimal(1);
                                            g_pv = data.DataReader.GetDecimal(2);
                                            data.DataReader.GetDecimal(3);
                                            r_PvHT = data.DataReader.GetDecimal(4);
                                        });
                                    }
                                    contextemetier.SQLReader(string.Format("SELECT DISTINCT a.no_libtaille, a.qsm FROM article AS a WHERE a.no_critmod = '{0}' AND a.no_magasin = '{1}'", stModele.No_CritMod, o_MagasinUnique), delegate(SQLReaderResult data)
                                    {
                                        dictionary2.Add(data.DataReader.GetString(0), data.DataReader.GetInt32(1));
                                    });
                                }
                                foreach (IModeleNew.structureTaille structureTaille2 in stModele._Tailles.Values)
                                {
                                    decimal? nullable;
                                    if (!test)
                                    {
                                        nullable = ZeroToNull(structureTaille2.PA_Reel);
                                        num13 = (nullable != null) ? nullable.GetValueOrDefault() : stModele.PA_Reel.GetValueOrDefault();
                                        nullable = ZeroToNull(structureTaille2.PCF);
                                        r_pcf = (nullable != null) ? nullable.GetValueOrDefault() : stModele.PCF.GetValueOrDefault();
                                        nullable = ZeroToNull(structureTaille2.Pv);
                                        g_pv = (nullable != null) ? nullable.GetValueOrDefault() : stModele.Pv.GetValueOrDefault();
                                        nullable = ZeroToNull(structureTaille2.PvHT);
                                        r_PvHT = (nullable != null) ? nullable.GetValueOrDefault() : stModele.PvHT.GetValueOrDefault();
                                    }
                                    if (dictionary.ContainsKey(structureTaille2.Taille))
                                    {
                                        if (!dictionary2.ContainsKey(dictionary[structureTaille2.Taille].No_LibTaille) || (!stModele.Pm && ModifModele != false))
                                        {
                                            critmod.AddArticle(contextemetier, Convert.ToInt64(o_MagasinUnique), Convert.ToInt64(dictionary[structureTaille2.Taille].No_LibTaille), new decimal?(r_pcf), new decimal?(num13), new decimal?(g_pv), new decimal?(r_PvHT));
                                            flag = true;
                                            if (g_pv == decimal.Zero && r_PvHT == decimal.Zero)
                                            {
                                                list.Add(LoadPack.StringFormat("La taille ({0}) pour le modèle ({1}) a un prix de vente à 0", new object[]
                                                {
                                                    structureTaille2.Taille,
                                                    IModeleNew.CodageModele(stModele)
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        list.Add(LoadPack.StringFormat("La taille ({0}) n'existe pas pour le modèle ({1})", new object[]
                                        {
                                            structureTaille2.Taille,
                                            IModeleNew.CodageModele(stModele)
                                        }));
                                    }
                                }
                            }
                        }
                        contextemetier.Transaction(true).EvCloture += delegate(object sender, ContexteMetier.ContextEventCommitArgs e)
                        {
                            stModele.No_CritMod = critmod.No_CritMod;
                            stModele.No_Modele = metierModele.GetModeleNoModele();
                            stModele.DejaImporter = true;
                            if (stModele.No_CritMod != null)
                            {
                                IModeleNew.DispoModele(contextemetier, stModele, grilles);
                            }
                        };
                        Instructions obj = new Instructions();
                        if (ModifModele | flag)
                        {
                            list2.Add(LoadPack.StringFormat("{1} de : {0}", new object[]
                            {
                                IModeleNew.CodageModele(stModele),
                                flag ? "Importation" : "Modification"
                            }));
                            ((CMetier)metierModele).Sauvegarde(contextemetier, true);
                        }
                        obj.Add(instructions);
                        if (obj.Count > 0)
                        {
                            contextemetier.SendToReplicateur(obj, RepCommon.Constantes.RepPriorities.Normal, RepCommon.Constantes.JobTypes.Replication, null, false);
                        }
                        contextemetier.Commit();
                    }
                }
            }
            catch (CancelException)
            {
                list.Clear();
                contextemetier.RollBack();
            }
            catch (Exception ex)
            {
                list.Add(LoadPack.StringFormat("Erreur d'importation de : {0}", new object[]
                {
                    IModeleNew.CodageModele(stModele)
                }));
                IModeleNew.WriteException(ex, list);
                contextemetier.RollBack();
            }
            finally
            {
                using (global::System.Collections.Generic.IEnumerator<string> enumerator = list2.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        string arg = enumerator.Current;
                        contextemetier.Logs.Info(arg, new object[]
                        {
                        });
                    }
                }
                using (global::System.Collections.Generic.IEnumerator<string> enumerator2 = list.GetEnumerator())
                {
                    while (enumerator2.MoveNext())
                    {
                        string arg2 = enumerator2.Current;
                        contextemetier.Logs.Warning(arg2, new object[]
                        {
                        });
                    }
                }
            }
            return string.Join("<br/>", list);
        }
    }
}
