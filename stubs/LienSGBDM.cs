// Stand-in for the outside library LienSGBDM (the screens' link to the database). SGBDM.Action runs a piece of work
// with a context of its own, then its completion step (here one after the other, on the caller's thread);
// ContexteFrontEnd is a screen's context; UIs.SchemaTextBox is a text box bound to a column of the record's table.
using System;
using System.Windows.Forms;
using RepGestionBase;
using RepGestionSQL;
using TemplateObjet;

namespace LienSGBDM
{
    public class ContexteFrontEnd : ContexteMetier
    {
        /// <summary>A context of a record's loading step, closed with its reader.</summary>
        public ContexteFrontEnd(SQLDirectReader LoadingTraitment) { LoadingTraitment.Attacher(this); }

        public ContexteFrontEnd(ProgressTraitment Traitement) { }
    }

    public static class SGBDM
    {
        public static void Action(Form owner, Action<ContexteFrontEnd> work, Action<ProgressTraitment> done)
        {
            ProgressTraitment traitement = new ProgressTraitment(owner, null, null);
            using (ContexteFrontEnd ctx = new ContexteFrontEnd(traitement))
                work(ctx);
            done(traitement);
        }
    }
}

namespace LienSGBDM.UIs
{
    public class SchemaTextBox : VegaControl.VTextBox
    {
        public enum TAffichage { Normal, Maj }

        private TAffichage _Affichage;

        /// <summary>Maj: typed upper-case.</summary>
        public TAffichage Affichage
        {
            get { return _Affichage; }
            set { _Affichage = value; CharacterCasing = value == TAffichage.Maj ? CharacterCasing.Upper : CharacterCasing.Normal; }
        }

        /// <summary>The column of FileSchema (the record's table) the box edits.</summary>
        public string Champs { get; set; }
        public string FileSchema { get; set; }
    }
}
