/*
 * Declares a managed wrapper over a registered COM component, together with two enums that name
 * its integer codes. Callers create the component through the coclass interface and call its
 * methods, which hand back every result through out parameters, many of them ending with an int
 * return_code. They can also subscribe to its events, which the runtime connects to the
 * component's connection points. The runtime forwards each call to the component, marshalling
 * strings as BSTRs. RETURNCODES names integer outcomes, and REQUESTEDACTIVATEMETHOD names two
 * activation choices.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZalreTix {
    /// <summary>
    /// Runtime-callable wrapper for the registered COM class with this GUID. Every member is
    /// extern, so no managed body runs and each call goes straight to the component. TypeLibType(2)
    /// marks the class as creatable, and ClassInterfaceType.None means callers reach it only
    /// through the listed interfaces. The ComSourceInterfaces string is a double-null-terminated
    /// list naming the event interface, and its events surface through IZalreTixectorEvents_Event.
    /// </summary>
    [TypeLibType(2)]
    [Guid("83A5D774-98AF-4A67-930C-D2904887C629")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("ZalreTix.IZalreTixectorEvents\0\0")]
    [ComImport]
    public class ZalreTixectorClass : IZalreTixector, ZalreTixector, IZalreTixectorEvents_Event {
        /// <summary>
        /// StartUp takes three BSTR strings and two ints and reports its outcome through
        /// return_code. No PreserveSig attribute is applied, so a failing HRESULT from the
        /// component is thrown as a COMException instead of landing in return_code. Callers
        /// therefore need both a catch and a check of the returned int. Its dispatch ID 0x60020000
        /// lies outside the small sequential IDs the other members use, and it matters when the
        /// call goes through IDispatch.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x60020000)]
        public virtual extern void StartUp([In, MarshalAs(UnmanagedType.BStr)] string MainLFName, [In, MarshalAs(UnmanagedType.BStr)] string MainLFPassword, [In, MarshalAs(UnmanagedType.BStr)] string GlobalAuthPassword, [In] int FPCode, [In] int DebugFlags, out int return_code);
        /// <summary>
        /// The activation string goes in as a BSTR. The int that comes back can be cast to
        /// RETURNCODES for a name, or passed to ReturnCodeToMessage for text.
        /// </summary>
        [DispId(0x18)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void InputActivationCode([In, MarshalAs(UnmanagedType.BStr)] string ActivationCode, out int return_code);
        /// <summary>
        /// The component allocates AuthRequestCode as a BSTR, and the marshaller turns it into a
        /// managed string and frees the native copy. The int argument selects which authorization
        /// ID the request is for.
        /// </summary>
        [DispId(0x19)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RequestActivation([In] int RequestedAuthCodeID, [MarshalAs(UnmanagedType.BStr)] out string AuthRequestCode, out int return_code);
        /// <summary>
        /// Like RequestActivation, this yields a generated string plus a status, but it takes no ID
        /// argument.
        /// </summary>
        [DispId(0x1a)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RequestDeactivation([MarshalAs(UnmanagedType.BStr)] out string DeactivationConfirmationCode, out int return_code);
        /// <summary>
        /// Unlike RequestDeactivation, this produces no code string; only return_code reports the
        /// outcome.
        /// </summary>
        [DispId(0x1b)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ForceDeactivate(out int return_code);
        /// <summary>
        /// This returns three values for one authorization ID. GetAuthorizationDetailsEx returns
        /// the same values plus a stored serial number string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x1c)]
        public virtual extern void GetAuthorizationDetails([In] int AuthorizationCodeID, out bool Activated, out int ParameterValue, out int return_code);
        /// <summary>
        /// The bool parameter marshals as a VARIANT_BOOL by default in COM interop, so true crosses
        /// as -1 and false as 0. SetAuthorizationDetailsEx adds a SerialNumber argument after
        /// ParameterValue.
        /// </summary>
        [DispId(0x1d)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetAuthorizationDetails([In] int AuthorizationCodeID, [In, MarshalAs(UnmanagedType.BStr)] string AuthPassword, [In] bool Activated, [In] int ParameterValue, out int return_code);
        /// <summary>
        /// This is the one method that takes return_code as an input. Feeding it the int from any
        /// other call yields a BSTR message, so callers can show text without mapping RETURNCODES
        /// themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(30)]
        public virtual extern void ReturnCodeToMessage([In] int return_code, [MarshalAs(UnmanagedType.BStr)] out string Message);
        /// <summary>
        /// The date arrives as separate int parts with no return_code, so an unset date is visible
        /// only in the values themselves. Building a DateTime from them, for example new
        /// DateTime(year, 0, day, hour, minute, 0) when the month is 0, throws
        /// ArgumentOutOfRangeException, so check the parts first.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x1f)]
        public virtual extern void GetExpireDate(out int ExpireYear, out int ExpireMonth, out int ExpireDay, out int ExpireHour, out int ExpireMinute, out bool IsExpireType);
        /// <summary>
        /// It has the same six-output shape as GetExpireDate; only the dispatch ID differs.
        /// </summary>
        [DispId(0x20)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetHardExpireDate(out int ExpireYear, out int ExpireMonth, out int ExpireDay, out int ExpireHour, out int ExpireMinute, out bool IsExpireType);
        /// <summary>
        /// It has the same shape again. GetExpirePeriodDuration returns a single int duration with
        /// a return_code instead of date parts.
        /// </summary>
        [DispId(0x21)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetExpirePeriodDate(out int ExpireYear, out int ExpireMonth, out int ExpireDay, out int ExpireHour, out int ExpireMinute, out bool IsExpireType);
        /// <summary>
        /// Remaining, limit and count share one shape: an int plus the IsExpireType flag. None of
        /// the three returns a status code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x22)]
        public virtual extern void GetExecutionsRemaining(out int ExecutionsRemaining, out bool IsExpireType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x23)]
        public virtual extern void GetExecutionLimit(out int ExecutionLimit, out bool IsExpireType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x24)]
        public virtual extern void GetExecutionCount(out int ExecutionCount, out bool IsExpireType);
        /// <summary>
        /// GetUDString, GetUDDate and GetUDNumber each read a slot chosen by Index. Each is paired
        /// with a setter that writes the same kind of slot and returns nothing, so a bad Index can
        /// surface only as a COMException.
        /// </summary>
        [DispId(0x2f)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetUDString([In] int Index, [MarshalAs(UnmanagedType.BStr)] out string UDString);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x31)]
        public virtual extern void SetUDString([In] int Index, [In, MarshalAs(UnmanagedType.BStr)] string UDString);
        /// <summary>
        /// The date slot is split into year, month and day ints, with no time parts.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(50)]
        public virtual extern void GetUDDate([In] int Index, out int UDDateYear, out int UDDateMonth, out int UDDateDay);
        [DispId(0x33)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetUDDate([In] int Index, [In] int UDDateYear, [In] int UDDateMonth, [In] int UDDateDay);
        [DispId(0x34)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetUDNumber([In] int Index, out int UDNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x35)]
        public virtual extern void SetUDNumber([In] int Index, [In] int UDNumber);
        /// <summary>
        /// Host and user fields come in get/set pairs with dispatch IDs 1 to 20. Every getter has
        /// an odd ID and its setter the next even one; for example, GetUserName is 9 and
        /// SetUserName is 10.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetHostProductName([MarshalAs(UnmanagedType.BStr)] out string HostProductName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        public virtual extern void SetHostProductName([In, MarshalAs(UnmanagedType.BStr)] string HostProductName);
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetHostDescription([MarshalAs(UnmanagedType.BStr)] out string HostDescription);
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetHostDescription([In, MarshalAs(UnmanagedType.BStr)] string HostDescription);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public virtual extern void GetHostSerialNumber([MarshalAs(UnmanagedType.BStr)] out string HostSerialNumber);
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetHostSerialNumber([In, MarshalAs(UnmanagedType.BStr)] string HostSerialNumber);
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCoName([MarshalAs(UnmanagedType.BStr)] out string CoName);
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCoName([In, MarshalAs(UnmanagedType.BStr)] string CoName);
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetUserName([MarshalAs(UnmanagedType.BStr)] out string UserName);
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetUserName([In, MarshalAs(UnmanagedType.BStr)] string UserName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(11)]
        public virtual extern void GetUserAddress1([MarshalAs(UnmanagedType.BStr)] out string UserAddress1);
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetUserAddress1([In, MarshalAs(UnmanagedType.BStr)] string UserAddress1);
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetUserAddress2([MarshalAs(UnmanagedType.BStr)] out string UserAddress2);
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetUserAddress2([In, MarshalAs(UnmanagedType.BStr)] string UserAddress2);
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetUserAddress3([MarshalAs(UnmanagedType.BStr)] out string UserAddress3);
        [DispId(0x10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetUserAddress3([In, MarshalAs(UnmanagedType.BStr)] string UserAddress3);
        [DispId(0x11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetUserPhone([MarshalAs(UnmanagedType.BStr)] out string UserPhone);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x12)]
        public virtual extern void SetUserPhone([In, MarshalAs(UnmanagedType.BStr)] string UserPhone);
        [DispId(0x13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetUserEMail([MarshalAs(UnmanagedType.BStr)] out string UserEMail);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(20)]
        public virtual extern void SetUserEMail([In, MarshalAs(UnmanagedType.BStr)] string UserEMail);
        /// <summary>
        /// This setter has no matching getter in this class. Its string is passed through as a
        /// BSTR.
        /// </summary>
        [DispId(0x15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetPrependFingerPrintString([In, MarshalAs(UnmanagedType.BStr)] string PrependedFingerPrintString);
        /// <summary>
        /// ForceRecover takes and returns nothing, so failure can only appear as an exception from
        /// a failing HRESULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x16)]
        public virtual extern void ForceRecover();
        /// <summary>
        /// This returns a plain bool, with no return_code, unlike ValidateExpiration just below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x25)]
        public virtual extern void IsSystemAuthorized(out bool IsAuthorized);
        [DispId(0x26)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ValidateExpiration(out int return_code);
        /// <summary>
        /// The call yields two forms of one value: an int for the embedded length and a string for
        /// the full length.
        /// </summary>
        [DispId(0x27)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetHostMachineFingerPrints(out int EmbedLengthFingerPrint, [MarshalAs(UnmanagedType.BStr)] out string FullLengthFingerPrintStr);
        /// <summary>
        /// It returns three values: IsValid, the ID the code validated against in
        /// ValidatedAuthDefID, and return_code. It checks a code without taking the
        /// InputActivationCode path.
        /// </summary>
        [DispId(40)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ValidateActivationCode([In, MarshalAs(UnmanagedType.BStr)] string ActivationCode, out bool IsValid, out int ValidatedAuthDefID, out int return_code);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x29)]
        public virtual extern void GetExpirePeriodDuration(out int PeriodDuration, out int return_code);
        /// <summary>
        /// The date parts match the expiry getters, but this one also returns a return_code. The
        /// month and minute parameters are named LUDTMo and LUDTMin.
        /// </summary>
        [DispId(0x2a)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetLastUsedDateTime(out int LUDTYear, out int LUDTMo, out int LUDTDay, out int LUDTHour, out int LUDTMin, out int return_code);
        [DispId(0x2b)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetAuthorizationDetailsEx([In] int AuthorizationCodeID, out bool Activated, out int ParameterReceived, [MarshalAs(UnmanagedType.BStr)] out string StoredSerialNumber, out int return_code);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x2c)]
        public virtual extern void SetAuthorizationDetailsEx([In] int AuthorizationDefinitionID, [In, MarshalAs(UnmanagedType.BStr)] string AuthPassword, [In] bool Activated, [In] int ParameterValue, [In, MarshalAs(UnmanagedType.BStr)] string SerialNumber, out int return_code);
        /// <summary>
        /// All serial numbers come back in one BSTR rather than as an array. How they are separated
        /// is up to the component.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x2d)]
        public virtual extern void GetAllSerialNumbers([MarshalAs(UnmanagedType.BStr)] out string SerialNumberList);
        /// <summary>
        /// This setter reports through the Success bool instead of return_code. The port is an int
        /// here, while the OnPrepareAutoActivate handler supplies its port as a short.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x17)]
        public virtual extern void SetProxyServerInfo([In] bool UseProxyServer, [In, MarshalAs(UnmanagedType.BStr)] string ProxyServerName, [In] int ProxyPort, [In] bool UseProxyAuthentication, [In, MarshalAs(UnmanagedType.BStr)] string ProxyUserName, [In, MarshalAs(UnmanagedType.BStr)] string ProxyPassword, [Out] out bool Success);
        /// <summary>
        /// This mirrors SetProxyServerInfo with every argument as an out parameter, including the
        /// password string. Success says whether the values were read.
        /// </summary>
        [DispId(0x2e)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetProxyServerInfo(out bool UseProxyServer, [MarshalAs(UnmanagedType.BStr)] out string ProxyServerName, out int ProxyPort, out bool UseProxyAuthentication, [MarshalAs(UnmanagedType.BStr)] out string ProxyUserName, [MarshalAs(UnmanagedType.BStr)] out string ProxyPassword, out bool Success);
        /// <summary>
        /// There are three check-in variants: by authorization ID, by serial number string, and one
        /// with no selector. All three report only through return_code.
        /// </summary>
        [DispId(0x30)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SNCheckInByID([In] int AuthDefID, out int return_code);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x36)]
        public virtual extern void SNCheckInBySN([In, MarshalAs(UnmanagedType.BStr)] string ASerialNumber, out int return_code);
        [DispId(0x37)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SNCheckInCopyProtection(out int return_code);
        [DispId(0x38)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AutoActivateSerialNumber([In, MarshalAs(UnmanagedType.BStr)] string ASerialNumber, out int return_code);
        /// <summary>
        /// The URL comes first, followed by proxy arguments in the same order and types as
        /// SetProxyServerInfo. The result arrives in return_code rather than a Success bool.
        /// </summary>
        [DispId(0x39)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void QuickTestCheckPointConnection([In, MarshalAs(UnmanagedType.BStr)] string CheckPointURL, [In] bool UseProxyServer, [In, MarshalAs(UnmanagedType.BStr)] string ProxyServerName, [In] int ProxyPort, [In] bool UseProxyAuthentication, [In, MarshalAs(UnmanagedType.BStr)] string ProxyUserName, [In, MarshalAs(UnmanagedType.BStr)] string ProxyPassword, out int return_code);
        /// <summary>
        /// This takes the same activation string as InputActivationCode plus a serial number, in
        /// that order.
        /// </summary>
        [DispId(0x3a)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void InputActivationCodeSN([In, MarshalAs(UnmanagedType.BStr)] string ActivationCode, [In, MarshalAs(UnmanagedType.BStr)] string SerialNumber, out int return_code);
        /// <summary>
        /// These events are extern as well. The runtime supplies their add and remove accessors,
        /// which reach the event provider named on IZalreTixectorEvents_Event. The first added
        /// handler connects a sink, and handlers run when the component raises the matching source
        /// method.
        /// </summary>
        public virtual extern event IZalreTixectorEvents_OnMissingLicenseFileEventHandler OnMissingLicenseFile;
        public virtual extern event IZalreTixectorEvents_OnAttemptReleaseCPEventHandler OnAttemptReleaseCP;
        public virtual extern event IZalreTixectorEvents_OnAttemptRecoverEventHandler OnAttemptRecover;
        public virtual extern event IZalreTixectorEvents_OnAttemptDeactivateEventHandler OnAttemptDeactivate;
        public virtual extern event IZalreTixectorEvents_OnAttemptCheckInCopyProtectionEventHandler OnAttemptCheckInCopyProtection;
        public virtual extern event IZalreTixectorEvents_OnPrepareAutoActivateEventHandler OnPrepareAutoActivate;
        public virtual extern event IZalreTixectorEvents_OnAutoActivateResultEventHandler OnAutoActivateResult;
    }

    /// <summary>
    /// The coclass interface: it carries the default interface's GUID, and CoClass lets
    /// "new ZalreTixector()" create a ZalreTixectorClass.
    /// </summary>
    [ComImport]
    [Guid("2DEEB1D7-0B44-4142-9E7B-07477781696C")]
    [CoClass(typeof(ZalreTixectorClass))]
    public interface ZalreTixector : IZalreTixector, IZalreTixectorEvents_Event {
    }

    /// <summary>
    /// The managed face of the source interface IZalreTixectorEvents: one event for each of its
    /// methods. Adding or removing a handler goes through IZalreTixectorEvents_EventProvider, which
    /// connects a sink to the component.
    /// </summary>
    [ComEventInterface(typeof(IZalreTixectorEvents), typeof(IZalreTixectorEvents_EventProvider))]
    [TypeLibType(0x10)]
    [ComVisible(false)]
    public interface IZalreTixectorEvents_Event {
        /// <summary>
        /// Each event here matches a class event of the same name and delegate type, so the coclass
        /// interface exposes the events.
        /// </summary>
        event IZalreTixectorEvents_OnMissingLicenseFileEventHandler OnMissingLicenseFile;
        event IZalreTixectorEvents_OnAttemptReleaseCPEventHandler OnAttemptReleaseCP;
        event IZalreTixectorEvents_OnAttemptRecoverEventHandler OnAttemptRecover;
        event IZalreTixectorEvents_OnAttemptDeactivateEventHandler OnAttemptDeactivate;
        event IZalreTixectorEvents_OnAttemptCheckInCopyProtectionEventHandler OnAttemptCheckInCopyProtection;
        event IZalreTixectorEvents_OnPrepareAutoActivateEventHandler OnPrepareAutoActivate;
        event IZalreTixectorEvents_OnAutoActivateResultEventHandler OnAutoActivateResult;
    }

    /// <summary>
    /// The handler receives the expected licence file path and must assign ActualLFNamePath,
    /// because C# requires every out parameter to be set before the handler returns.
    /// </summary>
    [ComVisible(false)]
    public delegate void IZalreTixectorEvents_OnMissingLicenseFileEventHandler([In, MarshalAs(UnmanagedType.BStr)] string ExpectedLFNamePath, [MarshalAs(UnmanagedType.BStr), Out] out string ActualLFNamePath);
	
    /// <summary>
    /// A handler must assign all eight out parameters before returning, even those it does not use.
    /// RequestActivateMethod and ProxyServerPort are shorts, so a port above 32767 does not survive
    /// the cast: (short)40000 becomes -25536. AuthRequestCode and CheckPointConnectionDetected are
    /// the only inputs.
    /// </summary>
    [ComVisible(false)]
    public delegate void IZalreTixectorEvents_OnPrepareAutoActivateEventHandler([In, MarshalAs(UnmanagedType.BStr)] string AuthRequestCode, [In] bool CheckPointConnectionDetected, [MarshalAs(UnmanagedType.BStr), Out] out string SerialNumber, out short RequestActivateMethod, out bool UseProxy, out bool UseProxyAuth, [MarshalAs(UnmanagedType.BStr), Out] out string ProxyServerName, out short ProxyServerPort, [MarshalAs(UnmanagedType.BStr), Out] out string ProxyServerUserName, [Out, MarshalAs(UnmanagedType.BStr)] out string ProxyServerPassword);
}

namespace ZalreTix
{
    /// <summary>
    /// The Guid on an enum carries the type library identity and has no effect on member values in
    /// managed code.
    /// </summary>
    [Guid("0833AF12-4770-4C81-AD49-31997ADE7371")]
    public enum REQUESTEDACTIVATEMETHOD
    {
        /// <summary>
        /// With no explicit values, RAM_MANUAL is 0 and RAM_AUTO is 1. Passing either where a short
        /// or int is expected needs a cast; for example, (short)REQUESTEDACTIVATEMETHOD.RAM_AUTO
        /// gives 1.
        /// </summary>
        RAM_MANUAL,
        RAM_AUTO
    }

    /// <summary>
    /// The values are explicit and grouped: TRUE_ members run from 100 to 107, and FALSE_ members
    /// start at 500. Casting an int that matches no member still succeeds, but Enum.IsDefined
    /// returns false and ToString prints the number, so 530 prints as "530".
    /// </summary>
    [Guid("F13D7643-4326-4AF8-AA23-4480751D0DF4")]
    public enum RETURNCODES
    {
        /// <summary>
        /// The TRUE_ block is contiguous, so an int from 100 to 107 always maps to a name.
        /// </summary>
        TRUE_NON_EXPIRY = 100,
        TRUE_EXPIRY = 101,
        TRUE_CODE_ACTIVATED = 102,
        TRUE_CODE_VALID = 103,
        TRUE_CHECKED_IN = 104,
        TRUE_CODE_GENERATED = 105,
        TRUE_LICENSE_DEACTIVATED = 106,
        TRUE_CONNECTED = 107,
        /// <summary>
        /// The first FALSE_ block runs without gaps from 500 to 523.
        /// </summary>
        FALSE_INSTALL_DATE_INVALID = 500,
        FALSE_NOT_VIRGIN_INSTALL = 501,
        FALSE_LFS_NOT_CORROBORRATE = 502,
        FALSE_LICENSE_EXPIRED = 503,
        FALSE_MISSING_MAIN_LF = 504,
        FALSE_MAIN_LF_CORRUPT = 505,
        FALSE_CODE_NOT_ACTIVATED = 506,
        FALSE_WAITING_FOR_CODE = 507,
        FALSE_CLOCK_TURNED_BACK = 508,
        FALSE_LICENSE_DEACTIVATED = 509,
        FALSE_REFUSE_TO_DEACTIVATE = 510,
        FALSE_NO_DEACTIVATE_ID = 511,
        FALSE_DEACTIVATION_ID_ONLY = 512,
        FALSE_SYSTEM_NOT_AUTHORIZED = 513,
        FALSE_LICENSE_NEEDS_RECOVERY = 514,
        FALSE_CODE_OUT_OF_RANGE = 515,
        FALSE_PRECONDITION_NOT_MET = 516,
        FALSE_NOT_AUTH_NOT_EXPIRED = 517,
        FALSE_NOT_AUTH_CLOCK_TURNED_BACK = 518,
        FALSE_NOT_AUTH_EXPIRED = 519,
        FALSE_MLF_ACCESS_DENIED = 520,
        FALSE_MLF_READONLY = 521,
        FALSE_AF_VK_ACCESS_DENIED = 522,
        FALSE_AF_READONLY = 523,
        /// <summary>
        /// A second block, FALSE_CODE_INVALID_*, starts at 550 after a gap, so 524 to 549 have no
        /// names.
        /// </summary>
        FALSE_CODE_INVALID_BAD_ID = 550,
        FALSE_CODE_INVALID_BAD_FP = 551,
        FALSE_CODE_INVALID_EXPIRED_SL = 552,
        FALSE_CODE_INVALID_SINGLE_USE = 553,
        FALSE_CODE_INVALID_FORMAT = 554,
        FALSE_CODE_INVALID_PASSWORD = 555,
        /// <summary>
        /// Both 600 and 601 are named; the values from 602 to 619 are not.
        /// </summary>
        FALSE_LICENSE_NOT_INITIALIZED = 600,
        FALSE_NOT_VALID_HOST_APP = 601,
        /// <summary>
        /// Serial number and connection outcomes occupy 620 to 624.
        /// </summary>
        FALSE_NO_SN = 620,
        FALSE_INVALID_SN = 621,
        FALSE_NO_CHECKPOINT_URL = 622,
        FALSE_CONNECTION_FAILURE = 623,
        FALSE_NO_ACTIVATIONS = 624,
        /// <summary>
        /// FALSE_INTERNAL_FAILURE stands alone at 901, so everything from 625 to 900 has no name.
        /// </summary>
        FALSE_INTERNAL_FAILURE = 901
    }
}
