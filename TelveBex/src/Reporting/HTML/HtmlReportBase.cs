/*
 * Writes an HTML report file through an XmlTextWriter into the reports directory, and subclasses
 * supply the title, CSS and body content by overriding virtual hooks. CreateReport runs the whole
 * sequence: it opens the writer, runs the init hook, writes the html, head and body elements, and
 * closes the writer in a finally block. The conjoined path splits that sequence into three calls:
 * ReportWriteBegin opens the file and writes up to the start of the body table, ReportWriteBody
 * takes a writer for content, and ReportWriteEnd closes the table, body and html and then the
 * writer. Every write step goes through _xmlWriter, so CreateWriter or SetXmlWriter must run
 * before any of them.
 */
using System;
using System.Xml;
using System.Diagnostics;

using System.IO;

namespace TelveBex.Reporting.HTML
{
	/// <summary>
	/// Summary description for HtmlReportBase.
	/// </summary>
	public class HtmlReportBase
	{
		/// <summary>
		/// Set by CreateWriter or SetXmlWriter, and flushed and closed by CloseWriter.
		/// </summary>
		protected XmlTextWriter _xmlWriter;

		// File name section
		private String _ReportFileName;
		/// <summary>
		/// Stays empty until MakeFileName runs, and holds only the file name; callers add the
		/// reports directory in front of it.
		/// </summary>
		public String ReportFileName {
			get
			{
				return _ReportFileName;
			}
		}

		protected TelveBex.Engine.Context.ExportContext	VelteviaContext = new TelveBex.Engine.Context.ExportContext();
		protected TelveBex.Engine.Context.VendorContext	VendorContext = new TelveBex.Engine.Context.VendorContext ();
		protected TelveBex.Engine.Context.GUIContext		GuiContext = new TelveBex.Engine.Context.GUIContext();

		


		public HtmlReportBase()
		{
			_ReportFileName = String.Empty;
		}

		protected virtual string ExportName
		{
			get
			{
				return "HtmlReport";
			}
		}

		protected virtual string ReportTitle
		{
			get
			{
				return "Title";
			}
		}

		#region Report Creation
		/// <summary>
		/// The default result is "HtmlReport", then a 14-digit yyyyMMddHHmmss timestamp, then
		/// ".html", so two reports with the same ExportName made in the same second get the same
		/// name.
		/// </summary>
		protected virtual void MakeFileName()  
		{
			// Create file name from export name and timestamp
			_ReportFileName =  DateTime.Now.ToString("yyyyMMddHHmmss");
			_ReportFileName = ExportName + _ReportFileName + ".html";
		}

		/// <summary>
		/// UTF8Encoding(false) writes the file without a byte order mark. A VelteviaException is
		/// traced and rethrown, and any other exception is wrapped, processed and thrown.
		/// </summary>
		private void CreateWriter()
		{

			try
			{
				this.MakeFileName();
				_xmlWriter = new XmlTextWriter ( TelveBex.Engine.Context.ExportContext.GetReportsDirectory + _ReportFileName, new System.Text.UTF8Encoding(false));
				_xmlWriter.Formatting = Formatting.Indented;
			}
			catch(TelveBex.Utility.VelteviaException e)
			{
				e.TraceError();
				throw e;
			}
			catch(Exception e)
			{
				TelveBex.Utility.VelteviaException ex;
				ex = new TelveBex.Utility.VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}

		}
		private void CloseWriter()
		{
			try
			{
				// The null check lets this run from a finally block even when CreateWriter failed
				// before it assigned the writer.
				if ( _xmlWriter != null )
				{
					_xmlWriter.Flush();
					_xmlWriter.Close();
				}
			}
			catch(Exception e)
			{
				TelveBex.Utility.VelteviaException ex;
				ex = new TelveBex.Utility.VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		protected virtual void InitReportCreation ()
		{
			return;
		}

		/// <summary>
		/// Exceptions from the steps are traced and swallowed, so the caller gets no error from
		/// them, and the writer is still closed in finally.
		/// </summary>
		public void CreateReport()
		{
			try
			{

				CreateWriter();

				// Runs after the file is open but before anything has been written to it.
				InitReportCreation();

				this.WriteStartReport();

				this.WriteStartHeader();

				this.WriteHeader();
	
				this.WriteEndHeader();

				this.WriteStartBody();

				this.WriteBody();

				this.WriteEndBody();

				this.WriteEndReport();
			}
			catch(TelveBex.Utility.VelteviaException e)
			{
				e.TraceError();
			}
			catch(Exception e)
			{
				TelveBex.Utility.VelteviaException ex;
				ex = new TelveBex.Utility.VelteviaException(e);
				ex.TraceError();
			}
			finally
			{
				this. CloseWriter();
			}
		}

		private void WriteStartReport()
		{
			// WriteRaw passes this text through as written, so the writer does not check it.
			_xmlWriter.WriteRaw ("<!DOCTYPE html PUBLIC -//W3C//DTD XHTML 1.0 Transitional//EN http://www.w3.org/TR/DTD/xhtml1-transitional.dtd>");
			_xmlWriter.WriteStartElement ("html");
			_xmlWriter.WriteAttributeString("lang","en-us");
		}
		
		private void WriteEndReport()
		{
			_xmlWriter.WriteEndElement ();
		}
        
		private void  WriteStartHeader()
		{

			_xmlWriter.WriteStartElement ( "head" );
		}
		
		protected virtual void  WriteHeader()
		{
			// These meta tags are written raw, so the writer does not close them as XML elements.
			_xmlWriter.WriteRaw("<meta http-equiv=\"Content-type\" content=\"text/html; charset=UTF-8\">");
			_xmlWriter.WriteRaw("<meta http-equiv=\"Content-Style-Type\" content=\"text/css\">");

			_xmlWriter.WriteStartElement ( "title" );
			_xmlWriter.WriteString ( ReportTitle);
			_xmlWriter.WriteEndElement ();
			
			WriteStartStyle ();
			WriteStyle ();
			WriteEndStyle ();
		}
		
		private void WriteEndHeader()
		{
			_xmlWriter.WriteEndElement ();
		}
		
		// Style Section
		private void WriteStartStyle()
		{
			// WriteStyle overrides write their CSS between this raw opening tag and the raw
			// closing tag in WriteEndStyle.
			_xmlWriter.WriteRaw ("<style type=\"text/css\">");
		}
		protected virtual void WriteStyle ()
		{
		}
		private void WriteEndStyle()
		{
			_xmlWriter.WriteRaw ("</style>");
		}
		
		private void  WriteStartBody()
		{
			_xmlWriter.WriteStartElement ("body" );
			_xmlWriter.WriteAttributeString ("leftMargin", "0");
			_xmlWriter.WriteAttributeString ("topMargin", "0");
			_xmlWriter.WriteAttributeString ("marginheight", "0");
			_xmlWriter.WriteAttributeString ("marginwidth", "0");
		}
		/// <summary>
		/// CreateReport calls this but never calls WriteBodyTableBegin or WriteBodyTableEnd, which
		/// only the conjoined path uses.
		/// </summary>
		protected virtual void WriteBody()
		{
			WriteTopTable ();
		}
		private void WriteEndBody()
		{
			_xmlWriter.WriteEndElement ();
		}
		protected virtual void WriteTopTable()
		{
		}

		public void ShowReport()
		{
			Debug debug = new Debug();
			// The path is only complete after MakeFileName has set the file name; before that it
			// stops at the reports directory.
			String ShowReportCommand = "\"" + TelveBex.Engine.Context.ExportContext.GetReportsDirectory + _ReportFileName + "\"";
			// Where the OS roots paths at '/', its shell opens no documents itself; xdg-open does.
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				Process.Start("xdg-open", "\"" + Path.GetFullPath(TelveBex.Engine.Context.ExportContext.GetReportsDirectory + _ReportFileName) + "\"");
			else
				Process.Start(ShowReportCommand);
		}

		#endregion

		#region Conjoined Report Creation

		/// <summary>
		/// Writes the same prefix as CreateReport but stops after WriteBodyTableBegin and leaves
		/// the body open. Unlike CreateReport, it closes the writer and rethrows when a step fails.
		/// </summary>
		protected void ReportWriteBegin()
		{
			try
			{
				this.CreateWriter();
				this.InitReportCreation();
				this.WriteStartReport();
				this.WriteStartHeader();
				this.WriteHeader();
				this.WriteEndHeader();
				this.WriteStartBody();
				this.WriteTopTable();
				this.WriteBodyTableBegin();
			}
			catch(TelveBex.Utility.VelteviaException e)
			{
				CloseWriter();
				e.TraceError();
				throw e;
			}
			catch(Exception e)
			{
				CloseWriter();
				TelveBex.Utility.VelteviaException ex;
				ex = new TelveBex.Utility.VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
		}

		public void SetXmlWriter(XmlTextWriter xmlWriter)
		{
			_xmlWriter = xmlWriter;
		}

		/// <summary>
		/// By default this only adopts the given writer, and overrides write their content through
		/// it.
		/// </summary>
		public virtual void ReportWriteBody(XmlTextWriter xmlWriter)
		{
			this.SetXmlWriter (xmlWriter);
		}

		protected void ReportWriteEnd(XmlTextWriter xmlWriter)
		{
			// The end tags close elements on this writer's stack, so it should be the writer that
			// ReportWriteBegin opened. The finally block closes whichever writer is passed in.
			_xmlWriter = xmlWriter;
			try
			{				
				this.WriteBodyTableEnd ();
				this.WriteEndBody();
				this.WriteEndReport();
			}
			catch(TelveBex.Utility.VelteviaException e)
			{
				e.TraceError();
				throw e;
			}
			catch(Exception e)
			{
				TelveBex.Utility.VelteviaException ex;
				ex = new TelveBex.Utility.VelteviaException(e);
				ex.ProcessError();
				throw ex;		
			}
			finally
			{
				this. CloseWriter();
			}
		}

		/// <summary>
		/// Only ReportWriteBegin and ReportWriteEnd call these hooks, and they surround the content
		/// that ReportWriteBody writes.
		/// </summary>
		protected virtual void WriteBodyTableBegin()
		{
		}

		protected virtual void WriteBodyTableEnd()
		{
		}
		#endregion

	}
}
