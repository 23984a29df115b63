/*
 * Builds the column styles and backing table for the attribute-mapping, data-field and
 * document-definition grids, and loads a mapping XML file into the form's xmlDocument.
 * readTransformsFile first calls CheckValidMappingFile on transformsXMLFile; if the file passes,
 * it loads it and calls setupRootNodes, otherwise it loads a prototype document through
 * loadEmptyXMLDocument, which also ends in setupRootNodes. setupRootNodes leaves NTextMap and
 * NShapeMap pointing at the sections inside xmlDocument, converting old-format files first, and
 * also sets NMapThrough for current-format files. readTransformsXMLToGrid then reads from those
 * elements, so it depends on that earlier setup. Void methods trace or wrap errors as
 * VelteviaException and rethrow them, while the bool-returning loaders report them as false.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TelveBex.CustomControls;
using TelveBex.Engine.Context;
using TelveBex.Utility.Language;
using TelveBex.Utility;

namespace TelveBex.MappingUI
{
	public partial class frmTransformsn : System.Windows.Forms.Form
	{
		/// <summary>Set the Columns and Data structure for the Attribute Mapping textgrid control</summary>
		private void setupAttributeMappingGrid()
		{
			// The style's MappingName must equal the DataTable name "attributesMapping" bound
			// below, or the DataGrid ignores this style and shows default columns.
			try
			{	// The Grid Definitions
				DataGridTableStyle DGStyle = new DataGridTableStyle();
				DGStyle.MappingName = "attributesMapping";
				DGStyle.BackColor	= System.Drawing.Color.FromArgb(255,238,238,255);
				DGStyle.AlternatingBackColor = System.Drawing.Color.FromArgb(255,213,213,255);
				DGStyle.HeaderBackColor		 = System.Drawing.SystemColors.ActiveCaption;
				DGStyle.HeaderForeColor		 = System.Drawing.Color.White;
				DGStyle.RowHeadersVisible	 = false;
				DGStyle.AllowSorting		 = true;

				// Grid-level ReadOnly, together with each column's ReadOnly flag and disabled
				// TextBox, keeps every cell in this grid from being edited in place.
				this.dgAttrMapping.CaptionVisible = false;
				this.dgAttrMapping.ReadOnly = true;

				// Define columns
				DataGridTextBoxColumn UIShapeName = new DataGridTextBoxColumn();
				// Each column MappingName must match a DataColumn name added further down; the Id
				// columns get no style, so they stay hidden but remain readable in the bound rows.
				UIShapeName.MappingName = "SourceShapeName";
				UIShapeName.HeaderText  = "Source Engine Shape";
				UIShapeName.Width = 120;
				UIShapeName.ReadOnly = true;
				UIShapeName.TextBox.Enabled=false;
				// Every column in all three grids routes width changes to the same
				// column_WidthChanged handler.
				UIShapeName.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(UIShapeName);
	
				DataGridTextBoxColumn OldName = new DataGridTextBoxColumn();
				OldName.MappingName = "SourceAttributeName";
				OldName.HeaderText  = "Source Attribute Name";
				OldName.Width = 120;
				OldName.ReadOnly = true;
				OldName.TextBox.Enabled=false;
				OldName.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(OldName);
				
				DataGridTextBoxColumn NewName = new DataGridTextBoxColumn();
				NewName.MappingName = "TargetShapeName";
				NewName.HeaderText  = "Target Engine Shape";
				NewName.Width = 120;
				NewName.ReadOnly = true;
				NewName.TextBox.Enabled=false;
				NewName.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(NewName);
				
				DataGridTextBoxColumn TargetAttributeName = new DataGridTextBoxColumn();
				TargetAttributeName.MappingName = "TargetAttributeName";
				TargetAttributeName.HeaderText  = "Target Attribute Name";
				TargetAttributeName.Width = 120;
				TargetAttributeName.ReadOnly = true;
				TargetAttributeName.TextBox.Enabled=false;
				TargetAttributeName.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(TargetAttributeName);

				// Runs after all four column styles are added, so the language loader receives the
				// complete style under the "headerGridAttributeMapping" key before the style is
				// attached to the grid.
				GUILanguage.Instance.LoadGridHeaderLanguage(DGStyle, "headerGridAttributeMapping");
				dgAttrMapping.TableStyles.Add(DGStyle);
				
				// The Data Source
				DataTable DTableMain = new DataTable("attributesMapping");
				
				// DataColumn(name) defaults to the string type, so every id and name in this table
				// is held as text.
				DataColumn column = new DataColumn("SourceShapeId");
				DTableMain.Columns.Add(column);

				column = new DataColumn("SourceShapeName"); 
				DTableMain.Columns.Add(column);

				column = new DataColumn("SourceAttributeId");
				DTableMain.Columns.Add(column);

				column = new DataColumn("SourceAttributeName"); 
				DTableMain.Columns.Add(column);

				column = new DataColumn("TargetShapeId"); 
				DTableMain.Columns.Add(column);

				column = new DataColumn("TargetShapeName"); 
				DTableMain.Columns.Add(column);

				column = new DataColumn("TargetAttributeId");
				DTableMain.Columns.Add(column);

				column = new DataColumn("TargetAttributeName"); 
				DTableMain.Columns.Add(column);

				// dataSet is a form field; adding a second table named "attributesMapping" would
				// throw, so this setup must run only once per dataSet.
				dataSet.Tables.Add(DTableMain);
				// The DataViewSettings entry is looked up by table name, so this only works after
				// Tables.Add; binding through the DataSet uses its DefaultViewManager, which makes
				// rows appear sorted by source shape name.
				dataSet.DefaultViewManager.DataViewSettings["attributesMapping"].Sort = "SourceShapeName ASC";

				dgAttrMapping.SetDataBinding(dataSet, "attributesMapping");
				// Resizing runs after SetDataBinding so the helper works on the grid already bound
				// to the "attributesMapping" table.
				Utilities.ResizeColumnsInGrid(dgAttrMapping, "attributesMapping", null);
				
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				// Already-wrapped errors are only traced before being passed on, so they are not
				// processed a second time.
				throw ex;
			}
			catch (Exception ex)
			{
				// Any other exception is wrapped and processed once here, so callers only ever
				// receive VelteviaException from this method.
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
				throw error;
			}
		}

		/// <summary>Set the Columns and Data structure for the Data Field textgrid control</summary>
		private void setupDataFieldGrid()
		{
			try
			{	// The Grid Definitions
				DataGridTableStyle DGStyle = new DataGridTableStyle();
				// Only the style is registered for this grid; no table is created here, so the
				// style takes effect once the grid is bound to a list named "DataFields".
				DGStyle.MappingName			 = "DataFields";
				DGStyle.BackColor			 = System.Drawing.Color.FromArgb(255,238,238,255);
				DGStyle.AlternatingBackColor = System.Drawing.Color.FromArgb(255,213,213,255);
				DGStyle.HeaderBackColor		 = System.Drawing.SystemColors.ActiveCaption;
				DGStyle.HeaderForeColor		 = System.Drawing.Color.White;
				DGStyle.RowHeadersVisible	 = false;
				DGStyle.AllowSorting		 = true;
		
				this.dgDataField.CaptionVisible = false;
				this.dgDataField.ReadOnly = true;
		
				// Define columns
				DataGridTextBoxColumn Name = new DataGridTextBoxColumn();
				Name.MappingName = "Name";
				Name.HeaderText  = "Name";
				Name.Width = 120;
				Name.ReadOnly = true;
				Name.TextBox.Enabled=false;
				Name.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(Name);

				DataGridTextBoxColumn Description = new DataGridTextBoxColumn();
				Description.MappingName = "Description";
				Description.HeaderText  = "Description";
				Description.Width = 120;
				Description.ReadOnly = true;
				Description.TextBox.Enabled=false;
				Description.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(Description);
				
				DataGridTextBoxColumn Type = new DataGridTextBoxColumn();
				Type.MappingName = "TypeName";
				Type.HeaderText  = "Type";
				Type.Width = 120;
				Type.ReadOnly = true;
				Type.TextBox.Enabled=false;
				Type.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(Type);
				
				// The boolean column has no TextBox to disable; ReadOnly alone keeps it from being
				// edited, and its width is 40 instead of the 120 used for text columns.
				dgDisabledBoolColumn IsArray = new dgDisabledBoolColumn();
				IsArray.MappingName = "IsArray";
				IsArray.HeaderText  = "Is Array";
				IsArray.Width = 40;
				IsArray.ReadOnly = true;
				IsArray.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(IsArray);
				
				GUILanguage.Instance.LoadGridHeaderLanguage(DGStyle, "headerGridDataField");
				dgDataField.TableStyles.Add(DGStyle);
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
				throw error;
			}
		}

		/// <summary>Set the Columns and Data structure for the Document Definition textgrid control</summary>
		private void setupDocumentDefinitionGrid()
		{
			try
			{	// The Grid Definitions
				DataGridTableStyle DGStyle = new DataGridTableStyle();
				DGStyle.MappingName			 = "DocumentDefinition";
				DGStyle.BackColor			 = System.Drawing.Color.FromArgb(255,238,238,255);
				DGStyle.AlternatingBackColor = System.Drawing.Color.FromArgb(255,213,213,255);
				DGStyle.HeaderBackColor		 = System.Drawing.SystemColors.ActiveCaption;
				DGStyle.HeaderForeColor      = System.Drawing.Color.White;
				DGStyle.RowHeadersVisible    = false;
				// Sorting is off here, unlike the other two grids, so rows keep the order of the
				// bound source.
				DGStyle.AllowSorting         = false;

				this.dgDocDef.CaptionVisible = false;
				this.dgDocDef.ReadOnly = true;
		
				// Define columns
				DataGridTreeTextColumn UIShapeName = new DataGridTreeTextColumn();
				UIShapeName.MappingName		= "TemplateName";
				// The tree column reads each row's indent from the "IndentLevel" column of the
				// bound data, alongside the "TemplateName" text.
				UIShapeName.MappingIndentColumn = "IndentLevel";
				UIShapeName.HeaderText		= "DocumentName";
				UIShapeName.Width			= 300;
				UIShapeName.ReadOnly		= true;
				UIShapeName.TextBox.Enabled	= false;
				UIShapeName.ShowHierarchical = false;
				UIShapeName.WidthChanged+=new EventHandler(this.column_WidthChanged);
				// Cell painting for the document name column is passed through
				// colDocName_BeforePaint before each paint.
				UIShapeName.BeforePaint+=new BeforePaintHandler(this.colDocName_BeforePaint);
				DGStyle.GridColumnStyles.Add(UIShapeName);				

				dgDisabledBoolColumn Export = new dgDisabledBoolColumn();
				Export.MappingName  = "Export";
				Export.HeaderText   = "Export";
				Export.Width        = 40;
				Export.ReadOnly     = true;
				Export.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(Export);
				
				dgDisabledBoolColumn Break = new dgDisabledBoolColumn();
				Break.MappingName  = "Break";
				Break.HeaderText   = "Break";
				Break.Width        = 40;
				Break.ReadOnly     = true;
				Break.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(Break);
				
				dgDisabledBoolColumn ApplyPackage = new dgDisabledBoolColumn();
				ApplyPackage.MappingName  = "ApplyPackage";
				ApplyPackage.HeaderText   = "Package";
				ApplyPackage.Width        = 40;
				ApplyPackage.ReadOnly     = true;
				ApplyPackage.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(ApplyPackage);
				
				dgDisabledBoolColumn ApplyProcess = new dgDisabledBoolColumn();
				ApplyProcess.MappingName  = "ApplyProcess";
				ApplyProcess.HeaderText   = "Process";
				ApplyProcess.Width        = 40;
				ApplyProcess.ReadOnly     = true;
				ApplyProcess.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(ApplyProcess);
				
				dgDisabledBoolColumn ApplyActivity = new dgDisabledBoolColumn();
				ApplyActivity.MappingName  = "ApplyActivity";
				ApplyActivity.HeaderText   = "Activity";
				ApplyActivity.Width        = 40;
				ApplyActivity.ReadOnly     = true;
				ApplyActivity.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(ApplyActivity);
				
				dgDisabledBoolColumn ApplyTransition = new dgDisabledBoolColumn();
				ApplyTransition.MappingName  = "ApplyTransition";
				ApplyTransition.HeaderText   = "Transition";
				ApplyTransition.Width        = 40;
				ApplyTransition.ReadOnly     = true;
				ApplyTransition.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(ApplyTransition);
				
				DataGridTextBoxColumn Notes = new DataGridTextBoxColumn();
				Notes.MappingName = "Notes";
				Notes.HeaderText  = "Notes";
				Notes.Width = 120;
				Notes.ReadOnly = true;
				Notes.TextBox.Enabled=false;
				Notes.WidthChanged+=new EventHandler(this.column_WidthChanged);
				DGStyle.GridColumnStyles.Add(Notes);
				
				GUILanguage.Instance.LoadGridHeaderLanguage(DGStyle, "headerGridDocumentDefinition");
				dgDocDef.TableStyles.Add(DGStyle);
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
				throw error;
			}
		}

		/// <summary>
		/// Check to see that the specified XML file has correct format (at least root node is correct)
		/// </summary>
		private bool CheckValidMappingFile(bool showWarnings)
		{
			// A separate reader opens the file only to inspect the root element; the finally block
			// closes it on every path, including early returns.
			XmlTextReader reader = null;

			try
			{
				reader = new XmlTextReader(this.transformsXMLFile);
				// A null XmlResolver stops the reader from fetching external DTDs or entities
				// referenced by the file.
				reader.XmlResolver = null;
				reader.WhitespaceHandling = WhitespaceHandling.None;

				// IsStartElement moves past the declaration, comments and whitespace to the first
				// element and tests its name; only that element is read, so malformed XML further
				// on is not caught here.
				if (!reader.IsStartElement("Transformation"))
				{
					return false;
				}
				else
				{
					string vendor = reader.GetAttribute("vendor");
					// A missing or blank vendor attribute is accepted. Example: file vendor "A"
					// with CurrentVendor "B" returns false when showWarnings is false, and returns
					// true only if the user answers Yes.
					if (vendor != null && vendor.Trim().Length > 0)
					{
						if (this.VelteviaContext.CurrentVendor != vendor)
						{
							if (showWarnings)
							{
								if (MessageBox.Show (this
									, String.Format (GUILanguage.Instance.GetMessageString("promptOtherVendorMapFile"), vendor)
									, GUILanguage.Instance.GetMessageString ("titleVelteviaMapping")
									, MessageBoxButtons.YesNo
									, MessageBoxIcon.Warning) == DialogResult.No)
									return false;
							}
							else
								return false;
						}
					}
				}
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				return false;
			}
			catch (Exception ex)
			{
				// A missing file or unreadable root lands here and is reported as false instead of
				// being rethrown.
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
				return false;
			}
			finally
			{
				if(reader != null)
					reader.Close();
			}
			return true;
		}

		/// <summary>fill the conversion grid with the data from the translation file</summary>
		private bool readTransformsFile()
		{
			bool success = true; 
			XmlTextReader reader = null;

			try
			{
				// Passing true lets the user accept a file from another vendor; the file is then
				// opened a second time for the full load.
				if (CheckValidMappingFile(true))
				{
					reader = new XmlTextReader(this.transformsXMLFile);
					reader.XmlResolver = null;
					reader.WhitespaceHandling = WhitespaceHandling.None;
					this.xmlDocument.Load(reader);

					// A missing description attribute on the root yields an empty string.
					this.description = XmlHelper.getAttributeValue( xmlDocument.DocumentElement, "description", "");
					this.setupRootNodes();
				}
				else
				{
					// On rejection the form forgets the file name and switches to a new document;
					// success then reflects only whether the empty document loaded, so true does
					// not mean the chosen file was used.
					this.transformsXMLFile = "";
					this.SetTitle();
					success = this.loadEmptyXMLDocument();
					this.addPredefinedNodesToNewDocument();
				}
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				success = false;
			}
			catch (Exception ex)
			{
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
				success = false;
			}
			finally
			{
				if(reader != null)
					reader.Close();
			}

			return success;
		}		

		/// <summary>
		/// Old-format files keep Shape elements directly under the root; any such child marks the
		/// document as old, and zero marks it current.
		/// </summary>
		public static bool IsCurrentVersion (XmlDocument xmlDoc)
		{
			XmlNodeList list = xmlDoc.DocumentElement.SelectNodes("./Shape");
			return list == null || list.Count <= 0;
		}

		/// <summary>
		/// The root must be named "Transformation" and carry no namespace; a root declaring a
		/// default xmlns fails this test.
		/// </summary>
		public static bool IsVelteviaMappingFile (XmlDocument xmlDoc)
		{
			return xmlDoc.DocumentElement.Name == "Transformation"
				&& xmlDoc.DocumentElement.NamespaceURI == string.Empty;
		}


		/// <summary>from the parsed XmlDocument, set up the main XmlElement, read the first child to get the text</summary>
		private void setupRootNodes()
		{
			try
			{
				// An old-format document is rewritten in memory into the sectioned layout before
				// the section fields are assigned.
				if (!frmTransformsn.IsCurrentVersion (this.xmlDocument)) 
				{
					MessageBox.Show (GUILanguage.Instance.GetMessageString("msgWarnOldFormat"),
						GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);

					ConvertToNewFormat (this.xmlDocument, out this.NShapeMap, out this.NTextMap);
				}
				else
				{
					XmlNode node=null;
					// Each missing section is created in memory; TextMapping is prepended so it
					// comes first, while ShapeMapping and PassThruMapping are appended after any
					// existing children.
					node = this.xmlDocument.DocumentElement.SelectSingleNode("./TextMapping");
					if (node == null)
					{
						this.NTextMap = this.xmlDocument.CreateElement("TextMapping");
						this.xmlDocument.DocumentElement.PrependChild (this.NTextMap);
					}
					else
					{
						// The as cast gives null if the matched node is not an element.
						this.NTextMap = node as XmlElement;
					}
					node = this.xmlDocument.DocumentElement.SelectSingleNode("./ShapeMapping");
					if (node == null)
					{
						this.NShapeMap = this.xmlDocument.CreateElement("ShapeMapping");
						this.xmlDocument.DocumentElement.AppendChild (this.NShapeMap);
					}
					else
					{
						this.NShapeMap = node as XmlElement;
					}
					node = this.xmlDocument.DocumentElement.SelectSingleNode("./PassThruMapping");
					if (node == null)
					{
						this.NMapThrough = this.xmlDocument.CreateElement("PassThruMapping");
						this.xmlDocument.DocumentElement.AppendChild (this.NMapThrough);
					}
					else
					{
						this.NMapThrough = node as XmlElement;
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
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
				throw error;
			}
		}

		/// <summary>
		/// Moves every child of the root, including comments and text nodes, into a new
		/// ShapeMapping section, then adds empty TextMapping followed by ShapeMapping and stamps
		/// the root's Version.
		/// </summary>
		public static void ConvertToNewFormat (XmlDocument xmlDoc, out XmlElement nshape, out XmlElement ntext)
		{
			try
			{
				nshape = xmlDoc.CreateElement ("ShapeMapping");
				ntext = xmlDoc.CreateElement("TextMapping");

				// ChildNodes is live and shrinks as nodes are removed, so the loop runs backwards;
				// prepending in reverse keeps the order. Example: children A,B,C give [C], then
				// [B,C], then [A,B,C].
				for (int i = xmlDoc.DocumentElement.ChildNodes.Count - 1; i >= 0; i--)
				{
					XmlNode n = xmlDoc.DocumentElement.ChildNodes [i];
					xmlDoc.DocumentElement.RemoveChild(n);
					nshape.PrependChild(n);
				}
				xmlDoc.DocumentElement.AppendChild(ntext);
				xmlDoc.DocumentElement.AppendChild(nshape);

				// The attribute lookup is case-sensitive, so only "Version" is reused; otherwise a
				// new attribute is appended before FileFormatVersion is written.
				XmlAttribute attr = xmlDoc.DocumentElement.Attributes["Version"];
				if (attr == null)
				{
					attr = xmlDoc.CreateAttribute ("Version");
					xmlDoc.DocumentElement.Attributes.Append(attr);
				}
				attr.Value = FileFormatVersion;
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
				throw error;
			}
		}

		/// <summary>load the xmlDocument with a root node and an extra blank text node element</summary>
		private bool loadEmptyXMLDocument()
		{
			XmlTextReader reader = null;
			bool errorFlag=true;
			try
			{
				// Load up an XmlDocument with a root node and a blank elment node to prep the document.
				System.IO.StringReader xmlProtoDoc = new System.IO.StringReader("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><!-- " + GUILanguage.Instance.GetMessageString ("msgCopyRight") + " --> <Transformation vendor=\"" + this.VelteviaContext.CurrentVendor + "\" Direction=\"out\" Version=\"" + FileFormatVersion + "\"><TextMapping/><ShapeMapping/></Transformation>");
				reader = new XmlTextReader(xmlProtoDoc);
				this.xmlDocument.Load(reader);

				// The prototype root has no description attribute, so the field is cleared
				// directly.
				this.description="";
				this.setupRootNodes();
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				errorFlag = false;
			}
			catch (Exception ex)
			{
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
				errorFlag = false ;
			}
			finally
			{
				if(reader != null)
					reader.Close();
			}
			// Despite its name, errorFlag is true on success and false when loading failed.
			return errorFlag;
		}

		/// <summary>From the helper function, load the datagrids with the contents of the currently open mapping file</summary>
		private bool readTransformsXMLToGrid()
		{
			bool success=true; 
			try
			{
				// The text grid is filled only when the vendor enables text mapping; the shapes
				// grid is then filled if that step succeeded or was skipped.
				if (this.VendorContext.EnableTextMapping)
				{
					// NTextMap and NShapeMap must already be set by setupRootNodes, since both
					// helper calls read from them.
					success = readHelperTransformsXMLToGrid(dgTexts, "texts", this.NTextMap);
				}

				if(success)
				{
					success = readHelperTransformsXMLToGrid(dgShapes, "shapes", this.NShapeMap);
				}

				return success;
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException error = new VelteviaException(ex);
				error.ProcessError();
				throw error;
			}
		}

	}	// End of Class
}	// end of Namespace
