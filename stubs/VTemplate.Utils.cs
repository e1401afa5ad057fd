// Stand-in for the outside library VTemplate.Utils: imported by ListeVentesNF525.cs, nothing used.
namespace VTemplate.Utils { class Vide { } }
