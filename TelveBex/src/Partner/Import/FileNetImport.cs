/*
 * Reads an XPDL-style workflow export into the shared Structure model by overriding the read steps
 * of FileImportBase, with an extra "fn" extension namespace registered for its custom elements.
 * Control runs from readFile to readPackage and readProcesses, then to readProcess for each
 * WorkflowProcess. readProcess reads the pools and their lanes, then the top-level activities and
 * transitions, then each ActivitySet as a subprocess, and finally hands back to the base. readNode
 * fills m_currentNodeElement from an activity's name, graphics, join, instruction expressions,
 * extended attributes and data mappings, and readEdge fills m_currentEdgeElement from a
 * transition. Most methods trace and rethrow a VelteviaException, and wrap any other exception in
 * a new one after calling ProcessError on it.
 */
#region Using Directives

using System;
using System.IO;
using System.Xml;
using System.Diagnostics;

using TelveBex.Utility;
using TelveBex.Engine.Structure;

#endregion

namespace TelveBex.Partner.Import
{
	/// <summary>
	/// The class FileNetImport.
	/// </summary>
	public class FileNetImport : FileImportBase
	{
		/// <summary>
		/// Namespace prefix placed before every step of the XPath expressions built here.
		/// readPools, getLaneList and readPoolGraphicsInfo remove it with Replace when the element
		/// has no namespace, so "./pf:Lanes/pf:Lane" becomes "./Lanes/Lane".
		/// </summary>
		private const string	PREFIX					= "pf:";
		/// <summary>
		/// Id of the ActivitySet that readProcessFromActivitySets is reading, cleared after each
		/// set. readNodeAttributes copies it onto start nodes read inside that set.
		/// </summary>
		private	string			_sActivitySetID			= string.Empty;

		#region Class Constructor		
		public FileNetImport(Structure structure) : base(structure)
		{
			// The shape helper is built over the same structure that the base was given, so both
			// work on one model.
			m_importShapes				= new TelveBex.Partner.Shapes.ShapeBase(m_structure) ;

			// Absolute paths for the top-level activities and transitions, e.g.
			// "./pf:WorkflowProcesses/pf:WorkflowProcess/pf:Activities/pf:Activity", and likewise
			// ".../pf:Transitions/pf:Transition".
			m_activitiesFullPath		= "./" +PREFIX + @"WorkflowProcesses/" + PREFIX + @"WorkflowProcess/" + PREFIX + @"Activities/" + PREFIX + @"Activity" ;
			m_transitionsFullPath		= "./" +PREFIX + @"WorkflowProcesses/" + PREFIX + @"WorkflowProcess/" + PREFIX + @"Transitions/" + PREFIX + @"Transition" ;
		}
		#endregion

		#region ReadFile
		protected override bool readFile()
		{
			// The extension prefix has to be in m_xmlNamespaceMgr before the base read begins,
			// because every "./fn:..." query in this class resolves its prefix through that
			// manager.
			m_xmlNamespaceMgr.AddNamespace("fn",  "http://www.filenet.com/ns/fnpe/2005/07/pe/schema/XPDLExtensions");

			try
			{
				return base.readFile() ;
			}
			catch(VelteviaException e)
			{
				// A VelteviaException is already in the project's form, so it is only traced and
				// passed on unchanged.
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				// Any other exception is wrapped, so callers of this method only see
				// VelteviaException, and ProcessError runs on the wrapper before it is thrown.
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		#endregion

		#region ReadPackage
		protected override void readPackage()
		{
			try
			{
				// The package-level name comes from the root element's Name attribute and is empty
				// when that attribute is absent.
				m_structure.setProcessesName(XmlHelper.getAttributeValue(m_xmlInputDocument.DocumentElement, "Name",	string.Empty)) ;

				XmlNode		descrNode = m_xmlInputDocument.DocumentElement.SelectSingleNode("./" + PREFIX + @"PackageHeader/" + PREFIX + @"Description", m_xmlNamespaceMgr) ;

				// The PackageHeader description is optional. Without it, the structure's package
				// description is not set here.
				if (descrNode != null)
				{
					m_structure.setProcessesDescription(XmlHelper.getTextValue(descrNode)) ;
				}

				base.readPackage() ;
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		#endregion

		#region ReadProcesses
		protected override void readProcesses()
		{
			try
			{
				// The base pass runs first, then every WorkflowProcess under the root is read
				// through the overload that takes this XPath.
				base.readProcesses() ;

				readProcesses("./" + PREFIX + @"WorkflowProcesses/" + PREFIX + @"WorkflowProcess") ;
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		#endregion

		#region ReadProcess
		protected override void readProcess(XmlElement processNode)
		{
			try
			{
				// m_currentProcess must already point at the structure element for this process;
				// every setter here and in the helpers writes through it.
				m_structure.setProcessName(m_currentProcess, XmlHelper.getAttributeValue(processNode, "Name", string.Empty)) ;

				XmlNode		node = processNode.SelectSingleNode("./" + PREFIX + "ProcessHeader/" + PREFIX + "Description", m_xmlNamespaceMgr) ;

				if (node != null)
				{
					m_structure.setProcessDescription(m_currentProcess, XmlHelper.getTextValue(node, string.Empty)) ;
				}

				// Pools are matched by this process's Id attribute. If Id is missing, the empty
				// string is substituted into the pool query, which then matches only Pool elements
				// whose Process attribute is empty.
				readPools(processNode, XmlHelper.getAttributeValue(processNode, "Id", string.Empty)) ;

				// Pools are read first, then the top-level activities and transitions, then the
				// activity sets, and the base's own process step runs last.
				readProcess(processNode, "./" + PREFIX + @"Activities/" + PREFIX + @"Activity", "./" + PREFIX + @"Transitions/" + PREFIX + "Transition") ;

				readProcessFromActivitySets(processNode) ;

				base.readProcess(processNode) ;
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		#endregion

		#region ReadPools
		protected override void readPools(XmlElement processNode, string sProcessID)
		{
			// The "~^~" marker is replaced by the process id, so for id "P1" the query becomes
			// "./pf:Pools/pf:Pool[@Process='P1']".
			string	poolExpr = @"./" + PREFIX + @"Pools/" + PREFIX + @"Pool[@Process='~^~']" ;
			poolExpr = poolExpr.Replace("~^~", sProcessID) ;

			try
			{
				// When the root has no namespace, the prefix is stripped:
				// "./Pools/Pool[@Process='P1']".
				if (m_xmlInputDocument.DocumentElement.NamespaceURI.Length == 0)
				{
					poolExpr = poolExpr.Replace(PREFIX, string.Empty) ;
				}

				// The path starts at Pools directly below the root element, so the query runs from
				// DocumentElement rather than from processNode.
				XmlNodeList		poolElemList = m_xmlInputDocument.DocumentElement.SelectNodes(poolExpr, m_xmlNamespaceMgr);

				readPoolList(poolElemList) ;			
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}		
		#endregion

		#region GetLaneList
        protected override XmlNodeList getLaneList(XmlElement poolElem)
		{
			// Same prefix rule as readPools: the query is "./pf:Lanes/pf:Lane", or "./Lanes/Lane"
			// when the root has no namespace.
			string		expr = m_xmlInputDocument.DocumentElement.NamespaceURI.Length == 0 ? (@"./" + PREFIX + @"Lanes/" + PREFIX + @"Lane").Replace(PREFIX, string.Empty) : @"./" + PREFIX + @"Lanes/" + PREFIX + @"Lane";

			try
			{
				// SelectNodes returns an empty list, not null, for a pool without lanes, so
				// callers can loop over it directly.
				XmlNodeList   list	= poolElem.SelectNodes(expr, m_xmlNamespaceMgr);
				return list ;
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		#endregion
		#region ReadPool
		protected override void readPool(XmlElement poolNode, XmlElement poolElement, string sBPMNType)
		{
			// The pool's Id is read as an integer with 0 as default, while activity and transition
			// ids stay strings.
			m_structure.setNodeNewId(poolNode,							XmlHelper.getAttributeValue(poolElement, "Id", 0)) ;
			
			// The Name attribute serves as the node's name, original name and display text alike.
			string		strValue	= XmlHelper.getAttributeValue(poolElement, "Name", string.Empty) ;

			m_structure.setNodeName(poolNode,							strValue) ;
			m_structure.setNodeOriginalName(poolNode,					strValue) ;
			m_structure.setNodeShouldExport(poolNode,					true) ;
			m_structure.setNodeText(poolNode,							strValue) ;

			m_structure.setNodeBPMNType(poolNode,						sBPMNType) ;
			// The BPMN type is set before readPoolGraphicsInfo runs, because that method reads it
			// back to choose between Pool and Lane shapes.
			m_structure.setNodeIsContainer(poolNode,					true) ;

			readPoolGraphicsInfo(poolNode, poolElement);

			base.readPool(poolNode, poolElement, sBPMNType) ;
		}
		#endregion

		#region ReadPoolGraphicsInfo
		/// <summary>
		/// Copies a pool's or lane's NodeGraphicsInfo onto poolNode: page, stencil and master shape
		/// names, pixel size, colours, fonts, mapped name and centre position. A custom stencil is
		/// turned into a plain Pool or Lane shape, and a "Functional band" shape takes its size
		/// from its holder.
		/// </summary>
		private void readPoolGraphicsInfo(XmlElement poolNode, XmlElement poolElement)
		{
			try
			{
				// The prefix is kept only when poolElement itself is in a namespace.
				string	expr = poolElement.NamespaceURI.Length > 0 ? @"./" + PREFIX + @"NodeGraphicsInfos/" + PREFIX + @"NodeGraphicsInfo" : (@"./" + PREFIX + @"NodeGraphicsInfos/" + PREFIX + @"NodeGraphicsInfo").Replace(PREFIX, string.Empty);
			
				XmlNode		node	= poolElement.SelectSingleNode(expr, m_xmlNamespaceMgr) ;

				// Without a NodeGraphicsInfo element, this method sets nothing on the node.
				if (node != null)
				{
					string		stencil				= "" ;
					string		masterShape			= string.Empty ;
					string		universalMasterName	= string.Empty ;
					string		masterUniqueID		= string.Empty ;

					bool		bSwimlaneInfoFound	= false ;
					bool		bSwimlaneHorizontal	= false ;
					double		dSwimlaneSize		= 0.0 ;
					double		dSwimlaneInset		= 0.0 ;

					// page
					string		page				= XmlHelper.getAttributeValue(node, "Page", string.Empty);

					m_structure.setNodePage(poolNode, page) ;

					// Check if custom stencil
					XmlNode		GraphicInfoExtElement ;

					// stencil
					GraphicInfoExtElement		= node.SelectSingleNode("./" + PREFIX + @"ExtendedAttributes/" + PREFIX + @"ExtendedAttribute[@Name='Visio Stencil Name']", m_xmlNamespaceMgr);
				    // Each of the four extended attributes is optional. A missing one leaves its
				    // variable at the empty default set above.
				    if (GraphicInfoExtElement != null) 
					    stencil					= XmlHelper.getAttributeValue(GraphicInfoExtElement, "Value", string.Empty);

					// A pool without a stencil attribute, or with an empty one, is treated as
					// using STENCIL_BPMN.
					if (stencil.Length == 0)
						stencil					= STENCIL_BPMN ;

					// masterShape
					GraphicInfoExtElement		= node.SelectSingleNode("./" + PREFIX + @"ExtendedAttributes/" + PREFIX + @"ExtendedAttribute[@Name='Visio Master Name']", m_xmlNamespaceMgr);
					if (GraphicInfoExtElement != null) 
						masterShape				= XmlHelper.getAttributeValue(GraphicInfoExtElement, "Value", string.Empty);

					// universalMasterName
					XmlNode		overrideElement	= node.SelectSingleNode("./" + PREFIX + @"ExtendedAttributes/" + PREFIX + @"ExtendedAttribute[@Name='Visio Universal Master Name']", m_xmlNamespaceMgr);
					if (overrideElement != null) 
						universalMasterName		= XmlHelper.getAttributeValue(overrideElement, "Value", string.Empty);

					// masterUniqueID
					XmlNode		masterElement	= node.SelectSingleNode("./" + PREFIX + @"ExtendedAttributes/" + PREFIX + @"ExtendedAttribute[@Name='Visio Master UniqueID']", m_xmlNamespaceMgr);

					if (masterElement != null) 
						masterUniqueID			= XmlHelper.getAttributeValue(masterElement, "Value", string.Empty) ;

					// check override for swimlane
					if (stencil.Equals(STENCIL_BPMN) == false)
					{
						// For a custom stencil, the universal master name with its ID number
						// removed is kept as the original shape, and the stencil is switched to
						// STENCIL_BPMN.
						string	strShapeNameOnly	= TelveBex.Utility.Utilities.remove_VisioIDNumber_from_ShapeName(universalMasterName);

						m_structure.setNodeOriginalShape(poolNode, strShapeNameOnly) ;

						stencil						= STENCIL_BPMN ;

						// Safe to assume override == functional band and
						// it is belong to an Lane node. The functional
						// band, if any, will reside along the edge of
						// the lane node.
						if (universalMasterName.Length > 0 && strShapeNameOnly.Equals("Functional band"))
						{
							bSwimlaneInfoFound	= true ;
							
							// Only a "Functional band" shape takes its orientation and size from
							// the holder of _currentPoolElement on the same page. These values
							// drive the swimlane sizing below.
							m_structure.getParentHolderDimension(_currentPoolElement, page, out bSwimlaneHorizontal, out dSwimlaneSize, out dSwimlaneInset) ;
						}

						// Clear the custom stencil and stencil ID...
						masterUniqueID		= string.Empty ;
						// Clearing all three master values means a custom-stencil pool always
						// falls through to the Pool/Lane default names further down.
						universalMasterName	= string.Empty ;
						masterShape			= string.Empty ;
					}

					// The stencil attribute is written only when the chosen stencil is non-empty.
					if (stencil.Length > 0)
						XmlHelper.setAttributeValue(poolNode, "stencil", stencil);
				
					// Width and Height are read as integers here. They drive the
					// horizontal/vertical choice below.
					int		w = XmlHelper.getAttributeValue(node, "Width", 0) ;
					int		h = XmlHelper.getAttributeValue(node, "Height", 0) ;
					
					m_structure.setNodePixelWidth(poolNode,				w);
					m_structure.setNodePixelHeight(poolNode,			h);

					// Special case for swimlanes that are contained within other swimlanes...
					if (bSwimlaneInfoFound && dSwimlaneSize > 0.0)
					{
						// A horizontal swimlane gets the holder size as its width, a vertical one
						// as its height. A size of 0 leaves both unchanged.
						if (bSwimlaneHorizontal)
						{
							m_structure.setNodeWidth(poolNode,			dSwimlaneSize) ;
						}
						else
						{
							m_structure.setNodeHeight(poolNode,			dSwimlaneSize) ;
						}
					}

					// Lets feed from masterUniqueID derived information if available...
					if (masterUniqueID.Length > 0 && stencil.Length > 0)
					{
						string	refMasterShape, refUniversalMasterName ;

						// Names found through the unique-ID lookup replace the attribute values
						// only when they are non-empty.
						if (CheckMasterShapeByUniqueID(stencil, masterUniqueID, out refMasterShape, out refUniversalMasterName))
						{
							if (refMasterShape.Length > 0)
								masterShape			= refMasterShape ;

							if (refUniversalMasterName.Length > 0)
								universalMasterName	= refUniversalMasterName ;
						}

						// The unique ID is stored on the node whether or not the lookup succeeded.
						m_structure.setNodeMasterUniqueID(poolNode, masterUniqueID) ;
					}
					
                    // If either master name is missing, both are set from the shape and its
                    // orientation. A Pool of 800 by 200 becomes "Pool (Horizontal)"; a square one
                    // becomes "Pool (Vertical)", since only a strictly greater width counts as
                    // horizontal.
                    if (masterShape.Length == 0 || universalMasterName.Length == 0)
					{
                        // Uses the BPMN type that readPool set just before calling this method.
                        if(Structure.getNodeBPMNType(poolNode).Equals("Pool"))
                        {
                            string shaMasterShape = w > h ? "Pool (Horizontal)" : "Pool (Vertical)";
                            universalMasterName = shaMasterShape;
                            masterShape = shaMasterShape;
                        }
                        else
                        {
                            string shaMasterShape = w > h ? "Lane (Horizontal)" : "Lane (Vertical)";
                            universalMasterName = shaMasterShape;
                            masterShape = shaMasterShape;
                        }
					}
					else
					{
						// When both names were supplied, they are kept, with their ID numbers
						// removed.
						masterShape				= TelveBex.Utility.Utilities.remove_VisioIDNumber_from_ShapeName(masterShape) ;
						universalMasterName		= TelveBex.Utility.Utilities.remove_VisioIDNumber_from_ShapeName(universalMasterName) ;
					}
			
					// The shape attribute takes the universal name, not the master name.
					XmlHelper.setAttributeValue(poolNode, "universalname", universalMasterName);
					XmlHelper.setAttributeValue(poolNode, "mastername", masterShape);
					XmlHelper.setAttributeValue(poolNode, "shape", universalMasterName);

					m_structure.setNodeShouldExport(poolNode,			true);

					// Page and pixel size are written again, now read as double and truncated
					// toward zero, so a Width of 120.7 ends up as 120. These are the values left
					// on the node.
					m_structure.setNodePage(poolNode,					XmlHelper.getAttributeValue(node, "Page", string.Empty));
					m_structure.setNodePixelHeight(poolNode,			(int) XmlHelper.getAttributeValue(node, "Height", 0.0));
					m_structure.setNodePixelWidth(poolNode,				(int) XmlHelper.getAttributeValue(node, "Width", 0.0));
					m_structure.setNodeBorderColor(poolNode,			XmlHelper.getAttributeValue(node, "BorderColor", System.Drawing.Color.Empty));
					m_structure.setNodeFillForeground(poolNode,			XmlHelper.getAttributeValue(node, "FillColor", System.Drawing.Color.Empty));
					
					string		strValue				= XmlHelper.getAttributeValue(node, "VelteviaMappedName", string.Empty);

					// With no mapped-name attribute, the node gets the fixed mapped name "(Package
					// Information)".
					if (strValue.Length == 0)
						strValue						= "(Package Information)" ;

					m_structure.setNodeMappedName(poolNode,				strValue);
					m_structure.setNodeFontName(poolNode,				XmlHelper.getAttributeValue(node, "FontName", string.Empty));
					m_structure.setNodeFontStyle(poolNode,				XmlHelper.getAttributeValue(node, "FontStyle", string.Empty));
					m_structure.setNodeFontSize(poolNode,				XmlHelper.getAttributeValue(node, "FontSize", string.Empty));
					m_structure.setNodeFontColor(poolNode,				XmlHelper.getAttributeValue(node, "FontColor", string.Empty));
		
					// Coordinates follow the same prefix rule, keyed on the NodeGraphicsInfo
					// element's own namespace.
					expr = node.NamespaceURI.Length > 0 ? @"./" + PREFIX + @"Coordinates" : (@"./" + PREFIX + @"Coordinates").Replace(PREFIX, string.Empty);
			
					XmlNode		cordnode							= node.SelectSingleNode(expr, m_xmlNamespaceMgr) ;

					if (cordnode != null)
					{
						// The stored coordinate and the node's width or height are turned into a
						// centre position according to VendorContext.ShapeOrigin. Without a
						// Coordinates element, no centre is set.
						int		x									= Structure.ComputeCenterXByShapeOrigin((int) XmlHelper.getAttributeValue(cordnode, "XCoordinate", 0.0), (int) XmlHelper.getAttributeValue(node, "Width", 0.0), VendorContext.ShapeOrigin) ;
						
						m_structure.setNodeXPixelCenterPos(poolNode,		x);

						int		y									= Structure.ComputeCenterYByShapeOrigin((int) XmlHelper.getAttributeValue(cordnode, "YCoordinate", 0.0), (int) XmlHelper.getAttributeValue(node, "Height", 0.0), VendorContext.ShapeOrigin) ;
						
						m_structure.setNodeYPixelCenterPos(poolNode,		y);
					}
				}
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		#endregion

		#region ReadProcessFromActivitySets
		/// <summary>
		/// Reads each ActivitySet of a process as its own subprocess, using the same relative
		/// activity and transition paths as the top-level read.
		/// </summary>
		protected void readProcessFromActivitySets(XmlElement processNode)
		{
			try
			{
				// A process without an ActivitySets element is left alone, and m_currentSubProcess
				// is not touched.
				XmlNode		sets = processNode.SelectSingleNode("./" + PREFIX + @"ActivitySets", m_xmlNamespaceMgr);	

				if (sets != null)
				{
					foreach (XmlElement activityElem in sets.SelectNodes("./" + PREFIX + @"ActivitySet", m_xmlNamespaceMgr))
					{
						// Publishing the set's Id before its activities are read lets
						// readNodeAttributes tag the set's start node with it.
						_sActivitySetID			= XmlHelper.getAttributeValue(activityElem, "Id", string.Empty) ;

						// Each set gets a fresh subprocess element under the current process. It
						// stays current while that set's activities and transitions are read.
						m_currentSubProcess		= m_structure.createAndAddSubProcessElement(m_currentProcess);

						readProcess(activityElem, "./" + PREFIX + @"Activities/" + PREFIX + @"Activity", "./" + PREFIX + @"Transitions/" + PREFIX + "Transition") ;

						// Cleared after each set, so start nodes of the next set or of later reads
						// do not inherit this Id.
						_sActivitySetID			= string.Empty ;
					}

					// Resetting to null after the loop sends any later node reads back to the
					// process level.
					m_currentSubProcess			= null ;
				}
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		#endregion

		#region ReadNode
		protected override void readNode(XmlElement nodeNode)
		{
			try
			{
				// The activity Id is kept as a string. readEdge later uses it to resolve a
				// transition's From and To through getNodeByNewId.
				m_structure.setNodeNewId(m_currentNodeElement,						XmlHelper.getAttributeValue(nodeNode, "Id", string.Empty)) ;

				string											strValue			= XmlHelper.getAttributeValue(nodeNode, "Name", string.Empty) ;

				m_structure.setNodeName(m_currentNodeElement,						strValue) ;
				m_structure.setNodeOriginalName(m_currentNodeElement,				strValue) ;

				string											strText				= XmlHelper.getAttributeValue(nodeNode, "Text", string.Empty) ;

				// Text falls back to Name. An activity named "Approve" with no Text attribute gets
				// the text "Approve".
				if (strText.Length == 0)
					strText											= strValue ;

				m_structure.setNodeText(m_currentNodeElement,						strText) ;
				
				// The mapped name comes from the step markers in the fn extension elements, not
				// from Name. It is passed to readNodeAttributes to recognise start nodes.
				string											sName				= getNodeName(nodeNode);

				m_structure.setNodeMappedName(m_currentNodeElement,					sName);
				// The BPMN type is cleared for every activity.
				m_structure.setNodeBPMNType(m_currentNodeElement,					string.Empty) ;
				
				// Graphics, attributes, inout mappings and in mappings are read in that order, and
				// the base's node step runs last.
				readNodeGraphicsInfo(nodeNode) ;
				readNodeAttributes(nodeNode, strValue, sName);
				readNodeActualParameters(nodeNode);
				readExtendedNodeParameters(nodeNode);

				base.readNode(nodeNode) ;
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}

		/// <summary>
		/// Writes the activity's join type, description, deadline, activity-set link, step flags,
		/// instruction expressions and service settings as extended data on m_currentNodeElement.
		/// Each value is stored with a display label under the same key.
		/// </summary>
		private void readNodeAttributes(XmlElement nodeNode, string nodeName, string sMappedName)
		{
			try
			{
				// step attribute
				XmlElement						step				= (XmlElement) nodeNode.SelectSingleNode("./" + PREFIX + @"TransitionRestrictions/" + PREFIX + @"TransitionRestriction/" + PREFIX + @"Join", m_xmlNamespaceMgr);
				if (step != null) 
				{
					// JoinType is true only for Type "AND". A Join element without Type defaults
					// to "XOR", which gives false.
					m_structure.setExtendedDataValueBooleanByXmlTargetNode(m_currentNodeElement,		"JoinType",				XmlHelper.getAttributeValue(step, "Type", "XOR").Equals( "AND"));
					m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"JoinType",				"Collector Step");
				}

				// addition description info
				XmlElement						extraInfo			= (XmlElement) nodeNode.SelectSingleNode("./" + PREFIX + @"Description", m_xmlNamespaceMgr);
				if (extraInfo != null) 
				{
					// The same description text is stored under two keys, "Description" and
					// "BPMNDescription".
					m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"Description",			XmlHelper.getTextValue(extraInfo));
					m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"Description",			"Description");

					m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"BPMNDescription",		XmlHelper.getTextValue(extraInfo));
					m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"BPMNDescription",		"BPMNDescription");
				}

				XmlElement						deadLine			= (XmlElement) nodeNode.SelectSingleNode("./" + PREFIX + @"Deadline/" + PREFIX + @"DeadlineDuration", m_xmlNamespaceMgr);
				if (deadLine != null) 
				{
					// The deadline is read as an integer with 0 as default.
					m_structure.setExtendedDataValueIntByXmlTargetNode(m_currentNodeElement,			"DeadlineDuration",		XmlHelper.getTextValue(deadLine, 0));
					m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"DeadlineDuration",		"Complete Within");
				}

				XmlElement						blockActivity		= (XmlElement) nodeNode.SelectSingleNode("./" + PREFIX + "BlockActivity", m_xmlNamespaceMgr);
				if (blockActivity != null) 
				{
					// A BlockActivity names the set it runs, and a start node read inside that set
					// gets the set's own Id, so both can carry the same ActivitySetId value.
					m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"ActivitySetId",		XmlHelper.getAttributeValue(blockActivity, "ActivitySetId", string.Empty));
					m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"ActivitySetId",		"ActivitySetId");
				}
				else if (nodeName.Equals("StartStep") || sMappedName.Equals("LaunchStep"))
				{
					// Outside readProcessFromActivitySets the field is empty, so top-level start
					// nodes get no ActivitySetId.
					if (_sActivitySetID.Length > 0)
					{
						m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,			"ActivitySetId",		_sActivitySetID);
						m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,			"ActivitySetId",		"ActivitySetId");
					}
				}

				XmlElement						instErrorHandle		= (XmlElement) nodeNode.SelectSingleNode("./fn:Step", m_xmlNamespaceMgr);
				if (instErrorHandle != null) 
				{
					// When the attributes are absent, CanReassign and CanViewStatus default to
					// true and CanViewHistory to false.
					m_structure.setExtendedDataValueBooleanByXmlTargetNode(m_currentNodeElement,		"CanReassign",			XmlHelper.getAttributeValue(instErrorHandle, "CanReassign", true));
					m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"CanReassign",			"Reassign");
					
					m_structure.setExtendedDataValueBooleanByXmlTargetNode(m_currentNodeElement,		"CanViewStatus",		XmlHelper.getAttributeValue(instErrorHandle, "CanViewStatus", true));
					m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"CanViewStatus",		"View Status");
					
					m_structure.setExtendedDataValueBooleanByXmlTargetNode(m_currentNodeElement,		"CanViewHistory",		XmlHelper.getAttributeValue(instErrorHandle, "CanViewHistory", false));
					m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"CanViewHistory",		"View History");

					// Reminder is recorded only when the attribute is present, so a missing one is
					// not stored as false.
					if (XmlHelper.hasAttribute(instErrorHandle, "Reminder"))
					{
						m_structure.setExtendedDataValueBooleanByXmlTargetNode(m_currentNodeElement,	"Reminder",				XmlHelper.getAttributeValue(instErrorHandle, "Reminder", false));
						m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,			"Reminder",				"Reminder");
					}
				}
				if (instErrorHandle == null)
				{
					// A CompoundStep is used only for the instruction lookup below. The flags
					// above come only from fn:Step.
					instErrorHandle							= (XmlElement) nodeNode.SelectSingleNode("./fn:CompoundStep", m_xmlNamespaceMgr);
				}

				// SelectNodes returns an empty list rather than null when nothing matches, so the
				// RBInstruction and WFEInstruction fallbacks below run when the list read before
				// them is empty.
				XmlNodeList	instErrorHandleNode					= instErrorHandle == null ? null : instErrorHandle.SelectNodes("./" + PREFIX + @"Instruction/" + PREFIX + @"Expression", m_xmlNamespaceMgr);
				// ReDo is recorded whenever this fallback is reached and the RBInstruction element
				// has the attribute, even if its expression list turns out empty.
				if ((instErrorHandleNode == null || instErrorHandleNode.Count == 0) && instErrorHandle != null) 
				{
					instErrorHandleNode						= instErrorHandle.SelectNodes("./" + PREFIX + @"RBInstruction/" + PREFIX + @"Expression", m_xmlNamespaceMgr);

					if (instErrorHandleNode != null) 
					{
						XmlElement				instruction			= (XmlElement) instErrorHandle.SelectSingleNode("./" + PREFIX + "RBInstruction", m_xmlNamespaceMgr);

						if (instruction != null && XmlHelper.hasAttribute(instruction, "ReDo"))
						{		
							m_structure.setExtendedDataValueBooleanByXmlTargetNode(m_currentNodeElement,	"ReDo",					XmlHelper.getAttributeValue(instruction, "ReDo", false));
							m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,			"ReDo",					"Resume Processing Expression");
						}
					}
				}

				// Same pattern for WFEInstruction: it is tried only while the lists read so far
				// are empty, and its Timeout flag is stored when present.
				if ((instErrorHandleNode == null || instErrorHandleNode.Count == 0) && instErrorHandle != null) 
				{
					instErrorHandleNode						= instErrorHandle.SelectNodes("./" + PREFIX + @"WFEInstruction/" + PREFIX + @"Expression", m_xmlNamespaceMgr);

					if (instErrorHandleNode != null) 
					{
						XmlElement				wfeInstruction		= (XmlElement) instErrorHandle.SelectSingleNode("./" + PREFIX + "WFEInstruction", m_xmlNamespaceMgr);

						if (wfeInstruction != null && XmlHelper.hasAttribute(wfeInstruction, "Timeout"))
						{		
							m_structure.setExtendedDataValueBooleanByXmlTargetNode(m_currentNodeElement,	"Timeout",				XmlHelper.getAttributeValue(wfeInstruction, "Timeout", false));
							m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,			"Timeout",				"Timeout");
						}
					}
				}

				// Expressions are read by position, and the switch keys on the node's Name
				// attribute. An empty Val is skipped but still takes its position, and expressions
				// beyond the handled positions are ignored.
				if (instErrorHandleNode != null && instErrorHandleNode.Count > 0) 
				{
					switch(nodeName) 
					{
						// Position 0 is the timer name expression and position 1 the expiration
						// time.
						case "BeginTimer"  :

							// timer name, required
							for (int i = 0; i < instErrorHandleNode.Count; i++) 
							{
								XmlElement		childElem		= (XmlElement) instErrorHandleNode[i];

								string			data			= XmlHelper.getAttributeValue(childElem, "Val", string.Empty);

								if (data.Equals(string.Empty) == false)
								{
									switch (i)
									{
										case 0:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"TimerNameExpression",	data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"TimerNameExpression",	"Timer Name Expression");
											break;
										case 1:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"ExpirationTime",		data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"ExpirationTime",		"Expiration Time");
											break;
									}
								}
							}

							break;
			
						// Position 0 is the connection alias and position 1 the procedure name.
						// With Vals "" and "p1", only ProcedureName is set, to "p1".
						case "DbExecute"  :

							// connection alias, required
							// procedure name, required
							for (int i = 0; i < instErrorHandleNode.Count; i++) 
							{
								XmlElement		childElem		= (XmlElement) instErrorHandleNode[i];

								string			data			= XmlHelper.getAttributeValue(childElem, "Val", string.Empty);

								if (data.Equals(string.Empty) == false)
								{
									switch (i)
									{
										case 0:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"DatabaseConnectionAlias",	data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"DatabaseConnectionAlias",	"Database Connection Alias");
											break;
										case 1:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"ProcedureName",			data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"ProcedureName",			"Procedure Name");
											break;
									}
								}
							}

							break;
			
						// Only position 0, the delay expression, is read.
						case "Delay"  :

							// delay expression, required
							for (int i = 0; i < instErrorHandleNode.Count; i++) 
							{
								XmlElement		childElem		= (XmlElement) instErrorHandleNode[i];

								string			data			= XmlHelper.getAttributeValue(childElem, "Val", string.Empty);

								if (data.Equals(string.Empty) == false)
								{
									switch (i)
									{
										case 0:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"DelayExpression",			data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"DelayExpression",			"Delay Expression");
											break;
									}
								}
							}

							break;
						
						// EndTimer, ResumeTimer and SuspendTimer all store their first expression
						// under the same TimerNameExpression key.
						case "EndTimer"  :

							// timer name, required
							for (int i = 0; i < instErrorHandleNode.Count; i++) 
							{
								XmlElement		childElem		= (XmlElement) instErrorHandleNode[i];

								string			data			= XmlHelper.getAttributeValue(childElem, "Val", string.Empty);

								if (data.Equals(string.Empty) == false)
								{
									switch (i)
									{
										case 0:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"TimerNameExpression",		data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"TimerNameExpression",		"Timer Name Expression");
											break;
									}
								}
							}
					
							break;
					
						// Position 0 is the event type and position 1 the event message.
						case "Log"  :

							// event type, required
							// event message, required
							for (int i = 0; i < instErrorHandleNode.Count; i++) 
							{
								XmlElement		childElem		= (XmlElement) instErrorHandleNode[i];

								string			data			= XmlHelper.getAttributeValue(childElem, "Val", string.Empty);

								if (data.Equals(string.Empty) == false)
								{
									switch (i)
									{
										case 0:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"EventTypeExpression",		data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"EventTypeExpression",		"Event Type Expression");
											break;
										case 1:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"EventMessageExpression",	data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"EventMessageExpression",	"Event Message Expression");
											break;
									}
								}
							}
				
							break;
						
						case "ResumeTimer"  :

							// timer name, required
							for (int i = 0; i < instErrorHandleNode.Count; i++) 
							{
								XmlElement		childElem		= (XmlElement) instErrorHandleNode[i];

								string			data			= XmlHelper.getAttributeValue(childElem, "Val", string.Empty);

								if (data.Equals(string.Empty) == false)
								{
									switch (i)
									{
										case 0:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"TimerNameExpression",		data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"TimerNameExpression",		"Timer Name Expression");
											break;
									}
								}
							}
		
							break;
						// Only position 0, the return expression, is read.
						case "Return"  :
		
							// return expression, required
							for (int i = 0; i < instErrorHandleNode.Count; i++) 
							{
								XmlElement		childElem		= (XmlElement) instErrorHandleNode[i];

								string			data			= XmlHelper.getAttributeValue(childElem, "Val", string.Empty);

								if (data.Equals(string.Empty) == false)
								{
									switch (i)
									{
										case 0:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"ReturnExpression",			data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"ReturnExpression",			"Return Expression");
											break;
									}
								}
							}
					
							break;
						case "SuspendTimer"  :

							// timer name, required
							for (int i = 0; i < instErrorHandleNode.Count; i++) 
							{
								XmlElement		childElem		= (XmlElement) instErrorHandleNode[i];

								string			data			= XmlHelper.getAttributeValue(childElem, "Val", string.Empty);

								if (data.Equals(string.Empty) == false)
								{
									switch (i)
									{
										case 0:
											m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"TimerNameExpression",		data);
											m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"TimerNameExpression",		"Timer Name Expression");
											break;
									}
								}
							}

							break;
					}

					// application parameters, optional
					if (nodeName.Equals("Invoke")) 
					{
						// Invoke and Receive settings are inside the non-empty-expressions check,
						// so a node without instruction expressions skips them.
						XmlElement		invokeParams		= (XmlElement) nodeNode.SelectSingleNode("./" + PREFIX + @"Implementation/" + PREFIX + @"Task/" + PREFIX + @"TaskService/fn:InvokeParameters", m_xmlNamespaceMgr);
						if (invokeParams != null) 
						{
							// useReliableMessaging is always written, empty when absent. The
							// timeout is written only when the attribute exists.
							m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"useReliableMessaging",	XmlHelper.getAttributeValue(invokeParams, "useReliableMessaging", string.Empty));
							m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"useReliableMessaging",	"Use reliable messaging");

							if (XmlHelper.hasAttribute(invokeParams, "timeout"))
							{
								m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,			"timeout",				XmlHelper.getAttributeValue(invokeParams, "timeout", string.Empty));
								m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,			"timeout",				"Timeout Expression");
							}
						}
					}

					// service parameters, optional
					if (nodeName.Equals("Receive")) 
					{
						// For Receive, timeout and authentication are each stored only when
						// present. Authentication defaults to false if it cannot be read as a
						// boolean.
						XmlElement		receiveParams		= (XmlElement) nodeNode.SelectSingleNode("./" + PREFIX + @"Implementation/" + PREFIX + @"Task/" + PREFIX + @"TaskService/fn:ReceiveParameters", m_xmlNamespaceMgr);
						if (receiveParams != null) 
						{
							if (XmlHelper.hasAttribute(receiveParams, "timeout"))
							{
								m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,			"timeout",				XmlHelper.getAttributeValue(receiveParams, "timeout", string.Empty));
								m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,			"timeout",				"Timeout Expression");
							}

							if (XmlHelper.hasAttribute(receiveParams, "authentication"))
							{
								m_structure.setExtendedDataValueBooleanByXmlTargetNode(m_currentNodeElement,	"authentication",		XmlHelper.getAttributeValue(receiveParams, "authentication", false));
								m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,			"authentication",		"Authentication");
							}
						}

						// The operation name is taken only when the WebServiceOperation element
						// has an OperationName attribute.
						XmlElement		webservice			= (XmlElement) nodeNode.SelectSingleNode("./" + PREFIX + @"Implementation/" + PREFIX + @"Task/" + PREFIX + @"TaskService/" + PREFIX + @"WebServiceOperation", m_xmlNamespaceMgr);
						if (webservice != null && XmlHelper.hasAttribute(webservice, "OperationName"))
						{
							m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,				"OperationName",		XmlHelper.getAttributeValue(webservice, "OperationName", string.Empty));
							m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,				"OperationName",		"Operation");
						}
					}
				}

				// Free-form extended attributes are read after all the fixed keys above.
				readNodeExtendedAttributes(nodeNode) ;
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}

		/// <summary>
		/// Copies each ExtendedAttribute of an activity as extended data, keyed by Name and
		/// labelled by AttrName.
		/// </summary>
		private void readNodeExtendedAttributes(XmlElement nodeNode)
		{
			try
			{
				// extended attributes
				XmlNodeList						extAttrib			= nodeNode.SelectNodes("./" + PREFIX + @"ExtendedAttributes/" + PREFIX + @"ExtendedAttribute", m_xmlNamespaceMgr);
				if (extAttrib != null && extAttrib.Count > 0) 
				{
					for (int i = 0; i < extAttrib.Count; i++) 
					{			
						string				name				= XmlHelper.getAttributeValue(extAttrib[i], "Name", string.Empty) ;
						string				value				= XmlHelper.getAttributeValue(extAttrib[i], "Value", string.Empty) ;
						string				label				= XmlHelper.getAttributeValue(extAttrib[i], "AttrName", string.Empty) ;

						// An entry needs both Name and AttrName; Value may be empty.
						// Name="Priority", AttrName="Priority Level" with no Value stores an empty
						// value labelled "Priority Level".
						if (name.Length > 0 && label.Length > 0)
						{
							m_structure.setExtendedDataValueByXmlTargetNode(m_currentNodeElement,		name,					value);
							m_structure.setExtendedDataNameByXmlTargetNode(m_currentNodeElement,		name,					label);
						}
					}
				}			
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}

		#region ReadNodeGraphicsInfo
		/// <summary>
		/// Copies pixel size, page and centre position from an activity's NodeGraphicsInfo. Unlike
		/// the pool version, it always keeps the prefix in its queries.
		/// </summary>
		private void readNodeGraphicsInfo(XmlElement nodeNode)
		{
			try
			{
				XmlNode	node	= nodeNode.SelectSingleNode("./"+ PREFIX +"NodeGraphicsInfos/"+ PREFIX +"NodeGraphicsInfo", m_xmlNamespaceMgr) ;

				if (node != null)
				{
					// Sizes are read as double and truncated to int, so 99.9 becomes 99.
					m_structure.setNodePixelWidth(m_currentNodeElement,				(int) XmlHelper.getAttributeValue(node, "Width", 0.0));
					m_structure.setNodePixelHeight(m_currentNodeElement,			(int) XmlHelper.getAttributeValue(node, "Height", 0.0));
					m_structure.setNodePage(m_currentNodeElement,					XmlHelper.getAttributeValue(node, "Page", string.Empty));

					XmlNode	pos	= node.SelectSingleNode("./"+ PREFIX +"Coordinates", m_xmlNamespaceMgr) ;

					if (pos != null)
					{
						// The centre is derived from the coordinate and the size by the same
						// ShapeOrigin rule as for pools. Without Coordinates, no position is set.
						int		x					= Structure.ComputeCenterXByShapeOrigin((int) XmlHelper.getAttributeValue(pos, "XCoordinate", 0.0), (int) XmlHelper.getAttributeValue(node, "Width", 0.0), VendorContext.ShapeOrigin) ;					
						m_structure.setNodeXPixelCenterPos(m_currentNodeElement,		x);

						int		y					= Structure.ComputeCenterYByShapeOrigin((int) XmlHelper.getAttributeValue(pos, "YCoordinate", 0.0), (int) XmlHelper.getAttributeValue(node, "Height", 0.0), VendorContext.ShapeOrigin) ;					
						m_structure.setNodeYPixelCenterPos(m_currentNodeElement,		y);
					}
				}
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		#endregion
		#region GetNodeName
		/// <summary>
		/// Maps an activity to a step-kind name. StartActivity="true" wins, then the icon name of a
		/// CompoundStep or Step, then its numeric step type. Anything unmatched gives an empty
		/// string.
		/// </summary>
		private string getNodeName(XmlElement nodeNode)
		{
			try
			{
                // Only the exact text "true" matches; "True" does not.
                if (XmlHelper.getAttributeValue(nodeNode, "StartActivity", string.Empty).Equals("true"))
                {
                    return "LaunchStep";
                }

				// A CompoundStep is preferred over a Step when both exist.
				XmlNode	node	= nodeNode.SelectSingleNode("./fn:CompoundStep", m_xmlNamespaceMgr);
				if (node == null)
				{
					node		= nodeNode.SelectSingleNode("./fn:Step", m_xmlNamespaceMgr);
				}

				if (node != null)
				{
					XmlNode		node2	= node.SelectSingleNode("./"+ PREFIX +"ModelAttributes", m_xmlNamespaceMgr);
					if (node2 != null)
					{
						XmlNode node3	= node2.SelectSingleNode("./"+ PREFIX +"ModelAttribute[@Name='UI_IconName']", m_xmlNamespaceMgr);
						if (node3 != null)
						{
							XmlNode node4	= node3.SelectSingleNode("./"+ PREFIX +"Value", m_xmlNamespaceMgr);
							if (node4 != null) 
							{
								string		data		= XmlHelper.getAttributeValue(node4, "Val", string.Empty);

								// The icon value must split into exactly six parts on '/', and the
								// last one decides. "a/b/c/d/e/delay_step" gives "Delay"; five or
								// seven parts give an empty name.
								string[]	parts		= data.Split(new Char[] {'/'});
								if (parts.Length > 0 && parts.Length == 6) 
								{
									switch(parts[5])
									{
										case "assign_step":				return "Assign";
										case "begin_chkpoint_step":		return "BeginCheckPoint";
										case "begin_timer_step":		return "BeginTimer";
										case "create_wflo_step":		return "Create";
										case "db_execute_step":			return "DbExecute";
										case "delay_step":				return "Delay";
										case "end_all_timers_step":		return "EndAllTimer";
										case "end_chkpoint_step":		return "EndCheckPoint";
										case "end_timer_step":			return "EndTimer";
										case "invoke_step":				return "Invoke";
										case "log_event_step":			return "Log";
										case "receive_step":			return "Receive";
										case "reply_step":				return "Reply";
										case "resume_timer_step":		return "ResumeTimer";
										case "return_step":				return "Return";
										case "rollback_chkpoint_step":	return "RollbackCheckPoint";
										case "suspend_timer_step":		return "SuspendTimer";
										case "terminate_step":			return "TerminateBranch";
										case "terminate_process_step":	return "TerminateProcess";
										case "wait_for_condition_step":	return "WaitForCondition";
									}

								}
							}
						}
						else
						{
							// The numeric step type is consulted only when no UI_IconName
							// attribute exists. An icon name that matches no case returns empty
							// without reaching here.
							node3				= node2.SelectSingleNode("./"+ PREFIX +"ModelAttribute[@Name='UI_StepType']", m_xmlNamespaceMgr);
							if (node3 != null)
							{
								XmlNode			node4				= node3.SelectSingleNode("./" + PREFIX + "Value", m_xmlNamespaceMgr);
								if (node4 != null) 
								{
									// A missing Val reads as 0, which matches no case and falls
									// through to the empty result.
									int			iUIStepType			= XmlHelper.getAttributeValue(node4, "Val", 0);
									
									switch (iUIStepType)
									{
										// WF_STEP_TYPE_SYSTEM
										case 6:		return "System";

										// WF_STEP_TYPE_LAUNCH

										case 1:		return "LaunchStep";

										// WF_STEP_TYPE_COMPONENT

										case 8:		return "Component";

										// WF_STEP_TYPE_GENERAL

										case 2:		return "General";

										// WF_STEP_TYPE_SUBMAP

										case 4:		return "Submap";
									}
								}
							}
						}
					}
				}

				// Empty means no step kind was recognised. readNodeAttributes then only treats the
				// node as a start node if its Name is "StartStep".
				return string.Empty ;
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		#endregion
		
		#endregion

		#region ReadEdge
		protected override void readEdge(XmlElement edgeNode)
		{
			try
			{
				// The transition's Id is stored as a string, like activity Ids.
				m_structure.setNodeNewId(m_currentEdgeElement,				XmlHelper.getAttributeValue(edgeNode, "Id", string.Empty)) ;
							
				// From and To are resolved against the activities already read under
				// m_currentProcess, even while an activity set is being read. An id that is not
				// found leaves that end unset.
				XmlElement		xeFromNode								= m_structure.getNodeByNewId(m_currentProcess, XmlHelper.getAttributeValue(edgeNode, "From", string.Empty)) ;

				if (xeFromNode != null)
				{
					m_structure.setEdgeFromNodeID(m_currentEdgeElement,		m_structure.getNodeID(xeFromNode)) ;
				}

				XmlElement		xeToNode								= m_structure.getNodeByNewId(m_currentProcess, XmlHelper.getAttributeValue(edgeNode, "To", string.Empty)) ;

				if (xeToNode != null)
				{
					m_structure.setEdgeToNodeID(m_currentEdgeElement,		m_structure.getNodeID(xeToNode)) ;
				}

				// A transition named only by the export's own fallback, "UniqueID" plus its id, is unnamed.
				string		strName										= XmlHelper.getAttributeValue(edgeNode, "Name", string.Empty) ;
				m_structure.setNodeName(m_currentEdgeElement,				(strName == "UniqueID" + XmlHelper.getAttributeValue(edgeNode, "Id", string.Empty)) ? string.Empty : strName) ;
				m_structure.setNodeText(m_currentEdgeElement,				XmlHelper.getAttributeValue(edgeNode, "Text", string.Empty)) ;
				
				// The Condition element's Type picks the mapped flow shape: "CONDITION" gives the
				// conditional flow, "OTHERWISE" the default flow, and no Condition or any other
				// type gives the normal flow.
				XmlNode		xeCondition									= edgeNode.SelectSingleNode("./" + PREFIX + @"Condition", m_xmlNamespaceMgr);
			
				string		strMapName									= string.Empty ;
			
				if (xeCondition == null)
				{
					strMapName											= CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.FlowNormalID, "1033");
				}
				else
				{
					string	strType										= XmlHelper.getAttributeValue(xeCondition, "Type", string.Empty) ;

					if (strType == "CONDITION")
					{
						strMapName										= CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.FlowConditionID, "1033");
					}				
					else if (strType == "OTHERWISE")
					{
						strMapName										= CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.FlowDefaultID, "1033");
					}
					else
					{
						strMapName										= CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.FlowNormalID, "1033");
					}
				}

				// The mapped name holds the shape name from the shapes document, not the
				// transition's own name.
				m_structure.setNodeMappedName(m_currentEdgeElement,			strMapName);
				
				base.readEdge(edgeNode) ;
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		#endregion

		protected override string GetProcessDataIdentifier(XmlElement processNode, string sCurrentIdentifier)
		{
			// The data identifier is taken from the process name through GetProcessNameIdentifier.
			return GetProcessNameIdentifier(processNode, sCurrentIdentifier);
		}

		#region GetProcessPath
		protected override string GetProcessPath(string sPrefix, string sBegin, string sNodeID)
		{
			// Node-Path
			string	path = sBegin + sPrefix + "WorkflowProcesses/" +  sPrefix + "WorkflowProcess[@InternalID='" + sNodeID + "']" ;

			return path ;
		}
		#endregion
		#region GetNodePath
		protected override string GetNodePath(enumImpNodeType enImpNodeType, string sNodeType, string sPrefix, string sBegin, string sNodeID, int iPageID)
		{
			string	path = "" ;

			switch(sNodeType)
			{
				case "Activity" :

						path = sBegin + sPrefix + "WorkflowProcesses/" +  sPrefix + "WorkflowProcess[@proc_page='" + iPageID.ToString() + "']/" + sPrefix + "Activities/" + sPrefix + "Activity[@InternalID='" + sNodeID + "']" ;

						break ;
						
				case "Transition" :
						path = sBegin + sPrefix + "WorkflowProcesses/" +  sPrefix + "WorkflowProcess[@proc_page='" + iPageID.ToString() + "']/" + sPrefix + "Transitions/" + sPrefix + "Transition[@InternalID='" + sNodeID + "']" ;

						break ;
			}
	
			return path ;
		}

		#endregion

		/// <summary>
		/// Turns each DataField of a process into an extended data field of m_currentProcess, with
		/// a name, array flag, mapped type and description.
		/// </summary>
		protected override void readExtendedProcessDataFields(XmlElement processNode)
		{
			try
			{
				XmlNodeList				list	= processNode.SelectNodes("./" + PREFIX + @"DataFields/" + PREFIX + @"DataField", m_xmlNamespaceMgr);
				if (list != null)
				{
					string				ipName, ipId;
					XmlElement			ipElement ;
					foreach (System.Xml.XmlNode node in list)
					{
						ipId				= XmlHelper.getAttributeValue(node, "Id", string.Empty) ;

						try 
						{
							// A numeric Id uses Name, or "DataField" plus the Id when Name is
							// empty, so Id "12" becomes "DataField12". A non-numeric Id, or one
							// too large for int such as "99999999999", becomes the name itself and
							// Name is ignored.
							int.Parse(ipId);
							ipName			= XmlHelper.getAttributeValue(node, "Name", string.Empty);
							if (ipName.Length == 0)
							{
								ipName		= "DataField" + ipId;
							}
						}
						catch (System.Exception)
						{
							ipName			= ipId;
						}

						// add Data field element
						ipElement			= m_structure.getExtendedDataFieldElementByID(m_currentProcess, DataFields.GenerateNewID(), true);
						if (ipElement != null) 
						{
							m_structure.setExtendedDataFieldName(ipElement,			ipName) ;
							m_structure.setExtendedDataFieldIsArray(ipElement,		XmlHelper.getAttributeValue(node, "IsArray", false));

							string			strType = null;

							XmlNode typeNode	= node.SelectSingleNode("./" + PREFIX + @"DataType/" + PREFIX + @"BasicType", m_xmlNamespaceMgr);

							if (typeNode != null)
							{						
								// The BasicType Type is tried first, then the DeclaredType Id.
								// Both go through the same case-sensitive map. With neither
								// present, the type is set to null.
								strType			= GetVelteviaDataFieldType(XmlHelper.getAttributeValue(typeNode, "Type", String.Empty));
							}
							else 
							{
								typeNode		= node.SelectSingleNode("./" + PREFIX + @"DataType/" + PREFIX + @"DeclaredType", m_xmlNamespaceMgr);

								if (typeNode != null)
								{						
									strType		= GetVelteviaDataFieldType(XmlHelper.getAttributeValue(typeNode, "Id", String.Empty));
								}
							}

							m_structure.setExtendedDataFieldType(ipElement,		strType);

							XmlNode	infoNode	= node.SelectSingleNode("./" + PREFIX + "Description", m_xmlNamespaceMgr);

							m_structure.setExtendedDataFieldDescription(ipElement,	XmlHelper.getTextValue(infoNode, string.Empty));
						}
					}
				}
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}

		/// <summary>
		/// Reads "in" data mappings that carry an fn:Parameter into named parameters of
		/// m_currentNodeElement, keyed by the Formal attribute.
		/// </summary>
		protected void readExtendedNodeParameters(XmlElement activityNode)
		{
			if (activityNode == null)
				return ;
			
			try
			{
				XmlNodeList mappings = activityNode.SelectNodes("./" + PREFIX + @"Implementation/" + PREFIX + @"Task/" + PREFIX + @"TaskApplication/" + PREFIX + @"DataMappings/" + PREFIX + @"DataMapping", m_xmlNamespaceMgr);
				if (mappings != null)
				{
					foreach (XmlNode mapping in mappings)
					{
						string direction = XmlHelper.getAttributeValue(mapping, "Direction", string.Empty) ;

						// The match is exact: "out", "inout" and "IN" are all skipped here. A
						// mapping without fn:Parameter is also skipped, even when it has an Actual
						// value.
						if (direction == "in") 
						{
							string actualStr	= string.Empty;
							XmlNode actualElem	= mapping.SelectSingleNode("./" + PREFIX + "Actual", m_xmlNamespaceMgr);
							if (actualElem != null) 
							{
								actualStr		= XmlHelper.getTextValue(actualElem);
							}

							string formalStr	= XmlHelper.getAttributeValue(mapping, "Formal", string.Empty);
							XmlNode paramElem	= mapping.SelectSingleNode("./fn:Parameter", m_xmlNamespaceMgr);
							if (paramElem != null) 
							{
								XmlElement		extend = m_structure.getExtendedParamElementByName(m_currentNodeElement, formalStr, true);
								if (extend != null) 
								{
									string typeStr = GetVelteviaDataFieldType(XmlHelper.getAttributeValue(paramElem, "Type", ""));
									m_structure.setExtendedParamType(extend, typeStr);
									m_structure.setExtendedParamIsArray(extend, XmlHelper.getAttributeValue(paramElem, "IsArray", false));
									m_structure.setExtendedParamDescription(extend, XmlHelper.getAttributeValue(paramElem, "Description", ""));
									// The parameter's value is the text of Actual, empty when the
									// mapping has none.
									m_structure.setExtendedParamValue(extend, actualStr);
								}
							}
						}
					}
				}
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}

		/// <summary>
		/// Copies "inout" mappings onto m_currentNodeElement as data fields that reuse the ID of
		/// the process data field named by Actual.
		/// </summary>
		protected void readNodeActualParameters(XmlNode node)
		{
			if (node == null)
				return ;

			string				direction;

			try
			{
				XmlNodeList				mappings			= node.SelectNodes("./" + PREFIX + @"Implementation/" + PREFIX + @"Task/" + PREFIX + @"TaskApplication/" + PREFIX + @"DataMappings/" + PREFIX + @"DataMapping", m_xmlNamespaceMgr);
				if (mappings != null)
				{
					foreach (XmlElement mapping in mappings)
					{
						direction		= XmlHelper.getAttributeValue(mapping, "Direction", string.Empty) ;

						if (direction == "inout") 
						{
							XmlNode		actualElem		= mapping.SelectSingleNode("./" + PREFIX + "Actual", m_xmlNamespaceMgr);
							if (actualElem != null) 
							{
								string	actualStr		= XmlHelper.getTextValue(actualElem);
								// Only an Actual that names a data field already present under
								// m_currentProcess is copied. Any other is skipped, and no new
								// process field is created.
								XmlElement originExtend	= m_structure.getExtendedDataFieldElementByName(m_currentProcess, actualStr, false);
								if (originExtend != null) 
								{
									XmlElement newExtend	= m_structure.getExtendedDataFieldElementByID(m_currentNodeElement, m_structure.getExtendedDataFieldId(originExtend), true);
									m_structure.setExtendedDataFieldName(newExtend, actualStr);

									XmlNode paramElem			= mapping.SelectSingleNode("./fn:Parameter", m_xmlNamespaceMgr);
									if (paramElem != null) 
									{
										m_structure.setExtendedDataFieldDescription(newExtend, XmlHelper.getAttributeValue(paramElem, "Description", ""));
									}
								}
							}
						}
					}
				}
			}
			catch(VelteviaException e)
			{
				e.TraceError() ;
				throw e;
			}
			catch(Exception e)
			{
				VelteviaException	b = new VelteviaException(e) ;
				b.ProcessError() ;
				throw b;
			}
		}
		
		/// <summary>
		/// Maps a type name to the structure's type name with case-sensitive matching. Basic types
		/// are upper case and the extension types lower case. "participant" shares "workflowGroup"
		/// with "workflowgroup", and any other input, including "Integer" or the empty string,
		/// falls back to "string".
		/// </summary>
		protected override string GetVelteviaDataFieldType(string fnXPDLTypeName)
		{
			switch(fnXPDLTypeName)
			{
				// STRING
				case "STRING":
					return "string" ;

				// INTEGER
				case "INTEGER":
					return "integer" ;

				// BOOLEAN
				case "BOOLEAN":
					return "boolean" ;

				// DATETIME
				case "DATETIME":
					return "datetime" ;

				// FLOAT
				case "FLOAT":
					return "float" ;

				// XML
				case "xml":
					return "xml" ;

				// WORKFLOWGROUP
				case "workflowgroup":
					return "workflowGroup" ;

				// PARTICIPANT
				case "participant":
					return "workflowGroup" ;
				
				// ATTACHMENT
				case "attachment":
					return "attachment" ;
			}

			return "string" ;
		}
	}
}
