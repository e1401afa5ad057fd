/*
 * Loads one modele row with its critmod variants (each with its article rows) and its theme rows,
 * through the table tree the Ref_ classes declare. LoadFromCritMod finds the model number from a
 * variant, loads it, then reads the labels of the variants' levels, collections and seasons into a
 * dictionary that every CritMod wrapper shares through its back reference. LoadFromModeleOnly
 * loads the same tree without reading labels, so GetNiveau, GetCollection and GetSaison then give
 * null. CritMods and Themes build fresh wrappers over the loaded rows on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepGestionBase;
using RepGestionBase.Replication;
using RepMetier;

namespace ralrifen_GestionStock.Metier.Mouvement
{
    /// <summary>
    /// A model (modele) with its variants (critmod) and their articles per store and size (article).
    /// </summary>
    public partial class MetierModele : CMetier
    {
        /// <summary>
        /// The root row of the model, set in NewClass; every getter and setter of the model and its
        /// variants goes through this tree.
        /// </summary>
        private TClassTable _Modele;

        public MetierModele() : base(false)
        {
            NewMetier();
        }

        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            _Modele = new TClassTable(Parent, new Ref_Modele(), ContexteCMetier);
            return new TClassTable[] { _Modele };
        }

        /// <summary>The model of that variant, with all its variants.</summary>
        public static MetierModele LoadFromCritMod(ContexteMetier ctx, long NoCritMod, object Traitement)
        {
            object no_modele = ctx.SQLReader(string.Format("SELECT no_modele FROM critmod WHERE no_critmod = {0}", NoCritMod));
            MetierModele metier = new MetierModele();
            // When the variant is not found the model is returned empty, unloaded and without
            // labels.
            if (no_modele != null)
            {
                metier.Load(ctx, Convert.ToInt64(no_modele));
                // Labels are read only after Load, because the query filters on the model number
                // that Load puts in the row.
                metier.LireLibelles(ctx);
            }
            return metier;
        }

        /// <summary>The model of that number, with all its variants.</summary>
        public static MetierModele LoadFromModeleOnly(ContexteMetier ctx, long NoModele, bool b, object Traitement)
        {
            MetierModele metier = new MetierModele();
            metier.Load(ctx, NoModele);
            return metier;
        }

        public long? GetModeleNoModele()
        {
            return (long?)_Modele["no_modele"];
        }

        /// <summary>The variants of the model, in the order they were read or added.</summary>
        public List<CritMod> CritMods
        {
            // Each wrapper gets _MetierModele so that LibelleDe can reach the shared _Libelles; a
            // wrapper built elsewhere without it would throw there.
            get { return ((TClassTable)_Modele.GetTables("critmod")).Select(l => new CritMod(l) { _MetierModele = this }).ToList(); }
        }

        public CritMod GetCritMod(long NoCritMod)
        {
            // A variant added but not yet saved has a null No_CritMod and is found only through
            // its MagicNumber.
            return CritMods.FirstOrDefault(c => c.No_CritMod == NoCritMod);
        }

        public CritMod GetCritMod(MagicNumber MagicCritMod)
        {
            return CritMods.FirstOrDefault(c => c.MagicCritMod == MagicCritMod);
        }

        /// <summary>Labels of the levels, collections and seasons of the variants, by table and key ("niveau1/5").</summary>
        private readonly Dictionary<string, string> _Libelles = new Dictionary<string, string>();

        private void LireLibelles(ContexteMetier ctx)
        {
            foreach (string t in new[] { "niveau1", "niveau2", "niveau3", "niveau4", "collection", "saison" })
                ctx.SQLReader(string.Format("SELECT no_{0}, libelle FROM {0} WHERE no_{0} IN (SELECT no_{0} FROM critmod WHERE no_modele = @p0)", t),
                    data => _Libelles[t + "/" + data.DataReader.GetString(0)] = data.DataReader.GetString(1), GetModeleNoModele());
        }

        /// <summary>The themes of the model.</summary>
        public List<Theme> Themes
        {
            get { return ((TClassTable)_Modele.GetTables("theme")).Select(l => new Theme(l)).ToList(); }
        }

        /// <summary>The photo sequence bound to that variant, written on the next save.</summary>
        public void SetCritModNoSequencePhoto(MagicNumber MagicCritMod, long? NoSequencePhoto)
        {
            // The magic number must belong to a variant of this model; otherwise GetCritMod gives
            // null and this line throws.
            GetCritMod(MagicCritMod)._Ligne["no_sequencephoto"] = NoSequencePhoto;
        }

        public class Theme
        {
            private readonly TClassTable _Ligne;

            internal Theme(TClassTable ligne)
            {
                _Ligne = ligne;
            }

            public string Libelle { get { return (string)_Ligne["libelle"]; } }
        }

        public partial class CritMod
        {
            internal readonly TClassTable _Ligne;

            internal CritMod(TClassTable ligne)
            {
                _Ligne = ligne;
            }

            public long? No_CritMod { get { return (long?)_Ligne["no_critmod"]; } }

            public MagicNumber MagicCritMod { get { return _Ligne.MagicNumber; } }

            internal MetierModele _MetierModele;

            public string Libelle { get { return (string)_Ligne["libelle"]; } }
            public object GetNiveau(int n) { return LibelleDe("niveau" + n); }
            public object GetCollection() { return LibelleDe("collection"); }
            public object GetSaison() { return LibelleDe("saison"); }
            /// <summary>
            /// A null pm counts as false, so Pm is false until the flag is set.
            /// </summary>
            public bool Pm { get { return (bool)(_Ligne["pm"] ?? false); } }
            public string Zonage { get { return (string)_Ligne["zonage"]; } }
            public string GetCritPropriete(byte n) { return (string)_Ligne["propriete" + n]; }
            /// <summary>
            /// A null quarantine counts as 0.
            /// </summary>
            public int Quarantaine { get { return Convert.ToInt32(_Ligne["quarantaine"] ?? 0); } }
            public long? No_SequencePhoto { get { return (long?)_Ligne["no_sequencephoto"]; } }

            /// <summary>The label of the row of that table that the variant points at; null when none.</summary>
            private string LibelleDe(string table)
            {
                string s;
                object no = _Ligne["no_" + table];
                // Null both when the variant points at no row and when the label was not read, as
                // after LoadFromModeleOnly.
                return no != null && _MetierModele._Libelles.TryGetValue(table + "/" + no, out s) ? s : null;
            }
        }

        private class Ref_Modele : RefTable
        {
            /// <summary>
            /// The children declared here are what GetTables("critmod") and GetTables("theme")
            /// reach on the model row.
            /// </summary>
            public Ref_Modele() : base("modele", new Ref_CritMod(), new Ref_Theme()) { }
        }

        private class Ref_Theme : RefTable
        {
            public Ref_Theme() : base("theme") { }
        }

        private class Ref_CritMod : RefTable
        {
            /// <summary>
            /// Articles hang under each variant, where CritMod.AddArticle looks for and adds them.
            /// </summary>
            public Ref_CritMod() : base("critmod", new Ref_Article()) { }
        }

        private class Ref_Article : RefTable
        {
            public Ref_Article() : base("article") { }
        }
    }
}
