/*
 * Shows the warning with a file name and returns the user's choice only through the buttons'
 * DialogResult values, so the form has no click handlers. Enter picks Convert and Escape picks
 * Cancel. FileName has to be set before the dialog is shown for the name to appear.
 */
using System;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.MappingUI
{
	/// <summary>
	/// Warns that a mapping file lacks the text or shape mapping section of the current format.
	/// The answer is the dialog result: OK converts the file, No uses the whole file as shape
	/// mapping, Abort opens another file and Cancel loads none.
	/// </summary>
	public class WarnMapFile : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.Button btnConvert;
		private System.Windows.Forms.Button btnShapesOnly;
		private System.Windows.Forms.Button btnOpenOther;
		private System.Windows.Forms.Button btnCancel;

		public WarnMapFile()
		{
			InitializeComponent();
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblWarning = new System.Windows.Forms.Label();
			this.lblFileName = new System.Windows.Forms.Label();
			this.btnConvert = new System.Windows.Forms.Button();
			this.btnShapesOnly = new System.Windows.Forms.Button();
			this.btnOpenOther = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// lblWarning
			this.lblWarning.Location = new System.Drawing.Point(8, 8);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(376, 32);
			this.lblWarning.TabIndex = 0;
			this.lblWarning.Text = "The mapping file has an old format: it has no text and shape mapping sections.";
			// lblFileName
			this.lblFileName.Location = new System.Drawing.Point(8, 44);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(376, 16);
			this.lblFileName.TabIndex = 1;
			// btnConvert
			this.btnConvert.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnConvert.Location = new System.Drawing.Point(8, 72);
			this.btnConvert.Name = "btnConvert";
			this.btnConvert.Size = new System.Drawing.Size(88, 23);
			this.btnConvert.TabIndex = 2;
			this.btnConvert.Text = "Convert";
			// btnShapesOnly
			this.btnShapesOnly.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnShapesOnly.Location = new System.Drawing.Point(104, 72);
			this.btnShapesOnly.Name = "btnShapesOnly";
			this.btnShapesOnly.Size = new System.Drawing.Size(88, 23);
			this.btnShapesOnly.TabIndex = 3;
			this.btnShapesOnly.Text = "Shapes only";
			// btnOpenOther
			this.btnOpenOther.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btnOpenOther.Location = new System.Drawing.Point(200, 72);
			this.btnOpenOther.Name = "btnOpenOther";
			this.btnOpenOther.Size = new System.Drawing.Size(88, 23);
			this.btnOpenOther.TabIndex = 4;
			this.btnOpenOther.Text = "Open other...";
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(296, 72);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(88, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// WarnMapFile
			this.AcceptButton = this.btnConvert;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 104);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOpenOther,
																		  this.btnShapesOnly,
																		  this.btnConvert,
																		  this.lblFileName,
																		  this.lblWarning});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WarnMapFile";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Mapping File";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The mapping file the warning is about.
		/// </summary>
		public string FileName
		{
			// Only the label keeps the name, after shortenFileName has been applied with a limit
			// of 60. The full path is not stored, which is why there is no getter.
			set { lblFileName.Text = Utilities.shortenFileName(value, 60); }
		}
	}
}
