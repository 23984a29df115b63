using System;
using System.Data;
using System.Xml;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Engine.Structure
{
	/// <summary>
	/// Class giving access to the shape, attribute and data field
	/// definitions and their translations.
	/// </summary>
	public class DataShapes
	{
		#region Type Attribute Constants

		/// <summary>
		/// The attribute type constant for a string
		/// </summary>
		public const string AT_STRING = "string";

		/// <summary>
		/// The attribute type constant for a calendar date.
		/// </summary>
		public const string AT_CALENDAR = "calendar";

		/// <summary>
		/// The attribute type constant for a boolean
		/// </summary>
		public const string AT_BOOLEAN = "boolean";

		/// <summary>
		/// The attribute type constant for a number
		/// </summary>
		public const string AT_NUMBER = "number";

		/// <summary>
		/// The attribute type constant for an integer
		/// </summary>
		public const string AT_INTEGER = "integer";

		/// <summary>
		/// The attribute type constant for a float
		/// </summary>
		public const string AT_FLOAT = "float";

		/// <summary>
		/// The attribute type constant for a percent box type of attribute
		/// </summary>
		public const string AT_PERCENT = "percent";

		/// <summary>
		/// The default size limit for the integer type
		/// </summary>
		public static int DEFAULT_MIN_AT_NUMBER = 0;

		/// <summary>
		/// The default value for the integer type
		/// </summary>
		public static int DEFAULT_DEFAULT_AT_NUMBER = 0;

		/// <summary>
		/// The default max size for the integer type
		/// </summary>
		public static int DEFAULT_MAX_AT_NUMBER = 32767;

		/// <summary>
		/// The default min size for the percent type
		/// </summary>
		public static int DEFAULT_MIN_AT_PERCENT = 0;

		/// <summary>
		/// The default value for the percent type
		/// </summary>
		public static int DEFAULT_DEFAULT_AT_PERCENT = 50;

		/// <summary>
		/// The default max size for the percent type
		/// </summary>
		public static int DEFAULT_MAX_AT_PERCENT = 100;

		#endregion

		/// <summary>
		/// The default language ID
		/// </summary>
		public const string ShapeDefaultLangID = "1033";

		/// <summary>
		/// The Xml document containing data about shapes and their translations.
		/// </summary>
		protected XmlDocument xmlShapesDocument;

		/// <summary>
		/// The path to the document
		/// </summary>
		private string DocumentPath;

		/// <summary>
		/// The language ID of current graphical user interface.
		/// </summary>
		private string _ShapeLangID;

		/// <summary>
		/// Gets or sets the ShapeLangID.
		/// </summary>
		/// <value>The ShapeLangID.</value>
		public string ShapeLangID
		{
			get	{ return _ShapeLangID;	}
			set
			{
				_ShapeLangID = value;
				// Before Initialize only the ID is stored, because there is no document to look
				// the language up in yet.
				if (_Initialized)
					SetCurrentLanguage();
			}
		}

		/// <summary>
		/// Whether the Xml Document has been loaded successfully by calling the Initialize method.
		/// </summary>
		private bool _Initialized;

		/// <summary>
		/// Gets the Initialized.
		/// </summary>
		/// <value>The Initialized.</value>
		public bool Initialized
		{ get { return _Initialized; } }

		/// <summary>
		/// Whether to display errors.
		/// </summary>
		private bool _DisplayErrors;

		/// <summary>
		/// The def lang node.
		/// </summary>
		private XmlElement _DefLangNode;

		/// <summary>
		/// The cur lang node.
		/// </summary>
		private XmlElement _CurLangNode;

		/// <summary>
		/// The cache DS all language.
		/// </summary>
		private DataTable _cacheDSAllLang;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataShapes" /> class.
		/// </summary>
		internal DataShapes()
		{
			xmlShapesDocument = null;
			_ShapeLangID = ShapeDefaultLangID;
			_Initialized = false;
			_DisplayErrors = false;
			_DefLangNode = null;
			_CurLangNode = null;
			DocumentPath = null;
		}

		#region General Methods

		/// <summary>
		/// Initializes the Xml document and sets the default and current language sections.
		/// Also makes sure that the default language section exists and creates it if not.
		/// </summary>
		/// <param name="path">The file path to the shape data.</param>
		public bool Initialize(string path, bool ShowMessage)
		{
			_DisplayErrors = ShowMessage;

			bool retval = true;
			XmlTextReader reader = null;

			try
			{
				if (Utilities.CheckForFile(path, ShowMessage))
				{
					reader= new XmlTextReader(path);
					// Nothing outside the file (external DTDs or entities) is fetched while the
					// shape data is parsed.
					reader.XmlResolver = null;
					// Whitespace-only text nodes are dropped on load, so child walks such as
					// EnsureAttributesTag see only markup nodes, and saving does not write back
					// the original indentation.
					reader.WhitespaceHandling = WhitespaceHandling.None;
					xmlShapesDocument = new XmlDocument();
					xmlShapesDocument.Load(reader);

					// Make sure it's a well-formed Global Shape/Attribute data document.
					if (xmlShapesDocument.DocumentElement.LocalName != "TargetShapeNames")
					{
						retval = false;
					}
					else
					{
						// Get the default language section.
						_DefLangNode = GetNodeForLangID(ShapeDefaultLangID);

						// Ensure the default language section!
						if (_DefLangNode == null)
							_DefLangNode = AppendLangNode(ShapeDefaultLangID);

						// The current language is resolved before _Initialized is set, so a
						// ShapeLangID assigned before Initialize takes effect here and not in the
						// setter.
						SetCurrentLanguage();
						_Initialized = true;
						// The path is kept only after a successful load, so SaveShapeDataDocument
						// always writes back to the file that was read.
						DocumentPath = path;
					}
				}
				else retval = false;
			}
			catch (Exception exception)
			{
				retval = false;
				VelteviaException bIoException = new VelteviaException(exception, GUILanguage.Instance.GetErrorString(18), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				// With ShowMessage the error is shown to the user; otherwise it is only traced. In
				// both cases the method returns false instead of throwing.
				if (ShowMessage)
					bIoException.ProcessError();
				else bIoException.TraceError();
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
			return retval;
		}

		/// <summary>
		/// Saves the state of Xml document into file.
		/// </summary>
		public void SaveShapeDataDocument()
		{
			if (!_Initialized)return;

			try
			{
				xmlShapesDocument.Save(DocumentPath);
			}
			catch(UnauthorizedAccessException exception)
			{
				VelteviaException bIoException = new VelteviaException(exception, GUILanguage.Instance.GetErrorString( 4 ),GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				bIoException.ProcessError();
				// The error is shown to the user here and then still rethrown, so the caller must
				// handle it too.
				throw bIoException;
			}
			catch(Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception, GUILanguage.Instance.GetErrorString( 5 ),GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Gets the language section with the specified ID.
		/// </summary>
		/// <param name="langID">The language section ID.</param>
		/// <returns>An XmlElement object containing the requested language section.</returns>
		private XmlElement GetNodeForLangID(string langID)
		{
			XmlElement retval;
			try
			{
				retval = null;
				// Returns null when no section with this id exists.
				XmlNode lnode = xmlShapesDocument.DocumentElement.SelectSingleNode("./Language[@id=\""+langID+"\"]");
				
				if(lnode != null)
					retval = lnode as XmlElement;
				
				return retval;
			}
			catch (VelteviaException bioe)
			{
				bioe.TraceError();
				throw bioe;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Sets the current language to the one specified by ShapeLangID
		/// </summary>
		private void SetCurrentLanguage()
		{
			// For the default language _CurLangNode stays null, and lookups go straight to the
			// default section. A language with no section in the file also leaves it null, with
			// the same effect.
			if(!_ShapeLangID.Equals(ShapeDefaultLangID))
				_CurLangNode = GetNodeForLangID(_ShapeLangID);
			else _CurLangNode = null;
		}

		/// <summary>
		/// Gets the new ID.
		/// </summary>
		/// <returns>The new ID.</returns>
		public string GetNewUniqueID()
		{
			// Returns null until a document has been loaded.
			if (_Initialized)
				return Guid.NewGuid().ToString();
			else return null;
		}

		#endregion

		#region Shape-Specific Methods (Except Attributes)

		/// <summary>
		/// Gets the shape name from language node.
		/// </summary>
		/// <param name="langnode">The langnode.</param>
		/// <param name="shapeID">The shape ID.</param>
		/// <returns>The shape name from language node.</returns>
		private string GetShapeNameFromLangNode(XmlElement langnode, string shapeID)
		{
			string retval = String.Empty;

			try
			{
				if (langnode != null)
				{
					string xpath = "./Shapes/Shape[@id=\""+shapeID+"\"]/@name";
					XmlNode shapenode = langnode.SelectSingleNode(xpath);

					if (shapenode != null)
						retval = shapenode.Value;
				}
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.TraceError();
				retval = String.Empty;
			}

			return retval;
		}

		/// <summary>
		/// Gets the shape id from language node.
		/// </summary>
		/// <param name="langnode">The langnode.</param>
		/// <param name="shapeName">Name of the shape.</param>
		/// <returns>The shape id from language node.</returns>
		private string GetShapeIDFromLangNode(XmlElement langnode, string shapeName)
		{
			string retval = string.Empty;

			try
			{
				if (langnode != null)
				{
					string xpath = "./Shapes/Shape[@name='"+shapeName+"']/@id";
					XmlNode shapenode = langnode.SelectSingleNode(xpath);

					if (shapenode != null)
						retval = shapenode.Value;
				}
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.TraceError();
				retval = String.Empty;
			}

			return retval;
		}

		/// <summary>
		/// Gets the specified shape name for the current language.
		/// </summary>
		/// <param name="shapeID">The shape ID.</param>
		/// <returns>The shape name.</returns>
		public string GetShapeNameCL(string shapeID)
		{
			try
			{
				string retval = GetShapeNameFromLangNode(_CurLangNode, shapeID);
				// An empty result counts as "not translated", so a shape with an empty translated
				// name shows the default-language name.
				if(retval.Length == 0)
					retval = GetShapeNameFromLangNode(_DefLangNode, shapeID);
				return retval;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Gets the shape ID for the current language.
		/// </summary>
		/// <param name="shapeName">The name of the shape.</param>
		/// <returns>The shape ID.</returns>
		public string GetShapeIDCL(string shapeName)
		{
			try
			{
				string retval = GetShapeIDFromLangNode(_CurLangNode, shapeName);
				if(retval.Length == 0)
					retval = GetShapeIDFromLangNode(_DefLangNode, shapeName);
				return retval;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Gets the shape node.
		/// </summary>
		/// <param name="shapeID">The shape ID.</param>
		/// <returns>The shape node.</returns>
		public XmlElement GetShapeNode(string shapeID)
		{
			XmlElement retval = null;

			if (_Initialized)
			{
				try
				{
					string xpath = "./Shapes/Shape[@id=\""+shapeID+"\"]";
					XmlNode shapenode = _DefLangNode.SelectSingleNode(xpath);

					if (shapenode != null)
						retval = shapenode as XmlElement;
				}
				catch (Exception exception)
				{
					VelteviaException bIoException = new VelteviaException(exception);
					bIoException.TraceError();
					retval = null;
				}
			}

			return retval;
		}

		/// <summary>
		/// Gets the shape translation node.
		/// </summary>
		/// <param name="langID">The lang ID.</param>
		/// <param name="shapeID">The shape ID.</param>
		/// <returns>The shape translation node.</returns>
		public XmlElement GetShapeTranslationNode(string langID, string shapeID)
		{
			XmlElement retval = null;

			if (_Initialized)
			{
				try
				{
					string xpath = "./Language[@id=\""+langID+"\"]/Shapes/Shape[@id=\""+shapeID+"\"]";
					XmlNode shapetranslnode = xmlShapesDocument.DocumentElement.SelectSingleNode(xpath);

					if (shapetranslnode != null)
						retval = shapetranslnode as XmlElement;
				}
				catch (Exception exception)
				{
					VelteviaException bIoException = new VelteviaException(exception);
					bIoException.TraceError();
					retval = null;
				}
			}

			return retval;
		}

		/// <summary>
		/// Helpers the get name of the shape.
		/// </summary>
		/// <param name="langID">The lang ID.</param>
		/// <param name="shapeID">The shape ID.</param>
		/// <returns>The name of the shape.</returns>
		public string HelperGetShapeName(string langID, string shapeID)
		{
			string retval = string.Empty;

			try
			{
				string xpath = "./Language[@id=\""+langID+"\"]/Shapes/Shape[@id=\""+shapeID+"\"]/@name";
				XmlNode shapenode = xmlShapesDocument.DocumentElement.SelectSingleNode(xpath);

				if (shapenode != null)
					retval = shapenode.Value;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.TraceError();
				retval = string.Empty;
			}

			return retval;
		}

		/// <summary>
		/// Gets the name of the shape.
		/// </summary>
		/// <param name="shapeID">The shape ID.</param>
		/// <param name="langID">The lang ID.</param>
		/// <returns>The name of the shape.</returns>
		public string GetShapeName(string shapeID, string langID)
		{
			try
			{
				string retval = string.Empty;

				retval = HelperGetShapeName(langID, shapeID);
				
				//If there is not name in this language, we use the default.
				if(retval == String.Empty)
					retval = HelperGetShapeName(ShapeDefaultLangID, shapeID);
				
				return retval;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Gets the shape names datasource for use in shape-specific user controls.
		/// The names are for the current language.
		/// </summary>
		/// <returns>The shape names datasource.</returns>
		public DataTable GetShapeNamesDataSourceCL()
		{
			try
			{
				DataTable retval = 
					new DataTable("ShapesNamesCL");

				retval.Columns.Add("id");
				retval.Columns.Add("name");
				retval.Columns.Add("removable", typeof(bool));
				retval.Columns.Add("defaultName");

				XmlNodeList shapenodes = _DefLangNode.SelectNodes("./Shapes/Shape");
				if (_CurLangNode == null)
				{
					foreach (XmlNode shapenode in shapenodes)
					{
						DataRow row = retval.NewRow();
						row[0] = XmlHelper.getAttributeValue(shapenode, "id", string.Empty);
						row[1] = XmlHelper.getAttributeValue(shapenode, "name", string.Empty);
						row[2] = XmlHelper.getAttributeValue(shapenode, "removable", false);
						// With no current language, the display name and the default name are the
						// same value.
						row[3] = row[1];
						retval.Rows.Add(row);
					}
				}
				else
				{
					string name;
					foreach (XmlNode shapenode in shapenodes)
					{
						DataRow row = retval.NewRow();
						row[0] = XmlHelper.getAttributeValue(shapenode, "id", string.Empty);

						// GetShapeNameCL already falls back to the default section, so the else
						// branch below is reached only when the name is empty in both sections.
						name = GetShapeNameCL(row[0].ToString());
						if (name != string.Empty)
							row[1] = name;
						else
							row[1] = XmlHelper.getAttributeValue(shapenode, "name", string.Empty);

						row[2] = XmlHelper.getAttributeValue(shapenode, "removable", false);
						row[3] = XmlHelper.getAttributeValue(shapenode, "name", string.Empty);
						retval.Rows.Add(row);
					}
				}
				retval.AcceptChanges();
				return retval;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Gets the shape names datasource, with the current langID,
		/// for all languages. The table contains the sid column with
		/// the shape ids, lcid column with the language ids and the
		/// name column with the translated shape names.
		/// </summary>
		/// <returns>The shape names datasource,with the current langID. </returns>
		public DataTable GetShapeNamesDataSourceAllLangs()
		{
			try
			{
				//check if we already have cached this data
				if (_cacheDSAllLang != null)
					return _cacheDSAllLang;

				DataTable dtable = new DataTable("ShapesNamesAllLangs");

				dtable.Columns.Add("sid");
				dtable.Columns.Add("lcid");
				dtable.Columns.Add("name");
				dtable.Columns.Add("langname");

				XmlNodeList langs = xmlShapesDocument.DocumentElement.SelectNodes("./Language");

				foreach(XmlElement langnode in langs)
				{
					XmlNodeList shapes = langnode.SelectNodes("./Shapes/Shape");

					foreach (XmlNode shapenode in shapes)
					{
						DataRow row = dtable.NewRow();
						string lcid = XmlHelper.getAttributeValue(langnode, "id", string.Empty);
						row[0] = XmlHelper.getAttributeValue(shapenode, "id", string.Empty);
						row[1] = lcid;
						row[2] = XmlHelper.getAttributeValue(shapenode, "name", string.Empty);
						row[3] = GUILanguage.Instance.GetLangNameFromID(lcid);
						dtable.Rows.Add(row);
					}
				}

				dtable.AcceptChanges();

				//Store in cache
				_cacheDSAllLang = dtable;

				return dtable;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Gets the ensure shapes node.
		/// </summary>
		/// <param name="langNode">The lang node.</param>
		/// <returns>The ensure shapes node.</returns>
		private XmlNode GetEnsureShapesNode(XmlNode langNode)
		{
			XmlNode shapesnode = langNode.SelectSingleNode("./Shapes");
			if (shapesnode == null)
			{
				shapesnode = langNode.OwnerDocument.CreateElement("Shapes");
				// The Shapes element is created on first use, so a language section can start out
				// empty.
				langNode.AppendChild(shapesnode);
			}
			return shapesnode;
		}

		/// <summary>
		/// Commits the shape.
		/// </summary>
		/// <param name="shapeAttrs">The shape attrs.</param>
		public void CommitShape(ShapeAttributes shapeAttrs)
		{
			try
			{
				if (!_Initialized)return;

				// need to reset the cache since 
				// we've changed the underlying data
				_cacheDSAllLang = null;
	
				XmlElement newnode = null;

				switch (shapeAttrs.state)
				{
					// States 1, 2 and 3 mean add, delete and edit. Any other state leaves the
					// shape itself untouched, but its translations are still processed below.
					case 1: // add shape
						newnode = xmlShapesDocument.CreateElement("Shape");
						AddHelper(newnode, shapeAttrs);
						GetEnsureShapesNode(_DefLangNode).AppendChild(newnode);
						break;
					case 2: // delete shape
					{
						//Remove all attributes associated with this shape including all translations.
						RemoveAllShapeTranslations(shapeAttrs.id);

						XmlNode shapenode = GetShapeNode(shapeAttrs.id);
						DeleteHelper(shapenode, shapeAttrs);
						GetEnsureShapesNode(_DefLangNode).RemoveChild(shapenode);
						// Translation states are ignored for a deleted shape, because its
						// translations were already removed.
						return; //return early! If we delete the shape, any translated shape names are irrelevant.
					}
					case 3: // edit shape
					{
						XmlNode shapenode = GetShapeNode(shapeAttrs.id);
						EditHelper(shapenode, shapeAttrs);
						break;
					}
				}//end switch

				//Now commit the translations, if any exist.
				if (shapeAttrs.translations != null)
				{
					foreach (ShapeTranslation shapeTrans in shapeAttrs.translations)
					{
						switch (shapeTrans.state)
						{
							// add translation
							case 1:
							{
								//If the language wasn't defined we create it.
								XmlElement langnode = GetNodeForLangID(shapeTrans.langID);

								// A language section is created the first time a translation is
								// added for it.
								if (langnode == null)
									langnode = AppendLangNode(shapeTrans.langID);
								
								AppendShapeTranslation(langnode, shapeAttrs.id, shapeTrans.transName);
								break;
							}
							// delete translation
							case 2:
								RemoveShapeTranslation(shapeTrans.langID, shapeAttrs.id);
								break;
							// edit translation
							case 3:
							{
								XmlElement shapetransnode = 
									GetShapeTranslationNode(shapeTrans.langID, shapeAttrs.id);
								XmlHelper.setAttributeValue(shapetransnode,"name", shapeTrans.transName);
								break;
							}
						}//end switch
					}//end foreach
				}//end if (shapeAttrs.translations != null)
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			} 
		}

		/// <summary>
		/// Adds the helper.
		/// </summary>
		/// <param name="shapenode">The shapenode.</param>
		/// <param name="shapeAttrs">The shape attrs.</param>
		protected virtual void AddHelper(XmlNode shapenode, ShapeAttributes shapeAttrs)
		{
			try
			{
				XmlAttribute attr;

				attr = xmlShapesDocument.CreateAttribute("id");
				attr.Value = shapeAttrs.id;
				shapenode.Attributes.Append(attr);

				attr = xmlShapesDocument.CreateAttribute("name");
				attr.Value = shapeAttrs.name;
				shapenode.Attributes.Append(attr);

				attr = xmlShapesDocument.CreateAttribute("TargetIcon");
				attr.Value = shapeAttrs.TargetShapeIconName;
				shapenode.Attributes.Append(attr);

				attr = xmlShapesDocument.CreateAttribute("TargetBmp");
				attr.Value = shapeAttrs.TargetShapeBmpName;
				shapenode.Attributes.Append(attr);

				attr = xmlShapesDocument.CreateAttribute("AllowMIMO");
				attr.Value = shapeAttrs.IsJoinSplit.ToString();
				shapenode.Attributes.Append(attr);

				attr = xmlShapesDocument.CreateAttribute("removable");
				// Shapes added through this class are always marked removable. Shapes in the file
				// without this attribute read as not removable.
				attr.Value = true.ToString();
				shapenode.Attributes.Append(attr);
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Edits the helper.
		/// </summary>
		/// <param name="shapenode">The shapenode.</param>
		/// <param name="shapeAttrs">The shape attrs.</param>
		protected virtual void EditHelper(XmlNode shapenode, ShapeAttributes shapeAttrs)
		{
			// Only the name and the bitmap are updated on edit. The icon and AllowMIMO keep the
			// values written when the shape was added.
			XmlHelper.setAttributeValue(shapenode, "name", shapeAttrs.name);
			XmlHelper.setAttributeValue(shapenode, "TargetBmp", shapeAttrs.TargetShapeBmpName);
		}

		/// <summary>
		/// Deletes the helper.
		/// </summary>
		/// <param name="shapenode">The shapenode.</param>
		/// <param name="shapeAttrs">The shape attrs.</param>
		protected virtual void DeleteHelper(XmlNode shapenode, ShapeAttributes shapeAttrs)
		{
		}

		/// <summary>
		/// Appends the lang node.
		/// </summary>
		/// <param name="langID">The lang ID.</param>
		/// <returns>The language node.</returns>
		private XmlElement AppendLangNode(string langID)
		{
			try
			{
				XmlElement retval = null;

				if (!langID.Equals(ShapeDefaultLangID) || GetNodeForLangID(langID) == null)
				{
					retval = xmlShapesDocument.CreateElement("Language");
					XmlAttribute attr = xmlShapesDocument.CreateAttribute("id");
					attr.Value = langID;
					retval.Attributes.Append(attr);
					xmlShapesDocument.DocumentElement.AppendChild(retval);
				}

				return retval;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Appends the shape translation.
		/// </summary>
		/// <param name="langNode">The lang node.</param>
		/// <param name="shapeID">The shape ID.</param>
		/// <param name="transName">Name of the trans.</param>
		/// <returns>The shape translation.</returns>
		private XmlElement AppendShapeTranslation(XmlElement langNode, string shapeID, string transName)
		{
			try
			{
				XmlElement shapenode = xmlShapesDocument.CreateElement("Shape");

				XmlAttribute attr2 = xmlShapesDocument.CreateAttribute("id");
				attr2.Value = shapeID;
				shapenode.Attributes.Append(attr2);

				attr2 = xmlShapesDocument.CreateAttribute("name");
				attr2.Value = transName;
				shapenode.Attributes.Append(attr2);
				GetEnsureShapesNode(langNode).AppendChild(shapenode);

				return shapenode;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Removes all shape translations.
		/// </summary>
		/// <param name="shapeID">The shape ID.</param>
		private void RemoveAllShapeTranslations(string shapeID)
		{
			try
			{
				string xpath = "./Language/Shapes/Shape[@id=\""+shapeID+"\"]";
				XmlNodeList shapenodes = xmlShapesDocument.DocumentElement.SelectNodes(xpath);

				if (shapenodes != null)
				{
					XmlNode shapesnode=null;
					foreach (XmlNode node in shapenodes)
					{
						shapesnode = node.ParentNode;
						// The node in the default section is skipped, so only translated names are
						// removed here.
						if (shapesnode.ParentNode != this._DefLangNode)
							shapesnode.RemoveChild(node);
					}
				}
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Removes the shape translation.
		/// </summary>
		/// <param name="langID">The lang ID.</param>
		/// <param name="shapeID">The shape ID.</param>
		private void RemoveShapeTranslation(string langID, string shapeID)
		{
			try
			{
				string xpath = "./Language[@id=\""+langID+"\"]/Shapes/Shape[@id=\""+shapeID+"\"]";
				XmlNode shapenode = xmlShapesDocument.DocumentElement.SelectSingleNode(xpath);

				if (shapenode != null)
				{
					XmlNode shapesnode = shapenode.ParentNode;
					shapesnode.RemoveChild(shapenode);
				}
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Helper function for getting shape attribute.
		/// </summary>
		/// <param name="shapeattrs">The shapeattrs.</param>
		/// <param name="shapenode">The shapenode.</param>
		protected virtual void GetShapeAttributesHelper(ShapeAttributes shapeattrs, XmlElement shapenode)
		{
			try
			{
				//Get the id, name and role data
				shapeattrs.id = XmlHelper.getAttributeValue(shapenode, "id", string.Empty);
				shapeattrs.name = XmlHelper.getAttributeValue(shapenode, "name", string.Empty);

				shapeattrs.IsJoinSplit = XmlHelper.getAttributeValue(shapenode, "AllowMIMO", false);
				// A shape without a TargetIcon attribute gets "Unknown.gif".
				shapeattrs.TargetShapeIconName = XmlHelper.getAttributeValue(shapenode, "TargetIcon", "Unknown.gif");
				shapeattrs.TargetShapeBmpName  = XmlHelper.getAttributeValue(shapenode, "TargetBmp", "");
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Gets the shape attributes.
		/// </summary>
		/// <param name="shapeid">The shapeid.</param>
		/// <returns>The shape attributes.</returns>
		public ShapeAttributes GetShapeAttributes(string shapeid)
		{
			try
			{
				XmlElement shapenode = GetShapeNode(shapeid);
				if (shapenode == null)return null;

				ShapeAttributes shapeattrs = 
					DataShapesFactory.Instance.CreateShapeAttributes();
	
				GetShapeAttributesHelper(shapeattrs, shapenode);
	
				string xpath = "./Language/Shapes/Shape[@id=\""+shapeid+"\"]";
				XmlNodeList shapetranslnodes = xmlShapesDocument.DocumentElement.SelectNodes(xpath);
	
				if (shapetranslnodes != null)
				{
					string langID;
					string transName;
					XmlNode langnode = null;

					foreach (XmlNode shapetranslnode in shapetranslnodes)
					{
						// The path is Shape -> Shapes -> Language.
						langnode = shapetranslnode.ParentNode.ParentNode;//This is the <Language> node.
						//we don't include translation in default language section.
						if (langnode != _DefLangNode)
						{
							langID = XmlHelper.getAttributeValue(langnode, "id", string.Empty);
							transName = XmlHelper.getAttributeValue(shapetranslnode, "name", string.Empty);
							// State 0 falls outside the add, delete and edit cases in CommitShape,
							// so translations loaded here are left alone unless the caller changes
							// their state.
							shapeattrs.AddTranslation(langID, transName, 0);
						}
					}
				}

				return shapeattrs;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		#endregion

		#region Attribute-Specific Methods
		/// <summary>
		/// Gets the attribute node for a specified ID.
		/// </summary>
		/// <param name="attributeID">The ID for the requested attribute.</param>
		/// <returns>An XmlElement corresponding to the specified attribute.</returns>
		public XmlElement GetAttributeNode(string attributeID)
		{
			XmlElement retval = null;

			if(_Initialized)
			{
				try
				{
					// custom query for retrieving the attribute node
					string sXPath = "./Shapes/Shape/Attributes/Attribute[@id=\""+attributeID+"\"]";
					XmlNode attrnode = _DefLangNode.SelectSingleNode(sXPath);

					if (attrnode != null)
						retval = attrnode as XmlElement;
				}
				catch (Exception exception)
				{
					VelteviaException bIoException = new VelteviaException(exception);
					bIoException.TraceError();
					retval = null;
				}
			}

			return retval;
		}

		/// <summary>
		/// Gets the attribute node by name.
		/// </summary>
		/// <param name="shapeId">The shape id.</param>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <returns>The attribute node by name.</returns>
		public XmlElement GetAttributeNodeByName(string shapeId, string attributeName)
		{
			XmlElement retval = null;

			if (_Initialized)
			{
				try
				{
					// custom query for retrieving the attribute node
					string sXPath = "./Shapes/Shape[@id=\""+shapeId+"\"]/Attributes/Attribute[@name=\""+attributeName+"\"]";
					XmlNode attrnode = _DefLangNode.SelectSingleNode(sXPath);

					if (attrnode != null)
						retval = attrnode as XmlElement;
				}
				catch (Exception exception)
				{
					VelteviaException bIoException = new VelteviaException(exception);
					bIoException.TraceError();
					retval = null;
				}
			}

			return retval;
		}

		/// <summary>
		/// Gets the attribute translation.
		/// </summary>
		/// <param name="attributeID">The attribute ID.</param>
		/// <param name="langID">The lang ID.</param>
		/// <returns>The attribute translation.</returns>
		public XmlNode GetAttributeTranslation(string attributeID, string langID)
		{
			XmlNode retval = null;

			// to handle custom query for retrieving the attribute's node
			if (_Initialized)
			{
				try
				{
					string xpath = "./Language[@id=\""+langID+"\"]/Shapes/Shape/Attributes/Attribute[@id=\""+attributeID+"\"]";
					retval = xmlShapesDocument.DocumentElement.SelectSingleNode(xpath);
				}
				catch (Exception exception)
				{
					VelteviaException bIoException = new VelteviaException(exception);
					bIoException.TraceError();
					retval = null;
				}
			}

			return retval;
		}

		/// <summary>
		/// Gets the attribute name CL.
		/// </summary>
		/// <param name="attributeId">The attribute id.</param>
		/// <returns>The attribute name CL.</returns>
		public string GetAttributeNameCL(string attributeId)
		{
			string xpath = "./Shapes/Shape/Attributes/Attribute[@id=\""+attributeId+"\"]/@name";
			XmlNode an = null;
			if (_CurLangNode != null)
				an = _CurLangNode.SelectSingleNode(xpath);

			if (an != null)
				return an.Value;

			an = _DefLangNode.SelectSingleNode(xpath);
			// The attribute must exist in the default section; a missing id makes an.Value throw
			// on a null node.
			return an.Value;
		}


		/// <summary>
		/// Gets the attribute name.
		/// </summary>
		/// <param name="attributeId">The attribute id.</param>
		/// <returns>The attribute name.</returns>
		public string GetAttributeName(string attributeId)
		{
			string xpath = "./Shapes/Shape/Attributes/Attribute[@id=\""+attributeId+"\"]/@name";
			XmlNode an = null;
			an = _DefLangNode.SelectSingleNode(xpath);
			return an.Value;
		}

		/// <summary>
		/// Removes all attribute translations.
		/// </summary>
		/// <param name="attributeID">The attribute ID.</param>
		/// <param name="deleteAttr">if set to <c>true</c> [delete attr].</param>
		private void RemoveAllAttributeTranslations(string attributeID, bool deleteAttr
			)
		{
			try
			{
				string xpath = "./Language";
				if (deleteAttr)
				{
					xpath += "/Shapes/Shape/Attributes/Attribute[@id=\""+attributeID+"\"]";
				}else{
					// When the attribute itself is kept, its entry in the default section is
					// excluded and only the translations are removed. With deleteAttr, the default
					// definition is removed as well.
					xpath += "[@id != \"" + ShapeDefaultLangID + "\"]/Shapes/Shape/Attributes/Attribute[@id=\"" + attributeID + "\"]";
				}
				XmlNodeList nodes = xmlShapesDocument.DocumentElement.SelectNodes(xpath);

				if (nodes != null)
				{
					foreach (XmlNode node in nodes)
					{
						XmlNode parent=node.ParentNode;
						parent.RemoveChild(node);
					}
				}
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Removes the attribute translation.
		/// </summary>
		/// <param name="langId">The lang id.</param>
		/// <param name="attributeID">The attribute ID.</param>
		private void RemoveAttributeTranslation(string langId, string attributeID)
		{
			try
			{
				string xpath = "./Language[@id = \"" + langId + "\"]/Shapes/Shape/Attributes/Attribute[@id=\""+attributeID+"\"]";
				XmlNode node = xmlShapesDocument.DocumentElement.SelectSingleNode(xpath);

				if (node != null)
				{
					XmlNode parent = node.ParentNode;
					parent.RemoveChild(node);
				}
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Ensures the lang element.
		/// </summary>
		/// <param name="langID">The lang ID.</param>
		/// <returns>The ensure lang element.</returns>
		private XmlNode EnsureLangElement(string langID)
		{
			try
			{
				XmlNode langnode = xmlShapesDocument.DocumentElement.SelectSingleNode("./Language[@id=\"" + langID + "\"]");
				if (langnode == null)
				{
					langnode = xmlShapesDocument.CreateElement("Language");
					XmlAttribute attr = xmlShapesDocument.CreateAttribute("id");
					attr.Value = langID;
					langnode.Attributes.Append(attr);

					// append Language node to the shapedata
					xmlShapesDocument.DocumentElement.AppendChild(langnode);
				}
				return langnode;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Ensures the shape element.
		/// </summary>
		/// <param name="langnode">The langnode.</param>
		/// <param name="shapeId">The shape id.</param>
		/// <returns>The ensure shape element.</returns>
		private XmlNode EnsureShapeElement(XmlNode langnode, string shapeId)
		{
			try
			{
				// Only direct children of the given node are searched, so the caller must pass the
				// Shapes node, not the Language node.
				XmlNode shapenode = langnode.SelectSingleNode("./Shape[@id=\"" + shapeId + "\"]");
				if (shapenode == null)
				{
					shapenode = xmlShapesDocument.CreateElement("Shape");
					XmlAttribute attr = xmlShapesDocument.CreateAttribute("id");
					attr.Value = shapeId;
					shapenode.Attributes.Append(attr);

					// Append Shape node to the Language node
					langnode.AppendChild(shapenode);
				}
				return shapenode;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Ensures the attributes tag.
		/// </summary>
		/// <param name="shapeNode">The shape node.</param>
		/// <returns>The ensure attributes tag.</returns>
		private XmlNode EnsureAttributesTag(XmlNode shapeNode)
		{
			try
			{
				XmlNode attrsNode = null;

				// Ensure that a Attributes tag exists under shape.
				foreach (XmlNode node in shapeNode)
				{
					if (node.Name.Equals("Attributes"))
					{
						attrsNode = node;
						break;
					}
				}

				// Create a new Attributes node if not found.
				if (attrsNode == null)
				{
					attrsNode = xmlShapesDocument.CreateElement("Attributes");
					shapeNode.AppendChild(attrsNode);
				}

				return attrsNode;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Appends the attribute translation.
		/// </summary>
		/// <param name="attrId">The attr id.</param>
		/// <param name="langID">The lang ID.</param>
		/// <param name="shapeId">The shape id.</param>
		/// <param name="translation">The translation.</param>
		/// <returns>The attribute translation.</returns>
		private XmlNode AppendAttributeTranslation(string attrId, string langID, string shapeId, string translation
			)
		{
			try
			{
				XmlNode langnode = EnsureLangElement(langID);

				// The variable now holds the Shapes node, which EnsureShapeElement expects.
				langnode = GetEnsureShapesNode(langnode);

				XmlNode shapenode = EnsureShapeElement(langnode, shapeId);
				XmlNode attrsNode = EnsureAttributesTag(shapenode);

				// Add a new Attribute node with the specified values.
				XmlNode attrNode = xmlShapesDocument.CreateElement("Attribute");
				attrsNode.AppendChild(attrNode);

				XmlAttribute attr = xmlShapesDocument.CreateAttribute("id");
				attr.Value = attrId;
				attrNode.Attributes.Append(attr);
				attr = xmlShapesDocument.CreateAttribute("name");
				attr.Value = translation;
				attrNode.Attributes.Append(attr);

				return attrNode;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Schemas the DS attributes.
		/// </summary>
		/// <returns>The DS attributes.</returns>
		private DataSet SchemaDSAttributes()
		{
			try
			{
				DataSet dset = new DataSet("AttributesDS");
				DataTable table;

				table = new DataTable("attributes");
				table.Columns.Add("Id");
				table.Columns.Add("AttributeName");
				table.Columns.Add("AttributeTranslation");
				table.Columns.Add("ShapeId");
				table.Columns.Add("ShapeName");
				table.Columns.Add("TypeId");
				table.Columns.Add("TypeName");
				table.Columns.Add("TargetXmlNodeName");
				table.Columns.Add("Default");
				table.Columns.Add("Minimum");
				table.Columns.Add("Maximum");
				table.Columns.Add("Editable",typeof(System.Boolean));
				table.Columns.Add("Visible",typeof(System.Boolean));
				table.Columns.Add("Predefined",typeof(System.Boolean));
				table.Columns.Add("Destination");
				table.Columns.Add("QuantityMin",typeof(int));
				table.Columns.Add("QuantityMax",typeof(int));
				table.Columns.Add("DateFormat");
				dset.Tables.Add(table);

				table = new DataTable("AttributeTranslations");
				table.Columns.Add("AttributeId");
				table.Columns.Add("LangId");
				table.Columns.Add("Translation");
				dset.Tables.Add(table);

				DataRelation relation = new DataRelation("RelAT2ATT", 
					dset.Tables[0].Columns[0],
					dset.Tables[1].Columns[0]);
				// Constraints are off so that translation rows whose attribute id has no row in
				// the attributes table can still be added without an error.
				dset.EnforceConstraints = false;
				dset.Relations.Add(relation);

				return dset;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Populates the attribute translations.
		/// </summary>
		/// <param name="attrTransl">The attribute trans.</param>
		private void PopulateAttributeTranslations(DataTable attrTransl)
		{
			try
			{
				// "1033" is the same value as ShapeDefaultLangID; the default section holds
				// definitions, not translations.
				XmlNodeList translations = xmlShapesDocument.DocumentElement.SelectNodes("./Language[@id != \"1033\"]/Shapes/Shape/Attributes/Attribute");

				foreach (XmlNode node in translations)
				{
					DataRow row = attrTransl.NewRow();
					row[0] = XmlHelper.getAttributeValue(node, "id", string.Empty);
					// Four levels up is the Language element: Attribute -> Attributes -> Shape ->
					// Shapes -> Language.
					row[1] = XmlHelper.getAttributeValue(node.ParentNode.ParentNode.ParentNode.ParentNode, "id", string.Empty);
					row[2] = XmlHelper.getAttributeValue(node, "name", string.Empty);
					attrTransl.Rows.Add(row);
				}
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Creates the DS attributes.
		/// </summary>
		/// <returns>The DS attributes.</returns>
		public DataSet CreateDSAttributes()
		{
			DataSet dset = SchemaDSAttributes();

			try
			{
				// GetElementsByTagName searches all descendants of the default section, not only
				// ./Shapes/Shape.
				XmlNodeList shapes = _DefLangNode.GetElementsByTagName("Shape", string.Empty);
				string shapeId;

				foreach (XmlNode shape in shapes)
				{
					shapeId = XmlHelper.getAttributeValue(shape, "id", string.Empty);
					XmlNodeList attributesNodeList = shape.SelectNodes("./Attributes/Attribute");

					foreach (XmlNode attr in attributesNodeList)
					{
						DataRow newRow = dset.Tables[0].NewRow();

						newRow[0] = XmlHelper.getAttributeValue(attr, "id", string.Empty);
						newRow[1] = XmlHelper.getAttributeValue(attr, "name", string.Empty);
						newRow[2] = XmlHelper.getAttributeValue(attr, "name", string.Empty);

	
						#region Get translation of attribute name for current language
						// When the current language is the default, the translation column keeps
						// the default name.
						if (_ShapeLangID != ShapeDefaultLangID)
						{
							XmlNode node = GetAttributeTranslation(newRow[0].ToString(), _ShapeLangID);

							if (node != null)
								newRow[2] = XmlHelper.getAttributeValue(node, "name", string.Empty);
						}
						#endregion

						newRow[3] = shapeId;
						newRow[4] = GetShapeNameCL(shapeId);
						string strTypeId = XmlHelper.getAttributeValue(attr, "typeId", string.Empty);
						newRow[5] = strTypeId;
						newRow[6] = GUILanguage.Instance.GetString(strTypeId, "listAttributeTypes");
						newRow[7] = XmlHelper.getAttributeValue(attr, "targetXmlNodeName", string.Empty);
						newRow[8] = XmlHelper.getAttributeValue(attr, "default", string.Empty);
						newRow[9] = XmlHelper.getAttributeValue(attr, "minimum", string.Empty);
						newRow[10] = XmlHelper.getAttributeValue(attr, "maximum", string.Empty);
						newRow[11] = XmlHelper.getAttributeValue(attr, "editable", false);
						newRow[12] = XmlHelper.getAttributeValue(attr, "visible", false);
						newRow[13] = XmlHelper.getAttributeValue(attr, "predefined", false);
						newRow[14] = XmlHelper.getAttributeValue(attr, "destination", "attribute");
						newRow[15] = XmlHelper.getAttributeValue(attr, "quantityMin", -1);
						newRow[16] = XmlHelper.getAttributeValue(attr, "quantityMax", -1);
						newRow["DateFormat"] = XmlHelper.getAttributeValue(attr, "dateFormat", DateTimeWrapper.DateFormatShortUser);
						dset.Tables[0].Rows.Add(newRow);
					}
				}
		
				// Accepting changes here sets the baseline. UpdateDSAttributes acts only on rows
				// whose RowState has changed since this point.
				dset.Tables[0].AcceptChanges();
				PopulateAttributeTranslations(dset.Tables[1]);
				dset.Tables[1].AcceptChanges();
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.TraceError();
				// On any error the caller gets null instead of a partly filled set.
				dset = null;
			}

			return dset;
		}

		/// <summary>
		/// Updates the DS attributes.
		/// </summary>
		/// <param name="dset">The dset.</param>
		public void UpdateDSAttributes(DataSet dset)
		{
			try
			{
				// update of Attributes
				// Columns Order: 
				// Id, Name, ., ., .(deprecated data), Type, ., XmlNodeName,
				// Default, Minimum, Maximum, Editable, Visible, Predefined
				foreach ( DataRow newTableRow in dset.Tables[0].Rows )
				{
					#region Switch Attribute RowState Cases: Deleted, Modified, Added
					// Unchanged rows fall through every case and are not written.
					switch (newTableRow.RowState)
					{
						case DataRowState.Deleted :
							// A deleted row exposes only its Original version; reading the current
							// version would throw.
							string strAttId = newTableRow[0, DataRowVersion.Original].ToString();
							RemoveAllAttributeTranslations(strAttId, true);
							// The attribute and all its translations were removed from the XML
							// just above. The child rows are deleted and accepted, so they leave
							// the table and the translation loop below never sees them.
							DataRow[] childs = newTableRow.GetChildRows(dset.Relations[0],DataRowVersion.Original);
							foreach( DataRow childRow in childs )
							{
								childRow.Delete();
								childRow.AcceptChanges();
							}
							break;

						case DataRowState.Modified:
							XmlNode attrUpdatedNode = GetAttributeNode(newTableRow[0].ToString());
							XmlHelper.setAttributeValue(attrUpdatedNode,"name",newTableRow[1].ToString());
							XmlHelper.setAttributeValue(attrUpdatedNode,"typeId",newTableRow[5].ToString());
							XmlHelper.setAttributeValue(attrUpdatedNode,"targetXmlNodeName",newTableRow[7].ToString());
							XmlHelper.setAttributeValue(attrUpdatedNode,"default",newTableRow[8].ToString());
							XmlHelper.setAttributeValue(attrUpdatedNode,"minimum",newTableRow[9].ToString());
							XmlHelper.setAttributeValue(attrUpdatedNode,"maximum",newTableRow[10].ToString());
							XmlHelper.setAttributeValue(attrUpdatedNode,"editable",newTableRow[11].ToString());
							XmlHelper.setAttributeValue(attrUpdatedNode,"visible",newTableRow[12].ToString());
							XmlHelper.setAttributeValue(attrUpdatedNode,"predefined",newTableRow[13].ToString());
							XmlHelper.setAttributeValue(attrUpdatedNode,"destination",newTableRow[14].ToString());
							// The quantity columns are typed int; a DBNull value in the row would
							// make this cast throw.
							XmlHelper.setAttributeValue(attrUpdatedNode,"quantityMin",Utilities.ConvertIntToXMLStoreFormat((int)newTableRow[15]));
							XmlHelper.setAttributeValue(attrUpdatedNode,"quantityMax",Utilities.ConvertIntToXMLStoreFormat((int)newTableRow[16]));
							XmlHelper.setAttributeValue(attrUpdatedNode,"dateFormat",newTableRow["DateFormat"].ToString());
							break;

						case DataRowState.Added:
							string strShapeId = newTableRow[3].ToString();
							XmlNode shapenode = GetShapeNode(strShapeId);
							// An added attribute whose shape is not in the default section is
							// silently skipped.
							if ( shapenode != null )
							{
								shapenode = EnsureAttributesTag(shapenode);

								// create a new attribute and set the node values
								XmlNode attrNew = xmlShapesDocument.CreateElement("Attribute");
								shapenode.AppendChild(attrNew);
								XmlAttribute attr;
								attr = xmlShapesDocument.CreateAttribute("id");
								attr.Value = newTableRow[0].ToString();
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("name");
								attr.Value = newTableRow[1].ToString();
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("typeId");
								attr.Value = newTableRow[5].ToString();
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("targetXmlNodeName");
								attr.Value = newTableRow[7].ToString();
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("default");
								attr.Value = newTableRow[8].ToString();
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("minimum");
								attr.Value = newTableRow[9].ToString();
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("maximum");
								attr.Value = newTableRow[10].ToString();
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("editable");
								attr.Value = newTableRow[11].ToString();
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("visible");
								attr.Value = newTableRow[12].ToString();
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("predefined");
								attr.Value = newTableRow[13].ToString();
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("destination");
								attr.Value = newTableRow[14].ToString();
								attrNew.Attributes.Append(attr);
								
								attr = xmlShapesDocument.CreateAttribute("quantityMin");
								attr.Value = Utilities.ConvertIntToXMLStoreFormat((int)newTableRow[15]);
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("quantityMax");
								attr.Value = Utilities.ConvertIntToXMLStoreFormat((int)newTableRow[16]);
								attrNew.Attributes.Append(attr);

								attr = xmlShapesDocument.CreateAttribute("dateFormat");
								attr.Value = newTableRow["DateFormat"].ToString();
								attrNew.Attributes.Append(attr);
							}
							break;
					}
					#endregion
				}

				#region Switch Attribute Translation RowState Cases: Deleted, Modified, Added
				// Translations are applied after the attributes, so an attribute that is added and
				// translated in the same edit already exists in the XML.
				foreach (DataRow newTableRow in dset.Tables[1].Rows)
				{
					switch (newTableRow.RowState)
					{
						case DataRowState.Deleted :
							RemoveAttributeTranslation(newTableRow[1,DataRowVersion.Original].ToString(),
								newTableRow[0,DataRowVersion.Original].ToString());
							break;

						case DataRowState.Modified:
							XmlNode attrtran = GetAttributeTranslation(newTableRow[0].ToString(),newTableRow[1].ToString());
							XmlHelper.setAttributeValue(attrtran,"name", newTableRow[2].ToString());
							break;

						case DataRowState.Added:
							// Here we need to take the parent row of this translation row.
							DataRow parent = newTableRow.GetParentRow(dset.Relations[0]);
							if (parent != null)
							{
								// this is the shape id of the attribute that we're adding a translation for.
								string strShapeId = parent[3].ToString();

								//1. Create node hierarchy for the Language/Shapes/Shape/Attributes/Attribute tags
								XmlNode ameNode = EnsureLangElement(newTableRow[1].ToString());
								ameNode = GetEnsureShapesNode(ameNode);
								ameNode = EnsureShapeElement(ameNode, strShapeId);
								ameNode = EnsureAttributesTag(ameNode);

								//2. Add a new Attribute node with the specified values.
								XmlNode newAttr = xmlShapesDocument.CreateElement("Attribute");
								ameNode.AppendChild(newAttr);
								XmlAttribute attr;
								attr = xmlShapesDocument.CreateAttribute("id");
								attr.Value = newTableRow[0].ToString();
								newAttr.Attributes.Append(attr);
								attr = xmlShapesDocument.CreateAttribute("name");
								attr.Value = newTableRow[2].ToString();
								newAttr.Attributes.Append(attr);
							}
							break;
					}
				}
				#endregion
			}
			catch (Exception exception)
			{
				// Errors are shown but not rethrown. Changes written before the failure stay in
				// the document, and the dataset's row states are left as they were.
				VelteviaException bIoException = new VelteviaException(exception,
					GUILanguage.Instance.GetErrorString(20),GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
				bIoException.ProcessError();
			}
		}

		/// <summary>
		/// Gets the available attributes.
		/// </summary>
		/// <param name="shapeID">The shape ID.</param>
		/// <returns>The available attributes.</returns>
		public DataTable GetAvailableAttributes(string shapeID)
		{
			try
			{
				DataTable retval = new DataTable("AvailableAttributes");
				retval.Columns.Add("Id");
				retval.Columns.Add("Name");
				retval.Columns.Add("TypeId");
				retval.Columns.Add("Default");
				retval.Columns.Add("Minimum");
				retval.Columns.Add("Maximum");
				retval.Columns.Add("IsEditable",typeof(bool));
				retval.Columns.Add("TargetXmlNodeName");
				retval.Columns.Add("DefaultName");
				retval.Columns.Add("Destination");
				retval.Columns.Add("QuantityMin",typeof(int));
				retval.Columns.Add("QuantityMax",typeof(int));
				retval.Columns.Add("DateFormat",typeof(int));

				// custom query for retrieving the attribute node
				XmlElement shapenode = GetShapeNode(shapeID);			
				if (shapenode != null)
				{
					XmlNodeList attributenodes = shapenode.SelectNodes("./Attributes/Attribute");
					foreach (XmlNode attribnode in attributenodes)
					{
						// Attributes without visible="true" are left out of this table.
						if (XmlHelper.getAttributeValue(attribnode, "visible", false))
						{
							string attributeID = XmlHelper.getAttributeValue(attribnode, "id", string.Empty);
							DataRow row = retval.NewRow();
							row[0] = attributeID;
							string name = XmlHelper.getAttributeValue(attribnode, "name", string.Empty);
							string label = name;

							// The label shows the translation when one exists; DefaultName always
							// keeps the default-language name.
							if (_ShapeLangID != ShapeDefaultLangID)
							{
								XmlNode node = GetAttributeTranslation(attributeID, _ShapeLangID);
								if (node != null)
									label = XmlHelper.getAttributeValue(node, "name", string.Empty);
							}

							row[1] = label;
							row[2] = XmlHelper.getAttributeValue(attribnode, "typeId", string.Empty);
							row[3] = XmlHelper.getAttributeValue(attribnode, "default", string.Empty);
							row[4] = XmlHelper.getAttributeValue(attribnode, "minimum", string.Empty);
							row[5] = XmlHelper.getAttributeValue(attribnode, "maximum", string.Empty);
							row[6] = XmlHelper.getAttributeValue(attribnode, "editable", false);
							row[7] = XmlHelper.getAttributeValue(attribnode,"targetXmlNodeName",string.Empty);
							row[8] = name;
							row[9] = XmlHelper.getAttributeValue(attribnode, "destination", "");
							row[10] = XmlHelper.getAttributeValue(attribnode, "quantityMin",-1);
							row[11] = XmlHelper.getAttributeValue(attribnode, "quantityMax",-1);
							retval.Rows.Add(row);
						}
					}
				}
				retval.AcceptChanges();
				return retval;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Gets the attributes.
		/// </summary>
		/// <param name="shapeID">The shape ID.</param>
		/// <returns>The attributes.</returns>
		public DataTable GetAttributes(string shapeID)
		{
			try
			{

				DataTable retval = new DataTable("attributes");
				retval.Columns.Add("Id");
				retval.Columns.Add("ShapeId");
				retval.Columns.Add("Name");
				retval.Columns.Add("TypeId");
				retval.Columns.Add("Default");
				retval.Columns.Add("Minimum");
				retval.Columns.Add("Maximum");
				retval.Columns.Add("IsEditable",typeof(bool));
				retval.Columns.Add("TargetXmlNodeName");
				retval.Columns.Add("DefaultName");
				retval.Columns.Add("Destination");
				retval.Columns.Add("QuantityMin",typeof(int));
				retval.Columns.Add("QuantityMax",typeof(int));
				retval.Columns.Add("TypeName");
				retval.Columns.Add("DateFormat");

				// custom query for retrieving the attribute node
				XmlNodeList attributenodes = null;
				// A null shapeID returns the attributes of every shape. An unknown shapeID returns
				// an empty table.
				if (shapeID != null)
				{
					// if shape is specified then get its attributes
					XmlElement shapenode = GetShapeNode(shapeID);
					if (shapenode != null)
						attributenodes = 
							shapenode.SelectNodes("./Attributes/Attribute");
				}
				else
				{
					// get all the attributes for all shapes
					attributenodes = 
						_DefLangNode.SelectNodes("./Shapes/Shape/Attributes/Attribute");
				}

				if (attributenodes != null)
				{
					foreach (XmlNode attribnode in attributenodes)
					{
						string attributeID = XmlHelper.getAttributeValue(attribnode, "id", string.Empty);
						// Attribute -> Attributes -> Shape gives the owning shape's id.
						string tshapeID = XmlHelper.getAttributeValue(attribnode.ParentNode.ParentNode, "id", string.Empty);
						DataRow row = retval.NewRow();
						row[0] = attributeID;
						string name = XmlHelper.getAttributeValue(attribnode, "name", string.Empty);
						string label = name;

						if (_ShapeLangID != ShapeDefaultLangID)
						{
							XmlNode node = GetAttributeTranslation(attributeID, _ShapeLangID);
							if (node != null)
								label = XmlHelper.getAttributeValue(node, "name", string.Empty);
						}

						row[1] = tshapeID;
						row[2] = label;
						row[3] = XmlHelper.getAttributeValue(attribnode, "typeId", string.Empty);
						row[4] = XmlHelper.getAttributeValue(attribnode, "default", string.Empty);
						row[5] = XmlHelper.getAttributeValue(attribnode, "minimum", string.Empty);
						row[6] = XmlHelper.getAttributeValue(attribnode, "maximum", string.Empty);
						row[7] = XmlHelper.getAttributeValue(attribnode, "editable", false);
						row[8] = XmlHelper.getAttributeValue(attribnode, "targetXmlNodeName", string.Empty);
						row[9] = name;
						row[10] = XmlHelper.getAttributeValue(attribnode, "destination", "");
						row[11] = XmlHelper.getAttributeValue(attribnode, "quantityMin",-1);
						row[12] = XmlHelper.getAttributeValue(attribnode, "quantityMax",-1);
						row[13] = GUILanguage.Instance.GetString(row[3].ToString(), "listAttributeTypes");
						row["DateFormat"] = XmlHelper.getAttributeValue(attribnode, "dateFormat",DateTimeWrapper.DateFormatShortUser);
						retval.Rows.Add(row);
					}
				}
				retval.AcceptChanges();
				return retval;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Gets the attribute mapping data.
		/// </summary>
		/// <returns>The attribute mapping data.</returns>
		public DataSet GetAttributeMappingData()
		{
			try
			{
				DataSet retval = new DataSet("TargetData");
				// Constraints are off so that attribute rows whose ShapeId has no shape row can be
				// held without an error.
				retval.EnforceConstraints = false;
				retval.Tables.Add(GetShapeNamesDataSourceCL());
				retval.Tables.Add(GetAttributes(null));
				retval.Relations.Add(new DataRelation("relS2AT", 
					retval.Tables["ShapesNamesCL"].Columns["id"], 
					retval.Tables["attributes"].Columns["ShapeId"]));
				return retval;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Escapes the id.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The escape id.</returns>
		public static string EscapeId( string id )
		{
			// For example, "a1-b2" becomes "a1_b2".
			id = id.Replace("-","_");
			return id;
		}

		/// <summary>
		/// Unescapes the id.
		/// </summary>
		/// <param name="strEscapedId">The escaped id.</param>
		/// <returns>The unescaped id.</returns>
		public static string UnEscapeId( string strEscapedId)
		{
			// Every underscore turns into a hyphen, so a round trip restores the id exactly only
			// if it had no underscores to begin with.
			strEscapedId = strEscapedId.Replace("_","-");
			return strEscapedId;
		}

		/// <summary>
		/// Checks the attribute ids.
		/// </summary>
		public void CheckAttributeIds()
		{
			try
			{
				if (!_Initialized)return;

				XmlNodeList attributenodes = 
					_DefLangNode.SelectNodes("./Shapes/Shape/Attributes/Attribute");

				string id;

				foreach(XmlNode attr in attributenodes)
				{
					// Only ids in the default section are checked and replaced here.
					id = XmlHelper.getAttributeValue(attr, "id", string.Empty);

					// Replace ids that are empty or not valid GUIDs
					if (CheckIdMustRenew(id))
						XmlHelper.setAttributeValue(attr, "id", GenerateNewID());
				}
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Generates the new ID.
		/// </summary>
		/// <returns>The new ID.</returns>
		private string GenerateNewID()
		{
			Guid g = Guid.NewGuid();
			return g.ToString();
		}

		/// <summary>
		/// Checks the id must renew.
		/// </summary>
		/// <param name="currentId">The current id.</param>
		/// <returns>true if [check id must renew] [the specified current id]; otherwise, false.</returns>
		private bool CheckIdMustRenew(string currentId)
		{
			// An empty id, or any id the Guid constructor rejects, is replaced by a new GUID.
			if (currentId.Length == 0)
				return true;
			try
			{
				Guid gId= new Guid(currentId);
			}
			catch
			{
				return true;
			}
			return false;
		}
		#endregion

		#region Data field methods
		/// <summary>
		/// Gets the data field node.
		/// </summary>
		/// <param name="dataFieldID">The data field ID.</param>
		/// <returns>The data field node.</returns>
		public XmlNode GetDataFieldNode(string dataFieldID)
		{
			XmlNode retval = null;

			// only if data has been initialized
			if (_Initialized)
			{
				try
				{
					// custom query for retrieving the data field node
					string sXPath = "./DataFields/DataField[@id=\""+dataFieldID+"\"]";
					retval = _DefLangNode.SelectSingleNode(sXPath);
				}
				catch
				{
					retval = null;
				}
			}

			return retval;
		}

		/// <summary>
		/// Gets the ensure data fields node.
		/// </summary>
		/// <param name="langNode">The lang node.</param>
		/// <returns>The ensure data fields node.</returns>
		private XmlNode GetEnsureDataFieldsNode(XmlNode langNode)
		{
			try
			{
				XmlNode datafieldsnode = langNode.SelectSingleNode("./DataFields");
				if (datafieldsnode == null)
				{
					datafieldsnode = langNode.OwnerDocument.CreateElement("DataFields");
					langNode.AppendChild(datafieldsnode);
				}
				return datafieldsnode;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Removes the data field node.
		/// </summary>
		/// <param name="dataFieldId">The data field id.</param>
		private void RemoveDataFieldNode(string dataFieldId)
		{
			try
			{
				XmlNode dfNode = GetDataFieldNode(dataFieldId);
				if (dfNode != null)
					dfNode.ParentNode.RemoveChild(dfNode);
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Creates the DS data fields.
		/// </summary>
		/// <returns>The DS data fields.</returns>
		public DataSet CreateDSDataFields()
		{
			try
			{
				DataSet retval = new DataSet("DSDataFields");

				DataTable table;
				table = new DataTable("DataFields");
				table.Columns.Add("ID");
				table.Columns.Add("Name");
				table.Columns.Add("Description");
				table.Columns.Add("TypeID");
				table.Columns.Add("TypeName");
				table.Columns.Add("IsArray",typeof(System.Boolean));
				retval.Tables.Add(table);

				XmlNodeList nodesDataF = 
					_DefLangNode.SelectNodes("./DataFields/DataField");

				foreach (XmlElement dfElem in nodesDataF)
				{
					DataRow row = table.NewRow();
					row["ID"] = XmlHelper.getAttributeValue(dfElem,"id",String.Empty);
					row["Name"] = XmlHelper.getAttributeValue(dfElem ,"name",String.Empty);
					row["Description"] = XmlHelper.getAttributeValue(dfElem,
						"description",String.Empty);
					row["TypeID"] = XmlHelper.getAttributeValue(dfElem ,
						"type",String.Empty);
					row["TypeName"] = 
						GUILanguage.Instance.GetString(row["TypeID"].ToString(),"listDataFieldTypes");
					row["IsArray"] = XmlHelper.getAttributeValue(dfElem,
						"isArray",false);
					table.Rows.Add(row);
				}
				table.AcceptChanges();
				return retval;
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}

		/// <summary>
		/// Updates the DS data fields.
		/// </summary>
		/// <param name="dataDF">The data DF.</param>
		public void UpdateDSDataFields(DataSet dataDF)
		{
			try
			{
				DataTable table = dataDF.Tables["DataFields"];
				foreach (DataRow updatedRow in table.Rows)
				{
					// The DataFields element is created on the first row, so an empty table leaves
					// the document unchanged.
					XmlNode datafieldsnode = GetEnsureDataFieldsNode(_DefLangNode);;
					switch (updatedRow.RowState)
					{
						case DataRowState.Added:
							// add new data field
							XmlNode datafield = datafieldsnode.OwnerDocument.CreateElement( "DataField" );
							XmlAttribute attr;
							attr = datafieldsnode.OwnerDocument.CreateAttribute("id");
							attr.Value = updatedRow["ID"].ToString();
							datafield.Attributes.Append(attr);
							attr = datafieldsnode.OwnerDocument.CreateAttribute("name");
							attr.Value = updatedRow["Name"].ToString();
							datafield.Attributes.Append(attr);
							attr = datafieldsnode.OwnerDocument.CreateAttribute("description");
							attr.Value = updatedRow["Description"].ToString();
							datafield.Attributes.Append(attr);
							attr = datafieldsnode.OwnerDocument.CreateAttribute("type");
							attr.Value = updatedRow["TypeID"].ToString();
							datafield.Attributes.Append(attr);
							attr = datafieldsnode.OwnerDocument.CreateAttribute("isArray");
							attr.Value = updatedRow["IsArray"].ToString();
							datafield.Attributes.Append(attr);

							datafieldsnode.AppendChild(datafield);
							break;
						case DataRowState.Modified:
							// update existing data fields
							XmlNode datafield1 = GetDataFieldNode(updatedRow["ID"].ToString());
							XmlHelper.setAttributeValue(datafield1,"name",updatedRow["Name"].ToString());
							XmlHelper.setAttributeValue(datafield1,"description",updatedRow["Description"].ToString());
							XmlHelper.setAttributeValue(datafield1,"type",updatedRow["TypeID"].ToString());
							XmlHelper.setAttributeValue(datafield1,"isArray",updatedRow["IsArray"].ToString());
							break;
						case DataRowState.Deleted:
							// remove deleted data fields
							RemoveDataFieldNode(updatedRow["ID", DataRowVersion.Original].ToString());
							break;
					}
				}

				// Accepting changes after the write means that applying the same dataset again
				// does not add the rows a second time.
				table.AcceptChanges();
			}
			catch (VelteviaException bIoException)
			{
				bIoException.TraceError();
				throw bIoException;
			}
			catch (Exception exception)
			{
				VelteviaException bIoException = new VelteviaException(exception);
				bIoException.ProcessError();
				throw bIoException;
			}
		}
		#endregion  Data field methods
	}//end class DataShapes
}
