/*
 * Rebuilds the form's shape-mapping table and its XML shape map from stencil data, prints or
 * previews a text report of that map, and handles the shape colour picker. The two reload methods
 * reset or keep the current "shapes" DataTable and XML document, depending on the merge flag. Each
 * new shape gets a DataRow and a matching Shape XmlElement with the same attributes. Known
 * connector, information, pool and lane shapes are pointed at predefined targets, and all other
 * shapes fall back to an unexported null target. The report reads only the XML map, and the colour
 * handlers share the label's BackColor and the stored custom-colour array.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Xml;
using System.Windows.Forms;
using System.Data.OleDb;


using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Structure;
using TelveBex.Engine.Context;

namespace TelveBex.MappingUI
{
	public partial class frmTransformsn : System.Windows.Forms.Form
	{
        /// <summary>
        /// Adds one row and one XML Shape node for each distinct shape name in a stencil-to-shapes
        /// Hashtable, clears everything first unless merge is true, then reselects the first row
        /// and refills the edit controls.
        /// </summary>
        private void reloadGrid(Hashtable stencils, bool merge)
        {
            DataTable shpDT       = this.dataSet.Tables["shapes"];
            // Holds every shape name already present or added in this call, so that a name seen
            // again, in the table or in a later stencil, is skipped rather than duplicated.
            SortedList names      = new SortedList();
            string     currentKey;
            XmlElement shpNode;
           
            // A non-merge reload discards the XML document, the shape rows, text rows when text
            // mapping is enabled, and pass-through mappings when attribute mapping is on.
            if (!merge)
            {
                this.loadEmptyXMLDocument();

                shpDT.Clear();

                if(this.VendorContext.EnableTextMapping)
                {
                    DataTable txtDT = this.dataSet.Tables["texts"];
                    txtDT.Clear();
                    txtDT.AcceptChanges();
                }

                // Commits the cleared table so it carries no pending row changes before the new
                // rows are added.
                shpDT.AcceptChanges();	

                if(this.GuiContext.AttrMapping)
                {
                    this.ClearPassThroughMapping();
                }
            }
            else
            {
                // When merging, the existing rows are kept and their VisioName values seed the
                // name set, so only shapes not already mapped get new rows.
                for(int i=0; i < shpDT.Rows.Count; i++) 
                {
                    DataRow row = shpDT.Rows[i];
                    currentKey = row["VisioName"].ToString();
                    
                    if(!names.ContainsKey(currentKey))
                    {
                        names.Add(currentKey,currentKey);
                    }
                }
            }

            try
            {
                Hashtable shapeNames;
                DataRow   datRow;
                
                bool   validShp = true;
                
                // Each stencil key maps to a Hashtable of shape name to shape data; a value that
                // is not a Hashtable is skipped without error.
                foreach(object stencil in stencils.Keys)
                {   
                    shapeNames = stencils[stencil] as Hashtable;
                    if(shapeNames != null)
                    {
                        foreach(object shapeName in shapeNames.Keys)
                        {  
                            // Resets the fallback flag for each shape; it stays true only if no
                            // predefined target is assigned below.
                            validShp = true;

                            MasterShapeData master = null;
                            currentKey = shapeName.ToString();

                            // The shape value may be null or some other type; in both cases master
                            // stays null and the pool and lane branches are not tried.
                            if(shapeNames[shapeName] != null)
                            {
                                master = shapeNames[shapeName] as MasterShapeData;
                            }

                            // Hashtable key order is not defined, so if two stencils both contain
                            // "Box", only whichever stencil is enumerated first gets the row, and
                            // its name fills the Stencil column.
                            if(!names.ContainsKey(currentKey))
                            {
                                names.Add(currentKey,currentKey);

                                shpNode = this.xmlDocument.CreateElement("Shape");

                                datRow = shpDT.NewRow();
                                // The same generated id goes on the row and on the node, which
                                // links each grid row to its XML element.
                                string mappingId = this.GenerateMappingID();
                                datRow["id"] = mappingId;
                                XmlHelper.setAttributeValue(shpNode,"id",mappingId);

                                datRow["VisioName"] = currentKey;
                                XmlHelper.setAttributeValue(shpNode,"VisioName",currentKey);

                                datRow["Stencil"] = stencil.ToString();
                                XmlHelper.setAttributeValue(shpNode,"Stencil",stencil.ToString());
                                
                                // The row stores 0 for no colour, while the XML attribute is left
                                // as an empty string.
                                datRow["ShapeColor"] = 0;
                                XmlHelper.setAttributeValue(shpNode,"ShapeColor","");

                                datRow["RegEx"] = "";
                                XmlHelper.setAttributeValue(shpNode,"RegEx","");
                                
                                // The row keeps one combined Font column, while the XML node keeps
                                // four separate font attributes, all empty for a new shape.
                                datRow["Font"]= "";
                                XmlHelper.setAttributeValue(shpNode,"FontName","");
                                XmlHelper.setAttributeValue(shpNode,"FontStyle","");
                                XmlHelper.setAttributeValue(shpNode,"FontSize","");
                                XmlHelper.setAttributeValue(shpNode,"FontColor","");

                                // A general connector is mapped to the configured connector target
                                // and exported, but only when a connector shape id is configured;
                                // otherwise it falls through to the fallback.
                                if(string.Compare(currentKey,VisioGeneralConnector)==0)
                                {
                                    if(this.VendorContext.GeneralConnectorShapeId.Length > 0)
                                    {
                                        validShp = false;
                                        datRow["ShouldExport"] = true;
                                        XmlHelper.setAttributeValue(shpNode,"ShouldExport",true);
                                        XmlHelper.setAttributeValue(shpNode,"TargetShapeID",this.VendorContext.GeneralConnectorShapeId);

                                        datRow["ShapeID"] = this.VendorContext.GeneralConnectorShapeId;
                                        datRow["TargetName"] = this._dataShapes.GetShapeName(this.VendorContext.GeneralConnectorShapeId,"1033");
                                        datRow["TargetTranslation"] = this._dataShapes.GetShapeName(this.VendorContext.GeneralConnectorShapeId,this._dataShapes.ShapeLangID);
                                    }
                                }
                                else if(string.Compare(currentKey,VisioGeneralShape)==0)
                                {
                                    // A general shape is mapped to the information targets and not
                                    // exported. If both ids are set, the process-information block
                                    // runs second and overwrites ShapeID, TargetName and
                                    // TargetTranslation, so the process id wins.
                                    if(this.VendorContext.FileInformationID.Length > 0)
                                    {
                                        validShp = false;
                                        datRow["ShouldExport"] = false;
                                        XmlHelper.setAttributeValue(shpNode,"ShouldExport",false);
                                        XmlHelper.setAttributeValue(shpNode,"TargetShapeID",this.VendorContext.FileInformationID);

                                        datRow["ShapeID"] = this.VendorContext.FileInformationID;
                                        datRow["TargetName"] = this._dataShapes.GetShapeName(this.VendorContext.FileInformationID,"1033");
                                        datRow["TargetTranslation"] = this._dataShapes.GetShapeName(this.VendorContext.FileInformationID,this._dataShapes.ShapeLangID);
                                    }
                                    // Runs even when the file-information block already ran; see
                                    // the note above on which id ends up stored.
                                    if(this.VendorContext.ProcessInformationID.Length > 0)
                                    {
                                        validShp = false;
                                        datRow["ShouldExport"] = false;
                                        XmlHelper.setAttributeValue(shpNode,"ShouldExport",false);
                                        XmlHelper.setAttributeValue(shpNode,"TargetShapeID",this.VendorContext.ProcessInformationID);

                                        datRow["ShapeID"] = this.VendorContext.ProcessInformationID;
                                        datRow["TargetName"] = this._dataShapes.GetShapeName(this.VendorContext.ProcessInformationID,"1033");
                                        datRow["TargetTranslation"] = this._dataShapes.GetShapeName(this.VendorContext.ProcessInformationID,this._dataShapes.ShapeLangID);
                                    }
                                }
                                else if(master != null)
                                {
                                    // Category 1 is treated as a pool, so the shape is exported
                                    // and marked predefined, but only when the pool id is set and
                                    // the shape data has a node for it.
                                    if(master.MainCategory ==1)
                                    {
                                       // All three checks must pass; an empty id, or an id with no
                                       // shape node, leaves the flag true and the shape gets the
                                       // fallback target.
                                       if(Constants.POOL_ID != null && Constants.POOL_ID.Length > 0 && this._dataShapes.GetShapeNode(Constants.POOL_ID) != null)
                                       {
                                           validShp = false;
                                           datRow["ShouldExport"] = true;
                                           XmlHelper.setAttributeValue(shpNode,"predefined", true); 
                                           datRow["predefined"] = true;
                                           XmlHelper.setAttributeValue(shpNode,"ShouldExport",true);
                                           datRow["TargetName"] = this._dataShapes.GetShapeName(Constants.POOL_ID,"1033");
                                           datRow["TargetTranslation"] = this._dataShapes.GetShapeName(Constants.POOL_ID,this._dataShapes.ShapeLangID);
                                           
                                           XmlHelper.setAttributeValue(shpNode,"TargetShapeID",Constants.POOL_ID);
                                           datRow["ShapeID"] = Constants.POOL_ID;
                                       }
                                    }
                                    else if(master.MainCategory ==2)
                                    {
                                        // Category 2 is treated as a lane, with the same three
                                        // checks against the lane id; any other category gets the
                                        // fallback target.
                                        if(Constants.LANE_ID != null && Constants.LANE_ID.Length > 0 && this._dataShapes.GetShapeNode(Constants.LANE_ID) != null)
                                        {
                                            validShp = false;
                                            datRow["predefined"] = true;
                                            XmlHelper.setAttributeValue(shpNode,"predefined",true);
                                            datRow["ShouldExport"] = true;
                                            XmlHelper.setAttributeValue(shpNode,"ShouldExport",true);
                                            datRow["TargetName"] = this._dataShapes.GetShapeName(Constants.LANE_ID,"1033");
                                            datRow["TargetTranslation"] = this._dataShapes.GetShapeName(Constants.LANE_ID,this._dataShapes.ShapeLangID);

                                            XmlHelper.setAttributeValue(shpNode,"TargetShapeID",Constants.LANE_ID);
                                            datRow["ShapeID"] = Constants.LANE_ID;
                                        }
                                    }
                                }
                                // No predefined target applied, so the shape is not exported,
                                // shows NullShape as its name and translation, and gets ShapeID
                                // "0" with an empty TargetShapeID.
                                if(validShp)
                                {
                                    datRow["ShouldExport"] = false;
                                    XmlHelper.setAttributeValue(shpNode,"ShouldExport",false);
                                    datRow["TargetName"] = frmTransformsn.NullShape;
                                    datRow["TargetTranslation"] = frmTransformsn.NullShape;
                                    XmlHelper.setAttributeValue(shpNode,"TargetShapeID","");
                                    datRow["ShapeID"] = "0";
                                }
                                	
                                // Every new shape starts with the join/split, reference,
                                // output-default and input-default flags all false, on both the
                                // row and the node.
                                datRow["IsJoinSplit"] = false;
                                XmlHelper.setAttributeValue(shpNode,"IsJoinSplit",false);
                                 
                                datRow["IsReference"] = false;
                                XmlHelper.setAttributeValue(shpNode,"IsReference",false);
                                
                                datRow["OutputDefault"] = false;
                                XmlHelper.setAttributeValue(shpNode,"OutputDefault",false);
                                
                                datRow["InputVisioDefualt"] = false;
                                XmlHelper.setAttributeValue(shpNode,"InputVisioDefualt",false);
                               
                                // The row and the node are appended together, so the table and the
                                // XML map gain their entries in the same order.
                                shpDT.Rows.Add(datRow);
                                this.NShapeMap.AppendChild(shpNode);
                            }
                        }
                    }
                }

                // Runs after all stencil shapes are added, first adding the predefined nodes and
                // then checking the target shapes of both the XML map and the table.
                this.addPredefinedNodesToNewDocument("shapes",this.NShapeMap);
                this.CheckInvalidTargetShapes(this.NShapeMap,this.dataSet.Tables["shapes"]);
                
                // The first row becomes the edited shape; with no rows the index is -1, and that
                // value is used both for the id lookup and for filling the controls.
                if(shpDT.Rows.Count > 0)
                {
                    _ShapeEditedIndex = 0;
                }
                else
                {
                    _ShapeEditedIndex = -1;
                }
                
                currentShapeMappingID   = getShapeMappingIdByIndex(_ShapeEditedIndex);
                fillShapeControls(EditType);
            }
            catch(VelteviaException be)
            {
                // An already wrapped exception is traced and rethrown to the caller without being
                // wrapped again.
                be.TraceError();
                throw be;
            }
            catch(Exception ex)
            {
                // Any other exception is wrapped, processed once here, then rethrown as the
                // wrapped type.
                VelteviaException be = new VelteviaException(ex);
                be.ProcessError();
                throw be;
            }

        }

        /// <summary>
        /// Applies a SortedList of MappingShape entries to the table and XML map. New shapes get
        /// full rows and nodes, much as in reloadGrid but with colour and font taken from the
        /// entry. Changed shapes only get their stencil updated.
        /// </summary>
        private void reloadMappingGrid(SortedList stencils, bool merge)
        {
            DataTable shpDT       = this.dataSet.Tables["shapes"];
            
            try
            {
                // Same reset as reloadGrid when not merging; when merging, rows are kept, but no
                // name check is made here, so duplicate handling is left to whoever built the
                // list.
                if(!merge)
                {
                    this.loadEmptyXMLDocument();

                    shpDT.Clear();

                    if(this.VendorContext.EnableTextMapping)
                    {
                        DataTable txtDT = this.dataSet.Tables["texts"]; 
                        txtDT.Clear();
                        txtDT.AcceptChanges();
                    }

                    shpDT.AcceptChanges();

                    if(this.GuiContext.AttrMapping)
                    {
                        this.ClearPassThroughMapping();
                    }
                }

                // A SortedList enumerates in key order, so new rows are appended in sorted key
                // order, not in insertion order.
                IEnumerator keys = stencils.GetEnumerator();
                
                bool validShp = true;
                
                while(keys.MoveNext())
                {   
                    validShp = true;
                    DictionaryEntry     de            = (DictionaryEntry)keys.Current;
                    // Each value must be a MappingShape; any other value throws an
                    // InvalidCastException, which the generic catch below wraps and rethrows.
                    MappingShape        MapShape      = (MappingShape)de.Value;
                   
                    // Only the New and Changed states have effects; entries in any other state are
                    // ignored.
                    if(MapShape.State == MappingState.New)
                    {
                        XmlElement shpNode = this.xmlDocument.CreateElement("Shape");
                        DataRow   datRow   = shpDT.NewRow();
                        string mappingId = this.GenerateMappingID();
                        datRow["id"] = mappingId;
                        XmlHelper.setAttributeValue(shpNode,"id",mappingId);
                        
                        datRow["VisioName"] = MapShape.ShapeName;
                        XmlHelper.setAttributeValue(shpNode,"VisioName",MapShape.ShapeName);
                     
                        XmlHelper.setAttributeValue(shpNode,"Stencil",MapShape.StencilName);
                        datRow["Stencil"] = MapShape.StencilName;
                        
                        // Color.Empty is stored as 0; any other colour is stored as its ARGB int,
                        // so opaque red becomes unchecked((int)0xFFFF0000) in both the row and the
                        // attribute.
                        datRow["ShapeColor"] = MapShape.ShapeColor.Equals(Color.Empty)?0:MapShape.ShapeColor.ToArgb();
                        XmlHelper.setAttributeValue(shpNode,"ShapeColor",MapShape.ShapeColor.Equals(Color.Empty)?0:MapShape.ShapeColor.ToArgb());
                        
                        datRow["RegEx"] = "";
                        XmlHelper.setAttributeValue(shpNode,"RegEx","");
                        
                        // An empty font name leaves the Font column empty, even if style, size or
                        // colour are set; the four XML font attributes are written unchanged
                        // either way.
                        if( MapShape.FontName=="")
                        {
                            datRow["Font"] = "";
                        }
                        else
                        {
                            // FontColFormat gets the font name, style, size and colour as format
                            // arguments 0 to 3, in that order.
                            datRow["Font"] = String.Format(this.FontColFormat,MapShape.FontName,MapShape.FontStyle,MapShape.FontSize,MapShape.FontColor);
                        }

                        XmlHelper.setAttributeValue(shpNode, "FontName",  MapShape.FontName);
                        XmlHelper.setAttributeValue(shpNode, "FontStyle", MapShape.FontStyle);
                        XmlHelper.setAttributeValue(shpNode, "FontSize",  MapShape.FontSize);
                        XmlHelper.setAttributeValue(shpNode, "FontColor", MapShape.FontColor);
                      
                        // Same connector rule as reloadGrid: exported and pointed at the
                        // configured connector id, but only when that id is set.
                        if(string.Compare(MapShape.ShapeName,VisioGeneralConnector)==0)
                        {
                            if(this.VendorContext.GeneralConnectorShapeId.Length >0)
                            {
                                validShp = false;
                                datRow["ShouldExport"] = true;
                                XmlHelper.setAttributeValue(shpNode,"ShouldExport",true);
                                XmlHelper.setAttributeValue(shpNode,"TargetShapeID",this.VendorContext.GeneralConnectorShapeId);

                                datRow["ShapeID"] = this.VendorContext.GeneralConnectorShapeId;
                                datRow["TargetName"] = this._dataShapes.GetShapeName(this.VendorContext.GeneralConnectorShapeId,"1033");
                                datRow["TargetTranslation"] = this._dataShapes.GetShapeName(this.VendorContext.GeneralConnectorShapeId,this._dataShapes.ShapeLangID);
                            }
                        }
                        else if(string.Compare(MapShape.ShapeName,VisioGeneralShape)==0) //info shapes
                        {
                            // Same information-shape rule as reloadGrid; when both ids are set,
                            // the process-information values written second are the ones kept.
                            if(this.VendorContext.FileInformationID.Length >0)
                            {
                                validShp = false;
                                datRow["ShouldExport"] = false;
                                XmlHelper.setAttributeValue(shpNode,"ShouldExport",false);
                                XmlHelper.setAttributeValue(shpNode,"TargetShapeID",this.VendorContext.FileInformationID);

                                datRow["ShapeID"] = this.VendorContext.FileInformationID;
                                datRow["TargetName"] = this._dataShapes.GetShapeName(this.VendorContext.FileInformationID,"1033");
                                datRow["TargetTranslation"] = this._dataShapes.GetShapeName(this.VendorContext.FileInformationID,this._dataShapes.ShapeLangID);
                            }
                            // Overwrites ShapeID, TargetName and TargetTranslation from the
                            // file-information block when both ids are configured.
                            if(this.VendorContext.ProcessInformationID.Length >0)
                            {
                                validShp = false;
                                datRow["ShouldExport"] = false;
                                XmlHelper.setAttributeValue(shpNode,"ShouldExport",false);
                                XmlHelper.setAttributeValue(shpNode,"TargetShapeID",this.VendorContext.ProcessInformationID);

                                datRow["ShapeID"] = this.VendorContext.ProcessInformationID;
                                datRow["TargetName"] = this._dataShapes.GetShapeName(this.VendorContext.ProcessInformationID,"1033");
                                datRow["TargetTranslation"] = this._dataShapes.GetShapeName(this.VendorContext.ProcessInformationID,this._dataShapes.ShapeLangID);
                            }
                        }
                        else if(MapShape.MasterShapeData != null)
                        {
                            // Pool mapping needs a set pool id that resolves to a shape node;
                            // otherwise the shape falls back to the null target.
                            if(MapShape.MasterShapeData.MainCategory == 1) //pool
                            {
                                if(Constants.POOL_ID != null && Constants.POOL_ID.Length > 0 && this._dataShapes.GetShapeNode(Constants.POOL_ID) != null)
                                {
                                    validShp = false;
                                    datRow["ShouldExport"] = true;
                                    datRow["predefined"] = true;
                                    XmlHelper.setAttributeValue(shpNode,"ShouldExport",true);
                                    XmlHelper.setAttributeValue(shpNode,"predefined",true);
                                    datRow["TargetName"] = this._dataShapes.GetShapeName(Constants.POOL_ID,"1033");
                                    datRow["TargetTranslation"] = this._dataShapes.GetShapeName(Constants.POOL_ID,this._dataShapes.ShapeLangID);

                                    XmlHelper.setAttributeValue(shpNode,"TargetShapeID",Constants.POOL_ID);
                                    datRow["ShapeID"] = Constants.POOL_ID;
                                }
                            }
                            else if(MapShape.MasterShapeData.MainCategory == 2) //lane
                            {
                                // Lane mapping needs a set lane id that resolves to a shape node,
                                // just as the pool branch does.
                                if(Constants.LANE_ID != null && Constants.LANE_ID.Length > 0 && this._dataShapes.GetShapeNode(Constants.LANE_ID) != null)
                                {
                                    validShp = false;
                                    datRow["ShouldExport"] = true;
                                    datRow["predefined"] = true;
                                    XmlHelper.setAttributeValue(shpNode,"ShouldExport",true);
                                    XmlHelper.setAttributeValue(shpNode,"predefined",true);
                                    datRow["TargetName"] = this._dataShapes.GetShapeName(Constants.LANE_ID,"1033");
                                    datRow["TargetTranslation"] = this._dataShapes.GetShapeName(Constants.LANE_ID,this._dataShapes.ShapeLangID);
                                    
                                    XmlHelper.setAttributeValue(shpNode,"TargetShapeID",Constants.LANE_ID);
                                    datRow["ShapeID"] = Constants.LANE_ID;
                                }
                            }
                        }

                        // Fallback for shapes with no predefined target: not exported, NullShape
                        // name, ShapeID "0", empty TargetShapeID.
                        if(validShp)
                        {
                            datRow["ShouldExport"] = false;
                            datRow["TargetName"] = frmTransformsn.NullShape;
                            datRow["TargetTranslation"] = frmTransformsn.NullShape;
                            datRow["ShapeID"] = "0";
                            XmlHelper.setAttributeValue(shpNode,"ShouldExport",false);
                            XmlHelper.setAttributeValue(shpNode,"TargetShapeID","");
                        }
                        	
                        // All four behaviour flags start false for a new shape, on both row and
                        // node.
                        datRow["IsJoinSplit"] = false;
                        XmlHelper.setAttributeValue(shpNode,"IsJoinSplit",false);

                        datRow["IsReference"] = false;
                        XmlHelper.setAttributeValue(shpNode,"IsReference",false);

                        datRow["OutputDefault"] = false;
                        XmlHelper.setAttributeValue(shpNode,"OutputDefault",false);

                        datRow["InputVisioDefualt"] = false;
                        XmlHelper.setAttributeValue(shpNode,"InputVisioDefualt",false);
                        
                        // The row and node are added together, so the grid and the XML map gain
                        // their entries in the same order.
                        shpDT.Rows.Add(datRow);

                        this.NShapeMap.AppendChild(shpNode);
                    }
                    else if(MapShape.State == MappingState.Changed)
                    {
                        // For a changed entry, ShapeId is parsed as a position and used to index
                        // both the XML child nodes and the table rows, so the two must be in the
                        // same order. A non-numeric id throws a FormatException, which is wrapped
                        // below.
                        int idx = int.Parse(MapShape.ShapeId);
                        XmlNode node = this.NShapeMap.ChildNodes[idx];
                        shpDT.Rows[idx]["Stencil"] = MapShape.StencilName;
                        XmlHelper.setAttributeValue(node, "Stencil", MapShape.StencilName);
                  
                    }
                }

                // Predefined nodes are added after the list is applied, then the target shapes are
                // checked against both the map and the table.
                this.addPredefinedNodesToNewDocument("shapes",this.NShapeMap);

                CheckInvalidTargetShapes(NShapeMap,shpDT);

                // The selection depends on the number of list entries, not on the number of table
                // rows; an empty list gives -1.
                if(stencils.Count > 0)
                {
                    _ShapeEditedIndex = 0;
          
                }
                else
                {
                    _ShapeEditedIndex = -1;
                }
                
                currentShapeMappingID   = getShapeMappingIdByIndex(_ShapeEditedIndex);
                fillShapeControls(EditType);
            }
            catch(VelteviaException be)
            {
                // A wrapped exception is traced and rethrown without being wrapped again.
                be.TraceError();
                throw be;
            }
            catch(Exception ex)
            {
                // Any other exception is wrapped, processed, and rethrown as the wrapped type.
                VelteviaException be = new VelteviaException(ex);
                be.ProcessError();
                throw be;
            }
        }

        /// <summary>
        /// Builds one fixed-width text line for each Shape node in the XML map, then prints it or
        /// opens a print preview with the report settings below.
        /// </summary>
        private void GenerateReport(bool preview) 
        {
            try
            {
                StringBuilder data = new StringBuilder();
                // Column widths are 20, 15, 5, 5, 5, 20 and 5, which sum to 75 and fit within the
                // 80-character line width used for output.
                string header = Utilities.makeWidthRight("Visio Name",20) +
                    Utilities.makeWidthRight("Engine Shape Name",15) +
                    Utilities.makeWidthRight("Exp",5) + 
                    Utilities.makeWidthRight("Act",5) +
                    Utilities.makeWidthRight("Ref",5) + 
                    Utilities.makeWidthRight("Font",20) + 
                    Utilities.makeWidthRight("Color",5);
                string subHeading = "";
                    
                // Only direct Shape children of the map are listed, in document order; rows in the
                // DataTable that have no node do not appear.
                XmlNodeList list = this.NShapeMap.SelectNodes("./Shape");
                for(int i = 0; i < list.Count; i++) 
                {
                    XmlNode n= list.Item(i);
                    
                    
                    // Joins name, size and style with commas. "Arial", "10", "Bold" gives
                    // "Arial,10,Bold"; "Arial" with an empty size and style gives "Arial,,"; all
                    // three empty give "".
                    string font = "";
                    font += XmlHelper.getAttributeValue(n,"FontName","");
                    if(font.Length>0)
                    {
                        font+=",";
                    }
                    font += XmlHelper.getAttributeValue(n,"FontSize","");
                    if(font.Length>0)
                    {
                        font+=",";
                    }
                    font += XmlHelper.getAttributeValue(n,"FontStyle","");

                    // The colour is printed exactly as the attribute stores it, so it shows an
                    // ARGB integer, 0, or nothing, depending on which reload wrote the node.
                    string col = XmlHelper.getAttributeValue(n,"ShapeColor","");

                    // Each flag column prints a space and then "+" when the attribute is true or
                    // "-" when it is false or missing.
                    data.Append( Utilities.makeWidthRight(XmlHelper.getAttributeValue(n,"VisioName",""),20) +
                        Utilities.makeWidthRight(XmlHelper.getAttributeValue(n,"TargetName",""),15) +
                        Utilities.makeWidthRight(" " + (XmlHelper.getAttributeValue(n,"ShouldExport",false)?"+":"-"),5) + 
                        Utilities.makeWidthRight(" " + (XmlHelper.getAttributeValue(n,"IsReference",false)?"+":"-"),5) +
                        Utilities.makeWidthRight(" " + (XmlHelper.getAttributeValue(n,"OutputDefault",false)?"+":"-"),5) +
                        Utilities.makeWidthRight(font,20) + 
                        Utilities.makeWidthRight(col,5) + Environment.NewLine);
                }

                // The report uses a boxed layout with one-inch margins on all sides and a
                // bold-italic title at size 14.
                CPrintReportString.CPrintReportString pr = new CPrintReportString.CPrintReportString();
                pr.TitleFontSize = 14;
                pr.TitleFontStyle = CPrintReportString.TitleStyle.BoldItalic;
                pr.DrawBox = true;
                pr.LeftMarginExtender = CPrintReportString.MarginExtender.OneInch;
                pr.RightMarginExtender = CPrintReportString.MarginExtender.OneInch;
                pr.TopMarginExtender = CPrintReportString.MarginExtender.OneInch;
                pr.BottomMarginExtender = CPrintReportString.MarginExtender.OneInch;

                // The mapping file name is shortened to 32 characters, and the date line uses the
                // current local time in the default string format.
                pr.SubTitle2 = "Mapping file: " + Utilities.shortenFileName(this.transformsXMLFile,32);
                pr.SubTitle3 = "Date: " + System.DateTime.Now.ToString();
                pr.SubTitle4 = "";
                string title = "Veltevia Mapping";
                string position = "";

                // output
                if(preview) 
                {
                    // Preview and print differ only in the PrintPreview argument; header, title
                    // and data are the same for both.
                    pr.PrintOrPreview(CPrintReportString.CharsPerLine.CPL80, data.ToString(), title, position, CPrintReportString.PrintPreview.Preview, CPrintReportString.PrintOrientation.Portrait, header, subHeading);
                } 
                else 
                {
                    pr.PrintOrPreview(CPrintReportString.CharsPerLine.CPL80, data.ToString(), title, position, CPrintReportString.PrintPreview.Print, CPrintReportString.PrintOrientation.Portrait, header, subHeading);
                }
            }
            catch(VelteviaException be)
            {
                // Errors are logged or processed here and not rethrown, so a failed report does
                // not pass an exception up to the menu or button that started it.
                be.TraceError();
            }
            catch(Exception ex)
            {
                // Unknown errors are wrapped with a localized error string and the mapping window
                // title before they are processed.
                VelteviaException be = new VelteviaException(ex, GUILanguage.Instance.GetErrorString(6), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
                be.ProcessError();
            }
        }

        /// <summary>
        /// Opens the colour picker; any error is handled here so the click event never throws.
        /// </summary>
        private void btnChooseColor_Click(object sender, System.EventArgs e)
        {
            try
            {
                ChooseColor();
            }
            catch(VelteviaException be)
            {
                be.TraceError();
            }
            catch(Exception ex)
            {
                VelteviaException be = new VelteviaException(ex);
                be.ProcessError();
            }
        }

        /// <summary>
        /// Shows a ColorDialog, and when the user accepts, puts the chosen colour on lblColor,
        /// marks the shape mapping as changed, and stores the dialog's custom colours.
        /// </summary>
        private void ChooseColor()
        {
            try
            {
                ColorDialog colordlg = new ColorDialog();
                colordlg.AllowFullOpen = true;
                // SystemColors.Control on the label means no colour is set. In that case the
                // dialog opens with its default colour and without the stored custom colours.
                if (!this.lblColor.BackColor.Equals(System.Drawing.SystemColors.Control))
                {
                    colordlg.Color = this.lblColor.BackColor;
                    colordlg.CustomColors = this.GetCustomShapeColors();
                }
                   
                // Cancelling leaves the label, the change flag and the custom colours as they
                // were.
                if(colordlg.ShowDialog() == DialogResult.OK)
                {
                    lblColor.BackColor = colordlg.Color;
                    // Only an accepted choice marks the shape mapping as changed, even if the same
                    // colour was picked again.
                    _Shapehasmapchanges = true;
                    this.SetCustomShapeColors(colordlg.CustomColors);
                }
            }
            catch(VelteviaException be)
            {
                be.TraceError();
                // Rethrown to the click handlers, which trace it again in their VelteviaException
                // catch.
                throw be;
            }
            catch(Exception ex)
            {
                VelteviaException be = new VelteviaException(ex);
                be.ProcessError();
                // The wrapped exception is processed here, and the caller's catch then traces it
                // as well.
                throw be;
            }
        }

        private int[] GetCustomShapeColors()
        {
            // Returns the stored array itself, which is null until a colour has first been
            // accepted.
            return this._CustomColors;
        }

        private void SetCustomShapeColors(int[] custColors)
        {
            // Stores the array the dialog returned, so the next picker with a colour set opens
            // with these custom colours.
            this._CustomColors = custColors;
        }

        /// <summary>
        /// Clicking the colour label opens the same picker as the button, with the same error
        /// handling.
        /// </summary>
        private void lblColor_Click(object sender, System.EventArgs e)
        {
            try
            {
                ChooseColor();
            }
            catch(VelteviaException be)
            {
                be.TraceError();
            }
            catch(Exception ex)
            {
                VelteviaException be = new VelteviaException(ex);
                be.ProcessError();
            }

        }

        private void btnEraseColor_Click(object sender, System.EventArgs e)
        {
            // Resetting to SystemColors.Control is the no-colour state that ChooseColor checks
            // for, and it also counts as a mapping change.
            this.lblColor.BackColor = SystemColors.Control;
            this._Shapehasmapchanges = true;
        }
	}
}
