/*
 * Keeps data field definitions as DataField elements under a DataFields root in an in-memory XML
 * document, and moves them to and from a DataSet for editing. CreateDSDataFields copies every
 * element into a table and accepts the changes, so each row starts out Unchanged. After edits,
 * UpdateDSDataFields writes back only the Added, Modified and Deleted rows, then accepts the
 * changes again. Lookups by id or name build their values with XPathLiteral, so quote characters
 * in a value still give a valid XPath query.
 */
using System;
using System.Xml;
using System.Data;
using System.IO;

using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Engine.Structure {
	public class DataFields {
		protected XmlDocument	xmlDataFieldsDocument;
		protected XmlNode		rootNode;

		public DataFields()	{
			CreateEmptyXmlDocument();
		}

		private void CreateEmptyXmlDocument() {
			XmlTextReader xmlReader = null;

			try {
				xmlDataFieldsDocument = new XmlDocument();
				// The document starts with a localized comment and an empty DataFields root, so
				// the constructor needs GUILanguage; any load failure is processed and rethrown as
				// VelteviaException.
				StringReader stringReader = new StringReader(
						"<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><!-- "
							+ GUILanguage.Instance.GetMessageString("msgCopyRight")
							+ " --> "
							+ "<DataFields/>"
					);
				xmlReader = new XmlTextReader(stringReader);
				xmlDataFieldsDocument.Load(xmlReader);
				rootNode = xmlDataFieldsDocument.DocumentElement;
			}
			catch (Exception ex1) {
				VelteviaException err = new VelteviaException(ex1);
				err.ProcessError();
				throw err;
			}
			finally {
				if (xmlReader != null) {
					xmlReader.Close();
				}
			}
		}

		// Builds an XPath string literal that is safe for any quotes in the value
		internal static string XPathLiteral(string value) {
			if (value == null)
				value = String.Empty;
			if (value.IndexOf('\'') < 0)
				return "'" + value + "'";
			if (value.IndexOf('"') < 0)
				return "\"" + value + "\"";
			// When both quote kinds are present, each single quote becomes its own double-quoted
			// piece: a'b"c becomes concat('a',"'",'b"c').
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		public XmlNode GetDataFieldNode(string dataFieldID) {
			XmlNode dataFieldNode = null;

			try {
				string nodeXPath = "./DataField[@id=" + XPathLiteral(dataFieldID) + "]";
				dataFieldNode = this.rootNode.SelectSingleNode(nodeXPath);
			}
			catch (Exception) {
				dataFieldNode = null;
			}

			return dataFieldNode;
		}

		private void RemoveDataFieldNode(string dataFieldId) {
			XmlNode nodeDataField = GetDataFieldNode(dataFieldId);
			if (nodeDataField != null) {
				nodeDataField.ParentNode.RemoveChild(nodeDataField);
			}
		}

		public DataSet CreateDSDataFields() {
			DataSet dsDataFields = new DataSet("DSDataFields");

			DataTable DFTable = new DataTable("DataFields");
			DataColumn col = null;
			DFTable.Columns.Add("ID");
			col = DFTable.Columns.Add("Name");
			col.DefaultValue = String.Empty;
			col = DFTable.Columns.Add("Description");
			col.DefaultValue = String.Empty;
			col = DFTable.Columns.Add("TypeID");
			col.DefaultValue = String.Empty;
			col = DFTable.Columns.Add("TypeName");
			col.DefaultValue = String.Empty;
			col = DFTable.Columns.Add("IsArray", typeof(bool));
			col.DefaultValue = false;

			dsDataFields.Tables.Add(DFTable);

			// Populate the dataset with data fields from document
			XmlNodeList dataFieldNodes = this.rootNode.SelectNodes("./DataField");

			foreach (XmlNode node in dataFieldNodes) {
				DataRow dataRow = DFTable.NewRow();
				dataRow["ID"] = XmlHelper.getAttributeValue(node, "id", String.Empty);
				dataRow["Name"] = XmlHelper.getAttributeValue(node, "name", String.Empty);
				dataRow["Description"] = XmlHelper.getAttributeValue(node, "description", String.Empty);
				dataRow["TypeID"] = XmlHelper.getAttributeValue(node, "type", String.Empty);
				// TypeName is a localized label found by type id in the listDataFieldTypes list;
				// it is never written back to the XML.
				dataRow["TypeName"] = GUILanguage.Instance.GetString(dataRow["TypeID"].ToString(), "listDataFieldTypes");
				dataRow["IsArray"] = XmlHelper.getAttributeValue(node, "isArray", false);
				DFTable.Rows.Add(dataRow);
			}

			// Accepting here marks every loaded row Unchanged, so UpdateDSDataFields later treats
			// only user edits as Added, Modified or Deleted.
			DFTable.AcceptChanges();

			return dsDataFields;
		}

		public void UpdateDSDataFields(DataSet dataDF) {
			DataTable DFTable = dataDF.Tables["DataFields"];
			UpdateDSDataFields(DFTable);
		}

		public void UpdateDSDataFields(DataTable tableDF) {
			XmlNode dfNode;


			foreach (DataRow row in tableDF.Rows) {
				// Rows with errors are not written to the XML.
				if (row.HasErrors)
					continue;

				if (row.RowState == DataRowState.Added) {
					AppendDataFieldDefinition(
						row["ID"].ToString(),
						row["Name"].ToString(),
						row["TypeID"].ToString(),
						row["IsArray"].ToString(),
						row["Description"].ToString()
						);
				}
				else if (row.RowState == DataRowState.Modified) {
					// A modified row is matched to its element by the row's current ID value.
					dfNode = GetDataFieldNode(row["ID"].ToString());
					XmlHelper.setAttributeValue(dfNode, "name", row["Name"].ToString());
					XmlHelper.setAttributeValue(dfNode, "description", row["Description"].ToString());
					XmlHelper.setAttributeValue(dfNode, "type", row["TypeID"].ToString());
					XmlHelper.setAttributeValue(dfNode, "isArray", row["IsArray"].ToString());
				}
				else if (row.RowState == DataRowState.Deleted) {
					// The current values of a deleted row can't be read, so the id comes from the
					// Original version.
					RemoveDataFieldNode(row["ID", DataRowVersion.Original].ToString());
				}
			}
			// After this the table matches the XML, and a second call writes nothing.
			tableDF.AcceptChanges();
		}

        public void AppendDataFieldDefinition(string id, string name, string typeId, string isArray, string description) {

            // Create new node
            XmlNode dataFieldNode = xmlDataFieldsDocument.CreateElement("DataField");
            XmlAttribute dfAttribute = xmlDataFieldsDocument.CreateAttribute("id");
			dfAttribute.Value = id;
            dataFieldNode.Attributes.Append(dfAttribute);
            dfAttribute = xmlDataFieldsDocument.CreateAttribute("name");
			dfAttribute.Value = name;
            dataFieldNode.Attributes.Append(dfAttribute);
            dfAttribute = xmlDataFieldsDocument.CreateAttribute("description");
            dfAttribute.Value = description;
            dataFieldNode.Attributes.Append(dfAttribute);
            dfAttribute = xmlDataFieldsDocument.CreateAttribute("type");
			dfAttribute.Value = typeId;
            dataFieldNode.Attributes.Append(dfAttribute);
            dfAttribute = xmlDataFieldsDocument.CreateAttribute("isArray");
			dfAttribute.Value = isArray;
            dataFieldNode.Attributes.Append(dfAttribute);

			// No check is made for an existing id, so appending an id that is already present
			// creates a second element, and GetDataFieldNode then returns the first one.
			rootNode.AppendChild(dataFieldNode);
		}

        public string AppendDataFieldDefinition( string name, string type, bool isArray, string description) {
			// Assing unique new ID
			string id = GenerateNewID();
			// The bool is stored in the isArray attribute as its ToString form, True or False.
			AppendDataFieldDefinition(id, name, type, isArray.ToString(), description);
			return id;
		}


		public static string GenerateNewID() {
			return System.Guid.NewGuid().ToString();
		}

		public string GetDataFieldIdByName(string name) {
			try {
				// Returns the id of the first element with that name, or an empty string if none
				// matches.
				XmlNode dfNode = this.rootNode.SelectSingleNode("./DataField[@name=" + XPathLiteral(name) + "]");
				if (dfNode != null)
					return XmlHelper.getAttributeValue(dfNode, "id", String.Empty);
				else
					return String.Empty;
			}
			catch (Exception ex) {
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
				throw be;
			}
		}
	}
}
