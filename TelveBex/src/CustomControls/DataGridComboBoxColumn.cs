namespace TelveBex.CustomControls
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using TelveBex.Utility;

    /// <summary>
    /// Grid column style that shows one hidden ComboBox over the current cell while editing. When
    /// painting, it maps stored ValueMember values to DisplayMember text.
    /// </summary>
    public class DataGridComboBoxColumn : DataGridColumnStyle
    {
        private CurrencyManager _source;
        private int _rowNum;
        private int _colNum;
        private string _oldText;
        private ComboBox _comboBox;
        private int _widthMargin;
        private int _heightMargin;
        private bool _isEditing;
        /// <summary>
        /// Set when an edit session starts in Edit and cleared by EnterNullValue. It gates the
        /// combo events so that text changes made before the session starts do not mark the cell as
        /// edited.
        /// </summary>
        bool IsInEditOrNavigateMode;
        /// <summary>
        /// Starts from the system brushes. DetectBrushChanges replaces them with new brushes when
        /// the table style colours differ.
        /// </summary>
        private SolidBrush _backBrush = (SolidBrush)SystemBrushes.Window;
        private SolidBrush _foreBrush = (SolidBrush)SystemBrushes.WindowText;

        #region Constructor
        public DataGridComboBoxColumn() : base()
        {
            _comboBox = new ComboBox();
            _comboBox.Visible = false;
            _comboBox.SelectionChangeCommitted += new System.EventHandler(_comboBox_SelectionChangeCommitted);
            _comboBox.TextChanged += new System.EventHandler(_comboBox_TextChanged);
            IsInEditOrNavigateMode = false;
            _widthMargin = 2;
            _heightMargin = 1;
            _oldText = string.Empty;
        }
        #endregion

        #region Properties
        /// <summary>Gets the <see cref="ComboBox"/> that is used to display data within the column.</summary>
        /// <value>A reference to the <see cref="ComboBox"/> that is used to display data within the column. The default is a null reference (<b>Nothing</b> in Visual Basic).</value>
        /// <remarks>The <see cref="ComboBox"/> control is a generic ComboBox control. When the <see cref="DataGridComboBoxColumn"/> is created, it is automatically added to the <see cref="Controls"/> collection of the <see cref="DataGrid"/> with the Visible property set to false. This enables you to add an event handler to the <see cref="ComboBox"/>, such as a SelectedIndexChanged event handler, that performs a specified task when the <see cref="ComboBox"/> opens and closes.</remarks>
        [Browsable(false)]
        public virtual ComboBox ComboBox
        {
            get { return _comboBox; }
        }

        /// <summary>Gets or sets a value that specifies whether the combo box is simple, drop down, or drop-down list style.</summary>
        /// <value>One of the <see cref="ComboBoxStyle"/> values. The default is DropDown.</value>
        /// <exception cref="System.ComponentModel.InvalidEnumArgumentException">The assigned value is not one of the <see cref="ComboBoxStyle"/> values.</exception>
        [DefaultValue(ComboBoxStyle.DropDown),
        Category("ComboBox"),
        Description("Controls the appearance and functionality of the combo box"),
        RefreshProperties(RefreshProperties.Repaint)]
        public ComboBoxStyle DropDownStyle
        {
            get
            {
                return _comboBox.DropDownStyle;
            }
            set
            {
                _comboBox.DropDownStyle = value;
            }
        }

        /// <summary>Gets or sets the foreground color of the control.</summary>
        /// <value>A <see cref="Color"/> that represents the foreground color of the control. The default is the value of the <see cref="Control.DefaultForeColor"/> property.</value>
        /// <exception cref="ArgumentException">The value assigned is empty. </exception>
        [Category("ComboBox"),
        Description("The foreground color used to display text on the control")]
        public Color ForeColor
        {
            get
            {
                return _comboBox.ForeColor;
            }
            set
            {
                _comboBox.ForeColor = value;
            }
        }

        /// <summary>Gets or sets the background color for the control.</summary>
        /// <value>A <see cref="Color"/> that represents the background color of the control. The default is the value of the <see cref="Control.DefaultBackColor"/> property.</value>
        [Category("ComboBox"),
        Description("The background color used to display the face of the control")]
        public Color BackColor
        {
            get
            {
                return _comboBox.BackColor;
            }
            set
            {
                _comboBox.BackColor = value;
            }
        }

        /// <summary>Gets or sets the width of the drop-down list in the combo box.</summary>
        /// <value>The width of the drop-down list. The default is -1. Setting the property to 1 or any positive value sets the width of the drop-down list.</value>
        [DefaultValue(100),
        Category("ComboBox"),
        Description("Gets or sets the width of the of the drop-down portion of a combo box")]
        public int DropDownWidth
        {
            get
            {
                return _comboBox.DropDownWidth;
            }
            set
            {
                _comboBox.DropDownWidth = value;
            }
        }

        /// <summary>Gets or sets the width of the column.</summary>
        /// <value>The width of the column in pixels. The default is 75.</value>
        [DefaultValue(100),
        Category("Layout"),
        Localizable(true)]
        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

        /// <summary>Gets or sets the maximum number of items to be shown in the drop-down portion of the <see cref="ComboBox"/> associated with the column. The <see cref="ComboBox"/> control uses this property to size the height of the drop-down portion of the control.</summary>
        /// <value>The maximum number of items to be shown in the drop-down portion of the <see cref="ComboBox"/> associated with the column. The default is 8.</value>
        /// <remarks>If the number of items exceeds the <see cref="MaxDropDownItems"/> value, scroll bars will appear in the drop-down portions, which enable you to access any of the items. This property has no effect if the <see cref="DrawMode"/> is set to <see cref="DrawMode.Normal"/>.</remarks>
        [DefaultValue(8),
        Category("ComboBox"),
        Description("The maximum number of entries to display in the drop down list")]
        public int MaxDropDownItems
        {
            get
            {
                return _comboBox.MaxDropDownItems;
            }
            set
            {
                _comboBox.MaxDropDownItems = value;
            }
        }

        /// <summary>Gets or sets the maximum number of characters the user can type or paste into the <see cref="ComboBox"/> control.</summary>
        /// <value>The maximum number of characters the user can type or paste into the control. The default is 0.</value>
        /// <remarks>If the <see cref="MaxLength"/> property is set to <c>0</c>, the number of characters is not specified. In that case the maximum size of the list portion of the control is set by the system.</remarks>
        [DefaultValue(0),
        Category("ComboBox"),
        Description("Specifies the maximum number of characters that can be entered into the combo box")]
        public int MaxLength
        {
            get
            {
                return _comboBox.MaxLength;
            }
            set
            {
                _comboBox.MaxLength = value;
            }
        }

        /// <summary>Gets or sets the shortcut menu associated with the control.</summary>
        /// <value>The <see cref="ContextMenu"/> associated with the control. The default is a null reference (<b>Nothing</b> in Visual Basic).</value>        
        [DefaultValue(null),
        Category("ComboBox"),
        Description("Gets or sets the shortcut menu associated with the combo box")]
        public ContextMenu ContextMenu
        {
            get
            {
                return _comboBox.ContextMenu;
            }
            set
            {
                _comboBox.ContextMenu = value;
            }
        }

        /// <summary>Gets or sets a value specifying the source of data items for the column.</summary>
        /// <value>The data source for the column or <see cref="TelveBex.Utility.Strings.EmptyString"/> if there is no data source. The default is <see cref="TelveBex.Utility.Strings.EmptyString"/>.</value>
        [DefaultValue(null),
        Category("ComboBoxData"),
        Description("Indicates the list that this control will use to get it's items"),
        RefreshProperties(RefreshProperties.Repaint),
        TypeConverter("System.Windows.Forms.Design.DataSourceConverter, System.Design")]
        public object DataSource
        {
            get
            {
                return _comboBox.DataSource;
            }
            set
            {
                _comboBox.DataSource = value;
            }
        }

        /// <summary>Gets or sets the property for the column to display.</summary>
        /// <value>The property for the column to display. The default is <see cref="TelveBex.Utility.Strings.EmptyString"/>.</value>
        [DefaultValue(""),
        Category("ComboBoxData"),
        Description("Indicates the property to display for the items in the control"),
        Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design")]
        public string DisplayMember
        {
            get
            {
                return _comboBox.DisplayMember;
            }
            set
            {
                _comboBox.DisplayMember = value;
            }
        }

        /// <summary>
        /// The ValueMember property of the DataGridComboBoxColumn determines the column 
        /// in the associated data table from which the value of the column will be taken.
        /// </summary>
        [DefaultValue(""),
        Category("ComboBoxData"),
        Description("Indicates the property to use as the actual value for the items in the control"),
        Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]    
        public string ValueMember
        {
            get
            {
                return _comboBox.ValueMember;
            }
            set
            {
                _comboBox.ValueMember = value;
            }
        }
        #endregion

        #region Local Methods
        /// <summary>Hides the <see cref="ComboBox"/> that is tied to this column.</summary>
        protected virtual void HideEditBox()
        {
            if (_comboBox.Focused &&
                (this.DataGridTableStyle != null) &&
                (this.DataGridTableStyle.DataGrid != null) &&
                (this.DataGridTableStyle.DataGrid.CanFocus))
            {
                DataGridTableStyle.DataGrid.Focus();
            }
            _comboBox.Visible = false;
        }

        /// <summary>Ends the current editing session.</summary>
        protected virtual void EndEdit()
        {
            // Takes out the Scroll handler that Edit adds each time the cell is shown, so a later
            // edit does not leave handlers stacked up.
            DataGridTableStyle.DataGrid.Scroll -= new EventHandler(DataGrid_Scroll);
            // Leaves the column in edit/navigate mode so EnterNullValue and the combo events still
            // apply to the next cell.
            IsInEditOrNavigateMode = true;

            Invalidate();
            DataGridTableStyle.DataGrid.Invalidate();
            if (_source != null)
            {
                // Refresh makes the bound list report the committed value, so the grid repaints
                // with it.
                _source.Refresh();
            }
        }

        /// <summary>Gets the text to be drawn if the value of the column is retrieved.</summary>
        /// <returns>The string to be drawn if the value of the column is retrieved. The default is an empty string ("").</returns>
        protected virtual string GetDisplayText()
        {
            // Reads the row saved by the last Edit call, not a row passed in by the caller.
            object o = this.GetColumnValueAtRow(_source, _rowNum);
            if (o == null)
            {
                // A null value is treated as DBNull so that it takes the NullText branch below.
                o = DBNull.Value;
            }
            return GetDisplayText(o);
        }

        /// <summary>Gets the text to be drawn from a value.</summary>
        /// <param name="value">An object to be used as a value.</param>
        /// <returns>The string representation of the value parameter. If the value parameter is null, the <see cref="TelveBex.Utility.Strings.EmptyString"/> value is returned.</returns>
        protected virtual string GetDisplayText(
            object value)
        {
            string valueMemberName = _comboBox.ValueMember;
            object str = this.NullText;

            if (value == null
                || value == DBNull.Value)
            {
                str = this.NullText;
            }
            else
            {
                // When no ValueMember is set, no lookup is done and the raw value is shown as it
                // is.
                if (valueMemberName.Length <= 0)
                {
                    return value.ToString();
                }

                try
                {
                    // Assumes the combo's DataSource resolves to a DataView through the grid's
                    // BindingContext. A null cm or dataView throws and ends up in the Exception
                    // branch, leaving str as NullText.
                    CurrencyManager cm = this.DataGridTableStyle.DataGrid.BindingContext[_comboBox.DataSource] as CurrencyManager;

                    DataView dataView = cm.List as DataView;
                    bool found = false;
                    for (int i = 0; i < dataView.Count; i++)
                    {
                        // Does a linear scan of the lookup list. The first row whose ValueMember
                        // equals the value supplies the display text.
                        if ((value == null && dataView[i][_comboBox.ValueMember] == null)
                            || value.Equals(dataView[i][_comboBox.ValueMember]))
                        {
                            str = dataView[i][_comboBox.DisplayMember];
                            found = true;
                            break;
                        }
                    }

                    // A value that is not in the list is shown as typed, except in DropDownList
                    // style. In that style only listed items are valid, so NullText is shown
                    // instead.
                    if (!found && this.ComboBox.DropDownStyle != ComboBoxStyle.DropDownList)
                    {
                        str = value;
                    }
                }
                catch (VelteviaException error)
                {
                    error.TraceError();
                }
                catch (Exception ex)
                {
                    VelteviaException error = new VelteviaException(ex);
                    error.ProcessError();
                }
            }
            // str is never null here, because it starts as NullText and is only replaced by a
            // found or raw value.
            return str.ToString();
        }

        /// <summary>Draws the <see cref="ComboBox"/> with the current text to the specified Graphics with the specified bounds.</summary>
        /// <param name="g">A <see cref="Graphics"/> object with which to draw on the control.</param>
        /// <param name="bounds">A <see cref="Rectangle"/> representing the location within the specified object to draw the control.</param>
        /// <param name="displayText">The text to display. To retrieve the default value, use <see cref="GetDisplayText()"/>.</param>
        /// <param name="alignToRight">true to draw the text to the right of the column; false to draw the text to the left of the column.</param>
        protected virtual void PaintText(
            Graphics g,
            Rectangle bounds,
            string displayText,
            bool alignToRight)
        {
            DetectBrushChanges();
            PaintText(g, bounds, displayText, _backBrush, _foreBrush, alignToRight);
        }

        /// <summary>Draws the <see cref="ComboBox"/> to the specified Graphics with the specified text, Brush objects, and bounds.</summary>
        /// <param name="g">A <see cref="Graphics"/> object with which to draw on the control.</param>
        /// <param name="textBounds">A <see cref="Rectangle"/> representing the location within the specified object to draw the control.</param>
        /// <param name="displayText">The text to display. To retrieve the default value, use <see cref="GetDisplayText()"/>.</param>
        /// <param name="backBrush">A <see cref="Brush"/> object with which to draw the background.</param>
        /// <param name="foreBrush">A <see cref="Brush"/> object with which to draw the text.</param>
        /// <param name="alignToRight">true to draw the text to the right of the column; false to draw the text to the left of the column.</param>
        /// <remarks>This method draws an <see cref="ComboBox"/> within the column's <see cref="DataGrid"/> control at runtime.</remarks>
        protected virtual void PaintText(
            Graphics g,
            Rectangle textBounds,
            string displayText,
            Brush backBrush,
            Brush foreBrush,
            bool alignToRight)
        {

            Rectangle bounds = textBounds;

            StringFormat format = new StringFormat();

            if (alignToRight)
            {
                format.FormatFlags = format.FormatFlags | StringFormatFlags.DirectionRightToLeft;
            }

            format.Alignment = this.Alignment == HorizontalAlignment.Left ?
                StringAlignment.Near :
                    this.Alignment == HorizontalAlignment.Right ?
                    StringAlignment.Far :
                    StringAlignment.Center;

            format.FormatFlags = format.FormatFlags | StringFormatFlags.NoWrap;

            //draw a rectangle over the previous text
            g.FillRectangle(backBrush, bounds);
            // Shifts the text down by twice the width margin (4 pixels with the defaults) and
            // trims the height by 2. This matches the inset used when the combo box is placed in
            // Edit.
            bounds.Offset(0, _widthMargin * 2);
            bounds.Height -= _heightMargin * 2;

            g.DrawString(
                displayText,
                this.DataGridTableStyle.DataGrid.Font,
                foreBrush,
                bounds,
                format);

            // StringFormat holds a GDI+ handle, so it is disposed after every paint.
            format.Dispose();
        }

        /// <summary>
        /// Keeps the cached brushes in step with the table style colours. A new brush is created
        /// only when a colour actually differs, so each paint does not allocate one.
        /// </summary>
        private void DetectBrushChanges()
        {
            if (this.DataGridTableStyle != null)
            {
                if (!_backBrush.Color.Equals(this.DataGridTableStyle.BackColor))
                {
                    _backBrush = new SolidBrush(this.DataGridTableStyle.BackColor);
                }

                if (!_foreBrush.Color.Equals(this.DataGridTableStyle.ForeColor))
                {
                    _foreBrush = new SolidBrush(this.DataGridTableStyle.ForeColor);
                }
            }

        }
        #endregion

        #region On Methods

        /// <summary>Enters a null value into the column.</summary>
        protected override void EnterNullValue()
        {
            // Acts only during an active, visible, editable session. After setting NullText it
            // clears the mode flag, so the change is reported once.
            if (!this.ReadOnly 
                && _comboBox.Visible 
                && IsInEditOrNavigateMode)
            {
                _comboBox.Text = this.NullText;
                IsInEditOrNavigateMode = false;

                if (this.DataGridTableStyle != null && this.DataGridTableStyle.DataGrid != null)
                {
                    ColumnStartedEditing(this.ComboBox);
                }
            }
        }

        /// <summary>Initiates a request to interrupt an edit procedure.</summary>
        /// <param name="rowNum">The row being edited.</param>
        protected override void Abort(
            int rowNum)
        {
            // Hides the combo box before EndEdit so that focus goes back to the grid while the
            // scroll handler is being removed.
            HideEditBox();
            this.EndEdit();
        }

        /// <summary>Prepares the cell for editing a value.</summary>
        /// <param name="dataSource">The <see cref="CurrencyManager"/> for the <see cref="DataView"/> being affected.</param>
        /// <param name="rowNum">The row of the <see cref="DataView"/> to edit.</param>
        /// <returns>true if the value was successfully committed; false, if there is formatting error of If the row is not the current row.</returns>
        protected override bool Commit(
            CurrencyManager dataSource,
            int rowNum)
        {
            // The combo box is hidden on every commit, even when nothing was edited, and that case
            // returns true.
            _comboBox.Visible = false;

            if (_isEditing)
                {
                    _isEditing = false;

                    try
                    {
                        object val = null;

                        try
                        {
                            // if the user selected an item from our collection list, this is the fastest 
                            // way to get the value that matches the display text
                            if (_comboBox.ValueMember.Length > 0)
                            {
                                // SelectedValue is set only when the user picked a list item.
                                // Typed text that matches no item leaves it null.
                                val = _comboBox.SelectedValue;
                            }

                            // if there is no value member...use the display text
                            if (val == null || val == DBNull.Value)
                            {
                                // Only DropDown style stores free text. In DropDownList or Simple
                                // style, a value not in the list is written as DBNull.
                                if (ComboBox.DropDownStyle == ComboBoxStyle.DropDown)
                                {
                                    val = _comboBox.Text;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            VelteviaException error = new VelteviaException(ex);
                            error.TraceError();
                        }

                        if (val == null)
                        {
                            val = DBNull.Value;
                        }
                        object o = DBNull.Value;
                        try
                        {
                            // Reads the current cell value through the grid indexer for
                            // comparison. If that read fails, DBNull is kept and the value is
                            // written anyway.
                            o = this.DataGridTableStyle.DataGrid[rowNum, _colNum];
                        }
                        catch (Exception ex)
                        {
                            VelteviaException error = new VelteviaException(ex);
                            error.TraceError();
                        }

                        // This is a reference comparison. Boxed values that are equal but separate
                        // objects still count as different, so the value is usually written back.
                        if (val != o)
                        {
                            this.SetColumnValueAtRow(dataSource, rowNum, val);
                        }
                    }
                    catch (Exception ex)
                    {
                        VelteviaException error = new VelteviaException(ex);
                        error.TraceError();
                        return false;
                    }

                    // Moves the grid back to the committed row if the currency position moved
                    // during the write.
                    if (dataSource.Position != rowNum)
                    {
                        DataGridTableStyle.DataGrid.CurrentRowIndex = rowNum;
                    }

                    EndEdit();
                }
                // Returns true when there was no edit to commit, and false only when writing the
                // value threw an exception.
                return true;

        }

        /// <summary>Sets the text for the cell in the column at the specified row.</summary>
        /// <param name="source">The <see cref="CurrencyManager"/> that specifies the data source.</param>
        /// <param name="rowNum">An integer that specifies the row from which to retrieve the text.</param>
        /// <param name="value">An object to use as the value.</param>
        protected override void SetColumnValueAtRow(
            CurrencyManager source,
            int rowNum,
            object value)
        {
            // Writes only when the list is a DataView. Any other list leaves the value unwritten.
            DataView grioView = source.List as DataView;
            if (grioView != null)
            {
                // Row count before the write. It is compared afterwards to detect rows added or
                // removed as a side effect.
                int cnt = source.Count;
                try
                {
                    base.SetColumnValueAtRow(source, rowNum, value);
                }
                catch (Exception ex)
                {
                    // A value the row rejects is passed on, so that Commit returns false.
                    VelteviaException error = new VelteviaException(ex);
                    error.TraceError();
                    throw error;
                }

                // need to check to see whether this was an Addnew (as opposed to an Edit)
                // there are many times where a RemoveAt will occur from source that will also cause this method to be called
                // what we need to look for is if the SetColumnValueAtRow created a new row in the bound DataView
                // when this happens, the row position will stay the same but the count will increase by 1 so that is what we test for
                // I know this is weird...but for now assume that the ordering of the columns in the Grid are the same as the underlying table schema.
                if (source.Count > cnt)
                {
                    // this was an Addnew....we need to bind this properly and let the user know about it
                    // get a reference to the last row and begin edit so that the changed event will fire
                    DataRowView lastR = grioView.AddNew();

                    // BeginEdit and EndEdit around the assignment are needed for the new row to be
                    // committed and to raise its change events.
                    lastR.BeginEdit();
                    lastR[this.MappingName] = value;

                    lastR.EndEdit(); // we must call these two or it will fail!

                    // double check to see whethere a new row did get added, otherwise a whole grid row will be invisible
                    if (source.Count > cnt)
                    {
                        // Deletes the row at the old count index, so a net extra row does not
                        // appear as a blank grid row.
                        grioView.Delete(cnt);
                    }

                    source.Refresh(); // this removes the * row but the whole grid still stays the same!
                }
                else
                {
                    // test for the Divide By Zero exception: this assignment prevents a Divide by Zero Exception
                    // Added the check for rows added for the deleted situation
                    try
                    {
                        // The existing cell value is read first and reassigned only when its
                        // reference differs from the new value.
                        object newValue = grioView[rowNum][this.MappingName];
                        if (newValue != value)
                        {
                            grioView[rowNum][this.MappingName] = value;
                        }

                        // Added the check for rows added for the deleted situation
                        // check if as a result of this view is shorted, and a column was deleted, if so,lets handle it gracefully
                        if (source.Count > cnt)
                        {
                            grioView.Delete(cnt);
                        }

                        source.Refresh(); // this removes the * row but the whole grid still stays the same!
                    }
                    catch (Exception ex)
                    {
                        VelteviaException error = new VelteviaException(ex);
                        error.TraceError();
                    }
                }
            }
        }

        /// <summary>
        /// Obtains a reference to the interface of the parent <see cref="DataGridColumnStyle"/>.
        /// </summary>
        /// <remarks>We hide the <see cref="ComboBox"/> if the Concede Focus event occurs without the Abor event having occurred.</remarks>
        protected override void ConcedeFocus()
        {
            this.HideEditBox();
        }

        /// <summary>Prepares the cell for editing.</summary>
        /// <param name="source">The <see cref="CurrencyManager"/> that specifies the data source.</param>
        /// <param name="rowNum">The number of the row being edited.</param>
        /// <param name="bounds">A <see cref="Rectangle"/> specifying the bounds of the cell.</param>
        /// <param name="readOnly">true if the cell must be read-only; otherwise false.</param>
        /// <param name="instantText">The text to begin the edit operation with. Can be <see cref="TelveBex.Utility.Strings.EmptyString"/> ("").</param>        
        /// <param name="cellIsVisible">true if the cell is on the screen; false if the cell is partially or completely off the screen.</param>
        protected override void Edit(
            CurrencyManager source,
            int rowNum,
            Rectangle bounds,
            bool readOnly,
            string instantText,
            bool cellIsVisible)
        {
            if (!readOnly && !this.ReadOnly)
            {
                if (!IsInEditOrNavigateMode)
                {
                    IsInEditOrNavigateMode = true;
                    _source = source;
                    // The column index is taken from the table style's column collection. Commit
                    // later uses it with the grid indexer.
                    _colNum = this.DataGridTableStyle.GridColumnStyles.IndexOf(this);
                    // Keeps the text shown before editing started. It is captured only on the
                    // first Edit of a session.
                    _oldText = GetDisplayText();    // Get the value from the datasource
                }

                if(cellIsVisible)
                {
                    // Insets the combo box inside the cell by the margins: 2 pixels in from the
                    // left and 2 pixels down with the defaults.
                    bounds.Offset(_widthMargin, _heightMargin * 2);
                    bounds.Width -= _widthMargin;
                    bounds.Height -= _heightMargin * 2;
                    _comboBox.Bounds = bounds;
                    _comboBox.BringToFront();
                    _comboBox.Visible = true;
                    // Clears the selection before the match below. Otherwise a previous row's item
                    // could stay selected.
                    _comboBox.SelectedIndex = -1;
                    _comboBox.Focus();
                    // Added on every visible Edit. EndEdit removes one instance each time.
                    DataGridTableStyle.DataGrid.Scroll += new System.EventHandler(DataGrid_Scroll);
                }
            }

            if (_comboBox.Visible)
            {
                _rowNum = rowNum;
                string text = GetDisplayText();

                // try to select an item that fits the value from the datasource
                try
                {
                    // The match is on display text. FindStringExact returns -1 when no item
                    // matches, which clears the selection.
                    _comboBox.SelectedIndex = _comboBox.FindStringExact(text);

                    // if nothing was selected, try to see if we must select by text only
                    // this will allow our DropDown style to show a valid value even if it is not on the list
                    if (_comboBox.SelectedIndex == -1 && this.ComboBox.DropDownStyle == ComboBoxStyle.DropDown)
                    {
                        _comboBox.Text = text;
                        _comboBox.SelectAll();
                    }
                }
                catch (Exception ex)
                {
                    VelteviaException error = new VelteviaException(ex);
                    error.TraceError();

                    _comboBox.SelectedIndex = -1;
                }

                DataGridTableStyle.DataGrid.Invalidate();
            }
        }

        /// <summary>Gets the minimum height of a row.</summary>
        /// <returns>The minimum height, in pixels, of a row.</returns>
        protected override int GetMinimumHeight()
        {
            // One line of text plus the height margin plus 3 pixels. This is 17 pixels with a
            // 13-pixel font and the default margin of 1.
            return this.FontHeight + _heightMargin + 3;
        }

        /// <summary>Gets the height that will be adequate to display the text in a cell in the <see cref="DataGridComboBoxColumn"/>.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint.</param>
        /// <param name="value">The value of the object to be painted.</param>
        /// <returns>The height, in pixels, of the row adjusted to fit the text.</returns>
        /// <remarks>The height computed by the method depends on font that is used to draw the text, and the width of the column. This method honors embedded line breaks.</remarks>
        protected override int GetPreferredHeight(
            Graphics g,
            object value)
        {
            int newLineIndex = 0;
            int numLines = 0;

            try
            {
                string text = this.GetDisplayText(value);

                // Counts the lines split by NewLine. Empty text gives zero lines, so the height
                // equals the margin only.
                while (newLineIndex != -1 && newLineIndex < text.Length)
                {
                    newLineIndex = text.IndexOf(Environment.NewLine, newLineIndex + 1);
                    numLines++;
                }
            }
            catch (Exception ex)
            {
                VelteviaException error = new VelteviaException(ex);
                error.TraceError();
            }

            // Example: 3 lines at FontHeight 13 give 39 plus the margin of 1, so 40 pixels.
            return (this.FontHeight * numLines) + _heightMargin;
        }

		/// <summary>
		/// Gets the width and height needed to display the text in the cell in the column.
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> to use to measure the cell.</param>
		/// <param name="value">The object to paint.</param>
		/// <returns>A <see cref="Size"/> structure indicating the ideal width and height for the cell.</returns>
		/// <remarks>This is useful if you want to ensure that the contents of a cell are completely visible.</remarks>
		protected override Size GetPreferredSize(
			Graphics g,
			object value)
		{
            Size stringSize = System.Drawing.Size.Ceiling(g.MeasureString(this.GetDisplayText(value), this.DataGridTableStyle.DataGrid.Font));

            // Adds the left and right margins, plus 1 pixel when solid grid lines are drawn. For
            // example, text 50 pixels wide gives 55.
            stringSize.Width = stringSize.Width + (_widthMargin * 2)
                + (this.DataGridTableStyle.GridLineStyle == DataGridLineStyle.Solid ? 1 : 0);

            stringSize.Height += _heightMargin;

            return stringSize;
		}
        /// <summary>Draws the <see cref="ComboBox"/> with the current text to the specified Graphics using the specified rectangle.</summary>
        /// <param name="g">A <see cref="Graphics"/> object with which to draw on the control.</param>
        /// <param name="bounds">A <see cref="Rectangle"/> representing the location within the specified object to draw the control.</param>
        /// <param name="source">The <see cref="CurrencyManager"/> that is associated with this column.</param>
        /// <param name="rowNum">A <see cref="int"/> specifying the row from which to retrieve the value to display in the cell.</param>
        /// <remarks>This method retrieves the text string associated with the specified <see cref="CurrencyManager"/> and row, formats the string for display, draws the <see cref="ComboBox"/>, aligning the text to the right side of the cell if the alignToRight parameter is true.</remarks>
        protected override void Paint(
            Graphics g,
            Rectangle bounds,
            CurrencyManager source,
            int rowNum)
        {
            Paint(g, bounds, source, rowNum, false);
        }

        /// <summary>Draws the <see cref="ComboBox"/> with the current text to the specified Graphics using the specified rectangle.</summary>
        /// <param name="g">A <see cref="Graphics"/> object with which to draw on the control.</param>
        /// <param name="bounds">A <see cref="Rectangle"/> representing the location within the specified object to draw the control.</param>
        /// <param name="source">The <see cref="CurrencyManager"/> that is associated with this column.</param>
        /// <param name="rowNum">An <see cref="Int32"/> specifying the row from which to retrieve the value to display in the cell.</param>
        /// <param name="alignToRight">true to draw the text to the right of the column; false to draw the text to the left of the column.</param>
        /// <remarks>This method retrieves the text string associated with the specified <see cref="CurrencyManager"/> and row, formats the string for display, draws the <see cref="ComboBox"/>, aligning the text to the right side of the cell if the alignToRight parameter is true.</remarks>
        protected override void Paint(
            Graphics g,
            Rectangle bounds,
            CurrencyManager source,
            int rowNum,
            bool alignToRight)
        {
            string text = GetDisplayText(GetColumnValueAtRow(source, rowNum));
            PaintText(g, bounds, text, alignToRight);
        }

        /// <summary>Draws the <see cref="DataGridComboBoxColumn"/> with the current text to the specified Graphics using the specified rectangle.</summary>
        /// <param name="g">A <see cref="Graphics"/> object with which to draw on the control.</param>
        /// <param name="bounds">A <see cref="Rectangle"/> representing the location within the specified object to draw the control.</param>
        /// <param name="source">The <see cref="CurrencyManager"/> that is associated with this column.</param>
        /// <param name="rowNum">A <see cref="Int32"/> specifying the row from which to retrieve the value to display in the cell.</param>
        /// <param name="backBrush">The <see cref="Brush"/> to use to paint the background of the cell.</param>
        /// <param name="foreBrush">The <see cref="Brush"/> to use to paint the foreground of the cell.</param>
        /// <param name="alignToRight">true to draw the text to the right of the column; false to draw the text to the left of the column.</param>
        /// <remarks>This method retrieves the text string associated with the specified <see cref="CurrencyManager"/> and row, formats the string for display, draws the <see cref="DataGridComboBoxColumn"/>, aligning the text to the right side of the cell if the alignToRight parameter is true.</remarks>
        protected override void Paint(
            Graphics g,
            Rectangle bounds,
            CurrencyManager source,
            int rowNum,
            Brush backBrush,
            Brush foreBrush,
            bool alignToRight)
        {
            string text = GetDisplayText(GetColumnValueAtRow(source, rowNum));
            PaintText(g, bounds, text, backBrush, foreBrush, alignToRight);
        }

        /// <summary>
        /// Moves the shared combo box into the Controls collection of the new grid so it can be
        /// placed over that grid's cells.
        /// </summary>
        protected override void SetDataGridInColumn(DataGrid value)
        {
            base.SetDataGridInColumn(value);
            if (_comboBox.Parent != null)
            {
                // Detaches the combo box from its old parent first. A control can have only one
                // parent.
                _comboBox.Parent.Controls.Remove(this.ComboBox);
            }

            // Add the new combo box to the Parent DataGrid control.
            if (value != null)
            {
                value.Controls.Add(this.ComboBox);
            }
        }

        protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
        {
            object val = DBNull.Value;
            try
            {
                val = base.GetColumnValueAtRow(source, rowNum);
            }
            catch (Exception ex)
            {
                VelteviaException error = new VelteviaException(ex);
                error.TraceError();
            }

            // we should not have DBNull in this cell!!! but just incase we found something
            // be default we just don't return DBNull...according to MS "misconfiguring" the combobox through a wizard
            // can result in the datasource showing up a DBNull...don't ask me how, but we may not be able to control this.
            if (val != null)
            {
                // A null result from the base class is returned as DBNull, so callers always get a
                // non-null value.
                return val;
            }
            else
            {
                return DBNull.Value;
            }

        }
        #endregion

        #region events

        private void DataGrid_Scroll(
            object sender,
            EventArgs e)
        {
            HideEditBox();
        }

        private void _comboBox_SelectionChangeCommitted(
            object sender,
            EventArgs e)
        {
            // Text and selection changes count as edits only during a session. Setting text from
            // code in Edit before the session starts does not mark the cell as changed.
            if (IsInEditOrNavigateMode)
            {
                _isEditing = true;
                ColumnStartedEditing(this.ComboBox);

            }
        }

        private void _comboBox_TextChanged(
            object sender,
            EventArgs e)
        {
            if (IsInEditOrNavigateMode)
            {
                _isEditing = true;
                ColumnStartedEditing(this.ComboBox);
            }
        }
        #endregion

    }
}
