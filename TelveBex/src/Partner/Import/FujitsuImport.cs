/*
 * Imports a Fujitsu-style XML workflow package into the shared Structure by overriding the base
 * reader's hooks for package, process, node and edge elements. Each override stores names,
 * descriptions, ids and pixel positions, then hands control back to the base class, whose
 * current-process, current-node and current-edge fields choose which structure element is written.
 * Node kinds come from the NodeType extended attribute, refined by CustomNodeType for condition
 * and or nodes, and are turned into display names through a static table that the constructor
 * fills. Edges resolve their From and To ids against node ids stored by readNode, so an edge end
 * is linked only when its node was read first.
 */
#region Using

using System;
using System.Xml;
using TelveBex.Engine.Structure;
using TelveBex.Partner.Shapes;
using TelveBex.Utility;
using VisLib = Microsoft.Office.Interop.Visio;

#endregion Using

namespace TelveBex.Partner.Import
{
    public class FujitsuImport : FileImportBase
    {
        /// <summary>
        /// Indexed by NodeType value and sized by NameCount, so ids 0 to 15 fit. Being static, it
        /// is shared by every instance and refilled by each constructor; slot 3 is never set, and
        /// Custom shares slot 6 with Or.
        /// </summary>
        private static string[] m_nodeNames = new string[16];

        /// <summary>
        /// Values are the numeric NodeType ids found in the input; 3 has no member and is filtered
        /// out by getNodeMappedType, and NameCount is the table size rather than a node kind.
        /// </summary>
        private enum NodeType
        {
            Start = 0,
            EXIT = 1,
            Activity = 2,
            And = 4,
            Condition = 5,
            Or = 6,
            Custom = 6,
            Subprocess = 7,
            DelayNode = 8,
            Chainedprocess = 9,
            Voting = 10,
            RemoteSubprocess = 11,
            Complex = 12,
            EmailCustom = 13,
            DBCustom = 14,
            WebService = 15,
            NameCount = 16
        };

        /// <summary>
        /// Creates the shape helper over the same structure and fills the name table before any
        /// reading can use it.
        /// </summary>
        public FujitsuImport(Structure structure)
            : base(structure)
        {
            try
            {
                m_importShapes = new ShapeBase(m_structure);
                setupNodeNames();
            }
            catch (VelteviaException ex)
            {
                ex.TraceError();
                // Known errors are traced and rethrown as they are. Any other exception is wrapped
                // and processed once, so callers only ever see VelteviaException.
                throw ex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Display names may differ from the enum member names, for example DelayNode becomes
        /// "Delay Node" and WebService becomes "Web Service".
        /// </summary>
        private void setupNodeNames()
        {
            try
            {
                m_nodeNames[(int)NodeType.Start] = "Start";
                m_nodeNames[(int)NodeType.EXIT] = "EXIT";
                m_nodeNames[(int)NodeType.Activity] = "Activity";
                m_nodeNames[(int)NodeType.And] = "And";
                m_nodeNames[(int)NodeType.Condition] = "Condition";
                m_nodeNames[(int)NodeType.Or] = "Or";
                m_nodeNames[(int)NodeType.Subprocess] = "Subprocess";
                m_nodeNames[(int)NodeType.DelayNode] = "Delay Node";
                m_nodeNames[(int)NodeType.Chainedprocess] = "Chainedprocess";
                m_nodeNames[(int)NodeType.Voting] = "Voting";
                m_nodeNames[(int)NodeType.RemoteSubprocess] = "Remote Subprocess";
                m_nodeNames[(int)NodeType.Complex] = "Complex";
                m_nodeNames[(int)NodeType.EmailCustom] = "Email Custom";
                m_nodeNames[(int)NodeType.DBCustom] = "DB Custom";
                m_nodeNames[(int)NodeType.WebService] = "Web Service";
            }
            catch (VelteviaException ex)
            {
                ex.TraceError();
                throw ex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        protected override void readPackage()
        {
            try
            {
                // The root element's Name attribute becomes the package name, empty when absent.
                m_structure.setProcessesName(XmlHelper.getAttributeValue(m_xmlInputDocument.DocumentElement, "Name", string.Empty));

                // Only the first Description under PackageHeader is used; without one, the
                // description is left untouched.
                XmlNode desc = m_xmlInputDocument.DocumentElement.SelectSingleNode("./PackageHeader/Description");

                if (desc != null)
                {
                    // The package description is read from element text, as process and node
                    // descriptions are.
                    m_structure.setProcessesDescription(XmlHelper.getTextValue(desc));
                }

                // Package-level values are stored before the base step runs.
                base.readPackage();
            }
            catch (VelteviaException ex)
            {
                ex.TraceError();
                throw ex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        protected override void readProcesses()
        {
            try
            {
                // Unlike the other overrides, the base step runs first here, then each
                // WorkflowProcess under WorkflowProcesses is read through the path-taking
                // overload.
                base.readProcesses();

                readProcesses("./WorkflowProcesses/WorkflowProcess");
            }
            catch (VelteviaException ex)
            {
                ex.TraceError();
                throw ex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        protected override void readProcess(XmlElement processNode)
        {
            try
            {
                // m_currentProcess must already identify the structure entry for this process
                // element.
                m_structure.setProcessName(m_currentProcess, XmlHelper.getAttributeValue(processNode, "Name", string.Empty));

                XmlNode desc = processNode.SelectSingleNode("./ProcessHeader/Description");

                if (desc != null)
                {
                    m_structure.setProcessDescription(m_currentProcess, XmlHelper.getTextValue(desc));
                }

                // Activity elements are passed as nodes and Transition elements as edges, each
                // path relative to the process element.
                readProcess(processNode, "./Activities/Activity", "./Transitions/Transition");

                base.readProcess(processNode);
            }
            catch (VelteviaException ex)
            {
                ex.TraceError();
                throw ex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        protected override void readNode(XmlElement nodeNode)
        {
            try
            {
                // The Id attribute, default 0, is kept as the node's new id; readEdge later finds
                // nodes by this value through getNodeByNewId.
                m_structure.setNodeNewId(m_currentNodeElement, XmlHelper.getAttributeValue(nodeNode, "Id", 0));
                m_structure.setNodeName(m_currentNodeElement, XmlHelper.getAttributeValue(nodeNode, "Name", string.Empty));
                // Name and original name both start from the same Name attribute.
                m_structure.setNodeOriginalName(m_currentNodeElement, XmlHelper.getAttributeValue(nodeNode, "Name", string.Empty));
                // The node records the name of the Visio page active at read time; TheActivePage
                // is cast, so it must hold a Visio page.
                m_structure.setNodePage(m_currentNodeElement, ((VisLib.Page)TheActivePage).Name);

                // Unlike packages and processes, the node description sits directly under the
                // Activity and is stored as node text.
                XmlNode desc = nodeNode.SelectSingleNode("./Description");

                if (desc != null)
                {
                    m_structure.setNodeText(m_currentNodeElement, XmlHelper.getTextValue(desc));
                }

                // For example, NodeType 6 with the e-mail CustomNodeType maps to 13, giving the
                // mapped name "Email Custom".
                int nodeType = getNodeMappedType(nodeNode);

                // With -1, from a missing NodeType or type 3, the node gets no mapped name and its
                // coordinates are skipped, but the base step still runs.
                if (-1 != nodeType)
                {
                    m_structure.setNodeMappedName(m_currentNodeElement, m_nodeNames[nodeType]);

                    readCoordinates(nodeNode);
                }

                base.readNode(nodeNode);
            }
            catch (VelteviaException ex)
            {
                ex.TraceError();
                throw ex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        private void readCoordinates(XmlElement nodeNode)
        {
            try
            {
                // Expects an ExtendedAttribute named Coordinates wrapping a Coordinates child; for
                // xpos="120" ypos="80" the node centre is stored as 120, 80 pixels.
                XmlNode extAttr = getExtendedAttribute(nodeNode, "Coordinates");

                if (extAttr != null)
                {
                    XmlNode nodePos = extAttr.SelectSingleNode("./Coordinates");

                    if (nodePos != null)
                    {
                        // A missing xpos or ypos is passed on with the default 0.
                        m_structure.setNodeXPixelCenterPos(m_currentNodeElement, XmlHelper.getAttributeValue(nodePos, "xpos", 0));
                        m_structure.setNodeYPixelCenterPos(m_currentNodeElement, XmlHelper.getAttributeValue(nodePos, "ypos", 0));
                    }
                }
            }
            catch (VelteviaException ex)
            {
                ex.TraceError();
                throw ex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        /// <summary>
        /// Returns -1 for a null element, a missing NodeType or type 3, otherwise a NodeType id
        /// that readNode uses to index m_nodeNames.
        /// </summary>
        private int getNodeMappedType(XmlElement nodeNode)
        {
            if (nodeNode != null)
            {
                try
                {
                    int fujitsuType = getExtendedAttribute(nodeNode, "NodeType", -1);

                    if (-1 != fujitsuType)
                    {
                        switch (fujitsuType)
                        {
                            // Type 3 has no entry in the name table and is treated as unmapped.
                            case 3:
                                fujitsuType = -1;
                                break;

                            // A condition node stays 5 unless its custom type is the complex
                            // condition, which gives 12; web service, e-mail and DB custom types
                            // are ignored here.
                            case (int)NodeType.Condition:
                                NodeType nType = getCustomNodeType(nodeNode);
                                if (NodeType.Complex == nType)
                                {
                                    fujitsuType = (int)NodeType.Complex;
                                }
                                break;

                            // An or node takes whatever getCustomNodeType returns, which is 6
                            // again when the custom type is missing or unknown.
                            case (int)NodeType.Or:
                                fujitsuType = (int)getCustomNodeType(nodeNode);
                                break;

                            // Other values pass through unchanged and readNode indexes m_nodeNames
                            // with them directly; only 0 to 15 lie within the table.
                            default:
                                break;
                        }
                    }

                    return fujitsuType;
                }
                catch (VelteviaException ex)
                {
                    ex.TraceError();
                    throw ex;
                }
                catch (Exception ex)
                {
                    VelteviaException bex = new VelteviaException(ex);
                    bex.ProcessError();
                    throw bex;
                }
            }

            return -1;
        }

        /// <summary>
        /// Finds the first ExtendedAttribute child whose Name attribute equals name, or null when
        /// there is none.
        /// </summary>
        private XmlNode getExtendedAttribute(XmlElement nodeNode, string name)
        {
            return nodeNode.SelectSingleNode("./ExtendedAttributes/ExtendedAttribute[@Name='" + name + "']");
        }

        /// <summary>
        /// Returns the Value attribute of the named extended attribute, or the default when that
        /// extended attribute is absent; the same default is handed to XmlHelper for a missing
        /// Value.
        /// </summary>
        private string getExtendedAttribute(XmlElement nodeNode, string name, string defaultValue)
        {
            XmlNode extAttr = getExtendedAttribute(nodeNode, name);

            if (extAttr != null)
            {
                return XmlHelper.getAttributeValue(extAttr, "Value", defaultValue);
            }

            return defaultValue;
        }

        /// <summary>
        /// Integer form used for NodeType, where the default -1 also marks a missing extended
        /// attribute.
        /// </summary>
        private int getExtendedAttribute(XmlElement nodeNode, string name, int defaultValue)
        {
            XmlNode extAttr = getExtendedAttribute(nodeNode, name);

            if (extAttr != null)
            {
                return XmlHelper.getAttributeValue(extAttr, "Value", defaultValue);
            }

            return defaultValue;
        }

        /// <summary>
        /// Starts from Or and replaces it only on an exact, case-sensitive match with one of four
        /// class names, so an empty or unknown CustomNodeType yields Or.
        /// </summary>
        private NodeType getCustomNodeType(XmlElement nodeNode)
        {
            try
            {
                string customType = getExtendedAttribute(nodeNode, "CustomNodeType", string.Empty);

                NodeType nType = NodeType.Or;

                if (customType.Equals("com.fujitsu.iflow.gui.planview.UICustomWebService"))
                {
                    nType = NodeType.WebService;
                }
                else
                {
                    if (customType.Equals("com.fujitsu.iflow.gui.planview.UIComplexCondition"))
                    {
                        nType = NodeType.Complex;
                    }
                    else
                    {
                        if (customType.Equals("com.fujitsu.iflow.gui.planview.UICustomEmail"))
                        {
                            nType = NodeType.EmailCustom;
                        }
                        else
                        {
                            if (customType.Equals("com.fujitsu.iflow.gui.planview.UICustomDB"))
                            {
                                nType = NodeType.DBCustom;
                            }
                        }
                    }
                }

                return nType;
            }
            catch (VelteviaException ex)
            {
                ex.TraceError();
                throw ex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
        }

        protected override void readEdge(XmlElement edgeNode)
        {
            try
            {
                // Edges reuse the node setters: the Id becomes the edge's new id and the Name its
                // text.
                m_structure.setNodeNewId(m_currentEdgeElement, XmlHelper.getAttributeValue(edgeNode, "Id", 0));
                m_structure.setNodeText(m_currentEdgeElement, XmlHelper.getAttributeValue(edgeNode, "Name", string.Empty));

                // From and To hold node new ids within the current process; a missing attribute
                // passes -1, and when no node is found that end of the edge is left unset.
                XmlElement fromNode = m_structure.getNodeByNewId(m_currentProcess, XmlHelper.getAttributeValue(edgeNode, "From", -1));

                if (fromNode != null)
                {
                    m_structure.setEdgeFromNodeID(m_currentEdgeElement, m_structure.getNodeID(fromNode));
                }

                XmlElement toNode = m_structure.getNodeByNewId(m_currentProcess, XmlHelper.getAttributeValue(edgeNode, "To", -1));

                if (toNode != null)
                {
                    m_structure.setEdgeToNodeID(m_currentEdgeElement, m_structure.getNodeID(toNode));
                }

                // Start and end points use the same layout as node coordinates, an
                // ExtendedAttribute wrapping a same-named child with xpos and ypos, each
                // defaulting to 0.
                XmlNode extAttr = getExtendedAttribute(edgeNode, "StartPoint");

                if (extAttr != null)
                {
                    XmlNode point = extAttr.SelectSingleNode("./StartPoint");

                    if (point != null)
                    {
                        m_structure.setEdgeXPixelStart(m_currentEdgeElement, XmlHelper.getAttributeValue(point, "xpos", 0));
                        m_structure.setEdgeYPixelStart(m_currentEdgeElement, XmlHelper.getAttributeValue(point, "ypos", 0));
                    }
                }

                extAttr = getExtendedAttribute(edgeNode, "EndPoint");

                if (extAttr != null)
                {
                    XmlNode point = extAttr.SelectSingleNode("./EndPoint");

                    if (point != null)
                    {
                        m_structure.setEdgeXPixelEnd(m_currentEdgeElement, XmlHelper.getAttributeValue(point, "xpos", 0));
                        m_structure.setEdgeYPixelEnd(m_currentEdgeElement, XmlHelper.getAttributeValue(point, "ypos", 0));
                    }
                }

                // Runs only after every edge field has been stored.
                base.readEdge(edgeNode);
            }
            catch (VelteviaException ex)
            {
                ex.TraceError();
                throw ex;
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
