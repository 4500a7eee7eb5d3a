/*
 * Declares the managed COM interop surface for a licensing ActiveX control. It has a dispatch
 * interface of methods and read-only properties, and a coclass whose extern members the runtime
 * forwards to the COM object by DispId. It also holds the enums passed as integers across that
 * boundary and the event interfaces tied to the event provider. Creating LicenseActiveXControl
 * with new yields the coclass through its CoClass attribute, so calls reach the native control.
 * The Finalize part of the event provider here tears down what the provider set up on its
 * connection point.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;

namespace LicenseControlLib {
    /// <summary>
    /// ComImport with this Guid makes the runtime create the COM class of that id when the type is
    /// instantiated. ComSourceInterfaces names _DLicenseControlEvents as its outgoing interface.
    /// </summary>
    [ComImport]
    [Guid("59C513DE-59F2-47E0-AAE7-F477DC88555C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(_DLicenseControlEvents))]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class LicenseActiveXControlClass : LicenseActiveXControl,
      LicenseControlLib._DLicenseControl, LicenseControlLib._DLicenseControlEvents_Event
    {
        /// <summary>
        /// Each member is extern with InternalCall and Runtime code type, so it has no managed body
        /// and the runtime dispatches it to the COM object. Each DispId must equal the one on
        /// _DLicenseControl for the call to reach the right member.
        /// </summary>
        [DispId(0x64), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int Reserved(int param1, int param2);
        /// <summary>
        /// PreserveSig keeps the declared return value as the result. A failed operation therefore
        /// comes back as a PSLICENSE_ERRORCODE value that the caller has to check, not as an
        /// exception.
        /// </summary>
        [DispId(0x65), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern PSLICENSE_ERRORCODE Op(LICENSESIMOPERATION oper, PREDATOR_PRODUCT product, int maxver, int minver);
        [DispId(0x6e), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern int GetOptionBit(int index);
        /// <summary>
        /// fname is passed by reference as a BSTR, so the caller's variable may hold a different
        /// string after the call.
        /// </summary>
        [DispId(0x6f), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern PSLICENSE_ERRORCODE VerifyFileSignature([MarshalAs(UnmanagedType.BStr)] ref string fname);
        /// <summary>
        /// The returned BSTR is converted into a managed string.
        /// </summary>
        [DispId(140), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetErrorString(PSLICENSE_ERRORCODE err, LICENSESIMOPERATION Op, PREDATOR_PRODUCT product);
        /// <summary>
        /// These are get-only properties, including the ones whose names begin with Get, so they
        /// are read without parentheses.
        /// </summary>
        [DispId(120)]
        public virtual extern PREDATOR_PRODUCT product { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(121)]
        public virtual extern int Family { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(122)]
        public virtual extern int maxver { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(123)]
        public virtual extern int minver { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(124)]
        public virtual extern int DaysLeft { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(125)]
        public virtual extern int OEMid { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(126)]
        public virtual extern PSLICENSE_ERRORCODE Status { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(130)]
        public virtual extern string GetUserName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(131)]
        public virtual extern string GetCompanyName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(132)]
        public virtual extern string GetSerialNumber { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(133)]
        public virtual extern string GetProductName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(134)]
        public virtual extern string GetAppName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(135)]
        public virtual extern string GetUniqueID { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(136)]
        public virtual extern string GetLicenseTypeName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
    }

    /// <summary>
    /// The numbers must stay equal to the codes the control returns. Only SUCCESS is zero; the
    /// other members sit in blocks from -108 to -100, -10 to -1 (with -7 and -6 unused), 1 to 24
    /// and 500 to 508. A success test therefore has to compare with SUCCESS rather than look at the
    /// sign.
    /// </summary>
    public enum PSLICENSE_ERRORCODE
    {
        PSLICENSE_ERRORCODE_FILENOTFOUND = -100,
        PSLICENSE_ERRORCODE_PATHNOTFOUND = -101,
        PSLICENSE_ERRORCODE_DDEFAILURE = -102,
        PSLICENSE_ERRORCODE_BADEXTENSION = -103,
        PSLICENSE_ERRORCODE_ACCESSDENIED = -104,
        PSLICENSE_ERRORCODE_DLLNOTFOUND = -105,
        PSLICENSE_ERRORCODE_NOTENOUGHMEMORY = -106,
        PSLICENSE_ERRORCODE_SHARINGVIOLATION = -107,
        PSLICENSE_ERRORCODE_TRANSMISSIONERROR = -108,
        PSLICENSE_ERRORCODE_INVALIDPARAM = -10,
        PSLICENSE_ERRORCODE_PRODUCTNOTFOUND = -9,
        PSLICENSE_ERRORCODE_CANNOTACCESSSIMDB = -8,
        PSLICENSE_ERRORCODE_PIPEFAILED = -5,
        PSLICENSE_ERRORCODE_CANCELLED = -4,
        PSLICENSE_ERRORCODE_INTERNALERROR = -3,
        PSLICENSE_ERRORCODE_UNDEFINED = -2,
        PSLICENSE_ERRORCODE_FAILED = -1,
        PSLICENSE_ERRORCODE_SUCCESS = 0,
        PSLICENSE_ERRORCODE_NODRIVER = 1,
        PSLICENSE_ERRORCODE_NOSIM = 2,
        PSLICENSE_ERRORCODE_BADSIM = 3,
        PSLICENSE_ERRORCODE_EXPIRED = 4,
        PSLICENSE_ERRORCODE_BADSERACC = 5,
        PSLICENSE_ERRORCODE_DESFAILURE = 6,
        PSLICENSE_ERRORCODE_CRCFAILURE = 7,
        PSLICENSE_ERRORCODE_SIMWRITE = 8,
        PSLICENSE_ERRORCODE_SIMREAD = 9,
        PSLICENSE_ERRORCODE_CLOCKALTER = 10,
        PSLICENSE_ERRORCODE_REGISTRYALTER = 11,
        PSLICENSE_ERRORCODE_SIMALTER = 12,
        PSLICENSE_ERRORCODE_BADREGISTRY = 13,
        PSLICENSE_ERRORCODE_REGISTRYWRITE = 14,
        PSLICENSE_ERRORCODE_BADPRODUCT = 15,
        PSLICENSE_ERRORCODE_BADDATETIME = 16,
        PSLICENSE_ERRORCODE_WRONGVERSION = 17,
        PSLICENSE_ERRORCODE_WRONGPRODUCT = 18,
        PSLICENSE_ERRORCODE_ALREADYRUNNING = 19,
        PSLICENSE_ERRORCODE_FLMSERVERNOTFOUND = 20,
        PSLICENSE_ERRORCODE_FLMNOLICENSES = 21,
        PSLICENSE_ERRORCODE_UNABLETOCREATEFLM = 22,
        PSLICENSE_ERRORCODE_FLMNOTENABLED = 23,
        PSLICENSE_ERRORCODE_LOCKEDBYOTHERUSER = 24,
        PSLICENSE_ERRORCODE_NOHANDLE = 500,
        PSLICENSE_ERRORCODE_NODIALOG = 501,
        PSLICENSE_ERRORCODE_COMERROR = 502,
        PSLICENSE_ERRORCODE_SIGNATUREERROR = 503,
        PSLICENSE_ERRORCODE_CLASSNOTREGISTERED = 504,
        PSLICENSE_ERRORCODE_AGGREGATIONFAILED = 505,
        PSLICENSE_ERRORCODE_NOINTERFACE = 506,
        PSLICENSE_ERRORCODE_ELEVATIONDISABLED = 507,
        PSLICENSE_ERRORCODE_UNKNOWNCOMERROR = 508
    }

    /// <summary>
    /// Values cross to the control as integers, so each explicit number must stay as it is. The
    /// list runs 0 to 18, then jumps to 999 and 1000.
    /// </summary>
    public enum PREDATOR_PRODUCT
    {
        PREDATORPRODUCT_NONE = 0,
        PREDATORPRODUCT_DNC = 1,
        PREDATORPRODUCT_EDITOR = 2,
        PREDATORPRODUCT_VCNC = 3,
        PREDATORPRODUCT_MDC = 4,
        PREDATORPRODUCT_TRAVELER = 5,
        PREDATORPRODUCT_PDM = 6,
        PREDATORPRODUCT_TRACKER = 7,
        PREDATORPRODUCT_RCM = 8,
        PREDATORPRODUCT_VCNCCTL = 9,
        PREDATORPRODUCT_FLM = 10,
        PREDATORPRODUCT_IIOT = 11,
        PREDATORPRODUCT_MAIL = 12,
        PREDATORPRODUCT_PORT = 13,
        PREDATORPRODUCT_POST = 14,
        PREDATORPRODUCT_MDEX = 15,
        PREDATORPRODUCT_PDEX = 16,
        PREDATORPRODUCT_OVEN = 17,
        PREDATORPRODUCT_ACNC = 18,
        PREDATORPRODUCT_RESERVED = 999,
        PREDATORPRODUCT_PING = 1000
    }

    /// <summary>
    /// Members up to END take the implicit values 0 through 8 in order. Inserting or reordering one
    /// would renumber the ones after it, and the control would read a different operation.
    /// CHECKSIGNATURE is pinned at 100.
    /// </summary>
    public enum LICENSESIMOPERATION
    {
        LICENSEOPERATION_INVALID,
        LICENSEOPERATION_ALLOC,
        LICENSEOPERATION_RELEASE,
        LICENSEOPERATION_READ,
        LICENSEOPERATION_STATUS,
        LICENSEOPERATION_UPGRADE,
        LICENSEOPERATION_OEM,
        LICENSEOPERATION_END,
        LICENSEOPERATION_AVAILABLE,
        LICENSEOPERATION_CHECKSIGNATURE = 100
    }

    /// <summary>
    /// Calls on this dispatch-only interface go through IDispatch by DispId, so the DispIds, not
    /// the member order, decide which member is invoked.
    /// </summary>
    [ComImport]
    [Guid("3CEA163F-1422-4436-926D-488925DE369A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _DLicenseControl
    {
        [DispId(0x64), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int Reserved(int param1, int param2);
        [DispId(0x65), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        PSLICENSE_ERRORCODE Op(LICENSESIMOPERATION oper, PREDATOR_PRODUCT product, int maxver, int minver);
        [DispId(0x6e), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetOptionBit(int index);
        [DispId(0x6f), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        PSLICENSE_ERRORCODE VerifyFileSignature([MarshalAs(UnmanagedType.BStr)] ref string fname);
        [DispId(140), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrorString(PSLICENSE_ERRORCODE err, LICENSESIMOPERATION Op, PREDATOR_PRODUCT product);
        [DispId(120)]
        PREDATOR_PRODUCT product { get; }
        [DispId(121)]
        int Family { get; }
        [DispId(122)]
        int maxver { get; }
        [DispId(123)]
        int minver { get; }
        [DispId(124)]
        int DaysLeft { get; }
        [DispId(125)]
        int OEMid { get; }
        [DispId(126)]
        PSLICENSE_ERRORCODE Status { get; }
        [DispId(130)]
        string GetUserName { get; }
        [DispId(131)]
        string GetCompanyName { get; }
        [DispId(132)]
        string GetSerialNumber { get; }
        [DispId(133)]
        string GetProductName { get; }
        [DispId(134)]
        string GetAppName { get; }
        [DispId(135)]
        string GetUniqueID { get; }
        [DispId(136)]
        string GetLicenseTypeName { get; }
    }

    /// <summary>
    /// The control's event dispinterface; the control raises no events that this library handles.
    /// </summary>
    [ComImport]
    [Guid("331EC385-8FA8-4B24-9E48-95118815B35F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _DLicenseControlEvents
    {
    }

    /// <summary>
    /// ComEventInterface ties this interface to _DLicenseControlEvents and names
    /// _DLicenseControlEvents_EventProvider as the class the runtime uses to connect managed
    /// handlers. ComVisible(false) keeps it out of COM.
    /// </summary>
    [ComEventInterface(typeof(_DLicenseControlEvents), typeof(_DLicenseControlEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _DLicenseControlEvents_Event
    {
    }

    /// <summary>
    /// Shares the Guid of _DLicenseControl and names LicenseActiveXControlClass as its CoClass. As
    /// a result, new LicenseActiveXControl() creates the coclass, and the result exposes both the
    /// methods and the event interface.
    /// </summary>
    [ComImport]
    [Guid("3CEA163F-1422-4436-926D-488925DE369A")]
    [CoClass(typeof(LicenseActiveXControlClass))]
    public interface LicenseActiveXControl : _DLicenseControl, _DLicenseControlEvents_Event
    {
    }

    internal sealed partial class _DLicenseControlEvents_EventProvider
    {
        /// <summary>
        /// Unadvises every sink helper by its cookie and releases the connection point; nothing to
        /// do before Init has run.
        /// </summary>
        public void Finalize()
        {
            if (this.m_ConnectionPoint == null)
            {
                return;
            }
            // Only Init sets m_ConnectionPoint and creates the list together, so passing the null
            // check above means the list exists. Each helper's m_dwCookie is the value unadvised.
            foreach (_DLicenseControlEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers)
            {
                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
            }
            // ReleaseComObject drops the runtime wrapper's reference to the connection point.
            // Clearing the field afterwards makes a second call, such as Dispose after an earlier
            // Finalize, return at the null check.
            Marshal.ReleaseComObject(this.m_ConnectionPoint);
            this.m_ConnectionPoint = null;
        }
    }
}
