namespace TelveBex.CustomControls
{
    using System;
    using System.Drawing;

    using System.Windows.Forms;
    using System.Data;

    /// <summary>
    /// This is a Datagrid column style that can be used to provide a heirarchy to
    /// the data being shown in a datagrid column.
    /// </summary>
    public class DataGridTreeTextColumn : System.Windows.Forms.DataGridTextBoxColumn
    {
        protected const int YOFFSET = 1; //margin to the y position of the text
        protected const int XOFFSET = 2; //margin to the x position of the text
        protected const int INDENTOFFSET = 10; //pixels to indent by for each level

        protected bool _ShowHierarchical;
        protected string _MappingIndentColumn;

        /// <summary>
        /// Raised for each cell before it is painted; handlers may replace the text brush.
        /// </summary>
        public event BeforePaintHandler BeforePaint;

        /// <summary>
        /// Tells it to display with the indenting mechanism turned on
        /// </summary>
        public bool ShowHierarchical
        {
            get { return _ShowHierarchical; }
            set
            {
                _ShowHierarchical = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// indicate which column contains the indent level of each row
        /// </summary>
        public string MappingIndentColumn
        {
            get { return _MappingIndentColumn; }
            set
            {
                _MappingIndentColumn = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DataGridTreeTextColumn()
            : base()
        {
        }

        /// <summary>
        /// Figures out how far the text in the column needs to be indented based on the
        /// underlying DataView
        /// </summary>
        /// <param name="source">Data source of the column</param>
        /// <param name="rowIndex">Row to retrieve indent value from</param>
        /// <returns></returns>
        private int GetIndentLevel(CurrencyManager source, int rowIndex)
        {
            try
            {
                // With no indent column set, every row is drawn at level 0.
                if (_MappingIndentColumn == null || _MappingIndentColumn.Length == 0)
                {
                    return 0;
                }

                DataRowView rowView = source.List[rowIndex] as DataRowView;
                if (rowView != null)
                {
                    // Expects the indent column to hold a boxed int. Any other type, a DBNull
                    // value or a missing column throws, and the catch below returns level 0.
                    return (int)rowView[_MappingIndentColumn];
                }

                return 0;
            }
            catch
            {
                // Any failure while reading the level falls back to no indent, so painting never
                // throws here.
                return 0;
            }
        }

        /// <summary>
        /// Overridden method to draw the text in the datagridcolumn,
        /// indented by indentLevel * INDENTOFFSET.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="bounds"></param>
        /// <param name="source"></param>
        /// <param name="rowNum"></param>
        /// <param name="backBrush"></param>
        /// <param name="foreBrush"></param>
        /// <param name="alignToRight"></param>
        protected override void Paint(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, bool alignToRight)
        {
            string str = GetTextInternal(GetColumnValueAtRow(source, rowNum));

            if (BeforePaint != null)
            {
                BeforePaintArgs e = new BeforePaintArgs();
                e.ForeBrush = foreBrush;
                e.RowNum = rowNum;
                e.DataSource = source;
                e.Font = this.TextBox.Font;
                BeforePaint(this, e);
                foreBrush = e.ForeBrush;
            }

            //figures out how much to indent by
            int indentLevel = 0;
            // The indent level is read only when hierarchical display is on. Otherwise the text is
            // drawn flush at level 0.
            if (this._ShowHierarchical)
                indentLevel = GetIndentLevel(source, rowNum);

            //paints the area behind the text, then the text at the indent level
            PaintInternal(g, bounds, str, indentLevel, backBrush, foreBrush, alignToRight);
        }
        
        #region hidden utility methods
        protected internal string GetTextInternal(object val)
        {
            if (val == null || val == System.DBNull.Value)
                return this.NullText;
            return val.ToString();
        }
        protected void PaintInternal(System.Drawing.Graphics g,
        System.Drawing.Rectangle textBounds, string text,
        int indentLevel,
        System.Drawing.Brush backBrush,
        System.Drawing.Brush foreBrush,
        bool alignToRight)
        {
            Rectangle txt_Bounds = textBounds;
            StringFormat stringformat = new StringFormat();
            if (alignToRight)
            {
                stringformat.FormatFlags = stringformat.FormatFlags | StringFormatFlags.DirectionRightToLeft;
            }
            stringformat.Alignment = this.Alignment == HorizontalAlignment.Left ? StringAlignment.Near :
                this.Alignment == HorizontalAlignment.Right ? StringAlignment.Far : StringAlignment.Center;
            stringformat.FormatFlags = stringformat.FormatFlags | StringFormatFlags.NoWrap;
            //draw a rectangle over the previous text?
            g.FillRectangle(backBrush, txt_Bounds);

            // Indents by 10 pixels per level. Level 3 starts 30 pixels in and 2 pixels down, with
            // the height reduced by 2 pixels.
            txt_Bounds.Offset(indentLevel * INDENTOFFSET, YOFFSET * 2);
            txt_Bounds.Height -= YOFFSET * 2;
            g.DrawString(text, this.DataGridTableStyle.DataGrid.Font, foreBrush, txt_Bounds, stringformat);
            // The StringFormat is disposed after every paint to release its GDI+ handle.
            stringformat.Dispose();
        }
        #endregion
    }
}
