/*
 * Builds the three read-only grids of the transform form: shapes, texts and attributes. Each setup
 * method first defines a DataGridTableStyle with its column styles. For shapes and texts, it then
 * creates a matching empty DataTable in the form's dataSet and binds the grid to it. A translation
 * column is added to each grid only when GuiContext.Languages is true and _dataShapes.ShapeLangID
 * is not "1033", and that column's header is then rebuilt with the language name. Each method can
 * succeed only once per form, because adding a second table style or table with the same name
 * throws.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CustomControls = TelveBex.CustomControls;
using Language = TelveBex.Utility.Language;
using Structure = TelveBex.Engine.Structure;

namespace TelveBex.MappingUI
{
    public partial class frmTransformsn : Form
    {
        /// <summary>
        /// Defines how dgShapes shows the "shapes" table, then creates that table with no rows,
        /// adds it to dataSet, sorts its default view by "VisioName ASC" and binds the grid. The
        /// style is added to dgShapes before the binding, and the grid picks it by matching its
        /// MappingName to the bound table's name. The default view sort is looked up by table name,
        /// so it can only be set after tblShapes is in dataSet.Tables. Any failure leaves the
        /// method as a VelteviaException.
        /// </summary>
        private void setupShapeGrid()
        {
            // Holds the rebuilt translation header; it is only assigned inside the check for the
            // translation column, so it stays null when that column is not shown.
            string ShapeText = null;
            try
            {
                // setup the grid
                DataGridTableStyle ShapeTableStyle = new DataGridTableStyle();
                // The style applies only to a bound table named exactly "shapes", the name given
                // to tblShapes below; renaming one without the other leaves dgShapes showing every
                // data column with default styling.
                ShapeTableStyle.MappingName = "shapes";
                // These row and alternating-row colors are the same pair set in the text and
                // attribute grids, so all three grids look alike.
                ShapeTableStyle.BackColor = Color.FromArgb(((System.Byte)(255)), ((System.Byte)(238)), ((System.Byte)(238)), ((System.Byte)(255)));
                ShapeTableStyle.AlternatingBackColor = Color.FromArgb(((System.Byte)(255)), ((System.Byte)(213)), ((System.Byte)(213)), ((System.Byte)(255)));
                ShapeTableStyle.HeaderBackColor = System.Drawing.SystemColors.ActiveCaption;
                ShapeTableStyle.HeaderForeColor = System.Drawing.Color.White;
                ShapeTableStyle.RowHeadersVisible = false;
                // we dont want the user to modify the values
                ShapeTableStyle.AllowSorting = true;
                // Editing is blocked at grid level; this flag also covers the check box columns
                // below that set no ReadOnly of their own, while header-click sorting stays on.
                this.dgShapes.CaptionVisible = false;
                this.dgShapes.ReadOnly = true;

                // create each column for the shape grid 
                // Visio Name column
                CustomControls.dgBoldTextBoxColumn VisioNameColumn = new CustomControls.dgBoldTextBoxColumn();
                // MappingName ties this column style to the table column of the same name created
                // below; a mismatch leaves the column empty instead of failing.
                VisioNameColumn.MappingName = "VisioName";
                VisioNameColumn.HeaderText = "Visio Name";
                VisioNameColumn.Width = 116;
                VisioNameColumn.ReadOnly = true;
                // With the column's edit text box disabled, clicking a cell does not open it for
                // typing; this is on top of both ReadOnly flags.
                VisioNameColumn.TextBox.Enabled = false;
                // Every column in all three grids sends its width changes to the same
                // column_WidthChanged handler.
                VisioNameColumn.WidthChanged += new EventHandler(column_WidthChanged);
                // Only the Visio name column has a BeforePaint hook, handled by
                // colVisioName_BeforePaint, so any per-cell painting for this grid goes through
                // that one handler.
                VisioNameColumn.BeforePaint += new CustomControls.BeforePaintHandler(colVisioName_BeforePaint);
                ShapeTableStyle.GridColumnStyles.Add(VisioNameColumn);

                // Engine shape name column
                DataGridTextBoxColumn EngineShapeNameColumn = new DataGridTextBoxColumn();
                EngineShapeNameColumn.MappingName = "TargetName";
                EngineShapeNameColumn.HeaderText = "Engine Shape Name";
                EngineShapeNameColumn.Width = 114;
                EngineShapeNameColumn.ReadOnly = true;
                EngineShapeNameColumn.TextBox.Enabled = false;
                EngineShapeNameColumn.WidthChanged += new EventHandler(column_WidthChanged);
                ShapeTableStyle.GridColumnStyles.Add(EngineShapeNameColumn);

                // The translation column is shown only when both conditions hold. For example,
                // Languages true with ShapeLangID "1033" gives no translation column, yet the
                // TargetTranslation data column is still created below, so its values are kept in
                // each row but not displayed.
                if (this.GuiContext.Languages && this._dataShapes.ShapeLangID != "1033")
                {
                    DataGridTextBoxColumn EngineShapeTranslationColumn = new DataGridTextBoxColumn();
                    EngineShapeTranslationColumn.MappingName = "TargetTranslation";
                    EngineShapeTranslationColumn.HeaderText = "Engine Translation";
                    EngineShapeTranslationColumn.Width = 114;
                    EngineShapeTranslationColumn.ReadOnly = true;
                    EngineShapeTranslationColumn.TextBox.Enabled = false;
                    EngineShapeTranslationColumn.WidthChanged += new EventHandler(column_WidthChanged);
                    ShapeTableStyle.GridColumnStyles.Add(EngineShapeTranslationColumn);
                }

                // shouldExport check box column
                CustomControls.dgDisabledBoolColumn ShouldExportColumn = new CustomControls.dgDisabledBoolColumn();
                // ShouldExport is a bool column in the table below, so this check box column reads
                // true, false or DBNull from it.
                ShouldExportColumn.MappingName = "ShouldExport";
                ShouldExportColumn.HeaderText = "Export";
                ShouldExportColumn.Width = 30;
                ShouldExportColumn.ReadOnly = true;
                ShouldExportColumn.WidthChanged += new EventHandler(column_WidthChanged);
                ShapeTableStyle.GridColumnStyles.Add(ShouldExportColumn);

                // is join/split check box column
                CustomControls.dgDisabledBoolColumn IsJoiningSplittingColumn = new CustomControls.dgDisabledBoolColumn();
                IsJoiningSplittingColumn.MappingName = "IsJoinSplit";
                IsJoiningSplittingColumn.HeaderText = "MIMO";
                // At width 0 the MIMO column takes no space on screen. It still stays in the
                // style, remains bound to IsJoinSplit and gets its header localized like the
                // others.
                IsJoiningSplittingColumn.Width = 0;
                IsJoiningSplittingColumn.WidthChanged += new EventHandler(column_WidthChanged);
                ShapeTableStyle.GridColumnStyles.Add(IsJoiningSplittingColumn);

                // is reference check box column
                CustomControls.dgDisabledBoolColumn IsReferenceColumn = new CustomControls.dgDisabledBoolColumn();
                IsReferenceColumn.MappingName = "IsReference";
                IsReferenceColumn.HeaderText = "Reference";
                IsReferenceColumn.Width = 30;
                IsReferenceColumn.WidthChanged += new EventHandler(column_WidthChanged);
                ShapeTableStyle.GridColumnStyles.Add(IsReferenceColumn);

                // outputdefault check box column
                CustomControls.dgDisabledBoolColumn OutputDefaultColumn = new CustomControls.dgDisabledBoolColumn();
                OutputDefaultColumn.MappingName = "OutputDefault";
                OutputDefaultColumn.HeaderText = "Default";
                OutputDefaultColumn.Width = 30;
                OutputDefaultColumn.WidthChanged += new EventHandler(column_WidthChanged);
                ShapeTableStyle.GridColumnStyles.Add(OutputDefaultColumn);

                // shape color column
                CustomControls.dgColorBoxColumn ShapeColorColumn = new CustomControls.dgColorBoxColumn();
                ShapeColorColumn.MappingName = "ShapeColor";
                ShapeColorColumn.HeaderText = "Color";
                ShapeColorColumn.Width = 30;
                ShapeColorColumn.ReadOnly = true;
                ShapeColorColumn.WidthChanged += new EventHandler(column_WidthChanged);
                ShapeTableStyle.GridColumnStyles.Add(ShapeColorColumn);

                // The match pattern column is shown only when VendorContext.EnableTextMapping is
                // true; the RegEx data column is created either way.
                if (this.VendorContext.EnableTextMapping)
                {
                    // regex text
                    DataGridTextBoxColumn RegExColumn = new DataGridTextBoxColumn();
                    RegExColumn.MappingName = "RegEx";
                    RegExColumn.HeaderText = "Match Pattern";
                    RegExColumn.Width = 100;
                    RegExColumn.ReadOnly = true;
                    RegExColumn.TextBox.Enabled = false;
                    RegExColumn.WidthChanged += new EventHandler(column_WidthChanged);
                    ShapeTableStyle.GridColumnStyles.Add(RegExColumn);
                }

                // font textbox
                DataGridTextBoxColumn FontColumn = new DataGridTextBoxColumn();
                FontColumn.MappingName = "Font";
                FontColumn.HeaderText = "Font";
                FontColumn.Width = 110;
                FontColumn.ReadOnly = true;
                FontColumn.TextBox.Enabled = false;
                FontColumn.WidthChanged += new EventHandler(column_WidthChanged);
                ShapeTableStyle.GridColumnStyles.Add(FontColumn);

                // Headers are localized from the "headerGridShapeMapping" section after all
                // columns exist and before the style is added, so every column actually present,
                // optional ones included, is covered.
                Language.GUILanguage.Instance.LoadGridHeaderLanguage(ShapeTableStyle, "headerGridShapeMapping");

                // we now have all our style columns for the grid
                dgShapes.TableStyles.Add(ShapeTableStyle);

                // The string indexer looks the column style up by mapping name and gives null when
                // the translation column was not added, so this block runs under the same language
                // condition as above. It must come after LoadGridHeaderLanguage, or the localized
                // header would overwrite this label.
                if (ShapeTableStyle.GridColumnStyles["TargetTranslation"] != null)
                {
                    // The label is the localized header, a space, then the language name in
                    // parentheses; the name is looked up in "listLanguages" with ShapeLangID as
                    // key. With header H and language name L it reads "H (L)".
                    ShapeText = Language.GUILanguage.Instance.GetPropertyString("TargetTranslation", "headerGridShapeMapping", "HeaderText") + " " + "(" + Language.GUILanguage.Instance.GetString(this._dataShapes.ShapeLangID.ToString(), "listLanguages") + ")";
                    ShapeTableStyle.GridColumnStyles["TargetTranslation"].HeaderText = ShapeText;
                }

                // Data columns hold strings unless a type is given; ShapeColor is int and the flag
                // columns are bool. The id, Stencil, ShapeID, InputVisioDefualt and predefined
                // columns have no column style, so they are kept in each row but never shown.
                DataTable tblShapes = new DataTable("shapes");

                // assign an unique id primary key as string
                DataColumn ShapeIdColumn = new DataColumn("id");
                tblShapes.Columns.Add(ShapeIdColumn);

                // Visio name of the shape
                DataColumn VisioNameColumn2 = new DataColumn("VisioName");
                tblShapes.Columns.Add(VisioNameColumn2);

                // get the name of the stencil
                DataColumn StencilColumn = new DataColumn("Stencil");
                tblShapes.Columns.Add(StencilColumn);

                // get the font name used
                DataColumn FontColumn2 = new DataColumn("Font");
                tblShapes.Columns.Add(FontColumn2);

                // get the color of the shape
                DataColumn ShapeColorColumn2 = new DataColumn("ShapeColor", typeof(int));
                tblShapes.Columns.Add(ShapeColorColumn2);

                // match pattern
                DataColumn RegExColumn2 = new DataColumn("RegEx");
                tblShapes.Columns.Add(RegExColumn2);

                // should export
                DataColumn ShouldExportColumn2 = new DataColumn("ShouldExport", typeof(bool));
                tblShapes.Columns.Add(ShouldExportColumn2);

                // determine if the shape is a join/split
                DataColumn IsJoiningSplittingColumn2 = new DataColumn("IsJoinSplit", typeof(bool));
                tblShapes.Columns.Add(IsJoiningSplittingColumn2);

                // is this shape a reference to / in another diagram
                DataColumn IsReferenceColumn2 = new DataColumn("IsReference", typeof(bool));
                tblShapes.Columns.Add(IsReferenceColumn2);

                // output with default value
                DataColumn OutputDefaultColumn2 = new DataColumn("OutputDefault", typeof(bool));
                tblShapes.Columns.Add(OutputDefaultColumn2);

                // name of the target shape this shape should be transformed to
                DataColumn TargetNameColumn = new DataColumn("TargetName");
                tblShapes.Columns.Add(TargetNameColumn);

                // shape id of the shape
                DataColumn ShapeIdColumn2 = new DataColumn("ShapeID");
                tblShapes.Columns.Add(ShapeIdColumn2);

                // The column name is spelled "InputVisioDefualt", and any lookup of this column by
                // name must use exactly that spelling.
                DataColumn InputVisioDefaultColumn = new DataColumn("InputVisioDefualt", typeof(bool));
                tblShapes.Columns.Add(InputVisioDefaultColumn);

                DataColumn TargetTranslationColumn = new DataColumn("TargetTranslation");
                tblShapes.Columns.Add(TargetTranslationColumn);

                // Only predefined has a default: new rows get false unless it is set, while the
                // other bool columns start as DBNull.
                DataColumn predefined = new DataColumn("predefined", typeof(bool));
                predefined.DefaultValue = false;
                tblShapes.Columns.Add(predefined);

                // add the table to the dataset
                dataSet.Tables.Add(tblShapes);

                // assign the datasets generic tableview with the default sorting order.
                dataSet.DefaultViewManager.DataViewSettings["shapes"].Sort = "VisioName ASC";

                // set to the grid the table to display
                dgShapes.SetDataBinding(dataSet, "shapes");

                // setup which column to resize to what
                Utility.Utilities.ResizeColumnsInGrid(dgShapes, "shapes", null);
            }
            catch (Utility.VelteviaException velteviaExceptionObject)
            {
                // A VelteviaException coming from lower down is traced and passed on unchanged, so
                // it is not wrapped twice.
                velteviaExceptionObject.TraceError();
                // Callers therefore get the same exception object that was raised lower down,
                // after its trace has been written.
                throw velteviaExceptionObject;
            }
            catch (Exception errorExceptionObject)
            {
                // Any other exception becomes the inner cause of a new VelteviaException, which is
                // processed here once and then thrown to the caller.
                Utility.VelteviaException returnVelteviaException = new Utility.VelteviaException(errorExceptionObject);
                returnVelteviaException.ProcessError();
                throw returnVelteviaException;
            }
        }

        /// <summary>
        /// Follows the same order as setupShapeGrid, for dgTexts and a "texts" table. It builds the
        /// style and the optional translation column and localizes headers from
        /// "headerGridTextMapping". It then adds the empty table, sorts its default view by "RegEx
        /// ASC" and binds the grid. Here the match pattern column is always shown and does not
        /// depend on VendorContext.EnableTextMapping.
        /// </summary>
        private void setupTextGrid()
        {
            string TextColumnLabel = null;
            try
            {
                // setup the grid
                DataGridTableStyle TextTableStyle = new DataGridTableStyle();
                // Must equal the "texts" name given to tblText below, or dgTexts will not apply
                // this style.
                TextTableStyle.MappingName = "texts";
                TextTableStyle.BackColor = Color.FromArgb(((System.Byte)(255)), ((System.Byte)(238)), ((System.Byte)(238)), ((System.Byte)(255)));
                TextTableStyle.AlternatingBackColor = Color.FromArgb(((System.Byte)(255)), ((System.Byte)(213)), ((System.Byte)(213)), ((System.Byte)(255)));
                TextTableStyle.HeaderBackColor = System.Drawing.SystemColors.ActiveCaption;
                TextTableStyle.HeaderForeColor = System.Drawing.Color.White;
                TextTableStyle.RowHeadersVisible = false;
                // we dont want the user to modify the values
                TextTableStyle.AllowSorting = true;
                this.dgTexts.CaptionVisible = false;
                // ShouldApply and OutputDefault below set no ReadOnly of their own, so this
                // grid-level flag is the read-only setting that covers them.
                this.dgTexts.ReadOnly = true;

                // create each column for the text grid 
                // RegExColumn text
                DataGridTextBoxColumn RegExColumn = new DataGridTextBoxColumn();
                // RegEx is both the first shown column and the default sort key set after binding.
                RegExColumn.MappingName = "RegEx";
                RegExColumn.HeaderText = "Match Pattern";
                RegExColumn.Width = 220;
                RegExColumn.ReadOnly = true;
                RegExColumn.TextBox.Enabled = false;
                // Shares the one width handler used by all columns of the three grids.
                RegExColumn.WidthChanged += new EventHandler(column_WidthChanged);
                TextTableStyle.GridColumnStyles.Add(RegExColumn);

                // target name textbox column
                DataGridTextBoxColumn TargetNameColumn = new DataGridTextBoxColumn();
                TargetNameColumn.MappingName = "TargetName";
                TargetNameColumn.HeaderText = "Engine Shape Name";
                TargetNameColumn.Width = 110;
                TargetNameColumn.ReadOnly = true;
                TargetNameColumn.TextBox.Enabled = false;
                TargetNameColumn.WidthChanged += new EventHandler(column_WidthChanged);
                TextTableStyle.GridColumnStyles.Add(TargetNameColumn);

                // Same condition as in the shape and attribute grids, so for one ShapeLangID the
                // translation columns of all three grids are either all present or all absent.
                if (this.GuiContext.Languages && this._dataShapes.ShapeLangID != "1033")
                {
                    DataGridTextBoxColumn TargetTranslationColumn = new DataGridTextBoxColumn();
                    TargetTranslationColumn.MappingName = "TargetTranslation";
                    TargetTranslationColumn.HeaderText = "Engine Shape Translation";
                    TargetTranslationColumn.Width = 110;
                    TargetTranslationColumn.ReadOnly = true;
                    TargetTranslationColumn.TextBox.Enabled = false;
                    TargetTranslationColumn.WidthChanged += new EventHandler(column_WidthChanged);
                    TextTableStyle.GridColumnStyles.Add(TargetTranslationColumn);
                }

                // should apply check box column
                CustomControls.dgDisabledBoolColumn ShouldApplyColumn = new CustomControls.dgDisabledBoolColumn();
                // ShouldApply maps to a bool data column with no default, so new rows show DBNull
                // until a value is set.
                ShouldApplyColumn.MappingName = "ShouldApply";
                ShouldApplyColumn.HeaderText = "Should Apply";
                ShouldApplyColumn.Width = 30;
                ShouldApplyColumn.WidthChanged += new EventHandler(column_WidthChanged);
                TextTableStyle.GridColumnStyles.Add(ShouldApplyColumn);

                // outputdefault check box column
                CustomControls.dgDisabledBoolColumn OutputDefaultColumn = new CustomControls.dgDisabledBoolColumn();
                OutputDefaultColumn.MappingName = "OutputDefault";
                OutputDefaultColumn.HeaderText = "Default";
                OutputDefaultColumn.Width = 30;
                OutputDefaultColumn.WidthChanged += new EventHandler(column_WidthChanged);
                TextTableStyle.GridColumnStyles.Add(OutputDefaultColumn);

                // Runs before the style is added and before the translation header is rebuilt, for
                // the same reasons as in the shape grid.
                Language.GUILanguage.Instance.LoadGridHeaderLanguage(TextTableStyle, "headerGridTextMapping");

                // we now have all our style columns for the grid
                dgTexts.TableStyles.Add(TextTableStyle);

                // Null here means the translation column was not added, so the header is only
                // rebuilt when that column exists.
                if (TextTableStyle.GridColumnStyles["TargetTranslation"] != null)
                {
                    // The order differs from the other two grids: the language name comes first,
                    // then a space and the localized header, with no parentheses. Language name L
                    // and header H give "L H".
                    TextColumnLabel = Language.GUILanguage.Instance.GetString(this._dataShapes.ShapeLangID.ToString(), "listLanguages") + " " + Language.GUILanguage.Instance.GetPropertyString("TargetTranslation", "headerGridTextMapping", "HeaderText");
                    TextTableStyle.GridColumnStyles["TargetTranslation"].HeaderText = TextColumnLabel;
                }

                // Of these data columns, id and ShapeID have no column style and are never shown,
                // and TargetTranslation is shown only when the translation column exists.
                DataTable tblText = new DataTable("texts");

                // assign an unique id primary key as string
                DataColumn TextIdColumn = new DataColumn("id");
                tblText.Columns.Add(TextIdColumn);

                // match pattern
                DataColumn RegExColumn2 = new DataColumn("RegEx");
                tblText.Columns.Add(RegExColumn2);

                // should apply
                DataColumn ShouldApplyColumn2 = new DataColumn("ShouldApply", typeof(bool));
                tblText.Columns.Add(ShouldApplyColumn2);

                // name of the target shape the text should be transformed to
                DataColumn TargetNameColumn2 = new DataColumn("TargetName");
                tblText.Columns.Add(TargetNameColumn2);

                // output with default value
                DataColumn OutputDefaultColumn2 = new DataColumn("OutputDefault", typeof(bool));
                tblText.Columns.Add(OutputDefaultColumn2);

                // shape id of the shape
                DataColumn ShapeIdColumn2 = new DataColumn("ShapeID");
                tblText.Columns.Add(ShapeIdColumn2);

                DataColumn TargetTranslationColumn2 = new DataColumn("TargetTranslation");
                tblText.Columns.Add(TargetTranslationColumn2);

                // add the table to the dataset
                dataSet.Tables.Add(tblText);

                // assign the datasets generic tableview with the default sorting order.
                dataSet.DefaultViewManager.DataViewSettings["texts"].Sort = "RegEx ASC";

                // set to the grid the table to display
                dgTexts.SetDataBinding(dataSet, "texts");

                // setup which column to resize to what
                Utility.Utilities.ResizeColumnsInGrid(dgTexts, "texts", null);
            }
            catch (Utility.VelteviaException velteviaExceptionObject)
            {
                velteviaExceptionObject.TraceError();
                // Passes the traced exception on unchanged, as in the shape grid.
                throw velteviaExceptionObject;
            }
            catch (Exception errorExceptionObject)
            {
                // Other exceptions are wrapped, processed once and thrown, as in the shape grid.
                Utility.VelteviaException returnVelteviaException = new Utility.VelteviaException(errorExceptionObject);
                returnVelteviaException.ProcessError();
                throw returnVelteviaException;
            }
        }

        /// <summary>
        /// Builds only the "attributes" table style for dgAttributes. It creates no DataTable and
        /// sets no binding, so the style takes effect only when a table named "attributes" is bound
        /// to dgAttributes. The bound table must then supply every mapping name used here, plus
        /// TypeId.
        /// </summary>
        private void setupAttributeGrid()
        {
            string AttributeColumnLabel = null;
            try
            {
                // setup the grid
                DataGridTableStyle AttributeTableStyle = new DataGridTableStyle();
                // The mapping name must equal the name of the table bound to dgAttributes, since
                // no table is created here.
                AttributeTableStyle.MappingName = "attributes";
                AttributeTableStyle.BackColor = Color.FromArgb(((System.Byte)(255)), ((System.Byte)(238)), ((System.Byte)(238)), ((System.Byte)(255)));
                AttributeTableStyle.AlternatingBackColor = Color.FromArgb(((System.Byte)(255)), ((System.Byte)(213)), ((System.Byte)(213)), ((System.Byte)(255)));
                AttributeTableStyle.HeaderBackColor = System.Drawing.SystemColors.ActiveCaption;
                AttributeTableStyle.HeaderForeColor = System.Drawing.Color.White;
                AttributeTableStyle.RowHeadersVisible = false;
                // we dont want the user to modify the values
                AttributeTableStyle.AllowSorting = true;
                this.dgAttributes.CaptionVisible = false;
                // Visible below sets no ReadOnly of its own, so this flag is what keeps it from
                // being toggled.
                this.dgAttributes.ReadOnly = true;

                // create each column for the attribute grid 
                // shape name textbox
                DataGridTextBoxColumn EngineShapeColumn = new DataGridTextBoxColumn();
                // ShapeName and the other mapping names here must match column names of the bound
                // table, because nothing in this method creates them.
                EngineShapeColumn.MappingName = "ShapeName";
                EngineShapeColumn.HeaderText = "Engine Shape";
                EngineShapeColumn.Width = 120;
                EngineShapeColumn.ReadOnly = true;
                EngineShapeColumn.TextBox.Enabled = false;
                EngineShapeColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(EngineShapeColumn);

                // attribute name column
                DataGridTextBoxColumn AttributeNameColumn = new DataGridTextBoxColumn();
                AttributeNameColumn.MappingName = "AttributeName";
                AttributeNameColumn.HeaderText = "Attribute Name";
                AttributeNameColumn.Width = 120;
                AttributeNameColumn.ReadOnly = true;
                AttributeNameColumn.TextBox.Enabled = false;
                AttributeNameColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(AttributeNameColumn);

                // Adds the translation column under the same language condition as the other
                // grids.
                if (this.GuiContext.Languages && this._dataShapes.ShapeLangID != "1033")
                {
                    DataGridTextBoxColumn AttributeTranslationColumn = new DataGridTextBoxColumn();
                    AttributeTranslationColumn.MappingName = "AttributeTranslation";
                    AttributeTranslationColumn.HeaderText = "Translation";
                    AttributeTranslationColumn.Width = 120;
                    AttributeTranslationColumn.ReadOnly = true;
                    AttributeTranslationColumn.TextBox.Enabled = false;
                    AttributeTranslationColumn.WidthChanged += new EventHandler(column_WidthChanged);
                    AttributeTableStyle.GridColumnStyles.Add(AttributeTranslationColumn);
                }

                // target node name
                DataGridTextBoxColumn TargetNodeNameColumn = new DataGridTextBoxColumn();
                TargetNodeNameColumn.MappingName = "TargetXmlNodeName";
                TargetNodeNameColumn.HeaderText = "Target Xml Node Name";
                TargetNodeNameColumn.Width = 120;
                TargetNodeNameColumn.ReadOnly = true;
                TargetNodeNameColumn.TextBox.Enabled = false;
                TargetNodeNameColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(TargetNodeNameColumn);

                // type text box
                DataGridTextBoxColumn TypeColumn = new DataGridTextBoxColumn();
                TypeColumn.MappingName = "TypeName";
                TypeColumn.HeaderText = "Type";
                TypeColumn.Width = 100;
                TypeColumn.ReadOnly = true;
                TypeColumn.TextBox.Enabled = false;
                TypeColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(TypeColumn);

                // default column
                CustomControls.dgMultiTypeBoxColumn DefaultColumn = new CustomControls.dgMultiTypeBoxColumn();
                DefaultColumn.MappingName = "Default";
                DefaultColumn.HeaderText = "Default";
                // Default, Minimum and Maximum all name the same "TypeId" column through
                // TypeColumnName. TypeId has no column style in this grid, so it is not shown.
                DefaultColumn.TypeColumnName = "TypeId";
                DefaultColumn.Width = 110;
                DefaultColumn.ReadOnly = true;
                DefaultColumn.TextBox.Enabled = false;
                // An empty NullText shows null cells as blank instead of the grid's default null
                // text; Minimum and Maximum do the same.
                DefaultColumn.NullText = string.Empty;
                DefaultColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(DefaultColumn);

                // min column
                CustomControls.dgMultiTypeBoxColumn MinColumn = new CustomControls.dgMultiTypeBoxColumn();
                MinColumn.MappingName = "Minimum";
                MinColumn.HeaderText = "Minimum";
                MinColumn.TypeColumnName = "TypeId";
                MinColumn.Width = 60;
                MinColumn.ReadOnly = true;
                MinColumn.TextBox.Enabled = false;
                MinColumn.NullText = string.Empty;
                MinColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(MinColumn);

                // max column
                CustomControls.dgMultiTypeBoxColumn MaxColumn = new CustomControls.dgMultiTypeBoxColumn();
                MaxColumn.MappingName = "Maximum";
                MaxColumn.HeaderText = "Maximum";
                MaxColumn.TypeColumnName = "TypeId";
                MaxColumn.Width = 60;
                MaxColumn.NullText = string.Empty;
                MaxColumn.ReadOnly = true;
                MaxColumn.TextBox.Enabled = false;
                MaxColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(MaxColumn);

                // editable column
                CustomControls.dgDisabledBoolColumn EditableColumn = new CustomControls.dgDisabledBoolColumn();
                EditableColumn.MappingName = "Editable";
                EditableColumn.HeaderText = "Editable";
                EditableColumn.Width = 40;
                // Editable sets ReadOnly itself, while Visible below relies only on the grid-level
                // flag.
                EditableColumn.ReadOnly = true;
                EditableColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(EditableColumn);

                // visible column
                CustomControls.dgDisabledBoolColumn VisibleColumn = new CustomControls.dgDisabledBoolColumn();
                VisibleColumn.MappingName = "Visible";
                VisibleColumn.HeaderText = "Visible";
                VisibleColumn.Width = 40;
                VisibleColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(VisibleColumn);

                // quantity minimum column
                CustomControls.dgDefaultNullBoxColumn QtyMinColumn = new CustomControls.dgDefaultNullBoxColumn();
                QtyMinColumn.MappingName = "QuantityMin";
                QtyMinColumn.HeaderText = "Quantity Minimum";
                QtyMinColumn.Width = 50;
                // Both quantity columns use dgDefaultNullBoxColumn with DefaultValue -1 and empty
                // NullText, and the two are set the same way.
                QtyMinColumn.DefaultValue = -1;
                QtyMinColumn.NullText = string.Empty;
                QtyMinColumn.ReadOnly = true;
                QtyMinColumn.TextBox.Enabled = false;
                QtyMinColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(QtyMinColumn);

                // quantity maximum column
                CustomControls.dgDefaultNullBoxColumn QtyMaxColumn = new CustomControls.dgDefaultNullBoxColumn();
                QtyMaxColumn.MappingName = "QuantityMax";
                QtyMaxColumn.HeaderText = "Quantity Maximum";
                QtyMaxColumn.Width = 50;
                QtyMaxColumn.NullText = string.Empty;
                QtyMaxColumn.DefaultValue = -1;
                QtyMaxColumn.ReadOnly = true;
                QtyMaxColumn.TextBox.Enabled = false;
                QtyMaxColumn.WidthChanged += new EventHandler(column_WidthChanged);
                AttributeTableStyle.GridColumnStyles.Add(QtyMaxColumn);

                // Headers are localized before the style is added and before the translation
                // header is rebuilt, so that label is not overwritten.
                Language.GUILanguage.Instance.LoadGridHeaderLanguage(AttributeTableStyle, "headerGridAttributeDefinition");

                // we now have all our style columns for the grid
                dgAttributes.TableStyles.Add(AttributeTableStyle);
                // Null means the translation column was not added above, so the header is only
                // rebuilt when the language condition held.
                if (AttributeTableStyle.GridColumnStyles["AttributeTranslation"] != null)
                {
                    // Built like the shape grid's label: the localized header, a space, then the
                    // language name in parentheses from "listLanguages". Header H and language
                    // name L give "H (L)".
                    AttributeColumnLabel = Language.GUILanguage.Instance.GetPropertyString("AttributeTranslation", "headerGridAttributeDefinition", "HeaderText") + " " + "(" + Language.GUILanguage.Instance.GetString(this._dataShapes.ShapeLangID.ToString(), "listLanguages") + ")";
                    AttributeTableStyle.GridColumnStyles["AttributeTranslation"].HeaderText = AttributeColumnLabel;
                }
            }
            catch (Utility.VelteviaException velteviaExceptionObject)
            {
                velteviaExceptionObject.TraceError();
                // Passes the traced exception on unchanged.
                throw velteviaExceptionObject;
            }
            catch (Exception errorExceptionObject)
            {
                // Other exceptions are wrapped, processed once and thrown, as in the other two
                // grids.
                Utility.VelteviaException returnVelteviaException = new Utility.VelteviaException(errorExceptionObject);
                returnVelteviaException.ProcessError();
                throw returnVelteviaException;
            }
        }
    }
}
