/*
 * Shows a data-field editor for one process and shape, and closes with OK only when the editor's
 * DoOk returns true. An error thrown by DoOk is traced or wrapped and processed here, so it never
 * closes the form.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;

using TelveBex.Engine.Attributes;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.AttributesUI
{
	/// <summary>
	/// Dialog that defines the data fields of a process in a DataFieldsEditorn. OK saves them
	/// and closes; it stays open when the editor does not save.
	/// </summary>
	public class frmDataFieldsDefinition : System.Windows.Forms.Form
	{
		private DataFieldsEditorn dataFieldsEditorn1;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmDataFieldsDefinition(string processID, Shape shape)
		{
			InitializeComponent();
			GUILanguage.Instance.LoadLanguageStrings(this);
			// The editor was built for FieldType.DataField in InitializeComponent, so it exists
			// before it is filled from the shape and process ID.
			dataFieldsEditorn1.InitializeControls(shape, processID);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.dataFieldsEditorn1 = new DataFieldsEditorn(FieldType.DataField);
			this.panelButtons = new System.Windows.Forms.Panel();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// dataFieldsEditorn1
			this.dataFieldsEditorn1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataFieldsEditorn1.Name = "dataFieldsEditorn1";
			this.dataFieldsEditorn1.TabIndex = 0;
			// panelButtons
			this.panelButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.btnOK,
																					   this.btnCancel});
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size(700, 36);
			this.panelButtons.TabIndex = 1;
			// btnOK
			this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnOK.Location = new System.Drawing.Point(536, 7);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// btnCancel
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(620, 7);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			// frmDataFieldsDefinition
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(700, 286);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.dataFieldsEditorn1,
																		  this.panelButtons});
			this.MinimizeBox = false;
			this.Name = "frmDataFieldsDefinition";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Data Fields Definition";
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (dataFieldsEditorn1.DoOk())
				{
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
			}
			catch (VelteviaException be)
			{
				be.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}
	}
}
