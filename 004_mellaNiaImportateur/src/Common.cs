// The names an import file's referencier gives to the fields of a line and to the options of an import:
// the keys of Extracteur._InfoImportation.
namespace mellaNia.Common
{
    public enum ChampDImportation
    {
        qtebudget, montantbudget, Collection, Code_Fournisseur, codeClabudget,
        StockAlert, qteCdeShowroom, qteEclatShowroom, Magasin, dateCdeShowroom
    }

    public enum OptionImportion
    {
        RechercheModele, CodePolaris, CodeBizarre, CrontroleMarque, CrontroleCat1, CrontroleCat2, CrontroleCat3, CrontroleCat4,
        CrontroleRFS, CrontroleNiv1, CrontroleNiv2, CrontroleNiv3, CrontroleNiv4
    }

    public enum TBool { False, True }
}
