/*
 * A modal dialog for editing a description text. The text box is public, so its text can be set
 * and read directly. OK and Cancel close the dialog with the matching DialogResult, and Enter and
 * Escape trigger them.
 */
using System;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.MappingUI
{
	/// <summary>
	/// Dialog that edits the free-text description of a mapping or document definition file.
	/// </summary>
	public class frmDescription : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TextBox textboxDescription;
		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmDescription()
		{
			InitializeComponent();
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblFile = new System.Windows.Forms.Label();
			this.lblFileName = new System.Windows.Forms.Label();
			this.textboxDescription = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// lblFile
			this.lblFile.Location = new System.Drawing.Point(8, 8);
			this.lblFile.Name = "lblFile";
			this.lblFile.Size = new System.Drawing.Size(40, 16);
			this.lblFile.TabIndex = 0;
			this.lblFile.Text = "File:";
			// lblFileName
			this.lblFileName.Location = new System.Drawing.Point(48, 8);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(336, 16);
			this.lblFileName.TabIndex = 1;
			// textboxDescription
			this.textboxDescription.AcceptsReturn = true;
			this.textboxDescription.Location = new System.Drawing.Point(8, 32);
			this.textboxDescription.Multiline = true;
			this.textboxDescription.Name = "textboxDescription";
			this.textboxDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textboxDescription.Size = new System.Drawing.Size(376, 160);
			this.textboxDescription.TabIndex = 2;
			// btnOK
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(224, 200);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(309, 200);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// frmDescription
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 232);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.textboxDescription,
																		  this.lblFileName,
																		  this.lblFile});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDescription";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Description";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the name of the file the description belongs to; an unsaved file has no name.
		/// </summary>
		public void setFileName(string fileName)
		{
			// A null or empty name clears the label. Any other name is passed to shortenFileName
			// with a limit of 48.
			lblFileName.Text = (fileName == null || fileName.Length == 0) ? string.Empty : Utilities.shortenFileName(fileName, 48);
		}
	}
}
