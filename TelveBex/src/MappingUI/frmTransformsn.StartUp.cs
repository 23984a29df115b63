/*
 * Startup, mapping-file handling and export/import mode switching for the mapping form. The
 * constructor wires the Visio application into an imager and takes the shared shapes document. The
 * Load handler then hides tabs and controls according to the feature flags in the three context
 * objects, initializes the shapes data and loads the mapping file. Loading, opening, refreshing
 * and mode switching all run through LoadMappingFile, which rebuilds combo sources and grids and
 * then the title. Shared state is transformsXMLFile, MappingMode, EditType, dataSet and
 * _dataShapes. A mode switch saves under the old mode before MappingMode changes and the other
 * mode's file is loaded.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Office.Interop.Visio;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Structure;
using TelveBex.Engine.Context;
using TelveBex.Reporting;
using TelveBex.Reporting.HTML;
using VisioInterop = Microsoft.Office.Interop.Visio;

namespace TelveBex.MappingUI
{
	public partial class frmTransformsn : System.Windows.Forms.Form
	{
		#region private variables
		private System.Windows.Forms.MainMenu frmMenu = null;

		#region Context Objects
		///IS22Jul08 start
		private ExportContext VelteviaContext = new ExportContext();
		/// <summary>
		/// Vendor settings: feature switches such as text mapping and shape-file switching, plus
		/// the mapping-file paths that are read on load and written back after a save.
		/// </summary>
		private VendorContext VendorContext = new VendorContext();
		/// <summary>
		/// GUI feature flags (Attributes, AttrMapping, Import, Languages) that decide which tabs
		/// survive startup and which combo sources are built.
		/// </summary>
		private GUIContext GuiContext = new GUIContext();
		///IS22Jul08 end
		#endregion

		#region Controls, Data and Manipulation
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Mapping document whose root element gets a "vendor" attribute in SaveMappingFile when it
		/// has none.
		/// </summary>
		private XmlDocument xmlDocument = new XmlDocument();
		private XmlElement NShapeMap = null; //15Jul08
		private XmlElement NTextMap = null; //15Jul08
		private XmlElement NMapThrough = null; //05aug08
		/// <summary>
		/// CheckRetranslateGrid reads its "shapes" and "texts" tables, and GenerateHtmlReport
		/// passes the whole set to the report.
		/// </summary>
		private System.Data.DataSet dataSet = new System.Data.DataSet("shapes"); //12Jan2009

		/// <summary>
		/// Handed to the HTML report as its file description.
		/// </summary>
		private string description=""; //12Jan2009
		#endregion
		#endregion

		#region Custom Functions
		/// <summary>
		/// Switch the shapes data table
		/// </summary>
		private void btnSwitchShapesFile_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Nothing is reloaded when the dialog is cancelled.
				frmSwitchShapesFile swisf = new frmSwitchShapesFile();
				if(swisf.ShowDialog() == DialogResult.OK)
				{
					// The shapes document is released and then re-read from the global menu
					// object, so _dataShapes refers to the new file before the combos are rebuilt
					// from it.
					CreateMenu.Global.ReleaseDataShapes();
					_dataShapes = CreateMenu.Global.DataShapesDoc;

					fillComboBoxes((int)Constants.EDIT_TYPE_SHAPE);
					SynchronizeDocumentShapes();
					// Attribute combo sources are rebuilt only when an attribute feature is on,
					// matching the condition used at startup.
					if(GuiContext.Attributes || GuiContext.AttrMapping)
					{
						fillComboBoxes((int)Constants.SECTION_TYPE_ATTRIBUTES);
					}
				}
			}
			catch (VelteviaException sov)
			{
				// Errors are reported and swallowed here so a failure does not escape the button
				// handler.
				sov.TraceError();
			}
			catch (Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);
				se.ProcessError();
			}
		}		
		#region Shape Mapping
		
		/// <summary>
		/// Pushes a shape's translation into the grids after it has been edited. Only the first
		/// translation whose language matches _dataShapes.ShapeLangID is used. Every row with the
		/// same ShapeID gets a new TargetTranslation: a Null state copies the row's TargetName,
		/// Custom or Inactive copies transName, and any other state leaves the row alone. Errors
		/// are reported and then rethrown to the caller.
		/// </summary>
		private void CheckRetranslateGrid(ShapeAttributes shapeAttrs)
		{
			DataTable dTable;
			
			try
			{
				// A shape without translations leaves the grids unchanged.
				if(shapeAttrs.translations != null)
				{
					foreach(ShapeTranslation sT in shapeAttrs.translations)
					{
						if(sT.langID == _dataShapes.ShapeLangID)
						{
							dTable = dataSet.Tables["shapes"];
							foreach(DataRow dRow in dTable.Rows)
							{
								if(dRow["ShapeID"] != null && dRow["ShapeID"].Equals(shapeAttrs.id))
								{
									if(sT.state == (int)ShapeTranslation.NtrState.Null)
									{
										dRow["TargetTranslation"] = dRow["TargetName"];
									}
									else if(
										sT.state == (int)ShapeTranslation.NtrState.Custom ||
										sT.state == (int)ShapeTranslation.NtrState.Inactive)
									{
										dRow["TargetTranslation"] = sT.transName;
									}
								}
							}

							if (!VendorContext.EnableTextMapping) break;
							//Same thing for text.
							//These lines were causing an exception when VendorContext.EnableTextMapping was false,
							//the dataset doesn't contain a texts table.
							dTable = dataSet.Tables["texts"];
							foreach(DataRow dRow in dTable.Rows)
							{
								if(dRow["ShapeID"] != null && dRow["ShapeID"].Equals(shapeAttrs.id))
								{
									if(sT.state == (int)ShapeTranslation.NtrState.Null)
									{
										dRow["TargetTranslation"] = dRow["TargetName"];
									}
									else if(
										sT.state == (int)ShapeTranslation.NtrState.Custom ||
										sT.state == (int)ShapeTranslation.NtrState.Inactive)
									{
										dRow["TargetTranslation"] = sT.transName;
									}
								}
							}
							// Stops after the first matching language, so later translations with
							// the same langID are ignored.
							break;
						}
					}//Foreach Translation
				}    
			}
			catch (VelteviaException sov)
			{
				sov.TraceError();
				throw sov;
			}
			catch (Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);
				se.ProcessError();
				throw se;
			}
		}
		#endregion

		// Write back dialog info fields to data structure
		private bool _Shapehasmapchanges = false; // Does current Tab element contain changes made since last commit to data structure
		private bool _Texthasmapchanges = false; // Does current Tab element contain changes made since last commit to data structure
		
		private int _ShapeEditedIndex  = -1;
		private int _TextEditedIndex  = -1;
		private int _AttributeEditedIndex = -1;
		private string currentShapeMappingID = string.Empty;
        private string currentTextMappingID = string.Empty;
		private string annotationDestination = null;
        /// <summary>
        /// Four-placeholder format; for example, String.Format(FontColFormat, "A", 1, 2, 3) yields
        /// "A (1,2,3)".
        /// </summary>
        private string FontColFormat = "{0} ({1},{2},{3})";
		/// <summary>
		/// The constructor sets this to MapMode.Export. SwitchMode compares against it to skip
		/// switching to the mode already active.
		/// </summary>
		private int MappingMode = 1;
		private int EditType = -1; // MG Sch 28aug08

		//TK April 27, 2007 Start
		private bool _usertrigerWidth = false;
		//TK April 27, 2007 End
		
		//VS 27 Jun 2005 start
		private string lastVisioName = String.Empty ;
		//VS 27 Jun 2005 end
		
		private string prevTrans = String.Empty ;
		private bool TransChanged = false ;
		
		// TK Apr 1
		private int _AttributeDefinitionState = 0;
		private int _AttributeMappingState = 0;
		private int _AttributeMappingEditedIndex = -1;
		private string currentAttrID = String.Empty; // IS 11May08 - Keep track of Attribute selection to avoid unneccessary processing

		private bool _LoadingMappingThrough = false;
		/// <summary>
		/// Typed as object so it can hold DBNull.Value as well as a real value.
		/// </summary>
		private Object CurrentMapThruVendor = DBNull.Value;
		private int _DataFieldEditedIndex = -1;
		private int _DataFieldState = (int)Constants.SAVE_STATE;

		private int _DocumentDefinitionEditedIndex = -1; //MG Oct23 07
		private int _DocumentDefinitionState = (int)Constants.SAVE_STATE; // MG Oct23 07
		#endregion

		/// <summary>
		/// Catches and reports its own errors without rethrowing, so the form is still built even
		/// if the imager or shapes document could not be set up. In that case the statements after
		/// the failing one in the try block are skipped.
		/// </summary>
		public frmTransformsn(Microsoft.Office.Interop.Visio.Application thevsoApplication)
		{			
			//
			// Required for Windows Form Designer support
			//
			// IS add start 05Nov08
			ThevsoApplication = thevsoApplication;
			// ThevsoApplication is assigned before this call, and the imager created below uses
			// it.
			InitializeComponent();
			mnuItemExport.Checked = true;
			// Export is also the menu item checked just above, so the menu and the mode agree from
			// the start.
			MappingMode = (int)Constants.MapMode.Export; // IS 01Feb09
			// IS add end
			try
			{
				NullShape = " " + GUILanguage.Instance.GetMessageString("NullShape");
				NullAttribute = " not yet selected";
			
				// Takes the export context and the unknown-shape image besides the Visio
				// application; the Closing handler closes what it has opened.
				vsoImg = new VisioImager(ThevsoApplication,VelteviaContext, UnknownImage); // IS 15May08
				_dataShapes = CreateMenu.Global.DataShapesDoc; 
				GUILanguage.Instance.LoadLanguageStrings(this);
            }
			catch (VelteviaException sov)
			{
				sov.TraceError();
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit dispose, not on finalization.
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

		private void CheckDataFieldsFeature()
		{
			// Removes the data-fields tab and hides its group unconditionally; no flag is
			// consulted.
			tabCtlMappings.TabPages.Remove(tabDataFields);
			grpDataField.Visible = false;						
		}
		/// <summary>
		/// With neither attribute feature enabled, the tab is removed and the method returns before
		/// any date picker is formatted.
		/// </summary>
		private void CheckAttributesDefinitionFeature()
		{
			if(!GuiContext.Attributes && !GuiContext.AttrMapping)
			{
				tabCtlMappings.TabPages.Remove(tabAttrMap);
				grpAttributes.Visible = false;
				return;
			}
			// TStachl 11Jun08
			if(!VendorContext.UseLocalizedDateTimeFormat)
			{
				// The fixed "M/d/yyyy" pattern shows month/day/year regardless of culture, e.g.
				// 7/4/2009. The Short format used in the else branch follows the current culture's
				// short date pattern instead.
				dateTPDef.CustomFormat = "M/d/yyyy";
				dateTPDef.Format = DateTimePickerFormat.Custom;

				dateTPMax.CustomFormat = "M/d/yyyy";
				dateTPMax.Format = DateTimePickerFormat.Custom;

				dateTPMin.CustomFormat = "M/d/yyyy";
				dateTPMin.Format = DateTimePickerFormat.Custom;
			
			}
			else
			{
				dateTPDef.Format = DateTimePickerFormat.Short;
				dateTPMax.Format = DateTimePickerFormat.Short;
				dateTPMin.Format = DateTimePickerFormat.Short;
			
			}
			//TStachl 11Jun08
		}
		private void CheckAttributesMappingFeature()
		{
			if(!GuiContext.AttrMapping)
			{
				tabCtlMappings.TabPages.Remove(tabAttrMaping);
				grpMappingThru.Visible=false;
			}				
		}
		private void CheckTextMappingFeature()
		{
			//IS25Sep08 start
			if(!VendorContext.EnableTextMapping)
			{
				tabCtlMappings.TabPages.Remove(tabTextMap);
				grpRegEx.Visible = false;
				lblPattern.Visible = false;
				tbSPattern.Visible = false;
				bBuildPS.Visible = false;
				bDelPattern.Visible = false;
			}
			//IS25Sep08 end
		}
		//30Jul08 start
		private void CheckImportFeature()
		{
			// The round-trip group and the Import menu item both follow GuiContext.Import; this
			// mode can only be reached through that menu item.
			if (GuiContext.Import)
			{
				grpRoundTrip.Visible = true; // TStachl 11Jun08
				mnuItemImport.Enabled = true;
			}
			else
			{
				grpRoundTrip.Visible = false; // TStachl 11Jun08
				mnuItemImport.Enabled = false;
			}

		}
		private void CheckDocumentsFeature()
		{
			// The document-definition tab is removed before the first tab selection in the Load
			// handler, so index 0 refers to the tabs that remain.
			if (!ShowDocDefinition)
            {
                tabCtlMappings.TabPages.Remove(tabDocDefinition);
            }
		}
		//30Jul08 end
		private void ChangeAllowChangeShapeFile()
		{
			// The switch-shapes-file button is visible exactly when the vendor setting allows it.
			if (VendorContext.AllowSwitchShapesFile == true)
			{
				this.btnSwitchShapesFile.Visible = true;
			}
			else
			{
				this.btnSwitchShapesFile.Visible = false;
			}
		}

		#region Start-Up Customizing
		/// <summary>
		/// Order matters. Feature checks run first so that tabs are removed before any tab is
		/// selected, the grid is set up before the shapes data is initialized, and shape combos
		/// exist before the mapping file is loaded. Errors are reported without rethrowing, and the
		/// finally block always restores the cursor.
		/// </summary>
		private void frmTransforms_Load(object sender, System.EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				base.Icon = Utilities.GetFormIcon(VendorContext);
				InitializeDateTimeControls();
				ChangeAllowChangeShapeFile();
				CheckAttributesDefinitionFeature();
				CheckAttributesMappingFeature();
				CheckDataFieldsFeature();
				CheckTextMappingFeature();
				CheckImportFeature();
				CheckDocumentsFeature();
				CheckUserLocked();
				CheckRoundTrip();

				EnableDisableEditZone(false, (int) Constants.EDIT_TYPE_SHAPE);			
				EnableDisableEditZone(false, (int) Constants.EDIT_TYPE_TEXT);			
				
				frmMenu = this.Menu;
				setFormMenu();		
				if (GuiContext.Languages)
				{
					// Without the language feature a fixed language ID is used instead of the UI
					// language.
					_dataShapes.ShapeLangID = GUILanguage.Instance.CurrentLanguageId;
				}
				else
				{
					_dataShapes.ShapeLangID = "1033";
				}

				this.setupGrid();
				bool isViable = true;
				// The path is the data directory joined directly with the vendor's shape file
				// name. If this fails, none of the later loading runs and no fallback to an empty
				// mapping happens.
				isViable = _dataShapes.Initialize(ExportContext.GetDataDirectory + VendorContext.ShapeFile ,true);

				if(isViable)
				{
                    // The result of building the shape combo source is not added to isViable.
                    fillComboBoxes((int)Constants.EDIT_TYPE_SHAPE);
					if(isViable)
					{
						if(GuiContext.Attributes || GuiContext.AttrMapping)
						{
							// The &= operator on bool always evaluates its right side. Each
							// creator call below still runs after isViable has become false; only
							// the explicit if around CreateDSDocumentDefinition stops that call.
							isViable &= fillComboBoxes((int)Constants.SECTION_TYPE_ATTRIBUTES);
						}
					}

					//Tibco
					if (GuiContext.AttrMapping) 
					{
						isViable &= CreateDSAttributeMappingVendors();					
					}

					if(ShowDocDefinition)
					{
						isViable &= InitDocumentDefinition(VendorContext.DocumentDefinitionFile); // MG29Oct08
						if(isViable)
						{
							isViable &= CreateDSDocumentDefinition();
						}	
					}		
					// LoadMappingFile runs even if an earlier step failed, because &= does not
					// short-circuit.
					isViable &= LoadMappingFile(true); // 19May08 Moved after shapes defined!

					if(VelteviaContext.UserLocked)
					{
						// Adds to what CheckUserLocked already disabled: the wizard button is
						// turned off too, and the user is told why.
						btnAddWizard.Enabled = false;
						btnOK.Enabled = false; 
						MessageBox.Show(GUILanguage.Instance.GetMessageString("msgUserLocked"), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),MessageBoxButtons.OK,MessageBoxIcon.Information);
					} //if(VelteviaContext.UserLocked)

					initializeTooltips();				

					// Any failed step falls back to a new, empty mapping instead of showing
					// partial data.
					if(!isViable) 
						mnuItmNewEmpty_Click(this.mnuItemOpen,EventArgs.Empty);
					else
					{
						//This call is required as otherwise
						//when selecting the item the event isn't fired
						//as the value is already selected.
						tabCtlMappings.SelectedIndex = -1;
						
						// EditType is set to text before the first tab is selected.
						EditType = (int)Constants.EDIT_TYPE_TEXT;

						tabCtlMappings.SelectedIndex = 0;			
						
						SetTitle();
					}
				}
			}
			
			catch (VelteviaException sov)
			{
				sov.TraceError();
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		#endregion

		#region User File Interaction
		/// <summary>
		/// With loadFromConfig the path comes from the vendor setting for the current mode;
		/// otherwise the transformsXMLFile already set by the caller is used, as openFile does.
		/// Each loading step runs only if the previous ones succeeded: reading the file, filling
		/// text combos, filling the grid, then pass-through mapping when AttrMapping is on.
		/// Exceptions become a false result instead of propagating.
		/// </summary>
		private bool LoadMappingFile(bool loadFromConfig)
		{
			bool isViable = true;
			try
			{	
				if (loadFromConfig)
				{
                    switch ((Constants.MapMode)this.MappingMode)
					{
                        case Constants.MapMode.Export:
							transformsXMLFile = VendorContext.MappingOutFile;							
							break;
						
                        case Constants.MapMode.Import:
							transformsXMLFile = VendorContext.MappingInFile;
							break;
					}
				}
				// When the file is missing, the user can pick another one. Declining makes the
				// load not viable, which skips all reading.
				if(!Utilities.CheckForFile(transformsXMLFile,true)) 
				{
					string sMessage =  String.Format(GUILanguage.Instance.GetMessageString("msgPromptMapFileNotFound"), (VendorContext.MappingOutFile == null?String.Empty:VendorContext.MappingOutFile));
					if(MessageBox.Show(sMessage, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),MessageBoxButtons.YesNo, MessageBoxIcon.Warning)== DialogResult.Yes)
					{
						string fileName = Utilities.GetOpenFileName("XML File|*.xml|All Files|*.*", ".xml", "Open", ExportContext.GetTransformsDirectory); //IS05Aug08
						// An empty name from the dialog leaves transformsXMLFile as it was.
						if (fileName.Length>0)
						{
							transformsXMLFile = fileName;
						}
					}
					else
					{
						isViable = false;
					}
				}
				if(isViable)
				{
					isViable = readTransformsFile();
					if(isViable)
					{
                        isViable &= fillComboBoxes((int)Constants.EDIT_TYPE_TEXT);
					}
					if (isViable)
					{
                        isViable &= readTransformsXMLToGrid();
					}
					//05Aug08 start
					if(isViable && GuiContext.AttrMapping)
					{
                        isViable &= LoadPassThroughMapping();
					
					}
					// The title is refreshed whenever reading was attempted, even if a later step
					// failed.
					SetTitle();  //17May08 Moved after filling the grid!
				}	
			
			}
			catch(VelteviaException sov)
			{
				sov.TraceError();
				isViable = false;
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
				isViable = false;
			}
			return(isViable);

		}
		/// <summary>
		/// Builds the caption from the OEM text, the mode, the vendor and the file. If the
		/// localized strings were "Export" and "for", OEM text "X", vendor "V" and file "a.xml"
		/// would give "X (Export for V) : a.xml". Errors are reported and rethrown.
		/// </summary>
		private void SetTitle()
		{
			try
			{
				string sTitle=VendorContext.OEMLornerioReplace;

				if(MappingMode == (int)Constants.MapMode.Export) // TK{
				{
					sTitle += " (" + GUILanguage.Instance.GetMessageString("EXPORT");
				}
				else if(MappingMode == (int)Constants.MapMode.Import) 
				{
					sTitle += " (" + GUILanguage.Instance.GetMessageString("IMPORT");
				}// TK}
				
				string vendorName = null; //TK
				// IndexOf(string) is case-sensitive. This check looks for upper-case text, while
				// the vendor checks below look for mixed-case text. If neither vendor check
				// matches, vendorName stays null and the concatenation adds nothing in its place.
				if (VendorContext.OEMLornerioReplace.IndexOf("TIBCO") >=0)
				{
					//IS25Sep08 start
					if (VelteviaContext.CurrentVendor.IndexOf("Tibco") >=0)
					{
                        vendorName = GUILanguage.Instance.GetMessageString("tagMnuMappingFormTitle_BusinessStudio");
					}
					else if (VelteviaContext.CurrentVendor.IndexOf("XPDL") >=0)
					{
                        vendorName = GUILanguage.Instance.GetMessageString("tagMnuMappingFormTitle_TibcoXpdl");
					}
					//IS25Sep08 end
				}
				else
				{
					vendorName = VelteviaContext.CurrentVendor;
				}

				sTitle += " " + GUILanguage.Instance.GetMessageString("for") + " " + vendorName + ") : ";
				
				// An empty path means the mapping has not been saved, so a localized "new file"
				// label is shown instead of a name.
				if (transformsXMLFile.Length == 0)
				{
					sTitle += GUILanguage.Instance.GetMessageString("newFile");
				}
				else
				{
					sTitle += TelveBex.Utility.Utilities.shortenFileName(transformsXMLFile,40); //Vista_Bug 
					// The current file goes into recent-mapping slot 0, and the menu is rebuilt
					// only when that slot held a different path.
					if(!VendorContext.getRecentMapping(0).Equals(transformsXMLFile))
					{
						VendorContext.setRecentMapping(0, transformsXMLFile);
						setFormMenu();
					}
				}
				
				this.Text = sTitle;
			}
			catch (VelteviaException sov)
			{
				sov.TraceError();
				throw(sov);
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
				throw(se);
			}
		}
		#endregion
			
		#region Grid Load/Fill Data Handling
		/// <summary>
		/// The parameter hides the EditType field, so the switch uses only the value passed in.
		/// Values other than the three handled cases do nothing and return true. Exceptions are
		/// reported and turned into false.
		/// </summary>
		private bool fillComboBoxes(int EditType)
		{
			bool isViable = true;
			try
			{
				switch(EditType)
				{//Shapes
					case (int)Constants.EDIT_TYPE_SHAPE:
						isViable &= CreateTargetShapeDataSource();
						break;

					case (int)Constants.SECTION_TYPE_ATTRIBUTES:
						// All three attribute sources are built even if an earlier one fails,
						// since &= evaluates each call.
						isViable &= CreateDSLanguages();
						isViable &= CreateDSAttributeTypes();
						isViable &= CreateDSAttributes();
						break;
					case (int)Constants.EDIT_TYPE_TEXT:
						isViable &= SetShapeDataSource();
						break;

				}
			}
			catch (VelteviaException sov)
			{
				sov.TraceError();
				isViable = false;
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);
				se.ProcessError();
				isViable = false;
			}
			return isViable;
			
		}
		
		#endregion
		#region form controls
     
		/// <summary>
		/// Refresh the shapes grid
		/// </summary>
		private void fromCurrentSheet_Click(object sender, System.EventArgs e)
		{
			try
			{
                //IDS027 Start
                base.Update();
                //IDS027 End
				this.Cursor = Cursors.WaitCursor;
				
				// Clearing the path makes SetTitle show the new-file label, because the grid is
				// rebuilt from the open drawing rather than from a file.
				transformsXMLFile = String.Empty;
				SetTitle();
				// Grid selections are cleared before reloading; the texts grid only when text
				// mapping is enabled.
				UnselectGrid(dgShapes,this.BindingContext);
				if (VendorContext.EnableTextMapping)
				{
					UnselectGrid(dgTexts,this.BindingContext);
				}
				bool loadCompleted = loadSheetShapes(false);
				// The shape index is reset only when loading completed and text mapping is
				// enabled, while the text index is always reset.
				if(loadCompleted && VendorContext.EnableTextMapping)
				{
					SetInitialIndex((int)Constants.EDIT_TYPE_SHAPE);
				}
				SetInitialIndex((int)Constants.EDIT_TYPE_TEXT);

				// Uses the EditType field, i.e. whichever tab was active.
				loadFormControls(EditType);				
			}
			catch (VelteviaException sov)
			{
				sov.TraceError();
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
			}
			finally
			{				
				this.Cursor = Cursors.Default;
			}
		}
		#endregion

		/// <summary>
		/// Opens the given mapping file
		/// </summary>
		/// <param name="fileName"></param>
		private void openFile(string fileName)
		{            
			try
			{				
					// LoadMappingFile(false) then loads this exact path instead of the configured
					// one.
					transformsXMLFile = fileName;
					bool isViable = LoadMappingFile(false); 
					if(isViable) 
					{				
						SetTitle();
						if (VendorContext.EnableTextMapping)
						{
							SetInitialIndex((int)Constants.EDIT_TYPE_SHAPE);
						}
						SetInitialIndex((int)Constants.EDIT_TYPE_TEXT);
						loadFormControls(EditType);
					}
					else
					{
						// After a failed load, Yes opens the file dialog again and No starts an
						// empty mapping. Either way the form does not keep a half-loaded file.
						if(MessageBox.Show(string.Format(GUILanguage.Instance.GetMessageString("msgInvalidMapFile"), transformsXMLFile), GUILanguage.Instance.GetMessageString("titleVelteviaMapping") ,MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
						menuItemOpen_Click(this.mnuItemOpen,EventArgs.Empty);
						else
						{
							mnuItmNewEmpty_Click(mnuItemOpen,EventArgs.Empty);
						}
					}

            }
			catch (VelteviaException sov)
			{
				sov.TraceError();
				throw sov;
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
				throw se;
			}
			
		}


		/// <summary>
		/// cleaning up Form objects
		/// </summary>
		private void frmTransformsn_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// Errors are reported and swallowed; e.Cancel is never set, so closing always
				// continues.
				if(vsoImg != null) vsoImg.CloseOpened();
			}
			catch (VelteviaException sov)
			{
				sov.TraceError();
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
			}
		}

		private void frmTransformsn_Closed(object sender, System.EventArgs e)
		{
			// Disposes the form as soon as it has closed. Shown as a dialog, it is disposed by its
			// caller once ShowDialog returns.
			if (!Modal) this.Dispose();
			
		}

		#region Export Import Mode Switchers
		private void mnuItemExport_Click(object sender, System.EventArgs e)
		{
			try
			{
                // The mode is switched first, which saves and reloads, and only then is the export
                // checkbox relabelled.
                SwitchMode((int)Constants.MapMode.Export);
				chkbxShouldExport.Text = GUILanguage.Instance.GetMessageString("Export") +" "+ GUILanguage.Instance.GetMessageString("msgThisShape");
				// The grid may have no table style yet, and indexing TableStyles[0] would then
				// throw.
				if(dgShapes.TableStyles.Count > 0)
				{
					dgShapes.TableStyles[0].GridColumnStyles["ShouldExport"].HeaderText = GUILanguage.Instance.GetMessageString("Export");
				}
			}
			catch (VelteviaException sov)
			{
				sov.TraceError();
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
			}
		}

		private void mnuItemImport_Click(object sender, System.EventArgs e)
		{
			try
			{
                SwitchMode((int)Constants.MapMode.Import);
				chkbxShouldExport.Text = GUILanguage.Instance.GetMessageString("Import") + " " + GUILanguage.Instance.GetMessageString("msgThisShape");
				if(dgShapes.TableStyles.Count>0)
				{
					// The same "ShouldExport" column is reused in import mode; only its header
					// text changes.
					dgShapes.TableStyles[0].GridColumnStyles["ShouldExport"].HeaderText = GUILanguage.Instance.GetMessageString("Import");
				}
			}
			catch (VelteviaException sov)
			{
				sov.TraceError();
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
			}
		}

		private void SwitchMode(int Mode)
		{
			try
			{
				// Selecting the active mode again returns here, with no save and no reload.
				if(Mode == MappingMode) return;
				switch(Mode)
				{
					case (int)Constants.MapMode.Export:

						this.mnuItemImport.Checked = false;
						this.mnuItemExport.Checked = true;
						break;

					case (int)Constants.MapMode.Import:
						this.mnuItemExport.Checked = false;
						this.mnuItemImport.Checked = true;
						break;
				}

				// Must run before MappingMode changes: SaveMappingFile uses the current mode to
				// choose whether the path is stored as MappingOutFile or MappingInFile.
				SaveMappingFile(); //IS 27Oct08	
				MappingMode = Mode;
				//Load Transforms File
				LoadMappingFile(true);
			}
			catch (VelteviaException sov)
			{
				sov.TraceError();
				throw(sov);
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
				throw(se);
			}

		}
		/// <summary>
		/// Commits pending edits of the active tab, stamps the vendor on the document root if it
		/// has none, writes the file, and on success records the path for the current mode.
		/// Exceptions are rethrown after reporting, so SwitchMode's reload is skipped when saving
		/// throws.
		/// </summary>
		bool SaveMappingFile()
		{
            //IS 27Oct08 start
            bool isViable;
            try
            {
                isViable = false;

                // When EditType is neither shape nor text, no pending edits are committed before
                // writing.
                if (this.EditType == (int) Constants.EDIT_TYPE_SHAPE)
                {
                    Save((int)Constants.EDIT_TYPE_SHAPE);
                }
                else if (this.EditType == (int)Constants.EDIT_TYPE_TEXT) 
                {
                    Save((int)Constants.EDIT_TYPE_TEXT);
                }

                string oem = XmlHelper.getAttributeValue(xmlDocument.DocumentElement, "vendor", string.Empty);
                // An existing vendor attribute is kept; only a missing or empty one is filled with
                // the current vendor.
                if (oem.Length == 0)
                {
                    XmlHelper.setAttributeValue(xmlDocument.DocumentElement, "vendor", VelteviaContext.CurrentVendor);
                }

                //IS start 17May08 - Write back to AppData directory
                isViable = SaveFile();
                if (isViable)
                {
                    if (MappingMode == (int) Constants.MapMode.Export)
                    {
                        VendorContext.MappingOutFile = transformsXMLFile;
                    }
                    else if (MappingMode == (int) Constants.MapMode.Import)
                    {
                        VendorContext.MappingInFile = transformsXMLFile;
                    }
                }
                //IS end 17May08
                return isViable;
            }
            catch (VelteviaException sov)
            {
                sov.TraceError();
                throw sov;
            }
            catch (Exception sch)
            {
                VelteviaException se = new VelteviaException(sch);
                se.ProcessError();
                throw se;
            }
            //IS 27Oct08 end
		}

        private void btnShapeTrans_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Index 0 of the target-shape list is excluded; only a real selection opens the
				// dialog.
				if ( comboTargetShape.SelectedIndex > 0)
				{
					frmAddTargetShape addShape = new frmAddTargetShape();
					addShape.VelteviaContext = this.VelteviaContext; 
					addShape.VendorContext = this.VendorContext;

					// The dialog gets shape names in every language plus the language list, so
					// translations for all languages can be edited.
					addShape.CurrentNamesDS = _dataShapes.GetShapeNamesDataSourceAllLangs();  //12Jan2009
					addShape.LangsDataSource = GUILanguage.Instance.GetListSource("listLanguages");
					addShape.OperationMode = (int)Constants.EDIT_TYPE_SHAPE;
					addShape.DShapes = _dataShapes;  /// 15Jul08				
                
					addShape.shapeAttr = _dataShapes.GetShapeAttributes(comboTargetShape.SelectedValue.ToString());
					if(addShape.ShowDialog()==DialogResult.OK)
					{
						//Changed 01Feb09
						_dataShapes.CommitShape(addShape.shapeAttr);
						fillComboBoxes((int)Constants.EDIT_TYPE_SHAPE);
						//Copy to the grid:
						CheckRetranslateGrid(addShape.shapeAttr);
						fillShapeControls(EditType);
					}
				}   
			}
			catch (VelteviaException sov)
			{
				sov.TraceError();
			}
			catch(Exception sch)
			{
				VelteviaException se = new VelteviaException(sch);				
				se.ProcessError();
			}
			
		}

        #region Reporting
        /// <summary>
        /// Reports the current mapping data, attribute data, description and file path. Unexpected
        /// errors are wrapped with a localized message and title, reported and rethrown.
        /// </summary>
        private void GenerateHtmlReport()
        {
            try 
            {
                HtmlMappingReport Report = new HtmlMappingReport();
                Report.MappingData = dataSet;
                Report.AttributeData = _dsAttributes; //12Jan2009
                Report.FileDescription = description;   //12Jan2009       
                Report.MappingFile = transformsXMLFile;
                Report.CreateReport();
                Report.ShowReport();
 
            }
            catch(VelteviaException even)
            {
                even.TraceError();
                throw even;
            }
            catch(Exception ee)
            {
                VelteviaException emapException = new VelteviaException(ee, GUILanguage.Instance.GetErrorString(17), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
                emapException.ProcessError();
                throw emapException;
            } 
        }
        #endregion



		//IS start 19May08
		private void CheckUserLocked()
		{
			// A locked user can still view mappings, but cannot save, merge, or add and remove
			// entries.
			if(VelteviaContext.UserLocked)
			{				
				this.mnuItemMerge.Enabled = false;
				this.mnuItemSave.Enabled = false;
				this.mnuItemSaveAs.Enabled = false;

				this.btnOK.Enabled = false;
				btnNew.Enabled = false;
				btnRemove.Enabled = false;
				btnSave.Enabled = false;
				btnFileDescription.Enabled = false;
			}
		}

		/// <summary>
		/// Random GUID - allows for custom transforms per user
		/// </summary>
		/// <returns>Customized mapping ID</returns>
		private string GenerateMappingID()
		{
			// Each call returns a new 36-character hyphenated GUID string, so two calls never
			// share an ID in practice.
			return Guid.NewGuid().ToString();
		}
		#endregion
	}

}
