/*
 * Checks App.Program.Lancer: the "ventes" argument returns code 0 and a ListeVentesNF525 form that
 * can be shown and closed, while no arguments return code 1 and no form.
 */
using System.Windows.Forms;
using Xunit;

public class VentesTests
{
    [Fact]
    public void LaCommandeVentesOuvreLeFormulaireNF525()
    {
        Form form;
        Assert.Equal(0, App.Program.Lancer(new[] { "ventes" }, out form));
        Assert.IsType<Ventes.ListeVentesNF525>(form);
        // Showing the form confirms that the returned instance can actually be displayed, not just
        // created.
        form.Show();
        Assert.True(form.Visible);
        form.Close();
    }

    [Fact]
    public void SansCommandeLUsageEtUn()
    {
        Form form;
        Assert.Equal(1, App.Program.Lancer(new string[0], out form));
        Assert.Null(form);
    }
}
