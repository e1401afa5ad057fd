// Stand-in for the outside library NetworkLayer: imported by the model importer (IModeleNew), nothing used.
namespace NetworkLayer { class Vide { } }
