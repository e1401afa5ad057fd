/*
 * Shows one photo slideshow with a caption beneath it, and paints its own background as a push
 * button to show its state. Focus, membership in a selection list shared with sibling blocks, and
 * mouse hover each select a different button state. A mouse press on the slideshow or the caption
 * raises EvMouseClique. When the slideshow is bound, its number is written back to the business
 * model for the criterion the block stands for. Call Close to detach that callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DesignProgress;
using ralrifen_GestionStock.Metier.Mouvement;
using SqlPhotosCollection;
using VegaControl;

namespace FicheStock.Modele
{
    public partial class BlockPhoto : VUserControl
    {
        /// <summary>
        /// Shared by every instance and created on the first paint, so only one renderer exists per
        /// button state.
        /// </summary>
        private static VisualStyleRenderer _RendererSelect;
        private static VisualStyleRenderer _RendererFocus;
        private static VisualStyleRenderer _RendererMFocus;
        private bool _MultiFocus;
        private List<BlockPhoto> _ListeSelect;
        private MetierModele.CritMod _CritMod;
        private MetierModele _MetierModele;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool MultiFocus
        {
            get { return _MultiFocus; }
            set
            {
                // Setting the same value again does nothing. When no list was supplied, only the
                // flag changes. The IndexOf checks keep this block in the shared list at most
                // once.
                if (_MultiFocus != value)
                {
                    _MultiFocus = value;
                    if (_ListeSelect != null)
                    {
                        if (value == false)
                        {
                            if (_ListeSelect.IndexOf(this) >= 0)
                            {
                                _ListeSelect.Remove(this);
                            }
                        }
                        else
                        {
                            if (_ListeSelect.IndexOf(this) < 0)
                            {
                                _ListeSelect.Add(this);
                            }
                        }
                    }
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Libelle
        {
            get
            {
                return vName.Text;
            }
            set
            {
                vName.Text = value;
            }
        }

        public event EventHandler EvMouseClique;
        public long? No_SequencePhoto
        {
            get
            {
                return diaporama1.NoDiaporama;
            }
            set
            {
                diaporama1.NoDiaporama = value;
            }
        }

        /// <summary>
        /// Making the control selectable lets it take focus, which drives Enter, Leave and the
        /// ContainsFocus test in OnPaint.
        /// </summary>
        public BlockPhoto()
        {
            SetStyle(ControlStyles.Selectable, true);
            InitializeComponent();
        }

        /// <summary>
        /// ListeSelect is shared with the sibling blocks. ForceSelectEnd and the bind callback need
        /// this constructor: with the parameterless one, their fields stay null.
        /// </summary>
        public BlockPhoto(List<BlockPhoto> ListeSelect, MetierModele.CritMod CritMod, MetierModele MetierModele)
            : this()
        {
            this._ListeSelect = ListeSelect;
            this._CritMod = CritMod;
            this._MetierModele = MetierModele;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_RendererSelect == null)
            {
                _RendererSelect = new VisualStyleRenderer(VisualStyleElement.Button.PushButton.Hot);
            }
            if (_RendererFocus == null)
            {
                _RendererFocus = new VisualStyleRenderer(VisualStyleElement.Button.PushButton.Pressed);
            }
            if (_RendererMFocus == null)
            {
                _RendererMFocus = new VisualStyleRenderer(VisualStyleElement.Button.PushButton.Default);
            }
            // The checks run in priority order: focus, then multi-selection, then hover, then the
            // default paint. Each branch returns so that only one state is drawn.
            if (ContainsFocus == true)
            {
                _RendererFocus.DrawParentBackground(e.Graphics, DisplayRectangle, this);
                _RendererFocus.DrawBackground(e.Graphics, DisplayRectangle);
                return;
            }
            if (_MultiFocus == true)
            {
                _RendererMFocus.DrawParentBackground(e.Graphics, DisplayRectangle, this);
                _RendererMFocus.DrawBackground(e.Graphics, DisplayRectangle);
                return;
            }
            // Bounds is in the parent's coordinates, so the screen mouse position is converted
            // through Parent before the test. This requires a parent.
            if (Bounds.Contains(Parent.PointToClient(Control.MousePosition)) == true)
            {
                _RendererSelect.DrawParentBackground(e.Graphics, DisplayRectangle, this);
                _RendererSelect.DrawBackground(e.Graphics, DisplayRectangle);
                return;
            }
            base.OnPaint(e);
        }

        private void BlockPhoto_MouseLeave(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void BlockPhoto_MouseMove(object sender, MouseEventArgs e)
        {
            // Repainting on every move keeps the hover test in OnPaint current.
            Invalidate();
        }

        private void BlockPhoto_MouseEnter(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void diaporama1_MouseDown(object sender, MouseEventArgs e)
        {
            if (EvMouseClique != null)
            {
                EvMouseClique(this, System.EventArgs.Empty);
            }
        }

        private void BlockPhoto_Enter(object sender, EventArgs e)
        {
            // ModifierKeys is compared for exact equality. Plain entry, or for example Ctrl+Alt,
            // marks the block as selected. Ctrl alone, Shift alone, or Ctrl+Shift leave MultiFocus
            // unchanged.
            if (Control.ModifierKeys != Keys.Control &&
                Control.ModifierKeys != Keys.Shift &&
                Control.ModifierKeys != (Keys.Shift | Keys.Control))
            {
                MultiFocus = true;
            }
            Invalidate();
        }

        private void BlockPhoto_Leave(object sender, EventArgs e)
        {
            Invalidate();
        }
        
        public void ForceSelectEnd()
        {
            // Only a block already in the list is affected. Removing it and adding it back moves
            // it to the end of the list before it takes focus.
            if (_ListeSelect.IndexOf(this) >= 0)
            {
                _ListeSelect.Remove(this);
                _ListeSelect.Add(this);
                this.Select();
                Invalidate();
            }
        }
		
		private void diaporama1_DiaporamaBinded(Diaporama Source)
		{
		    // Records the bound slideshow's number on the criterion identified by MagicCritMod.
		    _MetierModele.SetCritModNoSequencePhoto(_CritMod.MagicCritMod, Source.GetNoDiaporama());
		}
		
		public void ClonePhoto(Traitment Source, BlockPhoto BlockPhoto)
		{
			// A null source block is ignored.
			if (BlockPhoto != null)
			{
				diaporama1.ClonePhoto(Source, BlockPhoto.diaporama1);
			}
		}
        
        public void Close()
        {
            // A new delegate over the same method and target compares equal, so this removes the
            // handler attached in InitializeComponent.
            diaporama1.DiaporamaBinded -= new StdDiaporamaEvent(diaporama1_DiaporamaBinded);
        }
    }
}
