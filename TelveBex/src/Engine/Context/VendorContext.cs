/*
 * Keeps one process-wide set of vendor settings in static fields and moves them between memory and
 * an XML file of Key elements grouped under section elements below the root. SetVendorMenuConfig
 * drives a load: ResetValues runs, then ReadConfiguration saves any pending in-memory change,
 * clears the settings, parses each Key through ParseConfigurationNode and validates the result.
 * Switch-style settings are ConfigKey objects in a shared hashtable that GetKeyObject fills on
 * demand with defaults; the rest sit in plain fields. Setters and ConfigKey change events raise
 * one shared dirty flag, and SaveConfig rewrites the whole file only while that flag is set.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;
using TelveBex.Utility;
using TelveBex.Reporting;
using TelveBex.Utility.Language;

namespace TelveBex.Engine.Context
{
	/// <summary>
	/// Only three fields belong to an instance: the export context, the XML writer and the GUI
	/// context. Every setting is static, so separate VendorContext objects read and change the same
	/// values, and a load through any instance replaces them for all.
	/// </summary>
	public class VendorContext
	{
        #region XML configuration Tags and Attributes

        /// <summary>
        /// Values of the Name attribute on Key elements. Most export names here become ConfigKey
        /// entries carrying Value, Enabled and Display flags, while ExportCSVSeparator maps to a
        /// plain field in ParseConfigurationNode.
        /// </summary>
        private const string KEY_EXPORT_ADD_START_STOP                      = "ExportAddStartStop";
        private const string KEY_EXPORT_ANNOTATE_PACKAGE                    = "ExportAnnotatePackage";
        private const string KEY_EXPORT_ANNOTATE_PROCESS                    = "ExportAnnotateProcess";
        private const string KEY_EXPORT_ENABLE_OUTPUT_TRANSFORMATION        = "ExportEnableOutputTransformation";
        private const string KEY_EXPORT_DEL_PARTIAL_EXP                     = "ExportDelPartialExp";
        private const string KEY_EXPORT_FIX_MAPPING_ERRORS                  = "ExportFixMappingErrors";
        private const string KEY_EXPORT_EXTRACT_SHAPE_RANGE                 = "ExportExtractShapeRange";
        private const string KEY_EXPORT_REPLACE_PROCESS                     = "ExportReplaceProcess";
        private const string KEY_EXPORT_JOINSPLIT_TYPE                      = "ExportJoinSplitType";
        private const string KEY_EXPORT_UNKNOWN_TO_TASK                     = "ExportUnknownToTask";
        private const string KEY_EXPORT_USE_MAPPING_DEFAULTS                = "ExportUseMappingDefaults";
        private const string KEY_EXPORT_CSVSEPARATOR                        = "ExportCSVSeparator";
        private const string KEY_EXPORT_PROCESS_PER_PAGE                    = "ExportProcessPerPage";
        private const string KEY_EXPORT_PROCESS_PER_CONNECTED_MASS          = "ExportProcessPerConnectedMass";
        private const string KEY_EXPORT_SEPARATE_FILE_PER_PROCESS           = "ExportSeparateFilesPerProcess";

        private const string KEY_IMPORT_UNKNOWN_TO_TASK                     = "ImportUnknownToTask";
        private const string KEY_IMPORT_USE_MAPPING_DEFAULTS                = "ImportUseMappingDefaults";
        private const string KEY_IMPORT_CREATE_PAGE_FOR_EACH_PROCESS        = "ImportCreatePageForEachProcess";
        private const string KEY_IMPORT_DEL_PARTIAL_IMP                     = "ImportDelPartialImp";
        private const string KEY_IMPORT_FIX_MAPPING_ERRORS                  = "ImportFixMappingErrors";
        private const string KEY_IMPORT_FIX_DISPLAY_MENU_ITEM               = "ImportDisplayMenuItem";
        private const string KEY_IMPORT_USE_NODE_GRAPHIC_INFO               = "ImportUseNodeGraphicInfo";

        /// <summary>
        /// IconDirectory and ShapeFile are also the only two keys that the one-argument
        /// ReadConfiguration pulls from another vendor's file.
        /// </summary>
        private const string KEY_ICON_DIRECTORY                             = "IconDirectory";
        private const string KEY_SHAPE_FILE                                 = "ShapeFile";
        private const string KEY_SHAPE_ORIGIN                               = "ShapeOrigin";
        private const string KEY_SHEET_ORIGIN                               = "SheetOrigin";

        /// <summary>
        /// StartNodeID and StopNodeID may appear several times in a file and collect into lists;
        /// the other identifiers keep the last value read.
        /// </summary>
        private const string KEY_ACTIVITY_NODE_ID                           = "ActivityNodeID";
        private const string KEY_FILE_INFORMATION_ID                        = "FileInformationID";
        private const string KEY_FLOW_CONDITION_ID                          = "FlowConditionID";
        private const string KEY_FLOW_DEFAULT_ID                            = "FlowDefaultID";
        private const string KEY_FLOW_NORMAL_ID                             = "FlowNormalID";
        private const string KEY_GENERAL_CONNECTOR_SHAPE_ID                 = "GeneralConnectorShapeId";
        private const string KEY_JOIN_NODE_ID                               = "JoinNodeID";
        private const string KEY_PROCESS_INFORMATION_ID                     = "ProcessInformationID";
        private const string KEY_SPLIT_NODE_ID                              = "SplitNodeID";
        private const string KEY_START_NODE_ID                              = "StartNodeID";
        private const string KEY_STOP_NODE_ID                               = "StopNodeID";

        /// <summary>
        /// Branding keys, which SaveConfig writes under a section element that is itself named by
        /// KEY_VENDOR.
        /// </summary>
        private const string KEY_OEM_LOGO                                   = "OEMLogo";
        private const string KEY_OEM_ICON                                   = "OEMIcon";
        private const string KEY_OEM_GIF                                    = "OEMGif";
        private const string KEY_VENDOR                                     = "Vendor";
        private const string KEY_VENDOR_DISPLAY                             = "DisplayVendor";
        private const string KEY_DISPLAY_NAME                               = "DisplayName";
        private const string KEY_OEM_REPLACE_VENDOR                         = "OEMReplaceVendor";
        private const string KEY_OEM_REPLACE_SHORT                          = "OEMReplaceShort";
        private const string KEY_OEM_REPLACE_LONG                           = "OEMReplaceLong";
        private const string KEY_VENDOR_ACTIVATION                          = "VendorActivation";
        private const string KEY_VENDOR_BITMAP_FILE                         = "VendorBitmapFile";
        private const string KEY_VENDOR_SUPPORT                             = "VendorSupport";
        private const string KEY_VENDOR_URL                                 = "VendorURL";
        private const string KEY_VENDOR_SPLASH                              = "VendorSplash";

        /// <summary>
        /// RecentMapping is matched as a prefix followed by a slot number, after the switch in
        /// ParseConfigurationNode, not as one of its cases.
        /// </summary>
        private const string KEY_ADD_SHAPES                                 = "AddShapes";
        private const string KEY_BY_PASS_SETTINGS                           = "ByPassSettings";
        private const string KEY_ENABLE_ROUND_TRIP                          = "EnableRoundTrip";
        private const string KEY_ENABLE_TEXT_MAPPING                        = "EnableTextMapping";
        private const string KEY_RECENT_MAPPING                             = "RecentMapping";
        private const string KEY_ALLOW_SWITCH_SHAPES_FILE                   = "AllowSwitchShapesFile";
        private const string KEY_CSS_FILE                                   = "CSSFile";
        private const string KEY_EXPANSION_FACTOR                           = "ExpansionFactor";
        private const string KEY_SEPARATE_INTO_PROCESSES                    = "SeparateIntoProcesses";
        private const string KEY_LAST_LANGUAGE_ATTRIBUTE                    = "LastLanguageAttribute";
        private const string KEY_MAPPING_IN_FILE                            = "MappingInFile";
        private const string KEY_MAPPING_OUT_FILE                           = "MappingOutFile";
        private const string KEY_OFFSET_INTER_PAGE                          = "OffsetInterPage";
        private const string KEY_OUTPUT_TRANSFORMATION_FILE                 = "OutputTransformationFile";
        private const string KEY_SHOW_TOOL_BAR                              = "ShowToolBar";
        private const string KEY_SINGLE_PROCESS_PER_FILE                    = "SingleProcessPerFile";
        private const string KEY_WRITE_UTF8_FILE                            = "WriteUTF8File";
        private const string KEY_WRITE_3BYTE_ORDER_MASK                     = "Write3ByteOrderMark";
        private const string KEY_USE_LOCALIZED_DATETIME_FORMAT              = "UseLocalizedDateTimeFormat";
        private const string KEY_USE_DATAFIELD_INITIAL_VALUE                = "UseDataFieldInitialValue";
        private const string KEY_DOCUMENT_DEFINITION_FILE                   = "DocumentDefinitionFile";

        /// <summary>
        /// ReplaceCR is stored as a switch ConfigKey, but SaveConfig writes only its Value, so on
        /// the next read its Enabled and Display fall back to true.
        /// </summary>
        private const string KEY_REPLACE_CR                                 = "ReplaceCR";

        /// <summary>
        /// Attribute names of a Key element. Enabled and Display are written only for switch-style
        /// ConfigKey entries.
        /// </summary>
        private const string ATT_NAME                                       = "Name";
        private const string ATT_VALUE                                      = "Value";
        private const string ATT_ENABLED                                    = "Enabled";
        private const string ATT_DISPLAY                                    = "Display";

        /// <summary>
        /// Number of recent-mapping slots. It sizes the array, caps the slot number parsed from a
        /// RecentMappingN name and bounds the loop that writes RecentMapping1 to RecentMapping4.
        /// </summary>
        private const int MAX_RECENT_MAPPINGS                               = 4;

        #endregion

		#region Local Variables

		/// <summary>
		/// Most recent mapping comes first. A null entry is an empty slot, which getRecentMapping
		/// returns as an empty string. InitializeRecentMappings replaces this array instead of
		/// clearing it.
		/// </summary>
		private static string[] mRecentMapping = new string[MAX_RECENT_MAPPINGS];
		/// <summary>
		/// Every StartNodeID value read, without duplicates. The StartNodeID property exposes only
		/// the first one, while IsStartNodeID tests against all of them.
		/// </summary>
		private static ArrayList mStartNodeID = new ArrayList();
		private static ArrayList mStopNodeID = new ArrayList();

        /// <summary>
        /// Maps each switch-style key name to its ConfigKey. Entries come from the file through
        /// AddConfigKeyObject, or GetKeyObject creates them with defaults on first access.
        /// ResetConfigurationValues empties the table before each read.
        /// </summary>
        private static Hashtable _hConfigKeys = new Hashtable();
       
		private static bool mAddShapes = false;
		/// <summary>
		/// Dirty flag shared by all instances. Several property setters and every ConfigKey change
		/// event set it; ReadConfiguration and SaveConfig check it. It is cleared only after a read
		/// or after a write that completes.
		/// </summary>
		private static bool mSettingChanged = false;
		/// <summary>
		/// Starts true, but ResetConfigurationValues sets it to false, so after any load it is true
		/// only if the file says so.
		/// </summary>
		private static bool mSingleProcessPerFile = true;
        private static bool mByPassSettings = false;
        /// <summary>
        /// Same pattern as mSingleProcessPerFile: true at first, then false after a reset unless
        /// the file sets WriteUTF8File.
        /// </summary>
        private static bool mWriteUTF8File = true;

		/// <summary>
		/// ReadConfiguration accepts only 1 to 10 inclusive. A value outside that range makes the
		/// load report failure, but the value itself is kept.
		/// </summary>
		private static decimal mExpansionFactor = 1;

		/// <summary>
		/// Default 100. ResetConfigurationValues restores it, and it is the fallback when the
		/// OffsetInterPage attribute is missing.
		/// </summary>
		private static int mOffsetInterPage = 100;

		private static string mActivityNodeID = string.Empty;
		private static string mIconDirectory = string.Empty;
		private static string mJoinNodeID = string.Empty;
        private static string mFileInformationID = string.Empty;
        private static string mProcessInformationID = string.Empty;

		/// <summary>
		/// File name relative to the data directory. RestoreShapesFile and the shapes-file
		/// existence check in ReadConfiguration both append it to a directory path.
		/// </summary>
		private static string mShapeFile = "";
		private static string mShapeOrigin = "";
		private static string mSheetOrigin = "";
		/// <summary>
		/// Raw mapping file names as stored. The MappingInFile and MappingOutFile getters resolve
		/// relative names against the transforms directory.
		/// </summary>
		private static string mTransInFile = string.Empty;
		private static string mTransOutFile = string.Empty;
		/// <summary>
		/// These starting vendor strings apply only before the first load. ResetConfigurationValues
		/// empties Vendor and the activation, bitmap, support, URL and splash values, but leaves
		/// DisplayVendor and DisplayName as they were.
		/// </summary>
		private static string mVendor = "BPMN";
		private static string mDisplayVendor = "BPMN";
		private static string mDisplayName = "Lornerio";
		private static string mVendorActivation = "activation@vendor.example";
        private static string mVendorBitmapFile = "logo_veltevia.gif";
		private static string mVendorSupport = "support@vendor.example";
		private static string mVendorURL = "http://www.vendor.example";
		private static string mVendorSplash = "";
		private static string msOEMVendorLogo = string.Empty;
		private static string msOEMVendorIcon = string.Empty;
		private static string msOEMVendorGIF = string.Empty;
		/// <summary>
		/// The three OEM replace strings are not cleared by ResetConfigurationValues, so a value
		/// from an earlier load survives a file that lacks the matching key.
		/// </summary>
		private static string mOEMLornerioReplace = string.Empty;
		private static string mOEMVelteviaReplace = string.Empty;
		private static string mOEMVelteviaReplaceLong = string.Empty;
		private static string mGeneralConnectorShapeId = string.Empty;
		private static string mCSSFile = string.Empty;
		private static bool mEnableRoundTrip = false;
		private static bool mEnableTextMapping = false;
		/// <summary>
		/// Comma by default and as the fallback when the attribute is missing. It is not reset
		/// between loads.
		/// </summary>
		private static string mExportCSVSeparator = ",";
		private static bool mShowToolBar = false;
		private static string mSplitNodeID = string.Empty;
        private static string mFlowDefaultID = string.Empty;
		private static string mFlowNormalID = string.Empty;
        private static string mFlowConditionID = string.Empty;
		private static bool mAllowSwitchShapesFile = false;
		private static string mOutputTransformationFile = string.Empty;
		private static string mLastLanguageAttribute = string.Empty;
        /// <summary>
        /// ResetConfigurationValues clears none of this flag, mUseDataFieldInitialValue or
        /// mDocumentDefinitionFile, so they carry over from one load to the next when the file
        /// omits them.
        /// </summary>
        private static bool mUseLocalizedDateTimeFormat = false;
        private static bool mUseDataFieldInitialValue = false;
        private static bool mImportDisplayMenuItem = true;
        private static string mDocumentDefinitionFile = string.Empty;
        
        private static bool mUseDataFieldIsArray = true;

        /// <summary>
        /// Supplies the vendor file name, the per-vendor file lookup and the Debug switch used by
        /// the read, save and debug methods.
        /// </summary>
        private ExportContext VelteviaContext = new ExportContext();
		/// <summary>
		/// Created by SaveConfig for the span of one write. The WriteKey overloads need it to be
		/// open.
		/// </summary>
		private System.Xml.XmlTextWriter xmlWriter;
		private GUIContext GuiContext = new GUIContext();

        /// <summary>
        /// ParseConfigurationNode reads the ExportExtractShapeRange value into
        /// ExportShapeRangeOption with Enum.Parse, falling back to All.
        /// </summary>
        public enum ExportShapeRangeOption { All, Connected }
        public enum ExportPageRangeOption {RegionSelected, CurrentPage, AllPages, Range}
        /// <summary>
        /// The page-range choice and its From/To bounds live only in memory: they are neither read
        /// from nor written to the configuration file.
        /// </summary>
        private static ExportPageRangeOption mExportPageRange = ExportPageRangeOption.AllPages;
        private static int mPageFrom = 0;
        private static int mPageTo = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the slot count so callers can loop over getRecentMapping indexes 0 to this value
        /// minus one.
        /// </summary>
        public static int NoMaxRecentFileList
		{
			get { return MAX_RECENT_MAPPINGS; }
		}

		/// <summary>
		/// UseDataFieldInitialValue and UseDataFieldIsArray compare this value exactly, including
		/// case.
		/// </summary>
		public string Vendor
		{
			get{return mVendor;}
			set{mVendor = value;}
        }

        public string DisplayVendor
        {
            get{return mDisplayVendor;}
            set{mDisplayVendor = value;}
        }

		public string DisplayName
		{
			get{return (mDisplayName);}
			set{(mDisplayName) = value;}
		}

		public string OEMVelteviaReplace
		{
			get{return mOEMVelteviaReplace;}
			set{mOEMVelteviaReplace = value;}
		}

		public string OEMVelteviaReplaceLong
		{
			get{return mOEMVelteviaReplaceLong;}
			set{mOEMVelteviaReplaceLong = value;}
		}

		public string OEMLornerioReplace
		{
			get{return mOEMLornerioReplace;}
			set{mOEMLornerioReplace = value;}
		}

        public string ShapeFile
		{
			get{return mShapeFile;}
			// Marks the settings dirty, so a change is written by the next SaveConfig or by the
			// save at the start of the next ReadConfiguration.
			set{mShapeFile = value; mSettingChanged = true;}
		}

		public string SheetOrigin
		{
			get{return mSheetOrigin;}
			set{mSheetOrigin = value;}
		}

        public string ShapeOrigin
		{
			get{return mShapeOrigin;}
			set{mShapeOrigin = value;}
		}

        public bool UseLocalizedDateTimeFormat
        {
            get
            {
                return mUseLocalizedDateTimeFormat;
            }
        }

        /// <summary>
        /// For two specific vendor name spellings the getter returns true whatever is stored.
        /// SaveConfig writes the getter's result, so that forced true is what ends up in the file
        /// for those vendors.
        /// </summary>
        public bool UseDataFieldInitialValue
        {
            get
            {
                if (Vendor == "TibcoStudio" || Vendor == "Tibco Studio")
                {
                    return true;
                }

                return mUseDataFieldInitialValue;
            }
            set
            {
                mUseDataFieldInitialValue = value;
            }
        }

        /// <summary>
        /// Returns false for the same two vendor names that UseDataFieldInitialValue checks, and
        /// true otherwise. It has no setter and reads no stored field.
        /// </summary>
        public bool UseDataFieldIsArray
        {
            get
            {
                if (Vendor == "TibcoStudio" || Vendor == "Tibco Studio")
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns either the current thread culture's short date pattern or the fixed pattern
        /// M/d/yyyy, the same choice SetUserDateTimeFormat makes when it publishes the format after
        /// a load.
        /// </summary>
        public string DateFormat
        {
            get
            {
                if (mUseLocalizedDateTimeFormat)
                {
                    return System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
                }
                else
                {
                    return "M/d/yyyy";
                }
            }
        }

        /// <summary>
        /// Like every CK_ property, this goes through GetKeyObject. Reading it when the file had no
        /// such key creates and stores a ConfigKey with a default false value and Enabled and
        /// Display set to true.
        /// </summary>
        public ConfigKey CK_ExportAddStartStop
        {
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_ADD_START_STOP);
                return config;
            }
        }

        public ConfigKey CK_ExportProcessPerPage
        {
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_PROCESS_PER_PAGE);
                return config;
            }
        }

        public ConfigKey CK_ExportSeparateFilePerProcess
        {
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_SEPARATE_FILE_PER_PROCESS);
                return config;
            }
        }

		/// <summary>
		/// The loader also assigns through this flag-raising setter, so parsing sets the dirty
		/// flag; ReadConfiguration clears it again in its finally block.
		/// </summary>
		public bool AddShapes
		{
            get { return mAddShapes; }
			set				
			{
				mAddShapes = value;
				mSettingChanged = true;
			}
		}

		/// <summary>
		/// Unlike AddShapes, changing this does not set the dirty flag, so a change here alone does
		/// not make SaveConfig write.
		/// </summary>
		public bool SingleProcessPerFile
		{
            get { return mSingleProcessPerFile; }
			set { mSingleProcessPerFile = value; }
		}

        public ConfigKey CK_ExportUnknownToTask
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_UNKNOWN_TO_TASK);
                return config;
            }
		}

        /// <summary>
        /// A relative name is prefixed with the transforms directory by plain concatenation, and an
        /// absolute one passes through unchanged. SaveConfig writes through this getter, so after a
        /// save the stored value is the resolved path.
        /// </summary>
        public string MappingInFile
		{
			get
			{
				string filename = mTransInFile;
				bool absolutePath = Utilities.isAbsolutePath(filename);
				if (!absolutePath)
					filename = ExportContext.GetTransformsDirectory + filename;

				return filename;
			}
			set
			{
				mTransInFile = value; 
				mSettingChanged = true;
			}
		}

        public decimal ExpansionFactor
		{
			get{return mExpansionFactor;}
			set
			{
				mExpansionFactor = value;
				mSettingChanged = true;
			}
		}

        /// <summary>
        /// Resolved from mTransOutFile in the same way as MappingInFile.
        /// </summary>
        public string MappingOutFile
		{

			get
			{
				string filename = mTransOutFile;
				bool absolutePath = Utilities.isAbsolutePath(filename);
				if (!absolutePath)
					filename = ExportContext.GetTransformsDirectory + filename;

				return filename;
			}
			set
			{
				mTransOutFile = value; 
				mSettingChanged = true;
			}
		}

        public ConfigKey CK_SeparateIntoProcesses
		{
			get 
            {
                ConfigKey config = GetKeyObject(KEY_SEPARATE_INTO_PROCESSES);
                return config;
            }
		}

        /// <summary>
        /// When read from the file, Value holds an ExportShapeRangeOption. A key created by default
        /// is initialised with null, since GetDefaultKeyValue returns null for that enum type.
        /// </summary>
        public ConfigKey CK_ExportShapeRange
        {
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_EXTRACT_SHAPE_RANGE);
                return config;
            }
        }

        /// <summary>
        /// Plain in-memory flag. Changing it does not mark the settings dirty.
        /// </summary>
        public bool ByPassSettings
        {
            get{ return mByPassSettings; }
            set{mByPassSettings = value;}
        }

        public bool WriteUTF8File
        {
            get { return mWriteUTF8File; }
            set
            {
                mWriteUTF8File = value;
                mSettingChanged = true;
            }
        }

        public ConfigKey CK_Write3ByteOrderMark
        {
            get
            {
                ConfigKey config = GetKeyObject(KEY_WRITE_3BYTE_ORDER_MASK);
                return config;
            }
        }

        public ConfigKey CK_ReplaceCR
        {
            get
            {
                ConfigKey config = GetKeyObject(KEY_REPLACE_CR);
                return config;
            }
        }

        /// <summary>
        /// The getter returns the first identifier collected, or empty if there is none. The setter
        /// appends instead of replacing and ignores a value already present, so assigning A, then
        /// B, then A leaves the list as A, B.
        /// </summary>
        public string StartNodeID
		{
			get { return ((mStartNodeID == null) || (mStartNodeID.Count == 0)) ? string.Empty : (string)mStartNodeID[0]; }
			set
			{
				if (!mStartNodeID.Contains(value))
					mStartNodeID.Add(value);
			}
		}

        public string ActivityNodeID
		{
			get{return mActivityNodeID;}
			set{mActivityNodeID = value;}
		}

        /// <summary>
        /// Same collect-and-skip-duplicates behavior as StartNodeID, over the stop list.
        /// </summary>
        public string StopNodeID
		{
			get { return ((mStopNodeID == null) || (mStopNodeID.Count == 0)) ? string.Empty : (string)mStopNodeID[0]; }
			set
			{
				if (!mStopNodeID.Contains(value))
					mStopNodeID.Add(value);
			}
		}

		public string VendorBitmapFile
		{
            get{return mVendorBitmapFile;}
            set{mVendorBitmapFile = value;}
		}

        public string SplitNodeID
		{
            get{return mSplitNodeID;}
            set{mSplitNodeID = value;}
		}

        public string FlowDefaultID
		{
            get{return mFlowDefaultID;}
            set{mFlowDefaultID = value;}
		}

        public string FlowNormalID
		{
			get{return mFlowNormalID;}
			set{mFlowNormalID = value;}
		}
		
        public string FlowConditionID
		{
			get{return (mFlowConditionID);}
			set{(mFlowConditionID) = value;}
		}

        public string JoinNodeID
		{
            get{return mJoinNodeID;}
            set{mJoinNodeID = value;}
		}

        /// <summary>
        /// The setter flags a change, but ParseConfigurationNode bypasses it and writes
        /// mOffsetInterPage directly.
        /// </summary>
        public int OffsetInterPage
		{
			get{return mOffsetInterPage;}
            set 
            {
				mOffsetInterPage = value;
                mSettingChanged = true;
			}
		}

        public string IconDirectory
		{
            get { return mIconDirectory; }
            set { mIconDirectory = value; }
		}

		/// <summary>
		/// Built by plain concatenation of the images directory, IconDirectory and a backslash.
		/// With IconDirectory empty, the result is the images directory followed by a lone
		/// backslash.
		/// </summary>
		public string GetIconsDirectory
		{
            get{ return ExportContext.GetImagesDirectory + mIconDirectory + "\\";}
		}

		/// <summary>
		/// Backup locations are fixed subfolders of the install directory: Configuration for the
		/// vendor file and Data for the shapes file.
		/// </summary>
		public string GetBackupDirectory
		{
			get{return ExportContext.GetInstallDirectory + "Backup\\Configuration\\";}		
		}

		public string GetBackupDataDirectory
		{
			get{return ExportContext.GetInstallDirectory + "Backup\\Data\\";}		
		}

        /// <summary>
        /// Read-only. The three OEM image names can only come from the configuration file.
        /// </summary>
        public string OEMVendorLogo
		{
            get { return msOEMVendorLogo; }
		}

        public string OEMVendorIcon
		{
            get { return msOEMVendorIcon; }
		}

        public string OEMVendorGIF
		{
            get { return msOEMVendorGIF; }
		}

        public string VendorSplash
		{
			get{return mVendorSplash;}
			set{mVendorSplash = value;}
		}

        public string VendorURL
		{
			get{return mVendorURL;}
			set{mVendorURL = value;}
		}

        public string VendorActivation
		{
			get{return mVendorActivation;}
			set{mVendorActivation = value;}
		}

        public string VendorSupport
		{
			get{return mVendorSupport;}
			set{mVendorSupport = value;}
		}

        public ConfigKey CK_ExportAnnotateProcess
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_ANNOTATE_PROCESS);
                return config;
            }
		}

        public ConfigKey CK_ExportAnnotatePackage
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_ANNOTATE_PACKAGE);
                return config;
            }
		}

        public ConfigKey CK_ExportReplaceProcess
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_REPLACE_PROCESS);
                return config;
            }
		}

        /// <summary>
        /// The one switch-style entry holding a string value, so SaveConfig writes its StringValue
        /// instead of BooleanValue.
        /// </summary>
        public ConfigKey CK_ExportSplitJoinType
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_JOINSPLIT_TYPE);
                return config;
            }
		}

        public ConfigKey CK_ExportUseMappingDefaults
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_USE_MAPPING_DEFAULTS);
                return config;
            }
		}

        public ConfigKey CK_ImportConvertUnknown
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_IMPORT_UNKNOWN_TO_TASK);
                return config;
            }
		}

        public ConfigKey CK_ImportUseMappingDefaults
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_IMPORT_USE_MAPPING_DEFAULTS);
                return config;
            }
		}

        public ConfigKey CK_ImportUseNodeGraphicsInfo
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_IMPORT_USE_NODE_GRAPHIC_INFO);
                return config;
            }
		}

		public ExportPageRangeOption ExportPageRange
		{
            get { return mExportPageRange;}
			set { mExportPageRange = value;}
		}
		public int PageFrom
		{
            get { return mPageFrom; }
			set { mPageFrom = value;}
		}
		public int PageTo
		{
			get { return mPageTo; }
			set { mPageTo = value; }
		}

        public ConfigKey CK_ImportCreatePageForEachProcess
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_IMPORT_CREATE_PAGE_FOR_EACH_PROCESS);
                return config;
            }
		}

        public string FileInformationID
		{
            get { return mFileInformationID; }
            set { mFileInformationID = value; }
		}

        public string ProcessInformationID
		{
            get { return mProcessInformationID; }
            set { mProcessInformationID = value; }
		}

		// Pass this value back to the calling application, it needs to know
		// whether or not to show the toolbar window
		public bool ShowToolBar
		{
            get { return mShowToolBar; }
            set { mShowToolBar = value; }
		}

		/// <summary>
		/// Both the loader and ResetConfigurationValues assign through this flag-raising setter.
		/// </summary>
		public string GeneralConnectorShapeId
		{
			get {return mGeneralConnectorShapeId;}
			set
			{
				mGeneralConnectorShapeId = value;
                mSettingChanged = true;
			}
		}

		/// <summary>
		/// Read-only. It is set only from the CSSFile key.
		/// </summary>
		public string CSSFile
		{
            get { return mCSSFile; }
		}

		public bool EnableRoundTrip
		{
			get {return mEnableRoundTrip;}
			set
			{
				mEnableRoundTrip = value;
                mSettingChanged = true;
			}
		}

		public bool EnableTextMapping
		{
            get { return mEnableTextMapping; }
			set
			{
				mEnableTextMapping = value;
                mSettingChanged = true;
			}
		}

		public bool AllowSwitchShapesFile
		{
			get {return mAllowSwitchShapesFile;}
			set{mAllowSwitchShapesFile = value;}
		}

        public ConfigKey CK_ExportEnableOutputTransformation
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_ENABLE_OUTPUT_TRANSFORMATION);
                return config;
            }
		}

		/// <summary>
		/// The loader writes the field directly, so only assignments from outside through this
		/// setter mark the configuration dirty.
		/// </summary>
		public string OutputTransformationFile
		{
			get{return mOutputTransformationFile;}
			set
			{
				mOutputTransformationFile = value;
                mSettingChanged = true;
			}
		}

		public string LastLanguageAttribute
		{
			get{return mLastLanguageAttribute;}
			set
			{
				mLastLanguageAttribute = value;
                mSettingChanged = true;
			}
		}

        public ConfigKey CK_ExportDelPartialExp
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_DEL_PARTIAL_EXP);
                return config;
            }
		}

        public ConfigKey CK_ExportFixMappingErrors
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_EXPORT_FIX_MAPPING_ERRORS);
                return config;
            }
		}

        public ConfigKey CK_ImportDelPartialExp
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_IMPORT_DEL_PARTIAL_IMP);
                return config;
            }
		}

        public ConfigKey CK_ImportFixMappingErrors
		{
            get
            {
                ConfigKey config = GetKeyObject(KEY_IMPORT_FIX_MAPPING_ERRORS);
                return config;
            }
		}

		/// <summary>
		/// Loaded and saved, yet changing it here does not mark the settings dirty.
		/// </summary>
		public string ExportCSVSeparator
		{
            get { return mExportCSVSeparator; }
            set { mExportCSVSeparator = value; }
		}

        /// <summary>
        /// True by default. ResetValues puts it back to true before each load through
        /// SetVendorMenuConfig.
        /// </summary>
        public bool ImportDisplayMenuItem
		{
            get { return mImportDisplayMenuItem; }
            set { mImportDisplayMenuItem = value; }
		}

        /// <summary>
        /// Saved under the Mapping section. It is not cleared between loads, and a change does not
        /// set the dirty flag.
        /// </summary>
        public string DocumentDefinitionFile
        {
            get { return mDocumentDefinitionFile; }
            set { mDocumentDefinitionFile = value; }
        }
  
        #endregion

        #region Public Methods

        #region General Methods

		/// <summary>
		/// Changes the values from the actual VendorContext to the ones read from the
		/// XML configuration file
		/// </summary>
		/// <returns>True if the VendorContext exists</returns>
		public bool SetVendorMenuConfig()
		{
			// Loads the vendor file into the shared settings and warns with the configuration path
			// when the load returns false.
			bool bExist = false; 
			try
			{
				// ResetValues restores only ImportDisplayMenuItem; the wider clearing happens
				// inside ReadConfiguration.
				ResetValues();

				bExist = ReadConfiguration();	
			}
			catch (VelteviaException e)
			{
				// Errors already of the application's exception type are traced and passed up.
				// Anything else is wrapped, processed and thrown as that type, so callers see only
				// VelteviaException.
				e.TraceError();
				throw e;
			}
			catch (Exception ex) 
			{
				VelteviaException bex = new VelteviaException(ex);
				bex.ProcessError();
				throw bex;
			}

			// A false result covers a missing file, a parse error, key errors, an expansion factor
			// outside 1 to 10, or a missing shapes file.
			if (!bExist)
			{
				Utilities.PromptContact(string.Format(GUILanguage.Instance.GetMessageString("msgWarnConfigCorrupt"), ExportContext.GetConfigurationDirectory + VelteviaContext.VendorFile));
			}

			return bExist;
		}
        		
		/// <summary>
		/// Copies the backed-up vendor file over the live one. It returns true only when the backup
		/// exists and the copy completes; any error is reported and gives false. Settings in memory
		/// stay as they were until the configuration is read again.
		/// </summary>
		public bool RestoreFromBackup()
		{
			bool bRestored = false;
			try
			{
				if (Utilities.CheckForFile(GetBackupDirectory + VelteviaContext.VendorFile, false))
				{
					File.Copy(GetBackupDirectory + VelteviaContext.VendorFile, ExportContext.GetConfigurationDirectory + VelteviaContext.VendorFile, true);
					bRestored = true;
				}
			}
			catch (Exception ex)
			{
				VelteviaException bex = new VelteviaException(ex);
				bex.ProcessError();				
				bRestored = false;
			}

			return bRestored;
		}

		/// <summary>
		/// Same copy-and-report pattern for the current ShapeFile, copied from the data backup
		/// folder into the data directory.
		/// </summary>
		public bool RestoreShapesFile()
		{
			bool bRestored = false;
			try
			{
                if (Utilities.CheckForFile(GetBackupDataDirectory + ShapeFile, false))
				{
                    File.Copy(GetBackupDataDirectory + ShapeFile, ExportContext.GetDataDirectory + ShapeFile, true);
					bRestored = true;
				}
			}
			catch (Exception ex)
			{
				VelteviaException bex = new VelteviaException(ex);
				bex.ProcessError();				
				bRestored = false;
			}

			return bRestored;
        }
        
		/// <summary>
		/// Tests against every collected start identifier, not just the one the StartNodeID
		/// property returns. ArrayList.Contains uses Equals, so for strings the match is
		/// case-sensitive.
		/// </summary>
		public bool IsStartNodeID(string startNodeID)
		{
			return mStartNodeID.Contains(startNodeID);
		}

		public bool IsStopNodeID(string stopNodeID)
		{
			return mStopNodeID.Contains(stopNodeID);
		}

        /// <summary>
        /// Slots run from 0, the most recent, to 3. An index outside that range throws from the
        /// array access, and an empty slot gives an empty string.
        /// </summary>
        public string getRecentMapping(int mapIndex)
        {
			if (mRecentMapping[mapIndex] != null)
				return mRecentMapping[mapIndex];
			
            return "";
        }
		
        public void setRecentMapping(int mapIndex, string strValue)
        {
			// The most recent one goes into slot 0
			// All others shuffle down to the next slot
			// If it existed in the list already, then it gets removed and then re-inserted at the front
			if (mapIndex == 0)
			{
				// A null value at slot 0 skips the reordering and just empties slot 0. Any index
				// other than 0 is a direct overwrite with no reordering.
				if (strValue != null)
				{
					// The comparison is case-insensitive through ToLower, so choosing the current
					// first entry again with different case only rewrites slot 0, without
					// shifting.
					if (mRecentMapping[0] == null || !mRecentMapping[0].ToLower().Equals(strValue.ToLower()))
					{
						// lastIndex marks the slot the shift will overwrite: the old copy of the
						// value if one is found, otherwise the last slot, whose entry drops off.
						int lastIndex = MAX_RECENT_MAPPINGS - 1;
						for (int i = lastIndex; i > 0; i--)
						{
							// Scan down to find the existing map; start by assuming the position is the end of the list
							if (mRecentMapping[i] != null && mRecentMapping[i].ToLower().Equals(strValue.ToLower()))
							{
								lastIndex = i;
								break;
							}
						}
						// Example with A, B, C, D: choosing C finds it at 2, the shift gives A, A,
						// B, D, and the write below gives C, A, B, D. Choosing a new E shifts to
						// A, A, B, C and gives E, A, B, C.
						for (int i = lastIndex; i > 0; i--)
						{
							mRecentMapping[i] = mRecentMapping[i - 1];
						}
					}
				}
			}
			// Every call marks the settings dirty, even when the value is unchanged.
			mRecentMapping[mapIndex] = strValue;
            mSettingChanged = true;
		}

		#endregion		
    
        #endregion

        #region Private Methods

        /// <summary>
		/// re-initializes all the global variables
		/// </summary>
		private void ResetValues()
		{
            // Only ImportDisplayMenuItem is restored here. Every other setting is cleared in
            // ResetConfigurationValues at the start of ReadConfiguration.
            mImportDisplayMenuItem = true;
		}
		
        /// <summary>
		/// Extracts all the information from the given configuration xml text
		/// </summary>
		/// <param name="xnConfigKey">XML node to process</param>
        private void ParseConfigurationNode(XmlNode xnConfigKey)
        {
            // Dispatches one Key element by its Name attribute. Names that match no case and do
            // not start with RecentMapping are silently ignored, and a missing Name gives an empty
            // string, which matches nothing.
            string nodeName = XmlHelper.getAttributeValue(xnConfigKey, ATT_NAME, string.Empty);

            switch (nodeName)
            {
                // Switch keys go through AddSwitchKeyObject, which keeps only the first occurrence
                // of a name. The plain fields further down keep the last occurrence.
                case KEY_EXPORT_ADD_START_STOP:
                    AddSwitchKeyObject(KEY_EXPORT_ADD_START_STOP, xnConfigKey);
                    break;

                case KEY_EXPORT_ANNOTATE_PACKAGE:
                    AddSwitchKeyObject(KEY_EXPORT_ANNOTATE_PACKAGE, xnConfigKey);
                    break;

                case KEY_EXPORT_ANNOTATE_PROCESS:
                    AddSwitchKeyObject(KEY_EXPORT_ANNOTATE_PROCESS, xnConfigKey);
                    break;

                case KEY_EXPORT_ENABLE_OUTPUT_TRANSFORMATION:
                    AddSwitchKeyObject(KEY_EXPORT_ENABLE_OUTPUT_TRANSFORMATION, xnConfigKey);
                    break;

                case KEY_EXPORT_DEL_PARTIAL_EXP:
                    AddSwitchKeyObject(KEY_EXPORT_DEL_PARTIAL_EXP, xnConfigKey);
                    break;

                case KEY_EXPORT_FIX_MAPPING_ERRORS:
                    AddSwitchKeyObject(KEY_EXPORT_FIX_MAPPING_ERRORS, xnConfigKey);
                    break;

                case KEY_EXPORT_EXTRACT_SHAPE_RANGE:
                    // Falls back to All when the Value attribute is missing, empty or not a member
                    // name. Enum.Parse is case-sensitive here, and it also accepts a numeric
                    // string such as 1 for Connected.
                    ExportShapeRangeOption eValue = ExportShapeRangeOption.All;

                    try
                    {
                        eValue = (ExportShapeRangeOption)Enum.Parse(typeof(ExportShapeRangeOption), XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty), false);
                    }
#pragma warning disable 168
                    catch { }
#pragma warning restore 168

                    // Stored with the enum type, so SaveConfig can write Value.ToString() back as
                    // the member name.
                    AddConfigKeyObject(KEY_EXPORT_EXTRACT_SHAPE_RANGE,
                                        eValue,
                                        XmlHelper.getAttributeValue(xnConfigKey, ATT_ENABLED, true),
                                        XmlHelper.getAttributeValue(xnConfigKey, ATT_DISPLAY, true),
                                        typeof(ExportShapeRangeOption));
                    break;

                case KEY_EXPORT_PROCESS_PER_PAGE:
                    AddSwitchKeyObject(KEY_EXPORT_PROCESS_PER_PAGE, xnConfigKey);
                    break;

                case KEY_EXPORT_SEPARATE_FILE_PER_PROCESS:
                    AddSwitchKeyObject(KEY_EXPORT_SEPARATE_FILE_PER_PROCESS, xnConfigKey);
                    break;

                case KEY_EXPORT_REPLACE_PROCESS:
                    AddSwitchKeyObject(KEY_EXPORT_REPLACE_PROCESS, xnConfigKey);
                    break;

                // Kept as a string-valued ConfigKey, with the same Enabled and Display fallbacks
                // of true that the switches use.
                case KEY_EXPORT_JOINSPLIT_TYPE:
                    AddConfigKeyObject(KEY_EXPORT_JOINSPLIT_TYPE,
                                        XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty),
                                        XmlHelper.getAttributeValue(xnConfigKey, ATT_ENABLED, true),
                                        XmlHelper.getAttributeValue(xnConfigKey, ATT_DISPLAY, true),
                                        typeof(string));
                    break;

                case KEY_EXPORT_UNKNOWN_TO_TASK:
                    AddSwitchKeyObject(KEY_EXPORT_UNKNOWN_TO_TASK, xnConfigKey);
                    break;

                case KEY_EXPORT_USE_MAPPING_DEFAULTS:
                    AddSwitchKeyObject(KEY_EXPORT_USE_MAPPING_DEFAULTS, xnConfigKey);
                    break;

                
                case KEY_IMPORT_UNKNOWN_TO_TASK:
                    AddSwitchKeyObject(KEY_IMPORT_UNKNOWN_TO_TASK, xnConfigKey);
                    break;

                case KEY_IMPORT_USE_MAPPING_DEFAULTS:
                    AddSwitchKeyObject(KEY_IMPORT_USE_MAPPING_DEFAULTS, xnConfigKey);
                    break;

                case KEY_IMPORT_CREATE_PAGE_FOR_EACH_PROCESS:
                    AddSwitchKeyObject(KEY_IMPORT_CREATE_PAGE_FOR_EACH_PROCESS, xnConfigKey);
                    break;

                case KEY_IMPORT_DEL_PARTIAL_IMP:
                    AddSwitchKeyObject(KEY_IMPORT_DEL_PARTIAL_IMP, xnConfigKey);
                    break;

                case KEY_IMPORT_FIX_MAPPING_ERRORS:
                    AddSwitchKeyObject(KEY_IMPORT_FIX_MAPPING_ERRORS, xnConfigKey);
                    break;

                case KEY_IMPORT_USE_NODE_GRAPHIC_INFO:
                    AddSwitchKeyObject(KEY_IMPORT_USE_NODE_GRAPHIC_INFO, xnConfigKey);
                    break;

                // Direct field assignments like this one skip the dirty flag, while assignments
                // through properties such as ShapeFile below raise it. ReadConfiguration clears
                // the flag afterwards in either case.
                case KEY_ICON_DIRECTORY:
                    mIconDirectory = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_SHAPE_FILE:
                    this.ShapeFile = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_SHAPE_ORIGIN:
                    this.ShapeOrigin = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_SHEET_ORIGIN:
                    this.SheetOrigin = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_ACTIVITY_NODE_ID:
                    this.ActivityNodeID = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_FILE_INFORMATION_ID:
                    this.FileInformationID = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_FLOW_CONDITION_ID:
                    mFlowConditionID = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_FLOW_DEFAULT_ID:
                    mFlowDefaultID = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_FLOW_NORMAL_ID:
                    mFlowNormalID = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_GENERAL_CONNECTOR_SHAPE_ID:
                    this.GeneralConnectorShapeId = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_JOIN_NODE_ID:
                    mJoinNodeID = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_PROCESS_INFORMATION_ID:
                    this.ProcessInformationID = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_SPLIT_NODE_ID:
                    mSplitNodeID = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                // Goes through the collecting setter, so each StartNodeID key adds an entry. A
                // missing Value adds an empty string as an identifier.
                case KEY_START_NODE_ID:
                    this.StartNodeID = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_STOP_NODE_ID:
                    this.StopNodeID = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_OEM_LOGO:
                    msOEMVendorLogo = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_OEM_ICON:
                    msOEMVendorIcon = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_OEM_GIF:
                    msOEMVendorGIF = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                // An empty or missing Value leaves Vendor empty, which matches neither vendor
                // check in UseDataFieldInitialValue or UseDataFieldIsArray.
                case KEY_VENDOR:
                    this.Vendor = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty); 
                    break;

                case KEY_VENDOR_DISPLAY:
                    this.DisplayVendor = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_DISPLAY_NAME:
                    this.DisplayName = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_OEM_REPLACE_SHORT:
                    this.OEMVelteviaReplace = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_OEM_REPLACE_LONG:
                    this.OEMVelteviaReplaceLong = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_OEM_REPLACE_VENDOR:
                    this.OEMLornerioReplace = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_VENDOR_ACTIVATION:
                    this.VendorActivation = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_VENDOR_BITMAP_FILE:
                    this.VendorBitmapFile = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_VENDOR_SUPPORT:
                    this.VendorSupport = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_VENDOR_URL:
                    this.VendorURL = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_VENDOR_SPLASH:
                    this.VendorSplash = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                // Boolean keys fall back to false when the attribute is missing, except
                // ImportDisplayMenuItem, which falls back to true.
                case KEY_ADD_SHAPES:
                    this.AddShapes = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false);
                    break;

                case KEY_BY_PASS_SETTINGS:
                    this.ByPassSettings = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false);
                    break;

                case KEY_ENABLE_ROUND_TRIP:
                    mEnableRoundTrip = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false);
                    break;

                case KEY_ENABLE_TEXT_MAPPING:
                    mEnableTextMapping = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false);
                    break;

                case KEY_ALLOW_SWITCH_SHAPES_FILE:
                    this.AllowSwitchShapesFile = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false);
                    break;

                case KEY_CSS_FILE:
                    mCSSFile = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                // The fallback 1.0 keeps the result inside the 1 to 10 range that
                // ReadConfiguration checks later.
                case KEY_EXPANSION_FACTOR:
                    this.ExpansionFactor = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, (decimal)1.0);
                    break;

                // Unlike the other options, this one is a switch ConfigKey, reached through
                // CK_SeparateIntoProcesses.
                case KEY_SEPARATE_INTO_PROCESSES:
                    AddSwitchKeyObject(KEY_SEPARATE_INTO_PROCESSES, xnConfigKey);
                    break;

                case KEY_LAST_LANGUAGE_ATTRIBUTE:
                    this.LastLanguageAttribute = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                // Stores the raw name through the setter. Resolution against the transforms
                // directory happens only when the getter is read.
                case KEY_MAPPING_IN_FILE:
                    this.MappingInFile = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_MAPPING_OUT_FILE:
                    this.MappingOutFile = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                // The fallback 100 matches the default that ResetConfigurationValues restores.
                case KEY_OFFSET_INTER_PAGE:
                    mOffsetInterPage = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, 100);
                    break;

                case KEY_OUTPUT_TRANSFORMATION_FILE:
                    mOutputTransformationFile = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;

                case KEY_SHOW_TOOL_BAR:
                    mShowToolBar = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false);
                    break;

                // The fallback false here differs from the field's starting value of true.
                case KEY_SINGLE_PROCESS_PER_FILE:
                    this.SingleProcessPerFile = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false);
                    break;

                case KEY_WRITE_UTF8_FILE:
                    this.WriteUTF8File = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false);
                    break;

                case KEY_REPLACE_CR:
                    AddSwitchKeyObject(KEY_REPLACE_CR, xnConfigKey);
                    break;

                case KEY_WRITE_3BYTE_ORDER_MASK:
                    AddSwitchKeyObject(KEY_WRITE_3BYTE_ORDER_MASK, xnConfigKey);
                    break;

                case KEY_EXPORT_CSVSEPARATOR:
                    this.ExportCSVSeparator = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, ",");
                    break;

                case KEY_USE_LOCALIZED_DATETIME_FORMAT:
                    mUseLocalizedDateTimeFormat = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false);
                    break;

                // Stored even for the vendors whose getter ignores the stored value.
                case KEY_USE_DATAFIELD_INITIAL_VALUE:
                    this.UseDataFieldInitialValue = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false);
                    break;

                case KEY_IMPORT_FIX_DISPLAY_MENU_ITEM:
                    this.ImportDisplayMenuItem = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, true);
                    break;
     
                case KEY_DOCUMENT_DEFINITION_FILE:
                    this.DocumentDefinitionFile = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                    break;
            }


            // Runs after the switch for every node, since RecentMapping entries carry a slot
            // number in the name. The prefix test is case-sensitive, so recentMapping1 is ignored.
            if ((nodeName.Length >= KEY_RECENT_MAPPING.Length) && 
                (nodeName.Substring(0, KEY_RECENT_MAPPING.Length).Equals(KEY_RECENT_MAPPING)))
            {
                int i = 1;
                
                try
                {
                    // The text after the prefix is the one-based slot. When it is empty or not an
                    // integer, the exception is swallowed and slot 1 is used.
                    i = int.Parse(nodeName.Substring(KEY_RECENT_MAPPING.Length));
                }
#pragma warning disable 168
                catch { }
#pragma warning restore 168

                // Clamping maps every number into slots 1 to 4: RecentMapping0 or RecentMapping-2
                // go to slot 1, RecentMapping9 goes to slot 4, and RecentMapping3 lands at array
                // index 2.
                if (i < 1)
                {
                    i = 1;
                }

                if (i > MAX_RECENT_MAPPINGS)
                {
                    i = MAX_RECENT_MAPPINGS;
                }

                // A later key with the same clamped slot overwrites an earlier one.
                mRecentMapping[i - 1] = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
            }
        } 

        /// <summary>
        /// Sets the default date time format string for users that will be used to format dates or to read them with an appropiate format
        /// </summary>
        private void SetUserDateTimeFormat()
        {
            // Retreive user date time format config
            DateTimeWrapper.DateFormatShortUser = UseLocalizedDateTimeFormat ? System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern : "M/d/yyyy";

            // Warn if the format is weird. Won't block transformation.
            Utilities.CheckThreadDateTimeFormat();
        }

        /// <summary>
        /// Puts every file-backed setting into a blank state before parsing, so keys absent from
        /// the file do not inherit values from a previous load. Several of these assignments go
        /// through setters that raise the dirty flag, which is why ReadConfiguration clears the
        /// flag right after this call.
        /// </summary>
        private void ResetConfigurationValues()
        {
            // Clearing the table drops all ConfigKey objects, so CK_ properties read later create
            // fresh defaults unless the file supplies the key.
            _hConfigKeys.Clear();
            mStartNodeID.Clear();
            mStopNodeID.Clear();

            mIconDirectory = string.Empty;
            ShapeFile = string.Empty;
            ShapeOrigin = string.Empty;
            SheetOrigin = string.Empty;
            ActivityNodeID = string.Empty;
            FileInformationID = string.Empty;
            mFlowConditionID = string.Empty;
            mFlowDefaultID = string.Empty;
            mFlowNormalID = string.Empty;
            GeneralConnectorShapeId = string.Empty;
            mJoinNodeID = string.Empty;
            ProcessInformationID = string.Empty;
            mSplitNodeID = string.Empty;
            msOEMVendorLogo = string.Empty;
            msOEMVendorIcon = string.Empty;
            msOEMVendorGIF = string.Empty;
            // Vendor becomes empty instead of its starting value, so the field initializer
            // defaults are seen only before the first load.
            Vendor = string.Empty;
            VendorActivation = string.Empty;
            VendorBitmapFile = string.Empty;
            VendorSupport = string.Empty;
            VendorURL = string.Empty;
            VendorSplash = string.Empty;
            AddShapes = false;
            ByPassSettings = false;
            mEnableRoundTrip = false;
            mEnableTextMapping = false;
            AllowSwitchShapesFile = false;
            mCSSFile = string.Empty;
            ExpansionFactor = 1;
            LastLanguageAttribute = string.Empty;
            MappingInFile = string.Empty;
            MappingOutFile = string.Empty;
            mOffsetInterPage = 100;
            mOutputTransformationFile = string.Empty;
            mShowToolBar = false;
            // SingleProcessPerFile and WriteUTF8File are reset to false, not to their starting
            // value of true.
            SingleProcessPerFile = false;
            WriteUTF8File = false;

            // Empties all recent-mapping slots by allocating a new array.
            InitializeRecentMappings();
        }

        /// <summary>
        /// Allocates a fresh array of MAX_RECENT_MAPPINGS null slots.
        /// </summary>
        private void InitializeRecentMappings()
        {
            mRecentMapping = new string[MAX_RECENT_MAPPINGS];
        }

        /// <summary>
        /// Reads the configuration xml and extracts all the information
        /// </summary>
        /// <returns>True if reads a correct configuration</returns>
        private bool ReadConfiguration()
        {
            // Loads the vendor file into the shared settings in four steps: save pending changes,
            // clear, parse, then validate. It returns false on a missing file, a load error, key
            // errors, an expansion factor outside 1 to 10, or a missing shapes file.
            XmlDocument xmlConfig = new XmlDocument();
            XmlNode configKey;
            
            // Pending in-memory changes are written first, because ResetConfigurationValues below
            // would otherwise throw them away.
            if (mSettingChanged)
            {
                try
                {
                    SaveConfig();
                }
                catch (VelteviaException bex)
                {
                    // Just ignore any errors writing the file after a change was detected; instead revert to using whatever was found in the file as it was originally read
                    bex.TraceError();
                }
                catch (Exception ex)
                {
                    VelteviaException bex = new VelteviaException(ex);
                    bex.ProcessError();
                }
            }

            // Clearing happens before the file existence check, so a missing file leaves the
            // settings blank instead of as they were.
            ResetConfigurationValues();
            mSettingChanged = false;            //Ugly but it really forces the system to overwrite the previous values

            string vendorFile = ExportContext.GetConfigurationDirectory + VelteviaContext.VendorFile;

            if (!Utilities.CheckForFile(vendorFile, true))
            {
                return false;
            }
            
            bool bExist = true;
            XmlTextReader reader = null;
            
            try
            {
                reader = new XmlTextReader(vendorFile);
                // With no resolver, the reader does not fetch external DTDs or entities referenced
                // by the file.
                reader.XmlResolver = null;
                // Whitespace nodes are dropped, so the loop below does not visit indentation text
                // between sections.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                xmlConfig.Load(reader);

                // Each child of the root is treated as a section whatever its name; the section
                // names SaveConfig writes are never checked.
                foreach (XmlNode xnConfiguration in xmlConfig.DocumentElement.ChildNodes)
                {
                    // Only Key elements directly under a section are read. Key elements at the top
                    // level or nested deeper are skipped.
                    XmlNodeList xmlKeys = xnConfiguration.SelectNodes("./Key");
                    for (int i = 0; i < xmlKeys.Count; i++)
                    {
                        configKey = xmlKeys.Item(i);
                        ParseConfigurationNode(configKey);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any load or parse failure, including malformed XML, is reported, the user is
                // prompted with the file path, and the result becomes false.
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                bExist = false;
                Utilities.PromptContact(string.Format(GUILanguage.Instance.GetMessageString("msgWarnConfigCorrupt"), vendorFile));
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                // Parsing assigns through flag-raising setters, so the flag is cleared here to
                // leave a freshly loaded state clean.
                mSettingChanged = false;
            }

            if (bExist)
            {
                // Key errors stop the load before validation and before the date format is set,
                // and the prompt carries an empty message.
                if (ExistsKeyWithErrors())
                {
                    Utilities.PromptContact(string.Empty);
                    return false;
                }
                else
                {
                    string error = string.Empty;
                    
                    // The range is inclusive: 1 and 10 pass, while 0.5 or 12 fail with a formatted
                    // message naming the parameter and its value.
                    if ((this.ExpansionFactor < 1) || (this.ExpansionFactor > 10))
                    {
                        error += string.Format(GUILanguage.Instance.GetMessageString("msgWarnParamInvalid"), GUILanguage.Instance.GetMessageString("paramExpansionFactor"), this.ExpansionFactor.ToString());
                        bExist = false;
                    }

                    // A missing shapes file also fails the load but adds nothing to the message,
                    // so the prompt may show only the expansion-factor text or an empty string.
                    string shapesFile = ExportContext.GetDataDirectory + ShapeFile;

                    if (!Utilities.CheckForFile(shapesFile, false))
                    {
                        bExist = false;
                    }
    
                    if (!bExist)
                    {
                        Utilities.PromptContact(error);
                    }
                    // Runs whenever no key has an error, even when the checks above failed.
                    SetUserDateTimeFormat(); // Write config info to memory
                }
            }

            return bExist;
        }

        #region Write Config to Disk

        public void SaveConfig()
        {
            // Writes every setting back to the vendor file, but only while the dirty flag is set.
            // The document is built in a memory stream, and the file is opened only once the whole
            // document exists, so a failure while building leaves the existing file untouched.
            string vendorFile = ExportContext.GetConfigurationDirectory + VelteviaContext.VendorFile;
            
            try
            {
                // Debug output comes first and its errors are rethrown, so a debug failure stops
                // the save before anything is written.
                WriteDebugInfo();
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
            
            // Write errors below are reported but not rethrown. The flag then stays set, so a
            // later save or read tries again.
            if (mSettingChanged)
            {
                FileStream outStream = null;
                MemoryStream memoryStream = null;
                
                try
                {
                    try
                    {
                        memoryStream = new MemoryStream();
                        // UTF-8 with indentation. The version attribute written next is not
                        // checked by the reader.
                        xmlWriter = new XmlTextWriter(memoryStream, System.Text.UTF8Encoding.UTF8);
                        xmlWriter.Formatting = System.Xml.Formatting.Indented;
                        xmlWriter.WriteStartDocument();
                        xmlWriter.WriteComment(GUILanguage.Instance.GetMessageString("msgCopyRight"));
                        xmlWriter.WriteStartElement("configuration");
                        xmlWriter.WriteAttributeString("version", "2");

                        string sConfig;

                        // Sections only group keys for readability. ReadConfiguration reads Key
                        // elements from any section, so moving a key between sections does not
                        // change loading.
                        xmlWriter.WriteStartElement("Export");
                        sConfig = KEY_EXPORT_ADD_START_STOP;
                        ConfigKey CK_ExportAddStartStop = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportAddStartStop.BooleanValue.ToString(), CK_ExportAddStartStop.Enabled.ToString(), CK_ExportAddStartStop.Display.ToString());
                        sConfig = KEY_EXPORT_ANNOTATE_PACKAGE;
                        ConfigKey CK_ExportAnnotatePackage = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportAnnotatePackage.BooleanValue.ToString(), CK_ExportAnnotatePackage.Enabled.ToString(), CK_ExportAnnotatePackage.Display.ToString());
                        sConfig = KEY_EXPORT_ANNOTATE_PROCESS;
                        ConfigKey CK_ExportAnnotateProcess = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportAnnotateProcess.BooleanValue.ToString(), CK_ExportAnnotateProcess.Enabled.ToString(), CK_ExportAnnotateProcess.Display.ToString());
                        // Plain-field keys use the two-argument WriteKey, which writes just Name
                        // and Value.
                        WriteKey(KEY_EXPORT_CSVSEPARATOR, mExportCSVSeparator);
                        sConfig = KEY_EXPORT_DEL_PARTIAL_EXP;
                        ConfigKey CK_ExportDelPartialExp = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportDelPartialExp.BooleanValue.ToString(), CK_ExportDelPartialExp.Enabled.ToString(), CK_ExportDelPartialExp.Display.ToString());
                        sConfig = KEY_EXPORT_ENABLE_OUTPUT_TRANSFORMATION;
                        ConfigKey CK_ExportEnableOutputTransformation = GetKeyObject(sConfig);
                        // Only the value is written for this switch, so on the next read its
                        // Enabled and Display fall back to true.
                        WriteKey(sConfig, CK_ExportEnableOutputTransformation.BooleanValue.ToString());
                        sConfig = KEY_EXPORT_EXTRACT_SHAPE_RANGE;
                        ConfigKey CK_ExportShapeRange = GetKeyObject(sConfig);
                        // Value.ToString() gives the enum member name, which Enum.Parse in
                        // ParseConfigurationNode accepts back.
                        WriteKey(sConfig, CK_ExportShapeRange.Value.ToString(), CK_ExportShapeRange.Enabled.ToString(), CK_ExportShapeRange.Display.ToString());
                        sConfig = KEY_EXPORT_FIX_MAPPING_ERRORS;
                        ConfigKey CK_ExportFixMappingErrors = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportFixMappingErrors.BooleanValue.ToString(), CK_ExportFixMappingErrors.Enabled.ToString(), CK_ExportFixMappingErrors.Display.ToString());
                        sConfig = KEY_EXPORT_JOINSPLIT_TYPE;
                        ConfigKey CK_ExportSplitJoinType = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportSplitJoinType.StringValue, CK_ExportSplitJoinType.Enabled.ToString(), CK_ExportSplitJoinType.Display.ToString());
                        sConfig = KEY_EXPORT_PROCESS_PER_PAGE;
                        ConfigKey CK_ExportProcessPerPage = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportProcessPerPage.BooleanValue.ToString(), CK_ExportProcessPerPage.Enabled.ToString(), CK_ExportProcessPerPage.Display.ToString());
						
                        sConfig = KEY_EXPORT_REPLACE_PROCESS;
                        ConfigKey CK_ExportReplaceProcess = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportReplaceProcess.BooleanValue.ToString(), CK_ExportReplaceProcess.Enabled.ToString(), CK_ExportReplaceProcess.Display.ToString());
                        sConfig = KEY_EXPORT_SEPARATE_FILE_PER_PROCESS;
                        ConfigKey CK_ExportSeparateFilePerProcess = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportSeparateFilePerProcess.BooleanValue.ToString(), CK_ExportSeparateFilePerProcess.Enabled.ToString(), CK_ExportSeparateFilePerProcess.Display.ToString());
                        sConfig = KEY_EXPORT_UNKNOWN_TO_TASK;
                        ConfigKey CK_ExportUnknownToTask = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportUnknownToTask.BooleanValue.ToString(), CK_ExportUnknownToTask.Enabled.ToString(), CK_ExportUnknownToTask.Display.ToString());
                        sConfig = KEY_EXPORT_USE_MAPPING_DEFAULTS;
                        ConfigKey CK_ExportUseMappingDefaults = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ExportUseMappingDefaults.BooleanValue.ToString(), CK_ExportUseMappingDefaults.Enabled.ToString(), CK_ExportUseMappingDefaults.Display.ToString());
                        xmlWriter.WriteEndElement();



                        xmlWriter.WriteStartElement("Import");
                        sConfig = KEY_IMPORT_CREATE_PAGE_FOR_EACH_PROCESS;
                        ConfigKey CK_ImportCreatePageForEachProcess = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ImportCreatePageForEachProcess.BooleanValue.ToString(), CK_ImportCreatePageForEachProcess.Enabled.ToString(), CK_ImportCreatePageForEachProcess.Display.ToString());
                        sConfig = KEY_IMPORT_DEL_PARTIAL_IMP;
                        ConfigKey CK_ImportDelPartialExp = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ImportDelPartialExp.BooleanValue.ToString(), CK_ImportDelPartialExp.Enabled.ToString(), CK_ImportDelPartialExp.Display.ToString());
                        // Written from the property, which ResetValues sets to true before each
                        // load.
                        WriteKey(KEY_IMPORT_FIX_DISPLAY_MENU_ITEM, ImportDisplayMenuItem.ToString());
                        sConfig = KEY_IMPORT_FIX_MAPPING_ERRORS;
                        ConfigKey CK_ImportFixMappingErrors = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ImportFixMappingErrors.BooleanValue.ToString(), CK_ImportFixMappingErrors.Enabled.ToString(), CK_ImportFixMappingErrors.Display.ToString());
                        sConfig = KEY_IMPORT_UNKNOWN_TO_TASK;
                        ConfigKey CK_ImportConvertUnknown = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ImportConvertUnknown.BooleanValue.ToString(), CK_ImportConvertUnknown.Enabled.ToString(), CK_ImportConvertUnknown.Display.ToString());
                        sConfig = KEY_IMPORT_USE_MAPPING_DEFAULTS;
                        ConfigKey CK_ImportUseMappingDefaults = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ImportUseMappingDefaults.BooleanValue.ToString(), CK_ImportUseMappingDefaults.Enabled.ToString(), CK_ImportUseMappingDefaults.Display.ToString());
                        sConfig = KEY_IMPORT_USE_NODE_GRAPHIC_INFO;
                        ConfigKey CK_ImportUseNodeGraphicsInfo = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ImportUseNodeGraphicsInfo.BooleanValue.ToString(), CK_ImportUseNodeGraphicsInfo.Enabled.ToString(), CK_ImportUseNodeGraphicsInfo.Display.ToString());
                        xmlWriter.WriteEndElement();



                        xmlWriter.WriteStartElement("Mapping");
                        WriteKey(KEY_ADD_SHAPES, AddShapes.ToString());
                        WriteKey(KEY_BY_PASS_SETTINGS, ByPassSettings.ToString());
                        WriteKey(KEY_DOCUMENT_DEFINITION_FILE, mDocumentDefinitionFile);
                        WriteKey(KEY_ENABLE_ROUND_TRIP, EnableRoundTrip.ToString());
                        WriteKey(KEY_ENABLE_TEXT_MAPPING, EnableTextMapping.ToString());
                        xmlWriter.WriteEndElement();



                        xmlWriter.WriteStartElement("Options");
                        WriteKey(KEY_ALLOW_SWITCH_SHAPES_FILE, AllowSwitchShapesFile.ToString());
                        WriteKey(KEY_CSS_FILE, mCSSFile.ToString());
                        WriteKey(KEY_EXPANSION_FACTOR, ExpansionFactor.ToString());
                        WriteKey(KEY_LAST_LANGUAGE_ATTRIBUTE, LastLanguageAttribute);
                        // Written through the getters, so relative mapping names are stored with
                        // the transforms directory in front.
                        WriteKey(KEY_MAPPING_IN_FILE, MappingInFile.ToString());
                        WriteKey(KEY_MAPPING_OUT_FILE, MappingOutFile.ToString());
                        WriteKey(KEY_OFFSET_INTER_PAGE, OffsetInterPage.ToString());
                        WriteKey(KEY_OUTPUT_TRANSFORMATION_FILE, OutputTransformationFile.ToString());

                        // Slots 0 to 3 become RecentMapping1 to RecentMapping4, the numbering that
                        // ParseConfigurationNode maps back to index n minus 1.
                        for (int i = 1; i <= MAX_RECENT_MAPPINGS; i++)
                        {
                            WriteKey(KEY_RECENT_MAPPING + i.ToString(), mRecentMapping[i - 1]);
                        }
                        ConfigKey CK_SeparateIntoProcesses = GetKeyObject(KEY_SEPARATE_INTO_PROCESSES);
                        // This key and Write3ByteOrderMark are written with Enabled but without
                        // Display, so Display falls back to true when read.
                        WriteKey(KEY_SEPARATE_INTO_PROCESSES, CK_SeparateIntoProcesses.BooleanValue.ToString(), CK_SeparateIntoProcesses.Enabled.ToString());
                        WriteKey(KEY_SHOW_TOOL_BAR, mShowToolBar.ToString());
                        WriteKey(KEY_SINGLE_PROCESS_PER_FILE, SingleProcessPerFile.ToString());
                        WriteKey(KEY_USE_LOCALIZED_DATETIME_FORMAT, UseLocalizedDateTimeFormat.ToString());
                        // Written through the getter, so the vendor-forced true is what gets
                        // stored.
                        WriteKey(KEY_USE_DATAFIELD_INITIAL_VALUE, UseDataFieldInitialValue.ToString());
                        sConfig = KEY_WRITE_3BYTE_ORDER_MASK;
                        ConfigKey CK_Write3ByteOrderMark = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_Write3ByteOrderMark.BooleanValue.ToString(), CK_Write3ByteOrderMark.Enabled.ToString());
                        WriteKey(KEY_WRITE_UTF8_FILE, WriteUTF8File.ToString());

                        sConfig = KEY_REPLACE_CR;
                        ConfigKey CK_ReplaceCR = GetKeyObject(sConfig);
                        WriteKey(sConfig, CK_ReplaceCR.BooleanValue.ToString());

                        xmlWriter.WriteEndElement();



                        // Single-value shape identifiers come first, then one Key for each
                        // collected start and stop identifier.
                        xmlWriter.WriteStartElement("Shapes");
                        WriteKey(KEY_ACTIVITY_NODE_ID, ActivityNodeID.ToString());
                        WriteKey(KEY_FILE_INFORMATION_ID, FileInformationID.ToString());
                        WriteKey(KEY_FLOW_CONDITION_ID, FlowConditionID.ToString());
                        WriteKey(KEY_FLOW_DEFAULT_ID, FlowDefaultID.ToString());
                        WriteKey(KEY_FLOW_NORMAL_ID, FlowNormalID.ToString());
                        WriteKey(KEY_GENERAL_CONNECTOR_SHAPE_ID, GeneralConnectorShapeId.ToString());
                        WriteKey(KEY_ICON_DIRECTORY, IconDirectory);
                        WriteKey(KEY_JOIN_NODE_ID, JoinNodeID.ToString());
                        WriteKey(KEY_PROCESS_INFORMATION_ID, ProcessInformationID.ToString());
                        WriteKey(KEY_SHAPE_FILE, ShapeFile.ToString());
                        WriteKey(KEY_SHAPE_ORIGIN, ShapeOrigin.ToString());
                        WriteKey(KEY_SHEET_ORIGIN, SheetOrigin.ToString());
                        WriteKey(KEY_SPLIT_NODE_ID, SplitNodeID.ToString());
                        // Each collected start and stop identifier becomes its own Key, which the
                        // collecting setters gather back into lists on the next read.
                        for (int nStartIndex = 0; nStartIndex < mStartNodeID.Count; nStartIndex++)
                        {
                            WriteKey(KEY_START_NODE_ID, (string)mStartNodeID[nStartIndex]);
                        }
                        for (int nStopIndex = 0; nStopIndex < mStopNodeID.Count; nStopIndex++)
                        {
                            WriteKey(KEY_STOP_NODE_ID, (string)mStopNodeID[nStopIndex]);
                        }
                        xmlWriter.WriteEndElement();


                        // This section element shares its name with the Vendor key; the reader
                        // ignores section names.
                        xmlWriter.WriteStartElement(KEY_VENDOR);
                        WriteKey(KEY_DISPLAY_NAME, DisplayName);
                        WriteKey(KEY_VENDOR_DISPLAY, DisplayVendor);
                        WriteKey(KEY_OEM_GIF, msOEMVendorGIF);
                        WriteKey(KEY_OEM_LOGO, msOEMVendorLogo);
                        WriteKey(KEY_OEM_ICON, msOEMVendorIcon);
                        WriteKey(KEY_OEM_REPLACE_LONG, OEMVelteviaReplaceLong);
                        WriteKey(KEY_OEM_REPLACE_SHORT, OEMVelteviaReplace);
                        WriteKey(KEY_OEM_REPLACE_VENDOR, OEMLornerioReplace);
                        WriteKey(KEY_VENDOR, Vendor.ToString());
                        WriteKey(KEY_VENDOR_ACTIVATION, VendorActivation.ToString());
                        WriteKey(KEY_VENDOR_BITMAP_FILE, VendorBitmapFile.ToString());
                        WriteKey(KEY_VENDOR_SPLASH, VendorSplash.ToString());
                        WriteKey(KEY_VENDOR_SUPPORT, VendorSupport.ToString());
                        WriteKey(KEY_VENDOR_URL, VendorURL.ToString());
                        xmlWriter.WriteEndElement();


                        // Closes the configuration root element.
                        xmlWriter.WriteEndElement();


                        // Flushes buffered output into the memory stream before its length is
                        // tested.
                        if (WriteState.Closed != xmlWriter.WriteState)
                        {
                            xmlWriter.Flush();
                        }

                        // An empty stream leaves the file as it is; only a non-empty document
                        // replaces it.
                        if ((memoryStream != null) && (memoryStream.Length > 0))
                        {
                            // FileMode.Create truncates an existing file or creates a new one, so
                            // the old content is gone once this call succeeds.
                            outStream = new FileStream(vendorFile, FileMode.Create, FileAccess.Write);

                            if (!outStream.CanWrite)
                            {
                                throw new UnauthorizedAccessException();
                            }
                            else
                            {
                                memoryStream.WriteTo(outStream);
                            }
                        }

                        // The flag is cleared only when nothing above threw.
                        mSettingChanged = false;
                    }
                    catch (VelteviaException e)
                    {
                        e.TraceError();
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // Access failures and other failures are reported with different error
                        // codes and message strings; neither is rethrown to the caller.
                        VelteviaException bex = new VelteviaException(ex, 4, GUILanguage.Instance.GetErrorString(4), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                        bex.ProcessError();
                    }
                    catch (Exception ex)
                    {
                        VelteviaException bex = new VelteviaException(ex, 5, GUILanguage.Instance.GetErrorString(5), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                        bex.ProcessError();
                    }
                }
                finally
                {
                    // Closing the writer also closes the memory stream beneath it. The file
                    // stream, if it was opened, is flushed and closed here as well.
                    if (xmlWriter != null)
                    {
                        xmlWriter.Close();
                        if (outStream != null)
                        {
                            outStream.Flush();
                            outStream.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the export context's Debug switch is on. When it is on, it opens a
        /// debug file, writes file names and closes it, rethrowing any error as the application's
        /// exception type.
        /// </summary>
        private void WriteDebugInfo()
        {
            if (VelteviaContext.Debug)
            {
                try
                {
                    Debug dbg = new Debug();
                    dbg.OpenDebugFile();
                    dbg.WriteFileNames();
                    dbg.CloseDebugFile();
                }
                catch (VelteviaException e)
                {
                    e.TraceError();
                    throw e;
                }
                catch (Exception ex)
                {
                    VelteviaException bex = new VelteviaException(ex, 44, GUILanguage.Instance.GetErrorString(44), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                    bex.ProcessError();
                    throw bex;
                }
            }
        }

        /// <summary>
        /// Writes one Key element with Name and Value. xmlWriter must be open, which holds only
        /// during SaveConfig's build step.
        /// </summary>
        private void WriteKey(string KeyName, string Keyvalue)
        {
            xmlWriter.WriteStartElement("Key");
            xmlWriter.WriteAttributeString(ATT_NAME, KeyName);
            xmlWriter.WriteAttributeString(ATT_VALUE, Keyvalue);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Adds the Enabled attribute, for switches whose Display is not saved.
        /// </summary>
        private void WriteKey(string KeyName, string Keyvalue, string EnableValue)
        {
            xmlWriter.WriteStartElement("Key");
            xmlWriter.WriteAttributeString(ATT_NAME, KeyName);
            xmlWriter.WriteAttributeString(ATT_VALUE, Keyvalue);
            xmlWriter.WriteAttributeString(ATT_ENABLED, EnableValue);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Full form used for most switch ConfigKeys, carrying Name, Value, Enabled and Display.
        /// </summary>
        private void WriteKey(string KeyName, string Keyvalue, string EnableValue, string sDisplaySwitch)
        {
            xmlWriter.WriteStartElement("Key");
            xmlWriter.WriteAttributeString(ATT_NAME, KeyName);
            xmlWriter.WriteAttributeString(ATT_VALUE, Keyvalue);
            xmlWriter.WriteAttributeString(ATT_ENABLED, EnableValue);
            xmlWriter.WriteAttributeString(ATT_DISPLAY, sDisplaySwitch);
            xmlWriter.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Light read of another vendor's file that extracts only ShapeFile and IconDirectory.
        /// Returns null for an empty name, a missing file or a parse error. Like the main reader,
        /// it looks at the Key elements inside the root's sections.
        /// </summary>
        public SmallVendorConfig ReadConfiguration(string vendorname)
        {
            // A null or empty name returns null without touching the disk.
            if (vendorname == null || vendorname.Length == 0)
                return null;
            XmlDocument xmlConfig = new XmlDocument();
            XmlNode configKey;

            // Read VendorConfig
            string vendorFile = ExportContext.GetConfigurationDirectory + VelteviaContext.GetVendorFile(vendorname);
            // A missing file also returns null.
            if (!Utilities.CheckForFile(vendorFile, true))
            {
                return null;
            }

            XmlTextReader reader = null;
            try
            {
                SmallVendorConfig config = new SmallVendorConfig();

                reader = new XmlTextReader(vendorFile);
                // Same reader settings as the main load: no external resolution and no whitespace
                // nodes.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                xmlConfig.Load(reader);
                XmlNodeList xmlKeys = xmlConfig.DocumentElement.SelectNodes("./*/Key");
                for (int i = 0; i < xmlKeys.Count; i++)
                {
                    configKey = xmlKeys.Item(i);
                    // When a key appears more than once, the last one wins.
                    switch (XmlHelper.getAttributeValue(configKey, ATT_NAME, ""))
                    {
                        case KEY_SHAPE_FILE:
                            config.ShapeFile = XmlHelper.getAttributeValue(configKey, ATT_VALUE, string.Empty);
                            break;
                        case KEY_ICON_DIRECTORY:
                            config.IconDirectory = XmlHelper.getAttributeValue(configKey, ATT_VALUE, string.Empty);
                            break;
                        // continue here just moves on to the next key.
                        default:
                            continue;
                    }
                }
                
                return config;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();               
               return null;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
        #region Config Keys

        /// <summary>
        /// Creates a ConfigKey using a configuration xml node
        /// </summary>
        /// <param name="sKeyName">Key name</param>
        /// <param name="xnConfigKey">XML node</param>
        private ConfigKey CreateConfigKeyObject(string sKeyName, XmlNode xnConfigKey)
        {           
            // Builds a ConfigKey from a node without adding it to the table. A null node gives an
            // uninitialised ConfigKey with no change handler. Otherwise the value is kept as a
            // string, Enabled and Display are true, and changes are routed to
            // ConfigKeyValueChanged.
            ConfigKey keyObject = new ConfigKey();

            if (xnConfigKey != null)
            {
                string keyValue = XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, string.Empty);
                keyObject.InitKey(sKeyName, keyValue, true, true, keyValue.GetType());
                keyObject.OnValueChanged += new ConfigKey.OnValueChangedHandler(ConfigKeyValueChanged);
            }

            return keyObject;
        }

        /// <summary>
        /// Adds a ConfigKey to the hashtable using a configuration xml node
        /// </summary>
        /// <param name="sKeyName">Key name</param>
        /// <param name="xnConfigKey">XML node</param>
        private void AddSwitchKeyObject(string sKeyName, XmlNode xnConfigKey)
        {
            // Reads a boolean switch from the node with fallbacks of false for Value and true for
            // Enabled and Display, then stores it only if the name is not already in the table.
            AddConfigKeyObject(sKeyName,
                XmlHelper.getAttributeValue(xnConfigKey, ATT_VALUE, false),
                XmlHelper.getAttributeValue(xnConfigKey, ATT_ENABLED, true),
                XmlHelper.getAttributeValue(xnConfigKey, ATT_DISPLAY, true),
                typeof(bool));
        }

        /// <summary>
        /// Creates, subscribes and stores a ConfigKey unless the name already exists, so the first
        /// entry for a name wins and later duplicates in the file are dropped. At every call shown,
        /// the parameter named bKeyLast receives the Enabled flag.
        /// </summary>
        private void AddConfigKeyObject(string sKeyName, object oKeyValue, bool bKeyLast, bool bKeyDisplay, System.Type oKeyType)
        {
            // Recreates the table if it is null, so the add below can proceed.
            if (_hConfigKeys == null)
            {
                _hConfigKeys = new Hashtable();
            }
            
            if (!_hConfigKeys.ContainsKey(sKeyName))
            {
                ConfigKey keyObject = new ConfigKey();
                keyObject.InitKey(sKeyName, oKeyValue, bKeyLast, bKeyDisplay, oKeyType);
                // Subscribing lets later value changes raise the dirty flag through
                // ConfigKeyValueChanged.
                keyObject.OnValueChanged += new ConfigKey.OnValueChangedHandler(ConfigKeyValueChanged);
                _hConfigKeys.Add(sKeyName, keyObject);
            }
        }

        /// <summary>
        /// Returns the ConfigKey according to the key name given
        /// </summary>
        /// <param name="sKeyName">Key name</param>
        /// <returns>ConfigKEy</returns>
        private ConfigKey GetKeyObject(string sKeyName)
        {
            // A missing name is created on demand with the type from GetKeyType, that type's
            // default value, and Enabled and Display set to true. It is stored before the lookup,
            // so repeated calls return the same object.
            if (!_hConfigKeys.ContainsKey(sKeyName))
            {
                System.Type sKeyType = this.GetKeyType(sKeyName);
                this.AddConfigKeyObject(sKeyName, this.GetDefaultKeyValue(sKeyName, sKeyType), true, true, sKeyType);
            }

            return (ConfigKey)_hConfigKeys[sKeyName];
        }

        /// <summary>
        /// Gets the type of the configuration key given
        /// </summary>
        /// <param name="keyName">Key</param>
        /// <returns>Key type</returns>
        private System.Type GetKeyType(string keyName)
        {
            // The shape range maps to its enum, the listed switch names map to bool, and every
            // other name, including ExportJoinSplitType, maps to string.
            switch (keyName)
            {
                case KEY_EXPORT_EXTRACT_SHAPE_RANGE:
                    return typeof(VendorContext.ExportShapeRangeOption);

                case KEY_EXPORT_ADD_START_STOP:
                case KEY_EXPORT_ANNOTATE_PACKAGE:
                case KEY_EXPORT_ANNOTATE_PROCESS:
                case KEY_EXPORT_DEL_PARTIAL_EXP:
                case KEY_EXPORT_ENABLE_OUTPUT_TRANSFORMATION:
                case KEY_EXPORT_FIX_MAPPING_ERRORS:
                case KEY_EXPORT_PROCESS_PER_PAGE:
                case KEY_EXPORT_REPLACE_PROCESS:
                case KEY_EXPORT_SEPARATE_FILE_PER_PROCESS:
                case KEY_EXPORT_UNKNOWN_TO_TASK:
                case KEY_EXPORT_USE_MAPPING_DEFAULTS:

                case KEY_IMPORT_CREATE_PAGE_FOR_EACH_PROCESS:
                case KEY_IMPORT_DEL_PARTIAL_IMP:
                case KEY_IMPORT_FIX_MAPPING_ERRORS:
                case KEY_IMPORT_UNKNOWN_TO_TASK:
                case KEY_IMPORT_USE_MAPPING_DEFAULTS:
                case KEY_IMPORT_USE_NODE_GRAPHIC_INFO:

                case KEY_ENABLE_ROUND_TRIP:
                case KEY_ENABLE_TEXT_MAPPING:
                case KEY_ALLOW_SWITCH_SHAPES_FILE:
                case KEY_SEPARATE_INTO_PROCESSES:
                case KEY_SHOW_TOOL_BAR:
                case KEY_SINGLE_PROCESS_PER_FILE:
                case KEY_USE_DATAFIELD_INITIAL_VALUE:
                case KEY_WRITE_3BYTE_ORDER_MASK:
                case KEY_WRITE_UTF8_FILE:
                case KEY_REPLACE_CR:
                    return typeof(System.Boolean);
            }

            return typeof(System.String);
        }

        /// <summary>
        /// Returns the default value for the key according to his type
        /// </summary>
        /// <param name="keyName">Key</param>
        /// <param name="keyType">Key type</param>
        /// <returns>Default value</returns>
        private object GetDefaultKeyValue(string keyName, System.Type keyType)
        {
            // Returns false for bool, an empty string for string, and null for any other type. The
            // only other type GetKeyType returns is the shape-range enum. The key name is not
            // used.
            if (keyType.Equals(typeof(bool)))
            {
                return false;
            }
            else if (keyType.Equals(typeof(string)))
            {
                return string.Empty;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Finds out if there are keys with errors
        /// </summary>
        /// <returns>True if exists keys with errors</returns>
        private bool ExistsKeyWithErrors()
        {
            // Returns true as soon as a table entry is not a ConfigKey or has HasError set. A null
            // or empty table gives false.
            if (_hConfigKeys == null)
            {
                return false;
            }

            foreach (object keyObject in _hConfigKeys.Values)
            {
                ConfigKey configKey = keyObject as ConfigKey;
                
                if (configKey == null)
                {
                    return true;
                }

                if (configKey.HasError)
                {
                    return true;			
                }
            }

            return false;
        }

        /// <summary>
        /// Reasigns the ConfigKey object to the ConfigKeys hashtable when his vlaue is changed
        /// </summary>
        /// <param name="Sender">ConfigKey</param>
        public void ConfigKeyValueChanged(object Sender)
        {
            // Handler attached to every ConfigKey created here. It stores the sender under its
            // Name, replacing or adding the entry, and raises the dirty flag so the change is
            // saved later. A sender that is not a ConfigKey throws InvalidCastException from the
            // cast.
            ConfigKey keyObject = (ConfigKey)Sender;

            // The add branch means a ConfigKey obtained before a reset puts itself back into the
            // table when its value changes.
            if (_hConfigKeys.ContainsKey(keyObject.Name))
            {
                _hConfigKeys[keyObject.Name] = keyObject;
            }
            else
            {
                _hConfigKeys.Add(keyObject.Name, keyObject);
            }

            // Switch changes reach the dirty flag only through this line.
            mSettingChanged = true;
        }

        #endregion

        #endregion

    }
}
