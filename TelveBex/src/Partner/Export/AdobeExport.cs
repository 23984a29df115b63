using System;
using System.Diagnostics;
using System.IO;
using System.Xml.XPath;

using Microsoft.Win32;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine;
using TelveBex.Partner.Shapes;
using TelveBex.Partner.SpecificUI;

using Visio = Microsoft.Office.Interop.Visio;
using VisioLib = Microsoft.Office.Interop.Visio;

using Office = Microsoft.Office.Interop.Word;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// From Visio to Adobe Workspace
	/// Class to export the given Visio Process to Adobe Workspace.  
	/// </summary>
	public class AdobeExport : FileExportBase
	{
		private const Int32 MAXNAMELENGTH = 16;						// Maximum Name String length
		private const Int32 MAXDESCRIPTIONLENGTH = 24;				// Maximum Description String length
		private const Int32 MIN_HEIGHT = 68;                        // minimum activity node height
		private const Int32 MIN_WIDTH = 90;                         // minimum activity node width

		public AdobeExport()
		{
			frmPackageInputDialog.Title = GUILanguage.Instance.GetMessageString("msgTibcoPackHead");
			frmProcessInputDialog.Title = GUILanguage.Instance.GetMessageString("msgTibcoProcHead");

			// Shape handling is built from the inherited structure. Unlike the other targets, this
			// one uses the plain ShapeBase.
			ExportShapes = new ShapeBase(structure);		

			// Windows Forms filter format: description and pattern alternate, separated by '|',
			// giving three choices. The first pair, XPDL, is selected by default.
			mFileOpenInfo = "XPDL File|*.xpdl|XML File|*.xml|All Files|*.*";
		}


		// implementation of abstract function for Adobe Workspace is too complex, 
		// add a simple not included message for this release
		public override bool writeFileOut(Layout currentLayout, VisioLib.Application TheApplication, VisioLib.Selection theSelection)
		{
            // Only a notice is shown and no file is written. The parameters are not read.
            string notIncluded = GUILanguage.Instance.GetMessageString("msgNotIncluded");
            MessageBox.Show(notIncluded, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Information);

			// The caller gets true once the user dismisses the notice.
			return(true);
		}
	}
}
