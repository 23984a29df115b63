/*
 * Carries per-row paint settings to BeforePaint handlers; dgBoldTextBoxColumn fills all four
 * properties before raising the event and reads Font and ForeBrush back afterwards, so handlers
 * change a cell's look by setting them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TelveBex.CustomControls
{
	/// <summary>
	/// Summary description for BeforePaintArgs.
	/// </summary>
	public class BeforePaintArgs : EventArgs
	{
		private Brush _ForeBrush;
		private int _RowNum;
		private Font _Font;
		private CurrencyManager _DataSource;

		public Brush ForeBrush
		{
			get { return this._ForeBrush; }
			set { this._ForeBrush = value; }
		}

		public int RowNum
		{
			get { return this._RowNum; }
			set { this._RowNum = value; }
		}

		public Font Font
		{
			get { return this._Font; }
			set { this._Font = value; }
		}

		public CurrencyManager DataSource
		{
			get { return this._DataSource; }
			set { this._DataSource = value; }
		}
	}
}
