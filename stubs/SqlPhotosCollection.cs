// Stand-in for the outside library SqlPhotosCollection (the photo slideshows). The photo server is not rebuilt: a
// Diaporama is a panel holding a photo sequence number (NoDiaporama) and showing the first of the images stored under
// it in the table photo. Adding an image (a file dropped on it, or AjouterPhoto) creates the sequence when there is
// none and raises DiaporamaBinded.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using RepGestionBase;

namespace SqlPhotosCollection
{
    public enum DiaporamaModifiableState { YES, Default }

    public delegate void StdDiaporamaEvent(Diaporama Source);

    public partial class Diaporama : Panel
    {
        private long? _NoDiaporama;

        public Diaporama()
        {
            BackgroundImageLayout = ImageLayout.Zoom;
            DragEnter += (s, e) => e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            DragDrop += (s, e) => { foreach (string f in (string[])e.Data.GetData(DataFormats.FileDrop)) AjouterPhoto(Image.FromFile(f)); };
        }

        public DiaporamaModifiableState Modifiable { get; set; }
        public int PhotosSizeMax { get; set; }
        /// <summary>Priority of the photos' replication.</summary>
        public RepCommon.Constantes.RepPriorities RepPriorities { get; set; }
        /// <summary>Time each image is shown, in ms.</summary>
        public int SlideTime { get; set; }
        public string TitleDiaporamaByDefault { get; set; }

        /// <summary>Raised when an image added to a slideshow without a sequence has created one.</summary>
        public event StdDiaporamaEvent DiaporamaBinded;

        /// <summary>The photo sequence shown; 0 or null = none.</summary>
        public long? NoDiaporama
        {
            get { return _NoDiaporama; }
            set { _NoDiaporama = value == 0 ? null : value; Afficher(); }
        }

        public void AjouterPhoto(Image image)
        {
            byte[] octets;
            using (MemoryStream ms = new MemoryStream()) { image.Save(ms, ImageFormat.Png); octets = ms.ToArray(); }
            bool lie = _NoDiaporama == null;
            using (ContexteMetier ctx = new ContexteMetier())
            {
                if (lie) _NoDiaporama = Convert.ToInt64(ctx.SQLReader("SELECT nextval('diaporama_seq')"));
                ctx.SQLReader("INSERT INTO photo (no_diaporama, image) VALUES (@p0, @p1)", d => { }, _NoDiaporama, octets);
            }
            Afficher();
            if (lie) DiaporamaBinded?.Invoke(this);
        }

        private void Afficher()
        {
            Image image = null;
            if (_NoDiaporama != null)
                using (ContexteMetier ctx = new ContexteMetier())
                    ctx.SQLReader("SELECT image FROM photo WHERE no_diaporama = @p0 ORDER BY no_photo LIMIT 1",
                        d => image = Image.FromStream(new MemoryStream((byte[])d.DataReader.GetValue(0))), _NoDiaporama);
            BackgroundImage = image;
        }
    }
}
