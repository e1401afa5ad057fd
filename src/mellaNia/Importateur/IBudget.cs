/*
 * Reads budget rows one line at a time and merges them in memory by collection, supplier and
 * classification, then turns the merged totals into replication instructions. Import runs once per
 * input line and fills the shared dictionary, adding up quantity and amount when a key repeats.
 * Init sets up the progress display before the lines are read. Fin runs after reading and calls
 * Enregistrement only when no line failed and the extractor is graphical. Enregistrement checks
 * that each name was found in the database, sends the valid totals in batches and then sends the
 * control file.
 */
using LoadResources;
using ralrifen_GestionStock.Metier;
using ralrifen_GestionStock.Metier.BaseSetup;
using ralrifen_GestionStock.Metier.Tools;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using System;
using System.Collections.Generic;
using TemplateObjet;
using TemplateObjet.ParamsControl;
using mellaNia.Utilitaire;
using mellaNia.Common;

namespace mellaNia.Importateur
{
    public class IBudget
        : Extracteur
    {
        /// <summary>
        /// Merged budgets, keyed by raw collection, supplier and classification text joined with
        /// dashes; filled by Import and read by Enregistrement.
        /// </summary>
        Dictionary<string, budget> _budget = new Dictionary<string, budget>();
        /// <summary>
        /// Counts distinct keys, not input lines; it sets the size of the write progress step.
        /// </summary>
        long _Cpt;

        public IBudget(IExtracteur IExtracteur, IParamsValues UserParams, OptionImp OptionImp, string No_Param_Referencier, bool ForcerMonnaies, string No_Monnaies)
            : base(IExtracteur, UserParams, OptionImp, No_Param_Referencier, "", ForcerMonnaies, No_Monnaies)
        {
            
        }

        #region Properties
        public override TImp TypeImport { get { return TImp.Budget; } }
        #endregion


        /// <summary>
        /// Only fields marked active are copied; inactive text fields stay empty and numbers stay
        /// zero.
        /// </summary>
        protected override void Import(ProgressTraitment Source, int Cpt, string Ligne)
        {
            budget budget = new budget();

            InfoChamp qteBudget = _InfoImportation[ChampDImportation.qtebudget];
            if (qteBudget.Actif)
            {
                budget.Qte = qteBudget.ChampInt;
            }
            InfoChamp montantBudget = _InfoImportation[ChampDImportation.montantbudget];
            if (montantBudget.Actif)
            {
                budget.Montant = montantBudget.ChampNumeric;
            }

            InfoChamp collection = _InfoImportation[mellaNia.Common.ChampDImportation.Collection];
            if (collection.Actif)
            {
                budget.Collection = collection.Champ;
            }

            InfoChamp fournisseur = _InfoImportation[mellaNia.Common.ChampDImportation.Code_Fournisseur];
            if (fournisseur.Actif)
            {
                budget.Fournisseur = fournisseur.Champ;
            }

            InfoChamp classification = _InfoImportation[mellaNia.Common.ChampDImportation.codeClabudget];
            if (classification.Actif)
            {
                budget.Classification = classification.Champ;
            }

            ContexteMetier ctx = _IExtracteur.CreateContexteMetier(Source);


            // Names are lowercased before lookup; a null result means no match and is reported
            // later in Enregistrement.
            budget.NoCollection = (long?)ctx.SQLReader(string.Format("SELECT no_collection FROM collection WHERE libelle = '{0}'", RepCommon.StringSQL.AddSlash(budget.Collection.ToLower())));
            budget.NoFournisseur = (long?)ctx.SQLReader(string.Format("SELECT no_fournisseur FROM fournisseur WHERE nom = '{0}'", RepCommon.StringSQL.AddSlash(budget.Fournisseur.ToLower())));
            budget.NoClassification = (long?)ctx.SQLReader(string.Format("SELECT no_classification FROM classification WHERE t_coderef = '{0}'", RepCommon.StringSQL.AddSlash(budget.Classification.ToLower())));


            // The key uses the text as read, without lowercasing, so keys that differ only in case
            // become separate entries. Example: "Ete-F1-C1" with quantity 5 and amount 10.5, then
            // again with quantity 3 and amount 2, gives one entry with quantity 8 and amount 12.5,
            // and _Cpt stays 1.
            string code = budget.Collection + "-" + budget.Fournisseur + "-" + budget.Classification;
            if (!_budget.ContainsKey(code))
            {
                _budget.Add(code, budget);
                _Cpt++;
            }
            else
            {
                // On a repeated key, the ids from the first line are kept and only the totals are
                // added.
                _budget[code].Qte += budget.Qte;
                _budget[code].Montant += budget.Montant;
            }
        }

        protected override void Init(ProgressTraitment Source)
        {
            //On Crée les différentes étapes pour les barres de progression
            Source.Stats.ClearSteps();
            Source.Stats.AddStep(new ProgressStep(LoadPack.Translate("Importation des Budgets"), LoadPack.Translate("Traitement du fichier"), false));
            Source.Stats.Invalidate();

            IExtracteur.Message(LoadPack.Translate("Traitement des Budgets"));
        }

        protected override void Fin(ProgressTraitment Source)
        {
            // If any line failed, processing stops and nothing is written.
            if (CptError != 0)
            {
                _ToBeContinue = false;
                return;
            }
            if(_IExtracteur.Graphique)
                Enregistrement(Source);
        }

        #region Enregistrement

        public override void Enregistrement(ProgressTraitment Source)
        {
            ContexteMetier ctx = _IExtracteur.CreateContexteMetier(Source);
            //On Crée les différentes étapes pour les barres de progression
            Source.Stats.ClearSteps();
            Source.Stats.AddStep(new ProgressStep(LoadPack.Translate("Importation des Budgets"), LoadPack.Translate("Ecriture dans la base"), true));
            // Step 0 is sized to the number of distinct budgets counted by Import.
            Source.Stats.ChangeToStep(0, _Cpt);
            Source.Stats.Invalidate();
            
            Instructions Instructions = new Instructions();

            foreach (KeyValuePair<string, budget> b in _budget)
            {
                // An empty collection is reported too, because a collection id is always needed.
                if (!b.Value.NoCollection.HasValue)
                {
                    IExtracteur.Warning(LoadPack.StringFormat("La collection {0} n'existe pas", b.Value.Collection));
                }
                // An empty supplier or classification is allowed and gives no warning.
                if (!b.Value.NoFournisseur.HasValue && b.Value.Fournisseur != "")
                {
                    IExtracteur.Warning(LoadPack.StringFormat("Le fournisseur {0} n'existe pas", b.Value.Fournisseur));
                }
                if (!b.Value.NoClassification.HasValue && b.Value.Classification != "")
                {
                    IExtracteur.Warning(LoadPack.StringFormat("La classification {0} n'existe pas", b.Value.Classification));
                }

                // A budget is written only if its collection was found, and its supplier and
                // classification were each found or left empty. Otherwise it is skipped, and only
                // the warnings above are shown.
                if (b.Value.NoCollection.HasValue && (b.Value.NoFournisseur.HasValue || b.Value.Fournisseur == "") && (b.Value.NoClassification.HasValue || b.Value.Classification == ""))
                {
                    Instructions.Add(MetierBudget.GetInstruction(b.Value.NoCollection.Value, b.Value.NoFournisseur, b.Value.NoClassification, b.Value.Qte, b.Value.Montant));
                }

                // The count is checked after each add, so a batch is sent once it reaches 101
                // instructions and a new list is started.
                if (Instructions.Count > 100)
                {
                    ctx.SendToReplicateur(Instructions, Constantes.RepPriorities.Normal, Constantes.JobTypes.Synchronization, null, false);
                    Instructions = new Instructions();
                }
            }

            // Sends whatever is left after the loop, even if the list is empty.
            ctx.SendToReplicateur(100, Instructions, Constantes.RepPriorities.Normal, Constantes.JobTypes.Synchronization, null, false);

            _IExtracteur.SendToReplicateur(Source, AddControlFile());
        }

        #endregion

        /// <summary>
        /// Holds the merged values for one key; the nullable ids stay null when the lookup found no
        /// row.
        /// </summary>
        class budget
        {
            public string Collection = "";
            public long? NoCollection;
            public string Classification = "";
            public long? NoClassification;
            public string Fournisseur = "";
            public long? NoFournisseur;
            public int Qte = 0;
            public decimal Montant = 0M;
        }
    }
}
