// The budget of a collection for one supplier and one classification: the row the budget import writes.
using RepGestionBase.Replication;

namespace ralrifen_GestionStock.Metier
{
    public static class MetierBudget
    {
        /// <summary>The instruction that writes one budget row.</summary>
        public static Instruction GetInstruction(long noCollection, long? noFournisseur, long? noClassification, int qte, decimal montant)
        {
            return new InsInsertMagic("budget", new[] {
                new Field("no_collection", noCollection), new Field("no_fournisseur", noFournisseur),
                new Field("no_classification", noClassification), new Field("qte", qte), new Field("montant", montant) });
        }
    }
}

namespace ralrifen_GestionStock.Metier.BaseSetup { }

namespace ralrifen_GestionStock.Metier.Tools { }
