// Stand-in for the outside library AvTextBox (input boxes). AvRechFile is a lookup box bound to the table that
// TableToUse names: what the user types (a code or a label) resolves by SQL to the key of the row (NextGenChoix) when
// he leaves the box or presses Enter, raising AvValidated (and on an AvRechFilePlus DataValidated when a row matched,
// else AvNonValidated); a key set by the program shows the row's label. CheckMustExist marks the box when its value
// is no row of the table.
// The cell editors of the lists (AvRControl*): an editor is put over a list cell with the cell's text and gives its value
// back when it loses the focus or on Enter; a lookup on a variant property (CritPropriete1-20) offers the values of that
// property from the table critpropriete.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LoadResources;
using RepGestionBase;
using RepGestionSQL;

namespace AvTextBox
{
    public class AvRechFile : Control
    {
        public enum table
        {
            classification, desetiq, saison, taxe, gtaille, website,
            CritPropriete1, CritPropriete2, CritPropriete3, CritPropriete4, CritPropriete5,
            CritPropriete6, CritPropriete7, CritPropriete8, CritPropriete9, CritPropriete10,
            CritPropriete11, CritPropriete12, CritPropriete13, CritPropriete14, CritPropriete15,
            CritPropriete16, CritPropriete17, CritPropriete18, CritPropriete19, CritPropriete20
        }

        /// <summary>Per lookup: the table (key no_&lt;table&gt;), its code column (null when none), its label column.</summary>
        private static readonly Dictionary<table, string[]> _Tables = new Dictionary<table, string[]>
        {
            { table.classification, new[] { "classification", "t_coderef", "libelle" } },
            { table.desetiq, new[] { "etiquette", "code", "libelle" } },
            { table.saison, new[] { "saison", null, "libelle" } },
            { table.taxe, new[] { "groupe_taxe", "code", "libelle" } },
            { table.gtaille, new[] { "grille_taille", null, "libelle" } },
            { table.website, new[] { "website", "code", "libelle" } },
        };

        private readonly TextBox _Saisie = new TextBox { Dock = DockStyle.Fill };
        private long? _NextGenChoix;
        private bool _Tape;

        public AvRechFile()
        {
            Controls.Add(_Saisie);
            _Saisie.TextChanged += (s, e) => { _Tape = true; OnTextChanged(e); };
            _Saisie.Validated += (s, e) => Valider();
            _Saisie.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) Valider(); };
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

        /// <summary>Size of the pick list's window.</summary>
        public Size FormSize { get; set; }
        public string IgnoreRef { get; set; }
        public int MaxLength { get { return _Saisie.MaxLength; } set { _Saisie.MaxLength = value == 0 ? 32767 : value; } }
        public override string Text { get { return _Saisie.Text; } set { _Saisie.Text = value; } }

        public event EventHandler AvValidated;
        public event Templates.ManagingParent.SelectEventHandler ApresSelectionParBouton;

        /// <summary>The key of the chosen row; set, the box shows that row's label.</summary>
        public long? NextGenChoix
        {
            get { return _NextGenChoix; }
            set
            {
                _NextGenChoix = value;
                string libelle = "";
                if (value != null)
                    Lire(string.Format("SELECT {2} FROM {0} WHERE no_{0} = @p0", Colonnes()), l => libelle = l.GetString(0), value);
                _Saisie.Text = libelle;
                _Tape = false;
            }
        }

        /// <summary>Chooses the row of that key (a number as text).</summary>
        public string Choix { set { long no; NextGenChoix = long.TryParse(value, out no) ? no : (long?)null; } }

        /// <summary>What the user typed resolves to the row of that code, else of that label; nothing when not typed since.</summary>
        public void Valider()
        {
            if (!_Tape) return;
            _Tape = false;
            string[] t = Colonnes();
            long? cle = null;
            string libelle = null;
            if (Text.Trim() != "")
                Lire(string.Format("SELECT no_{0}, {2} FROM {0} WHERE upper({2}) = upper(@p0){3} ORDER BY {4}no_{0} LIMIT 1", t[0], t[1], t[2],
                        t[1] == null ? "" : " OR upper(" + t[1] + ") = upper(@p0)", t[1] == null ? "" : "upper(" + t[1] + ") = upper(@p0) DESC, "),
                    l => { cle = l.GetInt64(0); libelle = l.GetString(1); }, Text.Trim());
            _NextGenChoix = cle;
            if (libelle != null) NextGenChoix = cle;
            Valide(cle != null);
        }

        protected virtual void Valide(bool trouve)
        {
            AvValidated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>With b, marks the box when its value is no row of its table.</summary>
        public void CheckMustExist(bool b)
        {
            bool existe = false;
            if (_NextGenChoix != null)
                Lire(string.Format("SELECT {2} FROM {0} WHERE no_{0} = @p0", Colonnes()), l => existe = true, _NextGenChoix);
            if (b && !existe)
                AvForm.VCtrlHotSpot.Marquer(this, LoadPack.Translate("Cette valeur n'existe pas"));
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            _Saisie.Focus();
        }

        private string[] Colonnes() => _Tables[TableToUse];

        private static void Lire(string sql, Action<LecteurSouple> ligne, object valeur)
        {
            using (ContexteMetier ctx = new ContexteMetier())
                ctx.SQLReader(sql, data => ligne(data.DataReader), valeur);
        }
    }

    /// <summary>A lookup box that tells whether what was typed matched a row.</summary>
    public class AvRechFilePlus : AvRechFile
    {
        public event EventHandler DataValidated;
        public event EventHandler AvNonValidated;

        protected override void Valide(bool trouve)
        {
            base.Valide(trouve);
            (trouve ? DataValidated : AvNonValidated)?.Invoke(this, EventArgs.Empty);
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
