// The native half of the SelreTix module (its C++ classes and entry points), declared from the call sites; no bodies.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

/// <summary>
/// ArgumentInfo is a native C++ class seen here only as an opaque type. It has no fields, so
/// managed code handles it only through ArgumentInfo pointers, which is how the
/// EvMessageContainerManaged entry points receive it.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ArgumentInfo { }
/// <summary>
/// ControlFlags declares no members, but like any enum it can hold any int value through a cast.
/// That is how the result of getRegistrationType and the ControlFlags argument of init are carried.
/// </summary>
public enum ControlFlags {  }
/// <summary>
/// CVBkpJobClient has no managed fields, so its instance entry points can only be reached through a
/// pointer, for example p-&gt;setFilesToXfer(n) inside an unsafe context.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVBkpJobClient
{
    /// <summary>
    /// MethodImplOptions.Unmanaged marks each entry below as implemented in native code.
    /// SuppressUnmanagedCodeSecurity drops the security stack walk that would otherwise run on
    /// every call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void addFilesXferred(long p0);
    /// <summary>
    /// complete takes two enum types that declare no members here, plus CVPendingCause, so callers
    /// pass cast integers such as (CVJobStatus)n.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool complete(CVJobStatus p0, CVJobStatusFor p1, int p2, CVPendingCause p3);
    /// <summary>
    /// New and Delete are static and work through pointers, because the object lives in native
    /// memory that the garbage collector neither tracks nor moves.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void Delete(CVBkpJobClient* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern CVBkpJobClient* New();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void remove();
    /// <summary>
    /// setFilesToXfer and addFilesXferred take 64-bit longs, so counts above int.MaxValue pass
    /// without being cut short.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void setFilesToXfer(long p0);
}
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVJobClient
{
    /// <summary>
    /// The two sbyte* arguments carry 8-bit character data. A managed string must first be
    /// converted to a byte buffer, and that buffer must stay fixed or allocated until the call
    /// returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool initialize(sbyte* p0, long p1, CVS_PLATFORMTYPE p2, sbyte* p3);
    /// <summary>
    /// setPendingCause takes plain ints here, not the CVPendingCause enum that
    /// CVBkpJobClient.complete takes.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool setPendingCause(int p0, int p1, bool p2);
}
/// <summary>
/// CVJobCtrlClient's New takes the nested verboselevel enum, and Delete frees through the pointer
/// as in CVBkpJobClient.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVJobCtrlClient
{
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool checkQuitFlag();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void Delete(CVJobCtrlClient* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void done();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void finishedWork(int p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool finishedWorkWithoutExit(int p0);
    /// <summary>
    /// getJMControlOperation and getVerboseLevel return enums declared on
    /// SelreTix.CVJobClientManaged, while New and setVerboseLevel take the nested
    /// CVJobCtrlClient.verboselevel. So a level read with getVerboseLevel must be cast before it
    /// goes back into setVerboseLevel.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern SelreTix.CVJobClientManaged.CVJobCntlOp getJMControlOperation();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern ControlFlags getRegistrationType();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern SelreTix.CVJobClientManaged.verboselevel getVerboseLevel();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool ignoreQuitFlag();
    /// <summary>
    /// init takes a long, an sbyte* string, a ControlFlags, a platform type and two more sbyte*
    /// strings. Every one of the three buffers must stay valid for the whole call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool init(long p0, sbyte* p1, ControlFlags p2, CVS_PLATFORMTYPE p3, sbyte* p4, sbyte* p5);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool isSingleThreaded();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern CVJobCtrlClient* New(CVJobCtrlClient.verboselevel p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void setVerboseLevel(CVJobCtrlClient.verboselevel p0);
    /// <summary>
    /// errors is the only named value and equals 0; any other level can still be passed by casting
    /// an int, e.g. (CVJobCtrlClient.verboselevel)2.
    /// </summary>
    internal enum verboselevel { errors, }
}
/// <summary>
/// CVJobCtrlGUIAPI is created and freed through its static New and Delete. Most of its instance
/// calls return bool and take a single long.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVJobCtrlGUIAPI
{
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void add(long p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool changePriority(int p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool commit(long p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void Delete(CVJobCtrlGUIAPI* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool done();
    /// <summary>
    /// init is the only member here that takes character data, as a single sbyte* buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool init(sbyte* p0);
    /// <summary>
    /// interrupt, kill, stop, wakeup, commit and add each take one long, while changePriority takes
    /// an int.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool interrupt(long p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool kill(long p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern CVJobCtrlGUIAPI* New();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool stop(long p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool terminateAllAndWait();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern bool wakeup(long p0);
}
/// <summary>
/// These four enums declare no members; callers produce their values by casting integers, e.g.
/// (CVS_PLATFORMTYPE)n.
/// </summary>
internal enum CVJobStatus {  }
internal enum CVJobStatusFor {  }
internal enum CVPendingCause {  }
internal enum CVS_PLATFORMTYPE {  }
/// <summary>
/// EvAlertEx is opaque in the same way as ArgumentInfo. Every EvAlertManaged entry point takes an
/// EvAlertEx pointer as its first argument, except GetSRMHistoryId.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct EvAlertEx { }
/// <summary>
/// EvEvent's instance entry points push single parameters of many widths. The compiler picks the
/// overload at compile time from the static type of the argument.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct EvEvent
{
    /// <summary>
    /// putLongParam (int) and putULongParam (uint) have names of their own, so a caller picks one
    /// of these variants by name rather than through overload resolution.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putLongParam(int p0);
    /// <summary>
    /// byte and sbyte overloads sit beside the int one. An int literal such as 5 binds to
    /// putParam(int), so reaching the byte overload needs a value typed as byte, e.g.
    /// putParam((byte)5).
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putParam(byte p0);
    /// <summary>
    /// char* points to 16-bit C# chars and sbyte* to 8-bit bytes. A pointer into a managed string
    /// or array must come from a fixed statement that covers the whole call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putParam(char* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putParam(int p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putParam(long p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putParam(sbyte p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putParam(sbyte* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putParam(short p0);
    /// <summary>
    /// The uint, ulong and ushort overloads are reached only with values of those types or with
    /// suffixed literals: 5u binds to uint and 5UL to ulong.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putParam(uint p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putParam(ulong p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putParam(ushort p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal extern void putULongParam(uint p0);
}
/// <summary>
/// EvMessageContainer is declared public, and the critical, info, major and minor calls of
/// EvEventManaged take a pointer to it in one of their overloads.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
public unsafe struct EvMessageContainer { }
/// <summary>
/// Module1 gathers static entry points that take a NativePasswordState pointer as their first
/// argument, or return one.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct Module1
{
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern NativePasswordState* @new(int p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern NativePasswordState* dd(NativePasswordState* p0, bool p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void de(NativePasswordState* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void delete(NativePasswordState* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int df(NativePasswordState* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int dg(NativePasswordState* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int dh(NativePasswordState* p0, sbyte* p1, sbyte* p2, int p3, sbyte* p4);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int dk(NativePasswordState* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int dl(NativePasswordState* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int dm(NativePasswordState* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern ulong dn(NativePasswordState* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern ulong dp(NativePasswordState* p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern uint dq(NativePasswordState* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int dr(NativePasswordState* p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern uint dv(NativePasswordState* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int dw(NativePasswordState* p0, uint p1);
}
/// <summary>
/// PELVEVEL_PRODUCT_TYPE declares no members and is the second argument of EvEvent_setFocus, so
/// callers pass a cast int.
/// </summary>
public enum PELVEVEL_PRODUCT_TYPE {  }
namespace CVGui
{
    /// <summary>
    /// Each of these opaque CVGui types is freed through the static delete declared on the matching
    /// SelreTix wrapper class below.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    public unsafe struct AlertEvAlertEx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    public unsafe struct AlertEvAlertExList { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    public unsafe struct SyncSRMClientAdvisories { }
}
namespace SelreTix
{
unsafe partial class CvAdvisoryListManaged
{
    /// <summary>
    /// CvAdvisoryListManaged's DestroyMethod and FinalizeMethod call this with m_pAdvList only
    /// after checking it against null, so those paths never pass it a null pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void delete(CVGui.AlertEvAlertExList* p0);
}
}
namespace SelreTix
{
unsafe partial class CvAdvisoryManaged
{
    /// <summary>
    /// CvAdvisoryManaged's DestroyMethod and FinalizeMethod call this with m_pAdv, each after a
    /// null check.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void delete(CVGui.AlertEvAlertEx* p0);
}
}
namespace SelreTix
{
unsafe partial class CvSyncClientAdvisoryManaged
{
    /// <summary>
    /// CvSyncClientAdvisoryManaged's DestroyMethod and FinalizeMethod call this with m_pSyncAdv,
    /// each after a null check.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void delete(CVGui.SyncSRMClientAdvisories* p0);
}
}
namespace SelreTix
{
unsafe partial class EvAlertManaged
{
    /// <summary>
    /// Every setter and pusher here takes the alert pointer first and then its values; the names
    /// carry the __EvAlertEx suffix and are matched exactly, case included.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ClearAlert(EvAlertEx* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void delete(EvAlertEx* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int GetSRM(EvAlertEx* p0);
    /// <summary>
    /// Takes no alert pointer and returns an sbyte*. new string(ptr) turns it into text by reading
    /// bytes up to the first zero byte.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* GetSRMHistoryId(int p0);
    /// <summary>
    /// The three push__EvAlertEx overloads differ only in their second argument. An int variable or
    /// literal binds to the int one, and a uint to the uint one; the sbyte* one needs a byte
    /// buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvAlertEx(EvAlertEx* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvAlertEx(EvAlertEx* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvAlertEx(EvAlertEx* p0, uint p1);
    /// <summary>
    /// pushEventMsgString__EvAlertEx1 takes a uint even though its name mentions a string.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void pushEventMsgString__EvAlertEx1(EvAlertEx* p0, uint p1);
    /// <summary>
    /// sendAlert__EvAlertEx returns a bool and takes three ints after the alert pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool sendAlert__EvAlertEx(EvAlertEx* p0, int p1, int p2, int p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setAlertType__EvAlertEx(EvAlertEx* p0, int p1);
    /// <summary>
    /// Setters that take both an int and an sbyte* pass a number and an 8-bit buffer in one call,
    /// and the buffer must stay valid until the call returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setAppTypeId__EvAlertEx(EvAlertEx* p0, int p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setBackupLevel__EvAlertEx(EvAlertEx* p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setBackupSetId__EvAlertEx(EvAlertEx* p0, int p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setClientGroupId__EvAlertEx(EvAlertEx* p0, int p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setClientId__EvAlertEx(EvAlertEx* p0, int p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setCommcellID__EvAlertEx(EvAlertEx* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setCondition__EvAlertEx(EvAlertEx* p0, int p1);
    /// <summary>
    /// setCopyId takes a uint and setCopyIdStr an sbyte* buffer; setVtPolicyId and setVtPolicyIdStr
    /// further down pair an int with an sbyte* in the same way.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setCopyId__EvAlertEx(EvAlertEx* p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setCopyIdStr__EvAlertEx(EvAlertEx* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setInstanceId__EvAlertEx(EvAlertEx* p0, int p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setJobId__EvAlertEx(EvAlertEx* p0, long p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setMediaAgentId__EvAlertEx(EvAlertEx* p0, int p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setSRMforSendAlertId__EvAlertEx(EvAlertEx* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setSRMforSendAlertURL__EvAlertEx(EvAlertEx* p0, sbyte* p1);
    /// <summary>
    /// SetSRMReportHistId__EvAlertEx starts with a capital S, unlike its neighbours; C# names are
    /// case-sensitive, so calls must spell it exactly this way.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void SetSRMReportHistId__EvAlertEx(EvAlertEx* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setStorPolicyId__EvAlertEx(EvAlertEx* p0, int p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setsubclientId__EvAlertEx(EvAlertEx* p0, int p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setTaskId__EvAlertEx(EvAlertEx* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setVtPolicyId__EvAlertEx(EvAlertEx* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setVtPolicyIdStr__EvAlertEx(EvAlertEx* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void setWhoId__EvAlertEx(EvAlertEx* p0, int p1);
}
}
namespace SelreTix
{
unsafe partial class EvEventManaged
{
    /// <summary>
    /// Each entry here takes the EvEvent pointer first, except EvEvent_setFocus and
    /// EvEvent_terminate, which take none.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void delete(EvEvent* p0);
    /// <summary>
    /// EvDebug_Debug has a four-argument form with an int between two sbyte* buffers and a
    /// three-argument form, so the argument count decides which one runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvDebug_Debug(EvEvent* p0, sbyte* p1, int p2, sbyte* p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvDebug_Debug(EvEvent* p0, sbyte* p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvDebug_Error(EvEvent* p0, sbyte* p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_closeHandles(EvEvent* p0);
    /// <summary>
    /// critical, info, major and minor each have two overloads that differ only in the second
    /// argument: an EvMessageContainer pointer or an int.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_critical(EvEvent* p0, EvMessageContainer* p1, long p2, int p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_critical(EvEvent* p0, int p1, long p2, int p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool EvEvent_deleteCurrentThreadArguments(EvEvent* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_destroy(EvEvent* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_disconnect(EvEvent* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int EvEvent_getEventClientType(EvEvent* p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern long EvEvent_getJobId(EvEvent* p0);
    /// <summary>
    /// getLocaleId takes a uint*. Passing the address of a local, as in uint id;
    /// EvEvent_getLocaleId(p, &amp;id), needs no fixed statement because locals do not move.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool EvEvent_getLocaleId(EvEvent* p0, uint* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool EvEvent_getReady(EvEvent* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_info(EvEvent* p0, EvMessageContainer* p1, long p2, int p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_info(EvEvent* p0, int p1, long p2, int p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool EvEvent_initialize(EvEvent* p0, int p1, sbyte* p2, long p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool EvEvent_isOperationCancelled(EvEvent* p0, long p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_major(EvEvent* p0, EvMessageContainer* p1, long p2, int p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_major(EvEvent* p0, int p1, long p2, int p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_minor(EvEvent* p0, EvMessageContainer* p1, long p2, int p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_minor(EvEvent* p0, int p1, long p2, int p3);
    /// <summary>
    /// EvEvent_push offers the same widths as EvEvent's putParam as static functions that take the
    /// event pointer explicitly, and the same overload rules apply.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_push(EvEvent* p0, byte p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_push(EvEvent* p0, char* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_push(EvEvent* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_push(EvEvent* p0, long p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_push(EvEvent* p0, sbyte p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_push(EvEvent* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_push(EvEvent* p0, short p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_push(EvEvent* p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_push(EvEvent* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_push(EvEvent* p0, ushort p1);
    /// <summary>
    /// pushl (int) and pushul (uint) are separately named, like putLongParam and putULongParam.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_pushl(EvEvent* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_pushul(EvEvent* p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_setDriveId(EvEvent* p0, int p1);
    /// <summary>
    /// setFocus takes no EvEvent pointer: an sbyte* buffer, a product type cast from an int, and a
    /// bool.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_setFocus(sbyte* p0, PELVEVEL_PRODUCT_TYPE p1, bool p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_setJobId(EvEvent* p0, long p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_setLibraryId(EvEvent* p0, int p1);
    /// <summary>
    /// An int variable binds to the long overload, since int converts implicitly to long but not to
    /// uint; passing a uint reaches the other overload.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_setLocaleId(EvEvent* p0, long p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_setLocaleId(EvEvent* p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_setMAClientId(EvEvent* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_setMediaId(EvEvent* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_setReady(EvEvent* p0);
    /// <summary>
    /// setupConnection takes a single bool after the event pointer and returns a bool.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool EvEvent_setupConnection(EvEvent* p0, bool p1);
    /// <summary>
    /// EvEvent_terminate takes no arguments at all.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void EvEvent_terminate();
}
}
namespace SelreTix
{
unsafe partial class EvMessageContainerManaged
{
    /// <summary>
    /// ClearContainer and delete take an EvMessageContainer pointer and every other entry here
    /// takes an ArgumentInfo pointer, so one kind of pointer cannot be passed where the other is
    /// expected without a cast.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ClearContainer(EvMessageContainer* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ClearParametersFromMessage(ArgumentInfo* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void delete(EvMessageContainer* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void DestroyWithDebugTrace__EvMessageContainer(ArgumentInfo* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void NoOfArgs__EvMessageContainer(ArgumentInfo* p0);
    /// <summary>
    /// The __l (int) and __lg (uint) variants are separately named, and the plain
    /// push__EvMessageContainer overloads below are chosen by argument type.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer__l(ArgumentInfo* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer__lg(ArgumentInfo* p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer(ArgumentInfo* p0, byte p1);
    /// <summary>
    /// The char* overload takes 16-bit chars and the sbyte* overload 8-bit bytes. Either pointer
    /// must stay fixed until the call returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer(ArgumentInfo* p0, char* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer(ArgumentInfo* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer(ArgumentInfo* p0, long p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer(ArgumentInfo* p0, sbyte p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer(ArgumentInfo* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer(ArgumentInfo* p0, short p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer(ArgumentInfo* p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer(ArgumentInfo* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void push__EvMessageContainer(ArgumentInfo* p0, ushort p1);
}
}
