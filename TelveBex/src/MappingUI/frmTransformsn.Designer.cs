using System;
using System.Windows.Forms;

namespace TelveBex.MappingUI
{
	public partial class frmTransformsn : Form
	{
		/// <summary>
		/// Builds the controls; panels sharing one location are shown one at a time.
		/// </summary>
		private void InitializeComponent() 
		{ 
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmTransformsn));
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuItemFile = new System.Windows.Forms.MenuItem();
			this.mnuItemNew = new System.Windows.Forms.MenuItem();
			this.mnuItmNewEmpty = new System.Windows.Forms.MenuItem();
			this.mnuFromCurrentSheet = new System.Windows.Forms.MenuItem();
			this.mnuItmNewFromDisk = new System.Windows.Forms.MenuItem();
			this.mnuItmNewFromList = new System.Windows.Forms.MenuItem();
			this.mnuItemMerge = new System.Windows.Forms.MenuItem();
			this.mnuMergeCurrentSheet = new System.Windows.Forms.MenuItem();
			this.mnuItmMergeFromDisk = new System.Windows.Forms.MenuItem();
			this.mnuItmMergeFromList = new System.Windows.Forms.MenuItem();
			this.mnuItemOpen = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mnuItemMode = new System.Windows.Forms.MenuItem();
			this.mnuItemExport = new System.Windows.Forms.MenuItem();
			this.mnuItemImport = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mnuItemSave = new System.Windows.Forms.MenuItem();
			this.mnuItemSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuItemPrint = new System.Windows.Forms.MenuItem();
			this.mnuSepRecent = new System.Windows.Forms.MenuItem();
			this.dlgShapeFont = new System.Windows.Forms.FontDialog();
			this.btnSetFont = new System.Windows.Forms.Button();
			this.grpShapeFont = new System.Windows.Forms.GroupBox();
			this.chkAnyFont = new System.Windows.Forms.CheckBox();
			this.lblLFontColor = new System.Windows.Forms.Label();
			this.lblLFontSize = new System.Windows.Forms.Label();
			this.lblLFontStyle = new System.Windows.Forms.Label();
			this.lblLFontName = new System.Windows.Forms.Label();
			this.lblFontName = new System.Windows.Forms.Label();
			this.lblFontStyle = new System.Windows.Forms.Label();
			this.lblFontSize = new System.Windows.Forms.Label();
			this.lblFontColor = new System.Windows.Forms.Label();
			this.cmboSourceShapeName = new System.Windows.Forms.ComboBox();
			this.lblLName = new System.Windows.Forms.Label();
			this.lblLColor = new System.Windows.Forms.Label();
			this.comboTargetShape = new System.Windows.Forms.ComboBox();
			this.lblTargetShape = new System.Windows.Forms.Label();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnReset = new System.Windows.Forms.Button();
			this.dgShapes = new System.Windows.Forms.DataGrid();
			this.grpShapeCtrl = new System.Windows.Forms.GroupBox();
			this.chkbxIsJoinSplit = new System.Windows.Forms.CheckBox();
			this.chkbxShouldExport = new System.Windows.Forms.CheckBox();
			this.chkbxIsReference = new System.Windows.Forms.CheckBox();
			this.chkbxIsDefault = new System.Windows.Forms.CheckBox();
			this.chkbxReadIn = new System.Windows.Forms.CheckBox();
			this.btnNew = new System.Windows.Forms.Button();
			this.grpSourceShape = new System.Windows.Forms.GroupBox();
			this.bAddVisioShape = new System.Windows.Forms.Button();
			this.bDelPattern = new System.Windows.Forms.Button();
			this.bBuildPS = new System.Windows.Forms.Button();
			this.tbSPattern = new System.Windows.Forms.TextBox();
			this.lblPattern = new System.Windows.Forms.Label();
			this.lblSImage = new System.Windows.Forms.Label();
			this.lblColor = new System.Windows.Forms.Label();
			this.btnChooseColor = new System.Windows.Forms.Button();
			this.btnEraseColor = new System.Windows.Forms.Button();
			this.pictureVisio = new System.Windows.Forms.PictureBox();
			this.grpRoundTrip = new System.Windows.Forms.GroupBox();
			this.ttTransforms = new System.Windows.Forms.ToolTip(this.components);
			this.btnAddWizard = new System.Windows.Forms.Button();
			this.btnShapeTrans = new System.Windows.Forms.Button();
			this.btnSwitchShapesFile = new System.Windows.Forms.Button();
			this.btnFileDescription = new System.Windows.Forms.Button();
			this.btnRemoveNode = new System.Windows.Forms.Button();
			this.panelEditZone = new System.Windows.Forms.Panel();
			this.grpAttributes = new System.Windows.Forms.GroupBox();
			this.chkboxPreDefine = new System.Windows.Forms.CheckBox();
			this.grpEdAttrCal = new System.Windows.Forms.Panel();
			this.dateTPMax = new System.Windows.Forms.DateTimePicker();
			this.dateTPMin = new System.Windows.Forms.DateTimePicker();
			this.dateTPDef = new System.Windows.Forms.DateTimePicker();
			this.lblAttrDef1 = new System.Windows.Forms.Label();
			this.lblAttrMax1 = new System.Windows.Forms.Label();
			this.lblAttrMin1 = new System.Windows.Forms.Label();
			this.pEdAttr = new System.Windows.Forms.Panel();
			this.tbAttrDefault = new System.Windows.Forms.TextBox();
			this.lblAttrDef = new System.Windows.Forms.Label();
			this.lblAttrMax = new System.Windows.Forms.Label();
			this.lblAttrMin = new System.Windows.Forms.Label();
			this.tbAttrMin = new System.Windows.Forms.TextBox();
			this.tbAttrMax = new System.Windows.Forms.TextBox();
			this.grpTargetXmlNode = new System.Windows.Forms.GroupBox();
			this.lblQMin = new System.Windows.Forms.Label();
			this.txtQMax = new System.Windows.Forms.TextBox();
			this.lblQMax = new System.Windows.Forms.Label();
			this.txtQMin = new System.Windows.Forms.TextBox();
			this.rbProcess = new System.Windows.Forms.RadioButton();
			this.rbFile = new System.Windows.Forms.RadioButton();
			this.tbTXmlNodeName = new System.Windows.Forms.TextBox();
			this.lblTXmlNodeName = new System.Windows.Forms.Label();
			this.grpAttrTranslations = new System.Windows.Forms.GroupBox();
			this.lblLang = new System.Windows.Forms.Label();
			this.lblAttrTranslation = new System.Windows.Forms.Label();
			this.cmboLangs = new System.Windows.Forms.ComboBox();
			this.tbAttrTrans = new System.Windows.Forms.TextBox();
			this.chkVisible = new System.Windows.Forms.CheckBox();
			this.chkEditable = new System.Windows.Forms.CheckBox();
			this.cmboType = new System.Windows.Forms.ComboBox();
			this.lblType = new System.Windows.Forms.Label();
			this.tbAttrName = new System.Windows.Forms.TextBox();
			this.lblAttrName = new System.Windows.Forms.Label();
			this.pBoolean = new System.Windows.Forms.Panel();
			this.rdbtnTrue = new System.Windows.Forms.RadioButton();
			this.rdbtnFalse = new System.Windows.Forms.RadioButton();
			this.lblDefBool = new System.Windows.Forms.Label();
			this.grpMappingWordDoc = new System.Windows.Forms.GroupBox();
			this.chkDocDefCR = new System.Windows.Forms.CheckBox();
			this.btnSaveDocDef = new System.Windows.Forms.Button();
			this.btnBrowseDocDef = new System.Windows.Forms.Button();
			this.lblDSName = new System.Windows.Forms.TextBox();
			this.lblDocDefName = new System.Windows.Forms.Label();
			this.rdbtnFlat = new System.Windows.Forms.RadioButton();
			this.rdbtnHier = new System.Windows.Forms.RadioButton();
			this.chkUpdateTOC = new System.Windows.Forms.CheckBox();
			this.btnLeft = new System.Windows.Forms.Button();
			this.btnMoveDown = new System.Windows.Forms.Button();
			this.btnMoveUp = new System.Windows.Forms.Button();
			this.grpDocDef = new System.Windows.Forms.GroupBox();
			this.chkBreak = new System.Windows.Forms.CheckBox();
			this.chkExport = new System.Windows.Forms.CheckBox();
			this.grpApplyTo = new System.Windows.Forms.GroupBox();
			this.chkTransition = new System.Windows.Forms.CheckBox();
			this.chkActivity = new System.Windows.Forms.CheckBox();
			this.chkProcess = new System.Windows.Forms.CheckBox();
			this.chkPackage = new System.Windows.Forms.CheckBox();
			this.lblNotes = new System.Windows.Forms.Label();
			this.txtNotes = new System.Windows.Forms.TextBox();
			this.btnBrowseDoc = new System.Windows.Forms.Button();
			this.lblDocName = new System.Windows.Forms.Label();
			this.txtDocName = new System.Windows.Forms.TextBox();
			this.grpTargetShape = new System.Windows.Forms.GroupBox();
			this.lblSourceType = new System.Windows.Forms.Label();
			this.comboAMSourceAttr = new System.Windows.Forms.ComboBox();
			this.lblAMSourceAttr = new System.Windows.Forms.Label();
			this.lblTImage = new System.Windows.Forms.Label();
			this.pictureTarget = new System.Windows.Forms.PictureBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.grpDataField = new System.Windows.Forms.GroupBox();
			this.chkIsArray = new System.Windows.Forms.CheckBox();
			this.comboDFDataType = new System.Windows.Forms.ComboBox();
			this.lblDFDataType = new System.Windows.Forms.Label();
			this.tbDFDescription = new System.Windows.Forms.TextBox();
			this.lblDesc = new System.Windows.Forms.Label();
			this.tbDFName = new System.Windows.Forms.TextBox();
			this.lblDFName = new System.Windows.Forms.Label();
			this.grpMappingThru = new System.Windows.Forms.GroupBox();
			this.lblTargetType = new System.Windows.Forms.Label();
			this.lblTargetVendor = new System.Windows.Forms.Label();
			this.comboPassThruVendor = new System.Windows.Forms.ComboBox();
			this.comboAMTargetAttr = new System.Windows.Forms.ComboBox();
			this.lblAMTargetAttr = new System.Windows.Forms.Label();
			this.lblAMTargetImg = new System.Windows.Forms.Label();
			this.pictureAMTarget = new System.Windows.Forms.PictureBox();
			this.lblAMTargetShape = new System.Windows.Forms.Label();
			this.comboAMTargetShape = new System.Windows.Forms.ComboBox();
			this.grpRegEx = new System.Windows.Forms.GroupBox();
			this.btnBuildPT = new System.Windows.Forms.Button();
			this.chkIsDef = new System.Windows.Forms.CheckBox();
			this.chkApplyPattern = new System.Windows.Forms.CheckBox();
			this.tbTPattern = new System.Windows.Forms.TextBox();
			this.lblTPattern = new System.Windows.Forms.Label();
			this.btnRight = new System.Windows.Forms.Button();
			this.panelDown = new System.Windows.Forms.Panel();
			this.tabCtlMappings = new System.Windows.Forms.TabControl();
			this.tabShapeMap = new System.Windows.Forms.TabPage();
			this.tabTextMap = new System.Windows.Forms.TabPage();
			this.dgTexts = new System.Windows.Forms.DataGrid();
			this.tabAttrMap = new System.Windows.Forms.TabPage();
			this.dgAttributes = new System.Windows.Forms.DataGrid();
			this.tabAttrMaping = new System.Windows.Forms.TabPage();
			this.dgAttrMapping = new System.Windows.Forms.DataGrid();
			this.tabDataFields = new System.Windows.Forms.TabPage();
			this.dgDataField = new System.Windows.Forms.DataGrid();
			this.tabDocDefinition = new System.Windows.Forms.TabPage();
			this.dgDocDef = new System.Windows.Forms.DataGrid();
			this.errProvTransforms = new System.Windows.Forms.ErrorProvider();
			this.grpShapeFont.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgShapes)).BeginInit();
			this.grpShapeCtrl.SuspendLayout();
			this.grpSourceShape.SuspendLayout();
			this.grpRoundTrip.SuspendLayout();
			this.panelEditZone.SuspendLayout();
			this.grpAttributes.SuspendLayout();
			this.grpEdAttrCal.SuspendLayout();
			this.pEdAttr.SuspendLayout();
			this.grpTargetXmlNode.SuspendLayout();
			this.grpAttrTranslations.SuspendLayout();
			this.pBoolean.SuspendLayout();
			this.grpMappingWordDoc.SuspendLayout();
			this.grpDocDef.SuspendLayout();
			this.grpApplyTo.SuspendLayout();
			this.grpTargetShape.SuspendLayout();
			this.grpDataField.SuspendLayout();
			this.grpMappingThru.SuspendLayout();
			this.grpRegEx.SuspendLayout();
			this.panelDown.SuspendLayout();
			this.tabCtlMappings.SuspendLayout();
			this.tabShapeMap.SuspendLayout();
			this.tabTextMap.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgTexts)).BeginInit();
			this.tabAttrMap.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgAttributes)).BeginInit();
			this.tabAttrMaping.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgAttrMapping)).BeginInit();
			this.tabDataFields.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgDataField)).BeginInit();
			this.tabDocDefinition.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgDocDef)).BeginInit();
			this.SuspendLayout();
			// 
			// btnHelp
			// 
			this.btnHelp.AccessibleDescription = "Help";
			this.btnHelp.AccessibleName = "Help";
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnHelp.Location = new System.Drawing.Point(696, 3);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 24);
			this.btnHelp.TabIndex = 23;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.AccessibleDescription = "Cancel";
			this.btnCancel.AccessibleName = "Cancel";
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(599, 4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 15;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.AccessibleDescription = "OK";
			this.btnOK.AccessibleName = "OK";
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(502, 4);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 14;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuItemFile});
			// 
			// mnuItemFile
			// 
			this.mnuItemFile.Index = 0;
			this.mnuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.mnuItemNew,
																						this.mnuItemMerge,
																						this.mnuItemOpen,
																						this.menuItem5,
																						this.mnuItemMode,
																						this.menuItem3,
																						this.mnuItemSave,
																						this.mnuItemSaveAs,
																						this.menuItem2,
																						this.mnuItemPrint,
																						this.mnuSepRecent});
			this.mnuItemFile.Text = "&File";
			// 
			// mnuItemNew
			// 
			this.mnuItemNew.Index = 0;
			this.mnuItemNew.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuItmNewEmpty,
																					   this.mnuFromCurrentSheet,
																					   this.mnuItmNewFromDisk,
																					   this.mnuItmNewFromList});
			this.mnuItemNew.Text = "&New";
			// 
			// mnuItmNewEmpty
			// 
			this.mnuItmNewEmpty.Index = 0;
			this.mnuItmNewEmpty.Text = "(&Empty File)";
			this.mnuItmNewEmpty.Click += new System.EventHandler(this.mnuItmNewEmpty_Click);
			// 
			// mnuFromCurrentSheet
			// 
			this.mnuFromCurrentSheet.Index = 1;
			this.mnuFromCurrentSheet.Text = "From &Current Document";
			this.mnuFromCurrentSheet.Click += new System.EventHandler(this.fromCurrentSheet_Click);
			// 
			// mnuItmNewFromDisk
			// 
			this.mnuItmNewFromDisk.Index = 2;
			this.mnuItmNewFromDisk.Text = "From &Disk";
			this.mnuItmNewFromDisk.Click += new System.EventHandler(this.mnuItmNewFromDisk_Click);
			// 
			// mnuItmNewFromList
			// 
			this.mnuItmNewFromList.Index = 3;
			this.mnuItmNewFromList.Text = "From &List";
			this.mnuItmNewFromList.Click += new System.EventHandler(this.mnuItmNewFromList_Click);
			// 
			// mnuItemMerge
			// 
			this.mnuItemMerge.Index = 1;
			this.mnuItemMerge.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mnuMergeCurrentSheet,
																						  this.mnuItmMergeFromDisk,
																						  this.mnuItmMergeFromList});
			this.mnuItemMerge.Text = "&Merge";
			// 
			// mnuMergeCurrentSheet
			// 
			this.mnuMergeCurrentSheet.Index = 0;
			this.mnuMergeCurrentSheet.Text = "From &Current Document";
			this.mnuMergeCurrentSheet.Click += new System.EventHandler(this.mergeCurrentSheet_Click);
			// 
			// mnuItmMergeFromDisk
			// 
			this.mnuItmMergeFromDisk.Index = 1;
			this.mnuItmMergeFromDisk.Text = "From &Disk";
			this.mnuItmMergeFromDisk.Click += new System.EventHandler(this.mnuItmMergeFromDisk_Click);
			// 
			// mnuItmMergeFromList
			// 
			this.mnuItmMergeFromList.Index = 2;
			this.mnuItmMergeFromList.Text = "From &List";
			this.mnuItmMergeFromList.Click += new System.EventHandler(this.mnuItmMergeFromList_Click);
			// 
			// mnuItemOpen
			// 
			this.mnuItemOpen.Index = 2;
			this.mnuItemOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.mnuItemOpen.Text = "&Open...";
			this.mnuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 3;
			this.menuItem5.Text = "-";
			// 
			// mnuItemMode
			// 
			this.mnuItemMode.Index = 4;
			this.mnuItemMode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.mnuItemExport,
																						 this.mnuItemImport});
			this.mnuItemMode.Text = "Mode";
			// 
			// mnuItemExport
			// 
			this.mnuItemExport.Index = 0;
			this.mnuItemExport.Text = "Export";
			this.mnuItemExport.Click += new System.EventHandler(this.mnuItemExport_Click);
			// 
			// mnuItemImport
			// 
			this.mnuItemImport.Index = 1;
			this.mnuItemImport.Text = "Import";
			this.mnuItemImport.Click += new System.EventHandler(this.mnuItemImport_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 5;
			this.menuItem3.Text = "-";
			// 
			// mnuItemSave
			// 
			this.mnuItemSave.Index = 6;
			this.mnuItemSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.mnuItemSave.Text = "&Save";
			this.mnuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
			// 
			// mnuItemSaveAs
			// 
			this.mnuItemSaveAs.Index = 7;
			this.mnuItemSaveAs.Text = "Save &As...";
			this.mnuItemSaveAs.Click += new System.EventHandler(this.menuItemSaveAs_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 8;
			this.menuItem2.Text = "-";
			// 
			// mnuItemPrint
			// 
			this.mnuItemPrint.Index = 9;
			this.mnuItemPrint.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.mnuItemPrint.Text = "&Print...";
			this.mnuItemPrint.Click += new System.EventHandler(this.menuItemPrint_Click);
			// 
			// mnuSepRecent
			// 
			this.mnuSepRecent.Index = 10;
			this.mnuSepRecent.Text = "-";
			this.mnuSepRecent.Visible = false;
			// 
			// btnSetFont
			// 
			this.btnSetFont.AccessibleDescription = "Set Font";
			this.btnSetFont.AccessibleName = "Set Font";
			this.btnSetFont.Location = new System.Drawing.Point(160, 24);
			this.btnSetFont.Name = "btnSetFont";
			this.btnSetFont.Size = new System.Drawing.Size(112, 20);
			this.btnSetFont.TabIndex = 19;
			this.btnSetFont.Text = "Pick Font";
			this.btnSetFont.Click += new System.EventHandler(this.btnSetFont_Click);
			// 
			// grpShapeFont
			// 
			this.grpShapeFont.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.chkAnyFont,
																						this.lblLFontColor,
																						this.lblLFontSize,
																						this.lblLFontStyle,
																						this.lblLFontName,
																						this.lblFontName,
																						this.lblFontStyle,
																						this.lblFontSize,
																						this.lblFontColor,
																						this.btnSetFont});
			this.grpShapeFont.Location = new System.Drawing.Point(304, 70);
			this.grpShapeFont.Name = "grpShapeFont";
			this.grpShapeFont.Size = new System.Drawing.Size(392, 128);
			this.grpShapeFont.TabIndex = 16;
			this.grpShapeFont.TabStop = false;
			this.grpShapeFont.Text = "Font ";
			// 
			// chkAnyFont
			// 
			this.chkAnyFont.Location = new System.Drawing.Point(18, 24);
			this.chkAnyFont.Name = "chkAnyFont";
			this.chkAnyFont.Size = new System.Drawing.Size(142, 24);
			this.chkAnyFont.TabIndex = 45;
			this.chkAnyFont.Text = "Any Font";
			this.chkAnyFont.CheckedChanged += new System.EventHandler(this.ckAnyFont_CheckedChanged);
			// 
			// lblLFontColor
			// 
			this.lblLFontColor.Location = new System.Drawing.Point(275, 92);
			this.lblLFontColor.Name = "lblLFontColor";
			this.lblLFontColor.Size = new System.Drawing.Size(45, 16);
			this.lblLFontColor.TabIndex = 26;
			this.lblLFontColor.Text = "Color";
			this.lblLFontColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLFontSize
			// 
			this.lblLFontSize.Location = new System.Drawing.Point(193, 92);
			this.lblLFontSize.Name = "lblLFontSize";
			this.lblLFontSize.Size = new System.Drawing.Size(47, 16);
			this.lblLFontSize.TabIndex = 17;
			this.lblLFontSize.Text = "Size";
			this.lblLFontSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLFontStyle
			// 
			this.lblLFontStyle.Location = new System.Drawing.Point(8, 92);
			this.lblLFontStyle.Name = "lblLFontStyle";
			this.lblLFontStyle.Size = new System.Drawing.Size(56, 16);
			this.lblLFontStyle.TabIndex = 16;
			this.lblLFontStyle.Text = "Style";
			this.lblLFontStyle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLFontName
			// 
			this.lblLFontName.Location = new System.Drawing.Point(8, 62);
			this.lblLFontName.Name = "lblLFontName";
			this.lblLFontName.Size = new System.Drawing.Size(56, 16);
			this.lblLFontName.TabIndex = 15;
			this.lblLFontName.Text = "Name";
			this.lblLFontName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblFontName
			// 
			this.lblFontName.BackColor = System.Drawing.Color.White;
			this.lblFontName.Location = new System.Drawing.Point(72, 62);
			this.lblFontName.Name = "lblFontName";
			this.lblFontName.Size = new System.Drawing.Size(312, 16);
			this.lblFontName.TabIndex = 44;
			this.lblFontName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblFontStyle
			// 
			this.lblFontStyle.BackColor = System.Drawing.Color.White;
			this.lblFontStyle.Location = new System.Drawing.Point(72, 92);
			this.lblFontStyle.Name = "lblFontStyle";
			this.lblFontStyle.Size = new System.Drawing.Size(120, 28);
			this.lblFontStyle.TabIndex = 16;
			this.lblFontStyle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblFontSize
			// 
			this.lblFontSize.BackColor = System.Drawing.Color.White;
			this.lblFontSize.Location = new System.Drawing.Point(240, 92);
			this.lblFontSize.Name = "lblFontSize";
			this.lblFontSize.Size = new System.Drawing.Size(32, 16);
			this.lblFontSize.TabIndex = 17;
			this.lblFontSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblFontColor
			// 
			this.lblFontColor.AccessibleDescription = "Font Color";
			this.lblFontColor.AccessibleName = "Font Color";
			this.lblFontColor.BackColor = System.Drawing.Color.White;
			this.lblFontColor.Location = new System.Drawing.Point(320, 92);
			this.lblFontColor.Name = "lblFontColor";
			this.lblFontColor.Size = new System.Drawing.Size(64, 16);
			this.lblFontColor.TabIndex = 18;
			this.lblFontColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmboSourceShapeName
			// 
			this.cmboSourceShapeName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmboSourceShapeName.Location = new System.Drawing.Point(88, 20);
			this.cmboSourceShapeName.Name = "cmboSourceShapeName";
			this.cmboSourceShapeName.Size = new System.Drawing.Size(192, 21);
			this.cmboSourceShapeName.TabIndex = 7;
			this.cmboSourceShapeName.SelectedIndexChanged += new System.EventHandler(this.cmboSourceShapeName_SelectedIndexChanged);
			// 
			// lblLName
			// 
			this.lblLName.Location = new System.Drawing.Point(16, 22);
			this.lblLName.Name = "lblLName";
			this.lblLName.Size = new System.Drawing.Size(56, 16);
			this.lblLName.TabIndex = 30;
			this.lblLName.Text = "Name";
			this.lblLName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLColor
			// 
			this.lblLColor.Location = new System.Drawing.Point(16, 40);
			this.lblLColor.Name = "lblLColor";
			this.lblLColor.Size = new System.Drawing.Size(72, 24);
			this.lblLColor.TabIndex = 31;
			this.lblLColor.Text = "Color";
			this.lblLColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboTargetShape
			// 
			this.comboTargetShape.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboTargetShape.Location = new System.Drawing.Point(88, 21);
			this.comboTargetShape.Name = "comboTargetShape";
			this.comboTargetShape.Size = new System.Drawing.Size(192, 21);
			this.comboTargetShape.TabIndex = 2;
			this.comboTargetShape.SelectedIndexChanged += new System.EventHandler(this.comboTargetShape_SelectedIndexChanged);
			// 
			// lblTargetShape
			// 
			this.lblTargetShape.Location = new System.Drawing.Point(18, 24);
			this.lblTargetShape.Name = "lblTargetShape";
			this.lblTargetShape.Size = new System.Drawing.Size(64, 16);
			this.lblTargetShape.TabIndex = 29;
			this.lblTargetShape.Text = "Name";
			this.lblTargetShape.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnRemove
			// 
			this.btnRemove.AccessibleDescription = "Clear";
			this.btnRemove.AccessibleName = "Clear";
			this.btnRemove.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnRemove.Location = new System.Drawing.Point(6, 48);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(63, 32);
			this.btnRemove.TabIndex = 17;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnReset
			// 
			this.btnReset.AccessibleDescription = "Reset";
			this.btnReset.AccessibleName = "Reset";
			this.btnReset.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnReset.Location = new System.Drawing.Point(6, 88);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(63, 32);
			this.btnReset.TabIndex = 16;
			this.btnReset.Text = "Reset";
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// dgShapes
			// 
			this.dgShapes.AllowNavigation = false;
			this.dgShapes.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgShapes.DataMember = "";
			this.dgShapes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgShapes.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgShapes.Location = new System.Drawing.Point(0, 0);
			this.dgShapes.Name = "dgShapes";
			this.dgShapes.Size = new System.Drawing.Size(774, 213);
			this.dgShapes.TabIndex = 20;
			this.dgShapes.Resize += new System.EventHandler(this.dgShapes_Resize);
			this.dgShapes.Click += new System.EventHandler(this.dgShapes_Click);
			this.dgShapes.DoubleClick += new System.EventHandler(this.dgShapes_DoubleClick);
			// 
			// grpShapeCtrl
			// 
			this.grpShapeCtrl.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.chkbxIsJoinSplit,
																					   this.chkbxShouldExport,
																					   this.chkbxIsReference,
																					   this.chkbxIsDefault});
			this.grpShapeCtrl.Location = new System.Drawing.Point(8, 70);
			this.grpShapeCtrl.Name = "grpShapeCtrl";
			this.grpShapeCtrl.Size = new System.Drawing.Size(288, 90);
			this.grpShapeCtrl.TabIndex = 10;
			this.grpShapeCtrl.TabStop = false;
			this.grpShapeCtrl.Text = "Control";
			// 
			// chkbxIsJoinSplit
			// 
			this.chkbxIsJoinSplit.Location = new System.Drawing.Point(208, 16);
			this.chkbxIsJoinSplit.Name = "chkbxIsJoinSplit";
			this.chkbxIsJoinSplit.Size = new System.Drawing.Size(72, 16);
			this.chkbxIsJoinSplit.TabIndex = 15;
			this.chkbxIsJoinSplit.Text = "Allow Many Input Many Output Connections";
			this.chkbxIsJoinSplit.Visible = false;
			// 
			// chkbxShouldExport
			// 
			this.chkbxShouldExport.Location = new System.Drawing.Point(16, 20);
			this.chkbxShouldExport.Name = "chkbxShouldExport";
			this.chkbxShouldExport.Size = new System.Drawing.Size(160, 16);
			this.chkbxShouldExport.TabIndex = 11;
			this.chkbxShouldExport.Text = "Export this shape";
			// 
			// chkbxIsReference
			// 
			this.chkbxIsReference.Location = new System.Drawing.Point(16, 43);
			this.chkbxIsReference.Name = "chkbxIsReference";
			this.chkbxIsReference.Size = new System.Drawing.Size(176, 16);
			this.chkbxIsReference.TabIndex = 13;
			this.chkbxIsReference.Text = "Is an ON/OFF page reference";
			this.chkbxIsReference.Click += new System.EventHandler(this.chkbxIsReference_Click);
			// 
			// chkbxIsDefault
			// 
			this.chkbxIsDefault.Location = new System.Drawing.Point(16, 66);
			this.chkbxIsDefault.Name = "chkbxIsDefault";
			this.chkbxIsDefault.Size = new System.Drawing.Size(176, 16);
			this.chkbxIsDefault.TabIndex = 14;
			this.chkbxIsDefault.Text = "Is Default shape";
			// 
			// chkbxReadIn
			// 
			this.chkbxReadIn.Location = new System.Drawing.Point(16, 16);
			this.chkbxReadIn.Name = "chkbxReadIn";
			this.chkbxReadIn.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkbxReadIn.Size = new System.Drawing.Size(240, 16);
			this.chkbxReadIn.TabIndex = 16;
			this.chkbxReadIn.Text = "Read In Target Shape";
			// 
			// btnNew
			// 
			this.btnNew.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnNew.Location = new System.Drawing.Point(6, 8);
			this.btnNew.Name = "btnNew";
			this.btnNew.Size = new System.Drawing.Size(63, 32);
			this.btnNew.TabIndex = 1;
			this.btnNew.Text = "New";
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// grpSourceShape
			// 
			this.grpSourceShape.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.bAddVisioShape,
																						 this.bDelPattern,
																						 this.bBuildPS,
																						 this.tbSPattern,
																						 this.lblPattern,
																						 this.lblSImage,
																						 this.lblLName,
																						 this.lblLColor,
																						 this.grpShapeCtrl,
																						 this.cmboSourceShapeName,
																						 this.lblColor,
																						 this.btnChooseColor,
																						 this.btnEraseColor,
																						 this.grpShapeFont,
																						 this.pictureVisio,
																						 this.grpRoundTrip});
			this.grpSourceShape.Location = new System.Drawing.Point(72, 75);
			this.grpSourceShape.Name = "grpSourceShape";
			this.grpSourceShape.Size = new System.Drawing.Size(704, 205);
			this.grpSourceShape.TabIndex = 6;
			this.grpSourceShape.TabStop = false;
			this.grpSourceShape.Text = "Visio Shape";
			// 
			// bAddVisioShape
			// 
			this.bAddVisioShape.Image = ((System.Drawing.Image)(resources.GetObject("bAddVisioShape.Image")));
			this.bAddVisioShape.Location = new System.Drawing.Point(280, 22);
			this.bAddVisioShape.Name = "bAddVisioShape";
			this.bAddVisioShape.Size = new System.Drawing.Size(16, 16);
			this.bAddVisioShape.TabIndex = 39;
			this.bAddVisioShape.Click += new System.EventHandler(this.bAddVisioShape_Click);
			// 
			// bDelPattern
			// 
			this.bDelPattern.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.bDelPattern.Location = new System.Drawing.Point(520, 46);
			this.bDelPattern.Name = "bDelPattern";
			this.bDelPattern.Size = new System.Drawing.Size(20, 20);
			this.bDelPattern.TabIndex = 37;
			this.bDelPattern.Text = "X";
			this.bDelPattern.Click += new System.EventHandler(this.bDelPattern_Click);
			// 
			// bBuildPS
			// 
			this.bBuildPS.Location = new System.Drawing.Point(473, 46);
			this.bBuildPS.Name = "bBuildPS";
			this.bBuildPS.Size = new System.Drawing.Size(40, 20);
			this.bBuildPS.TabIndex = 36;
			this.bBuildPS.Text = "Build";
			this.bBuildPS.Click += new System.EventHandler(this.bBuildPS_Click);
			// 
			// tbSPattern
			// 
			this.tbSPattern.Location = new System.Drawing.Point(472, 20);
			this.tbSPattern.Name = "tbSPattern";
			this.tbSPattern.Size = new System.Drawing.Size(216, 20);
			this.tbSPattern.TabIndex = 35;
			this.tbSPattern.Text = "";
			// 
			// lblPattern
			// 
			this.lblPattern.Location = new System.Drawing.Point(416, 16);
			this.lblPattern.Name = "lblPattern";
			this.lblPattern.Size = new System.Drawing.Size(56, 48);
			this.lblPattern.TabIndex = 34;
			this.lblPattern.Text = "Text Mapping";
			// 
			// lblSImage
			// 
			this.lblSImage.Location = new System.Drawing.Point(312, 22);
			this.lblSImage.Name = "lblSImage";
			this.lblSImage.Size = new System.Drawing.Size(48, 16);
			this.lblSImage.TabIndex = 33;
			this.lblSImage.Text = "Image";
			// 
			// lblColor
			// 
			this.lblColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblColor.Location = new System.Drawing.Point(88, 46);
			this.lblColor.Name = "lblColor";
			this.lblColor.Size = new System.Drawing.Size(144, 16);
			this.lblColor.TabIndex = 28;
			this.lblColor.Click += new System.EventHandler(this.lblColor_Click);
			// 
			// btnChooseColor
			// 
			this.btnChooseColor.Location = new System.Drawing.Point(239, 46);
			this.btnChooseColor.Name = "btnChooseColor";
			this.btnChooseColor.Size = new System.Drawing.Size(24, 16);
			this.btnChooseColor.TabIndex = 8;
			this.btnChooseColor.Text = "...";
			this.btnChooseColor.Click += new System.EventHandler(this.btnChooseColor_Click);
			// 
			// btnEraseColor
			// 
			this.btnEraseColor.Image = ((System.Drawing.Image)(resources.GetObject("btnEraseColor.Image")));
			this.btnEraseColor.Location = new System.Drawing.Point(271, 46);
			this.btnEraseColor.Name = "btnEraseColor";
			this.btnEraseColor.Size = new System.Drawing.Size(24, 16);
			this.btnEraseColor.TabIndex = 9;
			this.btnEraseColor.Click += new System.EventHandler(this.btnEraseColor_Click);
			// 
			// pictureVisio
			// 
			this.pictureVisio.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureVisio.Location = new System.Drawing.Point(360, 15);
			this.pictureVisio.Name = "pictureVisio";
			this.pictureVisio.Size = new System.Drawing.Size(54, 54);
			this.pictureVisio.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureVisio.TabIndex = 32;
			this.pictureVisio.TabStop = false;
			// 
			// grpRoundTrip
			// 
			this.grpRoundTrip.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.chkbxReadIn});
			this.grpRoundTrip.Location = new System.Drawing.Point(8, 160);
			this.grpRoundTrip.Name = "grpRoundTrip";
			this.grpRoundTrip.Size = new System.Drawing.Size(288, 40);
			this.grpRoundTrip.TabIndex = 38;
			this.grpRoundTrip.TabStop = false;
			this.grpRoundTrip.Text = "Round Trip";
			// 
			// btnAddWizard
			// 
			this.btnAddWizard.Image = ((System.Drawing.Image)(resources.GetObject("btnAddWizard.Image")));
			this.btnAddWizard.Location = new System.Drawing.Point(88, 48);
			this.btnAddWizard.Name = "btnAddWizard";
			this.btnAddWizard.Size = new System.Drawing.Size(16, 16);
			this.btnAddWizard.TabIndex = 4;
			this.ttTransforms.SetToolTip(this.btnAddWizard, "Add Engine Shape");
			this.btnAddWizard.Click += new System.EventHandler(this.btnAddWizard_Click);
			// 
			// btnShapeTrans
			// 
			this.btnShapeTrans.Image = ((System.Drawing.Image)(resources.GetObject("btnShapeTrans.Image")));
			this.btnShapeTrans.Location = new System.Drawing.Point(136, 48);
			this.btnShapeTrans.Name = "btnShapeTrans";
			this.btnShapeTrans.Size = new System.Drawing.Size(16, 16);
			this.btnShapeTrans.TabIndex = 32;
			this.ttTransforms.SetToolTip(this.btnShapeTrans, "Add Engine Shape");
			this.btnShapeTrans.Click += new System.EventHandler(this.btnShapeTrans_Click);
			// 
			// btnSwitchShapesFile
			// 
			this.btnSwitchShapesFile.Image = ((System.Drawing.Image)(resources.GetObject("btnSwitchShapesFile.Image")));
			this.btnSwitchShapesFile.Location = new System.Drawing.Point(264, 48);
			this.btnSwitchShapesFile.Name = "btnSwitchShapesFile";
			this.btnSwitchShapesFile.Size = new System.Drawing.Size(16, 16);
			this.btnSwitchShapesFile.TabIndex = 39;
			this.btnSwitchShapesFile.Text = "..";
			this.ttTransforms.SetToolTip(this.btnSwitchShapesFile, "Add Engine Shape");
			this.btnSwitchShapesFile.Click += new System.EventHandler(this.btnSwitchShapesFile_Click);
			// 
			// btnFileDescription
			// 
			this.btnFileDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnFileDescription.Location = new System.Drawing.Point(304, 4);
			this.btnFileDescription.Name = "btnFileDescription";
			this.btnFileDescription.Size = new System.Drawing.Size(176, 24);
			this.btnFileDescription.TabIndex = 22;
			this.btnFileDescription.Text = "File Description";
			this.btnFileDescription.Click += new System.EventHandler(this.btnFileDescription_Click);
			// 
			// btnRemoveNode
			// 
			this.btnRemoveNode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnRemoveNode.Location = new System.Drawing.Point(112, 48);
			this.btnRemoveNode.Name = "btnRemoveNode";
			this.btnRemoveNode.Size = new System.Drawing.Size(16, 16);
			this.btnRemoveNode.TabIndex = 5;
			this.btnRemoveNode.Text = "X";
			this.btnRemoveNode.Click += new System.EventHandler(this.btnRemoveNode_Click);
			// 
			// panelEditZone
			// 
			this.panelEditZone.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.grpDocDef,
																						this.grpMappingWordDoc,
																						this.btnLeft,
																						this.btnMoveDown,
																						this.btnMoveUp,
																						this.grpTargetShape,
																						this.btnSave,
																						this.btnRemove,
																						this.btnReset,
																						this.btnNew,
																						this.grpDataField,
																						this.grpMappingThru,
																						this.grpRegEx,
																						this.btnRight,
																						this.grpSourceShape,
																						this.grpAttributes});
			this.panelEditZone.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelEditZone.Location = new System.Drawing.Point(0, 239);
			this.panelEditZone.Name = "panelEditZone";
			this.panelEditZone.Size = new System.Drawing.Size(782, 288);
			this.panelEditZone.TabIndex = 1;
			// 
			// grpAttributes
			// 
			this.grpAttributes.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.chkboxPreDefine,
																						this.grpEdAttrCal,
																						this.pEdAttr,
																						this.grpTargetXmlNode,
																						this.grpAttrTranslations,
																						this.chkVisible,
																						this.chkEditable,
																						this.cmboType,
																						this.lblType,
																						this.tbAttrName,
																						this.lblAttrName,
																						this.pBoolean});
			this.grpAttributes.Location = new System.Drawing.Point(72, 75);
			this.grpAttributes.Name = "grpAttributes";
			this.grpAttributes.Size = new System.Drawing.Size(704, 205);
			this.grpAttributes.TabIndex = 38;
			this.grpAttributes.TabStop = false;
			this.grpAttributes.Text = "Attribute";
			// 
			// chkboxPreDefine
			// 
			this.chkboxPreDefine.Location = new System.Drawing.Point(224, 160);
			this.chkboxPreDefine.Name = "chkboxPreDefine";
			this.chkboxPreDefine.Size = new System.Drawing.Size(80, 24);
			this.chkboxPreDefine.TabIndex = 24;
			this.chkboxPreDefine.Text = "Pre-Define";
			// 
			// grpEdAttrCal
			// 
			this.grpEdAttrCal.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.dateTPMax,
																					   this.dateTPMin,
																					   this.dateTPDef,
																					   this.lblAttrDef1,
																					   this.lblAttrMax1,
																					   this.lblAttrMin1});
			this.grpEdAttrCal.Location = new System.Drawing.Point(8, 72);
			this.grpEdAttrCal.Name = "grpEdAttrCal";
			this.grpEdAttrCal.Size = new System.Drawing.Size(240, 82);
			this.grpEdAttrCal.TabIndex = 20;
			// 
			// dateTPMax
			// 
			this.dateTPMax.CustomFormat = "";
			this.dateTPMax.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTPMax.Location = new System.Drawing.Point(72, 56);
			this.dateTPMax.Name = "dateTPMax";
			this.dateTPMax.Size = new System.Drawing.Size(136, 20);
			this.dateTPMax.TabIndex = 14;
			this.dateTPMax.ValueChanged += new System.EventHandler(this.dateTPMax_ValueChanged);
			this.dateTPMax.DropDown += new System.EventHandler(TelveBex.Utility.Utilities.vcDTP1_DropDown);
			// 
			// dateTPMin
			// 
			this.dateTPMin.CustomFormat = "";
			this.dateTPMin.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTPMin.Location = new System.Drawing.Point(72, 32);
			this.dateTPMin.Name = "dateTPMin";
			this.dateTPMin.Size = new System.Drawing.Size(136, 20);
			this.dateTPMin.TabIndex = 13;
			this.dateTPMin.ValueChanged += new System.EventHandler(this.dateTPMin_ValueChanged);
			this.dateTPMin.DropDown += new System.EventHandler(TelveBex.Utility.Utilities.vcDTP1_DropDown);
			// 
			// dateTPDef
			// 
			this.dateTPDef.CustomFormat = "";
			this.dateTPDef.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTPDef.Location = new System.Drawing.Point(72, 8);
			this.dateTPDef.Name = "dateTPDef";
			this.dateTPDef.Size = new System.Drawing.Size(136, 20);
			this.dateTPDef.TabIndex = 12;
			this.dateTPDef.DropDown += new System.EventHandler(TelveBex.Utility.Utilities.vcDTP1_DropDown);
			// 
			// lblAttrDef1
			// 
			this.lblAttrDef1.Location = new System.Drawing.Point(0, 12);
			this.lblAttrDef1.Name = "lblAttrDef1";
			this.lblAttrDef1.Size = new System.Drawing.Size(56, 16);
			this.lblAttrDef1.TabIndex = 9;
			this.lblAttrDef1.Text = "Default";
			// 
			// lblAttrMax1
			// 
			this.lblAttrMax1.Location = new System.Drawing.Point(0, 61);
			this.lblAttrMax1.Name = "lblAttrMax1";
			this.lblAttrMax1.Size = new System.Drawing.Size(64, 16);
			this.lblAttrMax1.TabIndex = 11;
			this.lblAttrMax1.Text = "Maximum";
			// 
			// lblAttrMin1
			// 
			this.lblAttrMin1.Location = new System.Drawing.Point(0, 34);
			this.lblAttrMin1.Name = "lblAttrMin1";
			this.lblAttrMin1.Size = new System.Drawing.Size(64, 16);
			this.lblAttrMin1.TabIndex = 9;
			this.lblAttrMin1.Text = "Minimum";
			// 
			// pEdAttr
			// 
			this.pEdAttr.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.tbAttrDefault,
																				  this.lblAttrDef,
																				  this.lblAttrMax,
																				  this.lblAttrMin,
																				  this.tbAttrMin,
																				  this.tbAttrMax});
			this.pEdAttr.Location = new System.Drawing.Point(8, 72);
			this.pEdAttr.Name = "pEdAttr";
			this.pEdAttr.Size = new System.Drawing.Size(232, 82);
			this.pEdAttr.TabIndex = 19;
			// 
			// tbAttrDefault
			// 
			this.tbAttrDefault.Location = new System.Drawing.Point(72, 8);
			this.tbAttrDefault.Name = "tbAttrDefault";
			this.tbAttrDefault.Size = new System.Drawing.Size(136, 20);
			this.tbAttrDefault.TabIndex = 5;
			this.tbAttrDefault.Text = "";
			this.tbAttrDefault.Validated += new System.EventHandler(this.tbAttrDefault_Validated);
			// 
			// lblAttrDef
			// 
			this.lblAttrDef.Location = new System.Drawing.Point(0, 12);
			this.lblAttrDef.Name = "lblAttrDef";
			this.lblAttrDef.Size = new System.Drawing.Size(56, 16);
			this.lblAttrDef.TabIndex = 9;
			this.lblAttrDef.Text = "Default";
			// 
			// lblAttrMax
			// 
			this.lblAttrMax.Location = new System.Drawing.Point(0, 61);
			this.lblAttrMax.Name = "lblAttrMax";
			this.lblAttrMax.Size = new System.Drawing.Size(64, 16);
			this.lblAttrMax.TabIndex = 11;
			this.lblAttrMax.Text = "Maximum";
			// 
			// lblAttrMin
			// 
			this.lblAttrMin.Location = new System.Drawing.Point(0, 34);
			this.lblAttrMin.Name = "lblAttrMin";
			this.lblAttrMin.Size = new System.Drawing.Size(64, 16);
			this.lblAttrMin.TabIndex = 9;
			this.lblAttrMin.Text = "Minimum";
			// 
			// tbAttrMin
			// 
			this.tbAttrMin.Location = new System.Drawing.Point(72, 32);
			this.tbAttrMin.Name = "tbAttrMin";
			this.tbAttrMin.Size = new System.Drawing.Size(136, 20);
			this.tbAttrMin.TabIndex = 6;
			this.tbAttrMin.Text = "";
			this.tbAttrMin.Validated += new System.EventHandler(this.tbAttrMin_Validated);
			// 
			// tbAttrMax
			// 
			this.tbAttrMax.Location = new System.Drawing.Point(72, 56);
			this.tbAttrMax.Name = "tbAttrMax";
			this.tbAttrMax.Size = new System.Drawing.Size(136, 20);
			this.tbAttrMax.TabIndex = 7;
			this.tbAttrMax.Text = "";
			this.tbAttrMax.Validated += new System.EventHandler(this.tbAttrMax_Validated);
			// 
			// grpTargetXmlNode
			// 
			this.grpTargetXmlNode.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.lblQMin,
																						   this.txtQMax,
																						   this.lblQMax,
																						   this.txtQMin,
																						   this.rbProcess,
																						   this.rbFile,
																						   this.tbTXmlNodeName,
																						   this.lblTXmlNodeName});
			this.grpTargetXmlNode.Location = new System.Drawing.Point(320, 8);
			this.grpTargetXmlNode.Name = "grpTargetXmlNode";
			this.grpTargetXmlNode.Size = new System.Drawing.Size(376, 120);
			this.grpTargetXmlNode.TabIndex = 22;
			this.grpTargetXmlNode.TabStop = false;
			// 
			// lblQMin
			// 
			this.lblQMin.Location = new System.Drawing.Point(8, 56);
			this.lblQMin.Name = "lblQMin";
			this.lblQMin.Size = new System.Drawing.Size(120, 24);
			this.lblQMin.TabIndex = 17;
			this.lblQMin.Text = "Quantity Minimum";
			// 
			// txtQMax
			// 
			this.txtQMax.Location = new System.Drawing.Point(130, 88);
			this.txtQMax.Name = "txtQMax";
			this.txtQMax.Size = new System.Drawing.Size(94, 20);
			this.txtQMax.TabIndex = 18;
			this.txtQMax.Text = "";
			// 
			// lblQMax
			// 
			this.lblQMax.Location = new System.Drawing.Point(8, 88);
			this.lblQMax.Name = "lblQMax";
			this.lblQMax.Size = new System.Drawing.Size(120, 28);
			this.lblQMax.TabIndex = 15;
			this.lblQMax.Text = "Quantity Maximum";
			// 
			// txtQMin
			// 
			this.txtQMin.Location = new System.Drawing.Point(130, 58);
			this.txtQMin.Name = "txtQMin";
			this.txtQMin.Size = new System.Drawing.Size(94, 20);
			this.txtQMin.TabIndex = 16;
			this.txtQMin.Text = "";
			// 
			// rbProcess
			// 
			this.rbProcess.Enabled = false;
			this.rbProcess.Location = new System.Drawing.Point(235, 40);
			this.rbProcess.Name = "rbProcess";
			this.rbProcess.Size = new System.Drawing.Size(120, 16);
			this.rbProcess.TabIndex = 12;
			this.rbProcess.Text = "Process";
			this.rbProcess.Visible = false;
			// 
			// rbFile
			// 
			this.rbFile.Checked = true;
			this.rbFile.Enabled = false;
			this.rbFile.Location = new System.Drawing.Point(130, 40);
			this.rbFile.Name = "rbFile";
			this.rbFile.Size = new System.Drawing.Size(104, 16);
			this.rbFile.TabIndex = 11;
			this.rbFile.TabStop = true;
			this.rbFile.Text = "File";
			this.rbFile.Visible = false;
			// 
			// tbTXmlNodeName
			// 
			this.tbTXmlNodeName.Location = new System.Drawing.Point(130, 16);
			this.tbTXmlNodeName.Name = "tbTXmlNodeName";
			this.tbTXmlNodeName.Size = new System.Drawing.Size(200, 20);
			this.tbTXmlNodeName.TabIndex = 10;
			this.tbTXmlNodeName.Text = "";
			this.tbTXmlNodeName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbTXmlNodeName_KeyPress);
			// 
			// lblTXmlNodeName
			// 
			this.lblTXmlNodeName.Location = new System.Drawing.Point(8, 16);
			this.lblTXmlNodeName.Name = "lblTXmlNodeName";
			this.lblTXmlNodeName.Size = new System.Drawing.Size(128, 30);
			this.lblTXmlNodeName.TabIndex = 2;
			this.lblTXmlNodeName.Text = "Target XML Node Attribute Name";
			// 
			// grpAttrTranslations
			// 
			this.grpAttrTranslations.Controls.AddRange(new System.Windows.Forms.Control[] {
																							  this.lblLang,
																							  this.lblAttrTranslation,
																							  this.cmboLangs,
																							  this.tbAttrTrans});
			this.grpAttrTranslations.Location = new System.Drawing.Point(320, 128);
			this.grpAttrTranslations.Name = "grpAttrTranslations";
			this.grpAttrTranslations.Size = new System.Drawing.Size(376, 72);
			this.grpAttrTranslations.TabIndex = 21;
			this.grpAttrTranslations.TabStop = false;
			this.grpAttrTranslations.Text = "Translation";
			// 
			// lblLang
			// 
			this.lblLang.Location = new System.Drawing.Point(16, 16);
			this.lblLang.Name = "lblLang";
			this.lblLang.Size = new System.Drawing.Size(80, 16);
			this.lblLang.TabIndex = 15;
			this.lblLang.Text = "Language";
			// 
			// lblAttrTranslation
			// 
			this.lblAttrTranslation.Location = new System.Drawing.Point(16, 45);
			this.lblAttrTranslation.Name = "lblAttrTranslation";
			this.lblAttrTranslation.Size = new System.Drawing.Size(72, 16);
			this.lblAttrTranslation.TabIndex = 13;
			this.lblAttrTranslation.Text = "Text";
			// 
			// cmboLangs
			// 
			this.cmboLangs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmboLangs.Location = new System.Drawing.Point(96, 18);
			this.cmboLangs.Name = "cmboLangs";
			this.cmboLangs.Size = new System.Drawing.Size(121, 21);
			this.cmboLangs.TabIndex = 16;
			this.cmboLangs.SelectedIndexChanged += new System.EventHandler(this.cmboLangs_SelectedIndexChanged);
			// 
			// tbAttrTrans
			// 
			this.tbAttrTrans.Location = new System.Drawing.Point(96, 45);
			this.tbAttrTrans.Name = "tbAttrTrans";
			this.tbAttrTrans.Size = new System.Drawing.Size(240, 20);
			this.tbAttrTrans.TabIndex = 14;
			this.tbAttrTrans.Text = "";
			this.tbAttrTrans.TextChanged += new System.EventHandler(this.tbAttrTrans_TextChanged);
			// 
			// chkVisible
			// 
			this.chkVisible.Location = new System.Drawing.Point(8, 180);
			this.chkVisible.Name = "chkVisible";
			this.chkVisible.Size = new System.Drawing.Size(192, 16);
			this.chkVisible.TabIndex = 9;
			this.chkVisible.Text = "Visible";
			// 
			// chkEditable
			// 
			this.chkEditable.Location = new System.Drawing.Point(8, 158);
			this.chkEditable.Name = "chkEditable";
			this.chkEditable.Size = new System.Drawing.Size(192, 16);
			this.chkEditable.TabIndex = 8;
			this.chkEditable.Text = "Editable";
			// 
			// cmboType
			// 
			this.cmboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmboType.Location = new System.Drawing.Point(80, 42);
			this.cmboType.Name = "cmboType";
			this.cmboType.Size = new System.Drawing.Size(136, 21);
			this.cmboType.TabIndex = 4;
			this.cmboType.SelectedIndexChanged += new System.EventHandler(this.cmboType_SelectedIndexChanged);
			// 
			// lblType
			// 
			this.lblType.Location = new System.Drawing.Point(8, 42);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(54, 16);
			this.lblType.TabIndex = 4;
			this.lblType.Text = "Type";
			// 
			// tbAttrName
			// 
			this.tbAttrName.Location = new System.Drawing.Point(80, 19);
			this.tbAttrName.Name = "tbAttrName";
			this.tbAttrName.Size = new System.Drawing.Size(216, 20);
			this.tbAttrName.TabIndex = 3;
			this.tbAttrName.Text = "";
			// 
			// lblAttrName
			// 
			this.lblAttrName.Location = new System.Drawing.Point(8, 19);
			this.lblAttrName.Name = "lblAttrName";
			this.lblAttrName.Size = new System.Drawing.Size(64, 16);
			this.lblAttrName.TabIndex = 0;
			this.lblAttrName.Text = "Name";
			// 
			// pBoolean
			// 
			this.pBoolean.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.rdbtnTrue,
																				   this.rdbtnFalse,
																				   this.lblDefBool});
			this.pBoolean.Location = new System.Drawing.Point(8, 72);
			this.pBoolean.Name = "pBoolean";
			this.pBoolean.Size = new System.Drawing.Size(272, 40);
			this.pBoolean.TabIndex = 23;
			// 
			// rdbtnTrue
			// 
			this.rdbtnTrue.Location = new System.Drawing.Point(160, 8);
			this.rdbtnTrue.Name = "rdbtnTrue";
			this.rdbtnTrue.Size = new System.Drawing.Size(72, 24);
			this.rdbtnTrue.TabIndex = 12;
			this.rdbtnTrue.Text = "True";
			// 
			// rdbtnFalse
			// 
			this.rdbtnFalse.Location = new System.Drawing.Point(72, 8);
			this.rdbtnFalse.Name = "rdbtnFalse";
			this.rdbtnFalse.Size = new System.Drawing.Size(72, 24);
			this.rdbtnFalse.TabIndex = 11;
			this.rdbtnFalse.Text = "False";
			// 
			// lblDefBool
			// 
			this.lblDefBool.Location = new System.Drawing.Point(0, 12);
			this.lblDefBool.Name = "lblDefBool";
			this.lblDefBool.Size = new System.Drawing.Size(56, 16);
			this.lblDefBool.TabIndex = 10;
			this.lblDefBool.Text = "Default";
			// 
			// grpMappingWordDoc
			// 
			this.grpMappingWordDoc.Controls.AddRange(new System.Windows.Forms.Control[] {
																							this.chkDocDefCR,
																							this.btnSaveDocDef,
																							this.btnBrowseDocDef,
																							this.lblDSName,
																							this.lblDocDefName,
																							this.rdbtnFlat,
																							this.rdbtnHier,
																							this.chkUpdateTOC});
			this.grpMappingWordDoc.Location = new System.Drawing.Point(72, 2);
			this.grpMappingWordDoc.Name = "grpMappingWordDoc";
			this.grpMappingWordDoc.Size = new System.Drawing.Size(704, 78);
			this.grpMappingWordDoc.TabIndex = 40;
			this.grpMappingWordDoc.TabStop = false;
			this.grpMappingWordDoc.Text = "Save..";
			// 
			// chkDocDefCR
			// 
			this.chkDocDefCR.Location = new System.Drawing.Point(488, 48);
			this.chkDocDefCR.Name = "chkDocDefCR";
			this.chkDocDefCR.Size = new System.Drawing.Size(200, 16);
			this.chkDocDefCR.TabIndex = 8;
			this.chkDocDefCR.Text = "Preserve Carriage Returns";
			// 
			// btnSaveDocDef
			// 
			this.btnSaveDocDef.Location = new System.Drawing.Point(512, 18);
			this.btnSaveDocDef.Name = "btnSaveDocDef";
			this.btnSaveDocDef.Size = new System.Drawing.Size(80, 23);
			this.btnSaveDocDef.TabIndex = 7;
			this.btnSaveDocDef.Text = "Save as..";
			this.btnSaveDocDef.Click += new System.EventHandler(this.btnSaveDocDef_Click);
			// 
			// btnBrowseDocDef
			// 
			this.btnBrowseDocDef.Location = new System.Drawing.Point(600, 18);
			this.btnBrowseDocDef.Name = "btnBrowseDocDef";
			this.btnBrowseDocDef.Size = new System.Drawing.Size(80, 23);
			this.btnBrowseDocDef.TabIndex = 6;
			this.btnBrowseDocDef.Text = "Browse..";
			this.btnBrowseDocDef.Click += new System.EventHandler(this.btnBrowseDocDef_Click);
			// 
			// lblDSName
			// 
			this.lblDSName.BackColor = System.Drawing.SystemColors.HighlightText;
			this.lblDSName.Location = new System.Drawing.Point(168, 20);
			this.lblDSName.Name = "lblDSName";
			this.lblDSName.ReadOnly = true;
			this.lblDSName.Size = new System.Drawing.Size(336, 20);
			this.lblDSName.TabIndex = 5;
			this.lblDSName.Text = "";
			// 
			// lblDocDefName
			// 
			this.lblDocDefName.Location = new System.Drawing.Point(17, 24);
			this.lblDocDefName.Name = "lblDocDefName";
			this.lblDocDefName.Size = new System.Drawing.Size(144, 16);
			this.lblDocDefName.TabIndex = 4;
			this.lblDocDefName.Text = "Document Definition Name";
			// 
			// rdbtnFlat
			// 
			this.rdbtnFlat.Checked = true;
			this.rdbtnFlat.Location = new System.Drawing.Point(17, 46);
			this.rdbtnFlat.Name = "rdbtnFlat";
			this.rdbtnFlat.Size = new System.Drawing.Size(136, 24);
			this.rdbtnFlat.TabIndex = 3;
			this.rdbtnFlat.TabStop = true;
			this.rdbtnFlat.Text = "Flat";
			// 
			// rdbtnHier
			// 
			this.rdbtnHier.Location = new System.Drawing.Point(168, 48);
			this.rdbtnHier.Name = "rdbtnHier";
			this.rdbtnHier.Size = new System.Drawing.Size(136, 24);
			this.rdbtnHier.TabIndex = 2;
			this.rdbtnHier.Text = "Hierarchical";
			this.rdbtnHier.CheckedChanged += new System.EventHandler(this.rdbtnHier_CheckedChanged);
			// 
			// chkUpdateTOC
			// 
			this.chkUpdateTOC.Location = new System.Drawing.Point(344, 48);
			this.chkUpdateTOC.Name = "chkUpdateTOC";
			this.chkUpdateTOC.TabIndex = 1;
			this.chkUpdateTOC.Text = "Update TOC";
			// 
			// btnLeft
			// 
			this.btnLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnLeft.Image")));
			this.btnLeft.Location = new System.Drawing.Point(6, 186);
			this.btnLeft.Name = "btnLeft";
			this.btnLeft.Size = new System.Drawing.Size(18, 18);
			this.btnLeft.TabIndex = 43;
			this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);
			// 
			// btnMoveDown
			// 
			this.btnMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveDown.Image")));
			this.btnMoveDown.Location = new System.Drawing.Point(24, 208);
			this.btnMoveDown.Name = "btnMoveDown";
			this.btnMoveDown.Size = new System.Drawing.Size(18, 18);
			this.btnMoveDown.TabIndex = 42;
			this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
			// 
			// btnMoveUp
			// 
			this.btnMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveUp.Image")));
			this.btnMoveUp.Location = new System.Drawing.Point(24, 165);
			this.btnMoveUp.Name = "btnMoveUp";
			this.btnMoveUp.Size = new System.Drawing.Size(18, 18);
			this.btnMoveUp.TabIndex = 41;
			this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
			// 
			// grpDocDef
			// 
			this.grpDocDef.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.chkBreak,
																					this.chkExport,
																					this.grpApplyTo,
																					this.lblNotes,
																					this.txtNotes,
																					this.btnBrowseDoc,
																					this.lblDocName,
																					this.txtDocName});
			this.grpDocDef.Location = new System.Drawing.Point(72, 80);
			this.grpDocDef.Name = "grpDocDef";
			this.grpDocDef.Size = new System.Drawing.Size(704, 184);
			this.grpDocDef.TabIndex = 40;
			this.grpDocDef.TabStop = false;
			this.grpDocDef.Text = "Document Section";
			// 
			// chkBreak
			// 
			this.chkBreak.Location = new System.Drawing.Point(168, 56);
			this.chkBreak.Name = "chkBreak";
			this.chkBreak.Size = new System.Drawing.Size(192, 24);
			this.chkBreak.TabIndex = 7;
			this.chkBreak.Text = "Insert Page Break";
			// 
			// chkExport
			// 
			this.chkExport.Location = new System.Drawing.Point(16, 56);
			this.chkExport.Name = "chkExport";
			this.chkExport.Size = new System.Drawing.Size(144, 24);
			this.chkExport.TabIndex = 6;
			this.chkExport.Text = "Export Section";
			// 
			// grpApplyTo
			// 
			this.grpApplyTo.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.chkTransition,
																					 this.chkActivity,
																					 this.chkProcess,
																					 this.chkPackage});
			this.grpApplyTo.Location = new System.Drawing.Point(8, 88);
			this.grpApplyTo.Name = "grpApplyTo";
			this.grpApplyTo.Size = new System.Drawing.Size(680, 48);
			this.grpApplyTo.TabIndex = 5;
			this.grpApplyTo.TabStop = false;
			this.grpApplyTo.Text = "Apply to";
			// 
			// chkTransition
			// 
			this.chkTransition.Location = new System.Drawing.Point(480, 20);
			this.chkTransition.Name = "chkTransition";
			this.chkTransition.Size = new System.Drawing.Size(144, 16);
			this.chkTransition.TabIndex = 3;
			this.chkTransition.Text = "Transition";
			// 
			// chkActivity
			// 
			this.chkActivity.Location = new System.Drawing.Point(336, 20);
			this.chkActivity.Name = "chkActivity";
			this.chkActivity.Size = new System.Drawing.Size(144, 16);
			this.chkActivity.TabIndex = 2;
			this.chkActivity.Text = "Activity";
			// 
			// chkProcess
			// 
			this.chkProcess.Location = new System.Drawing.Point(160, 20);
			this.chkProcess.Name = "chkProcess";
			this.chkProcess.Size = new System.Drawing.Size(144, 16);
			this.chkProcess.TabIndex = 1;
			this.chkProcess.Text = "Process";
			// 
			// chkPackage
			// 
			this.chkPackage.Location = new System.Drawing.Point(8, 20);
			this.chkPackage.Name = "chkPackage";
			this.chkPackage.Size = new System.Drawing.Size(144, 16);
			this.chkPackage.TabIndex = 0;
			this.chkPackage.Text = "Package";
			// 
			// lblNotes
			// 
			this.lblNotes.Location = new System.Drawing.Point(14, 144);
			this.lblNotes.Name = "lblNotes";
			this.lblNotes.Size = new System.Drawing.Size(136, 16);
			this.lblNotes.TabIndex = 4;
			this.lblNotes.Text = "Notes";
			// 
			// txtNotes
			// 
			this.txtNotes.BackColor = System.Drawing.SystemColors.Window;
			this.txtNotes.Location = new System.Drawing.Point(168, 144);
			this.txtNotes.Multiline = true;
			this.txtNotes.Name = "txtNotes";
			this.txtNotes.Size = new System.Drawing.Size(432, 34);
			this.txtNotes.TabIndex = 3;
			this.txtNotes.Text = "";
			// 
			// btnBrowseDoc
			// 
			this.btnBrowseDoc.Location = new System.Drawing.Point(600, 23);
			this.btnBrowseDoc.Name = "btnBrowseDoc";
			this.btnBrowseDoc.Size = new System.Drawing.Size(88, 23);
			this.btnBrowseDoc.TabIndex = 2;
			this.btnBrowseDoc.Text = "Browse..";
			this.btnBrowseDoc.Click += new System.EventHandler(this.btnBrowseDoc_Click);
			// 
			// lblDocName
			// 
			this.lblDocName.Location = new System.Drawing.Point(14, 24);
			this.lblDocName.Name = "lblDocName";
			this.lblDocName.Size = new System.Drawing.Size(136, 16);
			this.lblDocName.TabIndex = 1;
			this.lblDocName.Text = "Document Name";
			// 
			// txtDocName
			// 
			this.txtDocName.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtDocName.Location = new System.Drawing.Point(168, 24);
			this.txtDocName.Name = "txtDocName";
			this.txtDocName.ReadOnly = true;
			this.txtDocName.Size = new System.Drawing.Size(424, 20);
			this.txtDocName.TabIndex = 0;
			this.txtDocName.Text = "";
			// 
			// grpTargetShape
			// 
			this.grpTargetShape.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.btnSwitchShapesFile,
																						  this.lblSourceType,
																						  this.comboAMSourceAttr,
																						  this.lblAMSourceAttr,
																						  this.btnShapeTrans,
																						  this.lblTImage,
																						  this.pictureTarget,
																						  this.lblTargetShape,
																						  this.comboTargetShape,
																						  this.btnAddWizard,
																						  this.btnRemoveNode});
			this.grpTargetShape.Location = new System.Drawing.Point(72, 2);
			this.grpTargetShape.Name = "grpTargetShape";
			this.grpTargetShape.Size = new System.Drawing.Size(704, 100);
			this.grpTargetShape.TabIndex = 2;
			this.grpTargetShape.TabStop = false;
			this.grpTargetShape.Text = "Engine Shape";
			// 
			// lblSourceType
			// 
			this.lblSourceType.Location = new System.Drawing.Point(288, 75);
			this.lblSourceType.Name = "lblSourceType";
			this.lblSourceType.Size = new System.Drawing.Size(288, 16);
			this.lblSourceType.TabIndex = 38;
			this.lblSourceType.Text = "Source Type";
			// 
			// comboAMSourceAttr
			// 
			this.comboAMSourceAttr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboAMSourceAttr.Location = new System.Drawing.Point(88, 72);
			this.comboAMSourceAttr.Name = "comboAMSourceAttr";
			this.comboAMSourceAttr.Size = new System.Drawing.Size(192, 21);
			this.comboAMSourceAttr.TabIndex = 37;
			// 
			// lblAMSourceAttr
			// 
			this.lblAMSourceAttr.Location = new System.Drawing.Point(16, 75);
			this.lblAMSourceAttr.Name = "lblAMSourceAttr";
			this.lblAMSourceAttr.Size = new System.Drawing.Size(64, 16);
			this.lblAMSourceAttr.TabIndex = 36;
			this.lblAMSourceAttr.Text = "Attribute";
			// 
			// lblTImage
			// 
			this.lblTImage.Location = new System.Drawing.Point(312, 22);
			this.lblTImage.Name = "lblTImage";
			this.lblTImage.Size = new System.Drawing.Size(40, 16);
			this.lblTImage.TabIndex = 31;
			this.lblTImage.Text = "Image";
			// 
			// pictureTarget
			// 
			this.pictureTarget.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureTarget.Location = new System.Drawing.Point(360, 15);
			this.pictureTarget.Name = "pictureTarget";
			this.pictureTarget.Size = new System.Drawing.Size(52, 52);
			this.pictureTarget.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureTarget.TabIndex = 30;
			this.pictureTarget.TabStop = false;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(6, 128);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(63, 32);
			this.btnSave.TabIndex = 13;
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler(this.bSave_Click);
			// 
			// grpDataField
			// 
			this.grpDataField.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.chkIsArray,
																					   this.comboDFDataType,
																					   this.lblDFDataType,
																					   this.tbDFDescription,
																					   this.lblDesc,
																					   this.tbDFName,
																					   this.lblDFName});
			this.grpDataField.Location = new System.Drawing.Point(72, 2);
			this.grpDataField.Name = "grpDataField";
			this.grpDataField.Size = new System.Drawing.Size(704, 158);
			this.grpDataField.TabIndex = 40;
			this.grpDataField.TabStop = false;
			this.grpDataField.Text = "Data Field";
			// 
			// chkIsArray
			// 
			this.chkIsArray.Location = new System.Drawing.Point(128, 120);
			this.chkIsArray.Name = "chkIsArray";
			this.chkIsArray.Size = new System.Drawing.Size(240, 24);
			this.chkIsArray.TabIndex = 6;
			this.chkIsArray.Text = "Is Array";
			// 
			// comboDFDataType
			// 
			this.comboDFDataType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboDFDataType.Location = new System.Drawing.Point(128, 88);
			this.comboDFDataType.Name = "comboDFDataType";
			this.comboDFDataType.Size = new System.Drawing.Size(240, 21);
			this.comboDFDataType.TabIndex = 5;
			// 
			// lblDFDataType
			// 
			this.lblDFDataType.Location = new System.Drawing.Point(16, 88);
			this.lblDFDataType.Name = "lblDFDataType";
			this.lblDFDataType.TabIndex = 4;
			this.lblDFDataType.Text = "Data Type";
			// 
			// tbDFDescription
			// 
			this.tbDFDescription.Location = new System.Drawing.Point(128, 56);
			this.tbDFDescription.Name = "tbDFDescription";
			this.tbDFDescription.Size = new System.Drawing.Size(352, 20);
			this.tbDFDescription.TabIndex = 3;
			this.tbDFDescription.Text = "";
			// 
			// lblDesc
			// 
			this.lblDesc.Location = new System.Drawing.Point(16, 56);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.TabIndex = 2;
			this.lblDesc.Text = "Description";
			// 
			// tbDFName
			// 
			this.tbDFName.Location = new System.Drawing.Point(128, 24);
			this.tbDFName.Name = "tbDFName";
			this.tbDFName.Size = new System.Drawing.Size(352, 20);
			this.tbDFName.TabIndex = 1;
			this.tbDFName.Text = "";
			// 
			// lblDFName
			// 
			this.lblDFName.Location = new System.Drawing.Point(16, 24);
			this.lblDFName.Name = "lblDFName";
			this.lblDFName.TabIndex = 0;
			this.lblDFName.Text = "Name";
			// 
			// grpMappingThru
			// 
			this.grpMappingThru.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.lblTargetType,
																						 this.lblTargetVendor,
																						 this.comboPassThruVendor,
																						 this.comboAMTargetAttr,
																						 this.lblAMTargetAttr,
																						 this.lblAMTargetImg,
																						 this.pictureAMTarget,
																						 this.lblAMTargetShape,
																						 this.comboAMTargetShape});
			this.grpMappingThru.Location = new System.Drawing.Point(72, 104);
			this.grpMappingThru.Name = "grpMappingThru";
			this.grpMappingThru.Size = new System.Drawing.Size(703, 100);
			this.grpMappingThru.TabIndex = 39;
			this.grpMappingThru.TabStop = false;
			this.grpMappingThru.Text = "Target Shape";
			// 
			// lblTargetType
			// 
			this.lblTargetType.Location = new System.Drawing.Point(288, 75);
			this.lblTargetType.Name = "lblTargetType";
			this.lblTargetType.Size = new System.Drawing.Size(288, 16);
			this.lblTargetType.TabIndex = 39;
			this.lblTargetType.Text = "Target Type";
			// 
			// lblTargetVendor
			// 
			this.lblTargetVendor.Location = new System.Drawing.Point(432, 24);
			this.lblTargetVendor.Name = "lblTargetVendor";
			this.lblTargetVendor.TabIndex = 37;
			this.lblTargetVendor.Text = "Target Vendor";
			// 
			// comboPassThruVendor
			// 
			this.comboPassThruVendor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboPassThruVendor.Location = new System.Drawing.Point(544, 24);
			this.comboPassThruVendor.Name = "comboPassThruVendor";
			this.comboPassThruVendor.Size = new System.Drawing.Size(152, 21);
			this.comboPassThruVendor.TabIndex = 36;
			this.comboPassThruVendor.SelectedIndexChanged += new System.EventHandler(this.comboPassThruVendor_SelectedIndexChanged);
			// 
			// comboAMTargetAttr
			// 
			this.comboAMTargetAttr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboAMTargetAttr.Location = new System.Drawing.Point(88, 72);
			this.comboAMTargetAttr.Name = "comboAMTargetAttr";
			this.comboAMTargetAttr.Size = new System.Drawing.Size(192, 21);
			this.comboAMTargetAttr.TabIndex = 35;
			// 
			// lblAMTargetAttr
			// 
			this.lblAMTargetAttr.Location = new System.Drawing.Point(16, 75);
			this.lblAMTargetAttr.Name = "lblAMTargetAttr";
			this.lblAMTargetAttr.Size = new System.Drawing.Size(64, 16);
			this.lblAMTargetAttr.TabIndex = 34;
			this.lblAMTargetAttr.Text = "Attribute";
			// 
			// lblAMTargetImg
			// 
			this.lblAMTargetImg.Location = new System.Drawing.Point(312, 24);
			this.lblAMTargetImg.Name = "lblAMTargetImg";
			this.lblAMTargetImg.Size = new System.Drawing.Size(40, 16);
			this.lblAMTargetImg.TabIndex = 33;
			this.lblAMTargetImg.Text = "Image";
			// 
			// pictureAMTarget
			// 
			this.pictureAMTarget.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureAMTarget.Location = new System.Drawing.Point(360, 16);
			this.pictureAMTarget.Name = "pictureAMTarget";
			this.pictureAMTarget.Size = new System.Drawing.Size(52, 52);
			this.pictureAMTarget.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureAMTarget.TabIndex = 32;
			this.pictureAMTarget.TabStop = false;
			// 
			// lblAMTargetShape
			// 
			this.lblAMTargetShape.Location = new System.Drawing.Point(18, 24);
			this.lblAMTargetShape.Name = "lblAMTargetShape";
			this.lblAMTargetShape.Size = new System.Drawing.Size(64, 16);
			this.lblAMTargetShape.TabIndex = 31;
			this.lblAMTargetShape.Text = "Name";
			this.lblAMTargetShape.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboAMTargetShape
			// 
			this.comboAMTargetShape.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboAMTargetShape.Location = new System.Drawing.Point(88, 24);
			this.comboAMTargetShape.Name = "comboAMTargetShape";
			this.comboAMTargetShape.Size = new System.Drawing.Size(192, 21);
			this.comboAMTargetShape.TabIndex = 30;
			this.comboAMTargetShape.SelectedIndexChanged += new System.EventHandler(this.comboAMTargetShape_SelectedIndexChanged);
			// 
			// grpRegEx
			// 
			this.grpRegEx.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.btnBuildPT,
																				   this.chkIsDef,
																				   this.chkApplyPattern,
																				   this.tbTPattern,
																				   this.lblTPattern});
			this.grpRegEx.Location = new System.Drawing.Point(72, 75);
			this.grpRegEx.Name = "grpRegEx";
			this.grpRegEx.Size = new System.Drawing.Size(704, 205);
			this.grpRegEx.TabIndex = 36;
			this.grpRegEx.TabStop = false;
			this.grpRegEx.Text = "Replace pattern";
			this.grpRegEx.Visible = false;
			// 
			// btnBuildPT
			// 
			this.btnBuildPT.Location = new System.Drawing.Point(640, 23);
			this.btnBuildPT.Name = "btnBuildPT";
			this.btnBuildPT.Size = new System.Drawing.Size(48, 20);
			this.btnBuildPT.TabIndex = 4;
			this.btnBuildPT.Text = "Build";
			this.btnBuildPT.Click += new System.EventHandler(this.bBuildPT_Click);
			// 
			// chkIsDef
			// 
			this.chkIsDef.Location = new System.Drawing.Point(24, 80);
			this.chkIsDef.Name = "chkIsDef";
			this.chkIsDef.Size = new System.Drawing.Size(104, 16);
			this.chkIsDef.TabIndex = 3;
			this.chkIsDef.Text = "Is Default";
			// 
			// chkApplyPattern
			// 
			this.chkApplyPattern.Location = new System.Drawing.Point(24, 56);
			this.chkApplyPattern.Name = "chkApplyPattern";
			this.chkApplyPattern.Size = new System.Drawing.Size(104, 16);
			this.chkApplyPattern.TabIndex = 2;
			this.chkApplyPattern.Text = "Apply pattern";
			// 
			// tbTPattern
			// 
			this.tbTPattern.Location = new System.Drawing.Point(64, 22);
			this.tbTPattern.Name = "tbTPattern";
			this.tbTPattern.Size = new System.Drawing.Size(568, 20);
			this.tbTPattern.TabIndex = 1;
			this.tbTPattern.Text = "";
			this.tbTPattern.TextChanged += new System.EventHandler(this.tbTPattern_TextChanged);
			// 
			// lblTPattern
			// 
			this.lblTPattern.Location = new System.Drawing.Point(16, 25);
			this.lblTPattern.Name = "lblTPattern";
			this.lblTPattern.Size = new System.Drawing.Size(48, 15);
			this.lblTPattern.TabIndex = 0;
			this.lblTPattern.Text = "Pattern";
			// 
			// btnRight
			// 
			this.btnRight.Image = ((System.Drawing.Image)(resources.GetObject("btnRight.Image")));
			this.btnRight.Location = new System.Drawing.Point(44, 186);
			this.btnRight.Name = "btnRight";
			this.btnRight.Size = new System.Drawing.Size(18, 18);
			this.btnRight.TabIndex = 44;
			this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
			// 
			// panelDown
			// 
			this.panelDown.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.btnFileDescription,
																					this.btnHelp,
																					this.btnOK,
																					this.btnCancel});
			this.panelDown.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelDown.Location = new System.Drawing.Point(0, 527);
			this.panelDown.Name = "panelDown";
			this.panelDown.Size = new System.Drawing.Size(782, 36);
			this.panelDown.TabIndex = 21;
			// 
			// tabCtlMappings
			// 
			this.tabCtlMappings.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.tabShapeMap,
																						 this.tabTextMap,
																						 this.tabAttrMap,
																						 this.tabAttrMaping,
																						 this.tabDataFields,
																						 this.tabDocDefinition});
			this.tabCtlMappings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabCtlMappings.Location = new System.Drawing.Point(0, 0);
			this.tabCtlMappings.Name = "tabCtlMappings";
			this.tabCtlMappings.SelectedIndex = 0;
			this.tabCtlMappings.Size = new System.Drawing.Size(782, 239);
			this.tabCtlMappings.TabIndex = 22;
			this.tabCtlMappings.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabShapeMap
			// 
			this.tabShapeMap.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.dgShapes});
			this.tabShapeMap.Location = new System.Drawing.Point(4, 22);
			this.tabShapeMap.Name = "tabShapeMap";
			this.tabShapeMap.Size = new System.Drawing.Size(774, 213);
			this.tabShapeMap.TabIndex = 1;
			this.tabShapeMap.Tag = "SM";
			this.tabShapeMap.Text = "Shape Mapping";
			// 
			// tabTextMap
			// 
			this.tabTextMap.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.dgTexts});
			this.tabTextMap.Location = new System.Drawing.Point(4, 22);
			this.tabTextMap.Name = "tabTextMap";
			this.tabTextMap.Size = new System.Drawing.Size(774, 213);
			this.tabTextMap.TabIndex = 0;
			this.tabTextMap.Tag = "TM";
			this.tabTextMap.Text = "Text Mapping";
			// 
			// dgTexts
			// 
			this.dgTexts.AllowNavigation = false;
			this.dgTexts.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgTexts.DataMember = "";
			this.dgTexts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgTexts.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgTexts.Location = new System.Drawing.Point(0, 0);
			this.dgTexts.Name = "dgTexts";
			this.dgTexts.Size = new System.Drawing.Size(774, 213);
			this.dgTexts.TabIndex = 0;
			this.dgTexts.Resize += new System.EventHandler(this.dgTexts_Resize);
			this.dgTexts.Click += new System.EventHandler(this.dgTexts_Click);
			this.dgTexts.DoubleClick += new System.EventHandler(this.dgTexts_DoubleClick);
			// 
			// tabAttrMap
			// 
			this.tabAttrMap.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.dgAttributes});
			this.tabAttrMap.Location = new System.Drawing.Point(4, 22);
			this.tabAttrMap.Name = "tabAttrMap";
			this.tabAttrMap.Size = new System.Drawing.Size(774, 213);
			this.tabAttrMap.TabIndex = 2;
			this.tabAttrMap.Tag = "AD";
			this.tabAttrMap.Text = "Attribute Definition";
			// 
			// dgAttributes
			// 
			this.dgAttributes.AllowNavigation = false;
			this.dgAttributes.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgAttributes.DataMember = "";
			this.dgAttributes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgAttributes.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgAttributes.Location = new System.Drawing.Point(0, 0);
			this.dgAttributes.Name = "dgAttributes";
			this.dgAttributes.Size = new System.Drawing.Size(774, 213);
			this.dgAttributes.TabIndex = 1;
			this.dgAttributes.Resize += new System.EventHandler(this.dgAttributes_Resize);
			this.dgAttributes.Click += new System.EventHandler(this.dgAttributes_Click);
			this.dgAttributes.DoubleClick += new System.EventHandler(this.dgAttributes_DoubleClick);
			// 
			// tabAttrMaping
			// 
			this.tabAttrMaping.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.dgAttrMapping});
			this.tabAttrMaping.Location = new System.Drawing.Point(4, 22);
			this.tabAttrMaping.Name = "tabAttrMaping";
			this.tabAttrMaping.Size = new System.Drawing.Size(774, 213);
			this.tabAttrMaping.TabIndex = 3;
			this.tabAttrMaping.Tag = "AM";
			this.tabAttrMaping.Text = "Attribute Mapping";
			// 
			// dgAttrMapping
			// 
			this.dgAttrMapping.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgAttrMapping.DataMember = "";
			this.dgAttrMapping.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgAttrMapping.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgAttrMapping.Location = new System.Drawing.Point(0, 0);
			this.dgAttrMapping.Name = "dgAttrMapping";
			this.dgAttrMapping.Size = new System.Drawing.Size(774, 213);
			this.dgAttrMapping.TabIndex = 0;
			this.dgAttrMapping.Click += new System.EventHandler(this.dgAttrMapping_Click);
			// 
			// tabDataFields
			// 
			this.tabDataFields.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.dgDataField});
			this.tabDataFields.Location = new System.Drawing.Point(4, 22);
			this.tabDataFields.Name = "tabDataFields";
			this.tabDataFields.Size = new System.Drawing.Size(774, 213);
			this.tabDataFields.TabIndex = 4;
			this.tabDataFields.Tag = "DF";
			this.tabDataFields.Text = "Data Fields";
			// 
			// dgDataField
			// 
			this.dgDataField.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgDataField.DataMember = "";
			this.dgDataField.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgDataField.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgDataField.Location = new System.Drawing.Point(0, 0);
			this.dgDataField.Name = "dgDataField";
			this.dgDataField.Size = new System.Drawing.Size(774, 213);
			this.dgDataField.TabIndex = 1;
			this.dgDataField.Click += new System.EventHandler(this.dgDataField_Click);
			// 
			// tabDocDefinition
			// 
			this.tabDocDefinition.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.dgDocDef});
			this.tabDocDefinition.Location = new System.Drawing.Point(4, 22);
			this.tabDocDefinition.Name = "tabDocDefinition";
			this.tabDocDefinition.Size = new System.Drawing.Size(774, 213);
			this.tabDocDefinition.TabIndex = 5;
			this.tabDocDefinition.Tag = "DD";
			this.tabDocDefinition.Text = "Document Definition";
			// 
			// dgDocDef
			// 
			this.dgDocDef.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgDocDef.DataMember = "";
			this.dgDocDef.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgDocDef.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgDocDef.Location = new System.Drawing.Point(0, 0);
			this.dgDocDef.Name = "dgDocDef";
			this.dgDocDef.Size = new System.Drawing.Size(774, 213);
			this.dgDocDef.TabIndex = 0;
			this.dgDocDef.Click += new System.EventHandler(this.dgDocDef_Click);
			this.dgDocDef.DoubleClick += new System.EventHandler(this.dgDocDef_DoubleClick);
			// 
			// errProvTransforms
			// 
			this.errProvTransforms.ContainerControl = this;
			// 
			// frmTransformsn
			// 
			this.AcceptButton = this.btnOK;
			this.AccessibleDescription = "Transforms";
			this.AccessibleName = "Transforms";
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(782, 563);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tabCtlMappings,
																		  this.panelEditZone,
																		  this.panelDown});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(790, 590);
			this.Name = "frmTransformsn";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "  Veltevia Mapping";
			this.Click += new System.EventHandler(this.dgShapes_Click);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmTransformsn_Closing);
			this.Load += new System.EventHandler(this.frmTransforms_Load);
			this.DoubleClick += new System.EventHandler(this.dgShapes_DoubleClick);
			this.Closed += new System.EventHandler(this.frmTransformsn_Closed);
			this.grpShapeFont.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgShapes)).EndInit();
			this.grpShapeCtrl.ResumeLayout(false);
			this.grpSourceShape.ResumeLayout(false);
			this.grpRoundTrip.ResumeLayout(false);
			this.panelEditZone.ResumeLayout(false);
			this.grpAttributes.ResumeLayout(false);
			this.grpEdAttrCal.ResumeLayout(false);
			this.pEdAttr.ResumeLayout(false);
			this.grpTargetXmlNode.ResumeLayout(false);
			this.grpAttrTranslations.ResumeLayout(false);
			this.pBoolean.ResumeLayout(false);
			this.grpMappingWordDoc.ResumeLayout(false);
			this.grpDocDef.ResumeLayout(false);
			this.grpApplyTo.ResumeLayout(false);
			this.grpTargetShape.ResumeLayout(false);
			this.grpDataField.ResumeLayout(false);
			this.grpMappingThru.ResumeLayout(false);
			this.grpRegEx.ResumeLayout(false);
			this.panelDown.ResumeLayout(false);
			this.tabCtlMappings.ResumeLayout(false);
			this.tabShapeMap.ResumeLayout(false);
			this.tabTextMap.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgTexts)).EndInit();
			this.tabAttrMap.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgAttributes)).EndInit();
			this.tabAttrMaping.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgAttrMapping)).EndInit();
			this.tabDataFields.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgDataField)).EndInit();
			this.tabDocDefinition.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgDocDef)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
