using VisioLib = Microsoft.Office.Interop.Visio; 
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;
using TelveBex.Engine;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Partner.SpecificUI;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// From Visio to Appian
	/// Class to export the given Visio Process to Appian   
	/// </summary>
	public class AppianExport : FileExportBase
	{
		#region Constants
		
		/// <summary>
		/// One dialog instance is created per exporter, when the exporter is constructed.
		/// </summary>
		private frmAppianProcess frmAppianProcess = new frmAppianProcess();

        int mguiID = 0;
		#endregion

		public AppianExport()
		{
		}

		// implementation of abstract function for Appian is too complex, 
		// add a simple not included message for this release
		public override bool writeFileOut(Layout currentLayout, VisioLib.Application TheApplication, VisioLib.Selection theSelection)
		{
            // Only the notice is shown. The layout, application and selection are not touched.
            string notIncluded = GUILanguage.Instance.GetMessageString("msgNotIncluded");
            MessageBox.Show(notIncluded, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Information);

			// Reports success to the caller, although nothing was exported.
			return (true);
		}
	}
}
