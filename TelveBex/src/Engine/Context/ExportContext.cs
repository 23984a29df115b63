/*
 * Keeps the program's settings, folder paths and imported process XML in static state that every
 * ExportContext instance shares. SetAppConfig loads Config.xml from the assembly's folder through
 * the property setters and then clears the change flag. Setters that mark a change let SaveConfig
 * rewrite the file later. Imported documents are stored by key with AddImportedFileToCollection.
 * PreparePaths then fixes the element-name prefixes for that document, and the GetOriginal and
 * Get...Children methods build XPath queries from those prefixes. Helpers also check or clear
 * read-only attributes on the config files and folders, hand out rising IDs and keep a short list
 * of recent attribute values.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Text;

using Microsoft.Office.Interop.Visio;

using TelveBex.Reporting;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Engine.Context
{
	/// <summary>
	/// Summary description for ExportContext.
	/// </summary>
    public class ExportContext
    {
        #region Configuration File Settings
        /// <summary>
        /// Every setting here is static, so all ExportContext instances share one set of values.
        /// The constructor does no work, and a new instance sees whatever was last loaded or
        /// assigned.
        /// </summary>
        private static bool mDebug = false;
        private static bool mDisplayApp = true;
        private static bool mFirstRun = false;
        private static bool mHistoryLog = false;
        private static bool mProductCanRun = false;
        private static bool mProductShouldRun = true;
        /// <summary>
        /// Change flag. Setters for persisted settings set it, and SaveConfig writes Config.xml
        /// only while it is true, clearing it after a successful write. ReadConfiguration clears it
        /// after loading, so the setter calls made while reading do not count as edits.
        /// </summary>
        private static bool mSettingChanged = false;
        private static bool mShowReport = false;
        private static bool mStartNodePresent = false;
        private static bool mStopNodePresent = false;    
        private static bool mUserLocked = false;
        /// <summary>
        /// Last ID handed out. GetUniqueID increments it before returning it, and SetUniqueID only
        /// ever raises it.
        /// </summary>
        private static int mUniqueID = 0;
        /// <summary>
        /// Joined to GetInstallDirectory both when reading and when writing the settings file, so
        /// the file always sits beside the executing assembly.
        /// </summary>
        private const string mConfigFile = "Config.xml";
        private static string mCurrentExportFile = "";
        private static string mCurrentImportFile = "";
        private static string mCurrentVendor = "Lornerio";
        private static string mCurrentVisioFile = "";
        /// <summary>
        /// These default display strings are loaded from and saved to Config.xml. Their setters do
        /// not mark the settings changed, so changing one alone does not make SaveConfig rewrite
        /// the file.
        /// </summary>
        private static string mDefaultFillColor = "ffb7c9e3";
        private static string mDefaultFontColor = "000000";
        private static string mDefaultFontName = "Arial";
        private static string mDefaultFontSize = "8";
        private static string mDefaultFontStyle = "Regular";
        /// <summary>
        /// Result text of the last export and import. It is read and set through ExportResult and
        /// ImportResult and is never written to Config.xml.
        /// </summary>
        private static string mExportResult = string.Empty;
        private static string mImportResult = string.Empty;
        private static string mHelpFile = "Help.chm";
        /// <summary>
        /// After loading, ReadConfiguration checks this value with
        /// GUILanguage.Instance.IsLCIDUIPresent. A value it rejects makes ReadConfiguration show a
        /// prompt and return false.
        /// </summary>
        private static string mLanguage = "1033";
        private static string mMultiDirection = "Horizontal";
        private static string mOSLanguageKey = "1033";    
        private static string mUnits = "US";        
        private static string mUser = "A Smart Customer";        

        /// <summary>
        /// Loaded from and saved to Config.xml, but exposed only through a getter, so only
        /// ReadConfiguration changes it.
        /// </summary>
        private static string mBPMNTemplateFile = "";
        private static bool mPassThruMaping = false;
        /// <summary>
        /// Saved under the key name RememberPrevLoc. On loading, false is passed as the fallback
        /// argument.
        /// </summary>
        private static bool mbRememberPrevLocation = true;
        private static string msPreviousExportLocation = string.Empty;
        private static string msPreviousImportLocation = string.Empty;
        /// <summary>
        /// Recent attribute values, with the most recent at index 0. The length matches
        /// mRecentListSize, and setRecentAttribute shifts entries inside this array. SaveConfig
        /// does not write these values.
        /// </summary>
        private static string[] mRecentAttribute = new string[4];
        /// <summary>
        /// Busy flags for an export and an import. ExportInProgress is an instance property and
        /// ImportInProgress a static one, but both read and write these shared fields.
        /// </summary>
        private static bool _bExportInProgress = false;
        private static bool _bImportInProgress = false;


        /// <summary>
        /// Per-instance writer that SaveConfig opens while building the file. WriteKey writes
        /// through it, so WriteKey only works while SaveConfig has it open.
        /// </summary>
        private XmlTextWriter xmlWriter;
        protected XmlDocument ConfigurationDoc;

		/// <summary>
		/// Visio application object, shared by all instances through the vsoApplication property.
		/// </summary>
		private static Microsoft.Office.Interop.Visio.Application m_vsoApplication;
        /// <summary>
        /// Imported documents, stored by key. It stays null until the first
        /// AddImportedFileToCollection call. Every lookup returns null while it is null or lacks
        /// the requested key.
        /// </summary>
        private static Hashtable _htImportedFiles;

        /// <summary>
        /// Marker for slots in the XPath templates. Each lookup appends a digit to it, giving ~^~0,
        /// ~^~1 or ~^~2, and replaces that token with the real value.
        /// </summary>
        private const string PLACEHOLDER = "~^~";

        /// <summary>
        /// Path pieces for the lookups. They start in the prefixed form, and PreparePaths rewrites
        /// all of them for the document about to be read. Because they are shared statics, the last
        /// PreparePaths call decides the form of every later query, whichever document that query
        /// uses.
        /// </summary>
        private static string sPref = "pf:";
        private static string sBeginPath = "//";
        private static string sWfProcesses = sPref + "WorkflowProcesses";
        private static string sWfProcess = sPref + "WorkflowProcess";
        private static string sActivities = sPref + "Activities";
        private static string sActivity = sPref + "Activity";       
        private static string sTransitions = sPref + "Transitions";
        private static string sTransition = sPref + "Transition";
        private static string sProcessHeader = sPref + "ProcessHeader";
        private static string sPackageHeader = sPref + "PackageHeader";
        private static string sActivitySets = sPref + "ActivitySets";
        private static string sActivitySet = sPref + "ActivitySet";

        /// <summary>
        /// Number of slots in mRecentAttribute. setRecentAttribute uses it to bound its search and
        /// its shift.
        /// </summary>
        public const int mRecentListSize = 4;
        public const string ATT_ID = "id";
        /// <summary>
        /// Prefix that GetNamespace binds to the root element's namespace URI. It must match the
        /// text PreparePaths puts into sPref, or prefixed queries will not resolve.
        /// </summary>
        public const string XML_PREFIX = "pf";
        public const string ATT_INTERNAL_ID = "InternalID";
        #endregion

        public ExportContext()
        {
        }

        #region File I/O methods

        /// <summary>
        /// Checks the worrying files to be read only.
        /// </summary>
        /// <returns></returns>
        public static bool CheckFilesReadOnly()
        {
            bool readonlyError = false;
            string installDir = GetInstallDirectory;

            // Fixed folder for an older ini file, checked alongside the install folder. If the
            // file is missing there, CheckFileReadOnly traces the error and reports false for it.
            string oldVisioDir = @"C:\Program Files\Microsoft Office\Visio11\";

            try
            {
                string configFile = installDir + mConfigFile.ToString();
                string oldVisioLornerioIniFile = oldVisioDir + "TelveBex.ini";

                // The checks are joined with ||, so once one reports read-only the later ones are
                // skipped. The result is true when any file checked so far is read-only.
                readonlyError = readonlyError || CheckFileReadOnly(configFile);
                readonlyError = readonlyError || CheckFileReadOnly(oldVisioLornerioIniFile);

                // GetDataDirectory and GetConfigurationDirectory both resolve to
                // Internal\Configuration\ under the install folder. When no earlier check has
                // returned true, that folder is scanned twice.
                readonlyError = readonlyError || CheckDirReadOnly(GetDataDirectory);
                readonlyError = readonlyError || CheckDirReadOnly(GetTransformsDirectory);
                readonlyError = readonlyError || CheckDirReadOnly(GetConfigurationDirectory);
            }
            catch (Exception e)
            {
                // Errors are traced and not rethrown. The returned flag keeps whatever the earlier
                // checks found.
                VelteviaException byE = new VelteviaException(e);
                byE.TraceError();
            }

            return readonlyError;
        }

        /// <summary>
        /// Checks to see if the file given is read only.
        /// </summary>
        /// <param name="filepath">
        /// The file to check.
        /// </param>
        /// <returns></returns>
        public static bool CheckFileReadOnly(string filepath)
        {
            try
            {
                // Masks out every bit except ReadOnly. For example, ReadOnly plus Archive leaves
                // ReadOnly and returns true, while Archive alone leaves no bits and returns false.
                FileAttributes attributes = File.GetAttributes(filepath);
                FileAttributes result = attributes & FileAttributes.ReadOnly;

                if (result == FileAttributes.ReadOnly)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // A missing or inaccessible file lands here and counts as not read-only.
                VelteviaException ByE;
                ByE = new VelteviaException(e);
                ByE.TraceError();
            }
            return false;
        }

        /// <summary>
        /// Checks each file in a directory to see if it's read only.
        /// </summary>
        /// <param name="path">
        /// The directory with files to check.
        /// </param>
        /// <returns></returns>
        public static bool CheckDirReadOnly(string path)
        {
            bool readOnlyDir = false;

            try
            {
                // GetFiles lists only the files directly in the folder, not those in subfolders. A
                // missing folder throws, the error is traced below, and the method returns false.
                DirectoryInfo dirInfo = new DirectoryInfo(@path);
                FileInfo[] files = dirInfo.GetFiles();
                foreach (FileInfo fi in files)
                {
                    // Because of the short-circuit, CheckFileReadOnly is no longer called once one
                    // file has been found read-only.
                    readOnlyDir = readOnlyDir || CheckFileReadOnly(fi.FullName);
                }
            }
            catch (Exception e)
            {
                VelteviaException ByE;
                ByE = new VelteviaException(e);
                ByE.TraceError();
            }

            return readOnlyDir;
        }

        /// <summary>
        /// Set the worrying files to be not read only.
        /// </summary>
        public static void SetFilesReadOnlyFalse()
        {
            string installDir = GetInstallDirectory;
            string oldVisioDir = @"C:\Program Files\Microsoft Office\Visio11\";
            try
            {
                string configFile = installDir + mConfigFile.ToString();
                string oldVisioLornerioIniFile = oldVisioDir + "TelveBex.ini";

                // The steps run in order inside one try. SetFileReadOnlyFalse swallows its own
                // errors, but SetDirReadOnlyFalse rethrows them, so an error in one folder skips
                // the folders after it.
                SetFileReadOnlyFalse(configFile);
                SetFileReadOnlyFalse(oldVisioLornerioIniFile);

                SetDirReadOnlyFalse(GetDataDirectory);
                SetDirReadOnlyFalse(GetTransformsDirectory);
                SetDirReadOnlyFalse(GetConfigurationDirectory);
            }
            catch (Exception e)
            {
                VelteviaException ByE;
                ByE = new VelteviaException(e);
                ByE.TraceError();
            }
        }

        /// <summary>
        /// Set read-only property of a file to false.
        /// </summary>
        /// <param name="filepath">
        /// The file name to change.
        /// </param>
        public static void SetFileReadOnlyFalse(string filepath)
        {
            try
            {
                FileAttributes attributes = File.GetAttributes(filepath);
                // XOR toggles the bit, so it is applied only after confirming the bit is set. That
                // way the call can only clear ReadOnly, and every other attribute keeps its value.
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    attributes = attributes ^ FileAttributes.ReadOnly;
                }

                // The attributes are written back even when nothing changed. Errors such as a
                // missing file are traced and swallowed.
                File.SetAttributes(filepath, attributes);
            }
            catch (Exception e)
            {
                VelteviaException ByE;
                ByE = new VelteviaException(e);
                ByE.TraceError();
            }
        }

        /// <summary>
        /// Set files in a directory to be not read only.
        /// </summary>
        /// <param name="path">
        /// The directory with the write-protected files.
        /// </param>
        public static void SetDirReadOnlyFalse(string path)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(@path);
                FileInfo[] files = dirInfo.GetFiles();
                foreach (FileInfo fi in files)
                {
                    SetFileReadOnlyFalse(fi.FullName);
                }
            }
            catch (Exception e)
            {
                // Unlike the other file helpers, this one processes a failure and rethrows it as a
                // VelteviaException, so callers see the error.
                VelteviaException GlobalByE = new VelteviaException(e);
                GlobalByE.ProcessError();
                throw GlobalByE;
            }
        }
    #endregion

        /// <summary>
        /// Sets configuration file data.
        /// Runs on program load.
        /// </summary>
        /// <returns>
        /// True for success
        /// </returns>
        public bool SetAppConfig()
        {
            // Returns ReadConfiguration's result. That is false when the file is missing or
            // corrupt, or when it names a language or vendor file that fails the checks. A known
            // VelteviaException is traced and rethrown; any other exception is wrapped, processed
            // and rethrown.
            bool bReturn = false;
            try
            {
                // Read in previous settings
                bReturn = ReadConfiguration();
            }
            catch (VelteviaException velteviaE)
            {
                velteviaE.TraceError();
                throw velteviaE;
            }
            catch (Exception e)
            {
                VelteviaException GlobalByE = new VelteviaException(e);
                GlobalByE.ProcessError();
                throw GlobalByE;
            }
            return bReturn;
        }

        /// <summary>
        /// Save config settings on program exit.
        /// </summary>
        public void SaveConfig()
        {
            // Full path of Config.xml beside the assembly. FileMode.Create below truncates any
            // existing file at this path.
            string configFile = GetInstallDirectory + mConfigFile.ToString();       

            try
            {
                // Debug output is written before the change check. When Debug is on, it is written
                // on every save, even if nothing goes to Config.xml.
                WriteDebugInfo();
            }
            catch (VelteviaException velteviaE)
            {
                velteviaE.TraceError();
                throw velteviaE;
            }
            catch (Exception e)
            {
                VelteviaException GlobalByE = new VelteviaException(e);
                GlobalByE.ProcessError();
                throw GlobalByE;
            }

            // When CreateMenu.Global reports MainConfigFileChanged, nothing is written and
            // mSettingChanged stays set. When there is no global menu object, the flag stays false
            // and the save goes ahead normally.
            bool frmMainConfigChanged = false;
            if (CreateMenu.Global != null)
            {
                frmMainConfigChanged = CreateMenu.Global.MainConfigFileChanged;
            }

            if (mSettingChanged && !frmMainConfigChanged)
            {
                MemoryStream memStream = null;
                FileStream outStream = null;
                try
                {
                    // The document is built in memory first. The file on disk is only opened and
                    // truncated once the whole XML has been produced.
                    memStream = new MemoryStream();
                    this.xmlWriter = new XmlTextWriter(memStream, Encoding.UTF8);
                    xmlWriter.Formatting = Formatting.Indented;
                    xmlWriter.WriteStartDocument();
                    // The leading comment comes from the language resources, so its text follows
                    // the current UI language.
                    xmlWriter.WriteComment(
                    GUILanguage.Instance.GetMessageString("msgCopyRight"));
                    xmlWriter.WriteStartElement("configuration");
                    xmlWriter.WriteAttributeString("version", "1");

                    // Individual settings
                    WriteKey("BPMNTemplateFile", mBPMNTemplateFile);
                    // Each setting becomes a Key element with Name and Value attributes. That is
                    // the shape ReadConfiguration's ./Key query and switch read back, in any
                    // order.
                    WriteKey("CurrentVendor", CurrentVendor.ToString());
                    // Booleans go through ToString, so they are written as True or False.
                    WriteKey("Debug", Debug.ToString());
                    WriteKey("DefaultFillColor", DefaultFillColor.ToString());
                    WriteKey("DefaultFontColor", DefaultFontColor.ToString());
                    WriteKey("DefaultFontName", DefaultFontName.ToString());
                    WriteKey("DefaultFontSize", DefaultFontSize.ToString());
                    WriteKey("DefaultFontStyle", DefaultFontStyle.ToString());
                    WriteKey("DisplayApp", DisplayApp.ToString());
                    WriteKey("FirstRun", FirstRun.ToString());
                    WriteKey("HistoryLog", HistoryLog.ToString());
                    WriteKey("Language", Language.ToString());
                    WriteKey("MultiDirection", MultiDirection.ToString());
                    WriteKey("OSLanguageKey", OSLanguageKey.ToString());
                    // Every name written here has a matching case in ReadConfiguration. A new
                    // setting needs both a WriteKey line here and a case there to survive a save
                    // and reload.
                    WriteKey("PreviousExportLocation",
                        msPreviousExportLocation.ToString());
                    WriteKey("PreviousImportLocation",
                        msPreviousImportLocation.ToString());
                    WriteKey("RememberPrevLoc",
                        mbRememberPrevLocation.ToString());
                    WriteKey("Units", Units.ToString());
                    WriteKey("User", User.ToString());
                    WriteKey("UserLocked", UserLocked.ToString());
               
                    xmlWriter.WriteEndElement();

                    // Flush pushes the writer's buffered output into memStream. Without it, the
                    // length check below could see an incomplete or empty stream.
                    if (WriteState.Error != xmlWriter.WriteState)
                    {
                        xmlWriter.Flush();
                    }

                    // memStream was assigned above, so in practice the length test decides: the
                    // file is touched only if the writer produced bytes.
                    if ((null != memStream) && (memStream.Length > 0L))
                    {
                        outStream = new FileStream(configFile,
                        FileMode.Create,
                                                        FileAccess.Write);
                        // A stream that reports it cannot write is turned into an
                        // UnauthorizedAccessException. That sends it to the error 4 handler below.
                        if (outStream.CanWrite == false)
                        {
                            throw new UnauthorizedAccessException();
                        }
                        memStream.WriteTo(outStream);
                    }

                    // Cleared only after the write succeeds. If an exception escapes, the flag
                    // stays set and a later save tries again.
                    mSettingChanged = false;
                }
                catch (VelteviaException velteviaE)
                {
                    velteviaE.TraceError();
                }
                catch (UnauthorizedAccessException e)
                {
                    // Access problems map to error 4 and all other failures to error 5, both with
                    // the exporter title. Both are processed and rethrown, while a
                    // VelteviaException is only traced.
                    VelteviaException GlobalByE1;
                    GlobalByE1 = new VelteviaException(e, 4,
                                                GUILanguage.Instance.GetErrorString(4),
                                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                    GlobalByE1.ProcessError();
                    throw GlobalByE1;
                }
                catch (Exception e)
                {
                    VelteviaException GlobalByE2;
                    GlobalByE2 = new VelteviaException(e, 5,
                                                GUILanguage.Instance.GetErrorString(5),
                                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                    GlobalByE2.ProcessError();
                    throw GlobalByE2;
                }
                finally
                {
                    // Closing the writer also closes the memory stream beneath it. The output file
                    // is flushed and closed inside the same check.
                    if (xmlWriter!=null)
                    {
                        this.xmlWriter.Close();
                        if (outStream!=null)
                        {
                            outStream.Flush();
                            outStream.Close();
                        }
                    }
                }
            }
        }

        private void WriteDebugInfo()
        {
            // Runs only when Debug is on. It opens the debug file, writes one line with the vendor
            // configuration path, and closes the file. For vendor X, the path is
            // GetConfigurationDirectory plus Configuration-X.xml. Failures other than a
            // VelteviaException become error 19 with the debug window title.
            if (Debug)
            {
                try
                {
                    Debug DebugInfo = new Debug();
                    DebugInfo.OpenDebugFile();
                    DebugInfo.WriteLineDebugFile("-> Send VendorFile         " + GetConfigurationDirectory + VendorFile.ToString());
                    DebugInfo.CloseDebugFile();
                }
                catch (VelteviaException velteviaE)
                {
                    velteviaE.TraceError();
                    throw velteviaE;
                }
                catch (Exception e)
                {
                    VelteviaException GlobalByE = new VelteviaException(e, 19,
                                                    GUILanguage.Instance.GetErrorString(19),
                                    GUILanguage.Instance.GetMessageString("titleDebugWindow"));
                    GlobalByE.ProcessError();
                    throw GlobalByE;
                }
            }
        }

        /// <summary>
        /// Writes one Key element with Name and Value attributes through the open writer. It may
        /// only run between SaveConfig's WriteStartElement for configuration and the matching
        /// WriteEndElement.
        /// </summary>
        private void WriteKey(string KeyName, string Keyvalue)
        {
            xmlWriter.WriteStartElement("Key");
            xmlWriter.WriteAttributeString("Name", KeyName);
            xmlWriter.WriteAttributeString("Value", Keyvalue);
            xmlWriter.WriteEndElement();
        }

      
        #region Configuration Directory and File Names

        /// <summary>
        /// Install folder plus Internal\Templates\. The trailing separator lets callers append a
        /// file name directly.
        /// </summary>
        public static string GetDocumentTemplatesDirectory 
        {
            get { return GetInstallDirectory + "Internal\\Templates\\"; }
        }   
     
        // Read in settings from configuration file
        private bool ReadConfiguration()
        {
            #region Read Configuration File
            XmlDocument xdConfigFile = new XmlDocument();
            XmlNode xnKey;
            // Unsaved changes are saved first so that reloading does not discard them. An error
            // from that save is traced or processed, and loading then continues.
            if (mSettingChanged)
            {
                try
                {
                    SaveConfig();
                }
                catch (VelteviaException GlobalByE)
                {
                    GlobalByE.TraceError();
                }
                catch (Exception e)
                {
                    VelteviaException GlobalByE;
                    GlobalByE = new VelteviaException(e);
                    GlobalByE.ProcessError();
                }
            }
            // Cleared whatever the save outcome, so changes from a failed save are no longer
            // marked.
            mSettingChanged = false;

            string sCFile = GetInstallDirectory + ConfigFile.ToString();
            // A missing file returns false at once, before any of the validation prompts below.
            if (!Utilities.CheckForFile(sCFile, true))
            {
                return false;
            }

            bool bOutcome = true;
            XmlTextReader xtrReader = null;
            try
            {
                xtrReader = new XmlTextReader(sCFile);
                // Whitespace nodes are dropped, and a null XmlResolver stops external DTDs or
                // entities from being fetched while the file loads.
                xtrReader.WhitespaceHandling = WhitespaceHandling.None;
                xtrReader.XmlResolver = null;

                // Load the configuration file to an XML Doc.
                xdConfigFile.Load(xtrReader);
                // Only direct Key children of the root are read. Other elements are ignored, and
                // Key names without a case fall to the default branch.
                XmlNodeList KeyNodes = xdConfigFile.DocumentElement.SelectNodes("./Key");

                // Get key nodes and assign corresponding values
                for (int n = 0; n < KeyNodes.Count; n++)
                {
                    xnKey = KeyNodes.Item(n);
                    string sKeyAttrValue = XmlHelper.getAttributeValue(
                                                xnKey, "Name", ""); 
                    // Most cases assign through property setters, some of which set
                    // mSettingChanged; the finally block below clears it again. If a Name appears
                    // twice, the last Key wins.
                    switch (sKeyAttrValue)
                    {
                        // Boolean keys pass false as the fallback to getAttributeValue, and string
                        // keys pass an empty string.
                        case "DisplayApp":
                        {
                                // DisplayThisWindow
                                DisplayApp = XmlHelper.getAttributeValue(
                                                            xnKey, "Value", false);
                                break;
                        }
                        case "Language":
                        {
                                // Language
                                Language = XmlHelper.getAttributeValue(
                                                            xnKey, "Value", "");
                                break;
                        }
                        case "CurrentVendor":
                        {
                                // CurrentVendor
                                CurrentVendor = XmlHelper.getAttributeValue(xnKey,
                                    "Value", "");
                                break;
                        }
                        case "DefaultFillColor":
                        {
                                //DefaultFillColor
                                DefaultFillColor = XmlHelper.getAttributeValue(xnKey,
                                    "Value", "");
                                break;
                        }
                        case "DefaultFontName":
                        {
                                //DefaultFontName
                                DefaultFontName = XmlHelper.getAttributeValue(xnKey,
                                    "Value", "");
                                break;
                        }
                        case "DefaultFontStyle":
                        {
                                //DefaultFontStyle
                                DefaultFontStyle = XmlHelper.getAttributeValue(xnKey,
                                    "Value", "");
                                break;
                        }
                        case "DefaultFontSize":
                        {
                                //DefaultFontSize
                                DefaultFontSize = XmlHelper.getAttributeValue(xnKey,
                                    "Value", "");
                                break;
                        }
                        case "DefaultFontColor":
                        {
                                //DefaultFontColor
                                DefaultFontColor = XmlHelper.getAttributeValue(xnKey,
                                    "Value", "");
                                break;
                        }
                        case "HistoryLog":
                        {
                                // HistoryLog
                                HistoryLog = XmlHelper.getAttributeValue(xnKey,
                                    "Value", false);
                                break;
                        }
                        case "FirstRun":
                        {
                                // FirstRun
                                FirstRun = XmlHelper.getAttributeValue(xnKey,
                                    "Value", false);
                                break;
                        }
                        case "Units":
                        {
                                // Units
                                Units = XmlHelper.getAttributeValue(xnKey,
                                    "Value", "");
                                break;
                        }
                        case "User":
                        {
                                // User
                                User = XmlHelper.getAttributeValue(xnKey,
                                    "Value", "");
                                break;
                        }
                        case "MultiDirection":
                        {
                                // MultiDirection
                                MultiDirection = XmlHelper.getAttributeValue(xnKey,
                                    "Value", "");
                                break;
                        }
                    
                        case "Debug":
                        {
                                // Debug
                                Debug = XmlHelper.getAttributeValue(xnKey,
                                    "Value", false);
                                break;
                        }
                    
                        case "UserLocked":
                        {
                                // UserLocked
                                UserLocked = XmlHelper.getAttributeValue(xnKey,
                                    "Value", false);
                                break;
                        }
                    
                        case "OSLanguageKey":
                        {
                                OSLanguageKey = XmlHelper.getAttributeValue(xnKey,
                                    "Value", "");
                                break;
                        }
                        // This and the next three keys assign their fields directly, without going
                        // through the properties.
                        case "BPMNTemplateFile":
                        {
                                mBPMNTemplateFile = XmlHelper.getAttributeValue(xnKey,
                                    "Value", string.Empty);
                                break;
                        }
                        case "RememberPrevLoc":
                        {
                                mbRememberPrevLocation = XmlHelper.getAttributeValue(xnKey,
                                    "Value", false);
                                break;
                        }
                        case "PreviousExportLocation":
                        {
                                msPreviousExportLocation = XmlHelper.getAttributeValue(xnKey,
                                    "Value", string.Empty);
                                break;
                        }
                        case "PreviousImportLocation":
                        {
                                msPreviousImportLocation = XmlHelper.getAttributeValue(xnKey,
                                    "Value", string.Empty);
                                break;
                        }
                        // Unknown names are skipped without any message.
                        default:
                        {
                                break;
                        }                    
                    }
                }
            
            }
            catch (VelteviaException GlobalByE)
            {
                // A VelteviaException is only traced and leaves bOutcome true, so the checks below
                // still run on whatever was read.
                GlobalByE.TraceError();
            }
            catch (Exception e)
            {
                // Any other failure, such as malformed XML, marks the file corrupt. Keys read
                // before the failure keep their new values.
                VelteviaException GlobalByE = new VelteviaException(e);
                GlobalByE.ProcessError();
                // Config file corrupt start over.
                bOutcome = false;
            }
            finally
            {
                if (xtrReader != null)
                {
                    xtrReader.Close();
                }
                // Runs on every path and undoes the change flags set by the setters during
                // loading.
                mSettingChanged = false;
            }

            #endregion

            // Check values since they could have been outdated or manually changed
            StringBuilder sbInvalidConfig = new StringBuilder();
            // The checks run in order and stop at the first failure, each showing one prompt:
            // corrupt file, then unsupported Language, then missing vendor file. For example, a
            // Language with no UI resources gives the msgKeyInvalid prompt naming Language, and
            // the method returns false.
            if (!bOutcome)
            {
                Utilities.PromptContact(string.Format(
                    GUILanguage.Instance.GetMessageString("msgWarnConfigCorrupt"),
                    GetInstallDirectory + ConfigFile));
            }
            else if (!GUILanguage.Instance.IsLCIDUIPresent(Language))
            {
                Utilities.PromptContact(string.Format(
                    GUILanguage.Instance.GetMessageString("msgKeyInvalid"),
                    "Language", Language));
                bOutcome = false;
            }
            else if (!Utilities.CheckForFile(GetConfigurationDirectory + VendorFile,
                false))
            {
                Utilities.PromptContact(string.Format(
                    GUILanguage.Instance.GetMessageString("msgKeyInvalid"),
                    "VendorFile", VendorFile));
                bOutcome = false;
            }
            return bOutcome;
        }

        // This method is called when an BPMN file is getting read.  It
        // Sets the parts of a path that need to be dynamic according
        // to the namespace for the file.
        // This also takes care of X-path keywords that basically return nothing without
        // some sort of namespace present in them.  When a file is just being read, 
        // passthrough parts it doesn't care about have no namespaces at all.
        public static void PreparePaths(string sDocKey)
        {
            // Does nothing when the collection or the key is missing, so the prefixes from the
            // previous call stay in place.
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    // For a namespaced root, element names get the pf: prefix that GetNamespace
                    // maps to the root's URI, and paths search at any depth with //. With no
                    // namespace, both the prefix and // are dropped, so paths are relative to the
                    // root element.
                    if (xdImportedFile.DocumentElement.NamespaceURI.Length > 0)
                    {
                        // There is no blank string, so this is necessary.
                        ExportContext.sPref = XML_PREFIX + ":";
                        ExportContext.sBeginPath = "//";
                    }
                    else
                    {
                        ExportContext.sPref = ExportContext.sBeginPath = string.Empty;
                    }
                    // Set all the paths accordingly
                    ExportContext.sWfProcesses = ExportContext.sPref + "WorkflowProcesses";
                    ExportContext.sWfProcess = ExportContext.sPref + "WorkflowProcess";
                    ExportContext.sActivities = ExportContext.sPref + "Activities";
                    ExportContext.sActivity = ExportContext.sPref + "Activity";
                    ExportContext.sTransitions = ExportContext.sPref + "Transitions";
                    ExportContext.sTransition = ExportContext.sPref + "Transition";
                    ExportContext.sProcessHeader = ExportContext.sPref + "ProcessHeader";
                    ExportContext.sPackageHeader = ExportContext.sPref + "PackageHeader";
                    ExportContext.sActivitySets = ExportContext.sPref + "ActivitySets";
                    ExportContext.sActivitySet = ExportContext.sPref + "ActivitySet";
                    
                }
            }        
        }

        #endregion

        // Imported files are read un-processed and added to the collection.
        public static void AddImportedFileToCollection(XmlDocument xdImportedFile, string sDocKey)
        {
            // Created on the first add.
            if (_htImportedFiles == null)
            {
                _htImportedFiles = new Hashtable();
            }
            // Don't duplicate readings

            if (!_htImportedFiles.ContainsKey(sDocKey))
            {
                // The first document stored under a key is kept. Adding another under the same key
                // does nothing, so lookups keep returning the first one.
                _htImportedFiles.Add(sDocKey, xdImportedFile);
            }        
        }

        // Simple method for making a namespace manager.
        private static XmlNamespaceManager GetNamespace(XmlDocument xdDoc)
        {
            // Builds a fresh name table and manager on each call, with pf bound to the root
            // element's namespace URI. XPath 1.0 cannot match a default namespace without a
            // prefix, which is why the lookups use pf: names.
            NameTable nameTable = new NameTable();
            XmlNamespaceManager xnmNamespaceManager = new XmlNamespaceManager(nameTable);
            xnmNamespaceManager.AddNamespace(ExportContext.XML_PREFIX, 
                xdDoc.DocumentElement.NamespaceURI);
            return xnmNamespaceManager;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlElement GetOriginalNode(string sDocKey, int iPageID, int iVisioID)
        {
            // Template with two slots, filled below. For example, a namespaced file with page 3
            // and VisioID 17 gives
            // //pf:WorkflowProcesses/pf:WorkflowProcess[@proc_page='3']/pf:Activities/pf:Activity[@VisioID='17'].
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@proc_page='" + PLACEHOLDER + "0']/" +
                            ExportContext.sActivities + "/" +
                            ExportContext.sActivity + "[@VisioID='" + 
                            PLACEHOLDER + "1']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", iPageID.ToString());
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "1", iVisioID.ToString());
                    // SelectSingleNode returns the first match in document order. The query runs
                    // twice, once to test and once to cast. Null comes back when the collection,
                    // the key or a match is missing; the other lookups below follow the same
                    // pattern.
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        public static XmlNode GetOriginalPool(string sDocKey, string poolName)
        {
            // Starts with ./ rather than sBeginPath, so it only looks at Pools directly under the
            // root, whatever PreparePaths chose. poolName is inserted between single quotes
            // exactly as given.
            string sXPath = "./" + ExportContext.sPref + "Pools/" +
                ExportContext.sPref + "Pool[@Name='" + poolName + "']";

            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];

                    // Returns the query result straight away, which may be null. xNode is returned
                    // only when no document is stored under the key.
                    return xdImportedFile.DocumentElement.SelectSingleNode(sXPath, GetNamespace(xdImportedFile));

                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlElement GetOriginalNode(string sDocKey, 
                                            string sOriginalProcId, 
                                            int iVisioID,
                                            string visioPageID)
        {
            // Matches the process by its Id attribute instead of proc_page. It also requires
            // VisioPageID, whose value is placed straight into the string rather than through a
            // slot.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@Id='" + PLACEHOLDER + "0']/" +
                            ExportContext.sActivities + "/" +
                            ExportContext.sActivity + "[@VisioID='" + 
                            PLACEHOLDER + "1' and @VisioPageID='" +
                            visioPageID + "']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", sOriginalProcId);
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "1", iVisioID.ToString());
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlElement GetOriginalActivitySetNode(string sDocKey, int iPageID, int iVisioID)
        {
            // Searches the activity sets of every process. The set is chosen by VisioPageID, then
            // the activity inside it by VisioID.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" + 
                            ExportContext.sWfProcess + "/" + 
                            ExportContext.sActivitySets + "/" +
                            ExportContext.sActivitySet + "[@VisioPageID='" + PLACEHOLDER + "0']/" +
                            ExportContext.sActivities + "/" + ExportContext.sActivity + 
                            "[@VisioID='" + PLACEHOLDER + "1']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", iPageID.ToString());
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "1", iVisioID.ToString());
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlElement GetOriginalActivitySetNode(string sDocKey,
            string originalActSetNode, int iVisioID, string visioPageId)
        {
            // Chooses the set by its Id and the activity by both VisioID and VisioPageID, across
            // all processes.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "/" +
                            ExportContext.sActivitySets + "/" +
                            ExportContext.sActivitySet + "[@Id='" + PLACEHOLDER + "0']/" +
                            ExportContext.sActivities + "/" + 
                            ExportContext.sActivity + "[@VisioID='" + 
                            PLACEHOLDER + "1' and @VisioPageID='" +
                            visioPageId + "']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", originalActSetNode);
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "1", iVisioID.ToString());
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "2", visioPageId.ToString());

                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlElement GetOriginalTran(string sDocKey, int iPageID, int iVisioID)
        {
            // Same shape as the page-based GetOriginalNode, but it walks Transitions and
            // Transition instead of Activities and Activity.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@proc_page='" + PLACEHOLDER + "0']/" +
                            ExportContext.sTransitions + "/" +
                            ExportContext.sTransition + "[@VisioID='" +
                            PLACEHOLDER + "1']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", iPageID.ToString());
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "1", iVisioID.ToString());
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlElement GetOriginalTran(string sDocKey, string originalProcId, int iVisioID)
        {
            // Process chosen by Id, transition by VisioID.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@Id='" + PLACEHOLDER + "0']/" +
                            ExportContext.sTransitions + "/" +
                            ExportContext.sTransition + "[@VisioID='" + 
                            PLACEHOLDER + "1']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", originalProcId);
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "1", iVisioID.ToString());
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlElement GetOriginalActivitySetTran(string sDocKey, int iPageID, int iVisioID)
        {
            // Transitions inside the activity set whose VisioPageID matches, searched across every
            // process.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "/" +
                            ExportContext.sActivitySets + "/" +
                            ExportContext.sActivitySet + 
                            "[@VisioPageID='" + PLACEHOLDER + "0']/" +
                            ExportContext.sTransitions + "/" +
                            ExportContext.sTransition + "[@VisioID='" +
                            PLACEHOLDER + "1']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", iPageID.ToString());
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "1", iVisioID.ToString());
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlElement GetOriginalActivitySetTran(string sDocKey, string originalActSetId, int iVisioID)
        {
            // Activity set chosen by Id, transition by VisioID.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "/" +
                            ExportContext.sActivitySets + "/" +
                            ExportContext.sActivitySet + "[@Id='" + PLACEHOLDER + "0']/" +
                            ExportContext.sTransitions + "/" +
                            ExportContext.sTransition + 
                            "[@VisioID='" +
                            PLACEHOLDER + "1']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", originalActSetId);
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "1", iVisioID.ToString());
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlElement GetOriginalNode(string sDocKey, int iPageID, int iVisioID, string sToolID)
        {
            // Three slots for page, VisioID and VisioToolID; all three must match.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@proc_page='" + PLACEHOLDER + "0']/" +
                            ExportContext.sActivities + "/" + ExportContext.sActivity +
                "[@VisioID='" +
                PLACEHOLDER + "1' and @VisioToolID='" + PLACEHOLDER + "2']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", iPageID.ToString());
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "1", iVisioID.ToString());
                    // sToolID is inserted as given between single quotes.
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "2", sToolID);
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlElement GetOriginalTran(string sDocKey, int iPageID, int iVisioID, string sToolID)
        {
            // Transition counterpart of the three-slot node lookup: page, VisioID and VisioToolID
            // must all match.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@proc_page='" + PLACEHOLDER + "0']/" +
                            ExportContext.sTransitions + "/" +
                            ExportContext.sTransition + "[@VisioID='" +
                            PLACEHOLDER + "1' and @VisioToolID='" + 
                            PLACEHOLDER + "2']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", iPageID.ToString());
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "1", iVisioID.ToString());
                    sKeyed = sKeyed.Replace(PLACEHOLDER + "2", sToolID);
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlNode GetOriginalProcessHeader(string sDocKey, int iPageID)
        {
            // Finds the ProcessHeader of the process on the given page. The match is cast to
            // XmlElement and returned as XmlNode.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@proc_page='" + PLACEHOLDER + "0']/" +
                            ExportContext.sProcessHeader;
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", iPageID.ToString());
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlNode GetOriginalProcessHeader(string sDocKey, string originalProcID)
        {
            // Same lookup, with the process chosen by its Id attribute.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@Id='" + PLACEHOLDER + "0']/" +
                            ExportContext.sProcessHeader;
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", originalProcID);
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }
        
        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlNode GetOriginalWfProcess(string sDocKey, int iPageID)
        {
            // Returns the WorkflowProcess element itself. That element can be passed as
            // processNode to the ...InAnyActSetForProcess helpers.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@proc_page='" +
                            PLACEHOLDER + "0']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", iPageID.ToString());
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlNode GetOriginalWfProcess(string sDocKey, string originalID)
        {
            // Same as the page-based version, but matches the process Id attribute.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@Id='" + PLACEHOLDER + "0']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", originalID);
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlNode GetOriginalActivitySet(string sDocKey, string VisioId)
        {
            // Builds the ActivitySets and ActivitySet steps from sPref directly. PreparePaths
            // keeps them equal to sActivitySets and sActivitySet, so the path is the same. The set
            // is matched by VisioID.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "/" + ExportContext.sPref +
                            "ActivitySets/" + ExportContext.sPref + "ActivitySet[@VisioID='" +
                            PLACEHOLDER + "0']";
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", VisioId);
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return the original XmlDocument
        public static XmlDocument GetOriginalImportDocument(string sDocKey)
        {
            // Hands back the stored document object itself. Changes made through it show up in
            // every later lookup for that key.
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    return xdImportedFile;
                }
            }
            return null;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlNode GetOriginalPackage(string sDocKey)        
        {
            // Returns the root element, the same node that every keyed lookup queries from.
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    return xdImportedFile.DocumentElement;
                }
            }
            return null;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlNode GetOriginalPackageHeader(string sDocKey)
        {
            // sPackageHeader alone is a relative path, because sBeginPath is not prepended. It
            // matches only PackageHeader elements directly under the root, prefixed or not as
            // PreparePaths set.
            string sXpath = ExportContext.sPackageHeader;
            XmlElement xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    if (xdImportedFile.DocumentElement.SelectSingleNode(sXpath, GetNamespace(xdImportedFile)) != null)
                    {
                        xNode = (XmlElement)xdImportedFile.DocumentElement.SelectSingleNode(sXpath, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNode from the stored XmlDoc in hashtable.
        public static XmlNode GetOriginalExtendedAttributes(string sDocKey)        
        {
            // Queries ExtendedAttributes without a prefix or namespace manager. Under XPath 1.0
            // that only finds a direct child of the root that has no namespace.
            XmlNode xNode = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    if (xdImportedFile.DocumentElement.SelectSingleNode("ExtendedAttributes") != null)
                    {
                        xNode = xdImportedFile.DocumentElement.SelectSingleNode("ExtendedAttributes");
                    }
                }
            }
            return xNode;
        }

        // Return an XmlNodeList from the stored XmlDoc in hashtable.
        public static XmlNodeList GetUnimportedNodes(string sDocKey, int iPageID)
        {
            // Selects activities on the page that carry no VisioID attribute at all. SelectNodes
            // gives an empty list when nothing matches, so the result is null only when no
            // document is stored.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@proc_page='" + PLACEHOLDER + "0']/" +
                            ExportContext.sActivities + "/" +
                            ExportContext.sActivity + "[not(@VisioID)]";
            XmlNodeList xNodes = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", iPageID.ToString());
                    if (xdImportedFile.DocumentElement.SelectNodes(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNodes = xdImportedFile.DocumentElement.SelectNodes(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNodes;
        }
        
        // Return an XmlNodeList from the stored XmlDoc in hashtable.
        public static XmlNodeList GetUnimportedTransitions(string sDocKey, int iPageID)
        {
            // Transition counterpart: transitions on the page without a VisioID attribute.
            string sXpath = ExportContext.sBeginPath +
                            ExportContext.sWfProcesses + "/" +
                            ExportContext.sWfProcess + "[@proc_page='" + PLACEHOLDER + "0']/" +
                            ExportContext.sTransitions + "/" +
                            ExportContext.sTransition + "[not(@VisioID)]";
            XmlNodeList xNodes = null;
            if (_htImportedFiles != null)
            {
                if (_htImportedFiles.ContainsKey(sDocKey))
                {
                    XmlDocument xdImportedFile = (XmlDocument)_htImportedFiles[sDocKey];
                    string sKeyed = sXpath.Replace(PLACEHOLDER + "0", iPageID.ToString());
                    if (xdImportedFile.DocumentElement.SelectNodes(sKeyed, GetNamespace(xdImportedFile)) != null)
                    {
                        xNodes = xdImportedFile.DocumentElement.SelectNodes(sKeyed, GetNamespace(xdImportedFile));
                    }
                }
            }
            return xNodes;
        }

        // Gets a child of a node from stored xml doc.
        public static XmlNode GetOriginalChild(XmlNode parentNode, string childName)
        {
            // A null parent gives null. The child name gets the current sPref, so pass it without
            // a prefix; for example, ProcessHeader becomes ./pf:ProcessHeader for a namespaced
            // file.
            if (parentNode == null)
            {
                return null;
            }

            return parentNode.SelectSingleNode("./" + ExportContext.sPref + childName,
                GetNamespace(parentNode.OwnerDocument));
        }

        // Returns a particular activity from any Activity Set for a given proc.
        public static XmlNode GetOriginalActivityInAnyActSetForProcess(XmlNode processNode, int visioId, string visioPageId)
        {
            // Looks in every ActivitySet under the given process and returns the first activity
            // whose VisioID and VisioPageID both match, or null.
            if (processNode == null)
            {
                return null;
            }

            return processNode.SelectSingleNode("./" + ExportContext.sPref + 
                "ActivitySets/" + ExportContext.sPref + "ActivitySet/" +
                ExportContext.sPref + "Activities/" +
                ExportContext.sPref + "Activity[@VisioID='" + visioId + 
                "' and @VisioPageID='" + visioPageId + "']", 
                GetNamespace(processNode.OwnerDocument));
           
        }

        // Returns a particular transition from any Activity Set for a given proc.
        public static XmlNode GetOriginalTransitionInAnyActSetForProcess(XmlNode processNode, int visioId, string visioPageId)
        {
            // Transition counterpart: the first transition in any of the process's activity sets
            // matching both VisioID and VisioPageID.
            if (processNode == null)
            {
                return null;
            }

            return processNode.SelectSingleNode("./" + ExportContext.sPref +
                "ActivitySets/" + ExportContext.sPref + "ActivitySet/" +
                                                ExportContext.sPref + "Transitions/" +
                                                ExportContext.sPref + "Transition[@VisioID='" + visioId +
                "' and @VisioPageID='" + visioPageId + "']",
                                                GetNamespace(processNode.OwnerDocument));
                                     
        }

        // Gets a particular child by visio id from a node.
        public static XmlNode GetOriginalChild(XmlNode parentNode, string childName, string childVisioId, string childVisioPageId)
        {
            // Direct child matched by VisioID and VisioPageID. Both are compared as strings, so
            // their formatting must match the stored attributes exactly.
            if (parentNode == null)
            {
                return null;
            }

            return parentNode.SelectSingleNode("./" + ExportContext.sPref + childName +
                "[@VisioID='" + childVisioId +
                "' and @VisioPageID='" + childVisioPageId + "']",
                GetNamespace(parentNode.OwnerDocument));            
        }

        // Gets a node by Id.
        public static XmlNode GetOriginalChildById(XmlNode parentNode, string childName, string childOriginalId)
        {
            // Direct child matched by its Id attribute.
            if (parentNode == null)
            {
                return null;
            }

            return parentNode.SelectSingleNode("./" + ExportContext.sPref + childName + "[@Id='" +  
                childOriginalId + "']", GetNamespace(parentNode.OwnerDocument));
        }

        // Gets children who do not have a visio id from a node.
        public static XmlNodeList GetUnimportedChildren(XmlNode parentNode, string childName)
        {
            // Direct children that have no VisioID attribute.
            if (parentNode == null)
            {
                return null;
            }

            return parentNode.SelectNodes("./" + ExportContext.sPref + childName +
                "[not(@VisioID)]", GetNamespace(parentNode.OwnerDocument));
        }

        // Gets children where the tool ids are different.
        public static XmlNodeList GetChildrenWithDifferentToolId(XmlNode parentNode, 
            string childName, string compareToolId)
        {
            // Under XPath 1.0, != is true only when a ToolId attribute exists with a different
            // value. For example, children with ToolId A, ToolId B and no ToolId, compared against
            // A, give only the B child.
            if (parentNode == null)
            {
                return null;
            }

            return parentNode.SelectNodes("./" + ExportContext.sPref + childName +
                "[@ToolId !='" + compareToolId + "']", GetNamespace(parentNode.OwnerDocument));
        }

        // Gets a child of a node from stored xml doc.
        public static XmlNode SelectChild(XmlNode parentNode, string childName)
        {
            // Unlike GetOriginalChild, this compares each child's qualified Name exactly and
            // case-sensitively, with no sPref or namespace manager. In a namespaced file the name
            // must include the prefix used in the file. Returns the first match, or null.
            if (parentNode == null)
            {
                return null;
            }
           
            IEnumerator ienum = parentNode.ChildNodes.GetEnumerator();
            while (ienum.MoveNext())
            {
                XmlNode cnode = (XmlNode)ienum.Current;
                if (cnode.Name.Equals(childName))
                {
                    return cnode;
                }
            }

            return null;
        }
               
        #region Get/Set methods for Config settings...
        public static string ConfigFile
        {
            get { return mConfigFile; }
        }

        public string ExportResult
        {
            get { return mExportResult; }
            set { mExportResult = value; }
        }

        public string ImportResult
        {
            get { return mImportResult; }
            set { mImportResult = value; }
        }

        /// <summary>
        /// Setting the user marks the configuration changed, so SaveConfig rewrites the file.
        /// </summary>
        public string User
        {
            get { return mUser; }
            set
            {
                mUser = value;
                mSettingChanged = true;
            }
        }

        public bool GetAnalyistVersion
        {
            get { return false; }
        }

        /// <summary>
        /// Not saved, and the setter does not mark a change.
        /// </summary>
        public bool PassThruMaping
        {
            get { return mPassThruMaping; }
            set { mPassThruMaping = value; }
        }
        /// <summary>
        /// Depends only on Units. Exactly US gives .67; any other value, including a different case
        /// of US, gives .55.
        /// </summary>
        public double ZoomFactor
        {
            get
            {
                if (Units == "US") return .67;
                else return .55;
            }
        }

        public string Units
        {
            get { return mUnits; }
            set
            {
                mUnits = value;
                mSettingChanged = true;
            }
        }

        public string MultiDirection
        {
            get { return mMultiDirection; }
            set
            {
                mMultiDirection = value;
                mSettingChanged = true;
            }
        }

        public bool ProductCanRun
        {
            get { return mProductCanRun; }
            set { mProductCanRun = value; }
        }

        /// <summary>
        /// True only when the stored flag is set and Connect.SoftSecurity reports not deactivated,
        /// not expired and recovered. The setter changes only the stored flag.
        /// </summary>
        public bool ProductShouldRun
        {
            get { return (mProductShouldRun && (!Connect.SoftSecurity.bDeactivated && !Connect.SoftSecurity.bExpired && Connect.SoftSecurity.bRecovered)); }
            set { mProductShouldRun = value; }
        }

        public bool HistoryLog
        {
            get { return mHistoryLog; }
            set { mHistoryLog = value; }
        }

        /// <summary>
        /// Saved to Config.xml, but setting it does not mark a change. It also decides whether
        /// WriteDebugInfo writes anything.
        /// </summary>
        public bool Debug
        {
            get { return mDebug; }
            set { mDebug = value; }
        }

        public System.Version VelteviaVersion
        {
            get
            {
                // Version of the executing assembly.
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        /// <summary>
        /// Creates a new VendorContext on each read. For three particular display vendor names, it
        /// formats the Version and Build resource strings with a fixed vendor version and this
        /// assembly's build and revision. Otherwise it appends i to the full assembly version, so
        /// w.x.y.z becomes w.x.y.zi.
        /// </summary>
        public string GetVersionString
        {
            get
            {
                VendorContext vendorContext = new VendorContext();
                if (vendorContext.DisplayVendor == "Tibco" ||
                    vendorContext.DisplayVendor == "Tibco Studio" ||
                    vendorContext.DisplayVendor == "TibcoStudio")
                {
                    return string.Format(GUILanguage.Instance.GetMessageString("Version") + "{0} " +
                        GUILanguage.Instance.GetMessageString("Build") + " {1}.{2}",
                        TibcoStudioConstants.VENDOR_VERSION, VelteviaVersion.Build, VelteviaVersion.Revision);
                }

                const string strLicenseTypeAnalyist = "i"; 
                string strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            
                return strVersion + strLicenseTypeAnalyist;
            }
        }
        #endregion

        #region Configuration Directory and File Names

        /// <summary>
        /// Folder of the executing assembly, with a trailing backslash. Every other path here is
        /// built on it, so moving the assembly moves all of them.
        /// </summary>
        public static string GetInstallDirectory 
        {
            get 
            {
                System.Reflection.Assembly locationAsm = System.Reflection.Assembly.GetExecutingAssembly();
                FileInfo oFileInfo = new FileInfo(locationAsm.Location);
                return oFileInfo.Directory.FullName + "\\";
            }
        }


        /// <summary>
        /// Computed the same way as GetInstallDirectory, so it returns the same string.
        /// </summary>
        public static string GetExecutingDirectory
        {
            get
            {
                Assembly locationAsm = Assembly.GetExecutingAssembly();
                FileInfo oFileInfo = new FileInfo(locationAsm.Location);
                return oFileInfo.Directory.FullName + "\\"; 
            }
        }

        public static string GetTransformsDirectory 
        {
            get { return GetInstallDirectory + "Internal\\Mapping\\"; }
        }           
         
        public static string GetConfigurationDirectory 
        {
            get { return GetInstallDirectory + "Internal\\Configuration\\"; }
        }
        
        /// <summary>
        /// Creates the Reports folder if it is missing, so reading this property can write to disk.
        /// </summary>
        public static string GetReportsDirectory 
        {         
            get 
            { 
                string sReportPath = GetInstallDirectory + "Reports\\";
                if (!Directory.Exists(sReportPath))
                {
                    Directory.CreateDirectory(sReportPath);
                }            
                return sReportPath;
            }
        }

        /// <summary>
        /// Resolves to the same folder as GetConfigurationDirectory.
        /// </summary>
        public static string GetDataDirectory 
        {
            get { return GetInstallDirectory + "Internal\\Configuration\\"; }
        }
        
        public static string GetImagesDirectory 
        {
            get { return GetInstallDirectory + "Internal\\Images\\"; }
        }

        public static string GetAttributesDirectory 
        {
            get { return GetInstallDirectory + "Attributes\\"; }
        }

        public static string GetShadowDirectory 
        {
            get { return GetInstallDirectory + "Internal\\Shadow\\"; }
        }

        public static string GetResourcesDirectory 
        {
            get { return GetInstallDirectory + "Resources\\"; }
        }

        /// <summary>
        /// Uses the CompanyString resource, or a fixed name when that resource is null or empty.
        /// </summary>
        public string GetCompanyString
        {
            get 
            {
                string sCompanyString = GUILanguage.Instance.GetMessageString("CompanyString");
                if (sCompanyString == null || sCompanyString.Length ==0)
                {
                    return "Lornerio, Corp.";
                }
                else
                {
                    return sCompanyString;
                }
            }  
        }

        public static string GetHelpFile
        {
            get { return GetInstallDirectory +  "Help\\" + mHelpFile.ToString(); }
        }
        #endregion

        /// <summary>
        /// Each read increments the shared counter before returning it. A fresh run therefore
        /// returns 1, then 2, and two reads never give the same value.
        /// </summary>
        public int GetUniqueID
        {
            get
            {
                mUniqueID++;
                 
                return mUniqueID;
            }
        }

        #region Get/Set for config file prefs...
        /// <summary>
        /// Marks a change, so the new value reaches Config.xml on the next save.
        /// </summary>
        public bool DisplayApp
        {
            get { return mDisplayApp; }
            set
            {
                mDisplayApp = value;
                mSettingChanged = true;
            }
        }
        /// <summary>
        /// Not saved to Config.xml, and the setter does not mark a change.
        /// </summary>
        public bool ShowReport  
        {
            get { return mShowReport; }
            set
            {
                mShowReport = value;
            }
        }

        /// <summary>
        /// Marks a change. On the next load, ReadConfiguration rejects values for which GUILanguage
        /// has no UI.
        /// </summary>
        public string Language
        {
            get { return mLanguage; }
            set
            {
                mLanguage = value;
                mSettingChanged = true;
            }
        }

        public string OSLanguageKey
        {
            get { return mOSLanguageKey; }
            set
            {
                mOSLanguageKey = value;
                mSettingChanged = true;
            }
        }

        // Vendor File
        public string VendorFile
        {
            // Derived from CurrentVendor on every read. Changing the vendor changes the file that
            // the load check and WriteDebugInfo look for.
            get { return GetVendorFile(CurrentVendor); }
        }

        /// <summary>
        /// For example, the vendor "Lornerio" gives "Configuration-Lornerio.xml".
        /// </summary>
        public string GetVendorFile(string vendorName)
        {
            return "Configuration-" + vendorName + ".xml";
        }

        /// <summary>
        /// Marks a change and, through VendorFile, selects which vendor configuration file is used.
        /// </summary>
        public string CurrentVendor
        {
            get { return mCurrentVendor; }
            set
            {
                mCurrentVendor = value;
                mSettingChanged = true;
            }
        }

        public string CurrentVisioFile
        {
            get { return mCurrentVisioFile; }
            set { mCurrentVisioFile = value; }
        }

        public string CurrentExportFile
        {
            get { return mCurrentExportFile; }
            set { mCurrentExportFile = value; }
        }

        public string CurrentImportFile
        {
            get { return mCurrentImportFile; }
            set { mCurrentImportFile = value; }
        }

        public string DefaultFillColor
        {
            get { return mDefaultFillColor; }
            set { mDefaultFillColor = value; }
        }
        public string DefaultFontName
        {
            get { return mDefaultFontName; }
            set { mDefaultFontName = value; }
        }
        public string DefaultFontStyle
        {
            get { return mDefaultFontStyle; }
            set { mDefaultFontStyle = value; }
        }
        public string DefaultFontSize
        {
            get { return mDefaultFontSize; }
            set { mDefaultFontSize = value; }
        }

        public string DefaultFontColor
        {
            get { return mDefaultFontColor; }
            set { mDefaultFontColor = value; }
        }

        /// <summary>
        /// Marks a change, so the value is saved.
        /// </summary>
        public bool FirstRun
        {
            get { return mFirstRun; }
            set
            {
                mFirstRun = value;
                mSettingChanged = true;
            }
        }

        public bool StartNodePresent
        {
            get { return mStartNodePresent; }
            set { mStartNodePresent = value; }
        }

        public bool StopNodePresent
        {
            get { return mStopNodePresent; }
            set { mStopNodePresent = value; }
        }

        /// <summary>
        /// Saved and loaded, but setting it does not mark a change.
        /// </summary>
        public bool UserLocked
        {
            get { return mUserLocked; }
            set { mUserLocked = value; }
        }

        #region New Config Properties
        /// <summary>
        /// Read-only; only ReadConfiguration assigns the field.
        /// </summary>
        public string BPMNTemplateFile
        {
            get { return mBPMNTemplateFile; }
        }

        public bool RememberPrevLocation
        {
            get { return mbRememberPrevLocation; }
        }

        /// <summary>
        /// Saved to Config.xml, but the setter does not mark a change. A new location is written
        /// only when some other change triggers a save.
        /// </summary>
        public string PreviousExportLocation
        {
            get { return msPreviousExportLocation; }
            set { msPreviousExportLocation = value; }
        }

        public string PreviousImportLocation
        {
            get { return msPreviousImportLocation; }
            set { msPreviousImportLocation = value; }
        }

        public bool ExportInProgress
        {
            get { return _bExportInProgress; }
            set { _bExportInProgress = value; }
        }

        /// <summary>
        /// Static, unlike ExportInProgress, so it can be read without an instance.
        /// </summary>
        public static bool ImportInProgress
        {
            get { return _bImportInProgress; }
            set { _bImportInProgress = value; }
        }

        #endregion
        public Microsoft.Office.Interop.Visio.Application vsoApplication
		{
			get { return m_vsoApplication; }
			set { m_vsoApplication = value; }
		}


        /// <summary>
        /// attrIndex must be 0 to 3, since other values throw IndexOutOfRangeException. Empty slots
        /// read as an empty string.
        /// </summary>
        public string getRecentAttribute(int attrIndex)
        {
            if (mRecentAttribute[attrIndex] != null)
            {
                return mRecentAttribute[attrIndex];
            }

            return "";
        }

        /// <summary>
        /// Index 0 works as a most-recent-first list; other indexes are plain writes into their
        /// slot.
        /// </summary>
        public void setRecentAttribute(int attrIndex, string strValue)
        {
            if (attrIndex == 0)
            {
                // When the new value equals slot 0 ignoring case, the shift is skipped and slot 0
                // is simply overwritten with the new casing.
                if (mRecentAttribute[0] == null || (strValue != null &&
                    !mRecentAttribute[0].ToLower().Equals(strValue.ToLower())))
                {
                    // find the index for the string
                    int strIndex = mRecentListSize - 1;
                    // If the value already sits in slots 1 to 3, the shift stops at its slot,
                    // which removes the duplicate. Otherwise the shift starts at the last slot and
                    // drops its entry. For example, [A,B,C,D] with c gives [c,A,B,D], and with E
                    // gives [E,A,B,C].
                    for (int i = 1; i < mRecentListSize; i++)
                    {
                        if (mRecentAttribute[i] != null && mRecentAttribute[i].ToLower().Equals(strValue.ToLower()))
                        {
                            strIndex = i;
                            break;
                        }
                    }
                    /* shift the strings down one*/                    
                    for (int i = strIndex; i > 0; i--)
                    {
                        mRecentAttribute[i] = mRecentAttribute[i - 1];
                    }
                }
            }
            mRecentAttribute[attrIndex] = strValue;
            // Marks the settings changed, so the next SaveConfig rewrites Config.xml.
            mSettingChanged = true;
        }
        #endregion


        #region Unique id numbers...

        /// <summary>
        /// Sets the unique ID for Visio.
        /// </summary>
        /// <param name="iNewUniqueID">
        /// The ID to be used.
        /// </param>
        /// <returns>
        ///     True if ID was used, false if not.
        /// </returns>
        public bool SetUniqueID(int iNewUniqueID)
        {
            // Only raises the counter. With mUniqueID at 5, SetUniqueID(3) or SetUniqueID(5)
            // returns false and changes nothing. SetUniqueID(9) returns true, and the next
            // GetUniqueID returns 10.
            bool bUniqueIDUsed = false;

            if (iNewUniqueID > mUniqueID)
            {
                mUniqueID = iNewUniqueID;
                bUniqueIDUsed = true;
            }

            return bUniqueIDUsed;
        }

        #endregion
    }
}
