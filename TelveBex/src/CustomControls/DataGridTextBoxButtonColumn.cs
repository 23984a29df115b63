/*
 * A DataGrid text-box column that puts a small "..." button at the right edge of the cell being
 * edited. Edit narrows the text box to make room, places and shows the button, and stores the row
 * number and CurrencyManager so a subclass's Click handler can read that row. SetDataGridInColumn
 * moves the button into the grid's controls, and Commit and HideEditBox hide it again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelveBex.CustomControls
{
	/// <summary>
	/// Se puede setear comportamientos de edicion de la grilla de acuerdo con el tipo de datos que aplica a esa columna.
	/// </summary>
	public class DataGridTextBoxButtonColumn : DataGridTextBoxColumn
	{
		/// <summary>
		/// Protected so subclasses can attach Click handlers; it stays hidden until Edit shows it.
		/// </summary>
		protected Button _button;
		private int wButton;

		/// <summary>
		/// Set on each Edit call, so these describe the last cell edited; _source stays null before
		/// the first edit.
		/// </summary>
		protected int _rowNum;
		protected CurrencyManager _source;

		//---------

		public Button Button
		{
			get
			{
				return this._button;
			}
		}

		public DataGridTextBoxButtonColumn()
		{
			this._button				= new Button();
			this._button.BackColor		= SystemColors.Control;
			this.wButton				= 20;
			this._button.Visible		= false;
			this._button.Text			= "...";
			this._button.Size			= new Size(this.wButton, 12);
		}

		protected void HideEditBox()
		{
			try
			{
				// Focus is read before hiding so the grid takes focus back only if the editor held
				// it.
				bool hasFocus = TextBox.Focused || this._button.Focused;
				TextBox.Visible = false;
				this._button.Visible = false;

                if (hasFocus && base.DataGridTableStyle != null && base.DataGridTableStyle.DataGrid != null &&
					base.DataGridTableStyle.DataGrid.CanFocus)
					base.DataGridTableStyle.DataGrid.Focus();
			}
			catch(Utility.VelteviaException bizEx)
			{
				bizEx.TraceError();
			}
			catch (Exception ex)
			{				
				Utility.VelteviaException bizEx = new Utility.VelteviaException(ex);
				bizEx.ProcessError();				
			}
		}

		protected override void SetDataGridInColumn(System.Windows.Forms.DataGrid value)
		{
			try
			{
				base.SetDataGridInColumn(value);

                // Removing the button from its old parent first keeps it in at most one grid's
                // controls, including when the column is detached with a null grid.
                if (this._button.Parent != null)
					this._button.Parent.Controls.Remove( this._button );

                if (value != null)
					value.Controls.Add(this._button);
			}
			catch(Utility.VelteviaException bizEx)
			{
				bizEx.TraceError();
			}
			catch (Exception ex)
			{				
				Utility.VelteviaException bizEx = new Utility.VelteviaException(ex);
				bizEx.ProcessError();				
			}
		}

		protected override void Edit(System.Windows.Forms.CurrencyManager source, int rowNum, 
			System.Drawing.Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			this._button.Enabled = !this.ReadOnly && !this.DataGridTableStyle.ReadOnly;

			Rectangle rectEditButton = Rectangle.Empty;
			this._rowNum = rowNum;
			this._source = source;
			try
			{
				if (cellIsVisible)
				{
					// Botón Edit.
					rectEditButton.X = bounds.Left + bounds.Width - wButton;
					rectEditButton.Y = bounds.Top;
					rectEditButton.Width = wButton;
					rectEditButton.Height = bounds.Height;

					//EL TAMAÑO DE LA CELDA DEL TEXTO
					bounds.Width += -wButton - 1;

					this._button.Visible = true;
					base.DataGridTableStyle.DataGrid.Invalidate(rectEditButton);
				}
				else
					this._button.Visible = false;

				// A cell that is not visible leaves the button with empty bounds.
				this._button.Bounds = rectEditButton;

				base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			}
			catch(Utility.VelteviaException bizEx)
			{
				bizEx.TraceError();
			}
			catch (Exception ex)
			{				
				Utility.VelteviaException bizEx = new Utility.VelteviaException(ex);
				bizEx.ProcessError();				
			}

		}

		protected override bool Commit(System.Windows.Forms.CurrencyManager dataSource, int rowNum)
		{
			this._button.Visible = false;

			return base.Commit (dataSource, rowNum);
		}
	}
}
