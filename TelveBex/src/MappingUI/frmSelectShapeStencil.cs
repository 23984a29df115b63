using System;
using System.Collections;
using System.Web.UI;
using System.Windows.Forms;

using TelveBex.Utility.Language;

namespace TelveBex.MappingUI
{
	/// <summary>
	/// Asks which of several open stencils a shape's master comes from. The stencils are given
	/// as pairs of title and document name; the first one starts selected.
	/// </summary>
	public class frmSelectShapeStencil : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblShape;
		private System.Windows.Forms.ListBox lstStencils;
		private System.Windows.Forms.Button btnOK;

		private ArrayList _AvailableStencils;

		public frmSelectShapeStencil()
		{
			InitializeComponent();
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblShape = new System.Windows.Forms.Label();
			this.lstStencils = new System.Windows.Forms.ListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// lblShape
			this.lblShape.Location = new System.Drawing.Point(8, 8);
			this.lblShape.Name = "lblShape";
			this.lblShape.Size = new System.Drawing.Size(336, 32);
			this.lblShape.TabIndex = 0;
			// lstStencils
			this.lstStencils.Location = new System.Drawing.Point(8, 44);
			this.lstStencils.Name = "lstStencils";
			this.lstStencils.Size = new System.Drawing.Size(336, 134);
			this.lstStencils.TabIndex = 1;
			// btnOK
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(269, 186);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// frmSelectShapeStencil
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 218);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnOK,
																		  this.lstStencils,
																		  this.lblShape});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmSelectShapeStencil";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select Stencil";
			this.ResumeLayout(false);
		}
		#endregion

		public void SetTitle(string shapeName)
		{
			lblShape.Text = shapeName;
		}

		/// <summary>
		/// Lists the stencils, each as "title (name)", and selects the first.
		/// </summary>
		public void SetAvailableStencils(ArrayList availableStencils)
		{
			_AvailableStencils = availableStencils;
			lstStencils.Items.Clear();
			foreach (Pair stencil in availableStencils)
			{
				lstStencils.Items.Add(stencil.First + " (" + stencil.Second + ")");
			}
			if (lstStencils.Items.Count > 0)
				lstStencils.SelectedIndex = 0;
		}

		/// <summary>
		/// The document name of the chosen stencil, null when none was listed.
		/// </summary>
		public string SelectedStencil
		{
			get
			{
				if (lstStencils.SelectedIndex < 0) return null;
				return ((Pair)_AvailableStencils[lstStencils.SelectedIndex]).Second.ToString();
			}
		}

		public int SelectedStencilIndex
		{
			get { return lstStencils.SelectedIndex; }
		}
	}
}
