/*
 * Fills the shape and text mapping grids of this form from XML mapping elements and keeps the XML
 * and the DataSet rows in step while doing so. readHelperTransformsXMLToGrid turns each Shape
 * child into a row of the named table. While it does this it writes generated ids back into the
 * XML and clears target shape ids that the target combo's table does not contain. That table comes
 * from comboTargetShape's data source, so CreateTargetShapeDataSource has to run before any row
 * with a target shape id is read. An empty shape map gets connector and general shape entries from
 * addPredefinedNodesToNewDocument, the source combo collects VisioName values from the map and
 * from the shape picker dialog, and SaveShape checks an edit before storing it.
 */
using System;
using System.Data;
using System.Xml;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using TelveBex.Engine;
using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.CustomControls;
using TelveBex.Utility;

namespace TelveBex.MappingUI
{
	public partial class frmTransformsn : System.Windows.Forms.Form
	{
		/// <summary>
		/// Rebuilds the named table from the direct Shape children of rootnode and binds grid to it
		/// again. Returns false after reporting an error and true otherwise. The grid is bound
		/// again only near the end, so a failure part way through leaves it unbound.
		/// </summary>
		private bool readHelperTransformsXMLToGrid(DataGrid grid, string tablename, XmlElement rootnode)
		{
            DataTable table;
            DataRow row;
            XmlNodeList rownodes;
            DataView shapeNames;
            int index;
            XmlNode rownode;
            IEnumerator enumeratorcolumns;
            DataColumn column;
            string ShapeID, TargetShapeID, TargetShapeName, TargetShapeTranslation;

			try
			{
				table = dataSet.Tables[tablename];
				// Detaches the grid before Rows.Clear so it stays unbound while the table is
				// emptied and refilled.
				grid.SetDataBinding(null, null);
				table.Rows.Clear();
                rownodes = rootnode.SelectNodes("./Shape");
                // Known target shapes come from the sorted view BindShapeCombo set on
                // comboTargetShape. If the data source is not a DataView, shapeNames is null and
                // the first row with a nonzero TargetShapeID throws.
                shapeNames = comboTargetShape.DataSource as DataView;
                for (index = 0; index < rownodes.Count; index++)
                {
                    rownode = rownodes.Item(index);
                    row = table.NewRow();
                    // Each column name decides which attribute is read. Defaults depend on type:
                    // false for bool, -1 for Int32, and an empty string otherwise.
                    enumeratorcolumns = table.Columns.GetEnumerator();
                    enumeratorcolumns.Reset();
                    while (enumeratorcolumns.MoveNext())
                    {
                        column = (DataColumn)enumeratorcolumns.Current;
                        // These two columns are filled by the ShapeID branch, so they are skipped
                        // when reached on their own.
                        if (column.ColumnName == "TargetName" || column.ColumnName == "TargetTranslation")
                            continue;
                        else if (column.ColumnName == "id")
                        {
                            ShapeID = XmlHelper.getAttributeValue(rownode, "id", string.Empty);
                            // A Shape node with no id gets one from GenerateMappingID, written
                            // back to the node so the XML and the row share the same id.
                            if (ShapeID.Length == 0)
                            {
                                ShapeID = GenerateMappingID();
                                XmlHelper.setAttributeValue(rownode, "id", ShapeID);
                            }
                            row[column.ColumnName] = ShapeID;
                        }
                        else if (column.ColumnName == "ShapeID")
                        {
                            TargetShapeID = XmlHelper.getAttributeValue(rownode, "TargetShapeID", "");
                            TargetShapeName = string.Empty;
                            TargetShapeTranslation = string.Empty;
                            // A missing TargetShapeID becomes "0", the value BindShapeCombo gives
                            // the null-shape entry. Example: TargetShapeID="" becomes "0", the
                            // names stay empty, and both then become NullShape.
                            if (TargetShapeID.Length == 0)
                                TargetShapeID = "0";
                            if (TargetShapeID != "0")
                            {
                                // An id that is not in the combo's table is cleared in the XML.
                                // The row still keeps the id that was read, together with
                                // NullShape names. Example: "42" not found gives an empty
                                // attribute, ShapeID "42" and TargetName NullShape.
                                if (HasValDataObject(shapeNames.Table, "id", TargetShapeID))
                                {
                                    TargetShapeTranslation = GetShapeNameFromDataObject(shapeNames.Table, TargetShapeID);
                                    TargetShapeName = GetShapeDefaultNameFromDataObject(shapeNames.Table, TargetShapeID);
                                }
                                else
                                    XmlHelper.setAttributeValue(rownode, "TargetShapeID", string.Empty);
                            }
                            // Also covers a known id whose default name comes back empty.
                            if (TargetShapeName == string.Empty)
                            {
                                TargetShapeTranslation = NullShape;
                                TargetShapeName = NullShape;
                            }
                            row[column.ColumnName] = TargetShapeID;
                            row["TargetTranslation"] = TargetShapeTranslation;
                            row["TargetName"] = TargetShapeName;
                        }
                        else if (column.DataType.Equals(typeof(bool)))
                            row[column.ColumnName] = XmlHelper.getAttributeValue(rownode, column.ColumnName, false);
                        else if (column.DataType.Equals(typeof(Int32)))
                            row[column.ColumnName] = XmlHelper.getAttributeValue(rownode, column.ColumnName, -1);
                        else if (grid == this.dgShapes)
                        {
                            if (column.ColumnName == "Stencil")
                                row[column.ColumnName] = XmlHelper.getAttributeValue(rownode, column.ColumnName, UnknownStencil);
                            else if (column.ColumnName == "Font")
                            {
                                // The Font column has no attribute of its own. It is formatted
                                // through FontColFormat from FontName, FontStyle, FontSize and
                                // FontColor, and stays empty when FontName is missing.
                                string fontName = XmlHelper.getAttributeValue(rownode, "FontName", "");
                                if (fontName != "")
                                {
                                    row[column.ColumnName] = string.Format(FontColFormat, fontName
                                        , XmlHelper.getAttributeValue(rownode, "FontStyle", "")
                                        , XmlHelper.getAttributeValue(rownode, "FontSize", "")
                                        , XmlHelper.getAttributeValue(rownode, "FontColor", ""));
                                }
                                else
                                    row[column.ColumnName] = "";
                            }
                            else row[column.ColumnName] = XmlHelper.getAttributeValue(rownode, column.ColumnName, "");
                        }
                        else
                            row[column.ColumnName] = XmlHelper.getAttributeValue(rownode, column.ColumnName, "");
                    }
					table.Rows.Add(row);
				}
				// An empty table asks for predefined entries. Only the NShapeMap element gets any,
				// so an empty text table stays empty.
				if (table.Rows.Count < 1)
					addPredefinedNodesToNewDocument(tablename, rootnode);
                CheckInvalidTargetShapes(rootnode, table);
				grid.SetDataBinding(dataSet, tablename);
				// Selecting row 0 and calling that grid's click handler loads the first row into
				// the edit controls. With no rows, the selection is set to -1 instead.
				if (table.Rows.Count > 0)
				{
					grid.CurrentRowIndex = 0;
					if (grid == this.dgShapes)
						dgShapes_Click(grid, EventArgs.Empty);
					else if (grid == this.dgTexts)
						dgTexts_Click(grid, EventArgs.Empty);
				}
					else
						grid.CurrentRowIndex = -1;
				Utilities.ResizeColumnsInGrid(grid, tablename, null);
			}
			catch (VelteviaException VelteviaErr)
			{
				// A VelteviaException is only traced. Any other exception is wrapped and
				// processed. Both paths report failure through the return value and do not
				// rethrow.
				VelteviaErr.TraceError();
				return false;				
			}
			catch (Exception e)
			{
				VelteviaException VelteviaErr = new VelteviaException(e);
				VelteviaErr.ProcessError();					
				return false;				
			}
			return true;
		}

		/// <summary>
		/// Adds the general connector and general shape mappings, each only if no Shape with that
		/// VisioName exists, and only when rootnode is NShapeMap. Each entry is written field by
		/// field into a new DataRow and a new XML element. The row is added to the table and the
		/// element appended to rootnode last. Errors are logged and rethrown as VelteviaException.
		/// </summary>
		private void addPredefinedNodesToNewDocument(string tablename, XmlElement rootnode)
		{
            if (rootnode == this.NShapeMap)
                try
                {
                    //add predefinedValues
                    DataTable table = dataSet.Tables[tablename];
                    //create connector node + dataset entry, if no such node exists
                    XmlNodeList connector = XmlHelper.getElementsByAttributeValue(rootnode, "Shape", "VisioName", VisioGeneralConnector);
                    // Looks up existing entries by the VisioName attribute. A null or empty list
                    // means none exists yet.
                    if (connector == null || connector.Count == 0)
                    {
                        XmlNodeList currNodes = rootnode.SelectNodes("./Shape");
                        XmlElement prednode = xmlDocument.CreateElement("Shape");
                        XmlHelper.setAttributeValue(prednode, "VisioName", VisioGeneralConnector);
                        DataRow predrow = table.NewRow();
                        predrow["id"] = GenerateMappingID();
                        XmlHelper.setAttributeValue(prednode, "id", predrow["id"].ToString());
                        predrow["VisioName"] = VisioGeneralConnector;
                        XmlHelper.setAttributeValue(prednode, "VisioName", VisioGeneralConnector);
                        predrow["Stencil"] = UnknownStencil;
                        XmlHelper.setAttributeValue(prednode, "Stencil", UnknownStencil);
                        // ShapeColor is the number 0 in the row and the string "0" in the XML. The
                        // single Font cell stays empty while the XML keeps four empty font
                        // attributes.
                        predrow["ShapeColor"] = 0;
                        XmlHelper.setAttributeValue(prednode, "ShapeColor", "0");
                        predrow["RegEx"] = "";
                        XmlHelper.setAttributeValue(prednode, "RegEx", "");
                        predrow["Font"] = "";
                        XmlHelper.setAttributeValue(prednode, "FontName", "");
                        XmlHelper.setAttributeValue(prednode, "FontStyle", "");
                        XmlHelper.setAttributeValue(prednode, "FontSize", "");
                        XmlHelper.setAttributeValue(prednode, "FontColor", "");
                        predrow["IsJoinSplit"] = false;
                        XmlHelper.setAttributeValue(prednode, "IsJoinSplit", false);
                        predrow["IsReference"] = false;
                        XmlHelper.setAttributeValue(prednode, "IsReference", false);
                        predrow["OutputDefault"] = false;
                        XmlHelper.setAttributeValue(prednode, "OutputDefault", false);

                        // Without a connector shape id in VendorContext, the connector maps to the
                        // null shape and is not exported. Otherwise it targets that id and is
                        // exported. TargetTranslation uses _dataShapes.ShapeLangID and TargetName
                        // uses "1033".
                        if (VendorContext.GeneralConnectorShapeId.Length == 0)
                        {
                            predrow["TargetName"] = NullShape;
                            predrow["TargetTranslation"] = NullShape;
                            XmlHelper.setAttributeValue(prednode, "TargetShapeID", "");
                            predrow["ShapeID"] = "0";
                            predrow["ShouldExport"] = false;
                            XmlHelper.setAttributeValue(prednode, "ShouldExport", false);
                        }
                        else
                        {
                            predrow["TargetTranslation"] = _dataShapes.GetShapeName(VendorContext.GeneralConnectorShapeId, _dataShapes.ShapeLangID);
                            predrow["TargetName"] = _dataShapes.GetShapeName(VendorContext.GeneralConnectorShapeId, "1033");
                            XmlHelper.setAttributeValue(prednode, "TargetShapeID", VendorContext.GeneralConnectorShapeId);
                            predrow["ShapeID"] = VendorContext.GeneralConnectorShapeId;
                            predrow["ShouldExport"] = true;
                            XmlHelper.setAttributeValue(prednode, "ShouldExport", true);
                        }

                        predrow["InputVisioDefualt"] = false;
                        XmlHelper.setAttributeValue(prednode, "InputVisioDefualt", false);


                        table.Rows.Add(predrow);
                        rootnode.AppendChild(prednode);
                    }
                    //create general shape node + dataset entry, if no such node exists
                    connector = XmlHelper.getElementsByAttributeValue(rootnode, "Shape", "VisioName", VisioGeneralShape);
                    if (connector == null || connector.Count == 0)
                    {
                        XmlNodeList currNodes = rootnode.SelectNodes("./Shape");
                        XmlElement prednode = xmlDocument.CreateElement("Shape");
                        DataRow predrow = table.NewRow();
                        predrow["id"] = GenerateMappingID();
                        XmlHelper.setAttributeValue(prednode, "id", predrow["id"].ToString());
                        predrow["VisioName"] = VisioGeneralShape;
                        XmlHelper.setAttributeValue(prednode, "VisioName", VisioGeneralShape);
                        predrow["Stencil"] = UnknownStencil;
                        XmlHelper.setAttributeValue(prednode, "Stencil", UnknownStencil);
                        predrow["ShapeColor"] = 0;
                        XmlHelper.setAttributeValue(prednode, "ShapeColor", "0");
                        predrow["RegEx"] = "";
                        XmlHelper.setAttributeValue(prednode, "RegEx", "");
                        predrow["Font"] = "";
                        XmlHelper.setAttributeValue(prednode, "FontName", "");
                        XmlHelper.setAttributeValue(prednode, "FontStyle", "");
                        XmlHelper.setAttributeValue(prednode, "FontSize", "");
                        XmlHelper.setAttributeValue(prednode, "FontColor", "");
                        // The general shape is never exported, whatever target it gets below.
                        predrow["ShouldExport"] = false;
                        XmlHelper.setAttributeValue(prednode, "ShouldExport", false);
                        predrow["IsJoinSplit"] = false;
                        XmlHelper.setAttributeValue(prednode, "IsJoinSplit", false);
                        predrow["IsReference"] = false;
                        XmlHelper.setAttributeValue(prednode, "IsReference", false);
                        predrow["OutputDefault"] = false;
                        XmlHelper.setAttributeValue(prednode, "OutputDefault", false);

                        // Sets the target from FileInformationID, but the ProcessInformationID
                        // block that follows overwrites all four target values. The result depends
                        // only on ProcessInformationID: its shape when set, and NullShape with
                        // ShapeID "0" when it is empty.
                        if (VendorContext.FileInformationID.Length == 0)
                        {
                            predrow["TargetName"] = NullShape;
                            predrow["TargetTranslation"] = NullShape;
                            XmlHelper.setAttributeValue(prednode, "TargetShapeID", "");
                            predrow["ShapeID"] = "0";
                        }
                        else
                        {
                            predrow["TargetTranslation"] = _dataShapes.GetShapeName(VendorContext.FileInformationID, _dataShapes.ShapeLangID);
                            predrow["TargetName"] = _dataShapes.GetShapeName(VendorContext.FileInformationID, "1033");
                            XmlHelper.setAttributeValue(prednode, "TargetShapeID", VendorContext.FileInformationID);
                            predrow["ShapeID"] = VendorContext.FileInformationID;
                        }


                        if (VendorContext.ProcessInformationID.Length == 0)
                        {
                            predrow["TargetName"] = NullShape;
                            predrow["TargetTranslation"] = NullShape;
                            XmlHelper.setAttributeValue(prednode, "TargetShapeID", "");
                            predrow["ShapeID"] = "0";
                        }
                        else
                        {
                            predrow["TargetName"] = _dataShapes.GetShapeName(VendorContext.ProcessInformationID, "1033");
                            predrow["TargetTranslation"] = _dataShapes.GetShapeName(VendorContext.ProcessInformationID, _dataShapes.ShapeLangID);
                            XmlHelper.setAttributeValue(prednode, "TargetShapeID", VendorContext.ProcessInformationID);
                            predrow["ShapeID"] = VendorContext.ProcessInformationID;
                        }
                        // Unlike ShouldExport, InputVisioDefualt is false for both predefined
                        // entries regardless of the target.
                        predrow["InputVisioDefualt"] = false;
                        XmlHelper.setAttributeValue(prednode, "InputVisioDefualt", false);
                        table.Rows.Add(predrow);
                        rootnode.AppendChild(prednode);
                    }
                }
                catch (VelteviaException VelteviaErr)
                {
                    VelteviaErr.TraceError();
                    throw VelteviaErr;
                }
                catch (Exception e)
                {
                    VelteviaException VelteviaErr = new VelteviaException(e);
                    VelteviaErr.ProcessError();
                    throw VelteviaErr;
                }
        }

		/// <summary>
		/// Runs the predefined step for both maps. The texts call changes nothing because the
		/// worker acts only on NShapeMap.
		/// </summary>
		private void addPredefinedNodesToNewDocument()
		{
			try
			{
				addPredefinedNodesToNewDocument("shapes", NShapeMap);
				addPredefinedNodesToNewDocument("texts", NTextMap);	
			}
			catch (VelteviaException VelteviaErr)
			{
				VelteviaErr.TraceError();
				throw VelteviaErr;
			}
			catch (Exception e)
			{
				VelteviaException VelteviaErr = new VelteviaException(e);
				VelteviaErr.ProcessError();
				throw VelteviaErr;
			}
		}

        /// <summary>
        /// Appends a null-shape row to the caller's table. This needs at least four columns that
        /// can take "0", NullShape, false and NullShape in that order. The default view is sorted
        /// by column 1, which is displayed, while column 0 is the value. Because the view is sorted
        /// by name, the null-shape row's index depends on how NullShape sorts among the real names.
        /// </summary>
        private void BindShapeCombo(ComboBox combo, DataTable dataObject)
        {
            try
            {
                //add "no shape" entry
                DataRow row = dataObject.NewRow();
                row[0] = "0";
                row[1] = NullShape;
                row[2] = false;
                row[3] =  NullShape;
                dataObject.Rows.Add(row);

                dataObject.DefaultView.Sort = dataObject.Columns[1].ColumnName + " ASC";
                combo.DisplayMember = dataObject.Columns[1].ColumnName;
                combo.ValueMember = dataObject.Columns[0].ColumnName;
                // The data source is set last, after DisplayMember and ValueMember, so the combo
                // binds with both members already chosen.
                combo.DataSource = dataObject.DefaultView;
            }
            catch (VelteviaException VelteviaErr)
            {
                VelteviaErr.TraceError();
                throw VelteviaErr;
            }
            catch (Exception e)
            {
                VelteviaException VelteviaErr = new VelteviaException(e);
                VelteviaErr.ProcessError();
                throw VelteviaErr;
            }
        }

        /// <summary>
        /// Creates dataobject binded to the targetName combobox for Shape Mappings.
        /// </summary>
        /// <returns>True if execution is successfull. False otherwise.</returns>
        protected Boolean CreateTargetShapeDataSource()
        {
            Boolean retval = true;
            try
            {
                // Loads the target shape names and binds them with the extra null-shape row.
                // readHelperTransformsXMLToGrid later checks TargetShapeID values against this
                // table.
                DataTable shapeNames = _dataShapes.GetShapeNamesDataSourceCL();
                BindShapeCombo(comboTargetShape, shapeNames);
            }
            catch (VelteviaException VelteviaErr)
            {
                VelteviaErr.TraceError();
                retval = false;
            }
            catch (Exception e)
            {
                VelteviaException VelteviaErr = new VelteviaException(e);
                VelteviaErr.ProcessError();
                retval = false;
            }
            return retval;
        }

		private void CheckInvalidTargetShapes(XmlElement rootnode, DataTable table)
		{
		}

		/// <summary>
		/// Sets up the binding context for the source combo box for Template Mappings.
		/// </summary>
		/// <returns>True if execution is successfull. False otherwise.</returns>
		private Boolean SetShapeDataSource()
		{
			Boolean retval = true;
			try
			{
				// Display and value are both the Shape column, so SelectedValue is the VisioName
				// string that SaveShape reads.
				DataTable dataSource = CreateSourceShapeDataSource();
				cmboSourceShapeName.DisplayMember = "Shape";
				cmboSourceShapeName.ValueMember = "Shape";
				dataSource.DefaultView.Sort = "Shape ASC";
				cmboSourceShapeName.DataSource = dataSource.DefaultView;
			}
			catch (VelteviaException VelteviaErr)
			{
				VelteviaErr.TraceError();
				retval = false;
			}
			catch (Exception e)
			{
				VelteviaException VelteviaErr = new VelteviaException(e);
				VelteviaErr.ProcessError();
				retval = false;
			}
			return retval;
		}
		
		/// <summary>
		/// Creates a data source for the template combobox
		/// </summary>
		/// <returns>The table of source shapes and their stencils.</returns>
		private DataTable CreateSourceShapeDataSource()
		{
			DataTable table;
			DataRow row;
			XmlNodeList nodes;
			int index;
			XmlNode node;
			string visioName, stencilName;
			DataRow[] rows;
			DataRow newRow;
			
			try
			{
				// Starts with a blank Shape row carrying UnknownStencil, then adds one row per
				// distinct VisioName. A name seen again keeps the first Stencil. Example: two
				// "Box" nodes with different stencils give one row with the first stencil. An
				// empty VisioName matches the blank row and adds nothing.
				table = new DataTable("VisioShapes");
				table.Columns.Add("Shape");
				table.Columns.Add("Stencil");
                row = table.NewRow();
                row["Shape"] = string.Empty;
                row["Stencil"] = UnknownStencil;
                table.Rows.Add(row);
                nodes = NShapeMap.SelectNodes("./Shape");
                for (index = 0; index < nodes.Count; index++)
                {
                    node = nodes.Item(index);
                    visioName = XmlHelper.getAttributeValue(node, "VisioName", "");
                    stencilName = XmlHelper.getAttributeValue(node, "Stencil", UnknownStencil);
                    // Single quotes are doubled for DataTable.Select filter syntax. Example:
                    // Cust's Box becomes the filter Shape='Cust''s Box'.
                    rows = table.Select("Shape='" + visioName.Replace("'", "''") + "'");
                    if (rows.Length == 0)
                    {
                        newRow = table.NewRow();
                        newRow["Shape"] = visioName;
                        newRow["Stencil"] = stencilName;
                        table.Rows.Add(newRow);
                    }
                }
				return table;
			}
			catch (VelteviaException VelteviaErr)
			{
				VelteviaErr.TraceError();
				throw VelteviaErr;
			}
			catch (Exception e)
			{
				VelteviaException VelteviaErr = new VelteviaException(e);
				VelteviaErr.ProcessError();
				throw VelteviaErr;
			}
		}

        /// <summary>
        /// Changes how a VisioName cell is painted, except in the current row. OutputDefault rows
        /// are drawn bold, and rows whose ShapeID is empty or "0" are drawn in red.
        /// </summary>
        private void colVisioName_BeforePaint(object sender, CustomControls.BeforePaintArgs args)
        {
            /// Do not change font for selected row
            DataGrid grid = ((DataGridColumnStyle)sender).DataGridTableStyle.DataGrid;
            if (grid == null || grid.CurrentRowIndex == args.RowNum)
                return;
            // Maps the painted row number to a DataRowView through the grid's data source list.
            // Anything else is left with the default paint.
            DataRowView dataRow = args.DataSource.List[args.RowNum] as DataRowView;
            if (dataRow == null)
                return;

            // Equals(true) is false for DBNull, so a missing OutputDefault simply is not bold.
            if (dataRow["VisioName"] != System.DBNull.Value && dataRow["OutputDefault"].Equals(true))
            {
                /// Show default entries in bold
                args.Font = new Font(args.Font, FontStyle.Bold);
            }
            if (dataRow["ShapeID"] != System.DBNull.Value)
            {
                if (dataRow["ShapeID"].ToString() == string.Empty || dataRow["ShapeID"].ToString() == "0")
                {
                    /// Invalid ShapeIDs color red
                    args.ForeBrush = new SolidBrush(Color.FromArgb(255, 0, 0));
                }
            }
        }

        private void CheckRoundTrip()
        {
            // Shows the round-trip group only when VendorContext enables round trip.
            if (VendorContext.EnableRoundTrip)
            {
                grpRoundTrip.Visible = true;
            }
            else
            {
                grpRoundTrip.Visible = false;
            }
        }

		private void chkbxIsReference_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Checking IsReference clears ShouldExport. Unchecking it leaves ShouldExport as
				// it is.
				if(chkbxIsReference.Checked)
				{
					chkbxShouldExport.Checked = false;
				}
			}
			catch (VelteviaException VelteviaErr)
			{
				VelteviaErr.TraceError();
			}
			catch (Exception err)
			{
				VelteviaException error = new VelteviaException(err);
				error.ProcessError();
			}
		}

		/// <summary>
		/// Opens the shape picker for ThevsoApplication. SelectedShapes holds DictionaryEntry items
		/// with the shape name as key and the stencil as value. Only names not already present are
		/// added to the source combo's table, and the sorted view places them in order.
		/// </summary>
		private void bAddVisioShape_Click(object sender, System.EventArgs e)
		{
            ArrayList list;
            DataView shapeNames;
            DataTable table;
            DataRow row;
			frmSelectVisioShape frmVisioShapes = null;

			try
			{
				frmVisioShapes = new frmSelectVisioShape(ThevsoApplication);
				if(frmVisioShapes.ShowDialog() == DialogResult.OK)
				{
					list = frmVisioShapes.SelectedShapes;
					if(list != null)
					{
						shapeNames = this.cmboSourceShapeName.DataSource as DataView;
						if(shapeNames != null)
						{
                            table = shapeNames.Table;
							foreach(DictionaryEntry entry in list)
							{
								DataRow[] dr = table.Select("Shape='" + entry.Key.ToString().Replace("'", "''") + "'");
							    if(dr.Length == 0)
							    {
							        row = table.NewRow();
							        row["Shape"] = entry.Key.ToString();
							        row["Stencil"] = entry.Value.ToString();
							        table.Rows.Add(row);
							    }
							}
						}
					}
				}
			}
			catch (VelteviaException VelteviaErr)
			{
				VelteviaErr.TraceError();
			}
			catch (Exception err)
			{
				VelteviaException error = new VelteviaException(err);
				error.ProcessError();
			}
		}

		private bool ValidateShapeMapping()
		{
			bool retVal = true;
			try
			{
                // Clears the previous error first. An empty pattern is valid; otherwise
                // RegExBuilder.IsValid decides, and a failure sets the localised warning on the
                // pattern box.
                errProvTransforms.SetError(this.tbSPattern, null);
                if (this.tbSPattern.Text.Length > 0)
                {
                    retVal = RegExBuilder.IsValid(this.tbSPattern.Text);
                    if (!retVal)
                        errProvTransforms.SetError(this.tbSPattern, Utility.Language.GUILanguage.Instance.GetMessageString("msgWarnRegExInvalid"));
                }
				return retVal;

			}
			catch (VelteviaException VelteviaErr)
			{
				VelteviaErr.TraceError();
				throw VelteviaErr;
			}
			catch (Exception err)
			{
				VelteviaException error = new VelteviaException(err);
				error.ProcessError();
				throw error;
			}
		}

		private void SaveShape()
		{
			try
			{
				// A non-negative _ShapeEditedIndex means an existing row is being edited. An edit
				// to a row whose predefined column is true is refused with a warning. The cast
				// needs predefined to be a non-null bool.
				if(_ShapeEditedIndex >= 0)
				{
					CurrencyManager table = (CurrencyManager)this.BindingContext[dataSet, "shapes"];
					if(table.Position >= 0 && table.Current != null && ((bool)((DataRowView)table.Current)["predefined"]) == true)
					{
						MessageBox.Show(Utility.Language.GUILanguage.Instance.GetMessageString("msgMapNotAllowChange"), Utility.Language.GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.OK, MessageBoxIcon.Warning);																	
						return;
					}
				}
				if (ValidateShapeMapping())
				{
					bool isvalidated = true;
					bool isnewentry = false;
					// A new entry needs a source name and a target index above 0, and index 0 of
					// the sorted target view counts as no choice. An edit needs only a source
					// name.
					if(_ShapeEditedIndex == -1)
					{
						isnewentry = true;
						isvalidated = Convert.ToString(this.cmboSourceShapeName.SelectedValue) != string.Empty  && this.comboTargetShape.SelectedIndex > 0;
					}
					else
						isvalidated = Convert.ToString(this.cmboSourceShapeName.SelectedValue) != string.Empty;
				
					if(isvalidated)
					{
                        string sname = this.cmboSourceShapeName.SelectedValue.ToString();
                        Boolean bNotFound = true;
                        DataRowCollection rows = dataSet.Tables["shapes"].Rows;
		                // Only one row per VisioName may have OutputDefault. This loop looks for
		                // an existing default with the same source name, other than the edited row.
		                for(int i = 0; i < rows.Count; i++)
		                {
                            DataRow row = rows[i];
                            // Skips the row being edited by comparing ids with
                            // currentShapeMappingID, so the row does not count against itself.
                            if (row["VisioName"].ToString().Equals(sname) && !row["id"].ToString().Equals(currentShapeMappingID))
			                {
                                if (((Boolean)row["OutputDefault"]) == true)
					            {
				                    bNotFound = false;
				                    break;
					            }
			                }
		                }
		                // With no other default for this VisioName, a new entry becomes the
		                // default automatically and an edit keeps its checkbox. If another default
		                // exists, a checked box is cleared with a warning, so this path leaves at
		                // most one default per name.
		                if (bNotFound)
		                {
			                if (isnewentry)
				                chkbxIsDefault.Checked = true;
		                }
		                else
		                {
			                if(chkbxIsDefault.Checked)
			                {
				                MessageBox.Show(Utility.Language.GUILanguage.Instance.GetMessageString("msgDefaultMapExists"), Utility.Language.GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				                chkbxIsDefault.Checked = false;
			                }
		                }
	                    // Stores the controls only after the default check so the adjusted
	                    // checkbox is saved, then clears the unsaved-change flag.
	                    storeShapeControls(2, isnewentry);
                        _Shapehasmapchanges = false;
                    }
				}
			}
			catch (VelteviaException VelteviaErr)
			{
				VelteviaErr.TraceError();
				throw VelteviaErr;
			}
			catch (Exception err)
			{
				VelteviaException error = new VelteviaException(err);
				error.ProcessError();
				throw error;
			}
		}

		/// <summary>
		/// Returns the id of the row at index in the bound shapes DataView, which follows the
		/// view's sort and filter order rather than the table's. Returns an empty string for a
		/// negative or out-of-range index.
		/// </summary>
		private string getShapeMappingIdByIndex(int index)
		{
			string retVal = string.Empty;
			if(index > -1)
			{
				CurrencyManager dataTable = (CurrencyManager)this.BindingContext[dataSet, "shapes"];
				DataView dataView = dataTable.List as DataView;
				if(index < dataView.Count)
					retVal = dataView[index]["id"].ToString();
			}
			return retVal;
		}
	}
}
