/*
 * Exports pages of the active Visio document as image files into a chosen folder. On load it lists
 * the document's page names, highlights the active page, selects the first image type and sets the
 * output folder to the application's startup path. That folder is kept in full in the label's Tag,
 * while the label text shows a shortened form. Browse replaces the folder, and Save exports the
 * checked pages, or every page when All Pages is ticked, then closes the dialog with OK.
 */
namespace TelveBex.VisioUI
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Microsoft.Office.Interop.Visio;
	using System.Web;
	using TelveBex.Engine.Context;
	using TelveBex.Utility;
	
	public class frmExportToImage : System.Windows.Forms.Form
	{
		#region Windows Form Designer generated code
		private System.Windows.Forms.GroupBox grpbxExportToImage;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.CheckBox chkAllPages;
		private System.Windows.Forms.CheckedListBox chklstPages;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Variable to represent the Visio application object.
		/// </summary>
		private Microsoft.Office.Interop.Visio.Application ThevsoApplication;

		/// <summary>
		/// Combo box to hold the list of Image File types.
		/// </summary>
		private System.Windows.Forms.ComboBox cbobxImageType;

		/// <summary>
		/// Variable to hold the instance of Help button.
		/// </summary>
		private System.Windows.Forms.Button btnHelp;

		/// <summary>
		/// Variable to hold the instance of label control to
		/// be used to display the output path.
		/// </summary>
		private System.Windows.Forms.Label lblOutputPath;
		
		private System.ComponentModel.Container components = null;

		//Constructor
		public frmExportToImage(Microsoft.Office.Interop.Visio.Application vsoApplication)
		{
			InitializeComponent();
			// Load and Save both read the active document and page through this application
			// object.
			ThevsoApplication = vsoApplication;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grpbxExportToImage = new System.Windows.Forms.GroupBox();
			this.lblOutputPath = new System.Windows.Forms.Label();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.chklstPages = new System.Windows.Forms.CheckedListBox();
			this.chkAllPages = new System.Windows.Forms.CheckBox();
			this.cbobxImageType = new System.Windows.Forms.ComboBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.grpbxExportToImage.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpbxExportToImage
			// 
			this.grpbxExportToImage.Controls.Add(this.lblOutputPath);
			this.grpbxExportToImage.Controls.Add(this.btnBrowse);
			this.grpbxExportToImage.Controls.Add(this.chklstPages);
			this.grpbxExportToImage.Controls.Add(this.chkAllPages);
			this.grpbxExportToImage.Controls.Add(this.cbobxImageType);
			this.grpbxExportToImage.Location = new System.Drawing.Point(8, 3);
			this.grpbxExportToImage.Name = "grpbxExportToImage";
			this.grpbxExportToImage.Size = new System.Drawing.Size(243, 229);
			this.grpbxExportToImage.TabIndex = 0;
			this.grpbxExportToImage.TabStop = false;
			// 
			// lblOutputPath
			// 
			this.lblOutputPath.Location = new System.Drawing.Point(8, 176);
			this.lblOutputPath.Name = "lblOutputPath";
			this.lblOutputPath.Size = new System.Drawing.Size(224, 16);
			this.lblOutputPath.TabIndex = 4;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(160, 200);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 21);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "&Browse";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// chklstPages
			// 
			this.chklstPages.Location = new System.Drawing.Point(8, 32);
			this.chklstPages.Name = "chklstPages";
			this.chklstPages.Size = new System.Drawing.Size(226, 139);
			this.chklstPages.TabIndex = 1;
			// 
			// chkAllPages
			// 
			this.chkAllPages.Location = new System.Drawing.Point(8, 8);
			this.chkAllPages.Name = "chkAllPages";
			this.chkAllPages.Size = new System.Drawing.Size(72, 24);
			this.chkAllPages.TabIndex = 0;
			this.chkAllPages.Text = "All Pages";
			this.chkAllPages.CheckedChanged += new System.EventHandler(this.chkAllPages_CheckedChanged);
			// 
			// cbobxImageType
			// 
			this.cbobxImageType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbobxImageType.Items.AddRange(new object[] {
															"JPG",
															"GIF",
															"BMP",
															"PNG"});
			this.cbobxImageType.Location = new System.Drawing.Point(8, 200);
			this.cbobxImageType.Name = "cbobxImageType";
			this.cbobxImageType.Size = new System.Drawing.Size(68, 21);
			this.cbobxImageType.TabIndex = 3;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(8, 240);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 21);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "Save";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(88, 240);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 21);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// btnHelp
			// 
			this.btnHelp.Location = new System.Drawing.Point(168, 240);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(75, 21);
			this.btnHelp.TabIndex = 3;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// frmExportToImage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(258, 269);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.grpbxExportToImage);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmExportToImage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Export As Image";
			this.Load += new System.EventHandler(this.frmExportToImage_Load);
			this.grpbxExportToImage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		//Private Functions
		private void chkAllPages_CheckedChanged(object sender, System.EventArgs e)
		{
			// This flips the list's enabled state instead of copying Checked. It stays the
			// opposite of the box only because the list starts enabled and the box starts
			// unchecked.
			chklstPages.Enabled = !chklstPages.Enabled;
		}

		private void frmExportToImage_Load(object sender, System.EventArgs e)
		{
			// Visio page collections start at 1, so page i goes to list index i-1.
			for(int inti=1; inti <= ThevsoApplication.ActiveDocument.Pages.Count; inti++)
			{
				chklstPages.Items.Add(ThevsoApplication.ActiveDocument.Pages[inti].Name);

				// Pages are matched by name, so if the third page is active, SelectedIndex becomes
				// 2. This highlights the item but does not check it, so it is not yet exported.
				if (ThevsoApplication.ActivePage.Name == ThevsoApplication.ActiveDocument.Pages[inti].Name)
				{
					chklstPages.SelectedIndex = inti-1;
				}
			}
			// Index 0 is JPG, the first entry in the combo box.
			cbobxImageType.SelectedIndex = 0;
			#region Set Output Path
			// Tag holds the full path and Text shows it shortened to 48, so Browse and Save must
			// read Tag rather than Text.
			lblOutputPath.Tag = System.Windows.Forms.Application.StartupPath;
			lblOutputPath.Text = Utilities.shortenFileName(System.Windows.Forms.Application.StartupPath, 48);
			#endregion Set Output Path
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			#region Set Path
			FolderBrowserDialog dlgFolderBrowser= new FolderBrowserDialog();
			dlgFolderBrowser.Description = "Choose the output folder:";
			// The folder dialog opens at the folder chosen so far.
			dlgFolderBrowser.SelectedPath = lblOutputPath.Tag.ToString() ;
			DialogResult dlgResult=dlgFolderBrowser.ShowDialog();
			// Cancelling leaves both the Tag and the shortened text unchanged.
			if(dlgResult== DialogResult.OK)
			{
				lblOutputPath.Text = Utilities.shortenFileName(dlgFolderBrowser.SelectedPath, 48);
				lblOutputPath.Tag = dlgFolderBrowser.SelectedPath;
			}
			#endregion Set Path
		}
		/// <summary>
		/// Function to save the visio Pages as Image files.
		/// </summary>
		/// <param name="vsoApplication">
		/// Variable representing the Visio Application.
		/// </param>
		/// <param name="strFileName">
		/// String variable holding the directory information to which images need to be saved.
		/// </param>
		/// <param name="bSaveAllPages">
		/// Bool variable to determine whether all of the Pages need to be saved.
		/// </param>
		private void SavePagesAsImage(Microsoft.Office.Interop.Visio.Application vsoApplication, string strFileName, bool bSaveAllPages)
		{
			// This flag is always true, so the else-if branch acts as a plain else.
			bool SaveAllPages1 = true;
			if (bSaveAllPages == false)
			{
				for (int intk = 0; intk < chklstPages.CheckedItems.Count; intk++)
				{
					Page oPage =  vsoApplication.ActiveDocument.Pages.get_ItemU(chklstPages.CheckedItems[intk].ToString());
					// The image type chosen by its extension. For example, folder C:\Out, page
					// Page-1 and PNG give C:\Out\Page-1.png.
					oPage.Export (strFileName + "\\" + chklstPages.CheckedItems[intk].ToString() + "." + cbobxImageType.SelectedItem.ToString().ToLower());
				}
			}
			else if (bSaveAllPages == SaveAllPages1)
			{
				// Page indexes start at 1, and every page is exported whatever is checked.
				for (int intj = 1; intj <= vsoApplication.ActiveDocument.Pages.Count ; intj++)
				{
					string strPageName = vsoApplication.ActiveDocument.Pages[intj].Name;
					Page oPage = vsoApplication.ActiveDocument.Pages.get_ItemU(strPageName);
					oPage.Export(strFileName + "\\" + strPageName + "." + cbobxImageType.SelectedItem.ToString().ToLower());
				}
			}
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// When All Pages is ticked, the checked list is ignored, so an empty list still passes
			// this check.
			if (chklstPages.CheckedItems.Count == 0 && !chkAllPages.Checked)
			{
				MessageBox.Show("Please select the pages to be saved.", "Select pages", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			// An exception from Export leaves this handler before the dialog result is set, so the
			// dialog stays open. The caller disposes of the closed dialog.
			SavePagesAsImage(ThevsoApplication, lblOutputPath.Tag.ToString() , chkAllPages.Checked);
			// Setting DialogResult on a modal form closes it.
			DialogResult = DialogResult.OK;
		}
		/// <summary>
		/// This function displays the help file
		/// </summary>
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// VelteviaException errors are traced. Any other exception is wrapped and
				// processed, so the click handler does not rethrow it.
				string strHelpFile = ExportContext.GetHelpFile;
				
				Help.ShowHelp(this, strHelpFile,"Overview.html");
			}
			catch(VelteviaException oVelteviaException)
			{
				oVelteviaException.TraceError();
			}
			catch(Exception ex)
			{
				VelteviaException oVelteviaException = new VelteviaException(ex);
				oVelteviaException.ProcessError();
			}
		}
	}
}
