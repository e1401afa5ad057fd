using RepGestionBase;

namespace ralrifen_GestionStock.Metier.Mouvement
{
    /// <summary>A package grid (colisgrille), found by its label.</summary>
    public class MetierColis
    {
        private long? _NoColisGrille;

        /// <summary>The grid of that label; its number is null when there is none.</summary>
        public static MetierColis LoadFromColisGrilleLibelle(ContexteMetier ctx, string Libelle)
        {
            MetierColis metier = new MetierColis();
            ctx.SQLReader("SELECT no_colisgrille, libelle FROM colisgrille ORDER BY no_colisgrille", data =>
            {
                if (metier._NoColisGrille == null && data.DataReader.GetString(1) == Libelle)
                    metier._NoColisGrille = data.DataReader.GetInt64(0);
            });
            return metier;
        }

        public long? GetColisGrilleNoColisGrille()
        {
            return _NoColisGrille;
        }
    }
}
