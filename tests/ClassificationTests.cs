/*
 * Drives the classification screen as a user would. Each test starts the program through
 * App.Program.Lancer with command-line arguments and shows the returned form. It reaches the
 * screen's private controls by reflection through Champ, fills them, then saves either with the
 * host's "Enregistrer" button or with the screen's own Enregistrer. Results are read back from the
 * base through ContexteMetier with Ligne and No. Every code carries the suffix k, so rows made by
 * one test never collide with those of another run.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AvForm;
using AvTextBox;
using BaseSetup;
using RepGestionBase;
using Xunit;

/// <summary>The classification screen, driven through its own controls and handlers, saved through the record's Save.</summary>
public class ClassificationTests
{
    /// <summary>
    /// Six upper-case hex characters of a fresh Guid. xUnit builds one instance per test, so each
    /// test gets its own suffix.
    /// </summary>
    private readonly string k = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();

    [Fact]
    public void UneClassificationCreeeParLEcranSEnregistreEtSeRouvreEnMiseAJour()
    {
        // These are the reference rows the lookups will find. The parent's t_coderef equals its
        // code "P"+k, which the full-code assertion below expects as the prefix.
        long parent = No("INSERT INTO classification (code, libelle, t_coderef) VALUES (@p0, 'Parent', @p0) RETURNING no_classification", "P" + k);
        long gt = No("INSERT INTO grille_taille (libelle) VALUES (@p0) RETURNING no_grille_taille", "G" + k);
        long taxe = No("INSERT INTO groupe_taxe (code, libelle) VALUES (@p0, 'TVA') RETURNING no_groupe_taxe", "T" + k);
        long saison = No("INSERT INTO saison (libelle) VALUES (@p0) RETURNING no_saison", "S" + k);
        long etiq = No("INSERT INTO etiquette (code, libelle) VALUES (@p0, 'Etiq') RETURNING no_etiquette", "E" + k);
        long site = No("INSERT INTO website (code, libelle) VALUES (@p0, 'Site') RETURNING no_website", "W" + k);

        Form form;
        // With "classification" alone the screen opens in creation, as the title check shows.
        ParamRFSRFSModif ecran = Ouvrir(out form, "classification");
        Assert.Equal("Création d'une nouvelle classification", form.Text);
        Champ<TextBox>(ecran, "vTextBoxCodeSF").Text = "C" + k;
        Champ<TextBox>(ecran, "vTextBoxClassification").Text = "Pantalons";
        Champ<CheckBox>(ecran, "vCheckFamille").Checked = true;
        // The text is typed in lower case, yet the full code that follows shows the parent "P"+k
        // was found: its t_coderef comes first, then the own code "C"+k.
        Choisir(ecran, "avRechFilePlus1", "p" + k.ToLower());
        Assert.Equal("P" + k + "C" + k, Champ<Label>(ecran, "vLabelCRFS").Text);
        Champ<CheckBox>(ecran, "vTerminal").Checked = true;
        Choisir(ecran, "avRechercheGT", "G" + k);
        Choisir(ecran, "avRechercheTVA", "T" + k);
        Choisir(ecran, "avRechercheSaison", "S" + k);
        Choisir(ecran, "avRechercheEtiq", "E" + k);
        Champ<TextBox>(ecran, "schemaTextBoxCodeDouane").Text = "6203";
        Champ<CheckBox>(ecran, "vCheckUse").Checked = false;
        Champ<TextBox>(ecran, "schemaTextBoxOptions").Text = "{\"colonnes\": 3}";
        Choisir(ecran, "avRechFileSite", "W" + k);
        Assert.True(Champ<GroupBox>(ecran, "vGroupBoxSI").Enabled);
        Champ<TextBox>(ecran, "schemaTextBoxLibelle").Text = "Pantalons en ligne";
        Champ<TextBox>(ecran, "vTextBoxDescription").Lines = new[] { "ligne 1", "ligne 2" };
        Champ<TextBox>(ecran, "vTextBox1").Text = "résumé";
        Champ<NumericUpDown>(ecran, "vNumOrdre").Value = 3;
        // A 2×2 bitmap is enough to give the slideshow one photo; the photo count read from the
        // base below must then be 1.
        Champ<SqlPhotosCollection.Diaporama>(ecran, "diaporama").AjouterPhoto(new Bitmap(2, 2));
        // After a successful save the host no longer shows the form, which the next assertion
        // relies on.
        Enregistrer(form);
        Assert.False(form.Visible);

        long no = No("SELECT no_classification FROM classification WHERE code = @p0", "C" + k);
        // Assert.Equal compares the arrays element by element with the values' own equality. Keys
        // must therefore be long and flags bool, as the columns come back.
        Assert.Equal(new object[] { "Pantalons", "P" + k + "C" + k, parent, true, false, "6203", "{\"colonnes\": 3}", gt, taxe, saison, etiq },
            Ligne("SELECT libelle, t_coderef, no_classificationlien, terminal, use, hscode, options, no_grille_taille, no_groupe_taxe, no_etiquette, no_saison FROM classification WHERE no_classification = @p0", no));
        // The sub-query counts the photo rows of the catalogue row's slideshow; count(*) is
        // bigint, hence 1L in the expected values.
        object[] si = Ligne("SELECT no_website, libelle, description, summary, ordre, (SELECT count(*) FROM photo WHERE no_diaporama = no_sequencephoto) FROM siclassification WHERE no_classification = @p0", no);
        // The description's two lines come back joined by Environment.NewLine.
        Assert.Equal(new object[] { site, "Pantalons en ligne", "ligne 1" + Environment.NewLine + "ligne 2", "résumé", 3, 1L }, si);

        // The next creation of the run offers the four defaults of the last one.
        ParamRFSRFSModif suivant = Ouvrir(out form, "classification");
        // In a new creation, each lookup's NextGenChoix already holds the key chosen in the last
        // save, in the order size grid, tax, season, label.
        Assert.Equal(new long?[] { gt, taxe, saison, etiq }, new[] { "avRechercheGT", "avRechercheTVA", "avRechercheSaison", "avRechercheEtiq" }.Select(n => Champ<AvRechFile>(suivant, n).NextGenChoix));
        form.Close();

        // Update, the user's default website showing its catalogue data.
        No("INSERT INTO parametre_user VALUES ('NoWebsiteDefaut', @p0) ON CONFLICT (nom) DO UPDATE SET valeur = @p0 RETURNING 0", site.ToString());
        // The finally block removes the setting even when an assertion fails. The tests run one at
        // a time on the same base, and later ones must not inherit a default website.
        try
        {
            // The second argument, the key as text, opens the screen in update on that
            // classification.
            ecran = Ouvrir(out form, "classification", no.ToString());
            Assert.Equal("Mise à jour d'une classification", form.Text);
            Assert.Equal("C" + k, Champ<TextBox>(ecran, "vTextBoxCodeSF").Text);
            Assert.True(Champ<CheckBox>(ecran, "vCheckFamille").Checked);
            Assert.True(Champ<CheckBox>(ecran, "vTerminal").Checked);
            // In update, the terminal box keeps its value but can no longer be changed.
            Assert.False(Champ<CheckBox>(ecran, "vTerminal").Enabled);
            Assert.Equal(saison, Champ<AvRechFile>(ecran, "avRechercheSaison").NextGenChoix);
            Assert.Equal(new[] { "ligne 1", "ligne 2" }, Champ<TextBox>(ecran, "vTextBoxDescription").Lines);
            Assert.NotNull(Champ<SqlPhotosCollection.Diaporama>(ecran, "diaporama").BackgroundImage);
            Champ<TextBox>(ecran, "vTextBoxClassification").Text = "Pantalons longs";
            Champ<NumericUpDown>(ecran, "vNumOrdre").Value = 5;
            Enregistrer(form);
        }
        finally
        {
            No("DELETE FROM parametre_user WHERE nom = 'NoWebsiteDefaut' RETURNING 0");
        }
        // count(*) OVER () counts the joined catalogue rows. 1L shows the update rewrote the
        // existing siclassification row instead of adding one.
        Assert.Equal(new object[] { "Pantalons longs", 5, 1L },
            Ligne("SELECT c.libelle, s.ordre, count(*) OVER () FROM classification c JOIN siclassification s USING (no_classification) WHERE no_classification = @p0", no));
    }

    [Fact]
    public void UnEnregistrementEnErreurNEcritRienEtMarqueLeChampFautif()
    {
        Form form;
        ParamRFSRFSModif ecran = Ouvrir(out form, "classification");
        // Saving an empty screen returns false, and both required fields carry the same non-empty
        // mark.
        Assert.False(ecran.Enregistrer());
        Assert.Equal("150994945", Marque(ecran, "vTextBoxClassification"));
        Assert.Equal("150994945", Marque(ecran, "vTextBoxCodeSF"));

        // A terminal classification needs an existing size grid, label layout, season and tax (codes 3-6).
        Champ<TextBox>(ecran, "vTextBoxCodeSF").Text = "X" + k;
        Champ<TextBox>(ecran, "vTextBoxClassification").Text = "Sans défauts";
        Champ<CheckBox>(ecran, "vTerminal").Checked = true;
        // Null clears three lookups, and -1 is a key no row has. All four lookups must then be
        // marked, while the filled name field no longer is.
        foreach (string n in new[] { "avRechercheTVA", "avRechercheSaison", "avRechercheEtiq" }) Champ<AvRechFile>(ecran, n).NextGenChoix = null;
        Champ<AvRechFile>(ecran, "avRechercheGT").NextGenChoix = -1;
        Assert.False(ecran.Enregistrer());
        Assert.Equal("", Marque(ecran, "vTextBoxClassification"));
        Assert.All(new[] { "avRechercheGT", "avRechercheTVA", "avRechercheSaison", "avRechercheEtiq" }, n => Assert.NotEqual("", Marque(ecran, n)));
        form.Close();
        // A failed save writes nothing: no row exists with the code that was typed.
        Assert.Equal(0L, No("SELECT count(*) FROM classification WHERE code = @p0", "X" + k));
    }

    [Fact]
    public void LeCodeCompletSuitLeParent()
    {
        long parent = No("INSERT INTO classification (code, libelle, t_coderef) VALUES ('Q', 'Parent', @p0) RETURNING no_classification", "Q" + k);
        Form form;
        // "new" followed by a parent key opens a creation under that parent. The main group then
        // shows "Parent : " followed by the parent's label.
        ParamRFSRFSModif ecran = Ouvrir(out form, "classification", "new", parent.ToString());
        Assert.Equal("Parent : Parent", Champ<GroupBox>(ecran, "vGroupMain").Text);
        Champ<TextBox>(ecran, "vTextBoxCodeSF").Text = "R";
        // The full code is the parent's t_coderef "Q"+k followed by the typed "R".
        Assert.Equal("Q" + k + "R", Champ<Label>(ecran, "vLabelCRFS").Text);

        // An unknown parent, then none: the code stands alone.
        Champ<CheckBox>(ecran, "vCheckFamille").Checked = true;
        // A text matching no classification leaves the lookup empty, and the group title falls
        // back to plain "Parent".
        Choisir(ecran, "avRechFilePlus1", "inconnu " + k);
        Assert.Null(Champ<AvRechFile>(ecran, "avRechFilePlus1").NextGenChoix);
        Assert.Equal("Parent", Champ<GroupBox>(ecran, "vGroupMain").Text);
        Champ<CheckBox>(ecran, "vCheckFamille").Checked = false;
        Champ<TextBox>(ecran, "vTextBoxCodeSF").Text = "R" + k;
        Champ<TextBox>(ecran, "vTextBoxClassification").Text = "Racine";
        Assert.Equal("R" + k, Champ<Label>(ecran, "vLabelCRFS").Text);
        Enregistrer(form);
        // With no parent, t_coderef is the own code alone and no_classificationlien is NULL, which
        // Ligne returns as null.
        Assert.Equal(new object[] { "R" + k, null }, Ligne("SELECT t_coderef, no_classificationlien FROM classification WHERE code = @p0", "R" + k));

        // Both a key that is not a number and a negative key make Lancer return 1.
        Assert.Equal(1, App.Program.Lancer(new[] { "classification", "x" }, out form));
        Assert.Equal(1, App.Program.Lancer(new[] { "classification", "-1" }, out form));
    }

    private static ParamRFSRFSModif Ouvrir(out Form form, params string[] args)
    {
        // Lancer must return 0 for the form to be usable. The screen is then the single
        // ParamRFSRFSModif among the form's direct controls, and Single fails the test otherwise.
        Assert.Equal(0, App.Program.Lancer(args, out form));
        form.Show();
        return form.Controls.OfType<ParamRFSRFSModif>().Single();
    }

    private static void Enregistrer(Form form)
    {
        // The host's buttons sit in its single FlowLayoutPanel; the save button is found by its
        // text.
        form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Enregistrer").PerformClick();
    }

    /// <summary>The user types in a lookup and leaves it.</summary>
    private static void Choisir(ParamRFSRFSModif ecran, string nom, string texte)
    {
        AvRechFile recherche = Champ<AvRechFile>(ecran, nom);
        recherche.Text = texte;
        recherche.Valider();
    }

    /// <summary>
    /// The mark is "" on a control that carries none, as the failed-save test expects of a filled
    /// field.
    /// </summary>
    private static string Marque(ParamRFSRFSModif ecran, string nom) => VCtrlHotSpot.GetMessage(Champ<Control>(ecran, nom));

    /// <summary>
    /// Reads a private instance field by name from the object's runtime type. A wrong name makes
    /// GetField return null, so the GetValue call throws.
    /// </summary>
    private static T Champ<T>(object o, string nom) => (T)o.GetType().GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    private static object[] Ligne(string sql, params object[] valeurs)
    {
        // The row stays null unless the reader's callback runs; DBNull columns become null.
        object[] ligne = null;
        using (ContexteMetier ctx = new ContexteMetier())
            ctx.SQLReader(sql, data => ligne = Enumerable.Range(0, data.DataReader.FieldCount).Select(i => data.DataReader.IsDBNull(i) ? null : data.DataReader.GetValue(i)).ToArray(), valeurs);
        return ligne;
    }

    /// <summary>
    /// Convert.ToInt64 turns any numeric column into long. A statement that yields no row makes the
    /// [0] index throw, which is why the delete and upsert above end with RETURNING 0.
    /// </summary>
    private static long No(string sql, params object[] valeurs) => Convert.ToInt64(Ligne(sql, valeurs)[0]);
}
