// Stand-in for the outside library PlugIns: imported by the model importer (IModeleNew), nothing used.
namespace PlugIns { class Vide { } }
