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
}
