using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Collections;
using TelveBex.Utility.Language;
using TelveBex.Utility;
using TelveBex.Reporting.HTML;
namespace TelveBex.Engine.Structure
{
    public partial class Structure
    {
        #region Connector Configuration

        #region Handling [Extended] Data Subsection Functions
        /// <summary>
        /// This function will return the original value of the <b>IsArray</b> attribute.
        /// </summary>
        /// <param name="xnFormalParameter">XmlElement for the FormalParameter to get the info from</param>
        /// <returns><b>True</b> if and only if the FormalParameter is an Array.</returns>
        public bool getExtendedFormalParameterIsArray(XmlElement xnFormalParameter)
        {
            // A missing element or a missing attribute both read as false.
            return (xnFormalParameter != null && XmlHelper.getAttributeValue(xnFormalParameter, "isArray", false));
        }
        /// <summary>
        /// This function will park the Index ID in the <b>IndexID</b> attribute of the original Data Field.
        /// It's to be used later when the context of the same Data Field is sought.
        /// </summary>
        /// <param name="dataFieldElement">XmlElement that represents the Data Field</param>
        /// <param name="indexID">The ID to be parked as an attribute in the Data Field element</param>
        /// <returns></returns>
        public bool setExtendedDataFieldIndexID(XmlElement dataFieldElement, int indexID)
        {
            if (dataFieldElement != null)
            {
                XmlHelper.setAttributeValue(dataFieldElement, "indexID", indexID);
                return true;
            }
            return false;
        }
        /// <summary>
        /// This function will return the File Index ID that was attached to the Data Field.
        /// </summary>
        /// <param name="dataFieldElement">XmlElement that represents the Data Field</param>
        /// <returns>The original File Index ID, -1 if not found</returns>
        public int getExtendedDataFieldIndexID(XmlElement dataFieldElement)
        {
            if (dataFieldElement != null)
            {
                // -1 means either no element or no index was ever set, because
                // setExtendedDataFieldIndexID stores the attribute only on an element that exists.
                return XmlHelper.getAttributeValue(dataFieldElement, "indexID", -1);
            }
            return -1;
        }
        #endregion Handling [Extended] Data Subsection Functions

        #region Handling [Extended] Parameter Subsection Functions
        public bool setExtendedParamValue(XmlElement paramElement, string vvalue)
        {
            if (paramElement != null)
            {
                XmlHelper.setAttributeValue(paramElement, "value", vvalue);
                return true;
            }
            return false;
        }
        public bool setExtendedParamDirection(XmlElement paramElement, string vvalue)
        {
            if (paramElement != null)
            {
                XmlHelper.setAttributeValue(paramElement, "direction", vvalue);
                return true;
            }
            return false;
        }
        public string getExtendedParamValue(XmlElement paramElement)
        {
            if (paramElement != null)
            {
                return XmlHelper.getAttributeValue(paramElement, "value", string.Empty);
            }
            return string.Empty;
        }
        public bool setExtendedParamIsArray(XmlElement paramElement, bool isArray)
        {
            if (paramElement != null)
            {
                XmlHelper.setAttributeValue(paramElement, "isArray", isArray);
                return true;
            }
            return false;
        }
        public bool getExtendedParamIsArray(XmlElement paramElement)
        {
            return (paramElement != null && XmlHelper.getAttributeValue(paramElement, "isArray", false));
        }
        public bool setExtendedParamType(XmlElement paramElement, string type)
        {
            if (paramElement != null)
            {
                XmlHelper.setAttributeValue(paramElement, "type", type);
                return true;
            }
            return false;
        }
        public string getExtendedParamType(XmlElement paramElement)
        {
            if (paramElement != null)
            {
                return XmlHelper.getAttributeValue(paramElement, "type", string.Empty);
            }
            return string.Empty;
        }
        public string getExtendedParamName(XmlElement paramElement)
        {
            if (paramElement != null)
            {
                return XmlHelper.getAttributeValue(paramElement, "name", string.Empty);
            }
            return string.Empty;
        }
        public int getExtendedParamScope(XmlElement paramElement)
        {
            if (paramElement != null)
            {
                // Zero is returned both for a missing element and for a missing scope attribute,
                // so the two cannot be told apart.
                return XmlHelper.getAttributeValue(paramElement, "scope", 0);
            }
            return 0;
        }

        public bool setExtendedParamScope(XmlElement paramElement, int scope)
        {
            if (paramElement != null)
            {
                XmlHelper.setAttributeValue(paramElement, "scope", scope);
                return true;
            }
            return false;
        }

        public bool setExtendedParamDescription(XmlElement paramElement, string description)
        {
            if (paramElement != null)
            {
                XmlHelper.setAttributeValue(paramElement, "description", description);
                return true;
            }
            return false;
        }

        public string getExtendedParamDescription(XmlElement paramElement)
        {
            if (paramElement != null)
            {
                return XmlHelper.getAttributeValue(paramElement, "description", string.Empty);
            }
            return string.Empty;
        }
        #endregion Handling [Extended] Parameter Subsection Functions

        #region Handling [Extended] CustomProps Subsection Functions

        public string getExtendedCustomPropType(XmlElement customProp)
        {
            if (customProp != null)
            {
                return XmlHelper.getAttributeValue(customProp, "type", string.Empty);
            }
            return string.Empty;
        }
        public bool setExtendedCustomPropType(XmlElement customProp, string type)
        {
            if (customProp != null)
            {
                XmlHelper.setAttributeValue(customProp, "type", type);
                return true;
            }
            return false;
        }
        public string getExtendedCustomPropValue(XmlElement customProp)
        {
            if (customProp != null)
            {
                return XmlHelper.getAttributeValue(customProp, "value", string.Empty);
            }
            return string.Empty;
        }
        public bool setExtendedCustomPropValue(XmlElement customProp, string value)
        {
            if (customProp != null)
            {
                XmlHelper.setAttributeValue(customProp, "value", value);
                return true;
            }
            return false;
        }
        public string getExtendedCustomPropName(XmlElement customProp)
        {
            if (customProp != null)
            {
                return XmlHelper.getAttributeValue(customProp, "name", string.Empty);
            }
            return string.Empty;
        }
        public bool setExtendedCustomPropName(XmlElement customProp, string name)
        {
            if (customProp != null)
            {
                XmlHelper.setAttributeValue(customProp, "name", name);
                return true;
            }
            return false;
        }

        public XmlElement getExtendedCustomPropElementByID(XmlElement objectElement, string dataID, bool create)
        {
            // With create set, a missing extended element and a missing customProp with the given
            // id are both created. Without it, either one being absent gives null.
            XmlElement extendedMainElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedMainElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedMainElement, "customProp", "id", dataID, create);
            }
            return null;
        }

        #endregion Handling [Extended] CustomProps Subsection Functions

        #endregion Connector Configuration

        #region Handling Nodes
        public XmlNodeList getNodes(XmlElement processNode)
        {
            return processNode.SelectNodes("./nodes/node");
        }
        public XmlNodeList getNodesMainProcess(XmlElement processNode)
        {
            return processNode.SelectNodes("./nodes/node[not(@subprocess)]");
        }
        /// <summary>
        /// Given a sub process node, this function will return all the nodes that belong to that subprocess.
        /// </summary>
        /// <param name="subProcessNode">The sub process node</param>
        /// <returns>All the nodes that belong to that subprocess.</returns>
        public XmlNodeList getNodesBySubProcess(XmlElement subProcessNode)
        {
            if (subProcessNode != null)
            {
                // This assumes the subprocess node sits at process/nodes/node, so the grandparent
                // is the process. A node placed elsewhere would query the wrong element or throw.
                XmlElement processNode = (XmlElement)subProcessNode.ParentNode.ParentNode;
                string subProcessId = XmlHelper.getAttributeValue(subProcessNode, "id", string.Empty);
                // The id is placed inside single quotes in the XPath, so an id containing an
                // apostrophe breaks the query. The same holds for the other lookups here that
                // build XPath from strings.
                return processNode.SelectNodes("./nodes/node[@subprocess='" + subProcessId + "']");
            }
            return null;
        }
        /// <summary>
        /// Gets all the nodes of a specific shouldexport value (true/false)
        /// </summary>
        /// <param name="processNode"></param>
        /// <param name="shouldExport"></param>
        /// <returns></returns>
        public XmlNodeList getNodes(XmlElement processNode, bool shouldExport)
        {
            // bool.ToString() yields "True" or "False". XPath comparison is case-sensitive, so the
            // attribute must have been written in that same casing to match.
            return processNode.SelectNodes("./nodes/node[@shouldexport='" + shouldExport.ToString() + "']");
        }

        public XmlNodeList getNodesByMappedName(XmlElement processElement, string mappedName)
        {
            return processElement.SelectNodes("nodes/node[@mappedname='" + mappedName + "']");
        }

        public XmlNodeList getNodesByMappedId(XmlElement processElement, string mappedId)
        {
            return processElement.SelectNodes("nodes/node[@mappedid='" + mappedId + "']");
        }

        public int getNodesCount(XmlElement processNode)
        {
            XmlNodeList nodesObject = processNode.SelectNodes("./nodes/node");
            if (nodesObject != null)
            {
                return nodesObject.Count;
            }
            return 0;
        }

        public int getNodesCount(XmlElement processNode, bool shouldExport)
        {
            XmlNodeList nodesObject = processNode.SelectNodes("./nodes/node[@shouldexport='" + shouldExport.ToString() + "']");
            if (nodesObject != null)
            {
                return nodesObject.Count;
            }
            return 0;
        }
        /// <summary>
        /// This function calculates the dimensions and coordinates of a set of nodes that match a certain criteria, based on the very node elements.
        /// </summary>
        /// <param name="processNode"></param>
        /// <param name="xpathRule"></param>
        /// <param name="xCenter"></param>
        /// <param name="yCenter"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static bool calculateNodesGroupCoordinates(XmlNode processNode, string xpathRule, ref double xCenter, ref double yCenter, ref double width, ref double height)
        {
            try
            {
                if (processNode == null)
                {
                    return false;
                }
                XmlNodeList nodesObject = processNode.SelectNodes(xpathRule);

                if (nodesObject != null)
                {
                    IEnumerator ie = nodesObject.GetEnumerator();
                    ie.Reset();

                    // The first match seeds the group edges so the loop only has to widen them.
                    // When the XPath matches nothing, this branch is skipped and the method
                    // returns false with the ref values untouched.
                    if (ie.MoveNext())
                    {
                        double nodeLeft = 0;
                        double nodeRight = 0;
                        double nodeTop = 0;
                        double nodeBottom = 0;

                        double nodeXCenterPos = 0;
                        double nodeYCenterPos = 0;
                        double nodeWidth = 0;
                        double nodeHeight = 0;

                        double groupLeft;
                        double groupRight;
                        double groupTop;
                        double groupBottom;

                        XmlNode currNode = (XmlNode)ie.Current;
                        nodeXCenterPos = getNodeXCenterPos(currNode);
                        nodeYCenterPos = getNodeYCenterPos(currNode);
                        nodeWidth = getNodeWidth(currNode);
                        nodeHeight = getNodeHeight(currNode);

                        // Half the width and height on each side of the centre gives the shape's
                        // extent. Negative or zero sizes are used as read.
                        nodeLeft = nodeXCenterPos - nodeWidth / 2;
                        nodeRight = nodeXCenterPos + nodeWidth / 2;
                        nodeTop = nodeYCenterPos - nodeHeight / 2;
                        nodeBottom = nodeYCenterPos + nodeHeight / 2;

                        groupLeft = nodeLeft;
                        groupRight = nodeRight;
                        groupTop = nodeTop;
                        groupBottom = nodeBottom;

                        while (ie.MoveNext())
                        {
                            currNode = (XmlElement)ie.Current;
                            nodeXCenterPos = getNodeXCenterPos(currNode);
                            nodeYCenterPos = getNodeYCenterPos(currNode);
                            nodeWidth = getNodeWidth(currNode);
                            nodeHeight = getNodeHeight(currNode);

                            nodeLeft = nodeXCenterPos - nodeWidth / 2;
                            nodeRight = nodeXCenterPos + nodeWidth / 2;
                            nodeTop = nodeYCenterPos - nodeHeight / 2;
                            nodeBottom = nodeYCenterPos + nodeHeight / 2;

                            // Top is taken as the smaller Y and bottom as the larger one, so the
                            // result holds whichever way the Y axis runs, provided every node uses
                            // the same convention.
                            if (nodeLeft < groupLeft) groupLeft = nodeLeft;
                            if (groupRight < nodeRight) groupRight = nodeRight;
                            if (nodeTop < groupTop) groupTop = nodeTop;
                            if (groupBottom < nodeBottom) groupBottom = nodeBottom;
                        }

                        // The group centre is the midpoint of the outer edges, not an average of
                        // the node centres, so a single large shape can pull it away from where
                        // most nodes sit.
                        xCenter = (groupRight + groupLeft) / 2;
                        yCenter = (groupBottom + groupTop) / 2;
                        width = groupRight - groupLeft;
                        height = groupBottom - groupTop;

                        return true;
                    }

                }
                else
                {
                    return false;
                }
            }
            catch (VelteviaException bex)
            {
                // Errors of the library's own exception type are traced and rethrown. Any other
                // exception is wrapped first, so callers see only that type. Rethrowing with
                // "throw bex" resets the stack trace to this method.
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw bex;
            }
            return false;
        }
        /// <summary>
        /// This function removes all child elements of the processNode if containing a node tag.
        /// Specifically, the function removes all nodes and their child elements.
        /// </summary>
        /// <param name="processNode">The node that contains all nodes to be deleted.</param>
        /// <returns>True, if the node tag was found and removed, false otherwise.</returns>
        public bool removeAllNodes(XmlElement processNode)
        {
            // Only the children and attributes of the nodes element are cleared. The empty element
            // stays in place, so later adds reuse it.
            XmlElement nodesElement = XmlHelper.getUniqueElement(processNode, "nodes", false);
            if (nodesElement != null)
            {
                nodesElement.RemoveAll();
                return true;
            }
            return false;
        }
        /// <summary>
        /// This function removes all child elements of the processNode if containing an extended tag.
        /// Specifically, the function removes the extended tag and its child elements.
        /// </summary>
        /// <param name="processNode">The node that contains the extended tag.</param>
        /// <returns>True, if the extended tag was found and removed, false otherwise.</returns>
        public bool removeAllExtended(XmlElement processNode)
        {
            // Unlike removeAllNodes, this detaches the whole extended element, so the next lookup
            // with create set builds a new one.
            XmlElement extendedElement = XmlHelper.getUniqueElement(processNode, "extended", false);
            if (extendedElement != null)
            {
                extendedElement.ParentNode.RemoveChild(extendedElement);
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function will create a new node element where the ID is a brand new one.
        /// It should be used when a new node is to be added to nodes.
        /// </summary>
        /// <returns>The newly created element for the node, null if creation fails.</returns>
        public XmlElement createNodeElement()
        {
            // Each new node carries two identifiers: a GUID id used in edge references and XPath
            // lookups, and a numeric newid taken from the context's unique ID source.
            XmlElement nodeElement = document.CreateElement("node");
            if (nodeElement != null)
            {
                XmlHelper.setAttributeValue(nodeElement, "id", Guid.NewGuid().ToString());
                setNodeNewId(nodeElement, velteviaContext.GetUniqueID);
                return nodeElement;
            }
            return null;
        }

        /// <summary>
        /// This function will clone the element and create a new one with new ID.
        /// It should be used when a new node is to be added to nodes based on an existent node, for example a node in a parent process pool.
        /// </summary>
        /// <returns>The newly created element for the node, null if creation fails.</returns>
        public XmlElement createNodeElement(XmlElement copyFromElement)
        {
            // Clone makes a deep copy that has no parent and still belongs to the source document.
            // The copy gets a fresh GUID id and a new numeric id, so it never clashes with the
            // node it came from.
            XmlElement nodeElement = (XmlElement)copyFromElement.Clone();
            if (nodeElement != null)
            {
                XmlHelper.setAttributeValue(nodeElement, "id", Guid.NewGuid().ToString());
                setNodeNewId(nodeElement, velteviaContext.GetUniqueID);
                // The copied edge links belong to the source node's connections, so they are
                // dropped. The clone starts with no connections.
                XmlElement edgesElement = (XmlElement)nodeElement.SelectSingleNode("./edges");
                if (edgesElement != null)
                {
                    nodeElement.RemoveChild(edgesElement);
                }
                return nodeElement;
            }
            return null;
        }

        /// <summary>
        /// This function creates a new element for a node and adds it to the nodes element of the supplied processNode element.
        /// </summary>
        /// <returns>The newly created element for the node, null if creation fails or failed to add the element to the children of the supplied processNode</returns>
        public XmlElement createAndAddNodeElement(XmlElement processNode)
        {
            // The returned nodes element is only used as a check. addNodeElement looks it up
            // again, creating it if needed, before it appends the node.
            XmlElement nodesElement = XmlHelper.getUniqueElement(processNode, "nodes", true);
            if (nodesElement != null)
            {
                XmlElement nodeElement = createNodeElement();
                if (nodeElement != null)
                {
                    addNodeElement(processNode, nodeElement);
                    return nodeElement;
                }
            }
            return null;
        }

        /// <summary>
        /// This function creates a new element based on an existent element for a node and adds it to the nodes element of the supplied processNode element.
        /// </summary>
        /// <returns>The newly created element for the node, null if creation fails or failed to add the element to the children of the supplied processNode</returns>
        public XmlElement createAndAddNodeElement(XmlElement processNode, XmlElement fromNodeElement)
        {
            XmlElement nodeElement = createNodeElement(fromNodeElement);
            if (nodeElement != null)
            {
                addNodeElement(processNode, nodeElement);
                return nodeElement;
            }
            return null;
        }

        /// <summary>
        /// This function will add a node to a process element as a child node.
        /// The process element is a dummy top level element.
        /// If the node element, which is being added, is null or the process element was unable to receive it, nothing is added.
        /// </summary>
        /// <param name="processNode">The XmlElement that represents the node structure that exists right below the dummy left element.</param>
        /// <param name="nodeElement">The XmlElement that represents a node.</param>
        public void addNodeElement(XmlElement processNode, XmlElement nodeElement)
        {
            XmlElement nodesElement = XmlHelper.getUniqueElement(processNode, "nodes", true);
            if (nodesElement != null && nodeElement != null)
            {
                nodesElement.AppendChild(nodeElement);
            }
        }
        public bool removeNode(XmlElement nodeElement)
        {
            return removeNode(nodeElement, false);
        }
        /// <summary>
        /// This function removes the node element from its processNode element.
        /// </summary>
        /// <param name="nodeElement">The XmlElement that represents the node to be removed.</param>
        /// <returns>True if the node element has been successfully eliminated</returns>
        public bool removeNode(XmlElement nodeElement, bool recordToReport)
        {
            try
            {
                // Each edge linked to the node is detached from the node at its other end before
                // the edge itself goes, so no surviving node keeps an edge ID record that points
                // at a removed edge.
                XmlNodeList edgesList = getEdges(nodeElement);
                string nodeID = getNodeID(nodeElement);
                if (edgesList != null)
                {
                    for (int i = 0; i < edgesList.Count; i++)
                    {
                        string notExportedMessage = string.Empty;
                        XmlElement edgeElement = (XmlElement)edgesList[i];
                        string edgeID = getNodeID(edgeElement);
                        // When the removed node is not the edge's source, the edge is unlinked
                        // from its source node and the report message says the connection went to
                        // the removed node.
                        if (!nodeID.Equals(getEdgeFromNodeID(edgeElement)))
                        {
                            XmlElement fromNode = getEdgeFromNode(edgeElement);
                            if (fromNode != null) removeNodeEdgeID(fromNode, edgeID);
                            notExportedMessage = string.Format(GUILanguage.Instance.GetMessageString("msgConnNotExpToNodeRem"), getNodeOriginalName(nodeElement));
                        }
                        // When the removed node is not the edge's target, the edge is unlinked
                        // from its target node and this message replaces the earlier one. For a
                        // normal edge only one of the two branches runs. An edge whose ends are
                        // both this node unlinks nothing and keeps an empty message.
                        if (!nodeID.Equals(getEdgeToNodeID(edgeElement)))
                        {
                            XmlElement toNode = getEdgeToNode(edgeElement);
                            if (toNode != null) removeNodeEdgeID(toNode, edgeID);
                            notExportedMessage = string.Format(GUILanguage.Instance.GetMessageString("msgConnNotExpFromNodeRem"), getNodeOriginalName(nodeElement));
                        }
                        removeEdge(edgeElement);
                        if (_exportReport != null)
                        {
                            // Edges of a reference node only lower the connection total. For any
                            // other node they are listed in the report as not exported. The
                            // recordToReport argument is not read here, so this happens whenever a
                            // report exists.
                            if (getNodeIsReference(nodeElement))
                                _exportReport.TotalConnections--;
                            else
                                _exportReport.AddConnectionNotExport(getNodeName(edgeElement), getNodeOriginalName(edgeElement), enumMessageSeverity.Information, notExportedMessage);
                        }
                    }
                }

                // The parent is read before removal. A node with no parent throws here, and that
                // error reaches the caller wrapped.
                XmlElement xnElement = (XmlElement)nodeElement.ParentNode;
                // Like its edges, a reference node is taken off the shape total rather than being
                // reported.
                if (getNodeIsReference(nodeElement) && _exportReport != null)
                    _exportReport.TotalShapes--;

                return xnElement.RemoveChild(nodeElement) != null;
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
        /// Removes a single edge ID record found in a node, given the edge ID.
        /// </summary>
        /// <param name="nodeElement">The node element that contains a link record to the edge.</param>
        /// <param name="edgeID">The edge ID.</param>
        /// <returns></returns>
        public bool removeNodeEdgeID(XmlElement nodeElement, string edgeID)
        {
            XmlElement edgeElement = null;
            XmlElement edgesElement = (XmlElement)nodeElement.SelectSingleNode("./edges");
            if (edgesElement != null)
            {
                // The query runs again after each removal so that duplicate links with the same
                // edge ID are all removed. This method always returns true, even when nothing was
                // found.
                while ((edgeElement = (XmlElement)nodeElement.SelectSingleNode("./edges/edge[@id='" + edgeID + "']")) != null)
                    edgesElement.RemoveChild(edgeElement);
            }
            return true;
        }
        /// <summary>
        /// This function should return a node, based on its node ID and process element containing it.
        /// Most probably, the node will not be found if the process element is not the parent of the node.
        /// </summary>
        /// <param name="processElement">The process element, the parent of the node.</param>
        /// <param name="nodeID">The is of the node we are looking for.</param>
        /// <returns>The node element, null if not found under the process element.</returns>
        public XmlElement getNode(XmlElement processElement, string nodeID)
        {
            return XmlHelper.getUniqueElementByAttributeValue(processElement, "./nodes/node", "id", nodeID, false);
        }
        #endregion Handling Nodes

        #region Handling Output Connections
        /// <summary>
        /// This function will return how many outgoing connections there are from a given node.
        /// </summary>
        /// <param name="nodeElement">The node for which to get the outgoing edges count.</param>
        /// <returns>How many edges are connected to the node as outgoing.</returns>
        public int getNodeOutConnectionsCount(XmlElement nodeElement)
        {
            //Start by getting the process that this node belongs to
            XmlElement processElement = getNodeOwnerProcess(nodeElement);
            if (processElement != null)
            {
                // Only edges marked for export that also have a target attribute are counted as
                // outgoing.
                XmlNodeList edgesList = processElement.SelectNodes("./edges/edge[@fromnode='"
                    + getNodeID(nodeElement) + "' and @tonode and @shouldexport='" + true.ToString() + "']");
                if (edgesList != null)
                {
                    return edgesList.Count;
                }
            }
            return 0;
        }
        #endregion Handling Output Connections

        #region Handling Input Connections
        /// <summary>
        /// This function will return how many incoming connections there are to a given node.
        /// </summary>
        /// <param name="nodeElement">The node for which to get the incoming edges count.</param>
        /// <returns>How many incoming edges are connected to the node.</returns>
        public int getNodeInConnectionsCount(XmlElement nodeElement)
        {
            XmlElement processElement = getNodeOwnerProcess(nodeElement);
            if (processElement != null)
            {
                // The @tonode test is already implied by the equality comparison. Only exported
                // edges that point at this node are counted.
                XmlNodeList edgesList = processElement.SelectNodes("./edges/edge[@tonode='"
                        + getNodeID(nodeElement) + "' and @tonode and @shouldexport='" + true.ToString() + "']");
                if (edgesList != null)
                {
                    return edgesList.Count;
                }
            }
            return 0;
        }
        #endregion Handling Input Connections
        #region Connector Flowcharting Functions
        #region FlowChart Sub
        public XmlElement getNodeByNewId(XmlElement processElement, int newID)
        {
            return (XmlElement)processElement.SelectSingleNode("nodes/node[@newid='" + newID.ToString() + "']");
        }
        public XmlElement getNodeByNewId(XmlElement processElement, string newID)
        {
            return (XmlElement)processElement.SelectSingleNode("nodes/node[@newid='" + newID + "']");
        }
        public XmlElement getNodeByVisioId(XmlElement processElement, int visioID, string pageName)
        {
            // A Visio shape ID is unique only within a page, so the page name is part of the
            // match.
            return (XmlElement)processElement.SelectSingleNode("nodes/node[@visioid='" + visioID.ToString() + "' and @page=" + toXPathLiteral(pageName) + "]");
        }
        #endregion FlowChart Sub
        #region Edge Related Functions
        public XmlElement getEdgeByVisioId(XmlElement processElement, int visioID, string pageName)
        {
            return (XmlElement)processElement.SelectSingleNode("edges/edge[@visioid='" + visioID.ToString() + "' and @page=" + toXPathLiteral(pageName) + "]");
        }
        /// <summary>
        /// Adds the edge which is reflected in the new edge XML element to a node's internal edges count.
        /// </summary>
        /// <param name="nodeElement">The node element to which the edge will be added as an internal edge reflection.
        /// It will contain a link to the newly created edge element.</param>
        /// <param name="edgeElement">The node to be connected, i.e., fromNode or toNode.</param>
        public void addNodeEdgeElement(XmlElement nodeElement, XmlElement edgeElement)
        {
            // Locate the <edges> element within the supplied node element
            XmlElement edgesElement = XmlHelper.getUniqueElement(nodeElement, "edges", true);
            if (edgesElement != null)
            {
                // Creates the new edge link element, which can take "in" or "out".
                XmlElement edgeElementAttachment = createEdgeID(getNodeID(edgeElement));
                edgesElement.AppendChild(edgeElementAttachment);
                setEdgeIsOutput(edgeElementAttachment, isOutputEdge(nodeElement, edgeElement));
            }
        }
        /// <summary>
        /// This function determines if two nodes are that of the same shape used in X times in the diagram.
        /// </summary>
        /// <param name="nodeElement1">The first node.</param>
        /// <param name="nodeElement2">The second node, the function will compare to this one.</param>
        /// <returns>True if both nodes belong to a single shape that may have been copied X number of times.
        /// False, if the nodes are actually different shapes.</returns>
        public bool isReferenceEqual(XmlElement nodeElement1, XmlElement nodeElement2)
        {
            bool equal = false;
            // Two nodes count as the same shape only when both are reference nodes and their
            // original names match exactly, with case taken into account.
            if (getNodeIsReference(nodeElement1) && getNodeIsReference(nodeElement2)
                && getNodeOriginalName(nodeElement1).Equals(getNodeOriginalName(nodeElement2)))
            {
                equal = true;
            }
            return equal;
        }

        public bool isNodeConnected(XmlElement nodeElement)
        {
            // Only edges returned for the true flag are examined. The check succeeds as soon as
            // one edge reaches an existing node at its far end.
            XmlNodeList edgesList = getEdges(nodeElement, true);
            IEnumerator ie = edgesList.GetEnumerator();

            bool result = false;
            while (ie.MoveNext() && !result)
            {
                XmlElement currEdgeElement = (XmlElement)ie.Current;
                if (isOutputEdge(nodeElement, currEdgeElement))
                {
                    result |= (getEdgeToNode(currEdgeElement) != null);
                }
                else
                {
                    result |= (getEdgeFromNode(currEdgeElement) != null);
                }
            }
            return result;
        }

        public bool isEdgeConnected(XmlElement edgeElement)
        {
            return (getEdgeToNode(edgeElement) != null && getEdgeFromNode(edgeElement) != null);
        }

        public bool isOutputEdge(XmlElement nodeElement, XmlElement edgeElement)
        {
            string edgeFromNodeID = getEdgeFromNodeID(edgeElement);
            string nodeID = getNodeID(nodeElement);
            // An empty node ID is never taken as the source, so an edge with no fromnode is not
            // counted as an output of a node that has no id.
            return (!nodeID.Equals(string.Empty) && nodeID.Equals(edgeFromNodeID));
        }

        public XmlElement getFirstEdge(XmlElement nodeElement)
        {
            XmlElement processElement = getNodeOwnerProcess(nodeElement);
            if (processElement != null)
            {
                // Returns the first exported edge in document order that touches the node at
                // either end.
                return (XmlElement)processElement.SelectSingleNode("./edges/edge[(@fromnode='"
                    + getNodeID(nodeElement) + "' or @tonode='" + getNodeID(nodeElement) + "') and @shouldexport='"
                    + true.ToString() + "']");
            }
            return null;
        }

        public XmlElement getFirstOutputEdge(XmlElement nodeElement)
        {
            XmlElement processElement = getNodeOwnerProcess(nodeElement);
            if (processElement != null)
            {
                return (XmlElement)processElement.SelectSingleNode("./edges/edge[@fromnode='"
                        + getNodeID(nodeElement) + "' and @shouldexport='" + true.ToString() + "']");
            }
            return null;
        }

        public XmlElement getFirstInputEdge(XmlElement nodeElement)
        {
            XmlElement processElement = getNodeOwnerProcess(nodeElement);
            if (processElement != null)
            {
                return (XmlElement)processElement.SelectSingleNode("./edges/edge[@tonode='"
                        + getNodeID(nodeElement) + "' and @shouldexport='" + true.ToString() + "']");
            }
            return null;
        }
        #endregion Edge Related Functions
        #region Node Related Functions
        public void copyBaseNodeAttributes(XmlElement toNodeElement, XmlElement fromNodeElement)
        {
            try
            {
                // Copies only the visual and mapping attributes. The id, newid, visioid and child
                // elements are left alone, so the target keeps its own identity.
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "nodecount");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "nextid");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "name");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "text");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "fillforeground");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "fillbackground");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "fontname");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "fontsize");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "fontstyle");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "fontcolor");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "bordercolor");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "shape");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "toolid");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "page");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "mappedname");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "mappedid");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "shouldexport");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "isreference");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "isactivity");
                XmlHelper.copyAttribute(toNodeElement, fromNodeElement, "isjoinsplit");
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
        public string getNodeID(XmlElement nodeElement)
        {
            if (nodeElement != null)
            {
                return XmlHelper.getAttributeValue(nodeElement, "id", "");
            }
            return string.Empty;
        }
        public void setNodeID(XmlElement nodeElement, string nodeID)
        {
            if (nodeElement != null)
            {
                XmlHelper.setAttributeValue(nodeElement, "id", nodeID);
            }
        }
        public static string getNodeID(XmlNode node)
        {
            if (node != null)
            {
                return XmlHelper.getAttributeValue(node, "id", "");
            }
            return string.Empty;
        }
        public static void setNodeID(XmlNode node, string nodeID)
        {
            if (node != null)
            {
                XmlHelper.setAttributeValue(node, "id", nodeID);
            }
        }
        public int getNodeNextID(XmlElement nodeElement)
        {
            if (nodeElement != null)
            {
                return XmlHelper.getAttributeValue(nodeElement, "nextid", 0);
            }
            return 0;
        }
        public void setNodeNextID(XmlElement nodeElement, int nextID)
        {
            if (nodeElement != null)
            {
                XmlHelper.setAttributeValue(nodeElement, "nextid", nextID);
            }
        }
        public int getNodeNewId(XmlElement nodeElement)
        {
            if (nodeElement != null)
            {
                return XmlHelper.getAttributeValue(nodeElement, "newid", 0);
            }
            return 0;
        }
        public void setNodeNewId(XmlElement nodeElement, int newID)
        {
            if (nodeElement != null)
            {
                XmlHelper.setAttributeValue(nodeElement, "newid", newID);
            }
        }
        public void setNodeNewId(XmlElement nodeElement, string newID)
        {
            if (nodeElement != null)
            {
                XmlHelper.setAttributeValue(nodeElement, "newid", newID);
            }
        }
        public int getNodeCount(XmlElement nodeElement)
        {
            if (nodeElement != null)
            {
                return XmlHelper.getAttributeValue(nodeElement, "nodecount", 0);
            }
            return 0;
        }
        public void setNodeCount(XmlElement nodeElement, int nodeCount)
        {
            if (nodeElement != null)
            {
                XmlHelper.setAttributeValue(nodeElement, "nodecount", nodeCount);
            }
        }
        public int getNodeVisioId(XmlElement nodeElement)
        {
            if (nodeElement != null)
            {
                return XmlHelper.getAttributeValue(nodeElement, "visioid", 0);
            }
            return 0;
        }
        public void setNodeVisioId(XmlElement nodeElement, int visioId)
        {
            if (nodeElement != null)
            {
                XmlHelper.setAttributeValue(nodeElement, "visioid", visioId);
            }
        }
        public string getNodeName(XmlElement nodeElement)
        {
            if (nodeElement != null)
            {
                return XmlHelper.getAttributeValue(nodeElement, "name", "");
            }
            return "";
        }
        public void setNodeName(XmlElement nodeElement, string nodeName)
        {
            if (nodeElement != null)
            {
                XmlHelper.setAttributeValue(nodeElement, "name", nodeName);
            }
        }
        public static string getNodeName(XmlNode node)
        {
            if (node != null)
            {
                return XmlHelper.getAttributeValue(node, "name", "");
            }
            return "";
        }
        #endregion Node Related Functions
        #endregion
    }
}
