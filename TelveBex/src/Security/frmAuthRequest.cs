/*
 * Collects the user's contact details and a chosen licence action, shows the request code that
 * Connect.SoftSecurity produces for that action, and either builds an activation request mail or
 * applies an activation code the user enters. Load binds the action list to the combo, then clears
 * the loading flag and sets a selection; that runs the selection handler, which fetches the
 * request or confirmation code and calls updateActivationInfo to set the code box and the button.
 * The email button checks the fields, hands a mailto URL to the shell and can also write the same
 * text to a file opened in WordPad. The activation button passes the entered code to
 * Connect.SoftSecurity. It then refreshes the controls and the status line from the flags held
 * there, such as bRecovered and bDeactivated.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Data;
using TelveBex.Reporting;
using TelveBex.Utility;
using Language = TelveBex.Utility.Language;
using TelveBex.Engine.Context;
using System.IO;


namespace TelveBex.Security
{
	/// <summary>
	/// Licence request dialog. Action IDs come from the combo's AuthID column: -1 is the
	/// placeholder, 0 is recovery and 4 is deactivation.
	/// </summary>
	public class frmAuthRequest : System.Windows.Forms.Form
	{
		/// <summary>
		/// Read-only. The selection handler fills it with the request code for the chosen action,
		/// or with the confirmation code for action 4 after deactivation. The email button will not
		/// run while it is empty.
		/// </summary>
		public System.Windows.Forms.TextBox textBoxAuthRequestCode;
		public System.Windows.Forms.TextBox textBoxName;
		public System.Windows.Forms.TextBox textBoxEMail;
		public System.Windows.Forms.TextBox textBoxAddress1;
		public System.Windows.Forms.TextBox textBoxAddress2;
		public System.Windows.Forms.TextBox textBoxCountry;
		public System.Windows.Forms.TextBox textBoxCompany;
		public System.Windows.Forms.TextBox textBoxPhone;
        /// <summary>
        /// Takes the code the user enters. updateActivationInfo disables it and puts a fixed text
        /// in it for action 4 and for actions that are already active.
        /// </summary>
        public System.Windows.Forms.TextBox textBoxActivationCode;
        /// <summary>
        /// Bound in Load to a DataTable view, with AuthID as the value and Desc as the display
        /// text. Its Text, which is the description and not the ID, is written into the email.
        /// </summary>
        public System.Windows.Forms.ComboBox cmboAuthReqCode;
        /// <summary>
        /// Supplies the version string used in the mail subject and body. The email button also
        /// stores the entered name in its User.
        /// </summary>
        private ExportContext VelteviaContext = new ExportContext();
        /// <summary>
        /// Its VendorSupport and VendorActivation addresses replace the defaults when they are not
        /// empty. Vendor is written into the mail subject.
        /// </summary>
        private VendorContext VendorContext = new VendorContext();
        private GUIContext GuiContext = new GUIContext();
        /// <summary>
        /// Starts true so that selection events raised before Load finishes are ignored.
        /// </summary>
        private bool loading = true;
        private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnActivationCode;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.Label lblAddressLine1;
		private System.Windows.Forms.Label lblAddressLine2;
		private System.Windows.Forms.Label lblCompany;
		private System.Windows.Forms.Label lblPhone;
		private System.Windows.Forms.Label lblAuthorize;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ToolTip ttAuthRequest;
		private System.Windows.Forms.Label lblActivation;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblDate;
        private System.Windows.Forms.Label lblStep1;
        private System.Windows.Forms.Button btnEmail;
		private System.Windows.Forms.Label lblIWouldLike;
		private System.Windows.Forms.Label lblStep2;
		private System.Windows.Forms.Label lblStep3;
		private System.Windows.Forms.Label lblStep4;
        private Label lblStep5;
        private Label lblCountry;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// MaxLength is 4. When it is not empty, it is written in parentheses before the phone
        /// number in the mail.
        /// </summary>
        private TextBox textBoxPhoneExtension;
        /// <summary>
        /// The form is fully built and its strings are localized before Load runs, so Load can read
        /// the combo text from the designer.
        /// </summary>
        public frmAuthRequest()
        {
            try
            {

                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();
                // Runs after InitializeComponent because it rewrites the texts of the controls
                // created there.
                Language.GUILanguage.Instance.LoadLanguageStrings(this);
            }
            catch (VelteviaException error)
            {
                // A VelteviaException is only traced here and then passed to the caller; it is not
                // wrapped a second time.
                error.TraceError();
                throw error;
            }
            catch (Exception error)
            {
                // Any other exception is wrapped and processed, then thrown so the caller never
                // gets a half-built form.
                VelteviaException velteviaError = new VelteviaException(error);
                velteviaError.ProcessError();
                throw velteviaError;
            }
        }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true only for an explicit Dispose call, so the designer components are
			// released only then and not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base class releases the form's window handle and its child controls.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAuthRequest));
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblAuthorize = new System.Windows.Forms.Label();
            this.textBoxAuthRequestCode = new System.Windows.Forms.TextBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.textBoxEMail = new System.Windows.Forms.TextBox();
            this.textBoxAddress1 = new System.Windows.Forms.TextBox();
            this.textBoxAddress2 = new System.Windows.Forms.TextBox();
            this.textBoxCompany = new System.Windows.Forms.TextBox();
            this.textBoxPhone = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.lblEmail = new System.Windows.Forms.Label();
            this.lblAddressLine1 = new System.Windows.Forms.Label();
            this.lblAddressLine2 = new System.Windows.Forms.Label();
            this.lblCompany = new System.Windows.Forms.Label();
            this.lblPhone = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblStep1 = new System.Windows.Forms.Label();
            this.btnActivationCode = new System.Windows.Forms.Button();
            this.ttAuthRequest = new System.Windows.Forms.ToolTip(this.components);
            this.lblActivation = new System.Windows.Forms.Label();
            this.textBoxActivationCode = new System.Windows.Forms.TextBox();
            this.cmboAuthReqCode = new System.Windows.Forms.ComboBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblDate = new System.Windows.Forms.Label();
            this.btnEmail = new System.Windows.Forms.Button();
            this.lblIWouldLike = new System.Windows.Forms.Label();
            this.lblStep2 = new System.Windows.Forms.Label();
            this.lblStep3 = new System.Windows.Forms.Label();
            this.lblStep4 = new System.Windows.Forms.Label();
            this.lblStep5 = new System.Windows.Forms.Label();
            this.lblCountry = new System.Windows.Forms.Label();
            this.textBoxCountry = new System.Windows.Forms.TextBox();
            this.textBoxPhoneExtension = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(304, 512);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 23);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "Close";
            // 
            // lblAuthorize
            // 
            this.lblAuthorize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAuthorize.Location = new System.Drawing.Point(8, 316);
            this.lblAuthorize.Name = "lblAuthorize";
            this.lblAuthorize.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblAuthorize.Size = new System.Drawing.Size(184, 40);
            this.lblAuthorize.TabIndex = 31;
            this.lblAuthorize.Text = "Authorization Request Code*:";
            this.lblAuthorize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBoxAuthRequestCode
            // 
            this.textBoxAuthRequestCode.Location = new System.Drawing.Point(200, 326);
            this.textBoxAuthRequestCode.Name = "textBoxAuthRequestCode";
            this.textBoxAuthRequestCode.ReadOnly = true;
            this.textBoxAuthRequestCode.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.textBoxAuthRequestCode.Size = new System.Drawing.Size(184, 20);
            this.textBoxAuthRequestCode.TabIndex = 9;
            this.textBoxAuthRequestCode.Text = "";
            this.textBoxAuthRequestCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(200, 56);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(184, 20);
            this.textBoxName.TabIndex = 1;
            this.textBoxName.Text = "";
            // 
            // textBoxEMail
            // 
            this.textBoxEMail.Location = new System.Drawing.Point(200, 88);
            this.textBoxEMail.Name = "textBoxEMail";
            this.textBoxEMail.Size = new System.Drawing.Size(184, 20);
            this.textBoxEMail.TabIndex = 2;
            this.textBoxEMail.Text = "";
            // 
            // textBoxAddress1
            // 
            this.textBoxAddress1.Location = new System.Drawing.Point(200, 120);
            this.textBoxAddress1.Name = "textBoxAddress1";
            this.textBoxAddress1.Size = new System.Drawing.Size(184, 20);
            this.textBoxAddress1.TabIndex = 3;
            this.textBoxAddress1.Text = "";
            // 
            // textBoxAddress2
            // 
            this.textBoxAddress2.Location = new System.Drawing.Point(200, 152);
            this.textBoxAddress2.Name = "textBoxAddress2";
            this.textBoxAddress2.Size = new System.Drawing.Size(184, 20);
            this.textBoxAddress2.TabIndex = 4;
            this.textBoxAddress2.Text = "";
            // 
            // textBoxCompany
            // 
            this.textBoxCompany.Location = new System.Drawing.Point(200, 216);
            this.textBoxCompany.Name = "textBoxCompany";
            this.textBoxCompany.Size = new System.Drawing.Size(184, 20);
            this.textBoxCompany.TabIndex = 6;
            this.textBoxCompany.Text = "";
            // 
            // textBoxPhone
            // 
            this.textBoxPhone.Location = new System.Drawing.Point(248, 248);
            this.textBoxPhone.Name = "textBoxPhone";
            this.textBoxPhone.Size = new System.Drawing.Size(136, 20);
            this.textBoxPhone.TabIndex = 7;
            this.textBoxPhone.Text = "";
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(144, 56);
            this.lblName.Name = "lblName";
            this.lblName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblName.Size = new System.Drawing.Size(48, 16);
            this.lblName.TabIndex = 22;
            this.lblName.Text = "Name*:";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblEmail
            // 
            this.lblEmail.Location = new System.Drawing.Point(144, 88);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblEmail.Size = new System.Drawing.Size(48, 16);
            this.lblEmail.TabIndex = 23;
            this.lblEmail.Text = "e-mail*:";
            this.lblEmail.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblAddressLine1
            // 
            this.lblAddressLine1.Location = new System.Drawing.Point(16, 120);
            this.lblAddressLine1.Name = "lblAddressLine1";
            this.lblAddressLine1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblAddressLine1.Size = new System.Drawing.Size(176, 16);
            this.lblAddressLine1.TabIndex = 24;
            this.lblAddressLine1.Text = "Address line 1:";
            this.lblAddressLine1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblAddressLine2
            // 
            this.lblAddressLine2.Location = new System.Drawing.Point(16, 152);
            this.lblAddressLine2.Name = "lblAddressLine2";
            this.lblAddressLine2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblAddressLine2.Size = new System.Drawing.Size(176, 16);
            this.lblAddressLine2.TabIndex = 25;
            this.lblAddressLine2.Text = "City, State Zip*:";
            this.lblAddressLine2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCompany
            // 
            this.lblCompany.Location = new System.Drawing.Point(16, 216);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCompany.Size = new System.Drawing.Size(176, 16);
            this.lblCompany.TabIndex = 27;
            this.lblCompany.Text = "Company*:";
            this.lblCompany.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPhone
            // 
            this.lblPhone.Location = new System.Drawing.Point(16, 248);
            this.lblPhone.Name = "lblPhone";
            this.lblPhone.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPhone.Size = new System.Drawing.Size(176, 16);
            this.lblPhone.TabIndex = 28;
            this.lblPhone.Text = "Phone:";
            this.lblPhone.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(16, 56);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(128, 48);
            this.pictureBox1.TabIndex = 21;
            this.pictureBox1.TabStop = false;
            // 
            // lblStep1
            // 
            this.lblStep1.Location = new System.Drawing.Point(16, 16);
            this.lblStep1.Name = "lblStep1";
            this.lblStep1.Size = new System.Drawing.Size(376, 32);
            this.lblStep1.TabIndex = 21;
            this.lblStep1.Text = "Step 1: Please fill in all data with appropriate information (fields with an * ar" +
                "e necessary for e-mail activations.)";
            // 
            // btnActivationCode
            // 
            this.btnActivationCode.Location = new System.Drawing.Point(200, 456);
            this.btnActivationCode.Name = "btnActivationCode";
            this.btnActivationCode.Size = new System.Drawing.Size(184, 23);
            this.btnActivationCode.TabIndex = 12;
            this.btnActivationCode.Text = "Activate Code";
            this.btnActivationCode.Click += new System.EventHandler(this.btnActivationCode_Click);
            // 
            // lblActivation
            // 
            this.lblActivation.Location = new System.Drawing.Point(16, 424);
            this.lblActivation.Name = "lblActivation";
            this.lblActivation.Size = new System.Drawing.Size(176, 23);
            this.lblActivation.TabIndex = 34;
            this.lblActivation.Text = "Activation Code:";
            this.lblActivation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBoxActivationCode
            // 
            this.textBoxActivationCode.Location = new System.Drawing.Point(200, 424);
            this.textBoxActivationCode.Name = "textBoxActivationCode";
            this.textBoxActivationCode.Size = new System.Drawing.Size(184, 20);
            this.textBoxActivationCode.TabIndex = 11;
            this.textBoxActivationCode.Text = "";
            // 
            // cmboAuthReqCode
            // 
            this.cmboAuthReqCode.Location = new System.Drawing.Point(200, 296);
            this.cmboAuthReqCode.Name = "cmboAuthReqCode";
            this.cmboAuthReqCode.Size = new System.Drawing.Size(184, 21);
            this.cmboAuthReqCode.TabIndex = 8;
            this.cmboAuthReqCode.Text = "Select an Action";
            this.cmboAuthReqCode.SelectedIndexChanged += new System.EventHandler(this.cmboAuthReqCode_SelectedIndexChanged);
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(8, 464);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(184, 16);
            this.lblStatus.TabIndex = 35;
            this.lblStatus.Text = "Status";
            // 
            // lblDate
            // 
            this.lblDate.Location = new System.Drawing.Point(8, 520);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new System.Drawing.Size(280, 16);
            this.lblDate.TabIndex = 37;
            this.lblDate.Text = "Important Date";
            // 
            // btnEmail
            // 
            this.btnEmail.Location = new System.Drawing.Point(280, 352);
            this.btnEmail.Name = "btnEmail";
            this.btnEmail.Size = new System.Drawing.Size(104, 24);
            this.btnEmail.TabIndex = 10;
            this.btnEmail.Text = "Create an Email";
            this.btnEmail.Click += new System.EventHandler(this.btnEmail_Click);
            // 
            // lblIWouldLike
            // 
            this.lblIWouldLike.Location = new System.Drawing.Point(16, 296);
            this.lblIWouldLike.Name = "lblIWouldLike";
            this.lblIWouldLike.Size = new System.Drawing.Size(176, 16);
            this.lblIWouldLike.TabIndex = 30;
            this.lblIWouldLike.Text = "I would like to ";
            this.lblIWouldLike.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblStep2
            // 
            this.lblStep2.Location = new System.Drawing.Point(8, 272);
            this.lblStep2.Name = "lblStep2";
            this.lblStep2.Size = new System.Drawing.Size(376, 23);
            this.lblStep2.TabIndex = 29;
            this.lblStep2.Text = "Step 2: Select an action to receive the corresponding request code.";
            // 
            // lblStep3
            // 
            this.lblStep3.Location = new System.Drawing.Point(8, 360);
            this.lblStep3.Name = "lblStep3";
            this.lblStep3.Size = new System.Drawing.Size(256, 16);
            this.lblStep3.TabIndex = 32;
            this.lblStep3.Text = "Step 3: Submit information to Lornerio.";
            // 
            // lblStep4
            // 
            this.lblStep4.Location = new System.Drawing.Point(8, 392);
            this.lblStep4.Name = "lblStep4";
            this.lblStep4.Size = new System.Drawing.Size(376, 24);
            this.lblStep4.TabIndex = 33;
            this.lblStep4.Text = "Step 4: Enter in the Activation code obtained from Lornerio to perform the requeste" +
                "d action.";
            // 
            // lblStep5
            // 
            this.lblStep5.Location = new System.Drawing.Point(8, 488);
            this.lblStep5.Name = "lblStep5";
            this.lblStep5.Size = new System.Drawing.Size(376, 16);
            this.lblStep5.TabIndex = 36;
            this.lblStep5.Text = "Step 5: After activations, make sure you restart Visio to apply new status.";
            // 
            // lblCountry
            // 
            this.lblCountry.Location = new System.Drawing.Point(8, 184);
            this.lblCountry.Name = "lblCountry";
            this.lblCountry.Size = new System.Drawing.Size(184, 16);
            this.lblCountry.TabIndex = 26;
            this.lblCountry.Text = "Country*:";
            this.lblCountry.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBoxCountry
            // 
            this.textBoxCountry.Location = new System.Drawing.Point(200, 184);
            this.textBoxCountry.Name = "textBoxCountry";
            this.textBoxCountry.Size = new System.Drawing.Size(184, 20);
            this.textBoxCountry.TabIndex = 5;
            this.textBoxCountry.Text = "";
            // 
            // textBoxPhoneExtension
            // 
            this.textBoxPhoneExtension.Location = new System.Drawing.Point(200, 248);
            this.textBoxPhoneExtension.MaxLength = 4;
            this.textBoxPhoneExtension.Name = "textBoxPhoneExtension";
            this.textBoxPhoneExtension.Size = new System.Drawing.Size(40, 20);
            this.textBoxPhoneExtension.TabIndex = 38;
            this.textBoxPhoneExtension.Text = "";
            // 
            // frmAuthRequest
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(402, 544);
            this.Controls.Add(this.textBoxPhoneExtension);
            this.Controls.Add(this.textBoxCountry);
            this.Controls.Add(this.textBoxActivationCode);
            this.Controls.Add(this.textBoxPhone);
            this.Controls.Add(this.textBoxCompany);
            this.Controls.Add(this.textBoxAddress2);
            this.Controls.Add(this.textBoxAddress1);
            this.Controls.Add(this.textBoxEMail);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.textBoxAuthRequestCode);
            this.Controls.Add(this.lblCountry);
            this.Controls.Add(this.lblStep5);
            this.Controls.Add(this.lblStep4);
            this.Controls.Add(this.lblStep3);
            this.Controls.Add(this.lblStep2);
            this.Controls.Add(this.lblIWouldLike);
            this.Controls.Add(this.btnEmail);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.cmboAuthReqCode);
            this.Controls.Add(this.lblActivation);
            this.Controls.Add(this.btnActivationCode);
            this.Controls.Add(this.lblStep1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblPhone);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.lblAddressLine2);
            this.Controls.Add(this.lblAddressLine1);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblAuthorize);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAuthRequest";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = " Authorization Request Code";
            this.Load += new System.EventHandler(this.frmAuthRequest_Load);
            this.ResumeLayout(false);

        }
		#endregion

        public bool IsEmail(string input) 
		{
			bool retValue = true;

			// test to see if textbox is a valid e-mail address
			Regex r = new Regex(@"^\w+(\.\w+)*@\w+\.\w+(\.\w+)*$");
			retValue = r.IsMatch(input);
			// An empty input gives false.
			if (input == "") retValue = false;

			return retValue;
		}

		/// <summary>
		/// The checks run in a fixed order, and the first one that fails shows its message and
		/// returns: required fields, then the email format, then the request code. If all pass, the
		/// mail text is built, the mail client is started, and the user is asked whether the mail
		/// worked.
		/// </summary>
		private void btnEmail_Click(object sender, System.EventArgs e)
		{
			if (this.textBoxName.Text == "" || this.textBoxCompany.Text == ""  || this.textBoxAddress2.Text == ""  || this.textBoxCountry.Text == "" ) 
			{
				MessageBox.Show((string)Language.GUILanguage.Instance.GetMessageString("InvalidData")); 
				return;
			}
			else if (!IsEmail(this.textBoxEMail.Text))
			{
				// A missing or malformed address stops the method here, before any mail text is
				// built.
				MessageBox.Show((string)Language.GUILanguage.Instance.GetMessageString("InvalidEmail")); 
				return;
			}
			else if (this.textBoxAuthRequestCode.Text == "" || cmboAuthReqCode.Text == "" )
			{
				// The placeholder -1 leaves the request code box empty, and so does action 4
				// before deactivation, so both end here.
				MessageBox.Show((string)Language.GUILanguage.Instance.GetMessageString("InvalidAC")); 
				return;
			}
			else
			{
				string support = "support@vendor.example";
				// A non-empty vendor support address replaces the default before it is put into
				// the explanation text.
				if (VendorContext.VendorSupport != "" ) support = VendorContext.VendorSupport;
				// In the OEM build the default support address is blanked instead of being written
				// into the text. A vendor-specific address is always kept.
				if ( support == "support@vendor.example" && GUIContext.OEMVersion == true) support = "";

				// The entered name is stored in the export context as the user before the mail is
				// composed, even if starting the mail client fails later.
				VelteviaContext.User = this.textBoxName.Text;
				// Provides the OS, host application and environment version lines at the end of
				// the body.
				Reporting.Debug VersionInfo = new Reporting.Debug();
				// A variant of the body with <BR> breaks, built in the same field order as the
				// mailto body below.
				string emailtext = ((string)Language.GUILanguage.Instance.GetMessageString("emlExplanation")).Replace("[*Support*]",support) + " <BR> <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlSalutation") + "<BR>";
				
				// The combo Text is the localized description of the action, for example the
				// ACSelect or AC0 string, not its numeric AuthID.
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlAction") + " "+ this.cmboAuthReqCode.Text +" <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlAuthorize") + " "+ this.textBoxAuthRequestCode.Text +" <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlName") + " "+ this.textBoxName.Text +" <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlEmail") + " "+ this.textBoxEMail.Text +" <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlAddressLine1") + " "+ this.textBoxAddress1.Text +" <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlAddressLine2") + " "+ this.textBoxAddress2.Text +" <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlCountry") + " "+ this.textBoxCountry.Text+" <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlCompany") + " "+ this.textBoxCompany.Text +" <BR>";
                
                // A non-empty extension is written in parentheses before the number; extension
                // "49" and phone "1234" give "(49) 1234".
                if (textBoxPhoneExtension.Text != string.Empty)
                {
                    emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlPhone") + " (" + this.textBoxPhoneExtension.Text + ") " + this.textBoxPhone.Text + " <BR>";
                }
                else
                {
                    emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlPhone") + " " + this.textBoxPhone.Text + " <BR>";
                }

				// DateTime.Now.ToString uses the current culture, so the date format follows the
				// user's settings.
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlDate") + " "+ System.DateTime.Now.ToString() +" <BR>";

				// Same version string that goes into the mail subject below.
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlBVersion") + " "+ VelteviaContext.GetVersionString +" <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlOSVersion") + " "+ VersionInfo.GetOSVersion() +" <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlVVersion") + " "+ VersionInfo.GetVisioVersion() +" <BR>";
				emailtext = emailtext + Language.GUILanguage.Instance.GetMessageString("emlEnvironment") +" "+ VersionInfo.GetENVersion();


				// This body goes into a mailto URL, so line breaks are written as %0D%0A percent
				// escapes rather than raw characters.
				string emailtextmailto = ((string)Language.GUILanguage.Instance.GetMessageString("emlExplanation")).Replace("[*Support*]",support) + "%0D%0D";
				// From here on each field is one line ending in %0D%0A, in the same order as the
				// <BR> variant above.
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlSalutation") + "%0D%0A%0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlAction") + " "+ this.cmboAuthReqCode.Text +" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlAuthorize") + " "+ this.textBoxAuthRequestCode.Text +" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlName") + " "+ this.textBoxName.Text +" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlEmail") + " "+ this.textBoxEMail.Text +" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlAddressLine1") + " "+ this.textBoxAddress1.Text +" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlAddressLine2") + " "+ this.textBoxAddress2.Text +" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlCountry") + " "+ this.textBoxCountry.Text+" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlCompany") + " "+ this.textBoxCompany.Text +" %0D%0A";

                if (textBoxPhoneExtension.Text != string.Empty)
                {
                    emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlPhone") + " (" + this.textBoxPhoneExtension.Text + ") " + this.textBoxPhone.Text + " %0D%0A";
                }
                else
                {
                    emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlPhone") + " " + this.textBoxPhone.Text + " %0D%0A";
                }

				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlDate") + " "+ System.DateTime.Now.ToString() +" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlBVersion") + " "+  VelteviaContext.GetVersionString +" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlOSVersion") + " "+ VersionInfo.GetOSVersion() +" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlVVersion") + " "+ VersionInfo.GetVisioVersion() +" %0D%0A";
				emailtextmailto = emailtextmailto + Language.GUILanguage.Instance.GetMessageString("emlEnvironment") +" "+ VersionInfo.GetENVersion();

				// The default activation address, replaced below by the vendor's address when that
				// is set.
				string emailaddy = "activation@vendor.example";
				if (VendorContext.VendorActivation != "") emailaddy = VendorContext.VendorActivation;

                // The product name comes from the localized strings, so the subject follows the UI
                // language.
                string prodname = (string)Language.GUILanguage.Instance.GetMessageString("ProductName");
                // In the OEM build only the default product name is shortened for the subject; a
                // localized name is kept.
                if (GUIContext.OEMVersion == true && prodname == "Lornerio Veltevia Exporter") prodname = "ZBE";

				// In the OEM build with no vendor address, the recipient is left empty, so the
				// mail client opens without a To address.
				if ( emailaddy == "activation@vendor.example" && GUIContext.OEMVersion == true)  emailaddy = "";

				try
				{

					// Records the full request body in the event log as Information.
					LornerioEventLog log = new LornerioEventLog();
					// Logged before the mail client starts. If the log write throws, the mail
					// client is not started.
					log.WriteToLog(emailtextmailto.ToString(), "Information");

					// The subject is the product name, "v" and the version, then the vendor and
					// "activation request". For example, name "ZBE", version "2.1" and vendor "X"
					// give "ZBE v2.1 - X activation request".
					string urlString = "mailto:"+emailaddy+"?subject="+ prodname +" v"+VelteviaContext.GetVersionString+" - "+VendorContext.Vendor.ToString()+" activation request";
					// The body already holds its line breaks as percent escapes, so it is appended
					// without further encoding.
					urlString = urlString + "&body=" + emailtextmailto;
					
					// Raw CR/LF that come from localized strings or user text are escaped too, so
					// they cannot break the URL.
					Process.Start(urlString.Replace("\r","%0D").Replace("\n","%0A"));
				}
				catch (Exception error)
				{
					// A failure to log or to start the mail client is reported with error string 9
					// and does not end the method; the check dialog below still appears.
					VelteviaException velteviaError = new VelteviaException(error, Language.GUILanguage.Instance.GetErrorString((int)9));
					velteviaError.ProcessError();	}

				try
				{
					// Starts true, so any result except an explicit "No" skips the file fallback.
					bool choice = true;
					// Only "No" counts as a failed mail; "Yes" and "Cancel" both skip the text
					// file.
					choice = !(DialogResult.No == MessageBox.Show((string)Language.GUILanguage.Instance.GetMessageString("msgEmailCheck"), (string)Language.GUILanguage.Instance.GetMessageString("titleEmailCheck"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning));
					
					if (!choice) 
					{
						// No separator is inserted, so the install directory must end with one.
						// File.CreateText overwrites an earlier email.txt.
						string tmpFile = ExportContext.GetInstallDirectory + "email.txt";
						// Creates the file, or empties it if it exists, in the install directory.
						StreamWriter sw = File.CreateText(tmpFile);
						// In the OEM build with no vendor address, the file names the OEM
						// replacement address as the recipient.
						if (emailaddy == "activation@vendor.example" && GUIContext.OEMVersion == true) emailaddy = GUIContext.OEMLornerioReplace;
						// Turns the percent escapes back into real line breaks for the text file.
						sw.WriteLine(emailtextmailto.Replace("%0D","\r").Replace("%0A","\n") + "\r\n\r\n" +  Language.GUILanguage.Instance.GetMessageString("emlSendTo") +" "+ emailaddy); 

						// The text is flushed and the file closed before WordPad opens it, so
						// WordPad sees the complete text.
						sw.Flush(); 
						sw.Close();

						// Quoted so that an install path with spaces reaches WordPad as a single
						// argument.
						string param = "\"" + tmpFile + "\"";
						// WordPad gets the file so the user can copy the request into a mail by
						// hand.
						System.Diagnostics.Process.Start("WordPad.exe",param);
					}
				}
				catch (Exception error)
				{
					// Errors from writing the file or starting WordPad are reported in the same
					// way as mail errors, and the dialog stays open.
					VelteviaException velteviaError = new VelteviaException(error, Language.GUILanguage.Instance.GetErrorString((int)9));
					velteviaError.ProcessError();	}
			}
		}

		/// <summary>
		/// Applies the entered code, or runs the deactivation when action 4 is shown, then
		/// refreshes the controls and the status for the selected action. Errors are traced or
		/// processed here and are not passed on.
		/// </summary>
		private void btnActivationCode_Click(object sender, System.EventArgs e)
		{
            try
            {
                // The entered code is passed in before the deactivation request, which runs only
                // in the 4 mode.
                Connect.SoftSecurity.InputActivationCode(this.textBoxActivationCode.Text);

                // Deactivation mode is detected by the button caption, which updateActivationInfo
                // sets to "DAbtn" only for AuthID 4. Changing that caption or its string breaks
                // this branch.
                if (this.btnActivationCode.Text == (string)Language.GUILanguage.Instance.GetMessageString("DAbtn"))
                {
                    // After this call bDeactivated tells whether the deactivation took effect.
                    Connect.SoftSecurity.DoDeactivationRequest();

                    if (Connect.SoftSecurity.bDeactivated)
                    {
                        // The button is disabled so deactivation cannot run twice. The request box
                        // then shows the confirmation code, which the user passes on.
                        this.btnActivationCode.Enabled = false;
                        this.textBoxAuthRequestCode.Text = Connect.SoftSecurity.GetConfirmationCode();
                    }
                }

                // SelectedItem is a DataRowView of the table bound in Load. AuthID is stored as
                // text, so it is converted back to an integer here.
                int authID = Convert.ToInt32(((DataRowView)this.cmboAuthReqCode.SelectedItem)["AuthID"]);

                // A successful check for action 0 is what flips the recovered flag. Load uses that
                // flag to offer the further actions.
                if (authID == 0 && Connect.SoftSecurity.IsActivated(0))
                {
                    // After this, reopening the form lists actions 3, 12 and 4 as well, because
                    // Load checks bRecovered.
                    Connect.SoftSecurity.bRecovered = true;
                }

                // Controls are refreshed first, then the status line, which reads the flags just
                // changed.
                updateActivationInfo(authID);
                // Reads the flags just changed by the activation or deactivation above.
                updateStatusDate();
            }
            catch (VelteviaException error)
            {
                error.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException velteviaError = new VelteviaException(error);
                velteviaError.ProcessError();
            }
		}

		/// <summary>
		/// Builds the status line from the licence flags and the expiry date from the licence
		/// component, then sets both labels.
		/// </summary>
		private void updateStatusDate()
		{
            // Status precedence: deactivated, then not recovered, then activated, otherwise
            // inactive. Only one of these is shown.
            string lblStatus = (string)Language.GUILanguage.Instance.GetMessageString("Status") + ":";

            // Deactivation is checked first, so a deactivated licence reads as deactivated
            // whatever its other flags are.
            if (Connect.SoftSecurity.bDeactivated)
            {
                lblStatus = lblStatus + " " + (string)Language.GUILanguage.Instance.GetMessageString("Deactivated");
            }
            else if (!Connect.SoftSecurity.bRecovered)
            {
                lblStatus = lblStatus + " " + (string)Language.GUILanguage.Instance.GetMessageString("Unrecovered");
            }
            else if (Connect.SoftSecurity.bIsActivated)
            {
                lblStatus = lblStatus + " " + (string)Language.GUILanguage.Instance.GetMessageString("Activated");
            }
            else
            {
                lblStatus = lblStatus + " " + (string)Language.GUILanguage.Instance.GetMessageString("Inactivated");
            }

            // Refreshes iYear, iMonth and iDay before they are read. They stay zero when the
            // licence component gives no date; then only the status is shown.
            Connect.SoftSecurity.resetExpireDate();
            // A zero year marks that no date is available; building a DateTime from zero values
            // would throw.
            if (Connect.SoftSecurity.iYear == 0)
            {
                this.lblStatus.Text = lblStatus;
                this.lblDate.Text = "";
                return;
            }

            // Built from the date parts filled by resetExpireDate above.
            DateTime dtExpired = new DateTime(Connect.SoftSecurity.iYear, Connect.SoftSecurity.iMonth, Connect.SoftSecurity.iDay);

            // In expire mode the expired flag decides between the Expired and Expiry text. Outside
            // that mode the date is compared with today.
            if (Connect.SoftSecurity.m_bExpireMode)
            {
                if (Connect.SoftSecurity.bExpired)
                {
                    lblStatus = lblStatus + " " + (string)Language.GUILanguage.Instance.GetMessageString("Expired");
                }
                else
                {
                    lblStatus = lblStatus + " " + (string)Language.GUILanguage.Instance.GetMessageString("Expiry");
                }
            }
            else
            {
                // Outside expire mode, a date equal to today already counts as outdated, because
                // CompareTo returns 0 and the test is >= 0.
                if (System.DateTime.Today.CompareTo(dtExpired) >= 0)
                {
                    lblStatus = lblStatus + " " + (string)Language.GUILanguage.Instance.GetMessageString("Outdated");
                }
            }

            // The status text may now hold two words, for example Activated followed by Expiry or
            // Outdated.
            this.lblStatus.Text = lblStatus;
            // DateTime.ToString uses the current culture and includes the midnight time part.
            this.lblDate.Text = (string)Language.GUILanguage.Instance.GetMessageString("LicenseValidUntil") + " " + dtExpired.ToString();
		}

		/// <summary>
		/// Sets the activation button's text and state and the code box for one action ID. It is
		/// called after every selection change and after every activation attempt, so it must
		/// reflect the current licence flags.
		/// </summary>
		private void updateActivationInfo(int selectedValue)
		{
			// 4 is the deactivation action: the code box is locked to a fixed text and the button
			// is disabled once deactivation has happened.
			if (selectedValue == 4)
			{
				this.btnActivationCode.Text = (string)Language.GUILanguage.Instance.GetMessageString("DAbtn");
				this.textBoxActivationCode.Enabled = false;
				this.textBoxActivationCode.Text = (string)Language.GUILanguage.Instance.GetMessageString("DAActivationCode");
				if (Connect.SoftSecurity.bDeactivated == true)
				{
					this.btnActivationCode.Enabled = false;
				}
				else
				{
					this.btnActivationCode.Enabled = true;
				}
			}
			else
			{
				// Every action except 4 restores the normal button caption, which also takes the
				// click handler out of deactivation mode.
				this.btnActivationCode.Text = (string)Language.GUILanguage.Instance.GetMessageString("btnActivationCode");

				// -1 is the "select an action" row; nothing can be applied for it.
				if (selectedValue == -1)
				{
					this.textBoxActivationCode.Text = "";
					this.btnActivationCode.Enabled = false;
				}
				else
				{
					// Any real action enables the button, even one that is already active.
					this.btnActivationCode.Enabled = true;
					// An action that is already active shows a fixed text instead of accepting a
					// code. Action 0 shows "Recovered", the others show "Activated".
					if (Connect.SoftSecurity.IsActivated(selectedValue))
					{
						if (selectedValue == 0)
						{
							this.textBoxActivationCode.Text = (string)Language.GUILanguage.Instance.GetMessageString("Recovered");
							this.textBoxActivationCode.Enabled = false;
						}
						else
						{
							this.textBoxActivationCode.Text = (string)Language.GUILanguage.Instance.GetMessageString("Activated");
							this.textBoxActivationCode.Enabled = false;
						}
					}
					else
					{
						this.textBoxActivationCode.Text = "";
						this.textBoxActivationCode.Enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Builds the action list from the licence state, binds it, picks the starting selection
		/// and shows the status. The order matters: loading must stay true during binding and be
		/// false before the final selection.
		/// </summary>
		private void frmAuthRequest_Load(object sender, System.EventArgs e)
		{
			// Setting DataSource, ValueMember and DisplayMember fires SelectedIndexChanged; this
			// flag makes that handler skip those intermediate selections.
			this.loading = true;
			// The combo's current text is read before DataSource replaces the items, so it must
			// parse as an integer here or Convert.ToInt32 throws. It is reapplied below only when
			// recovered.
			int choice = Convert.ToInt32(this.cmboAuthReqCode.Text); // possible reset

			// A fresh table is built each time the form loads, so the list always reflects the
			// current bRecovered and bDeactivated flags.
			DataTable authRequestData = new DataTable("Authorizations");
			// Columns are added without a type, so they hold strings; every reader of AuthID goes
			// through Convert.ToInt32.
			authRequestData.Columns.Add("AuthID");
			authRequestData.Columns.Add("Desc");
						
			// Row order is the display order: the placeholder -1 first, then 0, and the remaining
			// actions only once recovered. 5 is added only when already deactivated, and 4 comes
			// last.
			DataRow nRow = authRequestData.NewRow();
			// The placeholder row; its ACSelect text prompts the user to choose.
			nRow["AuthID"] = -1;
			nRow["Desc"] = (string)Language.GUILanguage.Instance.GetMessageString("ACSelect");
			authRequestData.Rows.Add(nRow);

			nRow = authRequestData.NewRow();
			nRow["AuthID"] = 0;
			nRow["Desc"] = (string)Language.GUILanguage.Instance.GetMessageString("AC" + Convert.ToString(0));
			authRequestData.Rows.Add(nRow);
				
			// Without recovery only the placeholder and action 0 are offered. For example, a user
			// who is not recovered sees two rows, while a recovered and deactivated user sees six.
			if (Connect.SoftSecurity.bRecovered)
			{	
				nRow = authRequestData.NewRow();
				nRow["AuthID"] = 3;
				nRow["Desc"] = (string)Language.GUILanguage.Instance.GetMessageString("AC" + Convert.ToString(3));
				authRequestData.Rows.Add(nRow);

				nRow = authRequestData.NewRow();
				nRow["AuthID"] = 12;
				nRow["Desc"] = (string)Language.GUILanguage.Instance.GetMessageString("AC" + Convert.ToString(12));
				authRequestData.Rows.Add(nRow);

				if (Connect.SoftSecurity.bDeactivated)
				{
					nRow = authRequestData.NewRow();
					nRow["AuthID"] = 5;
					nRow["Desc"] = (string)Language.GUILanguage.Instance.GetMessageString("AC" + Convert.ToString(5));
					authRequestData.Rows.Add(nRow);
				}
				nRow = authRequestData.NewRow();
				nRow["AuthID"] = 4;
				nRow["Desc"] = (string)Language.GUILanguage.Instance.GetMessageString("AC" + Convert.ToString(4));
				authRequestData.Rows.Add(nRow);
			}
			
			// DataSource is given the table's DefaultView, so each item of the combo is a
			// DataRowView. The handlers rely on this when they cast SelectedItem.
			this.cmboAuthReqCode.DataSource = authRequestData.DefaultView;
			this.cmboAuthReqCode.ValueMember = "AuthID";
			this.cmboAuthReqCode.DisplayMember = "Desc";
			// Cleared before SelectedValue is set so that this final selection does run the
			// handler and fills the request code box.
			this.loading = false;

			// The else belongs to the inner if. When not recovered, the list holds only -1 and 0,
			// so 0 is forced.
			if (this.cmboAuthReqCode.DataSource != null ) 
				if (Connect.SoftSecurity.bRecovered)
					this.cmboAuthReqCode.SelectedValue = choice.ToString();  // reset to previous value if any
				else
					this.cmboAuthReqCode.SelectedValue = "0";  // reset to 0 if recovery screen

			// Before recovery, step 2 gets a text for the recovery screen.
			if (!Connect.SoftSecurity.bRecovered) this.lblStep2.Text = (string)Language.GUILanguage.Instance.GetMessageString("URStep2");

			// The status is shown as soon as the form opens, before any button is pressed.
			this.updateStatusDate();

            if (GUIContext.OEMVersion == true)
            {
                // The OEM build shows no logo image.
                pictureBox1.Image = null;
            }
		}

		/// <summary>
		/// Fetches the request or confirmation code for the chosen action, switches the step labels
		/// between the normal and deactivation texts, and then sets the button and the code box.
		/// </summary>
		private void cmboAuthReqCode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            try
            {
			    // Ignores the selection changes raised while Load binds the list.
			    if (loading == false )
			    {
				    string confirmCode = "";
				    // Like the click handler, this reads the ID from the bound DataRowView rather
				    // than from SelectedValue.
				    int authID = Convert.ToInt32(((DataRowView)this.cmboAuthReqCode.SelectedItem)["AuthID"]);
				    if (authID != 4) 
				    {
					    if (authID != -1) // not the "select an action" entry
					    {
						    // Each action has its own request code from the licence component, so
						    // changing the selection replaces the code shown.
						    confirmCode = Connect.SoftSecurity.GetAuthRequestCode(authID);
						    this.btnActivationCode.Enabled = true;
					    } 
					    else
					    {
						    this.btnActivationCode.Enabled = false;
					    }

					    // Restores the normal texts in case an earlier selection of action 4
					    // replaced them.
					    this.lblAuthorize.Text = (string)Language.GUILanguage.Instance.GetMessageString("lblAuthorize");
					    this.lblStep3.Text = (string)Language.GUILanguage.Instance.GetMessageString("lblStep3");
					    this.lblStep4.Text = (string)Language.GUILanguage.Instance.GetMessageString("lblStep4");
				    }
				    else
				    {
					    // For action 4 a code is shown only after deactivation has happened;
					    // before that the request code box is cleared.
					    if (Connect.SoftSecurity.bDeactivated)
					    {
						    confirmCode = Connect.SoftSecurity.GetConfirmationCode();
						    this.btnActivationCode.Enabled = false;
					    }

					    this.lblAuthorize.Text = (string)Language.GUILanguage.Instance.GetMessageString("DAAuthorize");
					    this.lblStep3.Text = (string)Language.GUILanguage.Instance.GetMessageString("DAStep4");
					    this.lblStep4.Text = (string)Language.GUILanguage.Instance.GetMessageString("DAStep3");
				    }

				    // Written for every action. For -1, and for 4 before deactivation, it clears
				    // the box, which later blocks the email button.
				    this.textBoxAuthRequestCode.Text = confirmCode;
				    // Runs last and sets the button state again: disabled for -1, enabled for
				    // other actions except 4 after deactivation.
				    this.updateActivationInfo(authID);
			    }
            }
            catch (VelteviaException error)
            {
                error.TraceError();
            }
            catch (Exception error)
            {
                VelteviaException velteviaError = new VelteviaException(error);
                velteviaError.ProcessError();
            }
        }
    }
}
