/*
 * Turns the active Visio drawing into an intermediate XML model (Structure), then writes that
 * model to one or more output files through overridable write hooks that vendor-specific
 * subclasses fill in. writeFileOut drives the whole run: SetVars caches the Visio application,
 * document and page, EnsurePageRange fixes MultiPageFrom and MultiPageTo, and each page range is
 * read into process elements. Those elements are then reshaped (text annotations, reference links,
 * coordinate translation, start and stop nodes) before the model is saved. A second loop opens the
 * output with OpenFile or OpenFolder and calls WriteBeginPackage, WriteBeginProcess,
 * writeDataFields, writeActivitySets, writeActivities, writeTransitions, writeEndProcess and
 * WriteEndPackage in that order, then closes the output with CloseFile. The xmlWriter, the
 * HtmlExportReport counters and the min/max coordinate fields are instance state shared by these
 * steps, so the order of calls matters.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using TelveBex.Engine;
using TelveBex.Engine.Attributes;
using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.Partner.Shapes;
using TelveBex.Reporting.HTML;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.VisioUI;

using Visio = Microsoft.Office.Interop.Visio;


namespace TelveBex.Partner.Export
{
    /// <summary>
    /// Derived classes assign ExportShapes and override the write hooks. Page walking,
    /// dialog-driven naming and report counting are shared here. An instance holds Visio COM
    /// references and an XmlTextWriter, and Dispose closes only the writer.
    /// </summary>
    public abstract class FileExportBase : IDisposable
    {
        #region Private Members ///////////////////////////////////////////////////////

        /// <summary>
        /// Set by Dispose(bool) so that the writer is released at most once.
        /// </summary>
        private bool disposed = false;

        #endregion

        #region Protected Members /////////////////////////////////////////////////////

        /// <summary>
        /// Direction in which the pages of a merged process are stacked by translateCoordinates:
        /// VERTICAL stacks along Y and HORIZONTAL along X. writeFileOut chooses one from
        /// VelteviaContext.MultiDirection and keeps VERTICAL for any other value.
        /// </summary>
        protected const int VERTICAL = 1;
		protected const int HORIZONTAL = 2;
        /// <summary>
        /// Sheet origin codes passed to translateCoordinates. writeFileOut chooses ORIGINUPPERLEFT
        /// when VendorContext.SheetOrigin equals upperleft, ignoring case, and ORIGINLOWERLEFT for
        /// anything else. Upper-left makes translateCoordinates mirror the Y extent of each page.
        /// </summary>
        protected const int ORIGINUPPERLEFT = 0;
        protected const int ORIGINLOWERLEFT = 1;

        /// <summary>
        /// Element and attribute names for the per-file summary kept in _xeFileInfo: a file root, a
        /// file_name child added by OpenFile, and package and process children that carry the name
        /// and description from the annotation dialogs.
        /// </summary>
        protected const string TAG_FILE = "file";
        private const string TAG_FILE_NAME = "file_name";
        private const string TAG_PAKAGE = "package";
        private const string TAG_PROCESS = "process";
        private const string ATT_NAME = "name";
        private const string ATT_DESCRIPTION = "description";

        // Main referneces to Visio Application Layer
        protected XmlTextWriter xmlWriter;
        /// <summary>
        /// Set only by OpenFile for the RTF vendor. xmlWriter is set for every other vendor except
        /// XML and MSWord, which get neither writer there. CloseFile flushes and closes whichever
        /// of the two is non-null.
        /// </summary>
        protected StreamWriter textWriter;
        /// <summary>
        /// Visio handles refreshed by SetVars. writeFileOut calls SetVars again for each page it
        /// visits, so TheActivePage and CurrentVisioPageName follow the window's current page.
        /// </summary>
        protected Visio.Application TheApplication;
        protected Visio.Documents DocCollection;
        protected Visio.Pages PageCollection;
        protected Visio.Document TheCurrentDoc;
        protected Visio.Page TheActivePage;
        /// <summary>
        /// Built by SetVars only when an original import document exists for the current document
        /// ID. Otherwise it keeps its earlier value, which is null until such a document has been
        /// found.
        /// </summary>
        protected XmlNamespaceManager m_xmlNamespaceMgr;

        /// <summary>
        /// Recreated for each output file at the start of a write pass. OpenFile,
        /// SetPackageAnnotationReport and SetProcessAnnotationReport append children to it, so it
        /// must exist before any of them runs.
        /// </summary>
        protected XmlElement _xeFileInfo;
        protected HtmlExportReport _exportReport;

        // Main copy of the Visio document in the Xml Model
        protected Structure structure;

        //Prompt dialog for information from Processes
        protected frmPackageInput frmPackageInputDialog = new frmPackageInput();
        /// <summary>
        /// Both dialogs are created with the instance and disposed at the end of writeFileOut. They
        /// are shown only when the matching XPDLPrompt property is true.
        /// </summary>
        protected frmProcessInput frmProcessInputDialog = new frmProcessInput();

        protected string mCurrentVisioPageName = "";
        private bool mPromptProcessInfo = false;
        private bool mExtractRegion = false;
        private bool mDiscontinueProcessHeaderScreen = false;
        private bool mProcessPerPage = false;
        private bool mSeparateIntoProcesses = false;
        /// <summary>
        /// mExtractAll starts true and is checked before mExtractConnected when writeFileOut labels
        /// the report, so the connected-shapes label appears only once ExtractAll is off.
        /// mSeperateFiles starts true, which gives each process its own package ID and its own
        /// output file.
        /// </summary>
        private bool mExtractAll = true;
        private bool mExtractConnected = false;
        private bool mSeperateFiles = true;
        private bool mXPDLPromptPackageInfo = false;
        private bool mXPDLPromptProcessInfo = false;
        /// <summary>
        /// Inclusive 1-based page bounds. EnsurePageRange overwrites them from VendorContext at the
        /// start of each export.
        /// </summary>
        private int mMultiPageFrom = 1;
        private int mMultiPageTo = 1;
        /// <summary>
        /// Save-dialog filter and default extension. writeFileOut replaces both for the XML, RTF
        /// and MSWord vendors, and OpenFile passes them on to chooseExportFileName.
        /// </summary>
        protected string mFileOpenInfo = "XML File|*.xml|XPDL File|*.xpdl|All Files|*.*";
        protected string mFileExt = ".xml";

        /// <summary>
        /// Shared settings objects. VelteviaContext supplies unique IDs, the current vendor, the
        /// zoom factor and the output location. VendorContext supplies the page range, offsets,
        /// origins and option checkboxes. GuiContext supplies the BPMN validation switch.
        /// </summary>
        protected ExportContext VelteviaContext = new ExportContext();
        protected VendorContext VendorContext = new VendorContext();
        protected GUIContext GuiContext = new GUIContext();

        //stores the name of the file to be exported-whole path
        protected string mFileName = "";

        /// <summary>
        /// Starts null. writeFileOut calls preProcess, transformSplits,
        /// multiplicateInputStatusNodes and postProcess on it without a null check, so a derived
        /// class has to assign it before exporting.
        /// </summary>
        protected ShapeBase ExportShapes = null;
		//gets the min and max pixel Y coordinates and stores it in these variables
		protected int minY = 0;
		/// <summary>
		/// Bounds gathered by translateCoordinates, which resets them at its start. minX and minY
		/// hold the smallest pixel corner positions and maxY the largest. maxWidth and maxHeight
		/// hold the largest values from getNodeWidth and getNodeHeight. writeConnectorGraphicsInfo
		/// reads minY and maxHeight, so its output depends on translateCoordinates having run for
		/// the process.
		/// </summary>
		protected int maxY = 0;
        protected int finalpagemaxY = 0;
		protected double maxHeight = 0.0;

		protected int minX = 0;
		protected double maxWidth = 0.0;

		/// <summary>
		/// IDs drawn from VelteviaContext.GetUniqueID by addStartStop for the generated start node,
		/// the stop node and their connectors. mEndConnID is drawn again for every stop connector
		/// after the first.
		/// </summary>
		protected int mStartConnID = -1;
		protected int mEndConnID = -1;
		protected int mStartNodeID = -1;
		protected int mEndNodeID = -1;

		protected int mStartX = -1;
		protected int mStartY = -1;
		protected int mEndX = -1;
		protected int mEndY = -1;
        #endregion


        #region Constructors

        /// <summary>
        /// The Structure created here is the single model that writeFileOut fills and writes out.
        /// SetVars receives it as an argument but does not replace it.
        /// </summary>
        public FileExportBase()
        {
            structure = new Structure();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Also set by SetVars from the active page name each time SetVars runs.
        /// </summary>
        public string CurrentVisioPageName
        {
            set{mCurrentVisioPageName= value;}
            get{return mCurrentVisioPageName;}
        }
        /// <summary>
        /// If true, screen for gathering information about the process will be prompted
        /// on  each process export, otherwise process name defaults to visio page name
        /// and mFileName.
        /// </summary>
        public bool PromptProcessInfo
        {
            set{mPromptProcessInfo= value;}
            get{return mPromptProcessInfo;}
        }
        /// <summary>
        /// If true, only region selected will be exported
        /// </summary>
        public bool ExtractRegion
        {
            set{mExtractRegion = value;}
            get{return mExtractRegion;}
        }
        /// <summary>
        /// When true, GetProcessAnnotation skips the process dialog even if XPDLPromptProcessInfo
        /// is set.
        /// </summary>
        public bool DiscontinueProcessHeaderScreen
        {
            set{mDiscontinueProcessHeaderScreen = value;}
            get{return mDiscontinueProcessHeaderScreen;}
        }
        /// <summary>
        /// When true, writeFileOut makes one process element per page in the range. When false, all
        /// pages in the range are merged into one process and stacked by translateCoordinates.
        /// </summary>
        public bool ProcessPerPage
        {
            set{mProcessPerPage= value;}
            get{return mProcessPerPage;}
        }
        /// <summary>
        /// Page of visio drawing to start from, which coincides with an actual page in Memory,
        /// or physical page count of Visio Diargam
        /// </summary>
        public int MultiPageFrom
        {
            set {mMultiPageFrom= value;}
            get{return mMultiPageFrom;}
        }
        /// <summary>
        /// Page to end multi page search on. Coincides with an actual page in memory, 
        /// or actual visio page count in diagram
        /// </summary>
        public int MultiPageTo
        {
            set {mMultiPageTo= value;}
            get{return mMultiPageTo;}
        }//end property MultiPageTo
        /// <summary>
        /// When true, each process is split by separateConnectedIntoProcesses, and start and stop
        /// nodes are added to each resulting process.
        /// </summary>
        public bool SeparateIntoProcesses
        {
            set{mSeparateIntoProcesses= value;}
            get{return mSeparateIntoProcesses;}
        }

        public bool ExtractAll
        {
            set{mExtractAll= value;}
            get{return mExtractAll;}
        }
        /// <summary>
        /// When true, writeFileOut replaces each process with the largest connected part returned
        /// by makeLargestConnected, if one is returned.
        /// </summary>
        public bool ExtractConnected
        {
            set{mExtractConnected= value;}
            get{return mExtractConnected;}
        }//end property ExtractConnected
        /// <summary>
        /// Controls both the package ID and the output. When true, each process gets a fresh ID and
        /// each writable process gets its own file. When false, one shared ID is used and every
        /// process goes into a single file.
        /// </summary>
        public bool SeperateFiles
        {
            set{mSeperateFiles= value;}
            get{return mSeperateFiles;}
        }
        /// <summary>
        /// Gates the package dialog in GetPackageAnnotation. The package defaults are written into
        /// the structure whether or not the dialog is shown.
        /// </summary>
        public bool XPDLPromptPackageInfo
        {
            set{mXPDLPromptPackageInfo= value;}
            get{return mXPDLPromptPackageInfo;}
        }
        /// <summary>
        /// Gates the process dialog in GetProcessAnnotation, together with
        /// DiscontinueProcessHeaderScreen.
        /// </summary>
        public bool XPDLPromptProcessInfo
        {
            set{mXPDLPromptProcessInfo= value;}
            get{return mXPDLPromptProcessInfo;}
        }
        /// <summary>
        /// Valid only after SetVars has assigned TheCurrentDoc; before that the getter dereferences
        /// null. TheActivePageID below has the same requirement.
        /// </summary>
        public int TheCurrentDocID
        {
            get{return TheCurrentDoc.ID;}
        }
        public int TheActivePageID
        {
            get{return TheActivePage.ID;}
        }
        /// <summary>
        /// Report collected during the export.
        /// </summary>
        public HtmlExportReport exportReport
        {
            // writeFileOut replaces this report with a new one at the start of every export, so a
            // value set beforehand is not kept.
            set{_exportReport= value;}
            get{return _exportReport;}
        }

        #endregion


        #region Public Interface             ///////////////////////////////////////////

        ~FileExportBase()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Closes the XML writer when one is open. The disposed flag is set after the check, so
        /// later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed) //not already called
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if(this.xmlWriter != null)
                {
                    //close up and dispose
                    xmlWriter.Close();
                    // Clearing the field makes CloseFile and later null checks treat the writer as
                    // gone.
                    xmlWriter = null;
                }
            }
            disposed = true;
        }//end dispose

        /// <summary>
        /// The base version performs no validation and always returns false. Derived exporters can
        /// override it to check the output against grammarFile.
        /// </summary>
        public virtual bool validateExport(string grammarFile)
        {
            bool ret = false;
            return ret;
        }//end validateExport

        /// <summary>
        /// AllPages sets the range to the whole document; a four-page document gives 1 to 4. Range
        /// copies PageFrom and PageTo. CurrentPage sets both bounds to the active page's index. Any
        /// other option leaves the current bounds unchanged.
        /// </summary>
        public virtual void EnsurePageRange()
        {
            if (VendorContext.ExportPageRange == VendorContext.ExportPageRangeOption.AllPages)
            {
                this.MultiPageFrom= 1;
                this.MultiPageTo = TheCurrentDoc.Pages.Count;
            }
            else if (VendorContext.ExportPageRange == VendorContext.ExportPageRangeOption.Range)
            {
                this.MultiPageFrom = VendorContext.PageFrom;
                this.MultiPageTo = VendorContext.PageTo;
            }
            else if (VendorContext.ExportPageRange == VendorContext.ExportPageRangeOption.CurrentPage)
            {
                this.MultiPageFrom = this.MultiPageTo = TheActivePage.Index;
            }

        }//end method


        /// <summary>
        /// 	//pure virtual additional methods for different BPM file types
		// support this one and then call derived classes that inherit common methods, etc
		// also when enhancements are made in main level, correct the inherited class
		// because most common changes areapplicable in all overriding classes as well
        /// </summary>
        /// <param name="currentLayout"></param>
        /// <param name="TheApplication"></param>
        /// <param name="theSelection"></param>
        /// <returns></returns>
        public virtual bool writeFileOut(Layout currentLayout, Visio.Application TheApplication, Visio.Selection theSelection)
        {
            // ret is a failure flag. It becomes true when pre- or post-processing fails, when the
            // user cancels the output dialog, or when writing throws, and it stays false only if
            // every pass completes.
            bool ret=false;
           
            // SetVars must run before EnsurePageRange, which reads TheCurrentDoc and
            // TheActivePage.
            SetVars(TheApplication, structure);
            EnsurePageRange();

            this._exportReport = new HtmlExportReport();
            // AllShapes takes priority over ConnectedShapes. If neither flag is set,
            // ExpVisioObjects is left unset.
            if (this.ExtractAll)
                this._exportReport.ExpVisioObjects = HtmlExportReport.ExportVisioObjects.AllShapes;
            else if (this.ExtractConnected)
                this._exportReport.ExpVisioObjects = HtmlExportReport.ExportVisioObjects.ConnectedShapes;
            
            // ExtractRegion wins. Otherwise equal bounds mean a single page, an upper bound equal
            // to the page count is labelled AllPages, and anything else records the explicit
            // range. For example, From=2 and To=4 in a four-page document is labelled AllPages,
            // while From=2 and To=3 records the range 2 to 3.
            if (ExtractRegion)
                this._exportReport.ExpPageRange = HtmlExportReport.ExportPageRange.RegionSelected;
            else if (this.mMultiPageTo == this.mMultiPageFrom)
                this._exportReport.ExpPageRange = HtmlExportReport.ExportPageRange.CurrentPage;
            else if (this.mMultiPageTo == TheApplication.ActiveDocument.Pages.Count)
                this._exportReport.ExpPageRange = HtmlExportReport.ExportPageRange.AllPages;
            else
            {
                this._exportReport.ExpPageRange = HtmlExportReport.ExportPageRange.PageRange;
                this._exportReport.ExpPageRangeFrom = this.mMultiPageFrom;
                this._exportReport.ExpPageRangeTo = this.mMultiPageTo;
            }
            // The structure shares the same report, so shapes and connections it drops or fixes
            // are counted there. The processes root starts with the document name, which the
            // package defaults may replace later.
            this.structure.exportReport = _exportReport;
            this.structure.setProcessesName(TheCurrentDoc.Name);
            			
            XmlElement thisProcess = null;		
            string sPackageID = string.Empty;
            string sCurrentPageName;
            double originalZoom = 1.0;
            // Tracks whether the currently opened output has been closed, so the catch block calls
            // CloseFile only for a file that is still open.
            bool bDocClosed = true;
            // Remembered so that the user's page can be shown again after the export has walked
            // through the range.
            Visio.Page originalActivePage = TheApplication.ActivePage;
            Cursor.Current = Cursors.WaitCursor;
            
            AttributesHelper attribsHelper;

            // Document-level attributes from the document ShapeSheet go onto the processes root
            // before any process exists. A sheet that IsShapeTargetValid rejects adds nothing.
            attribsHelper = new AttributesHelper(TheCurrentDoc.DocumentSheet, AttributeEditType.File, string.Empty);
            if (attribsHelper.IsShapeTargetValid())
                structure.populateExtendedData(attribsHelper, structure.getProcessesElement());


            /* { use a string to populate the pkgid from start to end page begin */
            sPackageID = string.Empty;
            // The outer loop builds process elements. It always runs once and repeats only in
            // ProcessPerPage mode, once per page; otherwise the inner loop walks the whole range
            // into a single process. With From=2 and To=4, per-page mode yields three processes
            // for pages 2, 3 and 4, and merged mode yields one process covering all three pages.
            int currentPageIndex = this.MultiPageFrom;
            do
            {
                thisProcess = structure.createAndAddProcessElement();
                // A new package ID is drawn for the first process, and for every process when
                // SeperateFiles is true. Otherwise later processes reuse the first ID, so they end
                // up in one package.
                if ((sPackageID.Length==0) || SeperateFiles)
                    sPackageID = this.VelteviaContext.GetUniqueID.ToString();  
                structure.setProcessPackageID( thisProcess,  sPackageID );

                structure.removeAllNodes(thisProcess);

                // Page-level extended data comes from the page that starts this process, by its
                // 1-based index. FileNet keeps it under "(default_process)", other engines under
                // the page's id.
                attribsHelper = new AttributesHelper(((Visio.Page)TheApplication.ActiveDocument.Pages[currentPageIndex]).PageSheet, AttributeEditType.Process, VelteviaContext.CurrentVendor == "FileNet" ? Constants.DEFAULT_PROCESS_ID : ((Visio.Page)TheApplication.ActiveDocument.Pages[currentPageIndex]).ID.ToString());
                if (attribsHelper.IsShapeTargetValid())
                    structure.populateExtendedData(attribsHelper, thisProcess);

                // The inner loop gathers shapes and connections from one page, or from every
                // remaining page of the range when ProcessPerPage is false. Switching the window's
                // page and calling SetVars again keeps TheActivePage on the page being read. The
                // zoom is set to VelteviaContext.ZoomFactor only while shapes are collected.
                int pageIndexToExport = currentPageIndex;
                do
                {
                    //Set the vars here as it cascades down from file
                    TheApplication.ActiveWindow.Page = TheApplication.ActiveDocument.Pages[pageIndexToExport];
                    this.SetVars(TheApplication, structure);

                    sCurrentPageName = TheActivePage.Name;

                    originalZoom = TheApplication.ActiveWindow.Zoom;
                    TheApplication.ActiveWindow.Zoom = VelteviaContext.ZoomFactor;

                        // The name and Visio page ID come from the first page of the process, so a
                        // merged process is named after the page at MultiPageFrom.
                        if( pageIndexToExport == currentPageIndex )
                        {
                            structure.setProcessName( thisProcess, sCurrentPageName );                    
                            structure.setProcessVisioPageId(thisProcess, TheActivePage.ID.ToString());
                        }

                        Layout copyLayout = new Layout(TheApplication);

                        // With ExtractRegion, the current selection limits which shapes and
                        // connections are taken. A null selection takes everything on the page.
                        if ( this.ExtractRegion )
                        {
                            structure.getShapes( thisProcess, copyLayout, theSelection );
                            structure.getConnections( thisProcess, copyLayout, theSelection );
                        }
                        else
                        {
                            structure.getShapes( thisProcess, copyLayout, null);
                            structure.getConnections( thisProcess, copyLayout, null );
                        }

                        //set zoom back to original.  We must set the zoom 
                        // back to the original zoom setting.  Because
                        // some of the vendors like TIBCO require precise 
                        // positioning which			
                        if (TheApplication.ActiveWindow != null)
                        {
                            TheApplication.ActiveWindow.Zoom = originalZoom;
                        }

                    pageIndexToExport++;
                } while (pageIndexToExport <= this.MultiPageTo && !this.ProcessPerPage);                
                // Post-processing runs once per process, after all its pages have been read. Text
                // annotation edges become nodes before ExportShapes.preProcess sees them. A false
                // return from preProcess ends the whole export with ret true, and a message box
                // appears only when the report flags a missing mapping file.
                TransformTextAnnotations(thisProcess);

                if(!ExportShapes.preProcess( thisProcess ))
                {
                    //Display message if mapping file is missing.
                    if (_exportReport!=null && _exportReport.MappingFileIsMissing)
                        MessageBox.Show(GUILanguage.Instance.GetMessageString("msgExpMapFileMissing"),
                            GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ret = true; //an error so exit
                    return ret;
                }
                linkReferences(thisProcess, structure);

                //removal of NONE's
                structure.removeDNENodes(thisProcess);
                // Any MultiDirection other than the two literals keeps VERTICAL.
                int iDirection = VERTICAL;

                if (VelteviaContext.MultiDirection == "Vertical")
                {
                    iDirection = VERTICAL;
                }//end if
                else if (VelteviaContext.MultiDirection == "Horizontal")
                {
                    iDirection = HORIZONTAL;
                }//end if

                // Merged processes are translated across the whole page range by passing a null
                // page, so their pages are stacked. Per-page processes are translated against
                // their own page only. The same OffsetInterPage value is passed both as the top
                // offset and as the gap between pages.
                if (!ProcessPerPage)
                {
                    translateCoordinates(structure, thisProcess, iDirection,
                        VendorContext.OffsetInterPage, VendorContext.OffsetInterPage,
                        null, VendorContext.SheetOrigin.ToLower().Equals("upperleft") ? ORIGINUPPERLEFT : ORIGINLOWERLEFT);
                }
                else
                {
                    translateCoordinates(structure, thisProcess, iDirection,
                        VendorContext.OffsetInterPage, VendorContext.OffsetInterPage,
                        TheApplication.ActiveDocument.Pages[currentPageIndex],
                        VendorContext.SheetOrigin.ToLower().Equals("upperleft") ? ORIGINUPPERLEFT : ORIGINLOWERLEFT);
                }
                // Connections that are missing an end are removed after translation. Duplicate
                // connections are also removed, for every vendor except one.
                structure.removeOneEndedConnections( thisProcess );
                if( VelteviaContext.CurrentVendor != "ALVERO" )
                        structure.removeDoubleConnections( thisProcess );

                //Added this code to fix issue with splits not being the correct shape
                //when one combine is outbounded by the fork.
                if( VendorContext.CK_ExportReplaceProcess.BooleanValue )
                {
                    // The split and join shapes are looked up by the IDs configured in
                    // VendorContext and passed by name to transformSplits.
                    string splitShapeToUse = CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.SplitNodeID,"1033");
                    string joinShapeToUse = CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.JoinNodeID, "1033");
                    ExportShapes.transformSplits(thisProcess, structure, splitShapeToUse, joinShapeToUse);
                }

                ExportShapes.multiplicateInputStatusNodes( thisProcess, structure );
                // A false result from postProcess aborts the export in the same way as preProcess,
                // but without a message box.
                if( !ExportShapes.postProcess( thisProcess ) )
                {
                    ret = true; //an error so exit
                    return ret;
                }

                /* we can now call add each node itscontainer */
                structure.AddToEachShape_itsContainers_ofTheCurrentProcess(thisProcess);

                //if we want to ForceSingleConnectedProcess pick up largest one
                if ( ExtractConnected )
                {
                    // makeLargestConnected may return null, in which case the process is kept as
                    // it is.
                    XmlElement largestProcess;
                    largestProcess = structure.makeLargestConnected(thisProcess );
                    if( null != largestProcess )
                        thisProcess = largestProcess;

                }//end if
                // Start and stop nodes are added after splitting, once per resulting process, so
                // each group gets its own pair. Without splitting they are added to the whole
                // process. In both cases this happens only when CK_ExportAddStartStop is on.
                if( SeparateIntoProcesses )
                {
                    ArrayList newProcesses;
                    newProcesses = structure.separateConnectedIntoProcesses(thisProcess);

                    if( VendorContext.CK_ExportAddStartStop.BooleanValue )
                        for( int i = 0; i < newProcesses.Count;i++ )
                            addStartStop((XmlElement) newProcesses[i], structure );
                }
                else if( VendorContext.CK_ExportAddStartStop.BooleanValue )
                    addStartStop( thisProcess,  structure );

                currentPageIndex++;
            } while (currentPageIndex <= this.MultiPageTo && this.ProcessPerPage );
            /* } use a string to populate the pkgid from start to end page end */
           
            if (GuiContext.BPMN_Validation)
            {
                // The activity-set hooks run over all processes only after the build loop, and
                // only when BPMN validation is switched on in the GUI context.
                this.markActivitySetProcesses(structure);
                this.addDefaultPoolLane(structure);
                this.checkActivitySetReferences(structure);
            }

            // The correlation hook runs before the model is saved, and the process list used for
            // writing is read from the saved model afterwards.
            CorrelateIdsFromOriginalDocument(structure);
            structure.saveXML();

            XmlNodeList allXMLProcesses = structure.getProcesses();

            // The user's original page is restored before any dialog appears.
            if(null != originalActivePage)
                TheApplication.ActiveWindow.Page = originalActivePage;
            // The write loop makes one pass per output file. With SeperateFiles, each pass starts
            // at firstProcessToExport, and the end of the pass moves it to the next process that
            // CanWriteProcess accepts. Without SeperateFiles, a single pass writes everything.
            // Each pass gets a fresh _xeFileInfo and reapplies the package defaults before the
            // package dialog.
            int firstProcessToExport = 0;
            bool bXmlFileChosen = false;
            do
            {
                _xeFileInfo = XmlHelper.InitRootElement(TAG_FILE);
                this.setfrmPackageInputDialogDefaults(structure);
                this.GetPackageAnnotation(structure);

                // Naming pass: defaults and the optional process dialog are applied before the
                // output is opened. With SeperateFiles this covers only the pass's first process;
                // otherwise it covers every process.
                int currentProcessID = firstProcessToExport;
                do
                {
                    XmlElement currentProcess = (XmlElement)allXMLProcesses[currentProcessID];
                    if (CanWriteProcess(structure, currentProcess))
                    {
                        setfrmProcessInputDialogDefaults(structure, currentProcess);
                        GetProcessAnnotation(structure, currentProcess);
                    }
                    currentProcessID++;
                } while (currentProcessID < allXMLProcesses.Count && !this.SeperateFiles);

                try
                {
                    //Open File Dialog for saving
                    bool bFileOpened = false;
                    // CSV output goes to a folder chosen with OpenFolder. XML, RTF and MSWord
                    // narrow the filter and extension before calling OpenFile, and other vendors
                    // use the values currently held in mFileOpenInfo and mFileExt. For XML the
                    // file dialog is shown only on the first pass, because bXmlFileChosen keeps
                    // its value across passes.
                    if (VelteviaContext.CurrentVendor == "CSV")
                        bFileOpened = OpenFolder();
                    else if(VelteviaContext.CurrentVendor == "XML")
                    {
                        mFileOpenInfo = "XML File|*.xml";
                        mFileExt = ".xml";
                        if ( !bXmlFileChosen )
                        {
                            bFileOpened = OpenFile(mFileOpenInfo, mFileExt, "UTF-8");
                            bXmlFileChosen = true; //only get output file first time around
                        }
                    }
                    else if(VelteviaContext.CurrentVendor == "RTF")
                    {
                        mFileOpenInfo = "RTF File|*.rtf";
                        mFileExt = ".rtf";
                        bFileOpened = OpenFile(mFileOpenInfo, mFileExt, "UTF-8");
                    }
                    else if(VelteviaContext.CurrentVendor == "MSWord")
                    {
                        mFileOpenInfo = "Word File|*.doc";
                        mFileExt = ".doc";
                        bFileOpened = OpenFile(mFileOpenInfo, mFileExt, "UTF-8");
                    }
                    else
                        bFileOpened = OpenFile(mFileOpenInfo, mFileExt, "UTF-8");

                    // Anything other than an opened output, including a cancelled dialog, ends the
                    // export with ret true.
                    if( bFileOpened )
                    {
                        bDocClosed = false;
                        string lastPackageID = string.Empty;
                        bool packageCreated = false;

                        // Writing pass: the first writable process begins the package with its own
                        // ID. Each later writable process is written if it has the same package
                        // ID, or always when SeperateFiles is false.
                        currentProcessID = firstProcessToExport;
                        do
                        {
                            XmlElement currentProcess = (XmlElement)allXMLProcesses[currentProcessID];
                            if (CanWriteProcess(structure, currentProcess))
                            {
                                if (lastPackageID.Equals(string.Empty) || (structure.getProcessPackageID(currentProcess).Equals(lastPackageID)) || !this.SeperateFiles)
                                {
                                    if (!packageCreated)
                                    {
                                        packageCreated = true;
                                        lastPackageID = structure.getProcessPackageID(currentProcess);
                                        //writing out creator info in xml comment
                                        WriteCreatedByInfo();

                                        // The creator comment and the package start are written
                                        // once per file, just before the first process.
                                        WriteBeginPackage(structure, lastPackageID);
                                    }
                                    // Hooks run in this order for each process: begin, data
                                    // fields, activity sets, activities, transitions, end.
                                    // Subclasses that nest elements depend on this sequence.
                                    WriteBeginProcess(structure, currentProcess);
                                    writeDataFields(structure, currentProcess);
                                    writeActivitySets(structure, currentProcess);
                                    writeActivities(currentProcess, structure);
                                    writeTransitions(currentProcess, structure);
                                    writeEndProcess(currentProcess, structure);
                                }
                            }
                            currentProcessID++;
                        } while (currentProcessID < allXMLProcesses.Count);

                        //writing out end tags for process and package elements
                        WriteEndPackage(structure);
                        // CloseFile(false) keeps the file. The static _bExportSaved flag on
                        // CreateMenu then records that an export was saved.
                        CloseFile(false);
                        bDocClosed = true;
                        CreateMenu._bExportSaved = true;
                    }
                    else
                    {
                        ret = true;
                        return ret;
                    }
                }
                catch (Exception ex)
                {
                    // A write error sets ret, adds the message and stack trace to the report,
                    // shows the processed error, and closes a still-open file, deleting it when
                    // CK_ExportDelPartialExp is set. The loop then goes on to the next pass.
                    ret = true;

                    string addString = GUILanguage.Instance.BuildErrorString(ErrorCode.ErrorWriteOutFile, ex);
                    if (_exportReport != null)
                        _exportReport.AddError(addString + ex.StackTrace);

                    VelteviaException err = new VelteviaException(ex,
                        GUILanguage.Instance.GetErrorString(ErrorCode.ErrorWriteOutFile),
                        GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                    err.ProcessError();
                    //disaster in try so close with out
                    if ( ! bDocClosed )
                        CloseFile(VendorContext.CK_ExportDelPartialExp.BooleanValue);		
                }
                finally
                {
                    // Whether the pass succeeded or not, the file is deleted when any shape or
                    // connection failed to export and CK_ExportDelPartialExp is set. The failure
                    // counters cover the whole export, not just this file.
                    if (_exportReport != null)
                        if (exportReport.TotalShapesFailed > 0 || exportReport.TotalConnectionsFailed > 0)
                            if (this.VendorContext.CK_ExportDelPartialExp.BooleanValue)
                                //deleting partially exported XPDL
                                this.DeleteExportedFile();
                }
                // Moves to the next process that CanWriteProcess accepts. nextProcess becomes null
                // past the end of the list, which also ends the outer loop.
                if (SeperateFiles)
                {
                    XmlElement nextProcess = null;
                    do
                    {
                        firstProcessToExport++;
                        if (firstProcessToExport < allXMLProcesses.Count)
                            nextProcess = (XmlElement)allXMLProcesses[firstProcessToExport];
                        else
                            nextProcess = null;
                    } while (nextProcess != null && !CanWriteProcess(structure, nextProcess));
                }
            } while (firstProcessToExport < allXMLProcesses.Count && this.SeperateFiles);
            // The wait cursor is reset and both dialogs are disposed once the loop finishes.
            // Returns taken earlier do not reach this step.
            Cursor.Current = Cursors.Default;
            frmPackageInputDialog.Dispose();
            frmProcessInputDialog.Dispose();
            return ret;
        }//end method

        /// <summary>
        /// Empty hooks for BPMN validation. writeFileOut calls markActivitySetProcesses,
        /// addDefaultPoolLane and checkActivitySetReferences in that order when
        /// GuiContext.BPMN_Validation is true.
        /// </summary>
        protected virtual void markActivitySetProcesses(Structure structure)
        {
        }

        /// <summary>
        /// Called for every written process, between writeDataFields and writeActivities; empty
        /// here.
        /// </summary>
        protected virtual void writeActivitySets(Structure structure, XmlElement processElement)
        {
        }

        protected virtual void addDefaultPoolLane(Structure structure)
        {
        }

        /// <summary>
        /// Checks every sub-process node in all processes. Its ActivitySetId extended data must
        /// match the activitySetID attribute of some process; otherwise an error naming the node
        /// goes into the report. Nothing happens when structure or Constants.SUB_PROCESS_ID is
        /// null, and the error is skipped when there is no report.
        /// </summary>
        protected virtual void checkActivitySetReferences(Structure structure)
        {
            if( structure == null)
                return;
            XmlNode processesNode=structure.getProcessesElement();
            if (Constants.SUB_PROCESS_ID == null)
                return;
            XmlNodeList activitySetReferences = processesNode.SelectNodes("./process/nodes/node[@mappedId='" +
                Constants.SUB_PROCESS_ID + "']");
            foreach (XmlElement activitySetReferenceNode in activitySetReferences)
            {
                string activitySetID = structure.getExtendedDataValueByName(activitySetReferenceNode, "ActivitySetId");
                if (!this.IsActivitySetReferenceValid(activitySetID, structure) && _exportReport != null) 
                    this._exportReport.AddError(string.Format( GUILanguage.Instance.GetMessageString("msgActSetIdMissing"), structure.getNodeOriginalName(activitySetReferenceNode)));
            }

        }
        /// <summary>
        /// Replaces each text-annotation connector with a new stand-alone annotation node joined to
        /// the connector, then remaps the connector to an association. The report counts one more
        /// shape per annotation.
        /// </summary>
        protected virtual void TransformTextAnnotations(XmlElement processElement)
        {
            // Edges mapped to the annotation ID are matched on the lowercase mappedid attribute.
            XmlNodeList textAnnotationEdges = processElement.SelectNodes("./edges/edge[@mappedid='" + Constants.ANNOTATION_ID + "']");

			foreach( XmlElement edge in textAnnotationEdges )
			{
                string otherNodeID = structure.getEdgeFromNodeID( edge );
                string thisNodeID = structure.getEdgeFromNodeID( edge );
                XmlElement annotationNode = structure.createAndAddNodeElement(processElement);
				// When the edge has no source node, the annotation becomes its source; otherwise
				// it becomes the target.
				if( otherNodeID == null || otherNodeID.Length == 0 )
				{
					structure.setEdgeFromNodeID( edge, structure.getNodeID( annotationNode) );
				}
				else
				{
					structure.setEdgeToNodeID( edge, structure.getNodeID( annotationNode) );
				}
				
                // The new node copies the export flag, colours, page, master, stencil, text and
                // names from the edge and is marked as an activity.
                structure.setNodeShouldExport(annotationNode, structure.getNodeShouldExport(edge));
                structure.setNodeIsActivity(annotationNode, true);
                structure.setNodeFillBackground(annotationNode, structure.getNodeFillBackground(edge));
                structure.setNodeFillForeground(annotationNode, structure.getNodeFillForeground(edge));
                structure.setNodePage(annotationNode, structure.getNodePage(edge));
                structure.setNodeMappedId(annotationNode, Constants.ANNOTATION_ID);
                structure.setNodeMappedName(annotationNode, CreateMenu.Global.DataShapesDoc.GetShapeName(Constants.ANNOTATION_ID, "1033"));
                structure.setNodeMasterUniqueID(annotationNode, structure.getNodeMasterUniqueID(edge));
                structure.setNodeMasterName(annotationNode, structure.getNodeMasterName(edge));
                structure.setNodeStencilName(annotationNode, structure.getNodeStencilName(edge));
                // The node sits at the midpoint of the edge: a start at (2, 4) and an end at (6,
                // 8) give a centre of (4, 6).
                structure.setNodeXCenterPos(annotationNode, (structure.getEdgeXStartPos(edge) + structure.getEdgeXEndPos(edge)) / 2.0);
                structure.setNodeYCenterPos(annotationNode, (structure.getEdgeYStartPos(edge) + structure.getEdgeYEndPos(edge)) / 2.0);
                structure.setNodeBPMNType(annotationNode, "Text Annotation");
                structure.setNodeVisioId(annotationNode, structure.getNodeVisioId(edge));
                structure.setNodeText(annotationNode, structure.getNodeText(edge));
                structure.setNodeOriginalName(annotationNode, structure.getNodeText(edge));
                structure.setNodeName(annotationNode, structure.getNodeName(edge));
                structure.setNodeUniversalName(annotationNode, structure.getNodeUniversalName(edge));
                structure.setNodeIsStandAlone(annotationNode, true);
                structure.addNodeEdgeElement(annotationNode, edge);
                // Original centre positions are copied only when the edge has them, as reported by
                // the out-parameter getters.
                double t;
                if (structure.getNodeXOriginalCenterPos(edge, out t))
                    structure.setNodeXOriginalCenterPos(annotationNode, t);
                if(structure.getNodeYOriginalCenterPos(edge, out t))
                    structure.setNodeYOriginalCenterPos(annotationNode, t);

                // The annotation is tagged through extended data with ArtifactType set to
                // Annotation.
                structure.setExtendedDataName(annotationNode, "ArtifactType", "ArtifactType");
                structure.setExtendedDataValueByName(annotationNode, "ArtifactType", "Annotation"); 
                if (this._exportReport != null)
                    this._exportReport.TotalShapes++;


                // The edge itself becomes an association. Only the listed vendor display names
                // keep a mapped name of Association; every other vendor gets an empty mapped name.
                structure.setNodeMappedId(edge, Constants.ASSOCIATION_ID);
                if (VendorContext.DisplayVendor == "Tibco" || VendorContext.DisplayVendor == "Tibco Studio" || VendorContext.DisplayVendor == "TibcoStudio")
                    structure.setNodeMappedName(edge, "Association");
                else
                    structure.setNodeMappedName(edge, string.Empty );
                structure.setNodeBPMNType(edge, "Association");
                structure.setNodeIsStandAlone(edge, true);

                // Containers are cloned rather than moved, so the edge keeps its own membership
                // and the annotation joins the same containers.
                XmlNode containersNode = edge.SelectSingleNode("./containers");
                if (containersNode!=null)
                {
                    annotationNode.AppendChild(containersNode.Clone());                   
                }	
			}
		}
        /// <summary>
        /// Replaces each compensation association with a normal-flow edge from its source to a new
        /// intermediate compensation event node, plus an association from that node to the original
        /// target.
        /// </summary>
        protected virtual void TransformCompensations(XmlElement processElement)
        {
            /*
             * Transform compensation edge into two edges and one node.
              o ----> o                  o ------> o  ------> o 
                                           \                /      
                                            \              /
                                             ------- o--------
             */
            XmlNodeList compensationEdges = processElement.SelectNodes("./edges/edge[@mappedid='" + Constants.COMPENSATION_ASSOCIATION_ID + "']");

            if (compensationEdges == null)
                return;

            // Get a list of edges.
            ArrayList edgesList = new ArrayList();
            // Copying the edges into an ArrayList first lets the loop below remove edges from the
            // document without disturbing the list it walks.
            foreach (XmlElement edge in compensationEdges)
                edgesList.Add(edge);

            foreach (XmlElement edge in edgesList)
            {
                // Only exported edges are replaced, but every compensation edge, exported or not,
                // is removed at the end of its iteration.
                if (structure.getNodeShouldExport(edge))
                {
                    // Create the intermediate node.
                    XmlNode fromNode = structure.getEdgeFromNode(edge);
                    XmlNode toNode = structure.getEdgeToNode(edge);

                    XmlElement compensationNode = structure.createAndAddNodeElement(processElement);
                    structure.setNodeMappedId(compensationNode, Constants.EVENT_INTERMEDIATE_COMPENSATION_ID);
                    structure.setNodeIsActivity(compensationNode, true);
                    structure.setNodeShouldExport(compensationNode, true);
                    structure.setNodePage(compensationNode, structure.getNodePage(edge));
                    structure.setNodeVisioPageId(compensationNode, structure.getNodeVisioPageId(edge));
                    structure.setNodeMasterUniqueID( compensationNode, structure.getNodeMasterUniqueID( edge ) );
                    structure.setNodeMasterName( compensationNode, structure.getNodeMasterName( edge ) );
                    structure.setNodeBPMNType(compensationNode, "Intermediate (Compensation)");
                    // Report totals grow by one shape and one connection per replacement: two
                    // edges are added and one is removed.
                    if (_exportReport!=null)
                        _exportReport.TotalShapes++;

                    // Update the 'from' node id of the current edge.
                    XmlElement edge1 = structure.createEdge();
                    structure.setNodeMappedId(edge1, VendorContext.FlowNormalID);
                    structure.setEdgeToNodeID(edge1, structure.getNodeID(compensationNode));
                    structure.setEdgeFromNodeID(edge1, structure.getNodeID((XmlElement)fromNode));
                    structure.setNodeShouldExport(edge1, true);
                    structure.setNodeFillBackground( edge1, structure.getNodeFillBackground( edge ) );
                    structure.setNodeFillForeground( edge1, structure.getNodeFillForeground( edge ) );
                    structure.setNodePage(edge1, structure.getNodePage(edge));
                    structure.setNodeVisioPageId(edge1, structure.getNodeVisioPageId(edge));
                    structure.addEdgeElement(processElement, edge1);
                    structure.setNodeBPMNType(edge1, "Normal Flow");

                    // Create the next edge.
                    XmlElement edge2 = structure.createEdge();
                    structure.setNodeMappedId(edge2, Constants.ASSOCIATION_ID);
                    structure.setEdgeToNodeID(edge2, structure.getNodeID((XmlElement)toNode));
                    structure.setEdgeFromNodeID(edge2, structure.getNodeID(compensationNode));
                    structure.setNodeShouldExport(edge2, true);
                    structure.setNodeIsStandAlone(edge2, true);
                    structure.setNodeFillBackground( edge2, structure.getNodeFillBackground( edge ) );
                    structure.setNodeFillForeground( edge2, structure.getNodeFillForeground( edge ) );
                    structure.setNodePage(edge2, structure.getNodePage(edge));
                    structure.setNodeVisioPageId(edge2, structure.getNodeVisioPageId(edge));
                    structure.setNodeBPMNType(edge2, "Association");
                    structure.addEdgeElement(processElement, edge2);
                    if (_exportReport!=null)
                        _exportReport.TotalConnections++;

                    // Each new node and edge receives its own clone of the original edge's
                    // containers.
                    XmlNode containersNode = edge.SelectSingleNode("./containers");
                    if (containersNode != null)
                    {
                        compensationNode.AppendChild(containersNode.Clone());
                        edge1.AppendChild(containersNode.Clone());
                        edge2.AppendChild(containersNode.Clone());
                    }
                }

                // Remove the original compensation edge.
                edge.ParentNode.RemoveChild(edge);
            }
        }

        protected virtual void CorrelateIdsFromOriginalDocument(Structure structure)
        {
        }

        protected bool IsActivitySetReferenceValid(string refID, Structure structure)
        {
            XmlElement processes = structure.getProcessesElement();
            XmlNodeList activitySets = processes.SelectNodes("./process[@activitySetID='" + refID + "']");
            return activitySets != null && activitySets.Count > 0;
        }
        /// <summary>
        /// pure virtual additional methods for different BPM file types
        /// support this one and then call derived classes that inherit common methods, etc
        /// also when enhancements are made in main level, correct the inherited class
        /// because most common changes areapplicable in all overriding classes as well
        /// </summary>
        /// <param name="currentLayout"></param>
        /// <param name="TheApplication"></param>
        /// <param name="theSelection"></param>
        /// <returns></returns>
        public virtual bool GenerateInternalXmlRepresentation( Layout currentLayout, Visio.Application TheApplication, Visio.Selection theSelection)
		{
			// The base version builds nothing and returns false.
			return false;
		}

		/// <summary>
		/// Adds a generated start node before the first node and a stop node after the last nodes
		/// of processElement. Each is added only when VelteviaContext reports none present after
		/// checkForStartAndStopNodes has run. Positions come from getStartNodeRect and
		/// getEndNodeRect relative to the neighbouring node, and every added node and connector is
		/// logged in the report as a fixed warning.
		/// </summary>
		public virtual void addStartStop( XmlElement processElement, Structure structure)
		{
			try
			{
                structure.checkForStartAndStopNodes(processElement);
				// Four IDs are reserved up front, whether or not a start or stop node is actually
				// needed.
				mStartNodeID = VelteviaContext.GetUniqueID;
				mStartConnID = VelteviaContext.GetUniqueID;
				mEndNodeID = VelteviaContext.GetUniqueID;
				mEndConnID = VelteviaContext.GetUniqueID;
                string pageNameStart = "";
                string pageNameStop ="";

                string startPageVisioId= string.Empty;
                string stopPageVisioId = string.Empty;

                if ((this.MultiPageTo - this.MultiPageTo) >= 0)
                {
                    // The page names of the range bounds are the fallback pages for the generated
                    // nodes. They are replaced by the first or last node's page when such a node
                    // exists.
                    Visio.Page pageStart = TheApplication.ActiveDocument.Pages[MultiPageFrom];
                    pageNameStart = pageStart.Name;
                    Visio.Page pageEnd = TheApplication.ActiveDocument.Pages[MultiPageTo];
				    pageNameStop = pageEnd.Name;
                }

                
                
				if ( ! VelteviaContext.StartNodePresent )
				{
					XmlElement firstNode = structure.findFirstNode( processElement );
					XmlElement startNode = structure.createAndAddNodeElement( processElement );

                    string shapeName = CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.StartNodeID, "1033");
                    structure.setNodeMappedId( startNode, VendorContext.StartNodeID );
                    structure.setNodeMappedName( startNode, shapeName );
                    structure.setNodeOriginalName(startNode, shapeName);
                    structure.setNodeName( startNode, shapeName);
                    structure.setNodeShape(startNode, shapeName);
                    structure.setNodeText(startNode, shapeName);
                    structure.setNodeStencilName(startNode, "BPMN_U.vss");
                    //this name is universal to all BPM Notations and Vendors and they look at 
                    //this value to determine something
                    structure.setNodeUniversalName(startNode, "Start");
					structure.setNodeNewId( startNode, mStartNodeID );
                    structure.setNodeShouldExport(startNode, true);
                    structure.setNodeIsActivity(startNode,true);

					Rectangle pixelRect;
					RectangleF rect;
                    
                    // With no first node, a temporary node with fixed geometry is added so that
                    // getStartNodeRect can compute a position. It has centre 1.0, 1.0, pixel
                    // centre 75, 100 and a 50-pixel square size, and it is removed again. No start
                    // connector is made in this case.
                    if (firstNode == null)
                    {
                        XmlElement dummyNode = structure.createAndAddNodeElement(processElement);
                        structure.setNodeXCenterPos(dummyNode, 1.0);
                        structure.setNodeXPixelCenterPos(dummyNode, 75);
                        structure.setNodeYCenterPos(dummyNode, 1.0);
                        structure.setNodeYPixelCenterPos(dummyNode, 100);
                        structure.setNodeWidth(dummyNode, 1.0);
                        structure.setNodeHeight(dummyNode, 1.0);
                        structure.setNodePixelWidth(dummyNode, 50);
                        structure.setNodePixelHeight(dummyNode, 50);
                        structure.getStartNodePixelRect(dummyNode, out pixelRect);
                        structure.getStartNodeRect(dummyNode, out rect);
                        structure.removeNode(dummyNode);
                    }
                    else
                    {
                        pageNameStart = structure.getNodePage(firstNode);
                        startPageVisioId = structure.getNodeVisioPageId(firstNode);
                        structure.getStartNodePixelRect( firstNode, out pixelRect);
                        structure.getStartNodeRect( firstNode, out rect);
                    }
					
					// The rectangle's X and Y serve as the centre of the start node and as the
					// start point of its connector.
					structure.setNodeXCenterPos(startNode, rect.X);
					structure.setNodeYCenterPos(startNode, rect.Y);
					structure.setNodeXPixelCenterPos(startNode, pixelRect.X);
					structure.setNodeYPixelCenterPos(startNode, pixelRect.Y);
					structure.setNodeWidth(startNode, rect.Width);
					structure.setNodeHeight(startNode, rect.Height);
					structure.setNodePixelWidth(startNode, pixelRect.Width);
					structure.setNodePixelHeight(startNode, pixelRect.Height);
					structure.setNodePage(startNode, pageNameStart);
					structure.setNodeVisioPageId(startNode, startPageVisioId);

                    if( _exportReport != null )
                    {
                        _exportReport.AddNodeAdded( structure.getNodeName( startNode ), 
                            structure.getNodeOriginalName(startNode),  enumMessageSeverity.Warning,
                            GUILanguage.Instance.GetMessageString("msgNodeStartAdd") );                        
                        this._exportReport.TotalShapes++;
                        this._exportReport.TotalShapesFixed++;
                    }

					// The start connector runs from the start node's position to the first node's
					// centre, in both model and pixel coordinates.
					if ( firstNode != null )
					{
                        string mappedShapeName = CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.GeneralConnectorShapeId, "1033");
						XmlElement startEdge = structure.createEdge();
						structure.setNodeNewId( startEdge,mStartConnID );
                        structure.setNodeMappedName(startEdge, mappedShapeName);
                        structure.setNodeMappedId(startEdge, VendorContext.GeneralConnectorShapeId);
                        structure.setNodeName(startEdge, "" + mappedShapeName + mStartConnID.ToString());
                        structure.setNodeOriginalName(startEdge, "" + mappedShapeName + mEndConnID.ToString());
						structure.setNodeShape( startEdge, "" + mappedShapeName + mEndConnID.ToString());
                        structure.setNodeText(startEdge, "" + mappedShapeName + mEndConnID.ToString());
						structure.setNodeShouldExport( startEdge, true);
						
						structure.setEdgeFromNodeID( startEdge, structure.getNodeID(startNode) );
						structure.setEdgeToNodeID( startEdge, structure.getNodeID(firstNode) );
						structure.setEdgeXStartPos(startEdge, rect.X);
						structure.setEdgeYStartPos(startEdge, rect.Y);
						structure.setEdgeXEndPos(startEdge, structure.getNodeXCenterPos(firstNode));
						structure.setEdgeYEndPos(startEdge, structure.getNodeYCenterPos(firstNode));

                        structure.setEdgeXPixelStart(startEdge, pixelRect.X);
                        structure.setEdgeYPixelStart(startEdge, pixelRect.Y);
                        structure.setEdgeXPixelEnd(startEdge, structure.getNodeXPixelCenterPos(firstNode));
                        structure.setEdgeYPixelEnd(startEdge, structure.getNodeYPixelCenterPos(firstNode));
						structure.setNodePage(startEdge, pageNameStart);
						structure.setNodeVisioPageId(startEdge, startPageVisioId);

                        if (_exportReport != null)
                        {
                            string msg = string.Format(GUILanguage.Instance.GetMessageString("msgConStartNode"), structure.getNodeOriginalName(firstNode));
                            _exportReport.AddConnectionAdded( structure.getNodeName(startEdge), 
                                structure.getNodeOriginalName(startEdge),  enumMessageSeverity.Warning, msg);                            
					        this._exportReport.TotalConnections++;
                            this._exportReport.TotalConnectionsFixed++;
                        }
						structure.addEdgeElement( processElement, startEdge );
					}
				}
	
				if ( ! VelteviaContext.StopNodePresent )
				{
					// findLastNode can return several nodes. The stop node is placed from the
					// first of them, and one connector is made from each.
					ArrayList lastNodes = structure.findLastNode( processElement );
					XmlElement stopNode = structure.createAndAddNodeElement( processElement );
                    string shapeName = CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.StopNodeID, "1033");
                    structure.setNodeMappedId(stopNode, VendorContext.StopNodeID);
                    structure.setNodeMappedName(stopNode, shapeName);
                    structure.setNodeOriginalName(stopNode, shapeName);
                    structure.setNodeName(stopNode, shapeName);
                    structure.setNodeShape(stopNode, shapeName);
                    structure.setNodeText(stopNode, shapeName);
                    structure.setNodeStencilName(stopNode, "BPMN_U.vss");
                    //this name is universal to all BPM Notations and Vendors and they look at 
                    //this value to determine something
                    structure.setNodeUniversalName(stopNode, "End");
					structure.setNodeNewId( stopNode, mEndNodeID );
					structure.setNodeShouldExport( stopNode, true);
                    structure.setNodeIsActivity(stopNode, true);

					XmlElement lastNode = null;
                    Rectangle pixelRect;
                    RectangleF rect;

                    
                    // The temporary node uses the same geometry as for the start node except for a
                    // pixel X centre of 125.
                    if (lastNodes.Count == 0)
                    {
                        XmlElement dummyNode = structure.createAndAddNodeElement(processElement);
                        structure.setNodeXCenterPos(dummyNode, 1.0);
                        structure.setNodeXPixelCenterPos(dummyNode, 125);
                        structure.setNodeYCenterPos(dummyNode, 1.0);
                        structure.setNodeYPixelCenterPos(dummyNode, 100);
                        structure.setNodeWidth(dummyNode, 1.0);
                        structure.setNodeHeight(dummyNode, 1.0);
                        structure.setNodePixelWidth(dummyNode, 50);
                        structure.setNodePixelHeight(dummyNode, 50);
                        structure.getEndNodeRect(dummyNode, out rect);
                        structure.getEndNodePixelRect(dummyNode, out pixelRect);
                        structure.removeNode(dummyNode);
                    }
                    else
                    {
                        lastNode = (XmlElement)lastNodes[0];
                        pageNameStop = structure.getNodePage(lastNode);
                        stopPageVisioId = structure.getNodeVisioPageId(lastNode);
                        structure.getEndNodeRect(lastNode, out rect);
                        structure.getEndNodePixelRect(lastNode, out pixelRect);
                    }
                    structure.setNodeXCenterPos(stopNode, rect.X);
                    structure.setNodeYCenterPos(stopNode, rect.Y);
                    structure.setNodeXPixelCenterPos(stopNode, pixelRect.X);
                    structure.setNodeYPixelCenterPos(stopNode, pixelRect.Y);
                    structure.setNodeWidth(stopNode, rect.Width);
                    structure.setNodeHeight(stopNode, rect.Height);
                    structure.setNodePixelWidth(stopNode, pixelRect.Width);
                    structure.setNodePixelHeight(stopNode, pixelRect.Height);
                    structure.setNodePage(stopNode, pageNameStop);
                    structure.setNodeVisioPageId(stopNode, stopPageVisioId);

                    if (_exportReport != null)
                    {
                        _exportReport.AddNodeAdded(structure.getNodeName(stopNode),
                            structure.getNodeOriginalName(stopNode), enumMessageSeverity.Warning,
                            GUILanguage.Instance.GetMessageString("msgNodeStopAdd"));
                        this._exportReport.TotalShapes++;
                        this._exportReport.TotalShapesFixed++;
                    }


                    string mappedShapeName = CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.GeneralConnectorShapeId, "1033");
					// mEndConnID is drawn again from GetUniqueID for each connector after the
					// first, so with three last nodes the connectors get the reserved ID and two
					// fresh ones. Null entries are skipped.
					for ( int i = 0; i < lastNodes.Count; i++ )
					{
						if( i > 0 )
							mEndConnID = VelteviaContext.GetUniqueID;
						
						lastNode = (XmlElement)lastNodes[i];
						if( lastNode != null )
						{
							XmlElement endEdge = structure.createEdge();
							structure.setNodeNewId( endEdge, mEndConnID );
							structure.setNodeMappedId( endEdge, VendorContext.GeneralConnectorShapeId );
							structure.setNodeMappedName( endEdge, mappedShapeName );
							structure.setNodeName( endEdge, "" + mappedShapeName + mEndConnID.ToString());
                            structure.setNodeOriginalName(endEdge, "" + mappedShapeName + mEndConnID.ToString());
							structure.setNodeShape( endEdge, "" + mappedShapeName + mEndConnID.ToString());
                            structure.setNodeText(endEdge, "" + mappedShapeName + mEndConnID.ToString());
							structure.setNodeShouldExport( endEdge, true);
							structure.setEdgeFromNodeID( endEdge, structure.getNodeID(lastNode) );
							structure.setEdgeToNodeID( endEdge, structure.getNodeID(stopNode) );
							// Each stop connector runs from its last node's centre to the stop
							// node's position.
							structure.setEdgeXStartPos( endEdge, structure.getNodeXCenterPos( lastNode ) );
							structure.setEdgeYStartPos( endEdge, structure.getNodeYCenterPos( lastNode ) );
							structure.setEdgeXEndPos( endEdge, rect.X  );
							structure.setEdgeYEndPos( endEdge, rect.Y );
	
							structure.setEdgeXPixelStart( endEdge,  structure.getNodeXPixelCenterPos( lastNode ) );
							structure.setEdgeYPixelStart( endEdge, structure.getNodeYPixelCenterPos( lastNode ) );
							structure.setEdgeXPixelEnd( endEdge, pixelRect.X );
							structure.setEdgeYPixelEnd( endEdge, pixelRect.Y );
							structure.setNodePage(endEdge, pageNameStop);
							structure.setNodeVisioPageId(endEdge, stopPageVisioId);

                            if (_exportReport != null)
                            {
                                string msg = string.Format(GUILanguage.Instance.GetMessageString("msgConStopNode"), structure.getNodeOriginalName(lastNode));
                                _exportReport.AddConnectionAdded(structure.getNodeName(endEdge),
                                    structure.getNodeOriginalName(endEdge), enumMessageSeverity.Warning, msg);
                                this._exportReport.TotalConnections++;
                                this._exportReport.TotalConnectionsFixed++;
                            }
							structure.addEdgeElement( processElement, endEdge );
						}// if
					}//loop
				}//if
			}// try
			catch( VelteviaException bex )
			{
				// VelteviaException is traced and rethrown. Any other exception is wrapped,
				// processed and thrown as a VelteviaException, so callers only see that type.
				bex.TraceError();
				throw bex;
			}
			catch( Exception ex )
			{				
				VelteviaException err = new VelteviaException( ex );
                err.ProcessError();
				throw err;  
			}
		}//end method


		/// <param name="processElement">process element we are interested in</param>
		/// <param name="structure">structure we are working with</param>
		public virtual void linkReferences(XmlElement processElement, Structure structure )
		{
			// Pairs every reference node with every other node. For each match reported by
			// isReferenceEqual, an exported edge named RefLink plus a unique ID goes from the
			// reference node to the match. All pairs are checked, so when the match is itself a
			// reference node the pair is visited again from its side.
			XmlNodeList nodeList;
			XmlNodeList compareNodeList;
			XmlElement currentNode;
			XmlElement compareNode;

            try
            {               
                nodeList = structure.getNodes(processElement);
                compareNodeList = structure.getNodes(processElement);

                for ( int i = 0; i < nodeList.Count; i++ )
                {
                    currentNode = (XmlElement) nodeList[i];
                    if ( structure.getNodeIsReference( currentNode ) )
                    {
                        bool lUnique = true;
                        for ( int j = 0; j < compareNodeList.Count; j++ )
                        {
                            compareNode = (XmlElement) compareNodeList[j];
                            // Nodes are compared by ID, so a node never links to itself.
                            if ( structure.getNodeID(currentNode) != structure.getNodeID(compareNode) )
                            {
                                if ( structure.isReferenceEqual( currentNode, compareNode ) )
                                {
                                    lUnique = false;
                                    XmlElement refEdge = structure.createEdge();

                                    structure.setEdgeFromNodeID( refEdge, structure.getNodeID( currentNode ).ToString() );

                                    structure.setEdgeToNodeID( refEdge, structure.getNodeID( compareNode ).ToString() );

                                    structure.setNodeShouldExport( refEdge, true );
                                    
                                    structure.setNodeName( refEdge, "RefLink." +
                                        VelteviaContext.GetUniqueID.ToString() );
                                    structure.addEdgeElement( processElement, refEdge );

                                    if (_exportReport != null)
                                    {
                                        string addString = string.Format(GUILanguage.Instance.GetMessageString("msgConnAddRefNodes"), structure.getNodeOriginalName(currentNode), structure.getNodeOriginalName(compareNode));
                                        _exportReport.AddConnectionAdded(structure.getNodeName(refEdge), 
                                            structure.getNodeOriginalName( refEdge ),  enumMessageSeverity.Information, addString);
                                        this._exportReport.TotalConnections++;
                                    }
                                }//compare
                            }//not same as current one
                        }//for over compare node list

                        // A reference node with no match counts as a fixed shape and is logged as
                        // unknown with a single-reference message.
                        if (lUnique && _exportReport != null)
                        {
                            exportReport.TotalShapesFixed++;
                            exportReport.AddUnknown(structure.getNodeShape(currentNode),
                                structure.getNodeOriginalName(currentNode),
                                GUILanguage.Instance.GetMessageString("msgSingleOffRefConnector"));
                        }
                    }//if current is reference
                }//for main list
            }// try
            catch( VelteviaException bex )
            {
                bex.TraceError();
                throw bex;
            }
            catch( Exception ex )
            {
                VelteviaException err = new VelteviaException( ex );
                err.ProcessError();
                throw err;  
            }
		}//end method

		/// <summary>
		/// Moves every node and every outgoing exported edge of processElement so that its shapes
		/// start at offsetTop on both axes. When processPage is null, it also stacks the pages from
		/// MultiPageFrom to MultiPageTo one after another along directionExpand, with
		/// offsetInterPage pixels between them. A HelperTranslate per page holds that page's
		/// extents and shifts, and nodes and edges find theirs by page name.
		/// </summary>
		public void translateCoordinates(Structure structure, XmlElement processElement, int directionExpand, int offsetTop, int offsetInterPage, Visio.Page processPage, int sheetOrigin)
		{
			// Reset before scanning. writeConnectorGraphicsInfo later reads minY and maxHeight
			// from this run.
			minX = minY = int.MaxValue;
			maxY = finalpagemaxY = int.MinValue;
			maxWidth = maxHeight = 0;
			int finalPageMaxCoord = 0;
            HelperTranslate helperTr = null;
            Hashtable pageTranslator = null;

            ArrayList collectPageNames = null;
            double originalZoom = 1.0;
            Visio.Page currentPage = TheApplication.ActiveWindow.Page as Visio.Page;
			// Single-page branch: only this page's sheet size is measured. The window's page and
			// zoom are restored in finally, even when measuring throws.
			if ( processPage != null )
			{
                originalZoom = this.TheApplication.ActiveWindow.Zoom;
                try
                {
                    TheApplication.ActiveWindow.Page = processPage;
                    helperTr = new HelperTranslate();
                    structure.setConversionData(processPage);
                    // pageWeight is the sheet length along the stacking axis in pixels, and
                    // pageOWeight the length across it. A sheet 11 high and 8.5 wide at 96 pixels
                    // per unit gives 1056 and 816 when stacking vertically, and 816 and 1056 when
                    // stacking horizontally.
                    if (directionExpand == VERTICAL)
                    {
                        helperTr.pageWeight = (int)(structure.conversionData.SheetHeight *
                            structure.conversionData.PixelsPerUnitY);
                        helperTr.pageOWeight = (int)(structure.conversionData.SheetWidth *
                            structure.conversionData.PixelsPerUnitX);
                    }
                    else
                    {
                        helperTr.pageWeight = (int)(structure.conversionData.SheetWidth *
                            structure.conversionData.PixelsPerUnitX);
                        helperTr.pageOWeight = (int)(structure.conversionData.SheetHeight *
                            structure.conversionData.PixelsPerUnitY);
                    }
                }// try getting the shape data
                catch (VelteviaException bex)
                {
                    bex.TraceError();
                    throw bex;
                }
                catch (Exception ex)
                {
                    VelteviaException err = new VelteviaException(ex);
                    err.ProcessError();
                    throw err;
                }
                finally
                {
                    TheApplication.ActiveWindow.Zoom = originalZoom;
                    TheApplication.ActiveWindow.Page = currentPage;
                }
			}// just one page for this process
			else
			{
				// Multi-page branch: each page in the range is visited at ZoomFactor to read its
				// sheet size, and its helper is stored under the page name. Hashtable.Add throws
				// on a repeated name, which surfaces as VelteviaException. The zoom is restored
				// after each page, and the window's page after the loop.
				if( (this.MultiPageTo - this.MultiPageFrom) >= 0 )
                {
                    pageTranslator = new Hashtable();
                    collectPageNames = new ArrayList();               
                    try
                    {
                        for (int i = this.MultiPageFrom; i <= this.MultiPageTo; i++)
                        {
                            TheApplication.ActiveWindow.Page = TheApplication.ActiveDocument.Pages[i];
                            originalZoom = this.TheApplication.ActiveWindow.Zoom;
                            Visio.Page iterationPage;
                            try
                            {
                                iterationPage = TheApplication.ActiveWindow.Page as Visio.Page;
                                TheApplication.ActiveWindow.Zoom = VelteviaContext.ZoomFactor;
                                collectPageNames.Add(iterationPage.Name);

                                helperTr = new HelperTranslate();
                                // The index is the offset within the range, so page 3 in a range
                                // starting at 2 gets index 1.
                                helperTr.pageIndex = i - this.MultiPageFrom;
                                structure.setConversionData(iterationPage);
                                if (directionExpand == VERTICAL)
                                {
                                    helperTr.pageWeight = (int)(structure.conversionData.SheetHeight *
                                        structure.conversionData.PixelsPerUnitY);
                                    helperTr.pageOWeight = (int)(structure.conversionData.SheetWidth *
                                        structure.conversionData.PixelsPerUnitX);
                                }
                                else
                                {
                                    helperTr.pageWeight = (int)(structure.conversionData.SheetWidth *
                                        structure.conversionData.PixelsPerUnitX);
                                    helperTr.pageOWeight = (int)(structure.conversionData.SheetHeight *
                                        structure.conversionData.PixelsPerUnitY);
                                }

                                pageTranslator.Add(iterationPage.Name, helperTr);
                            }// try getting the shape data
                            catch (VelteviaException bex)
                            {
                                bex.TraceError();
                                throw bex;
                            }
                            catch (Exception ex)
                            {
                                VelteviaException err = new VelteviaException(ex);
                                err.ProcessError();
                                throw err;
                            }
                            finally
                            {
                                TheApplication.ActiveWindow.Zoom = originalZoom;
                            }
                        }//for over the page range
                    }// try getting the shape data
                    catch (VelteviaException bex)
                    {
                        bex.TraceError();
                        throw bex;
                    }
                    catch (Exception ex)
                    {
                        VelteviaException err = new VelteviaException(ex);
                        err.ProcessError();
                        throw err;
                    }
                    finally
                    {
                        TheApplication.ActiveWindow.Page = currentPage;
                    }
                }// multi page
            }// multi Page

			int tempMaxCoord;
            // The first scan over all nodes updates the global bounds fields. It also updates, per
            // page helper, the minimum and maximum pixel corner along the stacking axis (Coord)
            // and across it (OCoord), where the maximum includes the node's pixel size. In
            // multi-page mode, a node whose page has no helper is left out of the per-page
            // extents.
            XmlNodeList currentProcessElement = structure.getNodes(processElement);
            if (null != currentProcessElement)
            {
                foreach(XmlElement anElement in currentProcessElement)
                {
                    if ( structure.getNodeXPixelCornerPos( anElement ) < minX )
                        minX = structure.getNodeXPixelCornerPos( anElement );
                    if ( structure.getNodeWidth( anElement ) > maxWidth )
                        maxWidth = structure.getNodeWidth( anElement );
                    if ( structure.getNodeYPixelCornerPos( anElement ) < minY )
                        minY = structure.getNodeYPixelCornerPos( anElement );
                    if ( structure.getNodeYPixelCornerPos( anElement ) > maxY )
                        maxY = structure.getNodeYPixelCornerPos( anElement );
                    if ( structure.getNodeHeight( anElement ) > maxHeight )
                        maxHeight = structure.getNodeHeight( anElement );

                    if (null == processPage)
                        helperTr = pageTranslator[structure.getNodePage(anElement)] as HelperTranslate; 

                    if (null != helperTr)
                    {
                        if (directionExpand == VERTICAL)
                        {
                            tempMaxCoord = structure.getNodeYPixelCornerPos(anElement) +
                                structure.getNodePixelHeight(anElement);
                            if (tempMaxCoord > helperTr.maxCoord)
                                helperTr.maxCoord = tempMaxCoord;
                            tempMaxCoord = structure.getNodeYPixelCornerPos(anElement);
                            if (tempMaxCoord < helperTr.minCoord)
                                helperTr.minCoord = tempMaxCoord;

                            tempMaxCoord = structure.getNodeXPixelCornerPos(anElement) +
                                structure.getNodePixelWidth(anElement);
                            if (tempMaxCoord > helperTr.maxOCoord)
                                helperTr.maxOCoord = tempMaxCoord;
                            tempMaxCoord = structure.getNodeXPixelCornerPos(anElement);
                            if (tempMaxCoord < helperTr.minOCoord)
                                helperTr.minOCoord = tempMaxCoord;
                        }
                        else if (directionExpand == HORIZONTAL)
                        {
                            tempMaxCoord = structure.getNodeXPixelCornerPos(anElement) +
                                structure.getNodePixelWidth(anElement);
                            if (tempMaxCoord > helperTr.maxCoord)
                                helperTr.maxCoord = tempMaxCoord;
                            tempMaxCoord = structure.getNodeXPixelCornerPos(anElement);
                            if (tempMaxCoord < helperTr.minCoord)
                                helperTr.minCoord = tempMaxCoord;

                            tempMaxCoord = structure.getNodeYPixelCornerPos(anElement) +
                                structure.getNodePixelHeight(anElement);
                            if (tempMaxCoord > helperTr.maxOCoord)
                                helperTr.maxOCoord = tempMaxCoord;
                            tempMaxCoord = structure.getNodeYPixelCornerPos(anElement);
                            if (tempMaxCoord < helperTr.minOCoord)
                                helperTr.minOCoord = tempMaxCoord;
                        }
                    }
                }//for each node
                // For an upper-left sheet the Y extent is mirrored within its span before
                // shifting. Vertical example: corners from 100 to 400 give a pageWeight of 300 and
                // a mirrored extent of -100 to 200, and with offsetTop 20 the shift is 120 and the
                // maximum 320. A lower-left sheet keeps the extent as it is, giving a shift of -80
                // for the same numbers.
                if (null != processPage)
                {
                    if (directionExpand == VERTICAL && sheetOrigin == ORIGINUPPERLEFT)
                    {
                        helperTr.pageWeight = Convert.ToInt32(Math.Abs(helperTr.maxCoord - helperTr.minCoord));
                        tempMaxCoord = helperTr.pageWeight - helperTr.maxCoord;
                        helperTr.maxCoord = helperTr.pageWeight - helperTr.minCoord;
                        helperTr.minCoord = tempMaxCoord;
                    }
                    helperTr.translVal = offsetTop - helperTr.minCoord;
                    helperTr.maxCoord += helperTr.translVal;

                    // In horizontal mode Y is the OCoord axis, so the mirroring moves to the O
                    // fields. Either way, only Y is mirrored for an upper-left sheet.
                    if (directionExpand == HORIZONTAL && sheetOrigin == ORIGINUPPERLEFT)
                    {
                        helperTr.pageOWeight =  Convert.ToInt32(Math.Abs(helperTr.maxOCoord - helperTr.minOCoord));
                        tempMaxCoord = helperTr.pageOWeight - helperTr.maxOCoord;
                        helperTr.maxOCoord = helperTr.pageOWeight - helperTr.minOCoord;
                        helperTr.minOCoord = tempMaxCoord;
                    }
                    helperTr.translOVal = offsetTop - helperTr.minOCoord;
                    helperTr.maxOCoord += helperTr.translOVal;
                }
                else
                {
                    // The first page of the range is shifted to start at offsetTop, and its
                    // shifted maximum marks where the next page begins.
                    helperTr = pageTranslator[collectPageNames[0].ToString()] as HelperTranslate;
                    if (directionExpand == VERTICAL && sheetOrigin == ORIGINUPPERLEFT)
                    {
                        helperTr.pageWeight = Convert.ToInt32(Math.Abs(helperTr.maxCoord - helperTr.minCoord));
                        tempMaxCoord = helperTr.pageWeight - helperTr.maxCoord;
                        helperTr.maxCoord = helperTr.pageWeight - helperTr.minCoord;
                        helperTr.minCoord = tempMaxCoord;
                    }
                    helperTr.translVal = offsetTop - helperTr.minCoord;
                    helperTr.maxCoord += helperTr.translVal;
                    finalPageMaxCoord = helperTr.maxCoord;

                    if (directionExpand == HORIZONTAL && sheetOrigin == ORIGINUPPERLEFT)
                    {
                        helperTr.pageOWeight = Convert.ToInt32(Math.Abs(helperTr.maxOCoord - helperTr.minOCoord));
                        tempMaxCoord = helperTr.pageOWeight - helperTr.maxOCoord;
                        helperTr.maxOCoord = helperTr.pageOWeight - helperTr.minOCoord;
                        helperTr.minOCoord = tempMaxCoord;
                    }
                    helperTr.translOVal = offsetTop - helperTr.minOCoord;
                    helperTr.maxOCoord += helperTr.translOVal;

                    // Each later page starts offsetInterPage beyond the previous page's shifted
                    // maximum. For example, a first page with corners 100 to 400 and offsets of 20
                    // ends at 320; a second page spanning 50 to 250 then gets a shift of 20 - 50 +
                    // 320 = 290 and ends at 540. The other axis of every page is shifted on its
                    // own to start at offsetTop.
                    for (int i = 1; i < collectPageNames.Count; ++i)
                    {
                        helperTr = pageTranslator[collectPageNames[i].ToString()] as HelperTranslate;
                        if (directionExpand == VERTICAL && sheetOrigin == ORIGINUPPERLEFT)
                        {
                            helperTr.pageWeight = Convert.ToInt32(Math.Abs(helperTr.maxCoord - helperTr.minCoord));
                            tempMaxCoord = helperTr.pageWeight - helperTr.maxCoord;
                            helperTr.maxCoord = helperTr.pageWeight - helperTr.minCoord;
                            helperTr.minCoord = tempMaxCoord;
                        }
                        helperTr.translVal = offsetInterPage - helperTr.minCoord + finalPageMaxCoord;
                        helperTr.maxCoord += helperTr.translVal;
                        finalPageMaxCoord = helperTr.maxCoord;

                        if (directionExpand == HORIZONTAL && sheetOrigin == ORIGINUPPERLEFT)
                        {
                            helperTr.pageOWeight = Convert.ToInt32(Math.Abs(helperTr.maxOCoord - helperTr.minOCoord));
                            tempMaxCoord = helperTr.pageOWeight - helperTr.maxOCoord;
                            helperTr.maxOCoord = helperTr.pageOWeight - helperTr.minOCoord;
                            helperTr.minOCoord = tempMaxCoord;
                        }
                        helperTr.translOVal = offsetTop - helperTr.minOCoord;
                        helperTr.maxOCoord += helperTr.translOVal;
                    }
                    collectPageNames.Clear();
                }
                // The second pass applies the shifts. For an upper-left sheet the page span is
                // added to the Y shift and the last flag passed to translateNodeCoords is true.
                // For a lower-left sheet the plain shifts are used with both flags false.
                foreach (XmlElement anElement in currentProcessElement)
                {
                    if (null == processPage)
                        helperTr = pageTranslator[structure.getNodePage(anElement)] as HelperTranslate;
                    if (null != helperTr)
                    {
                        if (directionExpand == VERTICAL)
                        {
                            if (sheetOrigin == ORIGINUPPERLEFT)
                                structure.translateNodeCoords(anElement, helperTr.translOVal,
                                    helperTr.translVal + helperTr.pageWeight, false, true);
                            else if (sheetOrigin == ORIGINLOWERLEFT)
                                structure.translateNodeCoords(anElement, helperTr.translOVal,
                                    helperTr.translVal, false, false);
                        }
                        else if (directionExpand == HORIZONTAL)
                        {
                            if (sheetOrigin == ORIGINUPPERLEFT)
                                structure.translateNodeCoords(anElement, helperTr.translVal,
                                    helperTr.translOVal + helperTr.pageOWeight, false, true);
                            else if (sheetOrigin == ORIGINLOWERLEFT)
                                structure.translateNodeCoords(anElement, helperTr.translVal,
                                    helperTr.translOVal, false, false);
                        }
                    }

                    // Each edge is moved once, with the node it leaves.
                    XmlNodeList edgeNodes = structure.getEdgesOut(anElement);
                    if (null != edgeNodes)
                    {
                        foreach(XmlElement aEdge in edgeNodes)
                        {
                            // Only exported edges are moved, each with the helper for its own
                            // page, which in multi-page mode may differ from its source node's
                            // page.
                            if (structure.getNodeShouldExport(aEdge))
                            {
                                if (null == processPage)
                                    helperTr = pageTranslator[structure.getNodePage(aEdge)] as HelperTranslate; 
                                if (null != helperTr)
                                {
                                    if (directionExpand == VERTICAL)
                                    {
                                        if (sheetOrigin == ORIGINUPPERLEFT)
                                            structure.translateEdgeCoords(aEdge, helperTr.translOVal,
                                                helperTr.translVal + helperTr.pageWeight, false, true);
                                        else if (sheetOrigin == ORIGINLOWERLEFT)
                                            structure.translateEdgeCoords(aEdge, helperTr.translOVal,
                                                helperTr.translVal, false, false);
                                    }
                                    else if (directionExpand == HORIZONTAL)
                                    {
                                        if (sheetOrigin == ORIGINUPPERLEFT)
                                            structure.translateEdgeCoords(aEdge, helperTr.translVal,
                                                helperTr.translOVal + helperTr.pageOWeight, false, true);
                                        else if (sheetOrigin == ORIGINLOWERLEFT)
                                            structure.translateEdgeCoords(aEdge, helperTr.translVal,
                                                helperTr.translOVal, false, false);
                                    }
                                }
                            }
                        }//for edge node
                    }//if edgeNodes
                }//for node element
            }//if currentProcess
        
			// The per-page table is cleared, so the helpers do not outlive the call.
			if (null != pageTranslator)
                pageTranslator.Clear();
		}

		/// <summary>
		/// add to the coord value of the node element
		/// </summary>
		/// <param name="processElement">process element to which we have to translate</param>
		/// <param name="structure">class object that is used to access node element and edge element</param>
		/// <param name="dx">translate x co-ordinate</param>
		/// <param name="dy">translate y co-ordinate</param>
		private void translateCoords( XmlElement processElement, Structure structure, int dx, int dy)
		{
			// Shifts every node returned by getNodes(processElement, true) by dx and dy, together
			// with each exported edge that getEdges returns for that node. No origin mirroring is
			// done, since both flags are false.
			XmlElement currNodeElement;
			XmlNodeList nodes=structure.getNodes(processElement, true);
            if (nodes != null)
            {
                try
                {
                    foreach (XmlElement currentElement in nodes)
                    {
                        {
                            currNodeElement = currentElement;
                            structure.translateNodeCoords(currNodeElement, dx, dy, false, false);
                            XmlNodeList edgeNodes = structure.getEdges(currNodeElement);
                            if (edgeNodes != null)
                            {
                                foreach(XmlElement currentEgdeElement in edgeNodes)
                                {
                                    if (structure.getNodeShouldExport(currentEgdeElement))
                                    {
                                        structure.translateEdgeCoords(currentEgdeElement, dx, dy, false, false);
                                    }
                                }
                            }//if edgeNodes
                        }//loop over nodes
                    }//loop over nodes
                }// try getting the node element
                catch (VelteviaException bex)
                {
                    bex.TraceError();
                    throw bex;
                }
                catch (Exception ex)
                {
                    VelteviaException err = new VelteviaException(ex);
                    err.ProcessError();
                    throw err;
                }
            }
		}//method

		/// <summary>
		/// Refreshes all cached Visio handles from vsoApplication. Everything that reads
		/// TheCurrentDoc, TheActivePage or the page collection depends on this having run first.
		/// </summary>
		public virtual void SetVars( Visio.Application vsoApplication, Structure structure)
		{
			TheApplication = vsoApplication;
			this.DocCollection = TheApplication.Documents;
			this.TheCurrentDoc = TheApplication.ActiveDocument;
			this.PageCollection = TheCurrentDoc.Pages;
			TheActivePage = TheApplication.ActivePage;
			this.CurrentVisioPageName = TheActivePage.Name;
            // The original import document is looked up by the current document's ID. When one
            // exists, a namespace manager is built over its name table, with the pf prefix bound
            // to the XPDL 2.0 namespace.
            XmlDocument importedFile = ExportContext.GetOriginalImportDocument(this.TheCurrentDocID.ToString());

            if (importedFile != null)
            {
                m_xmlNamespaceMgr = new XmlNamespaceManager(importedFile.NameTable);
                m_xmlNamespaceMgr.AddNamespace("pf", "http://www.wfmc.org/2004/XPDL2.0alpha");
            }
		}//end method


        /// <summary>
        /// given names of files to saveas and others like it, call method to have open file dialog
        /// and save file name passed back
        /// </summary>
        /// <param name="Filter"></param>
        /// <param name="DefaultExt"></param>
        /// <param name="title"></param>
        /// <param name="sInitialDirectory"></param>
        /// <param name="illegalChar"></param>
        /// <returns></returns>
        public virtual string chooseExportFileName(string Filter,  string DefaultExt,string title, string sInitialDirectory,
            string illegalChar)
        {
            // Returns the path from Utilities.GetSaveFileName, always with the title Save As.
            // OpenFile treats an empty result as a cancelled dialog.
            string saveAsFileName="";
            saveAsFileName = Utilities.GetSaveFileName(Filter, DefaultExt, "Save As", sInitialDirectory);
            return saveAsFileName;
        }//end method

		/// <summary>
		/// called to create file with no extended ATTS or other stuff; just default what GetSaveFileName() dialog
		/// returned
		/// </summary>
		/// <param name="Filter"></param>
		/// <param name="DefaultExt"></param>
		/// <param name="Encoding"></param>
		/// <returns></returns>
		protected bool OpenFile( string Filter, string DefaultExt, string Encoding)
		{
            // The dialog starts in My Documents, or in the last export folder when
            // RememberPrevLocation is on and that folder still exists. The remembered folder is
            // updated as soon as a name is chosen, before the file is opened.
            string sInitialDirectory= Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) ;
            //if told to do so go to point where last successfully exported file existed
            if( this.VelteviaContext.RememberPrevLocation && VelteviaContext.PreviousExportLocation.Length > 0 && Directory.Exists(VelteviaContext.PreviousExportLocation))
                sInitialDirectory = VelteviaContext.PreviousExportLocation;
            string iSavefileName = "";
            iSavefileName = chooseExportFileName(Filter, DefaultExt, "Save As", sInitialDirectory, " ");
            if( this.VelteviaContext.RememberPrevLocation && iSavefileName.Length > 0 )
                VelteviaContext.PreviousExportLocation = Path.GetDirectoryName(iSavefileName);

            // The chosen name is stored both here and in VelteviaContext.CurrentExportFile, which
            // CloseFile and DeleteExportedFile use for deletion.
            if (iSavefileName != "")
            {
                mFileName = iSavefileName;
                VelteviaContext.CurrentExportFile = iSavefileName;

                try
                {
                    // The writer depends on the vendor. XML and MSWord get no writer here, and RTF
                    // gets a StreamWriter that overwrites. Every other vendor gets an indented
                    // XmlTextWriter: UTF-8 when WriteUTF8File is set, with or without a byte-order
                    // mark according to CK_Write3ByteOrderMark, and ASCII otherwise.
                    if( VelteviaContext.CurrentVendor != "XML" && VelteviaContext.CurrentVendor != "MSWord" )
                    {
                        if ( VelteviaContext.CurrentVendor != "RTF" )
                        {
                            if (this.VendorContext.WriteUTF8File) 
                            {
                                if (this.VendorContext.CK_Write3ByteOrderMark.BooleanValue)
                                    xmlWriter = new XmlTextWriter(iSavefileName, System.Text.Encoding.UTF8);
                                else
                                    xmlWriter = new XmlTextWriter(iSavefileName, new UTF8Encoding(false));
                                xmlWriter.Formatting = Formatting.Indented;
                                // The XML declaration is written raw and names UTF-8 in upper
                                // case. One vendor gets single quotes and all others get double
                                // quotes.
                                if (VelteviaContext.CurrentVendor == "FileNet")
                                    xmlWriter.WriteRaw("<?xml version='1.0' encoding='" + System.Text.Encoding.UTF8.WebName.ToUpper() + "'?>");
                                else
                                    xmlWriter.WriteRaw("<?xml version=\"1.0\" encoding=\"" + System.Text.Encoding.UTF8.WebName.ToUpper() + "\"?>");
                            }
                            else
                            {
                                xmlWriter = new XmlTextWriter(iSavefileName, System.Text.Encoding.ASCII );
                                xmlWriter.Formatting = Formatting.Indented;
                                // In the ASCII branch the declaration's encoding text is the
                                // Encoding argument in upper case, so utf-8 becomes UTF-8.
                                if (VelteviaContext.CurrentVendor == "FileNet")
                                    xmlWriter.WriteRaw("<?xml version='1.0' encoding='" + Encoding.ToUpper() + "'?>");
                                else
                                    xmlWriter.WriteRaw("<?xml version=\"1.0\" encoding=\"" + Encoding.ToUpper() + "\"?>");
                            }
                        }
                        else
                        {
                            textWriter = new StreamWriter( iSavefileName, false );
                        }
                    }
                    // The file name is added to _xeFileInfo, which then goes into the report's
                    // list of exported files. _xeFileInfo must already exist at this point.
                    if (exportReport != null)
                    {
                        XmlElement fileName = XmlHelper.CreateElement(null, _xeFileInfo, TAG_FILE_NAME);
                        XmlHelper.setAttributeValue(fileName, ATT_NAME, iSavefileName);
                        exportReport.ExportedFileNames.Add(_xeFileInfo);
                    }
                }
                catch (UnauthorizedAccessException authEx)
                {
                    // A permission error is shown and returned as false, like a cancel, without
                    // throwing.
                    VelteviaException err = new VelteviaException(authEx,GUILanguage.Instance.GetErrorString(ErrorCode.ErrorOpenOutAuth),
                        GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                    err.ProcessError();
                    return false;//just return null, so no show success
                }
                catch (Exception ex)
                {
                    // Any other failure closes a writer that was already created, shows the error,
                    // and rethrows with the file name appended; writeFileOut's catch block handles
                    // it.
                    if( null != this.xmlWriter )
                        CloseFile(false );
                    VelteviaException err = new VelteviaException(ex, GUILanguage.Instance.GetErrorString(ErrorCode.ErrorOpenOutFile),
                        GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                    err.ProcessError();
                    string addString = GUILanguage.Instance.BuildErrorString(ErrorCode.ErrorOpenOutFile, ex);
                    throw new Exception(addString + iSavefileName, ex);
                }
                return true;
            }//in case user selects no file
            // Reached only when no name was chosen. The report display is turned off and false is
            // returned.
            VelteviaContext.ShowReport = false;
            return false;
        }//end method	
		/// <summary>
		/// called to open a folder for output directory
		/// </summary>
		/// <returns></returns>
		protected bool OpenFolder()
		{
			// Lets the user pick an output folder for the CSV vendor, and the chosen folder
			// becomes mFileName. It does not update PreviousExportLocation or CurrentExportFile.
			try
			{
                string sInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (VelteviaContext.RememberPrevLocation && VelteviaContext.PreviousExportLocation.Length > 0 && Directory.Exists(VelteviaContext.PreviousExportLocation))
                    sInitialDirectory = VelteviaContext.PreviousExportLocation;
                FolderBrowserDialog saveFolderDialog = new FolderBrowserDialog();
                saveFolderDialog.SelectedPath = sInitialDirectory;
                if (saveFolderDialog.ShowDialog() == DialogResult.OK)
                {
                    mFileName = saveFolderDialog.SelectedPath;
                    return true;
                }//end if
			}
            catch (UnauthorizedAccessException authEx)
            {
                VelteviaException err = new VelteviaException(authEx, GUILanguage.Instance.GetErrorString(ErrorCode.ErrorOpenOutAuth),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                err.ProcessError();
                return false;//just return null, so no show success
            }
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex, GUILanguage.Instance.GetErrorString(ErrorCode.ErrorOpenOutFile),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				err.ProcessError();
				throw err;  
			}
            // A cancelled dialog ends here with the report display turned off.
            VelteviaContext.ShowReport = false;
            return false;
		}//end method

		//CloseFile
		protected void CloseFile( bool shoulddelete )
		{
			//after file written; ffollowing vendors call methods to write closing stuff in their file
			if( null != xmlWriter )
			{
                // Both writers are flushed and closed, but the fields are not cleared. The
                // deletion uses CurrentExportFile, the last path OpenFile chose, and any failure
                // there is wrapped and thrown.
                if (this.VendorContext.WriteUTF8File)
                {
                    xmlWriter.Flush();
                }
                else
                { 
                    xmlWriter.Flush();
                }
				xmlWriter.Close();
			}

			if( null != textWriter )
			{
				textWriter.Flush();
				textWriter.Close();
			}
			
			try
			{
				// Delete the created xpdl if user clicked no or if there are shapes that failed to export.
				if( shoulddelete )
					File.Delete( VelteviaContext.CurrentExportFile );
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
                err.ProcessError();
                throw err; 
			}
		}//end close file

		protected void DeleteExportedFile()
		{
			try
			{
				// Deletes CurrentExportFile only when Utilities.CheckForFile finds it. Errors are
				// rethrown as VelteviaException.
				if( Utilities.CheckForFile( VelteviaContext.CurrentExportFile, false ) )
					File.Delete( VelteviaContext.CurrentExportFile );
			}
			catch( VelteviaException bex )
			{
				bex.TraceError();
				throw bex;
			}
			catch( Exception ex )
			{
				VelteviaException err = new VelteviaException( ex );
				err.ProcessError();
				throw err;
			}
		}


        /// <summary>
        /// used to determine sides for connection to start and end 
        /// </summary>
        /// <param name="edgeElement">edge that you want to compute side</param>
        /// <param name="structure">structure we are dealing with</param>
        /// <param name="fromSide">side for from node</param>
        /// <param name="toSide">side for to node</param>
        protected void GetConnectionSides( XmlElement edgeElement,Structure structure,
            out string fromSide, out string toSide )
        {
            // Chooses the side codes a connector leaves its source from and enters its target on.
            // ShapeBase.HorizontalLink decides whether the link is treated as horizontal or
            // vertical.
            try
            {
                fromSide = "";
                toSide = "";

                // The test uses the pixel corner positions of both end nodes, not their centres,
                // both for the horizontal check and for the comparison.
                int fromX = structure.getNodeXPixelCornerPos(structure.getEdgeFromNode( edgeElement ));
                int fromY = structure.getNodeYPixelCornerPos(structure.getEdgeFromNode( edgeElement ));
                int toX = structure.getNodeXPixelCornerPos(structure.getEdgeToNode( edgeElement ));
                int toY = structure.getNodeYPixelCornerPos(structure.getEdgeToNode( edgeElement ));
                bool horizontalLink = TelveBex.Partner.Shapes.ShapeBase.HorizontalLink( fromX,  fromY,  toX, toY );
                if( horizontalLink )
                {
                    // The side codes match getSide: 0 top, 1 right, 2 bottom, 3 left. A horizontal
                    // link from a node at x 500 to one at x 100 leaves its source at side 3 and
                    // enters its target at side 1. A vertical link whose source has the smaller Y
                    // leaves at side 2 and enters at side 0.
                    if(fromX > toX)
                    {
                        fromSide = "3";
                        toSide = "1";
                    }
                    else
                    {
                        fromSide = "1";
                        toSide = "3";
                    }
                    
                }//end if
                else
                {
                    if( fromY > toY )
                    {
                        fromSide = "0";
                        toSide = "2";
                    }
                    else
                    {
                        fromSide = "2";
                        toSide = "0";
                    }
                }//end else
            }//
            catch( VelteviaException bex )
            {
                bex.TraceError();
                throw bex;
            }
            catch( Exception ex )
            {
                VelteviaException err = new VelteviaException( ex );
                err.ProcessError();
                throw err;  
            }

        }//end method

        /// <summary>
        /// A protected utilty command used to convert the Visio numeric side
        /// designation to one understood by tools like TIBCO Staffware
        /// </summary>
        /// <param name="Side">side as understood by Visio</param>
        /// <returns>side as understood by Output tool</returns>
        protected string getSide( string Side )
        {
            // Any code other than 0 to 3, including null, gives top.
            string output = "top";
            switch( Side )
            {
                case( "0" ):
                    output="top";
                    break;
                case("1"):
                    output="right";
                    break;
                case("2"):
                    output="bottom";
                    break;
                case("3"):
                    output="left";
                    break;
            }
            return output;
        }//end method


        //the following methods are common to BPM Notations so avaialble at top level by all tools
		
        /// <summary>
        /// prints info about exporter, which vendor; its just in a XML comment, unneeded for processing
        /// </summary>
        protected virtual void WriteCreatedByInfo()
        {
            try
            {
                // Writes an XML comment from the localized msgCreatedBy format, filled with the
                // company and version strings. It needs xmlWriter to be open.
                string copyRStr = GUILanguage.Instance.GetMessageString("msgCreatedBy");
                xmlWriter.WriteComment(string.Format(copyRStr, VelteviaContext.GetCompanyString, VelteviaContext.GetVersionString));
            }//end try
            catch(VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch(Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;  
            }
        }//end method
		/// <summary>
		/// default extended attr block used in process	
		/// </summary>
		protected void WriteVelteviaInfo()
		{
			// Writes System, Creator and FormatVersion entries. Creator is the localized product
			// name, a space and the version string.
			string sSystem;
			string sCreator;
			int iVelteviaXpdlVersion;

			// OEM builds give the vendor name as System; other builds give the company string.
			if(GUIContext.OEMVersion)
				sSystem = VendorContext.Vendor;
			else
				sSystem = VelteviaContext.GetCompanyString.ToString();
			
			/* { localization of strings begin } */
			string sName = GUILanguage.Instance.GetMessageString("ProductName");
			sCreator = sName + " " + VelteviaContext.GetVersionString.ToString();
			iVelteviaXpdlVersion = 2;
			/* { localization of strings end } */
			
			xmlWriter.WriteStartElement("ExtendedAttributes");
			// The ExtendedAttributes element opened above is left open after the three entries.
			// Further ExtendedAttribute entries, such as the one from WriteExportDateFormat, can
			// follow, and the caller has to close the element.
			xmlWriter.WriteStartElement("ExtendedAttribute");
			xmlWriter.WriteAttributeString("Name","System");
			xmlWriter.WriteAttributeString("Value",sSystem);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("ExtendedAttribute");
			xmlWriter.WriteAttributeString("Name","Creator");
			xmlWriter.WriteAttributeString("Value",sCreator);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("ExtendedAttribute");
			xmlWriter.WriteAttributeString("Name","FormatVersion");
			xmlWriter.WriteAttributeString("Value",iVelteviaXpdlVersion.ToString());
			xmlWriter.WriteEndElement();

		}//end method
        
        /// <summary>
        /// Hook for the package start. writeFileOut calls it once per file with the package ID of
        /// the first written process.
        /// </summary>
        protected virtual void WriteBeginPackage(Structure structure, string packageID)
        {
        }//end method
        /// <summary>
        /// The structure overload forwards to the parameterless one, so a subclass can override
        /// either; both are empty here.
        /// </summary>
        protected virtual void WriteEndPackage(Structure structure)
        {
            WriteEndPackage();
        }//end method  
        protected virtual void WriteEndPackage()
		{
		}//end method
        /// <summary>
        /// if proper setting; prompt for package name and description
        /// </summary>
        protected virtual void GetPackageAnnotation(Structure structure)
        {
            try
            {
                // Without XPDLPromptPackageInfo nothing changes, since
                // setfrmPackageInputDialogDefaults(structure) has already written the defaults. On
                // cancel, only the dialog fields are cleaned for XML and the structure keeps the
                // defaults. On OK, the entered name, description and document name go into the
                // processes root and the file summary.
                if (XPDLPromptPackageInfo)
                {
                    //loading dialog for naming current processes before export
                    if (this.frmPackageInputDialog.ShowDialog() != DialogResult.OK)
                        CleanUpfrmPackageInputDialogDefaults();
                    else
                    {
                        if (structure != null)
                        {
                            XmlElement rootElement = structure.getProcessesElement();
                            if (rootElement != null)
                            {
                                structure.setProcessesName(frmPackageInputDialog.PackageName);
                                structure.setProcessesDescription(frmPackageInputDialog.PackageDescription);
                                structure.setExtendedDataValueByName(rootElement, "VisioDocName", frmPackageInputDialog.VisioDocName);
                                SetPackageAnnotationReport(frmPackageInputDialog.PackageName, frmPackageInputDialog.PackageDescription);
                            }
                        }
                    }
                } //XPDL Prompt Process Info
            }//
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
        }//end method
        protected void SetPackageAnnotationReport(string sName, string sDescription)
        {
            // Adds a package child with the name and description to the current file summary.
            // _xeFileInfo must exist first.
            XmlElement processName = XmlHelper.CreateElement(null, _xeFileInfo, TAG_PAKAGE);
            XmlHelper.setAttributeValue(processName, ATT_NAME, sName);
            XmlHelper.setAttributeValue(processName, ATT_DESCRIPTION, sDescription);
        }

        /// <summary>
        /// Fills the package dialog from the document name and the chosen output path in mFileName,
        /// with None as the description. It writes nothing to the structure.
        /// </summary>
        protected virtual void setfrmPackageInputDialogDefaults()
        {
            try
            {
                this.frmPackageInputDialog.VisioDocName = this.TheCurrentDoc.Name;
                this.frmPackageInputDialog.PackageName = GUILanguage.Instance.GetMessageString("Extract") + Utilities.getFileNameOnly(mFileName);
                this.frmPackageInputDialog.PackageDescription = "None";
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
            
        }//end method

        protected virtual void setfrmPackageInputDialogDefaults(Structure structure)
        {
            // The default name is the processes root's extended name attribute, or else the
            // localized Extract text, a space and the document's file name. The default
            // description is the extended description attribute, or else the File Description
            // extended data, which may be null. The defaults are written into the structure at
            // once, so they apply even if no dialog is shown.
            string defName = string.Empty, defDesc = string.Empty;
            try
            {
                XmlElement rootElement = structure.getProcessesElement();
                if (rootElement != null)
                {
                    defName = structure.getExtendedNodeAttribute(rootElement, ATT_NAME);
                    defDesc = structure.getExtendedNodeAttribute(rootElement, ATT_DESCRIPTION);
                }
                this.frmPackageInputDialog.VisioDocName = this.TheCurrentDoc.Name;
                this.frmPackageInputDialog.PackageName = defName.Length > 0 ? defName : GUILanguage.Instance.GetMessageString("Extract") + " " + Utilities.getFileNameOnly(TheCurrentDoc.Name);
                string extData = null;
                extData = structure.getExtendedDataValueByName(structure.getProcessesElement(), "File Description");
                this.frmPackageInputDialog.PackageDescription = defDesc.Length > 0 ? defDesc :extData ;

                XmlElement processElem = structure.getProcessesElement();
                structure.setProcessesName(frmPackageInputDialog.PackageName);
                structure.setProcessesDescription(frmPackageInputDialog.PackageDescription);
                structure.setExtendedDataValueByName(processElem, "VisioDocName", frmPackageInputDialog.VisioDocName);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
        }//end method

        /// <summary>
        /// Only the dialog's fields are passed through CleanUpForXML; nothing is copied to the
        /// structure.
        /// </summary>
        protected void CleanUpfrmPackageInputDialogDefaults()
        {
            try
            {
                frmPackageInputDialog.PackageName = Utilities.CleanUpForXML( frmPackageInputDialog.PackageName );
                frmPackageInputDialog.PackageDescription = Utilities.CleanUpForXML(frmPackageInputDialog.PackageDescription);
            }
            catch(VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch( Exception ex )
            {
                VelteviaException err = new VelteviaException( ex );
                err.ProcessError();
                throw err;  
            }
        }//end method

        /// <summary>
        /// deal with (1) OEM Tool TE Staffware/PEI and (2) and any model set
        /// to import tool like WebSphs etc w/o  regard to OEM Vendors; thus
        /// when one of the cases above, you want to only export process that
        /// are not reference processes ( i.e. contain no nodes in them )
        /// </summary>
        /// <param name="structure"></param>
        /// <param name="processElement"></param>
        /// <returns></returns>
        protected virtual bool CanWriteProcess( Structure structure, XmlElement processElement )
        {
            // The base accepts every process. An override filters in three places in writeFileOut:
            // the naming pass, the writing pass and the search for the next file's first process.
            return true;
        }//end method 

        /// <summary>
        /// Empty hooks around each written process. writeEndProcess takes its arguments in the
        /// opposite order.
        /// </summary>
        protected virtual void WriteBeginProcess(Structure structure, XmlElement processElement)
        {
        }
        protected virtual void writeEndProcess(XmlElement processElement, Structure structure)
        {
        }

        /// <summary>
        /// if proper setting; prompt for process name and description
        /// </summary>
        protected virtual void GetProcessAnnotation(Structure structure, XmlElement processElement)
        {
            
            // The dialog is shown only when DiscontinueProcessHeaderScreen is false and
            // XPDLPromptProcessInfo is true. Cancel cleans only the dialog's description. OK
            // writes the name, description and page name to the process and adds a process entry
            // to the file summary.
            try
            {
                if ( !this.DiscontinueProcessHeaderScreen )
                    if (XPDLPromptProcessInfo)
                    {
                        //loading dialog for naming current processes before export
                        if (this.frmProcessInputDialog.ShowDialog() != DialogResult.OK)
                            CleanUpfrmProcessInputDialogDefaults();
                        else
                        {
                            if (structure != null && processElement != null )
                            {
                                structure.setProcessName(processElement, frmProcessInputDialog.ProcessName);
                                structure.setProcessDescription(processElement, frmProcessInputDialog.ProcessDescription);
                                structure.setExtendedDataValueByName(processElement, "VisioPageName", frmProcessInputDialog.VisioPageName);
                                SetProcessAnnotationReport(frmProcessInputDialog.ProcessName, frmProcessInputDialog.ProcessDescription);
                            }
                        }
                    } //XPDL Prompt Process Info
            }
            catch(VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch( Exception ex)
            {
                VelteviaException err = new VelteviaException( ex);
                err.ProcessError();
                throw err;
            }
        }//end method
        /// <summary>
        /// Adds a process child with the name and description to the current file summary.
        /// _xeFileInfo must exist first.
        /// </summary>
        protected void SetProcessAnnotationReport(string sName, string sDescription)
        {
            XmlElement processName = XmlHelper.CreateElement(null, _xeFileInfo, TAG_PROCESS);
            XmlHelper.setAttributeValue(processName, ATT_NAME, sName);
            XmlHelper.setAttributeValue(processName, ATT_DESCRIPTION, sDescription);
        }

        /// <summary>
        /// Fills the process dialog from the active page, with None as the description, and writes
        /// nothing to the structure.
        /// </summary>
        protected virtual void SetfrmProcessInputDialogDefaults()
        {
            this.frmProcessInputDialog.VisioPageName = this.TheActivePage.Name;
            this.frmProcessInputDialog.ProcessName = this.TheActivePage.Name;
            this.frmProcessInputDialog.ProcessDescription = "None";
        }

        protected virtual void setfrmProcessInputDialogDefaults(Structure structure, XmlElement processElement)
        {
            /* { variables for suggested exported names } */
            XmlNode currentProcessPool;
            // Defaults are read from the process's pool, or from the process itself when it has no
            // pool or only the default container. The page-name field takes the process name
            // already set from the first page. The process name is the pool's name attribute when
            // present, and the description is the description attribute or else the Process
            // Description extended data. All three are written back to the process immediately.
            string defName = string.Empty, defDesc = string.Empty;
            try
            {
                currentProcessPool = structure.getProcessPool(processElement);
                if( null == currentProcessPool || Structure.isDefaultContainer( currentProcessPool ))
                    currentProcessPool = processElement;
                defName = structure.getExtendedNodeAttribute((XmlElement)currentProcessPool, ATT_NAME);
                defDesc = structure.getExtendedNodeAttribute((XmlElement)currentProcessPool, ATT_DESCRIPTION);
                this.frmProcessInputDialog.VisioPageName = structure.getProcessName(processElement);
                this.frmProcessInputDialog.ProcessName = defName.Length == 0 ? structure.getProcessName(processElement) : defName;
                string extData = null;
                extData = structure.getExtendedDataValueByName(processElement, "Process Description");
                this.frmProcessInputDialog.ProcessDescription = defDesc.Length == 0 ? extData : defDesc;
                structure.setProcessName(processElement, frmProcessInputDialog.ProcessName);
                structure.setProcessDescription(processElement, frmProcessInputDialog.ProcessDescription);
                structure.setExtendedDataValueByName(processElement, "VisioPageName", frmProcessInputDialog.VisioPageName);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
        }//end method
      
        protected void CleanUpfrmProcessInputDialogDefaults()
		{
            try
            {
                frmProcessInputDialog.ProcessDescription = Utilities.CleanUpForXML(frmProcessInputDialog.ProcessDescription);

            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
		}//end method

        /// <summary>
        /// done before activities and transitions written in core
        /// but also can be called from writeActivities code in child classes
        /// </summary>
        /// <param name="structure">shape names, desc for each shape needed</param>
        /// <param name="processElement">current Process being written out</param>
        protected virtual void writeDataFields(Structure structure, XmlElement processElement)
        {
        }//end method
        protected virtual void writeDataField( Structure structure, XmlElement xnDataField, int iIDCounter )
		{
		}//end method

        /// <summary>
        /// Writes Implementation, Task, TaskApplication and ActualParameters only when the node has
        /// extended data fields. For activity ID 12, the TaskApplication Id is task12. Each data
        /// field becomes one ActualParameter through writeActualParameters.
        /// </summary>
        protected virtual void writeImplementation(Structure structure, XmlElement nodeElement,
            string sActivityID)
        {
            try
            {
                XmlNodeList dataFieldNodeList = structure.getExtendedDataFieldList(nodeElement);
                if (null != dataFieldNodeList && dataFieldNodeList.Count > 0)
                {
                    xmlWriter.WriteStartElement("Implementation");
                    xmlWriter.WriteStartElement("Task");
                    xmlWriter.WriteStartElement("TaskApplication");
                    xmlWriter.WriteAttributeString("Id", "task" + sActivityID);
                    xmlWriter.WriteStartElement("ActualParameters");
                    writeActualParameters(structure, dataFieldNodeList, null);
                    xmlWriter.WriteEndElement();//actual parameters
                    xmlWriter.WriteEndElement();//task app
                    xmlWriter.WriteEndElement();//task
                    xmlWriter.WriteEndElement();//implementation
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
        }//end method

        /// <summary>
        /// Writes one ActualParameter per data field node, in list order.
        /// </summary>
        protected virtual void writeActualParameters(Structure structure, XmlNodeList xnlDataFields, XmlElement processElem)
        {
            try
            {
                foreach (XmlNode dataFieldNode in xnlDataFields)
                {
                    writeActualParameter(structure, (XmlElement)dataFieldNode, null);
                }//for each data field node
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
        }//end method

        /// <summary>
        /// The parameter text is the field's name attribute, or empty when it has none.
        /// </summary>
        protected virtual void writeActualParameter(Structure structure, XmlElement xeDataField, XmlElement processElem)
        {
            xmlWriter.WriteStartElement("ActualParameter");
            xmlWriter.WriteString(XmlHelper.getAttributeValue(xeDataField, ATT_NAME, string.Empty));
            xmlWriter.WriteEndElement();
        }
        
        /// <summary>
        /// abstract method used to write activities that inherit down to child classes
        /// sets deproperties for actual activty for each BPM vendor notation to get specific
        /// </summary>
        /// <param name="nodeElement">node being written</param>
        /// <param name="processElement">process the node belongs to</param>
        /// <param name="structure">xml representation where we store temporarily</param>
        protected virtual void writeActivity(XmlElement nodeElement,XmlElement processElement, Structure structure)
        {
        }//end write activities

        /// <summary>
        /// Writes the Performer extended data, cut to maxLength by Utilities.shortenString.
        /// </summary>
        protected virtual void writeSubNodePerformer(XmlElement nodeElement,Structure structure,int maxLength)
        {
            string performerValue="";
            performerValue = Utilities.shortenString(structure.getExtendedDataValueByName(nodeElement,"Performer"),maxLength);

            xmlWriter.WriteElementString("Performer", performerValue);
        }

        /// <summary>
        /// this core method is used to to write activities for each BPM vendor notation
        /// </summary>
        /// <param name="processElement">process whose nodes are written</param>
        /// <param name="structure">xml representation where we store temporarily</param>
        protected virtual void writeActivities(XmlElement processElement, Structure structure)
        {
            // Calls writeActivity for every node that getNodes(processElement, true) returns,
            // pools and lanes included. Only the other nodes are counted in TotalShapesExported.
            try
            {
                bool lAddSS = this.VendorContext.CK_ExportAddStartStop.BooleanValue;

                XmlNodeList nodes = structure.getNodes(processElement, true);
                if (null != nodes)
                {
                    XmlElement currentNode = null;
                    bool lLog = this._exportReport != null;
                    foreach (XmlElement currentElement in nodes)
                    {
                        {
                            currentNode = currentElement;
                            if (lLog)
                            {
                                if (!structure.getNodeIsPool(currentNode) && !structure.getNodeIsLane(currentNode))
                                    _exportReport.TotalShapesExported++;

                            }//log enabled
                            writeActivity(currentNode, processElement, structure);
                        }//loop over nodes
                    }//loop over nodes
                }//end if
            }// try getting the node element
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
        }//end method
        /// <summary>
        /// a series of methods executed for each node; some classes may not need it, but may be inherited
        /// by some other non-abstract class like TIBCO Staff DD Class etc
        /// </summary>
        /// <param name="nodeElement"></param>
        /// <param name="structure"></param>
        protected virtual void writeExtendedGraphicsInfo(XmlElement nodeElement, Structure structure)
		{
		}
        /// <summary>
        /// used for extended attributes coming from Visio, extending the node a bit for metadata
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Value"></param>
        protected void writeNodeExtendedAttribute( string Name, string Value )
        {
            // Writes one element named visioExt:ExtendedAttribute, with Name and Value attributes,
            // at the writer's current position.
            xmlWriter.WriteStartElement("visioExt:ExtendedAttribute");
            xmlWriter.WriteAttributeString("Name", Name);
            xmlWriter.WriteAttributeString("Value", Value );
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// method for all nodes graphics info supported by xpdl format
        /// </summary>
        /// <param name="nodeElement"></param>
        /// <param name="structure"></param>
        protected virtual void writeNodeGraphicsInfo(XmlElement nodeElement, Structure structure)
		{
			// Coordinates come from getOriginX and getOriginY using the vendor's shape and sheet
			// origin. ToolId, LaneId (for non-containers) and Page (for non-pools) are attributes,
			// so they are written before any child element. Colours are written as ARGB integers;
			// opaque red gives -65536.
			string laneId =null;
			double xCoord = structure.getOriginX( nodeElement, VendorContext.ShapeOrigin, VendorContext.SheetOrigin );
			double yCoord = structure.getOriginY( nodeElement, VendorContext.ShapeOrigin, VendorContext.SheetOrigin );
            string pageName = structure.getNodePage(nodeElement);

            xmlWriter.WriteStartElement("NodeGraphicsInfos");
            xmlWriter.WriteStartElement("NodeGraphicsInfo");	
			try
			{
                writeToolId();
                if (!structure.getNodeIsContainer( nodeElement ) )
                {
                    laneId = XmlHelper.getLaneId(nodeElement, structure.getProcessesElement());
                    xmlWriter.WriteAttributeString("LaneId", laneId);
                }
                if (!structure.getNodeIsPool( nodeElement ) )
                    xmlWriter.WriteAttributeString("Page", structure.getNodePage( nodeElement ) );

                xmlWriter.WriteAttributeString("Shape", structure.getNodeShape( nodeElement ) );
                xmlWriter.WriteAttributeString("IsVisible", "true");
                xmlWriter.WriteAttributeString("Height", structure.getNodePixelHeight( nodeElement ).ToString() );
                xmlWriter.WriteAttributeString("Width", structure.getNodePixelWidth( nodeElement ).ToString() );
                xmlWriter.WriteAttributeString("BorderColor", structure.getNodeBorderColor( nodeElement ).ToArgb().ToString() );
                //not supported theme color right now; color comes back as black
                Color nodeColor = structure.getNodeFillForeground(nodeElement);
                xmlWriter.WriteAttributeString("FillColor", nodeColor.ToArgb().ToString() );

                xmlWriter.WriteStartElement("Coordinates");
                xmlWriter.WriteAttributeString("XCoordinate",xCoord.ToString());
                xmlWriter.WriteAttributeString("YCoordinate",yCoord.ToString());
                xmlWriter.WriteEndElement();

                // Subclass graphics extensions are written inside NodeGraphicsInfo after
                // Coordinates, before both elements are closed.
                this.writeExtendedGraphicsInfo(nodeElement, structure);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }//end try
            catch(VelteviaException bex)
            {
			    bex.TraceError();
                throw bex;
            }
            catch(Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;  
            }
		}//end method
		
		/// <summary>
		/// should this node be excluded from the export
		/// </summary>
		/// <param name="node"></param>
		/// <param name="structure"></param>
		/// <returns></returns>
		protected virtual bool isThisNodeInExceptionList( XmlElement node, Structure structure )
		{
			// May want to keep a table of nodes that should not get exported
			return false;
		}//end method
        /// <summary>
        /// writes out a single transition for the given edge
        /// </summary>
        /// <param name="edgeElement"></param>
        /// <param name="processElement"></param>
        /// <param name="structure"></param>
        protected virtual void writeTransition( XmlElement edgeElement,XmlElement processElement, Structure structure)
		{
		}//end method

        /// <summary>
        /// Each edge is written once, from its source node's outgoing list. The target comes from
        /// getConnectorToNodeElement, so a subclass can redirect it. The edge is written only when
        /// both ends exist, both are marked for export and neither is in the exception list.
        /// </summary>
        protected virtual void writeTransitions( XmlElement processElement, Structure structure)
		{
			bool lNodeIsInExceptionList = false;
            bool lFromToNodeIsInExceptionList = false;
			try
			{
				XmlNodeList nodes = structure.getNodes(processElement, true);
				if ( null != nodes && nodes.Count > 0 )
				{
					XmlNodeList edgeList;
					XmlElement currentNode = null;	
					XmlElement currentEdge = null;	
                    bool lLog = this._exportReport != null;

					for ( int i = 0; i < nodes.Count; i++ )
					{
						{
							currentNode = (XmlElement)nodes[i]; 
							//get edges going out
							edgeList = structure.getEdgesOut( currentNode );
							if ( edgeList != null )
							{
								foreach( XmlElement currentEdgeElement in edgeList )
								{
									{
										currentEdge = currentEdgeElement;
										
                                        XmlElement toNode = getConnectorToNodeElement( currentEdge, structure);
                                        bool lToNode = currentNode != null && toNode != null;
                                        bool lShould;
                                        lShould = lToNode && structure.getNodeShouldExport( currentNode ) && structure.getNodeShouldExport( toNode );
                                        // An edge that touches an excluded node is logged as not
                                        // exported. An edge dropped for any other reason leaves no
                                        // entry in the report.
                                        lFromToNodeIsInExceptionList = isThisNodeInExceptionList( currentNode, structure) ||
                                            isThisNodeInExceptionList( toNode, structure);
                                        if ( lShould && !lFromToNodeIsInExceptionList )
										{
											if( lLog )
												_exportReport.TotalConnectionsExported++;
											/* { ready to export this so call methods } */
											writeTransition( currentEdge, processElement, structure);
										}
										else if (lFromToNodeIsInExceptionList)
										{                                            
											// log this out with report
											_exportReport.AddConnectionNotExport( structure.getNodeName(currentEdge),
                                                structure.getNodeOriginalName(currentEdge),
                                                enumMessageSeverity.Information,
                                                "This connection is linked to/from a node that can not accept connections.");

										}

									}//loop over edges
								}//loop over edges
							}//end if
						}//loop over nodes
					}//loop over nodes

					
					
				}//end if
			}// try getting the node element
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
		}//end method
		
		/// <summary>
		/// virtual method to write the graphic info for connectors; in this core version its executed once per connector
		/// and its the normal XPDL finish; subclasses may have extended graphic info in here
		/// </summary>
		/// <param name="edgeElement">connector we are looking at</param>
		/// <param name="structure">structure we are dealing with</param>
		protected virtual void writeConnectorGraphicsInfo( XmlElement edgeElement, Structure structure)
		{
			// The start and end pixel Y values are raised by maxHeight, rounded by
			// Convert.ToInt32, when minY from the last translateCoordinates run is below
			// maxHeight. With minY 0 and maxHeight 1.6 each Y grows by 2; with minY 10 nothing
			// changes. Attributes come first, then the start and end Coordinates, then any
			// subclass extension, all inside ConnectorGraphicsInfo.
			try
			{
                string xCoordStr, yCoordStr, xCoordEndStr, yCoordEndStr;

                xCoordStr = structure.getEdgeXPixelStart( edgeElement ).ToString();
                yCoordStr = (structure.getEdgeYPixelStart(edgeElement) + Convert.ToInt32(minY < maxHeight ? maxHeight : 0.0)).ToString();
				xCoordEndStr = structure.getEdgeXPixelEnd( edgeElement ).ToString();
                yCoordEndStr = (structure.getEdgeYPixelEnd(edgeElement) + Convert.ToInt32(minY < maxHeight ? maxHeight : 0.0)).ToString();
				//in the core classes we always do this
                string sPageStr; 
                sPageStr= structure.getNodePage(edgeElement).ToString();
                xmlWriter.WriteStartElement("ConnectorGraphicsInfos");
                xmlWriter.WriteStartElement("ConnectorGraphicsInfo");	

				xmlWriter.WriteAttributeString("FillColor","light blue");
				
				this.writeToolId( );

				xmlWriter.WriteAttributeString("isVisible","true");
                xmlWriter.WriteAttributeString("Page",structure.getNodePage( edgeElement ));
				//start the coords off 
				xmlWriter.WriteStartElement("Coordinates");
				xmlWriter.WriteAttributeString("XCoordinate",xCoordStr);
				xmlWriter.WriteAttributeString("YCoordinate",yCoordStr);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("Coordinates");
				xmlWriter.WriteAttributeString("XCoordinate",xCoordEndStr);
                xmlWriter.WriteAttributeString("YCoordinate", yCoordEndStr );
				xmlWriter.WriteEndElement();
		
				//break here to do extended shape info
				this.writeExtendedGraphicsInfo( edgeElement, structure );

				xmlWriter.WriteEndElement();//close off connector
				xmlWriter.WriteEndElement();//close off connector graphics
            }//end try
            catch(VelteviaException bex)
            {
			    bex.TraceError();
                throw bex;
            }
            catch(Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;  
            }
		}//end method

        /// <summary>
        /// Override point used by writeTransitions; the base returns the edge's recorded target
        /// node.
        /// </summary>
        protected virtual XmlElement getConnectorToNodeElement(XmlElement connectorNode, Structure structure)
        {
            return structure.getEdgeToNode(connectorNode);
        }

		/// <summary>
		/// used to add exporter ToolID info  -
		/// </summary>		
		protected void writeToolId( )
		{
			// Adds the localized ExportToolId as a ToolId attribute, so it must be called while an
			// element's start tag is still open.
			string toolId = null;

			/* { localization of strings begin } */
			toolId = GUILanguage.Instance.GetMessageString("ExportToolId");
			/* { localization of strings end } */

			xmlWriter.WriteAttributeString("ToolId", toolId);
		}//end method

        
		/* { this method is different in child classes } */
        protected virtual void WriteExportDateFormat()
        {
            // Writes one DateFormat ExtendedAttribute from VendorContext. Callers place it inside
            // an open ExtendedAttributes element.
            xmlWriter.WriteStartElement("ExtendedAttribute");
            xmlWriter.WriteAttributeString("Name", "DateFormat");
            xmlWriter.WriteAttributeString("Value", VendorContext.DateFormat);
            xmlWriter.WriteEndElement();
        }
        #endregion Protected Interface

        #region Protected Members
        /// <summary>
        /// Per-page bookkeeping for translateCoordinates, created either once for a single page or
        /// once per page in the range.
        /// </summary>
        private class HelperTranslate
        {
            /// <summary>
            /// pageIndex is the page's offset within the range, or -1 for a single page. Coord
            /// fields run along the stacking axis and OCoord fields across it. The minimums start
            /// at Int32.MaxValue and the maximums at Int32.MinValue, so the first node replaces
            /// both. translVal and translOVal are the shifts applied to nodes. pageWeight and
            /// pageOWeight start as sheet lengths in pixels and become the extent span when an
            /// upper-left sheet is mirrored.
            /// </summary>
            public int pageIndex;
            public int minCoord;
            public int maxCoord;
            public int translVal;
            public int pageWeight;
            public int pageOWeight;
            public int minOCoord;
            public int maxOCoord;
            public int translOVal;
            public HelperTranslate()
            {
                this.pageIndex = -1;

                this.minCoord = Int32.MaxValue;
                this.maxCoord = Int32.MinValue;
                this.minOCoord = Int32.MaxValue;
                this.maxOCoord = Int32.MinValue;
                this.translVal = 0;
                this.pageWeight = 0;
                this.translOVal = 0;
                this.pageOWeight = 0;
            }
            
        }
        #endregion
    }//end class
}//end namespace
