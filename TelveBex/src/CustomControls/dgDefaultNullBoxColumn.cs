/*
 * Text column that shows a cell as empty when its value equals DefaultValue, by returning DBNull
 * from GetColumnValueAtRow in place of that value.
 */
using System;
using System.Windows.Forms;

namespace TelveBex.CustomControls
{
	/// <summary>
	/// Summary description for dgDefaultNullBoxColumn.
	/// </summary>
	public class dgDefaultNullBoxColumn : DataGridTextBoxColumn
	{

		private object _DefaultValue;

		protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
		{
			try
			{
				object value = base.GetColumnValueAtRow(source, rowNum);
				if (value != null && value != System.DBNull.Value)
				{
					// Equals compares boxed types too: with DefaultValue set to int 0, an int 0
					// becomes DBNull but a decimal 0 is still shown.
					if (value.Equals(DefaultValue))
					{
						return System.DBNull.Value;
					}
				}
				return value;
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

		public object DefaultValue
		{
			get { return this._DefaultValue; }
			set { this._DefaultValue = value; }
		}

	}

}
