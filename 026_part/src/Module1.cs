/*
 * Declares native routines from the C runtime, kernel32, vcruntime140 and several native
 * libraries, and wraps a few of them in managed helpers for string comparison, file deletion and
 * XML marshalling. Managed objects are exposed to native structs through GCHandles kept in each
 * struct's first 8 bytes: CopyHandle allocates a second handle to the same object, AssignHandle
 * retargets an existing one, FreeHandle releases and zeroes it, and GetBridgeInterface reads the
 * object back. Initialize raises the dbw count inside a constrained region and, on failure, runs
 * Cleanup and throws with whatever stage message SetHandleMessage last stored; OnDomainUnload
 * lowers the same count once per unload. A lock counted by lockReferenceCount must come up through
 * InitializeLock before _initatexit_m and _initatexit_app_domain allocate their 32-entry exit
 * lists. The SPIni and SPParam methods forward marshalling to helpers and assign child elements
 * into slots returned by index lookups.
 */
using Microsoft.VisualC;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using c;
using lmx;
using SPIni;
using SPParam;

internal partial class Module1
{
    /// <summary>
    /// [FixedAddressValueType] keeps each of these statics at one address for the field's whole
    /// lifetime, so native code can hold a pointer to it across garbage collections. The four
    /// Progress.State fields are set back to state 0 by ResetFirstInitializationState and its three
    /// sibling Reset methods below.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State firstInitializationState;

    /// <summary>
    /// ResetDefaultDomainFlag writes false here.
    /// </summary>
    [FixedAddressValueType]
    internal static bool defaultDomainFlag;

    [FixedAddressValueType]
    internal static Progress.State secondInitializationState;

    [FixedAddressValueType]
    internal static Progress.State thirdInitializationState;

    /// <summary>
    /// Teardown latch for OnDomainUnload: it swaps this to 1 with Interlocked.Exchange and goes on
    /// only when the old value was 0, so repeated or concurrent unload events run the exit path at
    /// most once. ResetUninitializedFlag reopens the latch by writing 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitialized;

    /// <summary>
    /// OnDomainUnload does nothing while this is 0; ResetInitializedFlag writes 0 here.
    /// </summary>
    [FixedAddressValueType]
    internal static int initialized;

    [FixedAddressValueType]
    internal static Progress.State fourthInitializationState;

    /// <summary>
    /// Capacity of the app-domain exit list in entries. _initatexit_app_domain sets it to 32
    /// because it allocates 256 bytes and each entry is an 8-byte function pointer: 256 / 8 = 32.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Start of the app-domain exit list, stored in the form returned by _encode_pointer rather
    /// than as a raw address, so it has to go through _decode_pointer before it is dereferenced.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// End marker of the same list; _initatexit_app_domain sets it equal to the begin pointer, so
    /// the list starts with no entries between the two.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Number of outstanding lock references. AddLockReference resets it to 0 when it creates the
    /// lock object and then adds 1; ReleaseLock subtracts 1 and calls ghe when the result is 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockReferenceCount;

    /// <summary>
    /// Raw GCHandle value for the lock, or null. GetLockHandle turns it back into a GCHandle, and
    /// AddLockReference sets it to null just before handing a new object to ghc.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;

    /// <summary>
    /// Each DllImport in this class uses the Cdecl convention, SetLastError = true so
    /// Marshal.GetLastWin32Error returns the error code the call left, and
    /// SuppressUnmanagedCodeSecurity, which drops the unmanaged-code permission check on each call.
    /// The size for this call is passed through a pointer, not by value.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?alloc@ActImpl@stlp_std@@AEAAPEAXPEB_K@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* AllocateBlock(ulong* p0);

    /// <summary>
    /// Takes the block and a size by value, unlike AllocateBlock, which receives its size through a
    /// pointer.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?deallocate@ActImpl@stlp_std@@AEAAXPEAX_K@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DeallocateBlock(void* p0, ulong p1);

    /// <summary>
    /// DestroyStringPointer calls this on a heap string and then passes the same pointer to the
    /// one-argument delete; keep that order when freeing strings the same way.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?deallocate@ActImpl@stlp_std@@AEAAXPEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyString(stlp_std.NarrowString* p0);

    [DllImport("msvcrt", EntryPoint = "?allocate@ati_service@stlp_std@@SAPEAX_K@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyWideString(stlp_std.WideString* p0);

    /// <summary>
    /// Takes the list plus a caller-supplied iterator slot p1 and returns a pointer of the slot's
    /// type; PropertiesListEnd has the same shape.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "??7DList@priv@xpl@@I8ATA@@EAADXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.priv.av* PropertiesListBegin(PropertiesList* p0, stlp_std.priv.av* p1);

    [DllImport("msvcrt", EntryPoint = "?Begin@DList@priv@xpl@@I8ATA@@EQADXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.priv.av* PropertiesListEnd(PropertiesList* p0, stlp_std.priv.av* p1);

    /// <summary>
    /// Same shape as the PropertiesList pair, over BackupContent with stlp_std.priv.be iterators.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "??7DList@priv@xpl@@I8ATA@@EBADXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.priv.be* BackupContentBegin(BackupContent* p0, stlp_std.priv.be* p1);

    [DllImport("msvcrt", EntryPoint = "?Begin@DList@priv@xpl@@I8ATA@@EPADXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.priv.be* BackupContentEnd(BackupContent* p0, stlp_std.priv.be* p1);

    [DllImport("msvcrt", EntryPoint = "??6?$TCBackup@VMSSharePointDocApp@trash@@@SubclientBackupEngine@@QEAAAEAV01@AEBV01@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroySharePointDocSubclient(MsSharePointDocSubclient* p0);

    [DllImport("msvcrt", EntryPoint = "??6?$TCBackup@VMSSharePointDocApp@trash@@@SubclientBackupEngine@@QEAAAEAV01@$$QEAV01@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroySharePointDocInstance(MsSharePointDocInstance* p0);

    [DllImport("msvcrt", EntryPoint = "?Add@Nodes@CVD@@QEAAXPEAVNode@2@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.CharAllocator* ConstructAllocator(stlp_std.CharAllocator* p0);

    [DllImport("msvcrt", EntryPoint = "??1Nodes@CVD@@QEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyAllocator(stlp_std.CharAllocator* p0);

    [DllImport("msvcrt", EntryPoint = "??0Nodes@CVD@@QEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.WideCharAllocator* ConstructWideAllocator(stlp_std.WideCharAllocator* p0);

    [DllImport("msvcrt", EntryPoint = "?Addnode@?$CXPathContextHandler@VCMOSSDBDoc@MOSSDBInterface@@@Scripting@@IEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyWideAllocator(stlp_std.WideCharAllocator* p0);

    [DllImport("msvcrt", EntryPoint = "??_GFileMappingSizeException@MOSSDBInterface@@UEAAPEAXI@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* ConstructString(stlp_std.NarrowString* p0, stlp_std.CharAllocator* p1);

    [DllImport("msvcrt", EntryPoint = "??_GFileMappingSizeException@MOSSDBInterface@@UEAAPEAXI@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* AssignString(stlp_std.NarrowString* p0, stlp_std.NarrowString* p1);

    [DllImport("msvcrt", EntryPoint = "??_GFileMappingSizeException@MOSSDBInterface@@UEAAPEAXI@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* AssignString(stlp_std.NarrowString* p0, sbyte* p1);

    /// <summary>
    /// Returns a raw narrow-character pointer; the marshaller neither copies nor frees it, so how
    /// long it stays valid is up to the native side.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?ConvertWStringToUTF8String@SPDBUtilLib@@SAPEADPEAD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* ConvertToUtf8(stlp_std.NarrowString* p0);

    [DllImport("msvcrt", EntryPoint = "??4exception@std@@QEAAAEAV01@AEBV01@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* ConstructException(std.exception* p0, std.exception* p1);

    /// <summary>
    /// The three trailing flags cross as one-byte values (UnmanagedType.U1), matching a C++ bool;
    /// without that attribute a C# bool is marshalled as a four-byte Win32 BOOL. p3 is an untyped
    /// pointer passed through unchanged.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?SubClientBackup@SPUtilityGlobal@@YAHPEAUSubclientConf@SubclientBackupEngine@@IPEAUTBackup@2@PEAXHHH@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SubclientBackup(SubclientConf* p0, uint p1, BackupContent* p2, void* p3, [MarshalAs(UnmanagedType.U1)] bool p4, [MarshalAs(UnmanagedType.U1)] bool p5, [MarshalAs(UnmanagedType.U1)] bool p6);

    [DllImport("msvcrt", EntryPoint = "?CreateAfterMath@MSExchangeBackupDocSubclient@@QEAAAEAAUTAfterMath@SubclientBackupEngine@@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyBackupContent(BackupContent* p0);

    [DllImport("msvcrt", EntryPoint = "?CreateAfterMath@Subclient@SubclientBackupEngine@@QEAAAEAAUTAfterMath@12@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe BackupContent* ConstructBackupContent(BackupContent* p0);

    [DllImport("msvcrt", EntryPoint = "?ListBackupSet@SPUtilityGlobal@@YAXAEBUApplicationId@SPInterface@@PEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe BackupSet* ListBackupSet(ApplicationId* p0, void* p1);

    [DllImport("msvcrt", EntryPoint = "?GetMBoxVector@SPUtilityGlobal@@YAHPEAUMsExchangeMBoxInstance@2@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@PEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetMailboxVector(MsExchangeMBoxInstance* p0, stlp_std.NarrowString* p1, void* p2);

    /// <summary>
    /// GetInstance and GetSubclient both take an ApplicationId and an untyped pointer and return
    /// raw native pointers with no marshalling.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?SPGetInstance@SPUtilityGlobal@@YAPEAUInstance@SPInterface@@AEBUApplicationId@12@PEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe Instance* GetInstance(ApplicationId* p0, void* p1);

    [DllImport("msvcrt", EntryPoint = "?SPGetSubclient@SPUtilityGlobal@@YAPEAUSubclient@SPInterface@@AEBUApplicationId@12@PEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe Subclient* GetSubclient(ApplicationId* p0, void* p1);

    [DllImport("msvcrt", EntryPoint = "?get_instance_name@SPUtilityGlobal@@YAPEADAEBUApplicationId@SPInterface@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* GetInstanceName(ApplicationId* p0);

    [DllImport("msvcrt", EntryPoint = "?SPDeleteInstance@SPUtilityGlobal@@YAHAEBUApplicationId@SPInterface@@PEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DeleteInstance(ApplicationId* p0, void* p1);

    /// <summary>
    /// Overload chosen by the second argument: a uint value binds here, while a uint* binds to the
    /// declaration that follows.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?SPGetApplicationInfo@SPUtilityGlobal@@YAHW4CVApplicationType@SPInterface@@IPEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetApplicationInfo(CVApplicationType* p0, uint p1, void* p2);

    [DllImport("msvcrt", EntryPoint = "?SPGetApplicationInfo@SPUtilityGlobal@@YAHAEBUApplicationId@SPInterface@@PEAIPEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetApplicationInfo(CVApplicationType* p0, uint* p1, void* p2);

    [DllImport("msvcrt", EntryPoint = "?SPCloseLogger@SPUtilityGlobal@@YAHAEBUApplicationId@SPInterface@@W432@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int CloseLogger(int p0);

    [DllImport("msvcrt", EntryPoint = "?SPGetLoggerApplication@SPUtilityGlobal@@YA?AW4CVApplicationType@SPInterface@@AEBUApplicationId@12@PEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe CVApplicationType* GetLoggerApplication(ApplicationId* p0, void* p1);

    [DllImport("msvcrt", EntryPoint = "?GetDBVector@SPUtilityGlobal@@YAHPEAUMsExchangeMBoxInstance@2@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@PEAV?$vector@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@V?$allocator@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@@3@PEA_J@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetDatabaseVector(MsExchangeMBoxInstance* p0, stlp_std.NarrowString* p1, void* p2);

    [DllImport("msvcrt", EntryPoint = "?GetMailboxProperties@SPUtilityGlobal@@YAHPEAUMsExchangeMBoxInstance@2@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@V?$allocator@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@@2@PEA_J@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetMailboxProperties(MsExchangeMBoxInstance* p0, stlp_std.NarrowString* p1, void* p2);

    [DllImport("msvcrt", EntryPoint = "?Release@?$auto_ptr@VSharePointV2DBProperty@@@std@@QEAAPEAVSharePointV2DBProperty@@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe MsSharePointDocInstance* ConstructSharePointDocInstance(MsSharePointDocInstance* p0, uint p1, int p2);

    /// <summary>
    /// [return: MarshalAs(UnmanagedType.U1)] reads the result as one byte, as a C++ bool function
    /// returns it, and maps any nonzero byte to true; the default four-byte BOOL would also read
    /// bits the callee never set. The other bool-returning externs here use the same attribute.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?CVMappingInit@MSSharePointDocSubclient@@QEAA_NPEAIPEAVBackupLogger@SubclientBackupEngine@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool InitializeMapping(CvIDASubclient* p0, uint* p1, stlp_std.NarrowString* p2);

    [DllImport("msvcrt", EntryPoint = "?GetData@CVDParser@@QEAA_NAEAU?$list_node@U?$pair@_JH@std@@@priv@xpl@@AEAV?$list@_JV?$allocator@_J@std@@@std@@PEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool GetMappingData(CvIDASubclient* p0, stlp_std.bq* p1, stlp_std.bi* p2, stlp_std.NarrowString* p3);

    [DllImport("msvcrt", EntryPoint = "?lstrtrim@SPUtilityGlobal@@YAPEADPEAD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* TrimProperty(SharePointV2DBProperty* p0);

    [DllImport("msvcrt", EntryPoint = "?lstrltrim@SPUtilityGlobal@@YAPEADPEAD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* TrimPropertyLeft(SharePointV2DBProperty* p0);

    [DllImport("msvcrt", EntryPoint = "?GetEvents@WSSV3ApplProps@@QEBAIPEAUApplProps_@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetEvents(ApplProperty* p0);

    [DllImport("msvcrt", EntryPoint = "?get_adm_info@SPUtilityGlobal@@YAHAEBUApplicationId@SPInterface@@PEAIPEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetApplicationProperties(ApplProperties* p0, PropertiesList* p1, void* p2);

    [DllImport("msvcrt", EntryPoint = "?WSSV3PopulateMailViewFile@SPUtilityGlobal@@YAHAEAV?$auto_ptr@UWSSV3ApplProps@@@std@@PEBUTSubclientSubclient@@PEAI_N@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyPropertiesList(PropertiesList* p0);

    [DllImport("msvcrt", EntryPoint = "?SPAddNodeToMappingMatrix@MSSharePointDocSubclient@@QEAA?AV?$pair@$$BY00UNodes@CVD@@H@std@@AEBV23@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe PropertiesList* ConstructPropertiesList(PropertiesList* p0);

    /// <summary>
    /// No EntryPoint is given, so the export is looked up by the method name itself. The bool*
    /// argument is a plain pointer, so the callee writes one byte there with no marshalling.
    /// </summary>
    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int PopulateSubclientProperties(Subclient* p0, bool* p1, void* p2);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe MsSharePointDocSubclient* ConstructSharePointDocSubclient(MsSharePointDocSubclient* p0, uint p1, int p2);

    [DllImport("msvcrt", EntryPoint = "?CVMappingAddNodeToMappingMatrix@SPUtilityGlobal@@YA?AV?$pair@$$BY00UNodes@CVD@@H@std@@PEAIPEAVBackupLogger@SubclientBackupEngine@@IH@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe ApplicationId* AddNodeToMappingMatrix(ApplicationId* p0, uint p1, uint p2, int p3);

    [DllImport("msvcrt", EntryPoint = "?CVMappingAddNodeToMappingMatrix@CvIDASubclient@@QEAA?AV?$pair@$$BY00UNodes@CVD@@H@std@@PEAIIH@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe CvIDASubclient* AddSubclientNodeToMappingMatrix(CvIDASubclient* p0, uint p1, uint p2);

    [DllImport("msvcrt", EntryPoint = "?ResetDebugLevel@BackupLogger@SubclientBackupEngine@@AEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResetSubclientDebugLevel(CvIDASubclient* p0);

    [DllImport("msvcrt", EntryPoint = "?ResetDebugLevel@SubclientBackupEngine@@YAXAEBUApplicationId@12@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResetDebugLevel(ApplicationId* p0);

    [DllImport("msvcrt", EntryPoint = "?SPDBAddNodeToMappingMatrix@SPUtilityGlobal@@YA?AV?$pair@$$BY00UNodes@CVD@@H@std@@AEAUApplicationId@SPInterface@@1H@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe ApplicationId* AddNodeToMappingMatrix(ApplicationId* p0, ApplicationId* p1, int p2);

    [DllImport("msvcrt", EntryPoint = "?_Add_new_event@EvBrCtx@BackupLogEvent@EventProcessors@@CAXPEAUEvEvent@0@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AddEvent(EvEvent* p0);

    [DllImport("msvcrt", EntryPoint = "??1EvEvent@SubclientBackupEngine@@UEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe EvEvent* ReleaseEvent(EvEvent* p0);

    /// <summary>
    /// C++ exception-handling exports from vcruntime140. _CxxThrowException raises p0 as a C++
    /// exception described by the throw information p1 and does not return to its caller.
    /// </summary>
    [DllImport("vcruntime140", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("vcruntime140", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    /// <summary>
    /// Companions to _CxxThrowException for a caught C++ exception: the size query, registration
    /// and unregistration of the caught object, and rethrow detection, taking their meaning from
    /// their vcruntime140 names.
    /// </summary>
    [DllImport("vcruntime140", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("vcruntime140", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("vcruntime140", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("vcruntime140", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// ConstructString has several overloads told apart only by parameter types: (string,
    /// allocator), (string, C string, allocator), (string, string), (string, bf) and (string,
    /// reserve tag, size, allocator).
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "??4basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEAAAEAV01@QEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* ConstructString(stlp_std.NarrowString* p0, sbyte* p1, stlp_std.CharAllocator* p2);

    [DllImport("msvcrt", EntryPoint = "??4basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEAAAEAV01@$$QEAV01@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.WideString* ConstructWideString(stlp_std.WideString* p0, stlp_std.WideString* p1);

    [DllImport("msvcrt", EntryPoint = "??4basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QEAAAEAV01@QEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* ConstructString(stlp_std.NarrowString* p0, stlp_std.NarrowString* p1);

    [DllImport("msvcrt", EntryPoint = "??1?$basic_stringbuf@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@MEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyStringBuffer(void* p0);

    [DllImport("???", EntryPoint = "??2@YAPEAX_K@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(ulong p0);

    /// <summary>
    /// The other ConstructException overload copies from a source exception; this one takes a
    /// sbyte** and an int instead.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?CString@ElmxError@@YAPEADW4elmx_error@@PEAPEAD1@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* ConstructException(std.exception* p0, sbyte** p1, int p2);

    /// <summary>
    /// One-argument native delete, used by DestroyStringPointer after DestroyString. The
    /// two-argument internal delete further down is a separate overload that such a call does not
    /// bind to.
    /// </summary>
    [DllImport("???", EntryPoint = "??3@YAXPEAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);

    [DllImport("msvcrt", EntryPoint = "??1exception@std@@UEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyException(std.exception* p0);

    /// <summary>
    /// Gives the string length as ulong; StringEqualsCString and the string overloads of
    /// UnmarshalEntities and UnmarshalParameter take their byte counts from here.
    /// </summary>
    [DllImport("???", EntryPoint = "?c_iswalpha@stlp_std@@YA_WG@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong StringLength(stlp_std.NarrowString* p0);

    [DllImport("???", EntryPoint = "?c_iswalpha@stlp_std@@YA_WG@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong StringCapacity(stlp_std.NarrowString* p0);

    [DllImport("???", EntryPoint = "??$empty@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@YA_NAEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool IsStringEmpty(stlp_std.NarrowString* p0);

    /// <summary>
    /// The ConcatString overloads differ in the right operand: another NarrowString, a C string, or
    /// a single sbyte character. A sbyte* argument binds to the second form and a sbyte value to
    /// the third.
    /// </summary>
    [DllImport("???", EntryPoint = "??$?HDU?$char_traits@D@std@@V?$allocator@D@2@@std@@YA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@AEBV10@0@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* ConcatString(stlp_std.NarrowString* p0, stlp_std.NarrowString* p1);

    [DllImport("???", EntryPoint = "??$?HDU?$char_traits@D@std@@V?$allocator@D@2@@std@@YA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@AEBV10@PEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* ConcatString(stlp_std.NarrowString* p0, sbyte* p1);

    [DllImport("???", EntryPoint = "??$?HDU?$char_traits@D@std@@V?$allocator@D@2@@std@@YA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@AEBV10@D@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* ConcatString(stlp_std.NarrowString* p0, sbyte p1);

    [DllImport("???", EntryPoint = "??$substr@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@YA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@AEBV10@IIPEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* Substring(stlp_std.NarrowString* p0, ulong p1, ulong p2, sbyte* p3);

    /// <summary>
    /// Pointer to the string's characters. UnmarshalEntities, UnmarshalParameter and
    /// StringEqualsCString pair it with StringLength and use exactly that many bytes, so they do
    /// not depend on a terminating null.
    /// </summary>
    [DllImport("???", EntryPoint = "?data@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEBAPEBDXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* StringData(stlp_std.NarrowString* p0);

    /// <summary>
    /// Takes the string, a C-string needle and a start position, and returns the found position as
    /// ulong.
    /// </summary>
    [DllImport("???", EntryPoint = "?find@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEBA_KPEBD_K@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong FindInString(stlp_std.NarrowString* p0, sbyte* p1, ulong p2);

    [DllImport("???", EntryPoint = "?assign@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEAAAEAV12@AEBV12@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* ConstructString(stlp_std.NarrowString* p0, stlp_std.bf p1);

    [DllImport("???", EntryPoint = "?_Unlink@_List_base@priv@xpl@@IEAAXPEAU?$_List_node@U?$pair@_JH@std@@@23@PEAU423@1@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void UnlinkListNodes(stlp_std.priv._List_node_base* p0, stlp_std.priv._List_node_base* p1, stlp_std.priv._List_node_base* p2);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void gjx(sbyte* p0);

    /// <summary>
    /// kernel32 lstrcatA appends the null-terminated p1 to p0 and returns p0; the p0 buffer must
    /// already have room for both strings and the final null.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* lstrcatA(sbyte* p0, sbyte* p1);

    /// <summary>
    /// lstrlenA counts the characters before the terminating null and returns 0 for a null pointer.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int lstrlenA(sbyte* p0);

    /// <summary>
    /// C runtime strtok writes nulls into p0 as it splits and remembers its position between calls:
    /// pass the buffer on the first call and null afterwards, and it returns null once no token
    /// remains. Interleaving two tokenizations on one thread mixes their positions.
    /// </summary>
    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* strtok(sbyte* p0, sbyte* p1);

    /// <summary>
    /// lstrcpyA copies p1, including its null, into p0 and returns p0; p0 must be large enough for
    /// the whole source.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* lstrcpyA(sbyte* p0, sbyte* p1);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool GetIniValue(IniParser* p0, stlp_std.NarrowString* p1, stlp_std.NarrowString* p2, stlp_std.NarrowString* p3, int* p4);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe IniParser* ConstructIniParser(IniParser* p0, stlp_std.NarrowString* p1);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyIniParser(IniParser* p0);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* GetErrorText(lmx.elmx_error p0);

    /// <summary>
    /// strchr returns a pointer to the first byte of p0 equal to (char)p1, or null if there is
    /// none; searching for 0 returns the address of the terminating null.
    /// </summary>
    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* strchr(sbyte* p0, int p1);

    /// <summary>
    /// StringEqualsCString measures its C string here, and that count fixes how many bytes
    /// CompareChars compares.
    /// </summary>
    [DllImport("???", EntryPoint = "?_M_construct_null_aux@?$priv@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEAAXPEBDU_false_type@2@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong CStringLength(sbyte* p0);

    [DllImport("???", EntryPoint = "?_M_copy@?$_String_base@DU?$char_traits@D@std@@V?$allocator@D@2@@priv@xpl@@IEAAXPEAD0_K1@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CopyChars(sbyte* p0, sbyte* p1);

    [DllImport("???", EntryPoint = "?c_size@stlp_std@@YA_KAEBV?$list@_JV?$allocator@_J@std@@@2@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong PropertiesListSize(PropertiesList* p0);

    [DllImport("msvcrt", EntryPoint = "??1ApplProps@MossDB@@UEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyDbProperty(SharePointV2DBProperty* p0);

    [DllImport("msvcrt", EntryPoint = "??0SchedularInterfaceNet@CvSchedularInterfaceNet@@QEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe SchedularInterfaceNet* ConstructScheduler(SchedularInterfaceNet* p0);

    [DllImport("msvcrt", EntryPoint = "??1SchedularInterfaceNet@CvSchedularInterfaceNet@@QEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyScheduler(SchedularInterfaceNet* p0);

    /// <summary>
    /// StringLess passes StringBegin and StringEnd of each string as the ranges for
    /// LexicographicalCompare.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?c_str@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEBAPEBDXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* StringBegin(stlp_std.NarrowString* p0);

    [DllImport("msvcrt", EntryPoint = "?c_str@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEBAPEADXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* StringEnd(stlp_std.NarrowString* p0);

    [DllImport("msvcrt", EntryPoint = "?substr@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEBA?AV12@_K0@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* StringAt(stlp_std.NarrowString* p0, ulong p1);

    [DllImport("msvcrt", EntryPoint = "?use_facet@stlp_std@@YAAEBVct@1@AEBV?$locale@@@1@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* CopySubstring(stlp_std.NarrowString* p0, stlp_std.NarrowString* p1, ulong p2, ulong p3);

    /// <summary>
    /// CompareSPCollectFileEntry uses only the sign of this result: negative means the first string
    /// orders first.
    /// </summary>
    [DllImport("???", EntryPoint = "?compare@locale@stlp_std@@QEBAHAEBV12@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CompareStrings(stlp_std.NarrowString* p0, stlp_std.NarrowString* p1);

    [DllImport("???", EntryPoint = "?c_str@?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QEBAPEBDXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* StringBaseBegin(stlp_std.priv.bl* p0);

    [DllImport("???", EntryPoint = "?c_str@?$_String_base@DU?$char_traits@D@std@@V?$allocator@D@2@@priv@xpl@@QEBAPEADXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* StringBaseEnd(stlp_std.priv.bl* p0);

    [DllImport("???", EntryPoint = "?_Destroy@?$_String_base@DU?$char_traits@D@std@@V?$allocator@D@2@@priv@xpl@@IEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyStringBase(stlp_std.priv.bl* p0);

    [DllImport("???", EntryPoint = "?substr@?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QEBA?AV12@_K0@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.CharAllocator* GetAllocator(stlp_std.NarrowString* p0, stlp_std.CharAllocator* p1);

    /// <summary>
    /// StringLess takes its answer from the sign of this result; a value below zero means the first
    /// range orders first.
    /// </summary>
    [DllImport("???", EntryPoint = "?WideChar2MultiByte@NWLocale@DiskReadServicesLmx@@SA_NZZZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int LexicographicalCompare(sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [DllImport("???", EntryPoint = "?_M_copy@?$_String_base@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@priv@xpl@@IEAAXPEA_W0_K1@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeStringFrom(stlp_std.NarrowString* p0, sbyte* p1);

    [DllImport("???", EntryPoint = "?assign@?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QEAAAEAV12@_KD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* ConstructString(stlp_std.NarrowString* p0, stlp_std.priv._String_reserve_t p1, ulong p2, stlp_std.CharAllocator* p3);

    [DllImport("???", EntryPoint = "?append@?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QEAAAEAV12@AEBV12@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* AppendString(stlp_std.NarrowString* p0, stlp_std.NarrowString* p1);

    [DllImport("???", EntryPoint = "?c_str@?$_String_base@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@priv@xpl@@QEBAPEBDXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* AllocateStringBuffer(stlp_std.priv.bv* p0, ulong p1, ulong* p2);

    [DllImport("???", EntryPoint = "?size@?$_String_base@DU?$char_traits@D@std@@V?$allocator@D@2@@priv@xpl@@QEBA_KXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong StringBaseSize(stlp_std.priv.bl* p0);

    [DllImport("???", EntryPoint = "?_M_assign@?$_String_base@DU?$char_traits@D@std@@V?$allocator@D@2@@priv@xpl@@IEAAXPEAD0_K1@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AssignStringRange(stlp_std.priv.bl* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [DllImport("???", EntryPoint = "?size@?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QEBA_KXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong ReserveString(stlp_std.NarrowString* p0, ulong p1);

    [DllImport("???", EntryPoint = "?_M_set_null@?$_String_base@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@priv@xpl@@IEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetNullTerminator(sbyte* p0);

    [DllImport("msvcrt", EntryPoint = "?IsTBackupEqual@MSSharePointDocApp@trash@@YA_NPEAVCVIDAScriptingAbstractClass@2@0@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool IsSubclientReady(CvIDASubclient* p0);

    /// <summary>
    /// The third argument is a bool flag marshalled as one byte, the same as the result.
    /// </summary>
    [DllImport("???", EntryPoint = "?append@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEAAAEAV12@PEBD0@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool StringsEqual(stlp_std.NarrowString* p0, stlp_std.NarrowString* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [DllImport("msvcrt", EntryPoint = "?IsTBackupEqual@MSExchangeBackupDocSubclient@@YA_NPEAVCVIDAScriptingAbstractClass@2@AEBV?$vector@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@V?$allocator@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@@3@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool GetSubclientProperties(CvIDASubclient* p0, PropertiesList* p1);

    [DllImport("msvcrt", EntryPoint = "?IsTBackupEqual@MSSharePointDocApp@trash@@YA_NPEAVCVIDAScriptingAbstractClass@2@AEAV?$vector@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@V?$allocator@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@@3@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool GetSubclientContent(CvIDASubclient* p0, stlp_std.bi* p1);

    [DllImport("???", EntryPoint = "?clear@?$list@_JV?$allocator@_J@std@@@std@@QEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ClearPropertiesList(PropertiesList* p0);

    [DllImport("msvcrt", EntryPoint = "?IsTBackupEqual@MSSharePointDocApp@trash@@YA_NPEAVCVIDAScriptingAbstractClass@2@IAEAV?$vector@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@V?$allocator@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@@3@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool GetSubclientContent(CvIDASubclient* p0, uint p1, PropertiesList* p2);

    [DllImport("msvcrt", EntryPoint = "?push_back@?$list@UWSSV3ApplProps@@V?$allocator@UWSSV3ApplProps@@@std@@@std@@QEAAXAEBUWSSV3ApplProps@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AddProperty(PropertiesList* p0, ApplProperty* p1);

    [DllImport("???", EntryPoint = "?_M_insert_overflow_aux@?$priv@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QEAAPEADU?$_Iterator@DU?$random_access_iterator_tag@D@std@@_JPEADAEADVsize_t@2@@23@PEBD_NH@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe SharePointV2DBProperty* ConstructDbProperty(SharePointV2DBProperty* p0, stlp_std.NarrowString* p1, stlp_std.NarrowString* p2, [MarshalAs(UnmanagedType.U1)] bool p3, stlp_std.NarrowString* p4, stlp_std.NarrowString* p5, int p6);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CreateCvFile(CVFile* p0, sbyte* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    /// <summary>
    /// kernel32 GetLastError returns the calling thread's last Win32 error code. Because the other
    /// declarations set SetLastError = true, Marshal.GetLastWin32Error gives the value saved right
    /// after each of those calls, which later runtime work cannot overwrite.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern uint GetLastError();

    /// <summary>
    /// C runtime unlink removes the named file, returning 0 on success and -1 on failure with errno
    /// set.
    /// </summary>
    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int unlink(sbyte* p0);

    [DllImport("???", EntryPoint = "?size@CVFile@@QEBAHXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetFileSize(CVFile* p0);

    [DllImport("???", EntryPoint = "?size@CVFile@@QEBAHXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetFileState(CVFile* p0);

    [DllImport("???", EntryPoint = "?GetFilesOnDisk@TPathMatch@SPInterface@@QEAAHPEAV?$vector@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@V?$allocator@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@@3@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetFilesOnDisk(TPathMatch* p0, sbyte* p1);

    [DllImport("???", EntryPoint = "?CopyFiles@TPathMatch@SPInterface@@QEAAHPEAV?$vector@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@V?$allocator@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@std@@@3@@3@_N1@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CopyFiles(TPathMatch* p0, sbyte* p1, [MarshalAs(UnmanagedType.U1)] bool p2, [MarshalAs(UnmanagedType.U1)] bool p3);

    [DllImport("???", EntryPoint = "?CopyAllFilesToLocation@TPathMatch@SPInterface@@QEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CopyAllFilesToLocation(TPathMatch* p0);

    /// <summary>
    /// The overwrite option is passed as a single signed byte, not as a marshalled bool.
    /// </summary>
    [DllImport("???", EntryPoint = "?SetOverwriteFile@TPathMatch@SPInterface@@QEAAXD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetOverwriteFile(TPathMatch* p0, sbyte p1);

    [DllImport("???", EntryPoint = "?SetMultipleFilesInInstance@TPathMatch@SPInterface@@QEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetMultipleFilesInInstance(TPathMatch* p0);

    [DllImport("msvcrt", EntryPoint = "??_4TPathMatch@SPInterface@@QEAAAEATURL@1@ATURL@1@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe TPathMatch* ConstructPathMatch(TPathMatch* p0);

    [DllImport("msvcrt", EntryPoint = "?_stricmp@stlp_std@@YAHPEBD0@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int lstrcmpiA(sbyte* p0, sbyte* p1);

    /// <summary>
    /// OpenFile overloads: one takes a uint mode, the other an OpenMode_t followed by two ints; the
    /// argument types pick which one is called.
    /// </summary>
    [DllImport("???", EntryPoint = "?Open@CVFile@@QEAAHPEBDIH@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int OpenFile(CVFile* p0, sbyte* p1, uint p2);

    [DllImport("???", EntryPoint = "?Open@CVFile@@QEAAHPEBDW4OpenMode_t@stlp_std@@HH@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int OpenFile(CVFile* p0, sbyte* p1, OpenMode_t p2, int p3, int p4);

    [DllImport("???", EntryPoint = "?Close@CVFile@@QEAAHXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CloseFile(CVFile* p0);

    [DllImport("???", EntryPoint = "??0CVFile@@QEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe CVFile* ConstructFile(CVFile* p0);

    [DllImport("???", EntryPoint = "?ScheduleTask@SchedularInterfaceNet@CvSchedularInterfaceNet@@QEBAHJW4cvTaskOptions@2@PEBD_KH@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ScheduleTask(SchedularInterfaceNet* p0, long p1, cvTaskOptions p2, sbyte* p3, ulong p4, int p5);

    [DllImport("msvcrt", EntryPoint = "?IpIsTBackupEqual@MSSharePointDocApp@trash@@YA_NPEAVMSSharePointDocSubclient@@0@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool IsSubclientAvailable(CvIDASubclient* p0);

    [DllImport("???", EntryPoint = "?MakeDir@CVDiskRead@@QEAA_NPEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool MakeDirectory(CvIDASubclient* p0, stlp_std.NarrowString* p1);

    [DllImport("msvcrt", EntryPoint = "?GetVersionInfo@SPUtilityGlobal@@YAHAEBUCVPlatformInfo@@AEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@1PEAI@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetVersionInfo(CVPlatformInfo* p0, stlp_std.NarrowString* p1, stlp_std.NarrowString* p2, uint* p3);

    [DllImport("msvcrt", EntryPoint = "?GetPlatformInfo@SPUtilityGlobal@@YAPEADXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* GetPlatformInfo();

    [DllImport("???", EntryPoint = "??1CVPlatformInfo@@QEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyPlatformInfo(CVPlatformInfo* p0);

    [DllImport("???", EntryPoint = "??0CVPlatformInfo@@QEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe CVPlatformInfo* ConstructPlatformInfo(CVPlatformInfo* p0);

    [DllImport("???", EntryPoint = "?SetFileName@CVPlatformInfo@@QEAA_NPEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetPlatformFileName(CVPlatformInfo* p0, sbyte* p1);

    /// <summary>
    /// In StringEqualsCString only a 0 result counts as a match, and it is called only after the
    /// lengths are found equal, so p2 never exceeds either string's length.
    /// </summary>
    [DllImport("???", EntryPoint = "?WideChar2MultiByte@NWLocale@DiskReadServicesLmx@@SA_NZZZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CompareChars(sbyte* p0, sbyte* p1, ulong p2);

    [DllImport("???", EntryPoint = "?assign@c_big_int@lmx@@QEAAXAEAV12@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyBigInt(lmx.c_big_int* p0);

    [DllImport("msvcrt", EntryPoint = "?copy_stack_node@c_string_stack@lmx@@QEAAAEAUc_string_stack_node@2@AEAU32@P6AXPEADAEBU2@@Z@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe lmx.c_string_stack_node* ConstructStackNode(lmx.c_string_stack_node* p0, lmx.c_string_stack* p1, stlp_std.NarrowString* p2);

    [DllImport("???", EntryPoint = "?c_str@c_string_stack_node@lmx@@QEBAPEBDXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* StackNodeText(lmx.c_string_stack_node* p0);

    [DllImport("???", EntryPoint = "??$operator==@U?$char_traits@D@std@@@std@@YA_NAEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@PEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool StackNodeEquals(lmx.c_string_stack_node* p0, stlp_std.NarrowString* p1);

    [DllImport("???", EntryPoint = "?c_pop@c_string_stack@lmx@@QEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void PopStackNode(lmx.c_string_stack_node* p0);

    [DllImport("msvcrt", EntryPoint = "?c_stack@c_xml_reader@lmx@@QEAAAEAVc_string_stack@2@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe lmx.c_string_stack* GetReaderStack(lmx.c_xml_reader* p0);

    [DllImport("???", EntryPoint = "??$?6HU?$char_traits@D@std@@V?$allocator@D@2@@std@@YAAEAV?$basic_istream@DU?$char_traits@D@std@@@0@AEAV10@AEAV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* GetReaderWord(lmx.c_xml_reader* p0);

    [DllImport("???", EntryPoint = "?c_match_string_and_step@c_xml_reader@lmx@@QEAA_NAEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool MatchStringAndStep(lmx.c_xml_reader* p0, stlp_std.NarrowString* p1);

    [DllImport("???", EntryPoint = "?c_get_line@c_xml_reader@lmx@@QEBAHXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetReaderLine(lmx.c_xml_reader* p0);

    [DllImport("msvcrt", EntryPoint = "??0c_xml_reader_file@lmx@@QEAA@PEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe lmx.c_xml_reader_file* ConstructFileReader(lmx.c_xml_reader_file* p0, sbyte* p1);

    [DllImport("msvcrt", EntryPoint = "??1c_xml_reader_file@lmx@@UEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyFileReader(lmx.c_xml_reader_file* p0);

    [DllImport("msvcrt", EntryPoint = "?eof@c_xml_reader_file@lmx@@UEBA_NXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool IsFileReaderAtEnd(lmx.c_xml_reader_file* p0);

    [DllImport("msvcrt", EntryPoint = "??0c_xml_reader_memory@lmx@@QEAA@PEBD_K@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe lmx.c_xml_reader_memory* ConstructMemoryReader(lmx.c_xml_reader_memory* p0, sbyte* p1, ulong p2);

    [DllImport("msvcrt", EntryPoint = "??1c_xml_reader_memory@lmx@@UEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyMemoryReader(lmx.c_xml_reader_memory* p0);

    [DllImport("???", EntryPoint = "?c_xml_writer_mem_nc@lmx@@QEAAAEAU1@AEAU?$set@PEAUs_xml_node_node_name@lmx@@Us_xml_node_node_compare_less@2@V?$allocator@PEAUs_xml_node_node_name@lmx@@@std@@@3@@std@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeWriter(lmx.c_xml_writer* p0);

    [DllImport("???", EntryPoint = "??0c_xml_writer_labeled_node@lmx@@QEAA@AEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@H_N2@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.OutputStream* StartLabeledNode(lmx.c_xml_writer* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

    [DllImport("???", EntryPoint = "??1c_xml_writer_labeled_node@lmx@@QEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void EndLabeledNode(lmx.c_xml_writer* p0);

    [DllImport("???", EntryPoint = "?c_end_tag@c_xml_writer_mem_nc@lmx@@UEAA_N_N@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void EndTag(lmx.c_xml_writer* p0);

    [DllImport("???", EntryPoint = "??0lxp_lexer_string@lmx@@QEAA@AEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConstructLexerString(stlp_std.NarrowString* p0, stlp_std.NarrowString* p1);

    [DllImport("???", EntryPoint = "?c_add_xml_token@lxp_lexer_common@lmx@@IEAAXW4xml_lexer_token@2@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AddXmlToken(stlp_std.bn* p0);

    [DllImport("???", EntryPoint = "?c_get_type_at_name_accepted_char@lxp_lexer_common@lmx@@CA?AW4e_lexer_category@2@W4xml_lexer_character@2@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AdvanceCursor(stlp_std.li* p0);

    [DllImport("???", EntryPoint = "??$determined_at_low_bs@PEBDDH$0A@@stlp_std@@YAPEBDQEBD0ABH@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* GetCursorText(stlp_std.li* p0, stlp_std.NarrowString* p1);

    [DllImport("???", EntryPoint = "?c_make_xml_token_name_non_empty@lxp_lexer_common@lmx@@SA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@PEBD0@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.bn* MakeTokenName(stlp_std.bn* p0, sbyte* p1, int p2, int p3);

    [DllImport("???", EntryPoint = "?c_read@c_xml_reader@lmx@@QEAA_NAEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool ReadToken(stlp_std.bn* p0);

    [DllImport("???", EntryPoint = "?operator*@?$_List_iterator@V?$tree_node@U?$pair@DU?$list@PEAUs_xml_node_node_name@lmx@@V?$allocator@PEAUs_xml_node_node_name@lmx@@@std@@@std@@@lmx@@V?$allocator@V?$tree_node@U?$pair@DU?$list@PEAUs_xml_node_node_name@lmx@@V?$allocator@PEAUs_xml_node_node_name@lmx@@@std@@@std@@@lmx@@@std@@@priv@xpl@@QEBAAEBV?$tree_node@U?$pair@DU?$list@PEAUs_xml_node_node_name@lmx@@V?$allocator@PEAUs_xml_node_node_name@lmx@@@std@@@std@@@lmx@@V?$allocator@V?$tree_node@U?$pair@DU?$list@PEAUs_xml_node_node_name@lmx@@V?$allocator@PEAUs_xml_node_node_name@lmx@@@std@@@std@@@lmx@@@2@@std@@QEBAAEBU?$pair@DU?$list@PEAUs_xml_node_node_name@lmx@@V?$allocator@PEAUs_xml_node_node_name@lmx@@@std@@@std@@@lmx@@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.li* ConstructCursor(stlp_std.li* p0, int p1, int p2);

    [DllImport("???", EntryPoint = "?c_get_attribute_value_ip@lxp_lexer_common@lmx@@SA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@PEAV?$basic_istream@DU?$char_traits@D@std@@@2@PEADHAEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@2@1@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe lmx.c_xml_writer* ConstructWriter(lmx.c_xml_writer* p0, stlp_std.OutputStream* p1, int p2, sbyte* p3, sbyte* p4);

    [DllImport("???", EntryPoint = "?c_write@c_xml_writer@lmx@@QEAAXAEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void WriteToStream(stlp_std.OutputStream* p0, sbyte* p1);

    [DllImport("???", EntryPoint = "?eof@?$basic_istream@DU?$char_traits@D@std@@@std@@QEBA_NXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool IsEndOfStream(stlp_std.NarrowString* p0);

    [DllImport("???", EntryPoint = "?c_get_word@lxp_lexer_string@lmx@@UEAA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.OutputStream* GetWord(stlp_std.OutputStream* p0, lmx.lh* p1);

    [DllImport("???", EntryPoint = "?c_read_until_tag_end@c_xml@lmx@@QEAA_NAEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool ReadUntilTagEnd(stlp_std.NarrowString* p0, lmx.c_big_int* p1);

    [DllImport("???", EntryPoint = "?c_read_until_comment_end@c_xml@lmx@@QEAA_NAEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool ReadUntilCommentEnd(stlp_std.NarrowString* p0, lmx.c_big_int* p1);

    [DllImport("???", EntryPoint = "?getsrc@xpl@@YAPEBDXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool IsSourceAvailable(stlp_std.NarrowString* p0);

    [DllImport("???", EntryPoint = "??0c_big_int@lmx@@QEAA@PEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe lmx.c_big_int* ConstructBigInt(lmx.c_big_int* p0, sbyte* p1);

    /// <summary>
    /// The bool* p5 is a plain pointer and is not marshalled as U1 like the return value; the
    /// callee writes one byte there.
    /// </summary>
    [DllImport("???", EntryPoint = "?c_read_word_from_stream@lxp_lexer_common@lmx@@SA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@PEAV?$basic_istream@DU?$char_traits@D@std@@@2@PEAV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@2@PEAVc_msg_handler@2@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool ReadWordFromStream(lmx.c_xml_reader* p0, stlp_std.NarrowString* p1, lmx.elmx_whitespace p2, stlp_std.NarrowString* p3, lmx.elmx_error* p4, bool* p5);

    [DllImport("???", EntryPoint = "?pop_back@?$list@PEAUs_xml_node_node_name@lmx@@V?$allocator@PEAUs_xml_node_node_name@lmx@@@std@@@std@@QEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void PopEventMap(lmx.c_xml_reader* p0, lmx.s_event_map* p1, lmx.elxp_attr_elem p2);

    [DllImport("???", EntryPoint = "?c_eos@c_xml@lmx@@QEBA_NAEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool IsEndOfXml(lmx.c_xml* p0);

    [DllImport("???", EntryPoint = "?c_read_string@c_xml_reader@lmx@@QEAA_NAEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@PEAVc_big_int@2@AEAVelmx_error@2@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool ReadStringValue(lmx.c_xml_reader* p0, lmx.s_event_map* p1, lmx.elmx_error* p2, stlp_std.NarrowString* p3);

    [DllImport("???", EntryPoint = "?c_start_tag@c_xml_writer_mem_nc@lmx@@UEAA_N_N@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void StartTag(lmx.c_xml_writer* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

    [DllImport("???", EntryPoint = "?c_start_attribute@c_xml_writer@lmx@@QEAAXAEAV?$map@HV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@Us_xml_node_attrib_compare_less@2@V?$allocator@U?$pair@$$CBHV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@@std@@@2@@2@@std@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void StartAttribute(lmx.c_xml_writer* p0, lmx.s_ns_map* p1);

    [DllImport("???", EntryPoint = "?c_get_read_byte_count@c_xml_reader@lmx@@QEBAHXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetReadByteCount(lmx.c_xml_reader* p0);

    [DllImport("???", EntryPoint = "?c_read_expression@c_xml_reader@lmx@@QEAA?AW4elmx_error@2@W52@AEBV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@Ve_expression_parser@1@H@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe lmx.elmx_error ReadExpression(lmx.c_xml_reader* p0, lmx.elmx_error p1, stlp_std.NarrowString* p2, sbyte* p3, int p4);

    [DllImport("???", EntryPoint = "?c_value@c_xml@lmx@@QEBA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@PEAVc_big_int@2@AEBV32@AEAVelmx_error@2@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetValue(lmx.c_xml_reader* p0, lmx.s_event_map* p1, lmx.elmx_error* p2, stlp_std.NarrowString* p3);

    [DllImport("???", EntryPoint = "??0c_xml_reader_local@lmx@@QEAA@AEAVc_xml_reader@1@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe lmx.c_xml_reader_local* ConstructLocalReader(lmx.c_xml_reader_local* p0, lmx.c_xml_reader* p1);

    [DllImport("???", EntryPoint = "?c_pop_namespace@c_xml_reader@lmx@@QEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void PopNamespace(lmx.c_xml_reader* p0, lmx.s_ns_map* p1);

    [DllImport("???", EntryPoint = "??$?6DU?$char_traits@D@std@@V?$allocator@D@2@@std@@YAAEAV?$basic_ostream@DU?$char_traits@D@std@@@0@AEAV10@W4XML_LEXER_CHARACTER@lmx@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.OutputStream* WriteCharacter(stlp_std.OutputStream* p0, int p1);

    [DllImport("???", EntryPoint = "?c_close@c_xml_reader_file@lmx@@UEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CloseLocalReader(lmx.c_xml_reader_local* p0);

    [DllImport("???", EntryPoint = "??$?6DU?$char_traits@D@std@@V?$allocator@D@2@@std@@YAAEAV?$basic_ostream@DU?$char_traits@D@std@@@0@AEAV10@AEAUc_exp_node@lmx@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.OutputStream* WriteExpressionNode(stlp_std.OutputStream* p0, lmx.em* p1);

    /// <summary>
    /// atoi skips leading whitespace, reads an optional sign and decimal digits, and stops at the
    /// first other character: "42abc" gives 42 and "abc" gives 0, so a result of 0 does not tell an
    /// unparsable field from "0".
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?atoi@stlp_std@@YAHPEBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int atoi(sbyte* p0);

    [DllImport("???", EntryPoint = "?tellg@?$basic_istream@DU?$char_traits@D@std@@@std@@QEBA_JXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.NarrowString* AssignStringFrom(stlp_std.NarrowString* p0, stlp_std.NarrowString* p1);

    /// <summary>
    /// memmove copies p2 bytes from p1 to p0 correctly even when the regions overlap, and returns
    /// p0.
    /// </summary>
    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    [DllImport("???", EntryPoint = "?read@?$basic_istream@DU?$char_traits@D@std@@@std@@QEAAAEAV12@PEAD_J@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong ReadStream(stlp_std.NarrowString* p0, sbyte* p1, ulong p2);

    [DllImport("msvcrt", EntryPoint = "?reserve@?$deque@PEAUs_xml_node_node_name@lmx@@V?$allocator@PEAUs_xml_node_node_name@lmx@@@std@@@std@@QEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool IsWideStringAllocated(stlp_std.WideString* p0);

    [DllImport("???", EntryPoint = "?_Allocated@?$_String_base@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@priv@xpl@@QEBAPEA_WXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* WideStringData(stlp_std.WideString* p0);

    [DllImport("???", EntryPoint = "??1?$_Yarn@D@stlp_std@@QEAA@XZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyYarn(stlp_std.priv.bw* p0);

    [DllImport("???", EntryPoint = "?_M_assign@?$_String_base@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@priv@xpl@@IEAAXPEA_W1_K1@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DeallocateWideString(stlp_std.WideCharAllocator* p0, char* p1, ulong p2);

    [DllImport("???", EntryPoint = "??$?HDU?$char_traits@D@std@@@std@@YA?AV?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@0@V?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@AEBVlocale@0@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.priv.bw* ConstructYarn(stlp_std.priv.bw* p0, stlp_std.WideCharAllocator* p1, char* p2);

    [DllImport("???", EntryPoint = "?_M_put@?$priv@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QEAAPEA_WPEA_W_K@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* AllocateYarnBuffer(stlp_std.priv.bw* p0, ulong p1, ulong* p2);

    [DllImport("???", EntryPoint = "?_Format@_Timeb@stlp_std@@QEAAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyNumPut(stlp_std.np* p0);

    [DllImport("???", EntryPoint = "??$?HD@std@@YA?AV?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@0@V10@0@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.WideString* FormatNumber(stlp_std.np* p0, stlp_std.WideString* p1);

    [DllImport("???", EntryPoint = "?_LStrToWStr@_Numpunct_nw@stlp_std@@AEAAXPEA_WPEBDW4_Lstr_Names@12@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConvertToWide(stlp_std.ds* p0, char* p1);

    [DllImport("???", EntryPoint = "?_CreateTempStr@_Numpunct_nw@stlp_std@@AEAAXPEA_W1W4_Words_To_Put@12@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.np* ConstructNumPut(stlp_std.np* p0, int p1, int p2);

    [DllImport("kernel32", EntryPoint = "WideCharToMultiByte", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WideChar2UTF8String(char* p0, stlp_std.NarrowString* p1);

    [DllImport("???", EntryPoint = "?bstrFree@lmxhotfix@@YAXPEA_W@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SysFreeString(char* p0);

    [DllImport("???", EntryPoint = "?bstrAlloc@lmxhotfix@@YAPEA_WPEBDPEA_K@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe stlp_std.WideString* ConstructWideString(stlp_std.WideString* p0, char* p1, stlp_std.WideCharAllocator* p2);

    /// <summary>
    /// MultiByteToWideChar: p0 is the code page, p1 the flags, p2 the source bytes and p3 their
    /// count, where -1 means null-terminated and the terminator is converted too. p4 and p5 are the
    /// output buffer and its size in UTF-16 units; with p5 = 0 nothing is written and the required
    /// size is returned. A result of 0 signals failure, with the cause in GetLastError.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "MultiByteToWideChar", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

    /// <summary>
    /// Returns nonzero when the file was deleted and 0 otherwise, with the reason in the saved last
    /// error. DeleteFile below is the managed wrapper over it.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "DeleteFileA", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DeleteFileA(sbyte* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _getFiberPtrId();

    /// <summary>
    /// C runtime _amsg_exit reports runtime error p0 and ends the process; it does not return.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_amsg_exit", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int p0);

    /// <summary>
    /// __security_init_cookie sets the stack-buffer security cookie that guarded functions check on
    /// return, so it has to run before any such function relies on the cookie.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    /// <summary>
    /// Sleep suspends the calling thread for p0 milliseconds; 0 gives up the rest of the current
    /// time slice.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// Initialize calls this with the stored stage message and the caught exception, or null, after
    /// Cleanup has run.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?_native_startup_reason@@3W4__enative_startup_state@@A", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string p0, Exception p1);

    [DllImport("msvcrt", EntryPoint = "?throw_bad_alloc@core@DiskReadServicesLmx@@YAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string p0);

    [DllImport("msvcrt", EntryPoint = "?throw_bad_alloc@core@DiskReadServicesLmx@@YAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void RaiseBadAllocation();

    /// <summary>
    /// Cleanup calls this with the outer exception and whatever Cleanup itself caught, or null from
    /// its bare catch.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?set_innerException@Exception@System@@IEAAXPEAV12@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void SetInnerException(Exception p0, Exception p1);

    /// <summary>
    /// RegisterUnloadEvents passes OnDomainUnload here, wrapped in an EventHandler.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?add__Unloading@DiskReadServicesLmx@@YAXPEAVEventHandler@System@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void RegisterModuleUninitializer(EventHandler p0);

    /// <summary>
    /// C runtime _cexit runs the registered atexit routines and flushes streams without ending the
    /// process; NativeExitCallback calls it only while dbz is set.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_cexit", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    [DllImport("msvcrt", EntryPoint = "__FrameUnwindFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// terminate ends the program through the current terminate handler, which by default aborts.
    /// </summary>
    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    /// <summary>
    /// _initatexit_m and _initatexit_app_domain store their exit-list begin pointers in this
    /// encoded form; _decode_pointer reverses the encoding and _encoded_null gives the encoded form
    /// of null for comparisons.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_encode_pointer", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encode_pointer(void* p0);

    [DllImport("msvcrt", EntryPoint = "_decode_pointer", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _decode_pointer(void* p0);

    [DllImport("msvcrt", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();

    /// <summary>
    /// Two-argument overload with an empty body; the one-argument delete(void*) declared above is
    /// the native call that releases memory, as DestroyStringPointer uses it.
    /// </summary>
    internal static unsafe void delete(void* a, void* r)
    {
    }

    /// <summary>
    /// Hands both subclients to dcu as CvIDASubclient pointers and returns the destination a, so
    /// the call can be chained the way an assignment result is.
    /// </summary>
    internal static unsafe CvSPDBSubclient* CopySpdbSubclient(CvSPDBSubclient* a, CvSPDBSubclient* r)
    {
        dcu((CvIDASubclient*)a, (CvIDASubclient*)r);
        return a;
    }

    internal static unsafe void DestroyContainer(stlp_std.bp* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.br* a)
    {
    }

    /// <summary>
    /// Copies a list iterator that is laid out as one node pointer at offset 0: the pointer is read
    /// from __x and written into a. No node is copied or owned, so both iterators refer to the same
    /// node afterwards.
    /// </summary>
    [SpecialName]
    internal static unsafe stlp_std.priv.bz* CopyListIterator(stlp_std.priv.bz* a, stlp_std.priv.bz* __x)
    {
        // Reading through a double pointer takes the node address stored in __x, not the address
        // of __x itself.
        stlp_std.priv._List_node_base* node = *(stlp_std.priv._List_node_base**)__x;
        *(stlp_std.priv._List_node_base**)a = node;
        return a;
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.cg* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.ch* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.cj* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.ck* a)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_Database* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_SPSearch* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_SPV2FarmSettings* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_ServiceApplicationProxy* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_Site* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_TeamDatabase* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_V2IndexService* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_GlobalSearchSettingsProxyBypassAddress* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_GlobalSearchSettingsRuleSite* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_GlobalSearchSettingsRuleHitRate* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_PrefixType* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_SSPWebApplication* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_WebApplicationContentDatabase* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_SearchSharedApplication* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_SearchApplication* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_SiteCollection* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_SiteExport* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_SharePointV2PortalSite* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_WSSV2Site* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_WindowsSharePointServicesWebApplication* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_GlobalSearchSettings* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_ProjectServerSite* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_ProjectServerApplication* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_SharedServiceProvider* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_ServiceApplication* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPIni.c_SharePointEntities_2* a, lmx.c_xml_writer* ar_writer)
    {
    }

    /// <summary>
    /// Parses from the string's own bytes: StringData supplies the buffer and StringLength the byte
    /// count, both handed to the memory overload below and from there to fiq. An empty string
    /// arrives as length 0.
    /// </summary>
    internal static unsafe lmx.elmx_error UnmarshalEntities(SPIni.c_SharePointEntities* a, stlp_std.NarrowString* ar_string)
    {
        return UnmarshalEntities(a, StringData(ar_string), StringLength(ar_string));
    }

    /// <summary>
    /// Reader-based entry: the entities object is reinterpreted as its _2 form and handed, with the
    /// reader and element name, to exl, whose error code is returned unchanged.
    /// </summary>
    internal static unsafe lmx.elmx_error UnmarshalEntities(SPIni.c_SharePointEntities* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name)
    {
        return exl((SPIni.c_SharePointEntities_2*)a, ar_reader, ar_name);
    }

    /// <summary>
    /// Forwards to dfx and returns its one-byte bool result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ParseIniFile(SPDBIniParser* a)
    {
        return dfx(a);
    }

    /// <summary>
    /// Returns true for every input; key, item, dbInfo and trigger are neither read nor written.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ProcessIniItem(SPDBIniParser* a, sbyte* key, sbyte* item, stlp_std.bo* dbInfo, int* trigger)
    {
        return true;
    }

    /// <summary>
    /// Likewise true for every input, with paths, dbInfo and dbDescription left as they are.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ProcessDatabasePaths(SPDBIniParser* a, stlp_std.bi* paths, stlp_std.bo* dbInfo, sbyte* dbDescription)
    {
        return true;
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.cf* a)
    {
    }

    /// <summary>
    /// Orders entries by a string at the start of each entry: both SPCollectFileEntry pointers are
    /// cast to NarrowString*, so the comparison sees the first member as a string. True only when
    /// CompareStrings is negative, so equal keys give false in both directions, as a strict
    /// ordering for sorting needs.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CompareSPCollectFileEntry(SPCollectFileEntry* entry1, SPCollectFileEntry* entry2)
    {
        bool flag;
        // Only the sign matters; a result of 5 and a result of 1 both count as greater, giving
        // false.
        if (CompareStrings((stlp_std.NarrowString*)entry1, (stlp_std.NarrowString*)entry2) < 0)
        {
            flag = true;
        }
        else
        {
            flag = false;
        }
        return flag;
    }

    /// <summary>
    /// Copy for a handle struct whose first 8 bytes hold a GCHandle value. A new GCHandle to r's
    /// target is stored in a, so a and r each own one handle and each needs its own FreeHandle; the
    /// target object is shared, not cloned.
    /// </summary>
    [SpecialName]
    internal static unsafe SPV2BridgeHandle* CopyHandle(SPV2BridgeHandle* a, SPV2BridgeHandle* r)
    {
        // The slot is read as a 64-bit integer and converted back into a GCHandle; this conversion
        // throws InvalidOperationException if the slot is 0.
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        // GCHandle.Alloc without a type argument makes a normal strong handle, which keeps the
        // target reachable until the handle is freed.
        IntPtr copy = (nint)GCHandle.Alloc(sourceHandle.Target);
        *(void**)a = copy.ToPointer();
        return a;
    }

    /// <summary>
    /// Releases the handle, then writes 0 to the slot. A second FreeHandle, or any later read of a,
    /// then fails in the GCHandle conversion with InvalidOperationException instead of reaching a
    /// released handle.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(SPV2BridgeHandle* a)
    {
        nint intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Assignment reuses a's existing handle and retargets it to r's object, so no handle is
    /// allocated or freed. The cast comes first: a target of another type throws
    /// InvalidCastException before a changes, while a null target passes the cast and leaves a's
    /// handle pointing at nothing.
    /// </summary>
    internal static unsafe SPV2BridgeHandle* AssignHandle(SPV2BridgeHandle* a, SPV2BridgeHandle* r)
    {
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        // The cast is the only type check; it has to succeed before anything is written to a.
        SPV2BridgeServer.InterfaceImplementation target = (SPV2BridgeServer.InterfaceImplementation)sourceHandle.Target;
        nint destination = new IntPtr(*(long*)a);
        GCHandle destinationHandle = (GCHandle)destination;
        // Setting Target changes only what a's handle refers to; r and any other copy holding its
        // own handle keep their targets.
        destinationHandle.Target = target;
        return a;
    }

    /// <summary>
    /// Same copy rule as for SPV2BridgeHandle: each copy owns its own GCHandle.
    /// </summary>
    [SpecialName]
    internal static unsafe SPV2WSSBridgeHandle* CopyHandle(SPV2WSSBridgeHandle* a, SPV2WSSBridgeHandle* r)
    {
        // As with the V2 bridge handle, r's first 8 bytes are the handle value, and the conversion
        // to GCHandle throws InvalidOperationException when they are 0.
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        IntPtr copy = (nint)GCHandle.Alloc(sourceHandle.Target);
        *(void**)a = copy.ToPointer();
        return a;
    }

    /// <summary>
    /// Zeroing the slot after Free makes a later GetBridgeInterface on this struct fail in the
    /// conversion rather than use a released handle.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(SPV2WSSBridgeHandle* a)
    {
        nint intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Retargets a's handle to r's target after the cast to IManagedInterface_WSSDB; a target of
    /// another type throws InvalidCastException and a keeps its old target.
    /// </summary>
    internal static unsafe SPV2WSSBridgeHandle* AssignHandle(SPV2WSSBridgeHandle* a, SPV2WSSBridgeHandle* r)
    {
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        SPV2WSSBridgeServer.IManagedInterface_WSSDB target = (SPV2WSSBridgeServer.IManagedInterface_WSSDB)sourceHandle.Target;
        nint destination = new IntPtr(*(long*)a);
        GCHandle destinationHandle = (GCHandle)destination;
        destinationHandle.Target = target;
        return a;
    }

    /// <summary>
    /// V3 bridge copy: each copy gets its own strong handle to the same object, and each has to be
    /// released through its own FreeHandle.
    /// </summary>
    [SpecialName]
    internal static unsafe SPV3BridgeHandle* CopyHandle(SPV3BridgeHandle* a, SPV3BridgeHandle* r)
    {
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        IntPtr copy = (nint)GCHandle.Alloc(sourceHandle.Target);
        *(void**)a = copy.ToPointer();
        return a;
    }

    /// <summary>
    /// Same release-and-zero as the other FreeHandle overloads; the struct can be copied into again
    /// afterwards, since CopyHandle overwrites the slot without reading it.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(SPV3BridgeHandle* a)
    {
        nint intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// The cast to IManagedInterface_MOSSDB is the type check; on success a's target is replaced
    /// and r's handle is left untouched.
    /// </summary>
    internal static unsafe SPV3BridgeHandle* AssignHandle(SPV3BridgeHandle* a, SPV3BridgeHandle* r)
    {
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        SPV3BridgeServer.IManagedInterface_MOSSDB target = (SPV3BridgeServer.IManagedInterface_MOSSDB)sourceHandle.Target;
        nint destination = new IntPtr(*(long*)a);
        GCHandle destinationHandle = (GCHandle)destination;
        destinationHandle.Target = target;
        return a;
    }

    [SpecialName]
    internal static unsafe SPV3WSSBridgeHandle* CopyHandle(SPV3WSSBridgeHandle* a, SPV3WSSBridgeHandle* r)
    {
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        IntPtr copy = (nint)GCHandle.Alloc(sourceHandle.Target);
        *(void**)a = copy.ToPointer();
        return a;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(SPV3WSSBridgeHandle* a)
    {
        nint intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// V3 WSS assignment: r's target must be an IManagedInterface_WSSV3DB, or InvalidCastException
    /// is thrown before a changes.
    /// </summary>
    internal static unsafe SPV3WSSBridgeHandle* AssignHandle(SPV3WSSBridgeHandle* a, SPV3WSSBridgeHandle* r)
    {
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        SPV3WSSBridgeServer.IManagedInterface_WSSV3DB target = (SPV3WSSBridgeServer.IManagedInterface_WSSV3DB)sourceHandle.Target;
        nint destination = new IntPtr(*(long*)a);
        GCHandle destinationHandle = (GCHandle)destination;
        destinationHandle.Target = target;
        return a;
    }

    /// <summary>
    /// V4 bridge copy, following the same one-handle-per-copy rule as the other bridge handles.
    /// </summary>
    [SpecialName]
    internal static unsafe SPV4BridgeHandle* CopyHandle(SPV4BridgeHandle* a, SPV4BridgeHandle* r)
    {
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        IntPtr copy = (nint)GCHandle.Alloc(sourceHandle.Target);
        *(void**)a = copy.ToPointer();
        return a;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(SPV4BridgeHandle* a)
    {
        nint intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// V4 assignment checks for IManagedInterface_MOSSV4DB and then retargets a in place.
    /// </summary>
    internal static unsafe SPV4BridgeHandle* AssignHandle(SPV4BridgeHandle* a, SPV4BridgeHandle* r)
    {
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        SPV4BridgeServer.IManagedInterface_MOSSV4DB target = (SPV4BridgeServer.IManagedInterface_MOSSV4DB)sourceHandle.Target;
        nint destination = new IntPtr(*(long*)a);
        GCHandle destinationHandle = (GCHandle)destination;
        destinationHandle.Target = target;
        return a;
    }

    [SpecialName]
    internal static unsafe SPV4WSSBridgeHandle* CopyHandle(SPV4WSSBridgeHandle* a, SPV4WSSBridgeHandle* r)
    {
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        IntPtr copy = (nint)GCHandle.Alloc(sourceHandle.Target);
        *(void**)a = copy.ToPointer();
        return a;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(SPV4WSSBridgeHandle* a)
    {
        nint intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// V4 WSS assignment checks for IManagedInterface_WSSV4DB; a null target passes the cast and
    /// clears what a refers to.
    /// </summary>
    internal static unsafe SPV4WSSBridgeHandle* AssignHandle(SPV4WSSBridgeHandle* a, SPV4WSSBridgeHandle* r)
    {
        nint source = new IntPtr(*(long*)r);
        GCHandle sourceHandle = (GCHandle)source;
        SPV4WSSBridgeServer.IManagedInterface_WSSV4DB target = (SPV4WSSBridgeServer.IManagedInterface_WSSV4DB)sourceHandle.Target;
        nint destination = new IntPtr(*(long*)a);
        GCHandle destinationHandle = (GCHandle)destination;
        destinationHandle.Target = target;
        return a;
    }

    internal static unsafe void DestroyContainer(stlp_std.ez* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.cm* a)
    {
    }

    /// <summary>
    /// Same single-pointer iterator copy as the bz overload, for bs iterators.
    /// </summary>
    [SpecialName]
    internal static unsafe stlp_std.priv.bs* CopyListIterator(stlp_std.priv.bs* a, stlp_std.priv.bs* __x)
    {
        stlp_std.priv._List_node_base* node = *(stlp_std.priv._List_node_base**)__x;
        *(stlp_std.priv._List_node_base**)a = node;
        return a;
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.fc* a)
    {
    }

    /// <summary>
    /// Strict less-than over the characters of two strings: true only when LexicographicalCompare
    /// returns a negative value. Equal strings give false in both directions, which is the ordering
    /// a sorted container relies on.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringLess(stlp_std.NarrowString* __x, stlp_std.NarrowString* __y)
    {
        int num;
        // Both ranges are passed as begin and end pointers, so the comparison covers the full
        // stored length of each string.
        if (LexicographicalCompare(StringBegin(__x), StringEnd(__x), StringBegin(__y), StringEnd(__y)) < 0)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num != 0;
    }

    /// <summary>
    /// Marshals the entities object to the named file through fip; the string and stream overloads
    /// below also reach fip, and the overload is picked by the argument type alone.
    /// </summary>
    internal static unsafe lmx.elmx_error MarshalEntities(SPIni.c_SharePointEntities* a, sbyte* ac_file_name)
    {
        return fip(a, ac_file_name);
    }

    internal static unsafe lmx.elmx_error MarshalEntities(SPIni.c_SharePointEntities* a, stlp_std.NarrowString* ap_string)
    {
        return fip(a, ap_string);
    }

    internal static unsafe lmx.elmx_error MarshalEntities(SPIni.c_SharePointEntities* a, stlp_std.OutputStream* ar_sos)
    {
        return fip(a, ar_sos);
    }

    /// <summary>
    /// Reading from a file and reading from memory both go to fiq; the memory form takes an
    /// explicit size, which the string overload above fills from StringLength.
    /// </summary>
    internal static unsafe lmx.elmx_error UnmarshalEntities(SPIni.c_SharePointEntities* a, sbyte* ac_file_name)
    {
        return fiq(a, ac_file_name);
    }

    internal static unsafe lmx.elmx_error UnmarshalEntities(SPIni.c_SharePointEntities* a, sbyte* ap_memory, ulong a_memory_size)
    {
        return fiq(a, ap_memory, a_memory_size);
    }

    internal static unsafe void ResetElement(SPIni.c_Site* a)
    {
    }

    /// <summary>
    /// Returns false for every element name, leaves *ap_error as it was and does not advance
    /// ar_reader; each UnmarshalExtraElement overload below behaves the same way.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_Site* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    /// <summary>
    /// Returns ELMX_OK without reading from ar_reader, as each ReadElementBody overload below does.
    /// </summary>
    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_Site* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_TeamDatabase* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_TeamDatabase* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_TeamDatabase* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_V2IndexService* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_V2IndexService* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_V2IndexService* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_GlobalSearchSettingsProxyBypassAddress* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_GlobalSearchSettingsProxyBypassAddress* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_GlobalSearchSettingsProxyBypassAddress* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_GlobalSearchSettingsRuleSite* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_GlobalSearchSettingsRuleSite* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_GlobalSearchSettingsRuleSite* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_GlobalSearchSettingsRuleHitRate* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_GlobalSearchSettingsRuleHitRate* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_GlobalSearchSettingsRuleHitRate* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_PrefixType* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_PrefixType* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_PrefixType* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_SSPWebApplication* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_SSPWebApplication* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_SSPWebApplication* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_WebApplicationContentDatabase* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_WebApplicationContentDatabase* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_WebApplicationContentDatabase* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_Database* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_Database* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_Database* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_SearchSharedApplication* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_SearchSharedApplication* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_SearchSharedApplication* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_ProjectServerSite* a)
    {
    }

    /// <summary>
    /// The target comes from hbo(r) and is passed with a to dvc, whose result is returned. The four
    /// SetProjectServerSiteDatabase methods differ only in which of hbo, hbp, hbq and hbr supplies
    /// the target.
    /// </summary>
    internal static unsafe SPIni.c_Database* SetProjectServerSiteDatabase1(SPIni.c_ProjectServerSite* r, SPIni.c_Database* a)
    {
        return dvc(hbo(r), a);
    }

    internal static unsafe SPIni.c_Database* SetProjectServerSiteDatabase2(SPIni.c_ProjectServerSite* r, SPIni.c_Database* a)
    {
        return dvc(hbp(r), a);
    }

    internal static unsafe SPIni.c_Database* SetProjectServerSiteDatabase3(SPIni.c_ProjectServerSite* r, SPIni.c_Database* a)
    {
        return dvc(hbq(r), a);
    }

    internal static unsafe SPIni.c_Database* SetProjectServerSiteDatabase4(SPIni.c_ProjectServerSite* r, SPIni.c_Database* a)
    {
        return dvc(hbr(r), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_ProjectServerSite* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_ProjectServerSite* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_ProjectServerApplication* a)
    {
    }

    /// <summary>
    /// Indexed form: hbs(r, a_index) supplies the target and dwm receives it together with a.
    /// a_index is passed on unchanged.
    /// </summary>
    internal static unsafe SPIni.c_ProjectServerSite* SetProjectServerApplicationSite(SPIni.c_ProjectServerApplication* r, ulong a_index, SPIni.c_ProjectServerSite* a)
    {
        return dwm(hbs(r, a_index), a);
    }

    /// <summary>
    /// Returns true for every object; each IsOccurrenceValid overload below does the same.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOccurrenceValid(SPIni.c_ProjectServerApplication* a)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_ProjectServerApplication* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_ProjectServerApplication* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_SearchApplication* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_SearchApplication* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_SearchApplication* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// hbt(r, a_index) supplies the target and dne receives it with a; SetSiteExportSite and
    /// SetWssSiteSite reuse dne with hbu and hcc.
    /// </summary>
    internal static unsafe SPIni.c_Site* SetSiteCollectionSite(SPIni.c_SiteCollection* r, ulong a_index, SPIni.c_Site* a)
    {
        return dne(hbt(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOccurrenceValid(SPIni.c_SiteCollection* a)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_SiteCollection* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_SiteCollection* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe SPIni.c_Site* SetSiteExportSite(SPIni.c_SiteExport* r, ulong a_index, SPIni.c_Site* a)
    {
        return dne(hbu(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOccurrenceValid(SPIni.c_SiteExport* a)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_SiteExport* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_SiteExport* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// The three portal database setters differ only in hbv, hbw or hbx; all hand the target to
    /// dvc, the helper the project-server and search database setters also use.
    /// </summary>
    internal static unsafe SPIni.c_Database* SetPortalSiteDatabase1(SPIni.c_SharePointV2PortalSite* r, SPIni.c_Database* a)
    {
        return dvc(hbv(r), a);
    }

    internal static unsafe SPIni.c_Database* SetPortalSiteDatabase2(SPIni.c_SharePointV2PortalSite* r, SPIni.c_Database* a)
    {
        return dvc(hbw(r), a);
    }

    internal static unsafe SPIni.c_Database* SetPortalSiteDatabase3(SPIni.c_SharePointV2PortalSite* r, SPIni.c_Database* a)
    {
        return dvc(hbx(r), a);
    }

    /// <summary>
    /// Indexed lookup through hby, with dpk doing the assignment of the index-service element.
    /// </summary>
    internal static unsafe SPIni.c_V2IndexService* SetPortalSiteIndexService(SPIni.c_SharePointV2PortalSite* r, ulong a_index, SPIni.c_V2IndexService* a)
    {
        return dpk(hby(r, a_index), a);
    }

    /// <summary>
    /// hbz supplies the slot for a_index and doo assigns into it; SetWssSiteTeamDatabase uses doo
    /// as well.
    /// </summary>
    internal static unsafe SPIni.c_TeamDatabase* SetPortalSiteTeamDatabase(SPIni.c_SharePointV2PortalSite* r, ulong a_index, SPIni.c_TeamDatabase* a)
    {
        return doo(hbz(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_SharePointV2PortalSite* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_SharePointV2PortalSite* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// The WSS site setters pair hca with doo, hcb with dsi and hcc with dne; doo, dsi and dne are
    /// shared with the portal, provider and site-collection setters.
    /// </summary>
    internal static unsafe SPIni.c_TeamDatabase* SetWssSiteTeamDatabase(SPIni.c_WSSV2Site* r, ulong a_index, SPIni.c_TeamDatabase* a)
    {
        return doo(hca(r, a_index), a);
    }

    internal static unsafe SPIni.c_PrefixType* SetWssSitePrefix(SPIni.c_WSSV2Site* r, ulong a_index, SPIni.c_PrefixType* a)
    {
        return dsi(hcb(r, a_index), a);
    }

    internal static unsafe SPIni.c_Site* SetWssSiteSite(SPIni.c_WSSV2Site* r, ulong a_index, SPIni.c_Site* a)
    {
        return dne(hcc(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_WSSV2Site* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_WSSV2Site* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// Each provider setter pairs one indexed lookup, from hcd to hcj, with the helper for its
    /// child type and returns that helper's result.
    /// </summary>
    internal static unsafe SPIni.c_SSPWebApplication* SetProviderWebApplication(SPIni.c_SharedServiceProvider* r, ulong a_index, SPIni.c_SSPWebApplication* a)
    {
        return dta(hcd(r, a_index), a);
    }

    internal static unsafe SPIni.c_PrefixType* SetProviderPrefix(SPIni.c_SharedServiceProvider* r, ulong a_index, SPIni.c_PrefixType* a)
    {
        return dsi(hce(r, a_index), a);
    }

    internal static unsafe SPIni.c_WebApplicationContentDatabase* SetProviderContentDatabase(SPIni.c_SharedServiceProvider* r, ulong a_index, SPIni.c_WebApplicationContentDatabase* a)
    {
        return duc(hcf(r, a_index), a);
    }

    /// <summary>
    /// The two database setters on a provider use hcg and hci for the slot and both end in dvc.
    /// </summary>
    internal static unsafe SPIni.c_Database* SetProviderDatabase1(SPIni.c_SharedServiceProvider* r, ulong a_index, SPIni.c_Database* a)
    {
        return dvc(hcg(r, a_index), a);
    }

    internal static unsafe SPIni.c_SearchSharedApplication* SetProviderSearchSharedApplication(SPIni.c_SharedServiceProvider* r, ulong a_index, SPIni.c_SearchSharedApplication* a)
    {
        return dvu(hch(r, a_index), a);
    }

    internal static unsafe SPIni.c_Database* SetProviderDatabase2(SPIni.c_SharedServiceProvider* r, ulong a_index, SPIni.c_Database* a)
    {
        return dvc(hci(r, a_index), a);
    }

    internal static unsafe SPIni.c_SearchApplication* SetProviderSearchApplication(SPIni.c_SharedServiceProvider* r, ulong a_index, SPIni.c_SearchApplication* a)
    {
        return dza(hcj(r, a_index), a);
    }

    /// <summary>
    /// No index here: hck(r) alone supplies the target and dye receives it, as
    /// SetServiceApplicationProjectServer does with hcr.
    /// </summary>
    internal static unsafe SPIni.c_ProjectServerApplication* SetProviderProjectServerApplication(SPIni.c_SharedServiceProvider* r, SPIni.c_ProjectServerApplication* a)
    {
        return dye(hck(r), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_SharedServiceProvider* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_SharedServiceProvider* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// Web application setters: hcl with dsi for prefixes and hcm with duc for content databases,
    /// the same helpers the provider setters use.
    /// </summary>
    internal static unsafe SPIni.c_PrefixType* SetWebApplicationPrefix(SPIni.c_WindowsSharePointServicesWebApplication* r, ulong a_index, SPIni.c_PrefixType* a)
    {
        return dsi(hcl(r, a_index), a);
    }

    internal static unsafe SPIni.c_WebApplicationContentDatabase* SetWebApplicationContentDatabase(SPIni.c_WindowsSharePointServicesWebApplication* r, ulong a_index, SPIni.c_WebApplicationContentDatabase* a)
    {
        return duc(hcm(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_WindowsSharePointServicesWebApplication* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_WindowsSharePointServicesWebApplication* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// hcn(r, a_index) supplies the database slot and dvc assigns into it.
    /// </summary>
    internal static unsafe SPIni.c_Database* SetSearchDatabase(SPIni.c_SPSearch* r, ulong a_index, SPIni.c_Database* a)
    {
        return dvc(hcn(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOccurrenceValid(SPIni.c_SPSearch* a)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_SPSearch* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_SPSearch* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// The three global search settings lists each pair an indexed lookup, hco, hcp or hcq, with
    /// their own helper: dqe, dqu and dro.
    /// </summary>
    internal static unsafe SPIni.c_GlobalSearchSettingsProxyBypassAddress* SetProxyBypassAddress(SPIni.c_GlobalSearchSettings* r, ulong a_index, SPIni.c_GlobalSearchSettingsProxyBypassAddress* a)
    {
        return dqe(hco(r, a_index), a);
    }

    internal static unsafe SPIni.c_GlobalSearchSettingsRuleSite* SetRuleSite(SPIni.c_GlobalSearchSettings* r, ulong a_index, SPIni.c_GlobalSearchSettingsRuleSite* a)
    {
        return dqu(hcp(r, a_index), a);
    }

    internal static unsafe SPIni.c_GlobalSearchSettingsRuleHitRate* SetRuleHitRate(SPIni.c_GlobalSearchSettings* r, ulong a_index, SPIni.c_GlobalSearchSettingsRuleHitRate* a)
    {
        return dro(hcq(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_GlobalSearchSettings* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_GlobalSearchSettings* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void ResetElement(SPIni.c_SPV2FarmSettings* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_SPV2FarmSettings* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_SPV2FarmSettings* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// Unindexed like SetProviderProjectServerApplication: hcr(r) gives the slot and dye fills it.
    /// </summary>
    internal static unsafe SPIni.c_ProjectServerApplication* SetServiceApplicationProjectServer(SPIni.c_ServiceApplication* r, SPIni.c_ProjectServerApplication* a)
    {
        return dye(hcr(r), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_ServiceApplication* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_ServiceApplication* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_ServiceApplicationProxy* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_ServiceApplicationProxy* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// Top-level setters on the entities _2 object: each pairs an indexed lookup, from hcs through
    /// hde, with the helper for its child type and returns that helper's result.
    /// </summary>
    internal static unsafe SPIni.c_SPV2FarmSettings* SetFarmSettings(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_SPV2FarmSettings* a)
    {
        return eob(hcs(r, a_index), a);
    }

    internal static unsafe SPIni.c_SharePointV2PortalSite* SetPortalSite(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_SharePointV2PortalSite* a)
    {
        return ebw(hct(r, a_index), a);
    }

    internal static unsafe SPIni.c_WSSV2Site* SetWssSite(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_WSSV2Site* a)
    {
        return eds(hcu(r, a_index), a);
    }

    internal static unsafe SPIni.c_SharedServiceProvider* SetSharedServiceProvider(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_SharedServiceProvider* a)
    {
        return efk(hcv(r, a_index), a);
    }

    internal static unsafe SPIni.c_WindowsSharePointServicesWebApplication* SetWebApplication(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_WindowsSharePointServicesWebApplication* a)
    {
        return eik(hcw(r, a_index), a);
    }

    internal static unsafe SPIni.c_SiteCollection* SetSiteCollection(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_SiteCollection* a)
    {
        return dzw(hcx(r, a_index), a);
    }

    internal static unsafe SPIni.c_SiteExport* SetSiteExport(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_SiteExport* a)
    {
        return eaw(hcy(r, a_index), a);
    }

    internal static unsafe SPIni.c_SPSearch* SetSearch(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_SPSearch* a)
    {
        return ekf(hcz(r, a_index), a);
    }

    /// <summary>
    /// The two database setters here use hda and hdb for the slot and both end in dvc.
    /// </summary>
    internal static unsafe SPIni.c_Database* SetEntitiesDatabase1(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_Database* a)
    {
        return dvc(hda(r, a_index), a);
    }

    internal static unsafe SPIni.c_Database* SetEntitiesDatabase2(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_Database* a)
    {
        return dvc(hdb(r, a_index), a);
    }

    internal static unsafe SPIni.c_GlobalSearchSettings* SetGlobalSearchSettings(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_GlobalSearchSettings* a)
    {
        return elv(hdc(r, a_index), a);
    }

    internal static unsafe SPIni.c_ServiceApplication* SetServiceApplication(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_ServiceApplication* a)
    {
        return eoz(hdd(r, a_index), a);
    }

    internal static unsafe SPIni.c_ServiceApplicationProxy* SetServiceApplicationProxy(SPIni.c_SharePointEntities_2* r, ulong a_index, SPIni.c_ServiceApplicationProxy* a)
    {
        return erd(hde(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPIni.c_SharePointEntities_2* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPIni.c_SharePointEntities_2* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void DestroyContainer(stlp_std.fk* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.fm* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.bu* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.fo* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.fq* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.fs* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.fu* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.fw* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.fy* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.ga* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.gc* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.ge* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.gg* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.gi* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.gk* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.gm* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.go* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.gq* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.gs* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.gu* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.gw* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.gy* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.ha* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.hc* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.he* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.hg* a)
    {
    }

    /// <summary>
    /// Reads the NarrowString pointer stored at the start of a and skips a null pointer. Otherwise
    /// DestroyString runs first and delete second, both on that same pointer. The pointer stored in
    /// a is left as it was.
    /// </summary>
    internal static unsafe void DestroyStringPointer(stlp_std.hr* a)
    {
        stlp_std.NarrowString* str = *(stlp_std.NarrowString**)a;
        // A null pointer means nothing was allocated, so both calls are skipped.
        if (str != null)
        {
            DestroyString(str);
            delete((void*)str);
        }
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kh* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.ki* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.ci* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kj* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kk* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kl* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.km* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kn* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.ko* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kp* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kq* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kr* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.ks* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kt* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.ku* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kv* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kw* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kx* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.ky* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.kz* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.la* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.lb* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.lc* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.ld* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.le* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.lf* a)
    {
    }

    /// <summary>
    /// Compares a string with a null-terminated C string: lengths first, then bytes. Example: "abc"
    /// against "ab" stops at 3 ≠ 2 without calling CompareChars, while "abc" against "abd" has
    /// equal lengths and CompareChars decides the result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringEqualsCString(stlp_std.NarrowString* __x, sbyte* __s)
    {
        int num;
        // The C string is measured once, before anything else, and that count bounds the byte
        // comparison.
        ulong length = CStringLength(__s);
        // && short-circuits, so CompareChars runs only when both lengths match.
        if (StringLength(__x) == length && CompareChars(StringData(__x), __s, length) == 0)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num != 0;
    }

    internal static unsafe void MarshalChildElements(SPParam.c_SPOption* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPParam.c_BackupSiteCollectionOptions* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPParam.c_RestoreSiteCollectionOptions* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPParam.c_BackupFarmOptions* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPParam.c_FarmCredentials* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPParam.c_RestoreFarmOptions* a, lmx.c_xml_writer* ar_writer)
    {
    }

    internal static unsafe void MarshalChildElements(SPParam.c_SharePoint2k10Parameter_2* a, lmx.c_xml_writer* ar_writer)
    {
    }

    /// <summary>
    /// Same path as the entities string overload: StringData and StringLength give the buffer and
    /// byte count for the memory overload, which forwards to gdk.
    /// </summary>
    internal static unsafe lmx.elmx_error UnmarshalParameter(SPParam.c_SharePoint2k10Parameter* a, stlp_std.NarrowString* ar_string)
    {
        return UnmarshalParameter(a, StringData(ar_string), StringLength(ar_string));
    }

    /// <summary>
    /// The parameter object is reinterpreted as its _2 form and handed with the reader and element
    /// name to gcv.
    /// </summary>
    internal static unsafe lmx.elmx_error UnmarshalParameter(SPParam.c_SharePoint2k10Parameter* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name)
    {
        return gcv((SPParam.c_SharePoint2k10Parameter_2*)a, ar_reader, ar_name);
    }

    /// <summary>
    /// File, string and stream marshalling all forward to gdj; the argument type picks the
    /// overload.
    /// </summary>
    internal static unsafe lmx.elmx_error MarshalParameter(SPParam.c_SharePoint2k10Parameter* a, sbyte* ac_file_name)
    {
        return gdj(a, ac_file_name);
    }

    internal static unsafe lmx.elmx_error MarshalParameter(SPParam.c_SharePoint2k10Parameter* a, stlp_std.NarrowString* ap_string)
    {
        return gdj(a, ap_string);
    }

    internal static unsafe lmx.elmx_error MarshalParameter(SPParam.c_SharePoint2k10Parameter* a, stlp_std.OutputStream* ar_sos)
    {
        return gdj(a, ar_sos);
    }

    /// <summary>
    /// File and memory unmarshalling both forward to gdk, the memory form carrying an explicit
    /// size.
    /// </summary>
    internal static unsafe lmx.elmx_error UnmarshalParameter(SPParam.c_SharePoint2k10Parameter* a, sbyte* ac_file_name)
    {
        return gdk(a, ac_file_name);
    }

    internal static unsafe lmx.elmx_error UnmarshalParameter(SPParam.c_SharePoint2k10Parameter* a, sbyte* ap_memory, ulong a_memory_size)
    {
        return gdk(a, ap_memory, a_memory_size);
    }

    internal static unsafe void ResetElement(SPParam.c_SPOption* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOccurrenceValid(SPParam.c_SPOption* a)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPParam.c_SPOption* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPParam.c_SPOption* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// Every SPOption setter in this group, hdf, hdg, hdh, hdi, hdk and hdp, hands its slot to ftr,
    /// so all option slots are filled the same way.
    /// </summary>
    internal static unsafe SPParam.c_SPOption* SetBackupSiteCollectionOption(SPParam.c_BackupSiteCollectionOptions* r, ulong a_index, SPParam.c_SPOption* a)
    {
        return ftr(hdf(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOccurrenceValid(SPParam.c_BackupSiteCollectionOptions* a)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPParam.c_BackupSiteCollectionOptions* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPParam.c_BackupSiteCollectionOptions* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe SPParam.c_SPOption* SetRestoreSiteCollectionOption(SPParam.c_RestoreSiteCollectionOptions* r, ulong a_index, SPParam.c_SPOption* a)
    {
        return ftr(hdg(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOccurrenceValid(SPParam.c_RestoreSiteCollectionOptions* a)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPParam.c_RestoreSiteCollectionOptions* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPParam.c_RestoreSiteCollectionOptions* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe SPParam.c_SPOption* SetBackupFarmOption(SPParam.c_BackupFarmOptions* r, ulong a_index, SPParam.c_SPOption* a)
    {
        return ftr(hdh(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOccurrenceValid(SPParam.c_BackupFarmOptions* a)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPParam.c_BackupFarmOptions* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPParam.c_BackupFarmOptions* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe SPParam.c_SPOption* SetFarmCredentialOption(SPParam.c_FarmCredentials* r, ulong a_index, SPParam.c_SPOption* a)
    {
        return ftr(hdi(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPParam.c_FarmCredentials* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPParam.c_FarmCredentials* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// Unindexed: hdj(r) gives the credentials slot and fyl fills it.
    /// </summary>
    internal static unsafe SPParam.c_FarmCredentials* SetRestoreFarmCredentials(SPParam.c_RestoreFarmOptions* r, SPParam.c_FarmCredentials* a)
    {
        return fyl(hdj(r), a);
    }

    internal static unsafe SPParam.c_SPOption* SetRestoreFarmOption(SPParam.c_RestoreFarmOptions* r, ulong a_index, SPParam.c_SPOption* a)
    {
        return ftr(hdk(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOccurrenceValid(SPParam.c_RestoreFarmOptions* a)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPParam.c_RestoreFarmOptions* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPParam.c_RestoreFarmOptions* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    /// <summary>
    /// The four option-group setters on the parameter _2 object are unindexed and pair hdl, hdm,
    /// hdn and hdo with fun, fvr, fxh and fzp.
    /// </summary>
    internal static unsafe SPParam.c_BackupSiteCollectionOptions* SetBackupSiteCollectionOptions(SPParam.c_SharePoint2k10Parameter_2* r, SPParam.c_BackupSiteCollectionOptions* a)
    {
        return fun(hdl(r), a);
    }

    internal static unsafe SPParam.c_RestoreSiteCollectionOptions* SetRestoreSiteCollectionOptions(SPParam.c_SharePoint2k10Parameter_2* r, SPParam.c_RestoreSiteCollectionOptions* a)
    {
        return fvr(hdm(r), a);
    }

    internal static unsafe SPParam.c_BackupFarmOptions* SetBackupFarmOptions(SPParam.c_SharePoint2k10Parameter_2* r, SPParam.c_BackupFarmOptions* a)
    {
        return fxh(hdn(r), a);
    }

    internal static unsafe SPParam.c_RestoreFarmOptions* SetRestoreFarmOptions(SPParam.c_SharePoint2k10Parameter_2* r, SPParam.c_RestoreFarmOptions* a)
    {
        return fzp(hdo(r), a);
    }

    internal static unsafe SPParam.c_SPOption* SetParameterOption(SPParam.c_SharePoint2k10Parameter_2* r, ulong a_index, SPParam.c_SPOption* a)
    {
        return ftr(hdp(r, a_index), a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UnmarshalExtraElement(SPParam.c_SharePoint2k10Parameter_2* a, lmx.c_xml_reader* ar_reader, stlp_std.NarrowString* ar_name, lmx.elmx_error* ap_error)
    {
        return false;
    }

    internal static unsafe lmx.elmx_error ReadElementBody(SPParam.c_SharePoint2k10Parameter_2* a, lmx.c_xml_reader* ar_reader)
    {
        return lmx.elmx_error.ELMX_OK;
    }

    internal static unsafe void DestroyContainer(stlp_std.nc* a)
    {
    }

    internal static unsafe void DestroyContainer(stlp_std.priv.ng* a)
    {
    }

    /// <summary>
    /// Managed wrapper over DeleteFileA with the same contract: nonzero means the file was deleted,
    /// 0 means it was not, with the reason in the saved last error.
    /// </summary>
    internal static unsafe int DeleteFile(sbyte* lpFileName)
    {
        return DeleteFileA(lpFileName);
    }

    /// <summary>
    /// Reads the object behind the handle in a's first 8 bytes and casts it to the V2 interface
    /// type. A zero slot, as FreeHandle leaves it, throws InvalidOperationException, a target of
    /// another type throws InvalidCastException, and a handle with a null target yields null.
    /// </summary>
    internal static unsafe SPV2BridgeServer.InterfaceImplementation GetBridgeInterface(SPV2BridgeHandle* a)
    {
        nint num = new IntPtr(*(long*)a);
        GCHandle target = (GCHandle)num;
        return (SPV2BridgeServer.InterfaceImplementation)target.Target;
    }

    /// <summary>
    /// Same lookup for the V2 WSS handle; the cast type is IManagedInterface_WSSDB.
    /// </summary>
    internal static unsafe SPV2WSSBridgeServer.IManagedInterface_WSSDB GetBridgeInterface(SPV2WSSBridgeHandle* a)
    {
        nint num = new IntPtr(*(long*)a);
        GCHandle target = (GCHandle)num;
        return (SPV2WSSBridgeServer.IManagedInterface_WSSDB)target.Target;
    }

    /// <summary>
    /// Same lookup for the V3 handle, cast to IManagedInterface_MOSSDB.
    /// </summary>
    internal static unsafe SPV3BridgeServer.IManagedInterface_MOSSDB GetBridgeInterface(SPV3BridgeHandle* a)
    {
        nint num = new IntPtr(*(long*)a);
        GCHandle target = (GCHandle)num;
        return (SPV3BridgeServer.IManagedInterface_MOSSDB)target.Target;
    }

    /// <summary>
    /// Same lookup for the V3 WSS handle, cast to IManagedInterface_WSSV3DB.
    /// </summary>
    internal static unsafe SPV3WSSBridgeServer.IManagedInterface_WSSV3DB GetBridgeInterface(SPV3WSSBridgeHandle* a)
    {
        nint num = new IntPtr(*(long*)a);
        GCHandle target = (GCHandle)num;
        return (SPV3WSSBridgeServer.IManagedInterface_WSSV3DB)target.Target;
    }

    /// <summary>
    /// Same lookup for the V4 handle, cast to IManagedInterface_MOSSV4DB.
    /// </summary>
    internal static unsafe SPV4BridgeServer.IManagedInterface_MOSSV4DB GetBridgeInterface(SPV4BridgeHandle* a)
    {
        nint num = new IntPtr(*(long*)a);
        GCHandle target = (GCHandle)num;
        return (SPV4BridgeServer.IManagedInterface_MOSSV4DB)target.Target;
    }

    /// <summary>
    /// Same lookup for the V4 WSS handle, cast to IManagedInterface_WSSV4DB.
    /// </summary>
    internal static unsafe SPV4WSSBridgeServer.IManagedInterface_WSSV4DB GetBridgeInterface(SPV4WSSBridgeHandle* a)
    {
        nint num = new IntPtr(*(long*)a);
        GCHandle target = (GCHandle)num;
        return (SPV4WSSBridgeServer.IManagedInterface_WSSV4DB)target.Target;
    }

    /// <summary>
    /// Returns true when __native_dllmain_reason is still uint.MaxValue, or when
    /// __native_vcclrit_reason is not uint.MaxValue; otherwise true only when
    /// __native_dllmain_reason is neither 0 nor 1. Example: a dllmain reason of 1 with a vcclrit
    /// reason of uint.MaxValue gives false, while a dllmain reason of 2 in the same case gives
    /// true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CheckNativeLoadState()
    {
        int num;
        if (__native_dllmain_reason == uint.MaxValue)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }

        // A dllmain reason of uint.MaxValue ends the check here with true.
        if ((byte)num == 0)
        {
            return true;
        }

        int num2;
        if (__native_vcclrit_reason == uint.MaxValue)
        {
            num2 = 0;
        }
        else
        {
            num2 = 1;
        }

        // Any vcclrit reason other than uint.MaxValue also ends the check with true.
        if ((byte)num2 != 0)
        {
            return true;
        }

        int num3;
        // Reached only with both a real dllmain reason and an unset vcclrit reason; reasons 0 and
        // 1 give false.
        if ((byte)(__native_dllmain_reason == 1u ? 1 : 0) == 0 && (byte)(__native_dllmain_reason == 0u ? 1 : 0) == 0)
        {
            num3 = 1;
        }
        else
        {
            num3 = 0;
        }

        return (byte)num3 != 0;
    }

    /// <summary>
    /// Returns 0 for any cookie; the cookie is not read.
    /// </summary>
    internal static unsafe int DefaultDomainCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when gfw() holds and dbs is clear, or when gfx() holds, dbv is clear and
    /// __native_startup_state is 0. &amp;&amp; binds tighter than ||, so the startup-state test
    /// guards only the gfx branch: gfw() true with dbs false gives true whatever the startup state
    /// is.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldInitializeNative()
    {
        int num;
        if (gfw() && !dbs || gfx() && !dbv && (int)__native_startup_state == 0)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }

        return (byte)num != 0;
    }

    /// <summary>
    /// Each Reset method clears one field. With initialized at 0, OnDomainUnload does nothing; with
    /// uninitialized at 0, the next unload can run its teardown again.
    /// </summary>
    internal static void ResetInitializedFlag()
    {
        initialized = 0;
    }

    internal static void ResetUninitializedFlag()
    {
        uninitialized = 0;
    }

    internal static void ResetDefaultDomainFlag()
    {
        defaultDomainFlag = false;
    }

    /// <summary>
    /// The Progress.State resets store the raw value 0 through a cast rather than a named enum
    /// member.
    /// </summary>
    internal static void ResetFirstInitializationState()
    {
        firstInitializationState = (Progress.State)0;
    }

    internal static void ResetThirdInitializationState()
    {
        thirdInitializationState = (Progress.State)0;
    }

    internal static void ResetFourthInitializationState()
    {
        fourthInitializationState = (Progress.State)0;
    }

    internal static void ResetSecondInitializationState()
    {
        secondInitializationState = (Progress.State)0;
    }

    /// <summary>
    /// Stores this stage's failure text before calling gfz, so a caller that reads GetHandleMessage
    /// after a failure, as Initialize's catch blocks do, sees this message.
    /// </summary>
    internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* a)
    {
        SetHandleMessage((nq*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        gfz();
    }

    /// <summary>
    /// Sets its stage message first, then registers OnDomainUnload; if the registration throws, the
    /// message already names this stage.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void RegisterUnloadEvents(LanguageSupport* a)
    {
        SetHandleMessage((nq*)a, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new EventHandler(OnDomainUnload));
    }

    /// <summary>
    /// Calls _app_exit_callback directly; Cleanup calls this between lowering dbw and the optional
    /// ggq.
    /// </summary>
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs _exit_callback, then clears dbs and dbv. When dbz is set it also calls _cexit, sets
    /// __native_startup_state back to 0 and clears dbz, so _cexit runs once per time dbz is set.
    /// Returns 0 for every cookie.
    /// </summary>
    internal static unsafe int NativeExitCallback(void* cookie)
    {
        _exit_callback();
        dbs = false;
        if (dbz)
        {
            // _cexit comes before the state reset, so the exit routines run while the startup
            // state still holds its earlier value.
            _cexit();
            __native_startup_state = (__enative_startup_state)0;
            dbz = false;
        }

        dbv = false;
        return 0;
    }

    /// <summary>
    /// Unload handler registered by RegisterUnloadEvents. ReliabilityContract and PrePrepareMethod
    /// mark it for preparation ahead of time, so it can run during unload without being compiled at
    /// that point.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void OnDomainUnload(object source, EventArgs arguments)
    {
        // Both conditions are needed: nothing happens before initialization, and only the first
        // caller to swap uninitialized from 0 to 1 continues, so a second unload event does no
        // work.
        if (initialized != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
        {
            // The decrement comes before the exit callback, and its result is kept so ggq runs
            // only for the call that brings dbw to 0.
            bool num = Interlocked.Decrement(ref dbw) == 0;
            _app_exit_callback();
            if (num)
            {
                ggq();
            }
        }
    }

    /// <summary>
    /// Undo path for a failed Initialize: lowers dbw, runs the app exit callback and calls ggq when
    /// the count reaches 0. Nothing thrown here propagates; it is passed with innerException to
    /// SetInnerException, with null for whatever only the bare catch receives.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void Cleanup(LanguageSupport* a, Exception innerException)
    {
        try
        {
            // Same pattern as OnDomainUnload: the decrement result decides whether ggq runs after
            // the exit callback.
            bool num = (Interlocked.Decrement(ref dbw) == 0);
            RunAppExitCallback();
            if (num)
            {
                ggq();
            }
        }
        catch (Exception ex)
        {
            SetInnerException(innerException, ex);
        }
        catch
        {
            SetInnerException(innerException, (Exception)null);
        }
    }

    /// <summary>
    /// Module initialization: stores a default failure message, raises dbw inside a constrained
    /// region, then runs ggn. On any exception the count is lowered again through Cleanup, if it
    /// was raised, and ThrowModuleLoadException receives the last stored message and the exception.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void Initialize(LanguageSupport* scope)
    {
        // Records whether dbw was raised, so the catch blocks undo only what actually happened.
        bool flag = false;
        // PrepareConstrainedRegions makes the runtime prepare the following try's handlers in
        // advance, so they cannot fail for lack of compilation.
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetHandleMessage((nq*)scope, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // Code in the finally of a constrained region is not interrupted by a thread
                // abort, so the increment and flag = true always happen together.
                Interlocked.Increment(ref dbw);
                flag = true;
            }

            // Any exception from ggn goes to the catch blocks below.
            ggn(scope);
        }
        catch (Exception ex)
        {
            // Cleanup runs only if the count was raised, so a failure before the increment does
            // not lower a count it never raised.
            if (flag)
            {
                Cleanup(scope, ex);
            }
            // GetHandleMessage returns the text stored last, so the error names the last stage
            // that set a message, such as the default-appdomain or unload-registration stage.
            ThrowModuleLoadException(GetHandleMessage((nq*)scope), ex);
        }
        catch
        {
            if (flag)
            {
                Cleanup(scope, (Exception)null);
            }
            // The bare catch uses the same path, passing null where no Exception object is
            // available.
            ThrowModuleLoadException(GetHandleMessage((nq*)scope), (Exception)null);
        }
    }

    /// <summary>
    /// Allocates the message handle inside a; DestroyLanguageSupport has to follow to release it,
    /// or the handle stays allocated.
    /// </summary>
    internal static unsafe LanguageSupport* ConstructLanguageSupport(LanguageSupport* a)
    {
        AllocateHandle((nq*)a);
        return a;
    }

    /// <summary>
    /// Frees the message handle and zeroes its slot; GetHandleMessage on a afterwards throws
    /// InvalidOperationException.
    /// </summary>
    internal static unsafe void DestroyLanguageSupport(LanguageSupport* a)
    {
        FreeHandle((nq*)a);
    }

    /// <summary>
    /// GCHandle.Alloc(null) creates a strong handle with no target; its IntPtr value is written
    /// into the first pointer-sized slot of A_0, which is returned. SetHandleMessage later sets the
    /// target without allocating again.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe nq* AllocateHandle(nq* A_0)
    {
        IntPtr intPtr = (nint)GCHandle.Alloc(null);
        *(void**)A_0 = intPtr.ToPointer();
        return A_0;
    }

    /// <summary>
    /// Frees the handle read from A_0's first 8 bytes, then writes 0 there; a second call throws
    /// InvalidOperationException in the conversion.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(nq* A_0)
    {
        nint intPtr = new IntPtr(*(long*)A_0);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)A_0 = 0L;
    }

    /// <summary>
    /// Retargets the existing handle to t and returns a for chaining; the previous message becomes
    /// collectable once nothing else refers to it.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe nq* SetHandleMessage(nq* a, string t)
    {
        nint intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return a;
    }

    /// <summary>
    /// Reads the handle's target back as a string: null if no message was set yet, and
    /// InvalidCastException if the target is some other type.
    /// </summary>
    internal static unsafe string GetHandleMessage(nq* a)
    {
        nint intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (string)gCHandle.Target;
    }

    /// <summary>
    /// Turns the stored lockHandle back into a GCHandle and returns it boxed as a ValueType, or
    /// null when lockHandle is null. The box holds a copy, so freeing through it does not clear
    /// lockHandle.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe ValueType GetLockHandle()
    {
        if (lockHandle != null)
        {
            nint intPtr = new IntPtr(lockHandle);
            // GCHandle.FromIntPtr rebuilds the handle from its raw value.
            return (ValueType)GCHandle.FromIntPtr(intPtr);
        }

        return null;
    }

    /// <summary>
    /// The lock counts as initialized exactly when ghd() returns a non-null object.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockInitialized()
    {
        int num;
        if (ghd() == null)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }

        return (byte)num != 0;
    }

    /// <summary>
    /// When ghd() returns null, creates a new lock object, clears lockHandle, passes the object to
    /// ghc and resets the count to 0; every call then adds 1. Example: the first call leaves the
    /// count at 1, and a second call makes it 2 without creating another object.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void AddLockReference()
    {
        if (!IsLockInitialized())
        {
            object obj = new object();
            // lockHandle is cleared before ghc runs, so no stale handle value remains while the
            // new object is installed.
            lockHandle = null;
            ghc(obj);
            lockReferenceCount = 0;
        }

        lockReferenceCount = lockReferenceCount + 1;
    }

    /// <summary>
    /// Waits on the lock object with Monitor.Enter when the lock exists and reports true; with no
    /// lock it returns false at once. Each true result needs a matching ExitLock on the same
    /// thread, since Monitor.Exit from a thread not holding the lock throws
    /// SynchronizationLockException.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnterLock()
    {
        bool result = false;
        if (IsLockInitialized())
        {
            Monitor.Enter(ghd());
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Releases the monitor taken by EnterLock and returns true, or returns false when no lock
    /// exists, in which case there is nothing to release.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ExitLock()
    {
        bool result = false;
        if (IsLockInitialized())
        {
            Monitor.Exit(ghd());
            result = true;
        }

        return result;
    }

    /// <summary>
    /// AddLockReference raises the count before this check, so the count goes up even when false is
    /// returned.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        AddLockReference();
        return IsLockInitialized();
    }

    /// <summary>
    /// Drops one reference and calls ghe when the count reaches 0. Example: from 2 the count goes
    /// to 1 with no ghe; from 1 it goes to 0 and ghe runs. From 0 it goes to -1 and ghe is not
    /// called.
    /// </summary>
    [DebuggerStepThrough]
    internal static void ReleaseLock()
    {
        lockReferenceCount = lockReferenceCount + -1;
        if (lockReferenceCount == 0)
        {
            ghe();
        }
    }

    /// <summary>
    /// Sets up the module exit list when the lock is available: 256 bytes of unmanaged memory hold
    /// 32 entries of 8 bytes, begin and end start equal, and 1 is returned. Without a lock, 0 is
    /// returned and dch, dci and dcg are left as they were.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        bool flag = true;
        int result = 0;
        if (InitializeLock() == flag)
        {
            // AllocHGlobal throws OutOfMemoryException rather than returning a zero pointer, so no
            // null check follows.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            // The block's address is kept only in encoded form; dci copies that encoded value so
            // the list starts with begin equal to end.
            dch = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
            dci = dch;
            dcg = 32uL;
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// Same set-up for the app-domain exit list, using the __onexit*_app_domain fields. It returns
    /// 1 even when the lock is missing, in which case the three fields keep their earlier values.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        bool flag = true;
        if (InitializeLock() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }

        return 1;
    }

    /// <summary>
    /// Module handle for the module that contains c.ThisModule; ResolveMethod resolves its tokens
    /// against this module.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetModuleHandle()
    {
        return typeof(c.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats methodToken's pointer value as a metadata token: its low 32 bits become the int
    /// passed to ResolveMethodHandle, so a method-definition token such as 0x06000001 resolves to
    /// that method in this module. The function pointer is returned re-typed as
    /// delegate*&lt;void*&gt;, so the caller must invoke it with the method's real signature.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
    {
        ModuleHandle moduleHandle = GetModuleHandle();
        // ResolveMethodHandle throws ArgumentOutOfRangeException when the token does not name a
        // method in this module.
        RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
        IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
