/*
 * Checks whether the add-in can run on the current OS, Visio and .NET versions, and copies
 * localized stencil files from the shadow directory into Visio's stencil folders.
 * InitialConfiguration runs the environment checks first, copies stencils into every language
 * subfolder on first run, and then copies stencils for the installed UI language whenever it
 * differs from the stored OSLanguageKey. Stencil copying falls back from the exact LCID folder to
 * its parent culture's folder and then to the DefaultLCID folder, and never overwrites files
 * already present. Each step wraps errors in VelteviaException and rethrows them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;

using Microsoft.Win32;
using Microsoft.Office.Interop.Visio;

using TelveBex.Engine.Context;
using TelveBex.Utility.Language;
using TelveBex.Reporting;


namespace TelveBex.Utility
{
	public class Configuration
	{
		public const int DefaultLCID=9;

		/// <summary>
		/// Shared context: FirstRun and OSLanguageKey are read from it, and User, ProductCanRun and
		/// OSLanguageKey are written to it.
		/// </summary>
		private ExportContext	VelteviaContext=new ExportContext();
		private GUIContext		GUIContext=new GUIContext();
		
		public Configuration()
		{
		}

		/// <summary>
		/// Determines if the product can run in this environment.
		/// If the product cannot run, a warning will be reported.
		/// If the product can run, Configuration Initial changes are done.
		/// </summary>
		public void InitialConfiguration(Object vsoApplication) 
		{
			try
			{
				// The checks only report problems and clear ProductCanRun; the steps below still
				// run whatever the flag ends up as.
				TestAndSetProductCanRun(vsoApplication);
                if (VelteviaContext.FirstRun)
                {
					// On first run, every language subfolder under the Visio stencil base
					// directory is filled, not only the installed language.
					CopyStencils();
                    VelteviaContext.User=System.Environment.UserName;
                }

				// No Licensing yet...
				if (GUIContext.LicenseCheck == false)
				{
					VelteviaContext.User=System.Environment.UserName;
				}

				CheckLanguageChangedAndEnsureStencils();

			}
			catch (VelteviaException ex)
			{
				// An exception that is already wrapped is only traced, so it is logged without a
				// message box; any other exception is wrapped, shown to the user by ProcessError,
				// and then rethrown.
				ex.TraceError();
				throw ex;
			}
			catch (System.Exception systemEx)
			{
				VelteviaException appEx=new VelteviaException(systemEx);
				appEx.ProcessError();
				throw appEx;
			}
		}
		
		public void ResetConfiguration() 
		{
		}
		
		public void UpdateConfiguration ()
		{
		}
		
		private void TestAndSetProductCanRun(Object vsoApplication) 
		{
			Microsoft.Office.Interop.Visio.Application VisioApp=(Microsoft.Office.Interop.Visio.Application)vsoApplication;
			string strWarning="";

			// Starts true and can be cleared by any of the three checks. All three always run, so
			// the user can see up to three warnings in a row.
			VelteviaContext.ProductCanRun=true;
                
          
			try
			{
				OSInfo osinfo=new OSInfo();
				if (!osinfo.CheckOS())
				{
					strWarning =  OSInfo.GetOSName() + OSInfo.GetOSServicePack() + ": " + 
						GUILanguage.Instance.GetMessageString("msgOSVersionFail");
				
					MessageBox.Show(strWarning, 
						GUILanguage.Instance.GetMessageString("titleZynVelteviaExporter"),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					VelteviaContext.ProductCanRun=false;
				}

				VisioInfo visioInfo=new VisioInfo(VisioApp);
				if (!visioInfo.CheckVisioVersion())
				{

					strWarning =  GUILanguage.Instance.GetMessageString("Visio") + " " + visioInfo.GetVisioVersion() + ": " + 
						GUILanguage.Instance.GetMessageString("msgVisioVersionFail");
				
					MessageBox.Show(strWarning, 
						GUILanguage.Instance.GetMessageString("titleZynVelteviaExporter"),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					VelteviaContext.ProductCanRun=false;
				}

				NETInfo netInfo=new NETInfo();
				if (!netInfo.CheckNETVersion())
				{
					strWarning = netInfo.Version() + ": " + 
						GUILanguage.Instance.GetMessageString("msgNETVersionFail");
				
					MessageBox.Show(strWarning, 
						GUILanguage.Instance.GetMessageString("titleZynVelteviaExporter"),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					VelteviaContext.ProductCanRun=false;
				}
			}
			catch (VelteviaException e)
			{
				e.TraceError();
				throw e;
			}
			catch (System.Exception ex)
			{
                
				VelteviaException appEx=new VelteviaException(ex);
				appEx.ProcessError();
				throw appEx;
			}
		}

		private void CheckLanguageChangedAndEnsureStencils()
		{
			string strLCID;
			string strVisioPath;
			try
			{
				strLCID=CultureInfo.InstalledUICulture.LCID.ToString();
				// OSLanguageKey keeps the LCID string stored on an earlier run, so stencils are
				// copied again only when the installed UI culture changes.
				if (VelteviaContext.OSLanguageKey != strLCID)
				{
					
					strVisioPath=GUILanguage.Instance.GetVisioStencilBaseDirectory();
					if (strVisioPath != null && strVisioPath != System.String.Empty)
					{
						// The LCID is appended directly to the base directory string and no
						// separator is added here.
						CopyStencilsHelper(strLCID, strVisioPath + strLCID);
					}

					// The new key is stored even when no base directory was found and nothing was
					// copied.
					VelteviaContext.OSLanguageKey=strLCID;
				}
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (System.Exception ex)
			{
				VelteviaException appEx=new VelteviaException(ex);
				appEx.ProcessError();
				throw appEx;
			}
		}

		public bool CopyStencils()
		{
			bool bResult=true;

			string strVisioPath=GUILanguage.Instance.GetVisioStencilBaseDirectory();
			if (strVisioPath == null || strVisioPath == System.String.Empty)
			{
				return false;
			}

			DirectoryInfo dirInfo=new DirectoryInfo(strVisioPath);
			DirectoryInfo[] dirInfoArray=dirInfo.GetDirectories();
			foreach (DirectoryInfo subDir in dirInfoArray)
			{
				try
				{
					// The &= makes a single failed language turn the result false while every
					// subfolder is still tried. A subfolder that throws is skipped and leaves
					// bResult unchanged.
					bResult &= CopyStencilsHelper(subDir.Name, subDir.FullName);
				}
				catch {}
			}
			return bResult;
        }

		/// <summary>
		/// Returns false when LCID is not numeric. Otherwise it copies from Stencils\&lt;LCID&gt;;
		/// if that fails, from Stencils\&lt;parent LCID&gt;; if that also fails, from
		/// Stencils\&lt;DefaultLCID&gt;, but only when the parent is not DefaultLCID, in which case
		/// it returns false.
		/// </summary>
		private bool CopyStencilsHelper(string LCID, string destVisioPath)
		{
			bool bResult=true;
			int iLCID=DefaultLCID;

			try
			{
				iLCID=Convert.ToInt32(LCID);
			}
			catch
			{
				bResult=false;
			}
            
			try
			{
				// DoStencilCopy returns false when the source folder is missing, which is what
				// triggers the fallbacks.
				if (bResult && !DoStencilCopy(ExportContext.GetShadowDirectory + @"Stencils\" + LCID, destVisioPath + @"\"))
				{
					CultureInfo ci=new CultureInfo(iLCID);
					if (!DoStencilCopy(ExportContext.GetShadowDirectory + @"Stencils\" + ci.Parent.LCID.ToString(), destVisioPath + @"\"))
					{
						if (ci.Parent.LCID != DefaultLCID)
						{
							bResult=DoStencilCopy(ExportContext.GetShadowDirectory + @"Stencils\" + DefaultLCID.ToString(), destVisioPath + @"\");
						}
						else
						{
							bResult=false;
						}
					}
				}
				return bResult;
			}
			catch(VelteviaException exB)
			{
				exB.TraceError();
				throw exB;
			}
			catch(System.Exception ex)
			{
				VelteviaException exB=new VelteviaException(ex);
				exB.ProcessError();
				throw exB;
			}
		}		
				
		/// <summary>
		/// Returns false only when the source folder is missing or cannot be listed. A file that
		/// fails to copy is silently skipped, and files already at the destination are kept. The
		/// destination must end with a separator because the file name is appended directly.
		/// </summary>
		private bool DoStencilCopy(string SourceDirectory, string destionationDirectory)
		{
			if (!Directory.Exists(SourceDirectory))
			{
				return false;
			}
			
			bool bResult=true;
		
			try
			{
				DirectoryInfo dirInfo=new DirectoryInfo(SourceDirectory);
				FileInfo[] Files=dirInfo.GetFiles();
				foreach(FileInfo sFile in Files)
				{
					try
					{
						if (!File.Exists(destionationDirectory+sFile.Name))
						{
							sFile.CopyTo(destionationDirectory+sFile.Name,false);
						}
					}
					catch {}
				}
			}
			catch (System.Exception)
			{
				bResult=false;
			}
                    
			return bResult;
		}
	}
}
