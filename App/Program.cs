using System;
using System.Windows.Forms;

namespace App
{
    /// <summary>
    /// Start of the program: App.exe &lt;command&gt; [args]. Each command creates the real classes and sets them going.
    /// </summary>
    static class Program
    {
        internal const string Usage = @"usage: App.exe <command> [args]
  ventes                      opens the NF525 sales form
  import-budget <file> [<no_param_referencier>]  imports a budget file (fields placed by the referencier)
  mouvement <from store> <to store> <no_critmod>=<qty>... [lien=<no_mvtmagasin>...]
                              checks and saves a stock transfer
  mouvement <no_mvtent>       shows a saved movement and its check codes
  modele <no_critmod>         opens the model sheet of that variant's model
  classification [<no> | new <no_parent>]
                              opens the classification screen: in creation (under that parent), or on that classification
  import-modeles <file> [<no_param_referencier>]  stages each model of a file in tmpmodele (or updates its staged row)
  creation-modele <no_tmpmodele>  creates the staged model: model, variant, articles, barcodes, availabilities";

        [STAThread]
        static int Main(string[] args)
        {
            Form form;
            int code = Lancer(args, out form);
            if (form != null)
                Application.Run(form);
            return code;
        }

        /// <summary>
        /// Runs a console command, or builds the form of a screen command (form is then set and left to the caller to run).
        /// A missing or wrong argument prints the usage and gives 1.
        /// </summary>
        internal static int Lancer(string[] args, out Form form)
        {
            form = null;
            switch (args.Length > 0 ? args[0] : "")
            {
                case "ventes":
                    form = new Ventes.ListeVentesNF525();
                    return 0;
                case "import-budget":
                    return Import.Budget(args);
                case "mouvement":
                    return Mouvement.Lancer(args);
                case "modele":
                    return Modele.Lancer(args, out form);
                case "classification":
                    return Classification.Lancer(args, out form);
                case "import-modeles":
                    return Import.Modeles(args);
                case "creation-modele":
                    return Import.CreationModele(args);
                default:
                    Console.Error.WriteLine(Usage);
                    return 1;
            }
        }
    }
}
