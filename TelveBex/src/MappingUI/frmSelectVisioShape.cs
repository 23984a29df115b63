/*
 * Lets the user pick masters or shapes out of the stencil files in a stencil directory, using a
 * running Visio application. On load the form reads the directory from the language settings and
 * fills the left list with stencil files whose names match the current unit system. Selecting a
 * stencil opens it read-only in Visio, lists its masters and page shapes on the right, then closes
 * it. After each fill, a Visio command is run if no drawing is active. Once the dialog closes,
 * callers read the chosen names through SelectedShapes.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Visio = Microsoft.Office.Interop.Visio;
using TelveBex.Utility;
using TelveBex.Utility.Language;

using TelveBex.Engine.Context;

namespace TelveBex.MappingUI
{
	public class frmSelectVisioShape : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ListView lwStencils;
		private System.Windows.Forms.ListView lwShapes;
		private System.Windows.Forms.Splitter splitter1;
		/// <summary>
		/// Visio application passed in by the caller; every stencil open and the active-document
		/// check go through it.
		/// </summary>
		private Microsoft.Office.Interop.Visio.Application _theApplication;
		private System.Windows.Forms.ColumnHeader columnStencil;
		private System.Windows.Forms.ColumnHeader columnVShape;
		/// <summary>
		/// Only its Units value is read, to choose which stencil files are listed.
		/// </summary>
		private TelveBex.Engine.Context.ExportContext VelteviaContext = new ExportContext();
		/// <summary>
		/// Stays null until Load runs, and PopulateStencils lists nothing while it is null.
		/// PopulateShapes joins it directly to a file name, so it must end with a path separator.
		/// </summary>
		private string StencilDirectory = null;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmSelectVisioShape(Microsoft.Office.Interop.Visio.Application app)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_theApplication = app;
			// Runs after InitializeComponent so that the controls already exist when their
			// captions are replaced.
			TelveBex.Utility.Language.GUILanguage.Instance.LoadLanguageStrings(this);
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
			this.lwStencils = new System.Windows.Forms.ListView();
			this.columnStencil = new System.Windows.Forms.ColumnHeader();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lwShapes = new System.Windows.Forms.ListView();
			this.columnVShape = new System.Windows.Forms.ColumnHeader();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lwStencils
			// 
			this.lwStencils.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnStencil});
			this.lwStencils.Dock = System.Windows.Forms.DockStyle.Left;
			this.lwStencils.FullRowSelect = true;
			this.lwStencils.HideSelection = false;
			this.lwStencils.Location = new System.Drawing.Point(0, 0);
			this.lwStencils.MultiSelect = false;
			this.lwStencils.Name = "lwStencils";
			this.lwStencils.Size = new System.Drawing.Size(192, 241);
			this.lwStencils.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lwStencils.TabIndex = 0;
			this.lwStencils.View = System.Windows.Forms.View.Details;
			this.lwStencils.SelectedIndexChanged += new System.EventHandler(this.lwStencils_SelectedIndexChanged);
			// 
			// columnStencil
			// 
			this.columnStencil.Text = "Stencil";
			this.columnStencil.Width = 188;
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.btnOK,
																				 this.btnCancel});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 241);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(402, 32);
			this.panel1.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.AccessibleDescription = "OK";
			this.btnOK.AccessibleName = "OK";
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(216, 5);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 26;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.AccessibleDescription = "Cancel";
			this.btnCancel.AccessibleName = "Cancel";
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(312, 5);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 27;
			this.btnCancel.Text = "Cancel";
			// 
			// lwShapes
			// 
			this.lwShapes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnVShape});
			this.lwShapes.Dock = System.Windows.Forms.DockStyle.Right;
			this.lwShapes.FullRowSelect = true;
			this.lwShapes.HideSelection = false;
			this.lwShapes.Location = new System.Drawing.Point(195, 0);
			this.lwShapes.Name = "lwShapes";
			this.lwShapes.Size = new System.Drawing.Size(207, 241);
			this.lwShapes.TabIndex = 2;
			this.lwShapes.View = System.Windows.Forms.View.Details;
			// 
			// columnVShape
			// 
			this.columnVShape.Text = "Visio Shape";
			this.columnVShape.Width = 202;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(192, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 241);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// frmSelectVisioShape
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(402, 273);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lwShapes,
																		  this.splitter1,
																		  this.lwStencils,
																		  this.panel1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSelectVisioShape";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select Visio Shape";
			this.Load += new System.EventHandler(this.frmSelectVisioShape_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void frmSelectVisioShape_Load(object sender, System.EventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;

				// PopulateStencils depends on this value, so it must be set before that call.
				StencilDirectory = GUILanguage.Instance.GetFirstStencilFallbackDirectory();

				PopulateStencils();

				this.Cursor = Cursors.Default;
			}
				
			catch (VelteviaException pVelteviaException)
			{
				pVelteviaException.TraceError();
			}
			catch (System.Exception pException)
			{
				VelteviaException pVelteviaException = new VelteviaException(pException);
				pVelteviaException.ProcessError();
			}
		}

		private void PopulateStencils()
		{
			string UnitsType;
			try
			{
				if (this.StencilDirectory != null)
				{

					#region Metric Test Tech

					//Establish file type extents for file searches
					UnitsType = "u";
					// Any value other than "Metric", including null, falls through to the US
					// suffix.
					switch (VelteviaContext.Units)
					{
						case "Metric" :
							// Metric Stencil Files end with _m.vss
							UnitsType = "m";
							break;

						case "US" :
						default :
							//US Stencil Files end with _u.vss
							UnitsType = "u";
							break;
					}

					DirectoryInfo pDirInfo = new DirectoryInfo(StencilDirectory);
					// With Units "Metric" the pattern is "*_M.vss", and otherwise "*_U.vss".
					FileInfo[] pFileInfo = pDirInfo.GetFiles("*_" + UnitsType.ToUpper() + ".vss");
					
					foreach (FileInfo pFInfo in pFileInfo) 
					{
						ListViewItem lwItem = new ListViewItem(pFInfo.Name);
						// The Tag keeps the full path, but later code uses only the item's Text,
						// which is the bare file name.
						lwItem.Tag = pFInfo.FullName;
						lwStencils.Items.Add(lwItem);
					}

					if (lwStencils.Items.Count > 0)
					{
						// Selecting the item raises SelectedIndexChanged, which fills the shape
						// list. Because the list sorts ascending, this is the first stencil in
						// name order.
						lwStencils.Items[0].Selected = true;
					}
					#endregion

				}
			}
			catch (VelteviaException pVelteviaException)
			{
				pVelteviaException.TraceError();
				throw pVelteviaException;
			}
			catch (System.Exception pException)
			{
				VelteviaException pVelteviaException = new VelteviaException(pException);
				pVelteviaException.ProcessError();
				throw pVelteviaException;
			}
		}

		private void lwStencils_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				if (lwStencils.SelectedItems.Count > 0)
				{
					ListViewItem selecteditem = lwStencils.SelectedItems[0];
					// Passes the file name only. PopulateShapes prefixes StencilDirectory itself.
					PopulateShapes(selecteditem.Text);
				}
			}
			catch (VelteviaException pVelteviaException)
			{
				pVelteviaException.TraceError();
			}
			catch (System.Exception pException)
			{
				VelteviaException pVelteviaException = new VelteviaException(pException);
				pVelteviaException.ProcessError();
			}
		}

		private void PopulateShapes(string stencilFileName)
		{
			Microsoft.Office.Interop.Visio.Document stenDocObj = null;
			Microsoft.Office.Interop.Visio.Shape shpObj = null;
			
			try
			{
				lwShapes.Items.Clear();
				// The two open flags are added together to form one combined flag value: read-only
				// and docked.
				stenDocObj = _theApplication.Documents.OpenEx(this.StencilDirectory + stencilFileName, (short) Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenRO + (short) Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenDocked);

				// Visio collections are indexed from 1, so the loop runs from 1 up to and
				// including Count.
				for (int i=1; i <= stenDocObj.Masters.Count; i++)
				{
					Microsoft.Office.Interop.Visio.Master mstObj = stenDocObj.Masters.get_Item(i);
					ListViewItem lvi = new ListViewItem(mstObj.Name);
					// Each entry carries the stencil file name, which SelectedShapes returns as
					// the entry's value.
					lvi.Tag = stencilFileName;
					lwShapes.Items.Add(lvi);

				}

				// Shapes on the stencil's pages are listed after the masters, in the same list and
				// with the same Tag.
				for(int i = 1; i <= stenDocObj.Pages.Count; i++)
				{
					Microsoft.Office.Interop.Visio.Page pageObj = stenDocObj.Pages.get_Item(i);
					for(int j = 1; j <= pageObj.Shapes.Count; j++)
					{
						shpObj = pageObj.Shapes[j];
						ListViewItem lvi = new ListViewItem(shpObj.Name);
						lvi.Tag = stencilFileName;
						lwShapes.Items.Add(lvi);
					}

				}
				

			}
			catch (VelteviaException pVelteviaException)
			{
				// Errors are only traced and never rethrown, so the list may stay partly filled.
				pVelteviaException.TraceError();
			}
			catch (System.Exception pException)
			{
				VelteviaException pVelteviaException = new VelteviaException(pException);
				pVelteviaException.TraceError();
			}
			finally
			{
				try
				{
					if (stenDocObj != null)
					{
						// The stencil is closed whether or not listing succeeded, and
						// CheckToOpenTemplate runs after it on every call.
						stenDocObj.Close();
					}
					CheckToOpenTemplate();
				}
				
				catch (VelteviaException pVelteviaException)
				{
					pVelteviaException.TraceError();
				}
				catch (System.Exception pException)
				{
					VelteviaException pVelteviaException = new VelteviaException(pException);
					pVelteviaException.TraceError();
				}
			}
		}


		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Returns one DictionaryEntry for each selected row, with the displayed name as Key and
		/// the stencil file name as Value. Returns null, not an empty list, when nothing is
		/// selected, so callers must check for null.
		/// </summary>
		public ArrayList SelectedShapes
		{
			get
			{
				try
				{
					if (lwShapes.SelectedItems.Count > 0)
					{
						ArrayList returnCollection = new ArrayList(lwShapes.SelectedItems.Count);

						foreach(ListViewItem lvi in lwShapes.SelectedItems)
						{
							returnCollection.Add(new DictionaryEntry(lvi.Text, lvi.Tag));
						}
						return returnCollection;
					}
					else
					{
						return null;
					}
				}
				catch (VelteviaException pVelteviaException)
				{
					pVelteviaException.TraceError();
					throw pVelteviaException;
				}
				catch (System.Exception pException)
				{
					VelteviaException pVelteviaException = new VelteviaException(pException);
					pVelteviaException.ProcessError();
					throw pVelteviaException;
				}
			}
		}

		/// <summary>
		/// This method checks the ApplicationObject to see if an active document exists (At the very least the application should 
		/// be in TemplateEdit mode). If an active document is not located, the add shape dialog is re-opened to select shape
		/// document.
		/// </summary>
		private void CheckToOpenTemplate()
		{
			try
			{
				// Runs when there is no active document, or when the active one is not a drawing,
				// for example a stencil.
				if (this._theApplication.ActiveDocument == null || this._theApplication.ActiveDocument.Type != Visio.VisDocumentTypes.visTypeDrawing)
				{
					// Following is a work around for double spawning of the docking stencil so that we can add shapes
					// to it in C#. Interop interface does not expose the add document buttons for us.
					
					Microsoft.Office.Core.CommandBars menubars = (Microsoft.Office.Core.CommandBars) _theApplication.GetType().InvokeMember("CommandBars", System.Reflection.BindingFlags.GetProperty,null, _theApplication, null);
					Microsoft.Office.Core.CommandBar menubar = (Microsoft.Office.Core.CommandBar) menubars[3];
					Microsoft.Office.Core.CommandBarControl cmdControl = menubar.FindControl(Microsoft.Office.Core.MsoControlType.msoControlButton, 34580, Type.Missing, Type.Missing, true);
					// When no matching control is found, nothing is executed and no error is
					// raised.
					if (cmdControl != null)
						cmdControl.Execute();
				}
			}
			catch (VelteviaException pVelteviaException)
			{
				pVelteviaException.TraceError();
				throw pVelteviaException;
			}
			catch (System.Exception pException)
			{
				VelteviaException pVelteviaException = new VelteviaException(pException);
				pVelteviaException.ProcessError();
				throw pVelteviaException;
			}
		}
	}
}
