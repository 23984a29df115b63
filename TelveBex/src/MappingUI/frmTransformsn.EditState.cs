/*
 * Controls which editing panel of the mapping form is shown, and resets, switches and synchronizes
 * its controls while a user edits mappings. Selecting a tab sets EditType from the tab's Tag: 1
 * text, 2 shape, 3 attribute definition, 4 attribute mapping, 5 data field, 6 document definition.
 * It then calls a Load method that toggles group visibility and, for types 1 to 4, calls
 * SwitchTargetShape to point the target-shape combo at the current bound row. Changing that combo
 * loads the shape's icon through GetTargetShapeIcon and, while EditType is 4, filters the
 * source-attribute combo. Reset and Save pass the current EditType to loadFormControls and Save,
 * and GeneratePattern feeds shape names and texts from a generated layout to a reusable
 * regular-expression builder dialog.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TelveBex.Engine.Structure;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using WDObject = Microsoft.Office.Interop.Word._Document;
using WDApp = Microsoft.Office.Interop.Word.ApplicationClass;
using WDNavigation = Microsoft.Office.Interop.Word.WdNavigationDirection;
using WDVariable = Microsoft.Office.Interop.Word.Variable;
using WDVariables = Microsoft.Office.Interop.Word.Variables;
using TelveBex.Engine.Context;
using TelveBex.Engine;
using System.Xml;

namespace TelveBex.MappingUI
{
  public partial class frmTransformsn : System.Windows.Forms.Form
  {
    #region Methods for the state of the form controls during editing of mappings

    /// <summary>
    /// Resets the input controls of one editing panel to default values, using the same EditType
    /// numbers as the tab handler; a value other than 1 to 6 changes nothing.
    /// </summary>
    private void clearFormControls(int EditType)
    {
      switch (EditType)
      {
        case 1:  // editing at the text level	
          {
            // GetTargetShapeIcon treats the value "0" like an empty id and shows the unknown icon,
            // so "0" serves as the no-shape selection here and in cases 2 and 4.
            comboTargetShape.SelectedValue = "0";
            chkApplyPattern.Checked = false;
            chkIsDef.Checked = false;
            tbTPattern.Text = "";
            break;
          }
        case 2:  // editing at the shape property level
          {
            cmboSourceShapeName.SelectedValue = string.Empty;
            lblColor.BackColor = SystemColors.Control;
            comboTargetShape.SelectedValue = "0";
            chkAnyFont.Checked = true;
            lblFontName.Text = "";
            lblFontStyle.Text = "";
            lblFontSize.Text = "";
            lblFontColor.Text = "";
            chkbxShouldExport.Checked = false;
            chkbxIsJoinSplit.Checked = false;
            chkbxIsReference.Checked = false;
            chkbxIsDefault.Checked = false;
            tbSPattern.Text = "";
            break;
          }
        case 3:  // editing the attribute definitions
          {
            tbAttrName.Text = string.Empty;
            tbAttrDefault.Text = string.Empty;
            tbAttrMin.Text = string.Empty;
            tbAttrMax.Text = string.Empty;
            // The default date goes back to today, while the minimum and maximum go back to
            // MINDateTime.
            dateTPDef.Value = DateTime.Today;
            dateTPMin.Value = MINDateTime;
            dateTPMax.Value = MINDateTime;
            tbTXmlNodeName.Text = string.Empty;
            txtQMin.Text = string.Empty;
            txtQMax.Text = string.Empty;
            cmboType.SelectedValue = "string";
            cmboLangs.SelectedValue = DBNull.Value;
            chkboxPreDefine.Checked = false;
            break;
          }
        case 4:  // editing the mapping of target shape to another shape
          {
            comboTargetShape.SelectedValue = "0";
            comboAMTargetShape.SelectedValue = "0";
            // The two shape combos return to "0", while the two attribute combos are set to
            // DBNull.Value.
            comboAMTargetAttr.SelectedValue = DBNull.Value;
            comboAMSourceAttr.SelectedValue = DBNull.Value;
            break;
          }
        case 5:
          {
            tbDFName.Text = string.Empty;
            tbDFDescription.Text = string.Empty;
            chkIsArray.Checked = false;
            comboDFDataType.SelectedValue = "string";
            break;
          }
        case 6:
          {
            // The Tag is cleared as well as the text, so no object attached to the box for an
            // earlier document definition stays on it.
            txtDocName.Text = string.Empty;
            txtDocName.Tag = null;
            txtNotes.Text = string.Empty;
            chkBreak.Checked = false;
            chkExport.Checked = false;
            chkActivity.Checked = false;
            chkTransition.Checked = false;
            chkPackage.Checked = false;
            chkProcess.Checked = false;
            break;
          }
      }
    }

    #endregion

    /// <summary>
    /// Maps the selected tab's Tag text to an EditType and loads that panel's controls. A Tag that
    /// matches no case sets EditType to -1 and changes no controls.
    /// </summary>
    private void tabControl1_SelectedIndexChanged(
      System.Object sender, System.EventArgs e)
    {
      try
      {
        // With no selected tab nothing is loaded and EditType keeps its previous value.
        if (tabCtlMappings.SelectedTab != null)
        {
          switch (tabCtlMappings.SelectedTab.Tag.ToString())
          {
            case "SM":	// Shape mappings
              {
                // EditType is assigned before the load call because the load call runs
                // SwitchTargetShape, and the combo's SelectedIndexChanged handler it triggers
                // reads EditType to decide whether to filter the source attribute combo.
                this.EditType = 2;
                LoadShapeMappingControls();
                break;
              }
            case "TM":      // Text mappings
              {
                this.EditType = 1;
                LoadTextMappingControls();
                break;
              }
            case "AD":	// Attribute definitions
              {
                this.EditType = 3;
                LoadAttributeDefinitionControls();
                break;
              }
            case "AM":	// Attribute mappings
              {
                this.EditType = 4;
                LoadAttributeMappingControls();
                break;
              }
            case "DF":
              {
                this.EditType = 5;
                LoadDataFieldControls();
                break;
              }
            case "DD":
              {
                this.EditType = 6;
                LoadDocumentDefinitionControls();
                break;
              }
            default:
              {
                this.EditType = -1;
                break;
              }
          }
        }
      }
      catch (VelteviaException pEx)
      {
        pEx.TraceError();
      }
      catch (Exception ex)
      {
        var be = new VelteviaException(ex);
        be.ProcessError();
      }
    }

    /// <summary>
    ///  Implements the EditType based selected index change  
    /// </summary>
    /// <param name="editType"></param>
    private void SwitchTargetShape(int editType)
    {
      // Points the target-shape combo at the shape of the current row in the data for the given
      // edit type: texts (1), shapes (2), attributes in _dsAttributes (3) or attributesMapping
      // (4). When the edited index is below 0 or the binding has no current row, it selects the
      // first item. Type 5 and unknown types leave the combo as it is. Errors are traced and
      // rethrown, so they reach the catch blocks of the tab handler.
      CurrencyManager cMan;
      try
      {
        cMan = null;
        // Guards the fallbacks below, since setting SelectedIndex to 0 on an empty combo throws
        // ArgumentOutOfRangeException.
        if (comboTargetShape.Items.Count > 0)
        {
          switch (editType)
          {
            case 5:
              {
                break;
              }
            case 1:
              {
                if (_TextEditedIndex >= 0)
                {
                  cMan = this.BindingContext[dataSet, "texts"] as CurrencyManager;
                  if (cMan.Current != null)
                  {
                    // The ShapeID is passed as a string, in line with the string values such as
                    // "0" that this code sets on the combo elsewhere.
                    comboTargetShape.SelectedValue = ((DataRowView)cMan.Current)["ShapeID"].ToString();
                  }
                  else
                  {
                    comboTargetShape.SelectedIndex = 0;
                  }
                }
                else
                {
                  comboTargetShape.SelectedIndex = 0;
                }
                break;
              }
            case 2:
              {
                if (_ShapeEditedIndex >= 0)
                {
                  cMan = this.BindingContext[dataSet, "shapes"] as CurrencyManager;
                  if (cMan.Current != null)
                  {
                    comboTargetShape.SelectedValue = ((DataRowView)cMan.Current)["ShapeID"].ToString();
                  }
                  else
                  {
                    comboTargetShape.SelectedIndex = 0;
                  }
                }
                else
                {
                  comboTargetShape.SelectedIndex = 0;
                }
                break;
              }
            case 3:
              {
                if (_AttributeEditedIndex >= 0)
                {
                  cMan = this.BindingContext[_dsAttributes, "attributes"] as CurrencyManager;
                  if (cMan.Current != null)
                  {
                    // Attribute rows are read by column position 2 rather than by name, so
                    // reordering the columns of the attributes table changes which value selects
                    // the shape.
                    comboTargetShape.SelectedValue = ((DataRowView)cMan.Current)[2].ToString();
                  }
                  else
                  {
                    comboTargetShape.SelectedIndex = 0;
                  }
                }
                else
                {
                  comboTargetShape.SelectedIndex = 0;
                }
                break;
              }
            case 4:
              {
                if (_AttributeMappingEditedIndex >= 0)
                {
                  cMan = this.BindingContext[dataSet, "attributesMapping"] as CurrencyManager;
                  if (cMan.Current != null)
                  {
                    // If DBNull.Value matches no item, the selection is cleared, so the next
                    // assignment is a real change. SelectedIndexChanged then runs and, with
                    // EditType 4, filters comboAMSourceAttr to this shape.
                    comboTargetShape.SelectedValue = DBNull.Value;
                    comboTargetShape.SelectedValue = ((DataRowView)cMan.Current)["SourceShapeId"].ToString();
                    // This must follow the shape assignment so that the filtered attribute list
                    // already holds the attributes of this shape.
                    comboAMSourceAttr.SelectedValue = ((DataRowView)cMan.Current)["SourceAttributeId"].ToString();
                  }
                  else
                  {
                    comboTargetShape.SelectedIndex = 0;
                  }
                }
                else
                {
                  comboTargetShape.SelectedIndex = 0;
                }
                break;
              }
          }
        }
      }
      catch (VelteviaException pEx)
      {
        pEx.TraceError();
        throw pEx;
      }
      catch (Exception ex)
      {
        var be = new VelteviaException(ex);
        be.ProcessError();
        throw be;
      }
    }

    #region Load Mapping controls methods

    /// <summary>
    /// Shows the target shape and regular-expression groups, hides the other panel groups and the
    /// move buttons, then syncs the target combo to the current text row.
    /// </summary>
    private void LoadTextMappingControls()
    {
      SuspendLayout();
      grpTargetShape.SuspendLayout();
      grpTargetShape.Visible = true;
      // The height is at least 72 pixels, or enough to show the icon with 5 pixels under it; for
      // example pictureTarget with Top 16 and Height 64 gives max(72, 85) = 85. The width copies
      // that of the source shape group.
      grpTargetShape.Size = new Size(grpSourceShape.Width, Math.Max(72, pictureTarget.Height + pictureTarget.Top + 5));
      //Controls for Mapping thru the relationship
      lblAMSourceAttr.Visible = false;
      lblSourceType.Visible = false;
      comboAMSourceAttr.Visible = false;
      grpMappingThru.Visible = false;
      grpSourceShape.Visible = false;
      grpRegEx.Visible = true;
      grpAttributes.Visible = false;
      grpTargetShape.ResumeLayout();
      //Controls for Mapping thru the relationship      
      ResumeLayout();
      // The flag is reset before SwitchTargetShape, whose selection change can raise
      // comboTargetShape_SelectedIndexChanged and set the flag back to true.
      _Shapehasmapchanges = false;
      comboTargetShape.Enabled = true;
      grpDataField.Visible = false;
      grpDocDef.Visible = false;
      btnMoveUp.Visible = false;
      btnMoveDown.Visible = false;
      grpMappingWordDoc.Visible = false;
      btnLeft.Visible = false;
      btnRight.Visible = false;

      SwitchTargetShape(1);
    }

    private void LoadAttributeDefinitionControls()
    {
      SuspendLayout();
      grpTargetShape.SuspendLayout();
      grpTargetShape.Visible = true;
      grpTargetShape.Size = new Size(grpSourceShape.Width, Math.Max(72, pictureTarget.Height + pictureTarget.Top + 5));
      //Controls for Mapping thru the relationship
      lblAMSourceAttr.Visible = false;
      lblSourceType.Visible = false;
      comboAMSourceAttr.Visible = false;
      grpMappingThru.Visible = false;
      grpSourceShape.Visible = false;
      grpRegEx.Visible = false;
      grpAttributes.Visible = true;
      // The target combo is disabled when the attribute definition state is 0 or 2, and enabled
      // for any other state.
      if (_AttributeDefinitionState == 0 || _AttributeDefinitionState == 2)
      {
        comboTargetShape.Enabled = false;
      }
      else
      {
        comboTargetShape.Enabled = true;
      }
      grpDataField.Visible = false;
      grpTargetShape.ResumeLayout();
      //Controls for Mapping thru the relationship      				
      grpMappingWordDoc.Visible = false;
      grpDocDef.Visible = false;
      btnMoveUp.Visible = false;
      btnMoveDown.Visible = false;
      btnLeft.Visible = false;
      btnRight.Visible = false;
      ResumeLayout();

      SwitchTargetShape(3);
    }

    private void LoadAttributeMappingControls()
    {
      SuspendLayout();
      grpTargetShape.SuspendLayout();
      grpTargetShape.Visible = true;
      comboTargetShape.Enabled = true;
      //Controls for Mapping thru the relationship
      lblSourceType.Visible = true;
      // The attribute mapping panel uses a minimum height of 100 instead of 72, while it shows the
      // source type label and the source attribute label and combo. For example, an icon bottom of
      // 85 gives 100.
      grpTargetShape.Size = new Size(grpSourceShape.Width, Math.Max(100, pictureTarget.Height + pictureTarget.Top + 5));
      lblAMSourceAttr.Visible = true;
      comboAMSourceAttr.Visible = true;
      grpMappingThru.Visible = true;
      grpSourceShape.Visible = false;
      grpRegEx.Visible = false;
      grpAttributes.Visible = false;
      grpDataField.Visible = false;
      grpTargetShape.ResumeLayout();
      //Controls for Mapping thru the relationship      
      grpDocDef.Visible = false;
      grpMappingWordDoc.Visible = false;
      btnMoveUp.Visible = false;
      btnMoveDown.Visible = false;
      btnLeft.Visible = false;
      btnRight.Visible = false;
      ResumeLayout();

      SwitchTargetShape(4);
    }

    /// <summary>
    /// The data field panel hides the target shape group and does not call SwitchTargetShape, so
    /// the combo keeps its last selection, just as SwitchTargetShape leaves it unchanged for type
    /// 5.
    /// </summary>
    private void LoadDataFieldControls()
    {
      SuspendLayout();
      grpTargetShape.Visible = false;
      comboAMSourceAttr.Visible = false;
      grpMappingThru.Visible = false;
      grpSourceShape.Visible = false;
      grpRegEx.Visible = false;
      grpAttributes.Visible = false;
      grpDataField.Visible = true;
      grpDocDef.Visible = false;
      btnMoveUp.Visible = false;
      grpMappingWordDoc.Visible = false;
      btnMoveDown.Visible = false;
      btnLeft.Visible = false;
      btnRight.Visible = false;

      ResumeLayout();
    }

    /// <summary>
    /// Among these load methods, only this one shows the move up, down, left and right buttons, and
    /// it also shows the Word document group. It does not call SwitchTargetShape.
    /// </summary>
    private void LoadDocumentDefinitionControls()
    {
      SuspendLayout();
      grpTargetShape.Visible = false;
      comboAMSourceAttr.Visible = false;
      grpMappingThru.Visible = false;
      grpSourceShape.Visible = false;
      grpRegEx.Visible = false;
      grpMappingWordDoc.Visible = true;
      grpAttributes.Visible = false;
      grpDataField.Visible = false;
      grpDocDef.Visible = true;
      btnMoveUp.Visible = true;
      btnMoveDown.Visible = true;
      btnLeft.Visible = true;
      btnRight.Visible = true;
      ResumeLayout();
    }

    /// <summary>
    /// Among these load methods, only this one shows the source shape group. It then syncs the
    /// target combo to the current shape row.
    /// </summary>
    private void LoadShapeMappingControls()
    {
      SuspendLayout();
      grpDataField.Visible = false;
      grpTargetShape.SuspendLayout();
      grpTargetShape.Visible = true;
      grpTargetShape.Size = new Size(grpSourceShape.Width, Math.Max(72, pictureTarget.Height + pictureTarget.Top + 5));
      //Controls for Mapping thru the relationship
      lblAMSourceAttr.Visible = false;
      lblSourceType.Visible = false;
      comboAMSourceAttr.Visible = false;
      grpSourceShape.Visible = true;
      grpRegEx.Visible = false;
      grpMappingWordDoc.Visible = false;
      grpMappingThru.Visible = false;
      grpAttributes.Visible = false;
      grpTargetShape.ResumeLayout();
      //Controls for Mapping thru the relationship
      ResumeLayout();
      comboTargetShape.Enabled = true;
      // It is reset after the layout calls and before SwitchTargetShape, whose selection change
      // can set it back to true.
      _Shapehasmapchanges = false;
      grpDocDef.Visible = false;
      btnMoveUp.Visible = false;
      btnMoveDown.Visible = false;
      btnLeft.Visible = false;
      btnRight.Visible = false;

      SwitchTargetShape(2);
    }
    #endregion
    /// <summary>
    /// After a Yes answer, opens the add-shape dialog in operation mode 0 with the contexts, an
    /// all-languages names source, the language list and the shape store. OK commits the dialog's
    /// shapeAttr to _dataShapes and refills the combo boxes with fillComboBoxes(1). Any other
    /// result rejects the pending changes on the names source the dialog was given.
    /// </summary>
    private void btnAddWizard_Click(object sender, System.EventArgs e)
    {
      DialogResult theResult;

      theResult = MessageBox.Show(
        GUILanguage.Instance.GetMessageString("msgPromptAddShape"),
        GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),
        MessageBoxButtons.YesNo, MessageBoxIcon.Question
        );
      if (theResult == DialogResult.Yes)
      {
        try
        {
          var theAddTargetShape = new frmAddTargetShape();
          theAddTargetShape.OperationMode = 0;
          theAddTargetShape.VelteviaContext = VelteviaContext;
          theAddTargetShape.VendorContext = VendorContext;
          theAddTargetShape.CurrentNamesDS = _dataShapes.GetShapeNamesDataSourceAllLangs();
          theAddTargetShape.LangsDataSource = GUILanguage.Instance.GetListSource("listLanguages");
          theAddTargetShape.DShapes = _dataShapes;

          if (theAddTargetShape.ShowDialog() == DialogResult.OK)
          {
            _dataShapes.CommitShape(theAddTargetShape.shapeAttr);
            fillComboBoxes(1);
          }
          else
          {
            theAddTargetShape.CurrentNamesDS.RejectChanges();
          }
        }
        catch (UnauthorizedAccessException auEx)
        {
          var be = new VelteviaException(auEx, GUILanguage.Instance.GetErrorString(4), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
          be.ProcessError();
        }
        catch (Exception ex)
        {
          var be = new VelteviaException(ex, GUILanguage.Instance.GetErrorString(5), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
          be.ProcessError();
        }
      }
    }

    /// <summary>
    /// Reloads the controls of whichever panel EditType currently names, and handles errors here
    /// without rethrowing.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
      try
      {
        loadFormControls(this.EditType);
      }
      catch (VelteviaException pEx)
      {
        pEx.TraceError();
      }
      catch (Exception ex)
      {
        var be = new VelteviaException(ex);
        be.ProcessError();
      }
    }

    /// <summary>
    /// IndexOf compares whole item objects, not display text, and a name with no match gives 0, so
    /// on a non-empty combo the result is always a valid index.
    /// </summary>
    private int GetTargetIndex(string targetshape)
    {
      int itarget = comboTargetShape.Items.IndexOf(targetshape);
      if (itarget < 0)
      {
        itarget = 0;
      }
      return itarget;
    }

    /// <summary>
    /// Determines the image to (display of) the target shape for Icon display.
    /// </summary>
    /// <param name="IconsDir">Path to the directory of Icons on the Local Computer.</param>
    /// <param name="dshapes">Instance of DataShape.</param>
    /// <param name="targetid">Shape ID of the target Shape.</param>
    /// <returns>Complete path (including file name) of the Icon associated with the targetShape.</returns>
    private string GetTargetShapeIcon(string IconsDir, DataShapes dshapes, string targetid)
    {
      // The path is built by plain concatenation, so IconsDir must end with a directory separator;
      // for example "Icons\" plus "task.gif" gives "Icons\task.gif". The unknown image is used for
      // an empty or "0" id, a shape id with no node, or a file that CheckForFile does not find. A
      // null targetid throws on Length and is wrapped and rethrown.
      string theIcon = IconsDir;
      var unknownIcon = false;
      try
      {
        if ((targetid.Length == 0) || targetid == "0")
        {
          unknownIcon = true;
        }
        else
        {
          XmlElement theShapeRow = dshapes.GetShapeNode(targetid);
          if (theShapeRow != null)
          {
            // UnknownImage is also passed to the attribute lookup, so a node without a TargetIcon
            // value gets checked against that file.
            string tmpIcon = theIcon + XmlHelper.getAttributeValue(theShapeRow, "TargetIcon", UnknownImage);
            if (Utilities.CheckForFile(tmpIcon, false))
            {
              theIcon = tmpIcon;
            }
            else
            {
              unknownIcon = true;
            }
          }
          else
          {
            unknownIcon = true;
          }
        }
        if (unknownIcon)
        {
          theIcon = theIcon + UnknownImage;
        }
        return (theIcon);
      }
      catch (VelteviaException pEx)
      {
        pEx.TraceError();
        throw pEx;
      }
      catch (Exception ex)
      {
        var be = new VelteviaException(ex);
        be.ProcessError();
        throw be;
      }
    }

    #region Image Based combo events
    /// <summary>
    ///  Shows the icon image for the currently selected item in the TargetShape combo.
    /// If no Icon is found for the item, it displays the Unknown.gif image.
    /// In case that no Unknown.gif is available it displayes an empty image.
    /// </summary>
    /// <param name="sender">Event Originator</param>
    /// <param name="e">Event parameters</param>
    private void comboTargetShape_SelectedIndexChanged(System.Object sender, System.EventArgs e)
    {
      // Sets _Shapehasmapchanges on every selection change, including changes made by code such as
      // SwitchTargetShape and clearFormControls. If the icon cannot be loaded, it tries the
      // unknown image from the export images directory, then the embedded resource, and finally
      // shows no image.
      try
      {
        _Shapehasmapchanges = true;
        if (comboTargetShape.SelectedIndex >= 0)
        {
          // The previous image is disposed first because Image.FromFile keeps its file open for
          // the lifetime of the image.
          if (pictureTarget.Image != null) pictureTarget.Image.Dispose();
          pictureTarget.Image = Image.FromFile(Path.GetFullPath(GetTargetShapeIcon(VendorContext.GetIconsDirectory, _dataShapes, comboTargetShape.SelectedValue.ToString())));
        }
      }
      catch
      {
        try
        {
          pictureTarget.Image = Image.FromFile(Path.GetFullPath(ExportContext.GetImagesDirectory + UnknownImage));
        }
        catch
        {
          try
          {
            Stream istream = this.GetType().Assembly.GetManifestResourceStream("TelveBex.Resources.Unknown.gif");
            if (istream != null)
            {
              // The stream image is copied into a new Bitmap because GDI+ needs the source stream
              // for as long as an image made from it is used, and the copy lets the stream be
              // closed.
              using (Image img = Image.FromStream(istream))
                pictureTarget.Image = new Bitmap(img);
              istream.Close();
            }
            else
            {
              pictureTarget.Image = null;
            }
          }
          catch // something very wrong
          {
            pictureTarget.Image = null;
          }
        }
      }
      // This runs even when every icon attempt failed. With a selection of "12", the filter
      // becomes "ShapeId='12'"; with no selection it becomes "ShapeId=''".
      if (this.EditType == 4)
      {
        String comboTragetConstraint = string.Empty;
        if (comboTargetShape.SelectedValue == null)
        {
          comboTragetConstraint = "ShapeId=''";
        }
        else
        {
          comboTragetConstraint = "ShapeId='" + comboTargetShape.SelectedValue.ToString() + "'";
        }
        SetComboConstraint(comboAMSourceAttr, comboTragetConstraint);
      }
    }

    // Displays the file or process information depending
    // upon which checkbox was checked.
    private void CheckForExportInformationAttribute(string destination)
    {
      // The file and process radio buttons are enabled only for the file-information and
      // process-information target shapes. Each button first follows the Enabled state of its
      // vendor checkbox, then the one that does not fit the chosen shape is disabled. The
      // destination "process" checks rbProcess when it is enabled; any other destination checks
      // rbFile. For example, the file-information shape with destination "process" disables
      // rbProcess and checks rbFile. A null selection leaves both buttons as they were.
      if (comboTargetShape.SelectedValue != null)
      {
        if (comboTargetShape.SelectedValue.ToString() == VendorContext.FileInformationID || comboTargetShape.SelectedValue.ToString() == VendorContext.ProcessInformationID)
        {
          rbFile.Enabled = VendorContext.CK_ExportAnnotatePackage.Enabled;
          rbProcess.Enabled = VendorContext.CK_ExportAnnotateProcess.Enabled;
        
          if (comboTargetShape.SelectedValue.ToString() == VendorContext.FileInformationID)
          {
            rbProcess.Enabled = false;
          }
          if (comboTargetShape.SelectedValue.ToString() == VendorContext.ProcessInformationID)
          {
            rbFile.Enabled = false;
          }
          if ((destination == "process") && (rbProcess.Enabled))
          {
            rbProcess.Checked = true;
          }
          else
          {
            rbFile.Checked = true;
          }
        
        }
        else
        {
          rbFile.Enabled = false;
          rbProcess.Enabled = false;
        }
      }
    }

    /// <summary>
    /// Keeps each grid column at least 20 pixels wide; a column dragged to 8 is set back to 20.
    /// </summary>
    private void column_WidthChanged(object sender, EventArgs e)
    {
      try
      {
        var theCol = sender as DataGridColumnStyle;
        if (theCol != null && !_usertrigerWidth)
        {
          if (theCol.Width < 20)
          {
            // The flag is raised around the assignment so that the WidthChanged event it raises is
            // ignored instead of handled again.
            _usertrigerWidth = true;
            theCol.Width = 20;
            _usertrigerWidth = false;
          }
        }
      }
      catch (VelteviaException pEx)
      {
        pEx.TraceError();
      }
      catch (Exception ex)
      {
        var be = new VelteviaException(ex);
        be.ProcessError();
      }
    }

    #endregion
    #region Button and checkbox click event handlers

    private void bSave_Click(object sender, System.EventArgs e)
    {
      try
      {
        // Saves the panel named by the current EditType and reports errors without rethrowing.
        Save(this.EditType);
      }
      catch (VelteviaException pEx)
      {
        pEx.TraceError();
      }
      catch (Exception ex)
      {
        var be = new VelteviaException(ex);
        be.ProcessError();
      }
    }

    #endregion

    /// <summary>
    /// Removes carriage returns and turns line feeds into spaces, so "A\r\nB" becomes "A B" and
    /// each shape text fits on one line of the sample table.
    /// </summary>
    private string ClearString(string str)
    {
      str = str.Replace("\r", string.Empty);
      str = str.Replace('\n', ' ');
      return str;
    }

    /// <summary>
    /// The builder dialog and its sample table are created on the first call and reused afterwards,
    /// so the samples reflect the layout as it was at first use. The pattern and options are inputs
    /// that the dialog opens with, and they are overwritten only when the dialog returns OK. Errors
    /// are traced and rethrown.
    /// </summary>
    private void GeneratePattern(ref string currentpattern, ref int currentoptions)
    {
      try
      {
        if (_regexbuilder == null)
        {
          _regexbuilder = new RegExBuilder();
          _regexbuilder.VelteviaContext = VelteviaContext;
          if (_tabletTestPattern == null)
          {
            // The sample table gets one row per node, then one per connection, each holding a
            // shape name and its cleaned text.
            _tabletTestPattern = new DataTable("shapeTexts");
            _tabletTestPattern.Columns.Add("ShapeName");
            _tabletTestPattern.Columns.Add("ShapeText");
            // When GenerateLayout returns null, the empty table is still handed to the builder.
            var theLayout = GenerateLayout(false);
            if (theLayout != null)
            {
              XmlElement theProcess = null;
              var theStructure = new Structure();
              // Shapes and then connections from the layout are written under a new process
              // element, and getNodes and getEdgesList read them back from it.
              theProcess = theStructure.createAndAddProcessElement();
              theStructure.getDocumentShapes(theProcess, theLayout);
              theStructure.getDocumentConnections(theProcess, theLayout);
              var theNodesList = theStructure.getNodes(theProcess);
              if (theNodesList.Count > 0)
              {
                foreach (XmlElement theNode in theNodesList)
                {
                  var theDataRow = _tabletTestPattern.NewRow();
                  // The shape name is cut at its first dot, so "Process.12" becomes "Process", and
                  // a name without a dot is kept whole.
                  var dotIndex = theStructure.getNodeShape(theNode).IndexOf(".");
                  if (dotIndex != -1)
                  {
                    theDataRow["ShapeName"] = theStructure.getNodeShape(theNode).Substring(0, dotIndex);
                  }
                  else
                  {
                    theDataRow["ShapeName"] = theStructure.getNodeShape(theNode);
                  }
                  theDataRow["ShapeText"] = ClearString(theStructure.getNodeOriginalName(theNode));
                  _tabletTestPattern.Rows.Add(theDataRow);
                }
              }
              var theEdgesList = theStructure.getEdgesList(theProcess);
              if (theEdgesList.Count > 0)
              {
                // Connections are read with the same node accessors as shapes, so they fill the
                // same two columns.
                foreach (XmlElement theNode in theEdgesList)
                {
                  var theDataRow = _tabletTestPattern.NewRow();
                  var dotIndex = theStructure.getNodeShape(theNode).IndexOf(".");
                  if (dotIndex != -1)
                  {
                    theDataRow["ShapeName"] = theStructure.getNodeShape(theNode).Substring(0, dotIndex);
                  }
                  else
                  {
                    theDataRow["ShapeName"] = theStructure.getNodeShape(theNode);
                  }
                  theDataRow["ShapeText"] = ClearString(theStructure.getNodeOriginalName(theNode));
                  _tabletTestPattern.Rows.Add(theDataRow);
                }
              }
            }
            _regexbuilder.ShapeTexts = _tabletTestPattern;
          }
        }
        // The current pattern and options are loaded into the dialog before it is shown, so the
        // user edits them rather than starting from blank.
        _regexbuilder.RegExpression = currentpattern;
        _regexbuilder.RegExOptions = currentoptions;

        if (_regexbuilder.ShowDialog(this) == DialogResult.OK)
        {
          currentpattern = _regexbuilder.RegExpression;
          currentoptions = _regexbuilder.RegExOptions;
        }
      }
      catch (VelteviaException pEx)
      {
        pEx.TraceError();
        throw pEx;
      }
      catch (Exception ex)
      {
        var be = new VelteviaException(ex);
        be.ProcessError();
        throw be;
      }
    }
  }
}
