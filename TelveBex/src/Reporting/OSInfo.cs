using System;

namespace TelveBex.Reporting
{
	public class OSInfo
	{
		public OSInfo()
		{
		}

		/// <summary>
		/// Full version text of the operating system, service pack included.
		/// </summary>
		public static string OSVersion
		{
			get { return Environment.OSVersion.VersionString; }
		}

		/// <summary>
		/// True for Windows NT 5.0 (Windows 2000) and later; any other system returns false.
		/// </summary>
		public bool CheckOS()
		{
			OperatingSystem os = Environment.OSVersion;

			return (os.Platform == PlatformID.Win32NT && os.Version.Major >= 5);
		}

		/// <summary>
		/// Platform and version number, e.g. "Win32NT 5.1.2600.0".
		/// </summary>
		public static string GetOSName()
		{
			return Environment.OSVersion.Platform.ToString() + " " + Environment.OSVersion.Version.ToString();
		}

		/// <summary>
		/// The service pack with a leading space, so it can follow GetOSName; empty when none is
		/// installed.
		/// </summary>
		public static string GetOSServicePack()
		{
			string servicePack = Environment.OSVersion.ServicePack;

			if (servicePack == null || servicePack.Length == 0)
			{
				return String.Empty;
			}

			return " " + servicePack;
		}
	}
}
