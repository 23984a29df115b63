/*
 * Loads, stores, adds, removes and saves the items of the mapping form's edit zone, and builds its
 * grids. Each method switches on an integer edit type compared with EditZoneTabs values. Text and
 * shape mappings are handled inline against the Shape children of NTextMap and NShapeMap, which
 * are matched to grid rows by their "id". The other tabs hand off to helper routines. The methods
 * share the per-tab edited-index fields, where -1 means no row (a new item), along with the
 * current mapping IDs, the change flags and the insert-state fields that later saves read.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using TelveBex.Engine.Structure;
using TelveBex.Utility.Language;
using TelveBex.Utility;
using TelveBex.Engine.Context;
using TelveBex.Engine;
#region "  Api classes "
using VisioApp=Microsoft.Office.Interop.Visio;
#endregion


namespace TelveBex.MappingUI
{
	public partial class frmTransformsn : System.Windows.Forms.Form
	{

		//****************************************************************
		//This function loads the form values when navigating the shape/text
		//grids
		//****************************************************************
		private void fillShapeControls(int EditType)
		{
			XmlNode CurrentNode=null;
			CurrencyManager cm=null;
			try
			{
				switch(EditType)
				{
					case (int)EditZoneTabs.TextMapping:

						// Any earlier validation error on the pattern box is cleared before the
						// row's values are loaded, so it does not carry over to another row.
						this.errProvTransforms.SetError(this.tbTPattern, null);

						// The CurrencyManager for the "texts" table tracks the grid's current row;
						// a Position below 0 or a null Current means no row is current, and the
						// controls are cleared instead.
						cm=(CurrencyManager)this.BindingContext[dataSet, "texts"];
						if (cm.Position >=0 && cm.Current !=null)
						{
							// The row's "id" column is matched against the id attribute of a Shape
							// child of NTextMap, so the grid row and its XML node must share the
							// same id.
							CurrentNode=this.NTextMap.SelectSingleNode("./Shape[@id='" + (((DataRowView)cm.Current)["id"]).ToString() + "']");

							string strTargetShapeID=XmlHelper.getAttributeValue(CurrentNode, "TargetShapeID", "0");

							// An attribute that is missing or present but empty both come out as
							// "0". For example, TargetShapeID="" selects the combo entry whose
							// value is "0".
							if(strTargetShapeID == string.Empty) strTargetShapeID = "0";
							this.comboTargetShape.SelectedValue = strTargetShapeID;

							this.tbTPattern.Text = XmlHelper.getAttributeValue(CurrentNode, "RegEx", "");
							// The getAttributeValue overload is picked by the default's type: bool
							// for the checkboxes, int for the regex options and string for the
							// text fields.
							this.chkApplyPattern.Checked =  XmlHelper.getAttributeValue(CurrentNode, "ShouldApply", false);
							this.chkIsDef.Checked = XmlHelper.getAttributeValue(CurrentNode, "OutputDefault", false);
							// The stored RegExOptions is kept as an int in CurrentTRexOptions; it
							// is 0 when the attribute is absent.
							this.CurrentTRexOptions = XmlHelper.getAttributeValue(CurrentNode, "RegExOptions", 0);
						}
						else
						{
							clearFormControls(EditType);
						}
						break;
					case (int)EditZoneTabs.ShapeMapping:

						this.errProvTransforms.SetError(this.tbSPattern, null);

						cm=(CurrencyManager)this.BindingContext[dataSet, "shapes"];
						if (cm.Position >=0 && cm.Current !=null)
						{
							// Same id match as for texts, but against NShapeMap and the "shapes"
							// table.
							CurrentNode=this.NShapeMap.SelectSingleNode("./Shape[@id='" + (((DataRowView)cm.Current)["id"]).ToString() + "']");

							this.cmboSourceShapeName.SelectedValue = XmlHelper.getAttributeValue(CurrentNode, "VisioName", "");
							// ShapeColor holds an ARGB int, and 0 counts as no colour, showing the
							// system control colour. For example, -65536 (0xFFFF0000) gives opaque
							// red through Color.FromArgb.
							int iShapeColor = XmlHelper.getAttributeValue(CurrentNode, "ShapeColor", 0);
							if(iShapeColor != 0)
							{
								this.lblColor.BackColor = Color.FromArgb(iShapeColor);
							}
						else
							{
								this.lblColor.BackColor = SystemColors.Control;
							}

							string strTargetShapeID=XmlHelper.getAttributeValue(CurrentNode,"TargetShapeID","0");

							if(strTargetShapeID == string.Empty) strTargetShapeID="0";

							this.comboTargetShape.SelectedValue = strTargetShapeID;

							this.tbSPattern.Text = XmlHelper.getAttributeValue(CurrentNode, "RegEx", "");

							// An empty or missing FontName means any font, so the any-font box is
							// ticked and all four font labels are blanked. Otherwise the labels
							// show the stored font attributes as plain text.
							if (XmlHelper.getAttributeValue(CurrentNode, "FontName", "").Equals("") )
							{
								this.chkAnyFont.Checked =true;
								this.lblFontName.Text = "";
								this.lblFontStyle.Text = "";
								this.lblFontSize.Text = "";
								this.lblFontColor.Text = "";
							}
							else
							{
								this.chkAnyFont.Checked =false;
								this.lblFontName.Text = XmlHelper.getAttributeValue(CurrentNode, "FontName", "");
								this.lblFontStyle.Text = XmlHelper.getAttributeValue(CurrentNode, "FontStyle", "");
								this.lblFontSize.Text = XmlHelper.getAttributeValue(CurrentNode, "FontSize", "");
								this.lblFontColor.Text = XmlHelper.getAttributeValue(CurrentNode, "FontColor", "");
							}

							this.chkbxShouldExport.Checked =  XmlHelper.getAttributeValue(CurrentNode, "ShouldExport", false);
							this.chkbxIsJoinSplit.Checked =  XmlHelper.getAttributeValue(CurrentNode, "IsJoinSplit", false);
							this.chkbxIsReference.Checked =  XmlHelper.getAttributeValue(CurrentNode, "IsReference", false);
							this.chkbxIsDefault.Checked =  XmlHelper.getAttributeValue(CurrentNode, "OutputDefault", false);
							// The attribute name is read exactly as spelled here; it has to match
							// the name under which the value is written to the node.
							this.chkbxReadIn.Checked  = XmlHelper.getAttributeValue(CurrentNode, "InputVisioDefualt", false);

							this.CurrentSRexOptions = XmlHelper.getAttributeValue(CurrentNode, "RegExOptions", 0);

							// Only the shape branch re-enables the form controls after filling;
							// the text branch leaves that to its caller.
							enableFormControls();
						}
						else
						{
							clearFormControls(EditType);
						}
						break;
					// The attribute, attribute-mapping, data-field and document-definition tabs
					// are filled by their own helpers.
					case (int)EditZoneTabs.AttributeMap:
						FillAttributesControls();
						break;
					case (int)EditZoneTabs.Attribute_mapping:
						FillAttributesMappingControls();
						break;
					case (int)EditZoneTabs.Data_Fields:
						FillDataFieldControls();
						break;
					case (int)EditZoneTabs.Document_Definition:
						FillDocumentDefinitionControls();
						break;

				}

			}
			catch(VelteviaException tex)
			{
				// A VelteviaException is traced and rethrown. Any other exception is wrapped,
				// processed and thrown as a VelteviaException, so callers only ever see that type.
				tex.TraceError();
				throw tex;
			}
			catch(Exception ex)
			{
				VelteviaException bex=new VelteviaException(ex);
				bex.ProcessError();
				throw bex;
			}
			return;
		}

		//****************************************************************
		//This function stores the sape form values
		//****************************************************************
		private void storeShapeControls(int EditType, bool add)
		{
			try
			{
				// Only text and shape mappings have store routines, and both receive the add flag.
				// AttributeMap is an explicit no-op, and other tab values match no case.
				switch(EditType)
				{
					case (int)EditZoneTabs.TextMapping:
						storeTextMappingControls(add);
						break;
					case (int)EditZoneTabs.ShapeMapping:
						storeShapeMappingControls(add);
						break;
					case (int)EditZoneTabs.AttributeMap:
						break;
				}
			}
			catch(VelteviaException tex)
			{
				tex.TraceError();
				throw tex;
			}
			catch(Exception ex)
			{
				VelteviaException bex=new VelteviaException(ex);
				bex.ProcessError();
				throw bex;
			}
			return;
		}

		//****************************************************************
		//This function loads the form values when navigating the other
		//grids
		//****************************************************************
		private void loadFormControls(int EditType)
		{
			try
			{
				switch(EditType)
				{
					case (int)EditZoneTabs.TextMapping:
						// CurrentRowIndex is -1 when the grid has no current row. In that case the
						// edit zone is disabled and no values are loaded.
						_TextEditedIndex=dgTexts.CurrentRowIndex;
						if (_TextEditedIndex !=-1)
						{
							// The row is selected so it shows highlighted before its values are
							// filled into the controls.
							dgTexts.Select(_TextEditedIndex);
							fillShapeControls(EditType);
							this.EnableDisableEditZone(true, EditType);
						}
						else
						{
							this.EnableDisableEditZone(false, EditType);
						}

						// The mapping ID is recomputed even for index -1, so it never keeps the
						// previous row's ID.
						currentTextMappingID=getTextMappingIdByIndex(_TextEditedIndex);

						// The change flag is cleared after the fill, so the freshly loaded row
						// starts out unchanged.
						_Texthasmapchanges=false;

						break;

					case (int)EditZoneTabs.ShapeMapping:
						_ShapeEditedIndex=dgShapes.CurrentRowIndex;
						if (_ShapeEditedIndex !=-1)
						{
							dgShapes.Select(_ShapeEditedIndex);
							fillShapeControls(EditType);
							this.EnableDisableEditZone(true, EditType);
						}
						else
						{
							this.EnableDisableEditZone(false, EditType);
						}

						currentShapeMappingID=getShapeMappingIdByIndex(_ShapeEditedIndex);

						_Shapehasmapchanges=false;

						break;

					case (int)EditZoneTabs.AttributeMap:
						_AttributeEditedIndex=dgAttributes.CurrentRowIndex;
						if (_AttributeEditedIndex !=-1)
						{
							dgAttributes.Select(_AttributeEditedIndex);
							EnableDisableEditZone(true, EditType);
							// The target combo is disabled after the edit zone is enabled, so an
							// existing attribute's target stays fixed. btnNew_Click enables it
							// again for a new attribute.
							comboTargetShape.Enabled=false;
							fillShapeControls(EditType);
							// The export-information check runs after the fill, so it sees the
							// loaded attribute's values.
							CheckForExportInformationAttribute(annotationDestination);
						}
						else
						{
							EnableDisableEditZone(false, EditType);
							clearFormControls((int)EditZoneTabs.AttributeMap);
						}

						break;

					case (int)EditZoneTabs.Attribute_mapping:
						_AttributeMappingEditedIndex=this.dgAttrMapping.CurrentRowIndex;
						if (_AttributeMappingEditedIndex !=-1)
						{
							dgAttrMapping.Select(_AttributeMappingEditedIndex);
							EnableDisableEditZone(true, EditType);
							fillShapeControls(EditType);
						}
						else
						{
							EnableDisableEditZone(false, EditType);
							clearFormControls(EditType);

						}
						break;
					case (int)EditZoneTabs.Data_Fields:
						_DataFieldEditedIndex=this.dgDataField.CurrentRowIndex;
						if (_DataFieldEditedIndex !=-1)
						{
							dgDataField.Select(_DataFieldEditedIndex);
							EnableDisableEditZone(true, EditType);
							fillShapeControls(EditType);
						}
						else
						{
							EnableDisableEditZone(false, EditType);
							clearFormControls(EditType);

						}
						break;
					case (int)EditZoneTabs.Document_Definition:
						// Old document-definition errors are cleared before any row is read,
						// whether or not a row is current.
						ClearDocumentDefinitionErrors();
						_DocumentDefinitionEditedIndex=this.dgDocDef.CurrentRowIndex;
						if (_DocumentDefinitionEditedIndex !=-1)
						{
							dgDocDef.Select(_DocumentDefinitionEditedIndex);
							EnableDisableEditZone(true, EditType);
							fillShapeControls(EditType);
						}
						else
						{
							EnableDisableEditZone(false, EditType);
							clearFormControls(EditType);
						}
						break;
				}
			}
			catch(VelteviaException tex)
			{
				tex.TraceError();
				throw tex;
			}
			catch(Exception ex)
			{
				VelteviaException bex=new VelteviaException(ex);
				bex.ProcessError();
				throw bex;
			}
			return;
		}

		//****************************************************************
		//This function clears attributes's mapping err provider
		//****************************************************************
		private void ClearErrProviderAttributes()
		{
			// Passing null to SetError removes the error icon and message. Both the query fields
			// and the attribute-definition fields are reset.
			this.errProvTransforms.SetError(this.tbTXmlNodeName, null);
			this.errProvTransforms.SetError(this.txtQMax, null);
			this.errProvTransforms.SetError(this.txtQMin, null);

			this.errProvTransforms.SetError(this.tbAttrName, null);
			this.errProvTransforms.SetError(this.tbAttrMin, null);
			this.errProvTransforms.SetError(this.tbAttrMax, null);
			this.errProvTransforms.SetError(this.tbAttrDefault, null);
		}


		//***********************************************************************
		//This function saves the shape/text mapping information to the Xml DOM
		//***********************************************************************
		protected void Save(int EditType)
		{
			try
			{
				switch(EditType)
				{
					case (int)EditZoneTabs.TextMapping:
						SaveText();
						break;
					case (int)EditZoneTabs.ShapeMapping:
						SaveShape();
						break;
					case (int)EditZoneTabs.AttributeMap:

						// When both the node-name and attribute-name boxes are disabled, there is
						// nothing editable to save. The method clears their errors and returns
						// without calling SaveAttribute.
						if(!tbAttrName.Enabled && !tbTXmlNodeName.Enabled)
						{
							this.errProvTransforms.SetError(this.tbTXmlNodeName, null);
							this.errProvTransforms.SetError(this.tbAttrName, null);

							return;
						}

						SaveAttribute();
						break;
					case (int)EditZoneTabs.Attribute_mapping:
						SaveAttributeMapping();
						break;
					case (int)EditZoneTabs.Data_Fields:
						SaveDataField();
						break;
					case (int)EditZoneTabs.Document_Definition:
						SaveDocumentDefinitionItem();
						break;
				}
			}
			catch(VelteviaException tex)
			{
				tex.TraceError();
				throw tex;
			}
			catch(Exception ex)
			{
				VelteviaException bex=new VelteviaException(ex);
				bex.ProcessError();
				throw bex;
			}
			return;
		}


		private void btnNew_Click(object sender, System.EventArgs e)
		{
			try
			{
				bool ItemChanged=false;

				switch(this.EditType)
				{
					case (int)EditZoneTabs.TextMapping:
						// A pending text entry counts as changed only if its pattern is non-blank
						// and a target other than the first combo entry (index 0) is chosen.
						ItemChanged=this.tbTPattern.Text.Trim()!=string.Empty && this.comboTargetShape.SelectedIndex>0;
						// The save prompt appears only while a new, unsaved item is being edited
						// (index -1); an existing row being edited is not prompted here.
						if (_TextEditedIndex==-1)
						{
							if (ItemChanged && System.Windows.Forms.MessageBox.Show(this,GUILanguage.Instance.GetMessageString("msgPromptSaveMapping"),GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
							{
								Save(EditType);
							}
						}
						// Resetting the index to -1 marks the edit zone as holding a new item. The
						// defaults below are applied after clearFormControls so that they are not
						// wiped.
						_TextEditedIndex=-1;
						UnselectGrid(this.dgTexts,this.BindingContext);
						clearFormControls(EditType);
						this.chkIsDef.Checked = true;
						this.chkApplyPattern.Checked = true;

						currentTextMappingID=getTextMappingIdByIndex(_TextEditedIndex);
						break;

					case (int)EditZoneTabs.ShapeMapping:
						// A combo with no selected value (as after the Visio-shape picker adds
						// names) counts as an empty source name.
						ItemChanged=Convert.ToString(this.cmboSourceShapeName.SelectedValue)!=string.Empty && this.comboTargetShape.SelectedIndex>0;
						if (_ShapeEditedIndex==-1)
						{
							if (ItemChanged && System.Windows.Forms.MessageBox.Show(this,GUILanguage.Instance.GetMessageString("msgPromptSaveMapping"),GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
							{
								Save(EditType);
							}
						}
						_ShapeEditedIndex=-1;
						UnselectGrid(this.dgShapes,this.BindingContext);
						clearFormControls(EditType);
						this._selectedelstencil = null;


						// New shape mappings start with both the output-default and should-export
						// boxes ticked.
						this.chkbxIsDefault.Checked = true;
						this.chkbxShouldExport.Checked = true;

						currentShapeMappingID=getShapeMappingIdByIndex(_ShapeEditedIndex);
						break;

					case (int)EditZoneTabs.AttributeMap:
						ClearValidationMarks();
						_AttributeEditedIndex=-1;
						// A new attribute gets its unique ID from _dataShapes right away, before
						// anything is saved.
						this._CurrentAttributeID= _dataShapes.GetNewUniqueID();
						clearFormControls((int)EditZoneTabs.AttributeMap);
						this.comboTargetShape.Enabled=true;
						this.comboTargetShape.SelectedValue="0";
						this.tbAttrName.Enabled=true;
						UnselectGrid(this.dgAttributes, BindingContext);
						this.chkVisible.Checked = true;
						this.chkEditable.Checked = true;
						this.rdbtnTrue.Checked = false;
						this.rdbtnFalse.Checked = true;
						// The insert state tells the later save to add a new attribute definition
						// rather than update a row.
						this._AttributeDefinitionState=(int)DataSetState.dssInsert;
						break;

					case (int)EditZoneTabs.Attribute_mapping:
						ClearAttributeMappingCheckmarks();
						_AttributeMappingEditedIndex=-1;
						clearFormControls((int)EditZoneTabs.Attribute_mapping);
						UnselectGrid(this.dgAttrMapping,this.BindingContext);
						_AttributeMappingState=(int)DataSetState.dssInsert;
						break;

					case (int)EditZoneTabs.Data_Fields:
						_DataFieldEditedIndex=-1;
						clearFormControls((int)EditZoneTabs.Data_Fields);
						UnselectGrid(this.dgDataField,this.BindingContext);
						this._DataFieldState =(int)DataSetState.dssInsert;
						break;

					case (int)EditZoneTabs.Document_Definition:
						_DocumentDefinitionEditedIndex=-1;
						clearFormControls((int)EditZoneTabs.Document_Definition);
						UnselectGrid(this.dgDocDef,this.BindingContext);
						this._DocumentDefinitionState =(int)DataSetState.dssInsert;

						break;

				}
				// The edit zone is enabled for every tab once the reset is done. Errors are traced
				// or processed but not rethrown, so the click handler never propagates them.
				EnableDisableEditZone(true, EditType);
			}
			catch(VelteviaException tex)
			{
				tex.TraceError();
			}
			catch(Exception ex)
			{
				VelteviaException bex=new VelteviaException(ex);
				bex.ProcessError();
			}
			return;
		}


		//****************************************************************
		//This function fills removes the data grid's selection
		//****************************************************************
		public static void UnselectGrid(DataGrid grid, BindingContext formBindContext)
		{
			try
			{
				// Grids with no data source are skipped.
				if(grid.DataSource != null)
				{
					// The manager is looked up by the same DataSource and DataMember pair the grid
					// is bound with. The as cast gives null for a non-list manager, and that case
					// is skipped.
					CurrencyManager cm=formBindContext[grid.DataSource , grid.DataMember] as CurrencyManager;
					if(cm != null)
					{
						// Each row index is unselected in turn; for example, 3 rows give
						// UnSelect(0), UnSelect(1) and UnSelect(2). The method is static and
						// touches no form state.
						for(int i = 0; i < cm.Count; i++)
						{
							grid.UnSelect(i);
						}
					}
				}
			}
			catch(VelteviaException tex)
			{
				tex.TraceError();
				throw tex;
			}
			catch(Exception ex)
			{
				VelteviaException bex=new VelteviaException(ex);
				bex.ProcessError();
				throw bex;
			}

			return;

		}



		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			try
			{
				int EditType=this.EditType;
				CurrencyManager cm=null;
				DataRowView drv=null;
				XmlNode nodeRemove=null;
				switch(EditType)
				{
					case (int)EditZoneTabs.TextMapping:
						// Removal needs an existing row; a new item (index -1) is only cleared and
						// disabled at the end.
						if (_TextEditedIndex!=-1)
						{
							cm=(CurrencyManager)this.BindingContext[dataSet, "texts"];

							// The row to delete comes from the currency manager's current
							// position, not from the stored edited index.
							drv=cm.List[cm.Position] as DataRowView;

							if(drv != null)
							{
								nodeRemove=this.NTextMap.SelectSingleNode("./Shape[@id='" + (drv["id"]).ToString() + "']");

								if(System.Windows.Forms.MessageBox.Show(string.Format(GUILanguage.Instance.GetMessageString("msgPromptRemoveRegEx"), XmlHelper.getAttributeValue(nodeRemove, "RegEx", "")),
									GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
								{
									// The XML node and the data row are removed together so that
									// the DOM and the grid table stay in step. The index then
									// returns to -1.
									this.NTextMap.RemoveChild(nodeRemove);
									drv.Delete();
									_TextEditedIndex=-1;
									currentTextMappingID=getTextMappingIdByIndex(_TextEditedIndex);
								}
							}
						}

						break;

					case (int)EditZoneTabs.ShapeMapping:
						if (_ShapeEditedIndex!=-1)
						{
							cm=(CurrencyManager)this.BindingContext[dataSet, "shapes"];

							drv=cm.List[cm.Position] as DataRowView;

							if(drv != null)
							{
								// Predefined shape mappings cannot be deleted. Returning here also
								// skips the clear and disable steps at the end, so the controls
								// keep showing the row.
								if ((bool)drv["predefined"])
								{
									System.Windows.Forms.MessageBox.Show(GUILanguage.Instance.GetMessageString("msgMapNotAllowDelete"),
										GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),MessageBoxButtons.OK,MessageBoxIcon.Information);
									return;
								}

								nodeRemove=this.NShapeMap.SelectSingleNode("./Shape[@id='" + (drv["id"]).ToString() + "']");

								string visionameremove = XmlHelper.getAttributeValue(nodeRemove,"VisioName","");

								// A basic shape's last remaining mapping is refused, and again the
								// method returns before the controls are cleared.
								if(!IsRemoveAllowed(NShapeMap, visionameremove))
								{
									System.Windows.Forms.MessageBox.Show(this, GUILanguage.Instance.GetMessageString("msgWarnRemoveShape"),
										GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),MessageBoxButtons.OK,MessageBoxIcon.Information);
									return;
								}


								if(System.Windows.Forms.MessageBox.Show(string.Format(GUILanguage.Instance.GetMessageString("msgPromptRemoveShape"),
									XmlHelper.getAttributeValue(nodeRemove, "VisioName", "")), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),
									MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
								{
									this.NShapeMap.RemoveChild(nodeRemove);
									drv.Delete();
									_ShapeEditedIndex=-1;
									currentShapeMappingID=getShapeMappingIdByIndex(_ShapeEditedIndex);
								}
							}
						}

						break;

					case (int)EditZoneTabs.AttributeMap:
						RemoveAttribute();
						break;

					case (int)EditZoneTabs.Attribute_mapping:
						RemoveAttributeMapping();
						break;
					case (int)EditZoneTabs.Data_Fields:
						RemoveDataField();
						break;
					case (int)EditZoneTabs.Document_Definition:
						RemoveDocumentDefinitionItem();
						break;
				}
				// This runs after every tab's remove path, including when the user answers No, so
				// the edit zone always ends up cleared and disabled.
				clearFormControls(EditType);
				this.EnableDisableEditZone(false, EditType);

			}
			catch(VelteviaException tex)
			{
				tex.TraceError();
			}
			catch(Exception ex)
			{
				VelteviaException bex=new VelteviaException(ex);
				bex.ProcessError();
			}
			return;
		}


		private bool IsRemoveAllowed(XmlNode xnMappings, string sVisioShapeName)
		{
			try
			{
				// Only the names in VisioGeneralShape and VisioGeneralConnector are treated as
				// basic shapes; any other name is always allowed to be removed.
				string[] xarrSheetList = {VisioGeneralShape,VisioGeneralConnector};
				Boolean blnIsBasicShape = false;

				// Check if this Mapping corresponds to a Visio Basic shape:
				foreach(string SAData in xarrSheetList)
				{
					if(sVisioShapeName == SAData)
					{
						blnIsBasicShape = true;
						break;
					}

				}

				// If it does, then look for other Mappings for this Shape:
				if(blnIsBasicShape == true)
				{
					// Buscar Mappings para este Shape:
					string sXPath = @"Shape[@VisioName='%~%']".Replace("%~%", sVisioShapeName);
					// The count still includes the mapping being removed, so a count of 1 means it
					// is the last one and is kept. For example, two connector mappings give a
					// count of 2, so one can be removed; the next attempt then sees 1 and is
					// refused. A count of 0 falls through to allowed.
					if(xnMappings.SelectNodes(sXPath).Count == 1)
					{
						// No se permite remove:
						return false;
					}
				}

				// Si no es Visio Basic, o si queda aun por lo menos otro Mapping para este tipo, entonces
				// Permitir Remove:
				return true;
			}
			catch(VelteviaException tex)
			{
				tex.TraceError();
				throw tex;
			}
			catch(Exception ex)
			{
				VelteviaException bex=new VelteviaException(ex);
				bex.ProcessError();
				throw bex;
			}
		}





		private void setupGrid()
		{
			try
			{
				// All tables are dropped first, so each call rebuilds the grids' data from
				// scratch.
				this.dataSet.Tables.Clear();
				// The text grid is built only when the vendor context enables text mapping. The
				// shape grid is always built.
				if( this.VendorContext.EnableTextMapping)
				{
					setupTextGrid();
				}
				setupShapeGrid();

				// The attribute grid is needed by both the attributes tab and the
				// attribute-mapping tab, so either flag builds it, and it is built before the
				// mapping grid.
				if(this.GuiContext.Attributes || this.GuiContext.AttrMapping)
				{
					setupAttributeGrid();
				}

				if( this.GuiContext.AttrMapping)
				{
					setupAttributeMappingGrid();
				}

				// The document-definition grid is built only when ShowDocDefinition is set.
				if(ShowDocDefinition)
				{
					setupDocumentDefinitionGrid();
				}

			}
			catch(VelteviaException tex)
			{
				tex.TraceError();
				throw tex;
			}
			catch(Exception ex)
			{
				VelteviaException bex=new VelteviaException(ex);
				bex.ProcessError();
				throw bex;
			}
			return;
		}



	}
}
