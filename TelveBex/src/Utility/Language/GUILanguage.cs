/*
 * Localizes Windows Forms screens and message text from one XML string table, which the shared
 * instance loads when it is first created. The table holds Language elements keyed by id; each
 * holds named Source elements whose entry children carry attribute values, and every lookup is
 * steered by a current language id and a three-digit vendor id derived from VendorName. To
 * localize a form, the code walks the form, its MDI children and its nested controls by name and
 * sets their properties by reflection from entry attributes; menu items and list view column
 * headers are reached through the form's fields. Entries flagged as vendor specific defer to vend
 * children, preferring the current vendor's child over the neutral "000" one, and text passes
 * through placeholder substitution before use. Other members build error and message strings, grid
 * and combo box data tables, stencil folder fallbacks and a report of differences between two
 * languages.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.XPath;
using System.Data;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Diagnostics;
using TelveBex.Engine.Context;

namespace TelveBex.Utility.Language
{
    /// <summary>
    /// Callers reach this class through Instance, so the loaded document, the current language, the
    /// vendor ids and the cached stencil folders are shared by every caller of that one object.
    /// </summary>
    public class GUILanguage
	{
        #region "constants"

        /// <summary>
        /// Names of the Source elements searched by GetErrorString and GetMessageString. Error keys
        /// have the form vendor id, hyphen, four digits, such as "000-0049"; message keys have the
        /// form vendor id, hyphen, name, such as "000-Error".
        /// </summary>
        private static string SourceErrors = "Errors";
        private static string SourceCommon = "Common";

        /// <summary>
        /// Attribute names read from entry elements: the vendor-specific flag; the tooltip text,
        /// which MatchControlProperty sends to the form's ToolTip instead of a property; and the
        /// identifying name, which both Match methods skip instead of assigning.
        /// </summary>
        private static string AttributeIsVendorSpecific = "IsVSpecific";        
        private static string AttributeToolTip = "ToolTip";
        private static string AttributeName = "name";

        /// <summary>
        /// Default LCID
        /// </summary>
        public const int DefaultLanguageID = 1033;

        /// <summary>
        /// Built-in names that OEMReplace substitutes for the placeholders when
        /// GUIContext.OEMVersion is false.
        /// </summary>
        private const string LornerioName = "Lornerio";
        private const string VelteviaName = "Veltevia";
        private const string VelteviaLongName = "Veltevia Exporter";

        /// <summary>
        /// Returned by the public string getters when the XML table could not be loaded, and by
        /// GetErrorString when entry 0 itself is missing or empty.
        /// </summary>
        private const string ResourceNotFound = "string not found(Error 000-0000)";

        /// <summary>
        /// Placeholder tokens that OEMReplace swaps out of every string read from the table, using
        /// either the built-in names above or the VendorContext values.
        /// </summary>
        private const string VendorPlaceHolder = "[*Vendor*]";
        private const string VelteviaPlaceHolder = "[*Veltevia*]";
        private const string VelteviaLongPlaceHolder = "[*VelteviaLong*]";

        /// <summary>
        /// Numbers of the entries in the Errors source that the menu handlers report
        /// </summary>
        public enum GUIErrors
        {
            /// <summary>
            /// Each value is padded to four digits to form a key suffix in the Errors source, so
            /// VGEMapFail looks up "...-0047".
            /// </summary>
            VGEMapFail = 47,
            VGESelectFail = 48,
            EExportFail = 49,
            RErrorInExtraction = 50,
            ErrorInImport = 51
        }

        #endregion

        #region "Private Utility Context Class"

        /// <summary>
        /// Private context class for passing form items
        /// </summary>
        private class FormContext
        {
            
            /// <summary>
            /// Set by the constructor below: the first non-null ToolTip and MainMenu field values
            /// found on the form, and whether any field is typed exactly as ListView.
            /// </summary>
            public ToolTip toolTip;
            public MainMenu mainMenu;
            public bool bHasListView;

            /// <summary>
            /// Constructor
            /// </summary>            
            public FormContext(Form form)
            {
                // A failure while reading fields is reported and leaves the context partly filled;
                // LoadFormLanguage then works with whatever was found.
                try
                {
                
                    // The form's fields are read by reflection because ToolTip and MainMenu are
                    // components, not members of the Controls collection that RecurControls walks.
                    FieldInfo[] tInfo = form.GetType().GetFields(BindingFlags.NonPublic 
                                                               | BindingFlags.Instance
                                                               | BindingFlags.Public);

                    for(int i=0;i<tInfo.Length;i++)
                    {
                        // Types are compared for exact equality, so a field declared as a subclass
                        // of ToolTip, MainMenu or ListView is not picked up. A ToolTip field whose
                        // value is null leaves toolTip null, so a later ToolTip field can still be
                        // used.
                        if (toolTip == null && tInfo[i].FieldType.Equals(typeof(ToolTip)))
                        {
                            this.toolTip = tInfo[i].GetValue(form) as ToolTip;
                            // The loop stops early only once all three items have been found;
                            // otherwise every field is scanned.
                            if (mainMenu != null && bHasListView)
                                break;
                        }

                        //MainMenu object found?
                        if (mainMenu == null && tInfo[i].FieldType.Equals(typeof(MainMenu)))
                        {
                            this.mainMenu = tInfo[i].GetValue(form) as MainMenu;
                            if (toolTip != null && bHasListView)
                                break;
                        }

                        //ListView object found?
                        if (bHasListView == false && tInfo[i].FieldType.Equals(typeof(ListView)))
                        {
                            // Only the presence of a ListView is recorded. GetOtherLanguage later
                            // reads the ColumnHeader objects from the form's fields, not from the
                            // ListView itself.
                            this.bHasListView = true;

                            if (toolTip != null && mainMenu != null)
                                break;
                        }
                    }
                }
                catch (VelteviaException gex)
                {
                    // An error already wrapped as VelteviaException is only traced; any other
                    // exception is wrapped and passed to ProcessError. Most members below follow
                    // the same pattern.
                    gex.TraceError();
                }
                catch (Exception ex)
                {
                    VelteviaException bgex = new VelteviaException(ex);
                    bgex.ProcessError();
                }
            }
        }

        #endregion

        #region Singleton Initializer


        /// <summary>
        /// Singleton Implementation
        /// </summary>
        public static GUILanguage Instance
        {
            get
            {
                // The constructor has already loaded the XML file when the instance is created.
                // Assigning a null VendorName goes through its setter and makes the vendor id
                // "000", which equals the neutral id. The language id starts empty, so queries
                // match only a Language element whose id attribute is empty until a caller sets
                // CurrentLanguageId.
                if (_Instance == null)
                {
                    _Instance = new GUILanguage();
                    _Instance.VendorName = null;
                    _Instance.CurrentLanguageId = String.Empty;
                    _Instance.vendorContext = new VendorContext();
                }

                return _Instance;
            }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        protected GUILanguage()
        {
            // StringVendorID(null) yields vendor number 0, so the neutral id is always "000";
            // every vendor-specific lookup uses it as the fallback key.
            this._NeutralVendorId = StringVendorID(null);
            
            // If loading fails, fileloaded stays false and most public lookups return their
            // not-loaded result instead of querying.
            this.LoadFile();
        }

        /// <summary>
        /// Set only by LoadFile, and checked before most queries, so a missing table produces empty
        /// or not-found strings instead of exceptions.
        /// </summary>
        private bool fileloaded =false;
        /// <summary>
        /// Set by the two-key GetStringHelper when the vendor's own key matched. BuildErrorString
        /// clears it first and reads it afterwards to choose the vendor id it prints.
        /// </summary>
        private bool vendorfound = false;
        /// <summary>
        /// Supplies the OEM replacement names used by OEMReplace; a new one is created whenever
        /// VendorName is assigned.
        /// </summary>
        private VendorContext vendorContext;
        private ExportContext expcontext = new ExportContext();
        private static GUILanguage _Instance;
        /// <summary>
        /// Cache of (LCID, folder) DictionaryEntry pairs built by StencilLangFallbackPaths. It
        /// stays null when no candidate folder exists, so the search is repeated on the next call.
        /// </summary>
        private ArrayList _StencilFallbackDirs;
        /// <summary>
        /// Document and navigator over the whole string table. Every XPath query in this class
        /// starts from xpathNav or from a node returned by it.
        /// </summary>
        private XPathDocument xpathDoc;
        private XPathNavigator xpathNav;

        private string _CurrentLanguageId;
        /// <summary>
        /// Property CurrentLanguageId
        /// </summary>
        public string CurrentLanguageId
        {
            get
            {
                return this._CurrentLanguageId;
            }
            set
            {
                // Null is rejected, but an empty id is accepted; Instance starts the language id
                // as empty.
                if (value == null)
                {
                    throw new ArgumentException("Invalid language");
                }

                this._CurrentLanguageId = value;
            }
        }

        /// <summary>
        /// Three-digit vendor code derived from VendorName; for example, a name mapped to 6 gives
        /// "006". It is compared as a string with _NeutralVendorId to choose between one-key and
        /// two-key lookups.
        /// </summary>
        private string _VendorId;

        private string _NeutralVendorId;

        private string _VendorName;

        /// <summary>
        /// Property VendorName
        /// </summary>
        public string VendorName
        {
            get
            {
                return this._VendorName;
            }
            set
            {
                // Setting the name recomputes the vendor code and the OEM context. Strings already
                // applied to forms keep their old values until they are loaded again.
                this._VendorName = value;
                this.vendorContext = new VendorContext();

                this._VendorId = StringVendorID(this._VendorName);
            }
        }


        private void LoadFile()
        {
            try
            {
                // The copy in the resources directory is tried first and so takes precedence over
                // the table embedded in the assembly. Any failure here, including a missing file,
                // falls through to the embedded resource.
                xpathDoc = new XPathDocument(ExportContext.GetResourcesDirectory + "GUIStrings.xml");
                xpathNav = xpathDoc.CreateNavigator();
                fileloaded = true;
            }
            catch
            {
                try
                {
                    Assembly asm = Assembly.GetExecutingAssembly();
                    // If this second attempt also throws, the error goes through ProcessError and
                    // fileloaded remains false.
                    xpathDoc = new XPathDocument(asm.GetManifestResourceStream("TelveBex.Resources.GUIStrings.xml"));
                    xpathNav = xpathDoc.CreateNavigator();
                    fileloaded = true;
                }
                catch (Exception ex)
                {
                    VelteviaException bex = new VelteviaException(ex, "Could not read the localisation file.", "File Error: ");
                    bex.ProcessError();
                }
            }

        }

     
        /// <summary>
        /// Maps a vendor name to a small number by exact, case-sensitive match. Null, empty and
        /// unlisted names give 0, the neutral vendor. Some numbers have two accepted spellings; for
        /// example, both BPMN and XPDL give 6.
        /// </summary>
        private int GetVendorId(string vendorName)
        {
            int intVendor = 0;

            if (vendorName != null && vendorName.Length > 0 )
            {
                switch (vendorName)
                {
                    case "Fujitsu":
                        intVendor = 1;
                        break;
                    case "Tibco":
                        intVendor = 2;
                        break;
                    case "Appian":
                        intVendor = 3;
                        break;
                    case "ALVERO":
                        intVendor = 4;
                        break;
                    case "FileNet":
                        intVendor = 5;
                        break;
                    case "BPMN":
                        intVendor = 6;
                        break;
                    case "XPDL":
                        intVendor = 6;
                        break;
                    case "Savvion":
                        intVendor = 7;
                        break;
                    case "Tibco Studio":
                        intVendor = 8;
                        break;
                    case "TibcoStudio":
                        intVendor = 8;
                        break;
                    case "Adobe":
                        intVendor = 9;
                        break;
                    default:
                        intVendor = 0;
                        break;
                }
            }

            return intVendor;
        }


        /// <summary>
        /// Pads the number to three digits to form the key prefix used in the XML: 0 gives "000"
        /// and 8 gives "008".
        /// </summary>
        private string StringVendorID(string vendorName)
        {
            string vendorId = GetVendorId(vendorName).ToString();
            vendorId = vendorId.PadLeft(3, '0');
            return vendorId;
        }

        /// <summary>
        /// Load language strings to form object
        /// </summary>
        public void LoadLanguageStrings(Form form)
        {

            try
            {
                if (fileloaded == false)
                {
                    return;
                }

                // The finally block restores the default cursor whether localization succeeds,
                // fails or returns early.
                Cursor.Current = Cursors.WaitCursor;

                LoadFormLanguage(form);

                // Only the MDI children open at this moment are localized, each by its own form
                // name; a child opened later needs its own call.
                if (form.IsMdiContainer)
                {
                    Form[] children = form.MdiChildren;

                    foreach (Form childform in children)
                    {
                        LoadFormLanguage(childform);
                    }
                }

            }
            catch (VelteviaException bgex)
            {
                bgex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Reports whether the table has a Language element with exactly this id, without checking
        /// that it contains any sources. Null or empty input returns false. If the file failed to
        /// load, the query on the null navigator throws, the exception is traced, and false is
        /// returned.
        /// </summary>
        public bool IsLCIDUIPresent(string langLCID)
        {
            if (langLCID == null || langLCID == string.Empty)
            {
                return false;
            }

            
            bool bFound = false;

            try
            {
                string xPathSourceQuery = "//Language[@id=\"" + langLCID + "\"]";
                XPathNodeIterator iterator = xpathNav.Select(xPathSourceQuery);

                if (iterator.MoveNext())
                {
                    bFound = true;
                }

            
                        
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.TraceError();
                bFound = false;
            }

            return bFound;
        }
        /// <summary>
        /// Get the base directory in which we can find stencil files.
        /// </summary>
        /// <returns>
        /// <c>string</c> representing the path on success, and <c>null</c> on failure.
        /// </returns>
        public string GetVisioStencilBaseDirectory()
        {
            // Trims the executable path to its folder and keeps the trailing separator; for
            // example, "C:\Tools\app.exe" gives "C:\Tools\". Returns null when the path is
            // unknown, and the whole path when it contains no separator.
            string dir = GetVisioExeName();

            if (dir != null)
            {
                int index = dir.LastIndexOf(Path.DirectorySeparatorChar);
                if (index != -1)
                {
                    dir = dir.Substring(0, index + 1);
                }
            }

            return dir;
        }

        /// <summary>
        /// Get current process's EXE name with full path.
        /// </summary>
        /// <returns>
        /// <c>string</c> representing the full path of the executable file.
        /// Or <c>null</c> if failed to find it.
        /// </returns>
        private string GetVisioExeName()
        {
            // Returns null when reading the process module fails; the error is only traced, not
            // shown to the user.
            string exePathName = null;
            Process process = null;

            try
            {
                process = Process.GetCurrentProcess();
                exePathName = process.MainModule.FileName;
                // Under Mono the main module is the runtime itself; the host program is the one
                // it runs, from the application's folder.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    exePathName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName);
                }
            }
            catch (Exception ex)
            {
                VelteviaException gex = new VelteviaException(ex);
                gex.TraceError();
            }
            finally
            {
                if (process != null)
                {
                    // The Process object from GetCurrentProcess is disposed here; only the path
                    // string leaves this method.
                    process.Dispose();
                }
            }

            return exePathName;
        }


        

        /// <summary>
        /// This service determines which is the first stencil directory generated from the fallback mechanism
        /// </summary>
        /// <returns>
        /// String containing the first fallback stencil directory available.
        /// </returns>
        public string GetFirstStencilFallbackDirectory()
        {
            try
            {
                // Builds the cache on first use. Its first element is the folder for the installed
                // UI culture when that folder exists, otherwise the default-language folder; each
                // element's Value holds the folder path.
                if (this._StencilFallbackDirs == null)
                {
                    this.StencilLangFallbackPaths();
                }

                return ((DictionaryEntry)this._StencilFallbackDirs[0]).Value.ToString();

            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                // Errors are reported and then rethrown, so callers must handle the failure
                // themselves.
                throw gex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// This service returns the fallbacks path for a stencil language
        /// </summary>
        /// <returns>
        /// ArrayList containing the stencil directories for the fallback mechanism.
        /// </returns>
        public ArrayList StencilLangFallbackPaths()
        {
            // Once cached, the list is returned without checking whether its folders still exist.
            if (_StencilFallbackDirs != null)
            {
                return _StencilFallbackDirs;
            }

            try
            {
                string visioBaseStencilPath = GetVisioExeName();
                if (visioBaseStencilPath != null)
                {
                    int index = visioBaseStencilPath.LastIndexOf(Path.DirectorySeparatorChar);
                    if (index != -1)
                    {
                        visioBaseStencilPath = visioBaseStencilPath.Substring(0, index + 1);

                        // Uses the UI culture installed with the operating system, not the current
                        // thread's UI culture and not CurrentLanguageId.
                        CultureInfo ci = CultureInfo.InstalledUICulture;

                        // Candidate folders are named by decimal LCID under the executable's
                        // folder. With an installed LCID of 2057 and both folders present, the
                        // list holds (2057, "<dir>2057\") followed by (1033, "<dir>1033\").
                        if (Directory.Exists(visioBaseStencilPath + ci.LCID.ToString()) == true)
                        {
                            if (_StencilFallbackDirs == null)
                            {
                                _StencilFallbackDirs = new ArrayList(3);
                            }
                            _StencilFallbackDirs.Add(new DictionaryEntry(ci.LCID, visioBaseStencilPath + ci.LCID.ToString() + "\\"));
                        }
                        // The default-language folder is added only when its LCID differs from the
                        // installed culture's, so it never appears twice.
                        if (ci.LCID != DefaultLanguageID && Directory.Exists(visioBaseStencilPath + DefaultLanguageID) == true)
                        {
                            if (_StencilFallbackDirs == null)
                            {
                                _StencilFallbackDirs = new ArrayList(3);
                            }
                            _StencilFallbackDirs.Add(new DictionaryEntry(DefaultLanguageID, visioBaseStencilPath + DefaultLanguageID.ToString() + "\\"));
                        }
                    }
                }
                // Returns null when neither folder exists or the executable path is unknown.
                return _StencilFallbackDirs;
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                throw gex;
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
                throw bgex;
            }
        }

        /// <summary>
        /// Get language name from its ID
        /// </summary>
        public string GetLangNameFromID(string id)
        {
            // Looks up the display name for a language id in the "listLanguages" source of the
            // current language, so the name comes out in the current UI language. Returns empty
            // when the table is not loaded, the id is not found, or an error occurs; the value is
            // not passed through OEMReplace.
            string langname = string.Empty;

            try
            {
                if (fileloaded == false)
                {
                    return string.Empty;
                }

                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("//Language[@id=\"");
                sbQuery.Append(this._CurrentLanguageId);
                sbQuery.Append("\"]/Source[@name=\"listLanguages\"]/entry[@name=\"");
                sbQuery.Append(id);
                sbQuery.Append("\"]/@value");

                XPathNodeIterator iterator = xpathNav.Select(sbQuery.ToString());

                if (iterator.MoveNext())
                {
                    langname = iterator.Current.ToString();
                }
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
            }

            return langname;
        }

        /// <summary>
        /// Apply language settings based on given form
        /// </summary>
        private void LoadFormLanguage(Form form)
        {
            try
            {
                // Layout is suspended while many properties change and resumed once at the end.
                form.SuspendLayout();

                // Forms are matched to sources by their Name property. A form with no matching
                // source is left untouched, and so are its controls.
                XPathNavigator sourceNode = GetSourceNode(form.Name);

                if (sourceNode != null)
                {
                    GUILanguage.FormContext fcontext = new FormContext(form);

                    // The form's own entry, which has the same name as the source, is applied
                    // first; then the nested controls; then the menu items and column headers.
                    GetControlLanguage(form, sourceNode, fcontext.toolTip);

                    RecurControls(form.Controls, fcontext.toolTip, sourceNode);

                    // The form's fields are scanned a second time only when it has a menu or a
                    // list view to reach through them.
                    if (fcontext.mainMenu != null || fcontext.bHasListView == true)
                    {
                        GetOtherLanguage(form, fcontext, sourceNode);
                    }
                }
                form.ResumeLayout();
            }
            catch (VelteviaException bgex)
            {
                bgex.TraceError();
                throw bgex;
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
                throw bgex;
            }
        }


        /// <summary>
        /// This service returns a specific source node given an input name
        /// </summary>
        /// <returns>
        /// XPathNavigator containing the source node
        /// </returns>
        public XPathNavigator GetSourceNode(string sourceName)
        {
            //Invalid objects
            if (fileloaded == false || this._CurrentLanguageId == null)
            {
                return null;
            }

            //Query internal store
            XPathNavigator sourceNode = null;
            string xpathSourceQuery;
            XPathNodeIterator iterator;

            try
            {
                // Builds //Language[@id="L"]/Source[@name="S"], inserting both names unchanged
                // between double quotes.
                string[] tValues = new string[5];
                tValues[0] = "//Language[@id=\"";
                tValues[1] = this._CurrentLanguageId;
                tValues[2] = "\"]/Source[@name=\"";
                tValues[3] = sourceName;
                tValues[4] = "\"]";
                xpathSourceQuery = String.Concat(tValues);
                iterator = xpathNav.Select(xpathSourceQuery);


                //Exists
                if (iterator.MoveNext())
                {
                    // When several sources share the name, only the first in document order is
                    // returned; null means no match, no loaded file, or an error.
                    sourceNode = iterator.Current;
                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                sourceNode = null;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.TraceError();
                sourceNode = null;
            }
            catch
            {
                sourceNode = null;
            }

            return sourceNode;

        }	

        /// <summary>
        /// Apply control language settings
        /// </summary>
        private void GetControlLanguage(Control control, XPathNavigator sourceNode, ToolTip toolTip)
        {
            try
            {
                // Controls are matched by Name within the source, and only the first entry with
                // that name is used. A control with an empty Name matches only an entry whose name
                // attribute is empty.
                string xpathQuery = "./entry[@name=\"" + control.Name + "\"]";

                XPathNodeIterator iterator = sourceNode.Select(xpathQuery);

                bool bVSpec = false;

                if (iterator.MoveNext())
                {
                    XPathNavigator currentIterator = iterator.Current;
                    string tempGA = currentIterator.GetAttribute(AttributeIsVendorSpecific, String.Empty);

                    if (tempGA != String.Empty)
                    {
                        // Boolean.Parse accepts only true or false, in any letter case. Any other
                        // value throws, the exception is reported, and the control is left
                        // unchanged.
                        bVSpec = System.Boolean.Parse(tempGA);
                    }

                    if (bVSpec == false)
                    {
                          
                        //apply the attributes for this node
                        if (currentIterator.MoveToFirstAttribute() == true)
                        {
                            this.MatchControlProperty(control, currentIterator.Name, currentIterator.Value, toolTip);

                            while (currentIterator.MoveToNextAttribute() == true)
                            {
                                this.MatchControlProperty(control, currentIterator.Name, currentIterator.Value, toolTip);
                            }
                        }


                    }
                    else
                    {
                        // For the neutral vendor only its own vend child is wanted. For any other
                        // vendor, both the vendor's child and the neutral child are selected so
                        // that the neutral one can serve as a fallback.
                        if (this._VendorId == this._NeutralVendorId)
                        {
                            xpathQuery = "./vend[@name=\"" + this._VendorId + "\"]";
                        }
                        else
                        {
                            string[] tValues = new string[5];
                            tValues[0] = "./vend[@name=\"";
                            tValues[1] = this._VendorId;
                            tValues[2] = "\" or @name=\"";
                            tValues[3] = this._NeutralVendorId;
                            tValues[4] = "\"]";
                            xpathQuery = String.Concat(tValues);
                        }

                        XPathNodeIterator vendorIterator = currentIterator.Select(xpathQuery);

                        // When more than one child matches, only the child named after the current
                        // vendor is applied; when exactly one matches, it is applied whatever its
                        // name. For example, with vendor "002": if vend 002 and vend 000 are both
                        // present, Count is 2 and only 002 is applied; if only 000 is present, 000
                        // is applied.
                        bool bSpec = (vendorIterator.Count > 1);

                        while (vendorIterator.MoveNext())
                        {
                            currentIterator = vendorIterator.Current;

                            if (!bSpec || (this._VendorId == currentIterator.GetAttribute("name", String.Empty)))
                            {
                                if (currentIterator.MoveToFirstAttribute() == true)
                                {
                                    this.MatchControlProperty(control, currentIterator.Name, currentIterator.Value, toolTip);

                                    while (currentIterator.MoveToNextAttribute() == true)
                                    {
                                        this.MatchControlProperty(control, currentIterator.Name, currentIterator.Value, toolTip);
                                    }
                                }                               
                            }
                        }                       
                    }

                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
            }
        }


        private void MatchControlProperty(Control control, string propName, string propValue, ToolTip toolTip)
        {
            try
            {

                // The name attribute identifies the entry and is never assigned. Every other value
                // goes through OEMReplace, which also trims it.
                if (propName != null && propName.Length > 0 && !propName.Equals(GUILanguage.AttributeName))
                {
                    //Replace the Lornerio Name with OEM Name
                    propValue = this.OEMReplace(propValue);
                    //for tooltip, it needs to be handled diffently
                    if (propName.Equals(GUILanguage.AttributeToolTip))
                    {
                        if (toolTip != null)
                        {
                            toolTip.SetToolTip(control, propValue);

                            // For a NumericUpDown (exact type only), the tooltip is also set on
                            // its first two child controls, not only on the outer control.
                            if (control.GetType() == typeof(NumericUpDown))
                            {
                                //Need to set tooltips for the child controls
                                toolTip.SetToolTip(control.Controls[0], propValue);
                                toolTip.SetToolTip(control.Controls[1], propValue);
                            }
                        }

                    }
                    else
                    {
                        // Any other attribute is treated as a public property name on the
                        // control's runtime type, and the string is assigned unchanged. A property
                        // that is not of type string makes SetValue throw; the error is reported,
                        // that property stays unchanged, and later attributes are still applied.
                        PropertyInfo pInfo = control.GetType().GetProperty(propName);

                        if (pInfo != null)
                        {
                            pInfo.SetValue(control, propValue, null);
                        }
                    }
                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
            }
        
        }

        /// <summary>
        /// Localizes MenuItem and ColumnHeader objects held in fields of the form, because neither
        /// kind is in the Controls collection. A field's type must be exactly MenuItem or
        /// ColumnHeader, and menu items are handled only when the form has a MainMenu field.
        /// </summary>
        private void GetOtherLanguage(Control ctrl, GUILanguage.FormContext fcontext, XPathNavigator sourceNode)
        {

            try
            {
                FieldInfo[] fInfo = ctrl.GetType().GetFields(BindingFlags.NonPublic
                                                           | BindingFlags.Instance
                                                           | BindingFlags.Public);

                for (int i = 0; i < fInfo.Length; i++)
                {
                    if ((fcontext.mainMenu != null
                        && fInfo[i].FieldType.Equals(typeof(MenuItem))) ||
                        (fcontext.bHasListView == true
                        && fInfo[i].FieldType.Equals(typeof(ColumnHeader))))
                    {
                        object objHolder = fInfo[i].GetValue(ctrl);

                        if (objHolder != null)
                        {
                            // The field name, not any property of the object, selects the entry,
                            // so the table must use the field names.
                            GetObjectLanguage(objHolder, fInfo[i].Name, sourceNode);
                        }
                    }
                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
            }
        }


        /// <summary>
        /// Objects are matched by name the same way as controls. As for controls, values pass
        /// through OEMReplace before they are set.
        /// </summary>
        private void GetObjectLanguage(Object objItem, string objName, XPathNavigator sourceNode)
        {
            try
            {
                string xpathQuery = "./entry[@name=\"" + objName + "\"]";

                XPathNodeIterator iterator = sourceNode.Select(xpathQuery);

                bool bVSpec = false;

                // Only the first entry with this name is used; without a match the object keeps
                // its current values.
                if (iterator.MoveNext())
                {
                    XPathNavigator currentIterator = iterator.Current;

                    string tempGA = currentIterator.GetAttribute(AttributeIsVendorSpecific, String.Empty);

                    if (tempGA != String.Empty)
                    {
                        bVSpec = System.Boolean.Parse(tempGA);
                    }

                    // A non-vendor entry applies all of its attributes. A vendor entry chooses
                    // among its vend children by the same rule as GetControlLanguage.
                    if (bVSpec == false)
                    {
                        if (currentIterator.MoveToFirstAttribute() == true)
                        {
                            this.MatchObjectProperty(objItem, currentIterator.Name, this.OEMReplace(currentIterator.Value));

                            while (currentIterator.MoveToNextAttribute() == true)
                            {
                                this.MatchObjectProperty(objItem, currentIterator.Name, this.OEMReplace(currentIterator.Value));
                            }
                        }
                    }
                    else
                    {
                        if (this._VendorId == this._NeutralVendorId)
                        {
                            xpathQuery = "./vend[@name=\"" + this._VendorId + "\"]";
                        }
                        else
                        {
                            string[] tValues = new string[5];
                            tValues[0] = "./vend[@name=\"";
                            tValues[1] = this._VendorId;
                            tValues[2] = "\" or @name=\"";
                            tValues[3] = this._NeutralVendorId;
                            tValues[4] = "\"]";
                            xpathQuery = String.Concat(tValues);
                        }

                        XPathNodeIterator vendorIterator = currentIterator.Select(xpathQuery);

                        bool bSpec = (vendorIterator.Count > 1);

                        while (vendorIterator.MoveNext())
                        {
                            currentIterator = vendorIterator.Current;

                            if (!bSpec || (this._VendorId == currentIterator.GetAttribute("name", String.Empty)))
                            {
                                if (currentIterator.MoveToFirstAttribute() == true)
                                {
                                    this.MatchObjectProperty(objItem, currentIterator.Name, this.OEMReplace(currentIterator.Value));

                                    while (currentIterator.MoveToNextAttribute() == true)
                                    {
                                        MatchObjectProperty(objItem, currentIterator.Name, this.OEMReplace(currentIterator.Value));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);

                bgex.ProcessError();
            }
           
        }

        private void MatchObjectProperty(Object objItem, string propName, string propValue)
        {
            try
            {
                // Unlike MatchControlProperty, this has no special tooltip handling, so a ToolTip
                // attribute is set only when the object has a ToolTip property.
                if (propName != null && propName.Length > 0 && !propName.Equals(GUILanguage.AttributeName))
                {
                    PropertyInfo pInfo = objItem.GetType().GetProperty(propName);

                    if (pInfo != null)
                    {
                        pInfo.SetValue(objItem, propValue, null);
                    }
                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);

                bgex.ProcessError();
            }
        }

        /// <summary>
        /// Recursive call to apply language based on controls collection
        /// </summary>
        private void RecurControls(Control.ControlCollection parentControls, ToolTip toolTip, XPathNavigator sourceNode)
        {
            try
            {
                foreach (Control ctrl in parentControls)
                {
                    //User control can be have their own language files
                    if (ctrl is UserControl)
                    {
                        // A UserControl is looked up by its class name, not its Name, so every
                        // instance of that type shares one source. The UserControl itself gets no
                        // entry from the parent source, and when its type has no source, its
                        // children are not localized at all.
                        XPathNavigator userSourceNode = GetSourceNode(ctrl.GetType().Name);
                        if (userSourceNode != null 
                            && ctrl.Controls != null
                            && ctrl.Controls.Count > 0)
                        {
                            RecurControls(ctrl.Controls, toolTip, userSourceNode);
                        }
                    }
                    else
                    {
                        // An ordinary control takes its entry from the current source, and its
                        // children are searched in the same source, so controls with equal names
                        // in different containers receive the same entry.
                        this.GetControlLanguage(ctrl, sourceNode, toolTip);

                        if (ctrl.Controls != null
                            && ctrl.Controls.Count > 0)
                        {
                            //Treat child controls
                            RecurControls(ctrl.Controls, toolTip, sourceNode);
                        }
                    }

                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                // Failures are rethrown to LoadFormLanguage and from there to LoadLanguageStrings;
                // the rest of the collection is skipped.
                throw gex;
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
                throw bgex;
            }
        }


        /// <summary>
        /// Return error string from resource file
        /// </summary>
        public string GetErrorString(int errorNumber)
        {
            string errortxt = string.Empty;

            try
            {
                if (fileloaded)
                {
                    // The number is padded to four digits: 49 becomes "0049", so the key is
                    // "000-0049". For vendor 002 the key is "002-0049", with "000-0049" as the
                    // fallback.
                    string num = errorNumber.ToString().PadLeft(4, '0');
                    if (this._NeutralVendorId.Equals(this._VendorId))
                    {
                        errortxt = this.GetStringHelper(this._NeutralVendorId + "-" + num, SourceErrors);
                    }
                    else
                    {
                        errortxt = this.GetStringHelper(this._VendorId + "-" + num, this._NeutralVendorId + "-" + num, SourceErrors);
                    }
                }

            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                errortxt = string.Empty;
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.TraceError();
                errortxt = string.Empty;
            }

            // Only entry 0 falls back to ResourceNotFound. Any other missing number yields an
            // empty string, which the callers in this class replace with GetErrorString(0).
            if (errorNumber == 0 && errortxt.Length == 0)
            {
                errortxt = ResourceNotFound;
            }

            return errortxt;

        }


        /// <summary>
        /// Build Error String
        /// </summary>        
        public string BuildErrorString(int errorNumber, Exception ex)
        {
            string errortxt = string.Empty;

            try
            {
                StringBuilder sb = new StringBuilder();
                // vendorfound is cleared before the lookups. Any two-key lookup in this call that
                // finds the vendor's own key then sets it, including the lookup of the Error
                // message.
                vendorfound = false;
                if (fileloaded)
                {
                    // The result is the Error message text, the vendor id, a hyphen, the
                    // four-digit number, a space, the error text, a newline and the exception
                    // message if there is one. For vendor 002 with its own entry 49 this reads:
                    // Error text, then "002-0049 ", then the entry text, a newline and the
                    // exception message.
                    sb.Append(this.GetMessageString("Error"));//This is a Veltevia specific Error
                    errortxt = this.GetErrorString(errorNumber);

                    // An unknown number is shown with the text of entry 0, or with
                    // ResourceNotFound if entry 0 is also missing.
                    if (errortxt.Length == 0)
                    {
                        errortxt = this.GetErrorString(0);
                    }
                }

                if (vendorfound == true)
                {
                    sb.Append(this._VendorId);
                }
                else
                {
                    sb.Append(this._NeutralVendorId);
                }

                sb.Append("-");
                sb.Append(errorNumber.ToString().PadLeft(4, '0'));
                sb.Append(" ");
                sb.Append(errortxt);
                sb.Append("\n");

                if (ex != null)
                {
                    sb.Append(ex.Message);
                }

                errortxt = sb.ToString();
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                errortxt = string.Empty;
            }
            catch (Exception ex2)
            {
                VelteviaException bgex = new VelteviaException(ex2);
                bgex.TraceError();
                errortxt = string.Empty;
            }

            return errortxt;
        }


        /// <summary>
        /// Returns Message string from resource file
        /// </summary>
        public string GetMessageString(string msgName)
        {
            if (fileloaded == false)
            {
                return ResourceNotFound;
            }

            string msgtxt = string.Empty;

            try
            {
                // Message keys are the vendor id, a hyphen and the message name, read from the
                // Common source; for example, "002-Error" with "000-Error" as the fallback.
                if (this._VendorId == this._NeutralVendorId)
                {
                    msgtxt = this.GetStringHelper(this._NeutralVendorId + "-" + msgName, SourceCommon);
                }
                else
                {
                    msgtxt = this.GetStringHelper(this._VendorId + "-" + msgName, this._NeutralVendorId + "-" + msgName, SourceCommon);
                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                msgtxt = string.Empty;
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.TraceError();
                msgtxt = string.Empty;
            }

            // A missing message becomes the text of error entry 0, and that call never returns an
            // empty string, so callers always receive some text.
            if (msgtxt.Length == 0)
            {
                msgtxt = this.GetErrorString(0);
            }

            return msgtxt;
        }

        /// <summary>
        /// Return specified string from resource file
        /// </summary>
        public string GetString(string Name, string SourceName)
        {
            if (fileloaded == false)
            {
                return ResourceNotFound;
            }

            string txt = string.Empty;

            try
            {
                // The given name is used as the whole key, with no vendor prefix, and the value is
                // passed through OEMReplace.
                txt = this.GetStringHelper(Name, SourceName);
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                txt = string.Empty;
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.TraceError();
                txt = string.Empty;
            }

            if (txt.Length == 0)
            {
                txt = this.GetErrorString(0);
            }

            return txt;
        }

        /// <summary>
        /// Return specified string from resource file
        /// </summary>
        private string GetRawString(string Name, string SourceName)
        {
            // Returns the value attribute unchanged, or empty when the table is not loaded, the
            // entry is missing, or an error occurs. GetStringHelper adds the OEM replacement.
            if (fileloaded == false)
            {
                return string.Empty;
            }

            string txt = string.Empty;

            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("//Language[@id=\"");
                sbQuery.Append(this._CurrentLanguageId);
                sbQuery.Append("\"]/Source[@name=\"");
                sbQuery.Append(SourceName);
                sbQuery.Append("\"]/entry[@name=\"");
                sbQuery.Append(Name);
                sbQuery.Append("\"]/@value");

                XPathNodeIterator iterator = xpathNav.Select(sbQuery.ToString());

                if (iterator.MoveNext())
                {
                    txt = iterator.Current.ToString();
                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                txt = string.Empty;
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.TraceError();
                txt = string.Empty;
            }

            return txt;
        }

        /// <summary>
        /// Return specified string value using the OEM replacement before returning it to the caller.
        /// </summary>
        private string GetStringHelper(string Name, string SourceName)
        {
            return OEMReplace(GetRawString(Name, SourceName));
        }

        /// <summary>
        /// Get property string in accordance with Name and SourceName given.
        /// Note: PropName is the name of the property we want in the resource file!
        /// </summary>
        public string GetPropertyString(string Name, string SourceName, string PropName)
        {
            // Reads whichever attribute of the entry PropName names; for example, PropName
            // "ToolTip" returns that entry's tooltip text.
            if (fileloaded == false)
            {
                return ResourceNotFound;
            }
            string txt = string.Empty;

            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("//Language[@id=\"");
                sbQuery.Append(this._CurrentLanguageId);
                sbQuery.Append("\"]/Source[@name=\"");
                sbQuery.Append(SourceName);
                sbQuery.Append("\"]/entry[@name=\"");
                sbQuery.Append(Name);
                sbQuery.Append("\"]/@" + PropName);

                XPathNodeIterator iterator = xpathNav.Select(sbQuery.ToString());

                if (iterator.MoveNext())
                {
                    txt = iterator.Current.ToString();
                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                txt = string.Empty;
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.TraceError();
                txt = string.Empty;
            }

            //Added to have an error message if file not found.
            if (txt.Length == 0)
            {
                txt = this.GetErrorString(0);
            }

            // OEMReplace runs last, so it is also applied to any error text substituted above.
            return OEMReplace(txt);
        }

        /// <summary>
        /// Return specified string from resource file.
        /// </summary>
        private string GetStringHelper(string Name, string defaultName, string SourceName)
        {
            if (fileloaded == false)
            {
                return string.Empty;
            }

            string txt = string.Empty;

            try
            {
                // When a default name is given, the query becomes entry[@name="A" or @name="B"],
                // which returns both candidates in document order.
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("//Language[@id=\"");
                sbQuery.Append(this._CurrentLanguageId);
                sbQuery.Append("\"]/Source[@name=\"");
                sbQuery.Append(SourceName);
                sbQuery.Append("\"]/entry[@name=\"");
                sbQuery.Append(Name);

                if (defaultName != null)
                {
                    sbQuery.Append("\" or @name=\"");
                    sbQuery.Append(defaultName);
                }

                sbQuery.Append("\"]");

                XPathNodeIterator iterator = xpathNav.Select(sbQuery.ToString());

                if (defaultName != null)
                {
                    //The result is order by name
                    while (iterator.MoveNext())
                    {
                        // The vendor's own key wins, stops the loop and sets vendorfound;
                        // otherwise the value of the last neutral match read is kept. For example,
                        // if "002-Error" and "000-Error" are both present, the 002 value is
                        // returned; if only "000-Error" is present, its value is returned and
                        // vendorfound stays false.
                        if (Name.Equals(iterator.Current.GetAttribute("name", string.Empty)))
                        {
                            txt = iterator.Current.GetAttribute("value", string.Empty);
                            this.vendorfound = true;
                            break;
                        }
                        txt = iterator.Current.GetAttribute("value", string.Empty);
                    }
                }
                else
                {
                    if (iterator.MoveNext())
                    {
                        txt = iterator.Current.GetAttribute("value", string.Empty);
                    }
                }

            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
                txt = string.Empty;
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.TraceError();
                txt = string.Empty;
            }

            return this.OEMReplace(txt);
        }


        /// <summary>
        /// Start a comparison of the two specified languages to show differences
        /// </summary>
        /// <param name="firstLangID">string de-notting the primary language with which to compare with the second</param>
        /// <param name="secondLangID">string de-notting the secondary language with which to compare with the first</param>
        public void ShowDifferences(string firstLangID, string secondLangID)
        {
            StreamWriter stringWriter = null;
            string firstEntryName = null;

            try
            {
                // The report always replaces LangDiffs.txt in the reports directory, because
                // append is false and the stream length is reset to zero.
                stringWriter = new StreamWriter(ExportContext.GetReportsDirectory + "LangDiffs.txt", false);
                stringWriter.BaseStream.SetLength(0);

                // Only one direction is checked: items present in the first language and missing
                // from the second. Calling again with the ids swapped covers the other direction.
                stringWriter.WriteLine("Show differences that are in " + firstLangID + " and not in " + secondLangID);

                string xPathSourceQuery = "//Language[@id='" + secondLangID + "']";
                XPathNodeIterator iteratorSecond = xpathNav.Select(xPathSourceQuery);

                // A missing second language ends the report after one line; the finally block
                // still flushes and closes the file.
                if (iteratorSecond.MoveNext() == false)
                {
                    stringWriter.WriteLine("Language '" + secondLangID + "' not found.");
                    return;
                }

                xPathSourceQuery = "//Language[@id='" + firstLangID + "']/Source";
                XPathNodeIterator iterator = xpathNav.Select(xPathSourceQuery);

                XPathNavigator firstSource;
                XPathNavigator secondSource;
                while (iterator.MoveNext())
                {
                    // Sources, entries and vend children are paired by their name attributes,
                    // written between single quotes in the queries.
                    xPathSourceQuery = "./Source[@name='" + iterator.Current.GetAttribute("name", string.Empty) + "']";
                    XPathNodeIterator secondSourceIterator = iteratorSecond.Current.Select(xPathSourceQuery);

                    if (secondSourceIterator == null || secondSourceIterator.Count == 0)
                    {
                        stringWriter.WriteLine("Source '" + iterator.Current.GetAttribute("name", string.Empty) + "' not found.");
                        continue;
                    }

                    stringWriter.WriteLine("Source " + iterator.Current.GetAttribute("name", string.Empty));

                    // When several sources or entries in the second language share a name, only
                    // the first one is compared.
                    secondSourceIterator.MoveNext();
                    firstSource = iterator.Current;
                    secondSource = secondSourceIterator.Current;

                    XPathNodeIterator firstEntryIterator = firstSource.Select("./entry");

                    XPathNodeIterator entryAttrIterator;
                    XPathNodeIterator secondEntryIterator = null;

                    while (firstEntryIterator.MoveNext())
                    {

                        firstEntryName = firstEntryIterator.Current.GetAttribute("name", string.Empty);
                        xPathSourceQuery = "./entry[@name='" + firstEntryName + "']";
                        secondEntryIterator = secondSource.Select(xPathSourceQuery);

                        // An entry missing from the second source is reported, and its attributes
                        // are not examined.
                        if (secondEntryIterator == null || secondEntryIterator.Count == 0)
                        {
                            stringWriter.WriteLine("\tEntry '" + firstEntryName + "' not found.");
                            continue;
                        }

                        secondEntryIterator.MoveNext();
                        entryAttrIterator = firstEntryIterator.Current.Select("./@*");

                        bool bComp = false;

                        while (entryAttrIterator.MoveNext())
                        {
                            string attrName = entryAttrIterator.Current.Name;

                            //Skip name
                            if (attrName == "name")
                                continue;

                            // IsVSpecific is compared as a boolean, so "True" and "true" count as
                            // equal; a value that Convert.ToBoolean rejects is reported as
                            // invalid. All other attributes are checked only for presence, not for
                            // value.
                            if (entryAttrIterator.Current.Name == "IsVSpecific")
                            {
                                string firstValue = entryAttrIterator.Current.ToString();
                                string secondValue = secondEntryIterator.Current.GetAttribute(attrName, string.Empty);

                                // GetAttribute returns an empty string both for a missing
                                // attribute and for an empty one, so both cases are reported as
                                // not found.
                                if (secondValue == string.Empty)
                                {
                                    stringWriter.WriteLine("\t\tAttribute '" + entryAttrIterator.Current.Name + "' not found for entry '" + firstEntryName);
                                    continue;
                                }
                                else
                                {
                                    try
                                    {
                                        //Boolean will be the same

                                        if (System.Convert.ToBoolean(firstValue) != System.Convert.ToBoolean(secondValue))
                                        {
                                            stringWriter.WriteLine("\t\tAttribute '" + entryAttrIterator.Current.Name + "' value differ for entry '" + firstEntryName);
                                        }
                                        else
                                        {
                                            // Matching IsVSpecific values enable the vend
                                            // comparison below, even when both values are false.
                                            bComp = true;    
                                        }
                                    }
                                    catch
                                    {
                                        stringWriter.WriteLine("\t\tAttribute '" + entryAttrIterator.Current.Name + "' invalid value for entry '" + firstEntryName);
                                    }
                                    continue;
                                }
                            }
                            else if (secondEntryIterator.Current.GetAttribute(attrName, string.Empty) == string.Empty)
                            {
                                stringWriter.WriteLine("\t\tAttribute '" + entryAttrIterator.Current.Name + "' not found for entry '" + firstEntryName);
                            }
                        }


                        //Do a second pass on vendor value
                        // The IsVSpecific must be  as such otherwise there is nothing to check
                        // Done at this extra level
                        if (bComp)
                        {
                            // Each vend child of the first entry must have a vend child of the
                            // same name in the second entry, and every attribute except name must
                            // be present there as well.
                            XPathNodeIterator firstEntryVenIterator = firstEntryIterator.Current.Select("./vend");


                            while (firstEntryVenIterator.MoveNext())
                            {
                                string vendName = firstEntryVenIterator.Current.GetAttribute("name", string.Empty);

                                XPathNodeIterator secondEntryVenIterator = secondEntryIterator.Current.Select("./vend[@name='" + vendName + "']");

                                if (secondEntryVenIterator == null || secondEntryVenIterator.Count == 0)
                                {
                                    stringWriter.WriteLine("\t\tVendor entry '" + vendName + "' not found.");
                                    continue;
                                }

                                secondEntryVenIterator.MoveNext();
                                XPathNodeIterator venAttrIterator = firstEntryVenIterator.Current.Select("./@*");

                                while (venAttrIterator.MoveNext())
                                {
                                    string venAttrName = venAttrIterator.Current.Name;

                                    //Skip name
                                    if (venAttrName == "name")
                                        continue;

                                    if (secondEntryVenIterator.Current.GetAttribute(venAttrName, string.Empty) == string.Empty)
                                    {
                                        stringWriter.WriteLine("\t\t\tAttribute '" + venAttrIterator.Current.Name + "' not found for vendor entry '" + vendName);
                                    }


                                }
                            }
                        }

                    }
                }

            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
            }
            finally
            {
                // Closing in finally writes whatever was produced, even when an error stopped the
                // comparison.
                if (stringWriter != null)
                {
                    stringWriter.Flush();
                    stringWriter.Close();
                }
            }
            
        }

        #region "OEM Support Methods"

        /// <summary>
        /// Replaces each of the three placeholders wherever it occurs and trims surrounding
        /// whitespace. In OEM mode the replacement names come from vendorContext; otherwise they
        /// come from the built-in constants, so "[*Veltevia*] ready" becomes the VelteviaName value
        /// followed by " ready".
        /// </summary>
        private string OEMReplace(string input)
        {
            string returnedString = input;
            if (GUIContext.OEMVersion)
            {
                returnedString = returnedString.Replace(VelteviaLongPlaceHolder, this.vendorContext.OEMVelteviaReplaceLong)
                                               .Replace(VelteviaPlaceHolder, this.vendorContext.OEMVelteviaReplace)
                                               .Replace(VendorPlaceHolder, this.vendorContext.OEMLornerioReplace)
                                               .Trim();
            }
            else
            {
                returnedString = returnedString.Replace(VelteviaLongPlaceHolder, GUILanguage.VelteviaLongName)
                                               .Replace(VelteviaPlaceHolder, GUILanguage.VelteviaName)
                                               .Replace(VendorPlaceHolder, GUILanguage.LornerioName)
                                               .Trim();
            }
            return returnedString;
        }

        #endregion

        /// <summary>
        /// Load grid header language
        /// </summary>
        public void LoadGridHeaderLanguage(DataGridTableStyle gridStyle, string sourceName)
        {
            try
            {
                if (fileloaded == false)
                {
                    return;
                }

                // Each column style with a MappingName is matched to the entry of that name, and
                // attributes such as HeaderText are assigned to the column style by reflection.
                // Columns with an empty MappingName are skipped.
                XPathNavigator sourceNode = GetSourceNode(sourceName);

                if (sourceNode == null)
                {
                    return;
                }

                foreach (DataGridColumnStyle colStyle in gridStyle.GridColumnStyles)
                {
                    if (colStyle.MappingName != null && colStyle.MappingName.Length > 0)
                    {
                        this.GetObjectLanguage(colStyle, colStyle.MappingName, sourceNode);
                    }
                }
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();

            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
            }
        }

        /// <summary>
        /// Build grid header source
        /// </summary>
        public DataTable GridHeaderSource(string sourceName)
        {
            // Always returns a two-column name/value table. It is empty when the table is not
            // loaded, and when an error occurs it keeps the rows added before the failure.
            DataTable dt = new DataTable(sourceName);

            dt.Columns.Add("name");
            dt.Columns.Add("value");

            if (fileloaded == false)
            {
                return dt;
            }


            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("//Language[@id=\"");
                sbQuery.Append(this._CurrentLanguageId);
                sbQuery.Append("\"]/Source[@name=\"");
                sbQuery.Append(sourceName);
                sbQuery.Append("\"]/entry");

                XPathNodeIterator iterator = xpathNav.Select(sbQuery.ToString());

                string tvspec = null;

                while (iterator.MoveNext())
                {
                    bool bVSpec = false;
                    DataRow dr = dt.NewRow();

                    if (iterator.Current.GetAttribute(AttributeIsVendorSpecific, string.Empty) != String.Empty)
                    {
                        bVSpec = System.Boolean.Parse(iterator.Current.GetAttribute(AttributeIsVendorSpecific, string.Empty));
                    }

                    dr["name"] = iterator.Current.GetAttribute(AttributeName, string.Empty);

                    // A vendor entry takes HeaderText from its vend children by the same
                    // preference rule as GetControlLanguage. When no vend child matches, the row
                    // is still added with no value; a non-vendor entry uses its own HeaderText
                    // after OEM replacement.
                    if (bVSpec)
                    {
                        tvspec = "./vend[@name=\"" + this._VendorId + "\"]";

                        if (this._VendorId == this._NeutralVendorId)
                        {
                            tvspec = "./vend[@name=\"" + this._VendorId + "\"]";
                        }
                        else
                        {
                            string[] tValues = new string[5];
                            tValues[0] = "./vend[@name=\"";
                            tValues[1] = this._VendorId;
                            tValues[2] = "\" or @name=\"";
                            tValues[3] = this._NeutralVendorId;
                            tValues[4] = "\"]";
                            tvspec = String.Concat(tValues);
                        }

                        XPathNodeIterator viterator = iterator.Current.Select(tvspec);

                        bool bSpec = (viterator.Count > 1);

                        while (viterator.MoveNext())
                        {
                            if (!bSpec || (this._VendorId == viterator.Current.GetAttribute("name", string.Empty)))
                            {
                                dr["value"] = this.OEMReplace(viterator.Current.GetAttribute("HeaderText", string.Empty));
                            }
                        }
                    }
                    else
                    {
                        dr["value"] = this.OEMReplace(iterator.Current.GetAttribute("HeaderText", string.Empty));
                    }
                    dt.Rows.Add(dr);
                }

                // Marks every row as Unchanged.
                dt.AcceptChanges();

            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);
                bgex.ProcessError();
            }

            return dt;
        }


        /// <summary>
        /// Return list source string from resource file for combobox's list source binding
        /// </summary>
        public DataTable GetListSource(string sourceName)
        {
            // Builds combo box rows from entry names and values. Unlike GridHeaderSource, rows can
            // be dropped by a use attribute, and values are not passed through OEMReplace.
            DataTable dt = new DataTable(sourceName);

            dt.Columns.Add("name");
            dt.Columns.Add("value");

            if (fileloaded == false)
            {
                return dt;
            }

            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("//Language[@id=\"");
                sbQuery.Append(this._CurrentLanguageId);
                sbQuery.Append("\"]/Source[@name=\"");
                sbQuery.Append(sourceName);
                sbQuery.Append("\"]/entry");

                XPathNodeIterator iterator = xpathNav.Select(sbQuery.ToString());

                while (iterator.MoveNext())
                {
                    // Here IsVSpecific is read leniently: a missing or unparsable value counts as
                    // false instead of throwing.
                    if (GetBoolValue(iterator.Current.GetAttribute(AttributeIsVendorSpecific, string.Empty), false))
                    {
                        string tvspec = string.Empty;

                        if (this._VendorId == this._NeutralVendorId)
                        {
                            tvspec = "./vend[@name='" + this._VendorId + "']";
                        }
                        else
                        {
                            string[] tValues = new string[5];
                            tValues[0] = "./vend[@name='";
                            tValues[1] = this._VendorId;
                            tValues[2] = "' or @name='";
                            tValues[3] = this._NeutralVendorId;
                            tValues[4] = "']";
                            tvspec = String.Concat(tValues);
                        }

                        XPathNavigator tNavigator = null;

                        XPathNodeIterator titerator = iterator.Current.Select(tvspec);

                        // Prefers the vend child named after the current vendor; failing that, it
                        // takes the first matching child in document order, which can only be the
                        // neutral one. For example, with vend 000 (value A) and vend 002
                        // (use="false"): vendor 002 selects 002 and adds no row, while vendor 000
                        // selects 000 and adds a row with value A.
                        while (titerator.MoveNext())
                        {
                            if (titerator.Current.GetAttribute("name", string.Empty) == this._VendorId)
                            {
                                tNavigator = titerator.Current;
                                break;
                            }

                            if (tNavigator == null)
                            {
                                tNavigator = titerator.Current;
                            }
                        }

                        //Get additional attributes
                        if (tNavigator != null && GetBoolValue(tNavigator.GetAttribute("use", string.Empty), true))
                        {
                            DataRow dr = dt.NewRow();
                            dr["name"] = iterator.Current.GetAttribute("name", string.Empty);
                            dr["value"] = tNavigator.GetAttribute("value", string.Empty);
                            dt.Rows.Add(dr);

                        }
                    }
                    else
                    {
                        if (GetBoolValue(iterator.Current.GetAttribute("use", string.Empty), true))
                        {
                            DataRow dr = dt.NewRow();
                            dr["name"] = iterator.Current.GetAttribute("name", string.Empty);
                            dr["value"] = iterator.Current.GetAttribute("value", string.Empty);
                            dt.Rows.Add(dr);
                        }
                    }


                }
                dt.AcceptChanges();
            }
            catch (VelteviaException gex)
            {
                gex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bgex = new VelteviaException(ex);

                bgex.ProcessError();
            }
            return dt;
        }

        /// <summary>
        /// Get boolean value from a string
        /// </summary>
        private bool GetBoolValue(string bvalue, bool defaultVal)
        {
            // Returns defaultVal for null, for empty text, and for text that Boolean.Parse
            // rejects. For example, ("yes", true) gives true and ("FALSE", true) gives false.
            bool tvalue = defaultVal;

            try
            {
                if (bvalue != null && bvalue.Length > 0)
                {
                    tvalue = System.Boolean.Parse(bvalue);
                }
            }
            catch
            {
                tvalue = defaultVal;
            }

            return tvalue;
        }

        #endregion
	}
	
}
