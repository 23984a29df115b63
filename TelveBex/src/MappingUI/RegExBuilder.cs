/*
 * A modal dialog for editing a regular expression and its options. Values set through
 * RegExpression, RegExOptions and ShapeTexts go straight into the text box, check boxes and grid,
 * and can be read back from them after the dialog closes. The check boxes are the only store of
 * the options: GetOptions turns them into a RegexOptions bit set, and the RegExOptions setter
 * turns a bit set back into them. Test and OK both run TestPattern, and Load first clears the
 * error mark and any earlier match results. OK closes the dialog only when the pattern compiles.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using TelveBex.Engine.Context;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.MappingUI
{
	/// <summary>
	/// Dialog that builds a mapping pattern: the regular expression, its options (RegexOptions
	/// flags held as an int) and a test of the pattern against the texts of the drawing.
	/// </summary>
	public class RegExBuilder : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPattern;
		private System.Windows.Forms.TextBox tbPattern;
		private System.Windows.Forms.GroupBox grpOptions;
		private System.Windows.Forms.CheckBox chkIgnoreCase;
		private System.Windows.Forms.CheckBox chkMultiline;
		private System.Windows.Forms.CheckBox chkSingleline;
		private System.Windows.Forms.CheckBox chkExplicitCapture;
		private System.Windows.Forms.CheckBox chkIgnoreWhitespace;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.DataGrid dgTexts;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ErrorProvider errProvPattern;

		private ExportContext _VelteviaContext;
		/// <summary>
		/// Holds the caller's table itself, not a copy, so the Match column and its values remain
		/// in it after the dialog closes.
		/// </summary>
		private DataTable _ShapeTexts;

		public RegExBuilder()
		{
			InitializeComponent();
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblPattern = new System.Windows.Forms.Label();
			this.tbPattern = new System.Windows.Forms.TextBox();
			this.grpOptions = new System.Windows.Forms.GroupBox();
			this.chkIgnoreCase = new System.Windows.Forms.CheckBox();
			this.chkMultiline = new System.Windows.Forms.CheckBox();
			this.chkSingleline = new System.Windows.Forms.CheckBox();
			this.chkExplicitCapture = new System.Windows.Forms.CheckBox();
			this.chkIgnoreWhitespace = new System.Windows.Forms.CheckBox();
			this.btnTest = new System.Windows.Forms.Button();
			this.dgTexts = new System.Windows.Forms.DataGrid();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.errProvPattern = new System.Windows.Forms.ErrorProvider();
			this.grpOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgTexts)).BeginInit();
			this.SuspendLayout();
			// lblPattern
			this.lblPattern.Location = new System.Drawing.Point(8, 11);
			this.lblPattern.Name = "lblPattern";
			this.lblPattern.Size = new System.Drawing.Size(56, 16);
			this.lblPattern.TabIndex = 0;
			this.lblPattern.Text = "Pattern:";
			// tbPattern
			this.tbPattern.Location = new System.Drawing.Point(64, 8);
			this.tbPattern.Name = "tbPattern";
			this.tbPattern.Size = new System.Drawing.Size(336, 20);
			this.tbPattern.TabIndex = 1;
			// grpOptions
			this.grpOptions.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.chkIgnoreCase,
																					 this.chkMultiline,
																					 this.chkSingleline,
																					 this.chkExplicitCapture,
																					 this.chkIgnoreWhitespace});
			this.grpOptions.Location = new System.Drawing.Point(8, 36);
			this.grpOptions.Name = "grpOptions";
			this.grpOptions.Size = new System.Drawing.Size(472, 64);
			this.grpOptions.TabIndex = 2;
			this.grpOptions.TabStop = false;
			this.grpOptions.Text = "Options";
			// chkIgnoreCase
			this.chkIgnoreCase.Location = new System.Drawing.Point(8, 16);
			this.chkIgnoreCase.Name = "chkIgnoreCase";
			this.chkIgnoreCase.Size = new System.Drawing.Size(150, 20);
			this.chkIgnoreCase.TabIndex = 0;
			this.chkIgnoreCase.Text = "Ignore case";
			// chkMultiline
			this.chkMultiline.Location = new System.Drawing.Point(160, 16);
			this.chkMultiline.Name = "chkMultiline";
			this.chkMultiline.Size = new System.Drawing.Size(150, 20);
			this.chkMultiline.TabIndex = 1;
			this.chkMultiline.Text = "Multiline";
			// chkSingleline
			this.chkSingleline.Location = new System.Drawing.Point(312, 16);
			this.chkSingleline.Name = "chkSingleline";
			this.chkSingleline.Size = new System.Drawing.Size(150, 20);
			this.chkSingleline.TabIndex = 2;
			this.chkSingleline.Text = "Single line";
			// chkExplicitCapture
			this.chkExplicitCapture.Location = new System.Drawing.Point(8, 38);
			this.chkExplicitCapture.Name = "chkExplicitCapture";
			this.chkExplicitCapture.Size = new System.Drawing.Size(150, 20);
			this.chkExplicitCapture.TabIndex = 3;
			this.chkExplicitCapture.Text = "Explicit capture";
			// chkIgnoreWhitespace
			this.chkIgnoreWhitespace.Location = new System.Drawing.Point(160, 38);
			this.chkIgnoreWhitespace.Name = "chkIgnoreWhitespace";
			this.chkIgnoreWhitespace.Size = new System.Drawing.Size(200, 20);
			this.chkIgnoreWhitespace.TabIndex = 4;
			this.chkIgnoreWhitespace.Text = "Ignore pattern whitespace";
			// btnTest
			this.btnTest.Location = new System.Drawing.Point(408, 7);
			this.btnTest.Name = "btnTest";
			this.btnTest.TabIndex = 3;
			this.btnTest.Text = "Test";
			this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
			// dgTexts
			this.dgTexts.CaptionVisible = false;
			this.dgTexts.DataMember = "";
			this.dgTexts.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgTexts.Location = new System.Drawing.Point(8, 108);
			this.dgTexts.Name = "dgTexts";
			this.dgTexts.ReadOnly = true;
			this.dgTexts.Size = new System.Drawing.Size(472, 200);
			this.dgTexts.TabIndex = 4;
			// btnOK
			this.btnOK.Location = new System.Drawing.Point(320, 316);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(405, 316);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			// errProvPattern
			this.errProvPattern.ContainerControl = this;
			// RegExBuilder
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(488, 348);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.dgTexts,
																		  this.btnTest,
																		  this.grpOptions,
																		  this.tbPattern,
																		  this.lblPattern});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RegExBuilder";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Pattern Builder";
			this.Load += new System.EventHandler(this.RegExBuilder_Load);
			this.grpOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgTexts)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties
		public ExportContext VelteviaContext
		{
			get { return _VelteviaContext; }
			set { _VelteviaContext = value; }
		}

		/// <summary>
		/// The drawing's texts (columns ShapeName and ShapeText) the pattern is tested against. A
		/// Match column is added to show the result of the test.
		/// </summary>
		public DataTable ShapeTexts
		{
			get { return _ShapeTexts; }
			set
			{
				_ShapeTexts = value;
				// The column is added only when it is missing, so setting the same table again
				// does not raise a duplicate column error. A null table just leaves the grid
				// empty.
				if (_ShapeTexts != null && !_ShapeTexts.Columns.Contains("Match"))
					_ShapeTexts.Columns.Add("Match", typeof(bool));
				dgTexts.DataSource = _ShapeTexts;
			}
		}

		public string RegExpression
		{
			get { return tbPattern.Text; }
			set { tbPattern.Text = (value == null) ? string.Empty : value; }
		}

		public int RegExOptions
		{
			// Example: Ignore case and Multiline checked give IgnoreCase (1) OR Multiline (2),
			// which is returned as 3.
			get { return (int)GetOptions(); }
			set
			{
				// Only the five flags that have a check box survive a set followed by a get. For
				// example, 8 (Compiled) checks no box and reads back as 0.
				RegexOptions options = (RegexOptions)value;
				chkIgnoreCase.Checked = (options & RegexOptions.IgnoreCase) != 0;
				chkMultiline.Checked = (options & RegexOptions.Multiline) != 0;
				chkSingleline.Checked = (options & RegexOptions.Singleline) != 0;
				chkExplicitCapture.Checked = (options & RegexOptions.ExplicitCapture) != 0;
				chkIgnoreWhitespace.Checked = (options & RegexOptions.IgnorePatternWhitespace) != 0;
			}
		}
		#endregion

		/// <summary>
		/// True when the pattern compiles as a regular expression.
		/// </summary>
		public static bool IsValid(string pattern)
		{
			if (pattern == null) return false;
			try
			{
				// The pattern is compiled with no options, so validity is judged on its text
				// alone; the options are applied only in TestPattern.
				new Regex(pattern);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		private RegexOptions GetOptions()
		{
			RegexOptions options = RegexOptions.None;
			if (chkIgnoreCase.Checked) options |= RegexOptions.IgnoreCase;
			if (chkMultiline.Checked) options |= RegexOptions.Multiline;
			if (chkSingleline.Checked) options |= RegexOptions.Singleline;
			if (chkExplicitCapture.Checked) options |= RegexOptions.ExplicitCapture;
			if (chkIgnoreWhitespace.Checked) options |= RegexOptions.IgnorePatternWhitespace;
			return options;
		}

		/// <summary>
		/// Marks the pattern when it does not compile; otherwise sets the Match column of every text.
		/// </summary>
		private bool TestPattern()
		{
			// Cleared first so that a pattern which now compiles loses an earlier error mark.
			errProvPattern.SetError(tbPattern, null);
			if (!IsValid(tbPattern.Text))
			{
				errProvPattern.SetError(tbPattern, GUILanguage.Instance.GetMessageString("msgWarnRegExInvalid"));
				return false;
			}
			if (_ShapeTexts != null)
			{
				Regex regex = new Regex(tbPattern.Text, GetOptions());
				foreach (DataRow row in _ShapeTexts.Rows)
				{
					// A DBNull text becomes an empty string through ToString and is then tested
					// like any other text.
					row["Match"] = regex.IsMatch(row["ShapeText"].ToString());
				}
			}
			// Returns true even when there are no texts, so OK accepts any pattern that compiles.
			return true;
		}

		private void RegExBuilder_Load(object sender, System.EventArgs e)
		{
			try
			{
				errProvPattern.SetError(tbPattern, null);
				// Match is reset to DBNull so that results from an earlier test are not shown next
				// to a pattern that may since have changed.
				if (_ShapeTexts != null)
				{
					foreach (DataRow row in _ShapeTexts.Rows)
						row["Match"] = DBNull.Value;
				}
			}
			catch (VelteviaException pEx)
			{
				// Exceptions of the application's own type are traced; any other exception is
				// wrapped in one and passed to ProcessError. Every handler in this form follows
				// the same pattern.
				pEx.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException be = new VelteviaException(ex);
				be.ProcessError();
			}
		}

		private void btnTest_Click(object sender, System.EventArgs e)
		{
			try
			{
				TestPattern();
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
		/// An invalid pattern keeps the dialog open with the error mark set.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (TestPattern())
				{
					// btnOK has no DialogResult of its own, so OK is set here, and only when the
					// pattern compiles.
					this.DialogResult = DialogResult.OK;
					this.Close();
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
	}
}
