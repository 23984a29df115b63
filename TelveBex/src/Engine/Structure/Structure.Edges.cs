using System;
using System.Xml;
using System.Collections;
using TelveBex.Engine.Context;
using TelveBex.Utility;

namespace TelveBex.Engine.Structure
{
	/// <summary>
	/// This class provides a number of structure-related services used throughout the export process.
	/// It is not intended for use directly by the host application.
	/// </summary>
	public partial class Structure
	{


		/// <summary>
		/// Sets the height of a node in a node XmlElement in operating system-independent units.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement in which to set the height.</param>
		/// <param name="height">The height in operating system-independent units.</param>
		public void setNodeHeight(XmlElement nodeElement, double height)
		{
			if (nodeElement != null)
			{
				//Set the height unit attribute.
				XmlHelper.setAttributeValue(nodeElement, "height", height);
			}
		}

		/// <summary>
		/// Retrieves the original height of a node from a node XmlElement in operating system-independent units.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement from which to retrieve the height.</param>
		/// <param name="dHeight">The height in operating system-independent units.</param>
		/// <returns>True if the height was successfully retrieved, and false otherwise.</returns>
		public bool getNodeOriginalHeight(XmlElement nodeElement, out double dHeight)
		{
			bool bResult = false;
			dHeight = 0;
			// Returns false and leaves the height at 0 when the attribute is absent, so a stored
			// value of 0 can be told apart from no value.
			if (nodeElement != null && XmlHelper.hasAttribute(nodeElement, "hOriginal"))
			{
				dHeight = XmlHelper.getAttributeValue(nodeElement, "hOriginal", 0.00);

				bResult = true;
			}
			return bResult;
		}

		/// <summary>
		/// Sets the original height of a node in a node XmlElement in operating system-independent units.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement in which to set the height.</param>
		/// <param name="height">The height in operating system-independent units.</param>
		public void setNodeOriginalHeight(XmlElement nodeElement, double height)
		{
			if (nodeElement != null)
			{
				//Set the height unit attribute.
				XmlHelper.setAttributeValue(nodeElement, "hOriginal", height);
			}
		}

		/// <summary>
		/// This method retrieves the x position of a node's upper left side.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement from which to retrieve the x position.</param>
		/// <returns>The x position of the left side of the node, or 0 if there is no node.</returns>
		public double getNodeLeft(XmlElement nodeElement)
		{
			if (nodeElement != null)
			{
				// The stored position is the centre, so the left edge is the centre minus half the
				// width; for example, a centre of 100 and a width of 40 give a left edge of 80.
				double iXCenterPos = getNodeXCenterPos(nodeElement);
				double iNodeWidth = getNodeWidth(nodeElement);

				return (iXCenterPos - iNodeWidth / 2.0);
			}
			return 0;
		}


		/// <summary>
		/// This method retrieves the y position of a node's upper left side.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement from which to retrieve the y position.</param>
		/// <returns>The y position of the top side of the node, or 0 if there is no node.</returns>
		public double getNodeTop(XmlElement nodeElement)
		{
			if (nodeElement != null)
			{
				// The stored position is the centre, so the top edge is the centre minus half the
				// height; for example, a centre of 60 and a height of 20 give a top edge of 50.
				double iYCenterPos = getNodeYCenterPos(nodeElement);
				double iNodeHeight = getNodeHeight(nodeElement);

				return (iYCenterPos - iNodeHeight / 2.0);
			}
			return 0;
		}

		/// <summary>
		/// Marks a node as sent back by setting its setBack attribute.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement to set as SentBack.</param>
		public static void setNodeSentBack(XmlElement nodeElement)
		{
			if (nodeElement != null)
			{
				//Set the sentBack attribute.
				XmlHelper.setAttributeValue(nodeElement, "setBack", true);
			}
		}
		/// <summary>
		/// Returns false for a null node or when setBack has never been set.
		/// </summary>
		public static bool getNodeSentBack(XmlElement nodeElement)
		{
			bool result = false;
			if (nodeElement != null)
			{
				//Get the sentBack attribute.
				result = XmlHelper.getAttributeValue(nodeElement, "setBack", false);
			}
			return result;
		}

		public static void nodeRegisterContainer(XmlNode node, string sContainerID, string sContainerName, string sBPMNType)
		{
			if (node != null)
			{
				// The containers list is created on first use. Each call appends a new entry, so
				// registering the same container twice gives two entries.
				XmlNode containersNode = node.SelectSingleNode("./containers");
				if (containersNode == null)
				{
					// Requires the node to belong to a document, since the new elements are
					// created through OwnerDocument.
					containersNode = node.OwnerDocument.CreateElement("containers");

					node.AppendChild(containersNode);
				}
				XmlNode containerNode = node.OwnerDocument.CreateElement("container");
				XmlHelper.setAttributeValue(containerNode, "id", sContainerID);
				XmlHelper.setAttributeValue(containerNode, "name", sContainerName);
				XmlHelper.setAttributeValue(containerNode, "BPMNType", sBPMNType);

				containersNode.AppendChild(containerNode);
			}
		}

		/// <summary>
		/// Retrieves the isContainer property of a node from a node XmlElement.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement from which to retrieve the isContainer property.</param>
		/// <returns>True if the node is marked as a container, and false otherwise.</returns>
		public bool getNodeIsContainer(XmlElement nodeElement)
		{
			// A null node, or one without the attribute, counts as not being a container.
			return nodeElement != null
				&& XmlHelper.getAttributeValue(nodeElement, "isContainer", false);
		}

		/// <summary>
		/// Sets the container property of a node in a node XmlElement.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement in which to set the container property.</param>
		/// <param name="isContainer">Whether the node is a container.</param>
		public void setNodeIsContainer(XmlElement nodeElement, bool isContainer)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "isContainer", isContainer);
			}
		}

		/// <summary>
		/// This method returns a Boolean indicating whether the node is a BPMN Pool.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement from which to retrieve the BPMN type.</param>
		/// <returns>True if the Node is Type BPMN Pool, and false otherwise.</returns>
		public bool getNodeIsPool(XmlElement nodeElement)
		{
			string strBPMNType = string.Empty;
			if (nodeElement != null)
			{
				strBPMNType = XmlHelper.getAttributeValue(nodeElement, "BPMNType", string.Empty);
			}
			// With a null node the type stays empty and the result is false. The match is
			// case-sensitive.
			return strBPMNType.Equals("Pool");
		}

		/// <summary>
		/// This method returns a Boolean indicating whether the node is a BPMN Lane.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement from which to retrieve the BPMN type.</param>
		/// <returns>True if the Node is Type BPMN Lane, and false otherwise.</returns>
		public bool getNodeIsLane(XmlElement nodeElement)
		{
			string strBPMNType = string.Empty;
			if (nodeElement != null)
			{
				strBPMNType = XmlHelper.getAttributeValue(nodeElement, "BPMNType", string.Empty);
			}
			// With a null node the type stays empty and the result is false. The match is
			// case-sensitive.
			return strBPMNType.Equals("Lane");
		}

		/// <summary>
		/// Returns boolean indicating whether a node is a default container, i.e., a pool
		/// or lane with the name "default pool" or "default lane".
		/// </summary>
		/// <param name="xnNode">The node in which the container's information resides.</param>
		/// <returns>True if the container is a default container, and false otherwise.</returns>
		public static bool isDefaultContainer(XmlNode xnNode)
		{
			bool result = false;
			if (xnNode != null)
			{
				// The Name attribute is preferred; text is read only when Name is empty. The
				// comparison ignores case, so "Default Pool" also matches.
				string strName = XmlHelper.getAttributeValue(xnNode, "Name", string.Empty);
				if (strName.Length == 0)
				{
					strName = XmlHelper.getAttributeValue(xnNode, "text", string.Empty);
				}
				// Only these two names count; any other name, or no name at all, gives false.
				switch (strName.ToLower())
				{
					case "default pool":
					case "default lane":
						result = true;
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Stores an attribute to record whether a node is cloned,
		/// which is necessary to apply the proper rules to elements
		/// cloned due to lane crossing.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement in which to store the information.</param>
		public static void setNodeIsCloned(XmlNode nodeElement)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "isCloned", true);
			}
		}
		/// <summary>
		/// Retrieves the attribute recording whether a node is cloned,
		/// which is necessary to apply the proper rules to elements
		/// cloned due to lane crossing.
		/// </summary>
		/// <param name="node">The node XmlElement from which to retrieve these attributes.</param>
		public static bool getNodeIsCloned(XmlNode node)
		{
			// A null node, or one without the attribute, counts as not cloned.
			return node != null
				&& XmlHelper.getAttributeValue(node, "isCloned", false);
		}


		/// <summary>
		/// This method retrieves the BPMN type of the node.
		/// </summary>
		/// <param name="node">The node XmlElement from which to retrieve the node type.</param>
		/// <returns>The Node type attribute.</returns>
		public static string getNodeBPMNType(XmlNode node)
		{
			if (node != null)
			{
				return XmlHelper.getAttributeValue(node, "BPMNType", "");
			}
			return "";
		}

		/// <summary>
		/// This method sets the BPMN type of the node.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement in which to set the type.</param>
		/// <param name="BPMNType">The BPMN type.</param>
		public void setNodeBPMNType(XmlElement nodeElement, string BPMNType)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "BPMNType", BPMNType);
			}
		}



		/// <summary>
		/// This method takes a node ID and retrieves the Node XmlElement for a node
		/// that has a matching id, or Null otherwise.
		/// </summary>
		/// <param name="sID">The ID of the node to retrieve.</param>
		/// <returns>The Node XmlElement.</returns>
		public XmlElement getNodeById(string sID)
		{
			// Looks only among the nodes of the top-level process, process/nodes/node, and returns
			// null if the document is not loaded or nothing matches.
			string strXPath = "process/nodes/node[@id='" + sID + "']";
			if (document != null)
			{
				XmlNode nodeReturn = document.DocumentElement.SelectSingleNode(strXPath);
				if (nodeReturn != null)
				{
					return (XmlElement)nodeReturn;
				}
			}
			return null;
		}



		/// <summary>
		///	If a node type is one of BPMN's special cases (text annotation, compensation, or exception),
		///	it is considered to have an Edge associated with it.
		/// </summary>
		/// <param name="xnNode">The node from which to retrieve the BPMN type.</param>
		/// <returns>True if the node contains an edge, and false otherwise.</returns>
		public static bool getNodeContainsEdge(XmlNode xnNode)
		{
			string strBPMNType = string.Empty;
			bool result = false;
			if (xnNode != null)
			{
				strBPMNType = XmlHelper.getAttributeValue(xnNode, "BPMNType", string.Empty);

				// The comparison is case-sensitive, so the type must match these spellings
				// exactly.
				switch (strBPMNType)
				{
					case "Text Annotation":
					case "Compensation Association":
					case "Exception Flow":
						result = true;
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// This method retrieves the original Id associated with the Node.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement from which to retrieve the Id.</param>
		/// <returns>The original Id.</returns>
		public string getNodeOriginalId(XmlNode nodeElement)
		{
			if (nodeElement != null)
			{
				return XmlHelper.getAttributeValue(nodeElement, "originalId", "");
			}
			return "";
		}


		/// <summary>
		/// This method sets the original Id to be associated with the Node.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement in which to set the Id.</param>
		/// <param name="originalId">The original Id.</param>
		public void setNodeOriginalId(XmlNode nodeElement, string originalId)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "originalId", originalId);
			}
		}

		/// <summary>
		/// This method retrieves the ID that will actually be used for the exported node: the original
		/// Id if there is one, and the new Id otherwise.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement from which to retrieve the information.</param>
		/// <returns>The Id to export.</returns>
		public string getNodeOutId(XmlNode nodeElement)
		{
			if (nodeElement != null)
			{
				// A non-empty original id always wins; the new numeric id is used only when none
				// was recorded.
				string originalId = getNodeOriginalId(nodeElement);
				if (originalId.Length > 0)
				{
					return originalId;
				}
				else
				{
					return getNodeNewId((XmlElement)nodeElement).ToString();
				}
			}
			return "";
		}

		/// <summary>
		/// Get all references to subflows by iterating the process.
		/// </summary>
		/// <param name="xnProcessNode">The process node to search.</param>
		/// <returns>The SubFlowId data elements of the process nodes, or null if there is no process.</returns>
		public static XmlNodeList getSubFlowReferences(XmlNode xnProcessNode)
		{
			XmlNodeList result = null;
			if (xnProcessNode != null)
			{
				string strSubflowReferences = "./nodes/node/extended/data[@name=\'SubFlowId\']";
				result = xnProcessNode.SelectNodes(strSubflowReferences);
			}
			return result;
		}


		/// <summary>
		/// This method takes a node XmlElement and retrieves the Node's owning subProcess XmlElement,
		/// or Null otherwise.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement for which to fetch the element that contains
		/// the subProcess for which it belongs.</param>
		/// <returns>The Node XmlElement of the subProcess that contains the node.</returns>
		public XmlNode getNodeOwnerSubProcess(XmlNode nodeElement)
		{
			XmlNode subProcessResult = null;

			// The subprocess attribute holds the id of a subprocess element under the owning
			// process, not a node id. An absent or empty attribute gives null.
			if (nodeElement != null && XmlHelper.hasAttribute(nodeElement, "subprocess"))
			{
				string subProcessID = XmlHelper.getAttributeValue(nodeElement, "subprocess", string.Empty);
				if (subProcessID.Length > 0)
				{
					XmlElement processNode = getNodeOwnerProcess((XmlElement)nodeElement);
					// The subprocess is looked up in the owning process's subprocesses list; if no
					// element has that id the result is null.
					subProcessResult = processNode.SelectSingleNode("subprocesses/subprocess[@id='" + subProcessID + "']");
				}
			}
			return subProcessResult;
		}


		/// <summary>
		/// This method takes a node XmlElement and retrieves the first Page attribute of a
		/// neighbouring node, which it uses as a proxy after failing to find one for the node itself.
		/// If no value is found after that it can use the value from its SubProcess or failing that
		/// the process name.
		/// </summary>
		/// <param name="xnCurrentNode">The node XmlElement for which to fetch the Page the
		/// node is contained in.</param>
		/// <param name="bReturnProcessName">Whether to fall back to the subprocess page or the process name.</param>
		/// <returns>The page.</returns>
		public static string getNodePageFromNeighborhood(XmlNode xnCurrentNode, bool bReturnProcessName)
		{
			ArrayList arVisitedNodes;
			Structure jytLocalStructure;
			string strPage;
			XmlNode xnSubProc;
			try
			{
				arVisitedNodes = new ArrayList();
				jytLocalStructure = new Structure();
				strPage = string.Empty;
				// A fresh visited list is used for each public call, so one lookup never
				// suppresses nodes for the next.
				strPage = getNodePageFromNeighborhood(xnCurrentNode, arVisitedNodes);
				// The fallbacks run only when the whole connected neighbourhood has no page. With
				// bReturnProcessName false the result may be empty.
				if (strPage.Length == 0)
				{
					if (bReturnProcessName)
					{
						// The subprocess page is preferred, and the process name is used only when
						// that page is also empty or there is no owning subprocess.
						xnSubProc = jytLocalStructure.getNodeOwnerSubProcess(xnCurrentNode);
						if (xnSubProc != null)
						{
							strPage = jytLocalStructure.getNodePage((XmlElement)xnSubProc);
						}
						if (strPage.Length == 0)
						{
							strPage = jytLocalStructure.getProcessName(jytLocalStructure.getNodeOwnerProcess((XmlElement)xnCurrentNode));
						}
					}
				}
				return strPage;
			}
			//Rethrow veltevia exceptions.
			catch (VelteviaException jye)
			{
				jye.TraceError();
				throw jye;
			}
				//Catch any other type of exception.
			catch (Exception e)
			{
				VelteviaException jye = new VelteviaException(e);
				jye.ProcessError();
				throw jye;
			}
		}
		/// <summary>
		/// The visited list holds node ids, not elements, so a node is read at most once per search
		/// even when the edges form a cycle; without it two nodes that point at each other would
		/// recurse forever. The list is shared across the whole recursion, so a node reached early
		/// through one branch is skipped when another branch meets it later.
		/// </summary>
		private static string getNodePageFromNeighborhood(XmlNode xnCurrentNode, ArrayList arVisitedNodes)
		{
			Structure jytLocalStructure;
			XmlNode xnPeerNode;
			XmlNodeList xmlnlEdgesIn;
			string strPage;
			int ieI;
			int ieO;
			try
			{
				jytLocalStructure = new Structure();
				strPage = string.Empty;
				// A null node, or one whose id has already been visited, yields an empty string,
				// which the caller treats as "keep looking".
				if (xnCurrentNode != null
					&& !arVisitedNodes.Contains(jytLocalStructure.getNodeID((XmlElement)xnCurrentNode)))
				{
					strPage = jytLocalStructure.getNodePage((XmlElement)xnCurrentNode);
					// The id is recorded before any neighbour is searched, so a path that leads
					// back to this node stops there instead of looping.
					arVisitedNodes.Add(jytLocalStructure.getNodeID((XmlElement)xnCurrentNode));
					if (strPage.Length == 0)
					{
						//Look at all the nodes that come into this node.
						xmlnlEdgesIn = jytLocalStructure.getEdgesIn((XmlElement)xnCurrentNode);
						// Incoming neighbours are searched depth first, and all of them before any
						// outgoing neighbour. The first non-empty page found wins, so changing
						// this order can change which page a node without its own page is given.
						if (xmlnlEdgesIn != null && xmlnlEdgesIn.Count > 0)
						{
							for (ieI = 0; ieI < xmlnlEdgesIn.Count; ieI++)
							{
								// Only edges with shouldexport set to True are returned by
								// getEdgesIn and getEdgesOut, so edges excluded from export never
								// carry a page from one node to another.
								xnPeerNode = jytLocalStructure.getEdgeFromNode((XmlElement)xmlnlEdgesIn[ieI]);
								strPage = getNodePageFromNeighborhood(xnPeerNode, arVisitedNodes);
								if (strPage.Length > 0)
								{
									break;
								}
							}
						}
						// Outgoing edges are tried only when no incoming neighbour, however
						// distant, produced a page.
						if (strPage.Length == 0)
						{
							//Look at all the nodes that the node goes to.
							xmlnlEdgesIn = jytLocalStructure.getEdgesOut((XmlElement)xnCurrentNode);
							if (xmlnlEdgesIn != null && xmlnlEdgesIn.Count > 0)
							{
								for (ieO = 0;ieO < xmlnlEdgesIn.Count;ieO++)
								{
									xnPeerNode=jytLocalStructure.getEdgeToNode((XmlElement)xmlnlEdgesIn[ieO]);
									strPage=getNodePageFromNeighborhood(xnPeerNode, arVisitedNodes);
									if (strPage.Length>0)
									{
										break;
									}
								}
							}
						}
					}
				}
				return strPage;
			}
			//Rethrow veltevia exceptions.
			catch (VelteviaException jye)
			{
				jye.TraceError();
				throw jye;
			}
				//Catch any other type of exception.
			catch (Exception e)
			{
				VelteviaException jye = new VelteviaException(e);
				jye.ProcessError();
				throw jye;
			}
		}

		/// <summary>
		/// Sets the extended data type field in the supplied extended data element.
		/// </summary>
		/// <param name="dataElement">The data XmlElement.</param>
		/// <param name="strtype">The extended data type as a string.</param>
		/// <returns>True if succeeds, and false otherwise.</returns>
		public bool setExtendedDataTypeId(XmlElement dataElement, string strtype)
		{
			// Returns false only when there is no element; the value itself is stored as given.
			if (dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement, "type", strtype);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Retrieves the extended data type field in the supplied extended data element.
		/// </summary>
		/// <param name="dataElement">The node XmlElement from which to retrieve the information.</param>
		/// <returns>The extended data type as a string.</returns>
		public string getExtendedDataTypeId(XmlElement dataElement)
		{
			if (dataElement != null)
			{
				return XmlHelper.getAttributeValue(dataElement, "type", string.Empty);
			}
			return string.Empty;
		}
		/// <summary>
		/// Used to set the data description in the data element.
		/// </summary>
		/// <param name="dataElement">The data XmlElement in which to set the information.</param>
		/// <param name="strDesc">The description.</param>
		/// <returns>True if succeeds, and false otherwise.</returns>
		public bool setExtendedDataDescription(XmlElement dataElement, string strDesc)
		{
			if (dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement, "description", strDesc);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Used to retrieve the data description in the data element.
		/// </summary>
		/// <param name="dataElement">The node XmlElement from which to retrieve the information.</param>
		/// <returns>The extended data element's description property as a string.</returns>
		public string getExtendedDataDescription(XmlElement dataElement)
		{
			if (dataElement != null)
			{
				return XmlHelper.getAttributeValue(dataElement, "description", string.Empty);
			}
			return string.Empty;
		}
		/// <summary>
		/// Used to assign the minimum allowable Number value for the data element, 
		/// if the value is constrained to be a Number.
		/// </summary>
		/// <param name="dataElement">The data XmlElement in which to set the information.</param>
		/// <param name="strMin">The minimum allowable Number value as a string.</param>
		/// <returns>True if succeeds, and false otherwise.</returns>
		public bool setExtendedDataMin(XmlElement dataElement, string strMin)
		{
			// The minimum is stored as text and not checked against the maximum or parsed as a
			// number here.
			if (dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement, "min", strMin);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Used to retrieve the minimum allowable Number value for the data element,
		/// if the value is constrained to be a Number.
		/// </summary>
		/// <param name="dataElement">The node XmlElement from which to retrieve the information.</param>
		/// <returns>The minimum allowable Number value for a Number data element as a string.</returns>
		public string getExtendedDataMin(XmlElement dataElement)
		{
			if (dataElement != null)
			{
				return XmlHelper.getAttributeValue(dataElement, "min", string.Empty);
			}
			return string.Empty;
		}
		/// <summary>
		/// Used to assign the maximum allowable Number value for the data element,
		/// if the value is constrained to be a Number.
		/// </summary>
		/// <param name="dataElement">The data XmlElement in which to set the information.</param>
		/// <param name="strMax">The maximum allowable Number value as a string.</param>
		/// <returns>True if succeeds, and false otherwise.</returns>
		public bool setExtendedDataMax(XmlElement dataElement, string strMax)
		{
			// The maximum is stored as text and not checked against the minimum or parsed as a
			// number here.
			if (dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement, "max", strMax);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Used to return the maximum allowable Number value for the data element,
		/// if the value is constrained to be a Number.
		/// </summary>
		/// <param name="dataElement">The node XmlElement from which to retrieve the information.</param>
		/// <returns>The maximum allowable Number value for a Number data element as a string.</returns>
		public string getExtendedDataMax(XmlElement dataElement)
		{
			if (dataElement != null)
			{
				return XmlHelper.getAttributeValue(dataElement, "max", string.Empty);
			}
			return string.Empty;
		}

		/// <summary>
		/// This method creates an edge element and assigns it a unique edgeID.
		/// </summary>
		/// <param name="copyFromEdgeElement">The edge XmlElement from which to copy.</param>
		/// <returns>The edge XmlElement.</returns>
		public XmlElement createEdge(XmlElement copyFromEdgeElement)
		{
			XmlElement retElement = null;

			if (copyFromEdgeElement != null)
			{
				// The clone keeps every attribute and child of the source edge, including
				// fromnode, tonode and coordinates, but gets a fresh GUID id and a new unique id,
				// so the copy never shares identity with its source.
				retElement = (XmlElement)copyFromEdgeElement.Clone();

				XmlHelper.setAttributeValue(retElement, "id", System.Guid.NewGuid().ToString());

				// The new id comes from the context's unique id source, separate from the GUID
				// stored in the id attribute.
				setNodeNewId(retElement, velteviaContext.GetUniqueID);
			}
			else
			{
				// Passing null gives a blank edge with fresh ids, the same as the parameterless
				// overload.
				retElement = createEdge();
			}
			return retElement;
		}

		/// <summary>
		/// This method creates an edge element and given edgeID.
		/// </summary>
		/// <param name="edgeID">The edge ID.</param>
		/// <returns>The edge XmlElement.</returns>
		public XmlElement createEdgeID(string edgeID)
		{
			// Unlike createEdge, no new unique id is assigned here; only the caller's id is
			// stored.
			XmlElement retElement = document.CreateElement("edge");

			if (retElement != null)
			{
				XmlHelper.setAttributeValue(retElement, "id", edgeID);
			}
			return retElement;
		}
		/// <summary>
		/// This method creates an edge element and assigns it a unique edgeID.
		/// </summary>
		/// <returns>The edge XmlElement.</returns>
		public XmlElement createEdge()
		{
			// The element is created in the working document but not attached to it; the caller
			// must insert it under an edges element before process lookups on it can succeed.
			XmlElement retElement = document.CreateElement("edge");

			if (retElement != null)
			{
				XmlHelper.setAttributeValue(retElement, "id", System.Guid.NewGuid().ToString());

				setNodeNewId(retElement, velteviaContext.GetUniqueID);
			}
			return retElement;
		}

		/// <summary>
		/// Retrieves the edge attributes from the indicated edge xmlElement,
		/// place the values into the destination xmlElement.
		/// </summary>
		/// <param name="toEdgeElement">The edge XmlElement in which to place the attributes.</param>
		/// <param name="fromEdgeElement">The edge XmlElement from which to retrieve the attributes.</param>
		public void copyEdgeAttributes(XmlElement toEdgeElement, XmlElement fromEdgeElement)
		{
			try
			{
				// Only these named attributes and the base node attributes are copied; the id
				// attribute and any child elements of the target are left as they are.
				XmlHelper.copyAttribute(toEdgeElement, fromEdgeElement, "style");
				XmlHelper.copyAttribute(toEdgeElement, fromEdgeElement, "fromnode");
				XmlHelper.copyAttribute(toEdgeElement, fromEdgeElement, "tonode");
				XmlHelper.copyAttribute(toEdgeElement, fromEdgeElement, "xstartpos");
				XmlHelper.copyAttribute(toEdgeElement, fromEdgeElement, "ystartpos");
				XmlHelper.copyAttribute(toEdgeElement, fromEdgeElement, "xendpos");
				XmlHelper.copyAttribute(toEdgeElement, fromEdgeElement, "yendpos");

				copyBaseNodeAttributes(toEdgeElement, fromEdgeElement);
			}
			//Rethrow veltevia exceptions.
			catch (VelteviaException jye)
			{
				jye.TraceError();
				throw jye;
			}
			//Catch any other type of exception.
			catch (Exception e)
			{
				VelteviaException jye = new VelteviaException(e);
				jye.ProcessError();
				throw jye;
			}
		}
		/// <summary>
		/// Retrieves the edge end coordinates from the indicated edge xmlElement,
		/// place the values into the destination xmlElement.
		/// </summary>
		/// <param name="toEdgeElement">The edge XmlElement in which to set the coordinates.</param>
		/// <param name="fromEdgeElement">The edge XmlElement from which to retrieve these coordinates.</param>
		public void copyEdgeEndCoords(XmlElement toEdgeElement, XmlElement fromEdgeElement)
		{
			// Only the end point is copied; the start coordinates of the target stay unchanged.
			XmlHelper.copyAttribute(toEdgeElement, fromEdgeElement, "xendpos");
			XmlHelper.copyAttribute(toEdgeElement, fromEdgeElement, "yendpos");
		}

		/// <summary>
		/// Removes the edge's id from the records kept on both end nodes before detaching the edge
		/// itself, so neither node is left referring to an edge that no longer exists. The end
		/// nodes must be looked up first, because that lookup goes through the edge's parent
		/// process, which is gone once the edge is removed.
		/// </summary>
		public bool removeEdge(XmlElement edgeElement)
		{
			XmlElement fromNode = getEdgeFromNode(edgeElement);
			if (fromNode != null)
			{
				removeNodeEdgeID(fromNode, getNodeID(edgeElement));
			}
			XmlElement toNode = getEdgeToNode(edgeElement);
			if (toNode != null)
			{
				removeNodeEdgeID(toNode, getNodeID(edgeElement));
			}

			// The edge must still be attached to a parent here.
			XmlElement parent = (XmlElement)edgeElement.ParentNode;
			return (parent.RemoveChild(edgeElement) != null);
		}


		/// <summary>
		/// This method retrieves a list of all of the edges in the process.
		/// </summary>
		/// <param name="processNode">The element from which to retrieve the XmlNodeList.</param>
		/// <returns>The XmlNodeList of edges.</returns>
		public XmlNodeList getEdgesList(XmlElement processNode)
		{
			return processNode.SelectNodes("./edges/edge");
		}

		public XmlNodeList getEdgesListMainProcess(XmlElement processNode)
		{
			// Edges with no subprocess attribute belong to the main process; tagged edges belong
			// to a subprocess.
			return processNode.SelectNodes("./edges/edge[not(@subprocess)]");
		}

		public XmlNodeList getEdgesListBySubProcess(XmlElement subProcessNode)
		{
			if (subProcessNode != null)
			{
				// The subprocess element is expected at process/subprocesses/subprocess, so two
				// steps up reach the process. Its edges are stored in the process's edge list and
				// tagged with the subprocess id.
				XmlElement processNode = (XmlElement)subProcessNode.ParentNode.ParentNode;
				string subProcessID = XmlHelper.getAttributeValue(subProcessNode, "id", string.Empty);
				return processNode.SelectNodes("./edges/edge[@subprocess='" + subProcessID + "']");
			}
			return null;
		}

		public XmlNodeList getEdgesList(XmlElement processNode, bool shouldExport)
		{
			// The flag is compared as text, and a .NET bool formats as "True" or "False", so the
			// stored attribute must use that exact casing to match.
			return processNode.SelectNodes("./edges/edge[@shouldexport='" + shouldExport + "']");
		}

		/// <summary>
		/// This method retrieves the list of edges connected to a node where the node
		/// is in the fromNode property or the toNode property of the edge.
		/// </summary>
		/// <param name="nodeNode">The node that is a member of the list.</param>
		/// <returns>The XmlNodeList of edges.</returns>
		public XmlNodeList getEdges(XmlElement nodeNode)
		{
			XmlElement processNode = getNodeOwnerProcess(nodeNode);
			if (processNode != null)
			{
				return processNode.SelectNodes("./edges/edge[@tonode='" + getNodeID(nodeNode) + "' or @fromnode='" + getNodeID(nodeNode) + "']");
			}
			// When the node has no owning process, a query for a child that never exists yields an
			// empty list rather than null, so callers can read Count without a null check.
			return nodeNode.SelectNodes("./emptyxmllist");
		}

		public XmlNodeList getEdges(XmlElement nodeNode, bool shouldExport)
		{
			XmlElement processNode = getNodeOwnerProcess(nodeNode);
			if (processNode != null)
			{
				return processNode.SelectNodes("./edges/edge[(@tonode='" + getNodeID(nodeNode) + "' or @fromnode='" + getNodeID(nodeNode) + "') and @shouldexport='" + shouldExport + "']");
			}
			return nodeNode.SelectNodes("./emptyxmllist");
		}
		
		public XmlNodeList getEdgesIn(XmlElement nodeNode)
		{
			XmlElement processNode = getNodeOwnerProcess(nodeNode);
			if (processNode != null)
			{
				// Only edges flagged for export with a shouldexport of exactly "True" are counted
				// as incoming.
				return processNode.SelectNodes("./edges/edge[@tonode='" + getNodeID(nodeNode) + "' and @shouldexport='" + true + "']");
			}
			return nodeNode.SelectNodes("./emptyxmllist");
		}
		
		public XmlNodeList getEdgesOut(XmlElement nodeNode)
		{
			XmlElement processNode = getNodeOwnerProcess(nodeNode);
			if (processNode != null)
			{
				// Only edges flagged for export with a shouldexport of exactly "True" are counted
				// as outgoing.
				return processNode.SelectNodes("./edges/edge[@fromnode='" + getNodeID(nodeNode) + "' and @shouldexport='" + true + "']");
			}
			return nodeNode.SelectNodes("./emptyxmllist");
		}
		
		/// <summary>
		/// Checks the node in question whether it is connected to a node as a fromnode or tonode edge.
		/// </summary>
		/// <param name="nodeNode">The node XmlElement from which to retrieve the information.</param>
		/// <returns>True if the node is connected.</returns>
		public bool retrieveNodeIsConnected(XmlElement nodeNode)
		{
			XmlNodeList edgesList = null;
			XmlElement processNode = getNodeOwnerProcess(nodeNode);
			if (processNode != null)
			{
				// An edge counts only if it touches this node, has both ends set and is flagged
				// for export; a dangling edge with one end missing does not make the node
				// connected.
				edgesList = processNode.SelectNodes("./edges/edge[(@tonode='" + getNodeID(nodeNode)
						+ "' or @fromnode='" + getNodeID(nodeNode) + "') and "
						+ "@fromnode and @tonode and @shouldexport='" + true + "']");
			}
			return (edgesList != null && edgesList.Count > 0);
		}


		/// <summary>
		/// This method retrieves an edge that has a matching id
		/// within the owner process of the supplied nodeElement.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement from which to retrieve the process to search.</param>
		/// <param name="edgeID">The Id of the edge to retrieve.</param>
		/// <returns>The edge XmlElement which has a matching id.</returns>
		public XmlElement getEdge(XmlElement nodeElement, string edgeID)
		{
			XmlElement processElement = getNodeOwnerProcess(nodeElement);
			if (processElement != null)
			{
				// The search is confined to the edges of the node's own process, so equal edge ids
				// in other processes are never matched.
				return XmlHelper.getUniqueElementByAttributeValue(processElement, "edges/edge", "id", edgeID, false);
			}
			return null;
		}

		/// <summary>
		/// This method retrieves the Id of the node from which the edge originates.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the node Id.</param>
		/// <returns>The Id of the node.</returns>
		public string getEdgeFromNodeID(XmlElement edgeElement)
		{
			if (edgeElement != null)
			{
				return XmlHelper.getAttributeValue(edgeElement, "fromnode", "");
			}
			return "";
		}

		/// <summary>
		/// This method sets the Id of the node from which the edge originates.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement.</param>
		/// <param name="fromNode">The string of node Id.</param>
		public void setEdgeFromNodeID(XmlElement edgeElement, string fromNode)
		{
			if (edgeElement != null)
			{
				XmlHelper.setAttributeValue(edgeElement, "fromnode", fromNode);
			}
		}

		/// <summary>
		/// This method retrieves the node XmlElement from which the edge originates.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the node.</param>
		/// <returns>The XmlElement of the node.</returns>
		public XmlElement getEdgeFromNode(XmlElement edgeElement)
		{
			XmlElement processNode = getEdgeOwnerProcess(edgeElement);
			XmlElement nodeElement = null;
			string nodeID = getEdgeFromNodeID(edgeElement);
			// An edge with no fromnode gives null, rather than a lookup with an empty id.
			if (!nodeID.Equals(string.Empty))
			{
				nodeElement = getNode(processNode, nodeID);
			}
			return nodeElement;
		}
		/// <summary>
		/// This method retrieves the Id of the node to which the edge terminates.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the node Id.</param>
		/// <returns>The Id of the node.</returns>
		public string getEdgeToNodeID(XmlElement edgeElement)
		{
			if (edgeElement != null)
			{
				return XmlHelper.getAttributeValue(edgeElement, "tonode", "");
			}
			return "";
		}

		/// <summary>
		/// This method sets the Id of the node to which the edge terminates.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement in which to set the node Id.</param>
		/// <param name="toNode">The string of node Id.</param>
		public void setEdgeToNodeID(XmlElement edgeElement, string toNode)
		{
			if (edgeElement != null)
			{
				XmlHelper.setAttributeValue(edgeElement, "tonode", toNode);
			}
		}

		/// <summary>
		/// This method retrieves the node XmlElement to which the edge terminates.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the node.</param>
		/// <returns>The XmlElement of the node.</returns>
		public XmlElement getEdgeToNode(XmlElement edgeElement)
		{
			XmlElement processNode = getEdgeOwnerProcess(edgeElement);
			XmlElement nodeElement = null;
			string nodeID = getEdgeToNodeID(edgeElement);
			// An edge with no tonode gives null, rather than a lookup with an empty id.
			if (!nodeID.Equals(string.Empty))
			{
				nodeElement = getNode(processNode, nodeID);
			}
			return nodeElement;
		}

		/// <summary>
		/// This method retrieves the edge style associated with an edge.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the style.</param>
		/// <returns>The edge style.</returns>
		public string getEdgeStyle(XmlElement edgeElement)
		{
			if (edgeElement != null)
			{
				return XmlHelper.getAttributeValue(edgeElement, "style", "");
			}
			return "";
		}

		/// <summary>
		/// This method sets the edge style associated with an edge.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement in which to set the style.</param>
		/// <param name="edgeStyle">The Lornerio edge style.</param>
		public void setEdgeStyle(XmlElement edgeElement, string edgeStyle)
		{
			if (edgeElement != null)
			{
				XmlHelper.setAttributeValue(edgeElement, "style", edgeStyle);
			}
		}

		/// <summary>
		/// This method retrieves the process XmlElement from which the node originates.
		/// </summary>
		/// <param name="nodeElement">The node XmlElement from which to retrieve the process element.</param>
		/// <returns>The XmlElement of the process.</returns>
		public XmlElement getNodeOwnerProcess(XmlElement nodeElement)
		{
			if (nodeElement != null)
			{
				// Nodes and edges are expected two levels below their process, as
				// process/nodes/node or process/edges/edge. Any other nesting returns null rather
				// than a wrong process.
				XmlElement process = (XmlElement)nodeElement.ParentNode.ParentNode;
				if (process != null
					&& process.Name.Equals("process"))
				{
					return process;
				}
			}
			return null;
		}

		public XmlElement getDataFieldOwnerProcess(XmlElement nodeElement)
		{
			if (nodeElement != null)
			{
				// Uses the same two-level rule as getNodeOwnerProcess: the element must sit in a
				// list directly under a process element.
				XmlElement process = (XmlElement)nodeElement.ParentNode.ParentNode;
				if (process != null
					&& process.Name.Equals("process"))
				{
					return process;
				}
			}
			return null;
		}

		/// <summary>
		/// This method retrieves the process XmlElement from which the edge originates.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the process element.</param>
		/// <returns>The XmlElement of the process.</returns>
		public XmlElement getEdgeOwnerProcess(XmlElement edgeElement)
		{
			if (edgeElement != null)
			{
				// Edges must sit directly under process/edges; otherwise null is returned.
				XmlElement process = (XmlElement)edgeElement.ParentNode.ParentNode;
				if (process != null
					&& process.Name.Equals("process"))
				{
					return process;
				}
			}
			return null;
		}

		/// <summary>
		/// This method takes an edge XmlElement and retrieves the edge's isOutput property
		/// if it is set or false otherwise.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the isOuput property</param>
		/// <returns>The boolean isOutput.</returns>
		public bool getEdgeIsOutput(XmlElement edgeElement)
		{
			// A null edge, or one without the attribute, counts as not being an output.
			return edgeElement != null
				&& XmlHelper.getAttributeValue(edgeElement, "isoutput", false);
		}
		/// <summary>
		/// This method sets an edge XmlElement's isOutput property.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement in which to set the isOutput property.</param>
		/// <param name="isOutput">The boolean to store as an attribute in the edge element.</param>
		public void setEdgeIsOutput(XmlElement edgeElement, bool isOutput)
		{
			if (edgeElement != null)
			{
				XmlHelper.setAttributeValue(edgeElement, "isoutput", isOutput);
			}
		}




		/// <summary>
		/// Gets the new Id of the node from which the edge originates.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement.</param>
		/// <returns>The new node Id.</returns>
		public int getEdgeFromID(XmlElement edgeElement)
		{
			// The node is found by the stored fromnode id within the edge's process, and its new
			// numeric id is returned.
			return getNodeNewId(getNode(getEdgeOwnerProcess(edgeElement), getEdgeFromNodeID(edgeElement)));
		}

		/// <summary>
		/// Gets the new Id of the node to which the edge terminates.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement.</param>
		/// <returns>The new node Id.</returns>
		public int getEdgeToID(XmlElement edgeElement)
		{
			return getNodeNewId(getNode(getEdgeOwnerProcess(edgeElement), getEdgeToNodeID(edgeElement)));
		}
		public string getEdgeFromName(XmlElement edgeElement)
		{
			return getNodeName(getNode(getEdgeOwnerProcess(edgeElement), getEdgeFromNodeID(edgeElement)));
		}
		/// <summary>
		/// Gets the name of the node to which the edge terminates.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement.</param>
		/// <returns>The node name.</returns>
		public string getEdgeToName(XmlElement edgeElement)
		{
			return getNodeName(getNode(getEdgeOwnerProcess(edgeElement), getEdgeToNodeID(edgeElement)));
		}

		/// <summary>
		/// This method retrieves the edge starting x position.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the xpos.</param>
		/// <returns>The edge starting xpos.</returns>
		public double getEdgeXStartPos(XmlElement edgeElement)
		{
			if (edgeElement != null)
			{
				// A missing attribute reads as 0, the same as a null edge.
				return XmlHelper.getAttributeValue(edgeElement, "xstartpos", 0.00);
			}
			return 0;
		}

		/// <summary>
		/// This method configures the edge starting x position.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement in which to configura the starting xpos.</param>
		/// <param name="xstartPos">The starting xpos value.</param>
		public void setEdgeXStartPos(XmlElement edgeElement, double xstartPos)
		{
			if (edgeElement != null)
			{
				XmlHelper.setAttributeValue(edgeElement, "xstartpos", xstartPos);
			}
		}


		/// <summary>
		/// This method retrieves the edge starting y position.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the ypos.</param>
		/// <returns>The edge starting ypos.</returns>
		public double getEdgeYStartPos(XmlElement edgeElement)
		{
			if (edgeElement != null)
			{
				return XmlHelper.getAttributeValue(edgeElement, "ystartpos", 0.00);
			}
			return 0;
		}

		/// <summary>
		/// This method configures the edge starting y position.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement in which to configura the starting ypos.</param>
		/// <param name="ystartPos">The starting ypos value.</param>
		public void setEdgeYStartPos(XmlElement edgeElement, double ystartPos)
		{
			if (edgeElement != null)
			{
				XmlHelper.setAttributeValue(edgeElement, "ystartpos", ystartPos);
			}
		}

		/// <summary>
		/// This method retrieves the edge ending x position.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the xpos.</param>
		/// <returns>The edge ending xpos.</returns>
		public double getEdgeXEndPos(XmlElement edgeElement)
		{
			if (edgeElement != null)
			{
				return XmlHelper.getAttributeValue(edgeElement, "xendpos", 0.00);
			}
			return 0;
		}

		/// <summary>
		/// This method configures the edge ending x position.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement in which to configura the ending xpos.</param>
		/// <param name="xendPos">The ending xpos value.</param>
		public void setEdgeXEndPos(XmlElement edgeElement, double xendPos)
		{
			if (edgeElement != null)
			{
				XmlHelper.setAttributeValue(edgeElement, "xendpos", xendPos);
			}
		}


		/// <summary>
		/// This method retrieves the edge ending y position.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement from which to retrieve the ypos.</param>
		/// <returns>The edge ending ypos.</returns>
		public double getEdgeYEndPos(XmlElement edgeElement)
		{
			if (edgeElement != null)
			{
				return XmlHelper.getAttributeValue(edgeElement, "yendpos", 0.00);
			}
			return 0;
		}

		/// <summary>
		/// This method configures the edge ending y position.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement in which to configura the ending ypos.</param>
		/// <param name="yendPos">The ending ypos value.</param>
		public void setEdgeYEndPos(XmlElement edgeElement, double yendPos)
		{
			if (edgeElement != null)
			{
				XmlHelper.setAttributeValue(edgeElement, "yendpos", yendPos);
			}
		}

		/// <summary>
		/// Converts the edge starting x position to pixels.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement.</param>
		/// <returns>The x pixel position of the edge starting position.</returns>
		public int getEdgeXPixelStart(XmlElement edgeElement)
		{
			if (edgeElement != null)
			{
				// Units are scaled to pixels and truncated toward zero; for example, 1.5 units at
				// 96 pixels per unit gives 144, and 0.99 units at 1 pixel per unit gives 0.
				return (int)(getEdgeXStartPos(edgeElement) * conversionData.PixelsPerUnitX);
			}
			return 0;
		}

		/// <summary>
		/// Sets the edge starting x position from a pixel position.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement.</param>
		/// <param name="xpixelStart">The x pixel position of the edge starting position.</param>
		public void setEdgeXPixelStart(XmlElement edgeElement, int xpixelStart)
		{
			if (edgeElement != null)
			{
				// The reverse conversion divides the pixel value by pixels per unit, so a pixel
				// value read and written back can drift by up to one pixel because of the
				// truncation when reading.
				setEdgeXStartPos(edgeElement, xpixelStart / conversionData.PixelsPerUnitX);
			}
		}

		/// <summary>
		/// Converts the edge starting y position to pixels.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement.</param>
		/// <returns>The y pixel position of the edge starting position.</returns>
		public int getEdgeYPixelStart(XmlElement edgeElement)
		{
			if (edgeElement != null)
			{
				// Units are scaled to pixels using the vertical factor, which may differ from the
				// horizontal one, and truncated toward zero.
				return (int)(getEdgeYStartPos(edgeElement) * conversionData.PixelsPerUnitY);
			}
			return 0;
		}

		/// <summary>
		/// Sets the edge starting y position from a pixel position.
		/// </summary>
		/// <param name="edgeElement">The edge XmlElement.</param>
		/// <param name="ypixelStart">The y pixel position of the edge starting position.</param>
		public void setEdgeYPixelStart(XmlElement edgeElement, int ypixelStart)
		{
			if (edgeElement != null)
			{
				// The vertical pixels-per-unit factor is used here, not the horizontal one.
				setEdgeYStartPos(edgeElement, ypixelStart / conversionData.PixelsPerUnitY);
			}
		}

	}
}
