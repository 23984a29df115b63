/*
 * Loads, edits and saves an XML definition file whose root is DocumentFile and whose children are
 * item elements. Initialize (from disk, with retry prompts) or InitEmpty (an empty in-memory
 * skeleton) must run first. Until then the root-attribute properties return defaults and ignore
 * writes. GetDocumentDefinitionDataSource turns the items into a DataTable that starts with no
 * pending changes; after the caller edits it, UpdateDocumentDefinitionDataSource replays each
 * added, modified or deleted row into the XML, matched by id. SaveDocumentDefinition or
 * SaveDocumentDefinitionDocument then writes the document to DocumentPath.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Context;

namespace TelveBex.Engine.Structure
{
	/// <summary>
	/// Summary description for VelteviaDocumentDefinition.
	/// </summary>
	public class DocumentDefinition
	{
		/// <summary>
		/// This is the name given to the DataTable that InitializeDataSource builds.
		/// </summary>
		public const string DOCDEF_DS_NAME = "DocumentDefinition";
		/// <summary>
		/// IsDocumentDefinitionFile accepts only this root name with an empty namespace, and
		/// InitEmpty writes the same name literally, so the two must match.
		/// </summary>
		protected const string ROOT_ELEMENT_NAME = "DocumentFile";

		private ExportContext velteviaContext = new ExportContext();

		/// <summary>
		/// It stays null until Initialize or InitEmpty runs, and Initialize replaces it even when
		/// loading then fails.
		/// </summary>
		private XmlDocument baseDocumentDefinition;
		private string _DocumentPath = null;
		private bool _Initialized = false;
		private bool _HasChanges = false;

		public string DocumentPath
		{
			get { return _DocumentPath; }
			set { _DocumentPath = value; }
		}

		public bool Initialized
		{
			get { return _Initialized; }
		}

		public bool PreserveCR
		{
			get		
			{ 
				if ( !_Initialized )
				{
					return false;
				}

				// The attribute is read from the root element; before initialization the getter
				// returns false without touching the document.
				return XmlHelper.getAttributeValue(baseDocumentDefinition.DocumentElement, "preserveCR", false); 
			
			}
			set
			{ 
				if ( _Initialized )
				{
					XmlHelper.setAttributeValue(baseDocumentDefinition.DocumentElement, "preserveCR", value); 
				}
			}
		}

		/// <summary>
		/// Ctor
		/// </summary>
		public DocumentDefinition()
		{
			baseDocumentDefinition = null;
			_Initialized = false;
			_DocumentPath = null;
		}

		public string FileDescription
		{
			get
			{ 
				if ( !_Initialized ) return string.Empty;
				return XmlHelper.getAttributeValue(baseDocumentDefinition.DocumentElement, "fileDescription", string.Empty); 
			}
			set
			{
				if ( _Initialized )
				{
					XmlHelper.setAttributeValue(baseDocumentDefinition.DocumentElement, "fileDescription", value); 
					this._HasChanges = true;
				}
			}
		}

		public bool UpdateTOC
		{
			get	{ 
				if ( !_Initialized ) return false;

				return XmlHelper.getAttributeValue(baseDocumentDefinition.DocumentElement, "updateTOC", false); 
			}
			set
			{ 
				if ( _Initialized )
				{
					XmlHelper.setAttributeValue(baseDocumentDefinition.DocumentElement, "updateTOC", value); 
					this._HasChanges = true;
				}
			}
		}

		public WriteMode WriteMode
		{
			get	
			{ 
				if ( _Initialized )
				{
					try
					{
						// A missing or empty attribute gives Flat.
						string value = XmlHelper.getAttributeValue(baseDocumentDefinition.DocumentElement, "writeMode", string.Empty); 
					
						if ( value.Length == 0 ) return WriteMode.Flat;
						// Enum.Parse is case-sensitive here, so a value such as "flat" throws; the
						// catch then rewrites the attribute to "Flat", sets _HasChanges and falls
						// through to return Flat, which means this getter can change the document.
						return (WriteMode) Enum.Parse(typeof(WriteMode), value);
					}
					catch
					{
						XmlHelper.setAttributeValue(baseDocumentDefinition.DocumentElement, "writeMode", WriteMode.Flat.ToString()); 
						this._HasChanges = true;
					}
				}
				
				return WriteMode.Flat;
			}
			set
			{ 
				if ( _Initialized )
				{
					XmlHelper.setAttributeValue(baseDocumentDefinition.DocumentElement, "writeMode", value.ToString()); 
					this._HasChanges = true;
				}
			}
		}

		public static bool IsDocumentDefinitionFile(XmlDocument xmlDoc)
		{
			if ( xmlDoc == null ) return false;
			// Only the root name and namespace are checked; the contents of the items are not
			// validated.
			return ( xmlDoc.DocumentElement.Name == ROOT_ELEMENT_NAME && xmlDoc.DocumentElement.NamespaceURI == string.Empty ); 

		
		}

		/// <summary>
		/// Path is passed by ref so the caller receives the path that was finally loaded or picked,
		/// or an empty string after a refusal at a prompt. The result is false when no valid file
		/// ends up loaded.
		/// </summary>
		public bool Initialize(ref string Path, bool showMessages)
		{
			bool hr = true;
			// The previous document is discarded and _Initialized cleared before anything else, so
			// a failed call leaves the instance uninitialized.
			baseDocumentDefinition = new XmlDocument();
			// With a null resolver, Load does not fetch external resources such as DTDs.
			baseDocumentDefinition.XmlResolver = null;
			_Initialized = false;

			try
			{
				if ( !Utilities.isAbsolutePath(Path) )
				{
					// A relative name is prefixed with the templates directory by plain string
					// concatenation, e.g. "Report.xml" becomes that directory string followed by
					// "Report.xml".
					Path = ExportContext.GetDocumentTemplatesDirectory + Path;
				}

				while ( true )
				{
					// Each loop pass first makes sure a file exists; when messages are off, a
					// missing file ends the call with false straight away.
					if ( Path == null || Path.Length == 0 || !Utilities.CheckForFile(Path, false) )
					{
						if ( showMessages )
						{
							string msg = String.Format(GUILanguage.Instance.GetMessageString("msgPromptDocDefFileNotFound"), Path);
							DialogResult dr = MessageBox.Show(msg, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
							if ( dr == DialogResult.Yes )
							{
								Path = Utilities.GetOpenFileName(
									"XML File|*.xml|All Files|*.*", 
									".xml",
									"Open", 
									ExportContext.GetDocumentTemplatesDirectory);
							}
							else
							{
								Path = string.Empty;
								return false;
							}
						}
						else
						{
							Path = string.Empty;
							return false;
						}
					}

					// An empty name from the file dialog ends the attempt.
					if ( Path.Length <= 0 ) return false;

					bool result = true;
					StreamReader inputStream = null;
					try
					{
						// Any open, parse or root-check failure counts as an invalid file rather
						// than escaping, and the finally block closes the stream either way.
						inputStream = File.OpenText(Path);
						baseDocumentDefinition.Load(inputStream);
						result = IsDocumentDefinitionFile(baseDocumentDefinition);
					}
					catch
					{
						result = false;
					}
					finally
					{
						if ( inputStream != null )
						{
							inputStream.Close();
						}
					}

					if ( result == true )
					{
						// this is valid
						break;
					}
	
					// With messages off, an invalid file returns false and Path keeps the rejected
					// value.
					if ( !showMessages ) return false;
					string msg1 = String.Format(GUILanguage.Instance.GetMessageString("msgPromptDocDefFileInvalid"), Path);
					DialogResult dr1 = MessageBox.Show(msg1, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					if ( dr1 == DialogResult.Yes )
					{
						Path = Utilities.GetOpenFileName(
							"XML File|*.xml|All Files|*.*", 
							".xml",
							"Open", 
							ExportContext.GetTransformsDirectory);
					}
					else
					{
						Path = string.Empty;
						return false;
					}
				}

				// This point is reached only through the break that follows a successful load and
				// root check.
				_DocumentPath = Path;
				_Initialized = true;
				_HasChanges = false;
				hr = true;
			}
			catch (Exception ue)
			{
				// Exceptions outside the inner load are reported here and not rethrown.
				VelteviaException anExcep = new VelteviaException(ue, GUILanguage.Instance.GetErrorString(11), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				anExcep.ProcessError();
			}
			return hr;
		}

		/// <summary>
		/// Saves the document definition
		/// </summary>
		public void SaveDocumentDefinitionDocument()
		{
			// Unlike SaveDocumentDefinition, this method never prompts for a path, and it reports
			// errors without rethrowing them.
			if ( !_Initialized ) return;

			try
			{
				baseDocumentDefinition.Save(_DocumentPath);
				// _HasChanges is cleared only after a save succeeds.
				this._HasChanges = false;
			}
			catch(UnauthorizedAccessException uae)
			{

				VelteviaException anExcep = new VelteviaException(uae, GUILanguage.Instance.GetErrorString(4), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
				anExcep.ProcessError();
			}
			catch(Exception e)
			{
				VelteviaException anExcep = new VelteviaException(e, GUILanguage.Instance.GetErrorString(5), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
				anExcep.ProcessError();
			}
		
		}

		/// <summary>
		/// The table schema has to stay in sync with both the reader
		/// (GetDocumentDefinitionDataSource) and the writer (UpdateDocumentDefinitionDataSource).
		/// </summary>
		private DataTable InitializeDataSource()
		{
			DataTable aTable = new DataTable(DOCDEF_DS_NAME);

			DataColumn aField = null;

			aField = aTable.Columns.Add("Id");
			// Because Id must be unique, two items that lack an id both read as string.Empty;
			// adding the second row then throws, and the reader wraps and rethrows that exception.
			aField.Unique=true;
		
			aField = aTable.Columns.Add("Number", typeof(int));
			// The default of 0 lets a new row that was never given a number pass the (int) cast
			// when it is written back.
			aField.DefaultValue = 0;
		
			aField = aTable.Columns.Add("TemplateName");
			aField.DefaultValue = string.Empty;
		
			aField = aTable.Columns.Add("TemplateNameFull");
			aField.DefaultValue = string.Empty;

			aField = aTable.Columns.Add("Export", typeof(bool));
			aField.DefaultValue = false;
		
			aField = aTable.Columns.Add("Break", typeof(bool));
			aField.DefaultValue = false;

			aField = aTable.Columns.Add("ApplyPackage", typeof(bool));
			aField.DefaultValue = false;

			aField = aTable.Columns.Add("ApplyProcess", typeof(bool));
			aField.DefaultValue = false;

			// ApplyActivity defaults to false like the other flags, so a new row left unset
			// still casts to bool when saved.
			aField = aTable.Columns.Add("ApplyActivity", typeof(bool));
			aField.DefaultValue = false;

			aField = aTable.Columns.Add("ApplyTransition", typeof(bool));
			aField.DefaultValue = false;
		
			aField = aTable.Columns.Add("Notes");
			aField.DefaultValue = string.Empty;

			aField = aTable.Columns.Add("ParentId");
			aField.DefaultValue = string.Empty;
		
			return aTable;
		}

		/// <summary>
		/// This function gets the DataTable for the document definitions
		/// </summary>
		/// <returns></returns>
		public DataTable GetDocumentDefinitionDataSource()
		{
			// Before initialization, callers still get an empty table with the full schema.
			DataTable docDefDS = InitializeDataSource();

			if ( !this.Initialized ) return docDefDS;

			try
			{
				XmlNodeList allItems = baseDocumentDefinition.DocumentElement.SelectNodes("./item");
				if ( allItems != null )
				{
					foreach(XmlNode node in allItems)
					{
						DataRow aRow = docDefDS.NewRow();
						aRow["Id"] = XmlHelper.getAttributeValue(node, "id", string.Empty); 
						aRow["Number"] = XmlHelper.getAttributeValue(node, "number", 0); 
						string templateName = XmlHelper.getAttributeValue(node, "templateName", string.Empty);
						// TemplateName keeps only the file name for display, while
						// TemplateNameFull keeps the stored value, which is what is written back;
						// e.g. "C:\t\a.xml" is shown as "a.xml".
						aRow["TemplateName"] = Path.GetFileName(templateName); 
						aRow["TemplateNameFull"] = templateName; 
						aRow["Notes"] = XmlHelper.getAttributeValue(node, "notes", string.Empty); 
						aRow["Export"] = XmlHelper.getAttributeValue(node, "export", false); 
						aRow["Break"] = XmlHelper.getAttributeValue(node, "break", false); 
						aRow["ApplyPackage"] = XmlHelper.getAttributeValue(node, "package", false); 
						aRow["ApplyProcess"] = XmlHelper.getAttributeValue(node, "process", false); 
						aRow["ApplyActivity"] = XmlHelper.getAttributeValue(node, "activity", false); 
						aRow["ApplyTransition"] = XmlHelper.getAttributeValue(node, "transition", false); 
						aRow["ParentId"] = XmlHelper.getAttributeValue(node, "parentId", string.Empty); 
												
						docDefDS.Rows.Add(aRow);
					}
				}

				// Marking every loaded row Unchanged means the update pass replays only later
				// edits; without this, every row would count as Added and be appended to the XML a
				// second time.
				docDefDS.AcceptChanges();
			}
			catch(Exception e)
			{

				VelteviaException velteviaEx = new VelteviaException(e);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}

			return docDefDS;
		}

		/// <summary>
		/// This function updates the document definitions in the XML from the data source.
		/// </summary>
		/// <param name="docDefDS"></param>
		public void UpdateDocumentDefinitionDataSource(DataTable docDefDS)
		{
			try
			{
				// This throw is caught below and leaves as a VelteviaException.
				if ( !this.Initialized ) throw new Exception("Save before initialize not allowed");

				// Deleted rows stay in Rows until changes are accepted, which is why they show up
				// in this loop. The table is not accepted here, so passing it in again replays the
				// same changes.
				foreach (DataRow aRow in docDefDS.Rows)
				{
					switch(aRow.RowState)
					{
						// The current values of a deleted row can no longer be read, so its Id
						// comes from the Original version.
						case DataRowState.Deleted:
						{
							// Delete the row from the xml node
							DeleteItem(aRow["Id", DataRowVersion.Original].ToString());
							break;
						}
						// The node is found by the original Id so an edit to the Id cell still
						// finds it; UpdateItem does not write the id attribute.
						case DataRowState.Modified:
						{
							// Update the row in the xml node
							UpdateItem(aRow["Id", DataRowVersion.Original].ToString(), 
								aRow["TemplateNameFull"].ToString(), 
								aRow["Notes"].ToString(), 
								(int)aRow["Number"], 
								(bool)aRow["Export"], 
								(bool)aRow["Break"], 
								(bool)aRow["ApplyPackage"], 
								(bool)aRow["ApplyProcess"], 
								(bool)aRow["ApplyActivity"], 
								(bool)aRow["ApplyTransition"],
								aRow["ParentId"].ToString());
							break;
						}
						// New rows use the current Id, since they have no original version.
						case DataRowState.Added :
						{
							// Add the new rows
							AppendItem(aRow["Id"].ToString(), 
								aRow["TemplateNameFull"].ToString(), 
								aRow["Notes"].ToString(),
								(int)aRow["Number"], 
								(bool)aRow["Export"], 
								(bool)aRow["Break"], 
								(bool)aRow["ApplyPackage"], 
								(bool)aRow["ApplyProcess"], 
								(bool)aRow["ApplyActivity"], 
								(bool)aRow["ApplyTransition"],
								aRow["ParentId"].ToString());
							break;
						}
						default:
							break;
					}
				}

				// This flag is set after the loop whether or not any row actually changed.
				this._HasChanges = true;
			}	
			catch(Exception e)
			{
				VelteviaException velteviaEx = new VelteviaException(e);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}
		

		/// <summary>
		/// This function gets an item node.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public XmlNode GetItemNode(string id)
		{
			// It scans only the direct item children of the root and returns the first node whose
			// id matches exactly, or null if none does. Before initialization the document is
			// null, and the resulting exception is wrapped and rethrown.
			XmlNode itemNode;
			try
			{
				itemNode = null;
				
				foreach (XmlNode node in baseDocumentDefinition.DocumentElement.SelectNodes("./item"))
				{
					XmlAttribute idAttr = node.Attributes["id"];
					if ( idAttr != null && idAttr.Value == id )
					{
						itemNode = node;
						break;
					}
				}
			
				return itemNode;
			}
			catch(VelteviaException atts)
			{
				atts.TraceError();
				throw atts;
			}
			catch(Exception e)
			{
				VelteviaException velteviaEx = new VelteviaException(e);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// This function appends an item node
		/// </summary>
		private void AppendItem(string id, string templateName, string notes, int number, bool export, bool insertBreak, bool forPackage, bool forProcess, bool forActivity, bool forTransition, string parentId)
		{
			XmlNode itemNode = baseDocumentDefinition.CreateElement("item");
			XmlHelper.setAttributeValue(itemNode, "id", id);
			XmlHelper.setAttributeValue(itemNode, "number", number);
			XmlHelper.setAttributeValue(itemNode, "templateName", templateName);
			XmlHelper.setAttributeValue(itemNode, "export", export);
			XmlHelper.setAttributeValue(itemNode, "break",  insertBreak);
			XmlHelper.setAttributeValue(itemNode, "notes", notes);
			XmlHelper.setAttributeValue(itemNode, "package", forPackage);	
			XmlHelper.setAttributeValue(itemNode, "process", forProcess);	
			XmlHelper.setAttributeValue(itemNode, "activity", forActivity);
			XmlHelper.setAttributeValue(itemNode, "transition", forTransition);
			XmlHelper.setAttributeValue(itemNode, "parentId", parentId);
				
			// Items always go at the end of the root in the order they are appended, whatever
			// their Number.
			baseDocumentDefinition.DocumentElement.AppendChild(itemNode);
		}

		private void UpdateItem(string id, string templateName, string notes, int number, bool export, bool insertBreak, bool forPackage, bool forProcess, bool forActivity, bool forTransition, string parentId)
		{
			XmlNode itemNode = GetItemNode(id);
			
			// UpdateItem and DeleteItem both ignore an id that has no node.
			if ( itemNode == null ) return;

			XmlHelper.setAttributeValue(itemNode, "number", number);
			XmlHelper.setAttributeValue(itemNode, "templateName",templateName);
			XmlHelper.setAttributeValue(itemNode, "export", export);
			XmlHelper.setAttributeValue(itemNode, "break",  insertBreak);
			XmlHelper.setAttributeValue(itemNode, "notes", notes);
			XmlHelper.setAttributeValue(itemNode, "package", forPackage);	
			XmlHelper.setAttributeValue(itemNode, "process", forProcess);	
			XmlHelper.setAttributeValue(itemNode, "activity", forActivity);
			XmlHelper.setAttributeValue(itemNode, "transition", forTransition);
			XmlHelper.setAttributeValue(itemNode, "parentId", parentId);
		}

		private void DeleteItem(string id)
		{
			XmlNode itemNode = GetItemNode(id);
			
			if ( itemNode == null ) return;

			baseDocumentDefinition.DocumentElement.RemoveChild(itemNode);
		}

		private void AddDefaultNodes()
		{
		}

		public void InitEmpty()
		{
			_Initialized = false;

			XmlTextReader reader = null;
			
			try
			{
				StringReader sr = new StringReader("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
					"<!-- " + GUILanguage.Instance.GetMessageString("msgCopyRight") + " -->" +
					" <DocumentFile Version=\"1\">" +
					"</DocumentFile>");
                
				reader = new XmlTextReader(sr);

				baseDocumentDefinition = new XmlDocument();
				baseDocumentDefinition.Load(reader);
				AddDefaultNodes();
				
				// With the path cleared, the first SaveDocumentDefinition prompts for a file name.
				_DocumentPath = null;
				_Initialized = true;
			}
			catch(VelteviaException bxe)
			{
				bxe.TraceError();
			}
			catch(Exception e)
			{
				VelteviaException bxe = new VelteviaException(e);
				bxe.ProcessError();
			}
			finally
			{
				if ( reader != null )
				{
					reader.Close();
				}
			}		
		}

		public bool SaveDocumentDefinition() 
		{
			// The result is false only when the instance is uninitialized. If the save dialog
			// gives an empty name, nothing is written but the result is still true. Errors are
			// reported and rethrown.
			if ( !_Initialized ) return false;
			
			try
			{
				if ( this._DocumentPath == null || this._DocumentPath.Length == 0 )
				{
					// Open Save File as dialog
					string path = Utilities.GetSaveFileName(
						"XML File|*.xml", 
						".xml",
						"Save Document Definition As",
						ExportContext.GetTransformsDirectory);
				
					if (path.Length > 0)
					{
						this._DocumentPath = path;
					}
				}

				if ( this._DocumentPath != null && this._DocumentPath.Length > 0 )
				{
					baseDocumentDefinition.Save(this._DocumentPath);
				}
				
				return true;
			}
			catch(UnauthorizedAccessException uae)
			{

				VelteviaException anExcep = new VelteviaException(uae, GUILanguage.Instance.GetErrorString(4), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				anExcep.ProcessError();

				throw anExcep;
			}
			catch(Exception e)
			{
				VelteviaException anExcep = new VelteviaException(e, GUILanguage.Instance.GetErrorString(5), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				anExcep.ProcessError();
				throw anExcep;
			}
		}

	}
}
