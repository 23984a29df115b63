/*
 * Draws a boolean column as a static picture rather than a clickable checkbox: true cells get a
 * check image loaded once from an embedded resource and centred in the cell, while false and
 * DBNull cells get only the background. The image is cached in a static field shared by all
 * instances of the column.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TelveBex.CustomControls
{
	/// <summary>
	/// Summary description for dgDisabledBoolColumn.
	/// </summary>
	public class dgDisabledBoolColumn : DataGridBoolColumn
	{
        private static Image _CheckImage;

		/// <summary>
		/// Loads lazily on first access; if loading fails the error is traced and the field stays
		/// null, so the next access tries again and painting simply skips the image.
		/// </summary>
		protected static Image CheckImage
		{
			get
			{
				if (_CheckImage == null)
				{
                    System.IO.Stream s=null;
					try
					{
						Type me = typeof(dgDisabledBoolColumn);
						s = me.Assembly.GetManifestResourceStream(
							"TelveBex.Resources.checkedBC.gif");
						if (s != null)
						{
							using (Image img = Image.FromStream(s))
							{
								// Copying into a new Bitmap lets the stream be closed, since an
								// image made by Image.FromStream needs its stream kept open.
								_CheckImage = new Bitmap(img);
							}
							s.Close();
						}
					}
					catch (Exception e)
					{
                        Utility.VelteviaException ex = new Utility.VelteviaException(e);
                        ex.TraceError(); 
                        _CheckImage = null;
					}
                    finally
                    {
                        if (s != null)
                            s.Close();
                    }
				}
				return _CheckImage;
			}
		}

		private Rectangle GetCheckBoxBounds(Rectangle bounds, bool alignToRight)
		{
            try
            {
                // Falls back to a 12 by 12 box when the image is missing.
                int w = 12;
                int h = 12;
                if (CheckImage != null)
                {
                    w = CheckImage.Width;
                    h = CheckImage.Height;
                }
                if (alignToRight)
                {
                    return new Rectangle(bounds.X + (bounds.Width - w) / 2, bounds.Y + (bounds.Height - h) / 2, bounds.Width < w ? bounds.Width : w, h);
                }
                else
                {
                    // Centres the box, keeping X and Y at least 0 and the width at most the cell
                    // width: for X=10, Width=40 and a 12-pixel image, X is 10+(40-12)/2=24.
                    return new Rectangle(Math.Max(0, bounds.X + (bounds.Width - w) / 2), Math.Max(0, bounds.Y + (bounds.Height - h) / 2), bounds.Width < w ? bounds.Width : w, h);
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

		protected override void Paint(Graphics g,Rectangle bounds,
			CurrencyManager source, int rowNum, Brush backBrush, 
			Brush foreBrush, bool alignToRight)
		{
			try
			{
				bool currentValue = false;
				object myValue = this.GetColumnValueAtRow(source, rowNum);
				if (!Convert.IsDBNull(myValue))
				{
					if ((bool)myValue)
					{
						currentValue = true;
					}
				}
				Rectangle CheckBoxBounds = this.GetCheckBoxBounds(bounds, alignToRight);
                g.FillRectangle(backBrush, bounds);
				if (currentValue && CheckImage!=null)
				{
					g.DrawImage(CheckImage, CheckBoxBounds);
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
