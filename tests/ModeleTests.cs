/*
 * Checks the model sheet opened by the 'modele' command. It covers the variant list, whose
 * property columns are built from ParamsCrit settings, the themes, and one photo tile per variant
 * with selection, photo copying and sequence write-back. Preparer wipes and reseeds model 5001,
 * its two variants and the settings, and can append SQL that runs after the seed. Ouvrir launches
 * and shows the sheet.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AvTextBox;
using FicheStock.Modele;
using Listes;
using RepGestionBase;
using SqlPhotosCollection;
using Xunit;

public class ModeleTests
{
    // Model 5001, variants 5001 and 5002; properties: 1 checkbox, 2 disabled, 3 lookup, 4 memo (read only),
    // 5 currency, 6 integer, 7 pick list.
    private static void Preparer(string reglages = "")
    {
        // Variants and themes of model 5001 are deleted before the model row; reglages runs last,
        // so it overrides the seeded settings.
        Sql(@"DELETE FROM parametre_user WHERE nom LIKE 'ParamsCrit%';
DELETE FROM critmod WHERE no_modele = 5001; DELETE FROM theme WHERE no_modele = 5001; DELETE FROM modele WHERE no_modele = 5001;
DELETE FROM niveau1 WHERE no_niveau1 = 5001; DELETE FROM collection WHERE no_collection = 5001; DELETE FROM saison WHERE no_saison = 5001;
DELETE FROM critpropriete WHERE numero = 3;
INSERT INTO niveau1 VALUES (5001, 'Femme'); INSERT INTO collection VALUES (5001, 'Hiver'); INSERT INTO saison VALUES (5001, 'Noël');
INSERT INTO modele (no_modele, libelle) VALUES (5001, 'Pull');
INSERT INTO critmod (no_critmod, no_modele, libelle, no_niveau1, no_collection, no_saison, pm, zonage, propriete1, propriete3, propriete4, propriete5, propriete6, propriete7)
 VALUES (5001, 5001, 'Pull rouge', 5001, 5001, 5001, true, 'z1', '1', 'laine', 'doux', '12.5', '6', 'M'),
        (5002, 5001, 'Pull vert', NULL, NULL, NULL, false, 'z2', 'true', NULL, NULL, NULL, NULL, NULL);
INSERT INTO theme (no_modele, libelle) VALUES (5001, 'Noël'), (5001, 'Ski');
INSERT INTO critpropriete (numero, libelle) VALUES (3, 'laine'), (3, 'coton');
INSERT INTO parametre_user VALUES ('ParamsCritUsePropriete1', '2'), ('ParamsCritTypePropriete1', '1'), ('ParamsCritNamePropriete1', 'Bio'),
 ('ParamsCritUsePropriete2', '0'), ('ParamsCritTypePropriete2', '3'), ('ParamsCritNamePropriete2', 'Caché'),
 ('ParamsCritUsePropriete3', '2'), ('ParamsCritTypePropriete3', '2'), ('ParamsCritNamePropriete3', 'Matière'),
 ('ParamsCritUsePropriete4', '1'), ('ParamsCritTypePropriete4', '3'), ('ParamsCritNamePropriete4', 'Entretien'),
 ('ParamsCritUsePropriete5', '2'), ('ParamsCritTypePropriete5', '5'), ('ParamsCritNamePropriete5', 'Prix'),
 ('ParamsCritUsePropriete6', '2'), ('ParamsCritTypePropriete6', '6'), ('ParamsCritNamePropriete6', 'Colisage'),
 ('ParamsCritUsePropriete7', '2'), ('ParamsCritTypePropriete7', '7'), ('ParamsCritNamePropriete7', 'Taille'),
 ('ParamsCritFormulePropriete7', 'S|M|L');" + reglages);
    }

    /// <summary>
    /// Runs statements through SQLReader with a callback that ignores any rows, using a fresh
    /// context that is disposed at once.
    /// </summary>
    private static void Sql(string sql)
    {
        using (ContexteMetier ctx = new ContexteMetier()) ctx.SQLReader(sql, d => { });
    }

    private static object Valeur(string sql)
    {
        using (ContexteMetier ctx = new ContexteMetier()) return ctx.SQLReader(sql);
    }

    /// <summary>
    /// Opened through variant 5002, the sheet shows model 5001 with both its variants; Show is
    /// called so the controls exist before tests read them.
    /// </summary>
    private static App.Modele Ouvrir()
    {
        Form form;
        Assert.Equal(0, App.Program.Lancer(new[] { "modele", "5002" }, out form));
        form.Show();
        return (App.Modele)form;
    }

    /// <summary>
    /// Texts of all subitems, the first being the item's own text.
    /// </summary>
    private static string[] Cellules(ListViewItem l) => l.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();

    [Fact]
    public void LaCommandeModeleOuvreLaFicheDuModeleDeLaVariante()
    {
        Preparer();
        using (App.Modele fiche = Ouvrir())
        {
            // Worked: the label, then level 1 Femme, three empty levels, collection Hiver and
            // season Noël. Then come X for pm true, zonage z1, X for property 1 '1', and Laine
            // from lookup 3. DOUX is upper-cased from memo 4, 12.50 has two decimals from currency
            // 5, then 6 and M. Property 2 (usage 0) has no column.
            Assert.Equal(new[] { "Pull rouge", "Femme", "", "", "", "Hiver", "Noël", "X", "z1", "X", "Laine", "DOUX", "12.50", "6", "M" }, Cellules(fiche.Variantes.Items[0]));
            // A checkbox property is checked only for "1", not for "true".
            Assert.Equal(new[] { "Pull vert", "", "", "", "", "", "", "", "z2", "", "", "", "", "", "" }, Cellules(fiche.Variantes.Items[1]));
            // Both themes of the model, in this order.
            Assert.Equal(new[] { "Noël", "Ski" }, fiche.Themes.Items.Cast<ListViewItem>().Select(l => l.Text));
            Assert.Equal(new[] { "Pull rouge", "Pull vert" }, fiche.Tuiles.Select(t => t.Libelle));
            fiche.Close();
        }
    }

    [Fact]
    public void UneVarianteInconnueOuSansNumeroDonneLUsage()
    {
        Form form;
        Sql("DELETE FROM critmod WHERE no_critmod = 5999");
        // A variant id with no row returns 1, as does the command without an id, which leaves form
        // null.
        Assert.Equal(1, App.Program.Lancer(new[] { "modele", "5999" }, out form));
        Assert.Equal(1, App.Program.Lancer(new[] { "modele" }, out form));
        Assert.Null(form);
    }

    [Fact]
    public void LesColonnesDeProprieteSuiventLesReglages()
    {
        Preparer("UPDATE parametre_user SET valeur = '0' WHERE nom = 'ParamsCritUsePropriete1';");
        using (App.Modele fiche = Ouvrir())
        {
            BrowseCritMod b = fiche.Variantes;
            // Nine fixed columns come first; with usage 0 for properties 1 and 2, the property
            // columns start at index 9 with property 3.
            Assert.Equal(new[] { "Matière", "Entretien", "Prix", "Colisage", "Taille" }, b.Columns.ListView.Columns.Cast<ColumnHeader>().Skip(9).Select(c => c.Text));
            BListViewItem ligne = (BListViewItem)b.Items[0];
            Assert.Equal("Laine", ligne.SubItems[9].Text);
            // Past the visible columns, data holds the row's CritMod object, then a text value.
            Assert.Equal(5001L, ((ralrifen_GestionStock.Metier.Mouvement.MetierModele.CritMod)ligne.data[b.Columns.Count].donnee).No_CritMod);
            Assert.Equal("0", ligne.data[b.Columns.Count + 1].donnee);
            BColumnHeader[] cols = b.Columns.ListView.Columns.OfType<BColumnHeader>().Skip(9).ToArray();
            // The lookup lists the critpropriete values of number 3 in alphabetical order.
            Assert.Equal(new[] { "coton", "laine" }, ((AvRControlSaisie)b.ControlSaisies[cols[0].TypeSaisie]).Recherche.ValeursCritPropriete());
            // Memo property 4, usage 1, gets no input control (type 0) and is read only.
            Assert.Equal(0, cols[1].TypeSaisie);
            Assert.Equal(TemplateObjet.ParamsControl.LocalComportement.TypeUtilisation.Lecture, cols[1].Utilisation);
            // Currency property 5 edits with two decimals; pick list 7 offers its formula split on
            // '|'.
            Assert.Equal(2, ((AvRControlNumerique)b.ControlSaisies[cols[2].TypeSaisie]).AvNumerique.DecimalPlaces);
            Assert.Equal(new[] { "S", "M", "L" }, ((ComboBox)b.ControlSaisies[cols[4].TypeSaisie].Controle).Items.Cast<string>());
            fiche.Close();
        }
    }

    [Fact]
    public void LaSelectionSuitLOrdreDesCliquesEtLaCopiePartDeLaDerniere()
    {
        Preparer();
        using (App.Modele fiche = Ouvrir())
        {
            BlockPhoto rouge = fiche.Tuiles[0], vert = fiche.Tuiles[1];
            // Worked: a plain click selects only rouge, and an added click appends vert. Clicking
            // rouge again with add moves it to the end rather than deselecting it. A plain click
            // on vert leaves vert alone.
            fiche.Selectionner(rouge, false);
            fiche.Selectionner(vert, true);
            Assert.Equal(new[] { rouge, vert }, fiche.Selection);
            fiche.Selectionner(rouge, true);
            Assert.Equal(new[] { vert, rouge }, fiche.Selection);
            fiche.Selectionner(vert, false);
            Assert.Equal(new[] { vert }, fiche.Selection);

            // Only rouge has a photo; re-clicking moves it last, and CopierPhotos copies from that
            // last tile into vert, which gets its own new sequence holding one photo.
            rouge.Controls.OfType<Diaporama>().Single().AjouterPhoto(new Bitmap(3, 2));
            fiche.Selectionner(rouge, true);
            fiche.CopierPhotos();
            Assert.NotEqual(rouge.No_SequencePhoto, vert.No_SequencePhoto);
            Assert.Equal(1L, Valeur("SELECT count(*) FROM photo WHERE no_diaporama = " + vert.No_SequencePhoto));
            fiche.Close();
        }
    }

    [Fact]
    public void LaSequenceLieeEstReporteeSurLaVarianteEtEnregistree()
    {
        Preparer();
        using (App.Modele fiche = Ouvrir())
        {
            Diaporama d = fiche.Tuiles[0].Controls.OfType<Diaporama>().Single();
            // The first photo creates a sequence; it is set on the variant in memory at once, but
            // written to critmod only by Enregistrer.
            d.AjouterPhoto(new Bitmap(3, 2));
            Assert.NotNull(d.NoDiaporama);
            Assert.Equal(d.NoDiaporama, fiche.Metier.GetCritMod(5001).No_SequencePhoto);
            Assert.Null(Valeur("SELECT no_sequencephoto FROM critmod WHERE no_critmod = 5001"));
            fiche.Enregistrer();
            Assert.Equal(d.NoDiaporama, Valeur("SELECT no_sequencephoto FROM critmod WHERE no_critmod = 5001"));

            // Once the sheet is closed, a tile no longer writes its sequence back.
            Diaporama vert = fiche.Tuiles[1].Controls.OfType<Diaporama>().Single();
            // The sheet closes before vert's photo is added.
            fiche.Close();
            vert.AjouterPhoto(new Bitmap(3, 2));
            Assert.Null(fiche.Metier.GetCritMod(5002).No_SequencePhoto);
        }
    }
}
