/*
 * Drives the File menu and dialog buttons of the transforms mapping form. It opens, saves and
 * creates mapping XML files, merges stencil shapes into the current mapping, keeps a
 * most-recently-used file list and switches edit controls on and off for each edit type. The
 * current file path lives in transformsXMLFile, where an empty string means the mapping has no
 * file yet; SaveFile and SaveFileAs pass it back and forth, and setFormTitle and setFormMenu feed
 * it into the numbered recent-file slots held by VendorContext. After every new, merge or
 * open-from-recent action, SetInitialIndex reselects the first text and shape row, and then
 * loadFormControls fills the edit zone. Event handlers catch errors and report them, while most
 * helpers report and then rethrow so their caller sees the failure.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Diagnostics;
using System.Web;
using System.Data;
using System.Drawing.Printing;

#region Imports Specific to tt2byzio
using System.Collections.Generic;
using TelveBex;
using TelveBex.Engine;
using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.Utility;
using TelveBex.Utility.Language;
#endregion

namespace TelveBex.MappingUI
{
    public partial class frmTransformsn : System.Windows.Forms.Form
	{
        /// <summary>
        /// Enables or disables the edit controls for one edit type; iEnable drives most controls,
        /// but buttons that change data also require that VelteviaContext.UserLocked is false, so
        /// with iEnable true and UserLocked true btnAddWizard stays disabled. Any EditType value
        /// without a case leaves every control untouched.
        /// </summary>
        protected void EnableDisableEditZone(bool iEnable, int EditType)
        {
            switch (EditType)
            {
                case 1:
                    this.comboTargetShape.Enabled = iEnable;
                    this.tbTPattern.Enabled = iEnable;
                    this.chkApplyPattern.Enabled = iEnable;
                    this.chkIsDef.Enabled = iEnable;
                    this.btnBuildPT.Enabled = iEnable;
                    this.btnAddWizard.Enabled = iEnable && !VelteviaContext.UserLocked;
                    // Visibility of the add-wizard, translation and remove-node buttons follows
                    // the vendor and language settings only, whatever iEnable is, so these buttons
                    // stay visible while their Enabled state changes.
                    this.btnAddWizard.Visible = VendorContext.AddShapes;
                    this.btnShapeTrans.Visible = GuiContext.Languages;
                    this.btnRemoveNode.Visible = VendorContext.AddShapes;
                    // In cases 1, 2 and 3 Save and Remove are switched on even when iEnable is
                    // false, so a disabled edit zone still allows saving and removing.
                    this.btnSave.Enabled = true;
                    this.btnRemove.Enabled = true;
                    break;
                case 2:
					this.comboTargetShape.Enabled = iEnable;
                    this.btnRemoveNode.Enabled = iEnable && !VelteviaContext.UserLocked;
                    this.cmboSourceShapeName.Enabled = iEnable;
                    this.btnChooseColor.Enabled = iEnable && !VelteviaContext.UserLocked;
                    this.btnEraseColor.Enabled = iEnable && !VelteviaContext.UserLocked;
                    this.chkbxShouldExport.Enabled = iEnable;
                    this.chkbxIsReference.Enabled = iEnable;
                    this.chkbxIsDefault.Enabled = iEnable;
                    this.chkAnyFont.Enabled = iEnable && !VelteviaContext.UserLocked;
                    this.btnSetFont.Enabled = iEnable && !VelteviaContext.UserLocked;
					this.tbSPattern.Enabled = iEnable;
					this.bBuildPS.Enabled = iEnable;
					this.bDelPattern.Enabled = iEnable && !VelteviaContext.UserLocked;
                    this.btnAddWizard.Enabled = iEnable && !VelteviaContext.UserLocked;
                    this.btnAddWizard.Visible = VendorContext.AddShapes;
                    this.btnShapeTrans.Visible = GuiContext.Languages;
                    this.btnRemoveNode.Visible = VendorContext.AddShapes;
                    this.btnSave.Enabled = true;
                    this.btnRemove.Enabled = true;                    
                    break;
                case 3:
                    this.btnAddWizard.Enabled = iEnable && !VelteviaContext.UserLocked;
                    this.btnAddWizard.Visible = VendorContext.AddShapes;
                    this.btnShapeTrans.Visible = GuiContext.Languages;
                    this.btnRemoveNode.Visible = VendorContext.AddShapes;
                    this.comboTargetShape.Enabled = iEnable;
                    this.tbAttrName.Enabled = iEnable;
                    this.cmboType.Enabled = iEnable;
                    this.tbTXmlNodeName.Enabled = iEnable;
                    this.txtQMax.Enabled = iEnable;
                    this.txtQMin.Enabled = iEnable;
                    // LastLanguageAttribute is captured before cmboLangs.Enabled changes and
                    // written back after it, so whatever that change sets off leaves the
                    // remembered language attribute as it was.
                    string STempLang = LastLanguageAttribute; 
                    this.cmboLangs.Enabled = iEnable && GuiContext.Languages;
                    LastLanguageAttribute = STempLang;
                    this.chkEditable.Enabled = iEnable;
                    this.chkVisible.Enabled = iEnable;
                    this.tbAttrDefault.Enabled = iEnable;
                    this.tbAttrMin.Enabled = iEnable;
                    this.tbAttrMax.Enabled = iEnable;
                    this.dateTPDef.Enabled = iEnable;
                    this.dateTPMin.Enabled = iEnable;
                    this.dateTPMax.Enabled = iEnable;
                    this.btnSave.Enabled = true;
                    this.btnRemove.Enabled = true;
                    break;
                // Case 31 touches the same controls as case 3, but it sets Save and Remove from
                // iEnable instead of forcing them on.
                case 31:
                    this.btnAddWizard.Enabled = iEnable && !VelteviaContext.UserLocked;
                    this.btnAddWizard.Visible = VendorContext.AddShapes;
                    this.btnShapeTrans.Visible = GuiContext.Languages;
                    this.btnRemoveNode.Visible = VendorContext.AddShapes;
                    this.comboTargetShape.Enabled = iEnable;
                    this.tbAttrName.Enabled = iEnable;
                    this.cmboType.Enabled = iEnable;
                    this.tbTXmlNodeName.Enabled = iEnable;
                    this.txtQMax.Enabled = iEnable;
                    this.txtQMin.Enabled = iEnable;
                    string SLanguage = LastLanguageAttribute; 
                    this.cmboLangs.Enabled = iEnable && GuiContext.Languages;
                    LastLanguageAttribute = SLanguage;
                    this.chkEditable.Enabled = iEnable;
                    this.chkVisible.Enabled = iEnable;
                    this.tbAttrDefault.Enabled = iEnable;
                    this.tbAttrMin.Enabled = iEnable;
                    this.tbAttrMax.Enabled = iEnable;
                    this.dateTPDef.Enabled = iEnable;
                    this.dateTPMin.Enabled = iEnable;
                    this.dateTPMax.Enabled = iEnable;
                    this.btnSave.Enabled = iEnable;
                    this.btnRemove.Enabled = iEnable;
                    break;
                // Case 4 covers the attribute pass-through mapping controls and does not touch
                // Save or Remove.
                case 4:
                    this.btnAddWizard.Enabled = iEnable && !VelteviaContext.UserLocked;
                    this.btnAddWizard.Visible = VendorContext.AddShapes;
                    this.btnShapeTrans.Visible = GuiContext.Languages;
                    this.btnRemoveNode.Visible = VendorContext.AddShapes;
                    this.comboTargetShape.Enabled = iEnable;
                    this.comboAMSourceAttr.Enabled = iEnable;
                    this.comboPassThruVendor.Enabled = iEnable;
                    this.comboAMTargetShape.Enabled = iEnable;
                    this.comboAMTargetAttr.Enabled = iEnable;
                    break;
                // Cases 5 and 6 only touch their own field and document controls; the shared
                // wizard, translation and save buttons keep their state.
                case 5:
                    this.tbDFName.Enabled = iEnable;
                    this.tbDFDescription.Enabled = iEnable;
                    this.comboDFDataType.Enabled = iEnable;
                    this.chkIsArray.Enabled = iEnable;
                    break;
                case 6:
                    this.btnBrowseDoc.Enabled = iEnable;
                    this.txtNotes.Enabled = iEnable;
                    this.txtDocName.Enabled = iEnable;
                    this.chkBreak.Enabled = iEnable;
                    this.chkExport.Enabled = iEnable;
                    this.chkPackage.Enabled = iEnable;
                    this.chkProcess.Enabled = iEnable;
                    this.chkActivity.Enabled = iEnable;
                    this.chkTransition.Enabled = iEnable;
                    break;
            }
        }

        /// <summary>
        /// Turns a row position in the view bound to tablename into the integer in that row's "id"
        /// column. The row is looked up through the current binding's DataView, so tableRow counts
        /// rows in the view's sorted and filtered order, not in the underlying table.
        /// </summary>
        private int tableRow2XmlIndex(int tableRow, string tablename)
        {
            try
            {
                System.Data.DataRowView myView = (System.Data.DataRowView) this.BindingContext[dataSet,tablename].Current;
                // A value in the "id" column that cannot be converted to an integer, or a tableRow
                // outside the view, goes to the generic catch below and comes back as a
                // VelteviaException.
                object tempObject  = myView.DataView[tableRow].Row["id"];
				string id = tempObject.ToString();
                return Convert.ToInt32(id.ToString());
            }
            catch (VelteviaException exception)
            {
                // A VelteviaException is only traced and then rethrown, while any other exception
                // is wrapped, processed and then thrown as a VelteviaException, so callers only
                // ever see that type from here.
                exception.TraceError();
                throw exception;
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                    velteviaException.ProcessError();
                    throw velteviaException;
            }
        }

        private void menuItemOpen_Click(object sender, System.EventArgs e)
        {
            try
            {
				// GetOpenFileName returns an empty string when no file is chosen, and the length
				// check then leaves the current mapping and path as they were.
				string file = Utilities.GetOpenFileName("XML File|*.xml|All Files|*.*", ".xml", "Open", ExportContext.GetTransformsDirectory);
				if (file.Length > 0)
				{
					// The path is stored before openFile runs, so it is already set when the file
					// is loaded.
					transformsXMLFile = file;
					openFile(file);
				}
            }
            catch (VelteviaException exception)
            {
                	exception.TraceError();
            }
            catch (Exception exception)
            {
                    VelteviaException velteviaException = new VelteviaException(exception);
                    velteviaException.ProcessError();
            }
        }
		
        private void menuItemSaveAs_Click(object sender, System.EventArgs e)
        {
            try
            {
                // SaveFileAs itself processes and rethrows, so this catch only traces what has
                // already been reported.
                SaveFileAs();
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
        }

        private void menuItemSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                SaveFile();
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
        }

        private void menuItemPPreview_Click(object sender, System.EventArgs e)
        {
        }

        private void menuItemPrint_Click(object sender, System.EventArgs e)
        {
			try
			{
				// Printing goes through the HTML report; errors from it are reported here and are
				// not passed on.
				GenerateHtmlReport();
			}
			catch (VelteviaException exception)
			{
				exception.TraceError();
			}
			catch (Exception exception)
			{
                VelteviaException velteviaException = new VelteviaException(exception);
				velteviaException.ProcessError();
			}
        }
        
        /// <summary>
        /// Edits one of two descriptions in a modal dialog. When the document definition is shown
        /// and the document tab is active (EditType 6), it edits the document definition's
        /// FileDescription; otherwise it edits the mapping file's description.
        /// </summary>
        private void btnFileDescription_Click(object sender, System.EventArgs e)
        {
			try
			{
                TelveBex.MappingUI.frmDescription frmDescriptionObj = new TelveBex.MappingUI.frmDescription();

                // The same condition is checked again after the dialog closes, so the text is
                // written back to the same target it was read from.
                if (ShowDocDefinition && EditType == 6)
                {
                    frmDescriptionObj.textboxDescription.Text = _DocumentDefinition.FileDescription;
                    frmDescriptionObj.setFileName(_DocumentDefinition.DocumentPath);
                }
                else
                {
                    frmDescriptionObj.textboxDescription.Text = description;
                    frmDescriptionObj.setFileName(transformsXMLFile);                
                }
				// Cancelling the dialog changes nothing: the description, the tooltip and the XML
				// stay as they were.
				if (frmDescriptionObj.ShowDialog() == DialogResult.OK) 
				{
                    if (ShowDocDefinition && EditType == 6)
                    {
                        _DocumentDefinition.FileDescription = frmDescriptionObj.textboxDescription.Text;
                        ttTransforms.SetToolTip(this.btnFileDescription, frmDescriptionObj.textboxDescription.Text);
                    }
                    else
                    {
					    description = frmDescriptionObj.textboxDescription.Text;
                        ttTransforms.SetToolTip(this.btnFileDescription, description);
					    // The mapping description is also stored as the "description" attribute on
					    // the root element of xmlDocument; it only reaches disk when SaveFile
					    // writes the document.
					    XmlHelper.setAttributeValue((XmlNode) xmlDocument.DocumentElement, "description", description);
				    }
                }
			}
			catch (VelteviaException exception)
			{
				exception.TraceError();
			}
			catch(Exception exception)
			{ 
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
			}
        }
        
        /// <summary>
        /// Writes xmlDocument to transformsXMLFile and returns whether the write succeeded. With no
        /// path yet it goes through SaveFileAs, which sets the path and calls back here, so the
        /// recursion is one level deep; it returns false if the user cancels the file dialog.
        /// </summary>
        private bool SaveFile()
        {	
            bool returnValue = false;
            if (transformsXMLFile.Length == 0)
            {
                returnValue = SaveFileAs();
            }
            else
            {
                FileStream fsMapping = null;
                try 
                {
                    // FileMode.Truncate needs an existing file, so the mode is picked by whether
                    // the file is there: Create for a new file, Truncate to empty an existing one
                    // before the document is written.
                    if (!Utilities.CheckForFile(transformsXMLFile, false))
                    {
                        // FileShare.ReadWrite lets other readers and writers keep the file open
                        // while it is being written.
                        fsMapping = new FileStream(transformsXMLFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);			
                    }
                    else
                    {
                        fsMapping = new FileStream(transformsXMLFile, FileMode.Truncate, FileAccess.Write, FileShare.ReadWrite);			
                    }
                    xmlDocument.Save(fsMapping);
                    returnValue = true; //file is saved ok
                }	
                catch(UnauthorizedAccessException unauthorizedExObj)
                {
                    // Access errors and all other errors get different localized messages (error
                    // strings 4 and 5). Both are reported to the user and turned into a false
                    // result rather than thrown.
                    returnValue = false; //file is not saved ok
                    VelteviaException velteviaException = new VelteviaException(unauthorizedExObj, 
                                                    GUILanguage.Instance.GetErrorString(4), 
                                                    GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
                    velteviaException.ProcessError();
                }
                catch(Exception exception)
                {
                    returnValue = false; //file is not saved ok
                    VelteviaException velteviaException = new VelteviaException(exception, 
                                                    GUILanguage.Instance.GetErrorString(5), 
                                                    GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
                    velteviaException.ProcessError();
                }
                finally
                {
                    // The stream is closed on every path, including a failed Save, so the file
                    // handle is not left open after an error.
                    if (fsMapping != null)
                    {
                        fsMapping.Close();
                    }
                }
            }
           
            return returnValue;
        }
        
        /// <summary>
        /// Asks for a target path, makes it the current mapping file and saves through SaveFile.
        /// Returns false without touching the path or the title when the dialog returns an empty
        /// string.
        /// </summary>
        private bool SaveFileAs()
        {
            bool SaveFileAs = false;
            try 
            {
				string file = Utilities.GetSaveFileName("XML File|*.xml|All Files|*.*", ".xml", "Save As", ExportContext.GetTransformsDirectory);
				if (file.Length > 0)
				{
					transformsXMLFile = file;
                    SaveFileAs = SaveFile();
					// The title is refreshed even when SaveFile reports failure, because the path
					// has already changed to the chosen file.
					SetTitle();
				}
                return SaveFileAs;
            }
			catch (VelteviaException exception)
			{
                exception.TraceError();
                // Unlike SaveFile, this method rethrows after reporting, so the menu handler or
                // any other caller sees the exception.
                throw exception;
			}
			catch(Exception exception)
			{ 
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
                throw velteviaException;
			}
        }

        /// <summary>
        /// Commits every part of the form in a fixed order: pass-through mapping, document
        /// definition, attribute edits, shape document, then the mapping file. An exception at any
        /// step stops the later steps.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {        
            try
            {
                if (GuiContext.AttrMapping)
                {
                    // Save the Pass Through Mapping before the text and shape, if any
                    SaveAttributeMappingToStore();
                }
                
                // The definition is copied from the form into its store first, so
                // SaveDocumentDefinition writes the edited values; the vendor's
                // DocumentDefinitionFile is only repointed when that save reports success.
                if (ShowDocDefinition)
                {
                    SaveDocumentDefinitionToStore();
                    // Saving Document Definition
                    if (_DocumentDefinition != null && _DocumentDefinition.SaveDocumentDefinition())
                    {
                        VendorContext.DocumentDefinitionFile = _DocumentDefinition.DocumentPath;
                    }
                }

                // Attribute edits are only saved here when the attributes tab is the one being
                // edited; otherwise Save is not called.
                if (GuiContext.Attributes && EditType == (int)EditTypes.editAttributes)
                {
                    Save(EditType);
                }

                SaveShapeDocument();
                
                // The global data mapping is reloaded only when the mapping file was written, so a
                // failed or cancelled save leaves the loaded mapping as it was.
                if (SaveMappingFile())
			    {
                    CreateMenu.Global.ReloadDataMapping(false);
			    }

                // The form is disposed only after every save step succeeds; an exception skips
                // this and leaves the dialog open. Shown as a dialog, it is disposed by its caller
                // once ShowDialog returns.
                if (!Modal) base.Dispose();
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
        }

        /// <summary>
        /// Pushes the edited attributes into _dataShapes and saves the shape data document. It runs
        /// only when attribute editing or attribute mapping is turned on, and the update must come
        /// before the save, or the saved document would lack the latest edits.
        /// </summary>
        protected void SaveShapeDocument()
        {
            try
            {
                if (GuiContext.Attributes || GuiContext.AttrMapping)
                {
                    _dataShapes.UpdateDSAttributes(_dsAttributes);
                    _dataShapes.SaveShapeDataDocument();
                }
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
                throw exception;
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
                throw velteviaException;
            }
        }
        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            try
            {
                string helpFile = ExportContext.GetHelpFile;
                // Opens the product help file at the transforms topic anchor, with this form as
                // the parent.
                System.Windows.Forms.Help.ShowHelp(this, helpFile, "Managing Advanced Process Modeler Features.html#Transform");
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
        }

        /// <summary>
        /// Rebuilds the recent-file part of the first top-level menu. Every item below the
        /// mnuSepRecent separator is removed, then one numbered item is added for each stored slot
        /// whose file still exists; slots whose file is gone are cleared in VendorContext.
        /// </summary>
        private void setFormMenu()
        {
            try
            {
                MenuItem mnuItemMap = this.frmMenu.MenuItems[0];
                int fileNo = 0;
                bool firstRecent = true;
                // Without import support, the mode item and its companion item are taken out of
                // the menu.
                if (!GuiContext.Import)
                {
                    mnuItemMap.MenuItems.Remove(this.mnuItemMode);
                    mnuItemMap.MenuItems.Remove(this.menuItem3);
                }
                int sepPos = mnuItemMap.MenuItems.IndexOf(this.mnuSepRecent);
                int numItems = mnuItemMap.MenuItems.Count - 1;
                // Items are removed from the end back to the separator so the indexes still to be
                // removed do not shift; with 8 items and the separator at index 4, indexes 7, 6
                // and 5 are removed.
                while (numItems > sepPos) 
                {
                    mnuItemMap.MenuItems.RemoveAt(numItems);
                    numItems = numItems - 1;
                }
                // The separator stays hidden unless at least one recent file is found, so an empty
                // list shows no stray divider.
                mnuSepRecent.Visible = false;
                
                for (int no = 0; no < VendorContext.NoMaxRecentFileList; no++)
                {
                    string szFile = VendorContext.getRecentMapping(no);
                    if (szFile.Length > 0)
                    {
                        // A stored path whose file no longer exists is cleared from its slot, so
                        // it is dropped from later menus as well.
                        if (!Utilities.CheckForFile(szFile, false)) //did not find the file
                        {
                            VendorContext.setRecentMapping(no, null);
                            continue;
                        }
                        if (firstRecent)
                        {
                            mnuSepRecent.Visible = true;
                            firstRecent = false;
                        }
                        // fileNo counts only files that were found, so menu numbers stay
                        // consecutive even when stored slots are empty or cleared; the slot index
                        // is kept in the item's Tag for menuItemRecent_Click.
                        fileNo++;
                        // The leading "&" makes the number the item's keyboard accelerator.
                        string itemNo = "&" + fileNo.ToString() + " ";
                        // Item text is kept to about 32 characters: the prefix "&1 " is 3
                        // characters, so the path gets 29, and "&10 " leaves 28.
                        string szItem = itemNo + Utilities.shortenFileName(szFile, (32 - itemNo.Length));

                        MenuItem mnuItmRecFile = new MenuItem(szItem);
                        mnuItmRecFile.Tag = no;
                        mnuItmRecFile.Click += new System.EventHandler(this.menuItemRecent_Click);
                        mnuItemMap.MenuItems.Add(mnuItmRecFile);
                    }
                }
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
                throw exception;
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
                throw velteviaException;
            }
        }

        /// <summary>
        /// Sets the window title from the localized application title plus the current file name.
        /// When a file is open and it is not already in recent slot 0, it is stored there and the
        /// recent menu is rebuilt.
        /// </summary>
        private void setFormTitle()
        {
            try
            {
                this.Text = "  " + GUILanguage.Instance.GetMessageString("titleVelteviaMapping");
                if (transformsXMLFile.Length > 0)
				{
					this.Text = this.Text + ": " + Utilities.getFileName(transformsXMLFile);
					// Rebuilding only when slot 0 changes keeps repeated title refreshes for the
					// same file from redoing the menu.
					if (!VendorContext.getRecentMapping(0).Equals(transformsXMLFile))
					{
						VendorContext.setRecentMapping(0, transformsXMLFile);
						setFormMenu();
					}
				}
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
                throw exception;
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
                throw velteviaException;
            }
        }
		
        
        private void initializeTooltips()
        {
            // The description button's tooltip shows the current mapping description;
            // btnFileDescription_Click updates it whenever the description is edited.
            this.ttTransforms.SetToolTip(this.btnFileDescription, description);
        }
        
        /// <summary>
        /// Starts a new mapping with no source file: it clears all data tables and, if used, the
        /// pass-through mapping, drops the file path, loads an empty XML document with predefined
        /// nodes and reselects the shape tab. Unlike the other menu handlers, it rethrows after
        /// reporting.
        /// </summary>
        private void mnuItmNewEmpty_Click(object sender, EventArgs e)
        {
            try
            {
				ClearMappings();
                if (GuiContext.AttrMapping)
                {
                    ClearPassThroughMapping();
                }
                transformsXMLFile = "";
				SetTitle();
				loadEmptyXMLDocument();
                addPredefinedNodesToNewDocument();
                fillComboBoxes((int)EditTypes.editShapes);
				// Setting the tab index to -1 before 0 makes sure the selection really changes, so
				// the tab-change handling runs even when tab 0 was already selected; EditType is
				// set in between so that handling sees the shapes edit type.
				tabCtlMappings.SelectedIndex = -1;
				EditType= (int)EditTypes.editShapes;
                tabCtlMappings.SelectedIndex = 0;
                Utilities.ResizeColumnsInGrid(this.dgShapes, "shapes",null);
                SetInitialIndex((int) EditTypes.editShapes);
                // The texts grid is only sized and reselected when text mapping is enabled.
                if (VendorContext.EnableTextMapping)
                {
                    Utilities.ResizeColumnsInGrid(this.dgTexts, "texts", null);
                    SetInitialIndex((int)EditTypes.editTexts);
                }
                
                // loadFormControls runs last, after SetInitialIndex has chosen the first rows, so
                // the edit zone shows the selected row.
                loadFormControls(EditType);
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
                throw exception;
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
                throw velteviaException;
            }
        }

        private void Rebind()
        {
            try
            {
				// Rebinds both grids to the "shapes" and "texts" tables of dataSet, so they show
				// those tables again.
				dgShapes.SetDataBinding(dataSet, "shapes");  
				dgTexts.SetDataBinding(dataSet, "texts");
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
                throw exception;
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
                throw velteviaException;
            }
        }

        /// <summary>
        /// Merges shapes from the current sheet into the mapping, showing a wait cursor meanwhile;
        /// the finally block restores the default cursor whether or not loading succeeds.
        /// </summary>
        private void mergeCurrentSheet_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // Update repaints the form before the long load, so the wait cursor and current
                // state are drawn first.
                this.Update();
                loadSheetShapes(true);
                if (VendorContext.EnableTextMapping)
                {
                    SetInitialIndex((int)EditTypes.editTexts);
                }
                // In this handler and the others below, the shape grid is reselected after the
                // text grid, so the shape row's click handling is the last to run before
                // loadFormControls reads EditType.
                SetInitialIndex((int)EditTypes.editShapes);
                loadFormControls(EditType);
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void mnuItmMergeFromDisk_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Passing true here, as in the other merge handlers, while the "new" handlers pass
                // false, is the only difference between a merge and a new load in these calls.
                openStencilFiles(true);
                if (VendorContext.EnableTextMapping)
                {
                    SetInitialIndex((int)EditTypes.editTexts);
                }
                SetInitialIndex((int)EditTypes.editShapes);
                loadFormControls(EditType);
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
        }

        private void mnuItmMergeFromList_Click(object sender, System.EventArgs e)
        {
            try
            {
                selectNewStencils(true);
                if (VendorContext.EnableTextMapping)
                {
                    SetInitialIndex((int)EditTypes.editTexts);
                }
                SetInitialIndex((int)EditTypes.editShapes);
                loadFormControls(EditType);
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
        }

        /// <summary>
        /// Starts a new mapping from stencil files on disk: the path and title are cleared and both
        /// grids are unselected before the stencils are loaded, so no old row stays selected while
        /// the tables are refilled.
        /// </summary>
        private void mnuItmNewFromDisk_Click(object sender, EventArgs e)
        {
            try
            {
                transformsXMLFile = "";
                SetTitle();
                UnselectGrid(dgShapes, BindingContext);
                UnselectGrid(dgTexts, BindingContext);
                openStencilFiles(false);
                if (VendorContext.EnableTextMapping)
                {
                    SetInitialIndex((int)EditTypes.editTexts);
                }
                SetInitialIndex((int)EditTypes.editShapes);
                loadFormControls(EditType);
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
        }

        /// <summary>
        /// Same flow as starting from disk, except the stencils come from a list and the texts grid
        /// is only unselected when text mapping is enabled.
        /// </summary>
        private void mnuItmNewFromList_Click(object sender, EventArgs e)
        {
            try
            {
                UnselectGrid(dgShapes, BindingContext);
                if (VendorContext.EnableTextMapping)
                {
                    UnselectGrid(dgTexts, BindingContext);
                }
                transformsXMLFile = "";
                SetTitle();
                selectNewStencils(false);
                if (VendorContext.EnableTextMapping)
                {
                    SetInitialIndex((int)EditTypes.editTexts);
                }
                SetInitialIndex((int)EditTypes.editShapes);
                loadFormControls(EditType);
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
        }
        
        /// <summary>
        /// Opens the recent file whose slot index setFormMenu stored in the clicked item's Tag. A
        /// Tag that is missing or outside the slot range opens nothing.
        /// </summary>
        private void menuItemRecent_Click(object sender, EventArgs e)
        {
            try
            {
                MenuItem selMenu = (MenuItem)sender;
                if (selMenu != null)
                {
                    string szCaption = selMenu.Text;
                    // Captions of one character or less are ignored.
                    if (szCaption.Length > 1)
                    {
                        // setFormMenu stores the 0-based slot index of the recent file in the
                        // item's Tag, since menu numbers skip empty or cleared slots.
                        int tag = (selMenu.Tag is int) ? (int)selMenu.Tag : -1;
                        if ((tag >= 0) && (tag < VendorContext.NoMaxRecentFileList))
                        {
                            string fileName = VendorContext.getRecentMapping(tag);
                            // If the stored file has gone, the user may find it: Yes opens a file
                            // dialog, and No sets the name to empty so nothing opens.
                            if (!Utilities.CheckForFile(fileName, false)) //did not find the file
                            {
                                DialogResult dlgFind = MessageBox.Show(string.Format(GUILanguage.Instance.GetMessageString("msgPromptNotFoundFile"), fileName)
                                                             , GUILanguage.Instance.GetMessageString("titleVelteviaMapping")
                                                             , MessageBoxButtons.YesNo
                                                             , MessageBoxIcon.Exclamation);
                                if (dlgFind == DialogResult.Yes)
                                {
			                        fileName = Utilities.GetOpenFileName("XML File|*.xml|All Files|*.*", ".xml", "Open", ExportContext.GetTransformsDirectory);
			                        if (fileName.Length > 0)
			                        {
                                        // A newly chosen file replaces the stale path in the same
                                        // slot, so the menu item will point at it from now on.
                                        VendorContext.setRecentMapping(tag, fileName);
			                        }
                                }
                                else
                                {
                                    fileName = "";
                                }
                            }
                            // An empty name, from No or a cancelled file dialog, skips opening and
                            // leaves the current mapping loaded.
                            if (fileName.Length > 0)
                            {
                                openFile(fileName);
                            }
                        }
                    }
                }
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
        }

        /// <summary>
        /// Selects the first row of the texts table (case 1) or the shapes table (case 2) and loads
        /// it by calling that grid's click handler directly. When the table is empty it clears and
        /// disables the edit zone instead and marks no row as edited; any other EditType does
        /// nothing.
        /// </summary>
        private void SetInitialIndex(int EditType)
        {
            try
            {
                switch (EditType)
                {
                    case 1:
                        DataTable dataTexts = dataSet.Tables["texts"];
                        if (dataTexts.Rows.Count > 0)
                        {
                            dgTexts.CurrentRowIndex = 0;
                            dgTexts_Click(dgTexts, EventArgs.Empty);
                        }
                        else
                        {
                            // With no text rows the edited index becomes -1, and the mapping ID
                            // below is looked up for index -1.
                            _TextEditedIndex = -1;
                            dgTexts.CurrentRowIndex = 0;
                            clearFormControls(EditType);
                            EnableDisableEditZone(false, EditType);
                        }
                        // For texts the mapping ID comes from _TextEditedIndex in both branches,
                        // while the shapes case below uses index 0 directly or an empty string.
                        currentTextMappingID = getTextMappingIdByIndex(_TextEditedIndex);
                        break;
                    case 2:
                        DataTable dataShapes = dataSet.Tables["shapes"];

                        if (dataShapes.Rows.Count > 0)
                        {
                            // The source shape combo is reset to its first entry before the first
                            // shape row is selected and clicked.
                            cmboSourceShapeName.SelectedIndex = 0;
                            dgShapes.CurrentRowIndex = 0;
                            dgShapes_Click(dgShapes, EventArgs.Empty);
                            currentShapeMappingID = getShapeMappingIdByIndex(0);
                        }
                        else
                        {
                            _ShapeEditedIndex = -1;
                            dgShapes.CurrentRowIndex = 0;
                            clearFormControls(EditType);
                            EnableDisableEditZone(false, EditType);
                            currentShapeMappingID = string.Empty;
                        }
                        break;
                }
            }
            catch (VelteviaException exception)
            {
                exception.TraceError();
                throw exception;
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
                throw velteviaException;
            }
        }
        
        /// <summary>
        /// Removes every row from every table in dataSet but keeps the tables and their columns, so
        /// the grids stay bound to the same tables.
        /// </summary>
        private void ClearMappings()
        {
			foreach (DataTable table in dataSet.Tables)
            {
				table.Rows.Clear();
				// AcceptChanges after clearing leaves each emptied table with no pending changes.
				table.AcceptChanges();
            }
		}
	}
}
