/*
 * Shows a modal dialog that edits the attributes stored on one Visio shape, which may be an
 * ordinary shape, a process or a file. The constructor checks the shape and builds an
 * AttributesHelper, which does every read and write of shape data. On load the form opens a Visio
 * undo scope, lets the helper resolve the mapping or target, removes the tabs the helper hides,
 * and binds the DataTables to the grids. Column-change events on those tables mark invalid cells
 * with column errors. OK writes everything back and commits the undo scope; any other close ends
 * an open scope without committing.
 */
namespace TelveBex.AttributesUI
{
	#region Using directives.
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Data;
	using System.Windows.Forms;

	using System.IO;

	using Visio = Microsoft.Office.Interop.Visio;
	using DataGridComboBox = TelveBex.CustomControls;

	using TelveBex.Utility;
	using TelveBex.Partner.Shapes;
	using TelveBex.Utility.Language;
	using TelveBex.Engine.Context;
	using TelveBex.Engine.Attributes;
	using TelveBex.Engine.Structure;
    #endregion Using directives.

    public class frmSpecificAttributes : System.Windows.Forms.Form
	{
		#region Fields
		/// <summary>
		/// Created in the constructor and kept for the dialog's life; every query and update of the
		/// shape's attributes, parameters and process ID goes through it.
		/// </summary>
		private AttributesHelper attrHelper;
		/// <summary>
		/// Decides the title, which tabs remain, and which save path btnOK_Click and LoadData take.
		/// </summary>
		private AttributeEditType _EditType;
		private Visio.Shape _EditedShape;
		/// <summary>
		/// When true, an Attribute edit uses the data-fields editor instead of the parameters grid,
		/// both when loading and when saving.
		/// </summary>
		private bool _bIsPoolSelected;
		/// <summary>
		/// Holds -1 when no undo scope is open. The Load handler sets it, OK commits the scope and
		/// resets it, and the Closed handler ends any scope still open.
		/// </summary>
		private int UndoScopeID;
		private System.Windows.Forms.TabControl tabAttr;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TabPage tpageGeneral;
		private System.Windows.Forms.TabPage tpageAdvanced;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.DataGrid dgAttributes;
		private System.Windows.Forms.TabPage tpageDataFields;
		private System.Windows.Forms.TabPage tpageParameters;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button btnDeleteParam;
		private System.Windows.Forms.Button btnEditDF;
		private System.Windows.Forms.DataGrid dgDataFieldsVals;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Button btnAddMulti;
		/// <summary>
		/// Created only by ConfigureDataFieldsEditor, so it stays null while the Data Fields tab is
		/// hidden.
		/// </summary>
		private DataFieldsEditorn dataFieldsEditorn1;
		private System.Windows.Forms.Button btnAddParam;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TabPage tabFormalParameters;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created only by ConfigureFormalParametersEditor, so it stays null while the Formal
		/// Parameters tab is hidden.
		/// </summary>
		private DataFieldsEditorn dfenFormalParams;

		private ExportContext VelteviaContext = new ExportContext();
		private VendorContext vendorContext = new VendorContext();
		private GUIContext GuiContext = new GUIContext();
		/// <summary>
		/// A second view over the data-field definitions, kept apart from the table's DefaultView.
		/// The name combo binds the DefaultView, so filtering this view in currentDF_ColumnChanged
		/// leaves the combo list whole. It is null until the parameters grid is set up.
		/// </summary>
		private DataView vwDFD = null;
		#endregion Fields

		#region Interface

		#region Properties

		public AttributeEditType EditType
		{
			get { return _EditType; }
			set { _EditType = value; }
		}

		public Visio.Shape EditedShape
		{
			get { return _EditedShape; }
			set { 
				// Rejecting null here lets the other members dereference the shape without checks
				// once the dialog is built.
				if (value == null)
					throw new ArgumentNullException("editedShape" ,GUILanguage.Instance.GetMessageString("msgEditedShapeNull"));
				_EditedShape = value;
			}
		}

		public Boolean IsPoolSelected
		{
			get { return _bIsPoolSelected; }
			set { _bIsPoolSelected = value; }
		}
		#endregion Properties

		#region Constructor
		public frmSpecificAttributes(Visio.Shape editedShape, AttributeEditType EditType, string processID)
		{
			// Controls must exist before LoadLanguageStrings can relabel them.
			this.InitializeComponent();
			try
			{
				if (editedShape == null)
					throw new ArgumentNullException("editedShape" ,GUILanguage.Instance.GetMessageString("msgEditedShapeNull"));
				this._EditedShape = editedShape;
				this._EditType = EditType;
				UndoScopeID = -1;
				GUILanguage.Instance.LoadLanguageStrings(this);
				attrHelper = new AttributesHelper(_EditedShape, _EditType, processID);
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
				// Errors are traced and rethrown as VelteviaException, so the caller never gets a
				// half-built dialog.
				throw bzErr;
			}
			catch (Exception ex)
			{
				// Any other exception is wrapped, processed and rethrown as a VelteviaException.
				VelteviaException  bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
				throw bzErr;
			}
		}
		#endregion Constructor

		#region VelteviaDispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion VelteviaDispose

		#endregion Interface

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds five tab pages. Data Fields and Formal Parameters start empty and get their
		/// editor controls at load time. btnAddMulti starts hidden. Cancel closes the form only
		/// through its DialogResult, which fires the Closed handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmSpecificAttributes));
			this.tabAttr = new System.Windows.Forms.TabControl();
			this.tpageGeneral = new System.Windows.Forms.TabPage();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblName = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.tpageDataFields = new System.Windows.Forms.TabPage();
			this.tpageParameters = new System.Windows.Forms.TabPage();
			this.dgDataFieldsVals = new System.Windows.Forms.DataGrid();
			this.panel3 = new System.Windows.Forms.Panel();
			this.btnAddParam = new System.Windows.Forms.Button();
			this.btnEditDF = new System.Windows.Forms.Button();
			this.btnDeleteParam = new System.Windows.Forms.Button();
			this.tpageAdvanced = new System.Windows.Forms.TabPage();
			this.dgAttributes = new System.Windows.Forms.DataGrid();
			this.panel4 = new System.Windows.Forms.Panel();
			this.btnAddMulti = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tabFormalParameters = new System.Windows.Forms.TabPage();
			this.tabAttr.SuspendLayout();
			this.tpageGeneral.SuspendLayout();
			this.tpageParameters.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgDataFieldsVals)).BeginInit();
			this.panel3.SuspendLayout();
			this.tpageAdvanced.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgAttributes)).BeginInit();
			this.panel4.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabAttr
			// 
			this.tabAttr.Controls.Add(this.tpageGeneral);
			this.tabAttr.Controls.Add(this.tpageDataFields);
			this.tabAttr.Controls.Add(this.tpageParameters);
			this.tabAttr.Controls.Add(this.tpageAdvanced);
			this.tabAttr.Controls.Add(this.tabFormalParameters);
			this.tabAttr.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabAttr.Location = new System.Drawing.Point(0, 0);
			this.tabAttr.Name = "tabAttr";
			this.tabAttr.SelectedIndex = 0;
			this.tabAttr.Size = new System.Drawing.Size(728, 241);
			this.tabAttr.TabIndex = 0;
			// 
			// tpageGeneral
			// 
			this.tpageGeneral.Controls.Add(this.txtDescription);
			this.tpageGeneral.Controls.Add(this.txtName);
			this.tpageGeneral.Controls.Add(this.lblName);
			this.tpageGeneral.Controls.Add(this.lblDescription);
			this.tpageGeneral.Location = new System.Drawing.Point(4, 22);
			this.tpageGeneral.Name = "tpageGeneral";
			this.tpageGeneral.Size = new System.Drawing.Size(720, 215);
			this.tpageGeneral.TabIndex = 0;
			this.tpageGeneral.Text = "General";
			// 
			// txtDescription
			// 
			this.txtDescription.AcceptsReturn = true;
			this.txtDescription.AccessibleDescription = "Description";
			this.txtDescription.AccessibleName = "Description";
			this.txtDescription.Location = new System.Drawing.Point(16, 64);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(688, 144);
			this.txtDescription.TabIndex = 10;
			this.txtDescription.Text = "";
			// 
			// txtName
			// 
			this.txtName.AccessibleDescription = "Name";
			this.txtName.AccessibleName = "Name";
			this.txtName.Location = new System.Drawing.Point(72, 8);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(632, 20);
			this.txtName.TabIndex = 9;
			this.txtName.Text = "";
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(16, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(56, 16);
			this.lblName.TabIndex = 12;
			this.lblName.Text = "Name:";
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(16, 40);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(64, 16);
			this.lblDescription.TabIndex = 11;
			this.lblDescription.Text = "Description:";
			// 
			// tpageDataFields
			// 
			this.tpageDataFields.Location = new System.Drawing.Point(4, 22);
			this.tpageDataFields.Name = "tpageDataFields";
			this.tpageDataFields.Size = new System.Drawing.Size(720, 215);
			this.tpageDataFields.TabIndex = 2;
			this.tpageDataFields.Text = "Data Fields";
			// 
			// tpageParameters
			// 
			this.tpageParameters.Controls.Add(this.dgDataFieldsVals);
			this.tpageParameters.Controls.Add(this.panel3);
			this.tpageParameters.Location = new System.Drawing.Point(4, 22);
			this.tpageParameters.Name = "tpageParameters";
			this.tpageParameters.Size = new System.Drawing.Size(720, 215);
			this.tpageParameters.TabIndex = 3;
			this.tpageParameters.Text = "Parameters";
			// 
			// dgDataFieldsVals
			// 
			this.dgDataFieldsVals.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgDataFieldsVals.CaptionVisible = false;
			this.dgDataFieldsVals.DataMember = "";
			this.dgDataFieldsVals.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgDataFieldsVals.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgDataFieldsVals.Location = new System.Drawing.Point(0, 24);
			this.dgDataFieldsVals.Name = "dgDataFieldsVals";
			this.dgDataFieldsVals.Size = new System.Drawing.Size(720, 191);
			this.dgDataFieldsVals.TabIndex = 3;
			this.dgDataFieldsVals.CurrentCellChanged += new System.EventHandler(this.dgDataFieldsVals_CurrentCellChanged);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.btnAddParam);
			this.panel3.Controls.Add(this.btnEditDF);
			this.panel3.Controls.Add(this.btnDeleteParam);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(720, 24);
			this.panel3.TabIndex = 4;
			// 
			// btnAddParam
			// 
			this.btnAddParam.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddParam.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnAddParam.BackgroundImage")));
			this.btnAddParam.Location = new System.Drawing.Point(648, 4);
			this.btnAddParam.Name = "btnAddParam";
			this.btnAddParam.Size = new System.Drawing.Size(16, 16);
			this.btnAddParam.TabIndex = 2;
			this.btnAddParam.Click += new System.EventHandler(this.btnAddParam_Click);
			// 
			// btnEditDF
			// 
			this.btnEditDF.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnEditDF.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnEditDF.BackgroundImage")));
			this.btnEditDF.Location = new System.Drawing.Point(672, 4);
			this.btnEditDF.Name = "btnEditDF";
			this.btnEditDF.Size = new System.Drawing.Size(16, 16);
			this.btnEditDF.TabIndex = 1;
			this.btnEditDF.Click += new System.EventHandler(this.btnEditDF_Click);
			// 
			// btnDeleteParam
			// 
			this.btnDeleteParam.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDeleteParam.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnDeleteParam.BackgroundImage")));
			this.btnDeleteParam.Location = new System.Drawing.Point(696, 4);
			this.btnDeleteParam.Name = "btnDeleteParam";
			this.btnDeleteParam.Size = new System.Drawing.Size(16, 16);
			this.btnDeleteParam.TabIndex = 0;
			this.btnDeleteParam.Click += new System.EventHandler(this.btnDeleteParam_Click);
			// 
			// tpageAdvanced
			// 
			this.tpageAdvanced.Controls.Add(this.dgAttributes);
			this.tpageAdvanced.Controls.Add(this.panel4);
			this.tpageAdvanced.Location = new System.Drawing.Point(4, 22);
			this.tpageAdvanced.Name = "tpageAdvanced";
			this.tpageAdvanced.Size = new System.Drawing.Size(720, 215);
			this.tpageAdvanced.TabIndex = 1;
			this.tpageAdvanced.Text = "Advanced";
			// 
			// dgAttributes
			// 
			this.dgAttributes.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgAttributes.CaptionVisible = false;
			this.dgAttributes.DataMember = "";
			this.dgAttributes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgAttributes.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgAttributes.Location = new System.Drawing.Point(0, 24);
			this.dgAttributes.Name = "dgAttributes";
			this.dgAttributes.Size = new System.Drawing.Size(720, 191);
			this.dgAttributes.TabIndex = 0;
			this.dgAttributes.Resize += new System.EventHandler(this.dgAttributes_Resize);
			this.dgAttributes.CurrentCellChanged += new System.EventHandler(this.dgAttributes_CurrentCellChanged);
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.btnAddMulti);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(720, 24);
			this.panel4.TabIndex = 3;
			// 
			// btnAddMulti
			// 
			this.btnAddMulti.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddMulti.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnAddMulti.BackgroundImage")));
			this.btnAddMulti.Location = new System.Drawing.Point(696, 2);
			this.btnAddMulti.Name = "btnAddMulti";
			this.btnAddMulti.Size = new System.Drawing.Size(16, 16);
			this.btnAddMulti.TabIndex = 0;
			this.btnAddMulti.Visible = false;
			this.btnAddMulti.Click += new System.EventHandler(this.btnAddMulti_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnHelp);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.btnOK);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 241);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(728, 32);
			this.panel1.TabIndex = 1;
			// 
			// btnHelp
			// 
			this.btnHelp.AccessibleDescription = "OK";
			this.btnHelp.AccessibleName = "OK";
			this.btnHelp.Location = new System.Drawing.Point(632, 4);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.TabIndex = 8;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.AccessibleDescription = "OK";
			this.btnCancel.AccessibleName = "OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(536, 4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOK
			// 
			this.btnOK.AccessibleDescription = "OK";
			this.btnOK.AccessibleName = "OK";
			this.btnOK.Location = new System.Drawing.Point(448, 4);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// tabFormalParameters
			// 
			this.tabFormalParameters.Location = new System.Drawing.Point(4, 22);
			this.tabFormalParameters.Name = "tabFormalParameters";
			this.tabFormalParameters.Size = new System.Drawing.Size(720, 215);
			this.tabFormalParameters.TabIndex = 4;
			this.tabFormalParameters.Text = "Formal Parameters";
			// 
			// frmSpecificAttributes
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(728, 273);
			this.Controls.Add(this.tabAttr);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSpecificAttributes";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "frmSpecificAttributes";
			this.Load += new System.EventHandler(this.frmSpecificAttributes_Load);
			this.Closed += new System.EventHandler(this.frmSpecificAttributes_Closed);
			this.tabAttr.ResumeLayout(false);
			this.tpageGeneral.ResumeLayout(false);
			this.tpageParameters.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgDataFieldsVals)).EndInit();
			this.panel3.ResumeLayout(false);
			this.tpageAdvanced.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgAttributes)).EndInit();
			this.panel4.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion Windows Form Designer generated code

		#region Event Handlers.

		#region Event Handlers for Form.

		#region Handler : frmSpecificAttributes_Load
		private void frmSpecificAttributes_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Opened before anything can change the shape, so every later edit belongs to one
				// undo step.
				UndoScopeID = EditedShape.Application.BeginUndoScope("Edit Veltevia Shape Attributes");
				if (_EditType == AttributeEditType.Attribute)
				{
					// A true result means the dialog should not be shown, so it closes as Cancel.
					// Closed then ends the scope opened above.
					if (attrHelper.ResolveMapping())
					{
						Close();
						this.DialogResult = DialogResult.Cancel;
						return;
					}
				}
				else
				{
					if (attrHelper.ResolveTarget(true))
					{
						Close();
						this.DialogResult = DialogResult.Cancel;
						return;
					}
				}
                
				// Must run before LoadData, which calls InitializeControls on dataFieldsEditorn1,
				// and ConfigureLook is what creates that editor.
				ConfigureLook();
				LoadData();
				// Tabs may have been removed, so the first remaining page is selected.
				if (tabAttr.TabPages.Count > 0)
					tabAttr.SelectedIndex = 0;
			}
			catch (VelteviaException bzErr)
			{
				// Load errors are only traced here, not rethrown.
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : frmSpecificAttributes_Load

		private void frmSpecificAttributes_Closed(object sender, System.EventArgs e)
		{
			// After a successful OK this is already -1, so only a scope left open by Cancel, an
			// early close or a failed save ends here, and it ends with commit set to false.
			if (UndoScopeID != - 1)
			{
				try
				{
					EditedShape.Application.EndUndoScope(UndoScopeID, false);
					UndoScopeID = -1;
				}
				catch (VelteviaException bzErr)
				{
					bzErr.TraceError();
				}
				catch (Exception ex)
				{
					VelteviaException bzErr = new VelteviaException (ex);
					bzErr.ProcessError();
				}
			}
		}

		#endregion Event Handlers for Form.

		#region Event Handlers Advanced Tab

		#region Handler : btnAddMulti_Click
		/// <summary>
		/// Adds another value row for a multi-valued attribute in the Advanced grid. It copies the
		/// current row, gives the copy the next ValueIndex and the attribute's default value, and
		/// refuses when the limit is reached.
		/// </summary>
		private void btnAddMulti_Click(object sender, System.EventArgs e)
		{
			try
			{
				CurrencyManager cm = this.BindingContext[dgAttributes.DataSource] as CurrencyManager;
				if (cm.Position >= 0 && cm.Current != null)
				{
					DataRowView drv = cm.Current as DataRowView;

					// A QuantityMax of 0 or less skips the limit check below.
					Int32 max = (Int32) drv["QuantityMax"];
					// Takes the highest ValueIndex among all rows with the same Id. It counts the
					// current row, so at least one row always matches.
					Int32 maxIndex = Convert.ToInt32(drv.Row.Table.Compute("MAX(ValueIndex)", "Id='"+drv["Id"].ToString()+"'" ));
					// With QuantityMax 3 and indexes 0, 1, 2 present, maxIndex is 2 and 3 <= 3
					// returns. With indexes 0 and 1, 3 <= 2 is false, so a row with index 2 is
					// added.
					if (max > 0 && max <= maxIndex+1)
						return;

					DataRow newRow = drv.DataView.Table.NewRow();
					newRow.BeginEdit();
					foreach (DataColumn c in drv.Row.Table.Columns)
					{
						newRow[c.ColumnName] = drv[c.ColumnName];
					}
					newRow["ValueIndex"] = maxIndex+1;
					newRow["Value"] = drv["Default"];
					newRow.EndEdit();

					// Added to the table directly, because the view has AllowNew set to false.
					drv.DataView.Table.Rows.Add(newRow);

					DataFieldsEditorn.EnsureSelectRow(dgAttributes, newRow);
				}
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : btnAddMulti_Click

		#region Handler : currentAttributes_ColumnChanging
		/// <summary>
		/// Runs on every column change of the attributes table. It does not reject a bad value: the
		/// value is still stored, but the cell carries an error. UpdateCurrentAttributes later
		/// checks HasErrors and skips rows that have errors.
		/// </summary>
		private void currentAttributes_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			try
			{
				string error = ValidateAttributeRow(e.Row, e.Column, e.ProposedValue);
				if (error.Length > 0)
				{
					e.Row.SetColumnError(e.Column, error);
				}
				else
				{
					// An empty error string removes an error left by an earlier invalid value.
					e.Row.SetColumnError(e.Column, string.Empty); // clear error ---> valid.
				}
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : currentAttributes_ColumnChanging

		#region Handler : dgAttributes_Resize
		private void dgAttributes_Resize(object sender, System.EventArgs e)
		{
		}
		#endregion Handler : dgAttributes_Resize

		#endregion Event Handlers Advanced Tab

		#region Event Handlers Parameters Tab
		#region Handler : currentDF_ColumnChanging
		/// <summary>
		/// Works like the attributes handler but for the parameters table. The errors it marks are
		/// checked by UpdateCurrentParameters and by the duplicate-name check.
		/// </summary>
		private void currentDF_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			try
			{
				string error = ValidateDataFieldRow(e.Row, e.Column, e.ProposedValue);
				if (error.Length > 0)
				{
					e.Row.SetColumnError(e.Column, error);
				}
				else
				{
					e.Row.SetColumnError(e.Column, string.Empty); // clear error ---> valid.
				}
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : currentDF_ColumnChanging

		#region Handler : btnAddParam_Click
		private void btnAddParam_Click(object sender, System.EventArgs e)
		{
			try
			{
				DataTable table = ((DataView)dgDataFieldsVals.DataSource).Table;
				// The row goes into the table behind the grid's view. AddNewParamRow also handles
				// the case where the grid is empty.
				DataFieldsEditorn.EnsureSelectRow(dgDataFieldsVals, AddNewParamRow(table));
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : btnAddParam_Click

		#region Handler : btnDeleteParam_Click
		private void btnDeleteParam_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The grid's own deletion is switched off through AllowDelete on the view, so this
				// button is the only way to remove a parameter.
				CurrencyManager cm = this.BindingContext[dgDataFieldsVals.DataSource] as CurrencyManager;
				// Row.Delete removes a newly added row and marks any other row as deleted. Either
				// way the row leaves the view, so cm.Count falls.
				if (cm.Position >= 0 && cm.Current != null)
				{
					((DataRowView) cm.Current).Row.Delete();

					// Set datagrid selection to first row if needed.
						if (cm.Count > 0) // is there again some rows ?
						{
							cm.Position = 0;
							dgDataFieldsVals.Select(0);
						}
				}
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : btnDeleteParam_Click

		#region Handler : currentDF_ColumnChanged
		/// <summary>
		/// Runs after a parameters cell is stored. A new name copies the matching definition's
		/// type, description and value into the row. A new extended type splits into TypeId and
		/// IsArray.
		/// </summary>
		private void currentDF_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			try
			{
				if (e.Column.ColumnName == "Name")
				{
					string oldValue = null;
					string newValue = e.ProposedValue.ToString();

					// A newly added row has no Original version. Its oldValue stays null, so any
					// name counts as a change.
					if (e.Row.HasVersion(DataRowVersion.Original))
					{
						oldValue = e.Row["Name", DataRowVersion.Original].ToString();
					}

					if (oldValue == null || oldValue != newValue)
					{
						// Quotes are doubled for the filter syntax. For example, O'Neil becomes
						// Name='O''Neil'.
						vwDFD.RowFilter = "Name='" + newValue.Replace("'", "''") + "'";
						if (vwDFD.Count > 0)
						{
							// When no definition matches, the name the user typed is kept along
							// with the row's other values.
							ExtractParametersValuesFromField(vwDFD[0], e);
						}
						// else leave with our value.
					}
				}
				else if (e.Column.ColumnName == "ExTypeId")
				{
					// An empty type is treated as "string" when TypeId and IsArray are worked out
					// below.
					if (e.ProposedValue == null || e.ProposedValue == DBNull.Value || e.ProposedValue.ToString().Length == 0)
						e.ProposedValue = "string";
					// For "arrayint", TypeId becomes "int" and IsArray becomes true. Setting those
					// columns does not come back to this branch, because the branch reacts only to
					// ExTypeId.
					if (e.ProposedValue.ToString().StartsWith("array"))
					{
						e.Row["TypeId"] = e.ProposedValue.ToString().Substring("array".Length);
						e.Row["IsArray"] = true;
					}
					else
					{
						e.Row["TypeId"] = e.ProposedValue;
						e.Row["IsArray"] = false;
					}
				}
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : currentDF_ColumnChanged

		#region Handler : dgDataFieldsVals_CurrentCellChanged
		private void dgDataFieldsVals_CurrentCellChanged(object sender, System.EventArgs e)
		{
			try
			{
				DataGrid dg = sender as DataGrid;
				// Moving the current cell highlights its whole row. A negative RowNumber means
				// there is no row to select.
				if (dg.CurrentCell.RowNumber >= 0)
				{
					dg.Select(dg.CurrentCell.RowNumber);
				}
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : dgDataFieldsVals_CurrentCellChanged

		#region Handler : dgAttributes_CurrentCellChanged
		private void dgAttributes_CurrentCellChanged(object sender, System.EventArgs e)
		{
			try
			{
				DataGrid dg = sender as DataGrid;
				if (dg.CurrentCell.RowNumber >= 0)
				{
					dg.Select(dg.CurrentCell.RowNumber);
				}
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : dgAttributes_CurrentCellChanged

		#region Handler : btnEditDF_Click
		private void btnEditDF_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Opens the definitions editor for this process. Only OK triggers a refresh, so
				// new or renamed definitions then appear in the parameter name combo.
				frmDataFieldsDefinition dlg = new frmDataFieldsDefinition(attrHelper.ProcessID, _EditedShape);
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					SynchronyzeDataFieldsSouces();
				}
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : btnEditDF_Click
		#endregion Event Handlers Parameters Tab

		#region Event Handlers Buttons
		#region Handler : btnHelp_Click
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				string helpFile = ExportContext.GetHelpFile;
				// The second argument chooses the help file. The third is the topic inside it.
				Help.ShowHelp(this, helpFile, "AddingFileData.html#Battributes");
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : btnHelp_Click

		#region Handler : btnOK_Click
		/// <summary>
		/// Process the update of data.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Shape attributes are always written first, whatever the edit type.
				bool ret = UpdateCurrentAttributes(((DataView) dgAttributes.DataSource).Table);
				
				if (_EditType == AttributeEditType.Process || IsPoolSelected)
				{
					// Because &= evaluates its right side each time, later saves still run after
					// an earlier one fails. ret only records that something failed.
					ret &= dataFieldsEditorn1.DoOk();
				}
				else if (_EditType == AttributeEditType.Attribute && !IsPoolSelected)
				{
					// process parameters
					ret &= UpdateCurrentParameters(((DataView) dgDataFieldsVals.DataSource).Table);
				}

				if (!attrHelper.ShouldNotDisplayFormalParameters())
				{
					// The result of the formal-parameters save is not added to ret.
					dfenFormalParams.DoOk();
				}
		
				if (attrHelper.EditType == AttributeEditType.Process)
				{
					attrHelper.SwitchProcessIdFields();
				}
				
				// On any failure the dialog stays open and the undo scope stays open. A later OK
				// can commit it, or closing ends it without a commit.
				if (ret)
				{
					if (UndoScopeID != - 1)
					{
						EditedShape.Application.EndUndoScope(UndoScopeID, true);
						UndoScopeID = -1;
					}
					attrHelper.SetShapeTooltip();
					DialogResult = DialogResult.OK;
					Close();
				}
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
			}
		}
		#endregion Handler : btnOK_Click

		#endregion Event Handlers Buttons

		#region Event Handlers Data Fields
		/// <summary>
		/// Rebuilds the definition list after the definitions dialog has changed it. vwDFD and the
		/// Name combo's data source are replaced together, so lookups and the dropdown read the
		/// same table. Errors are rethrown to the caller.
		/// </summary>
		private void SynchronyzeDataFieldsSouces()
		{
			try
			{
				DataTable paramDF = attrHelper.CreateDSDataFields();
				vwDFD = new DataView(paramDF);

				DataGridComboBox.DataGridComboBoxColumn dg_cmbName = dgDataFieldsVals.TableStyles["Parameters"].GridColumnStyles["Name"] as DataGridComboBox.DataGridComboBoxColumn;

				paramDF.DefaultView.Sort = "Name ASC";
				// Existing bindings on the combo are cleared before rebinding it to the new view.
				dg_cmbName.ComboBox.DataBindings.Clear();
				dg_cmbName.DisplayMember = "Name";
				dg_cmbName.ValueMember = "Name";
				dg_cmbName.DataSource = paramDF.DefaultView;
				dg_cmbName.ComboBox.SelectedValue = DBNull.Value;
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
				throw bzErr;
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
				throw bzErr;
			}
		}
		#endregion Event Handlers Data Fields

		#endregion Event Handlers.

		#region Helper Methods

		#region Method : ResetRowValues
		private void ResetRowValues(DataRow row)
		{
			// not used at the time (was used in some other validation mecanim)
		}
		#endregion Method : ResetRowValues

		#region Method : ConfigureLook
		/// <summary>
		/// Configure Title and tabpages.
		/// </summary>
		private void ConfigureLook()
		{
			// Any edit type not handled below leaves the title empty.
			string Title = string.Empty;
			switch (_EditType)
			{
				case AttributeEditType.File:
					Title = GUILanguage.Instance.GetMessageString("titlePackageAttributes");
					break;
				case AttributeEditType.Process:
					Title = GUILanguage.Instance.GetMessageString("titleProcessAttributes");
					break;
				case AttributeEditType.Attribute:
					Title = GUILanguage.Instance.GetMessageString("titleVelteviaAttributes");
					break;
			}
			// Each tab is removed on the helper's decision. Removed tabs never get their editor
			// controls, which is why the editor fields can be null.
			if (attrHelper.ShouldNotDisplayAdvanced())
			{
				tabAttr.TabPages.Remove(tpageAdvanced);
			}
			if (attrHelper.ShouldNotDisplayDataFields())
			{
				tabAttr.TabPages.Remove(tpageDataFields);
			}
			if (attrHelper.ShouldNotDisplayParameters())
			{
				tabAttr.TabPages.Remove(tpageParameters);
			}
			if (attrHelper.ShouldNotDisplayGeneral())
			{
				tabAttr.TabPages.Remove(tpageGeneral);
			}
			if (attrHelper.ShouldNotDisplayFormalParameters())
			{
				tabAttr.TabPages.Remove(tabFormalParameters);
			}

			this.Text = Title;

			// Editors are created only for tabs that remain, under the same helper checks used for
			// removal.
			if ( ! attrHelper.ShouldNotDisplayDataFields())
				ConfigureDataFieldsEditor();

			if ( ! attrHelper.ShouldNotDisplayFormalParameters())
				ConfigureFormalParametersEditor();
		}
		#endregion Method : ConfigureLook

		#region Method : ConfigureDataFieldsEditor
		private void ConfigureDataFieldsEditor()
		{
			// Layout is suspended while the editor is added and docked, then resumed once.
			tpageDataFields.SuspendLayout();

			dataFieldsEditorn1 = new DataFieldsEditorn(FieldType.DataField);
			this.dataFieldsEditorn1.Name = "dataFieldsEditorn1";
			this.dataFieldsEditorn1.TabIndex = 0;
			tpageDataFields.Controls.Add(this.dataFieldsEditorn1);

			this.dataFieldsEditorn1.Dock = System.Windows.Forms.DockStyle.Fill;
		
			tpageDataFields.ResumeLayout();
		}
		#endregion Method : ConfigureDataFieldsEditor

		#region Method : ConfigureFormalParametersEditor
		private void ConfigureFormalParametersEditor()
		{
			// Works like the data-fields setup, but for the formal-parameters editor.
			tabFormalParameters.SuspendLayout();

			dfenFormalParams = new DataFieldsEditorn(FieldType.FormalParameter);
			this.dfenFormalParams.Name = "dfenFormalParams";
			this.dfenFormalParams.TabIndex = 19;
			tabFormalParameters.Controls.Add(this.dfenFormalParams);
            
			this.dfenFormalParams.Dock = System.Windows.Forms.DockStyle.Fill;
		
			tabFormalParameters.ResumeLayout();
		}
		#endregion Method : ConfigureFormalParametersEditor

		#region Method : SetTitle
		private void SetTitle()
		{
			try
			{
				// A File edit gets the "File" prefix. Every other edit type gets "Process".
				if (_EditType == AttributeEditType.File)
					this.Text = GUILanguage.Instance.GetMessageString("File") +  " " + GUILanguage.Instance.GetMessageString("titleVelteviaAttributes");
				else
					this.Text = GUILanguage.Instance.GetMessageString("Process") +  " " + GUILanguage.Instance.GetMessageString("titleVelteviaAttributes"); ;
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
				throw bzErr;
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
				throw bzErr;
			}
		}
		#endregion Method : SetTitle

		#region Method : SetupStyleAttributesGrid
		/// <summary>
		/// Adds the Advanced grid's style. It applies only to a table named "AvailableAttributes",
		/// because the DataGrid matches a style's MappingName to the bound list's name.
		/// </summary>
		private void SetupStyleAttributesGrid(DataGrid dataGrid)
		{
			DataGridTableStyle ts1 = new DataGridTableStyle();

			ts1.PreferredRowHeight = 20;
			ts1.MappingName = "AvailableAttributes";

			// The colors are in ARGB order, and the first byte 255 makes them opaque.
			ts1.BackColor = Color.FromArgb(((System.Byte)(255)), ((System.Byte)(238)), ((System.Byte)(238)), ((System.Byte)(255)));
			ts1.AlternatingBackColor = Color.FromArgb(((System.Byte)(255)), ((System.Byte)(213)), ((System.Byte)(213)), ((System.Byte)(255)));
			ts1.HeaderBackColor = SystemColors.ActiveCaption;
			ts1.HeaderForeColor = Color.White;
			ts1.RowHeadersVisible = false;

			//Name
			DataGridTextBoxColumn New_TextName = new DataGridTextBoxColumn();
			New_TextName.HeaderText = "Name";
			New_TextName.MappingName = "Name";
			New_TextName.Width = 200;
			// Names and types are read-only, so users can edit only the Value column.
			New_TextName.ReadOnly = true;
			ts1.GridColumnStyles.Add(New_TextName);

			// Type
			DataGridComboBox.DataGridComboBoxColumn ComboTypeListAttributes = new DataGridComboBox.DataGridComboBoxColumn();
			ComboTypeListAttributes.HeaderText = "Type";
			ComboTypeListAttributes.MappingName = "TypeId";
			ComboTypeListAttributes.Width = 150;
			ComboTypeListAttributes.ComboBox.Enabled = false;
			ComboTypeListAttributes.ReadOnly = true;
			ComboTypeListAttributes.DropDownStyle = ComboBoxStyle.DropDownList;
			ComboTypeListAttributes.NullText = string.Empty;

			DataTable dsListTypes = GUILanguage.Instance.GetListSource("listAttributeTypes");
			// The type list is sorted and shown by its second column and stored by its first.
			dsListTypes.DefaultView.Sort = dsListTypes.Columns[1].ColumnName + " ASC";

			ComboTypeListAttributes.DisplayMember = dsListTypes.Columns[1].ColumnName;
			ComboTypeListAttributes.ValueMember = dsListTypes.Columns[0].ColumnName;
			ComboTypeListAttributes.DataSource = dsListTypes.DefaultView;
			ComboTypeListAttributes.ComboBox.SelectedValue = DBNull.Value;
			ts1.GridColumnStyles.Add(ComboTypeListAttributes);

			//Value
			DataGridAttributeValueColumn TextValue= new DataGridAttributeValueColumn();
			TextValue.HeaderText = "Value";
			// The Value column is given the names of the columns holding the bounds and the type,
			// so it can read them from each row.
			TextValue.MappingNameMax = "Maximum";
			TextValue.MappingNameMin = "Minimum";
			TextValue.MappingNameTypeId = "TypeId";
			TextValue.NullText = string.Empty;

			TextValue.MappingName = "Value";
			TextValue.Width = 330;
			ts1.GridColumnStyles.Add(TextValue);

			// Localize Form for Language
			GUILanguage.Instance.LoadGridHeaderLanguage(ts1, "headerGridShapeBPMNAttributes");

			dataGrid.TableStyles.Add(ts1);
		}
		#endregion Method : SetupStyleAttributesGrid

		#region Method : SetupStyleDataFieldsGrid
		/// <summary>
		/// Create and customize datagridtablestyle for data Fields value aka Parameters
		/// </summary>
		private void SetupStyleDataFieldsGrid(DataGrid dataGrid)
		{
			// Old styles are cleared because this can run more than once on the same grid.
			dataGrid.TableStyles.Clear();

			// Create the data grid table style to contain the required table settings.
			DataGridTableStyle ts1 = new DataGridTableStyle();

			ts1.PreferredRowHeight = 20;
			// Both SetupDataSourceParametersGrid and SynchronyzeDataFieldsSouces look up this
			// style by the name "Parameters", so this method must run before them.
			ts1.MappingName = "Parameters";

			ts1.BackColor = Color.FromArgb(((System.Byte)(255)), ((System.Byte)(238)), ((System.Byte)(238)), ((System.Byte)(255)));
			ts1.AlternatingBackColor = Color.FromArgb(((System.Byte)(255)), ((System.Byte)(213)), ((System.Byte)(213)), ((System.Byte)(255)));
			ts1.HeaderBackColor = SystemColors.ActiveCaption;
			ts1.HeaderForeColor = Color.White;
			ts1.RowHeadersVisible = false;

			//Name
			DataGridComboBox.DataGridComboBoxColumn ComboName = new DataGridComboBox.DataGridComboBoxColumn();
			ComboName.HeaderText = "Name";
			ComboName.MappingName = "Name";
			ComboName.Width = 200;
			ComboName.NullText = string.Empty;

			// DropDown lets users type a name that is not in the list. currentDF_ColumnChanged
			// then finds no definition and keeps the row's own values.
			ComboName.ComboBox.DropDownStyle = ComboBoxStyle.DropDown;

			ts1.GridColumnStyles.Add(ComboName);

			// Type
			DataGridComboBox.DataGridComboBoxColumn ComboNameType = new DataGridComboBox.DataGridComboBoxColumn();
			ComboNameType.HeaderText = "Type";
			// The column binds ExTypeId, the combined type such as "arrayint".
			// currentDF_ColumnChanged splits it into TypeId and IsArray.
			ComboNameType.MappingName = "ExTypeId";
			ComboNameType.Width = 150;
			ComboNameType.DropDownStyle = ComboBoxStyle.DropDownList;
			ComboNameType.NullText = string.Empty;
			DataTable dsTypes = AttributesHelper.CreateDSDataFieldTypes();

			dsTypes.DefaultView.Sort = dsTypes.Columns[1].ColumnName + " ASC";
			ComboNameType.DisplayMember = dsTypes.Columns[1].ColumnName;
			ComboNameType.ValueMember = dsTypes.Columns[0].ColumnName;
			ComboNameType.DataSource = dsTypes.DefaultView;
			ComboNameType.ComboBox.SelectedValue = DBNull.Value;
			ts1.GridColumnStyles.Add(ComboNameType);

			//Value
			DataGridTextBoxColumn TextValue= new DataGridTextBoxColumn();

			TextValue.HeaderText = "Value";
			TextValue.MappingName = "Value";
			TextValue.Width = 200;
			TextValue.NullText = string.Empty;

			ts1.GridColumnStyles.Add(TextValue);

			//Description
			DataGridTextBoxColumn TextDesc= new DataGridTextBoxColumn();

			TextDesc.HeaderText = "Description";
			TextDesc.MappingName = "Description";
			TextDesc.Width = 200;

			ts1.GridColumnStyles.Add(TextDesc);

			// Localize Form for Language
			GUILanguage.Instance.LoadGridHeaderLanguage(ts1, "headerGridShapeParameters");

			dataGrid.TableStyles.Add(ts1);
		}
		#endregion Method : SetupStyleDataFieldsGrid

		#region Method : LoadData
		/// <summary>
		/// load data on form.
		/// </summary>
		private void LoadData()
		{
			string name, description;
			// Reads the stored name and description. Either can be null or empty, and the code
			// below fills in fallbacks.
			attrHelper.GetBPMNDescriptionAttributes(out name, out description);

			string shapeText = AttributesHelper.EscapeShapeText(_EditedShape);
			if (name == null ||  name.Length == 0)
			{
				// in case the shape is legacy template....
				try
				{
					if (_EditType == AttributeEditType.Attribute)
					{
						// Annotations get an empty name because their shape text is shown as the
						// description below.
						if (attrHelper.TargetID == Constants.ANNOTATION_ID)
							name = string.Empty;
						else
							name = shapeText;
					}
					else if (_EditType == AttributeEditType.Process)
					{
						// For one vendor the process ID stands in for the name. For any other
						// vendor the active page's name is used.
						if (VelteviaContext.CurrentVendor.ToLower() == "filenet")
							name = attrHelper.ProcessID;
						else
							name = EditedShape.Application.ActivePage.Name;
					}
					else if (_EditType == AttributeEditType.File)
					{
						name = EditedShape.Document.FullName;
					}
				}
				catch(Exception ex)
				{
					VelteviaException bzErr = new VelteviaException (ex); 
					bzErr.TraceError();
					// A failed fallback only leaves the name empty. It does not stop the load.
					name = string.Empty;
				}
			}
			txtName.Text = name;

			if (description == null)
				description = string.Empty;

			if (description.Length == 0)
			{
				if (_EditType == AttributeEditType.Attribute && attrHelper.TargetID == Constants.ANNOTATION_ID)
					description = shapeText;
			}

			txtDescription.Text = description;


			// The style is added before the data source is set, so the grid binds with the custom
			// columns.
			SetupStyleAttributesGrid(dgAttributes);
			DataTable dsAttributes = CreateDSAttributes();
			dsAttributes.DefaultView.Sort = "Name ASC";
			// The view stops users from adding or deleting rows in the grid itself. Extra values
			// come only from btnAddMulti_Click.
			dsAttributes.DefaultView.AllowNew = false;
			dsAttributes.DefaultView.AllowDelete = false;
			dgAttributes.DataSource = dsAttributes.DefaultView;

			Utilities.ResizeColumnsInGrid(dgAttributes, dsAttributes.TableName, null);

			// Attribute edits that are not pools get the parameters grid. Process edits and pools
			// get the data-fields editor. File edits get neither.
			if (_EditType == AttributeEditType.Attribute && !IsPoolSelected)
			{
				// setup datagrid customized for parameters.
				SetupStyleDataFieldsGrid(dgDataFieldsVals);
				SetupDataSourceParametersGrid();
			}
			else if (_EditType == AttributeEditType.Process || IsPoolSelected)
			{
				dataFieldsEditorn1.InitializeControls(_EditedShape, attrHelper.ProcessID);
			}
		}
		#endregion Method : LoadData

		#region Method : UpdateCurrentAttributes
		/// <summary>
		/// Update stored attributes with dataset.
		/// </summary>
		/// <param name="currentAttributes">the attributes to store.</param>
		/// <returns>true if success.</returns>
		private bool UpdateCurrentAttributes(DataTable currentAttributes)
		{
			// The sort is changed temporarily below. The finally block puts back only a non-empty
			// sort that was saved.
			string currentSort = string.Empty;
			try
			{
				// Validate 
				if (currentAttributes.HasErrors)
				{
					// Cells marked by the ColumnChanging handlers make HasErrors true. The user
					// may save anyway, and those rows are then skipped.
					if (MessageBox.Show(GUILanguage.Instance.GetMessageString("msgWarnCurShapeAttrErr"),GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
						MessageBoxButtons.YesNo ,MessageBoxIcon.Question) == DialogResult.No)
						return false;
				}
				// Update

				// process common properties
				if (attrHelper.EditType == AttributeEditType.Process)
				{
					string newPoolName = txtName.Text.Trim();
					if (newPoolName.Length == 0)
					{
						// A blank name is stored under the placeholder "(blank_pool)".
						newPoolName = "(blank_pool)";
					}

					// The default process keeps its ID. Any other process takes the pool name as
					// its new ID.
					if (attrHelper.ProcessID != "(default_process)")
					{
						attrHelper.NewProcessID = newPoolName;

						string oldPoolName = txtName.Text.Trim();
						string curPoolLabel = IDSheetShapes.GetShapeText(EditedShape);

						// A name equal to the placeholder becomes an empty label on the shape.
						if (oldPoolName.Equals("(blank_pool)"))
							oldPoolName = string.Empty;

						if (curPoolLabel.Equals(oldPoolName) == false)
						{
							IDSheetShapes.SetShapeText(EditedShape, oldPoolName);
							// When the shape's label differs from the text box, the label is set
							// and every pool with the old label is updated across the document.
							Structure.UpdatePoolsText(EditedShape.Document, curPoolLabel, oldPoolName, true);
						}
					}

					// Process specific updates
					attrHelper.UpdateProcessAttributes(currentAttributes, txtName.Text.Trim(), txtDescription.Text);
				}
				else
				{
					// Non-process edits store the name and description as custom properties on the
					// shape.
					AttributesHelper.SetCustomProperty(_EditedShape, "BPMNName", GUILanguage.Instance.GetMessageString("Name"),
						PropType.Attribute, "string", txtName.Text, "1033");

					AttributesHelper.SetCustomProperty(_EditedShape, "BPMNDescription", GUILanguage.Instance.GetMessageString("Description"),
						PropType.Attribute, "string", txtDescription.Text, "1033");
	
					if (attrHelper.EditType == AttributeEditType.Attribute)
					{
						IDSheetShape_SpecialMaster specialMaster = IDSheetShape_SpecialMaster.None;
						IDSheetShapes.DetectSpecialMaster_and_AddAttributes(_EditedShape, ref specialMaster);

						// Only an off-page connector also shows its name as its shape text.
						if (specialMaster == IDSheetShape_SpecialMaster.ZBPMN_Off_Page_Connector)
						{
							IDSheetShapes.SetShapeText(_EditedShape, txtName.Text);
						}
					}

					currentSort = currentAttributes.DefaultView.Sort;
					// Sorting by Id and then ValueIndex puts each attribute's values next to each
					// other in index order. The renumbering below depends on that order.
					currentAttributes.DefaultView.Sort = "Id ASC, ValueIndex ASC";
					string currentID = null;
					int diff = 0;
					foreach (DataRowView row in currentAttributes.DefaultView)
					{
						if (row["Id"].ToString() != currentID)
						{
							currentID = row["Id"].ToString();
							diff = 0;
						}

						if (row.Row.HasErrors)
						{
							// diff counts the rows with errors skipped so far within the current
							// Id. Later values move down to close the gap. If indexes 0, 1 and 2
							// have an error at 1, they are written as 0 and 1.
							diff++;
							continue;
						}
						int valueIndex = (int) row["ValueIndex"] - diff;

						// ComputePropName combines the attribute Id and the value index into the
						// property name, and the value is converted to its storage format for the
						// type.
						AttributesHelper.SetCustomProperty(_EditedShape, AttributesHelper.ComputePropName(currentID,valueIndex), row["Name"].ToString(), PropType.Attribute, row["typeId"].ToString(), AttributesHelper.GetValueInStoreFormat(row["typeId"].ToString(),row["Value"]), "1033");
					}
					// Marks the written rows unchanged once they are stored on the shape.
					currentAttributes.AcceptChanges();
				}
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
				// Any failure returns false, and btnOK_Click then keeps the dialog open.
				return false;
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.TraceError();
				return false;
			}
			finally
			{
				if (currentSort.Length > 0)
					currentAttributes.DefaultView.Sort = currentSort;
			}
			return true;
		}
		#endregion Method : UpdateCurrentAttributes

		#region Method : UpdateCurrentParameters
		/// <summary>
		/// Update parameters on stencil whith dataset.
		/// </summary>
		/// <param name="currentParameters">the parameters to store.</param>
		/// <returns>true if success.</returns>
		private bool UpdateCurrentParameters(DataTable currentParameters)
		{
			try
			{
				// Validate 
				if (currentParameters.HasErrors)
				{
					// As with attributes, the user may save parameters that have errors or stop
					// the save.
					if (MessageBox.Show(GUILanguage.Instance.GetMessageString("msgWarnCurShapeParameters"),GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
						MessageBoxButtons.YesNo ,MessageBoxIcon.Question) == DialogResult.No)
						return false;
				}
				// Update the parameters.
				attrHelper.UpdateDSParameters(currentParameters);
			}
			catch (VelteviaException bzErr)
			{
				bzErr.TraceError();
				return false;
			}
			catch (Exception ex)
			{
				VelteviaException bzErr = new VelteviaException (ex);
				bzErr.ProcessError();
				return false;
			}
			return true;
		}
		#endregion Method : UpdateCurrentParameters

		#region Method : SetupDataSourceParametersGrid
		private void SetupDataSourceParametersGrid()
		{
			DataTable paramDF = attrHelper.CreateDSDataFields();
			// vwDFD is built on the same table as the combo but stays a separate view. See the
			// field.
			vwDFD = new DataView(paramDF);

			// This needs the "Parameters" style that SetupStyleDataFieldsGrid adds.
			DataGridComboBox.DataGridComboBoxColumn dg_cmbName = dgDataFieldsVals.TableStyles["Parameters"].GridColumnStyles["Name"] as DataGridComboBox.DataGridComboBoxColumn;

			paramDF.DefaultView.Sort = "Name ASC";
			dg_cmbName.DisplayMember = "Name";
			dg_cmbName.ValueMember = "Name";
			dg_cmbName.DataSource = paramDF.DefaultView;
			dg_cmbName.ComboBox.SelectedValue = DBNull.Value;

			DataTable parmattrshape = CreateDSCurrentParameters();
			parmattrshape.DefaultView.Sort = "Name ASC";
			// Grid-side insert and delete are off, so rows change only through the Add and Delete
			// buttons.
			parmattrshape.DefaultView.AllowNew = false;
			parmattrshape.DefaultView.AllowDelete = false;
			dgDataFieldsVals.DataSource = parmattrshape.DefaultView;

			Utilities.ResizeColumnsInGrid(dgDataFieldsVals, parmattrshape.TableName, null);
		}
		#endregion Method : SetupDataSourceParametersGrid

		#region Method : CreateDSAttributes
		/// <summary>
		/// Create the shape attributes dataset.
		/// </summary>
		/// <returns>a Dataset containing required attributes values.</returns>
		/// <seealso cref="AttributesHelper"/>
		private DataTable CreateDSAttributes()
		{
			DataTable table = attrHelper.GetShapeValidAttributes(false);
			// Sorts by the second column. LoadData then replaces this sort with "Name ASC".
			table.DefaultView.Sort = table.Columns[1].ColumnName + " ASC";
			table.DefaultView.AllowDelete = false;
			table.DefaultView.AllowNew = false;
			table.DefaultView.AllowEdit = true;

			// Registered before binding, so every edit in the grid is checked.
			table.ColumnChanging += new DataColumnChangeEventHandler(currentAttributes_ColumnChanging);

			return table;
		}
		#endregion Method : CreateDSAttributes

		#region Method : CreateDSCurrentParameters
		/// <summary>
		/// load current attributes values
		/// </summary>
		private DataTable CreateDSCurrentParameters()
		{
			// The parameters table needs both events: ColumnChanging checks names, and
			// ColumnChanged fills in values from the definitions.
			DataTable paramattrshape = attrHelper.CreateDSParameters(false);

			paramattrshape.ColumnChanging += new DataColumnChangeEventHandler(currentDF_ColumnChanging);
			paramattrshape.ColumnChanged += new DataColumnChangeEventHandler(currentDF_ColumnChanged);

			return paramattrshape;
		}
		#endregion Method : CreateDSCurrentParameters

		#region Method : ValidateDataFieldRow
		/// <summary>
		/// Validate Data Field Row
		/// </summary>
		/// <param name="row">current row beeing changed</param>
		/// <param name="column">the column containing the new value</param>
		/// <param name="proposedVal">the new value</param>
		/// <returns>a user friendly message if error, or string.Empty if the value is Ok.</returns>
		private string ValidateDataFieldRow(DataRow row, DataColumn column, object proposedVal)
		{
			// Only the Name column is checked. Any exception thrown during the check becomes the
			// error message.
			try
			{
				// Validate Name
				if (column.ColumnName == "Name")
				{
					// 1. Are the characters in the "in" range.
					string errorMsg = AttributesHelper.ValidateDataFieldName(proposedVal.ToString());
					if (errorMsg.Length > 0)
					{
						return errorMsg;
					}
					// 2. are the name unico....
					DataRow[] duplicatedParams = row.Table.Select("Name='"+proposedVal.ToString().Replace("'", "''")+"'");
					if (duplicatedParams.Length > 1)
					{
						// If there is more than one result.
						foreach (DataRow paramRow in duplicatedParams)
						{
							// Rows that already have errors do not count as duplicates, so only
							// the row being edited gets flagged.
							if (paramRow != row && (! paramRow.HasErrors))
							{
								return GUILanguage.Instance.GetMessageString("msgErrDuplicateParameter");
							}
						}
					}
					else if (duplicatedParams.Length == 1 && duplicatedParams[0] != row && (! duplicatedParams[0].HasErrors))
					{
						// if there is one result (ourselves) but +/- not this row then if the other row has changed in the meanwhile dont worry.
						return GUILanguage.Instance.GetMessageString("msgErrDuplicateParameter");
					}
					// The row still holds its old name at this point. Rows sharing that old name
					// have their duplicate errors cleared, because this row is giving the name up.
					UnCheckErrorOnSameName(row);
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return string.Empty; // No Error.
		}
		#endregion Method : ValidateDataFieldRow

		#region Method : ValidateAttributeRow
		/// <summary>
		/// Validate Attribute Row
		/// </summary>
		/// <param name="row">current row beeing changed</param>
		/// <param name="column">the column containing the new value</param>
		/// <param name="proposedVal">the new value</param>
		/// <returns>a user friendly message if error, or string.Empty if the value is Ok.</returns>
		private string ValidateAttributeRow(DataRow row, DataColumn column, object proposedVal)
		{
			try
			{
				// Validate values.
				if (column.ColumnName == "Value")
				{
					// The value is checked against the row's own type and its Minimum and Maximum
					// bounds.
					return attrHelper.ValidateAttributeValue(proposedVal.ToString(), row["TypeId"].ToString(),row["Minimum"].ToString(), row["Maximum"].ToString());
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return string.Empty; // No Error.
		}
		#endregion Method : ValidateAttributeRow

		#region Method : AddNewParamRow
		private DataRow AddNewParamRow(DataTable tableParams)
		{
			DataRow newRow = tableParams.NewRow();
			
			// Each new parameter gets a fresh ID. The row starts as an input string, and its
			// extended type matches TypeId.
			newRow["ID"] = TelveBex.Engine.Structure.DataFields.GenerateNewID();
			newRow["TypeId"] = "string";
			newRow["IsArray"] = false;
			newRow["ExTypeId"] = newRow["TypeId"];
			newRow["Direction"] = "IN";
			
			// Mono's grid moves to a first row before it holds it and fails, so a first row is
			// added with the grid unbound.
			if (tableParams.DefaultView.Count == 0) dgDataFieldsVals.DataSource = null;
			tableParams.Rows.Add(newRow);
			// Rebinds the grid to the same DefaultView used when it was loaded, so AllowNew and
			// AllowDelete stay false.
			if (dgDataFieldsVals.DataSource == null) dgDataFieldsVals.DataSource = tableParams.DefaultView;
			
			return newRow;
		}
		#endregion Method : AddNewParamRow

		#region Method : UnCheckErrorOnSameName
		private void UnCheckErrorOnSameName(DataRow row)
		{
			object val = row["Name"];
			// A null name has nothing to compare against, so nothing is cleared.
			if (val == null || val == DBNull.Value)
				return;
			string newName = val.ToString();

			DataRow[] duplicatedParams = row.Table.Select("Name='" + newName.Replace("'", "''") + "'");
			foreach (DataRow paramRow in duplicatedParams)
			{
				// The name is compared again as a string before clearing, and only the Name error
				// is removed.
				if (paramRow != row && paramRow.HasErrors && paramRow["Name"].ToString() == newName)
				{
					paramRow.SetColumnError("Name", string.Empty);
				}
			}
		}
		#endregion Method : UnCheckErrorOnSameName

		#region Method : ExtractParametersValuesFromField
		private void ExtractParametersValuesFromField(DataRowView rowDF, DataColumnChangeEventArgs e)
		{
			// Copies the definition's type fields into the parameter row. Setting ExTypeId runs
			// the ExTypeId branch of currentDF_ColumnChanged again, which derives TypeId and
			// IsArray from that value.
			e.Row["TypeID"] = rowDF["TypeID"];
			e.Row["IsArray"] = rowDF["IsArray"];
			e.Row["ExTypeId"] = rowDF["ExTypeId"];
			e.Row["Description"] = rowDF["Description"];
			// The value becomes the definition's name, and the direction is set to INOUT,
			// overriding the IN set on new rows.
			e.Row["Value"] = rowDF["Name"];
			e.Row["Direction"] = "INOUT";
		}
		#endregion Method : ExtractParametersValuesFromField

		#endregion Helper Methods.
	}
}
