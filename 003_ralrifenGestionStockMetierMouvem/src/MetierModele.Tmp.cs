namespace ralrifen_GestionStock.Metier.Mouvement
{
    public partial class MetierModele
    {
        public partial class CritMod
        {
            public string Zonage { get { return (string)_Ligne["zonage"]; } }
            public bool Pm { get { return (bool)_Ligne["pm"]; } }
        }
    }
}
