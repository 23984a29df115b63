namespace TelveBex.Partner.SpecificUI 
{
	using System;
	using System.Drawing;
	using System.Xml;
	using System.IO;
	using System.Data;
	using System.Resources;
	using TelveBex.Engine.Structure;
	using System.Diagnostics;
	using System.ComponentModel;
	using System.Windows.Forms;

	using TelveBex.Engine.Context;
	using TelveBex.Utility;
	using TelveBex.Utility.Language;

	using TelveBex.VisioUI;
	


	/// <summary>
	/// GUI that allows AWD shape icon configuration. 
	/// Leads to the modification of the Current User Data Directory
	/// </summary>
	public class frmALVEROConfig : System.Windows.Forms.Form
	{
		private Button btnHelp;
		private Button btnCancel;
		private Button btnOK;
		private System.ComponentModel.IContainer components;
		
		public const string UnknownImage = "Unknown.gif";
		private PictureBox pictureBox;
		private Button btnSelectBmp;

		ExportContext VelteviaContext = new ExportContext();
		VendorContext VendorContext = new VendorContext();
		GUIContext GuiContext = new GUIContext();

		DataGrid dgShapes;
		System.Data.DataSet dataSet = new System.Data.DataSet("shapes");
		int _ShapeEditedIndex = -1;
		private DataShapes _dataShapes;

		private string ShapeCurrentID="";

		private Button btnRemove;
		private ToolTip ttALVEROConfig;
		private VendorIconPicker vendIconPicker;

		/// <summary>
		/// Constructor
		/// </summary>
		public frmALVEROConfig()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			vendIconPicker = new VendorIconPicker();
			vendIconPicker.ShrinkImage = false;
		}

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
			this.dgShapes = new System.Windows.Forms.DataGrid();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.btnSelectBmp = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.ttALVEROConfig = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.dgShapes)).BeginInit();
			this.SuspendLayout();
			// 
			// btnHelp
			// 
			this.btnHelp.AccessibleDescription = "Help";
			this.btnHelp.AccessibleName = "Help";
			this.btnHelp.Location = new System.Drawing.Point(136, 320);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 24);
			this.btnHelp.TabIndex = 15;
			this.btnHelp.Text = "Help";
			this.btnHelp.Visible = false;
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.AccessibleDescription = "Cancel";
			this.btnCancel.AccessibleName = "Cancel";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(112, 360);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 17;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.AccessibleDescription = "OK";
			this.btnOK.AccessibleName = "OK";
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(24, 360);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 16;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// dgShapes
			// 
			this.dgShapes.DataMember = "";
			this.dgShapes.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgShapes.Location = new System.Drawing.Point(8, 8);
			this.dgShapes.Name = "dgShapes";
			this.dgShapes.Size = new System.Drawing.Size(200, 264);
			this.dgShapes.TabIndex = 18;
			this.dgShapes.Click += new System.EventHandler(this.dgShapes_Click);
			// 
			// pictureBox
			// 
			this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox.Location = new System.Drawing.Point(72, 288);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(52, 52);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox.TabIndex = 19;
			this.pictureBox.TabStop = false;
			// 
			// btnSelectBmp
			// 
			this.btnSelectBmp.Location = new System.Drawing.Point(128, 288);
			this.btnSelectBmp.Name = "btnSelectBmp";
			this.btnSelectBmp.Size = new System.Drawing.Size(24, 23);
			this.btnSelectBmp.TabIndex = 20;
			this.btnSelectBmp.Text = "...";
			this.btnSelectBmp.Click += new System.EventHandler(this.btnSelectBmp_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.btnRemove.Location = new System.Drawing.Point(160, 288);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(23, 23);
			this.btnRemove.TabIndex = 21;
			this.btnRemove.Text = "X";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// frmALVEROConfig
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(216, 392);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnSelectBmp);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.dgShapes);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmALVEROConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "AWD Icon Configuration";
			this.Load += new System.EventHandler(this.frmALVEROConfig_Load);
			((System.ComponentModel.ISupportInitialize)(this.dgShapes)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Evénements produits par l'utilisateur
		/// <summary>
		/// Sets up the shape grid and fills it with the shapes read from the shapes file
		/// </summary>
		/// <param name="sender">standard</param>
		/// <param name="e">standard</param>
		private void frmALVEROConfig_Load(object sender, System.EventArgs e)
		{
			// Load errors are reported and not rethrown, so the dialog still opens, possibly with
			// an empty grid.
			try
			{
				setupShapeGrid();
				readShapesFile();
				// Bound once its rows are read: a first row added to a bound empty grid leaves Mono's
				// grid unable to move its current row.
				dgShapes.SetDataBinding(dataSet, "shapes");

			}
			catch(Exception ex)
			{
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
			}
		}
	
		/// <summary>
		/// Case the user wants to access the help file, calls the associated winNT process
		/// </summary>
		/// <param name="sender">Standard</param>
		/// <param name="e">Standard</param>
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// On Unix the system's opener is named, as it does not open a document given alone.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
					Process.Start("xdg-open", "\"" + System.IO.Path.GetFullPath(ExportContext.GetHelpFile) + "\"");
				else
					Process.Start(ExportContext.GetHelpFile);
			}
			catch(Exception ex)
			{
				//Gestion centralisée des erreurs
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
			}
		}

		/// <summary>
		/// Callback method for the button OK. Saves the shape data and closes the form
		/// </summary>
		/// <param name="sender">standard</param>
		/// <param name="e">standard</param>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// SaveFile reports its own errors and returns false instead of throwing, so the
				// dialog stays open after a failed save.
				if (SaveFile())
					Dispose();
				else
					this.DialogResult = DialogResult.None;
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
			}
			catch(Exception ex)
			{
				//Gestion centralisée des erreurs
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
			}
		}

		/// <summary>
		/// Case the user wants to exit, without considering any change he
		/// would have made
		/// </summary>
		/// <param name="sender">Standard</param>
		/// <param name="e">Standard</param>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Dispose();
		}


		///<summary>
		/// Grid initialization.
		///</summary>
		private void setupShapeGrid()
		{
			try
			{
				DataGridTableStyle ts = new DataGridTableStyle();
				// Must equal the name of the DataTable bound below ("shapes"), or this style is
				// not applied and the grid shows default columns.
				ts.MappingName = "shapes";
				ts.BackColor = Color.FromArgb(255,238,238,255);
				ts.AlternatingBackColor = Color.FromArgb(255,213,213,255);
				ts.RowHeadersVisible = false;
				ts.AllowSorting = true;

				dgShapes.CaptionVisible = false;
				dgShapes.ReadOnly = true;

				DataGridTextBoxColumn id = new DataGridTextBoxColumn();
				id.MappingName = "id";
				id.HeaderText = "id";
				// Width 0 hides the id column but keeps it bound, so the selected shape's id can
				// still be read from the bound row.
				id.Width = 0;
				id.ReadOnly = true;
				// Disabling the cell text box, together with ReadOnly, stops cells from entering
				// edit mode on click.
				id.TextBox.Enabled = false;
				ts.GridColumnStyles.Add(id);

				DataGridTextBoxColumn name = new DataGridTextBoxColumn();
				name.MappingName = "name";
				name.HeaderText = "Engine Shape Name";
				name.Width = 178;
				name.ReadOnly = true;
				name.TextBox.Enabled = false;
				ts.GridColumnStyles.Add(name);

				dgShapes.TableStyles.Add(ts);


				//Set the headers
				GUILanguage.Instance.LoadGridHeaderLanguage(ts,"headerGridShapesALVERO");

				
				// Column names here are the keys used to copy values from the shape names table in
				// readShapesFile. A column added here must also exist there, or the copy throws
				// and loading reports failure.
				System.Data.DataTable table_shapes = new DataTable("shapes");
				System.Data.DataColumn column_id = new DataColumn("id");
				table_shapes.Columns.Add(column_id);
				System.Data.DataColumn column_name = new DataColumn("name");
				table_shapes.Columns.Add(column_name);
				
				dataSet.Tables.Add(table_shapes);

				//Sort method
				dataSet.DefaultViewManager.DataViewSettings["shapes"].Sort = "Name ASC";

			}
			catch(VelteviaException myError )
			{
				myError.TraceError();
				throw myError;
			}
			catch(Exception ex)
			{
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
				throw error;
			}
		}


		#endregion

		#region Chargement des ressources

		/// <summary>
		/// Loads the association between resources and data
		/// that are displayed in the Shapes part of the GUI
		/// </summary>
		/// <returns>boolean stating if all went well during reading or not</returns>
		private bool readShapesFile()
		{
			
			bool isRead = true;
			XmlTextReader xmlTextReader = null;

			// Plain concatenation with no separator added between the directory and the file name.
			string shapesFilePath = ExportContext.GetDataDirectory + VendorContext.ShapeFile;
			
			try
			{
				
				// When the file is absent, the grid stays empty and the method returns false.
				if (Utilities.CheckForFile(shapesFilePath, true) ) 
				{

					xmlTextReader = new XmlTextReader(shapesFilePath);
					xmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
					_dataShapes = DataShapesFactory.Instance.CreateDataShapes();
					_dataShapes.ShapeLangID = GUILanguage.Instance.CurrentLanguageId;
					isRead = _dataShapes.Initialize(ExportContext.GetDataDirectory+VendorContext.ShapeFile, true);

				}
				else
				{
					isRead = false;
				}
				if (! isRead) 
				{
					isRead = false;
				}
				else
				{
					//Setup the internal DataSet
					// Clear the DataSet.
					DataTable nodes = dataSet.Tables["shapes"];
					// Rows are cleared first so that calling this again replaces the grid content
					// rather than appending duplicates.
					nodes.Rows.Clear();

					DataRow myRow;
					DataTable shapesNames = _dataShapes.GetShapeNamesDataSourceCL();
					for(int idxTable = 0; idxTable < shapesNames.Rows.Count; idxTable++)
					{
						DataRow row = shapesNames.Rows[idxTable];
						
						myRow = nodes.NewRow();
						
						// Put the Row into the Table.
						foreach (DataColumn column in nodes.Columns)
							myRow[column.ColumnName] = row[column.ColumnName];

						nodes.Rows.Add(myRow);
		
					}

				}
				
			}
			catch (Exception ex)
			{
				isRead = false;
				VelteviaException error = new VelteviaException(ex);
				error.TraceError();
			}
			finally
			{
				if (xmlTextReader != null)
					xmlTextReader.Close();
				
			}
			return isRead;
		}

		private void dgShapes_Click(object sender, System.EventArgs e)
		{
			try
			{
				// CurrentRowIndex is -1 when there is no current row. In that case the edit button
				// is disabled and the current id is cleared.
				_ShapeEditedIndex = dgShapes.CurrentRowIndex;
				
				if ( _ShapeEditedIndex != -1)
				{
					dgShapes.Select(_ShapeEditedIndex);
					// The grid sorts by name, so CurrentRowIndex is a position in the sorted view,
					// not in the table. The id is read from the binding manager's current
					// DataRowView so it always matches the row shown.
					ShapeCurrentID = ((DataRowView)BindingContext[dataSet, "shapes"].Current).Row["id"].ToString();
					fillShapeControls();
					EnableDisableEditZone(true);
				}
				else
				{
					EnableDisableEditZone(false);
					ShapeCurrentID = "";
				}


			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
			}
			catch(Exception ex)
			{
				//Gestion centralisée des erreurs
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
			}
		}

		/// <summary>
		/// Updates the Shape Tab GUI Fields according to the ShapeCurrentID
		/// </summary>
		private void fillShapeControls()
		{
			// An empty id means no shape is selected, and the preview is left unchanged.
			if (! ShapeCurrentID.Equals(String.Empty))
			{
				try
				{
					ShapeAttributes shAtt = _dataShapes.GetShapeAttributes(ShapeCurrentID);

					// The preview is taken from the picker after it is given the stored name, so
					// it shows whatever the picker resolves for that name, including an empty name
					// after a removal.
					vendIconPicker.SelectedImageName = shAtt.TargetShapeBmpName;
					pictureBox.Image = vendIconPicker.SelectedImage;

				
				}
				catch(VelteviaException ex)
				{
					ex.TraceError();
					throw ex;
				}
				catch(Exception ex)
				{
					//Gestion centralisée des erreurs
					VelteviaException error = new VelteviaException(ex);
					error.ProcessError();
					throw error;
				}
			}
		}

		private void btnSelectBmp_Click(object sender, System.EventArgs e)
		{
			try
			{
				vendIconPicker.PickImage();
				// The picker opens even with no shape selected. The image is stored and committed
				// only when a shape is selected.
				if ( ! ShapeCurrentID.Equals(String.Empty) )
				{
					vendIconPicker.StoreSelectedImage();

					ShapeAttributes shAtt = _dataShapes.GetShapeAttributes(ShapeCurrentID);
					// The state is set before CommitShape so the committed attributes carry it.
					shAtt.state = (int)ALVERODataState.TO_UPDATE;
					shAtt.TargetShapeBmpName = vendIconPicker.SelectedImageName;
					_dataShapes.CommitShape(shAtt);
					fillShapeControls();
				}
			}

			catch(VelteviaException ex)
			{
				ex.TraceError();
			}
			catch(Exception ex)
			{
				//Gestion centralisée des erreurs
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
			}

		}

		/// <summary>
		/// Only the pick button is toggled. Remove relies on its own empty-id check instead.
		/// </summary>
		private void EnableDisableEditZone (bool enable)
		{
			btnSelectBmp.Enabled = enable;
		}


		/// <summary>
		/// Saves the shape data document
		/// </summary>
		/// <returns>success / failure of the transaction.</returns>
		private bool SaveFile()
		{
			bool success = false;
			FileStream stream = null;
			try 
			{
				_dataShapes.SaveShapeDataDocument();
				success = true;


			} 
			catch (UnauthorizedAccessException authorize_ex) 
			{
				success = false;
				// Access denial gets its own message (error string 4). Any other failure uses
				// error string 5. Both return false.
				VelteviaException error = new VelteviaException(authorize_ex, GUILanguage.Instance.GetErrorString(4)  , GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
				error.ProcessError();
				
			} 
			catch(Exception ex)
			{
				success = false;
				VelteviaException error = new VelteviaException(ex, GUILanguage.Instance.GetErrorString(5)  , GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
				error.ProcessError();
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
			return success;
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			if ( ! ShapeCurrentID.Equals(String.Empty) )
			{
				try
				{
					ShapeAttributes shAtt = _dataShapes.GetShapeAttributes(ShapeCurrentID);
					shAtt.state = (int)ALVERODataState.TO_UPDATE;;
					// An empty name clears the shape's icon. It is committed with the same state
					// as a newly picked image.
					shAtt.TargetShapeBmpName = "";
					_dataShapes.CommitShape(shAtt);
					fillShapeControls();
				}

				catch(VelteviaException ex)
				{
					ex.TraceError();
				}
				catch(Exception ex)
				{
					//Gestion centralisée des erreurs
					VelteviaException error = new VelteviaException(ex);
					error.ProcessError();
				}
			}

		}
		#endregion

	}
}
