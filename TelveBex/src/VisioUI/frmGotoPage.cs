/*
 * Fills the list with the active document's page names when the dialog loads and, on OK, shows the
 * chosen page in the active window. The page collection is read from index 1 while the list counts
 * from 0, so list index n always stands for page n + 1. Both handlers trace a VelteviaException
 * and wrap and process any other exception.
 */
using System;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.VisioUI
{
	/// <summary>
	/// Lists the pages of the active drawing and shows the chosen one in the active window.
	/// </summary>
	public class frmGotoPage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPages;
		private System.Windows.Forms.ListBox lstPages;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private Microsoft.Office.Interop.Visio.Application ThevsoApplication;

		public frmGotoPage(Microsoft.Office.Interop.Visio.Application vsoApplication)
		{
			InitializeComponent();
			this.ThevsoApplication = vsoApplication;
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblPages = new System.Windows.Forms.Label();
			this.lstPages = new System.Windows.Forms.ListBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// lblPages
			this.lblPages.Location = new System.Drawing.Point(8, 8);
			this.lblPages.Name = "lblPages";
			this.lblPages.Size = new System.Drawing.Size(232, 16);
			this.lblPages.TabIndex = 0;
			this.lblPages.Text = "Pages:";
			// lstPages
			this.lstPages.Location = new System.Drawing.Point(8, 24);
			this.lstPages.Name = "lstPages";
			this.lstPages.Size = new System.Drawing.Size(232, 160);
			this.lstPages.TabIndex = 1;
			// btnOk
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(84, 192);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "Ok";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(165, 192);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// frmGotoPage
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(248, 224);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOk,
																		  this.lstPages,
																		  this.lblPages});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmGotoPage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Go to page";
			this.Load += new System.EventHandler(this.frmGotoPage_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The list holds the pages in document order, with the active page selected.
		/// </summary>
		private void frmGotoPage_Load(object sender, System.EventArgs e)
		{
			try
			{
				Microsoft.Office.Interop.Visio.Pages pages = ThevsoApplication.ActiveDocument.Pages;
				string activePage = ThevsoApplication.ActivePage.Name;
				// The short counter matches the page collection's index type; an empty document
				// leaves the list empty and nothing selected.
				for (short i = 1; i <= pages.Count; i++)
				{
					lstPages.Items.Add(pages[i].Name);
					if (pages[i].Name == activePage)
						lstPages.SelectedIndex = i - 1;
				}
			}
			catch (VelteviaException VelteviaException)
			{
				VelteviaException.TraceError();
			}
			catch (Exception GeneralException)
			{
				VelteviaException VelteviaException = new VelteviaException(GeneralException);
				VelteviaException.ProcessError();
			}
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			try
			{
				// SelectedIndex is -1 when nothing is chosen, and then the page stays as it is;
				// index 0 maps back to page 1.
				if (lstPages.SelectedIndex >= 0)
					ThevsoApplication.ActiveWindow.Page = ThevsoApplication.ActiveDocument.Pages[(short)(lstPages.SelectedIndex + 1)];
			}
			catch (VelteviaException VelteviaException)
			{
				VelteviaException.TraceError();
			}
			catch (Exception GeneralException)
			{
				VelteviaException VelteviaException = new VelteviaException(GeneralException);
				VelteviaException.ProcessError();
			}
		}
	}
}
