/*
 * Edits attribute definitions held in the "attributes" table of _dsAttributes and the pass-through
 * attribute mappings in the "attributesMapping" table of dataSet. FillAttributesControls copies
 * the current row of the attributes binding into the editor controls, turning stored values into
 * display text by attribute type. SaveAttribute writes the controls back, into a new row when
 * _AttributeDefinitionState is 1 or into the row whose id equals _CurrentAttributeID, and then
 * reselects that row in the grid. Removing an attribute first deletes the mapping rows whose
 * SourceAttributeId matches it, once the user agrees. Data methods log and rethrow errors as
 * VelteviaException, while event handlers log and do not rethrow.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelveBex.Utility.Language;
using TelveBex.Utility;
using System.Data;
using TelveBex.Engine;
using TelveBex.Engine.Structure;
using TelveBex.Engine.Attributes;
using System.Xml;
using IO=System.IO;

namespace TelveBex.MappingUI
{
	public partial class frmTransformsn : System.Windows.Forms.Form
	{
        #region loading_data
		/// <summary>
		/// Loads the row at the current position of the "attributes" currency manager into the
		/// editor and sets _AttributeDefinitionState to 2 (editing an existing row). Nothing
		/// happens when no row is current. Columns 8, 9 and 10 hold the default, minimum and
		/// maximum in store format, and each is read back according to the type held in column 5.
		/// </summary>
		private void FillAttributesControls()
		{
			try
			{
				// The cast yields null if the binding is not a CurrencyManager, and then the
				// Position check below throws; that exception is wrapped by the general catch.
				CurrencyManager cm= this.BindingContext[_dsAttributes,"attributes"] as CurrencyManager;
				if(cm.Position >= 0 && cm.Current != null)
				{
					_AttributeDefinitionState = 2;
					DataRowView curRow = cm.Current as DataRowView;
					// The id is kept so that SaveAttribute can find this same row again by
					// scanning the view.
					_CurrentAttributeID = curRow[0].ToString();
					this.tbAttrName.Text = curRow[1].ToString();
					this.comboTargetShape.SelectedValue = curRow[3].ToString();
					this.tbTXmlNodeName.Text = curRow[7].ToString();
					string attrType = curRow[5].ToString();
					// If this changes the selection, cmboType_SelectedIndexChanged swaps the
					// editor panel and resets the fields to the type's defaults. The lines below
					// then overwrite those defaults with the row's values, so the type must be set
					// before the values.
					this.cmboType.SelectedValue = attrType;
                    chkboxPreDefine.Visible = false;
                    if (attrType == "calendar")
					{
						// DateTimePicker rejects a Value outside its MinDate..MaxDate range (set
						// in InitializeDateTimeControls) with an exception, which the general
						// catch wraps.
						this.dateTPDef.Value = DateTimeWrapper.ParseDateFromInternal(curRow[8].ToString());
						this.dateTPMin.Value = DateTimeWrapper.ParseDateFromInternal(curRow[9].ToString());
						this.dateTPMax.Value = DateTimeWrapper.ParseDateFromInternal(curRow[10].ToString());
					}
                    else if (attrType == "boolean")
                    {
                        // An empty stored default is shown as False, so saving without touching
                        // the radio buttons stores false rather than an empty value.
                        string value = curRow[8].ToString();
                        if (value.Length > 0)
                        {
                            if (Utilities.ParseBoolFromXMLStoreFormat(value))
                            {
                                rdbtnTrue.Checked = true;
                            }
                            else
                            {
                                rdbtnFalse.Checked = true;
                            }
                        }
                        else
                        {
                            rdbtnFalse.Checked = true;
                        }
                    }
                    else
					{
						string dValue = curRow[8].ToString();
						string minValue = curRow[9].ToString();
						string maxValue = curRow[10].ToString();
						
						// For string attributes, minimum and maximum are lengths and are parsed as
						// integers; the string default is shown unchanged.
						if(attrType == "string")
						{
							if(minValue.Length>0)
							{
								minValue = Utilities.ParseIntFromXMLStoreFormat(minValue).ToString();
							}
							if(maxValue.Length>0)
							{
								maxValue = Utilities.ParseIntFromXMLStoreFormat(maxValue).ToString();
							}
						}
						else if(attrType == "number")
						{
							if(dValue.Length>0)
							{
								dValue = Utilities.ParseDecimalFromXMLStoreFormat(dValue).ToString();
							}
							if(minValue.Length>0)
							{
								minValue = Utilities.ParseDecimalFromXMLStoreFormat(minValue).ToString();
							}
							if(maxValue.Length>0)
							{
								maxValue = Utilities.ParseDecimalFromXMLStoreFormat(maxValue).ToString();
							}
						}
						else if(attrType == "integer")
						{
							if(dValue.Length>0)
							{
								dValue = Utilities.ParseIntFromXMLStoreFormat(dValue).ToString();
							}
							if(minValue.Length>0)
							{
								minValue = Utilities.ParseIntFromXMLStoreFormat(minValue).ToString();
							}
							if(maxValue.Length>0)
							{
								maxValue = Utilities.ParseIntFromXMLStoreFormat(maxValue).ToString();
							}
						}
						else if ( attrType == "float")
						{
							if(dValue.Length>0)
							{
								dValue = Utilities.ParseFloatFromXMLStoreFormat(dValue).ToString();
							}
							if(minValue.Length>0)
							{
								minValue = Utilities.ParseFloatFromXMLStoreFormat(minValue).ToString();
							}
							if(maxValue.Length>0)
							{
								maxValue = Utilities.ParseFloatFromXMLStoreFormat(maxValue).ToString();
							}

						}

						// Each non-empty value has been parsed from store format and printed again
						// with ToString, so it appears in the current culture's format; empty
						// values stay empty.
						this.tbAttrDefault.Text = dValue;
						this.tbAttrMin.Text = minValue;
						this.tbAttrMax.Text = maxValue;
					}
					//curRow[11] Editable
					this.chkEditable.Checked = (bool)curRow[11];
					//curRow[12] Visible
					this.chkVisible.Checked = (bool)curRow[12];
					// The target shape is written only when a row is created, so it stays locked
					// while an existing attribute is edited.
					this.comboTargetShape.Enabled = false;
					this.chkboxPreDefine.Checked = (bool)curRow[13];

					// Column 12 is the Visible flag; when it is set, EnableDisableEditZone is
					// called with false and 4.
					if ((bool)curRow[12] == true)
					{
						EnableDisableEditZone(false,4);
					}
					annotationDestination = curRow[14].ToString();
					string ann = curRow[14].ToString();
					// Only "file" and "process" destinations enable a radio button; any other
					// value, such as "attribute", disables both.
					if(ann == "file")
					{
						this.rbFile.Enabled = true;
						this.rbFile.Checked = true;
					}
					else if(ann == "process")
					{
						this.rbProcess.Enabled = true;
						this.rbProcess.Checked = true;
					}
					else
					{
						this.rbFile.Enabled = false;
						this.rbProcess.Enabled = false;
					}
					// -1 in a quantity column means no limit and is shown as an empty box;
					// SaveAttribute turns an empty box back into -1. Example: a stored 3 shows
					// "3", a stored -1 shows "".
					int quantMin = (int)curRow[15];
					if(quantMin == -1)
					{
						txtQMin.Text = string.Empty;
					}
					else
					{
						txtQMin.Text = curRow[15].ToString();
					}
					int quantMax	= (int)curRow[16];
					if(quantMax == -1)
					{
						txtQMax.Text = string.Empty;
					}
					else
					{
						txtQMax.Text = curRow[16].ToString();
					}
					// The language combo is set to the last language used, and that language's
					// translation is loaded only when it is a non-empty string.
					this.cmboLangs.SelectedValue = LastLanguageAttribute;
					if (LastLanguageAttribute != null && LastLanguageAttribute.Length>0)
					{
						SetCurrentAttributeTranslation(LastLanguageAttribute);
					}
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				// Rethrowing with "throw be" resets the stack trace of a VelteviaException; the
				// wrapped case keeps the original as the inner exception.
				throw be;
			}
			catch(Exception ex)
			{
				// Any other exception is wrapped, processed and rethrown so callers only need to
				// handle the wrapped type.
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Writes the editor controls into the attributes table, but only when ValidateData passes.
		/// State 1 adds a row through the view; any other state edits the row found by
		/// _CurrentAttributeID. Afterwards the state becomes 2 and the saved row is selected in the
		/// grid, or the state drops to 0 if the row cannot be found.
		/// </summary>
		private void SaveAttribute()
		{
			try
			{
				if(ValidateData() == true)
				{
					CurrencyManager cm = this.BindingContext[_dsAttributes,"attributes"] as CurrencyManager;
					DataRowView AttributePRow = null;
					// Both AddNew and the id scan work on the view behind the currency manager, so
					// grid positions and view indexes match.
					DataView view = cm.List as DataView;
					DataRow DResult = null;
					if(_AttributeDefinitionState == 1)
					{		
						// add new attribute
						AttributePRow = view.AddNew();
					}
					else
					{
						// last selected attribute
						for(int i=0; i < view.Count; i++)
						{
							// Matching is done on column 0 as text; when no row matches, the
							// position stays where it was and that row is the one edited.
							if(view[i][0].ToString().Equals(_CurrentAttributeID))
							{
								cm.Position = i;
								break;
							}
						}
						AttributePRow = cm.Current as DataRowView;
					}
					// The underlying DataRow is kept so that the row can be found again by
					// reference once the edit has ended and the view may have re-sorted.
					DResult = AttributePRow.Row;
					AttributePRow.BeginEdit();
					// Id, target shape and source name are written only for a new row, which is
					// why the target shape combo is disabled once a row exists.
					if(_AttributeDefinitionState == 1)
					{
						//AttributePRow[0] Id
						AttributePRow[0] = _CurrentAttributeID;
						//AttributePRow[3] Target Shape ID
						AttributePRow[3] = comboTargetShape.SelectedValue.ToString();
						//AttributePRow[4] Target Shape Name
						AttributePRow[4] = comboTargetShape.Text;
						//AttributePRow[2] Source attribute name
						AttributePRow[2] = tbAttrName.Text;
					}
					//AttributePRow[1] Attribute Name
					AttributePRow[1] = this.tbAttrName.Text;

					//AttributePRow[5] Attribute type ID
					string guiLID = this.cmboType.SelectedValue.ToString();
					AttributePRow[5] = guiLID;
					//AttributePRow[6] Attribute type name
					AttributePRow[6] = this.cmboType.Text;
					//AttributePRow[7] Xml node name
					AttributePRow[7] = this.tbTXmlNodeName.Text;
						
					// Calendar values go through DateTimeWrapper's internal string format, and the
					// short internal date format is saved in the DateFormat column next to them.
					if(guiLID == "calendar")
					{
						AttributePRow[8] = DateTimeWrapper.DateTimeToInternalString(this.dateTPDef.Value);
						AttributePRow[9] = DateTimeWrapper.DateTimeToInternalString(this.dateTPMin.Value);
						AttributePRow[10] = DateTimeWrapper.DateTimeToInternalString(this.dateTPMax.Value);
						AttributePRow["DateFormat"] = DateTimeWrapper.DateFormatShortInternal;
					}
                    else if (guiLID == "boolean")
                    {
                        // If neither radio button is checked, the default is saved empty, matching
                        // how FillAttributesControls treats an empty boolean default.
                        if (rdbtnFalse.Checked || rdbtnTrue.Checked)
                        {
                            AttributePRow[8] = Utilities.ConvertBoolToXMLStoreFormat(rdbtnTrue.Checked);
                        }
                        else
                        {
                            AttributePRow[8] = String.Empty;
                        }
                        AttributePRow[9] = String.Empty;
                        AttributePRow[10] = String.Empty;
                    }
                    else
					{
						// An empty box is saved as an empty string rather than converted, so "no
						// value" survives a load and save round trip.
						if(tbAttrDefault.Text.Length > 0)
						{
							AttributePRow[8] = AttributesHelper.GetValueInStoreFormat(guiLID,tbAttrDefault.Text);
						}
						else
						{
							AttributePRow[8] = String.Empty;
						}
						if(tbAttrMin.Text.Length > 0)
						{
							// For strings the minimum and maximum are lengths, so they are stored
							// in integer format no matter what the type is; FillAttributesControls
							// reads them back the same way.
							if (guiLID == "string")
							{
								AttributePRow[9] = AttributesHelper.GetValueInStoreFormat("integer", tbAttrMin.Text);
							}
							else
							{
								AttributePRow[9] = AttributesHelper.GetValueInStoreFormat(guiLID, tbAttrMin.Text);
							}
						}
						else
						{
							AttributePRow[9] = String.Empty;
						}
						if(tbAttrMax.Text.Length > 0)
						{
							if (guiLID == "string")
							{
								AttributePRow[10] = AttributesHelper.GetValueInStoreFormat("integer", tbAttrMax.Text);
							}
							else
							{
								AttributePRow[10] = AttributesHelper.GetValueInStoreFormat(guiLID, tbAttrMax.Text);
							}
							
						}
						else
						{
							AttributePRow[10] = String.Empty;
						}
					}
					//AttributePRow[11] Editable
					AttributePRow[11] = chkEditable.Checked;
					//AttributePRow[12] Visible
					AttributePRow[12] = chkVisible.Checked;
					AttributePRow[13] = chkboxPreDefine.Checked;
					//Attribute Quanitiy Minim
					if(txtQMin.Text.Length == 0)
					{
						AttributePRow[15] = -1;
					}
					else
					{
						// int.Parse throws on text that is not a number; the general catch wraps
						// that exception.
						AttributePRow[15] = int.Parse(txtQMin.Text);
					}
					
					//Attribute Quantity Maximum
					if(txtQMax.Text.Length == 0)
					{
						AttributePRow[16] = -1;
					}
					else
					{
						AttributePRow[16] = int.Parse(txtQMax.Text);
					}
					
					//AttributePRow[14] ResourceDestination
					if(comboTargetShape.SelectedValue.ToString() == VendorContext.FileInformationID)
					{
						AttributePRow[14] = "file";
					}
					else if(comboTargetShape.SelectedValue.ToString() == VendorContext.ProcessInformationID)
					{
						AttributePRow[14] = "process";
					}
					else
					{
						AttributePRow[14] = "attribute";
					}
					// The translation is saved only after the row edit is committed, and only if
					// the text was typed by the user (TransChanged) and a previous language was
					// recorded.
					AttributePRow.EndEdit();
					if (TransChanged && previousLang != null)
					{
						// A result of -1 puts the language combo back on previousLang, so the user
						// stays on the translation that did not save.
						if (SaveAttributeTranslation(previousLang) == -1) 
						{
							this.cmboLangs.SelectedValue = previousLang;
						}
						previousLang = null;
					}
					_AttributeDefinitionState = 2;
					this.comboTargetShape.Enabled = false;
					// The row is looked up again by reference; if it is not found, -1 sets the
					// state to 0 and no row counts as being edited.
					_AttributeEditedIndex = SetGridSelectedItem(dgAttributes,cm,DResult);
					if (_AttributeEditedIndex == -1)
						_AttributeDefinitionState = 0;
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Searches the currency manager's list for the DataRowView wrapping RowData. DataRow uses
		/// reference equality, so only that same row instance matches. On a match it moves the
		/// currency position, the grid's current row and its selection to that index and returns
		/// the index; otherwise it returns -1.
		/// </summary>
		private int SetGridSelectedItem(DataGrid grid,CurrencyManager curm, DataRow RowData)
		{
			for(int i =0; i < curm.Count; i++)
			{
				DataRowView curv = curm.List[i] as DataRowView;
				if(curv.Row.Equals(RowData))
				{
					curm.Position = i;
					grid.CurrentRowIndex = i;
					grid.Select(i);
					return i;
				}
			}
			return -1;
		}
		#endregion loading_data

		#region saving_data
		/// <summary>
		/// Deletes the attribute at _AttributeEditedIndex; nothing happens when that index is
		/// negative. Predefined attributes are refused with a message. If mappings refer to the
		/// attribute, the user must answer Yes before those mappings and the attribute are removed.
		/// </summary>
		private void RemoveAttribute()
		{
			try
			{
				// delete attribute only if is selected
				if(this._AttributeEditedIndex >= 0)
				{
					CurrencyManager cm = this.BindingContext[_dsAttributes,"attributes"] as CurrencyManager;
					DataRowView dResult = cm.List[_AttributeEditedIndex] as DataRowView;
					// Direct cast of the Predefined column; a DBNull value there would make the
					// cast throw.
					bool predefined = (bool)dResult["Predefined"];
					if (predefined)
					{
						MessageBox.Show(GUILanguage.Instance.GetMessageString("msgRemNotAttrPrefined"),
							GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),MessageBoxButtons.OK,MessageBoxIcon.Information);
						return;
					}
					// The check uses the Id column, which is the value mapping rows store in
					// SourceAttributeId.
					bool attrMapExits = this.CheckAttrMapsExists(dResult["Id"].ToString());
					if(attrMapExits)
					{
						if (MessageBox.Show(GUILanguage.Instance.GetMessageString("msgWarnAttrMapExists"),
							GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No) 
						{
							return;
						}
						RemoveAttributeMappingDependencies(dResult["Id"].ToString());
					}
					// Removing through the bound list deletes the row from the attributes table;
					// the index and state are then reset to "nothing selected".
					cm.List.RemoveAt(_AttributeEditedIndex);
					_AttributeEditedIndex = -1;
					_AttributeDefinitionState = 0;
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}
		/// <summary>
		/// Returns whether any mapping row has a SourceAttributeId equal to the given id, and false
		/// when the mapping table does not exist. Single quotes are doubled so the id stays one
		/// literal in the filter expression, for example O'Neil becomes 'O''Neil'. A null id is
		/// searched as an empty string.
		/// </summary>
		private bool CheckAttrMapsExists(string sourceAttributeId)
		{
			try
			{
				DataTable dtAttrMap = this.dataSet.Tables["attributesMapping"];
				if(dtAttrMap == null)
					return false;
				return (dtAttrMap.Select("SourceAttributeId='" + (sourceAttributeId ?? string.Empty).Replace("'", "''") + "'").Length > 0);
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Deletes every mapping row whose SourceAttributeId equals the id, using the same quoted
		/// filter as CheckAttrMapsExists. Delete removes rows that were added and not yet accepted,
		/// and marks other rows as deleted until the changes are accepted.
		/// </summary>
		private void RemoveAttributeMappingDependencies(string sourceAttributeId)
		{
			try
			{
				DataTable dtAttrMap = this.dataSet.Tables["attributesMapping"];
				if(dtAttrMap == null)
					return;
				// Select returns a separate array, so deleting rows while walking it does not
				// disturb the loop.
				DataRow[] rows = dtAttrMap.Select("SourceAttributeId='" + (sourceAttributeId ?? string.Empty).Replace("'", "''") + "'");
				for(int i= rows.Length-1; i >= 0; i--)
				{
					rows[i].Delete();
				}
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}
		#region validation

		/// <summary>
		/// Keeps the minimum date no later than the maximum: a later minimum shows an error and is
		/// set equal to the maximum, and a valid minimum clears the error.
		/// </summary>
		private void dateTPMin_ValueChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(this.dateTPMin.Value > this.dateTPMax.Value)
				{
					errProvTransforms.SetError(this.dateTPMin,GUILanguage.Instance.GetMessageString("msgMinAboveMax"));
					dateTPMin.Value = dateTPMax.Value;
				}
				else
				{
					errProvTransforms.SetError(this.dateTPMin,null);
				}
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
		/// Mirror of the minimum handler: a maximum earlier than the minimum shows an error and is
		/// set equal to the minimum.
		/// </summary>
		private void dateTPMax_ValueChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(this.dateTPMin.Value > this.dateTPMax.Value)
				{
					errProvTransforms.SetError(this.dateTPMax,GUILanguage.Instance.GetMessageString("msgMaxBelowMin"));
					this.dateTPMax.Value = this.dateTPMin.Value;
				}
				else
				{
					errProvTransforms.SetError(this.dateTPMax,null);
				}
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
		#endregion validation
		/// <summary>
		/// Runs whenever the attribute type selection changes, including when
		/// FillAttributesControls sets it. With no type, all three value editors are hidden;
		/// otherwise the matching editor is shown and its values are reset to the type's defaults.
		/// </summary>
		private void cmboType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				ClearValidationMarksOnType();
				if(this.cmboType.SelectedValue == null)
				{
					this.grpEdAttrCal.Visible = false;
					this.pEdAttr.Visible = false;
                    pBoolean.Visible = false;
				}
				else
				{
					string typeID = this.cmboType.SelectedValue.ToString();
					SwitchControlsForType(typeID);
					ClearAttributeTypeDependendControls(typeID);
				}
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
		/// Set positions of control - minimum and maximum as minimum and normal length
		/// </summary>
		/// <param name="typeID"></param>
		private void SwitchControlsForType(string typeID)
		{
            // Exactly one of the three editors is shown: the calendar group, the boolean panel, or
            // the text panel used by every other type.
            if (typeID == "calendar")
            {
                this.pEdAttr.Visible = false;
                this.grpEdAttrCal.Visible = true;
                this.pBoolean.Visible = false;
            }
            else if (typeID == "boolean")
            {
                this.pBoolean.Visible = true;
                this.pEdAttr.Visible = false;
                this.grpEdAttrCal.Visible = false;
            }
            else if (typeID == "string")
            {
                this.pEdAttr.Visible = true;
                this.grpEdAttrCal.Visible = false;
                this.pBoolean.Visible = false;
                // lblAttrMin.Visible records which layout is showing, so the text panel is laid
                // out again only when switching between the string layout and the min/max layout.
                if (this.lblAttrMin.Visible)
                    PrepareForStringType(true);
            }
            else if (typeID == "percent")
            {
                this.pEdAttr.Visible = true;
                this.grpEdAttrCal.Visible = false;
                this.pBoolean.Visible = false;
                if (!this.lblAttrMin.Visible)
                    PrepareForStringType(false);
            }
            else
            {
                this.pEdAttr.Visible = true;
                this.grpEdAttrCal.Visible = false;
                this.pBoolean.Visible = false;
                if (!this.lblAttrMin.Visible)
                    PrepareForStringType(false);
            }
		}
		/// <summary>
		/// Set Max and Min length controls position
		/// </summary>
		/// <param name="prepare"></param>
		private void PrepareForStringType(bool prepare)
		{
			// In the string layout the minimum row is hidden and the maximum takes its place as a
			// maximum length. The box moves 30 pixels right and shrinks by 30, so its right edge
			// does not move. Example: with tbAttrMin at Left 100 and Width 80, tbAttrMax goes to
			// Left 130 with Width 50, and both end at 180.
			if(prepare)
			{
				this.tbAttrMin.Visible = false;
				this.lblAttrMin.Visible = false;
				this.lblAttrMax.Location = new Point(this.lblAttrMin.Left,this.lblAttrMin.Top);
				this.tbAttrMax.Location = new Point(this.tbAttrMin.Left + 30,this.tbAttrMin.Top);

				this.tbAttrMax.Size = new Size(this.tbAttrMin.Width - 30, this.tbAttrMax.Height);
				this.lblAttrMax.Size = new Size(this.lblAttrMin.Width + 30, this.lblAttrMax.Height);
				this.lblAttrMax.Text = GUILanguage.Instance.GetMessageString("MaxLength");
			}
			else
			{

				// Puts the maximum row back 24 pixels below the minimum row, with the same width,
				// and labels it as the maximum.
				this.tbAttrMin.Visible = true;
				this.lblAttrMin.Visible = true;
				this.lblAttrMax.Location = new Point(this.lblAttrMin.Left,lblAttrMin.Top + 24);
				this.tbAttrMax.Location = new Point(tbAttrMin.Left, tbAttrMin.Top + 24);
				this.tbAttrMax.Size = new Size(this.tbAttrMin.Width, this.tbAttrMax.Height);
				this.lblAttrMax.Size = new Size(this.lblAttrMin.Width, this.lblAttrMax.Height);
				this.lblAttrMax.Text = GUILanguage.Instance.GetMessageString("Maximum");
			}
		}

		/// <summary>
		/// Clear controls default, minimum and maximum with default value depends of selected attribute type.
		/// </summary>
		/// <param name="typeid"></param>
		private void ClearAttributeTypeDependendControls(string typeid)
		{
			// Calendar defaults are today, with a range from five years before to five years
			// after. Each assignment raises the date ValueChanged handlers, which keep the minimum
			// no later than the maximum.
			if(typeid == "calendar")
			{
				this.dateTPMax.Value = DateTime.Today.AddYears(5);
				this.dateTPMin.Value = DateTime.Today.AddYears(-5);
				this.dateTPDef.Value = DateTime.Today;
			}
			else if(typeid == "number" || typeid == "integer")
			{
				// Number and integer share the DataShapes number defaults; percent uses its own
				// constants; string, boolean and any other type get empty boxes.
				this.tbAttrDefault.Text = DataShapes.DEFAULT_DEFAULT_AT_NUMBER.ToString();
				this.tbAttrMin.Text = DataShapes.DEFAULT_MIN_AT_NUMBER.ToString();
				this.tbAttrMax.Text = DataShapes.DEFAULT_MAX_AT_NUMBER.ToString();
			}
			else if(typeid == "percent")
			{
				this.tbAttrDefault.Text = DataShapes.DEFAULT_DEFAULT_AT_PERCENT.ToString();
				this.tbAttrMin.Text = DataShapes.DEFAULT_MIN_AT_PERCENT.ToString();
				this.tbAttrMax.Text = DataShapes.DEFAULT_MAX_AT_PERCENT.ToString();
			}
			else
			{
				this.tbAttrDefault.Text = string.Empty;
				this.tbAttrMin.Text = string.Empty;
				this.tbAttrMax.Text = string.Empty;
			}
		}
		#endregion saving_data

		private void dgAttributes_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-clicking selects the attribute being edited again, so the grid's highlight
			// stays on that row.
			if(_AttributeEditedIndex != -1)
			{
				try
				{
					dgAttributes.CurrentRowIndex = _AttributeEditedIndex;
					dgAttributes.Select(_AttributeEditedIndex);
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
		}

		private void dgAttributes_Click(object sender, System.EventArgs e)
		{
			try
			{
				// A click on the attribute grid calls loadFormControls with 3; failures are logged
				// and not rethrown.
				loadFormControls(3);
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

		private void InitializeDateTimeControls()
		{
			// All three pickers get the same MINDateTime..MAXDateTime range, and stored dates must
			// fall inside it to load.
			dateTPDef.MinDate = MINDateTime;
			dateTPDef.MaxDate = MAXDateTime;

			dateTPMin.MinDate = MINDateTime;
			dateTPMin.MaxDate = MAXDateTime;

			dateTPMax.MinDate = MINDateTime;
			dateTPMax.MaxDate = MAXDateTime;
		}

		private void dgAttributes_Resize(object sender, System.EventArgs e)
		{
			try
			{
				DataGrid grid = sender as DataGrid;
				if(grid != null)
				{
					// Column widths are recalculated for the "attributes" table style each time
					// the grid is resized.
					Utilities.ResizeColumnsInGrid(grid,"attributes",null);
				}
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

		private void tbAttrDefault_Validated(object sender, System.EventArgs e)
		{
			try
			{
				// All three value boxes run the same type check when focus leaves any one of them.
				ValidateAttributeTypeData();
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

		private void tbAttrMin_Validated(object sender, System.EventArgs e)
		{
			try
			{
				ValidateAttributeTypeData();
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

		private void tbAttrMax_Validated(object sender, System.EventArgs e)
		{
			try
			{
				ValidateAttributeTypeData();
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

		private void tbAttrTrans_TextChanged(object sender, System.EventArgs e)
		{
			// The flag is set only while the box has focus, so text filled in by code while focus
			// is elsewhere does not count as a change for SaveAttribute to save.
			if (tbAttrTrans.Focused)
				TransChanged = true;
			else
				TransChanged = false;
		}

		private void tbTXmlNodeName_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Setting Handled drops spaces and any character Utilities marks as unsupported in
			// XML, so neither is typed into the node name.
			if(e.KeyChar.Equals(' ') || Utilities.IsUnsuportedXmlValueChar(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		#region loading_passthrough_mapping_data
		/// <summary>
		/// Clears all pass-through mapping state and then loads the target data. The mapping grid
		/// is read only when target loading succeeds. A false result from target loading still
		/// returns true, so only a failed grid read makes this method report false.
		/// </summary>
		private bool LoadPassThroughMapping()
		{
			try
			{
				ClearPassThroughMapping();
				bool Retval = LoadPassThrougTargetData();
				
				if(Retval == true)
				{
					Retval = readAttrMapTransformsXMLToGrid();
				} 
				else
				{
					Retval = true;
				}
				return Retval;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		private void ClearPassThroughMapping()
		{
			try
			{
				//clear data bindings
				this.lblSourceType.DataBindings.Clear();
				// Data bindings are cleared before DataSource is set to null, so no binding refers
				// to the old source once it is removed.
				this.lblTargetType.DataBindings.Clear();
				//clear target shapes
				this.comboAMTargetShape.DataBindings.Clear();
				this.comboAMTargetShape.DataSource = null;
				// DBNull leaves each combo without a selected value once its list source is gone.
				this.comboAMTargetShape.SelectedValue = System.DBNull.Value;
				//clear source attributes
				this.comboAMSourceAttr.DataBindings.Clear();
				this.comboAMSourceAttr.DataSource = null;
				this.comboAMSourceAttr.SelectedValue = System.DBNull.Value;
				//clear target attributes
				this.comboAMTargetAttr.DataBindings.Clear();
				this.comboAMTargetAttr.DataSource = null;
				this.comboAMTargetAttr.SelectedValue = System.DBNull.Value;
				//clear Grid Data
				DataTable dtAttrMap = this.dataSet.Tables["attributesMapping"];
				// AcceptChanges after clearing leaves the mapping table empty with no pending
				// changes.
				dtAttrMap.Rows.Clear();
				dtAttrMap.AcceptChanges();
				//clear transforms
				dataPassThru = null;
				// The transforms, the vendor configuration and the edit index, id and state are
				// set back to "nothing loaded or selected": null, -1, empty and 0.
				this.dataPassThru = null;
				//clear vendor config
				this._PassThroughVendorConfig = null;
				//finally set default state for controls
				_AttributeMappingEditedIndex = -1;
				this.currentAttrID = string.Empty;
				_AttributeMappingState = 0;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}	
		#endregion loading_passthrough_mapping_data
    }
}
