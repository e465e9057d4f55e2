// The native half of the file-system restore task module (067): its native types and entry points, declared from the call sites; no bodies.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace b { }
/// <summary>
/// NativeCppClassAttribute marks each of these structs as an unmanaged type, and Sequential layout
/// keeps any fields in declaration order; because every body here is empty, managed code can name
/// the type and hold pointers to it but cannot read or write any member through it.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _EXCEPTION_POINTERS { }
/// <summary>
/// _FILETIME, _LARGE_INTEGER, _OVERLAPPED, _SECURITY_ATTRIBUTES, _WIN32_FIND_DATAW, HKEY__ and
/// HINSTANCE__ bear Windows API type names, but with no fields declared a C# sizeof or managed copy
/// does not give the Windows size, so values of these must stay behind pointers to native memory.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _FILETIME { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _iobuf { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _LARGE_INTEGER { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _OVERLAPPED { }
/// <summary>
/// A Windows critical section must keep one address for its whole life, so this type can only be
/// used through a pointer into native memory, never as a managed copy.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _RTL_CRITICAL_SECTION { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _s__ThrowInfo { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _SECURITY_ATTRIBUTES { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _WIN32_FIND_DATAW { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct auto_reg_key { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ClExceptError { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ClientHives { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CNMessageBase { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct COptHdrFactory { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CQiError { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CShareMonitor { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct cu { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct cv { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CvBitSet { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVPI_FileSystemAgent { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVPI_PlatformBase { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVPlatformInfo { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct cvTaskOptions { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CvXMLContextInfo { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct cw { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct d { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct da { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct db { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct dc { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct dd { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct de { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct dg { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct dh { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct dr { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct dt { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct du { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct eCNMsgRet { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct EvDebug { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct EvDebugFileInstance { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct EvEvent { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct EvRstTask { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct EvTask { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FileBackedList { }
/// <summary>
/// The FsRestore types appear as pointer arguments of the extern methods in Module1:
/// FsRestoreDirectory for atj, FsRestoreFile for ast and asu, FsRestoreNTObject for ary,
/// FsRestoreNTObjectsFactory for arq and FsRestoreObjectsFactory for aqb.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreDirectory { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreFile { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreNetWareFile { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreNonNTFile { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreNTDirectory { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreNTObject { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreNTObjectsFactory { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreObjectsFactory { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestorePerformanceObjectsFactory { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreRegistry { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct HINSTANCE__ { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct HKEY__ { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ios_base { }
/// <summary>
/// LanguageSupport is passed by pointer to anr; with no members declared, the managed side only
/// hands the address on.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct LanguageSupport { }
/// <summary>
/// __uninitialized is the only member, with value 0, which is also the default of a static field of
/// this type, so __native_startup_state starts as __uninitialized before any assignment.
/// </summary>
internal enum __enative_startup_state { __uninitialized, }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct Progress
{
    /// <summary>
    /// Progress.State likewise declares only Uninitialized, value 0.
    /// </summary>
    internal enum State { Uninitialized, }
}
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SchedularInterfaceNet { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ThisModule { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct XMLDecoder { }
namespace CvEntities
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ProcessingInstructionInfo { }
}
namespace std
{
    /// <summary>
    /// The namespaces keep native names apart: std.exception, stlp_std.cw and the stlp_std.priv
    /// types are distinct from any global type of the same name, so stlp_std.cw and the global cw
    /// are two separate types.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct exception { }
}
namespace stlp_std
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cw { }
}
namespace stlp_std.priv
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _Rb_tree_node_base { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct dj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct dw { }
}
unsafe partial class Module1
{
    /// <summary>
    /// MethodImplOptions.Unmanaged marks the body as native code, extern gives it no managed body,
    /// and SuppressUnmanagedCodeSecurity drops the runtime's permission check on each call, so each
    /// of these methods runs native code directly when called.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void _app_exit_callback();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void _atexit_m(delegate*<void> p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void _exit_callback();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool amz();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool ana();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void anc();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void anr(LanguageSupport* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void anu();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void aoh(object p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern object aoi();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void aoj();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void aqb(FsRestoreObjectsFactory* p0);
    /// <summary>
    /// p2 is a ulong, so a caller holding a long or a negative value must convert it explicitly.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int arq(FsRestoreNTObjectsFactory* p0, int p1, ulong p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ary(FsRestoreNTObject* p0);
    /// <summary>
    /// ast and asu have the same signature, an int over FsRestoreFile*, so a call to the wrong one
    /// compiles without complaint.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int ast(FsRestoreFile* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int asu(FsRestoreFile* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void atj(FsRestoreDirectory* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void auj(stlp_std.priv.dj* p0);
    internal static bool gc;
    internal static bool gf;
    internal static int gg;
    internal static bool gj;
    internal static ulong gq;
    internal static delegate*<void>* gr;
    internal static delegate*<void>* gs;
    /// <summary>
    /// __native_dllmain_reason and __native_vcclrit_reason are uint statics that start at 0 until
    /// something assigns them.
    /// </summary>
    internal static uint __native_dllmain_reason;
    internal static __enative_startup_state __native_startup_state;
    internal static uint __native_vcclrit_reason;
    /// <summary>
    /// The order of static fields and extern methods in this class has no effect on either, so avo
    /// may sit after the fields.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avo();
}
