/*
 * Edits the form's shape mappings, keeping each row of the "shapes" table in dataSet in step with
 * the Shape element of the same id under NShapeMap. It also fills the mapping grid from stencil
 * files or from the active drawing. storeShapeMappingControls saves the editor controls through
 * StoreShapeMappingRowInfo and then works out which mapping in a group of equal shapes is the
 * OutputDefault, asking the user when a group has none. The loaders build keyed collections of
 * masters or MappingShape entries, then pass them to reloadGrid or reloadMappingGrid and call
 * fillComboBoxes(2). State shared across these methods includes currentShapeMappingID,
 * _Shapehasmapchanges, _selectedelstencil and ThevsoApplication.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Office.Interop.Visio;

using TelveBex.Utility;
using TelveBex.Utility.Language;

using TelveBex.Engine;
using TelveBex.Engine.Context;

using TelveBex.Partner.Shapes;
using TelveBex.Engine.Structure;

namespace TelveBex.MappingUI
{/// <summary>
	/// Summary description for transforms.
	/// </summary>
     
	public partial class frmTransformsn : System.Windows.Forms.Form
	{
        #region Shapes Routines
        /// <summary>
        /// Saves the editor controls into the bound "shapes" row and its Shape XML element, then
        /// keeps OutputDefault consistent across all mappings of the same shape. With add true, a
        /// new id, element and row are created. Otherwise the row whose first column equals
        /// currentShapeMappingID is made current, and the id of that row finds the element.
        /// Already-wrapped VelteviaExceptions are traced and rethrown; any other exception is
        /// wrapped, processed and rethrown as a VelteviaException.
        /// </summary>
        private void storeShapeMappingControls(bool add)
        {
            XmlNode editedNode = null;
            string nodeid = null;
            DataRowView editedRow = null;
            DataRow editedRowData = null;
            CurrencyManager cm;
            int i;
            bool isshapemapupdated;

            try
            {
                // This CurrencyManager is the binding for the "shapes" member of dataSet. Moving
                // its Position also changes which row it reports as Current.
                cm = (CurrencyManager)BindingContext[dataSet, "shapes"];

                DataView dv = cm.List as DataView;

                if (add)
                {
                    // The same id goes on both the XML element and the row, so the @id XPath
                    // lookups below can pair them later.
                    currentShapeMappingID = GenerateMappingID();
                    nodeid = currentShapeMappingID;
                    // The element is appended empty. StoreShapeMappingRowInfo writes all of its
                    // attributes, including id.
                    editedNode = NShapeMap.AppendChild(xmlDocument.CreateElement("", "Shape", ""));
                    // AddNew returns a pending DataRowView. It becomes part of the table when
                    // EndEdit is called inside StoreShapeMappingRowInfo.
                    editedRow = ((DataView)cm.List).AddNew();
                }
                else
                {
                    //--Set the searched position --//
                    if (currentShapeMappingID.Length > 0)
                    {
                        // A linear search that compares column 0 as text with
                        // currentShapeMappingID. If nothing matches, Position is left unchanged,
                        // so the row that was already current is the one edited.
                        for (i = 0; i < dv.Count; i++)
                        {
                            if (dv[i][0].ToString().Equals(currentShapeMappingID))
                            {
                                cm.Position = i;
                                break;
                            }
                        }
                    }
                    // A Position of -1 means the view has no rows, so there is nothing to store.
                    if (cm.Position < 0) return;
                    editedRow = cm.Current as DataRowView;
                    if (editedRow == null) return;
                    nodeid = editedRow["id"].ToString();
                    // If no element carries this id, editedNode is null and
                    // StoreShapeMappingRowInfo writes nothing and returns false.
                    editedNode = NShapeMap.SelectSingleNode("./Shape[@id='" + nodeid + "']");
                }

                if (editedRow == null) return;

                // The underlying DataRow is kept so that, after an add, the grid selection can be
                // moved to it at the end.
                editedRowData = editedRow.Row;

                // The result is true only when the OutputDefault column differed from the
                // checkbox. Changes to the name, color, font or other fields do not make it true.
                isshapemapupdated = StoreShapeMappingRowInfo(editedRow, editedNode, add, nodeid);

                if (isshapemapupdated)
                {
                    // Other mappings are cleared only when the change turned the default on. A
                    // change that turned it off is handled by the prompt further down.
                    if (chkbxIsDefault.Checked.Equals(true))
                    {
                        // If this mapping is selected as Default, then set all other mapping of this shape as NOT DEFAULT
                        for (i = 0; i < dataSet.Tables["shapes"].Rows.Count; i++)
                        {
                            DataRow existingrow = dataSet.Tables["shapes"].Rows[i];

                            // Rows are in the same group when areShapesEqual matches VisioName,
                            // ShapeColor and Font; deleted rows and the edited row itself are
                            // skipped. Example: rows A and B are both "Task" with color 0 and Font
                            // "". Checking the default on A sets OutputDefault false on B, in both
                            // its XML attribute and its row.
                            if ((existingrow.RowState != DataRowState.Deleted) && (!existingrow.Equals(editedRow.Row)) && (areShapesEqual(editedRow.Row, existingrow)))
                            {
                                XmlNode existingnode = NShapeMap.SelectSingleNode("./Shape[@id='" + existingrow["id"].ToString() + "']");

                                XmlHelper.setAttributeValue(existingnode, "OutputDefault", false);

                                existingrow.BeginEdit();
                                existingrow["OutputDefault"] = false;
                                existingrow.EndEdit();
                            }
                        }
                    }
                }

                // _Shapehasmapchanges, which btnSetFont_Click sets, also triggers this check. A
                // font change alters the Font column, so it can move a mapping into a group that
                // has no default.
                if (isshapemapupdated || _Shapehasmapchanges)
                {
                    // Check the current mapps to see if there is a mapping set with OUTPUT DEFAULT and
                    // ask the user to select the OUTPUT DEFAULT among the same shape mappings.
                    bool isoutputdefaultset = false;
                    // The count and the collected nodes describe the edited row's whole group. The
                    // nodes are gathered in table order, and the dialog's CurrentRow indexes into
                    // this list.
                    int numberofmappsofthesameshape = 0;
                    ArrayList sameshapemappings = new ArrayList();

                    // Unlike the loop above, this one does not skip the edited row. The edited
                    // row is counted as a member of its own group.
                    for (i = 0; i < dataSet.Tables["shapes"].Rows.Count; i++)
                    {
                        DataRow existingrow = dataSet.Tables["shapes"].Rows[i];

                        if ((existingrow.RowState != DataRowState.Deleted) && areShapesEqual(editedRow.Row, existingrow))
                        {
                            numberofmappsofthesameshape++;
                            sameshapemappings.Add(NShapeMap.SelectSingleNode("./Shape[@id='" + existingrow["id"].ToString() + "']"));
                            if (existingrow["OutputDefault"].Equals(true)) isoutputdefaultset = true;
                        }
                    }

                    // The prompt appears only when two or more live mappings share the shape and
                    // none is the default; a lone mapping is never prompted. Example: three "Task"
                    // rows, all with OutputDefault false, give a count of 3 and isoutputdefaultset
                    // false, so the question is shown.
                    if ((isoutputdefaultset == false) && (numberofmappsofthesameshape > 1))
                    {
                        if (MessageBox.Show(String.Format(GUILanguage.Instance.GetMessageString("msgPromptSelDefMapping"), editedRow["VisioName"].ToString()), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // The dialog is set up as a chooser over sameshapemappings only, with
                            // the shape and use-defaults parts hidden and a cancel button
                            // available.
                            frmDefaultMapping fdm = new frmDefaultMapping(true);
                            fdm.TargetShapes = _dataShapes;
                            fdm.ShowShape(false);
                            fdm.ShowUseDefaults(false);
                            fdm.useCancelButton();
                            fdm.VisioShapes = sameshapemappings;

                            if (fdm.ShowDialog().Equals(DialogResult.OK))
                            {
                                // The returned index is range-checked, so a negative (unselected)
                                // or too-large CurrentRow changes nothing.
                                if (fdm.CurrentRow >= 0 && fdm.CurrentRow < sameshapemappings.Count)
                                {
                                    XmlNode defaultshape = sameshapemappings[fdm.CurrentRow] as XmlNode;
                                    string defaultmapid = XmlHelper.getAttributeValue(defaultshape, "id", string.Empty);

                                    XmlHelper.setAttributeValue(defaultshape, "OutputDefault", true);

                                    // The chosen node's id attribute finds its row through a
                                    // DataTable.Select filter on the ID column. The flag is then
                                    // set true in the row as it already was in the XML.
                                    DataRow[] rowsofDefaultmap = dataSet.Tables["shapes"].Select("ID='" + defaultmapid + "'");
                                    rowsofDefaultmap[0].BeginEdit();
                                    rowsofDefaultmap[0]["OutputDefault"] = true;
                                    rowsofDefaultmap[0].EndEdit();

                                    // The checkbox is ticked only when the chosen default is the
                                    // mapping being edited, so the editor reflects the new state.
                                    if (defaultmapid == nodeid) { chkbxIsDefault.Checked = true; }
                                }
                            }
                        }
                    }
                }

                // Only after an add is the grid selection moved to the new row. The resulting
                // index is kept in _ShapeEditedIndex.
                if (add) _ShapeEditedIndex = SetGridSelectedItem(dgShapes, cm, editedRowData);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw (bex);
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw (bex);
            }
        }

        /// <summary>
        /// Copies the editor controls into the row and its XML node inside one BeginEdit/EndEdit
        /// pair. It returns whether OutputDefault differed from chkbxIsDefault before being
        /// overwritten. If the row or the node is null, nothing is written and false is returned.
        /// </summary>
        private bool StoreShapeMappingRowInfo(DataRowView editedRow, XmlNode editedNode, bool add, string nodeid)
        {
            bool isshapemapupdated = false;

            if ((editedRow != null) && (editedNode != null))
            {
                editedRow.BeginEdit();
                // The id is written only when adding; existing mappings keep their id.
                if (add)
                {
                    XmlHelper.setAttributeValue(editedNode, "id", nodeid);
                    editedRow["id"] = nodeid;
                }

                editedRow["VisioName"] = cmboSourceShapeName.SelectedValue.ToString();
                XmlHelper.setAttributeValue(editedNode, "VisioName", cmboSourceShapeName.SelectedValue.ToString());

                // With no selected stencil, UnknownStencil is stored. loadSheetShapes and
                // ProcessConnections treat that value as a stencil that still has to be looked up.
                string selectedstencil = UnknownStencil;
                if (_selectedelstencil != null) selectedstencil = _selectedelstencil;

                // The check uses only the row's current value. When the row already holds this
                // stencil, the XML attribute is left as it is.
                if (editedRow["Stencil"].ToString() != selectedstencil) // In merge mode the stencil name may have changed!
                {
                    editedRow["Stencil"] = selectedstencil;
                    XmlHelper.setAttributeValue(editedNode, "Stencil", selectedstencil);
                }

                int tempcolor = 0;
                // The label's untouched SystemColors.Control back color means no color was chosen
                // and is stored as 0; any other color is stored as its ARGB integer. Example: pure
                // red gives ToArgb() = -65536. loadSheetShapes reads 0 back as Color.Empty.
                if(lblColor.BackColor.Equals(SystemColors.Control))
                    tempcolor = 0;
                else tempcolor=lblColor.BackColor.ToArgb();

                XmlHelper.setAttributeValue(editedNode, "ShapeColor", tempcolor);
                editedRow["ShapeColor"] = tempcolor;

                // SelectedValue supplies the target shape id. The defaultName column of the
                // selected item becomes TargetName, while TargetTranslation keeps the text the
                // combo shows.
                String targetshapeid = comboTargetShape.SelectedValue.ToString();

                editedRow["TargetName"] = ((DataRowView)comboTargetShape.SelectedItem)["defaultName"];
                editedRow["TargetTranslation"] = comboTargetShape.Text;

                editedRow["ShapeID"] = targetshapeid;
                XmlHelper.setAttributeValue(editedNode, "TargetShapeID", targetshapeid);

                // An empty font-name label is treated like "any font": the checkbox is forced on
                // and all four font attributes are cleared. The Font column then holds "", which
                // is the value areShapesEqual compares.
                if ((chkAnyFont.Checked) || lblFontName.Text.Length==0)
                {
                    if (!chkAnyFont.Checked) chkAnyFont.Checked = true;
                    editedRow["Font"] = "";
                    XmlHelper.setAttributeValue(editedNode, "FontName", "");
                    XmlHelper.setAttributeValue(editedNode, "FontStyle", "");
                    XmlHelper.setAttributeValue(editedNode, "FontSize", "");
                    XmlHelper.setAttributeValue(editedNode, "FontColor", "");
                }
                else
                {
                    // FontColFormat joins the four label values into the single Font column.
                    // Mappings whose four values match therefore compare as the same shape in
                    // areShapesEqual.
                    editedRow["Font"] = string.Format(FontColFormat, lblFontName.Text, lblFontStyle.Text, lblFontSize.Text, lblFontColor.Text);

                    XmlHelper.setAttributeValue(editedNode, "FontName", lblFontName.Text);
                    XmlHelper.setAttributeValue(editedNode, "FontStyle", lblFontStyle.Text);
                    XmlHelper.setAttributeValue(editedNode, "FontSize", lblFontSize.Text);
                    XmlHelper.setAttributeValue(editedNode, "FontColor", lblFontColor.Text);
                }

                 // This has to be computed before the column is overwritten by the checkbox value
                 // just below. It compares the boxed column value with the bool through Equals.
                 isshapemapupdated = (!editedRow["OutputDefault"].Equals(chkbxIsDefault.Checked));

                // Learn or Edit. Become DEFAULT. The default check marks are updated the first time through storeShapeMappingControls.

                editedRow["OutputDefault"] = chkbxIsDefault.Checked;
                editedRow["InputVisioDefualt"] = chkbxReadIn.Checked;

                editedRow["ShouldExport"] = chkbxShouldExport.Checked;
                editedRow["IsJoinSplit"] = chkbxIsJoinSplit.Checked;
                editedRow["IsReference"] = chkbxIsReference.Checked;

                XmlHelper.setAttributeValue(editedNode, "ShouldExport", chkbxShouldExport.Checked);
                XmlHelper.setAttributeValue(editedNode, "IsJoinSplit", chkbxIsJoinSplit.Checked);
                XmlHelper.setAttributeValue(editedNode, "IsReference", chkbxIsReference.Checked);
                XmlHelper.setAttributeValue(editedNode, "OutputDefault", chkbxIsDefault.Checked);
                XmlHelper.setAttributeValue(editedNode, "InputVisioDefualt", chkbxReadIn.Checked);
                

                // A non-empty pattern is stored together with CurrentSRexOptions. An empty pattern
                // clears RegEx and removes the RegExOptions attribute entirely instead of leaving
                // an old options value behind.
                if (tbSPattern.Text != string.Empty) 
                {
                    editedRow["RegEx"] = tbSPattern.Text;
                    XmlHelper.setAttributeValue(editedNode, "RegEx", tbSPattern.Text);
                    XmlHelper.setAttributeValue(editedNode, "RegExOptions", CurrentSRexOptions);
                }
                else // Delete the reg expression stuff as it is not used!
                {
                    editedRow["RegEx"] = string.Empty; 
                    XmlHelper.setAttributeValue(editedNode, "RegEx", string.Empty);
                    if (editedNode.Attributes["RegExOptions"] != null) editedNode.Attributes.Remove(editedNode.Attributes["RegExOptions"]);
                }

                // EndEdit commits every column set above in one step. For a row made by AddNew,
                // this is also where the row becomes part of the table.
                editedRow.EndEdit();

            }

            return isshapemapupdated;
		}
        #endregion


        #region Fonts Routines
		/// <summary>
		/// Opens the font dialog with color shown and black preset. On any result other than
		/// Cancel, it turns off "any font", copies the font's name, style, rounded size and color
		/// name into the labels, and sets _Shapehasmapchanges. Exceptions are traced or processed
		/// here but not rethrown.
		/// </summary>
		private void btnSetFont_Click(object sender, System.EventArgs e)
		{
            try
            {
                dlgShapeFont.ShowColor = true;
                dlgShapeFont.Color = System.Drawing.Color.Black;

                if (dlgShapeFont.ShowDialog() != DialogResult.Cancel)
                {
                    chkAnyFont.Checked = false;
                    System.Drawing.Font temp = dlgShapeFont.Font;
                    lblFontName.Text = temp.Name.ToString();
                    lblFontStyle.Text = temp.Style.ToString();
                    // Math.Round uses round-half-to-even, so a 10.5 point size is shown as 10 and
                    // 11.5 as 12.
                    lblFontSize.Text = Math.Round(temp.Size).ToString();
                    // Color.Name gives the known color name, such as "Black", or a hex ARGB string
                    // for a color that has no name.
                    lblFontColor.Text = dlgShapeFont.Color.Name;

                    _Shapehasmapchanges = true;
                }

            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
            }
			
		}



        /// <summary>
        /// Dims the four font caption labels while "any font" is checked, because those values are
        /// not stored in that case.
        /// </summary>
        private void enableFormControls()
        {
            
            lblLFontName.Enabled = !(chkAnyFont.Checked);
            lblLFontStyle.Enabled = !(chkAnyFont.Checked);
            lblLFontSize.Enabled = !(chkAnyFont.Checked);
            lblLFontColor.Enabled = !(chkAnyFont.Checked);

        }
        #endregion


        #region Visio Stencils Routines

		#region Visio Stencils Routines (SERVER SIDE)

        /// <summary>
        /// Two rows count as the same shape when VisioName, ShapeColor and Font are equal by Equals
        /// on the boxed values. Target, stencil, regex and flags play no part.
        /// storeShapeMappingControls uses this to form the OutputDefault groups.
        /// </summary>
        private bool areShapesEqual(DataRow row1, DataRow row2)
        {
            try
            {
                if (row1["VisioName"].Equals(row2["VisioName"]) &&
                    row1["ShapeColor"].Equals(row2["ShapeColor"])
                    &&
                    row1["Font"].Equals(row2["Font"]))
                {
                    return true;
                }
                return false;
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw (bex);
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw (bex);
            }
        }

        /// <summary>
        /// Shows the stencil picker for ThevsoApplication. On OK, it reloads the grid from the
        /// chosen stencils and refreshes the combos. Without merge, transformsXMLFile is cleared
        /// and the title refreshed.
        /// </summary>
        private void selectNewStencils(bool merge)
		{
            frmSelectStencil selectstencil;

            try
            {
                selectstencil = new frmSelectStencil(ThevsoApplication);

                if (selectstencil.ShowDialog() == DialogResult.OK)
                {
                    reloadGrid(selectstencil.getSelectedStencils(), merge);
                    fillComboBoxes(2);
                    if (!merge) { transformsXMLFile = ""; SetTitle(); } //Unset current file
                }

                // A form shown with ShowDialog is hidden rather than disposed when it closes, so
                // it is released here explicitly.
                selectstencil.Dispose();

            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw (bex);
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw (bex);
            }

        }

        /// <summary>
        /// Lets the user pick stencil files and builds a Hashtable from each document name to a
        /// Hashtable of master name to MasterShapeData, which reloadGrid consumes. A master name is
        /// added only the first time it is seen, whether in an earlier file or, when merging, among
        /// names already mapped.
        /// </summary>
        private void openStencilFiles(bool merge)
		{
            string fileextension;
            OpenFileDialog openstencils;
            Document ts_mn;

            Hashtable stencilssectionandmasters;
            Hashtable mastersshapedata;
            SortedList foundmasters;
            string mastersname;
            int k;
            DataRow clikedrow;

            try
            {
                // The file filter follows VelteviaContext.Units. Example: "Metric" gives
                // "*_M.vss", and any other value gives "*_U.vss". "All Files" stays available as a
                // second filter.
                fileextension = "u"; // By default load the US (imperial) shapes first

                switch (VelteviaContext.Units)
                {
                    case "Metric":
                        fileextension = "m";
                        break;
                    default:
                        fileextension = "u";
                        break;
                }

                fileextension = "*_" + fileextension.ToUpper() + ".vss";

                openstencils = new OpenFileDialog();
                
                openstencils.ReadOnlyChecked = true;

                openstencils.Filter = "Stencil Files|" + fileextension + "|All Files|*.*";
                openstencils.Title = "Select Stencil Files";
                openstencils.FilterIndex = 1;
                openstencils.ValidateNames = true;
                openstencils.DefaultExt = ".xml";
                openstencils.InitialDirectory = GUILanguage.Instance.GetFirstStencilFallbackDirectory();
                openstencils.Multiselect = true;

                if (openstencils.ShowDialog() == DialogResult.OK)
                {
                    stencilssectionandmasters = new Hashtable();

                    foundmasters = new SortedList();

                    // When merging, the VisioName of every row is preloaded so masters already in
                    // the grid are not added a second time.
                    if (merge)
                    {
                        for (k = 0; k < dataSet.Tables["shapes"].Rows.Count; k++)
                        {
                            clikedrow = dataSet.Tables["shapes"].Rows[k];
                            mastersname = clikedrow["VisioName"].ToString();
                            if (!foundmasters.ContainsKey(mastersname))
                            {
                                foundmasters.Add(mastersname, mastersname);
                            }
                        }
                    }

                    for (int i = 0; i < openstencils.FileNames.Length; i++)
                    {
                        ts_mn = null;
                        bool dodocumentclose = false;
                        try
                        {
                            // A stencil already open in Visio with the same file name, matched
                            // case-insensitively, is reused. Only documents this method opens
                            // itself are marked for closing in finally.
                            ts_mn = GetAlreadyOpenedStencil(ThevsoApplication, Utilities.getFileName(openstencils.FileNames[i]));
                            if (ts_mn == null)
                            {
                                // The flags are OR-ed and cast to short as OpenEx takes them,
                                // opening the stencil read-only and docked.
                                ts_mn = ThevsoApplication.Documents.OpenEx(openstencils.FileNames[i], (short)(VisOpenSaveArgs.visOpenRO | VisOpenSaveArgs.visOpenDocked));
                                dodocumentclose = true;
                            }

                            mastersshapedata = new Hashtable();

                            // Hashtable.Add throws on a duplicate key. If two chosen files share a
                            // document name, the second fails into the per-file handlers below and
                            // the loop goes on to the next file.
                            stencilssectionandmasters.Add(ts_mn.Name, mastersshapedata);

                            foreach (Master mastershape in ts_mn.Masters)
                            {
                                if (!foundmasters.ContainsKey(mastershape.Name))
                                {
                                    MasterShapeData msd = new MasterShapeData();
                                    // A master that is a pool gets MainCategory 1, otherwise a
                                    // lane gets 2; any other master keeps the MasterShapeData
                                    // default.
                                    if (IDSheetShapes.IsShapeAPool(mastershape))
                                    {
                                        msd.MainCategory = 1;
                                    }
                                    else if (IDSheetShapes.IsShapeALane(mastershape))
                                    {
                                        msd.MainCategory = 2;
                                    }
                                    mastersshapedata.Add(mastershape.Name, msd);
                                    foundmasters.Add(mastershape.Name, mastershape.Name);
                                }
                            }
                        }
                        catch (VelteviaException bex)
                        {
                            // Per-file errors are logged and not rethrown, so one unreadable file
                            // does not stop the remaining files from loading.
                            bex.TraceError();
                        }
                        catch (Exception ex)
                        {
                            VelteviaException bex = new VelteviaException(ex);
                            bex.ProcessError();
                        }
                        finally
                        {
                            if (dodocumentclose) ts_mn.Close();
                        }
                    }

                    // reloadGrid runs even if every file failed, in which case it receives an
                    // empty table.
                    reloadGrid(stencilssectionandmasters, merge);
                    fillComboBoxes(2);
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw (bex);
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw (bex);
            }
		}



        /// <summary>
        /// Walks Visio's 1-based Documents collection and returns the first stencil-type document
        /// whose name equals docName, ignoring case. It returns null when app is null or nothing
        /// matches.
        /// </summary>
        private Document GetAlreadyOpenedStencil(Microsoft.Office.Interop.Visio.Application app, string docName)
        {
            Document openeddocument = null;
            if (app != null)
            {
                try
                {
                    for (int j = 1; j <= app.Documents.Count; j++)
                    {
                        Document docij = app.Documents[j];
                        if ((docij.Type == VisDocumentTypes.visTypeStencil) && (String.Compare(docij.Name, docName, true) == 0))
                        {
                            openeddocument = docij;
                            break;
                        }
                    }
                }
                catch (VelteviaException bex)
                {
                    bex.TraceError();
                    throw (bex);
                }
                catch (Exception ex)
                {
                    VelteviaException bex = new VelteviaException(ex);
                    bex.ProcessError();
                    throw (bex);
                }
            }
            return openeddocument;
        }

        /// <summary>
        /// Returns a Layout for the active document only when that document is a drawing and the
        /// layout has shapes; otherwise it returns null. With withwarnings true, the same "no
        /// current sheet" message is shown in both failure cases.
        /// </summary>
        private Layout GenerateLayout(bool withwarnings)
        {
            Layout thelayout = null;
			try
			{
				Document thedoc=ThevsoApplication.ActiveDocument;            
            
                if ((thedoc==null) || (thedoc.Type!=VisDocumentTypes.visTypeDrawing))
				{
                    if (withwarnings) 
					{
						MessageBox.Show(GUILanguage.Instance.GetMessageString("msgWarnNoCurrentSheet"), GUILanguage.Instance.GetMessageString("titleVelteviaMapping") ,MessageBoxButtons.OK,MessageBoxIcon.Warning);                
					}
					return null;
				}
            
				thelayout=new Layout(ThevsoApplication);

                if (thelayout.HasShapes() == false)
				{
					if (withwarnings)
					{
						MessageBox.Show(GUILanguage.Instance.GetMessageString("msgWarnNoCurrentSheet"), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.OK,MessageBoxIcon.Warning);                
					}
					return null;
				}

                return thelayout;
			}
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw (bex);
            }
			catch(Exception ex)
			{
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw (bex);
			}
        }

        /// <summary>
        /// Reads shapes and connectors from the active drawing and collects distinct MappingShape
        /// entries in a SortedList keyed by GetHashCode, then hands them to reloadMappingGrid. It
        /// returns false only when GenerateLayout gives null; any other failure is thrown.
        /// </summary>
        private bool loadSheetShapes(bool merge)
        {
            Layout thelayout = GenerateLayout(true);
            if (thelayout == null) return false;

            Structure structure;
            XmlElement processelement;
            SortedList existingstencils;
            XmlNodeList mappingshapelist;
            int x;
            XmlNode visioShape;
            MappingShape currentshapedata;
            int nshapecolor;
            XmlNodeList nodeslist;
            string shape;
            MasterShapeData shapeFamily;
            string bpmnType;
            MappingShape newshapedata;
            MappingShape mdshape;
            XmlNodeList auxconlist;

            bool returnstate = true;

            try
            {
                structure = new Structure();

                structure.CollectShapeAttributes = false;
                processelement = structure.createAndAddProcessElement();

                structure.FilterAttributes = true;
                structure.LookForStencil = false; // This stencil data is irrelevant so that we don't shape the masters when we just want shape data.
                structure.ForMapping = true; //Only get visible shapes, etc...

                // These two calls fill processelement with node and edge elements, which getNodes
                // and getEdgesList read further down.
                structure.getDocumentShapes(processelement, thelayout);
                structure.getDocumentConnections(processelement, thelayout);

                existingstencils = new SortedList(); // Shapes currently mapped 

                // In merge mode, the existing Shape elements become MappingShape entries first, so
                // shapes in the drawing that match them reuse those entries instead of being added
                // as new.
                if (merge == true) // Let's register the shapes that we have mapped taking care of repeated ones
                {
                    mappingshapelist = NShapeMap.SelectNodes("./Shape");

                    for (x = 0; x < mappingshapelist.Count; x++)
                    {
                        visioShape = mappingshapelist.Item(x);
                        currentshapedata = new MappingShape();

                        // ShapeId here is the element's position in the list, not its id
                        // attribute.
                        currentshapedata.ShapeId = x.ToString();
                        currentshapedata.ShapeName = XmlHelper.getAttributeValue(visioShape, "VisioName", "");
                        
                        nshapecolor = XmlHelper.getAttributeValue(visioShape, "ShapeColor", 0);

                        // 0 is the "no color" value that StoreShapeMappingRowInfo writes, so it is
                        // read back as Color.Empty.
                        if (nshapecolor != 0)
                            currentshapedata.ShapeColor = System.Drawing.Color.FromArgb(nshapecolor);
                        else
                            currentshapedata.ShapeColor = System.Drawing.Color.Empty;

                        currentshapedata.StencilName = XmlHelper.getAttributeValue(visioShape, "Stencil", UnknownStencil);

                        // Font fields are filled only when FontName is non-empty, which matches
                        // the way "any font" mappings are saved with empty attributes.
                        if (!XmlHelper.getAttributeValue(visioShape, "FontName", "").Equals(""))
                        {
                            currentshapedata.FontName = XmlHelper.getAttributeValue(visioShape, "FontName", "");
                            currentshapedata.FontStyle = XmlHelper.getAttributeValue(visioShape, "FontStyle", "");
                            currentshapedata.FontSize = XmlHelper.getAttributeValue(visioShape, "FontSize", "");
                            currentshapedata.FontColor = XmlHelper.getAttributeValue(visioShape, "FontColor", "");
                        }

                        // Entries are keyed by MappingShape.GetHashCode; when a later mapping
                        // produces a key already present, the first entry is kept and the later
                        // one dropped.
                        if (!existingstencils.ContainsKey(currentshapedata.GetHashCode()))
                        {
                            existingstencils.Add(currentshapedata.GetHashCode(), currentshapedata);
                        }
                    }
                }


                nodeslist = structure.getNodes(processelement);

                // This loops adds a new mapping if the shape was new or at least an allShapes entry with the stencil name for this shape.
                foreach (XmlElement element in nodeslist)
                {
                    shape = structure.getNodeShape(element);
                    // Everything from the first dot onward is cut from the name. Example:
                    // "Task.12" becomes "Task".
                    if (shape.IndexOf(".") != -1) shape = shape.Substring(0, shape.IndexOf("."));

                    shapeFamily = new MasterShapeData();
                    bpmnType = XmlHelper.getAttributeValue(element, "BPMNType", string.Empty);

                    // The BPMNType attribute gives the same categories as openStencilFiles: "Lane"
                    // sets 2 and "Pool" sets 1.
                    if (bpmnType == "Lane")
                    {
                        shapeFamily.MainCategory = 2;
                    }
                    else if (bpmnType == "Pool")
                    {
                        shapeFamily.MainCategory = 1;
                    }

                    newshapedata = new MappingShape(shape, structure.getNodeFillBackground(element), structure.getNodeFontName(element), structure.getNodeFontStyle(element), structure.getNodeFontSize(element), structure.getNodeFontColor(element), shapeFamily);

                    // Nodes whose trimmed name is empty are never added. A new key gets its
                    // stencil looked up and written back onto the element, and is stored with
                    // State 1.
                    if ((shape.Length > 0) && (!existingstencils.ContainsKey(newshapedata.GetHashCode())))
                    {
                        structure.setNodeStencilName(element, structure.obtainShapeStencil(structure.getNodeOriginalName(element), structure.getNodeMasterUniqueID(element), thelayout));
                        newshapedata.StencilName = structure.getNodeStencilName(element);
                        newshapedata.State = 1;
                        existingstencils.Add(newshapedata.GetHashCode(), newshapedata);
                    }
                    else
                    {
                        // For a key already present, the entry is reused. If its stencil is still
                        // UnknownStencil, it is resolved from this element. When the name is empty
                        // and the key is absent, the lookup returns null and nothing changes.
                        mdshape = existingstencils[newshapedata.GetHashCode()] as MappingShape;

                        if ((mdshape != null) && mdshape.StencilName.Equals(UnknownStencil))
                        {
                            mdshape.StencilName = structure.obtainShapeStencil(structure.getNodeOriginalName(element), structure.getNodeMasterUniqueID(element), thelayout);

                            if (mdshape.State != 1) mdshape.State = 2; //Look that existing have always prevalence over modified or created.
                        }
                    }
                }


                // Connectors are added to the same SortedList after the nodes, so a connector
                // whose key equals that of an earlier node or mapping reuses that entry.
                auxconlist = structure.getEdgesList(processelement);
                if (auxconlist != null)
                {
                    ProcessConnections(structure, auxconlist,existingstencils, thelayout);
                }




                // reloadMappingGrid receives the merged old entries together with the newly found
                // ones, and fillComboBoxes(2) then refreshes the combos, as the other loaders do.
                reloadMappingGrid(existingstencils, merge);
                fillComboBoxes(2);
                returnstate = true;

            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw (bex);
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw (bex);
            }

            return returnstate;
        }

        /// <summary>
        /// Applies the same add-or-resolve rule as the node loop in loadSheetShapes to connector
        /// elements. Each connector's MappingShape is built from its trimmed name and fill with
        /// empty font values and no shape family. New keys get a looked-up stencil and State 1, and
        /// existing entries with UnknownStencil get their stencil resolved.
        /// </summary>
        private void ProcessConnections(Structure structure, XmlNodeList connectionsList, SortedList existingStencils, Layout appLayout)
        {
            string shape;
            MappingShape currentshapedata, msot;

            try
            {
                foreach (XmlElement element in connectionsList)
                {
                    shape = structure.getNodeShape(element);
                    // As for nodes, the name is cut at its first dot, so "Dynamic connector.5" is
                    // keyed as "Dynamic connector".
                    if (shape.IndexOf(".") != -1) shape = shape.Substring(0, shape.IndexOf("."));

                    currentshapedata = new MappingShape(shape, structure.getNodeFillBackground(element), "", "", "", "");

                    if ((shape.Length > 0) && (!existingStencils.ContainsKey(currentshapedata.GetHashCode())))
                    {
                        structure.setNodeStencilName(element, structure.obtainShapeStencil(structure.getNodeOriginalName(element), structure.getNodeMasterUniqueID(element), appLayout));
                        currentshapedata.StencilName = structure.getNodeStencilName(element);
                        currentshapedata.State = 1;
                        existingStencils.Add(currentshapedata.GetHashCode(), currentshapedata);
                    }
                    else
                    {
                        msot = existingStencils[currentshapedata.GetHashCode()] as MappingShape;
                        
                        if ((msot != null) && (msot.StencilName == UnknownStencil))
                        {
                            if (msot.State != 1) msot.State = 2; //Look that existing have always prevalence over modified or created.

                            msot.StencilName = structure.obtainShapeStencil(structure.getNodeOriginalName(element), structure.getNodeMasterUniqueID(element), appLayout);
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw (bex);
            }
            catch (Exception ex)
            {
                VelteviaException bex = new VelteviaException(ex);
                bex.ProcessError();
                throw (bex);
            }
        } //end ProcessConnections
		#endregion
		#endregion		

       
    
	}
}
