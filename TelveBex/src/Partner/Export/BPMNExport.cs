/*
 * Sets up a Visio-to-BPMN exporter: the constructor picks the BPMN shape set, dialog titles and
 * XPDL/XML file filter, and indexes the recognized node and transition tag names into hashtables.
 * The export call itself only shows a localized information box and returns true.
 */
using System;
using System.Collections;
using System.IO;
using VisioLib = Microsoft.Office.Interop.Visio;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine;
using TelveBex.Partner.Shapes;

namespace TelveBex.Partner.Export
{
	/// <summary>
    /// From Visio to BPMN
	/// Class to export the given Visio Process to BPMN
	/// </summary>
	public class BPMNExport : FileExportBase
	{

		#region Private Members
		private const Int32 MAXNAMELENGTH = 30;						// Maximum Name String length
		private const Int32 MAXDESCRIPTIONLENGTH = 128;				// Maximum Description String length
		
		// Recognized extended node tags
		private string[] _saRecognizedNodes = {
				"Description", 
				"Performer", 
				"NodeGraphicsInfo"
			};
		private string[] _saRecognizedTran = {
				"Description", 
				"ConnectorGraphicsInfo"
			};
		/// <summary>
		/// Each tag string is both key and value, so the table works as a set for name lookups.
		/// </summary>
		private Hashtable _htRecNodes;
		private Hashtable _htRecTran;		
		private ArrayList _exportedActivitySets;
		#endregion Private Members

		#region Constructor
		public BPMNExport()
		{
			ExportShapes = new BPMNShapes(structure);
						
			frmPackageInputDialog.Title = GUILanguage.Instance.GetMessageString("msgVelteviaPackHead");
			frmProcessInputDialog.Title = GUILanguage.Instance.GetMessageString("msgVelteviaProcHead");

            mFileOpenInfo = "XPDL File|*.xpdl|XML File|*.xml|All Files|*.*";

			// Hashtable.Add throws ArgumentException on a duplicate key, so each recognized-tag
			// array must hold distinct names or the constructor fails.
			_htRecNodes = new Hashtable(_saRecognizedNodes.Length);
			foreach (string s in _saRecognizedNodes)
			{
				_htRecNodes.Add(s, s);			
			}
			_htRecTran = new Hashtable(_saRecognizedTran.Length);
			foreach (string s in _saRecognizedTran)
			{
				_htRecTran.Add(s, s);
			}
		}

		#endregion Constructor 

		#region Overrides/Implements of FileExportBase
		// add a simple not included message for this release
        public override bool writeFileOut(Layout currentLayout, VisioLib.Application TheApplication, VisioLib.Selection theSelection)
		{
          // The message and title come from GUILanguage, so their text depends on the loaded
          // language resources.
          string missing = GUILanguage.Instance.GetMessageString("msgNotIncluded");
          MessageBox.Show(missing, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Information);

          return (true);
		}
				
		#endregion Overrides/Implements of FileExportBase
	}
}
