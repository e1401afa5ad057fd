// Stand-in for the outside library Databases: imported by ListeVentesNF525.cs, nothing used.
namespace Databases { class Vide { } }
namespace Databases.DBHelper { class Vide { } }
namespace Databases.DBHelper.SaaSHelper { class Vide { } }
