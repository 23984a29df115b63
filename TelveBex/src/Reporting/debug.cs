/*
 * Builds and extends a plain-text diagnostic report named Debug.txt in the install directory.
 * StartDebugFile recreates the file and writes a header covering the product, version, machine,
 * OS, .NET, Visio, run flags, license flags and user details, and it records the path in the
 * static mFile that all later writes use. Lines can then be added one open-write-close at a time
 * through WriteDebugFile or AppendLineDebugFile. They can also be added as a batch through
 * OpenDebugFile, several WriteLineDebugFile calls and CloseDebugFile, which share the static
 * writer srDebug. Every write method catches its own exceptions and reports them with
 * ProcessError(false) instead of rethrowing.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using Microsoft.Office.Interop.Visio;
using TelveBex.Engine.Context;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Reporting
{
    /// <summary>
    /// Writes the debug report file.
    /// </summary>
    public class Debug
    {
        #region " Private Members "
        /// <summary>
        /// Static, so a batch opened on one Debug instance can be written and closed through
        /// another.
        /// </summary>
        private static StreamWriter srDebug;
        /// <summary>
        /// Empty until StartDebugFile sets it. Appending with the empty path fails inside
        /// File.AppendText, and the catch blocks report that failure.
        /// </summary>
        private static string mFile = "";
        #endregion

        #region " Protected Constructs "
        protected Application TheApplication = null;
        protected Documents DocCollection = null;
        protected Pages PageCollection = null;
        protected Document TheCurrentDoc = null;
        protected Page TheActivePage = null;
        #endregion

        #region " Private Constructs "
        private ExportContext VelteviaContext = new ExportContext();
        private VendorContext VendorContext = new VendorContext();
        #endregion

        public Debug()
        {
        }

        /// <summary>
        /// Reads the active document and active page through the Application reached from the
        /// Documents collection. The page list comes from that active document.
        /// </summary>
        public void SetVars(Application vsoApplication)
        {
            // Initialize the document references with the current drawing
            TheApplication = vsoApplication;
            DocCollection = TheApplication.Documents;
            TheCurrentDoc = DocCollection.Application.ActiveDocument;
            PageCollection = TheCurrentDoc.Pages;
            TheActivePage = DocCollection.Application.ActivePage;
        }

        /// <summary>
        /// Overwrites any earlier report, since File.CreateText truncates an existing file. The
        /// vsoApplication argument sets TheApplication, but the Visio version lines read the
        /// application held by VelteviaContext.
        /// </summary>
        public void StartDebugFile(Application vsoApplication)
        {
            StreamWriter outFile = null;

            try
            {
                OSInfo OSInformation = new OSInfo();
                NETInfo ENInformation = new NETInfo();
                // Built from the application held by the export context. The vsoApplication
                // argument is assigned only on the next line.
                VisioInfo VIInformation = new VisioInfo(VelteviaContext.vsoApplication);
                TheApplication = vsoApplication;
                // Set before the file is created, so Filename and the append methods use this path
                // even if a later header line fails.
                mFile = ExportContext.GetInstallDirectory + "Debug.txt";

                string strAppName = GUILanguage.Instance.GetMessageString("ProductName");

                // Check for OEM
                if (TelveBex.Engine.Context.GUIContext.OEMVersion && strAppName == "Lornerio Veltevia Exporter") { strAppName = "ZBE"; }

                outFile = File.CreateText(mFile);
                outFile.WriteLine("+-+ Debug Report File ");
                outFile.WriteLine("+-+ Created by the " + strAppName + " v" + VelteviaContext.GetVersionString.ToString());
                outFile.WriteLine("+-+ File Created " + DateTime.Now.ToString("f"));
                outFile.WriteLine("+-+ Machine " + GetMachineName());
                // OSVersion is read from the OSInfo type itself, while CheckOS is called on the
                // instance built above.
                outFile.WriteLine("+-+ OS version " + OSInfo.OSVersion + ", " + OSInformation.CheckOS());
                outFile.WriteLine("+-+ .NET version " + ENInformation.Version() + ", " + ENInformation.CheckNETVersion());
                outFile.WriteLine("+-+ Visio version " + VIInformation.GetVisioVersion() + ", " + VIInformation.CheckVisioVersion());
                outFile.WriteLine("+-+ Can Run, Should Run: " + VelteviaContext.ProductCanRun + ", " + VelteviaContext.ProductShouldRun);
                
                // License Information
                outFile.WriteLine("+-+ License Information " );
                outFile.WriteLine("+-+ Activated " + Connect.SoftSecurity.bIsActivated);
                outFile.WriteLine("+-+ Expired " + Connect.SoftSecurity.bExpired);
                outFile.WriteLine("+-+ Deactivated " + Connect.SoftSecurity.bDeactivated);
                outFile.WriteLine("+-+ Recovered " + Connect.SoftSecurity.bRecovered );

                // GetUserInformation already ends each line with CRLF. The user block is therefore
                // followed by an empty line, and the next WriteLine adds a second one.
                outFile.WriteLine("+-+ User Information " + "\r\n" + GetUserInformation());

                outFile.WriteLine("");
                outFile.Flush(); //Flush is used to clear the write buffer and send it to the writer object.
                outFile.Close();

            }
            catch (TelveBex.Utility.VelteviaException VelteviaErr)
            {
                // A VelteviaException is only traced here and not rethrown, so a failed report never
                // stops the caller.
                VelteviaErr.TraceError(false);
            }
            catch (Exception Err)
            {
                // Errors other than VelteviaException are wrapped with a localized error string
                // and the debug window title, then processed without rethrowing.
                VelteviaException VelteviaErr = new VelteviaException(Err, GUILanguage.Instance.GetErrorString(19), GUILanguage.Instance.GetMessageString("titleDebugWindow"));
                VelteviaErr.ProcessError(false);
            }
            finally
            {
                if (outFile != null) outFile.Close(); //This is done in case the writer is still open after an error.
            }
        }

        /// <summary>
        /// Opens the file for each call, so it works without OpenDebugFile, but it still needs
        /// StartDebugFile to have set mFile.
        /// </summary>
        public void WriteDebugFile(string InText)
        {
            try
            {
                //This opens or appends to a textFile already in place.
                StreamWriter outFile = File.AppendText(mFile);
                outFile.WriteLine(InText);
                outFile.Flush();
                outFile.Close(); //The outFile object is closed after the Flush.
            }
            catch (Exception Err)
            {
                VelteviaException VelteviaErr = new VelteviaException(Err, GUILanguage.Instance.GetErrorString(19), GUILanguage.Instance.GetMessageString("titleDebugWindow"));
                VelteviaErr.ProcessError(false);
            }
        }

        /// <summary>
        /// Assigns the shared srDebug. WriteLineDebugFile and CloseDebugFile act on whichever
        /// writer was opened last.
        /// </summary>
        public void OpenDebugFile()
        {
            try
            {
                srDebug = File.AppendText(mFile);
            }
            catch (Exception Err)
            {
                VelteviaException VelteviaErr = new VelteviaException(Err, GUILanguage.Instance.GetErrorString(19), GUILanguage.Instance.GetMessageString("titleDebugWindow"));
                VelteviaErr.ProcessError(false);
            }
        }

        /// <summary>
        /// When no writer was ever opened, srDebug is null. The resulting exception is caught and
        /// reported like any other write failure.
        /// </summary>
        public void CloseDebugFile()
        {
            try
            {
                srDebug.Flush();
                srDebug.Close();
            }
            catch (Exception Err)
            {
                VelteviaException VelteviaErr = new VelteviaException(Err, GUILanguage.Instance.GetErrorString(19), GUILanguage.Instance.GetMessageString("titleDebugWindow"));
                VelteviaErr.ProcessError(false);
            }
        }

        /// <summary>
        /// Writes only to the writer left open by OpenDebugFile, so the line may not reach the file
        /// until CloseDebugFile flushes it.
        /// </summary>
        public void WriteLineDebugFile(string InText)
        {
            try
            {
                srDebug.WriteLine(InText);
            }
            catch (Exception Err)
            {
                VelteviaException VelteviaErr = new VelteviaException(Err, GUILanguage.Instance.GetErrorString(19), GUILanguage.Instance.GetMessageString("titleDebugWindow"));
                VelteviaErr.ProcessError(false);
            }
        }

        /// <summary>
        /// Runs a full open, write and close on the shared srDebug. This replaces any writer a
        /// caller opened for a batch and leaves srDebug pointing at a closed writer.
        /// </summary>
        public void AppendLineDebugFile(string InText)
        {
            try
            {
                OpenDebugFile();
                srDebug.WriteLine(InText);
                CloseDebugFile();
            }
            catch (Exception Err)
            {
                VelteviaException VelteviaErr = new VelteviaException(Err, GUILanguage.Instance.GetErrorString(19), GUILanguage.Instance.GetMessageString("titleDebugWindow"));
                VelteviaErr.ProcessError(false);
            }
        }

        /// <summary>
        /// Uses WriteLineDebugFile, so it belongs between OpenDebugFile and CloseDebugFile. The
        /// shape file path is the data directory joined to ShapeFile, and the mapping files are
        /// written as stored.
        /// </summary>
        public void WriteFileNames()
        {
            WriteLineDebugFile("-> Send Shapes File        " + (ExportContext.GetDataDirectory + VendorContext.ShapeFile).ToString());
            WriteLineDebugFile("-> Send Mapping In File    " + VendorContext.MappingInFile.ToString());
            WriteLineDebugFile("-> Send Mapping Out File   " + VendorContext.MappingOutFile.ToString());
        }

        /// <summary>
        /// Read-only view of the static path, empty until StartDebugFile runs.
        /// </summary>
        public string Filename
        {
            get
            {
                return mFile;
            }
        }

        public string GetOSVersion()
        {
            return Environment.OSVersion.ToString();
        }

        /// <summary>
        /// Uses the application held by the export context, not TheApplication set by SetVars or
        /// StartDebugFile.
        /// </summary>
        public string GetVisioVersion()
        {
            VisioInfo VIInformation = new VisioInfo(VelteviaContext.vsoApplication);
            return VIInformation.GetVisioVersion();
        }

        public string GetENVersion()
        {
            return Environment.Version.ToString();
        }

        private string GetMachineName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// Each line is indented nine spaces and ends in CRLF. This makes the block line up under
        /// the "User Information" header line.
        /// </summary>
        private string GetUserInformation()
        {
            string strUserInfo = "";
            strUserInfo = "         Domain Name: " + Environment.UserDomainName + "\r\n";
            strUserInfo = strUserInfo + "         User Name:   " + Environment.UserName + "\r\n";
            return strUserInfo;
        }

    }
}
