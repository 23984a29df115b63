using System;
using System.Windows.Forms;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Asks for the name and description of a process before it is exported: the package dialog
	/// with the process's labels. The exporter fills the defaults and reads the values back after OK.
	/// </summary>
	public class frmProcessInput : frmPackageInput
	{
		public frmProcessInput()
		{
			this.lblVisioDocName.Text = "Visio page:";
			this.lblPackageName.Text = "Process name:";
			this.lblPackageDescription.Text = "Process description:";
			this.Name = "frmProcessInput";
			this.Text = "Process";
		}

		/// <summary>
		/// The page the process is read from; shown only.
		/// </summary>
		public string VisioPageName
		{
			get { return VisioDocName; }
			set { VisioDocName = value; }
		}

		public string ProcessName
		{
			get { return PackageName; }
			set { PackageName = value; }
		}

		public string ProcessDescription
		{
			get { return PackageDescription; }
			set { PackageDescription = value; }
		}
	}
}
