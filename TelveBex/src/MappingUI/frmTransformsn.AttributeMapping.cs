/*
 * Lets the user map attributes of a source shape to attributes of a shape from a second,
 * pass-through vendor, keeping the mappings both in the XML node NMapThrough and in the
 * "attributesMapping" table of dataSet. LoadPassThrougTargetData reads the chosen vendor and binds
 * the shape and attribute combos to DataViews filtered by ShapeId. readAttrMapTransformsXMLToGrid
 * then fills the grid from the Shape and Attribute XML elements, and it needs those combos already
 * bound because it casts their data sources to DataView. Grid selection,
 * ValidateAttributeMappingData, SaveAttributeMapping and RemoveAttributeMapping edit only table
 * rows, tracked by _AttributeMappingState and _AttributeMappingEditedIndex.
 * SaveAttributeMappingToStore then replays each row's Added, Modified or Deleted state into the
 * XML and accepts the changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using Visio = Microsoft.Office.Interop.Visio;

namespace TelveBex.MappingUI
{
	/// <summary>
	/// Dialog frame for editing the value transforms 
	/// between arbitrary information and UIM types.
	/// </summary>
	public partial class frmTransformsn : System.Windows.Forms.Form
	{
		/// <summary>
		/// Returns true only when every step succeeds: the XML names a vendor, the vendor combo
		/// accepts that id, the vendor configuration can be read, and its shape file is found and
		/// initialized. Any earlier exit returns false and leaves the attribute combos unbound.
		/// </summary>
		private bool LoadPassThrougTargetData()
		{
			// Raised for the whole load; the finally block lowers it again on every return and
			// every throw.
			this._LoadingMappingThrough = true;

			try
			{
				// Check if the passthrough data exists, if it doesn't return false
				if (this.NMapThrough == null)
					return false;

				// Retrieve the selected pass-through vendor id from the DOM
				string vendorId = XmlHelper.getAttributeValue(this.NMapThrough, "targetVendor", string.Empty);
				this.CurrentMapThruVendor = vendorId;
				// Assigning the id through the combo checks it against the vendor list, so an id
				// the list doesn't hold is caught by the test below.
				this.comboPassThruVendor.SelectedValue = vendorId;

				// An empty id, or a combo still reporting DBNull.Value (the value
				// CreateDSAttributeMappingVendors selects at start), means there is no usable
				// vendor.
				if (vendorId == String.Empty || this.comboPassThruVendor.SelectedValue == DBNull.Value)
					return false;

				// Read the configuration of the selected vendor
				this._PassThroughVendorConfig = this.VendorContext.ReadConfiguration(vendorId);
				if (this._PassThroughVendorConfig == null)
					return false;

				// If there is a shape file for this vendor
				if (this._PassThroughVendorConfig.ShapeFile.Length > 0 &&
					Utilities.CheckForFile(ExportContext.GetDataDirectory + this._PassThroughVendorConfig.ShapeFile, false))
				{

					// Populate the shape dataset.
					this.dataPassThru = new DataShapes();
					// The shape file path is the data directory followed by the vendor's ShapeFile
					// value, the same path that was just checked for existence.
					if (!this.dataPassThru.Initialize(ExportContext.GetDataDirectory + this._PassThroughVendorConfig.ShapeFile, true))
						return false;
					// Shape texts follow the GUI's current language when languages are enabled;
					// otherwise a fixed language id is used.
					if (this.GuiContext.Languages)
						this.dataPassThru.ShapeLangID = GUILanguage.Instance.CurrentLanguageId;
					else
						this.dataPassThru.ShapeLangID = "1033";

					// Tables[0] of the result holds the pass-through shapes and Tables[1] their
					// attributes, keyed by a ShapeId column that the filters below use.
					this.dsMapThruData = this.dataPassThru.GetAttributeMappingData();

					// Bind the target shape combo ...
					BindShapeCombo(this.comboAMTargetShape, this.dsMapThruData.Tables[0]);

					// Target attribute shape depends upon target shape selection
					string constraint = string.Empty;
					// The source attributes are filtered by the shape selected in
					// comboTargetShape; for example, a selected value of 12 gives the filter
					// ShapeId='12', and no selection gives ShapeId='', which keeps only rows whose
					// ShapeId is empty.
					if (this.comboTargetShape.SelectedValue == null)
						constraint = "ShapeId=''";
					else
						constraint = "ShapeId='"+this.comboTargetShape.SelectedValue.ToString() +"'";

					// Bind source and target attr combos to their respective tables
					BindAttributeCombo(this.comboAMSourceAttr, this.lblSourceType,
						this._dsAttributes.Tables[0], "Id", "AttributeTranslation", "TypeName", constraint);

					// The target attribute list follows the shape that was just bound into
					// comboAMTargetShape, using the same filter form.
					if (this.comboAMTargetShape.SelectedValue == null)
						constraint = "ShapeId=''";
					else
						constraint = "ShapeId='"+this.comboAMTargetShape.SelectedValue.ToString() +"'";

					BindAttributeCombo(this.comboAMTargetAttr,
						this.lblTargetType, this.dsMapThruData.Tables[1], "Id", "Name", "TypeName", constraint);

					// True is returned only from this branch; a vendor without a usable shape file
					// falls through to false below.
					return true;
				}

				return false;
			}
			catch (VelteviaException be)
			{
				// A VelteviaException is traced and thrown again as it is, while any other
				// exception is wrapped, processed and thrown as a VelteviaException; the methods
				// below repeat this pattern.
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
			finally
			{
				// Enables the changed event to be operational again
				this._LoadingMappingThrough = false;
			}
		}

		/// <summary>
		/// Changes the filter of a combo's existing DataView without rebinding it. A combo with no
		/// data source, or with a source that is not a DataView, is left as it is.
		/// </summary>
		private void SetComboConstraint(System.Windows.Forms.ComboBox combo, string constraint)
		{
			if (combo.DataSource != null)
			{
				DataView dataView = combo.DataSource as DataView;
				if (dataView!=null)
					dataView.RowFilter = constraint;
			}

		}

		/// <summary>
		/// Builds a fresh DataView over the table for each call, sorted ascending on the display
		/// column and filtered by the constraint. DisplayMember and ValueMember are set before
		/// DataSource so the combo shows the right columns as soon as it binds. The label's Text is
		/// bound to the type column of the same view, so it follows the combo's current row.
		/// </summary>
		private void BindAttributeCombo(ComboBox combo, Label typeLabel, DataTable dataObject,
			string valueCol, string displayCol, string typeDispCol, string constraint)
		{
			try
			{
				DataView dataView = new DataView(dataObject);
				dataView.Sort  = displayCol+" ASC";
				dataView.RowFilter = constraint;
				combo.DisplayMember = displayCol;
				combo.ValueMember = valueCol;
				combo.DataSource = dataView;
				typeLabel.DataBindings.Add("Text",dataView,typeDispCol);
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// The attribute id is passed as the filter value, so the method finds the row whose valCol
		/// equals attrId and returns its displayCol; for example ("5", "Id", "Name") reads Name
		/// from the first row with Id 5.
		/// </summary>
		private string GetAttributeNameFromDataObject(DataTable table, string attrId, string valCol, string displayCol)
		{
			try
			{
				return GetValFromDataObject(table, valCol, attrId, displayCol);
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Looks up by the fixed columns "id" and "name"; an unknown id gives an empty string.
		/// </summary>
		public string GetShapeNameFromDataObject(DataTable table, string id)
		{
			try
			{
				return GetValFromDataObject(table, "id", id, "name");
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Same lookup as GetShapeNameFromDataObject, but it returns the "defaultName" column.
		/// </summary>
		public string GetShapeDefaultNameFromDataObject(DataTable table, string id)
		{
			try
			{
				return GetValFromDataObject(table, "id", id, "defaultName");
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Quotes the value only when the filter column holds strings: for a string column Id and
		/// value 5 the expression is Id='5', for a numeric column Id=5. A filterCol the table lacks
		/// makes the column lookup fail, and that error is rethrown as a VelteviaException.
		/// </summary>
		public bool HasValDataObject(DataTable table, string filterCol, string filterVal)
		{
			string retVal = string.Empty;
			string selExpr = null;

			try
			{
				if (table.Columns[filterCol].DataType == typeof(System.String))
					selExpr = filterCol+"='"+filterVal+"'";
				else
					selExpr = filterCol+"="+filterVal;

				DataRow[] selRows = table.Select(selExpr);

				return (selRows.Length > 0);
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Builds the filter the same way as HasValDataObject and returns requiredCol from the
		/// first matching row only. When nothing matches, the result is an empty string, and a
		/// DBNull cell also converts to an empty string.
		/// </summary>
		public string GetValFromDataObject(DataTable table, string filterCol, string filterVal, string requiredCol)
		{
			string retVal = string.Empty;
			string selExpr = null;

			try
			{
				if (table.Columns[filterCol].DataType == typeof(System.String))
					selExpr = filterCol+"='"+filterVal+"'";
				else
					selExpr = filterCol+"="+filterVal;

				DataRow[] selRows = table.Select(selExpr);

				if (selRows.Length > 0)
					retVal = selRows[0][requiredCol].ToString();

				return retVal;
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Rebuilds the grid table from the XML, one row for each child of each Shape element.
		/// Unlike most methods here, it reports errors by returning false rather than throwing.
		/// </summary>
		private bool readAttrMapTransformsXMLToGrid()
		{
			try
			{
				// Get table object from the dataset
				DataTable gridData = this.dataSet.Tables["attributesMapping"];
				// Clearing first lets the method be called again without duplicating rows.
				gridData.Rows.Clear();

				// Select all Shape nodes ...
				XmlNodeList shapeNodes = this.NMapThrough.SelectNodes("./Shape");

				// Get the tables for the comboboxex, used to create text labels from id's
				DataTable dtSourceShapes = ((DataView)this.comboTargetShape.DataSource).Table;
				// Names are resolved against the full tables behind the views rather than the
				// filtered views, so a mapping whose shape isn't the current filter still gets its
				// name.
				DataTable dtSourceAttrs = ((DataView)this.comboAMSourceAttr.DataSource).Table;

				DataTable dtTargetShapes = ((DataView)this.comboAMTargetShape.DataSource).Table;
				DataTable dtTargetAttrs = ((DataView)this.comboAMTargetAttr.DataSource).Table;
				for (int i=0; i < shapeNodes.Count; i++)
				{
					XmlNode shapeNode = shapeNodes.Item(i);

					// Get source and pass thru shape id's
					string sSrcShapeId = XmlHelper.getAttributeValue(shapeNode, "SourceID", string.Empty);
					// A missing XML attribute reads as an empty string, which then matches no
					// shape and leaves the name empty.
					string sTrgShapeId = XmlHelper.getAttributeValue(shapeNode, "PassThruShapeID", string.Empty);

					// Get the text names of the source and pass thru shapes
					string sSrcShapeName = GetShapeNameFromDataObject(dtSourceShapes, sSrcShapeId);
					// Shape names are looked up once per Shape element and shared by all of its
					// attribute rows.
					string sTrgShapeName = GetShapeNameFromDataObject(dtTargetShapes, sTrgShapeId);

					foreach (XmlNode attrNode in shapeNode.ChildNodes)
					{
						// Add a new row on the grid
						DataRow newRow = gridData.NewRow();

						// Set row with the data recovered from xml
						newRow["SourceShapeId"] = sSrcShapeId;
						newRow["SourceShapeName"] = sSrcShapeName;

						newRow["SourceAttributeId"] = XmlHelper.getAttributeValue(attrNode, "SourceID", string.Empty);
						// The combos' own ValueMember and DisplayMember serve as the column names,
						// so the lookup uses the same columns the combos are bound with.
						newRow["SourceAttributeName"] =   
							this.GetAttributeNameFromDataObject(dtSourceAttrs, 
							newRow["SourceAttributeId"].ToString(),
							this.comboAMSourceAttr.ValueMember, this.comboAMSourceAttr.DisplayMember);

						newRow["TargetShapeId"] = sTrgShapeId;
						newRow["TargetShapeName"] = sTrgShapeName;

						newRow["TargetAttributeId"] = XmlHelper.getAttributeValue(attrNode, "PassThruAttrID", string.Empty);
						newRow["TargetAttributeName"] = 
							this.GetAttributeNameFromDataObject(dtTargetAttrs, 
							newRow["TargetAttributeId"].ToString(),
							this.comboAMTargetAttr.ValueMember, this.comboAMTargetAttr.DisplayMember);
						// Rows added here count as Added until AcceptChanges below marks them
						// Unchanged, so SaveAttributeMappingToStore does not write loaded mappings
						// back as new ones.
						gridData.Rows.Add(newRow);
					}
				}

				// Enforce data integrity
				gridData.AcceptChanges();

				// TableGrid data binding configurations
				dgAttrMapping.SetDataBinding(dataSet, gridData.TableName);

				// Select first row and generate event to fill controls
				if (gridData.Rows.Count > 0)
				{
					// Setting the row index from code raises no Click, so the handler is called
					// directly to copy the first row into the edit controls.
					this.dgAttrMapping.CurrentRowIndex = 0;
					this.dgAttrMapping_Click(this.dgAttrMapping, EventArgs.Empty);
				}
				else
					this.dgAttrMapping.CurrentRowIndex = -1;

				// Check columns widths so data is fully visible
				Utilities.ResizeColumnsInGrid(this.dgAttrMapping, gridData.TableName, null);
				// Column widths are fitted after binding, once the grid shows the new data.
				return true;
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				return false;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				return false;
			}
		}

		/// <summary>
		/// Runs when a grid row is clicked and loads the attribute-mapping panel controls. Errors
		/// are logged and not rethrown, so the event handler itself never fails.
		/// </summary>
		private void dgAttrMapping_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.loadFormControls((int)FormPanel.ATTRIBUTESMAPPING);
			}
			catch (VelteviaException be)
			{
				be.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// Clears the error icons on the four combos that validation marks, so the messages from an
		/// earlier check don't remain.
		/// </summary>
		private void ClearAttributeMappingCheckmarks()
		{
			this.errProvTransforms.SetError(this.comboTargetShape, null);
			this.errProvTransforms.SetError(this.comboAMTargetShape, null);
			this.errProvTransforms.SetError(this.comboAMTargetAttr, null);
			this.errProvTransforms.SetError(this.comboAMSourceAttr, null);
		}

		/// <summary>
		/// Checks run in a fixed order, and the first failure marks its combo and returns false.
		/// Shape combos treat the value "0" as not selected, while attribute combos treat null or
		/// DBNull.Value as not selected.
		/// </summary>
		private bool ValidateAttributeMappingData()
		{
			try
			{
				// Clear all checkmarks
				this.ClearAttributeMappingCheckmarks();

				// Source shape required
				if (this.comboTargetShape.SelectedValue.ToString() == "0")
				{
					this.errProvTransforms.SetError(this.comboTargetShape, 
						GUILanguage.Instance.GetMessageString("msgSourceShapeNotSel"));
					return false;
				}

				// Source Attribute required
				if (this.comboAMSourceAttr.SelectedValue == null || this.comboAMSourceAttr.SelectedValue == DBNull.Value)
				{
					this.errProvTransforms.SetError(this.comboAMSourceAttr,
						GUILanguage.Instance.GetMessageString("msgSourceAttrNotSel"));
					return false;
				}

				// Target Shape required
				if (this.comboAMTargetShape.SelectedValue.ToString() == "0")
				{
					this.errProvTransforms.SetError(this.comboAMTargetShape, 
						GUILanguage.Instance.GetMessageString("msgTargetShapeNotSel"));
					return false;
				}

				// Target Attribute required
				if (this.comboAMTargetAttr.SelectedValue == null || this.comboAMTargetAttr.SelectedValue == DBNull.Value)
				{
					this.errProvTransforms.SetError(this.comboAMTargetAttr,
						GUILanguage.Instance.GetMessageString("msgTargetAttrNotSel"));
					return false;
				}
				
				// Only unique attribute mappings allowed
				DataView dvMaps = new DataView(this.dataSet.Tables["attributesMapping"]);
				// A mapping counts as a duplicate when all four ids match an existing row as
				// strings; for example, a row with shapes 3 and 8 and attributes 11 and 20 blocks
				// another row with the same four values.
				dvMaps.RowFilter = "SourceShapeId='"+this.comboTargetShape.SelectedValue.ToString() +"' AND " +
					"SourceAttributeId='"+this.comboAMSourceAttr.SelectedValue.ToString() +"' AND " +
					"TargetShapeId='"+this.comboAMTargetShape.SelectedValue.ToString() +"' AND " +
					"TargetAttributeId='"+this.comboAMTargetAttr.SelectedValue.ToString() +"'";
				if (dvMaps.Count > 0)
				{
				    this.errProvTransforms.SetError(this.comboTargetShape, 
						GUILanguage.Instance.GetMessageString("msgMapThroughExists"));
					this.errProvTransforms.SetError(this.comboAMTargetShape, 
						GUILanguage.Instance.GetMessageString("msgMapThroughExists"));
					this.errProvTransforms.SetError(this.comboAMTargetAttr, 
						GUILanguage.Instance.GetMessageString("msgMapThroughExists"));
					this.errProvTransforms.SetError(this.comboAMSourceAttr, 
						GUILanguage.Instance.GetMessageString("msgMapThroughExists"));
					return false;
				}

				// Types of mapped attributes must match
				// Get type id from rowview
				DataRowView drvSrcAttr = (DataRowView)this.comboAMSourceAttr.SelectedItem;
				// The selected items are the DataRowViews behind the attribute combos, so TypeId
				// can be read even though it is neither the display column nor the value column.
				DataRowView drvTrgAttr = (DataRowView)this.comboAMTargetAttr.SelectedItem;
				// The types are compared as strings; for example, "4" against "4" passes and "4"
				// against "7" fails.
				if (drvSrcAttr["TypeId"].ToString() != drvTrgAttr["TypeId"].ToString())
				{
					this.errProvTransforms.SetError(this.comboAMSourceAttr, 
						GUILanguage.Instance.GetMessageString("msgMapThroughAttrTypesDiffer"));
					this.errProvTransforms.SetError(this.comboAMTargetAttr, 
						GUILanguage.Instance.GetMessageString("msgMapThroughAttrTypesDiffer"));
					return false;
				}

				return true;
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Writes the combo selections into a grid row after validation: a new row when adding, the
		/// current row when editing, and nothing in any other state. Ids come from SelectedValue
		/// and names from the visible Text.
		/// </summary>
		private void SaveAttributeMapping()
		{
			try
			{
				if (this.ValidateAttributeMappingData())
				{
					CurrencyManager manager = this.BindingContext[dataSet, "attributesMapping"]
						as CurrencyManager;
					
					DataRowView drv = null;
					// The currency manager's list for a bound DataTable is a DataView, which
					// offers AddNew for the adding case.
					DataView dataView = manager.List as DataView;
					DataRow gridRow = null;
					
					if (this._AttributeMappingState == (int)FormState.ADDING)
						drv = dataView.AddNew();
					else if (this._AttributeMappingState == (int)FormState.EDITING)
						drv = manager.Current as DataRowView;
					else
						return;

					if (drv == null)
						return;

					gridRow = drv.Row;
					// BeginEdit and EndEdit apply all eight fields as one edit. A row from AddNew
					// joins the table only at EndEdit, with the Added state that
					// SaveAttributeMappingToStore looks for.
					drv.BeginEdit();
					drv["SourceShapeId"] = this.comboTargetShape.SelectedValue.ToString();
					drv["SourceShapeName"] = this.comboTargetShape.Text;
					drv["SourceAttributeId"] = this.comboAMSourceAttr.SelectedValue.ToString();
					drv["SourceAttributeName"] = this.comboAMSourceAttr.Text;
					drv["TargetShapeId"] = this.comboAMTargetShape.SelectedValue.ToString();
					drv["TargetShapeName"] = this.comboAMTargetShape.Text;
					drv["TargetAttributeId"] = this.comboAMTargetAttr.SelectedValue.ToString();
					drv["TargetAttributeName"] = this.comboAMTargetAttr.Text;
					drv.EndEdit();
					// After a save the form stays in edit mode, so saving again updates the same
					// row instead of adding another.
					this._AttributeMappingState = (int)FormState.EDITING;

					// Find and Select edited row
					this._AttributeMappingEditedIndex = this.SetGridSelectedItem(this.dgAttrMapping, manager, gridRow);
				}
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}

		}

		/// <summary>
		/// Fills the pass-through vendor combo from the "listVendors" list. A blank entry (empty
		/// id, a single space as its text) is added, and the vendor equal to
		/// VelteviaContext.CurrentVendor is filtered out. On failure the method returns false
		/// rather than throwing.
		/// </summary>
		private bool CreateDSAttributeMappingVendors()
		{
			bool retVal = true;

			try
			{
				DataTable refVendor = GUILanguage.Instance.GetListSource("listVendors");
				DataRow newRow = refVendor.NewRow();
				newRow[0] = string.Empty;
				newRow[1] = " ";
				refVendor.Rows.Add(newRow);
				refVendor.DefaultView.Sort = refVendor.Columns[1].ColumnName+" ASC";
				refVendor.DefaultView.RowFilter = refVendor.Columns[0].ColumnName+" <> '"+VelteviaContext.CurrentVendor+"'";
				this.comboPassThruVendor.DisplayMember = refVendor.Columns[1].ColumnName;
				this.comboPassThruVendor.ValueMember = refVendor.Columns[0].ColumnName;
				this.comboPassThruVendor.DataSource = refVendor.DefaultView;
				// The combo starts with no vendor selected; LoadPassThrougTargetData later selects
				// the one stored in the XML.
				this.comboPassThruVendor.SelectedValue = DBNull.Value;
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				retVal = false;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				retVal = false;
			}
	
			return retVal;
		}

		/// <summary>
		/// Copies the grid's current row into the four combos and switches to edit mode, recording
		/// the position that RemoveAttributeMapping later deletes. When the list is empty the
		/// position is negative and nothing changes.
		/// </summary>
		private void FillAttributesMappingControls()
		{
			try
			{
				CurrencyManager manager = this.BindingContext[dataSet, "attributesMapping"]
					as CurrencyManager;
				if (manager.Position >= 0 && manager.Current != null)
				{
					this._AttributeMappingState = (int)FormState.EDITING;
					this._AttributeMappingEditedIndex = manager.Position;

					DataRowView mapThruRow = manager.Current as DataRowView;
					this.comboTargetShape.SelectedValue = mapThruRow["SourceShapeId"].ToString();
					this.comboAMSourceAttr.SelectedValue = mapThruRow["SourceAttributeId"].ToString();
					// The target shape is set before the target attribute, so the shape's
					// SelectedIndexChanged handler refilters comboAMTargetAttr first and the
					// attribute id is present in the filtered list.
					this.comboAMTargetShape.SelectedValue = mapThruRow["TargetShapeId"].ToString();
					this.comboAMTargetAttr.SelectedValue = mapThruRow["TargetAttributeId"].ToString();
				}
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// Shows an icon for the selected target shape, falling back first to the unknown image in
		/// the images directory, then to an embedded resource, and finally to no image. The
		/// attribute filter below runs after any of these outcomes.
		/// </summary>
		private void comboAMTargetShape_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Assign the icon to the target
			try
			{
				if (this.comboAMTargetShape.SelectedIndex >= 0)
				{
					// The previous image is disposed before it is replaced; when no shape is
					// selected, the current image is kept.
					if (this.pictureAMTarget.Image != null)
						this.pictureAMTarget.Image.Dispose();
					this.pictureAMTarget.Image = System.Drawing.Image.FromFile(System.IO.Path.GetFullPath(this.GetTargetShapeIcon(this._PassThroughVendorConfig.GetFullIconsDirectory, this.dataPassThru, this.comboAMTargetShape.SelectedValue.ToString())));
				}
			}
			catch
			{
				try
				{
					this.pictureAMTarget.Image = System.Drawing.Image.FromFile(System.IO.Path.GetFullPath(ExportContext.GetImagesDirectory + UnknownImage));
				}
				catch
				{
					System.IO.Stream myStream = null;
					try
					{
						myStream = this.GetType().Assembly.GetManifestResourceStream("TelveBex.Resources.Unknown.gif");
						if (myStream != null)
						{
							// Copying into a new Bitmap lets the resource stream be closed,
							// because an image made by Image.FromStream needs its stream to stay
							// open.
							using (Image img = Image.FromStream(myStream))
								this.pictureAMTarget.Image = new Bitmap(img);
							myStream.Close();
						}
						else
							this.pictureAMTarget.Image = null;
					}
					catch
					{
						this.pictureAMTarget.Image = null;
					}
				}
			}

			// Target attribute shape depends upon target shape selection
			string constraint = string.Empty;
			if (this.comboAMTargetShape.SelectedValue == null)
				constraint = "ShapeId=''";
			else
				constraint = "ShapeId='"+this.comboAMTargetShape.SelectedValue.ToString() +"'";
			// Only the target attribute list is refiltered; its combo keeps the same DataView.
			this.SetComboConstraint(this.comboAMTargetAttr, constraint);
		}

		/// <summary>
		/// Deletes the grid row at the recorded index, then resets the index to -1 and the state to
		/// no action. When no row is recorded, the method does nothing.
		/// </summary>
		private void RemoveAttributeMapping()
		{
			if (this._AttributeMappingEditedIndex >= 0)
			{
				try
				{
					CurrencyManager manager = this.BindingContext[dataSet, "attributesMapping"]
						as CurrencyManager;
					DataRowView drv = manager.List[this._AttributeMappingEditedIndex] as DataRowView;

					// Removing through the DataView deletes the row: a row loaded from the XML
					// stays in the table as Deleted for SaveAttributeMappingToStore, while a row
					// added since the last accept disappears entirely.
					manager.List.RemoveAt(this._AttributeMappingEditedIndex);
					this._AttributeMappingEditedIndex = -1;
					this._AttributeMappingState = (int)FormState.NO_ACTION;
				}
				catch (VelteviaException be)
				{
					be.TraceError();
					throw be;
				}
				catch (Exception ex)
				{
					VelteviaException be = new VelteviaException(ex);
					be.ProcessError();
					throw be;
				}
			}
		}

		/// <summary>
		/// Replays each changed grid row into NMapThrough, then accepts the changes so the next
		/// call finds only newer edits. Unchanged rows are skipped.
		/// </summary>
		private void SaveAttributeMappingToStore()
		{
			try
			{
				DataTable mapsTable = this.dataSet.Tables["attributesMapping"];

				foreach (DataRow row in mapsTable.Rows)
				{
					// The ensure helpers reuse existing nodes, so an added mapping whose shape
					// pair already exists goes under that Shape element.
					if (row.RowState == DataRowState.Added)
					{
						// Locate or create the pass thru node apropriate to this value
						XmlNode shapeMapThru = this.EnsureShapeMapThroughNode(row["SourceShapeId"].ToString(), row["TargetShapeId"].ToString());

						// Locate or create the attribute pass thru node apropriate to this value
						this.EnsureAttributeMapThroughNode(shapeMapThru, row["SourceAttributeId"].ToString(),
							row["TargetAttributeId"].ToString());
					}
					else if (row.RowState == DataRowState.Modified)
					{
						// The Original version holds the values from the last AcceptChanges,
						// either the XML load or the previous store.
						string oldSrcId = row["SourceShapeId",DataRowVersion.Original].ToString();
						string oldTrgId = row["TargetShapeId",DataRowVersion.Original].ToString();

						// Detect if shape move is necessary
						XmlNode oldShapeMapNode = null;
						XmlNode oldAttrMapNode = null;
						// For example, a row first mapped between shapes 3 and 8 and now between 3
						// and 9 takes this branch.
						if (oldSrcId != row["SourceShapeId"].ToString() || oldTrgId != row["TargetShapeId"].ToString())
						{
							// Parent shape was changed
							oldShapeMapNode = this.GetShapeMapThroughNode(oldSrcId, oldTrgId);
							// When the old Shape node holds only this attribute and no Shape node
							// exists for the new pair, the node is retargeted in place instead of moved.
							if (oldShapeMapNode.ChildNodes.Count == 1 &&
								this.GetShapeMapThroughNode(row["SourceShapeId"].ToString(), row["TargetShapeId"].ToString()) == null)
							{
								// This is the only atribute on the old parent shape
								// So simply change parent shape and rename atribute
								XmlHelper.setAttributeValue(oldShapeMapNode, "SourceID", row["SourceShapeId"].ToString());
								XmlHelper.setAttributeValue(oldShapeMapNode, "PassThruShapeID", row["TargetShapeId"].ToString());
								oldAttrMapNode = oldShapeMapNode.ChildNodes[0];
							}
							else
							{
								// We are switching shapes, and other atributes depend on this one
								// so old attribute must be removed and new ones created 
								// in the proper new parent shape node
								this.RemoveAttributeNode(oldShapeMapNode, row["SourceAttributeId",DataRowVersion.Original].ToString(),
									row["TargetAttributeId",DataRowVersion.Original].ToString());
								// A Shape element left with no attributes is removed so that no
								// empty shape pairs remain.
								if (oldShapeMapNode.ChildNodes.Count == 0)
									this.NMapThrough.RemoveChild(oldShapeMapNode);
								// oldAttrMapNode stays null on this path, so the code below
								// creates the attribute under the new Shape element.
								oldShapeMapNode = this.EnsureShapeMapThroughNode(row["SourceShapeId"].ToString(), row["TargetShapeId"].ToString());
							}
						}
						else
						{
							// The shape pair is unchanged, so the attribute element is located by
							// its original ids and renamed in place.
							oldShapeMapNode = this.GetShapeMapThroughNode(row["SourceShapeId"].ToString(), row["TargetShapeId"].ToString());
							oldAttrMapNode = this.GetAttributeMapThroughNode(oldShapeMapNode, 
								row["SourceAttributeId",DataRowVersion.Original].ToString(),
								row["TargetAttributeId",DataRowVersion.Original].ToString());
						}
						if (oldAttrMapNode != null)	
						{
							// Change attribute mapping of old parent shape
							XmlHelper.setAttributeValue(oldAttrMapNode, "SourceID", row["SourceAttributeId"].ToString());
							XmlHelper.setAttributeValue(oldAttrMapNode, "PassThruAttrID", row["TargetAttributeId"].ToString());
						}
						else
						{
							// Attribute mapped in new parent shape may be unmapped, create it
							oldShapeMapNode = this.GetShapeMapThroughNode(row["SourceShapeId"].ToString(), row["TargetShapeId"].ToString());
							this.EnsureAttributeMapThroughNode(oldShapeMapNode, row["SourceAttributeId"].ToString(),
								row["TargetAttributeId"].ToString());
						}
					}
					else if (row.RowState == DataRowState.Deleted)
					{
						// Deleted rows expose only their Original values, so every lookup here
						// reads that version.
						XmlNode shapeMapThru = this.GetShapeMapThroughNode(
							row["SourceShapeId",DataRowVersion.Original].ToString(),
							row["TargetShapeId",DataRowVersion.Original].ToString());

						// Remove the node corresponding to the deleted attribute map through
						this.RemoveAttributeNode(shapeMapThru, 
							row["SourceAttributeId",DataRowVersion.Original].ToString(),
							row["TargetAttributeId",DataRowVersion.Original].ToString());

						// If this was the last attribute, delete the shape
						if (shapeMapThru.ChildNodes.Count == 0)
							this.NMapThrough.RemoveChild(shapeMapThru);
					}
				}

				// Data in table has now been consumed
				mapsTable.AcceptChanges();
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}

		}
		
		private XmlNode GetShapeMapThroughNode(string sourceShapeId, string passThruShapeId)
		{
			XmlNode nShapeMapThru = null;

			try
			{
				nShapeMapThru = this.NMapThrough.SelectSingleNode("./Shape[@SourceID='"+sourceShapeId+
					"' and @PassThruShapeID='"+passThruShapeId+"']");
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}

			return nShapeMapThru;
		}

		/// <summary>
		/// Get-or-create: a missing Shape element is created with both id attributes and appended
		/// as the last child of NMapThrough, and an existing one is returned unchanged.
		/// </summary>
		private XmlNode EnsureShapeMapThroughNode(string sourceShapeId, string passThruShapeId)
		{
			// Always tries to find node ...

			XmlNode nShapeMapThru = null;
			XmlAttribute nodeAttr = null;

			try
			{
				// Get node if it exists
				nShapeMapThru = this.GetShapeMapThroughNode(sourceShapeId, passThruShapeId);

				// If it doesn't exist create and append it
				if (nShapeMapThru == null)
				{
					nShapeMapThru = this.NMapThrough.OwnerDocument.CreateElement("Shape");
					
					nodeAttr = this.NShapeMap.OwnerDocument.CreateAttribute("SourceID");
					nodeAttr.Value = sourceShapeId;
					nShapeMapThru.Attributes.Append(nodeAttr);

					nodeAttr = this.NShapeMap.OwnerDocument.CreateAttribute("PassThruShapeID");
					nodeAttr.Value = passThruShapeId;
					nShapeMapThru.Attributes.Append(nodeAttr);

					this.NMapThrough.AppendChild(nShapeMapThru);
				}
				
				return nShapeMapThru;
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}

		}

		/// <summary>
		/// Returns the first Attribute child of the given Shape element matching both ids, or null
		/// when there is none.
		/// </summary>
		private XmlNode GetAttributeMapThroughNode(XmlNode shapeMapThruMode, string sourceAttrId, 
			string passThruAttrId)
		{
			XmlNode nAttrMapThru = null;

			try
			{
				nAttrMapThru = shapeMapThruMode.SelectSingleNode("./Attribute[@SourceID='"+sourceAttrId+
					"' and @PassThruAttrID='"+passThruAttrId+"']");
			}
			catch (VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}

			return nAttrMapThru;
		}
	}
}
