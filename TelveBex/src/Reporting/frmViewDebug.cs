/*
 * Shows a small fixed dialog that lets the user pick one action for the debug file: open it in
 * WordPad, mail it to support through a mailto link, delete the application's custom event log and
 * its source, or do nothing. The constructor builds the controls and loads localized strings. The
 * OK handler runs the helper for the checked radio button and then disposes the form. Failures are
 * wrapped in VelteviaException and reported, and any failure that reaches the OK handler stops the
 * form from closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TelveBex.Utility.Language;
using System.Diagnostics;
using System.IO;

namespace TelveBex.Reporting
{
	public class frmViewDebug : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RadioButton rdbtnWordpad;
		private System.Windows.Forms.RadioButton rdbtnEmail;
		private System.Windows.Forms.RadioButton rdbtnQuit;
		private System.Windows.Forms.GroupBox grpSelAction;
		/// <summary>
		/// Created with the form: the export context supplies the version string for the mail
		/// subject, and the vendor context supplies the support address and the OEM names used for
		/// the event log.
		/// </summary>
		private TelveBex.Engine.Context.ExportContext VelteviaContext = new TelveBex.Engine.Context.ExportContext();
		private TelveBex.Engine.Context.VendorContext VendorContext = new TelveBex.Engine.Context.VendorContext();
		private TelveBex.Engine.Context.GUIContext GuiContext = new TelveBex.Engine.Context.GUIContext();
		private System.Windows.Forms.RadioButton rdbtnDelEventCustLog;
		private System.Windows.Forms.ToolTip ttViewDebug;
		public frmViewDebug()
		{
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();


				// Load Language strings
				GUILanguage.Instance.LoadLanguageStrings(this);
			}
			catch(TelveBex.Utility.VelteviaException velteviaEx)
			{
				velteviaEx.TraceError();
				// Application exceptions are only traced, and other exceptions are wrapped and
				// processed first, but both propagate to the code creating the form.
				throw velteviaEx;
			}
			catch(System.Exception sysEx)
			{
				TelveBex.Utility.VelteviaException velteviaEx = new TelveBex.Utility.VelteviaException(sysEx);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.btnOK = new System.Windows.Forms.Button();
            this.rdbtnWordpad = new System.Windows.Forms.RadioButton();
            this.rdbtnEmail = new System.Windows.Forms.RadioButton();
            this.rdbtnQuit = new System.Windows.Forms.RadioButton();
            this.grpSelAction = new System.Windows.Forms.GroupBox();
            this.ttViewDebug = new System.Windows.Forms.ToolTip(this.components);
            this.rdbtnDelEventCustLog = new System.Windows.Forms.RadioButton();
            this.grpSelAction.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.AccessibleDescription = "OK";
            this.btnOK.AccessibleName = "OK";
            this.btnOK.Location = new System.Drawing.Point(152, 152);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 11;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // rdbtnWordpad
            // 
            this.rdbtnWordpad.Checked = true;
            this.rdbtnWordpad.Location = new System.Drawing.Point(24, 32);
            this.rdbtnWordpad.Name = "rdbtnWordpad";
            this.rdbtnWordpad.Size = new System.Drawing.Size(120, 16);
            this.rdbtnWordpad.TabIndex = 13;
            this.rdbtnWordpad.TabStop = true;
            this.rdbtnWordpad.Text = "View in WordPad";
            this.rdbtnWordpad.CheckedChanged += new System.EventHandler(this.rdobtnWordpad_CheckedChanged);
            // 
            // rdbtnEmail
            // 
            this.rdbtnEmail.Location = new System.Drawing.Point(24, 56);
            this.rdbtnEmail.Name = "rdbtnEmail";
            this.rdbtnEmail.Size = new System.Drawing.Size(128, 16);
            this.rdbtnEmail.TabIndex = 14;
            this.rdbtnEmail.Text = "Email to support";
            this.rdbtnEmail.CheckedChanged += new System.EventHandler(this.rdobtnEmail_CheckedChanged);
            // 
            // rdbtnQuit
            // 
            this.rdbtnQuit.Location = new System.Drawing.Point(24, 104);
            this.rdbtnQuit.Name = "rdbtnQuit";
            this.rdbtnQuit.Size = new System.Drawing.Size(128, 16);
            this.rdbtnQuit.TabIndex = 16;
            this.rdbtnQuit.Text = "Do Nothing";
            this.rdbtnQuit.CheckedChanged += new System.EventHandler(this.rdobtnQuit_CheckedChanged);
            // 
            // grpSelAction
            // 
            this.grpSelAction.Controls.Add(this.rdbtnDelEventCustLog);
            this.grpSelAction.Controls.Add(this.rdbtnEmail);
            this.grpSelAction.Controls.Add(this.rdbtnQuit);
            this.grpSelAction.Controls.Add(this.rdbtnWordpad);
            this.grpSelAction.Location = new System.Drawing.Point(16, 16);
            this.grpSelAction.Name = "grpSelAction";
            this.grpSelAction.Size = new System.Drawing.Size(208, 128);
            this.grpSelAction.TabIndex = 16;
            this.grpSelAction.TabStop = false;
            this.grpSelAction.Text = "Select an Action";
            // 
            // rdbtnDelEventCustLog
            // 
            this.rdbtnDelEventCustLog.Location = new System.Drawing.Point(24, 80);
            this.rdbtnDelEventCustLog.Name = "rdbtnDelEventCustLog";
            this.rdbtnDelEventCustLog.Size = new System.Drawing.Size(160, 16);
            this.rdbtnDelEventCustLog.TabIndex = 15;
            this.rdbtnDelEventCustLog.Text = "Delete Event Custom Log";
            // 
            // frmViewDebug
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(242, 184);
            this.Controls.Add(this.grpSelAction);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmViewDebug";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "View Debug File";
            this.Load += new System.EventHandler(this.frmViewDebug_Load);
            this.grpSelAction.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// At most one branch runs, and "Do Nothing" matches none of them, so it just closes the
		/// form. If a helper throws, Dispose is skipped and the dialog stays open.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{

				// Wordpad
				if(rdbtnWordpad.Checked)
				{
					StartWordPad();
				}	
				// Email to support
				else if(rdbtnEmail.Checked)
				{
					SendEMail();
				}
				// delete event custom log
				else if(rdbtnDelEventCustLog.Checked)
				{
					DeleteEventCustomLog();
				}

				// close
				this.Dispose();
			}
			catch(TelveBex.Utility.VelteviaException velteviaEx)
			{
				velteviaEx.TraceError();
			}
			catch(System.Exception sysEx)
			{
				TelveBex.Utility.VelteviaException velteviaEx = new TelveBex.Utility.VelteviaException(sysEx);
				velteviaEx.ProcessError();
			}
		}

		private void StartWordPad()
		{
			try
			{
				Debug DebugMail = new Debug();
				// The path is wrapped in quotes so that a filename containing spaces reaches
				// WordPad as a single argument.
				string docpath = "\"" + DebugMail.Filename + "\"";
				//Start wordpad 
				Process.Start("WordPad.exe", docpath);
			}
			catch(System.Exception sysEx)
			{
				TelveBex.Utility.VelteviaException velteviaEx = new TelveBex.Utility.VelteviaException(sysEx);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}

		}

		private void SendEMail()
		{
			string supportdlgMailAddress = "support@vendor.example";
			// A non-empty vendor support address replaces the built-in default address.
			if(VendorContext.VendorSupport != "")
			{
				supportdlgMailAddress = VendorContext.VendorSupport;
			}

			string productName = GUILanguage.Instance.GetMessageString("ProductName");
			// In OEM builds the stock product name is swapped out, so it does not appear in the
			// mail subject.
			if( (TelveBex.Engine.Context.GUIContext.OEMVersion) && 
				productName == "Lornerio Veltevia Exporter")
			{
				productName = "ZBE";
			}
			// An OEM build still carrying the default address gets an empty recipient, so the mail
			// client opens with no To address.
			if( (supportdlgMailAddress == "support@vendor.example") && 
				(TelveBex.Engine.Context.GUIContext.OEMVersion) )
			{
				supportdlgMailAddress="";
			}

			string debugMailBody = "";

			Debug DebugMail = new Debug();
			StreamReader sr = null;
			try
			{

				string debugLine;

				sr = File.OpenText(DebugMail.Filename);
		
				while ((debugLine = sr.ReadLine()) != null)
				{
					// Lines are joined with %0D, the URL-encoded carriage return, so the body
					// keeps its line breaks. For example, lines "a" and "b" become "a%0Db%0D".
					debugMailBody = debugMailBody+ debugLine + "%0D";   //Debug file in the mailb body
				}
				
				
				string mailsupportDlg = "mailto:"+supportdlgMailAddress+"?subject="+productName+" v"+VelteviaContext.GetVersionString
					+" - "+VendorContext.Vendor.ToString()+" support request";
				mailsupportDlg = mailsupportDlg + "&body=" + GUILanguage.Instance.GetMessageString("msgDebugMailBody") + "%0D" + debugMailBody;		  
				// Spaces and raw newlines are encoded, and then the shell opens the mailto URI
				// with the default mail handler.
				Process.Start((mailsupportDlg).Replace(" ","%20").Replace("\n","%0D"));
			}
			catch(System.Exception sysEx)
			{
				// The error is reported with a localized message and title and is not rethrown, so
				// the OK handler still closes the form.
				TelveBex.Utility.VelteviaException velteviaEx = new TelveBex.Utility.VelteviaException(sysEx,GUILanguage.Instance.GetErrorString(9),GUILanguage.Instance.GetMessageString("titleDebugWindow"));
				velteviaEx.ProcessError();
			}
			finally
			{
				// release file handles
				if(sr!=null)
					sr.Close();
			}
		}

		private void DeleteEventCustomLog()
		{
			// The result of the message box below overwrites this default before it is tested.
			DialogResult userOptionResult = System.Windows.Forms.DialogResult.Yes;

			try
			{

				// warn the operator before proceeding
				userOptionResult = System.Windows.Forms.MessageBox.Show(GUILanguage.Instance.GetMessageString("msgConfirmDeleteEvCustLog"),
					GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), 
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);

				// roll through vendors replacement information
				if(userOptionResult == System.Windows.Forms.DialogResult.Yes)
				{
					// These are the default names. In OEM builds, each one is replaced only when
					// the vendor value is non-null and non-empty.
					string eventCustLogName = "Lornerio";
					string eventCustSource = "Exporter";

					// load detail if it exists
					if(TelveBex.Engine.Context.GUIContext.OEMVersion)
					{
						//Lornerio replace
						if(VendorContext.OEMLornerioReplace != null && 
							VendorContext.OEMLornerioReplace.ToString().Length > 0)
						{
							eventCustLogName = VendorContext.OEMLornerioReplace;
						}
						//Veltevia replace
						if(VendorContext.OEMVelteviaReplace != null && 
							VendorContext.OEMVelteviaReplace.ToString().Length > 0)
						{
							eventCustSource = VendorContext.OEMVelteviaReplace;
						}
					}

					///////////////////////////////////////////////////////////
					// Delete event custome source
					if(EventLog.SourceExists(eventCustSource))
					{
						EventLog.DeleteEventSource(eventCustSource);
					}

					if(EventLog.Exists(eventCustLogName))
					{
						EventLog.Delete(eventCustLogName);
					}
				}

			}
			catch(System.Exception sysEx)
			{
				TelveBex.Utility.VelteviaException velteviaEx = new TelveBex.Utility.VelteviaException(sysEx);
				velteviaEx.ProcessError();
				// The exception is rethrown so the OK handler catches it and leaves the dialog
				// open.
				throw velteviaEx;
			}

		}

		private void rdobtnWordpad_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		private void rdobtnEmail_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		private void rdobtnQuit_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		private void frmViewDebug_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
