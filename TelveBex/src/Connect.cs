/*
 * Serves as the Visio add-in's entry point through IDTExtensibility2, where only OnConnection and
 * OnDisconnection do any work. OnConnection stores the Visio application and sets the interface
 * language. It offers to clear read-only files and runs the license check when enabled. When the
 * app is to be shown, it also loads the configuration, sets up constants, language, splash screen,
 * the shared CreateMenu.Global, an optional debug trace and the menus. OnDisconnection saves both
 * configurations, releases CreateMenu.Global and forces a garbage collection. In both, a
 * VelteviaException is traced, and any other exception is wrapped with a numbered error string and
 * processed.
 */
using System;
using System.Runtime.InteropServices;
using Extensibility;
using Microsoft.Office.Interop.Visio;
using TelveBex.Engine.Context;
using TelveBex.Utility;
using TelveBex.Reporting;
using TelveBex.Utility.Language;
using TelveBex.Security;


namespace TelveBex
{
	[
	   System.Runtime.InteropServices.GuidAttribute("592e3f1f-6896-4798-9627-627b70ad9ae6"),
	   System.Runtime.InteropServices.ProgId("TelveBex.Connect")
	]
	public class Connect : Extensibility.IDTExtensibility2
	{
		private Microsoft.Office.Interop.Visio.Application vsoApplication;
		private object addInInstance;
		ExportContext VelteviaContext = new ExportContext();
		VendorContext VendorContext = new VendorContext();
		GUIContext GuiContext = new GUIContext();
		/// <summary>
		/// Static, so it is shared by all instances; it is replaced on every OnConnection.
		/// </summary>
		public static SoftwareSecurity SoftSecurity;

		public Connect()
		{
		}

		public void OnAddInsUpdate(ref System.Array custom)
		{
		}

		public void OnBeginShutdown(ref System.Array custom)
		{

		}

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			try
			{
				Connect.SoftSecurity = new SoftwareSecurity();
				vsoApplication = (Microsoft.Office.Interop.Visio.Application)application;
				VelteviaContext.vsoApplication = vsoApplication;

				// The language id is set before the read-only check, so that prompt's strings
				// resolve even if no configuration loads later.
				GUILanguage.Instance.CurrentLanguageId = 1033.ToString();

				if (ExportContext.CheckFilesReadOnly())
				{
					if (System.Windows.Forms.MessageBox.Show(GUILanguage.Instance.GetMessageString("msgReadOnly"), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
					{
						ExportContext.SetFilesReadOnlyFalse();
					}
				}

				// A failed authorization only clears ProductShouldRun; OnConnection still goes on
				// with the steps below.
				if (GuiContext.LicenseCheck == true)
				{
					if (Connect.SoftSecurity.OnAuthorization(addInInst) == false)
					{
						VelteviaContext.ProductShouldRun = false;
					}
				}

				// DisplayApp is read from the context created with this instance, before SetConfig
				// replaces both context fields through its out parameters; later reads such as
				// CurrentVendor and Language come from the loaded objects.
				if (VelteviaContext.DisplayApp == true)
				{
					Configuration Config = new Configuration();

					bool loadedConfig = Utilities.SetConfig(out VelteviaContext, out VendorContext);

					Config.InitialConfiguration(vsoApplication);

					Constants.InitConstants(VelteviaContext.CurrentVendor);

					GUILanguage.Instance.VendorName = VendorContext.DisplayVendor;
					// Without a loaded configuration, or with GuiContext.Languages off, the
					// default id set earlier stays in use.
					if (loadedConfig == false)
						GUILanguage.Instance.CurrentLanguageId = 1033.ToString();
					else if (GuiContext.Languages == true)
						GUILanguage.Instance.CurrentLanguageId = VelteviaContext.Language;
					else
						GUILanguage.Instance.CurrentLanguageId = 1033.ToString();

					if (VendorContext.VendorSplash != "")
					{
						// The splash is skipped when GUIContext.OEMVersion is set and the vendor
						// splash is VelteviaSplash.gif; otherwise it is shown only if that file
						// exists in the images directory.
						if (!(GUIContext.OEMVersion == true && VendorContext.VendorSplash == "VelteviaSplash.gif"))
						{
							string strSplash = ExportContext.GetImagesDirectory;
							if (Utilities.CheckForFile(strSplash + VendorContext.VendorSplash, false))
							{
								SplashScreen.ShowSplashScreen(strSplash + VendorContext.VendorSplash);
							}
						}
					}
					// Created only on this path, so OnDisconnection checks it for null before
					// releasing it.
					CreateMenu.Global = new Global();
					CreateMenu.Global.CurrentVendor = this.VelteviaContext.CurrentVendor;
					addInInstance = addInInst;

					if (VelteviaContext.Debug == true)
					{
						Debug traceFile = new Debug();
						traceFile.StartDebugFile(vsoApplication);
					}

					CreateMenu createMenu = new CreateMenu(vsoApplication);
					createMenu.AddMenuToMenuBar();

					// Without a loaded configuration, DisableMenuItems is called with
					// SetSegment.OpenConfigFile and the options form is put in System mode; the
					// attribute menu is added only when loading succeeded and
					// GuiContext.Attributes is set.
					if (loadedConfig == false)
					{
						CreateMenu.DisableMenuItems(SetSegment.OpenConfigFile);
						VisioUI.frmOptions.Mode = (int)VisioUI.frmOptions.DisplayMode.System;
					}
					else
					{
						if (GuiContext.Attributes == true)
						{
							createMenu.AddAttributeEditingMenu();
						}
					}
				}
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException exception =
				 new VelteviaException(
				 ex,
				 GUILanguage.Instance.GetErrorString(15),
				 GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				exception.ProcessError();
			}
		}

		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
			try
			{
				// FirstRun is cleared before saving, so the stored configuration records it as
				// false.
				VelteviaContext.FirstRun = false;
				VelteviaContext.SaveConfig();
				VendorContext.SaveConfig();
				if (CreateMenu.Global != null)
				{
					CreateMenu.Global.Release();
				}
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException exception =
				 new VelteviaException(
				 ex,
				 GUILanguage.Instance.GetErrorString(16),
				 GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				exception.ProcessError();
			}
			try
			{
				// The second collection reclaims objects whose finalizers ran in between; any
				// exception from this block is ignored.
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}
			catch
			{}
		}

		public void OnStartupComplete(ref System.Array custom)
		{

		}
	}
}
