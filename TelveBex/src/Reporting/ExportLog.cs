/*
 * Records export and import activity in a plain-text history log in the reports directory, and
 * lets the user open or clear that log. UpdateLog builds a timestamped entry for one activity and
 * passes it to WriteLogFile. WriteLogFile adds a header when the log file is absent, then hands
 * each piece of text to WriteReport, which appends it. The error text and the two report names sit
 * in static fields, so every ExportLog instance reads and writes the same values. Callers set them
 * before UpdateLog runs, and ClearErrors resets some of them afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TelveBex.Engine.Context;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Reporting
{
    /// <summary>
    /// Writes the export and import history log.
    /// </summary>
    public class ExportLog
    {
        #region " Private Members "
        /// <summary>
        /// Static, so text stored through one instance's Errors appears in the next entry written
        /// by any instance until ClearErrors empties it.
        /// </summary>
        private static string mErrors = "";
        /// <summary>
        /// The default "none" appears in the entry's export file name line when no report name was
        /// set.
        /// </summary>
        private static string mExportReportName = "none";
        private static string mImportReportName = "none";
        #endregion

        #region " Private Constructs "
        private ExportContext VelteviaContext = new ExportContext();
        private VendorContext VendorContext = new VendorContext();
        #endregion

        #region " Constants & Definitions "
        public enum enumActivityType { Export, Import }
        /// <summary>
        /// Joined to the reports directory by plain string concatenation, with no separator added
        /// between them.
        /// </summary>
        private string LogFileName = "ExportLog.txt";
        #endregion

        public ExportLog()
        {
        }

        /// <summary>
        /// Nothing is written unless the export context's HistoryLog flag is set. An entry is the
        /// date and result on one line, then four indented label lines built from localized message
        /// strings.
        /// </summary>
        public void UpdateLog(enumActivityType enumType)
        {
            try
            {
                if (VelteviaContext.HistoryLog)
                {
                    StringWriter strWriter = new StringWriter();

                    // Write, not WriteLine, so the result written by the chosen case lands on this
                    // same line after two spaces, as in "<short date and time>  <result>".
                    strWriter.Write(DateTime.Now.ToString("g"));

                    // Any value other than Export or Import matches no case, so the entry holds
                    // only the timestamp.
                    switch (enumType)
                    {
                        case enumActivityType.Export:

                            strWriter.WriteLine("  " + VelteviaContext.ExportResult.ToString());
                            strWriter.WriteLine("   " + GUILanguage.Instance.GetMessageString("msgActivityType") + ": " + GUILanguage.Instance.GetMessageString("Export"));
                            strWriter.WriteLine("   " + GUILanguage.Instance.GetMessageString("Visio") + " " + GUILanguage.Instance.GetMessageString("FileName") + ": " + VelteviaContext.CurrentVisioFile.ToString());
                            strWriter.WriteLine("   " + GUILanguage.Instance.GetMessageString("Mapping") + " " + GUILanguage.Instance.GetMessageString("FileName") + ": " + VendorContext.MappingOutFile.ToString());
                            strWriter.WriteLine("   " + GUILanguage.Instance.GetMessageString("Export") + " " + GUILanguage.Instance.GetMessageString("FileName") + ": " + ExportReportName.ToString());

                            break;

                        case enumActivityType.Import:

                            strWriter.WriteLine("  " + VelteviaContext.ImportResult.ToString());
                            strWriter.WriteLine("   " + GUILanguage.Instance.GetMessageString("msgActivityType") + ": " + GUILanguage.Instance.GetMessageString("Import"));
                            strWriter.WriteLine("   " + GUILanguage.Instance.GetMessageString("msgSource") + " " + GUILanguage.Instance.GetMessageString("FileName") + ": " + VelteviaContext.CurrentImportFile.ToString());
                            strWriter.WriteLine("   " + GUILanguage.Instance.GetMessageString("Mapping") + " " + GUILanguage.Instance.GetMessageString("FileName") + ": " + VendorContext.MappingInFile.ToString());
                            strWriter.WriteLine("   " + GUILanguage.Instance.GetMessageString("Import") + " " + GUILanguage.Instance.GetMessageString("FileName") + ": " + ImportReportName.ToString());

                            break;
                    }

                    // Each WriteLogFile call checks for the file again. On a first entry, only
                    // this call writes the header, and the error text goes below the entry.
                    WriteLogFile(strWriter.ToString());

                    // Stored errors are appended as a separate block after the entry. They stay in
                    // place until ClearErrors runs, so an entry written later repeats them.
                    if (Errors != "") { WriteLogFile(Errors.ToString());  }
                }
            }
            catch (TelveBex.Utility.VelteviaException VelteviaErr)
            {
                VelteviaErr.TraceError();
                throw VelteviaErr;
            }
            catch (Exception Err)
            {
                VelteviaException VelteviaErr = new VelteviaException(Err);
                VelteviaErr.ProcessError();
                throw VelteviaErr;
            }
        }

        private void WriteLogFile(string InText)
        {
            try
            {
                 
                // The second argument is passed as false here, and also where ClearLog checks for
                // the file.
                if (!Utilities.CheckForFile(ExportContext.GetReportsDirectory + LogFileName, false))
                {
                    WriteReport(GUILanguage.Instance.GetMessageString("msgCopyRight"));
                    WriteReport(" ");
                }

                WriteReport(InText);

            }
            catch (TelveBex.Utility.VelteviaException VelteviaErr)
            {
                VelteviaErr.TraceError();
                throw VelteviaErr;
            }
            catch (Exception Err)
            {
                VelteviaException VelteviaErr = new VelteviaException(Err);
                VelteviaErr.ProcessError();
                throw VelteviaErr;
            }
        }

        /// <summary>
        /// Opens the log for appending, which creates it if absent, writes one line and closes it
        /// again.
        /// </summary>
        private void WriteReport(string InText)
        {
            StreamWriter outFile = null;

            try
            {
                outFile = File.AppendText(ExportContext.GetReportsDirectory + LogFileName);
                outFile.WriteLine(InText);
            }
            catch (Exception Err)
            {
                // Processed but not rethrown, so a failed write does not reach UpdateLog or
                // ClearLog as an exception. The message is formatted with the log file name.
                VelteviaException VelteviaErr = new VelteviaException(Err, string.Format(GUILanguage.Instance.GetMessageString("msgLogFileError"), this.LogFileName), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                VelteviaErr.ProcessError();
            }
            finally
            {
                // Runs whether or not the write succeeded, so a partly opened file is released.
                if (outFile != null) outFile.Close();
            }
        }

        public void ShowLog()
        {
            try
            {
                Debug ShowLogFile = new Debug();
                // The path is quoted so a reports directory with spaces reaches WordPad as one
                // argument. Unix has no WordPad; the system's opener takes its place.
                string strFile = "\"" + Path.GetFullPath(ExportContext.GetReportsDirectory + LogFileName) + "\"";
                // The viewer is started as its own process, so this returns without waiting for it
                // to close.
                System.Diagnostics.Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? "xdg-open" : "WordPad.exe", strFile);
            }
            catch (Exception Err)
            {
                VelteviaException VelteviaErr = new VelteviaException(Err);
                VelteviaErr.ProcessError();
                throw VelteviaErr;
            }
        }

        /// <summary>
        /// Resets the error text and the export report name. ImportReportName keeps its value.
        /// </summary>
        public void ClearErrors()
        {
            Errors = "";
            ExportReportName = "none";
        }

        /// <summary>
        /// Nothing happens and no prompt appears when the log file is absent. When the user answers
        /// Yes, the file is deleted and recreated with only the header and an empty line.
        /// </summary>
        public void ClearLog()
        {
            string strFile = ExportContext.GetReportsDirectory + LogFileName;

            if (Utilities.CheckForFile(strFile, false))
            {
                if (MessageBox.Show(GUILanguage.Instance.GetMessageString("msgClearLog"), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    try
                    {
                        File.Delete(strFile);
                        WriteLogFile(string.Empty);
                    }
                    catch (Exception Err)
                    {
                        // Failures are reported through ProcessError but not rethrown to the
                        // caller.
                        VelteviaException VelteviaErr = new VelteviaException(Err);
                        VelteviaErr.ProcessError();
                    }
                }
            }
        }

        /// <summary>
        /// The getter and setter both use a static field, so the value is shared by every instance.
        /// </summary>
        public string Errors
        {
            get
            {
                return mErrors;
            }
            set
            {
                mErrors = value;
            }
        }

        /// <summary>
        /// Shared across instances through its static field. ClearErrors sets it back to "none".
        /// </summary>
        public string ExportReportName
        {
            get
            {
                return mExportReportName;
            }
            set
            {
                mExportReportName = value;
            }
        }

        /// <summary>
        /// Shared across instances through its static field. ClearErrors does not reset it, so it
        /// keeps the last value set.
        /// </summary>
        public string ImportReportName
        {
            get
            {
                return mImportReportName;
            }
            set
            {
                mImportReportName = value;
            }
        }

    }
}
