/*
 * Text column whose stored text is converted to a typed value per row, using a type name read from
 * another column of the same row. GetColumnValueAtRow fetches the stored text, looks up the row's
 * type through TypeColumnName and hands both to GetValueFromStoreFormat, which picks the matching
 * parser.
 */
using System;
using System.Windows.Forms;

namespace TelveBex.CustomControls
{
	/// <summary>
	/// Summary description for dgMultiTypeBoxColumn.
	/// </summary>
	public class dgMultiTypeBoxColumn : DataGridTextBoxColumn
	{
		private string _TypeColumnName = string.Empty;

		public string TypeColumnName
		{
			get { return this._TypeColumnName; }
			set { this._TypeColumnName = value; }
		}
        
		protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum) 
		{
			try
			{
				object valstore = base.GetColumnValueAtRow(source, rowNum);

				if (valstore == null || valstore == System.DBNull.Value) 
					return valstore;
				// The cast needs each bound list item to be a DataRowView; null and DBNull stored
				// values are returned before any conversion.
				return GetValueFromStoreFormat(
					((System.Data.DataRowView)source.List[rowNum])[this._TypeColumnName].ToString(),
					valstore.ToString());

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

		private object GetValueFromStoreFormat(string type, string valstore)
		{
			try
			{
				// An empty stored string reads as DBNull for every type, even string.
				if (valstore.Length == 0) return System.DBNull.Value;

				switch (type)
				{
					case "string":
						return valstore;
					case "number":
						return Utility.Utilities.ParseDecimalFromXMLStoreFormat(valstore);
					case "calendar":
						return Utility.Utilities.ParseDateTimeFromXMLStoreFormat(valstore);
					case "boolean":
						return Utility.Utilities.ParseBoolFromXMLStoreFormat(valstore);
					case "integer":
						return Utility.Utilities.ParseIntFromXMLStoreFormat(valstore);
					case "float":
						return Utility.Utilities.ParseFloatFromXMLStoreFormat(valstore);
					// percent is parsed the same way as number; any unlisted type name throws, and
					// that exception is wrapped by the handler below.
					case "percent":
                        return Utility.Utilities.ParseDecimalFromXMLStoreFormat(valstore);
					default:
						throw new System.Exception("Unsupported type");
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
