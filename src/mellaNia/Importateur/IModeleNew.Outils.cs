/*
 * Helpers for the importer's model handling. The calculFormule method builds a text from a formula
 * template and a StructureModele, but only when the incoming value is empty. The _LoadModele and
 * _LoadCrimod methods read the stored modele row and critmod row, and they fill mostly the
 * StructureModele fields that are still empty or unset, so values already present usually win over
 * stored ones. DispoModele needs No_CritMod and GrilleTaille.No to be set, and both loaders fill
 * them; it then writes per-size availability. WriteException flattens an exception chain into
 * error lines, and ZeroToNull maps zero to null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using logger;
using NetworkLayer;
using ralrifen_GestionStock.Metier.Mouvement;
using ralrifen_iCatalog.Traitement;
using ralrifen_iCatalog.Traitement.Configuration;
using ralrifen_iCatalog.Traitement.Configuration.Champ;
using ralrifen_iCatalog.Traitement.Configuration.Filter;
using mellaNia.Utilitaire;
using PlugIns;
using RepCommon.Haccess;
using RepGestionBase;
using RepGestionSQL;
using RepGestionSQL.PresqlPartielle;
using RepMetier;
using IColumn_IData = RepGestionSQL.PresqlPartielle.IColumn_IData;

namespace mellaNia.Importateur
{
    public partial class IModeleNew : Extracteur, IModeleRef

    {
        #region Surcharges

        /// <summary>
        /// concat with differents tests and formula
        /// </summary>
        private static string calculFormule(string data, string formule, StructureModele stModele)
        {
            // si pas de test et formule pas vide
            if (formule != "" && formule != null)
            {
                // si la donnée est nulle ou vide on execute le test
                if (data == "" || data == null)
                {
                    // le premier split
                    string[] testFormule = formule.Split(new char[] { '<' });
                    // récupérer les différents tests
                    List<string> _test = new List<string>();
                    // Each placeholder is read as the text between a '<' and the first '>' after
                    // it. For example, "<Marque:upper> - <Code_Modele>" split on '<' gives "",
                    // "Marque:upper> - " and "Code_Modele>". A piece with no '>' is plain text and
                    // is skipped.
                    foreach (string test in testFormule)
                        if (test.IndexOf('>') >= 0)        // certains ont '>' dans le test
                            _test.Add(test.Split(new char[] { '>' })[0]);
                    // boucle pour remplacer toutes les correspondances

                    string ret = formule;
                    // Each placeholder is looked up and replaced in ret in turn. A placeholder
                    // whose name resolves to nothing stays in the result unchanged.
                    foreach (string test in _test)
                    {
                        // The split is capped at three parts, so the cases list in pars[2] may
                        // itself contain ':'. For example, "Pays:cases:A§B:C" gives the name
                        // "Pays", the tag "cases" and the list "A§B:C".
                        string[] pars = test.Split(new char[] { ':' }, 3);
                        // 0 indice du test 
                        // 1 tag de la requête si test # 1
                        // 2 valeur(s) du tableau si test # 1

                        string tag = (pars.Length > 1 ? pars[1] : string.Empty);

                        // The name either picks a property slot numbered from 1 (ProprieteCritmodN
                        // or ProprieteModeleN) or names a StructureModele field.
                        string indice = pars[0];
                        object valNew = null;

                        if (indice.StartsWith("ProprieteCritmod"))
                        {
                            // The number after the prefix must parse as an int, otherwise
                            // int.Parse throws a FormatException. For example, "ProprieteCritmod3"
                            // reads element 2.
                            int indiceProp = int.Parse(indice.Replace("ProprieteCritmod", ""));
                            // A number of 0 or one past the array length leaves valNew null, so
                            // the placeholder is left in place. For example, N=21 on a 20-slot
                            // array is left as is.
                            if (indiceProp > 0 && stModele.ProprieteCritmod.Length > indiceProp - 1)
                                valNew = stModele.ProprieteCritmod[indiceProp - 1] ?? string.Empty;
                        }
                        else if (indice.StartsWith("ProprieteModele"))
                        {
                            // Same rule as the critmod slots, applied to the model property array,
                            // which _LoadModele sizes to at least 60.
                            int indiceProp = int.Parse(indice.Replace("ProprieteModele", ""));
                            if (indiceProp > 0 && stModele.ProprieteModele.Length > indiceProp - 1)
                                valNew = stModele.ProprieteModele[indiceProp - 1] ?? string.Empty;
                        }
                        else
                        {
                            // Every case that matches turns a null field into an empty string.
                            // Reference fields give their LibellePolaris label. A name not listed
                            // leaves valNew null.
                            switch (indice)
                            {
                                case "Code_Modele": valNew = stModele.Code_Modele ?? string.Empty; break;
                                case "Fournisseur": valNew = stModele.Fournisseur.LibellePolaris ?? string.Empty; break;
                                case "ZoneCritmod": valNew = stModele.ZoneCritmod ?? string.Empty; break;
                                case "CodeDouane": valNew = stModele.CodeDouane ?? string.Empty; break;
                                case "Categorie1": valNew = stModele.Categorie1.LibellePolaris ?? string.Empty; break;
                                case "Categorie2": valNew = stModele.Categorie2.LibellePolaris ?? string.Empty; break;
                                case "Categorie3": valNew = stModele.Categorie3.LibellePolaris ?? string.Empty; break;
                                case "Categorie4": valNew = stModele.Categorie4.LibellePolaris ?? string.Empty; break;
                                case "ZoneModele": valNew = stModele.ZoneModele ?? string.Empty; break;
                                case "TagCritere": valNew = stModele.TagCritere ?? string.Empty; break;
                                case "Classification": valNew = stModele.Classification.LibellePolaris ?? string.Empty; break;
                                case "LibelleCritere": valNew = stModele.LibelleCritere ?? string.Empty; break;
                                case "LibelleModele": valNew = stModele.LibelleModele ?? string.Empty; break;
                                case "Collection": valNew = stModele.Collection.LibellePolaris ?? string.Empty; break;
                                case "Marque": valNew = stModele.Marque.LibellePolaris ?? string.Empty; break;
                                case "Pays": valNew = stModele.Pays.LibellePolaris ?? string.Empty; break;
                                case "GrilleTaille": valNew = stModele.GrilleTaille.LibellePolaris ?? string.Empty; break;
                                case "Indices": valNew = stModele.Indices ?? string.Empty; break;
                                case "Niveau1": valNew = stModele.Niveau1.LibellePolaris ?? string.Empty; break;
                                case "Niveau2": valNew = stModele.Niveau2.LibellePolaris ?? string.Empty; break;
                                case "Niveau3": valNew = stModele.Niveau3.LibellePolaris ?? string.Empty; break;
                                case "Niveau4": valNew = stModele.Niveau4.LibellePolaris ?? string.Empty; break;
                                case "Poids": valNew = stModele.Poids ?? string.Empty; break;
                                case "Saison": valNew = stModele.Saison.LibellePolaris ?? string.Empty; break;
                                case "Longueurs": valNew = stModele.Longueurs ?? string.Empty; break;
                                case "Largeurs": valNew = stModele.Largeurs ?? string.Empty; break;
                                case "Hauteurs": valNew = stModele.Hauteurs ?? string.Empty; break;
                            }
                        }

                        // Only a name that resolved, even to an empty string, causes a
                        // replacement. An empty value still removes the placeholder text.
                        if (valNew != null)
                        {
                            // The tag is compared in lower case, so "Upper" and "UPPER" both work.
                            // An empty or unknown tag inserts the value unchanged.
                            switch (tag.ToLower())
                            {
                                case "upper":
                                    valNew = valNew.ToString().ToUpper();
                                    break;
                                case "lower":
                                    valNew = valNew.ToString().ToLower();
                                    break;
                                case "capitalize":
                                    if (valNew.ToString().Length > 0)
                                        valNew = char.ToUpper(valNew.ToString()[0]) + valNew.ToString().Substring(1).ToLower();
                                    break;
                                case "title":

                                    // Each space-separated word is capitalised. For example,
                                    // "hELLO wORLD" becomes "Hello World". Empty words from double
                                    // spaces stay empty, so the spacing is kept.
                                    valNew = string.Join(" ", valNew.ToString().Split(' ').Select(word => word.Length > 0 ? char.ToUpper(word[0]) + word.Substring(1).ToLower() : string.Empty));
                                    break;
                                case "cases":
                                    if (pars.Length > 2 && valNew != null)
                                    {
                                        // The list holds key/value pairs separated by '§'. For
                                        // example, "H§Homme§F§Femme" maps H to Homme and F to
                                        // Femme.
                                        string[] lesCorresp = pars[2].Split('§');
                                        if (lesCorresp.Length % 2 == 1)
                                        {
                                            // With an odd count the last key gets an added empty
                                            // value. For example, "H§Homme§X" maps X to "".
                                            System.Array.Resize(ref lesCorresp, lesCorresp.Length + 1);
                                            lesCorresp[lesCorresp.Length - 1] = string.Empty;
                                        }
                                        for (int i = 0; i < lesCorresp.Length; i += 2)
                                        {
                                            // The comparison is exact and case-sensitive, and the
                                            // first matching key wins. If no key matches, the
                                            // value is kept unchanged.
                                            if (valNew.ToString() == lesCorresp[i])
                                            {
                                                valNew = lesCorresp[i + 1];
                                                break;
                                            }
                                        }
                                    }
                                    break;
                            }
                            // Replace swaps every occurrence of the same placeholder at once. A
                            // repeated placeholder met again later finds nothing left to replace.
                            ret = ret.Replace('<' + test + '>', valNew.ToString());
                        }
                    }
                    // The built text is returned only when data was null or empty and the formula
                    // was not.
                    return ret;
                }
            }
            // Non-empty data, or a null or empty formula, returns data untouched, which may be
            // null.
            return data;
        }


        /// <summary>
        /// The chain is walked from the outer exception inward. Each level appends three headed
        /// blocks to the caller's list, with each multi-line text split on '\n' into separate
        /// entries.
        /// </summary>
        private static void WriteException(Exception e, List<string> erreurs) // handle all errors
        {
            while (e != null)
            {
                erreurs.Add("Message : ");
                erreurs.AddRange(e.Message.Split('\n'));
                erreurs.Add("Source : ");
                erreurs.AddRange(e.Source.Split('\n'));
                erreurs.Add("StackTrace : ");
                erreurs.AddRange(e.StackTrace.Split('\n'));
                e = e.InnerException;
            }
        }

        /// <summary>
        /// Null stays null and zero becomes null; any other value is returned as is. For example,
        /// 0m gives null and 5m gives 5m.
        /// </summary>
        public static decimal? ZeroToNull(decimal? value)
        {
            if (value == 0) return null;
            return value;
        }

        public static long? ZeroToNull(long? value)
        {
            if (value == 0) return null;
            return value;
        }

        //positionne les disponibilites
        private static void DispoModele(ContexteMetier contextemetier, StructureModele stModele, Dictionary<long?, Dictionary<string, _ITaille>> ListGrille)
        {
            // ListGrille is keyed by size grid number. Each inner dictionary maps a size label to
            // its grid entry. When ListGrille is null or holds no entry for the model's grid,
            // nothing is loaded or saved.
            if (ListGrille != null)
            {
                if (ListGrille.ContainsKey(stModele.GrilleTaille.No.Value))     // s'il y a une grille de taille associée au modele / modele 0000
                {
                    Dictionary<string, _ITaille> dico = ListGrille[stModele.GrilleTaille.No.Value];
                    // The availability for the model's critmod is loaded first, so the sizes added
                    // below are merged into the existing records.
                    MetierDisponibilite metierDispo = MetierDisponibilite.LoadFromCritmod(contextemetier, stModele.No_CritMod.Value, true); // charger ou initialiser les dispo par critmod

                    // Sizes that are missing from the grid dictionary are skipped without any
                    // error. Each matched size is recorded under the grid entry's No_LibTaille,
                    // not under its label.
                    foreach (var iter in stModele._Tailles.Values)          // boucle sur les tailles a sauvegarder
                    {
                        if (dico.ContainsKey(iter.Taille))                   // si la taille est dans le modele 0000 et donc dans la grille de taille
                            metierDispo.AddDispo(Convert.ToInt64(dico[iter.Taille].No_LibTaille), iter.TypeDispo, iter.DateDispo, iter.StockFourn.Value, iter.TypeDispoPack, iter.DateDispoPack, iter.DateMEP, iter.VracTaille, iter.TailleFour); // mettre a jour ou ajouter les dispo a sauvegarder par rapport au modele 0000
                    }

                    // The save happens once, after all sizes have been added.
                    metierDispo.Sauvegarde(contextemetier, true);          // sauvegarder
                }
            }
        }

        /// <summary>
        /// Reads one modele row by number and fills the StructureModele. Most fields are filled
        /// only when empty or unset, so values already provided are kept. Marque, GrilleTaille and
        /// No_Modele are always replaced by the stored values.
        /// </summary>
        public static void _LoadModele(ContexteMetier ctx, long noModele, StructureModele modele)
        {
            // noModele is a long, so the appended text holds only digits. The order of the SELECT
            // columns is what the reader indexes below depend on.
            ctx.SQLReader("select m.no_modele, m.code_modele, m.libelle, m.codedouane, \r\n                            m.no_classification, classLibelle(cl.t_coderef , array_to_string(getnomclassification(m.no_classification), ', ')) as classification,\r\n                            m.no_marque, ma.nom as marque,\r\n                            (SELECT no_fournisseur FROM fournisseur as f LEFT JOIN lienfourmarque as lfm USING(no_fournisseur) WHERE f.quarantaine = 0 and lfm.no_marque =  ma.no_marque  order by no_fournisseur LIMIT 1), (SELECT nom FROM fournisseur as f LEFT JOIN lienfourmarque as lfm USING(no_fournisseur) WHERE f.quarantaine = 0 and lfm.no_marque =  ma.no_marque  order by no_fournisseur LIMIT 1) as fournisseur,\r\n                            m.no_categorie1, cat1.libelle as categorie1,\r\n                            m.no_categorie2, cat2.libelle as categorie2,\r\n                            m.no_categorie3, cat3.libelle as categorie3,\r\n                            m.no_categorie4, cat4.libelle as categorie4,\r\n                            m.no_pays, CASE WHEN p.province = '' THEN p.pays ELSE p.pays || ', ' || p.province END as pays,\r\n                            m.no_grille_taille, gt.libelle as grilletaille,\r\n                            m.zonage, m.ecotaxeht, m.poids, m.encombrement, m.volume,\r\n                            m.propriete1, m.propriete2, m.propriete3, m.propriete4, m.propriete5, m.propriete6, m.propriete7, m.propriete8, m.propriete9, m.propriete10,\r\n                            m.propriete11, m.propriete12, m.propriete13, m.propriete14, m.propriete15, m.propriete16, m.propriete17, m.propriete18, m.propriete19, m.propriete20,\r\n                            m.propriete21, m.propriete22, m.propriete23, m.propriete24, m.propriete25, m.propriete26, m.propriete27, m.propriete28, m.propriete29, m.propriete30,\r\n                            m.propriete31, m.propriete32, m.propriete33, m.propriete34, m.propriete35, m.propriete36, m.propriete37, m.propriete38, m.propriete39, m.propriete40, m.propriete41, m.propriete42, m.propriete43, m.propriete44, m.propriete45, m.propriete46, m.propriete47, m.propriete48, m.propriete49, m.propriete50, m.propriete51, m.propriete52, m.propriete53, m.propriete54, m.propriete55, m.propriete56, m.propriete57, m.propriete58, m.propriete59, m.propriete60\r\n                           \r\n                FROM modele as m \r\n\t\t\t\tLEFT JOIN pays as p USING(no_pays)\r\n\t\t\t\tLEFT JOIN grille_taille as gt USING(no_grille_taille)   \r\n                LEFT JOIN classification as cl USING(no_classification)\r\n                LEFT JOIN marque as ma USING(no_marque)               \r\n                LEFT JOIN categorie1 as cat1 USING(no_categorie1)\r\n                LEFT JOIN categorie2 as cat2 USING(no_categorie2)\r\n                LEFT JOIN categorie3 as cat3 USING(no_categorie3)\r\n                LEFT JOIN categorie4 as cat4 USING(no_categorie4)            \r\n                WHERE m.no_modele = " + noModele.ToString(),

                delegate (SQLReaderResult data)
                {
                    // index walks the columns in SELECT order. Each GroupRef takes two columns,
                    // the number and then its label. Adding or moving a column in the query means
                    // shifting every read after it.
                    int index = 0;
                    modele.No_Modele = data.DataReader.GetInt64(index++);
                    if (modele.Code_Modele == "" || modele.Code_Modele == null) modele.Code_Modele = data.DataReader.GetString(index);
                    index++;
                    if (modele.LibelleModele == "" || modele.LibelleModele == null) modele.LibelleModele = data.DataReader.GetString(index);
                    index++;
                    if (modele.CodeDouane == "" || modele.CodeDouane == null) modele.CodeDouane = data.DataReader.GetString(index);
                    index++;
                    // A reference whose number is null or equals the default (Defaut) is treated as
                    // unset and replaced by the stored one.
                    if (modele.Classification == null || !modele.Classification.No.HasValue || modele.Classification.No == Defaut) modele.Classification = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    // The classification label comes from the SQL function call in the query, not
                    // from a plain column.
                    index += 2;
                    modele.Marque = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    // The supplier is the non-quarantined supplier linked to the brand that has
                    // the lowest number. Unlike the categories, a supplier set to Defaut is kept.
                    if (modele.Fournisseur == null || !modele.Fournisseur.No.HasValue) modele.Fournisseur = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.Categorie1 == null || !modele.Categorie1.No.HasValue || modele.Categorie1.No == Defaut) modele.Categorie1 = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.Categorie2 == null || !modele.Categorie2.No.HasValue || modele.Categorie2.No == Defaut) modele.Categorie2 = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.Categorie3 == null || !modele.Categorie3.No.HasValue || modele.Categorie3.No == Defaut) modele.Categorie3 = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.Categorie4 == null || !modele.Categorie4.No.HasValue || modele.Categorie4.No == Defaut) modele.Categorie4 = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    // The country label is the country name, with ", province" added when the
                    // province is not empty.
                    if (modele.Pays == null || !modele.Pays.No.HasValue) modele.Pays = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    modele.GrilleTaille = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.ZoneModele == "" || modele.ZoneModele == null) modele.ZoneModele = data.DataReader.GetString(index);
                    index++;
                    // An Ecotaxe of 0 counts as unset, so an explicit zero is replaced by the
                    // stored value.
                    if (modele.Ecotaxe == 0) modele.Ecotaxe = data.DataReader.GetDecimal(index);
                    index++;
                    if (modele.Poids == "" || modele.Poids == null) modele.Poids = data.DataReader.GetString(index);
                    index++;
                    // In column order, Poids is read from poids, Indices from encombrement, and
                    // the three dimensions from volume.
                    if (modele.Indices == "" || modele.Indices == null) modele.Indices = data.DataReader.GetString(index);
                    index++;
                    int[] longueurs = null;

                    // The volume column is read as an int array of length, width and height. A
                    // NULL column gives three zeros, so empty dimension fields become "0".
                    if (!data.DataReader.IsDBNull(index)) longueurs = (int[])data.DataReader.GetValue(index);
                    else longueurs = new int[3];
                    index++;
                    if (modele.Longueurs == "" || modele.Longueurs == null) modele.Longueurs = Convert.ToString(longueurs[0]);
                    if (modele.Largeurs == "" || modele.Largeurs == null) modele.Largeurs = Convert.ToString(longueurs[1]);
                    if (modele.Hauteurs == "" || modele.Hauteurs == null) modele.Hauteurs = Convert.ToString(longueurs[2]);

                    // The property array is made to hold at least 60 slots. Array.Resize keeps the
                    // values already present, and a longer array keeps its extra slots untouched.
                    if (modele.ProprieteModele == null) modele.ProprieteModele = new string[60];
                    else if (modele.ProprieteModele.Length < 60) Array.Resize(ref modele.ProprieteModele, 60);
                    for (int i = 0; i < 60; ++i)
                    {
                        // Each stored property fills only a slot that is empty. index still
                        // advances for every slot, to stay aligned with the columns.
                        if (modele.ProprieteModele[i] == "" || modele.ProprieteModele[i] == null) modele.ProprieteModele[i] = data.DataReader.GetString(index);
                        index++;
                    }
                });
        }

        /// <summary>
        /// Reads one critmod row and fills the StructureModele in the same way as _LoadModele.
        /// No_Modele and No_CritMod are always overwritten. NoSaison names a season number that
        /// counts as unset: for example, with NoSaison = 12, a Saison numbered 12 is replaced by
        /// the stored one.
        /// </summary>
        public static void _LoadCrimod(ContexteMetier ctx, long noCritmod, StructureModele modele, long? NoSaison = null)
        {
            // noCritmod is a long, so only digits are appended. The column order here is what the
            // index reads below follow.
            ctx.SQLReader("SELECT c.no_modele, \r\n                            c.no_critmod,\r\n                            c.no_saison, s.libelle as saison,\r\n                            c.no_collection, co.libelle as collection,\r\n                            c.no_niveau1, n1.libelle as niveau1,\r\n                            c.no_niveau2, n2.libelle as niveau2,\r\n                            c.no_niveau3, n3.libelle as niveau3,\r\n                            c.no_niveau4, n4.libelle as niveau4,\r\n                            c.no_colisgrille, cg.libelle as colisgrille,\r\n                            c.vrac, c.libelle, c.zonage, c.tag,\r\n                            c.propriete1, c.propriete2, c.propriete3, c.propriete4, c.propriete5, c.propriete6, c.propriete7, c.propriete8, c.propriete9, c.propriete10,\r\n                            c.propriete11, c.propriete12, c.propriete13, c.propriete14, c.propriete15, c.propriete16, c.propriete17, c.propriete18, c.propriete19, c.propriete20,\r\n                            c.no_sequencephoto\r\n                FROM critmod as c \r\n                LEFT JOIN saison as s USING(no_saison)\r\n                LEFT JOIN collection as co USING(no_collection)\r\n                LEFT JOIN niveau1 as n1 USING(no_niveau1)\r\n                LEFT JOIN niveau2 as n2 USING(no_niveau2)\r\n                LEFT JOIN niveau3 as n3 USING(no_niveau3)\r\n                LEFT JOIN niveau4 as n4 USING(no_niveau4)\r\n                LEFT JOIN colisgrille as cg USING(no_colisgrille)\r\n                WHERE no_critmod = " + noCritmod.ToString(),

                delegate (SQLReaderResult data)
                {
                    // index follows the SELECT order, and each GroupRef again takes a number
                    // column and a label column.
                    int index = 0;
                    modele.No_Modele = data.DataReader.GetInt64(index++);
                    modele.No_CritMod = data.DataReader.GetInt64(index++);
                    if (modele.Saison == null || !modele.Saison.No.HasValue || modele.Saison.No == NoSaison) modele.Saison = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.Collection == null || !modele.Collection.No.HasValue) modele.Collection = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.Niveau1 == null || !modele.Niveau1.No.HasValue) modele.Niveau1 = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.Niveau2 == null || !modele.Niveau2.No.HasValue) modele.Niveau2 = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.Niveau3 == null || !modele.Niveau3.No.HasValue) modele.Niveau3 = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.Niveau4 == null || !modele.Niveau4.No.HasValue) modele.Niveau4 = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    if (modele.GrilleCollis == null || !modele.GrilleCollis.No.HasValue) modele.GrilleCollis = new GroupRef { No = data.DataReader.GetInt64(index), LibelleFourn = "", LibellePolaris = data.DataReader.GetString(index + 1) };
                    index += 2;
                    // Vrac is filled only when it has no value, so an explicit false is kept.
                    if (!modele.Vrac.HasValue) modele.Vrac = data.DataReader.GetBoolean(index);
                    index++;
                    if (modele.LibelleCritere == "" || modele.LibelleCritere == null) modele.LibelleCritere = data.DataReader.GetString(index);
                    index++;
                    if (modele.ZoneCritmod == "" || modele.ZoneCritmod == null) modele.ZoneCritmod = data.DataReader.GetString(index);
                    index++;
                    if (modele.TagCritere == "" || modele.TagCritere == null) modele.TagCritere = data.DataReader.GetString(index);
                    index++;
                    // The critmod property array is made to hold at least 20 slots, keeping any
                    // existing values, and only empty slots are filled.
                    if (modele.ProprieteCritmod == null) modele.ProprieteCritmod = new string[20];
                    else if (modele.ProprieteCritmod.Length < 20) Array.Resize(ref modele.ProprieteCritmod, 20);
                    for (int i = 0; i < 20; ++i)
                    {
                        if (modele.ProprieteCritmod[i] == "" || modele.ProprieteCritmod[i] == null) modele.ProprieteCritmod[i] = data.DataReader.GetString(index);
                        index++;
                    }
                    // A photo sequence that is already set is kept when the stored column has a
                    // value. A stored NULL clears it in every case.
                    if (!data.DataReader.IsDBNull(index) && !modele.No_SequencePhoto.HasValue) modele.No_SequencePhoto = data.DataReader.GetInt64(index);
                    else if (data.DataReader.IsDBNull(index)) modele.No_SequencePhoto = null;
                    index++;
                    // The shop list and Pm are reset on every call, so earlier values on the
                    // StructureModele are discarded.
                    modele.NoMagasins = new List<GroupRef>();
                    modele.Pm = false;

                });

        }


        #endregion
    }
}
