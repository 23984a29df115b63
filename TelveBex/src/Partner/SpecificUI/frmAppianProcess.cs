/*
 * A Windows Forms dialog that holds a process's model name, display name, priority, duration,
 * duration unit and description in properties the caller sets before showing it and reads
 * afterwards. The load handler copies those properties into the controls, binds both combo boxes
 * to localized lists and stores the selections actually shown. From then on each change handler
 * writes its control's value straight back to its property, while the _Loading flag keeps combo
 * events raised during loading from doing so. Both buttons only hide the form, so they differ just
 * in the DialogResult returned.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using System.Data;

namespace TelveBex.Partner.SpecificUI
{
	/// <summary>
	/// Dialog for editing the Appian process information of a Visio page.
	/// </summary>
	public class frmAppianProcess : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.TextBox txtModelName;
        private System.Windows.Forms.TextBox txtDisplayName;
        private System.Windows.Forms.ComboBox cmboPriority;
        private System.Windows.Forms.TextBox txtDuration;
        private System.Windows.Forms.ComboBox cmboDurationUnit;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblProcModel;
        private System.Windows.Forms.Label lblProcDisplay;
        private System.Windows.Forms.Label lblPriority;
        private System.Windows.Forms.Label lblDur;
        private System.Windows.Forms.Label lblDurUnit;
        private System.Windows.Forms.Label lblDesc;
    private System.Windows.Forms.ToolTip ttAppianProcess;
		
		#region Private Properties
        /// <summary>
        /// Defaults used when the caller sets nothing. The load handler replaces a unit or priority
        /// that matches no list item with its own fallback item.
        /// </summary>
        private int mDuration = 0;
        private String mDisplayName="name";
        private String mProcessName = "name";
        private String mDescription = "none";
        private String mDurationUnit="Day";
        private String mPriority = "";
		private String mVisioPageName = "";
        /// <summary>
        /// Filters key presses in the duration box; it is attached in the load handler.
        /// </summary>
        private KeyPressed myKeyPressedHandler = new KeyPressed();
        /// <summary>
        /// True only while the load handler fills the controls. The two combo handlers skip their
        /// write-back while it is set.
        /// </summary>
        private bool _Loading = false;
		#endregion

		#region public Accessors
		/// <summary>
		/// A whole number of DurationUnit units, set from the duration box as the user types.
		/// </summary>
		public int Duration
		{
			get
			{
                return this.mDuration;
			}
			set
			{
                this.mDuration = value;
			}
		}

        /// <summary>
        /// Filled from a multiline box that accepts Return, so the value can contain line breaks.
        /// </summary>
        public String Description
        {
            get
            {
                return this.mDescription;
            }
            set
            {
                this.mDescription = value;
            }
        }

        /// <summary>
        /// Shown in txtModelName and rewritten from it on every keystroke, so an emptied box leaves
        /// an empty name.
        /// </summary>
        public String ProcessName
        {
            get
            {
                return this.mProcessName;
            }
            set
            {
                this.mProcessName = value;
            }
        }

        public String DisplayName
        {
            get
            {
                return this.mDisplayName;
            }
            set
            {
                this.mDisplayName = value;
            }
        }

        /// <summary>
        /// Holds the name column of the selected listTimeUnits row, not the text the user sees.
        /// </summary>
        public String DurationUnit
        {
            get
            {
                return this.mDurationUnit;
            }
            set
            {
                this.mDurationUnit = value;
            }
        }

        /// <summary>
        /// Holds the name column of the selected listPriorities row, as with DurationUnit.
        /// </summary>
        public String Priority
        {
            get
            {
                return this.mPriority;
            }
            set
            {
                this.mPriority = value;
            }
        }

        

		/// <summary>
		/// Used only to build the window title in the load handler.
		/// </summary>
		public String VisioPageName
		{
			get
			{
				return this.mVisioPageName;
			}
			set
			{
				this.mVisioPageName = value;
			}
		}
		#endregion

		#region Constructor/Load/Click
		public frmAppianProcess()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// This runs after InitializeComponent so the controls exist when their language
			// strings are applied.
			GUILanguage.Instance.LoadLanguageStrings(this);
		}

        /// <summary>
        /// The components container owns the tooltip. The base Dispose releases the controls
        /// themselves.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
            if (disposing && components!= null)
                components.Dispose();
			base.Dispose( disposing );
		}

        /// <summary>
        /// The fixed items added to the two combo boxes here are superseded once the load handler
        /// sets their DataSource.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.txtModelName = new System.Windows.Forms.TextBox();
            this.lblProcModel = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.lblDesc = new System.Windows.Forms.Label();
            this.lblProcDisplay = new System.Windows.Forms.Label();
            this.txtDisplayName = new System.Windows.Forms.TextBox();
            this.lblPriority = new System.Windows.Forms.Label();
            this.cmboPriority = new System.Windows.Forms.ComboBox();
            this.txtDuration = new System.Windows.Forms.TextBox();
            this.lblDur = new System.Windows.Forms.Label();
            this.cmboDurationUnit = new System.Windows.Forms.ComboBox();
            this.lblDurUnit = new System.Windows.Forms.Label();
            this.ttAppianProcess = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btnHelp
            // 
            this.btnHelp.AccessibleDescription = "Help";
            this.btnHelp.AccessibleName = "Help";
            this.btnHelp.Location = new System.Drawing.Point(288, 368);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(72, 24);
            this.btnHelp.TabIndex = 8;
            this.btnHelp.Text = "Help";
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleDescription = "Cancel";
            this.btnCancel.AccessibleName = "Cancel";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(112, 368);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 24);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Use Default";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.AccessibleDescription = "OK";
            this.btnOK.AccessibleName = "OK";
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(200, 368);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 24);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // txtModelName
            // 
            this.txtModelName.AccessibleDescription = "Name";
            this.txtModelName.AccessibleName = "Name";
            this.txtModelName.Location = new System.Drawing.Point(144, 16);
            this.txtModelName.Name = "txtModelName";
            this.txtModelName.Size = new System.Drawing.Size(216, 20);
            this.txtModelName.TabIndex = 1;
            this.txtModelName.Text = "";
            this.txtModelName.TextChanged += new System.EventHandler(this.txtModelName_TextChanged);
            // 
            // lblProcModel
            // 
            this.lblProcModel.Location = new System.Drawing.Point(16, 16);
            this.lblProcModel.Name = "lblProcModel";
            this.lblProcModel.Size = new System.Drawing.Size(112, 16);
            this.lblProcModel.TabIndex = 27;
            this.lblProcModel.Text = "Process Model Name";
            this.lblProcModel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtDescription
            // 
            this.txtDescription.AcceptsReturn = true;
            this.txtDescription.AccessibleDescription = "Description";
            this.txtDescription.AccessibleName = "Description";
            this.txtDescription.Location = new System.Drawing.Point(16, 176);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(344, 176);
            this.txtDescription.TabIndex = 6;
            this.txtDescription.Text = "";
            this.txtDescription.TextChanged += new System.EventHandler(this.txtDescription_TextChanged);
            // 
            // lblDesc
            // 
            this.lblDesc.Location = new System.Drawing.Point(16, 152);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(64, 16);
            this.lblDesc.TabIndex = 26;
            this.lblDesc.Text = "Description";
            // 
            // lblProcDisplay
            // 
            this.lblProcDisplay.Location = new System.Drawing.Point(16, 48);
            this.lblProcDisplay.Name = "lblProcDisplay";
            this.lblProcDisplay.Size = new System.Drawing.Size(120, 16);
            this.lblProcDisplay.TabIndex = 28;
            this.lblProcDisplay.Text = "Process Display Name";
            this.lblProcDisplay.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtDisplayName
            // 
            this.txtDisplayName.Location = new System.Drawing.Point(144, 48);
            this.txtDisplayName.Name = "txtDisplayName";
            this.txtDisplayName.Size = new System.Drawing.Size(176, 20);
            this.txtDisplayName.TabIndex = 2;
            this.txtDisplayName.Text = "";
            this.txtDisplayName.TextChanged += new System.EventHandler(this.txtDisplayName_TextChanged);
            // 
            // lblPriority
            // 
            this.lblPriority.Location = new System.Drawing.Point(16, 80);
            this.lblPriority.Name = "lblPriority";
            this.lblPriority.Size = new System.Drawing.Size(56, 16);
            this.lblPriority.TabIndex = 30;
            this.lblPriority.Text = "Priority";
            // 
            // cmboPriority
            // 
            this.cmboPriority.DisplayMember = "Low";
            this.cmboPriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmboPriority.Items.AddRange(new object[] {
            "Low",
            "Medium",
            "High"});
            this.cmboPriority.Location = new System.Drawing.Point(144, 80);
            this.cmboPriority.Name = "cmboPriority";
            this.cmboPriority.Size = new System.Drawing.Size(80, 21);
            this.cmboPriority.TabIndex = 3;
            this.cmboPriority.ValueMember = "Low";
            this.cmboPriority.SelectedIndexChanged += new System.EventHandler(this.cmboPriority_SelectedIndexChanged);
            // 
            // txtDuration
            // 
            this.txtDuration.Location = new System.Drawing.Point(104, 112);
            this.txtDuration.Name = "txtDuration";
            this.txtDuration.Size = new System.Drawing.Size(48, 20);
            this.txtDuration.TabIndex = 4;
            this.txtDuration.Text = "0";
            this.txtDuration.TextChanged += new System.EventHandler(this.txtDuration_TextChanged);
            // 
            // lblDur
            // 
            this.lblDur.Location = new System.Drawing.Point(16, 112);
            this.lblDur.Name = "lblDur";
            this.lblDur.Size = new System.Drawing.Size(56, 16);
            this.lblDur.TabIndex = 5;
            this.lblDur.Text = "Duration";
            this.lblDur.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmboDurationUnit
            // 
            this.cmboDurationUnit.AccessibleDescription = "Duration Unit";
            this.cmboDurationUnit.AccessibleName = "Duration Unit";
            this.cmboDurationUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmboDurationUnit.Items.AddRange(new object[] {
            "Years",
            "Months",
            "Days",
            "Hours",
            "minutes",
            "seconds"});
            this.cmboDurationUnit.Location = new System.Drawing.Point(272, 112);
            this.cmboDurationUnit.Name = "cmboDurationUnit";
            this.cmboDurationUnit.Size = new System.Drawing.Size(80, 21);
            this.cmboDurationUnit.TabIndex = 5;
            this.cmboDurationUnit.SelectedIndexChanged += new System.EventHandler(this.cmboDurationUnit_SelectedIndexChanged);
            // 
            // lblDurUnit
            // 
            this.lblDurUnit.Location = new System.Drawing.Point(184, 112);
            this.lblDurUnit.Name = "lblDurUnit";
            this.lblDurUnit.Size = new System.Drawing.Size(80, 16);
            this.lblDurUnit.TabIndex = 6;
            this.lblDurUnit.Text = "Duration Unit";
            this.lblDurUnit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // frmAppianProcess
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(378, 408);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.cmboPriority);
            this.Controls.Add(this.lblPriority);
            this.Controls.Add(this.txtDisplayName);
            this.Controls.Add(this.lblProcDisplay);
            this.Controls.Add(this.txtModelName);
            this.Controls.Add(this.lblProcModel);
            this.Controls.Add(this.lblDesc);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.cmboDurationUnit);
            this.Controls.Add(this.lblDur);
            this.Controls.Add(this.txtDuration);
            this.Controls.Add(this.lblDurUnit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAppianProcess";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "  Appian Process Information";
            this.Load += new System.EventHandler(this.frmAppianProcess_Load);
            this.ResumeLayout(false);

        }
        #endregion
		

		/// <summary>
		/// Exceptions thrown here are reported and swallowed, so the dialog still opens, showing
		/// whatever controls were filled before the failure.
		/// </summary>
		private void frmAppianProcess_Load(object sender, System.EventArgs e)
		{
			try
			{
                // Because when you put information into a combo box when showing the dialog 
                // the _Loading variable is used to not to update the project propertiy during
                // the form load process. If the variable is not true, setting a value is assigned
                // to the project but the project information is not in sync with the GUI.
                _Loading = true;
				
				// The title is the localized prefix followed by the page name.
				this.Text = GUILanguage.Instance.GetMessageString("titleAppian")+this.VisioPageName;
				// Only allow numbers
                txtDuration.KeyPress += new KeyPressEventHandler(myKeyPressedHandler.CheckInput_KeyPress);

                // The text boxes are not guarded by _Loading. Their TextChanged handlers write
                // back the same values, so the properties stay unchanged.
                txtModelName.Text = this.ProcessName;
                txtDisplayName.Text = this.DisplayName;
                // Duration is an int, so this text always parses back in txtDuration_TextChanged.
                txtDuration.Text = this.Duration.ToString();

              
                // The returned table is expected to have a name column for stored values and a
                // value column for display text, matching the members set below.
                DataTable dt = GUILanguage.Instance.GetListSource("listTimeUnits");
                // Binding a list and setting SelectedValue raise SelectedIndexChanged. _Loading
                // keeps those events from writing DurationUnit and Priority; the shown selection
                // is stored explicitly below.
                cmboDurationUnit.DataSource = dt;
                cmboDurationUnit.ValueMember = "name";
                cmboDurationUnit.DisplayMember = "value";
                // Select the caller's item, or a default item by its value, and store what is shown
                if (cmboDurationUnit.DataSource != null)
                {
                    // For example, DurationUnit "Hours" selects the row named "Hours". A value
                    // that no row has leaves SelectedIndex at -1, which triggers the fallback.
                    cmboDurationUnit.SelectedValue = this.DurationUnit ?? "Days";
                    if (cmboDurationUnit.SelectedIndex < 0)
                        cmboDurationUnit.SelectedValue = "Days";
                    // If the fallback also matches no row, SelectedValue is null and DurationUnit
                    // keeps the caller's value.
                    if (cmboDurationUnit.SelectedValue != null)
                        this.DurationUnit = cmboDurationUnit.SelectedValue.ToString();
                }


                // The same table variable is reused for the priority list. Its binding follows the
                // same steps as the unit list.
                dt = GUILanguage.Instance.GetListSource("listPriorities");
                cmboPriority.DataSource = dt;
                cmboPriority.ValueMember = "name";
                cmboPriority.DisplayMember = "value";
                // Select the caller's item, or a default item by its value, and store what is shown
                if (cmboPriority.DataSource != null)
                {
                    // An empty Priority, its default, is not caught by ?? and falls through to the
                    // SelectedIndex check instead.
                    cmboPriority.SelectedValue = this.Priority ?? "Medium";
                    if (cmboPriority.SelectedIndex < 0)
                        cmboPriority.SelectedValue = "Medium";
                    if (cmboPriority.SelectedValue != null)
                        this.Priority = cmboPriority.SelectedValue.ToString();
                }

                // The description is filled after the combos, but it is not guarded by _Loading
                // either, since its handler writes back the same text.
                txtDescription.Text = this.Description; 

                // From here on, combo selections made by the user write through to Priority and
                // DurationUnit.
                _Loading = false;
			}
			catch (VelteviaException err)
			{
				err.TraceError();
			}
			catch (Exception ex)
			{
				VelteviaException err = new VelteviaException(ex);
				err.ProcessError();
			}
		}

        private void txtModelName_TextChanged(object sender, System.EventArgs e)
        {
            this.ProcessName = txtModelName.Text;
        }

        private void txtDisplayName_TextChanged(object sender, System.EventArgs e)
        {
            this.DisplayName = txtDisplayName.Text;
        }


        /// <summary>
        /// After loading, a selection always exists because DropDownList allows no free text, so
        /// SelectedValue is read without a null check.
        /// </summary>
        private void cmboPriority_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!_Loading)
            {

                // SelectedValue comes from the list's name column because ValueMember is set to
                // name.
                this.Priority = this.cmboPriority.SelectedValue.ToString();
            }
            
        }

        /// <summary>
        /// Runs once during loading when the box is filled from Duration, and again on each edit.
        /// </summary>
        private void txtDuration_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Text that doesn't parse, such as an empty box or 2147483648, throws. The error
                // is reported and Duration keeps its last value.
                this.Duration = Convert.ToInt32(txtDuration.Text);
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
            }
        }

        /// <summary>
        /// Mirrors the priority handler: it stores the name column of the chosen unit row once
        /// loading is over.
        /// </summary>
        private void cmboDurationUnit_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!_Loading)
            {

                this.DurationUnit = this.cmboDurationUnit.SelectedValue.ToString();
            }
            
        }


        /// <summary>
        /// Every edit, including pasted or multi-line text, replaces Description immediately.
        /// </summary>
        private void txtDescription_TextChanged(object sender, System.EventArgs e)
        {
            this.Description = txtDescription.Text;
        }

        /// <summary>
        /// The properties are already updated as the user edits. OK and Use Default differ only in
        /// the DialogResult the caller sees.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
             // The form is only hidden, not disposed, so the caller can read the properties after
             // it returns.
             Hide();
        }

       
        /// <summary>
        /// The designer gives this button DialogResult.Cancel, so the caller sees Cancel even
        /// though the properties already hold any edits made.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            Hide();
        }
    }
}
