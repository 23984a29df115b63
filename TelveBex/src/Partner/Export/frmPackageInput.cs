/*
 * Collects a drawing name, shown read-only and skipped by Tab, plus an editable name and a
 * multiline description. Each property reads or writes its text box directly. OK and Cancel set
 * the DialogResult and answer Enter and Escape. The labels are protected so a derived form can
 * relabel them.
 */
using System;
using System.Windows.Forms;

using TelveBex.Utility.Language;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Asks for the name and description of the package before an export. The exporter fills the
	/// defaults and reads the values back after OK.
	/// </summary>
	public class frmPackageInput : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.Label lblVisioDocName;
		private System.Windows.Forms.TextBox txtVisioDocName;
		protected System.Windows.Forms.Label lblPackageName;
		private System.Windows.Forms.TextBox txtPackageName;
		protected System.Windows.Forms.Label lblPackageDescription;
		private System.Windows.Forms.TextBox txtPackageDescription;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public frmPackageInput()
		{
			InitializeComponent();
			// This runs before a derived constructor's body, so labels that a subclass sets
			// afterwards override what is loaded here.
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Properties
		/// <summary>
		/// The caption of the dialog.
		/// </summary>
		public string Title
		{
			get { return this.Text; }
			set { this.Text = value; }
		}

		/// <summary>
		/// The drawing the package is exported from; shown only.
		/// </summary>
		public string VisioDocName
		{
			// The box is read-only, so the text shown comes from this setter.
			get { return txtVisioDocName.Text; }
			set { txtVisioDocName.Text = value; }
		}

		public string PackageName
		{
			get { return txtPackageName.Text; }
			set { txtPackageName.Text = value; }
		}

		public string PackageDescription
		{
			get { return txtPackageDescription.Text; }
			set { txtPackageDescription.Text = value; }
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblVisioDocName = new System.Windows.Forms.Label();
			this.txtVisioDocName = new System.Windows.Forms.TextBox();
			this.lblPackageName = new System.Windows.Forms.Label();
			this.txtPackageName = new System.Windows.Forms.TextBox();
			this.lblPackageDescription = new System.Windows.Forms.Label();
			this.txtPackageDescription = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// lblVisioDocName
			this.lblVisioDocName.Location = new System.Drawing.Point(8, 8);
			this.lblVisioDocName.Name = "lblVisioDocName";
			this.lblVisioDocName.Size = new System.Drawing.Size(312, 16);
			this.lblVisioDocName.TabIndex = 0;
			this.lblVisioDocName.Text = "Visio document:";
			// txtVisioDocName
			this.txtVisioDocName.Location = new System.Drawing.Point(8, 24);
			this.txtVisioDocName.Name = "txtVisioDocName";
			this.txtVisioDocName.ReadOnly = true;
			this.txtVisioDocName.Size = new System.Drawing.Size(312, 20);
			this.txtVisioDocName.TabIndex = 1;
			this.txtVisioDocName.TabStop = false;
			// lblPackageName
			this.lblPackageName.Location = new System.Drawing.Point(8, 52);
			this.lblPackageName.Name = "lblPackageName";
			this.lblPackageName.Size = new System.Drawing.Size(312, 16);
			this.lblPackageName.TabIndex = 2;
			this.lblPackageName.Text = "Package name:";
			// txtPackageName
			this.txtPackageName.Location = new System.Drawing.Point(8, 68);
			this.txtPackageName.Name = "txtPackageName";
			this.txtPackageName.Size = new System.Drawing.Size(312, 20);
			this.txtPackageName.TabIndex = 3;
			// lblPackageDescription
			this.lblPackageDescription.Location = new System.Drawing.Point(8, 96);
			this.lblPackageDescription.Name = "lblPackageDescription";
			this.lblPackageDescription.Size = new System.Drawing.Size(312, 16);
			this.lblPackageDescription.TabIndex = 4;
			this.lblPackageDescription.Text = "Package description:";
			// txtPackageDescription
			this.txtPackageDescription.Location = new System.Drawing.Point(8, 112);
			this.txtPackageDescription.Multiline = true;
			this.txtPackageDescription.Name = "txtPackageDescription";
			this.txtPackageDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtPackageDescription.Size = new System.Drawing.Size(312, 64);
			this.txtPackageDescription.TabIndex = 5;
			// btnOk
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(164, 184);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 6;
			this.btnOk.Text = "Ok";
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(245, 184);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			// frmPackageInput
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 216);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOk,
																		  this.txtPackageDescription,
																		  this.lblPackageDescription,
																		  this.txtPackageName,
																		  this.lblPackageName,
																		  this.txtVisioDocName,
																		  this.lblVisioDocName});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPackageInput";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Package";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
