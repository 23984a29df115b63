/*
 * Builds an HTML report of BPMN validation results. Callers add error records through
 * AddErrorMessage, which go into a DataTable created on first use, and they set the node counters
 * and the IsValid flag. The overridden hooks then write file info, a table of contents and the
 * sections from that data. Records are grouped by a section number stored as text, and the table
 * of contents and the detail pages both number pages from 2 upward in ascending section order, so
 * their anchors match. writeSummary lets another report reuse the summary row by passing in its
 * own writer.
 */
using System;
using System.Xml;
using System.Data;

using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Reporting.HTML
{
	/// <summary>
	/// HTML Validation BPMN Report Class
	/// </summary>
	public class HtmlValidationBPMNReport: HtmlVelteviaReport
	{     
		#region Constants
      /// <summary>
      /// Column names of the record cache. COL_SEC_NAME holds the enumSections value as a string,
      /// which is later turned back into a number with int.Parse to index _saSectionNames and to
      /// cast back to the enum.
      /// </summary>
      private const string COL_SEC_NAME = "SecName";
      private const string COL_SNAME = "SName";
      private const string COL_STYPE = "SType";
      private const string COL_STEXT = "SText";
		private const string COL_SMAPNAME = "SMapName";
      private const string COL_ERROR_MSG = "ErrorMsg";
      private const string COL_SEVERITY_ID = "SeverityId";
      private const string COL_SEVERITY = "Severity";
      /// <summary>
      /// Appended to column names to build DataView and Select sort expressions, for example
      /// "SecName ASC".
      /// </summary>
      private const string SORT_ASC = "ASC";
      private const string SORT_DESC = "DESC";

      /// <summary>
      /// Pixel widths used only in the header cells. The BPMN type column reuses COLWidthShapeName,
      /// and the error message column uses COLWidthShapeMapName.
      /// </summary>
      private const int COLWidthShapeName = 180;
      private const int COLWidthShapeMapName = 180;
      private const int COLWidthShapeMatch = 70;
      private const int COLWidthSeverity = 95;
      private const int COLWidthShapeText = 270;
		#endregion

      /// <summary>
      /// Stays null until the first AddReportRecord call, so null means no errors or warnings were
      /// recorded. The table of contents, summary, sections and InitReportCreation all check for
      /// this.
      /// </summary>
      private DataTable _ReportData = null;

      private int _iNodesChecked = 0;
      private int _iNodesNotInGrammar = 0;
      private int _iNodesRuleFailed = 0;
      private int _iProcessRuleFailed = 0;
      private bool bIsValid = false;
      private bool _bWriteSummary = true;
      /// <summary>
      /// Message keys for section headings, indexed by the enumSections value. For example, section
      /// text "2" gives _saSectionNames[2], "msgRulesFailed". A new enum member needs a key at the
      /// same position here, or int.Parse indexing goes out of range.
      /// </summary>
      private string[] _saSectionNames = new string[] { "msgSummary", "msgInvalidBPMNObj", "msgRulesFailed", "msgProcRulesFailed" };

      /// <summary>
      /// The report sections
      /// </summary>
      public enum enumSections
      {
         /// <summary>
         /// These integer values are what AddReportRecord stores in COL_SEC_NAME, and they fix both
         /// the page order and the heading lookup.
         /// </summary>
         Summary = 0,
         MissingType = 1,      // Missing/Invalid BPMN Object Types
         RuleFailed = 2,       // Rule Test Failed
         ProcessRuleFailed = 3 // Process Rule Test Failed
      }

      #region Constructor
      public HtmlValidationBPMNReport()
      {    
      }
      #endregion

      #region Properties

      /// <summary>
      /// When false, the summary is written with a blank heading, and WriteSections writes it only
      /// when there are no records.
      /// </summary>
      public bool AllowWriteSummary
      {
         get{return _bWriteSummary;}
         set{_bWriteSummary = value;}
      }

      public int NodesChecked
      {
         get { return _iNodesChecked; }
         set { _iNodesChecked = value; }
      }

      public int NodesNotInGrammar
      {
         get { return _iNodesNotInGrammar; }
         set { _iNodesNotInGrammar = value; }
      }

      public int NodesRuleFailed
      {
         get { return _iNodesRuleFailed; }
         set { _iNodesRuleFailed = value; }
      }

      public int ProcessRuleFailed
      {
         get { return _iProcessRuleFailed; }
         set { _iProcessRuleFailed = value; }
      }

      /// <summary>
      /// Chooses the "success" or "failed" status text in the summary, and when false,
      /// WriteSections adds the fail explanation before the detail sections.
      /// </summary>
      public bool IsValid
      {
         get { return bIsValid; }
         set { bIsValid = value; }
      }
          
      /// <summary>
      /// Report Title
      /// </summary>
      protected override string ReportTitle
      {
         get
         {
            return GUILanguage.Instance.GetMessageString("titleValidBPMNRep");
         }
      }

      /// <summary>
      /// Report Header
      /// </summary>
      protected override string ReportHeader
      {
         get
         {
            return GUILanguage.Instance.GetMessageString("headRepBPMNValidation");
         }
      }

      /// <summary>
      /// Report Header for the Second Page
      /// </summary>
      protected override string ReportHeader2
      {
         get
         {
            return GUILanguage.Instance.GetMessageString("headRepBPMNValidation2");
         }
      }

      /// <summary>
      /// Export Name
      /// </summary>
      protected override string ExportName
      {
         get
         {
            return "ValidationBPMNReport";
         }
      }
        
      /// <summary>
      /// Write general file info at begin of file
      /// </summary>
      protected override void WriteFileInfo()
      {
         // Localized labels go through WriteRaw with bold markup, while the file names go through
         // WriteString so that they are escaped.
         _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgVisioFileN") + " : </b>");
         _xmlWriter.WriteString(VelteviaContext.CurrentVisioFile.ToString());
         _xmlWriter.WriteRaw("<br/>");
         _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgMapFileN") + " : </b>");
         _xmlWriter.WriteString(VendorContext.MappingOutFile.ToString());
         _xmlWriter.WriteRaw("<br />");
         // The "f" format gives the full date with short time in the current culture.
         _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgValidBPMNTime") + " : </b>" +
            DateTime.Now.ToString("f") + "<br/>");
      }
        
      /// <summary>
      /// Write Table of Contents for standard report
      /// </summary>
      protected override void WriteTableOfContents()
      {
         try
         {
            // Page 1 is always the summary anchor that WriteSummary writes, so this link is
            // written even when no records exist.
            int iPage = 1;

            // Write link to "SUMMARY"
            _xmlWriter.WriteRaw("<h5><a href=#Page" + iPage + 
               ">" + GUILanguage.Instance.GetMessageString("msgSummary") + "</a></h5>");

            if (_ReportData != null)	//Write links only if there are errors/warnings
            {
               string sSecName = string.Empty;
               // The sort is on the section text. String order matches numeric order for the
               // single-digit values 0 to 3. Each change of section adds one link and moves to the
               // next page. For example, rows in sections "1","1","3" give Page2 for section 1 and
               // Page3 for section 3, the same numbering WriteSections uses.
               _ReportData.DefaultView.Sort = COL_SEC_NAME + " " + SORT_ASC;
               iPage++;
               foreach (DataRowView drRecord in _ReportData.DefaultView)
               {
                  if (drRecord[COL_SEC_NAME].ToString() != sSecName)
                  {
                     sSecName = drRecord[COL_SEC_NAME].ToString();
                     _xmlWriter.WriteRaw("<h5><a href=#Page" + iPage + 
                        ">" + GUILanguage.Instance.GetMessageString(_saSectionNames[int.Parse(sSecName)]) + "</a></h5>");
                     iPage++;
                  }
               }
            }
         }
         catch (VelteviaException bzEx)
         {
            // Exceptions of the report's own type are traced and rethrown. Any other exception is
            // wrapped, processed and thrown as that type, the same pattern used in the other try
            // blocks here.
            bzEx.TraceError();
            throw bzEx;
         }
         catch (Exception e)
         {
            VelteviaException bzEx = new VelteviaException(e);
            bzEx.ProcessError();
            throw bzEx;
         }
      }

      /// <summary>
      /// Write Summary for appending to main report.
      /// </summary>
      /// <param name="sSectionName"></param>
      /// <param name="xmlWriter"></param>
      public void writeSummary(string sSectionName, XmlTextWriter xmlWriter)
      {

         try
         {
            // Switches this report's writer to the caller's writer before writing, so the summary
            // row lands in the caller's document. The caller must already have a table open,
            // because only a tr element is written.
            SetXmlWriter(xmlWriter);

            WriteSummaryData(sSectionName);
         }
         catch (VelteviaException bzEx)
         {
            bzEx.TraceError();
            throw bzEx;
         }
         catch (Exception e)
         {
            VelteviaException bzEx = new VelteviaException(e);
            bzEx.ProcessError();
            throw bzEx;
         }
      }

      /// <summary>
      /// Write summary data.
      /// </summary>
      /// <param name="sSectionName"></param>
      private void WriteSummaryData(string sSectionName)
      {
         // Writes one row with a single cell. WriteSummary and external callers supply the
         // enclosing table element.
         _xmlWriter.WriteStartElement("tr");
         _xmlWriter.WriteAttributeString("class", "MainDataTbl");
         _xmlWriter.WriteStartElement("td");

         // Standard Section Name header
         if (sSectionName.Length > 0)
         {
            // The section name is inserted with WriteRaw, so it is not escaped. An empty name
            // skips the heading.
            _xmlWriter.WriteRaw("<font style=\"FONT-WEIGHT: bold; FONT-SIZE: small;\">" + sSectionName + "</font><br/><br/>");
         }

         _xmlWriter.WriteRaw("<blockquote>");

         // The status key is chosen by IsValid. The counters below are printed exactly as the
         // caller set them, with no check that they agree with the recorded rows.
         _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgStatus") + ":</b> " +
            "<font style=\"FONT-WEIGHT: bold; \">" +
            GUILanguage.Instance.GetMessageString(IsValid ? "success" : "failed") +
            "</font><br/><br/>");

         _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgNodesChecked") + ":</b> " +
            "<font style=\"FONT-WEIGHT: bold; FONT-SIZE: larger;\">" + NodesChecked.ToString() +
            "</font><br/>");

         _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgNonBPMNShapes") + ":</b> " +
            "<font style=\"FONT-WEIGHT: bold; FONT-SIZE: larger;\">" + NodesNotInGrammar.ToString() +
            "</font><br/>");

         _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgNodesRuleFailed") + ":</b> " +
            "<font style=\"FONT-WEIGHT: bold; FONT-SIZE: larger;\">" + NodesRuleFailed.ToString() +
            "</font><br/>");

         _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgProcRulesFailed") + ":</b> " +
            "<font style=\"FONT-WEIGHT: bold; FONT-SIZE: larger;\">" + ProcessRuleFailed.ToString() +
            "</font><br/>");

         _xmlWriter.WriteRaw("</blockquote>");

         // Closes the td and then the tr opened at the start.
         _xmlWriter.WriteEndElement();
         _xmlWriter.WriteEndElement();
      }

      /// <summary>
      /// Write the fail message.
      /// </summary>
      private void WriteFailMessage()
      {
         // No anchor and no title, so this block is not reachable from the table of contents and
         // does not shift page numbers.
         WriteStartSection(string.Empty, string.Empty);
         _xmlWriter.WriteStartElement("table");
         _xmlWriter.WriteAttributeString("width", "100%");
         _xmlWriter.WriteAttributeString("border", "0");
         _xmlWriter.WriteAttributeString("CellSpacing", "0");

         _xmlWriter.WriteStartElement("tr");

         // Applies to the tr because it follows WriteStartElement("tr") directly.
         _xmlWriter.WriteAttributeString("class", "MainDataTbl");
         _xmlWriter.WriteStartElement("td");

         _xmlWriter.WriteRaw("<blockquote>");
         _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgBPMNFailedExpl") + "</b><br/>");
         _xmlWriter.WriteRaw("</blockquote>");

         _xmlWriter.WriteEndElement();
         _xmlWriter.WriteEndElement();

         // Closes the table. The two calls before it close td and tr.
         _xmlWriter.WriteEndElement();
         WriteEndSection();
      }

      /// <summary>
      /// Write the Summary section of the report.
      /// </summary>
      private void WriteSummary()
      {
         // The anchor name "Page1" is what the first table of contents link points to. The heading
         // is blank when summaries are disabled.
         WriteStartSection("Page1", AllowWriteSummary? GUILanguage.Instance.GetMessageString("msgSummary") : string.Empty);
         _xmlWriter.WriteStartElement("table");
         _xmlWriter.WriteAttributeString("width", "100%");
         _xmlWriter.WriteAttributeString("border", "0");
         _xmlWriter.WriteAttributeString("CellSpacing", "0");

         //Write Summary
         WriteSummaryData(string.Empty);

         _xmlWriter.WriteEndElement();
         WriteEndSection();

         // The link back to the contents appears only when records exist and the base class flag
         // asks for a table of contents.
         if (_ReportData != null && NeedTableOfContents)
         {
            WriteTableOfContentsLink();
         }
         WriteEmptyRow();
      }

      /// <summary>
      /// Write the sections for the report
      /// </summary>
      protected override void WriteSections()
      {
         try
         {
            // Possible outcomes: with summaries allowed, the summary comes first. When records
            // exist, an optional fail message follows, then one page per section. When summaries
            // are disabled and there are no records, the summary is still written so that the
            // report is not empty.
            if (AllowWriteSummary)
            {
               WriteSummary();
            }

            //Write the Details
            if (_ReportData != null && _ReportData.Rows.Count > 0)
            {
               if (!bIsValid)
               {
                  WriteFailMessage();
               }

               int iPage = 2;
               // Distinct section values, sorted ascending, in the same order that
               // WriteTableOfContents used, so "Page" + iPage matches its links.
               DataTable dtSections = Utilities.DistinctTable(_ReportData, COL_SEC_NAME, SORT_ASC);
               foreach (DataRow drSection in dtSections.Rows)
               {
                  WriteStartSection("Page" + iPage, GUILanguage.Instance.GetMessageString(_saSectionNames[int.Parse(drSection[COL_SEC_NAME].ToString())]));
                  // Selects the rows of this section sorted by shape name. The same section text,
                  // cast back to the enum, decides which columns the header and rows show.
                  WriteSection(_ReportData.Select(COL_SEC_NAME + "='" + drSection[COL_SEC_NAME].ToString() + "'", COL_SNAME + " " + SORT_ASC), (HtmlValidationBPMNReport.enumSections)int.Parse(drSection[COL_SEC_NAME].ToString()));
                  WriteEndSection();
                  WriteTableOfContentsLink();
                  WriteEmptyRow();
                  iPage++;
               }
            }
            else if (!AllowWriteSummary)
            {
               WriteSummary();
            }
         }
         catch (VelteviaException bzEx)
         {
            bzEx.TraceError();
            throw bzEx;
         }
         catch (Exception e)
         {
            VelteviaException bzEx = new VelteviaException(e);
            bzEx.ProcessError();
            throw bzEx;
         }
      }

      /// <summary>
      /// Writes the headers with the width set for each column.
      /// </summary>
      private void WriteSectionHeader(enumSections enumSec)
      {		
         // For ProcessRuleFailed, three columns are written: a process-rule label in place of the
         // shape name, then severity and error message. Other sections get five columns. The order
         // must match WriteSectionRow.
         _xmlWriter.WriteStartElement("tr");
         _xmlWriter.WriteAttributeString("class", "TblHeader");
        
         _xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeName.ToString() + 
            "px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + 
            GUILanguage.Instance.GetMessageString(enumSec.Equals(enumSections.ProcessRuleFailed) ? 
               "msgProcRulesFailed" : "msgShapeName") + "</td>");

         if (!enumSec.Equals(enumSections.ProcessRuleFailed))
         {
            _xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeName.ToString() + 
               "px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + 
               GUILanguage.Instance.GetMessageString("msgBPMNType") + "</td>");

            _xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeText.ToString() + 
               "px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + 
               GUILanguage.Instance.GetMessageString("msgShapeText") + "</td>");
         }

         _xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthSeverity.ToString() + 
            "px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + 
            GUILanguage.Instance.GetMessageString("msgSeverity") + "</td>");

         _xmlWriter.WriteRaw("<td style=\"WIDTH: " + COLWidthShapeMapName.ToString() + 
            "px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + 
            GUILanguage.Instance.GetMessageString("msgErrorMsg") + "</td>");

         _xmlWriter.WriteEndElement();
      }

      /// <summary>
      /// Write a section line.
      /// </summary>
      /// <param name="row">Data to output.</param>
      private void WriteSectionRow(DataRow row, enumSections enumSec)
      {
         // Cells follow the header order: shape name, then mapping name and shape text (left out
         // for process rules), then severity and error message.
         _xmlWriter.WriteStartElement("td");
         string sTemp = row[COL_SNAME].ToString();
         WriteCellText(sTemp);
         _xmlWriter.WriteEndElement();

         if (!enumSec.Equals(enumSections.ProcessRuleFailed))
         {
            _xmlWriter.WriteStartElement("td");
            sTemp = row[COL_SMAPNAME].ToString();
            WriteCellText(sTemp);
            _xmlWriter.WriteEndElement();
            _xmlWriter.WriteStartElement("td");
            sTemp = row[COL_STEXT].ToString();
            WriteCellText(sTemp);
            _xmlWriter.WriteEndElement();
         }

         _xmlWriter.WriteStartElement("td");
         // GetSeverityHTML returns markup that is written raw. An empty result becomes a
         // non-breaking space so that the cell is not empty.
         sTemp = GetSeverityHTML(row[COL_SEVERITY_ID].ToString(), row[COL_SEVERITY].ToString());
         if (sTemp.Length == 0)
         {
            sTemp = "&nbsp;";
         }
         _xmlWriter.WriteRaw(sTemp);
         _xmlWriter.WriteEndElement();

         _xmlWriter.WriteStartElement("td");
         // The error message is written raw, so any markup it contains is rendered as HTML rather
         // than shown as text.
         sTemp = row[COL_ERROR_MSG].ToString();
         if (sTemp.Length == 0)
         {
            sTemp = "&nbsp;";
         }
         _xmlWriter.WriteRaw(sTemp);
         _xmlWriter.WriteEndElement();
      }

      /// <summary>
      /// Write plain text into a cell, or a non-breaking space if empty.
      /// </summary>
      private void WriteCellText(string sText)
      {
         // Empty text becomes a raw non-breaking space so that the cell is not empty. Other text
         // goes through WriteString and is escaped.
         if (sText.Length == 0)
         {
            _xmlWriter.WriteRaw("&nbsp;");
         }
         else
         {
            _xmlWriter.WriteString(sText);
         }
      }
        
      /// <summary>
      /// Write the present section.
      /// </summary>
      /// <param name="rdMessages">Data to write.</param>
      private void WriteSection(DataRow[] rdMessages, HtmlValidationBPMNReport.enumSections enumSec)
      {
         try
         {
            //start a new table for each section
            _xmlWriter.WriteStartElement("table style=\"WORD-WRAP: break-word;\"");
            // Each section gets its own full-width table, which WriteTableEnd closes after the
            // rows.
            _xmlWriter.WriteAttributeString("width", "100%");
            _xmlWriter.WriteAttributeString("border", "0");
            _xmlWriter.WriteAttributeString("CellSpacing", "0");

            WriteSectionHeader(enumSec);

            if (rdMessages != null && rdMessages.Length > 0)
            {
               int iLine = 0;
               foreach (DataRow row in rdMessages)
               {
                  _xmlWriter.WriteStartElement("tr");

                  // alternate color
                  if (iLine % 2 != 0)
                  {
                     // iLine starts at 0, so the second, fourth and later rows get the alternate
                     // background colour.
                     _xmlWriter.WriteAttributeString("bgcolor", AlternateColor);
                  }

                  WriteSectionRow(row, enumSec);

                  _xmlWriter.WriteEndElement();

                  iLine++;
               }
            }
            else
            {
               _xmlWriter.WriteStartElement("tr");
               // When a section has no rows, one cell spanning the row shows the localized "none"
               // text.
               _xmlWriter.WriteRaw("<td colspan=\"7\" >" + GUILanguage.Instance.GetMessageString("none") + "</td>");
               _xmlWriter.WriteEndElement();
            }

            WriteTableEnd();
         }
         catch (VelteviaException bzEx)
         {
            bzEx.TraceError();
            throw bzEx;
         }
         catch (Exception e)
         {
            VelteviaException bzEx = new VelteviaException(e);
            bzEx.ProcessError();
            throw bzEx;
         }
      }

      /// <summary>
      /// Initialize report data cache
      /// </summary>
      private void InitializeReportData()
      {
         // Create a DataTable.			       
			_ReportData = new DataTable("ValidationBPMNReportData"); 

         // Columns added without a type are strings. Only SeverityId is typed as int, so the
         // section number is stored and compared as text.
         _ReportData.Columns.Add(COL_SEC_NAME); 
         _ReportData.Columns.Add(COL_SNAME); 
         _ReportData.Columns.Add(COL_STEXT); 
         _ReportData.Columns.Add(COL_SMAPNAME);			
         _ReportData.Columns.Add(COL_ERROR_MSG);
         _ReportData.Columns.Add(COL_SEVERITY_ID, typeof(int));
         _ReportData.Columns.Add(COL_SEVERITY);
      }

      /// <summary>
      /// Initialize Report creation
      /// </summary>
      protected override void InitReportCreation()
      {
         base.InitReportCreation();

         // When nothing was recorded, the table of contents is turned off after the base
         // initialization, leaving only the summary.
         if (_ReportData == null || _ReportData.Rows.Count == 0)
         {
            _WriteTableOfContents = false;
         }
      }

      /// <summary>
      /// Add a record to the report
      /// </summary>
      private void AddReportRecord(enumSections enumSection, string sShapeName, string sShapeMapName, 
         string sShapeText, string sErrorMessage, enumMessageSeverity enumMsgSeverity)
      {
         // The table is created on the first record, so a report with no records keeps _ReportData
         // null.
         if (_ReportData == null)
         {
            InitializeReportData();
         }

         DataRow Row = _ReportData.NewRow();
         // The section is stored as its integer text, for example RuleFailed becomes "2".
         Row[COL_SEC_NAME] = ((int)enumSection).ToString();
         Row[COL_SNAME] = sShapeName;
         Row[COL_STEXT] = sShapeText;
         Row[COL_SMAPNAME] = sShapeMapName;
         Row[COL_ERROR_MSG]= sErrorMessage;
         Row[COL_SEVERITY_ID]= (int)enumMsgSeverity;
         // Both the numeric severity and its display name are stored, because WriteSectionRow
         // passes both to GetSeverityHTML.
         Row[COL_SEVERITY] = Utilities.GetMessageSeverityName(enumMsgSeverity);
         _ReportData.Rows.Add(Row);
      }

      /// <summary>
      /// Add an error message
      /// </summary>
      /// <param name="sShapeVisioName">Name of visio shape</param>
      /// <param name="sShapeMapName">Name of shape in mapping file</param>
      /// <param name="sShapeText">Text of shape</param>
      /// <param name="sErrorMessage">Error Message</param>
      /// <param name="enumMsgSeverity">Message severity</param>
      public void AddErrorMessage(enumSections enumSection, string sShapeVisioName, string sShapeMapName, 
         string sShapeText, string sErrorMessage, enumMessageSeverity enumMsgSeverity)
      {
			// Public entry point for validation code. It passes its arguments unchanged to
			// AddReportRecord, and the shape's Visio name becomes the row's shape name.
			AddReportRecord(enumSection, sShapeVisioName, sShapeMapName, sShapeText, sErrorMessage, enumMsgSeverity);
      }
      #endregion
	}
}
