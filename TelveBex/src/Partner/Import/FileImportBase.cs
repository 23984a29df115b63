/*
 * Imports an XML process-definition file into a new Visio drawing in two phases. readFileIn opens
 * the chosen file, loads the data mapping and calls readFile, which runs readPackage and then
 * createVisioShapes. Reading goes through virtual hooks, fills the shared Structure with
 * processes, nodes, edges and containers, and tags each source element with InternalID and
 * impNodeType. Writing drops a master per node, glues connectors between the shapes registered for
 * their ends, writes extended data, sizes the pages and stamps Visio IDs back into the source XML.
 * The current process, active page, shape map and bounding extremes live in fields, so one
 * instance runs these steps in order.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Office.Interop.Visio;
using Visio = Microsoft.Office.Interop.Visio;
using Color = System.Drawing.Color;
using Path = System.IO.Path;

using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Reporting.HTML;
using TelveBex.Engine.Structure;
using TelveBex.Engine.Context;
using TelveBex.Engine.Attributes;
using TelveBex.MappingUI;

using TelveBex.Partner.Shapes;

namespace TelveBex.Partner.Import
{
	/// <summary>
	/// FileImportorBase contains the core functionality for implementing
	/// an importer that uses Microsoft Visio. WfmExporterXPDL2alpha is an
    /// example.
	/// </summary>

    #region FileImportBase Class

    public class FileImportBase
    {
        #region Enums

            /// <summary>
            /// Selects which sheet and attribute set SetShapeExtendedData writes.
            /// </summary>
            public enum enumDocShapes
            {
                /// <summary>
                /// Package and Process both end up on the document sheet through
                /// SetVisioDocumentAttributes and differ in target ID and in how
                /// SetShapeExtendedData writes their attributes, while Shape targets a dropped node
                /// or connector and is the only kind that also gets its parameters written.
                /// </summary>
                Package,
                Process,
                Shape
            }

            /// <summary>
            /// The values start at 1 and match getVisioShapeConnector's edge selection.
            /// </summary>
            private enum VisioConnectionPoints
            {
                /// <summary>
                /// createVisioEdge uses these to move a centre point by half the shape's width or
                /// height toward the chosen side, and getVisioShapeConnector uses them to pick
                /// which coordinate ranks the connection rows.
                /// </summary>
                Left = 1,
                Right,
                Top,
                Bottom
            }

            /// <summary>
            /// Stored as an int in impNodeType. Reordering the members changes how existing data is
            /// read.
            /// </summary>
            public enum enumImpNodeType
            {
                /// <summary>
                /// readProcess stores Activity or ActivityAcSet for nodes and Transition or
                /// TransitionAcSet for edges, readPool stores Pool or Lane, readArtifact stores
                /// Artifact and readAssociation stores Association. AddVisioInfoToOriginal casts
                /// the stored int back and passes it to GetNodePath.
                /// </summary>
                Activity,
                Transition,
                ActivityAcSet,
                TransitionAcSet,
                Association,
                Artifact,
                Pool,
                Lane,
                MessageFlow,
                ActivitySet
            }
            #endregion

        #region FileImportBase - Constructor and Initialization Functions

        /// <summary>
        /// Only the Structure is stored here. The Visio application, document collection and
        /// mapping are bound later by readFileIn, so no Visio member can be used before that call.
        /// </summary>
        public FileImportBase(Structure structure)
        {
            setStructure(structure);
        }

        /// <summary>
        /// Both fields come from the application passed to readFileIn. readPackage later adds the
        /// new document through DocCollection, so this has to run before it.
        /// </summary>
        private void setVars(Microsoft.Office.Interop.Visio.Application vsoApplication)
        {
            TheApplication = vsoApplication;
            DocCollection = TheApplication.Documents;
        }

        /// <summary>
        /// Builds the mapping from the file named in the vendor context. Initialize takes the path
        /// by reference and may change it when repairing invalid mappings is enabled, and a changed
        /// path is written back to the context. A failed Initialize gives null, which readFileIn
        /// then handles.
        /// </summary>
        private DataMapping InitializeDataMapping()
        {
            DataMapping newMapping = null;

            try
            {
                newMapping = new DataMapping();

                string sMapping = VendorContext.MappingInFile;
                bool fixInvalidMappings = (VendorContext.CK_ImportFixMappingErrors.BooleanValue);

                // A false return means the mapping could not be loaded, so null is returned
                // instead of a partly initialised object.
                if (!newMapping.Initialize(ref sMapping, fixInvalidMappings))
                {
                    newMapping = null;
                }
                else
                {
                    // The context setter is called only when Initialize actually changed the path,
                    // for example after it redirected the mapping while repairing it.
                    if (!sMapping.Equals(VendorContext.MappingInFile))
                        VendorContext.MappingInFile = sMapping;
                }
            }
            catch (VelteviaException bex)
            {
                // The same pattern recurs throughout the class: a VelteviaException is traced and
                // rethrown as it is, and any other exception is wrapped, passed through
                // ProcessError and rethrown, so exceptions leaving these catch blocks are
                // VelteviaException.
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }

            return (newMapping);
        }

        private void setStructure(Structure structure)
        {
            // m_structure is the one store that the reading phase fills and the writing phase
            // reads, and _shapeBase is built from it on first use.
            m_structure = structure;
        }

        private void resetCurrents()
        {
            // Clears the per-run cursors so a new import does not start with process, node or edge
            // elements left over from an earlier run on the same instance.
            m_currentProcess = null;
            m_currentNodeElement = null;
            m_currentEdgeElement = null;
        }

        /// <summary>
        /// Returns true to mean "stop": a cancelled dialog, an unreadable file or a missing mapping
        /// all return true. A missing mapping stops only when auto-fix is off.
        /// </summary>
        public virtual bool readFileIn(Microsoft.Office.Interop.Visio.Application vsoApplication)
        {
            // result stays false unless one of the steps below asks the caller to stop.
            bool result = false;

            try
            {
                // Must come first, because OpenFile is followed by readFile and readPackage, which
                // use TheApplication and DocCollection.
                setVars(vsoApplication);
                resetCurrents();

                // m_fileOpenInfo and m_fileExt are protected fields, so a subclass can change the
                // dialog filter and default extension by setting them before this call.
                if (OpenFile(m_fileOpenInfo, m_fileExt, "UTF-8"))
                {
                    _DocMapping = InitializeDataMapping();
                    // With mapping repair enabled, a null mapping does not stop the import; it
                    // continues and the null is handed to m_importShapes and later to _shapeBase.
                    if ((_DocMapping == null) && !VendorContext.CK_ImportFixMappingErrors.BooleanValue)
                    {
                        // Message and title are fetched from the language resources by key, so the
                        // text follows the configured interface language.
                        MessageBox.Show(GUILanguage.Instance.GetMessageString("msgImpMapFileMissing"),
                            GUILanguage.Instance.GetMessageString("titleVelteviaImporter"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Returning true here stops the caller just as a cancelled file dialog
                        // does, and no Visio document has been created yet at this point.
                        result = true;
                        return (result);
                    }
                    
                    // m_importShapes is dereferenced here, so it must already be assigned before
                    // readFileIn runs.
                    m_importShapes.ImportMapping = _DocMapping;
                    m_importShapes.EditType = EditType.Import;

                    // readFile returns false when it completes, so a successful open and parse
                    // lets the caller carry on.
                    result = readFile();
                }
                else
                {
                    // A cancelled dialog, a missing file or a parse error in OpenFile all reach
                    // this branch.
                    result = true; // stop trying
                }
                return (result);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// result is never set to true, so the unique-ID counter is always advanced. The finally
        /// block closes the partial document without prompting when the import failed and partial
        /// deletion is configured.
        /// </summary>
        protected virtual bool readFile()
        {
            bool result = false;
            // The pf prefix is bound after OpenFile, because OpenFile replaces the namespace
            // manager. Subclass XPaths depend on this binding.
            m_xmlNamespaceMgr.AddNamespace("pf", "http://www.wfmc.org/2004/XPDL2.0alpha");
            
            try
            {
                // The flag is raised inside the try and dropped in the finally block, so it is set
                // for exactly the span of reading and drawing, including when an exception leaves
                // the method.
                ExportContext.ImportInProgress = true;
                // A new report for each run. readNode, readEdge and the pool, artifact,
                // association and message-flow readers increment its counters through the
                // importReport property, so it must exist before readPackage starts.
                _importReport = new HtmlImportReport();
                _importReport.ImportedFileName = m_fileName;

                // readPackage creates the document, pages, conversion data and internal structure,
                // and createVisioShapes then draws from that structure, so the two cannot be
                // swapped.
                readPackage();
                createVisioShapes();

                // The imported XML is kept for later export only for the FileNet vendor, and only
                // on success or when partial documents are kept.
                if ((_importReport.SuccesStatus || !VendorContext.CK_ImportDelPartialExp.BooleanValue) && 
                    VelteviaContext.CurrentVendor.Equals("FileNet"))
                {
                    // Stores the parsed and annotated source XML under the new document's ID. By
                    // now createVisioShapes has stamped VisioID and VisioPageID into it.
                    AddImportedDocumentToCollection(); 
                }

                if (!result)
                {
                    // _iShapesCounter grows once per call of readProcess(processNode, nodesPath,
                    // edgesPath), once per dropped node and once per connector placed through a
                    // master or reused shape; its final value is passed to SetUniqueID.
                    VelteviaContext.SetUniqueID(_iShapesCounter);
                }

                return (result);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
            finally
            {
                // Cleared in finally so an exception during the import does not leave the flag
                // raised.
                ExportContext.ImportInProgress = false;
                // SuccesStatus is read from the report that was created near the top of the try
                // block.
                if (!_importReport.SuccesStatus && VendorContext.CK_ImportDelPartialExp.BooleanValue)
                {
                    if (TheCurrentDoc != null)
                    {
                        // AlertResponse is forced to No so Close discards the document without
                        // asking, and is then restored.
                        short iCurrentResponse = (short)Microsoft.Office.Core.MsoAlertResponse.msoAlertResponseNo;
                        // The current setting is saved so it can be put back once Close has
                        // returned.
                        short iCurResponse = TheApplication.AlertResponse;
                        TheApplication.AlertResponse = iCurrentResponse;

                        TheCurrentDoc.Close();

                        TheApplication.AlertResponse = iCurResponse;

                        // The report shows a localized message saying the drawing was deleted in
                        // place of a document name.
                        _importReport.CreateDiagramFileName = GUILanguage.Instance.GetMessageString("msgVisioDocDeleted");
                    }
                }
                else if (TheCurrentDoc != null)
                {
                    // On success, or when partial documents are kept, the report records the Visio
                    // document name.
                    _importReport.CreateDiagramFileName = TheCurrentDoc.Name;
                }
            }
        }

        /// <summary>
        /// Loads the chosen file into m_xmlInputDocument. The reader has XmlResolver set to null,
        /// so no external DTDs or entities are fetched. Returns false on cancel, a missing file or
        /// a parse error, and the error is shown rather than thrown.
        /// </summary>
        protected bool OpenFile(string Filter, string DefaultExt, string Encoding)
        {
            // The dialog starts in the user's Personal (documents) folder by default.
            string initialDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            // The remembered folder is used only when the option is on, the value is not empty and
            // the folder still exists; otherwise the Personal folder stays.
            if (VelteviaContext.RememberPrevLocation &&
                (VelteviaContext.PreviousImportLocation.Length > 0) &&
                Directory.Exists(VelteviaContext.PreviousImportLocation))
            {
                initialDir = VelteviaContext.PreviousImportLocation;
            }

            // An empty string from the dialog is treated below as a cancel.
            string fileName = Utilities.GetOpenFileName(Filter, DefaultExt, "Open", initialDir);

            // The folder is remembered as soon as a name comes back, before the file is checked or
            // parsed, so a file that then fails to load still updates the remembered location.
            if (VelteviaContext.RememberPrevLocation && fileName.Length > 0)
            {
                VelteviaContext.PreviousImportLocation = Path.GetDirectoryName(fileName);
            }

            if (fileName != "")
            {
                // m_fileName and the context's current file are set before parsing, so the report
                // and the context name the chosen file even if loading fails.
                m_fileName = fileName;
                VelteviaContext.CurrentImportFile = fileName;
                bool result = true;

                XmlTextReader reader = null;
                try
                {

                    // A file that does not pass this check makes the method return false without
                    // any dialog raised here.
                    if (Utilities.CheckForFile(m_fileName, false))
                    {
                        reader = new XmlTextReader(m_fileName);
                        // Whitespace-only text nodes are not loaded, so child node lists and
                        // positional XPath used by subclasses see no whitespace text nodes between
                        // elements.
                        reader.WhitespaceHandling = WhitespaceHandling.None;
                        reader.XmlResolver = null;

                        // A new document replaces any earlier one, so each run starts from the
                        // selected file alone.
                        m_xmlInputDocument = new XmlDocument();
                        m_xmlInputDocument.Load(reader);

                        m_xmlNamespaceMgr = new XmlNamespaceManager(m_xmlInputDocument.NameTable);
                    }
                    else
                    {
                        result = false;
                    }
                }
                catch (VelteviaException bex)
                {
                    bex.TraceError();
                }
                catch (System.Exception ex)
                {
                    // Any other exception, including an XmlException from malformed content, is
                    // reported through ProcessError as a cannot-open error, and the method returns
                    // false.
                    VelteviaException exVeltevia = new VelteviaException(ex,
                        (int)VelteviaException.ErrorType.ERR_CANNOT_OPEN,
                        GUILanguage.Instance.GetErrorString(VelteviaException.ErrorType.ERR_CANNOT_OPEN),
                        GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                    exVeltevia.ProcessError();
                    result = false;
                }
                finally
                {
                    // The reader is closed in every case; the XmlDocument already holds the whole
                    // file in memory and does not need it.
                    if (reader != null)
                        reader.Close();
                }
                return result;
            }
            else
                return (false);
        }

        protected virtual void readPackage()
        {
            try
            {
                // Without the BPMN template a blank document is used instead, so later code cannot
                // assume template stencils exist.
                TheCurrentDoc = DocCollection.Add(VelteviaContext.BPMNTemplateFile);
            }
            catch (System.Exception)
            {
                // Documents.Add with an empty string creates a new blank drawing.
                TheCurrentDoc = DocCollection.Add("");
            }

            try
            {
                if (TheCurrentDoc != null)
                {
                    PageCollection = TheCurrentDoc.Pages;
                    // DockedStencils fills _aDockedStencils with the names of the stencils docked
                    // in the active window. getStencilDocument searches this list before it looks
                    // at the cache or opens any stencil file.
                    TheApplication.ActiveWindow.DockedStencils(out _aDockedStencils);
                }

                // Page 1 of the new document starts as the active page, and
                // CreateNecessaryPagesForNewDocument later renames it to the first collected page
                // name.
                TheActivePage = TheCurrentDoc.Pages.get_Item(1);
                // Pixels are read back at the zoom factor the export measures them at.
                TheApplication.ActiveWindow.Zoom = VelteviaContext.ZoomFactor;
                // The Structure takes its conversion data from this page, including DrawingHeight,
                // which is used to flip Y coordinates when shapes are dropped and connectors are
                // placed.
                m_structure.setConversionData(TheActivePage);

                // The parameterless overload does nothing in the base, so the reading itself comes
                // from a subclass override.
                readProcesses();
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// Without an override no process is read, the structure stays empty and the drawing ends
        /// up with no shapes.
        /// </summary>
        protected virtual void readProcesses()
        {
            // empty on purpose
        }
        #endregion

        #region FileImportBase - Reading Functions
        /// <summary>
        /// Pass one creates an internal process per source process and tags the source with its
        /// internal ID. Pass two, after the global package data, preprocesses each process's
        /// shapes. The result is always saved to imported.xml.
        /// </summary>
        protected void readProcesses(string processesPath)
        {
            try
            {
                XmlElement xeCurrentProc;
                // The path is evaluated from the document element with the namespace manager, so
                // it may use the pf prefix bound in readFile.
                XmlNodeList processList = m_xmlInputDocument.DocumentElement.SelectNodes(processesPath, m_xmlNamespaceMgr);
                
                if (processList != null)
                {
                    for (int i = 0; i < processList.Count; i++)
                    {
                        // A fresh internal process is created for each source process and becomes
                        // m_currentProcess, the container that readProcess and readPoolList add
                        // nodes to.
                        m_currentProcess = m_structure.createAndAddProcessElement();
                        xeCurrentProc = (XmlElement)processList[i];

                        // The internal ID can be read right after creation, before anything from
                        // the source process has been copied in.
                        string sInternalID = XmlHelper.getAttributeValue(m_currentProcess, ATT_ID, string.Empty);

                        // InternalID links the source XML back to the internal structure. Later
                        // lookups by original ID rely on it.
                        XmlHelper.setAttributeValue(xeCurrentProc, ATT_INTERNAL_ID, sInternalID); // setting the internal ID

                        // _sProcessName holds the source process's Name attribute only while
                        // readProcess runs, for use by overrides, and is cleared afterwards.
                        _sProcessName = XmlHelper.getAttributeValue(xeCurrentProc, "Name", string.Empty);

                        readProcess(xeCurrentProc); // read the current process

                        _sProcessName = string.Empty;
                    }
                    
                    // Called once, after every process exists in the structure, so data read here
                    // can refer to any of the processes.
                    readPackageGlobalProcessDependent();
                    
                    // The second pass walks the processes held in the structure rather than the
                    // source node list.
                    XmlNodeList xnlProcesses = m_structure.getProcesses();
                    for (int i = 0; i < xnlProcesses.Count; i++)
                    {
                        m_currentProcess = (XmlElement)xnlProcesses[i];
                        // EditType is set to Import again before each preInputProcess call, and
                        // this importer is passed as its second argument.
                        m_importShapes.EditType = EditType.Import;
                        m_importShapes.preInputProcess(m_currentProcess, this);

                        // Text annotations are transformed per process after preprocessing,
                        // through a hook that does nothing in the base.
                        transformTextAnnotations(m_currentProcess, m_structure);
                    }
                }
                
                // The internal structure is written to imported.xml after both passes, whether or
                // not any process matched the path.
                m_structure.saveXML("imported.xml");
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// The one-argument hook does nothing here; the three-argument overload holds the shared
        /// node and edge loop that overrides can call.
        /// </summary>
        protected virtual void readProcess(XmlElement processNode)
        {
            // empty on purpose
        }

        /// <summary>
        /// Nodes are read before edges, so edges can resolve their end nodes. Each source element
        /// gets the InternalID, and each internal element records its impNodeType (the AcSet
        /// variant inside an activity set).
        /// </summary>
        protected void readProcess(XmlElement processNode, string nodesPath, string edgesPath)
        {
            try
            {
                // Read ExtendedData
                readExtendedProcessDataFields(processNode);

                // An empty nodesPath skips node reading, and an empty edgesPath below skips edge
                // reading, so one call can read just one of the two kinds.
                if (!nodesPath.Equals(string.Empty))
                {
                    XmlNodeList nodeList = processNode.SelectNodes(nodesPath, m_xmlNamespaceMgr);
                    
                    if (nodeList != null)
                    {
                        for (int i = 0; i < nodeList.Count; i++)
                        {
                            // Each source node gets a new internal node in m_currentProcess. A
                            // null result skips that source node entirely, and no InternalID is
                            // written to it.
                            m_currentNodeElement = m_structure.createAndAddNodeElement(m_currentProcess);

                            if (m_currentNodeElement != null)
                            {
                                // createVisioNode drops only flagged nodes, and createVisioNodes
                                // clears the flag after each drop attempt.
                                m_structure.setNodeShouldExport(m_currentNodeElement, true); // va a ser exportado?

                                enumImpNodeType impNodeType = enumImpNodeType.Activity;

                                // m_currentSubProcess is non-null while an activity set is being
                                // read; the node is then tied to that set and typed ActivityAcSet
                                // instead of Activity.
                                if (m_currentSubProcess != null)
                                {
                                    m_structure.setNodeSubProcess(m_currentNodeElement, m_currentSubProcess);
                                    impNodeType = enumImpNodeType.ActivityAcSet;
                                }
                                
                                // readNode fills the internal node from the source element, with
                                // m_currentNodeElement as the target an override writes to.
                                readNode((XmlElement)nodeList[i]);
                                
                                // The internal ID is read only after readNode has run.
                                string sInternalID = XmlHelper.getAttributeValue(m_currentNodeElement, ATT_ID, string.Empty);

                                XmlHelper.setAttributeValue(nodeList[i], ATT_INTERNAL_ID, sInternalID); // setting the internal ID

                                // Stored as an int. AddVisioInfoToOriginal reads it back with -1
                                // as the default, so an element without this attribute is never
                                // stamped with Visio IDs.
                                XmlHelper.setAttributeValue(m_currentNodeElement, IMP_NODE_TYPE, (int)impNodeType);
                            }
                        }
                    }
                }

                if (!edgesPath.Equals(string.Empty))
                {
                    XmlNodeList edgeList = processNode.SelectNodes(edgesPath, m_xmlNamespaceMgr);
                    
                    if (edgeList != null)
                    {
                        for (int i = 0; i < edgeList.Count; i++)
                        {
                            // createEdge builds an edge that is not yet part of any process;
                            // addEdgeElement below attaches it to m_currentProcess.
                            m_currentEdgeElement = m_structure.createEdge();
                            if (m_currentEdgeElement != null)
                            {
                                // The same export flag as for nodes. createVisioEdge clears it as
                                // its first step, before any drawing.
                                m_structure.setNodeShouldExport(m_currentEdgeElement, true); // va a ser exportado?

                                enumImpNodeType impNodeType = enumImpNodeType.Transition;

                                // Inside an activity set the edge is tied to the set and typed
                                // TransitionAcSet.
                                if (m_currentSubProcess != null)
                                {
                                    m_structure.setNodeSubProcess(m_currentEdgeElement, m_currentSubProcess);
                                    impNodeType = enumImpNodeType.TransitionAcSet;
                                }

                                // The edge is added before readEdge so the subclass can fill it in
                                // place.
                                m_structure.addEdgeElement(m_currentProcess, m_currentEdgeElement);
                                readEdge((XmlElement)edgeList[i]);

                                string sInternalID = XmlHelper.getAttributeValue(m_currentEdgeElement, ATT_ID, string.Empty);

                                XmlHelper.setAttributeValue(edgeList[i], ATT_INTERNAL_ID, sInternalID); // setting the internal ID

                                XmlHelper.setAttributeValue(m_currentEdgeElement, IMP_NODE_TYPE, (int)impNodeType);
                            }
                        }
                    }
                }

                // Incremented once per call, after every node and edge of the process, so the
                // shape counter also counts processes read.
                _iShapesCounter++;
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// Only counts the element. An override that does not call the base leaves TotalShapesFound
        /// unchanged.
        /// </summary>
        protected virtual void readNode(XmlElement nodeNode)
        {
            if (importReport != null)
                importReport.TotalShapesFound++;
        }

        /// <summary>
        /// Only counts the element. An override that does not call the base leaves
        /// TotalConnectionsFound unchanged.
        /// </summary>
        protected virtual void readEdge(XmlElement edgeNode)
        {
            if (importReport != null)
                importReport.TotalConnectionsFound++;
        }

        /// <summary>
        /// Does nothing in the base.
        /// </summary>
        protected virtual void readPools(XmlElement processNode, string sProcessID)
        {
            // empty on purpose
        }

        /// <summary>
        /// The first argument is the internal element and the second the source element: the source
        /// gets the InternalID and the internal element gets the type. Any sBPMNType other than
        /// "Pool" is typed Lane.
        /// </summary>
        protected virtual void readPool(XmlElement currentContainerNode, XmlElement poolElement, string sBPMNType)
        {
            if ((poolElement != null) && (currentContainerNode != null))
            {
                string sInternalID = XmlHelper.getAttributeValue(currentContainerNode, ATT_ID, String.Empty);
                XmlHelper.setAttributeValue(poolElement, ATT_INTERNAL_ID, sInternalID);

                XmlHelper.setAttributeValue(currentContainerNode, IMP_NODE_TYPE, sBPMNType.Equals("Pool") ? (int)enumImpNodeType.Pool : (int)enumImpNodeType.Lane);
            }
            // The shape count rises even when either element is null and nothing was linked.
            if (importReport != null) importReport.TotalShapesFound++;
        }

        /// <summary>
        /// Pools and lanes are created only under BPMN validation or for FileNet. A default
        /// container creates no pool element and marks the process as default, but its lanes are
        /// still read.
        /// </summary>
        protected virtual void readPoolList(XmlNodeList poolNodes)
        {
            try
            {
                if (poolNodes != null)
                {
                    // Unless BPMN validation is on or the current vendor is the one named here, no
                    // pools or lanes are created at all and the process keeps no container nodes.
                    if (GuiContext.BPMN_Validation || (VelteviaContext.CurrentVendor == "FileNet"))
                    {
                        XmlElement xeCurrentPool, xeCurrentPoolElement;

                        // creating pools
                        for (int i = 0; i < poolNodes.Count; i++)
                        {
                            xeCurrentPool = (XmlElement)poolNodes[i];
                            // The default-container test is made on the source pool node, not on
                            // an internal element.
                            if (!Structure.isDefaultContainer(poolNodes[i]))
                            {
                                xeCurrentPoolElement = m_structure.createAndAddNodeElement(m_currentProcess);
                                // _currentPoolElement points at the internal pool while the pool
                                // and its lanes are read; for a default container it is null, and
                                // it is cleared after the lanes.
                                _currentPoolElement = xeCurrentPoolElement;
                                readPool(xeCurrentPoolElement, xeCurrentPool, "Pool");
                                // Set once any real pool is created. SetShapeExtendedData uses it
                                // to decide whether Process shapes are named after the process.
                                _bExistPoolsInDoc = true;
                            }
                            else
                            {
                                // A default container becomes a flag on the process instead of a
                                // node, so it is never dropped as a shape.
                                TelveBex.Engine.Structure.Structure.setProcessIsDefault(m_currentProcess);
                            }

                            // Lanes come from the subclass hook; the base returns null, so no
                            // lanes are read without an override.
                            XmlNodeList laneList = getLaneList(xeCurrentPool);

                            if (laneList != null)
                            {
                                for (int j = 0; j < laneList.Count; j++)
                                {
                                    if (!Structure.isDefaultContainer(laneList[j]))
                                    {
                                        XmlElement xeCurrentLane = (XmlElement)laneList[j];
                                        // Each non-default lane becomes its own node in the
                                        // process, added beside its pool rather than under it.
                                        xeCurrentPoolElement = m_structure.createAndAddNodeElement(m_currentProcess);
                                        readPool(xeCurrentPoolElement, xeCurrentLane, "Lane");
                                    }
                                }
                            }

                            _currentPoolElement = null;
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        protected virtual XmlNodeList getLaneList(XmlElement poolElemn)
        {
            return (null);
        }

        /// <summary>
        /// As in readPool, the first argument is the internal element and the second the source:
        /// the source gets the InternalID and the internal element the Artifact type.
        /// </summary>
        protected virtual void readArtifact(XmlElement xeCurrentArtifact, XmlElement artifact)
        {
            // common behaviour (at least for now)

            string sInternalID = XmlHelper.getAttributeValue(xeCurrentArtifact, ATT_ID, string.Empty);

            XmlHelper.setAttributeValue(artifact, ATT_INTERNAL_ID, sInternalID); // setting the internal ID

            XmlHelper.setAttributeValue(xeCurrentArtifact, IMP_NODE_TYPE, (int)enumImpNodeType.Artifact);

            if (importReport != null) 
                importReport.TotalShapesFound++;
        }

        /// <summary>
        /// Same linking as readArtifact, typed Association and counted as a connection. The base
        /// returns null, so a caller that uses the result gets nothing from here.
        /// </summary>
        protected virtual XmlElement readAssociation(XmlElement xeCurrentAssociation, XmlElement association)
        {
            // common behaviour (at least for now)

            string sInternalID = XmlHelper.getAttributeValue(xeCurrentAssociation, ATT_ID, string.Empty);

            XmlHelper.setAttributeValue(association, ATT_INTERNAL_ID, sInternalID); // setting the internal ID

            XmlHelper.setAttributeValue(xeCurrentAssociation, IMP_NODE_TYPE, (int)enumImpNodeType.Association);
            
            if (importReport != null) 
                importReport.TotalConnectionsFound++;

            return (null);
        }

        /// <summary>
        /// Only counts a connection; no internal element is created or typed here, so no
        /// impNodeType is written for it by the base.
        /// </summary>
        protected virtual XmlElement readMessageFlow(XmlElement messageFlow)
        {
            // common behaviour (at least for now)

            if (importReport != null) 
                importReport.TotalConnectionsFound++;

            return (null);
        }
        #endregion

        #region FileImportBase - Package Reading Functions
        /// <summary>
        /// Rewrites ActivitySetId extended data to the page name of the set's first node. Sets with
        /// no nodes or no page keep their IDs.
        /// </summary>
        private void ReplaceActivitySetIdByPageName(XmlNode xnProcessNode)
        {
            try
            {
                // The activity sets of this process, each with its own ID and optional
                // ActivitySetId.
                XmlNodeList xnlListOfSubprocess = m_structure.getSubProcesses((XmlElement)xnProcessNode);

                if (xnlListOfSubprocess != null)
                {
                    for (int j = 0; j < xnlListOfSubprocess.Count; j++)
                    {
                        string sSubProcessID = XmlHelper.getAttributeValue(xnlListOfSubprocess[j], ATT_ID, String.Empty);
                        string sActivitySetId = XmlHelper.getAttributeValue(xnlListOfSubprocess[j], "ActivitySetId", String.Empty);
                        // Selects internal nodes of this process whose subprocess attribute equals
                        // the set's ID.
                        string nodesBySubprocesPath = "./nodes/node[@subprocess='" + sSubProcessID + "']";

                        // Only the first matching node is used; its page stands for the whole set.
                        XmlNode xnAnyNode = xnProcessNode.SelectSingleNode(nodesBySubprocesPath);
                        if (xnAnyNode != null)
                        {
                            // A set without an ActivitySetId has no values to rewrite, so it keeps
                            // no page either.
                            if (sActivitySetId.Length > 0)
                            {
                                string sPageName = m_structure.getNodePage((XmlElement)xnAnyNode);
                                
                                // A node without a page leaves the set and its references
                                // untouched.
                                if (sPageName.Length > 0)
                                {
                                    // The page is recorded on the set element as well, so later
                                    // steps can find the set's page directly.
                                    XmlHelper.setAttributeValue(xnlListOfSubprocess[j], "page", sPageName); // asigno el page al subProceso

                                    // Matches every node of the process whose ActivitySetId
                                    // extended data equals the set's value. For example, a set
                                    // with ActivitySetId "AS1" whose first node is on page
                                    // "Review" turns each such value "AS1" into "Review".
                                    string xPathOriginalActivitySetData = "./nodes/node/extended/data[@name='ActivitySetId' and @value='" + sActivitySetId + "']";
                                    XmlNodeList xnlListOfOriginalActivitySetData = xnProcessNode.SelectNodes(xPathOriginalActivitySetData);

                                    if ((xnlListOfOriginalActivitySetData != null) && (xnlListOfOriginalActivitySetData.Count > 0))
                                    {
                                        IEnumerator fnie = xnlListOfOriginalActivitySetData.GetEnumerator();
                                        // Each matched data element has its value attribute
                                        // overwritten in place.
                                        while (fnie.MoveNext())
                                        {
                                            XmlNode xnAux = (System.Xml.XmlNode)fnie.Current;
                                            // replace!!!
                                            XmlHelper.setAttributeValue(xnAux, "value", sPageName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// The document is registered under the new drawing's ID as a string, and the stored XML
        /// already carries the VisioID and VisioPageID stamps written during drawing.
        /// </summary>
        private void AddImportedDocumentToCollection()
        {
            ExportContext.AddImportedFileToCollection(m_xmlInputDocument, TheCurrentDoc.ID.ToString());
        }

        /// <summary>
        /// Called once from readProcesses after the first pass over processes; does nothing in the
        /// base.
        /// </summary>
        protected virtual void readPackageGlobalProcessDependent()
        {
            // empty on purpose
        }

        /// <summary>
        /// Called at the start of the three-argument readProcess, before any node or edge; does
        /// nothing in the base.
        /// </summary>
        protected virtual void readExtendedProcessDataFields(XmlElement processNode)
        {
            // empty on purpose
        }

        /// <summary>
        /// Called for each process in the second pass of readProcesses, after preInputProcess; does
        /// nothing in the base.
        /// </summary>
        protected virtual void transformTextAnnotations(XmlElement xeProcess, Structure objStructure)
        {
            // empty on purpose
        }

        /// <summary>
        /// Subflow references are rewritten to the referenced process name. The original ID is kept
        /// in subFlowId, and references to unknown processes stay as they are.
        /// </summary>
        private void ReplaceSubFlowIdByPageName(XmlNode xnProcessNode)
        {
            try
            {
                // getSubFlowReferences selects the subflow reference entries in this process;
                // finding none means there is nothing to rewrite.
                XmlNodeList xnlExtendedAttrSubflowIdData = Structure.getSubFlowReferences(xnProcessNode);
                if ((xnlExtendedAttrSubflowIdData == null) || (xnlExtendedAttrSubflowIdData.Count == 0)) return;

                string sSubflowId;
                IEnumerator fnie = xnlExtendedAttrSubflowIdData.GetEnumerator();
                while (fnie.MoveNext())
                {
                    XmlNode xnAux = (System.Xml.XmlNode)fnie.Current;
                    sSubflowId = XmlHelper.getAttributeValue(xnAux, "value", String.Empty);
                    if (sSubflowId.Length > 0)
                    {
                        // The value is taken as the original process ID and looked up among the
                        // internal processes.
                        XmlElement xeProcess = m_structure.getProcessElementByOriginalID(sSubflowId);
                        string sProcessName = m_structure.getProcessName(xeProcess);
                        // Only a resolved, non-empty process name replaces the value.
                        if (sProcessName.Length > 0)
                        {
                            XmlHelper.setAttributeValue(xnAux, "value", sProcessName);
                            // For example, a value "P7" for a process named "Billing" becomes
                            // "Billing", with "P7" kept in subFlowId.
                            XmlHelper.setAttributeValue(xnAux, "subFlowId", sSubflowId);
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// An override returns true to request the pool pass in createVisioShapes, which consults
        /// it only when there is more than one process.
        /// </summary>
        protected virtual bool ProcessPools(XmlNodeList processList)
        {
            return (false);
        }

        /// <summary>
        /// Receives all processes before any shape is dropped; does nothing in the base.
        /// </summary>
        protected virtual void ProcessConnectors(XmlNodeList processList)
        {
            // empty on purpose
        }

        protected virtual void readNodeExtendedAttributes(XmlNodeList extendedAttributes, XmlNode destInternalNode)
        {
            // A null list or target makes the call do nothing.
            if ((extendedAttributes == null) || (destInternalNode == null)) return;

            string sAttName;
            string sAttValue;

            IEnumerator fnie = extendedAttributes.GetEnumerator();
            while (fnie.MoveNext())
            {
                XmlNode xnAux = (System.Xml.XmlNode)fnie.Current;
                // Each source element's "Name" and "Value" attributes, capitalised as written, are
                // copied as extended data on the internal node; a missing attribute is stored as
                // an empty string.
                sAttName = XmlHelper.getAttributeValue(xnAux, "Name", string.Empty);
                sAttValue = XmlHelper.getAttributeValue(xnAux, "Value", string.Empty);
                m_structure.setExtendedDataValueByName((XmlElement)destInternalNode, sAttName, sAttValue);
            }
        }

        #endregion

        #region FileImportBase - Visio Writing Functions
        /// <summary>
        /// Builds the diagram in order: document attributes, pages, connectors hook, then per
        /// process its nodes, edges, process attributes and each activity set. Pools, second-pass
        /// message flows, page size and layout follow. Nodes must precede edges because edges look
        /// shapes up in m_addedVisioShapes.
        /// </summary>
        private void createVisioShapes()
        {
            // Shapes from an earlier run on this instance are removed from the map, so edges can
            // only glue to shapes of this drawing.
            m_addedVisioShapes.Clear();

            try
            {
                // creating the stencil map element and original process element
                m_stencilMap = m_structure.createProcessElement();

                // processing main processes
                XmlNodeList xnlProcessesList = m_structure.getProcesses();
                
                // Package-level attributes go on the document sheet before any process is drawn.
                SetVisioDocumentAttributes(enumDocShapes.Package, m_structure.getProcessesElement());
                // Pages are created before the loop, because createVisioNode selects each node's
                // page by name and get_Item throws on a name that does not exist.
                CreateNecessaryPagesForNewDocument(xnlProcessesList);
                // ProcessConnectors runs before any shape exists, so subclasses can only prepare
                // data here.
                ProcessConnectors(xnlProcessesList);

                // One iteration per process: page substitutions, main nodes, main edges, process
                // attributes, then each activity set.
                for (int i = 0; i < xnlProcessesList.Count; i++)
                {
                    m_currentProcess = (XmlElement)xnlProcessesList[i];

                    // Page names must be substituted before shapes are dropped, so the
                    // activity-set and subflow values written to shapes show page and process
                    // names.
                    ReplaceActivitySetIdByPageName(m_currentProcess);
                    ReplaceSubFlowIdByPageName(m_currentProcess);

                    // Main-process nodes come before their edges, so both ends are registered in
                    // m_addedVisioShapes. An edge to a node of a later process finds no shape yet;
                    // message flows among these are retried in the second connector pass.
                    createVisioNodes(m_structure.getNodesMainProcess(m_currentProcess));
                    createVisioEdges(m_structure.getEdgesListMainProcess(m_currentProcess));

                    // Process attributes go onto the document sheet after the process's shapes
                    // exist.
                    SetVisioDocumentAttributes(enumDocShapes.Process, m_currentProcess);

                    XmlNodeList xnlListOfSubprocess = m_structure.getSubProcesses(m_currentProcess);
                    if (xnlListOfSubprocess != null)
                    {
                        for (int j = 0; j < xnlListOfSubprocess.Count; j++)
                        {
                            // While m_currentSubProcess is set, createVisioNodes skips
                            // SetVisioProcessID, so only a main-process node fixes the process
                            // page.
                            m_currentSubProcess = (XmlElement)xnlListOfSubprocess[j];
                            createVisioNodes(m_structure.getNodesBySubProcess(m_currentSubProcess));
                            createVisioEdges(m_structure.getEdgesListBySubProcess(m_currentSubProcess));

                            // The group carries IsActivitySet "true" and OwnerProcessId set to the
                            // owning process name, both at index 0 under the process information
                            // target.
                            AttributesHelper.XmlGroupAttributesData gadData = new AttributesHelper.XmlGroupAttributesData();

                            AttributesHelper.SetProcessAttribute(gadData, "IsActivitySet", "true", 0, VendorContext.ProcessInformationID);
                            AttributesHelper.SetProcessAttribute(gadData, "OwnerProcessId", m_structure.getProcessName(m_currentProcess), 0, VendorContext.ProcessInformationID);
                            
                            // The helper writes to the active page's page sheet and is keyed by
                            // that page's ID.
                            AttributesHelper attribsHelper = new AttributesHelper(TheActivePage.PageSheet, AttributeEditType.Process, TheActivePage.ID.ToString());
                            attribsHelper.UpdateProcessAttributes(gadData);

                            // Activity-set attributes go to whichever page was active last. That
                            // depends on the last shape dropped for the set.
                            AddVisioInfoToOriginal(m_currentSubProcess, "", TheActivePage.ID, "", "", TheActivePage.ID);

                        }
                        // Cleared so later nodes are not treated as belonging to an activity set.
                        m_currentSubProcess = null;
                    }
                }

                // A single process never takes the pool pass. bSetVisioProcId is false so the
                // process page IDs from the first pass stay as they are.
                if ((xnlProcessesList.Count > 1) && (ProcessPools(xnlProcessesList)))
                {
                    for (int i = 0; i < xnlProcessesList.Count; i++)
                    {
                        m_currentProcess = (XmlElement)xnlProcessesList[i];
                        // The first pass cleared every node's export flag, so this pass drops only
                        // nodes whose flag has been set again since then; every other node is
                        // reported as not imported.
                        createVisioNodes(m_structure.getNodesMainProcess(m_currentProcess), false);
                    }
                }

                // The second pass visits every edge, but only those marked for export again do any
                // work. _bSecondConnectorsProcessing stops the pass from being queued again.
                if (_bProcessConnectorsTwice)
                {
                    // Set before the loop, so createVisioEdge neither queues flows again nor
                    // reports edges already drawn as not imported.
                    _bSecondConnectorsProcessing = true;
                    for (int i = 0; i < xnlProcessesList.Count; i++)
                    {
                        m_currentProcess = (XmlElement)xnlProcessesList[i];
                        // Uses getEdgesList rather than getEdgesListMainProcess for each process.
                        createVisioEdges(m_structure.getEdgesList(m_currentProcess));
                    }
                }

                // Runs after every drop, since it relies on the bounding extremes collected by
                // createVisioNode.
                SetPagesDimensions();
                // Layout hook, run last on pages that are already sized; does nothing in the base.
                SetPagesLayout();

                try
                {
                    // Activating the first page is cosmetic, so failure is ignored.
                    TheCurrentDoc.Application.ActiveWindow.Page = TheCurrentDoc.Pages.get_Item(1);
                }
                catch{}
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// Collects distinct page names in process order, then subprocesses. The first name renames
        /// the template's existing page and the rest are added. No pages are touched when no node
        /// has a page.
        /// </summary>
        private void CreateNecessaryPagesForNewDocument(XmlNodeList xnlProcessesList)
        {
            // alPages keeps names in first-seen order, which decides which name renames page 1.
            ArrayList alPages = new ArrayList();
            // Advances once per process and once per activity set and is passed to
            // ProcessNodeListPageName.
            int iProcessCounter = 1;
            XmlNode xnProcess;
            XmlNodeList xnlNodeList;
            
            for (int i = 0; i < xnlProcessesList.Count; i++)
            {
                xnProcess = xnlProcessesList[i];
                xnlNodeList = m_structure.getNodesMainProcess((XmlElement)xnProcess);
                ProcessNodeListPageName(xnlNodeList, alPages, iProcessCounter);
                iProcessCounter++;

                XmlNodeList xnlListOfSubprocess = m_structure.getSubProcesses((XmlElement)xnProcess);

                if (xnlListOfSubprocess != null)
                {
                    for (int j = 0; j < xnlListOfSubprocess.Count; j++)
                    {
                        xnlNodeList = m_structure.getNodesBySubProcess((XmlElement)xnlListOfSubprocess[j]);
                        ProcessNodeListPageName(xnlNodeList, alPages, iProcessCounter);
                        iProcessCounter++;
                    }
                }
            }

            // For example, names "Main" then "Sub" rename page 1 to "Main" and add one page named
            // "Sub", so the document ends with two pages.
            if (alPages.Count > 0)
            {
                int iPageCount = 1;
                foreach (string sPageName in alPages)
                {
                    Page nvPage; 
                    if (iPageCount == 1)
                    {
                        TheCurrentDoc.Pages.get_Item(iPageCount).Name = sPageName;
                    }
                    else
                    {
                        // Pages.Add appends a new page, which is then renamed.
                        nvPage = TheCurrentDoc.Pages.Add();
                        nvPage.Name = sPageName;
                    }
                    iPageCount++;
                }
            }
        }

        /// <summary>
        /// Pools are skipped. A node without a page borrows one from its neighbours, and that page
        /// is stored on the node so the later drop uses the same page.
        /// </summary>
        private void ProcessNodeListPageName(XmlNodeList xnlNodeList, ArrayList alPages, int iProcessCounter)
        {
            // Walks every node of the list, main-process or activity-set alike.
            IEnumerator fnie = xnlNodeList.GetEnumerator();
            string sPageToSelect = String.Empty;
            while (fnie.MoveNext())
            {
                XmlNode xnAux = (System.Xml.XmlNode)fnie.Current;

                // Pools are skipped here because createVisioNode works out their page when they
                // are dropped.
                if (!m_structure.getNodeIsPool((XmlElement)xnAux))
                {
                    sPageToSelect = m_structure.getNodePage((XmlElement) xnAux);
                    if (sPageToSelect.Length == 0)
                    {
                        // The borrowed page is written to the node so createVisioNode drops it on
                        // that same page; an empty result leaves the node with no page.
                        sPageToSelect = Structure.getNodePageFromNeighborhood(xnAux, true);
                        m_structure.setNodePage((XmlElement)xnAux, sPageToSelect);
                    }

                    // Duplicates are found with string equality, so names that differ only in case
                    // become separate pages.
                    if ((sPageToSelect.Length > 0) && (!alPages.Contains(sPageToSelect)))
                    {
                        alPages.Add(sPageToSelect);
                    }
                }
            }            
        }

        private void createVisioNodes(XmlNodeList nodeList)
        {
            // The default call records the process page after the first main-process node.
            createVisioNodes(nodeList, true);
        }

        /// <summary>
        /// The process Visio ID is recorded right after the first node of a main process is
        /// dropped, because that fixes TheActivePage. Each node is then cleared from export so a
        /// later pass does not drop it twice.
        /// </summary>
        private void createVisioNodes(XmlNodeList nodeList, bool bSetVisioProcId)
        {
            try
            {
                // Nodes are dropped in list order, which is the order the page IDs and the shape
                // counter follow.
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlElement current = (XmlElement)nodeList[i];
                    createVisioNode(current);
                    
                    if (bSetVisioProcId)
                        if ((m_currentSubProcess == null) && (i == 0))
                        {
                            // TheActivePage is the page last made active, which is the first
                            // node's page when its drop succeeded; that page ID goes to the source
                            // process.
                            SetVisioProcessID(m_currentProcess);
                            // The first node was dropped before its process knew its page, so it
                            // is marked in the original again now that the page is set.
                            if (m_structure.getNodeVisioId(current) > 0)
                                AddVisioInfoToOriginal(current, "Activity", m_structure.getNodeVisioId(current), "", TheActivePage.Name, TheActivePage.ID);
                        }

                    // The flag is cleared whether or not the drop succeeded, so a failed node is
                    // not tried again unless its flag is set again.
                    m_structure.setNodeShouldExport(current, false);
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        private void createVisioNode(XmlElement nodeElement)
        {
            // 0 means the node was dropped; each failure branch sets a code that the report block
            // at the end turns into a message.
            int iError = 0;
            // Receives the resolved stencil path, which is appended to the not-mapped message.
            string sStencil = null;

            try
            {
                // An unflagged node gets code 3.
                if (m_structure.getNodeShouldExport(nodeElement))
                {
                    string stencilName = m_structure.getNodeStencil(nodeElement);

                    // An empty stencil name gives code 2.
                    if (!stencilName.Equals(string.Empty))
                    {
                        // A stencil that cannot be found or opened gives code 4.
                        Document stencil = getStencilDocument(stencilName, out sStencil);

                        if (stencil != null)
                        {
                            // The stored shape name is the universal master name, translated
                            // below.
                            string shapeName = m_structure.getNodeShape(nodeElement);
                            string sPageName = m_structure.getNodePage(nodeElement);

                            // Pools may have no page of their own, so they get a fallback.
                            if (m_structure.getNodeIsPool(nodeElement))
                            {
                                sPageName = m_structure.getNodePage(nodeElement);
                                if (sPageName.Length == 0)
                                {
                                    string sPoolNode = "nodes/node[not(@BPMNType = 'Pool')]";
                                    // A pool without a page takes the page of the first non-pool
                                    // node in its process. With no such node the pool is skipped
                                    // without a report entry.
                                    XmlElement xePool = (XmlElement)nodeElement.ParentNode.ParentNode;
                                    // Two levels above the node is the element that holds its
                                    // nodes list, and the XPath runs from there.
                                    if (xePool.SelectSingleNode(sPoolNode) == null) return;
                                    
                                    XmlElement xeFirstNode = (XmlElement)xePool.SelectSingleNode(sPoolNode);
                                    sPageName = m_structure.getNodePage(xeFirstNode);
                                }
                            }

                            string name = null;
                            Master master = null;
                            // Stencil shape names are stored universally (NameU), so they are
                            // translated to the local master name before get_Item.
                            if ((!shapeName.Equals(string.Empty)) && (stencil.Masters != null) && getMasterName_fromMasterNameU(stencil.Masters, shapeName, out name))
                            {
                                // A universal name not present on the stencil leaves master null,
                                // which gives code 1.
                                master = stencil.Masters.get_Item(name);
                            }

                            if (master != null)
                            {
                                double centerXPos, centerYPos;
                                // Original centre coordinates are used when both are stored.
                                // Otherwise the internal Y is flipped with DrawingHeight, because
                                // Visio's origin is bottom-left.
                                if (!(m_structure.getNodeXOriginalCenterPos(nodeElement, out centerXPos) && m_structure.getNodeYOriginalCenterPos(nodeElement, out centerYPos)))
                                {
                                    centerXPos = m_structure.getNodeXCenterPos(nodeElement);
                                    centerYPos = (m_structure.conversionData.DrawingHeight - m_structure.getNodeYCenterPos(nodeElement));
                                }

                                // Each node is dropped on the page named by its page attribute. An
                                // empty name or one that no longer matches makes get_Item throw,
                                // and the whole import aborts.
                                TheActivePage = TheCurrentDoc.Pages.get_Item(sPageName);
                                // Drop places the master's pin at the given point on the named
                                // page.
                                Visio.Shape auxShape = TheActivePage.Drop(master, centerXPos, centerYPos);

                                // The Visio ID and page are written back so edges and reports can
                                // locate the shape later.
                                m_structure.setNodeVisioId(nodeElement, auxShape.ID);
                                try
                                {
                                    // NameID can fail for some shapes; the tool ID is then left
                                    // unset.
                                    m_structure.setNodeToolID(nodeElement, auxShape.NameID);
                                }
                                catch{}
                                // The page name is stored again after the drop, so edges compare
                                // the page the shape really landed on.
                                m_structure.setNodePage(nodeElement, TheActivePage.Name);
                                // The master's UniqueID is kept on the node alongside the Visio
                                // ID.
                                m_structure.setNodeMasterUniqueID(nodeElement, master.UniqueID);

                                // Nodes flagged to go back are sent behind the other shapes on the
                                // page.
                                if (Structure.getNodeSentBack(nodeElement))
                                {
                                    auxShape.SendToBack();
                                }

                                // A positive stored size overrides the master's size. Otherwise
                                // the master's size is saved back so edge routing has real
                                // dimensions.
                                double height = m_structure.getNodeHeight(nodeElement);

                                if (height > 0)
                                {
                                    try
                                    {
                                        // If the cell cannot be written the master's height stays
                                        // on the shape, while the structure keeps the stored
                                        // height.
                                        auxShape.get_Cells("Height").ResultIU = height;
                                    }
                                    catch{}
                                }
                                else
                                {
                                    m_structure.setNodeHeight(nodeElement, auxShape.get_Cells("Height").ResultIU);
                                }

                                double width = m_structure.getNodeWidth(nodeElement);
                                if (width > 0)
                                {
                                    try
                                    {
                                        auxShape.get_Cells("Width").ResultIU = width;
                                    }
                                    catch{}
                                }
                                else
                                {
                                    m_structure.setNodeWidth(nodeElement, auxShape.get_Cells("Width").ResultIU);
                                }

                                // Registers the dropped shape under the internal node id.
                                // createVisioEdge looks up both ends here, so nodes must be
                                // created before their edges.
                                m_addedVisioShapes[m_structure.getNodeID(nodeElement)] = auxShape;

                                // Stamps the source element with VisioID and VisioPageID;
                                // "Activity" is passed to GetNodePath as the node type.
                                AddVisioInfoToOriginal(nodeElement, "Activity", auxShape.ID, "", TheActivePage.Name, TheActivePage.ID);

                                // Nodes flagged as text-less keep the master's own text.
                                if (!m_structure.getNoTextShape(nodeElement))
                                {

                                    string sText;
                                    // Text annotations show their text, and every other node shows
                                    // its name.
                                    if (Structure.getNodeBPMNType(nodeElement).Equals("Text Annotation"))
                                    {
                                        sText = m_structure.getNodeText(nodeElement);
                                    }
                                    else
                                    {
                                        sText = m_structure.getNodeName(nodeElement);
                                    }

                                    // updating node name
                                    try
                                    {
                                        Visio.Shapes subShapes = auxShape.Shapes;
                                        IDSheetShapes.SetShapeText(auxShape, sText);
                                    }
                                    catch{}
                                }

                                // Foreground is applied only when a palette number is stored. The
                                // colour is then remapped to this document's palette, and -1 means
                                // no match.
                                if (!m_structure.getNodeFillForeground(nodeElement).Equals(Color.Empty))
                                {
                                    // A palette number of -1 skips the foreground colour entirely.
                                    int foregroundNumber = m_structure.getNodeFillForegroundNumber(nodeElement);
                                    if (foregroundNumber != -1)
                                    {
                                        // The stored colour is matched against the active page's
                                        // document colours; -1 means no entry matches.
                                        foregroundNumber = m_structure.fromSystemToVisioColor(m_structure.getNodeFillForeground(nodeElement), TheActivePage);
                                        if (foregroundNumber != -1)
                                        {
                                            SetFillForeground(auxShape, foregroundNumber);
                                        }
                                    }
                                }

                                if (!m_structure.getNodeFillBackground(nodeElement).Equals(Color.Empty))
                                {
                                    int backgroundNumber = m_structure.fromSystemToVisioColor(m_structure.getNodeFillBackground(nodeElement), TheActivePage);
                                    if (backgroundNumber != -1)
                                    {
                                        // FillBkgnd receives the matched palette index as a
                                        // number; no match leaves the master's background.
                                        auxShape.get_Cells("FillBkgnd").ResultIU = Convert.ToDouble(backgroundNumber);
                                    }
                                }

                                // Style, size and colour are applied only when a font name is
                                // stored, even if that font is then not found in the document.
                                if (!m_structure.getNodeFontName(nodeElement).Equals(string.Empty))
                                {
                                    int fontID = this.getDocumentFontID(m_structure.getNodeFontName(nodeElement));
                                    if (fontID != -1)
                                    {
                                        // Char.Font takes the 1-based document font index found by
                                        // name.
                                        auxShape.get_Cells("Char.Font").ResultIU = Convert.ToDouble(fontID);
                                    }

                                    if (!m_structure.getNodeFontStyle(nodeElement).Equals(string.Empty))
                                    {
                                        // fromFontToVisioStyle converts the stored style text into
                                        // a Visio style number.
                                        auxShape.get_Cells("Char.Style").ResultIU = Convert.ToDouble(m_structure.fromFontToVisioStyle(m_structure.getNodeFontStyle(nodeElement)));
                                    }
                                    if (!m_structure.getNodeFontSize(nodeElement).Equals(string.Empty))
                                    {
                                        // Font size is stored in points and divided by 72 to give
                                        // inches. For example, 12 pt becomes 0.1667.
                                        auxShape.get_Cells("Char.Size").ResultIU = (Convert.ToDouble(m_structure.getNodeFontSize(nodeElement)) / 72);
                                    }
                                    if (!m_structure.getNodeFontColor(nodeElement).Equals(string.Empty))
                                    {
                                        // The colour name is resolved through getDocumentColorID,
                                        // and -1 leaves Char.Color as it is.
                                        int fontColourID = this.getDocumentColorID(m_structure.getNodeFontColor(nodeElement));
                                        if (fontColourID != -1)
                                        {
                                            auxShape.get_Cells("Char.Color").ResultIU = Convert.ToDouble(fontColourID);
                                        }
                                    }
                                }

                                try
                                {
                                    Master m = auxShape.Master;
                                    // Extended data errors are swallowed, so the shape stays on
                                    // the page with whatever was written before the failure.
                                    SetShapeExtendedData(auxShape, enumDocShapes.Shape, nodeElement);
                                }
                                catch{}				
								
                                if (importReport != null)
                                {
                                    // Containers are exempt from the not-connected report, since
                                    // pools and lanes have no flows.
                                    if (!m_structure.getNodeIsContainer(nodeElement) && !m_structure.isNodeConnected(nodeElement))
                                    {
                                        importReport.AddProcessNodeNotConnected(
                                            m_structure.getProcessName(m_structure.getNodeOwnerProcess(nodeElement)),
                                            m_structure.getNodeName(nodeElement),
                                            m_structure.getNodeOriginalName(nodeElement),
                                            null);
                                    }
                                    
                                    // Cloned nodes are excluded so one source element is not
                                    // counted twice.
                                    if (!Structure.getNodeIsCloned(nodeElement))
                                    {
                                        // Counts each dropped source node once toward the
                                        // transformed total.
                                        importReport.TotalShapesTransformed++;
                                    }
                                }

                                try
                                {
                                    double xPos, yPos, width_temp, height_temp;
                                    // With these flags, x and y are the lower-left corner of the
                                    // upright box and the last two values are its width and
                                    // height, ignoring non-printing geometry.
                                    auxShape.BoundingBox((short)(VisBoundingBoxArgs.visBBoxUprightWH | VisBoundingBoxArgs.visBBoxNoNonPrint), out xPos, out yPos, out width_temp, out height_temp);

                                    // Only the minimum x and y and the maximum width and height
                                    // are tracked, not right edges. The page sizing below
                                    // therefore relies on these approximate extremes.
                                    if (xPos < _dLeft) _dLeft = xPos;
                                    if (width_temp > _dRight) _dRight = width_temp;
                                    if (yPos < _dBottom) _dBottom = yPos;
                                    if (height_temp > _dTop) _dTop = height_temp;
                                }
                                catch { }

                                // A shape whose stored name is "Functional band" gets its PinX
                                // cell set to the value 1 after all other settings.
                                if (m_structure.getNodeShape(nodeElement).Equals("Functional band"))
                                {
                                    if (auxShape.get_SectionExists((short)VisSectionIndices.visSectionObject, (short)VisExistsFlags.visExistsLocally) == 1)
                                    {
                                        auxShape.get_Section((short)VisSectionIndices.visSectionObject);
                                        Int32 nNumRows = auxShape.get_RowCount((short)VisSectionIndices.visSectionObject);
                                    }
                                    Utilities.setVisioShape_CellValue(auxShape, "PinX", "1");
                                }

                                // Counted only for a successful drop.
                                _iShapesCounter++;
                            }
                            else
                            {
                                iError = 1; // map404
                            }
                        }
                        else
                        {
                            iError = 4; // stencil404
                        }
                    }
                    else
                    {
                        iError = 2;
                    }
                }
                else
                {
                    iError = 3;
                }

                // Codes 1, 2 and 4 are reported as not mapped, with the stencil path appended.
                // Code 3 is a node already exported or excluded, and is reported as not imported.
                if ((iError != 0) && (importReport != null))
                {
                    string sErrorType = null;

                    // Code 3 reports the shape name rather than the node name.
                    if (iError == 3)
                    {
                        sErrorType = GUILanguage.Instance.GetMessageString("msgMapNotImp");
                        importReport.AddProcessNodeNotImported(
                            m_structure.getProcessName(m_structure.getNodeOwnerProcess(nodeElement)),
                            m_structure.getNodeShape(nodeElement),
                            m_structure.getNodeOriginalName(nodeElement),
                            sErrorType);
                    }
                    else
                    {
                        if (iError == 1)
                        {
                            sErrorType = GUILanguage.Instance.GetMessageString("msgMapNotFound");
                        }
                        else if (iError == 2)
                        {
                            sErrorType = GUILanguage.Instance.GetMessageString("msgStencilNotFound");
                        }
                        else if (iError == 4)
                        {
                            sErrorType = GUILanguage.Instance.GetMessageString("msgStencilNotLoaded");
                        }

                        // For example, code 4 gives the not-loaded message followed directly by
                        // the resolved stencil path; with code 2 no path was resolved, so the
                        // message stands alone.
                        importReport.AddProcessNodeNotMapped(
                            m_structure.getProcessName(m_structure.getNodeOwnerProcess(nodeElement)),
                            m_structure.getNodeName(nodeElement),
                            m_structure.getNodeOriginalName(nodeElement),
                            sErrorType + sStencil);
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        private void createVisioEdges(XmlNodeList edgeList)
        {
            try
            {
                // Edges are drawn in list order, and an exception from one edge ends the whole
                // loop.
                for (int i = 0; i < edgeList.Count; i++)
                {
                    XmlElement current = (XmlElement)edgeList[i];
                    createVisioEdge(current);
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// Turns one internal edge into a Visio connector. Associations and 1D annotations reuse a
        /// connector that already exists on the annotation shape and glue one end only. Other edges
        /// drop the edge's own master, or fall back to a dynamic connector when no master comes
        /// back. An edge is cleared from export before any work, so a second pass only retries
        /// edges that were marked for export again.
        /// </summary>
        private void createVisioEdge(XmlElement edgeElement)
        {
            bool bIsAssociation = false;
            // true means the connector belongs to the to end and is glued to the from shape, false
            // the reverse; ordinary edges keep the default.
            bool bFrom2To = true;
            // Set when only one end of an existing connector is to be glued, not both.
            bool bIs1DAnnotaction = false;
            XmlElement fromNode, toNode;
            Shape shapeTo, shapeFrom;
            double dHxFrom;
            double dWxFrom;
            double dHxTo;
            double dWxTo;
            // Filled only when a new connector is placed.
            double dX = 0.0;
            double dY = 0.0;
            FileImportBase.VisioConnectionPoints toPoint, fromPoint;

            try
            {
                if (m_structure.getNodeShouldExport(edgeElement))
                {
                    m_structure.setNodeShouldExport(edgeElement, false);

                    // Association ends are looked up by their stored node IDs.
                    if (Structure.getEdgeIsAssociation(edgeElement))
                    {
                        fromNode = m_structure.getNodeById(m_structure.getEdgeFromNodeID(edgeElement));
                        toNode = m_structure.getNodeById(m_structure.getEdgeToNodeID(edgeElement));
                        bIsAssociation = true;

                        // If neither end holds the edge, bFrom2To keeps its default true.
                        if (Structure.getNodeContainsEdge(fromNode))
                        {
                            bFrom2To = false;
                        }
                        else if (Structure.getNodeContainsEdge(toNode))
                        {
                            bFrom2To = true;
                        }
                    }
                    else
                    {
                        fromNode = m_structure.getEdgeFromNode(edgeElement);
                        toNode = m_structure.getEdgeToNode(edgeElement);
                        // A message flow whose to end is not found by getEdgeToNode is looked up
                        // again by its stored to-node ID.
                        if ((toNode == null) && (m_structure.getNodeMappedId(edgeElement).Equals(Constants.MESSAGE_FLOW_ID)))
                        {
                            toNode = m_structure.getNodeById(m_structure.getEdgeToNodeID(edgeElement));
                        }
                    }

                    // Edges with a missing end are reported as not connected.
                    if ((fromNode != null) && (toNode != null))
                    {
                        // SortedList returns null for a missing key, so an end without a dropped
                        // shape gives null instead of throwing.
                        shapeFrom = (Shape)m_addedVisioShapes[m_structure.getNodeID(fromNode)];
                        shapeTo = (Shape)m_addedVisioShapes[m_structure.getNodeID(toNode)];

                        // In the first pass, a message flow whose target shape has not been
                        // dropped yet is marked for export again and queues a second connector
                        // pass. Without this, flows between processes whose targets come later in
                        // the order would be lost.
                        if ((shapeTo == null) && (!_bSecondConnectorsProcessing))
                        {
                            if (m_structure.getNodeMappedId(edgeElement).Equals(Constants.MESSAGE_FLOW_ID))
                            {
                                _bProcessConnectorsTwice = true;
                                m_structure.setNodeShouldExport(edgeElement, true);
                            }
                        }

                        // If either shape is still missing, nothing is drawn or reported here; a
                        // message flow queued again above is retried in the second pass.
                        if ((shapeFrom != null) && (shapeTo != null))
                        {
                            // Both ends must be on the same page. Visio cannot glue across pages,
                            // so such edges are only reported.
                            if (m_structure.getNodePage(fromNode) == m_structure.getNodePage(toNode))
                            {
                                Shape connectorShape = null;

                                // For associations the connector is taken from the shape that owns
                                // the edge.
                                if (bIsAssociation)
                                {
                                    if (!bFrom2To)
                                        connectorShape = IDSheetShapes.GetAssociationConnectorFromShape(shapeFrom);
                                    else
                                        connectorShape = IDSheetShapes.GetAssociationConnectorFromShape(shapeTo);

                                    bIs1DAnnotaction = true;
                                }
                                else if (Structure.getNodeIs1DAnnotation(edgeElement))
                                {
                                    // For a 1D annotation edge the annotation end shape is itself
                                    // the connector. If neither end is a 1D annotation,
                                    // connectorShape stays null and a new connector is created
                                    // below.
                                    if (Structure.getNodeIs1DAnnotation(fromNode))
                                    {
                                        connectorShape = shapeFrom;
                                        bFrom2To = false;
                                    }
                                    else if (Structure.getNodeIs1DAnnotation(toNode))
                                    {
                                        connectorShape = shapeTo;
                                        bFrom2To = true;
                                    }
                                    bIs1DAnnotaction = true;
                                }

                                // Connection points are picked from the centre distance. If the
                                // centres are within half the summed widths horizontally, the
                                // shapes are treated as stacked and use Top/Bottom. If they are
                                // within half the summed heights vertically, they use Left/Right.
                                // Otherwise the connector runs diagonally. For example, widths 1
                                // and 1 with centres 0.8 apart give |0.8| <= 1, so the stacked
                                // branch is used.
                                if (connectorShape == null)
                                {
                                    bIs1DAnnotaction = false;
                                    string sPage = m_structure.getNodePage(fromNode);
                                    // The connector goes on the from node's page, which the
                                    // same-page check guarantees is also the to node's page.
                                    TheActivePage = TheCurrentDoc.Pages.get_Item(sPage);

                                    dX = m_structure.getNodeXCenterPos(fromNode);
                                    // Y is flipped with DrawingHeight as in createVisioNode,
                                    // giving page coordinates.
                                    dY = (m_structure.conversionData.DrawingHeight - m_structure.getNodeYCenterPos(fromNode));
                                    dHxFrom = m_structure.getNodeHeight(fromNode);
                                    dWxFrom = m_structure.getNodeWidth(fromNode);

                                    double dX2 = m_structure.getNodeXCenterPos(toNode);
                                    double dY2 = (m_structure.conversionData.DrawingHeight - m_structure.getNodeYCenterPos(toNode));
                                    dHxTo = m_structure.getNodeHeight(toNode);
                                    dWxTo = m_structure.getNodeWidth(toNode);

                                    //disable Diagonale connection if elements are to close
                                    double x2 = dX - dX2;
                                    double y2 = dY - dY2;

                                    if (Math.Abs(x2) <= (dWxFrom + dWxTo) / 2)
                                    {
                                        if (y2 < 0)
                                        {
                                            fromPoint = FileImportBase.VisioConnectionPoints.Bottom;
                                            toPoint = FileImportBase.VisioConnectionPoints.Top;
                                        }
                                        else
                                        {
                                            fromPoint = FileImportBase.VisioConnectionPoints.Top;
                                            toPoint = FileImportBase.VisioConnectionPoints.Bottom;
                                        }
                                    }
                                    else if (Math.Abs(y2) <= (dHxFrom + dHxTo) / 2)
                                    {
                                        if (x2 < 0)
                                        {
                                            fromPoint = FileImportBase.VisioConnectionPoints.Right;
                                            toPoint = FileImportBase.VisioConnectionPoints.Left;
                                        }
                                        else
                                        {
                                            fromPoint = FileImportBase.VisioConnectionPoints.Left;
                                            toPoint = FileImportBase.VisioConnectionPoints.Right;
                                        }
                                    }
                                    else
                                    {
                                        // For example, from centre (1,2) and to centre (5,6), both
                                        // 1 by 1: |−4| > 1 and |−4| > 1, so this branch runs; 1 <
                                        // 5 gives Right for the from end and 2 < 6 gives Top for
                                        // the to end.
                                        if (dX < dX2)
                                            fromPoint = FileImportBase.VisioConnectionPoints.Right;
                                        else
                                            fromPoint = FileImportBase.VisioConnectionPoints.Left;

                                        if (dY < dY2)
                                            toPoint = FileImportBase.VisioConnectionPoints.Top;
                                        else
                                            toPoint = FileImportBase.VisioConnectionPoints.Bottom;
                                    }

                                    // Moves the from point to the middle of the chosen side; the
                                    // next switch does the same for the to point.
                                    switch (fromPoint)
                                    {
                                        case (FileImportBase.VisioConnectionPoints.Left):
                                            dX -= dWxFrom / 2;
                                            break;
                                        case (FileImportBase.VisioConnectionPoints.Right):
                                            dX += dWxFrom / 2;
                                            break;
                                        case (FileImportBase.VisioConnectionPoints.Top):
                                            dY += dHxFrom / 2;
                                            break;
                                        case (FileImportBase.VisioConnectionPoints.Bottom):
                                            dY -= dHxFrom / 2;
                                            break;
                                    }

                                    switch (toPoint)
                                    {
                                        case (FileImportBase.VisioConnectionPoints.Left):
                                            dX2 -= dWxTo / 2;
                                            break;
                                        case (FileImportBase.VisioConnectionPoints.Right):
                                            dX2 += dWxTo / 2;
                                            break;
                                        case (FileImportBase.VisioConnectionPoints.Top):
                                            dY2 += dHxTo / 2;
                                            break;
                                        case (FileImportBase.VisioConnectionPoints.Bottom):
                                            dY2 -= dHxTo / 2;
                                            break;
                                    }
                                    // The computed dX/dY/dX2/dY2 are not passed here. The shape is
                                    // dropped at 0,0, and gluing below positions it.
                                    connectorShape = CreateVisioShape(edgeElement, 0, 0);
                                }

                                if (connectorShape != null)
                                {
                                    if (bIs1DAnnotaction)
                                    {
                                        // Begin is assumed when the connector has no master.
                                        enumConnectorsEnd unconnectedEmd = enumConnectorsEnd.Begin;
                                        {
                                            if (connectorShape.Master != null)
                                            {
                                                // The master's universal name, with its Visio ID
                                                // number removed, decides which end is glued.
                                                unconnectedEmd = IDSheetShapes.getUnconnectedEndFor1DAnnotation(
                                                    Utilities.remove_VisioIDNumber_from_ShapeName(connectorShape.Master.NameU));
                                            }
                                        }

                                        Cell CellFrom;

                                        // The end chosen above is the one glued here.
                                        if (unconnectedEmd.Equals(enumConnectorsEnd.Begin))
                                        {
                                            CellFrom = connectorShape.get_CellsSRC((short)VisSectionIndices.visSectionObject,
                                                (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.visBeginX);
                                        }
                                        else
                                        {
                                            CellFrom = connectorShape.get_CellsSRC((short)VisSectionIndices.visSectionObject,
                                                (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.visEndX);
                                        }

                                        // The glue index is derived from the relative pin
                                        // positions of the annotation and the shape it points at.
                                        // bFrom2To selects which side owns the connector.
                                        int iGlueCellIndex = GetConnectionPointIndex(bFrom2To ? shapeFrom : shapeTo, bFrom2To ? shapeTo : shapeFrom);
                                        // The first argument of GetConnectionPointIndex is the
                                        // shape glued to, the same shape passed here. The returned
                                        // cell is not kept, and a glue that fails on the shape and
                                        // all its sub-shapes leaves that end loose.
                                        GetGlueCell(CellFrom, bFrom2To ? shapeFrom : shapeTo, iGlueCellIndex);
                                    }
                                    else
                                    {                                        
                                        // A GlueType of 2 makes the connector dynamic so it
                                        // reroutes when glued. It is written only when different,
                                        // to avoid a needless cell write.
                                        if (connectorShape.get_Cells("GlueType").ResultIU != 2)
                                        {
                                            connectorShape.get_Cells("GlueType").ResultIU = 2; // dynamic connector
                                        }

                                        
                                        // BeginX is glued to the from shape and EndX to the to
                                        // shape, so the connector follows the edge's direction.
                                        Cell CellBegin = connectorShape.get_CellsSRC((short)VisSectionIndices.visSectionObject,
                                            (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.visBeginX); 
                                        try
                                        {
                                            // Gluing to PinX glues the whole shape, so Visio
                                            // chooses the connection point. Failures are swallowed
                                            // so one bad glue does not abort the import.
                                            CellBegin.GlueTo(shapeFrom.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX));
                                        }
                                        catch { }

                                        Cell CellEnd = connectorShape.get_CellsSRC((short)VisSectionIndices.visSectionObject,
                                                (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.visEndX); 
                                        try
                                        {
                                            CellEnd.GlueTo(shapeTo.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX));
                                            // Swapping the ends twice leaves the direction
                                            // unchanged but makes Visio recompute the route after
                                            // both ends are glued.
                                            connectorShape.SwapEnds();
                                            connectorShape.SwapEnds();
                                        }
                                        catch { }                                      
                                    }

                                    // The connector's text is the edge name.
                                    IDSheetShapes.SetShapeText(connectorShape, m_structure.getNodeName(edgeElement));
                                
                                    if (importReport != null)
                                    {
                                        // An edge that is not connected in the structure adds a
                                        // not-connected entry, but its connector is still counted
                                        // as transformed.
                                        if (!m_structure.isEdgeConnected(edgeElement))
                                        {
                                            importReport.AddProcessConnectionNotConnected(
                                                m_structure.getProcessName(m_structure.getEdgeOwnerProcess(edgeElement)),
                                                m_structure.getNodeName(edgeElement),
                                                m_structure.getNodeOriginalName(edgeElement),
                                                null);
                                        }
                                        
                                        importReport.TotalConnectionsTransformed++;
                                    }
                                    
                                    // Stamps the source transition with the connector's shape and
                                    // page IDs.
                                    AddVisioInfoToOriginal(edgeElement, "Transition",
                                        connectorShape.ID, connectorShape.NameID, TheActivePage.Name, TheActivePage.ID);

                                    _iShapesCounter++;

                                    // Associations take the mapping and target from the node that
                                    // owns the connector; every other connector takes them from
                                    // the edge itself.
                                    if (bIsAssociation && bIs1DAnnotaction != false)
                                    {
                                        SetTextAnnotationConnectorExtendedData(connectorShape, enumDocShapes.Shape, edgeElement,
                                            bFrom2To ? toNode : fromNode);
                                    }
                                    else
                                    {
                                        SetShapeExtendedData(connectorShape, enumDocShapes.Shape, edgeElement);
                                    }
                                }
                                else if (Utilities.connect2Shapes_withDynamicConnector(TheCurrentDoc, shapeFrom, shapeTo))
                                {
                                    importReport.TotalConnectionsTransformed++;
                                    // The connector just drawn is the page's last shape. It takes the
                                    // edge's name, and its original transition is marked as drawn too,
                                    // so that the export does not copy it back beside the connector.
                                    connectorShape = TheActivePage.Shapes[TheActivePage.Shapes.Count];
                                    IDSheetShapes.SetShapeText(connectorShape, m_structure.getNodeName(edgeElement));
                                    AddVisioInfoToOriginal(edgeElement, "Transition",
                                        connectorShape.ID, connectorShape.NameID, TheActivePage.Name, TheActivePage.ID);
                                }
                                else
                                {
                                    // If the fallback also fails, the edge is reported as not
                                    // mapped.
                                    if (importReport != null)
                                    {
                                        importReport.AddProcessConnectionNotMapped(
                                            m_structure.getProcessName(m_structure.getEdgeOwnerProcess(edgeElement)),
                                            m_structure.getNodeName(edgeElement),
                                            m_structure.getNodeOriginalName(edgeElement),
                                            GUILanguage.Instance.GetMessageString("msgStencilEmpty"));
                                    }
                                }
                            }
                            else
                            {
                                if (importReport != null)
                                {
                                    // Edges between pages go to their own report list with a
                                    // localized reason.
                                    importReport.AddProcessConnectionDiffPages(
                                        m_structure.getProcessName(m_structure.getEdgeOwnerProcess(edgeElement)),
                                        m_structure.getNodeName(edgeElement),
                                        m_structure.getNodeOriginalName(edgeElement),
                                        GUILanguage.Instance.GetMessageString("msgNodesDiffPages"));
                                }
                            }
                        }
                    }
                    else
                    {
                        if (importReport != null)
                        {
                            importReport.AddProcessConnectionNotConnected(
                                m_structure.getProcessName(m_structure.getEdgeOwnerProcess(edgeElement)),
                                m_structure.getNodeName(edgeElement),
                                m_structure.getNodeOriginalName(edgeElement),
                                null);
                        }
                    }
                }
                else
                {
                    // In the second pass, edges drawn in the first pass are skipped without being
                    // reported again.
                    if ((importReport != null) && !_bSecondConnectorsProcessing)
                    {
                        importReport.AddProcessNodeNotImported(
                            m_structure.getProcessName(m_structure.getEdgeOwnerProcess(edgeElement)),
                            m_structure.getNodeName(edgeElement),
                            m_structure.getNodeOriginalName(edgeElement),
                            GUILanguage.Instance.GetMessageString("msgMapNotImp"));
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        private Shape CreateVisioShape(XmlElement nodeElement, double xpos, double ypos)
        {
            // Returns null when the stencil name is empty, the stencil is not found, or the shape
            // name is empty or the dynamic connector's name; createVisioEdge then falls back.
            Shape newShape = null;
            string stencilName = m_structure.getNodeStencil(nodeElement);

            try
            {
                if (!stencilName.Equals(string.Empty))
                {
                    string sNomeSten = stencilName;
                    string sStencil = null;

                    Document stencilDoc = getStencilDocument(sNomeSten, out sStencil);

                    if (stencilDoc != null)
                    {
                        string shapeName = m_structure.getNodeShape(nodeElement);
                        if (!(shapeName.Equals(string.Empty) || shapeName.Equals(DYNAMIC_CONNECTOR)))
                        {
                            // The master is looked up by the stored name directly, without the
                            // universal-name translation used for nodes.
                            Master master = stencilDoc.Masters.get_Item(shapeName);
                            // Dropped on the active page at the given point; gluing moves it
                            // afterwards.
                            newShape = TheActivePage.Drop(master, xpos, ypos);
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }

            return newShape;
        }

        /// <summary>
        /// Picks a Connections.X&lt;n&gt; row on the target from pin positions. A source above
        /// gives 6, below gives 2, and same height gives 4 or 8 depending on whether the source is
        /// right of or left of the target. Shapes at identical pins give 4. A null shape gives the
        /// default 1.
        /// </summary>
        private int GetConnectionPointIndex(Shape oTo, Shape oFrom)
        {
            int iCellIdx = 1;    //center by default
            if ((oFrom != null) && (oTo != null))
            {
                // Each pin is read in internal units and parsed back from its string form.
                double dFromCellValueX = double.Parse(oFrom.get_Cells("PinX").ResultIU.ToString());
                double dFromCellValueY = double.Parse(oFrom.get_Cells("PinY").ResultIU.ToString());
                double dToCellValueX = double.Parse(oTo.get_Cells("PinX").ResultIU.ToString());
                double dToCellValueY = double.Parse(oTo.get_Cells("PinY").ResultIU.ToString());

                // For example, from pin (3,5) and to pin (2,2): 3 ≥ 2 and 5 > 2 give 6; from (1,2)
                // to (4,2): 1 < 4 and equal Y give 8.
                if (dFromCellValueX >= dToCellValueX)
                {
                    if (dFromCellValueY > dToCellValueY)
                    {
                        iCellIdx = 6; //X6 of target shape
                    }
                    else if (dFromCellValueY == dToCellValueY)
                    {
                        iCellIdx = 4; //X4 of target shape
                    }
                    else if (dFromCellValueY < dToCellValueY)
                    {
                        iCellIdx = 2; //X2 of target shape
                    }
                }
                else if (dFromCellValueX < dToCellValueX)
                {
                    if (dFromCellValueY > dToCellValueY)
                    {
                        iCellIdx = 6; //X6 of target shape
                    }
                    else if (dFromCellValueY == dToCellValueY)
                    {
                        iCellIdx = 8; //X8 of target shape
                    }
                    else if (dFromCellValueY < dToCellValueY)
                    {
                        iCellIdx = 2; //X2 of target shape
                    }
                }
            }
            return iCellIdx;
        }

        /// <summary>
        /// Glues to the named connection row on the shape. If that fails, it tries each sub-shape
        /// in order and stops at the first one that accepts. Returns null when none does.
        /// </summary>
        private Cell GetGlueCell(Cell oCellToGlue, Shape oShapeSrc, int iCellIndex)
        {
            Cell glueCell = null;
            // For example, index 6 gives the cell name "Connections.X6".
            string sCellname = "Connections.X" + iCellIndex;

            try
            {
                glueCell = oShapeSrc.get_Cells(sCellname);
                // Fetching or gluing throws when the row is missing or cannot take glue, which
                // sends control to the sub-shape fallback.
                oCellToGlue.GlueTo(glueCell);
            }
            catch
            {
                glueCell = null;
            }

            // Group shapes often carry the connection rows on a sub-shape rather than the group
            // sheet, hence the fallback.
            if (glueCell == null)
            {
                //iterate subshapes
                for (int i = 1; i <= oShapeSrc.Shapes.Count; i++)
                {
                    Shape oShapeTmp = oShapeSrc.Shapes[i];
                    try
                    {
                        glueCell = oShapeTmp.get_Cells(sCellname);
                        oCellToGlue.GlueTo(glueCell);
                    }
                    catch
                    {
                        glueCell = null;
                        continue;
                    }
                    // Reached only after a successful glue, so the first accepting sub-shape wins.
                    break;
                }
            }

            return (glueCell);
        }

        /// <summary>
        /// Walks every second connection row from 1 and keys each X cell by its distance from the
        /// requested edge. SortedList orders the keys ascending, so index 0 is the closest. Equal
        /// distances overwrite each other, so the last row wins. The Top and Bottom cases also
        /// store cellX, not cellY. With no rows the result is null.
        /// </summary>
        private Cell getVisioShapeConnector(Shape shape, FileImportBase.VisioConnectionPoints connectionPoint, double width, double height)
        {
            try
            {
                // The row count of the connection points section bounds the loop.
                int iRows = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
                SortedList sortedCells = new SortedList();

                // Rows 1, 3, 5 and so on are read; row 0 is not.
                for (int i = 1; i < iRows; i += 2)
                {
                    Cell cellX = shape.get_CellsSRC((short)VisSectionIndices.visSectionConnectionPts, (short)i, (short)VisCellIndices.visX);
                    Cell cellY = shape.get_CellsSRC((short)VisSectionIndices.visSectionConnectionPts, (short)i, (short)VisCellIndices.visY);

                    // Positions are read in inches, so width and height should be in inches too.
                    double dPosX = cellX.get_Result("in");
                    double dPosY = cellY.get_Result("in");

                    switch (connectionPoint)
                    {
                        case FileImportBase.VisioConnectionPoints.Left:
                            // For example, Left with X values 0.0, 0.5 and 1.0 gives keys 0.0, 0.5
                            // and 1.0, so the row at X 0.0 is returned.
                            sortedCells[dPosX] = cellX;
                            break;
                        case FileImportBase.VisioConnectionPoints.Right:
                            // The key is the distance from the right edge, so the rightmost row
                            // sorts first.
                            sortedCells[width - dPosX] = cellX;
                            break;
                        case FileImportBase.VisioConnectionPoints.Top:
                            sortedCells[dPosY] = cellX;
                            break;
                        case FileImportBase.VisioConnectionPoints.Bottom:
                            sortedCells[height - dPosY] = cellX;
                            break;
                    }
                }
                return sortedCells.Count == 0 ? null : (Visio.Cell)sortedCells.GetByIndex(0);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// Resolves a stencil name to an open Document. A name ending in ".vsd" is used as a full
        /// path; anything else is prefixed with the first fallback directory. Lookup order is:
        /// docked stencils by file name, then the name cached in m_stencilMap, then opening the
        /// file docked and caching its name. Returns null when none succeeds. A name shorter than
        /// four characters makes Substring throw.
        /// </summary>
        private Document getStencilDocument(string stencil, out string stencilFullPath)
        {
            Document stencilDoc = null;
            string sStencilPath;

            if (stencil.Substring(stencil.Length - ".vsd".Length).Equals(".vsd"))
            {
                sStencilPath = stencil;
            }
            else
            {
                // A bare name is prefixed with the first fallback directory from the language
                // settings.
                sStencilPath = GUILanguage.Instance.GetFirstStencilFallbackDirectory() + stencil;
            }
            stencilFullPath = sStencilPath;

            string sStencilName = string.Empty;
            if (m_stencilMap != null)
            {
                // The stencil map caches the resolved path against the name of the document opened
                // for it.
                sStencilName = m_structure.getExtendedDataValueByName(m_stencilMap, sStencilPath);
            }

            try
            {
                if (_aDockedStencils != null)
                {
                    // Docked stencils are compared by file name only, so a file with the same name
                    // in another folder also matches.
                    string sFileName = Path.GetFileName(sStencilPath);
                    for (int i = 0; i < _aDockedStencils.Length; i++)
                    {
                        string sDockedStencil = _aDockedStencils.GetValue(i).ToString();
                        if (sFileName.Equals(Path.GetFileName(sDockedStencil)))
                        {
                            // The docked entry is used as the key into the application's
                            // documents.
                            stencilDoc = TheApplication.Documents[sDockedStencil];
                            break;
                        }
                    }
                }

                // The cached document name is used only when no docked stencil matched. A failed
                // lookup clears the name so the open-from-disk branch below can run.
                if (!sStencilName.Equals(string.Empty) && (stencilDoc == null))
                {
                    stencilDoc = TheApplication.Documents[sStencilName];
                }
            }
            catch (System.Exception)
            {
                sStencilName = string.Empty;
            }

            try
            {
                // Opens from disk only when no docked stencil matched, no cached name is left and
                // the file exists.
                if (sStencilName.Equals(string.Empty) && (stencilDoc == null) && Utilities.CheckForFile(sStencilPath, false))
                {
                    // The stencil opens docked, and its path→name pair is cached so later nodes on
                    // the same stencil skip the disk.
                    stencilDoc = TheApplication.Documents.OpenEx(sStencilPath, (short)VisOpenSaveArgs.visOpenDocked);
                    sStencilName = stencilDoc.Name;
                    if (m_stencilMap != null)
                    {
                        m_structure.setExtendedDataValueByName(m_stencilMap, sStencilPath, sStencilName);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Open failures are processed but not rethrown, so the method returns null for
                // them.
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
            }

            return stencilDoc;
        }

        private void SetShapeText(Shape oShape, string sText)
        {
            try
            {
                // Tries the shape first; on failure the first 2D sub-shape that accepts the text
                // gets it.
                oShape.Text = sText;
            }
            catch
            {
                try
                {
                    if (oShape.Shapes != null)
                    {
                        foreach (Shape subShape in oShape.Shapes)
                        {
                            // 1D sub-shapes such as connectors inside a group are skipped.
                            if (subShape.OneD == 0)
                            {
                                try
                                {
                                    subShape.Text = sText;
                                    // Stops after the first sub-shape that takes the text.
                                    break;
                                }
                                catch { }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Errors are processed but not rethrown, so the shape may be left without
                    // text.
                    VelteviaException exVeltevia = new VelteviaException(ex);
                    exVeltevia.ProcessError();
                }
            }
        }

        private void SetFillForeground(Shape oShape, int foregroundColour)
        {
            try
            {
                // The palette index is written as a cell value on the shape itself.
                Utilities.setVisioShape_CellValue(oShape, "FillForegnd", foregroundColour.ToString());
                if (oShape.Shapes != null)
                {
                    foreach (Shape subShape in oShape.Shapes)
                    {
                        if (subShape.OneD == 0)
                        {
                            // Recurses through 2D sub-shapes at every depth; 1D sub-shapes keep
                            // their fill.
                            SetFillForeground(subShape, foregroundColour);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are processed but not rethrown, so a partly coloured group is possible.
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
            }
        }

        /// <summary>
        /// Grows each page to fit the bounding extremes gathered while dropping shapes, plus the
        /// margins. Pages are never shrunk. Any negative left or bottom extreme shifts all
        /// unguarded shapes right and up by that amount plus the margin. For example, _dLeft = -2
        /// with a left margin of 0.25 moves each PinX by 2.25.
        /// </summary>
        private void SetPagesDimensions()
        {
            try
            {
                // Zero top or right means no bounding box was recorded, so the pages are left
                // alone.
                if ((_dTop != 0) && (_dRight != 0))
                {
                    // Margins are read in inches to match the extremes.
                    double dRightMargin = TheCurrentDoc.get_RightMargin("inch");
                    double dTopMargin = TheCurrentDoc.get_TopMargin("inch");
                    double dLeftMargin = TheCurrentDoc.get_LeftMargin("inch");
                    double dBottomMargin = TheCurrentDoc.get_BottomMargin("inch");

                    // Every page gets the same extremes, which were gathered across all pages.
                    for (int i = 1; i <= TheCurrentDoc.Pages.Count; i++)
                    {
                        Page page = TheCurrentDoc.Pages.get_Item(i);

                        Cell pageCell = page.PageSheet.get_CellsSRC((short)VisSectionIndices.visSectionObject,
                            (short)VisRowIndices.visRowPage, (short)VisCellIndices.visPageHeight);
                        // For example, _dTop 8, a top margin of 0.25, _dBottom −1 and a bottom
                        // margin of 0.25 give a minimum height of 9.5.
                        double dMinHeight = _dTop + dTopMargin + Math.Abs(_dBottom) + dBottomMargin;
                        if (pageCell.ResultIU < dMinHeight)
                        {
                            pageCell.ResultIU = dMinHeight;
                        }

                        pageCell = page.PageSheet.get_CellsSRC((short)VisSectionIndices.visSectionObject,
                            (short)VisRowIndices.visRowPage, (short)VisCellIndices.visPageWidth);
                        double dMinWidth = _dRight + dRightMargin + Math.Abs(_dLeft) + dLeftMargin;
                        if (pageCell.ResultIU < dMinWidth)
                        {
                            pageCell.ResultIU = dMinWidth;
                        }

                        // The shift is applied on every page when either extreme is negative.
                        if ((_dLeft < 0) || (_dBottom < 0))
                        {
                            double dOffsetX = Math.Abs(_dLeft);
                            double dOffsetY = Math.Abs(_dBottom);

                            // Every top-level shape on the page is moved by the same amount.
                            for (int j = 1; j <= page.Shapes.Count; j++)
                            {
                                Shape pageShape = page.Shapes[j];
                                string sPinXFormula = pageShape.get_Cells("PinX").FormulaU;
                                // Shapes whose PinX formula contains GUARD are skipped, because
                                // writing ResultIU would overwrite the guarded formula.
                                if (sPinXFormula.IndexOf("GUARD") == -1)
                                {
                                    if (_dLeft < 0)
                                    {
                                        Cell pinX = pageShape.get_Cells("PinX");
                                        pinX.ResultIU = pinX.ResultIU + (dOffsetX + dLeftMargin);
                                    }
                                    if (_dBottom < 0)
                                    {
                                        Cell pinY = pageShape.get_Cells("PinY");
                                        pinY.ResultIU = pinY.ResultIU + (dOffsetY + dBottomMargin);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// Maps a universal master name (NameU) to its local name through the parallel arrays from
        /// GetNames/GetNamesU. The same index addresses both. Returns false when NameU is absent.
        /// </summary>
        public static bool getMasterName_fromMasterNameU(Masters masterList, string nameU, out string name)
        {
            bool bRet = false;
            int iPos = -1;
            System.Array names = null;
            System.Array namesU = null;

            // GetNames and GetNamesU fill parallel arrays in the same master order.
            masterList.GetNames(out names);
            masterList.GetNamesU(out namesU);

            name = null;

            // An exact match on the universal name, -1 when absent; for example, namesU ["A","B"]
            // with nameU "B" gives index 1 and the local name at names[1].
            iPos = Array.IndexOf(namesU, nameU);

            // The bounds check keeps the index within the names array.
            if ((0 <= iPos) && (iPos <= names.Length-1)) 
                name = names.GetValue(iPos).ToString();
            if (name != null) 
                bRet = true;

            return bRet;
        }

        /// <summary>
        /// Scans every master and fills htMasterList with UniqueID→Master, including masters after
        /// the match. Hashtable.Add throws on a UniqueID that is already present, so the table must
        /// start empty for each stencil.
        /// </summary>
        public static bool getMasterName_fromMasterUniqueID(Masters masterList, string masterUniqueID, out string name, out string nameU, Hashtable htMasterList)
        {
            bool bRet = false;
            name = nameU = String.Empty;
            Master currMaster;
            string sCurrMasterUniqueID;

            // Masters are indexed from 1, and every master is added even after the match is found.
            for (int i = 1; i <= masterList.Count; i++)
            {
                currMaster = masterList.get_Item(i);
                sCurrMasterUniqueID = currMaster.UniqueID;
                htMasterList.Add(sCurrMasterUniqueID, currMaster);
                if (sCurrMasterUniqueID.Equals(masterUniqueID))
                {
                    name = currMaster.Name;
                    nameU = currMaster.NameU;
                    bRet = true;
                }
            }
            return bRet;
        }

        public static bool getMasterName_fromMasterUniqueID(Hashtable htMasterList, string masterUniqueID, out string name, out string nameU)
        {
            bool bRet = false;
            name = nameU = String.Empty;

            // A hit returns both names from the cached Master.
            if (htMasterList.ContainsKey(masterUniqueID))
            {
                bRet = true;
                Master currMaster = (Master) htMasterList[masterUniqueID];
                name = currMaster.Name;
                nameU = currMaster.NameU;
            }
            return bRet;
        }

        /// <summary>
        /// The master table for each stencil is built once and cached in _htDocStencils under the
        /// resolved stencil path. Later calls read only the cache. A stencil that was not found, or
        /// an empty UniqueID, caches nothing.
        /// </summary>
        public bool CheckMasterShapeByUniqueID(string sDocumentStencil, string sUniqueID, out string visioShape, out string visioShapeU)
        {
            string stencilName;
            string name;
            string nameU;
            Document stencilDoc;
            Master master;

            try
            {
                // The out parameter receives the resolved path, which is the cache key; stencilDoc
                // may be null.
                stencilDoc = getStencilDocument(sDocumentStencil, out stencilName);
                master = null;
                visioShape = visioShapeU = String.Empty;

                // A cached stencil is answered from its table alone.
                if (_htDocStencils.ContainsKey(stencilName))
                {
                    Hashtable htMasterList = (Hashtable) _htDocStencils[stencilName];

                    if (getMasterName_fromMasterUniqueID(htMasterList, sUniqueID, out name, out nameU))
                    {
                        master = (Master) htMasterList[sUniqueID];
                        if (name.Length > 0) visioShape = name;
                        if (nameU.Length > 0) visioShapeU = nameU;
                    }
                }
                else if ((stencilDoc != null) && (!sUniqueID.Equals(String.Empty)) && (stencilDoc.Masters != null))
                {
                    Hashtable htMasterList = new Hashtable();

                    if (getMasterName_fromMasterUniqueID(stencilDoc.Masters, sUniqueID, out name, out nameU, htMasterList))
                    {
                        // The master is fetched by its local name.
                        master = stencilDoc.Masters.get_Item(name);
                        if (name.Length > 0) visioShape = name;
                        if (nameU.Length > 0) visioShapeU = nameU;
                    }
                    // The table is cached whether or not the UniqueID matched, so later calls for
                    // other UniqueIDs on this stencil use it.
                    _htDocStencils.Add(stencilName, htMasterList);
                }
                // true only when a master was found.
                return (master != null);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// stencilDoc can be null when the stencil cannot be resolved. The resulting exception is
        /// wrapped and rethrown.
        /// </summary>
        public bool CheckMasterShape(string sDocumentStencil, string visioShape)
        {
            string stencilName, name;
            Document stencilDoc;
            Master master;

            try
            {
                stencilDoc = getStencilDocument(sDocumentStencil, out stencilName);
                master = null;
                // The universal name is translated to the local name before get_Item.
                if ((!visioShape.Equals(String.Empty)) && (stencilDoc.Masters != null) && getMasterName_fromMasterNameU(stencilDoc.Masters, visioShape, out name))
                {
                    master = stencilDoc.Masters.get_Item(name);
                }
                return (master != null);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// Visio font indexes are 1-based. Returns -1 when the name is absent, and callers then
        /// leave Char.Font unchanged.
        /// </summary>
        private int getDocumentFontID(string fontName)
        {
            int iNumber = -1;

            for (int i = 1; i <= TheCurrentDoc.Fonts.Count; i++)
            {
                // An exact, case-sensitive comparison with each document font's name.
                if (TheCurrentDoc.Fonts.get_Item(i).Name.Equals(fontName))
                {
                    iNumber = i;
                    break;
                }
            }

            return iNumber;
        }

        /// <summary>
        /// Only known colour names resolve. Matching is on exact RGB against the document palette,
        /// indexed from 0. Returns -1 when there is no match.
        /// </summary>
        private int getDocumentColorID(string colorName)
        {
            int iNumber = -1;

            // Only known colour names resolve; an unknown name gives Color.Empty and so -1.
            Color color = Utilities.getKnownColorFromName(colorName);

            if (!color.Equals(Color.Empty))
            {
                for (int i = 0; i < TheCurrentDoc.Colors.Count; i++)
                {
                    Visio.Color visioColor = TheCurrentDoc.Colors[i];
                    // Exact RGB equality is required; a near colour does not match.
                    if (color.R == visioColor.Red && color.G == visioColor.Green && color.B == visioColor.Blue)
                    {
                        iNumber = i;
                        break;
                    }
                }
            }
            return iNumber;
        }

        /// <summary>
        /// The base returns false.
        /// </summary>
        protected virtual bool CreatedByVeltevia()
        {
            return false;
        }

        /// <summary>
        /// Does nothing in the base.
        /// </summary>
        protected virtual void SetPagesLayout()
        {
            // empty on purpose
        }

        private void SetVisioDocumentAttributes(enumDocShapes enumShapeType, XmlElement xeProcElement)
        {
            Shape docSheetShape = null;

            string sDocDescription = string.Empty;
            string sTargetID = string.Empty;
            string sProcessName = string.Empty;

            try
            {
                // Package uses the file information target and Process the process information
                // target; both write to the document sheet.
                switch (enumShapeType)
                {
                    case (enumDocShapes.Package):
                        sDocDescription = m_structure.getProcessesDescription();
                        sTargetID = VendorContext.FileInformationID;

                        docSheetShape = TheCurrentDoc.DocumentSheet;

                        break;

                    case (enumDocShapes.Process):
                        sDocDescription = m_structure.getProcessDescription(xeProcElement);
                        sTargetID = VendorContext.ProcessInformationID;

                        docSheetShape = TheCurrentDoc.DocumentSheet;
                        break;
                }

                // An empty string goes in as the mapping ID.
                SetShapeExtendedData(docSheetShape, enumShapeType, xeProcElement, sProcessName, sTargetID);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        protected void SetTextAnnotationConnectorExtendedData(Shape oShape, enumDocShapes enumShapeType, XmlElement nodeElement,
            XmlElement nodeTextAnnotation)
        {
            try
            {
                // _shapeBase is created on first use with the mapping current at that time and
                // then reused.
                if (_shapeBase == null)
                {
                    _shapeBase = new TelveBex.Partner.Shapes.ShapeBase(m_structure);
                    _shapeBase.ImportMapping = _DocMapping;
                    _shapeBase.EditType = EditType.Import;
                }

                string sTargetID;
                string sMappingID;

                // Mapping and target are derived from the annotation node, while the data written
                // comes from the edge.
                _shapeBase.GetShapeTransformNode(
                    nodeTextAnnotation,
                    out sMappingID,
                    out sTargetID,
                    _DocMapping);


                SetShapeExtendedData(oShape, enumShapeType, nodeElement, sMappingID, sTargetID);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        protected virtual void SetShapeExtendedData(Shape oShape, enumDocShapes enumShapeType, XmlElement nodeElement)
        {
            try
            {
                if (_shapeBase == null)
                {
                    _shapeBase = new TelveBex.Partner.Shapes.ShapeBase(m_structure);
                    _shapeBase.ImportMapping = _DocMapping;
                    _shapeBase.EditType = EditType.Import;
                }

                string sTargetID;
                string sMappingID;

                // Mapping ID and target ID are derived from the element itself through ShapeBase.
                _shapeBase.GetShapeTransformNode(
                    nodeElement,
                    out sMappingID,
                    out sTargetID,
                    _DocMapping);

                
                SetShapeExtendedData(oShape, enumShapeType, nodeElement, sMappingID, sTargetID);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }        

        /// <summary>
        /// For Process and Package, attributes are collected into one group and written through the
        /// process helper keyed by pool name, or "(default_process)" as adjusted by the subclass.
        /// For shapes, each attribute is set directly. Unparseable attribute indexes fall back to
        /// 0. Data fields and formal parameters use "-1" as the package key.
        /// </summary>
        protected virtual void SetShapeExtendedData(Shape oShape, enumDocShapes enumShapeType, XmlElement nodeElement, string sMappingID, string sTargetID)
        {
            try
            {
                string sExtendedDataName;
                string sExtendedDataValue;
                string sExtendedDataIndex;

                // Only Process takes the grouped branch; Package and Shape set each attribute on
                // the shape directly.
                if (enumShapeType == enumDocShapes.Process)
                {
                    string sSqlFormProId = string.Empty;

                    AttributesHelper.XmlGroupAttributesData XmlGGroupAttrData = new AttributesHelper.XmlGroupAttributesData();

                    XmlNodeList ndlExtendedAttributes = m_structure.getExtendedDataList(nodeElement);

                    if (ndlExtendedAttributes != null)
                    {
                        for (int iEx = 0; iEx < ndlExtendedAttributes.Count; iEx++)
                        {
                            sExtendedDataName = m_structure.getExtendedDataAttName((XmlElement)ndlExtendedAttributes[iEx]);
                            sExtendedDataValue = m_structure.getExtendedDataAttValue((XmlElement)ndlExtendedAttributes[iEx]);
                            sExtendedDataIndex = m_structure.getExtendedDataAttIndex((XmlElement) ndlExtendedAttributes[iEx]);

                            // Entries with an empty name or value are skipped.
                            if ((sExtendedDataName.Length > 0) && (sExtendedDataValue.Length > 0))
                            {
                                // For example, index "2" gives 2, and "abc" fails to parse and
                                // stays 0.
                                int iIndex = 0;
                                if (sExtendedDataIndex.Length > 0)
                                {
                                    try
                                    {
                                        iIndex = Int32.Parse(sExtendedDataIndex);
                                    }
                                    catch { }
                                }
                                AttributesHelper.SetProcessAttribute(XmlGGroupAttrData, sExtendedDataName, sExtendedDataValue, iIndex, sTargetID);
                            }
                        }
                    }

                    if (nodeElement != null)
                    {
                        string sName = string.Empty;
                        string sDescription = string.Empty;

                        // A pool shape is named after its owning process.
                        if (IDSheetShapes.IsShapeAPool(oShape))
                        {
                            XmlElement ownerProc = m_structure.getNodeOwnerProcess(nodeElement);
                            if (ownerProc != null)
                            {
                                sName = sSqlFormProId = m_structure.getProcessName(ownerProc);
                                sDescription = m_structure.getProcessDescription(ownerProc);
                            }
                        }
                        else if ((enumShapeType == enumDocShapes.Process) && (!_bExistPoolsInDoc))
						{
                            // The process name is used only when the document has no pools.
                            sName = sSqlFormProId = m_structure.getProcessName(nodeElement);
                            sDescription = m_structure.getProcessDescription(nodeElement);
                        }
                        else if (enumShapeType == enumDocShapes.Package)
                        {
                            sName = m_structure.getProcessesName();
                            sDescription = m_structure.getProcessesDescription();
                        }
                        else
                        {
                            // The name falls back from the original name to the BPMN name, then to
                            // the node name.
                            sName = m_structure.getNodeOriginalName(nodeElement);
                            if (sName.Length == 0)
                            {
                                sName = m_structure.getExtendedDataBPMNName(nodeElement);
                                if (sName.Length == 0)
                                {
                                    sName = m_structure.getNodeName(nodeElement);
                                }
                            }

                            // The description comes from BPMN extended data, then from the node's
                            // description.
                            sDescription = m_structure.getExtendedDataBPMNDescription(nodeElement);
                            if (sDescription.Length == 0)
                            {
                                sDescription = m_structure.getDescription(nodeElement);
                            }
                        }

                        XmlGGroupAttrData.BPMNName = sName;
                        XmlGGroupAttrData.BPMNDescription = sDescription;
                    }


                    if (XmlGGroupAttrData != null)
                    {
                        // A real pool gives its name as the key; otherwise the default key goes
                        // through the subclass hook.
                        XmlNode ndProcPool = m_structure.getProcessPool(nodeElement);
                        if (ndProcPool != null && (!Structure.isDefaultContainer(ndProcPool)))
                        {
                            sSqlFormProId = Structure.getNodeName(ndProcPool);
                        }
                        else
                        {
                            sSqlFormProId = "(default_process)";
                            // The default key is passed through GetProcessDataIdentifier, which
                            // returns it unchanged in the base.
                            sSqlFormProId = GetProcessDataIdentifier(nodeElement, sSqlFormProId);
                        }

                        AttributesHelper processAttributesHelper = new AttributesHelper(oShape, AttributeEditType.Process, sSqlFormProId);
                        // The source process is resolved from the internal element's ID through
                        // the subclass path.
                        XmlNode xnOriginalProcess = GetOriginalProcessNode(XmlHelper.getAttributeValue(nodeElement, ATT_ID, string.Empty));
                        // OriginalId is taken from the source process's "Id" attribute.
                        XmlGGroupAttrData.OriginalId = XmlHelper.getAttributeValue(xnOriginalProcess, "Id", string.Empty);
                        processAttributesHelper.UpdateProcessAttributes(XmlGGroupAttrData);
                    }
                }
                else
                {
                    XmlNodeList ndlExtendedAttributes = m_structure.getExtendedDataList(nodeElement);

                    if (ndlExtendedAttributes != null)
                    {
                        for (int iEx = 0; iEx < ndlExtendedAttributes.Count; iEx++)
                        {
                            sExtendedDataName = m_structure.getExtendedDataAttName((XmlElement)ndlExtendedAttributes[iEx]);
                            sExtendedDataValue = m_structure.getExtendedDataAttValue((XmlElement)ndlExtendedAttributes[iEx]);
                            sExtendedDataIndex = m_structure.getExtendedDataAttIndex((XmlElement) ndlExtendedAttributes[iEx]);

                            if ((sExtendedDataName.Length > 0) && (sExtendedDataValue.Length > 0))
                            {
                                int iIndex = 0;
                                if (sExtendedDataIndex.Length > 0)
                                {
                                    try
                                    {
                                        iIndex = Int32.Parse(sExtendedDataIndex);
                                    }
                                    catch { }
                                }
                                // Each attribute is written with importedDateFormat.
                                AttributesHelper.SetAttribute(oShape, sExtendedDataName, sExtendedDataValue, sTargetID, iIndex, importedDateFormat);
                            }
                        }
                    }

                    if (nodeElement != null)
                    {
                        string sName = string.Empty;
                        string sDescription = string.Empty;

                        if (IDSheetShapes.IsShapeAPool(oShape))
                        {
                            XmlElement ownerProc = m_structure.getNodeOwnerProcess(nodeElement);
                            if (ownerProc != null)
                            {
                                sName = m_structure.getProcessName(ownerProc);
                                sDescription = m_structure.getProcessDescription(ownerProc);
                            }
                        }
                        else if ((enumShapeType == enumDocShapes.Process) && (!_bExistPoolsInDoc))
						{
                            sName = m_structure.getProcessName(nodeElement);
                            sDescription = m_structure.getProcessDescription(nodeElement);
                        }
                        else if (enumShapeType == enumDocShapes.Package)
                        {
                            sName = m_structure.getProcessesName();
                            sDescription = m_structure.getProcessesDescription();
                        }
                        else
                        {
                            // Here the name falls back only to the BPMN name, and the description
                            // has no further fallback.
                            sName = m_structure.getNodeOriginalName(nodeElement);
                            if (sName.Length == 0)
                            {
                                sName = m_structure.getExtendedDataBPMNName(nodeElement);
                            }

                            sDescription = m_structure.getExtendedDataBPMNDescription(nodeElement);
                        }

                        // BPMNName is written even when it is empty.
                        AttributesHelper.SetAttribute(oShape, "BPMNName", sName, sTargetID);

                        // The custom properties are added only for non-empty values.
                        if (sName.Length > 0) 
                            AttributesHelper.SetCustomProperty(oShape, "BPMNName",
                                GUILanguage.Instance.GetMessageString("Name"),
                                PropType.Attribute, "string", sName, "1033");

                        if (sDescription.Length > 0) 
                            AttributesHelper.SetCustomProperty(oShape, "BPMNDescription",
                                GUILanguage.Instance.GetMessageString("Description"),
                                PropType.Attribute, "string", sDescription, "1033");
                    }
                }

                if (enumShapeType == enumDocShapes.Shape)
                {
                    // Shapes get their parameters; documents get data fields and formal parameters
                    // below.
                    SetParams(nodeElement, oShape);
                }
                else if ((enumShapeType == enumDocShapes.Process) || (enumShapeType == enumDocShapes.Package))
                {
                    string sDataItemsProcessId;

                    if (enumShapeType == enumDocShapes.Package)
                    {
                        sDataItemsProcessId = "-1";
                    }
                    else
                    {
                        XmlNode ndProcPool = m_structure.getProcessPool(nodeElement);
                        if (ndProcPool != null && (!Structure.isDefaultContainer(ndProcPool)))
                        {
                            sDataItemsProcessId = Structure.getNodeName(ndProcPool);
                        }
                        else
                        {
                            sDataItemsProcessId = "(default_process)";
                            sDataItemsProcessId = GetProcessDataIdentifier(nodeElement, sDataItemsProcessId);
                        }
                    }

                    // Data fields and formal parameters are written under the same key.
                    SetDataFields(sDataItemsProcessId, nodeElement, oShape); // extractor, data fields
                    SetFormalParameters(sDataItemsProcessId, nodeElement, oShape); // extractor, params
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        private void SetParams(XmlElement nodeElement, Shape oShape)
        {
            /* PARAMETERS */
            XmlNodeList extendedParams = m_structure.getExtendedParamList(nodeElement);
            if (extendedParams != null)
            {
                string param_id;
                string param_name;
                string param_value;

                // The helper works on the shape with an empty key.
                AttributesHelper attributesHelper = new AttributesHelper(oShape, AttributeEditType.Attribute, "");

                for (int i = 0; i < extendedParams.Count; i++)
                {
                    // Parameters without an id receive a newly generated one.
                    param_id = XmlHelper.getAttributeValue(extendedParams[i], ATT_ID, DataFields.GenerateNewID());

                    // Each parameter's fields are read through Structure accessors.
                    param_name = m_structure.getExtendedParamName((XmlElement)extendedParams[i]);
                    string param_type = m_structure.getExtendedParamType((XmlElement)extendedParams[i]);
                    bool param_isArray = m_structure.getExtendedParamIsArray((XmlElement)extendedParams[i]);
                    param_value = m_structure.getExtendedParamValue((XmlElement)extendedParams[i]);
                    string param_desc = m_structure.getExtendedParamDescription((XmlElement)extendedParams[i]);
                    string param_mode = m_structure.getExtendedParameterDirection((XmlElement)extendedParams[i]);

                    // The refId attribute is passed through, and the index is always 0.
                    attributesHelper.SetParameter(param_id, param_name, param_type, param_isArray, param_value, param_desc, param_mode, 
                        XmlHelper.getAttributeValue(extendedParams[i], "refId", string.Empty), 0);
                }
            }
        }

        private void SetDataFields(string procId, XmlElement nodeElement, Shape oShape)
        {
            XmlNodeList extendedDataFields = m_structure.getExtendedDataFieldList(nodeElement);
            if (extendedDataFields != null)
            {
                string sFieldId;
                string sFieldName;

                // Keyed by procId, so fields land under the process or under "-1" for the package.
                AttributesHelper attributesHelper = new AttributesHelper(oShape, AttributeEditType.Process, procId);

                for (int i = 0; i < extendedDataFields.Count; i++)
                {
                    XmlElement xeFieldElement = (XmlElement)extendedDataFields[i];
                    sFieldId = m_structure.getExtendedDataFieldId(xeFieldElement);
                    sFieldName = m_structure.getExtendedDataFieldName(xeFieldElement);
                    string sType = m_structure.getExtendedDataFieldType(xeFieldElement);
                    bool bIsArray = m_structure.getExtendedDataFieldIsArray(xeFieldElement);
                    string sValue = m_structure.getExtendedDataFieldValue(xeFieldElement);
                    string sFieldDesc = m_structure.getExtendedDataFieldDescription(xeFieldElement);
                    string sFieldInitialValue = m_structure.getExtendedDataFieldInitialValue(xeFieldElement);
                    string sFieldMergeType = m_structure.getExtendedDataFieldMergeType(xeFieldElement);
                    // Each field is appended as a definition on the shape.
                    attributesHelper.AppendDataFieldDefinition(
                        sFieldId, sFieldName, sType, bIsArray, sFieldDesc, sFieldInitialValue, sFieldMergeType);
                }
            }
        }

        private void SetFormalParameters(string procId, XmlElement nodeElement, Shape oShape)
        {
            XmlNodeList extendedFormalParams = m_structure.getExtendedFormalParamList(nodeElement);
            if (extendedFormalParams != null)
            {
                string sName;

                AttributesHelper attribsHelper = new AttributesHelper(oShape, AttributeEditType.Process, procId);
                for (int i = 0; i < extendedFormalParams.Count; i++)
                {
                    XmlElement xeExtendedFormalParam = (XmlElement)extendedFormalParams[i];
                    sName = m_structure.getExtendedFormalParameterName(xeExtendedFormalParam);
                    // Type and description are read with the data-field accessors.
                    string sType = m_structure.getExtendedDataFieldType(xeExtendedFormalParam);
                    bool bIsArray = m_structure.getExtendedDataFieldIsArray(xeExtendedFormalParam);
                    string sDesc = m_structure.getExtendedDataFieldDescription(xeExtendedFormalParam);
                    // The name is passed as both id and name, and the array flag is always false.
                    attribsHelper.AppendFormalParameters(sName, sName, sType, false, sDesc);
                }
            }
        }
        
        /// <summary>
        /// The base maps every type name to "string".
        /// </summary>
        protected virtual string GetVelteviaDataFieldType(string fnXPDLTypeName)
        {
            return ("string");
        }

        private void SetVisioProcessID(XmlElement xeCurrentProc)
        {
            XmlNode xnCurrent;
            string sCurrentProcOriginalID;
            string sPrefix;
            string sPrefixBegin;
            string sProcessPath = string.Empty;

            try
            {
                // Reads the internal process's ATT_ID value.
                sCurrentProcOriginalID = XmlHelper.getAttributeValue(xeCurrentProc, ATT_ID, string.Empty);
                // Paths get the pf prefix, and a leading //, only when the root has a namespace.
                sPrefix = m_xmlInputDocument.DocumentElement.NamespaceURI.Length > 0 ? "pf:" : string.Empty;
                sPrefixBegin = m_xmlInputDocument.DocumentElement.NamespaceURI.Length > 0 ? "//" : string.Empty;

                // An empty path from the hook skips all stamping.
                sProcessPath = GetProcessPath(sPrefix, sPrefixBegin, sCurrentProcOriginalID);

                if (!sProcessPath.Equals(string.Empty))
                {
                    xnCurrent = m_xmlInputDocument.DocumentElement.SelectSingleNode(sProcessPath, m_xmlNamespaceMgr);
                    if (xnCurrent != null)
                    {
                        // proc_page receives the active page's ID.
                        XmlHelper.setAttributeValue(xnCurrent, "proc_page", TheActivePage.ID);

                        // The process's original ID is used as the pool ID, and the default pool
                        // is allowed.
                        string sPoolID = m_structure.getProcessOriginalID(xeCurrentProc);
                        string poolPath = GetProcessPoolPath(sPrefix, sPrefixBegin, sPoolID, true);

                        if (! poolPath.Equals(string.Empty))
                        {
                            // A missing pool node leaves VisioPageID unset.
                            xnCurrent = m_xmlInputDocument.DocumentElement.SelectSingleNode(poolPath, m_xmlNamespaceMgr);
                            if (xnCurrent != null)
                                XmlHelper.setAttributeValue(xnCurrent, "VisioPageID", TheActivePage.ID);
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        private XmlNode GetOriginalProcessNode(string internalProcId)
        {
            string sPrefix;
            string sPrefixBegin;
            string path = string.Empty;

            try
            {
                // The prefix and leading // depend on whether the root has a namespace.
                sPrefix = m_xmlInputDocument.DocumentElement.NamespaceURI.Length > 0 ? "pf:" : string.Empty;
                sPrefixBegin = m_xmlInputDocument.DocumentElement.NamespaceURI.Length > 0 ? "//" : string.Empty;
                path = GetProcessPath(sPrefix, sPrefixBegin, internalProcId);
                if (!path.Equals(string.Empty))
                {
                    // Returns the matching node, or null when nothing matches.
                    return m_xmlInputDocument.DocumentElement.SelectSingleNode(path, m_xmlNamespaceMgr);
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }

            return null;
        }
        
        /// <summary>
        /// The base returns an empty path, which disables process stamping.
        /// </summary>
        protected virtual string GetProcessPath(string sPrefix, string sBegin, string sNodeID)
        {
            return (string.Empty);
        }

        /// <summary>
        /// The base returns an empty path, which disables pool stamping.
        /// </summary>
        protected virtual string GetProcessPoolPath(string sPrefix, string sBegin, string sPoolID, bool getDefaultPool)
        {
            return (string.Empty);
        }

        /// <summary>
        /// Marks the source XML element with its Visio shape and page IDs. Elements without
        /// impNodeType are ignored, and so are elements for which the subclass gives no path.
        /// </summary>
        private void AddVisioInfoToOriginal(XmlElement xeCurrentElement, string sNodeType, int iVisioID, string sToolID, string sPage, int iPageID)
        {
            try
            {
                XmlNode xnCurrent;
                string sCurrentOriginalID = XmlHelper.getAttributeValue(xeCurrentElement, ATT_ID, string.Empty);
                string sPrefix;
                string sPrefixBegin;
                string sNodePath;

                // Elements without impNodeType give -1 and are skipped.
                int iImpNodeType = XmlHelper.getAttributeValue(xeCurrentElement, IMP_NODE_TYPE, -1);

                if (iImpNodeType > -1)
                {
                    // The stored int is cast back to the enum.
                    enumImpNodeType enImpNodeType = (enumImpNodeType)iImpNodeType;

                    sPrefix = m_xmlInputDocument.DocumentElement.NamespaceURI.Length > 0 ? "pf:" : string.Empty;
                    sPrefixBegin = m_xmlInputDocument.DocumentElement.NamespaceURI.Length > 0 ? "//" : string.Empty;

                    // The subclass builds the XPath from the type, label, prefixes, ID and page
                    // ID.
                    sNodePath = GetNodePath(enImpNodeType, sNodeType, sPrefix, sPrefixBegin, sCurrentOriginalID, iPageID);

                    if (!sNodePath.Equals(string.Empty))
                    {
                        xnCurrent = m_xmlInputDocument.DocumentElement.SelectSingleNode(sNodePath, m_xmlNamespaceMgr);
                        if (xnCurrent != null)
                        {
                            // Both IDs are written as strings.
                            XmlHelper.setAttributeValue(xnCurrent, "VisioID", iVisioID.ToString());
                            XmlHelper.setAttributeValue(xnCurrent, "VisioPageID", iPageID.ToString());
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (System.Exception ex)
            {
                VelteviaException exVeltevia = new VelteviaException(ex);
                exVeltevia.ProcessError();
                throw exVeltevia;
            }
        }

        /// <summary>
        /// The base returns an empty path, so nothing is stamped.
        /// </summary>
        protected virtual string GetNodePath(FileImportBase.enumImpNodeType enImpNodeType, string sNodeType,
            string sPrefix, string sBegin, string sNodeID, int iPageID)
        {
            return (string.Empty);
        }

        /// <summary>
        /// The base returns the identifier unchanged.
        /// </summary>
        protected virtual string GetProcessDataIdentifier(XmlElement processNode, string sCurrentIdentifier)
        {
            return sCurrentIdentifier;
        }

        protected string GetProcessNameIdentifier(XmlElement processNode, string sCurrentIdentifier)
        {
            // Processes without a pool that are not the default process are identified by their
            // name instead of the given identifier.
            if (!Structure.getProcessIsDefault(processNode) && !Structure.getProcessContainsPool(processNode))
            {
                // The process's name is used as its identifier.
                sCurrentIdentifier = m_structure.getProcessName(processNode);
            }

            return sCurrentIdentifier;
        }
        #endregion

        #region FileImportorBase Variables

        /// <summary>
        /// Pairs of label and pattern separated by "|": three choices.
        /// </summary>
        protected string m_fileOpenInfo = "XPDL File|*.xpdl|XML File|*.xml|All Files|*.*";
        /// <summary>
        /// The default extension given to the dialog.
        /// </summary>
        protected string m_fileExt = ".xml";

        /// <summary>
        /// Each importer creates its own context instances.
        /// </summary>
        protected ExportContext VelteviaContext = new ExportContext();
        protected VendorContext VendorContext = new VendorContext();
        protected GUIContext GuiContext = new GUIContext();

        // A complete path for the selected XPDL file
        protected string m_fileName = "";

        // Full path to the file to read for activities (contain nodes)
        protected string m_activitiesFullPath;

        // Full path to the file to read for transitions (contain edges)
        protected string m_transitionsFullPath;

        // The input XPDL document instance.
        protected XmlDocument m_xmlInputDocument = null;
        protected XmlNamespaceManager m_xmlNamespaceMgr = null;

        protected string _sVisioPage = string.Empty;

        // Current process name
        protected string _sProcessName = string.Empty;

        /// <summary>
        /// Drives the unique-ID seed set at the end of readFile.
        /// </summary>
        protected int _iShapesCounter = 0 ;

        // Current process instance.
        protected TelveBex.Engine.Structure.Structure m_structure = null;
        protected XmlElement m_currentProcess = null;
        /// <summary>
        /// Set by reading code and by createVisioShapes; non-null means an activity set.
        /// </summary>
        protected XmlElement m_currentSubProcess = null;

        // Current process node element
        protected XmlElement m_currentNodeElement = null ;

        // Current process edge element
        protected XmlElement m_currentEdgeElement = null ;

        // Current process pool element
        protected XmlElement _currentPoolElement = null;

        /// <summary>
        /// Date format passed to SetAttribute.
        /// </summary>
        protected string importedDateFormat = DateTimeWrapper.DateFormatShortUser;

        // Reference to the application VISIO instance.
        Array _aDockedStencils = null;
        /// <summary>
        /// Assigned by setVars.
        /// </summary>
        protected Microsoft.Office.Interop.Visio.Application TheApplication = null;
        protected Microsoft.Office.Interop.Visio.Documents DocCollection = null;
        protected Microsoft.Office.Interop.Visio.Pages PageCollection = null;
        protected Microsoft.Office.Interop.Visio.Document TheCurrentDoc = null;
        protected Microsoft.Office.Interop.Visio.Page TheActivePage = null;

        /// <summary>
        /// May be null when mapping repair is enabled.
        /// </summary>
        protected DataMapping _DocMapping;

        /// <summary>
        /// Must be non-null before readFileIn runs.
        /// </summary>
        protected ShapeBase m_importShapes = null;

        /// <summary>
        /// Created lazily by the extended-data setters.
        /// </summary>
        ShapeBase _shapeBase = null;

        /// <summary>
        /// Set by readPoolList when a real pool is created.
        /// </summary>
        protected bool _bExistPoolsInDoc = false;

        /// <summary>
        /// Keyed by internal node ID; keys must be mutually comparable, as SortedList compares
        /// them.
        /// </summary>
        SortedList m_addedVisioShapes = new SortedList();
        /// <summary>
        /// Caches one master table per resolved stencil path.
        /// </summary>
        Hashtable _htDocStencils = new Hashtable();

        /// <summary>
        /// Bounding extremes start at 0, so page sizing ignores shapes that stay inside positive
        /// space.
        /// </summary>
        double _dLeft, _dRight, _dBottom, _dTop;

        /// <summary>
        /// Set in the first pass when a message flow's target is missing.
        /// </summary>
        bool _bProcessConnectorsTwice = false;
        /// <summary>
        /// Marks the second connector pass.
        /// </summary>
        bool _bSecondConnectorsProcessing = false;

        /// <summary>
        /// Created per run in readFile.
        /// </summary>
        protected HtmlImportReport _importReport = null;

        #endregion

        #region SetStencilMap Function

        /// <summary>
        /// Holds the cached path-to-name pairs for stencils.
        /// </summary>
        private XmlElement m_stencilMap;

        #endregion

        #region Protected Constants

        /// <summary>
        /// The internal elements' ID attribute.
        /// </summary>
        protected const string ATT_ID = "id";
        /// <summary>
        /// The attribute linking source elements to internal ones.
        /// </summary>
        protected const string ATT_INTERNAL_ID = "InternalID";
        /// <summary>
        /// The attribute holding the stored enumImpNodeType int.
        /// </summary>
        protected const string IMP_NODE_TYPE = "impNodeType";

        #endregion

        #region Public Constants

        public const string STENCIL_UNKNOWN = "unknown";
        public const string STENCIL_BPMN = "BPMN_U.vss";
        /// <summary>
        /// CreateVisioShape treats this name as having no master.
        /// </summary>
        public const string DYNAMIC_CONNECTOR = "Dynamic connector";


        #endregion

        #region Properties

        /// <summary>
        /// Counters are incremented through this property.
        /// </summary>
        public HtmlImportReport importReport
        {
            get { return _importReport; }
            set { _importReport = value; }
        }
        #endregion
    }

    #endregion
}
