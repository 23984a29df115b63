/*
 * Checks the Visio instance handed in by the caller together with the Windows service pack level.
 * CheckVisioVersion passes only Visio 11.0 or 12.0 when the CSD string is exactly "Service Pack
 * 2". That string is read from the operating system through GetVersionEx, and GetVisioVersion
 * joins the same two values for display.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Visio;

namespace TelveBex.Reporting
{
	public class VisioInfo
	{
		private Application TheApplication;

		[DllImport("kernel32.Dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern short GetVersionEx(ref OSVERSIONINFO o);

		[StructLayout(LayoutKind.Sequential, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public struct OSVERSIONINFO
		{
			public int dwOSVersionInfoSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformId;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)] public string szCSDVersion;
		}

		public VisioInfo(object vsoApplication)
		{
			// Throws InvalidCastException if the object is not a Visio Application.
			this.TheApplication = (Application) vsoApplication;
		}

		public bool CheckVisioVersion()
		{
			string visioVersion = TheApplication.Version.ToString();

			// Both "." and "," separators are accepted, so "12,0" passes like "12.0".
			if ( (visioVersion != "11.0") && (visioVersion != "12.0")  && (visioVersion != "11,0") && (visioVersion != "12,0"))
			{
				return false;
			}
			else
			{
				// This is the operating system's service pack; e.g. Visio "11.0" on a system
				// reporting "Service Pack 3" fails.
				string servicePack = VisioInfo.GetServicePack();
				if (servicePack != "Service Pack 2")
				{
					return false;
				}
			}

			return true;
		}

		public string GetVisioVersion()
		{
			string visioVersion = TheApplication.Version.ToString();

			string servicePack = VisioInfo.GetServicePack();

			return visioVersion + " " + servicePack;
		}

		public static string GetServicePack()
		{
			OSVERSIONINFO  osVersionInfo  = new OSVERSIONINFO();
			// GetVersionEx reads the structure size from this field, so it is set before the call.
			osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf( typeof(OSVERSIONINFO) );
			GetVersionEx(ref osVersionInfo);

			// An empty CSD string means no service pack, so it is replaced with a readable label.
			if (osVersionInfo.szCSDVersion == "")
			{
				return "No Service Pack Installed";
			}

			return osVersionInfo.szCSDVersion;

		}


	}
}
