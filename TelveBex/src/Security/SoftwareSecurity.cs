/*
 * Wraps a copy-protection library object, held in SSCP, to start licensing, query authorizations,
 * run the activation, recovery and deactivation dialogs, and track expiry. OnAuthorization must
 * run first: it creates the library, hooks its four events and passes the StartUp result to
 * HandleStartUpReturnCode, which sets the cached flags m_bIsActivated, m_bDeactivated,
 * m_bRecovered and m_bExpired. Later calls read live authorization status from the library.
 * Results reach the user through message boxes whose localized text is chosen by return code.
 * GuiContext.LicenseCheck gates library access; with it off, both activation queries report true.
 */
namespace TelveBex.Security
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using TelveBex.Utility;
    using TelveBex.Utility.Language;
    using TelveBex.Engine.Context;

    /// This class contains SoftwareSecurity services.
	public class SoftwareSecurity
	{ 
		///     <summary>
		///     Software Security constants
		///     </summary>
		///     Authorization IDs
		public const int AUTHID_RECOVERY								=  0;
		/// <summary>
		/// Authorization IDs are passed straight to GetAuthorizationDetails and RequestActivation;
		/// 6 and 10 have no constant here.
		/// </summary>
		public const int AUTHID_RELEASE_COPY_PRO						=  1;
		public const int AUTHID_RELEASE_EXPIRATION						=  2;
		public const int AUTHID_PERPETUAL_LICENSE_ACTIVATION			=  3;
		public const int AUTHID_DEACTIVATE_LICENSE						=  4;
		public const int AUTHID_REACTIVATE_LICENSE						=  5;
		public const int AUTHID_ACTIVATED								=  7;
		public const int AUTHID_RESET_ON_ACTIVATION						=  8;
		public const int AUTHID_ACTIVATE_VELTEVIA							=  9;
		public const int AUTHID_RESET_EXPIRATION						= 11;
		public const int AUTHID_SALES_LICENSE_ACTIVATION				= 12;
		public const int AUTHID_EXTEND_EXPIRATION						= 13;

		///     Return codes of the protection library
		private const int RC_OK											= 100;
		private const int RC_ACTIVATION_REQUIRED						= 101;
		private const int RC_AUTHORIZED									= 102;
		/// <summary>
		/// Codes from 500 up are failures or warnings; HandleStartUpReturnCode decides which of
		/// them still count as a successful start.
		/// </summary>
		private const int RC_ATTEMPT_RESET								= 500;
		private const int RC_HSM_ERROR_INIT_SM0							= 501;
		private const int RC_HSM_ERROR_INIT_USAP						= 502;
		private const int RC_UPDATE_EXPIRED_ON_START					= 503;
		private const int RC_INVALID_LICENSE_FILE						= 504;
		private const int RC_DEACTIVATED								= 509;
		private const int RC_EXPIRED									= 513;
		private const int RC_NOT_RECOVERED								= 514;
		private const int RC_HWKEY_NOT_FOUND							= 515;
		private const int RC_APPL_LIKELY_TAMPERED						= 516;
		private const int RC_UPDATE_WILL_SOON_EXPIRE					= 517;
		private const int RC_SSP_LIKELY_TAMPERED						= 518;
		private const int RC_UPDATE_EXPIRED								= 519;
		private const int RC_ERROR_WRONG_AUTHREQ_CODE					= 550;
		private const int RC_ERROR_INVALID_ACTIVATION_CODE				= 551;
		private const int RC_ERROR_WRONG_HEADER							= 552;
		private const int RC_ERROR_WRONG_HWKEY							= 553;
		private const int RC_ERROR_WRONG_AUTHZ							= 554;
		private const int RC_ERROR_INSIDE_SM0							= 555;
		private const int RC_INVALID_PARAMETER							= 905;

		/// <summary>
		/// Library instance; it stays null until OnAuthorization runs, and each member that calls
		/// it checks for null first, either skipping the call or throwing into its own catch.
		/// </summary>
		ZalreTix.ZalreTixectorClass SSCP;
        
		///	<summary>
		///	Indicates whether Lornerio is activated. Class Member
		///	</summary>
		private bool m_bIsActivated = false;

		///	<summary>
		///	Indicates whether Lornerio is activated through recovery. Class Member
		///	</summary>
        private bool m_bRecovered = true;

		///	<summary>
		///	Indicates whether Lornerio is  deactivated. Class Member
		///	</summary>
        private bool m_bDeactivated = false;

		///	<summary>
		///	Indicates whether Lornerio is  expired. Class Member
		///	</summary>
        private bool m_bExpired = false;

		///	<summary>
		///	Indicates whether Lornerio is in "expire mode" or "update mode". Class Member
		///	</summary>
        public bool m_bExpireMode;

		///<summary>
		///returns the activation status
		///</summary>
		public bool bIsActivated
		{
            // The cached m_bIsActivated is refreshed on each read, but if the library call throws,
            // the last cached value (for example true from an RC_OK start) is returned after the
            // error is processed.
            get
            {
                // With licence checking off, no library call is made and the product always counts
                // as activated.
                if (GuiContext.LicenseCheck)
                {
                    try
                    {
                        bool bReleaseCopyPro, bIsActivated, bReleaseCopyProRequested;
                        int nStatus, nStatus2;

                        if (SSCP != null)
                        {
                            SSCP.GetAuthorizationDetails(AUTHID_ACTIVATED, out bReleaseCopyPro, out nStatus, out nStatus2);
                            bIsActivated = (nStatus2 == RC_AUTHORIZED);
                            SSCP.GetAuthorizationDetails(AUTHID_RELEASE_COPY_PRO, out bReleaseCopyPro, out nStatus, out nStatus2);
                            bReleaseCopyProRequested = (nStatus2 == RC_AUTHORIZED);

                            // Either authorization is enough: for example ACTIVATED status 513
                            // with RELEASE_COPY_PRO status 102 still gives true.
                            m_bIsActivated = !bIsActivated ? bReleaseCopyProRequested : true;
                        }
                        else throw new NullReferenceException();
                    }
                    catch (Exception e)
                    {
                        VelteviaException be = new VelteviaException(e, GUILanguage.Instance.GetErrorString(22));
                        be.ProcessError();
                    }
                }
                else
                {
                    return true;
                }
                return m_bIsActivated;
            }
		}

		///	<summary>
		///	Gets whether Lornerio is activated through recovery.
		///	</summary>
		public bool bRecovered
		{
            // Starts true; RC_NOT_RECOVERED at start-up and the recovery event set it false, and
            // while false, ShowAuthRequest and resetExpireDate write nothing back to the library.
            get {return m_bRecovered;}
            set {m_bRecovered = value;}
		}

		///	<summary>
		///	Gets whether Lornerio is deactivated.
		///	</summary>
		public bool bDeactivated
		{
            // Set only by HandleStartUpReturnCode (code 509) and DoDeactivationRequest; each
            // start-up clears it first.
            get { return m_bDeactivated; }
		}

		///	<summary>
		///	Gets whether Lornerio has expired.
		///	</summary>
		public bool bExpired
		{
            get
            {
                // Reading this property refreshes the public date fields as a side effect, but
                // m_bExpired itself changes only when a start-up code reports an expired update.
                resetExpireDate();

                return m_bExpired;
            }
		}

        //contexts
        private ExportContext       VelteviaContext    = new ExportContext();
        private VendorContext       VendorContext   = new VendorContext();
        /// <summary>
        /// Its LicenseCheck flag decides whether any library call is made by the properties and
        /// methods below.
        /// </summary>
        private GUIContext          GuiContext      = new GUIContext();

        /// <summary>
        /// Date parts filled by resetExpireDate; they stay zero until the library supplies a date,
        /// and CheckDate treats a zero year as "no date".
        /// </summary>
        public int iYear  = 0;
        public int iMonth = 0;
        public int iDay   = 0;
        public int iHour  = 0;
        public int iMinute= 0;

        /// <summary>
        /// Does no work; SSCP stays null until OnAuthorization is called.
        /// </summary>
        public SoftwareSecurity()
		{
		}

        /// <summary>
        /// Creates the copy-protection library, joins its events and starts it on the licence
        /// file. Returns false when the library cannot be created or started, or when its
        /// start-up code is a failure.
        /// </summary>
        /// <param name="addInInst">The add-in instance the host passed on connection.</param>
        public bool OnAuthorization(object addInInst)
        {
            bool bReturnCode = false;
            try
            {
                int return_code;

                SSCP = new ZalreTix.ZalreTixectorClass();
                // Handlers are attached before StartUp so they are in place for any event the
                // library raises during start-up.
                SSCP.OnMissingLicenseFile += new ZalreTix.IZalreTixectorEvents_OnMissingLicenseFileEventHandler(SSCP_OnMissingLicenseFile);
                SSCP.OnAttemptReleaseCP += new ZalreTix.IZalreTixectorEvents_OnAttemptReleaseCPEventHandler(SSCP_OnAttemptReleaseCP);
                SSCP.OnAttemptRecover += new ZalreTix.IZalreTixectorEvents_OnAttemptRecoverEventHandler(SSCP_OnAttemptRecover);
                SSCP.OnAttemptDeactivate += new ZalreTix.IZalreTixectorEvents_OnAttemptDeactivateEventHandler(SSCP_OnAttemptDeactivate);

                // The same TelveBex.ini path is used here and in SSCP_OnMissingLicenseFile.
                SSCP.StartUp(ExportContext.GetInstallDirectory + "TelveBex.ini", "", "", 0, 0, out return_code);
                bReturnCode = HandleStartUpReturnCode(return_code);
            }
            catch (Exception e)
            {
                VelteviaException be = new VelteviaException(e, GUILanguage.Instance.GetErrorString(22));
                be.ProcessError();
                bReturnCode = false;
            }
            return bReturnCode;
        }

        /// <summary>
        /// Asks the library about one authorization ID. It returns true only when the second status
        /// is RC_AUTHORIZED, false when the call fails, and true without any call when licence
        /// checking is off.
        /// </summary>
        public bool IsActivated( int AuthID )
        {
            bool bActivated = false;

            if(GuiContext.LicenseCheck)
            {
                try
                {
                    int nStatus, nStatus2;

                    if (SSCP != null)
                    {
                        // The out bool filled here is overwritten at once; only nStatus2 decides
                        // the result.
                        SSCP.GetAuthorizationDetails(AuthID, out bActivated, out nStatus, out nStatus2);
                        bActivated = (nStatus2 == RC_AUTHORIZED);
                    }
                    else throw new NullReferenceException();

                }
                catch (Exception e)
                {
                    VelteviaException be = new VelteviaException(e, GUILanguage.Instance.GetErrorString(22));
                    be.ProcessError();
                }
            }
            else
            {
                return true;
            }
            return bActivated;
        }
        #region SoftwareSecurity Event Handlers
            
		///	<summary>
		///	Developer defined event handlers
		///	</summary>
        /// <param name="AllowDeactivate">Sets whether deactivation is allowed.</param>
        private void SSCP_OnAttemptDeactivate(out bool AllowDeactivate)
        {
            // An active AUTHID_DEACTIVATE_LICENSE authorization refuses deactivation without
            // asking; otherwise the user's Yes/No answer decides.
            if(Connect.SoftSecurity.IsActivated(AUTHID_DEACTIVATE_LICENSE))
            {
                AllowDeactivate = false;
            }
            else if(MessageBox.Show(GUILanguage.Instance.GetMessageString("msgConfirmDeact"),
                GUILanguage.Instance.GetMessageString("msgLornerioDeactTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                AllowDeactivate = true;
            }
            else
            {
                AllowDeactivate = false;
            }
        }

		/// <summary>
		///	Developer defined event handler for attempting recovery.
		/// </summary>
        /// <param name="RecoverAuthRequestCode"> The AuthRequestCode.</param>
        /// <param name="InputActivationCode">The InputActivationCode.</param>
        private void SSCP_OnAttemptRecover(string RecoverAuthRequestCode, out string InputActivationCode)
        {
            // The flag is cleared before the user is asked, so even a "No" answer stops user data
            // being written back during this session.
            m_bRecovered = false;
            // No activation code is ever handed back here; the dialog only shows the recovery
            // request code with AUTHID_RECOVERY.
            InputActivationCode = "";
            if (GuiContext.LicenseCheck && MessageBox.Show(GUILanguage.Instance.GetMessageString("msgConfirmRecovery"),
                GUILanguage.Instance.GetMessageString("msgLornerioLicRecov"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ShowAuthRequest(RecoverAuthRequestCode, AUTHID_RECOVERY);
            }
        }

		/// <summary>
		///	Developer defined event handler for automatically releasing copy protection.
		/// </summary>
        /// <param name="ReleaseCPAuthRequestCode"> The AuthRequestCode.</param>
        /// <param name="InputActivationCode">The InputActivationCode.</param>
        private void SSCP_OnAttemptReleaseCP(string ReleaseCPAuthRequestCode, out string InputActivationCode)
        {
            // Always answers with an empty code, so no automatic release is supplied from this
            // side.
            InputActivationCode = "";
        }

		/// <summary>
		///	Developer defined event handler for handling missing license files.
		/// </summary>
        /// <param name="ExpectedLFNamePath"> The expected license file path and name.</param>
        /// <param name="ActualLFNamePath">The actual license file path and name.</param>
        private void SSCP_OnMissingLicenseFile(string ExpectedLFNamePath, out string ActualLFNamePath)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            //Set the ActualLFNamePath to be emtpy by default to indicate the file was not
            //found.

            ActualLFNamePath = "";
            ExportContext ec = new ExportContext();
            // The library is always pointed to TelveBex.ini in the install directory, whatever path
            // it expected.
            ActualLFNamePath = ExportContext.GetInstallDirectory + "TelveBex.ini";
        }
        #endregion

        /// <summary>
		///	public method for performing an authorization request.
        /// </summary>
        /// <param name="AuthID">The authorization ID.</param>
        /// <returns>Returns whether the activation was successful.</returns>
        public bool DoAuthRequest(int AuthID)
        {
            // Builds the request code for the ID and shows it in the request dialog; true only if
            // the user closes the dialog with OK.
            return ShowAuthRequest(GetAuthRequestCode(AuthID), AuthID);
        }
        /// <summary>
		///	public method for obtaining the AuthRequestCode.
        /// </summary>
        /// <param name="AuthID">The authorization ID.</param>
        /// <returns>Returns the authorization request code.</returns>
        public string GetAuthRequestCode(int AuthID)
        {
            string OutAuthRequestCode = "";
            // A negative ID or a missing library returns an empty string; the library's return
            // code is ignored.
            if(AuthID >= 0 && SSCP != null)
            {
                int return_code;
                SSCP.RequestActivation(AuthID, out OutAuthRequestCode, out return_code);
            }
            return OutAuthRequestCode;
        }

        /// <summary>
        ///	public method for obtaining the deactivation confirmation code.
        /// </summary>
        public string GetConfirmationCode()
        {
            string ConfirmationCode = "";
            // Reads the deactivation state through Connect.SoftSecurity, not through this
            // instance's own field, so the file is read only after a deactivation has been
            // recorded there.
            if (Connect.SoftSecurity.bDeactivated)
            {
                try
                {
                    //reading from deactivation_log.txt (inside microsoft directory
                    string DeactivationLogPath = "C:\\Program Files\\Microsoft Office\\Visio11\\DEACTIVATION_LOG.txt";
                    StreamReader sr = new StreamReader(DeactivationLogPath);

                    // Erste Zeile überspringen:
                    sr.ReadLine();

                    // Zweite Zeile enthält Confirmation Code:
                    String ConfirmationLine = sr.ReadLine();

                    // Bis zum ersten ":" überspringen:
                    int Position = ConfirmationLine.IndexOf(":");

                    // Aktuelle Position entspricht Position des :
                    // + 2 Zeichen für Leerzeichen
                    int NewPosition = Position + 2;
                    // Takes the text two characters past the first colon, so "Code: 1234" gives
                    // "1234" (colon at 4, start at 6); a line without a colon gives IndexOf -1 and
                    // starts at index 1.
                    ConfirmationCode = ConfirmationLine.Substring(NewPosition);

                    sr.Close();

                }
                catch (Exception e)
                {
                    // A missing file, or a file with fewer than two lines (null line), ends here
                    // with an empty result.
                    VelteviaException be = new VelteviaException(e, GUILanguage.Instance.GetErrorString(40));
                    be.ProcessError();
                }
            }
            return ConfirmationCode;
        }

        /// <summary>
        ///	public method for performing a deactivation request.
        /// </summary>
        public void DoDeactivationRequest()
        {
            string OutDeactivationCode = "";
            // Starting at RC_INVALID_PARAMETER means that without a library, the user sees the
            // message for "err905".
            int return_code = RC_INVALID_PARAMETER;
            if(SSCP != null)
            {
                SSCP.RequestDeactivation(out OutDeactivationCode, out return_code);
            }
            if(return_code == RC_DEACTIVATED)
            {
                // The message key is "err" plus the code, for example "err509"; only on
                // deactivation is the returned deactivation code appended and the flag set.
                MessageBox.Show(GUILanguage.Instance.GetMessageString("err" + return_code.ToString()) + OutDeactivationCode, GUILanguage.Instance.GetMessageString("titleLicense"));
                m_bDeactivated = true;
            }
            else
            {
                MessageBox.Show(GUILanguage.Instance.GetMessageString("err" + return_code.ToString()), GUILanguage.Instance.GetMessageString("titleLicense"));
            }
			
        }

        /// <summary>
		///	Private method for performing an authorization request.
        /// </summary>
        /// <param name="AuthRequestCode">The authorization request code.</param>
        /// <param name="AuthID">The authorization ID.</param>
        /// <returns>Returns whether the activation was successful.</returns>
        private bool ShowAuthRequest(string AuthRequestCode, int AuthID)
        {
            frmAuthRequest frmAuthReqInstance = new frmAuthRequest();

            frmAuthReqInstance.textBoxAuthRequestCode.Text = AuthRequestCode;
            frmAuthReqInstance.cmboAuthReqCode.Text = AuthID.ToString();

            string outputString;
            if (GuiContext.LicenseCheck && SSCP != null)
            {
                // User-data slots 0 to 6 hold name, e-mail, two address lines, company, phone and
                // country, in that order; the same slots are written back after the dialog.
                SSCP.GetUDString(0, out outputString);
                frmAuthReqInstance.textBoxName.Text = outputString;
                SSCP.GetUDString(1, out outputString);
                frmAuthReqInstance.textBoxEMail.Text = outputString;
                SSCP.GetUDString(2, out outputString);
                frmAuthReqInstance.textBoxAddress1.Text = outputString;
                SSCP.GetUDString(3, out outputString);
                frmAuthReqInstance.textBoxAddress2.Text = outputString;
                SSCP.GetUDString(4, out outputString);
                frmAuthReqInstance.textBoxCompany.Text = outputString;
                SSCP.GetUDString(5, out outputString);
                frmAuthReqInstance.textBoxPhone.Text = outputString;
                SSCP.GetUDString(6, out outputString);
                frmAuthReqInstance.textBoxCountry.Text = outputString;
            }
            // On a first run with no stored name, the context's user name pre-fills the field.
            if (frmAuthReqInstance.textBoxName.Text == "" && VelteviaContext.FirstRun)
            {
                frmAuthReqInstance.textBoxName.Text = VelteviaContext.User;
            }

            DialogResult showReturnCode = frmAuthReqInstance.ShowDialog();

            if (frmAuthReqInstance.textBoxName.Text != "")
            {
                VelteviaContext.User = frmAuthReqInstance.textBoxName.Text;
            }

            try
            {
                // Entered data is saved to the library only when the licence is not in the
                // unrecovered state and licence checking is on.
                if (m_bRecovered && GuiContext.LicenseCheck)
                {
                    if (SSCP != null)
                    {
                        SSCP.SetUDString(0, frmAuthReqInstance.textBoxName.Text);
                        SSCP.SetUDString(1, frmAuthReqInstance.textBoxEMail.Text);
                        SSCP.SetUDString(2, frmAuthReqInstance.textBoxAddress1.Text);
                        SSCP.SetUDString(3, frmAuthReqInstance.textBoxAddress2.Text);
                        SSCP.SetUDString(4, frmAuthReqInstance.textBoxCompany.Text);
                        SSCP.SetUDString(5, frmAuthReqInstance.textBoxPhone.Text);
                        SSCP.SetUDString(6, frmAuthReqInstance.textBoxCountry.Text);
                    }
                    else throw new NullReferenceException();
                }
            }
            catch (Exception e)
            {
                VelteviaException be = new VelteviaException(e, GUILanguage.Instance.GetErrorString(39));
                be.ProcessError();
            }

            // Only the OK button counts as success. The entered values are still kept in
            // VelteviaContext.User either way.
            return (DialogResult.OK == showReturnCode);
        }

        /// <summary>
        ///	public method for handling an authorization request code.
        /// </summary>
        /// <param name="actCode">An activation code.</param>
        /// <returns>Indicates whether the method was succesful.</returns>
        public bool InputActivationCode(string actCode)
        {
            int nStatus;
            string sActCode = actCode;
            bool bReturnCode = false;

            // Accepts exactly four groups of four hex digits joined by hyphens, for example
            // "1A2B-3C4D-5E6F-7A8B".
            Regex r = new Regex("^[0-9a-fA-F]{4}(-[0-9a-fA-F]{4}){3}$");

            // Localized placeholder texts shown in the input box are blanked, so they fail the
            // pattern and the method returns false without a message.
            if (sActCode == GUILanguage.Instance.GetMessageString("Activated") ||
                sActCode == GUILanguage.Instance.GetMessageString("DAActivationCode") ||
                sActCode == GUILanguage.Instance.GetMessageString("Recovered"))
            {
                sActCode = "";
            }
            try
            {
                // A code that fails the pattern, or disabled licence checking, returns false with
                // no library call and no message.
                if (r.IsMatch(sActCode) && GuiContext.LicenseCheck)
                {
                    if (SSCP != null)
                    {
                        SSCP.InputActivationCode(sActCode, out nStatus);
                    }
                    else throw new NullReferenceException();

                    // Result codes 550 to 555 are reported here; other codes fall through to
                    // HandleStartUpReturnCode.
                    bReturnCode = HandleActivationReturnCode(nStatus);

                }
            }
            catch (Exception e)
            {
                VelteviaException be = new VelteviaException(e, GUILanguage.Instance.GetErrorString(39));
                be.ProcessError();
                bReturnCode = false;
            }
            return bReturnCode;
        }

        /// <summary>
        /// Reads the expiry date and mode from the library into the public fields, then mirrors
        /// them through user-data dates.
        /// </summary>
        public void resetExpireDate()
        {
            try
            {
                if (SSCP != null)
                {
                    if (GuiContext.LicenseCheck)
                    {
                        // m_bExpireMode is filled here; it stays at its last value when licence
                        // checking is off.
                        SSCP.GetExpireDate(out iYear, out iMonth, out iDay, out iHour, out iMinute, out m_bExpireMode);
                    }
                    if (m_bRecovered && GuiContext.LicenseCheck)
                    {
                        if (m_bExpireMode)
                        {
                            // In expire mode, UD date 1 holds the library's expiry date and UD
                            // date 2 the same day one year later.
                            SSCP.SetUDDate(1, iYear, iMonth, iDay);
                            SSCP.SetUDDate(2, iYear + 1, iMonth, iDay);
                        }
                        else
                        {
                            // In update mode, the stored UD date 2 replaces the day, month and
                            // year just read; hour and minute keep the library's values.
                            SSCP.GetUDDate(2, out iYear, out iMonth, out iDay);

                        }
                    }
                }
                else throw new NullReferenceException();
            }
            catch (Exception e)
            {
                new VelteviaException(e, GUILanguage.Instance.GetErrorString(39));
            }
        }

        /// <summary>
        /// Shows a licence notice only when the date is today or past, or exactly 1, 5 or 35 days
        /// ahead.
        /// </summary>
        private void CheckDate()
        {
            resetExpireDate();
            // Without a date from the library, iYear, iMonth and iDay stay zero and there is
            // nothing to tell.
            if (iYear == 0) return;
            System.DateTime date = new System.DateTime(iYear, iMonth, iDay);
            System.DateTime today;

            today = System.DateTime.Today;

            // Only a future date reaches these checks; for example, with today the 10th and a date
            // on the 15th, the five-day test matches and the notice is shown, while a date on the
            // 20th matches none and returns silently.
            if (today.CompareTo(date) < 0)
            {
                today = System.DateTime.Today;
                today = today.AddDays(1);
                if (today.CompareTo(date) != 0)
                {
                    today = System.DateTime.Today;
                    today = today.AddDays(5);
                    if (today.CompareTo(date) != 0)
                    {
                        today = System.DateTime.Today;
                        today = today.AddDays(35);
                        if (today.CompareTo(date) != 0)
                        {
                            return;
                        }
                    }
                }
            }

            string Auth;
            // A non-activated product gets the localized "notAuth" prefix before the notice text.
            if (bIsActivated) { Auth = ""; }
            else { Auth = GUILanguage.Instance.GetMessageString("notAuth"); }


            today = System.DateTime.Today;
            // The date counts as reached on the day itself, so that day already shows the "has
            // expired/outdated" text.
            bool hasEx = today.CompareTo(date) >= 0;
            string strMsg;
            // Expire mode speaks of expiring, update mode of being outdated; the date is shown as
            // month.day.year.
            if (m_bExpireMode)
            {
                if (hasEx) { strMsg = GUILanguage.Instance.GetMessageString("hasExpired"); }
                else { strMsg = GUILanguage.Instance.GetMessageString("willExpire"); }
            }
            else
            {
                if (hasEx) { strMsg = GUILanguage.Instance.GetMessageString("hasOutdated"); }
                else { strMsg = GUILanguage.Instance.GetMessageString("willOutdate"); }
            }
            MessageBox.Show(Auth + strMsg + iMonth.ToString() + "." + iDay.ToString() + "." + iYear.ToString(),
                GUILanguage.Instance.GetMessageString("titleLicense"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Maps the library's start-up code to success and the cached flags, showing one message
        /// box for failures it handles itself.
        /// </summary>
        private bool HandleStartUpReturnCode(int return_code)
        {
            bool success = true;
            bool passToNext = false;

            // Cleared first, so only a 509 result from this call leaves the product marked
            // deactivated.
            m_bDeactivated = false;

            switch (return_code)
            {
                case RC_OK:
                    m_bIsActivated = true;
                    success = true;
                    break;

                // The start counts as successful but m_bIsActivated is left unchanged, so
                // activation is still read later from the library.
                case RC_ACTIVATION_REQUIRED:
                    success = true;
                    break;

                case RC_ATTEMPT_RESET:
                case RC_HSM_ERROR_INIT_SM0:
                case RC_HSM_ERROR_INIT_USAP:
                    success = false;
                    break;

                case RC_INVALID_LICENSE_FILE:
                    success = false;
                    break;

                case RC_DEACTIVATED:
                    m_bDeactivated = true;
                    success = false;
                    break;

                case RC_NOT_RECOVERED:
                    m_bRecovered = false;
                    success = false;
                    break;

                // These activation errors are handed to HandleActivationReturnCode, which shows
                // their message; passToNext then stops a second box here.
                case RC_ERROR_WRONG_AUTHREQ_CODE:
                case RC_ERROR_INVALID_ACTIVATION_CODE:
                case RC_ERROR_WRONG_HEADER:
                case RC_ERROR_WRONG_HWKEY:
                case RC_ERROR_WRONG_AUTHZ:
                case RC_ERROR_INSIDE_SM0:
                    HandleActivationReturnCode(return_code);
                    passToNext = true;
                    success = false;
                    break;

                // Expired and soon-expiring codes still allow the start; CheckDate may only show a
                // notice.
                case RC_EXPIRED:
                    CheckDate();
                    success = true;
                    break;

                // Both update-expired codes mark the product expired and fail the start.
                case RC_UPDATE_EXPIRED:
                    m_bExpired = true;
                    success = false;
                    break;

                case RC_UPDATE_WILL_SOON_EXPIRE:
                    CheckDate();
                    success = true;
                    break;

                case RC_UPDATE_EXPIRED_ON_START:
                    m_bExpired = true;
                    success = false;
                    break;

                // These three codes share the default branch: failure with the library's error
                // text.
                case RC_HWKEY_NOT_FOUND:
                case RC_APPL_LIKELY_TAMPERED:
                case RC_SSP_LIKELY_TAMPERED:

                default:
                    // Invalid response
                    success = false;
                    break;
            }
            if (!passToNext && !success)
            {
                MessageBox.Show(GUILanguage.Instance.GetErrorString(return_code),
                    GUILanguage.Instance.GetMessageString("titleLicense"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return success;
        }

        /// <summary>
        /// Passes RC_OK through the activation handler, so it returns true without showing any
        /// message.
        /// </summary>
        public bool SalesLicenseRequest()
        {
            return HandleActivationReturnCode(RC_OK);
        }

        /// <summary>
        /// Reports activation results and hands any other code to HandleStartUpReturnCode. There is
        /// no endless back-and-forth, because codes 550 to 555 are handled here and the start-up
        /// handler passes only those codes back.
        /// </summary>
        private bool HandleActivationReturnCode(int return_code)
        {
            bool success = true;
            bool passToNext = false;

            switch (return_code)
            {
                case RC_OK:
                    success = true;
                    break;

                case RC_ERROR_WRONG_AUTHREQ_CODE:
                    success = false;
                    break;

                case RC_ERROR_INVALID_ACTIVATION_CODE:
                    success = false;
                    break;

                case RC_ERROR_WRONG_HEADER:
                    success = false;
                    break;

                case RC_ERROR_WRONG_HWKEY:
                    success = false;
                    break;

                case RC_ERROR_WRONG_AUTHZ:
                    success = false;
                    break;

                case RC_ERROR_INSIDE_SM0:
                    success = false;
                    break;

                // For example 509 goes to the start-up handler, which sets m_bDeactivated, shows
                // its own message and returns false; passToNext keeps this method from showing a
                // second box.
                default:
                    success = HandleStartUpReturnCode(return_code);
                    passToNext = true;
                    break;
            }
            if (!passToNext && !success)
            {
                MessageBox.Show(GUILanguage.Instance.GetErrorString(return_code),
                    GUILanguage.Instance.GetMessageString("titleLicense"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return success;
        }
	}
}
