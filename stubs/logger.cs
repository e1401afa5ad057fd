// Stand-in for the outside library logger: imported by the model importer (IModeleNew), nothing used.
namespace logger { class Vide { } }
