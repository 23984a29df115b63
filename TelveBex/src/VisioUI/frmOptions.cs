/*
 * An options dialog, opened with a Visio application, that lets the user switch the interface
 * language, edit or reset the configuration file, view or clear the activity log, and delete HTML
 * reports. A change in the language list is applied globally at once, and the form relabels itself
 * through ReloadFormLanguage. The language ID captured in the constructor lets the Closing handler
 * put the old language back, unless OK cleared it first. The static Mode is read at load time by
 * SwitchMode and decides whether the log button and language list are usable and whether the list
 * is filled at all. Most handlers log a VelteviaException with TraceError, and wrap any other
 * exception in one and call ProcessError.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Visio = Microsoft.Office.Interop.Visio;
using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.Reporting;
using TelveBex.Reporting.HTML;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.VisioUI
{
    /// <summary>
    /// Options dialog.
    /// </summary>
    public class frmOptions : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.CheckBox chkRemoveVeltevia;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip ttOptions;
        private System.Windows.Forms.Button btnExportLog;
        /// <summary>
        /// Each form instance creates its own context objects; VelteviaContext.Language is the
        /// stored language that OK compares against and Closing restores.
        /// </summary>
        private ExportContext VelteviaContext = new ExportContext();
        private VendorContext VendorContext = new VendorContext();
        private GUIContext GuiContext = new GUIContext();
        private Button btnViewConfig;
        private Button btnResetConfig;
        private KeyPressed myKeyPressedHandler = new KeyPressed();
        private GroupBox grpbxLanguage;
        private ComboBox cbLanguageList;
        /// <summary>
        /// Visio application passed to the constructor and handed on to frmResetConfig.
        /// </summary>
        private Visio.Application ThevsoApplication;
        /// <summary>
        /// Language ID in effect when the form was built; set to null once OK accepts a changed
        /// language, which tells frmOptions_Closing not to revert.
        /// </summary>
        private string _LastLanguage;
        private Button button1;
        private Button button2;
        /// <summary>
        /// Static, so a value set through Mode holds for every later instance until set again; 0 is
        /// user mode and 1 the DisplayMode.System admin mode.
        /// </summary>
        private static int _Mode = 0;
        private Button btnClearLog;
        private Button btnClearReports;
        private GroupBox grpConfig;
        private GroupBox grpReports;
        private GroupBox gerpActivityLog;
        /// <summary>
        /// True while the language list is being filled or reselected, so the SelectedIndexChanged
        /// events raised by setting DataSource and SelectedValue neither switch the language nor
        /// call ReloadFormLanguage again.
        /// </summary>
        private bool _Loading;

        public frmOptions(Visio.Application vsoApplication)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            ThevsoApplication = vsoApplication;
            // Snapshot taken before LoadLanguageStrings relabels the controls; frmOptions_Closing
            // writes it back if the user leaves without accepting a change.
            _LastLanguage = GUILanguage.Instance.CurrentLanguageId;
            GUILanguage.Instance.LoadLanguageStrings(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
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
            this.chkRemoveVeltevia = new System.Windows.Forms.CheckBox();
            this.ttOptions = new System.Windows.Forms.ToolTip(this.components);
            this.grpbxLanguage = new System.Windows.Forms.GroupBox();
            this.cbLanguageList = new System.Windows.Forms.ComboBox();
            this.gerpActivityLog = new System.Windows.Forms.GroupBox();
            this.btnClearLog = new System.Windows.Forms.Button();
            this.btnExportLog = new System.Windows.Forms.Button();
            this.btnClearReports = new System.Windows.Forms.Button();
            this.btnResetConfig = new System.Windows.Forms.Button();
            this.btnViewConfig = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.grpConfig = new System.Windows.Forms.GroupBox();
            this.grpReports = new System.Windows.Forms.GroupBox();
            this.grpbxLanguage.SuspendLayout();
            this.gerpActivityLog.SuspendLayout();
            this.grpConfig.SuspendLayout();
            this.grpReports.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnHelp
            // 
            this.btnHelp.AccessibleDescription = "Help";
            this.btnHelp.AccessibleName = "Help";
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Location = new System.Drawing.Point(320, 312);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(100, 24);
            this.btnHelp.TabIndex = 8;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleDescription = "Cancel";
            this.btnCancel.AccessibleName = "Cancel";
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(204, 312);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 24);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.AccessibleDescription = "OK";
            this.btnOK.AccessibleName = "OK";
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(88, 313);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // chkRemoveVeltevia
            // 
            this.chkRemoveVeltevia.AccessibleDescription = "Remove Veltevia from Visio  menu bar";
            this.chkRemoveVeltevia.AccessibleName = "Remove Veltevia from Visio  menu bar";
            this.chkRemoveVeltevia.Enabled = false;
            this.chkRemoveVeltevia.Location = new System.Drawing.Point(192, 296);
            this.chkRemoveVeltevia.Name = "chkRemoveVeltevia";
            this.chkRemoveVeltevia.Size = new System.Drawing.Size(128, 32);
            this.chkRemoveVeltevia.TabIndex = 7;
            this.chkRemoveVeltevia.Text = "&Remove Veltevia from Visio  menu bar";
            this.chkRemoveVeltevia.Visible = false;
            // 
            // grpbxLanguage
            // 
            this.grpbxLanguage.Controls.Add(this.cbLanguageList);
            this.grpbxLanguage.Location = new System.Drawing.Point(10, 8);
            this.grpbxLanguage.Name = "grpbxLanguage";
            this.grpbxLanguage.Size = new System.Drawing.Size(416, 56);
            this.grpbxLanguage.TabIndex = 12;
            this.grpbxLanguage.TabStop = false;
            this.grpbxLanguage.Text = "Language";
            // 
            // cbLanguageList
            // 
            this.cbLanguageList.DisplayMember = "English";
            this.cbLanguageList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguageList.Location = new System.Drawing.Point(8, 24);
            this.cbLanguageList.Name = "cbLanguageList";
            this.cbLanguageList.Size = new System.Drawing.Size(400, 21);
            this.cbLanguageList.TabIndex = 0;
            this.cbLanguageList.SelectedIndexChanged += new System.EventHandler(this.cbLanguageList_SelectedIndexChanged);
            // 
            // gerpActivityLog
            // 
            this.gerpActivityLog.Controls.Add(this.btnClearLog);
            this.gerpActivityLog.Controls.Add(this.btnExportLog);
            this.gerpActivityLog.Location = new System.Drawing.Point(10, 160);
            this.gerpActivityLog.Name = "gerpActivityLog";
            this.gerpActivityLog.Size = new System.Drawing.Size(416, 80);
            this.gerpActivityLog.TabIndex = 14;
            this.gerpActivityLog.TabStop = false;
            this.gerpActivityLog.Text = "Activity Log";
            // 
            // btnClearLog
            // 
            this.btnClearLog.Location = new System.Drawing.Point(8, 48);
            this.btnClearLog.Name = "btnClearLog";
            this.btnClearLog.Size = new System.Drawing.Size(400, 24);
            this.btnClearLog.TabIndex = 16;
            this.btnClearLog.Text = "Clear Log File";
            this.btnClearLog.Click += new System.EventHandler(this.btnClearLog_Click);
            // 
            // btnExportLog
            // 
            this.btnExportLog.Location = new System.Drawing.Point(8, 16);
            this.btnExportLog.Name = "btnExportLog";
            this.btnExportLog.Size = new System.Drawing.Size(400, 24);
            this.btnExportLog.TabIndex = 13;
            this.btnExportLog.Text = "View Activity Log";
            this.btnExportLog.Click += new System.EventHandler(this.btnExportLog_Click);
            // 
            // btnClearReports
            // 
            this.btnClearReports.Location = new System.Drawing.Point(8, 16);
            this.btnClearReports.Name = "btnClearReports";
            this.btnClearReports.Size = new System.Drawing.Size(400, 24);
            this.btnClearReports.TabIndex = 17;
            this.btnClearReports.Text = "Delete Reports";
            this.btnClearReports.Click += new System.EventHandler(this.btnClearReports_Click);
            // 
            // btnResetConfig
            // 
            this.btnResetConfig.Location = new System.Drawing.Point(8, 16);
            this.btnResetConfig.Name = "btnResetConfig";
            this.btnResetConfig.Size = new System.Drawing.Size(400, 24);
            this.btnResetConfig.TabIndex = 15;
            this.btnResetConfig.Text = "Reset Configuration";
            this.btnResetConfig.Click += new System.EventHandler(this.btnResetConfig_Click);
            // 
            // btnViewConfig
            // 
            this.btnViewConfig.Location = new System.Drawing.Point(8, 48);
            this.btnViewConfig.Name = "btnViewConfig";
            this.btnViewConfig.Size = new System.Drawing.Size(400, 24);
            this.btnViewConfig.TabIndex = 14;
            this.btnViewConfig.Text = "Edit Configuration";
            this.btnViewConfig.Click += new System.EventHandler(this.btnViewConfig_Click);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(0, 312);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 24);
            this.button1.TabIndex = 15;
            this.button1.Text = "Check IDS";
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.Location = new System.Drawing.Point(40, 312);
            this.button2.Name = "button2";
            this.button2.TabIndex = 16;
            this.button2.Text = "Lang Diffs";
            this.button2.Visible = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // grpConfig
            // 
            this.grpConfig.Controls.Add(this.btnResetConfig);
            this.grpConfig.Controls.Add(this.btnViewConfig);
            this.grpConfig.Location = new System.Drawing.Point(10, 72);
            this.grpConfig.Name = "grpConfig";
            this.grpConfig.Size = new System.Drawing.Size(416, 80);
            this.grpConfig.TabIndex = 17;
            this.grpConfig.TabStop = false;
            this.grpConfig.Text = "Configuration";
            // 
            // grpReports
            // 
            this.grpReports.Controls.Add(this.btnClearReports);
            this.grpReports.Location = new System.Drawing.Point(10, 248);
            this.grpReports.Name = "grpReports";
            this.grpReports.Size = new System.Drawing.Size(416, 48);
            this.grpReports.TabIndex = 18;
            this.grpReports.TabStop = false;
            this.grpReports.Text = "Reports";
            // 
            // frmOptions
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(434, 348);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.grpReports);
            this.Controls.Add(this.grpConfig);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.gerpActivityLog);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.grpbxLanguage);
            this.Controls.Add(this.chkRemoveVeltevia);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmOptions";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "  Options";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmOptions_Closing);
            this.Load += new System.EventHandler(this.frmVelteviaConfigure_Load);
            this.grpbxLanguage.ResumeLayout(false);
            this.gerpActivityLog.ResumeLayout(false);
            this.grpConfig.ResumeLayout(false);
            this.grpReports.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Private Methods

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closing raises frmOptions_Closing, which restores _LastLanguage, so Cancel undoes
            // any language picked in the list.
            Close();
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Only a language that differs from the starting one is kept: the menu is
                // retranslated and _LastLanguage is cleared so Closing leaves the new value alone.
                // If VelteviaContext.Language still equals the starting ID, _LastLanguage stays
                // set and Closing writes it back to both GUILanguage and VelteviaContext.
                if (_LastLanguage != null && _LastLanguage != VelteviaContext.Language)
                {
                    // Repopulate the Veltevia menu with the new translations
                    CreateMenu.LoadMenuTranslations();
                    _LastLanguage = null;
                }
                this.Close();
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            try
            {
                string HelpFile = ExportContext.GetHelpFile;
                // The third argument selects the Options section of the administration page inside
                // the help file.
                Help.ShowHelp(this, HelpFile, "administration.html#Options");
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }

        private void frmVelteviaConfigure_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Both extra buttons are hidden again on every load, whatever the designer set.
                button1.Visible = false;
                button2.Visible = false;

                // SwitchMode runs first so that, in user mode, the checks below can still disable
                // the log button and language list after SwitchMode enabled them; in admin mode
                // the list is never filled.
                SwitchMode(_Mode);
                if (_Mode == 0)
                {
                    // The View Activity Log button is usable only while VelteviaContext.HistoryLog
                    // is on.
                    if (!VelteviaContext.HistoryLog)
                    {
                        this.btnExportLog.Enabled = false;
                    }

                    cbLanguageList.Enabled = GuiContext.Languages;
                    
                    DataTable langList;
                    _Loading = true;
                    langList = GUILanguage.Instance.GetListSource("listLanguages");
                    // to fix issue with languages being out of order we'll sort by value asc
                    // therefore this will always show the languages in alphabetical order.
                    langList.DefaultView.Sort = "value ASC";
                    // Binding to the DefaultView rather than the table makes the combo box show
                    // the sorted order.
                    cbLanguageList.DataSource = langList.DefaultView;
                    // ValueMember holds the language ID compared with VelteviaContext.Language, and
                    // DisplayMember is the shown name.
                    cbLanguageList.ValueMember = "name";
                    cbLanguageList.DisplayMember = "value";
                    if (!(cbLanguageList.DataSource == null))
                    {
                        if (GuiContext.Languages)
                        {
                            cbLanguageList.SelectedValue = VelteviaContext.Language;
                        }
                        else
                        {
                            // With language choice disabled, the list shows a fixed ID, and
                            // VelteviaContext.Language is left as it was.
                            cbLanguageList.SelectedValue = (1033).ToString();
                        }
                    }
                    _Loading = false;
                }
            }
            catch (VelteviaException Byzioexception)
            {
                // Any failure while loading closes the form instead of showing it.
                Byzioexception.TraceError();
                this.Close();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
                this.Close();
            }
        }

        /// <summary>
        /// Relabels the form in the current GUILanguage and rebuilds the language list, since its
        /// display names come from the new language; _Loading keeps the rebuild from re-entering
        /// cbLanguageList_SelectedIndexChanged. Unlike the event handlers, it rethrows after
        /// logging so the caller's catch sees the error.
        /// </summary>
        public void ReloadFormLanguage()
        {
            try
            {
                _Loading = true;
                GUILanguage.Instance.LoadLanguageStrings(this);
                // repopulate the list
                var langList = GUILanguage.Instance.GetListSource("listLanguages");
                // to fix issue with languages being out of order we'll sort by value asc
                // therefore this will always show the languages in alphabetical order.
                langList.DefaultView.Sort = "value ASC";
                cbLanguageList.DataSource = langList.DefaultView;
                cbLanguageList.ValueMember = "name";
                cbLanguageList.DisplayMember = "value";
                if (!(cbLanguageList.DataSource == null))
                {
                    // Reselects the stored language rather than CurrentLanguageId; the two match
                    // after the change handler when language choice is enabled.
                    cbLanguageList.SelectedValue = VelteviaContext.Language;
                }

                _Loading = false;
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
                throw Byzioexception;
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
                throw newException;
            }
        }

        private void btnExportLog_Click(object sender, System.EventArgs e)
        {
            try
            {
                ExportLog myLog = new ExportLog();
                myLog.ShowLog();
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }

        private void btnViewConfig_Click(object sender, System.EventArgs e)
        {
            try
            {
                string messageString = GUILanguage.Instance.GetMessageString("msgThisCouldCause");
                if (DialogResult.Yes == MessageBox.Show(messageString, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    // The full path is wrapped in quotes so a path containing spaces reaches the
                    // editor as a single argument.
                    string configFileName = "\"" + Path.GetFullPath(ExportContext.GetInstallDirectory + ExportContext.ConfigFile) + "\"";
                    // Process.Start does not wait for the editor, so the flag below is set whether
                    // or not the file is actually changed. Unix has no WordPad; the system's opener
                    // takes its place.
                    Process.Start(new ProcessStartInfo(Environment.OSVersion.Platform == PlatformID.Unix ? "xdg-open" : "WordPad.exe", configFileName));
                    CreateMenu.Global.MainConfigFileChanged = true;
                    MessageBox.Show(GUILanguage.Instance.GetMessageString("msgIfYouMake"), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }

        private void btnResetConfig_Click(object sender, EventArgs e)
        {
            try
            {
                if (DialogResult.Yes == MessageBox.Show(GUILanguage.Instance.GetMessageString("msgResetSettings"), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Information))
                {

                    // The using block disposes the reset dialog once its modal run ends; passing
                    // this makes the options form its owner.
                    using (frmResetConfig dialog = new frmResetConfig(ThevsoApplication))
                    {
                        dialog.ShowDialog(this);
                    }
                }
            }
            catch (VelteviaException existing_sheets)
            {
                existing_sheets.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }


        /// <summary>
        /// Builds an xcopy-style argument string with the install directory prefixed to both parts
        /// and each path quoted. For parts "a" and "b" and install directory D it returns ` /y/r/c
        /// "Da" "Db"`; no separator is inserted between the directory and either part.
        /// </summary>
        private string MakeXCopyCmd(string StringPart1, string StringPart2)
        {
            try
            {
                var myCmd = new StringBuilder();
                myCmd.Append(" /y/r/c ");
                myCmd.Append("\"" + ExportContext.GetInstallDirectory.ToString());
                myCmd.Append(StringPart1 + "\"");
                myCmd.Append(" \"" + ExportContext.GetInstallDirectory.ToString());
                myCmd.Append(StringPart2 + "\"");
                return myCmd.ToString();
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
                throw Byzioexception;
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
                throw newException;
            }
        }

        private void cbLanguageList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Load and ReloadFormLanguage set _Loading while they assign DataSource and
                // SelectedValue, which raise this event.
                if (!_Loading)
                {
                    // The language is switched globally at once, but it is only stored in
                    // VelteviaContext when language choice is enabled. Closing still reverts both
                    // unless OK was pressed.
                    GUILanguage.Instance.CurrentLanguageId = cbLanguageList.SelectedValue.ToString();
                    if (GuiContext.Languages)
                    {
                        VelteviaContext.Language = GUILanguage.Instance.CurrentLanguageId;
                    }

                    // Relabels the form straight away in the newly chosen language.
                    ReloadFormLanguage();
                }
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Creates an HTML mapping report through its HtmlReportBase type.
                HtmlReportBase myBaseReport = new HtmlMappingReport();
                myBaseReport.CreateReport();
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }

        /// <summary>
        /// Write-only; set it before the form is shown, because it is read only in
        /// frmVelteviaConfigure_Load.
        /// </summary>
        public static int Mode
        {
            set
            {
                _Mode = value;
            }
        }

        /// <summary>
        /// Values for Mode: System is the admin mode (1) used when no configuration is loaded.
        /// </summary>
        public enum DisplayMode { System = 1 }

        /// <summary>
        /// Values other than 0 and 1 change nothing, leaving both controls in their designer
        /// states.
        /// </summary>
        private void SwitchMode(int Mode)
        {
            switch (Mode)
            {
                case 0: // User Mode
                    {
                        btnExportLog.Enabled = true;
                        cbLanguageList.Enabled = true;
                        break;
                    }

                case 1: // Admin Mode
                    {
                        btnExportLog.Enabled = false;
                        cbLanguageList.Enabled = false;
                        break;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Runs for OK, Cancel and the title-bar close alike. While _LastLanguage is still set, it
        /// rewrites both GUILanguage and VelteviaContext to the starting ID, even when nothing
        /// changed.
        /// </summary>
        private void frmOptions_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Check if the language has changed. If it has restore the old value
                if (_LastLanguage != null)
                {
                    GUILanguage.Instance.CurrentLanguageId = _LastLanguage;
                    VelteviaContext.Language = _LastLanguage;
                }
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }

        private void button1_Click_1(object sender, EventArgs e)
        {
            try
            {
                DataShapes checkShape = new DataShapes();
                // The ID check and save run only when Initialize returns true for the shape file;
                // its path is the data directory joined directly with VendorContext.ShapeFile.
                if (checkShape.Initialize(ExportContext.GetDataDirectory + VendorContext.ShapeFile, true))
                {
                    checkShape.CheckAttributeIds();
                    checkShape.SaveShapeDataDocument();
                }
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                // Compare language file
                GUILanguage.Instance.ShowDifferences("1033", "1031");
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }

        private void btnClearLog_Click(object sender, EventArgs e)
        {
            try
            {
                ExportLog myLog = new ExportLog();
                myLog.ClearLog();
            }
            catch (VelteviaException Byzioexception)
            {
                Byzioexception.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException newException = new VelteviaException(error);
                newException.ProcessError();
            }
        }

        private void btnClearReports_Click(object sender, EventArgs e)
        {
            // Only the top level of the reports directory is searched, and only files matching
            // *.html are deleted.
            var pathString = ExportContext.GetReportsDirectory;
            var fileName = @"*.html";
            // The confirmation is asked only when the directory exists; if it is missing, the
            // button does nothing.
            if ((Directory.Exists(pathString)) && (MessageBox.Show(GUILanguage.Instance.GetMessageString("msgDeleteReports"),
                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) ==
                DialogResult.Yes))
            {
                // Only the deletion is guarded; an error on one file ends the loop and leaves the
                // remaining files in place.
                try
                {
                    var filePaths = Directory.GetFiles(pathString, fileName);
                    foreach (var pathName in filePaths)
                    {
                        File.Delete(pathName);
                    }
                }
                catch (VelteviaException Byzioexception)
                {
                    Byzioexception.TraceError();
                }
                catch (Exception error)
                {
                    var newException = new VelteviaException(error);
                    newException.ProcessError();
                }
            }
        }

    }
}
