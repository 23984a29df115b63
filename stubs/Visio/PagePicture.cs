// Stand-in for Microsoft Visio's interop (Microsoft.Office.Interop.Visio), which is not available here.
// A plain picture of a page (or of shapes): each shape's box, or line for a 1-D shape, and its text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Microsoft.Office.Interop.Visio
{
	internal static class PagePicture
	{
		const float PixelsPerInch = 96;

		/// <summary>Writes the page's picture in the format that the file's extension names (PNG when
		/// it names one that cannot be written here, such as EMF). The file name may be a Windows
		/// path, as Visio takes it; it is made full first, as the picture is written natively.</summary>
		internal static void Export(Page page, string fileName)
		{
			double width = page.pageSheet.Value("PageWidth"), height = page.pageSheet.Value("PageHeight");
			using (Bitmap picture = Draw(page.shapes.list, 0, 0, width, height))
			{
				ImageFormat format;
				switch (Path.GetExtension(fileName).ToLowerInvariant())
				{
					case ".jpg":
					case ".jpeg": format = ImageFormat.Jpeg; break;
					case ".gif": format = ImageFormat.Gif; break;
					case ".bmp": format = ImageFormat.Bmp; break;
					case ".tif":
					case ".tiff": format = ImageFormat.Tiff; break;
					default: format = ImageFormat.Png; break;
				}
				picture.Save(Path.GetFullPath(fileName), format);
			}
		}

		/// <summary>The shapes drawn within their own bounds.</summary>
		internal static Bitmap Draw(IList<Shape> shapes)
		{
			double l = double.MaxValue, b = double.MaxValue, r = double.MinValue, t = double.MinValue;
			foreach (Shape s in shapes)
			{
				double sl, sb, sr, st;
				s.PageBox(out sl, out sb, out sr, out st);
				l = Math.Min(l, sl); b = Math.Min(b, sb); r = Math.Max(r, sr); t = Math.Max(t, st);
			}
			if (shapes.Count == 0) l = b = r = t = 0;
			return Draw(shapes, l, b, r - l, t - b);
		}

		static Bitmap Draw(IList<Shape> shapes, double left, double bottom, double width, double height)
		{
			int w = Math.Max(1, (int)Math.Ceiling(width * PixelsPerInch)) + 2;
			int h = Math.Max(1, (int)Math.Ceiling(height * PixelsPerInch)) + 2;
			Bitmap picture = new Bitmap(w, h);
			using (Graphics g = Graphics.FromImage(picture))
			using (System.Drawing.Font font = new System.Drawing.Font(FontFamily.GenericSansSerif, 9))
			{
				g.Clear(System.Drawing.Color.White);
				Func<double, double, PointF> map = (x, y) => new PointF((float)((x - left) * PixelsPerInch) + 1, (float)((bottom + height - y) * PixelsPerInch) + 1);
				foreach (Shape s in shapes)
				{
					foreach (Shape d in s.SelfAndDescendants()) Paint(g, font, d, map);
				}
			}
			return picture;
		}

		static void Paint(Graphics g, System.Drawing.Font font, Shape s, Func<double, double, PointF> map)
		{
			double l, b, r, t;
			s.PageBox(out l, out b, out r, out t);
			RectangleF box;
			if (s.OneD != 0)
			{
				double ox, oy;
				s.Origin(out ox, out oy);
				PointF begin = map(ox + s.Value("BeginX"), oy + s.Value("BeginY"));
				PointF end = map(ox + s.Value("EndX"), oy + s.Value("EndY"));
				g.DrawLine(Pens.Black, begin, end);
				box = RectangleF.FromLTRB(Math.Min(begin.X, end.X), Math.Min(begin.Y, end.Y), Math.Max(begin.X, end.X), Math.Max(begin.Y, end.Y));
			}
			else
			{
				PointF topLeft = map(l, t), bottomRight = map(r, b);
				box = RectangleF.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
				if (s.shapes.list.Count == 0) g.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
			}
			if (!string.IsNullOrEmpty(s.text))
			{
				StringFormat centered = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
				g.DrawString(s.text, font, Brushes.Black, box.Width < 1 || box.Height < 1 ? RectangleF.Inflate(box, 40, 8) : box, centered);
			}
		}

		internal static stdole.IPictureDisp ToPicture(Bitmap picture)
		{
			return new stdole.StdPicture(picture);
		}
	}
}
