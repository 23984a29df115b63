/*
 * Edits one shape's translations directly in the caller's CurrentNamesDS table through a filtered
 * view. On OK, it turns the table's pending row changes for that shape into ShapeTranslation
 * entries on shapeAttr. Load fixes the shape id, taking a new one from DShapes in mode 0 or
 * shapeAttr's id otherwise, and filters the view to that id's non-default-language rows. Add and
 * Remove change rows, OK reads their RowState, and the Closed handler rejects the table's pending
 * changes unless the result is OK; after OK the changes stay pending in the table.
 */
using System;
using System.Data;
using System.Windows.Forms;

using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.VisioUI;

namespace TelveBex.MappingUI
{
	/// <summary>
	/// Dialog that adds a target shape (OperationMode 0) or edits the translated names of an
	/// existing one (any other mode). The translations are edited in CurrentNamesDS itself, one
	/// row per language of the shape; on OK shapeAttr carries the result in the states that
	/// DataShapes.CommitShape reads: 1 add, 2 delete, 3 edit.
	/// </summary>
	public class frmAddTargetShape : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.GroupBox grpTranslations;
		private System.Windows.Forms.DataGrid dgTranslations;
		private System.Windows.Forms.ComboBox cmboLangs;
		private System.Windows.Forms.Button btnAddLang;
		private System.Windows.Forms.Button btnRemoveLang;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public ExportContext VelteviaContext;
		public VendorContext VendorContext;
		public DataShapes DShapes;
		/// <summary>
		/// In edit mode this is the caller's object, whose translations are changed in place. In
		/// add mode it is replaced by a new object on OK.
		/// </summary>
		public ShapeAttributes shapeAttr;
		/// <summary>
		/// 0 means add and requires DShapes; any other value edits an existing shape and requires
		/// shapeAttr.
		/// </summary>
		public int OperationMode;

		private DataTable _CurrentNamesDS;
		/// <summary>
		/// Limited to this shape's translation rows; the grid, Add and Remove all work through it.
		/// </summary>
		private DataView _vwTranslations;
		/// <summary>
		/// Fixed in Load. It fills sid for added rows and selects the rows that OK reads.
		/// </summary>
		private string _ShapeID;

		public frmAddTargetShape()
		{
			InitializeComponent();
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.grpTranslations = new System.Windows.Forms.GroupBox();
			this.dgTranslations = new System.Windows.Forms.DataGrid();
			this.cmboLangs = new System.Windows.Forms.ComboBox();
			this.btnAddLang = new System.Windows.Forms.Button();
			this.btnRemoveLang = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.grpTranslations.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgTranslations)).BeginInit();
			this.SuspendLayout();
			// lblName
			this.lblName.Location = new System.Drawing.Point(8, 11);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(112, 16);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Target shape name:";
			// tbName
			this.tbName.Location = new System.Drawing.Point(120, 8);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(264, 20);
			this.tbName.TabIndex = 1;
			// grpTranslations
			this.grpTranslations.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.dgTranslations,
																						  this.cmboLangs,
																						  this.btnAddLang,
																						  this.btnRemoveLang});
			this.grpTranslations.Location = new System.Drawing.Point(8, 36);
			this.grpTranslations.Name = "grpTranslations";
			this.grpTranslations.Size = new System.Drawing.Size(376, 200);
			this.grpTranslations.TabIndex = 2;
			this.grpTranslations.TabStop = false;
			this.grpTranslations.Text = "Translations";
			// dgTranslations
			this.dgTranslations.CaptionVisible = false;
			this.dgTranslations.DataMember = "";
			this.dgTranslations.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgTranslations.Location = new System.Drawing.Point(8, 48);
			this.dgTranslations.Name = "dgTranslations";
			this.dgTranslations.Size = new System.Drawing.Size(360, 144);
			this.dgTranslations.TabIndex = 3;
			// cmboLangs
			this.cmboLangs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmboLangs.Location = new System.Drawing.Point(8, 18);
			this.cmboLangs.Name = "cmboLangs";
			this.cmboLangs.Size = new System.Drawing.Size(192, 21);
			this.cmboLangs.TabIndex = 0;
			// btnAddLang
			this.btnAddLang.Location = new System.Drawing.Point(208, 17);
			this.btnAddLang.Name = "btnAddLang";
			this.btnAddLang.TabIndex = 1;
			this.btnAddLang.Text = "Add";
			this.btnAddLang.Click += new System.EventHandler(this.btnAddLang_Click);
			// btnRemoveLang
			this.btnRemoveLang.Location = new System.Drawing.Point(293, 17);
			this.btnRemoveLang.Name = "btnRemoveLang";
			this.btnRemoveLang.TabIndex = 2;
			this.btnRemoveLang.Text = "Remove";
			this.btnRemoveLang.Click += new System.EventHandler(this.btnRemoveLang_Click);
			// btnOK
			this.btnOK.Location = new System.Drawing.Point(224, 244);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(309, 244);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// frmAddTargetShape
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 276);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.grpTranslations,
																		  this.tbName,
																		  this.lblName});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAddTargetShape";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Target Shape";
			this.Load += new System.EventHandler(this.frmAddTargetShape_Load);
			this.Closed += new System.EventHandler(this.frmAddTargetShape_Closed);
			this.grpTranslations.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgTranslations)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties
		/// <summary>
		/// All shape names in all languages (columns sid, lcid, name, langname).
		/// </summary>
		public DataTable CurrentNamesDS
		{
			get { return _CurrentNamesDS; }
			set { _CurrentNamesDS = value; }
		}

		/// <summary>
		/// The languages offered for a translation (columns name, the language id, and value, the
		/// language's display name).
		/// </summary>
		public DataTable LangsDataSource
		{
			set
			{
				// SelectedValue gives the name column, which btnAddLang_Click stores as lcid, and
				// Text gives value, which it stores as langname.
				cmboLangs.DataSource = value;
				cmboLangs.DisplayMember = "value";
				cmboLangs.ValueMember = "name";
			}
		}
		#endregion

		private void frmAddTargetShape_Load(object sender, System.EventArgs e)
		{
			try
			{
				if (OperationMode == 0)
				{
					_ShapeID = DShapes.GetNewUniqueID();
				}
				else
				{
					_ShapeID = shapeAttr.id;
					tbName.Text = shapeAttr.name;
					tbName.ReadOnly = true;
				}

				// The default language holds the shape name itself, so only the other languages
				// are listed as translations.
				_vwTranslations = new DataView(_CurrentNamesDS);
				// Quotes in the id are doubled to keep the filter expression well formed; for
				// example, an id a'b gives sid = 'a''b'.
				_vwTranslations.RowFilter = "sid = '" + _ShapeID.Replace("'", "''") + "' AND lcid <> '" + DataShapes.ShapeDefaultLangID + "'";
				// With AllowNew off, the grid cannot create blank rows that lack sid and lcid, so
				// rows are added only by btnAddLang_Click.
				_vwTranslations.AllowNew = false;

				DataGridTableStyle tableStyle = new DataGridTableStyle();
				// The style applies only when its MappingName equals the table name of the bound
				// view.
				tableStyle.MappingName = _CurrentNamesDS.TableName;
				tableStyle.RowHeadersVisible = false;
				DataGridTextBoxColumn colLang = new DataGridTextBoxColumn();
				colLang.MappingName = "langname";
				colLang.HeaderText = "Language";
				colLang.Width = 150;
				colLang.ReadOnly = true;
				tableStyle.GridColumnStyles.Add(colLang);
				DataGridTextBoxColumn colName = new DataGridTextBoxColumn();
				colName.MappingName = "name";
				colName.HeaderText = "Name";
				colName.Width = 190;
				// Shows a null name as blank instead of the grid's default (null) text.
				colName.NullText = string.Empty;
				tableStyle.GridColumnStyles.Add(colName);
				dgTranslations.TableStyles.Clear();
				dgTranslations.TableStyles.Add(tableStyle);
				dgTranslations.DataSource = _vwTranslations;
			}
			catch (VelteviaException pEx)
			{
				pEx.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// Without OK the edits made in CurrentNamesDS are undone.
		/// </summary>
		private void frmAddTargetShape_Closed(object sender, System.EventArgs e)
		{
			// RejectChanges rolls back every pending change in the whole table, not only the rows
			// of this shape.
			if (this.DialogResult != DialogResult.OK && _CurrentNamesDS != null)
				_CurrentNamesDS.RejectChanges();
		}

		/// <summary>
		/// Adds a row for the chosen language unless the shape already has one.
		/// </summary>
		private void btnAddLang_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (cmboLangs.SelectedValue == null) return;
				string lcid = cmboLangs.SelectedValue.ToString();
				// The view's filter would hide a default-language row, so that language is not
				// added.
				if (lcid == DataShapes.ShapeDefaultLangID) return;
				// Duplicates are checked in the view, which shows only this shape's rows that are
				// not deleted, so choosing the same language twice adds a single row.
				foreach (DataRowView drv in _vwTranslations)
				{
					if (drv["lcid"].ToString() == lcid) return;
				}
				DataRow row = _CurrentNamesDS.NewRow();
				row["sid"] = _ShapeID;
				row["lcid"] = lcid;
				// The translation starts out as the current text of the name box.
				row["name"] = tbName.Text;
				row["langname"] = cmboLangs.Text;
				_CurrentNamesDS.Rows.Add(row);
			}
			catch (VelteviaException pEx)
			{
				pEx.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		private void btnRemoveLang_Click(object sender, System.EventArgs e)
		{
			try
			{
				CurrencyManager cm = (CurrencyManager)this.BindingContext[_vwTranslations];
				// Position is -1 when the view is empty. Delete drops an Added row at once but
				// keeps an original row as Deleted, which OK then reports with state 2.
				if (cm.Position >= 0 && cm.Count > 0)
				{
					((DataRowView)cm.Current).Row.Delete();
				}
			}
			catch (VelteviaException pEx)
			{
				pEx.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// A new shape needs a name that no other target shape has. The translation rows of the
		/// shape are turned into its translations by their row state.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Commits any edit still open in the grid so that its row state is counted below.
				this.BindingContext[_vwTranslations].EndCurrentEdit();
				string name = tbName.Text.Trim();
				if (OperationMode == 0)
				{
					// In add mode the name is rejected when it is empty or equals the
					// default-language name of any row; for example, an existing shape named Task
					// blocks a new Task. Edit mode skips this check.
					if (name.Length == 0 || _CurrentNamesDS.Select("lcid = '" + DataShapes.ShapeDefaultLangID + "' AND name = '" + name.Replace("'", "''") + "'").Length > 0)
					{
						MessageBox.Show(GUILanguage.Instance.GetMessageString("msgErrInvalidName"),
							GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					shapeAttr = DataShapesFactory.Instance.CreateShapeAttributes();
					shapeAttr.id = _ShapeID;
					shapeAttr.name = name;
					shapeAttr.TargetShapeIconName = VendorIconPicker.UnknownImage;
					shapeAttr.TargetShapeBmpName = string.Empty;
					shapeAttr.state = 1;
				}

				// The table is scanned rather than the view, because the view hides deleted rows.
				foreach (DataRow row in _CurrentNamesDS.Rows)
				{
					if (row.RowState == DataRowState.Deleted)
					{
						// A deleted row keeps its values only in the Original version; reading the
						// current version would throw.
						if (row["sid", DataRowVersion.Original].ToString() == _ShapeID)
							SetTranslation(row["lcid", DataRowVersion.Original].ToString(), string.Empty, 2);
						continue;
					}
					// Rows of other shapes and default-language rows are skipped, and Unchanged
					// rows fall through and produce nothing.
					if (row["sid"].ToString() != _ShapeID || row["lcid"].ToString() == DataShapes.ShapeDefaultLangID)
						continue;
					string transName = row["name"].ToString().Trim();
					// An added row with an empty name is dropped. A modified row whose name was
					// cleared becomes a delete (2); otherwise it becomes an edit (3).
					if (row.RowState == DataRowState.Added && transName.Length > 0)
						SetTranslation(row["lcid"].ToString(), transName, 1);
					else if (row.RowState == DataRowState.Modified)
						SetTranslation(row["lcid"].ToString(), transName, transName.Length > 0 ? 3 : 2);
				}

				// DialogResult is set before Close so that the Closed handler keeps the changes
				// instead of rejecting them.
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch (VelteviaException pEx)
			{
				pEx.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		/// <summary>
		/// Updates the shape's translation for the language, or adds one if it has none.
		/// </summary>
		private void SetTranslation(string langID, string transName, int state)
		{
			if (shapeAttr.translations != null)
			{
				foreach (ShapeTranslation sT in shapeAttr.translations)
				{
					// Language ids are compared as exact strings; the first match is updated and
					// the method returns.
					if (sT.langID == langID)
					{
						sT.transName = transName;
						sT.state = state;
						return;
					}
				}
			}
			// A translation the shape never had is added even when it was edited in between.
			if (state != 2)
				shapeAttr.AddTranslation(langID, transName, 1);
		}
	}
}
