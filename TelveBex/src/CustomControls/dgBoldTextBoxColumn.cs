/*
 * Paints a text column whose font and text brush can be changed per row by BeforePaint handlers.
 * Paint asks OnBeforePaint for the settings, then either lets the base class draw the cell being
 * edited or fills the row background itself and draws the value's text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TelveBex.CustomControls
{
	/// <summary>
	/// Summary description for dgBoldTextBoxColumn.
	/// </summary>
	public class dgBoldTextBoxColumn : DataGridTextBoxColumn
	{
		public event BeforePaintHandler BeforePaint;

		/// <summary>
		/// Raises BeforePaint only when a handler is attached; the ref parameters carry back
		/// whatever Font and ForeBrush the handlers left in the args, otherwise the caller's values
		/// stay unchanged.
		/// </summary>
		protected void OnBeforePaint(int rowNum, CurrencyManager source, 
			ref Font font, ref Brush foreBrush)
		{
			if (BeforePaint != null) 
			{
				BeforePaintArgs e = new BeforePaintArgs();
				e.ForeBrush = foreBrush;
				e.RowNum = rowNum;
				e.DataSource = source;
				e.Font = font;
				BeforePaint(this, e);
				font = e.Font;
				foreBrush = e.ForeBrush;
			}
		}

		protected override void Paint(Graphics g, Rectangle bounds, 
			CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, 
			bool alignToRight)
		{
			try
            {
                Font cellFont = TextBox.Font;
				OnBeforePaint(rowNum, source, ref cellFont, ref foreBrush);

				DataGrid grid = this.DataGridTableStyle.DataGrid;
				// Only the current row while its text box has focus uses base painting; every
				// other row takes the manual path below.
				if (TextBox.Focused && grid.CurrentRowIndex == rowNum)
				{
					base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
				}
				else
				{
					Brush cellBrush = SystemBrushes.Control;
					if (this.DataGridTableStyle.DataGrid.IsSelected(rowNum))
					{
						cellBrush = new SolidBrush(this.DataGridTableStyle.SelectionBackColor);
					}
					else
					{
						// Unselected rows alternate by index: row 4 gets BackColor, row 5
						// AlternatingBackColor.
						cellBrush = new SolidBrush((rowNum % 2) == 0 ?
							this.DataGridTableStyle.BackColor :
							this.DataGridTableStyle.AlternatingBackColor);
					}
					g.FillRectangle(cellBrush, bounds);
					object myValue = this.GetColumnValueAtRow(source, rowNum);
					if (myValue != null && myValue != System.DBNull.Value)
					{
						// Any value type is converted to its text form for drawing.
						string strVal = myValue.ToString();
						g.DrawString(myValue.ToString(), cellFont, foreBrush, bounds.Location);
					}
				}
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
	}
}
