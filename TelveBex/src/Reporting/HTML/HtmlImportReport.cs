/*
 * Collects the outcome of a diagram import and writes it as an HTML report. During the import,
 * callers use the public Add methods and the count properties. Each Add call goes through
 * AddReportRecord, which creates the in-memory DataSet on first use and puts one row in a
 * "Processes" table for each distinct process name and type. It also adds one row to a "Shapes"
 * table for each reported item. When the base report asks, the overridden Write methods read both
 * tables. The sections come out in this order: summary, failures grouped by process and activity
 * set, added shapes, then general errors.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Web;
using TelveBex.Utility;
using TelveBex.Utility.Language;
namespace TelveBex.Reporting.HTML
{
    /// <summary>
    /// HtmlImportReport generates import report in HTML format.
    /// </summary>
    public class HtmlImportReport : HtmlVelteviaReport
    {
        #region Constants
        /// <summary>
        /// Pixel widths of the name, text and severity columns. WriteFailureTableHeader and the
        /// data rows in WriteFailureTable both use them, so the header and body columns line up.
        /// </summary>
        private const int COLWidthShapeName = 180;
        private const int COLWidthShapeText = 270;
        private const int COLWidthSeverity = 95;
        /// <summary>
        /// Shape status for items that were added rather than dropped. Only
        /// WriteAddedShapesSections selects this status, so these rows never appear in the failure
        /// section.
        /// </summary>
        private const int STATUS_ADDED = 4;
        #endregion Constants

        #region Private Fields
        /// <summary>
        /// Set through the write-only properties and printed, HTML-encoded, in WriteFileInfo.
        /// </summary>
        private string _ImportedFileName;
        private string _CreateDiagramFileName;
        /// <summary>
        /// Stays null until the first Add call. Every section writer checks for null and prints the
        /// "none" message in that case.
        /// </summary>
        private DataSet _ReportData;

        #endregion
        #region Public Properties

        /// <summary>
        /// Both file name properties are write-only because only WriteFileInfo reads the fields.
        /// </summary>
        public string ImportedFileName {
            set { _ImportedFileName = value; }
        }

        public string CreateDiagramFileName {
            set { _CreateDiagramFileName = value; }
        }

        /// <summary>
        /// The four found and transformed counters are set by the caller. They feed WriteSummary
        /// and SuccesStatus only and are never derived from the Shapes table.
        /// </summary>
        public int TotalShapesFound {
            get { return mTotalShapesFound; }
            set { mTotalShapesFound = value; }
        }
        public int TotalConnectionsFound {
            get { return mTotalConnectionsFound; }
            set { mTotalConnectionsFound = value; }
        }
        public int TotalShapesTransformed {
            get { return mTotalShapesTransformed; }
            set { mTotalShapesTransformed = value; }
        }
        public int TotalConnectionsTransformed {
            get { return mTotalConnectionsTransformed; }
            set { mTotalConnectionsTransformed = value; }
        }

        #endregion Public Properties
        #region Constructor and Finalizer

        /// <summary>
        /// Counters start at zero, so a report whose counts were never set shows zero everywhere
        /// and a success status.
        /// </summary>
        private int mTotalShapesFound = 0;
        private int mTotalConnectionsFound = 0;
        private int mTotalShapesTransformed = 0;
        private int mTotalConnectionsTransformed = 0;
        public HtmlImportReport()
        {
        }
		#endregion

		#region Protected Properties
		
		/// <summary>
		/// Fixed export name, passed to the base report; unlike the headers it is not localized.
		/// </summary>
		protected override string ExportName
		{
			get{return "ImportReport";}
		}
		
        /// <summary>
        /// All header and title text is looked up by key in the language resources, so the wording
        /// changes with the UI language.
        /// </summary>
        protected override string ReportHeader
        {
            get { return GUILanguage.Instance.GetMessageString("headRepImport"); }
        }
        protected override string ReportHeader2
        {
            get { return GUILanguage.Instance.GetMessageString("headRepImport2"); }
        }
        protected override string ReportTitle
        {
            get { return GUILanguage.Instance.GetMessageString("titleRepImport"); }
        }
		#endregion Protected Properties

		#region Protected methods

        /// <summary>
        /// Writes the four file-info lines with WriteRaw. The file names are HTML-encoded because
        /// they come from outside and may contain characters such as &lt; or &amp;. The localized
        /// labels are written as they are.
        /// </summary>
        protected override void WriteFileInfo()
        {
            _xmlWriter.WriteRaw(@"<b>" + GUILanguage.Instance.GetMessageString("msgImpFileN")	+ @" : </b>" + WebUtility.HtmlEncode(this._ImportedFileName) + @"<br />");
            _xmlWriter.WriteRaw(@"<b>" + GUILanguage.Instance.GetMessageString("msgMapFileN")	+ @" : </b>" + WebUtility.HtmlEncode(VendorContext.MappingInFile.ToString()) + @"<br />");
            _xmlWriter.WriteRaw(@"<b>" + GUILanguage.Instance.GetMessageString("msgVisioFileN") + @" : </b>" + WebUtility.HtmlEncode(this._CreateDiagramFileName) + @"<br />");
            // The "f" format gives the long date with short time in the current culture, taken
            // when the report is written rather than when the import ran.
            _xmlWriter.WriteRaw(@"<b>" + GUILanguage.Instance.GetMessageString("msgExpTime")	+ @" : </b>" + DateTime.Now.ToString("f") + @"<br />");
        }

        /// <summary>
        /// The link targets FailureExplanation, AddedShapes and Exceptions are the same names that
        /// WriteSections passes to WriteStartSection. If one side is renamed, the other must be
        /// renamed with it.
        /// </summary>
        protected override void WriteTableOfContents()
        {
            _xmlWriter.WriteRaw("<h5><a href=#FailureExplanation>" + GUILanguage.Instance.GetMessageString("msgFailExplain") + "</a></h5>");
            _xmlWriter.WriteRaw("<h5><a href=#AddedShapes>" + GUILanguage.Instance.GetMessageString("msgAddShapes") + "</a></h5>");
            _xmlWriter.WriteRaw("<h5><a href=#Exceptions>" + GUILanguage.Instance.GetMessageString("msgExceptions") + "</a></h5>");
        }

        /// <summary>
        /// Writes the three detail sections in the same order as the table of contents, each
        /// followed by a link back to it. The empty row is left out after the last section.
        /// </summary>
        protected override void WriteSections()
        {
            try
            {
                WriteStartSection("FailureExplanation", GUILanguage.Instance.GetMessageString("msgFailExplain"));
                WriteFailureExplanation();
                WriteEndSection();
                WriteTableOfContentsLink();
                WriteEmptyRow();

                WriteStartSection("AddedShapes", GUILanguage.Instance.GetMessageString("msgAddShapes"));
                WriteAddedShapes();
                WriteEndSection();
                WriteTableOfContentsLink();
                WriteEmptyRow();

                WriteStartSection("Exceptions", GUILanguage.Instance.GetMessageString("msgExceptions"));
                WriteErrors();
                WriteEndSection();
                WriteTableOfContentsLink();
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
        /// Wraps WriteSummary in its own section, followed by a horizontal rule before the detail
        /// sections.
        /// </summary>
        protected override void WriteSummarySection()
        {
            try
            {
                WriteStartSection("Summary", GUILanguage.Instance.GetMessageString("msgSummary"));
                WriteSummary();
                _xmlWriter.WriteRaw("<br><hr>");
                WriteEndSection();
                WriteEmptyRow();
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
		#endregion Protected methods

        #region Private Properties
        /// <summary>
        /// True only when both pairs of counters match exactly. For example, 10 shapes found and 10
        /// transformed but 5 connections found and 4 transformed gives false, and the summary
        /// prints "failed".
        /// </summary>
        public bool SuccesStatus {
            get { return mTotalShapesFound == TotalShapesTransformed && TotalConnectionsFound == TotalConnectionsTransformed; }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Builds a one-cell table with the status and the six counts. The three WriteEndElement
        /// calls at the end close td, tr and table in that order.
        /// </summary>
        private void WriteSummary()
        {
            _xmlWriter.WriteStartElement("table");
            _xmlWriter.WriteAttributeString("width", "100%");
            _xmlWriter.WriteAttributeString("border", "0");
            _xmlWriter.WriteAttributeString("CellSpacing", "0");
            _xmlWriter.WriteStartElement("tr");
            _xmlWriter.WriteAttributeString("class", "MainDataTbl");
            _xmlWriter.WriteStartElement("td");

            _xmlWriter.WriteRaw("<blockquote>");
            _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgStatus") + ":</b> <font style=\"FONT-WEIGHT: bold; \">" + GUILanguage.Instance.GetMessageString(SuccesStatus ? "success" : "failed") + "</font><br/><br/>");
            _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgTotShapesFound") + ":</b> " + TotalShapesFound.ToString() + "<br/>");
            _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgShapesProcessed") + ":</b> " + TotalShapesTransformed.ToString() + "<br />");
            // The failed count is derived rather than stored: 12 found minus 9 transformed prints
            // 3. If transformed exceeds found, the negative result is printed as is.
            _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgShapesFail") + ":</b> " + (TotalShapesFound - TotalShapesTransformed).ToString() + "<br /><br />");
            _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgTotConnFound") + ":</b> " + TotalConnectionsFound.ToString() + "<br />");
            _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgConProcessed") + ":</b> " + TotalConnectionsTransformed.ToString() + "<br />");
            _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgConFail") + ":</b> " + (TotalConnectionsFound - TotalConnectionsTransformed).ToString() + "<br />");
            _xmlWriter.WriteRaw("</blockquote>");
            _xmlWriter.WriteEndElement();
            _xmlWriter.WriteEndElement();
            _xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Creates a report section in html of all data that did not
        /// make it into Lornerio exported file.
        /// </summary>
        private void WriteFailureExplanation()
        {
            try
            {
                _xmlWriter.WriteStartElement("table");
                _xmlWriter.WriteAttributeString("width", "100%");
                _xmlWriter.WriteAttributeString("border", "0");
                _xmlWriter.WriteAttributeString("CellSpacing", "0");

                // NoFailures covers two cases: no Add call was ever made, or no process or
                // subprocess was recorded. The latter happens when the only records are general
                // errors, which carry no process.
                bool NoFailures = false;
                if (_ReportData == null)
                    NoFailures = true;
                else
                {
                    // "PType <> 2" keeps processes (0) and subprocesses (1), sorted by name.
                    // Activity sets (2) are not listed here but inside their parent by
                    // WriteProcessFailure. Select returns a fixed array, so the DefaultView filter
                    // changes made inside the loop do not affect this iteration.
                    DataRow[] Processes = _ReportData.Tables["Processes"].Select("PType <> 2", "PName ASC");
                    if (Processes.Length == 0)
                        NoFailures = true;
                    else foreach (DataRow processRow in Processes)
                        {
                            WriteProcessFailure(processRow);
                        }
                }
                if (NoFailures)
                {
                    _xmlWriter.WriteStartElement("tr");
                    _xmlWriter.WriteRaw("<td>" + GUILanguage.Instance.GetMessageString("none") + "</td>");
                    _xmlWriter.WriteEndElement();
                }
                // Closes the table opened at the top. When there are no failures, it holds only
                // the single "none" row.
                _xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                VelteviaException be = new VelteviaException(ex);
                be.ProcessError();
                throw be;
            }
        }

        /// <summary>
        /// Writes a failure report for a process
        /// </summary>
        private void WriteProcessFailure(DataRow processRow)
        {
            try
            {
                // Each process gets one tr/td of the outer table. Both are closed just before the
                // trailing empty row.
                _xmlWriter.WriteStartElement("tr");
                _xmlWriter.WriteStartElement("td");
                string parentName = null;
                // Only subprocesses (PType 1) look up a parent name. Top-level processes keep
                // parentName null and get the shorter heading.
                if ((int)processRow["PType"] == 1)
                {
                    // A missing ParentID becomes the filter "PID=0". PIDs start at 1, so this
                    // matches nothing and parentName is set to empty. The heading still has the
                    // "sub-process of" part, followed by an empty name.
                    processRow.Table.DefaultView.RowFilter = "PID=" + (processRow["ParentID"] == DBNull.Value ? "0" : processRow["ParentID"].ToString());
                    if (processRow.Table.DefaultView.Count > 0)
                        parentName = processRow.Table.DefaultView[0]["PName"].ToString();
                    else
                        parentName = string.Empty;
                }
                string processName = string.Empty;
                // A null parentName picks the "Process X" form. Any non-null value, including
                // empty, picks "Process X, sub-process of Y". The whole string is encoded before
                // it is written.
                if (parentName == null)
                    processName = string.Format("{0} {1}", GUILanguage.Instance.GetMessageString("Process"), processRow["PName"].ToString());
                else
                    processName = string.Format("{0} {1}, {2} {3}", GUILanguage.Instance.GetMessageString("Process"), processRow["PName"].ToString(), GUILanguage.Instance.GetMessageString("msgSubPrOf"), parentName);
                _xmlWriter.WriteRaw("<p><h3>" + WebUtility.HtmlEncode(processName) + "</h3></p>");

                // The process's own nodes and connections come first, before those of any activity
                // set below it.
                WriteProcessPartFailure(processRow);

                // Reuses the table's shared DefaultView, replacing the parent lookup filter, to
                // find activity sets whose ParentID is this PID. The calls inside the loop use
                // Select rather than the DefaultView, so the filter stays stable while it is
                // enumerated. An activity set added without a found parent has no ParentID and is
                // listed under no process.
                processRow.Table.DefaultView.RowFilter = "PType=2 and ParentID=" + processRow["PID"].ToString();
                foreach (DataRowView actSetRow in processRow.Table.DefaultView)
                {
                    WriteActivitySetFailure(actSetRow.Row);
                }
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();
                WriteEmptyRow();
            }
            catch (Exception ex)
            {
                VelteviaException be = new VelteviaException(ex);
                be.ProcessError();
                throw be;
            }
        }

        /// <summary>
        /// Writes a failure report for a activity set
        /// </summary>
        private void WriteActivitySetFailure(DataRow rowActSet)
        {
            // Wraps the activity set heading and its tables in a div inside the parent process's
            // cell. The same four sub-tables as for a process are written.
            _xmlWriter.WriteStartElement("div");
            string actSetName = string.Format("{0} {1}", GUILanguage.Instance.GetMessageString("ActivitySet"), rowActSet["PName"].ToString());
            _xmlWriter.WriteRaw("<p><h3>" + WebUtility.HtmlEncode(actSetName) + "</h3></p>");
            WriteProcessPartFailure(rowActSet);
            _xmlWriter.WriteEndElement();
        }
        
        /// <summary>
        /// Writes a failure report for a process part: Process or ActivitySet
        /// </summary>
        private void WriteProcessPartFailure(DataRow prPart)
        {
            try
            {
                // PID is an int column filled by auto-increment, so the cast holds. It is used as
                // the ProcessID in all four Select filters below.
                int prId = (int)prPart["PID"];

                // Outer table with four rows, one per failure category, each holding its own
                // WriteFailureTable. The final WriteEndElement after the fourth row closes it.
                _xmlWriter.WriteStartElement("table");
                _xmlWriter.WriteAttributeString("width", "100%");
                _xmlWriter.WriteAttributeString("border", "0");
                _xmlWriter.WriteAttributeString("CellSpacing", "0");

                _xmlWriter.WriteStartElement("tr");
                _xmlWriter.WriteAttributeString("class", "MainDataTbl");
                _xmlWriter.WriteStartElement("td");
                _xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgNodesNotProcessed") + "</h3></p>");
                // SType 0 is a node and 1 is a connection. SStatus 1 means not mapped, 2 not
                // connected and 3 not imported, matching the public Add methods; the not imported
                // are listed with the not mapped. Each filter gives one sub-table for this process
                // part.
                WriteFailureTable(_ReportData.Tables["Shapes"].Select("SType=0 AND SStatus IN (1,3) AND ProcessID=" + prId.ToString(), "SName ASC"));
                // Closes the td and then the tr of this category row. The order matters because
                // the writer closes the innermost open element first.
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();

                _xmlWriter.WriteStartElement("tr");
                _xmlWriter.WriteAttributeString("class", "MainDataTbl");
                _xmlWriter.WriteStartElement("td");
                _xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgNodesNotCon") + "</h3></p>");
                WriteFailureTable(_ReportData.Tables["Shapes"].Select("SType=0 AND SStatus=2 AND ProcessID=" + prId.ToString(), "SName ASC"));
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();

                _xmlWriter.WriteStartElement("tr");
                _xmlWriter.WriteAttributeString("class", "MainDataTbl");
                _xmlWriter.WriteStartElement("td");
                _xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgConNotProcessed") + "</h3></p>");
                WriteFailureTable(_ReportData.Tables["Shapes"].Select("SType=1 AND SStatus IN (1,3) AND ProcessID=" + prId.ToString(), "SName ASC"));
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();

                _xmlWriter.WriteStartElement("tr");
                _xmlWriter.WriteAttributeString("class", "MainDataTbl");
                _xmlWriter.WriteStartElement("td");
                _xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgConNotCon") + "</h3></p>");
                WriteFailureTable(_ReportData.Tables["Shapes"].Select("SType=1 AND SStatus=2 AND ProcessID=" + prId.ToString(), "SName ASC"));
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();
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
        /// Writes a failure report table header
        /// </summary>
        private void WriteFailureTableHeader()
        {
            // Header row for every failure or added-shape table. The first three columns use the
            // fixed widths. The reason column has none, so it takes the remaining width.
            _xmlWriter.WriteStartElement("tr");
            _xmlWriter.WriteAttributeString("class", "TblHeader");
            _xmlWriter.WriteRaw(@"<td style=""WIDTH: " + COLWidthShapeName.ToString() + @"px;WORD-WRAP: break-word;"" class=""HeadCell"">" + GUILanguage.Instance.GetMessageString("msgShapeName") + "</td>");
            _xmlWriter.WriteRaw(@"<td style=""WIDTH: " + COLWidthShapeText.ToString() + @"px;WORD-WRAP: break-word;"" class=""HeadCell"">" + GUILanguage.Instance.GetMessageString("msgShapeText") + "</td>");
            _xmlWriter.WriteRaw(@"<td style=""WIDTH: " + COLWidthSeverity.ToString() + @"px;WORD-WRAP: break-word;"" class=""HeadCell"">" + GUILanguage.Instance.GetMessageString("msgSeverity") + "</td>");
            _xmlWriter.WriteRaw("<td style=\"WORD-WRAP: break-word;\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgShapeReason") + "</td>");
            _xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes a failure report table for an array of rows.
        /// Rows have same grouping information. (ProcessName, Type and Status)
        /// </summary>
        private void WriteFailureTable(DataRow[] recs)
        {
            try
            {
                // Opens the table for one group of rows, already sorted by SName by the caller's
                // Select. WriteErrors builds its table the same way.
                _xmlWriter.WriteStartElement("table style=\"WORD-WRAP: break-word;\"");
                _xmlWriter.WriteAttributeString("width", "100%");
                _xmlWriter.WriteAttributeString("border", "0");
                _xmlWriter.WriteAttributeString("CellSpacing", "0");

                WriteFailureTableHeader();

                // An empty or null array still produces the header, a "none" row and a total of 0.
                // This keeps every category table the same shape.
                if (recs != null && recs.Length > 0)
                {
                    // csbRow holds the HTML of the current name group as a format string. In it,
                    // {0} is later filled with the group's row count for rowspan and {1} with the
                    // optional bgcolor attribute.
                    string prevName = null;
                    string csbRow = string.Empty;
                    int count = 0;
                    bool AltCol = true;
                    foreach (DataRow row in recs)
                    {
                        // A new SName starts a new group and flushes the previous one. On the
                        // first row csbRow is still empty, so the flush writes nothing. Names are
                        // never null here because AddReportRecord stores empty for null, and an
                        // empty name still differs from the initial null prevName.
                        if (row["SName"].ToString() != prevName)
                        {
                            // AltCol is read before it is toggled. With names A, A, B, the first
                            // real flush writes group A with AltCol false (no colour), and the
                            // final flush writes B with the alternate colour. Groups therefore
                            // alternate starting uncoloured.
                            _xmlWriter.WriteRaw(string.Format(csbRow, count, AltCol ? @"bgcolor=""" + AlternateColor + @"""" : string.Empty));
                            count = 1;
                            AltCol = !AltCol;
                            // Cell values pass through HtmlEncodeValue, which doubles braces. This
                            // is needed because csbRow is later used as a string.Format pattern,
                            // and a literal { or } from the data would otherwise be read as a
                            // placeholder.
                            csbRow = @"<tr {1}><td style=""WIDTH: " + COLWidthShapeName + @"px;WORD-WRAP: break-word;"" rowspan=""{0}"" >" + CheckEmptyVal(HtmlEncodeValue(row["SName"])) +
                                "</td><td style=\"WIDTH: " + COLWidthShapeText.ToString() + "px;WORD-WRAP: break-word;\">" + CheckEmptyVal(HtmlEncodeValue(row["SText"])) +
                                "</td><td style=\"WIDTH: " + COLWidthSeverity.ToString() + "px;WORD-WRAP: break-word;\">" + GetSeverityHTML(row["SeverityId"].ToString(), row["Severity"].ToString()) +
                                @"</td><td>" + CheckEmptyVal(HtmlEncodeValue(row["SError"])) + @"</td></tr>";
                            prevName = row["SName"].ToString();
                        }
                        else
                        {
                            count++;
                            // Later rows with the same name leave out the name cell, because the
                            // group's first cell spans them through rowspan. Each of these rows
                            // has only text, severity and reason cells.
                            csbRow += @"<tr {1} style=""WIDTH: " + COLWidthShapeText + @"px;WORD-WRAP: break-word;""><td>" + CheckEmptyVal(HtmlEncodeValue(row["SText"])) + "</td><td>" + GetSeverityHTML(row["SeverityId"].ToString(), row["Severity"].ToString()) + "</td><td>" + CheckEmptyVal(HtmlEncodeValue(row["SError"])) + @"</td></tr>";
                        }
                    }
                    // Flushes the last group, which the loop never writes because no further name
                    // change follows it.
                    _xmlWriter.WriteRaw(string.Format(csbRow, count, AltCol ? @"bgcolor=""" + AlternateColor + @"""" : string.Empty));

                    _xmlWriter.WriteStartElement("tr");
                    // The total counts rows, not name groups. For names A, A, B it prints 3.
                    _xmlWriter.WriteRaw(@"<td colspan=""3"" ><hr><b>" + GUILanguage.Instance.GetMessageString("msgTotal") + ":&nbsp;" + recs.Length + "</b></td>");
                    _xmlWriter.WriteEndElement();
                }
                else
                {
                    _xmlWriter.WriteStartElement("tr");
                    _xmlWriter.WriteRaw(@"<td colspan=""3"" >" + GUILanguage.Instance.GetMessageString("none") + "</td>");
                    _xmlWriter.WriteEndElement();

                    _xmlWriter.WriteStartElement("tr");
                    _xmlWriter.WriteRaw(@"<td colspan=""3"" ><hr><b>" + GUILanguage.Instance.GetMessageString("msgTotal") + ":&nbsp;0</b></td>");
                    _xmlWriter.WriteEndElement();
                }
                _xmlWriter.WriteEndElement();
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

        private void WriteAddedShapes()
        {
            try
            {
                // Same structure as WriteFailureExplanation, but each process section lists only
                // the added nodes and connections.
                _xmlWriter.WriteStartElement("table");
                _xmlWriter.WriteAttributeString("width", "100%");
                _xmlWriter.WriteAttributeString("border", "0");
                _xmlWriter.WriteAttributeString("CellSpacing", "0");

                bool NoRecords = false;
                if (_ReportData == null)
                    NoRecords = true;
                else
                {
                    // Same process selection as the failure section. Activity sets are not visited
                    // here, so added shapes are shown only under processes and subprocesses.
                    DataRow[] Processes = _ReportData.Tables["Processes"].Select("PType <> 2", "PName ASC");
                    if (Processes.Length == 0)
                        NoRecords = true;
                    else foreach (DataRow processRow in Processes)
                        {
                            WriteAddedShapesSections(processRow);
                        }
                }
                if (NoRecords)
                {
                    _xmlWriter.WriteStartElement("tr");
                    _xmlWriter.WriteRaw("<td>" + GUILanguage.Instance.GetMessageString("none") + "</td>");
                    _xmlWriter.WriteEndElement();
                }
                _xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                VelteviaException be = new VelteviaException(ex);
                be.ProcessError();
                throw be;
            }
        }

        private void WriteAddedShapesSections(DataRow processRow)
        {
            try
            {
                _xmlWriter.WriteStartElement("tr");
                _xmlWriter.WriteStartElement("td");
                string parentName = null;
                // Same parent name lookup and heading rule as WriteProcessFailure, using the
                // shared DefaultView filter.
                if ((int)processRow["PType"] == 1)
                {
                    processRow.Table.DefaultView.RowFilter = "PID=" + (processRow["ParentID"] == DBNull.Value ? "0" : processRow["ParentID"].ToString());
                    if (processRow.Table.DefaultView.Count > 0)
                        parentName = processRow.Table.DefaultView[0]["PName"].ToString();
                    else
                        parentName = string.Empty;
                }
                string processName = string.Empty;
                if (parentName == null)
                    processName = string.Format("{0} {1}", GUILanguage.Instance.GetMessageString("Process"), processRow["PName"].ToString());
                else
                    processName = string.Format("{0} {1}, {2} {3}", GUILanguage.Instance.GetMessageString("Process"), processRow["PName"].ToString(), GUILanguage.Instance.GetMessageString("msgSubPrOf"), parentName);
                _xmlWriter.WriteRaw("<p><h3>" + WebUtility.HtmlEncode(processName) + "</h3></p>");

                int prId = (int)processRow["PID"];
                // Inner table with two rows, for added nodes and added connections, closed by the
                // third WriteEndElement after them.
                _xmlWriter.WriteStartElement("table");
                _xmlWriter.WriteAttributeString("width", "100%");
                _xmlWriter.WriteAttributeString("border", "0");
                _xmlWriter.WriteAttributeString("CellSpacing", "0");

                _xmlWriter.WriteStartElement("tr");
                _xmlWriter.WriteAttributeString("class", "MainDataTbl");
                _xmlWriter.WriteStartElement("td");
                _xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgNodeAdded") + "</h3></p>");
                // Uses the failure table layout, so added items also show severity and reason. The
                // reason column holds the Info text given to AddInfoNodeAdded or
                // AddInfoConnectionAdded.
                WriteFailureTable(_ReportData.Tables["Shapes"].Select("SType=0 AND SStatus=" + STATUS_ADDED + " AND ProcessID=" + prId.ToString(), "SName ASC"));
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();

                _xmlWriter.WriteStartElement("tr");
                _xmlWriter.WriteAttributeString("class", "MainDataTbl");
                _xmlWriter.WriteStartElement("td");
                _xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgConAdded") + "</h3></p>");
                WriteFailureTable(_ReportData.Tables["Shapes"].Select("SType=1 AND SStatus=" + STATUS_ADDED + " AND ProcessID=" + prId.ToString(), "SName ASC"));
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();

                // These two calls close the td and tr opened at the start of this process section.
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();
                WriteEmptyRow();
            }
            catch (Exception ex)
            {
                VelteviaException be = new VelteviaException(ex);
                be.ProcessError();
                throw be;
            }
        }
        private void WriteErrors()
        {
            bool NoRecords = false;
            try
            {
                if (_ReportData != null)
                {
                    // SType and SStatus -1 mark records from AddError, which have no process. They
                    // are listed in insertion order because no sort is given.
                    DataRow[] recs = _ReportData.Tables["Shapes"].Select("SType=-1 AND SStatus=-1");
                    if (recs.Length > 0)
                    {
						_xmlWriter.WriteStartElement("table style=\"WORD-WRAP: break-word;\"");
						_xmlWriter.WriteAttributeString("width", "100%");
						_xmlWriter.WriteAttributeString("border", "0");
						_xmlWriter.WriteAttributeString("CellSpacing", "0");
						
                        _xmlWriter.WriteStartElement("tr");
                        _xmlWriter.WriteAttributeString("class", "TblHeader");
                        _xmlWriter.WriteRaw("<td style=\"WORD-WRAP: break-word;\">"+ GUILanguage.Instance.GetMessageString("msgErr") +"</td>");
                        _xmlWriter.WriteEndElement();
                        for (int i = 0; i < recs.Length; i++)
                        {
                            _xmlWriter.WriteStartElement("tr");
                            // Odd-indexed rows get the shaded background, so the first error row
                            // is plain and the second is shaded.
                            if (i%2 == 1)
                            {
                                _xmlWriter.WriteAttributeString("bgcolor", "#f2f4f7");
                            }
							// The severity name is added as a prefix only when it is non-empty,
							// for example "Error: message". Prefix and message are encoded
							// together.
							string severity = recs[i]["Severity"].ToString().Length > 0 ? recs[i]["Severity"].ToString() + ": " : string.Empty;
                            _xmlWriter.WriteRaw(@"<td style=""MARGIN-TOP: 10px;WORD-WRAP: break-word;"">" +
								WebUtility.HtmlEncode(severity + recs[i]["SError"].ToString()) + "</td>");
                            _xmlWriter.WriteEndElement();
                        }
                        _xmlWriter.WriteEndElement();
                    }
                    else
                    {
                        NoRecords = true;
                    }

                }
                else
                {
                    NoRecords = true;
                }
                // Both the no-data case and the no-error-rows case show "none" in a blockquote
                // instead of a table.
                if (NoRecords)
                {
                    _xmlWriter.WriteRaw("<blockquote>");
                    _xmlWriter.WriteRaw(GUILanguage.Instance.GetMessageString("none"));
                    _xmlWriter.WriteRaw("</blockquote>");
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

        private void InitializeReportData()
        {
            // Builds the two tables that all writers query. Processes are referenced from Shapes
            // by PID through ProcessID and from other processes through ParentID.
            _ReportData = new DataSet("ImportReportData");

            DataTable dtPr = new DataTable("Processes");
            // Auto-increment starting at 1 means no process has PID 0. The sub-process lookup
            // relies on this when it turns a missing ParentID into "PID=0".
            DataColumn dtColPR = dtPr.Columns.Add("PID", typeof(int));
            dtColPR.AutoIncrement = true;
            dtColPR.AutoIncrementSeed = 1;
            dtPr.Columns.Add("PName");
            // PType 0 is a process, 1 a subprocess and 2 an activity set, as the public Add
            // methods pass them. It defaults to 0.
            dtColPR = dtPr.Columns.Add("PType", typeof(int));
            dtColPR.DefaultValue = 0;
            // ParentID stays DBNull when no parent was found, and for top-level processes.
            dtPr.Columns.Add("ParentID", typeof(int));

            _ReportData.Tables.Add(dtPr);

            DataTable dtShapes = new DataTable("Shapes");
            dtShapes.Columns.Add("SType", typeof(int));
            dtShapes.Columns.Add("SStatus", typeof(int));
            dtShapes.Columns.Add("SName");
            dtShapes.Columns.Add("SText");
            dtShapes.Columns.Add("Severity");
            dtShapes.Columns.Add("SError");
            dtShapes.Columns.Add("ProcessID");
            // SeverityId holds the enum value and Severity its display name. WriteFailureTable
            // passes both to GetSeverityHTML.
            dtShapes.Columns.Add("SeverityId", typeof(int));
            _ReportData.Tables.Add(dtShapes);
        }

        /// <summary>
        /// Encodes a cell value for HTML and doubles { and } so the result can sit inside the
        /// string.Format pattern built in WriteFailureTable. Null and DBNull are returned
        /// unchanged.
        /// </summary>
        private static object HtmlEncodeValue(object value)
        {
            if (value == null || value == DBNull.Value)
                return value;
            return WebUtility.HtmlEncode(value.ToString()).Replace("{", "{{").Replace("}", "}}");
        }

        /// <summary>
        /// Doubles single quotes because the value is placed inside a quoted RowFilter literal. For
        /// example, Order's Flow becomes 'Order''s Flow'. Null becomes empty, which only matches a
        /// process named with an empty string.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Central writer behind every public Add method. It finds or creates the process row for
        /// ProcessName and ProcessType, then appends one Shapes row that points at it.
        /// </summary>
        private void AddReportRecord(string ProcessName, int ProcessType, string ParentName, string shapeName, string shapeText, string error, int shapeType, int shapeStatus, enumMessageSeverity enumMsgSev)
        {
            try
            {
                // Lazy creation: the first Add call of any kind builds the DataSet. Before that,
                // every section reports "none".
                if (_ReportData == null)
                {
                    InitializeReportData();
                }
                // Stays -1 when ProcessName is null, as in AddError. In that case ProcessID is
                // left empty and the record joins no process section.
                int pId = -1;
                if (ProcessName != null)
                {
                    DataView dv = _ReportData.Tables["Processes"].DefaultView;
                    // Processes are identified by name and type together. A second call with the
                    // same pair reuses the first PID, even if a different ParentName is passed.
                    // The same name with another type creates a separate row.
                    dv.RowFilter = "PName = '" + EscapeFilterValue(ProcessName) + "' and PType=" + ProcessType.ToString();
                    if (dv.Count > 0)
                    {
                        pId = (int)dv[0]["PID"];
                    }
                    else
                    {
                        // iParentType holds the parent's PID, not a type. It stays 0 when no
                        // parent is found or when ProcessType is 0.
                        int iParentType = 0;
                        if (ProcessType != 0)
                        {
                            // Parents are searched only among top-level processes (PType 0). An
                            // activity set whose parent is a subprocess therefore gets no
                            // ParentID.
                            dv.RowFilter = "PName = '" + EscapeFilterValue(ParentName) + "' and PType=0";
                            if (dv.Count > 0)
                            {
                                iParentType = (int)dv[0]["PID"];
                            }
                        }
                        // AddNew on the filtered view still adds the row to the table. After
                        // EndEdit, the auto-increment PID can be read back from the same row view.
                        DataRowView myDRV = dv.AddNew();
                        myDRV.BeginEdit();
                        myDRV["PName"] = ProcessName;
                        myDRV["PType"] = ProcessType;
                        if (iParentType != 0)
                        {
                            myDRV["ParentID"] = iParentType;
                        }

                        myDRV.EndEdit();
                        pId = (int)myDRV["PID"];
                    }
                }
                // Every call appends a new Shapes row, so reporting the same shape twice lists it
                // twice and raises the section totals.
                DataRow dr = _ReportData.Tables["Shapes"].NewRow();
                dr["SType"] = shapeType;
                dr["SStatus"] = shapeStatus;
                // Null name and text are stored as empty strings. This keeps the grouping
                // comparison in WriteFailureTable and the table cells free of DBNull.
                if (shapeName == null)
                    shapeName = string.Empty;
                dr["SName"] = shapeName;
                if (shapeText == null)
                    shapeText = string.Empty;
                dr["SText"] = shapeText;
                dr["SeverityId"] = (int)enumMsgSev;
                dr["Severity"] = Utilities.GetMessageSeverityName(enumMsgSev);
                dr["SError"] = error;
                if (pId != -1)
                    dr["ProcessID"] = pId;
                _ReportData.Tables["Shapes"].Rows.Add(dr);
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
        #endregion Private methods

        #region Public methods

        /// <summary>
        /// The NotMapped methods store status 1 and severity Warning. Process, SubProcess and
        /// ActivitySet variants pass PType 0, 1 and 2. Node variants pass SType 0 and connection
        /// variants SType 1.
        /// </summary>
        public void AddProcessNodeNotMapped(string ProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ProcessName, 0, null, shapeName, shapeText, error, 0, 1, enumMessageSeverity.Warning);
        }

        public void AddSubProcessNodeNotMapped(string SubprocessName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(SubprocessName, 1, ParentProcessName, shapeName, shapeText, error, 0, 1, enumMessageSeverity.Warning);
        }

        public void AddActivitySetNodeNotMapped(string ActivitySetName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ActivitySetName, 2, ParentProcessName, shapeName, shapeText, error, 0, 1, enumMessageSeverity.Warning);
        }

        public void AddProcessConnectionNotMapped(string ProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ProcessName, 0, null, shapeName, shapeText, error, 1, 1, enumMessageSeverity.Warning);
        }

        /// <summary>
        /// Stores exactly the same values as AddProcessConnectionNotMapped. These connections
        /// therefore appear in the not-processed connections table, with the error text as the only
        /// difference.
        /// </summary>
        public void AddProcessConnectionDiffPages(string ProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ProcessName, 0, null, shapeName, shapeText, error, 1, 1, enumMessageSeverity.Warning);
        }

        public void AddSubProcessConnectionNotMapped(string SubprocessName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(SubprocessName, 1, ParentProcessName, shapeName, shapeText, error, 1, 1, enumMessageSeverity.Warning);
        }

        public void AddActivitySetConnectionNotMapped(string ActivitySetName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ActivitySetName, 2, ParentProcessName, shapeName, shapeText, error, 1, 1, enumMessageSeverity.Warning);
        }


        /// <summary>
        /// The NotConnected methods store status 2 with Warning severity. They are shown in the
        /// separate "not connected" tables of each process part.
        /// </summary>
        public void AddProcessNodeNotConnected(string ProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ProcessName, 0, null, shapeName, shapeText, error, 0, 2, enumMessageSeverity.Warning);
        }

        public void AddSubProcessNodeNotConnected(string SubprocessName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(SubprocessName, 1, ParentProcessName, shapeName, shapeText, error, 0, 2, enumMessageSeverity.Warning);
        }

        public void AddActivitySetNodeNotConnected(string ActivitySetName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ActivitySetName, 2, ParentProcessName, shapeName, shapeText, error, 0, 2, enumMessageSeverity.Warning);
        }

        public void AddProcessConnectionNotConnected(string ProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ProcessName, 0, null, shapeName, shapeText, error, 1, 2, enumMessageSeverity.Warning);
        }

        public void AddSubProcessConnectionNotConnected(string SubprocessName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(SubprocessName, 1, ParentProcessName, shapeName, shapeText, error, 1, 2, enumMessageSeverity.Warning);
        }

        public void AddActivitySetConnectionNotConnected(string ActivitySetName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ActivitySetName, 2, ParentProcessName, shapeName, shapeText, error, 1, 2, enumMessageSeverity.Warning);
        }

        /// <summary>
        /// Records a general error with no process, shape name or text. SType and SStatus -1 place
        /// it only in the Exceptions section, with Error severity.
        /// </summary>
        public void AddError(string errorMessage)
        {
            AddReportRecord(null, -1, null, null,null, errorMessage, -1, -1, enumMessageSeverity.Error);
        }

        /// <summary>
        /// The NotImported methods store status 3 with Warning severity. The failure section lists
        /// them in the same tables as status 1.
        /// </summary>
        public void AddProcessNodeNotImported(string ProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ProcessName, 0, null, shapeName, shapeText, error, 0, 3, enumMessageSeverity.Warning);
        }

        public void AddSubProcessNodeNotImported(string SubprocessName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(SubprocessName, 1, ParentProcessName, shapeName, shapeText, error, 0, 3, enumMessageSeverity.Warning);
        }

        public void AddActivitySetNodeNotImported(string ActivitySetName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ActivitySetName, 2, ParentProcessName, shapeName, shapeText, error, 0, 3, enumMessageSeverity.Warning);
        }

        public void AddProcessConnectionNotImported(string ProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ProcessName, 0, null, shapeName, shapeText, error, 1, 3, enumMessageSeverity.Warning);
        }

        public void AddSubProcessConnectionNotImported(string SubprocessName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(SubprocessName, 1, ParentProcessName, shapeName, shapeText, error, 1, 3, enumMessageSeverity.Warning);
        }

        public void AddActivitySetConnectionNotImported(string ActivitySetName, string ParentProcessName, string shapeName, string shapeText, string error)
        {
            AddReportRecord(ActivitySetName, 2, ParentProcessName, shapeName, shapeText, error, 1, 3, enumMessageSeverity.Warning);
        }

        /// <summary>
        /// The process name is passed as both process and parent, but with PType 0 no parent lookup
        /// happens. The record is filed under a top-level process of that name with status
        /// STATUS_ADDED and Information severity.
        /// </summary>
        public void AddInfoNodeAdded(string ParentProcessName, string shapeName, string shapeText, string Info)
        {
            AddReportRecord(ParentProcessName, 0, ParentProcessName, shapeName, shapeText, Info, 0, STATUS_ADDED, enumMessageSeverity.Information);
        }

        /// <summary>
        /// Same as AddInfoNodeAdded but with SType 1, so the record appears in the added
        /// connections table.
        /// </summary>
        public void AddInfoConnectionAdded(string ParentProcessName, string shapeName, string shapeText, string Info)
        {
            AddReportRecord(ParentProcessName, 0, ParentProcessName, shapeName, shapeText, Info, 1, STATUS_ADDED, enumMessageSeverity.Information);
        }

        #endregion Public methods

	}
}
