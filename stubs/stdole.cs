// Stand-in for stdole, the OLE Automation type library, which is not available here.
// A picture keeps the System.Drawing image it was made from.
using System.Drawing;

namespace stdole
{
	/// <summary>A picture handed between the host and the add-in.</summary>
	public interface IPictureDisp
	{
	}

	/// <summary>The standard picture: an image.</summary>
	public class StdPicture : IPictureDisp
	{
		private readonly Image image;

		public StdPicture(Image image)
		{
			this.image = image;
		}

		public Image Image
		{
			get { return image; }
		}
	}
}
