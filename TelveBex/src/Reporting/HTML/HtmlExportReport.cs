/*
 * Builds the HTML report for a diagram export. Callers first record outcomes through the Add
 * methods, which append typed rows to one DataTable. They also set the option properties, the
 * counter properties and the exported file list. The overridden section writers then render that
 * shared state through _xmlWriter. Each section selects rows by an SType/SStatus code pair, so the
 * codes written by the Add methods and the filter strings in the writers must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Xml;

using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Reporting.HTML
{
	/// <summary>
	/// Summary description for Export HTML report.
	/// </summary>
	public class HtmlExportReport : HtmlVelteviaReport
	{
		// Elements. 
		private const string TAG_FILE = "file";
		private const string TAG_FILE_NAME = "file_name";
		private const string TAG_PAKAGE = "package";
		private const string TAG_PROCESS = "process";

        // Attributes.
        private const string ATT_NAME = "name";
        /// <summary>
        /// Attributes read from the file_name, package and process nodes; a missing attribute falls
        /// back to an empty string.
        /// </summary>
        private const string ATT_DESCRIPTION = "description";

        /// <summary>
        /// WriteOptions tests this against the literal 1 for "connections only"; any other value
        /// prints the extract-all text.
        /// </summary>
        private int _ExpVisioObjects = 0;
        /// <summary>
        /// WriteOptions maps 0 to 3 to a text; any other value leaves the page range text empty.
        /// </summary>
        private int _ExpPageRange = 0;
        /// <summary>
        /// Only printed when the page range mode is 3, as "from - to".
        /// </summary>
        private int _ExpPageRangeFrom = 0;
        private int _ExpPageRangeTo = 0;
        // Added for BPMN validations.
        private int _iDoubleActivitySets = 0;
		/// <summary>
		/// Holds XmlElement items, and each one is cast on read, so any other item type throws. It
		/// stays null until the ExportedFileNames getter is first used, and the writers then treat
		/// it as empty.
		/// </summary>
		private ArrayList _ExportedFileNames = null;
		private bool _bMappingFileIsMissing = false;

		/// <summary>
		/// Pixel widths shared by the header cells and the body cells of every failure table, so
		/// the columns line up.
		/// </summary>
		private const int COLWidthShapeName = 180;
		private const int COLWidthShapeText = 270;
		private const int COLWidthSeverity = 95;

		/// <summary>
		/// One row per recorded item. It is created on the first AddReportRecord call, so it is
		/// null until then, and every reader checks for null first.
		/// </summary>
		DataTable _ReportData = null;

		/// <summary>
		/// Values of ExpVisioObjects, as WriteOptions reads them
		/// </summary>
		public sealed class ExportVisioObjects
		{
			/// <summary>
			/// These match the literals WriteOptions compares against. Changing them here does not
			/// change what the report prints.
			/// </summary>
			public const int AllShapes = 0;
			public const int ConnectedShapes = 1;
		}

		/// <summary>
		/// Values of ExpPageRange, as WriteOptions reads them
		/// </summary>
		public sealed class ExportPageRange
		{
			/// <summary>
			/// WriteOptions switches on the literals 0 to 3, not on these names. Keep both in step.
			/// </summary>
			public const int AllPages = 0;
			public const int RegionSelected = 1;
			public const int CurrentPage = 2;
			public const int PageRange = 3;
		}
		
		public HtmlExportReport()
		{
		}

		/// <summary>
		/// These properties are write-only; the values are read back only by WriteOptions.
		/// </summary>
		public int ExpVisioObjects
		{
			set 
			{
				_ExpVisioObjects = value;
			}
		}
		
		public int ExpPageRange
		{
			set 
			{
				_ExpPageRange = value;
			}
		}
		
		public int ExpPageRangeFrom
		{
			set 
			{
				_ExpPageRangeFrom = value;
			}
		}
		
		public int ExpPageRangeTo
		{
			set 
			{
				_ExpPageRangeTo = value;
			}
		}

        public int DoubleActivitySets
        {
            get { return _iDoubleActivitySets; }
            set { _iDoubleActivitySets = value; }
        }

		public bool MappingFileIsMissing
		{
			get { return _bMappingFileIsMissing; }
			set { _bMappingFileIsMissing = value; }
		}

		#region Abstract methods overrides

		protected override string ReportTitle
		{
			get 
			{
				return GUILanguage.Instance.GetMessageString("titleRepExport");
			}
		}
	
		/// <summary>
		/// A fixed, unlocalized name, unlike the localized title and headers around it.
		/// </summary>
		protected override string ExportName
		{
			get 
			{
				return "ExportReport";
			}
		}

		protected override string ReportHeader 
		{
			get 
			{
				return GUILanguage.Instance.GetMessageString("headRepExport");
			}
		}

        protected override string ReportHeader2
        {
            get
            {
                return GUILanguage.Instance.GetMessageString("headRepExport2");
            }
        }
		#endregion

		#region Additional files properties

		/// <summary>
		/// Lazily creates the list so callers can Add to it directly. WriteFileInfo and
		/// WriteFileDescription read the field, not this property, so a list never touched here
		/// shows as no files.
		/// </summary>
		public ArrayList ExportedFileNames
		{
			get 
			{
				if (_ExportedFileNames == null)
					_ExportedFileNames = new ArrayList();

				return _ExportedFileNames; 
			}
		}

		#endregion
	

		#region Specific report sections

		/// <summary>
		/// Writes the header lines: Visio file, mapping file, exported file names and export time.
		/// Each file name is HTML-encoded and joined with ", ". For example, names a.xml and b.xml
		/// give ", a.xml, b.xml". Removing the first character then leaves " a.xml, b.xml".
		/// </summary>
		protected override void WriteFileInfo()
		{
			string sFileList = String.Empty;

			if (_ExportedFileNames != null)
			{
				foreach (Object o in _ExportedFileNames)
				{
					XmlElement element = (XmlElement)o;
					XmlNode node = element.SelectSingleNode(TAG_FILE_NAME);

					// Each entry is prefixed with ", " so the loop needs no first-item check; the
					// leading comma is removed afterwards.
					sFileList += ", " + WebUtility.HtmlEncode(XmlHelper.getAttributeValue(node, ATT_NAME, String.Empty));
				}

				if (sFileList.Length > 0)
				{
					// Removes only the comma. The leading space stays and sits after the label's
					// colon.
					sFileList = sFileList.Remove(0, 1);
				}
			}

			// Write file info
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgVisioFileN") + " : </b>" + WebUtility.HtmlEncode(VelteviaContext.CurrentVisioFile.ToString()) + "<br />");
			// The context values are HTML-encoded here because WriteRaw emits text unescaped.
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgMapFileN") + " : </b>" + WebUtility.HtmlEncode(VendorContext.MappingOutFile.ToString()) + "<br />");
			// sFileList is not encoded again, since each name was already encoded when the list
			// was built.
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgExpFileN") + " : </b>" + sFileList + "<br />");
			// The "f" pattern gives the full date with short time in the current culture, taken
			// when this section is written.
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgExpTime") + " : </b>" + DateTime.Now.ToString("f") + "<br />");
			
		}

		/// <summary>
		/// Each href must equal an id passed to WriteStartSection in WriteSections, or the link
		/// goes nowhere. The summary section has no entry.
		/// </summary>
		protected override void WriteTableOfContents()
		{
			// Write the info

			_xmlWriter.WriteRaw("<h5><a href=#Options>"  + GUILanguage.Instance.GetMessageString("msgOptions") + "</a></h5>");
			_xmlWriter.WriteRaw("<h5><a href=#FileDescription>" + GUILanguage.Instance.GetMessageString("msgExpFileDesc") + "</a></h5>");
			_xmlWriter.WriteRaw("<h5><a href=#FailureExplanation>" + GUILanguage.Instance.GetMessageString("msgFailExplain") + "</a></h5>");
			_xmlWriter.WriteRaw("<h5><a href=#AddedShapes>" + GUILanguage.Instance.GetMessageString("msgAddShapes") + "</a></h5>");
			_xmlWriter.WriteRaw("<h5><a href=#Exceptions>" + GUILanguage.Instance.GetMessageString("msgExceptions") + "</a></h5>");
		}

		/// <summary>
		/// Writes the sections in table-of-contents order. Each is closed and followed by a link
		/// back to the contents, and WriteEmptyRow separates consecutive sections.
		/// </summary>
		protected override void WriteSections()
		{
			WriteStartSection("Options",  GUILanguage.Instance.GetMessageString("msgOptions"));
			WriteOptions();
			WriteEndSection();
			WriteTableOfContentsLink();

			WriteEmptyRow();
			WriteStartSection("FileDescription",  GUILanguage.Instance.GetMessageString("msgExpFileDesc"));
			WriteFileDescription();
			WriteEndSection();
			WriteTableOfContentsLink();

			WriteEmptyRow();
			WriteStartSection("FailureExplanation",  GUILanguage.Instance.GetMessageString("msgFailExplain"));
			WriteFailureExplanation();
			WriteEndSection();
			WriteTableOfContentsLink();

			WriteEmptyRow();
			WriteStartSection("AddedShapes",  GUILanguage.Instance.GetMessageString("msgAddShapes"));
			WriteAddedShapes();
			WriteEndSection();
			WriteTableOfContentsLink();

			WriteEmptyRow();
			WriteStartSection("Exceptions", GUILanguage.Instance.GetMessageString("msgExceptions"));
			WriteErrors();
			WriteEndSection();
			WriteTableOfContentsLink();
		}

		protected override void WriteSummarySection()
		{
			WriteStartSection("Summary",  GUILanguage.Instance.GetMessageString("msgSummary"));
			WriteSummary();
			_xmlWriter.WriteRaw("<br><hr>");
			WriteEndSection();
			WriteEmptyRow();
		}

		#endregion

		#region Section write methods

		/// <summary>
		/// Writes one table row per exported file element. The row holds a definition list: the
		/// file name, then the package name and description if a package child exists, then the
		/// name and description of every process child, in document order.
		/// </summary>
		private void WriteFileDescription()
		{
			_xmlWriter.WriteStartElement("table");
			_xmlWriter.WriteAttributeString("width","100%");
			_xmlWriter.WriteAttributeString("border","0");
			_xmlWriter.WriteAttributeString("CellSpacing","0");

			if (_ExportedFileNames != null)
			{
				foreach (Object o in _ExportedFileNames)
				{
					XmlElement element = (XmlElement)o;
					_xmlWriter.WriteStartElement("tr");
					_xmlWriter.WriteAttributeString("class", "MainDataTbl");
					_xmlWriter.WriteStartElement("td");
					_xmlWriter.WriteStartElement("dl");
					XmlNode node = element.SelectSingleNode(TAG_FILE_NAME);

					_xmlWriter.WriteRaw("<dt><b>" + GUILanguage.Instance.GetMessageString("msgExpFileN") + " : </b>" + 
						WebUtility.HtmlEncode(XmlHelper.getAttributeValue(node, ATT_NAME, String.Empty)) + "</dt>");

					node = element.SelectSingleNode(TAG_PAKAGE);

					if (node != null)
					{
						_xmlWriter.WriteRaw("<dd><b>" + GUILanguage.Instance.GetMessageString("msgPackageHeaderName") + ":</b> " +
                            WebUtility.HtmlEncode(XmlHelper.getAttributeValue(node, ATT_NAME, String.Empty)) + "<br/></dd>");

						_xmlWriter.WriteRaw("<dd><b>" + GUILanguage.Instance.GetMessageString("msgPackageHeaderDesc") + ":</b> "  +
                            WebUtility.HtmlEncode(XmlHelper.getAttributeValue(node, ATT_DESCRIPTION, String.Empty)) + "<br/></dd>");
					}

					XmlNodeList processNodes = element.SelectNodes(TAG_PROCESS);

					foreach (XmlNode pNode in processNodes)
					{
						_xmlWriter.WriteRaw("<dd><b>" + GUILanguage.Instance.GetMessageString("msgProcessHeaderName") + ":</b> " +
                            WebUtility.HtmlEncode(XmlHelper.getAttributeValue(pNode, ATT_NAME, String.Empty)) + "<br/></dt>");

						_xmlWriter.WriteRaw("<dd><b>" + GUILanguage.Instance.GetMessageString("msgProcessHeaderDesc") + ":</b> " +
                            WebUtility.HtmlEncode(XmlHelper.getAttributeValue(pNode, ATT_DESCRIPTION, String.Empty)) + "<br/></dd>");
					}
					
					// Elements are closed in reverse order of opening; an extra or missing close
					// would shift every later section's nesting.
					_xmlWriter.WriteEndElement(); // dl
					_xmlWriter.WriteEndElement(); // td
					_xmlWriter.WriteEndElement(); // tr
				}
			}
			_xmlWriter.WriteEndElement(); // table
		}

		/// <summary>
		/// Prints status and counters. The added counts come from rows with SStatus 3, and the
		/// failed counts are derived. For example, TotalShapes 10 and TotalShapesExported 7 print 3
		/// failed shapes. The fixed lines appear only when their counter is above zero.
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

			int iShapesAdded = 0;
			int iConnectionsAdded = 0;
			object objCount;

			if (_ReportData != null)
			{
				// COUNT over the filtered rows; the null and DBNull guards leave the count at 0 if
				// no value comes back.
				objCount = _ReportData.Compute("COUNT(SType)", "SType=1 AND SStatus=3");

				if (objCount != null && objCount != DBNull.Value)
					iShapesAdded = (int)objCount;

				objCount = _ReportData.Compute("COUNT(SType)", "SType=2 AND SStatus=3");

				if (objCount != null && objCount != DBNull.Value)
					iConnectionsAdded = (int)objCount;
			}

			_xmlWriter.WriteRaw("<blockquote>");

			// SuccesStatus picks the message key, so this line follows the same error and failure
			// rules as that property.
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgStatus") + ":</b> " +
				"<font style=\"FONT-WEIGHT: bold; \">" + GUILanguage.Instance.GetMessageString((SuccesStatus ? "success" : "failed")) + "</font><br/><br/>");


			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgTotShapes") + ":</b> "+
				TotalShapes.ToString()+"<br/>");


			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgShapesExp") + ":</b> " +
				TotalShapesExported.ToString() + "<br />");


			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgShapesAdded") + ":</b> " +
				iShapesAdded.ToString() + "<br />");

			// Shapes recorded as deliberately not exported still count as failed here, although
			// SuccesStatus subtracts them.
			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgShapesFail") + ":</b> "+
				(TotalShapes - TotalShapesExported).ToString() + "<br />");

			if (TotalShapesFixed > 0)
			{
				_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgShapesFixed") + ":</b> " +
					TotalShapesFixed.ToString() + "<br /><br />");
			}


			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgTotConn") + ":</b> "+
				TotalConnections.ToString() + "<br />");


			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgConExp") + ":</b> "+
				TotalConnectionsExported.ToString() + "<br />");

			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgConAdded") + ":</b> " +
				iConnectionsAdded.ToString() + "<br />");

			_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgConFail") + ":</b> "+
				(TotalConnections - TotalConnectionsExported).ToString() + "<br />");

			if (TotalConnectionsFixed > 0)
			{
				_xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgConFixed") + ":</b> " +
					TotalConnectionsFixed.ToString() + "<br />");
			}

            // Only this line and the matching failure block depend on the BPMN flag; the rows are
            // recorded either way.
            if (GuiContext.BPMN_Validation)
            {
                _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgActSetAlreadyProcessedSec") + ":</b> " +
                    DoubleActivitySets.ToString() + "<br />");
            }

			
			_xmlWriter.WriteRaw("</blockquote>");

			_xmlWriter.WriteEndElement(); // td
			_xmlWriter.WriteEndElement(); // tr
			_xmlWriter.WriteEndElement(); // table
		}

		/// <summary>
		/// Writes the chosen page range, the object selection and the four export flags from
		/// VendorContext as yes or no.
		/// </summary>
		private void WriteOptions()
		{		
			_xmlWriter.WriteStartElement("table");
			_xmlWriter.WriteAttributeString("width", "100%");
			_xmlWriter.WriteAttributeString("border", "0");
			_xmlWriter.WriteAttributeString("CellSpacing", "0");
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class", "MainDataTbl");
			_xmlWriter.WriteStartElement("td");
		
			_xmlWriter.WriteRaw("<dl>");

			string strPageRange = string.Empty; 

			// A value outside 0 to 3 matches no case and prints an empty range.
			switch(this._ExpPageRange)
			{
				case 0: 
					strPageRange = GUILanguage.Instance.GetMessageString("msgPageAll");
					break;

				case 1: 
					strPageRange = GUILanguage.Instance.GetMessageString("msgPageSel");
					break;

				case 2: 
					strPageRange = GUILanguage.Instance.GetMessageString("msgPageCurrent");
					break;

				case 3: 
					// For example, from 2 to 5 prints "2 - 5". The bounds are not checked against
					// each other.
					strPageRange = this._ExpPageRangeFrom.ToString() + " - "+ this._ExpPageRangeTo.ToString();
					break;
			}

			_xmlWriter.WriteRaw("<dt><b>" + GUILanguage.Instance.GetMessageString("msgPageRange")+ "&nbsp;:&nbsp;</b>"+ strPageRange + "</dt><dd/>");


			// Only exactly 1 selects the connections-only text.
			_xmlWriter.WriteRaw("<dt><b>" + GUILanguage.Instance.GetMessageString("msgExpVisObjs") + "&nbsp;:&nbsp;</b>"+ 
				((_ExpVisioObjects == 1) ? GUILanguage.Instance.GetMessageString("msgExpVisConnOnly") :  GUILanguage.Instance.GetMessageString("msgExpVisExtractAll") )	+ "<br/></dt><dd/>");

			_xmlWriter.WriteRaw("<dt><b>" + GUILanguage.Instance.GetMessageString("msgProcess") + "</b></dt>");

			_xmlWriter.WriteRaw("<dd><b>" + GUILanguage.Instance.GetMessageString("msgExpConvertUnknown") + "&nbsp;:&nbsp;</b>" +
				((VendorContext.CK_ExportUnknownToTask.BooleanValue) ? GUILanguage.Instance.GetMessageString("yes") : GUILanguage.Instance.GetMessageString("no")) + "</dd>");

			_xmlWriter.WriteRaw("<dd><b>" + GUILanguage.Instance.GetMessageString("msgExpAddStartStop") + "&nbsp;:&nbsp;</b>" +
				((VendorContext.CK_ExportAddStartStop.BooleanValue) ? GUILanguage.Instance.GetMessageString("yes") : GUILanguage.Instance.GetMessageString("no")) + "</dd>");

			_xmlWriter.WriteRaw("<dd><b>" + GUILanguage.Instance.GetMessageString("msgExpReplaceProcess") + "&nbsp;:&nbsp;</b>" +
				((VendorContext.CK_ExportReplaceProcess.BooleanValue) ? GUILanguage.Instance.GetMessageString("yes") : GUILanguage.Instance.GetMessageString("no")) + "</dd>");

			_xmlWriter.WriteRaw("<dd><b>" + GUILanguage.Instance.GetMessageString("msgExpUseMapDefaults") + "&nbsp;:&nbsp;</b>" +
				((VendorContext.CK_ExportUseMappingDefaults.BooleanValue) ? GUILanguage.Instance.GetMessageString("yes") : GUILanguage.Instance.GetMessageString("no")) + "</dd>");

			_xmlWriter.WriteRaw("</dl>");

			_xmlWriter.WriteEndElement(); // td
			_xmlWriter.WriteEndElement(); // tr
			_xmlWriter.WriteEndElement(); // table
		}

		/// <summary>
		/// Writes one outer table with a row per failure category, each holding its own sub-table.
		/// The pairs are 1/1 nodes not exported, 1/2 nodes not connected, 2/1 connections not
		/// exported, 2/2 connections not connected, 3/1 multiple connections, 0/1 unknown shapes,
		/// and 4/0 repeated activity sets when BPMN validation is on. Rows are sorted by SName
		/// because WriteFailureTable groups consecutive equal names.
		/// </summary>
		private void WriteFailureExplanation()
		{
			_xmlWriter.WriteStartElement("table");
			_xmlWriter.WriteAttributeString("width", "100%");
			_xmlWriter.WriteAttributeString("border", "0");
			_xmlWriter.WriteAttributeString("CellSpacing", "0");
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class", "MainDataTbl");
			_xmlWriter.WriteStartElement("td");

			//Nodes that were created on the diagram but were not exported
			_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgNodesNotExp") + "</h3></p>");
			// A null table passes null, which WriteFailureTable renders as a "none" row with a
			// total of 0.
			WriteFailureTable((_ReportData == null) ? null : _ReportData.Select("SType=1 AND SStatus=1", "SName ASC"));

			_xmlWriter.WriteEndElement(); //td
			_xmlWriter.WriteEndElement(); //tr

			// Called between the closed row and the next opened one, still inside the outer table.
			WriteEmptyRow();

			//Nodes that were created on the diagram but were not connected
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class", "MainDataTbl");
			_xmlWriter.WriteStartElement("td");

			_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgNodesNotCon") + "</h3></p>");
			WriteFailureTable((_ReportData == null) ? null : _ReportData.Select("SType=1 AND SStatus=2", "SName ASC"));

			_xmlWriter.WriteEndElement(); //td
			_xmlWriter.WriteEndElement(); //tr

			WriteEmptyRow();

			//Connections that were created on the diagram but were not exported
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class", "MainDataTbl");
			_xmlWriter.WriteStartElement("td");

			_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgConNotExp") + "</h3></p>");
			WriteFailureTable((_ReportData == null) ? null : _ReportData.Select("SType=2 AND SStatus=1", "SName ASC"));

			_xmlWriter.WriteEndElement(); //td
			_xmlWriter.WriteEndElement(); //tr

			WriteEmptyRow();

			//Connections that were created on the diagram but were not connected
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class", "MainDataTbl");
			_xmlWriter.WriteStartElement("td");

			_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgConNotCon") + "</h3></p>");
			WriteFailureTable((_ReportData == null) ? null : _ReportData.Select("SType=2 AND SStatus=2", "SName ASC"));

			_xmlWriter.WriteEndElement(); //td
			_xmlWriter.WriteEndElement(); //tr

			WriteEmptyRow();

			//Connections that have too many directions
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class", "MainDataTbl");
			_xmlWriter.WriteStartElement("td");

			_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgMultCon") + "</h3></p>");
			WriteFailureTable((_ReportData == null) ? null : _ReportData.Select("SType=3 AND SStatus=1", "SName ASC"));

			_xmlWriter.WriteEndElement(); //td
			_xmlWriter.WriteEndElement(); //tr

			WriteEmptyRow();

			//Shapes that there wasn't any valid mapping for
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class", "MainDataTbl");
			_xmlWriter.WriteStartElement("td");

			_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgRepUnknown") + "</h3></p>");
			WriteFailureTable((_ReportData == null) ? null : _ReportData.Select("SType=0 AND SStatus=1", "SName ASC"));

			_xmlWriter.WriteEndElement(); //td
			_xmlWriter.WriteEndElement(); //tr

            if (GuiContext.BPMN_Validation)
            {
                WriteEmptyRow();
                //Shapes that there are more than one activity on same activity set
                _xmlWriter.WriteStartElement("tr");
                _xmlWriter.WriteAttributeString("class", "MainDataTbl");
                _xmlWriter.WriteStartElement("td");

                _xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgActSetAlreadyProcessedSec") + "</h3></p>");
                // These rows come from AddDoubleActivitySet, so the name column shows the activity
                // set id and the text column shows the page.
                WriteFailureTable((_ReportData == null) ? null : _ReportData.Select("SType=4 AND SStatus=0", "SName ASC"));

                _xmlWriter.WriteEndElement(); //td
                _xmlWriter.WriteEndElement(); //tr
            }
			_xmlWriter.WriteEndElement(); // table
			
		}

		/// <summary>
		/// Lists the rows with SStatus 3 for nodes and connections; these are the same rows counted
		/// as added in the summary.
		/// </summary>
		private void WriteAddedShapes()
		{
			_xmlWriter.WriteStartElement("table");
			_xmlWriter.WriteAttributeString("width", "100%");
			_xmlWriter.WriteAttributeString("border", "0");
			_xmlWriter.WriteAttributeString("CellSpacing", "0");
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class", "MainDataTbl");
			_xmlWriter.WriteStartElement("td");
			_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgNodeAdded") + "</h3></p>");
			WriteFailureTable((_ReportData == null) ? null : _ReportData.Select("SType=1 AND SStatus=3", "SName ASC"));

			_xmlWriter.WriteEndElement(); //td
			_xmlWriter.WriteEndElement(); //tr

			WriteEmptyRow();

			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class", "MainDataTbl");
			_xmlWriter.WriteStartElement("td");
			_xmlWriter.WriteRaw("<p><h3>" + GUILanguage.Instance.GetMessageString("msgConAdded") + "</h3></p>");
			WriteFailureTable((_ReportData == null) ? null : _ReportData.Select("SType=2 AND SStatus=3", "SName ASC"));

			_xmlWriter.WriteEndElement(); // td
			_xmlWriter.WriteEndElement(); // tr
			_xmlWriter.WriteEndElement(); // table
		}

		/// <summary>
		/// The header has four columns. The first three have fixed widths, and the reason column
		/// takes the remaining width.
		/// </summary>
		private void WriteFailureTableHeader()
		{
			_xmlWriter.WriteStartElement("tr");
			_xmlWriter.WriteAttributeString("class", "TblHeader");
			_xmlWriter.WriteRaw("<td style=\"WIDTH: "+COLWidthShapeName.ToString() +"px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgShapeName") + "</td>");
			_xmlWriter.WriteRaw("<td style=\"WIDTH: "+COLWidthShapeText.ToString()+"px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgShapeText") + "</td>");
			_xmlWriter.WriteRaw("<td style=\"WIDTH: "+COLWidthSeverity.ToString()+"px;WORD-WRAP: break-word;\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgSeverity") + "</td>");
			_xmlWriter.WriteRaw("<td style=\"WORD-WRAP: break-word;\" class=\"HeadCell\">" + GUILanguage.Instance.GetMessageString("msgShapeReason") + "</td>");
			_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Rows must arrive sorted by SName. Each run of equal names becomes one group whose first
		/// row carries the name cell with rowspan {0}. Later rows add a row without a name cell.
		/// The group's HTML is built as a format string and only written when the next name starts,
		/// or after the loop, once the rowspan is known. {1} puts the same bgcolor on every row of
		/// alternating groups.
		/// </summary>
		private void WriteFailureTable(DataRow[] recs)
		{
			_xmlWriter.WriteStartElement("table style=\"WORD-WRAP: break-word;\"");
			_xmlWriter.WriteAttributeString("width", "100%");
			_xmlWriter.WriteAttributeString("border", "0");
			_xmlWriter.WriteAttributeString("CellSpacing", "0");

			WriteFailureTableHeader();

			if (recs != null && recs.Length > 0)
			{
				string sName = null;
				string frmTemp = string.Empty;
				int shpCout = 0;
				bool bfirst = true;

				foreach (DataRow rec in recs)
				{
						// SName is never null in stored rows, so the initial null sName always
						// starts a new group on the first row.
						if (rec["SName"].ToString() != sName)
						{
							// On the first row frmTemp is still empty, so this writes nothing.
							// After that, it flushes the finished previous group.
							_xmlWriter.WriteRaw(string.Format(frmTemp,
								shpCout,
								(bfirst) ? "bgcolor=\"" + AlternateColor + "\"" : string.Empty));
							// Counts the new group's first row; later equal-name rows increment
							// it, and the total becomes the rowspan.
							shpCout = 1;
							// bfirst starts true and flips before each group is built, so the
							// first group is flushed plain and the second gets AlternateColor. For
							// example, rows A, A, B give A with rowspan 2 unshaded and B with
							// rowspan 1 shaded.
							bfirst = !bfirst;
							frmTemp = "<tr {1}><td style=\"WIDTH: "+COLWidthShapeName +"px;WORD-WRAP: break-word;\" rowspan=\"{0}\" >" + CheckEmptyVal(HtmlText(rec["SName"])) +
							"</td><td style=\"WIDTH: "+COLWidthShapeText.ToString()+"px;WORD-WRAP: break-word;\">" + CheckEmptyVal(HtmlText(rec["SText"])) + "</td><td style=\"WIDTH: "+COLWidthSeverity.ToString()+"px;WORD-WRAP: break-word;\">" +
								GetSeverityHTML(rec["SeverityId"].ToString(), rec["Severity"].ToString()) + "</td>";

							frmTemp = frmTemp + "<td>" + CheckEmptyVal(HtmlText(rec["SError"])) + "</td></tr>";

							sName = rec["SName"].ToString();
						}
						else
						{
							shpCout++;

							frmTemp = frmTemp + "<tr {1} style=\"WIDTH: "+COLWidthShapeText.ToString()+"px;WORD-WRAP: break-word;\"><td>" + CheckEmptyVal(HtmlText(rec["SText"])) + "</td><td>" +
								GetSeverityHTML(rec["SeverityId"].ToString(), rec["Severity"].ToString()) + "</td><td>" + CheckEmptyVal(HtmlText(rec["SError"])) + "</td></tr>";
						}
				}

				// Flushes the last group, which no following name triggered.
				_xmlWriter.WriteRaw(string.Format(frmTemp,
					shpCout,
					(bfirst) ? "bgcolor=\"" + AlternateColor + "\"" : string.Empty));
			
				_xmlWriter.WriteStartElement("tr");
				// The total counts rows, not groups; rows A, A, B give 3.
				_xmlWriter.WriteRaw("<td colspan=\"3\" ><b>" + GUILanguage.Instance.GetMessageString("msgTotal") + ":&nbsp;" + recs.Length + "</b></td>");
				_xmlWriter.WriteEndElement();
			}
			else
			{
				_xmlWriter.WriteStartElement("tr");
				_xmlWriter.WriteRaw("<td colspan=\"3\" >" + GUILanguage.Instance.GetMessageString("none") + "</td>");
				_xmlWriter.WriteEndElement();

				_xmlWriter.WriteStartElement("tr");
				_xmlWriter.WriteRaw("<td colspan=\"3\" ><b>" + GUILanguage.Instance.GetMessageString("msgTotal") + ":&nbsp;0</b></td>");
				_xmlWriter.WriteEndElement();
			}

			_xmlWriter.WriteEndElement(); // table
		}

		/// <summary>
		/// Encodes the value for HTML and doubles braces, because the text is built into frmTemp
		/// and later passed to string.Format. For example, "a{b}" becomes "a{{b}}" and prints as
		/// "a{b}". Null and DBNull are returned unchanged so CheckEmptyVal still sees them as
		/// empty.
		/// </summary>
		private static object HtmlText(object value)
		{
			if (value == null || value == DBNull.Value)
				return value;

			return WebUtility.HtmlEncode(value.ToString()).Replace("{", "{{").Replace("}", "}}");
		}

		/// <summary>
		/// Lists the rows added by AddError (SType and SStatus -1) in a one-column table, or "none"
		/// when there are no such rows or no table at all.
		/// </summary>
		private void WriteErrors()
		{
			// No errors by default
			bool bNo_Errors = false;


			if (_ReportData != null)
			{
				DataRow[] errors = _ReportData.Select("SType=-1 AND SStatus=-1");

				if (errors.Length > 0)
				{
					_xmlWriter.WriteStartElement("table style=\"WORD-WRAP: break-word;\"");
					_xmlWriter.WriteAttributeString("width", "100%");
					_xmlWriter.WriteAttributeString("border", "0");
					_xmlWriter.WriteAttributeString("CellSpacing", "0");
					_xmlWriter.WriteStartElement("tr");
					_xmlWriter.WriteAttributeString("class", "TblHeader");
					_xmlWriter.WriteRaw("<td style=\"WORD-WRAP: break-word;\">" + GUILanguage.Instance.GetMessageString("msgErr") + "</td>");
					_xmlWriter.WriteEndElement();

					for (int i = 0; i < errors.Length; i++)
					{
						_xmlWriter.WriteStartElement("tr");

						// Shades the second, fourth and later even-positioned rows with a fixed
						// color, independent of AlternateColor.
						if ((i % 2) == 1)
						{
							_xmlWriter.WriteAttributeString("bgcolor","#f2f4f7"); 
						}

						// A non-empty severity name becomes a prefix ending in ": ", placed before
						// the message.
						string strSeverity = (errors[i]["Severity"].ToString().Length > 0) ? 
							errors[i]["Severity"].ToString() + ": " : string.Empty;

						_xmlWriter.WriteRaw("<td style=\"MARGIN-TOP: 10px;WORD-WRAP: break-word;\">" + WebUtility.HtmlEncode(strSeverity) + WebUtility.HtmlEncode(errors[i]["SError"].ToString()) + "</td>");
						_xmlWriter.WriteEndElement();
					}
	
					_xmlWriter.WriteEndElement(); // table
				}
				else
				{
					// There was nothing in the errors collection!
					bNo_Errors = true;
				}
			}
			else
			{
				// There was nothing in the errors collection!
				bNo_Errors = true;
			}


			if (bNo_Errors)
			{
				_xmlWriter.WriteRaw("<blockquote>");
				_xmlWriter.WriteRaw(GUILanguage.Instance.GetMessageString("none"));
				_xmlWriter.WriteRaw("</blockquote>");
			}
		}

		#endregion

		#region Report data methods

		/// <summary>
		/// Zeroes the eight counters only. TotalContainers, DoubleActivitySets, the recorded rows
		/// and the file list are kept.
		/// </summary>
		public void ResetCounts()
		{
			this.TotalShapes = 0;
			this.TotalConnections = 0;
			this.TotalShapesFixed = 0;
			this.TotalConnectionsFixed = 0;
			this.TotalShapesFailed = 0;
			this.TotalConnectionsFailed = 0;
			this.TotalShapesExported = 0;
			this.TotalConnectionsExported = 0;
		}

		/// <summary>
		/// Counters set by the caller. The summary and SuccesStatus read the totals and the
		/// exported and fixed counts.
		/// </summary>
		private int mTotalShapes = 0;
		private int mTotalConnections = 0;
		private int mTotalShapesFixed = 0;
		private int mTotalConnectionsFixed = 0;
		private int mTotalShapesFailed = 0;
		private int mTotalConnectionsFailed = 0;
		private int mTotalShapesExported = 0;
		private int mTotalConnectionsExported = 0;
		private int mTotalContainers = 0;

		public int TotalShapes
		{
			get { return mTotalShapes; }

			set { mTotalShapes = value; }
		}

		public int TotalConnections
		{
			get { return mTotalConnections; }

			set { mTotalConnections = value; }
		}

		public int TotalShapesFixed
		{
			get { return mTotalShapesFixed; }

			set { mTotalShapesFixed = value; }
		}

		public int TotalConnectionsFixed
		{
			get { return mTotalConnectionsFixed; }

			set { mTotalConnectionsFixed = value; }
		}

		public int TotalShapesFailed
		{
			get { return mTotalShapesFailed; }

			set { mTotalShapesFailed = value; }
		}

		public int TotalConnectionsFailed
		{
			get { return mTotalConnectionsFailed; }

			set { mTotalConnectionsFailed = value; }
		}

		public int TotalShapesExported
		{
			get { return mTotalShapesExported; }

			set { mTotalShapesExported = value; }
		}

		public int TotalConnectionsExported
		{
			get { return mTotalConnectionsExported; }

			set { mTotalConnectionsExported = value; }
		}

		public int TotalContainers
		{
			get { return mTotalContainers; }

			set { mTotalContainers = value; }
		}

		/// <summary>
		/// These are the stored SType codes. The Select and Compute filters throughout this class
		/// repeat them as literal numbers.
		/// </summary>
		const int reportType_Shape = 1;
		const int reportType_Connection = 2;
		const int reportType_MultiCon = 3;
		const int reportType_Unknown = 0;
		const int reportType_CommentUncheked = 4;
		const int reportType_Error = -1;

		/// <summary>
		/// NotExport and Unknown are both 1, so unknown-shape rows are told apart only by SType 0.
		/// </summary>
		const int reportStatus_NotExport = 1;
		const int reportStatus_NotConnected = 2;
		const int reportStatus_Added = 3;
		const int reportStatus_Unknown = 1;
		const int reportStatus_CommentUnchecked = 0;
		const int reportStatus_Error = -1;

		/// <summary>
		/// SType, SStatus and SeverityId are typed int so the filter expressions compare them as
		/// numbers; the other columns hold strings.
		/// </summary>
		private void InitializeReportData()
		{
			_ReportData = new DataTable("ExportReportData");

			_ReportData.Columns.Add("SType", typeof(int));
			_ReportData.Columns.Add("SStatus", typeof(int));
			_ReportData.Columns.Add("SName");
			_ReportData.Columns.Add("SText");
			_ReportData.Columns.Add("Severity");
			_ReportData.Columns.Add("SeverityId", typeof(int));
			_ReportData.Columns.Add("SError");
		}

		/// <summary>
		/// The single writer of report rows. It creates the table on first use and stores null
		/// names or texts as empty strings, so those rows group together. SeverityId keeps the
		/// enum's numeric value for counting, and Severity keeps its display name.
		/// </summary>
		private void AddReportRecord(string shapeName, string shapeText, string error, int shapeType, int shapeStatus, enumMessageSeverity enumMsgSev)
		{
			if (_ReportData == null)
				InitializeReportData();

			DataRow dr = _ReportData.NewRow();

			dr["SType"] = shapeType;
			dr["SStatus"] = shapeStatus;

			if (shapeName == null)
				shapeName = string.Empty;

			dr["SName"] = shapeName;

			if (shapeText == null)
				shapeText = string.Empty;

			dr["SText"] = shapeText;

			dr["SError"] = error;

			// The severity counters filter on SeverityId 1, 2 and 3, so they count whichever enum
			// members convert to those numbers.
			dr["SeverityId"] = (int)enumMsgSev;
			dr["Severity"] = Utilities.GetMessageSeverityName(enumMsgSev);

			_ReportData.Rows.Add(dr);
		}

		/// <summary>
		/// The three-argument overloads supply a default severity. It is Information for nodes not
		/// exported, nodes not connected, connections not exported, connections added and repeated
		/// activity sets. It is Warning for nodes added, connections not connected, multiple
		/// connections and unknown shapes.
		/// </summary>
		public void AddNodeNotExport(string shapeName, string shapeText, string error)
		{
			AddNodeNotExport(shapeName, shapeText, enumMessageSeverity.Information, error);
		}

		public void AddNodeNotExport(string shapeName, string shapeText, enumMessageSeverity severity, string error)
		{
			AddReportRecord(shapeName, shapeText, error, reportType_Shape, reportStatus_NotExport, severity);
		}

		public void AddNodeNotConnected(string shapeName, string shapeText, string error)
		{
			AddNodeNotConnected(shapeName, shapeText, enumMessageSeverity.Information, error);
		}

		public void AddNodeNotConnected(string shapeName, string shapeText, enumMessageSeverity severity, string error)
		{
			AddReportRecord(shapeName, shapeText, error, reportType_Shape, reportStatus_NotConnected, severity);
		}

		public void AddNodeAdded(string shapeName, string shapeText, string error)
		{
			AddNodeAdded(shapeName, shapeText, enumMessageSeverity.Warning, error);
		}

		public void AddNodeAdded(string shapeName, string shapeText, enumMessageSeverity severity, string error)
		{
			AddReportRecord(shapeName, shapeText, error, reportType_Shape, reportStatus_Added, severity);
		}

		public void AddConnectionNotExport(string shapeName, string shapeText, string error)
		{
			AddConnectionNotExport(shapeName, shapeText, enumMessageSeverity.Information, error);
		}

		public void AddConnectionNotExport(string shapeName, string shapeText, enumMessageSeverity severity, string error)
		{
			AddReportRecord(shapeName, shapeText, error, reportType_Connection, reportStatus_NotExport, severity);
		}

		public void AddConnectionNotConnected(string shapeName, string shapeText, string error)
		{
			AddConnectionNotConnected(shapeName, shapeText, enumMessageSeverity.Warning, error);
		}

		public void AddConnectionNotConnected(string shapeName, string shapeText, enumMessageSeverity severity, string error)
		{
			AddReportRecord(shapeName, shapeText, error, reportType_Connection, reportStatus_NotConnected, severity);
		}

		public void AddConnectionAdded(string shapeName, string shapeText, string error)
		{
			AddConnectionAdded(shapeName, shapeText, enumMessageSeverity.Information, error);
		}

		public void AddConnectionAdded(string shapeName, string shapeText, enumMessageSeverity severity, string error)
		{
			AddReportRecord(shapeName, shapeText, error, reportType_Connection, reportStatus_Added, severity);
		}

		public void AddMultipleConnection(string shapeName, string shapeText, string error)
		{
			AddMultipleConnection(shapeName, shapeText, enumMessageSeverity.Warning, error);
		}

		public void AddMultipleConnection(string shapeName, string shapeText, enumMessageSeverity severity, string error)
		{
			AddReportRecord(shapeName, shapeText, error, reportType_MultiCon, reportStatus_NotExport, severity);
		}

		public void AddUnknown(string shapeName, string shapeText, string error)
		{
			AddUnknown(shapeName, shapeText, enumMessageSeverity.Warning, error);
		}

		public void AddUnknown(string shapeName, string shapeText, enumMessageSeverity severity, string error)
		{
			AddReportRecord(shapeName, shapeText, error, reportType_Unknown, reportStatus_Unknown, severity);
		}

        /// <summary>
        /// The activity set id is stored in the name column and the page in the text column, so the
        /// failure table groups by activity set.
        /// </summary>
        public void AddDoubleActivitySet(string sActivitySetID, string sPage, string error)
        {
            AddDoubleActivitySet(sActivitySetID, sPage, enumMessageSeverity.Information, error);
        }

        public void AddDoubleActivitySet(string sActivitySetID, string sPage, enumMessageSeverity severity, string error)
        {
            AddReportRecord(sActivitySetID, sPage, error, reportType_CommentUncheked, reportStatus_CommentUnchecked, severity);
        }

		/// <summary>
		/// Null name and text become empty strings; the row is matched by the -1/-1 filters in
		/// WriteErrors and ErrorsString.
		/// </summary>
		public void AddError(string errorMessage)
		{
			AddReportRecord(null, null, errorMessage, reportType_Error, reportStatus_Error, enumMessageSeverity.Error);
		}

		/// <summary>
		/// Returns 0 when no table exists yet; Convert.ToInt32 accepts whatever numeric type
		/// Compute returns.
		/// </summary>
		private int GetCount(string filter)
		{
			int returnValue = 0;

			if (_ReportData != null)
			{
				object objCount = _ReportData.Compute("COUNT(SType)", filter);

				if (objCount != null && objCount != DBNull.Value)
					returnValue = Convert.ToInt32(objCount);
			}

			return returnValue;
		}

		/// <summary>
		/// Rows recorded as nodes deliberately not exported; SuccesStatus subtracts this from the
		/// failure total.
		/// </summary>
		private int NodesMarkedNotExportedCount
		{
			get
			{
				return this.GetCount("SType=1 AND SStatus=1");
			}
		}

		private int InfoSeverityCount
		{
			get
			{
				return this.GetCount("SeverityId=1");
			}
		}

		private int WarnSeverityCount
		{
			get
			{
				return this.GetCount("SeverityId=2");
			}
		}

		public int ErrSeverityCount
		{
			get
			{
				return this.GetCount("SeverityId=3");
			}
		}

		private int UnknownCount
		{
			get
			{
				return this.GetCount("SType=0 AND SStatus=1");
			}
		}

		private int ConnectionsMarkedNotExportedCount
		{
			get
			{
				return this.GetCount("SType=2 AND SStatus=1");
			}
		}

		/// <summary>
		/// Returns false if any row has SeverityId 3. Otherwise the unexported shapes and
		/// connections, minus the rows for nodes and connections marked not exported, must come to
		/// 0. For example, 10 shapes with 8 exported, 5 connections all exported and two 1/1 rows
		/// give 2 + 0 - 2 = 0, which is success.
		/// </summary>
		public bool SuccesStatus
		{
			get
			{
				if (this.ErrSeverityCount > 0)
					return false;

				int totalFail = mTotalShapes - mTotalShapesExported;
				totalFail += mTotalConnections - mTotalConnectionsExported;
				totalFail -= this.NodesMarkedNotExportedCount;
				totalFail -= this.ConnectionsMarkedNotExportedCount;

				return (totalFail == 0);
			}
		}

		/// <summary>
		/// Joins the messages of all error rows with no separator; messages "a" and "b" give "ab".
		/// It is empty when there are no errors or no table.
		/// </summary>
		public string ErrorsString
		{
			get
			{
				string errString = string.Empty;

				if (_ReportData != null)
				{
					DataRow[] errors = _ReportData.Select("SType=-1 AND SStatus=-1");

					for (int i=0; i<errors.Length; i++)
					{
						errString += errors[i]["SError"].ToString();
					}
				}
				return errString;
			}
		}
		#endregion
	}
}
