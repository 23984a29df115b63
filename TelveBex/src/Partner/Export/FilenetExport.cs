using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Structure;
using TelveBex.Engine.Context;

namespace TelveBex.Partner.Export
{
    /// <summary>
    /// This is the FileNet partner export.
    /// </summary>
    public class FilenetExport : FileExportBase
    {
        /// <summary>
        /// Upper bound passed to Utilities.shortenString for pool, lane, participant and transition
        /// names. It is also used directly when an activity's fallback name is built from its
        /// mapped name and its id, so that the built name never runs past this length.
        /// </summary>
        private const int MAXNAMELENGTH = 30;
        /// <summary>
        /// Upper bound for a transition's description when it is taken from the extended
        /// description attribute. The node-text fallback, used when that attribute is empty, is
        /// written at full length and is not cut to this bound.
        /// </summary>
        private const int MAXDESCRIPTIONLENGTH = 128;

        /// <summary>
        /// Tool id written on the modeler VendorExtension of the package header and on every
        /// ConnectorGraphicsInfo. It is also the default tool id used to look up an activity's
        /// original node when the node carries no toolid attribute of its own.
        /// </summary>
        private const string FileNetToolID = "FileNetModeler";

        private int WorkflowProcessID = 0;
        /// <summary>
        /// Ids of the activity sets already written in this export, so that a set referenced from
        /// several Submap nodes, or reached again through nesting, is written only once.
        /// markActivitySetProcesses creates the list, so that method has to run before any activity
        /// set is written; otherwise the Contains check in WriteActivitySetXml meets a null list.
        /// </summary>
        private ArrayList _exportedActivitySets = null; //hold exportedxml activity sets to avoid recursion


        /// <summary>
        /// Set up defaults for the export shapes and FileOpenInfo.
        /// </summary>
        public FilenetExport()
            : base()
        {
            ExportShapes = new Shapes.ShapeBase(structure);

            // Open-dialog filter given as label|pattern pairs: XPDL files first, then plain XML
            // files, then any file.
            mFileOpenInfo = "XPDL File|*.xpdl|XML File|*.xml|All Files|*.*";
        }

        /// <summary>
        /// Registers the FileNet namespace with the namespace manager.
        /// </summary>
        public override void SetVars(Microsoft.Office.Interop.Visio.Application vsoApplication, TelveBex.Engine.Structure.Structure structure)
        {
            // The base call runs first so that the null check below sees whatever manager it
            // leaves in m_xmlNamespaceMgr. Without a manager, the fn prefix is not registered and
            // XPath queries that use it cannot be resolved through that manager.
            base.SetVars(vsoApplication, structure);

            if (m_xmlNamespaceMgr != null)
                m_xmlNamespaceMgr.AddNamespace("fn", "http://www.filenet.com/ns/fnpe/2005/07/pe/schema/XPDLExtensions");
        }


        /// <summary>
        /// First, prepare the export paths
        /// Then, write a root element (Package) tag.  Add the namespace
        /// Write the PackageHeader, TypeDeclarations, Participants, dataml
        /// Write Pools, and start the workflowProcesses
        /// </summary>
        protected override void WriteBeginPackage(Structure structure, string packageID)
        {
            // Every exception from the steps below is rethrown. A VelteviaException is traced and
            // passed on as it is; anything else is wrapped in a new VelteviaException and
            // processed first. Most methods of this class repeat the same two handlers.
            try
            {
                // Paths are prepared for the current document id before any lookup of original
                // XML. writeUnimportedPackageInfo and the header writers make those lookups
                // through the same id.
                ExportContext.PreparePaths(TheCurrentDocID.ToString());

                xmlWriter.WriteStartElement("Package");

                // The namespace declarations are written as ordinary attributes: the default
                // namespace, a prefix for the older schema, xsi for the schema location, and fn.
                // The fn: elements and attributes written later anywhere in the package depend on
                // the fn declaration made here on Package.
                xmlWriter.WriteAttributeString("xmlns", "http://www.wfmc.org/2004/XPDL2.0alpha");
                xmlWriter.WriteAttributeString("xmlns:deprecated", "http://www.wfmc.org/2002/XPDL1.0");
                xmlWriter.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                xmlWriter.WriteAttributeString("xmlns:fn", "http://www.filenet.com/ns/fnpe/2005/07/pe/schema/XPDLExtensions");
                xmlWriter.WriteAttributeString("xsi:schemaLocation", "http://www.wfmc.org/2004/XPDL2.0alpha http://www.wfmc.org/standards/docs/TC-1025_bpmnxpdl_24.xsd");

                // The package Id is the packageID given by the caller. writePools uses the same
                // value to pick the processes and pools that belong to this package.
                xmlWriter.WriteAttributeString("Id", packageID);
                xmlWriter.WriteAttributeString("Name", structure.getProcessesName());


                // Children are written in a fixed order. The header comes first, then the type
                // declarations, then Participants and Pools when there is a processes element,
                // then the original package parts this export does not produce, and last the
                // opened WorkflowProcesses.
                WritePackageHeader(structure);
                WriteTypeDeclarations();

                // When there is no processes element, Participants and Pools are left out entirely
                // rather than written empty.
                XmlElement processElement = structure.getProcessesElement();
                if (processElement != null)
                {
                    xmlWriter.WriteStartElement("Participants");
                    writeParticipants(processElement, structure);
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement("Pools");
                    writePools(processElement, structure, packageID);
                    xmlWriter.WriteEndElement();
                }

                // Original root children other than the five sections written here are placed
                // between Pools and WorkflowProcesses.
                writeUnimportedPackageInfo();

                // WorkflowProcesses, like Package itself, is left open here so that each
                // WorkflowProcess can be written inside it. Their end elements are written outside
                // this method.
                xmlWriter.WriteStartElement("WorkflowProcesses");
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Copies, as raw XML, each child element of the originally imported Package whose
        /// qualified Name is not one of the five sections that the export writes itself. When the
        /// document has no original package, nothing is written. For example, an original root
        /// holding PackageHeader, Pools and an Applications element passes only Applications
        /// through.
        /// </summary>
        protected void writeUnimportedPackageInfo()
        {
            string[] xmlNames = { "PackageHeader", "TypeDeclarations", "Participants", "Pools", "WorkflowProcesses" };
            try
            {
                XmlNode xmlNodePackage = ExportContext.GetOriginalPackage(TheCurrentDocID.ToString());
                if (xmlNodePackage != null)
                {
                    // The '*' query selects element children only, so text and comments under the
                    // original root are not copied. Names are compared through Name, which
                    // includes any prefix, so a prefixed element such as fn:Pools would not match
                    // Pools and would be copied.
                    foreach (XmlNode nodeTemp in xmlNodePackage.SelectNodes("*"))
                    {
                        bool bExportNode = false;
                        foreach (string xmlName in xmlNames)
                        {
                            if (xmlName == nodeTemp.Name)
                            {
                                bExportNode = true;
                                break;
                            }
                        }
                        if (!bExportNode)
                        {
                            // WriteRaw copies the markup without checking or escaping it, so the
                            // original node appears in the output exactly as OuterXml serializes
                            // it.
                            xmlWriter.WriteRaw(nodeTemp.OuterXml);
                        }
                    }
                }

            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Write the participant section: <Participants>
        /// </summary>
        /// <param name="processElement"></param>
        private void writeParticipants(XmlElement processElement, Structure structure)
        {
            // Selects every node that has extended data named Performer or Performers in either
            // leading-letter case. Because the query starts with //, it searches the whole
            // document that processElement belongs to. Nodes are not grouped by performer, so two
            // nodes with the same performer give two Participants with the same Name and different
            // ids.
            string xpathselect = "//nodes/node[extended/data[@name='Performer' or @name='Performers' or @name='performer' or @name='performers']]";
            XmlNodeList ExtendedDataNodes = null;
            IEnumerator iEnum = null;
            XmlElement element = null;
            string strXpathQuery = null;
            try
            {
                ExtendedDataNodes = processElement.SelectNodes(xpathselect);
                if (ExtendedDataNodes != null)
                {
                    iEnum = ExtendedDataNodes.GetEnumerator();
                    while (iEnum.MoveNext())
                    {
                        element = (XmlElement)iEnum.Current;

                        xmlWriter.WriteStartElement("Participant");
                        // The Id is a fresh value from VelteviaContext.GetUniqueID and is not tied
                        // to the node, so it differs between exports of the same drawing.
                        xmlWriter.WriteAttributeString("Id", VelteviaContext.GetUniqueID.ToString());

                        // The name is the concatenation of the values read for the four spellings,
                        // in the order Performer, Performers, performer, performers, cut by
                        // shortenString to MAXNAMELENGTH. For example, values 'Clerk' under
                        // Performer and 'Desk' under performer give 'ClerkDesk' when the lookups
                        // for the other two spellings yield empty strings.
                        strXpathQuery = structure.getExtendedDataValueByName(element, "Performer");
                        strXpathQuery += structure.getExtendedDataValueByName(element, "Performers");
                        strXpathQuery += structure.getExtendedDataValueByName(element, "performer");
                        strXpathQuery += structure.getExtendedDataValueByName(element, "performers");
                        strXpathQuery = Utilities.shortenString(strXpathQuery, MAXNAMELENGTH);

                        xmlWriter.WriteAttributeString("Name", strXpathQuery);

                        // Every participant is written with ParticipantType Role, whatever the
                        // performer value holds.
                        xmlWriter.WriteStartElement("ParticipantType");
                        xmlWriter.WriteAttributeString("Type", "Role");
                        xmlWriter.WriteEndElement();

                        xmlWriter.WriteEndElement();
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Write the Pools section in filenet format.
        /// </summary>
        private void writePools(XmlElement globalDoc, Structure structure, string packageID)
        {
            // Selects the Pool nodes of processes whose packageid equals this package id. Because
            // the query starts with //, it searches the whole document that globalDoc belongs to,
            // not only the part below globalDoc.
            string poolPath = "//process[@packageid='" + packageID + "']/nodes/node[@BPMNType='Pool']";
            // Parts of a query for the process that contains a node with a given id. For a pool id
            // 'p7' the query becomes //processes/process[nodes/node[@id='p7']], and the newid of
            // that process is written as the pool's Process attribute.
            string contextPath = "//processes/process[nodes/node[@id='";
            string contextEndPath = "']]";
            string contextPathQuery = null;
            XmlNodeList poolList = null;
            IEnumerator iEnum = null;
            XmlElement poolElement = null;
            string strID = null;
            string strName = null;
            // exportedPools holds the newids already written in this call. recordedPools maps each
            // written pool's out id to its newid; only its keys are read later, by
            // writeUnimportedPools.
            ArrayList exportedPools = new ArrayList();
            Hashtable recordedPools = new Hashtable();

            try
            {
                poolList = globalDoc.SelectNodes(poolPath);
                if (poolList != null)
                {
                    iEnum = poolList.GetEnumerator();
                    //go into all of the swimlanes from the visible layers.
                    while (iEnum.MoveNext())
                    {
                        poolElement = (XmlElement)iEnum.Current;
                        strID = XmlHelper.getAttributeValue(poolElement, "newid", "");

                        // Pools are removed as duplicates by newid, so two pool nodes that share a
                        // newid produce one Pool element. recordedPools keeps the exported pools by
                        // their original ids (new ids where they have none) so
                        // writeUnimportedPools can skip them.
                        if (!exportedPools.Contains(strID))
                        {
                            exportedPools.Add(strID);
                            recordedPools[structure.getNodeOutId(poolElement)] = strID;

                            xmlWriter.WriteStartElement("Pool");
                            xmlWriter.WriteAttributeString("Id", strID);

                            // The name is the pool's text cut to MAXNAMELENGTH. An empty text
                            // gives a fallback made of the name attribute, a dot and the newid,
                            // for instance 'Pool.12', and that fallback is not shortened.
                            strName = Utilities.shortenString(XmlHelper.getAttributeValue(poolElement, "text", ""), MAXNAMELENGTH);
                            if (strName.Length <= 0)
                            {
                                strName = XmlHelper.getAttributeValue(poolElement, "name", "") + "." + XmlHelper.getAttributeValue(poolElement, "newid", "");
                            }

                            xmlWriter.WriteAttributeString("Name", strName);


                            // Every Pool is written with a visible boundary; the value does not
                            // depend on the drawing.
                            strName = "true";
                            xmlWriter.WriteAttributeString("BoundaryVisible", strName);

                            contextPathQuery = contextPath + XmlHelper.getAttributeValue(poolElement, "id", "") + contextEndPath;
                            // SelectSingleNode returns the first process in document order that
                            // holds a node with this pool's id. The newid of that process links
                            // the Pool to its WorkflowProcess.
                            strName = XmlHelper.getAttributeValue(globalDoc.SelectSingleNode(contextPathQuery), "newid", "");
                            xmlWriter.WriteAttributeString("Process", strName);


                            // Lanes are written inside the Pool element, before its graphics info,
                            // because writeLanes opens and closes its own Lanes element at the
                            // writer's current position.
                            writeLanes(poolElement, globalDoc, structure);

                            writeNodeGraphicsInfo(poolElement, structure);
                            xmlWriter.WriteEndElement();
                        }
                    }
                }
                // After the drawn pools, the original pools are appended once for each process
                // element of this package. recordedPools keeps them from repeating the pools just
                // written.
                foreach (XmlElement processElement in globalDoc.SelectNodes("//process[@packageid='" + packageID + "']"))
                    writeUnimportedPools(recordedPools, processElement);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// A pool drawn from an imported file takes the Id of the original pool of its name as its
        /// original id, so that writeUnimportedPools does not write that original beside it.
        /// </summary>
        protected override void CorrelateIdsFromOriginalDocument(Structure structure)
        {
            // This runs before WriteBeginPackage, so the paths are prepared for this document here.
            ExportContext.PreparePaths(TheCurrentDocID.ToString());
            // For every Pool node in the structure, an original pool is looked up by the node's
            // text. When one is found, its Id is stored as the node's original id, and that id
            // becomes the node's recordedPools key in writePools. A pool whose text matches no
            // original gets no original id here.
            foreach (XmlElement poolElement in structure.getProcessesElement().SelectNodes("//nodes/node[@BPMNType='Pool']"))
            {
                XmlNode xnPool = ExportContext.GetOriginalPool(TheCurrentDocID.ToString(), XmlHelper.getAttributeValue(poolElement, "text", ""));
                if (xnPool != null)
                    structure.setNodeOriginalId(poolElement, XmlHelper.getAttributeValue(xnPool, "Id", ""));
            }
        }

        /// <summary>
        /// Writes a Lanes element inside the current Pool, holding one Lane for each Lane node
        /// whose containers list the pool's id; the search covers the whole document. Lanes are
        /// deduplicated by newid within this pool only. Each Lane's ParentLane is set to the pool's
        /// newid.
        /// </summary>
        private void writeLanes(XmlElement parentNode, XmlElement globalDoc, Structure structure)
        {
            string nextSearch = "//nodes/node[@BPMNType='Lane' and containers/container[@id='";
            string nextSearchEnd = "']]";
            string xpathQuery = null;
            XmlNodeList lanesList = null;
            IEnumerator iEnum = null;
            XmlElement laneElement = null;
            string strID = null;
            string strName = null;
            ArrayList exportedLanes = new ArrayList();


            // The Lanes element is opened before the try block, so it is written even when the
            // pool has no lanes, which gives an empty Lanes element.
            xmlWriter.WriteStartElement("Lanes");

            try
            {
                strName = XmlHelper.getAttributeValue(parentNode, "id", "");
                // For a pool with id 'p7' the query is //nodes/node[@BPMNType='Lane' and
                // containers/container[@id='p7']].
                xpathQuery = nextSearch + strName + nextSearchEnd;

                lanesList = globalDoc.SelectNodes(xpathQuery);
                if (lanesList != null)
                {
                    iEnum = lanesList.GetEnumerator();
                    //go into all of the lanes from the visible layers.
                    while (iEnum.MoveNext())
                    {
                        laneElement = (XmlElement)iEnum.Current;
                        strID = XmlHelper.getAttributeValue(laneElement, "newid", "");
                        if (!exportedLanes.Contains(strID))
                        {
                            exportedLanes.Add(strID);

                            xmlWriter.WriteStartElement("Lane");
                            xmlWriter.WriteAttributeString("Id", strID);

                            // Lanes are named the same way as pools: the text cut to
                            // MAXNAMELENGTH, or the name attribute plus a dot plus the newid when
                            // the text is empty.
                            strName = Utilities.shortenString(XmlHelper.getAttributeValue(laneElement, "text", ""), MAXNAMELENGTH);
                            if (strName.Length <= 0)
                            {
                                strName = XmlHelper.getAttributeValue(laneElement, "name", "") + "." + XmlHelper.getAttributeValue(laneElement, "newid", "");
                            }

                            xmlWriter.WriteAttributeString("Name", strName);

                            // ParentLane points at the enclosing pool's newid, the same value
                            // written as that Pool's Id.
                            strName = XmlHelper.getAttributeValue(parentNode, "newid", "");
                            xmlWriter.WriteAttributeString("ParentLane", strName);

                            writeNodeGraphicsInfo(laneElement, structure);

                            xmlWriter.WriteEndElement();
                        }
                    }
                }

                xmlWriter.WriteEndElement();
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Write out the PackageHeader section.
        /// </summary>
        /// <param name="structure"></param>
        private void WritePackageHeader(Structure structure)
        {
            // The header's fixed children come first. They are the XPDL version; the vendor, which
            // is the OEM vendor when GUIContext.OEMVersion is set and the company string
            // otherwise; the creation time from DateTime.Now in the current culture's full-date,
            // short-time format; and the processes description.
            xmlWriter.WriteStartElement("PackageHeader");

            // fn:AuthorTool is written as an attribute of PackageHeader and carries the localized
            // exporter title. The fn prefix it uses is declared on Package.
            xmlWriter.WriteAttributeString("fn:AuthorTool", GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
            xmlWriter.WriteElementString("XPDLVersion", "2.0");
            xmlWriter.WriteElementString("Vendor", GUIContext.OEMVersion ? VendorContext.Vendor : VelteviaContext.GetCompanyString.ToString());
            xmlWriter.WriteElementString("Created", System.DateTime.Now.ToString("f"));
            xmlWriter.WriteElementString("Description", structure.getProcessesDescription());

            bool fPE_VendorExt = false;
            try
            {
                XmlNode xnPackage = ExportContext.GetOriginalPackageHeader(TheCurrentDocID.ToString());
                if (xnPackage != null)
                {
                    // The runtime vendor extension is carried forward only when the original
                    // header held a VendorExtension with that ToolId. The query resolves its
                    // prefixes through m_xmlNamespaceMgr.
                    XmlNode xnFPEVendorExt = xnPackage.SelectSingleNode("./pf:VendorExtensions/pf:VendorExtension[@ToolId='FileNetPE']", m_xmlNamespaceMgr);
                    fPE_VendorExt = (null != xnFPEVendorExt);
                }

                // VendorExtensions always holds the modeler extension with FileNetToolID, preceded
                // by the runtime extension when the flag above is set.
                // writeUnimportedPackageHeaderInfo skips the original VendorExtensions element, so
                // the other entries it held are not carried over.
                xmlWriter.WriteStartElement("VendorExtensions");
                if (fPE_VendorExt)
                {
                    xmlWriter.WriteStartElement("VendorExtension");
                    xmlWriter.WriteAttributeString("ToolId", "FileNetPE");
                    xmlWriter.WriteAttributeString("schemaLocation", "http://www.filenet.com/ns/fnpe/2005/07/pe/schema/XPDLExtensions");
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteStartElement("VendorExtension");
                xmlWriter.WriteAttributeString("ToolId", FileNetToolID);
                xmlWriter.WriteAttributeString("schemaLocation", "http://www.filenet.com/ns/fnpe/2006/09/pe/schema/modeler");
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();

                //Need to iterate over all of the header elements still in the original node that were not imported.
                writeUnimportedPackageHeaderInfo();

                // Closes PackageHeader after the copied original children, so those children stay
                // inside the header.
                xmlWriter.WriteEndElement();
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Check each element in the package header to see if it can be written.
        /// </summary>
        protected void writeUnimportedPackageHeaderInfo()
        {
            // Names the header children that the export writes itself. An original child with any
            // other local name, for instance an original Documentation element, is copied raw
            // after VendorExtensions.
            string[] xmlNames = { "XPDLVersion", "Vendor", "Created", "Description", "VendorExtensions" };
            try
            {
                XmlNode xmlNodePackageHdr = ExportContext.GetOriginalPackageHeader(TheCurrentDocID.ToString());
                if (xmlNodePackageHdr != null)
                {
                    for (int i = 0; i < xmlNodePackageHdr.ChildNodes.Count; i++)
                    {
                        // LocalName ignores the prefix, unlike the Name comparison in
                        // writeUnimportedPackageInfo. ChildNodes also includes any text or comment
                        // nodes, whose local names never match the list, so such nodes in the
                        // original header are copied as well.
                        string strName = xmlNodePackageHdr.ChildNodes[i].LocalName;

                        bool bExportNode = false;
                        foreach (string xmlName in xmlNames)
                        {
                            if (xmlName == strName)
                            {
                                bExportNode = true;
                                break;
                            }
                        }
                        if (!bExportNode)
                        {
                            xmlWriter.WriteRaw(xmlNodePackageHdr.ChildNodes[i].OuterXml);
                        }
                    }
                }

            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Write <TypeDeclarations>
        /// </summary>
        private void WriteTypeDeclarations()
        {
            // Declares three types, attachment, participant and xml, each based on STRING.
            // GetDataFieldType returns exactly these ids with isDeclaredType set, and data fields
            // then refer to them through a DeclaredType Id, so a change to one list needs the same
            // change in the other.
            xmlWriter.WriteStartElement("TypeDeclarations");

            xmlWriter.WriteStartElement("TypeDeclaration");
            xmlWriter.WriteAttributeString("Id", "attachment");
            xmlWriter.WriteAttributeString("Name", "attachment");
            xmlWriter.WriteStartElement("BasicType");
            xmlWriter.WriteAttributeString("Type", "STRING");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("TypeDeclaration");
            xmlWriter.WriteAttributeString("Id", "participant");
            xmlWriter.WriteAttributeString("Name", "participant");
            xmlWriter.WriteStartElement("BasicType");
            xmlWriter.WriteAttributeString("Type", "STRING");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("TypeDeclaration");
            xmlWriter.WriteAttributeString("Id", "xml");
            xmlWriter.WriteAttributeString("Name", "xml");
            xmlWriter.WriteStartElement("BasicType");
            xmlWriter.WriteAttributeString("Type", "STRING");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Assumes that if this attribute is not present, then it can be exported as a process.
        /// Such as 1 in a 2 level hierarchy.  The parents would not have this attribute if it is
        /// a second level process.
        /// </summary>
        protected override bool CanWriteProcess(Structure structure, XmlElement processElement)
        {
            // A process that markActivitySetProcesses marked with an activitySetID is refused as a
            // WorkflowProcess of its own, and writeActivitySet writes it as an ActivitySet inside
            // its parent instead. Only the attribute's presence is tested, so any value counts, an
            // empty one included.
            return (!XmlHelper.hasAttribute(processElement, "activitySetID"));
        }

        /// <summary>
        /// Write the beginning of a process.
        /// This is a very filenet specific implementation
        /// </summary>
        /// <param name="processElement"></param>
        protected override void WriteBeginProcess(Structure structure, XmlElement processElement)
        {
            // Opens the WorkflowProcess element. It stays open until writeEndProcess closes it, so
            // everything written for this process in between lands inside it.
            xmlWriter.WriteStartElement("WorkflowProcess");
            // The new id goes through Convert.ToInt32, so it has to be convertible to an int. A
            // failing conversion throws here, outside any handler of this method, and reaches the
            // caller unwrapped.
            WorkflowProcessID = Convert.ToInt32(structure.getProcessNewID(processElement));
            xmlWriter.WriteAttributeString("Id", WorkflowProcessID.ToString());
            xmlWriter.WriteAttributeString("Name", structure.getProcessName(processElement));

            WriteProcessHeader(structure, processElement);
        }

        /// <summary>
        /// Writes ProcessHeader with the process description, the fixed fn:WorkflowDefinition
        /// settings, and then the original process header children that are not replaced here.
        /// </summary>
        private void WriteProcessHeader(Structure structure, XmlElement processElement)
        {
            xmlWriter.WriteStartElement("ProcessHeader");

            // Description is opened before the try block and filled with WriteRaw, so the stored
            // description is emitted as markup without escaping. Text that holds '<' or '&' is
            // written as it is, so it must already be well-formed XML content.
            xmlWriter.WriteStartElement("Description");

            try
            {
                xmlWriter.WriteRaw(structure.getProcessDescription(processElement));
                xmlWriter.WriteEndElement();

                // The definition attributes are constants apart from AuthorTool, which takes the
                // localized exporter title; Subject is written empty.
                xmlWriter.WriteStartElement("fn:WorkflowDefinition");
                xmlWriter.WriteAttributeString("ApiVersion", "4.0");
                xmlWriter.WriteAttributeString("Origin", "JavaAPI");
                xmlWriter.WriteAttributeString("Subject", String.Empty);
                xmlWriter.WriteAttributeString("AuthorTool", GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                xmlWriter.WriteAttributeString("versionAgnostic", "false");
                xmlWriter.WriteAttributeString("validateUsingSchema", "true");
                xmlWriter.WriteAttributeString("validateFlag", "true");
                xmlWriter.WriteAttributeString("transferFlag", "true");

                xmlWriter.WriteEndElement();


                //Need to iterate over all of the process header elements still in the original node that were not imported.
                writeUnimportedProcessHeaderInfo(processElement);

                xmlWriter.WriteEndElement();
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Check each element in the process header to see if it can be written.
        /// </summary>
        protected void writeUnimportedProcessHeaderInfo(XmlElement processElement)
        {
            // Original process header children are looked up by document id and by the process's
            // Visio page id. Children with these two local names are dropped because
            // WriteProcessHeader has written them. Since the comparison uses LocalName, the
            // original fn:WorkflowDefinition is dropped as well, despite its prefix.
            string[] xmlNames = { "Description", "WorkflowDefinition" };
            try
            {
                // Convert.ToInt32 of the page id throws when the value is not numeric; the
                // exception is wrapped by the handlers below.
                XmlNode xmlNodeBpmnProcessElem = ExportContext.GetOriginalProcessHeader(TheCurrentDocID.ToString(), Convert.ToInt32(structure.getProcessVisioPageId(processElement)));
                if (xmlNodeBpmnProcessElem != null)
                {
                    for (int i = 0; i < xmlNodeBpmnProcessElem.ChildNodes.Count; i++)
                    {
                        string strName = xmlNodeBpmnProcessElem.ChildNodes[i].LocalName;

                        bool bExportNode = false;
                        foreach (string xmlName in xmlNames)
                        {
                            if (xmlName == strName)
                            {
                                bExportNode = true;
                                break;
                            }
                        }
                        if (!bExportNode)
                        {
                            xmlWriter.WriteRaw(xmlNodeBpmnProcessElem.ChildNodes[i].OuterXml);
                        }
                    }
                }

            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Used to flag child node processes that have the activitySetID.
        /// This has to be done after all of the unimported nodes are imported.
        /// </summary>
        protected override void markActivitySetProcesses(Structure structure)
        {
            XmlElement xnProcess = null;
            string sParentProc;
            ArrayList emptyActSetIDElementArray = new ArrayList();
            // Each call starts a fresh list of written activity sets, so ids recorded in an
            // earlier export do not suppress sets in this one.
            _exportedActivitySets = new ArrayList();

            try
            {
                XmlNodeList xnlProcess = structure.getProcesses();
                //Manage all of the vertical sub processes
                for (int iProcess = 0; iProcess < xnlProcess.Count; iProcess++)
                {
                    //Get a Process.
                    xnProcess = (XmlElement)xnlProcess[iProcess];

                    // Only the first LaunchStep node of a process is inspected. Its ActivitySetId,
                    // when present, marks the whole process as the body of that activity set.
                    XmlNodeList xnlSubMaps = structure.getNodesByMappedName(xnProcess, "LaunchStep");
                    if (xnlSubMaps != null && xnlSubMaps.Count > 0)
                    {
                        XmlElement elemTemp = (XmlElement)xnlSubMaps[0];
                        if (structure.hasExtendedDataElementByXmlTargetNode(elemTemp, "ActivitySetId"))
                        {
                            string sActSetId = structure.getExtendedDataValueByXmlTargetNode(elemTemp, "ActivitySetId");
                            string sCurrProc = XmlHelper.getAttributeValue(xnProcess, "id", "");

                            // The attribute is written onto the structure's own process element,
                            // so CanWriteProcess, writeActivitySet and the sibling search below
                            // all see it later.
                            XmlHelper.setAttributeValue(xnProcess, "activitySetID", sActSetId);
                            // Looks for another process that holds a Submap referring to the same
                            // activity set. Its id, when one is found, becomes this process's
                            // parentProcess.
                            sParentProc = SetProcessContainerForActivitySet(structure, sCurrProc, sActSetId);
                            if (sParentProc.Length > 0)
                            {
                                XmlHelper.setAttributeValue(xnProcess, "parentProcess", sParentProc);
                            }
                            else
                            {
                                //Maintain an array list of the elements that still need to be processed, and then process them.
                                emptyActSetIDElementArray.Add(xnProcess);
                            }
                        }
                    }
                }

                // The fallback runs only after the first loop, so every process that will carry
                // activitySetID already does. A process with no Submap parent is attached to the
                // nearest sibling without activitySetID, looking left first. For siblings A
                // (plain), B (marked) and C (marked, unresolved), C looks left, skips B, finds A,
                // and gets parentProcess A.
                if (emptyActSetIDElementArray.Count > 0)
                {
                    bool bFoundProcess = false;
                    foreach (object oProcess in emptyActSetIDElementArray)
                    {
                        xnProcess = (XmlElement)oProcess;

                        bFoundProcess = false;
                        sParentProc = String.Empty;
                        XmlNode xnTemp = xnProcess.PreviousSibling;
                        //Check all siblings on the left.
                        while (xnTemp != null)
                        {
                            // A sibling with no activitySetID, or an empty one, counts as a plain
                            // process and ends the leftward search.
                            if (XmlHelper.getAttributeValue(xnTemp, "activitySetID", String.Empty).Length == 0)
                            {
                                bFoundProcess = true;
                                sParentProc = XmlHelper.getAttributeValue(xnTemp, "id", String.Empty);
                                break;
                            }
                            xnTemp = xnTemp.PreviousSibling;
                        }

                        // Siblings to the right are checked only when none to the left qualifies.
                        // When neither side has one, no parentProcess is written for the process.
                        if (!bFoundProcess)
                        {
                            xnTemp = xnProcess.NextSibling;
                            //Check all siblings on the right
                            while (xnTemp != null)
                            {
                                if (XmlHelper.getAttributeValue(xnTemp, "activitySetID", String.Empty).Length == 0)
                                {
                                    bFoundProcess = true;
                                    sParentProc = XmlHelper.getAttributeValue(xnTemp, "id", String.Empty);
                                    break;
                                }
                                xnTemp = xnTemp.NextSibling;
                            }
                        }
                        //Write the proper ParentProcess.
                        if (bFoundProcess)
                        {
                            XmlHelper.setAttributeValue(xnProcess, "parentProcess", sParentProc);
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Returns the id of the first process, in structure order, that has a Submap node whose
        /// ActivitySetId extended data equals the given id, skipping the process named by
        /// sCurrentProc. It returns an empty string when there is none. With P1 holding a Submap
        /// for 'AS1' and the current process P2 launching 'AS1', the result is P1's id.
        /// </summary>
        private String SetProcessContainerForActivitySet(Structure structure, String sCurrentProc, string sActivitySetID)
        {
            XmlNodeList xnlProcess = structure.getProcesses();
            string sProcessID = String.Empty;
            bool bFoundProcess = false;

            try
            {
                for (int iProcess = 0; iProcess < xnlProcess.Count; iProcess++)
                {
                    XmlElement xnProcess = (XmlElement)xnlProcess[iProcess];
                    XmlNodeList xnlSubMaps = structure.getNodesByMappedName(xnProcess, "Submap");
                    if (xnlSubMaps != null && xnlSubMaps.Count > 0)
                    {
                        for (int iSubMap = 0; iSubMap < xnlSubMaps.Count; iSubMap++)
                        {
                            XmlElement xnSubMap = (XmlElement)xnlSubMaps[iSubMap];
                            // sProcessID is set before each test and reset to empty on a miss, so
                            // after the loops it holds an id only when a match broke out of them.
                            sProcessID = XmlHelper.getAttributeValue(xnProcess, "id", "");
                            // The current process is excluded so that a process holding both the
                            // launch and a Submap for the same set does not become its own parent.
                            if (xnSubMap.SelectSingleNode("extended/data[@name='ActivitySetId' and @value='" + sActivitySetID + "']") != null &&
                                !sProcessID.Equals(sCurrentProc))
                            {
                                bFoundProcess = true;
                                break;
                            }
                            else
                            {
                                sProcessID = String.Empty;
                            }
                        }
                    }
                    // The outer loop stops at the first matching process, so a later process that
                    // references the same set is never returned.
                    if (bFoundProcess) { break; }
                }
                return sProcessID;
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        /// <summary>
        /// Write out the ActivitySets section.
        /// </summary>
        protected override void writeActivitySets(Structure structure, XmlElement processElement)
        {
            try
            {
                // Wraps everything that writeActivitySet produces, nested sets included, in one
                // ActivitySets element. The element is written even when the process has no
                // activity sets.
                xmlWriter.WriteStartElement("ActivitySets");

                writeActivitySet(structure, processElement);

                xmlWriter.WriteEndElement();
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Writes the activity sets owned by one process in two passes: first those referenced by
        /// its Submap nodes, then the child processes tied to it through parentProcess that the
        /// first pass did not handle. WriteActivitySetXml calls back here for each set it writes,
        /// so nesting is followed to any depth while _exportedActivitySets stops repeats.
        /// </summary>
        private void writeActivitySet(Structure structure, XmlElement processElement)
        {
            Hashtable htWrittenActSets = new Hashtable();
            try
            {
                string strProcessID;

                //Find any subprocess of the current process that is a SubMap and has a activitySetID
                XmlNodeList xnlSubMaps = structure.getNodesByMappedName(processElement, "Submap");
                if (xnlSubMaps.Count > 0)
                {
                    for (int iSubMap = 0; iSubMap < xnlSubMaps.Count; iSubMap++)
                    {
                        XmlElement xnSubMap = (XmlElement)xnlSubMaps[iSubMap];

                        // A Submap without ActivitySetId, or with an empty one, is a plain step
                        // and adds no activity set.
                        if (structure.hasExtendedDataElementByXmlTargetNode(xnSubMap, "ActivitySetId"))
                        {
                            string sActivitySetId = structure.getExtendedDataValueByXmlTargetNode(xnSubMap, "ActivitySetId");
                            if (!sActivitySetId.Equals(String.Empty))
                            {
                                // The child process is looked up among the direct process children
                                // of the processes element by its activitySetID attribute. When
                                // several carry the same id, the first in document order is taken.
                                XmlElement xnChildProc = (XmlElement)structure.getProcessesElement().SelectSingleNode("./process[@activitySetID='" + sActivitySetId + "']");
                                if (xnChildProc != null)
                                {
                                    WriteActivitySetXml(structure, xnChildProc, sActivitySetId);

                                    string sID = XmlHelper.getAttributeValue(xnChildProc, "id", "");

                                    // Marking the child as processed keeps the parentProcess pass
                                    // below from writing it again. The mark stays on the structure
                                    // after this call returns.
                                    XmlHelper.setAttributeValue(xnChildProc, "processed", "true");
                                    //hold this activity set in the event that we need to process a new one
                                    htWrittenActSets[sID] = sID;
                                }
                                else
                                {
                                    //this activity set id points to an nonsymbol process.  this cannot happen in FileNet
                                    //if this occurrs, simply clear the SubMap extended data.
                                    //We want to circumvent the splitting of the processes.
                                    //We need the mapped node as a process to be intact.

                                    structure.setExtendedDataValueByXmlTargetNode(xnSubMap, "ActivitySetId", String.Empty);
                                }
                            }
                        }
                    }
                }

                // Second pass: child processes tied to this one only through parentProcess, such
                // as those attached by the sibling fallback in markActivitySetProcesses, are
                // written here. The search covers only the siblings of processElement under its
                // parent node.
                strProcessID = XmlHelper.getAttributeValue(processElement, "id", String.Empty);
                if (strProcessID.Length > 0)
                {
                    XmlNodeList xnlProcess = processElement.ParentNode.SelectNodes("./process[@parentProcess='" + strProcessID + "']");
                    if (xnlProcess != null && xnlProcess.Count > 0)
                    {
                        for (int iChildProc = 0; iChildProc < xnlProcess.Count; iChildProc++)
                        {
                            string strActSetID = XmlHelper.getAttributeValue(xnlProcess[iChildProc], "activitySetID", "");
                            // A child already marked processed is skipped. An unmarked child whose
                            // activity set id was written before is caught by WriteActivitySetXml
                            // and reported there as a double.
                            if (XmlHelper.getAttributeValue(xnlProcess[iChildProc], "processed", "") != "true")
                            {
                                WriteActivitySetXml(structure, (XmlElement)xnlProcess[iChildProc], strActSetID);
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
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        ///<summary>
        ///Recursive call to Activity Set. Note that it is possible to have an ActivitySet within an ActivitySet
        ///</summary>
        private void WriteActivitySetXml(Structure structure, XmlElement activitySetProcess, String activitySetID)
        {
            try
            {
                // The guard is keyed by activity set id, not by process, so a second process with
                // the same activitySetID is reported rather than written.
                if (!_exportedActivitySets.Contains(activitySetID)) // execute only once for the cited activity set id.
                {
                    _exportedActivitySets.Add(activitySetID);

                    // Inside an ActivitySet the activities come before the transitions, the same
                    // order as in a WorkflowProcess, and both go through the overridden writers of
                    // this class.
                    xmlWriter.WriteStartElement("ActivitySet");
                    xmlWriter.WriteAttributeString("Id", activitySetID);

                    writeActivities(activitySetProcess, structure);
                    writeTransitions(activitySetProcess, structure);

                    // The ActivitySet is closed before the recursion, so nested sets are written
                    // as later siblings within the same ActivitySets element, not inside this one.
                    xmlWriter.WriteEndElement();

                    // handle recursive activity sets
                    writeActivitySet(structure, activitySetProcess);
                }
                else
                {
                    // exporting processed activity sets twice causes errors, so skip it and report it.
                    XmlNodeList xnlActSetNodes = activitySetProcess.SelectNodes("./nodes/node");
                    // The report names the page of the first node of the skipped process, or an
                    // empty page when the process has no nodes.
                    string sPageName = "";
                    if (xnlActSetNodes != null && xnlActSetNodes.Count > 0)
                    {
                        sPageName = XmlHelper.getAttributeValue(xnlActSetNodes[0], "page", "");
                    }
                    // Both the counter and the detailed entry are kept on exportReport, and the
                    // export carries on after recording them.
                    exportReport.DoubleActivitySets += 1;
                    //this is a non-fatal error, so we disregard the error count scheme
                    exportReport.AddDoubleActivitySet(activitySetID, sPageName, GUILanguage.Instance.GetMessageString("msgActSetAlreadyProcessed"));
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        /// <summary>
        /// Places the activities written by the base writer inside an Activities element. Unless
        /// ExtractRegion is set, it then appends the original activities that were never imported
        /// for this page. The end element sits after the handlers, so it is reached only when
        /// nothing was thrown.
        /// </summary>
        protected override void writeActivities(XmlElement processElement, Structure structure)
        {
            xmlWriter.WriteStartElement("Activities");

            try
            {
                base.writeActivities(processElement, structure);

                // When ExtractRegion is set, only the drawn activities are written and no original
                // nodes are merged in.
                if (!ExtractRegion)
                {
                    writeExtraActivities(processElement);
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Appends, as raw XML, the original activity nodes that ExportContext lists as unimported
        /// for this document and for the process's Visio page. Nothing is written when the lookup
        /// returns null.
        /// </summary>
        protected void writeExtraActivities(XmlElement processElement)
        {
            try
            {
                XmlNodeList xnlNodes = ExportContext.GetUnimportedNodes(TheCurrentDocID.ToString(), Convert.ToInt32(structure.getProcessVisioPageId(processElement)));
                if (xnlNodes != null)
                {
                    foreach (XmlNode xnNode in xnlNodes)
                    {
                        // We need to remove the InternalID element we added so that document validates against the XSD
                        if (xnNode.Attributes["InternalID"] != null)
                            xnNode.Attributes.Remove(xnNode.Attributes["InternalID"]);

                        // Written after the removal above, so the copied markup no longer carries
                        // InternalID.
                        xmlWriter.WriteRaw(xnNode.OuterXml);
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        /// <summary>
        /// Method to write the XML for an event or an activity.
        /// </summary>
        /// <param name="nodeElement">Element that we are exporting</param>
        protected override void writeActivity(XmlElement nodeElement, XmlElement processElement, Structure structure)
        {
            string strID;
            string strName = "";
            string strTemp = "";
            string strJoinRestriction;
            bool fBlocking;

            try
            {
                // BPMNType is read first only to skip Pool and Lane nodes, compared without regard
                // to case; writePools and writeLanes write those. Nodes that the structure says
                // should not be exported are skipped as well.
                strName = XmlHelper.getAttributeValue(nodeElement, "BPMNType", "");

                if (!((string.Compare(strName, "Pool", true) == 0) || string.Compare(strName, "Lane", true) == 0) && structure.getNodeShouldExport(nodeElement))
                {
                    xmlWriter.WriteStartElement("Activity");

                    // The Activity Id is the node's new id. writeTransition writes the same value
                    // into From and To, which is how transitions refer to this activity.
                    xmlWriter.WriteAttributeString("Id", structure.getNodeNewId(nodeElement).ToString());

                    // The name comes from the extended name attribute, or else from the node text.
                    // Only when both are empty is a name built from the mapped name and the id.
                    if (structure.getExtendedNodeAttribute(nodeElement, "name").Length > 0)
                        strName = structure.getExtendedNodeAttribute(nodeElement, "name");
                    else
                        strName = structure.getNodeText(nodeElement).ToString();

                    strID = structure.getNodeNewId(nodeElement).ToString();

                    // The built name keeps the id whole and cuts the mapped name so that the total
                    // stays within MAXNAMELENGTH. With id '123', mapped name 'General' (7 < 27)
                    // gives 'General123'. A 28-character mapped name with id '12345' (28 >= 25)
                    // keeps its first 25 characters plus '12345', 30 characters in all.
                    if (strName.Length == 0)
                    {
                        strTemp = structure.getNodeMappedName(nodeElement);
                        if (strTemp.Length >= MAXNAMELENGTH - strID.Length)
                            strName = strTemp.Substring(0, MAXNAMELENGTH - strID.Length) + strID;
                        else
                            strName = strTemp + strID;
                    }
                    // Unlike pool and lane names, a name taken from the name attribute or the text
                    // is written at full length here.
                    xmlWriter.WriteAttributeString("Name", strName);
                    xmlWriter.WriteAttributeString("Text", structure.getNodeText(nodeElement));

                    // The join type defaults to XOR and becomes AND only when JoinType exists and
                    // reads as true. The calls below always pass XOR as the split.
                    strJoinRestriction = "XOR";
                    if (structure.hasExtendedDataElementByXmlTargetNode(nodeElement, "JoinType"))
                    {
                        if (structure.getExtendedDataValueBooleanByXmlTargetNode(nodeElement, "JoinType"))
                            strJoinRestriction = "AND";
                        else
                            strJoinRestriction = "XOR";
                    }

                    strTemp = structure.getNodeMappedName(nodeElement);
                    // Each mapped name selects the arguments for writeActivityElements: start
                    // activity or not, the join, compound step or not, the UI step type number,
                    // the instruction kind, a fresh instruction id and its action, the instruction
                    // expressions and the model attributes. A mapped name not listed writes none
                    // of these, but still gets the performer, implementation and extended
                    // attributes below.
                    switch (strTemp)
                    {
                        case "LaunchStep":
                            // LaunchStep is the only start activity and passes no join type, so
                            // its TransitionRestriction holds only a Split. Besides General, it is
                            // the only case that is not a compound step.
                            writeActivityElements(nodeElement, processElement, structure, true, String.Empty, "XOR", false,
                                            (int)BPMNToFileNetMappings.GeneralStep, InstructionType.Instruction, String.Empty, String.Empty,
                                            null, null, false);
                            break;
                        case "Assign":
                            // Assign passes an empty instruction id, so no Instruction element is
                            // written, but its three UI model attributes still are.
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, String.Empty, String.Empty,
                                            null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/assign_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_assign_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWAssignPropertiesPanel" },
                                            false);
                            break;
                        case "BeginCheckPoint":
                            // A step with an instruction gets a fresh unique instruction id in
                            // each export, together with a fixed action string; here the action is
                            // begin_checkpoint.
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "begin_checkpoint",
                                            null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/begin_chkpoint_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_begin_chkpoint_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWBeginChkpointPropertiesPanel" },
                                            false);
                            break;
                        case "BeginTimer":
                            // The three expressions are the timer name, the expiration time and an
                            // empty third value, written as Expression elements in that order.
                            // Missing extended data gives empty strings through the defaults
                            // passed.
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "begin_timer",
                                            new String[] { structure.getExtendedDataValueByXmlTargetNode(nodeElement, "TimerNameExpression", String.Empty),
                                                    structure.getExtendedDataValueByXmlTargetNode(nodeElement, "ExpirationTime", String.Empty), String.Empty }, 
                                            new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/begin_timer_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_begin_timer_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWBeginTimerPropertiesPanel" },
                                            false);
                            break;
                        case "Component":
                            // Component, General and System pass neither model attributes nor an
                            // instruction, so UI_StepType is the only model attribute written for
                            // them.
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Automatic, InstructionType.Instruction, String.Empty, String.Empty,
                                            null, null, false);
                            break;
                        case "Create":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, String.Empty, String.Empty,
                                                 null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/create_wflo_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_create_wflo_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWCreateWfloPropertiesPanel" },
                                            false);
                            break;
                        case "DbExecute":
                            // The database step passes the connection alias and then the procedure
                            // name as its two expressions.
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "db_execute",
                                            new String[] { structure.getExtendedDataValueByXmlTargetNode(nodeElement, "DatabaseConnectionAlias", String.Empty),
                                                    structure.getExtendedDataValueByXmlTargetNode(nodeElement, "ProcedureName", String.Empty) }, 
                                            new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/db_execute_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_db_execute_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWDBExecutePropertiesPanel" },
                                            false);
                            break;
                        case "Delay":
                            // Delay passes a single expression, the delay expression.
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "delay",
                                            new String[] { structure.getExtendedDataValueByXmlTargetNode(nodeElement, "DelayExpression", String.Empty) }, 
                                            new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/delay_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_delay_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWDelayPropertiesPanel" },
                                            false);
                            break;
                        case "EndAllTimer":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "end_all_timers",
                                            null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/end_all_timers_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_end_all_timers_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWEndAllTimersPropertiesPanel" },
                                            false);
                            break;
                        case "EndCheckPoint":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "end_checkpoint",
                                            null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/end_chkpoint_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_end_chkpoint_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWEndChkpointPropertiesPanel" },
                                            false);
                            break;
                        case "EndTimer":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "end_timer",
                                            new String[] { structure.getExtendedDataValueByXmlTargetNode(nodeElement, "TimerNameExpression", String.Empty) }, 
                                            new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/end_timer_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_end_timer_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWEndTimerPropertiesPanel" },
                                            false);
                            break;
                        case "General":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", false,
                                            (int)BPMNToFileNetMappings.Manual, InstructionType.Instruction, String.Empty, String.Empty,
                                            null, null, false);
                            break;
                        case "Invoke":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, String.Empty, String.Empty,
                                            null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/invoke_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_invoke_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWInvokePropertiesPanel" },
                                            false);
                            break;
                        case "Log":
                            // Log passes the event type expression first and the event message
                            // expression second.
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "log",
                                            new String[] { structure.getExtendedDataValueByXmlTargetNode(nodeElement, "EventTypeExpression", String.Empty),
                                                        structure.getExtendedDataValueByXmlTargetNode(nodeElement, "EventMessageExpression", String.Empty) }, 
                                            new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/log_event_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_log_event_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWLogEventPropertiesPanel" },
                                            false);
                            break;
                        case "Receive":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, String.Empty, String.Empty,
                                            null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/receive_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_receive_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWReceivePropertiesPanel" },
                                            false);
                            break;
                        case "Reply":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, String.Empty, String.Empty,
                                            null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/reply_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_reply_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWReplyPropertiesPanel" },
                                            false);
                            break;
                        case "ResumeTimer":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "resume_timer",
                                            new String[] { structure.getExtendedDataValueByXmlTargetNode(nodeElement, "TimerNameExpression", String.Empty) }, 
                                            new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/resume_timer_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_resume_timer_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWResumeTimerPropertiesPanel" },
                                            false);
                            break;
                        case "Return":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "return",
                                            new String[] { structure.getExtendedDataValueByXmlTargetNode(nodeElement, "ReturnExpression", String.Empty) }, 
                                            new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/return_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_return_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWReturnPropertiesPanel" },
                                            false);
                            break;
                        case "RollbackCheckPoint":
                            // The rollback step uses InstructionType.RBInstruction, so
                            // writeActivityElements writes an RBInstruction element instead of
                            // Instruction.
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.RBInstruction, VelteviaContext.GetUniqueID.ToString(), "rollback_checkpoint",
                                            null, new String[] { "UI_IconName",  "filenet/vw/toolkit/utils/images/rollback_chkpoint_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_rollback_chkpoint_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWRollbackChkpointPropertiesPanel" },
                                            false);
                            break;
                        case "Submap":
                            // Submap is the only case that passes blockActivity, so it is the only
                            // one that can write a BlockActivity pointing at its ActivitySetId.
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                             (int)BPMNToFileNetMappings.Subprocess, InstructionType.Instruction, String.Empty, String.Empty,
                                             null,
                                             null,
                                             true);
                            break;
                        case "SuspendTimer":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "suspend_timer",
                                            new String[] { structure.getExtendedDataValueByXmlTargetNode(nodeElement, "TimerNameExpression", String.Empty) }, 
                                            new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/suspend_timer_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_suspend_timer_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWSuspendTimerPropertiesPanel" },
                                             false);
                            break;
                        case "System":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, String.Empty, String.Empty,
                                            null, null, false);
                            break;
                        case "TerminateBranch":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "terminateBranch",
                                            null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/terminate_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_terminate_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWTerminateBranchPropertiesPanel" },
                                            false);
                            break;
                        case "TerminateProcess":
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.Instruction, VelteviaContext.GetUniqueID.ToString(), "terminateProcess",
                                            null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/terminate_process_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_terminate_process_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWTerminateProcessPropertiesPanel" },
                                            false);
                            break;
                        case "WaitForCondition":
                            // The condition wait uses InstructionType.WFEInstruction with the
                            // action wait_for_event, so writeActivityElements writes a
                            // WFEInstruction element.
                            writeActivityElements(nodeElement, processElement, structure, false, strJoinRestriction, "XOR", true,
                                            (int)BPMNToFileNetMappings.Assign, InstructionType.WFEInstruction, VelteviaContext.GetUniqueID.ToString(), "wait_for_event",
                                            null, new String[] { "UI_IconName",       "filenet/vw/toolkit/utils/images/wait_for_condition_step", 
                                                                 "UI_StartIconName",  "filenet/vw/toolkit/utils/images/start_wait_for_condition_step", 
                                                                 "UI_StepPropertiesPanelClass", "filenet.vw.toolkit.design.property.steps.systeminstructions.VWWaitForConditionPropertiesPanel" },
                                            false);
                            break;
                    }

                    // The performer, implementation and extended attributes follow the
                    // step-specific elements for every exported node, inside the same Activity
                    // element.
                    writeSubNodePerformer(nodeElement, structure, MAXNAMELENGTH);

                    // strID is the node's new id, which writeImplementation uses to name the
                    // TaskApplication.
                    writeImplementation(structure, nodeElement, strID);

                    // Submap steps block by default and all other steps do not. A non-empty
                    // fnBlocking value overrides this, and Convert.ToBoolean accepts only "true"
                    // or "false" in any letter case; any other text throws and is wrapped as a
                    // VelteviaException.
                    fBlocking = (strTemp == "Submap");
                    strTemp = structure.getExtendedDataValueByXmlTargetNode(nodeElement, "fnBlocking", "");
                    if (strTemp.Length > 0)
                    {
                        fBlocking = Convert.ToBoolean(strTemp);
                    }

                    // Extended data with these names is left out of ExtendedAttributes. Most of
                    // them are read elsewhere in this class, for instance DeadlineDuration into
                    // Deadline, the Can... flags into fn:Step, and JoinType and fnBlocking above.
                    string[] exemptionList = { "ActivitySetId", "DeadlineDuration", "CanReassign", "CanViewStatus", 
                            "CanViewHistory", "IgnoreInvalidUsers", "Reminder", "JoinType", "ActivityType", 
                            "useReliableMessaging", "authentication", "timeout", "fnBlocking" };
                    // OperationName is exempted too when the step blocks or carries a non-empty
                    // OperationName. When fBlocking is true, the right-hand lookup is
                    // short-circuited and strTemp keeps the fnBlocking text; in either case
                    // strTemp is not read again afterwards.
                    if (fBlocking || (strTemp = structure.getExtendedDataValueByXmlTargetNode(nodeElement, "OperationName")).Length > 0)
                    {
                        string[] additionalExceptions = { "OperationName" };
                        string[] newExceptions = exemptionList;
                        // The list grows from 13 names to 14: Array.Resize copies the 13 into a
                        // new array, and CopyTo puts OperationName in the last slot.
                        Array.Resize(ref newExceptions, exemptionList.Length + additionalExceptions.Length);
                        additionalExceptions.CopyTo(newExceptions, exemptionList.Length);
                        exemptionList = newExceptions;
                    }
                    writeExtendedDatas_To_ExtendedAttributes(nodeElement, exemptionList);

                    xmlWriter.WriteEndElement();
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        private void writeImplementationTag(XmlElement nodeElement)
        {
            switch (structure.getNodeMappedName(nodeElement))
            {
                case "Create":
                    xmlWriter.WriteStartElement("Implementation");
                    xmlWriter.WriteStartElement("SubFlow");
                    xmlWriter.WriteAttributeString("Id", "WorkflowDefinition1");
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    break;
                case "Invoke":
                    xmlWriter.WriteStartElement("Implementation");
                    xmlWriter.WriteStartElement("Task");
                    xmlWriter.WriteStartElement("TaskService");
                    xmlWriter.WriteAttributeString("Implementation", "WebService");
                    xmlWriter.WriteStartElement("WebServiceOperation");
                    xmlWriter.WriteAttributeString("OperationName", "");
                    xmlWriter.WriteStartElement("Partner");
                    xmlWriter.WriteAttributeString("PartnerLinkId", "");
                    xmlWriter.WriteAttributeString("RoleType", "PartnerRole");
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("fn:InvokeParameters");
                    xmlWriter.WriteAttributeString("Id", VelteviaContext.GetUniqueID.ToString());
                    xmlWriter.WriteAttributeString("useReliableMessaging", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "useReliableMessaging", "false"));
                    if (structure.hasExtendedDataElementByXmlTargetNode(nodeElement, "timeout"))
                        xmlWriter.WriteAttributeString("timeout", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "timeout"));
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    break;
                case "Receive":
                    xmlWriter.WriteStartElement("Implementation");
                    xmlWriter.WriteStartElement("Task");
                    xmlWriter.WriteStartElement("TaskReceive");
                    xmlWriter.WriteAttributeString("Instantiate", "false");
                    xmlWriter.WriteAttributeString("Implementation", "WebService");
                    xmlWriter.WriteStartElement("WebServiceOperation");
                    xmlWriter.WriteAttributeString("OperationName", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "OperationName"));
                    xmlWriter.WriteStartElement("Partner");
                    xmlWriter.WriteAttributeString("PartnerLinkId", "");
                    xmlWriter.WriteAttributeString("RoleType", "MyRole");
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("fn:ReceiveParameters");
                    xmlWriter.WriteAttributeString("Id", VelteviaContext.GetUniqueID.ToString());
                    if (structure.hasExtendedDataElementByXmlTargetNode(nodeElement, "timeout"))
                        xmlWriter.WriteAttributeString("timeout", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "timeout"));
                    if (structure.hasExtendedDataElementByXmlTargetNode(nodeElement, "authentication"))
                        xmlWriter.WriteAttributeString("authentication", structure.getExtendedDataValueBooleanByXmlTargetNode(nodeElement, "authentication").ToString());
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    break;
                case "Reply":
                    xmlWriter.WriteStartElement("Implementation");
                    xmlWriter.WriteStartElement("Task");
                    xmlWriter.WriteStartElement("TaskSend");
                    xmlWriter.WriteAttributeString("Implementation", "WebService");
                    xmlWriter.WriteStartElement("WebServiceOperation");
                    xmlWriter.WriteAttributeString("OperationName", "");
                    xmlWriter.WriteStartElement("Partner");
                    xmlWriter.WriteAttributeString("PartnerLinkId", "");
                    xmlWriter.WriteAttributeString("RoleType", "MyRole");
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("fn:ReplyParameters");
                    xmlWriter.WriteAttributeString("Id", VelteviaContext.GetUniqueID.ToString());
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    break;
            }
        }

        /// <summary>
        /// Writes the body of an Activity whose start tag, Id, Name and Text are already written.
        /// In order: the attribute flags, BlockActivity, Description, Deadline,
        /// TransitionRestrictions, graphics, Extensions, the fn step with its instruction and model
        /// attributes, and last the original children this export did not produce. arRecNodes
        /// collects the element names written, and writeNodeUnimportedData uses them as its skip
        /// list.
        /// </summary>
        private void writeActivityElements(XmlElement nodeElement, XmlElement processElement, Structure structure, bool startActivity,
                string restrJoin, string restrSplit, bool compoundStep, int typeVal,
                InstructionType instructionType, String instructionID, String instructionAction, String[] instrExpr, String[] modelAttributes, bool blockActivity)
        {
            ArrayList arRecNodes = new ArrayList();
            try
            {
                // The StartActivity and fn:CompoundStep attributes come before any child element,
                // because the writer accepts attributes only while the Activity start tag is still
                // open.
                if (startActivity)
                {
                    xmlWriter.WriteAttributeString("StartActivity", "true");
                }

                if (compoundStep)
                {
                    xmlWriter.WriteAttributeString("fn:CompoundStep", "true");
                }

                // BlockActivity needs all three conditions: the Submap call, ActivitySetId
                // present, and that value non-empty. writeActivitySet clears the value when no
                // process carries it, which removes the BlockActivity here whenever the activity
                // is written after that.
                if (blockActivity && structure.hasExtendedDataElementByXmlTargetNode(nodeElement, "ActivitySetId") &&
                    !structure.getExtendedDataValueByXmlTargetNode(nodeElement, "ActivitySetId").Equals(string.Empty))
                {

                    xmlWriter.WriteStartElement("BlockActivity");
                    xmlWriter.WriteAttributeString("ActivitySetId", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "ActivitySetId"));
                    xmlWriter.WriteEndElement();
                    arRecNodes.Add("BlockActivity");
                }

                // A Description element is written only when the extended description attribute is
                // non-empty; it is then recorded so the original Description is not copied as
                // well.
                if (structure.getExtendedNodeAttribute(nodeElement, "description").Length > 0)
                {
                    xmlWriter.WriteElementString("Description", structure.getExtendedNodeAttribute(nodeElement, "description"));
                    arRecNodes.Add("Description");
                }

                // The presence of DeadlineDuration alone writes a synchronous Deadline with the
                // duration text and a fixed exception name.
                if (structure.hasExtendedDataElementByXmlTargetNode(nodeElement, "DeadlineDuration"))
                {
                    xmlWriter.WriteStartElement("Deadline");
                    xmlWriter.WriteAttributeString("Execution", "SYNCHR");
                    xmlWriter.WriteElementString("DeadlineDuration", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "DeadlineDuration"));
                    xmlWriter.WriteElementString("ExceptionName", "Workflow");
                    xmlWriter.WriteEndElement();

                    arRecNodes.Add("Deadline");
                }

                // With the calls in writeActivity the split is always XOR, so this block is always
                // written, holding a Join unless restrJoin is empty.
                if (!restrJoin.Equals(String.Empty) || !restrSplit.Equals(String.Empty))
                {
                    xmlWriter.WriteStartElement("TransitionRestrictions");
                    xmlWriter.WriteStartElement("TransitionRestriction");
                    if (!restrJoin.Equals(String.Empty))
                    {
                        xmlWriter.WriteStartElement("Join");
                        xmlWriter.WriteAttributeString("Type", restrJoin);
                        xmlWriter.WriteEndElement();
                    }
                    if (!restrSplit.Equals(String.Empty))
                    {
                        xmlWriter.WriteStartElement("Split");
                        xmlWriter.WriteAttributeString("Type", restrSplit);
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();

                    arRecNodes.Add("TransitionRestrictions");
                }

                // NodeGraphicsInfos and Extensions are recorded unconditionally, so original
                // children with those names are never copied. Extensions is written as an empty
                // element.
                writeNodeGraphicsInfo(nodeElement, structure);
                arRecNodes.Add("NodeGraphicsInfos");

                xmlWriter.WriteElementString("Extensions", "");
                arRecNodes.Add("Extensions");


                // The fn step element is written when any of a step type, model attributes or an
                // instruction id is given. A compound step writes fn:CompoundStep; any other step
                // writes fn:Step with reassign, status and history permissions taken from extended
                // data.
                if (typeVal != (-1) || modelAttributes != null || !instructionID.Equals(String.Empty))
                {
                    if (!compoundStep)
                    {
                        xmlWriter.WriteStartElement("fn:Step");
                        xmlWriter.WriteAttributeString("RequestedInterface", "Approval HTML (FileNet)");
                        // Defaults when the extended data is missing: CanReassign and
                        // CanViewStatus true, CanViewHistory and IgnoreInvalidUsers false.
                        // Reminder is written only when present.
                        xmlWriter.WriteAttributeString("CanReassign", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "CanReassign", "true"));
                        xmlWriter.WriteAttributeString("CanViewStatus", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "CanViewStatus", "true"));
                        xmlWriter.WriteAttributeString("CanViewHistory", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "CanViewHistory", "false"));
                        xmlWriter.WriteAttributeString("IgnoreInvalidUsers", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "IgnoreInvalidUsers", "false"));
                        if (structure.hasExtendedDataElementByXmlTargetNode(nodeElement, "Reminder"))
                        {
                            xmlWriter.WriteAttributeString("Reminder", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "Reminder"));
                        }
                        arRecNodes.Add("fn:Step");
                    }
                    else
                    {
                        xmlWriter.WriteStartElement("fn:CompoundStep");
                        arRecNodes.Add("fn:CompoundStep");
                    }

                    // The instruction element's name follows instructionType. Its Id and Action
                    // come from the caller, which passes a fresh unique id whenever it passes an
                    // action.
                    if (!instructionID.Equals(String.Empty))
                    {
                        switch (instructionType)
                        {
                            case InstructionType.Instruction:
                                xmlWriter.WriteStartElement("Instruction");
                                break;
                            case InstructionType.RBInstruction:
                                xmlWriter.WriteStartElement("RBInstruction");
                                if (structure.hasExtendedDataElementByXmlTargetNode(nodeElement, "ReDo"))
                                    xmlWriter.WriteAttributeString("ReDo", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "ReDo"));
                                break;
                            case InstructionType.WFEInstruction:
                                xmlWriter.WriteStartElement("WFEInstruction");
                                if (structure.hasExtendedDataElementByXmlTargetNode(nodeElement, "Timeout"))
                                    xmlWriter.WriteAttributeString("Timeout", structure.getExtendedDataValueByXmlTargetNode(nodeElement, "Timeout"));
                                break;
                        }

                        xmlWriter.WriteAttributeString("Id", instructionID);
                        xmlWriter.WriteAttributeString("Action", instructionAction);

                        switch (instructionType)
                        {
                            case InstructionType.Instruction:
                                // Each expression value becomes one Expression element with a Val
                                // attribute, in array order; a null array writes none.
                                if (instrExpr != null)
                                {
                                    for (int i = 0; i < instrExpr.Length; i++)
                                    {
                                        xmlWriter.WriteStartElement("Expression");
                                        xmlWriter.WriteAttributeString("Val", instrExpr[i]);
                                        xmlWriter.WriteEndElement();
                                    }
                                }
                                break;
                            case InstructionType.RBInstruction:
                                xmlWriter.WriteAttributeString("ReDo", "");
                                break;
                            case InstructionType.WFEInstruction:
                                xmlWriter.WriteAttributeString("TimeOut", "0");
                                xmlWriter.WriteAttributeString("EventNumLoc", "");
                                break;
                        }

                        xmlWriter.WriteEndElement();
                    }

                    // ModelAttributes holds UI_StepType as an int first, then each string pair
                    // from modelAttributes.
                    if (typeVal != (-1) || modelAttributes != null)
                    {
                        xmlWriter.WriteStartElement("ModelAttributes");

                        if (typeVal != (-1))
                        {
                            xmlWriter.WriteStartElement("ModelAttribute");
                            xmlWriter.WriteAttributeString("Name", "UI_StepType");
                            xmlWriter.WriteAttributeString("Type", "int");
                            xmlWriter.WriteAttributeString("IsArray", "false");

                            xmlWriter.WriteStartElement("Value");
                            xmlWriter.WriteAttributeString("Val", typeVal.ToString());
                            xmlWriter.WriteEndElement();
                            xmlWriter.WriteEndElement();
                        }

                        if (modelAttributes != null)
                        {
                            // modelAttributes is read as name/value pairs, stepping by two, so it
                            // must have an even length. The six-entry arrays in writeActivity
                            // yield three ModelAttribute elements each.
                            for (int j = 0; j < modelAttributes.Length; j += 2)
                            {
                                xmlWriter.WriteStartElement("ModelAttribute");
                                xmlWriter.WriteAttributeString("Name", modelAttributes[j]);
                                xmlWriter.WriteAttributeString("Type", "string");
                                xmlWriter.WriteAttributeString("IsArray", "false");

                                xmlWriter.WriteStartElement("Value");
                                xmlWriter.WriteAttributeString("Val", modelAttributes[j + 1]);
                                xmlWriter.WriteEndElement();
                                xmlWriter.WriteEndElement();

                            }
                        }

                        xmlWriter.WriteEndElement();
                    }

                    // Closes fn:Step or fn:CompoundStep after the instruction and model attributes
                    // it contains.
                    xmlWriter.WriteEndElement();
                }

                // The original node is found by visio id, tool id (FileNetToolID when the node has
                // none) and page. Its children not named in arRecNodes are then copied into the
                // Activity.
                writeNodeUnimportedData(XmlHelper.getAttributeValue(nodeElement, "visioid", ""),
                        XmlHelper.getAttributeValue(nodeElement, "toolid", FileNetToolID),
                        XmlHelper.getAttributeValue(nodeElement, "page", ""),
                        arRecNodes);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        /// <summary>
        /// Writes one Parameter element with mode in for each extended parameter of the node. The
        /// type goes through GetDataFieldType with the declared-type flag discarded, so an xml
        /// parameter is written with Type 'xml'. IsArray comes from bool.ToString, which gives
        /// 'True' or 'False'.
        /// </summary>
        protected void writeExtendedParameters(XmlElement nodeElement, Structure structure)
        {
            XmlNodeList xnlParameters = structure.getExtendedParamList(nodeElement);
            if (xnlParameters != null)
            {
                foreach (XmlElement xnParameter in xnlParameters)
                {

                    xmlWriter.WriteStartElement("Parameter");
                    xmlWriter.WriteAttributeString("Name", structure.getExtendedParamName(xnParameter));
                    xmlWriter.WriteAttributeString("Description", structure.getExtendedParamDescription(xnParameter));
                    xmlWriter.WriteAttributeString("ValueExpr", structure.getExtendedParamValue(xnParameter));
                    bool isDeclaredType;
                    xmlWriter.WriteAttributeString("Type", GetDataFieldType(structure.getExtendedParamType(xnParameter), out isDeclaredType));
                    xmlWriter.WriteAttributeString("IsArray", structure.getExtendedParamIsArray(xnParameter).ToString());
                    xmlWriter.WriteAttributeString("Mode", "in");
                    xmlWriter.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Copies, as raw XML, the children of the node's original element whose qualified Name is
        /// not in arRecNodes. A node with no visio id is skipped.
        /// </summary>
        protected void writeNodeUnimportedData(string sVisioID, string sToolID, string sPage, ArrayList arRecNodes)
        {
            if (sVisioID.Length > 0)
            {
                try
                {
                    // The page is resolved through the Visio document's Pages collection by the
                    // stored page value, and that page's ID is passed on; the visio id must be
                    // numeric for Convert.ToInt32. A failure in either throws and is wrapped by
                    // the handlers below.
                    XmlElement xnUnimportedNodes = ExportContext.GetOriginalNode(TheCurrentDocID.ToString(), TheCurrentDoc.Pages.get_Item(sPage).ID, Convert.ToInt32(sVisioID), sToolID);
                    if (xnUnimportedNodes != null)
                    {
                        // The names are moved into a Hashtable for lookups. The Contains check
                        // adds a name recorded twice only once, where Add alone would throw on the
                        // second.
                        Hashtable htRecNodes = new Hashtable();

                        //When writing nodes, we need to make sure to filter the proper tags as we exported them.
                        foreach (object o in arRecNodes)
                        {
                            if (!htRecNodes.Contains(o))
                            {
                                htRecNodes.Add(o.ToString(), o);
                            }
                        }

                        //Need to iterate over all the nodes still in the original node that were not imported.
                        for (int i = 0; i < xnUnimportedNodes.ChildNodes.Count; i++)
                        {
                            // Name includes the prefix, so an fn:Step in the original is matched
                            // by the recorded 'fn:Step'.
                            string strName = xnUnimportedNodes.ChildNodes[i].Name;

                            if (!htRecNodes.Contains(strName))
                            {
                                xmlWriter.WriteRaw(xnUnimportedNodes.ChildNodes[i].OuterXml);
                            }
                        }
                    }

                }
                catch (VelteviaException bex)
                {
                    bex.TraceError();
                    throw bex;
                }
                catch (Exception ex)
                {
                    VelteviaException bex = new VelteviaException(ex);
                    bex.ProcessError();
                    throw bex;
                }
            }
        }

        /// <summary>
        /// Same arrangement as writeActivities: the base-written transitions go inside a
        /// Transitions element, followed by the original unimported transitions unless
        /// ExtractRegion is set. The end element is reached only when nothing was thrown.
        /// </summary>
        protected override void writeTransitions(XmlElement processElement, Structure structure)
        {
            xmlWriter.WriteStartElement("Transitions");

            try
            {
                base.writeTransitions(processElement, structure);

                if (!ExtractRegion)
                {
                    writeExtraTransitions(processElement);
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Appends, as raw XML, the original transitions that ExportContext lists as unimported for
        /// this document and page, with their InternalID attribute removed first.
        /// </summary>
        protected void writeExtraTransitions(XmlElement processElement)
        {
            try
            {
                XmlNodeList xnlEdges = ExportContext.GetUnimportedTransitions(TheCurrentDocID.ToString(), Convert.ToInt32(structure.getProcessVisioPageId(processElement)));
                if (xnlEdges != null)
                {
                    foreach (XmlNode xnEdge in xnlEdges)
                    {
                        // We need to remove the InternalID element we added so that document validates against the XSD
                        if (xnEdge.Attributes["InternalID"] != null)
                            xnEdge.Attributes.Remove(xnEdge.Attributes["InternalID"]);

                        xmlWriter.WriteRaw(xnEdge.OuterXml);
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        protected override void writeTransition(XmlElement edgeElement, XmlElement processElement, Structure structure)
        {
            string strName = "";
            XmlElement fromNode;
            XmlElement toNode;


            try
            {
                // An edge is written only when it should be exported and both of its end nodes
                // resolve; otherwise nothing at all is written for it.
                if (structure.getNodeShouldExport(edgeElement))
                {
                    fromNode = structure.getEdgeFromNode(edgeElement);
                    toNode = structure.getEdgeToNode(edgeElement);

                    if ((fromNode != null) && (toNode != null))
                    {
                        xmlWriter.WriteStartElement("Transition");

                        strName = structure.getNodeNewId(edgeElement).ToString();
                        xmlWriter.WriteAttributeString("Id", strName);

                        // The name falls back from the extended name to the edge text, each cut to
                        // MAXNAMELENGTH, and then to 'UniqueID' plus the edge's new id, for
                        // example 'UniqueID42'.
                        strName = Utilities.shortenString(structure.getExtendedNodeAttribute(edgeElement, "name"), MAXNAMELENGTH);
                        if (strName.Length == 0)
                        {
                            strName = Utilities.shortenString(structure.getNodeText(edgeElement), MAXNAMELENGTH);
                            if (strName.Length == 0)
                            {
                                strName = "UniqueID" + structure.getNodeNewId(edgeElement).ToString();
                            }
                        }
                        xmlWriter.WriteAttributeString("Name", strName);

                        // From and To carry the new ids of the end nodes, matching the Id values
                        // written by writeActivity.
                        strName = structure.getNodeNewId(fromNode).ToString();
                        xmlWriter.WriteAttributeString("From", strName);

                        strName = structure.getNodeNewId(toNode).ToString();
                        xmlWriter.WriteAttributeString("To", strName);

                        strName = "1";
                        // Every transition is written with Quantity 1.
                        xmlWriter.WriteAttributeString("Quantity", strName);

                        // The description is the extended description cut to MAXDESCRIPTIONLENGTH,
                        // or the full edge text when that is empty.
                        strName = Utilities.shortenString(structure.getExtendedNodeAttribute(edgeElement, "description"), MAXDESCRIPTIONLENGTH);
                        if (strName.Length <= 0)
                        {
                            strName = structure.getNodeText(edgeElement);
                        }
                        xmlWriter.WriteElementString("Description", strName);

                        // A conditional flow writes its text as a CONDITION and a default flow as
                        // OTHERWISE; any other mapped id writes no Condition. WriteString escapes
                        // the text.
                        if (structure.getNodeMappedId(edgeElement) == VendorContext.FlowConditionID)
                        {
                            xmlWriter.WriteStartElement("Condition");
                            xmlWriter.WriteAttributeString("Type", "CONDITION");
                            xmlWriter.WriteString(structure.getNodeText(edgeElement));
                            xmlWriter.WriteEndElement();
                        }
                        else if (structure.getNodeMappedId(edgeElement) == VendorContext.FlowDefaultID)
                        {
                            xmlWriter.WriteStartElement("Condition");
                            xmlWriter.WriteAttributeString("Type", "OTHERWISE");
                            xmlWriter.WriteString(structure.getNodeText(edgeElement));
                            xmlWriter.WriteEndElement();
                        }

                        writeConnectorGraphicsInfo(edgeElement, structure);


                        // For transitions, only extended data named Id, Name or Description is
                        // kept out of ExtendedAttributes.
                        string[] exemptionList = { "Id", "Name", "Description" };
                        writeExtendedDatas_To_ExtendedAttributes(edgeElement, exemptionList);

                        xmlWriter.WriteEndElement();
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Writes one ConnectorGraphicsInfo with page, tool id, mapped name and colors, and a
        /// coordinate list of two points, the start and the end of the edge.
        /// </summary>
        protected override void writeConnectorGraphicsInfo(XmlElement edgeElement, Structure structure)
        {
            try
            {
                xmlWriter.WriteStartElement("ConnectorGraphicsInfo");

                xmlWriter.WriteAttributeString("Page", structure.getNodePage(edgeElement));
                xmlWriter.WriteAttributeString("ToolId", FileNetToolID);
                xmlWriter.WriteAttributeString("MappedName", structure.getNodeMappedName(edgeElement));
                // Colors are written as the decimal form of ToArgb, the packed alpha, red, green
                // and blue value.
                xmlWriter.WriteAttributeString("BorderColor", structure.getNodeBorderColor(edgeElement).ToArgb().ToString());
                xmlWriter.WriteAttributeString("FillColor", structure.getNodeFillForeground(edgeElement).ToArgb().ToString());

                xmlWriter.WriteStartElement("CoordinatesList");
                xmlWriter.WriteStartElement("Coordinates");
                xmlWriter.WriteAttributeString("XCoordinate", structure.getEdgeXPixelStart(edgeElement).ToString());
                xmlWriter.WriteAttributeString("YCoordinate", structure.getEdgeYPixelStart(edgeElement).ToString());
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("Coordinates");
                xmlWriter.WriteAttributeString("XCoordinate", structure.getEdgeXPixelEnd(edgeElement).ToString());
                xmlWriter.WriteAttributeString("YCoordinate", structure.getEdgeYPixelEnd(edgeElement).ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();

                // writeExtendedGraphicsInfo does nothing in this class, so nothing is added before
                // the element is closed after the handlers.
                writeExtendedGraphicsInfo(edgeElement, structure);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Not applicable to this export.
        /// </summary>
        protected override void writeExtendedGraphicsInfo(XmlElement nodeElement, Structure structure)
        {
            // do nothing
        }

        /// <summary>
        /// This function writes the extended data of the element as extended attributes.
        /// </summary>
        /// <param name="edgeElement"></param>
        /// <param name="exemptionList"></param>
        private void writeExtendedDatas_To_ExtendedAttributes(XmlElement edgeElement, string[] exemptionList)
        {
            // The query is extended/data followed by one predicate that excludes every exempted
            // name. For Id, Name and Description it reads extended/data[@name!='Id' and
            // @name!='Name' and @name!='Description']. An empty list leaves the bare path, which
            // selects all data elements.
            string xpathSelect = "extended/data";
            string nextSearch = "[@name!='";
            string concatString = "' and @name!='";
            string nextSearchEnd = "']";
            string contextPathQuery = null;
            XPathNavigator metaIterator = null;
            XPathNodeIterator iDataNodes = null;
            XmlElement currentNode = null;
            try
            {
                //Exempted Values should NOT be written
                int length = exemptionList.Length;
                contextPathQuery = xpathSelect;
                if (length > 0)
                {
                    contextPathQuery = contextPathQuery + nextSearch + exemptionList[0];
                    for (int i = 1; i < length; i++)
                    {
                        contextPathQuery = contextPathQuery + concatString + exemptionList[i];
                    }
                    contextPathQuery += nextSearchEnd;
                }

                metaIterator = edgeElement.CreateNavigator();
                iDataNodes = metaIterator.Select(contextPathQuery);

                // ExtendedAttributes is always written. It is empty when every data element is
                // exempted or when the element has none.
                xmlWriter.WriteStartElement("ExtendedAttributes");

                while (iDataNodes.MoveNext())
                {
                    // Each XPath result is mapped back to its XmlElement through IHasXmlNode,
                    // which a navigator created from an XmlElement provides.
                    currentNode = (XmlElement)((IHasXmlNode)iDataNodes.Current).GetNode();
                    if (currentNode != null)
                    {
                        writeDataToExtendedAttribute(currentNode);
                    }
                }

                xmlWriter.WriteEndElement();
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Call this method on the extended data node to write the XML that matches it.
        /// </summary>
        /// <param name="node"></param>
        private void writeDataToExtendedAttribute(XmlElement node)
        {
            // Attributes missing from the data element are written as empty strings, through the
            // defaults passed to getAttributeValue.
            xmlWriter.WriteStartElement("ExtendedAttribute");

            //Unique ID, e.g. fn:AnimationIndexTally
            xmlWriter.WriteAttributeString("Name", XmlHelper.getAttributeValue(node, "xmltargetnode", ""));

            //Value, e.g. 2
            xmlWriter.WriteAttributeString("Value", XmlHelper.getAttributeValue(node, "value", ""));

            //GUI label, e.g. Animation Index Tally
            xmlWriter.WriteAttributeString("AttrName", XmlHelper.getAttributeValue(node, "name", ""));

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Used to close the proces off correctly.
        /// </summary>
        protected override void writeEndProcess(XmlElement processElement, Structure structure)
        {
            try
            {
                // Original process children are copied before the WorkflowProcess is closed, so
                // they stay inside it.
                writeUnimportedProcessInfo(processElement);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }

            // Closes the WorkflowProcess opened in WriteBeginProcess. It sits after the handlers,
            // so it is not reached when copying fails.
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Copies, as raw XML, each child of the original WorkflowProcess for this page whose local
        /// name is none of the five parts written by the export, such as an original Applications
        /// element.
        /// </summary>
        protected void writeUnimportedProcessInfo(XmlElement processElement)
        {
            // DataFields is on the list because writeUnimportedDataFields already merges the
            // original fields one by one into the exported DataFields.
            string[] xmlNames = { "ProcessHeader", "Activities", "Transitions", "DataFields", "ActivitySets" };

            try
            {
                XmlNode xmlNodeUnimportedProc = ExportContext.GetOriginalWfProcess(TheCurrentDocID.ToString(), Convert.ToInt32(structure.getProcessVisioPageId(processElement)));
                if (xmlNodeUnimportedProc != null)
                {
                    for (int i = 0; i < xmlNodeUnimportedProc.ChildNodes.Count; i++)
                    {
                        string strName = xmlNodeUnimportedProc.ChildNodes[i].LocalName;
                        bool bExportNode = false;
                        foreach (string xmlName in xmlNames)
                        {
                            if (xmlName == strName)
                            {
                                bExportNode = true;
                                break;
                            }
                        }
                        if (!bExportNode)
                        {
                            xmlWriter.WriteRaw(xmlNodeUnimportedProc.ChildNodes[i].OuterXml);
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        /// <summary>
        /// Writes out all the data nodes as data fields.
        /// </summary>
        /// <param name="structure"></param>
        /// <param name="processElement"></param>
        protected override void writeDataFields(Structure structure, XmlElement processElement)
        {
            try
            {
                // For FileNet a pool is the process: its fields are those of its pool and those
                // defined with no pool selected, which the process holds.
                XmlNodeList xnlDataFields = processElement.SelectNodes("extended/dataField | nodes/node[@BPMNType='Pool'][1]/extended/dataField");
                // The selected fields come in document order: the process's own fields and those
                // of its first Pool node. Hashtable.Add throws on a repeated name, so a name
                // defined both at process level and on that pool makes the export fail through the
                // handlers below.
                Hashtable htDataFields = new Hashtable();

                if (xnlDataFields != null)
                {
                    IEnumerator iEnum = xnlDataFields.GetEnumerator();
                    int iCounter;

                    xmlWriter.WriteStartElement("DataFields");

                    // Ids are 1, 2, 3 and so on in selection order, restarting for each process,
                    // so a field's Id depends on its position and not on the field itself.
                    iCounter = 0;
                    while (iEnum.MoveNext())
                    {
                        iCounter++;
                        XmlNode xnDataField = (XmlNode)iEnum.Current;
                        writeDataField(structure, (XmlElement)xnDataField, iCounter);

                        //Need to set up Hashtable of recorded Datafields here.
                        string strAttr = structure.getExtendedDataFieldName((XmlElement)xnDataField);
                        // The table is keyed by field name, the same key writeUnimportedDataFields
                        // reads from each original DataField's Name attribute.
                        htDataFields.Add(strAttr, strAttr);
                    }

                    //Need to iterate over all of the DataFields still in the original node that were not imported.
                    writeUnimportedDataFields(htDataFields, processElement);

                    xmlWriter.WriteEndElement();
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        /// <summary>
        /// Writes a parameter as a DataField with the same layout as writeDataField, but it reads
        /// the parameter accessors and marks the field with MergeType override instead of default.
        /// </summary>
        protected void writeDataFieldForParameter(Structure structure, XmlElement xnDataField, int iIDCounter)
        {
            try
            {
                xmlWriter.WriteStartElement("DataField");

                xmlWriter.WriteAttributeString("Id", iIDCounter.ToString());
                xmlWriter.WriteAttributeString("Name", structure.getExtendedParamName(xnDataField));
                // IsArray is upper-cased, which gives TRUE or FALSE.
                xmlWriter.WriteAttributeString("IsArray", structure.getExtendedParamIsArray(xnDataField).ToString().ToUpper());
                xmlWriter.WriteStartElement("DataType");
                bool isDeclaredType;
                String mappedType = GetDataFieldType(structure.getExtendedParamType(xnDataField), out isDeclaredType);
                // A declared type refers by Id to one of the TypeDeclarations; any other mapped
                // type goes into BasicType.
                if (isDeclaredType)
                {
                    xmlWriter.WriteStartElement("DeclaredType");
                    xmlWriter.WriteAttributeString("Id", mappedType);
                    xmlWriter.WriteEndElement();
                }
                else
                {
                    xmlWriter.WriteStartElement("BasicType");
                    xmlWriter.WriteAttributeString("Type", mappedType);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();

                xmlWriter.WriteElementString("InitialValue", "");
                xmlWriter.WriteElementString("Description", structure.getExtendedParamDescription(xnDataField));

                xmlWriter.WriteStartElement("fn:Field");
                xmlWriter.WriteAttributeString("MergeType", "override");
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Writes one DataField: a numeric Id from the caller's counter, the field name, an
        /// upper-case IsArray, a DeclaredType or BasicType chosen by GetDataFieldType, an empty
        /// InitialValue, the description, and an fn:Field with MergeType default. For type
        /// 'workflowGroup' the DataType is DeclaredType with Id participant; for 'integer' it is
        /// BasicType INTEGER.
        /// </summary>
        protected override void writeDataField(Structure structure, XmlElement xnDataField, int iIDCounter)
        {
            try
            {
                xmlWriter.WriteStartElement("DataField");

                xmlWriter.WriteAttributeString("Id", iIDCounter.ToString());
                xmlWriter.WriteAttributeString("Name", structure.getExtendedDataFieldName(xnDataField));
                xmlWriter.WriteAttributeString("IsArray", structure.getExtendedDataFieldIsArray(xnDataField).ToString().ToUpper());
                xmlWriter.WriteStartElement("DataType");
                bool isDeclaredType;
                String mappedType = GetDataFieldType(structure.getExtendedDataFieldType(xnDataField), out isDeclaredType);
                if (isDeclaredType)
                {
                    xmlWriter.WriteStartElement("DeclaredType");
                    xmlWriter.WriteAttributeString("Id", mappedType);
                    xmlWriter.WriteEndElement();
                }
                else
                {
                    xmlWriter.WriteStartElement("BasicType");
                    xmlWriter.WriteAttributeString("Type", mappedType);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();

                xmlWriter.WriteElementString("InitialValue", "");
                xmlWriter.WriteElementString("Description", structure.getExtendedDataFieldDescription(xnDataField));

                xmlWriter.WriteStartElement("fn:Field");
                xmlWriter.WriteAttributeString("MergeType", "default");
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        /// <summary>
        /// Used to copy all of the datafields existing from the original node into this node as well.
        /// Hashtable hsDataFields represents the unique dataFields that we are exporting as part of the file.
        /// </summary>
        protected void writeUnimportedDataFields(Hashtable hsDataFields, XmlElement processElement)
        {
            try
            {
                // The original WorkflowProcess is found by document id and the process's Visio
                // page id; when there is none, nothing is copied.
                XmlNode xmlNodeWfProc = ExportContext.GetOriginalWfProcess(TheCurrentDocID.ToString(), Convert.ToInt32(structure.getProcessVisioPageId(processElement)));
                XmlNode xmlNodeDataFields = null;

                if (xmlNodeWfProc != null)
                {
                    bool bFound = false;
                    //Locate the DataFields by iterating over the children of the workflow process.
                    for (int i = 0; i < xmlNodeWfProc.ChildNodes.Count; i++)
                    {
                        // Only the first child named DataFields is used, and the variable keeps
                        // pointing at it after the break.
                        xmlNodeDataFields = xmlNodeWfProc.ChildNodes[i];

                        string strName = xmlNodeDataFields.Name;
                        if ("DataFields" == strName)
                        {
                            bFound = true;
                            break;
                        }
                    }

                    // When no DataFields child exists, bFound stays false and xmlNodeDataFields is
                    // left at the last child, which is why that variable is read only under this
                    // check.
                    if (bFound)
                    {
                        //At this point, we are sure that xmlNodeDataFields is the DataFields element.
                        for (int i = 0; i < xmlNodeDataFields.ChildNodes.Count; i++)
                        {
                            // Original DataField children whose Name is not a key in the table are
                            // copied as-is.
                            string strKey = XmlHelper.getAttributeValue(xmlNodeDataFields.ChildNodes[i], "Name", "");
                            //Here we are exempting all data fields child nodes, regardless
                            //if we did export them or not, pull all unexported datafields through.
                            if (!hsDataFields.ContainsKey(strKey))
                            {
                                // Written inside the DataFields element opened by writeDataFields,
                                // after the exported fields.
                                xmlWriter.WriteRaw(xmlNodeDataFields.ChildNodes[i].OuterXml);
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
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Used to copy all of the pools of the same process existing in the original package as well.
        /// Hashtable hsPools represents the unique pools that we are exporting as part of the file.
        /// </summary>
        protected void writeUnimportedPools(Hashtable hsPools, XmlElement processElement)
        {
            XmlNode xmlNodeWfProc = null;
            string strProcessId = null;
            XmlElement xmlNodeDoc = null;
            XmlNode xmlNodePools = null;
            string strEvalProcessId = null;
            string strPoolId = null;
            try
            {
                // The original process's Id is the link: only pools whose Process attribute equals
                // it are copied, and nothing is copied when the original process has no Id.
                xmlNodeWfProc = ExportContext.GetOriginalWfProcess(TheCurrentDocID.ToString(), Convert.ToInt32(structure.getProcessVisioPageId(processElement)));
                if (xmlNodeWfProc != null)
                {
                    strProcessId = XmlHelper.getAttributeValue(xmlNodeWfProc, "Id", String.Empty);
                    if (strProcessId.Length > 0)
                    {


                        // Pools are searched in the whole original package, not just on the
                        // process's page. A pool is copied when it belongs to the same process Id
                        // and was not exported as a pool drawn from it.
                        xmlNodeDoc = xmlNodeWfProc.OwnerDocument.DocumentElement;

                        //The unimported pool may not necessarily be in the same activePage as the imported pool that 
                        //was copied.
                        //It simply needs to be within the same process.
                        for (int i = 0; i < xmlNodeDoc.ChildNodes.Count; i++)
                        {
                            //Find the pools element within the package.
                            if (xmlNodeDoc.ChildNodes[i].Name == "Pools")
                            {
                                // Only the first Pools child of the original root is searched.
                                xmlNodePools = xmlNodeDoc.ChildNodes[i];
                                break;
                            }
                        }
                        if (xmlNodePools != null)
                        {
                            //Traverse each Pool child of the pools section
                            for (int i = 0; i < xmlNodePools.ChildNodes.Count; i++)
                            {
                                strEvalProcessId = XmlHelper.getAttributeValue(xmlNodePools.ChildNodes[i], "Process", "");
                                if (strEvalProcessId.Equals(strProcessId))
                                {
                                    //Check to see if this element is the same one that we exported.
                                    strPoolId = XmlHelper.getAttributeValue(xmlNodePools.ChildNodes[i], "Id", "");
                                    // hsPools is keyed by the out ids recorded in writePools, and
                                    // a pool correlated by CorrelateIdsFromOriginalDocument
                                    // carries its original Id there, so that original is not
                                    // written a second time. For example, with original pools A
                                    // and B of the same process and a drawn pool correlated to A,
                                    // only B is copied.
                                    if (!hsPools.ContainsKey(strPoolId))
                                    {
                                        // The raw pool lands inside the Pools element that
                                        // WriteBeginPackage opened, after the drawn Pool elements.
                                        xmlWriter.WriteRaw(xmlNodePools.ChildNodes[i].OuterXml);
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
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }


        /// <summary>
        /// Writes an Implementation with a TaskApplication named 'task' plus the activity id, for
        /// instance 'task42'. Its DataMappings hold the node's data fields first, as inout
        /// mappings, and then its parameters, as in mappings. When the node has neither, nothing is
        /// written.
        /// </summary>
        protected override void writeImplementation(Structure structure, XmlElement nodeElement, string sActivityID)
        {
            // The owner process is passed on so that each field's type can be read from the
            // process-level definition with the same id.
            XmlElement parentProcess = structure.getNodeOwnerProcess(nodeElement);
            XmlNodeList xnlDataFields = structure.getExtendedDataFieldList(nodeElement);
            XmlNodeList xnlParameters = structure.getExtendedParamList(nodeElement);
            if ((xnlDataFields != null && xnlDataFields.Count > 0) || (xnlParameters != null && xnlParameters.Count > 0))
            {
                xmlWriter.WriteStartElement("Implementation");
                xmlWriter.WriteStartElement("Task");
                xmlWriter.WriteStartElement("TaskApplication");
                xmlWriter.WriteAttributeString("Id", "task" + sActivityID);
                xmlWriter.WriteStartElement("DataMappings");
                writeActualParameters(structure, xnlDataFields, parentProcess);
                writeParameters(structure, xnlParameters);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one DataMapping for each data field, in list order; a null or empty list writes
        /// nothing.
        /// </summary>
        protected override void writeActualParameters(Structure structure, XmlNodeList xnlDataFields, XmlElement processElement)
        {
            if (xnlDataFields != null)
            {
                if (xnlDataFields.Count > 0)
                {
                    try
                    {
                        IEnumerator iEnum = xnlDataFields.GetEnumerator();
                        XmlNode xnDataField;
                        while (iEnum.MoveNext())
                        {
                            xnDataField = (XmlNode)iEnum.Current;
                            writeActualParameter(structure, (XmlElement)xnDataField, processElement);
                        }
                    }
                    catch (VelteviaException bex)
                    {
                        bex.TraceError();
                        throw bex;
                    }
                    catch (Exception ex)
                    {
                        VelteviaException bex = new VelteviaException(ex);
                        bex.ProcessError();
                        throw bex;
                    }
                }
            }
        }

        /// <summary>
        /// Works like writeActualParameters but for parameters, passing each one to writeParameter;
        /// a null or empty list writes nothing.
        /// </summary>
        protected void writeParameters(Structure structure, XmlNodeList xnlParameters)
        {
            if (xnlParameters != null)
            {
                if (xnlParameters.Count > 0)
                {
                    XmlNode xnlParameter;
                    IEnumerator iEnum = xnlParameters.GetEnumerator();
                    try
                    {
                        while (iEnum.MoveNext())
                        {
                            xnlParameter = (XmlNode)iEnum.Current;
                            writeParameter(structure, (XmlElement)xnlParameter);
                        }
                    }
                    catch (VelteviaException bex)
                    {
                        bex.TraceError();
                        throw bex;
                    }
                    catch (Exception ex)
                    {
                        VelteviaException bex = new VelteviaException(ex);
                        bex.ProcessError();
                        throw bex;
                    }
                }
            }
        }

        protected override void writeActualParameter(Structure structure, XmlElement xeDataField, XmlElement elemProcess)
        {
            // The node's field is matched by id to the field defined on the process. That root
            // field supplies Type and IsArray, while Description comes from the node's own field.
            string strDataFieldId = structure.getExtendedDataFieldId(xeDataField);
            XmlElement xeRootDataField = structure.getExtendedDataFieldElementByID(elemProcess, strDataFieldId, false);

            bool bTemp;
            string sType;
            xmlWriter.WriteStartElement("DataMapping");
            string sName = XmlHelper.getAttributeValue(xeDataField, "name", String.Empty);
            // Formal and Actual are both the field's name and Direction is inout, so the step
            // reads and writes the same field.
            xmlWriter.WriteAttributeString("Formal", sName);
            xmlWriter.WriteAttributeString("Direction", "inout");
            xmlWriter.WriteStartElement("Actual");
            xmlWriter.WriteString(sName);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("fn:Parameter");
            xmlWriter.WriteAttributeString("Description", structure.getExtendedDataFieldDescription(xeDataField));
            // The type name for fn:Parameter is GetDataFieldType's result in lower case, with
            // datetime turned into time and integer into int. For example, 'datetime' gives
            // DATETIME, then datetime, then time; 'workflowGroup' gives participant; an unknown id
            // gives string.
            switch (GetDataFieldType(structure.getExtendedDataFieldType(xeRootDataField), out bTemp).ToLower())
            {
                case "datetime":
                    sType = "time";
                    break;
                case "integer":
                    sType = "int";
                    break;
                default:
                    sType = GetDataFieldType(structure.getExtendedDataFieldType(xeRootDataField), out bTemp).ToLower();
                    break;
            }
            xmlWriter.WriteAttributeString("Type", sType);
            // IsArray uses bool.ToString, giving True or False, unlike the upper-case form in
            // DataField.
            xmlWriter.WriteAttributeString("IsArray", structure.getExtendedDataFieldIsArray(xeRootDataField).ToString());
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }

        protected void writeParameter(Structure structure, XmlElement xnlParameter)
        {
            bool bTemp;
            string sType;

            xmlWriter.WriteStartElement("DataMapping");
            string sName = XmlHelper.getAttributeValue(xnlParameter, "name", String.Empty);
            xmlWriter.WriteAttributeString("Formal", sName);
            xmlWriter.WriteAttributeString("Direction", "in");
            xmlWriter.WriteStartElement("Actual");
            // Actual is the parameter's value expression rather than its name, and the mapping is
            // in only.
            xmlWriter.WriteString(structure.getExtendedParamValue(xnlParameter));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("fn:Parameter");
            xmlWriter.WriteAttributeString("Description", structure.getExtendedParamDescription(xnlParameter));
            // Same type mapping as writeActualParameter, applied to the parameter's own type.
            switch (GetDataFieldType(structure.getExtendedParamType(xnlParameter), out bTemp).ToLower())
            {
                case "datetime":
                    sType = "time";
                    break;
                case "integer":
                    sType = "int";
                    break;
                default:
                    sType = GetDataFieldType(structure.getExtendedParamType(xnlParameter), out bTemp).ToLower();
                    break;
            }
            xmlWriter.WriteAttributeString("Type", sType);
            xmlWriter.WriteAttributeString("IsArray", structure.getExtendedParamIsArray(xnlParameter).ToString());
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Maps a stored type id, matched case-sensitively, to its exported type. The five basic
        /// ids map to upper-case basic types, and xml, workflowGroup and attachment map to the
        /// TypeDeclarations ids with isDeclaredType true. Any other id, 'String' or 'Integer' with
        /// capitals included, gives lower-case 'string' as a basic type.
        /// </summary>
        protected string GetDataFieldType(string typeId, out bool isDeclaredType)
        {
            isDeclaredType = false;
            switch (typeId)
            {
                case "string":
                    return "STRING";
                case "integer":
                    return "INTEGER";
                case "boolean":
                    return "BOOLEAN";
                case "datetime":
                    return "DATETIME";
                case "float":
                    return "FLOAT";
                case "xml":
                    isDeclaredType = true;
                    return "xml";
                case "workflowGroup":
                    isDeclaredType = true;
                    return "participant";
                case "attachment":
                    isDeclaredType = true;
                    return "attachment";
                default:
                    //must be set to some default; here we default to string
                    return "string";
            }
        }

        protected override void addDefaultPoolLane(Structure structure)
        {
            try
            {
                // Same-named pools and lanes are merged before the default pool and lane are added
                // with two fresh unique ids, so the default is added to the already merged
                // structure.
                structure.structureMergeSameNamePoolsLanes();
                structure.structureAddDefaultPool_andLane(VelteviaContext.GetUniqueID, VelteviaContext.GetUniqueID);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }
        /// <summary>
        /// Selects which instruction element writeActivityElements writes for a step: Instruction,
        /// the rollback variant or the event-wait variant, each with its own extra attributes.
        /// </summary>
        private enum InstructionType { Instruction, RBInstruction, WFEInstruction }
    }
}
