/*
 * Imports one model record into the stock database and returns any errors joined with "<br/>", or
 * an empty string when there are none. It first validates the size grid and classification and
 * works out the tax group and label numbers. It then finds or creates the model and its criteria
 * variant (critmod) and copies fields and numbered properties onto them. A first pass over the
 * sizes adds barcodes and detects differing prices, and a second pass adds one article per store
 * and size. Finally it saves, sends replication instructions and commits, with a close handler
 * that writes the new numbers back into stModele.
 */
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
        /// <summary>
        /// ModifModele is a by-value flag. It is also set locally when a barcode insert returns no
        /// code or when prices turn out to differ on an existing critmod, and it then decides
        /// whether the model is saved and whether existing sizes get articles again.
        /// </summary>
        public static string CreationModele(ContexteMetier contextemetier, StructureModele stModele, bool ModifModele)
        {
            // Errors are both returned and logged as warnings in the finally block. Messages are
            // only logged, as info.
            List<string> erreurs = new List<string>();
            List<string> messages = new List<string>();
            try
            {
                Instructions instructions = new Instructions();
                // Each entry is passed by ref so the helper can replace it before the No values
                // are read below.
                ForceChampsDefaut(ref stModele.Classification);
                ForceChampsDefaut(ref stModele.Categorie1);
                ForceChampsDefaut(ref stModele.Categorie2);
                ForceChampsDefaut(ref stModele.Categorie3);
                ForceChampsDefaut(ref stModele.Categorie4);
                // Grids are keyed by grid number, and each one maps a size label to its size. A
                // null result returns at once, and because erreurs is still empty at that point
                // the caller gets an empty string.
                Dictionary<long?, Dictionary<string, _ITaille>> grilles = GetGrilles(contextemetier);
                if (grilles == null)
                {
                    return string.Join("<br/>", erreurs);
                }
                else
                {
                    // A missing or zero grid number raises UEG_Exception. The general catch turns
                    // that into an import error for this model and rolls back.
                    if (IsNullOrZero(stModele.GrilleTaille.No))
                    {
                        throw new UEG_Exception(16777319, new object[]
                        {
                            LoadPack.Translate("Grille de taille")
                        });
                    }
                    // Unlike the grid, only null is rejected here, so a zero classification number
                    // passes.
                    if (stModele.Classification.No == null)
                    {
                        throw new UEG_Exception(16777319, new object[]
                        {
                            LoadPack.Translate("Classification")
                        });
                    }
                    string noEtiquette = "";
                    string noGroupeTaxe = "";
                    // For the default classification no lookup runs, so both values stay empty and
                    // go through the fallbacks below.
                    if (stModele.Classification.No != Defaut)
                    {
                        // The callback fills both values from the sous_famille row, and a DB null
                        // becomes an empty string. If the callback does not run, both values stay
                        // empty.
                        contextemetier.SQLReader(string.Format("SELECT no_groupe_taxe, no_etiquette FROM sous_famille WHERE no_sous_famille = '{0}'", stModele.Classification.No), delegate(SQLReaderResult data)
                        {
                            noGroupeTaxe = data.DataReader.IsDBNull(0) ? "" : data.DataReader.GetString(0);
                            noEtiquette = data.DataReader.IsDBNull(1) ? "" : data.DataReader.GetString(1);
                        });
                    }
                    // The tax group is resolved in this order: the sub-family's value, then the
                    // user's TaxeDefault, then the group most often used across sous_famille. For
                    // example, if groups 3, 3 and 5 are in use, group 3 is picked.
                    if (noGroupeTaxe == "")
                    {
                        noGroupeTaxe = contextemetier.UserParams.LocalComportement.TaxeDefault;
                        if (noGroupeTaxe == "")
                        {
                            // When the query finds nothing, ?.ToString() gives null, and
                            // Convert.ToInt64 further down turns that into 0.
                            noGroupeTaxe = contextemetier.SQLReader("SELECT no_groupe_taxe FROM (SELECT no_groupe_taxe,  count(*) as cpt FROM sous_famille WHERE no_groupe_taxe is not null GROUP BY no_groupe_taxe) As t ORDER BY cpt  desc LIMIT 1")?.ToString();
                        }
                    }
                    // The label number uses the same three-step fallback as the tax group.
                    if (noEtiquette == "")
                    {
                        noEtiquette = contextemetier.UserParams.LocalComportement.EtiquetteDefault;
                        if (noEtiquette == "")
                        {
                            noEtiquette = contextemetier.SQLReader("SELECT no_etiquette FROM (SELECT no_etiquette,  count(*) as cpt FROM sous_famille WHERE no_etiquette is not null GROUP BY no_etiquette) As t ORDER BY cpt  desc LIMIT 1")?.ToString();
                        }
                    }
                    // The Force flags replace whatever was found above with the user defaults,
                    // even a value read from the sub-family.
                    if (contextemetier.UserParams.LocalComportement.ForceEtiquette)
                    {
                        noEtiquette = contextemetier.UserParams.LocalComportement.EtiquetteDefault;
                    }
                    if (contextemetier.UserParams.LocalComportement.ForceTaxe)
                    {
                        noGroupeTaxe = contextemetier.UserParams.LocalComportement.TaxeDefault;
                    }
                    // With no model number, the model is looked up by its code, with single quotes
                    // doubled. Brand, each category and the classification are added to the filter
                    // only when they are non-null.
                    if (IsNullOrZero(stModele.No_Modele))
                    {
                        string critereModele = string.Format("m.code_modele = '{0}'", stModele.Code_Modele.Replace("'", "''"));
                        if (stModele.Marque.No != null)
                        {
                            critereModele += string.Format(" AND m.No_Marque = '{0}'", stModele.Marque.No);
                        }
                        if (stModele.Categorie1.No != null)
                        {
                            critereModele += string.Format(" AND m.no_categorie1 = '{0}'", stModele.Categorie1.No);
                        }
                        if (stModele.Categorie2.No != null)
                        {
                            critereModele += string.Format(" AND m.no_categorie2 = '{0}'", stModele.Categorie2.No);
                        }
                        if (stModele.Categorie3.No != null)
                        {
                            critereModele += string.Format(" AND m.no_categorie3 = '{0}'", stModele.Categorie3.No);
                        }
                        if (stModele.Categorie4.No != null)
                        {
                            critereModele += string.Format(" AND m.no_categorie4 = '{0}'", stModele.Categorie4.No);
                        }
                        if (stModele.Classification.No != null)
                        {
                            critereModele += string.Format(" AND m.no_classification = '{0}'", stModele.Classification.No);
                        }
                        stModele.No_Modele = (long?)contextemetier.SQLReader(string.Format("SELECT m.no_modele FROM modele as m WHERE {0}", critereModele));
                    }
                    // Once the model is known, a critmod is searched whose four level labels match
                    // the input. A null label is compared as an empty string.
                    if (!IsNullOrZero(stModele.No_Modele) && IsNullOrZero(stModele.No_CritMod))
                    {
                        string critereCritMod = string.Format("c.no_modele = '{0}'", stModele.No_Modele);
                        critereCritMod += string.Format(" AND n1.libelle = '{0}' ", RepCommon.StringSQL.AddSlash(stModele.Niveau1.LibellePolaris ?? ""));
                        critereCritMod += string.Format(" AND n2.libelle = '{0}' ", RepCommon.StringSQL.AddSlash(stModele.Niveau2.LibellePolaris ?? ""));
                        critereCritMod += string.Format(" AND n3.libelle = '{0}' ", RepCommon.StringSQL.AddSlash(stModele.Niveau3.LibellePolaris ?? ""));
                        critereCritMod += string.Format(" AND n4.libelle = '{0}' ", RepCommon.StringSQL.AddSlash(stModele.Niveau4.LibellePolaris ?? ""));
                        stModele.No_CritMod = (long?)contextemetier.SQLReader(string.Format("SELECT c.no_critmod FROM critmod as c LEFT JOIN niveau1 as n1 ON(n1.no_niveau1 = c.no_niveau1) LEFT JOIN niveau2 as n2 ON(n2.no_niveau2 = c.no_niveau2) LEFT JOIN niveau3 as n3 ON(n3.no_niveau3 = c.no_niveau3) LEFT JOIN niveau4 as n4 ON(n4.no_niveau4 = c.no_niveau4) WHERE {0}", critereCritMod));
                    }
                    MetierModele metierModele;
                    MetierModele.CritMod critmod;
                    // There are three cases. A known critmod loads its model and refreshes
                    // No_Modele from it. A known model alone is loaded and gets a new critmod.
                    // With neither, a new model is built with one new critmod.
                    if (!IsNullOrZero(stModele.No_CritMod))
                    {
                        metierModele = MetierModele.LoadFromCritMod(contextemetier, Convert.ToInt64(stModele.No_CritMod), null);
                        critmod = metierModele.GetCritMod((long)stModele.No_CritMod);
                        stModele.No_Modele = metierModele.GetModeleNoModele();
                    }
                    else if (!IsNullOrZero(stModele.No_Modele))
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
                    // The .Value calls throw when a category or classification number is null, and
                    // the general catch then reports an import error.
                    metierModele.SetModeleSous_Famille((stModele.Classification == null) ? null : stModele.Classification.No.Value);
                    metierModele.SetModeleCategorie(1, (stModele.Categorie1 == null) ? null : stModele.Categorie1.No.Value, "");
                    metierModele.SetModeleCategorie(2, (stModele.Categorie2 == null) ? null : stModele.Categorie2.No.Value, "");
                    metierModele.SetModeleCategorie(3, (stModele.Categorie3 == null) ? null : stModele.Categorie3.No.Value, "");
                    metierModele.SetModeleCategorie(4, (stModele.Categorie4 == null) ? null : stModele.Categorie4.No.Value, "");
                    // A missing brand becomes 0 through Convert.ToInt64(null). The same holds for
                    // collection and season further down.
                    metierModele.SetModeleMarque(Convert.ToInt64(stModele.Marque?.No));
                    metierModele.SetModeleLibelle(stModele.LibelleModele);
                    metierModele.SetModeleCode_Modele(stModele.Code_Modele);
                    // The tax group and label strings are converted here, so any non-numeric text
                    // throws into the general catch.
                    metierModele.SetModeleGroupeTaxe(Convert.ToInt64(noGroupeTaxe));
                    metierModele.SetModeleEtiquette(Convert.ToInt64(noEtiquette));
                    metierModele.SetModeleEcoTaxe(stModele.Ecotaxe);
                    // The regulatory code is overwritten only when the model already has one.
                    if (metierModele.GetModeleCodeRef() != null)
                    {
                        metierModele.SetModeleCodeRef(stModele.MCodeReg);
                    }
                    // The zone is replaced only by a non-empty value that differs from the current
                    // one.
                    if (!string.IsNullOrEmpty(stModele.ZoneModele) && metierModele.GetModeleZonage() != stModele.ZoneModele)
                    {
                        metierModele.SetModeleZonage(stModele.ZoneModele);
                    }
                    metierModele.SetModeleCodeDouane(stModele.CodeDouane);
                    metierModele.SetModelePays((stModele.Pays != null) ? stModele.Pays.No : null);
                    // An empty string skips the setter. Null passes this test and converts to 0,
                    // and non-numeric text throws.
                    if (stModele.Indices != "")
                    {
                        metierModele.SetModeleEncombrement(Convert.ToInt32(stModele.Indices));
                    }
                    if (stModele.Poids != "")
                    {
                        metierModele.SetModelePoids(Convert.ToInt32(stModele.Poids), UnitePoid.Gramme);
                    }
                    // Dimensions are set only when all three are present, and they are stored in
                    // centimetres.
                    if (stModele.Longueurs != "" && stModele.Largeurs != "" && stModele.Hauteurs != "")
                    {
                        metierModele.SetModeleHauteur(Convert.ToInt32(stModele.Hauteurs), UniteMettre.Centimetre);
                        metierModele.SetModeleLargeur(Convert.ToInt32(stModele.Largeurs), UniteMettre.Centimetre);
                        metierModele.SetModeleLongueur(Convert.ToInt32(stModele.Longueurs), UniteMettre.Centimetre);
                    }
                    // Properties are numbered from 1 and capped at 60. The type and formula for
                    // number b come from the user parameters ParamsModTypePropriete{b} and
                    // ParamsModFormulePropriete{b}.
                    for (byte b = 1; b <= stModele.ProprieteModele.Length; b += 1)
                    {
                        if (b > 60)
                        {
                            break;
                        }
                        TypePropriete typePropriete = (TypePropriete)contextemetier.UserParams.GetInt32("ParamsModTypePropriete" + b.ToString());
                        string formule = contextemetier.UserParams.GetString("ParamsModFormulePropriete" + b.ToString());
                        // An amount is first cleared and is set again only when it is numeric. For
                        // example, with a space as group separator and a comma as decimal
                        // separator, "1 234.50" becomes "1234.50", then "1234,50", then 1234.50.
                        if (typePropriete == TypePropriete.Montant)
                        {
                            string montant = stModele.ProprieteModele[b - 1];
                            metierModele.SetModelePropriete(b, "", false);
                            if (montant != null && montant != "" && FormatString.IsNumeric(montant))
                            {
                                montant = montant.Replace(NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator, "").Trim();
                                montant = montant.Replace(".", NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);
                                metierModele.SetModelePropriete(b, Convert.ToDecimal(montant).ToString(), false);
                            }
                        }
                        else if (typePropriete == TypePropriete.Caractere || typePropriete == TypePropriete.HTML)
                        {
                            metierModele.SetModelePropriete(b, calculFormule(stModele.ProprieteModele[b - 1], formule, stModele), typePropriete == TypePropriete.HTML);
                        }
                        else
                        {
                            metierModele.SetModelePropriete(b, stModele.ProprieteModele[b - 1], false);
                        }
                    }
                    // The critmod zone follows the same rule as the model zone: it changes only
                    // for a non-empty, different value.
                    if (!string.IsNullOrEmpty(stModele.ZoneCritmod) && critmod.Zonage != stModele.ZoneCritmod)
                    {
                        critmod.SetZonage(stModele.ZoneCritmod);
                    }
                    critmod.SetNoSequencePhoto(ZeroToNull(stModele.No_SequencePhoto));
                    // A null level gives a null number and an empty label.
                    critmod.SetNiveau(1, (stModele.Niveau1 == null) ? null : stModele.Niveau1.No, (stModele.Niveau1 == null) ? "" : (stModele.Niveau1.LibellePolaris ?? ""));
                    critmod.SetNiveau(2, (stModele.Niveau2 == null) ? null : stModele.Niveau2.No, (stModele.Niveau2 == null) ? "" : (stModele.Niveau2.LibellePolaris ?? ""));
                    critmod.SetNiveau(3, (stModele.Niveau3 == null) ? null : stModele.Niveau3.No, (stModele.Niveau3 == null) ? "" : (stModele.Niveau3.LibellePolaris ?? ""));
                    critmod.SetNiveau(4, (stModele.Niveau4 == null) ? null : stModele.Niveau4.No, (stModele.Niveau4 == null) ? "" : (stModele.Niveau4.LibellePolaris ?? ""));
                    critmod.SetLibelle(stModele.LibelleCritere);
                    critmod.SetTag(stModele.TagCritere);
                    critmod.SetCollection(Convert.ToInt64(stModele.Collection?.No), "");
                    critmod.SetSaison(Convert.ToInt64(stModele.Saison?.No), "");
                    critmod.SetPrixDif(stModele.Pm);
                    critmod.SetVrac(stModele.Vrac.GetValueOrDefault());
                    // As with the model, CodeRef is replaced only when the critmod already has
                    // one.
                    if (critmod.CodeRef != null)
                    {
                        critmod.CodeRef = stModele.CCodeReg;
                    }
                    // Critmod properties use the same rules as model properties, but are capped at
                    // 20 and use the ParamsCrit parameter keys.
                    for (byte b2 = 1; b2 <= stModele.ProprieteCritmod.Length; b2 += 1)
                    {
                        if (b2 > 20)
                        {
                            break;
                        }
                        TypePropriete typePropriete = (TypePropriete)contextemetier.UserParams.GetInt32("ParamsCritTypePropriete" + b2.ToString());
                        string formule = contextemetier.UserParams.GetString("ParamsCritFormulePropriete" + b2.ToString());
                        if (typePropriete == TypePropriete.Montant)
                        {
                            string montant = stModele.ProprieteCritmod[b2 - 1];
                            critmod.SetPropriete(b2, "", false);
                            if (montant != null && montant != "" && FormatString.IsNumeric(montant))
                            {
                                montant = montant.Replace(NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator, "").Trim();
                                montant = montant.Replace(".", NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);
                                critmod.SetPropriete(b2, Convert.ToDecimal(montant).ToString(), false);
                            }
                        }
                        else if (typePropriete == TypePropriete.Caractere || typePropriete == TypePropriete.HTML)
                        {
                            critmod.SetPropriete(b2, calculFormule(stModele.ProprieteCritmod[b2 - 1], formule, stModele), typePropriete == TypePropriete.HTML);
                        }
                        else
                        {
                            critmod.SetPropriete(b2, stModele.ProprieteCritmod[b2 - 1], false);
                        }
                    }
                    // The package grid is looked up by its supplier label, and it is cleared when
                    // no label is given.
                    if (!string.IsNullOrEmpty(stModele.GrilleCollis.LibelleFourn))
                    {
                        MetierColis metierColis = MetierColis.LoadFromColisGrilleLibelle(contextemetier, stModele.GrilleCollis.LibelleFourn);
                        critmod.SetNoColisGrille(metierColis.GetColisGrilleNoColisGrille());
                    }
                    else
                    {
                        critmod.SetNoColisGrille(null);
                    }
                    // MinusOne marks "no previous size yet", so the first size never triggers the
                    // price comparison.
                    decimal pcf = decimal.MinusOne;
                    decimal pv = decimal.MinusOne;
                    decimal pvHT = decimal.MinusOne;
                    decimal paReel = decimal.MinusOne;
                    TTypeDeCode typeGencodbrut = TTypeDeCode.ean13;
                    bool generationAuto = true;
                    // One barcode helper is created with automatic EAN-13 generation and is reused
                    // for every size.
                    MetierGencod metierGencod = metierModele.AddGencod(contextemetier, true, generationAuto, typeGencodbrut);
                    // A grid that is absent from grilles is reported as quarantined. The method
                    // then returns before any save, replication or commit.
                    if (!grilles.ContainsKey(stModele.GrilleTaille.No))
                    {
                        erreurs.Add(LoadPack.StringFormat("La grille de taille du modèle est en quarantaine : {0}", CodageModele(stModele)));
                        return string.Join("<br/>", erreurs);
                    }
                    else
                    {
                        Dictionary<string, _ITaille> tailles = grilles[stModele.GrilleTaille.No];
                        // This first pass over the sizes adds barcodes and detects whether the
                        // sizes carry different prices. Sizes that are not in the grid are skipped
                        // here.
                        foreach (structureTaille structureTaille in stModele._Tailles.Values)
                        {
                            if (tailles.ContainsKey(structureTaille.Taille))
                            {
                                // A supplied barcode is added as given. A null No_Code marks the
                                // model as modified.
                                if (!string.IsNullOrEmpty(structureTaille.Gencod))
                                {
                                    long? no_Code = metierGencod.AddGencod(critmod, metierModele.GetTaille(Convert.ToInt64(tailles[structureTaille.Taille].No_LibTaille)), structureTaille.Gencod).No_Code;
                                    if (no_Code == null)
                                    {
                                        ModifModele = true;
                                    }
                                }
                                else
                                {
                                    // Without a barcode, a code is generated only when there is a
                                    // supplier size or the store orders total above zero. For
                                    // example, orders of 2 and 3 give qte 5, so a code is
                                    // generated.
                                    int qte = string.IsNullOrEmpty(structureTaille.TailleFour) ? 0 : 1;
                                    if (qte == 0)
                                    {
                                        foreach (CdeMagasin cdeMagasin in structureTaille.CdeMagasins)
                                        {
                                            qte += cdeMagasin.Qte;
                                        }
                                    }
                                    if (qte > 0)
                                    {
                                        long? no_Code2 = metierGencod.AddGencod(critmod, metierModele.GetTaille(Convert.ToInt64(tailles[structureTaille.Taille].No_LibTaille)), default(TTypeDeCode)).No_Code;
                                        if (no_Code2 == null)
                                        {
                                            ModifModele = true;
                                        }
                                    }
                                }
                            }
                            // This size's raw prices are compared with the previous size's
                            // resolved prices, and any difference turns on differentiated pricing
                            // (Pm). On an existing critmod that was not already Pm, this also sets
                            // ModifModele.
                            if (pcf != decimal.MinusOne && !(pcf == structureTaille.PCF && pv == structureTaille.Pv && paReel == structureTaille.PA_Reel && pvHT == structureTaille.PvHT))
                            {
                                if (!stModele.No_CritMod.HasValue)
                                {
                                    stModele.Pm = true;
                                    critmod.SetPrixDif(true);
                                }
                                else if (!critmod.Pm)
                                {
                                    critmod.SetPrixDif(true);
                                    ModifModele = true;
                                    stModele.Pm = true;
                                }
                            }
                            // A zero size price falls back to the model price. For example, a size
                            // Pv of 0 with a model Pv of 25 gives pv = 25 for the next comparison.
                            decimal? prix = ZeroToNull(structureTaille.PCF);
                            pcf = prix.HasValue ? prix.GetValueOrDefault() : stModele.PCF.GetValueOrDefault();
                            prix = ZeroToNull(structureTaille.Pv);
                            pv = prix.HasValue ? prix.GetValueOrDefault() : stModele.Pv.GetValueOrDefault();
                            prix = ZeroToNull(structureTaille.PvHT);
                            pvHT = prix.HasValue ? prix.GetValueOrDefault() : stModele.PvHT.GetValueOrDefault();
                            prix = ZeroToNull(structureTaille.PA_Reel);
                            paReel = prix.HasValue ? prix.GetValueOrDefault() : stModele.PA_Reel.GetValueOrDefault();
                        }
                        // Articles go to the listed stores, or to the context's own store when
                        // none are listed.
                        List<long> magasins = new List<long>();
                        if (stModele.NoMagasins.Count > 0)
                        {
                            magasins.AddRange(stModele.NoMagasins.Select(x => x.No.Value));
                        }
                        else
                        {
                            magasins.Add(Convert.ToInt64(contextemetier.RepNoMagasin));
                        }
                        bool articleAjoute = false;
                        foreach (long no_Magasin in magasins)
                        {
                            Dictionary<string, int> taillesExistantes = new Dictionary<string, int>();
                            decimal r_pa = default(decimal);
                            decimal r_pcf = default(decimal);
                            decimal g_pv = default(decimal);
                            decimal r_PvHT = default(decimal);
                            bool prixLus = false;
                            // For an existing critmod without differentiated prices, the prices of
                            // any one article in the store are reused for every size. prixLus
                            // stays false when no row is read.
                            if (stModele.No_CritMod != null)
                            {
                                if (!stModele.Pm)
                                {
                                    contextemetier.SQLReader(string.Format("SELECT a.pa_hc, a.pa, a.pva, a.pamp, a.pvaht FROM article AS a WHERE a.no_critmod = '{0}' AND a.no_magasin = '{1}' LIMIT 1", stModele.No_CritMod, no_Magasin), delegate(SQLReaderResult data)
                                    {
                                        prixLus = true;
                                        r_pcf = data.DataReader.GetDecimal(0);
                                        r_pa = data.DataReader.GetDecimal(1);
                                        g_pv = data.DataReader.GetDecimal(2);
                                        data.DataReader.GetDecimal(3);
                                        r_PvHT = data.DataReader.GetDecimal(4);
                                    });
                                }
                                // This records the size numbers that already have an article in
                                // this store, and the stored value is the article's qsm.
                                contextemetier.SQLReader(string.Format("SELECT DISTINCT a.no_libtaille, a.qsm FROM article AS a WHERE a.no_critmod = '{0}' AND a.no_magasin = '{1}'", stModele.No_CritMod, no_Magasin), delegate(SQLReaderResult data)
                                {
                                    taillesExistantes.Add(data.DataReader.GetString(0), data.DataReader.GetInt32(1));
                                });
                            }
                            foreach (structureTaille structureTaille2 in stModele._Tailles.Values)
                            {
                                decimal? prix;
                                // When no prices were read from the database, each size uses its
                                // own prices, with a fallback to the model's price for zero
                                // values.
                                if (!prixLus)
                                {
                                    prix = ZeroToNull(structureTaille2.PA_Reel);
                                    r_pa = (prix != null) ? prix.GetValueOrDefault() : stModele.PA_Reel.GetValueOrDefault();
                                    prix = ZeroToNull(structureTaille2.PCF);
                                    r_pcf = (prix != null) ? prix.GetValueOrDefault() : stModele.PCF.GetValueOrDefault();
                                    prix = ZeroToNull(structureTaille2.Pv);
                                    g_pv = (prix != null) ? prix.GetValueOrDefault() : stModele.Pv.GetValueOrDefault();
                                    prix = ZeroToNull(structureTaille2.PvHT);
                                    r_PvHT = (prix != null) ? prix.GetValueOrDefault() : stModele.PvHT.GetValueOrDefault();
                                }
                                if (tailles.ContainsKey(structureTaille2.Taille))
                                {
                                    // An article is added for a size new to this store. It is also
                                    // added for sizes already present when prices are not
                                    // differentiated and the model was marked modified.
                                    if (!taillesExistantes.ContainsKey(tailles[structureTaille2.Taille].No_LibTaille) || (!stModele.Pm && ModifModele != false))
                                    {
                                        critmod.AddArticle(contextemetier, Convert.ToInt64(no_Magasin), Convert.ToInt64(tailles[structureTaille2.Taille].No_LibTaille), r_pcf, r_pa, g_pv, r_PvHT);
                                        articleAjoute = true;
                                        // A size whose selling price and pre-tax selling price are
                                        // both zero is still added, but a warning is recorded.
                                        if (g_pv == decimal.Zero && r_PvHT == decimal.Zero)
                                        {
                                            erreurs.Add(LoadPack.StringFormat("La taille ({0}) pour le modèle ({1}) a un prix de vente à 0", structureTaille2.Taille, CodageModele(stModele)));
                                        }
                                    }
                                }
                                else
                                {
                                    // A size missing from the grid is reported, and the import
                                    // continues with the other sizes.
                                    erreurs.Add(LoadPack.StringFormat("La taille ({0}) n'existe pas pour le modèle ({1})", structureTaille2.Taille, CodageModele(stModele)));
                                }
                            }
                        }
                        // This handler is registered before Commit. It copies the saved critmod
                        // and model numbers back into stModele and marks the model imported, and
                        // DispoModele runs only when a critmod number exists.
                        contextemetier.Transaction(true).EvCloture += delegate(object sender, ContexteMetier.ContextEventCommitArgs e)
                        {
                            stModele.No_CritMod = critmod.No_CritMod;
                            stModele.No_Modele = metierModele.GetModeleNoModele();
                            stModele.DejaImporter = true;
                            if (stModele.No_CritMod != null)
                            {
                                DispoModele(contextemetier, stModele, grilles);
                            }
                        };
                        Instructions instructionsAEnvoyer = new Instructions();
                        // The model is saved only when something changed or an article was added.
                        // The message says "Importation" when an article was added and
                        // "Modification" otherwise.
                        if (ModifModele | articleAjoute)
                        {
                            messages.Add(LoadPack.StringFormat("{1} de : {0}", CodageModele(stModele), articleAjoute ? "Importation" : "Modification"));
                            metierModele.Sauvegarde(contextemetier, true);
                        }
                        instructionsAEnvoyer.Add(instructions);
                        if (instructionsAEnvoyer.Count > 0)
                        {
                            // Replication instructions are sent only when the batch is not empty.
                            contextemetier.SendToReplicateur(instructionsAEnvoyer, RepCommon.Constantes.RepPriorities.Normal, RepCommon.Constantes.JobTypes.Replication, null, false);
                        }
                        contextemetier.Commit();
                    }
                }
            }
            catch (CancelException)
            {
                // A cancel clears the errors, so the caller gets an empty string after the
                // rollback.
                erreurs.Clear();
                contextemetier.RollBack();
            }
            catch (Exception ex)
            {
                // Any other failure records an import error naming the model, adds the exception
                // details through WriteException, and rolls back.
                erreurs.Add(LoadPack.StringFormat("Erreur d'importation de : {0}", CodageModele(stModele)));
                WriteException(ex, erreurs);
                contextemetier.RollBack();
            }
            finally
            {
                // Logging runs on every exit, including the early returns inside the try block.
                foreach (string message in messages)
                {
                    contextemetier.Logs.Info(message);
                }
                foreach (string erreur in erreurs)
                {
                    contextemetier.Logs.Warning(erreur);
                }
            }
            return string.Join("<br/>", erreurs);
        }
    }
}
