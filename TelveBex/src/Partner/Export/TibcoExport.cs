/*
 * Stands in for a Tibco export that writes no file. The constructor sets the titles of the two
 * inherited input dialogs and attaches a ShapeBase built over the inherited structure.
 * writeFileOut ignores its layout, application and selection arguments, shows a localized
 * information box and reports true.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Interop.Visio;

using TelveBex.Engine;
using TelveBex.Partner.Shapes;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Tibco Export (XPDL format)
	/// </summary>
	public class TibcoExport : FileExportBase
	{
		private const int MAXNAMELENGTH = 8;
		private const int MAXDESCRIPTIONLENGTH = 24;

		private int WorkflowProcessID = 0;
		private String ProcessName = "Veltevia";
		private String FirstNode = "";
		private int mItemCount = 1;
		private int mStepCount = 1;

        public TibcoExport()
		{
			frmPackageInputDialog.Title = GUILanguage.Instance.GetMessageString("msgTibcoPackHead");
			frmProcessInputDialog.Title = GUILanguage.Instance.GetMessageString("msgTibcoProcHead");
			// The shape handler is given the same structure object the base class holds, so both
			// work on one shared instance.
			base.ExportShapes = new ShapeBase(structure);
		}

		override public bool writeFileOut(Layout currentLayout, Microsoft.Office.Interop.Visio.Application TheApplication, Microsoft.Office.Interop.Visio.Selection theSelection)
		{
			String message = GUILanguage.Instance.GetMessageString("msgNotIncluded");
			MessageBox.Show(message, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), 
								MessageBoxButtons.OK,
								MessageBoxIcon.Information);

			// True is returned once the user has closed the message box, since MessageBox.Show
			// blocks until then.
			return true;
		}
	}
}
