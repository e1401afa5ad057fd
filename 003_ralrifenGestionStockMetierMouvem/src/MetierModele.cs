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
            if (no_modele != null) metier.Load(ctx, Convert.ToInt64(no_modele));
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
            get { return ((TClassTable)_Modele.GetTables("critmod")).Select(l => new CritMod(l)).ToList(); }
        }

        public CritMod GetCritMod(long NoCritMod)
        {
            return CritMods.FirstOrDefault(c => c.No_CritMod == NoCritMod);
        }

        public CritMod GetCritMod(MagicNumber MagicCritMod)
        {
            return CritMods.FirstOrDefault(c => c.MagicCritMod == MagicCritMod);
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
        }

        private class Ref_Modele : RefTable
        {
            public Ref_Modele() : base("modele", new Ref_CritMod()) { }
        }

        private class Ref_CritMod : RefTable
        {
            public Ref_CritMod() : base("critmod", new Ref_Article()) { }
        }

        private class Ref_Article : RefTable
        {
            public Ref_Article() : base("article") { }
        }
    }
}
