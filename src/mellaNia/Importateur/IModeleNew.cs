/*
 * Decides, for one imported model, whether it matches an article already in the database and
 * whether it already sits in the tmpmodele staging table, then stages it or updates its staging
 * row through the replicator. RechercheExistant first looks up critmod rows by the sizes'
 * barcodes. If none match, it falls back to the model code plus the classification fields the
 * import options leave uncontrolled. A match is loaded into stModele before photos and the
 * sub-family are checked. It then searches staging by critmod, by barcode inside the stored JSON,
 * and finally by the model's own fields; a found row is rewritten by MettreAJourQuantitesShowroom,
 * otherwise a new staging instruction is queued. Each early return leaves the model unstaged, and
 * all but the barcode-check one report through MessageErr.
 */
using LoadResources;
using logger;
using mellaNia.Common;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using RepGestionBase.Replication.Client;
using RepGestionSQL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using static LoadResources.LoadPack;
using static RepCommon.Constantes;
using static RepGestionBase.Replication.Instruction;

namespace mellaNia.Importateur
{
    public partial class IModeleNew: mellaNia.Utilitaire.Extracteur,IModeleRef
    {
        /// <summary>
        /// Mutates stModele as it goes: No_Modele, GrilleTaille, No_CritMod and DejaImporter are
        /// set here, and the load calls fill it from the database before it is staged, so the order
        /// of the sections matters.
        /// </summary>
        public void RechercheExistant(ContexteMetier contextemetier, StructureModele stModele, Boolean Force = false)
        {
            #region Recherche des existants
            #region RECHERCHE GENCOD
			//je verifie l'existance deja d'un des modele dans la base
			List<String> ListGencod = new List<String>();
            // Builds a duplicate-free barcode list: Gencod is added even when empty, GencodBis
            // only when non-empty. For two sizes with Gencod A and B, both with GencodBis A, the
            // list is A, B.
            foreach (structureTaille Taille in stModele._Tailles.Values)
            {
                if (ListGencod.IndexOf(Taille.Gencod) < 0)
                    ListGencod.Add(Taille.Gencod);
                if(Taille.GencodBis != "" && ListGencod.IndexOf(Taille.GencodBis) <0)
                    ListGencod.Add(Taille.GencodBis );
            }
			List<Int64 > ListNo_critmod = null;
			// The barcode lookup runs only when the RechercheModele option is false; when true the
			// empty list sends control to the model-code search below.
			if (_InfoImportation[OptionImportion.RechercheModele].TBool == TBool.False)
			{
				TTypeDeCode TypeCode = TTypeDeCode.Code;
				// The code type defaults to Code; Polaris wins over CodeBizarre when both options
				// are true because it is tested first.
				if (_InfoImportation[OptionImportion.CodePolaris].TBool == TBool.True)
					TypeCode = TTypeDeCode.Polaris;
				else if (_InfoImportation[OptionImportion.CodeBizarre].TBool == TBool.True)
					TypeCode = TTypeDeCode.CodeBizarre;

				// Follows code to critcode to critmod and keeps the distinct critmod ids whose
				// code is one of the barcodes and whose type equals the chosen enum as an integer,
				// so several barcodes of one article collapse to a single id.
				ListNo_critmod = contextemetier.SqlList<Int64>(String.Format("SELECT DISTINCT cc.no_critmod FROM code AS co LEFT JOIN critcode AS cc ON(cc.no_code = co.no_code) LEFT JOIN critmod AS c ON(c.no_critmod = cc.no_critmod) LEFT JOIN modele AS m ON(m.no_modele = c.no_modele) WHERE co.code IN({0}) AND co.type = '{1}'", RepCommon.StringSQL.GenerationINCote(ListGencod), (Int64)TypeCode));
			}
			else
				ListNo_critmod = new List<long>();

			// Read once here so the later barcode check can still let an article through when
			// stock-alert import is active.
			InfoChamp StockAlert = _InfoImportation[ChampDImportation.StockAlert];
			#endregion
			// Set by _ControleModification in either branch; only the barcode check further down
			// reads it.
			Boolean Modifier = false;

			#region CRIT EXISTANT
			// Exactly one critmod means the barcodes identify a single existing article.
			if (ListNo_critmod.Count == 1)
			{
                Modifier = _ControleModification(contextemetier, ListNo_critmod[0], stModele);
            }
            else if (ListNo_critmod.Count > 1)
            {
                // The barcodes span more than one article, so the model is reported and left
                // unstaged.
                MessageErr(StringFormat("Critère en double sur la lecture par gencod : ({0}) ", CodageModele(stModele)));
                return;
            }
            else
            {
                #region verif modele existant
                //je vais voir si les generique sont les meme que ceux du modele 
                //sinon je ne fait rien
                string CritereWhere = $"m.code_modele = '{stModele.Code_Modele.Replace("'", "''")}'";

                // A field joins the filter only when _AModifier accepts its value and its
                // Crontrole option is false; a true option leaves that field out of the match.
                if (_AModifier(stModele.Marque.No) &&  _InfoImportation[OptionImportion.CrontroleMarque].TBool == TBool.False)
                    CritereWhere += $" AND m.No_Marque = '{stModele.Marque.No}'";

                if (_AModifier(stModele.Categorie1.No) && _InfoImportation[OptionImportion.CrontroleCat1].TBool == TBool.False)
                    CritereWhere += $" AND m.no_categorie1 = '{stModele.Categorie1.No}'";

                if (_AModifier(stModele.Categorie2.No) && _InfoImportation[OptionImportion.CrontroleCat2].TBool == TBool.False)
                    CritereWhere += $" AND m.no_categorie2 = '{stModele.Categorie2.No}'";

                if (_AModifier(stModele.Categorie3.No) && _InfoImportation[OptionImportion.CrontroleCat3].TBool == TBool.False)
                    CritereWhere += $" AND m.no_categorie3 = '{stModele.Categorie3.No}'";

                if (_AModifier(stModele.Categorie4.No) && _InfoImportation[OptionImportion.CrontroleCat4].TBool == TBool.False)
                    CritereWhere += $" AND m.no_categorie4 = '{stModele.Categorie4.No}'";

                if (_AModifier(stModele.Classification.No) && _InfoImportation[OptionImportion.CrontroleRFS].TBool == TBool.False)
                    CritereWhere += $" AND m.no_sous_famille = '{stModele.Classification.No}'";

                // Counts every matching modele row while the reader keeps only the first, so the
                // count alone decides between unique, ambiguous and new.
                int NbrModele = 0;

                StringBuilder Proprietes = new StringBuilder();

                // Builds the list of the 60 property columns that the query returns right after
                // g.libelle, so they sit at ordinals 9 to 68.
                for (int i = 1; i <= 60; i++)
                {
                    Proprietes.Append($", propriete{i}");
                }

                Int64? No_Categorie1 = null, No_Categorie2 = null, No_Categorie3 = null, No_Categorie4 = null, No_Sous_Famille = null, No_Modele = null;

                string libelle = "";

                GroupRef grilleTaille = new GroupRef();

                string[] ProprieteModele = new String[60];

                contextemetier.SQLReader($"SELECT m.no_categorie1, m.no_categorie2, m.no_categorie3, m.no_categorie4, m.no_sous_famille, m.no_modele, m.libelle, m.no_grille_taille, g.libelle{Proprietes.ToString()} FROM modele AS m LEFT JOIN grille_taille as g USING(no_grille_taille) WHERE {CritereWhere}", delegate (RepGestionSQL.SQLReaderResult data)
                {
                    NbrModele++;
                    // Only the first row fills the locals; later rows just raise NbrModele.
                    // Property i lands in ProprieteModele[i-1] from ordinal 8+i, so propriete1 is
                    // ordinal 9 and propriete60 ordinal 68.
                    if (NbrModele == 1)
                    {
                        No_Categorie1 = data.DataReader.GetInt64(0);
                        No_Categorie2 = data.DataReader.GetInt64(1);
                        No_Categorie3 = data.DataReader.GetInt64(2);
                        No_Categorie4 = data.DataReader.GetInt64(3);
                        No_Sous_Famille = data.DataReader.GetInt64(4);
                        No_Modele = data.DataReader.GetInt64(5);
                        libelle = data.DataReader.GetString(6);
                        grilleTaille.No = data.DataReader.GetInt64(7);
                        grilleTaille.LibellePolaris = data.DataReader.GetString(8);
                        for (int i = 1; i <= 60; i++)
                            ProprieteModele[i - 1] = data.DataReader.GetString(8 + i);
                    }
                });

                #endregion
                #region Controle sur les états de modele

                // A unique model is attached to stModele before its critmod is searched, so the
                // load step below can fall back on No_Modele when no critmod matches.
                if (NbrModele == 1)
                {
                    stModele.No_Modele = No_Modele;

                    stModele.GrilleTaille = grilleTaille;

                    StringBuilder SqlCritere = new StringBuilder();
                    StringBuilder ProprieteCrit = new StringBuilder();

                    // The critmod query only appends propriete1 to 20; the reader below only reads
                    // column 0.
                    for (int i = 1; i <= 20; i++)
                    {
                        ProprieteCrit.Append($", c.propriete{i}");
                    }

                    // {0} is the model number and {1} the property list; the niveau joins let the
                    // level filters added next compare n1 to n4 libelle against each Niveau's
                    // LibelleFourn.
                    SqlCritere.AppendFormat("SELECT c.no_critmod, c.no_saison, c.no_collection, c.libelle, c.tag, c.zonage{1} FROM critmod AS c LEFT JOIN niveau1 AS n1 USING(no_niveau1) LEFT JOIN niveau2 AS n2 USING(no_niveau2) LEFT JOIN niveau3 AS n3 USING(no_niveau3) LEFT JOIN niveau4 AS n4 USING(no_niveau4) WHERE c.no_modele = '{0}'", stModele.No_Modele, ProprieteCrit.ToString());

					// As with the model filters, a false Crontrole option adds a level filter; a
					// missing level compares against an empty string.
					if (this._InfoImportation[OptionImportion.CrontroleNiv1].TBool == TBool.False)
						SqlCritere.AppendFormat(" AND n1.libelle = '{0}' ", StringSQL.AddSlash(stModele.Niveau1?.LibelleFourn ?? ""));

					if (this._InfoImportation[OptionImportion.CrontroleNiv2].TBool == TBool.False)
						SqlCritere.AppendFormat(" AND n2.libelle = '{0}' ", StringSQL.AddSlash(stModele.Niveau2?.LibelleFourn ?? ""));

					if (this._InfoImportation[OptionImportion.CrontroleNiv3].TBool == TBool.False)
						SqlCritere.AppendFormat(" AND n3.libelle = '{0}' ", StringSQL.AddSlash(stModele.Niveau3?.LibelleFourn ?? ""));

					if (this._InfoImportation[OptionImportion.CrontroleNiv4].TBool == TBool.False)
						SqlCritere.AppendFormat(" AND n4.libelle = '{0}' ", StringSQL.AddSlash(stModele.Niveau4?.LibelleFourn ?? ""));

					Int32 NbrCritMod = 0;

					// Every row overwrites No_CritMod, so with several rows the last one is kept,
					// but that case throws just below.
					contextemetier.SQLReader(SqlCritere.ToString(), delegate (RepGestionSQL.SQLReaderResult data)
                    {
                        NbrCritMod++;
                        stModele.No_CritMod = data.DataReader.GetInt64(0); 
                    });

                    // Two or more critmods for the unique model under the level filters is thrown
                    // to the caller instead of being logged.
                    if (NbrCritMod > 1)
                        throw new UEG_Exception(16777325);
                    else if (NbrCritMod == 1)
                    {
                        Modifier = _ControleModification(contextemetier, stModele.No_CritMod.Value, stModele);
                        //recherche si gencod existant dans base modele
                        if (_ControlGencod(contextemetier, ListGencod, stModele) && !Modifier && !StockAlert.Actif)
                        {
                            // Stops without a message: _ControlGencod returned true, nothing needs
                            // modifying and stock-alert import is off, so nothing is loaded or
                            // staged.
                            return;
                        }
                    }
                }
                else if (NbrModele > 1)
                {
                    // Several models share the code and filters, so none is picked and the model
                    // is left unstaged.
                    MessageErr(StringFormat("Des modèles de type : ({0}) existent déjà mais il est impossible de déterminer le bon", CodageModele(stModele)));
                    return;
                }
                #endregion
            }
            #endregion
            #endregion
            #region Chargement
            // An article found through its critmod is loaded with a store number and a season. The
            // store is the first of NoMagasins, or the context's RepNoMagasin when that list is
            // empty; the season is null when _No_Saison is 0. Otherwise only a found model is
            // loaded, and a new model loads nothing.
            if (stModele.No_CritMod.HasValue)
                LoadCritmod(contextemetier, stModele.No_CritMod.Value, stModele.NoMagasins.Count == 0 ? Convert.ToInt64(contextemetier.RepNoMagasin) : stModele.NoMagasins[0].No.Value, stModele, _No_Saison == 0 ? null : (Int64?)_No_Saison);
            else if (stModele.No_Modele.HasValue)
                _LoadModele(contextemetier, stModele.No_Modele.Value, stModele);  //chargement du modele existant
            #endregion
            #region gestion des photos
            // Runs for found and new models alike, after the load, so any existing data is already
            // in stModele.
            _CalculPhoto(contextemetier, stModele);
            #endregion
            // Only when the model carries the Defaut classification and exists: its recorded
            // sub-family code must match the file's classification label, else recreating it is
            // refused.
            if (stModele.Classification.No == Defaut && stModele.No_Modele.HasValue)
            {
                string code_rfs = "";
                contextemetier.SQLReader(StringFormat(@"SELECT code_sous_famille
FROM  ref_rfs_modele 
LEFT JOIN ref_sous_famille USING(no_ref_sous_famille)
WHERE no_modele = '{0}' and code_sous_famille is not null", stModele.No_Modele), delegate (SQLReaderResult data)
                    {
                        code_rfs = data.DataReader.GetString(0).Trim();
                    });
                // Each row overwrote code_rfs, so the last non-null code is compared after
                // trimming; with no row it stays empty and the check passes.
                if (code_rfs != "" && code_rfs != stModele.Classification.LibelleFourn)
                {
                    MessageErr(StringFormat("Le modèle {0} n'est pas dans la même sous-famille. Il ne peut être recréé", CodageModele(stModele)));
                    return;
                }
            }
            #region Recherche stock show room
            // Set before the staging search, so it holds whether the model is then updated in or
            // added to tmpmodele.
            stModele.DejaImporter = true;
            Int64? recherche = null;

            // First staging match: a non-quarantined tmpmodele row already tied to this critmod.
            // The assignment inside the condition keeps the found id in recherche for the update
            // call.
            if (stModele.No_CritMod.HasValue && (recherche = (Int64?)contextemetier.SQLReader("SELECT no_tmpmodele FROM tmpmodele WHERE quarantaine = 0 and no_critmod = " + stModele.No_CritMod)).HasValue)
            {
                //je change le groupe du tmpmodele afin qu'il ne soit pas pris en compte dans ce traitement
                _IExtracteur.Message(StringFormat("{1} : {0}", CodageModele(stModele), "Modification du groupe"));
                // The group name is the file name without extension, then " : " and today's date
                // as yyyy-MM-dd; for a file cat.csv it starts with "cat : ".
                MettreAJourQuantitesShowroom(contextemetier, stModele, System.IO.Path.GetFileNameWithoutExtension(_FileName) + " : " + DateTime.Now.ToString("yyyy-MM-dd"), recherche.Value);
            }
            else
            {

				// Only a model without a critmod resolves its size grid here, from its sizes, grid
				// coding and the _DicGrille entry for clegrille; a known critmod that had no
				// staging row skips this.
				if (!stModele.No_CritMod.HasValue)
				{
					//force a charger la grille la plus proche ou la crée de toute pièce pour l'utiliser de suite pour la recherche des tmpmodele
					stModele.GrilleTaille = GestionTaille(contextemetier, stModele.GrilleTaille, getListeTaille(stModele) , CodageModele(stModele), CodageGrille(stModele), _DicGrille[stModele.clegrille].groupeclassification, _DicGrille[stModele.clegrille].no_rfs, Convert.ToInt64(stModele.Marque.No));
				}
				// Unlike ListGencod, this list drops empty barcodes and may hold duplicates, which
				// the IN clause tolerates.
				List<string> ListGencodRef = new List<string>();
                foreach (structureTaille Taille in stModele._Tailles.Values)
                {
                    if (Taille.Gencod != "")
                        ListGencodRef.Add(Taille.Gencod);
                    if (Taille.GencodBis != "")
                        ListGencodRef.Add(Taille.GencodBis);
                }
                // Second staging match: expands each staged model's Tailles JSON array and
                // compares every Gencod key against the list, limited to non-quarantined rows not
                // yet tied to a critmod. Only the staged Gencod key is compared, though both
                // barcode kinds are in the list.
                recherche = (Int64?)contextemetier.SQLReader("select distinct no_tmpmodele FROM (SELECT no_tmpmodele,  json_array_elements(t.modele->'Tailles')::jsonb->>'Gencod' as gencod FROM tmpmodele as t where t.no_critmod is null and t.quarantaine = 0 ) as d WHERE d.gencod in(" + RepCommon.StringSQL.GenerationINCote(ListGencodRef) + ")");
                //je change le groupe du tmpmodele
                if (recherche.HasValue)
                {
                    _IExtracteur.Message(StringFormat("{1} : {0}", CodageModele(stModele), "Modification du groupe"));
                    MettreAJourQuantitesShowroom(contextemetier, stModele, System.IO.Path.GetFileNameWithoutExtension(_FileName) + " : " + DateTime.Now.ToString("yyyy-MM-dd"), recherche.Value);
                }
                else
                {
                    // Last staging match: the staged JSON must equal the model code and the same
                    // optional filters as the modele search, with null numbers written as 0 or
                    // Defaut. This query has no quarantaine or no_critmod condition.
                    StringBuilder critere = new StringBuilder();
                    //controle sur tous les critères de modèle
                    critere.Append($"(t.modele->>'Code_Modele') = '{StringSQL.AddSlash(stModele.Code_Modele ?? "")}'");

                    if (_AModifier(stModele.Marque.No) && _InfoImportation[OptionImportion.CrontroleMarque].TBool == TBool.False)
                        critere.AppendFormat(" AND (t.modele->'Marque'->>'No') = '{0}'", stModele.Marque.No ?? 0);

                    if (_AModifier(stModele.Categorie1.No) && _InfoImportation[OptionImportion.CrontroleCat1].TBool == TBool.False)
                        critere.AppendFormat(" AND (t.modele->'Categorie1'->>'No') = '{0}'", stModele.Categorie1.No ?? Defaut);

                    if (_AModifier(stModele.Categorie2.No) && _InfoImportation[OptionImportion.CrontroleCat2].TBool == TBool.False)
                        critere.AppendFormat(" AND (t.modele->'Categorie2'->>'No') = '{0}'", stModele.Categorie2.No ?? Defaut);

                    if (_AModifier(stModele.Categorie3.No) && _InfoImportation[OptionImportion.CrontroleCat3].TBool == TBool.False)
                        critere.AppendFormat(" AND (t.modele->'Categorie3'->>'No') = '{0}'", stModele.Categorie3.No ?? Defaut);

                    if (_AModifier(stModele.Categorie4.No) && _InfoImportation[OptionImportion.CrontroleCat4].TBool == TBool.False)
                        critere.AppendFormat(" AND (t.modele->'Categorie4'->>'No') = '{0}'", stModele.Categorie4.No ?? Defaut);

					//gere la classification RFS
					if (_AModifier(stModele.Classification.No) && _InfoImportation[OptionImportion.CrontroleRFS].TBool == TBool.False)
                        critere.AppendFormat(" AND (t.modele->'Classification'->>'No') = '{0}'", stModele.Classification.No ?? Defaut);

					// Level labels are compared against the JSON's LibelleFourn, mirroring the
					// critmod level filters.
					if (this._InfoImportation[OptionImportion.CrontroleNiv1].TBool == TBool.False)
						critere.AppendFormat(" AND (t.modele->'Niveau1'->>'LibelleFourn') = '{0}' ", StringSQL.AddSlash(stModele.Niveau1?.LibelleFourn ?? ""));

					if (this._InfoImportation[OptionImportion.CrontroleNiv2].TBool == TBool.False)
						critere.AppendFormat(" AND (t.modele->'Niveau2'->>'LibelleFourn') = '{0}' ", StringSQL.AddSlash(stModele.Niveau2?.LibelleFourn ?? ""));

					if (this._InfoImportation[OptionImportion.CrontroleNiv3].TBool == TBool.False)
						critere.AppendFormat(" AND (t.modele->'Niveau3'->>'LibelleFourn') = '{0}' ", StringSQL.AddSlash(stModele.Niveau3?.LibelleFourn ?? ""));

					if (this._InfoImportation[OptionImportion.CrontroleNiv4].TBool == TBool.False)
						critere.AppendFormat(" AND (t.modele->'Niveau4'->>'LibelleFourn') = '{0}' ", StringSQL.AddSlash(stModele.Niveau4?.LibelleFourn ?? ""));

					// recherche is reused, so a null here means none of the three searches found a
					// staging row.
					recherche = (Int64?)contextemetier.SQLReader("select distinct no_tmpmodele FROM tmpmodele as t WHERE " + critere.ToString());
                    if (recherche.HasValue)
                    {
                        //je change le groupe du tmpmodele
                        _IExtracteur.Message(StringFormat("{1} : {0}", CodageModele(stModele), "Modification du groupe"));
                        MettreAJourQuantitesShowroom(contextemetier, stModele, System.IO.Path.GetFileNameWithoutExtension(_FileName) + " : " + DateTime.Now.ToString("yyyy-MM-dd"), recherche.Value);
                    }
                    else
                    {
                        //j'ajoute a la liste
                        // si le modele n'a pas ete trouve je l'insert
                        _IExtracteur.Message(StringFormat("{1} : {0}", CodageModele(stModele), "Ajout à la liste"));
                        // No staging row matched, so a new one is built by InstTmpModele with the
                        // same group name and queued to the replicator as an Ordonnanceur job.
                        contextemetier.SendToReplicateur(InstTmpModele(contextemetier, stModele, Fournisseur, System.IO.Path.GetFileNameWithoutExtension(_FileName) + " : " + DateTime.Now.ToString("yyyy-MM-dd")), RepCommon.Constantes.RepPriorities.Normal, RepCommon.Constantes.JobTypes.Ordonnanceur);
                    }
                }
            }
            #endregion
        }
        #region MettreAJourQuantitesShowroom
        /// <summary>
        /// Rewrites tmpmodele row noTmpModele from stModele. When store import is active with any
        /// showroom field, the staged model is reloaded and the file's sizes and per-store
        /// quantities are merged into it first; otherwise stModele is sent as it is. Ids are then
        /// refreshed, the model is serialized to JSON and an insert-or-update instruction is
        /// queued.
        /// </summary>
        private void MettreAJourQuantitesShowroom(ContexteMetier contextemetier, StructureModele stModele, string groupe, Int64 noTmpModele)
        {
            InfoChamp qteCdeImport = _InfoImportation[ChampDImportation.qteCdeShowroom];
            InfoChamp qteEclatImport = _InfoImportation[ChampDImportation.qteEclatShowroom];
            InfoChamp magasin = _InfoImportation[ChampDImportation.Magasin];
            InfoChamp dateCdeShowroomImport = _InfoImportation[ChampDImportation.dateCdeShowroom];

            // Merging happens only when a store column is imported and at least one of the order
            // quantity, split quantity or order date columns is active.
            if (magasin.Actif)
            {
                //pour le moment on ne lit et met a jour le show-room
                if (qteCdeImport.Actif || qteEclatImport.Actif || dateCdeShowroomImport.Actif)
                {
                    // The working copy is the staged model: the file's sizes and store quantities are merged into it.
                    StructureModele nouveauformattmp = StructureModele.Charger(contextemetier, noTmpModele) ?? stModele;

                    List<structureTaille> tailles = new List<structureTaille>();
                    // The order date is copied whether or not the quantity columns are active.
                    if (dateCdeShowroomImport.Actif)
                    {
                        nouveauformattmp.Dateprecde = stModele.Dateprecde;
                    }
                    // Merge example: staged sizes S and M, file sizes M and L, each with store 3.
                    // M's store 3 quantities overwrite or join the staged entry, L is new, and the
                    // result lists L, then S, M.
                    foreach (structureTaille tailledataimport in stModele.Tailles)
                    {
                        // existe turns true only inside the store loop, so a file size with no
                        // store entries is treated as new and added even when the staged model
                        // already has that size.
                        bool existe = false;
                        foreach (CdeMagasin qtedataimport in tailledataimport._CdeMagasins.Values)
                        {
                            foreach (structureTaille tmptaille in nouveauformattmp.Tailles)
                            {
                                //Recherche s'il existe la même taille dans le même magasin
                                if (tmptaille.Taille == tailledataimport.Taille)
                                {
                                    existe = true;
                                    // A non-empty barcode from the file replaces the staged one; a
                                    // null or empty one keeps it.
                                    if (tailledataimport.Gencod != null && tailledataimport.Gencod != "")
                                    {
                                        tmptaille.Gencod = tailledataimport.Gencod;
                                    }
                                    // Stores match on CodeMagasin; only the active quantity
                                    // columns overwrite, so an inactive column keeps the staged
                                    // value.
                                    bool magasinExiste = false;

                                    foreach (CdeMagasin qtecontext in tmptaille._CdeMagasins.Values)
                                    {
                                        if (qtedataimport.CodeMagasin == qtecontext.CodeMagasin)
                                        {
                                            magasinExiste = true;

                                            if (qteCdeImport.Actif)
                                            {
                                                qtecontext.Qte = qtedataimport.Qte;
                                            }

                                            if (qteEclatImport.Actif)
                                            {
                                                qtecontext.QteEcla = qtedataimport.QteEcla;
                                            }
                                        }
                                    }

                                    if (magasinExiste == false)
                                    {
                                        // An unknown store is added under its code as a string
                                        // key, holding the file's own CdeMagasin object.
                                        tmptaille._CdeMagasins.Add(qtedataimport.CodeMagasin.ToString(), qtedataimport);
                                    }
                                }
                            }
                        }
                        if (existe == false)
                        {
                            tailles.Add(tailledataimport);
                        }
                    }
                    // New sizes go first, followed by all staged sizes in their original order.
                    tailles.AddRange(nouveauformattmp.Tailles);
                    nouveauformattmp.Tailles = tailles.ToArray();
                    // File ids win when present, else the staged ones are kept, and stModele
                    // points to the merged copy from here on.
                    nouveauformattmp.No_Modele = stModele.No_Modele ?? nouveauformattmp.No_Modele;
                    nouveauformattmp.No_CritMod = stModele.No_CritMod ?? nouveauformattmp.No_CritMod;
                    stModele = nouveauformattmp;
                }
            }

            // The importer's supplier is set on whichever model is sent, merged or not, and read
            // just below as No_Fournisseur.
            stModele.Fournisseur = Fournisseur;

            Int64? No_RFS = stModele.Classification.No,
                No_Fournisseur = stModele.Fournisseur.No,
                No_Collection = stModele.Collection.No,
                No_Marque = stModele.Marque.No;

            List<Field> Values = new List<Field>() {
                new RepGestionBase.Replication.Field("dateModification", RepCommon.StringSQL.FormatSQLDateTime(DateTime.Now)),
                new RepGestionBase.Replication.Field("groupinsert", groupe) ,
            };
            // Zero ids are sent as null like missing ones, so 0 never reaches these four columns.
            Values.Add(new RepGestionBase.Replication.Field("no_fournisseur", No_Fournisseur == null || No_Fournisseur == 0 ? null : No_Fournisseur));
            Values.Add(new RepGestionBase.Replication.Field("no_classification", No_RFS == null || No_RFS == 0 ? null : No_RFS));
            Values.Add(new RepGestionBase.Replication.Field("no_collection", No_Collection == null || No_Collection == 0 ? null : No_Collection));
            Values.Add(new RepGestionBase.Replication.Field("no_marque", No_Marque == null || No_Marque == 0 ? null : No_Marque));
            if (stModele != null)
            {
                Values.Add(new RepGestionBase.Replication.Field("modele", stModele.ToJSON()));
            }
            // no_critmod and no_modele are added only when non-null and non-zero, unlike the four
            // ids above, which are always sent, as null when 0.
            if (stModele.No_CritMod != null && stModele.No_CritMod != 0)
            {
                Values.Add(new RepGestionBase.Replication.Field("no_critmod", stModele.No_CritMod));
            }
            if (stModele.No_Modele != null && stModele.No_Modele != 0)
            {
                Values.Add(new RepGestionBase.Replication.Field("no_modele", stModele.No_Modele));
            }
            // Every rewrite puts the row back out of quarantine.
            Values.Add(new RepGestionBase.Replication.Field("quarantaine", 0));

            // Queued with Normal priority as an Ordonnanceur job; the target row is the staging id
            // found by the caller.
            contextemetier.SendToReplicateur(new InsUpdateMagic("tmpmodele", Values.ToArray(), noTmpModele), RepCommon.Constantes.RepPriorities.Normal, RepCommon.Constantes.JobTypes.Ordonnanceur);
        }
        #endregion
    }
}
