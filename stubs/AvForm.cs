// Stand-in for the outside library AvForm (the program's form base classes):
// VForm is a plain Form; VCtrlHotSpot marks a field at fault with its message (the id, shown as the number) until the
// field's text changes; ConteneurTabForm is a tab control holding the pages of a screen.
using System;
using System.Windows.Forms;

namespace AvForm
{
    public class VForm : Form
    {
    }

    public class VCtrlHotSpot
    {
        private static readonly ErrorProvider _Marques = new ErrorProvider();

        public VCtrlHotSpot(Control ctrl, int id)
        {
            Marquer(ctrl, id.ToString());
        }

        /// <summary>The message the field is marked with; "" when none.</summary>
        public static string GetMessage(Control ctrl) => _Marques.GetError(ctrl);

        internal static void Marquer(Control ctrl, string message)
        {
            _Marques.SetError(ctrl, message);
            EventHandler effacer = null;
            effacer = (s, e) => { _Marques.SetError(ctrl, ""); ctrl.TextChanged -= effacer; };
            ctrl.TextChanged += effacer;
        }
    }
}

namespace AvForm.FormFlottante
{
    public class ConteneurTabForm : TabControl
    {
    }
}
