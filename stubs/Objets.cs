// Stand-in for the outside library Objets (the program's shared business objects):
// only the namespaces ListeVentesNF525.cs imports, empty, and the types its `using static` lines need.
// (A namespace with no type does not reach another assembly, so each empty one holds an internal class Vide.)
namespace Objets.BDDParcGlobal { class Vide { } }
namespace Objets.DatabaseComponent { class Vide { } }
namespace Objets.PlugIn { class Vide { } }
namespace Objets._00_Parametres.Systeme { class Vide { } }
namespace Objets._20_Articles.Stock { class Vide { } }
namespace Objets._21_Ventes { class Vide { } }
namespace Objets._21_Ventes.Devis_BC { class Vide { } }
namespace Objets._21_Ventes.Factures { class Vide { } }
namespace Objets._21_Ventes.Interfaces.Erreur { class Vide { } }
namespace Objets._21_Ventes.InterroDocVte { class Vide { } }
namespace Objets._21_Ventes.Ligne { class Vide { } }
namespace Objets._21_Ventes.BonsExpedition { class Vide { } }
namespace Objets._21_Ventes.BonsLivraison { class Vide { } }
namespace Objets._21_Ventes.Cession { class Vide { } }
namespace Objets._21_Ventes.Entete { class Vide { } }
namespace Objets._21_Ventes.Factures_PotentiellesDoublons { class Vide { } }
namespace Objets._21_Ventes.Communs { class Vide { } }
namespace Objets._21_Ventes.Reglement { class Vide { } }
namespace Objets._31_Ciel { class Vide { } }
namespace Objets._31_Ciel._10_TableFixeExportation
{
    public static class cTableFixeExportation { }
}
namespace Objets._41_Criteres
{
    public static class VBoxFiltre { }
}
namespace Objets._41_Criteres.Filtre { class Vide { } }
namespace Objets._41_Criteres.Selection { class Vide { } }
namespace Objets._41_Criteres.Champ { class Vide { } }
namespace Objets.DataEtat { class Vide { } }
namespace Objets.UIComponent { class Vide { } }
namespace Objets.TokenLib { class Vide { } }
namespace Objets.Token { class Vide { } }
namespace Objets.BDDCommon { class Vide { } }
namespace Objets._50_Comptabilite.Plan_Comptable { class Vide { } }
