/*
 * Turns Visio connector shapes into edge XML elements and then links those edges to the node
 * elements they join. collectVisioEdgeAttributes reads one connector's cells, names and master
 * data into an edge element. It can also strip formatting that matches the master, look up the
 * stencil the master came from, and attach mapped attributes. setPageConnections then walks the
 * page's Connects and sets each edge's from and to node IDs, using the stored arrow values to
 * decide direction, so it needs the edges and nodes to be collected first. Stencil lookup lazily
 * builds a shared cache in _masters and _stencildocumentnames, and a user's choice made in
 * obtainShapeStencil is written back into that cache so later lookups return only the chosen file.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Globalization;
using System.Web;
using System.Web.UI;

using Visio = Microsoft.Office.Interop.Visio;

using TelveBex.Utility;
using TelveBex.Partner.Shapes;
using TelveBex.Engine.Attributes;
using TelveBex.Engine.Context;
using TelveBex.MappingUI;
using TelveBex.Reporting.HTML;

namespace TelveBex.Engine.Structure
{
    public partial class Structure 
    {
        #region PublicMethods

        
        /// <summary>Collects the attributes for a visio edge.</summary>
        /// <param name="edgeElement">Edge-element, in which information should be stored.</param>
        /// <param name="curShape">The current connector, which should be analysed.</param>
        /// <param name="layout">The page, containing the connector.</param>
        public void collectVisioEdgeAttributes(XmlElement edgeElement, Visio.Shape curShape, Layout layout) 
        {
            // Every coordinate written to the edge is the raw cell value times this factor; for
            // example, factor 2 and BeginX 1.5 gives a start X of 3.0.
            double expansionFactor = (double)vendorContext.ExpansionFactor;

            
            // The coordinates start at zero and are overwritten by whichever branch runs below.
            double beginXCoordinate = 0.00;
            double beginYCoordinate = 0.00;
            double endXCoordinate = 0.00;
            double endYCoordinate = 0.00;

            IDSheetShape_SpecialMaster specialmaster = IDSheetShape_SpecialMaster.None;
            IDSheetShapes.DetectSpecialMaster_and_AddAttributes(curShape, ref specialmaster);

            Visio.Shape curConnectorShape = curShape as Visio.Shape;


            bool positionOfShapeIsCenter = false;
         
            try
            {
                // The text is read once and used for both the node text and the original name, so
                // both start out identical.
                String visioNodeText = IDSheetShapes.GetShapeText(curShape);
                
                setNodeVisioId(edgeElement, (Int32)curShape.ID);
                setNodeText(edgeElement, visioNodeText);
                setNodeOriginalName(edgeElement, visioNodeText);
                
                if (positionOfShapeIsCenter)
                {
                    double xCenter = 0.0;
                    double yCenter = 0.0;
                    IDSheetShapes.calculateVisioShapeTrueCenterCoordinate(curShape, ref  xCenter, ref  yCenter);

                    
                    double heightValue  = (Double)(curShape.get_Cells("Height").ResultIU);
                    double widthValue   = (Double)(curShape.get_Cells("Width").ResultIU);
                    
                    double beginXCoordValue = (Double)(curConnectorShape.get_Cells("BeginX").ResultIU);
                    beginXCoordinate = (expansionFactor) * (xCenter) - heightValue/2 + beginXCoordValue;
                    
                    double endXCoordValue = (Double)(curConnectorShape.get_Cells("EndX").ResultIU);
                    endXCoordinate = (expansionFactor) * xCenter - heightValue/2 + endXCoordValue;

                    double beginYCoordValue = (Double)curConnectorShape.get_Cells("BeginY").ResultIU;
                    beginYCoordinate = (expansionFactor) * yCenter - widthValue/2 + beginYCoordValue;

                    double endYCoordValue = (Double)curConnectorShape.get_Cells("EndY").ResultIU;
                    endYCoordinate = (expansionFactor) * yCenter - widthValue/2 + endYCoordValue;
                } else
                {
                    
                    // Each endpoint is its own Begin/End cell scaled by the expansion factor with
                    // no offset; for example, factor 1.5 and EndY 4 gives an end Y of 6.
                    double beginXCoordValue = (Double)(curConnectorShape.get_Cells("BeginX").ResultIU);
                    beginXCoordinate = (expansionFactor) * beginXCoordValue;

                    double endXCoordValue = (Double)(curConnectorShape.get_Cells("EndX").ResultIU);
                    endXCoordinate = (expansionFactor) * endXCoordValue;

                    double beginYCoordValue = (Double)curConnectorShape.get_Cells("BeginY").ResultIU;
                    beginYCoordinate = (expansionFactor) * beginYCoordValue;

                    double endYCoordValue = (Double)curConnectorShape.get_Cells("EndY").ResultIU;
                    endYCoordinate = (expansionFactor) * endYCoordValue;
                }

                // The four positions are written only after a branch has filled them, so an
                // exception while reading any cell leaves the edge without positions.
                setEdgeXStartPos(edgeElement, beginXCoordinate);
                setEdgeYStartPos(edgeElement, beginYCoordinate);
                setEdgeXEndPos(edgeElement, endXCoordinate);
                setEdgeYEndPos(edgeElement, endYCoordinate);
                
                // This inner try lets a failure while computing the center skip only the
                // original-center attributes, while the rest of the edge is still collected.
                try
                {
                    double xValue = 0.00;
                    double yValue = 0.00;
                
                    IDSheetShapes.calculateVisioShapeTrueCenterCoordinate(curShape, ref  xValue, ref  yValue);
            
                    // Both values must be nonzero, so a connector whose computed center has x or y
                    // equal to zero gets no original-center attributes at all.
                    if (xValue != 0 && yValue != 0)
                    {
                        setNodeXOriginalCenterPos(edgeElement, xValue);
                        setNodeYOriginalCenterPos(edgeElement, yValue);
                    }
                }
                catch
                {
                    // on errors during calculation, simply keep going.
                }

                //anycolor set in visio tool.
                setNodeFillForeground(edgeElement, fromVisioToSystemColor(Convert.ToInt32(curConnectorShape.get_Cells("FillForegnd").ResultIU),
                                                                           layout.TheActivePage));
                //anycolor set in visio tool.
                setNodeFillBackground(edgeElement, fromVisioToSystemColor(Convert.ToInt32(curConnectorShape.get_Cells("LineColor").ResultIU),
                                                                           layout.TheActivePage));

                //shapeEntityName: e.g. 'Dynamic Connector.279'
                this.setNodeName(edgeElement, curConnectorShape.Name);
                
                // Fill foreground above comes from FillForegnd, but fill background holds the
                // connector's LineColor, which filterShapeAttributesBasedOnMaster relies on for
                // one-dimensional shapes.
                string shapeNameToSave;

                // With the flag set and a master present, the master's universal name is saved, so
                // every instance of that master gets the same shape value; otherwise the
                // instance's own name is used.
                if (curConnectorShape.Master != null && this.masterNameU_instead_of_shapeName == true)
                {
                    shapeNameToSave = curConnectorShape.Master.NameU;
                }
                else
                {
                    shapeNameToSave = curConnectorShape.Name;
                }

                this.setNodeShape(edgeElement, shapeNameToSave);

                // The page name stored here is what getEdgeByVisioId and getNodeByVisioId match on
                // later, together with the Visio ID.
                setNodeToolID(edgeElement, curConnectorShape.NameID);
                setNodePage(edgeElement, layout.TheActivePage.Name);
                setNodeVisioPageId(edgeElement, Convert.ToString(layout.TheActivePage.ID));

                //begin arrow
                int beginArrow = (int)curConnectorShape.get_Cells("BeginArrow").ResultIU;
                // The arrow cell values are stored as integers, and invertConnectorDirection reads
                // them back to decide which end is the source.
                setEdgeBeginArrow(edgeElement, beginArrow);
                //end arrow
                int endArrow = (int)curConnectorShape.get_Cells("EndArrow").ResultIU;
                setEdgeEndArrow(edgeElement, endArrow);
                //line pattern
                int linePattern = (int)curConnectorShape.get_Cells("LinePattern").ResultIU;
                setEdgeLinePattern(edgeElement, linePattern);
                //line weight
                double lineWeigth = (double)curConnectorShape.get_Cells("LineWeight").ResultIU;
                setEdgeLineWeight(edgeElement, lineWeigth);
                // Filtering must run after the colors above are set, because it compares them with
                // the master's colors and clears the ones that match.
                if (_FilterAttributes)
                {
                    filterShapeAttributesBasedOnMaster(curShape, edgeElement, layout);
                }
                // A connector with no master gets the universal name but no master ID or master
                // name.
                setNodeUniversalName(edgeElement, curConnectorShape.NameU);
                if (curConnectorShape.Master != null)
                {
                    setNodeMasterUniqueID(edgeElement, curConnectorShape.Master.UniqueID);
                    setNodeMasterName(edgeElement, curConnectorShape.Master.NameU);
                }

                // The stencil lookup can open a selection dialog, so it runs only when enabled and
                // only for shapes that have a master.
                if (_LookForStencil && curConnectorShape.Master != null)
                {
                    setNodeStencilName(edgeElement, obtainShapeStencil(curConnectorShape.Name, curConnectorShape.Master.UniqueID, layout));
                }

                // statistics:
                if (_exportReport != null)
                {
                    // The counter rises once for each connector that gets this far; an exception
                    // earlier in the method skips it.
                    _exportReport.TotalConnections += 1;
                }

                // attributes:
                if (_CollectShapeAttributes) 
                {
                    // For the three listed vendor names, compared in lower case, pools go through
                    // the process-attribute path keyed by the shape text, and every other shape
                    // goes through the mapping path; for all other vendors, every shape uses the
                    // mapping path.
                    bool shouldExport = false;
                    string vendorDescriptorFileName = velteviaContext.CurrentVendor.ToLower();
                    bool isCollectingAttributesNeeded = false;

                    if (vendorDescriptorFileName == "filenet" || 
                        vendorDescriptorFileName == "tibco studio" || 
                        vendorDescriptorFileName == "tibcostudio")
                    {   
                        if (IDSheetShapes.IsShapeAPool(curShape))
                        {
                            _AttributesHelper = new AttributesHelper(curShape, AttributeEditType.Process, IDSheetShapes.GetShapeText(curShape));
                            shouldExport = _AttributesHelper.IsShapeTargetValid();
                        }
                        else
                        {
                            isCollectingAttributesNeeded = true;
                        }
                    }
                    else
                    {
                        isCollectingAttributesNeeded = true;
                    }

                    if (isCollectingAttributesNeeded)
                    {
                        // Here the attribute helper is keyed by the page ID, and mapped data is
                        // written only when GetMapping succeeds and returns a non-null mapped ID.
                        _AttributesHelper = new AttributesHelper(curShape, AttributeEditType.Attribute, layout.TheActivePage.ID.ToString());
                        String mappedId = null;
                        String mappingId = null;
                        if (_AttributesHelper.GetMapping(curShape, out mappedId, out mappingId))
                        {
                            if (mappedId != null)
                            {
                                _AttributesHelper.TargetID = mappedId;
                                setNodeMappedId(edgeElement, mappedId);

                                // The mapped name comes from the mapped shape's name attribute,
                                // with an empty string as the default.
                                XmlNode mappedShape = global::TelveBex.CreateMenu.Global.DataShapesDoc.GetShapeNode(mappedId);
                                setNodeMappedName(edgeElement, XmlHelper.getAttributeValue(mappedShape, "name", ""));               
                                XmlNode mappingData = global::TelveBex.CreateMenu.Global.DataMapping.GetMappingNode(mappingId);
                                // The edge is exportable when the mapping sets ShouldExport or
                                // ShouldApply and the mapped name just written is not empty; for
                                // example, ShouldApply true with an unnamed mapped shape gives
                                // false.
                                shouldExport = (XmlHelper.getAttributeValue(mappingData, "ShouldExport", false)
                                               || XmlHelper.getAttributeValue(mappingData, "ShouldApply", false))
                                            && getNodeMappedName(edgeElement).Length > 0;
                                setNodeShouldExport(edgeElement, shouldExport);
                                // Connectors are always marked as neither reference nor activity,
                                // while the join/split flag is copied from the mapped shape's
                                // AllowMIMO attribute.
                                setNodeIsReference(edgeElement, false);
                                setNodeIsActivity(edgeElement, false);

                                setNodeIsJoinSplit(edgeElement, XmlHelper.getAttributeValue(mappedShape, "AllowMIMO", false));

                                if (shouldExport)
                                {
                                    // Extended data is populated only for exportable edges, using
                                    // the helper whose TargetID was set to the mapped ID above.
                                    populateExtendedData(_AttributesHelper, edgeElement);
                                }
                            }
                        }
                    }
                }
                bool isSpecial_directmaper = false;
                
                IDSheetShape_SpecialMaster _found_specialmaster = IDSheetShape_SpecialMaster.None;
                // The special master is detected again here; the call fills the found master by
                // reference and returns the flag, and both are passed on to set the BPMN type.
                isSpecial_directmaper = IDSheetShapes.DetectSpecialMaster_and_AddAttributes(curShape, ref _found_specialmaster);
                setBPMNTypeAttribute(edgeElement, curShape, expansionFactor, isSpecial_directmaper, _found_specialmaster);

            }
            catch (VelteviaException bx)
            {
                // Exceptions already of the application's type are traced and rethrown as they
                // are; any other exception is wrapped, processed and rethrown.
                bx.TraceError();
                throw bx;
            }
            catch (Exception ex)
            {
                VelteviaException bx = new VelteviaException(ex);
                bx.ProcessError();
                throw bx;
            }
        }

        /// <summary>Checks the connectors on the page for their connection to others.</summary>
        /// <param name="pageToWalk">Page, whose shapes will be checked.</param>
        public void setPageConnections(XmlElement processElement, Visio.Page pageToWalk)
        {
            // fetch list of existing edges, since there were no connectors assigned.
            getEdgesList(processElement);

            // The edge list is fetched before this point so that the lookups below can find the
            // edges by their Visio ID.
            XmlElement curConnectorElement = null;
            Visio.Shape shapeFrom, shapeTo;

            try
            {
                // Each Connect record joins one end of a from-sheet to a to-sheet, so a connector
                // glued at both ends produces two records, and each one sets only one side of the
                // edge.
                Visio.Connects currentConnectors = pageToWalk.Connects;
                foreach (Visio.Connect curConnector in currentConnectors)
                {
                    shapeFrom = curConnector.FromSheet;
                    // Part numbers below 100 become the name of the VisFromParts value; numbers of
                    // 100 and above become control point names, so 100 gives "visControlPoint1"
                    // and 102 gives "visControlPoint3".
                    int fromPart = curConnector.FromPart;
                    string curFrom = "";
                    if (fromPart < 100)
                    {
                        Visio.VisFromParts vftp = (Visio.VisFromParts)fromPart;
                        curFrom = vftp.ToString();
                    }
                    else
                    {
                        curFrom = "visControlPoint" + Convert.ToString((fromPart - 100) + 1, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    shapeTo = curConnector.ToSheet;

                    // The from-shape climbs its containers until the container has ID 0, so a
                    // sub-shape inside a group resolves to the top-level group, whose ID is what
                    // the edges were stored under.
                    while (((Visio.Shape)shapeFrom.ContainingShape).ID != 0)
                    {
                        shapeFrom = shapeFrom.ContainingShape;
                    }
                    // The to-shape is climbed only when it exists and is not the page sheet
                    // itself.
                    if (shapeTo != null && shapeTo.ID != 0)
                    {
                        while (((Visio.Shape)shapeTo.ContainingShape).ID != 0)
                        {
                            shapeTo = shapeTo.ContainingShape;
                        }
                    }
                    
                    // The edge is found by the from-shape's Visio ID and the page name; when no
                    // edge was collected for it, the element is null and the setConnector methods
                    // do nothing.
                    curConnectorElement = getEdgeByVisioId(processElement, shapeFrom.ID, pageToWalk.Name);
                    bool invDirection = invertConnectorDirection(curConnectorElement);
                    // The XOR chooses the side: the begin end with no inversion sets the from
                    // node, the begin end with inversion sets the to node, the end with no
                    // inversion sets the to node, and the end with inversion sets the from node.
                    bool curFromIsFromID = curFrom.Equals(Visio.VisFromParts.visBegin.ToString());
                    if (curFromIsFromID ^ invDirection)
                    {
                        setConnectorFrom(processElement, curConnectorElement, shapeFrom.ID, pageToWalk.Name, shapeTo.ID, pageToWalk.Name);
                    }
                    else
                    {
                        setConnectorTo(processElement, curConnectorElement, shapeFrom.ID, pageToWalk.Name, shapeTo.ID, pageToWalk.Name);
                    }                   
                }
            }
            catch (VelteviaException bx)
            {
                // Application exceptions are rethrown, but any other exception is only wrapped and
                // processed, so the method returns normally and the Connect records after the
                // failing one are not handled.
                bx.TraceError();
                throw bx;
            }
            catch (Exception ex)
            {
                VelteviaException bx = new VelteviaException(ex);
                bx.ProcessError();
            }
        }

        /// <summary>
        /// In the Wizard, the product can decide to invert connector (from->to) direction.
        /// </summary>
        /// <param name="currentEdge">the current connector.</param>
        /// <returns>should the connector direction be inverted?</returns>
        public bool invertConnectorDirection(XmlElement currentEdge)
        {
            // Returns true only when the begin arrow's direction value is strictly greater than
            // the end arrow's; equal values, a greater end value or a null edge all give false.
            // For example, values 3 and 1 give true.
            int beginArrow = 0;
            int endArrow = 0;
            int lineArrowDirectionValueBegin = 0;
            int lineArrowDirectionValueEnd = 0;
            bool retVal = false;

            if (currentEdge != null)
            {
                // From:
                beginArrow = getEdgeBeginArrow(currentEdge);

                // To:
                endArrow = getEdgeEndArrow(currentEdge);

                // Checking who is now Artificial Begin and EndArrow (search here !);
                lineArrowDirectionValueBegin = getLineArrowDirectionValue(beginArrow);
                lineArrowDirectionValueEnd = getLineArrowDirectionValue(endArrow);

                if ((lineArrowDirectionValueBegin > lineArrowDirectionValueEnd))
                {
                    retVal = true;
                }
                else if (lineArrowDirectionValueEnd > lineArrowDirectionValueBegin)
                {
                    retVal = false;
                }
                else
                {
                    retVal = false;
                }
            }
            
            return retVal;
        }

        /// <summary>Sets a connection 'to'.</summary>
        /// <param name="currentEdge">Edge, to which connection should be assigned.</param>
        /// <param name="VisioID">ID of Visio-shape, from which the connection came.</param>
        /// <param name="ShapeToId">ID of Visio-shape, to which the connection goes.</param>
        public void setConnectorTo(XmlElement processElement, XmlElement currentEdge, 
            int VisioID, string pageName,
            int ShapeToId, string shapePageName)
        {
            // Acts only when the edge exists and its stored Visio ID equals VisioID; the target
            // node is found by ShapeToId on shapePageName, and nothing changes when no node
            // matches, such as for an unglued end.
            if (currentEdge != null)
            {
                if (getNodeVisioId(currentEdge).Equals(VisioID))
                {
                    XmlElement destinationElement = getNodeByVisioId(processElement, ShapeToId, shapePageName);
                    if (destinationElement != null)
                    {
                        // The node's own ID is written both to the node's VisioToID attribute and
                        // to the edge's to-node ID, so both sides hold the same value.
                        setNodeVisioToID(destinationElement, getNodeID(destinationElement));
                        setEdgeToNodeID(currentEdge, getNodeID(destinationElement));
                    }
                }
            }
        }

        /// <summary>Sets a connection 'from'.</summary>
        /// <param name="currentEdge">Edge, to which connection should be assigned.</param>
        /// <param name="VisioID">ID of Visio-shape, from which the connection came.</param>
        /// <param name="ShapeFromId">ID of Visio-shape, to which the connection goes.</param>
        public void setConnectorFrom(XmlElement processElement, 
            XmlElement currentEdge, 
            int VisioID, string pageName,
            int ShapeFromId, string shapePageName)
        {
            // This mirrors setConnectorTo for the source side: it needs a matching edge and a node
            // found by ShapeFromId on shapePageName, and otherwise it leaves everything unchanged.
            if (currentEdge != null)
            {
                if (getNodeVisioId(currentEdge).Equals(VisioID))
                {
                    XmlElement sourceElement = getNodeByVisioId(processElement, ShapeFromId, shapePageName);
                    if (sourceElement != null)
                    {
                        // The source node's ID is written to its VisioFromID attribute and to the
                        // edge's from-node ID.
                        setNodeVisioFromID(sourceElement, getNodeID(sourceElement));
                        setEdgeFromNodeID(currentEdge, getNodeID(sourceElement));
                    }
                }
            }
        }
        #endregion PublicMethods

        #region Member Functions (23)

        /// <summary>
        /// This flag is read by collectVisioEdgeAttributes to decide whether to run the stencil
        /// lookup, so it must be set before edges are collected.
        /// </summary>
        public bool LookForStencil
        {
            get { return _LookForStencil; }
            set { _LookForStencil = value; }

        }

        /// <summary>
        /// This flag is read by collectVisioEdgeAttributes to decide whether to clear attributes
        /// that match the master, so it must be set before collection.
        /// </summary>
        public bool FilterAttributes
        {
          get { return _FilterAttributes; }
          set { _FilterAttributes = value; }
        }

        /// <summary>Fixes any shape attributes that are the same as the attributes specific to masters.</summary>
        /// <param name="shapeNode">Shape node.</param>
        /// <param name="layout">Layout.</param>
        private void filterShapeAttributesBasedOnMaster(Visio.Shape shape, XmlElement shapeNode, Layout layout)
        {
            // Clears node attributes that equal the master's own values, so that only real
            // overrides stay on the node; a shape with no master, or with an empty master, is
            // compared against the defaults in the vendor context instead.
            bool isDefaultShapeMaster = false;
            try
            {
                if (shape.Master != null)
                {
                    Visio.Master shapeMaster = shape.Master;
                    if(shapeMaster.Shapes.Count > 0)
                    {
                        // Visio's Shapes collection starts at 1, so this is the master's first
                        // shape, and it serves as the reference for every comparison below.
                        Visio.Shape masterTextdrawingShape = shapeMaster.Shapes[ 1 ];
                        // Two-dimensional shapes compare font and fill; one-dimensional shapes
                        // compare the master's LineColor with fill background, because that is
                        // where collectVisioEdgeAttributes stores a connector's line color.
                        if (shape.OneD == 0)
                        {
                            Visio.Font font = layout.TheCurrentDoc.Fonts.get_ItemFromID(Convert.ToInt32(masterTextdrawingShape.get_Cells("Char.Font").ResultIU));
                            if (font != null)
                            {
                                string fontName = font.Name;
                                // Char.Size is in inches, and multiplying by 72 gives points; for
                                // example, 0.125 becomes "9". The result is compared as text, so
                                // it must match the node's stored string exactly.
                                string fontSize = Convert.ToString((Double)(masterTextdrawingShape.get_Cells("Char.Size").ResultIU * 72));
                                string fontStyle = fromVisioToFontStyle(Convert.ToUInt32(masterTextdrawingShape.get_Cells("Char.Style").ResultIU));
                                Visio.Color col = font.Document.Colors[Convert.ToInt32(masterTextdrawingShape.get_Cells("Char.Color").ResultIU)];
                                string fontColor = Utilities.getKnownColorName(Color.FromArgb(col.Red, col.Green, col.Blue).ToArgb());

                                // All four font values must match for any to be cleared; if even
                                // one differs, all four are kept.
                                if (getNodeFontName(shapeNode).Equals(fontName)
                                    && getNodeFontStyle(shapeNode).Equals(fontStyle)
                                    && getNodeFontSize(shapeNode).Equals(fontSize)
                                    && getNodeFontColor(shapeNode).Equals(fontColor))
                                {
                                    setNodeFontName(shapeNode, "");
                                    setNodeFontStyle(shapeNode, "");
                                    setNodeFontColor(shapeNode, "");
                                    setNodeFontSize(shapeNode, "");
                                }
                            }

                            // The master's FillForegnd is compared here with the node's fill
                            // background, and the background is cleared on a match.
                            Color fillColor = fromVisioToSystemColor(Convert.ToInt32(masterTextdrawingShape.get_Cells("FillForegnd").ResultIU), layout.TheActivePage);
                            if (fillColor.Equals(getNodeFillBackground(shapeNode)))
                            {
                                setNodeFillBackground(shapeNode, System.Drawing.Color.Empty);
                            }
                        }
                        else
                        {
                            Color lineColor = fromVisioToSystemColor(Convert.ToInt32(masterTextdrawingShape.get_Cells("LineColor").ResultIU), layout.TheActivePage);
                            if (lineColor.Equals(getNodeFillBackground(shapeNode)))
                            {
                                setNodeFillBackground(shapeNode, System.Drawing.Color.Empty);
                            }
                        }
                        // Fill foreground is compared with the master for both one- and
                        // two-dimensional shapes.
                        Color fillForegnd = fromVisioToSystemColor(Convert.ToInt32(masterTextdrawingShape.get_Cells("FillForegnd").ResultIU), layout.TheActivePage);
                        if (fillForegnd.Equals(getNodeFillForeground(shapeNode)))
                        {
                            setNodeFillForeground(shapeNode, System.Drawing.Color.Empty);
                        }
                    }
                    else
                    {
                        isDefaultShapeMaster = true;
                    }
                }
                else
                {
                    isDefaultShapeMaster = true;
                }
                if (isDefaultShapeMaster)
                {
                    // Default fonts are cleared only for two-dimensional shapes, and only when all
                    // four values equal the context defaults; fill colors are compared through
                    // Color.Name against the default fill color string.
                    if(shape.OneD == 0 && getNodeFontName(shapeNode).Equals(velteviaContext.DefaultFontName)
                        && getNodeFontStyle(shapeNode).Equals(velteviaContext.DefaultFontStyle)
                        && getNodeFontSize(shapeNode).Equals(velteviaContext.DefaultFontSize)
                        && getNodeFontColor(shapeNode).Equals(velteviaContext.DefaultFontColor))
                    {
                        setNodeFontName(shapeNode, "");
                        setNodeFontStyle(shapeNode, "");
                        setNodeFontSize(shapeNode, "");
                        setNodeFontColor(shapeNode, "");
                    }
                    if (getNodeFillForeground(shapeNode).Name.Equals(velteviaContext.DefaultFillColor))
                    {
                        setNodeFillForeground(shapeNode, System.Drawing.Color.Empty);
                    }
                    if (getNodeFillBackground(shapeNode).Name.Equals(velteviaContext.DefaultFillColor))
                    {
                        setNodeFillBackground(shapeNode, System.Drawing.Color.Empty);
                    }
                }
            }
            catch (VelteviaException bx)
            {
                bx.TraceError();
                throw bx;
            }
            catch (Exception ex)
            {
                VelteviaException bx = new VelteviaException(ex);
                bx.ProcessError();
                throw bx;
            }
        }

        /// <summary>Marks the selected stencil.</summary>
        /// <param name="MasterUniqueID">Master unique ID.</param>
        /// <param name="index">Index.</param>
        protected void markSelectedStencil(string MasterUniqueID, int index)
        {
            // Records the chosen position in the Second half of the master's cache Pair;
            // getStencils then treats a non-null Second as a selection and returns only that file.
            // An unknown master ID leaves the cache unchanged.
            object tempMaster = _masters[MasterUniqueID];
            if (tempMaster != null)
            {
                Pair tempPair = tempMaster as Pair;
                tempPair.Second = index;
            }
        }

        /// <summary>Obtains the shape stencil.</summary>
        /// <param name="MasterUniqueID">Master unique I.</param>
        /// <returns>The stencil of the shape.</returns>
        public string obtainShapeStencil(string ShapeName, string MasterUniqueID, Layout layout)
        {
            // Returns "unknown" when getStencils finds nothing, and the lone file name when there
            // is exactly one candidate; that case does not record any selection.
            string stencil = "unknown";
            try
            {
                ArrayList availableStencilsForShape = getStencils(MasterUniqueID, layout);
                // check if any stencils were found, otherwise use default ('unknown')
                if (availableStencilsForShape != null)
                {
                    if (availableStencilsForShape.Count == 1)
                    {
                        // keep just one stencil in the list. set it as found stencil.
                        stencil = ((Pair)availableStencilsForShape[0]).Second.ToString();
                    }
                    else if (availableStencilsForShape.Count > 1)
                    {
                        // With several candidates, the .vss files are counted case-insensitively.
                        // When exactly one is found, it is chosen without a dialog and its
                        // position is recorded.
                        int count = 0;
                        int index = -1;
                        // there is more than one stencil in the list. discard all other stencils that are not basicbpm.vss.
                        // is there more than one basicbpm.vss?
                        for (int x = 0; x < availableStencilsForShape.Count; x++)
                        {
                            Pair pair = availableStencilsForShape[x] as Pair;
                            if (pair.Second.ToString().ToLower().EndsWith(".vss"))
                            {
                                if (index == -1)
                                {
                                    stencil = pair.Second.ToString();
                                    index = x;
                                }

                                count++;
                            }
                        }

                        if (count != 1)
                        {
                            // This shallow copy keeps the full candidate list, so that an index
                            // picked from the filtered list can be mapped back; IndexOf finds the
                            // same Pair object in the copy.
                            ArrayList allStencils = new ArrayList(availableStencilsForShape);
                            // keep just vss stencils in the list of available vss stencils, since it will pop up all vss
                            // and a specific stencil.
                            if (count > 1)
                            {
                                // Walking backwards keeps the indexes stable while removing items;
                                // for example, [a.vssx, b.vss, c.vss] becomes [b.vss, c.vss].
                                for (int i = availableStencilsForShape.Count - 1; i >= 0; i--)
                                {
                                    Pair pair = availableStencilsForShape[i] as Pair;
                                    if (!pair.Second.ToString().ToLower().EndsWith(".vss"))
                                    {
                                        availableStencilsForShape.RemoveAt(i);
                                    }
                                }
                            }

                            // there are more than one basicbpm.vss, ask user for correct stencil.
                            if (frmshapestencil == null)
                                frmshapestencil = new frmSelectShapeStencil();

                            // The dialog form is created once and reused for later shapes. In the
                            // example above, picking c.vss at index 1 maps back to index 2 in the
                            // full list.
                            frmshapestencil.SetTitle(ShapeName);
                            frmshapestencil.SetAvailableStencils(availableStencilsForShape);
                            frmshapestencil.ShowDialog();
                            stencil = frmshapestencil.SelectedStencil;
                            index = frmshapestencil.SelectedStencilIndex;
                            if (index >= 0)
                            {
                                index = allStencils.IndexOf(availableStencilsForShape[index]);
                            }
                        }

                        // save selected stencil to be used later
                        markSelectedStencil(MasterUniqueID, index);
                    }
                }

                return stencil;
            }
            catch (VelteviaException bx)
            {
                bx.TraceError();
                throw bx;
            }
            catch (Exception ex)
            {
                VelteviaException bx = new VelteviaException(ex);
                bx.ProcessError();
                throw bx;
            }
        }

        /// <summary>
        /// Returns a shape stencil name. Runs a time-consuming process the 1st time it is called though. It then caches information
        /// and builds an internal cache.
        /// </summary>
        /// <param name="MasterUniqueID">the shape masters unique identifier.</param>
        /// <returns>a pb with the alias and actual file name if found. otherwise it returns Null.</returns>
        protected ArrayList getStencils(string MasterUniqueID, Layout layout)
        {
            // A forced stencil from the shape sheet skips the cache: "unknown" gives null, so the
            // caller keeps "unknown", and any other name comes back as a single Pair with an empty
            // First.
            string forcedStencil = null;
            ArrayList tempAL = null;
            try
            {
                if (IDSheetShapes.GetForcedStencil(MasterUniqueID, out forcedStencil))
                {
                    // unknown or any custom file name defined as 'forced' via uidsheet
                    if (forcedStencil != null && forcedStencil == "unknown")
                    {
                        return null;
                    }
                    tempAL = new ArrayList();
                    tempAL.Add(new Pair(string.Empty, forcedStencil));
                    return tempAL;
                }

                Visio.Document doc;
                // The cache is built only once, when both collections are still null; later calls
                // reuse it, so documents opened afterwards are not included.
                if (_masters == null
                            && _stencildocumentnames == null)
                {
                    _masters = new Hashtable();
                    _stencildocumentnames = new ArrayList();
                    Array stencildocs = null;
                    ArrayList alreadyAdded = new ArrayList();
                    // Docked stencils are added first, and then every open document from 1 to
                    // Count; alreadyAdded prevents a document from being recorded twice.
                    layout.TheApplication.ActiveWindow.DockedStencils(out stencildocs);
                    if (stencildocs != null)
                    {
                        for (int i = 0; i < stencildocs.Length; i++)
                        {
                            doc = layout.TheApplication.Documents[stencildocs.GetValue(i).ToString()];
                            AddStencilMasterHelper(doc, alreadyAdded);
                        }
                    }

                    // walk all other opened stencils and loaded documents and store information about masters and stencil files.
                    for (int x = 1; x <= layout.TheApplication.Documents.Count; x++)
                    {
                        doc = layout.TheApplication.Documents[x];
                        AddStencilMasterHelper(doc, alreadyAdded);
                    }

                }

                // A null or empty ID, or a master that is not in the cache, gives null.
                if (MasterUniqueID != null && MasterUniqueID != "")
                {
                    object tempObject = _masters[MasterUniqueID];
                    if (tempObject != null)
                    {
                        ArrayList foundDocs = new ArrayList();

                        Pair tempPair = tempObject as Pair;
                        // First holds a comma-separated list of positions in
                        // _stencildocumentnames, one for each document that contains the master.
                        string tempFileNamesIndexCSV = tempPair.First.ToString();
                        string[] csvElements = tempFileNamesIndexCSV.Split(',');
                        // this happens when the master was found in an opened Document (not a stencil document). All CSV'd files names values should be processed.
                        if (tempPair.Second == null)
                        {

                            foreach (string index in csvElements)
                            {
                                if (index != string.Empty)
                                {
                                    // Each non-empty part is parsed as a position, so empty parts,
                                    // such as one produced by a leading comma, are skipped.
                                    foundDocs.Add(_stencildocumentnames[int.Parse(index)]);
                                }
                            }
                            return foundDocs;
                        }
                        else
                        {
                            // this is when the master name was unique, and there could be only one index of file names, but sometimes it creates multiples
                            // because the CSV contains: ',9' and its wrong.
                            foundDocs.Add(_stencildocumentnames[Convert.ToInt32(csvElements[Convert.ToInt32(tempPair.Second)])]);
                            return foundDocs;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (VelteviaException bx)
            {
                bx.TraceError();
                throw bx;
            }
            catch (Exception ex)
            {
                VelteviaException bx = new VelteviaException(ex);
                bx.ProcessError();
                throw bx;
            }
        }
        /// <summary>
        /// Records one stencil document and its masters in the cache; documents already seen by
        /// Name and documents that are not stencils are skipped.
        /// </summary>
        private void AddStencilMasterHelper(Visio.Document doc, ArrayList alreadyAdded)
        {
            Pair tempPair = null;
            if (alreadyAdded.Contains(doc.Name))
            {
                return;
            }

            if (Visio.VisDocumentTypes.visTypeStencil == doc.Type)
            {
                if (doc.Type != Visio.VisDocumentTypes.visTypeStencil)
                {
                    tempPair = new Pair(doc.Title, doc.FullName);
                }
                else
                {
                    tempPair = new Pair(doc.Title, doc.Name);
                }

                // ArrayList.Add returns the new item's position, and that position, as text, is
                // what the master entries refer to.
                string tempIndex = _stencildocumentnames.Add(tempPair).ToString();
                alreadyAdded.Add(doc.Name);

                // process all masters and fill in information.
                for (int e = 1; e <= doc.Masters.Count; e++)
                {
                    // A master ID seen for the first time gets a Pair of (position, null); a
                    // master found again has the new position appended, so a master in stencils 0
                    // and 3 ends up as "0,3", and obtainShapeStencil may then ask the user to
                    // choose.
                    Visio.Master tempMaster = doc.Masters.get_Item(e);

                    // check if masters already known, since we could be walking a stencil used a single instance of a stencil. we dont want to replace
                    // a custom stencil master with the instance in the stencil.
                    if (_masters.ContainsKey(tempMaster.UniqueID))
                    {
                        tempPair = _masters[tempMaster.UniqueID] as Pair;
                        tempPair.First = tempPair.First.ToString() + "," + tempIndex;
                        _masters[tempMaster.UniqueID] = tempPair;
                    }
                    else
                    {
                        _masters.Add(tempMaster.UniqueID, new Pair(tempIndex, null));
                    }
                }
            }
        }

        #endregion Member Functions

    }
}
