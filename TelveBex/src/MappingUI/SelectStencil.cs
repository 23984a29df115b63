using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;  
using System.Runtime.InteropServices;
using System.Drawing;
using System.Data; 
using Microsoft.Office.Core;
using Visio = Microsoft.Office.Interop.Visio;
using TelveBex.Utility;
using TelveBex.Engine.Context;
using TelveBex.Utility.Language;
using TelveBex.Partner.Shapes;
namespace TelveBex.MappingUI
{
	/// <summary>
	/// The class which will permit the selection of one or more stencil.
	/// </summary>
	public class frmSelectStencil : Form
	{
        #region Variables

        private Button btnHelp;
		private Button btnCancel;
		private Button btnOK;
		private System.ComponentModel.IContainer components;
		private ExportContext VelteviaContext = new ExportContext();
        private VendorContext VendorContext = new VendorContext();
        private DataGrid dgStencil;
        
        private Visio.Application  ThevsoApplication;
		
        private DataSet dataSet = new DataSet("stencils");

        private int currentRow = 0;
        private int loadedStencilsCount = 0;

        private System.DateTime dtGridFirstMouseDownTime;
        private bool _usertrigerWidth = false;
        private System.Windows.Forms.ToolTip ttSelectStencil;
        #endregion
        
        #region public frmSelectStencil(Visio.Application thevsoApplication)
        /// <summary>
		/// The frmSelectStencil constructor which allows us to set the Visio application.
		/// </summary>
		/// <param name="thevsoApplication">The Visio Application we are using.</param>
		public frmSelectStencil(Visio.Application thevsoApplication)
		{
			ThevsoApplication = thevsoApplication;
			// Required for Windows Form Designer support.
			InitializeComponent();
            // Runs after InitializeComponent, so the controls it relabels already exist.
            GUILanguage.Instance.LoadLanguageStrings(this);
        }//public frmSelectStencil(Visio.Application)
        #endregion 

        #region protected override void Dispose(bool disposing)
        /// <summary>
        /// Suppression process used if components contains something.
        /// </summary>
        /// <param name="disposing">Bool</param>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}//protected override void Dispose(bool)
        #endregion
        
		#region Windows Form Designer generated code
        /// <summary>
        /// The method that initializes the GUI Components.
        /// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmSelectStencil));
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.dgStencil = new System.Windows.Forms.DataGrid();
            this.ttSelectStencil = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgStencil)).BeginInit();
            this.SuspendLayout();
            // 
            // btnHelp
            // 
            this.btnHelp.AccessibleDescription = "Help";
            this.btnHelp.AccessibleName = "Help";
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Location = new System.Drawing.Point(496, 360);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(72, 24);
            this.btnHelp.TabIndex = 2;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleDescription = "Cancel";
            this.btnCancel.AccessibleName = "Cancel";
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(404, 361);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.AccessibleDescription = "OK";
            this.btnOK.AccessibleName = "OK";
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(312, 361);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // dgStencil
            // 
            this.dgStencil.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgStencil.DataMember = "";
            this.dgStencil.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgStencil.Location = new System.Drawing.Point(16, 16);
            this.dgStencil.Name = "dgStencil";
            this.dgStencil.Size = new System.Drawing.Size(552, 328);
            this.dgStencil.TabIndex = 1;
            this.dgStencil.Resize += new System.EventHandler(this.dgStencil_Resize);
            this.dgStencil.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgStencil_OnMouseDown);
            this.dgStencil.Click += new System.EventHandler(this.dgStencil_Click);
            // 
            // frmSelectStencil
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(586, 398);
            this.Controls.Add(this.dgStencil);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(594, 425);
            this.Name = "frmSelectStencil";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " Select Stencil";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmSelectStencil_KeyDown);
            this.Load += new System.EventHandler(this.frmSelectStencil_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgStencil)).EndInit();
            this.ResumeLayout(false);

        }//private void InitializeComponent()
		#endregion
		
        #region Bottom buttons event's methods
        #region private void btnCancel_Click(object, EventArgs)
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Dispose of the Form.
			this.Dispose();
		}//private void btnCancel_Click(object, EventArgs)
		#endregion

		#region private void btnOK_Click(object, EventArgs)
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Dispose of the form.
			this.Dispose();
		}//private void btnOK_Click(object, EventArgs)
		#endregion

		#region private void btnHelp_Click(object sender, EventArgs e)
		/// <summary>
		/// Used for the OnClick of the btnHelp Button.  This method launches the Help
		/// file of TelveBex for XPDL.
		/// </summary>
		private void btnHelp_Click(object sender, EventArgs e)
		{
			try
			{
				//get help file name
				string fileName = ExportContext.GetHelpFile;
				//launch help file
				Help.ShowHelp(this, fileName, "Managing Advanced Process Modeler Features.html#File List");
			}//try
			catch (Exception error)
			{
                // Help errors are reported here and not rethrown, so the dialog stays open.
                VelteviaException BZException = new VelteviaException(error);
                BZException.ProcessError();
			}//catch (Exception error)
		}//private void btnHelp_Click(object sender, EventArgs e)
        #endregion
        #endregion
       
        #region Form event's methods
        #region private void frmSelectStencil_Load(object sender, EventArgs e)
        private void frmSelectStencil_Load(object sender, System.EventArgs e)
        {
            try
            {
                //wait cursor
                Cursor.Current = Cursors.WaitCursor;
                
                this.Icon = Utilities.GetFormIcon(VendorContext);
                
                // The table style must be added before readStencilGroupsToGrid binds the data.
                setupGrid();
                readStencilGroupsToGrid();
                
                //normal cursor
                Cursor.Current = Cursors.Default;
            }//try
            catch (VelteviaException BZException)
            {
                // A VelteviaException is only traced here. Any other exception is wrapped and
                // processed below.
                BZException.TraceError();
                
            }//catch(VelteviaException BZException)
            catch (Exception error)
            {
                VelteviaException BZException = new VelteviaException(error);
                BZException.ProcessError();
            }//catch (Exception error)
        }//private void frmSelectStencil_Load(object, EventArgs)
		#endregion
		
        #region private void dgStencil_Resize(object sender, EventArgs e)
        /// <summary>
		/// Handles resize of the grids.
		/// </summary>
		private void dgStencil_Resize(object sender, System.EventArgs e)
		{
			try
			{
				DataGrid dgrid = sender as DataGrid;
				if (dgrid != null)
				{
					Utilities.ResizeColumnsInGrid( dgrid, "stencils", null ); 
				}//if (dgrid != null)
			}//try
			catch(VelteviaException BZException)
            {
                BZException.TraceError();
            }//catch(VelteviaException BZException)
            catch(Exception error)
            {
                VelteviaException BZException = new VelteviaException(error);
                BZException.ProcessError();
            }//catch(Exception error)
		}//private void dgStencil_Resize(object sender, System.EventArgs e)
		#endregion

        #region private void column_WidthChanged(object sender, EventArgs e)
        /// <summary>
        /// Handles changing column widths in order to decrease the minimum column 
        /// width to 20 instead of the default datagrid column width of 35
        /// </summary>
        private void column_WidthChanged(object sender, System.EventArgs e)
        {   
            DataGridColumnStyle columnStyle = sender as DataGridColumnStyle;
            // Setting Width here raises WidthChanged again. The flag stops that nested call from
            // clamping a second time.
            if (columnStyle != null && !_usertrigerWidth && columnStyle.Width < 20)
            {
                _usertrigerWidth = true;
                columnStyle.Width = 20;  
                _usertrigerWidth = false;                       
            }//if(columnStyle != null && !_usertrigerWidth)
            
        }//private void column_WidthChanged(object sender, System.EventArgs e)
        #endregion
        
        #region private void frmSelectStencil_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        private void frmSelectStencil_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                // KeyPreview is true, so the form receives these keys before the grid does. Enter
                // and Escape take the same paths as the OK and Cancel buttons.
                switch (e.KeyCode)
                {
                    case Keys.Enter:
                        btnOK_Click(btnOK, System.EventArgs.Empty); 
                        break;

                    case Keys.Escape:
                        btnCancel_Click(btnCancel, System.EventArgs.Empty);
                        break;
                }
                
            }//try
            catch(VelteviaException BZException)
            {
                BZException.TraceError();
            }//catch(VelteviaException BZException)
            catch(Exception error)
            {
                VelteviaException BZException = new VelteviaException(error);
                BZException.ProcessError();
            }//catch(Exception error)
        }//private void frmSelectStencil_KeyDown
        #endregion
        #endregion

        #region DataGrid's events and associating methods

		#region private void dgStencil_MouseDown(object, MouseEventArgs)
        private void dgStencil_OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Records the press time, which dgStencil_TextBoxMouseDown compares with the system
            // double-click interval.
            dtGridFirstMouseDownTime = System.DateTime.Now;
        }//private void dgStencil_OnMouseDown(object, System.Windows.Forms.MouseEventArgs)
        
        /// <summary>
        /// Check to see if the double click event actually should occure. this is done by checking the DoubleClickTime
        /// system setting and taking into account that we actually sneaked in through the MouseDown event first.
        /// See MSDN for full explenation of the shortcommings with the MouseDoubleClick event.
        /// </summary>
        private void dgStencil_TextBoxMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A text box press counts as the second click only if it arrives within
            // DoubleClickTime of the grid's own mouse down.
            if (System.DateTime.Now
                    < dtGridFirstMouseDownTime.AddMilliseconds(System.Windows.Forms.SystemInformation.DoubleClickTime))
            {
                try
                {
                    invertSelectedCurrentStencil();
                }//try
                catch (VelteviaException BZException)
                {
                    BZException.TraceError();
                }//catch (VelteviaException BZException)
                catch (Exception error)
                {
                    VelteviaException BZException = new VelteviaException(error);
                    BZException.ProcessError();
                }// catch (Exception error)
            }//if (DateTime.Now
        }//private void dgStencil_TextBoxMouseDown
        #endregion

        #region private void dgStencil_TextBoxDoubleClick(object sender, EventArgs e)
        private void dgStencil_TextBoxDoubleClick(object sender, System.EventArgs e)
        {
            try
            {
                invertSelectedCurrentStencil();
            }//try
            catch (VelteviaException BZException)
            {
                BZException.TraceError();
            }//catch (VelteviaException BZException)
            catch (Exception error)
            {
                VelteviaException BZException = new VelteviaException(error);
                BZException.ProcessError();
            }// catch (Exception error)
        }//private void dgStencil_TextBoxDoubleClick
        #endregion

        #region private void invertSelectedCurrentStencil()
        private void invertSelectedCurrentStencil()
        {
            try
            {   
                currentRow = dgStencil.CurrentRowIndex;
                
                // Rejects -1, which the grid reports when there is no current row.
                if (currentRow >= 0 && currentRow < loadedStencilsCount)
                {
                    // The grid allows sorting, so CurrentRowIndex is a position in the sorted
                    // view, not in the table. The hidden ID of the current view row is used
                    // instead to find the table row.
                    string stencilIdString = ((DataRowView)BindingContext[dataSet, "stencils"].Current).Row["ID"].ToString();
                    currentRow = System.Convert.ToInt32(stencilIdString.ToString());
                    // ID equals the row's insertion index, set in readStencilGroupsToGrid, so it
                    // indexes Rows directly as long as rows are only ever appended there. After
                    // this line currentRow holds the table index, not the grid position.
                    DataRow dataRow = dataSet.Tables["stencils"].Rows[currentRow];
                    string currentSelectedState = dataRow["Selected"].ToString();
                    
                    // An unset Selected cell converts to an empty string, and Convert.ToBoolean
                    // throws on that, so empty is treated as false.
                    if (currentSelectedState.Length == 0)
                    {
                        currentSelectedState = "False";
                    }
                    dataRow["Selected"] = !System.Convert.ToBoolean(currentSelectedState);
                }
            }//try
            catch (VelteviaException BZException)
            {
                BZException.TraceError();
                // Rethrown after tracing so each event handler reports it through its own catch.
                throw BZException;
            }//catch (VelteviaException BZException)
            catch (Exception error)
            {
                VelteviaException BZException = new VelteviaException(error);
                BZException.ProcessError();
                throw BZException;
            }// catch (Exception error)
        }//private void invertSelectedCurrentStencil()
        #endregion

        #region private void dgStencil_Click(object sender, System.EventArgs e)
        /// <summary>
        /// Needed to make the datagrid single click (mouseup) remain 
        /// focused on the row clicked.  Also allows us to invert the checkboxes
        /// to Selected or not Selected through a textbox click.
        /// </summary>
        private void dgStencil_Click(object sender, System.EventArgs e)
        {
            try
            {
                DataGrid.HitTestInfo hitInfo = dgStencil.HitTest(dgStencil.PointToClient(Control.MousePosition));
                if (hitInfo.Type == DataGrid.HitTestType.Cell)
                {
                    invertSelectedCurrentStencil();
                }
            }//try
            catch (VelteviaException BZException)
            {
                BZException.TraceError();
            }//catch (VelteviaException BZException)
            catch (Exception error)
            {
                VelteviaException BZException = new VelteviaException(error);
                BZException.ProcessError();
            }// catch (Exception error)
        }//private void dgStencil_Click(object sender, System.EventArgs e)
        #endregion

		#endregion

		#region public Hashtable getSelectedStencils()
		public System.Collections.Hashtable getSelectedStencils()
		{
			Hashtable selectedStencilMasters = new Hashtable();
			bool oneStencilOpened = false;
            Hashtable stencilMasters;
            
            SortedList stencilShapeMaster = new SortedList();

            IEnumerator el = dataSet.Tables["stencils"].Rows.GetEnumerator();

            el.Reset();
			try
			{
				// Rows are visited in table order, not in the grid's sorted order.
				while (el.MoveNext())
				{
					DataRow row = (DataRow)el.Current;
					
					string selectedState = row["Selected"].ToString();
                    
                    if (selectedState.Length == 0)
                    {
                        selectedState = "False";
                    }
															
					if (System.Convert.ToBoolean(selectedState))
					{
						oneStencilOpened = true;

						// Opened read-only and hidden. The flags are combined, then cast to short
						// to fit the OpenEx argument.
						Visio.Document stencilDoc = ThevsoApplication.Documents.OpenEx(row["FileName"].ToString(), 
                                    (short)(Visio.VisOpenSaveArgs.visOpenRO | Visio.VisOpenSaveArgs.visOpenHidden));

                        stencilMasters = new Hashtable();
                        // Hashtable.Add throws if two selected files share a document name. The
                        // general catch then reports it, and the method returns whatever was
                        // gathered before that point.
                        selectedStencilMasters.Add(stencilDoc.Name, stencilMasters);

						IEnumerator masterel = stencilDoc.Masters.GetEnumerator();
						masterel.Reset();

						while (masterel.MoveNext())
						{
							Visio.Master master = (Visio.Master) masterel.Current;
							
							// If the shape doesn't exist in the a previously opened stencil
							if (! stencilShapeMaster.ContainsKey( master.Name))
							{
                                MasterShapeData masterData = new MasterShapeData();
                                
                                // Pool is tested first, so a master that is both a pool and a lane
                                // gets 1. A master that is neither keeps 0.
                                if (IDSheetShapes.IsShapeAPool(master))
                                {
                                    masterData.MainCategory = 1;
                                }//if (IDSheetShapes.IsShapeAPool(master))

                                else if (IDSheetShapes.IsShapeALane(master))
                                {
                                    masterData.MainCategory = 2;
                                }//else if (IDSheetShapes.IsShapeALane(master))

								//add ShapeMaster to the main
								stencilMasters.Add(master.Name, masterData);
								stencilShapeMaster.Add(master.Name, master.Name);

							}//if (! stencilShapeMaster.ContainsKey( master.Name))

						}//while (masterel.MoveNext())

						//WAIT! when first stensil is opened we must close window for it, 
						//otherwirse we will have two opened windows in Visio after export if visio
						//Control closing wont work!
						if (ThevsoApplication.ActiveDocument.Type == Visio.VisDocumentTypes.visTypeStencil)
						{
							//close active document
							stencilDoc.Close();
						}//if (ThevsoApplication.ActiveDocument.Type == Visio.VisDocumentTypes.visTypeStencil)
					}//if (Convert.ToBoolean(row["Selected"]))
				}//while (el.MoveNext())
			}//try
			catch (VelteviaException BZException)
			{
				BZException.TraceError();
			}//catch (VelteviaException BZException)
			catch (Exception error)
			{
                VelteviaException velteviaException = new VelteviaException(error, GUILanguage.Instance.GetErrorString(8),
                                                    GUILanguage.Instance.GetMessageString("titleDebugWindow"));
                velteviaException.ProcessError();
			}//catch (Exception error)
			finally
			{
				try
				{
					// Skipped when nothing was selected. In that case the result is an empty
					// Hashtable.
					if (oneStencilOpened == true)
					{
						if (ThevsoApplication.ActiveDocument.Type == Visio.VisDocumentTypes.visTypeStencil)
						{
							// CommandBars is read late-bound by name through reflection, and the
							// resulting object is cast to the Office type.
							Microsoft.Office.Core.CommandBars oCommon =  (Microsoft.Office.Core.CommandBars)ThevsoApplication.GetType().InvokeMember("CommandBars", System.Reflection.BindingFlags.GetProperty, null,ThevsoApplication, null );
							Microsoft.Office.Core.CommandBar oStd = ((CommandBars)oCommon)[3];
						
							// The control is found by id. The final true makes the search
							// recursive, so nested controls are included. If it is absent, the id
							// is shown to the user instead.
							Microsoft.Office.Core.CommandBarControl oControlClose = oStd.FindControl( Microsoft.Office.Core.MsoControlType.msoControlButton,34580,Type.Missing,Type.Missing,true);
							//execute command to Close document
							if (oControlClose != null)
							{
								oControlClose.Execute();
							}//if (oControlClose != null)
							else
							{
								System.Windows.Forms.MessageBox.Show(string.Format(GUILanguage.Instance.GetMessageString("msgNoControl"), "34580"));
							}//else
						}//if (ThevsoApplication.ActiveDocument.Type == Visio.VisDocumentTypes.visTypeStencil)
					}//if (oneStencilOpened == true)
				}//try
				catch (VelteviaException BZException)
				{
                    BZException.TraceError();
                }//catch (VelteviaException BZException)
				catch (Exception error)
				{
					VelteviaException BZException = new VelteviaException(error);
                    BZException.ProcessError();
				}//catch (Exception error)
			}//finally
			// Always returned, even after an error, so callers may receive a partial map of file
			// document name to master names.
			return selectedStencilMasters;
		}//public Hashtable getSelectedStencils()
		#endregion

        #region private bool IsAlreadyOpened()
        private bool IsAlreadyOpened()
		{
			return true;
		}//private bool IsAlreadyOpened()
        #endregion

		#region private void setupGrid()
		private void setupGrid()
		{
        	DataGridTableStyle TableStyle = new DataGridTableStyle();
			TableStyle.MappingName = "stencils";
			TableStyle.BackColor = Color.FromArgb(0xFF,0xEE,0xEE,0xFF);
			TableStyle.AlternatingBackColor = Color.FromArgb(0xFF,0xD5,0xD5,0xFF);
			TableStyle.RowHeadersVisible = false;
			TableStyle.AllowSorting = true;
			dgStencil.CaptionVisible = false;
			// The grid is read-only, so Selected changes only through
			// invertSelectedCurrentStencil, never by editing the check box.
			dgStencil.ReadOnly=true;
			
			//ID Column
			DataGridTextBoxColumn DataColumn = new DataGridTextBoxColumn();
			DataColumn.MappingName = "ID";
			DataColumn.HeaderText = "ID";
			// A width of 0 hides the column. No WidthChanged handler is attached, so it is never
			// clamped.
			DataColumn.Width = 0;
			DataColumn.ReadOnly = true;
			DataColumn.TextBox.Enabled = false;			
			TableStyle.GridColumnStyles.Add(DataColumn);
			
			//File Name Column
			DataGridTextBoxColumn DataColumn1 = new DataGridTextBoxColumn();
			DataColumn1.MappingName = "FileName";
			DataColumn1.HeaderText = "FileName";
			DataColumn1.Width = 0;
			DataColumn1.ReadOnly = true;
			DataColumn1.TextBox.Enabled = false;
            // The handler is attached after Width is set to 0, so the column starts hidden and is
            // only clamped to 20 once its width changes.
            DataColumn1.WidthChanged += new EventHandler(column_WidthChanged);
			TableStyle.GridColumnStyles.Add(DataColumn1);

			//Selected Column
			DataGridBoolColumn IsSelectedColumn = new DataGridBoolColumn();
			IsSelectedColumn.MappingName = "Selected";
			IsSelectedColumn.HeaderText ="";
			IsSelectedColumn.Width = 40;
            IsSelectedColumn.WidthChanged += new EventHandler(column_WidthChanged);
			TableStyle.GridColumnStyles.Add(IsSelectedColumn);
			
			//VisioName Column
			DataGridTextBoxColumn VisioNameColumn = new DataGridTextBoxColumn();
			VisioNameColumn.MappingName = "VisioName";
			VisioNameColumn.HeaderText ="Visio Name";
			VisioNameColumn.Width = 120;
			VisioNameColumn.ReadOnly = true;
			VisioNameColumn.TextBox.Enabled = false;
            VisioNameColumn.WidthChanged += new EventHandler(column_WidthChanged);
            VisioNameColumn.TextBox.DoubleClick +=new EventHandler(dgStencil_TextBoxDoubleClick);
			TableStyle.GridColumnStyles.Add(VisioNameColumn);

			//Description Column
			DataGridTextBoxColumn DescriptionColumn = new DataGridTextBoxColumn();
			DescriptionColumn.MappingName = "Description";
			DescriptionColumn.HeaderText ="Description";
			DescriptionColumn.Width = 480;
			DescriptionColumn.ReadOnly = true;
			DescriptionColumn.TextBox.Enabled = false;
            DescriptionColumn.TextBox.DoubleClick += new EventHandler(dgStencil_TextBoxDoubleClick);
			TableStyle.GridColumnStyles.Add(DescriptionColumn);
			
			// The style's MappingName must match the "stencils" table name, or the grid ignores
			// the style when the data is bound.
			dgStencil.TableStyles.Add(TableStyle);
		}
		#endregion

		#region private bool readStencilGroupsToGrid()
		private bool readStencilGroupsToGrid()
		{
			try
			{
				DataTable dataTable = new DataTable("stencils");
				
				//ID
				DataColumn LaneDataColumn = new DataColumn("ID");
				dataTable.Columns.Add(LaneDataColumn);

                //File Name
                DataColumn FileNameColumn = new DataColumn("FileName");
                dataTable.Columns.Add(FileNameColumn);

				//VisioName
				DataColumn VisioNameColumn = new DataColumn("VisioName");
				dataTable.Columns.Add(VisioNameColumn);

				//Description
				DataColumn DescriptionColumn = new DataColumn("Description");
				dataTable.Columns.Add(DescriptionColumn);

				//Selected
				DataColumn SelectedColumn = new DataColumn("Selected",typeof(bool));
				dataTable.Columns.Add(SelectedColumn);

				//add table to dataSet
				dataSet.Tables.Add(dataTable);

				string units = "u";
                // Only "Metric" gives "m". Any other value, including null, gives "u".
                switch (VelteviaContext.Units) 
				{
					case "Metric": 
						units = "m";
						break;
					default: 
						units = "u";
						break;
				}

				//get the stencil files of the chosen units from the first priority stencil directory
                string firstPriorityStencilDirectory = GUILanguage.Instance.GetFirstStencilFallbackDirectory();
                DirectoryInfo directoryInfo = new DirectoryInfo( firstPriorityStencilDirectory);
                // Only files ending in "_m.vss" or "_u.vss" in this one directory are listed. The
                // file order, and with it each ID, follows the order GetFiles returns.
                FileInfo[] velteviaStencil = directoryInfo.GetFiles( "*_" + units.ToUpper() + ".vss");
				
                // One properties object is reused for every file, so each Open must be paired with
                // Close before the next file is opened.
                DSOFile.OleDocumentPropertiesClass goleDocument = new DSOFile.OleDocumentPropertiesClass();
				
                loadedStencilsCount = 0;

				int i = 0;

				int fileLength = velteviaStencil.Length;

				// Loop from velteviaStencil array in order to load all informations in the grid.
				for ( int stencilLoaded = 0; stencilLoaded < fileLength; stencilLoaded++)
				{
					// The file is opened read-only. An exception here ends the loop, and
					// SetDataBinding is never reached, so the grid stays unbound even though
					// earlier rows were added.
					goleDocument.Open(velteviaStencil[stencilLoaded].FullName,true,DSOFile.dsoFileOpenOptions.dsoOptionUseMBCStringsForNewSets);
					
					DSOFile.SummaryProperties summaryProperty = goleDocument.SummaryProperties;
					
					DataRow dataRow = dataTable.NewRow();
					// ID is kept as text and later parsed back with Convert.ToInt32. It must stay
					// equal to the row's position in the table.
					dataRow["ID"] = Convert.ToString(i);
					// Selected starts false for every row. Title and Comments may be empty for
					// files without summary properties.
					dataRow["Selected"] = false;
                    dataRow["FileName"] = velteviaStencil[stencilLoaded].FullName;
					dataRow["VisioName"] = summaryProperty.Title;
					dataRow["Description"] = summaryProperty.Comments;

					dataTable.Rows.Add(dataRow);
					loadedStencilsCount++;
					i++;

					goleDocument.Close(false);
				}//for ( int stencilLoaded = 0; stencilLoaded < fileLength; stencilLoaded++)
                
				//Specified the binding
				dgStencil.SetDataBinding(dataSet,"stencils");
			}//try
			catch (VelteviaException BZException)
			{
				BZException.TraceError();
				return false;
			}//catch (VelteviaException BZException)
			catch (Exception error)
            {
                VelteviaException velteviaException = new VelteviaException(error, GUILanguage.Instance.GetErrorString(7),
                                                    GUILanguage.Instance.GetMessageString("titleDebugWindow"));
                velteviaException.ProcessError();
                return false;
            }// catch (Exception error)
			// True only when every listed file was read and the grid was bound. An empty directory
			// still returns true, with an empty grid.
			return true;
		}//private bool readStencilGroupsToGrid()
		#endregion
	}//public class frmSelectStencil : System.Windows.Forms.Form
    #region MasterShapeData
    /// <summary>
    /// This class is simply used for storing the main category 
    /// </summary>
    public class MasterShapeData
    {        
        /// <summary>
        /// 0 for an ordinary master, 1 for a pool and 2 for a lane, as set in getSelectedStencils.
        /// </summary>
        public int MainCategory = 0;
    }//public class MasterShapeData
    #endregion
}//namespace TelveBex.MappingUI
