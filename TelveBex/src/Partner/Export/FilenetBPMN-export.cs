/*
 * Converts a range of Visio pages into the shared XML structure for a BPMN export, and supplies
 * tools for copying XML from that structure. FileNetBPMNExport walks the pages and gathers shapes
 * and connections into process elements. It then cleans and post-processes each process and saves
 * the result. ExportRules reads an embedded rules document and builds a ForwardOnlySyncXmlNode
 * whose ignore lists come from a matching rule. That node copies a source node's attributes and
 * children to an XmlWriter. It keeps a child index between calls, so SourceNode and Writer must be
 * set before SyncAttributes or SyncTryNodes is called.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using System.Reflection;
using System.Resources;
using TelveBex.Utility.Language;

namespace TelveBex.Partner.Export
{
	public class FileNetBPMNExport : FileExportBase
	{
        #region Constants
        private const int MAXNAMELENGTH = 30;
        private const int MAXDESCRIPTIONLENGTH = 128;
        private const string ZynExtPrefix = "pm";
        #endregion

        /// <summary>
        /// Built once in the constructor. If the rules resource cannot be read, it keeps a null
        /// document and GetForwardOnlySyncXmlNode returns null.
        /// </summary>
        private ExportRules expRules;

        #region Constructor
        public FileNetBPMNExport()
		{
            // The shape handler is bound to the same structure that
            // GenerateInternalXmlRepresentation fills, so preProcess and postProcess work on those
            // process elements.
            ExportShapes = new TelveBex.Partner.Shapes.FilenetBPMNShapes(structure);
            frmPackageInputDialog.Title = GUILanguage.Instance.GetMessageString("msgVelteviaPackHead");
            frmProcessInputDialog.Title = GUILanguage.Instance.GetMessageString("msgVelteviaProcHead");
            // Open-dialog filter given as description|pattern pairs, offering three choices: XPDL,
            // XML and all files.
            mFileOpenInfo = "XPDL File|*.xpdl|XML File|*.xml|All Files|*.*";
            expRules = new ExportRules();
        }
        #endregion

        #region Internal representation
        /// <summary>
        /// Reads the page range into the structure the way the export does, without writing a
        /// file, and saves it where the BPMN validation reads it: debug.xml and validation.xml in
        /// the executing directory. Returns true when the shapes could not be mapped.
        /// </summary>
        public override bool GenerateInternalXmlRepresentation(TelveBex.Engine.Layout currentLayout, Microsoft.Office.Interop.Visio.Application TheApplication, Selection theSelection)
        {
            SetVars(TheApplication, structure);
            EnsurePageRange();
            structure.setProcessesName(TheCurrentDoc.Name);
            // The loops below change the window's page, so the page the user was on is kept here
            // and restored after a successful run.
            Page originalActivePage = TheApplication.ActivePage;

            // Both loops are do-while, so at least one page is read even if MultiPageFrom exceeds
            // MultiPageTo. For example, with pages 2 to 4 and ProcessPerPage false, the outer loop
            // runs once and the inner loop puts pages 2, 3 and 4 into a single process. With
            // ProcessPerPage true, each outer pass creates its own process, and the inner loop
            // stops after one page.
            int currentPageIndex = this.MultiPageFrom;
            do
            {
                XmlElement thisProcess = structure.createAndAddProcessElement();
                structure.setProcessPackageID(thisProcess, this.VelteviaContext.GetUniqueID.ToString());

                int pageIndexToExport = currentPageIndex;
                do
                {
                    // The page is activated before anything is read, and SetVars is called again
                    // so that TheActivePage refers to this page.
                    TheApplication.ActiveWindow.Page = TheApplication.ActiveDocument.Pages[pageIndexToExport];
                    this.SetVars(TheApplication, structure);
                    // Only the first page of a group supplies the process name and Visio page id.
                    if (pageIndexToExport == currentPageIndex)
                    {
                        structure.setProcessName(thisProcess, TheActivePage.Name);
                        structure.setProcessVisioPageId(thisProcess, TheActivePage.ID.ToString());
                    }

                    TelveBex.Engine.Layout copyLayout = new TelveBex.Engine.Layout(TheApplication);
                    // The selection is passed only when ExtractRegion is set; otherwise null is
                    // passed. Shapes are read before connections on each page.
                    structure.getShapes(thisProcess, copyLayout, this.ExtractRegion ? theSelection : null);
                    structure.getConnections(thisProcess, copyLayout, this.ExtractRegion ? theSelection : null);
                    pageIndexToExport++;
                } while (pageIndexToExport <= this.MultiPageTo && !this.ProcessPerPage);

                TransformTextAnnotations(thisProcess);
                // A failed preProcess or postProcess returns true at once. In that case the
                // original page is not restored and no XML is saved.
                if (!ExportShapes.preProcess(thisProcess))
                    return true;
                // Linking and removal of DNE, one-ended and duplicate connections run between the
                // two processing steps, so postProcess sees the pruned process.
                linkReferences(thisProcess, structure);
                structure.removeDNENodes(thisProcess);
                structure.removeOneEndedConnections(thisProcess);
                structure.removeDoubleConnections(thisProcess);
                if (!ExportShapes.postProcess(thisProcess))
                    return true;
                // Container information is added only after postProcess has succeeded. The
                // optional split into connected processes is the last step for each process.
                structure.AddToEachShape_itsContainers_ofTheCurrentProcess(thisProcess);
                if (SeparateIntoProcesses)
                    structure.separateConnectedIntoProcesses(thisProcess);

                currentPageIndex++;
            } while (currentPageIndex <= this.MultiPageTo && this.ProcessPerPage);

            if (null != originalActivePage)
                TheApplication.ActiveWindow.Page = originalActivePage;
            // The same structure is saved twice, once to the default file and once to
            // validation.xml. Returning false signals success.
            structure.saveXML();
            structure.saveXML("validation.xml");
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Holds an XPath view of the rules resource and turns matching rules into configured
    /// ForwardOnlySyncXmlNode instances.
    /// </summary>
    public class ExportRules
    {
        XPathDocument xpathDoc;
        XPathNavigator xpathNav;

        public ExportRules()
        {
            LoadDocRules();
        }

        private void LoadDocRules()
        {
            try
            {
                Assembly thisExe;
                thisExe = System.Reflection.Assembly.GetExecutingAssembly();

                // The name must match the assembly's embedded resource name exactly. If reading or
                // parsing fails, the catch reports the error and xpathDoc stays null.
                System.IO.Stream resFile = thisExe.GetManifestResourceStream("TelveBex.Partner.Export.FilenetBPMNRules.xml");
                xpathDoc = new XPathDocument(resFile);
                // Position/create an XPath navigator
                xpathNav = xpathDoc.CreateNavigator();
            }
            catch (Exception ex)
            {
                Utility.VelteviaException err = new TelveBex.Utility.VelteviaException(ex, "Could not read the localisation file.", "File Error: ");
                err.ProcessError();
            }
        }

        /// <summary>
        /// Returns null when no rules were loaded or no Rule element under Rules/Recognized has a
        /// Node attribute equal to nodeName.
        /// </summary>
        public ForwardOnlySyncXmlNode GetForwardOnlySyncXmlNode(string nodeName)
        {
            if (xpathDoc == null)
                return null;

            // Find the start node based on input parameter 
            XPathNodeIterator contents = xpathNav.Select("./Rules/Recognized/Rule[@Node='" + nodeName + "']");

            // Only the first matching Rule is used.
            if (contents.MoveNext())
            {
                string recA = contents.Current.GetAttribute("RecAttributes", string.Empty);
                string recC = contents.Current.GetAttribute("RecChildren", string.Empty);
                string[] attNodeList = null;
                string[] childNodeList = null;
                // GetAttribute returns an empty string when the attribute is absent, so a missing
                // or empty list stays null, which the constructor treats as an empty ignore list.
                if (recA != null && recA.Length > 0)
                    attNodeList = recA.Split(',');
                if (recC != null && recC.Length > 0)
                    childNodeList = recC.Split(',');
                // Children come first and attributes second, matching the constructor, so
                // RecChildren becomes the node ignore list and RecAttributes the attribute ignore
                // list.
                return new ForwardOnlySyncXmlNode(childNodeList, attNodeList);
            }
            else
                return null;
        }
    }

    /// <summary>
    /// Copies a source node's content to an XmlWriter in forward-only steps, skipping names held in
    /// two ignore tables that are keyed by local name.
    /// </summary>
    public class ForwardOnlySyncXmlNode
    {
        private XmlNode _SourceNode;
        private string _StartNodeName;
        private Hashtable _IgnoreNodeList;
        private Hashtable _IgnoreAttributeList;
        private XmlWriter _Writer;
         #region Properties
        public XmlNode SourceNode
        {
            get { return _SourceNode; }
            // A new source resets the index, so reading starts again from its first child.
            set { _SourceNode = value; _CurSourceIndex = 0; }
        }

        public string StartNodeName
        {
            get { return _StartNodeName; }
            set { _StartNodeName = value; }
        }

        public XmlWriter Writer
        {
            get { return _Writer; }
            set { _Writer = value; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Set the nodes to be ignored by the forward only node engine
        /// </summary>
        /// <param name="ignoreNodeList"></param>
        public void SetIgnoreNodeList(string[] ignoreNodeList)
        {
            // Clears the table before refilling it. Keys are trimmed, so "Id, Name" gives keys
            // "Id" and "Name". Hashtable.Add throws if two entries trim to the same key.
            _IgnoreNodeList.Clear();

            if (ignoreNodeList == null)
                return;

            foreach (string s in ignoreNodeList)
                _IgnoreNodeList.Add(s.Trim(), s);
        }

        /// <summary>
        /// Set the attributes to be ignored by the forward only node engine
        /// </summary>
        /// <param name="ignoreAttributeList"></param>
        public void SetIgnoreAttributeList(string[] ignoreAttributeList)
        {
            _IgnoreAttributeList.Clear();
            if (ignoreAttributeList == null)
                return;

            foreach (string s in ignoreAttributeList)
                _IgnoreAttributeList.Add(s.Trim(), s);
        }

        /// <summary>
        /// Unlike SetIgnoreAttributeList, this does not trim the name, and it silently skips a name
        /// that is already present.
        /// </summary>
        public void AddIgnoreAttribute(string name)
        {
            if (_IgnoreAttributeList == null)
                _IgnoreAttributeList = new System.Collections.Hashtable();

            if (!_IgnoreAttributeList.Contains(name))
                _IgnoreAttributeList.Add(name, name);
        }
        
        public void AddIgnoreNode(string name)
        {
            if (_IgnoreNodeList == null)
                _IgnoreNodeList = new System.Collections.Hashtable();

            if (!_IgnoreNodeList.Contains(name))
                _IgnoreNodeList.Add(name, name);
        }

        #endregion
        
        /// <summary>
        /// Index of the next child of SourceNode to examine. It carries over between SyncTryNodes
        /// calls.
        /// </summary>
        private int _CurSourceIndex = 0;
        
        public ForwardOnlySyncXmlNode(string[] ignoreNodeList, string[] ignoreAttributeList)
        {
            _CurSourceIndex = 0;
            _IgnoreNodeList = new System.Collections.Hashtable(10);
            _IgnoreAttributeList = new System.Collections.Hashtable(10);
            SetIgnoreNodeList(ignoreNodeList);
            SetIgnoreAttributeList(ignoreAttributeList);
        }

        /// <summary>
        /// Sync the Attributes up to the destination node
        /// </summary>
        public void SyncAttributes()
        {
            if (_Writer == null)
                return;

            foreach (XmlAttribute a in _SourceNode.Attributes)
            {
                // The Hashtable indexer yields null for a missing key. Matching is by local name,
                // but the qualified name is written. InternalID is never copied.
                if (_IgnoreAttributeList[a.LocalName] == null && a.Name != "InternalID")
                {
                    _Writer.WriteAttributeString(a.Name, a.Value);
                }
            }
        }

        public void SyncTryNodes(string startNode)
        {
            StartNodeName = startNode;
            SyncTryNodes();
        }

        /// <summary>
        /// Sync to children up to the destination node
        /// </summary>
        public void SyncTryNodes()
        {
            if (_Writer == null)
                return;
            
            // A childless source returns before positioning, so the index is left unchanged.
            if (!_SourceNode.HasChildNodes)
                return;
            //Move the source index after the start node name
            PositionSourceIndex();

            int i;

            //Attempt to sync up to the end of the Child node collection
            for (i = _CurSourceIndex; i < _SourceNode.ChildNodes.Count; i++)
            {
                //Only write the node if the node is not in the ignore list
                if (_IgnoreNodeList[_SourceNode.ChildNodes[i].LocalName] == null)
                    _SourceNode.ChildNodes[i].WriteTo(_Writer);
                else
                {
                    // If not looking for a specific start node the ignore this node and continue
                    if (_StartNodeName != null)
                        break;
                }
            }

            // Store the Current Position
            _CurSourceIndex = i;
        }

        /// <summary>
        /// If a startnodename has been provided then the method updates the _CurSourceIndex to point to that node
        /// </summary>
        private void PositionSourceIndex()
        {
            // If the start node is not found, the index stays where it was, and copying continues
            // from there.
            if (_StartNodeName != null)
            {
                // Find the start node if possible
                for (int i = _CurSourceIndex; i < _SourceNode.ChildNodes.Count; i++)
                {
                    if (_SourceNode.ChildNodes[i].LocalName == _StartNodeName)
                    {
                        // The start node itself is skipped; copying begins with the child after
                        // it.
                        _CurSourceIndex = i + 1;
                        return;
                    }
                }
            }
        }
    }
}
