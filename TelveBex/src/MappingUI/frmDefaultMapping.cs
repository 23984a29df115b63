/*
 * Shows a dialog listing candidate mappings for a Visio shape or text, read from the XML nodes in
 * VisioShapes, and lets the user pick one. The caller sets VisioShapes, TargetShapes, LoadType and
 * EdiType before the form loads. On Load the grid layout is built for shapes or texts, then each
 * XML node's attributes fill one row, then the title and localized labels are set. Rows carry
 * their node's index in a hidden ID column, so CurrentRow maps the chosen row back to VisioShapes
 * even after sorting. Errors are wrapped in VelteviaException; helpers rethrow it, while event
 * handlers only log it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Text.RegularExpressions;

using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Context;

using VIO = Microsoft.Office.Interop.Visio;

using TelveBex.CustomControls;

namespace TelveBex.MappingUI
{
	public class frmDefaultMapping : System.Windows.Forms.Form
	{

		#region Variables
		private GUIContext GuiContext = new GUIContext();
		private ExportContext VelteviaContext = new ExportContext();
		/// <summary>
		/// Holds the single "shapes" table bound to dgShapes; setupGrid rebuilds it, and
		/// BindingContext lookups in btnOK_Click use the same dataSet/"shapes" pair.
		/// </summary>
		private DataSet dataSet = new DataSet( "shapesmappings" );
		/// <summary>
		/// XmlNode items whose attributes are copied into grid rows; list position i becomes the
		/// row's ID, which is what CurrentRow later returns.
		/// </summary>
		private ArrayList visioShapes = null;
		private bool useDefaults = false;
		/// <summary>
		/// Set to each row's resolved target name while rows are filled, so it ends up holding the
		/// last row's name; setFormTitle replaces it with the first node's VisioName for shape
		/// exports.
		/// </summary>
		private string _sTargetName = string.Empty;
		/// <summary>
		/// Builds the Font cell as name followed by style, size and color in parentheses, e.g.
		/// "Arial (Bold,10,0)".
		/// </summary>
		private string FontColFormat = "{0} ({1},{2},{3})";
		/// <summary>
		/// Chooses whether the Default column binds to the OutputDefault or the InputDefault
		/// attribute; the grid style and the table use the same choice so they stay matched.
		/// </summary>
		private bool m_outputDefault = true;

		#endregion

		#region Form Controls
		private System.Windows.Forms.DataGrid dgShapes;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		/// <summary>
		/// Index into visioShapes of the row confirmed with OK, or -1 while none has been
		/// confirmed.
		/// </summary>
		private int currentRow;
		private System.Windows.Forms.TextBox tbShape;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.GroupBox grpShape;
		private System.Windows.Forms.GroupBox grpGrid;
		private System.Windows.Forms.CheckBox chkUseAsDefault;
		private System.Windows.Forms.ToolTip ttDefaultMapping;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Export or Import; decides the verb used in the title, the checkbox text and the shape
		/// grid's ShouldExport header.
		/// </summary>
		public EditType EdiType;
		#endregion

		#region Properties
		public System.Collections.ArrayList VisioShapes
		{
			get { return visioShapes; }
			set { visioShapes = value; }
		}
		/// <summary>
		/// Read after the dialog closes to find the chosen node in VisioShapes; stays -1 if the
		/// user cancelled before any OK.
		/// </summary>
		public int CurrentRow
		{
			get { return currentRow; }
		}
		public bool UseDefaults
		{
			get { return useDefaults; }
		}
		/// <summary>
		/// Reads the checkbox directly, so its value is only meaningful while the form's controls
		/// exist.
		/// </summary>
		public bool UseAsDefault
		{
			get { return chkUseAsDefault.Checked; }
			set { chkUseAsDefault.Checked = value; }
		}
		/// <summary>
		/// Holds an EditTypes value as an int and defaults to the shape layout; setupGrid and
		/// setFormTitle switch on it.
		/// </summary>
		int _LoadType = (int)EditTypes.editShapes ;
		public int LoadType
		{
			get { return _LoadType; }
			set { _LoadType = value; }
		}
		public string ShapeText
		{
			set
			{
				// The constructor hides the checkbox, so setting ShapeText reveals the shape text
				// panel unless ShowUseDefaults(true) was called first.
				if( !chkUseAsDefault.Visible )
				{
					ShowShape( true );
				}
				tbShape.Text = value;
			}
		}
		private TelveBex.Engine.Structure.DataShapes _TargetShapes;
		/// <summary>
		/// Resolves each row's TargetShapeID to a name while rows are filled; both layouts contain
		/// a ShapeID column, so it must be set before Load.
		/// </summary>
		public TelveBex.Engine.Structure.DataShapes TargetShapes
		{
			get { return _TargetShapes; }
			set { _TargetShapes = value; }
		}
		#endregion Properties

		public frmDefaultMapping( bool outputDefault )
		{
			//
			// Required for Windows Form Designer support
			//

			m_outputDefault = outputDefault;
			InitializeComponent();
			// Export is the default mode; callers switch to Import by setting the public field
			// before showing the form.
			EdiType = EditType.Export;

			// -1 marks that nothing has been chosen yet; readTransformsXMLToGrid also reads this
			// value when it picks the first row.
			currentRow = -1;

			try
			{
				// Set checkbox to false as default
				chkUseAsDefault.Checked = false;

				// Hide checkbox by default
				ShowUseDefaults( false );
				ShowShape( false );
				// Runs after InitializeComponent so the localized strings overwrite the designer's
				// default texts.
				GUILanguage.Instance.LoadLanguageStrings( this );
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
				// Known errors are traced and rethrown unchanged; other exceptions below are
				// wrapped, processed and rethrown, so a failed construction reaches the caller.
				throw err;
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
				throw err;
			}
		}

		#region Dispose( bool disposing )
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region InitializeComponents
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.dgShapes = new System.Windows.Forms.DataGrid();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.grpShape = new System.Windows.Forms.GroupBox();
			this.tbShape = new System.Windows.Forms.TextBox();
			this.grpGrid = new System.Windows.Forms.GroupBox();
			this.btnHelp = new System.Windows.Forms.Button();
			this.chkUseAsDefault = new System.Windows.Forms.CheckBox();
			this.ttDefaultMapping = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.dgShapes)).BeginInit();
			this.grpGrid.SuspendLayout();
			this.SuspendLayout();
			// 
			// dgShapes
			// 
			this.dgShapes.DataMember = "";
			this.dgShapes.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgShapes.Location = new System.Drawing.Point(16, 24);
			this.dgShapes.Name = "dgShapes";
			this.dgShapes.Size = new System.Drawing.Size(432, 136);
			this.dgShapes.TabIndex = 1;
			this.dgShapes.Click += new System.EventHandler(this.dgShapes_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.AccessibleDescription = "Cancel";
			this.btnCancel.AccessibleName = "Cancel";
			this.btnCancel.Anchor = ( (System.Windows.Forms.AnchorStyles) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point( 318, 323 );
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Quit";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.AccessibleDescription = "OK";
			this.btnOK.AccessibleName = "OK";
			this.btnOK.Anchor = ( (System.Windows.Forms.AnchorStyles) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(224, 323);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// grpShape
			// 
			this.grpShape.Location = new System.Drawing.Point(16, 16);
			this.grpShape.Name = "grpShape";
			this.grpShape.Size = new System.Drawing.Size(464, 96);
			this.grpShape.TabIndex = 7;
			this.grpShape.TabStop = false;
			this.grpShape.Text = "Shape Text";
			// 
			// tbShape
			// 
			this.tbShape.Location = new System.Drawing.Point(32, 40);
			this.tbShape.MaxLength = 128;
			this.tbShape.Multiline = true;
			this.tbShape.Name = "tbShape";
			this.tbShape.ReadOnly = true;
			this.tbShape.Size = new System.Drawing.Size(432, 56);
			this.tbShape.TabIndex = 6;
			this.tbShape.Text = "Put shape text here";
			// 
			// grpGrid
			// 
			this.grpGrid.Controls.Add(this.dgShapes);
			this.grpGrid.Location = new System.Drawing.Point(16, 120);
			this.grpGrid.Name = "grpGrid";
			this.grpGrid.Size = new System.Drawing.Size(464, 176);
			this.grpGrid.TabIndex = 8;
			this.grpGrid.TabStop = false;
			this.grpGrid.Text = "Select Mapping";
			// 
			// btnHelp
			// 
			this.btnHelp.AccessibleDescription = "Help";
			this.btnHelp.AccessibleName = "Help";
			this.btnHelp.Anchor = ( (System.Windows.Forms.AnchorStyles) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			this.btnHelp.Location = new System.Drawing.Point(407, 322);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 24);
			this.btnHelp.TabIndex = 24;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// chkUseAsDefault
			// 
			this.chkUseAsDefault.Anchor = ( (System.Windows.Forms.AnchorStyles) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) );
			this.chkUseAsDefault.Location = new System.Drawing.Point(24, 328);
			this.chkUseAsDefault.Name = "chkUseAsDefault";
			this.chkUseAsDefault.Size = new System.Drawing.Size(184, 16);
			this.chkUseAsDefault.TabIndex = 25;
			this.chkUseAsDefault.Text = "Use as default for this export";
			// 
			// frmDefaultMapping
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 354);
			this.Controls.Add(this.grpGrid);
			this.Controls.Add(this.chkUseAsDefault);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.tbShape);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.grpShape);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDefaultMapping";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Default Mapping for Shape";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmDefaultMapping_KeyDown);
			this.Load += new System.EventHandler(this.frmDefaultMapping_Load);
			((System.ComponentModel.ISupportInitialize)(this.dgShapes)).EndInit();
			this.grpGrid.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Public Methods
		#region setupGrid()
		private void setupGrid()
		{
			try
			{
				// Drops any earlier "shapes" table so the chosen setup method can add a fresh one
				// under the same name.
				dataSet.Tables.Clear();

				switch( _LoadType )
				{
					case ( int ) EditTypes.editTexts :
						setupTextGrid();
						break;
					case ( int ) EditTypes.editShapes :
						setupShapeGrid();
						break;
					// Any other LoadType leaves the data set without a "shapes" table, so the
					// later row fill fails inside its own catch and the grid stays empty.
					default:
						break;
				}
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
				throw err;
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
				throw err;
			}
		}
		#endregion

		#region setupShapeGrid()
		private void setupShapeGrid()
		{
			try
			{
				DataGridTableStyle shapeStyle = new DataGridTableStyle();
				shapeStyle.MappingName = "shapes";
				// Rows alternate between two light blue shades.
				shapeStyle.BackColor = Color.FromArgb(255, 238, 238, 255);
				shapeStyle.AlternatingBackColor =  Color.FromArgb(255, 213, 213, 255);
				shapeStyle.RowHeadersVisible = false;
				shapeStyle.AllowSorting = true;
				dgShapes.CaptionVisible = false;
				dgShapes.ReadOnly = true;

				DataGridTextBoxColumn idCol = new DataGridTextBoxColumn();
				idCol.MappingName = "ID";
				idCol.HeaderText = "ID";
				// Zero width hides the ID column while keeping it in the binding, so btnOK_Click
				// can still read the index from the current row.
				idCol.Width = 0;
				idCol.ReadOnly = true;
				idCol.TextBox.Enabled = false;
				shapeStyle.GridColumnStyles.Add( idCol );

				DataGridTextBoxColumn regexCol = new DataGridTextBoxColumn();
				regexCol.MappingName = "VisioName";
				regexCol.HeaderText = "Visio Name";
				regexCol.Width = 100;
				regexCol.ReadOnly = true;
				regexCol.TextBox.Enabled = false;
				shapeStyle.GridColumnStyles.Add( regexCol );

				DataGridTextBoxColumn targetCol = new DataGridTextBoxColumn();
				targetCol.MappingName = "TargetName";
				targetCol.HeaderText = "Engine Shape Name";
				targetCol.Width = 100;
				targetCol.ReadOnly = true;
				targetCol.TextBox.Enabled = false;
				shapeStyle.GridColumnStyles.Add( targetCol );

				DataGridBoolColumn shouldExportCol = new DataGridBoolColumn();
				shouldExportCol.MappingName = "ShouldExport";
				shouldExportCol.HeaderText = "Export";
				shouldExportCol.Width = 30;
				shouldExportCol.ReadOnly = true;
				shapeStyle.GridColumnStyles.Add( shouldExportCol );

				DataGridBoolColumn joinSplitCol = new DataGridBoolColumn();
				joinSplitCol.MappingName = "IsJoinSplit";
				joinSplitCol.HeaderText = "MIMO";
				// Join/split flag is bound but shown at zero width.
				joinSplitCol.Width = 0;
				joinSplitCol.ReadOnly = true;
				shapeStyle.GridColumnStyles.Add( joinSplitCol );

				DataGridBoolColumn isRefCol = new DataGridBoolColumn();
				isRefCol.MappingName = "IsReference";
				isRefCol.HeaderText = "Reference";
				isRefCol.Width = 30;
				isRefCol.ReadOnly = true;
				shapeStyle.GridColumnStyles.Add( isRefCol );

				DataGridBoolColumn isDefCol = new DataGridBoolColumn();
				// Must use the same name as the table column built below, or this style would have
				// no column to bind to.
				isDefCol.MappingName = ( m_outputDefault ? "OutputDefault" : "InputDefault" );
				isDefCol.HeaderText = "Default";
				isDefCol.Width = 30;
				isDefCol.ReadOnly = true;
				shapeStyle.GridColumnStyles.Add( isDefCol );

				dgColorBoxColumn shapeColor = new dgColorBoxColumn();
				shapeColor.MappingName = "ShapeColor";
				shapeColor.HeaderText = "Color";
				shapeColor.Width = 30;
				shapeColor.ReadOnly = true;
				shapeStyle.GridColumnStyles.Add( shapeColor );

				DataGridTextBoxColumn regExCol = new DataGridTextBoxColumn();
				regExCol.MappingName = "RegEx";
				regExCol.HeaderText = "Match Pattern";
				regExCol.Width = 60;
				regExCol.ReadOnly = true;
				shapeStyle.GridColumnStyles.Add( regExCol );

				DataGridTextBoxColumn fontCol = new DataGridTextBoxColumn();
				fontCol.MappingName = "Font";
				fontCol.HeaderText = "Font";
				fontCol.Width = 100;
				fontCol.ReadOnly = true;
				fontCol.TextBox.Enabled = false;
				shapeStyle.GridColumnStyles.Add( fontCol );

				// Replaces the English header texts set above with the localized headers stored
				// under this key.
				GUILanguage.Instance.LoadGridHeaderLanguage( shapeStyle, "headerGridShapeMapping" );
				dgShapes.TableStyles.Add( shapeStyle );

				DataTable dt = new DataTable( "shapes" );
				DataColumn dc = new DataColumn( "ID" );
				dt.Columns.Add( dc );

				dc = new DataColumn( "VisioName" );
				dt.Columns.Add( dc );

				// Stencil has no column style, so it is filled from XML but never shown.
				dc = new DataColumn( "Stencil" );
				dt.Columns.Add( dc );

				dc = new DataColumn( "Font" );
				dt.Columns.Add( dc );

				// Typed as Int32 so readTransformsXMLToGrid fills it with an integer that defaults
				// to -1 when the attribute is missing.
				dc = new DataColumn( "ShapeColor", System.Type.GetType( "System.Int32" ) );
				dt.Columns.Add( dc );

				dc = new DataColumn( "RegEx" );
				dt.Columns.Add( dc );

				dc = new DataColumn( "ShouldExport", System.Type.GetType( "System.Boolean" ) );
				dt.Columns.Add( dc );

				dc = new DataColumn( "IsJoinSplit", System.Type.GetType( "System.Boolean" ) );
				dt.Columns.Add( dc );

				dc = new DataColumn( "IsReference", System.Type.GetType( "System.Boolean" ) );
				dt.Columns.Add( dc );

				// Boolean columns are filled with false when the node lacks the attribute.
				dc = new DataColumn( (m_outputDefault ? "OutputDefault" : "InputDefault"), System.Type.GetType( "System.Boolean" ) );
				dt.Columns.Add( dc );

				// TargetName comes before ShapeID, so its raw attribute value is written first and
				// then overwritten by the name resolved from ShapeID.
				dc = new DataColumn( "TargetName" );
				dt.Columns.Add( dc );

				dc = new DataColumn( "ShapeID" );
				dt.Columns.Add( dc );

				dataSet.Tables.Add( dt );
				// Sorting the default view changes the display order, so grid position no longer
				// equals the list index; the ID column keeps that link.
				dataSet.DefaultViewManager.DataViewSettings["shapes"].Sort = "VisioName ASC";
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
				throw err;
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
				throw err;
			}
		}
		#endregion setupShapeGrid()
		#region setupTextGrid()
		/// <summary>
		/// Builds the text mapping layout on the same "shapes" table name, so binding, sorting and
		/// selection code work unchanged for both layouts.
		/// </summary>
		private void setupTextGrid()
		{
			try
			{
				DataGridTableStyle shapeStyle = new DataGridTableStyle();
				shapeStyle.MappingName = "shapes";
				shapeStyle.BackColor = Color.FromArgb( 255, 238, 238, 255 );
				shapeStyle.AlternatingBackColor =  Color.FromArgb( 255, 213, 213, 255 );
				shapeStyle.RowHeadersVisible = false;
				shapeStyle.AllowSorting = true;
				dgShapes.CaptionVisible = false;
				dgShapes.ReadOnly = true;


				DataGridTextBoxColumn idCol = new DataGridTextBoxColumn();
				idCol.MappingName = "ID";
				idCol.HeaderText = "ID";
				idCol.Width = 0;
				idCol.ReadOnly = true;
				idCol.TextBox.Enabled = false;
				shapeStyle.GridColumnStyles.Add( idCol );

				DataGridTextBoxColumn regexCol = new DataGridTextBoxColumn();
				regexCol.MappingName = "RegEx";
				regexCol.HeaderText = "Match Pattern";
				regexCol.Width = 150;
				regexCol.ReadOnly = true;
				regexCol.TextBox.Enabled = false;
				shapeStyle.GridColumnStyles.Add( regexCol );

				DataGridTextBoxColumn targetCol = new DataGridTextBoxColumn();
				targetCol.MappingName = "TargetName";
				targetCol.HeaderText = "Engine Shape Name";
				targetCol.Width = 180;
				targetCol.ReadOnly = true;
				targetCol.TextBox.Enabled = false;
				shapeStyle.GridColumnStyles.Add( targetCol );

				DataGridBoolColumn shouldApplyCol = new DataGridBoolColumn();
				shouldApplyCol.MappingName = "ShouldApply";
				shouldApplyCol.HeaderText = "Should Apply";
				shouldApplyCol.Width = 50;
				shouldApplyCol.ReadOnly = true;
				shapeStyle.GridColumnStyles.Add( shouldApplyCol );

				DataGridBoolColumn isDefCol = new DataGridBoolColumn();
				// Same output/input choice as the table column added below, so the style and the
				// table stay matched.
				isDefCol.MappingName = ( m_outputDefault ? "OutputDefault" : "InputDefault" );
				isDefCol.HeaderText = "Default";
				isDefCol.Width = 50;
				isDefCol.ReadOnly = true;
				shapeStyle.GridColumnStyles.Add( isDefCol );

				GUILanguage.Instance.LoadGridHeaderLanguage( shapeStyle, "headerGridTextMapping" );
				dgShapes.TableStyles.Add( shapeStyle );

				DataTable dt = new DataTable( "shapes" );
				DataColumn dc = new DataColumn( "ID" );
				dt.Columns.Add( dc );

				dc = new DataColumn( "RegEx" );
				dt.Columns.Add( dc );

				dc = new DataColumn( "ShouldApply", System.Type.GetType( "System.Boolean" ) );
				dt.Columns.Add( dc );

				dc = new DataColumn( "TargetName" );
				dt.Columns.Add( dc );

				dc = new DataColumn( "ShapeID" );
				dt.Columns.Add( dc );

				dc = new DataColumn( (m_outputDefault ? "OutputDefault" : "InputDefault"), System.Type.GetType( "System.Boolean" ) );
				dt.Columns.Add( dc );

				dataSet.Tables.Add( dt );
				// Text mappings have no VisioName column, so the view sorts by match pattern.
				dataSet.DefaultViewManager.DataViewSettings["shapes"].Sort = "RegEx ASC";
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
				throw err;
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
				throw err;
			}
		}
		#endregion setupTextGrid()
		#endregion

		#region Event Handlers

		#region frmDefaultMapping_Load
		/// <summary>
		/// Runs after the caller has set its properties; the order matters because the fill needs
		/// the table, and the title and header texts need the filled data and the table style.
		/// </summary>
		private void frmDefaultMapping_Load(object sender, System.EventArgs e)
		{
			try
			{
				this.setupGrid();
				this.readTransformsXMLToGrid();
				this.setFormTitle();
				this.SwitchText();
			}
			catch( VelteviaException err )
			{
				// Errors are logged but not rethrown, so the dialog still opens, possibly with an
				// empty grid.
				err.TraceError( );
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
			}
		}
		#endregion

		#region SwitchText()
		private void SwitchText()
		{
			try
			{
				// Null when no table style was added, for example when LoadType matched neither
				// layout.
				DataGridTableStyle dts = dgShapes.TableStyles["shapes"];
				if( EdiType == EditType.Export )
				{
					// The localized checkbox text takes the verb as its {0} argument, lowercased,
					// e.g. "Use as default for this export".
					this.chkUseAsDefault.Text = string.Format( GUILanguage.Instance.GetMessageString( "chkUseAsDefault" ), GUILanguage.Instance.GetMessageString( "Export" ).ToLower() );
					if( _LoadType == ( int ) EditTypes.editShapes && dts != null )
					{
						// Only the shape layout has a ShouldExport column; the text layout's
						// ShouldApply header is left as it is.
						dts.GridColumnStyles["ShouldExport"].HeaderText = GUILanguage.Instance.GetMessageString( "Export" );
					}
				}
				else if( EdiType == EditType.Import )
				{
					this.chkUseAsDefault.Text = string.Format( GUILanguage.Instance.GetMessageString( "chkUseAsDefault" ), GUILanguage.Instance.GetMessageString( "Import" ).ToLower() );
					if( _LoadType == ( int ) EditTypes.editShapes && dts != null )
					{
						dts.GridColumnStyles["ShouldExport"].HeaderText = GUILanguage.Instance.GetMessageString( "Import" );
					}
				}
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
				throw err;
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
				throw err;
			}
		}
		#endregion

		#region useCancelButton()
		public void useCancelButton()
		{
			// Changes only the label; the button still returns DialogResult.Cancel.
			this.btnCancel.Text = "Cancel";
		}
		#endregion

		#region readTransformsXMLToGrid()
		private bool readTransformsXMLToGrid()
		{
			try
			{
				DataTable dt = dataSet.Tables["shapes"];
				// Clears old rows so repeated calls do not stack duplicates.
				dt.Rows.Clear();

				for( int i = 0; i < visioShapes.Count; i++ )
				{
					XmlNode shape = (XmlNode)visioShapes[i];
                    DataRow row = dt.NewRow();
					IEnumerator itr = dt.Columns.GetEnumerator();
					itr.Reset();
					// Stores the list index as the row key before any sorting, so the value
					// survives reordering in the view.
					row["ID"] = Convert.ToString( i );
					// Fills every table column from the XML attribute of the same name, choosing a
					// default by column type, with Font and ShapeID handled by name.
					while( itr.MoveNext() )
					{
						DataColumn dc = (DataColumn)itr.Current;

						if( !dc.ColumnName.Equals( "ID" ) )
						{
							if( dc.DataType.Equals( typeof( bool ) ) )
							{
								// Missing boolean attributes become false.
								row[dc.ColumnName] = XmlHelper.getAttributeValue( shape, dc.ColumnName, false );
							}
							else if( dc.DataType.Equals( typeof( int ) ) )
							{
								// Missing integer attributes, such as ShapeColor, become -1.
								row[dc.ColumnName] = XmlHelper.getAttributeValue( shape, dc.ColumnName, -1 );
							}
							else if( dc.ColumnName == "Font" )
							{
								string fontName = XmlHelper.getAttributeValue( shape, "FontName", "" );
								// Without a FontName the cell is left empty instead of showing a
								// bare "( ,,)".
								if( fontName != "" )
								{
									row[dc.ColumnName] = String.Format( FontColFormat,
										fontName,
										XmlHelper.getAttributeValue( shape, "FontStyle", "" ),
										XmlHelper.getAttributeValue( shape, "FontSize", "" ),
										XmlHelper.getAttributeValue( shape, "FontColor", "" ) );
								}
								else
								{
									row[dc.ColumnName] = "";
								}
							}
							else if( dc.ColumnName == "ShapeID" )
							{
								string shapeID = XmlHelper.getAttributeValue( shape, "TargetShapeID", "" );
								row[dc.ColumnName] = shapeID;
								// Overwrites the TargetName value copied earlier in this loop with
								// the name looked up from TargetShapes.
								row["TargetName"] = this._TargetShapes.GetShapeNameCL( shapeID );
								_sTargetName = row["TargetName"].ToString();
							}
							else
							{
								row[dc.ColumnName] = XmlHelper.getAttributeValue( shape, dc.ColumnName, "" );
							}
						}
					}
					dt.Rows.Add( row );
				}
				// Binding happens after all rows exist, so the grid shows the complete sorted view
				// at once.
				dgShapes.SetDataBinding( dataSet, "shapes" );
				// currentRow is still -1 when the form first loads, so this test passes for any
				// row count and the first row becomes current and highlighted.
				if( dt.Rows.Count > currentRow )
				{
					dgShapes.CurrentRowIndex = 0;
					dgShapes.Select( dgShapes.CurrentRowIndex );
				}
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
				// Errors end the fill with false instead of throwing.
				return false;
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
				return false;
			}
			return true;
		}
		#endregion

		#region setFormTitle()
		private void setFormTitle()
		{
			// We have one shape selected, so we should set titles per shape or per text

			try
			{
				// The title uses only the first node, visioShapes[0], as the subject.
				if( visioShapes.Count > 0 )
				{
					switch( _LoadType )
					{
						case ( int ) EditTypes.editTexts :
							this.Text =
								string.Format(
									GUILanguage.Instance.GetMessageString( "titleDefaultMapping" ),
									( EdiType == EditType.Import ? GUILanguage.Instance.GetMessageString( "Import" ) : GUILanguage.Instance.GetMessageString( "Export" ) ) )
								+ ": " + XmlHelper.getAttributeValue( ( XmlNode ) visioShapes[0], "RegEx", "" );
							break;
						case ( int ) EditTypes.editShapes :
							if( EdiType == EditType.Export )
							{
								// For exports the title shows the Visio name; for imports it keeps
								// the target name left by the last row filled.
								_sTargetName = XmlHelper.getAttributeValue( ( XmlNode ) visioShapes[0], "VisioName", "" );
							}
							this.Text =
								string.Format(
									GUILanguage.Instance.GetMessageString( "titleDefaultMapping" ),
									( EdiType == EditType.Import ? GUILanguage.Instance.GetMessageString( "Import" ) : GUILanguage.Instance.GetMessageString( "Export" ) ) )
								+ ": " + _sTargetName;
							break;
						default:
							break;
					}
				}
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
				throw err;
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
				throw err;
			}
		}
		#endregion

		#region Button Clicks
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// A negative index means the grid has no current row, so currentRow stays as it
				// was.
				if( dgShapes.CurrentRowIndex >= 0 ) // there are rows in grid
				{
					// Get selected Index
					if( this.BindingContext[dataSet, "shapes"].Current != null )
					{
						// Reads the current row through the binding manager because the sorted
						// view's position differs from the list index; the hidden ID gives the
						// original index.
						DataRowView drv = ( DataRowView ) this.BindingContext[dataSet, "shapes"].Current;
						currentRow = System.Convert.ToInt32( drv["ID"] );
					}
				}
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
			}
		}

		/// <summary>
		/// Marks that defaults were requested and then records the highlighted row the same way OK
		/// does.
		/// </summary>
		private void btnUseDefaults_Click(object sender, System.EventArgs e)
		{
			try
			{
				useDefaults = true;
				this.btnOK_Click( sender, e );
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
			}
		}
		#endregion

		#region dgShapes_Click
		private void dgShapes_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Highlights the whole current row after a click so the selection is visible.
				this.dgShapes.Select( this.dgShapes.CurrentRowIndex );
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
			}
		}
		#endregion

		#endregion

		#region ShowShape() and ShowUseDefaults()
		public void ShowShape( bool show )
		{
			try
			{
				// Suspends layout so the moves and resizing below are applied in one pass.
				base.SuspendLayout();
				if( show )
				{
					this.grpGrid.Location = new System.Drawing.Point( 16, 120 );
					// The taller form leaves room for the shape text group above the grid.
					this.Size = new System.Drawing.Size( 496, 376 );
					this.grpShape.Visible = true;
				}
				else
				{
					this.grpGrid.Location = new System.Drawing.Point( 16, 16 );
					// When the shape group is hidden the grid moves to the top, brought to the
					// front over the group's area, and the form shrinks by 80 pixels.
					this.grpGrid.BringToFront();
					this.grpShape.Visible = false;
					this.Size = new System.Drawing.Size( 496, 296 );
				}
				base.ResumeLayout();
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
				throw err;
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
				throw err;
			}
		}
		public void ShowUseDefaults( bool val )
		{
			this.chkUseAsDefault.Visible = val;
		}
		#endregion

		#region btnHelp_click
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Opens the help file given by ExportContext at the mapping screen topic anchor.
				string sHelpFile = ExportContext.GetHelpFile;
				System.Windows.Forms.Help.ShowHelp(  this, sHelpFile, "Managing Advanced Process Modeler Features.html#Mapping Screen" );
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
			}
		}
		#endregion

		#region frmDefaultMapping_KeyDown()
		private void frmDefaultMapping_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			try
			{
				switch( e.KeyCode )
				{
					// KeyPreview is enabled, so the form sees Enter and Escape before the focused
					// control and routes them to the same handlers the buttons use.
					case Keys.Enter: // treat this as OK
						btnOK_Click( this.btnOK, System.EventArgs.Empty );
						break;
					case Keys.Escape:
						btnCancel_Click( this.btnCancel, System.EventArgs.Empty );
						break;
					default:
						break;
				}
			}
			catch( VelteviaException err )
			{
				err.TraceError( );
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError( );
			}
		}
		private void btnCancel_Click( object sender, EventArgs e )
		{
			// Cancelling does not touch currentRow, so callers still see -1 unless an earlier OK
			// stored a row.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		#endregion
	}
}
