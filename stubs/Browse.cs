// Stand-in for the outside libraries Browse and Listes (the program's list views).
// BrowseMem<T> is a ListView over a List<T>: Remplir fills one row per item through AppelLigneParLigne, which writes
// the data slots of the row (the visible columns, then hidden ones); each BColumnHeader turns its slot into the cell
// text (check mark, style procedure, casing), sorts on a click of its header, and an editable column opens its
// editor (ControlSaisies[TypeSaisie]) over the cell on a double click. AutoFormat.PDisplay applies a usage setting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using AvTextBox;
using Listes;
using RepCommon;
using TemplateObjet.ParamsControl;
using TemplateObjet.ParamsControl.LocalComportement;

namespace Listes
{
    public delegate string BProcStyle(IParamsValues UserParams, IDonneeTransform IDonneeTransform, object[] Reader);

    public class BrowseMem<T> : ListView
    {
        public delegate void TAppelLigneParLigne(List<T> Liste, T DonneeDansListe, BListViewItem Ligne);

        public event TAppelLigneParLigne AppelLigneParLigne;

        public BrowseMem()
        {
            View = View.Details;
            FullRowSelect = true;
            GridLines = true;
            Columns = new BColumns(this);
            // Editor 0 is the text editor shared by the columns that have none of their own.
            ControlSaisies.Add(new AvRControlSaisie());
            ColumnClick += (s, e) =>
            {
                BColumnHeader c = base.Columns[e.Column] as BColumnHeader;
                if (c == null || c.AutoTrie) ListViewItemSorter = new Tri(e.Column);
            };
            MouseDoubleClick += (s, e) =>
            {
                ListViewHitTestInfo h = HitTest(e.Location);
                if (h.Item == null || h.SubItem == null) return;
                int i = h.Item.SubItems.IndexOf(h.SubItem);
                BColumnHeader c = base.Columns[i] as BColumnHeader;
                if (c == null || !c.ColonneEdit || c.Utilisation == TypeUtilisation.Lecture || c.TypeSaisie >= ControlSaisies.Count) return;
                BListViewItem ligne = (BListViewItem)h.Item;
                ControlSaisies[c.TypeSaisie].Ouvrir(this, h.SubItem.Bounds, h.SubItem.Text, v =>
                {
                    ligne.data[i].donnee = v;
                    ligne.SubItems[i].Text = c.Texte(ligne.data[i]);
                });
            };
        }

        public new BColumns Columns { get; }

        /// <summary>The cell editors; a column names its own by index (TypeSaisie).</summary>
        public List<AvRControl> ControlSaisies { get; } = new List<AvRControl>();

        /// <summary>Shows the list: the columns' usage is applied again, then one row per item.</summary>
        public void Remplir(List<T> liste)
        {
            foreach (BColumnHeader c in base.Columns.OfType<BColumnHeader>()) c.Rafraichir();
            BeginUpdate();
            Items.Clear();
            foreach (T donnee in liste)
            {
                BListViewItem ligne = new BListViewItem(base.Columns.Count + 2);
                AppelLigneParLigne?.Invoke(liste, donnee, ligne);
                for (int i = 0; i < base.Columns.Count; i++)
                {
                    BColumnHeader c = base.Columns[i] as BColumnHeader;
                    string texte = c != null ? c.Texte(ligne.data[i]) : Convert.ToString(ligne.data[i].donnee, CultureInfo.InvariantCulture);
                    if (i == 0) ligne.Text = texte;
                    else ligne.SubItems.Add(texte);
                }
                Items.Add(ligne);
            }
            EndUpdate();
        }

        private class Tri : IComparer
        {
            private readonly int _Colonne;
            public Tri(int colonne) { _Colonne = colonne; }
            public int Compare(object a, object b) =>
                string.Compare(((ListViewItem)a).SubItems[_Colonne].Text, ((ListViewItem)b).SubItems[_Colonne].Text, StringComparison.CurrentCulture);
        }
    }

    /// <summary>The columns of a list.</summary>
    public class BColumns
    {
        internal BColumns(ListView listView) { ListView = listView; }
        public ListView ListView { get; }
        public int Count => ListView.Columns.Count;
    }

    /// <summary>One data slot of a row: its value and, for a check column, its state.</summary>
    public class BDonnee
    {
        public object donnee;
        public CheckState Check;
    }

    public class BListViewItem : ListViewItem
    {
        public BListViewItem(int slots)
        {
            data = Enumerable.Range(0, slots).Select(i => new BDonnee()).ToArray();
        }

        public BDonnee[] data { get; }
    }

    public class BColumnHeader : ColumnHeader
    {
        private ListView _ListView;

        public new ListView ListView { get { return base.ListView ?? _ListView; } set { _ListView = value; } }
        public ColumnCasing FormatChamp { get; set; }
        public bool AutoTrie { get; set; } = true;
        public bool CheckBox { get; set; }
        public ContentAlignment ColAlign { set { TextAlign = Alignement(value); } }
        public ContentAlignment CheckAlign { set { if (CheckBox) TextAlign = Alignement(value); } }
        public BProcStyle procStyle { get; set; }
        public int TypeSaisie { get; set; }
        public bool ColonneEdit { get; set; }
        /// <summary>The usage setting applied by AutoFormat.PDisplay; a read-only column opens no editor.</summary>
        public TypeUtilisation Utilisation { get; set; }

        /// <summary>Raised when the list applies the columns' usage again.</summary>
        public event EventHandler Comportement;

        internal void Rafraichir() { Comportement?.Invoke(this, EventArgs.Empty); }

        private static HorizontalAlignment Alignement(ContentAlignment a)
        {
            int v = (int)a;
            return (v & 0x222) != 0 ? HorizontalAlignment.Center : (v & 0x444) != 0 ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        }

        /// <summary>The text of a cell: a check mark, or the value through the style procedure, then the casing.</summary>
        internal string Texte(BDonnee d)
        {
            if (CheckBox) return d.Check == CheckState.Checked ? "X" : "";
            object[] reader = d.donnee as object[] ?? new[] { d.donnee };
            string s = procStyle != null ? procStyle(Parametre.Parametre.CurrentUser.Params, null, reader) : Convert.ToString(reader[0], CultureInfo.InvariantCulture);
            return Browse.AutoFormat.Casse(s, FormatChamp);
        }
    }
}

namespace Browse
{
    public static class AutoFormat
    {
        /// <summary>Applies a column's usage setting.</summary>
        public static void PDisplay(BColumnHeader col, TypeUtilisation use)
        {
            col.Utilisation = use;
        }

        internal static string Casse(string s, ColumnCasing casing)
        {
            decimal d;
            bool nombre = decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d);
            switch (casing)
            {
                case ColumnCasing.UpCase: return s?.ToUpper();
                case ColumnCasing.AllInitiaux: return s == null ? null : CultureInfo.CurrentCulture.TextInfo.ToTitleCase(s);
                case ColumnCasing.NumeriqueCurrency: return nombre ? d.ToString("0.00", CultureInfo.InvariantCulture) : s;
                case ColumnCasing.NumeriqueEntier: return nombre ? d.ToString("0", CultureInfo.InvariantCulture) : s;
                default: return s;
            }
        }
    }
}
