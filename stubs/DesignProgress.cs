// Stand-in for the outside library DesignProgress (progress of long treatments): imported by the classification
// screen, nothing used (its progress objects are TemplateObjet's).
namespace DesignProgress { class Vide { } }
