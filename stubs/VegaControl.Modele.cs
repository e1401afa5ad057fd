// Stand-in for the outside library VegaControl (the program's themed WinForms controls): the controls of the
// model sheet's photo tile, plain WinForms controls here.
using System.Windows.Forms;

namespace VegaControl
{
    public partial class VUserControl : UserControl
    {
    }

    public partial class VLabel : Label
    {
    }
}
