/*
 * Lets the user pick one date inside the MinValue to MaxValue range and hands it back in
 * AttrValue. Callers set the three properties before showing the form. Load applies them to the
 * calendar and moves an out-of-range value to MinValue. OK copies the selected day back before the
 * button's DialogResult closes the form.
 */
using System;
using System.Windows.Forms;

using TelveBex.Utility.Language;

namespace TelveBex.AttributesUI
{
	/// <summary>
	/// Dialog that picks a calendar attribute value between MinValue and MaxValue.
	/// </summary>
	public class frmEditAttributeCalendarValue : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MonthCalendar calValue;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private DateTime _MinValue = DateTimePicker.MinimumDateTime;
		private DateTime _MaxValue = DateTimePicker.MaximumDateTime;
		private DateTime _AttrValue = DateTime.Today;

		public frmEditAttributeCalendarValue()
		{
			InitializeComponent();
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.calValue = new System.Windows.Forms.MonthCalendar();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// calValue
			this.calValue.Location = new System.Drawing.Point(8, 8);
			this.calValue.MaxSelectionCount = 1;
			this.calValue.Name = "calValue";
			this.calValue.TabIndex = 0;
			// btnOK
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(8, 176);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(93, 176);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// frmEditAttributeCalendarValue
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(248, 208);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.calValue});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmEditAttributeCalendarValue";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Date";
			this.Load += new System.EventHandler(this.frmEditAttributeCalendarValue_Load);
			this.ResumeLayout(false);
		}
		#endregion

		public DateTime MinValue
		{
			get { return _MinValue; }
			set { _MinValue = value; }
		}

		public DateTime MaxValue
		{
			get { return _MaxValue; }
			set { _MaxValue = value; }
		}

		public DateTime AttrValue
		{
			get { return _AttrValue; }
			set { _AttrValue = value; }
		}

		/// <summary>
		/// The calendar is limited to the range; a value outside it starts at MinValue.
		/// </summary>
		private void frmEditAttributeCalendarValue_Load(object sender, System.EventArgs e)
		{
			// MinDate drops to the lowest allowed date first, so the new MaxDate cannot fall below
			// a higher MinDate left from before, which MonthCalendar rejects.
			calValue.MinDate = DateTimePicker.MinimumDateTime;
			calValue.MaxDate = _MaxValue.Date;
			calValue.MinDate = _MinValue.Date;
			// Full times are compared, not days. With MinValue at noon, a value at 9:00 on that
			// same day counts as outside and is replaced by MinValue.
			if (_AttrValue < _MinValue || _AttrValue > _MaxValue)
				_AttrValue = _MinValue;
			calValue.SetDate(_AttrValue.Date);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// MaxSelectionCount is 1, so SelectionStart is the one picked day.
			_AttrValue = calValue.SelectionStart;
		}
	}
}
