/*
 * Writes messages to a Windows event log, by default the "Lornerio" log under the "Exporter"
 * source. Both names are replaced by the vendor context's OEM values when the GUI context reports
 * an OEM version and those values are non-empty. The constructor registers the source first,
 * moving it if it is bound to another log, so WriteToLog can then post entries there. Failures are
 * shown to the user in an error message box instead of being thrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using TelveBex.Engine.Context;
using TelveBex.Utility.Language;

namespace TelveBex.Reporting
{
	#region Class
	public class LornerioEventLog
	{
		#region Private Properties
	
		/// <summary>
		/// Both methods read the OEM names from this one instance, so they resolve the same log and
		/// source.
		/// </summary>
		private VendorContext VendorContext = new VendorContext();
		#endregion

		#region Public Methods

		public LornerioEventLog()
		{
			// Runs once per instance, before any write, so the source is bound to the intended
			// log; if this fails, only error 45 is shown and the object is still built.
			CheckForLog();
		}

		/// <summary>
		/// Write Entry to the Lornerio Event Log
		/// </summary>
		/// <param name="message">Message to write</param>
		/// <param name="errorLevel">Error/Warning/Information</param>
		public void WriteToLog(string message, string errorLevel)
		{
			EventLog eventLog = new EventLog();
			try
			{

				eventLog.Source = "Exporter";
				eventLog.Log = "Lornerio";
				
				// Must stay in step with the same resolution in CheckForLog, which registered the
				// source under these names.
				if(GUIContext.OEMVersion) 
				{
					if ( VendorContext.OEMLornerioReplace != null && VendorContext.OEMLornerioReplace.ToString().Length > 0)
					{
						eventLog.Log = VendorContext.OEMLornerioReplace;
					}
					if ( VendorContext.OEMVelteviaReplace != null && VendorContext.OEMVelteviaReplace.ToString().Length > 0)
					{
						eventLog.Source = VendorContext.OEMVelteviaReplace;
					}
				}

				// Exact, case-sensitive match: "error", "Info" or null all fall through to
				// Information.
				if (errorLevel == "Error") 
				{
					eventLog.WriteEntry(message, EventLogEntryType.Error);
				}
				else if (errorLevel == "Warning") 
				{
					eventLog.WriteEntry(message, EventLogEntryType.Warning);
				}
				else
				{
					eventLog.WriteEntry(message, EventLogEntryType.Information);
				}

			}
			catch ( Exception e )
			{
				MessageBox.Show(GUILanguage.Instance.BuildErrorString(46, e), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion

		#region Private Methods
		private void CheckForLog()
		{
			try
			{
				string logName = "Lornerio";
				string sourceName = "Exporter";

				if(GUIContext.OEMVersion) 
				{
					if ( VendorContext.OEMLornerioReplace != null && VendorContext.OEMLornerioReplace.ToString().Length > 0)
					{
						logName = VendorContext.OEMLornerioReplace;
					}
					if ( VendorContext.OEMVelteviaReplace != null && VendorContext.OEMVelteviaReplace.ToString().Length > 0)
					{
						sourceName = VendorContext.OEMVelteviaReplace;
					}
				}

				if(EventLog.SourceExists(sourceName))
				{
					string oldLogName = EventLog.LogNameFromSourceName(sourceName, ".");
					// A source belongs to one log, so a source bound elsewhere is deleted and
					// re-created under logName; e.g. with only OEMLornerioReplace set, "Exporter"
					// moves from "Lornerio" to the OEM log.
					if(oldLogName != logName)
					{
						EventLog.DeleteEventSource(sourceName);
						EventLog.CreateEventSource(sourceName, logName);
					}
				}
				else
				{
					EventLog.CreateEventSource(sourceName, logName);
				}
			}

			catch(Exception e)
			{
				MessageBox.Show(GUILanguage.Instance.BuildErrorString(45, e),GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion
	}
	#endregion
}
