using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Threading;
using System.Xml;
using System.Xml.Xsl;
using TelveBex.Utility.Language;
using TelveBex.Engine.Context;
using TelveBex.MappingUI;
using SHDocVw;
using System.Runtime.InteropServices;
using Visio = Microsoft.Office.Interop.Visio;
using Office = Microsoft.Office.Core;

namespace TelveBex.Utility
{
	/// <summary>
	/// Utilities handles function parsing for date time, unix timestamp, and opening browsers.
	/// </summary>
	public class Utilities
	{
        #region Shared Code Needed from Visio Utilities -- start
        #region Windows Messages Used

        const int GWL_STYLE = (-16);
        const int MCM_FIRST = 0x1000;
        const int MCM_GETMINREQRECT = (MCM_FIRST + 9);
        const int MCS_NOTODAYCIRCLE = 0x0008;
        const int MCS_NOTODAY = 0x0010;
        const int DTM_FIRST = 0x1000;
        const int DTM_GETMONTHCAL = (DTM_FIRST+8);

        /// <summary>
        /// Window handles are passed as 32-bit ints here.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLongA")] public static extern int GetWindowLong(int hwnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLongA")] public static extern int SetWindowLong(int hwnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll", EntryPoint = "SendMessageA")] public static extern int SendMessage(int hwnd, int wMsg, int wParam, object lParam);
        [DllImport("user32.dll")] public static extern int MoveWindow(int hwnd, int x, int y, int nWidth, int nHeight, int bRepaint);
        #endregion

        #region Used by the Mouse Hook
        [StructLayout(LayoutKind.Sequential)]
        public class POINT
        {
            public int x;
            public int y;
        } //End Class POINT

        [StructLayout(LayoutKind.Sequential)]
        public class MouseHookStruct
        {
            public POINT pt;
            public int hwnd;
            public int wHitTestCode;
            public int dwExtraInfo;
        } //End Class MouseHookStruct

        public const int WH_MOUSE = 7;
        //this delegate declaration reflects the declaration of the
        //function protopype the user must call to install a callback
        //function.
        public delegate  int HookProc(int nCode, IntPtr wParam,IntPtr lParam);

        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            // Return the width of the rectangle
            public int Width
            {
                get { return right - left; }
            }

            // Return the height of the rectangle
            public int Height
            {
                get { return bottom - top; }
            }
        }//End Struct RECT

        private struct Win32RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }//End Struct Win32RECT

        // This signature is only for use with .NET and WH_MOUSE.
        [DllImport("user32.dll",
            CharSet=CharSet.Auto,CallingConvention=CallingConvention.StdCall)]
        public static extern int SetWindowsHookEx(
            int idHook,
            HookProc lpfn,
            IntPtr hInstance,
            int threadId);


        [DllImport("user32.dll",
            CharSet=CharSet.Auto,CallingConvention=CallingConvention.StdCall)]
        public static extern bool UnhookWindowsHookEx(int idHook);


        [DllImport("user32.dll",
            CharSet=CharSet.Auto,CallingConvention=CallingConvention.StdCall)]
        public static extern int CallNextHookEx(
            int idHook,
            int nCode,
            IntPtr wParam,
            IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hwnd, ref RECT rectangle);
        #endregion

        /// <summary>
        /// see http://support.microsoft.com/kb/320454 for specific instructions to remove Visio's special environment under Office 2003
        /// </summary>
        /// <param name="menuBar"></param>
        public static void resetVisioMenubar(Office.CommandBar menuBar)
        {
            // With no menu bar there is nothing to change.
            if (menuBar != null)
            {
                // Get the protection state.
                int protectionPresent = (int)menuBar.Protection;
                // Bit flag for MsoBarProtection.msoBarNoCustomize
                int dwNoCustomize = 1;
                // Bit flag for MsoBarProtection.msoBarNoResize
                int dwNoResize = 2;

                // If the protection exists, remove it.
                if ((protectionPresent & (dwNoCustomize + dwNoResize)) > 0)
                {
                  menuBar.Protection = (Office.MsoBarProtection)
                    (protectionPresent & ~(dwNoCustomize + dwNoResize));
                } //End if protection exists.
            } //End if menu not nothing.

            return;
        }//End SetNoMove for Custom Visio Menubar
        #endregion //Code Needed from Visio Utilities

		/// <summary>
		/// Epoch for the Unix timestamps. Callers convert to UTC before subtracting, so this value
		/// is compared as UTC.
		/// </summary>
		private static DateTime unixBase = new DateTime(1970,1,1,0,0,0,0);
		private static Hashtable m_knownColorMapARGB;
		private static Hashtable m_knownColorMapName;

		private Utilities()
		{
		}

		/// <summary>
		/// Validates thats each character in the text string conforms to NMTOKEN function.
		/// </summary>
		/// <param name="text">Text to validate.</param>
		/// <returns>True if all the text is valid.</returns>
		public static bool ValidateNMTOKEN(string text)
		{
			// Null and empty text are not valid name tokens.
			if(text == null || text.Length == 0)
			{
				return false;
			}
			else
			{
				for(int i=0; i<text.Length; i++)
					if(!XmlConvert.IsNCNameChar(text[i]) && text[i] != ':')
					{
						return false;
					}
				return true;
			}
		}

        /// <summary>
        /// Creates a colormap hashtable containing since only a 
        /// reflect.getKnownColor function is supplied
        /// </summary>
        private static void prepareColorMap()
        {
            // The maps are built once and reused for every lookup.
            if (m_knownColorMapARGB != null && m_knownColorMapName != null)
                return;

            SortedList systemColors = new SortedList();

            systemColors.Add("ActiveBorder", "ActiveBorder");
            systemColors.Add("ActiveCaption", "ActiveCaption");
            systemColors.Add("ActiveCaptionText", "ActiveCaptionText");
            systemColors.Add("AppWorkspace", "AppWorkspace");
            systemColors.Add("Control", "Control");
            systemColors.Add("ControlDark", "ControlDark");
            systemColors.Add("ControlDarkDark", "ControlDarkDark");
            systemColors.Add("ControlLight", "ControlLight");
            systemColors.Add("ControlLightLight", "ControlLightLight");
            systemColors.Add("ControlText", "ControlText");
            systemColors.Add("Desktop", "Desktop");
            systemColors.Add("GrayText", "GrayText");
            systemColors.Add("Highlight", "Highlight");
            systemColors.Add("HighlightText", "HighlightText");
            systemColors.Add("HotTrack", "HotTrack");
            systemColors.Add("InactiveBorder", "InactiveBorder");
            systemColors.Add("InactiveCaption", "InactiveCaption");
            systemColors.Add("InactiveCaptionText", "InactiveCaptionText");
            systemColors.Add("Info", "Info");
            systemColors.Add("InfoText", "InfoText");
            systemColors.Add("Menu", "Menu");
            systemColors.Add("MenuText", "MenuText");
            systemColors.Add("ScrollBar", "ScrollBar");
            systemColors.Add("Window", "Window");
            systemColors.Add("WindowFrame", "WindowFrame");
            systemColors.Add("WindowText", "WindowText");

            m_knownColorMapARGB = new Hashtable();
            m_knownColorMapName = new Hashtable();

            // Several KnownColor names can share one ARGB value. The first name met is kept unless
            // it is a system colour and the new name is not, so plain colour names win the reverse
            // lookup. System colour values are taken from the current settings when the map is
            // first built.
            foreach (KnownColor knownColor in System.Enum.GetValues(
                      	typeof(KnownColor)))
            {
                Color knownColorValue = Color.FromName(knownColor.ToString());

                // only consider those colors whose unique colors u cannot find in the Hashtable
                if (!m_knownColorMapARGB.ContainsKey(knownColorValue.ToArgb()))
                {
                    m_knownColorMapARGB.Add(knownColorValue.ToArgb(), knownColor.ToString());
                }
                else
                {
                    // some colors need special attention since they are both system colors and normal
                    if (systemColors.Contains(m_knownColorMapARGB[knownColorValue.ToArgb()])
                         && !systemColors.Contains(knownColor.ToString()))
                    {
                        m_knownColorMapARGB.Remove(knownColorValue.ToArgb());
                        m_knownColorMapARGB.Add(knownColorValue.ToArgb(), knownColor.ToString());
                    } //End if existing one is system only and this one is not.
                }

                if (!m_knownColorMapName.ContainsKey(knownColor.ToString()))
                    m_knownColorMapName.Add(knownColor.ToString(), knownColorValue);

            }

        }

        /// <summary>
        /// Returns an empty string when no known colour has exactly this ARGB value, alpha
        /// included.
        /// </summary>
        public static string getKnownColorName(int argb)
        {
            prepareColorMap();

            if (m_knownColorMapARGB.ContainsKey(argb))
                return (string)m_knownColorMapARGB[argb];
            else
                return "";
        }

        /// <summary>
        /// Names match case-sensitively. An unknown name returns Color.Empty.
        /// </summary>
        public static Color getKnownColorFromName(string colorName)
        {
            prepareColorMap();

            if (m_knownColorMapName.ContainsKey(colorName))
                return (Color)m_knownColorMapName[colorName];
            else
                return Color.Empty;
        }

		/// <summary>
		///  Replaces the &<>'" characters with
		///  XML friendly versions.
		/// </summary>
		/// <param name="InString">The input string.</param>
		/// <returns></returns>
		public static string CleanUpForXML(string InString)
		{
			// The ampersand must be replaced first, or the ampersands of the entities added below
			// would be escaped again.
			InString = InString.Replace("&", "&amp;");
			InString = InString.Replace("<", "&lt;");
			InString = InString.Replace(">", "&gt;");
			InString = InString.Replace("'", "&apos;");
			InString = InString.Replace("\"", "&quot;");
			return InString;
		}

		/// <summary>
		/// This method calls an OpenFileDialog returns a full filename and path.
		/// If no filename is selected, it will return an empty string.
		/// </summary>
		/// <returns>full filename and path</returns>
		public static string GetOpenFileName(string Filter,string DefaultExt,string Title, string InitialDirectory)
		{
			try
			{
				// FilterIndex is 1-based, so 1 selects the first filter. The dialog result is not
				// checked; a cancelled dialog leaves FileName empty.
				OpenFileDialog op = new System.Windows.Forms.OpenFileDialog();
				op.Filter = Filter;
				op.Title = Title;
				op.FilterIndex = 1;
				op.ValidateNames = true;
				op.DefaultExt = DefaultExt;
				op.InitialDirectory = InitialDirectory;
				op.ShowDialog();
				return op.FileName;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}

		}

		/// <summary>
		/// This method calls an SaveFileDialog returns a full filename and path.
		/// If no filename is selected, it will return an empty string.
		/// </summary>
		/// <returns>full filename and path</returns>
		public static string GetSaveFileName(string Filter,string DefaultExt,string Title, string InitialDirectory)
		{
			try
			{
				// Same as GetOpenFileName with a save dialog. A cancelled dialog leaves FileName
				// empty.
				SaveFileDialog op = new System.Windows.Forms.SaveFileDialog();
				op.Filter = Filter;
				op.Title = Title;
				op.FilterIndex = 1;
				op.ValidateNames = true;
				op.DefaultExt = DefaultExt;
				op.InitialDirectory = InitialDirectory;
				op.ShowDialog();
				return op.FileName;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// This method calls an OpenFileDialog returns a full filename and path.
		/// If no filename is selected, it will return an empty string.
		/// </summary>
		/// <returns>full filename and path</returns>
		public static string[] GetOpenMultiFileName(string Filter,string DefaultExt,string Title, string InitialDirectory)
        {
            try
            {
                OpenFileDialog op = new System.Windows.Forms.OpenFileDialog();
                op.Filter = Filter;
                op.Title = Title;
                op.FilterIndex = 1;
                op.ValidateNames = true;
                op.DefaultExt = DefaultExt;
                op.InitialDirectory = InitialDirectory;
                // A cancelled dialog leaves FileNames as an empty array.
                op.Multiselect = true;
                op.ShowDialog();
                return op.FileNames;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// This method checks to see if a file exists, returning true or false.
		/// </summary>
		/// <param name="fullFileName">pathname+filename</param>
		/// <param name="DisplayErrorMessage">whether to display message to the user</param>
		/// <returns>if file exists</returns>
		public static bool CheckForFile(string fullFileName, bool DisplayErrorMessage)
		{
			try
			{
				FileInfo fi = new System.IO.FileInfo(fullFileName);
				if(fi.Exists)
					return true;
				else
				{
					// Missing files can be reported silently, as GetAdjustedIcon does, or with a
					// message box.
					if(DisplayErrorMessage)
						MessageBox.Show(String.Format(GUILanguage.Instance.GetMessageString("msgWarnFileNotFound"),fullFileName),
                                        GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
					return false;
				}
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// This method takes a full filename and path, and returns just the filename and extension.
		/// For example:  taking "c:\filename.ext", "filename.ext" is returned.
		/// </summary>
		/// <param name="fullFileName">pathname+filename</param>
		/// <returns>filename with extension</returns>
		public static string getFileName(string fullFileName)
		{
			try
			{
				FileInfo fi = new System.IO.FileInfo(fullFileName);
				// Existing files take their name from the file system. Otherwise the text after
				// the last \ or / is returned. For example, "dir/name.ext" gives "name.ext", and a
				// trailing separator gives "".
				if(fi.Exists)
					return fi.Name;
				else
				{
					int liLastDelimLoc = Math.Max(fullFileName.LastIndexOf('\\'),
                                                  fullFileName.LastIndexOf('/'));

					if (liLastDelimLoc != -1 && liLastDelimLoc < fullFileName.Length)
					{
						return fullFileName.Substring(liLastDelimLoc + 1);
					} //End last delimiter is valid
				}//End else file doesn't exist.
			} //End try
			catch (Exception) {} //End attempt to get file info

			// Reached when there is no separator or FileInfo rejects the text. The input is then
			// returned as given.
			return fullFileName;
		} //End GetFileName

		/// <summary>
		/// This method takes a full filename and path, and returns just the filename.
		/// For example:  taking "c:\filename.ext", "filename" is returned.
		/// </summary>
		/// <param name="fullFileName">pathname+filename</param>
		/// <returns>filename without extension nor pathname</returns>
		public static string getFileNameOnly(string fullFileName)
		{
			try
			{
				string filenameWithExt = getFileName(fullFileName);
				// Only the last period starts the extension, so "a.b.txt" gives "a.b".
				int periodLoc = filenameWithExt.LastIndexOf('.');
				string fileNameOnly = filenameWithExt;
				if (periodLoc != -1) fileNameOnly = fileNameOnly.Substring(0, periodLoc);
				return fileNameOnly;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// This method takes a path and returns a boolean of whether or not it is an absolute
		/// windows path. It does not check to see if it exists or not.  For example:
		/// taking "c:\filename.ext", or even c:\temp\ would return true.
		/// </summary>
		/// <param name="pathFile"></param>
		/// <returns></returns>
		public static bool isAbsolutePath(string pathFile)
		{
			try
			{
				// Drive paths like "C:" and UNC paths like "\\server" count as absolute, and so do
				// paths from the root where the OS separator is "/". Anything shorter than 2
				// characters does not.
				if (pathFile.Length < 2) return false;
				return pathFile.Substring(1,1).Equals(":") || pathFile.Substring(0,2).Equals(@"\\")
					|| (Path.DirectorySeparatorChar == '/' && pathFile.StartsWith("/"));

			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		/// <summary>
		/// This method simply shortens a string; it is useful for error messages to the user.
		/// </summary>
		/// <param name="toShorten">The fully qualified string.</param>
		/// <param name="maxLength">Max length to display.</param>
		/// <returns></returns>
		public static string stringLeft(string toShorten, int maxLength)
		{
			// Throws when maxLength is negative, via Substring.
			return toShorten.Substring(0, Math.Min(toShorten.Length, maxLength));
		}

		/// <summary>
		/// This method determines if character is unsupported as a value in an XML tag.
		/// It is assumed that the caller will be replacing the value with an acceptable alternative.
		/// </summary>
		/// <param name="testValue">The character to test.</param>
		/// <returns></returns>
		public static bool IsUnsuportedXmlValueChar(char testValue)
		{
			// Unlike CleanUpForXML, '/' also counts as unsupported here.
			bool retVal = false;
			switch (testValue)
 			{
			    case '&' :          retVal = true;
			        break;
			    case '"' :          retVal = true;
			        break;
			    case '\'' :         retVal = true;
			        break;
			    case '<' :          retVal = true;
			        break;
			    case '>' :          retVal = true;
			        break;
			    case '/' :          retVal = true;
			        break;
			    default : 
    			    break;
			}
			return retVal;
		}

		/// <summary>
		/// This method takes a long string and shortens it.  It more intelligently shortens
		/// a string than the StringLeft.  This method finds meaningful locations to cut the
		/// string that is less than the maximum.
		/// </summary>
		/// <param name="toShorten">The long string</param>
		/// <param name="maxLength">The max allowable length for the string</param>
		/// <returns>A string that is less than or equal to the length of maxLength.</returns>
		public static string shortenString(string toShorten, int maxLength)
		{
			// Example: "one two three four five" (23 chars) with maxLength 12 gives "one...five"
			// (10 chars).
			string resultString = "";

			try
			{
				// If the string is shorter than the max then quick return.
				// If max is really small then quick return.
				// If number of characters is really few in the original, then quick return.
				// then surely it is short enough
				if (toShorten.Length <= maxLength || maxLength < (5+1) || toShorten.IndexOf(' ') == -1)
					return toShorten.Substring(0, Math.Min(toShorten.Length, maxLength));

				// Statk Declarations.
				Stack kpleftStk = new Stack();
				Stack restStk = new Stack();

				// Initialize local variables.
				// Desired length, not including padding.
				int qlength = maxLength - 3;
				int qleft = 0; // cut point from the left
				int qright = (toShorten.Length -1); // cut point from the right
				int itlr = 0; // Right assignment required for safe initialization.
				int itrr = (toShorten.Length -1);

				// Loop until the opportunity to get shorter invalidated by the last input or output Token
				while (((itlr = toShorten.IndexOf(' ', qleft)) != -1)
					&& ((itrr = toShorten.LastIndexOf(' ', qright)) != -1)
					&& (((qleft + (toShorten.Length - qright)) < qlength) && (qright > qleft)))
				{
					// Each pass keeps whichever side's next word is cheaper. itlr is the distance
					// from the start and Length - itrr is the distance from the end. Left stack
					// entries mark where the prefix ends, at a space. Right stack entries mark
					// where the suffix starts, just after a space.
					if (itlr > (toShorten.Length - itrr))
					{
						// In the example, the first pass keeps "one" (push 3). The second pass
						// keeps "five" (push 19). The third pass stops because 4 + 6 would exceed
						// qlength 9.
						qright = (int) itrr;
						restStk.Push(qright + 1);
						qright--;
					} //End left is eventually shorter, put the left last instance 
					else
					{
						qleft = (int) itlr;
						kpleftStk.Push(qleft);
						qleft++;
					} //End right is eventually shorter, put the right last instance
				}

				// Reconstruct the final output.
				if (qleft != -1 && qright != -1)
				{
					// The last push on each side may have overshot qlength. The loop below undoes
					// pushes, newest first, until the kept length fits.
					if (kpleftStk.Count > 0) qleft = (int) kpleftStk.Pop();
					if (restStk.Count > 0 ) qright = (int) restStk.Pop();

					int itmpright = 0;

					int itmpleft = 0;
					while ((qleft + (toShorten.Length - qright) > qlength) 
							&& (restStk.Count > 0 || kpleftStk.Count > 0))
					{
						bool popRight = false;
						if (restStk.Count == 0 || kpleftStk.Count == 0)
						{
							popRight = (restStk.Count == 0);
						} //End one of the stacks is 0
						else
						{
							itmpright = (int) restStk.Peek();
							itmpleft = (int) kpleftStk.Peek();
							// Prefer whichever single pop is enough on its own. If neither is,
							// drop the side whose next cut point is nearer.
							if ((qleft + (toShorten.Length - itmpright)) <= qlength)
							{
								popRight = false;
							} //End no need to pop right to get to desire length.
							else
							if ((itmpleft + (toShorten.Length - qright)) <= qlength)
							{
								popRight = true;
							} //End pop right first, since it would be sufficient with a pop of the left.
							else
							{
								popRight = (itmpleft - qleft) < (qright - itmpright);
							} //End need to pop the right to get to the lowest one.
						} //End if stacks valid

						if (popRight)
						{
							qleft = (int) kpleftStk.Pop();
						} //End pop the left element
						else
						{
							qright = (int) restStk.Pop();
						} //End pop the right element
					} //End while trying to get shorter.

					// If a single word still overshoots after all pops, the cut points are moved
					// by the 3 characters reserved for "...".
					if ((qleft + (toShorten.Length - qright)) > qlength)
					{
						if (qright < qlength)
						{
							qright += 3;
						} //End value is only in the left, just add 3 to end.
						else
						if (qleft > 2)
						{
							qleft -= 3;
						} //End value is only in the right just subtract 3 from the beginning.
					} //End still not short enough.

					// Left Portion
					if (qleft > 0)
					{
						resultString = toShorten.Substring(0, qleft);
					} //End if qleft > 0
					else if ((toShorten.Length - qright) < qlength)
					{
						resultString = toShorten.Substring(0, qlength - (toShorten.Length - qright));
					} //End if qleft <= 0

					//Middle Portion
					if (resultString.Length > 0)
					{
						resultString += "...";
					} //End if string is longer than 0.

					// Right Portion
					resultString += toShorten.Substring(qright, (toShorten.Length - qright));

					return resultString;
				} //End if valid out
				else
				{
					// Fallback: half of qlength from each end, joined by "...".
					if (qlength/2 > 0)
					{
						resultString = (toShorten.Substring(0, qlength/2)) + "...";
					}
					resultString += toShorten.Substring(toShorten.Length - qlength/2, qlength/2);
					return resultString;
				} //End else calculation problem
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		} //End short String function

		/// <summary>
		/// This method takes a long pathname and shortens it.  It more intelligently shortens
		/// a pathname than the StringLeft.  It takes advantage that the longest string component
		/// will most likely be the desired one.
		/// </summary>
		/// <param name="pathname">The long filename with a pathname</param>
		/// <param name="maxLength">The max allowable length for the string</param>
		/// <returns>A string that is less than or equal to the length of maxLength.</returns>
		public static string shortenFileName(string pathname, int maxLength)
		{
			// Not necessary to shorten
			if (pathname.Length <= maxLength)
			{
				return pathname;
			} //No need to shorten

			// Get the distinct elements that make up the QualifiedName.
			//  pathRoot == a UNC share or C:\ for example : with extra Directoryseparator char when
			//	greater than 3 length.
			string pathRoot = Path.GetPathRoot(pathname);
			// Roots longer than three characters, such as UNC shares, come back from GetPathRoot
			// without a trailing separator. Adding one keeps the split below from producing an
			// empty first element.
			if (pathRoot.Length > 3)
			{
				pathRoot += Path.DirectorySeparatorChar;
			} //End when length is > that

			// filePath is the rest of the string
			string filePath = pathname.Substring(pathRoot.Length, pathname.Length - pathRoot.Length);

			//Break it up into the tokens (Paths and File Name)
			string[] pathElements = filePath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

			string returnPath;
			try
			{
				// Initialize local variables.
				int qfinalCtr = 0;
				int nlastPath = pathElements.GetLength(0)-1;

				// just try to find the first match.  If the string is short or
				// or no delimiters it will come back still as it is.
				if (pathElements.GetLength(0) == 1)
				{
	                if (pathElements[0].Length > 5)
	                {
	                    if (pathRoot.Length + 6 >= maxLength)
	                    {
	                        returnPath = pathRoot + pathElements[0].Substring(0, 3) + "...";
	                    }
	                    else
	                    {
	                        returnPath = pathname.Substring(0, maxLength - 3) + "...";
	                    } //End if not too short to start removing from the last parts.
	                }
	                else
	                {
	                    returnPath = pathname;
	                } //End if the value is too short Just don't do anything to the string.
				}
				else
				{
					// if the length of the filename + 4 is already longer than the max length
					// use it as the path
					if (pathRoot.Length + 4 + pathElements[nlastPath].Length 
						> maxLength)
					{
						pathRoot += "...\\";
						qfinalCtr = pathElements[nlastPath].Length;
						if (qfinalCtr < 6)
						{
							returnPath = pathRoot + pathElements[nlastPath];
						} //End if there are only a few elements.
						else
						{
							if ((pathRoot.Length + 6) >= maxLength)
							{
								qfinalCtr = 3;
							} //End if the kept part of the path isn't long enough
							else
							{
								qfinalCtr = maxLength - pathRoot.Length - 3;
							} //End we have a valid amount for directory

							returnPath = pathRoot + pathElements[nlastPath].Substring(0,qfinalCtr) 
										+ "...";
						} //End path will allow for a portion of the filename.
					} //End if filename and minimum path is too long to display completely.
					else if (pathElements.GetLength(0) == 2)
					{
						returnPath = pathRoot + "...\\" + pathElements[1];
					} //End max length is just one away from the prefix with just two elements, then 
					  //chop the last element and add the "...".
					else
					{
						// Find the largest element (not including host nor drive).
						int qlargest = 0;
						int nfocus = 0;
						int qtotalLen;
						for (int i = 0; i < nlastPath; i++)
						{
							if (pathElements[i].Length > qlargest)
							{
								nfocus = i;
								qlargest = pathElements[i].Length;
							} //End current is the largest element
						} // End for loop to find the largest

						// Start looping from the outside element and replace with "...". until
						// shortened to the desired max length.
						qtotalLen = pathname.Length - qlargest + 3;
						// isolation point is the max . starting element
						int  kpisolation = nfocus + 1;
						// Widen the hidden run one directory to the left, then one to the right,
						// until the result fits or every directory is hidden.
						while (qtotalLen > maxLength)
						{
							// Increment Isolation Going forward (left).
							if (nfocus > 0)
							{
								nfocus--;
								qtotalLen -= (pathElements[nfocus].Length - 1);
							} //End Need to isolate

							// Check Termination
							if (qtotalLen <= maxLength)
							{
								break; // End function and skip the invalid.
							} //End enough isolation

							//Increment Isolation Going backward (right)
							if (kpisolation < nlastPath)
							{
								kpisolation++;
								qtotalLen -= (pathElements[kpisolation].Length - 1);
							} //End Need to Isolate

							// Check if at the end and the counts are the same (special case).
							if (nfocus == 0 && kpisolation == nlastPath)
							{
								break; // End function and skip the invalid.
							} //End special case

						} // Trying to find the valid focus..left and kpisolation.right

						// Rebuild as root, the directories left of the hidden run, "...", the
						// directories right of it, then the file name.
						for (int i = 0; i < nfocus; i++)
						{
							pathRoot = pathRoot + pathElements[i] + @"\";
						} //End for the prefix part of the pathRoot

						pathRoot = pathRoot + "..." + @"\";

						for (int i = kpisolation; i < nlastPath; i++)
						{
							pathRoot = pathRoot + pathElements[i] + @"\";
						} //End for the prefix part of the pathRoot
						
						returnPath = pathRoot + pathElements[nlastPath];

					} //End else calculation problem
				}// End else there is more than one element to be trimmed down
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}

			return returnPath;
		}//End shortenFileName

		/// <summary>
		/// Sends a message via SMTP. The FromAddress is the account to be
		/// logged in on the SMTP server. The MailAddress is the recipient, and
		/// Subject is the subject of the message. smtpServer is the server.
		/// </summary>
		/// <param name="FromAddress"></param>
		/// <param name="MailAddress"></param>
		/// <param name="smtpServer"></param>
		/// <param name="Subject"></param>
		/// <param name="MessageText"></param>
		/// <returns></returns>
		public static bool sendMail(string FromAddress,string MailAddress,string smtpServer, string Subject, string MessageText)
		{
			System.Web.Mail.MailMessage mail = new System.Web.Mail.MailMessage();
			mail.From = FromAddress; 
			mail.To = MailAddress;
			mail.Subject = Subject;
			mail.Body = MessageText;
			// The body is sent as HTML, so markup in MessageText is rendered. Any send failure is
			// swallowed and reported only as false.
			mail.BodyFormat = System.Web.Mail.MailFormat.Html;
			bool success = true;
			try
			{
				System.Web.Mail.SmtpMail.Send(mail);
			}
			catch(Exception)
			{
				success = false;
			}
			return success;
		}

		/// <summary>
		/// This method opens an Internet Explorer browser to a specific Url.
		/// </summary>
		/// <param name="url">Url to navigate to</param>
		public static void OpenBrowser(string url)
		{
		    // Navigate takes its optional arguments by reference, so a shared null stands for each
		    // one left out.
		    Object emptyValue = null;
			
			try
			{
				InternetExplorer ie = new InternetExplorerClass();
				IWebBrowserApp wbao = (IWebBrowserApp)ie;
				wbao.Visible = true;
				wbao.Navigate(url, ref emptyValue, ref emptyValue, ref emptyValue, ref emptyValue);
			}
			catch(Exception ee)
			{
				VelteviaException si = new VelteviaException(ee);
				si.ProcessError();
				throw si;
			}
		}

		/// <summary>
		/// Have removed . : \ / * ? < > " |
		/// Useful for when creating folders or filesnames. 
		/// </summary>
		/// <param name="strText">This is the text to be cleaned up</param>
		/// <returns>cleansed text string</returns>
		public static string cleanUnwantedFileChars(string strText)
		{
			string cleanString;
			cleanString = strText;
			// Each listed character becomes '_'. For example, "a.b:c" gives "a_b_c".
			cleanString = cleanString.Replace('.' , '_');
			cleanString = cleanString.Replace(':' , '_');
			cleanString = cleanString.Replace('\\' , '_');
			cleanString = cleanString.Replace('/' , '_');
			cleanString = cleanString.Replace('*' , '_');
			cleanString = cleanString.Replace('?' , '_');
			cleanString = cleanString.Replace('<' , '_');
			cleanString = cleanString.Replace('>' , '_');
			cleanString = cleanString.Replace('\"' , '_');
			cleanString = cleanString.Replace('|' , '_');

			return cleanString;
		}

		/// <summary>
		/// This method shrinks an Image to a particular size.
		/// </summary>
		/// <param name="path">The path to the image</param>
		/// <param name="preferredSize">The new size.</param>
		/// <returns>A new image.</returns>
		public static Image GetAdjustedIcon(string path, Size preferredSize)
		{
			Image img=null;
			try
			{
				// If the vendor image is found then reduce the size
				if(CheckForFile(path,false))
				{
					img = System.Drawing.Image.FromFile(Path.GetFullPath(path));
					// Resize if the image is larger than the new size
					Size s1 = img.Size;
					double heightratio = (double)s1.Height/(double)preferredSize.Height;
					double widthratio = (double)s1.Width/(double)preferredSize.Width;
					// Dividing both sides by the larger ratio fits the image inside preferredSize
					// and keeps its aspect ratio. For example, 200x100 into 50x50 gives ratios 2
					// and 4, so the result is 50x25. Images smaller than preferredSize are
					// enlarged.
					if(heightratio > widthratio)
					{
						img = img.GetThumbnailImage((int)((double)s1.Width/heightratio),(int)((double)s1.Height/heightratio),null, IntPtr.Zero);
					}
					else
					{
						img = img.GetThumbnailImage((int)((double)s1.Width/widthratio),(int)((double)s1.Height/widthratio),null, IntPtr.Zero);
					}
				}
				return img;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}

		} //End GetAdjustedIcon

        /// <summary>
        /// Gets the formal exporter icon (close box and titlebar) with no overlay
        /// icons.
        /// </summary>
        /// <returns></returns>
        public static Icon GetFormIcon(VendorContext vContext)
        {
            try
            {
                // OEM builds load the vendor icon from the images directory. Other builds use the
                // bitmap embedded in this assembly.
                if (GUIContext.OEMVersion)
                {
                    if (CheckForFile(ExportContext.GetImagesDirectory + vContext.OEMVendorIcon, false))
                    {
                        return new Icon(ExportContext.GetImagesDirectory + vContext.OEMVendorIcon);
                    }
                } //End if OEM version
                else
                {
                    Assembly a = Assembly.GetExecutingAssembly();
                    System.IO.Stream formIconStream = a.GetManifestResourceStream(
                        "TelveBex.Resources.LornerioMenuIcon.bmp");
                    using (formIconStream)
                    {
                        if (formIconStream != null)
                        {
                            return Icon.FromHandle((new Bitmap(formIconStream)).GetHicon());
                        }
                    } //Closes stream automatically
                } //End using the embedded icon
            } //End try to get the form icon
            catch (Exception){} //Ignore issues, the icon is optional

            return null;
        }

		/// <summary>
		/// Makes a string exactly the width provided, padding it on the right
		/// or cutting it off.
		/// </summary>
		/// <param name="strText">The original text</param>
		/// <param name="width">The width of the column</param>
		/// <returns></returns>
		public static string makeWidthRight(string strText, int width)
		{
			string strTxt = strText;

			// Cuts or pads to exactly width characters. For example, "abc" with width 5 gives "abc
			// ".
			if(strText.Length > width)
			{
				strTxt = strText.Substring(0, width);
			}
			else
			{
				strTxt = strText.PadRight(width);
			}
			return strTxt;
		}

		/// <summary>
		/// This method converts a DateTime to a unix time stamp (seconds since 1/1/1970).
		/// </summary>
		/// <param name="date">The specfific date</param>
		/// <returns>The unix timestamp</returns>
		public static uint getUnixTimestamp(DateTime date)
		{
			// Converting to UTC first makes the count independent of the local zone.
			// Convert.ToUInt32 rounds to the nearest second and throws OverflowException for dates
			// before 1970 or past the uint range.
			return Convert.ToUInt32(date.ToUniversalTime().Subtract(unixBase).TotalSeconds);
		}

		/// <summary>
		/// This method calculates the unix sql style timestamp, which is a long variable
		/// containing the milliseconds since 1/1/1970.
		/// </summary>
		/// <param name="date">The date and time of the timestamp </param>
		/// <returns>The time stamp number.</returns>
		public static ulong getUnixSQLTimestamp(DateTime date)
		{
			// Same as getUnixTimestamp but counts milliseconds. Convert.ToUInt64 rounds, and
			// throws OverflowException for dates before 1970.
			return Convert.ToUInt64(date.ToUniversalTime().Subtract(unixBase).TotalMilliseconds);
		}

		/// <summary>
		/// This method calculates the time zone time, trying to get the abbreviation behind 
		/// the time zone name that windows would have for standard time.  For example,
		/// Eastern Time is EST.  It uses only the first character in each word from the windows
		/// name.
		/// </summary>
		/// <returns>Abbreviated name for the time zone.</returns>
		public static string getCurrentTimeZoneAbbreviation()
		{
			string TzName = TimeZone.CurrentTimeZone.StandardName;
			int loc;
			try
			{
				TzName = abbreviate(TzName);
				loc = -1;
				// Each removal of S, D or T happens only while the abbreviation is longer than 3
				// characters, and removes the first occurrence. For example, "Central European
				// Standard Time" becomes "CEST" and then "CET".
				if (TzName.Length > 3)
				{
					if ((loc = TzName.IndexOf('S')) != -1)
					{
						TzName = TzName.Remove(loc, 1);
					} //End S present
				} //End over three

				if (TzName.Length > 3)
				{
					if ((loc = TzName.IndexOf('D')) != -1)
					{
						TzName = TzName.Remove(loc, 1);
					} //End D present
				} //End over three

				if (TzName.Length > 3)
				{
					if ((loc = TzName.IndexOf('T')) != -1)
					{
						TzName = TzName.Remove(loc, 1);
					} //End T present
				} //End over three

				return TzName;
			}
			catch(VelteviaException be)
			{
				be.TraceError();
				throw be;
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		} //End current time zone abbreviation

		/// <summary>
		/// This method takes and abbreviation and grabs the first letter of each word.
		/// </summary>
		/// <param name="inText">The phrase to abbreviate</param>
		/// <returns>the string of capitalized beginning letters of each word</returns>
		public static string abbreviate(string inText)
		{
			char[] delimit = {' '};
			string[] words = inText.Split(delimit);
			string abb = "";
			for (int i=0; i<words.Length; i++)
			{
				// Runs of spaces give empty words, which are skipped.
				if (words[i].Length > 0) abb = abb + words[i].Substring(0,1).ToUpper();
			} //End loop over all words
			return abb;
		} //End abbreviate

        #region Shared Visio Utilities
        /// <summary>
        /// gets the text shape (first one) attached to any given annotation
        /// type shape
        /// </summary>
        /// <param name="curShape"></param>
        /// <returns></returns>
        public static Microsoft.Office.Interop.Visio.Shape GetAnnotationTextSubShape(Microsoft.Office.Interop.Visio.Shape curShape)
        {
            try
            {
                int shapeCnt = curShape.Shapes.Count;
                foreach (Microsoft.Office.Interop.Visio.Shape testShape in curShape.Shapes)
                {
                    // OneD 0 marks a 2-D shape. The first 2-D child is taken as the text shape.
                    // Any COM failure returns null.
                    if (testShape.OneD == 0)
                    {
                        return testShape;
                    } //End if geometry style text shape.
                } //End for all possible subshapes.
            }
            catch
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// gets the line connector attached to any given annotation
        /// type shape
        /// </summary>
        /// <param name="curShape"></param>
        /// <returns></returns>
        public static Microsoft.Office.Interop.Visio.Shape GetAnnotationTextSubConnector(Microsoft.Office.Interop.Visio.Shape curShape)
        {
            try
            {
                int shapeCnt = curShape.Shapes.Count;
                foreach (Microsoft.Office.Interop.Visio.Shape testShape in curShape.Shapes)
                {
                    // The first 1-D child is taken as the connector.
                    if (testShape.OneD != 0)
                    {
                        return testShape;
                    } //End if geometry style connector shape.
                } //End for all possible subshapes.
            }
            catch
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// This function returns the text from the dynamic connector within a special connector shape,
        /// or it returns Nothing if it is not an handy drop or a special flow connector.
        /// </summary>
        /// <param name="specialFlow"></param>
        /// <returns></returns>
        public static string GetSpecialFlowText(Microsoft.Office.Interop.Visio.Shape specialFlow)
        {
            if (specialFlow == null) { return String.Empty; } //Not handy drop or special flow

            foreach (Microsoft.Office.Interop.Visio.Shape subShape in specialFlow.Shapes)
            {
                // Matched by universal name, so the match does not depend on the language of the
                // Visio user interface.
                if (subShape.OneD != 0 && subShape.NameU == "Dynamic connector")
                {
                    return subShape.Text;
                }  //End check for a Dynamic Connector Child Shape
            } //End loop over all shapes now

            return String.Empty; //No valid sub-shape found
        } //End Get Special Flowtext, which is also the handy drop text

        #endregion //Shared Visio Utilities

        /// <summary>
        /// This method parses the dateTimeVal.
        /// </summary>
        /// <param name="dateTimeVal"></param>
        /// <returns></returns>
        public static DateTime ParseDateTimeFromXMLStoreFormat(string dateTimeVal)
        {
            DateTime dateTime = frmTransformsn.MINDateTime;
            try
            {
                if (dateTimeVal != null && dateTimeVal.Length > 0)
				{
					dateTime = DateTime.ParseExact(dateTimeVal, "M/d/yyyy", CultureInfo.InvariantCulture);
				}
            }
            catch(Exception)
            {
				try
				{
					dateTime = DateTime.Parse(dateTimeVal);
				}
                catch(Exception)
                {
                }
            }
            return dateTime;
        }

        /// <summary>
        /// This method parses the dateTimeVal.
        /// </summary>
        /// <param name="dateTimeVal"></param>
        /// <returns></returns>
		public static DateTime ParseDateTime(string dateTimeVal)
		{
			DateTime dateTime = frmTransformsn.MINDateTime;
			try
			{
				// A fresh CultureInfo from the LCID picks up the machine settings for that locale
				// rather than any changes made to the thread's culture object.
				CultureInfo ci = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID);

				if (dateTimeVal != null && dateTimeVal.Length > 0)
				{
					dateTime = DateTime.Parse(dateTimeVal,ci);
				}
			}
			catch(Exception)
			{
				try
				{
					dateTime = DateTime.ParseExact(dateTimeVal, "M/d/yyyy", CultureInfo.InvariantCulture);
				}
                catch(Exception)
                {
                }
			}
			return dateTime;
		}

        /// <summary>
        /// This method changes the dateTimeVal because it is in the 
        /// culture value  invariant format, and then
        /// it is converted to the current culture value format.
        /// </summary>
        /// <param name="dateTimeVal"></param>
        /// <returns></returns>
        public static string ParseDateTimeFromXMLStoreFormatToCurrentCulture(string dateTimeVal)
        {
			// Calculate the date time
			DateTime dateTime = frmTransformsn.MINDateTime;
            try
            {
                if (dateTimeVal.Length > 0)
                {
					
                    if (dateTimeVal != null && dateTimeVal.Length > 0)
					{
						dateTime = DateTime.ParseExact(dateTimeVal, "M/d/yyyy", CultureInfo.InvariantCulture);
					}

					// Convert the date time to user format
					dateTimeVal = dateTime.ToString(Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern);
                }
            }
            catch(Exception e)
            {

                // put messages Not whole app should go down if not here
                MessageBox.Show(e.Message + "; " + dateTimeVal);
            }
            // On failure the input is returned unchanged, after a message box.
            return dateTimeVal;
        }

        /// <summary>
        /// This method converts a string in the format of 11:11:11, hours:minutes:seconds
        /// into a double that can be assigned to a DateTime as below:
        /// DateTime myDate = DateTime.FromOADate(myDoubleValue);
        /// </summary>
        /// <param name="timeValue"></param>
        /// <returns></returns>
        public static double ConvertTimeToDouble(string timeValue)
        {
            try
            {
                //Get individual fractions
                string [] timeComponents = timeValue.Split(':');
                double base60 = 24.0;
                double returnValue = 0.0;

                //Convert into a time serial
                for (int i=0; i<timeComponents.Length; i++)
                {
                    returnValue += (Convert.ToDouble(timeComponents[i])/base60);
                    base60 *= 60;
                }

                return returnValue;
            }
            catch(Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }
        }

        /// <summary>
        /// This method safely converts a date time to a acceptable format for
        /// the XML Store.
        /// </summary>
        /// <param name="dateTimeVal"></param>
        /// <returns></returns>
        public static string ConvertDateTimeToXMLStoreFormat(DateTime dateTimeVal)
        {
            string destVal = string.Empty;
            try
            {
				// The MIN and MAX sentinels are written as an empty string, which
				// ParseDateTimeFromXMLStoreFormat reads back as MINDateTime.
				if (dateTimeVal != frmTransformsn.MINDateTime && dateTimeVal != frmTransformsn.MAXDateTime)
				{
					destVal = dateTimeVal.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
				}
			}
            catch
            {
               destVal = string.Empty;
            }
            return destVal;
        }

        /// <summary>
        /// This method converts decimal to a string that is invariant.
        /// </summary>
        /// <param name="valueDecimal"></param>
        /// <returns></returns>
        public static string ConvertDecimalToXMLStoreFormat(decimal valueDecimal)
        {
            string destVal = string.Empty;
            try
            {
                destVal = valueDecimal.ToString(CultureInfo.InvariantCulture);
            }
            catch
            {
                destVal = string.Empty;
            }
            return destVal;
        }

        /// <summary>
        /// This method converts a value from the store to a decimal.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static decimal ParseDecimalFromXMLStoreFormat(string text)
        {
            decimal valueDecimal = 0;
            try
            {
                // Null, empty and unparsable input all read as 0, so a stored 0 cannot be told
                // apart from a missing value.
                if (text != null && text.Length > 0)
                {
                    valueDecimal = decimal.Parse(text, CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                valueDecimal = 0;
            }
            return valueDecimal;
        }

        /// <summary>
        /// This method converts a boolean into an invaraint value.
        /// </summary>
        /// <param name="valueBool"></param>
        /// <returns></returns>
        public static string ConvertBoolToXMLStoreFormat(bool valueBool)
        {
            string destVal = string.Empty;
            try
            {
                destVal = valueBool.ToString(CultureInfo.InvariantCulture);
            }
            catch
            {
                destVal = string.Empty;
            }
            return destVal;
        }

        /// <summary>
        /// This method converts a value from the store to a bool.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool ParseBoolFromXMLStoreFormat(string text)
        {
            bool valueBool = false;
            try
            {
                if (text != null && text.Length > 0)
                {
                    // bool.Parse ignores culture and accepts "True" or "False" in any case, with
                    // surrounding white space. Anything else yields false.
                    valueBool = bool.Parse(text);
                }
            }
            catch
            {
                valueBool = false;
            }
            return valueBool;
        }

        /// <summary>
        /// This method converts int into a form that is in an invariant format.
        /// </summary>
        /// <param name="valueInt"></param>
        /// <returns></returns>
        public static string ConvertIntToXMLStoreFormat(int valueInt)
        {
            string destVal = string.Empty;
            try
            {
                destVal = valueInt.ToString(CultureInfo.InvariantCulture);
            }
            catch
            {
                destVal = string.Empty;
            }
            return destVal;
        }

        /// <summary>
        /// This method converts a value from the store to a int.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static int ParseIntFromXMLStoreFormat(string text)
        {
            int valueInt = 0;
            try
            {
                if (text != null && text.Length > 0)
                {
                    valueInt = int.Parse(text, CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                valueInt = 0;
            }
            return valueInt;
        }

        /// <summary>
        /// This method converts float into a form that is in an Invariant format.
        /// </summary>
        /// <param name="valueFloat"></param>
        /// <returns></returns>
        public static string ConvertFloatToXMLStoreFormat(float valueFloat)
        {
            string destVal = string.Empty;
            try
            {
                destVal = valueFloat.ToString(CultureInfo.InvariantCulture);
            }
            catch
            {
                destVal = string.Empty;
            }
            return destVal;
        }

        /// <summary>
        /// This method converts a value from the store to a float.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static float ParseFloatFromXMLStoreFormat(string text)
        {
            float valueFloat = 0;
            try
            {
                if (text != null && text.Length > 0)
                {
                    valueFloat = float.Parse(text, CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                valueFloat = 0;
            }
            return valueFloat;
        }

        /// <summary>
        /// This method converts a string to double, using the current culture.
        /// Exceptions are trapped so that when you encounter an error condition,
        /// zero is returned.
        /// </summary>
        /// <param name="sSrcVal">The string value</param>
        /// <returns>The double value.</returns>
        public static double ConvertStringToDouble(string sSrcVal)
        {
            return ConvertStringToDouble(sSrcVal, 0);
        }

        /// <summary>
        /// This method converts a string to double, using the current culture.
        /// Exceptions are trapped so that when you encounter an error condition,
        /// dbDefaultVal is returned.
        /// </summary>
        /// <param name="sSrcVal">The string value</param>
        /// <param name="dDefaultVal">the Default output in case of error crept in</param>
        /// <returns>The double value.</returns>
        public static double ConvertStringToDouble(string sSrcVal, double dDefaultVal)
        {
            double dRetVal = dDefaultVal;

            if (sSrcVal.Length > 0)
            {
                try
                {
                    // Parsed with the current culture, unlike the store-format readers. This suits
                    // text the user typed.
                    dRetVal = double.Parse(sSrcVal);
                }
                catch (Exception)
                {
                    dRetVal = dDefaultVal;
                }
            }
            return dRetVal;
        }

        /// <summary>
        /// This method sets the current thread's user datetime format
        /// as what user chosen.
        /// </summary>
        public static void CheckThreadDateTimeFormat()
        {
            // CurrentCulture can be read-only. A new CultureInfo built from the LCID is writable,
            // so its ShortDatePattern can be replaced before it is assigned back.
            CultureInfo ci = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID);
            ci.DateTimeFormat.ShortDatePattern = DateTimeWrapper.DateFormatShortUser;
            Thread.CurrentThread.CurrentCulture = ci;

            // The UI culture gets the same pattern so formatting and display agree.
            ci = new CultureInfo(Thread.CurrentThread.CurrentUICulture.LCID);
            ci.DateTimeFormat.ShortDatePattern = DateTimeWrapper.DateFormatShortUser;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// This method sets the configurations of the export and vendor
        /// value.  Usage, in most scenarios this is the key method that 
        /// sets up the environment configurations needed to start an export
        /// attempt.
        /// </summary>
        /// <param name="VelteviaContext">output ExportContext variable</param>
        /// <param name="VendorContext">output VendorContext variable</param>
        /// <returns>True if success, False otherwise</returns>
		public static bool SetConfig(out ExportContext VelteviaContext, out VendorContext VendorContext)
		{
            bool bRetVal = true;
            VelteviaContext = new ExportContext();
            VendorContext = new VendorContext();

            // If error, application messages is displayed by the method so just return
            bRetVal = VelteviaContext.SetAppConfig();
            // Vendor settings are read only after the application settings succeed. Both out
            // values are always assigned, even on failure.
            if (bRetVal)
            {
                // If error, application messages is displayed by the method so just return
                bRetVal = VendorContext.SetVendorMenuConfig();
            }
			return bRetVal;
		} //End SetConfig   
        
        /// <summary>
        /// This method resizes the columns in the datagrid by widening them 
        /// proportionately.
        ///
        /// This method is not guaranteed to be perfect. This solution
        /// is a hack since the DataGridTableStyle has no notification
        /// that the dataset has changed, which in turn causes the
        /// datagrid to not know either.  It works in that case.
        /// If this is changed to something else where the datagrid
        /// is setup with the columns already when the dataset has
        /// no rows, then it might not always work.
        /// </summary>
        /// <param name="grid">DataGrid control being manipulated</param>
        /// <param name="iTableStyleMappingName">Table Mapping Name in the grid</param>
        /// <param name="colstylen">This is the column that is not 
        /// traversed, and left as modified, almost always this is the href column.</param>
        public static void ResizeColumnsInGrid(DataGrid grid, string iTableStyleMappingName, DataGridColumnStyle colstylen)
		{
			try
			{
                //Cannot run when null or the table style is not valid name
                if (grid == null || grid.TableStyles[iTableStyleMappingName] == null) return;

				//Get the table style
			    DataGridTableStyle dgridTableStyle = grid.TableStyles[iTableStyleMappingName];

                //Client area for resizing
                Size ScrollArea = grid.ClientSize;
                int qclientWidth = ScrollArea.Width;

                // If a single column has to be resized should be excluded while resizing
                int qcalcWidth = 0;
                int qshowableColumns = 0;

                if (colstylen != null)
                {
                    // Columns with width 0 count as hidden and are neither measured nor widened.
                    // The excluded column keeps its width, but its space is still part of the
                    // client width being shared out.
                    foreach (DataGridColumnStyle curCol in dgridTableStyle.GridColumnStyles)
                    {
                        if (colstylen != curCol && curCol.Width != 0)
                        {
                            qshowableColumns++;
                            qcalcWidth += curCol.Width;
                        } //End if current is not excluded and shown
                    } //End for all columns
                } //End if single column resize because not used
                else
                {
                    foreach (DataGridColumnStyle curCol in dgridTableStyle.GridColumnStyles)
                    {
                        if (curCol.Width != 0)
                        {
                            qshowableColumns++;
                            qcalcWidth += curCol.Width;
                        } //End if current shown
                    } //End for all columns
                } //End else resize all columns

                //nothing to change when there aren't any columns 
                //showable for resizing
                if (qshowableColumns < 1) return; 

                //Adjust for the existance of a vertical scroll bars
                PropertyInfo fi = grid.GetType().GetProperty("VertScrollBar", BindingFlags.Instance | BindingFlags.NonPublic);
                ScrollBar vsb = (ScrollBar)fi.GetValue(grid, null);

                if (vsb != null && vsb.Visible)
                {
                    qcalcWidth += vsb.Width + 1;
                }

                // Fudge Factor
                qcalcWidth += 1;

                // The spare width is shared evenly with integer division. Example: client 500,
                // visible columns 100 and 150, plus 1 for the fudge factor, gives (500 - 251) / 2
                // = 124 added to each.
                int nincreases = (qclientWidth - qcalcWidth)/qshowableColumns;
                int ncomputed = 0;

                if (colstylen != null)
                {
                    foreach (DataGridColumnStyle curCol in dgridTableStyle.GridColumnStyles)
                    {
                        if (colstylen != curCol && curCol.Width != 0)
                        {
                            ncomputed = curCol.Width + nincreases;
                            // No column is set narrower than 20 pixels, even when the spare width
                            // is negative.
                            if (ncomputed < 20)
                            {
                                ncomputed = 20;
                                nincreases += (20 - ncomputed)/qshowableColumns;
                            }
                            curCol.Width = ncomputed;
                        } //End if current is not excluded and shown
                    } //End for all columns
                } //End if single column resize because not used
                else
                {
                    foreach (DataGridColumnStyle curCol in dgridTableStyle.GridColumnStyles)
                    {
                        if (curCol.Width != 0)
                        {
                            ncomputed = curCol.Width + nincreases;
                            if (ncomputed < 20)
                            {
                                ncomputed = 20;
                                nincreases += (20 - ncomputed)/qshowableColumns;
                            }
                            curCol.Width = ncomputed;
                        } //End if current shown
                    } //End for all columns
                } //End else resize all columns
			}
			catch(Exception e)
			{
				VelteviaException be = new VelteviaException(e);
				be.TraceError();
			}
		}


        #region Public variables, enums and functions
        /// <summary>
        /// Prompts the user with a message to contact someone about configuration issues.
        /// </summary>
        /// <param name="additionalmessage">A additional message to prepend to the default message.</param>
        public static void PromptContact(string additionalmessage)
        {
            string message = string.Empty;
            if(additionalmessage != null && additionalmessage.Length > 0)
            {
                message += additionalmessage + "\r\n";
            }
            message += GUILanguage.Instance.GetMessageString("msgWarnConfigError");
            MessageBox.Show(message,
                GUILanguage.Instance.GetMessageString("titleVelteviaExporter"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        /// <summary>
        /// This method checks a mapping file for the top node and validity.
        /// </summary>
        /// <param name="fileName">Fully qualified file name to check.</param>
        /// <param name="showWarns">Show the warning messages.</param>
        /// <returns></returns>
		public static bool CheckMappingFile(string fileName, bool showWarns)
		{
			if(fileName.Length > 0)
			{
				bool retVal = true;
				string topNode = "Transformation";
				XmlTextReader fs = null;
				XmlValidatingReader vr = null;
				try
				{
					fs = new XmlTextReader(fileName);
					vr = new XmlValidatingReader(fs);
					
					vr.ValidationType = ValidationType.Auto;

					vr.MoveToContent();

					// The document element must be named Transformation. Only then is the rest
					// read, so that validation errors surface as exceptions.
					if(vr.Name != topNode)
					{
						if(showWarns)
							MessageBox.Show(string.Format(GUILanguage.Instance.GetMessageString("msgInvalidMapFile"),fileName),
                                            GUILanguage.Instance.GetMessageString("titleVelteviaImporter"),
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Information);
						retVal = false;
					}
					// Reading to the end forces the validating reader to check the whole document.
					if(retVal)
					while(vr.Read()){;}
				}
				catch(Exception)
				{
					VelteviaException ex = new VelteviaException(
						string.Format(GUILanguage.Instance.GetMessageString("msgInvalidMapFile"),fileName),
                        GUILanguage.Instance.GetMessageString("titleVelteviaImporter"));
					if(showWarns)
						ex.ProcessError();
					else
						ex.TraceError();
					retVal = false;
				}
				finally
				{
					if(vr!=null)
						vr.Close();
				}
				return retVal;
			}
			else
			{
				return false;
			}

		}

		/// <summary>
		/// This method checks an Xsl file for validity.
		/// </summary>
		/// <param name="fileName">Fully  qualified filename.</param>
		/// <param name="showWarns">Show the warning messages.</param>
		/// <returns></returns>
		public static bool CheckXslFile(string fileName, bool showWarns)
		{
			if((fileName==null) || (fileName.Length<=0))
                return false;
			try
			{
				// Loading compiles the stylesheet, so a syntax error is reported here as an
				// invalid file.
				XslTransform xslt = new XslTransform();
				xslt.Load(fileName);
			}
			catch
			{
				VelteviaException ex = new VelteviaException(
					string.Format(GUILanguage.Instance.GetMessageString("msgInvalidXslFile"),fileName),
                    GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				if(showWarns)
					ex.ProcessError();
				else
					ex.TraceError();
				return false;
			}
			return true;
		}

        /// <summary>
        /// This method sorts a data table, taking only the distinct rows from ONLY the distinct column,
        /// and not using the rest of the columns.
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="DistinctColumn"></param>
        /// <param name="Sort"></param>
        /// <returns></returns>
        public static DataTable DistinctTable(DataTable sourceTable, string DistinctColumn, string Sort)
        {
            try
            {
	            //Sort table
		        DataTable resultTable = sourceTable.Clone();
			    DataView dv = new DataView(sourceTable);
				dv.Sort = DistinctColumn + " " + Sort;
				// Starts as null so the first row is always copied, even when its value's text is
				// empty.
				string curValue = null;
				foreach (DataRowView dvv in dv)
				{
					//Compare values
					if (curValue != dvv[DistinctColumn].ToString())
					{
						DataRow dr = resultTable.NewRow();
						for (int i = 0; i < dr.ItemArray.Length; i++)
							dr[i] = dvv[i];

						resultTable.Rows.Add(dr);
						//Retrieve current value
						curValue = dvv[DistinctColumn].ToString();
					}
				}
                return resultTable;
            }
			catch(Exception e)
			{
				VelteviaException ex = new VelteviaException(e);
				ex.ProcessError();
				throw ex;
			}
        }

        /// <summary>
        /// This method handles multiline values with possible tabs to be displayed on one line.
        /// It is used for comboboxes, datagrids, and any foruminput box that is single line only.
        /// </summary>
        /// <param name="text">The potentially multiline text.</param>
        /// <returns>The text with the known characters replaced.</returns>
		public static string EscapeMultilineTextToDisplayOneLine(string text)
		{
			// Only CR LF pairs and tabs are replaced. A lone LF or CR stays in the text.
			text = text.Replace("\r\n"," ");
			text = text.Replace("\t"," ");
			return text;
		}

        /// <summary>
        /// This method returns the string of the base class enum for the severity level.
        /// </summary>
        /// <param name="enumMsgSev">The enum value passed in.</param>
        /// <returns></returns>
        public static string GetMessageSeverityName(enumMessageSeverity enumMsgSev)
        {
            string status = string.Empty;
            switch (enumMsgSev)
            {
                case enumMessageSeverity.Information:
                    status = GUILanguage.Instance.GetMessageString("msgSeverityInfo");
                    break;
                case enumMessageSeverity.Error:
                    status = GUILanguage.Instance.GetMessageString("msgSeverityError");
                    break;
                case enumMessageSeverity.Warning:
                    status = GUILanguage.Instance.GetMessageString("msgSeverityWarning");
                    break;
            }
            return status;
        }

        /// <summary>
        /// This method returns the string of the severity image.
        /// </summary>
        /// <param name="enumMsgSev">The enum value passed in.</param>
        /// <returns></returns>
        public static string GetSeverityImagesName(enumMessageSeverity enumMsgSev)
        {
            string imageName = string.Empty;
            switch (enumMsgSev)
            {
                case enumMessageSeverity.Information:
                    imageName = "information.gif";
                    break;
                case enumMessageSeverity.Error:
                    imageName = "error.gif";
                    break;
                case enumMessageSeverity.Warning:
                    imageName = "warning.gif";
                    break;
            }

            // The images directory is prefixed only for known severities. Other values return an
            // empty string.
            if (imageName.Length > 0)
            {
                imageName = ExportContext.GetImagesDirectory + imageName;
            }
            return imageName;
        }

        /// <summary>
        /// This method returns the string shape name up to the first dot in the full shape name.
        /// Shapes that Visio cannot distingiush as having identical names have the default containing
        /// shape name appended to it by Visio.  This is the version without the '.' ID numbers
        /// as added by Visio, because Visio is still capable of selecting the correct shape.
        ///
        /// This method does nothing when there is no '.' in in the supplied string.
        /// </summary>
        /// <param name="originalShapeName">the Visio Shape name</param>
        /// <returns>the shape name without Visio's appended ID number</returns>
        public static string remove_VisioIDNumber_from_ShapeName(string originalShapeName)
        {
            int curDotPosition = 0;
            string returnedShapeName = originalShapeName;

            //if there ever was a shape name
            if (originalShapeName != null)
            {
                //find the index of the dot, if none, we dont care for this method:
                //   just return original string
                curDotPosition = originalShapeName.IndexOf(".");
                // A dot at position 0 is not treated as a suffix, so ".x" is returned unchanged.
                if (curDotPosition >= 1)
                {
                    //everything up to but not including the dot
                    returnedShapeName = originalShapeName.Substring(0, curDotPosition);
                } //End there was a dot to remove
            } //end there was at least the empty string

            return returnedShapeName;
        } //close method remove_VisioIDNumber_from_ShapeName

        /// <summary>
        /// terminates the display of the Shape Sheet window for the current visio currentDocument
        /// in case it is open
        /// </summary>
        /// <param name="currentDocument"></param>
        /// <returns></returns>
        public static bool closeDocumentShapeSheetWindow(Microsoft.Office.Interop.Visio.Document currentDocument)
        {
            bool ssOpen = false;
            // Only a drawing window can own the ShapeSheet looked for here. Otherwise false is
            // returned and nothing is closed.
            if (currentDocument.Application.ActiveWindow.Type != (int) Microsoft.Office.Interop.Visio.VisWinTypes.visDrawing)
            {
                return ssOpen;
            } //End the current window type is not a valid currentDocument window with some shape selected

            Microsoft.Office.Interop.Visio.Windows wins = currentDocument.Application.Windows;
            // The ShapeSheet window is identified by the drawing window caption followed by "
            // <DOCUMENT>".
            string shapeSheetWinName = currentDocument.Application.ActiveWindow.Caption + " <DOCUMENT>";
            string visWinName;

            foreach (Microsoft.Office.Interop.Visio.Window curWin in wins)
            {
                visWinName = curWin.Caption;

                //Test whether this is the shape sheet window
                if (curWin.Type == (int) Microsoft.Office.Interop.Visio.VisWinTypes.visSheet && visWinName.Equals(shapeSheetWinName))
                {
                    //Close the Shape Sheet window. We have opened it ourselves so close it as well.
                    curWin.Close();
                    // Only the first matching window is closed. true means one was found and
                    // closed.
                    ssOpen = true;
                    break;
                } //End current window is the shape sheet window for this currentDocument and formula
            } //End for loop through possible windows
            return ssOpen;
        } //end function closeDocumentShapeSheetWindow

        /// <summary>
        /// This method returns the string shape name up to the first dot in the full shape name.
        /// Shapes that Visio cannot distingiush as having identical names have the default containing
        /// shape name appended to it by Visio.  This is the version without the '.' ID numbers
        /// as added by Visio, because Visio is still capable of selecting the correct shape.
        ///
        /// This method does nothing when there is no '.' in in the supplied string.
        /// </summary>
        /// <param name="shapeName">the Visio Shape name</param>
        /// <returns>the shape name without Visio's appended ID number</returns>
        public static string GetShapeBaseName(string shapeName)
        {
            // Unlike remove_VisioIDNumber_from_ShapeName, a leading dot gives "", and null input
            // throws. For example, "Process.12" gives "Process".
            int periodLoc = shapeName.IndexOf(".");
            if (periodLoc != -1)
                return shapeName.Substring(0, periodLoc);
            else
                return shapeName;
        } //End GetShapeBaseName

        public static void MapScreenToDrawingCoordinates(Visio.Application app, int iScreenX, int iScreenY, out double dDrawingX, out double dDrawingY)
        {
            try
            {
                // Visio returns the visible drawing area as left, bottom, right, top, in drawing
                // units.
                double L, B, R, T;
                app.ActiveWindow.GetViewRect(out L, out B, out R, out T);

                int left, top, right, bottom;
                app.ActiveWindow.GetWindowRect(out left, out top, out right, out bottom);

                RECT windowSize = new RECT();
                GetWindowRect(new IntPtr(app.ActiveWindow.WindowHandle32), ref windowSize);

                // The hard-coded 16 and 2 are pixel offsets applied to the window rectangle before
                // scaling, with further 16-pixel offsets when rulers are shown.
                right -= 16;
                bottom -= 16;
                left = windowSize.left + 2;
                top = windowSize.top + 2;

                if (app.ActiveWindow.ShowRulers != 0)
                {
                    left += 16;
                    right -= 16;
                    top += 16;
                    bottom -= 16;
                }

                // Screen Y grows downward while drawing Y grows upward, hence the subtraction from
                // B.
                dDrawingX = (iScreenX - left) * (R / right) + L;
                dDrawingY = B - (iScreenY - top) * (T / bottom);
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
                throw be;
            }//End catch exception
        } //End MapScreenToDrawingCoordinates

        /// <summary>
        /// returns FALSE when the ShapeSheet cell of the visio shape does not exist
        /// or could not be read
        /// </summary>
        /// <param name="vShape"></param>
        /// <param name="cellName"></param>
        /// <param name="cellValue"></param>
        /// <returns></returns>
        public static bool getVisioShape_CellValue(Visio.Shape vShape, string cellName, ref double cellValue)
        {
            bool visioShapeSheetCellValue_Invariant_laid_out = false;
            short pcs = 0;

            try
            {
                if (vShape != null)
                {
                    // A nonzero result means the cell exists. Reading a missing cell would raise a
                    // COM error.
                    pcs = vShape.CellExists[cellName, (short)Visio.VisExistsFlags.visExistsAnywhere];

                    //Only read the cell when it exists in the ShapeSheet
                    if (pcs != 0)
                    {
                        // ResultIU returns the value in Visio internal units, whatever unit the
                        // cell shows.
                        cellValue = vShape.get_Cells(cellName).ResultIU;
                        visioShapeSheetCellValue_Invariant_laid_out = true;
                    }
                } //End if shape valid
            }
            catch (Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
            } //End catch exception

            // cellValue is left unchanged whenever false is returned.
            return visioShapeSheetCellValue_Invariant_laid_out;
        } //end function getVisioShape_CellValue as double

        /// <summary>
        /// returns FALSE when the ShapeSheet cell of the visio shape does not exist
        /// or could not be read
        /// </summary>
        /// <param name="vShape"></param>
        /// <param name="cellName"></param>
        /// <param name="cellValue"></param>
        /// <returns></returns>
        public static bool getVisioShape_CellValue(Visio.Shape vShape, string cellName, ref string cellValue)
        {
            bool visioShapeSheetCellValue_laid_out = false;
            short pcs = 0;

            try
            {
                if (vShape != null)
                {
                    pcs = vShape.CellExists[cellName, (short)Visio.VisExistsFlags.visExistsAnywhere];

                    //Only read the cell when it exists in the ShapeSheet
                    if (pcs != 0)
                    {
                        // Read as a string result, so text cells return their text rather than a
                        // number.
                        cellValue = vShape.get_Cells(cellName).get_ResultStr(Visio.VisUnitCodes.visUnitsString);
                        visioShapeSheetCellValue_laid_out = true;
                    }
                } //End if shape valid
            }
            catch (Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
            } //End catch exception

            return visioShapeSheetCellValue_laid_out;
        } //End function getVisioShape_CellValue as string

        /// <summary>
        /// Sets the Value of the specific cell of the specific shape
        /// </summary>
        /// <param name="vShape"></param>
        /// <param name="cellName"></param>
        /// <param name="cellValue"></param>
        /// <returns></returns>
        public static bool setVisioShape_CellValue(Visio.Shape vShape, string cellName, string cellValue)
        {
            bool retVal = false;
            short pcs = 0;
            string visioShapeName = null;
            Visio.Cell vCellTemp = null;

            try
            {
                if (vShape != null)
                {
                    visioShapeName = vShape.NameU;
                    if (visioShapeName != null)
                    {
                        pcs = vShape.CellExists[cellName, (short)Visio.VisExistsFlags.visExistsAnywhere];

                        //Test the cell exists in the ShapeSheet
                        if (pcs != 0)
                        {
                            vCellTemp = vShape.get_Cells(cellName);
                            // FormulaU takes a universal-syntax formula, so a literal text value
                            // has to arrive in quotes.
                            vCellTemp.FormulaU = cellValue;
                            retVal = true;
                        }
                    } //End if visio shape is valid
                } //End if VisioShape passed in is valid
            }
            catch (Exception e)
            {
                VelteviaException be = new VelteviaException(e);
                be.ProcessError();
            } //End catch exception
            // false means the shape was null, the cell was absent or the write failed. A failure
            // has already been reported.
            return retVal;
        } //End setVisioShape_CellValue	

        /// <summary>
        /// connect 2 shapes with a dynamic connector
        /// </summary>
        /// <param name="fromShape"></param>
        /// <param name="toShape"></param>
        public static bool connect2Shapes_withDynamicConnector(Microsoft.Office.Interop.Visio.Document currentDoc, Microsoft.Office.Interop.Visio.Shape fromShape, Microsoft.Office.Interop.Visio.Shape toShape)
        {
            if (fromShape != null && toShape != null)
            {
                string fromShapePagePageName = fromShape.ContainingPage.Name;
                string toShapePagePageName = toShape.ContainingPage.Name;
                // Only shapes on the same page are connected. Otherwise false is returned.
                if (String.Compare(fromShapePagePageName, toShapePagePageName) == 0)
                {
                    try
                    {
                        // Passed as the Select action; 2 adds the shape to the current selection,
                        // so both shapes end up selected together.
                        short doNotReg = 2;
                        currentDoc.Application.ActiveWindow.DeselectAll();
                        // Selection acts on the page shown in the active window, so that page is
                        // shown first.
                        currentDoc.Application.ActiveWindow.Page = currentDoc.Pages.get_Item(fromShapePagePageName);
                        currentDoc.Application.ActiveWindow.Select(fromShape, doNotReg);
                        currentDoc.Application.ActiveWindow.Select(toShape, doNotReg);
                        // ConnectShapes joins the selected shapes with a dynamic connector. The
                        // selection is cleared afterwards so later code starts with nothing
                        // selected.
                        currentDoc.Application.ActiveWindow.Selection.ConnectShapes();
                        currentDoc.Application.ActiveWindow.DeselectAll();
                        return true;
                    }
                    catch (Exception)
                    {
                    }
                } //shapes aren't on the same page => don't connect them
            } //fromShape and/or toShape doesn't exist => don't do anything
            return false;
        } //End connect2Shapes_withDynamicConnector

        /// <summary>
        /// handles additional initialization of the given Date Time Picker (obtained
        /// from Microsoft's support site)
        /// * Removes the today line at the bottom of the drop down month view
        ///   
        /// http://support.microsoft.com/default.aspx?scid=KB;EN-US;q318515&
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public static void vcDTP1_DropDown(object sender, EventArgs args)
        {
            //remove today line in the picker window....
            int handle = ((Control) sender).Handle.ToInt32();
            // DTM_GETMONTHCAL returns the drop-down calendar's window handle. That window only
            // exists while the picker is open, so this has to run from the DropDown event.
            int hWndCalendar = SendMessage(handle, Utilities.DTM_GETMONTHCAL, 0, 0);
            int windowStyle = GetWindowLong(hWndCalendar, Utilities.GWL_STYLE);
            // MCS_NOTODAY hides the today line at the bottom of the calendar. Other style bits are
            // kept.
            windowStyle |= Utilities.MCS_NOTODAY;
            SetWindowLong(hWndCalendar, Utilities.GWL_STYLE, windowStyle);
        } //End DateTimePicker Specialization of View
        #endregion
    }//End utilities class
}
