/*
 * Turns Visio shapes on the active page into node and edge elements of the process XML.
 * collectVisioNodeAtributes copies a shape's text, geometry, colours, font and master data onto a
 * node element. When attribute collection is on, it hands the shape's attribute helper to
 * populateExtendedData, which writes attribute values, data fields, formal parameters, parameters
 * and custom properties under the node. getConnections builds edges from 1-D shapes through
 * addEdge, then links every edge to the nodes at both its ends through addNodeEdgeIDs;
 * addEdgeElement does the same for one edge the caller supplies. The methods share the Structure
 * instance's contexts, its option flags, the _AttributesHelper field and the optional export
 * report.
 */
namespace TelveBex.Engine.Structure
{
    using Microsoft.Office.Interop.Visio;
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Web;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.XPath;
    using TelveBex.Engine.Attributes;
    using TelveBex.Engine.Context;
    using TelveBex.Partner.Shapes;
    using TelveBex.Reporting.HTML;
    using TelveBex.Utility;

    public partial class Structure
    {
        /// <summary>
        /// Fills one node element from one Visio shape; the layout supplies the active page and
        /// document used for the page name and id, and for colour and font lookups. Fields are
        /// written in a fixed order, and later steps may overwrite earlier ones, such as the node
        /// text of a blank pool.
        /// </summary>
        public void collectVisioNodeAtributes(XmlElement nodeElement, Shape curShape, Layout layout)
        {
            try
            {
                // The expansion factor scales only the centre position; width and height are
                // stored unscaled. Example: factor 2 and centre x 3.5 give XCenterPos 7 and
                // XOriginalCenterPos 3.5.
                double expansionFactor = (double) this.vendorContext.ExpansionFactor;
                this.setNodeVisioId(nodeElement, curShape.ID);
                string text = string.Empty;
                text = IDSheetShapes.GetShapeText(curShape);
                if (this.vendorContext.CK_ReplaceCR.BooleanValue)
                {
                    for (int i = 0; i < text.Length; i++)
                    {
                        // Character codes 13 and 10 are CR and LF. Replace swaps every occurrence
                        // of that character at once, so the string length never changes and the
                        // index loop stays valid; "A\r\nB" becomes "A  B".
                        if ((text[i] == Convert.ToChar((int) 13)) || (text[i] == Convert.ToChar((int) 10)))
                        {
                            text = text.Replace(text[i], ' ');
                        }
                    }
                }
                // The original name records the text before any generated ID is substituted, so a
                // blank shape keeps an empty original name.
                this.setNodeOriginalName(nodeElement, text);
                if ((text == "") && this.GenerateShapeText)
                {
                    // Only blank text is replaced, and only when GenerateShapeText is set;
                    // otherwise the node text stays empty.
                    text = "UniqueID" + this.velteviaContext.GetUniqueID.ToString();
                }
                this.setNodeText(nodeElement, text);
                this.setNodeName(nodeElement, curShape.Name);
                double num2 = 0.0;
                double num3 = 0.0;
                // The helper returns the centre through the ref arguments; both start at 0.0, so
                // they stay 0,0 if the helper leaves them unchanged.
                IDSheetShapes.calculateVisioShapeTrueCenterCoordinate(curShape, ref num2, ref num3);
                this.setNodeXCenterPos(nodeElement, expansionFactor * num2);
                this.setNodeYCenterPos(nodeElement, expansionFactor * num3);
                this.setNodeXOriginalCenterPos(nodeElement, num2);
                this.setNodeYOriginalCenterPos(nodeElement, num3);
                // Angle's internal unit is radians; multiplying by 100 and truncating to int gives
                // a coarse bucket. 1.5708 rad (90°) gives 157.08, truncated to 157, and -1.5708
                // gives -157, so only shapes turned about a quarter turn either way match below.
                int num = (int)(curShape.get_Cells("Angle").ResultIU * 100.0);
                double resultIU = curShape.get_Cells("Height").ResultIU;
                double num5 = curShape.get_Cells("Width").ResultIU;
                // For a quarter-turned shape the drawn width is the Height cell, so the two are
                // swapped for Width and Height; the original values written below stay unswapped.
                if ((num == 0x9d) || (num == -157))
                {
                    this.setNodeWidth(nodeElement, resultIU);
                    this.setNodeHeight(nodeElement, num5);
                }
                else
                {
                    this.setNodeWidth(nodeElement, num5);
                    this.setNodeHeight(nodeElement, resultIU);
                }
                this.setNodeOriginalWidth(nodeElement, num5);
                this.setNodeOriginalHeight(nodeElement, resultIU);
                // The shape kind comes from the master's universal name only when
                // masterNameU_instead_of_shapeName is set and the shape has a master; otherwise it
                // is the shape's own name.
                string nodeShape = null;
                if ((curShape.Master != null) && this.masterNameU_instead_of_shapeName)
                {
                    nodeShape = curShape.Master.NameU;
                }
                else
                {
                    nodeShape = curShape.Name;
                }
                this.setNodeShape(nodeElement, nodeShape);
                this.setNodeUniversalName(nodeElement, curShape.NameU);
                if (curShape.Master != null)
                {
                    this.setNodeMasterName(nodeElement, curShape.Master.NameU);
                }
                this.setNodeToolID(nodeElement, curShape.NameID);
                this.setNodePage(nodeElement, layout.TheActivePage.Name);
                this.setNodeVisioPageId(nodeElement, layout.TheActivePage.ID.ToString());
                // The fill cells hold a colour index, which is converted to int and resolved
                // against the active page by fromVisioToSystemColor.
                this.setNodeFillForeground(nodeElement, this.fromVisioToSystemColor(Convert.ToInt32(curShape.get_Cells("FillForegnd").ResultIU), layout.TheActivePage));
                this.setNodeFillBackground(nodeElement, this.fromVisioToSystemColor(Convert.ToInt32(curShape.get_Cells("FillBkgnd").ResultIU), layout.TheActivePage));
                // Char.Font holds a font ID, looked up in the current document's font collection;
                // font name, style, size and colour are written only if a font is returned.
                Microsoft.Office.Interop.Visio.Font fontFromID = ((Document) layout.TheCurrentDoc).Fonts.get_ItemFromID(Convert.ToInt32(curShape.get_Cells("Char.Font").ResultIU));
                if (fontFromID != null)
                {
                    string fontName = fontFromID.Name;
                    // Char.Size is in inches internally, and times 72 gives points. Example:
                    // 0.1667 in gives 12.0024, stored as the string "12.0024".
                    string fontSize = Convert.ToString((double) (curShape.get_Cells("Char.Size").ResultIU * 72.0));
                    string fontStyle = this.fromVisioToFontStyle(Convert.ToUInt32(curShape.get_Cells("Char.Style").ResultIU));
                    // Char.Color is an index into the colour table of the font's document; its RGB
                    // is packed into an ARGB int and mapped to a name by
                    // Utilities.getKnownColorName.
                    Microsoft.Office.Interop.Visio.Color visioColor = fontFromID.Document.Colors[Convert.ToInt32(curShape.get_Cells("Char.Color").ResultIU)];
                    string knownColorName = Utilities.getKnownColorName(System.Drawing.Color.FromArgb(visioColor.Red, visioColor.Green, visioColor.Blue).ToArgb());
                    this.setNodeFontName(nodeElement, fontName);
                    this.setNodeFontStyle(nodeElement, fontStyle);
                    this.setNodeFontSize(nodeElement, fontSize);
                    this.setNodeFontColor(nodeElement, knownColorName);
                }
                // filterShapeAttributesBasedOnMaster runs after all the base node attributes above
                // have been written.
                if (this._FilterAttributes)
                {
                    this.filterShapeAttributesBasedOnMaster(curShape, nodeElement, layout);
                }
                if (curShape.Master != null)
                {
                    this.setNodeMasterUniqueID(nodeElement, curShape.Master.UniqueID);
                }
                // The stencil lookup needs a master because it is keyed by the master's UniqueID
                // together with the shape name.
                if (this._LookForStencil && (curShape.Master != null))
                {
                    this.setNodeStencilName(nodeElement, this.obtainShapeStencil(curShape.Name, curShape.Master.UniqueID, layout));
                }
                // The counters change only when an export report exists; each shape counts once,
                // as either a container or a plain shape.
                if (this._exportReport != null)
                {
                    if (!IDSheetShapes.IsShapeAContainer(curShape))
                    {
                        this._exportReport.TotalShapes++;
                    }
                    else
                    {
                        this._exportReport.TotalContainers++;
                    }
                }
                if (this._CollectShapeAttributes)
                {
                    // Cleared first so a helper built for an earlier shape is not reused when no
                    // new one is created for this shape.
                    this._AttributesHelper = null;
                    // flag decides whether extended data is written; flag2 selects the per-shape
                    // Attribute path.
                    bool flag = false;
                    string str4 = this.velteviaContext.CurrentVendor.ToLower();
                    bool flag2 = false;
                    // The vendor name is lower-cased before comparing, so "FileNet" or "TIBCO
                    // Studio" match. For these vendors a pool is handled as a process; any other
                    // shape, and every shape of other vendors, takes the Attribute path.
                    if (((str4 == "filenet") || (str4 == "tibco studio")) || (str4 == "tibcostudio"))
                    {
                        if (IDSheetShapes.IsShapeAPool(curShape))
                        {
                            string shapeText = IDSheetShapes.GetShapeText(curShape);
                            // A pool with no text gets the placeholder both as node text and as
                            // the helper's key, overwriting any generated UniqueID text set
                            // earlier.
                            if (shapeText.Length == 0)
                            {
                                shapeText = "(blank_pool)";
                                this.setNodeText(nodeElement, shapeText);
                            }
                            this._AttributesHelper = new AttributesHelper(curShape, AttributeEditType.Process, shapeText);
                            // For pools, export depends only on whether the helper reports a valid
                            // target.
                            flag = this._AttributesHelper.IsShapeTargetValid();
                        }
                        else
                        {
                            flag2 = true;
                        }
                    }
                    else
                    {
                        flag2 = true;
                    }
                    if (flag2)
                    {
                        // The Attribute-type helper is keyed by the active page's ID rather than
                        // by the shape text.
                        this._AttributesHelper = new AttributesHelper(curShape, AttributeEditType.Attribute, layout.TheActivePage.ID.ToString());
                        string targetID = null;
                        string mapID = null;
                        // The mapping lookup must succeed and also yield a target ID; otherwise no
                        // mapped fields are set and flag stays false, so no extended data is
                        // written.
                        if (this._AttributesHelper.GetMapping(curShape, out targetID, out mapID) && (targetID != null))
                        {
                            this._AttributesHelper.TargetID = targetID;
                            this.setNodeMappedId(nodeElement, targetID);
                            XmlNode shapeNode = CreateMenu.Global.DataShapesDoc.GetShapeNode(targetID);
                            this.setNodeMappedName(nodeElement, XmlHelper.getAttributeValue(shapeNode, "name", ""));
                            XmlNode mappingNode = CreateMenu.Global.DataMapping.GetMappingNode(mapID);
                            // Export needs ShouldExport or ShouldApply on the mapping (both
                            // default to false) and a non-empty mapped name; a target absent from
                            // the shapes document yields name "" and so blocks export.
                            flag = ((XmlHelper.getAttributeValue(mappingNode, "ShouldExport", false) || XmlHelper.getAttributeValue(mappingNode, "ShouldApply", false)) && (this.getNodeMappedName(nodeElement).Length > 0));
                            this.setNodeShouldExport(nodeElement, flag);
                            this.setNodeIsReference(nodeElement, XmlHelper.getAttributeValue(mappingNode, "IsReference", false));
                            // The defaults differ: IsActivity is taken as true when the mapping
                            // lacks it, while IsReference and AllowMIMO default to false.
                            this.setNodeIsActivity(nodeElement, XmlHelper.getAttributeValue(mappingNode, "IsActivity", true));
                            this.setNodeIsJoinSplit(nodeElement, XmlHelper.getAttributeValue(shapeNode, "AllowMIMO", false));
                        }
                    }
                    if (flag)
                    {
                        this.populateExtendedData(this._AttributesHelper, nodeElement);
                    }
                }
                // Special master detection and BPMN typing run for every shape, whether or not
                // attributes were collected.
                bool isSpecialMaster = false;
                IDSheetShape_SpecialMaster specialMaster = IDSheetShape_SpecialMaster.None;
                isSpecialMaster = IDSheetShapes.DetectSpecialMaster_and_AddAttributes(curShape, ref specialMaster);
                this.setBPMNTypeAttribute(nodeElement, curShape, expansionFactor, isSpecialMaster, specialMaster);
            }
            catch (VelteviaException exception)
            {
                // Callers only see VelteviaException from this method: an existing one is traced
                // and rethrown, and any other exception is wrapped, processed and thrown.
                exception.TraceError();
                throw exception;
            }
            catch (Exception exception2)
            {
                VelteviaException exception3 = new VelteviaException(exception2);
                exception3.ProcessError();
                throw exception3;
            }
        }

        /// <summary>
        /// Writes the data held by the helper under the node. Which sections are written depends on
        /// the helper's EditType: attribute values and the BPMN name and description always; data
        /// fields for Process, or File with package data fields; original id and formal parameters
        /// for Process; parameters and MSWord custom properties for Attribute.
        /// </summary>
        public void populateExtendedData(AttributesHelper attributesHelper, XmlElement nodeElement)
        {
            try
            {
                // Each row carries DefaultName, ValueIndex, Value and TargetXmlNodeName, plus
                // TypeId, Maximum and Minimum, which are read only for MSWord.
                DataTable shapeValidAttributes = attributesHelper.GetShapeValidAttributes(true);
                string bPMNName = string.Empty;
                string shapeText = string.Empty;
                attributesHelper.GetBPMNDescriptionAttributes(out bPMNName, out shapeText);
                this.setExtendedDataBPMNName(nodeElement, bPMNName);
                this.setExtendedDataBPMNDescription(nodeElement, shapeText);
                foreach (DataRow row3 in shapeValidAttributes.Rows)
                {
                    try
                    {
                        // The element is looked up by name plus its index attribute, with true
                        // passed as the last argument; rows that share a name but differ in
                        // ValueIndex address different elements.
                        XmlElement extendedDataElementByNameAndAttributes = this.getExtendedDataElementByNameAndAttributes(nodeElement, row3["DefaultName"].ToString(), "index", row3["ValueIndex"].ToString(), true);
                        if (extendedDataElementByNameAndAttributes != null)
                        {
                            this.setExtendedDataValue(extendedDataElementByNameAndAttributes, row3["Value"].ToString());
                            this.setExtendedDataXmlTargetNode(extendedDataElementByNameAndAttributes, row3["TargetXmlNodeName"].ToString());
                            this.setExtendedDataValueIndex(extendedDataElementByNameAndAttributes, row3["ValueIndex"].ToString());
                            // This comparison is exact and case-sensitive, unlike the lower-cased
                            // vendor check in collectVisioNodeAtributes.
                            if (this.velteviaContext.CurrentVendor == "MSWord")
                            {
                                this.setExtendedDataTypeId(extendedDataElementByNameAndAttributes, row3["TypeId"].ToString());
                                this.setExtendedDataMax(extendedDataElementByNameAndAttributes, row3["Maximum"].ToString());
                                this.setExtendedDataMin(extendedDataElementByNameAndAttributes, row3["Minimum"].ToString());
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failure in one row is processed and swallowed, so the remaining rows
                        // are still written.
                        VelteviaException exception2 = new VelteviaException(exception);
                        exception2.ProcessError();
                    }
                }
                bool flag = false;
                if (attributesHelper.EditType == AttributeEditType.Process)
                {
                    flag = true;
                }
                else if ((attributesHelper.EditType == AttributeEditType.File) && attributesHelper.VendorHasPackageDataFields())
                {
                    // A File helper gets data fields only if its vendor has package data fields,
                    // and ProcessID is set to "-1" before CreateDSDataFields is called.
                    attributesHelper.ProcessID = "-1";
                    flag = true;
                }
                if (flag)
                {
                    foreach (DataRow row4 in attributesHelper.CreateDSDataFields().Rows)
                    {
                        try
                        {
                            // Fields whose ID already exists under the node are skipped, so
                            // existing entries are neither overwritten nor duplicated.
                            if (!this.hasExtendedDataFieldElementByID(nodeElement, row4["ID"].ToString()))
                            {
                                XmlElement extendedDataFieldElementByID = this.getExtendedDataFieldElementByID(nodeElement, row4["ID"].ToString(), true);
                                if (extendedDataFieldElementByID != null)
                                {
                                    this.setExtendedDataFieldName(extendedDataFieldElementByID, row4["Name"].ToString());
                                    this.setExtendedDataFieldType(extendedDataFieldElementByID, row4["TypeId"].ToString());
                                    // IsArray must hold a boolean; any other value makes the cast
                                    // throw, and the row is skipped through the catch.
                                    this.setExtendedDataFieldIsArray(extendedDataFieldElementByID, (bool) row4["IsArray"]);
                                    this.setExtendedDataFieldDescription(extendedDataFieldElementByID, row4["Description"].ToString());
                                    // A database null initial value is stored as an empty string.
                                    this.setExtendedDataFieldInitialValue(extendedDataFieldElementByID, (row4["InitialValue"] == DBNull.Value) ? string.Empty : row4["InitialValue"].ToString());
                                    this.setExtendedDataFieldMergeType(extendedDataFieldElementByID, row4["MergeType"].ToString());
                                }
                            }
                        }
                        catch (Exception exception3)
                        {
                            VelteviaException exception4 = new VelteviaException(exception3);
                            exception4.ProcessError();
                        }
                    }
                }
                if (attributesHelper.EditType == AttributeEditType.Process)
                {
                    // The original id and formal parameters are written only for Process helpers,
                    // and formal parameters only if the vendor has them.
                    this.setNodeOriginalId(nodeElement, attributesHelper.GetProcessOriginalId());
                    if (attributesHelper.VendorHasFormalParameters())
                    {
                        foreach (DataRow row5 in attributesHelper.CreateDSFormalParameters().Rows)
                        {
                            try
                            {
                                if (!this.hasExtendedFormalParameterByID(nodeElement, row5["ID"].ToString()))
                                {
                                    XmlElement extendedFormalParameterElementByID = this.getExtendedFormalParameterElementByID(nodeElement, row5["ID"].ToString(), true);
                                    if (extendedFormalParameterElementByID != null)
                                    {
                                        this.setExtendedFormalParameterName(extendedFormalParameterElementByID, row5["Name"].ToString());
                                        this.setExtendedFormalParameterType(extendedFormalParameterElementByID, row5["TypeId"].ToString());
                                        this.setExtendedFormalParameterIsArray(extendedFormalParameterElementByID, (bool) row5["IsArray"]);
                                        this.setExtendedFormalParameterDescription(extendedFormalParameterElementByID, row5["Description"].ToString());
                                        this.setExtendedFormalParameterInitialValue(extendedFormalParameterElementByID, (row5["InitialValue"] == DBNull.Value) ? string.Empty : row5["InitialValue"].ToString());
                                    }
                                }
                            }
                            catch (Exception exception5)
                            {
                                VelteviaException exception6 = new VelteviaException(exception5);
                                exception6.ProcessError();
                            }
                        }
                    }
                }
                if (attributesHelper.EditType == AttributeEditType.Attribute)
                {
                    if (attributesHelper.ParameterIsSynchronizedToItsReferences())
                    {
                        // Parameters are synchronized with their references before
                        // CreateDSParameters reads them, so the exported values reflect that
                        // synchronized state.
                        attributesHelper.SynchronizeParametersToTheirRefs();
                    }
                    foreach (DataRow row6 in attributesHelper.CreateDSParameters(true).Rows)
                    {
                        try
                        {
                            // Unlike data fields, parameters are not checked for an existing ID
                            // first; each row's values are written to whatever element the lookup
                            // returns.
                            XmlElement extendedParamElementById = this.getExtendedParamElementById(nodeElement, row6["Id"].ToString(), true);
                            XmlHelper.setAttributeValue(extendedParamElementById, "name", row6["Name"].ToString());
                            this.setExtendedParamType(extendedParamElementById, row6["TypeId"].ToString());
                            this.setExtendedParamIsArray(extendedParamElementById, (bool) row6["IsArray"]);
                            this.setExtendedParamDescription(extendedParamElementById, row6["Description"].ToString());
                            this.setExtendedParamValue(extendedParamElementById, row6["Value"].ToString());
                            this.setExtendedParameterDirection(extendedParamElementById, row6["Direction"].ToString());
                            // Scope is unboxed straight to int, so the column must hold an int, or
                            // the row fails and is skipped.
                            this.setExtendedParamScope(extendedParamElementById, (int) row6["Scope"]);
                            // The refId attribute is added only when the row has a non-empty
                            // reference.
                            if (row6["RefId"].ToString().Length > 0)
                            {
                                XmlHelper.setAttributeValue(extendedParamElementById, "refId", row6["RefId"].ToString());
                            }
                        }
                        catch (Exception exception7)
                        {
                            VelteviaException exception8 = new VelteviaException(exception7);
                            exception8.ProcessError();
                        }
                    }
                }
                // Custom properties are written only for MSWord helpers of the Attribute type.
                if ((this.velteviaContext.CurrentVendor == "MSWord") && (attributesHelper.EditType == AttributeEditType.Attribute))
                {
                    DataTable userDefinedCustomProperties = AttributesHelper.GetUserDefinedCustomProperties(attributesHelper.EditedShape);
                    // Sorting the default view by Name makes the properties be written in
                    // ascending name order, whatever the table order.
                    userDefinedCustomProperties.DefaultView.Sort = "Name ASC";
                    // This loop has no per-row catch, so one failing property ends the whole
                    // method through the outer handler.
                    foreach (DataRowView view in userDefinedCustomProperties.DefaultView)
                    {
                        XmlElement extendedCustomPropElementByID = this.getExtendedCustomPropElementByID(nodeElement, view["Id"].ToString(), true);
                        if (extendedCustomPropElementByID != null)
                        {
                            this.setExtendedCustomPropName(extendedCustomPropElementByID, view["Name"].ToString());
                            this.setExtendedCustomPropType(extendedCustomPropElementByID, view["Type"].ToString());
                            this.setExtendedCustomPropValue(extendedCustomPropElementByID, view["Value"].ToString());
                        }
                    }
                }
            }
            catch (VelteviaException exception9)
            {
                // As in collectVisioNodeAtributes, only VelteviaException escapes: existing ones
                // are traced, others are wrapped and processed first.
                exception9.TraceError();
                throw exception9;
            }
            catch (Exception exception10)
            {
                VelteviaException exception11 = new VelteviaException(exception10);
                exception11.ProcessError();
                throw exception11;
            }
        }

        /// <summary>
        /// Builds edges for the given selection or, when it is null, for every shape on the active
        /// page, then records page connections and attaches each edge to its endpoint nodes.
        /// Linking covers all edges in the process, including those present before this call.
        /// </summary>
        public void getConnections(XmlElement processElement, Layout layout, Selection theSelection)
        {
            try
            {
                if (theSelection != null)
                {
                    foreach (Shape shape in theSelection)
                    {
                        this.addEdge(shape, processElement, layout);
                    }
                }
                else
                {
                    // Visio's Shapes collection is 1-based, so the index runs from 1 through Count
                    // inclusive.
                    for (int i = 1; i <= layout.TheActivePage.Shapes.Count; i++)
                    {
                        Shape curShape = layout.TheActivePage.Shapes[i];
                        this.addEdge(curShape, processElement, layout);
                    }
                }
                this.setPageConnections(processElement, layout.TheActivePage);
                // Linking waits until all edges exist, because addEdge only creates and fills
                // edges without linking them to nodes.
                XmlNodeList edgesList = this.getEdgesList(processElement);
                for (int j = 0; j < edgesList.Count; j++)
                {
                    XmlElement edgeElement = (XmlElement) edgesList[j];
                    this.addNodeEdgeIDs(processElement, edgeElement);
                }
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
                throw exception;
            }
            catch (Exception exception2)
            {
                VelteviaException exception3 = new VelteviaException(exception2);
                exception3.ProcessError();
                throw exception3;
            }
        }

        /// <summary>
        /// Adds a caller-built edge and links it to its endpoint nodes at once; it is the
        /// single-edge counterpart of getConnections.
        /// </summary>
        public void addEdgeElement(XmlElement processElement, XmlElement edgeElement)
        {
            this.addProcessEdge(processElement, edgeElement);
            this.addNodeEdgeIDs(processElement, edgeElement);
        }

        /// <summary>
        /// Adds the edge to the node named by its To id and to the node named by its From id; an
        /// endpoint with no matching node is skipped, while the edge itself stays in the edges
        /// list.
        /// </summary>
        private void addNodeEdgeIDs(XmlElement processElement, XmlElement edgeElement)
        {
            this.getNodeID(edgeElement);
            XmlElement nodeElement = this.getNode(processElement, this.getEdgeToNodeID(edgeElement));
            if (nodeElement != null)
            {
                this.addNodeEdgeElement(nodeElement, edgeElement);
            }
            XmlElement element2 = this.getNode(processElement, this.getEdgeFromNodeID(edgeElement));
            if (element2 != null)
            {
                this.addNodeEdgeElement(element2, edgeElement);
            }
        }

        /// <summary>
        /// A null edge or a null edges container leaves the process unchanged.
        /// </summary>
        public void addProcessEdge(XmlElement processElement, XmlElement edgeElement)
        {
            XmlElement uniqueElement = XmlHelper.getUniqueElement(processElement, "edges", true);
            if ((uniqueElement != null) && (edgeElement != null))
            {
                uniqueElement.AppendChild(edgeElement);
            }
        }

        /// <summary>
        /// Only 1-D shapes (connectors) become edges. A shape already recorded with the same Visio
        /// ID and page name is skipped, so processing the same connector twice still yields one
        /// edge.
        /// </summary>
        private void addEdge(Shape curShape, XmlElement processElement, Layout layout)
        {
            try
            {
                Shape shape = curShape;
                if (curShape.OneD != 0)
                {
                    bool flag = true;
                    if (flag)
                    {
                        bool flag2 = false;
                        XmlNodeList edgesList = this.getEdgesList(processElement);
                        for (int i = 0; i < edgesList.Count; i++)
                        {
                            XmlElement edgeElement = (XmlElement) edgesList[i];
                            // The match needs both the Visio ID and the page name, since shape IDs
                            // are unique only within one page.
                            if (this.getNodeVisioId(edgeElement).Equals(shape.ID) && this.getNodePage(edgeElement).Equals(layout.TheActivePage.Name))
                            {
                                flag2 = true;
                                break;
                            }
                        }
                        if (!flag2)
                        {
                            // The edge is appended before its attributes are collected, so if
                            // collection throws, the partly filled edge remains in the process.
                            XmlElement edgeElement = this.createEdge();
                            this.addProcessEdge(processElement, edgeElement);
                            this.collectVisioEdgeAttributes(edgeElement, shape, layout);
                        }
                    }
                }
            }
            catch (VelteviaException exception)
            {
                // Only VelteviaException leaves this method; other exceptions are wrapped and
                // processed before being thrown.
                exception.TraceError();
                throw exception;
            }
            catch (Exception exception2)
            {
                VelteviaException exception3 = new VelteviaException(exception2);
                exception3.ProcessError();
                throw exception3;
            }
        }
    }
}
