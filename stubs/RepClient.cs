// Stand-in for the outside library RepClient: imported by ListeVentesNF525.cs, nothing used.
namespace RepClient { class Vide { } }
