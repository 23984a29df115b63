/*
 * Asks for a page count, adds that many new pages to the active Visio document, then sets the
 * active window back to the page that was showing before. The count comes from a spinner limited
 * to 1 through 999. OK does the adding and closes the dialog with DialogResult.OK, Cancel closes
 * it without changes, and Help opens the overview topic of the help file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;

using Microsoft.Office.Interop.Visio;
using TelveBex.Engine.Context;
using TelveBex.Utility.Language;
using TelveBex.Utility;

namespace TelveBex.VisioUI
{
	/// <summary>
	/// Summary description for frmAddPages.
	/// </summary>
	public class frmAddPages : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox grpbxPagesToAdd;
		private System.Windows.Forms.Label lblPageToAdd;
		private System.Windows.Forms.NumericUpDown numPagesToAdd;
		private Microsoft.Office.Interop.Visio.Application ThevsoApplication;
		
		private System.ComponentModel.Container components = null;
        private Button btnHelp;	
		
		public frmAddPages(Microsoft.Office.Interop.Visio.Application vsoApplication)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Stored after InitializeComponent, and btnOk_Click uses its active page, document and
			// window.
			this.ThevsoApplication=vsoApplication;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region VisioUI to hide it
		private void InitializeComponent()
		{
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpbxPagesToAdd = new System.Windows.Forms.GroupBox();
            this.numPagesToAdd = new System.Windows.Forms.NumericUpDown();
            this.lblPageToAdd = new System.Windows.Forms.Label();
            this.btnHelp = new System.Windows.Forms.Button();
            this.grpbxPagesToAdd.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPagesToAdd)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(8, 80);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "Ok";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(88, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // grpbxPagesToAdd
            // 
            this.grpbxPagesToAdd.Controls.Add(this.numPagesToAdd);
            this.grpbxPagesToAdd.Controls.Add(this.lblPageToAdd);
            this.grpbxPagesToAdd.Location = new System.Drawing.Point(7, 2);
            this.grpbxPagesToAdd.Name = "grpbxPagesToAdd";
            this.grpbxPagesToAdd.Size = new System.Drawing.Size(236, 70);
            this.grpbxPagesToAdd.TabIndex = 4;
            this.grpbxPagesToAdd.TabStop = false;
            // 
            // numPagesToAdd
            // 
            this.numPagesToAdd.Location = new System.Drawing.Point(160, 27);
            this.numPagesToAdd.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numPagesToAdd.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numPagesToAdd.Name = "numPagesToAdd";
            this.numPagesToAdd.Size = new System.Drawing.Size(66, 20);
            this.numPagesToAdd.TabIndex = 1;
            this.numPagesToAdd.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblPageToAdd
            // 
            this.lblPageToAdd.AutoSize = true;
            this.lblPageToAdd.Location = new System.Drawing.Point(7, 29);
            this.lblPageToAdd.Name = "lblPageToAdd";
            this.lblPageToAdd.Size = new System.Drawing.Size(102, 16);
            this.lblPageToAdd.TabIndex = 0;
            this.lblPageToAdd.Text = "Pages to be added:";
            // 
            // btnHelp
            // 
            this.btnHelp.Location = new System.Drawing.Point(168, 80);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.TabIndex = 5;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // frmAddPages
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(250, 112);
            this.ControlBox = false;
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.grpbxPagesToAdd);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmAddPages";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add new pages";
            this.grpbxPagesToAdd.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numPagesToAdd)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        #region Add New Page
        private void btnOk_Click(object sender, System.EventArgs e)
		{
            Microsoft.Office.Interop.Visio.Page vsoCurrentPage;
            // Saved before any page is added so the window can be returned to it afterwards; for
            // example, a value of 3 adds three pages and the window then shows this page again.
            vsoCurrentPage = ThevsoApplication.ActivePage;

            // The spinner's minimum of 1 means at least one page is always added, and the decimal
            // value is cast to int for the loop.
            int PageCounter = (int)this.numPagesToAdd.Value;

            for (int i = 0; i < PageCounter; i++)
            {
                ThevsoApplication.ActiveDocument.Pages.Add();
            }
            ThevsoApplication.ActiveWindow.Page = vsoCurrentPage;
            
		}
        #endregion

        private void btnHelp_Click(object sender, EventArgs e)
        {
            try
            {
                string strHelpFile = ExportContext.GetHelpFile;
                // Opens the overview topic inside the help file named by the export context, and
                // errors are traced or wrapped the same way as in frmAbout.
                Help.ShowHelp(this, strHelpFile, "Overview.html");
            }

            // veltevia exception
            catch (VelteviaException VelteviaException)
            {
                VelteviaException.TraceError();
            } // veltevia exception

            // General Exception 
            catch (Exception GeneralException)
            {
                VelteviaException VelteviaException = new VelteviaException(GeneralException);
                VelteviaException.ProcessError();
            }
            // General Exception 
        }
	}
}
