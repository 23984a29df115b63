using System;
using System.Windows.Forms;

using TelveBex.Utility.Language;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Asks for the name and description of a process before it is exported. The exporter fills the
	/// defaults and reads the values back after OK.
	/// </summary>
	public class frmProcessInput : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblVisioPageName;
		private System.Windows.Forms.TextBox txtVisioPageName;
		private System.Windows.Forms.Label lblProcessName;
		private System.Windows.Forms.TextBox txtProcessName;
		private System.Windows.Forms.Label lblProcessDescription;
		private System.Windows.Forms.TextBox txtProcessDescription;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public frmProcessInput()
		{
			InitializeComponent();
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
		/// The page the process is read from; shown only.
		/// </summary>
		public string VisioPageName
		{
			get { return txtVisioPageName.Text; }
			set { txtVisioPageName.Text = value; }
		}

		public string ProcessName
		{
			get { return txtProcessName.Text; }
			set { txtProcessName.Text = value; }
		}

		public string ProcessDescription
		{
			get { return txtProcessDescription.Text; }
			set { txtProcessDescription.Text = value; }
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblVisioPageName = new System.Windows.Forms.Label();
			this.txtVisioPageName = new System.Windows.Forms.TextBox();
			this.lblProcessName = new System.Windows.Forms.Label();
			this.txtProcessName = new System.Windows.Forms.TextBox();
			this.lblProcessDescription = new System.Windows.Forms.Label();
			this.txtProcessDescription = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// lblVisioPageName
			this.lblVisioPageName.Location = new System.Drawing.Point(8, 8);
			this.lblVisioPageName.Name = "lblVisioPageName";
			this.lblVisioPageName.Size = new System.Drawing.Size(312, 16);
			this.lblVisioPageName.TabIndex = 0;
			this.lblVisioPageName.Text = "Visio page:";
			// txtVisioPageName
			this.txtVisioPageName.Location = new System.Drawing.Point(8, 24);
			this.txtVisioPageName.Name = "txtVisioPageName";
			this.txtVisioPageName.ReadOnly = true;
			this.txtVisioPageName.Size = new System.Drawing.Size(312, 20);
			this.txtVisioPageName.TabIndex = 1;
			this.txtVisioPageName.TabStop = false;
			// lblProcessName
			this.lblProcessName.Location = new System.Drawing.Point(8, 52);
			this.lblProcessName.Name = "lblProcessName";
			this.lblProcessName.Size = new System.Drawing.Size(312, 16);
			this.lblProcessName.TabIndex = 2;
			this.lblProcessName.Text = "Process name:";
			// txtProcessName
			this.txtProcessName.Location = new System.Drawing.Point(8, 68);
			this.txtProcessName.Name = "txtProcessName";
			this.txtProcessName.Size = new System.Drawing.Size(312, 20);
			this.txtProcessName.TabIndex = 3;
			// lblProcessDescription
			this.lblProcessDescription.Location = new System.Drawing.Point(8, 96);
			this.lblProcessDescription.Name = "lblProcessDescription";
			this.lblProcessDescription.Size = new System.Drawing.Size(312, 16);
			this.lblProcessDescription.TabIndex = 4;
			this.lblProcessDescription.Text = "Process description:";
			// txtProcessDescription
			this.txtProcessDescription.Location = new System.Drawing.Point(8, 112);
			this.txtProcessDescription.Multiline = true;
			this.txtProcessDescription.Name = "txtProcessDescription";
			this.txtProcessDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtProcessDescription.Size = new System.Drawing.Size(312, 64);
			this.txtProcessDescription.TabIndex = 5;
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
			// frmProcessInput
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 216);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOk,
																		  this.txtProcessDescription,
																		  this.lblProcessDescription,
																		  this.txtProcessName,
																		  this.lblProcessName,
																		  this.txtVisioPageName,
																		  this.lblVisioPageName});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmProcessInput";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Process";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
