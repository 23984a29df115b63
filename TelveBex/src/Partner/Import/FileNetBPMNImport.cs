/*
 * Reads an XPDL 2.0 package that uses the pf, pm and fn namespaces into the Structure model by
 * overriding the read hooks of FileImportBase. readFile registers those prefixes, readPackage
 * copies header data, and readProcess copies each WorkflowProcess's attributes, assignments, data
 * fields and pools before passing its activity and transition paths, and those of its activity
 * sets, to an inherited readProcess overload. readNode picks a shape for each activity through
 * getNodeMappedID, whose helpers mostly write to the inherited m_currentNodeElement, so they only
 * work while that field holds the node being read. ProcessPools wraps pool-less processes in a
 * lane and pool, and ProcessConnectors splits edges whose ends sit on different pages.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Xml;
using TelveBex.Utility.Language;

using TelveBex.Utility;
using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;

using TelveBex.Partner.Shapes;

namespace TelveBex.Partner.Import
{
	/// <summary>
	/// Imports FileNet process modeler XPDL files.
	/// </summary>
	public class FileNetBPMNImport: FileImportBase
	{
		/// <summary>
		/// Prefix bound to the XPDL 2.0 namespace in readFile; every path built here puts it before
		/// element names. readPools and getLaneList strip it again when the root element has no
		/// namespace, so unqualified documents still match.
		/// </summary>
		private const string PREFIX = "pf:";
		/// <summary>
		/// Namespace URI registered under the pm prefix. Besides the pm: extended-attribute
		/// queries, readArtifact passes it directly as the namespace of the DataObject text
		/// attribute, so both uses must keep the same URI.
		/// </summary>
		private const string NAME_SPACE_PM  = "http://www.filenet.com/process_modeler";
		/// <summary>
		/// Id of the activity set that readActivitySets is reading; it is null until the first set
		/// and reset to an empty string after each set is read.
		/// </summary>
		private string _sActivitySetID = null;
		/// <summary>
		/// Creates the importer for the given structure.
		/// </summary>
		public FileNetBPMNImport(Structure structure): base(structure)
		{
			// The shape helper uses m_structure, the same structure this importer fills, so both
			// work on one model.
			m_importShapes = new ShapeBase(m_structure);
		}

		/// <summary>
		/// Registers the fn, pf and pm prefixes before the base read runs, because every XPath in
		/// this class uses them with m_xmlNamespaceMgr; a query with a prefix the manager does not
		/// know throws an XPathException.
		/// </summary>
		protected override bool readFile()
		{
			// fn maps to the extension schema that holds elements such as fn:Field and
			// fn:Parameter.
			this.m_xmlNamespaceMgr.AddNamespace("fn","http://www.filenet.com/ns/fnpe/2005/07/pe/schema/XPDLExtensions");
			this.m_xmlNamespaceMgr.AddNamespace("pf","http://www.wfmc.org/2004/XPDL2.0alpha");
			this.m_xmlNamespaceMgr.AddNamespace("pm",NAME_SPACE_PM);
			// Error handling used by nearly every method here: a VelteviaException is traced and
			// rethrown as is, while any other exception is wrapped in a new VelteviaException,
			// processed and thrown, so callers see only that type.
			try
			{
				return base.readFile();
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Copies package-level header data onto the processes element before the base class reads
		/// the rest of the package. Each optional value is stored with setExtendedDataValueByName
		/// and then given an XML target node under the same name; a missing header element simply
		/// skips that pair.
		/// </summary>
		protected override void readPackage()
		{
			try
			{
				// The package name comes from the root element's Name attribute and is empty when
				// the attribute is missing.
				m_structure.setProcessesName(XmlHelper.getAttributeValue(m_xmlInputDocument.DocumentElement, XPDLConstants.ATT_NAME, string.Empty));
				// Description and Created live under PackageHeader, while Version and Author are
				// read from RedefinableHeader further down.
				System.Xml.XmlNode xnDescription = m_xmlInputDocument.DocumentElement.SelectSingleNode("./" + PREFIX + "PackageHeader/"+ PREFIX +"Description", m_xmlNamespaceMgr);
				if (xnDescription != null)
				{
					m_structure.setProcessesDescription(XmlHelper.getTextValue(xnDescription));
				}
				XmlNode xnCreationDate = m_xmlInputDocument.DocumentElement.SelectSingleNode("./"+ PREFIX + "PackageHeader/"+ PREFIX + "Created", m_xmlNamespaceMgr);
				if (xnCreationDate != null)
				{
					// The creation date is kept as raw text; no date parsing happens here.
					m_structure.setExtendedDataValueByName(m_structure.getProcessesElement(), XPDLConstants.XPDL_ELM_PACKAGE_CREATIONDATE, XmlHelper.getTextValue(xnCreationDate));
					m_structure.setExtendedDataXmlTargetNodeByName(m_structure.getProcessesElement(), XPDLConstants.XPDL_ELM_PACKAGE_CREATIONDATE, XPDLConstants.XPDL_ELM_PACKAGE_CREATIONDATE);
				}
				XmlNode xnVersion = m_xmlInputDocument.DocumentElement.SelectSingleNode("./"+ PREFIX + "RedefinableHeader/"+ PREFIX + "Version", m_xmlNamespaceMgr);
				if (xnVersion != null)
				{
					m_structure.setExtendedDataValueByName(m_structure.getProcessesElement(), XPDLConstants.XPDL_ELM_PACKAGE_VERSION, XmlHelper.getTextValue(xnVersion));
					m_structure.setExtendedDataXmlTargetNodeByName(m_structure.getProcessesElement(), XPDLConstants.XPDL_ELM_PACKAGE_VERSION, XPDLConstants.XPDL_ELM_PACKAGE_VERSION);
				}
				XmlNode xnAuthor = m_xmlInputDocument.DocumentElement.SelectSingleNode("./"+ PREFIX + "RedefinableHeader/"+ PREFIX + "Author", m_xmlNamespaceMgr);
				if (xnAuthor != null)
				{
					m_structure.setExtendedDataValueByName(m_structure.getProcessesElement(), XPDLConstants.XPDL_ELM_PACKAGE_AUTHOR, XmlHelper.getTextValue(xnAuthor));
					m_structure.setExtendedDataXmlTargetNodeByName(m_structure.getProcessesElement(), XPDLConstants.XPDL_ELM_PACKAGE_AUTHOR, XPDLConstants.XPDL_ELM_PACKAGE_AUTHOR);
				}
				// The date format is an ExtendedAttribute named DateFormat directly under the
				// root, in the pf namespace rather than pm.
				XmlNode xnDateFormat = m_xmlInputDocument.DocumentElement.SelectSingleNode("./"+ PREFIX + "ExtendedAttributes/"+ PREFIX + "ExtendedAttribute[@Name='DateFormat']", m_xmlNamespaceMgr);
				if (xnDateFormat != null)
				{
					string sDateFormat = XmlHelper.getAttributeValue(xnDateFormat,XPDLConstants.XPDL_ATT_VALUE, string.Empty);
					// An empty Value leaves importedDateFormat unchanged, so only a non-empty
					// format replaces whatever value it held before.
					if (sDateFormat.Length>0)
					{
						importedDateFormat = sDateFormat;
					}
				}
			
				// The base read runs after the header values and importedDateFormat are set.
				base.readPackage();
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Processes are identified through GetProcessNameIdentifier, the name-based lookup, with
		/// the current identifier passed along unchanged.
		/// </summary>
		protected override string GetProcessDataIdentifier(XmlElement processNode, string sCurrentIdentifier)
		{
			return GetProcessNameIdentifier(processNode, sCurrentIdentifier);
		}

		/// <summary>
		/// Reads an artifact element.
		/// </summary>
		/// <param name="xeCurrentArtifact">Destination node.</param>
		/// <param name="artifact">Source artifact element.</param>
		protected override void readArtifact(XmlElement xeCurrentArtifact, XmlElement artifact)
		{
			try
			{
				// The source Id becomes the node's new id ("0" when absent); associations and
				// message flows later find the node by this value through getProcessesNodeByNewId.
				m_structure.setNodeNewId(xeCurrentArtifact, XmlHelper.getAttributeValue(artifact, XPDLConstants.ATT_ID, "0"));
				string sName = XmlHelper.getAttributeValue(artifact, XPDLConstants.ATT_NAME, string.Empty);
				m_structure.setNodeName(xeCurrentArtifact, sName);
				m_structure.setNodeOriginalName(xeCurrentArtifact, sName);
				// The Description element fills the BPMN description first; for a data object a
				// non-empty pm text attribute below replaces it.
				XmlElement xeDescription = (XmlElement) artifact.SelectSingleNode("./"+PREFIX+"Description",m_xmlNamespaceMgr);
				if (xeDescription != null)
				{
					m_structure.setExtendedDataBPMNDescription(xeCurrentArtifact, XmlHelper.getTextValue(xeDescription));
				}
				string artifactType = XmlHelper.getAttributeValue(artifact, XPDLConstants.XPDL_ATT_ARTIFACT_TYPE, string.Empty);
				// Only DataObject, Group and Annotation artifact types get a mapped shape and BPMN
				// type; any other type leaves them unset but is still marked as an artifact and
				// gets its graphics read.
				switch(artifactType)
				{
					case XPDLConstants.XPDL_ARTTYPE_DATAOBJECT:
						// Set shape
						m_structure.setNodeMappedName(xeCurrentArtifact, CreateMenu.Global.DataShapesDoc.GetShapeName(FileNetBPMNConstants.DATA_OBJECT_ID, "1033"));
						// Mapped name and mapped id come from the same constant, so the stencil
						// name and id of the node describe the same shape.
						m_structure.setNodeMappedId(xeCurrentArtifact, FileNetBPMNConstants.DATA_OBJECT_ID);
						m_structure.setNodeBPMNType(xeCurrentArtifact, XPDLConstants.XPDL_TXT_DATA_OBJECT);
						// DataObject configuration element
						XmlNode xnDataObject = artifact.SelectSingleNode(PREFIX+XPDLConstants.XPDL_ELM_DATAOBJECT, m_xmlNamespaceMgr);
						// The DataObject child path has no leading "./", which still selects
						// children of the artifact.
						if (xnDataObject != null)
						{
							// This overload reads the text attribute in the pm namespace; when it
							// is empty the description from the Description element stays.
							string sType = XmlHelper.getAttributeValue(xnDataObject, XPDLConstants.XPDL_ATT_TEXT, NAME_SPACE_PM, string.Empty);
							if (sType.Length>0)
							{
								m_structure.setExtendedDataBPMNDescription(xeCurrentArtifact, sType);
							}
						}
						// RequiredForStart
						m_structure.setExtendedDataValueBooleanByName(xeCurrentArtifact, FileNetBPMNConstants.REQUIRED_FOR_START, XmlHelper.getAttributeValue(artifact,FileNetBPMNConstants.REQUIRED_FOR_START, true));
						// The RequiredForStart flag set above defaults to true when the attribute
						// is missing; its target node uses the same name.
						m_structure.setExtendedDataXmlTargetNodeByName(xeCurrentArtifact, FileNetBPMNConstants.REQUIRED_FOR_START, FileNetBPMNConstants.REQUIRED_FOR_START);
						// ProducedAtCompletion
						m_structure.setExtendedDataValueBooleanByName(xeCurrentArtifact, FileNetBPMNConstants.PRODUCE_AT_COMPLETION, XmlHelper.getAttributeValue(artifact,FileNetBPMNConstants.PRODUCE_AT_COMPLETION, true));
						// ProducedAtCompletion likewise defaults to true when absent.
						m_structure.setExtendedDataXmlTargetNodeByName(xeCurrentArtifact, FileNetBPMNConstants.PRODUCE_AT_COMPLETION, FileNetBPMNConstants.PRODUCE_AT_COMPLETION);
						break;
					case XPDLConstants.XPDL_ARTTYPE_GROUP:
						// For a group, the BPMN name is taken from an attribute named like the
						// Group element, empty when missing, and not from the Name read above.
						m_structure.setNodeMappedName(xeCurrentArtifact, CreateMenu.Global.DataShapesDoc.GetShapeName(FileNetBPMNConstants.GROUP_ID, "1033"));
						m_structure.setNodeMappedId(xeCurrentArtifact, FileNetBPMNConstants.GROUP_ID);
						m_structure.setNodeBPMNType(xeCurrentArtifact, XPDLConstants.XPDL_ELM_GROUP);
						//<Group>Good deal processing</Group>
						m_structure.setExtendedDataBPMNName(xeCurrentArtifact, XmlHelper.getAttributeValue(artifact, XPDLConstants.XPDL_ELM_GROUP, string.Empty));
						break;
					case XPDLConstants.XPDL_ARTTYPE_ANNOTATION:
						// An annotation's text comes from an attribute named like the
						// TextAnnotation element and becomes the node text.
						m_structure.setNodeMappedName(xeCurrentArtifact, CreateMenu.Global.DataShapesDoc.GetShapeName(FileNetBPMNConstants.TEXT_ANNOT_ID, "1033"));
						m_structure.setNodeMappedId(xeCurrentArtifact, FileNetBPMNConstants.TEXT_ANNOT_ID);
						m_structure.setNodeBPMNType(xeCurrentArtifact, FileNetBPMNConstants.BPMN_TXT_ANNOTATION);
						//<TextAnnotation>Increase customer service standard</TextAnnotation>
						m_structure.setNodeText(xeCurrentArtifact, XmlHelper.getAttributeValue(artifact, XPDLConstants.XPDL_ELM_TEXT_ANNOTATION, string.Empty));
						break;
				}

				// The artifact flag is what readAssociation checks before turning an association
				// into a compensation association.
				Structure.setNodeIsArtifact(xeCurrentArtifact);
				// Graphics are read after the switch, so when CK_ImportUseNodeGraphicsInfo is on
				// and a MappedName extended attribute names a known shape, readNodeGraphicsInfo
				// replaces the mapping chosen above.
				readNodeGraphicsInfo(xeCurrentArtifact, artifact);
				// The base hook runs last, after all artifact data is in place.
				base.readArtifact(xeCurrentArtifact, artifact);
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}
		/// <summary>
		/// Reads the data fields of a process.
		/// </summary>
		/// <param name="xnProcess">Destination process node.</param>
		/// <param name="srcProcessElement">Source process element.</param>
		protected void readDataFields(XmlNode xnProcess, XmlNode srcProcessElement)
		{
			try
			{
				// Only DataField elements inside this process's own DataFields element are read.
				XmlNodeList dataFieldsList = srcProcessElement.SelectNodes("./"+PREFIX+"DataFields/"+PREFIX+"DataField", m_xmlNamespaceMgr);
				if (dataFieldsList!=null)
				{
					foreach(XmlNode xnDataField in dataFieldsList)
					{
						// The Id string decides the field name below.
						string sDFId =XmlHelper.getAttributeValue(xnDataField, XPDLConstants.ATT_ID, string.Empty);
						string sDFName;
						try 
						{
							// Int32.Parse serves only as a numeric test. A numeric Id uses the
							// Name attribute, or PREFIX_BY_DATAFIELD plus the Id when Name is
							// empty; e.g. Id "7" with no Name gives PREFIX_BY_DATAFIELD + "7". Any
							// Id that does not parse, such as "amount", an empty string or a
							// number beyond Int32 range, falls to the catch.
							Int32.Parse(sDFId);
							sDFName = XmlHelper.getAttributeValue(xnDataField, XPDLConstants.ATT_NAME, string.Empty);
							if (sDFName.Length==0) 
							{
								sDFName = XPDLConstants.PREFIX_BY_DATAFIELD+sDFId;
							}
						}
						catch (Exception)
						{
							// Non-numeric Id: the name is the Id itself, e.g. "amount"; an empty
							// Id gives an empty name.
							sDFName = sDFId;
						}
						// Each source field gets a new element keyed by
						// DataFields.GenerateNewID(), so the source Id is not kept as the key and
						// repeated Ids produce separate fields.
						XmlNode xnElem = m_structure.getExtendedDataFieldElementByID((XmlElement) xnProcess, DataFields.GenerateNewID(), true);
						m_structure.setExtendedDataFieldName((XmlElement) xnElem, sDFName);
						readDataField(xnElem, xnDataField);
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Reads a single data field.
		/// </summary>
		/// <param name="xnDataField">Destination data field node.</param>
		/// <param name="xnDFSource">Source data field element.</param>
		protected void readDataField(XmlNode xnDataField, XmlNode xnDFSource)
		{
			try
			{
				// IsArray and the attribute spelled "Corelation" both default to false when
				// missing.
				bool bIsArray = XmlHelper.getAttributeValue(xnDFSource,FileNetBPMNConstants.DF_ISARRAY,false);
				m_structure.setExtendedDataFieldIsArray((XmlElement) xnDataField, bIsArray);
				bool bCorelation = XmlHelper.getAttributeValue(xnDFSource,"Corelation",false);
				m_structure.setExtendedDataFieldCorelation((XmlElement) xnDataField, bCorelation);

				// Length and Description are stored as their raw text; Length is not parsed into a
				// number.
				XmlNode xnTemp = xnDFSource.SelectSingleNode("./"+PREFIX+"Length", m_xmlNamespaceMgr);
				if (xnTemp != null)
				{
					string sVal = XmlHelper.getTextValue(xnTemp);
					m_structure.setExtendedDataFieldLength((XmlElement) xnDataField, sVal);
				}
				xnTemp = xnDFSource.SelectSingleNode("./"+PREFIX+"Description", m_xmlNamespaceMgr);
				if (xnTemp != null)
				{
					string sVal = XmlHelper.getTextValue(xnTemp);
					m_structure.setExtendedDataFieldDescription((XmlElement) xnDataField, sVal);
				}
				// When DataType exists the type starts as TYPE_STRING; a DeclaredType Id wins over
				// a BasicType Type, and either is passed through GetVelteviaDataFieldType. A
				// DataType with neither child keeps TYPE_STRING; a field with no DataType gets no
				// type set at all.
				xnTemp = xnDFSource.SelectSingleNode("./"+PREFIX+"DataType", m_xmlNamespaceMgr);
				if (xnTemp != null)
				{
					
					// type from FN XPDL name
					string sFNDataTypeName = XPDLConstants.TYPE_STRING;
					
					XmlNode xnDeclType = xnTemp.SelectSingleNode("./"+PREFIX+"DeclaredType", m_xmlNamespaceMgr);
					if (xnDeclType != null)
					{
						sFNDataTypeName = XmlHelper.getAttributeValue(xnDeclType,"Id",string.Empty);

						sFNDataTypeName = GetVelteviaDataFieldType(sFNDataTypeName);
					}
					else if ((xnDeclType = xnTemp.SelectSingleNode("./"+PREFIX+"BasicType", m_xmlNamespaceMgr)) != null)
					{
						// Example: BasicType Type="BOOLEAN" is lower-cased to "boolean" and maps
						// to TYPE_BOOLEAN; an unknown type maps to TYPE_STRING.
						sFNDataTypeName = XmlHelper.getAttributeValue(xnDeclType,"Type",string.Empty);

						sFNDataTypeName = GetVelteviaDataFieldType(sFNDataTypeName);
					}

					m_structure.setExtendedDataFieldType((XmlElement) xnDataField, sFNDataTypeName);
				}
				// MergeType comes from the fn:Field extension child and is stored as text, empty
				// when the attribute is missing.
				xnTemp = xnDFSource.SelectSingleNode("./fn:Field", m_xmlNamespaceMgr);
				if (xnTemp != null)
				{
					string sVal = XmlHelper.getAttributeValue(xnTemp,"MergeType",string.Empty);
					m_structure.setExtendedDataFieldMergeType((XmlElement) xnDataField, sVal);
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		#region "Message Flows"
		/// <summary>
		/// Reads package-level MessageFlow elements. Each one gets a new edge in
		/// m_currentEdgeElement, which readMessageFlow fills; the edge is then added to the process
		/// that owns one of its ends.
		/// </summary>
		private void readMessageFlows()
		{
			try
			{
				XmlNodeList messageFlowsList = m_xmlInputDocument.DocumentElement.SelectNodes("./"+PREFIX+"MessageFlows/"+PREFIX+"MessageFlow", m_xmlNamespaceMgr);
				// No flows means nothing to do; the early return skips creating any edge.
				if(messageFlowsList == null || messageFlowsList.Count == 0)
				{
					return;
				}
				for(int q=0;q<messageFlowsList.Count;q++)
				{
					XmlElement messageFlow = (XmlElement) messageFlowsList[q];
					// The new edge goes into the shared field because readMessageFlow reads and
					// fills m_currentEdgeElement instead of taking it as a parameter; a null edge
					// skips the flow.
					m_currentEdgeElement = m_structure.createEdge();
					if(m_currentEdgeElement != null)
					{
						m_structure.setNodeShouldExport(m_currentEdgeElement, true);

						// The owner process is the one holding the source node, or the target node
						// when the source is not found.
						XmlElement xeOwnerProc =  readMessageFlow(messageFlow);
						m_structure.addEdgeElement(xeOwnerProc, m_currentEdgeElement);

						string sInternalID = XmlHelper.getAttributeValue(m_currentEdgeElement, ATT_ID, string.Empty);
						// The input document itself is changed: the source MessageFlow gets the
						// edge's internal ID, and the edge is tagged with
						// enumImpNodeType.MessageFlow, linking the two for later lookups.
						XmlHelper.setAttributeValue(messageFlow,ATT_INTERNAL_ID, sInternalID);
						XmlHelper.setAttributeValue(m_currentEdgeElement,IMP_NODE_TYPE, (int) enumImpNodeType.MessageFlow);
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Reads a message flow element.
		/// </summary>
		/// <param name="messageFlow">Source message flow element.</param>
		/// <returns>The process that owns the connected nodes.</returns>
		protected override XmlElement readMessageFlow(XmlElement messageFlow)
		{
			// Ends are resolved across all processes, since a message flow connects nodes in
			// different pools; the owner comes from the first end that resolves.
			XmlElement xeOwnerProcess = null;
			try
			{
				m_structure.setNodeNewId(m_currentEdgeElement, XmlHelper.getAttributeValue(messageFlow, XPDLConstants.ATT_ID, "0"));
				m_structure.setNodeName(m_currentEdgeElement, XmlHelper.getAttributeValue(messageFlow, XPDLConstants.ATT_NAME, string.Empty));
				// Mapped name and id come from the same literal shape id.
				m_structure.setNodeMappedName(m_currentEdgeElement, CreateMenu.Global.DataShapesDoc.GetShapeName("4626ab00-4193-40c6-ad26-ce6e36acef2f", "1033"));
				m_structure.setNodeMappedId(m_currentEdgeElement, "4626ab00-4193-40c6-ad26-ce6e36acef2f");
				XmlNode xnDescription = messageFlow.SelectSingleNode("./"+PREFIX+"Description", m_xmlNamespaceMgr);
				if (xnDescription!=null)
				{
					m_structure.setNodeText(m_currentEdgeElement, XmlHelper.getTextValue(xnDescription));
				}
				// Source is read as an integer with -1 when absent and resolved among all
				// processes; an unresolved end leaves the edge's from node unset.
				XmlElement xeFrom = m_structure.getProcessesNodeByNewId(XmlHelper.getAttributeValue(messageFlow, XPDLConstants.XPDL_ATT_SOURCE, -1));
				if (xeFrom!=null)
				{
					m_structure.setEdgeFromNodeID(m_currentEdgeElement, m_structure.getNodeID(xeFrom));
					if (xeOwnerProcess == null)
					{
						xeOwnerProcess = m_structure.getNodeOwnerProcess(xeFrom);
					}
				}

				XmlElement xeTo = m_structure.getProcessesNodeByNewId(XmlHelper.getAttributeValue(messageFlow, XPDLConstants.XPDL_ATT_TARGET, -1));
				if (xeTo!=null)
				{
					m_structure.setEdgeToNodeID(m_currentEdgeElement, m_structure.getNodeID(xeTo));
					if (xeOwnerProcess == null)
					{
						xeOwnerProcess = m_structure.getNodeOwnerProcess(xeTo);
					}
				}

				// The ActualParameter values of the Message are stored as indexed values under
				// MODEL_MESSAGE.
				XmlElement message = (XmlElement) messageFlow.SelectSingleNode("./"+PREFIX+"Message", m_xmlNamespaceMgr);
				if(message != null)
				{
					XmlNodeList messageList = message.SelectNodes("./"+PREFIX+XPDLConstants.ACTUAL_PARMS+"/"+PREFIX+XPDLConstants.ACTUAL_PARM, m_xmlNamespaceMgr);
					m_structure.setExtendedDataIndexedValues(messageList, m_currentEdgeElement, FileNetBPMNConstants.MODEL_MESSAGE, FileNetBPMNConstants.MODEL_MESSAGE);
					// Connector graphics come from the Message element rather than from the
					// MessageFlow, so they are only read when a Message exists.
					readConnectorGraphicsInfo(m_currentEdgeElement, message);
				}
				base.readMessageFlow(messageFlow);
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
			// Returns null when neither end was found.
			return xeOwnerProcess;
		}
		#endregion

		#region "Associations"

		/// <summary>
		/// Reads an association element and the artifacts it connects.
		/// </summary>
		/// <param name="xeCurrentAssociation">Destination edge.</param>
		/// <param name="association">Source association element.</param>
		/// <returns>The process that owns the connected nodes.</returns>
		protected override XmlElement readAssociation(XmlElement xeCurrentAssociation, XmlElement association)
		{
			// Reads one association into the given edge; the owner process returned here is where
			// the caller adds the edge.
			XmlElement xeOwnerProcess = null;
			try
			{
				string sFrom = XmlHelper.getAttributeValue(association, XPDLConstants.XPDL_ATT_SOURCE, string.Empty);
				string sTo = XmlHelper.getAttributeValue(association, XPDLConstants.XPDL_ATT_TARGET, string.Empty);
				// Artifacts at either end are selected by Id so they can be created before the
				// ends are resolved; with Source "12" and Target "40" the path ends in
				// Artifact[@Id='12' or @Id='40'].
				string sXpath = "./"+PREFIX+"Artifacts/"+PREFIX+"Artifact[@Id='" + sFrom + "' or "+" @Id='" + sTo + "']";
				XmlNodeList artifactsList = m_xmlInputDocument.DocumentElement.SelectNodes(sXpath, m_xmlNamespaceMgr);
				// readAssociationsArtifacts skips artifacts already imported, so calling this for
				// every association does not create duplicates.
				readAssociationsArtifacts(artifactsList);

				// The association's Name fills name, original name and BPMN name alike.
				m_structure.setNodeNewId(xeCurrentAssociation, XmlHelper.getAttributeValue(association, XPDLConstants.ATT_ID, "0"));
				m_structure.setNodeName(xeCurrentAssociation, XmlHelper.getAttributeValue(association, XPDLConstants.ATT_NAME, string.Empty));
				m_structure.setNodeOriginalName(xeCurrentAssociation, XmlHelper.getAttributeValue(association, XPDLConstants.ATT_NAME, string.Empty));
				m_structure.setExtendedDataBPMNName(xeCurrentAssociation, XmlHelper.getAttributeValue(association, XPDLConstants.ATT_NAME, string.Empty));
				XmlNode xnDescription = association.SelectSingleNode("./"+PREFIX+"Description", m_xmlNamespaceMgr);
				if (xnDescription!=null)
				{
					m_structure.setNodeText(xeCurrentAssociation, XmlHelper.getTextValue(xnDescription));
				}
				

				// Ends are matched by the raw Source and Target strings; the owner process is
				// taken from the source end, or from the target end when the source is missing.
				XmlElement xeFrom = m_structure.getProcessesNodeByNewId(sFrom);
				if (xeFrom!=null)
				{
					m_structure.setEdgeFromNodeID(xeCurrentAssociation, m_structure.getNodeID(xeFrom));
					if (xeOwnerProcess == null)
					{
						xeOwnerProcess = m_structure.getNodeOwnerProcess(xeFrom);
					}
				}
				XmlElement xeTo = m_structure.getProcessesNodeByNewId(sTo);
				if (xeTo!=null)
				{
					m_structure.setEdgeToNodeID(xeCurrentAssociation, m_structure.getNodeID(xeTo));
					if (xeOwnerProcess == null)
					{
						xeOwnerProcess = m_structure.getNodeOwnerProcess(xeTo);
					}
				}
				// Direction, BPMN type, mapped shape, graphics and the base hook are applied only
				// when both ends exist; otherwise the edge keeps just its id, name and text.
				if (xeFrom!=null && xeTo!=null)
				{
					// Direction is copied only when the attribute exists, so an absent direction
					// stores nothing rather than an empty value.
					if (XmlHelper.hasAttribute(association, XPDLConstants.XPDL_ATT_ASSOCIATION_DIRECTION))
					{
						m_structure.setExtendedDataValueByName(xeCurrentAssociation, "Direction", XmlHelper.getAttributeValue(association, XPDLConstants.XPDL_ATT_ASSOCIATION_DIRECTION, string.Empty));
						m_structure.setExtendedDataXmlTargetNodeByName(xeCurrentAssociation, "Direction", "Direction");
					}

					// The association starts as a plain association.
					string sAssociationType = Constants.ASSOCIATION_ID;
					m_structure.setNodeBPMNType(xeCurrentAssociation, FileNetBPMNConstants.BPMN_ASSOCIATION);
					// It becomes a compensation association only when either end is mapped to the
					// intermediate compensation shape and neither end is an artifact; e.g. task to
					// compensation event gives a compensation association, annotation to
					// compensation event stays plain.
					if (m_structure.getNodeMappedName(xeFrom).Equals(FileNetBPMNConstants.INTERMEDIATE_COMPENSATION_NAME) || m_structure.getNodeMappedName(xeTo).Equals(FileNetBPMNConstants.INTERMEDIATE_COMPENSATION_NAME))
					{
						if (!Structure.getNodeIsArtifact(xeFrom) && !Structure.getNodeIsArtifact(xeTo))
						{
							sAssociationType = Constants.COMPENSATION_ASSOCIATION_ID;
							m_structure.setNodeBPMNType(xeCurrentAssociation, FileNetBPMNConstants.COMPENSATION_ASSOCIATION);
						}
					}

					// The chosen type id drives both the mapped name and mapped id.
					m_structure.setNodeMappedName(xeCurrentAssociation, CreateMenu.Global.DataShapesDoc.GetShapeName(sAssociationType, "1033"));
					m_structure.setNodeMappedId(xeCurrentAssociation, sAssociationType);

					readConnectorGraphicsInfo(xeCurrentAssociation, association);
					base.readAssociation(xeCurrentAssociation, association);

				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
			return xeOwnerProcess;
		}

		#endregion

		#region "Processes"

		/// <summary>
		/// Reads the package elements that depend on the processes (message flows).
		/// </summary>
		protected override void readPackageGlobalProcessDependent()
		{
			// readMessageFlows resolves both ends of each flow among existing process nodes, so
			// those nodes must already exist when it runs.
			readMessageFlows();
		}

		/// <summary>
		/// Reads all the data from the WorkflowProcesses.
		/// </summary>
		protected override void readProcesses()
		{
			try
			{
				// The base read runs first; the overload then reads every WorkflowProcess under
				// WorkflowProcesses.
				base.readProcesses();
				readProcesses("./"+PREFIX+XPDLConstants.XPDL_ELM_WORKFLOWPROCESSES + "/" + PREFIX+XPDLConstants.XPDL_ELM_WORKFLOWPROCESS);
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Reads a workflow process with its data fields, pools, activities, transitions and activity sets.
		/// </summary>
		/// <param name="processNode">process element to read.</param>
		protected override void readProcess(XmlElement processNode)
		{
			try
			{
				// The source Id is kept as the original ID; name and description come from the
				// process element and its ProcessHeader.
				m_structure.setProcessOriginalID(m_currentProcess, XmlHelper.getAttributeValue(processNode, XPDLConstants.ATT_ID, string.Empty));
				m_structure.setProcessName(m_currentProcess, XmlHelper.getAttributeValue(processNode, XPDLConstants.ATT_NAME, string.Empty));
				XmlNode xnDescription = processNode.SelectSingleNode("./"+PREFIX+"ProcessHeader/"+PREFIX+"Description", m_xmlNamespaceMgr);
				if (xnDescription!=null )
				{
					m_structure.setProcessDescription(m_currentProcess, XmlHelper.getTextValue(xnDescription));
				}

				// Each of the five process flags below is copied only when its attribute is
				// present, and the value is kept as raw text.
				if (XmlHelper.hasAttribute(processNode, FileNetBPMNConstants.PRO_ADHOC))
				{
					m_structure.setExtendedDataValueByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOC, XmlHelper.getAttributeValue(processNode, FileNetBPMNConstants.PRO_ADHOC, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOC, FileNetBPMNConstants.PRO_ADHOC);
				}

				if (XmlHelper.hasAttribute(processNode, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION))
				{
					m_structure.setExtendedDataValueByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION, XmlHelper.getAttributeValue(processNode, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION);
				}

				if (XmlHelper.hasAttribute(processNode, FileNetBPMNConstants.PRO_ADHOCORDERING))
				{
					m_structure.setExtendedDataValueByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOCORDERING, XmlHelper.getAttributeValue(processNode, FileNetBPMNConstants.PRO_ADHOCORDERING, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOCORDERING, FileNetBPMNConstants.PRO_ADHOCORDERING);
				}

				if (XmlHelper.hasAttribute(processNode, FileNetBPMNConstants.PRO_ENABLEINSTANCECOMPENSATION))
				{
					m_structure.setExtendedDataValueByName(m_currentProcess, FileNetBPMNConstants.PRO_ENABLEINSTANCECOMPENSATION, XmlHelper.getAttributeValue(processNode, FileNetBPMNConstants.PRO_ENABLEINSTANCECOMPENSATION, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_ENABLEINSTANCECOMPENSATION, FileNetBPMNConstants.PRO_ENABLEINSTANCECOMPENSATION);
				}

				if (XmlHelper.hasAttribute(processNode, FileNetBPMNConstants.PRO_SUPRESSJOINFAILURE))
				{
					m_structure.setExtendedDataValueByName(m_currentProcess, FileNetBPMNConstants.PRO_SUPRESSJOINFAILURE, XmlHelper.getAttributeValue(processNode, FileNetBPMNConstants.PRO_SUPRESSJOINFAILURE, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_SUPRESSJOINFAILURE, FileNetBPMNConstants.PRO_SUPRESSJOINFAILURE);
				}

				// Order: assignments and data fields first, then the pools whose Process attribute
				// equals this process's Id, then the top-level activities and transitions, and
				// only after them the activity sets, with the base hook last.
				readAssingments(m_currentProcess,processNode);
				readDataFields(m_currentProcess, processNode);
				readPools(processNode, XmlHelper.getAttributeValue(processNode, XPDLConstants.ATT_ID, string.Empty));
				
				// The activity and transition paths are relative to the process element;
				// readActivitySets reuses the same paths relative to each ActivitySet.
				readProcess(processNode, "./"+PREFIX+XPDLConstants.XPDL_ELM_ACTIVITIES+"/"+PREFIX+XPDLConstants.XPDL_ELM_ACTIVITY, "./"+PREFIX+XPDLConstants.XPDL_ELM_TRANSITIONS+"/"+PREFIX+XPDLConstants.XPDL_ELM_TRANSITION);
				readActivitySets(processNode);

				base.readProcess(processNode);
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Turns every ActivitySet of a process into a subprocess element of m_currentProcess and
		/// reads its activities and transitions into it. m_currentSubProcess, _sActivitySetID and
		/// _sVisioPage hold the set being read and are cleared afterwards.
		/// </summary>
		protected void readActivitySets(XmlElement processNode)
		{
			try
			{
				// A process without an ActivitySets element is left untouched.
				XmlNode xnActSets   = processNode.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.XPDL_ELM_ACTIVITYSETS, m_xmlNamespaceMgr);

				if(xnActSets != null)
				{
					XmlNodeList nlActivitySets  = xnActSets.SelectNodes("./"+PREFIX+FileNetBPMNConstants.XPDL_ELM_ACTIVITYSET, m_xmlNamespaceMgr);

					foreach(XmlElement eActSet in nlActivitySets)
					{
						_sActivitySetID = XmlHelper.getAttributeValue(eActSet, FileNetBPMNConstants.KEY_ID, string.Empty);
						string sVisioPage = XmlHelper.getAttributeValue(eActSet, FileNetBPMNConstants.KEY_NAME, string.Empty);
						
						// The subprocess is created and stored in m_currentSubProcess before its
						// contents are read, and the field is only set back to null after the last
						// set.
						m_currentSubProcess = m_structure.createAndAddSubProcessElement(m_currentProcess);
						// The page name joins the process name and the set Name with a dot; e.g.
						// process "Orders" and set "Review" give page "Orders.Review".
						sVisioPage = m_structure.getNodeName(m_currentProcess) + '.' + sVisioPage;
						m_structure.setNodePage(m_currentSubProcess, sVisioPage);
						_sVisioPage = sVisioPage;

						XmlHelper.setAttributeValue(m_currentSubProcess, XPDLConstants.ATT_ACTIVITYSETID, _sActivitySetID);
						// The page name always contains the dot, so its length is at least one and
						// this attribute is always written.
						if(_sVisioPage.Length > 0)
						{
							XmlHelper.setAttributeValue(m_currentSubProcess, XPDLConstants.ATT_VISIO_PAGE, _sVisioPage);
						}
						string sInternalID = XmlHelper.getAttributeValue(m_currentSubProcess, ATT_ID, string.Empty);
						// The source ActivitySet gets the subprocess's internal ID, and the
						// subprocess is tagged as enumImpNodeType.ActivitySet, linking the two for
						// later lookups.
						XmlHelper.setAttributeValue(eActSet, ATT_INTERNAL_ID, sInternalID);

						XmlHelper.setAttributeValue(m_currentSubProcess, IMP_NODE_TYPE, (int) enumImpNodeType.ActivitySet);

						// The set's own Activities and Transitions are read with the same relative
						// paths as the top-level ones.
						readProcess(eActSet, "./"+PREFIX+XPDLConstants.XPDL_ELM_ACTIVITIES+"/"+PREFIX+XPDLConstants.XPDL_ELM_ACTIVITY, "./"+PREFIX+XPDLConstants.XPDL_ELM_TRANSITIONS+"/"+PREFIX+XPDLConstants.XPDL_ELM_TRANSITION);

						// Both per-set values are cleared so the next set does not see stale
						// values.
						_sActivitySetID = String.Empty;
						_sVisioPage = String.Empty;
					}
					m_currentSubProcess = null;
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}


		#endregion

		#region "Pools"
		/// <summary>
		/// Selects the Pool elements whose Process attribute equals sProcessID and hands them to
		/// readPoolList.
		/// </summary>
		protected override void readPools(XmlElement processNode, string sProcessID)
		{
			// The Replace call binds only to the last string literal, which is the one holding the
			// ~^~ placeholder, so the result equals replacing on the full path; e.g. process id
			// "P1" gives ./pf:Pools/pf:Pool[@Process='P1'].
			string sPoolXpathExtended = "./"+PREFIX+"Pools/"+PREFIX+"Pool[@Process='~^~']".Replace("~^~",sProcessID);

			try
			{
				// When the root element has no namespace the pf: prefixes are removed, since
				// prefixed names would only match elements in the XPDL namespace.
				if(m_xmlInputDocument.DocumentElement.NamespaceURI.Length == 0)
				{
					sPoolXpathExtended = sPoolXpathExtended.Replace(PREFIX,string.Empty);
				}
				// Pools are searched from the document root, not from the process element, because
				// Pools sit at package level.
				XmlNodeList poolsList = m_xmlInputDocument.DocumentElement.SelectNodes(sPoolXpathExtended, m_xmlNamespaceMgr);
				readPoolList(poolsList);
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Returns the Lane elements inside the Lanes child of the given pool.
		/// </summary>
		protected override XmlNodeList getLaneList(XmlElement poolElem)
		{
			string sLaneXpathExtended = "./" + PREFIX + "Lanes/"+PREFIX+"Lane";
			// Same prefix stripping as readPools for documents without a root namespace.
			if(m_xmlInputDocument.DocumentElement.NamespaceURI.Length == 0)
			{
				sLaneXpathExtended = sLaneXpathExtended.Replace(PREFIX,string.Empty);
			}
			try
			{
				XmlNodeList xnLaneList = poolElem.SelectNodes(sLaneXpathExtended, m_xmlNamespaceMgr);
				return xnLaneList;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		protected override void readPool(XmlElement poolNode, XmlElement poolElement, string sBPMNType)
		{
			try
			{
				// Pool and lane nodes keep the source Id as their new id, "0" when absent.
				m_structure.setNodeNewId(poolNode, XmlHelper.getAttributeValue(poolElement, XPDLConstants.ATT_ID, "0"));

				string sName = XmlHelper.getAttributeValue(poolElement, XPDLConstants.ATT_NAME, string.Empty);
				string sPName = m_structure.getProcessName(m_currentProcess);
				// A pool is renamed to its process's name, while a lane keeps its own name; e.g. a
				// pool Name "Main" in process "Claims" becomes "Claims".
				if(sBPMNType.Equals(XPDLConstants.XPDL_ELM_POOL) && !(sName.Equals(sPName)))
				{
					sName = sPName;
				}
				m_structure.setNodeName(poolNode, sName);
				m_structure.setNodeOriginalName(poolNode, sName);
				// The node is exported, shows its name as text, and is marked as a container.
				m_structure.setNodeShouldExport(poolNode, true);
				m_structure.setNodeText(poolNode, sName);
				m_structure.setNodeBPMNType(poolNode, sBPMNType);
				m_structure.setNodeIsContainer(poolNode, true);

				// The Documentation child, when present, becomes the BPMN description.
				XmlElement xeDoc =(XmlElement) poolElement.SelectSingleNode("./"+PREFIX+XPDLConstants.XPDL_ELM_DOCUMENTATION, m_xmlNamespaceMgr);
				if(xeDoc!=null)
				{
					m_structure.setExtendedDataBPMNDescription(poolNode, XmlHelper.getTextValue(xeDoc));
				}

				// Pools map to POOL_ID and lanes to LANE_ID; any other type gives an empty id.
				string sContainerMappedID = getContainerMappedID(sBPMNType); 
				// Setting the Node Stencil.
				m_structure.setNodeMappedName(poolNode,CreateMenu.Global.DataShapesDoc.GetShapeName(sContainerMappedID, "1033"));
				m_structure.setNodeMappedId(poolNode, sContainerMappedID);

				// Graphics are read before the base hook runs.
				readPoolGraphicsInfo(poolNode, poolElement);
				
				base.readPool(poolNode, poolElement, sBPMNType);
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}
		/// <summary>
		/// Reads the graphics information of a pool or lane.
		/// </summary>
		/// <param name="poolNode">Destination pool node.</param>
		/// <param name="poolElement">Source pool or lane element.</param>
		private void readPoolGraphicsInfo(XmlElement poolNode, XmlElement poolElement)
		{
			try
			{
				// Only the first NodeGraphicsInfo is read; when there is none the node gets no
				// page, size, shape or position from here.
				XmlNode graphInfo = poolElement.SelectSingleNode("./"+PREFIX+"NodeGraphicsInfos/"+PREFIX+"NodeGraphicsInfo", m_xmlNamespaceMgr);
				if (graphInfo!=null)
				{
					// Set only for a source shape whose stripped universal master name is
					// "Functional band"; the dimension and center then come from
					// getParentHolderDimension for the page.
					bool isParentHolder = false;
					bool isParentHolderHC = false;
					double dParentHolderDimension = 0f;
					double dParentHolderCenter = 0f;
					// ---------- Page ------------
					string sPageID = XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_PAGE, string.Empty);
					// Add to object
					m_structure.setNodePage(poolNode, sPageID);

					// --------- Visio stencil, shape, uniuqe ids, etc setting
					// Visio Stencil Name
					string sVisioStencilName = "";
					// The stencil name comes from the pm stencil-name extended attribute and falls
					// back to STENCIL_BPMN when absent or empty.
					XmlNode xnTempIter = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='Visio Stencil Name']", m_xmlNamespaceMgr);
					if(xnTempIter != null)
					{
						sVisioStencilName = XmlHelper.getAttributeValue(xnTempIter, "Value", string.Empty);
					}
					// Visio Master Name
					string sVisioMasterName = string.Empty;
					string sVisioUMasterName = string.Empty;
					string sUniqueID = string.Empty;
					if(sVisioStencilName.Length == 0)
					{
						sVisioStencilName = STENCIL_BPMN;
					}
					XmlNode xnTemp = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='Visio Master Name']", m_xmlNamespaceMgr);
					if(xnTemp != null)
					{
						sVisioMasterName = XmlHelper.getAttributeValue(xnTemp, "Value", string.Empty);
					}
					XmlNode xnTemp2 = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='Visio Universal Master Name']", m_xmlNamespaceMgr);
					if(xnTemp2 != null)
					{
						sVisioUMasterName = XmlHelper.getAttributeValue(xnTemp2, "Value", string.Empty);
					}

					XmlNode xnTemp3 = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='Visio Master UniqueID']", m_xmlNamespaceMgr);
					if(xnTemp3 != null)
					{
						sUniqueID = XmlHelper.getAttributeValue(xnTemp3, "Value", string.Empty);
					}

					// A shape from any other stencil is recorded as an original shape and
					// remapped: the stripped universal master name is saved, the stencil becomes
					// STENCIL_BPMN, and the master names and unique ID are cleared so the pool or
					// lane shape is later chosen from its size.
					if(!sVisioStencilName.Equals(STENCIL_BPMN))
					{
						string sElement = Utilities.remove_VisioIDNumber_from_ShapeName(sVisioUMasterName);
						m_structure.setNodeOriginalShape(poolNode, sElement);

						sVisioStencilName = STENCIL_BPMN;

						// if it's functionalband, we have to save some special settings...
						if(sVisioUMasterName.Length > 0 && sElement.Equals("Functional band"))
						{
							// The lookup uses _currentPoolElement and this page, and fills the
							// orientation flag, the dimension and the center.
							isParentHolder = true;
							// Getting parent holder dimensions
							m_structure.getParentHolderDimension(_currentPoolElement, sPageID, out isParentHolderHC, out dParentHolderDimension, out dParentHolderCenter);
						}

						sVisioUMasterName = string.Empty;
						sVisioMasterName = string.Empty;
						sUniqueID = string.Empty;
					}
					if(sVisioStencilName.Length > 0)
					{
						XmlHelper.setAttributeValue(poolNode, XPDLConstants.XPDL_ATT_STENCIL, sVisioStencilName);
					}
					
					// Set as exportable
					m_structure.setNodeShouldExport(poolNode, true);

					// Pixel width and height default to 0; they also pick the horizontal or
					// vertical shape below.
					int iWidthPixel = XmlHelper.getAttributeValue(graphInfo, XPDLConstants.XPDL_ATT_WIDTH, 0);
					int iHeightPixel = XmlHelper.getAttributeValue(graphInfo, XPDLConstants.XPDL_ATT_HEIGHT, 0);
					m_structure.setNodePixelWidth(poolNode, iWidthPixel);
					m_structure.setNodePixelHeight(poolNode, iHeightPixel);
					// For a functional band with a positive dimension, a horizontal holder
					// replaces the width and a vertical one the height.
					if(isParentHolder && dParentHolderDimension > 0)
					{
						if(isParentHolderHC)
						{
							m_structure.setNodeWidth(poolNode, dParentHolderDimension);
						}
						else
						{
							m_structure.setNodeHeight(poolNode, dParentHolderDimension);
						}
					}

					// With a unique ID and a stencil, CheckMasterShapeByUniqueID may supply
					// replacement master names; only non-empty replacements are used, and the
					// unique ID is stored whether or not a match was found.
					if(sUniqueID.Length > 0 && sVisioStencilName.Length > 0)
					{
						string sNewSMasterName;
						string sNewSUMasterName;
						bool bExists = CheckMasterShapeByUniqueID(sVisioStencilName, sUniqueID, out sNewSMasterName, out sNewSUMasterName);

						if(bExists)
						{
							if(sNewSMasterName.Length > 0)
							{
								sVisioMasterName = sNewSMasterName;
							}
							if(sNewSUMasterName.Length > 0)
							{
								sVisioUMasterName = sNewSUMasterName;
							}
						}
						m_structure.setNodeMasterUniqueID(poolNode, sUniqueID);
					}

					// If either master name is missing, both become the same shape type chosen by
					// aspect: wider than tall gives the horizontal pool or lane shape, otherwise
					// vertical; e.g. 600 by 150 gives SHAPE_POOL_HORIZONTAL for a pool, and 150 by
					// 150 gives SHAPE_LANE_VERTICAL for a lane.
					if(sVisioUMasterName.Length == 0 || sVisioMasterName.Length == 0)
					{
						string sShapeType = iWidthPixel > iHeightPixel ? Constants.SHAPE_POOL_HORIZONTAL : Constants.SHAPE_POOL_VERTICAL;
						
						if(Structure.getNodeBPMNType(poolNode).Equals(XPDLConstants.XPDL_ELM_POOL))
						{
							sShapeType = iWidthPixel > iHeightPixel ? Constants.SHAPE_POOL_HORIZONTAL : Constants.SHAPE_POOL_VERTICAL;
						}
						else 
						{
							sShapeType = iWidthPixel > iHeightPixel ? Constants.SHAPE_LANE_HORIZONTAL : Constants.SHAPE_LANE_VERTICAL;
						}
						sVisioUMasterName = sShapeType;
						sVisioMasterName = sShapeType;
					}
					else
					{
						// Known master names are only stripped of their trailing id number.
						sVisioMasterName = Utilities.remove_VisioIDNumber_from_ShapeName(sVisioMasterName);
						sVisioUMasterName = Utilities.remove_VisioIDNumber_from_ShapeName(sVisioUMasterName);
					}
					// The universal name is written both as the universal name and as the node
					// shape.
					XmlHelper.setAttributeValue(poolNode, XPDLConstants.ATT_SHAPE_UNIVERSALNAME, sVisioUMasterName);
					XmlHelper.setAttributeValue(poolNode, XPDLConstants.ATT_SHAPE_MASTERNAME, sVisioMasterName);
					XmlHelper.setAttributeValue(poolNode, XPDLConstants.ATT_NODE_SHAPE, sVisioUMasterName);
					
					// Colors default to Color.Empty and font settings to empty strings when
					// missing.
					m_structure.setNodeBorderColor(poolNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_BORDERCOLOR, Color.Empty));
					m_structure.setNodeFillForeground(poolNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FILLCOLOR, Color.Empty));
					m_structure.setNodeFontName(poolNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTNAME, string.Empty));
					m_structure.setNodeFontStyle(poolNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTSTYLE, string.Empty));
					m_structure.setNodeFontSize(poolNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTSIZE, string.Empty));
					m_structure.setNodeFontColor(poolNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTCOLOR, string.Empty));

					XmlNode coordinates = graphInfo.SelectSingleNode("./"+PREFIX+"Coordinates", m_xmlNamespaceMgr);
					if (coordinates!=null)
					{
						// ComputeCenterXByShapeOrigin and ComputeCenterYByShapeOrigin turn the
						// coordinates into a pixel center using the shape size and
						// VendorContext.ShapeOrigin; the double values are cast to int, dropping
						// fractions.
						int xPos = Structure.ComputeCenterXByShapeOrigin((int) XmlHelper.getAttributeValue(coordinates, XPDLConstants.XPDL_ATT_X, 0.0), (int) XmlHelper.getAttributeValue(graphInfo, XPDLConstants.XPDL_ATT_WIDTH, 0.0), VendorContext.ShapeOrigin);
						m_structure.setNodeXPixelCenterPos(poolNode, xPos);
						int yPos = Structure.ComputeCenterYByShapeOrigin((int) XmlHelper.getAttributeValue(coordinates, XPDLConstants.XPDL_ATT_Y, 0.0), (int) XmlHelper.getAttributeValue(graphInfo, XPDLConstants.XPDL_ATT_HEIGHT, 0.0), VendorContext.ShapeOrigin);
						m_structure.setNodeYPixelCenterPos(poolNode, yPos);

						// A functional band with a positive center takes the holder's center on
						// the axis given by its orientation.
						if(isParentHolder && dParentHolderCenter > 0)
						{
							if(isParentHolderHC)
							{
								m_structure.setNodeXCenterPos(poolNode, dParentHolderCenter);
							}
							else
							{
								m_structure.setNodeYCenterPos(poolNode, dParentHolderCenter);
							}
						}
					}
					// Now checking if the pool has been cloned because it shows in different pages.
					XmlNodeList xnlOrigDimList = graphInfo.SelectNodes("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='originalDim']", m_xmlNamespaceMgr);
					// Pairs of originalCoord and originalDim attributes describe one copy of the
					// pool per page; they are only used when there is at least one pair and both
					// lists have the same count.
					XmlNodeList xnlOrigCoordList = graphInfo.SelectNodes("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='originalCoord']", m_xmlNamespaceMgr);
					if(xnlOrigCoordList.Count > 0 && xnlOrigCoordList.Count == xnlOrigDimList.Count)
					{
						for(int z = 0; z < xnlOrigCoordList.Count; z++)
						{
							string sTPageID = XmlHelper.getAttributeValue(xnlOrigCoordList[z], "Page", string.Empty);
							double dXCoord = XmlHelper.getAttributeValue(xnlOrigCoordList[z], "xCoord", (double)0.0);
							double dYCoord = XmlHelper.getAttributeValue(xnlOrigCoordList[z], "yCoord", (double)0.0);
							double dHeight = XmlHelper.getAttributeValue(xnlOrigDimList[z], "Height", (double)0.0);
							double dWidth = XmlHelper.getAttributeValue(xnlOrigDimList[z], "Width", (double)0.0);

							XmlElement currentPoolElem;
							// The first pair updates the pool itself; every later pair adds a deep
							// clone under the same parent with a new Guid id, marked as cloned.
							// Three pairs therefore give the pool plus two clones.
							if(z == 0)
							{
								currentPoolElem = poolNode;
							}
							else 
							{
								// Cloning pool element
								currentPoolElem = (XmlElement) poolNode.CloneNode(true);
								// The clone is appended before its page, size and center are set
								// below, and keeps everything else copied from the pool.
								poolNode.ParentNode.AppendChild(currentPoolElem);
								m_structure.setNodeID(currentPoolElem, Guid.NewGuid().ToString());
								// Set it as cloned shape with no page allowed (every shape in every page is a clone,
								// so we have to identify the orignal with this identifier that comes at the shape level)
								Structure.setNodeIsCloned(currentPoolElem);
							}
							// For a functional band the holder is looked up again for this pair's
							// page, and its values replace the pair's size and center on one axis
							// only when both are positive.
							if(isParentHolder)
							{
								m_structure.getParentHolderDimension(_currentPoolElement, sTPageID, out isParentHolderHC, out dParentHolderDimension, out dParentHolderCenter);
								if(dParentHolderDimension > 0 && dParentHolderCenter > 0)
								{
									if(isParentHolderHC)
									{
										dWidth = dParentHolderDimension;
										dXCoord = dParentHolderCenter;
									}
									else 
									{
										dHeight = dParentHolderDimension;
										dYCoord = dParentHolderCenter;
									}
								}
							}
							// Page, size and original center come from the pair, possibly adjusted
							// above.
							m_structure.setNodePage(currentPoolElem, sTPageID);
							m_structure.setNodeWidth(currentPoolElem, dWidth);
							m_structure.setNodeHeight(currentPoolElem, dHeight);
							m_structure.setNodeXOriginalCenterPos(currentPoolElem, dXCoord);
							m_structure.setNodeYOriginalCenterPos(currentPoolElem, dYCoord);

							// When no master name is known, the pool or lane shape is chosen from
							// this pair's size; the names are kept in the shared variables, so
							// later pairs skip this branch.
							if(sVisioMasterName.Length == 0)
							{
								string sShapeType = dWidth > dHeight ? Constants.SHAPE_POOL_HORIZONTAL : Constants.SHAPE_POOL_VERTICAL;
						
								if(Structure.getNodeBPMNType(poolNode).Equals(XPDLConstants.XPDL_ELM_POOL))
								{
									sShapeType = dWidth > dHeight ? Constants.SHAPE_POOL_HORIZONTAL : Constants.SHAPE_POOL_VERTICAL;
								}
								else 
								{
									sShapeType = dWidth > dHeight ? Constants.SHAPE_LANE_HORIZONTAL : Constants.SHAPE_LANE_VERTICAL;
								}
								sVisioUMasterName = sShapeType;
								sVisioMasterName = sShapeType;

								XmlHelper.setAttributeValue(currentPoolElem, XPDLConstants.ATT_SHAPE_UNIVERSALNAME, sVisioUMasterName);
								XmlHelper.setAttributeValue(currentPoolElem, XPDLConstants.ATT_SHAPE_MASTERNAME, sVisioMasterName);
								XmlHelper.setAttributeValue(currentPoolElem, XPDLConstants.ATT_NODE_SHAPE, sVisioUMasterName);
							}

						}
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// For each process that is neither the default one nor holds a pool, builds one area per
		/// page from its nodes and wraps each page's area in a new lane and then a new pool.
		/// Returns true when at least one lane and pool pair was added in any process.
		/// </summary>
		protected override bool ProcessPools(XmlNodeList processList)
		{
			IEnumerator numerator = processList.GetEnumerator();
			Hashtable pagesMap = new Hashtable();
			structLocationAndSize currentLocAndSize;
			structLocationAndSize tempLocAndSize;
			string currentPage;
			string tPageID;
			bool bInserted = false;
			try
			{
				while(numerator.MoveNext())
				{
					XmlNode processNode = (XmlNode) numerator.Current;
					string sProcessName = m_structure.getProcessName((XmlElement) processNode);
					// The map is cleared per process, so a process that has a pool or is the
					// default adds nothing.
					pagesMap.Clear();

					// Create internal pools based on nodes count
					if(!Structure.getProcessIsDefault(processNode)
						&& !Structure.getProcessContainsPool(processNode))
					{
						XmlNodeList nodes = m_structure.getNodes((XmlElement) processNode);
						IEnumerator iteratorNode = nodes.GetEnumerator();
						while(iteratorNode.MoveNext())
						{
							XmlNode nodeNode = (XmlNode) iteratorNode.Current;

							currentPage = m_structure.getNodePage((XmlElement) nodeNode);
							currentLocAndSize = Structure.getLocationAndSizeFromNode((XmlElement) nodeNode);

							// The first node on a page seeds that page's area; each further node
							// is merged with getSumTwoAreas, so the area grows to cover all the
							// page's nodes.
							if(!pagesMap.ContainsKey(currentPage))
							{
								pagesMap.Add(currentPage, currentLocAndSize);
							}
							else
							{
								tempLocAndSize = (structLocationAndSize) pagesMap[currentPage];
								tempLocAndSize = Structure.getSumTwoAreas(tempLocAndSize, currentLocAndSize);
								pagesMap[currentPage] = tempLocAndSize;
						
							}
						}
					}
					foreach(object sPageID in pagesMap.Keys)
					{
						tPageID = sPageID.ToString();
						currentLocAndSize = (structLocationAndSize)pagesMap[sPageID];
						// The lane uses the page area grown with getContainerAreaIncrised and
						// factor 0.25.
						currentLocAndSize = Structure.getContainerAreaIncrised(currentLocAndSize, 0.25);
						// Lane + Pool
						XmlElement lane = IDSheetShapes.addLaneToAProcess((XmlElement)processNode, m_structure, string.Empty, tPageID, (int) 0, sProcessName, string.Empty, false, currentLocAndSize.dXCenter, currentLocAndSize.dYCenter, currentLocAndSize.dWidth, currentLocAndSize.dHeight);
							
						// Lane and pool are exported and marked as sent back, and the base
						// readPool gets no source element.
						m_structure.setNodeShouldExport(lane, true);
						Structure.setNodeSentBack(lane);
						base.readPool(lane, null, XPDLConstants.XPDL_ELM_LANE);
						
						// The pool's area is grown again from the lane's already grown area, so it
						// is built around the lane.
						currentLocAndSize = Structure.getContainerAreaIncrised(currentLocAndSize, 0.25);
						XmlElement pool = IDSheetShapes.addPoolToAProcess((XmlElement)processNode, m_structure, tPageID, (int) 0, sProcessName, string.Empty, false, currentLocAndSize.dXCenter, currentLocAndSize.dYCenter, currentLocAndSize.dWidth, currentLocAndSize.dHeight);
						m_structure.setNodeShouldExport(pool, true);
						Structure.setNodeSentBack(pool);
						base.readPool(pool, null, XPDLConstants.XPDL_ELM_POOL);
						
						// Set once any page of any process got containers; it is never reset
						// within the call.
						bInserted = true;
					}
					// End of - Create internal pools based on nodes count
				}
				return bInserted;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}

		}

		#endregion

		#region "Private methods"

		/// <summary>
		/// Maps a container BPMN type to its shape id: pool to POOL_ID, lane to LANE_ID, anything
		/// else to an empty string.
		/// </summary>
		private string getContainerMappedID(string sBPMNType)
		{
			string sResult = string.Empty;
			switch(sBPMNType)
			{
				case XPDLConstants.XPDL_ELM_POOL:
					sResult = Constants.POOL_ID;
					break;
				case XPDLConstants.XPDL_ELM_LANE:
					sResult = Constants.LANE_ID;
					break;
			}
			return sResult;
		}

		/// <summary>
		/// Reads the web service operation of an element into the current node.
		/// </summary>
		/// <param name="parentElement">Element that holds the web service operation.</param>
		private void readWebServiceOperation(XmlElement parentElement)
		{
			// Writes onto m_currentNodeElement; a null parent returns at once, which lets callers
			// pass a lookup result without checking it.
			if (parentElement==null)
				return;
			XmlElement xeWebServiceOperation = (XmlElement) parentElement.SelectSingleNode("./"+PREFIX+"WebServiceOperation", m_xmlNamespaceMgr);
			if (xeWebServiceOperation!=null)
			{
				// The operation name attribute is stored; the Partner child, when present, adds
				// its partner link id and role type.
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.WEB_SERVICE_OPERATION, XmlHelper.getAttributeValue(xeWebServiceOperation, FileNetBPMNConstants.WEB_SERVICE_OPERATION, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.WEB_SERVICE_OPERATION, FileNetBPMNConstants.WEB_SERVICE_OPERATION);
				XmlElement xePartner = (XmlElement) xeWebServiceOperation.SelectSingleNode("./"+PREFIX+"Partner", m_xmlNamespaceMgr);
				if (xePartner!=null)
				{
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.ATT_PARTNERLINKID, XmlHelper.getAttributeValue(xePartner, FileNetBPMNConstants.ATT_PARTNERLINKID, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.ATT_PARTNERLINKID, FileNetBPMNConstants.ATT_PARTNERLINKID);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.ATT_ROLETYPE, XmlHelper.getAttributeValue(xePartner, FileNetBPMNConstants.ATT_ROLETYPE, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.ATT_ROLETYPE, FileNetBPMNConstants.ATT_ROLETYPE);
				}
			}
		}

		/// <summary>
		/// Copies the link id and process reference of a TriggerResultLink child onto
		/// m_currentNodeElement; missing attributes store empty strings.
		/// </summary>
		private void readTriggerResultLink(XmlElement startEvent)
		{
			XmlElement trigger = (XmlElement) startEvent.SelectSingleNode("./"+PREFIX+"TriggerResultLink", m_xmlNamespaceMgr);
			if (trigger!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TRIG_LINKID, XmlHelper.getAttributeValue(trigger, FileNetBPMNConstants.TRIG_LINKID, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TRIG_LINKID, FileNetBPMNConstants.TRIG_LINKID);
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.XPDL_ATT_PROCREF, XmlHelper.getAttributeValue(trigger, FileNetBPMNConstants.XPDL_ATT_PROCREF, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.XPDL_ATT_PROCREF, FileNetBPMNConstants.XPDL_ATT_PROCREF);
			}
		}
		private void readTriggerResultMessage(XmlElement eventNode)
		{
			// The message name is stored only when the Message child has a Name attribute.
			XmlElement xeTrigResMsg = (XmlElement) eventNode.SelectSingleNode("./"+PREFIX+"TriggerResultMessage", m_xmlNamespaceMgr);
			if (xeTrigResMsg!=null)
			{
				XmlElement xeMessage = (XmlElement) xeTrigResMsg.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.MODEL_MESSAGE, m_xmlNamespaceMgr);
				if(XmlHelper.hasAttribute(xeMessage, XPDLConstants.ATT_NAME))
				{
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.MODEL_MESSAGE, XmlHelper.getAttributeValue(xeMessage, XPDLConstants.ATT_NAME, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.MODEL_MESSAGE, FileNetBPMNConstants.MODEL_MESSAGE);
				}
			}
			// The web service operation is read from the trigger even when the trigger is missing,
			// since readWebServiceOperation returns at once on null.
			readWebServiceOperation(xeTrigResMsg);
		}

		/// <summary>
		/// Stores the TriggerMultiple children as one indexed TRIGS list: result messages first,
		/// then result links, compensations and errors. Each call receives the index returned by
		/// the previous one, so the four kinds share a single numbering.
		/// </summary>
		private void readTriggerMultiple(XmlElement eventNode)
		{
			XmlNodeList xnlTempNodeList = eventNode.SelectNodes("./" + PREFIX + "TriggerMultiple/" + PREFIX + FileNetBPMNConstants.TRIG_RESULT_MSG, m_xmlNamespaceMgr);
			int iIndex = m_structure.setExtendedDataIndexedValues(xnlTempNodeList, m_currentNodeElement, FileNetBPMNConstants.TRIGS, FileNetBPMNConstants.TRIGS);
			xnlTempNodeList = eventNode.SelectNodes("./"+PREFIX+"TriggerMultiple/"+PREFIX + FileNetBPMNConstants.TRIG_RESULT_LINK, m_xmlNamespaceMgr);
			iIndex = m_structure.setExtendedDataIndexedValues(xnlTempNodeList, m_currentNodeElement, FileNetBPMNConstants.TRIGS, FileNetBPMNConstants.TRIGS, iIndex);
			xnlTempNodeList = eventNode.SelectNodes("./"+PREFIX+"TriggerMultiple/"+PREFIX+"ResultCompensation", m_xmlNamespaceMgr);
			iIndex = m_structure.setExtendedDataIndexedValues(xnlTempNodeList, m_currentNodeElement, FileNetBPMNConstants.TRIGS, FileNetBPMNConstants.TRIGS, iIndex);
			xnlTempNodeList = eventNode.SelectNodes("./"+PREFIX+"TriggerMultiple/"+PREFIX+"ResultError", m_xmlNamespaceMgr);
			iIndex = m_structure.setExtendedDataIndexedValues(xnlTempNodeList, m_currentNodeElement, FileNetBPMNConstants.TRIGS, FileNetBPMNConstants.TRIGS, iIndex);
		}

		private void readTriggerRule(XmlElement eventNode)
		{
			// The trigger child is selected by a path without "./", which still matches only
			// direct children.
			XmlElement xeTrigRule = (XmlElement) eventNode.SelectSingleNode(PREFIX + FileNetBPMNConstants.TRIG_RULE, m_xmlNamespaceMgr);
			if (xeTrigRule!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TRIG_RULENAME, XmlHelper.getAttributeValue(xeTrigRule, FileNetBPMNConstants.TRIG_RULENAME, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TRIG_RULENAME, FileNetBPMNConstants.TRIG_RULENAME);
			}
		}

		private void readTriggerTimer(XmlElement eventNode)
		{
			// Both TimeDate and TimeCycle are stored, empty when missing.
			XmlElement xeTrigTimer = (XmlElement) eventNode.SelectSingleNode(PREFIX+FileNetBPMNConstants.TRIG_TIMER, m_xmlNamespaceMgr);
			if (xeTrigTimer!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TRIG_TIMEDATE, XmlHelper.getAttributeValue(xeTrigTimer, FileNetBPMNConstants.TRIG_TIMEDATE, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TRIG_TIMEDATE, FileNetBPMNConstants.TRIG_TIMEDATE);
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TRIG_TIMECYCLE, XmlHelper.getAttributeValue(xeTrigTimer, FileNetBPMNConstants.TRIG_TIMECYCLE, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TRIG_TIMECYCLE, FileNetBPMNConstants.TRIG_TIMECYCLE);
			}
		}

		/// <summary>
		/// Returns the shape id for a start event from its Trigger attribute, after reading the
		/// activity's task implementation; the activity is two levels up because the path is
		/// Activity/Event/StartEvent.
		/// </summary>
		private string readStartEvent(XmlElement startEvent)
		{
			// A missing or empty Trigger counts as "None".
			string sTrigger = XmlHelper.getAttributeValue(startEvent, FileNetBPMNConstants.TRIG, string.Empty);
			if(sTrigger.Length == 0)
			{
				sTrigger = "None";
			}
			readImplementationTask((XmlElement) startEvent.ParentNode.ParentNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_IMPL+"/"+PREFIX+XPDLConstants.ELE_TASK, m_xmlNamespaceMgr));
			// Matching is case-sensitive; e.g. Trigger "Timer" reads the timer data and returns
			// START_TIMER_ID, while "timer" or any other unknown value returns an empty string,
			// letting getNodeMappedID try its later checks.
			switch(sTrigger)
			{
				case "None":
					return FileNetBPMNConstants.START_PLAIN_ID;
				case "Link":
					return FileNetBPMNConstants.START_LINK_ID;
				case "Message":
					readTriggerResultMessage(startEvent);
					return FileNetBPMNConstants.START_MESSAGE_ID;
				case "Multiple":
					return FileNetBPMNConstants.START_MULTIPLE_ID;
				case "Rule":
					readTriggerRule(startEvent);
					return FileNetBPMNConstants.START_RULE_ID;
				case "Timer":
					readTriggerTimer(startEvent);
					return FileNetBPMNConstants.START_TIMER_ID;
			}
			return string.Empty;
		}

		private void readResultCompensation(XmlElement eventNode)
		{
			XmlElement xeResCompensation = (XmlElement) eventNode.SelectSingleNode(PREFIX+FileNetBPMNConstants.RESULT_COMPEN, m_xmlNamespaceMgr);
			if (xeResCompensation!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "Activity", XmlHelper.getAttributeValue(xeResCompensation, "ActivityId", string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Activity", "ActivityId");
			}
		}

		private void readResultError(XmlElement eventNode)
		{
			XmlElement xeResError = (XmlElement) eventNode.SelectSingleNode(PREFIX+FileNetBPMNConstants.RESULT_ERROR, m_xmlNamespaceMgr);
			if (xeResError!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.RESULT_ERROR_CODE, XmlHelper.getAttributeValue(xeResError, FileNetBPMNConstants.RESULT_ERROR_CODE, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.RESULT_ERROR_CODE, FileNetBPMNConstants.RESULT_ERROR_CODE);
			}
		}

		/// <summary>
		/// Same pattern as readStartEvent for end events, driven by the Result attribute with
		/// "None" as default.
		/// </summary>
		private string readEndEvent(XmlElement endEvent)
		{
			string sResult = XmlHelper.getAttributeValue(endEvent, FileNetBPMNConstants.END_RESULT, string.Empty);
			if(sResult.Length == 0)
			{
				sResult = "None";
			}
			readImplementationTask((XmlElement) endEvent.ParentNode.ParentNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_IMPL+"/"+PREFIX+XPDLConstants.ELE_TASK, m_xmlNamespaceMgr));
			switch(sResult)
			{
				case "None":
					return FileNetBPMNConstants.END_PLAIN_ID;
				case "Compensation":
					return FileNetBPMNConstants.END_COMPEN_ID;
				case "Error":
					readResultError(endEvent);
					return FileNetBPMNConstants.END_ERROR_ID;
				case "Link":
					// A link result reads the Route element of the activity for its side effects
					// only; the gateway id readRoute returns is discarded and END_LINK_ID is
					// returned.
					XmlElement xeResLink = (XmlElement) endEvent.ParentNode.ParentNode.SelectSingleNode(PREFIX+XPDLConstants.ELE_ROUTE, m_xmlNamespaceMgr);
					if (xeResLink!=null)
					{
						readRoute(xeResLink);
					}
					return FileNetBPMNConstants.END_LINK_ID;
				case "Message":
					readTriggerResultMessage(endEvent);
					// Message results also store the event's Implementation attribute, empty when
					// missing.
					string sImplementation = XmlHelper.getAttributeValue(endEvent, XPDLConstants.ATT_IMPL, string.Empty);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, XPDLConstants.XPDL_ATT_IMPLEMENTATION, sImplementation);
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, XPDLConstants.XPDL_ATT_IMPLEMENTATION, XPDLConstants.XPDL_ATT_IMPLEMENTATION);
					return FileNetBPMNConstants.END_MESSAGES_ID;
				case "Multiple":
					return FileNetBPMNConstants.END_MULTIPLE_ID;
				case "Terminate":
					return FileNetBPMNConstants.END_TERM_ID;
				case "Cancel":
					return FileNetBPMNConstants.SHAPE_CANCEL;
			}
			return string.Empty;
		}

		private string readIntermediateEvent(XmlElement intermediateEvent)
		{
			// Intermediate events use the Trigger attribute like start events, with extra
			// Compensation, Error and Cancel cases.
			string sTrigger = XmlHelper.getAttributeValue(intermediateEvent, FileNetBPMNConstants.TRIG, string.Empty);
			if(sTrigger.Length == 0)
			{
				sTrigger = "None";
			}
			readImplementationTask((XmlElement) intermediateEvent.ParentNode.ParentNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_IMPL+"/"+PREFIX+XPDLConstants.ELE_TASK, m_xmlNamespaceMgr));
			switch(sTrigger)
			{
				case "None":
					return FileNetBPMNConstants.INTERMEDIATE_NONE_ID;
				case "Compensation":
					return FileNetBPMNConstants.INTERMEDIATE_COMPENSATION_ID;
				case "Error":
					readResultError(intermediateEvent);
					return FileNetBPMNConstants.INTERMEDIATE_ERROR_ID;
				case "Link":
					return FileNetBPMNConstants.INTERMEDIATE_LINK_ID;
				case "Message":
					readTriggerResultMessage(intermediateEvent);
					string sImplementation = XmlHelper.getAttributeValue(intermediateEvent, XPDLConstants.ATT_IMPL, string.Empty);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, XPDLConstants.XPDL_ATT_IMPLEMENTATION, sImplementation);
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, XPDLConstants.XPDL_ATT_IMPLEMENTATION, XPDLConstants.XPDL_ATT_IMPLEMENTATION);
					return FileNetBPMNConstants.INTERMEDIATE_MESSAGE_ID;
				case "Multiple":
					return FileNetBPMNConstants.INTERMEDIATE_MULTIPLE_ID;
				case "Rule":
					readTriggerRule(intermediateEvent);
					return FileNetBPMNConstants.INTERMEDIATE_RULE_ID;
				case "Timer":
					readTriggerTimer(intermediateEvent);
					return FileNetBPMNConstants.INTERMEDIATE_TIMER_ID;
				case "Cancel":
					return FileNetBPMNConstants.SHAPE_CANCEL;
			}
			return string.Empty;
		}

		private string readImplementationSubFlow(XmlElement implementationSubFlow)
		{
			// Stores the SubFlow's Id, start activity and PackageRef onto m_currentNodeElement;
			// each is written only when its attribute is present.
			if (XmlHelper.hasAttribute(implementationSubFlow, FileNetBPMNConstants.KEY_ID))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.SUBFLOW_ID, XmlHelper.getAttributeValue(implementationSubFlow, FileNetBPMNConstants.KEY_ID, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.SUBFLOW_ID, FileNetBPMNConstants.SUBFLOW_ID);
			}
			if (XmlHelper.hasAttribute(implementationSubFlow, "StartActivityId"))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "StartActivityID", XmlHelper.getAttributeValue(implementationSubFlow, "StartActivitySetId", string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "StartActivityID", "StartActivityID");
			}
			if (XmlHelper.hasAttribute(implementationSubFlow, "StartActivityId"))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "StartActivityID", XmlHelper.getAttributeValue(implementationSubFlow, "StartActivityId", string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "StartActivityID", "StartActivityID");
			}
			if (XmlHelper.hasAttribute(implementationSubFlow, "PackageRef"))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "PackageRef", XmlHelper.getAttributeValue(implementationSubFlow, "PackageRef", string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "PackageRef", "PackageRef");
			}
			// The parent is the Implementation element, since the SubFlow is selected as
			// Implementation/SubFlow; the transaction and ad hoc flags are read from it.
			XmlElement parent = (XmlElement) implementationSubFlow.ParentNode;
			if (XmlHelper.hasAttribute(parent, FileNetBPMNConstants.PRO_ISTRANSACTION))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.PRO_ISTRANSACTION, XmlHelper.getAttributeValue(parent, FileNetBPMNConstants.PRO_ISTRANSACTION, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.PRO_ISTRANSACTION, FileNetBPMNConstants.PRO_ISTRANSACTION);
			}
			// Data mappings of the subflow become parameters of the current node.
			readDataMappings(m_currentNodeElement, implementationSubFlow.SelectNodes("./"+PREFIX+"DataMappings/"+PREFIX+"DataMapping" ,m_xmlNamespaceMgr));
			if (XmlHelper.hasAttribute(parent, FileNetBPMNConstants.PRO_ADHOC))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.PRO_ADHOC, XmlHelper.getAttributeValue(parent, FileNetBPMNConstants.PRO_ADHOC, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOC, FileNetBPMNConstants.PRO_ADHOC);

			}
			if (XmlHelper.hasAttribute(parent, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION, XmlHelper.getAttributeValue(parent, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION);
			}
			
			if (XmlHelper.hasAttribute(parent, FileNetBPMNConstants.PRO_ADHOCORDERING))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.PRO_ADHOCORDERING, XmlHelper.getAttributeValue(parent, FileNetBPMNConstants.PRO_ADHOCORDERING, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOCORDERING, FileNetBPMNConstants.PRO_ADHOCORDERING);
			}

			// The loop settings are read from the Activity, two levels above the SubFlow, and the
			// result is SUBPROCESS_ID whatever attributes were found.
			readLoop((XmlElement) implementationSubFlow.ParentNode.ParentNode);
			return FileNetBPMNConstants.SUBPROCESS_ID;
		}
		/// <summary>
		/// Reads the data mappings of an activity into parameters of the current node.
		/// </summary>
		/// <param name="xnNode">Destination XML node, where all the processed data will be stored.</param>
		/// <param name="xnlSrcDataMappings">Source data mapping elements.</param>
		protected void readDataMappings(XmlNode xnNode, XmlNodeList xnlSrcDataMappings)
		{
			try
			{
				// A null list does nothing. Each DataMapping whose fn parameter child exists
				// becomes a parameter named after its Formal attribute; mappings without that
				// child are skipped even when they have an Actual value.
				if (xnlSrcDataMappings!=null)
				{
					foreach(XmlNode xnDataMap in xnlSrcDataMappings)
					{
						// Formal = Task direction
						// Actual = Process Data Value
						string sFormal = XmlHelper.getAttributeValue(xnDataMap, "Formal", string.Empty);
						string sActual = string.Empty;
						// The Actual text is the value given to the parameter, empty when missing.
						XmlNode xnTemp = xnDataMap.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.MODEL_ACTUAL, m_xmlNamespaceMgr);
						if (xnTemp!=null)
						{
							sActual = XmlHelper.getTextValue(xnTemp);
						}
						xnTemp = xnDataMap.SelectSingleNode("./fn:"+FileNetBPMNConstants.MODEL_PARAM, m_xmlNamespaceMgr);
						if (xnTemp!=null)
						{
							// The parameter is looked up by the Formal name on
							// m_currentNodeElement with the last argument true, then gets a fresh
							// generated ID.
							XmlElement xeElem = m_structure.getExtendedParamElementByName(m_currentNodeElement, sFormal, true);
							if (xeElem != null)
							{
								XmlHelper.setAttributeValue(xeElem, ATT_ID, DataFields.GenerateNewID());
								
								string sDFType = XmlHelper.getAttributeValue(xnTemp, XPDLConstants.ATT_TYPE, "");
								// The type is normalized by GetVelteviaDataFieldType; e.g. Type
								// "Boolean" becomes TYPE_BOOLEAN and an empty Type becomes
								// TYPE_STRING.
								sDFType = GetVelteviaDataFieldType(sDFType);
								m_structure.setExtendedParamType(xeElem, sDFType);

								m_structure.setExtendedParamIsArray(xeElem, XmlHelper.getAttributeValue(xnTemp, FileNetBPMNConstants.DF_ISARRAY, false));
								
								m_structure.setExtendedParamDescription(xeElem, XmlHelper.getAttributeValue(xnTemp, FileNetBPMNConstants.DF_DESCRIPTION, string.Empty));
								
								// Direction defaults to DIRECTION_INPUT when the mapping has none.
								m_structure.setExtendedParamDirection(xeElem, XmlHelper.getAttributeValue(xnDataMap, FileNetBPMNConstants.DF_DIRECTION, XPDLConstants.DIRECTION_INPUT));

								m_structure.setExtendedParamValue(xeElem, sActual);
							}
						}
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Stores the task kind and its settings for the Task element under an activity's
		/// Implementation, then reads the activity's loop; returns TASK_ID, or an empty string for
		/// a null task.
		/// </summary>
		private string readImplementationTask(XmlElement implementationTask)
		{
			if (implementationTask == null)
				return string.Empty;
			// The task kinds are checked one after another and not exclusively: Application,
			// Reference, Script, Service, Receive, Send, User. If several are present, each writes
			// TASK_TYPE and the last one found wins.
			XmlElement task = (XmlElement) implementationTask.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_TASK_APPLICATION, m_xmlNamespaceMgr);
			if (task!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.ELE_TASK_APPLICATION);
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASK_TYPE);

				readDataMappings(m_currentNodeElement, task.SelectNodes("./"+PREFIX+"DataMappings/"+PREFIX+"DataMapping" ,m_xmlNamespaceMgr));
			}

			// A reference task stores its TASKREF attribute besides the task type.
			task = (XmlElement) implementationTask.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_TASK_REF, m_xmlNamespaceMgr);
			if (task!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASKTYPE_REFERENCE);
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASK_TYPE);
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TASKREF, XmlHelper.getAttributeValue(task, FileNetBPMNConstants.TASKREF, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TASKREF, FileNetBPMNConstants.TASKREF);
			}
			
			// A script task stores the text of its Script child, when present.
			task = (XmlElement) implementationTask.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_TASK_SCRIPT, m_xmlNamespaceMgr);
			if (task!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASKTYPE_SCRIPT);
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASK_TYPE);
				XmlElement xeSrcElement = (XmlElement) task.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_SCRIPT, m_xmlNamespaceMgr);
				if (xeSrcElement!=null)
				{
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.ELE_SCRIPT, XmlHelper.getTextValue(xeSrcElement));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.ELE_SCRIPT, FileNetBPMNConstants.ELE_SCRIPT);
				}
			}
			
			// A service task stores its implementation, the ActualParameter values of its out and
			// in messages as indexed lists, and its web service operation.
			task = (XmlElement) implementationTask.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_TASK_SERVICE, m_xmlNamespaceMgr);
			if (task!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASKTYPE_SERVICE);
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASK_TYPE);
				
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.MODEL_IMPLEMENTATION, XmlHelper.getAttributeValue(task, FileNetBPMNConstants.MODEL_IMPLEMENTATION, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.MODEL_IMPLEMENTATION, FileNetBPMNConstants.MODEL_IMPLEMENTATION);

				XmlNodeList messageList = task.SelectNodes("./"+PREFIX+FileNetBPMNConstants.ELE_MSG_OUT+"/"+PREFIX+XPDLConstants.ACTUAL_PARMS+"/"+PREFIX+XPDLConstants.ACTUAL_PARM, m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(messageList, m_currentNodeElement, FileNetBPMNConstants.MODEL_OUTMESSAGE, FileNetBPMNConstants.MODEL_OUTMESSAGE);
				messageList = task.SelectNodes("./"+PREFIX+FileNetBPMNConstants.ELE_MSG_IN+"/"+PREFIX+XPDLConstants.ACTUAL_PARMS+"/"+PREFIX+XPDLConstants.ACTUAL_PARM, m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(messageList, m_currentNodeElement, FileNetBPMNConstants.MODEL_INMESSAGE, FileNetBPMNConstants.MODEL_INMESSAGE);

				readWebServiceOperation(task);
			}

			// A receive task also stores its instantiate flag and the parameters of its Message
			// child.
			task = (XmlElement) implementationTask.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_TASK_RECEIVE, m_xmlNamespaceMgr);
			if (task!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.ELE_TASKTYPE_RECEIVE);
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASK_TYPE);
				
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.ELE_TSKI_INSTANTIATE, XmlHelper.getAttributeValue(task, FileNetBPMNConstants.ELE_TSKI_INSTANTIATE, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.ELE_TSKI_INSTANTIATE, FileNetBPMNConstants.ELE_TSKI_INSTANTIATE);
				
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.MODEL_IMPLEMENTATION, XmlHelper.getAttributeValue(task,FileNetBPMNConstants.MODEL_IMPLEMENTATION, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.MODEL_IMPLEMENTATION, FileNetBPMNConstants.MODEL_IMPLEMENTATION);

				XmlNodeList messageList = task.SelectNodes("./"+PREFIX+FileNetBPMNConstants.MODEL_MESSAGE+"/"+PREFIX+XPDLConstants.ACTUAL_PARMS+"/"+PREFIX+XPDLConstants.ACTUAL_PARM, m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(messageList, m_currentNodeElement, FileNetBPMNConstants.MODEL_MESSAGE, FileNetBPMNConstants.MODEL_MESSAGE);
				
				readWebServiceOperation(task);
			}

			// A send task stores the same message data as a receive task but no instantiate flag.
			task = (XmlElement) implementationTask.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_TASK_SEND, m_xmlNamespaceMgr);
			if (task!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.ELE_TASKTYPE_SEND);
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASK_TYPE);

				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.MODEL_IMPLEMENTATION, XmlHelper.getAttributeValue(task, FileNetBPMNConstants.MODEL_IMPLEMENTATION, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.MODEL_IMPLEMENTATION, FileNetBPMNConstants.MODEL_IMPLEMENTATION);

				XmlNodeList messageList = task.SelectNodes("./"+PREFIX+FileNetBPMNConstants.MODEL_MESSAGE+"/"+PREFIX+XPDLConstants.ACTUAL_PARMS+"/"+PREFIX+XPDLConstants.ACTUAL_PARM, m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(messageList, m_currentNodeElement, FileNetBPMNConstants.MODEL_MESSAGE, FileNetBPMNConstants.MODEL_MESSAGE);

				readWebServiceOperation(task);
			}

			// A user task adds its Performers as an indexed list next to the message parameters.
			task = (XmlElement) implementationTask.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_TASK_USER, m_xmlNamespaceMgr);
			if (task!=null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASKTYPE_USER);
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TASK_TYPE, FileNetBPMNConstants.TASK_TYPE);
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.MODEL_IMPLEMENTATION, XmlHelper.getAttributeValue(task, FileNetBPMNConstants.MODEL_IMPLEMENTATION, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.MODEL_IMPLEMENTATION, FileNetBPMNConstants.MODEL_IMPLEMENTATION);

				XmlNodeList messageList = task.SelectNodes("./"+PREFIX+FileNetBPMNConstants.TASK_PERFORMERS+"/"+PREFIX+FileNetBPMNConstants.PERFORMER, m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(messageList, m_currentNodeElement, FileNetBPMNConstants.PERFORMER, FileNetBPMNConstants.PERFORMER);

				messageList = task.SelectNodes("./"+PREFIX+FileNetBPMNConstants.ELE_MSG_OUT+"/"+PREFIX+XPDLConstants.ACTUAL_PARMS+"/"+PREFIX+XPDLConstants.ACTUAL_PARM, m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(messageList, m_currentNodeElement, FileNetBPMNConstants.MODEL_OUTMESSAGE, FileNetBPMNConstants.MODEL_OUTMESSAGE);
				messageList = task.SelectNodes("./"+PREFIX+FileNetBPMNConstants.ELE_MSG_IN+"/"+PREFIX+XPDLConstants.ACTUAL_PARMS+"/"+PREFIX+XPDLConstants.ACTUAL_PARM, m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(messageList, m_currentNodeElement, FileNetBPMNConstants.MODEL_INMESSAGE, FileNetBPMNConstants.MODEL_INMESSAGE);

				readWebServiceOperation(task);
			}
			// The loop is read from the Activity, two levels above the Task element.
			readLoop((XmlElement) implementationTask.ParentNode.ParentNode);
			return FileNetBPMNConstants.TASK_ID;
		}



		/// <summary>
		/// Chooses a gateway shape id from a Route's GatewayType and whether the activity splits or
		/// joins, storing XOR type and marker when present.
		/// </summary>
		private string readRoute(XmlElement route)
		{
			string result = string.Empty;

			// The type is compared lower-cased, so "AND", "And" and "and" are the same; an unknown
			// or missing type returns an empty string.
			string sGatewayType = XmlHelper.getAttributeValue(route, XPDLConstants.ATT_GATEWAY_TYPE, string.Empty);
			// The route's parent is the Activity, so the task implementation is read from there.
			readImplementationTask((XmlElement) route.ParentNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_IMPL+"/"+PREFIX+XPDLConstants.ELE_TASK, m_xmlNamespaceMgr));
			
			// Testing split/join
			bool bSplit = false;
			bool bJoin = false;

			// Split test
			XmlElement eTestSplit = (XmlElement) route.ParentNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_TRAN_RESTRICTIONS+"/"+PREFIX+XPDLConstants.ELE_TRAN_RESTRICTION+"/"+PREFIX+XPDLConstants.XPDL_ELM_SPLIT, m_xmlNamespaceMgr);
			// The activity splits when its TransitionRestrictions hold a Split element.
			bSplit = (eTestSplit != null);

			// Join test
			XmlElement eTestJoin = (XmlElement) route.ParentNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_TRAN_RESTRICTIONS+"/"+PREFIX+XPDLConstants.ELE_TRAN_RESTRICTION+"/"+PREFIX+XPDLConstants.XPDL_ELM_JOIN, m_xmlNamespaceMgr);
			// It joins when a Join element exists or when there is no Split, so a route with
			// neither counts as a merge. E.g. GatewayType "AND" with only a Split gives
			// GATEWAY_AND_ID, and with no restriction gives GATEWAY_ANDMERGE_ID.
			bJoin = (eTestJoin != null) || !bSplit;

			switch(sGatewayType.ToLower())
			{
				case "xor":
					// XOR type
					if(XmlHelper.hasAttribute(route, FileNetBPMNConstants.GATEWAY_XORTYPE))
					{
						// An explicit XOR type overrides the split/join test: GATEWAY_XORTYPE_DATA
						// selects the data-based id and any other value the event-based id.
						string sXorType = XmlHelper.getAttributeValue(route, FileNetBPMNConstants.GATEWAY_XORTYPE, string.Empty);
						m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.GATEWAY_XORTYPE, sXorType);
						m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.GATEWAY_XORTYPE, FileNetBPMNConstants.GATEWAY_XORTYPE);

						if(sXorType.Equals(FileNetBPMNConstants.GATEWAY_XORTYPE_DATA))
						{
							result = FileNetBPMNConstants.GATEWAY_XORDATA_ID;
						}
						else 
						{
							result = FileNetBPMNConstants.GATEWAY_XORBASED_ID;
						}
					}
					else
					{
						// Without an XOR type, a merge gives GATEWAY_XORMERGE_ID and a split
						// GATEWAY_XOR_ID.
						if(bJoin)
						{
							result = FileNetBPMNConstants.GATEWAY_XORMERGE_ID;
						}
						else
						{
							// It's diverge (hasn't attribute)
							result = FileNetBPMNConstants.GATEWAY_XOR_ID;
						}
					}
					// The marker is stored for XOR routes only, when its attribute exists.
					if(XmlHelper.hasAttribute(route, FileNetBPMNConstants.GATEWAY_MARKER))
					{
						string sMarker = XmlHelper.getAttributeValue(route, FileNetBPMNConstants.GATEWAY_MARKER, string.Empty);
						m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.GATEWAY_MARKER, sMarker);
						m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.GATEWAY_MARKER, FileNetBPMNConstants.GATEWAY_MARKER);
					}
					break;
				// "xorevent" maps to the event-based id whatever the split/join test gave.
				case "xorevent":
					result = FileNetBPMNConstants.GATEWAY_XORBASED_ID;
					break;
				case "or":
					if(bJoin)
					{
						result = FileNetBPMNConstants.GATEWAY_ORMERGE_ID;
					}
					else
					{
						result = FileNetBPMNConstants.GATEWAY_OR_ID;
					}
					break;
				case "and":
					if(bJoin)
					{
						result = FileNetBPMNConstants.GATEWAY_ANDMERGE_ID;
					}
					else
					{
						result = FileNetBPMNConstants.GATEWAY_AND_ID;
					}
					break;
				// Complex gateways split into a decision or join into a merge, like OR and AND.
				case "complex":
					if(bJoin)
					{
						result = FileNetBPMNConstants.GATEWAY_COMPLEXMERGE_ID;
					}
					else
					{
						result = FileNetBPMNConstants.GATEWAY_COMPLEXDECISION_ID;
					}
					break;
			}
			return result;
		}

		/// <summary>
		/// Stores a Transaction's id, protocol and method, even when empty, then the parent
		/// activity's loop, flags and data mappings, and returns TRANSACTION_ID.
		/// </summary>
		private string readTransaction(XmlElement transaction)
		{
			// Attributess
			string sTransactionId = XmlHelper.getAttributeValue(transaction, FileNetBPMNConstants.TRAN_ID, string.Empty);
			m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TRAN_ID, sTransactionId);
			m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TRAN_ID, FileNetBPMNConstants.TRAN_ID);

			string sTransactionProtocol = XmlHelper.getAttributeValue(transaction, FileNetBPMNConstants.TRAN_PROTOCOL, string.Empty);
			m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TRAN_PROTOCOL, sTransactionProtocol);
			m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TRAN_PROTOCOL, FileNetBPMNConstants.TRAN_PROTOCOL);

			string sTransactionMethod = XmlHelper.getAttributeValue(transaction, FileNetBPMNConstants.TRAN_METHOD, string.Empty);
			m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.TRAN_METHOD, sTransactionMethod);
			m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.TRAN_METHOD, FileNetBPMNConstants.TRAN_METHOD);

			// The Transaction's parent is the Activity, since it was selected directly under it.
			XmlElement xeParent = (XmlElement) transaction.ParentNode;
			readLoop(xeParent);

			if (XmlHelper.hasAttribute(xeParent, FileNetBPMNConstants.PRO_ISTRANSACTION))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.PRO_ISTRANSACTION, XmlHelper.getAttributeValue(xeParent, FileNetBPMNConstants.PRO_ISTRANSACTION, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.PRO_ISTRANSACTION, FileNetBPMNConstants.PRO_ISTRANSACTION);
			}
			// Data mappings are read from inside the Transaction element, not from the activity.
			readDataMappings(m_currentNodeElement, transaction.SelectNodes("./"+PREFIX+"DataMappings/"+PREFIX+"DataMapping" ,m_xmlNamespaceMgr));

			if (XmlHelper.hasAttribute(xeParent, FileNetBPMNConstants.PRO_ADHOC))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.PRO_ADHOC, XmlHelper.getAttributeValue(xeParent, FileNetBPMNConstants.PRO_ADHOC, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOC, FileNetBPMNConstants.PRO_ADHOC);

			}
			if (XmlHelper.hasAttribute(xeParent, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION, XmlHelper.getAttributeValue(xeParent, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION, FileNetBPMNConstants.PRO_ADHOCCOMPLETIONCONDITION);
			}
			
			if (XmlHelper.hasAttribute(xeParent, FileNetBPMNConstants.PRO_ADHOCORDERING))
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.PRO_ADHOCORDERING, XmlHelper.getAttributeValue(xeParent, FileNetBPMNConstants.PRO_ADHOCORDERING, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, FileNetBPMNConstants.PRO_ADHOCORDERING, FileNetBPMNConstants.PRO_ADHOCORDERING);
			}

			return FileNetBPMNConstants.TRANSACTION_ID;

		}

		/// <summary>
		/// Picks the shape id for an activity by trying each source in a fixed order and stopping
		/// at the first non-empty result: start-activity flag, start, end and intermediate events,
		/// block activity, subflow, task, route, transaction and finally transition restrictions.
		/// </summary>
		private string getNodeMappedID(XmlElement nodeNode)
		{
			string result = string.Empty;

			// The start-activity flag is tried first, so a flagged activity is a start event
			// whatever else it holds.
			result = getNodeMappingIDFromFNActivity(m_currentNodeElement, nodeNode);
			// An event reader that returns empty, such as for an unknown trigger, leaves result
			// empty and lets the following checks run; e.g. a start event with Trigger "Message"
			// gives START_MESSAGE_ID and skips every later check.
			XmlElement startEvent = (XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_EVENT+"/"+PREFIX+FileNetBPMNConstants.ELE_STARTEVENT, m_xmlNamespaceMgr);
			if(startEvent != null && result.Length == 0)
			{
				result = readStartEvent(startEvent);
			}
			XmlElement endEvent = (XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_EVENT+"/"+PREFIX+FileNetBPMNConstants.ELE_ENDEVENT, m_xmlNamespaceMgr);
			if(endEvent != null && result.Length == 0)
			{
				result = readEndEvent(endEvent);
			}
			XmlElement intermediateEvent = (XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_EVENT+"/"+PREFIX+FileNetBPMNConstants.ELE_INTERMEDIATEEVENT, m_xmlNamespaceMgr);
			if(intermediateEvent != null && result.Length == 0)
			{
				result = readIntermediateEvent(intermediateEvent);
			}
			XmlElement blockActivity = (XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_BLOCKACTIVITY, m_xmlNamespaceMgr);
			if(blockActivity != null && result.Length == 0)
			{
				result = readBlockActivity(blockActivity);
			}
			XmlElement implementationSubFlow = (XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_IMPL+"/"+PREFIX+XPDLConstants.ELE_SUBFLOW, m_xmlNamespaceMgr);
			if(implementationSubFlow != null && result.Length == 0)
			{
				result = readImplementationSubFlow(implementationSubFlow);
			}
			// The task is read here only when nothing earlier matched; the event readers read it
			// themselves when they run.
			XmlElement implementationTask = (XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_IMPL+"/"+PREFIX+XPDLConstants.ELE_TASK, m_xmlNamespaceMgr);
			if(implementationTask != null && result.Length == 0)
			{
				result = readImplementationTask(implementationTask);
			}
			XmlElement route = (XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_ROUTE, m_xmlNamespaceMgr);
			if(route != null && result.Length == 0)
			{
				result = readRoute(route);

			}
			XmlElement transaction = (XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_TRANSACTION, m_xmlNamespaceMgr);
			if(transaction != null && result.Length == 0)
			{
				result = readTransaction(transaction);
			}
			// An activity with only transition restrictions becomes a plain task.
			XmlElement transitionRestrictions = (XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_TRAN_RESTRICTIONS, m_xmlNamespaceMgr);
			if(transitionRestrictions != null && result.Length == 0)
			{ 
				result = Constants.TASK_ID;
			}

			// When nothing matched, CK_ImportConvertUnknown decides between a plain task and an
			// empty id.
			if (result.Length == 0 && result.Length == 0 && VendorContext.CK_ImportConvertUnknown.BooleanValue)
			{
				result = Constants.TASK_ID;
			}


			return result;
		}

		/// <summary>
		/// Treats an activity whose StartActivity attribute equals TRUE_TXT as a start event; the
		/// comparison is exact, so any other spelling returns an empty string.
		/// </summary>
		private string getNodeMappingIDFromFNActivity(XmlNode xnCurrentNode, XmlElement nodeNode)
		{
			try
			{
				// FileNet metadata process flag to manage start activities - sets the START EVENT
				if(XmlHelper.getAttributeValue(nodeNode, XPDLConstants.XPDL_ATT_STARTACTIVITY, string.Empty).Equals(XPDLConstants.TRUE_TXT))
				{
					// The task implementation is still read so a flagged activity keeps its task
					// data.
					readImplementationTask((XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_IMPL+"/"+PREFIX+XPDLConstants.ELE_TASK, m_xmlNamespaceMgr));
					return Constants.START_EVENT_ID;
				}

				return string.Empty;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Returns END_EVENT_ID when a compound step's Instruction action is "terminateBranch" or
		/// "terminateProcess", and an empty string for any other action, a missing Instruction or a
		/// null step.
		/// </summary>
		private string readCompoundStepAction(XmlNode xnCurrentNode, XmlNode xnSrcCompundStep)
		{
			string sResult = string.Empty;
			try
			{
				if(xnSrcCompundStep != null)
				{
					XmlNode xnInstruction = xnSrcCompundStep.SelectSingleNode("./"+PREFIX+"Instruction", m_xmlNamespaceMgr);
					if(xnInstruction != null)
					{
						string sAction = XmlHelper.getAttributeValue(xnInstruction, FileNetBPMNConstants.INS_ACTION, string.Empty);
						switch(sAction)
						{
							case "terminateBranch":
							case "terminateProcess":
								sResult = Constants.END_EVENT_ID;
								break;
							default:
								break;
						}
					}
				}
				return sResult;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}
		
		/// <summary>
		/// Passes the activity, the BlockActivity's parent, to the bool overload; when it reports a
		/// block activity, the task is read and SUBPROCESS_ID returned, otherwise an empty string.
		/// </summary>
		private string readBlockActivity(XmlNode xnBlockActivity)
		{
			string sTask = string.Empty;
			try
			{
				if(readBlockActivity(m_currentNodeElement, xnBlockActivity.ParentNode))
				{
					readImplementationTask((XmlElement) xnBlockActivity.ParentNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_IMPL+"/"+PREFIX+XPDLConstants.ELE_TASK, m_xmlNamespaceMgr));
					sTask = FileNetBPMNConstants.SUBPROCESS_ID;
				}
				return sTask;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Finds the BlockActivity under the given activity and stores its activity set id on the
		/// target node when non-empty; returns true whenever the element exists, even with an empty
		/// id.
		/// </summary>
		private bool readBlockActivity(XmlNode xnCurrentNode, XmlNode xnSrcActivity)
		{
			bool bExists = false;
			try
			{
				XmlNode xnBlockActivity = xnSrcActivity.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_BLOCKACTIVITY, m_xmlNamespaceMgr);
				if(xnBlockActivity != null)
				{
					bExists = true;
					string sActSetID = XmlHelper.getAttributeValue(xnBlockActivity, FileNetBPMNConstants.ATT_ACTSETID, string.Empty);
					if(sActSetID.Length > 0)
					{
						m_structure.setExtendedDataValueByName((XmlElement) xnCurrentNode, FileNetBPMNConstants.ATT_ACTSETID, sActSetID);
						m_structure.setExtendedDataXmlTargetNodeByName((XmlElement) xnCurrentNode, FileNetBPMNConstants.ATT_ACTSETID, FileNetBPMNConstants.ATT_ACTSETID);
					}
				}
				return bExists;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}



		/// <summary>
		/// Same pattern for Implementation/SubFlow: stores its Id when non-empty and reports
		/// whether the element exists.
		/// </summary>
		private bool readImplementationSubFlow(XmlNode xnCurrentNode, XmlNode xnSrcActivity)
		{
			bool bExists = false;
			try
			{
				XmlNode xnImplementationSubFlow = xnSrcActivity.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_IMPL+"/"+PREFIX+XPDLConstants.ELE_SUBFLOW, m_xmlNamespaceMgr);
				if(xnImplementationSubFlow != null)
				{
					bExists = true;
					string sSubFlowID = XmlHelper.getAttributeValue(xnImplementationSubFlow, FileNetBPMNConstants.KEY_ID, string.Empty);
					if(sSubFlowID.Length > 0)
					{
						m_structure.setExtendedDataValueByName((XmlElement) xnCurrentNode, FileNetBPMNConstants.SUBFLOW_ID, sSubFlowID);
						m_structure.setExtendedDataXmlTargetNodeByName((XmlElement) xnCurrentNode, FileNetBPMNConstants.SUBFLOW_ID, FileNetBPMNConstants.SUBFLOW_ID);
					}
				}
				return bExists;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Returns the Id of the first activity flagged StartActivity='true' inside the activity
		/// set with the given Id, or an empty string when none matches.
		/// </summary>
		private string GetStartActivityID(XmlNode xnSubProcess, string sActivitySetID)
		{
			XmlNode xnActivity;
			string sXpath;
			string sResult = string.Empty;

			// E.g. set id "AS1" gives
			// ./pf:ActivitySets/pf:ActivitySet[@Id='AS1']/pf:Activities/pf:Activity[@StartActivity='true'];
			// the flag comparison is exact text.
			sXpath = "./"+PREFIX+"ActivitySets/" +PREFIX+"ActivitySet[@Id='" + sActivitySetID + "']/"+PREFIX+"Activities/"+PREFIX+"Activity[@StartActivity='true']";

			try
			{
				// The search starts three levels above the given node; a node with fewer ancestors
				// makes the lookup throw, and the exception is wrapped below.
				XmlNode xnProcess = xnSubProcess.ParentNode.ParentNode.ParentNode;

				xnActivity = xnProcess.SelectSingleNode(sXpath, m_xmlNamespaceMgr);
				if(xnActivity != null)
				{
					sResult = XmlHelper.getAttributeValue(xnActivity, FileNetBPMNConstants.KEY_ID, string.Empty);
				}

				return sResult;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Copies a Loop child of the activity onto m_currentNodeElement: its loop type, then the
		/// StandardLoop or MultiInstance settings that exist; missing attributes store empty
		/// strings.
		/// </summary>
		private void readLoop(XmlElement nodeNode)
		{
			XmlElement loop = (XmlElement) nodeNode.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.ELE_LOOP, m_xmlNamespaceMgr);
			if(loop != null)
			{
				m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_TYPE, XmlHelper.getAttributeValue(loop, FileNetBPMNConstants.LOOP_TYPE, string.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_TYPE, FileNetBPMNConstants.LOOP_TYPE);

				XmlElement standard = (XmlElement) loop.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.LOOP_STANDARD, m_xmlNamespaceMgr);
				if(standard != null)
				{
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_CONDITION, XmlHelper.getAttributeValue(standard, FileNetBPMNConstants.LOOP_CONDITION, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_CONDITION, FileNetBPMNConstants.LOOP_CONDITION);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_COUNTER, XmlHelper.getAttributeValue(standard, FileNetBPMNConstants.LOOP_COUNTER, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_COUNTER, FileNetBPMNConstants.LOOP_COUNTER);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_MAXIMUM, XmlHelper.getAttributeValue(standard, FileNetBPMNConstants.LOOP_MAXIMUM, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_MAXIMUM, FileNetBPMNConstants.LOOP_MAXIMUM);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_TESTTIME, XmlHelper.getAttributeValue(standard, FileNetBPMNConstants.LOOP_TESTTIME, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_TESTTIME, FileNetBPMNConstants.LOOP_TESTTIME);
				}

				// Multi-instance settings are read after standard ones and store their counter
				// under the same LOOP_COUNTER name.
				standard = (XmlElement) loop.SelectSingleNode("./"+PREFIX+FileNetBPMNConstants.LOOP_MULTIINSTANCE, m_xmlNamespaceMgr);
				if(standard != null)
				{
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_MI_CONDITION, XmlHelper.getAttributeValue(standard, FileNetBPMNConstants.LOOP_MI_CONDITION, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_MI_CONDITION, FileNetBPMNConstants.LOOP_MI_CONDITION);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_COUNTER, XmlHelper.getAttributeValue(standard, FileNetBPMNConstants.LOOP_COUNTER, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_COUNTER, FileNetBPMNConstants.LOOP_COUNTER);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_MI_ORDERING, XmlHelper.getAttributeValue(standard, FileNetBPMNConstants.LOOP_MI_ORDERING, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_MI_ORDERING, FileNetBPMNConstants.LOOP_MI_ORDERING);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_MI_FLOWCONDITION, XmlHelper.getAttributeValue(standard, FileNetBPMNConstants.LOOP_MI_FLOWCONDITION, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.LOOP_MI_FLOWCONDITION, FileNetBPMNConstants.LOOP_MI_FLOWCONDITION);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, FileNetBPMNConstants.COMPLEXLOOP_MI_FLOWCONDITION, XmlHelper.getAttributeValue(standard, FileNetBPMNConstants.COMPLEXLOOP_MI_FLOWCONDITION, string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, FileNetBPMNConstants.COMPLEXLOOP_MI_FLOWCONDITION, FileNetBPMNConstants.COMPLEXLOOP_MI_FLOWCONDITION);
				}
			}
		}
		/// <summary>
		/// Reads an activity element and its common data in the activities and activity sets.
		/// </summary>
		/// <param name="nodeNode">XmlNode with the activity element to read.</param>
		protected override void readNode(XmlElement nodeNode)
		{
			try
			{
				// Id, name, BPMN name and original name are set first; the optional status, start
				// quantity and performer follow only when present.
				m_structure.setNodeNewId(m_currentNodeElement, XmlHelper.getAttributeValue(nodeNode, XPDLConstants.ATT_ID, "0"));
				string sName = XmlHelper.getAttributeValue(nodeNode, XPDLConstants.ATT_NAME, string.Empty);
				m_structure.setNodeName(m_currentNodeElement, sName);
				m_structure.setExtendedDataBPMNName(m_currentNodeElement, sName);
				m_structure.setNodeOriginalName(m_currentNodeElement, sName);
				if(XmlHelper.hasAttribute(nodeNode, XPDLConstants.ATT_STATUS))
				{
					m_structure.setExtendedDataValueByName(m_currentNodeElement, XPDLConstants.XPDL_ATT_STATUS, XmlHelper.getAttributeValue(nodeNode,XPDLConstants.ATT_STATUS,string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, XPDLConstants.XPDL_ATT_STATUS, XPDLConstants.XPDL_ATT_STATUS);
				}
				if(XmlHelper.hasAttribute(nodeNode, XPDLConstants.ATT_STARTQUANTITY))
				{
					m_structure.setExtendedDataValueByName(m_currentNodeElement, XPDLConstants.XPDL_ATT_STARTQUANTITY, XmlHelper.getAttributeValue(nodeNode,XPDLConstants.ATT_STARTQUANTITY,string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, XPDLConstants.XPDL_ATT_STARTQUANTITY, XPDLConstants.XPDL_ATT_STARTQUANTITY);
				}
				if(XmlHelper.hasAttribute(nodeNode, XPDLConstants.ATT_PERFORMER))
				{
					m_structure.setExtendedDataValueByName(m_currentNodeElement, XPDLConstants.XPDL_ATT_PERFORMER, XmlHelper.getAttributeValue(nodeNode,XPDLConstants.ATT_PERFORMER,string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, XPDLConstants.XPDL_ATT_PERFORMER, XPDLConstants.XPDL_ATT_PERFORMER);
				}



				// Besides returning the shape id, the mapping chain writes event, task, gateway
				// and loop data onto m_currentNodeElement.
				string sNodeMappedID = getNodeMappedID(nodeNode);

				// Setting the Node Stencil.
				m_structure.setNodeMappedName(m_currentNodeElement,CreateMenu.Global.DataShapesDoc.GetShapeName(sNodeMappedID, "1033"));
				// An empty id, possible when nothing matched and CK_ImportConvertUnknown is off,
				// is stored as is.
				m_structure.setNodeMappedId(m_currentNodeElement, sNodeMappedID);

				// Description.
				XmlNode xnDescription = nodeNode.SelectSingleNode("./"+PREFIX+"Description", m_xmlNamespaceMgr);
				if (xnDescription!=null)
				{
					string sDescription = XmlHelper.getTextValue(xnDescription);
					m_structure.setExtendedDataBPMNDescription(m_currentNodeElement, sDescription);
				}
				// Add extended attributes support
				readNodeExtendedAttributes(nodeNode.SelectNodes("./"+PREFIX+ "ExtendedAttributes/"+PREFIX+ "ExtendedAttribute", m_xmlNamespaceMgr),m_currentNodeElement);

				// Graphics come after the mapping, so a MappedName extended attribute can replace
				// the shape chosen above.
				readNodeGraphicsInfo(m_currentNodeElement, nodeNode);
				// Associations are read after the base hook, when this node can already be found
				// by its new id; an association whose other end is an activity not read yet has
				// that end unresolved now, and the Source and Target queries run again when that
				// activity is read.
				base.readNode(nodeNode);

				// Read associations that points to or come from this node.
				readNodeAssociationsList(nodeNode);
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}
		/// <summary>
		/// Reads all associations of an activity element.
		/// </summary>
		/// <param name="xnActivityNode">XmlNode with the desired node to process</param>
		private void readNodeAssociationsList(XmlNode xnActivityNode)
		{
			try
			{
				// Nothing is read for a null node or one without an Id.
				if(xnActivityNode == null)
				{
					return;
				}
				string sXpath;
				string sNodeID = XmlHelper.getAttributeValue(xnActivityNode, XPDLConstants.ATT_ID, string.Empty);
				if (sNodeID.Length == 0)
				{
					return;
				}
				
				XmlNodeList xnlAssocList;
			
				// Read all connections that has the declared node as a "from node"
				sXpath = "./"+PREFIX+"Associations/"+PREFIX+"Association[@Source='"+sNodeID+"']";
				// Associations are found from the document root, first by Source and then by
				// Target equal to this activity's Id.
				xnlAssocList = m_xmlInputDocument.DocumentElement.SelectNodes(sXpath, m_xmlNamespaceMgr);
				readNodeAssociations(xnlAssocList);

				// Read all connections that has the declared node as a "to node"
				sXpath = "./"+PREFIX+"Associations/"+PREFIX+"Association[@Target='"+sNodeID+"']";
				xnlAssocList = m_xmlInputDocument.DocumentElement.SelectNodes(sXpath, m_xmlNamespaceMgr);
				readNodeAssociations(xnlAssocList);
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Reads the given association elements.
		/// </summary>
		/// <param name="xnlAssocList">Association elements to read.</param>
		private void readNodeAssociations(XmlNodeList xnlAssocList)
		{
			try
			{
				if(xnlAssocList == null)
				{
					return;
				}

				// Read connections
				for(int z = 0; z < xnlAssocList.Count; z++)
				{
					XmlElement eAssocNode = (XmlElement) xnlAssocList[z];
					string sAssocID = XmlHelper.getAttributeValue(eAssocNode, XPDLConstants.ATT_ID, string.Empty);

					// Each association gets a new edge; readAssociation first creates any artifact
					// at its ends.
					XmlElement xeCurrentAssociation = m_structure.createEdge();
					if(xeCurrentAssociation != null)
					{
						m_structure.setNodeShouldExport(xeCurrentAssociation, true);

						XmlElement xeOwnerProc =  readAssociation(xeCurrentAssociation, eAssocNode);
						// The edge is added to the owner process only when it carries both a
						// from-node and a to-node attribute.
						if (XmlHelper.hasAttribute(xeCurrentAssociation, XPDLConstants.ATT_FROM_NODE)  && XmlHelper.hasAttribute(xeCurrentAssociation, XPDLConstants.ATT_TO_NODE))
						{
							m_structure.addEdgeElement(xeOwnerProc, xeCurrentAssociation);
						}
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}


		private void readAssociationsArtifacts(XmlNodeList xnlArtifactsList)
		{
			try
			{
				if(xnlArtifactsList == null || xnlArtifactsList.Count == 0)
				{
					return;
				}
				for(int z = 0; z < xnlArtifactsList.Count; z++)
				{
					XmlElement eArtifact = (XmlElement) xnlArtifactsList[z];
					// Every referenced artifact not yet imported is created as a node of the current
					// process, even when the association belongs to another process.
					if(m_structure.getProcessesNodeByNewId(XmlHelper.getAttributeValue(eArtifact, XPDLConstants.ATT_ID, string.Empty)) != null)
					{
						continue;
					}
					// New artifacts are added to m_currentProcess, marked exported and then read
					// by readArtifact.
					XmlElement xeCurrentArtifact = m_structure.createAndAddNodeElement(m_currentProcess);
					if(xeCurrentArtifact != null)
					{
						m_structure.setNodeShouldExport(xeCurrentArtifact, true);
						readArtifact(xeCurrentArtifact, eArtifact);
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}
		/// <summary>
		/// Reads the graphics information of a node.
		/// </summary>
		/// <param name="xeCurrentNode">Destination node.</param>
		/// <param name="nodeNode">Source element.</param>
		private void readNodeGraphicsInfo(XmlElement xeCurrentNode, XmlElement nodeNode)
		{
			try
			{
				// --- Coordinates fix ---------------------------
				XmlNode graphInfo = nodeNode.SelectSingleNode("./"+PREFIX+"NodeGraphicsInfos/"+PREFIX+"NodeGraphicsInfo[@ToolId='"+ FileNetBPMNConstants.XPDL_TOOL_FILENET + "']", m_xmlNamespaceMgr);
				// A NodeGraphicsInfo whose ToolId equals XPDL_TOOL_FILENET is preferred; otherwise
				// the first one is used.
				if (graphInfo==null)
				{
					graphInfo = nodeNode.SelectSingleNode("./"+PREFIX+"NodeGraphicsInfos/"+PREFIX+"NodeGraphicsInfo", m_xmlNamespaceMgr);
				}
				if (graphInfo!=null)
				{
					// ---------- Page ------------
					string sPageID = XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_PAGE, string.Empty);
					// Add to object
					m_structure.setNodePage(xeCurrentNode, sPageID);

					// An originalDim attribute gives the size through setNodeHeight and
					// setNodeWidth; without it the pixel size from the NodeGraphicsInfo is used.
					XmlNode xnTempAtributes = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='originalDim']", m_xmlNamespaceMgr);
					if(xnTempAtributes!=null)
					{
						m_structure.setNodeHeight(xeCurrentNode, XmlHelper.getAttributeValue(xnTempAtributes, XPDLConstants.ATT_HEIGHT, (double)0.0));
						m_structure.setNodeWidth(xeCurrentNode, XmlHelper.getAttributeValue(xnTempAtributes, XPDLConstants.ATT_WIDTH, (double)0.0));
					}
					else 
					{
						m_structure.setNodePixelHeight(xeCurrentNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_HEIGHT, 0));
						m_structure.setNodePixelWidth(xeCurrentNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_WIDTH, 0));
					}

					m_structure.setNodeBorderColor(xeCurrentNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_BORDERCOLOR, Color.Empty));
					m_structure.setNodeFillForeground(xeCurrentNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FILLCOLOR, Color.Empty));
					m_structure.setNodeFontColor(xeCurrentNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTCOLOR, string.Empty));
					m_structure.setNodeFontSize(xeCurrentNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTSIZE, string.Empty));
					m_structure.setNodeFontStyle(xeCurrentNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTSTYLE, string.Empty));
					m_structure.setNodeFontName(xeCurrentNode, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTNAME, string.Empty));

					// Shape names from the graphics are applied only when
					// CK_ImportUseNodeGraphicsInfo is on; colors, fonts and positions are read
					// either way.
					if (VendorContext.CK_ImportUseNodeGraphicsInfo.BooleanValue)
					{
						// Visio Stencil Name
						// ------------------------------------------------------------------------------------
						string sVisioStencilName = "";
						XmlNode xnTempIter = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='Visio Stencil Name']", m_xmlNamespaceMgr);
						if(xnTempIter != null)
						{
							sVisioStencilName = XmlHelper.getAttributeValue(xnTempIter, XPDLConstants.ATT_VALUE, string.Empty);
							// A stencil named STENCIL_UNKNOWN is treated as no stencil, which also
							// blocks the unique-ID lookup and the master names below.
							if(sVisioStencilName.Equals(STENCIL_UNKNOWN))
							{
								sVisioStencilName = string.Empty;
							}
						}
						if(sVisioStencilName.Length > 0)
						{
							XmlHelper.setAttributeValue(xeCurrentNode, XPDLConstants.XPDL_ATT_STENCIL, sVisioStencilName);
						}
						// --------------------------------------------------------------------------------------
						// Visio Master Name
						string sVisioMasterName = string.Empty;
						XmlNode xnTemp = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='Visio Master Name']", m_xmlNamespaceMgr);
						if(xnTemp != null)
						{
							sVisioMasterName = XmlHelper.getAttributeValue(xnTemp, XPDLConstants.ATT_VALUE, string.Empty);
						}
						string sVisioUMasterName = string.Empty;
						XmlNode xnTemp2 = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='Visio Universal Master Name']", m_xmlNamespaceMgr);
						if(xnTemp2 != null)
						{
							sVisioUMasterName = XmlHelper.getAttributeValue(xnTemp2, XPDLConstants.ATT_VALUE, string.Empty);
						}

						string sUniqueID = string.Empty;
						XmlNode xnTemp3 = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='Visio Master UniqueID']", m_xmlNamespaceMgr);
						if(xnTemp3 != null)
						{
							sUniqueID = XmlHelper.getAttributeValue(xnTemp3, XPDLConstants.ATT_VALUE, string.Empty);
						}

						/* Check version 2.2 mapping constant */
						string sTempMappedName = string.Empty;
						XmlNode xnTemp4 = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='MappedName']", m_xmlNamespaceMgr);
						if(xnTemp4 != null)
						{
							sTempMappedName = XmlHelper.getAttributeValue(xnTemp4, XPDLConstants.ATT_VALUE, string.Empty);
							// The MappedName value is applied only when GetShapeIDCL finds a shape
							// id for it, and it then replaces the mapping chosen by readNode or
							// readArtifact.
							string sTempMappedID = CreateMenu.Global.DataShapesDoc.GetShapeIDCL(sTempMappedName);
							if(sTempMappedID.Length > 0)
							{
								m_structure.setNodeMappedName(xeCurrentNode, sTempMappedName);
								m_structure.setNodeMappedId(xeCurrentNode, sTempMappedID);
							}
						}
						
						// The unique-ID lookup works as in readPoolGraphicsInfo: only non-empty
						// replacement names are used.
						if(sUniqueID.Length > 0 && sVisioStencilName.Length > 0)
						{
							string sNewSMasterName;
							string sNewSUMasterName;
							bool bExists = CheckMasterShapeByUniqueID(sVisioStencilName, sUniqueID, out sNewSMasterName, out sNewSUMasterName);

							if(bExists)
							{
								if(sNewSMasterName.Length > 0)
								{
									sVisioMasterName = sNewSMasterName;
								}
								if(sNewSUMasterName.Length > 0)
								{
									sVisioUMasterName = sNewSUMasterName;
								}
							}
							m_structure.setNodeMasterUniqueID(xeCurrentNode, sUniqueID);
						}
						// Each master name is stripped of its id number and stored only when a
						// stencil is known.
						if(sVisioUMasterName.Length > 0 && sVisioStencilName.Length > 0)
						{
							sVisioUMasterName = Utilities.remove_VisioIDNumber_from_ShapeName(sVisioUMasterName);

							m_structure.setNodeUniversalName(xeCurrentNode, sVisioUMasterName);
							m_structure.setNodeShape(xeCurrentNode, sVisioUMasterName);
						}
						if(sVisioMasterName.Length > 0 && sVisioStencilName.Length > 0)
						{
							sVisioMasterName = Utilities.remove_VisioIDNumber_from_ShapeName(sVisioMasterName);

							m_structure.setNodeMasterName(xeCurrentNode, sVisioMasterName);
						}
						// ------------------------------------------------------------------------------------
					}

					double dXCoord = 0.0;
					double dYCoord = 0.0;
					XmlNode xnCoordinates = graphInfo.SelectSingleNode("./"+PREFIX+"Coordinates", m_xmlNamespaceMgr);
					if (xnCoordinates!=null)
					{
						// Pixel center from Coordinates, computed as in readPoolGraphicsInfo.
						int xPos = Structure.ComputeCenterXByShapeOrigin((int) XmlHelper.getAttributeValue(xnCoordinates, XPDLConstants.XPDL_ATT_X, 0.0), (int) XmlHelper.getAttributeValue(graphInfo, XPDLConstants.XPDL_ATT_WIDTH, 0.0), VendorContext.ShapeOrigin);
						m_structure.setNodeXPixelCenterPos(xeCurrentNode, xPos);
						int yPos = Structure.ComputeCenterYByShapeOrigin((int) XmlHelper.getAttributeValue(xnCoordinates, XPDLConstants.XPDL_ATT_Y, 0.0), (int) XmlHelper.getAttributeValue(graphInfo, XPDLConstants.XPDL_ATT_HEIGHT, 0.0), VendorContext.ShapeOrigin);
						m_structure.setNodeYPixelCenterPos(xeCurrentNode, yPos);

						// The original center keeps the X center as is and flips Y against the
						// drawing height; e.g. DrawingHeight 11 and Y center 3 give 8.
						dXCoord = m_structure.getNodeXCenterPos(xeCurrentNode);
						dYCoord = m_structure.conversionData.DrawingHeight - m_structure.getNodeYCenterPos(xeCurrentNode);
					}

					// originalCoord, when present, overrides both values; with neither Coordinates
					// nor originalCoord the original center is 0,0.
					XmlNode xnTempAtributes2 = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='originalCoord']", m_xmlNamespaceMgr);
					if(xnTempAtributes2!=null)
					{
						dXCoord = XmlHelper.getAttributeValue(xnTempAtributes2, "xCoord", (double)0.0);
						dYCoord = XmlHelper.getAttributeValue(xnTempAtributes2, "yCoord", (double)0.0);
					}
					m_structure.setNodeXOriginalCenterPos(xeCurrentNode, dXCoord);
					m_structure.setNodeYOriginalCenterPos(xeCurrentNode, dYCoord);
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Splits connectors between pages with off-page connectors and redirects compensation associations.
		/// </summary>
		/// <param name="processList">Processes to check.</param>
		protected override void ProcessConnectors(XmlNodeList processList)
		{
			// Walks each process's edges; plain and compensation associations, matched by mapped
			// name, are skipped.
			IEnumerator numerator = processList.GetEnumerator();
			XmlElement fromNodeElem;
			XmlElement toNodeElem;
			string svToPage;
			string svFromPage;
			string destNodeID;
			string sourceNodeID;

			try
			{
				while(numerator.MoveNext())
				{
					XmlNode processNode = (XmlNode) numerator.Current;

					XmlNodeList connectors = m_structure.getEdgesList((XmlElement) processNode);
					IEnumerator iteratorConnector = connectors.GetEnumerator();
					while(iteratorConnector.MoveNext())
					{
						XmlElement connectorNode = (XmlElement) iteratorConnector.Current;

						if (!m_structure.getNodeMappedName(connectorNode).Equals(FileNetBPMNConstants.ASSOCIATION_NAME) && !m_structure.getNodeMappedName(connectorNode).Equals(FileNetBPMNConstants.SHAPE_COMPNASSC_FNAME))
						{
							destNodeID = m_structure.getEdgeToNodeID(connectorNode);
							sourceNodeID = m_structure.getEdgeFromNodeID(connectorNode);

							toNodeElem = m_structure.getEdgeToNode(connectorNode);
							// When getEdgeToNode finds no target for a message flow, the target is
							// looked up again with getNodeById.
							if (toNodeElem == null && m_structure.getNodeMappedId(connectorNode).Equals(Constants.MESSAGE_FLOW_ID))
							{
								toNodeElem = m_structure.getNodeById(m_structure.getEdgeToNodeID(connectorNode));
							}

							fromNodeElem = m_structure.getEdgeFromNode(connectorNode);
							svToPage = m_structure.getNodePage(toNodeElem);
							svFromPage = m_structure.getNodePage(fromNodeElem);

							// Ends on different pages: an off-page connector is made beside each
							// end that exists and the original edge is removed, with the report's
							// connection count lowered by one.
							if(!svToPage.Equals(svFromPage))
							{
								if(toNodeElem != null)
								{
									getBPMNOffPageConnectorFromNode(toNodeElem, connectorNode, svFromPage, svToPage);
								}
								if(fromNodeElem != null)
								{
									getBPMNOffPageConnectorFromNode(fromNodeElem, connectorNode, svFromPage, svToPage);
								}
								connectorNode.ParentNode.RemoveChild(connectorNode);
								if(_importReport != null)
								{
									_importReport.TotalConnectionsFound -= 1;
								}
							}
							else
							{
								string sTempasscID;
								string sTempNodeID;
								XmlElement eTempConnector = null;
								XmlElement eTempNode = null;
								bool bIntoComp = false;

								
								// Same page: when one end is an intermediate compensation event
								// with a compensation association attached, that association is
								// moved to this edge's other end, and both the event and this edge
								// stop being exported.
								if(m_structure.getNodeMappedName(toNodeElem).Equals(FileNetBPMNConstants.INTERMEDIATE_COMPENSATION_NAME))
								{
									// The query runs on the structure's own edges/edge elements,
									// matching the compensation association mapped name and the
									// event id at either end.
									if((eTempConnector = (XmlElement) processNode.SelectSingleNode("./edges/edge[@mappedname='"+ FileNetBPMNConstants.SHAPE_COMPNASSC_FNAME +"' and " + 
																									"				(@fromnode='" + destNodeID + "' or " +
																									"				@tonode='" + destNodeID + "')]")) != null)
									{
										eTempNode = toNodeElem;
										bIntoComp = true;
									}
								}
								if(eTempNode == null && m_structure.getNodeMappedName(fromNodeElem).Equals(FileNetBPMNConstants.INTERMEDIATE_COMPENSATION_NAME))
								{
									if((eTempConnector = (XmlElement) processNode.SelectSingleNode("./edges/edge[@mappedname='"+ FileNetBPMNConstants.SHAPE_COMPNASSC_FNAME +"' and " + 
																									"				(@fromnode='" + sourceNodeID + "' or " +
																									"				@tonode='" + sourceNodeID + "')]")) != null)
									{
										eTempNode = fromNodeElem;
										bIntoComp = false;
									}
								}

								if(eTempNode != null && eTempConnector != null)
								{
									// bIntoComp is true when the event is the target; e.g. task T
									// to event E with association E to handler H becomes
									// association T to H.
									if(bIntoComp)
									{
										sTempasscID = destNodeID;
										sTempNodeID = sourceNodeID;
									}
									else 
									{
										sTempasscID = sourceNodeID;
										sTempNodeID = destNodeID;
									}
									if(m_structure.getEdgeToNodeID(eTempConnector).Equals(sTempasscID))
									{
										m_structure.setEdgeToNodeID(eTempConnector, sTempNodeID);
									}
									else if(m_structure.getEdgeFromNodeID(eTempConnector).Equals(sTempasscID))
									{
										m_structure.setEdgeFromNodeID(eTempConnector, sTempNodeID);
									}

									m_structure.setNodeShouldExport(eTempNode, false);
									m_structure.setNodeShouldExport(connectorNode, false);
									// Hiding one shape and one connection lowers both report
									// counts by one.
									if(importReport != null)
									{
										importReport.TotalShapesFound = importReport.TotalShapesFound - 1;
										importReport.TotalConnectionsFound = importReport.TotalConnectionsFound - 1;
									}
								}
							}
						}
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Creates one off-page connector node beside the given end of a cross-page edge and a copy
		/// of the edge that links that end to it, updating the import report.
		/// </summary>
		private XmlElement getBPMNOffPageConnectorFromNode(XmlElement xeSrcNode, XmlElement xeSrcConnector, string sFromPage, string sToPage)
		{
			try
			{
				string sNewShapename = m_structure.getNodeName(xeSrcConnector);
				// An unnamed connector gives the name "Off-Page." plus its new id.
				if(sNewShapename.Length == 0)
				{
					sNewShapename = "Off-Page." + m_structure.getNodeNewId(xeSrcConnector).ToString();
				}

				// Creating the Clone for the node
				XmlElement xeOPCNode = (XmlElement) xeSrcNode.CloneNode(false);

				// Set it as reference, so the layout and prerpocess shapes has not to manage it.
				m_structure.setNodeIsReference(xeOPCNode, true);
				// CloneNode(false) copies the node's attributes but no children; the copy is a
				// reference node with the new name and no text.
				m_structure.setNodeName(xeOPCNode, sNewShapename);
				m_structure.setNodeOriginalName(xeOPCNode, sNewShapename);
				m_structure.setExtendedDataBPMNName(xeOPCNode, sNewShapename);
				m_structure.setNoTextShape(xeOPCNode);

				// Append before if exists the nodes to xpdl element
				xeSrcNode.ParentNode.AppendChild(xeOPCNode);

				// Provide a new ID.
				string sNewID = Guid.NewGuid().ToString();
				// The copy gets a new Guid id so it does not clash with the node it came from; the
				// mapped shape is the off-page connector on the BPMN stencil.
				m_structure.setNodeID(xeOPCNode, sNewID);
				string sNewShape = CreateMenu.Global.DataShapesDoc.GetShapeName(Constants.OFF_PAGE_CONNECTOR_ID, "1033");
				m_structure.setNodeMappedId(xeOPCNode, Constants.OFF_PAGE_CONNECTOR_ID);
				m_structure.setNodeMappedName(xeOPCNode, sNewShape);
				m_structure.setNodeShape(xeOPCNode, sNewShape);
				m_structure.setNodeStencil(xeOPCNode, STENCIL_BPMN);

				// Setting location and dimensions
				double dlLocXOPC = 0.5;
				double dlLocYOPC = 0.5;

				// The connector is 0.5 by 0.5; the same 0.5 is used as the gap to the node below.
				m_structure.setNodeWidth(xeOPCNode, dlLocXOPC);
				m_structure.setNodeHeight(xeOPCNode, dlLocYOPC);

				double dlLocx;
				double dlLocy;
				// X center and width come from the copied original-position attributes when
				// present, else from the source node.
				if(!m_structure.getNodeXOriginalCenterPos(xeOPCNode, out dlLocx))
				{
					dlLocx = m_structure.getNodeXCenterPos(xeSrcNode);
				}

				double dWidth;
				if(!m_structure.getNodeOriginalWidth(xeOPCNode, out dWidth))
				{
					dWidth = m_structure.getNodeWidth(xeSrcNode);
				}
				
				string sNodeID = m_structure.getNodeID(xeSrcNode);
				string sEdgeFromNodeID = m_structure.getEdgeFromNodeID(xeSrcConnector);
				bool bSetX = false;
				// The connector sits right of the node when the node is the edge's source and left
				// when it is the target: X plus or minus half the width plus 0.5. E.g. X 4 and
				// width 2 give 5.5 for a source and 2.5 for a target.
				if(sNodeID.Equals(sEdgeFromNodeID))
				{
					dlLocy = dlLocx + (dWidth / 2) + dlLocXOPC;
					bSetX = true;
				}
				else 
				{
					dlLocy = dlLocx - (dWidth / 2) - dlLocXOPC;
				}

				// Only the X original center is set; the Y position stays as copied from the node.
				m_structure.setNodeXOriginalCenterPos(xeOPCNode, dlLocy);

				// Update reports
				if(_importReport != null)
				{
					string strNodeSingular = string.Format(GUILanguage.Instance.GetMessageString("msgRefNodesAdd"), sFromPage, sToPage);
					_importReport.TotalShapesFound += 1;
					_importReport.AddInfoNodeAdded(m_structure.getProcessName((XmlElement) xeOPCNode.ParentNode.ParentNode), sNewShape, sNewShapename, strNodeSingular);
				}

				// Cloning node and change one end to point the shape.				
				XmlElement xeOPCConnector = (XmlElement) xeSrcConnector.CloneNode(true);

				// The edge copy made for the source end keeps the original edge's id, which
				// ProcessConnectors removes afterwards; the copy for the target end gets a new
				// Guid.
				if(!bSetX)
				{
					m_structure.setNodeID(xeOPCConnector, Guid.NewGuid().ToString());
				}

				// Appending the connector to the process.
				xeSrcConnector.ParentNode.AppendChild(xeOPCConnector);

				// The copy keeps the node's end and points its other end at the new connector, so
				// the source page shows node to connector and the target page connector to node.
				if(sNodeID.Equals(sEdgeFromNodeID))
				{
					// From the shape
					m_structure.setEdgeToNodeID(xeOPCConnector, sNewID);
				}
				else 
				{
					// To the shape
					m_structure.setEdgeFromNodeID(xeOPCConnector, sNewID);
				}

				// Update reports
				if(_importReport != null)
				{
					string strNodeSingular = string.Format(GUILanguage.Instance.GetMessageString("msgConnRefNodeAdd"), sNewShapename, m_structure.getNodeName(xeSrcNode));
					_importReport.TotalConnectionsFound += 1;
					_importReport.AddInfoConnectionAdded(m_structure.getProcessName((XmlElement) xeOPCConnector.ParentNode.ParentNode), m_structure.getNodeShape(xeOPCConnector), "", strNodeSingular);
				}

				return xeOPCNode;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Reads an edge element (transition).
		/// </summary>
		/// <param name="edgeNode">Source transition element.</param>
		protected override void readEdge(XmlElement edgeNode)
		{
			try
			{
				// Transition id, name, BPMN name, original name and text come from the Transition;
				// From and To are resolved only within m_currentProcess, with "-1" when absent.
				m_structure.setNodeNewId(m_currentEdgeElement, XmlHelper.getAttributeValue(edgeNode, XPDLConstants.ATT_ID, "0"));
				string sName = XmlHelper.getAttributeValue(edgeNode, XPDLConstants.ATT_NAME, string.Empty);
				m_structure.setNodeName(m_currentEdgeElement, sName);
				m_structure.setExtendedDataBPMNName(m_currentEdgeElement, sName);
				m_structure.setNodeOriginalName(m_currentEdgeElement, sName);
				m_structure.setNodeText(m_currentEdgeElement, sName);
				XmlNode xnTemp = edgeNode.SelectSingleNode("./"+PREFIX+"Description", m_xmlNamespaceMgr);
				if (xnTemp!=null)
				{
					m_structure.setExtendedDataBPMNDescription(m_currentEdgeElement, XmlHelper.getTextValue(xnTemp));
				}
				XmlElement nodeFrom = m_structure.getNodeByNewId(m_currentProcess, XmlHelper.getAttributeValue(edgeNode, XPDLConstants.ATT_FROM, "-1"));
				if(nodeFrom != null)
				{
					m_structure.setEdgeFromNodeID(m_currentEdgeElement, m_structure.getNodeID(nodeFrom));
				}
				XmlElement nodeTo = m_structure.getNodeByNewId(m_currentProcess, XmlHelper.getAttributeValue(edgeNode, XPDLConstants.ATT_TO, "-1"));
				if(nodeTo != null)
				{
					m_structure.setEdgeToNodeID(m_currentEdgeElement, m_structure.getNodeID(nodeTo));
				}
				// Quantity is stored only when present.
				if(XmlHelper.hasAttribute(edgeNode, XPDLConstants.XPDL_ATT_QUANTITY))
				{
					m_structure.setExtendedDataValueByName(m_currentEdgeElement, XPDLConstants.XPDL_ATT_QUANTITY, XmlHelper.getAttributeValue(edgeNode,XPDLConstants.XPDL_ATT_QUANTITY,string.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentEdgeElement, XPDLConstants.XPDL_ATT_QUANTITY, XPDLConstants.XPDL_ATT_QUANTITY);
				}
				this.readConnectorGraphicsInfo(m_currentEdgeElement, edgeNode);

				// Type transition
				string sMappedID = string.Empty;
				
				XmlElement eCondition =  (XmlElement) edgeNode.SelectSingleNode("./"+PREFIX+XPDLConstants.ELE_CONDITION, m_xmlNamespaceMgr);
				string sConditionType;
				// A missing Condition or an empty Type counts as XPDL_ELM_RESULT_NONE.
				if (eCondition==null)
				{
					sConditionType = XPDLConstants.XPDL_ELM_RESULT_NONE;
				}
				else
				{
					sConditionType = XmlHelper.getAttributeValue(eCondition, XPDLConstants.ATT_TYPE, string.Empty);
					if (sConditionType.Length==0)
					{
						sConditionType = XPDLConstants.XPDL_ELM_RESULT_NONE;
					}
				}

				// The condition type is stored before the switch, so even an unknown type is kept
				// although it gets no mapped shape.
				m_structure.setExtendedDataValueByName(m_currentEdgeElement, FileNetBPMNConstants.TYPE_CONDITION, sConditionType);
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentEdgeElement, FileNetBPMNConstants.TYPE_CONDITION, FileNetBPMNConstants.TYPE_CONDITION);

				switch(sConditionType)
				{
					case XPDLConstants.XPDL_ELM_RESULT_NONE:
						sMappedID = FileNetBPMNConstants.TRANSITION_PLAIN_ID;
						break;
					// A conditional flow also stores the Condition text as its expression, with
					// XPDL_ELM_RESULT_COND_ID as target node name.
					case XPDLConstants.XPDL_ELM_RESULT_CONDITION:
						sMappedID = FileNetBPMNConstants.TRANSITION_CONDITION_ID;
						// Condition Expression
						m_structure.setExtendedDataValueByName(m_currentEdgeElement, FileNetBPMNConstants.TYPE_CONDITION_EXPR, XmlHelper.getTextValue(eCondition));
						m_structure.setExtendedDataXmlTargetNodeByName(m_currentEdgeElement, FileNetBPMNConstants.TYPE_CONDITION_EXPR, XPDLConstants.XPDL_ELM_RESULT_COND_ID);
						break;
					case XPDLConstants.XPDL_ELM_RESULT_OTHERWISE:
						sMappedID = FileNetBPMNConstants.TRANSITION_DEFAULT_ID;
						break;
					case XPDLConstants.XPDL_ELM_RESULT_EXCEP: 
						sMappedID = FileNetBPMNConstants.TRANSITION_EXCEPTION_FLOW_ID;
						break;
					default:
						break;
				}
				
				// Unknown condition types leave the mapping from earlier steps unchanged.
				if(!sMappedID.Equals(string.Empty))
				{
					m_structure.setNodeMappedName(m_currentEdgeElement,CreateMenu.Global.DataShapesDoc.GetShapeName(sMappedID, "1033"));
					m_structure.setNodeMappedId(m_currentEdgeElement, sMappedID);
				}
				

				// The base hook runs after the edge is fully mapped.
				base.readEdge(edgeNode);
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}
		/// <summary>
		/// Reads the graphics information of a connector.
		/// </summary>
		/// <param name="xeCurrentEdge">Destination edge.</param>
		/// <param name="edgeNode">Source element.</param>
		private void readConnectorGraphicsInfo(XmlElement xeCurrentEdge, XmlElement edgeNode)
		{
			try
			{
				// Only the first ConnectorGraphicsInfo is read.
				XmlNode graphInfo = edgeNode.SelectSingleNode("./"+PREFIX+"ConnectorGraphicsInfo", m_xmlNamespaceMgr);
				if (graphInfo!=null)
				{
					// Color Information
					m_structure.setNodeBorderColor(xeCurrentEdge, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_BORDERCOLOR, Color.Empty));
					m_structure.setNodeFillForeground(xeCurrentEdge, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FILLCOLOR, Color.Empty));
					m_structure.setNodeFontColor(xeCurrentEdge, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTCOLOR, string.Empty));
					m_structure.setNodeFontSize(xeCurrentEdge, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTSIZE, string.Empty));
					m_structure.setNodeFontStyle(xeCurrentEdge, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTSTYLE, string.Empty));
					m_structure.setNodeFontName(xeCurrentEdge, XmlHelper.getAttributeValue(graphInfo, XPDLConstants.ATT_FONTNAME, string.Empty));

					// Visio Stencil Name
					string sVisioStencilName = "";
					XmlNode xnTempIter = graphInfo.SelectSingleNode("./pm:ExtendedAttributes/pm:ExtendedAttribute[@Name='Visio Stencil Name']", m_xmlNamespaceMgr);
					if(xnTempIter != null)
					{
						sVisioStencilName = XmlHelper.getAttributeValue(xnTempIter, XPDLConstants.ATT_VALUE, string.Empty);
					}
					if(sVisioStencilName.Length > 0)
					{
						XmlHelper.setAttributeValue((XmlNode) xeCurrentEdge, XPDLConstants.XPDL_ATT_STENCIL, sVisioStencilName);
					}

					// Coordinates information
					XmlNode xnCoordList = graphInfo.SelectSingleNode("./"+PREFIX+"CoordinatesList", m_xmlNamespaceMgr);
					if (xnCoordList!=null)
					{
						XmlNodeList xnlCoords = xnCoordList.SelectNodes("./" + PREFIX + XPDLConstants.XPDL_ATT_COORDINATES, m_xmlNamespaceMgr);
						if(xnlCoords != null)
						{
							// Only the first two Coordinates are used, as start and end pixels; a
							// single point sets only the start and further points are ignored.
							if(xnlCoords.Count > 0)
							{
								m_structure.setEdgeXPixelStart(xeCurrentEdge, XmlHelper.getAttributeValue(xnlCoords[0], XPDLConstants.ATT_XCOORDINATE, 0));
								m_structure.setEdgeYPixelStart(xeCurrentEdge, XmlHelper.getAttributeValue(xnlCoords[0], XPDLConstants.ATT_YCOORDINATE, 0));
							}
							if(xnlCoords.Count > 1)
							{
								m_structure.setEdgeXPixelEnd(xeCurrentEdge, XmlHelper.getAttributeValue(xnlCoords[1], XPDLConstants.ATT_XCOORDINATE, 0));
								m_structure.setEdgeYPixelEnd(xeCurrentEdge, XmlHelper.getAttributeValue(xnlCoords[1], XPDLConstants.ATT_YCOORDINATE, 0));
							}
						}
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}
		#endregion

		#region Internal generic XPDL import methods interface

		/// <summary>
		/// Overrided method to get the process element path for get the data (including node mapping data) bricks
		/// </summary>
		/// <param name="sPrefix">Element prefix to construct the XPath (depends on the namespace)</param>
		/// <param name="sBegin">Initial process element path (root element...)</param>
		/// <param name="sNodeID">Identifier for the process element</param>
		/// <returns></returns>
		protected override string GetProcessPath(string sPrefix, string sBegin, string sNodeID)
		{
			string sFilter;
			
			// Matches a WorkflowProcess by its InternalID attribute.
			sFilter = sBegin
						+ sPrefix + XPDLConstants.XPDL_ELM_WORKFLOWPROCESSES + "/"
						+ sPrefix + XPDLConstants.XPDL_ELM_WORKFLOWPROCESS
						+ "[@InternalID='" + sNodeID + "']";

			return sFilter; 
		}

		/// <summary>
		/// Overrided method to get the process pool element path for get the data (including node mapping data) bricks
		/// </summary>
		/// <param name="sPrefix">Element prefix to construct the XPath (depends on the namespace)</param>
		/// <param name="sBegin">Initial process pool element path (process element...)</param>
		/// <param name="sPoolID">Identifier for the process pool element</param>
		/// <param name="getDefaultPool">Whether to select only the default pool.</param>
		/// <returns></returns>
		protected override string GetProcessPoolPath(string sPrefix, string sBegin, string sPoolID, bool getDefaultPool)
		{
			string sFilter;
			//'./pf:Pools/pf:Pool[@Process='ProcessID']
			sFilter = sBegin 
						+ sPrefix + XPDLConstants.ELE_POOLS + "/"
						+ sPrefix + XPDLConstants.ELE_POOL
						+ "[@Process='" + sPoolID + "'";

			// With getDefaultPool the predicate also requires the name Default Pool; e.g. pool id
			// P1 gives [@Process='P1' and @Name='Default Pool'  ].
			if (getDefaultPool) sFilter += " and @Name='Default Pool' ";

			sFilter += " ]";

			return sFilter; 
		}

		/// <summary>
		/// Overrided method to get the node path for get the data (including node mapping data) bricks
		/// </summary>
		/// <param name="enImpNodeType"></param>
		/// <param name="sNodeType"></param>
		/// <param name="sPrefix"></param>
		/// <param name="sBegin"></param>
		/// <param name="sNodeID"></param>
		/// <returns>The path.</returns>
		protected override string GetNodePath(enumImpNodeType enImpNodeType, string sNodeType, string sPrefix, string sBegin, string sNodeID, int iPageID)
		{
			// Any node type without a case below returns sBegin plus sPrefix alone.
			string sFilter = sBegin + sPrefix;

			switch(enImpNodeType)
			{
				// Every case ends in an [@InternalID='...'] predicate, so it only finds source
				// elements that carry that attribute.
				case enumImpNodeType.Activity:
					// Case:
					// XPDL Structure:
					// ./<pkg:Package ...>
					//    ./<pkg:WorkflowProcesses>
					//       ./<pkg:WorkflowProcess ...>
					//          ./<pkg:Activities>
					//              ./<pkg:Activity ... [@...='...']
					// "metadata"
					sFilter = sBegin
								+ sPrefix + XPDLConstants.XPDL_ELM_WORKFLOWPROCESSES + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_WORKFLOWPROCESS + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_ACTIVITIES + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_ACTIVITY
								+ "[@InternalID='" + sNodeID + "']";
					break;
				// Activities inside activity sets need their own path, since they sit under
				// ActivitySets/ActivitySet instead of directly under the process.
				case enumImpNodeType.ActivityAcSet:
					//--- Separating datamodel implementation nodes from visual implementation nodes ---
					// Case:
					// XPDL Structure:
					// ./<pkg:Package ...>
					//    ./<pkg:WorkflowProcesses>
					//       ./<pkg:WorkflowProcess ...>
					//          ./<pkg:ActivitySets>
					//             ./<pkg:ActivitySet ...>
					//                ./<pkg:Activities>
					//                   ./<pkg:Activity ... [@...='...']
					// "metadata"
					sFilter = sBegin
								+ sPrefix + XPDLConstants.XPDL_ELM_WORKFLOWPROCESSES + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_WORKFLOWPROCESS + "/"
								+ sPrefix + FileNetBPMNConstants.XPDL_ELM_ACTIVITYSETS + "/"
								+ sPrefix + FileNetBPMNConstants.XPDL_ELM_ACTIVITYSET + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_ACTIVITIES + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_ACTIVITY
								+ "[@InternalID='" + sNodeID + "']";

					break;

				// Top-level transitions of a WorkflowProcess.
				case enumImpNodeType.Transition:
					sFilter = sBegin
								+ sPrefix + XPDLConstants.XPDL_ELM_WORKFLOWPROCESSES + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_WORKFLOWPROCESS + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_TRANSITIONS + "/"
								+ sPrefix + XPDLConstants.ELE_TRAN
								+ "[@InternalID='" + sNodeID + "']";
					break;

				case enumImpNodeType.TransitionAcSet:

					//--- Separating datamodel implementation nodes from visual implementation nodes ---
					// Case:
					// XPDL Structure:
					// ./<pkg:Package ...>
					//    ./<pkg:WorkflowProcesses>
					//       ./<pkg:WorkflowProcess ...>
					//          ./<pkg:ActivitySets>
					//             ./<pkg:ActivitySet ...>
					//                ./<pkg:Transitions>
					//                   ./<pkg:Transition ... [@...='...']
					// "metadata"
					sFilter = sBegin
								+ sPrefix + XPDLConstants.XPDL_ELM_WORKFLOWPROCESSES + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_WORKFLOWPROCESS + "/"
								+ sPrefix + FileNetBPMNConstants.XPDL_ELM_ACTIVITYSETS + "/"
								+ sPrefix + FileNetBPMNConstants.XPDL_ELM_ACTIVITYSET + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_TRANSITIONS + "/"
								+ sPrefix + XPDLConstants.ELE_TRAN
								+ "[@InternalID='" + sNodeID + "']";
					break;
				// Artifacts, associations and message flows sit directly under the package.
				case enumImpNodeType.Artifact:
					//--- Separating datamodel implementation nodes from visual implementation nodes ---
					// Case:
					// XPDL Structure:
					// ./<pkg:Package ...>
					//    ./<pkg:Artifacts>
					//          ./<pkg:Artifact ... [@...='...']
					// "metadata"
					sFilter = sBegin
								+ sPrefix + "Artifacts" + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_ARTIFACT
								+ "[@InternalID='" + sNodeID + "']";
					break;

				case enumImpNodeType.Association:
					//--- Separating datamodel implementation nodes from visual implementation nodes ---
					// Case:
					// XPDL Structure:
					// ./<pkg:Package ...>
					//    ./<pkg:Associations>
					//         ./<pkg:Association ... [@...='...']
					// "metadata"
					sFilter = sBegin
								+ sPrefix + XPDLConstants.XPDL_ELM_ASSOCIATIONS + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_ASSOCIATION
								+ "[@InternalID='" + sNodeID + "']";

					break;
				// Pools also sit at package level; lanes are found one level deeper inside a pool.
				case enumImpNodeType.Pool:
					sFilter = sBegin
								+ sPrefix + XPDLConstants.ELE_POOLS + "/"
								+ sPrefix + XPDLConstants.ELE_POOL
								+ "[@InternalID='" + sNodeID + "']";

					break;
				case enumImpNodeType.Lane:

					// Case:
					// XPDL Structure:
					// ./<pkg:Package ...>
					//    ./<pkg:Pools>
					//       ./<pkg:Pool ...>
					//          ./<pkg:Lanes>
					//              ./<pkg:Lane ... [@...='...']
					// "metadata"

					sFilter = sBegin
								+ sPrefix + XPDLConstants.ELE_POOLS + "/"
								+ sPrefix + XPDLConstants.ELE_POOL + "/"
								+ sPrefix + XPDLConstants.ELE_LANES + "/"
								+ sPrefix + XPDLConstants.ELE_LANE
								+ "[@InternalID='" + sNodeID + "']";
					break;

				case enumImpNodeType.MessageFlow:

					//--- Separating datamodel implementation nodes from visual implementation nodes ---
					// Case:
					// XPDL Structure:
					// ./<pkg:Package ...>
					//    ./<pkg:MessageFlows>
					//         ./<pkg:MessageFlow ... [@...='...']
					// "metadata"

					sFilter = sBegin
								+ sPrefix + XPDLConstants.XPDL_ELM_MESSAGEFLOWS + "/"
								+ sPrefix + XPDLConstants.XPDL_ELM_MESSAGEFLOW
								+ "[@InternalID='" + sNodeID + "']";
				
					break;
				// Activity sets are searched directly under sBegin, without the WorkflowProcesses
				// path used by the activity cases.
				case enumImpNodeType.ActivitySet:
					sFilter = sBegin
								+ sPrefix + FileNetBPMNConstants.XPDL_ELM_ACTIVITYSETS + "/"
								+ sPrefix + FileNetBPMNConstants.XPDL_ELM_ACTIVITYSET
								+ "[@InternalID='" + sNodeID + "']";
					break;
			}

			return sFilter;
		}

		/// <summary>
		/// For an activity's Application task, copies each inout data mapping whose Actual names a
		/// process data field onto a data field of the current node that shares that field's id.
		/// </summary>
		protected void readNodeActualParameters(XmlNode node)
		{
			if (node==null)
				return;
			try
			{
				XmlNodeList dataMappingList = node.SelectNodes("./" + PREFIX + XPDLConstants.ELE_IMPL + "/" + PREFIX + XPDLConstants.ELE_TASK + "/" + PREFIX + FileNetBPMNConstants.ELE_TASK_APPLICATION + "/" + PREFIX + "DataMappings/" + PREFIX + "DataMapping", m_xmlNamespaceMgr);
				if (dataMappingList!=null)
				{
					foreach (XmlElement datamap in dataMappingList)
					{
						string sDirection = XmlHelper.getAttributeValue(datamap,FileNetBPMNConstants.DF_DIRECTION,string.Empty);
						// Only the exact lowercase direction "inout" is handled; other directions
						// are skipped.
						if (sDirection == "inout")
						{
							XmlNode actualElement = datamap.SelectSingleNode("./" + PREFIX + FileNetBPMNConstants.MODEL_ACTUAL, m_xmlNamespaceMgr);
							if (actualElement!=null)
							{
								// The Actual text is the data field's name; a name not found in
								// m_currentProcess skips the mapping.
								string sActualData = XmlHelper.getTextValue(actualElement);
								//find dataField where ID = ActualData and setExtendedDataFieldValueOrElem
								XmlElement dataFieldElement = m_structure.getExtendedDataFieldElementByName(m_currentProcess, sActualData, false);
								if (dataFieldElement!=null)
								{
									XmlElement attribElement = m_structure.getExtendedDataFieldElementByID(m_currentNodeElement, m_structure.getExtendedDataFieldId(dataFieldElement), true);
									m_structure.setExtendedDataFieldName(attribElement, sActualData);
									// The description comes from the fn:Parameter child's
									// description attribute, empty when missing.
									XmlNode actParamElement = datamap.SelectSingleNode("./fn:Parameter", m_xmlNamespaceMgr);
									if (actParamElement!=null)
									{
										m_structure.setExtendedDataFieldDescription(attribElement, XmlHelper.getAttributeValue(actParamElement,XPDLConstants.ATT_DESCRIPTION,""));
									}
								}
							}
						}
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Overrided method to convert from XPDL data field type (according to XPDL schema)
		/// to Veltevia data field type
		/// </summary>
		/// <param name="fnXPDLTypeName">XPDL data field type name.</param>
		/// <returns>The internal data field type.</returns>
		protected override string GetVelteviaDataFieldType(string fnXPDLTypeName)
		{
			// The name is lower-cased, then matched; TYPE_INT and TYPE_INTEGER both give
			// TYPE_INTEGER, TYPE_DATETIME and TYPE_TIME give TYPE_DATETIME, and any unmatched or
			// empty name gives TYPE_STRING.
			switch(fnXPDLTypeName.ToLower())
			{
				case XPDLConstants.TYPE_STRING:
					return XPDLConstants.TYPE_STRING;
				case XPDLConstants.TYPE_INT:
				case XPDLConstants.TYPE_INTEGER:
					return XPDLConstants.TYPE_INTEGER;
				case "boolean":
					return XPDLConstants.TYPE_BOOLEAN;
				case XPDLConstants.TYPE_DATETIME:
				case XPDLConstants.TYPE_TIME:
					return XPDLConstants.TYPE_DATETIME;
				case XPDLConstants.TYPE_FLOAT:
					return XPDLConstants.TYPE_FLOAT;
				case XPDLConstants.TYPE_XML:
					return XPDLConstants.TYPE_XML;
				// Both group-like names give "workflowGroup"; e.g. "Participant" lower-cases to
				// "participant" and maps there.
				case "workflowgroup":
				case "participant":
					return "workflowGroup";
				case XPDLConstants.TYPE_ATTACHMENT:
					return XPDLConstants.TYPE_ATTACHMENT;
			}
			return XPDLConstants.TYPE_STRING;
		}

		/// <summary>
		/// Stores each Assignment of the source as an indexed ASSIGNMENT element on the given node,
		/// with its target, expression and assign time.
		/// </summary>
		protected void readAssingments(XmlNode xnNode, XmlNode xnSrc)
		{
			try
			{
				XmlNodeList xnlAssigments = xnSrc.SelectNodes("./" + PREFIX + XPDLConstants.ELE_ASSIGNMENTS + "/" + PREFIX + XPDLConstants.ELE_ASSIGNMENT, m_xmlNamespaceMgr);
				if (xnlAssigments!=null)
				{
					// Indexes start at 0 and follow document order; two assignments give indexes
					// "0" and "1".
					int iIndex = 0;
					foreach (XmlNode xnAssig in xnlAssigments)
					{
						XmlElement xeElem;
						xeElem = m_structure.getExtendedDataElementByNameAndIndex((XmlElement) xnNode, XPDLConstants.ELE_ASSIGNMENT, iIndex.ToString(), true);
						XmlNode xnTemp;
						// Target and expression are written only when their child exists.
						xnTemp = xnAssig.SelectSingleNode("./" + PREFIX + XPDLConstants.XPDL_ELM_ASSIG_TARGET, m_xmlNamespaceMgr);
						if (xnTemp!=null)
						{
							string sVal = XmlHelper.getTextValue(xnTemp);
							m_structure.setExtendedDataAttribute(xeElem, XPDLConstants.XPDL_ATT_ASSIG_TARGET, sVal);
						}
						xnTemp = xnAssig.SelectSingleNode("./" + PREFIX + XPDLConstants.XPDL_ELM_ASSIG_EXPRESSION, m_xmlNamespaceMgr);
						if (xnTemp!=null)
						{
							string sVal = XmlHelper.getTextValue(xnTemp);
							m_structure.setExtendedDataAttribute(xeElem, XPDLConstants.XPDL_ATT_ASSIG_EXPRESSION, sVal);
						}
						{
							// The assign time is always written, as an empty string when the
							// AssignTime attribute is missing.
							string sVal = XmlHelper.getAttributeValue(xnAssig, "AssignTime", string.Empty);
							m_structure.setExtendedDataAttribute(xeElem, "assignTime", sVal);
						}
						iIndex++;
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Reports whether the root Creator extended attribute names this tool; false when there is
		/// no document or no Creator.
		/// </summary>
		protected override bool CreatedByVeltevia()
		{
			XmlNode xnTemp;
			bool bSuccess = false;
			
			if (m_xmlInputDocument != null)
			{
				xnTemp = m_xmlInputDocument.DocumentElement.SelectSingleNode("./" + PREFIX + "ExtendedAttributes/" + PREFIX + "ExtendedAttribute[@Name = 'Creator']", m_xmlNamespaceMgr);
				if (xnTemp != null)
				{
					string sCreator = XmlHelper.getAttributeValue(xnTemp, XPDLConstants.ATT_VALUE, string.Empty);
					string sTool = GUIContext.OEMVelteviaReplace;
					// The tool name is the replacement text only in an OEM version with a
					// non-empty replacement; otherwise it is "Exporter".
					if (!GUIContext.OEMVersion || (GUIContext.OEMVelteviaReplace == null) || (GUIContext.OEMVelteviaReplace.ToString().Length == 0))
					{
						sTool = "Exporter";
					}
					// The test is a case-sensitive substring match, so a Creator value such as
					// "Model Exporter" counts as a match.
					if (sCreator.IndexOf(sTool) > -1)
					{
						bSuccess = true;
					}
				}
			}
			return bSuccess;
		}

		#endregion
	}
}
