/*
 * Parses the arguments into creation or edit mode and builds a window with the classification
 * record screen above a bottom button bar. It returns the window without showing it, so the caller
 * can run it. Save closes the window only when the screen's Enregistrer returns true, while Cancel
 * always closes it. A bad argument list prints the usage and returns 1. An ArgumentException from
 * Ouvrir prints its message, disposes the window and also returns 1.
 */
using System;
using System.Windows.Forms;
using AvForm;
using BaseSetup;

namespace App
{
    /// <summary>
    /// The classification command: the record screen ParamRFSRFSModif in a VForm with the record's Save and Cancel,
    /// in creation (under a parent when one is given) or on a classification.
    /// </summary>
    static class Classification
    {
        internal static int Lancer(string[] args, out Form form)
        {
            form = null;
            long no = 0;
            // && binds tighter than ||, so creation means either the command alone or "new"
            // followed by a number. For example, "classification new 12" gives creation with no =
            // 12, while "classification 12" leaves creation false and the next check parses no =
            // 12.
            bool creation = args.Length == 1 || args.Length == 3 && args[1] == "new" && long.TryParse(args[2], out no);
            if (!creation && !(args.Length == 2 && long.TryParse(args[1], out no)))
            {
                Console.Error.WriteLine(Program.Usage);
                return 1;
            }

            ParamRFSRFSModif ecran = new ParamRFSRFSModif { Dock = DockStyle.Fill };
            // The extra 30 pixels of height hold the 30-pixel button bar docked below the screen.
            VForm fenetre = new VForm { ClientSize = new System.Drawing.Size(ecran.Width, ecran.Height + 30) };
            FlowLayoutPanel boutons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30, FlowDirection = FlowDirection.RightToLeft };
            Button enregistrer = new Button { Text = "Enregistrer" };
            Button annuler = new Button { Text = "Annuler" };
            // With right-to-left flow the first control added, annuler, sits at the far right, and
            // enregistrer sits to its left.
            boutons.Controls.AddRange(new Control[] { annuler, enregistrer });
            fenetre.Controls.Add(ecran);
            fenetre.Controls.Add(boutons);
            if (!ecran.ParentResizable) fenetre.FormBorderStyle = FormBorderStyle.FixedDialog;
            enregistrer.Click += (s, e) => { if (ecran.Enregistrer()) fenetre.Close(); };
            annuler.Click += (s, e) => fenetre.Close();

            // The parent number is set as browse context only in creation with "new <no_parent>";
            // a plain creation sets none.
            if (creation && args.Length == 3) ecran.SetBrowseContext((long?)no);
            try
            {
                // Null opens the screen in creation; otherwise the classification number is passed
                // boxed as a long.
                ecran.Ouvrir(creation ? null : (object)no);
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                fenetre.Dispose();
                return 1;
            }
            // The title is read only after Ouvrir has run.
            fenetre.Text = ecran.Titre;
            form = fenetre;
            return 0;
        }
    }
}
