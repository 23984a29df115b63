/*
 * Combines several validation reports into one HTML document. CreateReport opens the report,
 * writes a summary table of the line, BPMN and mapping validation results, optionally writes a
 * table of contents, then writes the body of each queued sub-report under a numbered anchor
 * heading, and closes the document. Sub-reports must be queued with AddHtmlReport before
 * CreateReport runs. The summary reads LineVldStatus and MappingVldStatus, so callers set those
 * flags first. Anchor numbers Sec1 to Sec3 tie the table of contents links to the section
 * headings.
 */
using System.Collections;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using System;


namespace TelveBex.Reporting.HTML
{	
	/// <summary>
	/// Responsible of combining multi reports' HTML into one file
	/// </summary>
	public class HtmlValidationAllReport : HtmlVelteviaReport
	{		
		#region enumSections
		private enum enumSections 
		{
			Summary, 
			LineValidation,
			BPMNValidation,
			MappingValidation
		};		
		#endregion enumSections

		#region private members
		
		/// <summary>
		/// The index of each entry is the section number passed to ReportTitleSection. Index 0 is
		/// the summary heading, and indexes 1 to 3 match the anchors Sec1 to Sec3 written by
		/// WriteTableOfContents.
		/// </summary>
		private string[] _saSections  = {"msgSummary", "msgLineValidation", "msgBPMNValidation", "msgMappingValidation"}; 		
		private ArrayList _alHtmlReports;
		private bool      _bLineVldStatus;
		private bool	  _bBPMNVldStatus;
		private bool      _bMappingVldStatus;
		#endregion private members

		#region public properties
		public bool LineVldStatus 
		{
			get 
			{
				return _bLineVldStatus;
			}
			set 
			{
				_bLineVldStatus = value;
			}
		}
		public bool BPMNVldStatus
		{
			get 
			{
				return _bBPMNVldStatus;
			}
			set 
			{
				_bBPMNVldStatus = value;
			}
		}
		public bool MappingVldStatus 
		{
			get 
			{
				return _bMappingVldStatus;
			}
			set 
			{
				_bMappingVldStatus = value;
			}
		}
		#endregion public properties

		#region default constructor
		public HtmlValidationAllReport() : base()
		{
			_alHtmlReports = new ArrayList();
		}
		#endregion default constructor

		#region protected properties
		protected override string ReportTitle
		{
			get {return GUILanguage.Instance.GetMessageString("titleValidationRep");}
		}
		protected override string ReportHeader
		{
			get {return GUILanguage.Instance.GetMessageString("headRepValidation");}
		}
		protected override string ReportHeader2
		{
			get {return GUILanguage.Instance.GetMessageString("headRepValidation2");}
		}
		protected override string ExportName
		{
			get { return "ValidationAllReport"; }
		}
		#endregion protected properties

		#region protected methods
		protected override void WriteFileInfo()
		{
			_xmlWriter.WriteRaw("<b>"+GUILanguage.Instance.GetMessageString("msgVisioFileN")+" : </b>"+VelteviaContext.CurrentVisioFile.ToString()+"<br/>");
			_xmlWriter.WriteRaw("<b>"+GUILanguage.Instance.GetMessageString("msgMapFileN")+" : </b>"+VendorContext.MappingOutFile.ToString()+"<br />");
			// The "f" format gives the full date with a short time in the current culture.
			_xmlWriter.WriteRaw("<b>"+GUILanguage.Instance.GetMessageString("msgValidationTime")+" : </b>"+System.DateTime.Now.ToString("f")+"<br/>");
		}
		protected override void WriteTableOfContents()
		{
			int itmp = 1;			
			
			// These anchor numbers must match the ones CreateReport passes to ReportTitleSection:
			// line validation is 1, BPMN is 2 and mapping is 3.
			_xmlWriter.WriteRaw("<h5><a href=#Sec" + itmp + ">" + GUILanguage.Instance.GetMessageString("msgLineValidation")+"</a></h5>");
			itmp++;

			// The BPMN entry appears only when BPMN validation is enabled in the GUI context.
			if(GuiContext.BPMN_Validation)
				_xmlWriter.WriteRaw("<h5><a href=#Sec" + itmp + ">" + GUILanguage.Instance.GetMessageString("msgBPMNValidation")+"</a></h5>");
			// Incremented even when BPMN is skipped, so the mapping link always uses index 3.
			itmp++;

			_xmlWriter.WriteRaw("<h5><a href=#Sec" + itmp + ">" + GUILanguage.Instance.GetMessageString("msgMappingValidation")+"</a></h5>");
		}
		/// <summary>
		/// The body comes from the queued sub-reports in CreateReport, so this override writes
		/// nothing.
		/// </summary>
		protected override void WriteSections()
		{
		}
		protected override void InitReportCreation()
		{
			base.InitReportCreation();
		}
		#endregion protected methods		

		#region public methods
		/// <param name="oHBReport"></param>
		public void AddHtmlReport(HtmlVelteviaReport oHBReport)
		{
			_alHtmlReports.Add(oHBReport);
		}
		public void CreateReport()
		{
			try {               
				ReportWriteBegin();
                
				// Starts at 0 so the summary heading uses the summary title. WriteSummary raises
				// it to 1 when a BPMN report is queued.
				int itmp = 0;

                WriteSummary(ref itmp);
				
				if(_WriteTableOfContents)
				{
				    WriteTableOfContentsSection();
				}

				// Gives a fallback section number for sub-reports whose type name matches no case
				// below. An unmatched report keeps the last value, so two unmatched reports in a
				// row both get number 1.
				if(itmp == 0)
				    itmp = 1;

				foreach ( Object oItem in _alHtmlReports )
				{
				    HtmlVelteviaReport oReport = (HtmlVelteviaReport) oItem;
				    // Matches on the runtime class name, so a subclass with another name falls
				    // through and keeps the previous number.
				    switch ( oReport.GetType().Name.ToString() )
				    {
				        case "HtmlValidationConnectionReport":		itmp = 1; break;
				        case "HtmlValidationBPMNReport":		    itmp = 2; break;
				        case "HtmlValidationShapeReport":		    itmp = 3; break;
				    }

				    ReportTitleSection(itmp);
				    // Suppresses the sub-report's own table of contents, so the combined one at
				    // the top is the only one in the document.
				    oReport.NeedTableOfContents = false;
				    // The sub-report writes into this report's writer, so its body lands inline
				    // after the section heading.
				    oReport.ReportWriteBody(_xmlWriter);
				    // Each section ends with a link back to the table of contents.
				    WriteTableOfContentsLink();		
				}
				ReportWriteEnd(_xmlWriter);

			} 
			catch(VelteviaException be) 
			{           
				// A VelteviaException is traced and rethrown as is. Any other exception is
				// wrapped, processed and thrown as a VelteviaException.
				be.TraceError();
				throw be;
			} 
			catch(Exception e) 
			{           
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}
		#endregion public methods

		#region private methods
		/// <param name="iCount"></param>
		private void ReportTitleSection(int iCount)
		{            
			// The anchor carries both name and id attributes for the table of contents links to
			// target.
			_xmlWriter.WriteRaw("<tr><td><a name=\"Sec"+iCount.ToString()+"\" id=\"Sec"+iCount.ToString()+"\"></a></td></tr>");                                    
			// iCount must be between 0 and 3. Any other value throws IndexOutOfRangeException,
			// which the caller wraps in a VelteviaException.
			_xmlWriter.WriteRaw("<tr><td><h1>"+GUILanguage.Instance.GetMessageString(_saSections[iCount])+"</h1></td></tr>");
		}
		/// <param name="iCount"></param>
		private void WriteSummary(ref int iCount)
		{
			HtmlValidationBPMNReport oHBPMN=null;
			try 
			{   
				// Only the first queued report whose class name is exactly
				// HtmlValidationBPMNReport is used for the summary.
				foreach ( Object oItem in _alHtmlReports )
					if ( oItem.GetType().Name.Equals("HtmlValidationBPMNReport"))
					{						
						oHBPMN = (HtmlValidationBPMNReport) oItem;
						break;
					}

				ReportTitleSection(iCount);

				//create main data table start
				WriteStartSection("-1",string.Empty);

				WriteStatus(GUILanguage.Instance.GetMessageString(_saSections[1]),GUILanguage.Instance.GetMessageString(LineVldStatus ? "success" : "failed"));

				if ( null != oHBPMN )
				{
					// The BPMN row is written by the BPMN report itself into this writer, so the
					// BPMNVldStatus flag is not read here.
					oHBPMN.writeSummary(GUILanguage.Instance.GetMessageString(_saSections[2]),_xmlWriter);
					// Raising the count tells CreateReport that a BPMN report exists.
					iCount++;
				}

				WriteStatus(GUILanguage.Instance.GetMessageString(_saSections[3]),GUILanguage.Instance.GetMessageString(MappingVldStatus ? "success" : "failed"));

				WriteEndSection();	//create main data table end
								
				_xmlWriter.WriteRaw("<tr><td><hr></td></tr>");

			}
			catch(VelteviaException be) 
			{           
				be.TraceError();
				throw be;
			} 
			catch(Exception e) 
			{           
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}
		/// <param name="sSectionName"></param>
		/// <param name="sStatus"></param>
		private void WriteStatus(string sSectionName,string sStatus)
		{
			//create Validation All Data table Start (Table inside Table)
			_xmlWriter.WriteStartElement("tr");
			// The tr and td are opened through the XmlWriter, and the text inside is written raw.
			// The two WriteEndElement calls close td and then tr.
			_xmlWriter.WriteAttributeString("class", "MainDataTbl");
			_xmlWriter.WriteStartElement("td");
			
			_xmlWriter.WriteRaw("<font style=\"FONT-WEIGHT: bold; FONT-SIZE: small;\">"+sSectionName+"</font><br/><br/>");
			_xmlWriter.WriteRaw("<blockquote>");
			_xmlWriter.WriteRaw("<b>"+GUILanguage.Instance.GetMessageString("msgStatus")+":</b> <font style=\"FONT-WEIGHT: bold;\">"+sStatus+"</font><br/>");			
			_xmlWriter.WriteRaw("</blockquote>");			
			_xmlWriter.WriteEndElement();
			//create Validation All Data end
			_xmlWriter.WriteEndElement();			
		}		
		#endregion private methods		
	}
}
