/*
 * Holds the GUI's display settings as static flags: which export engines and output formats are
 * offered, the OEM naming replacements, and which feature areas are shown. Every backing field is
 * static, so the instance properties on any GUIContext read and write the same shared values, and
 * a setting made through one instance is seen by all. CountEngines adds one to the shared
 * EngineCount for each enabled engine or format flag. GetExpansion and GetBackupDirectory work
 * values out from the flags and from ExportContext.
 */
namespace TelveBex.Engine.Context
{
	/// <summary>
	/// Store all the information required for the GUI so that any 
	/// external changes to the GUI interface should be held here
	/// </summary>
	public class GUIContext
	{
		#region Private Variables

		/// <summary>
		/// Static, so the running total is shared by all instances and carries over from one
		/// CountEngines call to the next.
		/// </summary>
		private static int mEngineCount = 0;

		//Export Engines that will be available
		private static bool mDisplayAdobe = false;
		private static bool mDisplayAppian = false;
		private static bool mDisplayALVERO = false;
		private static bool mDisplayFilenet = false;
		private static bool mDisplayFilenetPBMN = false;
		private static bool mDisplayFujitsu = false;
		private static bool mDisplayGlobal360 = false;
		private static bool mDisplayMetastorm = false;
		private static bool mDisplaySavvion = false;
		private static bool mDisplayTibco = false;
		private static bool mDisplayTibcoStudio = false;
		private static bool mDisplayBPEL = false;
		/// <summary>
		/// With these defaults, XPDL2 is the only process engine switched on.
		/// </summary>
		private static bool mDisplayXPDL2 = true;
		private static bool mDisplayBPMN1 = false;
		
		/// <summary>
		/// All four document formats start enabled, so with the defaults they add four to the
		/// engine count.
		/// </summary>
		private static bool mDisplayXML = true;
		private static bool mDisplayRTF = true;
		private static bool mDisplayCSV = true;
		private static bool mDisplayMSWord = true;

		//WorkSpace Related Variables
		private static bool mOEMVersion = true;
		/// <summary>
		/// The OEM replacement strings start empty and change only through the static properties
		/// below.
		/// </summary>
		private static string mOEMLornerioReplace = "";
		private static string mOEMVelteviaReplace = "";
		private static string mOEMVelteviaReplaceLong = "";

		//Which functionality to display in GUI
		private static bool mLicenseCheck = true;
		/// <summary>
		/// These feature switches have no setters in the class, so their values are fixed by these
		/// initializers.
		/// </summary>
		private static bool mLanguages = true;
		private static bool mBPMN_Validation = true;
		private static bool mAttributes = true;
		private static bool mImport = true;
		private static bool mValidation = true;
		private static bool mUtilities = true;
		private static bool mAttrMapping = false;

		/// <summary>
		/// Each instance creates its own ExportContext, unlike the static settings, which all
		/// instances share.
		/// </summary>
		private ExportContext VelteviaContext = new ExportContext();

		#endregion
		
		public GUIContext()
		{
			
		}

		#region Public Methods

		/// <summary>
		/// This will count the number of engines that are visible to
		/// the user and then returns the number of engines they can
		/// utilize
		/// </summary>
		public void CountEngines()
		{
			// Adds to the current EngineCount rather than starting from zero, so a caller wanting
			// a fresh total must first set EngineCount to 0. Repeating the call with unchanged
			// flags doubles the total. With the defaults (XPDL2, RTF, CSV, XML and MSWord on),
			// counting from zero gives 5.
			if (mDisplayBPEL)
			{
				EngineCount++;
			}
			if (mDisplayXPDL2)
			{
				EngineCount++;
			}
			if (mDisplayBPMN1)
			{
				EngineCount++;
			}
			if (mDisplayAdobe)
			{
				EngineCount++;
			}
			if (mDisplayAppian)
			{
				EngineCount++;
			}
			if (mDisplayFilenet)
			{
				EngineCount++;
			}
			if (mDisplayTibco)
			{
				EngineCount++;
			}
			if (mDisplayTibcoStudio)
			{
				EngineCount++;
			}
			if (mDisplaySavvion)
			{
				EngineCount++;
			}
			if (mDisplayFujitsu)
			{
				EngineCount++;
			}
			if (mDisplayGlobal360)
			{
				EngineCount++;
			}
			if (mDisplayMetastorm)
			{
				EngineCount++;
			}
			if (mDisplayALVERO)
			{
				EngineCount++;
			}
			if (mDisplayRTF)
			{
				EngineCount++;
			}
			if (mDisplayCSV)
			{
				EngineCount++;
			}
			if (mDisplayXML)
			{
				EngineCount++;
			}
			if (mDisplayMSWord)
			{
				EngineCount++;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Determines whether defaults are to be overidden with
		/// OEM partner settings, i.e. file save path
		/// </summary>
		public static bool OEMVersion
		{
			get { return mOEMVersion; }
			set { mOEMVersion = value; }
		}

		public static string OEMLornerioReplace
		{
			get { return mOEMLornerioReplace; }
			set { mOEMLornerioReplace = value; }
		}

		public static string OEMVelteviaReplace
		{
			get { return mOEMVelteviaReplace; }
			set { mOEMVelteviaReplace = value; }
		}

		public static string OEMVelteviaReplaceLong
		{
			get { return mOEMVelteviaReplaceLong; }
			set { mOEMVelteviaReplaceLong = value; }
		}
		
		/// <summary>
		/// An instance property over a static field, so setting it on one GUIContext changes the
		/// count that every other instance sees.
		/// </summary>
		public int EngineCount
		{
			get { return mEngineCount; }
			set { mEngineCount = value; }

		}

		/// <summary>
		/// Like the other Display properties, this reads and writes a static field, so the flag is
		/// shared across instances and is read by CountEngines.
		/// </summary>
		public bool DisplayBPEL
		{
			get { return mDisplayBPEL; }
			set { mDisplayBPEL = value; }
		}

		public bool DisplayXPDLv2
		{
			get { return mDisplayXPDL2; }
			set { mDisplayXPDL2 = value; }
		}

		public bool DisplayBPMNv1
		{
			get { return mDisplayBPMN1; }
			set { mDisplayBPMN1 = value; }
		}

		public bool DisplayXML
		{
			get { return mDisplayXML; }
			set { mDisplayXML = value; }
		}

		public bool DisplayRTF
		{
			get { return mDisplayRTF; }
			set { mDisplayRTF = value; }
		}

		public bool DisplayCSV
		{
			get { return mDisplayCSV; }
			set { mDisplayCSV = value; }
		}

		public bool DisplayMSWord
		{
			get { return mDisplayMSWord; }
			set { mDisplayMSWord = value; }
		}

		public bool DisplayAdobe
		{
			get { return mDisplayAdobe; }
			set { mDisplayAdobe = value; }
		}


		public bool DisplayAppian
		{
			get { return mDisplayAppian; }
			set { mDisplayAppian = value; }
		}

		public bool DisplayFilenet
		{
			get { return mDisplayFilenet; }
			set { mDisplayFilenet = value; }
		}

		public bool DisplayFilenetBPMN
		{
			get { return mDisplayFilenetPBMN; }
			set { mDisplayFilenetPBMN = value; }
		}

		public bool DisplayTibco
		{
			get { return mDisplayTibco; }
			set { mDisplayTibco = value; }
		}

		public bool DisplayTibcoStudio
		{
			get { return mDisplayTibcoStudio; }
			set { mDisplayTibcoStudio = value; }
		}

		public bool DisplaySavvion
		{
			get { return mDisplaySavvion; }
			set { mDisplaySavvion = value; }
		}

		public bool DisplayFujitsu
		{
			get { return mDisplayFujitsu; }
			set { mDisplayFujitsu = value; }
		}

		public bool DisplayGlobal360
		{
			get { return mDisplayGlobal360; }
			set { mDisplayGlobal360 = value; }
		}

		public bool DisplayMetastorm
		{
			get { return mDisplayMetastorm; }
			set { mDisplayMetastorm = value; }
		}

		public bool DisplayALVERO
		{
			get { return mDisplayALVERO; }
			set { mDisplayALVERO = value; }
		}

		public double GetExpansion
		{
			get
			{ 
				// Savvion is checked first, so when both Savvion and Tibco are enabled the result
				// is 4, not 1.5; with neither enabled it is 2.4.
				if (mDisplaySavvion)
				{
					return 4;
				}
				else if (mDisplayTibco)
				{
					return 1.5;
				}
				else
				{
					return 2.4;
				}
			}			
		}

		public string GetBackupDirectory
		{
			// The strings are joined with no separator added, so the result depends on how
			// GetInstallDirectory ends: an install directory of C:\App\ gives
			// C:\App\Backup\Configuration\.
			get { return ExportContext.GetInstallDirectory + @"Backup\Configuration\";}
		}

		/// <summary>
		/// The feature properties from here on are read-only and return the fixed initializer
		/// values.
		/// </summary>
		public bool LicenseCheck
		{
			get { return mLicenseCheck; }
		}

		public bool Languages
		{
			get { return mLanguages; }
		}

		public bool BPMN_Validation
		{
			get { return mBPMN_Validation; }
		}

		public bool Utilities
		{
			get { return mUtilities; }
		}

		public bool Attributes
		{
			get { return mAttributes; }
		}

		public bool Import
		{
			get { return mImport; }
		}

		public bool Validation
		{
			get { return mValidation; }
		}

		public bool AttrMapping
		{
			get { return mAttrMapping; }
		}
			#endregion
	}
}
