using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace TelveBex.AttributesUI
{
	/// <summary>
	/// Maneja las columnas de la grilla de Atributos, donde se cargan los valores de los mismos.
	/// Los valores pueden ser de tipo "varchar" o de tipo fecha, ya que los demas tipos de atributos
	/// son manejados por el Editor de Properties Jerarquicas y Atributos.
	/// </summary>
	public class DataGridAttributeValueColumn : TelveBex.CustomControls.DataGridTextBoxButtonColumn
	{
		private TelveBex.Engine.Context.VendorContext	vendContext						= new TelveBex.Engine.Context.VendorContext();

		private string				_mappingNameTypeId					= string.Empty;
		private string				_mappingNameMin						= string.Empty;
		private string				_mappingNameMax						= string.Empty;

		private frmEditAttributeValue _frmEditString = null;
		private frmEditAttributeCalendarValue _frmEditCalendar = null;

		public DataGridAttributeValueColumn():base()
		{
			this._button.Click += new EventHandler(_button_Click);
		}

		/// <summary>
		/// Nombre del Mapping asociado a la columna del tipo del atributo
		/// </summary>
		public string	MappingNameTypeId
		{
			get { return _mappingNameTypeId;}
			set { _mappingNameTypeId = value;}
		}

		public string	MappingNameMin
		{
			get { return _mappingNameMin;}
			set { _mappingNameMin = value;}
		}

		public string	MappingNameMax
		{
			get { return _mappingNameMax;}
			set { _mappingNameMax = value;}
		}
		
		private void _button_Click(object sender, System.EventArgs e)
		{
			// All three mapping names must be set; if any is empty the click does nothing.
			if( _mappingNameTypeId.Length   == 0 || _mappingNameMin.Length == 0 ||
				_mappingNameMax.Length == 0)
				return;

			try
			{
				// Recojo los valores segun corresponda
				DataRowView	drv	= this._source.List[this._rowNum] as DataRowView;
				// The values come from the bound row saved in Edit, while the current value comes
				// from the text box, which may still hold text not yet committed.
				string attrType = drv[this._mappingNameTypeId].ToString();
				string minVal	= drv[this._mappingNameMin].ToString();
				string maxVal	= drv[this._mappingNameMax].ToString();

				switch(attrType)
				{
					case "string":
						if (this._frmEditString == null)
							this._frmEditString = new frmEditAttributeValue();
						
						try
						{
							// En el string no tengo en cuenta el valor minimo porque no lo usa
							this._frmEditString.AttrValue = base.TextBox.Text;
						}
						catch
						{
							this._frmEditString.AttrValue = string.Empty;
						}

						// An empty maximum means no limit, given as int.MaxValue.
						this._frmEditString.MinLength = 0; // Siempre 0 para que coincida con el formato del XML (PROCESS Y data Fields)
						if ( maxVal.Length > 0)
							this._frmEditString.MaxLength = Utility.Utilities.ParseIntFromXMLStoreFormat( maxVal );
						else
							this._frmEditString.MaxLength = int.MaxValue; // Esta es la forma de decir que no hay maximo...

						if (this._frmEditString.ShowDialog() == DialogResult.OK)
						{
							base.TextBox.Text = this._frmEditString.AttrValue;
							base.TextBox.Focus();
							//This is done because if the object is on 'Navigate' mode, the selected text is not shown.
							((DataGridTextBox)base.TextBox).IsInEditOrNavigateMode = false;
						}
						break;
				    
					case "calendar":
						if (this._frmEditCalendar == null)
							this._frmEditCalendar = new frmEditAttributeCalendarValue();

						// minimig = Now - 100 years
						// maxima = Now + 100 years
						this._frmEditCalendar.MaxValue = System.DateTime.Now.AddYears( 100 );
						// Defaults give a range of 100 years on each side of now; stored minimum
						// and maximum values replace either bound.
						this._frmEditCalendar.MinValue = System.DateTime.Now.AddYears( - 100 );

						// Si esta el tag para el valor minimo, lo uso como limite inferior del rango
						if( minVal.Length > 0 )
							this._frmEditCalendar.MinValue = Utility.Utilities.ParseDateTimeFromXMLStoreFormat( minVal );

						// Si esta el tag para el valor maximo, busco el valor mayor en el rango
						if( maxVal.Length > 0 )
							this._frmEditCalendar.MaxValue = Utility.Utilities.ParseDateTimeFromXMLStoreFormat( maxVal );

						// Leo el valor de la celda, y me fijo si esta en el rango...
						string fieldUserValue	= base.TextBox.Text;
						// An empty cell leaves the dialog's previous AttrValue unchanged.
						if( fieldUserValue.Length > 0 )
						{
							DateTime fieldValue = _frmEditCalendar.MinValue;
							try
							{
								fieldValue = Utility.DateTimeWrapper.ParseDateFromUser( fieldUserValue );
								this._frmEditCalendar.AttrValue = fieldValue;
							}
							catch
							{ // Se le dieron un valor incorrecto...
								// Only text that cannot be parsed resets the dialog to the range
								// minimum.
								this._frmEditCalendar.AttrValue = this._frmEditCalendar.MinValue;
							}
						}

						// Pase como dueño de este dialogo el control grilla, porque si se pasa el
						// boton, el form aparece y desaparece de golpe
						if (this._frmEditCalendar.ShowDialog(this.DataGridTableStyle.DataGrid.Parent)
							== DialogResult.OK)
						{
							//Format to user string date
							DateTime	date		= this._frmEditCalendar.AttrValue;
							// Written back in user date format, the same format ParseDateFromUser
							// reads.
							string		strDate		= Utility.DateTimeWrapper.DateTimeToUserString( date );
							base.TextBox.Text		= strDate;
							base.TextBox.Focus();
							//This is done because if the object is on 'Navigate' mode, the selected text is not shown.
							((DataGridTextBox)base.TextBox).IsInEditOrNavigateMode = false;
						}
						break;
				}
			}
			catch(TelveBex.Utility.VelteviaException bizEx)
			{
				bizEx.TraceError();
			}
			catch (Exception ex)
			{				
				TelveBex.Utility.VelteviaException bizEx = new TelveBex.Utility.VelteviaException(ex);
				bizEx.ProcessError();				
			}
		}
	}
}
