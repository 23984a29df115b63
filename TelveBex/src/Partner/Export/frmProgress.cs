using System;
using System.Windows.Forms;

using TelveBex.Utility.Language;
using TelveBex.VisioUI;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Shows how far a document export has got. The form runs on its own thread, and the export
	/// thread sets the progress and asks IsCanceled between its steps.
	/// </summary>
	public class frmProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblSections;
		private System.Windows.Forms.ProgressBar prgExport;
		private System.Windows.Forms.Button btnCancel;

		private bool _IsCanceled = false;

		public frmProgress()
		{
			InitializeComponent();
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Properties
		/// <summary>
		/// True once the user has pressed Cancel.
		/// </summary>
		public bool IsCanceled
		{
			get { return _IsCanceled; }
		}

		/// <summary>
		/// Percentage done, 0 to 100. A value set from another thread is passed to the form's
		/// thread.
		/// </summary>
		public int ProgressValue
		{
			get { return prgExport.Value; }
			set
			{
				if (this.InvokeRequired)
				{
					this.Invoke(new SetIntegerHandler(SetProgressValue), new object[] { value });
				}
				else
				{
					SetProgressValue(value);
				}
			}
		}
		#endregion

		/// <summary>
		/// Shows "completed / total" sections under the bar.
		/// </summary>
		public void SetSectionsProgress(int sectionsCompleted, int totalSections)
		{
			string text = sectionsCompleted.ToString() + " / " + totalSections.ToString();
			if (this.InvokeRequired)
			{
				this.Invoke(new SetStringHandler(SetSectionsText), new object[] { text });
			}
			else
			{
				SetSectionsText(text);
			}
		}

		private void SetProgressValue(int value)
		{
			// The bar runs from 0 to 100, so a value outside is clipped.
			prgExport.Value = Math.Max(prgExport.Minimum, Math.Min(prgExport.Maximum, value));
		}

		private void SetSectionsText(string text)
		{
			lblSections.Text = text;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// The export stops at its next step and closes the form itself.
			_IsCanceled = true;
			btnCancel.Enabled = false;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblSections = new System.Windows.Forms.Label();
			this.prgExport = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// prgExport
			this.prgExport.Location = new System.Drawing.Point(8, 8);
			this.prgExport.Maximum = 100;
			this.prgExport.Minimum = 0;
			this.prgExport.Name = "prgExport";
			this.prgExport.Size = new System.Drawing.Size(312, 20);
			this.prgExport.TabIndex = 0;
			// lblSections
			this.lblSections.Location = new System.Drawing.Point(8, 36);
			this.lblSections.Name = "lblSections";
			this.lblSections.Size = new System.Drawing.Size(224, 16);
			this.lblSections.TabIndex = 1;
			this.lblSections.Text = "";
			// btnCancel
			this.btnCancel.Location = new System.Drawing.Point(245, 36);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// frmProgress
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 68);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.lblSections,
																		  this.prgExport});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Export";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
