using System.Collections.Generic;
using RepMetier;

namespace ralrifen_GestionStock.Metier.Mouvement
{
    /// <summary>Nature of a store movement; stored as int in mvtmagasin.typeent and mvtent.optionent.</summary>
    public enum TypeRealMvt { Aucune, TmpReception, CommandeInterne, ReceptionStock, EmissionStock, Devis, CommmandeClient, VenteClient }

    /// <summary>Subtype of a movement (mvtmagasin.soustype); RecCdeParTra = reception of supplier orders split by transfer.</summary>
    public enum TypeUniversalMvt { Aucun, RecCdeParTra }

    /// <summary>Entry policy (mvtent.politiquedesaisie); Aucune = the user's local default.</summary>
    public enum PolitiqueDeSaisie { Aucune }

    /// <summary>Cession price policy of the user (setting PolitiqueDePrixDeCession); Aucun = no right to pricing.</summary>
    public enum PolitiqueDePrixDeCession { Aucun }

    /// <summary>Rounding options of a movement.</summary>
    public interface IOptionOArondi
    {
    }

    public static class MvtTransfert
    {
        /// <summary>Line types of the transfer screen; MetierMvt ranks them in this order.</summary>
        public enum TypeLigneAffiche { Cde, QciM, Liv, PerfVte, Vte, Stock, QtTotalCdeTra, QtCdeTra, Demande, DemandeMagUnique, QtCdeTraRes, QtTotalCdeTraRes, StockFin, QteStockFinAttente }
    }

    /// <summary>A store: its name, and whether it takes part in the loaded movement.</summary>
    internal class InfoMagasin
    {
        public string Nom;
        public bool ActifPlan { get; set; }
    }

    /// <summary>The emitting and receiving headers of one transfer pair.</summary>
    internal class InfomagasinLien
    {
        public TClassTable MvtMagasinE { get; set; }
        public TClassTable MvtMagasinR { get; set; }
    }

    /// <summary>Headers in writing order: saved ones first, then new ones; within each, the configured type first.</summary>
    internal class SortCreateMvtMagasin : IComparer<TClassTable>
    {
        private readonly MetierMvt _Metier;
        public SortCreateMvtMagasin(MetierMvt m) { _Metier = m; }

        public int Compare(TClassTable x, TClassTable y) => Rang(x).CompareTo(Rang(y));

        private int Rang(TClassTable mvtmagasin) =>
            (mvtmagasin.IsCreation ? 2 : 0) + ((TypeRealMvt)mvtmagasin["typeent"] == _Metier.GetMvtEntTypeEntConfiguration() ? 0 : 1);
    }

    internal class Ref_MvtEnt : RefTable
    {
        public Ref_MvtEnt(long? NoCollectionDefaut) : base("mvtent", new Ref_MvtCde(), new Ref_MvtMagasin())
        {
            Defauts["no_collection"] = NoCollectionDefaut;
            Defauts["optionent"] = 0;
            Defauts["politiquedesaisie"] = 0;
        }
    }

    internal class Ref_MvtCde : RefTable { public Ref_MvtCde() : base("mvtcde") { } }
    internal class Ref_MvtMagasin : RefTable { public Ref_MvtMagasin() : base("mvtmagasin", new Ref_MvtLig()) { } }
    internal class Ref_MvtLig : RefTable { public Ref_MvtLig() : base("mvtlig", new Ref_MvtDet()) { } }
    internal class Ref_MvtDet : RefTable { public Ref_MvtDet() : base("mvtdet") { } }
    internal class Ref_MvtMagasinLien : RefTable { public Ref_MvtMagasinLien() : base("mvtmagasinlien") { } }
}
