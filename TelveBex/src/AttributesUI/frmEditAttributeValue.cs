/*
 * Edits a multiline text value whose length must be at least MinLength and is capped by MaxLength.
 * AttrValue reads and writes the text box directly. Cancel closes through its DialogResult, and OK
 * closes only after the length check passes.
 */
using System;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.AttributesUI
{
	/// <summary>
	/// Dialog that edits a long text attribute value within a length range.
	/// </summary>
	public class frmEditAttributeValue : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tbValue;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Zero by default, so any text passes, empty included, until a caller sets a minimum.
		/// </summary>
		private int _MinLength = 0;

		public frmEditAttributeValue()
		{
			InitializeComponent();
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.tbValue = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// tbValue
			this.tbValue.AcceptsReturn = true;
			this.tbValue.Location = new System.Drawing.Point(8, 8);
			this.tbValue.Multiline = true;
			this.tbValue.Name = "tbValue";
			this.tbValue.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbValue.Size = new System.Drawing.Size(376, 160);
			this.tbValue.TabIndex = 0;
			// btnOK
			this.btnOK.Location = new System.Drawing.Point(224, 176);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(309, 176);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// frmEditAttributeValue
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 208);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.tbValue});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmEditAttributeValue";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Value";
			this.ResumeLayout(false);
		}
		#endregion

		public string AttrValue
		{
			get { return tbValue.Text; }
			set { tbValue.Text = value; }
		}

		public int MinLength
		{
			set { _MinLength = value; }
		}

		/// <summary>
		/// The text box takes no more than this many characters.
		/// </summary>
		public int MaxLength
		{
			set { tbValue.MaxLength = value; }
		}

		/// <summary>
		/// A value shorter than MinLength keeps the dialog open.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (tbValue.Text.Length < _MinLength)
			{
				// The minimum is the format argument of the warning text. The form stays open so
				// the user can go on typing.
				MessageBox.Show(string.Format(GUILanguage.Instance.GetMessageString("msgLenBellowMin"), _MinLength),
					GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
