// Stand-in for the outside library SqlPhotosCollection (the photo slideshows). The photo server is not rebuilt:
// a Diaporama is a panel holding a photo sequence number (NoDiaporama) and showing the first of the images stored
// under it in the table photo. Adding an image (a file dropped on it, or AjouterPhoto) creates the sequence when
// there is none and raises DiaporamaBinded; ClonePhoto gives it a copy of another slideshow's images.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DesignProgress;
using RepGestionBase;

namespace SqlPhotosCollection
{
    public enum DiaporamaModifiableState { YES, Default }

    public delegate void StdDiaporamaEvent(Diaporama Source);

    public class Diaporama : Panel
    {
        private long? _NoDiaporama;

        public Diaporama()
        {
            BackgroundImageLayout = ImageLayout.Zoom;
            DragEnter += (s, e) => e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            DragDrop += (s, e) => { foreach (string f in (string[])e.Data.GetData(DataFormats.FileDrop)) AjouterPhoto(Image.FromFile(f)); };
        }

        public DiaporamaModifiableState Modifiable { get; set; }
        /// <summary>Largest side of a stored image, in pixels; 0 = no limit.</summary>
        public int PhotosSizeMax { get; set; }
        public string TitleDiaporamaByDefault { get; set; }
        /// <summary>Priority of the photos' replication.</summary>
        public RepCommon.Constantes.RepPriorities RepPriorities { get; set; }
        /// <summary>Time each image is shown, in ms.</summary>
        public int SlideTime { get; set; }
        /// <summary>An added image replaces the ones there.</summary>
        public bool OnePictureOnly { get; set; }

        /// <summary>Raised when an image added to a slideshow without a sequence has created one.</summary>
        public event StdDiaporamaEvent DiaporamaBinded;

        /// <summary>The photo sequence shown; 0 or null = none.</summary>
        public long? NoDiaporama
        {
            get { return _NoDiaporama; }
            set { _NoDiaporama = value == 0 ? null : value; Afficher(); }
        }

        public long? GetNoDiaporama() => _NoDiaporama;

        public void AjouterPhoto(Image image)
        {
            int cote = Math.Max(image.Width, image.Height);
            if (PhotosSizeMax > 0 && cote > PhotosSizeMax)
                image = new Bitmap(image, image.Width * PhotosSizeMax / cote, image.Height * PhotosSizeMax / cote);
            byte[] octets;
            using (MemoryStream ms = new MemoryStream()) { image.Save(ms, ImageFormat.Png); octets = ms.ToArray(); }
            Ecrire(ctx =>
            {
                if (OnePictureOnly) ctx.SQLReader("DELETE FROM photo WHERE no_diaporama = @p0", d => { }, _NoDiaporama);
                ctx.SQLReader("INSERT INTO photo (no_diaporama, image) VALUES (@p0, @p1)", d => { }, _NoDiaporama, octets);
            });
        }

        /// <summary>This slideshow's images become copies of the source's.</summary>
        public void ClonePhoto(Traitment Source, Diaporama Diaporama)
        {
            if (Diaporama._NoDiaporama == null || Diaporama._NoDiaporama == _NoDiaporama) return;
            Ecrire(ctx =>
            {
                ctx.SQLReader("DELETE FROM photo WHERE no_diaporama = @p0", d => { }, _NoDiaporama);
                ctx.SQLReader("INSERT INTO photo (no_diaporama, image) SELECT @p0, image FROM photo WHERE no_diaporama = @p1 ORDER BY no_photo",
                    d => { }, _NoDiaporama, Diaporama._NoDiaporama);
            });
        }

        /// <summary>Writes to the sequence, created first when there is none (then DiaporamaBinded is raised).</summary>
        private void Ecrire(Action<ContexteMetier> ecriture)
        {
            bool lie = _NoDiaporama == null;
            using (ContexteMetier ctx = new ContexteMetier())
            {
                if (lie) _NoDiaporama = Convert.ToInt64(ctx.SQLReader("SELECT nextval('diaporama_seq')"));
                ecriture(ctx);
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
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (BackgroundImage == null)
                TextRenderer.DrawText(e.Graphics, TitleDiaporamaByDefault, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
