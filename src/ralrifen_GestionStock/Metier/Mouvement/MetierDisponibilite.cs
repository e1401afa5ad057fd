using System;
using System.Linq;
using RepGestionBase;
using RepMetier;

namespace ralrifen_GestionStock.Metier.Mouvement
{
    /// <summary>
    /// The availabilities of a variant, one row of disponibilite per size: type and date of availability, the supplier's
    /// stock, the same for packs, the date of placing in store, bulk, the supplier's size.
    /// </summary>
    public class MetierDisponibilite : CMetier
    {
        private TClassTable _CritMod;

        public MetierDisponibilite() : base(false)
        {
            NewMetier();
        }

        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            _CritMod = new TClassTable(Parent, new Ref_CritModDispo(), ContexteCMetier);
            return new TClassTable[] { _CritMod };
        }

        /// <summary>The variant's availabilities as stored (none at first).</summary>
        public static MetierDisponibilite LoadFromCritmod(ContexteMetier ctx, long NoCritMod, bool b)
        {
            MetierDisponibilite metier = new MetierDisponibilite();
            metier.Load(ctx, NoCritMod);
            return metier;
        }

        /// <summary>Sets the availability of that size, adding its row when it has none.</summary>
        public void AddDispo(long NoLibTaille, int TypeDispo, DateTime? DateDispo, int StockFourn, int TypeDispoPack, DateTime? DateDispoPack,
            DateTime? DateMEP, bool? VracTaille, string TailleFour)
        {
            TClassTable dispos = _CritMod.GetTables("disponibilite");
            TClassTable dispo = dispos.FirstOrDefault(d => Equals(d["no_libtaille"], NoLibTaille)) ?? new TClassTable(dispos, dispos.Ref, null);
            dispo["no_libtaille"] = NoLibTaille;
            dispo["typedispo"] = TypeDispo;
            dispo["datedispo"] = DateDispo;
            dispo["stockfourn"] = StockFourn;
            dispo["typedispopack"] = TypeDispoPack;
            dispo["datedispopack"] = DateDispoPack;
            dispo["datemep"] = DateMEP;
            dispo["vrac"] = VracTaille;
            dispo["taillefour"] = TailleFour;
        }

        private class Ref_CritModDispo : RefTable
        {
            public Ref_CritModDispo() : base("critmod", new Ref_Disponibilite()) { }
        }

        private class Ref_Disponibilite : RefTable
        {
            public Ref_Disponibilite() : base("disponibilite") { }
        }
    }
}
