/*
 * Checks and repairs a process graph held as XML elements before export. It detects start and stop
 * nodes, marks edges that have a missing end, loop back to their own node or duplicate another
 * edge, deletes unexported edges and nodes while bridging around removed nodes, inserts split and
 * join nodes where an activity has several outgoing or incoming edges, and computes placement
 * rectangles and free-area tests for added nodes. All of this goes through the class's node and
 * edge accessors and its shared state: the two context objects, the optional _exportReport, which
 * logs each change and keeps running totals, and the validation report. The marking methods only
 * clear an edge's should-export flag, and removeDNENodes deletes edges whose flag is clear, so
 * marks take effect there only if they are set before it runs. Most methods pass a
 * VelteviaException on after tracing it, and wrap any other exception in one.
 */
using System.Drawing;
using System;
using System.Collections;
using System.Xml;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Context;
using TelveBex.Reporting;
using TelveBex.Reporting.HTML;
using System.Collections.Generic;

namespace TelveBex.Engine.Structure
{
    public partial class Structure
    {
        /// <summary>                
        /// Searches for (and sets) variables that will hint whether or not the diagram has
        /// the Start and/or Stop act. nodes
        /// </summary>                    
        public void checkForStartAndStopNodes(XmlElement processElement)
        {
            try
            {
                // Both flags are cleared first, so the result describes only this process element
                // and not a diagram seen in an earlier call.
                velteviaContext.StartNodePresent = false;
                velteviaContext.StopNodePresent = false;

                XmlElement node;
                XmlNodeList nodes = getNodes(processElement, true);

                if (nodes != null)
                {
                    IEnumerator enumerator = nodes.GetEnumerator();
                    // The scan ends as soon as both flags are set. For example, if the third node
                    // is a start node and the fifth is a stop node, nodes after the fifth are
                    // never looked at. If no node matches, every node is visited and both flags
                    // stay false.
                    while (enumerator.MoveNext() && (!velteviaContext.StartNodePresent || !velteviaContext.StopNodePresent))
                    {
                        node = (XmlElement)enumerator.Current;
                        // A node is classed by its mapped id, not its name. Because the stop test
                        // sits in an else branch, an id that the vendor context accepts as both
                        // start and stop only sets StartNodePresent for that node.
                        if (vendorContext.IsStartNodeID(this.getNodeMappedId(node)))
                        {
                            velteviaContext.StartNodePresent = true;
                        }
                        else if (vendorContext.IsStopNodeID(this.getNodeMappedId(node)))
                        {
                            velteviaContext.StopNodePresent = true;
                        }
                    }
                }
            }
            catch (VelteviaException velteviaEx)
            {
                velteviaEx.TraceError();
                // Every failure reaches the caller as a VelteviaException. Foreign exceptions are
                // wrapped and processed first.
                throw velteviaEx;
            }
            catch (System.Exception ex)
            {
                // Any exception that is not already a VelteviaException is wrapped and processed
                // before it is rethrown, so callers only ever catch the one exception type.
                VelteviaException velteviaEx = new VelteviaException(ex);
                velteviaEx.ProcessError();
                throw velteviaEx;
            }
        }

        /// <summary>
        /// Checks if sourceNode connects with targetNode
        /// </summary>
        /// <param name="sourceNode"></param>
        /// <param name="targetNode"></param>
        /// <returns>
        /// True or False depending if the connection exists
        /// </returns>
        public bool IsConnected(XmlElement sourceNode, XmlElement targetNode)
        {
            // Passing an empty name makes the three-argument overload accept an edge with any
            // text.
            return this.IsConnected(sourceNode, targetNode, string.Empty);
        }

        /// <summary>
        /// Checks if sourceNode connects with targetNode
        /// </summary>
        /// <param name="sourceNode">Source Target</param>
        /// <param name="targetNode">Target Node</param>
        /// <param name="connectionName">Connection Name</param>
        /// <returns>True or False depending if the connection exists</returns>
        public bool IsConnected(XmlElement sourceNode, XmlElement targetNode, string connectionName)
        {
            // A missing node on either side returns false instead of throwing. This matters to
            // removeDNENodes, which passes the ends of edges that may be null.
            if (sourceNode == null || targetNode == null)
            {
                return false;
            }

            try
            {
                // Only the source's outgoing edges are searched, so an edge running from
                // targetNode back to sourceNode does not count as a connection.
                XmlNodeList connections = getEdgesOut(sourceNode);
                string edgeToNodeID = this.getNodeID(targetNode);

                for (int i = 0; i < connections.Count; i++)
                {
                    XmlElement connection = ((System.Xml.XmlElement)(connections[i]));
                    string nodeText = getNodeText(connection);
                    string nodeToID = getEdgeToNodeID(connection);
                    // Returns on the first edge whose to-node id equals the target's id and whose
                    // text matches. For example, if A has edges to B with the texts "yes" and
                    // "no", a check of A to B with "no" is true and a check with "maybe" is false.
                    if (getEdgeToNodeID(connection).Equals(edgeToNodeID))
                    {
                        // An empty connectionName matches any edge text. Any other name must equal
                        // the edge text exactly.
                        if (connectionName.Equals(string.Empty) || connectionName.Equals(nodeText))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (VelteviaException velteviaEx)
            {
                velteviaEx.TraceError();
                throw velteviaEx;
            }
            catch (System.Exception ex)
            {
                VelteviaException velteviaEx = new VelteviaException(ex);
                velteviaEx.ProcessError();
                throw velteviaEx;
            }

        }

        /// <summary>
        /// Removes the edges and the nodes that are not to be exported, and bridges
        /// each removed node with new edges from its incoming to its outgoing nodes.
        /// </summary>
        public void removeDNENodes(XmlElement processElement)
        {
            try
            {
                // The first pass goes over every edge in the process and deletes each one whose
                // should-export flag is false. That includes edges cleared earlier by
                // markOneEndedConnections, markSelfConnectedConnections and
                // removeDoubleConnections.
                XmlNodeList edgesList = getEdgesList(processElement);

                if (edgesList != null)
                {
                    // Eliminate edges which are not to be exported
                    int index;
                    for (index = 0; index < edgesList.Count; index++)
                    {
                        XmlElement edge = (XmlElement)edgesList[index];
                        if (!this.getNodeShouldExport(edge))
                        {
                            // The flag records whether either end of the deleted edge is a
                            // reference node. That decides how the deletion is reported below.
                            bool nodeHidden = false;

                            //From Node
                            XmlElement edgeFromNode = this.getEdgeFromNode(edge);
                            if (edgeFromNode != null)
                            {
                                // The from-node is checked first. The to-node is only looked up
                                // when the from-node is not a reference.
                                nodeHidden = this.getNodeIsReference(edgeFromNode);
                            }
                            //To Node
                            if (!nodeHidden)
                            {
                                XmlElement edgeToNode = this.getEdgeToNode(edge);
                                if (edgeToNode != null)
                                {
                                    nodeHidden = this.getNodeIsReference(edgeToNode);
                                }
                            }

                            // Remove the edge
                            this.removeEdge(edge);

                            // Reporting is optional. With no export report the edge is still
                            // deleted, but nothing is counted.
                            if (this._exportReport != null)
                            {
                                if (nodeHidden)
                                {
                                    // An edge touching a reference node is removed quietly: it
                                    // only lowers the connection total and adds no report entry.
                                    this.exportReport.TotalConnections -= 1;
                                }
                                else
                                {
                                    // Any other deleted edge is reported as not exported, under
                                    // its own name and original name, with Information severity.
                                    this._exportReport.AddConnectionNotExport(this.getNodeName(edge), this.getNodeOriginalName(edge), enumMessageSeverity.Information, GUILanguage.Instance.GetMessageString("msgConnNotExp"));
                                }
                            }
                        }
                    }

                    // remove connector nodes, dealing only with nodes that connect to edges
                    XmlNodeList allNodes = this.getNodes(processElement);
                    int allIndex;
                    // Walking from the last index down means that removing the current node cannot
                    // shift the nodes that are still to be visited, even if the list reflects
                    // removals.
                    for (allIndex = allNodes.Count - 1; allIndex >= 0; allIndex--)
                    {
                        XmlElement currentNode = (XmlElement)allNodes[allIndex];
                        // Containers are never bridged or removed here, even when they are not
                        // exported. Only non-container nodes with a clear export flag are handled.
                        if (!getNodeIsContainer(currentNode) && !getNodeShouldExport(currentNode))
                        {
                            // if a container is not exported ignore it
                            // if the node is not bound to the diagram delete it
                            XmlNodeList inConnections = this.getEdgesIn(currentNode);
                            XmlNodeList outConnections = this.getEdgesOut(currentNode);

                            // If either edge list is null, no bridging edge is made, but the node
                            // is still removed below.
                            if (inConnections != null && outConnections != null)
                            {
                                // Every incoming edge is paired with every outgoing edge. For
                                // example, a removed node with 2 incoming and 3 outgoing edges can
                                // produce up to 6 bridging edges.
                                for (int inIndex = 0; inIndex < inConnections.Count; inIndex++)
                                {
                                    XmlElement inConnection = (XmlElement)inConnections[inIndex];

                                    for (int outIndex = 0; outIndex < outConnections.Count; outIndex++)
                                    {
                                        XmlElement outConnection = (XmlElement)outConnections[outIndex];
                                        string connectionText = this.getNodeText(outConnection);

                                        // When edge "A" enters a node and edge "B" emanates from it      
                                        // and there is no edge which parallels this "corridor" provide
                                        // for such edge
                                        // Remember FROM and To node are not Edges !!!
                                        // test if there is no parallel edge and add new one

                                        if (this.getEdgeFromNode(inConnection) != this.getEdgeToNode(outConnection) &&
                                          !this.IsConnected(this.getEdgeFromNode(inConnection), this.getEdgeToNode(outConnection),
                                          this.getNodeText(inConnection)))
                                        {
                                            // A bridge is skipped when the in-edge's source is the
                                            // same node as the out-edge's target, which would make
                                            // a self-loop. It is also skipped when the source
                                            // already has an edge to that target with the
                                            // in-edge's text. The new edge is built by createEdge
                                            // from the incoming edge. It is then forced to be
                                            // exported and re-pointed, so X→N→Y becomes X→Y.
                                            XmlElement edge = this.createEdge(inConnection);
                                            this.setNodeShouldExport(edge, true);
                                            this.setEdgeFromNodeID(edge, this.getNodeID(this.getEdgeFromNode(inConnection)));
                                            this.setEdgeToNodeID(edge, this.getNodeID(this.getEdgeToNode(outConnection)));
                                            // The bridge is added to the process before the next
                                            // pair is tested. A later pair with the same ends and
                                            // text therefore finds this edge through IsConnected
                                            // and does not add a second one.
                                            this.addEdgeElement(processElement, edge);

                                            connectionText = this.getNodeText(edge);

                                            if (this._exportReport != null)
                                            {
                                                // The message is filled with the original names of
                                                // the bridge's source, its target and the node being
                                                // removed, in that order.
                                                string text = string.Format(GUILanguage.Instance.GetMessageString("msgConnAddNodeMiddleRem"),
                                                    this.getNodeOriginalName(this.getEdgeFromNode(inConnection)),
                                                    this.getNodeOriginalName(this.getEdgeToNode(outConnection)),
                                                    this.getNodeOriginalName(currentNode));
                                                this._exportReport.AddConnectionAdded(this.getNodeName(edge), this.getNodeOriginalName(edge), enumMessageSeverity.Information, text);
                                                // Each bridge raises the connection total by one,
                                                // which balances the deletion of the node's own
                                                // edges.
                                                this._exportReport.TotalConnections += 1;
                                            }
                                        }
                                    }
                                }
                            }

                            // remove the node and associated edges 
                            this.removeNode(currentNode, true);
                        }
                    }
                }
            }
            catch (VelteviaException velteviaEx)
            {
                velteviaEx.TraceError();
                throw velteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException velteviaEx = new VelteviaException(ex);
                velteviaEx.ProcessError();
                throw velteviaEx;
            }
        }


        /// <summary>
        /// Mark one ended connections to not export, one-ended connections are either just 
        /// going to a node or are coming from a node
        ///
        /// </summary>
        public void removeOneEndedConnections(XmlElement processElement)
        {
            // Call mark one ended connections treating them as potentially exportable 
            // There are invalid so we delete them            
            this.markOneEndedConnections(processElement, true);
            // Now we delete self connected connections ...
            this.markSelfConnectedConnections(processElement);
        }

        /// <summary>        
        /// Mark one ended connections as potentially exportable or not.  This method allow to make a distinction in connections
        /// which don't connect to anything at all.
        /// <returns>True if there are no one ended connections, otherwise false</returns>
        /// </summary>
        public bool markOneEndedConnections(XmlElement processElement, bool shouldExport)
        {
            // The result stays true unless at least one edge is marked below.
            XmlNodeList connectionNodes = null;
            bool noOneEndedConnections = true;
            try
            {
                // The parameter only chooses which getEdgesList overload supplies the edges. It is
                // never written onto the edges, since every marked edge gets false.
                if (shouldExport)
                {
                    connectionNodes = this.getEdgesList(processElement, shouldExport);
                }
                else
                {
                    connectionNodes = this.getEdgesList(processElement);
                }

                if (connectionNodes != null)
                {
                    IEnumerator enumerator = connectionNodes.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        XmlElement activeConnectionNode = (XmlElement)enumerator.Current;
                        string mappedConnectionID = this.getNodeMappedId(activeConnectionNode);
                        // The code works like a set of bits: 1 means the from-node id is empty, 2
                        // means the to-node id is empty, and 3 means both are empty. For example,
                        // an edge with a source but no target gives 2.
                        int connectionValue = 0;

                        if (this.getEdgeFromNodeID(activeConnectionNode).Equals(string.Empty))
                        {
                            connectionValue++;
                        }
                        if (this.getEdgeToNodeID(activeConnectionNode).Equals(string.Empty))
                        {
                            connectionValue += 2;
                        }

                        // Add fix to not remove one ended unconnected annotation edges.
                        // There are unconnected by definition!
                        if (mappedConnectionID == Constants.ANNOTATION_ID && (connectionValue <= 2))
                        {
                            // Annotation edges with exactly one missing end (code 1 or 2) are left
                            // alone. An annotation edge with both ends missing (code 3) is still
                            // marked and reported.
                            connectionValue = 0;
                        }

                        if (connectionValue != 0)
                        {
                            if (this._exportReport != null)
                            {
                                string textConnectionReport = string.Empty;
                                // The report message follows the code: from missing, to missing,
                                // or both missing.
                                if (connectionValue == 1)
                                {
                                    textConnectionReport = GUILanguage.Instance.GetMessageString("msgConnFromEmpty");
                                }
                                else if (connectionValue == 2)
                                {
                                    textConnectionReport = GUILanguage.Instance.GetMessageString("msgConnToEmpty");
                                }
                                else
                                {
                                    textConnectionReport = GUILanguage.Instance.GetMessageString("msgConnBothEmpty");
                                }
                                // Each marked edge is logged as a Warning and counted as a fix on
                                // the export report.
                                this._exportReport.AddConnectionNotConnected(this.getNodeName(activeConnectionNode), getNodeOriginalName(activeConnectionNode), enumMessageSeverity.Warning, textConnectionReport);
                                this._exportReport.TotalConnectionsFixed += 1;
                            }

                            // The validation report is controlled by its own flag and is filled
                            // separately from the export report, so one edge can appear in both.
                            if (CreateValidationConnectionReport)
                            {
                                if (connectionValue == 1)
                                {
                                    // When the from-end is missing, the entry names the original
                                    // name of the to-node, the end that does exist.
                                    ValidationConnectionReport.AddConnectionWithoutFROM(getNodePage(activeConnectionNode), getNodeName(activeConnectionNode), this.getNodeOriginalName(activeConnectionNode), this.getNodeOriginalName(this.getEdgeToNode(activeConnectionNode)));
                                }
                                else if (connectionValue == 2)
                                {
                                    // When the to-end is missing, the entry names the from-node,
                                    // the end that does exist.
                                    ValidationConnectionReport.AddConnectionWithoutTO(getNodePage(activeConnectionNode), this.getNodeName(activeConnectionNode), this.getNodeOriginalName(activeConnectionNode), this.getNodeOriginalName(this.getEdgeFromNode(activeConnectionNode)));
                                }
                                else
                                {
                                    ValidationConnectionReport.AddConnectionNotConnected(getNodePage(activeConnectionNode), this.getNodeName(activeConnectionNode), this.getNodeOriginalName(activeConnectionNode));
                                }
                            }

                            // The edge is kept in the document but flagged as not exported. The
                            // later deletion in removeDNENodes relies on this flag.
                            this.setNodeShouldExport(activeConnectionNode, false);
                            noOneEndedConnections = false;
                        }
                    }
                }
            }
            catch (VelteviaException velteviaEx)
            {
                velteviaEx.TraceError();
                throw velteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException velteviaEx = new VelteviaException(ex);
                velteviaEx.ProcessError();
                throw velteviaEx;
            }
            // True means no edge in the scanned list had a missing end, apart from the annotation
            // edges that are exempt.
            return noOneEndedConnections;
        }

        /// <summary>
        /// Clears the export flag of every edge in the list from getEdgesList(processElement, true)
        /// whose from-node id equals its to-node id, and reports each one as a warning counted in
        /// TotalConnectionsFixed.
        /// </summary>
        public void markSelfConnectedConnections(XmlElement processElement)
        {
            // Go directly to the Edges List and
            // scan the connections list to identify self-connections
            // Identify self-connections not using connection nodes.
            try
            {
                XmlNodeList connectionNodes = this.getEdgesList(processElement, true);

                if (connectionNodes != null)
                {
                    foreach (XmlElement currentEdge in connectionNodes)
                    {
                        // This is a plain string comparison of the two ids. An edge with both ids
                        // empty therefore also counts as self-connected here.
                        if (this.getEdgeFromNodeID(currentEdge).Equals(this.getEdgeToNodeID(currentEdge)))
                        {
                            if (this._exportReport != null)
                            {
                                // The message names the original name of the from-node, the node
                                // the edge loops on.
                                string textConnectionReport = string.Format(GUILanguage.Instance.GetMessageString("msgConnNotExpSelfNode"), this.getNodeOriginalName(this.getEdgeFromNode(currentEdge)));
                                this._exportReport.AddConnectionNotExport(this.getNodeName(currentEdge), this.getNodeOriginalName(currentEdge),
                                    enumMessageSeverity.Warning, textConnectionReport);
                                this._exportReport.TotalConnectionsFixed += 1;
                            }

                            this.setNodeShouldExport(currentEdge, false);
                        }
                    }
                }
            }
            catch (VelteviaException velteviaEx)
            {
                velteviaEx.TraceError();
                throw velteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException velteviaEx = new VelteviaException(ex);
                velteviaEx.ProcessError();
                throw velteviaEx;
            }
        }

        /// <summary>
        /// Returns true as soon as any node from getNodes(processElement, true) is a reference
        /// node. It returns false when there is none or the list is null. This method has no catch
        /// blocks, so its exceptions reach the caller unwrapped.
        /// </summary>
        private bool checkForReferences(XmlElement processElement)
        {
            bool hasReferences = false;
            XmlElement referenceNode;

            XmlNodeList connectionNodes = getNodes(processElement, true);

            if (connectionNodes != null)
            {
                IEnumerator enumerator = connectionNodes.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    referenceNode = (XmlElement)enumerator.Current;
                    if (getNodeIsReference(referenceNode))
                    {
                        hasReferences = true;
                        // The first reference found is enough, so the scan stops there.
                        break;
                    }
                }
            }

            return (hasReferences);
        }

        /// <summary>
        /// Identifies duplicate connections in the diagram.  Diagram does not export at all
        /// to Protos if diagram contains duplicate connections.  Any duplicate connections
        /// are marked so it does not export.
        /// </summary>
        /// <param name="processElement">Process element in the process</param>        
        public void removeDoubleConnections(XmlElement processElement)
        {
            // Go directly to the Edges List
            XmlNodeList connectionNodes = this.getEdgesList(processElement, true);
            // A null list leaves every edge unchanged. This method has no catch blocks, so its
            // exceptions reach the caller unwrapped.
            if (connectionNodes != null)
            {
                XmlElement connectionNode;
                XmlElement secondConnectionNode;
                // Each pair of edges is compared once, with the first index lower than the second,
                // so n edges give n(n-1)/2 comparisons.
                for (int i = 0; i < connectionNodes.Count; i++)
                {
                    connectionNode = ((XmlElement)connectionNodes[i]);

                    for (int j = i + 1; j < connectionNodes.Count; j++)
                    {
                        secondConnectionNode = ((XmlElement)connectionNodes[j]);

                        // Two edges count as the same connection if they join the same two node
                        // ids in either direction. For example, A→B and B→A match each other.
                        if ((this.getEdgeFromNodeID(connectionNode).Equals(this.getEdgeFromNodeID(secondConnectionNode)) && this.getEdgeToNodeID(connectionNode).Equals(this.getEdgeToNodeID(secondConnectionNode))) ||
                          (this.getEdgeFromNodeID(connectionNode).Equals(this.getEdgeToNodeID(secondConnectionNode)) && this.getEdgeToNodeID(connectionNode).Equals(this.getEdgeFromNodeID(secondConnectionNode))))
                        {
                            // Only the later edge of a matching pair is marked, so the first edge
                            // in list order for each pair of nodes keeps its export flag.
                            setNodeShouldExport(secondConnectionNode, false);
                            if (_exportReport != null)
                            {
                                // The report message names the original names of the marked edge's
                                // from-node and to-node, found by id in the process.
                                string textConnectionReport = string.Format(GUILanguage.Instance.GetMessageString("msgDoubleConnection"),
                                    this.getNodeOriginalName(this.getNode(processElement, this.getEdgeFromNodeID(secondConnectionNode))),
                                    this.getNodeOriginalName(this.getNode(processElement, this.getEdgeToNodeID(secondConnectionNode))));
                                this._exportReport.AddMultipleConnection(this.getNodeName(secondConnectionNode), this.getNodeOriginalName(secondConnectionNode), enumMessageSeverity.Warning, textConnectionReport);
                                this._exportReport.TotalConnectionsFixed += 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Transform diagram split and join connections into valid Protos connections
        /// </summary>
        /// <param name="processElement">Process element in the process</param>
        /// <param name="splitMappedName">Name of destination shape to map the diagram connection for a split, obtained from a map file</param>
        /// <param name="joinMappedName">Name of destination shape to map the diagram connection for a join, obtained from a map file</param>
        public void transformSplits(XmlElement processElement, string splitMappedName, string joinMappedName)
        {
            // An empty split id or join id turns off the matching transformation, as tested before
            // each one runs.
            string splitID = this.vendorContext.SplitNodeID;
            string joinID = this.vendorContext.JoinNodeID;
            XmlElement node;
            XmlElement connection;
            XmlNodeList activeNodes = this.getNodes(processElement, true);

            if (activeNodes != null)
            {
                int activeNodeCount = 0;
                int activeConnectionCount = 0;

                // save the list of nodes so that as new nodes are added we are not iterating on them.
                ArrayList saveActiveNodes = new ArrayList();
                IEnumerator enumerator = activeNodes.GetEnumerator();
                try
                {
                    // The node list is copied into an ArrayList before any change is made, so
                    // nodes added by this method are never visited or split again.
                    while (enumerator.MoveNext())
                    {
                        saveActiveNodes.Add(enumerator.Current);
                    }

                    enumerator = saveActiveNodes.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        node = (XmlElement)enumerator.Current;
                        // if this is an activity node, make it a split if there are multiple output connections.
                        if (this.getNodeIsActivity(node) && !this.getNodeIsJoinSplit(node))
                        {
                            // The node's edges are split into outgoing and incoming. Any edge that
                            // isOutputEdge does not accept is counted as incoming.
                            XmlNodeList edges = this.getEdges(node, true);

                            if (edges != null)
                            {
                                int inConnections = 0;
                                int outConnections = 0;

                                IEnumerator edgeEnumerator = edges.GetEnumerator();
                                while (edgeEnumerator.MoveNext())
                                {
                                    connection = (XmlElement)edgeEnumerator.Current;
                                    if (this.isOutputEdge(node, connection))
                                    {
                                        outConnections++;
                                    }
                                    else
                                    {
                                        inConnections++;
                                    }
                                }

                                // Example: an activity with 3 outgoing edges gets one new split
                                // node. It gains one edge from the activity to that node and three
                                // edges from the node to the old targets, and the three old edges
                                // are deleted.
                                if ((outConnections > 1) && splitID != "")
                                {
                                    // Get the edges and build the array of nodes...
                                    ArrayList outputConnections = new ArrayList();
                                    // The same enumerator over the node's edges is reset and
                                    // walked again to collect only the outgoing edges.
                                    edgeEnumerator.Reset();
                                    while (edgeEnumerator.MoveNext())
                                    {
                                        connection = (XmlElement)edgeEnumerator.Current;
                                        if (this.isOutputEdge(node, connection))
                                        {
                                            outputConnections.Add(connection);
                                        }
                                    }

                                    // Create a new node in the middle (horizontal size is outputCount*oldwidth)
                                    XmlElement newNode = this.createAndAddNodeElement(processElement);
                                    Rectangle decisionRect;
                                    // The rectangle is in pixels and its Left and Top are the
                                    // corner. The centre is set from them as Left plus half the
                                    // Width, and Top plus half the Height.
                                    this.getDecisionRect(node, outputConnections, out decisionRect);
                                    this.setNodeXPixelCenterPos(newNode, decisionRect.Left + (decisionRect.Width / 2));
                                    this.setNodeYPixelCenterPos(newNode, decisionRect.Top + (decisionRect.Height / 2));
                                    this.setNodeXPixelCornerPos(newNode, decisionRect.Left);
                                    this.setNodeYPixelCornerPos(newNode, decisionRect.Top);
                                    // The size is converted from pixels to drawing units by
                                    // dividing by the pixels per unit. For example, 200 pixels at
                                    // 100 pixels per unit gives a width of 2.0.
                                    this.setNodeWidth(newNode, System.Convert.ToDouble(decisionRect.Width) / conversionData.PixelsPerUnitX);
                                    this.setNodeHeight(newNode, System.Convert.ToDouble(decisionRect.Height) / conversionData.PixelsPerUnitY);
                                    this.setNodeShouldExport(newNode, true);
                                    this.setNodeMappedName(newNode, splitMappedName);
                                    this.setNodeMappedId(newNode, splitID);

                                    // The counter is local to this call and is shared by split and
                                    // join nodes, so names run "Decision 0", "Decision 1" and so
                                    // on across both kinds. The numbering starts again at 0 on
                                    // every call.
                                    string text = "Decision " + activeNodeCount.ToString();
                                    activeNodeCount++;
                                    this.setNodeOriginalName(newNode, text);
                                    this.setNodeShape(newNode, text);
                                    this.setNodeName(newNode, text);
                                    this.setNodeText(newNode, text);
                                    this.setNodeIsJoinSplit(newNode, true);
                                    // The new node goes on the same page, and gets the same page
                                    // id, as the activity it serves.
                                    this.setNodePage(newNode, this.getNodePage(node));
                                    this.setNodeVisioPageId(newNode, this.getNodeVisioPageId(node));

                                    if (this._exportReport != null)
                                    {
                                        this._exportReport.AddNodeAdded(this.getNodeName(newNode), this.getNodeOriginalName(newNode), enumMessageSeverity.Warning, GUILanguage.Instance.GetMessageString("msgNodeSplitAdd"));
                                        this._exportReport.TotalShapes += 1;
                                        this._exportReport.TotalShapesFixed += 1;
                                    }

                                    // create the connection directly to the new node.
                                    XmlElement newEdge = this.createEdge();
                                    // The single edge runs from the activity to the split node.
                                    // Its ends are placed at the two nodes' centre positions.
                                    this.setEdgeFromNodeID(newEdge, this.getNodeID(node));
                                    this.setEdgeToNodeID(newEdge, this.getNodeID(newNode));
                                    this.setNodeShouldExport(newEdge, true);
                                    this.setEdgeXStartPos(newEdge, this.getNodeXCenterPos(node));
                                    this.setEdgeYStartPos(newEdge, this.getNodeYCenterPos(node));
                                    this.setEdgeXEndPos(newEdge, this.getNodeXCenterPos(newNode));
                                    this.setEdgeYEndPos(newEdge, this.getNodeYCenterPos(newNode));
                                    // The first outgoing edge serves as a template for the new
                                    // edge's shape, tool id and page.
                                    if (outputConnections.Count != 0)
                                    {
                                        connection = (XmlElement)outputConnections[0];
                                    }
                                    else
                                    {
                                        connection = null;
                                    }
                                    // Edges share a separate counter, so every new edge in one
                                    // call gets a distinct "Decision Connection n" name.
                                    this.setNodeName(newEdge, "Decision Connection " + activeConnectionCount.ToString());
                                    activeConnectionCount++;
                                    if (connection != null)
                                    {
                                        this.setNodeShape(newEdge, this.getNodeShape(connection));
                                        this.setNodeToolID(newEdge, this.getNodeToolID(connection));
                                        this.setNodePage(newEdge, this.getNodePage(connection));
                                        this.setNodeVisioPageId(newEdge, this.getNodeVisioPageId(connection));
                                    }
                                    this.addEdgeElement(processElement, newEdge);

                                    if (this._exportReport != null)
                                    {
                                        // The edge's name is passed for both the name and the
                                        // original-name arguments.
                                        string infoString = string.Format(GUILanguage.Instance.GetMessageString("msgConSplitIn"), this.getNodeOriginalName(newNode));
                                        this._exportReport.AddConnectionAdded(this.getNodeName(newEdge), this.getNodeName(newEdge), enumMessageSeverity.Warning, infoString);
                                        this._exportReport.TotalConnections += 1;
                                        this._exportReport.TotalConnectionsFixed += 1;
                                    }

                                    // remove the old connections.. and create the new connections.
                                    IEnumerator connEnumerator = outputConnections.GetEnumerator();
                                    connEnumerator.Reset();
                                    while (connEnumerator.MoveNext())
                                    {
                                        connection = (XmlElement)connEnumerator.Current;
                                        // Each old outgoing edge is recreated by createEdge from
                                        // itself, then re-pointed to run from the split node to
                                        // the old target. Its start is placed at the split node's
                                        // centre.
                                        XmlElement newConnection = this.createEdge(connection);
                                        this.setEdgeFromNodeID(newConnection, this.getNodeID(newNode));
                                        this.setEdgeToNodeID(newConnection, this.getEdgeToNodeID(connection));
                                        this.setNodeShouldExport(newConnection, true);
                                        this.setEdgeXStartPos(newConnection, this.getNodeXCenterPos(newNode));
                                        this.setEdgeYStartPos(newConnection, this.getNodeYCenterPos(newNode));

                                        if (!this.getEdgeToNodeID(connection).Equals(System.Guid.Empty))
                                        {
                                            // The end position is only set when the old target can
                                            // be found by id in the process.
                                            XmlElement toNode = this.getNode(processElement, this.getEdgeToNodeID(connection));
                                            if (toNode != null)
                                            {
                                                this.setEdgeXEndPos(newConnection, this.getNodeXCenterPos(toNode));
                                                this.setEdgeYEndPos(newConnection, this.getNodeYCenterPos(toNode));
                                            }
                                        }

                                        this.setNodeName(newConnection, "Decision Connection " + activeConnectionCount.ToString());
                                        activeConnectionCount++;
                                        this.setNodeShape(newConnection, this.getNodeShape(connection));
                                        this.setNodeToolID(newConnection, this.getNodeToolID(connection));
                                        this.setNodePage(newConnection, this.getNodePage(connection));
                                        this.setNodeVisioPageId(newConnection, this.getNodeVisioPageId(connection));
                                        this.addEdgeElement(processElement, newConnection);
                                        // The old edge is deleted only after its replacement has
                                        // been added, since its ids, shape, tool id and page are
                                        // read to build that replacement.
                                        this.removeEdge(connection);
                                    }
                                }

                                // This mirrors the split case for inputs. For example, an activity
                                // with 2 incoming edges gets a join node: both old sources are
                                // re-pointed to the join node, and one edge runs from the join
                                // node to the activity.
                                if ((inConnections > 1) && joinID != "")
                                {
                                    // Create a new node in the middle for the inputs.
                                    // get the input connections
                                    ArrayList inputConnections = new ArrayList();
                                    // The enumerator is reset once more to collect only the edges
                                    // that are not outgoing.
                                    edgeEnumerator.Reset();
                                    while (edgeEnumerator.MoveNext())
                                    {
                                        connection = (XmlElement)edgeEnumerator.Current;
                                        if (!this.isOutputEdge(node, connection))
                                        {
                                            inputConnections.Add(connection);
                                        }
                                    }

                                    // create the new node
                                    XmlElement newNode = this.createAndAddNodeElement(processElement);
                                    Rectangle decisionRect;
                                    // Passing the incoming edges makes getDecisionRect centre the
                                    // join node between the activity and the mean position of the
                                    // edges' sources.
                                    this.getDecisionRect(node, inputConnections, out decisionRect);
                                    this.setNodeXPixelCenterPos(newNode, decisionRect.Left + (decisionRect.Width / 2));
                                    this.setNodeYPixelCenterPos(newNode, decisionRect.Top + (decisionRect.Height / 2));
                                    this.setNodeXPixelCornerPos(newNode, decisionRect.Left);
                                    this.setNodeYPixelCornerPos(newNode, decisionRect.Top);
                                    this.setNodeWidth(newNode, System.Convert.ToDouble(decisionRect.Width) / conversionData.PixelsPerUnitX);
                                    this.setNodeHeight(newNode, System.Convert.ToDouble(decisionRect.Height) / conversionData.PixelsPerUnitY);
                                    this.setNodeShouldExport(newNode, true);
                                    this.setNodeMappedName(newNode, joinMappedName);
                                    this.setNodeMappedId(newNode, joinID);
                                    string text = "Decision " + activeNodeCount.ToString();
                                    activeNodeCount++;
                                    this.setNodeOriginalName(newNode, text);
                                    this.setNodeShape(newNode, text);
                                    this.setNodeName(newNode, text);
                                    this.setNodeText(newNode, text);
                                    this.setNodePage(newNode, this.getNodePage(node));
                                    this.setNodeVisioPageId(newNode, this.getNodeVisioPageId(node));

                                    if (this._exportReport != null)
                                    {
                                        this._exportReport.AddNodeAdded(this.getNodeName(newNode), this.getNodeOriginalName(newNode), enumMessageSeverity.Warning, GUILanguage.Instance.GetMessageString("msgNodeJoinAdd"));
                                        this._exportReport.TotalShapes += 1;
                                        this._exportReport.TotalShapesFixed += 1;
                                    }

                                    // create the connection directly.
                                    XmlElement newEdge = this.createEdge();
                                    // The single new edge here runs the other way from the split
                                    // case: from the join node to the activity.
                                    this.setEdgeFromNodeID(newEdge, this.getNodeID(newNode));
                                    this.setEdgeToNodeID(newEdge, this.getNodeID(node));
                                    this.setNodeShouldExport(newEdge, true);
                                    this.setEdgeXStartPos(newEdge, this.getNodeXCenterPos(newNode));
                                    this.setEdgeYStartPos(newEdge, this.getNodeYCenterPos(newNode));
                                    this.setEdgeXEndPos(newEdge, this.getNodeXCenterPos(node));
                                    this.setEdgeYEndPos(newEdge, this.getNodeYCenterPos(node));
                                    if (inputConnections.Count != 0)
                                    {
                                        connection = (XmlElement)inputConnections[0];
                                    }
                                    else
                                    {
                                        connection = null;
                                    }
                                    this.setNodeName(newEdge, "Decision Connection " + activeConnectionCount.ToString());
                                    activeConnectionCount++;

                                    if (connection != null)
                                    {
                                        this.setNodeShape(newEdge, this.getNodeShape(connection));
                                        this.setNodeToolID(newEdge, this.getNodeToolID(connection));
                                        this.setNodePage(newEdge, this.getNodePage(connection));
                                        this.setNodeVisioPageId(newEdge, this.getNodeVisioPageId(connection));
                                    }
                                    this.addEdgeElement(processElement, newEdge);

                                    if (this._exportReport != null)
                                    {
                                        string infoString = string.Format(GUILanguage.Instance.GetMessageString("msgConJoinOut"), this.getNodeOriginalName(newNode));
                                        this._exportReport.AddConnectionAdded(this.getNodeName(newEdge), this.getNodeName(newEdge), enumMessageSeverity.Warning, infoString);
                                        this._exportReport.TotalConnections += 1;
                                        this._exportReport.TotalConnectionsFixed += 1;
                                    }

                                    // remove the old connections.. and create the new connections.
                                    IEnumerator connEnumerator = inputConnections.GetEnumerator();
                                    connEnumerator.Reset();
                                    while (connEnumerator.MoveNext())
                                    {
                                        connection = (XmlElement)connEnumerator.Current;
                                        XmlElement newConnection = this.createEdge(connection);
                                        // Each old incoming edge is recreated to run from its old
                                        // source to the join node. The end is fixed at the join
                                        // node's centre.
                                        this.setEdgeFromNodeID(newConnection, this.getEdgeFromNodeID(connection));
                                        this.setEdgeToNodeID(newConnection, this.getNodeID(newNode));
                                        this.setNodeShouldExport(newConnection, true);
                                        if (!this.getEdgeToNodeID(connection).Equals(string.Empty))
                                        {
                                            // The start position is only set when the old source
                                            // can be found by id in the process.
                                            XmlElement fromNode = this.getNode(processElement, this.getEdgeFromNodeID(connection));
                                            if (fromNode != null)
                                            {
                                                this.setEdgeXStartPos(newConnection, this.getNodeXCenterPos(fromNode));
                                                this.setEdgeYStartPos(newConnection, this.getNodeYCenterPos(fromNode));
                                            }
                                        }
                                        this.setEdgeXEndPos(newConnection, this.getNodeXCenterPos(newNode));
                                        this.setEdgeYEndPos(newConnection, this.getNodeYCenterPos(newNode));
                                        this.setNodeName(newConnection, "Decision Connection " + activeConnectionCount.ToString());
                                        activeConnectionCount++;
                                        this.setNodeShape(newConnection, this.getNodeShape(connection));
                                        this.setNodeToolID(newConnection, this.getNodeToolID(connection));
                                        this.setNodePage(newConnection, this.getNodePage(connection));
                                        this.setNodeVisioPageId(newConnection, this.getNodeVisioPageId(connection));
                                        this.addEdgeElement(processElement, newConnection);
                                        // As in the split case, the old edge is deleted only after
                                        // its replacement has been added.
                                        this.removeEdge(connection);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (VelteviaException velteviaEx)
                {
                    velteviaEx.TraceError();
                    throw velteviaEx;
                }
                catch (System.Exception ex)
                {
                    VelteviaException velteviaEx = new VelteviaException(ex);
                    velteviaEx.ProcessError();
                    throw velteviaEx;
                }
            }
        }

        /// <summary>
        /// Check whether an area does not contain any nodes used for the
        /// node positioning algorithm.
        /// </summary>
        /// <param name="processElement">mxGraphmodel xml element</param>
        /// <param name="x">X location of the upper left corner of the rectangle</param>
        /// <param name="y">Y location of the upper left corner of the rectangle</param>
        /// <param name="width">width of the rectangle</param>
        /// <param name="height">height of the rectangle</param>
        /// <returns>true if no node overlaps the area, false otherwise.</returns>
        protected bool isAreaAvailable(XmlElement processElement, double x, double y, double width, double height)
        {
            // The area starts as available and stays so when the node list is null or empty.
            bool isAvailable = true;

            try
            {
                XmlElement gNode;
                XmlNodeList nodes = this.getNodes(processElement, true);

                if (nodes != null)
                {
                    IEnumerator enumerator = nodes.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        gNode = (XmlElement)enumerator.Current;
                        // This is an axis-aligned overlap test with strict inequalities, so shapes
                        // that only touch count as free. For example, an area from x=0 with width
                        // 10 and a node whose left edge is 10 do not overlap, because 10 < 0+10 is
                        // false.
                        isAvailable = !(((x < this.getNodeLeft(gNode) + this.getNodeWidth(gNode) && this.getNodeLeft(gNode) < x + width) &&
                            (y < this.getNodeTop(gNode) + this.getNodeHeight(gNode) && this.getNodeTop(gNode) < y + height)));
                        if (!isAvailable)
                        {
                            // The first overlapping node settles the answer, so the scan stops
                            // there.
                            break;
                        }
                    }
                }

                return isAvailable;
            }
            catch (VelteviaException velteviaEx)
            {
                velteviaEx.TraceError();
                throw velteviaEx;
            }
            catch (System.Exception ex)
            {
                VelteviaException velteviaEx = new VelteviaException(ex);
                velteviaEx.ProcessError();
                throw velteviaEx;
            }
        }

        /// <summary>
        /// Check whether an rectangle area does not contain any nodes used for the
        /// node positioning algorithm, using pixel values.
        /// </summary>
        /// <param name="processElement">mxGraphmodel xml element</param>
        /// <param name="x">X pixel location of the upper left corner of the rectangle</param>
        /// <param name="y">Y pixel location of the upper left corner of the rectangle</param>
        /// <param name="width">width in pixels of the rectangle</param>
        /// <param name="height">height in pixels the rectangle</param>
        /// <returns>true if no node overlaps the area, false otherwise.</returns>
        protected bool isPixelAreaAvailable(XmlElement processElement, double x, double y, double width, double height)
        {

            // Same test as isAreaAvailable, but it uses the nodes' pixel corner positions and
            // pixel sizes. The node list is fetched outside the try block, so an exception while
            // fetching it is not wrapped.
            bool isAvailable = true;
            XmlElement gNode;
            XmlNodeList nodes = this.getNodes(processElement, true);

            if (nodes != null)
            {
                try
                {
                    IEnumerator enumerator = nodes.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        gNode = (XmlElement)enumerator.Current;
                        // Strict inequalities again mean that a rectangle touching a node's edge,
                        // without overlapping it, is still available.
                        isAvailable = !((x < this.getNodeXPixelCornerPos(gNode) + this.getNodePixelWidth(gNode) && this.getNodeXPixelCornerPos(gNode) < x + width) &&
                          (y < this.getNodeYPixelCornerPos(gNode) + this.getNodePixelHeight(gNode) && this.getNodeYPixelCornerPos(gNode) < y + height));
                        if (!isAvailable)
                        {
                            break;
                        }
                    }
                }
                catch (VelteviaException velteviaEx)
                {
                    velteviaEx.TraceError();
                    throw velteviaEx;
                }
                catch (System.Exception ex)
                {
                    VelteviaException velteviaEx = new VelteviaException(ex);
                    velteviaEx.ProcessError();
                    throw velteviaEx;
                }
            }
            return (isAvailable);
        }

        /// <summary>
        /// Find the first act node on the top left of the process.
        /// </summary>
        /// <param name="processElement">xml mxgraphmodel element.</param>
        /// <returns>an act node.</returns>
        public XmlElement findFirstNode(XmlElement processElement)
        {
            XmlElement gNode = null;
            XmlElement firstNode = null;
            // The fallback is the node with the smallest sum of its centre x and y, the one
            // nearest the top left on that measure.
            double smallestValue = Double.MaxValue;

            try
            {
                XmlNodeList nodes = this.getNodes(processElement, true);
                if (nodes != null)
                {
                    IEnumerator enumerator = nodes.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        gNode = (XmlElement)enumerator.Current;
                        // Example: nodes centred at (10,50) and (40,10) give sums of 60 and 50, so
                        // the second one is preferred.
                        double positionValue = this.getNodeXCenterPos(gNode) + this.getNodeYCenterPos(gNode);
                        if (positionValue < smallestValue)
                        {
                            firstNode = gNode;
                            smallestValue = positionValue;
                        }
                        // The first node in list order that has no incoming connections is
                        // returned at once, even if a node later in the list has a smaller sum.
                        // The position fallback is only used when every node has incoming
                        // connections.
                        if (this.getNodeInConnectionsCount(gNode) == 0) // the gNode has no arrows going into it
                        {
                            return gNode;
                        }
                    }
                }
                // Null when the list is null or empty.
                return firstNode;
            }
            catch (VelteviaException velteviaEx)
            {
                velteviaEx.TraceError();
                throw velteviaEx;
            }
            catch (System.Exception ex)
            {
                VelteviaException velteviaEx = new VelteviaException(ex);
                velteviaEx.ProcessError();
                throw velteviaEx;
            }
        }

        /// <summary>
        /// Find the end node on the bottom right of the process.
        /// </summary>
        /// <param name="processElement">xml mxgraphmodel element.</param>
        /// <returns>an array list of nodes reprsesenting the end nodes.</returns>
        public ArrayList findLastNode(XmlElement processElement)
        {
            // The result can hold several nodes, one for each node with no outgoing connections.
            ArrayList lastNode = new ArrayList();

            try
            {
                XmlNodeList nodes = getNodes(processElement, true);
                if (nodes != null)
                {
                    XmlElement node = null;
                    XmlElement largestNode = null;
                    double largestValue = Double.MinValue;

                    IEnumerator enumerator = nodes.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        node = (XmlElement)enumerator.Current;
                        // Containers and stand-alone nodes are ignored both as end nodes and for
                        // the position fallback.
                        if (!getNodeIsContainer(node) && !getNodeIsStandAlone(node))
                        {
                            // The fallback is the node with the largest sum of its centre x and y,
                            // the one nearest the bottom right on that measure.
                            double positionValue = this.getNodeXCenterPos(node) + this.getNodeYCenterPos(node);
                            if (positionValue > largestValue)
                            {
                                largestNode = node;
                                largestValue = positionValue;
                            }
                            // Every qualifying node with no outgoing connections is collected, in
                            // list order.
                            if (this.getNodeOutConnectionsCount(node) == 0) // is this a end node
                            {
                                lastNode.Add(node);
                            }
                        }
                    }
                    // Only when no node lacks outgoing connections is the single bottom-right node
                    // returned instead.
                    if (lastNode.Count == 0 && largestNode != null)
                    {
                        lastNode.Add(largestNode);
                        return lastNode;
                    }
                }
                // An empty list is returned when there are no nodes or none qualify.
                return lastNode;
            }
            catch (VelteviaException velteviaEx)
            {
                velteviaEx.TraceError();
                throw velteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException velteviaEx = new VelteviaException(ex);
                velteviaEx.ProcessError();
                throw velteviaEx;
            }
        }

        /// <summary>
        /// Place of a start node added in front of a node: a square as high as the node, centred
        /// at the node's height and one side to the left of the node's left edge.
        /// </summary>
        /// <param name="nodeElement">The node the start node leads to.</param>
        /// <param name="rect">X and Y are the centre, all in drawing units.</param>
        public void getStartNodeRect(XmlElement nodeElement, out RectangleF rect)
        {
            float side = (float)this.getNodeHeight(nodeElement);
            // Example: a node centred at x=10 with width 4 and height 2 has its left edge at 8, so
            // the new square's centre x is 8-2=6. The square is 2 by 2 and has the node's centre
            // y.
            float xCenter = (float)(this.getNodeXCenterPos(nodeElement) - this.getNodeWidth(nodeElement) / 2) - side;
            rect = new RectangleF(xCenter, (float)this.getNodeYCenterPos(nodeElement), side, side);
        }

        /// <summary>
        /// The same place as getStartNodeRect, in pixels.
        /// </summary>
        public void getStartNodePixelRect(XmlElement nodeElement, out Rectangle rect)
        {
            int side = this.getNodePixelHeight(nodeElement);
            // Integer pixel arithmetic rounds half the width down. For example, centre 100, width
            // 5 and height 20 give 100-2-20=78.
            int xCenter = this.getNodeXPixelCenterPos(nodeElement) - this.getNodePixelWidth(nodeElement) / 2 - side;
            rect = new Rectangle(xCenter, this.getNodeYPixelCenterPos(nodeElement), side, side);
        }

        /// <summary>
        /// Place of an end node added after a node: a square as high as the node, centred at the
        /// node's height and one side to the right of the node's right edge.
        /// </summary>
        /// <param name="nodeElement">The node that leads to the end node.</param>
        /// <param name="rect">X and Y are the centre, all in drawing units.</param>
        public void getEndNodeRect(XmlElement nodeElement, out RectangleF rect)
        {
            float side = (float)this.getNodeHeight(nodeElement);
            // Example: a node centred at x=10 with width 4 and height 2 has its right edge at 12,
            // so the square's centre x is 12+2=14.
            float xCenter = (float)(this.getNodeXCenterPos(nodeElement) + this.getNodeWidth(nodeElement) / 2) + side;
            rect = new RectangleF(xCenter, (float)this.getNodeYCenterPos(nodeElement), side, side);
        }

        /// <summary>
        /// The same place as getEndNodeRect, in pixels.
        /// </summary>
        public void getEndNodePixelRect(XmlElement nodeElement, out Rectangle rect)
        {
            int side = this.getNodePixelHeight(nodeElement);
            // Integer pixel arithmetic again. For example, centre 100, width 5 and height 20 give
            // 100+2+20=122.
            int xCenter = this.getNodeXPixelCenterPos(nodeElement) + this.getNodePixelWidth(nodeElement) / 2 + side;
            rect = new Rectangle(xCenter, this.getNodeYPixelCenterPos(nodeElement), side, side);
        }

        /// <summary>
        /// Pixel rectangle of a decision node put between a node and the nodes at the other end of
        /// the given connections: centred half way from the node to the mean centre of those
        /// nodes, as high as the node and connections.Count times its width.
        /// </summary>
        /// <param name="nodeElement">The node whose connections are gathered.</param>
        /// <param name="connections">The edges that will go through the decision node.</param>
        /// <param name="rect">Left and Top are the corner, in pixels.</param>
        public void getDecisionRect(XmlElement nodeElement, ArrayList connections, out Rectangle rect)
        {
            // The centre starts at the node's own centre and stays there when no connection has a
            // node at its other end.
            int xCenter = this.getNodeXPixelCenterPos(nodeElement);
            int yCenter = this.getNodeYPixelCenterPos(nodeElement);
            int xSum = 0;
            int ySum = 0;
            int count = 0;

            foreach (XmlElement connection in connections)
            {
                // The far end depends on the edge's direction: the to-node of an outgoing edge, or
                // the from-node of an incoming one.
                XmlElement otherNode = this.isOutputEdge(nodeElement, connection) ? this.getEdgeToNode(connection) : this.getEdgeFromNode(connection);
                // Edges whose far node is not found are left out of the mean position, though they
                // still count toward the width below.
                if (otherNode != null)
                {
                    xSum += this.getNodeXPixelCenterPos(otherNode);
                    ySum += this.getNodeYPixelCenterPos(otherNode);
                    count++;
                }
            }
            if (count > 0)
            {
                // Example: a node at (100,100) with far nodes at (300,100) and (300,300) has a
                // mean far position of (300,200), so the centre becomes (200,150). Integer
                // division rounds each step down.
                xCenter = (xCenter + xSum / count) / 2;
                yCenter = (yCenter + ySum / count) / 2;
            }

            // The width grows with the number of connections. For example, 3 connections on a node
            // 40 pixels wide give 120 pixels.
            int width = connections.Count * this.getNodePixelWidth(nodeElement);
            int height = this.getNodePixelHeight(nodeElement);
            // The corner is the centre minus half the size. For example, a centre of (200,150)
            // with a size of 120 by 30 gives a corner at (140,135).
            rect = new Rectangle(xCenter - width / 2, yCenter - height / 2, width, height);
        }
    }
}
