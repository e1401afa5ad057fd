// Stand-in for the outside library AvForm (the program's form base classes):
// VForm is a plain Form.
using System.Windows.Forms;

namespace AvForm
{
    public class VForm : Form
    {
    }
}
