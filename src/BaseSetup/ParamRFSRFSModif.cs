/*
 * Provides the edit form for one row of the "classification" table, keeping a MetierClassification
 * object in step with the controls. ModificationMetier loads an existing row and DataLoaded then
 * fills the controls, or OnOpeningCreation builds a new object from No_ClassificationLien; either
 * way _MetierClassification must be set before any change handler runs. Most change handlers write
 * each edit straight into the business object, and PrepareData copies the lookup choices before
 * saving. A per-website record held in _SiClassification feeds the catalogue tab, and RefreshUI
 * enables or clears that tab depending on whether the record exists. Static fields carry the
 * lookup choices of the last valid creation over to the next new classification.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Listes;

using RepMetier;
using RepGestionSQL;

using Templates.VTraitment;

using LienSGBDM;
using RepGestionBase;
using TemplateRecord;
using TemplateObjet;

using ralrifen_GestionStock.Metier.BaseSetup;
using Templates.ManagingParent;
using DesignProgress;

namespace BaseSetup
{
    /// <summary>
    /// Enregistrement général d'un RFSRFS
    /// </summary>
    public class ParamRFSRFSModif : RecordMetier
    {
        /// <summary>
        /// Metier associé à ce Record
        /// </summary>
        private MetierClassification _MetierClassification;
        /// <summary>
        /// Per-website entry returned by AddSiClassification for the site chosen in avRechFileSite;
        /// while it is null, RefreshUI disables the catalogue group and the catalogue handlers
        /// ignore edits.
        /// </summary>
        private MetierClassification.SiClassification _SiClassification;

        /// <summary>
        /// Static, so shared by every instance: CheckData fills these four after a valid creation,
        /// and OnOpeningCreation uses them to prefill the lookups of the next classification
        /// created in the same process.
        /// </summary>
        private static long? _No_Grille_Taille;
        private static long? _No_Taxe;
        private static long? _No_Saison;
        private static long? _No_Etiquette;

        /// <summary>
        /// Set by SetBrowseContext and passed to CreateClassification, so it must be assigned
        /// before the creation path runs.
        /// </summary>
        internal long? No_ClassificationLien;

        private System.ComponentModel.IContainer components;
        private VegaControl.VGroupBox vGroupMain;
        private VegaControl.VLabel vLabelFamille;
        private VegaControl.VGroupBox vGroupBoxSF;
        private VegaControl.VLabel vLabelCRFS;
        private VegaControl.VLabel vLabelLibelleSF;
        private LienSGBDM.UIs.SchemaTextBox vTextBoxClassification;
        private VegaControl.VLabel vLabelCodeRFS;
        private VegaControl.VLabel vLabelCodeSF;
        private LienSGBDM.UIs.SchemaTextBox vTextBoxCodeSF;
        private VegaControl.VLabel vLabelGT;
        private AvTextBox.AvRechFile avRechercheGT;
        private VegaControl.VLabel vLabelTaxe;
        private AvTextBox.AvRechFile avRechercheTVA;
        private VegaControl.VLabel vLabelSaison;
        private AvTextBox.AvRechFile avRechercheSaison;
        private AvTextBox.AvRechFile avRechercheEtiq;
        private VegaControl.VLabel vLabelEtiq;
        private AvForm.FormFlottante.ConteneurTabForm vContainer;
        private VegaControl.VTabPage tabPage1;
        private LienSGBDM.UIs.SchemaTextBox schemaTextBoxCodeDouane;
        private VegaControl.VLabel vLabel1;
        private AvTextBox.AvRechFilePlus avRechFilePlus1;
        private VegaControl.VCheckBox vTerminal;
        private AvTextBox.AvRechFile avRechFileSite;
        private VegaControl.VGroupBox vGroupBoxSI;
        private VegaControl.VSplitContainer vSplitContainer1;
        private SqlPhotosCollection.Diaporama diaporama;
        private VegaControl.VNumericUpDown vNumOrdre;
        private VegaControl.Templates.VExplainations vExplainations3;
        private VegaControl.VTextBox vTextBox1;
        private VegaControl.VLabel vLabel2;
        private VegaControl.VLabel vLabel3;
        private VegaControl.VTextBox vTextBoxDescription;
        private VegaControl.VLabel vLabel4;
        private LienSGBDM.UIs.SchemaTextBox schemaTextBoxLibelle;
        private VegaControl.Templates.VExplainations vExplainations2;
        private VegaControl.VCheckBox vCheckFamille;
        private LienSGBDM.UIs.SchemaTextBox schemaTextBoxOptions;
        private VegaControl.VTabControl vTabControl1;
        private VegaControl.VTabPage vTabPage1;
        private VegaControl.VTabPage vTabPage2;
        private VegaControl.VCheckBox vCheckUse;
        private System.Windows.Forms.PropertyGrid propertyGrid1;

        /// <summary>
        /// Création de l'enregistrement ParamRFSRFSModif
        /// </summary>
        public ParamRFSRFSModif()
        {
            // Builds the controls and wires the handlers; most handlers dereference
            // _MetierClassification without a null check, so they rely on it being assigned before
            // user input arrives.
            InitializeComponent();
        }

        /// <summary>
        /// Libérer les ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is created by InitializeComponent, so the null check only matters if
            // disposal happens before it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.vGroupMain = new VegaControl.VGroupBox();
            this.vCheckFamille = new VegaControl.VCheckBox();
            this.avRechFilePlus1 = new AvTextBox.AvRechFilePlus();
            this.vLabelFamille = new VegaControl.VLabel();
            this.vGroupBoxSF = new VegaControl.VGroupBox();
            this.vCheckUse = new VegaControl.VCheckBox();
            this.vTerminal = new VegaControl.VCheckBox();
            this.schemaTextBoxCodeDouane = new LienSGBDM.UIs.SchemaTextBox();
            this.vLabel1 = new VegaControl.VLabel();
            this.avRechercheEtiq = new AvTextBox.AvRechFile();
            this.vLabelEtiq = new VegaControl.VLabel();
            this.avRechercheSaison = new AvTextBox.AvRechFile();
            this.vLabelSaison = new VegaControl.VLabel();
            this.vLabelTaxe = new VegaControl.VLabel();
            this.avRechercheTVA = new AvTextBox.AvRechFile();
            this.vLabelGT = new VegaControl.VLabel();
            this.avRechercheGT = new AvTextBox.AvRechFile();
            this.vLabelCRFS = new VegaControl.VLabel();
            this.vLabelLibelleSF = new VegaControl.VLabel();
            this.vTextBoxClassification = new LienSGBDM.UIs.SchemaTextBox();
            this.vLabelCodeRFS = new VegaControl.VLabel();
            this.vLabelCodeSF = new VegaControl.VLabel();
            this.vTextBoxCodeSF = new LienSGBDM.UIs.SchemaTextBox();
            this.schemaTextBoxOptions = new LienSGBDM.UIs.SchemaTextBox();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.vContainer = new AvForm.FormFlottante.ConteneurTabForm();
            this.tabPage1 = new VegaControl.VTabPage();
            this.vTabControl1 = new VegaControl.VTabControl();
            this.vTabPage1 = new VegaControl.VTabPage();
            this.vGroupBoxSI = new VegaControl.VGroupBox();
            this.vSplitContainer1 = new VegaControl.VSplitContainer();
            this.diaporama = new SqlPhotosCollection.Diaporama();
            this.vNumOrdre = new VegaControl.VNumericUpDown();
            this.vExplainations3 = new VegaControl.Templates.VExplainations();
            this.vTextBox1 = new VegaControl.VTextBox();
            this.vLabel2 = new VegaControl.VLabel();
            this.vLabel3 = new VegaControl.VLabel();
            this.vTextBoxDescription = new VegaControl.VTextBox();
            this.vLabel4 = new VegaControl.VLabel();
            this.schemaTextBoxLibelle = new LienSGBDM.UIs.SchemaTextBox();
            this.vExplainations2 = new VegaControl.Templates.VExplainations();
            this.avRechFileSite = new AvTextBox.AvRechFile();
            this.vTabPage2 = new VegaControl.VTabPage();
            this.vGroupMain.SuspendLayout();
            this.vGroupBoxSF.SuspendLayout();
            this.vContainer.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.vTabControl1.SuspendLayout();
            this.vTabPage1.SuspendLayout();
            this.vGroupBoxSI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vSplitContainer1)).BeginInit();
            this.vSplitContainer1.Panel1.SuspendLayout();
            this.vSplitContainer1.Panel2.SuspendLayout();
            this.vSplitContainer1.SuspendLayout();
            this.vTabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // vGroupMain
            // 
            this.vGroupMain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.vGroupMain.BackColor = System.Drawing.SystemColors.Control;
            this.vGroupMain.Controls.Add(this.vCheckFamille);
            this.vGroupMain.Controls.Add(this.avRechFilePlus1);
            this.vGroupMain.Controls.Add(this.vLabelFamille);
            this.vGroupMain.Location = new System.Drawing.Point(8, 7);
            this.vGroupMain.Margin = new System.Windows.Forms.Padding(4);
            this.vGroupMain.Name = "vGroupMain";
            this.vGroupMain.Padding = new System.Windows.Forms.Padding(4);
            this.vGroupMain.Size = new System.Drawing.Size(611, 54);
            this.vGroupMain.TabIndex = 1;
            this.vGroupMain.TabStop = false;
            this.vGroupMain.Text = "Parent";
            // 
            // vCheckFamille
            // 
            this.vCheckFamille.ImageFromIconPack = null;
            this.vCheckFamille.Location = new System.Drawing.Point(107, 17);
            this.vCheckFamille.Margin = new System.Windows.Forms.Padding(4);
            this.vCheckFamille.Name = "vCheckFamille";
            this.vCheckFamille.Size = new System.Drawing.Size(20, 30);
            this.vCheckFamille.TabIndex = 1;
            this.vToolTip.SetToolTip(this.vCheckFamille, "Définir un parent");
            this.vCheckFamille.UseVisualStyleBackColor = false;
            this.vCheckFamille.CheckedChanged += new System.EventHandler(this.vCheckFamille_CheckedChanged);
            // 
            // avRechFilePlus1
            // 
            this.avRechFilePlus1.BackColor = System.Drawing.SystemColors.Control;
            this.avRechFilePlus1.Enabled = false;
            this.avRechFilePlus1.FormSize = new System.Drawing.Size(0, 0);
            this.avRechFilePlus1.IgnoreRef = "";
            this.avRechFilePlus1.Location = new System.Drawing.Point(135, 20);
            this.avRechFilePlus1.Margin = new System.Windows.Forms.Padding(4);
            this.avRechFilePlus1.MaxLength = 0;
            this.avRechFilePlus1.Name = "avRechFilePlus1";
            this.avRechFilePlus1.Size = new System.Drawing.Size(464, 23);
            this.avRechFilePlus1.TabIndex = 2;
            this.avRechFilePlus1.TableToUse = AvTextBox.AvRechFile.table.classification;
            this.avRechFilePlus1.AvNonValidated += new System.EventHandler(this.avRechFilePlus1_AvNonValidated);
            this.avRechFilePlus1.DataValidated += new System.EventHandler(this.avRechFilePlus1_DataValidated);
            // 
            // vLabelFamille
            // 
            this.vLabelFamille.AutoSize = true;
            this.vLabelFamille.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelFamille.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelFamille.Location = new System.Drawing.Point(8, 27);
            this.vLabelFamille.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabelFamille.Name = "vLabelFamille";
            this.vLabelFamille.Size = new System.Drawing.Size(0, 16);
            this.vLabelFamille.TabIndex = 0;
            // 
            // vGroupBoxSF
            // 
            this.vGroupBoxSF.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.vGroupBoxSF.BackColor = System.Drawing.SystemColors.Control;
            this.vGroupBoxSF.Controls.Add(this.vCheckUse);
            this.vGroupBoxSF.Controls.Add(this.vTerminal);
            this.vGroupBoxSF.Controls.Add(this.schemaTextBoxCodeDouane);
            this.vGroupBoxSF.Controls.Add(this.vLabel1);
            this.vGroupBoxSF.Controls.Add(this.avRechercheEtiq);
            this.vGroupBoxSF.Controls.Add(this.vLabelEtiq);
            this.vGroupBoxSF.Controls.Add(this.avRechercheSaison);
            this.vGroupBoxSF.Controls.Add(this.vLabelSaison);
            this.vGroupBoxSF.Controls.Add(this.vLabelTaxe);
            this.vGroupBoxSF.Controls.Add(this.avRechercheTVA);
            this.vGroupBoxSF.Controls.Add(this.vLabelGT);
            this.vGroupBoxSF.Controls.Add(this.avRechercheGT);
            this.vGroupBoxSF.Controls.Add(this.vLabelCRFS);
            this.vGroupBoxSF.Controls.Add(this.vLabelLibelleSF);
            this.vGroupBoxSF.Controls.Add(this.vTextBoxClassification);
            this.vGroupBoxSF.Controls.Add(this.vLabelCodeRFS);
            this.vGroupBoxSF.Controls.Add(this.vLabelCodeSF);
            this.vGroupBoxSF.Controls.Add(this.vTextBoxCodeSF);
            this.vGroupBoxSF.Location = new System.Drawing.Point(8, 69);
            this.vGroupBoxSF.Margin = new System.Windows.Forms.Padding(4);
            this.vGroupBoxSF.Name = "vGroupBoxSF";
            this.vGroupBoxSF.Padding = new System.Windows.Forms.Padding(4);
            this.vGroupBoxSF.Size = new System.Drawing.Size(611, 311);
            this.vGroupBoxSF.TabIndex = 0;
            this.vGroupBoxSF.TabStop = false;
            this.vGroupBoxSF.Text = "Classification";
            // 
            // vCheckUse
            // 
            this.vCheckUse.AutoSize = true;
            this.vCheckUse.ImageFromIconPack = null;
            this.vCheckUse.Location = new System.Drawing.Point(516, 87);
            this.vCheckUse.Margin = new System.Windows.Forms.Padding(4);
            this.vCheckUse.Name = "vCheckUse";
            this.vCheckUse.Size = new System.Drawing.Size(67, 20);
            this.vCheckUse.TabIndex = 17;
            this.vCheckUse.Text = "Utiliser";
            this.vToolTip.SetToolTip(this.vCheckUse, "Si c\'est vrai, cette classification est utilisable pour la création de produit.");
            this.vCheckUse.UseVisualStyleBackColor = false;
            this.vCheckUse.CheckedChanged += new System.EventHandler(this.vCheckUse_CheckedChanged);
            // 
            // vTerminal
            // 
            this.vTerminal.AutoSize = true;
            this.vTerminal.ImageFromIconPack = null;
            this.vTerminal.Location = new System.Drawing.Point(135, 89);
            this.vTerminal.Margin = new System.Windows.Forms.Padding(4);
            this.vTerminal.Name = "vTerminal";
            this.vTerminal.Size = new System.Drawing.Size(265, 20);
            this.vTerminal.TabIndex = 6;
            this.vTerminal.Text = "Fin de la branche (ne peut être modifiée)";
            this.vToolTip.SetToolTip(this.vTerminal, "Fin de la branche de la classification (ne peut être modifiée)");
            this.vTerminal.UseVisualStyleBackColor = false;
            this.vTerminal.CheckedChanged += new System.EventHandler(this.vTerminal_CheckedChanged);
            // 
            // schemaTextBoxCodeDouane
            // 
            this.schemaTextBoxCodeDouane.Affichage = LienSGBDM.UIs.SchemaTextBox.TAffichage.Maj;
            this.schemaTextBoxCodeDouane.Champs = "hscode";
            this.schemaTextBoxCodeDouane.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.schemaTextBoxCodeDouane.FileSchema = TableSchema;
            this.schemaTextBoxCodeDouane.ForceColor = false;
            this.schemaTextBoxCodeDouane.Location = new System.Drawing.Point(423, 270);
            this.schemaTextBoxCodeDouane.Margin = new System.Windows.Forms.Padding(4);
            this.schemaTextBoxCodeDouane.Name = "schemaTextBoxCodeDouane";
            this.schemaTextBoxCodeDouane.Size = new System.Drawing.Size(176, 22);
            this.schemaTextBoxCodeDouane.SupportTransparency = false;
            this.schemaTextBoxCodeDouane.TabIndex = 16;
            this.schemaTextBoxCodeDouane.TextInterieur = "";
            this.schemaTextBoxCodeDouane.TextChanged += new System.EventHandler(this.schemaTextBoxCodeDouane_TextChanged);
            // 
            // vLabel1
            // 
            this.vLabel1.AutoSize = true;
            this.vLabel1.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel1.Location = new System.Drawing.Point(8, 276);
            this.vLabel1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabel1.Name = "vLabel1";
            this.vLabel1.Size = new System.Drawing.Size(215, 16);
            this.vLabel1.TabIndex = 15;
            this.vLabel1.Text = "Code douane (HSCode) par défaut";
            // 
            // avRechercheEtiq
            // 
            this.avRechercheEtiq.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.avRechercheEtiq.BackColor = System.Drawing.SystemColors.Control;
            this.avRechercheEtiq.FormSize = new System.Drawing.Size(0, 0);
            this.avRechercheEtiq.IgnoreRef = "";
            this.avRechercheEtiq.Location = new System.Drawing.Point(135, 230);
            this.avRechercheEtiq.Margin = new System.Windows.Forms.Padding(4);
            this.avRechercheEtiq.MaxLength = 0;
            this.avRechercheEtiq.Name = "avRechercheEtiq";
            this.avRechercheEtiq.Size = new System.Drawing.Size(464, 23);
            this.avRechercheEtiq.TabIndex = 14;
            this.avRechercheEtiq.TableToUse = AvTextBox.AvRechFile.table.desetiq;
            // 
            // vLabelEtiq
            // 
            this.vLabelEtiq.AutoSize = true;
            this.vLabelEtiq.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelEtiq.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelEtiq.Location = new System.Drawing.Point(8, 235);
            this.vLabelEtiq.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabelEtiq.Name = "vLabelEtiq";
            this.vLabelEtiq.Size = new System.Drawing.Size(59, 16);
            this.vLabelEtiq.TabIndex = 13;
            this.vLabelEtiq.Text = "&Etiquette";
            // 
            // avRechercheSaison
            // 
            this.avRechercheSaison.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.avRechercheSaison.BackColor = System.Drawing.SystemColors.Control;
            this.avRechercheSaison.FormSize = new System.Drawing.Size(0, 0);
            this.avRechercheSaison.IgnoreRef = "";
            this.avRechercheSaison.Location = new System.Drawing.Point(135, 193);
            this.avRechercheSaison.Margin = new System.Windows.Forms.Padding(4);
            this.avRechercheSaison.MaxLength = 0;
            this.avRechercheSaison.Name = "avRechercheSaison";
            this.avRechercheSaison.Size = new System.Drawing.Size(464, 23);
            this.avRechercheSaison.TabIndex = 12;
            this.avRechercheSaison.TableToUse = AvTextBox.AvRechFile.table.saison;
            // 
            // vLabelSaison
            // 
            this.vLabelSaison.AutoSize = true;
            this.vLabelSaison.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelSaison.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelSaison.Location = new System.Drawing.Point(8, 198);
            this.vLabelSaison.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabelSaison.Name = "vLabelSaison";
            this.vLabelSaison.Size = new System.Drawing.Size(49, 16);
            this.vLabelSaison.TabIndex = 11;
            this.vLabelSaison.Text = "Sa&ison";
            // 
            // vLabelTaxe
            // 
            this.vLabelTaxe.AutoSize = true;
            this.vLabelTaxe.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelTaxe.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelTaxe.Location = new System.Drawing.Point(8, 161);
            this.vLabelTaxe.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabelTaxe.Name = "vLabelTaxe";
            this.vLabelTaxe.Size = new System.Drawing.Size(38, 16);
            this.vLabelTaxe.TabIndex = 9;
            this.vLabelTaxe.Text = "&Taxe";
            // 
            // avRechercheTVA
            // 
            this.avRechercheTVA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.avRechercheTVA.BackColor = System.Drawing.SystemColors.Control;
            this.avRechercheTVA.FormSize = new System.Drawing.Size(0, 0);
            this.avRechercheTVA.IgnoreRef = "";
            this.avRechercheTVA.Location = new System.Drawing.Point(135, 156);
            this.avRechercheTVA.Margin = new System.Windows.Forms.Padding(4);
            this.avRechercheTVA.MaxLength = 0;
            this.avRechercheTVA.Name = "avRechercheTVA";
            this.avRechercheTVA.Size = new System.Drawing.Size(464, 23);
            this.avRechercheTVA.TabIndex = 10;
            this.avRechercheTVA.TableToUse = AvTextBox.AvRechFile.table.taxe;
            // 
            // vLabelGT
            // 
            this.vLabelGT.AutoSize = true;
            this.vLabelGT.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelGT.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelGT.Location = new System.Drawing.Point(8, 124);
            this.vLabelGT.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabelGT.Name = "vLabelGT";
            this.vLabelGT.Size = new System.Drawing.Size(95, 16);
            this.vLabelGT.TabIndex = 7;
            this.vLabelGT.Text = "&Grille de tailles";
            // 
            // avRechercheGT
            // 
            this.avRechercheGT.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.avRechercheGT.BackColor = System.Drawing.SystemColors.Control;
            this.avRechercheGT.FormSize = new System.Drawing.Size(0, 0);
            this.avRechercheGT.IgnoreRef = "";
            this.avRechercheGT.Location = new System.Drawing.Point(135, 119);
            this.avRechercheGT.Margin = new System.Windows.Forms.Padding(4);
            this.avRechercheGT.MaxLength = 0;
            this.avRechercheGT.Name = "avRechercheGT";
            this.avRechercheGT.Size = new System.Drawing.Size(464, 23);
            this.avRechercheGT.TabIndex = 8;
            this.avRechercheGT.TableToUse = AvTextBox.AvRechFile.table.gtaille;
            // 
            // vLabelCRFS
            // 
            this.vLabelCRFS.AutoSize = true;
            this.vLabelCRFS.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelCRFS.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelCRFS.Location = new System.Drawing.Point(328, 27);
            this.vLabelCRFS.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabelCRFS.Name = "vLabelCRFS";
            this.vLabelCRFS.Size = new System.Drawing.Size(11, 16);
            this.vLabelCRFS.TabIndex = 3;
            this.vLabelCRFS.Text = "-";
            // 
            // vLabelLibelleSF
            // 
            this.vLabelLibelleSF.AutoSize = true;
            this.vLabelLibelleSF.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelLibelleSF.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelLibelleSF.Location = new System.Drawing.Point(8, 59);
            this.vLabelLibelleSF.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabelLibelleSF.Name = "vLabelLibelleSF";
            this.vLabelLibelleSF.Size = new System.Drawing.Size(47, 16);
            this.vLabelLibelleSF.TabIndex = 4;
            this.vLabelLibelleSF.Text = "&Libellé";
            // 
            // vTextBoxClassification
            // 
            this.vTextBoxClassification.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.vTextBoxClassification.Champs = "libelle";
            this.vTextBoxClassification.FileSchema = TableSchema;
            this.vTextBoxClassification.ForceColor = false;
            this.vTextBoxClassification.Location = new System.Drawing.Point(135, 55);
            this.vTextBoxClassification.Margin = new System.Windows.Forms.Padding(4);
            this.vTextBoxClassification.Name = "vTextBoxClassification";
            this.vTextBoxClassification.Size = new System.Drawing.Size(464, 22);
            this.vTextBoxClassification.SupportTransparency = false;
            this.vTextBoxClassification.TabIndex = 5;
            this.vTextBoxClassification.TextInterieur = "";
            this.vTextBoxClassification.TextChanged += new System.EventHandler(this.vTextBoxClassification_TextChanged);
            // 
            // vLabelCodeRFS
            // 
            this.vLabelCodeRFS.AutoSize = true;
            this.vLabelCodeRFS.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelCodeRFS.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelCodeRFS.Location = new System.Drawing.Point(225, 27);
            this.vLabelCodeRFS.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabelCodeRFS.Name = "vLabelCodeRFS";
            this.vLabelCodeRFS.Size = new System.Drawing.Size(91, 16);
            this.vLabelCodeRFS.TabIndex = 2;
            this.vLabelCodeRFS.Text = "Code complet";
            this.vToolTip.SetToolTip(this.vLabelCodeRFS, "Code complet de référence");
            // 
            // vLabelCodeSF
            // 
            this.vLabelCodeSF.AutoSize = true;
            this.vLabelCodeSF.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelCodeSF.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelCodeSF.Location = new System.Drawing.Point(8, 27);
            this.vLabelCodeSF.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabelCodeSF.Name = "vLabelCodeSF";
            this.vLabelCodeSF.Size = new System.Drawing.Size(40, 16);
            this.vLabelCodeSF.TabIndex = 0;
            this.vLabelCodeSF.Text = "C&ode";
            // 
            // vTextBoxCodeSF
            // 
            this.vTextBoxCodeSF.Affichage = LienSGBDM.UIs.SchemaTextBox.TAffichage.Maj;
            this.vTextBoxCodeSF.Champs = "code";
            this.vTextBoxCodeSF.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.vTextBoxCodeSF.FileSchema = TableSchema;
            this.vTextBoxCodeSF.ForceColor = false;
            this.vTextBoxCodeSF.Location = new System.Drawing.Point(135, 23);
            this.vTextBoxCodeSF.Margin = new System.Windows.Forms.Padding(4);
            this.vTextBoxCodeSF.Name = "vTextBoxCodeSF";
            this.vTextBoxCodeSF.Size = new System.Drawing.Size(81, 22);
            this.vTextBoxCodeSF.SupportTransparency = false;
            this.vTextBoxCodeSF.TabIndex = 1;
            this.vTextBoxCodeSF.TextInterieur = "";
            this.vTextBoxCodeSF.TextChanged += new System.EventHandler(this.vTextBoxCodeSF_TextChanged);
            // 
            // schemaTextBoxOptions
            // 
            this.schemaTextBoxOptions.AcceptsReturn = true;
            this.schemaTextBoxOptions.Affichage = LienSGBDM.UIs.SchemaTextBox.TAffichage.Normal;
            this.schemaTextBoxOptions.Champs = "options";
            this.schemaTextBoxOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.schemaTextBoxOptions.FileSchema = TableSchema;
            this.schemaTextBoxOptions.ForceColor = false;
            this.schemaTextBoxOptions.Location = new System.Drawing.Point(0, 0);
            this.schemaTextBoxOptions.Margin = new System.Windows.Forms.Padding(4);
            this.schemaTextBoxOptions.Multiline = true;
            this.schemaTextBoxOptions.Name = "schemaTextBoxOptions";
            this.schemaTextBoxOptions.Size = new System.Drawing.Size(604, 429);
            this.schemaTextBoxOptions.SupportTransparency = false;
            this.schemaTextBoxOptions.TabIndex = 17;
            this.schemaTextBoxOptions.TextInterieur = "";
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid1.Margin = new System.Windows.Forms.Padding(4);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(604, 429);
            this.propertyGrid1.TabIndex = 17;
            this.propertyGrid1.Visible = false;
            // 
            // vContainer
            // 
            this.vContainer.Controls.Add(this.tabPage1);
            this.vContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vContainer.Location = new System.Drawing.Point(0, 0);
            this.vContainer.Margin = new System.Windows.Forms.Padding(4);
            this.vContainer.Name = "vContainer";
            this.vContainer.SelectedIndex = 0;
            this.vContainer.Size = new System.Drawing.Size(637, 878);
            this.vContainer.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.vTabControl1);
            this.tabPage1.Controls.Add(this.vGroupMain);
            this.tabPage1.Controls.Add(this.vGroupBoxSF);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage1.Size = new System.Drawing.Size(629, 849);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Informations générales";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // vTabControl1
            // 
            this.vTabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vTabControl1.Controls.Add(this.vTabPage1);
            this.vTabControl1.Controls.Add(this.vTabPage2);
            this.vTabControl1.Location = new System.Drawing.Point(7, 386);
            this.vTabControl1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.vTabControl1.Name = "vTabControl1";
            this.vTabControl1.SelectedIndex = 0;
            this.vTabControl1.Size = new System.Drawing.Size(612, 458);
            this.vTabControl1.TabIndex = 5;
            // 
            // vTabPage1
            // 
            this.vTabPage1.Controls.Add(this.vGroupBoxSI);
            this.vTabPage1.Controls.Add(this.avRechFileSite);
            this.vTabPage1.Location = new System.Drawing.Point(4, 25);
            this.vTabPage1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.vTabPage1.Name = "vTabPage1";
            this.vTabPage1.Size = new System.Drawing.Size(604, 429);
            this.vTabPage1.TabIndex = 0;
            this.vTabPage1.Text = "Vous souhaitez modifier les informations du site internet suivant :";
            // 
            // vGroupBoxSI
            // 
            this.vGroupBoxSI.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vGroupBoxSI.BackColor = System.Drawing.SystemColors.Control;
            this.vGroupBoxSI.Controls.Add(this.vSplitContainer1);
            this.vGroupBoxSI.Location = new System.Drawing.Point(4, 34);
            this.vGroupBoxSI.Margin = new System.Windows.Forms.Padding(4);
            this.vGroupBoxSI.Name = "vGroupBoxSI";
            this.vGroupBoxSI.Padding = new System.Windows.Forms.Padding(4);
            this.vGroupBoxSI.Size = new System.Drawing.Size(596, 393);
            this.vGroupBoxSI.TabIndex = 4;
            this.vGroupBoxSI.TabStop = false;
            this.vGroupBoxSI.Text = "Informations catalogue";
            // 
            // vSplitContainer1
            // 
            this.vSplitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vSplitContainer1.Location = new System.Drawing.Point(8, 23);
            this.vSplitContainer1.Margin = new System.Windows.Forms.Padding(4);
            this.vSplitContainer1.Name = "vSplitContainer1";
            // 
            // vSplitContainer1.Panel1
            // 
            this.vSplitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.vSplitContainer1.Panel1.Controls.Add(this.diaporama);
            // 
            // vSplitContainer1.Panel2
            // 
            this.vSplitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.vSplitContainer1.Panel2.Controls.Add(this.vNumOrdre);
            this.vSplitContainer1.Panel2.Controls.Add(this.vExplainations3);
            this.vSplitContainer1.Panel2.Controls.Add(this.vTextBox1);
            this.vSplitContainer1.Panel2.Controls.Add(this.vLabel2);
            this.vSplitContainer1.Panel2.Controls.Add(this.vLabel3);
            this.vSplitContainer1.Panel2.Controls.Add(this.vTextBoxDescription);
            this.vSplitContainer1.Panel2.Controls.Add(this.vLabel4);
            this.vSplitContainer1.Panel2.Controls.Add(this.schemaTextBoxLibelle);
            this.vSplitContainer1.Panel2.Controls.Add(this.vExplainations2);
            this.vSplitContainer1.Size = new System.Drawing.Size(580, 362);
            this.vSplitContainer1.SplitterDistance = 192;
            this.vSplitContainer1.SplitterWidth = 5;
            this.vSplitContainer1.TabIndex = 0;
            this.vSplitContainer1.TabStop = false;
            // 
            // diaporama
            // 
            this.diaporama.AllowDrop = true;
            this.diaporama.BackColor = System.Drawing.SystemColors.Window;
            this.diaporama.Dock = System.Windows.Forms.DockStyle.Fill;
            this.diaporama.Location = new System.Drawing.Point(0, 0);
            this.diaporama.Margin = new System.Windows.Forms.Padding(4);
            this.diaporama.Modifiable = SqlPhotosCollection.DiaporamaModifiableState.YES;
            this.diaporama.Name = "diaporama";
            this.diaporama.PhotosSizeMax = 0;
            this.diaporama.RepPriorities = RepCommon.Constantes.RepPriorities.Serveur;
            this.diaporama.Size = new System.Drawing.Size(192, 362);
            this.diaporama.SlideTime = 2000;
            this.diaporama.TabIndex = 0;
            this.diaporama.TitleDiaporamaByDefault = "Diaporama";
            this.diaporama.DiaporamaBinded += new SqlPhotosCollection.StdDiaporamaEvent(this.diaporama_DiaporamaBinded);
            // 
            // vNumOrdre
            // 
            this.vNumOrdre.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vNumOrdre.BackColor = System.Drawing.SystemColors.Window;
            this.vNumOrdre.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vNumOrdre.Location = new System.Drawing.Point(313, 58);
            this.vNumOrdre.Margin = new System.Windows.Forms.Padding(4);
            this.vNumOrdre.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.vNumOrdre.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.vNumOrdre.Name = "vNumOrdre";
            this.vNumOrdre.Size = new System.Drawing.Size(61, 26);
            this.vNumOrdre.TabIndex = 4;
            this.vNumOrdre.DataChanged += new System.EventHandler(this.vNumOrdre_ValueChanged);
            // 
            // vExplainations3
            // 
            this.vExplainations3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vExplainations3.AutoSize = true;
            this.vExplainations3.BackColor = System.Drawing.SystemColors.Control;
            this.vExplainations3.ColorFix = true;
            this.vExplainations3.ForeColor = System.Drawing.SystemColors.Highlight;
            this.vExplainations3.Image = null;
            this.vExplainations3.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.vExplainations3.Location = new System.Drawing.Point(307, 30);
            this.vExplainations3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vExplainations3.Name = "vExplainations3";
            this.vExplainations3.Size = new System.Drawing.Size(41, 16);
            this.vExplainations3.TabIndex = 3;
            this.vExplainations3.Text = "Ordre";
            this.vExplainations3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vTextBox1
            // 
            this.vTextBox1.AcceptsReturn = true;
            this.vTextBox1.AcceptsTab = true;
            this.vTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vTextBox1.ForceColor = false;
            this.vTextBox1.Location = new System.Drawing.Point(1, 110);
            this.vTextBox1.Margin = new System.Windows.Forms.Padding(4);
            this.vTextBox1.Name = "vTextBox1";
            this.vTextBox1.Size = new System.Drawing.Size(373, 22);
            this.vTextBox1.SupportTransparency = false;
            this.vTextBox1.TabIndex = 6;
            this.vTextBox1.TextInterieur = "";
            this.vTextBox1.DataChanged += new System.EventHandler(this.vTextBox1_TextChanged);
            // 
            // vLabel2
            // 
            this.vLabel2.AutoSize = true;
            this.vLabel2.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel2.Location = new System.Drawing.Point(-1, 90);
            this.vLabel2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabel2.Name = "vLabel2";
            this.vLabel2.Size = new System.Drawing.Size(168, 16);
            this.vLabel2.TabIndex = 5;
            this.vLabel2.Text = "&Résumé (indexation/SEO) :";
            // 
            // vLabel3
            // 
            this.vLabel3.AutoSize = true;
            this.vLabel3.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel3.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel3.Location = new System.Drawing.Point(-1, 1);
            this.vLabel3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabel3.Name = "vLabel3";
            this.vLabel3.Size = new System.Drawing.Size(53, 16);
            this.vLabel3.TabIndex = 0;
            this.vLabel3.Text = "&Libellé :";
            // 
            // vTextBoxDescription
            // 
            this.vTextBoxDescription.AcceptsReturn = true;
            this.vTextBoxDescription.AcceptsTab = true;
            this.vTextBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vTextBoxDescription.ForceColor = false;
            this.vTextBoxDescription.Location = new System.Drawing.Point(3, 158);
            this.vTextBoxDescription.Margin = new System.Windows.Forms.Padding(4);
            this.vTextBoxDescription.Multiline = true;
            this.vTextBoxDescription.Name = "vTextBoxDescription";
            this.vTextBoxDescription.Size = new System.Drawing.Size(373, 202);
            this.vTextBoxDescription.SupportTransparency = false;
            this.vTextBoxDescription.TabIndex = 8;
            this.vTextBoxDescription.TextInterieur = "";
            this.vTextBoxDescription.DataChanged += new System.EventHandler(this.vTextBoxDescription_TextChanged);
            // 
            // vLabel4
            // 
            this.vLabel4.AutoSize = true;
            this.vLabel4.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel4.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel4.Location = new System.Drawing.Point(-1, 138);
            this.vLabel4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabel4.Name = "vLabel4";
            this.vLabel4.Size = new System.Drawing.Size(84, 16);
            this.vLabel4.TabIndex = 7;
            this.vLabel4.Text = "&Description : ";
            // 
            // schemaTextBoxLibelle
            // 
            this.schemaTextBoxLibelle.Affichage = LienSGBDM.UIs.SchemaTextBox.TAffichage.Normal;
            this.schemaTextBoxLibelle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.schemaTextBoxLibelle.Champs = "libelle";
            this.schemaTextBoxLibelle.ForceColor = false;
            this.schemaTextBoxLibelle.Location = new System.Drawing.Point(3, 62);
            this.schemaTextBoxLibelle.Margin = new System.Windows.Forms.Padding(4);
            this.schemaTextBoxLibelle.Name = "schemaTextBoxLibelle";
            this.schemaTextBoxLibelle.Size = new System.Drawing.Size(301, 22);
            this.schemaTextBoxLibelle.SupportTransparency = false;
            this.schemaTextBoxLibelle.TabIndex = 2;
            this.schemaTextBoxLibelle.TextInterieur = "";
            this.schemaTextBoxLibelle.DataChanged += new System.EventHandler(this.schemaTextBoxLibelle_TextChanged);
            // 
            // vExplainations2
            // 
            this.vExplainations2.BackColor = System.Drawing.SystemColors.Control;
            this.vExplainations2.ColorFix = true;
            this.vExplainations2.ForeColor = System.Drawing.SystemColors.Highlight;
            this.vExplainations2.Image = null;
            this.vExplainations2.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.vExplainations2.Location = new System.Drawing.Point(4, 17);
            this.vExplainations2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vExplainations2.Name = "vExplainations2";
            this.vExplainations2.Size = new System.Drawing.Size(276, 41);
            this.vExplainations2.TabIndex = 1;
            this.vExplainations2.Text = "Ne pas renseigner pour réutiliser celui de la famille";
            this.vExplainations2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // avRechFileSite
            // 
            this.avRechFileSite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.avRechFileSite.BackColor = System.Drawing.SystemColors.Control;
            this.avRechFileSite.FormSize = new System.Drawing.Size(0, 0);
            this.avRechFileSite.IgnoreRef = "";
            this.avRechFileSite.Location = new System.Drawing.Point(4, 4);
            this.avRechFileSite.Margin = new System.Windows.Forms.Padding(4);
            this.avRechFileSite.MaxLength = 0;
            this.avRechFileSite.Name = "avRechFileSite";
            this.avRechFileSite.Size = new System.Drawing.Size(596, 23);
            this.avRechFileSite.TabIndex = 3;
            this.avRechFileSite.TableToUse = AvTextBox.AvRechFile.table.website;
            this.avRechFileSite.ApresSelectionParBouton += new Templates.ManagingParent.SelectEventHandler(this.avRechFileSite_ApresSelectionParBouton);
            this.avRechFileSite.AvValidated += new System.EventHandler(this.avRechFileSite_AvValidated);
            // 
            // vTabPage2
            // 
            this.vTabPage2.Controls.Add(this.propertyGrid1);
            this.vTabPage2.Controls.Add(this.schemaTextBoxOptions);
            this.vTabPage2.Location = new System.Drawing.Point(4, 25);
            this.vTabPage2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.vTabPage2.Name = "vTabPage2";
            this.vTabPage2.Size = new System.Drawing.Size(604, 429);
            this.vTabPage2.TabIndex = 1;
            this.vTabPage2.Text = "Options d\'affichage";
            // 
            // ParamRFSRFSModif
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.vContainer);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.MinimumSize = new System.Drawing.Size(405, 830);
            this.Name = "ParamRFSRFSModif";
            this.ParentResizable = true;
            this.Size = new System.Drawing.Size(637, 878);
            this.Load += new System.EventHandler(this.ParamRFSRFSModif_Load);
            this.vGroupMain.ResumeLayout(false);
            this.vGroupMain.PerformLayout();
            this.vGroupBoxSF.ResumeLayout(false);
            this.vGroupBoxSF.PerformLayout();
            this.vContainer.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.vTabControl1.ResumeLayout(false);
            this.vTabPage1.ResumeLayout(false);
            this.vGroupBoxSI.ResumeLayout(false);
            this.vSplitContainer1.Panel1.ResumeLayout(false);
            this.vSplitContainer1.Panel2.ResumeLayout(false);
            this.vSplitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vSplitContainer1)).EndInit();
            this.vSplitContainer1.ResumeLayout(false);
            this.vTabPage2.ResumeLayout(false);
            this.vTabPage2.PerformLayout();
            this.ResumeLayout(false);

        }

        private void vTextBoxCodeSF_TextChanged(object sender, EventArgs e)
        {
            _MetierClassification.SetClassificationCode(vTextBoxCodeSF.Text);
            vLabelCRFS.Text = _MetierClassification.GetClassificationCodeRef().ToUpper();
        }

        #region Implementation de RecordMetier
        /// <summary>
        /// Nom de la table
        /// </summary>
        /// <returns></returns>
        protected override string GetSQLTableName()
        {
            // Every SchemaTextBox bound through TableSchema reads its Champs name against this
            // table.
            return "classification";
        }

        /// <summary>
        /// Création de l'enregistrement
        /// </summary>
        protected override void OnOpeningCreation()
        {
            // Assigned in the first delegate and read in the second, so the field is only replaced
            // once the creation call has returned.
            MetierClassification Local_MetierClassification = null;
            SGBDM.Action(FindForm(),
            context =>
            {
                Local_MetierClassification = MetierClassification.CreateClassification(context,
                                                                                  No_ClassificationLien);
            },
            progressParent =>
            {
                _MetierClassification = Local_MetierClassification;
                // Runs only after _MetierClassification is set, because the steps that follow read
                // it.
                BaseOnOpeningCreation();
                // Shows the parent link the new object got from No_ClassificationLien.
                avRechFilePlus1.NextGenChoix = _MetierClassification.GetClassificationNoClassificationLien();
                SiteDefault();
                // Brings vTerminal, the enabled state of the four lookups, the captions and the
                // full code into line with the new object.
                RefreshDonnee();
                // Prefills the lookups with the static choices kept from the last valid creation;
                // all four are null until one succeeds.
                this.avRechercheEtiq.NextGenChoix = _No_Etiquette;
                this.avRechercheGT.NextGenChoix = _No_Grille_Taille;
                this.avRechercheSaison.NextGenChoix = _No_Saison;
                this.avRechercheTVA.NextGenChoix = _No_Taxe;
                // New classifications start as usable; the check raises vCheckUse_CheckedChanged,
                // which sets Use on the object.
                this.vCheckUse.Checked = true;
            });
        }

        /// <summary>
        /// Calls base.OnOpeningCreation from inside the completion delegate above.
        /// </summary>
        private void BaseOnOpeningCreation()
        {
            base.OnOpeningCreation();
        }

        /// <summary>
        /// Affichage des données chargées
        /// </summary>
        /// <param name="LoadedData"></param>
        protected override void DataLoaded(object LoadedData)
        {
            // ModificationMetier has already loaded _MetierClassification, so every value shown
            // here comes from the stored row.
            avRechercheGT.NextGenChoix = _MetierClassification.GetClassificationNoGrilleTaille();
            avRechercheTVA.NextGenChoix = _MetierClassification.GetClassificationNoGroupeTaxe();
            avRechercheEtiq.NextGenChoix = _MetierClassification.GetClassificationNoEtiquette();
            vLabelCRFS.Text = _MetierClassification.GetClassificationCodeRef().ToUpper();
            // Assigning Text raises the TextChanged handler, which writes the code back into the
            // object and refreshes vLabelCRFS again.
            vTextBoxCodeSF.Text = _MetierClassification.GetClassificationCode().ToUpper();
            vTextBoxClassification.Text = _MetierClassification.GetClassificationLibelle();
            avRechercheSaison.NextGenChoix = _MetierClassification.GetClassificationNoSaison();
            avRechFilePlus1.NextGenChoix = _MetierClassification.GetClassificationNoClassificationLien();
            vCheckUse.Checked = _MetierClassification.Use;
            schemaTextBoxCodeDouane.Text = _MetierClassification.GetClassificationHSCode();

            // The terminal flag cannot be edited on an existing classification; only the parent
            // handlers re-enable it, and only when IsCreation is true.
            vTerminal.Enabled = false;

            // la classification de famille est situé dans n'importe quel verticale
            if (_MetierClassification.GetClassificationNoClassificationLien().HasValue) vCheckFamille.Checked = true;

            // When the user's default website setting is not empty, the catalogue tab opens on
            // that site's entry.
            if (Parametre.CurrentUser.Params.LocalComportement.NoWebsiteDefaut != "")
            {
                avRechFileSite.Choix = Parametre.CurrentUser.Params.LocalComportement.NoWebsiteDefaut;
                _SiClassification = _MetierClassification.AddSiClassification(avRechFileSite.NextGenChoix);
            }

            schemaTextBoxOptions.Text = _MetierClassification.Options;
            SiteDefault();
            RefreshUI();
            // Runs last so the terminal flag, the captions and the full code reflect every value
            // set above.
            RefreshDonnee();
        }

        /// <summary>
        /// Création du métier associé
        /// </summary>
        /// <param name="LoadingTraitment"></param>
        /// <returns></returns>
        protected override CMetier ModificationMetier(SQLDirectReader LoadingTraitment)
        {
            // _Reference is converted to a number; Convert.ToInt64 throws on text that is not a
            // valid integer.
            _MetierClassification = MetierClassification.LoadClassification(new ContexteFrontEnd(LoadingTraitment),
                                                                            Convert.ToInt64(_Reference));
            return _MetierClassification;
        }

        /// <summary>
        /// Création du métier associé
        /// </summary>
        /// <returns>Métier associé</returns>
        protected override CMetier CreationMetier()
        {
            // Ne devrait jamais passer ici
            if (_MetierClassification == null) _MetierClassification = MetierClassification.PourDelete();
            // Normally returns the object built in OnOpeningCreation; PourDelete only supplies one
            // when none exists.
            return _MetierClassification;
        }

        /// <summary>
        /// Préparation des données pour sauvegarde
        /// </summary>
        protected override void PrepareData()
        {
            // Base preparation runs first, then the lookup choices, the HS code and the options
            // text are copied into the object; the other fields were already written by the change
            // handlers.
            base.PrepareData();

            // The HS code is also written on every keystroke, so setting it again keeps the saved
            // value in step with the box.
            _MetierClassification.SetClassificationHSCode(schemaTextBoxCodeDouane.Text);
            _MetierClassification.SetClassificationNoGroupeTaxe(avRechercheTVA.NextGenChoix);
            _MetierClassification.SetClassificationNoSaison(avRechercheSaison.NextGenChoix);
            _MetierClassification.SetClassificationNoEtiquette(avRechercheEtiq.NextGenChoix);
            _MetierClassification.SetClassificationNoGrilleTaille(avRechercheGT.NextGenChoix);
            _MetierClassification.Options = schemaTextBoxOptions.Text;
        }

        /// <summary>
        /// Vérification des données
        /// </summary>
        /// <returns>True si les données sont valides</returns>
        protected override bool CheckData()
        {
            // The object validates itself and reports each failure through the callback with a
            // numeric code, which the switch turns into a marker on the matching control.
            bool Local_Ok = _MetierClassification.CheckData(
                new ContexteFrontEnd(new ProgressTraitment(null, null, null)),
                (o, e) =>
                {
                    // Codes 1 to 13 select a control; 11 and any code not listed fall to default,
                    // which marks the label box the same way as code 1.
                    switch (e.Erreur)
                    {
                        case 1:
                            new AvForm.VCtrlHotSpot(vTextBoxClassification, 150994945);
                            break;
                        case 2:
                            new AvForm.VCtrlHotSpot(vTextBoxCodeSF, 150994945);
                            break;
                        case 3:
                            // Codes 3 to 6 ask the matching lookup to check that its choice
                            // exists, rather than showing a hotspot.
                            this.avRechercheGT.CheckMustExist(true);
                            break;
                        case 4:
                            this.avRechercheEtiq.CheckMustExist(true);
                            break;
                        case 5:
                            this.avRechercheSaison.CheckMustExist(true);
                            break;
                        case 6:
                            this.avRechercheTVA.CheckMustExist(true);
                            break;
                        case 7:
                            new AvForm.VCtrlHotSpot(vTextBoxCodeSF, 150995099);
                            break;
                        case 8:
                            new AvForm.VCtrlHotSpot(avRechFilePlus1, 150995100);
                            break;
                        case 9:
                            new AvForm.VCtrlHotSpot(avRechFilePlus1, 150995101);
                            break;
                        case 10:
                            new AvForm.VCtrlHotSpot(avRechFilePlus1, 150995102);
                            break;
                        case 12:
                            new AvForm.VCtrlHotSpot(avRechFilePlus1, 150995103);
                            break;
                        case 13:
                            new AvForm.VCtrlHotSpot(avRechFilePlus1, 150995105);
                            break;
                        default:
                            new AvForm.VCtrlHotSpot(vTextBoxClassification, 150994945);
                            break;
                    }
                });

            // réutilisation des mêmes valeurs par défaut
            if (IsInCreation && Local_Ok)
            {
                // Stored only after a successful check during creation, so a failed attempt does
                // not change the defaults of the next creation.
                _No_Etiquette = this.avRechercheEtiq.NextGenChoix;
                _No_Grille_Taille = this.avRechercheGT.NextGenChoix;
                _No_Saison = this.avRechercheSaison.NextGenChoix;
                _No_Taxe = this.avRechercheTVA.NextGenChoix;
            }

            return Local_Ok;
        }

        /// <summary>
        /// Titre de la fenêtre création
        /// </summary>
        /// <returns>Titre</returns>
        protected override string GetTitleOnCreate()
        {
            // The title is passed through the translation pack, so this French text serves as its
            // lookup key.
            return LoadResources.LoadPack.Translate("Création d'une nouvelle classification");
        }

        /// <summary>
        /// Titre de la fenêtre modification
        /// </summary>
        /// <returns>Titre</returns>
        protected override string GetTitleOnUpdate()
        {
            return LoadResources.LoadPack.Translate("Mise à jour d'une classification");
        }

        #endregion

        private void vTextBoxClassification_TextChanged(object sender, EventArgs e)
        {
            // Each keystroke is written through to the object, so PrepareData does not copy the
            // label.
            _MetierClassification.SetClassificationLibelle(vTextBoxClassification.Text);
        }

        private void schemaTextBoxCodeDouane_TextChanged(object sender, EventArgs e)
        {
            _MetierClassification.SetClassificationHSCode(schemaTextBoxCodeDouane.Text);
        }

        private void vTerminal_CheckedChanged(object sender, EventArgs e)
        {
            // The object stores the new flag first, then RefreshDonnee enables or disables the
            // four lookups to match it.
            _MetierClassification.SetClassificationTerminal(vTerminal.Checked);
            RefreshDonnee();
        }

        private void RefreshDonnee()
        {
            // One flag drives both the check box and the four lookups: label, size grid, season
            // and tax can be edited only when the classification is terminal.
            vTerminal.Checked = avRechercheEtiq.Enabled = avRechercheGT.Enabled = avRechercheSaison.Enabled = avRechercheTVA.Enabled = _MetierClassification.GetClassificationTerminal();

            // The captions of both group boxes show names taken from the object, replacing the
            // designer texts "Parent" and "Classification".
            vGroupMain.Text = _MetierClassification.GetNomClassificationParent();
            vGroupBoxSF.Text = _MetierClassification.GetNomClassification();
            vLabelCRFS.Text = _MetierClassification.GetClassificationCodeRef().ToUpper();
        }

        private void avRechFilePlus1_AvNonValidated(object sender, EventArgs e)
        {
            // When the parent lookup is not validated, the object's parent link is cleared and the
            // display refreshed.
            SGBDM.Action(FindForm(),
            context =>
            {
                _MetierClassification.SetClassificationNoClassificationLien(context, null);
            },
            progressParent =>
            {
                RefreshDonnee();
            });
        }

        private void avRechFilePlus1_DataValidated(object sender, EventArgs e)
        {
            // The choice is read before the call so that the delegate applies the value present
            // when validation fired.
            long? Local_NoClassificationLien = avRechFilePlus1.NextGenChoix;
            SGBDM.Action(FindForm(),
            context =>
            {
                _MetierClassification.SetClassificationNoClassificationLien(context, Local_NoClassificationLien);
            },
            progressParent =>
            {
                vTerminal.Checked = _MetierClassification.GetClassificationTerminal();
                // The terminal box stays editable only in creation and only when IsTerminalAssolue
                // is false for the new parent.
                vTerminal.Enabled = !_MetierClassification.IsTerminalAssolue() && _MetierClassification.IsCreation();
                RefreshDonnee();
                // In SendKeys syntax "%" is Alt, so this sends Alt+O; the "C&ode" label has that
                // mnemonic, which moves focus to the code box that follows it in tab order.
                SendKeys.Send("%o");
            });
        }

        public override void SetBrowseContext(object Data)
        {
            // The unboxing cast accepts null or a boxed long and throws InvalidCastException for
            // any other boxed type, such as an int.
            No_ClassificationLien = (long?)Data;
        }

        /// <summary>
        /// Affichage des informations selon le type de donnée
        /// </summary>
        private void RefreshUI()
        {
            // With no website entry, the catalogue fields are emptied, the order is set to 0, the
            // slideshow gets number 0 and the group is disabled.
            if (_SiClassification == null)
            {
                diaporama.NoDiaporama = 0;
                schemaTextBoxLibelle.Text = "";
                vTextBoxDescription.Text = "";
                vGroupBoxSI.Enabled = false;
                vTextBox1.Text = "";
                vNumOrdre.ValueInt = 0;
            }
            else
            {
                vGroupBoxSI.Enabled = true;
                diaporama.NoDiaporama = _SiClassification.No_SequencePhoto;
                schemaTextBoxLibelle.Text = _SiClassification.Libelle;
                // Descriptions is shown one element per line of the multiline box.
                vTextBoxDescription.Lines = _SiClassification.Descriptions;
                vTextBox1.Text = _SiClassification.Summary;
                vNumOrdre.ValueInt = _SiClassification.Ordre;
            }
        }

        private void avRechFileSite_AvValidated(object sender, EventArgs e)
        {
            // The null check covers a validation raised before ModificationMetier or
            // OnOpeningCreation has assigned the object.
            if (_MetierClassification != null) _SiClassification = _MetierClassification.AddSiClassification(avRechFileSite.NextGenChoix);
            RefreshUI();
        }

        private void avRechFileSite_ApresSelectionParBouton(object source, BrowseEventDataArgs e)
        {
            // Picking a site by button switches the catalogue tab to that site's entry, as typed
            // validation does.
            _SiClassification = _MetierClassification.AddSiClassification(avRechFileSite.NextGenChoix);
            RefreshUI();
        }

        private void schemaTextBoxLibelle_TextChanged(object sender, EventArgs e)
        {
            // These catalogue handlers drop edits while no site entry is selected, because
            // RefreshUI has disabled the group then.
            if (_SiClassification != null) _SiClassification.Libelle = schemaTextBoxLibelle.Text;
        }

        private void vTextBoxDescription_TextChanged(object sender, EventArgs e)
        {
            if (_SiClassification != null) _SiClassification.Description = vTextBoxDescription.Text;
        }

        private void diaporama_DiaporamaBinded(SqlPhotosCollection.Diaporama Source)
        {
            // Stores the slideshow number once the control reports that a slideshow is bound, so
            // the site entry points to it.
            if (_SiClassification != null) _SiClassification.No_SequencePhoto = diaporama.NoDiaporama;
        }

        private void vTextBox1_TextChanged(object sender, EventArgs e)
        {
            if (_SiClassification != null) _SiClassification.Summary = vTextBox1.Text;
        }

        private void vNumOrdre_ValueChanged(object sender, EventArgs e)
        {
            // ValueInt stays within the designer range of -100000 to 100000.
            if (_SiClassification != null) _SiClassification.Ordre = vNumOrdre.ValueInt;
        }

        private void SiteDefault()
        {
            // Same default-site rule as in DataLoaded; it is used by both opening paths and always
            // ends with RefreshUI, site or not.
            if (Parametre.CurrentUser.Params.LocalComportement.NoWebsiteDefaut != "")
            {
                this.avRechFileSite.Choix = Parametre.CurrentUser.Params.LocalComportement.NoWebsiteDefaut;
                if (_MetierClassification != null) _SiClassification = _MetierClassification.AddSiClassification(avRechFileSite.NextGenChoix);
            }
            RefreshUI();
        }

        private void ParamRFSRFSModif_Load(object sender, EventArgs e)
        {
            // Sends Alt+O on load, focusing the code box through the label mnemonic.
            SendKeys.Send("%o");
        }

        private void vCheckFamille_CheckedChanged(object sender, EventArgs e)
        {
            // The parent lookup can be used only while the check box is ticked.
            avRechFilePlus1.Enabled = vCheckFamille.Checked;

            // Famille mais sans choix
            if (vCheckFamille.Checked)
            {
                // When ticked, the lookup's current choice is applied at once, and it may still be
                // null if nothing has been picked yet.
                var Local_NoClassificationLien = avRechFilePlus1.NextGenChoix;
                SGBDM.Action(FindForm(),
                context =>
                {
                    _MetierClassification.SetClassificationNoClassificationLien(context, Local_NoClassificationLien);
                },
                progressParent =>
                {
                    vTerminal.Checked = _MetierClassification.GetClassificationTerminal();
                    vTerminal.Enabled = !_MetierClassification.IsTerminalAssolue() && _MetierClassification.IsCreation();
                    RefreshDonnee();
                    // Focus goes to the parent lookup so the user can pick a parent right away.
                    avRechFilePlus1.Focus();
                });
            }
            // pas de famille
            else
            {
                SGBDM.Action(FindForm(),
                context =>
                {
                    // Unticking removes the parent link from the object.
                    _MetierClassification.SetClassificationNoClassificationLien(context, null);
                },
                progressParent =>
                {
                    vTerminal.Checked = _MetierClassification.GetClassificationTerminal();
                    vTerminal.Enabled = !_MetierClassification.IsTerminalAssolue() && _MetierClassification.IsCreation();
                    RefreshDonnee();
                    SendKeys.Send("%o");
                });
            }
        }

        private void vCheckUse_CheckedChanged(object sender, EventArgs e)
        {
            // Writes the "usable for product creation" flag straight into the object, so
            // PrepareData does not copy it.
            _MetierClassification.Use = vCheckUse.Checked;
        }
    }
}
