// Stand-in for the outside library Sociétés: imported by ListeVentesNF525.cs, nothing used.
namespace Sociétés { class Vide { } }
