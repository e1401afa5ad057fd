// Stand-in for the outside library ralrifen_iCatalog (the web catalogue's treatments): imported by the model importer
// (IModeleNew), nothing used.
namespace ralrifen_iCatalog.Traitement { class Vide { } }
namespace ralrifen_iCatalog.Traitement.Configuration { class Vide { } }
namespace ralrifen_iCatalog.Traitement.Configuration.Champ { class Vide { } }
namespace ralrifen_iCatalog.Traitement.Configuration.Filter { class Vide { } }
