/*
 * Declares the managed COM interop bindings for a licensing component: a dual interface,
 * IZalreTixector, whose bodiless methods the runtime forwards to the COM object; a dispatch-only
 * event interface, IZalreTixectorEvents, that a sink implements; and five delegate types whose
 * signatures mirror five of those event methods. Every method returns void and hands results back
 * through out parameters, with strings marshaled as BSTRs. Many operations report status only
 * through an int return_code, which ReturnCodeToMessage turns into text. Because binding depends
 * on the Guid, each DispId and, for the dual interface, declaration order, any of these edits
 * changes which native member a call reaches.
 */
namespace ZalreTix
{
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System;
	
	
	/// <summary>
	/// IZalreTixectorEvents
	/// </summary>
	/// <remarks>

	/// ID: 842DC6CA-1D0D-46B0-A4D5-CF53282FC9C6

	/// </remarks>
	[ComVisible(false)]	public delegate void IZalreTixectorEvents_OnAttemptReleaseCPEventHandler([In, MarshalAs(UnmanagedType.BStr)] string ReleaseCPAuthRequestCode, [Out, MarshalAs(UnmanagedType.BStr)] out string InputActivationCode);
	
	/// <summary>
	/// IZalreTixectorEvents
	/// </summary>
	/// <remarks>

	/// ID: 842DC6CA-1D0D-46B0-A4D5-CF53282FC9C6

	/// </remarks>
	[ComVisible(false)]	public delegate void IZalreTixectorEvents_OnAttemptRecoverEventHandler([In, MarshalAs(UnmanagedType.BStr)] string RecoverAuthRequestCode, [Out, MarshalAs(UnmanagedType.BStr)] out string InputActivationCode);
	
	/// <summary>
	/// IZalreTixectorEvents
	/// </summary>
	/// <remarks>

	/// ID: 842DC6CA-1D0D-46B0-A4D5-CF53282FC9C6

	/// </remarks>
	[ComVisible(false)]	public delegate void IZalreTixectorEvents_OnAttemptDeactivateEventHandler(out System.Boolean AllowDeactivate);
	
	/// <summary>
	/// IZalreTixectorEvents
	/// </summary>
	/// <remarks>

	/// ID: 842DC6CA-1D0D-46B0-A4D5-CF53282FC9C6

	/// </remarks>
	[ComVisible(false)]	public delegate void IZalreTixectorEvents_OnAttemptCheckInCopyProtectionEventHandler(out System.Boolean AllowCheckIn);
	
	/// <summary>
	/// IZalreTixectorEvents
	/// </summary>
	/// <remarks>

	/// ID: 842DC6CA-1D0D-46B0-A4D5-CF53282FC9C6

	/// </remarks>
	[ComVisible(false)]	public delegate void IZalreTixectorEvents_OnAutoActivateResultEventHandler([In, MarshalAs(UnmanagedType.BStr)] string ActivCodeRecieved, [In] int return_code);
	
	/// <summary>
	/// IZalreTixector
	/// </summary>
	/// <remarks>

	/// ID: 2DEEB1D7-0B44-4142-9E7B-07477781696C

	/// </remarks>
	[Guid("2DEEB1D7-0B44-4142-9E7B-07477781696C")]	[TypeLibType((TypeLibTypeFlags.FDispatchable 
				| TypeLibTypeFlags.FDual))]	[ComImport()]	public interface IZalreTixector
	{
		
		/// <summary>
		/// Takes the main license file name and its password, a global authorization password and
		/// two int flags, FPCode and DebugFlags, and reports status only through return_code. Its
		/// DispId is the only one outside the small range the other members use.
		/// </summary>
		[DispId(1610743808)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void StartUp([In, MarshalAs(UnmanagedType.BStr)] string MainLFName, [In, MarshalAs(UnmanagedType.BStr)] string MainLFPassword, [In, MarshalAs(UnmanagedType.BStr)] string GlobalAuthPassword, [In] int FPCode, [In] int DebugFlags, [Out] out int return_code);
		
		/// <summary>
		/// Submits an activation code. The outcome comes back only as return_code.
		/// ValidateActivationCode reports more, namely a validity flag and the matched definition
		/// ID.
		/// </summary>
		[DispId(24)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void InputActivationCode([In, MarshalAs(UnmanagedType.BStr)] string ActivationCode, [Out] out int return_code);
		
		/// <summary>
		/// For the requested authorization ID, produces a request code string in AuthRequestCode,
		/// with status in return_code.
		/// </summary>
		[DispId(25)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void RequestActivation([In] int RequestedAuthCodeID, [Out, MarshalAs(UnmanagedType.BStr)] out string AuthRequestCode, [Out] out int return_code);
		
		/// <summary>
		/// Yields a deactivation confirmation code as a BSTR, together with the status code.
		/// </summary>
		[DispId(26)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void RequestDeactivation([Out, MarshalAs(UnmanagedType.BStr)] out string DeactivationConfirmationCode, [Out] out int return_code);
		
		/// <summary>
		/// Takes no input and reports only return_code. RequestDeactivation additionally hands back
		/// a confirmation code.
		/// </summary>
		[DispId(27)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ForceDeactivate([Out] out int return_code);
		
		/// <summary>
		/// Reads the state of one authorization ID: an activated flag and one int parameter.
		/// GetAuthorizationDetailsEx returns the same values plus a stored serial number.
		/// </summary>
		[DispId(28)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetAuthorizationDetails([In] int AuthorizationCodeID, [Out] out System.Boolean Activated, [Out] out int ParameterValue, [Out] out int return_code);
		
		/// <summary>
		/// Writing requires AuthPassword alongside the ID, flag and parameter, and success or
		/// failure is visible only in return_code.
		/// </summary>
		[DispId(29)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetAuthorizationDetails([In] int AuthorizationCodeID, [In, MarshalAs(UnmanagedType.BStr)] string AuthPassword, [In] System.Boolean Activated, [In] int ParameterValue, [Out] out int return_code);
		
		/// <summary>
		/// Maps a return_code from any other method to a Message string. It has no status output of
		/// its own.
		/// </summary>
		[DispId(30)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ReturnCodeToMessage([In] int return_code, [Out, MarshalAs(UnmanagedType.BStr)] out string Message);
		
		/// <summary>
		/// Splits a point in time into five ints (year, month, day, hour, minute) plus an
		/// IsExpireType flag. The next two getters use exactly this shape, so one caller-side
		/// helper can unpack all three.
		/// </summary>
		[DispId(31)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetExpireDate([Out] out int ExpireYear, [Out] out int ExpireMonth, [Out] out int ExpireDay, [Out] out int ExpireHour, [Out] out int ExpireMinute, [Out] out System.Boolean IsExpireType);
		
		/// <summary>
		/// Same six outputs as GetExpireDate, in the same order.
		/// </summary>
		[DispId(32)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetHardExpireDate([Out] out int ExpireYear, [Out] out int ExpireMonth, [Out] out int ExpireDay, [Out] out int ExpireHour, [Out] out int ExpireMinute, [Out] out System.Boolean IsExpireType);
		
		/// <summary>
		/// Same six outputs again. For the period length as a single number, see
		/// GetExpirePeriodDuration.
		/// </summary>
		[DispId(33)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetExpirePeriodDate([Out] out int ExpireYear, [Out] out int ExpireMonth, [Out] out int ExpireDay, [Out] out int ExpireHour, [Out] out int ExpireMinute, [Out] out System.Boolean IsExpireType);
		
		/// <summary>
		/// Each execution getter reads one int plus its own IsExpireType flag, so callers check the
		/// flag per call rather than once.
		/// </summary>
		[DispId(34)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetExecutionsRemaining([Out] out int ExecutionsRemaining, [Out] out System.Boolean IsExpireType);
		
		/// <summary>
		/// Returns the execution limit with the same flag pairing as GetExecutionsRemaining.
		/// </summary>
		[DispId(35)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetExecutionLimit([Out] out int ExecutionLimit, [Out] out System.Boolean IsExpireType);
		
		/// <summary>
		/// Returns the execution count with the same flag pairing.
		/// </summary>
		[DispId(36)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetExecutionCount([Out] out int ExecutionCount, [Out] out System.Boolean IsExpireType);
		
		/// <summary>
		/// Reads the string stored at Index. None of the UD methods has a return_code, so with this
		/// non-PreserveSig dual interface a failure can only surface as an exception raised from
		/// the HRESULT.
		/// </summary>
		[DispId(47)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetUDString([In] int Index, [Out, MarshalAs(UnmanagedType.BStr)] out string UDString);
		
		/// <summary>
		/// Writes a string at Index. Compare GetUDString, which reads from the same indexed slots.
		/// </summary>
		[DispId(49)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetUDString([In] int Index, [In, MarshalAs(UnmanagedType.BStr)] string UDString);
		
		/// <summary>
		/// A UD date carries only year, month and day, with no time part, unlike the expiry
		/// getters.
		/// </summary>
		[DispId(50)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetUDDate([In] int Index, [Out] out int UDDateYear, [Out] out int UDDateMonth, [Out] out int UDDateDay);
		
		/// <summary>
		/// Takes the date as three separate ints in the same order that GetUDDate returns them.
		/// </summary>
		[DispId(51)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetUDDate([In] int Index, [In] int UDDateYear, [In] int UDDateMonth, [In] int UDDateDay);
		
		/// <summary>
		/// Reads an int stored at Index.
		/// </summary>
		[DispId(52)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetUDNumber([In] int Index, [Out] out int UDNumber);
		
		/// <summary>
		/// Writes an int at Index, with no status output.
		/// </summary>
		[DispId(53)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetUDNumber([In] int Index, [In] int UDNumber);
		
		/// <summary>
		/// The host and user fields from here to SetUserEMail come as Get/Set pairs over a single
		/// BSTR each, with consecutive DispIds 1 to 20 and no status output.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetHostProductName([Out, MarshalAs(UnmanagedType.BStr)] out string HostProductName);
		
		/// <summary>
		/// Setter paired with GetHostProductName.
		/// </summary>
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetHostProductName([In, MarshalAs(UnmanagedType.BStr)] string HostProductName);
		
		/// <summary>
		/// Getter for the host description.
		/// </summary>
		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetHostDescription([Out, MarshalAs(UnmanagedType.BStr)] out string HostDescription);
		
		/// <summary>
		/// Setter paired with GetHostDescription.
		/// </summary>
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetHostDescription([In, MarshalAs(UnmanagedType.BStr)] string HostDescription);
		
		/// <summary>
		/// Getter for the host serial number.
		/// </summary>
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetHostSerialNumber([Out, MarshalAs(UnmanagedType.BStr)] out string HostSerialNumber);
		
		/// <summary>
		/// Setter paired with GetHostSerialNumber.
		/// </summary>
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetHostSerialNumber([In, MarshalAs(UnmanagedType.BStr)] string HostSerialNumber);
		
		/// <summary>
		/// Getter for CoName.
		/// </summary>
		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetCoName([Out, MarshalAs(UnmanagedType.BStr)] out string CoName);
		
		/// <summary>
		/// Setter paired with GetCoName.
		/// </summary>
		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetCoName([In, MarshalAs(UnmanagedType.BStr)] string CoName);
		
		/// <summary>
		/// Getter for the user name.
		/// </summary>
		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetUserName([Out, MarshalAs(UnmanagedType.BStr)] out string UserName);
		
		/// <summary>
		/// Setter paired with GetUserName.
		/// </summary>
		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetUserName([In, MarshalAs(UnmanagedType.BStr)] string UserName);
		
		/// <summary>
		/// The three address lines are separate pairs rather than one multi-line field.
		/// </summary>
		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetUserAddress1([Out, MarshalAs(UnmanagedType.BStr)] out string UserAddress1);
		
		/// <summary>
		/// Setter for the first address line.
		/// </summary>
		[DispId(12)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetUserAddress1([In, MarshalAs(UnmanagedType.BStr)] string UserAddress1);
		
		/// <summary>
		/// Getter for the second address line.
		/// </summary>
		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetUserAddress2([Out, MarshalAs(UnmanagedType.BStr)] out string UserAddress2);
		
		/// <summary>
		/// Setter for the second address line.
		/// </summary>
		[DispId(14)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetUserAddress2([In, MarshalAs(UnmanagedType.BStr)] string UserAddress2);
		
		/// <summary>
		/// Getter for the third address line.
		/// </summary>
		[DispId(15)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetUserAddress3([Out, MarshalAs(UnmanagedType.BStr)] out string UserAddress3);
		
		/// <summary>
		/// Setter for the third address line.
		/// </summary>
		[DispId(16)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetUserAddress3([In, MarshalAs(UnmanagedType.BStr)] string UserAddress3);
		
		/// <summary>
		/// Getter for the user phone.
		/// </summary>
		[DispId(17)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetUserPhone([Out, MarshalAs(UnmanagedType.BStr)] out string UserPhone);
		
		/// <summary>
		/// Setter for the user phone.
		/// </summary>
		[DispId(18)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetUserPhone([In, MarshalAs(UnmanagedType.BStr)] string UserPhone);
		
		/// <summary>
		/// Getter for the user e-mail.
		/// </summary>
		[DispId(19)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetUserEMail([Out, MarshalAs(UnmanagedType.BStr)] out string UserEMail);
		
		/// <summary>
		/// Setter for the user e-mail.
		/// </summary>
		[DispId(20)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetUserEMail([In, MarshalAs(UnmanagedType.BStr)] string UserEMail);
		
		/// <summary>
		/// Takes a string to prepend to the fingerprint and reports no status.
		/// </summary>
		[DispId(21)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetPrependFingerPrintString([In, MarshalAs(UnmanagedType.BStr)] string PrependedFingerPrintString);
		
		/// <summary>
		/// The only member with no parameters at all, so it gives the caller nothing to inspect
		/// afterwards.
		/// </summary>
		[DispId(22)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ForceRecover();
		
		/// <summary>
		/// Answers with a single bool and no return_code.
		/// </summary>
		[DispId(37)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void IsSystemAuthorized([Out] out System.Boolean IsAuthorized);
		
		/// <summary>
		/// Reports its check only as a return_code, with no separate flag.
		/// </summary>
		[DispId(38)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ValidateExpiration([Out] out int return_code);
		
		/// <summary>
		/// Returns the fingerprint in two forms: an int embed-length value and a full-length
		/// string.
		/// </summary>
		[DispId(39)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetHostMachineFingerPrints([Out] out int EmbedLengthFingerPrint, [Out, MarshalAs(UnmanagedType.BStr)] out string FullLengthFingerPrintStr);
		
		/// <summary>
		/// Checks a code and returns IsValid and ValidatedAuthDefID besides return_code. Its name
		/// suggests it only validates, while InputActivationCode submits the code.
		/// </summary>
		[DispId(40)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ValidateActivationCode([In, MarshalAs(UnmanagedType.BStr)] string ActivationCode, [Out] out System.Boolean IsValid, [Out] out int ValidatedAuthDefID, [Out] out int return_code);
		
		/// <summary>
		/// Gives the period as one int, alongside the date form from GetExpirePeriodDate.
		/// </summary>
		[DispId(41)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetExpirePeriodDuration([Out] out int PeriodDuration, [Out] out int return_code);
		
		/// <summary>
		/// Splits the last-used time into year, month, day, hour and minute, the same order as the
		/// expiry getters. Here the sixth output is a return_code instead of a flag.
		/// </summary>
		[DispId(42)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetLastUsedDateTime([Out] out int LUDTYear, [Out] out int LUDTMo, [Out] out int LUDTDay, [Out] out int LUDTHour, [Out] out int LUDTMin, [Out] out int return_code);
		
		/// <summary>
		/// Extends GetAuthorizationDetails with StoredSerialNumber. The int it returns is named
		/// ParameterReceived here.
		/// </summary>
		[DispId(43)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetAuthorizationDetailsEx([In] int AuthorizationCodeID, [Out] out System.Boolean Activated, [Out] out int ParameterReceived, [Out, MarshalAs(UnmanagedType.BStr)] out string StoredSerialNumber, [Out] out int return_code);
		
		/// <summary>
		/// Extends SetAuthorizationDetails with a SerialNumber argument and keeps the password
		/// requirement.
		/// </summary>
		[DispId(44)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetAuthorizationDetailsEx([In] int AuthorizationDefinitionID, [In, MarshalAs(UnmanagedType.BStr)] string AuthPassword, [In] System.Boolean Activated, [In] int ParameterValue, [In, MarshalAs(UnmanagedType.BStr)] string SerialNumber, [Out] out int return_code);
		
		/// <summary>
		/// All serial numbers come back in one BSTR.
		/// </summary>
		[DispId(45)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetAllSerialNumbers([Out, MarshalAs(UnmanagedType.BStr)] out string SerialNumberList);
		
		/// <summary>
		/// Reports through a Success bool rather than a return_code. ProxyPort is an int here,
		/// while OnPrepareAutoActivate returns its port as an Int16, which holds at most 32767.
		/// </summary>
		[DispId(23)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetProxyServerInfo([In] System.Boolean UseProxyServer, [In, MarshalAs(UnmanagedType.BStr)] string ProxyServerName, [In] int ProxyPort, [In] System.Boolean UseProxyAuthentication, [In, MarshalAs(UnmanagedType.BStr)] string ProxyUserName, [In, MarshalAs(UnmanagedType.BStr)] string ProxyPassword, [Out] out System.Boolean Success);
		
		/// <summary>
		/// Mirrors SetProxyServerInfo in the same order, with every value as an out parameter,
		/// including the password as plain text.
		/// </summary>
		[DispId(46)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void GetProxyServerInfo([Out] out System.Boolean UseProxyServer, [Out, MarshalAs(UnmanagedType.BStr)] out string ProxyServerName, [Out] out int ProxyPort, [Out] out System.Boolean UseProxyAuthentication, [Out, MarshalAs(UnmanagedType.BStr)] out string ProxyUserName, [Out, MarshalAs(UnmanagedType.BStr)] out string ProxyPassword, [Out] out System.Boolean Success);
		
		/// <summary>
		/// Check-in can be addressed by definition ID here, by serial number in SNCheckInBySN, or
		/// for copy protection in SNCheckInCopyProtection.
		/// </summary>
		[DispId(48)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SNCheckInByID([In] int AuthDefID, [Out] out int return_code);
		
		/// <summary>
		/// Check-in addressed by serial number; status comes back as return_code.
		/// </summary>
		[DispId(54)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SNCheckInBySN([In, MarshalAs(UnmanagedType.BStr)] string ASerialNumber, [Out] out int return_code);
		
		/// <summary>
		/// Takes no input. Compare the OnAttemptCheckInCopyProtection event, whose AllowCheckIn
		/// output a sink sets.
		/// </summary>
		[DispId(55)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SNCheckInCopyProtection([Out] out int return_code);
		
		/// <summary>
		/// Submits a serial number for automatic activation with a return_code.
		/// OnAutoActivateResult carries an activation code and its own return_code.
		/// </summary>
		[DispId(56)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void AutoActivateSerialNumber([In, MarshalAs(UnmanagedType.BStr)] string ASerialNumber, [Out] out int return_code);
		
		/// <summary>
		/// Takes the URL first, then a full proxy set in the same order as SetProxyServerInfo.
		/// </summary>
		[DispId(57)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void QuickTestCheckPointConnection([In, MarshalAs(UnmanagedType.BStr)] string CheckPointURL, [In] System.Boolean UseProxyServer, [In, MarshalAs(UnmanagedType.BStr)] string ProxyServerName, [In] int ProxyPort, [In] System.Boolean UseProxyAuthentication, [In, MarshalAs(UnmanagedType.BStr)] string ProxyUserName, [In, MarshalAs(UnmanagedType.BStr)] string ProxyPassword, [Out] out int return_code);
		
		/// <summary>
		/// Same as InputActivationCode but also passes the serial number the code belongs to.
		/// </summary>
		[DispId(58)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void InputActivationCodeSN([In, MarshalAs(UnmanagedType.BStr)] string ActivationCode, [In, MarshalAs(UnmanagedType.BStr)] string SerialNumber, [Out] out int return_code);
	}
	
	/// <summary>
	/// IZalreTixectorEvents
	/// </summary>
	/// <remarks>

	/// ID: 842DC6CA-1D0D-46B0-A4D5-CF53282FC9C6

	/// </remarks>
	[Guid("842DC6CA-1D0D-46B0-A4D5-CF53282FC9C6")]	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]	[TypeLibType(TypeLibTypeFlags.FDispatchable)]	[ComImport()]	public interface IZalreTixectorEvents
	{
		
		/// <summary>
		/// A sink implements this interface, and calls arrive through IDispatch by DispId, so ids 1
		/// to 7 must keep matching the source. PreserveSig keeps these void signatures as declared.
		/// The sink answers by setting ActualLFNamePath.
		/// </summary>
		[DispId(1)]
		[PreserveSig()]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnMissingLicenseFile([In, MarshalAs(UnmanagedType.BStr)] string ExpectedLFNamePath, [Out, MarshalAs(UnmanagedType.BStr)] out string ActualLFNamePath);
		
		/// <summary>
		/// The sink receives a request code and answers with an activation code in
		/// InputActivationCode. Its delegate twin declared above has the same parameters.
		/// </summary>
		[DispId(2)]
		[PreserveSig()]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnAttemptReleaseCP([In, MarshalAs(UnmanagedType.BStr)] string ReleaseCPAuthRequestCode, [Out, MarshalAs(UnmanagedType.BStr)] out string InputActivationCode);
		
		/// <summary>
		/// Same request-code and activation-code exchange as OnAttemptReleaseCP, for recovery.
		/// </summary>
		[DispId(3)]
		[PreserveSig()]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnAttemptRecover([In, MarshalAs(UnmanagedType.BStr)] string RecoverAuthRequestCode, [Out, MarshalAs(UnmanagedType.BStr)] out string InputActivationCode);
		
		/// <summary>
		/// The sink's AllowDeactivate output is the answer to the attempt.
		/// </summary>
		[DispId(4)]
		[PreserveSig()]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnAttemptDeactivate([Out] out System.Boolean AllowDeactivate);
		
		/// <summary>
		/// The sink's AllowCheckIn output is the answer to the attempt.
		/// </summary>
		[DispId(5)]
		[PreserveSig()]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnAttemptCheckInCopyProtection([Out] out System.Boolean AllowCheckIn);
		
		/// <summary>
		/// Receives a request code and a connection-detected flag, and returns a serial number, an
		/// Int16 method selector and a full proxy set. Both RequestActivateMethod and
		/// ProxyServerPort are Int16, unlike the int ports on IZalreTixector.
		/// </summary>
		[DispId(6)]
		[PreserveSig()]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnPrepareAutoActivate([In, MarshalAs(UnmanagedType.BStr)] string AuthRequestCode, [In] System.Boolean CheckPointConnectionDetected, [Out, MarshalAs(UnmanagedType.BStr)] out string SerialNumber, [Out] out System.Int16 RequestActivateMethod, [Out] out System.Boolean UseProxy, [Out] out System.Boolean UseProxyAuth, [Out, MarshalAs(UnmanagedType.BStr)] out string ProxyServerName, [Out] out System.Int16 ProxyServerPort, [Out, MarshalAs(UnmanagedType.BStr)] out string ProxyServerUserName, [Out, MarshalAs(UnmanagedType.BStr)] out string ProxyServerPassword);
		
		/// <summary>
		/// Delivers the received activation code (the parameter name is spelled ActivCodeRecieved)
		/// and a return_code, which ReturnCodeToMessage can turn into text.
		/// </summary>
		[DispId(7)]
		[PreserveSig()]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnAutoActivateResult([In, MarshalAs(UnmanagedType.BStr)] string ActivCodeRecieved, [In] int return_code);
	}
}
