/*
 * Backs several editing zones of the transformations form. One part keeps the per-attribute
 * entries under a shape's map-through XML node and reacts to changes of the pass-through vendor.
 * Another edits data fields in a grid bound to a DataSet from _dataShapes. The largest part edits
 * the document definition, an ordered list of template documents sorted by Number, with row moves
 * and indenting delegated to an IndentLevelController. Each grid zone tracks its selected view
 * position (-1 for none) and a state flag, where 1 means the next save adds a row and 2 means it
 * edits the current one. Edit controls are filled from the CurrencyManager that the form's
 * BindingContext returns for the bound source. InitDocumentDefinition must run before
 * CreateDSDocumentDefinition, which otherwise returns false and binds nothing.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Data;

using TelveBex.Utility;
using TelveBex.Utility.Language;

using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.CustomControls;

namespace TelveBex.MappingUI
{
   public partial class frmTransformsn : Form
   {
      #region "Add Attribute Mapping From Record" methods

      /// <summary>
      /// Returns the Attribute child of shapeMapThruMode that GetAttributeMapThroughNode finds for
      /// the source and pass-through ids. If there is none, it builds one carrying SourceID and
      /// PassThruAttrID attributes and appends it. The lookup runs first so an existing entry is
      /// reused rather than appended again.
      /// </summary>
      private XmlNode EnsureAttributeMapThroughNode(XmlNode shapeMapThruMode, string sourceAttrId, string passThruAttrId)
      {
         XmlNode NattributeMapThrough;
         XmlAttribute attr;

         try
         {
            NattributeMapThrough = GetAttributeMapThroughNode(shapeMapThruMode, sourceAttrId, passThruAttrId);

            if (NattributeMapThrough == null)
            {
               // Elements and attributes are created from the parent's OwnerDocument because
               // XmlNode.AppendChild rejects nodes that belong to a different XmlDocument.
               NattributeMapThrough = shapeMapThruMode.OwnerDocument.CreateElement("Attribute");

               attr = shapeMapThruMode.OwnerDocument.CreateAttribute("SourceID");
               attr.Value = sourceAttrId;
               NattributeMapThrough.Attributes.Append(attr);

               attr = shapeMapThruMode.OwnerDocument.CreateAttribute("PassThruAttrID");
               attr.Value = passThruAttrId;
               NattributeMapThrough.Attributes.Append(attr);

               shapeMapThruMode.AppendChild(NattributeMapThrough);
            }

            return NattributeMapThrough;
         }
         catch (VelteviaException ex)
         {
            // A VelteviaException is traced and rethrown as it is, while any other exception below
            // is wrapped, processed and thrown as a VelteviaException, so callers only ever see
            // that type; most methods in this file repeat this pattern.
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      /// <summary>
      /// Looks up the map-through node for a source and target shape pair, and removes it from its
      /// parent when it has no children left, for example after RemoveAttributeNode took out its
      /// last entry. It returns null both when no node existed and when the empty node was just
      /// removed. A non-empty node is returned unchanged.
      /// </summary>
      private XmlNode CheckCollapseShapeNode(string sourceShapeId, string targetShapeId)
      {
         XmlNode NMapThroughToUpdate;

         try
         {
            NMapThroughToUpdate = GetShapeMapThroughNode(sourceShapeId, targetShapeId);

            // ChildNodes counts every kind of child node, not only Attribute elements, so only a
            // node with no children at all is collapsed.
            if ((NMapThroughToUpdate != null) && (NMapThroughToUpdate.ChildNodes.Count == 0))
            {
               NMapThroughToUpdate.ParentNode.RemoveChild(NMapThroughToUpdate);
               return null;
            }

            return NMapThroughToUpdate;
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      /// <summary>
      /// Detaches the attribute entry matched by the same lookup that EnsureAttributeMapThroughNode
      /// uses, with targetAttrId in the pass-through position; when nothing matches it does
      /// nothing.
      /// </summary>
      private void RemoveAttributeNode(XmlNode shapeMapThruMode, string sourceAttrId, string targetAttrId)
      {
         try
         {
            XmlNode NattributeMapThrough = GetAttributeMapThroughNode(shapeMapThruMode, sourceAttrId, targetAttrId);

            if (NattributeMapThrough != null)
            {
               shapeMapThruMode.RemoveChild(NattributeMapThrough);
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      #endregion

      #region Mapping Through Zone related methods

      #region Events Received

      /// <summary>
      /// Runs when the user picks a pass-through vendor. It is ignored while _LoadingMappingThrough
      /// is set, when the selection is null, and when the selection equals CurrentMapThruVendor. If
      /// attribute mappings already exist, the user must confirm because switching vendor discards
      /// them.
      /// </summary>
      private void comboPassThruVendor_SelectedIndexChanged(object sender, EventArgs e)
      {
         try
         {
            if ((_LoadingMappingThrough == false) && (comboPassThruVendor.SelectedValue != null))
            {
               if (CurrentMapThruVendor != comboPassThruVendor.SelectedValue)
               {
                  bool continueProcess = true; 

                  if (dataSet.Tables["attributesMapping"].Rows.Count > 0)
                  {
                     DialogResult result = MessageBox.Show(
                        GUILanguage.Instance.GetMessageString("msgWarnVendorChange"),
                        GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);

                     if (result == DialogResult.No)
                        continueProcess = false;
                  }

                  if (continueProcess == true)
                  {
                     // CurrentMapThruVendor is updated before the mapping rows are cleared, so the
                     // stored vendor and the emptied mappings change together.
                     CurrentMapThruVendor = comboPassThruVendor.SelectedValue;
                     ClearCurrentMapingThrough();

                     // DBNull is the empty entry: the mappings are still cleared, but the
                     // targetVendor attribute keeps its old value and no target data is loaded.
                     if (comboPassThruVendor.SelectedValue != System.DBNull.Value)
                     {
                        SetTargetMapThruVendor(comboPassThruVendor.SelectedValue.ToString());
                        LoadPassThrougTargetData();
                     }
                  }
                  else
                  {
                     // On refusal the combo is set back to the previous vendor, so the visible
                     // choice matches the mappings that were kept.
                     comboPassThruVendor.SelectedValue = CurrentMapThruVendor;
                  }
               }
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      /// <summary>
      /// Deletes every row of the attributesMapping table, walking from the last index down to
      /// zero.
      /// </summary>
      private void ClearCurrentMapingThrough()
      {
         try
         {
            DataTable dt = dataSet.Tables["attributesMapping"];

            // The loop runs backwards because DataRow.Delete on a row in the Added state removes
            // it from the collection at once and shifts later indices. With rows 0 to 2 all newly
            // added, deleting 2, then 1, then 0 always hits a valid index. Rows loaded earlier are
            // only marked Deleted and stay in the collection.
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
               dt.Rows[i].Delete();
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      private void SetTargetMapThruVendor(string newvendor)
      {
         // Stores the chosen vendor in the targetVendor attribute of the NMapThrough node through
         // XmlHelper.
         XmlHelper.setAttributeValue(NMapThrough, "targetVendor", newvendor);
      }

      #endregion


      #endregion

      #region DataField Zone related methods

      /// <summary>
      /// Binds the data type combo to the language list table, with column 0 as the value and
      /// column 1 as the display text, sorted by display text. It returns false after logging any
      /// error instead of throwing, so form setup can go on.
      /// </summary>
      private bool CreateDataFieldTypes()
      {
         bool ok = true;

         try
         {
            DataTable dt = GUILanguage.Instance.GetListSource("listDataFieldTypes");
            dt.DefaultView.Sort = dt.Columns[1].ColumnName + " ASC";

            comboDFDataType.DisplayMember = dt.Columns[1].ColumnName;
            comboDFDataType.ValueMember = dt.Columns[0].ColumnName;
            // The combo is bound to DefaultView rather than to the table so that the sort set
            // above takes effect.
            comboDFDataType.DataSource = dt.DefaultView;
            // Selecting DBNull leaves no type preselected until a data field row is loaded.
            comboDFDataType.SelectedValue = System.DBNull.Value;
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            ok = false;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            ok = false;
         }

         return ok;
      }

      /// <summary>
      /// Builds the data field DataSet from _dataShapes and binds the grid to its DataFields table.
      /// If rows exist, the first one is made the edited row and its values are loaded through the
      /// click handler. Otherwise the edited index becomes -1, and zone 5, the number this region
      /// uses for data fields, is disabled and cleared. Errors are logged and reported as false.
      /// </summary>
      private bool CreateDSDataFields()
      {
         bool ok = true;

         try
         {
            _dsDataFields = _dataShapes.CreateDSDataFields();
            // The Name sort is set on the DataViewManager settings before binding, so the grid and
            // its CurrencyManager list rows by Name.
            _dsDataFields.DefaultViewManager.DataViewSettings[0].Sort = "Name ASC";

            dgDataField.SetDataBinding(_dsDataFields, "DataFields");
            Utilities.ResizeColumnsInGrid(dgDataField, "DataFields", null);

            if (_dsDataFields.Tables[0].Rows.Count > 0)
            {
               _DataFieldEditedIndex = 0;
               dgDataField_Click(dgDataField, System.EventArgs.Empty);
            }
            else
            {
               _DataFieldEditedIndex = -1;
               EnableDisableEditZone(false, 5);
               clearFormControls(5);
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            ok = false;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            ok = false;
         }

         return ok;
      }
      
      /// <summary>
      /// Loads the data field controls for zone 5. Errors are logged and not rethrown, so a click
      /// never raises out of the event handler.
      /// </summary>
      private void dgDataField_Click(object sender, System.EventArgs e)
      {
         try
         {
            loadFormControls(5);
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
         }
      }

      /// <summary>
      /// Removes the row at _DataFieldEditedIndex from the CurrencyManager's list. That list is the
      /// sorted view, so the index must be a view position and not a table index. Afterwards no row
      /// is being edited and the state returns to 0. A negative index makes it do nothing.
      /// </summary>
      private void RemoveDataField()
      {
         if (_DataFieldEditedIndex >= 0)
         {
            try
            {
               CurrencyManager dsCM = this.BindingContext[_dsDataFields, "DataFields"] as CurrencyManager;
               dsCM.List.RemoveAt(_DataFieldEditedIndex);
               _DataFieldEditedIndex = -1;
               _DataFieldState = 0;
            }
            catch (VelteviaException ex)
            {
               ex.TraceError();
               throw ex;
            }
            catch (Exception ex)
            {
               VelteviaException bex = new VelteviaException(ex);
               bex.ProcessError();
               throw bex;
            }
         }
      }
      
      private bool ValidateDataField()
      {
         return true;
      }

      /// <summary>
      /// Writes the edit controls into the data field table. In state 1 a new view row is added and
      /// given a fresh ID from _dataShapes. In any other state the current row is overwritten. It
      /// then moves the grid selection to the saved row.
      /// </summary>
      private void SaveDataField()
      {
         try
         {
            if (ValidateDataField())
            {
               CurrencyManager dsCM = this.BindingContext[_dsDataFields, "DataFields"] as CurrencyManager;
               DataRowView dr = null;
               DataView view = dsCM.List as DataView;
               DataRow originalDR = null;

               if (_DataFieldState == 1)
               {
                  dr = view.AddNew();
               }
               else
               {
                  dr = dsCM.Current as DataRowView;
               }

               if (dr == null)
                  return;

               // The underlying DataRow is kept because ending the edit re-sorts the view by Name,
               // and the row's position may change while its DataRow stays the same.
               originalDR = dr.Row;
               dr.BeginEdit();

               if (_DataFieldState == 1)
               {
                  dr["ID"] = _dataShapes.GetNewUniqueID();
               }

               dr["Name"] = tbDFName.Text;
               dr["Description"] = tbDFDescription.Text;
               // TypeID takes the combo's value column and TypeName its displayed text, so the row
               // holds both the key and the label.
               dr["TypeID"] = comboDFDataType.SelectedValue;
               dr["TypeName"] = comboDFDataType.Text;
               dr["IsArray"] = chkIsArray.Checked;

               dr.EndEdit();

               _DataFieldState = 2;
               // SetGridSelectedItem relocates originalDR in the re-sorted list. If it returns -1,
               // the state drops to 0 so the next save does not overwrite an unrelated current
               // row.
               _DataFieldEditedIndex = SetGridSelectedItem(dgDataField, dsCM, originalDR);

               if (_DataFieldEditedIndex == -1)
               {
                  _DataFieldState = 0;
               }
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      /// <summary>
      /// Copies the current data field row into the edit controls and switches to state 2, so a
      /// following SaveDataField edits this row in place. It does nothing while the CurrencyManager
      /// has no valid position.
      /// </summary>
      private void FillDataFieldControls()
      {
         try
         {
            CurrencyManager dsCM = this.BindingContext[_dsDataFields, "DataFields"] as CurrencyManager;

            if (dsCM.Position >= 0 && dsCM.Current != null)
            {
               _DataFieldState = 2;

               DataRowView dr = dsCM.Current as DataRowView;

               tbDFName.Text = dr["Name"].ToString();
               tbDFDescription.Text = dr["Description"].ToString();
               chkIsArray.Checked = (bool)dr["IsArray"];

               comboDFDataType.SelectedValue = dr["TypeID"].ToString();              
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      #endregion

      #region Doc Column (template document validate)
      /// <summary>
      /// Paints a template name in red when the path in TemplateNameFull does not exist on disk.
      /// File.Exists runs each time the cell is painted. The current row, rows that are not
      /// DataRowView, and null paths keep the default brush.
      /// </summary>
      private void colDocName_BeforePaint(object sender, BeforePaintArgs args)
      {
         DataGridColumnStyle colStyle = sender as DataGridColumnStyle;
         DataGrid parent = colStyle.DataGridTableStyle.DataGrid;

         if (parent == null)
            return;

         if (parent.CurrentRowIndex == args.RowNum)
            return;

         DataRowView drv = args.DataSource.List[args.RowNum] as DataRowView;
         if (drv == null)
            return;

         if (drv["TemplateNameFull"] != System.DBNull.Value)
         {
            string file = drv["TemplateNameFull"].ToString();

            if (!File.Exists(file))
            {
               args.ForeBrush = new SolidBrush(Color.Red);
            }
         }
      }
      #endregion

      #region Document Definition methods

      /// <summary>
      /// Creates the document definition from the given file and falls back to an empty definition
      /// when Initialize fails. Because Initialize takes the path by ref, the label shows the path
      /// as it stands after that call, shortened to 32 characters. The general options are then
      /// copied into the controls.
      /// </summary>
      private bool InitDocumentDefinition(string DocDefFile)
      {
         _DocumentDefinition = new DocumentDefinition();

         if (!_DocumentDefinition.Initialize(ref DocDefFile, true))
         {
            _DocumentDefinition.InitEmpty();
         }

         lblDSName.Text = Utilities.shortenFileName(DocDefFile, 32);

         return LoadDocumentDefinitionGeneralOptions();
      }

      /// <summary>
      /// Turns hierarchical display on or off for every tree text column of the DocumentDefinition
      /// table style. When that style is absent it does nothing.
      /// </summary>
      private void SetGridWriteMode(WriteMode wMode)
      {
         DataGridTableStyle dTableStyle = dgDocDef.TableStyles["DocumentDefinition"];

         if (dTableStyle != null)
         {                        
            foreach (DataGridColumnStyle style in dTableStyle.GridColumnStyles)
            {
               if (style is DataGridTreeTextColumn)
                  ((DataGridTreeTextColumn)style).ShowHierarchical = (wMode == WriteMode.Hierachical);
            }
         }
      }

      /// <summary>
      /// Copies the UpdateTOC, PreserveCR and write mode settings into the controls; any write mode
      /// other than Flat selects the hierarchical radio button.
      /// </summary>
      private bool LoadDocumentDefinitionGeneralOptions()
      {
         chkUpdateTOC.Checked = _DocumentDefinition.UpdateTOC;
         chkDocDefCR.Checked = _DocumentDefinition.PreserveCR;

         if (_DocumentDefinition.WriteMode == WriteMode.Flat)
         {
            rdbtnFlat.Checked = true;
         }
         else
         {
            rdbtnHier.Checked = true;
         }		

         return true;
      }

      /// <summary>
      /// Binds the document definition grid to a view sorted by Number and creates the indent
      /// controller over the same table, using Id, ParentId and Number. It then loads the first row
      /// into zone 6, or disables and clears that zone when the list is empty. It returns false
      /// without binding when no initialized definition exists.
      /// </summary>
      private bool CreateDSDocumentDefinition()
      {
         bool ok = true;

         try
         {
            if (_DocumentDefinition == null || !_DocumentDefinition.Initialized)
               return false;
            _dsDocDef = _DocumentDefinition.GetDocumentDefinitionDataSource();
            // Number is the display order: saving a new row, removing rows and moving rows all
            // work on it, and view positions follow it.
            _dsDocDef.DefaultView.Sort = "Number ASC";

            dgDocDef.DataSource = _dsDocDef.DefaultView;

            indentGridController = new IndentLevelController(_dsDocDef, "Id", "ParentId", "Number");
            indentGridController.Initialize();

            Utilities.ResizeColumnsInGrid(dgDocDef, "DocumentDefinition", null);

            if (_dsDocDef.Rows.Count > 0)
            {
               _DocumentDefinitionEditedIndex = 0;
               dgDocDef_Click(dgDocDef, System.EventArgs.Empty);
            }
            else
            {
               _DocumentDefinitionEditedIndex = -1;
               EnableDisableEditZone(false, 6);
               clearFormControls(6);
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            ok = false;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            ok = false;
         }

         return ok;
      }

      private void ClearDocumentDefinitionErrors()
      {
         // Passing null to SetError clears the error icon for each control that validation may
         // flag.
         errProvTransforms.SetError(txtDocName, null);
         errProvTransforms.SetError(chkActivity, null);
         errProvTransforms.SetError(chkPackage, null);
         errProvTransforms.SetError(chkProcess, null);
         errProvTransforms.SetError(chkTransition, null);
      }

      /// <summary>
      /// Requires txtDocName.Tag to hold a path accepted by CheckForFile. Then, of the section
      /// boxes, only the first checked one in the order package, process, activity, transition is
      /// tested for a clash with another row. For example, with package and activity both checked,
      /// only ApplyPackage is looked up. Each failure sets an error icon, and the result is false
      /// if any check failed.
      /// </summary>
      private bool ValidateDocDefItem()
      {
         bool ok = true;
         ClearDocumentDefinitionErrors();

         if (txtDocName.Tag == null || !Utilities.CheckForFile(txtDocName.Tag.ToString(), false))
         {
            errProvTransforms.SetError(txtDocName, "Template document not selected.");
            ok = false;
         }

         if (chkPackage.Checked)
         {
            if (IsSectionRepresentedByOtherTemplate("ApplyPackage", _DocumentDefinitionEditedIndex))
            {
               errProvTransforms.SetError(chkPackage, "This section is represented by another document");
               ok = false;
            }			
         }
         else if (chkProcess.Checked)
         {
            if ( IsSectionRepresentedByOtherTemplate( "ApplyProcess", _DocumentDefinitionEditedIndex ) )
            {
               errProvTransforms.SetError(chkProcess, "This section is represented by another document");
               ok = false;
            }			
         }
         else if (chkActivity.Checked)
         {
            if (IsSectionRepresentedByOtherTemplate("ApplyActivity", _DocumentDefinitionEditedIndex))
            {
               errProvTransforms.SetError(chkActivity, "This section is represented by another document");
               ok = false;
            }			
         }
         else if (chkTransition.Checked)
         {
            if (IsSectionRepresentedByOtherTemplate("ApplyTransition", _DocumentDefinitionEditedIndex))
            {
               errProvTransforms.SetError(chkTransition, "This section is represented by another document");
               ok = false;
            }			
         }

         return ok;
      }

      /// <summary>
      /// Scans every row of the sorted grid view except the one at currentEditedIndex and returns
      /// true as soon as one has the named section flag set. For example, if only the row at
      /// position 1 has ApplyProcess, editing position 1 yields false and editing position 2 yields
      /// true.
      /// </summary>
      private bool IsSectionRepresentedByOtherTemplate( string sectionName, int currentEditedIndex )
      {         
         CurrencyManager dsCM = this.BindingContext[dgDocDef.DataSource] as CurrencyManager;

         for( int i=0; i < dsCM.List.Count; i++ )
         {
            DataRowView dr = dsCM.List[i] as DataRowView;
            if( i != currentEditedIndex )
            {
               if( (bool)dr[ sectionName ] == true )
                  return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Writes the edit controls into the document definition view once validation passes. State 1
      /// adds a row with a new Id; any other state overwrites the current row, and does nothing
      /// when no row is selected.
      /// </summary>
      private void SaveDocumentDefinitionItem()
      {
         try
         {
            if (ValidateDocDefItem())
            {
               CurrencyManager dsCM = this.BindingContext[dgDocDef.DataSource] as CurrencyManager;
               DataRowView dr = null;
               DataView view = dsCM.List as DataView;

               if (_DocumentDefinitionState == 1)
               {
                  dr = view.AddNew();
               }
               else
               {
                  if (_DocumentDefinitionEditedIndex < 0 || dsCM.Current == null)
                     return;

                  dr = dsCM.Current as DataRowView;
               }

               dr.BeginEdit();

               if (_DocumentDefinitionState == 1)
               {
                  dr["Id"] = _dataShapes.GetNewUniqueID();
                  // After AddNew the list count includes the new row. With three existing rows
                  // numbered 1 to 3, the new row gets 4 and sorts last.
                  dr["Number"] = dsCM.List.Count;
               }

               // TemplateName holds only the file name, while TemplateNameFull keeps the full path
               // from the Tag, which the paint check and FillDocumentDefinitionControls rely on.
               dr["TemplateName"] = Path.GetFileName(txtDocName.Text);
               dr["TemplateNameFull"] = txtDocName.Tag.ToString();
               dr["Notes"] = txtNotes.Text;
               dr["Break"] = chkBreak.Checked;
               dr["Export"] = chkExport.Checked;							
               dr["ApplyPackage"] = chkPackage.Checked;
               dr["ApplyProcess"] = chkProcess.Checked;
               dr["ApplyActivity"] = chkActivity.Checked;
               dr["ApplyTransition"] = chkTransition.Checked;

               dr.EndEdit();

               _DocumentDefinitionState = 2;

               // Set new selected index since the dataview is sorted and the index my not coincide with the 
               // dataset index.
               for (int i = 0; i < view.Count; i++)
               {
                  if (view[i].Equals(dr))
                  {
                     dsCM.Position = i;
                     _DocumentDefinitionEditedIndex = i;
                     dgDocDef.CurrentRowIndex = i;
                     dgDocDef.Select(i);

                     break;
                  }
               }
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      /// <summary>
      /// Commits the row being edited, then copies the general options and the grid's table into
      /// _DocumentDefinition. A failed validation only skips the row commit and the options are
      /// still stored. Errors are logged and not rethrown.
      /// </summary>
      private void SaveDocumentDefinitionToStore()
      {
         try
         {       
            SaveDocumentDefinitionItem();

            _DocumentDefinition.PreserveCR = chkDocDefCR.Checked;
            _DocumentDefinition.UpdateTOC = chkUpdateTOC.Checked;
            _DocumentDefinition.WriteMode = rdbtnHier.Checked ? WriteMode.Hierachical : WriteMode.Flat ;

            if (_DocumentDefinition != null) 
            {
               _DocumentDefinition.UpdateDocumentDefinitionDataSource(_dsDocDef);
            }					
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
         }
      }

      /// <summary>
      /// Loads the current document definition row into the edit controls and sets state 2. Both
      /// Text and Tag receive the full template path, and validation and saving read the Tag.
      /// </summary>
      private void FillDocumentDefinitionControls()
      {
         try
         {
            CurrencyManager dsCM = this.BindingContext[dgDocDef.DataSource] as CurrencyManager;

            if (dsCM.Position >= 0 && dsCM.Current != null)
            {
               _DocumentDefinitionState = 2;

               DataRowView dr = dsCM.Current as DataRowView;

               // use full path for display
               txtDocName.Text = dr["TemplateNameFull"].ToString();
               txtDocName.Tag = dr["TemplateNameFull"];

               txtNotes.Text = dr["Notes"].ToString();
               chkBreak.Checked=(bool)dr["Break"];
               chkExport.Checked=(bool)dr["Export"];

               chkActivity.Checked = (bool)dr["ApplyActivity"];
               chkTransition.Checked = (bool)dr["ApplyTransition"];
               chkProcess.Checked = (bool)dr["ApplyProcess"];
               chkPackage.Checked = (bool)dr["ApplyPackage"];
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      /// <summary>
      /// Removes the edited row from the sorted view and then decreases Number by one for every
      /// later row, so numbering stays without gaps. For example, Numbers 1, 2, 3, 4 with position
      /// 1 removed leave 1, 3, 4, which become 1, 2, 3. Each decrement keeps the relative order, so
      /// position j still points at the next row while the loop re-sorts.
      /// </summary>
      private void RemoveDocumentDefinitionItem()
      {
         if (_DocumentDefinitionEditedIndex >= 0)
         {
            try
            {
               CurrencyManager dsCM = this.BindingContext[dgDocDef.DataSource] as CurrencyManager;
               if( dsCM.Current != null )
               {
                  int removedIndex = _DocumentDefinitionEditedIndex;
                  dsCM.List.RemoveAt(_DocumentDefinitionEditedIndex);
                  _DocumentDefinitionEditedIndex = -1;
                  _DocumentDefinitionState = 0;

                  // reset the sequence for the rows
                  for(int j=removedIndex;j<dsCM.List.Count;j++)
                  {
                     DataRowView dataRowView = (DataRowView) dsCM.List[j];

                     dataRowView.BeginEdit();
                     dataRowView["Number"] = ((int)dataRowView["Number"] - 1);
                     dataRowView.EndEdit();
                  }
               }
            }
            catch (VelteviaException ex)
            {
               ex.TraceError();
               throw ex;
            }
            catch (Exception ex)
            {
               VelteviaException bex = new VelteviaException(ex);
               bex.ProcessError();
               throw bex;
            }
         }
      }
      
      /// <summary>
      /// Loads the document definition controls for zone 6. Errors are logged and not rethrown, as
      /// in dgDataField_Click.
      /// </summary>
      private void dgDocDef_Click(object sender, System.EventArgs e)
      {
         try
         {
            loadFormControls(6);
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
         }
      }      
      
      /// <summary>
      /// Puts the grid's current row and highlight back on the edited row, so what is shown matches
      /// the row the controls belong to.
      /// </summary>
      private void dgDocDef_DoubleClick(object sender, System.EventArgs e)
      {
         try
         {
            if (_DocumentDefinitionEditedIndex >= 0)
            {
               dgDocDef.CurrentRowIndex = _DocumentDefinitionEditedIndex;
               dgDocDef.Select(_DocumentDefinitionEditedIndex);
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
         }
      }

      #region "Browse" Behaviours

      /// <summary>
      /// Opens a .doc or .rtf picker that starts in the folder of the current template when that
      /// file still exists, otherwise in the document templates directory. An empty result, as on
      /// cancel, leaves the fields unchanged. The chosen full path goes into both Text and Tag.
      /// </summary>
      private void btnBrowseDoc_Click(object sender, System.EventArgs e)
      {
         try
         {
            string initialDir = ExportContext.GetDocumentTemplatesDirectory;
            if (txtDocName.Tag != null && File.Exists(txtDocName.Tag.ToString()))
            {
               initialDir = Path.GetDirectoryName(txtDocName.Tag.ToString());
            }
				
            string fileName = Utilities.GetOpenFileName("Doc File|*.doc|RTF File|*.rtf" , ".doc", "Select Document Template" , initialDir );
            if (fileName.Length > 0)
            {
               txtDocName.Text = fileName;
               txtDocName.Tag = fileName;              
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      #endregion

      #region Moving upwards and downwards (on datagrid behaviours)

      private void btnMoveUp_Click(object sender, System.EventArgs e)
      {
         try
         {		
            ClearDocumentDefinitionErrors();

            // The first row, or a missing controller, cannot move up.
            if ( _DocumentDefinitionEditedIndex <= 0 || this.indentGridController == null )
               return;

            CurrencyManager dsCM = this.BindingContext[dgDocDef.DataSource] as CurrencyManager;

            if (dsCM.Position > 0 && dsCM.Current != null )
            {	
               DataRowView currentRow = dsCM.Current as DataRowView;
               // Ascend works on the row's Id. Because the view is sorted by Number, the row's
               // position after the move is found again by DataRow identity before the selection
               // is restored.
               if( indentGridController.Ascend( ((DataRowView)dsCM.Current)["Id"].ToString() ) )
               {
                  int newPosition = GetNewIndexAfterMove(currentRow.Row, dsCM.List);

                  dsCM.Position = newPosition;
                  _DocumentDefinitionEditedIndex = newPosition;
						
                  dgDocDef.CurrentRowIndex = newPosition;
                  dgDocDef.Select(newPosition);
               }
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }
      
      /// <summary>
      /// Moves the current row down through the indent controller and reselects it at its new
      /// sorted position. It does nothing when nothing is selected, when the controller is missing,
      /// or when the row is already last.
      /// </summary>
      private void btnMoveDown_Click(object sender, System.EventArgs e)
      {
         try
         {
            ClearDocumentDefinitionErrors();

            if (_DocumentDefinitionEditedIndex < 0 || this.indentGridController == null)
               return;

            CurrencyManager dsCM = this.BindingContext[dgDocDef.DataSource] as CurrencyManager;

            if (dsCM.Position >= 0 && dsCM.Current != null)
            {
               if (dsCM.Position < dsCM.List.Count - 1)
               {
                  DataRowView rowView = dsCM.Current as DataRowView;

                  if( indentGridController.Descend( ((DataRowView)dsCM.Current)["Id"].ToString() ) )
                  {
                     int newPosition = GetNewIndexAfterMove( rowView.Row, dsCM.List );

                     _DocumentDefinitionEditedIndex = newPosition;

                     dgDocDef.CurrentRowIndex = newPosition;
                     dgDocDef.Select(newPosition);
                  }
               }
            }
         }
         catch (VelteviaException ex)
         {
            ex.TraceError();
            throw ex;
         }
         catch (Exception ex)
         {
            VelteviaException bex = new VelteviaException(ex);
            bex.ProcessError();
            throw bex;
         }
      }

      /// <summary>
      /// Returns the position of originalDR in the list by reference comparison, or 0 when it is
      /// not found, which makes the caller select the first row.
      /// </summary>
      private int GetNewIndexAfterMove( DataRow originalDR, IList currencyList )
      {
         for( int i=0; i < currencyList.Count; i++ )
         {
            if( ((DataRowView)currencyList[i]).Row == originalDR )
            {
               return i;
            }
         }
         return 0;
      }

      #endregion
      
      /// <summary>
      /// Pushes the editor's contents into the definition and saves it. Only after a successful
      /// save is the definition's path recorded in VendorContext.DocumentDefinitionFile.
      /// </summary>
      private void SaveDocumentDefinition()
      {
         SaveDocumentDefinitionToStore();

         if (_DocumentDefinition != null && _DocumentDefinition.SaveDocumentDefinition())
         {
            VendorContext.DocumentDefinitionFile = _DocumentDefinition.DocumentPath;
         }
      }

      #endregion
      #region CR / Tab Preserve

      /// <summary>
      /// Decreases the indent of the current document definition row through the controller. It
      /// does nothing without a controller or a valid position.
      /// </summary>
      private void btnLeft_Click(object sender, System.EventArgs e)
      {
         if (this.indentGridController == null)
            return;

         // left - means less indenting
         CurrencyManager dsCM = this.BindingContext[dgDocDef.DataSource] as CurrencyManager;
			
         if (dsCM.Position >= 0 && dsCM.Current != null && dsCM.Position < dsCM.List.Count)
         {			
            this.indentGridController.DecreaseIndent( ((DataRowView)dsCM.Current)["Id"].ToString() );
         }
      }
      
      /// <summary>
      /// Increases the indent of the current row. The same guards apply as for btnLeft_Click.
      /// </summary>
      private void btnRight_Click(object sender, System.EventArgs e)
      {
         if (this.indentGridController == null)
            return;

         // right - means more indenting
         CurrencyManager dsCM = this.BindingContext[dgDocDef.DataSource] as CurrencyManager;
			
         if (dsCM.Position >= 0 && dsCM.Current != null && dsCM.Position < dsCM.List.Count)
         {			
            this.indentGridController.IncreaseIndent(((DataRowView)dsCM.Current)["Id"].ToString());
         }
      }
      private void button1_Click(object sender, System.EventArgs e)
      {
         // Shows the controller's text listing of the indent levels in a message box.
         MessageBox.Show(this.indentGridController.PrintIndentLevels());
      }

      #endregion
    
      #region Action Interface Implementation
      #region radio button change - for the hierarchical grid

      /// <summary>
      /// Applies the write mode chosen by the radio buttons: tree columns show hierarchy, and the
      /// indent buttons are enabled, only in hierarchical mode. Refresh repaints the grid so the
      /// new display shows at once.
      /// </summary>
      private void rdbtnHier_CheckedChanged(object sender, System.EventArgs e)
      {
         if( rdbtnHier.Checked )
         {
            SetGridWriteMode(WriteMode.Hierachical);
            this.btnLeft.Enabled = true;
            this.btnRight.Enabled = true;
         }
         else
         {
            SetGridWriteMode(WriteMode.Flat);
            this.btnLeft.Enabled = false;
            this.btnRight.Enabled = false;
         }

         this.dgDocDef.Refresh();
      }
      #endregion

      #endregion
   }
}
