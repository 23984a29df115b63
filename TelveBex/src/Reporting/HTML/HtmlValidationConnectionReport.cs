/*
 * Collects line-connection findings for a diagram into an in-memory DataTable and renders them as
 * an HTML report through the inherited _xmlWriter. Three public Add methods append rows tagged
 * with a connection type (0, 1 or 2) and Warning severity, and the first add creates the table.
 * The overrides then write the report parts: file info, a table of contents with one link per
 * distinct SectionName, and one anchored section per distinct SectionName. Each section has three
 * subtables, one per connection type. Both the contents and the sections sort sections by name
 * ascending, so the Nth link and the "PageN" anchor refer to the same section.
 */
using System;
using System.Data;
using System.Net;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Reporting.HTML
{
	public class HtmlValidationConnectionReport : HtmlVelteviaReport
	{
		/// <summary>
		/// Column names shared by InitializeReportData, AddReportRecord and WriteConnectionRow, so
		/// the schema and the readers stay in step.
		/// </summary>
		private const string COL_SEVERITY_ID = "SeverityId";
		private const string COL_SEVERITY = "Severity";

		#region "Members"
		//Column widths for the shape list table
		private const int COLWidthShapeName = 180;
		private const int COLWidthShapeMatch = 70;
		/// <summary>
		/// COLWidthShapeName sizes both the connection name and node text header cells, and
		/// COLWidthShapeText sizes the connection text cell.
		/// </summary>
		private const int COLWidthShapeText = 270;
		private const int COLWidthSeverity = 95;

		/// <summary>
		/// Has only a setter; WriteFileInfo HTML-encodes it before writing it raw.
		/// </summary>
		private string  _DiagramFileName;
		/// <summary>
		/// Stays null until the first Add call, so every reader checks it for null.
		/// </summary>
		private DataTable _ReportData;
		/// <summary>
		/// Defaults to true, so WriteSections appends the closing tip unless a caller turns it off.
		/// </summary>
		private bool _bWriteNote = true;
		#endregion "Members"

		#region "Constructor"
		public HtmlValidationConnectionReport()
		{
		}
		#endregion "Constructor"

		#region "Properties"
		public bool WriteNote
		{
			get {return _bWriteNote;}
			set {_bWriteNote = value;}
		}
		public string DiagramFileName  
		{ 
			set {_DiagramFileName = value;}
		}
		protected override string ReportTitle
		{
			get { return GUILanguage.Instance.GetMessageString("titleValidLineRep");}
		}
		protected override string ExportName
		{
			get { return "ValidationConnectionReport";}
		}
		//Used for main report page
		protected override string ReportHeader
		{
			get { return GUILanguage.Instance.GetMessageString("headValidLineRep");}
		}
		protected override string ReportHeader2
		{
			get { return GUILanguage.Instance.GetMessageString("headValidLineRep2");}
		}
		#endregion "Properties"

		#region "Overrides"
		/// <summary>
		/// The export time is taken when this method runs and is formatted with the "f" pattern
		/// (long date, short time) of the current culture.
		/// </summary>
		protected override void WriteFileInfo()
		{
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgVisioFileN") 
				+ " : </b>" + WebUtility.HtmlEncode(_DiagramFileName) + "<br />");
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgExpTime") 
				+ " : </b>" + System.DateTime.Now.ToString("f") + "<br />");
		}
		protected override void WriteTableOfContents()
		{
			try
			{
				if(_ReportData != null)
				{
					string sCurGroup = null;

					// Setting the sort changes _ReportData.DefaultView itself, and the order must
					// match DistinctTable's ascending sort in WriteSections. For example, sections
					// B, A, A become A, A, B, so A links to #Page1 and B to #Page2.
					_ReportData.DefaultView.Sort = "SectionName ASC";
					int curPageNum =1;
					foreach(DataRowView rec in _ReportData.DefaultView)
					{
						// Each row is compared only with the one before it, so the sort above is
						// what groups equal names; a new name emits one link and advances the page
						// number.
						if(rec["SectionName"].ToString() != sCurGroup)
						{
							sCurGroup = rec["SectionName"].ToString();
							_xmlWriter.WriteRaw("<h5><a href=#Page" + curPageNum.ToString() + ">" 
								+ WebUtility.HtmlEncode(sCurGroup) + "</a></h5>");
							curPageNum += 1;
						}
					}
				}
			}
			catch(Exception exc)
			{
				// Any failure is wrapped, processed and rethrown as a VelteviaException.
				VelteviaException excVeltevia = new VelteviaException(exc);
				excVeltevia.ProcessError();
				throw excVeltevia;
			}
		}
		/// <summary>
		/// Copies the schema, walks a view sorted on DistinctColumn, and keeps the first row of
		/// each run of equal values. Values are compared as strings, so DBNull counts as "".
		/// Because the starting value is null, the first row is always kept: A, A, B yields two
		/// rows.
		/// </summary>
		private DataTable DistinctTable(DataTable sourceTable, string DistinctColumn, string Sort)
		{
			//clone structure of table 
			DataTable dtFinalTable= sourceTable.Clone();

			//define view
			DataView dtvTable= new DataView(sourceTable);
			dtvTable.Sort= DistinctColumn + " " + Sort;

			string CurrentValue=null;
			//remove duplicates
			foreach(DataRowView drFilter in dtvTable)
			{
				if(CurrentValue != drFilter[DistinctColumn].ToString())
				{
					DataRow drNew = dtFinalTable.NewRow();
					// Copies by position, which works because Clone gives the new table the same
					// column order.
					for (int n = 0; n < drNew.ItemArray.Length; n++)
					{
						drNew[n] = drFilter[n];
					}
					dtFinalTable.Rows.Add(drNew);
					CurrentValue = drFilter[DistinctColumn].ToString();
				}
			}
			return dtFinalTable;
		}

		protected override void WriteSections()
		{
			try
			{
				if(_ReportData != null && _ReportData.Rows.Count>0)
				{
					int curPageNum =1;
					
					DataTable DistinctTab = DistinctTable(_ReportData,"SectionName","ASC");
					
					foreach(DataRow rec in DistinctTab.Rows)
					{
						// Doubling single quotes escapes them inside the Select filter literal, so
						// O'Neil becomes 'O''Neil' rather than ending the string early.
						string sSectionFilter = rec["SectionName"].ToString().Replace("'", "''");
						WriteStartSection("Page" + curPageNum.ToString(), rec["SectionName"].ToString());
						// Arguments go in the order not connected (ConType 0), without TO (2),
						// without FROM (1); each group is sorted by line name.
						WriteSection(_ReportData.Select("SectionName='" + sSectionFilter + "' and ConType=0","LName ASC"),
							_ReportData.Select("SectionName='" + sSectionFilter + "' and ConType=2","LName ASC"),
							_ReportData.Select("SectionName='" + sSectionFilter + "' and ConType=1","LName ASC"));
						WriteEndSection();
						WriteTableOfContentsLink();
						WriteEmptyRow();
						curPageNum += 1;
					}
				}
				else
				{
					// With no rows recorded, a single localized no-data row is written in place of
					// the sections.
					_xmlWriter.WriteStartElement("tr");
					_xmlWriter.WriteAttributeString("class","MainDataTbl");	
					_xmlWriter.WriteStartElement("td");
					_xmlWriter.WriteRaw(GUILanguage.Instance.GetMessageString("msgVCRepNoData")); 
					_xmlWriter.WriteEndElement(); 
					_xmlWriter.WriteEndElement(); 
				}
				WriteEmptyRow();
				if(WriteNote)
				{
					WriteHowToFindShapesNote();
				}
			}
			catch(VelteviaException Exc)
			{
				// An exception that is already a VelteviaException is only traced and rethrown, so
				// it is not wrapped a second time.
				Exc.TraceError();
				throw Exc;
			}
			catch(Exception exc)
			{
				VelteviaException excVeltevia = new VelteviaException(exc);
				excVeltevia.ProcessError();
				throw excVeltevia;
			}
		}
		/// <summary>
		/// Writes a horizontal rule row followed by a localized tip row.
		/// </summary>
		private void WriteHowToFindShapesNote()
		{
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class","MainDataTbl");
			_xmlWriter.WriteStartElement("td");
			_xmlWriter.WriteRaw("<hr>");
			_xmlWriter.WriteEndElement();
			_xmlWriter.WriteEndElement();

			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class","MainDataTbl");
			_xmlWriter.WriteStartElement("td");
			_xmlWriter.WriteRaw(GUILanguage.Instance.GetMessageString("msgTipVisioDrawExplorer"));
			_xmlWriter.WriteEndElement();
			_xmlWriter.WriteEndElement();
		}
		/// <summary>
		/// Used to write connection table header row
		/// </summary>
		private void WriteConnectionsTableHeader(int connType)
		{
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class","TblHeader");

			_xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeName.ToString() + "px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgConName") + "</td>");
			_xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeText.ToString() + "px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgConText") + "</td>");
			// Types 1 and 2 carry a connecting node and get an extra node text column; type 0 has
			// no node because AddConnectionNotConnected stores null there.
			if(connType != 0)
			{
				_xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeName.ToString() + "px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgNodeText") + "</td>");
			}
			// The severity header has no fixed width, so it takes the remaining space; the
			// trailing non-breaking spaces pad it away from the right edge.
			_xmlWriter.WriteRaw("<td style=\"WORD-WRAP: break-word;\" align=\"right\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgSeverity") + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td>");
			_xmlWriter.WriteEndElement();
		}
		/// <summary>
		/// Used to write a single connection row based on the current 
		/// data row position
		/// </summary>
		private void WriteConnectionRow(DataRow row, int connType)
		{
			try
			{
				// Writes only the cells; WriteConnectionsTable opens and closes the enclosing tr.
				// The cell order must match the header written by WriteConnectionsTableHeader.
				_xmlWriter.WriteStartElement("td");
				// Values are HTML-encoded before WriteRaw. An empty value becomes &nbsp; so the
				// cell still renders with height and borders.
				string sText = WebUtility.HtmlEncode(row["LName"].ToString());
				if(sText.Length==0) 
				{
					sText = "&nbsp;";
				}
				_xmlWriter.WriteRaw(sText);
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("td");
				sText = WebUtility.HtmlEncode(row["LText"].ToString());
				if(sText.Length==0) 
				{
					sText = "&nbsp;";
				}
				_xmlWriter.WriteRaw(sText);
				_xmlWriter.WriteEndElement();

				if(connType != 0)
				{
					_xmlWriter.WriteStartElement("td");
					// The null node text stored for type 0 reads back as DBNull, whose ToString is
					// empty, so it becomes &nbsp;. This branch only runs for types 1 and 2,
					// though.
					sText = WebUtility.HtmlEncode(row["SText"].ToString());
					if(sText.Length==0) 
					{
						sText = "&nbsp;";
					}
					_xmlWriter.WriteRaw(sText);
					_xmlWriter.WriteEndElement();
				}

				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteAttributeString("align", "right");
				// Passes both the numeric severity id and its stored name, each as a string.
				sText = GetSeverityHTML(row[COL_SEVERITY_ID].ToString(), row[COL_SEVERITY].ToString());
				if(sText.Length==0)
				{
					sText = "&nbsp;";
				}
				_xmlWriter.WriteRaw(sText);
				_xmlWriter.WriteEndElement();

			}
			catch(VelteviaException Exc)
			{
				Exc.TraceError();
				throw Exc;
			}
			catch(Exception exc)
			{
				VelteviaException excVeltevia = new VelteviaException(exc);
				excVeltevia.ProcessError();
				throw excVeltevia;
			}
		}
		/// <summary>
		/// The subtables appear in the order without TO, without FROM, not connected, each under
		/// its own localized h3 heading and separated by empty rows.
		/// </summary>
		private void WriteSection(DataRow[] recsNC, DataRow[] recsNTO, DataRow[] recsNFrom)
		{
			try
			{
				_xmlWriter.WriteStartElement("table");
				_xmlWriter.WriteAttributeString("width","100%");
				_xmlWriter.WriteAttributeString("border","0");
				_xmlWriter.WriteAttributeString("CellSpacing","0");

				_xmlWriter.WriteStartElement("tr");
				_xmlWriter.WriteAttributeString("class","MainDataTbl");
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgConnNoTo") + "</h3></p>");
				WriteConnectionsTable(recsNTO,2);
				_xmlWriter.WriteEndElement();
				_xmlWriter.WriteEndElement();
				WriteEmptyRow();
				_xmlWriter.WriteStartElement("tr");
				_xmlWriter.WriteAttributeString("class","MainDataTbl");
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgConnNoFrom") + "</h3></p>");
				WriteConnectionsTable(recsNFrom,1);
				_xmlWriter.WriteEndElement();
				_xmlWriter.WriteEndElement();
				WriteEmptyRow();
				_xmlWriter.WriteStartElement("tr");
				_xmlWriter.WriteAttributeString("class","MainDataTbl");
				_xmlWriter.WriteStartElement("td");
				_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgConnNoCon") + "</h3></p>");
				WriteConnectionsTable(recsNC,0);
				_xmlWriter.WriteEndElement();
				_xmlWriter.WriteEndElement();
				WriteTableEnd();
			}
			catch(VelteviaException excB)
			{
				excB.TraceError();
				throw excB;
			}
			catch(Exception exc)
			{
				VelteviaException excVeltevia = new VelteviaException(exc);
				excVeltevia.ProcessError();
				throw excVeltevia;
			}
		}
		private void WriteConnectionsTable(DataRow[] recs, int connType)
		{
			try
			{
				_xmlWriter.WriteStartElement("table style=\"WORD-WRAP: break-word;\"");
				_xmlWriter.WriteAttributeString("width","100%");
				_xmlWriter.WriteAttributeString("border","0");
				_xmlWriter.WriteAttributeString("CellSpacing","0");

				//write table header
				WriteConnectionsTableHeader(connType);
				//write table body
				if(recs != null && recs.Length > 0)
				{
					int curRecNum=0;
					foreach(DataRow rec in recs)
					{
						_xmlWriter.WriteStartElement("tr");
						// Rows with odd indexes (the second, fourth and so on) get AlternateColor,
						// which produces striped rows.
						if(curRecNum%2 != 0)
						{
							_xmlWriter.WriteAttributeString("bgcolor", AlternateColor);
						}
						WriteConnectionRow(rec, connType);
						_xmlWriter.WriteEndElement();

						curRecNum += 1;
					}
				}
				else
				{
					_xmlWriter.WriteStartElement("tr");
					_xmlWriter.WriteRaw("<td colspan=\"" + (connType==0?2:3) + "\">" + GUILanguage.Instance.GetMessageString("none") + "</td>");
					_xmlWriter.WriteEndElement();
				}
				WriteTableEnd();
			}
			catch(VelteviaException exc)
			{
				exc.TraceError();
				throw exc;
			}
			catch(Exception exc)
			{
				VelteviaException excVeltevia = new VelteviaException(exc);
				excVeltevia.ProcessError();
				throw excVeltevia;
			}
		}
		/// <summary>
		/// ConType and SeverityId are typed int so the Select filters compare numbers; the other
		/// columns are untyped and default to string.
		/// </summary>
		private void InitializeReportData()
		{
			_ReportData = new DataTable("ValidationShapeReportData");
			_ReportData.Columns.Add("LName");
			_ReportData.Columns.Add("LText");
			_ReportData.Columns.Add("SText");
			_ReportData.Columns.Add("SectionName");
			_ReportData.Columns.Add("ConType",typeof(int));
			_ReportData.Columns.Add(COL_SEVERITY_ID, typeof(int));
			_ReportData.Columns.Add(COL_SEVERITY);
		}
		private void AddReportRecord(string SectionName
			, int ConType
			, string LineName
			, string LineText
			, string ConnectingNodeText
			, enumMessageSeverity enumMsgSeverity)
		{

			// The table is created lazily on the first record, which keeps _ReportData null when
			// nothing was reported.
			if(_ReportData == null)
			{
				this.InitializeReportData();
			}
			DataRow dr = _ReportData.NewRow();
			dr["SectionName"] = SectionName;
			dr["LName"]	= LineName;
			dr["LText"]	= LineText;
			dr["SText"]	= ConnectingNodeText;
			dr["ConType"]	= ConType;
			// Stores the enum's integer value plus its display name from Utilities, so the row
			// does not need the enum to render.
			dr[COL_SEVERITY_ID] = (int)(enumMsgSeverity);
			dr[COL_SEVERITY] = Utilities.GetMessageSeverityName(enumMsgSeverity);
			_ReportData.Rows.Add(dr);

		}
		/// <summary>
		/// Not-connected lines are stored as ConType 0 with no connecting node text.
		/// </summary>
		public void AddConnectionNotConnected(string SectionName, string LineName , string LineText )
		{
			this.AddReportRecord(SectionName,0,LineName,LineText,null,enumMessageSeverity.Warning);

		}
		/// <summary>
		/// Lines missing their TO end are stored as ConType 2, which WriteSection shows first.
		/// </summary>
		public void AddConnectionWithoutTO(string SectionName
			, string LineName
			, string LineText
			, string ConnectingNodeText)
		{
			this.AddReportRecord(SectionName,2,LineName,LineText,ConnectingNodeText,enumMessageSeverity.Warning);
		}
		/// <summary>
		/// Lines missing their FROM end are stored as ConType 1.
		/// </summary>
		public void AddConnectionWithoutFROM(string SectionName
			, string LineName
			, string LineText
			, string ConnectingNodeText)
		{
			this.AddReportRecord(SectionName,1,LineName,LineText,ConnectingNodeText,enumMessageSeverity.Warning);
		}
		protected override void InitReportCreation()
		{
			base.InitReportCreation();
			// After the base initialization, the table of contents is switched off when nothing
			// was recorded, since there would be no sections to link to.
			if(_ReportData == null || _ReportData.Rows.Count==0)
			{
				this._WriteTableOfContents = false;
			}
		}
		#endregion "Overrides"
	}
}
