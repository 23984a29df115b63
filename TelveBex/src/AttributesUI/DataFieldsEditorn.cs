using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using TelveBex.Engine;
using TelveBex.Engine.Attributes;
using TelveBex.Utility;
using TelveBex.Engine.Context;
using TelveBex.Utility.Language;

namespace TelveBex.AttributesUI
{
	/// <summary>
	/// Summary description for DataFieldsEditorn.
	/// </summary>	
	public class DataFieldsEditorn : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Type identifiers that start with this prefix mark an array; the rest is the element
		/// type, so "arraystring" becomes TypeId "string" with IsArray true.
		/// </summary>
		public const string ArrayPrefix = "array";
		/// <summary>
		/// New rows are named with this prefix plus the row count plus one, so a table holding 3
		/// rows proposes "FieldName4".
		/// </summary>
		public const String	PrefixDefName		= "FieldName";

		private System.Windows.Forms.DataGrid	dgDataFields;
		private System.Windows.Forms.Panel		panel2;
		private System.Windows.Forms.Button		btnDelDF;
		private System.Windows.Forms.Button		btnAddDF;
		private System.Windows.Forms.Button		btnAccept;
		private VendorContext					vendorContext		= new VendorContext();
		private TelveBex.Engine.Attributes.FieldType				_fieldType;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stays null until InitializeControls runs, so the table-building and save methods require
		/// that call first.
		/// </summary>
		private AttributesHelper attrHelper = null;
		/// <summary>
		/// False once SetControlsForModeProperty has run: the grid then has no Initial Value column.
		/// </summary>
		private bool _showInitialValue = true;

		/// <summary>
		/// Constructor de DataFieldsEditorn
		/// </summary>
		/// <param name="fType">Tipo de campos que se editan</param>
		public	DataFieldsEditorn( TelveBex.Engine.Attributes.FieldType fType )
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			_fieldType			= fType;
		}

		/// <summary>
		/// Editor for a shape edited elsewhere: the AttributesHelper comes from the hosting form
		/// through AttrHelper, and showAccept shows the button that saves the edits.
		/// </summary>
		public	DataFieldsEditorn( TelveBex.Engine.Attributes.FieldType fType, bool showAccept ) : this( fType )
		{
			ShowHideAccept( showAccept );
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{ 
			System.Resources.ResourceManager resManager = new System.Resources.ResourceManager( typeof( TelveBex.AttributesUI.DataFieldsEditorn) );
			dgDataFields = new System.Windows.Forms.DataGrid();
			panel2 = new System.Windows.Forms.Panel();
			btnAddDF = new System.Windows.Forms.Button();
			btnDelDF = new System.Windows.Forms.Button();
			btnAccept = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dgDataFields)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// dgDataFields
			// 
			this.dgDataFields.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgDataFields.CaptionVisible = false;
			this.dgDataFields.DataMember = "";
			this.dgDataFields.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgDataFields.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgDataFields.Location = new System.Drawing.Point(0, 24);
			this.dgDataFields.Name = "dgDataFields";
			this.dgDataFields.Size = new System.Drawing.Size(700, 226);
			this.dgDataFields.TabIndex = 6;
			this.dgDataFields.CurrentCellChanged += new System.EventHandler(this.dgDataFields_CurrentCellChanged);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btnAccept);
			this.panel2.Controls.Add(this.btnAddDF);
			this.panel2.Controls.Add(this.btnDelDF);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(700, 24);
			this.panel2.TabIndex = 5;
			// 
			// btnAddDF
			// 
			this.btnAddDF.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnAddDF.BackgroundImage = ((System.Drawing.Image)(resManager.GetObject("btnAddDF.BackgroundImage")));
			this.btnAddDF.Location = new System.Drawing.Point(656, 6);
			this.btnAddDF.Name = "btnAddDF";
			this.btnAddDF.Size = new System.Drawing.Size(16, 16);
			this.btnAddDF.TabIndex = 1;
			this.btnAddDF.Click += new System.EventHandler(this.btnAddDF_Click);
			// 
			// btnDelDF
			// 
			this.btnDelDF.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnDelDF.BackgroundImage = ((System.Drawing.Image)(resManager.GetObject("btnDelDF.BackgroundImage")));
			this.btnDelDF.Location = new System.Drawing.Point(680, 6);
			this.btnDelDF.Name = "btnDelDF";
			this.btnDelDF.Size = new System.Drawing.Size(16, 16);
			this.btnDelDF.TabIndex = 0;
			this.btnDelDF.Text = "-";
			this.btnDelDF.Click += new System.EventHandler(this.btnDelDF_Click);
			// 
			// btnAccept
			// 
			this.btnAccept.Location = new System.Drawing.Point(0, 1);
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new System.Drawing.Size(75, 22);
			this.btnAccept.TabIndex = 2;
			this.btnAccept.Text = "Accept";
			this.btnAccept.Visible = false;
			this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
			// 
			// DataFieldsEditorn
			// 
			this.Controls.Add(this.dgDataFields);
			this.Controls.Add(this.panel2);
			this.Name = "DataFieldsEditorn";
			this.Size = new System.Drawing.Size(700, 250);
			((System.ComponentModel.ISupportInitialize)(this.dgDataFields)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		


		#region Private Methods

		/// <summary>
		/// Valida que el nombre de los Data Fields definidos en la grilla no esten repetidos
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <param name="proposedValue"></param>
		/// <returns></returns>
		private string ValidateDataFieldDefinitionRow(DataRow row, DataColumn column, object proposedValue)
		{
			// Validation runs inside ColumnChanging, so any value this returns is stored as a
			// column error rather than blocking the edit.
			try			            
			{
				if (column.ColumnName == "Name")
				{
					// Nombre no vacio
					if (proposedValue == null || proposedValue == System.DBNull.Value)
					{
						return GUILanguage.Instance.GetMessageString("msgErrInvalidName");
					}

					// VAcido del nombre
					string proposedName = proposedValue.ToString();
					string strErrMsg	= AttributesHelper.ValidateDataFieldName(proposedName);
					if	(strErrMsg.Length>0)
					{
						return strErrMsg;
					}

					// Nombre repetido. Permito que se pueda repetir el mismo nombre en diferentes filas,
					// para facilitarle al usuario el cambio de nombres
					DataRow[] rowsWithSameName = row.Table.Select("Name='" + proposedName.Replace("'", "''") + "'");
					// The editing row is not committed yet, so the Select result holds only other
					// rows unless the name itself is unchanged; the reference checks skip the row
					// being edited.
					if ( rowsWithSameName.Length>0 )
					{
						if (rowsWithSameName.Length>1)
						{
							foreach(DataRow rowToCheck in rowsWithSameName)
							{
								// Si hay dos filas en conflicto, y una de ellas no tiene errores,
								// entonces si hay conflicto y no me dejo ingresar el caracter
								if (!Object.ReferenceEquals(row, rowToCheck) && !rowToCheck.HasErrors)
									return GUILanguage.Instance.GetMessageString("msgErrDuplicateName");
							}
						}
						else 
							if (rowsWithSameName.Length == 1 && !Object.ReferenceEquals(row, rowsWithSameName[0]) 
							&& !rowsWithSameName[0].HasErrors)
						{
							// Si la unica fila en conflicto, no tiene errores,
							// entonces si hay conflicto y no me dejo ingresar el caracter
							return GUILanguage.Instance.GetMessageString("msgErrDuplicateName");
						}
					}
					
					// After this row takes a valid name, clear any duplicate-name error left on
					// other rows that still share that name.
					UnCheckErrorOnSameName(row);

				}
			}
			catch (VelteviaException bizEx)
			{
				bizEx.TraceError();
				throw bizEx;
			}
			catch (Exception ex)
			{
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();
				throw bizEx;
			}
	
			// An empty string means no error; ColumnChanging uses it to clear the column error.
			return string.Empty;
		}
        			

		/// <summary>
		/// Setea el estilo de la grilla
		/// </summary>
		/// <param name="dataGrid"></param>
		private void SetupStyleDataFieldsDefinitionGrid(DataGrid dataGrid)
		{
			try
			{
				DataGridTableStyle tableStyle = new DataGridTableStyle();
				tableStyle.PreferredRowHeight	= 20;

                // Los DataFields o los formalParameters
                if( _fieldType == TelveBex.Engine.Attributes.FieldType.DataField )
                    tableStyle.MappingName		= "DataFields";
                else
                    tableStyle.MappingName		= "FormalParameters";

				tableStyle.BackColor			= Color.FromArgb(255, 238, 238, 255);
				tableStyle.AlternatingBackColor	= Color.FromArgb(255, 213, 213, 255);
				tableStyle.HeaderBackColor		= System.Drawing.SystemColors.ActiveCaption;
				tableStyle.HeaderForeColor		= Color.White;
				tableStyle.RowHeadersVisible	= false;

				// === NAME ===
				DataGridTextBoxColumn colName        = new DataGridTextBoxColumn();
				colName.HeaderText                   = "Name";
				colName.MappingName                  = "Name";
				colName.Width                        = 200;

				colName.NullText                     = string.Empty		;
				tableStyle.GridColumnStyles.Add(colName);
				// ============
				
				// === TYPE ===
				TelveBex.CustomControls.DataGridComboBoxColumn colType       = new TelveBex.CustomControls.DataGridComboBoxColumn();
				colType.HeaderText                 = "Type";
				// The combo is bound to the combined ExTypeId; ColumnChanged splits it into TypeId
				// and IsArray.
				colType.MappingName                = "ExTypeId";
				colType.Width                      = 150;
				colType.DropDownStyle              = ComboBoxStyle.DropDownList;
				colType.NullText                   = string.Empty;

				DataTable dtType				   = AttributesHelper.CreateDSDataFieldTypes();
				// The type list is sorted by its display column, the second column, while the
				// first column holds the stored value.
				dtType.DefaultView.Sort			   = dtType.Columns[1].ColumnName + " ASC";
				colType.DisplayMember              = dtType.Columns[1].ColumnName;
				colType.ValueMember                = dtType.Columns[0].ColumnName;
				colType.DataSource                 = dtType.DefaultView;
				// Starts with no selection so a row whose ExTypeId is null shows blank instead of
				// the first type.
				colType.ComboBox.SelectedValue     = DBNull.Value;
				tableStyle.GridColumnStyles.Add(colType);
				// ============
								
				// === DESCRIPION ===
				DataGridTextBoxColumn colDesc       = new DataGridTextBoxColumn();
				colDesc.HeaderText                  = "Description";
				colDesc.MappingName                 = "Description";
				colDesc.Width                       = 330;
				tableStyle.GridColumnStyles.Add(colDesc);
				colDesc.NullText					= String.Empty;
				// ==================


				// === INITIAL VALUE ===
				if(vendorContext.UseDataFieldInitialValue && _showInitialValue)
				{
					DataGridTextBoxColumn colInitialValue = new DataGridTextBoxColumn();
					colInitialValue.HeaderText        = "Initial Value";
					colInitialValue.MappingName       = "InitialValue";
					colInitialValue.Width             = 200;
					colInitialValue.NullText          = string.Empty;
					tableStyle.GridColumnStyles.Add(colInitialValue);
				}
				// ======================
				
				GUILanguage.Instance.LoadGridHeaderLanguage(tableStyle, "headerGridDataFieldDefinitionEx");
				dataGrid.TableStyles.Add(tableStyle);
			}
			catch (VelteviaException bizEx)
			{
				bizEx.TraceError();
				throw bizEx;
			}
			catch (Exception ex)
			{
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();
				throw bizEx;
			}
		}
		

		/// <summary>
		/// Crea el DataSet que representa los DataFields del proceso
		/// </summary>
		/// <returns></returns>
		private DataTable CreateDSDataFieldsDefinition()
		{
			DataTable		ds	 = null;
			
			try
			{
				ds				 = null;
                if (_fieldType == TelveBex.Engine.Attributes.FieldType.DataField)
                    ds = attrHelper.CreateDSDataFields();
                else
                    ds = attrHelper.CreateDSFormalParameters();

			    // Accepting changes turns the loaded rows into the baseline, so only later user
			    // edits count as changes.
			    ds.AcceptChanges();
                // Handlers are attached after loading so the initial rows are not validated or
                // rewritten by ColumnChanged.
                ds.ColumnChanging += new System.Data.DataColumnChangeEventHandler(this.tableDF_ColumnChanging);
                ds.ColumnChanged += new System.Data.DataColumnChangeEventHandler(tableDF_ColumnChanged);

				return ds;
			}
			catch (VelteviaException bizEx)
			{
				bizEx.TraceError();
				throw bizEx;
			}
			catch (Exception ex)
			{
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();
				throw bizEx;
			}
		}


		private void tableDF_ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			try
			{
				// Errors are recorded on the row instead of being thrown; DoOk later asks the user
				// whether to save a table that has errors.
				string errorValue		= ValidateDataFieldDefinitionRow(e.Row, e.Column, e.ProposedValue);
				if (errorValue.Length > 0)
				{
					e.Row.SetColumnError(e.Column, errorValue);
				}
				else
				{
					e.Row.SetColumnError(e.Column, string.Empty);
				}
			}
			catch(VelteviaException bizEx)
			{
				// Exceptions are logged and swallowed here so a failing validation never aborts
				// the user's edit.
				bizEx.TraceError();
			}
			catch (Exception ex)
			{				
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();				
			}
		}


		private void btnDelDF_Click(object sender, System.EventArgs e)
		{
			try
			{
				System.Windows.Forms.CurrencyManager cm = this.BindingContext[dgDataFields.DataSource] as System.Windows.Forms.CurrencyManager;

				// Deleting through the row, not the view, is needed because the view is set to
				// AllowDelete false.
				if (cm.Position >= 0 && cm.Current != null)
				{
					((System.Data.DataRowView) cm.Current).Row.Delete();

					// After a delete the selection goes back to the first row, not the next one.
					if (cm.Count > 0)
					{
						cm.Position = 0;
						dgDataFields.Select(0);
					}
				}
			}
			catch(VelteviaException bizEx)
			{
				bizEx.TraceError();
			}
			catch (Exception ex)
			{				
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();				
			}
		}

		#endregion
						

		#region Public Methods

		/// <summary>
		/// Actualiza los datos editados
		/// </summary>
		/// <returns>Booleano indicando si los datos se actualizaron correctamente</returns>
		public bool DoOk()
		{
			try
			{
				DataTable dsDataFieldsDefinition	= ((DataView) dgDataFields.DataSource).Table;
				// Saving with errors is allowed only if the user answers Yes; No returns false and
				// keeps the editor open.
				if	(dsDataFieldsDefinition.HasErrors)
					if	(MessageBox.Show(GUILanguage.Instance.GetMessageString("msgWarnDFDErr"),
						GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						return false;

                if( _fieldType == TelveBex.Engine.Attributes.FieldType.DataField )
                    return attrHelper.UpdateDSDataFields( dsDataFieldsDefinition );
                else
                    return attrHelper.UpdateDSFormalParameters( dsDataFieldsDefinition );
			}
			catch (VelteviaException bizEx)
			{
				bizEx.TraceError();
				throw bizEx;
			}
			catch (Exception ex)
			{
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();
				throw bizEx;
			}
		}


		/// <summary>
		/// Inicializa los controles
		/// </summary>
		/// <param name="shape">Representa el shape que se esta editando</param>
		/// <param name="ProcessId">Representa el Id del proceso que se esta editando</param>
		public void InitializeControls(Microsoft.Office.Interop.Visio.Shape shape, string ProcessId)
		{
			try
			{
				// Skipped in the designer, where no shape or process context exists.
				if(!DesignMode)
				{
					attrHelper = new AttributesHelper(shape, AttributeEditType.Process, ProcessId);
					InitializeControls();
				}
			}
			catch (VelteviaException bizEx)
			{
				bizEx.TraceError();
				throw bizEx;
			}
			catch (Exception ex)
			{
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();
				throw bizEx;
			}
		}

		/// <summary>
		/// Helper of the shape and process being edited, set by the hosting form before
		/// InitializeControls().
		/// </summary>
		public AttributesHelper AttrHelper
		{
			set { attrHelper = value; }
		}

		public void ShowHideAccept(bool show)
		{
			btnAccept.Visible = show;
		}

		/// <summary>
		/// For vendors whose formal parameters take a mode instead of an initial value: the grid is
		/// built without the Initial Value column.
		/// </summary>
		public void SetControlsForModeProperty()
		{
			_showInitialValue = false;
		}

		/// <summary>
		/// Initializes the controls with the AttributesHelper set through AttrHelper.
		/// </summary>
		public void InitializeControls()
		{
			try
			{
				if(!DesignMode)
				{
					// Seteo el estilo de la grilla
					SetupStyleDataFieldsDefinitionGrid(dgDataFields);

					// Creo el DataSet que contenga los DataField definidos
					DataTable dsDataFieldsDefinition  = CreateDSDataFieldsDefinition();
					dsDataFieldsDefinition.DefaultView.Sort				= "Name ASC";
					// Add and delete through the grid's own UI are turned off; only the buttons
					// change rows, so IDs and default values are always set.
					dsDataFieldsDefinition.DefaultView.AllowDelete		= false;
					dsDataFieldsDefinition.DefaultView.AllowNew			= false;
					dgDataFields.DataSource								= dsDataFieldsDefinition.DefaultView;
					Utilities.ResizeColumnsInGrid(dgDataFields, dsDataFieldsDefinition.TableName, null);
				}
			}
			catch (VelteviaException bizEx)
			{
				bizEx.TraceError();
				throw bizEx;
			}
			catch (Exception ex)
			{
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();
				throw bizEx;
			}
		}

		#endregion

		private void btnAccept_Click(object sender, System.EventArgs e)
		{
			try
			{
				DoOk();
			}
			catch(VelteviaException bizEx)
			{
				bizEx.TraceError();
			}
			catch (Exception ex)
			{				
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();				
			}
		}

		private void tableDF_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if(e.Column.ColumnName == "ExTypeId")
			{
				// ProposedValue is converted with ToString, so a DBNull value becomes an empty
				// string and is treated as a scalar type.
				string tmpTypeId = e.ProposedValue.ToString();
				// Si es array
				if(tmpTypeId.StartsWith(ArrayPrefix))
				{
					e.Row["IsArray"] = true;
					e.Row["TypeId"] = tmpTypeId.Substring(ArrayPrefix.Length);
				}
				else
				{
					e.Row["IsArray"] = false;
					e.Row["TypeId"] = tmpTypeId;
				}

                // Only data fields carry a merge type; formal parameters have no MergeType column
                // to set.
                if( _fieldType == TelveBex.Engine.Attributes.FieldType.DataField )
                    e.Row[ "MergeType"] = AttributesHelper.GetDefaultMergeType( e.Row["TypeId"].ToString(), (bool) e.Row["IsArray"] );
			}
		}

		private void btnAddDF_Click(object sender, System.EventArgs e)
		{
			try
			{
				DataTable tableDF = ((DataView) dgDataFields.DataSource).Table;
				// The view is sorted by name, so the new row may not be last; EnsureSelectRow
				// finds its position before selecting it.
				EnsureSelectRow( this.dgDataFields, AddNewRow(tableDF));
				// The grid is wider than the view once columns are resized, and adding a row can
				// leave it scrolled sideways.
				ResetGridHorizScroll();
			}
			catch(VelteviaException bizEx)
			{
				bizEx.TraceError();
			}
			catch (Exception ex)
			{				
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();				
			}
		}

		
		/// <summary>
		/// Pone en cero el scroll horizontal de la grilla.
		/// Esto permite que cuando se ingreso un nuevo DataField la pagina no se despalanque.
		/// </summary>
		private void ResetGridHorizScroll()
		{
			try
			{
				// The DataGrid has no public horizontal scroll bar, so its non-public
				// HorizScrollBar property is read through reflection.
				System.Reflection.PropertyInfo mIPInfo	= dgDataFields.GetType().GetProperty("HorizScrollBar", 
					System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
				System.Windows.Forms.ScrollBar hsb	= 
                    (System.Windows.Forms.ScrollBar) mIPInfo.GetValue( dgDataFields, null );
				if	(hsb!=null)
					if	(hsb.Visible && hsb.Value!=0)
					{
						hsb.Value					= 0;
						dgDataFields.Refresh();
					}
			}
			catch(VelteviaException bizEx)
			{
				bizEx.TraceError();
				throw bizEx;
			}
			catch (Exception ex)
			{				
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();				
				throw bizEx;
			}
		}


		/// <summary>
		/// Agrega una fila al dataTable
		/// </summary>
		/// <param name="tableDF"></param>
		private DataRow AddNewRow(DataTable tableDF)
		{            
            DataRow		row						= tableDF.NewRow();
			row["ID"]							= CreateMenu.Global.DataShapesDoc.GetNewUniqueID();
			// A count-based name can already exist after rows are deleted or renamed; validation
			// then marks it as a duplicate.
			row["Name"]							= PrefixDefName + (tableDF.Rows.Count + 1);
			row["Description"]					= string.Empty;
			row["IsArray"]						= false;
			row["TypeId"]						= "string";

            if( _fieldType == TelveBex.Engine.Attributes.FieldType.DataField )
			    row["MergeType"]				= AttributesHelper.GetDefaultMergeType( "string", false );


			// ExTypeId is set last; ColumnChanged rewrites TypeId, IsArray and MergeType from it.
			row["ExTypeId"]						= row["TypeId"];
			// Mono's grid moves to a first row before it holds it and fails, so a first row is
			// added with the grid unbound.
			if (tableDF.DefaultView.Count == 0) dgDataFields.DataSource = null;
			tableDF.Rows.Add(row);
			if (dgDataFields.DataSource == null) dgDataFields.DataSource = tableDF.DefaultView;

			return row;
		}

		/// <summary>
		/// Se fija por filas con error si ya existe un Data field con igual nombre y deja de mostrar error
		/// </summary>
		/// <param name="row"></param>
		private void UnCheckErrorOnSameName(DataRow row)
		{
			object oName = row["Name"];
			if (oName == null || oName == System.DBNull.Value)
				return;

			string fieldName = oName.ToString();

			DataRow[] rowsWithSameName = row.Table.Select("Name='" + fieldName.Replace("'", "''") + "'");
			foreach(DataRow rowToCheck in rowsWithSameName)
			{
				if (!Object.ReferenceEquals(row, rowToCheck) && rowToCheck.HasErrors)
				{
					// Select matching is case-insensitive by default, so the exact comparison
					// clears only rows whose name matches exactly.
					if (rowToCheck["Name"].ToString() == fieldName)
						rowToCheck.SetColumnError("Name", string.Empty);
				}
			}
		}

		/// <summary>
		/// Selected a row on the grid
		/// </summary>
		/// <param name="grid">DataGrid</param>
		/// <param name="row">Row to select</param>
		public static void EnsureSelectRow(DataGrid grid, DataRow row)
		{
			if (row == null) return;

			try
			{
				CurrencyManager manager	= grid.BindingContext[grid.DataSource] as CurrencyManager;

				// Every other row is unselected so only the target row stays highlighted.
				for (int i = 0; i < manager.Count; i++)
				{
					if (((DataRowView) manager.List[i]).Row == row)
					{
						manager.Position = i;
						// Setting Position moves CurrentRowIndex, so this selects the target row;
						// BeginEdit then opens it for editing.
						grid.Select(grid.CurrentRowIndex);
						((DataRowView) manager.Current).BeginEdit();
					}
					else
						grid.UnSelect(i);
				}
			}
			catch(VelteviaException bizEx)
			{
				bizEx.TraceError();
				throw bizEx;
			}
			catch (Exception ex)
			{				
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();				
				throw bizEx;
			}
		}

		private void dgDataFields_CurrentCellChanged(object sender, System.EventArgs e)
		{
			try
			{
				DataGrid dgAttributes	= sender as DataGrid;

				// Obligo a que seleccione toda la fila 
				if(dgAttributes.CurrentCell.RowNumber >= 0)
					dgAttributes.Select(dgAttributes.CurrentCell.RowNumber);
			}
			catch(VelteviaException bizEx)
			{
				bizEx.TraceError();
			}
			catch (Exception ex)
			{				
				VelteviaException bizEx = new VelteviaException(ex);
				bizEx.ProcessError();				
			}
		}
	}
}
