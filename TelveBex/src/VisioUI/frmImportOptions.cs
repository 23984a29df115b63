/*
 * Import options dialog over a VendorContext: loading copies each configuration key's display,
 * enabled and boolean flags onto its check box, and OK writes each box's tick back to the same
 * key. Load and OK must pair boxes and keys identically; an option added to one handler only is
 * either shown and never saved or saved from a box that was never set. Both handlers trace a
 * VelteviaException and wrap and process any other exception.
 */
using System;
using System.Windows.Forms;

using TelveBex.Engine.Context;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.VisioUI
{
	/// <summary>
	/// Import options dialog. Each option is one of the vendor's import configuration keys and is
	/// shown, enabled and checked as that key says; OK stores the choices, Cancel keeps the keys.
	/// </summary>
	public class frmImportOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox grpImport;
		private System.Windows.Forms.CheckBox chkConvertUnknown;
		private System.Windows.Forms.CheckBox chkUseMapDefaults;
		private System.Windows.Forms.CheckBox chkUseGraphicsInfo;
		private System.Windows.Forms.CheckBox chkPagePerProcess;
		private System.Windows.Forms.CheckBox chkDelPartialImp;
		private System.Windows.Forms.CheckBox chkFixMaps;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private VendorContext VendorContext = new VendorContext();

		public frmImportOptions()
		{
			InitializeComponent();
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.grpImport = new System.Windows.Forms.GroupBox();
			this.chkConvertUnknown = new System.Windows.Forms.CheckBox();
			this.chkUseMapDefaults = new System.Windows.Forms.CheckBox();
			this.chkUseGraphicsInfo = new System.Windows.Forms.CheckBox();
			this.chkPagePerProcess = new System.Windows.Forms.CheckBox();
			this.chkDelPartialImp = new System.Windows.Forms.CheckBox();
			this.chkFixMaps = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.grpImport.SuspendLayout();
			this.SuspendLayout();
			// grpImport
			this.grpImport.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.chkConvertUnknown,
																					this.chkUseMapDefaults,
																					this.chkUseGraphicsInfo,
																					this.chkPagePerProcess,
																					this.chkDelPartialImp,
																					this.chkFixMaps});
			this.grpImport.Location = new System.Drawing.Point(8, 8);
			this.grpImport.Name = "grpImport";
			this.grpImport.Size = new System.Drawing.Size(336, 168);
			this.grpImport.TabIndex = 0;
			this.grpImport.TabStop = false;
			this.grpImport.Text = "Import";
			// chkConvertUnknown
			this.chkConvertUnknown.Location = new System.Drawing.Point(12, 20);
			this.chkConvertUnknown.Name = "chkConvertUnknown";
			this.chkConvertUnknown.Size = new System.Drawing.Size(312, 20);
			this.chkConvertUnknown.TabIndex = 0;
			this.chkConvertUnknown.Text = "Convert unknown shapes to tasks";
			// chkUseMapDefaults
			this.chkUseMapDefaults.Location = new System.Drawing.Point(12, 44);
			this.chkUseMapDefaults.Name = "chkUseMapDefaults";
			this.chkUseMapDefaults.Size = new System.Drawing.Size(312, 20);
			this.chkUseMapDefaults.TabIndex = 1;
			this.chkUseMapDefaults.Text = "Use mapping defaults";
			// chkUseGraphicsInfo
			this.chkUseGraphicsInfo.Location = new System.Drawing.Point(12, 68);
			this.chkUseGraphicsInfo.Name = "chkUseGraphicsInfo";
			this.chkUseGraphicsInfo.Size = new System.Drawing.Size(312, 20);
			this.chkUseGraphicsInfo.TabIndex = 2;
			this.chkUseGraphicsInfo.Text = "Use the graphics information of the nodes";
			// chkPagePerProcess
			this.chkPagePerProcess.Location = new System.Drawing.Point(12, 92);
			this.chkPagePerProcess.Name = "chkPagePerProcess";
			this.chkPagePerProcess.Size = new System.Drawing.Size(312, 20);
			this.chkPagePerProcess.TabIndex = 3;
			this.chkPagePerProcess.Text = "Create a page for each process";
			// chkDelPartialImp
			this.chkDelPartialImp.Location = new System.Drawing.Point(12, 116);
			this.chkDelPartialImp.Name = "chkDelPartialImp";
			this.chkDelPartialImp.Size = new System.Drawing.Size(312, 20);
			this.chkDelPartialImp.TabIndex = 4;
			this.chkDelPartialImp.Text = "Delete partial import on errors";
			// chkFixMaps
			this.chkFixMaps.Location = new System.Drawing.Point(12, 140);
			this.chkFixMaps.Name = "chkFixMaps";
			this.chkFixMaps.Size = new System.Drawing.Size(312, 20);
			this.chkFixMaps.TabIndex = 5;
			this.chkFixMaps.Text = "Fix mapping errors";
			// btnOK
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(184, 184);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(264, 184);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// frmImportOptions
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 216);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.grpImport});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmImportOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Import Options";
			this.Load += new System.EventHandler(this.frmImportOptions_Load);
			this.grpImport.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// A hidden box still takes Enabled and Checked from its key, so OK writes that key's own
		/// value back unchanged.
		/// </summary>
		private static void ShowKey(CheckBox box, ConfigKey key)
		{
			box.Visible = key.Display;
			box.Enabled = key.Enabled;
			box.Checked = key.BooleanValue;
		}

		private void frmImportOptions_Load(object sender, System.EventArgs e)
		{
			try
			{
				// If a key throws here, the boxes after it keep their designer state, unchecked,
				// and a later OK writes false to those keys.
				ShowKey(chkConvertUnknown, VendorContext.CK_ImportConvertUnknown);
				ShowKey(chkUseMapDefaults, VendorContext.CK_ImportUseMappingDefaults);
				ShowKey(chkUseGraphicsInfo, VendorContext.CK_ImportUseNodeGraphicsInfo);
				ShowKey(chkPagePerProcess, VendorContext.CK_ImportCreatePageForEachProcess);
				ShowKey(chkDelPartialImp, VendorContext.CK_ImportDelPartialExp);
				ShowKey(chkFixMaps, VendorContext.CK_ImportFixMappingErrors);
			}
			catch (VelteviaException eVeltevia)
			{
				eVeltevia.TraceError();
			}
			catch (Exception eAll)
			{
				new VelteviaException(eAll).ProcessError();
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// An exception part way leaves earlier keys written and later ones as they were;
				// the button's DialogResult still closes a modally shown dialog with OK.
				VendorContext.CK_ImportConvertUnknown.BooleanValue = chkConvertUnknown.Checked;
				VendorContext.CK_ImportUseMappingDefaults.BooleanValue = chkUseMapDefaults.Checked;
				VendorContext.CK_ImportUseNodeGraphicsInfo.BooleanValue = chkUseGraphicsInfo.Checked;
				VendorContext.CK_ImportCreatePageForEachProcess.BooleanValue = chkPagePerProcess.Checked;
				VendorContext.CK_ImportDelPartialExp.BooleanValue = chkDelPartialImp.Checked;
				VendorContext.CK_ImportFixMappingErrors.BooleanValue = chkFixMaps.Checked;
			}
			catch (VelteviaException eVeltevia)
			{
				eVeltevia.TraceError();
			}
			catch (Exception eAll)
			{
				new VelteviaException(eAll).ProcessError();
			}
		}
	}
}
