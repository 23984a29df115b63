/*
 * Stands in for an export target: asked to write a file, it only shows an information box saying
 * the code is not in this build and then returns true. The four lists and the shape field are
 * never filled or read by the code here.
 */
#region

using System.Collections;
using System.Windows.Forms;
#endregion

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Export to ALVERO
	/// </summary>
	public class ALVEROExport : TelveBex.Partner.Export.FileExportBase
	{
		TelveBex.Engine.Structure.DataShapes dataShapes;
		
		#region method
		/// <summary>
		/// WriteFileOut method
		/// </summary>
		public override bool writeFileOut(TelveBex.Engine.Layout currentLayout, Microsoft.Office.Interop.Visio.Application TheApplication,Microsoft.Office.Interop.Visio.Selection theSelection)
		{
			MessageBox.Show("This code has not been included in this build.", "Veltevia Export", 
				MessageBoxButtons.OK, MessageBoxIcon.Information);
			return true;
		}

				
		#endregion
		
		private ArrayList mCategoryCodeList = new ArrayList();
		private ArrayList mClientCodeList = new ArrayList();
		private ArrayList mQueueList = new ArrayList();
		private ArrayList mQueueTypeList = new ArrayList();
		
	}
}
