/*
 * Holds a shape file name and an icon subdirectory, both empty by default, and joins the
 * subdirectory onto the export images directory.
 */
using System;

namespace TelveBex.Engine.Context {
	public class SmallVendorConfig {
        private string _ShapeFile;
        private string _IconDirectory;
        public SmallVendorConfig() {
            _ShapeFile = String.Empty;
            _IconDirectory = String.Empty;
        }
	    #region Properties

        public string ShapeFile { get { return _ShapeFile; } set { _ShapeFile = value; } }
        public string IconDirectory { get { return _IconDirectory; } set { _IconDirectory = value; } }
		public string GetFullIconsDirectory {
			get {
				// With an empty IconDirectory, the result is the images directory followed by one
				// backslash.
				return ExportContext.GetImagesDirectory + _IconDirectory + "\\";
			}
		}
		#endregion

	}
}
