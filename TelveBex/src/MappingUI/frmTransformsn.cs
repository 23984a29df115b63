/*
 * Declares the state of the partial Windows Forms class frmTransformsn: format constants, the
 * control fields for its menus, tab pages and edit panels, and the data sets, views and helper
 * objects those controls are bound to. None of the control or data fields is assigned here, so
 * each stays null until code elsewhere in the class sets it, apart from the constants, the static
 * strings and dates, the two integer option fields and the colour array. Three properties expose
 * that state: FileName returns the stored transforms path, LastLanguageAttribute stores nothing of
 * its own and reads and writes through VendorContext, and ShowDocDefinition recomputes a flag from
 * GuiContext and VelteviaContext on every read.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using TelveBex.CustomControls;
using TelveBex.Engine;
using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.MappingUI;

namespace TelveBex.MappingUI
{
	/// <summary>
	/// Provides the UI for editing translations between Visio and specific tool sets
	/// </summary>
	public partial class frmTransformsn : Form
	{	
		// Constants
		private const String VisioGeneralConnector			= "Dynamic connector";
		/// <summary>
		/// Both Visio name strings are private constants, so code outside this class cannot read
		/// them; the compiler substitutes their values directly wherever this class uses them.
		/// </summary>
		private const String VisioGeneralShape				= "Sheet";
		/// <summary>
		/// Public const strings are copied into every assembly that references them when it
		/// compiles, so changing UnknownImage or FileFormatVersion only reaches another assembly
		/// once that assembly is rebuilt.
		/// </summary>
		public	 const String UnknownImage					= "Unknown.gif";
		public	 const String FileFormatVersion				= "2.0";
		// Instance fields
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnNew;
		private System.Windows.Forms.DataGrid dgShapes;
		private System.Windows.Forms.ToolTip ttTransforms;
		private System.Windows.Forms.MenuItem mnuItmNewFromDisk;
		private System.Windows.Forms.MenuItem mnuItmNewFromList;
		private System.Windows.Forms.Button btnFileDescription;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Label lblTargetShape;
		private System.Windows.Forms.FontDialog dlgShapeFont;
		private System.Windows.Forms.Button btnSetFont;
		private System.Windows.Forms.Label lblFontName;
		private System.Windows.Forms.Label lblFontSize;
		private System.Windows.Forms.Label lblFontColor;
		private System.Windows.Forms.CheckBox chkbxShouldExport;
		private System.Windows.Forms.Button btnAddWizard;
		private System.Windows.Forms.CheckBox chkbxIsDefault;
		/// <summary>
		/// Holds a COM interop reference to a running Visio Application; it is null until assigned,
		/// so any call through it before then throws NullReferenceException.
		/// </summary>
		private Microsoft.Office.Interop.Visio.Application ThevsoApplication;
		private System.Windows.Forms.Label lblColor;
		private System.Windows.Forms.Button btnChooseColor;
		private System.Windows.Forms.Button btnEraseColor;
		private System.Windows.Forms.Button btnRemoveNode;
		private System.Windows.Forms.CheckBox chkbxIsJoinSplit;
		private System.Windows.Forms.MenuItem mnuItmMergeFromDisk;
		private System.Windows.Forms.MenuItem mnuItmMergeFromList;
		private System.Windows.Forms.Panel panelEditZone;
		private System.Windows.Forms.Panel panelDown;
		private System.Windows.Forms.PictureBox pictureTarget;
		private System.Windows.Forms.PictureBox pictureVisio;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.DataGrid dgTexts;
		private System.Windows.Forms.TextBox tbTPattern;
		private System.Windows.Forms.TextBox tbSPattern;
		private System.Windows.Forms.Button bBuildPS;
		private System.Windows.Forms.Button bDelPattern;
		/// <summary>
		/// These two option integers start at 0 with each new form and keep that value until some
		/// code in the class assigns them.
		/// </summary>
		private int CurrentTRexOptions;
		private int CurrentSRexOptions;
		private System.Windows.Forms.CheckBox chkAnyFont;
		private System.Windows.Forms.Label lblLFontColor;
		private System.Windows.Forms.Label lblLFontSize;
		private System.Windows.Forms.Label lblLFontStyle;
		private System.Windows.Forms.Label lblLFontName;
		private System.Windows.Forms.Label lblLName;
		private System.Windows.Forms.Label lblLColor;
		private System.Windows.Forms.Label lblPattern;
		private System.Windows.Forms.Label lblSImage;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.GroupBox grpTargetShape;
		private System.Windows.Forms.Label lblTImage;
		private System.Windows.Forms.GroupBox grpRegEx;
		private System.Windows.Forms.Button btnBuildPT;
		private System.Windows.Forms.CheckBox chkIsDef;
		private System.Windows.Forms.CheckBox chkApplyPattern;
		private System.Windows.Forms.Label lblTPattern;
		private System.Windows.Forms.TabControl tabCtlMappings;
		private System.Windows.Forms.GroupBox grpShapeFont;
		private System.Windows.Forms.GroupBox grpShapeCtrl;
		private System.Windows.Forms.GroupBox grpSourceShape;
		private System.Windows.Forms.ComboBox cmboSourceShapeName;
		private System.Windows.Forms.ComboBox comboTargetShape;
		private System.Windows.Forms.CheckBox chkbxIsReference;
		private System.Windows.Forms.TabPage tabShapeMap;
		private System.Windows.Forms.TabPage tabTextMap;
		private System.Windows.Forms.MenuItem mnuItmNewEmpty;
		
		
		private System.Windows.Forms.MenuItem mnuFromCurrentSheet;
		private System.Windows.Forms.MenuItem mnuItemFile;
		private System.Windows.Forms.MenuItem mnuItemNew;
		private System.Windows.Forms.MenuItem mnuItemMerge;
		private System.Windows.Forms.MenuItem mnuMergeCurrentSheet;
		private System.Windows.Forms.MenuItem mnuItemOpen;
		private System.Windows.Forms.MenuItem mnuItemSaveAs;
		private System.Windows.Forms.MenuItem mnuItemPrint;
		private System.Windows.Forms.MenuItem mnuItemSave;
		/// <summary>
		/// The imager and the shape data are declared without initialisers, so both are null when
		/// the form is constructed.
		/// </summary>
		private VisioImager vsoImg;
		private DataShapes _dataShapes;
		private System.Windows.Forms.Button btnShapeTrans;

		private System.Windows.Forms.TabPage tabAttrMap;
		private System.Windows.Forms.DataGrid dgAttributes;
		private System.Windows.Forms.GroupBox grpAttributes;
		private System.Windows.Forms.Label lblAttrName;
		private System.Windows.Forms.TextBox tbAttrName;
		private System.Windows.Forms.Label lblTXmlNodeName;
		private System.Windows.Forms.TextBox tbTXmlNodeName;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.ComboBox cmboType;
		private System.Windows.Forms.TextBox tbAttrMin;
		private System.Windows.Forms.Label lblAttrMin;
		private System.Windows.Forms.Label lblAttrMax;
		private System.Windows.Forms.TextBox tbAttrTrans;
		private System.Windows.Forms.Label lblAttrTranslation;
		private System.Windows.Forms.Label lblLang;
		private System.Windows.Forms.ComboBox cmboLangs;
		private System.Windows.Forms.CheckBox chkEditable;
		private System.Windows.Forms.CheckBox chkVisible;
		private System.Windows.Forms.Panel pEdAttr;
		private System.Windows.Forms.TextBox tbAttrDefault;
		private System.Windows.Forms.Label lblAttrDef;
		private System.Windows.Forms.TextBox tbAttrMax;
		private System.Windows.Forms.Panel grpEdAttrCal;
		private System.Windows.Forms.Label lblAttrMax1;
		private System.Windows.Forms.Label lblAttrMin1;
		private System.Windows.Forms.DateTimePicker dateTPDef;
		private System.Windows.Forms.DateTimePicker dateTPMin;
		private System.Windows.Forms.DateTimePicker dateTPMax;
		private System.Windows.Forms.ErrorProvider errProvTransforms;
		/// <summary>
		/// The lower bound is midnight on 1 January 1753, which matches the earliest date a
		/// WinForms DateTimePicker accepts. Because it is a public static field and not readonly,
		/// every form instance shares the same value and any code can reassign it.
		/// </summary>
		public  static System.DateTime MINDateTime = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
		private System.Windows.Forms.GroupBox grpAttrTranslations;
		private System.Windows.Forms.CheckBox chkbxReadIn;
		private System.Windows.Forms.GroupBox grpRoundTrip;
		private System.Windows.Forms.GroupBox grpTargetXmlNode;
		private System.Windows.Forms.RadioButton rbFile;
		private System.Windows.Forms.RadioButton rbProcess;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem mnuItemMode;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mnuItemExport;
		private System.Windows.Forms.MenuItem mnuItemImport;
		/// <summary>
		/// This upper bound falls at midnight on 31 December 9998, the last day a DateTimePicker
		/// takes. Any time later that same day is greater than MAXDateTime, so a check against it
		/// would reject it.
		/// </summary>
		public  static System.DateTime MAXDateTime = new System.DateTime(9998, 12, 31, 0, 0, 0, 0);
		/// <summary>
		/// NullShape and NullAttribute are separate static fields that both start as "other". Code
		/// that tests against one of them is unaffected if the other is reassigned.
		/// </summary>
		public static string NullShape = "other";
		public static string NullAttribute = "other";
		/// <summary>
		/// UnknownStencil has no initialiser, so it stays null until some code assigns it; all
		/// instances share that one value.
		/// </summary>
		public static string UnknownStencil;
		private System.Windows.Forms.Panel pBoolean;
		private System.Windows.Forms.Label lblAttrDef1;
		private System.Windows.Forms.RadioButton rdbtnFalse;
		private System.Windows.Forms.RadioButton rdbtnTrue;
		private System.Windows.Forms.Label lblDefBool;
		private System.Windows.Forms.Button bAddVisioShape;
		private System.Windows.Forms.Label lblFontStyle;
		private System.Windows.Forms.MenuItem mnuSepRecent;
		private System.Windows.Forms.Label lblQMax;
		private System.Windows.Forms.TextBox txtQMin;
		private System.Windows.Forms.Label lblQMin;
		private System.Windows.Forms.TextBox txtQMax;
		private System.Windows.Forms.TabPage tabAttrMaping;
		private System.Windows.Forms.DataGrid dgAttrMapping;
		private System.Windows.Forms.GroupBox grpMappingThru;
		private System.Windows.Forms.Label lblAMTargetShape;
		private System.Windows.Forms.ComboBox comboAMTargetShape;
		private System.Windows.Forms.Label lblAMTargetImg;
		private System.Windows.Forms.PictureBox pictureAMTarget;
		private System.Windows.Forms.Label lblAMTargetAttr;
		private System.Windows.Forms.Label lblAMSourceAttr;
		private System.Windows.Forms.ComboBox comboAMTargetAttr;
		private System.Windows.Forms.ComboBox comboAMSourceAttr;
		private System.Windows.Forms.ComboBox comboPassThruVendor;
		private System.Windows.Forms.Label lblTargetVendor;
		private System.Windows.Forms.Label lblSourceType;
		private System.Windows.Forms.Label lblTargetType;
		private System.Windows.Forms.CheckBox chkboxPreDefine;
		private System.Windows.Forms.TabPage tabDataFields;
		private System.Windows.Forms.DataGrid dgDataField;
		private System.Windows.Forms.GroupBox grpDataField;
		private System.Windows.Forms.Label lblDFName;
		private System.Windows.Forms.TextBox tbDFName;
		private System.Windows.Forms.TextBox tbDFDescription;
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.Label lblDFDataType;
		private System.Windows.Forms.ComboBox comboDFDataType;
		private System.Windows.Forms.CheckBox chkIsArray;
		private System.Windows.Forms.Button btnSwitchShapesFile;
		#region MS Word Document Defination
		private System.Windows.Forms.TabPage tabDocDefinition;
		private System.Windows.Forms.DataGrid dgDocDef;
		private System.Windows.Forms.GroupBox grpDocDef;
		private System.Windows.Forms.TextBox txtDocName;
		private System.Windows.Forms.Label lblDocName;
		private System.Windows.Forms.Button btnBrowseDoc;
		private System.Windows.Forms.Label lblNotes;
		private System.Windows.Forms.TextBox txtNotes;
		private System.Windows.Forms.GroupBox grpApplyTo;
		private System.Windows.Forms.CheckBox chkPackage;
		private System.Windows.Forms.CheckBox chkProcess;
		private System.Windows.Forms.CheckBox chkActivity;
		private System.Windows.Forms.CheckBox chkTransition;
		private System.Windows.Forms.CheckBox chkExport;
		private System.Windows.Forms.CheckBox chkBreak;
		private System.Windows.Forms.Button btnMoveUp;
		private System.Windows.Forms.Button btnMoveDown;
		private System.Windows.Forms.Button btnLeft;
		private System.Windows.Forms.Button btnRight;
		#endregion
		private System.Windows.Forms.GroupBox grpMappingWordDoc;
		private System.Windows.Forms.CheckBox chkUpdateTOC;
		/// <summary>
		/// Declared by its type from the TelveBex.CustomControls namespace, which the using
		/// directives import; its behaviour is defined in that namespace.
		/// </summary>
		private CustomControls.IndentLevelController indentGridController;
		private System.Windows.Forms.RadioButton rdbtnHier;
		private System.Windows.Forms.RadioButton rdbtnFlat;
		private System.Windows.Forms.Label lblDocDefName;
		/// <summary>
		/// Despite its lbl prefix this field is a TextBox, not a Label, so it offers Text editing
		/// and TextBox events.
		/// </summary>
		private System.Windows.Forms.TextBox lblDSName;
		private System.Windows.Forms.Button btnBrowseDocDef;
		private System.Windows.Forms.Button btnSaveDocDef;
		private System.Windows.Forms.CheckBox chkDocDefCR;
        
		// Instance constructs
		private RegExBuilder _regexbuilder;
		/// <summary>
		/// The test-pattern table and the regex builder are null until created. Code that reads
		/// them must run after they are assigned.
		/// </summary>
		private System.Data.DataTable _tabletTestPattern;
		/// <summary>
		/// Each form instance builds its own copy of this integer array when the form is
		/// constructed, so changing an element on one form leaves other forms unaffected.
		/// </summary>
		private int[] _CustomColors= new int [] 
		{12105866,3368703,3421440,2256767,3368652,11730834,
		 8421631,3421544,7158591,2237076,3342387,7147443,
		 7105434,8414431,3430791,8419513,4210896,3355545,
		 5316744,8414365,3421502,5790032,16749084,4250812,
		 80324,8395134,5725823,3368448,11722620,16738541
		 
		};
		
		private String _CurrentAttributeID =""; // holds current attrid while browsing
		System.Data.DataSet _dsAttributes = null; //The Attribute file
		/// <summary>
		/// Two separate DataView objects can each carry their own RowFilter and Sort, so filtering
		/// one of them does not change the rows the other exposes.
		/// </summary>
		System.Data.DataView _vwAttrLangs = null; //Shadow vew of attribute file - for use as language membership 
		System.Data.DataView _vwAttributes = null; //Shadow view of attribute file
		string transformsXMLFile;
		/// <summary>
		/// Starts null, so the first comparison against a newly chosen language sees no earlier
		/// value.
		/// </summary>
		string previousLang = null;
		#region Attr MAped Shapes
		private System.Data.DataSet dsMapThruData=null; //The data set for the datagrid of mapped shapes
		private DataShapes dataPassThru = null; //Stores data of the target shapes
		private SmallVendorConfig _PassThroughVendorConfig = null; //stores the target vendor config file for shape pass thru
		#endregion

		#region Datafield
		private System.Data.DataSet _dsDataFields = null;
		#endregion

		#region Doc Definition
		/// <summary>
		/// Although its name uses a ds prefix, this field is typed as a DataTable, not a DataSet.
		/// It and the DocumentDefinition object both start null.
		/// </summary>
		System.Data.DataTable	_dsDocDef = null;
		DocumentDefinition _DocumentDefinition = null;
		private string _selectedelstencil;
		#endregion
		
		/// <summary>
		/// Returns the transformsXMLFile field directly, so it yields null until that field is
		/// assigned. The property has no setter, so callers outside the class cannot change the
		/// path through it.
		/// </summary>
		public String FileName
		{
			get
			{
				return transformsXMLFile;
			}
		}

		/// <summary>
		/// The property stores nothing itself. Every get and set goes straight to
		/// VendorContext.LastLanguageAttribute, so a value written here is the same value that any
		/// other code reading that member sees.
		/// </summary>
		protected String LastLanguageAttribute
		{
			get
			{
				return VendorContext.LastLanguageAttribute;
			}
			set
			{
				VendorContext.LastLanguageAttribute = value;
			}
		}

		/// <summary>
		/// The value is recomputed on every read and never cached, so a change to either context is
		/// seen on the next read.
		/// </summary>
		protected bool ShowDocDefinition
		{
			get
			{
				// Both conditions must hold: the word-processor tab has to be enabled in the GUI
				// context, and the current vendor must be exactly "MSWord". The == comparison is
				// ordinal and case-sensitive, so "msword" does not match. Reading this before
				// GuiContext and VelteviaContext are assigned throws NullReferenceException.
				return GuiContext.DisplayMSWord && VelteviaContext.CurrentVendor == "MSWord";
			}
		}
	}
}
