/*
 * Shows a fixed-size About dialog for the Visio add-in that also acts as a switch for a debug
 * mode. The constructor keeps the Visio application object, builds the controls and loads the
 * language strings. On Load, ConfigureLook picks one of two layouts from the display vendor name.
 * The version, build, user name and logo images are then filled in from the export and vendor
 * contexts. Clicking the large picture toggles the debug flag and starts a debug file, and when
 * that flag is set the OK button shows a debug log window before closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

using Microsoft.Office.Interop.Visio;
using TelveBex.Engine.Context;
using TelveBex.Utility.Language;
using TelveBex.Reporting;
using TelveBex.Utility;

namespace TelveBex.VisioUI
{
	/// <summary>
	/// Summary description for frmAbout.
	/// </summary>
	public class frmAbout : System.Windows.Forms.Form
	{
        private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label LblVersion;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.PictureBox pbVendorBitMap;      
        /// <summary>
        /// Each form creates its own two context objects, and the handlers below read the version,
        /// user, debug flag, vendor URL and image file names from them.
        /// </summary>
        private ExportContext VelteviaContext = new ExportContext();
	    private VendorContext VendorContext = new VendorContext();
	    /// <summary>
	    /// Kept for pictureBox1_Click, which hands it to the debug file when debug mode is switched
	    /// on.
	    /// </summary>
	    private Microsoft.Office.Interop.Visio.Application TheApplication;
        private Label lblCopyright;
        private Label lblLicensedTo;
        private Label lblCpWarning;
        private LinkLabel lnkLornerioHome;
        private Label lblBuild;
        private ToolTip ttAbout;

        public frmAbout(Microsoft.Office.Interop.Visio.Application vsoApplication)
		{
            TheApplication = vsoApplication;			
			InitializeComponent();
            // Runs after InitializeComponent, so the form it is handed already holds all its
            // controls.
            GUILanguage.Instance.LoadLanguageStrings(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region VisioUI to hide it
		/// <summary>
		/// Designer layout whose Text values are only defaults: frmAbout_Load overwrites the
		/// version, user and build labels. btnOK is both AcceptButton and CancelButton with
		/// DialogResult Cancel, so Enter and Esc both close the dialog through it.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAbout));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.LblVersion = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblLicensedTo = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblUser = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblCpWarning = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.lnkLornerioHome = new System.Windows.Forms.LinkLabel();
            this.pbVendorBitMap = new System.Windows.Forms.PictureBox();
            this.ttAbout = new System.Windows.Forms.ToolTip(this.components);
            this.lblBuild = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(512, 16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(120, 120);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // LblVersion
            // 
            this.LblVersion.Location = new System.Drawing.Point(304, 16);
            this.LblVersion.Name = "LblVersion";
            this.LblVersion.Size = new System.Drawing.Size(136, 16);
            this.LblVersion.TabIndex = 0;
            this.LblVersion.Text = "Version 0.1";
            // 
            // lblCopyright
            // 
            this.lblCopyright.Location = new System.Drawing.Point(152, 32);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(344, 24);
            this.lblCopyright.TabIndex = 0;
            this.lblCopyright.Text = "Copyright © 2005 - 2006 Lornerio Corp. All rights reserved";
            // 
            // lblLicensedTo
            // 
            this.lblLicensedTo.Location = new System.Drawing.Point(152, 64);
            this.lblLicensedTo.Name = "lblLicensedTo";
            this.lblLicensedTo.Size = new System.Drawing.Size(336, 16);
            this.lblLicensedTo.TabIndex = 0;
            this.lblLicensedTo.Text = "This product is licensed to:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblUser);
            this.groupBox1.Location = new System.Drawing.Point(152, 88);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(352, 48);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            // 
            // lblUser
            // 
            this.lblUser.Location = new System.Drawing.Point(8, 16);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(248, 16);
            this.lblUser.TabIndex = 0;
            this.lblUser.Text = "Insert name here";
            // 
            // groupBox2
            // 
            this.groupBox2.Location = new System.Drawing.Point(8, 144);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(632, 8);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            // 
            // lblCpWarning
            // 
            this.lblCpWarning.Location = new System.Drawing.Point(8, 168);
            this.lblCpWarning.Name = "lblCpWarning";
            this.lblCpWarning.Size = new System.Drawing.Size(520, 88);
            this.lblCpWarning.TabIndex = 7;
            this.lblCpWarning.Text = "Warning: Portions Copyright © 2005-2006, Lornerio Corporation.  All rights reserved" +
                ".  Manufactured under license of Lornerio Corporation. Domestic and Foreign patent" +
                "s pending.  This program or documentation contains confidential information and" +
                " trade secrets of Lornerio Corporation.  Reverse compiling, disassembling, other r" +
                "eserve engineering and modification of object code are prohibited.  Use, copying" +
                " and disclosure are subject to a written license agreement with Lornerio Corporat" +
                "ion.";
            // 
            // btnOK
            // 
            this.btnOK.AccessibleDescription = "OK";
            this.btnOK.AccessibleName = "OK";
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Location = new System.Drawing.Point(552, 168);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 24);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lnkLornerioHome
            // 
            this.lnkLornerioHome.Location = new System.Drawing.Point(152, 16);
            this.lnkLornerioHome.Name = "lnkLornerioHome";
            this.lnkLornerioHome.Size = new System.Drawing.Size(144, 16);
            this.lnkLornerioHome.TabIndex = 1;
            this.lnkLornerioHome.TabStop = true;
            this.lnkLornerioHome.Text = "Lornerio Veltevia Exporter ";
            this.lnkLornerioHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LnkLornerioHome_LinkClicked);
            // 
            // pbVendorBitMap
            // 
            this.pbVendorBitMap.Location = new System.Drawing.Point(16, 40);
            this.pbVendorBitMap.Name = "pbVendorBitMap";
            this.pbVendorBitMap.Size = new System.Drawing.Size(120, 64);
            this.pbVendorBitMap.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbVendorBitMap.TabIndex = 9;
            this.pbVendorBitMap.TabStop = false;
            // 
            // lblBuild
            // 
            this.lblBuild.Location = new System.Drawing.Point(152, 88);
            this.lblBuild.Name = "lblBuild";
            this.lblBuild.Size = new System.Drawing.Size(100, 16);
            this.lblBuild.TabIndex = 10;
            this.lblBuild.Text = "Build";
            // 
            // frmAbout
            // 
            this.AcceptButton = this.btnOK;
            this.AccessibleDescription = "About";
            this.AccessibleName = "About";
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(650, 260);
            this.Controls.Add(this.pbVendorBitMap);
            this.Controls.Add(this.lnkLornerioHome);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblCpWarning);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lblLicensedTo);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.LblVersion);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblBuild);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "  About Veltevia Exporter";
            this.Load += new System.EventHandler(this.frmAbout_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        #region Events

		private void btnOK_Click(object sender, System.EventArgs e)
		{
            try
            {
                // With debug mode on, the log window is shown modally, and the form is disposed
                // only after that window is closed.
                if (VelteviaContext.Debug)
                {
                    frmViewDebug LogWindow = new frmViewDebug();
                    LogWindow.ShowDialog();
                }
                this.Dispose();
            }

            // veltevia exception
            catch (VelteviaException VelteviaException)
            {
                // A VelteviaException is only traced here, while any other exception is wrapped so
                // that it goes through ProcessError instead.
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
        #endregion

        private void LnkLornerioHome_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Default address, which is replaced by the vendor's URL in an OEM build.
                string strHomeURL = "http://www.lornerio.example";

                if (GUIContext.OEMVersion)
                {
                    strHomeURL = VendorContext.VendorURL;
                }

                // Starts that browser by name rather than the system default (on Unix, which has
                // no Internet Explorer, the system's opener); a launch failure falls into the
                // general handler.
                Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? "xdg-open" : "IExplore", strHomeURL);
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

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            try
            {
                // Each click flips the flag, so two clicks return to the earlier mode. Turning it
                // on also starts the debug file for the Visio application and writes an
                // information entry to the event log before the message is shown.
                VelteviaContext.Debug = !VelteviaContext.Debug;
                if (VelteviaContext.Debug)
                {
                    TelveBex.Reporting.Debug Debug = new TelveBex.Reporting.Debug();
                    Debug.StartDebugFile(TheApplication);
                    LornerioEventLog ZynEventLog = new LornerioEventLog();
                    ZynEventLog.WriteToLog("Temporary Debug Mode set", "Information");
                    MessageBox.Show(GUILanguage.Instance.GetMessageString("msgDebugModeSet"), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(GUILanguage.Instance.GetMessageString("msgDebugModeUnset"), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            // Veltevia Exception 
            catch (VelteviaException VelteviaException)
            {
                VelteviaException.TraceError();
            }
            // Veltevia Exception  

            // General Exception 
            catch (Exception GeneralException)
            {
                VelteviaException ByzException = new VelteviaException(GeneralException);
                ByzException.ProcessError();
            }
            // General Exception 
        }


        private void frmAbout_Load(object sender, EventArgs e)
        {
            // The wait cursor covers the layout and image loading, and it is reset near the end of
            // this method.
            Cursor.Current = Cursors.WaitCursor;
            ConfigureLook();

            // Both spellings of the display vendor name select the vendor layout, matching the
            // same test in ConfigureLook.
            if ( VendorContext.DisplayVendor == "TibcoStudio" || VendorContext.DisplayVendor == "Tibco Studio"  )
            {
                LblVersion.Text = GUILanguage.Instance.GetMessageString("Version") + " " + TibcoStudioConstants.VENDOR_VERSION;

                // Joins build and revision with a dot, so build 123 with revision 4 shows as the
                // localized Build word followed by 123.4.
                lblBuild.Text = GUILanguage.Instance.GetMessageString("Build") + " " + VelteviaContext.VelteviaVersion.Build.ToString() + "." + VelteviaContext.VelteviaVersion.Revision.ToString();
            }
            else
            {
                // Other vendors get only the full version string, because ConfigureLook hides
                // lblBuild in this branch.
                LblVersion.Text = GUILanguage.Instance.GetMessageString("Version") + " " + VelteviaContext.GetVersionString;
            }

            lblUser.Text = VelteviaContext.User;

            // GIFS and Images
            try         
            {
                // OEM Version 
                if (GUIContext.OEMVersion)
                {
                    string stOemGIF = VendorContext.OEMVendorGIF;
                    // OEM builds replace both the large picture and the vendor logo. Each path is
                    // the images directory followed by the file name, and GetAdjustedIcon is given
                    // the target box size.
                    pictureBox1.Image = Utilities.GetAdjustedIcon(ExportContext.GetImagesDirectory + stOemGIF, pictureBox1.Size);
                    this.pbVendorBitMap.Image = Utilities.GetAdjustedIcon(ExportContext.GetImagesDirectory + VendorContext.OEMVendorLogo, pbVendorBitMap.Size);
                }
                else
                {
                    // Outside OEM builds, the large picture keeps its designer resource image and
                    // only the vendor bitmap is loaded.
                    this.pbVendorBitMap.Image =
                        Utilities.GetAdjustedIcon(ExportContext.GetImagesDirectory + VendorContext.VendorBitmapFile, pbVendorBitMap.Size);
                }
                // End OEM Version 
            }

            // veltevia exception
            catch (VelteviaException VelteviaException)
            {
                VelteviaException.TraceError();
            } // veltevia exception

            // General Exception 
            catch (Exception GeneralException)
            {
                // Image failures are reported with localized error string 1 and the product title,
                // and the form still finishes loading.
                VelteviaException VelteviaException = new VelteviaException(GeneralException,
                    GUILanguage.Instance.GetErrorString(1),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                VelteviaException.ProcessError();
            }
            // General Exception 
            Cursor.Current = Cursors.Default;
            // Repaints so the new texts and images show at once.
            this.Refresh();
        }

        private void ConfigureLook()
        {
            // Layout is suspended so that the moves and resizes are applied in one pass at
            // ResumeLayout(true).
            this.SuspendLayout();
            if ( VendorContext.DisplayVendor == "TibcoStudio" || VendorContext.DisplayVendor == "Tibco Studio" )
            {
                lblCpWarning.Visible = false;
                groupBox1.Visible = false;
                lblLicensedTo.Visible = false;
                lnkLornerioHome.Size = new System.Drawing.Size(352, 16);
                LblVersion.Location = new System.Drawing.Point(152, 64);
                this.lblBuild.Visible = true;
                this.Size = new Size(656, 248);
            }
            else
            {
                lblCpWarning.Visible = true;
                groupBox1.Visible = true;
                lblLicensedTo.Visible = true;
                LblVersion.Location = new System.Drawing.Point(304, 16);
                lnkLornerioHome.Size = new System.Drawing.Size(144, 16);
                this.lblBuild.Visible = false;
                this.Size = new Size(656, 296);
            }
            this.ResumeLayout(true);
            
        }
		
	}
}
