// The project's own namespaces that ListeVentesNF525.cs imports; their classes are not part of this project.
namespace Ventes.Banque { }
namespace Ventes.Banque.Helpers { }
namespace Ventes.RapportCA.Utils { }
