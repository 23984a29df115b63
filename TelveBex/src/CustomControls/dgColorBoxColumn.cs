/*
 * Draws a read-only colour swatch column: each cell is filled with the colour stored as an ARGB
 * integer in the bound field, or with the row background when the value is null or not negative.
 * Editing is disabled by empty Abort and Edit overrides, and Commit reports success without
 * writing anything.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TelveBex.CustomControls
{
	/// <summary>
	/// Summary description for dgColorBoxColumn.
	/// </summary>
	public class dgColorBoxColumn : DataGridColumnStyle
	{

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			// The four-argument overload forwards with alignToRight false, since a rectangle fill
			// does not depend on alignment.
			Paint(g, bounds, source, rowNum, false);
		}

		protected override void Paint(Graphics g, 
			Rectangle bounds, CurrencyManager source, int rowNum, 
			bool alignToRight)
		{
			try
			{
				SolidBrush br = new SolidBrush((rowNum % 2) == 0 ? this.DataGridTableStyle.BackColor : this.DataGridTableStyle.AlternatingBackColor);
				bool drawWhite = false;
				object myValue = this.GetColumnValueAtRow(source, rowNum);
				if (myValue != null && myValue != System.DBNull.Value)
				{
					int col = (int)myValue;
					// Only negative values are treated as colours, that is, those with the alpha
					// byte's top bit set; -65536 is 0xFFFF0000, opaque red.
					if (col < 0)
					{
						br = new SolidBrush(Color.FromArgb(col));
					} 
					else 
					{
						drawWhite = true;
					}
				}
				else
				{
					drawWhite = true;
				}
				if (drawWhite)
				{
					DataGrid grid = this.DataGridTableStyle.DataGrid;
					// A cell with no colour shows the selection colour only when its row is both
					// current and selected.
					if (rowNum == grid.CurrentRowIndex && grid.IsSelected(rowNum)) 
					{
						br = new SolidBrush(this.DataGridTableStyle.SelectionBackColor);
					}
				}
				g.FillRectangle(br, bounds);
			}
			catch(Utility.VelteviaException ex ) 
			{
				ex.TraceError();
				throw ex ;
			}
			catch(Exception e)
			{
				Utility.VelteviaException ex = new Utility.VelteviaException(e);
				ex.ProcessError();
				throw ex ;
			}
		}

		#region DataGridTextBoxColumn Overrides
		//empty
		protected override void Abort(int rowNum)
		{
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			return true;
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
		}
		protected override int GetMinimumHeight()
		{
			return 1;
		}

		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return 8;
		}

		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size(8, 8);

		}
		#endregion DataGridTextBoxColumn Overrides
	}

}
