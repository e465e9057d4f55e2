/*
 * Manages the startup and shutdown of a module that mixes native and managed code, and declares
 * the native entry points the rest of the class calls. InitializeModule stores a failure message
 * in a GCHandle kept inside the caller's LanguageSupport block, raises the shared count gg, and
 * calls anr. If that fails, CleanupOnFailure lowers gg and runs the app-domain exit callback.
 * DomainUnload runs the same teardown at most once, guarded by unloadRegistered and isUnloading. A
 * reference-counted lock (AddLockRef, AcquireLockRef, ReleaseLockRef) comes before the exit lists
 * that _initatexit_m and _initatexit_app_domain allocate. The later methods are small
 * restore-object helpers that forward to base routines or return fixed status codes.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using b;
using stlp_std;

internal partial class Module1
{
	/// <summary>
	/// Progress marker that ResetFirstInitState sets back to Uninitialized. FixedAddressValueType
	/// keeps the static at one address for the life of the domain, so native code can hold a
	/// pointer to it while the garbage collector runs.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State firstInitState;

	/// <summary>
	/// Flag that ResetInitialized clears to false. Like the other fixed-address statics, its
	/// address stays stable for native callers.
	/// </summary>
	[FixedAddressValueType]
	internal static bool isInitialized;

	/// <summary>
	/// Progress marker that ResetSecondInitState sets back to Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State secondInitState;

	/// <summary>
	/// Progress marker that ResetThirdInitState sets back to Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State thirdInitState;

	/// <summary>
	/// Stored as an int rather than a bool so DomainUnload can use Interlocked.Exchange to change
	/// it from 0 to 1. Only the first thread to see 0 performs the teardown. ResetUnloading puts it
	/// back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int isUnloading;

	/// <summary>
	/// DomainUnload does nothing while this is 0, even if the unload event fires.
	/// ResetUnloadRegistered sets it to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int unloadRegistered;

	/// <summary>
	/// Progress marker that ResetFourthInitState sets back to Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State fourthInitState;

	/// <summary>
	/// Capacity of the app-domain exit list, counted in entries. _initatexit_app_domain sets it to
	/// 32, which matches a 256-byte buffer of 8-byte function pointers.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Start of the app-domain exit list. It holds the value returned by _encode_pointer, not the
	/// raw address, so it has to be passed through _decode_pointer before use.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// End of the filled part of the app-domain exit list, also stored encoded.
	/// _initatexit_app_domain sets it equal to the start, which marks the list as empty.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Counts the AddLockRef calls made since the lock object was last created. AddLockRef resets
	/// it to 0 when it creates the object, and ReleaseLockRef calls aoj when it falls back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;

	/// <summary>
	/// Holds a raw GCHandle value, or null. GetLockHandle turns a non-null value back into a
	/// GCHandle, and AddLockRef clears it before handing a new lock object to aoh.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* lockHandle;

	/// <summary>
	/// No DllImport library is named here, so the body is native code bound into the module itself
	/// rather than an export from a separate DLL.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* _getFiberPtrId();

	/// <summary>
	/// Each import below names a library, uses the cdecl convention, and sets SetLastError. That
	/// means Marshal.GetLastWin32Error reads the error code saved right after the call.
	/// SuppressUnmanagedCodeSecurity skips the permission stack walk that would otherwise run on
	/// each call.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void __security_init_cookie();

	/// <summary>
	/// Win32 Sleep, which blocks the calling thread for p0 milliseconds.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Sleep(uint p0);

	/// <summary>
	/// InitializeModule calls this overload as its last step on failure. It passes the message
	/// currently held by the LanguageSupport handle, plus the caught exception or null.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void avp(string p0, Exception p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void avp(string p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void avq();

	/// <summary>
	/// CleanupOnFailure passes the exception that started the cleanup first, and the one thrown by
	/// the cleanup itself second. The second argument is null when the thrown object was not an
	/// Exception.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void avr(Exception p0, Exception p1);

	/// <summary>
	/// RegisterUnloadEvents passes DomainUnload here as an EventHandler, which is marshalled to a
	/// native-callable function pointer.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void avs(EventHandler p0);

	/// <summary>
	/// ProcessExitCallback calls this only when gj is set. It then resets the native startup state,
	/// so the two stay in step.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void _cexit();

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void terminate();

	/// <summary>
	/// _initatexit_m and _initatexit_app_domain store only values returned by this call in their
	/// list pointers. Reading those lists therefore needs _decode_pointer first.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* _encode_pointer(void* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* _decode_pointer(void* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* _encoded_null();

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static auto_reg_key* avu(auto_reg_key* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void avv(auto_reg_key* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static HKEY__* avw(auto_reg_key* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static HKEY__** avx(auto_reg_key* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static EvEvent* avy(EvEvent* p0, ushort p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static EvEvent* avy(EvEvent* p0, int p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static EvEvent* avy(EvEvent* p0, uint p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static EvEvent* avy(EvEvent* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CNMessageBase* avz(CNMessageBase* p0, uint p1, uint p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void awa(CNMessageBase* p0);

	/// <summary>
	/// The bool parameters of this import and of the others marked I1 are marshalled as one byte.
	/// That matches a native bool rather than the four-byte Win32 BOOL.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void awb(CNMessageBase* p0, int p1, [MarshalAs(UnmanagedType.I1)] bool p2, stlp_std.cw* p3, [MarshalAs(UnmanagedType.I1)] bool p4);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static SchedularInterfaceNet* awc(SchedularInterfaceNet* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void awd(SchedularInterfaceNet* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ClExceptError* awe(ClExceptError* p0, int p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void awf(EvRstTask* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void awg(da* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* awh(cw* p0, db* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* awi(cw* p0, cw* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* awi(cw* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* awj(cw* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* awk(cw* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ulong awl(cw* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ulong awm(cw* p0);

	/// <summary>
	/// A bool result marshalled as I1 reads only the low byte of the native return value. Any
	/// non-zero byte becomes true.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.I1)]
	public unsafe extern static bool awn(cw* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* awo(cw* p0, ulong p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* awp(cw* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* awq(cw* p0, ulong p1, sbyte* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* awr(cw* p0, ulong p1, ulong p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ulong aws(cw* p0, sbyte* p1, ulong p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ulong awt(cw* p0, sbyte p1, ulong p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* awu(cw* p0, cw* p1, ulong p2, ulong p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cv* awv(cv* p0, dc* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cv* aww(cv* p0, cv* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cv* aww(cv* p0, char* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ulong awx(cv* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cv* awy(cv* p0, ulong p1, char* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static char* awz(cv* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void axa(dd* p0, int p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* axb(da* p0, cw* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int axc(sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static dr* axd(dd* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* axe(cw* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void axf(dd* p0, int p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static long axg(dr* p0, sbyte* p1, long p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static du* axh(du* p0, de* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void axi(du* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.I1)]
	public unsafe extern static bool axj(du* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.I1)]
	public unsafe extern static bool axk(int* p0, int* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* awh(cw* p0, cu p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte axl(dd* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int axm(dr* p0, sbyte p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static eCNMsgRet axn(CNMessageBase* p0, sbyte* p1, [MarshalAs(UnmanagedType.I1)] bool p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static eCNMsgRet axn(CNMessageBase* p0, char* p1, [MarshalAs(UnmanagedType.I1)] bool p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static eCNMsgRet axo(CNMessageBase* p0, cw* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static eCNMsgRet axo(CNMessageBase* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static eCNMsgRet axo(CNMessageBase* p0, char* p1, [MarshalAs(UnmanagedType.I1)] bool p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static eCNMsgRet axp(CNMessageBase* p0, cw* p1, [MarshalAs(UnmanagedType.I1)] bool p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static eCNMsgRet axq(CNMessageBase* p0, cw* p1, [MarshalAs(UnmanagedType.I1)] bool p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void axr(CNMessageBase* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.I1)]
	public unsafe extern static bool axs(CNMessageBase* p0, int p1, cw* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.I1)]
	public unsafe extern static bool axs(CNMessageBase* p0, int p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static eCNMsgRet axt(CNMessageBase* p0, cv* p1, [MarshalAs(UnmanagedType.I1)] bool p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void axu(sbyte* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void axv(stlp_std.priv._Rb_tree_node_base* p0, stlp_std.priv._Rb_tree_node_base** p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static stlp_std.priv._Rb_tree_node_base* axw(stlp_std.priv._Rb_tree_node_base* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void axx(de* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static long axy(ios_base* p0, long p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int axz(ios_base* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* aya(ulong* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static std.exception* ayb(std.exception* p0, std.exception* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static std.exception* ayb(std.exception* p0, sbyte** p1, int p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void ayc(std.exception* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* ayd(std.exception* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int aye(ClientHives* p0, cv* p1, cv* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayf(ClientHives* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayg(char* p0, void** p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayi(char* p0, void** p1);

	/// <summary>
	/// Win32 MoveFileExW, which takes wide-character source and destination paths and a flags word
	/// in p2. A non-zero result means success.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int MoveFileExW(char* p0, char* p1, uint p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void ayl(EvEvent* p0, int p1, long p2, int p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int aym(uint p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayn(char* p0, void** p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayo(char* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayp(char* p0, void** p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void ayq(EvEvent* p0, int p1, long p2, int p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayr([MarshalAs(UnmanagedType.U2)] char p0, char* p1, char* p2);

	/// <summary>
	/// Win32 CompareFileTime, which returns -1, 0 or 1 as the first FILETIME is earlier than, equal
	/// to, or later than the second.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int CompareFileTime(_FILETIME* p0, _FILETIME* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* ays(cv* p0, _WIN32_FIND_DATAW* p1);

	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int SetFileTime(void* p0, _FILETIME* p1, _FILETIME* p2, _FILETIME* p3);

	/// <summary>
	/// Win32 DeviceIoControl. p1 is the control code, p2/p3 and p4/p5 are the input and output
	/// buffers with their sizes, and p6 receives the byte count returned.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int DeviceIoControl(void* p0, uint p1, void* p2, uint p3, void* p4, uint p5, uint* p6, _OVERLAPPED* p7);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayt(sbyte* p0);

	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int CreateHardLinkA(sbyte* p0, sbyte* p1, _SECURITY_ATTRIBUTES* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayo(sbyte* p0);

	/// <summary>
	/// Win32 BackupWrite. p6 is a context pointer that must be passed back unchanged across a
	/// series of calls on the same handle.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int BackupWrite(void* p0, byte* p1, uint p2, uint* p3, int p4, int p5, void** p6);

	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int WriteFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

	/// <summary>
	/// Win32 SetFilePointerEx. The distance is passed by value as a 64-bit _LARGE_INTEGER, and the
	/// new position is written through p2 when it is non-null.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int SetFilePointerEx(void* p0, _LARGE_INTEGER p1, _LARGE_INTEGER* p2, uint p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayu(char* p0, void** p1, uint p2, [MarshalAs(UnmanagedType.I1)] bool p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ulong ayv(cv* p0, [MarshalAs(UnmanagedType.U2)] char p1, ulong p2);

	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int SetEndOfFile(void* p0);

	/// <summary>
	/// Win32 GetLastError. It is declared with SetLastError like the rest, so the marshaller also
	/// records the value it reads.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static uint GetLastError();

	/// <summary>
	/// Win32 SetFilePointer, which takes the low 32 bits of the distance in p1 and the optional
	/// high part through p2.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static uint SetFilePointer(void* p0, int p1, int* p2, uint p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayw(char* p0, uint p1);

	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static uint GetDriveTypeW(char* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ayx(char* p0, void* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* strpbrk(sbyte* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void ayy(EvEvent* p0, int p1, long p2, int p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.I1)]
	public unsafe extern static bool ayz(sbyte* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int aza(ClientHives* p0, cv* p1, HKEY__** p2, cv* p3);

	/// <summary>
	/// C runtime case-insensitive compare of two null-terminated byte strings. It returns a
	/// negative, zero or positive result.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int stricmp(sbyte* p0, sbyte* p1);

	/// <summary>
	/// C runtime ltoa, which writes the text of p0 in radix p2 into the buffer p1 and returns that
	/// buffer. The buffer must be large enough for the digits, sign and terminator.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* ltoa(int p0, sbyte* p1, int p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void azb(sbyte* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int azc(sbyte* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static de* azd(de* p0, long p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static de* azd(de* p0, ulong p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static da* aze(da* p0, int p1, int p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ulong aws(cw* p0, sbyte p1, ulong p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.I1)]
	public unsafe extern static bool azf(sbyte* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int _waccess(char* p0, int p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* memmove(void* p0, void* p1, ulong p2);

	/// <summary>
	/// Shell helper StrStrIA, a case-insensitive search for p1 inside p0. It returns a pointer into
	/// p0, or null when p1 is not found.
	/// </summary>
	[DllImport("shlwapi", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* StrStrIA(sbyte* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int strnicmp(sbyte* p0, sbyte* p1, ulong p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* strstr(sbyte* p0, sbyte* p1);

	/// <summary>
	/// Registry imports from advapi32 return a Win32 error code, where 0 means success, and report
	/// failure through that code rather than through the last-error value.
	/// </summary>
	[DllImport("advapi32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int RegFlushKey(HKEY__* p0);

	[DllImport("advapi32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int RegSetValueExA(HKEY__* p0, sbyte* p1, uint p2, uint p3, byte* p4, uint p5);

	/// <summary>
	/// RegQueryValueExA uses p5 as both an input and an output: on entry it holds the buffer size
	/// in bytes, and on return the size of the value data.
	/// </summary>
	[DllImport("advapi32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int RegQueryValueExA(HKEY__* p0, sbyte* p1, uint* p2, uint* p3, byte* p4, uint* p5);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* azg(cw* p0, uint p1, uint p2);

	[DllImport("advapi32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int RegOpenKeyExA(HKEY__* p0, sbyte* p1, uint p2, uint p3, HKEY__** p4);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void azh(ClientHives* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int azi(FileBackedList* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int azj(XMLDecoder* p0, CNMessageBase* p1, cw* p2, CvXMLContextInfo* p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int azk(EvTask* p0, ulong p1, dh* p2, void* p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static eCNMsgRet azl();

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void azm(XMLDecoder* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static XMLDecoder* azn(XMLDecoder* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int azo(CVPlatformInfo* p0, sbyte* p1, sbyte* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.I1)]
	public unsafe extern static bool azp(SchedularInterfaceNet* p0, long p1, cvTaskOptions p2, sbyte* p3, ulong p4);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int azq(EvTask* p0, ulong p1, bool* p2, void* p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static EvRstTask* azr(EvRstTask* p0, ulong p1, int p2, void* p3, [MarshalAs(UnmanagedType.I1)] bool p4, int p5);

	/// <summary>
	/// C runtime stream reading: fgets reads up to p1 - 1 bytes or through a newline, and feof
	/// reports whether the end of the stream was reached.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* fgets(sbyte* p0, int p1, _iobuf* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int feof(_iobuf* p0);

	/// <summary>
	/// C runtime fopen, which returns null when the file cannot be opened. A non-null stream must
	/// later be passed to fclose.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static _iobuf* fopen(sbyte* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void azt(FileBackedList* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static uint azu(CVPI_FileSystemAgent* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* azv(CVPI_PlatformBase* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* azw(CVPI_PlatformBase* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* azx(CVPI_PlatformBase* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void azy(CVPI_FileSystemAgent* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CVPI_FileSystemAgent* azz(CVPI_FileSystemAgent* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void baa(CVPI_PlatformBase* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CVPI_PlatformBase* bab(CVPI_PlatformBase* p0);

	/// <summary>
	/// Win32 ExpandEnvironmentStringsA, which returns the buffer size it needs in characters. When
	/// that is larger than p2, the text was not fully written.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static uint ExpandEnvironmentStringsA(sbyte* p0, sbyte* p1, uint p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int bac(CVPlatformInfo* p0, sbyte* p1, sbyte* p2, sbyte* p3, int* p4);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ClientHives* bad(ClientHives* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int bae(FileBackedList* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static FileBackedList* baf(FileBackedList* p0, int p1, int p2, int p3, int p4);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CQiError* bag(CQiError* p0, cw* p1, _SECURITY_ATTRIBUTES* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static EvEvent* bah(EvEvent* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static COptHdrFactory* bai(COptHdrFactory* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CShareMonitor* baj(CShareMonitor* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* strdup(sbyte* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.I1)]
	public unsafe extern static bool bak(SchedularInterfaceNet* p0, long p1, cvTaskOptions p2, bool* p3, int p4);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void bal([MarshalAs(UnmanagedType.I1)] bool p0);

	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static HINSTANCE__* GetModuleHandleA(sbyte* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CQiError* bam(CQiError* p0, sbyte* p1, cv* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.I1)]
	public unsafe extern static bool ban(CQiError* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CQiError* bao(CQiError* p0, char* p1, cw* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bap(EvEvent* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void baq(COptHdrFactory* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bar(CShareMonitor* p0);

	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* LocalFree(void* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bas(long p0, _FILETIME* p1, uint p2);

	/// <summary>
	/// C runtime toupper, which LessIgnoreCase uses to compare two characters without regard to
	/// case.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int toupper(int p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bat(EvDebug* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static EvDebug* bau(EvDebug* p0, EvDebugFileInstance* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bav(CvBitSet* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void baw(CNMessageBase* p0, [MarshalAs(UnmanagedType.I1)] bool p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CvEntities.ProcessingInstructionInfo* bax(CvEntities.ProcessingInstructionInfo* p0, CvEntities.ProcessingInstructionInfo* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bav(CvBitSet* p0, uint p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CvEntities.ProcessingInstructionInfo* bay(CvEntities.ProcessingInstructionInfo* p0, CvEntities.ProcessingInstructionInfo* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void baz(CvBitSet* p0, uint p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CvEntities.ProcessingInstructionInfo* bax(CvEntities.ProcessingInstructionInfo* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bba(CvBitSet* p0, uint p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void awb(CNMessageBase* p0, int p1, [MarshalAs(UnmanagedType.I1)] bool p2, [MarshalAs(UnmanagedType.I1)] bool p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* bgb(sbyte* p0, int p1);

	/// <summary>
	/// Exception helpers from the Visual C++ runtime, declared for throwing and filtering native
	/// C++ exceptions.
	/// </summary>
	[DllImport("vcruntime140", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("vcruntime140", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("vcruntime140", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int __CxxQueryExceptionSize();

	[DllImport("vcruntime140", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __CxxDetectRethrow(void* p0);

	[DllImport("vcruntime140", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("vcruntime140", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	/// <summary>
	/// C runtime malloc and free, at this line and further down. Memory from malloc must be
	/// released with free and not with Marshal.FreeHGlobal.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* malloc(ulong p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* strncpy(sbyte* p0, sbyte* p1, ulong p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* bbb();

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int bbc(CVPI_PlatformBase* p0, sbyte* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bbd(CVPlatformInfo* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CVPlatformInfo* bbe(CVPlatformInfo* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int bbf(CVPlatformInfo* p0, sbyte* p1);

	/// <summary>
	/// The escaped name lets the native allocation operator be declared under a C# keyword. It
	/// takes the size in bytes.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* @new(ulong p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static long _time64(long* p0);

	/// <summary>
	/// C runtime _vsnprintf, which formats into p0 using p2 and the argument list p3. It writes at
	/// most p1 bytes.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int _vsnprintf(sbyte* p0, ulong p1, sbyte* p2, sbyte* p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* bgc(sbyte* p0, int p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void free(void* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bbg(void* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int _purecall();

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bbh(CQiError* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CQiError* bbi(CQiError* p0, cw* p1, cw* p2, uint p3);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* bbj(cw* p0, cv* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static dc* bbk(dc* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cv* awv(cv* p0, char* p1, dc* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static db* bbl(db* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* awh(cw* p0, sbyte* p1, db* p2);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cv* awv(cv* p0, cv* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static cw* awh(cw* p0, cw* p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bbm(dc* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bbn(cv* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bbo(db* p0);

	/// <summary>
	/// Native one-argument delete. The managed delete(void*, void*) defined further down is a
	/// separate overload with two parameters.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void delete(void* p0);

	/// <summary>
	/// DeallocateStrings and DeallocateTreeNodes call this with a pointer and a byte size they
	/// compute from an element count.
	/// </summary>
	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bbp(void* p0, ulong p1);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void bbq(cw* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* bbr(cw* p0);

	/// <summary>
	/// Win32 handle closers: CloseHandle for kernel handles and FindClose for search handles, which
	/// cannot be swapped for each other.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int CloseHandle(void* p0);

	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int FindClose(void* p0);

	[DllImport("msvcrt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int fclose(_iobuf* p0);

	/// <summary>
	/// Win32 DeleteCriticalSection, which releases the resources of a critical section that no
	/// thread still owns.
	/// </summary>
	[DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool IsSafeForManagedCode()
	{
		int num;
		// uint.MaxValue means no reason has been recorded. With nothing recorded, the method
		// returns true at once.
		if (__native_dllmain_reason == uint.MaxValue)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		if ((byte)num == 0)
		{
			return true;
		}
		int num2;
		// A recorded __native_vcclrit_reason, meaning any value other than uint.MaxValue, also
		// makes the method return true.
		if (__native_vcclrit_reason == uint.MaxValue)
		{
			num2 = 0;
		}
		else
		{
			num2 = 1;
		}
		if ((byte)num2 != 0)
		{
			return true;
		}
		int num3;
		// Reached only with a recorded dllmain reason and no vcclrit reason. For example, reason 1
		// gives num3 = 0 and the result is false, while reason 2 gives num3 = 1 and the result is
		// true.
		if ((byte)((__native_dllmain_reason == 1u) ? 1 : 0) == 0 && (byte)((__native_dllmain_reason == 0u) ? 1 : 0) == 0)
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
	/// Returns 0 whatever the cookie is. The KeepAlive call boxes a constant and does not affect
	/// the result.
	/// </summary>
	internal unsafe static int NoOpCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool NeedsInitialization()
	{
		int num;
		if (amz() && !Module1.gc)
		{
			num = 1;
		}
		else if (ana() && !Module1.gf && __native_startup_state == __enative_startup_state.__uninitialized)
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
	/// This Reset method and the ones after it each write one static back to its starting value.
	/// None of them takes the module lock, so callers must sequence them with other access to these
	/// statics.
	/// </summary>
	internal static void ResetUnloadRegistered()
	{
		unloadRegistered = 0;
	}

	internal static void ResetUnloading()
	{
		isUnloading = 0;
	}

	internal static void ResetInitialized()
	{
		isInitialized = false;
	}

	internal static void ResetFirstInitState()
	{
		firstInitState = Progress.State.Uninitialized;
	}

	internal static void ResetThirdInitState()
	{
		thirdInitState = Progress.State.Uninitialized;
	}

	internal static void ResetFourthInitState()
	{
		fourthInitState = Progress.State.Uninitialized;
	}

	internal static void ResetSecondInitState()
	{
		secondInitState = Progress.State.Uninitialized;
	}

	/// <summary>
	/// The message is stored before anc runs. If anc throws, the handle already holds text that
	/// names the default-appdomain step for the failure report. self must have been set up by
	/// ConstructLanguageSupport first.
	/// </summary>
	internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* self)
	{
		SetHandleMessage((d*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		anc();
	}

	[DebuggerStepThrough]
	internal unsafe static void RegisterUnloadEvents(LanguageSupport* self)
	{
		SetHandleMessage((d*)self, "The C++ module failed to load during registration for the unload events.\n");
		avs(DomainUnload);
	}

	internal static void RunAppDomainExitCallback()
	{
		// Both DomainUnload and CleanupOnFailure call this between lowering gg and deciding
		// whether to call anu.
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback, then clears gc. The _cexit call happens only when gj was set, and after
	/// it the native startup state returns to __uninitialized. Finally gf is cleared. Clearing
	/// these flags is what allows NeedsInitialization to report true on a later check.
	/// </summary>
	internal unsafe static int ProcessExitCallback(void* cookie)
	{
		_exit_callback();
		Module1.gc = false;
		if (Module1.gj)
		{
			_cexit();
			// Resetting the state right after _cexit keeps it from showing initialized once the C
			// runtime has shut down.
			__native_startup_state = __enative_startup_state.__uninitialized;
			Module1.gj = false;
		}
		Module1.gf = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		// Both conditions must hold. The Exchange returns the old value, so only the first call
		// that finds isUnloading at 0 goes on, and any repeat unload event is ignored.
		if (Module1.unloadRegistered != 0 && Interlocked.Exchange(ref Module1.isUnloading, 1) == 0)
		{
			// Whether gg hit zero is captured before the callback runs. For example, gg at 2 drops
			// to 1 and only the callback runs, while gg at 1 drops to 0 and anu runs after the
			// callback.
			bool flag = Interlocked.Decrement(ref Module1.gg) == 0;
			RunAppDomainExitCallback();
			if (flag)
			{
				anu();
			}
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void CleanupOnFailure(LanguageSupport* self, Exception innerException)
	{
		try
		{
			bool num = Interlocked.Decrement(ref Module1.gg) == 0;
			RunAppDomainExitCallback();
			if (num)
			{
				anu();
			}
		}
		catch (Exception ex)
		{
			// Any exception raised during cleanup is passed on together with the original one, so
			// neither is lost. The general catch below handles thrown objects that are not
			// Exception types.
			avr(innerException, ex);
		}
		catch
		{
			avr(innerException, null);
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void InitializeModule(LanguageSupport* self)
	{
		bool flag = false;
		// PrepareConstrainedRegions marks the following try so the runtime prepares its catch and
		// finally blocks in advance. They can then run even under resource pressure.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleMessage((d*)self, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// The increment and the flag are set inside a finally block. A thread abort cannot
				// run between them there, so flag is true exactly when gg was raised.
				Interlocked.Increment(ref Module1.gg);
				flag = true;
			}
			// Any later SetHandleMessage call made while anr runs replaces the generic text set
			// above. The failure report then names the last step that set a message.
			anr(self);
		}
		catch (Exception ex)
		{
			// Checking flag keeps gg balanced. If the failure happened before the increment,
			// calling CleanupOnFailure would lower a count this call never raised.
			if (flag)
			{
				CleanupOnFailure(self, ex);
			}
			avp(GetHandleMessage((d*)self), ex);
		}
		catch
		{
			if (flag)
			{
				CleanupOnFailure(self, null);
			}
			avp(GetHandleMessage((d*)self), null);
		}
	}

	/// <summary>
	/// Gives the LanguageSupport block its message handle by writing a GCHandle into its first
	/// pointer-sized slot. It returns the same pointer it was given.
	/// </summary>
	internal unsafe static LanguageSupport* ConstructLanguageSupport(LanguageSupport* self)
	{
		AllocHandle((d*)self);
		return self;
	}

	/// <summary>
	/// Frees the handle created by ConstructLanguageSupport. After this, the message methods must
	/// not be called on self.
	/// </summary>
	internal unsafe static void DestructLanguageSupport(LanguageSupport* self)
	{
		FreeHandle((d*)self);
	}

	[DebuggerStepThrough]
	internal unsafe static d* AllocHandle(d* self)
	{
		GCHandle value = GCHandle.Alloc(null);
		*(IntPtr*)self = (nint)value;
		return self;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(d* self)
	{
		// Rebuilds the GCHandle from the stored slot value and frees it. The slot is then zeroed
		// so it no longer holds the freed handle's value.
		IntPtr value = *(IntPtr*)self;
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Free();
		*(IntPtr*)self = (IntPtr)0L;
	}

	[DebuggerStepThrough]
	internal unsafe static d* SetHandleMessage(d* self, string message)
	{
		// Replaces the handle's target with message. A normal handle keeps the string reachable
		// for the collector until the target changes or the handle is freed. Returning self lets a
		// call be chained.
		IntPtr value = *(IntPtr*)self;
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = message;
		return self;
	}

	/// <summary>
	/// Returns the last string stored by SetHandleMessage, or null if no message was stored since
	/// AllocHandle.
	/// </summary>
	internal unsafe static string GetHandleMessage(d* self)
	{
		IntPtr value = *(IntPtr*)self;
		GCHandle gCHandle = (GCHandle)value;
		return (string)gCHandle.Target;
	}

	[DebuggerStepThrough]
	internal unsafe static ValueType GetLockHandle()
	{
		if (Module1.lockHandle != null)
		{
			IntPtr value = new IntPtr(Module1.lockHandle);
			return (ValueType)GCHandle.FromIntPtr(value);
		}
		return null;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool IsLockCreated()
	{
		int num;
		if (aoi() == null)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		return (byte)num != 0;
	}

	[DebuggerStepThrough]
	internal unsafe static void AddLockRef()
	{
		if (!IsLockCreated())
		{
			object obj = new object();
			Module1.lockHandle = null;
			aoh(obj);
			Module1.lockRefCount = 0;
		}
		Module1.lockRefCount++;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool EnterLock()
	{
		// Enters the monitor of the object returned by aoi(). It returns false without blocking
		// when no lock exists, so a caller should call ExitLock only after EnterLock returned
		// true.
		bool result = false;
		if (IsLockCreated())
		{
			Monitor.Enter(aoi());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool ExitLock()
	{
		// Leaves the monitor entered by EnterLock. Monitor.Exit throws
		// SynchronizationLockException if the current thread does not own that monitor.
		bool result = false;
		if (IsLockCreated())
		{
			Monitor.Exit(aoi());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool AcquireLockRef()
	{
		AddLockRef();
		return IsLockCreated();
	}

	[DebuggerStepThrough]
	internal static void ReleaseLockRef()
	{
		Module1.lockRefCount--;
		if (Module1.lockRefCount == 0)
		{
			aoj();
		}
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (AcquireLockRef() == flag)
		{
			// AllocHGlobal throws OutOfMemoryException rather than returning zero, so the pointer
			// passed to _encode_pointer is a real allocation.
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			Module1.gr = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			Module1.gs = Module1.gr;
			Module1.gq = 32uL;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		if (AcquireLockRef() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)(void*)functionPointer;
	}

	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool LessIgnoreCase(sbyte c1, sbyte c2)
	{
		return toupper(c1) < toupper(c2);
	}

	internal unsafe static void DestroyPerformanceObjectsFactory(FsRestorePerformanceObjectsFactory* self)
	{
		aqb((FsRestoreObjectsFactory*)self);
	}

	[return: MarshalAs(UnmanagedType.I1)]
	internal unsafe static bool IsFactorySupported(FsRestoreObjectsFactory* self)
	{
		return true;
	}

	/// <summary>
	/// Has no body, so releasing a factory through this method leaves all state as it was.
	/// </summary>
	internal unsafe static void ReleaseFactory(FsRestoreObjectsFactory* self)
	{
	}

	/// <summary>
	/// Returns 0 only when CheckClientOS and arq both return 0. The &amp;&amp; stops early, so arq
	/// is not called for an id that CheckClientOS rejects. For example, id 9 goes on to arq, while
	/// id 4 gives 1 without calling it.
	/// </summary>
	internal unsafe static int CheckClient(FsRestoreNTObjectsFactory* self, int h_clientOSId, ulong h_platform_flags)
	{
		if (CheckClientOS(self, h_clientOSId) == 0 && arq(self, h_clientOSId, h_platform_flags) == 0)
		{
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Returns 0 for each client id listed in the cases below and 1 for any other value. For
	/// example, 2 and 213 give 0, while 0, 1 and 214 give 1.
	/// </summary>
	internal unsafe static int CheckClientOS(FsRestoreNTObjectsFactory* self, int clientOSId)
	{
		switch (clientOSId)
		{
		case 2:
		case 3:
		case 8:
		case 9:
		case 10:
		case 11:
		case 12:
		case 13:
		case 21:
		case 24:
		case 27:
		case 31:
		case 32:
		case 34:
		case 35:
		case 37:
		case 39:
		case 41:
		case 46:
		case 48:
		case 62:
		case 63:
		case 64:
		case 65:
		case 66:
		case 67:
		case 93:
		case 94:
		case 99:
		case 200:
		case 208:
		case 209:
		case 210:
		case 211:
		case 212:
		case 213:
			return 0;
		default:
			return 1;
		}
	}

	[return: MarshalAs(UnmanagedType.I1)]
	internal unsafe static bool HasFirstPortableFlag(FsRestoreNTObjectsFactory* self, uint h_portable_flags)
	{
		return ((byte)h_portable_flags & 1) != 0;
	}

	[return: MarshalAs(UnmanagedType.I1)]
	internal unsafe static bool HasFourthPortableFlag(FsRestoreNTObjectsFactory* self, uint h_portable_flags)
	{
		return (h_portable_flags >> 3 & 1) != 0;
	}

	/// <summary>
	/// Returns 1 for every object passed in.
	/// </summary>
	internal unsafe static int GetDefaultStatus(FsRestoreNTObject* self)
	{
		return 1;
	}

	/// <summary>
	/// Ignores the buffer and its length and returns 0. The stream variant below behaves the same
	/// way.
	/// </summary>
	internal unsafe static int ProcessData(FsRestoreNTObject* self, void* data, int len)
	{
		return 0;
	}

	internal unsafe static int ProcessStreamData(FsRestoreNTObject* self, void* data, int len)
	{
		return 0;
	}

	/// <summary>
	/// Has no body, so releasing an object through this method frees nothing.
	/// </summary>
	internal unsafe static void ReleaseObject(FsRestoreNTObject* self)
	{
	}

	/// <summary>
	/// This destroy method and the ones like it below cast the object to FsRestoreNTObject and hand
	/// it to ary. That routine's handling then applies to every derived type routed through it.
	/// </summary>
	internal unsafe static void DestroyFile(FsRestoreFile* self)
	{
		ary((FsRestoreNTObject*)self);
	}

	internal unsafe static void DestroyNonNTFile(FsRestoreNonNTFile* self)
	{
		ary((FsRestoreNTObject*)self);
	}

	/// <summary>
	/// Forwards to ast on the object seen as an FsRestoreFile. NonNTFileSecondary forwards the same
	/// way to asu.
	/// </summary>
	internal unsafe static int NonNTFilePrimary(FsRestoreNonNTFile* self)
	{
		return ast((FsRestoreFile*)self);
	}

	internal unsafe static int NonNTFileSecondary(FsRestoreNonNTFile* self)
	{
		return asu((FsRestoreFile*)self);
	}

	internal unsafe static void DestroyNetWareFile(FsRestoreNetWareFile* self)
	{
		ary((FsRestoreNTObject*)self);
	}

	/// <summary>
	/// NetWare files reuse the same two FsRestoreFile routines, ast and asu, as the non-NT file
	/// type.
	/// </summary>
	internal unsafe static int NetWareFilePrimary(FsRestoreNetWareFile* self)
	{
		return ast((FsRestoreFile*)self);
	}

	internal unsafe static int NetWareFileSecondary(FsRestoreNetWareFile* self)
	{
		return asu((FsRestoreFile*)self);
	}

	/// <summary>
	/// Unlike ProcessData, which returns 0, this ignores the data and returns 1.
	/// </summary>
	internal unsafe static int NetWareFileProcessData(FsRestoreNetWareFile* self, void* data, int len)
	{
		return 1;
	}

	internal unsafe static void DestroyDirectory(FsRestoreDirectory* self)
	{
		ary((FsRestoreNTObject*)self);
	}

	internal unsafe static void DestroyNTDirectory(FsRestoreNTDirectory* self)
	{
		ary((FsRestoreNTObject*)self);
	}

	/// <summary>
	/// Runs atj on the directory seen as an FsRestoreDirectory, then returns 1 whatever atj did.
	/// </summary>
	internal unsafe static int NTDirectoryProcess(FsRestoreNTDirectory* self)
	{
		atj((FsRestoreDirectory*)self);
		return 1;
	}

	internal unsafe static void DestroyRegistry(FsRestoreRegistry* self)
	{
		ary((FsRestoreNTObject*)self);
	}

	/// <summary>
	/// Hands the container, cast to stlp_std.priv.dj, to auj for destruction.
	/// </summary>
	internal unsafe static void DestroyContainer(dh* self)
	{
		auj((stlp_std.priv.dj*)self);
	}

	/// <summary>
	/// Frees storage for __n strings by passing __n * 48 bytes to bbp. For example, 3 strings give
	/// 144 bytes. A null pointer frees nothing.
	/// </summary>
	internal unsafe static void DeallocateStrings(dg* self, cw* __p, ulong __n)
	{
		if (__p != null)
		{
			bbp(__p, __n * 48);
		}
	}

	/// <summary>
	/// Builds a string at __p from __val through awh. A null destination returns without building
	/// anything. If awh throws, flag stays false and the finally block calls the two-argument
	/// delete with the same address twice before the exception moves on.
	/// </summary>
	internal unsafe static void ConstructString(cw* __p, cw* __val)
	{
		cw* ptr = __p;
		bool flag = false;
		try
		{
			if (__p == null)
			{
				flag = true;
				return;
			}
			awh(__p, __val);
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, __p);
			}
		}
	}

	/// <summary>
	/// Frees storage for __n tree nodes by passing __n * 128 bytes to bbp. For example, 2 nodes
	/// give 256 bytes. A null pointer frees nothing.
	/// </summary>
	internal unsafe static void DeallocateTreeNodes(dt* self, stlp_std.priv.dw* __p, ulong __n)
	{
		if (__p != null)
		{
			bbp(__p, __n * 128);
		}
	}

	/// <summary>
	/// Follows the same pattern as ConstructString: null is skipped, awh copies __val into __p, and
	/// the two-argument delete runs only if awh throws.
	/// </summary>
	internal unsafe static void CopyConstructString(cw* __p, cw* __val)
	{
		cw* ptr = __p;
		bool flag = false;
		try
		{
			if (__p == null)
			{
				flag = true;
				return;
			}
			awh(__p, __val);
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, __p);
			}
		}
	}

	/// <summary>
	/// Called from the failure paths of the string construction helpers with the destination
	/// address passed twice. Its body is empty, so nothing is freed there.
	/// </summary>
	internal unsafe static void delete(void* ptr, void* place)
	{
	}

	/// <summary>
	/// Forwards to bgb with the same string and character, and returns its pointer unchanged.
	/// </summary>
	internal unsafe static sbyte* strrchr(sbyte* _Str, int _Ch)
	{
		return bgb(_Str, _Ch);
	}

	/// <summary>
	/// Returns 0 when cchDest is between 1 and cchMax inclusive, and the fixed negative code
	/// otherwise. For example, cchDest 0 or cchDest 10 with cchMax 5 gives the code, while 5 with
	/// cchMax 5 gives 0. pszDest is not read.
	/// </summary>
	internal unsafe static int ValidateDestBuffer(sbyte* pszDest, ulong cchDest, ulong cchMax)
	{
		int result = 0;
		if (cchDest == 0uL || cchDest > cchMax)
		{
			result = -2147024809;
		}
		return result;
	}

	/// <summary>
	/// Forwards to bgc with the same string and character, and returns its pointer unchanged.
	/// </summary>
	internal unsafe static sbyte* strchr(sbyte* _Str, int _Ch)
	{
		return bgc(_Str, _Ch);
	}

	/// <summary>
	/// Passes the address of avo to _atexit_m as a managed function pointer.
	/// </summary>
	internal unsafe static void RegisterExitHandler()
	{
		_atexit_m((delegate*<void>)&avo);
	}
}
