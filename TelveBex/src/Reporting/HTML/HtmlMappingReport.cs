/*
 * Builds the HTML mapping report by overriding the title, header, file-info, contents and section
 * hooks of HtmlVelteviaReport, and writes all output through the inherited _xmlWriter. Callers set
 * the write-only properties first. WriteSections then emits up to three sections: text mappings
 * when VendorContext.EnableTextMapping is on, shape mappings always, and attribute mappings when
 * GuiContext.Attributes is on. Each section is a table made by a header method plus a per-row
 * method run over a sorted DataView. The same two flags gate the table-of-contents links, so the
 * links and section anchors stay in step.
 */
using System;
using System.Drawing;
using System.Data;
using TelveBex.Utility;
using TelveBex.Reporting;
using TelveBex.Utility.Language;

namespace TelveBex.Reporting.HTML
{
	/// <summary>
	/// HTML report listing the text, shape and attribute mappings.
	/// </summary>
	public class HtmlMappingReport : HtmlVelteviaReport
	{
		//width is in pixels 
		private const int COLWidthSeverity = 95;

		//Data Sets
		private DataSet _MappingData;
		/// <summary>
		/// Read only when GuiContext.Attributes is on, and it must then hold an "attributes" table.
		/// </summary>
		private DataSet _AttributeData;
		/// <summary>
		/// May stay null; WriteFileInfo then prints an empty description.
		/// </summary>
		private string _FileDescription;
		/// <summary>
		/// Shown in the file info block after passing through EncodeText.
		/// </summary>
		private string _MappingFile;

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public HtmlMappingReport()
		{
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Specify the mapping information used to produce the report
		/// </summary>
		public DataSet MappingData
		{
			// Must hold a "shapes" table, and also a "texts" table when text mapping is enabled; a
			// missing table fails inside the section writers and leaves WriteSections as a
			// VelteviaException.
			set { _MappingData = value; }
		}

		/// <summary>
		/// Specify the attribute information used to produce the report
		/// </summary>
		public DataSet AttributeData
		{
			set { _AttributeData = value; }
		}

		/// <summary>
		/// Specify the mapping XML file the report lists
		/// </summary>
		public string MappingFile
		{
			set { _MappingFile = value; }
		}

		/// <summary>
		/// Specify the file description provided with the mapping XML file
		/// </summary>
		public string FileDescription
		{
			set { _FileDescription = value; }
		}
		#endregion

		#region Overridden Methods

		/// <summary>
		/// Report title
		/// </summary>
		protected override string ReportTitle
		{
			get
			{
				// Looked up by key at each read, so the title follows the current UI language.
				return GUILanguage.Instance.GetMessageString("titleRepMapping");
			}
		}

		/// <summary>
		/// Name for exported file
		/// </summary>
		protected override string ExportName
		{
			// A constant name that does not depend on the UI language.
			get { return "MappingReport"; }
		}

		/// <summary>
		/// Report header displayed in the HTML page
		/// </summary>
		protected override string ReportHeader
		{
			get
			{
				return GUILanguage.Instance.GetMessageString("headRepMapping");
			}
		}

		/// <summary>
		/// Report header 2 displayed in the HTML page
		/// </summary>
		protected override string ReportHeader2
		{
			get
			{
				return GUILanguage.Instance.GetMessageString("headRepMapping2");
			}
		}

		/// <summary>
		/// Writes the file and experiment details of the report
		/// </summary>
		protected override void WriteFileInfo()
		{
			// WriteRaw emits its text unescaped, so the user-supplied file name goes through
			// EncodeText while the fixed bold tags are written as they are.
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgMapFileN") + " : </b>" + EncodeText(_MappingFile) + "<br />");
			// A null description becomes an empty string rather than being passed to EncodeText.
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgFileDesc") + " : </b>" + 
			(_FileDescription != null ? EncodeText(_FileDescription) : String.Empty) + "<br />");
			// The "f" format gives the long date with short time in the current culture, stamped
			// when the report is written rather than taken from the mapping file.
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgExpTime") + " : </b>" + DateTime.Now.ToString("f") + "<br />");
		}

		/// <summary>
		/// Write the table of contents
		/// </summary>
		protected override void WriteTableOfContents()
		{
			// The anchor names here must match the first argument to WriteStartSection in
			// WriteSections, and this condition mirrors the one there so no link points at a
			// missing section.
			if (VendorContext.EnableTextMapping)
			{
				_xmlWriter.WriteRaw("<h5><a href=\"#TextMapping\">" + GUILanguage.Instance.GetMessageString("msgMapText") + "</a></h5><br/>");
			}

			// The shape section is always written, so its link is unconditional.
			_xmlWriter.WriteRaw("<h5><a href=\"#ShapeMapping\">" + GUILanguage.Instance.GetMessageString("msgMapShape") + "</a></h5><br/>");

			if (GuiContext.Attributes)
			{
				// As the last entry, this link gets no trailing line break.
				_xmlWriter.WriteRaw("<h5><a href=\"#AttributeMapping\">" + GUILanguage.Instance.GetMessageString("msgMapAttr") + "</a></h5>");
			}
		}

		/// <summary>
		/// Write sections. Abstract method for the base class
		/// </summary>
		protected override void WriteSections()
		{
			// A VelteviaException is traced and rethrown as it is. Any other exception is wrapped
			// and processed once, so callers always receive a VelteviaException.
			try
			{
				// Sections go in the fixed order text, shape, attribute, each closed and followed
				// by a link back to the contents; an empty row separates them, with none after the
				// attribute section.
				if (VendorContext.EnableTextMapping)
				{
					this.WriteStartSection("TextMapping", GUILanguage.Instance.GetMessageString("msgMapText"));
					this.WriteTextMapping();
					this.WriteEndSection();
					this.WriteTableOfContentsLink();
					this.WriteEmptyRow();
				}

				this.WriteStartSection("ShapeMapping", GUILanguage.Instance.GetMessageString("msgMapShape"));
				this.WriteShapeMapping();
				this.WriteEndSection();
				this.WriteTableOfContentsLink();
				this.WriteEmptyRow();

				if (GuiContext.Attributes)
				{
					this.WriteStartSection("AttributeMapping", GUILanguage.Instance.GetMessageString("msgMapAttr"));
					this.WriteAttributeMapping();
					this.WriteEndSection();
					this.WriteTableOfContentsLink();
				}
			}
			catch (VelteviaException wex)
			{
				// Already a VelteviaException: it is traced and rethrown without wrapping.
				wex.TraceError();
				throw wex;
			}
			catch (Exception ex)
			{
				VelteviaException wex = new VelteviaException(ex);
				// Any other exception is wrapped and processed once here, so callers only see
				// VelteviaException.
				wex.ProcessError();
				throw wex;
			}
		}

		#endregion

		#region Output Mapping

		/// <summary>
		/// Writes text mapping headers 
		/// </summary>
		private void WriteHeaderTextMapping()
		{
			this._xmlWriter.WriteStartElement("tr");
			this._xmlWriter.WriteAttributeString("class", "TblHeader");

			int iWidth;
			string sName;

			// The header rows come from the language grid definition: "name" picks the width and
			// "value" is the displayed text. Their order, with ID removed, must match the fixed
			// cell order in WriteTextMapRow for columns to line up.
			DataTable objTable = GUILanguage.Instance.GridHeaderSource("headerGridTextMapping");

			foreach (DataRow row in objTable.Rows)
			{
				iWidth = 50;
				sName = row["name"].ToString();

				// ID is skipped because the row writer emits no ID cell.
				if (sName != "ID")
				{
					// Example: rows ID, RegEx, TargetName, TargetTranslation give no cell, 150px,
					// 150px and 50px.
					if (sName == "TargetName" || sName == "VisioName" || sName == "RegEx")
					{
						iWidth = 150;
					}
					_xmlWriter.WriteRaw("<td style=\"WIDTH: " + iWidth + "px;\" class=\"HeadCell\">" + row["value"] + "</td>");
				}
			}

			// One extra header cell for severity, matching the last cell every row writes; the
			// trailing non-breaking spaces pad the right-aligned caption.
			_xmlWriter.WriteRaw("<td style=\"WORD-WRAP: break-word;\" align=\"right\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgSeverity") + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td>"); ;
			this._xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Start a new table
		/// </summary>
		private void WriteTableSection()
		{
			// Opened here and closed by WriteTableEnd in each section writer, with the header row
			// written immediately after.
			this._xmlWriter.WriteStartElement("table");
			this._xmlWriter.WriteAttributeString("width", "100%");
			this._xmlWriter.WriteAttributeString("border", "0");
			this._xmlWriter.WriteAttributeString("CellSpacing", "0");			
		}

		/// <summary>
		/// Write the text mapping report
		/// </summary>
		private void WriteTextMapping()
		{
			bool bHasRows = false;

			try
			{
				WriteTableSection();
				WriteHeaderTextMapping();
				// Setting Sort on DefaultView changes the table's shared default view, so the
				// ordering persists for other readers of that table.
				DataView objTextMaps =  _MappingData.Tables["texts"].DefaultView;

				// Count follows any filter on the default view. When empty, the header row is
				// still written and the localized "none" text follows the closed table.
				if (objTextMaps.Count > 0)
				{
					objTextMaps.Sort = "RegEx ASC";

					int rowCount = 0;
					foreach(DataRowView rview in objTextMaps)
					{
						this._xmlWriter.WriteStartElement("tr");

						// Zero-based odd rows are striped: the second, fourth and sixth rows get
						// AlternateColor.
						if ((rowCount % 2) != 0) this._xmlWriter.WriteAttributeString("bgcolor", AlternateColor); 

						this.WriteTextMapRow(rview);

						this._xmlWriter.WriteEndElement();
						rowCount++;
					}
					bHasRows = true;
				}

				WriteTableEnd();

				if (!bHasRows)
				{
					_xmlWriter.WriteRaw(GUILanguage.Instance.GetMessageString("none"));
				}

				_xmlWriter.WriteRaw("<hr>");
			}
			catch (VelteviaException wex)
			{
				wex.TraceError();
				throw wex;
			}
			catch (Exception ex)
			{
				VelteviaException wex = new VelteviaException(ex);
				wex.ProcessError();
				throw wex;
			}
		}

		/// <summary>
		/// Write the text mapping detail
		/// </summary>
		private void WriteTextMapRow(DataRowView rview)
		{
			string sStr;
			bool chkState;

			try
			{
				_xmlWriter.WriteStartElement("td");
				// Cell order is RegEx, TargetName, TargetTranslation, ShouldApply, OutputDefault,
				// then severity. An empty value becomes a non-breaking space so the cell does not
				// render empty.
				sStr = EncodeText(rview["RegEx"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = EncodeText(rview["TargetName"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = EncodeText(rview["TargetTranslation"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				chkState = false;
				// DBNull counts as false; any other value is cast to bool, and a non-bool value
				// throws and is wrapped below.
				if (rview["ShouldApply"] != System.DBNull.Value)
				{
					chkState = (bool)rview["ShouldApply"];
				}
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw(GetBoolColumnText(chkState));
				_xmlWriter.WriteEndElement();

				chkState = false;
				if (rview["OutputDefault"] != System.DBNull.Value)
				{
					chkState = (bool)rview["OutputDefault"];
				}
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw(GetBoolColumnText(chkState));
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteAttributeString("align", "right");
				// Every text mapping row reports Information severity, passing the enum's integer
				// as text together with its display name.
				sStr = GetSeverityHTML(((int)enumMessageSeverity.Information).ToString(), Utilities.GetMessageSeverityName(enumMessageSeverity.Information));
				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();
			}
			catch (VelteviaException wex)
			{
				wex.TraceError();
				throw wex;
			}
			catch (Exception ex)
			{
				VelteviaException wex = new VelteviaException(ex);
				wex.ProcessError();
				throw wex;
			}
		}

		/// <summary>
		/// Write shape mapping headers 
		/// </summary>
		private void WriteHeaderShapeMapping()
		{
			this._xmlWriter.WriteStartElement("tr");
			this._xmlWriter.WriteAttributeString("class", "TblHeader");

			int iWidth;
			string sName;

			DataTable objTable = GUILanguage.Instance.GridHeaderSource("headerGridShapeMapping");

			foreach (DataRow row in objTable.Rows)
			{
				// Shape columns default to 100px instead of the 50px used by the other two
				// headers.
				iWidth = 100;
				sName = row["name"].ToString();

				if (sName != "ID")
				{
					// Font is also widened here, so shape rows ID, VisioName, Font, ShouldExport
					// give no cell, 150px, 150px and 100px.
					if (sName == "TargetName" || sName == "VisioName" || sName == "RegEx" || sName == "Font")
					{
						iWidth = 150;
					}

					_xmlWriter.WriteRaw("<td style=\"WIDTH: " + iWidth + "px;\" class=\"HeadCell\">" + row["value"] + "</td>");
				}
			}

			_xmlWriter.WriteRaw("<td style=\"WORD-WRAP: break-word;\" align=\"right\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgSeverity") + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td>"); ;
			this._xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Write the shape mapping report
		/// </summary>
		private void WriteShapeMapping()
		{
			bool bHasRows = false;

			try
			{
				WriteTableSection();
				WriteHeaderShapeMapping();

				DataView objShapeMaps =  _MappingData.Tables["shapes"].DefaultView;

				if (objShapeMaps.Count > 0)
				{
					// Shape rows are ordered by VisioName, the first column written for each row.
					objShapeMaps.Sort = "VisioName ASC";

					int rowCount = 0;
					foreach(DataRowView rview in objShapeMaps)
					{
						this._xmlWriter.WriteStartElement("tr");
						if ((rowCount % 2) != 0) this._xmlWriter.WriteAttributeString("bgcolor", AlternateColor); 

						this.WriteShapeMapRow(rview);

						this._xmlWriter.WriteEndElement();
						rowCount++;
					}
					bHasRows = true;
				}

				WriteTableEnd();

				if (!bHasRows)
				{
					_xmlWriter.WriteRaw(GUILanguage.Instance.GetMessageString("none"));
				}

				_xmlWriter.WriteRaw("<hr>");
			}
			catch (VelteviaException wex)
			{
				wex.TraceError();
				throw wex;
			}
			catch (Exception ex)
			{
				VelteviaException wex = new VelteviaException(ex);
				wex.ProcessError();
				throw wex;
			}
		}

		/// <summary>
		/// Write the shape mapping detail
		/// </summary>
		private void WriteShapeMapRow(DataRowView rview)
		{
			string sStr;
			bool chkState;
			int nColor;

			try
			{
				_xmlWriter.WriteStartElement("td");
				// Cell order is VisioName, TargetName, TargetTranslation, ShouldExport,
				// IsJoinSplit, IsReference, OutputDefault, ShapeColor, RegEx, Font, then severity,
				// and it must match the header grid.
				sStr = EncodeText(rview["VisioName"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = EncodeText(rview["TargetName"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = EncodeText(rview["TargetTranslation"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				chkState = false;
				if (rview["ShouldExport"] != System.DBNull.Value)
				{
					chkState = (bool)rview["ShouldExport"];
				}
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw(GetBoolColumnText(chkState));
				_xmlWriter.WriteEndElement();

				chkState = false;
				if (rview["IsJoinSplit"] != System.DBNull.Value)
				{
					chkState = (bool)rview["IsJoinSplit"];
				}
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw(GetBoolColumnText(chkState));
				_xmlWriter.WriteEndElement();

				chkState = false;
				if (rview["IsReference"] != System.DBNull.Value)
				{
					chkState = (bool)rview["IsReference"];
				}
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw(GetBoolColumnText(chkState));
				_xmlWriter.WriteEndElement();

				chkState = false;
				if (rview["OutputDefault"] != System.DBNull.Value)
				{
					chkState = (bool)rview["OutputDefault"];
				}
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw(GetBoolColumnText(chkState));
				_xmlWriter.WriteEndElement();

				// A null colour and a stored 0 both leave the colour cell without a background.
				nColor = 0;
				if (rview["ShapeColor"] != System.DBNull.Value)
				{
					nColor = (int)rview["ShapeColor"];
				}
				_xmlWriter.WriteStartElement("td");
				if (nColor != 0)
				{
					// The int is read as 32-bit ARGB and rendered as an HTML hex colour; for
					// example 16711680 (0x00FF0000) gives "#FF0000", because ToHtml ignores alpha.
					this._xmlWriter.WriteAttributeString("bgcolor", ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(nColor)));
				}
				// The cell carries only a space, so the background colour is its whole content.
				_xmlWriter.WriteRaw("&nbsp;");
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = EncodeText(rview["RegEx"].ToString());
				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = EncodeText(rview["Font"].ToString());
				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteAttributeString("align", "right");
				sStr = GetSeverityHTML(((int)enumMessageSeverity.Information).ToString(), Utilities.GetMessageSeverityName(enumMessageSeverity.Information));
				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();
			}
			catch (VelteviaException wex)
			{
				wex.TraceError();
				throw wex;
			}
			catch (Exception ex)
			{
				VelteviaException wex = new VelteviaException(ex);
				wex.ProcessError();
				throw wex;
			}
		}

		/// <summary>
		/// Write the attribute mapping report
		/// </summary>
		private void WriteAttributeMapping()
		{
			bool bHasRows = false;

			try
			{
				WriteTableSection();
				WriteHeaderAttributeMapping();

				// Reads from _AttributeData, not _MappingData, so this section needs the separate
				// attribute set.
				DataView objAttributeMaps =  _AttributeData.Tables["attributes"].DefaultView;

				if (objAttributeMaps.Count > 0)
				{
					// ShapeName sorts first, ascending by default, then AttributeName within each
					// shape; shapes B/x, A/z and A/y come out as A/y, A/z, B/x.
					objAttributeMaps.Sort = "ShapeName, AttributeName ASC";

					int rowCount = 0;
					foreach(DataRowView rview in objAttributeMaps)
					{
						this._xmlWriter.WriteStartElement("tr");
						if ((rowCount % 2) != 0) this._xmlWriter.WriteAttributeString("bgcolor", AlternateColor); 

						this.WriteAttributeMapRow(rview);

						this._xmlWriter.WriteEndElement();
						rowCount++;
					}
					bHasRows = true;
				}

				WriteTableEnd();

				if (!bHasRows)
				{
					_xmlWriter.WriteRaw(GUILanguage.Instance.GetMessageString("none"));
				}

				_xmlWriter.WriteRaw("<hr>");
			}
			catch (VelteviaException wex)
			{
				wex.TraceError();
				throw wex;
			}
			catch (Exception ex)
			{
				VelteviaException wex = new VelteviaException(ex);
				wex.ProcessError();
				throw wex;
			}
		}

		/// <summary>
		/// Write attribute mapping headers 
		/// </summary>
		private void WriteHeaderAttributeMapping()
		{
			this._xmlWriter.WriteStartElement("tr");
			this._xmlWriter.WriteAttributeString("class", "TblHeader");

			int iWidth;
			string sName;

			DataTable objTable = GUILanguage.Instance.GridHeaderSource("headerGridAttributeDefinition");

			foreach (DataRow row in objTable.Rows)
			{
				iWidth = 50;
				sName = row["name"].ToString();

				if (sName != "ID")
				{
					// Widths follow the text header: 50px by default and 150px for TargetName,
					// VisioName and RegEx.
					if (sName == "TargetName" || sName == "VisioName" || sName == "RegEx")
					{
						iWidth = 150;
					}

					_xmlWriter.WriteRaw("<td style=\"WIDTH: " + iWidth + "px;\">" + row["value"] + "</td>");
				}
			}

			_xmlWriter.WriteRaw("<td style=\"WORD-WRAP: break-word;\" align=\"right\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgSeverity") + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td>"); ;
			this._xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Write the attribute mapping detail
		/// </summary>
		private void WriteAttributeMapRow(DataRowView rview)
		{
			string sStr;
			bool chkState;

			try
			{
				_xmlWriter.WriteStartElement("td");
				// Cell order is ShapeName, AttributeName, AttributeTranslation, TargetXmlNodeName,
				// TypeName, Default, Minimum, Maximum, Editable, Visible, then severity.
				sStr = EncodeText(rview["ShapeName"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = EncodeText(rview["AttributeName"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = EncodeText(rview["AttributeTranslation"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = EncodeText(rview["TargetXmlNodeName"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = EncodeText(rview["TypeName"].ToString());

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = String.Empty;

				// Default, Minimum and Maximum are read only when not DBNull, so a null shows as a
				// non-breaking space; other values are written in their ToString form.
				if (rview["Default"] != System.DBNull.Value)
				{
					sStr = EncodeText(rview["Default"].ToString());
				}

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = String.Empty;

				if (rview["Minimum"] != System.DBNull.Value)
				{
					sStr = EncodeText(rview["Minimum"].ToString());
				}

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sStr = String.Empty;

				if (rview["Maximum"] != System.DBNull.Value)
				{
					sStr = EncodeText(rview["Maximum"].ToString());
				}

				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();

				chkState = false;
				// Editable and Visible follow the same rule as the other flag columns, with DBNull
				// shown as false.
				if (rview["Editable"] != System.DBNull.Value)
				{
					chkState = (bool)rview["Editable"];
				}
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw(GetBoolColumnText(chkState));
				_xmlWriter.WriteEndElement();

				chkState = false;
				if (rview["Visible"] != System.DBNull.Value)
				{
					chkState = (bool)rview["Visible"];
				}
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw(GetBoolColumnText(chkState));
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteAttributeString("align", "right");
				sStr = GetSeverityHTML(((int)enumMessageSeverity.Information).ToString(), Utilities.GetMessageSeverityName(enumMessageSeverity.Information));
				if (sStr.Length == 0) sStr = "&nbsp;";
				_xmlWriter.WriteRaw(sStr);
				_xmlWriter.WriteEndElement();
			}
			catch (Exception ex)
			{
				// This method has a single catch, so any exception, including a VelteviaException,
				// is wrapped in a new VelteviaException and processed before rethrowing.
				VelteviaException wex = new VelteviaException(ex);
				wex.ProcessError();
				throw wex;
			}
		}
	}
	#endregion
}
