// Stand-in for the outside library TemplateRecord (the record screens). RecordMetier is a UserControl that edits one
// business object (CMetier): opened in creation (OnOpeningCreation, whose base takes the object from CreationMetier)
// or on a key (_Reference, then ModificationMetier and DataLoaded). Enregistrer is its Save: PrepareData, CheckData,
// then the object's Sauvegarde. The host (a form) gives it Save and Cancel buttons and its title.
using System.Windows.Forms;
using RepGestionBase;
using RepGestionSQL;
using RepMetier;

namespace TemplateRecord
{
    public class RecordMetier : UserControl
    {
        protected ToolTip vToolTip = new ToolTip();
        protected object _Reference;
        private CMetier _Metier;

        /// <summary>The table of the record, to which the schema fields are bound.</summary>
        protected string TableSchema => GetSQLTableName();

        /// <summary>The host form may be resized.</summary>
        public bool ParentResizable { get; set; }

        public bool IsInCreation => _Reference == null;

        public string Titre => IsInCreation ? GetTitleOnCreate() : GetTitleOnUpdate();

        /// <summary>Opens the record in creation (reference null) or on the object of that key.</summary>
        public void Ouvrir(object reference)
        {
            _Reference = reference;
            if (reference == null)
            {
                OnOpeningCreation();
                return;
            }
            using (SQLDirectReader lecteur = new SQLDirectReader())
                _Metier = ModificationMetier(lecteur);
            DataLoaded(_Metier);
        }

        /// <summary>Save: false, and nothing written, when the check finds an error.</summary>
        public bool Enregistrer()
        {
            PrepareData();
            if (!CheckData()) return false;
            using (ContexteMetier ctx = new ContexteMetier())
                _Metier.Sauvegarde(ctx, true);
            return true;
        }

        protected virtual string GetSQLTableName() => "";
        protected virtual void OnOpeningCreation() { _Metier = CreationMetier(); }
        protected virtual void DataLoaded(object LoadedData) { }
        protected virtual CMetier ModificationMetier(SQLDirectReader LoadingTraitment) => CreationMetier();
        protected virtual CMetier CreationMetier() => null;
        protected virtual void PrepareData() { }
        protected virtual bool CheckData() => true;
        protected virtual string GetTitleOnCreate() => "";
        protected virtual string GetTitleOnUpdate() => "";

        /// <summary>What the list the record was opened from gives it (a parent, say).</summary>
        public virtual void SetBrowseContext(object Data) { }
    }
}
