/*
 * Runs the budget import on CSV files written to the temp folder. Prepare resets keys 9601-9699
 * and referencier 96 and makes the reference rows. The import then runs either through
 * App.Program.Lancer with "import-budget" or directly on an Import host, whose Lignes hold its
 * messages. Budgets renders every budget row as one string for comparison.
 */
using System.IO;
using System.Windows.Forms;
using mellaNia.Importateur;
using mellaNia.Utilitaire;
using RepGestionBase;
using App;
using Xunit;

/// <summary>The budget import (IBudget on Extracteur) through its console host. Keys 9601-9699, referencier 96.</summary>
public class ImportTests
{
    static object Sql(string sql) => Bd.Valeur(sql);

    /// <summary>Fresh references and referencier 96 (collection;supplier;classification;qty;amount); the file's lines written.</summary>
    static string Prepare(params string[] lignes)
    {
        // The deletes come first, so each test starts with no budget and no import record. ON
        // CONFLICT DO NOTHING keeps the reference rows across tests, and the positions 1-5 set the
        // file's column order.
        Sql(@"DELETE FROM budget WHERE no_collection BETWEEN 9601 AND 9699;
            DELETE FROM fichier_import WHERE no_param_referencier = 96; DELETE FROM param_referencier_champ WHERE no_param_referencier = 96;
            INSERT INTO param_referencier_champ (no_param_referencier, champ, position) VALUES
                (96, 'Collection', 1), (96, 'Code_Fournisseur', 2), (96, 'codeClabudget', 3), (96, 'qtebudget', 4), (96, 'montantbudget', 5);
            INSERT INTO collection (no_collection, libelle) VALUES (9601, 'bud ete') ON CONFLICT DO NOTHING;
            INSERT INTO fournisseur (no_fournisseur, nom) VALUES (9601, 'bud dupont') ON CONFLICT DO NOTHING;
            INSERT INTO classification (no_classification, t_coderef) VALUES (9601, 'bud-rob'), (9602, 'bud-pan') ON CONFLICT DO NOTHING;");
        // The file name is the same in every test; the import record is found by that name.
        string fichier = Path.Combine(Path.GetTempPath(), "budget96.csv");
        File.WriteAllLines(fichier, lignes);
        return fichier;
    }

    /// <summary>
    /// Each budget becomes collection/supplier/classification:qty:amount, with concat turning a
    /// null key into an empty field. The budgets are joined by spaces in no_budget order, and
    /// coalesce gives "" when there are none.
    /// </summary>
    static string Budgets() => (string)Sql(@"SELECT coalesce(string_agg(no_collection || '/' || concat(no_fournisseur) || '/' || concat(no_classification)
        || ':' || qte || ':' || montant, ' ' ORDER BY no_budget), '') FROM budget WHERE no_collection BETWEEN 9601 AND 9699");

    static Import Importer(string fichier)
    {
        Import hote = new Import();
        // IBudget gets the host, the user's settings, the normal option and referencier "96".
        hote.Executer(new IBudget(hote, hote.CreateContexteMetier(null).UserParams, OptionImp.Normal, "96", false, ""), fichier);
        return hote;
    }

    [Fact]
    public void ImportBudgetSommeLesLignesParTriplet()
    {
        // Names match whatever their case ("Bud Ete" against 'bud ete'), and decimal comma and
        // point are both read. The two bud-rob lines are summed: 10+5=15 and 1200.50+300=1500.50.
        // The import record counts all 4 lines, the blank one included.
        string fichier = Prepare("Bud Ete;Bud Dupont;bud-rob;10;1200,50", "Bud Ete;Bud Dupont;bud-pan;7;700.25", "", "Bud Ete;Bud Dupont;bud-rob;5;300");
        Form form;
        Assert.Equal(0, App.Program.Lancer(new[] { "import-budget", fichier, "96" }, out form));
        Assert.Equal("9601/9601/9601:15:1500.50 9601/9601/9602:7:700.25", Budgets());
        Assert.Equal("4", Sql("SELECT string_agg(lignes::text, ',') FROM fichier_import WHERE no_param_referencier = 96 AND nom = 'budget96.csv'").ToString());
        // A missing file makes Lancer return 1.
        Assert.Equal(1, App.Program.Lancer(new[] { "import-budget", fichier + ".absent" }, out form));
    }

    [Fact]
    public void ReferenceInconnueAvertieEtSansBudget()
    {
        // Each unknown supplier, collection or classification gives one warning and drops its
        // line. Only the bud-pan line and the two with an empty field are written.
        string fichier = Prepare("Bud Ete;Bud Inconnu;bud-rob;1;10", "Bud Absente;Bud Dupont;bud-rob;2;20", "Bud Ete;Bud Dupont;bud-xxx;3;30",
            "Bud Ete;Bud Dupont;bud-pan;4;40", "Bud Ete;;bud-rob;5;50", "Bud Ete;Bud Dupont;;6;60");
        using (Import hote = Importer(fichier))
            Assert.Equal(new[] { "Traitement des Budgets", "ATTENTION : Le fournisseur Bud Inconnu n'existe pas",
                "ATTENTION : La collection Bud Absente n'existe pas", "ATTENTION : La classification bud-xxx n'existe pas" }, hote.Lignes);
        // An empty supplier or classification is no fault: the budget is written without it.
        Assert.Equal("9601/9601/9602:4:40 9601//9601:5:50 9601/9601/:6:60", Budgets());
    }

    [Fact]
    public void LigneIllisibleRienNEstEcrit()
    {
        string fichier = Prepare("Bud Ete;Bud Dupont;bud-rob;10;100", "Bud Ete;Bud Dupont;bud-pan;dix;700");
        using (Import hote = Importer(fichier))
        {
            Assert.Contains(hote.Lignes, l => l.StartsWith("ATTENTION : Erreur ligne 2 (Bud Ete;Bud Dupont;bud-pan;dix;700)"));
            Assert.Equal("ATTENTION : Erreurs dans le fichier : rien n'est écrit", hote.Lignes[hote.Lignes.Count - 1]);
        }
        Assert.Equal("", Budgets());
        Assert.Null(Sql("SELECT no_fichier_import FROM fichier_import WHERE no_param_referencier = 96"));
    }
}
