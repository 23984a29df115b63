using System;
using System.Data;
using System.Net;
using TelveBex;
using TelveBex.Reporting;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using Visio = Microsoft.Office.Interop.Visio;

namespace TelveBex.Reporting.HTML
{
	/// <summary>
	/// Creates an HTML report on the results of shape validation
	/// </summary>
	public class HtmlValidationShapeReport : HtmlVelteviaReport
	{
		/// <summary>
		/// name of column for severity ID
		/// </summary>
		private const string COL_SEVERITY_ID = "SeverityId";

		/// <summary>
		/// name of column for severity
		/// </summary>
		private const string COL_SEVERITY = "Severity";

		/// <summary>
		/// Type of a mapping (text/shape), kept in the MapType column
		/// </summary>
		private enum enumMapType
		{
			MAP_TEXT,
			MAP_SHAPE
		}

		/// <summary>
		/// Width of the 'shape name' column
		/// </summary>
		private const int COLWidthShapeName = 180;

		/// <summary>
		/// Width of the 'mapping match' columns
		/// </summary>
		private const int COLWidthShapeMatch = 70;

		/// <summary>
		/// Width of the 'shape text' column
		/// </summary>
		private const int COLWidthShapeText = 270;

		/// <summary>
		/// Width of the 'severity' column
		/// </summary>
		private const int COLWidthSeverity = 95;

		/// <summary>
		/// The name of the exported diagram
		/// </summary>
		private string _DiagramFileName;

		/// <summary>
		/// Holds the report data
		/// </summary>
		private DataTable _ReportData;

		/// <summary>
		/// Initializes a new instance of the HTMLValidationShapeReport class.
		/// </summary>
		public HtmlValidationShapeReport()
		{
		}

		/// <summary>
		/// Sets the name of the exported diagram
		/// </summary>
		public string DiagramFileName
		{
			set
			{
				this._DiagramFileName = value;
			}
		}

		/// <summary>
		/// Title of the report
		/// </summary>
		protected override string ReportTitle
		{
			get
			{
                return GUILanguage.Instance.GetMessageString("titleValidShapeRep");
			}
		}

        protected override string ExportName
        {
            get
            {
                return "ValidationLinesReport";
            }
        }

		/// <summary>
		/// A header element of the report
		/// </summary>
		protected override string ReportHeader
		{
			get
			{
                return GUILanguage.Instance.GetMessageString("headValidShapeRep");
			}
		}

		/// <summary>
		/// A second header element of the report
		/// </summary>
		protected override string ReportHeader2
		{
			get
			{
                return GUILanguage.Instance.GetMessageString("headValidShapeRep2");
			}
		}


		/// <summary>
		/// Creates the File Information row
		/// </summary>
		protected override void WriteFileInfo()
		{
            // The file name is HTML-encoded because it comes from the diagram; the message strings
            // are written raw.
            this._xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgVisioFileN") + " : </b>"
				+ WebUtility.HtmlEncode(this._DiagramFileName) + "<br />");
            // The "f" format gives the full date with a short time in the current culture, taken
            // at the moment the report is written.
            this._xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgExpTime") + " : </b>"
				+ DateTime.Now.ToString("f") + "<br />");
		}
		
		/// <summary>
		/// Writes the Table of Contents links to the document
		/// </summary>
		protected override void WriteTableOfContents()
		{
			if(this._ReportData != null)
			{
				string strCurrPage = null;
				// The view is sorted so that rows of the same section are adjacent; the loop
				// writes a link only when the name changes, which gives one link per distinct
				// section.
				this._ReportData.DefaultView.Sort = "SectionName ASC";
				int i = 1;
				foreach(DataRowView row in this._ReportData.DefaultView)
				{
					// strCurrPage starts as null, so the first row always differs from it and
					// always produces a link.
					if(row["SectionName"].ToString() != strCurrPage)
					{
						strCurrPage = row["SectionName"].ToString();
                        this._xmlWriter.WriteRaw("<h5><a href=#Page" + i.ToString() + ">" + WebUtility.HtmlEncode(strCurrPage) + "</a></h5>");
						i++;
					}
				}
			}
		}
	
		/// <summary>
		/// Create the report body. Separated from Create() to allow derivatives to Create with their own 
		/// special headers.
		/// </summary>
		protected override void WriteSections()
		{
			try
			{
				// Both a null table and an empty one lead to the single no-data row; the separator
				// and the drawing explorer tip are written in either case.
				if(this._ReportData != null && this._ReportData.Rows.Count > 0)
				{
					int i = 1;
					// Sections are taken from a distinct, ascending list of section names, so each
					// page appears once and in the same order as in the table of contents.
					DataTable distinctSect = Utilities.DistinctTable(this._ReportData, "SectionName", "ASC");
					foreach(DataRow hdrRow in distinctSect.Rows)
					{
						WriteStartSection("Page" + i.ToString(),  hdrRow["SectionName"].ToString());
						// Section names are escaped before being quoted in the filter, so a page
						// named O'Brien becomes O''Brien and does not end the literal early. Rows
						// within a section are ordered by shape name.
						WriteSection(this._ReportData.Select("SectionName='" + EscapeFilterValue(hdrRow["SectionName"].ToString())
									+ "'", "SName ASC"));
						WriteEndSection();

						WriteTableOfContentsLink();
						WriteEmptyRow();
						i++;
					}
				}
				else
				{
					WriteAttributes("tr", "MainDataTbl");
					WriteStart("td");
					this._xmlWriter.WriteRaw(GUILanguage.Instance.GetMessageString("msgVMRepNoData"));
					WriteEnd(); /*td*/
					WriteEnd();	/*tr*/
				}

				WriteEmptyRow();

				WriteHowToFindShapesNote();
			}
			catch(VelteviaException bexc)
			{
				// A VelteviaException is only traced, not processed again, before it is passed up.
				bexc.TraceError();
				throw bexc;
			}
			catch(Exception e)
			{
				// Other exceptions are wrapped and processed here so callers only ever see
				// VelteviaException from this method.
				VelteviaException bexc = new VelteviaException(e);
				bexc.ProcessError();
				throw bexc;
			}
		}

		/// <summary>
		/// A note explaining that shapes can be found in the visio drawing explorer
		/// </summary>
		private void WriteHowToFindShapesNote()
		{
			WriteAttributes("tr", "MainDataTbl");
			WriteStart("td");
			this._xmlWriter.WriteRaw("<hr>");
			WriteEnd();
			WriteEnd();

			WriteAttributes("tr", "MainDataTbl");
			WriteStart("td");
			this._xmlWriter.WriteRaw(GUILanguage.Instance.GetMessageString("msgTipVisioDrawExplorer"));
			WriteEnd();
			WriteEnd();
		}

		/// <summary>
		/// Method to write the header row of a section
		/// </summary>
		private void WriteSectionHeader()
		{
			WriteAttributes("tr", "TblHeader");
            this._xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeName.ToString() + "px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgShapeName") + "</td>");
            this._xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeText.ToString() + "px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgShapeText") + "</td>");
			this._xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeName.ToString() + 
				"px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + 
                GUILanguage.Instance.GetMessageString("msgTargetShape") + "</td>");
			this._xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeMatch.ToString() + 
				"px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + 
				GUILanguage.Instance.GetMessageString("msgMappingType") + "</td>");
			this._xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeMatch.ToString() + 
				"px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + 
				GUILanguage.Instance.GetMessageString("msgColorMatch") + "</td>");
			this._xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeMatch.ToString() + 
				"px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + 
				GUILanguage.Instance.GetMessageString("msgPatternMatch") + "</td>");
			this._xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeMatch.ToString() + 
				"px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + 
				GUILanguage.Instance.GetMessageString("msgFontMatch") + "</td>");
			this._xmlWriter.WriteRaw("<td style=\"WORD-WRAP: break-word;\" align=\"right\"" + 
				" class=\"HeadCell\">" + 
				GUILanguage.Instance.GetMessageString("msgSeverity") + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td>");
			WriteEnd();
		}

		/// <summary>
		/// Method to write the detail row of a section
		/// </summary>
		/// <param name="row">row to write</param>
		private void WriteSectionRow(DataRow row)
		{
			try
			{
                string strCell;
				// Write the Shape Name cell
				WriteStart("td");
				// Shape names, text and target names are encoded since they may contain markup
				// characters from the drawing.
				strCell = WebUtility.HtmlEncode(row["SName"].ToString());
				if(strCell.Length == 0)
				{
					// An empty cell is filled with a non-breaking space so the browser still draws
					// its borders and background.
					strCell = "&nbsp;";
				}
				this._xmlWriter.WriteRaw(strCell);
				WriteEnd();

				// Write the Shape Text cell
				WriteStart("td");
				strCell = WebUtility.HtmlEncode(row["SText"].ToString());
				if(strCell.Length == 0)
				{
					strCell = "&nbsp;";
				}
				this._xmlWriter.WriteRaw(strCell);
				WriteEnd();

				// Write the Target Name cell
				WriteStart("td");
				strCell = WebUtility.HtmlEncode(row["TName"].ToString());
				if(strCell.Length == 0)
				{
					strCell = "&nbsp;";
				}
				this._xmlWriter.WriteRaw(strCell);
				WriteEnd();

				// Write the Map Type of the mapping..
				int iMapType = (int)row["MapType"];
				if(iMapType == (int)enumMapType.MAP_TEXT)
				{
					WriteStart("td");
					strCell = GUILanguage.Instance.GetMessageString("msgMText");
					if(strCell.Length == 0)
					{
						strCell = "&nbsp;";
					}
					this._xmlWriter.WriteRaw(strCell);
					WriteEnd();
					// Text mappings have no colour, pattern or font comparison, so three
					// placeholder cells are written to keep the row at the same seven columns as
					// the header.
					this._xmlWriter.WriteRaw("<td>N/A</td>");
					this._xmlWriter.WriteRaw("<td>N/A</td>");
					this._xmlWriter.WriteRaw("<td>N/A</td>");
				}
				else if(iMapType == (int)enumMapType.MAP_SHAPE)
				{
					WriteStart("td");
					strCell = GUILanguage.Instance.GetMessageString("msgMShape");
					if(strCell.Length == 0)
					{
						strCell = "&nbsp;";
					}
					this._xmlWriter.WriteRaw(strCell);
					WriteEnd();

					// Write the Color match row
				    bool bMapColor = false;
					if(row["IsSColor"] != System.DBNull.Value)
					{
						bMapColor = (bool)row["IsSColor"];
					}
					WriteStart("td");
					this._xmlWriter.WriteRaw(GetBoolColumnText(bMapColor));
					WriteEnd();

					// Write the Pattern match row
					bool bMapPattern = false;
					if(row["IsSColor"] != System.DBNull.Value)
					{
						bMapPattern = (bool)row["IsSPattern"];
					}
					WriteStart("td");
					this._xmlWriter.WriteRaw(GetBoolColumnText(bMapPattern));
					WriteEnd();

					// Write the Font match row
					bool bMapFont = false;
					if(row["IsSColor"] != System.DBNull.Value)
					{
						bMapFont = (bool)row["IsSFont"];
					}
					WriteStart("td");
					this._xmlWriter.WriteRaw(GetBoolColumnText(bMapFont));
					WriteEnd();

				}
				// Write the severity row
				WriteStart("td", "align", "right");
                // The severity ID and name are both passed on; the name was resolved when the
                // record was added, not when the report is written.
                strCell = GetSeverityHTML(row[COL_SEVERITY_ID].ToString(), row[COL_SEVERITY].ToString());
				if(strCell.Length == 0)
				{
					strCell = "&nbsp;";
				}
				this._xmlWriter.WriteRaw(strCell);
				WriteEnd();
			}
			catch(VelteviaException bexc)
			{
				bexc.TraceError();
				throw bexc;
			}
			catch(Exception e)
			{
				VelteviaException bexc = new VelteviaException(e);
				bexc.ProcessError();
				throw bexc;
			}
		}

		private void WriteSection(DataRow[] recs)
		{		
			try
			{
				// The table is rebuilt per section, so each page gets its own header row.
				WriteStart("table style=\"WORD-WRAP: break-word;\"", "width", "100%", "border", "0", "CellSpacing", "0");
				WriteSectionHeader();

				if(recs != null && recs.Length > 0)
				{
					int alternate = 0; // alternate the rows
					foreach(DataRow row in recs)
					{
						WriteStart("tr");
                        // Only odd rows get the alternate background, so the first row of each
                        // section is always plain.
                        if (alternate % 2 != 0) WriteAttribute("bgcolor", AlternateColor);
						WriteSectionRow(row);
						WriteEnd();
						alternate++;
					}			
				}
				else
				{
					// A section reached with no matching rows still gets a row so the table is
					// never left with only a header.
					WriteStart("tr");
					// The span of 7 matches the seven header cells written by WriteSectionHeader;
					// it must change if a column is added or removed.
					this._xmlWriter.WriteRaw("<td colspan=\"7\" >" + GUILanguage.Instance.GetMessageString("none") + "</td>");
					WriteEnd();
				}
				WriteTableEnd();
			}
			catch(VelteviaException bexc)
			{
				bexc.TraceError();
				throw bexc;
			}
			catch(Exception e)
			{
				VelteviaException bexc = new VelteviaException(e);
				bexc.ProcessError();
				throw bexc;
			}
		}

		/// <summary>
		/// Initializes the report data table
		/// </summary>
		private void InitializeReportData()
		{
			// Text columns without a type default to string; MapType and SeverityId are int and
			// the three match flags are bool.
			this._ReportData = new DataTable("ValidationShapeReportData");

			this._ReportData.Columns.Add("SName");
			this._ReportData.Columns.Add("SText");
			this._ReportData.Columns.Add("TName");
			this._ReportData.Columns.Add("SectionName");
			this._ReportData.Columns.Add("MapType",typeof(int));
			this._ReportData.Columns.Add("IsSColor",typeof(bool));
			this._ReportData.Columns.Add("IsSFont",typeof(bool));
			this._ReportData.Columns.Add("IsSPattern",typeof(bool));
			this._ReportData.Columns.Add(HtmlValidationShapeReport.COL_SEVERITY_ID, typeof(int));
			this._ReportData.Columns.Add(HtmlValidationShapeReport.COL_SEVERITY);
		}

		/// <summary>
		/// Escapes a value for use inside a quoted DataTable filter expression
		/// </summary>
		/// <param name="value">value to escape</param>
		/// <returns>the escaped value</returns>
		private static string EscapeFilterValue(string value)
		{
			// A null value is passed through unchanged; only single quotes are doubled, as
			// DataTable filter expressions require inside quoted strings.
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Adds one record to the report table
		/// </summary>
		/// <param name="SectionName">The section to which this shape belongs</param>
		/// <param name="MapType">Type of the mapping (text/shape)</param>
		/// <param name="ShapeName">Name of the shape (its 'NameU')</param>
		/// <param name="ShapeText">Text of the shape</param>
		/// <param name="TargetName">Target item of the mapping</param>
		/// <param name="MapColor">true if the color matches, false if not</param>
		/// <param name="MapPattern">true if the pattern matches, false if not</param>
		/// <param name="MapFont">true if the font matches, false if not</param>
		/// <param name="enumMsgSeverity">the type of error</param>
		private void AddReportRecord(string SectionName, int MapType, 
                                    string ShapeName, string ShapeText, string TargetName, 
									bool MapColor, bool MapPattern, bool MapFont, 
									enumMessageSeverity enumMsgSeverity)
		{
			// The table is created lazily on the first record, so a report with nothing added
			// keeps _ReportData null and WriteSections falls through to the no-data row.
			if(this._ReportData == null)
			{
				InitializeReportData();
			}
			// A row is added only for a section and shape name pair not already present, so the
			// first call for a shape wins and later ones, including a text mapping after a shape
			// mapping, are dropped. Both values are escaped because they sit inside quoted filter
			// literals.
			if(this._ReportData.Select("SectionName='" + EscapeFilterValue(SectionName) + "' AND SName='" + EscapeFilterValue(ShapeName) + "'").Length == 0)
			{
				DataRow row = this._ReportData.NewRow();
				row["SectionName"] = SectionName;
				row["SName"] = ShapeName;
				row["SText"] = ShapeText;
				row["TName"] = TargetName;
				row["MapType"] = MapType;
				row["IsSColor"] = MapColor;
				row["IsSFont"] = MapFont;
				row["IsSPattern"] = MapPattern;
				// The severity is stored both as its numeric value and as its display name so the
				// HTML can be built from either.
				row[HtmlValidationShapeReport.COL_SEVERITY_ID] = (int)enumMsgSeverity;
				row[HtmlValidationShapeReport.COL_SEVERITY] = Utilities.GetMessageSeverityName(enumMsgSeverity);
				this._ReportData.Rows.Add(row);
			}
		}

		/// <summary>
		/// Add a shape mapping record to the report
		/// </summary>
		/// <param name="SectionName">The section to which this mapping belongs</param>
		/// <param name="ShapeName">The source shape</param>
        /// <param name="ShapeText">Text of the source shape</param>
		/// <param name="TargetName">The target data source</param>
		/// <param name="MapColor">true when mapping color, false otherwise</param>
		/// <param name="MapPattern">true when mapping pattern, false otherwise</param>
		/// <param name="MapFont">true when mapping font, false otherwise</param>
        public void AddShapeMapping(string SectionName, string ShapeName, string ShapeText,
                                    string TargetName, bool MapColor, bool MapPattern, bool MapFont)
		{
            // Shape mappings are always recorded with Information severity.
            AddReportRecord(SectionName, (int)enumMapType.MAP_SHAPE, ShapeName, ShapeText,
				TargetName, MapColor, MapPattern, MapFont, enumMessageSeverity.Information);
		}

		/// <summary>
		/// Add a text mapping record to the report
		/// </summary>
		/// <param name="SectionName">The section to which this mapping belongs</param>
		/// <param name="ShapeName">The source shape</param>
        /// <param name="ShapeText">Text of the source shape</param>
		/// <param name="TargetName">The target data source</param>
        public void AddTextMapping(string SectionName, string ShapeName, string ShapeText, string TargetName)
		{
			// Text mappings carry no match flags, so all three are stored as false and shown as
			// N/A.
			AddReportRecord(SectionName, (int)enumMapType.MAP_TEXT, ShapeName, ShapeText,
				TargetName, false, false, false, enumMessageSeverity.Information);
		}

        protected override void InitReportCreation()
        {
            base.InitReportCreation();
            // With no rows there are no sections to link to, so the table of contents is switched
            // off before the base class writes the report.
            if((this._ReportData == null) || (this._ReportData.Rows.Count == 0))
            {
                this._WriteTableOfContents = false;
            }
            
        }
    }
}
