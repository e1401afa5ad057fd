/*
 * Holds one classification row and its per-website catalogue rows in memory, built through
 * NewClass. CreateClassification sets the parent of a new classification, and LoadClassification
 * reads a stored one and then its parent. The full reference code (t_coderef) is the parent's
 * cached t_coderef followed by the classification's own code, and it is rebuilt whenever the code
 * or the parent is set. Website rows are reached through AddSiClassification. ListCheckData
 * returns numbered errors for the screen to map to messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepGestionBase;
using RepMetier;

namespace ralrifen_GestionStock.Metier.BaseSetup
{
    /// <summary>
    /// A classification (a node of the product tree: classification) with its catalogue data per website (siclassification).
    /// Its full reference code (t_coderef) is its parent's followed by its own code.
    /// </summary>
    public class MetierClassification : CMetier
    {
        /// <summary>
        /// The classification row that every getter and setter reads and writes; it is assigned in
        /// NewClass.
        /// </summary>
        private TClassTable _Classification;

        // The parent as read from the base.
        private string _CodeRefParent = "";
        /// <summary>
        /// Stays null when there is no parent or the parent row is not found;
        /// GetNomClassificationParent then shows only "Parent".
        /// </summary>
        private string _LibelleParent;

        public MetierClassification() : base(false)
        {
            NewMetier();
        }

        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            // Ref_Classification brings the defaults for terminal and use, and the
            // siclassification child table that AddSiClassification reaches.
            _Classification = new TClassTable(Parent, new Ref_Classification(), ContexteCMetier);
            return new TClassTable[] { _Classification };
        }

        public static MetierClassification CreateClassification(ContexteMetier ctx, long? NoClassificationLien)
        {
            MetierClassification metier = new MetierClassification();
            // Reads the parent's code at once: with parent 12 whose t_coderef is "AB", a later
            // SetClassificationCode("C") stores "ABC".
            metier.SetClassificationNoClassificationLien(ctx, NoClassificationLien);
            return metier;
        }

        public static MetierClassification LoadClassification(ContexteMetier ctx, long NoClassification)
        {
            MetierClassification metier = new MetierClassification();
            // Load returns false when no row has that number, so an unknown number throws instead
            // of returning an empty classification.
            if (!metier.Load(ctx, NoClassification))
                throw new ArgumentException(string.Format("Classification {0} inexistante", NoClassification));
            // Fills the cached parent code and label from the stored parent; without it a later
            // SetClassificationCode would store the own code alone, dropping the parent's prefix.
            metier.LireParent(ctx);
            return metier;
        }

        /// <summary>An empty classification, for a record that has none.</summary>
        public static MetierClassification PourDelete()
        {
            return new MetierClassification();
        }

        public string GetClassificationCode() { return (string)_Classification["code"] ?? ""; }

        public void SetClassificationCode(string Code)
        {
            _Classification["code"] = Code;
            // The reference code uses the cached parent code, so it is correct only after that
            // cache has been filled by LireParent.
            _Classification["t_coderef"] = GetClassificationCodeRef();
        }

        /// <summary>
        /// Example: parent code "AB" and own code "C" give "ABC"; with no parent the result is "C".
        /// </summary>
        public string GetClassificationCodeRef() { return _CodeRefParent + GetClassificationCode(); }

        public string GetClassificationLibelle() { return (string)_Classification["libelle"] ?? ""; }
        public void SetClassificationLibelle(string Libelle) { _Classification["libelle"] = Libelle; }

        public string GetClassificationHSCode() { return (string)_Classification["hscode"] ?? ""; }
        public void SetClassificationHSCode(string HSCode) { _Classification["hscode"] = HSCode; }

        public long? GetClassificationNoClassificationLien() { return (long?)_Classification["no_classificationlien"]; }

        /// <summary>Sets the parent (null = none) and rebuilds the full reference code from the parent's.</summary>
        public void SetClassificationNoClassificationLien(ContexteMetier ctx, long? NoClassificationLien)
        {
            _Classification["no_classificationlien"] = NoClassificationLien;
            // The parent is read before the reference code is rebuilt, so the new parent's prefix
            // replaces the old one.
            LireParent(ctx);
            _Classification["t_coderef"] = GetClassificationCodeRef();
        }

        private void LireParent(ContexteMetier ctx)
        {
            // Cleared first, so that a null parent, or a parent number with no row, leaves an
            // empty prefix and a null label.
            _CodeRefParent = "";
            _LibelleParent = null;
            long? parent = GetClassificationNoClassificationLien();
            if (parent.HasValue)
                ctx.SQLReader("SELECT t_coderef, libelle FROM classification WHERE no_classification = @p0", data =>
                {
                    _CodeRefParent = data.DataReader.GetString(0);
                    _LibelleParent = data.DataReader.GetString(1);
                }, parent.Value);
        }

        public long? GetClassificationNoGrilleTaille() { return (long?)_Classification["no_grille_taille"]; }
        public void SetClassificationNoGrilleTaille(long? No) { _Classification["no_grille_taille"] = No; }

        public long? GetClassificationNoGroupeTaxe() { return (long?)_Classification["no_groupe_taxe"]; }
        public void SetClassificationNoGroupeTaxe(long? No) { _Classification["no_groupe_taxe"] = No; }

        public long? GetClassificationNoEtiquette() { return (long?)_Classification["no_etiquette"]; }
        public void SetClassificationNoEtiquette(long? No) { _Classification["no_etiquette"] = No; }

        public long? GetClassificationNoSaison() { return (long?)_Classification["no_saison"]; }
        public void SetClassificationNoSaison(long? No) { _Classification["no_saison"] = No; }

        /// <summary>End of the branch: nothing goes under it, and it holds the defaults of its products.</summary>
        public bool GetClassificationTerminal() { return (bool)_Classification["terminal"]; }

        public void SetClassificationTerminal(bool Terminal)
        {
            // Silently ignored once the classification has been saved; only a classification still
            // being created takes the new value.
            if (!IsTerminalAssolue()) _Classification["terminal"] = Terminal;
        }

        /// <summary>The end-of-branch flag of a saved classification cannot be changed.</summary>
        public bool IsTerminalAssolue() { return !_Classification.IsCreation; }

        public string GetNomClassificationParent()
        {
            return _LibelleParent == null ? "Parent" : "Parent : " + _LibelleParent;
        }

        public string GetNomClassification()
        {
            return GetClassificationLibelle() == "" ? "Classification" : "Classification : " + GetClassificationLibelle();
        }

        /// <summary>Usable for the creation of products.</summary>
        public bool Use
        {
            // A new row gets true from the defaults of Ref_Classification.
            get { return (bool)_Classification["use"]; }
            set { _Classification["use"] = value; }
        }

        /// <summary>Display options.</summary>
        public string Options
        {
            get { return (string)_Classification["options"] ?? ""; }
            set { _Classification["options"] = value; }
        }

        /// <summary>The catalogue data of that website, added when there is none; null for no website.</summary>
        public SiClassification AddSiClassification(long? NoWebsite)
        {
            // With no website, no row is added and the caller gets null.
            if (!NoWebsite.HasValue) return null;
            TClassTables sites = _Classification.GetTables("siclassification");
            // An existing row for the website is reused, so repeated calls for one website never
            // add a second row.
            TClassTable ligne = sites.FirstOrDefault(l => (long?)l["no_website"] == NoWebsite);
            if (ligne == null)
            {
                // The new row is created in the siclassification rows of this classification, with
                // the website number set at once.
                ligne = new TClassTable(sites, sites.Ref, _ContexteCMetier);
                ligne["no_website"] = NoWebsite;
            }
            return new SiClassification(ligne);
        }

        /// <summary>
        /// 1 no label, 2 no code; for a terminal classification, a size grid (3), label layout (4), season (5) or tax (6)
        /// that is no row of its table. The screen maps 7 to 13 too, but nothing shows what they check: no rule for them.
        /// </summary>
        public override List<int> ListCheckData(ContexteMetier ctx)
        {
            List<int> erreurs = new List<int>();
            if (GetClassificationLibelle().Trim() == "") erreurs.Add(1);
            if (GetClassificationCode().Trim() == "") erreurs.Add(2);
            // Only a terminal classification is checked for its references; Existe reports false
            // for a null number, so an unset grid, label layout, season or tax gives its error
            // too. Example: a terminal classification with no season gets 5.
            if (GetClassificationTerminal())
            {
                if (!Existe(ctx, "SELECT 1 FROM grille_taille WHERE no_grille_taille = @p0", GetClassificationNoGrilleTaille())) erreurs.Add(3);
                if (!Existe(ctx, "SELECT 1 FROM etiquette WHERE no_etiquette = @p0", GetClassificationNoEtiquette())) erreurs.Add(4);
                if (!Existe(ctx, "SELECT 1 FROM saison WHERE no_saison = @p0", GetClassificationNoSaison())) erreurs.Add(5);
                if (!Existe(ctx, "SELECT 1 FROM groupe_taxe WHERE no_groupe_taxe = @p0", GetClassificationNoGroupeTaxe())) erreurs.Add(6);
            }
            return erreurs;
        }

        private static bool Existe(ContexteMetier ctx, string sql, params object[] valeurs)
        {
            bool existe = false;
            // Only the first value is tested for null; when it is null the query is skipped, and
            // otherwise a single row returned is enough.
            if (valeurs[0] != null) ctx.SQLReader(sql, data => existe = true, valeurs);
            return existe;
        }

        /// <summary>The catalogue data of the classification on one website.</summary>
        public class SiClassification
        {
            private readonly TClassTable _Ligne;

            internal SiClassification(TClassTable ligne)
            {
                _Ligne = ligne;
            }

            public long? No_SequencePhoto
            {
                get { return (long?)_Ligne["no_sequencephoto"]; }
                set { _Ligne["no_sequencephoto"] = value; }
            }

            public string Libelle
            {
                get { return (string)_Ligne["libelle"] ?? ""; }
                set { _Ligne["libelle"] = value; }
            }

            /// <summary>The description's lines.</summary>
            public string[] Descriptions
            {
                // Splits on both CRLF and LF; a null or empty description gives an array holding
                // one empty string.
                get { return ((string)_Ligne["description"] ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.None); }
            }

            public string Description
            {
                // Write-only; the text is read back through Descriptions, as lines.
                set { _Ligne["description"] = value; }
            }

            public string Summary
            {
                get { return (string)_Ligne["summary"] ?? ""; }
                set { _Ligne["summary"] = value; }
            }

            public int Ordre
            {
                // Convert.ToInt32 accepts whatever numeric type the row holds, and a null order
                // reads as 0.
                get { return Convert.ToInt32(_Ligne["ordre"] ?? 0); }
                set { _Ligne["ordre"] = value; }
            }
        }

        private class Ref_Classification : RefTable
        {
            public Ref_Classification() : base("classification", new Ref_SiClassification())
            {
                // Defaults for a new classification: not terminal, and usable for the creation of
                // products.
                Defauts["terminal"] = false;
                Defauts["use"] = true;
            }
        }

        private class Ref_SiClassification : RefTable
        {
            public Ref_SiClassification() : base("siclassification") { }
        }
    }
}
