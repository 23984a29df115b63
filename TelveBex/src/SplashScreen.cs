using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelveBex
{
	/// <summary>
	/// Shows the vendor's splash image in a borderless window for a moment while the add-in loads.
	/// </summary>
	public class SplashScreen : Form
	{
		private Timer closeTimer;

		/// <summary>
		/// Shows the image centred on the screen and closes it after two seconds. Loading goes on
		/// while it is shown.
		/// </summary>
		public static void ShowSplashScreen(string imagePath)
		{
			Image splashImage = Image.FromFile(System.IO.Path.GetFullPath(imagePath));
			SplashScreen splash = new SplashScreen();
			splash.FormBorderStyle = FormBorderStyle.None;
			splash.StartPosition = FormStartPosition.CenterScreen;
			splash.ShowInTaskbar = false;
			splash.TopMost = true;
			splash.BackgroundImage = splashImage;
			splash.ClientSize = splashImage.Size;
			splash.FormClosed += delegate { splashImage.Dispose(); };

			splash.closeTimer = new Timer();
			splash.closeTimer.Interval = 2000;
			splash.closeTimer.Tick += delegate
			{
				splash.closeTimer.Stop();
				splash.Close();
			};

			splash.Show();
			splash.Refresh();
			splash.closeTimer.Start();
		}
	}
}
