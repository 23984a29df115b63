/*
 * Edits the attribute values, name, description, parameters, data fields and formal parameters
 * attached to a Visio shape, a process or a file, all through one AttributesHelper built in the
 * constructor from the shape, edit type and process id. On Load the form opens a Visio undo scope,
 * resolves the shape's mapping or target, hides tabs the helper rules out, and builds one row of
 * controls per attribute value inside pAttrs. OK validates and stores every value through
 * SaveChanges and commits the undo scope; closing any other way ends the scope without committing.
 * TagAttribute objects on generated controls lead each control back to its attribute and value
 * index.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Microsoft.Office.Interop.Visio;

using TelveBex.Engine.Attributes;
using TelveBex.Engine.Structure;
using TelveBex.Engine.Context;
using TelveBex.Partner.Shapes;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.AttributesUI
{
	public class frmFillShapeAttributes : System.Windows.Forms.Form
	{

		/// <summary>
		/// Links a generated control back to its attribute. It is stored on the first value control
		/// of each row and on that row's "+" button, and read by CheckAndStoreValue, bEdit_Click
		/// and btn_Click.
		/// </summary>
		private class TagAttribute
		{
			/// <summary>
			/// Zero-based position of this value among the values of a multi-valued attribute;
			/// CheckAndStoreValue uses it to build the stored property name.
			/// </summary>
			public int ValueIndex;
			/// <summary>
			/// Row index in the sorted attribute view at which the row was first generated; it
			/// becomes part of the row's control names.
			/// </summary>
			public int AttrIndex;
			public VelteviaAttribute VelteviaAttr;

			public TagAttribute(VelteviaAttribute attr, int attrIndex, int valIndex)
			{
				VelteviaAttr = attr;
				ValueIndex = valIndex;
				AttrIndex = attrIndex;
			}
		}

		/// <summary>
		/// Pairs an ID with a bit-flag state that starts as Unchanged.
		/// </summary>
		internal class AttributeState
		{
			string _ID;
			int State;
			
			public AttributeState(string sID)
			{
				_ID = sID;
				State = (int)VisioItemState.Unchanged;
			}
			
			public string ID { get { return _ID; } }
			
			/// <summary>
			/// True only while the Modified bit is set.
			/// </summary>
			public bool HasChanges {
				get {
					return ((State & (int)VisioItemState.Modified) != 0);
				}
				
				// Any assignment sets the Modified bit, including an assignment of false; nothing
				// in this class clears the bit.
				set {
					State |= (int)VisioItemState.Modified;
				}
			}
		}

		private System.Windows.Forms.TextBox tbMapTo;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Panel pAttrs;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private const int DISPLAYCOUNT = 12;
		private System.Windows.Forms.Label lblPropName;
		private System.Windows.Forms.Label lblTargetShape;
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.Button btnHelp;
		private AttributesHelper attrHelper;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.Label lblRange;
		private TelveBex.Engine.Attributes.AttributeEditType _EditType;
		private Shape _EditedShape;
		private System.Windows.Forms.Label lblVisioName;
		private System.Windows.Forms.TextBox lblName;
		private System.Windows.Forms.Label lblShapeText;
		private System.Windows.Forms.TextBox tbtVisioText;
		private System.Windows.Forms.TabControl tabAttrs;
		private System.Windows.Forms.TabPage tabAttr;
		private System.Windows.Forms.TabPage tabBizDef;
		private System.Windows.Forms.ListView lwBiz;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colDesc;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.ColumnHeader colIsArray;
		private System.Windows.Forms.ColumnHeader colInitialValue;
		private System.Windows.Forms.Button btnDefine;
		private System.Windows.Forms.TabPage tabBizDefProc;
		private System.Windows.Forms.TabPage tabGeneral;
		private System.Windows.Forms.Label lblBPName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Label lblDescription;
		/// <summary>
		/// ConfigureDataFieldsEditor creates only one of dataFieldsEditorn1 and dataFieldsEditor1,
		/// depending on the display vendor. The other stays null, and Load and OK test for null to
		/// find the live editor.
		/// </summary>
		private TelveBex.AttributesUI.DataFieldsEditorn dataFieldsEditorn1;
		private System.Windows.Forms.ToolTip toolTip;
		private TelveBex.AttributesUI.DataFieldsEditorn dataFieldsEditor1;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Same pairing as the data-field editors: ConfigureFormalParametersEditor creates only one
		/// of dfenFormalParams and dfeFormalParams.
		/// </summary>
		private TelveBex.AttributesUI.DataFieldsEditorn dfenFormalParams;
		private TelveBex.AttributesUI.DataFieldsEditorn dfeFormalParams;
		private System.Windows.Forms.TabPage tabFormalParams;
		/// <summary>
		/// Parameter table rebuilt by LoadBusinessDefinition; its rows fill lwBiz.
		/// </summary>
		private System.Data.DataTable dtBizDef;

		public TelveBex.Engine.Attributes.AttributeEditType EditType
		{
			get { return _EditType; }
			set { _EditType = value; }
		}

		public Shape EditedShape
		{
			get { return _EditedShape; }
			// Null is rejected here, as in the constructor, so the undo-scope calls in Load, OK
			// and Closed always have a shape.
			set {
				if (value == null) {
					throw new ArgumentNullException("editedShape", GUILanguage.Instance.GetMessageString("msgEditedShapeNull"));
				}
				_EditedShape = value;				
			}
		}

		/// <summary>
		/// GuiContext only feeds SetTitle. vendorContext decides which editor variant is built and
		/// whether the Is Array column is shown.
		/// </summary>
		private GUIContext GuiContext = new GUIContext();
		private VendorContext VendorContext = new VendorContext();
		private VendorContext vendorContext = new VendorContext();
		private ExportContext exportContext = new ExportContext();

		bool _bIsPoolSelected = false;

		/// <summary>
		/// Read in Load, SetTitle and SaveChanges. It must be set before the form loads to affect
		/// the title and the default name.
		/// </summary>
		public bool IsPoolSelected
		{
			get { return _bIsPoolSelected; }
			set { _bIsPoolSelected = value; }
		}

		/// <summary>
		/// -1 means no undo scope is open. Load sets it, and OK or Closed ends the scope and resets
		/// the value.
		/// </summary>
		int UndoScopeID;
		/// <summary>
		/// Attribute table from the helper. Its DefaultView is filtered in LoadAttributes and
		/// sorted in GenerateAttributesLayoutNew.
		/// </summary>
		DataTable availAttrs;

		public frmFillShapeAttributes(Shape editedShape, TelveBex.Engine.Attributes.AttributeEditType EditType, string processID)
		{
			InitializeComponent();
			// Every failure is rethrown as a VelteviaException, so callers see only that type.
			try {
				if (editedShape == null) {
					throw new ArgumentNullException("editedShape", GUILanguage.Instance.GetMessageString("msgEditedShapeNull"));
				}
				_EditedShape = editedShape;
				_EditType = EditType;
				// Keeps Closed from ending an undo scope if the form is disposed before Load has
				// opened one.
				UndoScopeID = -1;

				// Runs after InitializeComponent because the form's controls must already exist
				// before their text can be loaded.
				GUILanguage.Instance.LoadLanguageStrings(this);
				this.attrHelper = new AttributesHelper(_EditedShape, _EditType, processID);
			}

			catch (VelteviaException be) {
				be.TraceError();
				throw be;
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Created lazily by GetEditButtonImage and then reused.
		/// </summary>
		private Image editButtonImage = null;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblPropName = new System.Windows.Forms.Label();
			this.lblTargetShape = new System.Windows.Forms.Label();
			this.tbMapTo = new System.Windows.Forms.TextBox();
			this.lblValue = new System.Windows.Forms.Label();
			this.bOK = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.lblType = new System.Windows.Forms.Label();
			this.pAttrs = new System.Windows.Forms.Panel();
			this.lblRange = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider();
			this.btnHelp = new System.Windows.Forms.Button();
			this.lblVisioName = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.TextBox();
			this.lblShapeText = new System.Windows.Forms.Label();
			this.tbtVisioText = new System.Windows.Forms.TextBox();
			this.tabAttrs = new System.Windows.Forms.TabControl();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblBPName = new System.Windows.Forms.Label();
			this.tabBizDef = new System.Windows.Forms.TabPage();
			this.lwBiz = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colDesc = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colIsArray = new System.Windows.Forms.ColumnHeader();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnDefine = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.tabBizDefProc = new System.Windows.Forms.TabPage();
			this.tabAttr = new System.Windows.Forms.TabPage();
			this.tabFormalParams = new System.Windows.Forms.TabPage();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.pAttrs.SuspendLayout();
			this.tabAttrs.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			this.tabBizDef.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tabAttr.SuspendLayout();
			this.SuspendLayout();
			this.lblPropName.Location = new System.Drawing.Point(0, 0);
			this.lblPropName.Name = "lblPropName";
			this.lblPropName.Size = new System.Drawing.Size(220, 16);
			this.lblPropName.TabIndex = 0;
			this.lblPropName.Text = "Property Name";
			this.lblTargetShape.Location = new System.Drawing.Point(8, 8);
			this.lblTargetShape.Name = "lblTargetShape";
			this.lblTargetShape.Size = new System.Drawing.Size(120, 16);
			this.lblTargetShape.TabIndex = 1;
			this.lblTargetShape.Text = "Target Shape";
			this.tbMapTo.BackColor = System.Drawing.SystemColors.Control;
			this.tbMapTo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbMapTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, 0);
			this.tbMapTo.Location = new System.Drawing.Point(136, 8);
			this.tbMapTo.Name = "tbMapTo";
			this.tbMapTo.Size = new System.Drawing.Size(344, 13);
			this.tbMapTo.TabIndex = 2;
			this.tbMapTo.Text = "";
			this.lblValue.Location = new System.Drawing.Point(224, 0);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(184, 16);
			this.lblValue.TabIndex = 5;
			this.lblValue.Text = "Value";
			this.bOK.Location = new System.Drawing.Point(328, 408);
			this.bOK.Name = "bOK";
			this.bOK.TabIndex = 0;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			this.bCancel.BackColor = System.Drawing.SystemColors.Control;
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(416, 408);
			this.bCancel.Name = "bCancel";
			this.bCancel.TabIndex = 2;
			this.bCancel.Text = "Cancel";
			this.lblType.Location = new System.Drawing.Point(416, 0);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(60, 16);
			this.lblType.TabIndex = 9;
			this.lblType.Text = "Type";
			this.pAttrs.AutoScroll = true;
			this.pAttrs.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pAttrs.Controls.Add(this.lblPropName);
			this.pAttrs.Controls.Add(this.lblType);
			this.pAttrs.Controls.Add(this.lblRange);
			this.pAttrs.Controls.Add(this.lblValue);
			this.pAttrs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pAttrs.Location = new System.Drawing.Point(0, 0);
			this.pAttrs.Name = "pAttrs";
			this.pAttrs.Size = new System.Drawing.Size(570, 294);
			this.pAttrs.TabIndex = 10;
			this.lblRange.Location = new System.Drawing.Point(480, 0);
			this.lblRange.Name = "lblRange";
			this.lblRange.Size = new System.Drawing.Size(70, 16);
			this.lblRange.TabIndex = 12;
			this.lblRange.Text = "Range";
			this.errorProvider.ContainerControl = this;
			this.btnHelp.Location = new System.Drawing.Point(504, 408);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.TabIndex = 11;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			this.lblVisioName.Location = new System.Drawing.Point(8, 32);
			this.lblVisioName.Name = "lblVisioName";
			this.lblVisioName.Size = new System.Drawing.Size(120, 16);
			this.lblVisioName.TabIndex = 13;
			this.lblVisioName.Text = "Visio Shape Name";
			this.lblName.BackColor = System.Drawing.SystemColors.Control;
			this.lblName.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, 0);
			this.lblName.Location = new System.Drawing.Point(136, 32);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(344, 13);
			this.lblName.TabIndex = 14;
			this.lblName.Text = "";
			this.lblShapeText.Location = new System.Drawing.Point(8, 56);
			this.lblShapeText.Name = "lblShapeText";
			this.lblShapeText.Size = new System.Drawing.Size(120, 16);
			this.lblShapeText.TabIndex = 15;
			this.lblShapeText.Text = "Visio Shape Text";
			this.tbtVisioText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbtVisioText.Location = new System.Drawing.Point(136, 56);
			this.tbtVisioText.Name = "tbtVisioText";
			this.tbtVisioText.ReadOnly = true;
			this.tbtVisioText.Size = new System.Drawing.Size(352, 13);
			this.tbtVisioText.TabIndex = 16;
			this.tbtVisioText.Text = "";
			this.tabAttrs.Controls.Add(this.tabGeneral);
			this.tabAttrs.Controls.Add(this.tabBizDef);
			this.tabAttrs.Controls.Add(this.tabBizDefProc);
			this.tabAttrs.Controls.Add(this.tabFormalParams);
			this.tabAttrs.Controls.Add(this.tabAttr);
			this.tabAttrs.Location = new System.Drawing.Point(8, 80);
			this.tabAttrs.Name = "tabAttrs";
			this.tabAttrs.SelectedIndex = 0;
			this.tabAttrs.Size = new System.Drawing.Size(578, 320);
			this.tabAttrs.TabIndex = 17;
			this.tabGeneral.Controls.Add(this.txtDescription);
			this.tabGeneral.Controls.Add(this.lblDescription);
			this.tabGeneral.Controls.Add(this.txtName);
			this.tabGeneral.Controls.Add(this.lblBPName);
			this.tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabGeneral.Name = "tabGeneral";
			this.tabGeneral.Size = new System.Drawing.Size(570, 294);
			this.tabGeneral.TabIndex = 3;
			this.tabGeneral.Tag = "GN";
			this.tabGeneral.Text = "General";
			this.txtDescription.AcceptsReturn = true;
			this.txtDescription.AccessibleDescription = "Description";
			this.txtDescription.AccessibleName = "Description";
			this.txtDescription.Location = new System.Drawing.Point(16, 88);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(544, 192);
			this.txtDescription.TabIndex = 12;
			this.txtDescription.Text = "";
			this.lblDescription.Location = new System.Drawing.Point(8, 64);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(64, 16);
			this.lblDescription.TabIndex = 13;
			this.lblDescription.Text = "Description:";
			this.txtName.Location = new System.Drawing.Point(56, 24);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(504, 20);
			this.txtName.TabIndex = 1;
			this.txtName.Text = "";
			this.lblBPName.Location = new System.Drawing.Point(8, 27);
			this.lblBPName.Name = "lblBPName";
			this.lblBPName.Size = new System.Drawing.Size(48, 16);
			this.lblBPName.TabIndex = 0;
			this.lblBPName.Text = "Name";
			this.tabBizDef.Controls.Add(this.lwBiz);
			this.tabBizDef.Controls.Add(this.panel1);
			this.tabBizDef.Location = new System.Drawing.Point(4, 22);
			this.tabBizDef.Name = "tabBizDef";
			this.tabBizDef.Size = new System.Drawing.Size(570, 294);
			this.tabBizDef.TabIndex = 1;
			this.tabBizDef.Text = "Parameters";
			this.lwBiz.BackColor = System.Drawing.SystemColors.Control;
			this.lwBiz.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					this.colName,
																					this.colDesc,
																					this.colType,
																					this.colIsArray});
			this.lwBiz.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lwBiz.FullRowSelect = true;
			this.lwBiz.Location = new System.Drawing.Point(0, 0);
			this.lwBiz.MultiSelect = false;
			this.lwBiz.Name = "lwBiz";
			this.lwBiz.Size = new System.Drawing.Size(570, 262);
			this.lwBiz.TabIndex = 0;
			this.lwBiz.View = System.Windows.Forms.View.Details;
			this.colName.Text = "Name";
			this.colName.Width = 136;
			this.colDesc.Text = "Description";
			this.colDesc.Width = 226;
			this.colType.Text = "Type";
			this.colType.Width = 135;
			this.colIsArray.Text = "Is Array";
			this.colIsArray.Width = 68;
			this.panel1.Controls.Add(this.btnDefine);
			this.panel1.Controls.Add(this.btnDelete);
			this.panel1.Controls.Add(this.btnAdd);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 262);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(570, 32);
			this.panel1.TabIndex = 1;
			this.btnDefine.Location = new System.Drawing.Point(16, 5);
			this.btnDefine.Name = "btnDefine";
			this.btnDefine.TabIndex = 14;
			this.btnDefine.Text = "Define";
			this.btnDefine.Click += new System.EventHandler(this.btnDefine_Click);
			this.btnDelete.Location = new System.Drawing.Point(176, 5);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.TabIndex = 13;
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnAdd.Location = new System.Drawing.Point(96, 5);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.TabIndex = 12;
			this.btnAdd.Text = "Select...";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.tabBizDefProc.Location = new System.Drawing.Point(4, 22);
			this.tabBizDefProc.Name = "tabBizDefProc";
			this.tabBizDefProc.Size = new System.Drawing.Size(570, 294);
			this.tabBizDefProc.TabIndex = 2;
			this.tabBizDefProc.Text = "Data Fields";
			this.tabAttr.Controls.Add(this.pAttrs);
			this.tabAttr.Location = new System.Drawing.Point(4, 22);
			this.tabAttr.Name = "tabAttr";
			this.tabAttr.Size = new System.Drawing.Size(570, 294);
			this.tabAttr.TabIndex = 0;
			this.tabAttr.Text = "Advanced";
			this.tabFormalParams.Location = new System.Drawing.Point(4, 22);
			this.tabFormalParams.Name = "tabFormalParams";
			this.tabFormalParams.Size = new System.Drawing.Size(570, 294);
			this.tabFormalParams.TabIndex = 4;
			this.tabFormalParams.Text = "Formal Parameters";
			this.AcceptButton = this.bOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(594, 439);
			this.Controls.Add(this.tabAttrs);
			this.Controls.Add(this.tbtVisioText);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.tbMapTo);
			this.Controls.Add(this.lblShapeText);
			this.Controls.Add(this.lblVisioName);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.lblTargetShape);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmFillShapeAttributes";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Shape Veltevia Attributes";
			this.Load += new System.EventHandler(this.frmFillShapeAttributes_Load);
			this.Closed += new System.EventHandler(this.frmFillShapeAttributes_Closed);
			this.pAttrs.ResumeLayout(false);
			this.tabAttrs.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.tabBizDef.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.tabAttr.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// File and Process edits get fixed titles. For shapes, the title depends on the BPMN
		/// validation setting and, when that setting is on, on whether a pool is selected.
		/// </summary>
		private void SetTitle()
		{
			if (_EditType == TelveBex.Engine.Attributes.AttributeEditType.File) {
				this.Text = GUILanguage.Instance.GetMessageString("titlePackageAttributes");
			} else if (_EditType == TelveBex.Engine.Attributes.AttributeEditType.Process) {
				this.Text = GUILanguage.Instance.GetMessageString("titleProcessAttributes");
			} else {
				this.Text = GuiContext.BPMN_Validation
					? (IsPoolSelected ? GUILanguage.Instance.GetMessageString("titleProcessAttributes") : GUILanguage.Instance.GetMessageString("titleVelteviaAttributes"))
					: GUILanguage.Instance.GetMessageString("tagMnuEditVelteviaAttributes");
			}
		}

		/// <summary>
		/// Builds the Data Fields tab editor. For one display vendor the editor takes only the
		/// field type. Otherwise it is created with the flag set, its accept control is hidden, and
		/// it shares this form's attrHelper.
		/// </summary>
		private void ConfigureDataFieldsEditor()
		{
			this.tabBizDefProc.SuspendLayout();
			if (vendorContext.DisplayVendor == "FileNet") {
				dataFieldsEditorn1 = new DataFieldsEditorn(TelveBex.Engine.Attributes.FieldType.DataField);
				this.dataFieldsEditorn1.Name = "dataFieldsEditorn1";
				this.dataFieldsEditorn1.TabIndex = 0;
				this.tabBizDefProc.Controls.Add(this.dataFieldsEditorn1);
				this.dataFieldsEditorn1.Dock = System.Windows.Forms.DockStyle.Fill;
			} else {
				dataFieldsEditor1 = new DataFieldsEditorn(TelveBex.Engine.Attributes.FieldType.DataField, true);
				this.dataFieldsEditor1.Name = "dataFieldsEditor1";
				this.dataFieldsEditor1.TabIndex = 18;
				this.dataFieldsEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
				this.tabBizDefProc.Controls.Add(this.dataFieldsEditor1);
				this.dataFieldsEditor1.ShowHideAccept(false);
				this.dataFieldsEditor1.AttrHelper = this.attrHelper;
			}
			this.tabBizDefProc.ResumeLayout();
		}

		/// <summary>
		/// Mirrors ConfigureDataFieldsEditor for the Formal Parameters tab, with its own pair of
		/// fields and tab indices.
		/// </summary>
		private void ConfigureFormalParametersEditor()
		{
			this.tabFormalParams.SuspendLayout();
			if (vendorContext.DisplayVendor == "FileNet") {
				dfenFormalParams = new DataFieldsEditorn(TelveBex.Engine.Attributes.FieldType.FormalParameter);
				this.dfenFormalParams.Name = "dfenFormalParams";
				this.dfenFormalParams.TabIndex = 19;
				this.tabFormalParams.Controls.Add(this.dfenFormalParams);
				this.dfenFormalParams.Dock = System.Windows.Forms.DockStyle.Fill;
			} else {
				dfeFormalParams = new DataFieldsEditorn(TelveBex.Engine.Attributes.FieldType.FormalParameter, true);
				this.dfeFormalParams.Name = "dfeFormalParams";
				this.dfeFormalParams.TabIndex = 20;
				this.dfeFormalParams.Dock = System.Windows.Forms.DockStyle.Fill;
				this.tabFormalParams.Controls.Add(this.dfeFormalParams);
				this.dfeFormalParams.ShowHideAccept(false);
				this.dfeFormalParams.AttrHelper = this.attrHelper;

				// Only the non-vendor variant is switched to its mode-property controls, and only
				// when the helper reports that formal parameters take no initial value.
				if (attrHelper.NotInitialValueForFormalParameters()) {
					dfeFormalParams.SetControlsForModeProperty();
				}
			}
			this.tabFormalParams.ResumeLayout();
		}

		/// <summary>
		/// File and Process edits hide the six shape-identity controls and move the tab control up
		/// to where the target-shape label was. The tab control must move before
		/// MoveBellowControls, which reads its new Top. Tab pages the helper rules out are then
		/// removed.
		/// </summary>
		private void ConfigureLook()
		{
			if (_EditType == TelveBex.Engine.Attributes.AttributeEditType.File || _EditType == TelveBex.Engine.Attributes.AttributeEditType.Process) {
				if (!attrHelper.ShouldNotDisplayDataFields()) {
					// The data-fields editor is only ever built for File and Process edits. For
					// Shape edits, Load finds both editor fields null and skips them.
					ConfigureDataFieldsEditor();
				}
				lblTargetShape.Visible = false;
				tbMapTo.Visible = false;
				lblVisioName.Visible = false;
				lblName.Visible = false;
				lblShapeText.Visible = false;
				tbtVisioText.Visible = false;

				this.tabAttrs.Location = new Point(this.tabAttrs.Left, this.lblTargetShape.Top);
				MoveBellowControls();
			}
			if (!attrHelper.ShouldNotDisplayFormalParameters()) {
				ConfigureFormalParametersEditor();
			}
			if (attrHelper.ShouldNotDisplayAdvanced()) {
				this.tabAttrs.TabPages.Remove(this.tabAttr);
			}
			if (attrHelper.ShouldNotDisplayDataFields()) {
				this.tabAttrs.TabPages.Remove(this.tabBizDefProc);
			}
			if (attrHelper.ShouldNotDisplayParameters()) {
				this.tabAttrs.TabPages.Remove(this.tabBizDef);
			}
			if (attrHelper.ShouldNotDisplayGeneral()) {
				this.tabAttrs.TabPages.Remove(this.tabGeneral);
			}
			if (attrHelper.ShouldNotDisplayFormalParameters()) {
				this.tabAttrs.TabPages.Remove(this.tabFormalParams);
			}
			// One vendor gets its own caption for the Advanced tab; the tab's contents stay the
			// same.
			if (CreateMenu.Global.CurrentVendor.Equals("ALVERO")) {
				this.tabAttr.Text = GUILanguage.Instance.GetMessageString("titleALVEROAttributes");
			}
			// Removes the Is Array header when the vendor does not use it. AddDataFieldItem checks
			// the same flag before adding that sub-item, so the columns stay aligned.
			if (!attrHelper.ShouldNotDisplayParameters() && !vendorContext.UseDataFieldIsArray) {
				this.lwBiz.Columns.Remove(this.colIsArray);
			}
		}

		private void frmFillShapeAttributes_Load(object sender, System.EventArgs e)
		{
			try {
				// The scope is opened first so that every Visio change made while the dialog is
				// open, including deletions and saves, falls inside it. OK commits the scope and
				// Closed discards it.
				UndoScopeID = EditedShape.Application.BeginUndoScope("Edit Veltevia Shape Attributes");
				if (EditType == TelveBex.Engine.Attributes.AttributeEditType.Shape) {
					// A true result ends the dialog at once. Close triggers the Closed handler,
					// which ends the undo scope just opened without committing it.
					if (attrHelper.ResolveMapping()) {
						this.Close();
						this.DialogResult = DialogResult.Cancel;
						return;
					}

					// The shape name is collapsed to one line so it fits the single-line text box.
					lblName.Text = Utilities.EscapeMultilineTextToDisplayOneLine(AttributesHelper.GetShapeName(_EditedShape));
					tbtVisioText.Text = AttributesHelper.EscapeShapeText(_EditedShape);
					tbMapTo.Text = CreateMenu.Global.DataShapesDoc.GetShapeNameCL(attrHelper.TargetID);
					tbMapTo.SelectionLength = 0;
				} else {
					// For File and Process edits, ResolveTarget returning true cancels the dialog
					// in the same way.
					if (attrHelper.ResolveTarget(true)) {
						this.Close();
						this.DialogResult = DialogResult.Cancel;
						return;
					}
				}

				SetTitle();
				ConfigureLook();

				// Runs after ConfigureLook, so the attribute rows are built into the Advanced
				// panel whether or not that tab is still shown.
				LoadAttributes();
				if (_EditType == TelveBex.Engine.Attributes.AttributeEditType.Shape) {
					LoadBusinessDefinition();
				}
				// Only the editor created by ConfigureLook is initialized. The vendor-specific
				// variant also receives the shape and the process id.
				if (!attrHelper.ShouldNotDisplayDataFields()) {
					if (dataFieldsEditorn1 != null) {
						dataFieldsEditorn1.InitializeControls(_EditedShape, attrHelper.ProcessID);
					}
					else if (dataFieldsEditor1 != null) {
						dataFieldsEditor1.InitializeControls();
					}
				}
				if (!attrHelper.ShouldNotDisplayFormalParameters()) {
					if (dfeFormalParams != null) {
						dfeFormalParams.InitializeControls();
					}
					else if (dfenFormalParams != null) {
						dfenFormalParams.InitializeControls(_EditedShape, attrHelper.ProcessID);
					}
				}

				IDSheetShape_SpecialMaster sm = IDSheetShape_SpecialMaster.None;
				IDSheetShapes.DetectSpecialMaster_and_AddAttributes(this._EditedShape, ref sm);

				string sBPMNName;
				string sBPMNDescription;

				// Reads the stored BPMN name and description. Empty values are replaced by
				// defaults below.
				this.attrHelper.GetBPMNDescriptionAttributes(out sBPMNName, out sBPMNDescription);
				string sVisioShapeText = AttributesHelper.EscapeShapeText(_EditedShape);

				// Default names: a Shape edit uses the shape text, except that an annotation
				// target gets an empty name. A Process edit uses the process id when a pool is
				// selected, otherwise the shape text. A File edit uses the document's full name.
				// Any failure leaves the name empty.
				if (sBPMNName == null || sBPMNName.Length == 0) {
					try {
						if (EditType == TelveBex.Engine.Attributes.AttributeEditType.Shape) {
							if (this.attrHelper.TargetID == Constants.ANNOTATION_ID) {
								sBPMNName = string.Empty;
							}
							else {
								sBPMNName = sVisioShapeText;
							}
						}
						else if (EditType == TelveBex.Engine.Attributes.AttributeEditType.Process) {
							if (IsPoolSelected) {
								sBPMNName = attrHelper.ProcessID;
							}
							else {
								sBPMNName = AttributesHelper.EscapeShapeText(_EditedShape);
							}
						}
						else if (EditType == TelveBex.Engine.Attributes.AttributeEditType.File) {
							sBPMNName = _EditedShape.Document.FullName;
						}
					}
					catch (Exception ex) 
					{
						VelteviaException be = new VelteviaException(ex);
						be.TraceError();
						sBPMNName = string.Empty;
					}
				}

				txtName.Text = sBPMNName;
				if (sBPMNDescription == null) {
					sBPMNDescription = String.Empty;
				}

				// An annotation with no stored description shows its shape text as the
				// description.
				if ((sBPMNDescription.Length == 0) && (EditType == TelveBex.Engine.Attributes.AttributeEditType.Shape) &&
					(attrHelper.TargetID == Constants.ANNOTATION_ID)) {
					sBPMNDescription = sVisioShapeText;
				}

				txtDescription.Text = sBPMNDescription;
				// Shows the first tab that survived ConfigureLook's removals.
				tabAttrs.SelectedIndex = 0;
			}				
			catch (VelteviaException be) 
			{
				be.TraceError();
			}
			catch (Exception ex) 
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}
		
		/// <summary>
		/// File and Process edits keep only rows whose Destination matches. Shape edits see every
		/// row the helper returns.
		/// </summary>
		private void LoadAttributes()
		{
			try {
				availAttrs = attrHelper.GetShapeValidAttributes(false);
				if (EditType == TelveBex.Engine.Attributes.AttributeEditType.File) {
					// filter only for files 
					availAttrs.DefaultView.RowFilter = "Destination='file'";
				} else if (EditType == TelveBex.Engine.Attributes.AttributeEditType.Process) {
					// filter only for processes 
					availAttrs.DefaultView.RowFilter = "Destination='process'";
				}

				// Passes the view rather than the table, so the row filter, and the sort applied
				// later, take effect.
				GenerateAttributesLayoutNew(availAttrs.DefaultView);
			}
			catch (VelteviaException be) {
				be.TraceError();
				throw be;
			}
			catch (Exception ex) {
				VelteviaException bex = new VelteviaException(ex);
				bex.ProcessError();
				throw bex;
			}
		}

		/// <summary>
		/// Each column gets the width of its widest text, header included, measured in lblName's
		/// font plus 14 pixels. For range texts, Minimum "1" with an empty Maximum gives "1 - ", an
		/// empty Minimum with Maximum "9" gives " - 9", and both empty give an empty string.
		/// </summary>
		private void ComputeColumnWidths(DataView availAttrs, out int wName, out int wType, out int wRange)
		{
			wName = 0;
			wType = 0;
			wRange = 0;
			string namestr = lblPropName.Text;
			string typestr = lblType.Text;
			string rangestr = lblRange.Text;
			string modelstr = null;

			try {
				for (int i = 0; i < availAttrs.Count; i++) {
					DataRowView dr = availAttrs[i];
					// Rows with a null Name are left out of the name width, but they still count
					// for the type and range widths.
					if (dr["Name"] != System.DBNull.Value) {
						modelstr = dr["Name"].ToString();
						if (modelstr.Length > namestr.Length)
							namestr = modelstr;
					}

					modelstr = GUILanguage.Instance.GetString(dr["TypeId"].ToString(), "listAttributeTypes");
					if (modelstr.Length > typestr.Length)
						typestr = modelstr;

					string strMin = dr["Minimum"].ToString();
					string strMax = dr["Maximum"].ToString();
					if (strMin.Length > 0) {
						modelstr = strMin + " - ";
						if (strMax.Length > 0)
							modelstr += strMax;
					}
					else {
						if (strMax.Length > 0)
							modelstr = " - " + strMax;
						else
							modelstr = string.Empty;
					}

					if (modelstr.Length > rangestr.Length)
						rangestr = modelstr;
				}

				Graphics gr = Graphics.FromHwnd(base.Handle);
				SizeF sz = gr.MeasureString(namestr, lblName.Font);
				wName = (int)sz.Width + 14;
				sz = gr.MeasureString(typestr, lblName.Font);
				wType = (int)sz.Width + 14;
				sz = gr.MeasureString(rangestr, lblName.Font);
				wRange = (int)sz.Width + 14;
			}
			catch (VelteviaException be) {
				be.TraceError();
				throw be;
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Clearing pAttrs also removes the four header labels, so they are placed again below. An
		/// empty view shows only a message label, sized to the measured text plus 10 pixels. Errors
		/// close the form.
		/// </summary>
		private void GenerateAttributesLayoutNew(DataView availAttrs)
		{
			this.SuspendLayout();
			pAttrs.Controls.Clear();

			try {

				if (availAttrs.Count == 0) {

					lblPropName.Visible = false;
					lblValue.Visible = false;
					lblType.Visible = false;
					lblRange.Visible = false;
					string message = GUILanguage.Instance.GetMessageString("msgNoAttributes");
					Label label1 = new Label();
					label1.TextAlign = ContentAlignment.MiddleCenter;
					label1.Name = "noAttr1";
					label1.Location = new Point(1, 0);
					label1.Size = new Size(130, 16);
					label1.Text = message;
					Graphics grf = Graphics.FromHwnd(this.Handle);
					SizeF szf = grf.MeasureString(message, label1.Font);
					grf.Dispose();
					label1.Size = new Size((int)szf.Width + 10, 16);
					pAttrs.Controls.Add(label1);
				}
				else {

					// Columns start at x 31, which leaves room for the "+" button placed at x 2.
					// Columns are 10 pixels apart, and each value row is 20 pixels below the
					// previous one.
					int height = 2, wName, wType, wRange;
					int hspace = 10, xpos = 31;

					// compute the width of the columns
					ComputeColumnWidths(availAttrs, out wName, out wType, out wRange);
					this.lblPropName.Location = new Point(xpos, height);
					this.lblPropName.Size = new Size(wName, lblPropName.Height);
					pAttrs.Controls.Add(lblPropName);
					xpos += wName + hspace;

					// value column doesn't have width
					this.lblValue.Location = new Point(xpos, height);
					pAttrs.Controls.Add(lblValue);
					xpos += lblValue.Width + hspace;

					this.lblType.Size = new Size(wType, lblPropName.Height);
					this.lblType.Location = new Point(xpos, height);
					pAttrs.Controls.Add(lblType);
					xpos += wType + hspace;

					this.lblRange.Location = new Point(xpos, height);
					this.lblRange.Size = new Size(wRange, lblPropName.Height);
					pAttrs.Controls.Add(lblRange);
					xpos += wRange;

					// start the first attribute below the legend
					height += lblPropName.Height + 4;

					string prevID = null;
					bool gotNewAttribute = false;
					VelteviaAttribute byzioattr = null;

					// Sorting by ID keeps each attribute's values next to each other, which the
					// grouping below depends on. For example, rows A/0, A/1, B/0: the attribute
					// for A is built at row 0 and reused at row 1; row 1 is A's last value, and
					// row 2 is both the first and last value of B.
					availAttrs.Sort = "ID ASC, ValueIndex ASC";

					for (int i = 0; i < availAttrs.Count; i++) {

						gotNewAttribute = false;
						DataRowView dr = availAttrs[i];

						// Process command for a new VelteviaAttribute
						if (prevID != dr["ID"].ToString()) {

							// Create returns null for an unknown type id. The exception thrown
							// then reaches the catch below, which closes the form.
							AttributeType type = AttributeType.Create(dr["TypeId"].ToString(), dr["Minimum"].ToString(),
								dr["Maximum"].ToString(), dr["Default"].ToString());
							if (type == null) {
								throw new Exception("Invalid attribute type '" + dr["TypeId"] + "'");
							}
							byzioattr = new VelteviaAttribute((string)dr["id"],
								type,
								(int)dr["QuantityMin"],
								(int)dr["QuantityMax"],
								(bool)dr["IsEditable"]);
							byzioattr.AttributeName = (string)dr["Name"];
							byzioattr.AttributeDefaultName = (string)dr["DefaultName"];

							prevID = dr["ID"].ToString();
						}

						// Process command for control generation
						// If this is the last element of those pertaining to the attribute being processed...
						if ((i + 1 >= availAttrs.Count) ||
							(i < availAttrs.Count - 1 && availAttrs[i + 1]["ID"].ToString() != prevID)) {

							if (attrHelper.CheckAllowDynamicAddExtendedAttributes()) {
								Int32 nValIndex = (Int32)dr["ValueIndex"];
								// A "+" is offered only while another value still fits. With
								// QuantityMaximum 3, a last ValueIndex of 1 gives 3 <= 2, which is
								// false, so "+" is shown. A last ValueIndex of 2 gives 3 <= 3, so
								// no "+". A maximum of zero never gets one here; a negative one is unlimited.
								if (byzioattr.QuantityMaximum >= 0 && byzioattr.QuantityMaximum <= nValIndex + 1)
									gotNewAttribute = false;
								else {
									// generate the controls for the attribute...
									gotNewAttribute = true;
								}

							}
						}

						// Every row is laid out, first or repeat value alike. All rows of one ID
						// share the same VelteviaAttribute object. gotNewAttribute only decides
						// whether that row gets a "+" button.
						this.LayoutForAttributeHelperNew(byzioattr, height,
							wName, wType, wRange,
							hspace, i, (int)dr["ValueIndex"], dr["Value"], dr["TypeId"].ToString(), gotNewAttribute);

						height += 20;
					}
				}
			}
			catch (VelteviaException be) {
				be.TraceError();
				this.Close();
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				this.Close();
			}
			this.ResumeLayout(true);
		}

		/// <summary>
		/// Builds names such as "attrName3_1" from ("attrName", 3, 1), so each control in a row is
		/// unique per row index and value index.
		/// </summary>
		public static string ControlNameForAttrLayout(string basename, int indexForAttr, int indexForAttrVals)
		{
			return basename + indexForAttr.ToString() + "_" + indexForAttrVals.ToString();
		}

		/// <summary>
		/// Lays out one value row left to right: name label, the edit controls from the attribute
		/// type, an optional "+" button, the type label and the range label. Both initial layout
		/// and btn_Click call it.
		/// </summary>
		private void LayoutForAttributeHelperNew(VelteviaAttribute byzioattr, int height, int wName, int wType, int wRange, int hspace, int indControls, int ValueIndex, object attrValue, string currentType, bool addAddBtn)
		{
			int xpos = 31;

			try {
				// attribute name
				Label attrName = new Label();
				attrName.Name = ControlNameForAttrLayout("attrName", indControls, ValueIndex);
				attrName.Location = new Point(xpos, height);
				attrName.Size = new Size(wName, 16);
				attrName.Text = byzioattr.AttributeName;
				pAttrs.Controls.Add(attrName);
				xpos += attrName.Width + hspace;

				Control[] ctlattrs = byzioattr.AttributeType.GetAttributeEditControls(xpos, height,
					lblValue.Width, 18, indControls, ValueIndex, currentType, attrValue);
				if (!byzioattr.Editable) {
					foreach (Control c in ctlattrs) {
						c.Enabled = false;
					}
				}
				// Only the first edit control carries the tag. SaveChanges skips untagged
				// controls, so this is the control whose value gets stored.
				ctlattrs[0].Tag = new TagAttribute(byzioattr, indControls, ValueIndex);

				// For string attributes the second control is cast to a Button and opens
				// bEdit_Click. The error icon is padded so it clears that button.
				if (byzioattr.AttributeType.Type == "string") {
					errorProvider.SetIconPadding(ctlattrs[0], 45);
					((System.Windows.Forms.Button)ctlattrs[1]).Click += new System.EventHandler(this.bEdit_Click);
				}

				foreach (Control c in ctlattrs) {
					pAttrs.Controls.Add(c);
				}

				// The boolean combo is already in pAttrs when its source and selection are set.
				// The stored value is lower-cased to match the source, so "True" selects "true".
				if (byzioattr.AttributeType.Type == "boolean") {
					ComboBox box = (ComboBox)ctlattrs[0];
					box.DataSource = ((AttributeBooleanType)byzioattr.AttributeType).GetBooleanSource();
					object obj = byzioattr.AttributeType.GetAppropiateValue(byzioattr.AttributeType.Type, attrValue, true);
					if (obj != null) {
						box.SelectedValue = (obj.ToString().ToLower());
					}
				}
				xpos += lblValue.Width + hspace;

				// The "+" button shares the row's TagAttribute object. One vendor never gets the
				// button.
				if (addAddBtn && !CreateMenu.Global.CurrentVendor.Equals("ALVERO")) {
					Button btAdd = new Button();
					btAdd.Text = "+";
					btAdd.Size = new Size(20, 16);
					btAdd.Location = new Point(2, height);
					btAdd.Tag = (TagAttribute)ctlattrs[0].Tag;
					btAdd.Click += new System.EventHandler(this.btn_Click);
					pAttrs.Controls.Add(btAdd);
				}

				// attribute type
				Label attrType = new Label();
				attrType.Name = ControlNameForAttrLayout("attrType", indControls, ValueIndex);
				attrType.Location = new Point(xpos, height);
				attrType.Size = new Size(wType, 16);
				attrType.Text = GUILanguage.Instance.GetString(byzioattr.AttributeType.Type, "listAttributeTypes");
				pAttrs.Controls.Add(attrType);
				xpos += wType + hspace;

				// attribute range
				Label attrRange = new Label();
				attrRange.Name = ControlNameForAttrLayout("attrRange", indControls, ValueIndex);
				attrRange.Location = new Point(xpos, height);
				attrRange.Size = new Size(wRange, 16);
				attrRange.Text = byzioattr.AttributeType.GetRangeString();
				pAttrs.Controls.Add(attrRange);
			}
			catch (VelteviaException be) {
				be.TraceError();
				throw be;
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// The bitmap is drawn once, at the size of the first request; later calls return it
		/// whatever bounds they pass.
		/// </summary>
		private Image GetEditButtonImage(Rectangle bounds)
		{
			if (editButtonImage == null) {
				editButtonImage = new Bitmap(bounds.Width, bounds.Height);
				Graphics g = Graphics.FromImage(editButtonImage);
				ControlPaint.DrawComboButton(g, 0, 0, bounds.Width, bounds.Height, ButtonState.Flat);
			}
			return editButtonImage;
		}

		/// <summary>
		/// Places OK, Cancel and Help 10 pixels below the tab control, then sizes the form so the
		/// client area ends 10 pixels below the buttons. For example, a tab control at top 8 and
		/// 320 high puts the buttons at 338; with a 23-pixel button the client height becomes 371.
		/// </summary>
		private void MoveBellowControls()
		{
			int top = this.tabAttrs.Top + this.tabAttrs.Height + 10;
			this.bOK.Location = new Point(this.bOK.Left, top);
			this.bCancel.Location = new Point(this.bCancel.Left, top);
			this.btnHelp.Location = new Point(this.btnHelp.Left, top);

			top += this.bCancel.Height + 10;
			base.Size = new Size(base.Width, base.Size.Height - base.ClientSize.Height + top);
		}

		/// <summary>
		/// Returns false if any value is invalid or anything throws. Process edits gather values
		/// into one XmlGroupAttributesData and hand it to the helper. Other edits write the name,
		/// the description and each value directly as custom properties of the shape.
		/// </summary>
		private bool SaveChanges()
		{
			bool allLegalValues = true;

			try {
				AttributesHelper.XmlGroupAttributesData procAttrData = null;
				if (attrHelper.EditType == AttributeEditType.Process) {

					// With a pool selected, the trimmed name becomes the new process id and the
					// shape's text.
					if (IsPoolSelected) {
						attrHelper.NewProcessID = txtName.Text.Trim();
						EditedShape.Text = attrHelper.NewProcessID;
					}

					procAttrData = new AttributesHelper.XmlGroupAttributesData();
					procAttrData.BPMNName = txtName.Text;
					procAttrData.BPMNDescription = txtDescription.Text;
					procAttrData.OriginalId = attrHelper.GetProcessOriginalId();
				}
				else {
					AttributesHelper.SetCustomProperty(this._EditedShape, "BPMNName",
						GUILanguage.Instance.GetMessageString("Name"), PropType.Attribute, "string",
						txtName.Text, "1033");
					AttributesHelper.SetCustomProperty(this._EditedShape, "BPMNDescription",
						GUILanguage.Instance.GetMessageString("Description"), PropType.Attribute, "string",
						txtDescription.Text, "1033");
				}

				bool setFocus = true;
				// String to set control text when there is no control with a value set
				string noCtrlStr;
				foreach (Control ctrl in pAttrs.Controls) {
					// Value controls are recognised by the "attrVal" name prefix together with a
					// non-null tag.
					if ((ctrl.Tag != null) && (ctrl.Name.StartsWith("attrVal"))) {

						if (ctrl is TextBox) {
							// the text of the field is the string value to manage
							allLegalValues &= CheckAndStoreValue(ctrl, ctrl.Text, setFocus, procAttrData);
						}
						else if (ctrl is System.Windows.Forms.DateTimePicker) {
							// generate a string value form the date and time
							allLegalValues &= CheckAndStoreValue(ctrl,
								((System.Windows.Forms.DateTimePicker)ctrl).Value.ToString(),
								setFocus,
								procAttrData);
						}
						else if (ctrl is ComboBox) {
							// the selected value of the combo is the string value to manage
							noCtrlStr = false.ToString().ToLower();
							// A combo with no selection is stored as "false".
							if (((System.Windows.Forms.ComboBox)ctrl).SelectedValue != null) {
								noCtrlStr = ((System.Windows.Forms.ComboBox)ctrl).SelectedValue.ToString();
							}
							allLegalValues &= CheckAndStoreValue(ctrl, noCtrlStr, setFocus, procAttrData);
						}

						// only the first invalid value gets the focus
						if (!allLegalValues)
							setFocus = false;
						else if (attrHelper.EditType == AttributeEditType.Process) {
							// For Process edits this runs after each control while every value so
							// far is legal, and once more after the loop below.
							attrHelper.UpdateProcessAttributes(procAttrData);
						}
					}
				}
				if (allLegalValues && attrHelper.EditType == AttributeEditType.Process) {
					attrHelper.UpdateProcessAttributes(procAttrData);
				}

			}
			catch (VelteviaException be) {
				be.TraceError();
				allLegalValues = false;
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				allLegalValues = false;
			}
			return allLegalValues;
		}

		/// <summary>
		/// Validates one value with its attribute type. On failure it shows the message through
		/// errorProvider, focuses the control only when asked, and returns false. On success,
		/// Process edits add the value to procAttrData, which is null and unused for other edit
		/// types. Other edits store the value as a shape property named from the attribute id and
		/// value index, converted to its stored format.
		/// </summary>
		private bool CheckAndStoreValue(Control ctrl, string atvalue, bool setFocus, 
			AttributesHelper.XmlGroupAttributesData procAttrData)
		{
			try {
				TagAttribute attrCtrlTag = (TagAttribute)ctrl.Tag;
				string outErr = null;
				if (!attrCtrlTag.VelteviaAttr.AttributeType.IsValueStringValid(atvalue, out outErr)) {
					errorProvider.SetError(ctrl, outErr);
					if (setFocus) {
						ctrl.Focus();
					}
					return false;
				}

				if (attrHelper.EditType == AttributeEditType.Process) {
					procAttrData.SetAttribute(attrCtrlTag.VelteviaAttr.AttributeId,
						attrCtrlTag.VelteviaAttr.AttributeName,
						attrCtrlTag.ValueIndex,
						atvalue,
						attrCtrlTag.VelteviaAttr.AttributeType.Type);
				}
				else {
					AttributesHelper.SetCustomProperty(_EditedShape,
						AttributesHelper.ComputePropName(attrCtrlTag.VelteviaAttr.AttributeId,
						attrCtrlTag.ValueIndex),
						attrCtrlTag.VelteviaAttr.AttributeName,
						PropType.Attribute, attrCtrlTag.VelteviaAttr.AttributeType.Type,
						AttributesHelper.GetValueInStoreFormat(attrCtrlTag.VelteviaAttr.AttributeType.Type, atvalue),
						"1033"
						);
				}
			}

			catch (VelteviaException be) {
				be.TraceError();
				throw be;
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
			return true;
		}

		/// <summary>
		/// A failed save keeps the dialog open and switches to the Advanced tab where the invalid
		/// values are. bOK has no DialogResult of its own, so only the last line closes the form.
		/// </summary>
		private void bOK_Click(object sender, System.EventArgs e)
		{
			try {
				if (!SaveChanges()) {
					this.tabAttrs.SelectedTab = tabAttr;
					return;
				}

				// The undo scope is committed before the embedded editors' DoOk calls, which
				// therefore run after the scope has ended.
				if (UndoScopeID != -1) {
					EditedShape.Application.EndUndoScope(UndoScopeID, true);
					UndoScopeID = -1;
				}

				attrHelper.SetShapeTooltip();
				if (!attrHelper.ShouldNotDisplayDataFields()) {
					if (dataFieldsEditorn1 != null) {
						dataFieldsEditorn1.DoOk();
					}
					else if (dataFieldsEditor1 != null) {
						dataFieldsEditor1.DoOk();
					}
				}
				if (!attrHelper.ShouldNotDisplayFormalParameters()) {
					if (dfeFormalParams != null) {
						dfeFormalParams.DoOk();
					}
					else if (dfenFormalParams != null) {
						dfenFormalParams.DoOk();
					}
				}
				if (attrHelper.EditType == AttributeEditType.Process) {
					attrHelper.SwitchProcessIdFields();
				}
			}
			
			catch (VelteviaException be) 
			{
				be.TraceError();
			}
			catch (Exception ex) 
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}

			// Reached even when a step above threw, so the dialog closes as OK either way. Closed
			// then finds UndoScopeID at -1 and does nothing.
			this.DialogResult = DialogResult.OK;
		}

		private void frmFillShapeAttributes_Closed(object sender, System.EventArgs e)
		{
			// Reached on Cancel, the close box, or Load's early close. The open scope ends with
			// commit false, so Visio discards the changes made inside it.
			if (UndoScopeID != -1) {
				try {
					EditedShape.Application.EndUndoScope(UndoScopeID, false);
					UndoScopeID = -1;
				} catch (VelteviaException be) {
					be.TraceError();
				} catch (Exception ex) {
					VelteviaException be = new VelteviaException(ex);
					be.ProcessError();
				}
			}
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			try {
				// Opens the help file named by ExportContext at a fixed topic page.
				string helpFile = ExportContext.GetHelpFile;
				Help.ShowHelp(this, helpFile, "Using Veltevia Features.html");
			}
			catch (VelteviaException be) {
				be.TraceError();
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// The clicked button's Tag holds the row's text box, whose own Tag holds the TagAttribute.
		/// The larger editor starts from the current text and takes the type's maximum length when
		/// one exists. Its result replaces the text only on OK, and it is still validated at save
		/// time.
		/// </summary>
		private void bEdit_Click(object sender, System.EventArgs e)
		{
			try {
				TextBox textBox = (TextBox)((Button)sender).Tag;
				TagAttribute tagAtt = (TagAttribute)textBox.Tag;
				frmEditAttributeValue edit = new frmEditAttributeValue();
				edit.AttrValue = textBox.Text;
				edit.MinLength = 0;
				if (tagAtt.VelteviaAttr.AttributeType.HasMax)
					edit.MaxLength = ((AttributeStringType)tagAtt.VelteviaAttr.AttributeType).Max;

				if (edit.ShowDialog(this) == DialogResult.OK) {
					textBox.Text = edit.AttrValue;
				}
			}
			catch (VelteviaException be) {
				be.TraceError();
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// Inserts a new empty value row below the clicked "+" row. Everything lower than btn.Top +
		/// 10 moves down 20 pixels, the new row takes ValueIndex + 1, and the button is removed.
		/// The header widths equal the computed column widths, so the columns line up. With
		/// QuantityMaximum 3, clicking on value 0 adds value 1, which gets a "+" since 3 &gt; 2;
		/// clicking that adds value 2, and 3 &gt; 3 is false, so no further "+".
		/// </summary>
		private void btn_Click(object sender, System.EventArgs e)
		{
			try {
				this.pAttrs.SuspendLayout();
				Button btn = sender as Button;
				TagAttribute tagAtt = (TagAttribute)btn.Tag;
				TranslateControls(20, btn.Top + 10);
				LayoutForAttributeHelperNew(tagAtt.VelteviaAttr, btn.Top + 20, lblPropName.Width, lblType.Width,
					lblRange.Width,
					10, tagAtt.AttrIndex, tagAtt.ValueIndex + 1, null, tagAtt.VelteviaAttr.AttributeType.Type,
					tagAtt.VelteviaAttr.QuantityMaximum < 0 || tagAtt.VelteviaAttr.QuantityMaximum > (tagAtt.ValueIndex + 2));
				btn.Tag = null;
				this.pAttrs.Controls.Remove(btn);
				this.pAttrs.ResumeLayout();
			}
			catch (VelteviaException be) {
				be.TraceError();
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// Moves only controls strictly below startY; controls on the clicked row stay where they
		/// are.
		/// </summary>
		private void TranslateControls(int dy, int startY)
		{
			foreach (Control c in pAttrs.Controls) {
				if (c.Top > startY) {
					c.Location = new Point(c.Left, c.Top + dy);
				}
			}
		}

		/// <summary>
		/// Synchronization runs first so the rebuilt list shows the updated parameters. Failures in
		/// these first calls happen outside the try and reach Load's handler.
		/// </summary>
		private void LoadBusinessDefinition()
		{
			if (attrHelper.ParameterIsSynchronizedToItsReferences()) {
				attrHelper.SynchronizeParametersToTheirRefs();
			}
			this.dtBizDef = this.attrHelper.CreateDSParameters(false);
			lwBiz.Items.Clear();
			try {
				foreach (DataRowView dr in this.dtBizDef.DefaultView) {
					AddDataFieldItem(dr.Row);
				}
			}
			catch (VelteviaException be) {
				be.TraceError();
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// Sub-items follow the header order. The Is Array value is added only when the vendor flag
		/// that kept that column is set. The item's Tag holds the row ID, which btnAdd_Click
		/// replaces with the new parameter's ID.
		/// </summary>
		private void AddDataFieldItem(DataRow rowDF)
		{
			ListViewItem item = new ListViewItem(rowDF["Name"].ToString());
			item.SubItems.Add(rowDF["Description"].ToString());
			item.SubItems.Add(rowDF["TypeName"].ToString());
			if (vendorContext.UseDataFieldIsArray)
				item.SubItems.Add(rowDF["IsArray"].ToString());
			item.Tag = rowDF["ID"];
			lwBiz.Items.Add(item);
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			try {
				// Deletes the parameter property named by the selected item's escaped Tag from the
				// shape at once, inside the dialog's undo scope, then removes the item from the
				// list.
				if (lwBiz.SelectedItems.Count > 0) {
					AttributesHelper.DeleteCustomProperty(this._EditedShape, PropType.Parameter,
						DataShapes.EscapeId(lwBiz.SelectedItems[0].Tag.ToString()));
					lwBiz.SelectedItems[0].Remove();
				}
			}
			catch (VelteviaException be) {
				be.TraceError();
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// Offers data fields (package and process, or process only, depending on the vendor) and,
		/// where the vendor has them, formal parameters. Each selected entry becomes a new
		/// parameter with a fresh ID, direction "INOUT" and its source id, and a list item tagged
		/// with the new ID so Delete targets it.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			frmSelectDataField selDataField = new frmSelectDataField(this.attrHelper);

			try {
				// FORMAL PARAMS (PROC)
				DataTable dtFormalParams = null;
				if (attrHelper.VendorHasFormalParameters()) {
					dtFormalParams = attrHelper.CreateDSFormalParameters();
				}

				// FIELDS FOR INPUT-OUPUT (PROC)
				DataTable dtInputOutput = null;

				if (attrHelper.VendorHasPackageDataFields()) {
					// package DF and PROC DF
					dtInputOutput = attrHelper.CreateDSDataFieldsPackageAndProcess();
				}
				else {
					dtInputOutput = attrHelper.CreateDSDataFields();
				}

				selDataField.SourceDataFields = dtInputOutput;
				selDataField.SourceFormalParameters = dtFormalParams;

				DataRow rowDF;

				if (selDataField.ShowDialog(this) == DialogResult.OK) {
					// FORMAL PARAMS
					if (attrHelper.VendorHasFormalParameters() && (selDataField.SelectedFParamsIDs != null)) {
						string strFPName = string.Empty;
						foreach (string idfp in selDataField.SelectedFParamsIDs) {
							strFPName = DataFields.GenerateNewID();
							// Quotes are doubled for the RowFilter syntax, so the id O'Neil
							// becomes ID='O''Neil'. The first matching row is then used.
							dtFormalParams.DefaultView.RowFilter = "ID='" + idfp.Replace("'", "''") + "'";
							rowDF = dtFormalParams.DefaultView[0].Row;
							attrHelper.SetParameter(strFPName,
								rowDF["Name"].ToString(),
								rowDF["TypeID"].ToString(),
								(bool)rowDF["IsArray"],
								string.Empty,
								rowDF["Description"].ToString(),
							"INOUT", idfp, 2);
							AddDataFieldItem(rowDF);
							lwBiz.Items[lwBiz.Items.Count - 1].Tag = strFPName;
						}
					}
					// PACKAGE OR PROCESS DATA FIELDS (PROC)
					if (selDataField.SelectedDFIDs != null) {
						string strDFName;
						foreach (string iddf in selDataField.SelectedDFIDs) {
							dtInputOutput.DefaultView.RowFilter = "ID='" + iddf.Replace("'", "''") + "'";
							rowDF = dtInputOutput.DefaultView[0].Row;
							strDFName = DataFields.GenerateNewID();

							AddDataFieldItem(dtInputOutput.DefaultView[0].Row);
							lwBiz.Items[lwBiz.Items.Count - 1].Tag = strDFName;
							if (attrHelper.VendorHasPackageDataFields()) {
								attrHelper.SetParameter(strDFName,
									rowDF["Name"].ToString(),
									rowDF["TypeID"].ToString(),
									(bool)rowDF["IsArray"],
									string.Empty,
									rowDF["Description"].ToString(),
									"INOUT", iddf, (int)rowDF["Scope"]);
							}
							else {
								attrHelper.SetParameter(strDFName,
									rowDF["Name"].ToString(),
									rowDF["TypeID"].ToString(),
									(bool)rowDF["IsArray"],
									string.Empty,
									rowDF["Description"].ToString(),
									"INOUT", iddf, 0);
							}
						}
					}
				}
				selDataField.Dispose();

			}
			catch (VelteviaException be) {
				be.TraceError();
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// True when the text of any list item's Tag equals id.
		/// </summary>
		private bool GetExists(string id)
		{
			foreach (ListViewItem item in lwBiz.Items) {
				if (item.Tag.ToString() == id) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Opens the definition dialog for this process and shape, and rebuilds the parameter list
		/// only when it returns OK. Unexpected errors are reported with a mapping error message and
		/// title.
		/// </summary>
		private void btnDefine_Click(object sender, System.EventArgs e)
		{
			// get the application process id from the shape
			frmDataFieldsDefinition frm = new frmDataFieldsDefinition(this.attrHelper.ProcessID, _EditedShape);
			try {
				if (frm.ShowDialog() == DialogResult.OK) {
					this.LoadBusinessDefinition();
				}
			}
			catch (VelteviaException be) {
				be.TraceError();
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex, GUILanguage.Instance.GetErrorString(13), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
				be.ProcessError();
			}
			frm.Dispose();
		}

	}
}
