// Stand-in for the outside library Listes (the program's lists): imported by the classification screen, nothing used.
namespace Listes { class Vide { } }
