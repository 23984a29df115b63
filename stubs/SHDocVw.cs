// Stand-in for SHDocVw, the Internet Explorer automation library; Internet Explorer is not available
// here. Navigating hands the URL to the system's opener (xdg-open) where there is one.
using System.Diagnostics;
using System.IO;

namespace SHDocVw
{
	public interface IWebBrowserApp
	{
		bool Visible { get; set; }
		void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
	}

	public interface InternetExplorer : IWebBrowserApp
	{
	}

	public class InternetExplorerClass : InternetExplorer
	{
		private const string Opener = "/usr/bin/xdg-open";

		public bool Visible { get; set; }

		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			if (!File.Exists(Opener))
				return;
			ProcessStartInfo start = new ProcessStartInfo(Opener, "\"" + URL + "\"");
			start.UseShellExecute = false;
			using (Process.Start(start))
			{
			}
		}
	}
}
