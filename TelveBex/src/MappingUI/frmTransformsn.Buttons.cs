/*
 * Handles the mapping form's buttons, grids, combo boxes and check boxes, and keeps the XML
 * mapping nodes under NShapeMap and NTextMap in step with the bound DataSet tables "shapes" and
 * "texts" and the attribute dataset. Most edits write the same value twice, once to an XML
 * attribute and once to the matching DataRow, so the grids and the saved mapping agree. Removing a
 * target shape commits the removal, refills the combos and then clears every mapping that pointed
 * at that shape. Saving a text mapping validates the pattern and stores the row, and
 * storeTextMappingControls keeps one OutputDefault row per RegEx. Event handlers report errors
 * through VelteviaException.ProcessError and return, while helpers such as
 * ClearMappingOfDeletedTargetShape rethrow so their caller sees the failure.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Web;
using TelveBex.Utility;
using TelveBex.Utility.Language;

using TelveBex.Engine.Structure;
using TelveBex.Engine.Context;
using System.Security.Cryptography                    ;

namespace TelveBex.MappingUI
{
    /// <summary>
    /// 	This form is where the users can edit the source and target shapes, 
    /// as well as the shape mapping.
    /// </summary>
	public partial class frmTransformsn : System.Windows.Forms.Form
	{
		#region Button Action Methods

        /// <summary>
        ///		This function will delete the target shape when the
        ///	Delete button is clicked, after the user confirms it.
        ///	It then clears the mapping rows that use that shape.
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        private void btnRemoveNode_Click(object sender, System.EventArgs e)
        {
            // Index 0 is never removable: with it selected nothing is deleted, but the change flag
            // at the end is still set.
            if (comboTargetShape.SelectedIndex > 0)
            {
                DataRowView vr = comboTargetShape.SelectedItem as DataRowView;
                // The third column of the bound row acts as a removable flag; when it is false the
                // user is told and the method returns before the change flag is set.
                if (!(bool)vr.Row[2])
                {
                    MessageBox.Show(GUILanguage.Instance.GetMessageString("msgTargetShNotRem"), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (DialogResult.Yes == MessageBox.Show(GUILanguage.Instance.GetMessageString("msgPromptRemoveTargetShape"),
                    GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),
                    MessageBoxButtons.YesNo, 
                    MessageBoxIcon.Question))
                {
                    try
                    {
                        // The id is read before fillComboBoxes runs, because refilling the combo
                        // replaces its items and selection, and the id is still needed to clear
                        // the mapping afterwards.
                        string targetshapeid = comboTargetShape.SelectedValue.ToString();
                        // A bare ShapeAttributes carrying only the id and state 2 is committed
                        // through _dataShapes; no other shape fields are filled in.
                        ShapeAttributes shape = DataShapesFactory.Instance.CreateShapeAttributes();
                        shape.id = targetshapeid;
                        shape.state = 2;
                        _dataShapes.CommitShape(shape);
                        this.fillComboBoxes(1);
                        // The mapping is cleared only after the shape is committed and the combos
                        // are refilled, so a failed commit skips straight to the catch and leaves
                        // the mapping untouched.
                        this.ClearMappingOfDeletedTargetShape(targetshapeid);
                        SwitchTargetShape(this.EditType);
                    }
                    #region Exception Handling

                    catch (System.UnauthorizedAccessException err)
                    {
                        // Access-denied failures use error string 4 and all others use string 5;
                        // both are processed here and not rethrown, so the form stays usable.
                        VelteviaException ex = new VelteviaException(err,
                                                                 GUILanguage.Instance.
                                                                     GetErrorString(4),
                                                                 GUILanguage.Instance.
                                                                     GetMessageString("titleVelteviaMapping"));
                        ex.ProcessError();
                    }
                    catch (System.Exception err)
                    {
                        VelteviaException ex = new VelteviaException(err,
                                                                 GUILanguage.Instance.
                                                                     GetErrorString(5),
                                                                 GUILanguage.Instance.
                                                                     GetMessageString("titleVelteviaMapping"));
                        ex.ProcessError();
                    }

                    #endregion
                }
            }
            // Runs on every click, including when nothing was selected, the user answered No or
            // the removal failed.
            _Shapehasmapchanges = true;
        }

        /// <summary>
        /// ClearMappingOfDeletedTargetShape determines which rows of the  
        /// XML Shape mapping are being affected by the user deleting
        /// a targetShape.  It will then delete or update the rows 
        /// appropriately.
        /// <param name="iTargetShapeName"></param>
        /// </summary>
        private void ClearMappingOfDeletedTargetShape(string iTargetShapeName)
        {
            // An empty id would match mapping attributes that were already emptied, so the method
            // returns at once.
            if (iTargetShapeName.Length == 0)
                return;

            try
            {
                // Collects every Shape element whose TargetShapeID equals the removed id.
                XmlNodeList tNodes = XmlHelper.getElementsByAttributeValue(NShapeMap, "Shape", "TargetShapeID",
                                                                           iTargetShapeName);

                if (tNodes != null)
                {
                    // remove targetShapeID from every node that contains it
                    foreach (XmlNode iTargetNode in tNodes)
                    {
                        // Only the attribute is blanked; the mapping element itself stays in
                        // NShapeMap with no target.
                        XmlHelper.setAttributeValue(iTargetNode, "TargetShapeID", string.Empty);
                    }
                }

                DataTable SourceShapeTable = dataSet.Tables["shapes"];
                // Each source-shape row that pointed at the removed target is reset to the "no
                // target" state: ShapeID "0" and NullShape for both name columns, the same values
                // SynchronizeDocumentShapes writes.
                foreach (DataRow shrm in SourceShapeTable.Rows)
                {
                    if (shrm["ShapeID"] != null && (shrm["ShapeID"]).Equals(iTargetShapeName))
                    {
                        shrm["ShapeID"] = "0";
                        shrm["TargetName"] = NullShape;
                        shrm["TargetTranslation"] = NullShape;
                    }
                }

                // Text rows exist only when text mapping is enabled, so the texts table is touched
                // only then.
                if (VendorContext.EnableTextMapping)
                {
                    DataTable SourceTextTable = dataSet.Tables["texts"];
                      foreach (DataRow txtrm in SourceTextTable.Rows)
                    {
                        if (txtrm["ShapeID"] != null && (txtrm["ShapeID"]).Equals(iTargetShapeName))
                        {
                            txtrm["ShapeID"] = "0";
                            txtrm["TargetName"] = NullShape;
                            txtrm["TargetTranslation"] = NullShape;
                        }
                    }
                }

                if (GuiContext.Attributes || GuiContext.AttrMapping)
                {
                    DataTable dtAttribute = _dsAttributes.Tables["attributes"];
                    // The loop runs backwards because DataRow.Delete removes newly added rows from
                    // the collection at once, which would shift later indices and skip rows in a
                    // forward loop.
                    for (int rowIdx = dtAttribute.Rows.Count - 1; rowIdx >= 0; rowIdx--)
                    {
                        DataRow attrRow = dtAttribute.Rows[rowIdx];
                        if (attrRow["ShapeID"] != null && (attrRow["ShapeID"]).Equals(iTargetShapeName))
                        {
                            // Children reached through the dataset's first relation are deleted
                            // before their parent, again from the end of the array.
                            DataRow[] rltArr = attrRow.GetChildRows(_dsAttributes.Relations[0]);
                            for (int i = rltArr.Length - 1; i >= 0; i--)
                                rltArr[i].Delete();

                            attrRow.Delete();
                        }
                    }
                }

            }
            #region Exception Handling

            catch (VelteviaException err)
            {
                // A VelteviaException is only traced and rethrown; any other exception is wrapped,
                // processed once and then thrown.
                err.TraceError();
                throw err;
            }
            catch (Exception err)
            {
                // Other exceptions are wrapped so callers only ever see VelteviaException.
                VelteviaException e = new VelteviaException(err);
                e.ProcessError();
                throw e;
            }

            #endregion
        }

        /// <summary>
        /// SynchronizeDocumentShapes checks target ids and removes tham 
        /// from mapping if the ids are not found.
        /// This is needed because the user might have imported a Design, which
        /// clears the document's shape table, but the shape mapping remains
        /// untouched.
        /// </summary>
		private	void SynchronizeDocumentShapes()
        {
            try
            {
                // Current target shapes, matched below by their "id" column against each mapping's
                // TargetShapeID.
                DataTable TargetShapeNames = _dataShapes.GetShapeNamesDataSourceCL();
                DataTable SourceShapeTable = dataSet.Tables["shapes"];

                // Only direct Shape children of the shape map are checked.
                XmlNodeList tNodes = NShapeMap.SelectNodes("./Shape");
                foreach (XmlNode iTargetNode in tNodes)
                {
                    string tTargetShapeID = XmlHelper.getAttributeValue(iTargetNode, "TargetShapeID", string.Empty);
                    if (tTargetShapeID.Length > 0)
                    {
                        // The same view is refiltered for each node. Example: a node with
                        // TargetShapeID "17" when the shape table has no row with id '17' gives
                        // Count 0, so the attribute is blanked and every "shapes" row with ShapeID
                        // '17' is reset.
                        TargetShapeNames.DefaultView.RowFilter = "id='" + tTargetShapeID + "'";
                        if (TargetShapeNames.DefaultView.Count < 1)
                        {
                            XmlHelper.setAttributeValue(iTargetNode, "TargetShapeID", string.Empty);
                            // Select returns every matching row at once, so several source rows
                            // that share the vanished target are all reset.
                            DataRow[] drows = SourceShapeTable.Select("ShapeID='" + tTargetShapeID + "'");

                            foreach (DataRow shrm in drows)
                            {
                                shrm["ShapeID"] = "0";
                                shrm["TargetName"] = NullShape;
                                shrm["TargetTranslation"] = NullShape;
                            }
                        }
                    }
                }

                if (VendorContext.EnableTextMapping)
                {
                    DataTable SourceTextTable = dataSet.Tables["texts"];
                    // The same check runs over the text map and the "texts" table, but only when
                    // text mapping is enabled.
                    XmlNodeList tTNodes = NTextMap.SelectNodes("./Shape");
                    foreach (XmlNode iTargetNode in tTNodes)
                    {
                        string tTargetShapeID = XmlHelper.getAttributeValue(iTargetNode, "TargetShapeID", string.Empty);

                        if (tTargetShapeID.Length > 0)
                        {
                            TargetShapeNames.DefaultView.RowFilter = "id='" + tTargetShapeID + "'";
                            if (TargetShapeNames.DefaultView.Count < 1)
                            {
                                XmlHelper.setAttributeValue(iTargetNode, "TargetShapeID", string.Empty);
                                DataRow[] drows = SourceTextTable.Select("ShapeID='" + tTargetShapeID + "'");
                                foreach (DataRow txtrm in drows)
                                {
                                    txtrm["ShapeID"] = "0";
                                    txtrm["TargetName"] = NullShape;
                                    txtrm["TargetTranslation"] = NullShape;
                                }
                            }
                        }
                    }
                }
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                // Same policy as ClearMappingOfDeletedTargetShape: trace and rethrow, or wrap,
                // process and throw.
                err.TraceError();
                throw err;
            }
            catch(Exception err)
            {
                VelteviaException e = new VelteviaException(err);
                e.ProcessError();
                throw e;
            }
            
            #endregion
        }
        #endregion

		#region Resize/Size Methods
		
		/// <summary>
		/// Re-fits the "shapes" grid columns to the new size; senders that are not a DataGrid are
		/// ignored.
		/// </summary>
		private void dgShapes_Resize(object sender, System.EventArgs e)
        {
            try
            {
                System.Windows.Forms.DataGrid dg = sender as System.Windows.Forms.DataGrid;
                if (dg != null)
                {
                    Utilities.ResizeColumnsInGrid(dg, "shapes", null);
                }
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
            }
            catch(Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion

        }
		
		private void dgShapes_Click(object sender, System.EventArgs e)
		{
			//find the shape node that is associated with the row clicked
			//for spreadsheet display fill in related translation control values
			try
            {
                    // Argument 2 selects the shape-mapping editors; the texts grid uses 1 for the
                    // same call.
                    loadFormControls(2);
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
            }
            catch(Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }

        private void dgShapes_DoubleClick(object sender, System.EventArgs e)
        {
            try
            {
                // -1 means no row is being edited; otherwise the grid is moved back to the edited
                // row and currentShapeMappingID is recomputed from that position.
                if (_ShapeEditedIndex != -1)
                {
                    dgShapes.CurrentRowIndex = _ShapeEditedIndex;
                    dgShapes.Select(_ShapeEditedIndex);
                    currentShapeMappingID = getShapeMappingIdByIndex(_ShapeEditedIndex);
                }
            }
            #region Exception Handling

            catch (VelteviaException err)
            {
                err.TraceError();
            }
            catch (Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }
		#endregion
		#region Combo Methods
		
		private void cmboSourceShapeName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            string shapeStencil = null;
            string shapeName = null;
            try{
                // With no selection the icon lookup gets a null name and UnknownStencil; otherwise
                // it gets the bound value and the row's "Stencil" column.
                if (cmboSourceShapeName.SelectedValue == null) {
                    shapeName = null;
                    shapeStencil = UnknownStencil;
                }
                else { 
                    shapeName = cmboSourceShapeName.SelectedValue.ToString();
                    shapeStencil = ((DataRowView) cmboSourceShapeName.SelectedItem)["Stencil"].ToString();
                }
                SetVisioIcon(shapeName, shapeStencil);
			}
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
            }
            catch(Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }

        protected void SetVisioIcon(string name, string stencilname)
        {
            try
            {
                // Returns when the name has not changed, so a new stencil with the same name
                // reloads nothing and does not set the change flag.
                if (name == lastVisioName)
                {
                    return;
                }

                if (pictureVisio.Image != null)
                {
                    // The previous image is disposed before being replaced so its GDI+ resources
                    // are released.
                    pictureVisio.Image.Dispose();
                }

                lastVisioName = name;
                // Any name change marks the shape mapping as changed, whether the user or the code
                // changed the selection.
                _Shapehasmapchanges = true;

                // The remembered stencil is replaced only by a real stencil; a null name or
                // UnknownStencil keeps the earlier one, so the next image comes from the last
                // known stencil.
                if ((name != null) && (stencilname != null) && stencilname != UnknownStencil)
                {
                    _selectedelstencil = stencilname;
                }

                if (_selectedelstencil != null)
                {

                    pictureVisio.Image = vsoImg.GetImage(_selectedelstencil, name, 48, 48);
                }
                else
                {
                    // The unknown-image file is used only when no stencil has been remembered yet.
                    pictureVisio.Image = Image.FromFile(Path.GetFullPath(ExportContext.GetImagesDirectory + UnknownImage));
                }
            }
            catch 
            {
                // Fallback chain on any failure: the unknown-image file, then the embedded
                // Unknown.gif resource, then no image at all.
                try
                {
                    pictureVisio.Image = Image.FromFile(Path.GetFullPath(ExportContext.GetImagesDirectory + UnknownImage));
                }
                catch 
                {
                    try
                    {
                        System.IO.Stream fileStream = this.GetType().Assembly.GetManifestResourceStream("TelveBex.Resources.Unknown.gif");
                        if (fileStream != null)
                        {
                            // Image.FromStream needs its stream for the image's lifetime, so a
                            // detached Bitmap copy is kept and the original is disposed before the
                            // stream is closed.
                            using (Image img = Image.FromStream(fileStream))
                                pictureVisio.Image = new Bitmap(img);
                            fileStream.Close();
                        }
                        else
                        {
                            pictureVisio.Image = null;
                        }
                    }
                    catch 
                    {
                        pictureVisio.Image = null;
                    }
                }
            }
        }
		#endregion

		#region CheckBox Methods
		private void ckAnyFont_CheckedChanged(object sender, System.EventArgs e)
		{
            try
            {
                _Shapehasmapchanges = true;

                // Checking "any font" blanks the four font labels; unchecking does not bring the
                // old values back.
                if (chkAnyFont.Checked)
                {
					lblFontName.Text="";
					lblFontStyle.Text="";
                    lblFontSize.Text ="";
                    lblFontColor.Text ="";
                }

                // enableFormControls runs for both states so the font controls follow the new
                // check state.
                enableFormControls();
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
            }
            catch(Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }
		#endregion
		#region SourceShape ButtonMethods
		private void bBuildPS_Click(object sender, System.EventArgs e)
		{
            try
            {
                string tmpVal = tbSPattern.Text;
                // The pattern and CurrentSRexOptions are both passed by ref, so the builder can
                // change either; the result is copied back into the text box.
                GeneratePattern(ref tmpVal, ref CurrentSRexOptions);
                tbSPattern.Text = tmpVal;
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
            }
            catch(Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }

        private void bDelPattern_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Only the source pattern text is cleared; CurrentSRexOptions keeps its value.
                tbSPattern.Text = string.Empty;
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
            }
            catch(Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }
        #endregion

        #region Validate/Save Mapping/Text
        /// <summary>
        /// Validates text mapping regular expression
        /// </summary>
        private bool ValidateTextMapping()
        {
            bool retval;
            try
            {
                // The old error is cleared first so a pattern that is now valid loses its error
                // icon.
                errProvTransforms.SetError(tbTPattern, null);
                retval = true;

                // RegExBuilder.IsValid decides; the error icon is set only when it returns false.
                retval = RegExBuilder.IsValid(tbTPattern.Text);
                if (!retval)
                {
                    errProvTransforms.SetError(tbTPattern,
                                               GUILanguage.Instance.GetMessageString("msgWarnRegExInvalid"));
                }

                return retval;
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
                throw err;
            }
            catch(Exception err)
            {
                VelteviaException e = new VelteviaException(err);
                e.ProcessError();
                throw e;
            }
            #endregion
        }

        private void SaveText()
        {
            try
            {
                // An invalid pattern stores nothing and leaves _Texthasmapchanges as it was.
                if (ValidateTextMapping())
                {
                    bool retval = true;
                    bool eventAdd = false;

                    // -1 means no grid row is being edited, so this save adds a new mapping.
                    if (_TextEditedIndex == -1)
                    {
                        eventAdd = true;

                        //Check for empty TargetShape ID.
                        retval = (tbTPattern.Text.Trim() != string.Empty) && 
                                  (comboTargetShape.SelectedIndex > 0);

                        if (retval)
                        {
                            string newPattern = tbTPattern.Text;
                            bool patternFound = true;

                            DataRowCollection texts = dataSet.Tables["texts"].Rows;
                            // patternFound ends false when any existing text row has the same
                            // RegEx. Example: adding "^A" when no row has it leaves it true, so
                            // the new row is checked as default; adding a second "^A" leaves the
                            // check box as the user set it.
                            for (int i = 0; i < texts.Count; i++)
                            {
                                DataRow row = texts[i];
                                if (row["RegEx"].ToString().Equals(newPattern))
                                {
                                    patternFound = false;
                                    break;
                                }
                            }

                            if (patternFound)
                            {
                                chkIsDef.Checked = true;
                            }
                        }
                    }

                    // Edits of an existing row skip the add checks, so retval stays true for them.
                    if (retval)
                    {
                        storeShapeControls(this.EditType, eventAdd);
                    }

                    // Cleared after every valid pattern, even when the add checks failed and
                    // nothing was stored.
                    _Texthasmapchanges = false;
                }
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
                throw err;
            }
            catch(Exception err)
            {
                VelteviaException e = new VelteviaException(err);
                e.ProcessError();
                throw e;
            }
            
            #endregion
        }

        /// <summary>
        /// StoreTextMappingRowInfo changes the values in the currently selected text mapping row
        /// </summary>
        private bool StoreTextMappingRowInfo(DataRowView editedRow, XmlNode editedNode, bool add, string nodeid)
        {
            bool changed = false;
            // Both the row and its XML node are needed; if either is null nothing is written and
            // false is returned.
            if (editedRow != null && editedNode != null)
            {
                // Transaction and update row
                editedRow.BeginEdit(); 

                if (add)
                {
                    // The id is written only for new rows; existing rows keep theirs.
                    editedRow["id"] = nodeid;
                }

                // An empty pattern empties RegEx and removes the RegExOptions attribute, so
                // options are never stored without a pattern.
                if (tbTPattern.Text != "")
                {
                    editedRow["RegEx"] = tbTPattern.Text;
                    XmlHelper.setAttributeValue(editedNode, "RegEx", tbTPattern.Text);
                    XmlHelper.setAttributeValue(editedNode, "RegExOptions", this.CurrentTRexOptions);
                }
                else
                {
                    editedRow["RegEx"] = "";
                    XmlHelper.setAttributeValue(editedNode, "RegEx", "");
                    if (editedNode.Attributes["RegExOptions"] != null)
                    {
                        editedNode.Attributes.Remove(editedNode.Attributes["RegExOptions"]);
                    }
                }

                string targetid = comboTargetShape.SelectedValue.ToString();
                DataRowView shape = comboTargetShape.SelectedItem as DataRowView;

                // TargetName comes from the selected shape's "defaultName" column, while
                // TargetTranslation is the text the combo displays.
                editedRow["TargetName"] = shape["defaultName"].ToString();
                editedRow["TargetTranslation"] = comboTargetShape.Text;
                XmlHelper.setAttributeValue(editedNode, "TargetShapeID", targetid);
                editedRow["ShapeID"] = targetid; // may be 0

                // The return value reports only whether OutputDefault flipped. Example: a stored
                // false with the box checked gives true; pattern or target changes alone give
                // false.
                changed = !editedRow["OutputDefault"].Equals(chkIsDef.Checked);
                editedRow["OutputDefault"] = chkIsDef.Checked;
                XmlHelper.setAttributeValue(editedNode, "OutputDefault", chkIsDef.Checked);

                // ShouldApply is written to both the row and the node, like the other fields.
                editedRow["ShouldApply"] = chkApplyPattern.Checked;
                XmlHelper.setAttributeValue(editedNode, "ShouldApply", chkApplyPattern.Checked);

                editedRow.EndEdit();
            }
            return changed;
        }
        private string getTextMappingIdByIndex(int index)
        {
            string id = string.Empty;

            // The index is a position in the CurrencyManager's view, which is the order the grid
            // shows; a negative or too-large index gives an empty string.
            if (index > -1)
            {
                CurrencyManager cmgrtxt =
                    (CurrencyManager)BindingContext[dataSet, "texts"];
                DataView txtView = (cmgrtxt.List as DataView);
                if (index < txtView.Count)
                {
                    id = txtView[index]["id"].ToString();
                }
            }
            return id;
        }
        private void storeTextMappingControls(bool add)
        {
            XmlNode newNode = null;
            string newId = null;
            bool isChanged = false;
            DataRowView editedRow = null;
            DataRow editedrow = null;

            try
            {
                // The CurrencyManager bound to "texts" is the one the grid uses, so its positions
                // and current row match the grid.
                CurrencyManager cmgrtxt =
                    (CurrencyManager)BindingContext[dataSet, "texts"];
                DataView txtView = (cmgrtxt.List as DataView);
                if (add)
                {
                    // set mapping id
                    newId = currentTextMappingID = GenerateMappingID();

                    // add new mapping row
                    newNode =
                        NTextMap.AppendChild(xmlDocument.CreateElement("", "Shape", ""));

                    // set target id
                    XmlHelper.setAttributeValue(newNode, "id", newId);

                    //Create new value and set it as current
                    editedRow = ((DataView)cmgrtxt.List).AddNew();
                    editedrow = editedRow.Row;
                    isChanged = StoreTextMappingRowInfo(editedRow, newNode, add, newId);
                }
                else
                {
                    // get currentrow
                    // always get-transaction-update node/row
                    if (currentTextMappingID.Length > 0)
                    {
                        // Moves the current position to the row whose id is currentTextMappingID;
                        // if none matches, the position stays where it was.
                        for (int cnt = 0; cnt < txtView.Count; cnt++)
                        {
                            if (txtView[cnt]["id"].ToString().Equals(currentTextMappingID))
                            {
                                cmgrtxt.Position = cnt;
                                break;
                            }
                        }
                    }

                    editedRow = cmgrtxt.Current as DataRowView;
                    editedrow = editedRow.Row;
                    newId = editedRow["id"].ToString();
                    // The XML node is found by the same id as the row, so both stores stay paired.
                    newNode = NTextMap.SelectSingleNode("./Shape[@id='" + newId + "']");
                    isChanged = StoreTextMappingRowInfo(editedRow, newNode, add, newId);
                }

                // Get responsability to be the only default target for shape-mappings
                // with the same source shape ...
                if (editedRow != null && newNode != null)
                {
                    // When this row has just become the default, every other row with the same
                    // RegEx is set to OutputDefault false in both the XML and the table. Example:
                    // rows A and B share "^x" and B is made default, so A is cleared.
                    if (isChanged && chkIsDef.Checked)
                    {
                        for (int cnt = 0; cnt < dataSet.Tables["texts"].Rows.Count; cnt++)
                        {
                            DataRow tmprow = dataSet.Tables["texts"].Rows[cnt];
                            if (editedRow.Row != tmprow && areTextsEqual(editedRow.Row, tmprow))
                            {
                                XmlNode tmpnode = NTextMap.SelectSingleNode("./Shape[@id='" + tmprow["id"] + "']");
                                XmlHelper.setAttributeValue(tmpnode, "OutputDefault", false);
                                tmprow.BeginEdit();
                                tmprow["OutputDefault"] = false;
                                tmprow.EndEdit();
                            }
                        }
                    }

                    // The check also runs after pattern edits since the last save, not only when
                    // the default flag flipped.
                    if (isChanged || _Texthasmapchanges)
                    {
                        // Show warning message if there is not a default target for this source
                        // and we got a list of them (equal sources with diferent targets)...
                        bool isdefaultfound = false;
                        int samerows = 0;
                        ArrayList savenodes = new ArrayList();
                        // Counts every row with the same RegEx, including the edited one, and
                        // collects their XML nodes in table order.
                        for (int cnt = 0; cnt < dataSet.Tables["texts"].Rows.Count; cnt++)
                        {
                            DataRow tmprow = dataSet.Tables["texts"].Rows[cnt];
                            if (areTextsEqual(editedRow.Row, tmprow))
                            {
                                samerows++;
                                savenodes.Add(NTextMap.SelectSingleNode("./Shape[@id='" + tmprow["id"] + "']"));
                                if (tmprow["OutputDefault"].Equals(true))
                                {
                                    isdefaultfound = true;
                                }
                            }
                        }

                        // Asks only when at least two rows share the pattern and none of them is
                        // the default; a single row needs no choice.
                        if (!isdefaultfound && samerows > 1)
                        {
                            if (MessageBox.Show(
                                    string.Format(GUILanguage.Instance.GetMessageString("msgPromptNoDefMap"),
                                                  editedRow["RegEx"].ToString()),
                                    GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                frmDefaultMapping defmapfrm = new frmDefaultMapping(true);
                                {
                                    defmapfrm.TargetShapes = this._dataShapes;
                                    defmapfrm.LoadType = 1;
                                    defmapfrm.ShowShape(false);
                                    defmapfrm.ShowUseDefaults(false);
                                    defmapfrm.useCancelButton();

                                    defmapfrm.VisioShapes = savenodes;
                                    if (defmapfrm.ShowDialog() == DialogResult.OK)
                                    {
                                        // The chosen index is checked against savenodes. Example:
                                        // three "^x" rows with no default, the user picks row 1,
                                        // so savenodes[1] and its table row get OutputDefault
                                        // true.
                                        if (defmapfrm.CurrentRow >= 0 && defmapfrm.CurrentRow < savenodes.Count)
                                        {
                                            XmlNode tmpnode = savenodes[defmapfrm.CurrentRow] as XmlNode;
                                            string tmpid = XmlHelper.getAttributeValue(tmpnode, "id", string.Empty);
                                            XmlHelper.setAttributeValue(tmpnode, "OutputDefault", true);
                                            DataRow[] tmprow = dataSet.Tables["texts"].Select("ID='" + tmpid + "'");
                                            tmprow[0].BeginEdit();
                                            tmprow[0]["OutputDefault"] = true;
                                            tmprow[0].EndEdit();
                                            // If the chosen row is the one being edited, the check
                                            // box is updated to match it.
                                            if (tmpid == newId)
                                            {
                                                chkIsDef.Checked = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // update controls-datasource
                    // update the dataview we need to update index on datagrids too
                    if (add)
                    {
                        // After an add, the grid selection moves to the new row and its index
                        // becomes _TextEditedIndex.
                        _TextEditedIndex = SetGridSelectedItem(dgTexts, cmgrtxt, editedrow);
                    }
                }
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
                throw err;
            }
            catch(Exception err)
            {
                VelteviaException e = new VelteviaException(err);
                e.ProcessError();
                throw e;
            }

            #endregion
        }

        private bool areTextsEqual(DataRow row1, DataRow row2)
        {
            bool retval = false;
            // Two text rows count as the same source only when their RegEx values are equal; no
            // other column is compared.
            if (row1["RegEx"].Equals(row2["RegEx"]))
            {
                retval = true;
            }
            return retval;
        }

		#endregion
        #region TargetShape ButtonMethods
        private void bBuildPT_Click(object sender, System.EventArgs e)
        {
            try
            {
                string tmpVal = tbTPattern.Text;
                // Builds the target pattern with CurrentTRexOptions, the options
                // StoreTextMappingRowInfo later writes to the node.
                GeneratePattern(ref tmpVal, ref CurrentTRexOptions);
                tbTPattern.Text = tmpVal;
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
            }
            catch(Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }
        #endregion

		#region TargetTranslation methods

		#region DataGrid
		
		#region Events

		private void dgTexts_Click(object sender, System.EventArgs e)
		{
            try
            {
                // Argument 1 selects the text-mapping editors.
                loadFormControls(1);
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
            }
            catch(Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }

        private void dgTexts_DoubleClick(object sender, System.EventArgs e)
        {
            try
            {
                // Same as the shape grid: returns to the edited row and recomputes
                // currentTextMappingID from its position.
                if (_TextEditedIndex != -1)
                {
                    dgTexts.CurrentRowIndex = _TextEditedIndex;
                    dgTexts.Select(_TextEditedIndex);
                    currentTextMappingID = getTextMappingIdByIndex(_TextEditedIndex);
                }
            }
            #region Exception Handling

            catch (VelteviaException err)
            {
                err.TraceError();
            }
            catch (Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }

        private void dgTexts_Resize(object sender, System.EventArgs e)
        {
            try
            {
                System.Windows.Forms.DataGrid dg = sender as System.Windows.Forms.DataGrid;
                // Re-fits the "texts" grid columns; senders that are not a DataGrid are ignored.
                if (dg != null)
                    Utilities.ResizeColumnsInGrid(dg, "texts", null);
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
            }
            catch(Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }
		
		#endregion

		#endregion
        #region TextControl Events
        private void tbTPattern_TextChanged(object sender, System.EventArgs e)
        {
            // Any change, including text set by code, raises the flag that
            // storeTextMappingControls checks before looking for a default.
            _Texthasmapchanges = true;
        }
        #endregion

		#endregion

		#region Language/Type Dropdown methods
        private bool CreateDSLanguages()
        {
            bool retval = true;
            try
            {
                DataTable dt = GUILanguage.Instance.GetListSource("listLanguages");
                // Column 0 holds the value and column 1 the display text; the list is sorted by
                // the display text.
                dt.DefaultView.Sort = dt.Columns[1].ColumnName + " ASC";
                
                // Filters to the rows whose value column equals 1033, deletes the first match, and
                // AcceptChanges makes the deletion final, so that entry is not offered.
                dt.DefaultView.RowFilter = dt.Columns[0].ColumnName + "='" + (int.Parse("1033")).ToString() + "'";
                if (dt.DefaultView.Count > 0)
                {
                    dt.DefaultView.Delete(0);
                }
                // Kept aside because binding the data source below can change the selection, and
                // cmboLangs_SelectedIndexChanged rewrites LastLanguageAttribute; it is restored
                // and reselected after binding.
                string tmplallang = LastLanguageAttribute;
                dt.AcceptChanges();
                // The filter is cleared so every remaining language is listed.
                dt.DefaultView.RowFilter = string.Empty;

                cmboLangs.DisplayMember = dt.Columns[1].ColumnName;
                cmboLangs.ValueMember = dt.Columns[0].ColumnName;
                cmboLangs.DataSource = dt.DefaultView;

                LastLanguageAttribute = tmplallang;
                cmboLangs.SelectedValue = LastLanguageAttribute;

                cmboLangs.Update();
            }

            #region Exception Handling
            
            catch(VelteviaException err)
            {
                // Failures are reported and turned into a false return instead of being thrown.
                err.TraceError();
                retval = false;
            }
            catch(Exception err)
            {
                VelteviaException e = new VelteviaException(err);
                e.ProcessError();
                retval = false;
            }

            #endregion

            return retval;
        }

        private bool CreateDSAttributeTypes()
        {
            bool retval = true;

            try
            {
                DataTable dsTypes = GUILanguage.Instance.GetListSource("listAttributeTypes");
                // Types are sorted by display text; column 0 is the value and column 1 the label,
                // as with the language list.
                dsTypes.DefaultView.Sort = dsTypes.Columns[1].ColumnName + " ASC";
                
                cmboType.DisplayMember = dsTypes.Columns[1].ColumnName;
                cmboType.ValueMember = dsTypes.Columns[0].ColumnName;
                cmboType.DataSource = dsTypes.DefaultView;
                // After binding, the selected value is set to DBNull.Value instead of keeping the
                // first sorted type.
                cmboType.SelectedValue = DBNull.Value;
            }

            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
                retval = false;
            }
            catch(Exception err)
            {
                VelteviaException e = new VelteviaException(err);
                e.ProcessError();
                retval = false;
            }

            #endregion

            return retval;
        }

        private bool CreateDSAttributes()
        {
            bool retval = true;
            try
            {
                // Tables[0] holds the attribute rows shown in the grid and Tables[1] the rows
                // viewed through _vwAttrLangs; ClearMappingOfDeletedTargetShape deletes through
                // this dataset's first relation.
                _dsAttributes = this._dataShapes.CreateDSAttributes();
                // The sort is set on the view manager's first settings, which the grid binding
                // below uses.
                _dsAttributes.DefaultViewManager.DataViewSettings[0].Sort = "ShapeName, AttributeName ASC";
                dgAttributes.SetDataBinding(_dsAttributes, "attributes");
                _vwAttributes = new DataView(_dsAttributes.Tables[0]);
                _vwAttrLangs = new DataView(_dsAttributes.Tables[1]);
                Utilities.ResizeColumnsInGrid(dgAttributes, "attributes", null);
                // With rows present, the first row is marked as edited and a simulated click loads
                // it into the editors; an empty table disables and clears editor zone 3.
                if (_dsAttributes.Tables[0].Rows.Count > 0)
                {
                    _AttributeEditedIndex = 0;
                    dgAttributes_Click(dgAttributes, EventArgs.Empty);
                }
                else
                {
                    EnableDisableEditZone(false, 3);
                    clearFormControls(3);
                }
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
                retval = false;
            }
            catch(Exception err)
            {
                VelteviaException e = new VelteviaException(err);
                e.ProcessError();
                retval = false;
            }

            #endregion

            return retval;
        }

        private void cmboLangs_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // The translation for the language being left is saved first; a result of -1 puts
                // the selection back on that language and forgets it.
                if ((previousLang != null) && SaveAttributeTranslation(previousLang) == -1)
                {
                    cmboLangs.SelectedValue = previousLang;
                    previousLang = null;
                }

                // No language selected: the translation box is emptied and disabled and nothing is
                // remembered.
                if (cmboLangs.SelectedValue == null)
                {
                    LastLanguageAttribute = string.Empty;
                    previousLang = null;

                    tbAttrTrans.Enabled = false;
                    tbAttrTrans.Text = string.Empty;
                }
                else
                {
                    tbAttrTrans.Enabled = true;
                    // The new language becomes the one saved on the next change, and its
                    // translation is loaded into the box.
                    previousLang = cmboLangs.SelectedValue.ToString();
                    SetCurrentAttributeTranslation(previousLang);
                    LastLanguageAttribute = previousLang;
                }

                // Reset after loading so the loaded translation is not counted as a user edit.
                TransChanged = false;
            }
            #region Exception Handling
            
            catch(VelteviaException err)
            {
                err.TraceError();
            }
            catch(Exception err)
            {
                VelteviaException ex = new VelteviaException(err);
                ex.ProcessError();
            }

            #endregion
        }

		#endregion
	}
}
