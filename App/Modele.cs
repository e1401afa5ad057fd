/*
 * Loads the model behind a variant number into a MetierModele and shows its variants list, its
 * themes list and one photo tile per variant in a scrolling panel. The Selection list is passed to
 * each tile's constructor, so the tiles share it. Selectionner sets the tiles' MultiFocus flags,
 * and CopierPhotos copies from the last selected tile. The context lives as long as the window: on
 * close, every tile is closed and then the context is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AvForm;
using DesignProgress;
using FicheStock.Modele;
using Listes;
using ralrifen_GestionStock.Metier.Mouvement;
using RepGestionBase;

namespace App
{
    /// <summary>
    /// `modele &lt;no_critmod&gt;`: the model sheet of that variant's model: its variants (BrowseCritMod), its themes
    /// (BrowseTheme) and one photo tile per variant (BlockPhoto), over one MetierModele.
    /// </summary>
    internal class Modele : VForm
    {
        internal readonly ContexteMetier Contexte;
        internal readonly MetierModele Metier;
        internal readonly BrowseCritMod Variantes = new BrowseCritMod { Dock = DockStyle.Top, Height = 180 };
        internal readonly BrowseTheme Themes = new BrowseTheme { Dock = DockStyle.Left, Width = 200 };
        internal readonly List<BlockPhoto> Tuiles = new List<BlockPhoto>();
        /// <summary>The selected tiles, the latest last; shared by all tiles.</summary>
        internal readonly List<BlockPhoto> Selection = new List<BlockPhoto>();

        internal static int Lancer(string[] args, out Form form)
        {
            form = null;
            long no;
            if (args.Length != 2 || !long.TryParse(args[1], out no))
            {
                Console.Error.WriteLine(Program.Usage);
                return 1;
            }
            // The context is not in a using block because the form owns it and disposes it on
            // close; when no model is found it is disposed here instead.
            ContexteMetier ctx = new ContexteMetier();
            MetierModele metier = MetierModele.LoadFromCritMod(ctx, no, null);
            // A variant that gives no model number is treated like a bad argument: usage and 1.
            if (metier.GetModeleNoModele() == null)
            {
                ctx.Dispose();
                Console.Error.WriteLine(Program.Usage);
                return 1;
            }
            form = new Modele(ctx, metier);
            return 0;
        }

        private Modele(ContexteMetier ctx, MetierModele metier)
        {
            Contexte = ctx;
            Metier = metier;
            Text = "Modèle " + metier.GetModeleNoModele();
            Size = new Size(1000, 700);
            // Adds nine columns of 90 pixels each, and only "PM" is a checkbox column.
            foreach (string t in new[] { "Libellé", "Niveau 1", "Niveau 2", "Niveau 3", "Niveau 4", "Collection", "Saison", "PM", "Zonage" })
                Variantes.Columns.ListView.Columns.Add(new BColumnHeader { Text = t, Width = 90, CheckBox = t == "PM" });
            Variantes.colonne();
            Variantes.Remplir(metier.CritMods);
            Themes.Columns.ListView.Columns.Add(new BColumnHeader { Text = "Libellé", Width = 180 });
            Themes.Remplir(metier.Themes);

            FlowLayoutPanel photos = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            foreach (MetierModele.CritMod cm in metier.CritMods)
            {
                // Every tile receives the same Selection list along with its variant and the
                // shared MetierModele.
                BlockPhoto tuile = new BlockPhoto(Selection, cm, metier) { Libelle = cm.Libelle, No_SequencePhoto = cm.No_SequencePhoto, Size = new Size(240, 200) };
                // ModifierKeys must equal Control exactly, so Ctrl+Shift+click counts as a plain
                // click and replaces the selection.
                tuile.EvMouseClique += (s, e) => Selectionner((BlockPhoto)s, Control.ModifierKeys == Keys.Control);
                Tuiles.Add(tuile);
            }
            photos.Controls.AddRange(Tuiles.ToArray());
            Button copier = new Button { Text = "Copier les photos", AutoSize = true };
            copier.Click += (s, e) => CopierPhotos();
            Button enregistrer = new Button { Text = "Enregistrer", AutoSize = true };
            enregistrer.Click += (s, e) => Enregistrer();
            FlowLayoutPanel boutons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            boutons.Controls.AddRange(new Control[] { copier, enregistrer });
            // WinForms docks controls from the end of the collection backwards. The bottom bar is
            // laid out first, then the top variants list and the left themes list, and photos,
            // listed first, fills what remains.
            Controls.AddRange(new Control[] { photos, Themes, Variantes, boutons });
            FormClosed += (s, e) =>
            {
                // Tiles are closed before the context they were built against is disposed.
                foreach (BlockPhoto t in Tuiles) t.Close();
                Contexte.Dispose();
            };
        }

        /// <summary>A click on a tile: with Ctrl it joins the selection, else it becomes the only one; it is then the latest.</summary>
        internal void Selectionner(BlockPhoto tuile, bool ajout)
        {
            // On a plain click every other tile loses MultiFocus and is repainted. Ctrl+click
            // leaves the others untouched. The Selection list itself is not edited in this method.
            if (!ajout)
                foreach (BlockPhoto t in Tuiles.Where(t => t != tuile))
                {
                    t.MultiFocus = false;
                    t.Invalidate();
                }
            tuile.MultiFocus = true;
            tuile.ForceSelectEnd();
        }

        /// <summary>Saves the model: the photo sequences bound to its variants.</summary>
        internal void Enregistrer()
        {
            Metier.Sauvegarde(Contexte, false);
        }

        /// <summary>The other selected tiles get copies of the photos of the latest selected one.</summary>
        internal void CopierPhotos()
        {
            // Source is the tile selected last. When only one tile is selected, the loop finds no
            // other tile and nothing is copied.
            BlockPhoto source = Selection.LastOrDefault();
            // The loop runs over a copy, so the shared list may change during ClonePhoto without
            // breaking the enumeration.
            foreach (BlockPhoto t in Selection.ToList())
                if (t != source) t.ClonePhoto(new Traitment(), source);
        }
    }
}
