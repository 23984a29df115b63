/*
 * Shows the export options dialog for Visio diagrams. frmExtract_Load copies settings from the
 * context objects this form creates into the controls. After that, each control's change handler
 * writes its new value straight back to those contexts, so most settings take effect before the
 * dialog closes. OK then saves the graphical options and any newly chosen mapping file, and
 * disposes the form. Cancel only disposes the form. Callers must set PageCount, SelectionCount and
 * InExport before the form loads, because Load reads them to build the page-range choices. Most
 * handlers catch VelteviaException and trace it, and wrap any other exception in a
 * VelteviaException to process it.
 */
#undef DEBUGON
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Vis = Microsoft.Office.Interop.Visio;
using System.IO;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using TelveBex.Utility;
using TelveBex.Utility.Language;


namespace TelveBex.VisioUI
{
    /// <summary>
    /// Summary description for frmExtract.
    /// </summary>
    public class frmExtract : System.Windows.Forms.Form
    {
        #region Fields
        /// <summary>
        /// Holds the vendor-specific export options. These include the CK_ option entries, each
        /// with Display, Enabled and a value; the page range; the mapping and transformation files;
        /// and the expansion factor. Load reads from it and nearly every handler writes to it.
        /// </summary>
        private Engine.Context.VendorContext VendorContext = new Engine.Context.VendorContext();
        /// <summary>
        /// Supplies the units, the multipage direction and the current vendor. Only SwitchLayout,
        /// LoadGraphicalOptions and SaveGraphical use it.
        /// </summary>
        private Engine.Context.ExportContext VelteviaContext = new Engine.Context.ExportContext();
        /// <summary>
        /// Used only by btnReset_Click, to get the default expansion factor.
        /// </summary>
        private Engine.Context.GUIContext GuiContext = new Engine.Context.GUIContext();
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.NumericUpDown numFrom;
        private System.Windows.Forms.NumericUpDown numTo;
        private System.Windows.Forms.CheckBox chkPackage;
        private System.Windows.Forms.CheckBox chkProcess;
        private System.Windows.Forms.CheckBox chkAddStartStop;
        private System.Windows.Forms.CheckBox chkConvertUnknown;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox grpbxExportRange;
        private System.Windows.Forms.GroupBox grpbxExportVisioObjects;
        private System.Windows.Forms.GroupBox grpbxProcessing;
        private System.Windows.Forms.CheckBox chkUseMapDefaults;
        private System.Windows.Forms.CheckBox chkReplaceProcess;
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.RadioButton rdbtnCurPage;
        private System.Windows.Forms.RadioButton rdbtnPages;
        private System.Windows.Forms.RadioButton rdbtnSelection;
        private System.Windows.Forms.RadioButton rdbtnAll;
        private System.Windows.Forms.GroupBox grpAnnotate;
        private System.Windows.Forms.RadioButton rdbtnConnOnly;
        private System.Windows.Forms.Button btnChange;
        private System.Windows.Forms.TextBox txtExportFile;
        private System.Windows.Forms.GroupBox grpExportFile;
        private RadioButton rdbtnExtractAll;
        /// <summary>
        /// Backs PageCount and stays 0 until the caller sets it. Load uses it to size the From/To
        /// spinners and to decide whether All and Pages are available.
        /// </summary>
        private int mPageCount = 0;
        /// <summary>
        /// Backs SelectionCount. During export, a value of 0 or less disables the Selection option,
        /// and a value above 1 preselects it.
        /// </summary>
        private int mSelectionCount;
        /// <summary>
        /// Set only by btnChange_Click after it accepts a mapping file. btnOK_Click then applies
        /// the full path stored in txtExportFile.Tag and reloads the data mapping.
        /// </summary>
        private bool MappingFileChanged;
        private GroupBox grpTransf;
        private CheckBox chkTransformOutput;
        private Button btnChangeXslt;
        private TextBox txtXsltFile;
        private CheckBox chkFixMaps;
        private CheckBox chkDelPartialExp;
        private bool mXPDLPromptPackageInfo = false;
        private bool mXPDLPromptProcessInfo = false;
        private TabControl tabCtrl;
        private TabPage tabProcessing;
        private TabPage tabGraphical;
        private GroupBox gbGraphicalScaling;
        private Button btnReset;
        private CustomControls.CustNumericUpDown numExpansion;
        private Label lblExpansion;
        private GroupBox gbUnits;
        private RadioButton rdbtnMetric;
        private RadioButton rdbtnUS;
        private GroupBox gbMultipageLayout;
        private RadioButton rdbtnHorizontal;
        private RadioButton rdbtnVertical;
        private TabPage tabExpOptions;
        private ComboBox cboJoinType;
        private CheckBox chkUTF3ByteMask;
        private CheckBox chkSepProcessesByPages;
        private CheckBox chkSeparateFilesPerProcess;
        private GroupBox grpbxExportCR;
        private CheckBox chkReplaceCR;
        /// <summary>
        /// True while cboJoinType is being bound and given its stored value. Binding raises
        /// SelectedIndexChanged for the first sorted row, and without this flag that row would
        /// overwrite the stored join type.
        /// </summary>
        private bool _Loading = false;
        private bool _InExport = false;

        /// <summary>
        /// True when the dialog is opened during an export. Load then derives the page range from
        /// PageCount and SelectionCount instead of restoring the stored PageFrom, PageTo and
        /// ExportPageRange.
        /// </summary>
        public bool InExport
        {
            get { return _InExport; }
            set { _InExport = value; }
        }
        #endregion

        public frmExtract()
        {
            // The controls must exist before the form is handed to the language loader, so
            // InitializeComponent runs first.
            InitializeComponent();

            //Initialize language dependent strings
            GUILanguage.Instance.LoadLanguageStrings(this);

            // Starts every dialog with no pending mapping-file change, so OK leaves the mapping
            // alone unless Change was used.
            MappingFileChanged = false;


        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not from the finalizer;
            // the container owns toolTip1.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.grpbxExportRange = new System.Windows.Forms.GroupBox();
            this.numTo = new System.Windows.Forms.NumericUpDown();
            this.numFrom = new System.Windows.Forms.NumericUpDown();
            this.lblTo = new System.Windows.Forms.Label();
            this.lblFrom = new System.Windows.Forms.Label();
            this.rdbtnCurPage = new System.Windows.Forms.RadioButton();
            this.rdbtnPages = new System.Windows.Forms.RadioButton();
            this.rdbtnSelection = new System.Windows.Forms.RadioButton();
            this.rdbtnAll = new System.Windows.Forms.RadioButton();
            this.grpAnnotate = new System.Windows.Forms.GroupBox();
            this.chkProcess = new System.Windows.Forms.CheckBox();
            this.chkPackage = new System.Windows.Forms.CheckBox();
            this.grpbxExportVisioObjects = new System.Windows.Forms.GroupBox();
            this.rdbtnConnOnly = new System.Windows.Forms.RadioButton();
            this.rdbtnExtractAll = new System.Windows.Forms.RadioButton();
            this.grpbxProcessing = new System.Windows.Forms.GroupBox();
            this.chkSeparateFilesPerProcess = new System.Windows.Forms.CheckBox();
            this.chkSepProcessesByPages = new System.Windows.Forms.CheckBox();
            this.chkUTF3ByteMask = new System.Windows.Forms.CheckBox();
            this.cboJoinType = new System.Windows.Forms.ComboBox();
            this.chkFixMaps = new System.Windows.Forms.CheckBox();
            this.chkDelPartialExp = new System.Windows.Forms.CheckBox();
            this.chkUseMapDefaults = new System.Windows.Forms.CheckBox();
            this.chkReplaceProcess = new System.Windows.Forms.CheckBox();
            this.chkAddStartStop = new System.Windows.Forms.CheckBox();
            this.chkConvertUnknown = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.grpExportFile = new System.Windows.Forms.GroupBox();
            this.btnChange = new System.Windows.Forms.Button();
            this.txtExportFile = new System.Windows.Forms.TextBox();
            this.grpTransf = new System.Windows.Forms.GroupBox();
            this.chkTransformOutput = new System.Windows.Forms.CheckBox();
            this.btnChangeXslt = new System.Windows.Forms.Button();
            this.txtXsltFile = new System.Windows.Forms.TextBox();
            this.tabCtrl = new System.Windows.Forms.TabControl();
            this.tabExpOptions = new System.Windows.Forms.TabPage();
            this.grpbxExportCR = new System.Windows.Forms.GroupBox();
            this.chkReplaceCR = new System.Windows.Forms.CheckBox();
            this.tabProcessing = new System.Windows.Forms.TabPage();
            this.tabGraphical = new System.Windows.Forms.TabPage();
            this.gbMultipageLayout = new System.Windows.Forms.GroupBox();
            this.rdbtnHorizontal = new System.Windows.Forms.RadioButton();
            this.rdbtnVertical = new System.Windows.Forms.RadioButton();
            this.gbUnits = new System.Windows.Forms.GroupBox();
            this.rdbtnMetric = new System.Windows.Forms.RadioButton();
            this.rdbtnUS = new System.Windows.Forms.RadioButton();
            this.gbGraphicalScaling = new System.Windows.Forms.GroupBox();
            this.btnReset = new System.Windows.Forms.Button();
            this.numExpansion = new TelveBex.CustomControls.CustNumericUpDown();
            this.lblExpansion = new System.Windows.Forms.Label();
            this.grpbxExportRange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFrom)).BeginInit();
            this.grpAnnotate.SuspendLayout();
            this.grpbxExportVisioObjects.SuspendLayout();
            this.grpbxProcessing.SuspendLayout();
            this.grpExportFile.SuspendLayout();
            this.grpTransf.SuspendLayout();
            this.tabCtrl.SuspendLayout();
            this.tabExpOptions.SuspendLayout();
            this.grpbxExportCR.SuspendLayout();
            this.tabProcessing.SuspendLayout();
            this.tabGraphical.SuspendLayout();
            this.gbMultipageLayout.SuspendLayout();
            this.gbUnits.SuspendLayout();
            this.gbGraphicalScaling.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numExpansion)).BeginInit();
            this.SuspendLayout();
            // 
            // btnHelp
            // 
            this.btnHelp.AccessibleDescription = "Help";
            this.btnHelp.AccessibleName = "Help";
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.btnHelp.Location = new System.Drawing.Point(336, 420);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(90, 24);
            this.btnHelp.TabIndex = 21;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleDescription = "Cancel";
            this.btnCancel.AccessibleName = "Cancel";
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(232, 421);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 23);
            this.btnCancel.TabIndex = 23;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.AccessibleDescription = "OK";
            this.btnOK.AccessibleName = "OK";
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(128, 421);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(90, 23);
            this.btnOK.TabIndex = 22;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // grpbxExportRange
            // 
            this.grpbxExportRange.AccessibleDescription = "Extract Range";
            this.grpbxExportRange.AccessibleName = "Extract Range";
            this.grpbxExportRange.Controls.Add(this.numTo);
            this.grpbxExportRange.Controls.Add(this.numFrom);
            this.grpbxExportRange.Controls.Add(this.lblTo);
            this.grpbxExportRange.Controls.Add(this.lblFrom);
            this.grpbxExportRange.Controls.Add(this.rdbtnCurPage);
            this.grpbxExportRange.Controls.Add(this.rdbtnPages);
            this.grpbxExportRange.Controls.Add(this.rdbtnSelection);
            this.grpbxExportRange.Controls.Add(this.rdbtnAll);
            this.grpbxExportRange.Location = new System.Drawing.Point(8, 8);
            this.grpbxExportRange.Name = "grpbxExportRange";
            this.grpbxExportRange.Size = new System.Drawing.Size(400, 128);
            this.grpbxExportRange.TabIndex = 1;
            this.grpbxExportRange.TabStop = false;
            this.grpbxExportRange.Text = "Page Range";
            // 
            // numTo
            // 
            this.numTo.AccessibleDescription = "To";
            this.numTo.AccessibleName = "To";
            this.numTo.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.numTo.Location = new System.Drawing.Point(336, 68);
            this.numTo.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numTo.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numTo.Name = "numTo";
            this.numTo.ReadOnly = true;
            this.numTo.Size = new System.Drawing.Size(48, 20);
            this.numTo.TabIndex = 6;
            this.numTo.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numTo.ValueChanged += new System.EventHandler(this.numTo_ValueChanged);
            // 
            // numFrom
            // 
            this.numFrom.AccessibleDescription = "From";
            this.numFrom.AccessibleName = "From";
            this.numFrom.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.numFrom.Location = new System.Drawing.Point(224, 68);
            this.numFrom.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numFrom.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numFrom.Name = "numFrom";
            this.numFrom.ReadOnly = true;
            this.numFrom.Size = new System.Drawing.Size(48, 20);
            this.numFrom.TabIndex = 5;
            this.numFrom.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numFrom.ValueChanged += new System.EventHandler(this.numFrom_ValueChanged);
            // 
            // lblTo
            // 
            this.lblTo.AccessibleDescription = "To";
            this.lblTo.AccessibleName = "To";
            this.lblTo.Location = new System.Drawing.Point(280, 72);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(48, 16);
            this.lblTo.TabIndex = 6;
            this.lblTo.Text = "&To :";
            // 
            // lblFrom
            // 
            this.lblFrom.AccessibleDescription = "From";
            this.lblFrom.AccessibleName = "From";
            this.lblFrom.Location = new System.Drawing.Point(160, 72);
            this.lblFrom.Name = "lblFrom";
            this.lblFrom.Size = new System.Drawing.Size(64, 16);
            this.lblFrom.TabIndex = 5;
            this.lblFrom.Text = "&From :";
            // 
            // rdbtnCurPage
            // 
            this.rdbtnCurPage.AccessibleDescription = "Current Page";
            this.rdbtnCurPage.AccessibleName = "Current Page";
            this.rdbtnCurPage.Checked = true;
            this.rdbtnCurPage.Location = new System.Drawing.Point(16, 48);
            this.rdbtnCurPage.Name = "rdbtnCurPage";
            this.rdbtnCurPage.Size = new System.Drawing.Size(320, 16);
            this.rdbtnCurPage.TabIndex = 3;
            this.rdbtnCurPage.TabStop = true;
            this.rdbtnCurPage.Text = "Curr&ent page";
            this.rdbtnCurPage.CheckedChanged += new System.EventHandler(this.rdbtnCurPage_CheckedChanged);
            // 
            // rdbtnPages
            // 
            this.rdbtnPages.AccessibleDescription = "Pages";
            this.rdbtnPages.AccessibleName = "Pages";
            this.rdbtnPages.Location = new System.Drawing.Point(16, 72);
            this.rdbtnPages.Name = "rdbtnPages";
            this.rdbtnPages.Size = new System.Drawing.Size(136, 16);
            this.rdbtnPages.TabIndex = 5;
            this.rdbtnPages.Text = "Pa&ge(s)";
            this.rdbtnPages.CheckedChanged += new System.EventHandler(this.rdbtnPages_CheckedChanged);
            // 
            // rdbtnSelection
            // 
            this.rdbtnSelection.AccessibleDescription = "Selection";
            this.rdbtnSelection.AccessibleName = "Selection";
            this.rdbtnSelection.Location = new System.Drawing.Point(16, 96);
            this.rdbtnSelection.Name = "rdbtnSelection";
            this.rdbtnSelection.Size = new System.Drawing.Size(368, 16);
            this.rdbtnSelection.TabIndex = 2;
            this.rdbtnSelection.Text = "&Selection";
            this.rdbtnSelection.CheckedChanged += new System.EventHandler(this.rdbtnSelection_CheckedChanged);
            // 
            // rdbtnAll
            // 
            this.rdbtnAll.AccessibleDescription = "All";
            this.rdbtnAll.AccessibleName = "All";
            this.rdbtnAll.Location = new System.Drawing.Point(16, 24);
            this.rdbtnAll.Name = "rdbtnAll";
            this.rdbtnAll.Size = new System.Drawing.Size(328, 16);
            this.rdbtnAll.TabIndex = 4;
            this.rdbtnAll.Text = "&All";
            this.rdbtnAll.CheckedChanged += new System.EventHandler(this.rdbtnAll_CheckedChanged);
            // 
            // grpAnnotate
            // 
            this.grpAnnotate.Controls.Add(this.chkProcess);
            this.grpAnnotate.Controls.Add(this.chkPackage);
            this.grpAnnotate.Location = new System.Drawing.Point(8, 280);
            this.grpAnnotate.Name = "grpAnnotate";
            this.grpAnnotate.Size = new System.Drawing.Size(400, 72);
            this.grpAnnotate.TabIndex = 18;
            this.grpAnnotate.TabStop = false;
            this.grpAnnotate.Text = "Annotation";
            // 
            // chkProcess
            // 
            this.chkProcess.Location = new System.Drawing.Point(16, 48);
            this.chkProcess.Name = "chkProcess";
            this.chkProcess.Size = new System.Drawing.Size(368, 16);
            this.chkProcess.TabIndex = 20;
            this.chkProcess.Text = "Annotate process header";
            this.chkProcess.CheckedChanged += new System.EventHandler(this.chkProcess_CheckedChanged);
            // 
            // chkPackage
            // 
            this.chkPackage.Location = new System.Drawing.Point(16, 24);
            this.chkPackage.Name = "chkPackage";
            this.chkPackage.Size = new System.Drawing.Size(376, 16);
            this.chkPackage.TabIndex = 19;
            this.chkPackage.Text = "Annotate package header";
            this.chkPackage.CheckedChanged += new System.EventHandler(this.chkPackage_CheckedChanged);
            // 
            // grpbxExportVisioObjects
            // 
            this.grpbxExportVisioObjects.Controls.Add(this.rdbtnConnOnly);
            this.grpbxExportVisioObjects.Controls.Add(this.rdbtnExtractAll);
            this.grpbxExportVisioObjects.Location = new System.Drawing.Point(8, 144);
            this.grpbxExportVisioObjects.Name = "grpbxExportVisioObjects";
            this.grpbxExportVisioObjects.Size = new System.Drawing.Size(184, 72);
            this.grpbxExportVisioObjects.TabIndex = 14;
            this.grpbxExportVisioObjects.TabStop = false;
            this.grpbxExportVisioObjects.Text = "Visio Objects";
            // 
            // rdbtnConnOnly
            // 
            this.rdbtnConnOnly.Location = new System.Drawing.Point(16, 48);
            this.rdbtnConnOnly.Name = "rdbtnConnOnly";
            this.rdbtnConnOnly.Size = new System.Drawing.Size(152, 16);
            this.rdbtnConnOnly.TabIndex = 17;
            this.rdbtnConnOnly.Text = "Only connected shapes";
            this.rdbtnConnOnly.CheckedChanged += new System.EventHandler(this.rdbtnConnOnly_CheckedChanged);
            // 
            // rdbtnExtractAll
            // 
            this.rdbtnExtractAll.AccessibleDescription = "All";
            this.rdbtnExtractAll.AccessibleName = "All";
            this.rdbtnExtractAll.Checked = true;
            this.rdbtnExtractAll.Location = new System.Drawing.Point(16, 24);
            this.rdbtnExtractAll.Name = "rdbtnExtractAll";
            this.rdbtnExtractAll.Size = new System.Drawing.Size(152, 16);
            this.rdbtnExtractAll.TabIndex = 15;
            this.rdbtnExtractAll.TabStop = true;
            this.rdbtnExtractAll.Text = "All Visio shapes";
            this.rdbtnExtractAll.CheckedChanged += new System.EventHandler(this.rdbtnExtractAll_CheckedChanged);
            // 
            // grpbxProcessing
            // 
            this.grpbxProcessing.Controls.Add(this.chkSeparateFilesPerProcess);
            this.grpbxProcessing.Controls.Add(this.chkSepProcessesByPages);
            this.grpbxProcessing.Controls.Add(this.chkUTF3ByteMask);
            this.grpbxProcessing.Controls.Add(this.cboJoinType);
            this.grpbxProcessing.Controls.Add(this.chkFixMaps);
            this.grpbxProcessing.Controls.Add(this.chkDelPartialExp);
            this.grpbxProcessing.Controls.Add(this.chkUseMapDefaults);
            this.grpbxProcessing.Controls.Add(this.chkReplaceProcess);
            this.grpbxProcessing.Controls.Add(this.chkAddStartStop);
            this.grpbxProcessing.Controls.Add(this.chkConvertUnknown);
            this.grpbxProcessing.Location = new System.Drawing.Point(8, 8);
            this.grpbxProcessing.Name = "grpbxProcessing";
            this.grpbxProcessing.Size = new System.Drawing.Size(400, 264);
            this.grpbxProcessing.TabIndex = 7;
            this.grpbxProcessing.TabStop = false;
            this.grpbxProcessing.Text = "Options";
            // 
            // chkSeparateFilesPerProcess
            // 
            this.chkSeparateFilesPerProcess.Location = new System.Drawing.Point(16, 240);
            this.chkSeparateFilesPerProcess.Name = "chkSeparateFilesPerProcess";
            this.chkSeparateFilesPerProcess.Size = new System.Drawing.Size(376, 16);
            this.chkSeparateFilesPerProcess.TabIndex = 18;
            this.chkSeparateFilesPerProcess.Text = "Separate Files Per Process";
            this.chkSeparateFilesPerProcess.CheckedChanged += new System.EventHandler(this.chkSeparateFilesPerProcess_CheckedChanged);
            // 
            // chkSepProcessesByPages
            // 
            this.chkSepProcessesByPages.Location = new System.Drawing.Point(16, 216);
            this.chkSepProcessesByPages.Name = "chkSepProcessesByPages";
            this.chkSepProcessesByPages.Size = new System.Drawing.Size(376, 16);
            this.chkSepProcessesByPages.TabIndex = 16;
            this.chkSepProcessesByPages.Text = "Each page may represent a process";
            this.chkSepProcessesByPages.CheckedChanged += new System.EventHandler(this.chkSepProcessesByPages_CheckedChanged);
            // 
            // chkUTF3ByteMask
            // 
            this.chkUTF3ByteMask.Checked = true;
            this.chkUTF3ByteMask.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUTF3ByteMask.Location = new System.Drawing.Point(16, 192);
            this.chkUTF3ByteMask.Name = "chkUTF3ByteMask";
            this.chkUTF3ByteMask.Size = new System.Drawing.Size(376, 16);
            this.chkUTF3ByteMask.TabIndex = 15;
            this.chkUTF3ByteMask.Text = "Support UTF-8 files with the Byte Order Mark";
            this.chkUTF3ByteMask.CheckedChanged += new System.EventHandler(this.chkUTF3ByteMask_CheckedChanged);
            // 
            // cboJoinType
            // 
            this.cboJoinType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboJoinType.Location = new System.Drawing.Point(40, 96);
            this.cboJoinType.Name = "cboJoinType";
            this.cboJoinType.Size = new System.Drawing.Size(96, 21);
            this.cboJoinType.TabIndex = 14;
            this.cboJoinType.SelectedIndexChanged += new System.EventHandler(this.cboJoinType_SelectedIndexChanged);
            // 
            // chkFixMaps
            // 
            this.chkFixMaps.Checked = true;
            this.chkFixMaps.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkFixMaps.Location = new System.Drawing.Point(16, 168);
            this.chkFixMaps.Name = "chkFixMaps";
            this.chkFixMaps.Size = new System.Drawing.Size(376, 16);
            this.chkFixMaps.TabIndex = 13;
            this.chkFixMaps.Text = "Fix Mapping errors";
            this.chkFixMaps.CheckedChanged += new System.EventHandler(this.chkFixMaps_CheckedChanged);
            // 
            // chkDelPartialExp
            // 
            this.chkDelPartialExp.Checked = true;
            this.chkDelPartialExp.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDelPartialExp.Enabled = false;
            this.chkDelPartialExp.Location = new System.Drawing.Point(16, 144);
            this.chkDelPartialExp.Name = "chkDelPartialExp";
            this.chkDelPartialExp.Size = new System.Drawing.Size(376, 16);
            this.chkDelPartialExp.TabIndex = 12;
            this.chkDelPartialExp.Text = "Delete partial export file";
            this.chkDelPartialExp.CheckedChanged += new System.EventHandler(this.chkDelPartialExp_CheckedChanged);
            // 
            // chkUseMapDefaults
            // 
            this.chkUseMapDefaults.Checked = true;
            this.chkUseMapDefaults.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUseMapDefaults.Location = new System.Drawing.Point(16, 120);
            this.chkUseMapDefaults.Name = "chkUseMapDefaults";
            this.chkUseMapDefaults.Size = new System.Drawing.Size(376, 16);
            this.chkUseMapDefaults.TabIndex = 11;
            this.chkUseMapDefaults.Text = "Use Mapping defaults";
            this.chkUseMapDefaults.CheckedChanged += new System.EventHandler(this.chkbxUseMapDefaults_CheckedChanged);
            // 
            // chkReplaceProcess
            // 
            this.chkReplaceProcess.Checked = true;
            this.chkReplaceProcess.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkReplaceProcess.Enabled = false;
            this.chkReplaceProcess.Location = new System.Drawing.Point(16, 72);
            this.chkReplaceProcess.Name = "chkReplaceProcess";
            this.chkReplaceProcess.Size = new System.Drawing.Size(376, 16);
            this.chkReplaceProcess.TabIndex = 10;
            this.chkReplaceProcess.Text = "Replace TASK with TASK and Join/Split";
            this.chkReplaceProcess.CheckedChanged += new System.EventHandler(this.chkbxReplaceProcess_CheckedChanged);
            // 
            // chkAddStartStop
            // 
            this.chkAddStartStop.Checked = true;
            this.chkAddStartStop.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAddStartStop.Location = new System.Drawing.Point(16, 48);
            this.chkAddStartStop.Name = "chkAddStartStop";
            this.chkAddStartStop.Size = new System.Drawing.Size(368, 16);
            this.chkAddStartStop.TabIndex = 9;
            this.chkAddStartStop.Text = "Add START and STOP automatically";
            this.chkAddStartStop.CheckedChanged += new System.EventHandler(this.chkAddStartStop_CheckedChanged);
            // 
            // chkConvertUnknown
            // 
            this.chkConvertUnknown.Checked = true;
            this.chkConvertUnknown.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkConvertUnknown.Location = new System.Drawing.Point(16, 24);
            this.chkConvertUnknown.Name = "chkConvertUnknown";
            this.chkConvertUnknown.Size = new System.Drawing.Size(368, 16);
            this.chkConvertUnknown.TabIndex = 8;
            this.chkConvertUnknown.Text = "Convert unknown SHAPE to TASK";
            this.chkConvertUnknown.CheckedChanged += new System.EventHandler(this.chkConvertUnknown_CheckedChanged);
            // 
            // grpExportFile
            // 
            this.grpExportFile.Controls.Add(this.btnChange);
            this.grpExportFile.Controls.Add(this.txtExportFile);
            this.grpExportFile.Location = new System.Drawing.Point(8, 224);
            this.grpExportFile.Name = "grpExportFile";
            this.grpExportFile.Size = new System.Drawing.Size(400, 48);
            this.grpExportFile.TabIndex = 24;
            this.grpExportFile.TabStop = false;
            this.grpExportFile.Text = "Mapping File";
            // 
            // btnChange
            // 
            this.btnChange.Location = new System.Drawing.Point(296, 17);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(93, 23);
            this.btnChange.TabIndex = 1;
            this.btnChange.Text = "Change";
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // txtExportFile
            // 
            this.txtExportFile.BackColor = System.Drawing.SystemColors.Control;
            this.txtExportFile.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtExportFile.Location = new System.Drawing.Point(8, 24);
            this.txtExportFile.Name = "txtExportFile";
            this.txtExportFile.Size = new System.Drawing.Size(280, 13);
            this.txtExportFile.TabIndex = 0;
            this.txtExportFile.Text = "";
            // 
            // grpTransf
            // 
            this.grpTransf.Controls.Add(this.chkTransformOutput);
            this.grpTransf.Controls.Add(this.btnChangeXslt);
            this.grpTransf.Controls.Add(this.txtXsltFile);
            this.grpTransf.Location = new System.Drawing.Point(8, 280);
            this.grpTransf.Name = "grpTransf";
            this.grpTransf.Size = new System.Drawing.Size(400, 80);
            this.grpTransf.TabIndex = 25;
            this.grpTransf.TabStop = false;
            this.grpTransf.Text = "Output Transformation";
            // 
            // chkTransformOutput
            // 
            this.chkTransformOutput.Checked = true;
            this.chkTransformOutput.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkTransformOutput.Location = new System.Drawing.Point(16, 21);
            this.chkTransformOutput.Name = "chkTransformOutput";
            this.chkTransformOutput.Size = new System.Drawing.Size(368, 16);
            this.chkTransformOutput.TabIndex = 12;
            this.chkTransformOutput.Text = "Use XSLT to transform output";
            this.chkTransformOutput.CheckedChanged += new System.EventHandler(this.chkTransformOutput_CheckedChanged);
            // 
            // btnChangeXslt
            // 
            this.btnChangeXslt.Location = new System.Drawing.Point(296, 43);
            this.btnChangeXslt.Name = "btnChangeXslt";
            this.btnChangeXslt.Size = new System.Drawing.Size(93, 23);
            this.btnChangeXslt.TabIndex = 1;
            this.btnChangeXslt.Text = "Change";
            this.btnChangeXslt.Click += new System.EventHandler(this.btnChangeXslt_Click);
            // 
            // txtXsltFile
            // 
            this.txtXsltFile.BackColor = System.Drawing.SystemColors.Control;
            this.txtXsltFile.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtXsltFile.Location = new System.Drawing.Point(8, 49);
            this.txtXsltFile.Name = "txtXsltFile";
            this.txtXsltFile.Size = new System.Drawing.Size(296, 13);
            this.txtXsltFile.TabIndex = 0;
            this.txtXsltFile.Text = "";
            // 
            // tabCtrl
            // 
            this.tabCtrl.Controls.Add(this.tabExpOptions);
            this.tabCtrl.Controls.Add(this.tabProcessing);
            this.tabCtrl.Controls.Add(this.tabGraphical);
            this.tabCtrl.Location = new System.Drawing.Point(8, 8);
            this.tabCtrl.Name = "tabCtrl";
            this.tabCtrl.SelectedIndex = 0;
            this.tabCtrl.Size = new System.Drawing.Size(424, 400);
            this.tabCtrl.TabIndex = 26;
            // 
            // tabExpOptions
            // 
            this.tabExpOptions.Controls.Add(this.grpbxExportCR);
            this.tabExpOptions.Controls.Add(this.grpbxExportRange);
            this.tabExpOptions.Controls.Add(this.grpbxExportVisioObjects);
            this.tabExpOptions.Controls.Add(this.grpExportFile);
            this.tabExpOptions.Controls.Add(this.grpTransf);
            this.tabExpOptions.Location = new System.Drawing.Point(4, 22);
            this.tabExpOptions.Name = "tabExpOptions";
            this.tabExpOptions.Size = new System.Drawing.Size(416, 374);
            this.tabExpOptions.TabIndex = 0;
            this.tabExpOptions.Text = "Export Options";
            // 
            // grpbxExportCR
            // 
            this.grpbxExportCR.Controls.Add(this.chkReplaceCR);
            this.grpbxExportCR.Location = new System.Drawing.Point(208, 144);
            this.grpbxExportCR.Name = "grpbxExportCR";
            this.grpbxExportCR.Size = new System.Drawing.Size(200, 72);
            this.grpbxExportCR.TabIndex = 26;
            this.grpbxExportCR.TabStop = false;
            this.grpbxExportCR.Text = "Shape Text";
            // 
            // chkReplaceCR
            // 
            this.chkReplaceCR.Location = new System.Drawing.Point(24, 24);
            this.chkReplaceCR.Name = "chkReplaceCR";
            this.chkReplaceCR.Size = new System.Drawing.Size(160, 16);
            this.chkReplaceCR.TabIndex = 0;
            this.chkReplaceCR.Text = "Replace CR with space";
            this.chkReplaceCR.CheckedChanged += new System.EventHandler(this.chkReplaceCR_CheckedChanged);
            // 
            // tabProcessing
            // 
            this.tabProcessing.Controls.Add(this.grpbxProcessing);
            this.tabProcessing.Controls.Add(this.grpAnnotate);
            this.tabProcessing.Location = new System.Drawing.Point(4, 22);
            this.tabProcessing.Name = "tabProcessing";
            this.tabProcessing.Size = new System.Drawing.Size(416, 374);
            this.tabProcessing.TabIndex = 1;
            this.tabProcessing.Text = "Processing";
            // 
            // tabGraphical
            // 
            this.tabGraphical.Controls.Add(this.gbMultipageLayout);
            this.tabGraphical.Controls.Add(this.gbUnits);
            this.tabGraphical.Controls.Add(this.gbGraphicalScaling);
            this.tabGraphical.Location = new System.Drawing.Point(4, 22);
            this.tabGraphical.Name = "tabGraphical";
            this.tabGraphical.Size = new System.Drawing.Size(416, 374);
            this.tabGraphical.TabIndex = 2;
            this.tabGraphical.Text = "Graphical";
            // 
            // gbMultipageLayout
            // 
            this.gbMultipageLayout.Controls.Add(this.rdbtnHorizontal);
            this.gbMultipageLayout.Controls.Add(this.rdbtnVertical);
            this.gbMultipageLayout.Location = new System.Drawing.Point(8, 152);
            this.gbMultipageLayout.Name = "gbMultipageLayout";
            this.gbMultipageLayout.Size = new System.Drawing.Size(400, 48);
            this.gbMultipageLayout.TabIndex = 12;
            this.gbMultipageLayout.TabStop = false;
            this.gbMultipageLayout.Text = "Multipage Tiling Layout";
            // 
            // rdbtnHorizontal
            // 
            this.rdbtnHorizontal.Checked = true;
            this.rdbtnHorizontal.Location = new System.Drawing.Point(168, 24);
            this.rdbtnHorizontal.Name = "rdbtnHorizontal";
            this.rdbtnHorizontal.Size = new System.Drawing.Size(224, 16);
            this.rdbtnHorizontal.TabIndex = 1;
            this.rdbtnHorizontal.TabStop = true;
            this.rdbtnHorizontal.Text = "Horizontal";
            // 
            // rdbtnVertical
            // 
            this.rdbtnVertical.Location = new System.Drawing.Point(16, 24);
            this.rdbtnVertical.Name = "rdbtnVertical";
            this.rdbtnVertical.Size = new System.Drawing.Size(144, 16);
            this.rdbtnVertical.TabIndex = 0;
            this.rdbtnVertical.Text = "Vertical";
            // 
            // gbUnits
            // 
            this.gbUnits.Controls.Add(this.rdbtnMetric);
            this.gbUnits.Controls.Add(this.rdbtnUS);
            this.gbUnits.Location = new System.Drawing.Point(8, 96);
            this.gbUnits.Name = "gbUnits";
            this.gbUnits.Size = new System.Drawing.Size(400, 48);
            this.gbUnits.TabIndex = 5;
            this.gbUnits.TabStop = false;
            this.gbUnits.Text = "Visio sheet Units";
            // 
            // rdbtnMetric
            // 
            this.rdbtnMetric.Location = new System.Drawing.Point(168, 24);
            this.rdbtnMetric.Name = "rdbtnMetric";
            this.rdbtnMetric.Size = new System.Drawing.Size(216, 16);
            this.rdbtnMetric.TabIndex = 6;
            this.rdbtnMetric.Text = "Metric";
            // 
            // rdbtnUS
            // 
            this.rdbtnUS.Checked = true;
            this.rdbtnUS.Location = new System.Drawing.Point(16, 24);
            this.rdbtnUS.Name = "rdbtnUS";
            this.rdbtnUS.Size = new System.Drawing.Size(144, 16);
            this.rdbtnUS.TabIndex = 5;
            this.rdbtnUS.TabStop = true;
            this.rdbtnUS.Text = "US";
            // 
            // gbGraphicalScaling
            // 
            this.gbGraphicalScaling.Controls.Add(this.btnReset);
            this.gbGraphicalScaling.Controls.Add(this.numExpansion);
            this.gbGraphicalScaling.Controls.Add(this.lblExpansion);
            this.gbGraphicalScaling.Location = new System.Drawing.Point(8, 8);
            this.gbGraphicalScaling.Name = "gbGraphicalScaling";
            this.gbGraphicalScaling.Size = new System.Drawing.Size(400, 80);
            this.gbGraphicalScaling.TabIndex = 2;
            this.gbGraphicalScaling.TabStop = false;
            this.gbGraphicalScaling.Text = "Scaling";
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(8, 48);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(160, 24);
            this.btnReset.TabIndex = 3;
            this.btnReset.Text = "Reset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // numExpansion
            // 
            this.numExpansion.AccessibleDescription = "Expansion Factor";
            this.numExpansion.AccessibleName = "Expansion Factor";
            this.numExpansion.DecimalPlaces = 2;
            this.numExpansion.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numExpansion.Location = new System.Drawing.Point(312, 24);
            this.numExpansion.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numExpansion.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numExpansion.Name = "numExpansion";
            this.numExpansion.Size = new System.Drawing.Size(56, 20);
            this.numExpansion.TabIndex = 2;
            this.numExpansion.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblExpansion
            // 
            this.lblExpansion.Location = new System.Drawing.Point(8, 24);
            this.lblExpansion.Name = "lblExpansion";
            this.lblExpansion.Size = new System.Drawing.Size(296, 24);
            this.lblExpansion.TabIndex = 13;
            this.lblExpansion.Text = "Scaling expansion factor";
            // 
            // frmExtract
            // 
            this.AcceptButton = this.btnOK;
            this.AccessibleDescription = "Extract Selection";
            this.AccessibleName = "Extract Selection";
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(442, 452);
            this.Controls.Add(this.tabCtrl);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmExtract";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "  Veltevia Export Selection";
            this.Load += new System.EventHandler(this.frmExtract_Load);
            this.grpbxExportRange.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numTo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFrom)).EndInit();
            this.grpAnnotate.ResumeLayout(false);
            this.grpbxExportVisioObjects.ResumeLayout(false);
            this.grpbxProcessing.ResumeLayout(false);
            this.grpExportFile.ResumeLayout(false);
            this.grpTransf.ResumeLayout(false);
            this.tabCtrl.ResumeLayout(false);
            this.tabExpOptions.ResumeLayout(false);
            this.grpbxExportCR.ResumeLayout(false);
            this.tabProcessing.ResumeLayout(false);
            this.tabGraphical.ResumeLayout(false);
            this.gbMultipageLayout.ResumeLayout(false);
            this.gbUnits.ResumeLayout(false);
            this.gbGraphicalScaling.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numExpansion)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Event Handlers

        
        /// <summary>
        /// Closes the dialog without restoring anything. Values already written to the contexts by
        /// the change handlers stay as they are.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            try {
                Dispose();
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        /// <summary>
        /// Writes the Graphical tab back. Units are stored as the strings "US" or "Metric", and the
        /// direction as "Horizontal" or "Vertical"; LoadGraphicalOptions reads the same strings
        /// back. The expansion factor is the spinner's decimal, 1 to 10 in steps of 0.1.
        /// </summary>
        private void SaveGraphical() {
            if (rdbtnUS.Checked) {
                VelteviaContext.Units = "US";
            }
            else {
                VelteviaContext.Units = "Metric";
            }
            VendorContext.ExpansionFactor = numExpansion.Value;
            if (rdbtnHorizontal.Checked) {
                VelteviaContext.MultiDirection = "Horizontal";
            }
            else {
                VelteviaContext.MultiDirection = "Vertical";
            }
        }

        /// <summary>
        /// Unlike the other options, the graphical settings and the mapping file are written here,
        /// so they are saved only when the user presses OK.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                SaveGraphical();
                if (MappingFileChanged == true)
                {
                    // Uses the Tag, which holds the full path, rather than the Text, which is
                    // shortened to 32 characters for display. The mapping is reloaded at once so
                    // that the new file takes effect.
                    VendorContext.MappingOutFile = txtExportFile.Tag.ToString();
                    CreateMenu.Global.ReloadDataMapping(true);
                }

                // Selection's handler already stores RegionSelected when it is checked. This sets
                // it once more just before the form closes.
                if (rdbtnSelection.Checked == true)
                    VendorContext.ExportPageRange = Engine.Context.VendorContext.ExportPageRangeOption.RegionSelected;

                Dispose();
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void btnHelp_Click(object sender, System.EventArgs e) {
            try {
                // Opens the help file at the Export section of the export options page.
                string strHelpFile = Engine.Context.ExportContext.GetHelpFile;
                Help.ShowHelp(this, strHelpFile, "Export Options.html#Export");
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void frmExtract_Load(object sender, System.EventArgs e)
        {
            try {
                // The transformation group's visibility and the graphical options are set before
                // the page-range logic, which does not depend on them.
                SwitchLayout();
                LoadGraphicalOptions();

                //set parameters common for all input (-extr) formats

                numFrom.Enabled = false;
                // Clears all four range buttons first. Their handlers write only when a button
                // becomes checked, so clearing leaves ExportPageRange unchanged, though each call
                // to TogglePageRange disables the spinners.
                numTo.Enabled = false;
                rdbtnCurPage.Checked = false;
                rdbtnSelection.Checked = false;
                rdbtnAll.Checked = false;
                rdbtnPages.Checked = false;

                if (InExport == true)
                {
                    //during export

                    //init page range frame
                    if (PageCount > 1)
                    {
                        // Maximum must be raised before Value is set, because NumericUpDown throws
                        // when Value is above Maximum. For example, with PageCount 5: From gets
                        // range 1..5 and value 1; To gets value 5, which fires numTo_ValueChanged;
                        // that passes the 5 ≥ 1 check and stores PageTo 5. Then All is checked.
                        numFrom.Minimum = 1;
                        numTo.Maximum = PageCount;
                        numFrom.Value = 1;
                        numFrom.Maximum = PageCount;
                        numTo.Value = PageCount;
                        rdbtnAll.Checked = true;
                    }
                    else
                    {
                        //1 page only
                        rdbtnAll.Enabled = false;
                        rdbtnPages.Enabled = false;
                        rdbtnCurPage.Checked = true;
                    }

                    // A selection of exactly one shape enables Selection without choosing it. Only
                    // a count above 1 checks it, which unchecks the other range buttons and stores
                    // RegionSelected.
                    if (SelectionCount <= 0)
                    {
                        rdbtnSelection.Enabled = false;
                    }
                    else
                    {
                        rdbtnSelection.Enabled = true;
                        if (SelectionCount > 1)
                        {
                            rdbtnSelection.Checked = true;
                        }
                    }

                }
                else
                {
                    //not in export
                    numFrom.Minimum = 1;
                    // Max(1, …) keeps each Maximum at least equal to the Minimum of 1 when
                    // PageCount is 0. The stored bounds are clamped into 1..PageCount. For
                    // example, with PageTo 8 and PageCount 5, Min gives 5 and Max keeps 5; with
                    // PageCount 0, Min gives 0 and Max raises it to 1.
                    numTo.Maximum = System.Math.Max(1, PageCount);
                    numFrom.Maximum = System.Math.Max(1, PageCount);
                    numTo.Value = System.Math.Max(System.Math.Min(VendorContext.PageTo, PageCount), 1);
                    // From is set after To, so numFrom_ValueChanged compares it against the
                    // restored To. A stored From that is larger than To shows the warning and is
                    // pulled down to To.
                    numFrom.Value = System.Math.Max(System.Math.Min(VendorContext.PageFrom, PageCount), 1);
                    // Restores the saved range button. Checking it fires its handler, which writes
                    // the same option back and sets the spinners' enabled state. If the saved
                    // option matches none of these four, every range button stays unchecked.
                    if (VendorContext.ExportPageRange == Engine.Context.VendorContext.  ExportPageRangeOption.RegionSelected)
                    {
                        rdbtnSelection.Checked = true;
                    }
                    else if (VendorContext.ExportPageRange == Engine.Context.VendorContext.ExportPageRangeOption.AllPages)
                    {
                        rdbtnAll.Checked = true;
                    }
                    else if (VendorContext.ExportPageRange == Engine.Context.VendorContext.ExportPageRangeOption.CurrentPage)
                    {
                        rdbtnCurPage.Checked = true;
                    }
                    else if (VendorContext.ExportPageRange == Engine.Context.VendorContext.ExportPageRangeOption.Range)
                    {
                        rdbtnPages.Checked = true;
                    }
                }

                //Process tab

                grpbxExportVisioObjects.Visible = VendorContext.CK_ExportShapeRange.Display;
                // The radio buttons are set only when the option is both shown and enabled. Any
                // stored value other than All selects Only connected shapes.
                grpbxExportVisioObjects.Enabled = VendorContext.CK_ExportShapeRange.Enabled;
                if ((VendorContext.CK_ExportShapeRange.Enabled && VendorContext.CK_ExportShapeRange.Display))
                {
                    if ((Engine.Context.VendorContext.ExportShapeRangeOption)VendorContext.CK_ExportShapeRange.Value == Engine.Context.VendorContext.ExportShapeRangeOption.All)
                    {
                        rdbtnExtractAll.Checked = true;
                    }
                    else
                    {
                        rdbtnConnOnly.Checked = true;
                    }
                }

                // For each checkbox, setting Checked fires its CheckedChanged handler when the
                // value differs from the designer default, and the handler writes the same value
                // back to the context.
                chkConvertUnknown.Enabled = VendorContext.CK_ExportUnknownToTask.Enabled;
                chkConvertUnknown.Checked = VendorContext.CK_ExportUnknownToTask.BooleanValue;
                chkConvertUnknown.Visible = VendorContext.CK_ExportUnknownToTask.Display;


                chkAddStartStop.Enabled = VendorContext.CK_ExportAddStartStop.Enabled;
                chkAddStartStop.Checked = VendorContext.CK_ExportAddStartStop.BooleanValue;
                chkAddStartStop.Visible = VendorContext.CK_ExportAddStartStop.Display;

                // cboJoinType.Enabled is recomputed only inside
                // chkbxReplaceProcess_CheckedChanged, so it changes during load only when the
                // stored value differs from the designer's checked state.
                chkReplaceProcess.Enabled = VendorContext.CK_ExportReplaceProcess.Enabled;
                chkReplaceProcess.Checked = VendorContext.CK_ExportReplaceProcess.BooleanValue;
                chkReplaceProcess.Visible = VendorContext.CK_ExportReplaceProcess.Display;

                chkPackage.Enabled = VendorContext.CK_ExportAnnotatePackage.Enabled;
                chkPackage.Checked = VendorContext.CK_ExportAnnotatePackage.BooleanValue;
                chkPackage.Visible = VendorContext.CK_ExportAnnotatePackage.Display;

                chkProcess.Enabled = VendorContext.CK_ExportAnnotateProcess.Enabled;
                chkProcess.Checked = VendorContext.CK_ExportAnnotateProcess.BooleanValue;
                chkProcess.Visible = VendorContext.CK_ExportAnnotateProcess.Display;


                chkUseMapDefaults.Checked = VendorContext.CK_ExportUseMappingDefaults.BooleanValue;
                chkUseMapDefaults.Enabled = VendorContext.CK_ExportUseMappingDefaults.Enabled;
                chkUseMapDefaults.Visible = VendorContext.CK_ExportUseMappingDefaults.Display;

                chkFixMaps.Checked = VendorContext.CK_ExportFixMappingErrors.BooleanValue;
                chkFixMaps.Enabled = VendorContext.CK_ExportFixMappingErrors.Enabled;
                chkFixMaps.Visible = VendorContext.CK_ExportFixMappingErrors.Display;

                chkDelPartialExp.Checked = VendorContext.CK_ExportDelPartialExp.BooleanValue;
                chkDelPartialExp.Enabled = VendorContext.CK_ExportDelPartialExp.Enabled;
                chkDelPartialExp.Visible = VendorContext.CK_ExportDelPartialExp.Display;

                // Shows a path shortened to 32 characters and keeps the full path in the Tag,
                // which btnOK_Click reads.
                txtExportFile.Text = Utilities.shortenFileName(VendorContext.MappingOutFile, 32);
                txtExportFile.Tag = VendorContext.MappingOutFile;

                chkReplaceCR.Checked = VendorContext.CK_ReplaceCR.BooleanValue;

                chkTransformOutput.Checked = VendorContext.CK_ExportEnableOutputTransformation.BooleanValue;

                // A stored transformation that fails CheckXslFile is cleared, and the option is
                // switched off both in the context and on the checkbox. When the option is off,
                // the XSLT text box keeps its empty designer text even if a file path is stored.
                if (VendorContext.CK_ExportEnableOutputTransformation.BooleanValue == true)
                {
                    // Called here with false as its second argument; btnChangeXslt_Click calls it
                    // with true.
                    if (Utilities.CheckXslFile(VendorContext.OutputTransformationFile, false) != true)
                    {
                        VendorContext.OutputTransformationFile = String.Empty;
                        txtXsltFile.Text = String.Empty;
                        txtXsltFile.Tag = null;
                        VendorContext.CK_ExportEnableOutputTransformation.Value = false;
                        chkTransformOutput.Checked = false;
                    }
                    else
                    {
                        txtXsltFile.Text = Utilities.shortenFileName(VendorContext.OutputTransformationFile, 32);
                        txtXsltFile.Tag = VendorContext.OutputTransformationFile;
                    }

                }
                chkUTF3ByteMask.Visible = VendorContext.CK_Write3ByteOrderMark.Display;
                chkUTF3ByteMask.Enabled = VendorContext.CK_Write3ByteOrderMark.Enabled;
                chkUTF3ByteMask.Checked = VendorContext.CK_Write3ByteOrderMark.BooleanValue;



                chkSeparateFilesPerProcess.Enabled = VendorContext.CK_ExportSeparateFilePerProcess.Enabled;
                chkSeparateFilesPerProcess.Visible = VendorContext.CK_ExportSeparateFilePerProcess.Display;
                chkSeparateFilesPerProcess.Checked = VendorContext.CK_ExportSeparateFilePerProcess.BooleanValue;

                chkSepProcessesByPages.Enabled = VendorContext.CK_ExportProcessPerPage.Enabled;
                chkSepProcessesByPages.Visible = VendorContext.CK_ExportProcessPerPage.Display;
                chkSepProcessesByPages.Checked = VendorContext.CK_ExportProcessPerPage.BooleanValue;


                // The list table must have a "name" column, used as the stored value, and a
                // "value" column, which is displayed and used for the sort. The stored join type
                // is then selected by its name.
                _Loading = true;
                DataTable dt = GUILanguage.Instance.GetListSource("listSplitJoinTypes");
                dt.DefaultView.Sort = "value ASC";
                cboJoinType.DataSource = dt.DefaultView;
                cboJoinType.ValueMember = "name";
                cboJoinType.DisplayMember = "value";
                cboJoinType.Visible = VendorContext.CK_ExportSplitJoinType.Display;
                //Initialize with current value
                if (cboJoinType.DataSource != null)
                {
                    cboJoinType.SelectedValue = VendorContext.CK_ExportSplitJoinType.StringValue;
                }
                // Cleared only on the normal path; after this, user selections in cboJoinType are
                // written to the context.
                _Loading = false;
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        /// <summary>
        /// The reverse of SaveGraphical. Any units string other than "US" selects Metric, and any
        /// direction other than "Vertical" selects Horizontal. A stored expansion factor outside
        /// 1..10 makes NumericUpDown throw; because this runs inside frmExtract_Load's try block,
        /// the rest of the load is then skipped.
        /// </summary>
        private void LoadGraphicalOptions() {
            if (VelteviaContext.Units == "US") {
                rdbtnUS.Checked = true;
            }
            else {
                rdbtnMetric.Checked = true;
            }
            if (VelteviaContext.MultiDirection == "Vertical") {
                rdbtnVertical.Checked = true;
            }
            else {
                rdbtnHorizontal.Checked = true;
            }
            numExpansion.Value = VendorContext.ExpansionFactor;
        }

        private void rdbtnSelection_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Radio groups raise CheckedChanged for the button being unchecked as well, so the
                // range is stored only by the button that became checked. Every call still
                // refreshes the spinners.
                if (rdbtnSelection.Checked)
                    VendorContext.ExportPageRange = Engine.Context.VendorContext.ExportPageRangeOption.RegionSelected;

                TogglePageRange();
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }
        /// <summary>
        /// Enables the From/To spinners only while Pages is checked, then repaints them at once.
        /// Unlike the handlers, it traces or processes an error and then throws it again, so the
        /// calling handler's catch block runs too.
        /// </summary>
        private void TogglePageRange()
        {
            try
            {
                if (rdbtnPages.Checked == true)
                {
                    numFrom.Enabled = true;
                    numTo.Enabled = true;
                }
                else
                {
                    numFrom.Enabled = false;
                    numTo.Enabled = false;
                }
                numFrom.Update();
                numTo.Update();
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
                throw eVeltevia;
            }
            catch (Exception eAll)
            {
                // A non-project exception is wrapped before being thrown again, so the caller's
                // VelteviaException catch receives it.
                VelteviaException eVeltevia = new VelteviaException(eAll);
                eVeltevia.ProcessError();
                throw eVeltevia;
            }
        }
        private void rdbtnCurPage_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Stores CurrentPage only when this button becomes checked; see
                // rdbtnSelection_CheckedChanged.
                if (rdbtnCurPage.Checked)
                    VendorContext.ExportPageRange = Engine.Context.VendorContext.ExportPageRangeOption.CurrentPage;

                TogglePageRange();
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void rdbtnAll_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Stores AllPages only when this button becomes checked.
                if (rdbtnAll.Checked)
                    VendorContext.ExportPageRange = Engine.Context.VendorContext.ExportPageRangeOption.AllPages;

                TogglePageRange();
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void rdbtnPages_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Stores Range only when this button becomes checked; TogglePageRange then enables
                // the spinners.
                if (rdbtnPages.Checked)
                    VendorContext.ExportPageRange = Engine.Context.VendorContext.ExportPageRangeOption.Range;

                TogglePageRange();
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void chkPackage_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Writes the checkbox state straight to the package-header annotation option.
                VendorContext.CK_ExportAnnotatePackage.BooleanValue = chkPackage.Checked;

            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void chkProcess_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Writes the checkbox state straight to the process-header annotation option.
                VendorContext.CK_ExportAnnotateProcess.BooleanValue = chkProcess.Checked;

            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void numFrom_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Keeps From ≤ To. Resetting From to To raises ValueChanged again; the values are
                // now equal, so that second call stores PageFrom. For example, with To at 3 and
                // From raised to 4, the warning appears and From and PageFrom both become 3.
                if (numFrom.Value > numTo.Value) {
                    MessageBox.Show(GUILanguage.Instance.GetMessageString("msgTheToValue"), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                    numFrom.Value = numTo.Value;
                }
                else
                    VendorContext.PageFrom = Convert.ToInt32(numFrom.Value);
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void numTo_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                // When To drops below From, To jumps back to PageCount rather than to From. That
                // assignment raises ValueChanged again and stores PageTo. For example, with From
                // 3, PageCount 5 and To lowered to 2, the warning appears and To and PageTo both
                // become 5.
                if (numTo.Value < numFrom.Value) {
                    MessageBox.Show(GUILanguage.Instance.GetMessageString("msgTheToValue"), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    numTo.Value = PageCount;
                }
                else
                    VendorContext.PageTo = Convert.ToInt32(numTo.Value);
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void rdbtnExtractAll_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Does not test Checked, so it runs both when this button is checked and when it
                // is unchecked.
                VendorContext.CK_ExportShapeRange.Value = Engine.Context.VendorContext.ExportShapeRangeOption.All;
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void rdbtnConnOnly_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Like rdbtnExtractAll_CheckedChanged, this runs for both checking and unchecking.
                VendorContext.CK_ExportShapeRange.Value = Engine.Context.VendorContext.ExportShapeRangeOption.Connected;
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void rdbtnShapesAnd_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        private void chkConvertUnknown_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Stores whether unknown shapes are converted to tasks.
                VendorContext.CK_ExportUnknownToTask.BooleanValue = chkConvertUnknown.Checked;
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void chkAddStartStop_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Stores whether START and STOP are added automatically.
                VendorContext.CK_ExportAddStartStop.BooleanValue = chkAddStartStop.Checked;
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void chkbxReplaceProcess_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                VendorContext.CK_ExportReplaceProcess.BooleanValue = chkReplaceProcess.Checked;
                // The join type list is enabled only while the option allows it and this box is
                // checked.
                cboJoinType.Enabled = VendorContext.CK_ExportSplitJoinType.Enabled && chkReplaceProcess.Checked;
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void chkbxUseMapDefaults_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Stores whether the mapping defaults are used.
                VendorContext.CK_ExportUseMappingDefaults.BooleanValue = chkUseMapDefaults.Checked;
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void btnChange_Click(object sender, System.EventArgs e)
        {
            try {
                // The dialog opens in the transforms directory. The chosen path is kept only if
                // CheckMappingFile accepts it.
                string strMappingFile = Utilities.GetOpenFileName("XML File|*.xml|All Files|*.*", ".xml", "Open", Engine.Context.ExportContext.GetTransformsDirectory);
                if (Utilities.CheckMappingFile(strMappingFile, true) == true) {
                    txtExportFile.Text = Utilities.shortenFileName(strMappingFile, 32);
                    txtExportFile.Tag = strMappingFile;
                    // After one accepted file, Change is disabled for the rest of this dialog. The
                    // new mapping is applied only by btnOK_Click.
                    btnChange.Enabled = false;
                    MappingFileChanged = true;
                }
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }
        }

        #endregion

        private void SwitchLayout()
        {
            // The output transformation group is shown only when the current vendor string is
            // exactly "XML".
            if (VelteviaContext.CurrentVendor == "XML")
            {
                this.grpTransf.Visible = true;
            }
            else
            {
                this.grpTransf.Visible = false;
            }
        }

        private void chkTransformOutput_CheckedChanged(object sender, EventArgs e)
        {
            // Writes the boolean through Value, while Load reads it back through BooleanValue.
            VendorContext.CK_ExportEnableOutputTransformation.Value = chkTransformOutput.Checked;
        }
        #region Properties
        /// <summary>
        /// Must be set by the caller before the form loads, because frmExtract_Load reads it to set
        /// the spinner limits and range buttons.
        /// </summary>
        public int PageCount
        {
            get
            {
                return mPageCount;
            }
            set
            {
                this.mPageCount = value;
            }
        }
        #endregion

        private void btnChangeXslt_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the mapping file, an accepted XSL path is stored in the context at once,
                // without waiting for OK. It does not change the transformation checkbox.
                string strXslFile = Utilities.GetOpenFileName("XSL File|*.xsl", ".xsl", "Open", Engine.Context.ExportContext.GetDataDirectory);

                if (Utilities.CheckXslFile(strXslFile, true) == true)
                {
                    txtXsltFile.Text = Utilities.shortenFileName(strXslFile, 32);
                    txtXsltFile.Tag = strXslFile;
                    VendorContext.OutputTransformationFile = strXslFile;
                }
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
            }
            catch (Exception eAll)
            {
                new VelteviaException(eAll).ProcessError();
            }
        }

       



        private void chkDelPartialExp_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Stores whether a partial export file is deleted.
                VendorContext.CK_ExportDelPartialExp.BooleanValue = chkDelPartialExp.Checked;
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
            }
            catch (Exception eAll)
            {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void chkFixMaps_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Checking the box also calls ResetDataMappingInitialized; unchecking it only
                // stores the value.
                VendorContext.CK_ExportFixMappingErrors.BooleanValue = chkFixMaps.Checked;
                if(chkFixMaps.Checked) {
                    CreateMenu.Global.ResetDataMappingInitialized();
                }
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
            }
            catch (Exception eAll)
            {
                new VelteviaException(eAll).ProcessError();
            }
        }


        #region Properties
        /// <summary>
        /// Must be set by the caller before the form loads. During export it controls whether
        /// Selection is enabled or preselected.
        /// </summary>
        public int SelectionCount
        {
            get
            {
                return mSelectionCount;
            }
            set
            {
                this.mSelectionCount = value;
            }
        }
        #endregion

        private void btnReset_Click(object sender, EventArgs e) {
            try {
                // Puts the default factor from GuiContext into the spinner. It reaches
                // VendorContext only through SaveGraphical when OK is pressed, and a default
                // outside 1..10 throws and is caught below.
                numExpansion.Value = Convert.ToDecimal(GuiContext.GetExpansion);
            }
            catch (VelteviaException eVeltevia) {
                eVeltevia.TraceError();
            }
            catch (Exception eAll) {
                new VelteviaException(eAll).ProcessError();
            }            
        }

        private void cboJoinType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Skips the changes that happen during load, and any empty or DBNull selection.
                // Otherwise it stores the selected row's "name" value.
                if (_Loading == false && cboJoinType.SelectedValue != null && cboJoinType.SelectedValue != DBNull.Value)
                {
                    VendorContext.CK_ExportSplitJoinType.StringValue = cboJoinType.SelectedValue.ToString();
                }
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
            }
            catch (Exception eAll)
            {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void chkUTF3ByteMask_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Stores whether UTF-8 files are written with a byte order mark.
                VendorContext.CK_Write3ByteOrderMark.Value = chkUTF3ByteMask.Checked;
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
            }
            catch (Exception eAll)
            {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void chkSepProcessesByPages_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Stores whether each page may be treated as a separate process.
                VendorContext.CK_ExportProcessPerPage.Value = chkSepProcessesByPages.Checked;
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
            }
            catch (Exception eAll)
            {
                new VelteviaException(eAll).ProcessError();
            }
        }

        private void chkSeparateFilesPerProcess_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Stores whether each process is written to its own file.
                VendorContext.CK_ExportSeparateFilePerProcess.Value = chkSeparateFilesPerProcess.Checked;
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
            }
            catch (Exception eAll)
            {
                new VelteviaException(eAll).ProcessError();
            }
        }
        private void chkReplaceCR_CheckedChanged(object sender, EventArgs e) {
            try {
                // Stores whether carriage returns in shape text are replaced with spaces.
                VendorContext.CK_ReplaceCR.Value = chkReplaceCR.Checked;
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
            }
            catch (Exception eAll)
            {
                new VelteviaException(eAll).ProcessError();
            }
        }
    }

}
