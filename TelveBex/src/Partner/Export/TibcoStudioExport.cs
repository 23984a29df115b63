/*
 * Stands in for a Tibco Studio export in the same way as the plain Tibco exporter. The constructor
 * sets the two dialog titles, attaches a ShapeBase over the shared structure and sets the file
 * filter. writeFileOut shows a localized notice and returns true without writing anything.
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
	public class TibcoStudioExport : FileExportBase
	{
		private const int MAXNAMELENGTH = 16;
		private const int MAXDESCRIPTIONLENGTH = 24;

        private const int MIN_HEIGHT = 68;
        private const int MIN_WIDTH = 90;

		private int WorkflowProcessID = 0;
		private String ProcessName = "Veltevia";
		private String FirstNode = "";
		private int mItemCount = 1;
		private int mStepCount = 1;
		private int mPoolCount = 0;
        /// <summary>
        /// The Y bounds start at the opposite extremes, so the first coordinate compared against
        /// either one replaces it.
        /// </summary>
        private int mMaxY = int.MinValue;
        private int mMinY = int.MaxValue;
        int _packageDataFielsdCount = 0;

		public TibcoStudioExport()
		{
			frmPackageInputDialog.Title = GUILanguage.Instance.GetMessageString("msgTibcoPackHead");
			frmProcessInputDialog.Title = GUILanguage.Instance.GetMessageString("msgTibcoProcHead");
			base.ExportShapes = new ShapeBase(structure);

			// The filter is made of description and pattern pairs joined by '|', the form a
			// WinForms file dialog Filter takes, offering .xpdl, .xml and all files.
			mFileOpenInfo = "XPDL File|*.xpdl|XML File|*.xml|All Files|*.*";
		}

		override public bool writeFileOut(Layout currentLayout, Microsoft.Office.Interop.Visio.Application TheApplication, Microsoft.Office.Interop.Visio.Selection theSelection)
		{
			String message = GUILanguage.Instance.GetMessageString("msgNotIncluded");
			MessageBox.Show(message, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), 
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);

			// The parameters go unused, and true is returned after the box is dismissed.
			return true;
		}

	}
}
