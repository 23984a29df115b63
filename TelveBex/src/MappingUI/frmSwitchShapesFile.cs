/*
 * Manages the vendor's shape-mapping XML files in the data directory, named
 * "Shapes-<vendor>-<n>.xml". On load the list is filled from disk, and the file currently recorded
 * in VendorContext is preselected. Add New writes an empty skeleton file under the next free
 * number. Delete removes the selected file from disk and from the list. OK stores the selected
 * name back in VendorContext and closes the dialog.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Context;

namespace TelveBex.MappingUI
{
	public class frmSwitchShapesFile : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Button btnAddNew;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		/// <summary>
		/// Supplies CurrentVendor, which is used both for the file search pattern and for new file
		/// names.
		/// </summary>
		private ExportContext velteviaContext = new ExportContext();
		/// <summary>
		/// Holds ShapeFile, which is read to preselect an item and written when OK is pressed.
		/// </summary>
		private VendorContext vendorContext = new VendorContext();
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmSwitchShapesFile()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.label1 = new System.Windows.Forms.Label();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.btnAddNew = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Current Shapes Files";
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1});
			this.listView1.Location = new System.Drawing.Point(9, 24);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(343, 200);
			this.listView1.TabIndex = 1;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Shape File Name";
			this.columnHeader1.Width = 332;
			// 
			// btnAddNew
			// 
			this.btnAddNew.Location = new System.Drawing.Point(8, 240);
			this.btnAddNew.Name = "btnAddNew";
			this.btnAddNew.TabIndex = 2;
			this.btnAddNew.Text = "Add New..";
			this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(96, 240);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.TabIndex = 3;
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(184, 240);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(272, 240);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// frmSwitchShapesFile
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(362, 273);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.btnDelete,
																		  this.btnAddNew,
																		  this.listView1,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSwitchShapesFile";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Switch Shapes File";
			this.Load += new System.EventHandler(this.frmSwitchShapesFile_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void frmSwitchShapesFile_Load(object sender, System.EventArgs e)
		{
			try
			{
				PopulateFileNames();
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

		/// <summary>
		/// Returns bare file names, not paths. The result is an empty array, not null, when no file
		/// matches.
		/// </summary>
		public string[] GetShapeFiles()
		{
			try
			{
				string[] returnstring = null;

				DirectoryInfo pDirInfo = new DirectoryInfo(ExportContext.GetDataDirectory);
				// For vendor "V" the pattern is "Shapes-V-*.xml".
				FileInfo[] pFileInfo = pDirInfo.GetFiles("Shapes-" + this.velteviaContext.CurrentVendor + "-*.xml");

				returnstring = new string[pFileInfo.Length];

				for (int i=0; i<pFileInfo.Length;i++)
				{
					returnstring[i] = pFileInfo[i].Name;
				}

				return returnstring;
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

		private void PopulateFileNames()
		{
			try
			{
				listView1.Items.Clear();

				string[] availableFiles = GetShapeFiles();
				if (availableFiles == null)
				{
					return;
				}

				foreach(string availableFile in availableFiles)
				{
					ListViewItem newItem = new ListViewItem(availableFile);
					listView1.Items.Add(newItem);
					// Exact, case-sensitive string match against the stored name. If nothing
					// matches, no item starts selected.
					if (availableFile == vendorContext.ShapeFile)
					{
						newItem.Selected = true;
					}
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

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Deletion needs at least two listed files, so the last remaining file can never
				// be deleted. Only the first selected item is removed.
				if (listView1.Items.Count > 1 && listView1.SelectedItems.Count > 0)
				{
					// The path is formed by plain concatenation, so GetDataDirectory must end with
					// a separator.
					System.IO.File.Delete(ExportContext.GetDataDirectory + listView1.SelectedItems[0].Text);
					listView1.Items.Remove(listView1.SelectedItems[0]);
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

		private void btnAddNew_Click(object sender, System.EventArgs e)
		{
			try
			{
				string newFileCreated = InitializeNewShapeFile();
				ListViewItem newItem = new ListViewItem(newFileCreated);
				listView1.Items.Add(newItem);
				newItem.Selected = true;
				newItem.EnsureVisible();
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

		private string InitializeNewShapeFile()
		{
			// The name comes from the current list items, not from a fresh directory scan.
			string newFileName = GetNewName();
			StreamWriter pStreamWriter = null;

			try
			{
				// File.CreateText overwrites a file that already exists under this name.
				pStreamWriter = System.IO.File.CreateText(ExportContext.GetDataDirectory + newFileName);
				pStreamWriter.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + 
					"<!-- " + GUILanguage.Instance.GetMessageString("msgCopyRight") + " --><TargetShapeNames>" +
					"<Language id=\"" + "1033" + "\">" +
					"<Shapes/></Language></TargetShapeNames>");
				pStreamWriter.Flush();
			}
			catch(System.Exception pException)
			{
				VelteviaException pVelteviaException = new VelteviaException(pException);
				pVelteviaException.TraceError();
			}
			finally
			{
				if (pStreamWriter != null)
				{
					pStreamWriter.Close();
				}
			}

			return newFileName;
		}

		/// <summary>
		/// Takes the text after the last '-' in each listed name (minus its extension) and parses
		/// it as an integer. Text that cannot be parsed counts as 0. The result is one more than
		/// the largest number found. Example: items "Shapes-V-1.xml" and "Shapes-V-3.xml" give
		/// "Shapes-V-4.xml". An empty list gives "Shapes-V-1.xml".
		/// </summary>
		private string GetNewName()
		{
			int maxNumber = 0;

			foreach(ListViewItem pListViewItem in this.listView1.Items)
			{
				int currentNumber = 0;
				try
				{
					string extractNumber = System.IO.Path.GetFileNameWithoutExtension(pListViewItem.Text);
					// When the name has no '-', LastIndexOf returns -1, so +1 makes the whole name
					// the number text, which then usually fails to parse.
					extractNumber = extractNumber.Substring(extractNumber.LastIndexOf("-")+1);
					currentNumber = int.Parse(extractNumber);
				}
				catch{currentNumber = 0;}

				if (currentNumber > maxNumber)
				{
					maxNumber = currentNumber;
				}
			}

			return "Shapes-" + velteviaContext.CurrentVendor + "-" + (maxNumber+1).ToString() + ".xml";
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// With nothing selected, OK does nothing and the dialog stays open, because this
				// button has no DialogResult of its own.
				if (listView1.SelectedItems.Count > 0)
				{
					vendorContext.ShapeFile = listView1.SelectedItems[0].Text;	
					this.DialogResult = DialogResult.OK;
					this.Close();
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
	}
}
