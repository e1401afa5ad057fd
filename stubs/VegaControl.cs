// Stand-in for the outside library VegaControl (the program's themed WinForms controls): plain WinForms controls
// with the properties the screens set; the text and number boxes raise DataChanged when their value changes.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VegaControl
{
    public class VGroupBox : GroupBox { }
    public class VLabel : Label { }
    public class VUserControl : UserControl { }
    public class VTabPage : TabPage { }
    public class VTabControl : TabControl { }
    public class VSplitContainer : SplitContainer { }

    public class VCheckBox : CheckBox
    {
        public Image ImageFromIconPack { get { return Image; } set { Image = value; } }
    }

    public class VNumericUpDown : NumericUpDown
    {
        public int ValueInt { get { return (int)Value; } set { Value = value; } }

        public event EventHandler DataChanged;

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            DataChanged?.Invoke(this, e);
        }
    }

    public class VTextBox : TextBox
    {
        public bool ForceColor { get; set; }
        public bool SupportTransparency { get; set; }
        public string TextInterieur { get; set; }

        public event EventHandler DataChanged;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            DataChanged?.Invoke(this, e);
        }
    }
}

namespace VegaControl.Templates
{
    /// <summary>A label of explanations.</summary>
    public class VExplainations : System.Windows.Forms.Label
    {
        public bool ColorFix { get; set; }
    }
}
