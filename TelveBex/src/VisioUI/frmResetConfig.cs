/*
 * Lets the user restore chosen configuration and mapping files by copying XML files from the
 * shadow directory over the installed ones with xcopy, after each file passes a root-element and
 * well-formedness check. The OK handler saves both contexts, copies each selected group, and
 * collects the names of files that were missing or failed the check. A non-empty list opens a
 * pre-filled support email. The configuration is then reloaded through Utilities.SetConfig, and
 * its result decides which menu state CreateMenu applies.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using System.Text;
using System.Drawing;
using TelveBex.Engine.Context;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using Microsoft.Office.Interop.Visio;

namespace TelveBex.VisioUI
{
	/// <summary>
	/// Dialog for resetting configuration and mapping files from the shadow directory.
	/// </summary>
	[CLSCompliant(false)]
	public class frmResetConfig : Form
	{
		private Button btnHelp;
		private Button btnCancel;
		private Button btnOK;
		private CheckBox chkbxAppConfig;
		private CheckBox chkbxVendorConfig;
		private CheckBox chkbxMappingFiles;
		private Microsoft.Office.Interop.Visio.Application ThevsoApplication;
		ExportContext VelteviaContext = new ExportContext();
		VendorContext VendorContext = new VendorContext();
		GUIContext  GuiContext = new GUIContext();
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox grpResets;
		private System.Windows.Forms.ToolTip ttResetConfig;

		public frmResetConfig(Microsoft.Office.Interop.Visio.Application vsoApplication)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			ThevsoApplication = vsoApplication;
			// Runs after InitializeComponent, so the form's controls already exist when the form
			// is handed over.
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose; finalizer calls skip
			// them.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.chkbxAppConfig = new System.Windows.Forms.CheckBox();
			this.chkbxVendorConfig = new System.Windows.Forms.CheckBox();
			this.chkbxMappingFiles = new System.Windows.Forms.CheckBox();
			this.grpResets = new System.Windows.Forms.GroupBox();
			this.ttResetConfig = new System.Windows.Forms.ToolTip(this.components);
			this.grpResets.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnHelp
			// 
			this.btnHelp.AccessibleDescription = "Help";
			this.btnHelp.AccessibleName = "Help";
			this.btnHelp.Location = new System.Drawing.Point(192, 160);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 24);
			this.btnHelp.TabIndex = 11;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.AccessibleDescription = "Cancel";
			this.btnCancel.AccessibleName = "Cancel";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(104, 160);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 13;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.AccessibleDescription = "OK";
			this.btnOK.AccessibleName = "OK";
			this.btnOK.Location = new System.Drawing.Point(16, 161);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 12;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// chkbxAppConfig
			// 
			this.chkbxAppConfig.Location = new System.Drawing.Point(16, 24);
			this.chkbxAppConfig.Name = "chkbxAppConfig";
			this.chkbxAppConfig.Size = new System.Drawing.Size(184, 24);
			this.chkbxAppConfig.TabIndex = 14;
			this.chkbxAppConfig.Text = "Application Configuration";
			// 
			// chkbxVendorConfig
			// 
			this.chkbxVendorConfig.Location = new System.Drawing.Point(16, 56);
			this.chkbxVendorConfig.Name = "chkbxVendorConfig";
			this.chkbxVendorConfig.Size = new System.Drawing.Size(224, 32);
			this.chkbxVendorConfig.TabIndex = 16;
			this.chkbxVendorConfig.Text = "Vendor Specific and Shape Files";
			// 
			// chkbxMappingFiles
			// 
			this.chkbxMappingFiles.Location = new System.Drawing.Point(16, 96);
			this.chkbxMappingFiles.Name = "chkbxMappingFiles";
			this.chkbxMappingFiles.Size = new System.Drawing.Size(184, 24);
			this.chkbxMappingFiles.TabIndex = 17;
			this.chkbxMappingFiles.Text = "Mapping Files";
			// 
			// grpResets
			// 
			this.grpResets.Controls.Add(this.chkbxVendorConfig);
			this.grpResets.Controls.Add(this.chkbxAppConfig);
			this.grpResets.Controls.Add(this.chkbxMappingFiles);
			this.grpResets.Location = new System.Drawing.Point(16, 16);
			this.grpResets.Name = "grpResets";
			this.grpResets.Size = new System.Drawing.Size(248, 128);
			this.grpResets.TabIndex = 19;
			this.grpResets.TabStop = false;
			this.grpResets.Text = "Select Resets";
			// 
			// frmResetConfig
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(282, 192);
			this.Controls.Add(this.grpResets);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmResetConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Reset Configuration";
			this.grpResets.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The help file path is read on each click, and the topic anchor is appended to
				// it.
				string strHelpFile = ExportContext.GetHelpFile;
				Help.ShowHelp(this, strHelpFile, @"administration.html#Options");
			}
			catch(Exception ex)
			{
				// Any failure, including a missing help file, is wrapped and passed to the common
				// error handling rather than escaping the click handler.
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// Returns true only when the file opens, its root element is named expectedroot, and every
		/// node reads without error; any exception gives false.
		/// </summary>
		private bool CheckFile(string filename, string expectedroot) 
		{
			bool isValid = true;
			XmlTextReader reader = null;
			XmlValidatingReader validator = null;

			try 
			{
				reader = new XmlTextReader(filename);
				validator = new XmlValidatingReader(reader);
				// With no resolver, no external DTDs or schemas are fetched while reading.
				validator.XmlResolver = null;
				validator.ValidationType = ValidationType.Auto;
				// Skips the declaration and whitespace, so Name is the root element's name.
				validator.MoveToContent();
				if (validator.Name != expectedroot)
				{
					isValid = false;
				}

				if (isValid)
				{
					while (validator.Read());
				}
			} 
			catch (VelteviaException be)
			{
				// The product's own exceptions are only traced, while other exceptions go through
				// ProcessError.
				be.TraceError();
				isValid = false;
			} 
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				isValid = false;
			} 
			finally 
			{
				if (validator != null)
				{
					validator.Close();
				}
			}
			return isValid;
		} 

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The session's unsaved settings are written first, so that SetConfig below has
				// none left to write over the shipped files copied back.
				VelteviaContext.SaveConfig();
				VendorContext.SaveConfig();
				string statusreport = null;
				StringBuilder sb = new StringBuilder();
				if (this.chkbxAppConfig.Checked)
				{
					// statusreport first holds the path being checked and is reused later for the
					// mail body.
					statusreport = ExportContext.GetShadowDirectory + @"Config.xml";
					if (CheckFile(statusreport, "configuration"))
					{
						string parms = MakeXCopyCmd(ExportContext.GetShadowDirectory + @"Config.xml", ExportContext.GetInstallDirectory + @"*.*");
						using (Process p = System.Diagnostics.Process.Start("xcopy.exe", parms))
						{
							// Waiting keeps each copy finished before the next starts and before
							// SetConfig reloads the files.
							p.WaitForExit();
						}
					}
					else
					{
						// Keeps only the file name; for "C:\S\Config.xml", LastIndexOf gives 4 and
						// Substring(5) yields "Config.xml", and a path with no backslash stays
						// whole.
						sb.Append(statusreport.Substring((statusreport.LastIndexOf("\\") + 1)));
						sb.Append ("\r\n");
					}
				}

				if (this.chkbxVendorConfig.Checked)
				{
					// A missing shadow folder is created empty and reported as a request for every
					// file of that group.
					if (!Directory.Exists(ExportContext.GetShadowDirectory + @"Configuration\"))
					{
						Directory.CreateDirectory(ExportContext.GetShadowDirectory + @"Configuration\");
						sb.Append("All Configuration files");
						sb.Append ("\r\n");
					}
					else
					{
					   
						string[] filenames = Directory.GetFiles(ExportContext.GetShadowDirectory + @"Configuration\", "*.xml");  
						// An existing but empty folder is reported the same way as a missing one.
						if (filenames.Length == 0)
						{
							sb.Append("All Configuration files");
							sb.Append ("\r\n");
						}
						else
						{
							foreach(string filename in filenames) 
							{
								if (CheckFile(filename, "configuration"))
								{
									string parms = MakeXCopyCmd(filename, ExportContext.GetConfigurationDirectory + @"*.*");
									using (Process p = System.Diagnostics.Process.Start("xcopy.exe", parms))
									{
										p.WaitForExit();
									}
								}
								else
								{
									sb.Append(filename.Substring((filename.LastIndexOf("\\") + 1)));
									sb.Append ("\r\n");
								}
							}
						}
					}
				}

				if (this.chkbxMappingFiles.Checked)
				{
					if (!Directory.Exists(ExportContext.GetShadowDirectory + @"Mapping\"))
					{
						Directory.CreateDirectory(ExportContext.GetShadowDirectory + @"Mapping\");
						sb.Append("All Mapping files");
						sb.Append ("\r\n");
					}
					else
					{
						string[] filenames = Directory.GetFiles(ExportContext.GetShadowDirectory + @"Mapping\", "*.xml");  
						if (filenames.Length == 0)
						{
							sb.Append("All Mapping files");
							sb.Append ("\r\n");
						}
						else
						{
							foreach(string filename in filenames) 
							{
								// Mapping files must have a root element named "Transformation",
								// unlike the "configuration" root checked for the other two
								// groups.
								if (CheckFile(filename, "Transformation"))
								{
									string parms = MakeXCopyCmd(filename, ExportContext.GetTransformsDirectory + @"*.*");
									using (Process p = System.Diagnostics.Process.Start("xcopy.exe", parms))
									{
										p.WaitForExit();
									}
								}
								else
								{
									sb.Append(filename.Substring((filename.LastIndexOf("\\") + 1)));
									sb.Append ("\r\n");
								}
							}
						}
					}
				}
				bool useControlPanel = true;
				statusreport = GUILanguage.Instance.GetMessageString("emlResetExplanation") + "\r\n\r\n" + sb.ToString();
				// A support email is opened only when at least one file was missing or failed the
				// check.
				if (sb.ToString() != string.Empty)
				{
					string supportemail = "support@productsupport.example";
					// A non-empty vendor support address replaces the default recipient.
					if (VendorContext.VendorSupport != "")
					{
						supportemail = VendorContext.VendorSupport;
					}
					string product = GUILanguage.Instance.GetMessageString("ProductName");
					if (GUIContext.OEMVersion && product == "Lornerio Veltevia Exporter")
					{
						product = "ZBE";
					}
					// OEM builds still using the default address get an empty recipient, so the
					// user fills it in.
					if (supportemail == "support@productsupport.example" && GUIContext.OEMVersion)
					{
						supportemail = "";
					}
					string mailto = "mailto:" + supportemail + "?subject=" + product + " v" + VelteviaContext.GetVersionString + " - " + VendorContext.Vendor + " configuration files request";
					mailto = mailto + "&body=" + statusreport;
					// Line breaks are turned into %0D and %0A so they survive in the mailto link.
					mailto = mailto.Replace("\r", "%0D").Replace("\n", "%0A");
					// Starting a mailto string hands it to the system's default mail handler.
					System.Diagnostics.Process.Start(mailto);
					useControlPanel = false;
				}
				// Replaces both context fields with freshly loaded ones; its result sets the menu
				// state below.
				useControlPanel = Utilities.SetConfig(out VelteviaContext, out VendorContext);
				if (useControlPanel)
				{
					CreateMenu.DisableMenuItems(0);
					// The language and vendor name are refreshed from the newly loaded contexts.
					GUILanguage.Instance.CurrentLanguageId = VelteviaContext.Language;
					GUILanguage.Instance.VendorName = VendorContext.Vendor;

				}
				else 
				{
					// On a failed reload the user's Yes or No answer chooses between the two
					// DisableMenuItems arguments.
					DialogResult userchoice = MessageBox.Show(this, GUILanguage.Instance.GetMessageString("msgBadConfig"), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (userchoice == DialogResult.Yes)
					{
						CreateMenu.DisableMenuItems(0);
					} 
					else 
					{
						CreateMenu.DisableMenuItems(1);
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
			}
			catch(Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
			finally 
			{
				// The form is closed whatever the outcome, including after an error; the options
				// dispose of it. (Disposed within its own modal loop, Mono leaves the options disabled.)
				Close();
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		/// <summary>
		/// Constructs a run parameter string for XCopy based on parts passed
		/// </summary>
		///	<param name="StringPart1"></param>
		///	<param name="StringPart2"></param>
		///	<returns>A string.</returns>
		private string  MakeXCopyCmd(string StringPart1, string StringPart2)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(" /y/r/c ");
			sb.Append("\"");
			sb.Append(StringPart1 + "\"");
			sb.Append(" \"");
			sb.Append(StringPart2 + "\"");
			return sb.ToString();

		}
	}
}
