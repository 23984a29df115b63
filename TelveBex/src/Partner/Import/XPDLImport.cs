/*
 * Translates an XPDL package document into the shared Structure model by overriding the read hooks
 * of FileImportBase, one hook for each level: package, processes, process, pool and lane, activity
 * and transition. Most values are pulled out with XPath under the "pf" and "visioExt" prefixes
 * that readFile registers. Activity parsing relies on shared state: every helper that stores
 * extended data writes to m_currentNodeElement. A helper therefore only makes sense while readNode
 * is handling that activity. getNodeMappedID picks a mapped shape ID for each activity, and the
 * graphics helpers copy page, size, position and stencil or master names. transformTextAnnotations
 * later gives edges attached to annotation shapes the annotation's position and shape.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Drawing;
using System.Diagnostics;

using TelveBex.Utility;
using TelveBex.Engine;
using TelveBex.Engine.Structure;
using TelveBex.Engine.Context;

namespace TelveBex.Partner.Import {

	// XPDL Import Class
	public class XPDLImport : FileImportBase {

		/// <summary>
		/// Prefix under which the extension namespace is registered in readFile. The XPath strings
		/// in this class spell out "visioExt:" literally instead of using this constant, so
		/// renaming the prefix here alone would leave those queries with an unbound prefix.
		/// </summary>
		private const string VPREFIX = "visioExt";
		/// <summary>
		/// Namespace URI bound to VPREFIX. Extension attributes in the source file must use exactly
		/// this URI, or the visioExt: queries for stencil, master, originalDim and originalCoord
		/// match nothing and the code falls back to its defaults.
		/// </summary>
		private const string VISIO_NAME_SPACE = "http://www.xpdl_visio_extension.com";

		// Constructor 
		public XPDLImport(Structure structure) : base (structure) {
			// Runs after the base constructor, and the shape helper is built over the m_structure
			// seen at that point.
			m_importShapes = new Shapes.ShapeBase(m_structure);
		}

		// Read File
		protected override bool readFile() {
			// Both prefixes must be registered before base.readFile runs, because every pf: and
			// visioExt: query issued from the hooks below resolves its prefix through
			// m_xmlNamespaceMgr. An unregistered prefix makes the XPath call throw, and that
			// exception would be wrapped as described below.
			m_xmlNamespaceMgr.AddNamespace("pf", "http://www.wfmc.org/2004/XPDL2.0alpha");
			m_xmlNamespaceMgr.AddNamespace(VPREFIX, VISIO_NAME_SPACE);

			try {
				// Exceptions that are already VelteviaException are traced and rethrown as they are.
				// Any other exception is wrapped once, so callers see a single type. The same
				// pattern is used in the methods below.
				return base.readFile();
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Package
		protected override void readPackage() {
			try {
				// Package-level data goes onto the processes element of the structure. The root's
				// Name attribute, or an empty string when it is missing, becomes the processes
				// name.
				m_structure.setProcessesName(XmlHelper.getAttributeValue(m_xmlInputDocument.DocumentElement, "Name", String.Empty));

				XmlNode xnDesc = m_xmlInputDocument.DocumentElement.SelectSingleNode("./PackageHeader/Description");
				if(null != xnDesc) {
					m_structure.setProcessesDescription(XmlHelper.getTextValue(xnDesc));
				}

                // The XPDL extension standard does not support "Package" level attributes and extended attributes.
                // Therefore, enterprise project date format is added in the TelveBex Extended Data section of "Package".

                XmlNode xnExtAtt = m_xmlInputDocument.DocumentElement.SelectSingleNode("./ExtendedAttributes/ExtendedAttribute[@Name='DateFormat']");

                // The DateFormat extended attribute overrides importedDateFormat only when its
                // Value is non-empty. A missing attribute or an empty Value keeps the current
                // importedDateFormat, and that value is written to the dateFormat attribute either
                // way.
                if(null != xnExtAtt) {

                    String sTemp = XmlHelper.getAttributeValue(xnExtAtt, "Value", String.Empty);
                    if(sTemp.Length > 0) {
                        // Set the date format based on what is in the file
                        importedDateFormat = sTemp;
                    }
                }

                // importedDateFormat set above
                XmlHelper.setAttributeValue(m_structure.getProcessesElement(), "dateFormat", importedDateFormat);

				// Package data fields are attached to the processes element rather than to one
				// process. readActualParameters makes a second search in the parent of a process
				// element when the process itself has no field with the wanted index ID.
				readDataFields(m_structure.getProcessesElement(), m_xmlInputDocument.DocumentElement);

				// The base package reading runs only after name, description, date format and data
				// fields are set.
				base.readPackage();
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Processes
		protected override void readProcesses() {
			try {
				// The base version runs first. Then every pf:WorkflowProcess under
				// pf:WorkflowProcesses is passed to the path-based overload.
				base.readProcesses();
				readProcesses("./pf:WorkflowProcesses/pf:WorkflowProcess");
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Process
		protected override void readProcess(XmlElement processNode) {
			// Order matters here. Data fields and formal parameters are stored before any activity
			// is read, because readActualParameters, reached while reading activity tasks, looks
			// parameters up by name among the owner process's formal parameters and by index ID
			// among its data fields. Pools come before activities and transitions, and the base
			// version runs last.
			try {
				// Set the Process name.
				m_structure.setProcessName(m_currentProcess, XmlHelper.getAttributeValue(processNode, "Name", String.Empty));

				// Set the Process description.
				XmlNode xnDesc = processNode.SelectSingleNode("./ProcessHeader/Description");
				if(null != xnDesc) {
					m_structure.setProcessDescription(m_currentProcess, XmlHelper.getTextValue(xnDesc));
				}

				// Read DataFields.
				readDataFields(m_currentProcess, processNode);

				// Read FormalParameters
				readFormalParameters(m_currentProcess, processNode);

				// Read Pools				
				readPools(processNode, XmlHelper.getAttributeValue(processNode, "Id", String.Empty));

				// Read Activities and Transitions.
				readProcess(processNode, "./pf:Activities/pf:Activity", "./pf:Transitions/pf:Transition");

				base.readProcess(processNode);
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Formal Parameters
		protected void readFormalParameters(XmlNode xnProcess, XmlNode srcProcessElement) {
			XmlNodeList nlFormalParameters = null;
			XmlNode xnFormalParameter;
			XmlNode xnDesc = null;
			XmlNode xnDT = null;
			XmlNode xnBT;

			try {
				xnDT = null;

				// Only FormalParameter elements under FormalParameters in the pf namespace are
				// read. When there are none, the loop has nothing to do.
				nlFormalParameters = srcProcessElement.SelectNodes("./pf:FormalParameters/pf:FormalParameter", m_xmlNamespaceMgr);

				if(null != nlFormalParameters) {
					String sID, sTemp;
					XmlElement targetNode;
					foreach(XmlNode xn in nlFormalParameters) {
						xnFormalParameter = xn;
						sID = XmlHelper.getAttributeValue(xnFormalParameter, "Id", String.Empty);
						// The target element gets a freshly generated ID, not the source Id. The
						// source Id is kept only as the parameter's name below.
						targetNode = m_structure.getExtendedFormalParameterElementByID((XmlElement)xnProcess, DataFields.GenerateNewID(), true);

						// The source Id, not a Name attribute, becomes the parameter's name.
						// readActualParameters later matches ActualParameter text against this
						// name.
						m_structure.setExtendedFormalParameterName(targetNode, sID);

						xnDesc = xnFormalParameter.SelectSingleNode("./pf:Description", m_xmlNamespaceMgr);
						if(null != xnDesc) {
							sTemp = XmlHelper.getTextValue(xnDesc);
							m_structure.setExtendedFormalParameterDescription(targetNode, sTemp);
						}

						xnDT = xnFormalParameter.SelectSingleNode("./pf:DataType", m_xmlNamespaceMgr);
						if(null != xnDT) {
							// A DataType with no BasicType child yields the type "string", and a
							// parameter with no DataType at all gets no type set. A BasicType's
							// Type attribute goes through GetVelteviaDataFieldType before it is
							// stored.
							sTemp = "string";

							if(null != (xnBT = xnDT.SelectSingleNode("./pf:BasicType", m_xmlNamespaceMgr))) {
								sTemp = XmlHelper.getAttributeValue(xnBT, "Type", String.Empty);
								sTemp = GetVelteviaDataFieldType(sTemp);
							}

							m_structure.setExtendedFormalParameterType(targetNode, sTemp);
						}
					}
				}
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Data Fields
		protected void readDataFields(XmlNode xnProcess, XmlNode srcProcessElement) {
			try {
				// Serves both the package root and a process, because the caller supplies the
				// target element and the source element to search.
				XmlNodeList nlDataFields = srcProcessElement.SelectNodes("./pf:DataFields/pf:DataField", m_xmlNamespaceMgr);

				if(null != nlDataFields) {

					XmlElement targetNode;
					XmlNode	xnCurrentDataField;
					String sDataFieldName;

					foreach(XmlNode xn in nlDataFields) {
						xnCurrentDataField = xn;
						string dfID = XmlHelper.getAttributeValue(xnCurrentDataField, "Id", String.Empty);
						try {
							// The parse result is used only as a test. A numeric Id takes the Name
							// attribute, or "DataField" plus the Id when Name is empty (Id "7"
							// with no Name gives "DataField7"). A non-numeric Id such as
							// "orderTotal", an empty Id, or one too large for Int32 fails to parse
							// and becomes the name itself, and Name is ignored.
							int temp_ID = Int32.Parse(dfID);

							sDataFieldName = XmlHelper.getAttributeValue(xnCurrentDataField, "Name", String.Empty);
							if(sDataFieldName.Length == 0)
								sDataFieldName = "DataField" + dfID;
						} catch(Exception) {
							sDataFieldName = dfID;
						}
						
						// As with formal parameters, the target element gets a generated ID. The
						// source Id survives only in the name chosen above and as the index ID
						// that readDataField stores.
						targetNode = m_structure.getExtendedDataFieldElementByID((XmlElement)xnProcess, DataFields.GenerateNewID(), true);

						m_structure.setExtendedDataFieldName(targetNode, sDataFieldName);

						readDataField(targetNode, xnCurrentDataField);
					}
				}
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Data Field
		protected void readDataField(XmlNode xnDataField, XmlNode xnDFSource) {
			try {
				bool bValue;
				Int32 iValue;
				String sTemp;

				XmlNode xnNode;

				// Set IsArray on extended data field element.
				bValue = XmlHelper.getAttributeValue(xnDFSource, "IsArray", false);
				m_structure.setExtendedDataFieldIsArray((XmlElement)xnDataField, bValue);

				// Set Index ID on extended data field element.
				iValue = XmlHelper.getAttributeValue(xnDFSource, "Id", -1);
				// The index ID is the source Id read as an integer, or -1 when absent.
				// readActualParameters finds data fields by this value when an ActualParameter's
				// text is a number.
				m_structure.setExtendedDataFieldIndexID((XmlElement)xnDataField, iValue);

				// Set Corelation on extended data field element.
				bValue = XmlHelper.getAttributeValue(xnDFSource, "Corelation", false);
				m_structure.setExtendedDataFieldCorelation((XmlElement)xnDataField, bValue);

				// Set length on extended data field element.
				xnNode = xnDFSource.SelectSingleNode("./pf:Length", m_xmlNamespaceMgr);
				if(null != xnNode) {
					sTemp = XmlHelper.getTextValue(xnNode);
					m_structure.setExtendedDataFieldLength((XmlElement)xnDataField, sTemp);
				}

				// Set description on extended data field element.
				xnNode = xnDFSource.SelectSingleNode("./pf:Description", m_xmlNamespaceMgr);
				if(null != xnNode) {
					sTemp = XmlHelper.getTextValue(xnNode);
					m_structure.setExtendedDataFieldDescription((XmlElement)xnDataField, sTemp);
				}

                                // Set the value on extended data field element.
				xnNode = xnDFSource.SelectSingleNode("./pf:DataType", m_xmlNamespaceMgr);
				if(null != xnNode) {
					// A DeclaredType wins over a BasicType: its Id attribute goes through the same
					// GetVelteviaDataFieldType mapping that a BasicType's Type does. A DataType
					// with neither child stores "string", and without any DataType the field's
					// type is left unset.
					sTemp = "string";

					XmlNode xnDT = xnNode.SelectSingleNode("./pf:DeclaredType", m_xmlNamespaceMgr);
					if(null != xnDT) {
						sTemp = XmlHelper.getAttributeValue(xnDT, "Id", String.Empty);
						sTemp = GetVelteviaDataFieldType(sTemp);
					} else {
						XmlNode xnBT = xnNode.SelectSingleNode("./pf:BasicType", m_xmlNamespaceMgr);
						if(null != xnBT) {
							sTemp = XmlHelper.getAttributeValue(xnBT, "Type", String.Empty);
							 sTemp = GetVelteviaDataFieldType(sTemp);
						}
					}

					m_structure.setExtendedDataFieldType((XmlElement)xnDataField, sTemp);
				}
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Pools
		protected override void readPools(XmlElement processNode, String sProcessID) {
			// Pools are searched from the document root, not under the process, by matching their
			// Process attribute to the process Id. For example, Id "P1" gives
			// "./pf:Pools/pf:Pool[@Process='P1']". A process with no matching pool passes an empty
			// list to readPoolList.
			string strPoolPath = "./pf:Pools/pf:Pool[@Process='~^~']".Replace("~^~", sProcessID);

			try {
				XmlNodeList xnlPool = ((XmlNode) m_xmlInputDocument.DocumentElement).SelectNodes(strPoolPath, m_xmlNamespaceMgr);

				readPoolList(xnlPool);
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		protected override XmlNodeList getLaneList(XmlElement poolElem) {
			// Lanes are looked up only as direct Lanes/Lane children of the given pool element, so
			// a pool without lanes yields an empty list.
			string strPoolPath = "./pf:Lanes/pf:Lane";
			XmlNodeList xnlPool;

			try {
				xnlPool = poolElem.SelectNodes(strPoolPath, m_xmlNamespaceMgr);
				return xnlPool;
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}	

		protected override void readPool(XmlElement poolNode, XmlElement poolElement, String sBPMNType) {
			try {
				// The pool or lane's source Id becomes the node's new id, or "0" when the
				// attribute is missing.
				m_structure.setNodeNewId(poolNode, XmlHelper.getAttributeValue(poolElement, "Id", "0"));

				String sProcessOriginalPoolName = XmlHelper.getAttributeValue(poolElement, "Name", String.Empty);
				String sCurrentProcessName = m_structure.getProcessName(m_currentProcess);

				// Needed to handle XPDL's support of multiple pools at one level in the hierarchy.

				// Test to see if the pool is null.
				if(sBPMNType.Equals("Pool")) {		// This is a pool not a lane...lanes have to be exported.

					// For a Pool only: when its Name differs from the current process name, the
					// process name replaces it, so a pool always ends up named after its process.
					// For example, process "Billing" with a pool named "Main" gives a pool named
					// "Billing". Lanes keep their own Name.
					if(!sProcessOriginalPoolName.Equals(sCurrentProcessName)) {
						sProcessOriginalPoolName = sCurrentProcessName;
					}
				}

				m_structure.setNodeName(poolNode, sProcessOriginalPoolName);
				m_structure.setNodeOriginalName(poolNode, sProcessOriginalPoolName);

				m_structure.setNodeShouldExport(poolNode, true);
				m_structure.setNodeText(poolNode, sProcessOriginalPoolName);

				m_structure.setNodeBPMNType(poolNode, sBPMNType);

				m_structure.setNodeIsContainer(poolNode, true);

				XmlElement xeDoc = (XmlElement)poolElement.SelectSingleNode("./pf:Documentation", m_xmlNamespaceMgr);
				if(null != xeDoc) {
					m_structure.setExtendedDataBPMNDescription(poolNode, XmlHelper.getTextValue(xeDoc));
				}

				// The mapped ID comes from getContainerMappedID. Any type other than Pool or Lane
				// gives an empty ID, which is then passed to the shape-name lookup as it is.
				String sMappedID = getContainerMappedID(sBPMNType);
				m_structure.setNodeMappedName(poolNode, 
					CreateMenu.Global.DataShapesDoc.GetShapeName(sMappedID, "1033"));
				m_structure.setNodeMappedId(poolNode, sMappedID);

				// Import the pool's graphics info -- now supports both pools and lanes.
				readPoolGraphicsInfo(poolNode, poolElement);

				base.readPool(poolNode, poolElement, sBPMNType);
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Get Container Mapped ID
		private String getContainerMappedID(String sBPMNType) {
			String sMappedID = String.Empty;

			// Only the exact strings "Pool" and "Lane" map to a container ID. The comparison is
			// case-sensitive, and any other value returns String.Empty.
			switch(sBPMNType) {
				case "Pool":
					sMappedID = Constants.POOL_ID;
					break;

				case "Lane":
					sMappedID = Constants.LANE_ID;
					break;
			}

			return sMappedID;
		}

		// Read Pool and Lane Graphics Info - updated to support both pools and lanes...
		private void readPoolGraphicsInfo(XmlElement poolNode, XmlElement poolElement) {
			// Only the first NodeGraphicsInfo of the pool or lane is read, and without one nothing
			// here changes poolNode. The functional band variables start at false and zero, so the
			// band adjustments below stay off unless the band branch fills them in.
			try {
				XmlNode xnGrap;

				xnGrap = poolElement.SelectSingleNode("./pf:NodeGraphicsInfos/pf:NodeGraphicsInfo", m_xmlNamespaceMgr);

				bool bIsFunctionalBand = false;
				bool bFunctionalBandWidth = false;
				double dFuncBandWidthOrHeight = 0;
				double dFuncBandOriginCoord = 0;

				if(null != xnGrap) {

					String sPage = XmlHelper.getAttributeValue(xnGrap, "Page", String.Empty);
					m_structure.setNodePage(poolNode, sPage);

					String sStencil = "";

					// The stencil and the three master values are read from visioExt extended
					// attributes on the graphics info. Any that are missing stay empty, and an
					// empty stencil becomes STENCIL_BPMN.
					XmlNode xnKeyExtAttStencil = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Stencil Name']", m_xmlNamespaceMgr);
					if(null != xnKeyExtAttStencil) {
						sStencil = XmlHelper.getAttributeValue(xnKeyExtAttStencil, "Value", String.Empty);
					}

					String sMasterName = String.Empty;
					String sUniversalMasterName = String.Empty;
					String sMasterUniqueID = String.Empty;

					if(sStencil.Length == 0)
						sStencil = STENCIL_BPMN;

					XmlNode xnKeyExtAttMasterName = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Master Name']", m_xmlNamespaceMgr);
					if(null != xnKeyExtAttMasterName) {
						sMasterName = XmlHelper.getAttributeValue(xnKeyExtAttMasterName, "Value", String.Empty);
					}

					XmlNode xnKeyExtAttUniversalMasterName = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Universal Master Name']", m_xmlNamespaceMgr);
					if(null != xnKeyExtAttUniversalMasterName) {
						sUniversalMasterName = XmlHelper.getAttributeValue(xnKeyExtAttUniversalMasterName, "Value", String.Empty);
					}

					XmlNode xnKeyExtAttMasterUniqueID = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Master UniqueID']", m_xmlNamespaceMgr);
					if(null != xnKeyExtAttMasterUniqueID) {
						sMasterUniqueID = XmlHelper.getAttributeValue(xnKeyExtAttMasterUniqueID, "Value", String.Empty);
					}

					// A shape from any stencil other than STENCIL_BPMN is converted. Its universal
					// master name, after remove_VisioIDNumber_from_ShapeName, is kept as the
					// original shape, and the stencil is forced to STENCIL_BPMN. All three master
					// values are then cleared, which later forces the size-based Pool or Lane
					// names.
					if(!sStencil.Equals(STENCIL_BPMN)) {

						// Set name of pool shape to correct script value now.
						String sPoolShape = TelveBex.Utility.Utilities.remove_VisioIDNumber_from_ShapeName(sUniversalMasterName);
						m_structure.setNodeOriginalShape(poolNode, sPoolShape);

						sStencil = STENCIL_BPMN;

						// A converted shape named "Functional band" takes its size and origin
						// coordinate from the parent holder on the same page, through
						// _currentPoolElement. bFunctionalBandWidth tells whether the returned
						// size is a width or a height.
						if((sUniversalMasterName.Length > 0) && (sPoolShape.Equals("Functional band"))) {
							// Special case handling for functional band support...
							bIsFunctionalBand = true;
							m_structure.getParentHolderDimension(this._currentPoolElement, sPage, out bFunctionalBandWidth, out dFuncBandWidthOrHeight, out dFuncBandOriginCoord);
						}

						sMasterUniqueID = sMasterName = sUniversalMasterName = String.Empty;
					}

					XmlHelper.setAttributeValue(poolNode, "stencil", sStencil);

					m_structure.setNodeShouldExport(poolNode, true);

					// Pixel sizes default to 0 when Width or Height is missing. These same values
					// decide horizontal or vertical naming below.
					Int32 iWidth = XmlHelper.getAttributeValue(xnGrap, "Width", 0);
					Int32 iHeight = XmlHelper.getAttributeValue(xnGrap, "Height", 0);

					m_structure.setNodePixelWidth(poolNode, iWidth);
					m_structure.setNodePixelHeight(poolNode, iHeight);

					// Note: We don't need to do this for lane's, but we do the check to be safe...
					// Handle special case for lanes...
					if(bIsFunctionalBand && (dFuncBandWidthOrHeight > 0)) {
						// The band size is applied only when the holder returned a positive value,
						// and after the pixel sizes were set. It replaces the width when
						// bFunctionalBandWidth is true and the height otherwise.
						if(bFunctionalBandWidth) {
							m_structure.setNodeWidth(poolNode, dFuncBandWidthOrHeight);
						} else {
							m_structure.setNodeHeight(poolNode, dFuncBandWidthOrHeight);
						}
					}
					
					// With a unique ID and a stencil, CheckMasterShapeByUniqueID may supply master
					// names, and each name it returns replaces the file's name only when
					// non-empty. The unique ID is stored whether or not the lookup succeeds. After
					// the conversion above the unique ID is empty, so this branch runs only for
					// shapes that were already on STENCIL_BPMN.
					if((sMasterUniqueID.Length > 0) && (sStencil.Length > 0)) {

						String mName, unMasterName;
						if(CheckMasterShapeByUniqueID(sStencil, sMasterUniqueID, out mName, out unMasterName)) {

							// By Unique ID!!!
							// Don't use names if we found the unique ID master!!
							if(mName.Length > 0) {
								sMasterName = mName;
							}
							if(unMasterName.Length > 0) {
								sUniversalMasterName = unMasterName;
							}
						}

						// Save the master unique ID
						m_structure.setNodeMasterUniqueID(poolNode, sMasterUniqueID);
					}
					
					// Detect problems with originally exported name, where it gets exported as Pool, default Pool
					// Could be a localization problem when imported XPDL Visio Master Name and Visio Universal Master Name tags are updated...
					if((sMasterName.Length == 0) || (sUniversalMasterName.Length == 0)) {
						// If either master name is still empty, both are replaced by a name picked
						// from the pixel size: wider than tall is Horizontal, anything else
						// Vertical. A 600 by 200 pool gives "Pool (Horizontal)". A 200 by 200 lane
						// gives "Lane (Vertical)", because equal sizes fail the strict comparison.
						if(Structure.getNodeBPMNType(poolNode).Equals("Pool")) {
							sUniversalMasterName = sMasterName = (iWidth > iHeight) ? "Pool (Horizontal)" : "Pool (Vertical)";
						} else {
							sUniversalMasterName = sMasterName = (iWidth > iHeight) ? "Lane (Horizontal)" : "Lane (Vertical)";
						}
					} else {
						// When both names are present, each goes through
						// remove_VisioIDNumber_from_ShapeName before it is stored.
						sMasterName = TelveBex.Utility.Utilities.remove_VisioIDNumber_from_ShapeName(sMasterName);
						sUniversalMasterName = TelveBex.Utility.Utilities.remove_VisioIDNumber_from_ShapeName(sUniversalMasterName);
					}

					// The universal name is written to both universalname and shape; the master
					// name goes to mastername.
					XmlHelper.setAttributeValue(poolNode, "universalname", sUniversalMasterName);
					XmlHelper.setAttributeValue(poolNode, "mastername", sMasterName);
					XmlHelper.setAttributeValue(poolNode, "shape", sUniversalMasterName);

					XmlNode xnCood = xnGrap.SelectSingleNode("./pf:Coordinates", m_xmlNamespaceMgr);
					if(null != xnCood) {

						// Coordinates are read as doubles and cast to Int32, which truncates
						// toward zero (an XCoordinate of 12.7 becomes 12). They are then turned
						// into pixel centers by ComputeCenterXByShapeOrigin and
						// ComputeCenterYByShapeOrigin, using the size and
						// VendorContext.ShapeOrigin.
						Int32 iCenterPos;

						// Set x center pos in pixel.
						iCenterPos = Structure.ComputeCenterXByShapeOrigin((Int32)XmlHelper.getAttributeValue(xnCood, "XCoordinate", 0d),
							(Int32)XmlHelper.getAttributeValue(xnGrap, "Width", 0d), VendorContext.ShapeOrigin);
						m_structure.setNodeXPixelCenterPos(poolNode, iCenterPos);

						// Set y center pos in pixel.
						iCenterPos = Structure.ComputeCenterYByShapeOrigin((Int32)XmlHelper.getAttributeValue(xnCood, "YCoordinate", 0d),
							(Int32)XmlHelper.getAttributeValue(xnGrap, "Height", 0d), VendorContext.ShapeOrigin);
						m_structure.setNodeYPixelCenterPos(poolNode, iCenterPos);

						// Note: We don't need to do this for lanes, but we do the check to be safe...
						// Handle special case for lanes...
						if(bIsFunctionalBand && (dFuncBandOriginCoord > 0)) {
							// The band's origin replaces the center only when it is positive: on X
							// for a width band, on Y for a height band. This runs after the pixel
							// center was set.
							if(bFunctionalBandWidth) {
								m_structure.setNodeXCenterPos(poolNode, dFuncBandOriginCoord);
							} else {
								m_structure.setNodeYCenterPos(poolNode, dFuncBandOriginCoord);
							}
						}
					}

					// originalDim and originalCoord entries are paired by position. Entry ii of
					// each list describes one placement of the same pool or lane, on the page
					// named in that coordinate entry.
					XmlNodeList xnlOriginalDimNode = xnGrap.SelectNodes("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='originalDim']", this.m_xmlNamespaceMgr);
					XmlNodeList xnlOriginalCoordNode = xnGrap.SelectNodes("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='originalCoord']", this.m_xmlNamespaceMgr);
					
					// The pairs are used only when there is at least one originalCoord and both
					// lists have the same length. With 2 coordinates and 1 dimension, for
					// instance, the whole block is skipped and poolNode keeps the values set
					// above.
					if(xnlOriginalCoordNode.Count > 0 && xnlOriginalCoordNode.Count == xnlOriginalDimNode.Count){
						for(int ii = 0; ii < xnlOriginalCoordNode.Count; ii++ ){
							String page = XmlHelper.getAttributeValue(xnlOriginalCoordNode[ii], "Page", String.Empty);
							double dXCoord = XmlHelper.getAttributeValue(xnlOriginalCoordNode[ii], "xCoord", 0d);
							double dYCoord = XmlHelper.getAttributeValue(xnlOriginalCoordNode[ii], "yCoord", 0d);
							double dHeight = XmlHelper.getAttributeValue(xnlOriginalDimNode[ii], "Height", 0d);
							double dWidth = XmlHelper.getAttributeValue(xnlOriginalDimNode[ii], "Width", 0d);
							
							XmlElement poolNode_Dup;
							// The first pair updates poolNode itself. Every further pair gets a
							// deep clone appended to the same parent, with a new GUID as node ID
							// and the cloned flag set. The clone is taken after earlier pairs
							// changed poolNode, so it starts with those values and attributes;
							// only the fields written below are replaced.
							if(ii == 0){
								poolNode_Dup = poolNode;
							}
							else{
								poolNode_Dup = (XmlElement) poolNode.CloneNode(true);
								poolNode.ParentNode.AppendChild(poolNode_Dup);
								m_structure.setNodeID(poolNode_Dup, Guid.NewGuid().ToString());
                                TelveBex.Engine.Structure.Structure.setNodeIsCloned(poolNode_Dup);
							}
							
							// For a functional band, the holder is queried again for this pair's
							// page. Its result replaces the pair's size and origin only when both
							// the size and the origin are positive.
							if(bIsFunctionalBand){
								m_structure.getParentHolderDimension(this._currentPoolElement, page, out bFunctionalBandWidth, out dFuncBandWidthOrHeight, out dFuncBandOriginCoord);
								if(dFuncBandWidthOrHeight>0 && dFuncBandOriginCoord>0){
									if(bFunctionalBandWidth){
										dWidth = dFuncBandWidthOrHeight;
										dXCoord = dFuncBandOriginCoord;
									}
									else {
										dHeight = dFuncBandWidthOrHeight;
										dYCoord = dFuncBandOriginCoord;
									}
								}
							}
							
							// The pair's values go through the non-pixel size setters and the
							// original-center setters, not the pixel setters used above.
							m_structure.setNodePage(poolNode_Dup, page);
							m_structure.setNodeWidth(poolNode_Dup, dWidth);
							m_structure.setNodeHeight(poolNode_Dup, dHeight);
							
							m_structure.setNodeXOriginalCenterPos(poolNode_Dup, dXCoord);
							m_structure.setNodeYOriginalCenterPos(poolNode_Dup, dYCoord);
							
							// Per-pair fallback naming uses this pair's width and height with the
							// same strict comparison as above. Once it runs, sMasterName is
							// non-empty, so it runs for at most one pair.
							if(sMasterName.Length == 0) {
								if(Structure.getNodeBPMNType(poolNode).Equals("Pool")) {
									sUniversalMasterName = sMasterName = (dWidth > dHeight) ? "Pool (Horizontal)" : "Pool (Vertical)";
								} else {
									sUniversalMasterName = sMasterName = (dWidth > dHeight) ? "Lane (Horizontal)" : "Lane (Vertical)";
								}
								
								XmlHelper.setAttributeValue(poolNode_Dup, "universalname", sUniversalMasterName);
								XmlHelper.setAttributeValue(poolNode_Dup, "mastername", sMasterName);
								XmlHelper.setAttributeValue(poolNode_Dup, "shape", sUniversalMasterName);
							}
						}
					}
				}
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Node
		protected override void readNode(XmlElement nodeNode) {
			// Fills m_currentNodeElement from one source Activity, and every helper reached from
			// here writes to that same field. The source Id becomes the node's new id, which
			// readEdge later uses to resolve From and To.
			try {
				// Set ID, by using the id value from the source XML node.
				m_structure.setNodeNewId(m_currentNodeElement, XmlHelper.getAttributeValue(nodeNode, "Id", "0"));

				// Set the node name, by using a value from the source XML node.
				String sName = XmlHelper.getAttributeValue(nodeNode, "Name", String.Empty);

				// Set node name.
				m_structure.setNodeName(m_currentNodeElement, sName);

				// Set extended data name.
				m_structure.setExtendedDataBPMNName(m_currentNodeElement, sName);

				// Set node original name.
				m_structure.setNodeOriginalName(m_currentNodeElement, sName);

				// Set extended data values.

				if(XmlHelper.hasAttribute(nodeNode, "Status")) {
					// Status, StartQuantity and Performer are copied only when the attribute
					// exists. Each is stored under its own name with the same name as its XML
					// target node, and an attribute present with an empty value still creates an
					// entry.
					m_structure.setExtendedDataValueByName(m_currentNodeElement, "Status", XmlHelper.getAttributeValue(nodeNode, "Status", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Status", "Status");
				}

				if(XmlHelper.hasAttribute(nodeNode, "StartQuantity")) {
					m_structure.setExtendedDataValueByName(m_currentNodeElement, "StartQuantity", XmlHelper.getAttributeValue(nodeNode, "StartQuantity", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "StartQuantity", "StartQuantity");
				}

				if(XmlHelper.hasAttribute(nodeNode, "Performer")) {
					m_structure.setExtendedDataValueByName(m_currentNodeElement, "Performer", XmlHelper.getAttributeValue(nodeNode, "Performer", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Performer", "Performer");
				}

				// The mapped ID is chosen before graphics are read, so a MappedName extended
				// attribute handled by readNodeGraphicsInfo can still replace it. The choice also
				// has side effects: the reader that matches writes task, event, loop or gateway
				// data to the node.
				String sMappedID = getNodeMappedID(nodeNode);
				m_structure.setNodeMappedName(m_currentNodeElement, 
					CreateMenu.Global.DataShapesDoc.GetShapeName(sMappedID, "1033"));
				m_structure.setNodeMappedId(m_currentNodeElement, sMappedID);

				// Node description
				XmlNode xnDesc = nodeNode.SelectSingleNode("./pf:Description", m_xmlNamespaceMgr);
				if(null != xnDesc) {
					String sTemp = XmlHelper.getTextValue(xnDesc);
					m_structure.setExtendedDataBPMNDescription(m_currentNodeElement, sTemp);
				}

				// Node-level extended attributes go to readNodeExtendedAttributes as a list; an
				// activity without any passes an empty list.
				readNodeExtendedAttributes(nodeNode.SelectNodes("./pf:ExtendedAttributes/pf:ExtendedAttribute", m_xmlNamespaceMgr), m_currentNodeElement);

				// Node graphics
				readNodeGraphicsInfo(m_currentNodeElement, nodeNode);				

				// The base version runs last, after the mapped ID, description and graphics have
				// been stored.
				base.readNode(nodeNode);
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Web Service Operation
		private void readWebServiceOperation(XmlElement parentElement) {
			XmlElement xeSubElement;

			// A null parent is accepted and ignored, because readTriggerResultMessage passes its
			// TriggerResultMessage element even when there is none.
			if(null == parentElement)
				return;

			if(null != (xeSubElement = (XmlElement)parentElement.SelectSingleNode("./pf:WebServiceOperation", m_xmlNamespaceMgr))) {
				// WebServiceOperationName is stored whenever the operation element exists.
				// PartnerLinkId and RoleType are stored only when it has a Partner child, and a
				// missing attribute stores an empty value.
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "WebServiceOperationName", XmlHelper.getAttributeValue(xeSubElement, "WebServiceOperationName", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "WebServiceOperationName", "WebServiceOperationName");

				if(null != (xeSubElement = (XmlElement)xeSubElement.SelectSingleNode("./pf:Partner", m_xmlNamespaceMgr))) {
					m_structure.setExtendedDataValueByName(m_currentNodeElement, "PartnerLinkId", XmlHelper.getAttributeValue(xeSubElement, "PartnerLinkId", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "PartnerLinkId", "PartnerLinkId");

					m_structure.setExtendedDataValueByName(m_currentNodeElement, "RoleType", XmlHelper.getAttributeValue(xeSubElement, "RoleType", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "RoleType", "RoleType");
				}
			}
		}

		// Read Trigger Result Link
		private void readTriggerResultLink(XmlElement startEvent) {
			XmlElement xeSubElement;

			// LinkId and ProcessRef are both stored, empty when absent, but only when a
			// TriggerResultLink child exists.
			if(null != (xeSubElement = (XmlElement)startEvent.SelectSingleNode("./pf:TriggerResultLink", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "LinkId", XmlHelper.getAttributeValue(xeSubElement, "LinkId", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LinkId", "LinkId");

				m_structure.setExtendedDataValueByName(m_currentNodeElement, "ProcessRef", XmlHelper.getAttributeValue(xeSubElement, "ProcessRef", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "ProcessRef", "ProcessRef");
			}
		}

		// Read Trigger Result Message
		private void readTriggerResultMessage(XmlElement eventNode) {
			XmlElement xeTRM = (XmlElement)eventNode.SelectSingleNode("./pf:TriggerResultMessage", m_xmlNamespaceMgr);

			if(null != xeTRM) {
				XmlElement xeMessage = (XmlElement)xeTRM.SelectSingleNode("./pf:Message", m_xmlNamespaceMgr);
				// The Message name is stored only when a Message element with a Name attribute is
				// present. Web service data is then read from the same TriggerResultMessage
				// element, or skipped when it is missing.
				if(XmlHelper.hasAttribute(xeMessage, "Name")) {
					m_structure.setExtendedDataValueByName(m_currentNodeElement, "Message", XmlHelper.getAttributeValue(xeMessage, "Name", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Message", "Message");
				}
			}

			readWebServiceOperation(xeTRM);
		}

		// Read Trigger Multiple
		private void readTriggerMultiple(XmlElement eventNode) {
			XmlNodeList xnlTriggers;
			Int32 index;

			// All four trigger kinds are stored under the one indexed name "Triggers". Each call
			// after the first receives the index returned by the previous call, so the entries
			// form one indexed sequence in the order message, link, compensation, error.
			xnlTriggers = eventNode.SelectNodes("./pf:TriggerMultiple/pf:TriggerResultMessage", m_xmlNamespaceMgr);
			index = m_structure.setExtendedDataIndexedValues(xnlTriggers, m_currentNodeElement, "Triggers", "Triggers");

			xnlTriggers = eventNode.SelectNodes("./pf:TriggerMultiple/pf:TriggerResultLink", m_xmlNamespaceMgr);
			index = m_structure.setExtendedDataIndexedValues(xnlTriggers, m_currentNodeElement, "Triggers", "Triggers", index);

			xnlTriggers = eventNode.SelectNodes("./pf:TriggerMultiple/pf:ResultCompensation", m_xmlNamespaceMgr);
			index = m_structure.setExtendedDataIndexedValues(xnlTriggers, m_currentNodeElement, "Triggers", "Triggers", index);

			xnlTriggers = eventNode.SelectNodes("./pf:TriggerMultiple/pf:ResultError", m_xmlNamespaceMgr);
			index = m_structure.setExtendedDataIndexedValues(xnlTriggers, m_currentNodeElement, "Triggers", "Triggers", index);
		}

		// Read Trigger Rule
		private void readTriggerRule(XmlElement eventNode) {
			XmlElement xeSubElement;

			if(null != (xeSubElement = (XmlElement)eventNode.SelectSingleNode("./pf:TriggerRule", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "RuleName", XmlHelper.getAttributeValue(xeSubElement, "RuleName", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "RuleName", "RuleName");
			}
		}

		// Read Trigger Timer
		private void readTriggerTimer(XmlElement eventNode) {
			XmlElement xeSubElement;

			if(null != (xeSubElement = (XmlElement)eventNode.SelectSingleNode("./pf:TriggerTimer", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "TimeDate", XmlHelper.getAttributeValue(xeSubElement, "TimeDate", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TimeDate", "TimeDate");

				m_structure.setExtendedDataValueByName(m_currentNodeElement, "TimeCycle", XmlHelper.getAttributeValue(xeSubElement, "TimeCycle", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TimeCycle", "TimeCycle");
			}
		}

		// Read Start Event
		private String readStartEvent(XmlElement startEvent) {
			// A missing or empty Trigger counts as "None". The result is a fixed mapped shape ID
			// for each trigger type. An unknown trigger returns String.Empty, which lets
			// getNodeMappedID go on trying other kinds.
			String sType = XmlHelper.getAttributeValue(startEvent, "Trigger", String.Empty);

			if(sType.Length == 0)
				sType = "None";

			// StartEvent sits under Event under the Activity, so two steps up reach the Activity.
			// Its Implementation/Task is read for task data before the trigger is handled, and
			// readImplementationTask ignores a missing task.
			readImplementationTask((XmlElement)startEvent.ParentNode.ParentNode.SelectSingleNode("./pf:Implementation/pf:Task", m_xmlNamespaceMgr));

			switch(sType) {
				case "None":
					return "1b3aea5c-a7ee-4240-8259-d348b31878a5";

				case "Link":
					return "f1bfb9b9-b684-4caf-bdd0-c62c75b4c7c8";

				case "Message":
					// Only Message, Rule and Timer triggers read extra trigger details; None, Link
					// and Multiple just return their ID.
					readTriggerResultMessage(startEvent);

					return "8c012578-67d0-45b7-9022-c3f9e7562d23";

				case "Multiple":
					return "ba80b977-9912-430e-8257-4e01394c26f7";

				case "Rule":
					readTriggerRule(startEvent);

					return "f14c4fc4-c8d3-429a-8c59-0042c24d5039";

				case "Timer":
					readTriggerTimer(startEvent);

					return "604f42d4-3a6f-4a45-9e1f-d05196adb038";

				default:
					return String.Empty;
			}
		}

		// Read Result Compensation
		private void readResultCompensation(XmlElement eventNode) {
			XmlElement xeSubElement;

			if(null != (xeSubElement = (XmlElement)eventNode.SelectSingleNode("./pf:ResultCompensation", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "Activity", XmlHelper.getAttributeValue(xeSubElement, "ActivityId", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Activity", "ActivityId");
			}
		}

		// Read Result Error
		private void readResultError(XmlElement eventNode) {
			XmlElement xeSubElement;

			if(null != (xeSubElement = (XmlElement)eventNode.SelectSingleNode("./pf:ResultError", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "ErrorCode", XmlHelper.getAttributeValue(xeSubElement, "ErrorCode", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "ErrorCode", "ErrorCode");
			}
		}

		// Read End Event
		private String readEndEvent(XmlElement endEvent) {
			// End events use the Result attribute rather than Trigger, and default to "None" when
			// it is missing or empty.
			String sType = XmlHelper.getAttributeValue(endEvent, "Result", String.Empty);

			if(sType.Length == 0)
				sType = "None";

			readImplementationTask((XmlElement)endEvent.ParentNode.ParentNode.SelectSingleNode("./pf:Implementation/pf:Task", m_xmlNamespaceMgr));

			switch(sType) {
				case "None":
					return "234accb1-b1f1-495f-9fe0-0f4be39f949a";

				case "Compensation":
					return "897d8a19-72c9-4d48-826d-8fb488e91ecb";

				case "Error":
					readResultError(endEvent);

					return "62d2bac6-8342-4213-9df0-c73ad7a16ed4";

				case "Link":
					// A Link result reads the Route element of the enclosing Activity, if there is
					// one, for its gateway data. The end event's own ID is returned regardless of
					// what readRoute returns.
					XmlElement xeRoute = (XmlElement)endEvent.ParentNode.ParentNode.SelectSingleNode("./pf:Route", m_xmlNamespaceMgr);
					if(null != xeRoute) {
						readRoute(xeRoute);
					}

					return "cb0ad341-3a95-4faa-bf9b-2b1377af17d4";

				case "Message":
					readTriggerResultMessage(endEvent);
					// Read Implementation
					String sValue = XmlHelper.getAttributeValue(endEvent, "Implementation", String.Empty);
					// For Message results, the event's Implementation attribute is stored after
					// the message details, as an empty value when absent.
					m_structure.setExtendedDataValueByName(m_currentNodeElement, "Implementation", sValue);
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Implementation", "Implementation");

					return "af140318-d473-4303-a95e-4f6e441b2574";

				case "Multiple":
					return "8be8a796-4ca3-4fd2-a9ad-858a814059e0";

				case "Terminate":
					return "40c89699-ec29-4ffe-a657-24bd4133ac45";

				case "Cancel":
					return "a37e4aa0-5b05-4ec4-83c4-05520ff6959e";

				default:
					return String.Empty;
			}
		}

		// Read Intermediate Event
		private String readIntermediateEvent(XmlElement intermediateEvent) {
			// Intermediate events read Trigger like start events and add Compensation, Error, Link
			// and Cancel. Error, Message, Rule and Timer also store their details.
			String sType = XmlHelper.getAttributeValue(intermediateEvent, "Trigger", String.Empty);

			if(sType.Length == 0)
				sType = "None";

			readImplementationTask((XmlElement)intermediateEvent.ParentNode.ParentNode.SelectSingleNode("./pf:Implementation/pf:Task", m_xmlNamespaceMgr));

			switch(sType) {
				case "None":
					return "aaa25eec-8371-4c5f-a12f-c2a02ce9002e";

				case "Compensation":
					return "8bbca96a-6894-4b13-881b-8cf2e1b4d3e6";

				case "Error":
					readResultError(intermediateEvent);

					return "e99ae644-e702-4c10-8a78-f2eceb1f6437";

				case "Link":
					return "ae1d4f0e-4396-4c22-9751-ca39a4b9c3c1";

				case "Message":
					readTriggerResultMessage(intermediateEvent);

					// Read Implementation
					String sValue = XmlHelper.getAttributeValue(intermediateEvent, "Implementation", String.Empty);
					m_structure.setExtendedDataValueByName(m_currentNodeElement, "Implementation", sValue);
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Implementation", "Implementation");

					return "a0e671ca-9dc8-4853-84bb-6389a8d90300";

				case "Multiple":
					return "b817ffc4-a29b-43af-a0f2-2ad6676efad6";

				case "Rule":
					readTriggerRule(intermediateEvent);

					return "6633038e-f39d-4b8b-a1fc-91444ffe10ab";

				case "Timer":
					readTriggerTimer(intermediateEvent);

					return "c012fbfe-560f-4d28-bb82-26bc57b494f3";
				
				case "Cancel":
					return "7b1e833e-ec47-4022-aaa1-74ac104627a7";

				default:
					return String.Empty;
			}
		}
		
		// Read Data Mappings
		protected void readDataMappings(XmlNode xnNode, XmlNodeList xnlSrcDataMappings) {
			try {
				// Each DataMapping's Formal attribute and Actual text are read in turn; a null
				// list is accepted and does nothing.
				if(null != xnlSrcDataMappings) {
					String sFormal;

					XmlNode xnDataMapping;
					XmlNode xnActual;

					foreach(XmlNode xn in xnlSrcDataMappings) {
						xnDataMapping = xn;
						sFormal = XmlHelper.getAttributeValue(xnDataMapping, "Formal", String.Empty);
						String strActualDataField = String.Empty;

						xnActual = xnDataMapping.SelectSingleNode("./pf:Actual", m_xmlNamespaceMgr);
						if(null != xnActual) {
							strActualDataField = XmlHelper.getTextValue(xnActual);
						}
					}
				}
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Actual Parameters
		protected void readActualParameters(XmlElement xeNode, XmlNodeList xnlActualParameters) {
			XmlElement xeProcess, xeParam, xeFormalParam, xeDataField;
			String sName, sType, sDescription, sDataFieldName;
			bool bIsArray;
			try {
				if(null != xnlActualParameters) {
					// Parameters are resolved against the process that owns the activity.
					xeProcess = m_structure.getNodeOwnerProcess(xeNode);

					foreach(XmlNode xn in xnlActualParameters) {
						sName = XmlHelper.getTextValue(xn);

						// An ActualParameter's text is first matched by name against that
						// process's formal parameters. On a match, a param element of that name is
						// created or fetched and receives the formal parameter's type and
						// description.
						xeFormalParam = m_structure.getExtendedFormalParameterElementByName(xeProcess, sName, false);

						if(null != xeFormalParam) {
							xeParam = m_structure.getExtendedParamElementByName(xeNode, sName, true);

							sType = m_structure.getExtendedFormalParameterType(xeFormalParam);
							m_structure.setExtendedParamType(xeParam, sType);

							sDescription = m_structure.getExtendedFormalParameterDescription(xeFormalParam);
							m_structure.setExtendedParamDescription(xeParam, sDescription);
						} else {
							int dfIndex = -1;

							try {
								// Otherwise the text is tried as a data field index ID. Text that
								// does not parse, such as "amount", leaves dfIndex at -1, as does
								// any negative number, and the parameter is skipped. Text "3"
								// looks for the data field whose index ID is 3.
								dfIndex= Int32.Parse(sName);
							} catch(Exception) {}

							if(dfIndex > -1) {
								// Find Data Field with Source ID = sTemp.
								xeDataField = m_structure.getExtendedDataFieldElementByIndexID(xeProcess, dfIndex.ToString(), false);

								// When the process has no such field, the parent of the process
								// element is searched. A field found either way creates a param
								// named after the data field, not after the index, and it carries
								// the field's type, description and IsArray flag.
								if(null == xeDataField) {
									xeDataField = m_structure.getExtendedDataFieldElementByIndexID((XmlElement)xeProcess.ParentNode, dfIndex.ToString(), false);
								}

								if(null != xeDataField) {
									sDataFieldName = m_structure.getExtendedDataFieldName(xeDataField);

									xeParam = m_structure.getExtendedParamElementByName(xeNode, sDataFieldName, true);

									sType = m_structure.getExtendedDataFieldType(xeDataField);
									m_structure.setExtendedParamType(xeParam, sType);

									sDescription = m_structure.getExtendedDataFieldDescription(xeDataField);
									m_structure.setExtendedParamDescription(xeParam, sDescription);

									bIsArray = m_structure.getExtendedDataFieldIsArray(xeDataField);
									m_structure.setExtendedParamIsArray(xeParam, bIsArray);
								}
							}
						}
					}
				}
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Implementation Task
		private String readImplementationTask(XmlElement implementationTask) {
			XmlElement xeSubTask;

			// A null task returns String.Empty without reading the loop. For any other task the
			// result is Constants.TASK_ID.
			if(null == implementationTask)
				return String.Empty;

			// Each Task kind is tested on its own rather than in an else-chain, and each one
			// writes TaskType. If a Task held more than one kind, the last match in this order
			// would decide TaskType.
			if(null != (xeSubTask = (XmlElement)implementationTask.SelectSingleNode("./pf:TaskApplication", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "TaskApplication");
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

				// TaskApplication is the only kind whose data mappings and actual parameters are
				// read; actual parameters become param elements on the node.
				readDataMappings(m_currentNodeElement, xeSubTask.SelectNodes("./pf:DataMappings/pf:DataMapping", m_xmlNamespaceMgr));
				readActualParameters(m_currentNodeElement, xeSubTask.SelectNodes("./pf:ActualParameters/pf:ActualParameter", m_xmlNamespaceMgr));
			}

			if(null != (xeSubTask = (XmlElement)implementationTask.SelectSingleNode("./pf:TaskReference", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "Reference");
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

				m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskRef", XmlHelper.getAttributeValue(xeSubTask, "TaskRef", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskRef", "TaskRef");
			}

			if(null != (xeSubTask = (XmlElement)implementationTask.SelectSingleNode("./pf:TaskScript", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "Script");
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

				XmlElement xeScript;
				if(null != (xeScript = (XmlElement)xeSubTask.SelectSingleNode("./pf:Script", m_xmlNamespaceMgr))) {
					m_structure.setExtendedDataValueByName(m_currentNodeElement, "Script", XmlHelper.getTextValue(xeScript));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Script", "Script");
				}
			}

			if(null != (xeSubTask = (XmlElement)implementationTask.SelectSingleNode("./pf:TaskService", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "Service");
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

				m_structure.setExtendedDataValueByName(m_currentNodeElement, "Implementation", XmlHelper.getAttributeValue(xeSubTask, "Implementation", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Implementation", "Implementation");

				// Message parameter lists are stored as indexed values, each direction under its
				// own name, and an empty list is passed on as it is.
				XmlNodeList xnlMessage = xeSubTask.SelectNodes("./pf:MessageOut/pf:ActualParameters/pf:ActualParameter", m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(xnlMessage, m_currentNodeElement, "OutMessage", "OutMessage");

				xnlMessage = xeSubTask.SelectNodes("./pf:MessageIn/pf:ActualParameters/pf:ActualParameter", m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(xnlMessage, m_currentNodeElement, "InMessage", "InMessage");

				readWebServiceOperation(xeSubTask);
			}

			if(null != (xeSubTask = (XmlElement)implementationTask.SelectSingleNode("./pf:TaskReceive", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "Receive");
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

				m_structure.setExtendedDataValueByName(m_currentNodeElement, "Instantiate", XmlHelper.getAttributeValue(xeSubTask, "Instantiate", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Instantiate", "Instantiate");

				m_structure.setExtendedDataValueByName(m_currentNodeElement, "Implementation", XmlHelper.getAttributeValue(xeSubTask, "Implementation", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Implementation", "Implementation");

				XmlNodeList xnlMessage = xeSubTask.SelectNodes("./pf:Message/pf:ActualParameters/pf:ActualParameter", m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(xnlMessage, m_currentNodeElement, "Message", "Message");

				readWebServiceOperation(xeSubTask);
			}

			if(null != (xeSubTask = (XmlElement)implementationTask.SelectSingleNode("./pf:TaskSend", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "Send");
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

				m_structure.setExtendedDataValueByName(m_currentNodeElement, "Implementation", XmlHelper.getAttributeValue(xeSubTask, "Implementation", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Implementation", "Implementation");

				XmlNodeList xnlMessage = xeSubTask.SelectNodes("./pf:Message/pf:ActualParameters/pf:ActualParameter", m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(xnlMessage, m_currentNodeElement, "Message", "Message");

				readWebServiceOperation(xeSubTask);
			}

			if(null != (xeSubTask = (XmlElement)implementationTask.SelectSingleNode("./pf:TaskUser", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "TaskType", "User");
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TaskType", "TaskType");

				m_structure.setExtendedDataValueByName(m_currentNodeElement, "Implementation", XmlHelper.getAttributeValue(xeSubTask, "Implementation", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "Implementation", "Implementation");

				XmlNodeList xnlPerformer = xeSubTask.SelectNodes("./pf:Performers/pf:Performer", m_xmlNamespaceMgr);
				// Performers are stored as indexed values under "Performer", the same name
				// readNode uses for an activity's Performer attribute.
				m_structure.setExtendedDataIndexedValues(xnlPerformer, m_currentNodeElement, "Performer", "Performer");

				XmlNodeList xnlMessage = xeSubTask.SelectNodes("./pf:MessageOut/pf:ActualParameters/pf:ActualParameter", m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(xnlMessage, m_currentNodeElement, "OutMessage", "OutMessage");

				xnlMessage = xeSubTask.SelectNodes("./pf:MessageIn/pf:ActualParameters/pf:ActualParameter", m_xmlNamespaceMgr);
				m_structure.setExtendedDataIndexedValues(xnlMessage, m_currentNodeElement, "InMessage", "InMessage");

				readWebServiceOperation(xeSubTask);
			}

			// Task goes up to Implementation and then to the Activity, whose Loop element is read.
			// This happens for every non-null task, whichever kinds were found.
			readLoop((XmlElement)implementationTask.ParentNode.ParentNode);

			return Constants.TASK_ID;
		}

		// Read Route
		private String readRoute(XmlElement route) {
			String sMappedID = String.Empty;
			// Returns a gateway mapped ID; an unknown or missing GatewayType gives String.Empty.
			// The Route's parent is the Activity, whose task and transition restrictions are read.
			String sGatewayType = XmlHelper.getAttributeValue(route, "GatewayType", String.Empty);

			readImplementationTask((XmlElement)route.ParentNode.SelectSingleNode("./pf:Implementation/pf:Task", m_xmlNamespaceMgr));

			bool bIsSplit = false;
			bool bIsJoin = false;
			
			// test to see if it is a join or a split
			XmlElement xeSplit = (XmlElement)route.ParentNode.SelectSingleNode("./pf:TransitionRestrictions/pf:TransitionRestriction/pf:Split", m_xmlNamespaceMgr);
			bIsSplit = (xeSplit == null) ? false : true;

			XmlElement xeJoin = (XmlElement)route.ParentNode.SelectSingleNode("./pf:TransitionRestrictions/pf:TransitionRestriction/pf:Join", m_xmlNamespaceMgr);
			// bIsJoin is false only when a Split exists without a Join. Split alone gives a split,
			// while Join alone, Split with Join, and neither element all count as a join.
			bIsJoin = (xeJoin == null && bIsSplit == true) ? false : true;

			// The gateway type is lowercased, so "XOR", "Xor" and "xor" all match. XOREvent maps
			// to the XOR join ID whether it splits or joins.
			switch(sGatewayType.ToLower()) {
				case "xor":

					String sValue;

					if(XmlHelper.hasAttribute(route, "XORType")) {
						sValue = XmlHelper.getAttributeValue(route, "XORType", String.Empty);
						m_structure.setExtendedDataValueByName(m_currentNodeElement, "XORType", sValue);
						m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "XORType", "XORType");

						// An explicit XORType decides the ID by itself: exactly "Data" gives the
						// data-based ID, and any other value gives the join ID. The value is
						// stored as well. Without XORType, the split or join test decides.
						if(sValue.Equals("Data")) {
							sMappedID = FileNetBPMNConstants.GATEWAY_XOR_DATA_BASED_ID;
						} else {
							sMappedID = FileNetBPMNConstants.GATEWAY_XOR_JOIN_ID;
						}
					} else if(bIsJoin) {
						sMappedID = FileNetBPMNConstants.GATEWAY_XOR_JOIN_ID;
					} else {
						sMappedID = FileNetBPMNConstants.GATEWAY_XOR_SPLIT_ID;
					}

					// MarkerVisible is stored only for XOR gateways, and only when the attribute
					// is present.
					if(XmlHelper.hasAttribute(route, "MarkerVisible")) {
						String sMarkerVisible = XmlHelper.getAttributeValue(route, "MarkerVisible", String.Empty);
						m_structure.setExtendedDataValueByName(m_currentNodeElement, "MarkerVisible", sMarkerVisible);
						m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "MarkerVisible", "MarkerVisible");
					}
					break;

				case "xorevent":
					sMappedID = FileNetBPMNConstants.GATEWAY_XOR_JOIN_ID;
					break;

				case "or":
					if(bIsJoin) {						
						sMappedID = FileNetBPMNConstants.GATEWAY_OR_JOIN_ID;
					} else {
						sMappedID = FileNetBPMNConstants.GATEWAY_OR_SPLIT_ID;
					}
					break;

				case "and":
					if(bIsJoin) {
						sMappedID = FileNetBPMNConstants.GATEWAY_AND_JOIN_ID;
					} else {
						sMappedID = FileNetBPMNConstants.GATEWAY_AND_SPLIT_ID;
					}
					break;

				case "complex":
					if(bIsJoin) {
						sMappedID = FileNetBPMNConstants.GATEWAY_COMPLEX_JOIN_ID;
					} else {
						sMappedID = FileNetBPMNConstants.GATEWAY_COMPLEX_SPLIT_ID;
					}
					break;
			}


			return sMappedID;
		}

		// Read Transaction
		private String readTransaction(XmlElement transaction) {
			String sValue;
			XmlElement xeSubActivity;

			// Transaction attributes are always stored, as empty values when missing.
			sValue = XmlHelper.getAttributeValue(transaction, "TransactionId", String.Empty);
			m_structure.setExtendedDataValueByName(m_currentNodeElement, "TransactionId", sValue);
			m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TransactionId", "TransactionId");

			sValue = XmlHelper.getAttributeValue(transaction, "TransactionProtocol", String.Empty);
			m_structure.setExtendedDataValueByName(m_currentNodeElement, "TransactionProtocol", sValue);
			m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TransactionProtocol", "TransactionProtocol");

			sValue = XmlHelper.getAttributeValue(transaction, "TransactionMethod", String.Empty);
			m_structure.setExtendedDataValueByName(m_currentNodeElement, "TransactionMethod", sValue);
			m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TransactionMethod", "TransactionMethod");

			// The Transaction's parent is the Activity, whose Loop, IsATransaction and AdHoc
			// settings are read next.
			xeSubActivity = (XmlElement)transaction.ParentNode;

			readLoop(xeSubActivity);

			if(XmlHelper.hasAttribute(xeSubActivity, "IsATransaction")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "IsATransaction", XmlHelper.getAttributeValue(xeSubActivity, "IsATransaction", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "IsATransaction", "IsATransaction");
			}

			readDataMappings(m_currentNodeElement, transaction.SelectNodes("./pf:DataMappings/pf:DataMapping", m_xmlNamespaceMgr));

			if(XmlHelper.hasAttribute(xeSubActivity, "AdHoc")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "AdHoc", XmlHelper.getAttributeValue(xeSubActivity, "AdHoc", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "AdHoc", "AdHoc");
			}

			if(XmlHelper.hasAttribute(xeSubActivity, "AdHocCompletionCondition")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "AdHocCompletionCondition", XmlHelper.getAttributeValue(xeSubActivity, "AdHocCompletionCondition", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "AdHocCompletionCondition", "AdHocCompletionCondition");
			}

			if(XmlHelper.hasAttribute(xeSubActivity, "AdHocOrdering")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "AdHocOrdering", XmlHelper.getAttributeValue(xeSubActivity, "AdHocOrdering", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "AdHocOrdering", "AdHocOrdering");
			}

			// Returns a fixed mapped shape ID for a transaction.
			return "0417c6ed-1004-4575-a9f1-195d4d958067";
		}

		// Get Node Mapped ID
		private String getNodeMappedID(XmlElement nodeNode) {
			String sMappedID = String.Empty;
			XmlElement xeEvent;
			XmlElement xeActivity;

			// Start Event
			if(null != (xeEvent = (XmlElement)nodeNode.SelectSingleNode("./pf:Event/pf:StartEvent", m_xmlNamespaceMgr))) {
				// Candidate kinds are tried in a fixed order: start, end and intermediate event,
				// block activity, subflow, task, route, transaction. The first reader that returns
				// a non-empty ID wins, and later readers are not called, so their side effects do
				// not happen. A reader returning String.Empty, such as an event with an unknown
				// trigger, lets the next kind try.
				if(sMappedID.Length == 0) {
					sMappedID = readStartEvent(xeEvent);
				}
			}

			// End Event
			if(null != (xeEvent = (XmlElement)nodeNode.SelectSingleNode("./pf:Event/pf:EndEvent", m_xmlNamespaceMgr))) {
				if(sMappedID.Length == 0) {
					sMappedID = readEndEvent(xeEvent);
				}
			}

			// Intermediate Event
			if(null != (xeEvent = (XmlElement)nodeNode.SelectSingleNode("./pf:Event/pf:IntermediateEvent", m_xmlNamespaceMgr))) {
				if(sMappedID.Length == 0) {
					sMappedID = readIntermediateEvent(xeEvent);
				}
			}

			if(null != (xeActivity = (XmlElement)nodeNode.SelectSingleNode("./pf:BlockActivity", m_xmlNamespaceMgr))) {
				if(sMappedID.Length == 0) {
					sMappedID = readBlockActivity(xeActivity);
				}
			}

			if(null != (xeActivity = (XmlElement)nodeNode.SelectSingleNode("./pf:Implementation/pf:SubFlow", m_xmlNamespaceMgr))) {
				if(sMappedID.Length == 0) {
					sMappedID = readImplementationSubFlow(xeActivity);
				}
			}

			if(null != (xeActivity = (XmlElement)nodeNode.SelectSingleNode("./pf:Implementation/pf:Task", m_xmlNamespaceMgr))) {
				if(sMappedID.Length == 0) {
					sMappedID = readImplementationTask(xeActivity);
				}
			}

			if(null != (xeActivity = (XmlElement)nodeNode.SelectSingleNode("./pf:Route", m_xmlNamespaceMgr))) {
				if(sMappedID.Length == 0) {
					sMappedID = readRoute(xeActivity);
				}
			}

			if(null != (xeActivity = (XmlElement)nodeNode.SelectSingleNode("./pf:Transaction", m_xmlNamespaceMgr))) {
				if(sMappedID.Length == 0) {
					sMappedID = readTransaction(xeActivity);
				}
			}

			XmlElement xeExtAtt = (XmlElement)nodeNode.SelectSingleNode("./pf:ExtendedAttributes/pf:ExtendedAttribute[@Name='Direction']", m_xmlNamespaceMgr);
			// With no ID yet, an activity carrying a Direction extended attribute becomes an
			// annotation. So does one whose extended attributes include any with Value
			// "Annotation".
			if(sMappedID.Length == 0 && null != xeExtAtt) {
				sMappedID = Constants.ANNOTATION_ID;
			}

			// Hack for BEAWLS, which does not export proper activity node information...
			XmlElement xnExtAtt = (XmlElement)nodeNode.SelectSingleNode("./pf:ExtendedAttributes/pf:ExtendedAttribute[@Value='Annotation']", m_xmlNamespaceMgr);
			if(sMappedID.Length == 0 && null != xnExtAtt) {
				sMappedID = Constants.ANNOTATION_ID;
			}

			XmlElement xeTransitionRestrictions = (XmlElement)nodeNode.SelectSingleNode("./pf:TransitionRestrictions", m_xmlNamespaceMgr);
			// Next, any TransitionRestrictions element makes the activity a task.
			if(sMappedID.Length == 0 && null != xeTransitionRestrictions) {
				sMappedID = Constants.TASK_ID;
			}

            if(null != sMappedID && sMappedID.Length == 0){
                // Last, when the ImportConvertUnknown setting is on, anything still unmatched
                // becomes a task; otherwise String.Empty is returned.
                if(sMappedID.Length == 0 && VendorContext.CK_ImportConvertUnknown.BooleanValue) {
				    sMappedID = Constants.TASK_ID;
			    }
            }

			return sMappedID;
		}

		// Read Block Activity
		private String readBlockActivity(XmlNode xnBlockActivity) {
			String sMappedID = String.Empty;

			try {
				// The overload below receives the Activity, which is the BlockActivity's parent,
				// and reports whether it has a BlockActivity. This method is reached only after
				// one was found, so the check passes, the Activity's task is read and the result
				// is TASK_ID.
				if(readBlockActivity(m_currentNodeElement, xnBlockActivity.ParentNode)) {
					readImplementationTask((XmlElement)xnBlockActivity.ParentNode.SelectSingleNode("./pf:Implementation/pf:Task", m_xmlNamespaceMgr));

					sMappedID = Constants.TASK_ID;
				}

				return sMappedID;
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Block Activity
		private bool readBlockActivity(XmlNode xnCurrentNode, XmlNode xnSrcActivity) {
			XmlNode xnBlockActivity;
			bool bResult = false;
			String sTemp;

			try {
				if(null != (xnBlockActivity = xnSrcActivity.SelectSingleNode("./pf:BlockActivity", m_xmlNamespaceMgr))) {
					bResult = true;
					// ActivitySetId is stored only when non-empty, but the result is true as soon
					// as a BlockActivity exists.
					if(0 < (sTemp = XmlHelper.getAttributeValue(xnBlockActivity, "ActivitySetId", String.Empty)).Length) {
						m_structure.setExtendedDataValueByName((XmlElement)xnCurrentNode, "ActivitySetId", sTemp);
						m_structure.setExtendedDataXmlTargetNodeByName((XmlElement)xnCurrentNode, "ActivitySetId", "ActivitySetId");
					}
				}

				return bResult;
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Implementation Sub Flow
		private String readImplementationSubFlow(XmlElement implementationSubFlow) {
			String sValue;
			XmlElement xeSubActivity;

			// Each SubFlow attribute is copied only when present. StartActivityID ends up taken
			// from StartActivityId when that attribute exists.
			if(XmlHelper.hasAttribute(implementationSubFlow, "Id")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "SubFlowId", XmlHelper.getAttributeValue(implementationSubFlow, "Id", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "SubFlowId", "SubFlowId");
			}

			if(XmlHelper.hasAttribute(implementationSubFlow, "StartActivityId")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "StartActivityID", XmlHelper.getAttributeValue(implementationSubFlow, "StartActivitySetId", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "StartActivityID", "StartActivityID");
			}

			if(XmlHelper.hasAttribute(implementationSubFlow, "StartActivityId")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "StartActivityID", XmlHelper.getAttributeValue(implementationSubFlow, "StartActivityId", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "StartActivityID", "StartActivityID");
			}

			if(XmlHelper.hasAttribute(implementationSubFlow, "PackageRef")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "PackageRef", XmlHelper.getAttributeValue(implementationSubFlow, "PackageRef", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "PackageRef", "PackageRef");
			}

			// The SubFlow's parent is the Implementation element, and the IsATransaction and AdHoc
			// attributes below are read from it.
			xeSubActivity = (XmlElement)implementationSubFlow.ParentNode;

			if(XmlHelper.hasAttribute(xeSubActivity, "IsATransaction")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "IsATransaction", XmlHelper.getAttributeValue(xeSubActivity, "IsATransaction", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "IsATransaction", "IsATransaction");
			}

			readDataMappings(m_currentNodeElement, implementationSubFlow.SelectNodes("./pf:DataMappings/pf:DataMapping", m_xmlNamespaceMgr));

			if(XmlHelper.hasAttribute(xeSubActivity, "AdHoc")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "AdHoc", XmlHelper.getAttributeValue(xeSubActivity, "AdHoc", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "AdHoc", "AdHoc");
			}

			if(XmlHelper.hasAttribute(xeSubActivity, "AdHocCompletionCondition")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "AdHocCompletionCondition", XmlHelper.getAttributeValue(xeSubActivity, "AdHocCompletionCondition", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "AdHocCompletionCondition", "AdHocCompletionCondition");
			}

			if(XmlHelper.hasAttribute(xeSubActivity, "AdHocOrdering")) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "AdHocOrdering", XmlHelper.getAttributeValue(xeSubActivity, "AdHocOrdering", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentProcess, "AdHocOrdering", "AdHocOrdering");
			}

			// Loop settings come from the Activity two levels up; the result is the collapsed
			// subprocess ID.
			readLoop((XmlElement)implementationSubFlow.ParentNode.ParentNode);

			return FileNetBPMNConstants.COLAPSED_SUBPROCESS_ID;
		}

		// Read Implementation Sub Flow
		private bool readImplementationSubFlow(XmlNode xnCurrentNode, XmlNode xnSrcActivity) {
			XmlNode xnSubFlow;
			bool bResult = false;
			String sTemp;

			try {
				// Reports whether the activity has Implementation/SubFlow, and stores that
				// SubFlow's Id on the given node when the Id is non-empty.
				if(null != (xnSubFlow = xnSrcActivity.SelectSingleNode("./pf:Implementation/pf:SubFlow", m_xmlNamespaceMgr))) {
					bResult = true;
					if(0 < (sTemp = XmlHelper.getAttributeValue(xnSubFlow, "Id", String.Empty)).Length) {
						m_structure.setExtendedDataValueByName((XmlElement)xnCurrentNode, "SubFlowId", sTemp);
						m_structure.setExtendedDataXmlTargetNodeByName((XmlElement)xnCurrentNode, "SubFlowId", "SubFlowId");
					}
				}

				return bResult;
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Loop
		private void readLoop(XmlElement nodeNode) {
			XmlElement xeLoop;
			XmlElement xeSub;

			// LoopType is stored whenever a Loop exists, empty when the attribute is missing.
			if(null != (xeLoop = (XmlElement)nodeNode.SelectSingleNode("./pf:Loop", m_xmlNamespaceMgr))) {
				m_structure.setExtendedDataValueByName(m_currentNodeElement, "LoopType", XmlHelper.getAttributeValue(xeLoop, "LoopType", String.Empty));
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LoopType", "LoopType");

				if(null != (xeSub = (XmlElement)xeLoop.SelectSingleNode("./pf:LoopStandard", m_xmlNamespaceMgr))) {
					m_structure.setExtendedDataValueByName(m_currentNodeElement, "LoopCondition", XmlHelper.getAttributeValue(xeSub, "LoopCondition", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LoopCondition", "LoopCondition");

					m_structure.setExtendedDataValueByName(m_currentNodeElement, "LoopCounter", XmlHelper.getAttributeValue(xeSub, "LoopCounter", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LoopCounter", "LoopCounter");

					m_structure.setExtendedDataValueByName(m_currentNodeElement, "LoopMaximum", XmlHelper.getAttributeValue(xeSub, "LoopMaximum", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LoopMaximum", "LoopMaximum");

					m_structure.setExtendedDataValueByName(m_currentNodeElement, "TestTime", XmlHelper.getAttributeValue(xeSub, "TestTime", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "TestTime", "TestTime");
				}

				// LoopStandard and LoopMultiInstance both store LoopCounter. When both are
				// present, the multi-instance value is written last.
				if(null != (xeSub = (XmlElement)xeLoop.SelectSingleNode("./pf:LoopMultiInstance", m_xmlNamespaceMgr))) {
					m_structure.setExtendedDataValueByName(m_currentNodeElement, "MI_Condition", XmlHelper.getAttributeValue(xeSub, "MI_Condition", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "MI_Condition", "MI_Condition");

					m_structure.setExtendedDataValueByName(m_currentNodeElement, "LoopCounter", XmlHelper.getAttributeValue(xeSub, "LoopCounter", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "LoopCounter", "LoopCounter");

					m_structure.setExtendedDataValueByName(m_currentNodeElement, "MI_Ordering", XmlHelper.getAttributeValue(xeSub, "MI_Ordering", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "MI_Ordering", "MI_Ordering");

					m_structure.setExtendedDataValueByName(m_currentNodeElement, "MI_FlowCondition", XmlHelper.getAttributeValue(xeSub, "MI_FlowCondition", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "MI_FlowCondition", "MI_FlowCondition");

					m_structure.setExtendedDataValueByName(m_currentNodeElement, "ComplexMI_FlowCondition", XmlHelper.getAttributeValue(xeSub, "ComplexMI_FlowCondition", String.Empty));
					m_structure.setExtendedDataXmlTargetNodeByName(m_currentNodeElement, "ComplexMI_FlowCondition", "ComplexMI_FlowCondition");
				}
			}
		}

		// Read Node Graphics Info.
		private void readNodeGraphicsInfo(XmlElement xeCurrentNode, XmlElement nodeNode) {
			try {
				// Only the first NodeGraphicsInfo is read, and nothing is set here for an activity
				// without one.
				XmlNode xnGrap = nodeNode.SelectSingleNode("./pf:NodeGraphicsInfos/pf:NodeGraphicsInfo", m_xmlNamespaceMgr);

				if(null != xnGrap) {
					m_structure.setNodePage(xeCurrentNode, XmlHelper.getAttributeValue(xnGrap, "Page", String.Empty));

					XmlNode xnOD = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='originalDim']", m_xmlNamespaceMgr);

					// originalDim, when present, gives Height and Width through the non-pixel
					// setters. Otherwise the graphics info's Height and Width, 0 when missing, go
					// through the pixel setters.
					if(null != xnOD) {
						m_structure.setNodeHeight(xeCurrentNode, XmlHelper.getAttributeValue(xnOD, "Height", 0d));
						m_structure.setNodeWidth(xeCurrentNode, XmlHelper.getAttributeValue(xnOD, "Width", 0d));
					} else {
						m_structure.setNodePixelHeight(xeCurrentNode, XmlHelper.getAttributeValue(xnGrap, "Height", 0));
						m_structure.setNodePixelWidth(xeCurrentNode, XmlHelper.getAttributeValue(xnGrap, "Width", 0));
					}
					
                    // Colors default to Color.Empty and font settings to empty strings when
                    // absent.
                    m_structure.setNodeBorderColor(xeCurrentNode, XmlHelper.getAttributeValue(xnGrap, "BorderColor", Color.Empty));
					m_structure.setNodeFillForeground(xeCurrentNode, XmlHelper.getAttributeValue(xnGrap, "FillColor", Color.Empty));
					m_structure.setNodeFontColor(xeCurrentNode, XmlHelper.getAttributeValue(xnGrap, "FontColor", String.Empty));
					m_structure.setNodeFontSize(xeCurrentNode, XmlHelper.getAttributeValue(xnGrap, "FontSize", String.Empty));
					m_structure.setNodeFontStyle(xeCurrentNode, XmlHelper.getAttributeValue(xnGrap, "FontStyle", String.Empty));
					m_structure.setNodeFontName(xeCurrentNode, XmlHelper.getAttributeValue(xnGrap, "FontName", String.Empty));

					// Stencil and master data are applied only when the ImportUseNodeGraphicsInfo
					// setting is on. Sizes, colors and positions are read either way.
					if(VendorContext.CK_ImportUseNodeGraphicsInfo.BooleanValue) {

						String sStencil = "";

						XmlNode xnKeyExtAttStencil = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Stencil Name']", m_xmlNamespaceMgr);
						if(null != xnKeyExtAttStencil) {
							sStencil = XmlHelper.getAttributeValue(xnKeyExtAttStencil, "Value", String.Empty);
							// A stencil equal to STENCIL_UNKNOWN is treated as no stencil. That
							// also blocks the unique ID and name steps below, since each of them
							// needs a stencil.
							if (sStencil.Equals(STENCIL_UNKNOWN)) sStencil = String.Empty;
						}

						if(sStencil.Length > 0) {
							XmlHelper.setAttributeValue(xeCurrentNode, "stencil", sStencil);
						}

						String sMasterName = String.Empty;
						XmlNode xnKeyExtAttMasterName = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Master Name']", m_xmlNamespaceMgr);
						if(null != xnKeyExtAttMasterName) {
							sMasterName = XmlHelper.getAttributeValue(xnKeyExtAttMasterName, "Value", String.Empty);
						}

						String sUniversalMasterName = String.Empty;
						XmlNode xnKeyExtAttUniversalMasterName = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Universal Master Name']", m_xmlNamespaceMgr);
						if(null != xnKeyExtAttUniversalMasterName) {
							sUniversalMasterName = XmlHelper.getAttributeValue(xnKeyExtAttUniversalMasterName, "Value", String.Empty);
						}

						String sMasterUniqueID = String.Empty;
						XmlNode xnKeyExtAttMasterUniqueID = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Master UniqueID']", m_xmlNamespaceMgr);
						if(null != xnKeyExtAttMasterUniqueID) {
							sMasterUniqueID = XmlHelper.getAttributeValue(xnKeyExtAttMasterUniqueID, "Value", String.Empty);
						}

						String sMappedName = String.Empty;
						XmlNode xnKeyExtAttMappedName = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='MappedName']", m_xmlNamespaceMgr);
						// MappedName overrides the mapped ID that readNode chose only when
						// GetShapeIDCL returns a non-empty ID for it; otherwise the earlier
						// mapping stays.
						if(null != xnKeyExtAttMappedName) {
							sMappedName = XmlHelper.getAttributeValue(xnKeyExtAttMappedName, "Value", String.Empty);
							String strShapeID = CreateMenu.Global.DataShapesDoc.GetShapeIDCL(sMappedName);
							if(strShapeID.Length > 0) {
								m_structure.setNodeMappedName(xeCurrentNode, sMappedName);
								m_structure.setNodeMappedId(xeCurrentNode, strShapeID);
							}
						}

						// As for pools, a unique ID with a stencil lets CheckMasterShapeByUniqueID
						// replace each name it returns non-empty. The unique ID is stored either
						// way.
						if((sMasterUniqueID.Length > 0) && (sStencil.Length > 0)) {

							String mName, unMasterName;

							if(CheckMasterShapeByUniqueID(sStencil, sMasterUniqueID, out mName, out unMasterName)) {

								// By Unique ID!!!
								// Don't use names if we found the unique ID master!!
								if(mName.Length > 0) {
									sMasterName = mName;
								}
								if(unMasterName.Length > 0) {
									sUniversalMasterName = unMasterName;
								}
							}

							// Save the master unique ID
							m_structure.setNodeMasterUniqueID(xeCurrentNode, sMasterUniqueID);
						}

						// Names are stored only with a stencil. The universal name, after
						// remove_VisioIDNumber_from_ShapeName, becomes both universal name and
						// shape, and the master name is stored the same way.
						if((sUniversalMasterName.Length > 0) && (sStencil.Length > 0)) {
							sUniversalMasterName = TelveBex.Utility.Utilities.remove_VisioIDNumber_from_ShapeName(sUniversalMasterName);
							m_structure.setNodeUniversalName(xeCurrentNode, sUniversalMasterName);
							m_structure.setNodeShape(xeCurrentNode, sUniversalMasterName);
						}

						if((sMasterName.Length > 0) && (sStencil.Length > 0)) {
							sMasterName = TelveBex.Utility.Utilities.remove_VisioIDNumber_from_ShapeName(sMasterName);
							m_structure.setNodeMasterName(xeCurrentNode, sMasterName);
						}
					}

					double dNodeXOriginalCenterPos = 0, dNodeYOriginalCenterPos = 0;

					XmlNode xnCood = xnGrap.SelectSingleNode("./pf:Coordinates", m_xmlNamespaceMgr);

                    if(null != xnCood) {
						// Pixel centers are computed as for pools, with coordinates and sizes
						// truncated to Int32. The resulting centers are then read back through the
						// non-pixel getters to seed the original center.
						Int32 iCenterPos;

						// Set x center pos in pixel.
						iCenterPos = Structure.ComputeCenterXByShapeOrigin((Int32)XmlHelper.getAttributeValue(xnCood, "XCoordinate", 0d),
                            (Int32)XmlHelper.getAttributeValue(xnGrap, "Width", 0d), VendorContext.ShapeOrigin);
						m_structure.setNodeXPixelCenterPos(xeCurrentNode, iCenterPos);

						// Set y center pos in pixel.
						iCenterPos = Structure.ComputeCenterYByShapeOrigin((Int32)XmlHelper.getAttributeValue(xnCood, "YCoordinate", 0d),
                        	(Int32)XmlHelper.getAttributeValue(xnGrap, "Height", 0d), VendorContext.ShapeOrigin);
						m_structure.setNodeYPixelCenterPos(xeCurrentNode, iCenterPos);
						
						dNodeXOriginalCenterPos = m_structure.getNodeXCenterPos(xeCurrentNode);
						// The original Y is flipped to a bottom-left origin. With a DrawingHeight
						// of 11 and a Y center of 3, the stored original Y is 8; X is used as it
						// is.
						dNodeYOriginalCenterPos = m_structure.conversionData.DrawingHeight - m_structure.getNodeYCenterPos(xeCurrentNode);  // y needs to be in bottom-left coordinates
					}

					// Retrieve if existing:
					XmlNode xnOriginalCoordNode  = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='originalCoord']", m_xmlNamespaceMgr);
					// An originalCoord extended attribute replaces both computed values, and a
					// missing xCoord or yCoord gives 0. With neither Coordinates nor
					// originalCoord, both original centers are stored as 0.
					if(null != xnOriginalCoordNode){
						dNodeXOriginalCenterPos = XmlHelper.getAttributeValue(xnOriginalCoordNode, "xCoord", 0d);
						dNodeYOriginalCenterPos = XmlHelper.getAttributeValue(xnOriginalCoordNode, "yCoord", 0d);
					}

					m_structure.setNodeXOriginalCenterPos(xeCurrentNode, dNodeXOriginalCenterPos);
					m_structure.setNodeYOriginalCenterPos(xeCurrentNode, dNodeYOriginalCenterPos);
				}
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Edge
		protected override void readEdge(XmlElement edgeNode) {
			XmlNode xnNode;
			XmlElement fromNode;
			XmlElement toNode;
			String sMappedID;

			// Fills m_currentEdgeElement from one Transition. The Id is read as an integer
			// defaulting to 0, while readNode reads node Ids as strings.
			try {
				// Set ID, by using the id value from the source XML node.
				m_structure.setNodeNewId(m_currentEdgeElement, XmlHelper.getAttributeValue(edgeNode, "Id", 0));

				// Set name, by using the name value from the source XML node.
                m_structure.setNodeName(m_currentEdgeElement, XmlHelper.getAttributeValue(edgeNode, "Name", string.Empty));

				// Set text, by using the text value from the source XML node.
                m_structure.setNodeText(m_currentEdgeElement, XmlHelper.getAttributeValue(edgeNode, "Text", string.Empty));

				// Node description
				xnNode = edgeNode.SelectSingleNode("./pf:Description", m_xmlNamespaceMgr);
				// A Description element replaces the Text attribute as the edge text.
				if(null != xnNode) {
					m_structure.setNodeText(m_currentEdgeElement, XmlHelper.getTextValue(xnNode));
				}

				// source and target
				if(null != (fromNode = m_structure.getNodeByNewId(m_currentProcess, XmlHelper.getAttributeValue(edgeNode, "From", -1)))) {
					m_structure.setEdgeFromNodeID(m_currentEdgeElement, m_structure.getNodeID(fromNode));
				}

				if(null != (toNode = m_structure.getNodeByNewId(m_currentProcess, XmlHelper.getAttributeValue(edgeNode, "To", -1)))) {
					m_structure.setEdgeToNodeID(m_currentEdgeElement, m_structure.getNodeID(toNode));
				}

				readConnectorGraphicsInfo(m_currentEdgeElement, edgeNode);

				sMappedID = String.Empty;
				XmlElement xeCondition = (XmlElement)edgeNode.SelectSingleNode("./pf:Condition", m_xmlNamespaceMgr);
				String sConditionType;

				// A missing Condition, or one with an empty Type, counts as "None"; the type is
				// stored in either case.
				if(null == xeCondition) {
					sConditionType = "None";
				} else {
					sConditionType = XmlHelper.getAttributeValue(xeCondition, "Type", String.Empty);
					if(sConditionType.Length == 0) {
						sConditionType = "None";
					}
				}

				m_structure.setExtendedDataValueByName(m_currentEdgeElement, "ConditionType", sConditionType);
				m_structure.setExtendedDataXmlTargetNodeByName(m_currentEdgeElement, "ConditionType", "ConditionType");

				// Matching is case-sensitive, so only "None", "CONDITION", "OTHERWISE" and
				// "EXCEPTION" pick an ID, and "condition" picks none. For CONDITION, the element
				// text is stored as ConditionExpression with the XML target "Condition".
				switch(sConditionType) {
					case "None":
						sMappedID = "a445443e-5f20-4038-8eae-20c2504f560a";
						break;

					case "CONDITION":
						sMappedID = "38a25f6a-e2b9-4971-8af6-f0fa80024703";

						m_structure.setExtendedDataValueByName(m_currentEdgeElement, "ConditionExpression", XmlHelper.getTextValue(xeCondition));
						m_structure.setExtendedDataXmlTargetNodeByName(m_currentEdgeElement, "ConditionExpression", "Condition");
						break;

					case "OTHERWISE":
						sMappedID = "db0f5229-6b33-473f-ae90-3ad01164c744";
						break;

					case "EXCEPTION":
						sMappedID = FileNetBPMNConstants.TRANSITION_EXCEPTION_FLOW_ID;
						break;
				}

				// The graphics were read first, so a condition-based ID here replaces any mapping
				// taken from a MappedName extended attribute. An empty ID leaves that mapping in
				// place.
				if(!sMappedID.Equals(String.Empty)) {
					m_structure.setNodeMappedName(m_currentEdgeElement, 
						CreateMenu.Global.DataShapesDoc.GetShapeName(sMappedID, "1033"));
					m_structure.setNodeMappedId(m_currentEdgeElement, sMappedID);
				}

				// The base version runs last, after endpoints, graphics and mapping are stored.
				base.readEdge(edgeNode);
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Read Connector Graphics Info.
		private void readConnectorGraphicsInfo(XmlElement xeCurrentEdge, XmlElement edgeNode) {
			try {
				// Mirrors readNodeGraphicsInfo for a transition's first ConnectorGraphicsInfo.
				// Page, colors and fonts are set whenever it exists; stencil and master data only
				// when the ImportUseNodeGraphicsInfo setting is on.
				XmlNode xnGrap = edgeNode.SelectSingleNode("./pf:ConnectorGraphicsInfos/pf:ConnectorGraphicsInfo", m_xmlNamespaceMgr);

				if(null != xnGrap) {
					m_structure.setNodePage(xeCurrentEdge, XmlHelper.getAttributeValue(xnGrap, "Page", String.Empty));

					m_structure.setNodeBorderColor(xeCurrentEdge, XmlHelper.getAttributeValue(xnGrap, "BorderColor", Color.Empty));
					m_structure.setNodeFillForeground(xeCurrentEdge, XmlHelper.getAttributeValue(xnGrap, "FillColor", Color.Empty));
					m_structure.setNodeFontColor(xeCurrentEdge, XmlHelper.getAttributeValue(xnGrap, "FontColor", String.Empty));
					m_structure.setNodeFontSize(xeCurrentEdge, XmlHelper.getAttributeValue(xnGrap, "FontSize", String.Empty));
					m_structure.setNodeFontStyle(xeCurrentEdge, XmlHelper.getAttributeValue(xnGrap, "FontStyle", String.Empty));
					m_structure.setNodeFontName(xeCurrentEdge, XmlHelper.getAttributeValue(xnGrap, "FontName", String.Empty));

					if(VendorContext.CK_ImportUseNodeGraphicsInfo.BooleanValue) {

						String sStencil = "";

						XmlNode xnKeyExtAttStencil = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Stencil Name']", m_xmlNamespaceMgr);
						if(null != xnKeyExtAttStencil) {
							sStencil = XmlHelper.getAttributeValue(xnKeyExtAttStencil, "Value", String.Empty);
							if (sStencil.Equals(STENCIL_UNKNOWN)) sStencil = String.Empty;
						}

						if(sStencil.Length > 0) {
							XmlHelper.setAttributeValue(xeCurrentEdge, "stencil", sStencil);
						}

						String sMasterName = String.Empty;
						XmlNode xnKeyExtAttMasterName = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Master Name']", m_xmlNamespaceMgr);
						if(null != xnKeyExtAttMasterName) {
							sMasterName = XmlHelper.getAttributeValue(xnKeyExtAttMasterName, "Value", String.Empty);
						}

						String sUniversalMasterName = String.Empty;
						XmlNode xnKeyExtAttUniversalMasterName = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Universal Master Name']", m_xmlNamespaceMgr);
						if(null != xnKeyExtAttUniversalMasterName) {
							sUniversalMasterName = XmlHelper.getAttributeValue(xnKeyExtAttUniversalMasterName, "Value", String.Empty);
						}

						String sMasterUniqueID = String.Empty;
						XmlNode xnKeyExtAttMasterUniqueID = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='Visio Master UniqueID']", m_xmlNamespaceMgr);
						if(null != xnKeyExtAttMasterUniqueID) {
							sMasterUniqueID = XmlHelper.getAttributeValue(xnKeyExtAttMasterUniqueID, "Value", String.Empty);
						}

						String sMappedName = String.Empty;
						XmlNode xnKeyExtAttMappedName = xnGrap.SelectSingleNode("./visioExt:ExtendedAttributes/visioExt:ExtendedAttribute[@Name='MappedName']", m_xmlNamespaceMgr);
						if(null != xnKeyExtAttMappedName) {
							sMappedName = XmlHelper.getAttributeValue(xnKeyExtAttMappedName, "Value", String.Empty);
							String strShapeID = CreateMenu.Global.DataShapesDoc.GetShapeIDCL(sMappedName);
							if(strShapeID.Length > 0) {
								m_structure.setNodeMappedName(xeCurrentEdge, sMappedName);
								m_structure.setNodeMappedId(xeCurrentEdge, strShapeID);
							}
						}

						if((sMasterUniqueID.Length > 0) && (sStencil.Length > 0)) {

							String mName, unMasterName;
							if(CheckMasterShapeByUniqueID(sStencil, sMasterUniqueID, out mName, out unMasterName)) {

								// By Unique ID!!!
								// Don't use names if we found the unique ID master!!
								if(mName.Length > 0) {
									sMasterName = mName;
								}
								if(unMasterName.Length > 0) {
									sUniversalMasterName = unMasterName;
								}
							}

							// Save the master unique ID
							m_structure.setNodeMasterUniqueID(xeCurrentEdge, sMasterUniqueID);
						}

						if((sUniversalMasterName.Length > 0) && (sStencil.Length > 0)) {
							sUniversalMasterName = TelveBex.Utility.Utilities.remove_VisioIDNumber_from_ShapeName(sUniversalMasterName);
							m_structure.setNodeUniversalName(xeCurrentEdge, sUniversalMasterName);
							m_structure.setNodeShape(xeCurrentEdge, sUniversalMasterName);
						}

						if((sMasterName.Length > 0) && (sStencil.Length > 0)) {
							sMasterName = TelveBex.Utility.Utilities.remove_VisioIDNumber_from_ShapeName(sMasterName);
							m_structure.setNodeMasterName(xeCurrentEdge, sMasterName);
						}
					}

					XmlNode xnCoodList = xnGrap.SelectSingleNode("./pf:CoordinatesList", m_xmlNamespaceMgr);

					if(null != xnCoodList) {
						XmlNodeList xnlCood = xnCoodList.SelectNodes("./pf:Coordinates", m_xmlNamespaceMgr);

						if(null != xnlCood) {

							if(xnlCood.Count > 0) {
								// Only the first two Coordinates of the CoordinatesList are used,
								// as start and end in pixels, read as integers defaulting to 0. A
								// single point sets only the start, and any further points are
								// ignored.
								m_structure.setEdgeXPixelStart(m_currentEdgeElement, XmlHelper.getAttributeValue(xnlCood[0], "XCoordinate", 0));
								m_structure.setEdgeYPixelStart(m_currentEdgeElement, XmlHelper.getAttributeValue(xnlCood[0], "YCoordinate", 0));
							}

							if(xnlCood.Count > 1) {
								m_structure.setEdgeXPixelEnd(m_currentEdgeElement, XmlHelper.getAttributeValue(xnlCood[1], "XCoordinate", 0));
								m_structure.setEdgeYPixelEnd(m_currentEdgeElement, XmlHelper.getAttributeValue(xnlCood[1], "YCoordinate", 0));
							}
						}
					}
				}
			} catch(VelteviaException e) {
				e.TraceError();
				throw e;
			} catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}

		// Path Converter Functions

		// Get Process Path
		protected override String GetProcessPath(String sPrefix, String sBegin, String sNodeID) {
			String sPath;

			// Builds an XPath that finds a process by its InternalID. Prefix "pf:", begin "/" and
			// id "4" give "/pf:WorkflowProcesses/pf:WorkflowProcess[@InternalID='4']".
			sPath = sBegin + sPrefix + "WorkflowProcesses/" + sPrefix + "WorkflowProcess[@InternalID='" + sNodeID + "']";

			return sPath;
		}

		// Get Node Path
		protected override String GetNodePath(enumImpNodeType enImpNodeType, String sNodeType, String sPrefix, String sBegin, String sNodeID, Int32 iPageID) {
			String sPath = "";

			// Activity and Transition paths select the process by proc_page and the item by
			// InternalID. Page 2, prefix "pf:", begin "/" and id "9" give
			// "/pf:WorkflowProcesses/pf:WorkflowProcess[@proc_page='2']/pf:Activities/pf:Activity[@InternalID='9']".
			// Any other node type returns an empty string.
			switch(sNodeType) {
				case "Activity":
					sPath = sBegin + sPrefix + "WorkflowProcesses/" + sPrefix + "WorkflowProcess[@proc_page='" + iPageID.ToString() + "']/" + sPrefix + "Activities/" + sPrefix + "Activity[@InternalID='" + sNodeID + "']";
					break;
								
				case "Transition":
					sPath = sBegin + sPrefix + "WorkflowProcesses/" + sPrefix + "WorkflowProcess[@proc_page='" + iPageID.ToString() + "']/" + sPrefix + "Transitions/" + sPrefix + "Transition[@InternalID='" + sNodeID + "']";
					break;
			}

			return sPath;
		}

		// Handle 1D to 2D Conversion For Text Annotations.
		// If the element is a 1D to 2D text annotation -- this is Visio specific...
		private void CheckForAnnotationNode(XmlElement currentEdgeNode, Structure objStructure) {
			try {
				// An edge counts as attached to an annotation when one end has one of three shape
				// and stencil pairs: Object callout on DATFLO_U.VSS, Category on TQM_U.VSS, or
				// Annotation on BASFLO_U.VSS.
				XmlElement fromNode = objStructure.getEdgeFromNode(currentEdgeNode), toNode = objStructure.getEdgeToNode(currentEdgeNode);

				// Depends on arrow placement, which are we looking for???
				XmlElement targetNode = toNode;
				// The To end is checked first, then the From end. A null end fails its check, and
				// if neither end matches, the method returns with the edge unchanged.
				if(null == targetNode || (!(objStructure.getNodeShape(targetNode).Equals("Object callout") && objStructure.getNodeStencil(targetNode).Equals("DATFLO_U.VSS"))
						&& !(objStructure.getNodeShape(targetNode).Equals("Category") && objStructure.getNodeStencil(targetNode).Equals("TQM_U.VSS"))
						&& !(objStructure.getNodeShape(targetNode).Equals("Annotation") && objStructure.getNodeStencil(targetNode).Equals("BASFLO_U.VSS")))) {
					targetNode = fromNode;

					if(null == targetNode || (!(objStructure.getNodeShape(targetNode).Equals("Object callout") && objStructure.getNodeStencil(targetNode).Equals("DATFLO_U.VSS"))
							&& !(objStructure.getNodeShape(targetNode).Equals("Category") && objStructure.getNodeStencil(targetNode).Equals("TQM_U.VSS")) 
							&& !(objStructure.getNodeShape(targetNode).Equals("Annotation") && objStructure.getNodeStencil(targetNode).Equals("BASFLO_U.VSS")))) {
						return;
					}
				}

				// The edge takes the matched node's center, mapped ID and name, stencil and shape.
				// Both the edge and that node are then flagged as 1D annotations.
				double dCenterX = objStructure.getNodeXCenterPos(targetNode);
				double dCenterY = objStructure.getNodeYCenterPos(targetNode);

				objStructure.setNodeXCenterPos(currentEdgeNode, dCenterX);
				objStructure.setNodeYCenterPos(currentEdgeNode, dCenterY);

				objStructure.setNodeMappedId(currentEdgeNode, objStructure.getNodeMappedId(targetNode));
				objStructure.setNodeMappedName(currentEdgeNode, objStructure.getNodeMappedName(targetNode));
				objStructure.setNodeStencil(currentEdgeNode, objStructure.getNodeStencil(targetNode));
				objStructure.setNodeShape(currentEdgeNode, objStructure.getNodeShape(targetNode));
                Structure.setNodeIs1DAnnotation(currentEdgeNode);
                Structure.setNodeIs1DAnnotation(targetNode);
			}
			catch(VelteviaException e) {
				e.TraceError();
				throw e;
			}
			catch(Exception e) {
				VelteviaException e2 = new VelteviaException(e);
				e2.ProcessError();
				throw e2;
			}
		}
	
		// Transform Annotations.
		protected override void transformTextAnnotations(XmlElement xeProcess, Structure objStructure) {

			// Runs the annotation check on every edge element directly under the process's edges
			// element, in document order. Each check changes only its own edge and the node it
			// matched.
			XmlNodeList xnlEdge = xeProcess.SelectNodes("./edges/edge");

			foreach(XmlNode xn in xnlEdge) {
				CheckForAnnotationNode((XmlElement)xn, objStructure);
			}
		}

                // Handle Processes on One Page Without Datestamps.
                protected override String GetProcessDataIdentifier(XmlElement processNode, String sCurrentIdentifier) {
                        // The identifier is the ID of the active Visio page, obtained by casting
                        // TheActivePage. Both arguments are ignored, so every process read while
                        // the same page is active gets the same identifier.
                        return ((Microsoft.Office.Interop.Visio.IVPage)(this.TheActivePage)).ID.ToString();
                }

	}
}
