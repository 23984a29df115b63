using System;
using System.Collections;
using System.Xml;
using System.Xml.Xsl;
using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.Partner.Shapes;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Exports the diagram structure as an XPDL document.
	/// </summary>
	public class XPDLExport : FileExportBase
	{
		#region Constructors
		/**************************************************************************************************/
		/* Constructors
		/**************************************************************************************************/
		public XPDLExport()
		{
			// Set before any export runs, so stencil data is looked up while this structure is
			// read; ExportShapes is built on the same structure instance that the export walks.
			structure.LookForStencil = true;
			ExportShapes = new ShapeBase(structure);
			// Both dialog titles come from the language resource table, so they follow the current
			// GUI language rather than fixed text.
			frmPackageInputDialog.Title = GUILanguage.Instance.GetMessageString("msgVelteviaPackHead");
			frmProcessInputDialog.Title = GUILanguage.Instance.GetMessageString("msgVelteviaProcHead");
			// Filter string for the file dialog, given as display-text and pattern pairs separated
			// by '|'; the first pair is the default selection.
			mFileOpenInfo = "XPDL File|*.xpdl|XML File|*.xml|All Files|*.*";
			//interest_nodes - Hashtable */
			_htRecNodes = new Hashtable(_saRecognizedNodes.Length);
			// Each name is stored as both key and value; the tables are used only as sets through
			// Contains when filtering re-emitted original children.
			foreach(String sAttrName in _saRecognizedNodes)
				_htRecNodes.Add(sAttrName,sAttrName);
			//interest_tran - Hashtable */
			_htRecTran = new Hashtable(_saRecognizedTran.Length);
			// Same set-building for transition child names, later checked by
			// writeTranUnimportedData.
			foreach(String sAttrName in _saRecognizedTran)
				_htRecTran.Add(sAttrName,sAttrName);
		}
		#endregion

		#region Protected Methods
		/**************************************************************************************************/
		/* Protected Methods
		/**************************************************************************************************/
		protected override void WriteBeginPackage(Structure structure, string packageID)
		{
			// Paths for the current document are prepared first, before any ExportContext lookup
			// of the original package made later in this export.
			ExportContext.PreparePaths(TheCurrentDocID.ToString());
			// Package stays open after this method returns; WriteEndPackage writes its final end
			// tag.
			xmlWriter.WriteStartElement("Package");
			xmlWriter.WriteAttributeString("Id", packageID);
			xmlWriter.WriteAttributeString("Name", structure.getProcessesName());
			xmlWriter.WriteAttributeString("xmlns","http://www.wfmc.org/2004/XPDL2.0alpha");
			xmlWriter.WriteAttributeString("xmlns:deprecated", "http://www.wfmc.org/2002/XPDL1.0");
			xmlWriter.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
			// Declares the visioExt prefix that VPREFIX relies on; the prefixed attributes and
			// elements written later are only well formed because this declaration sits on the
			// root.
			xmlWriter.WriteAttributeString("xmlns:visioExt", "http://www.xpdl_visio_extension.com");
			xmlWriter.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
			xmlWriter.WriteAttributeString("xsi:schemaLocation", "http://www.wfmc.org/2004/XPDL2.0alpha http://www.wfmc.org/standards/docs/TC-1025_bpmnxpdl_24.xsd");
			// Order of the package children here is header, redefinable header, conformance class,
			// then type declarations, participants, data fields and pools, then the open
			// WorkflowProcesses element.
			WritePackageHeader(structure);
			writeRedefinableHeader();
			xmlWriter.WriteStartElement("ConformanceClass");
			xmlWriter.WriteAttributeString("GraphConformance", "NON_BLOCKED");
			xmlWriter.WriteEndElement();
			try
			{
				// When the structure has no processes element, type declarations, participants,
				// data fields and pools are all skipped, but WorkflowProcesses is still opened so
				// WriteEndPackage stays balanced.
				XmlElement elem = structure.getProcessesElement();
				if (elem != null)
				{
					// The declared type ids written here must match those GetDataFieldType
					// returns, since DataField and FormalParameter DeclaredType references point
					// at them.
					WriteTypeDeclarations();
					xmlWriter.WriteStartElement("Participants");
					//write All participants from performer	
					writeParticipants(elem,structure);
					xmlWriter.WriteEndElement();
					
					// Package-level data fields are written with isPackageLevel true, which stores
					// their count in _packageDataFielsdCount; this must happen before any
					// process-level writeDataFields so process ids continue after it.
					writeDataFields(structure,structure.getProcessesElement(),true);
					xmlWriter.WriteStartElement("Pools");
					// packageID is spliced between single quotes inside an XPath expression in
					// writePools, so it must not itself contain an apostrophe.
					writePools(elem,structure,packageID);
					xmlWriter.WriteEndElement();
				}
				// Left open on purpose; each WorkflowProcess is written inside it and
				// WriteEndPackage closes it first.
				xmlWriter.WriteStartElement("WorkflowProcesses");

			}
			catch(VelteviaException ex)
			{
				// A VelteviaException is only traced and passed on; any other exception is wrapped
				// and processed below, so the caller only ever receives VelteviaException.
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		protected override bool CanWriteProcess(Structure structure, System.Xml.XmlElement processElement)
		{
			// Processes tagged with activitySetID by markActivitySetProcesses are not written as
			// WorkflowProcess elements; their content goes out as an ActivitySet through
			// writeActivitySet instead.
			return (!XmlHelper.hasAttribute(processElement,"activitySetID"));
		}

		protected override void WriteEndPackage()
		{
			// Closes the WorkflowProcesses element opened at the end of WriteBeginPackage.
			xmlWriter.WriteEndElement();
			//write Veltevia, writeTool ect.
			WriteVelteviaInfo();
			// Written while the ExtendedAttributes element from WriteVelteviaInfo is still open,
			// so the copied vendor attributes land inside it.
			WriteVendorExtendedAttributes();
			WriteExportDateFormat();
			xmlWriter.WriteEndElement();//package
			// WriteVelteviaInfo leaves ExtendedAttributes open, so the line above closes it and the
			// imported package children follow it inside Package.
			writeUnimportedPackageInfo();
			// Closes the Package element opened in WriteBeginPackage, after the copied original
			// package children.
			xmlWriter.WriteEndElement();//root
		}

		/**************************************************************************************************/
		/* Package
		/**************************************************************************************************/
		protected void writeUnimportedPackageInfo()
		{
			// Names of Package children this exporter generates itself; any other child of the
			// original package is copied verbatim, so for example an original Applications element
			// survives the round trip while the original Pools is replaced.
			String[] sa = {"PackageHeader", "RedefinableHeader", "ConformanceClass", "TypeDeclarations", "Participants", "DataFields", "Pools", "WorkflowProcesses", "ExtendedAttributes"};	
			try
			{
				// The document id is narrowed to int and its decimal text is the key under which
				// ExportContext holds the imported original.
				int id = (int)TheCurrentDocID;
				// Null when the document was not imported from XPDL or has no stored package, in
				// which case nothing is copied.
				XmlNode xn = ExportContext.GetOriginalPackage(id.ToString());
				if (xn != null)
				{
					foreach (XmlNode child in xn.SelectNodes("*"))
					{
						bool exists = false;
						foreach (String  sVal in sa)
						{
							// Matching is exact and case-sensitive on the element's qualified
							// name, so a prefixed or differently cased child counts as unknown and
							// is copied.
							if (sVal == child.Name)
							{
								exists = true;
								break;
							}
						}
						if (!exists)
						{
							// WriteRaw passes the markup through unescaped, so the copied XML
							// appears exactly as stored in the original.
							xmlWriter.WriteRaw(child.OuterXml);
						}
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		private void WritePackageHeader(Structure structure)
		{
			xmlWriter.WriteStartElement("PackageHeader");
			xmlWriter.WriteElementString("XPDLVersion", "2.0");
			// Vendor text depends on the OEM flag: the vendor context name for OEM builds,
			// otherwise the company string.
			xmlWriter.WriteElementString("Vendor",(GUIContext.OEMVersion)?(VendorContext.Vendor):(VelteviaContext.GetCompanyString.ToString()));
			// The "f" format gives the full date with short time in the current culture, so this
			// text differs between locales.
			xmlWriter.WriteElementString("Created",DateTime.Now.ToString("f"));
			xmlWriter.WriteElementString("Description", structure.getProcessesDescription());
			try
			{
				// Copied original header children are appended after the generated ones and before
				// PackageHeader is closed.
				writeUnimportedPackageHeaderInfo();
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
			xmlWriter.WriteEndElement();
		}

		protected void writeRedefinableHeader()
		{
			xmlWriter.WriteStartElement("RedefinableHeader");
			// Publication status, empty author and version are fixed values, not read from the
			// diagram.
			xmlWriter.WriteAttributeString("PublicationStatus","UNDER_TEST" );
			xmlWriter.WriteElementString("Author","" );
			xmlWriter.WriteElementString("Version", "1.0");
			xmlWriter.WriteEndElement();
		}

		protected void writeUnimportedPackageHeaderInfo()
		{
			// Header children generated just above; everything else from the original
			// PackageHeader is copied by the same name-filter scheme used for the package.
			String[] sa = {"XPDLVersion", "Vendor", "Created", "Description"};	
			try
			{
				int id = (int)TheCurrentDocID;
				XmlNode xn = ExportContext.GetOriginalPackageHeader(id.ToString());
				if (xn != null)
				{
					foreach (XmlNode child in xn.SelectNodes("*"))
					{
						bool exists = false;
						foreach (String  sVal in sa)
						{
							if (sVal == child.Name)
							{
								exists = true;
								break;
							}
						}
						if (!exists)
						{
							xmlWriter.WriteRaw(child.OuterXml);
						}
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}
		/**************************************************************************************************/
		/* Process
		/**************************************************************************************************/
		protected override void WriteBeginProcess(Structure structure, XmlElement processElement)
		{
			string processID = null;
			xmlWriter.WriteStartElement("WorkflowProcess");
			// The process Id comes from the node's newid attribute, the same id writePools looks
			// up for a pool's Process attribute, so the two stay consistent.
			processID = XmlHelper.getAttributeValue(processElement, "newid");
			xmlWriter.WriteAttributeString("Id", processID);
			xmlWriter.WriteAttributeString("Name", structure.getProcessName(processElement) );
			xmlWriter.WriteAttributeString("AccessLevel", "PUBLIC" );
			xmlWriter.WriteAttributeString("ProcessType", "None" );			
			xmlWriter.WriteAttributeString("Status", "None" );
			// ProcessHeader must precede FormalParameters here to keep the XPDL child order.
			WriteProcessHeader(structure,processElement);
			// WorkflowProcess is left open; writeEndProcess closes it after activities,
			// transitions and copied original content.
			WriteFormalParameters(structure, processElement);		
		}

		/**************************************************************************************************/
		/* World ToolGraphicsInfo
		/**************************************************************************************************/
		protected override void writeNodeGraphicsInfo(XmlElement nodeElement, Structure structure)
		{
			String sLaneId = null;
			// Despite their names these two hold the node's X and Y origin, computed against the
			// vendor's shape and sheet origins, and are written as XCoordinate and YCoordinate
			// below.
			String sDocWidth = structure.getOriginX(nodeElement, VendorContext.ShapeOrigin, VendorContext.SheetOrigin).ToString();
			String sDocHeight = structure.getOriginY(nodeElement, VendorContext.ShapeOrigin, VendorContext.SheetOrigin).ToString();
			String sNodePage = structure.getNodePage(nodeElement);
			

			//written under lane or not?
			xmlWriter.WriteStartElement("NodeGraphicsInfos");
				xmlWriter.WriteStartElement("NodeGraphicsInfo");
				try
				{
					// writeToolId must run while NodeGraphicsInfo is the current element and
					// before any child element, since it writes attributes.
					writeToolId();
					sLaneId = XmlHelper.getLaneId(nodeElement, structure.getProcessesElement());
					// LaneId is written only when the node resolves to a non-empty lane id, so
					// nodes outside any lane carry no LaneId.
					if(sLaneId != null&& sLaneId.Length > 0)
						xmlWriter.WriteAttributeString("LaneId", sLaneId);
					// The same variable is reused for the page; Page is likewise skipped when
					// empty.
					sLaneId = structure.getNodePage(nodeElement);
					if(sLaneId != null && sLaneId.Length > 0)
						xmlWriter.WriteAttributeString("Page", structure.getNodePage(nodeElement));
					//write Graphic Type
					xmlWriter.WriteAttributeString("Shape", structure.getNodeShape(nodeElement) );
					// bool.ToString gives "True", so it is lowercased to the XML form "true".
					xmlWriter.WriteAttributeString("IsVisible", true.ToString().ToLower());
					xmlWriter.WriteAttributeString("Height", structure.getNodePixelHeight(nodeElement).ToString());
					xmlWriter.WriteAttributeString("Width", structure.getNodePixelWidth(nodeElement).ToString());
					// ToArgb packs alpha, red, green and blue into one signed int, so an opaque
					// red is written as -65536.
					xmlWriter.WriteAttributeString("BorderColor", structure.getNodeBorderColor(nodeElement).ToArgb().ToString() );
					xmlWriter.WriteAttributeString("FillColor", structure.getNodeFillForeground(nodeElement).ToArgb().ToString());
					
					xmlWriter.WriteStartElement("Coordinates");
					xmlWriter.WriteAttributeString("XCoordinate",sDocWidth);
					xmlWriter.WriteAttributeString("YCoordinate",sDocHeight);
					xmlWriter.WriteEndElement();
				
					// Extended graphics go inside NodeGraphicsInfo, after Coordinates and before
					// both end tags below.
					writeExtendedGraphicsInfo(nodeElement, structure);
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}
		protected override void writeConnectorGraphicsInfo(XmlElement edgeElement, Structure structure)
		{
			xmlWriter.WriteStartElement("ConnectorGraphicsInfos");
			xmlWriter.WriteStartElement("ConnectorGraphicsInfo");
			
			// Unlike node graphics, Page is written for every connector even when the page text is
			// empty, and it comes before the tool id attributes.
			xmlWriter.WriteAttributeString("Page", structure.getNodePage(edgeElement));
			writeToolId();
			xmlWriter.WriteAttributeString("BorderColor", structure.getNodeBorderColor(edgeElement).ToArgb().ToString() );
			xmlWriter.WriteAttributeString("FillColor", structure.getNodeFillForeground(edgeElement).ToArgb().ToString());
			
			// Two Coordinates children are written in order: the edge's start point first, then
			// its end point.
			xmlWriter.WriteStartElement("Coordinates");
			xmlWriter.WriteAttributeString("XCoordinate", structure.getEdgeXPixelStart(edgeElement).ToString());
			xmlWriter.WriteAttributeString("YCoordinate", structure.getEdgeYPixelStart(edgeElement).ToString());
			xmlWriter.WriteEndElement();
			
			xmlWriter.WriteStartElement("Coordinates");
			xmlWriter.WriteAttributeString("XCoordinate", structure.getEdgeXPixelEnd(edgeElement).ToString());
			xmlWriter.WriteAttributeString("YCoordinate", structure.getEdgeYPixelEnd(edgeElement).ToString());
			xmlWriter.WriteEndElement();
			
			writeExtendedGraphicsInfo(edgeElement, structure);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
		}

		protected override void writeExtendedGraphicsInfo(XmlElement nodeElement, Structure structure)
		{
			String sValue = null;
			// The prefixed ExtendedAttributes element relies on the visioExt namespace declared on
			// Package.
			xmlWriter.WriteStartElement(VPREFIX + "ExtendedAttributes");
			writeNodeExtendedAttribute("FontName",structure.getNodeFontName(nodeElement).ToString());
			writeNodeExtendedAttribute("FontStyle",structure.getNodeFontStyle(nodeElement).ToString());
			writeNodeExtendedAttribute("FontSize",structure.getNodeFontSize(nodeElement).ToString());
			writeNodeExtendedAttribute("FontColor",structure.getNodeFontColor(nodeElement).ToString());
			// Each value below goes through writeNodeExtendedAttribute by name; the attribute
			// names are fixed strings that importers match on.
			sValue = structure.getNodeMappedName(nodeElement);
			writeNodeExtendedAttribute("MappedName", sValue);
			sValue = XmlHelper.getAttributeValue(nodeElement, "stencilname");
			writeNodeExtendedAttribute("Visio Stencil Name", sValue);

			sValue = XmlHelper.getAttributeValue(nodeElement, "shape");
			writeNodeExtendedAttribute("Visio Universal Master Name", sValue);
			sValue = XmlHelper.getAttributeValue(nodeElement, "mastername");
			writeNodeExtendedAttribute("Visio Master Name", sValue);
			sValue = XmlHelper.getAttributeValue(nodeElement, "masteruniqueID");
			writeNodeExtendedAttribute("Visio Master UniqueID", sValue);
			
			// Pools and lanes record their own original position and size plus one extra pair for
			// each extended data entry named originalGraphicInfo; every other node records only
			// its own.
			string sBPMNType = Structure.getNodeBPMNType(nodeElement);
			if (sBPMNType.Equals("Pool") || sBPMNType.Equals("Lane"))
			{
				writeNodeExtendedOriginalVisioCoord(nodeElement);
				writeNodeExtendedOriginalVisioDimension(nodeElement);
				// Relative path, so only extended data directly under this node is read.
				string sXPath = "./extended/data[@name = 'originalGraphicInfo']";
				XmlNodeList xnlGraphInfInExtended = nodeElement.SelectNodes(sXPath);
				foreach (XmlElement xeGraphInfInExtended in xnlGraphInfInExtended)
				{
					writeNodeExtendedOriginalVisioCoord(xeGraphInfInExtended);
					writeNodeExtendedOriginalVisioDimension(xeGraphInfInExtended);
				}
			}
			else 
			{
				writeNodeExtendedOriginalVisioCoord(nodeElement);
				writeNodeExtendedOriginalVisioDimension(nodeElement);
			}
			xmlWriter.WriteEndElement();
		}


		protected void writeNodeExtendedOriginalVisioCoord(XmlElement xeNode)
		{
			double dValue_X;
			double dValue_Y;
			// Written only when both X and Y are available; && stops early, so Y is not read when
			// X is missing and no partial entry is written.
			if(structure.getNodeXOriginalCenterPos(xeNode, out dValue_X)
				&& structure.getNodeYOriginalCenterPos(xeNode, out dValue_Y))
			{
				xmlWriter.WriteStartElement(VPREFIX + "ExtendedAttribute");
				xmlWriter.WriteAttributeString("Name","originalCoord");
				// double.ToString uses the current culture, so the decimal separator follows the
				// machine's settings.
				xmlWriter.WriteAttributeString("xCoord",dValue_X.ToString());
				xmlWriter.WriteAttributeString("yCoord",dValue_Y.ToString());
				// Uses the class field structure rather than a parameter, so it reads the same
				// Structure the constructor configured.
				xmlWriter.WriteAttributeString("Page",structure.getNodePage(xeNode));
				xmlWriter.WriteEndElement();
			}
		}

		protected void writeNodeExtendedOriginalVisioDimension(XmlElement xeNode)
		{
			double dValue_height;
			double dValue_width;
			// Same both-or-nothing rule as for coordinates: height and width must both be found.
			if(structure.getNodeOriginalHeight(xeNode, out dValue_height)
				&& structure.getNodeOriginalWidth(xeNode, out dValue_width))
			{
				xmlWriter.WriteStartElement(VPREFIX + "ExtendedAttribute");
				xmlWriter.WriteAttributeString("Name","originalDim");
				xmlWriter.WriteAttributeString("Height",dValue_height.ToString());
				xmlWriter.WriteAttributeString("Width",dValue_width.ToString());
				xmlWriter.WriteAttributeString("Page",structure.getNodePage(xeNode));
				xmlWriter.WriteEndElement();
			}
		}

		/**************************************************************************************************/
		/* Pools
		/**************************************************************************************************/
		private void writeParticipants(XmlElement processElement, Structure structure)
		{
			// A path beginning with // searches the whole owning document, not only below
			// processElement; any node with extended data named in any of the four spellings
			// counts as a performer.
			string sPerformerXPath = "//nodes/node[extended/data[@name='Performer' or @name='Performers' or @name='performer' or @name='performers']]";
			XmlNodeList xmlPerformerList = null;
			IEnumerator xmlPerformerEnum = null;
			XmlElement xmlPerformer = null;
			string sPerformerValue = null;
			try
			{
				xmlPerformerList = processElement.SelectNodes(sPerformerXPath);
				if (xmlPerformerList != null)
				{
					xmlPerformerEnum = xmlPerformerList.GetEnumerator();
					while(xmlPerformerEnum.MoveNext())
					{
						xmlPerformer = (XmlElement)xmlPerformerEnum.Current;
						xmlWriter.WriteStartElement("Participant");
						// Every matching node gets a fresh unique id, so one performer name used
						// on two nodes yields two Participant elements with the same Name and
						// different Ids.
						xmlWriter.WriteAttributeString("Id",VelteviaContext.GetUniqueID.ToString());
						sPerformerValue = structure.getExtendedDataValueByName(xmlPerformer,"Performer");
						// The four spellings are joined with no separator; a missing value adds
						// nothing, since C# concatenation treats null as empty, so only a node
						// carrying two spellings gets a combined name such as "Clerk" plus
						// "Manager" giving "ClerkManager".
						sPerformerValue = sPerformerValue+ structure.getExtendedDataValueByName(xmlPerformer,"Performers");
						sPerformerValue = sPerformerValue+ structure.getExtendedDataValueByName(xmlPerformer,"performer");
						sPerformerValue = sPerformerValue+ structure.getExtendedDataValueByName(xmlPerformer,"performers");
						xmlWriter.WriteAttributeString("Name",sPerformerValue);
						//it's removable, but the data field is indicating that performer is not an activity but an entity
						xmlWriter.WriteStartElement("ParticipantType");
						// Every participant is typed as ROLE; no other participant type is
						// produced.
						xmlWriter.WriteAttributeString("Type","ROLE");
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();
					}
				}

			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}


		private void writePools(XmlElement globalDoc, Structure structure,string packageID)
		{
			// Selects Pool nodes of the process whose packageid matches; the leading // means the
			// match runs over the whole document.
			string xPathPools = "//process[@packageid='"+packageID+"']"+"/nodes/node[@BPMNType='Pool']";
			// Prefix and suffix of an XPath that finds the process owning a node with a given id;
			// the pool's id is spliced between them below.
			string poolParticPre = "//processes/process[nodes/node[@id='";
			string poolParticPo = "']]";
			string xPath = null;
			XmlNodeList xmlPoolList = null;
			System.Collections.IEnumerator xnlPoolEnum = null;
			XmlElement xmlPool = null;
			string reassoNodeID = null;
			string reassoNodeName = null;

			// to prevent exporting Duplicated Pools with SAME REFERENCE
			System.Collections.ArrayList alWritedPool = new ArrayList();

			try
			{
				xmlPoolList = globalDoc.SelectNodes(xPathPools);
				if (xmlPoolList != null)
				{
					xnlPoolEnum = xmlPoolList.GetEnumerator();
					while(xnlPoolEnum.MoveNext())
					{
						xmlPool = (XmlElement)xnlPoolEnum.Current;
						reassoNodeID = XmlHelper.getAttributeValue(xmlPool,"newid");
						// to prevent exporting Duplicated Pools with SAME REFERENCE - *check if node is already exported
						if (!alWritedPool.Contains(reassoNodeID))
						{
							alWritedPool.Add(reassoNodeID);

							xmlWriter.WriteStartElement("Pool");
							xmlWriter.WriteAttributeString("Id",reassoNodeID);
							reassoNodeName = XmlHelper.getAttributeValue(xmlPool,"text");
							// An empty text falls back to name plus "." plus newid, so a pool
							// named "Pool" with newid 12 is written as "Pool.12".
							if (reassoNodeName.Length <= 0)
							{
								reassoNodeName = XmlHelper.getAttributeValue(xmlPool,"name") + "." + XmlHelper.getAttributeValue(xmlPool,"newid");
							}
							xmlWriter.WriteAttributeString("Name", reassoNodeName );

							reassoNodeName = "true";
							xmlWriter.WriteAttributeString("BoundaryVisible", reassoNodeName);

							// The pool's id, not its newid, is looked up among process nodes; the
							// Process attribute then gets that process's newid, matching the
							// WorkflowProcess Id written by WriteBeginProcess.
							xPath = poolParticPre + XmlHelper.getAttributeValue(xmlPool,"id") + poolParticPo;
							reassoNodeName = XmlHelper.getAttributeValue(globalDoc.SelectSingleNode(xPath),"newid");
							xmlWriter.WriteAttributeString("Process",  reassoNodeName );

							// Lanes precede the pool's NodeGraphicsInfos, which is the order these
							// children take inside Pool.
							writeLanes(xmlPool, globalDoc, structure);
							writeNodeGraphicsInfo(xmlPool, structure);
							xmlWriter.WriteEndElement();
						}//check if node is already exported
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		private void writeLanes(XmlElement parentNode, XmlElement globalDoc, Structure structure)
		{
			// Prefix of an XPath selecting Lane nodes contained by a given container id; the
			// parent's id is spliced in and closed with the suffix below.
			string xPathPGLane = "//nodes/node[@BPMNType='Lane'" + " and containers/container[@id='";
			string xPathPGLane_Po = "']]";
			string xPath = null;
			XmlNodeList xmlLaneList = null;
			System.Collections.IEnumerator xnlLaneEnum = null;
			XmlElement xmlLane = null;
			string reassoNodeID = null;
			string reassoNodeName = null;
			
			// to prevent exporting Duplicated Lanes with SAME REFERENCE
			System.Collections.ArrayList alWritedLane = new ArrayList();
			
			// The Lanes element is written even when no lane matches, leaving an empty Lanes
			// inside the pool.
			xmlWriter.WriteStartElement("Lanes");
			try
			{
				reassoNodeID = XmlHelper.getAttributeValue(parentNode,"id");
				xPath = xPathPGLane + reassoNodeID + xPathPGLane_Po;
				// The search uses //, so lanes are found anywhere in the document as long as a
				// container refers to this pool's id.
				xmlLaneList = globalDoc.SelectNodes(xPath);
				if (xmlLaneList != null)
				{
					xnlLaneEnum = xmlLaneList.GetEnumerator();
					while(xnlLaneEnum.MoveNext())
					{
						xmlLane = (XmlElement)xnlLaneEnum.Current;
						reassoNodeID = XmlHelper.getAttributeValue(xmlLane,"newid");
						if (!alWritedLane.Contains(reassoNodeID))
						{
							alWritedLane.Add(reassoNodeID);
							
							xmlWriter.WriteStartElement("Lane");
							xmlWriter.WriteAttributeString("Id", reassoNodeID);
							
							reassoNodeName = XmlHelper.getAttributeValue(xmlLane,"text");
							if (reassoNodeName.Length <= 0)
							{
								reassoNodeName = XmlHelper.getAttributeValue(xmlLane,"name") + "." + XmlHelper.getAttributeValue(xmlLane,"newid");
							}
							xmlWriter.WriteAttributeString("Name", reassoNodeName);
							// ParentLane carries the pool's newid, the same value written as that
							// Pool's Id.
							reassoNodeName = XmlHelper.getAttributeValue(parentNode,"newid");
							xmlWriter.WriteAttributeString("ParentLane", reassoNodeName);
							
							writeNodeGraphicsInfo(xmlLane, structure);
							xmlWriter.WriteEndElement();
						}
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
			xmlWriter.WriteEndElement(); //lanes
		}
		protected override void writeEndProcess(XmlElement processElement, Structure structure)
		{
			try 
			{
				// Copied original process children go in before the end tag, so they stay inside
				// this WorkflowProcess.
				writeUnimportedProcessInfo(processElement);
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}

			xmlWriter.WriteEndElement();
		}

		/**************************************************************************************************/
		/* Process
		/**************************************************************************************************/
		protected void writeUnimportedProcessInfo(XmlElement processElement)
		{
			// Children the export regenerates; the original WorkflowProcess's other children, such
			// as DataFields or ActivitySets written in the original, are copied as they stand.
			String[] sa = {"ProcessHeader", "Activities", "Transitions"};
			try
			{
				int id = (int)TheCurrentDocID;
				// The original process is keyed by document id and the process's page id; a page
				// id that is not numeric makes Convert.ToInt32 throw, which is rethrown wrapped as
				// VelteviaException.
				XmlNode xn = ExportContext.GetOriginalWfProcess(id.ToString(), Convert.ToInt32(structure.getProcessVisioPageId(processElement)));
				if (xn != null)
				{
					foreach (XmlNode child in xn.SelectNodes("*"))
					{
						bool exists = false;
						foreach (String  sVal in sa)
						{
							if (sVal == child.Name)
							{
								exists = true;
								break;
							}
						}
						if (!exists)
						{
							xmlWriter.WriteRaw(child.OuterXml);
						}
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		/**************************************************************************************************/
		/* Vendor ExtendedAttributes
		/**************************************************************************************************/
		protected void WriteVendorExtendedAttributes()
		{
			// Base Types that should not be Exported directly
			String[] sa = {"System", "Creator"};
			try
			{
				int id = (int)TheCurrentDocID;
				XmlNode xn = ExportContext.GetOriginalExtendedAttributes(id.ToString());
				if (xn != null)
				{
					foreach (XmlNode child in xn.SelectNodes("*"))
					{
						// Entries with a Name attribute are filtered by that attribute's value,
						// not by element name; entries without Name are copied unconditionally.
						if (child.Attributes["Name"] != null)
						{
							bool exists = false;
							foreach (String  sVal in sa)
							{
								// An attribute named System or Creator is excluded, so for example
								// an entry with Name="Creator" is dropped while Name="Author" is
								// copied.
								if (sVal == ((XmlNode)child.Attributes["Name"]).Value)
								{
									exists = true;
									break;
								}
							}
							if (!exists)
							{
								xmlWriter.WriteRaw(child.OuterXml);
							}
						}
							//some user defined items
						else
							xmlWriter.WriteRaw(child.OuterXml);
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		/**************************************************************************************************/
		/* ProcessHeader
		/**************************************************************************************************/
		private void WriteProcessHeader(Structure structure, XmlElement processElement)
		{
			xmlWriter.WriteStartElement("ProcessHeader");
			// Without a format string this uses the current culture's general date and time, which
			// is a different layout from the "f" format used in the package header.
			xmlWriter.WriteElementString("Created",DateTime.Now.ToString());
			xmlWriter.WriteElementString("Description", structure.getProcessDescription(processElement));
			
			try
			{
				// Copied original header children follow Created and Description and stay inside
				// ProcessHeader.
				writeUnimportedProcessHeaderInfo(processElement);
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
			xmlWriter.WriteEndElement();
		}

		protected void writeUnimportedProcessHeaderInfo(XmlElement processElement)
		{
			// Only Created and Description are regenerated; other original ProcessHeader children
			// are kept.
			String[] sa = {"Created", "Description"};	
			try
			{
				int id = (int)TheCurrentDocID;
				XmlNode xn = ExportContext.GetOriginalProcessHeader(id.ToString(), Convert.ToInt32(structure.getProcessVisioPageId(processElement)));
				if (xn != null)
				{
					foreach (XmlNode child in xn.SelectNodes("*"))
					{
						bool exists = false;
						foreach (String  sVal in sa)
						{
							if (sVal == child.Name)
							{
								exists = true;
								break;
							}
						}
						if (!exists)
						{
							xmlWriter.WriteRaw(child.OuterXml);
						}
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		/******************************************************************************/
		/* ActivitySet
		/******************************************************************************/
		protected override void markActivitySetProcesses(Structure structure)
		{
			try
			{
				// Reset on every marking pass, so activity-set ids written in an earlier export do
				// not block writing them again.
				_exportedActivitySets = new ArrayList();
				XmlNodeList xnl = structure.getProcesses();
				for(int j=0; j < xnl.Count; j++)
				{
					System.Xml.XmlElement pElem = (System.Xml.XmlElement) xnl[j];
					// Only the first node mapped as Start is inspected; if it carries
					// ActivitySetId, the whole process is tagged as that activity set.
					System.Xml.XmlNodeList xnlStarts = structure.getNodesByMappedName(pElem, "Start");
					if (xnlStarts != null && xnlStarts.Count > 0) // a top level activity set
					{
						XmlElement firstStartNode = (XmlElement)xnlStarts[0];
						if (structure.hasExtendedDataElementByXmlTargetNode(firstStartNode, "ActivitySetId"))
						{
							// This attribute is what CanWriteProcess tests to skip the process and
							// what writeActivitySet selects by, so marking must happen before
							// processes are written.
							XmlHelper.setAttributeValue(pElem, "activitySetID", structure.getExtendedDataValueByXmlTargetNode(firstStartNode, "ActivitySetId"));
						}
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		protected override void writeActivitySets(Structure structure, XmlElement processElement)
		{
			try
			{
				// All sets reachable from this process, including nested ones, end up as sibling
				// ActivitySet elements inside one ActivitySets element.
				xmlWriter.WriteStartElement("ActivitySets");
				writeActivitySet(structure, processElement);
				xmlWriter.WriteEndElement();
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		private void writeActivitySet(Structure structure, XmlElement processElement)
		{
			try
			{
				// Collapsed sub-process nodes are handled before expanded ones, which fixes the
				// order of the written sets.
				System.Xml.XmlNodeList xnlCollapsedSubFlows = structure.getNodesByMappedName(processElement, "Collapsed Sub-Process");
				System.Xml.XmlNodeList xnlExpandedSubFlows = structure.getNodesByMappedName(processElement, "Expanded Sub-Process");
				System.Collections.ArrayList alActivitySets = new System.Collections.ArrayList();
				for (int j = 0; j < xnlCollapsedSubFlows.Count; j++)
				{
					alActivitySets.Add(xnlCollapsedSubFlows[j]);
				}
				for (int j = 0; j < xnlExpandedSubFlows.Count; j++)
				{
					alActivitySets.Add(xnlExpandedSubFlows[j]);
				}
				if (alActivitySets.Count > 0)
				{
					for (int j = 0; j < alActivitySets.Count; j++)
					{
						System.Xml.XmlElement subFlowElem = (System.Xml.XmlElement)alActivitySets[j];
						// check for "ActivitySet" attribute
						if (structure.hasExtendedDataElementByXmlTargetNode(subFlowElem, "ActivitySetId"))
						{
							string actSetId = structure.getExtendedDataValueByXmlTargetNode(subFlowElem, "ActivitySetId");
							// An empty id means the node refers to no activity set and is passed
							// over.
							if (!actSetId.Equals(string.Empty))
							{
								// Looks for a direct child process of the processes element tagged
								// with the same activitySetID by markActivitySetProcesses.
								System.Xml.XmlElement subFlowProcElem = (System.Xml.XmlElement)structure.getProcessesElement().SelectSingleNode("./process[@" + "activitySetID" + "='" + actSetId + "']");
								if (subFlowProcElem != null)
								{
									// The shared _exportedActivitySets list writes each id once
									// per export and also ends recursion when sets refer back to
									// each other, for example A inside B inside A.
									if (!_exportedActivitySets.Contains(actSetId))
									{
										_exportedActivitySets.Add(actSetId);
										xmlWriter.WriteStartElement("ActivitySet");
										xmlWriter.WriteAttributeString("Id", actSetId);
										writeActivities(subFlowProcElem, structure);
										writeTransitions(subFlowProcElem, structure);
										xmlWriter.WriteEndElement(); // activity set
										// Recurses after the end tag, so a set nested inside this
										// one is written as a following sibling, not as a child.
										writeActivitySet(structure, subFlowProcElem);
									}
								}
								else
								{
									// No process carries this id, so the node's ActivitySetId is
									// cleared in the structure itself; later reads of this node
									// see an empty id.
									structure.setExtendedDataValueByXmlTargetNode(subFlowElem, "ActivitySetId", string.Empty);
								}
							}
						}
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		/**************************************************************************************************/
		/* Nodes
		/**************************************************************************************************/
		protected override void writeActivities(XmlElement processElement, Structure structure)
		{
			xmlWriter.WriteStartElement("Activities");
			try
			{
				// The base class fills the Activities element; copied original activities are
				// appended after it, still inside Activities.
				base.writeActivities(processElement, structure);
				// Special bPM Normalization and bPM-iable XSLTs will remove this
				// So DONT DO IT during normalization or rendering 
				if(!ExtractRegion)
					writeExtraActivities(processElement);
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
			xmlWriter.WriteEndElement(); //activities
		}

		protected void writeExtraActivities(XmlElement processElement)
		{
			XmlNodeList nodes;
			try
			{
				int id = (int)TheCurrentDocID;
				// Unimported activities are keyed by document id and the process's numeric page
				// id.
				nodes = ExportContext.GetUnimportedNodes(id.ToString(), Convert.ToInt32(structure.getProcessVisioPageId(processElement)));
				if (nodes != null)
				{
					foreach (XmlNode child in nodes)
					{
						if (child.Attributes["InternalID"] != null)
						{
							// The InternalID attribute is removed before writing so it does not
							// appear in the exported activity.
							child.Attributes.Remove(child.Attributes["InternalID"]);
						}
						xmlWriter.WriteRaw(child.OuterXml);
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		protected override void writeActivity(XmlElement nodeElement,XmlElement processElement, Structure structure)
		{
			string sosaConstant = "";
			sosaConstant = XmlHelper.getAttributeValue(nodeElement,"BPMNType");
			// Each Compare is zero on a case-insensitive match, so the product is zero when the
			// type is Pool or Lane; for "lane" the second term is 0, the product is 0 and nothing
			// is written.
			if (String.Compare(sosaConstant, "Pool", true) * String.Compare(sosaConstant, "Lane", true) != 0)
			{
				//remove pool/lane
				xmlWriter.WriteStartElement("Activity");
				try
				{
					int iID = structure.getNodeNewId(nodeElement);
					sosaConstant = iID.ToString();
					xmlWriter.WriteAttributeString("Id", sosaConstant );
					// The BPMN name from extended data wins; an empty one falls back to the node's
					// original name.
					sosaConstant = structure.getExtendedDataBPMNName(nodeElement);
					if (sosaConstant.Length <= 0)
					{
						sosaConstant = structure.getNodeOriginalName(nodeElement);
					}
					xmlWriter.WriteAttributeString("Name", sosaConstant);
					// the visible text on the element name
					xmlWriter.WriteAttributeString(VPREFIX + "Text", structure.getNodeText(nodeElement));
					// The description is passed through Utilities.shortenString with
					// MAXDESCRIPTIONLENGTH, 128; when that gives an empty string the node's
					// visible text is used instead.
					sosaConstant = 
						Utilities.shortenString(structure.getExtendedDataValueByName(nodeElement, "Description"),
						MAXDESCRIPTIONLENGTH);
					if (sosaConstant.Length <= 0)
					{
						sosaConstant = structure.getNodeText(nodeElement);
					}
					xmlWriter.WriteElementString("Description", sosaConstant);
					// Activity can have 0 or more implementation tags
					writeImplementation( structure, nodeElement, structure.getNodeNewId(nodeElement).ToString());
					// determine what type of implementation of Element
					string sMappedId =  structure.getNodeMappedId(nodeElement);
					// Start and stop checks are independent ifs, outside the else-if chain that
					// follows.
					if (VendorContext.IsStartNodeID(sMappedId))
						WriteStartEvent(structure, nodeElement);
					if (VendorContext.IsStopNodeID(sMappedId))
						WriteStopEvent(structure, nodeElement);
					// Event - these are the only events that ARE NOT START/STOP
					if (sMappedId == FileNetBPMNConstants.EVENT_INTERMEDIATE_ID
						|| sMappedId == Constants.EVENT_INTERMEDIATE_COMPENSATION_ID
						|| sMappedId == FileNetBPMNConstants.EVENT_INTERMEDIATE_ERROR_ID
						|| sMappedId == FileNetBPMNConstants.EVENT_INTERMEDIATE_LINK_ID
						|| sMappedId == FileNetBPMNConstants.EVENT_INTERMEDIATE_MESSAGE_ID
						|| sMappedId == FileNetBPMNConstants.EVENT_INTERMEDIATE_MULTIPLE_ID
						|| sMappedId == FileNetBPMNConstants.EVENT_INTERMEDIATE_RULE_ID
						|| sMappedId == FileNetBPMNConstants.EVENT_INTERMEDIATE_TIMER_ID
						|| sMappedId == FileNetBPMNConstants.EVENT_INTERMEDIATE_CANCEL_ID)
						WriteIntermediateEvent(structure, nodeElement, null);
					// Subflow
					else if (sMappedId == Constants.SUB_PROCESS_ID 
						|| sMappedId == FileNetBPMNConstants.COLAPSED_SUBPROCESS_ID
						|| sMappedId == FileNetBPMNConstants.EXPANDED_SUBPROCESS_ID
						|| sMappedId == FileNetBPMNConstants.TRANSACTION_ID)
						writeImplementationSubFlow(structure, nodeElement, null);

					// Task
					else if (sMappedId == Constants.TASK_ID
						&& (structure.getExtendedParamList(nodeElement) == null || structure.getExtendedParamList(nodeElement).Count == 0))
						writeImplementationTask(structure, nodeElement, null,false);

					else if (sMappedId == FileNetBPMNConstants.GATEWAY_AND_JOIN_ID
						|| sMappedId == FileNetBPMNConstants.GATEWAY_AND_SPLIT_ID
						|| sMappedId == FileNetBPMNConstants.GATEWAY_COMPLEX_JOIN_ID
						|| sMappedId == FileNetBPMNConstants.GATEWAY_COMPLEX_SPLIT_ID
						|| sMappedId == FileNetBPMNConstants.GATEWAY_OR_JOIN_ID
						|| sMappedId == FileNetBPMNConstants.GATEWAY_OR_SPLIT_ID
						|| sMappedId == FileNetBPMNConstants.GATEWAY_XOR_JOIN_ID
						|| sMappedId == FileNetBPMNConstants.GATEWAY_XOR_SPLIT_ID
						|| sMappedId == FileNetBPMNConstants.GATEWAY_XOR_DATA_BASED_ID
						|| sMappedId == FileNetBPMNConstants.GATEWAY_XOR_EVENT_BASED_ID)
					{
						// Gateways get a Route followed by TransitionRestrictions, which is the
						// order these children take inside Activity.
						writeRoute(structure, nodeElement, null);
						writeTransitionRestrictions(structure, nodeElement);
					}

					// Performer is written even when empty, as an empty element.
					sosaConstant = structure.getExtendedDataValueByName(nodeElement, "Performer");
					xmlWriter.WriteElementString("Performer", sosaConstant);

					// Move extended attribute data to the ExtendedAttributes on Element
					string[] saExemption = {"Id", "Name", "Description", "Performer",
											"Performers", "performer", "performers"};
					writeExtendedDatas_To_ExtendedAttributes(nodeElement, saExemption);

					// Write Unimported info
					writeNodeUnimportedData(XmlHelper.getAttributeValue(nodeElement, "visioid"), XmlHelper.getAttributeValue(nodeElement, "toolid"),
											XmlHelper.getAttributeValue(nodeElement, "page"));

					// tot_info
					writeNodeGraphicsInfo(nodeElement, structure);

					xmlWriter.WriteEndElement();
				}
				catch(VelteviaException ex)
				{
					ex.TraceError();
					throw ex;
				}
				catch(Exception e)
				{
					VelteviaException ex = new VelteviaException(e);
					ex.ProcessError();
					throw ex;
				}
			}
		}

		private bool writeTransitionRestrictions(Structure structure, XmlElement nodeElement)
		{
			bool written = false;
			bool bSplit=false;
			bool bJoin=false;
			// The default is only used when a join or split flag is set below; the AND split and
			// the data-based and event-based XOR gateways set neither flag, so no restrictions are
			// written for them.
			string sData = "XOR";
			string sMappedId =  structure.getNodeMappedId(nodeElement);

			if (sMappedId == FileNetBPMNConstants.GATEWAY_AND_JOIN_ID)
			{
				sData = "AND";
				bJoin=true;
			}
			else if (sMappedId == FileNetBPMNConstants.GATEWAY_COMPLEX_JOIN_ID)
			{
				sData = "Complex";
				bJoin=true;
			}
			else if (sMappedId == FileNetBPMNConstants.GATEWAY_OR_JOIN_ID)
			{
				sData = "OR";
				bJoin=true;
			}
			else if (sMappedId == FileNetBPMNConstants.GATEWAY_XOR_JOIN_ID)
			{
				sData = "XOR";
				bJoin=true;
			}
			else if (sMappedId == FileNetBPMNConstants.GATEWAY_XOR_SPLIT_ID)
			{
				sData = "XOR";
				bSplit=true;
			}
			else if (sMappedId == FileNetBPMNConstants.GATEWAY_OR_SPLIT_ID)
			{
				sData = "OR";
				bSplit=true;
			}
			else if (sMappedId == FileNetBPMNConstants.GATEWAY_COMPLEX_SPLIT_ID)
			{
				// The split form is written as "COMPLEX" while the join form above is written as
				// "Complex"; each string goes out exactly as shown.
				sData = "COMPLEX";
				bSplit=true;
			}
			if(bJoin || bSplit)
			{
				written = true;
				xmlWriter.WriteStartElement("TransitionRestrictions");
				xmlWriter.WriteStartElement("TransitionRestriction");
			
				if(bJoin)
				{
					xmlWriter.WriteStartElement("Join");
					xmlWriter.WriteAttributeString("Type", sData);
					xmlWriter.WriteEndElement();
				}
				if(bSplit)
				{
					xmlWriter.WriteStartElement("Split");
					xmlWriter.WriteAttributeString("Type", sData);
					// Each outgoing edge adds a TransitionRef with its out id; when there are
					// none, TransitionRefs is left out and Split is written empty except for its
					// Type.
					XmlNodeList xnl = structure.getEdgesOut(nodeElement);
					if (xnl != null && xnl.Count > 0)
					{
						xmlWriter.WriteStartElement("TransitionRefs");
						for (int j = 0; j < xnl.Count; j++)
						{
							XmlElement ele = (XmlElement)xnl[j];
							xmlWriter.WriteStartElement("TransitionRef");
							xmlWriter.WriteAttributeString("Id", structure.getNodeOutId(ele).ToString());
							xmlWriter.WriteEndElement();
						}
						xmlWriter.WriteEndElement();
					}
					xmlWriter.WriteEndElement();
				}
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}
			return (written);
		}

		private void writeRoute(Structure structure, XmlElement nodeElement, XmlNode orgininalParentNode)
		{
			try
			{
				xmlWriter.WriteStartElement("Route");
				string sRouteType =  structure.getNodeMappedId(nodeElement);

				// Join and split forms of each gateway kind share one GatewayType value.
				if (sRouteType == FileNetBPMNConstants.GATEWAY_AND_JOIN_ID
					|| sRouteType == FileNetBPMNConstants.GATEWAY_AND_SPLIT_ID)
				{
					xmlWriter.WriteAttributeString("GatewayType", "AND");
				}
				else if (sRouteType == FileNetBPMNConstants.GATEWAY_COMPLEX_JOIN_ID
					|| sRouteType == FileNetBPMNConstants.GATEWAY_COMPLEX_SPLIT_ID)
				{
					xmlWriter.WriteAttributeString("GatewayType", "Complex");
				}
				else if (sRouteType == FileNetBPMNConstants.GATEWAY_OR_JOIN_ID
					|| sRouteType == FileNetBPMNConstants.GATEWAY_OR_SPLIT_ID)
				{
					xmlWriter.WriteAttributeString("GatewayType", "OR");
				}
				else if (sRouteType == FileNetBPMNConstants.GATEWAY_XOR_JOIN_ID 
					|| sRouteType == FileNetBPMNConstants.GATEWAY_XOR_SPLIT_ID)
				{
					xmlWriter.WriteAttributeString("GatewayType", "XOR");
				}
				else if (sRouteType == FileNetBPMNConstants.GATEWAY_XOR_DATA_BASED_ID)
				{
					xmlWriter.WriteAttributeString("GatewayType", "XOR");
					xmlWriter.WriteAttributeString("XORType", "Data");
					// The stored MarkerVisible value is lowercased, so "True" becomes "true".
					xmlWriter.WriteAttributeString("MarkerVisible", structure.getExtendedDataValueByName(nodeElement, "MarkerVisible").ToLower());
				}
				else if (sRouteType == FileNetBPMNConstants.GATEWAY_XOR_EVENT_BASED_ID)
				{
					xmlWriter.WriteAttributeString("GatewayType", "XOR");
					// Instantiate is written only when the node has that extended data, and its
					// value is copied unchanged.
					if (structure.hasExtendedDataElementByName(nodeElement, "Instantiate"))
					{
						xmlWriter.WriteAttributeString("Instantiate", structure.getExtendedDataValueByName(nodeElement, "Instantiate"));
					}
				}
				xmlWriter.WriteEndElement();
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		private void writeImplementationTask(Structure structure, XmlElement nodeElement, XmlNode originalParentNode,bool onlyIfHas)
		{
			bool bHasAny=false;
			try
			{
				xmlWriter.WriteStartElement("Implementation");
				xmlWriter.WriteStartElement("Task");
				bHasAny=true;

				if(bHasAny)
				{
					xmlWriter.WriteStartElement("TaskApplication");
					// The TaskApplication id is "task" plus the node's newid, so newid 7 gives
					// "task7", the same form writeImplementation uses for tasks with parameters.
					xmlWriter.WriteAttributeString("Id", "task" + structure.getNodeNewId(nodeElement).ToString());
					xmlWriter.WriteEndElement();
				}
				else
				{
					xmlWriter.WriteStartElement("No");
					xmlWriter.WriteEndElement();
				}

				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		private void writeImplementationSubFlow(Structure structure, XmlElement nodeElement, XmlNode originalParentNode)
		{
			try
			{
				xmlWriter.WriteStartElement("Implementation");
				xmlWriter.WriteStartElement("SubFlow");
				// The SubFlow id is written as an empty string; it is not linked to any process
				// id.
				xmlWriter.WriteAttributeString("Id", string.Empty);
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		private void WriteIntermediateEvent(Structure structure, XmlElement nodeElement, XmlNode originalParentNode)
		{
			string sData = null;
			xmlWriter.WriteStartElement("Event");
			xmlWriter.WriteStartElement("IntermediateEvent");
			sData = structure.getNodeMappedId(nodeElement);
			// Each intermediate-event id maps to one Trigger value; any other id, including the
			// plain intermediate event, gets None.
			if (sData == Constants.EVENT_INTERMEDIATE_COMPENSATION_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Compensation");
			}
			else if (sData == FileNetBPMNConstants.EVENT_INTERMEDIATE_ERROR_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Error");
			}
			else if (sData == FileNetBPMNConstants.EVENT_INTERMEDIATE_LINK_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Link");
			}
			else if (sData == FileNetBPMNConstants.EVENT_INTERMEDIATE_MESSAGE_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Message");
			}
			else if (sData == FileNetBPMNConstants.EVENT_INTERMEDIATE_MULTIPLE_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Multiple");
			}
			else if (sData == FileNetBPMNConstants.EVENT_INTERMEDIATE_RULE_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Rule");
			}
			else if (sData == FileNetBPMNConstants.EVENT_INTERMEDIATE_TIMER_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Timer");
			}
			else if (sData == FileNetBPMNConstants.EVENT_INTERMEDIATE_CANCEL_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Cancel");
			}
			else
			{
				xmlWriter.WriteAttributeString("Trigger", "None");
			}
			xmlWriter.WriteEndElement();//end intermediateevent
			xmlWriter.WriteEndElement();//end event
		}

		protected void writeNodeUnimportedData(string sVisioID, string sToolID, string sPage)
		{
			// Shapes without a visioid have no imported original, so nothing extra is written for
			// them. A visioid that is not numeric makes int.Parse throw, and the catch below
			// rethrows that as a VelteviaException.
			if (sVisioID.Length > 0)
			{
				try
				{
					int id = (int)TheCurrentDocID;
					XmlElement xn = ExportContext.GetOriginalNode(id.ToString(),
																	TheCurrentDoc.Pages.get_Item(sPage).ID,
																	int.Parse(sVisioID),
																	sToolID);
					if (xn != null)
					{
						foreach (XmlNode child in ((XmlNode)xn).SelectNodes("*"))
						{
							// Children named in _htRecNodes are skipped because writeActivity
							// regenerates them; all others in the original node are copied.
							if (!_htRecNodes.Contains(child.Name))
							{
								xmlWriter.WriteRaw(child.OuterXml);
							}
						}
					}
				}
				catch(VelteviaException ex)
				{
					ex.TraceError();
					throw ex;
				}
				catch(Exception e)
				{
					VelteviaException ex = new VelteviaException(e);
					ex.ProcessError();
					throw ex;
				}
			}
		}

		/**************************************************************************************************/
		/* Transition
		/**************************************************************************************************/

		protected override void writeTransitions(XmlElement processElement, Structure structure)
		{
			xmlWriter.WriteStartElement("Transitions");
			try
			{
				// The base class fills Transitions; copied original transitions are appended after
				// it, still inside Transitions.
				base.writeTransitions(processElement, structure);
				// Special bPM Normalization and bPM-iable XSLTs will remove this
				// So DONT DO IT during normalization or rendering 
				if(!ExtractRegion)
					writeExtraTransitions(processElement);
			}

			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
			xmlWriter.WriteEndElement(); //transitions
		}

		protected void writeExtraTransitions(XmlElement processElement)
		{
			XmlNodeList transitions;
			try
			{
				int id = (int)TheCurrentDocID;
				// Unimported transitions are keyed by document id and numeric page id, the same
				// way as unimported activities.
				transitions = ExportContext.GetUnimportedTransitions(id.ToString(), Convert.ToInt32(structure.getProcessVisioPageId(processElement)));
				if (transitions != null)
				{
					foreach (XmlNode child in transitions)
					{
						if (child.Attributes["InternalID"] != null)
						{
							// The InternalID attribute is removed before writing so it does not
							// appear in the exported transition.
							child.Attributes.Remove(child.Attributes["InternalID"]);
						}
						xmlWriter.WriteRaw(child.OuterXml);
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		protected override void writeTransition(XmlElement edgeElement, XmlElement processElement, Structure structure)
		{
			string sData = "";
			//skip pool and laneedge
			if (structure.getNodeShouldExport(edgeElement))
			{
				try
				{
					// exclude If edge is connected to either a Pool or Lane
					XmlElement from = structure.getEdgeFromNode(edgeElement);
					XmlElement to = structure.getEdgeToNode(edgeElement);
					// An edge missing either end node produces no Transition at all.
					if (from != null && to != null)
					{
						xmlWriter.WriteStartElement("Transition");
						int iID = structure.getNodeNewId(edgeElement);
						sData = iID.ToString();
						xmlWriter.WriteAttributeString("Id", sData);
						// Name falls back in three steps: extended data Name, then original name,
						// then visible text.
						sData = structure.getExtendedDataValueByName(edgeElement, "Name");
						if (sData.Length <= 0)
						{
							sData = structure.getNodeOriginalName(edgeElement);
							if (sData.Length <= 0)
							{
								sData = structure.getNodeText(edgeElement);
							}
						}
						xmlWriter.WriteAttributeString("Name",sData);

						// From and To are the newid values of the end nodes, matching the Ids
						// written for those activities.
						iID = structure.getNodeNewId(from);
						sData = iID.ToString();
						xmlWriter.WriteAttributeString("From", sData);
						iID = structure.getNodeNewId(to);
						sData = iID.ToString();
						xmlWriter.WriteAttributeString("To", sData);
						// Quantity is always written as 1.
						sData = "1"; //Const
						xmlWriter.WriteAttributeString("Quantity", sData);
						// visible text
						xmlWriter.WriteAttributeString(VPREFIX + "Text", structure.getNodeText(edgeElement));
						// Description
						sData = Utilities.shortenString(structure.getExtendedDataValueByName(edgeElement, "Description"), MAXDESCRIPTIONLENGTH);
						if (sData.Length <= 0)
						{
							sData = structure.getNodeText(edgeElement);
						}
						xmlWriter.WriteElementString("Description", sData);

						// Move extended attribute data to the ExtendedAttributes on transition
						string[] saExemption = {"Id", "Name", "Description"};
						writeExtendedDatas_To_ExtendedAttributes(edgeElement, saExemption);

						// Write Unimported info
						writeTranUnimportedData(XmlHelper.getAttributeValue(edgeElement, "visioid"), XmlHelper.getAttributeValue(edgeElement, "toolid"),
							XmlHelper.getAttributeValue(edgeElement, "page"));
							
						// Condition comes after the copied original children and before
						// ConnectorGraphicsInfos.
						writeTransitionCondition(structure, edgeElement);

						// tot_info
						writeConnectorGraphicsInfo(edgeElement, structure);

						xmlWriter.WriteEndElement();
					}
				}
				catch(VelteviaException ex)
				{
					ex.TraceError();
					throw ex;
				}
				catch(Exception e)
				{
					VelteviaException ex = new VelteviaException(e);
					ex.ProcessError();
					throw ex;
				}
			}
		}
		private void writeTransitionCondition(Structure structure, XmlElement edgeElement)
		{

			string sConditionType =  structure.getNodeMappedId(edgeElement);
			string sConditionVal =  null;
			if (sConditionType == FileNetBPMNConstants.TRANSITION_CONDITIONAL_FLOW_ID)
			{
				// Only conditional, default and exception flows get a Condition; other connector
				// kinds leave the value null and write nothing.
				sConditionVal = "CONDITION";
			}
			else if (sConditionType == FileNetBPMNConstants.TRANSITION_DEFAULT_FLOW_ID)
			{
				sConditionVal = "OTHERWISE";
			}
			else if (sConditionType == FileNetBPMNConstants.TRANSITION_EXCEPTION_FLOW_ID)
			{
				sConditionVal = "EXCEPTION";
			}
			if (sConditionVal != null)
			{
				xmlWriter.WriteStartElement("Condition");
				xmlWriter.WriteAttributeString("Type", sConditionVal);
				sConditionVal = structure.getExtendedDataValueByName(edgeElement, "ConditionExpression");
				// An empty ConditionExpression falls back to the edge's visible text.
				if (sConditionVal.Length == 0)
				{
					sConditionVal = structure.getNodeText(edgeElement);
				}
				// WriteString escapes markup characters, so an expression such as a < b is written
				// as text, not as XML.
				xmlWriter.WriteString(sConditionVal);
				xmlWriter.WriteEndElement();//end condition
			}
		}
		private void writeExtendedDatas_To_ExtendedAttributes(XmlElement edgeElement, string[] exemptionList)
		{
			//read extended data and write under <ExtendedAttributes>
			string xPath = "extended/data";
			string xpThis = "[@name!='";
			string xpAnd = "' and @name!='";
			string xpThat = "']";
			string xpBuild = null;
			int iNum;
			System.Xml.XPath.XPathNavigator xpnNodes = null;
			System.Xml.XPath.XPathNodeIterator xpnIter = null;
			XmlElement xeData = null;
			try
			{
				iNum = exemptionList.Length;
				// For {"Id","Name","Description"} the loop builds extended/data[@name!='Id' and
				// @name!='Name' and @name!='Description']; an empty list leaves the bare path and
				// selects all data.
				xpBuild = xPath;
				if (iNum > 0)
				{
					xpBuild += xpThis + exemptionList[0];
					for(int j = 1; j < iNum; j++)
					{
						xpBuild += xpAnd + exemptionList[j];
					}
					xpBuild += xpThat;
				}
				xpnNodes = edgeElement.CreateNavigator();
				// In XPath a != test against a missing attribute is false, so data elements with
				// no name attribute are never selected.
				xpnIter = xpnNodes.Select(xpBuild);

				// ExtendedAttributes is written even when nothing is selected, leaving an empty
				// element.
				xmlWriter.WriteStartElement("ExtendedAttributes");
				while(xpnIter.MoveNext())
				{
					// The navigator wraps DOM nodes, so IHasXmlNode recovers the underlying
					// element to read its attributes.
					xeData = (XmlElement)((System.Xml.IHasXmlNode)xpnIter.Current).GetNode();
					if (xeData != null)
					{
						writeDataToExtendedAttribute(xeData);
					}
				}
				xmlWriter.WriteEndElement();
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}
		private void writeDataToExtendedAttribute(XmlElement node)
		{
			xmlWriter.WriteStartElement("ExtendedAttribute");
			// The entry's Name comes from the data's xmltargetnode attribute, not from the name
			// attribute used for the exclusion test.
			xmlWriter.WriteAttributeString("Name", XmlHelper.getAttributeValue(node, "xmltargetnode"));
			xmlWriter.WriteAttributeString("Value", XmlHelper.getAttributeValue(node, "value"));
			xmlWriter.WriteEndElement();
		}
		protected void writeTranUnimportedData(string sVisioID, string sToolID, string sPage)
		{
			try
			{
				// Without a visioid there is no original transition to look up, so nothing extra
				// is written.
				if (sVisioID.Length > 0)
				{
					int id = (int)TheCurrentDocID;
					// A visioid that is not numeric makes int.Parse throw, which the catch below
					// rethrows wrapped as VelteviaException.
					XmlElement xn = ExportContext.GetOriginalTran(id.ToString(), TheCurrentDoc.Pages.get_Item(sPage).ID, int.Parse(sVisioID), sToolID);
					if (xn != null)
					{
						foreach (XmlNode child in ((XmlNode)xn).SelectNodes("*"))
						{
							// Children named in _htRecTran are regenerated by writeTransition, so
							// only the other original children are copied.
							if (!_htRecTran.Contains(child.Name))
							{
								xmlWriter.WriteRaw(child.OuterXml);
							}
						}
					}
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		/**************************************************************************************************/
		/* Event
		/**************************************************************************************************/
		private void WriteStartEvent(Structure structure, XmlElement nodeElement)
		{
			string sId = structure.getNodeMappedId(nodeElement);
			xmlWriter.WriteStartElement("Event");
			xmlWriter.WriteStartElement("StartEvent");
			// Each start-event id maps to one Trigger value; any other id gets None.
			if (sId == FileNetBPMNConstants.EVENT_START_LINK_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Link");
			}
			else if (sId == FileNetBPMNConstants.EVENT_START_MULTIPLE_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Multiple");
			}
			else if (sId == FileNetBPMNConstants.EVENT_START_RULE_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Rule");
			}
			else if (sId == FileNetBPMNConstants.EVENT_START_TIMER_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Timer");
			}
			else if (sId == FileNetBPMNConstants.EVENT_START_MESSAGE_ID)
			{
				xmlWriter.WriteAttributeString("Trigger", "Message");
			}
			else
			{
				xmlWriter.WriteAttributeString("Trigger", "None");
			}
			xmlWriter.WriteEndElement();//end startEvent
			xmlWriter.WriteEndElement();//end Event
		}

		private void WriteStopEvent(Structure structure, XmlElement nodeElement)
		{
			xmlWriter.WriteStartElement("Event");
			xmlWriter.WriteStartElement("EndEvent");
			string sId = structure.getNodeMappedId(nodeElement);
			// Each end-event id maps to one Result value; any other id gets None.
			if (sId == FileNetBPMNConstants.EVENT_END_COMPENSATION_ID)
			{
				xmlWriter.WriteAttributeString("Result", "Compensation");
			}
			else if (sId == FileNetBPMNConstants.EVENT_END_ERROR_ID)
			{
				xmlWriter.WriteAttributeString("Result", "Error");
			}
			else if (sId == FileNetBPMNConstants.EVENT_END_LINK_ID)
			{
				xmlWriter.WriteAttributeString("Result", "Link");
			}
			else if (sId == FileNetBPMNConstants.EVENT_END_MESSAGE_ID)
			{
				xmlWriter.WriteAttributeString("Result", "Message");
			}
			else if (sId == FileNetBPMNConstants.EVENT_END_MULTIPLE_ID)
			{
				xmlWriter.WriteAttributeString("Result", "Multiple");
			}
			else if (sId == FileNetBPMNConstants.EVENT_END_TERMINATE_ID)
			{
				xmlWriter.WriteAttributeString("Result", "Terminate");
			}
			else if (sId == FileNetBPMNConstants.EVENT_END_CANCEL_ID)
			{
				xmlWriter.WriteAttributeString("Result", "Cancel");
			}
			else
			{
				xmlWriter.WriteAttributeString("Result", "None");
			}
			xmlWriter.WriteEndElement();//end endEvent
			xmlWriter.WriteEndElement();//end event
		}

		/**************************************************************************************************/
		/* DataField
		/**************************************************************************************************/
		protected override void writeDataFields(Structure structure, XmlElement processElement)
		{
			// Process-level data fields are numbered after the package-level ones rather than from
			// 1.
			writeDataFields(structure, processElement, false);
		}

		protected void writeDataFields(Structure structure, XmlElement processElement, bool isPackageLevel)
		{
			try
			{
				XmlNodeList fieldNodes = structure.getExtendedDataFieldList(processElement);
				// Package fields start from 0 so the first gets Id 1; process fields start from
				// the stored package count, so with 3 package fields a process's fields get 4, 5
				// and so on, and every process restarts from 4.
				int iDataFieldLen = isPackageLevel?0:this._packageDataFielsdCount;
				if (fieldNodes != null)
				{
					IEnumerator xmlIter = fieldNodes.GetEnumerator();
					xmlWriter.WriteStartElement("DataFields");
					while(xmlIter.MoveNext())
					{
						iDataFieldLen++;
						XmlNode xmlData = (XmlNode)xmlIter.Current;
						// The counter is raised before writing, so Ids start at one above the
						// starting value.
						writeDataField(structure, (XmlElement)xmlData, iDataFieldLen);
						//create a link to this datafield for use by FormalParams and ActualParams
						structure.setExtendedDataFieldIndexID((XmlElement)xmlData, iDataFieldLen);
					}
					xmlWriter.WriteEndElement();
				}
				// Only the package pass stores its final count; when it finds no fields the count
				// stays 0.
				if (isPackageLevel)
				{
					this._packageDataFielsdCount = iDataFieldLen;
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}
		protected override void writeDataField(Structure structure, XmlElement xnDataField, int iIDCounter)
		{
			xmlWriter.WriteStartElement("DataField");
			xmlWriter.WriteAttributeString("Id", iIDCounter.ToString());
			xmlWriter.WriteAttributeString("Name", structure.getExtendedDataFieldName(xnDataField));
			// The value is uppercased, so a boolean true is written as TRUE.
			xmlWriter.WriteAttributeString("IsArray", structure.getExtendedDataFieldIsArray(xnDataField).ToString().ToUpper());
			xmlWriter.WriteStartElement("DataType");
			
			bool bIsDeclaredType=false;
			// GetDataFieldType decides between a DeclaredType reference and a BasicType from the
			// field's type name.
			string sType = GetDataFieldType(structure.getExtendedDataFieldType(xnDataField), out bIsDeclaredType);
			if(bIsDeclaredType)
			{
				xmlWriter.WriteStartElement("DeclaredType");
				xmlWriter.WriteAttributeString("Id", sType);
				xmlWriter.WriteEndElement();
			}
			else
			{
				xmlWriter.WriteStartElement("BasicType");
				xmlWriter.WriteAttributeString("Type", sType);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
			// InitialValue and Length are fixed, empty and 0, not read from the field.
			xmlWriter.WriteElementString("InitialValue", "");
			xmlWriter.WriteElementString("Length", "0");
			xmlWriter.WriteElementString("Description", structure.getExtendedDataFieldDescription(xnDataField));
			xmlWriter.WriteEndElement();
		}

		/**************************************************************************************************/
		/* FormalParameter
		/**************************************************************************************************/
		protected void WriteFormalParameters(Structure structure, XmlElement processElement)
		{
			try
			{
				// When the process has no formal parameter list, no FormalParameters element is
				// written.
				XmlNodeList fieldNodes = structure.getExtendedFormalParamList(processElement);

				if (fieldNodes != null)
				{
					IEnumerator xmlIter = fieldNodes.GetEnumerator();
					xmlWriter.WriteStartElement("FormalParameters");
					while(xmlIter.MoveNext())
					{
						XmlNode xmlData = (XmlNode)xmlIter.Current;
						WriteFormalParameter(structure, (XmlElement)xmlData);
					}
					xmlWriter.WriteEndElement();
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		protected void WriteFormalParameter(Structure structure, XmlElement xnFormalParam)
		{
			try
			{
				xmlWriter.WriteStartElement("FormalParameter");
				// The formal parameter's name is used as its Id, which is also what
				// writeActualParameter writes when a reference resolves to a formal parameter.
				xmlWriter.WriteAttributeString("Id", structure.getExtendedFormalParameterName(xnFormalParam));
				// Every formal parameter is written with mode INOUT.
				xmlWriter.WriteAttributeString("Mode", "INOUT");
				xmlWriter.WriteStartElement("DataType");
				bool bIsDeclaredType = false;
				string sType = GetDataFieldType(structure.getExtendedFormalParameterType(xnFormalParam), out bIsDeclaredType);
				if(bIsDeclaredType)
				{
					xmlWriter.WriteStartElement("DeclaredType");
					xmlWriter.WriteAttributeString("Id", sType);
					xmlWriter.WriteEndElement();
				}
				else
				{
					xmlWriter.WriteStartElement("BasicType");
					xmlWriter.WriteAttributeString("Type", sType);
					xmlWriter.WriteEndElement();
				}
				xmlWriter.WriteEndElement();
				xmlWriter.WriteElementString("Description", structure.getExtendedFormalParameterDescription(xnFormalParam));
				xmlWriter.WriteEndElement();
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		/**************************************************************************************************/
		/* ActualParameters - under ActivityNode
		/**************************************************************************************************/
		protected override void writeImplementation(Structure structure, XmlElement nodeElement, string sActivityID)
		{
			try
			{
				XmlNodeList xnl = structure.getExtendedParamList(nodeElement);

				// Nothing is written when the node has no parameters; writeActivity then takes the
				// plain Task branch instead.
				if (xnl != null && xnl.Count > 0)
				{
					xmlWriter.WriteStartElement("Implementation");
					xmlWriter.WriteStartElement("Task");
					xmlWriter.WriteStartElement("TaskApplication");
					xmlWriter.WriteAttributeString("Id", "task" + sActivityID);
					// Actual parameters are resolved against the process that owns the node, not
					// the process being written.
					writeActualParameters(structure, xnl, structure.getNodeOwnerProcess(nodeElement));
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		protected override void writeActualParameters(Structure structure, XmlNodeList xnlDataFields, XmlElement processElement)
		{
			if (xnlDataFields != null && xnlDataFields.Count>0)
			{
				XmlNode xmlData;
				IEnumerator xmlIter = xnlDataFields.GetEnumerator();
				if (xnlDataFields.Count > 0)
				{
					// One ActualParameters element wraps all parameters of this activity.
					xmlWriter.WriteStartElement("ActualParameters");
				}
				while(xmlIter.MoveNext())
				{
					xmlData = (XmlNode)xmlIter.Current;
					writeActualParameter(structure, (XmlElement)xmlData,processElement);
				}
				if (xnlDataFields.Count > 0)
				{
					xmlWriter.WriteEndElement();
				}
			}
		}


		protected override void writeActualParameter(Structure structure, XmlElement xeDataField, XmlElement elemProcess)
		{
			//first determine whether it is an extended data attrib or FORMAL PARAM
			//then look up the "MASTER" data field to get it's sequence id - that's the id we will write out
			String id = "";

			String refID = XmlHelper.getAttributeValue(xeDataField, "refId", string.Empty);
			
			// A parameter without refId writes nothing.
			if (refID.Length > 0)
			{
				// Resolution order: data field of the process, then data field of the package;
				// either gives the numeric index id set by writeDataFields, which must have run
				// for that field first.
				System.Xml.XmlElement xeMasterDataField = structure.getExtendedDataFieldElementByID(elemProcess, refID , false);
				if (xeMasterDataField == null)
				{
					// We may need to search in Package
					XmlElement packageElement = structure.getProcessesElement();

					xeMasterDataField = structure.getExtendedDataFieldElementByID(packageElement, refID , false);
				}
				if (xeMasterDataField != null)
				{
					id = structure.getExtendedDataFieldIndexID(xeMasterDataField).ToString();
				}
				else
				{
					// Only when no data field matches is the id treated as a formal parameter of
					// the process, whose name becomes the written value.
					xeMasterDataField = structure.getExtendedFormalParameterElementByID(elemProcess, refID , false);
					if (xeMasterDataField != null)
					{
						id = structure.getExtendedFormalParameterName(xeMasterDataField).ToString();
					}
				}
				// A reference found nowhere, or one that yields an empty id, writes nothing.
				if(xeMasterDataField != null && id.Length > 0)
				{
					xmlWriter.WriteElementString("ActualParameter", id);
				}
			}
		}
		//-- merges same-named pools/lanes and adds the default pool and lane
		protected override void addDefaultPoolLane(Structure structure)
		{
			try
			{
				// Same-named pools and lanes are merged before the default pool and lane are
				// added, each of which gets its own fresh unique id.
				structure.structureMergeSameNamePoolsLanes();
				structure.structureAddDefaultPool_andLane(VelteviaContext.GetUniqueID, VelteviaContext.GetUniqueID);
			}
			catch(VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		/// XPDL utility functions
		///
		/**************************************************************************************************/
		/* TypeDeclaration
		/**************************************************************************************************/
		private void WriteTypeDeclarations()
		{
			// Three declared types, attachment, participant and xml, all based on STRING; their
			// ids are the values GetDataFieldType returns for declared types.
			xmlWriter.WriteStartElement("TypeDeclarations");

			xmlWriter.WriteStartElement("TypeDeclaration");
			xmlWriter.WriteAttributeString("Id", "attachment");
			xmlWriter.WriteAttributeString("Name","attachment");
			xmlWriter.WriteStartElement("BasicType");
			xmlWriter.WriteAttributeString("Type", "STRING");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("TypeDeclaration");
			xmlWriter.WriteAttributeString("Id", "participant");
			xmlWriter.WriteAttributeString("Name","participant");
			xmlWriter.WriteStartElement("BasicType");
			xmlWriter.WriteAttributeString("Type", "STRING");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("TypeDeclaration");
			xmlWriter.WriteAttributeString("Id", "xml");
			xmlWriter.WriteAttributeString("Name","xml");
			xmlWriter.WriteStartElement("BasicType");
			xmlWriter.WriteAttributeString("Type", "STRING");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
		}
		protected string GetDataFieldType(string typeId,out bool isDeclaredType)
		{
			isDeclaredType = false;
			// The switch is case-sensitive and a null type goes to default, so for example
			// "Integer" or a missing type both become STRING.
			switch (typeId)
			{
				case "string":
					return ("STRING");
				case "integer":
					return ("INTEGER");
				case "boolean":
					return ("BOOLEAN");
				case "datetime":
					return ("DATETIME");
				case "float":
					return ("FLOAT");
				case "xml":
					// The three declared types return ids that exist in WriteTypeDeclarations;
					// workflowGroup maps to the participant declaration.
					isDeclaredType = true;
					return ("xml");
				case "workflowGroup":
					isDeclaredType = true;
					return ("participant");
				case "attachment":
					isDeclaredType = true;
					return ("attachment");
				default:
					return ("STRING");
			}
		}
		#endregion
		#region Private/Protected class memebers
		private const int MAXNAMELENGTH = 30;
		/// <summary>
		/// Cap applied to activity and transition descriptions through Utilities.shortenString.
		/// </summary>
		private const int MAXDESCRIPTIONLENGTH = 128;
		/// <summary>
		/// Prefix bound to the visioExt namespace declared on Package; elements and attributes
		/// using it are valid only inside that document.
		/// </summary>
		private const string VPREFIX = "visioExt:";
		/// <summary>
		/// Original node children with these names are regenerated by writeActivity, so
		/// writeNodeUnimportedData does not copy them.
		/// </summary>
		private string[] _saRecognizedNodes = {"Description", "Performer", "NodeGraphicsInfo"};
		/// <summary>
		/// Original transition children with these names are regenerated by writeTransition, so
		/// writeTranUnimportedData does not copy them.
		/// </summary>
		private string[] _saRecognizedTran = {"Description", "ConnectorGraphicsInfo"};
		private Hashtable _htRecNodes;
		private Hashtable _htRecTran;
		/// <summary>
		/// Package-level DataField count, set while the package is written and used as the starting
		/// number for each process's fields.
		/// </summary>
		private int _packageDataFielsdCount = 0;
		/// <summary>
		/// Activity-set ids already written in this export; reset by markActivitySetProcesses and
		/// filled by writeActivitySet.
		/// </summary>
		private ArrayList _exportedActivitySets;
		#endregion
	}
}
