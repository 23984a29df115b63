using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace CPrintReportString
{
	// Page Orientation
	public enum PrintOrientation : int
	{

		Portrait = 0,
		Landscape = 1,

	}

	// Page Preview value
	public enum PrintPreview
	{
		Print = 0,
		Preview = 1,
	}

	// Bold or Italic setting on the title
	public enum TitleStyle
	{
		Default = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}

	// character print width
	public enum CharsPerLine
	{
		/// <summary>
		/// Values are ordinals, not character counts. CPL80 is 0.
		/// </summary>
		CPL80 = 0,		// 80  characters of page width
		CPL96 = 1,		// 96  characters of page width
		CPL120 = 2,		// 120 characters of a printed ouput width
		CPL160 = 3,		// 160 characters of a printed ouput width
	}

	// Margin Extender
	public enum MarginExtender
	{

		/// <summary>
		/// Values are ordinals, not lengths. OneInch is 5.
		/// </summary>
		None = 0,
		OneTenthInch = 1,
		OneQuarterInch = 2,
		OneHalfInch = 3,
		ThreeQuarterInch = 4,
		OneInch = 5,

	}

	/// <summary>
	/// Prints or previews a plain text report: a title, up to four subtitles, a header line, a
	/// sub heading and the report text in a fixed-width font, page by page.
	/// </summary>
	public class CPrintReportString
	{
		public int TitleFontSize = 12;
		public TitleStyle TitleFontStyle = TitleStyle.Default;
		public bool DrawBox = false;
		public MarginExtender LeftMarginExtender = MarginExtender.None;
		public MarginExtender RightMarginExtender = MarginExtender.None;
		public MarginExtender TopMarginExtender = MarginExtender.None;
		public MarginExtender BottomMarginExtender = MarginExtender.None;
		public string SubTitle2 = "";
		public string SubTitle3 = "";
		public string SubTitle4 = "";

		// Extra margin of each MarginExtender value, in hundredths of an inch
		private static readonly int[] MarginHundredths = { 0, 10, 25, 50, 75, 100 };
		// Characters across the page of each CharsPerLine value
		private static readonly int[] LineChars = { 80, 96, 120, 160 };

		private string[] _Lines;
		private int _NextLine;
		private int _PageNumber;
		private int _CharsPerLine;
		private string _Title;
		private string _SubTitle1;
		private string _Header;
		private string _SubHeader;

		public void PrintOrPreview(CharsPerLine charsPerLine, string printData, string title, string subTitle1,
			PrintPreview printOrPreview, PrintOrientation orientation, string header, string subHeader)
		{
			_Lines = (printData == null ? "" : printData).Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
			_CharsPerLine = LineChars[(int)charsPerLine];
			_Title = title;
			_SubTitle1 = subTitle1;
			_Header = header;
			_SubHeader = subHeader;

			using (PrintDocument document = new PrintDocument())
			{
				document.DocumentName = title;
				document.DefaultPageSettings.Landscape = (orientation == PrintOrientation.Landscape);
				Margins margins = document.DefaultPageSettings.Margins;
				margins.Left += MarginHundredths[(int)LeftMarginExtender];
				margins.Right += MarginHundredths[(int)RightMarginExtender];
				margins.Top += MarginHundredths[(int)TopMarginExtender];
				margins.Bottom += MarginHundredths[(int)BottomMarginExtender];
				document.BeginPrint += new PrintEventHandler(OnBeginPrint);
				document.PrintPage += new PrintPageEventHandler(OnPrintPage);

				if (printOrPreview == PrintPreview.Preview)
				{
					using (PrintPreviewDialog preview = new PrintPreviewDialog())
					{
						preview.Document = document;
						preview.ShowDialog();
					}
				}
				else
				{
					document.Print();
				}
			}
		}

		private void OnBeginPrint(object sender, PrintEventArgs e)
		{
			_NextLine = 0;
			_PageNumber = 0;
		}

		private void OnPrintPage(object sender, PrintPageEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle bounds = e.MarginBounds;
			_PageNumber++;

			// The body font is sized so that the chosen number of characters fills the width.
			float size = 10f;
			using (Font probe = new Font(FontFamily.GenericMonospace, size))
			{
				size = size * bounds.Width / g.MeasureString(new string('W', _CharsPerLine), probe).Width;
			}
			FontStyle titleStyle = (FontStyle)(int)TitleFontStyle;
			using (Font bodyFont = new Font(FontFamily.GenericMonospace, size))
			using (Font titleFont = new Font(FontFamily.GenericSansSerif, TitleFontSize, titleStyle))
			using (Font subTitleFont = new Font(FontFamily.GenericSansSerif, 10f))
			{
				float y = bounds.Top;
				float lineHeight = bodyFont.GetHeight(g);

				if (DrawBox)
				{
					g.DrawRectangle(Pens.Black, bounds);
				}

				g.DrawString(_Title, titleFont, Brushes.Black, bounds.Left, y);
				y += titleFont.GetHeight(g);
				foreach (string subTitle in new string[] { _SubTitle1, SubTitle2, SubTitle3, SubTitle4 })
				{
					if (subTitle != null && subTitle.Length > 0)
					{
						g.DrawString(subTitle, subTitleFont, Brushes.Black, bounds.Left, y);
						y += subTitleFont.GetHeight(g);
					}
				}
				y += lineHeight;
				foreach (string heading in new string[] { _Header, _SubHeader })
				{
					if (heading != null && heading.Length > 0)
					{
						g.DrawString(heading, bodyFont, Brushes.Black, bounds.Left, y);
						y += lineHeight;
					}
				}
				g.DrawLine(Pens.Black, bounds.Left, y, bounds.Right, y);
				y += lineHeight / 2;

				// The last line of the page is kept for the page number.
				float bottom = bounds.Bottom - lineHeight * 2;
				do
				{
					g.DrawString(_Lines[_NextLine].TrimEnd('\r'), bodyFont, Brushes.Black, bounds.Left, y);
					y += lineHeight;
					_NextLine++;
				}
				while (_NextLine < _Lines.Length && y + lineHeight <= bottom);

				g.DrawString("Page " + _PageNumber.ToString(), bodyFont, Brushes.Black, bounds.Left, bounds.Bottom - lineHeight);
			}

			e.HasMorePages = (_NextLine < _Lines.Length);
		}
	}
}
