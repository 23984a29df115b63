/*
 * Reads a BPMN process package held as an XML document (m_xmlInputDocument) into the Structure
 * model, filling processes, pools, nodes and edges with names, extended data, mapped shape IDs and
 * graphics values. Each overridden read method fills the element held in the shared fields
 * m_currentProcess, m_currentNodeElement or m_currentEdgeElement and then calls its base version,
 * so those fields must point at the right structure element before a reader runs. Artifacts are
 * read into a newly created process before the base process reading, and message flows and
 * associations are read in a separate pass that resolves Source and Target ids across all
 * processes. For each activity, its Event, Implementation or Route child picks a fixed shape ID
 * through the event, implementation and route helpers, which also store that child's details as
 * extended data. Every artifact, message flow and association input element is tagged with the id
 * of the structure element it produced.
 */
using System;
using System.Data;
using System.Drawing;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;

using TelveBex.Engine.Structure;
using TelveBex.Utility;
using TelveBex.Partner.Shapes;

using static TelveBex.Engine.Structure.Structure;


namespace TelveBex.Partner.Import
{
    /// <summary>
    /// Base class for an BPMN import class. All other BPMN import classes must derive from this class.
    /// </summary>
    public class BPMNImport : FileImportBase
    {
    
        // constants
        private const string PREFIX = "pf:";

        /// <summary>
        /// constructor
        /// </summary>
        public BPMNImport(Structure structure) : 
            base(structure) 
        {
            // The base constructor has already run with the same structure argument when this body
            // executes, and m_structure is read here after it.
            m_importShapes = new ShapeBase(m_structure);
        }

        /// <summary>
        /// Fills the package-level data from the document root: the Name attribute, the
        /// PackageHeader Description text, and CreationDate, Version and Author as extended data on
        /// the processes element, before calling base.readPackage. Each optional header element is
        /// skipped when absent, so a document with no headers still imports, with only the name
        /// set, or an empty name when the root has no Name attribute.
        /// </summary>
        protected override void readPackage()
        {
            try
            {

                // set complete process names and description
                m_structure.setProcessesName(XmlHelper.getAttributeValue(m_xmlInputDocument.DocumentElement, "Name", string.Empty));
                // The path is relative to DocumentElement, so only a PackageHeader that is a
                // direct child of the root is found.
                XmlNode xn = m_xmlInputDocument.DocumentElement.SelectSingleNode("./PackageHeader/Description");
                if (xn != null)
                {
                    // The description is the text value of the element; when the element is
                    // missing the processes description is not touched.
                    m_structure.setProcessesDescription(XmlHelper.getTextValue(xn));
                }

                // Additional DocumentProperty to complete process properties
                XmlNode xn2 = m_xmlInputDocument.DocumentElement.SelectSingleNode("./PackageHeader/Created");
                if (xn2 != null)
                {
                    // Each extended data entry is written as a pair, first the value and then its
                    // XML target node name; here the entry and its target are both CreationDate,
                    // and the same pairing is used for every extended data value in this class.
                    m_structure.setExtendedDataValueByName(m_structure.getProcessesElement(), "CreationDate", XmlHelper.getTextValue(xn2));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_structure.getProcessesElement(), "CreationDate", "CreationDate");
                }

                // Additional DocumentProperty to complete process properties
                XmlNode xn3 = m_xmlInputDocument.DocumentElement.SelectSingleNode("RedefinableHeader/Version");
                // RedefinableHeader has no leading ./ but is still selected as a child of the root
                // element, like PackageHeader above.
                if (xn3 != null)
                {
                    m_structure.setExtendedDataValueByName(m_structure.getProcessesElement(), "Version", XmlHelper.getTextValue(xn3));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_structure.getProcessesElement(), "Version", "Version");
                }

                // Additional DocumentProperty to complete process properties
                XmlNode xn4 = m_xmlInputDocument.DocumentElement.SelectSingleNode("RedefinableHeader/Author");
                if (xn4 != null)
                {
                    m_structure.setExtendedDataValueByName(m_structure.getProcessesElement(), "Author", XmlHelper.getTextValue(xn4));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_structure.getProcessesElement(), "Author", "Author");
                }

                // The base package reading is reached only when all the steps above succeed; an
                // exception before it skips the base call and goes to the catch branches.
                base.readPackage();
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                // Exceptions already of type VelteviaException are traced and rethrown as they are.
                // Any other exception is wrapped once and processed, so the callers up the chain
                // only trace it.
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
        /// All information from the BPMN artifact node must be read and stored in an element. 
        /// BPMN artifact nodes are Data Objects, Groups and Annotations
        /// If there are artifacts, a new process structure is created as artifact container.
        /// </summary>
        private void readArtifacts()
        {
            // Reads every Artifacts/Artifact child of the root into nodes of one new process,
            // created only when at least one artifact exists. Each node is created, flagged for
            // export, filled by readArtifact, and then its ATT_ID is copied onto the input
            // artifact as ATT_INTERNAL_ID, linking the XML element to the structure node that came
            // from it.
            try
            {
                // read artifacts (Data-Objects/groups, Annotations)
                XmlNodeList artifacts = m_xmlInputDocument.DocumentElement.SelectNodes("Artifacts/Artifact");
                
                // create a new process as artifact container
                if (artifacts != null && artifacts.Count > 0)
                {
                    // The new container replaces m_currentProcess; with zero artifacts this line
                    // is skipped and m_currentProcess keeps whatever value it had before.
                    m_currentProcess = m_structure.createAndAddProcessElement();

                    for (int i = 0; i < artifacts.Count; i++)
                    {
                        // read artifact
                        XmlElement artifact = (XmlElement)artifacts[i];

                        // The node is created inside m_currentProcess and held in
                        // m_currentNodeElement because readArtifact and readNodeGraphicsInfo write
                        // to that field rather than to a parameter.
                        m_currentNodeElement = m_structure.createAndAddNodeElement(m_currentProcess);

                        // If no node is created, the artifact is skipped without error and its
                        // input element gets no ATT_INTERNAL_ID attribute.
                        if (m_currentNodeElement != null)
                        {
                            // set node information
                            m_structure.setNodeShouldExport(m_currentNodeElement, true);

                            // m_currentNodeElement is both the first argument and the field
                            // readArtifact writes to, so here they refer to the same element.
                            readArtifact(m_currentNodeElement, artifact);

                            // only used for exchange purpose
                            string sCurrentElementId = XmlHelper.getAttributeValue(m_currentNodeElement, ATT_ID, string.Empty);
                            // The id is read only after readArtifact has run; when the node
                            // carries no ATT_ID attribute an empty string is written.
                            XmlHelper.setAttributeValue(artifact, ATT_INTERNAL_ID, sCurrentElementId);
                        }
                    }
                }
            }
            catch(VelteviaException bex)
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
        /// Maps one BPMN artifact onto the node held in m_currentNodeElement; the xeCurrentArtifact
        /// argument is not read, and the same field is passed on to base.readArtifact. The
        /// ArtifactType attribute selects one of three fixed shape IDs together with a BPMN type
        /// label. For any other value, including a missing attribute, ArtifactType is still stored
        /// as given or empty, but no mapped name, mapped ID or BPMN type is set. Graphics are read
        /// in every case.
        /// </summary>
        protected override void readArtifact(XmlElement xeCurrentArtifact, XmlElement artifact)
        {
            try
            {
                // read stencil mapping and set structure information
                m_structure.setNodeNewId(m_currentNodeElement, XmlHelper.getAttributeValue(artifact, "Id", 0));
                string name = XmlHelper.getAttributeValue(artifact, "Name", string.Empty);
                // The Name attribute is stored both as the name and as the original name, empty
                // when absent.
                m_structure.setNodeName(m_currentNodeElement, name);
                m_structure.setNodeOriginalName(m_currentNodeElement, name);

                string artifactType = XmlHelper.getAttributeValue(artifact, "ArtifactType", string.Empty);
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "ArtifactType", artifactType);
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "ArtifactType", "ArtifactType");

                // The match is case sensitive, so a value such as dataobject falls through to no
                // case.
                switch (artifactType)
                {
                    case "DataObject":

                        // The shape name is looked up with the same ID that is stored as mapped ID
                        // on the next line; both literals must change together to keep name and ID
                        // matching.
                        m_structure.setNodeMappedName(m_currentNodeElement, CreateMenu.Global.DataShapesDoc.GetShapeName("916eb344-de70-4c4f-a089-b3989fc223fb", "1033"));
                        m_structure.setNodeMappedId(m_currentNodeElement, "916eb344-de70-4c4f-a089-b3989fc223fb");
                        m_structure.setNodeBPMNType(m_currentNodeElement, "Data Object");

                        // State is copied as a string, empty when the attribute is missing.
                        m_structure.setExtendedDataValueByName(m_currentNodeElement, "State", XmlHelper.getAttributeValue(artifact, "State", string.Empty));
                        m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "State", "State");

                        // Both booleans default to true when the attribute is absent, so a
                        // DataObject without RequiredForStart is imported as required for start.
                        m_structure.setExtendedDataValueBooleanByName(m_currentNodeElement, "RequiredForStart", XmlHelper.getAttributeValue(artifact, "RequiredForStart", true));
                        m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "RequiredForStart", "RequiredForStart");

                        m_structure.setExtendedDataValueBooleanByName(m_currentNodeElement, "ProducedAtCompletion", XmlHelper.getAttributeValue(artifact, "ProducedAtCompletion", true));
                        m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "ProducedAtCompletion", "ProducedAtCompletion");
                        break;


                    case "Group":

                        m_structure.setNodeMappedName(m_currentNodeElement, CreateMenu.Global.DataShapesDoc.GetShapeName("a417b02f-afe1-4d12-8b0e-bc733b108a03", "1033"));
                        m_structure.setNodeMappedId(m_currentNodeElement, "a417b02f-afe1-4d12-8b0e-bc733b108a03");
                        m_structure.setNodeBPMNType(m_currentNodeElement, "Group");

                        // For groups the Group attribute fills both the BPMN name and the node
                        // text; a missing attribute sets both to an empty string.
                        m_structure.setExtendedDataBPMNName(m_currentNodeElement, XmlHelper.getAttributeValue(artifact, "Group", string.Empty));
                        m_structure.setNodeText(m_currentNodeElement, XmlHelper.getAttributeValue(artifact, "Group", string.Empty));
                        break;

                    case "Annotation":

                        m_structure.setNodeMappedName(m_currentNodeElement, CreateMenu.Global.DataShapesDoc.GetShapeName("d30e8d84-1589-40fc-b1fa-add59a0c974c", "1033"));
                        m_structure.setNodeMappedId(m_currentNodeElement, "d30e8d84-1589-40fc-b1fa-add59a0c974c");
                        m_structure.setNodeBPMNType(m_currentNodeElement, "Text Annotation");

                        // Annotations take their text from the TextAnnotation attribute in the
                        // same way, so the Name read above and this text can differ.
                        m_structure.setExtendedDataBPMNName(m_currentNodeElement, XmlHelper.getAttributeValue(artifact, "TextAnnotation", string.Empty));
                        m_structure.setNodeText(m_currentNodeElement, XmlHelper.getAttributeValue(artifact, "TextAnnotation", string.Empty));
                        break;
                }

                // read graphics info for artifacts
                readNodeGraphicsInfo(artifact);

                // The base method receives m_currentNodeElement, the node filled above, and runs
                // after the graphics values are set.
                base.readArtifact(m_currentNodeElement, artifact);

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
        /// All information from the BPMN message flow node must be read and stored in an element. 
        /// </summary>
        private void readMessageFlows()
        {
            // Creates one edge per MessageFlows/MessageFlow child of the root. Each edge is
            // flagged for export and filled by readMessageFlow, and only then added to the process
            // that readMessageFlow returns. That is the process owning the source node or, failing
            // that, the target node. The input element is then tagged with the edge's ATT_ID as
            // ATT_INTERNAL_ID.
            try
            {
                // read message flows
                XmlNodeList messageFlows = m_xmlInputDocument.DocumentElement.SelectNodes("MessageFlows/MessageFlow");

                if (messageFlows != null && messageFlows.Count > 0)
                {

                    for (int i = 0; i < messageFlows.Count; i++)
                    {
                        // read graph edge
                        XmlElement messageFlow = (XmlElement)messageFlows[i];

                        // createEdge gets no process; the edge is attached later with
                        // addEdgeElement once its owner is known, and meanwhile lives in
                        // m_currentEdgeElement because readMessageFlow and
                        // readConnectorGraphicsInfo write to that field.
                        m_currentEdgeElement = m_structure.createEdge();

                        if (m_currentEdgeElement != null)
                        {
                            // set node information
                            m_structure.setNodeShouldExport(m_currentEdgeElement, true);

                            // ownerProcess is null when neither Source nor Target matched a node,
                            // and that value is handed to addEdgeElement as it is.
                            XmlElement ownerProcess = readMessageFlow(messageFlow);

                            // consider owner process context
                            m_structure.addEdgeElement(ownerProcess, m_currentEdgeElement);

                            // only used for exchange purpose
                            string sCurrentElementId = XmlHelper.getAttributeValue(m_currentEdgeElement, ATT_ID, string.Empty);
                            // After this, the input message flow carries the structure edge's id,
                            // or an empty string when the edge has no ATT_ID.
                            XmlHelper.setAttributeValue(messageFlow, ATT_INTERNAL_ID, sCurrentElementId);
                            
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
        /// Fills m_currentEdgeElement from a message flow and returns the owning process. Source
        /// and Target are resolved with getProcessesNodeByNewId against the new ids set on nodes
        /// when they were read, so the edge can join nodes of different processes; a missing
        /// attribute gives -1. The first resolved end decides the owner: with Source 3 found in
        /// process A and Target 9 in process B the result is A; if Source is not found it is B; if
        /// neither is found it is null.
        /// </summary>
        protected override XmlElement readMessageFlow(XmlElement messageFlow)
        {
            XmlElement ownerProcess = null;

            try
            {
                // read stencil mapping and set structure information
                m_structure.setNodeNewId(m_currentEdgeElement, XmlHelper.getAttributeValue(messageFlow, "Id", 0));
                m_structure.setNodeName(m_currentEdgeElement, XmlHelper.getAttributeValue(messageFlow, "Name", string.Empty));
                // All message flows map to one fixed shape ID; unlike associations, no BPMN type
                // is set here.
                m_structure.setNodeMappedName(m_currentEdgeElement, CreateMenu.Global.DataShapesDoc.GetShapeName("4626ab00-4193-40c6-ad26-ce6e36acef2f", "1033"));
                m_structure.setNodeMappedId(m_currentEdgeElement, "4626ab00-4193-40c6-ad26-ce6e36acef2f");

                // connect node
                XmlElement tmpFromNode = m_structure.getProcessesNodeByNewId(XmlHelper.getAttributeValue(messageFlow, "Source", -1));
                if (tmpFromNode != null)
                {
                    m_structure.setEdgeFromNodeID(m_currentEdgeElement, m_structure.getNodeID(tmpFromNode));

                    if (ownerProcess == null)
                    {
                        // The source node's owning process takes precedence; the target block
                        // below sets the owner only when no source node was found.
                        ownerProcess = m_structure.getNodeOwnerProcess(tmpFromNode);
                    }
                }

                XmlElement tmpToNode = m_structure.getProcessesNodeByNewId(XmlHelper.getAttributeValue(messageFlow, "Target", -1));
                if (tmpToNode != null)
                {
                    // A target that is not found leaves the edge without a to-node ID, while a
                    // from-node ID set above stays.
                    m_structure.setEdgeToNodeID(m_currentEdgeElement, m_structure.getNodeID(tmpToNode));

                    if (ownerProcess == null)
                    {
                        ownerProcess = m_structure.getNodeOwnerProcess(tmpToNode);
                    }
                }

                // read message options
                XmlElement messageOptions = (XmlElement)messageFlow.SelectSingleNode("Message");
                // Without a Message child neither parameters nor connector graphics are read,
                // because readConnectorGraphicsInfo is given the Message element and not the
                // MessageFlow element.
                if (messageOptions != null)
                {
                    // read ActualParameters
                    XmlNodeList actualParameters = messageOptions.SelectNodes("ActualParameters/ActualParameter");
                    // The ActualParameter list is stored under the indexed extended data name
                    // Message, with Message also as its target node name.
                    m_structure.setExtendedDataIndexedValues(actualParameters, m_currentEdgeElement, "Message", "Message");

                    // read graphic information
                    readConnectorGraphicsInfo(messageOptions);

                }

                
                // The base method receives only the input element; the edge it works on is the one
                // in m_currentEdgeElement.
                base.readMessageFlow(messageFlow);

                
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

            // This return is reached only when no exception was thrown, since both catch branches
            // rethrow.
            return ownerProcess;
        }


        /// <summary>
        /// All information from the BPMN association node must be read and stored in an element. 
        /// </summary>
        private void readAssociations()
        {
            // Builds edges from the Associations/Association children of the root in the same
            // steps as readMessageFlows: create, flag for export, fill through readAssociation,
            // attach to the returned owner process, and tag the input element with
            // ATT_INTERNAL_ID.
            try
            {
                // read associations
                XmlNodeList associations = m_xmlInputDocument.DocumentElement.SelectNodes("Associations/Association");

                if (associations != null && associations.Count > 0)
                {

                    // step 1:  create associations
                    for (int i = 0; i < associations.Count; i++)
                    {
                        // read association
                        XmlElement association = (XmlElement)associations[i];

                        // As with message flows, the edge stays in m_currentEdgeElement while
                        // readAssociation and readConnectorGraphicsInfo fill it.
                        m_currentEdgeElement = m_structure.createEdge();


                        if (m_currentEdgeElement != null)
                        {
                            // set node information
                            m_structure.setNodeShouldExport(m_currentEdgeElement, true);

                            // The edge is passed both as argument and through
                            // m_currentEdgeElement; readAssociation writes to the field.
                            XmlElement ownerProcess = readAssociation(m_currentEdgeElement, association);

                            // consider owner process context
                            m_structure.addEdgeElement(ownerProcess, m_currentEdgeElement);

                            
                            // only used for exchange purpose
                            string sCurrentElementId = XmlHelper.getAttributeValue(m_currentEdgeElement, ATT_ID, string.Empty);
                            // After this, the input association carries the structure edge's id,
                            // empty when the edge has no ATT_ID.
                            XmlHelper.setAttributeValue(association, ATT_INTERNAL_ID, sCurrentElementId);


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
        /// Fills m_currentEdgeElement from an association, sets the Association BPMN type and a
        /// fixed shape ID, and returns the process of the source node, of the target node when the
        /// source is not found, or null. Source and Target are looked up across all processes by
        /// new id, with -1 when the attribute is missing. The xeCurrentAssociation argument is not
        /// read; m_currentEdgeElement is used throughout and passed to the base method.
        /// </summary>
        protected override XmlElement readAssociation(XmlElement xeCurrentAssociation, XmlElement association)
        {
            XmlElement ownerProcess = null;

            try
            {
                // read stencil mapping and set structure information
                m_structure.setNodeNewId(m_currentEdgeElement, XmlHelper.getAttributeValue(association, "Id", 0));
                m_structure.setNodeName(m_currentEdgeElement, XmlHelper.getAttributeValue(association, "Name", string.Empty));
                m_structure.setNodeMappedName(m_currentEdgeElement, CreateMenu.Global.DataShapesDoc.GetShapeName("bd35ef94-fe93-4827-a27a-6d1a617b037f", "1033"));
                m_structure.setNodeMappedId(m_currentEdgeElement, "bd35ef94-fe93-4827-a27a-6d1a617b037f");
                m_structure.setNodeBPMNType(m_currentEdgeElement, "Association");

                // connect node
                XmlElement tmpFromNode = m_structure.getProcessesNodeByNewId(XmlHelper.getAttributeValue(association, "Source", -1));
                if (tmpFromNode != null)
                {
                    m_structure.setEdgeFromNodeID(m_currentEdgeElement, m_structure.getNodeID(tmpFromNode));

                    if (ownerProcess == null)
                    {
                        // As in readMessageFlow, the source node's process is preferred over the
                        // target node's.
                        ownerProcess = m_structure.getNodeOwnerProcess(tmpFromNode);
                    }
                }

                XmlElement tmpToNode = m_structure.getProcessesNodeByNewId(XmlHelper.getAttributeValue(association, "Target", -1));
                if (tmpToNode != null)
                {
                    // A missing or unmatched Target leaves the to-node ID unset without affecting
                    // the from side.
                    m_structure.setEdgeToNodeID(m_currentEdgeElement, m_structure.getNodeID(tmpToNode));

                    if (ownerProcess == null)
                    {
                        ownerProcess = m_structure.getNodeOwnerProcess(tmpToNode);
                    }
                }

                // read additional association properties
                if (XmlHelper.hasAttribute(association, "AssociationDirection"))
                {
                    // The input attribute AssociationDirection is stored under the name Direction,
                    // which is also its target node name; without the attribute nothing is stored.
                    m_structure.setExtendedDataValueByName(m_currentEdgeElement, "Direction", XmlHelper.getAttributeValue(association, "AssociationDirection", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentEdgeElement, "Direction", "Direction");
                }

                // read graphic information
                readConnectorGraphicsInfo(association);

                // The base method gets m_currentEdgeElement, the edge filled above, after its
                // connector graphics are set.
                base.readAssociation(m_currentEdgeElement, association);

         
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

            return ownerProcess;
        }


        /// <summary>
        /// Reads message flows and then associations. Both look up their ends by the new ids set on
        /// nodes during node reading, so they connect only nodes that already carry those ids. Each
        /// of the two steps replaces m_currentEdgeElement for every edge it creates.
        /// </summary>
        protected override void readPackageGlobalProcessDependent()
        {
            // read message flows 
            readMessageFlows();

            // read associations
            readAssociations();
        }

        /// <summary>
        /// The order matters: readArtifacts first creates and fills its own process, then
        /// base.readProcesses runs, then the WorkflowProcess children are read through the overload
        /// that takes a path.
        /// </summary>
        protected override void readProcesses()
        {
            try
            {
                // read artifacts
                this.readArtifacts();

                // base.readProcesses runs after the artifact process exists, so the artifact nodes
                // are already in the structure at that point.
                base.readProcesses();

                // read processes
                readProcesses("./WorkflowProcesses/WorkflowProcess");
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
        /// Fills m_currentProcess from one WorkflowProcess element: the Name attribute, the
        /// ProcessHeader Description text, and seven optional attributes copied into extended data
        /// only when present. It then reads the pools for the process Id, the activities and
        /// transitions through the overload that takes two paths, and finally base.readProcess.
        /// This method does not set m_currentProcess, so it must already refer to the structure
        /// process for this element.
        /// </summary>
        protected override void readProcess(XmlElement processNode)
        {
            try
            {
                // read stencil mapping and set structure information
                m_structure.setProcessName(m_currentProcess, XmlHelper.getAttributeValue(processNode, "Name", string.Empty));
 
                // Only a Description under ProcessHeader is used; without it the process
                // description is left unchanged.
                XmlNode xn = processNode.SelectSingleNode("./ProcessHeader/Description");
                if (xn != null)
                {
                    m_structure.setProcessDescription(m_currentProcess, XmlHelper.getTextValue(xn));
                }

                // read additional attributes to complete the internal structure
                if (XmlHelper.hasAttribute(processNode, "AdHoc"))
                {
                    // The value is copied as a string without checking; the input attribute, the
                    // extended data name and its target node name are the same here and for the
                    // six attributes below.
                    m_structure.setExtendedDataValueByName(m_currentProcess, "AdHoc", XmlHelper.getAttributeValue(processNode, "AdHoc", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "AdHoc", "AdHoc");
                }

                if (XmlHelper.hasAttribute(processNode, "AdHocCompletionCondition"))
                {
                    m_structure.setExtendedDataValueByName(m_currentProcess, "AdHocCompletionCondition", XmlHelper.getAttributeValue(processNode, "AdHocCompletionCondition", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "AdHocCompletionCondition", "AdHocCompletionCondition");
                }

                if (XmlHelper.hasAttribute(processNode, "AdHocOrdering"))
                {
                    m_structure.setExtendedDataValueByName(m_currentProcess, "AdHocOrdering", XmlHelper.getAttributeValue(processNode, "AdHocOrdering", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "AdHocOrdering", "AdHocOrdering");
                }

                if (XmlHelper.hasAttribute(processNode, "EnableInstanceCompensation"))
                {
                    m_structure.setExtendedDataValueByName(m_currentProcess, "EnableInstanceCompensation", XmlHelper.getAttributeValue(processNode, "EnableInstanceCompensation", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "EnableInstanceCompensation", "EnableInstanceCompensation");
                }

                if (XmlHelper.hasAttribute(processNode, "ProcessType"))
                {
                    m_structure.setExtendedDataValueByName(m_currentProcess, "ProcessType", XmlHelper.getAttributeValue(processNode, "ProcessType", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "ProcessType", "ProcessType");
                }

                if (XmlHelper.hasAttribute(processNode, "Status"))
                {
                    m_structure.setExtendedDataValueByName(m_currentProcess, "Status", XmlHelper.getAttributeValue(processNode, "Status", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "Status", "Status");
                }

                if (XmlHelper.hasAttribute(processNode, "SupressJoinFailure"))
                {
                    m_structure.setExtendedDataValueByName(m_currentProcess, "SupressJoinFailure", XmlHelper.getAttributeValue(processNode, "SupressJoinFailure", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "SupressJoinFailure", "SupressJoinFailure");
                }

                // Pools are selected by this process's Id attribute; an empty Id gives the filter
                // @Process='' and matches only pools whose Process attribute is empty.
                readPools(processNode, XmlHelper.getAttributeValue(processNode, "Id", string.Empty));
                // Activities are read from ./Activities/Activity and transitions from
                // ./Transitions/Transition relative to this process element, after its pools.
                readProcess(processNode, "./Activities/Activity", "./Transitions/Transition");

                // The base method runs last, after pools, activities and transitions of this
                // process are in the structure.
                base.readProcess(processNode);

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
        /// Setting pool xPath for import
        /// </summary>
        /// <param name="processNode">      xml process node                                 </param>
        /// <param name="sProcessID">       actual process id                               </param>
        protected override void readPools(XmlElement processNode, string sProcessID)
        {
            // Example: sProcessID P1 gives ./pf:Pools/pf:Pool[@Process='P1'].
            string sPoolPath = "./pf:Pools/pf:Pool[@Process='~^~']".Replace("~^~", sProcessID);

            try
            {
                // set default namespace Prefix
                if (m_xmlInputDocument.DocumentElement.NamespaceURI.Length == 0)
                {
                    sPoolPath = sPoolPath.Replace(PREFIX, string.Empty);
                }

                // read pools
                XmlNodeList xnlPools = m_xmlInputDocument.DocumentElement.SelectNodes(sPoolPath, m_xmlNamespaceMgr);

                // The pools are searched from the root element and not from processNode, so they
                // are found in the root's Pools list, filtered only by their Process attribute.
                readPoolList(xnlPools);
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
        /// Setting lane xPath for import
        /// </summary>
        /// <param name="poolElem">      xml pool node                                   </param>
        /// <returns></returns>
        protected override XmlNodeList getLaneList(XmlElement poolElem)
        {
            // Setting lane xPath for import
            string sLanePath = m_xmlInputDocument.DocumentElement.NamespaceURI.Length == 0
                                    ? "./pf:Lanes/pf:Lane".Replace(PREFIX, string.Empty)
                                    : "./pf:Lanes/pf:Lane";

            // Lanes are selected relative to the given pool element with the same prefix rule as
            // readPools: ./Lanes/Lane when the root has no namespace, ./pf:Lanes/pf:Lane
            // otherwise. SelectNodes yields an empty list when no lane matches, and that list is
            // returned as it is.
            try
            {
                // return lanes
                return poolElem.SelectNodes(sLanePath, m_xmlNamespaceMgr);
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
        /// Copies one input pool element into the structure pool node: the new id, 0 when Id is
        /// missing, the Name attribute as name, original name and text, the BPMN type passed by the
        /// caller, and the export and container flags. Graphics are read before base.readPool, so
        /// the base method runs with size, colours and position already set.
        /// </summary>
        protected override void readPool(XmlElement poolNode, XmlElement poolElement, string sBPMNType)
        {
            try
            {
                // read stencil mapping and set structure information
                m_structure.setNodeNewId(poolNode, XmlHelper.getAttributeValue(poolElement, "Id", 0));
                string name = XmlHelper.getAttributeValue(poolElement, "Name", string.Empty);
                m_structure.setNodeName(poolNode, name);
                m_structure.setNodeOriginalName(poolNode, name);
                m_structure.setNodeShouldExport(poolNode, true);
                m_structure.setNodeText(poolNode, name);

                // The BPMN type comes from the caller and is not read from the input element.
                m_structure.setNodeBPMNType(poolNode, sBPMNType);

                m_structure.setNodeIsContainer(poolNode, true);
                
                // read graph information
                readPoolGraphicsInfo(poolNode, poolElement);

                base.readPool(poolNode, poolElement, sBPMNType);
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
        /// Reads the graphical information of a BPMN pool element, if there is any.
        /// </summary>
        /// <param name="poolNode">          structure pool node                     </param>
        /// <param name="poolElement">       xml pool element                        </param>

        private void readPoolGraphicsInfo(XmlElement poolNode, XmlElement poolElement)
        {
            // Only the first NodeGraphicsInfos/NodeGraphicsInfo of the pool is used; without it
            // this method sets no graphics values. Width and Height become the pixel size, colours
            // default to Color.Empty and font values to empty strings.
            try
            {
                    // read graphic information for processes
                    XmlNode xmlSupProcessGraphicsInfo = poolElement.SelectSingleNode("./NodeGraphicsInfos/NodeGraphicsInfo");

                    if (xmlSupProcessGraphicsInfo != null)
                    {
                        m_structure.setNodePage(poolNode, XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "Page", string.Empty));
                        // Height and Width are read here as ints with default 0, and again below
                        // as doubles for the center computation.
                        m_structure.setNodePixelHeight(poolNode, XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "Height", 0));
                        m_structure.setNodePixelWidth(poolNode, XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "Width", 0));
                        m_structure.setNodeBorderColor(poolNode, XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "BorderColor", Color.Empty));
                        m_structure.setNodeFillForeground(poolNode, XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "FillColor", Color.Empty));
                        // The mapped shape name comes from a custom VelteviaMappedName attribute. It
                        // is empty when that attribute is missing.
                        m_structure.setNodeMappedName(poolNode, XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "VelteviaMappedName", string.Empty));
                        m_structure.setNodeFontName(poolNode, XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "FontName", string.Empty));
                        m_structure.setNodeFontStyle(poolNode, XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "FontStyle", string.Empty));
                        m_structure.setNodeFontSize(poolNode, XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "FontSize", string.Empty));
                        m_structure.setNodeFontColor(poolNode, XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "FontColor", string.Empty));

                        // The position is set only when a Coordinates child exists; otherwise the
                        // size, colours and fonts above are still stored.
                        XmlNode xmlCoordinates = xmlSupProcessGraphicsInfo.SelectSingleNode("./Coordinates");
                        if (xmlCoordinates != null)
                        {
                            // XCoordinate and Width are read as doubles and cast to int, which
                            // drops the fraction toward zero, so 120.9 becomes 120 and -3.5
                            // becomes -3, before ComputeCenterXByShapeOrigin combines them with
                            // VendorContext.ShapeOrigin into the value stored as X center.
                            int xPosition = ComputeCenterXByShapeOrigin((int)XmlHelper.getAttributeValue(xmlCoordinates, "XCoordinate", 0d),
                                                                             (int)XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "Width", 0d),
                                                                             VendorContext.ShapeOrigin);

                            m_structure.setNodeXPixelCenterPos(poolNode, xPosition);

                            // The Y center is derived the same way from YCoordinate, Height and
                            // the same shape origin.
                            int yPosition = ComputeCenterYByShapeOrigin((int)XmlHelper.getAttributeValue(xmlCoordinates, "YCoordinate", 0d),
                                                                             (int)XmlHelper.getAttributeValue(xmlSupProcessGraphicsInfo, "Height", 0d),
                                                                             VendorContext.ShapeOrigin);

                            m_structure.setNodeYPixelCenterPos(poolNode, yPosition);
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
        /// Read additional extended attributes for implemetation 'Web Service Operation'
        /// </summary>
        /// <param name="parentElement">document node which has contains the implementation elements                      </param>
        private void readWebServiceOperation(XmlElement parentElement)
        {
            // The null check is needed because readTriggerResultMessage passes its
            // TriggerResultMessage child even when that child was not found.
            if (parentElement == null)
            {
                return;
            }

            // read task reference
            XmlElement webOperationNode = (XmlElement)parentElement.SelectSingleNode("WebServiceOperation");
            // Values go to m_currentNodeElement: WebServiceOperationName from the
            // WebServiceOperation child, then PartnerLinkId and RoleType from its Partner child,
            // each group only when its element exists and each value empty when its attribute is
            // missing.
            if (webOperationNode != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "WebServiceOperationName", XmlHelper.getAttributeValue(webOperationNode, "WebServiceOperationName", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "WebServiceOperationName", "WebServiceOperationName");


                // read task reference
                XmlElement operationPartnerNode = (XmlElement)webOperationNode.SelectSingleNode("Partner");
                if (operationPartnerNode != null)
                {
                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "PartnerLinkId", XmlHelper.getAttributeValue(operationPartnerNode, "PartnerLinkId", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "PartnerLinkId", "PartnerLinkId");

                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "RoleType", XmlHelper.getAttributeValue(operationPartnerNode, "RoleType", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "RoleType", "RoleType");
                }
            }
        }

        /// <summary>
        /// If the start event node is a link result event, it's required to read promoted attributes.
        /// </summary>
        /// <param name="startEvent">document input node                                      </param>
        private void readTriggerResultLink(XmlElement startEvent)
        {
            // read task reference
            XmlElement linkNode = (XmlElement)startEvent.SelectSingleNode("TriggerResultLink");
            // Every caller passes an event element already checked for null, so startEvent is not
            // null here; only its TriggerResultLink child is read, and LinkId and ProcessRef are
            // stored when that child exists. Start, end and intermediate Link events all use this
            // method.
            if (linkNode != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "LinkId", XmlHelper.getAttributeValue(linkNode, "LinkId", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LinkId", "LinkId");

                m_structure.setExtendedDataValueByName(m_currentNodeElement, "ProcessRef", XmlHelper.getAttributeValue(linkNode, "ProcessRef", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "ProcessRef", "ProcessRef");
            }
        }

        /// <summary>
        /// If the event is an BPMN event result message, the message information has to be read and the additional WebService Operation attributes.
        /// </summary>
        /// <param name="eventNode">document input node of the BMPN event result message element    </param>
        private void readTriggerResultMessage(XmlElement eventNode)
        {
            // read task reference
            XmlElement messageResultNode = (XmlElement)eventNode.SelectSingleNode("TriggerResultMessage");
            // The Message parameter list is stored only when both TriggerResultMessage and its
            // Message child exist. The web service operation below is read from
            // TriggerResultMessage, and readWebServiceOperation returns at once when that element
            // is missing.
            if (messageResultNode != null)
            {
                XmlElement messageNode = (XmlElement)messageResultNode.SelectSingleNode("Message");

                if (messageNode != null)
                {
                    XmlNodeList actualParameters = messageNode.SelectNodes("ActualParameters/ActualParameter");
                    m_structure.setExtendedDataIndexedValues(actualParameters, m_currentNodeElement, "Message", "Message");
                }
            }

            // read web service operation
            readWebServiceOperation(messageResultNode);
        }

        /// <summary>
        /// If the event is an BPMN event result multiple, the trigger result message has to be read.
        /// </summary>
        /// <param name="eventNode">document input node of the BPMN event result message element    </param>
        private void readTriggerMultiple(XmlElement eventNode)
        {
            // read task reference
            XmlNodeList triggers = eventNode.SelectNodes("TriggerMultiple/TriggerResultMessage");
            // All TriggerMultiple/TriggerResultMessage children are passed as one list to the
            // indexed Triggers entry; the list is handed over even when empty, and the individual
            // triggers' messages and web service details are not read here.
            m_structure.setExtendedDataIndexedValues(triggers, m_currentNodeElement, "Triggers", "Triggers");
        }

        /// <summary>
        /// If the event is an BPMN event trigger rule, the rule name has to be read.
        /// </summary>
        /// <param name="eventNode">document input node of the BPMN event result rule element    </param>
        private void readTriggerRule(XmlElement eventNode)
        {
            // read task reference
            XmlElement ruleNode = (XmlElement)eventNode.SelectSingleNode("TriggerRule");
            // RuleName is stored only when a TriggerRule child exists, as an empty string when its
            // attribute is missing.
            if (ruleNode != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "RuleName", XmlHelper.getAttributeValue(ruleNode, "RuleName", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "RuleName", "RuleName");
            }
        }

        /// <summary>
        /// If the event is an BPMN event trigger timer, the TimeDate and the TimeCycle has to be read.
        /// </summary>
        /// <param name="eventNode">document input node of the BPMN event result timer element    </param>
        private void readTriggerTimer(XmlElement eventNode)
        {
            // read task reference
            XmlElement timerNode = (XmlElement)eventNode.SelectSingleNode("TriggerTimer");
            // TimeDate and TimeCycle are both stored when TriggerTimer exists, each empty when its
            // attribute is missing.
            if (timerNode != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "TimeDate", XmlHelper.getAttributeValue(timerNode, "TimeDate", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TimeDate", "TimeDate");

                m_structure.setExtendedDataValueByName(m_currentNodeElement, "TimeCycle", XmlHelper.getAttributeValue(timerNode, "TimeCycle", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TimeCycle", "TimeCycle");
            }
        }


        /// <summary>
        /// Start event can have 5 differnt triggers: message, timer, link, multiple or rule. Depends on the trigger, different attributes will be read.
        /// Only default trigger 'none' has no additional attributes.
        /// </summary>
        /// <param name="startEvent">document input node of the BPMN event result timer element    </param>
        private string readStartEvent(XmlElement startEvent)
        {
            // read trigger and ctivity mapping node
            string trigger = XmlHelper.getAttributeValue(startEvent, "Trigger", string.Empty);
            // A missing or empty Trigger attribute becomes None, and that normalised value, not
            // the raw attribute, is what is stored as Trigger below and matched in the switch.
            if (trigger.Length == 0)
            {
                trigger = "None";
            }

            m_structure.setExtendedDataValueByName(m_currentNodeElement, "Trigger", trigger);
            m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Trigger", "Trigger");

            // Each case returns the shape ID for its trigger and, except for None, first reads
            // that trigger's details onto m_currentNodeElement. An unknown trigger such as Cancel
            // is still stored as Trigger but returns an empty string, so the caller gets no shape
            // ID.
            switch (trigger)
            {
                case "None":
                    return "1b3aea5c-a7ee-4240-8259-d348b31878a5";

                case "Link":
                    readTriggerResultLink(startEvent);
                    return "f1bfb9b9-b684-4caf-bdd0-c62c75b4c7c8";

                case "Message":
                    readTriggerResultMessage(startEvent);
                    return "8c012578-67d0-45b7-9022-c3f9e7562d23";

                case "Multiple":
                    readTriggerMultiple(startEvent);
                    return "ba80b977-9912-430e-8257-4e01394c26f7";

                case "Rule":
                    readTriggerRule(startEvent);
                    return "f14c4fc4-c8d3-429a-8c59-0042c24d5039";

                case "Timer":
                    readTriggerTimer(startEvent);
                    return "604f42d4-3a6f-4a45-9e1f-d05196adb038";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// If the event is an BPMN event result compensation, the activity has to be read.
        /// </summary>
        /// <param name="eventNode">document input node of the BPMN event result compensation element    </param>
        private void readResultCompensation(XmlElement eventNode)
        {
            // read task reference
            XmlElement compensationNode = (XmlElement)eventNode.SelectSingleNode("ResultCompensation");
            // The input attribute ActivityId is stored under the extended data name Activity with
            // ActivityId as its target node name, so here the two names differ.
            if (compensationNode != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "Activity", XmlHelper.getAttributeValue(compensationNode, "ActivityId", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Activity", "ActivityId");
            }
        }

        /// <summary>
        /// If the event is an BPMN event result error, the error code has to be read.
        /// </summary>
        /// <param name="eventNode">document input node of the BPMN event result error element    </param>
        private void readResultError(XmlElement eventNode)
        {
            // read task reference
            XmlElement errorNode = (XmlElement)eventNode.SelectSingleNode("ResultError");
            if (errorNode != null)
            {
                // ErrorCode is stored only when a ResultError child exists, empty when the
                // attribute is missing.
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "ErrorCode", XmlHelper.getAttributeValue(errorNode, "ErrorCode", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "ErrorCode", "ErrorCode");
            }
        }

        /// <summary>
        /// 6 different result triggers: none, compensation, error, link, message or multiple exist in BPMN. Depends on the result, different attributes will be read.
        /// </summary>
        /// <param name="endEvent">document input node of the BPMN event node    </param>
        private string readEndEvent(XmlElement endEvent)
        {
            // read result type
            string resultType = XmlHelper.getAttributeValue(endEvent, "Result", string.Empty);
            // Like the start event trigger, an empty or missing Result becomes None before it is
            // stored and matched; values outside the six cases return an empty shape ID.
            if (resultType.Length == 0)
            {
                resultType = "None";
            }

            m_structure.setExtendedDataValueByName(m_currentNodeElement, "Result", resultType);
            m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Result", "Result");


            switch (resultType)
            {
                case "None":
                    return "234accb1-b1f1-495f-9fe0-0f4be39f949a";

                case "Compensation":
                    readResultCompensation(endEvent);
                    return "897d8a19-72c9-4d48-826d-8fb488e91ecb";

                case "Error":
                    readResultError(endEvent);
                    return "62d2bac6-8342-4213-9df0-c73ad7a16ed4";

                case "Link":
                    // An end Link reads the same TriggerResultLink child as start and intermediate
                    // links.
                    readTriggerResultLink(endEvent);

                    // read route of the owning activity
                    XmlElement ownerProcess = (XmlElement)endEvent.ParentNode.ParentNode.SelectSingleNode("Route"); 

                    // endEvent.ParentNode.ParentNode is the activity that holds the Event element,
                    // so the lookup finds a Route sibling of Event. When one exists, readRoute
                    // stores its gateway data on the same node, and its returned shape ID is
                    // discarded in favour of the Link end ID below.
                    if (ownerProcess != null)
                    {
                        readRoute(ownerProcess);
                    }

                    return "cb0ad341-3a95-4faa-bf9b-2b1377af17d4";


                case "Message":
                    readTriggerResultMessage(endEvent);
                    return "af140318-d473-4303-a95e-4f6e441b2574";

                case "Multiple":
                    readTriggerMultiple(endEvent);
                    return "8be8a796-4ca3-4fd2-a9ad-858a814059e0";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 8 different intermediate event triggers: none, compensation, error, link, message, multiple, rule or timer triggers exist in BPMN. 
        /// Depends on the triggers, different attributes will be read.
        /// </summary>
        /// <param name="intermediateEvent">document input node of the BPMN event node    </param>
        private string readIntermediateEvent(XmlElement intermediateEvent)
        {
            // read trigger and activity mapping node
            m_structure.setExtendedDataValueByName(m_currentNodeElement, "EventType", "Intermediate");
            // readStartEvent and readEndEvent do not write EventType; only intermediate events
            // store it.
            m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "EventType", "EventType");

            string trigger = XmlHelper.getAttributeValue(intermediateEvent, "Trigger", string.Empty);
            // Same None fallback as for start events; the eight cases reuse the detail readers of
            // start and end events, so Compensation and Error here go through
            // readResultCompensation and readResultError.
            if (trigger.Length == 0)
            {
                trigger = "None";
            }

            m_structure.setExtendedDataValueByName(m_currentNodeElement, "Trigger", trigger);
            m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Trigger", "Trigger");

            switch (trigger)
            {
                case "None":
                    return "aaa25eec-8371-4c5f-a12f-c2a02ce9002e";

                case "Compensation":
                    readResultCompensation(intermediateEvent);
                    return "8bbca96a-6894-4b13-881b-8cf2e1b4d3e6";

                case "Error":
                    readResultError(intermediateEvent);
                    return "e99ae644-e702-4c10-8a78-f2eceb1f6437";

                case "Link":
                    readTriggerResultLink(intermediateEvent);
                    return "ae1d4f0e-4396-4c22-9751-ca39a4b9c3c1";

                case "Message":
                    readTriggerResultMessage(intermediateEvent);
                    return "a0e671ca-9dc8-4853-84bb-6389a8d90300";

                case "Multiple":
                    readTriggerMultiple(intermediateEvent);
                    return "b817ffc4-a29b-43af-a0f2-2ad6676efad6";

                case "Rule":
                    readTriggerRule(intermediateEvent);
                    return "6633038e-f39d-4b8b-a1fc-91444ffe10ab";

                case "Timer":
                    readTriggerTimer(intermediateEvent);
                    return "c012fbfe-560f-4d28-bb82-26bc57b494f3";

                // An unknown trigger returns an empty shape ID while the trigger string is still
                // stored.
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// If the impelmentation is a subflow all attributes and the message will be read.
        /// </summary>
        /// <param name="implementationSubFlow">document input node of the BPMN event node    </param>

        private string readImplementationSubFlow(XmlElement implementationSubFlow)
        {
            // read task reference
            m_structure.setExtendedDataValueByName(m_currentNodeElement, "ActivityType", "Sub-Process");
            // ActivityType is always Sub-Process here, and every subflow returns the same shape
            // ID.
            m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "ActivityType", "ActivityType");

            // The input attribute StartActivitySetId is stored under the name SubProcessRef; it
            // and PackageRef are written only when present.
            if (XmlHelper.hasAttribute(implementationSubFlow, "StartActivitySetId"))
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "SubProcessRef", XmlHelper.getAttributeValue(implementationSubFlow, "StartActivitySetId", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "SubProcessRef", "SubProcessRef");
            }

            if (XmlHelper.hasAttribute(implementationSubFlow, "PackageRef"))
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "PackageRef", XmlHelper.getAttributeValue(implementationSubFlow, "PackageRef", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "PackageRef", "PackageRef");
            }

            XmlNodeList actualParameters = implementationSubFlow.SelectNodes("ActualParameters/ActualParameter");
            // The ActualParameter list is passed to the Message entry even when it is empty.
            m_structure.setExtendedDataIndexedValues(actualParameters, m_currentNodeElement, "Message", "Message");

            return "09aebcc0-23a7-4e3e-8d5a-26b8809f13a6";
        }

        /// <summary>
        /// If the impelmentation is a task and the task type is a service, all service attributes messages and the web service will be read.
        /// </summary>
        /// <param name="implementationTask">document input node of the BPMN event node    </param>
        private string readImplementationTask(XmlElement implementationTask)
        {
            // read task reference
            m_structure.setExtendedDataValueByName(m_currentNodeElement, "ActivityType", "Task");
            // The seven task children are checked one after another and not as alternatives, so
            // when an input holds several, each writes TaskType and the last one in this order
            // (Application, Reference, Script, Service, Receive, Send, User) is written last. A
            // Task with none of these children gets only the ActivityType entry.
            m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "ActivityType", "ActivityType");

            // 1. Task Type - Application
            XmlElement task = (XmlElement)implementationTask.SelectSingleNode("TaskApplication");
            if (task != null)
            {
                // A TaskApplication child is recorded as TaskType None, not as Application.
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "None");
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");
            }

            // 2. Task Type - Reference
            task = (XmlElement)implementationTask.SelectSingleNode("TaskReference");
            if (task != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "Reference");
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

                // TaskRef is empty when the TaskReference element has no such attribute.
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskRef", XmlHelper.getAttributeValue(task, "TaskRef", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskRef", "TaskRef");
            }

            // 3. Script 
            task = (XmlElement)implementationTask.SelectSingleNode("TaskScript");
            if (task != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "Script");
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

                // read task script
                XmlElement script = (XmlElement)task.SelectSingleNode("Script");
                // The script body is the text value of the Script child; a TaskScript without that
                // child still sets TaskType to Script.
                if (script != null)
                {
                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "Script", XmlHelper.getTextValue(script));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Script", "Script");
                }
            }

            // 4. Service
            task = (XmlElement)implementationTask.SelectSingleNode("TaskService");
            if (task != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "Service");
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

                // Service, Receive, Send and User tasks all store Implementation as a string and
                // end with readWebServiceOperation on their own task element.
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "Implementation", XmlHelper.getAttributeValue(task, "Implementation", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Implementation", "Implementation");

                XmlNodeList actualParameters = task.SelectNodes("MessageOut/ActualParameters/ActualParameter");
                // Outgoing and incoming parameters are kept apart under OutMessage and InMessage;
                // Receive and Send tasks use a single Message entry instead.
                m_structure.setExtendedDataIndexedValues(actualParameters, m_currentNodeElement, "OutMessage", "OutMessage");

                actualParameters = task.SelectNodes("MessageIn/ActualParameters/ActualParameter");
                m_structure.setExtendedDataIndexedValues(actualParameters, m_currentNodeElement, "InMessage", "InMessage");

                readWebServiceOperation(task);
            }

            // 5. Receive
            task = (XmlElement)implementationTask.SelectSingleNode("TaskReceive");
            if (task != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "Receive");
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

                // Instantiate is copied as a string, empty when missing.
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "Instantiate", XmlHelper.getAttributeValue(task, "Instantiate", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Instantiate", "Instantiate");

                m_structure.setExtendedDataValueByName(m_currentNodeElement, "Implementation", XmlHelper.getAttributeValue(task, "Implementation", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Implementation", "Implementation");

                XmlNodeList actualParameters = task.SelectNodes("Message/ActualParameters/ActualParameter");
                m_structure.setExtendedDataIndexedValues(actualParameters, m_currentNodeElement, "Message", "Message");

                readWebServiceOperation(task);
            }

            // 6. Send
            task = (XmlElement)implementationTask.SelectSingleNode("TaskSend");
            if (task != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "Send");
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

                m_structure.setExtendedDataValueByName(m_currentNodeElement, "Implementation", XmlHelper.getAttributeValue(task, "Implementation", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Implementation", "Implementation");

                XmlNodeList actualParameters = task.SelectNodes("Message/ActualParameters/ActualParameter");
                m_structure.setExtendedDataIndexedValues(actualParameters, m_currentNodeElement, "Message", "Message");

                readWebServiceOperation(task);
            }

            // 7. User
            task = (XmlElement)implementationTask.SelectSingleNode("TaskUser");
            if (task != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "User");
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

                m_structure.setExtendedDataValueByName(m_currentNodeElement, "Implementation", XmlHelper.getAttributeValue(task, "Implementation", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Implementation", "Implementation");

                XmlNodeList actualParameters = task.SelectNodes("Performers/Performer");
                // The Performer elements go to the indexed Performers entry before the two message
                // lists are stored.
                m_structure.setExtendedDataIndexedValues(actualParameters, m_currentNodeElement, "Performers", "Performers");
                
                actualParameters = task.SelectNodes("MessageOut/ActualParameters/ActualParameter");
                m_structure.setExtendedDataIndexedValues(actualParameters, m_currentNodeElement, "OutMessage", "OutMessage");

                actualParameters = task.SelectNodes("MessageIn/ActualParameters/ActualParameter");
                m_structure.setExtendedDataIndexedValues(actualParameters, m_currentNodeElement, "InMessage", "InMessage");

                readWebServiceOperation(task);
            }

            // The same shape ID is returned for every task type; only the extended data written
            // above tells the types apart.
            return "fdf662f9-1238-4245-8c54-052b16ece936";
        }

        /// <summary>
        /// If the matching route is read, the gateway types have to be computed. Multiple, Inklusive and Complex match to the usage of 
        /// source and target restricions is given.
        /// </summary>
        /// <param name="route">document input node of the BPMN event node    </param>
        private string readRoute(XmlElement route)
        {
            // try to find the gateway type correct sollution id
            string correctSollutionID = string.Empty;

            // read task reference
            string gatewayType = XmlHelper.getAttributeValue(route, "GatewayType", string.Empty);

            // GatewayType is stored as given, even when empty or unrecognised; values other than
            // XOR, XOREVENT, OR, AND and COMPLEX fall through the switch and return an empty
            // string.
            m_structure.setExtendedDataValueByName(m_currentNodeElement, "GatewayType", gatewayType);
            m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "GatewayType", "GatewayType");

            // split
            bool isSplitRestriction = false;

            // Both lookups start from route.ParentNode, the activity that holds the Route, and
            // read its first TransitionRestriction.
            XmlElement tmpNode = (XmlElement)route.ParentNode.SelectSingleNode("TransitionRestrictions/TransitionRestriction/Split");
            XmlElement tmpNode2 = (XmlElement)route.ParentNode.SelectSingleNode("TransitionRestrictions/TransitionRestriction/Join");

            isSplitRestriction = (tmpNode2 != null);


            switch (gatewayType)
            {
                // step 1: 
                // XOR
                case "XOR":

                       
                    // For XOR an XORType attribute decides first: Data gives one ID and any other
                    // value, even an empty one, gives a second. Only without XORType does
                    // isSplitRestriction choose between the other two XOR IDs. XORType is stored
                    // as extended data only in this branch.
                    if (XmlHelper.hasAttribute(route, "XORType"))
                    {
                        string xorType = XmlHelper.getAttributeValue(route, "XORType", string.Empty);
                        m_structure.setExtendedDataValueByName(m_currentNodeElement, "XORType", xorType);
                        m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "XORType", "XORType");

                        if (xorType.Equals("Data"))
                        {
                            correctSollutionID = "8cb4ce9a-a9b9-428f-9108-4a14aecf17de";
                        }
                        else
                        {
                            // The ID chosen for a non-Data XORType is the same one returned for
                            // XOREVENT.
                            correctSollutionID = "4e29fec1-471c-473c-be04-2be90f3cb2b9";
                        }

                    }

                    else if (isSplitRestriction)
                    {
                        correctSollutionID = "4acfa929-f119-4ae9-8739-6d8c340246d3";
                    }

                    else
                    {
                        correctSollutionID = "c60df53f-00a7-44ae-a88a-753f1ba11c7e";
                    }

                    break;

                // step 2: 
                // XOR_EVENT 
                case "XOREVENT":
                    correctSollutionID = "4e29fec1-471c-473c-be04-2be90f3cb2b9";
                    break;

                // step 3: 
                // IOR
                case "OR":

                    // OR, AND and COMPLEX follow one rule: the first ID when isSplitRestriction is
                    // true, the second otherwise; for example AND with isSplitRestriction true
                    // returns the ID on the line under its if.
                    if (isSplitRestriction)
                    {
                        correctSollutionID = "1c5bb5ef-4fbf-44f0-8490-b253c0ac9a3a";
                    }

                    else
                    {
                        correctSollutionID = "bfadab20-3983-4adb-a14d-3c95ab7ba43a";
                    }

                    break;

                // step 4: 
                // AND
                case "AND":

                    if (isSplitRestriction)
                    {
                        correctSollutionID = "6d4ef17a-dee4-476a-82e4-5feb4db68a07";
                    }

                    else
                    {
                        correctSollutionID = "67e32d91-d262-4267-bfb5-0b1b3d274703";
                    }

                    break;

                // step 5:
                // COMPLEX
                case "COMPLEX":
                    if (isSplitRestriction)
                    {
                        correctSollutionID = "d35fe8cb-4a6c-4f1a-add3-52552e12a1f8";
                    }
                    else
                    {
                        correctSollutionID = "d47c04db-8e4c-4f8c-8ced-f0c60bfaeba4";
                    }
                    break;
            }

            // The empty initial value is returned for any gateway type the switch does not match.
            return correctSollutionID;
        }

        /// <summary>
        /// This method computes the correct shape ID from the BPMN element type. For element: activity, the child 
        /// attribute type have to be taken into account.
        /// </summary>
        /// <param name="nodeNode">document input node of the BPMN event node    </param>
        /// <returns>string with the shape ID</returns>
        private string getNodeMappedID(XmlElement nodeNode)
        {
            // The checks run in a fixed order and the first match wins: start, end and
            // intermediate events, then SubFlow, then Task, then Route. An activity holding both
            // an Event and a Route is mapped by its event, and its Route is read only through the
            // end event Link case. An activity matching none of these returns this empty string.
            string sMappedID = string.Empty;

            // start
            XmlElement eventNode = (XmlElement)nodeNode.SelectSingleNode("Event/StartEvent");
            if (eventNode != null)
            {
                return readStartEvent(eventNode);
            }

            // end
            eventNode = (XmlElement)nodeNode.SelectSingleNode("Event/EndEvent");
            if (eventNode != null)
            {
                return readEndEvent(eventNode);
            }

            // intermediate
            eventNode = (XmlElement)nodeNode.SelectSingleNode("Event/IntermediateEvent");
            if (eventNode != null)
            {
                return readIntermediateEvent(eventNode);
            }

            // implementation
            // sub process
            XmlElement implementationNode = (XmlElement)nodeNode.SelectSingleNode("Implementation/SubFlow");
            if (implementationNode != null)
            {
                return readImplementationSubFlow(implementationNode);
            }

            // implementation
            // activity
            implementationNode = (XmlElement)nodeNode.SelectSingleNode("Implementation/Task");
            if (implementationNode != null)
            {
                return readImplementationTask(implementationNode);
            }

            // routes
            XmlElement route = (XmlElement)nodeNode.SelectSingleNode("Route");
            if (route != null)
            {
                return readRoute(route);
            }

            return sMappedID;
        }

        /// <summary>
        /// This method reads the loop attributes of the node.
        /// </summary>
        /// <param name="nodeNode">document input node of the BPMN event node    </param>
        private void readLoop(XmlElement nodeNode)
        {
            // read loop type node
            XmlElement loopNode = (XmlElement)nodeNode.SelectSingleNode("Loop");

            // Reads LoopType from the Loop child and then the details of LoopStandard and
            // LoopMultiInstance, each only when present. Both detail blocks write LoopCounter, so
            // with both present the multi-instance value is written second. All values are copied
            // as strings, empty when the attribute is missing.
            if (loopNode != null)
            {
                m_structure.setExtendedDataValueByName(m_currentNodeElement, "LoopType", XmlHelper.getAttributeValue(loopNode, "LoopType", string.Empty));
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LoopType", "LoopType");

                // loop standard
                XmlElement loopStandard = (XmlElement)loopNode.SelectSingleNode("LoopStandard");
                if (loopStandard != null)
                {
                    // LoopCondition, LoopCounter, LoopMaximum and TestTime are stored under their
                    // input names.
                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "LoopCondition", XmlHelper.getAttributeValue(loopStandard, "LoopCondition", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LoopCondition", "LoopCondition");

                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "LoopCounter", XmlHelper.getAttributeValue(loopStandard, "LoopCounter", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LoopCounter", "LoopCounter");

                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "LoopMaximum", XmlHelper.getAttributeValue(loopStandard, "LoopMaximum", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LoopMaximum", "LoopMaximum");

                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "TestTime", XmlHelper.getAttributeValue(loopStandard, "TestTime", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TestTime", "TestTime");

                }

                loopStandard = (XmlElement)loopNode.SelectSingleNode("LoopMultiInstance");
                if (loopStandard != null)
                {
                    // The MI_ names are kept unchanged as both extended data name and target node
                    // name.
                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "MI_Condition", XmlHelper.getAttributeValue(loopStandard, "MI_Condition", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "MI_Condition", "MI_Condition");

                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "LoopCounter", XmlHelper.getAttributeValue(loopStandard, "LoopCounter", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LoopCounter", "LoopCounter");

                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "MI_Ordering", XmlHelper.getAttributeValue(loopStandard, "MI_Ordering", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "MI_Ordering", "MI_Ordering");

                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "MI_FlowCondition", XmlHelper.getAttributeValue(loopStandard, "MI_FlowCondition", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "MI_FlowCondition", "MI_FlowCondition");
                    
                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "ComplexMI_FlowCondition", XmlHelper.getAttributeValue(loopStandard, "ComplexMI_FlowCondition", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "ComplexMI_FlowCondition", "ComplexMI_FlowCondition");

                }
                
            }

        }

        /// <summary>
        /// Fills m_currentNodeElement from one activity element: new id, name, text, three optional
        /// attributes, the mapped shape from getNodeMappedID, the description and graphics, and
        /// then calls base.readNode. getNodeMappedID runs before the mapped name and ID are set,
        /// and its helpers write their extended data to the same node.
        /// </summary>
        protected override void readNode(XmlElement nodeNode)
        {
            try
            {
                // read stencil mapping and set structure information
                m_structure.setNodeNewId(m_currentNodeElement, XmlHelper.getAttributeValue(nodeNode, "Id", 0));
                                
                // The Name attribute is stored as name, BPMN name and original name, all empty
                // when the attribute is missing.
                string name = XmlHelper.getAttributeValue(nodeNode, "Name", string.Empty);
                m_structure.setNodeName(m_currentNodeElement, name);
				m_structure.setExtendedDataBPMNName(m_currentNodeElement, name);
                m_structure.setNodeOriginalName(m_currentNodeElement, name);

                // The Text attribute is set first and is replaced by the Description text below
                // when a Description child exists, so with both present the node text is the
                // description.
                m_structure.setNodeText(m_currentNodeElement, XmlHelper.getAttributeValue(nodeNode, "Text", string.Empty));

                if (XmlHelper.hasAttribute(nodeNode, "Status"))
                {
                    // Status, StartQuantity and Performer are each stored only when the attribute
                    // exists, as plain strings.
                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "Status", XmlHelper.getAttributeValue(nodeNode, "Status", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Status", "Status");
                }

                if (XmlHelper.hasAttribute(nodeNode, "StartQuantity"))
                {
                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "StartQuantity", XmlHelper.getAttributeValue(nodeNode, "StartQuantity", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "StartQuantity", "StartQuantity");
                }

                if (XmlHelper.hasAttribute(nodeNode, "Performer"))
                {
                    m_structure.setExtendedDataValueByName(m_currentNodeElement, "Performer", XmlHelper.getAttributeValue(nodeNode, "Performer", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Performer", "Performer");
                }

                // find corresponding for etc. occured activity, event, route
                string sShapeID = getNodeMappedID(nodeNode);

                // The shape ID is stored even when getNodeMappedID returned an empty string, and
                // GetShapeName is then called with that empty ID; readEdge skips both calls for an
                // empty ID instead.
                m_structure.setNodeMappedName(m_currentNodeElement, CreateMenu.Global.DataShapesDoc.GetShapeName(sShapeID, "1033"));
                m_structure.setNodeMappedId(m_currentNodeElement, sShapeID);

                XmlNode tmpDescNode = nodeNode.SelectSingleNode("./Description");
                if (tmpDescNode != null)
                {
                    m_structure.setNodeText(m_currentNodeElement, XmlHelper.getTextValue(tmpDescNode));
                }

                // read graph information
                readNodeGraphicsInfo(nodeNode);
                // The base method is called after graphics are read, so it runs with position and
                // size already on the node.
                base.readNode(nodeNode);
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
        /// Read nodes graphic information
        /// </summary>
        /// <param name="nodeNode">document node which has contains the node attributes                     </param>
        private void readNodeGraphicsInfo(XmlElement nodeNode)
        {
            // Works like readPoolGraphicsInfo but writes to m_currentNodeElement and reads no
            // VelteviaMappedName attribute, so the mapped name set by readNode or readArtifact is
            // kept. Only the first NodeGraphicsInfos/NodeGraphicsInfo is used, and without it
            // nothing is set.
            try
            {
                // read graphic information
                XmlNode xmlNodeGraphicsInfo = nodeNode.SelectSingleNode("./NodeGraphicsInfos/NodeGraphicsInfo");

                if (xmlNodeGraphicsInfo != null)
                {
                    m_structure.setNodePage(m_currentNodeElement, XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "Page", string.Empty));
                    m_structure.setNodePixelHeight(m_currentNodeElement, XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "Height", 0));
                    m_structure.setNodePixelWidth(m_currentNodeElement, XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "Width", 0));
                    m_structure.setNodeBorderColor(m_currentNodeElement, XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "BorderColor", Color.Empty));
                    m_structure.setNodeFillForeground(m_currentNodeElement, XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "FillColor", Color.Empty));
                    m_structure.setNodeFontColor(m_currentNodeElement, XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "FontColor", string.Empty));
                    m_structure.setNodeFontSize(m_currentNodeElement, XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "FontSize", string.Empty));
                    m_structure.setNodeFontStyle(m_currentNodeElement, XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "FontStyle", string.Empty));
                    m_structure.setNodeFontName(m_currentNodeElement, XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "FontName", string.Empty));

                    XmlNode xmlCoordinates = xmlNodeGraphicsInfo.SelectSingleNode("./Coordinates");
                    if (xmlCoordinates != null)
                    {
                        // With XCoordinate 40.8 and Width 100.0, ComputeCenterXByShapeOrigin
                        // receives 40 and 100 after the int casts.
                        int xPosition = ComputeCenterXByShapeOrigin((int)XmlHelper.getAttributeValue(xmlCoordinates, "XCoordinate", 0d),
                                                                         (int)XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "Width", 0d),
                                                                         VendorContext.ShapeOrigin);
                        m_structure.setNodeXPixelCenterPos(m_currentNodeElement, xPosition);

                        int yPosition = ComputeCenterYByShapeOrigin((int)XmlHelper.getAttributeValue(xmlCoordinates, "YCoordinate", 0d),
                                                                         (int)XmlHelper.getAttributeValue(xmlNodeGraphicsInfo, "Height", 0d),
                                                                         VendorContext.ShapeOrigin);
                        // The Y center is derived from YCoordinate and Height in the same way as
                        // the X center.
                        m_structure.setNodeYPixelCenterPos(m_currentNodeElement, yPosition);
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
        /// This method reads all needed edge attributes to the correct edge an so process element.
        /// </summary>
        /// <param name="edgeNode">document input node of the BPMN event node    </param>
        protected override void readEdge(XmlElement edgeNode)
        {

            // Fills m_currentEdgeElement from a Transition: id, name, text, From and To, an
            // optional Quantity, connector graphics, ConditionType and a mapped shape, then calls
            // base.readEdge. From and To are resolved with getNodeByNewId inside m_currentProcess
            // only, so a transition connects nodes of the process currently being read; a missing
            // attribute gives -1.
            try
            {
                // Setting element information
                m_structure.setNodeNewId(m_currentEdgeElement, XmlHelper.getAttributeValue(edgeNode, "Id", 0));
                m_structure.setNodeName(m_currentEdgeElement, XmlHelper.getAttributeValue(edgeNode, "Name", string.Empty));
                // As in readNode, the Text attribute is overwritten by the Description text below
                // when both are present.
                m_structure.setNodeText(m_currentEdgeElement, XmlHelper.getAttributeValue(edgeNode, "Text", string.Empty));
                               
                // read graph information
                // description as tool tip information
                XmlNode tmpDescNode = edgeNode.SelectSingleNode("./Description");
                if (tmpDescNode != null)
                {
                    m_structure.setNodeText(m_currentEdgeElement, XmlHelper.getTextValue(tmpDescNode));
                }

                // from and to
                XmlElement tmpNode = m_structure.getNodeByNewId(m_currentProcess, XmlHelper.getAttributeValue(edgeNode, "From", -1));
                // If From is not found the edge gets no from-node ID; the To lookup below is
                // independent of it.
                if (tmpNode != null)
                {
                    m_structure.setEdgeFromNodeID(m_currentEdgeElement, m_structure.getNodeID(tmpNode));
                }

                XmlElement tmpNode2 = m_structure.getNodeByNewId(m_currentProcess, XmlHelper.getAttributeValue(edgeNode, "To", -1));
                if (tmpNode2 != null)
                {
                    m_structure.setEdgeToNodeID(m_currentEdgeElement, m_structure.getNodeID(tmpNode2));
                }

                // Quantity is stored only when the attribute exists.
                if (XmlHelper.hasAttribute(edgeNode, "Quantity") )
                {
                    m_structure.setExtendedDataValueByName(m_currentEdgeElement, "Quantity", XmlHelper.getAttributeValue(edgeNode, "Quantity", string.Empty));
                    m_structure.setExtendedDataXmlTargetNodeByName(m_currentEdgeElement, "Quantity", "Quantity");
                }

                // read graphic information
                readConnectorGraphicsInfo(edgeNode); 
                
                // condition has to be transfered in the condition navy
                string sShapeID = string.Empty;

                // condition node
                XmlElement cond = (XmlElement)edgeNode.SelectSingleNode("Condition");
                string conditionType;

                // No Condition child and a Condition with an empty or missing Type both give None.
                // For example, a Condition element with Type CONDITION and text x > 5 stores
                // ConditionType CONDITION and ConditionExpression x > 5, and maps to the flow
                // condition shape ID.
                if (cond == null)
                {
                    conditionType = "None";
                }
                else
                {
                    conditionType = XmlHelper.getAttributeValue(cond, "Type", string.Empty);
                    if (conditionType.Length == 0)
                    {
                        conditionType = "None";
                    }
                }

                m_structure.setExtendedDataValueByName(m_currentEdgeElement, "ConditionType", conditionType);
                m_structure.setExtendedDataXmlTargetNodeByName(m_currentEdgeElement, "ConditionType", "ConditionType");

                // Matching is case sensitive: CONDITION and OTHERWISE are upper case while None is
                // mixed case, so a Type of condition goes to the default case.
                switch (conditionType)
                {
                        // none condition
                    case "None":
                        sShapeID = "a445443e-5f20-4038-8eae-20c2504f560a";
                        break;

                        // flow condition
                    case "CONDITION":
                        sShapeID = "38a25f6a-e2b9-4971-8af6-f0fa80024703";

                        // Only the CONDITION case stores an expression, taken from the text value
                        // of the Condition element.
                        m_structure.setExtendedDataValueByName(m_currentEdgeElement, "ConditionExpression", XmlHelper.getTextValue(cond));
                        m_structure.setExtendedDataXmlTargetNodeByName(m_currentEdgeElement, "ConditionExpression", "ConditionExpression");
                        break;

                        // other wise condition
                    case "OTHERWISE":
                        sShapeID = "db0f5229-6b33-473f-ae90-3ad01164c744";
                        break;

                    default:
                        sShapeID = string.Empty;
                        break;

                }

                // An unknown condition type leaves the edge without a mapped name or ID from this
                // method, while ConditionType still holds the raw type.
                if (!sShapeID.Equals(string.Empty))
                {
                    m_structure.setNodeMappedName(m_currentEdgeElement, CreateMenu.Global.DataShapesDoc.GetShapeName(sShapeID, "1033"));
                    m_structure.setNodeMappedId(m_currentEdgeElement, sShapeID);
                }

                // call base method  
                base.readEdge(edgeNode);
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
        /// This method reads the connector graphics informaton for edge and message flow elements.
        /// </summary>
        /// <param name="edgeNode">document input node of the BPMN event node    </param>
        private void readConnectorGraphicsInfo(XmlElement edgeNode)
        {
            // Reads the ConnectorGraphicsInfo directly under the given element into
            // m_currentEdgeElement, whichever element that is: a Transition, an Association, or
            // the Message child of a MessageFlow. Connectors get no pixel size; only page,
            // colours, fonts and the end points below are set.
            try
            {
                // read graphic information
                XmlNode xmlConnectorGraphicsInfo = edgeNode.SelectSingleNode("./ConnectorGraphicsInfo");

                if (xmlConnectorGraphicsInfo != null)
                {
                    m_structure.setNodePage(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlConnectorGraphicsInfo, "Page", string.Empty));
                    m_structure.setNodeBorderColor(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlConnectorGraphicsInfo, "BorderColor", Color.Empty));
                    m_structure.setNodeFillForeground(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlConnectorGraphicsInfo, "FillColor", Color.Empty));
                    m_structure.setNodeFontColor(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlConnectorGraphicsInfo, "FontColor", string.Empty));
                    m_structure.setNodeFontSize(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlConnectorGraphicsInfo, "FontSize", string.Empty));
                    m_structure.setNodeFontStyle(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlConnectorGraphicsInfo, "FontStyle", string.Empty));
                    m_structure.setNodeFontName(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlConnectorGraphicsInfo, "FontName", string.Empty));

                    XmlNode xmlCoordinatesList = xmlConnectorGraphicsInfo.SelectSingleNode("./CoordinatesList");

                    if (xmlCoordinatesList != null)
                    {
                        XmlNodeList xmlCoordinates = xmlCoordinatesList.SelectNodes("./Coordinates");

                        if (xmlCoordinates != null)
                        {
                            // Only the first two Coordinates are used, as start and end: with
                            // three points the middle one becomes the end and the third is
                            // ignored, and with one point only the start is set. These values are
                            // read as ints directly and are not passed through the shape origin
                            // computation used for nodes.
                            if (xmlCoordinates.Count > 0)
                            {
                                m_structure.setEdgeXPixelStart(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlCoordinates[0], "XCoordinate", 0));
                                m_structure.setEdgeYPixelStart(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlCoordinates[0], "YCoordinate", 0));
                            }

                            if (xmlCoordinates.Count > 1)
                            {
                                m_structure.setEdgeXPixelEnd(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlCoordinates[1], "XCoordinate", 0));
                                m_structure.setEdgeYPixelEnd(m_currentEdgeElement, XmlHelper.getAttributeValue(xmlCoordinates[1], "YCoordinate", 0));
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

        protected override string GetProcessPath(string sPrefix, string sBegin, string sNodeID)
        {
            return sBegin + sPrefix + "WorkflowProcesses/" + sPrefix +
                    "WorkflowProcess[@InternalID='" + sNodeID + "']";
        }

        protected override string GetNodePath(enumImpNodeType enImpNodeType, string sNodeType, string sPrefix, string sBegin, string sNodeID, int iPageID)
        {
            string tmpRes = "";
            switch (sNodeType)
            {
                case "Activity":
                    tmpRes = sBegin +
                        sPrefix + "WorkflowProcesses/" +
                        sPrefix + "WorkflowProcess[@proc_page='" + iPageID.ToString() + "']/" +
                        sPrefix + "Activities/" +
                        sPrefix + "Activity[@InternalID='" + sNodeID + "']";
                    break;

                case "Transition":
                    // Transition paths differ from activity paths only in their last two steps,
                    // Transitions and Transition.
                    tmpRes = sBegin +
                        sPrefix + "WorkflowProcesses/" +
                        sPrefix + "WorkflowProcess[@proc_page='" + iPageID.ToString() + "']/" +
                        sPrefix + "Transitions/" +
                        sPrefix + "Transition[@InternalID='" + sNodeID + "']";
                    break;

                default:
                    break;
            }

            // An unmatched node type returns the initial empty string.
            return tmpRes;
        }

    }
}
