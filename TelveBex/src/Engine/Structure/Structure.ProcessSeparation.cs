using System;
using System.Xml;

using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Partner.Shapes;
using System.Collections;
using TelveBex.Reporting.HTML;
using TelveBex.Engine.Context;

namespace TelveBex.Engine.Structure
{
	/// <summary>
	/// Encapsulates an XML Veltevia document and offers functions to access XML methods
	/// </summary>
	// =========================================================================================
	public partial class Structure
	{
        #region Methods
		
		// functions for document structuring
		// -------------------------------------------------------------------
		// separates mass connected in processElement into several processes 
		// (returns ArrayList with XmlElement references to process elements)
		public ArrayList separateConnectedIntoProcesses(XmlElement processElement)
		{
			//my workelements if mass is not connectet
			XmlElement newProcessElement;

			// Keyed by container id; cleared for each mass, so it holds only the pools and lanes
			// of the nodes in the current mass.
			Hashtable containers = new Hashtable();

			// copy process element to be for temporary own use
			XmlElement processListElement = copyProcessElement(processElement);

			//the list with all processes when we end this function
			ArrayList processes = new ArrayList();

			//all Nodes of the processElement
			ArrayList allNodesList = new ArrayList();
			// Nodes are taken from a private copy, so the recursive search below can consume its
			// list without touching the live document.
			XmlNodeList processNodesList = getNodes(processListElement);

			if(processNodesList != null && processNodesList.Count > 0)
			{
				foreach(XmlElement nodeElement in processNodesList)
				{
					string TempNodeName = getNodeName(nodeElement);
					allNodesList.Add(nodeElement);
				}
			}

			//list to work with when i search all not connected process elements
			ArrayList remainingElementsList = new ArrayList();

			//current node element (will be deleted from list in functions that call recursive btw)
			XmlElement currentNodeElement;

			//help to set the mass always mark notconnected only once
			bool markMassIsDone = false;

			try
			{
				// Each pass takes the first unvisited node and lets getConnectedMass remove every
				// node it reaches, so the loop ends once all nodes are consumed.
				while(allNodesList != null && allNodesList.Count > 0)
				{	
					// Reset per mass; within one pass the flag only guards the container block
					// below.
					markMassIsDone = false;
					remainingElementsList = new ArrayList();
					currentNodeElement = (XmlElement)allNodesList[0];
					containers.Clear();

					// A false result means the start node was filtered out, not exported, or had
					// no edges; such a node is dropped from the list and forms no process.
					if(getConnectedMass(currentNodeElement, allNodesList , remainingElementsList))
					{
						// A mass that yields nothing becomes no process.
						if(remainingElementsList.Count > 0)
						{
							newProcessElement = copyProcessElement(processListElement);
							//when the process with the connected nodes is established add it to the processList
							//get a unique ID number for ne process package
							if(vendorContext.CK_ExportSeparateFilePerProcess.BooleanValue)
							{
								// With one file per process, each new process needs its own
								// package id; otherwise the copied id of the source is kept.
								string defaultIDName = velteviaContext.GetUniqueID.ToString();	
								setProcessPackageID(newProcessElement, defaultIDName);
							}
								
							//remove all the nodes that may already be in the copied processElement 
							//(just created would the other XML, if task is cancelled)
							removeAllNodes(newProcessElement);
						

							//become frendly! and put all the masses nodes into its new element
							foreach(XmlElement massNode in remainingElementsList)
							{
								//take the current node element of the list work on it and add it to the new process element
								addNodeElement(newProcessElement, massNode);

								//Question is it necessary to have this double code right here?
								//get the containers to add all the pools they belong to so we know if we have to work
								//with the pool data (extendedData) from the node later
								XmlNodeList ndl = massNode.SelectNodes("./containers/container");

								//(object)reference prevents ==null from calling overriden == operator
								if((object)ndl != null)
								{
									foreach(XmlNode cur in ndl)
									{
										// Nodes with an empty or absent id attribute all share the
										// key string.Empty, so only the first of them is recorded.
										string sid = XmlHelper.getAttributeValue(cur, "id", string.Empty);
										if(!containers.ContainsKey(sid))
										{
											containers.Add(sid, cur);
										}
									}//end inner foreach (for containers)
								}//end if a container exists
							}//all masses added to processElement

							//each mass needs to be marked only one time
							if(!markMassIsDone)
							{
								markMassIsDone = true;

								bool poolExtendedTreated = false;
						
								//now we need to know if we have lanes or pools that containes the new process are there
								//the same as in makeLargestConnected function so take the copy from there
								foreach(XmlElement curNode in getNodes(processElement))
								{
									// The return value is discarded; the call has no use here
									// beyond debugging.
									getNodeName(curNode);	//just to see the name while debugging

									// Only unconnected containers and standalone nodes from the
									// original process are candidates; connected nodes are already
									// in their mass.
									if(getNodeIsContainer(curNode) || getNodeIsStandAlone(curNode))
									{
										if(!isNodeConnected(curNode))
										{
											// One matching pool group per candidate is enough;
											// both branches below break after the first match.
											foreach(string key in containers.Keys)
											{
												//curPool is a node from the process file
												XmlNode curPool = (XmlNode)containers[key];

												//the above function could be funny at this point cause we havent had added all nodes a time
												//-> think about searching only for the pool and the node and allow them to
												//not be connected cause we search similar-> Lane1 -> Lane1
												if(XmlHelper.areTheseTwoNodes_InTheSamePoolGroup(curPool, curNode))
												{
													//this is a requested lane or pool
													//add it to the export
													addNodeElement(newProcessElement, curNode);

													//if its a Pool the extendet data of the pool belongs to the process (is so for the Owner of the process
													//the lane mayhave other ownerships of course which will be transfered into the equal export node
													//we can not file this regarding to the process attribute if we do not only check on the process attribute
													//but also on our produced process_ID attribute.

													if(XmlHelper.getAttributeValue(curNode, "BPMNType", string.Empty) == "Pool")
													{
														// The inherited extended data is removed once,
														// before the first pool, so later pools do not wipe
														// what an earlier pool transferred.
														if(!poolExtendedTreated)
														{
															//remove the extended part from the current process_element
															removeAllExtended(newProcessElement);
															poolExtendedTreated = true;
														}
													
														//may be nothing to do here
														TransferExtendedDataFromPoolNodeToProcess(newProcessElement, curNode);
														// A node is added only once even if it shares a pool
														// group with several containers of the mass.
														break;
													}
													else
													{
														break;
													}
												}//pool found for node
											}//search all pools
										}//if node is not connected
									}//if node is container or node is standalone
								}//search all nodes to add their pools as well for this process	
							}//mark mass is done
									
							//if curNeighbours.Count = 0 then the current process element is copied as a whole, then delete it
							if(processes.Count == 0)
							{
							    // The original process is removed from the document only once,
							    // when the first new process is created; later masses must not
							    // remove it again.
							    removeProcessElement(processElement);
							}
							//put it into a new processElement since we have networks that have no connection
							//possible conectets are standalones and container
							addProcessElement(newProcessElement);
							//register the current process in the list
							processes.Add(newProcessElement);
					
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure aborts the whole split and returns null instead of a partial list;
				// callers must check for null.
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				return null;
			}
			// Empty when the process has no nodes or no node has connections.
			return processes;
		}

		/// <summary>
		/// Moves the pool's extended element into the process; an existing extended element in the
		/// process is kept, and the pool's copy is discarded.
		/// </summary>
		private void TransferExtendedDataFromPoolNodeToProcess(XmlNode processElement, XmlNode nodeElement)
		{
			//get relevant owner data
			XmlNode pool_Extended = nodeElement.SelectSingleNode("extended");

			//if their is no pool_Extended there nothing to do here
			if(pool_Extended != null)
			{				
				//if there is already a extended node in the process_Node 
				//we have to delete the node (the child befor put in the pool_Node)
				XmlNode process_Extended = (XmlNode)processElement.SelectSingleNode("extended");
				// The process keeps the first pool's data; later pools only lose theirs.
				if(process_Extended == null)
				{
					processElement.PrependChild(pool_Extended.Clone());
				}

				//at least we need to remove the extended part of the pool from the pool (maybe its not connected and then it does not need an extended)
				nodeElement.RemoveChild(pool_Extended);			
			}
		}

		// functions for document structuring
		// -------------------------------------------------------------------
		// searches the biggest mass of connected nodes in processElement 
		// and deletes all edges and nodes that are not directly connected to the
		// biggest number of connected nodes
		public XmlElement makeLargestConnected(XmlElement processElement)
		{
			// Keeps the largest connected mass and reports all other masses as not connected.
			bool bConnected = false;
			XmlElement testElement = copyProcessElement(processElement);
			XmlElement cureturnElement = null;

			ArrayList allNodesList = new ArrayList();
			XmlNodeList nodes = getNodes(testElement);
			if(nodes != null)
			{
				foreach(XmlElement nodeElement in nodes)
				{
					allNodesList.Add(nodeElement);
				}
			}

			ArrayList remainingElementsList = new ArrayList();
			// Starts as an empty list, so any connected mass with at least one node replaces it on
			// the first pass.
			ArrayList curConnectedMass = remainingElementsList;

			XmlElement currentNodeElement;

			try
			{
				while(allNodesList != null && allNodesList.Count > 0)
				{	
					remainingElementsList = new ArrayList();
					currentNodeElement = (XmlElement)allNodesList[0];

					bConnected = getConnectedMass(currentNodeElement, allNodesList, remainingElementsList);
					// A strictly larger count is needed; on a tie the mass found first wins and
					// the later one is reported.
					if(remainingElementsList != null && allNodesList != null && remainingElementsList.Count > curConnectedMass.Count && bConnected != false)
					{
						// The previous leader is reported once it is beaten, so every non-winning
						// mass is reported exactly once.
						markNotConnected(curConnectedMass);
						curConnectedMass = remainingElementsList;
					}
					else
					{
						markNotConnected(remainingElementsList);
					}
				}
			
				//copy it from testelement to processelement
				if(curConnectedMass.Count > 0)
				{
					removeAllNodes(testElement);
					foreach(XmlElement curConnectedNode in curConnectedMass)
					{
						addNodeElement(testElement, curConnectedNode);
					}
					removeProcessElement(processElement);

					addProcessElement(testElement);
					cureturnElement = testElement;
				}
				else if(curConnectedMass.Count <= 0)
				{
					//  if nothing could be connected just return an empty process
					//  this might happen if the starting node is alone
					removeAllNodes(testElement);
					removeProcessElement(processElement);
					addProcessElement(testElement);
					cureturnElement = testElement;
				}
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				return null;
			}

			// Containers and standalone nodes are re-added even though they are not part of the
			// kept mass, so pools and lanes survive.
			if(cureturnElement != null)
			{
				// copy not connected containers und standalone nodes
				foreach(XmlElement curNodeElement in getNodes(processElement))
				{
					if(getNodeIsContainer(curNodeElement) || getNodeIsStandAlone(curNodeElement))
					{
						if(!isNodeConnected(curNodeElement))
						{
							addNodeElement(cureturnElement, curNodeElement);
						}
					}
				}
			}

			return cureturnElement;
		}

		/// <summary>
		/// Reports every node of the mass and each of its edges as outside the main mass; does
		/// nothing without an export report.
		/// </summary>
		private void markNotConnected(ArrayList largestMass)
		{
			if(_exportReport != null)
			{
				XmlNodeList innerEdges;
				foreach(XmlElement outerElement in largestMass)
				{
					_exportReport.AddNodeNotConnected(getNodeName(outerElement), getNodeOriginalName(outerElement),  GUILanguage.Instance.GetMessageString("msgNodeNotBelMass"));												
					innerEdges = getEdges(outerElement);
					if(innerEdges != null)
					{
						foreach(XmlElement edgeElement in innerEdges)
						{
							_exportReport.AddNodeNotConnected(getNodeName(edgeElement), getNodeOriginalName(edgeElement),  enumMessageSeverity.Information, GUILanguage.Instance.GetMessageString("msgConNotBelMass"));												
						}
					}
				}
			}
		}

		// searches a mass of connected nodes recursively
		private bool getConnectedMass(XmlElement currentNode, ArrayList poolProcessList, ArrayList massProcessList)
		{

			if(currentNode == null || poolProcessList == null || poolProcessList.Count == 0)
			{
				return false;
			}

			// Already visited or never in the list; this check stops the recursion on cycles.
			if(!poolProcessList.Contains(currentNode))
			{
				return false;
			}

			try
			{
				//remove current Node from the list that contains all nodes and has parts removed by the Recursive methode
				poolProcessList.Remove(currentNode);

				if(massProcessList.Contains(currentNode) || !getNodeShouldExport(currentNode))
					return false;

				massProcessList.Add(currentNode);

				// Nodes without edges are reported as unconnected and left out of any mass,
				// although they were added to it just above.
				XmlNodeList currentEdges = getEdges(currentNode);

				//is there are no edges it needs to be a container or a standalone (block, note or link)
				if (currentEdges == null || currentEdges.Count <= 0)
				{
                    //we only have a plain undirected graph here
                    //for BPMN we need this information in the Export Report
					if(_exportReport != null)
					{
						string docName = getNodeName(currentNode);
						string nodeText = this.getNodeText(currentNode);												
						_exportReport.AddNodeNotConnected(docName, nodeText, enumMessageSeverity.Warning, GUILanguage.Instance.GetMessageString("msgNodesNotCon"));
					}
					return false;
				}	

				//look at each edge to find connected element
				ArrayList connectedNeighbours = new ArrayList();
				XmlElement edgeElement;

				foreach(XmlElement currentEdgeElement in currentEdges)
				{
					if(currentEdgeElement != null)
					{
						// Edges are followed in both directions, so the mass is the undirected
						// connected component.
						if(isOutputEdge(currentNode, currentEdgeElement))
						{
							//follow the path of the edge
							edgeElement = getEdgeToNode(currentEdgeElement);
						}
						else
						{
							//path of edge is against the path arrow so get it in the other direction
							edgeElement = getEdgeFromNode(currentEdgeElement);
						}
					
						if(edgeElement != null)
						{
							// Edges not marked for export do not link nodes, and each neighbour is
							// visited once per node.
							if(getNodeShouldExport(currentEdgeElement) && !connectedNeighbours.Contains(edgeElement))
							{
								connectedNeighbours.Add(edgeElement);
							}
						}
					}
				}//loop through edges of currentNode

				//now we have a list of all connectet neighbouring element
				if (connectedNeighbours == null || connectedNeighbours.Count == 0)
				{
					//out own edge reference here we are end of recusion
					//current nodeElement has no connections to other nodenodeElements of the collection
					return true;
				}

				foreach(XmlElement connectedNeighbour in connectedNeighbours)
				{
					// The return value is ignored; rejected neighbours simply end that branch.
					getConnectedMass(connectedNeighbour, poolProcessList, massProcessList);
				}	


				return true;
			}
			catch (VelteviaException z)
			{
				z.TraceError();
				// Rethrowing the caught object resets its stack trace; the error is traced first.
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}
		}

		// add a Lane or Pool to all BPMNType nodes
		// -------------------------------------------------------------------
		//adds all protocoll information for what Container belongs to a node
		public bool AddToEachShape_itsContainers()
		{
            //check if all the error handling concerning to file read and write is done here for all upcoming method

            bool bResult = false;

            try
            {
                bResult = false;
                // Must run before merging same-named pools and lanes, which expects the container
                // data on each node.
                bResult = IDSheetShapes.AddToEachShape_aListOfContainersItBelongsTo(document);
                return bResult;
            }
            catch (VelteviaException z)
            {
                z.TraceError();
                throw z;
            }
            catch (Exception ex)
            {
                VelteviaException z = new VelteviaException(ex);
                z.ProcessError();
                throw z;
            }
		}

        //adds all protocoll information for one Container of a process
        public bool AddToEachShape_itsContainers_ofTheCurrentProcess(XmlElement curProcess)
        {
            //check if all the error handling concerning to file read and write is done here for all upcoming method

            bool bResult = false;

            try
            {
                bResult = false;
                bResult = IDSheetShapes.AddToEachShape_itsContainers_ofTheCurrentProcess(curProcess);
                return bResult;
            }
            catch (VelteviaException z)
            {
                z.TraceError();
                throw z;
            }
            catch (Exception ex)
            {
                VelteviaException z = new VelteviaException(ex);
                z.ProcessError();
                throw z;
            }
        }

		// merges all pools and lanes with the same name
		public bool structureMergeSameNamePoolsLanes()
		{
			bool bResult = false;

            try
            {
                //merge all pools and lanes with the same name
                //this fuction assumes that the BPMNTypes are already added for each node
                bResult = IDSheetShapes.mergeSameNamePoolsLanes(document.DocumentElement);
                return bResult;
            }
            catch (VelteviaException z)
            {
                z.TraceError();
                throw z;
            }
            catch (Exception ex)
            {
                VelteviaException z = new VelteviaException(ex);
                z.ProcessError();
                throw z;
            }
		}

        // adds a default pool and lane to processes that lack them
        // returns true if a pool or lane was added
        public bool structureAddDefaultPool_andLane(int uniqueID_1, int uniqueID_2)
        {
            return structureAddDefaultPool_andLane(uniqueID_1, uniqueID_2, false);
        }
        /// <summary>
        /// Walks every process of the document; the result is true if a pool or lane was added to
        /// any of them.
        /// </summary>
        public bool structureAddDefaultPool_andLane(int uniqueID_1, int uniqueID_2, bool oneProcessPerPool)
        {
            bool bResult = false;
            int iState = 0;

            XmlNodeList process_list;

            try
            {
                process_list = getProcesses();

                foreach ( XmlElement process_element in process_list )
                {
                    // Each state value is tested on its own below: 1 means a pool was added, 2 a
                    // lane, 3 both.
                    iState = IDSheetShapes.addDefaultPool_andLane(process_element, uniqueID_1, uniqueID_2, oneProcessPerPool);
                    // ids that went to one process's default pool or lane are not given to the next
                    if (iState != 0) { uniqueID_1 = velteviaContext.GetUniqueID; uniqueID_2 = velteviaContext.GetUniqueID; }

                    //Add to Protocoll
                    if (_exportReport != null)
                    {
                        // The non-short-circuit | is harmless here because both sides are plain
                        // int comparisons.
                        if (iState == 1 | iState == 3)//1 is pool add is not null is pool add no problem with null cause of short circui
                        {
                            // Without an export report, additions still happen but the method
                            // returns false.
                            _exportReport.AddNodeAdded("Default Pool", "Default Pool", GUILanguage.Instance.GetMessageString("msgNodePoolAdd"));
                            _exportReport.TotalContainers = _exportReport.TotalContainers + 1;
                            bResult = true;
                        }

                        if (iState == 2 | iState == 3)//2 is lane add is not null is lane add no problem with null cause of short circui
                        {
                            _exportReport.AddNodeAdded("Default Lane", "Default Lane", GUILanguage.Instance.GetMessageString("msgNodeLaneAdd"));
                            _exportReport.TotalContainers = _exportReport.TotalContainers + 1;
                            bResult = true;
                        }
                    }
                }

                return bResult;
            }
            catch (VelteviaException z)
            {
                z.TraceError();
                throw z;
            }
            catch (Exception ex)
            {
                VelteviaException z = new VelteviaException(ex);
                z.ProcessError();
                throw z;
            }
        }

		// functions for document structuring
		// -------------------------------------------------------------------
		// set sets the coordinates of the nodes to the origin of the output format
		// the html output has its origin in the upper left corner
		// origin is different in other output formats

		// sets an elements' origin in the lower left hand corner of the output window
		//
		public void setNodeOriginLowerLeftCoords(XmlElement nodeElement, double ExpansionFactor)
		{
			// Example: center x 2.0 units, factor 1.5, 96 pixels per unit gives round(288) = 288
			// pixels. Every value is clamped at 0, so shapes partly off the page are pinned to the
			// edge.
			try
			{
				setNodeXPixelCenterPos(nodeElement, (int)(System.Math.Round((ExpansionFactor * getNodeXCenterPos(nodeElement))*conversionData.PixelsPerUnitX)));
				if (this.getNodeXPixelCenterPos(nodeElement) < 0) setNodeXPixelCenterPos(nodeElement,0);
				setNodeYPixelCenterPos(nodeElement, (int)(System.Math.Round((ExpansionFactor * getNodeYCenterPos(nodeElement))*conversionData.PixelsPerUnitY)));
				if (this.getNodeYPixelCenterPos(nodeElement) < 0) setNodeYPixelCenterPos(nodeElement,0);
				// The corner comes from the already clamped center, so center and corner can both
				// end up at 0.
				setNodeXPixelCornerPos(nodeElement,(getNodeXPixelCenterPos(nodeElement)) - (getNodePixelWidth(nodeElement)/2));
				if (this.getNodeXPixelCornerPos(nodeElement) < 0) setNodeXPixelCornerPos(nodeElement,0);
				setNodeYPixelCornerPos(nodeElement,(getNodeYPixelCenterPos(nodeElement)) - (getNodePixelHeight(nodeElement)/2));
				if (this.getNodeYPixelCornerPos(nodeElement) < 0) setNodeYPixelCornerPos(nodeElement,0);
			}
			catch (VelteviaException z)
			{
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}
		}
		// sets an elements' origin in the upper left hand corner of the output window		
		// 
		public void setNodeOriginUpperLeftCoords(XmlElement nodeElement, double ExpansionFactor)
		{
			try
			{
				setNodeXPixelCenterPos(nodeElement, (int)(System.Math.Round((ExpansionFactor * getNodeXCenterPos(nodeElement))*conversionData.PixelsPerUnitX)));
				if (this.getNodeXPixelCenterPos(nodeElement) < 0) setNodeXPixelCenterPos(nodeElement,0);
				// Y is flipped against the sheet height for a top-left origin. Example: sheet 11,
				// center y 3, factor 1, 96 px per unit gives 768. The factor scales the flipped
				// distance, not the raw y.
				setNodeYPixelCenterPos(nodeElement, (int)(System.Math.Round(ExpansionFactor*(((conversionData.SheetHeight)-getNodeYCenterPos(nodeElement)) * conversionData.PixelsPerUnitY))));
				if (this.getNodeYPixelCenterPos(nodeElement) < 0) setNodeYPixelCenterPos(nodeElement,0);
				setNodeXPixelCornerPos(nodeElement,(getNodeXPixelCenterPos(nodeElement)) - (getNodePixelWidth(nodeElement)/2));
				if (this.getNodeXPixelCornerPos(nodeElement) < 0) setNodeXPixelCornerPos(nodeElement,0);
				setNodeYPixelCornerPos(nodeElement,(getNodeYPixelCenterPos(nodeElement)) - (getNodePixelHeight(nodeElement)/2));
				if (this.getNodeYPixelCornerPos(nodeElement) < 0) setNodeYPixelCornerPos(nodeElement,0);
			}
			catch (VelteviaException z)
			{
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}
		}
		public void setEdgeOriginLowerLeftCoords(XmlElement edgeElement, double ExpansionFactor)
		{
			try
			{
				// Same conversion as for nodes, applied to both end points; each coordinate is
				// clamped at 0 on its own.
				setEdgeXPixelStart(edgeElement, (int)(System.Math.Round((ExpansionFactor * getEdgeXStartPos(edgeElement))*conversionData.PixelsPerUnitX)));
				if (this.getEdgeXPixelStart(edgeElement) < 0) setEdgeXPixelStart(edgeElement,0);
				setEdgeYPixelStart(edgeElement, (int)(System.Math.Round((ExpansionFactor * getEdgeYStartPos(edgeElement))*conversionData.PixelsPerUnitY)));
				if (this.getEdgeYPixelStart(edgeElement) < 0) setEdgeYPixelStart(edgeElement,0);
				setEdgeXPixelEnd(edgeElement, (int)(System.Math.Round((ExpansionFactor * getEdgeXEndPos(edgeElement))*conversionData.PixelsPerUnitX)));
				if (this.getEdgeXPixelEnd(edgeElement) < 0) setEdgeXPixelEnd(edgeElement,0);
				setEdgeYPixelEnd(edgeElement, (int)(System.Math.Round((ExpansionFactor * getEdgeYEndPos(edgeElement))*conversionData.PixelsPerUnitY)));
				if (this.getEdgeYPixelEnd(edgeElement) < 0) setEdgeYPixelEnd(edgeElement,0);
			}
			catch (VelteviaException z)
			{
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}

		}

		public void setEdgeOriginUpperLeftCoords(XmlElement edgeElement, double ExpansionFactor)
		{
			try
			{
				setEdgeXPixelStart(edgeElement, (int)(System.Math.Round((ExpansionFactor * getEdgeXStartPos(edgeElement))*conversionData.PixelsPerUnitX)));
				if (this.getEdgeXPixelStart(edgeElement) < 0) setEdgeXPixelStart(edgeElement,0);
				// Flipped like the node y; the order of multiplication differs from the node
				// version but gives the same product.
				setEdgeYPixelStart(edgeElement, (int)(System.Math.Round((ExpansionFactor * ((conversionData.SheetHeight)-getEdgeYStartPos(edgeElement)))*conversionData.PixelsPerUnitY)));
				if (this.getEdgeYPixelStart(edgeElement) < 0) setEdgeYPixelStart(edgeElement,0);
				setEdgeXPixelEnd(edgeElement, (int)(System.Math.Round((ExpansionFactor * getEdgeXEndPos(edgeElement))*conversionData.PixelsPerUnitX)));
				if (this.getEdgeXPixelEnd(edgeElement) < 0) setEdgeXPixelEnd(edgeElement,0);
				setEdgeYPixelEnd(edgeElement, (int)(System.Math.Round((ExpansionFactor * ((conversionData.SheetHeight)-getEdgeYEndPos(edgeElement)))*conversionData.PixelsPerUnitY)));
				if (this.getEdgeYPixelEnd(edgeElement) < 0) setEdgeYPixelEnd(edgeElement,0);

			}
			catch (VelteviaException z)
			{
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}
		}

		/// <summary>
		/// Any origin other than exactly "UpperLeft" is treated as lower left; the comparison is
		/// case-sensitive.
		/// </summary>
		public void setCorners(XmlElement processElement, string SheetOrigin, decimal ExpansionFactor)
		{			
			// ExpansionFactor muss evaluiert werden!
			double myExpansionFactor = Convert.ToDouble(ExpansionFactor);
			try
			{
				XmlElement nodeElement;
				// The true argument is passed through to getNodes.
				XmlNodeList allNodes = getNodes(processElement, true);
				if(allNodes != null)
				{
					foreach(XmlElement collEntry in allNodes)
					{
						if(SheetOrigin != "UpperLeft")
						{							
							nodeElement = collEntry;
							setNodeOriginLowerLeftCoords(nodeElement, myExpansionFactor);
						}
						else
						{
							nodeElement = collEntry;
							setNodeOriginUpperLeftCoords(nodeElement, myExpansionFactor);
						}
					}
				}

			}
			catch (VelteviaException z)
			{
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}		
		}

		public void setEndPoints(XmlElement processElement, string Origin, decimal ExpansionFactor)
		{
			// ExpansionFactor muss evaluiert werden!
			double myExpansionFactor = Convert.ToDouble(ExpansionFactor);
			try
			{
				XmlNodeList collEdges = getEdgesList(processElement, true);
				if(collEdges != null)
				{
					XmlElement edgeElement;
					foreach(XmlElement collEntry in collEdges)
					{
						// Edges not marked for export keep their old pixel values.
						if (getNodeShouldExport(collEntry)==true)
						{
							// The opposite test from setCorners, with the same effect: only the
							// exact string "UpperLeft" selects the top-left conversion.
							if(Origin == "UpperLeft")
							{
								edgeElement = collEntry;
								setEdgeOriginUpperLeftCoords(edgeElement, myExpansionFactor);
							}
							else
							{
								edgeElement = collEntry;
								this.setEdgeOriginLowerLeftCoords(edgeElement, myExpansionFactor);
							}
						}
					}
				}
			}
			catch (VelteviaException z)
			{
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}		
		}

		// returns the Location and Size of the shape described by nodeElement
		//
		public static structLocationAndSize getLocationAndSizeFromNode(XmlElement nodeElement)
		{
			structLocationAndSize area;
			// A temporary instance is created only to reach the instance getters; it depends on no
			// document state.
			Structure stru = new Structure();

			try
			{			
				double dHeight = stru.getNodeHeight(nodeElement);
				double dWidth = stru.getNodeWidth(nodeElement);
				double dXCenter;
				double dYCenter;

				// The original center is preferred; the current center is used only if either
				// original value cannot be read.
				if ( !(stru.getNodeXOriginalCenterPos(nodeElement, out dXCenter))
					|| !(stru.getNodeYOriginalCenterPos(nodeElement, out dYCenter)))
				{//his is just a safety net caused by the code above since the Origins should be set up right a time
					dXCenter = stru.getNodeXCenterPos(nodeElement);
					dYCenter = stru.getNodeYCenterPos(nodeElement);
				}

				area.dWidth = dWidth;
				area.dHeight = dHeight;
				area.dXCenter = dXCenter;
				area.dYCenter = dYCenter;

				return area;
			}
			catch (VelteviaException z)
			{				
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}
		}
		
		// returns the Location and Size of the sum of both area shapes of the nodes put in the call
		//
		public static structLocationAndSize getSumOriginalAreaOfTwoNodes(XmlNode nodeFirst, XmlNode nodeSecond)
		{
			try
			{	
				structLocationAndSize areaFirst	= getLocationAndSizeFromNode((XmlElement)nodeFirst);
				structLocationAndSize areaSecond = getLocationAndSizeFromNode((XmlElement)nodeSecond);
				return getSumTwoAreas(areaFirst,areaSecond);
			}
			catch (VelteviaException z)
			{				
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}
		}	

		// returns the Location and Size of the sum of both area shapes of the node and area put in the call
		//
		public static structLocationAndSize getSumOriginalAreaOfTwoNodes(XmlNode nodeFirst, structLocationAndSize areaSecond)
		{
			try
			{	
				structLocationAndSize areaFirst	= getLocationAndSizeFromNode((XmlElement)nodeFirst);
				return getSumTwoAreas(areaFirst,areaSecond);
			}
			catch (VelteviaException z)
			{				
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}
		}

		// the function used by the others to compute the sum
		//
		public static structLocationAndSize getSumTwoAreas(structLocationAndSize areaFirst, structLocationAndSize areaSecond)
		{
			try
			{	
				structLocationAndSize areaUnion;			

				structCoordinates areaFirstCoords;			
				structCoordinates areaSecondCoords;			
				structCoordinates areaUnionCoords;		
			
				areaFirstCoords = areaFirst.GetCoordinates();
				areaSecondCoords = areaSecond.GetCoordinates();

				// Bounding box of both areas. Example: boxes (0,0)-(2,1) and (1,-1)-(3,0.5) give
				// (0,-1)-(3,1).
				areaUnionCoords.dBottomLeftX = System.Math.Min(areaFirstCoords.dBottomLeftX, areaSecondCoords.dBottomLeftX);
				areaUnionCoords.dBottomLeftY = System.Math.Min(areaFirstCoords.dBottomLeftY, areaSecondCoords.dBottomLeftY);
				areaUnionCoords.dTopRightX = System.Math.Max(areaFirstCoords.dTopRightX, areaSecondCoords.dTopRightX);
				areaUnionCoords.dTopRightY = System.Math.Max(areaFirstCoords.dTopRightY, areaSecondCoords.dTopRightY);
			
				areaUnion = areaUnionCoords.GetLocationAndSize();
			
				return areaUnion;
			}
			catch (VelteviaException z)
			{				
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}
		}

		/// <summary>
		/// Grows the box by dSpace on every side, then adds another 0.25 units on one side: on the
		/// left for wider-than-tall areas, on the top otherwise. Square areas count as vertical.
		/// </summary>
		public static structLocationAndSize getContainerAreaIncrised(structLocationAndSize areaContainer, double dSpace)
		{
            double insetAdjustment = 0.25;
			structCoordinates areaContainerCoordsResult;

			try
			{
				//its debatable whether the caller should increax the area or the callee
				areaContainerCoordsResult = areaContainer.GetCoordinates();//we want it in out units
				areaContainerCoordsResult.dBottomLeftX = areaContainerCoordsResult.dBottomLeftX - dSpace;
				areaContainerCoordsResult.dBottomLeftY = areaContainerCoordsResult.dBottomLeftY - dSpace;
				areaContainerCoordsResult.dTopRightX = areaContainerCoordsResult.dTopRightX + dSpace;
				areaContainerCoordsResult.dTopRightY = areaContainerCoordsResult.dTopRightY + dSpace;

                //lets treat uniformal aspect as vertical for now
                if (areaContainer.dWidth > areaContainer.dHeight)
                {
                    //a horizontal walking lane
                    areaContainerCoordsResult.dBottomLeftX = areaContainerCoordsResult.dBottomLeftX - insetAdjustment;
                }
                else
                {
                    areaContainerCoordsResult.dTopRightY = areaContainerCoordsResult.dTopRightY + insetAdjustment;
                }

				return areaContainerCoordsResult.GetLocationAndSize();//converts to the real area
			}
			catch (VelteviaException z)
			{				
				z.TraceError();
				throw z;
			}
			catch (Exception ex)
			{
				VelteviaException z = new VelteviaException(ex);
				z.ProcessError();
				throw z;
			}
		}

		// functions for coordinate conversion (translation of coordinates)
		// -------------------------------------------------------------------
		public int getOriginX(XmlElement nodeElement)
		{
			return this.getOriginX(nodeElement, "Center", "UpperLeft");
		}
		public int getOriginX(XmlElement nodeElement, string shapeOrigin)
		{
			return this.getOriginX(nodeElement, shapeOrigin, "UpperLeft");
		}
		/// <summary>
		/// The pageOrigin argument is ignored; upper left and lower left both give the left edge,
		/// and unknown origins fall back to the center.
		/// </summary>
		public int getOriginX(XmlElement nodeElement, string shapeOrigin, string pageOrigin)
		{
			int nodeCenterX = getNodeXPixelCenterPos(nodeElement);

			if ( (shapeOrigin.Equals("Center")) || (shapeOrigin.Equals("center")) )
			{
				return nodeCenterX;
			}

			int nodeWidth = getNodePixelWidth(nodeElement);

			if ( (shapeOrigin.Equals("UpperLeft")) || (shapeOrigin.Equals("upperleft")) )
			{
				// Integer division. Example: center 101, width 51 gives 101 - 25 = 76.
				return nodeCenterX - nodeWidth / 2;
			}

			if ( (shapeOrigin.Equals("LowwerLeft")) || (shapeOrigin.Equals("lowwerleft"))
				|| (shapeOrigin.Equals("LowerLeft")) || (shapeOrigin.Equals("lowerleft")) )
			{
				return nodeCenterX - nodeWidth / 2;
			}

			return nodeCenterX;
		}

		public int getOriginY(XmlElement nodeElement)
		{
			return this.getOriginY(nodeElement, "Center", "UpperLeft");
		}
		public int getOriginY(XmlElement nodeElement, string shapeOrigin)
		{
			return this.getOriginY(nodeElement, shapeOrigin, "UpperLeft");
		}
		/// <summary>
		/// The sheet height is computed but never used, and pageOrigin is ignored too. The y axis
		/// grows downwards here: lower left adds half the height and upper left subtracts it.
		/// </summary>
		public int getOriginY(XmlElement nodeElement, string shapeOrigin, string pageOrigin)
		{			
			int nodeCenterY = getNodeYPixelCenterPos(nodeElement);
			int sheetHeight = (int)(System.Math.Round(conversionData.SheetHeight * conversionData.PixelsPerUnitY));

			// add the offset for upper left shape origin
			// (upper left is the default for the html coord system)
			if ( (shapeOrigin.Equals("Center")) || (shapeOrigin.Equals("center")) )
			{
				return nodeCenterY;
			}

			int nodeHeight = getNodePixelHeight(nodeElement);

			if ( (shapeOrigin.Equals("LowerLeft")) || (shapeOrigin.Equals("lowerleft")) )
			{
				return nodeCenterY + nodeHeight/2;
			}
			if ( (shapeOrigin.Equals("UpperLeft")) || (shapeOrigin.Equals("upperleft")) )
			{
				return nodeCenterY - nodeHeight/2;
			}

			return nodeCenterY;
		}

		/// <summary>
		/// The reverse of getOriginX. Matching is case-insensitive, and unknown origins are taken
		/// as the center.
		/// </summary>
		public static int ComputeCenterXByShapeOrigin(int iOriginX, int iWidth, string shapeOrigin)
		{
			if ( (shapeOrigin.ToLower().Equals("center")) )
			{
				return iOriginX;
			}
			else if ( (shapeOrigin.ToLower().Equals("upperleft")) )
			{
				return iOriginX + iWidth / 2;
			}
			else if ( (shapeOrigin.ToLower().Equals("lowwerleft")) || (shapeOrigin.ToLower().Equals("lowerleft")) )
			{
				return iOriginX + iWidth / 2;
			}
			
			return iOriginX;
		}

		/// <summary>
		/// The reverse of getOriginY: lower left moves up by half the height and upper left moves
		/// down by half.
		/// </summary>
		public static int ComputeCenterYByShapeOrigin(int iOriginY, int iHeight, string shapeOrigin)
		{
			if ( (shapeOrigin.ToLower().Equals("center")) )
			{
				return iOriginY;
			}
			else if ( (shapeOrigin.ToLower().Equals("lowerleft")) )
			{
				return iOriginY - iHeight / 2;
			}
			else if ( (shapeOrigin.ToLower().Equals("upperleft")) )
			{
				return iOriginY + iHeight / 2;
			}
			
			return iOriginY;
		}

		// model translation functions
		// -------------------------------------------------------------------
		// translates the upper left corner of nodeElement [dx,dy] Pixels
		public void translateNodeCoords(XmlElement nodeElement, int dx, int dy, bool invertdx, bool invertdy)
		{
			double center_x = 0;
			double center_y = 0;
			double dcenter_x = 0;
			double dcenter_y = 0;

			if(dx != 0)
			{
				center_x = this.getNodeXCenterPos(nodeElement);
				// Integer divided by double gives a double. Example: dx 48 at 96 px per unit moves
				// the center by 0.5 units.
				dcenter_x = dx/conversionData.PixelsPerUnitX;
				setNodeXCenterPos(nodeElement, (dcenter_x+(invertdx? -center_x: center_x)));//ternary operator
			}
			if(dy != 0)
			{
				center_y = this.getNodeYCenterPos(nodeElement);
				dcenter_y = dy/conversionData.PixelsPerUnitY;
				setNodeYCenterPos(nodeElement, (dcenter_y+(invertdy? -center_y: center_y)));//ternary operator
			}
		}

		// translates the point edge coordinates of an edge/arrow element [dx,dy]
		public void translateEdgeCoords(XmlElement edgeElement, int dx, int dy, 
			bool invertdx, bool invertdy)
		{
			if(dx != 0)
			{
				setEdgeXPixelStart(edgeElement, (dx+(invertdx? -getEdgeXPixelStart(edgeElement): getEdgeXPixelStart(edgeElement))));//if
				setEdgeXPixelEnd(edgeElement, (dx+(invertdx? -getEdgeXPixelEnd(edgeElement): getEdgeXPixelEnd(edgeElement))));//if
			}
			if(dy != 0)
			{
				setEdgeYPixelStart(edgeElement, (dy+(invertdy? -getEdgeYPixelStart(edgeElement): getEdgeYPixelStart(edgeElement))));//if
				setEdgeYPixelEnd(edgeElement, (dy+(invertdy? -getEdgeYPixelEnd(edgeElement): getEdgeYPixelEnd(edgeElement))));//if
			}
		}
		#endregion
	}//CLS
}//NS
