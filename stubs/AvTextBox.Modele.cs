// Stand-in for the outside library AvTextBox (input boxes): the cell editors of the lists (AvRControl*) and the
// part of the lookup box (AvRechFile) that the model sheet uses. An editor is put over a list cell with the cell's
// text, and gives its value back when it loses the focus or on Enter. A lookup on a variant property
// (CritPropriete1-20) offers the values of that property from the table critpropriete.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using RepGestionBase;

namespace AvTextBox
{
    public partial class AvRechFile : Control
    {
        public enum table
        {
            classification, desetiq, saison, taxe, gtaille, website,
            CritPropriete1, CritPropriete2, CritPropriete3, CritPropriete4, CritPropriete5,
            CritPropriete6, CritPropriete7, CritPropriete8, CritPropriete9, CritPropriete10,
            CritPropriete11, CritPropriete12, CritPropriete13, CritPropriete14, CritPropriete15,
            CritPropriete16, CritPropriete17, CritPropriete18, CritPropriete19, CritPropriete20
        }

        public table TableToUse { get; set; }

        /// <summary>The values of the variant property the lookup is bound to; none for another table.</summary>
        public List<string> ValeursCritPropriete()
        {
            List<string> valeurs = new List<string>();
            if (TableToUse < table.CritPropriete1) return valeurs;
            using (ContexteMetier ctx = new ContexteMetier())
                ctx.SQLReader("SELECT libelle FROM critpropriete WHERE numero = @p0 ORDER BY libelle",
                    data => valeurs.Add(data.DataReader.GetString(0)), TableToUse - table.CritPropriete1 + 1);
            return valeurs;
        }
    }

    /// <summary>A cell editor: a control put over the cell while it is edited.</summary>
    public class AvRControl
    {
        private Action<string> _Fin;

        protected AvRControl(Control controle)
        {
            Controle = controle;
            controle.Visible = false;
            controle.Leave += (s, e) => Fermer();
            controle.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) Fermer(); };
        }

        public Control Controle { get; }

        public virtual string Valeur { get { return Controle.Text; } set { Controle.Text = value; } }

        /// <summary>Shows the editor over the cell with its text; fin gets the value when the edit ends.</summary>
        public void Ouvrir(Control liste, Rectangle cellule, string valeur, Action<string> fin)
        {
            if (Controle.Parent != liste) liste.Controls.Add(Controle);
            Preparer();
            Valeur = valeur;
            Controle.Bounds = cellule;
            Controle.Visible = true;
            Controle.Focus();
            _Fin = fin;
        }

        protected virtual void Preparer() { }

        private void Fermer()
        {
            Action<string> fin = _Fin;
            _Fin = null;
            Controle.Visible = false;
            fin?.Invoke(Valeur);
        }
    }

    /// <summary>A text editor, or a lookup offering the values of its table.</summary>
    public class AvRControlSaisie : AvRControl
    {
        public AvRControlSaisie() : base(new TextBox()) { }

        public AvRControlSaisie(AvRechFile arf) : base(new ComboBox()) { Recherche = arf; }

        public AvRechFile Recherche { get; }

        protected override void Preparer()
        {
            if (Recherche == null) return;
            ComboBox c = (ComboBox)Controle;
            c.Items.Clear();
            c.Items.AddRange(Recherche.ValeursCritPropriete().ToArray());
        }
    }

    /// <summary>A number editor.</summary>
    public class AvRControlNumerique : AvRControl
    {
        public AvRControlNumerique() : base(new NumericUpDown()) { }

        public NumericUpDown AvNumerique => (NumericUpDown)Controle;

        public override string Valeur
        {
            get { return AvNumerique.Value.ToString("F" + AvNumerique.DecimalPlaces, CultureInfo.InvariantCulture); }
            set
            {
                decimal d;
                decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out d);
                AvNumerique.Value = Math.Max(AvNumerique.Minimum, Math.Min(AvNumerique.Maximum, d));
            }
        }
    }

    /// <summary>A pick list.</summary>
    public class AvRComboBox : AvRControl
    {
        public AvRComboBox() : base(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }) { }

        private ComboBox Liste => (ComboBox)Controle;

        public override string Valeur { get { return Liste.Text; } set { Liste.SelectedIndex = Liste.Items.IndexOf(value); } }

        public void Clear() { Liste.Items.Clear(); }

        public void Add(string s) { Liste.Items.Add(s); }
    }
}
