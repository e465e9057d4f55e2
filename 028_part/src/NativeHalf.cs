// The native half of the document-backup module (028): its native types and entry points, declared from the call sites; no bodies.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

/// <summary>
/// These structs are opaque handles for native C++ classes, which is what NativeCppClass tells the
/// runtime. Their empty bodies give each one a managed size of one byte, and that size has nothing
/// to do with the native object's size. Use them only as pointer targets. Using sizeof, stackalloc,
/// arrays or locals of these types gives the wrong size. Pointer arithmetic has the same problem:
/// adding 1 to a CSPField* moves one byte, not one native object.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _bstr_t { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _iobuf { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CBackupBase { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CFailedItemsStore { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CFailedItemsWriter { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CFileBackup { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct DirectDipBackupHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct OfflineBackupHelperHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CRaw_ScopeRole_t { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CreateArgs_t { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CSpDocDBQueries { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CSPField { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CSPFieldBit { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CSPFormsFolderItem { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CSPListItem { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CSPScopeRole { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CSPView { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVDBMem { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct EarlyStubDataReader { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SPBackupHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct StringHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SharePointDocBackup { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SP2K3DMBackupObject { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SP2K3DocBackupObject { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SpBackupFile { }
namespace stlp_std
{
    /// <summary>
    /// The same pointer-only rule applies to every type in this namespace. Signatures below refer
    /// to them by full name, such as stlp_std.bc and stlp_std.fv, so moving or renaming one means
    /// editing those declarations too.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aaq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct abf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct abh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct abj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct abl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct abo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct abr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct abu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acb { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ace { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ach { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ack { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acm { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acn { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acs { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acy { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct acz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adb { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adi { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ado { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adt { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ady { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aec { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ce { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ct { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct db { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct dd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct df { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct dh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct dj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct dp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ds { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct du { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ff { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct je { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct jk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct my { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ne { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ng { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ni { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct oa { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct pj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct pk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct pl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct pm { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct pp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct re { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct rk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct rn { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ru { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct rv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct rx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ry { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct se { }
}
namespace stlp_std.priv
{
    /// <summary>
    /// The same pointer-only rule applies here. No signature in Module1 takes these types directly,
    /// so they can only be reached through pointers that other native types hand out.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _List_node_base { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _Rb_tree_node_base { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aaa { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct adz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aea { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aeb { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aed { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct dt { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct dv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct eh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ek { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fi { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fm { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fn { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fs { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ge { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct hz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ii { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct jg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ji { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ke { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nt { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ny { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct oh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qi { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ql { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qm { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct rl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ro { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct rq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct rr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct rs { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct rt { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sb { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct uf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ug { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct uh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ui { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct uj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct uk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ul { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct um { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct un { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct uo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct up { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct uq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ur { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct us { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ut { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zq { }
}
unsafe partial class Module1
{
    /// <summary>
    /// An extern method marked MethodImplOptions.Unmanaged with no DllImport has its body as native
    /// code in this same image. Nothing is loaded or looked up by name at run time. Arguments cross
    /// as raw values and pointers, so every declaration must match its native signature exactly.
    /// For example, declaring a native 64-bit count as int would misread the arguments.
    /// SuppressUnmanagedCodeSecurity skips the code-access-security stack walk that would otherwise
    /// run on each call. _atexit_m registers p0 to run when the runtime shuts down. As with atexit,
    /// functions registered later run earlier. The target must be a static method that is still
    /// valid at shutdown.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void _atexit_m(delegate*<void> p0);
    /// <summary>
    /// p0 must be a native object allocated by the native side and not yet freed. Freeing it twice,
    /// or freeing it while a pointer to it is still used elsewhere, is undefined behaviour.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void delete(void* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void eic(CSPField* p0, CSPField* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ewp(CRaw_ScopeRole_t* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void faq();
    /// <summary>
    /// These two are process-wide: every caller reads and writes the same pointer, and both start
    /// out null. They are untyped, so each user must cast to the same native type, and nothing here
    /// records which type that is. Any code that frees the object must also set the field back to
    /// null. Otherwise later readers hold a dangling pointer.
    /// </summary>
    internal static void* pArchive;
    internal static void* pClbackupfile;
    /// <summary>
    /// This is C fgets on a narrow (8-bit) buffer. p1 is the full buffer size, and at most p1 - 1
    /// bytes are read, leaving room for the terminator. With a 256-byte buffer and p1 = 256, at
    /// most 255 characters are stored. Reading stops after a newline, which is kept if it fits. A
    /// line longer than the buffer arrives split across calls. A null return means end of file or a
    /// read error, and the buffer contents must not be trusted in that case. p1 must never be
    /// larger than the real buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* fgets(sbyte* p0, int p1, _iobuf* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void fkd(long p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int fms(SP2K3DocBackupObject* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool fru(void* p0, int p1, sbyte* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void fxx(CSPFormsFolderItem* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void hfl(stlp_std.bc* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void hfm(stlp_std.bd* p0);
    /// <summary>
    /// char* parameters point at 16-bit units, while the sbyte* parameters elsewhere point at 8-bit
    /// bytes. A buffer of one width must not be cast to the other, because every element would be
    /// read at the wrong size and the terminator would be found in the wrong place.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hgv(char* p0, char* p1, ulong p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern ulong hgw(char* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern ulong hhh(stlp_std.bd* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern char* hil(stlp_std.bd* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern long hjc(long p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern char* hjn(stlp_std.bd* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern char* hjo(stlp_std.bd* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hjp(char* p0, char* p1, char* p2, char* p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void hkh(stlp_std.fv* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void hko(stlp_std.fv* p0, sbyte p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern ulong hku(stlp_std.bc* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void hls(CFileBackup* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void hnv(void* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void hnw(void* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void hoi(EarlyStubDataReader* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hon(CBackupBase* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern ulong hoo(sbyte* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hqm(sbyte* p0, sbyte* p1, ulong p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* hqu(stlp_std.bc* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* hqv(stlp_std.bc* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* hrh(stlp_std.bc* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hrj(sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* jap(sbyte* p0, int p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int SendMsgData(void* p0, uint p1, void* p2, int p3);
    /// <summary>
    /// This is C strchr on a narrow string. p1 is converted to char before the search, so values
    /// above 255 wrap around. The terminating zero counts as part of the string: searching for 0
    /// returns a pointer to the terminator, not null. A null return means the character is absent,
    /// and it must be checked before dereferencing. p0 must be zero-terminated, or the search runs
    /// past the buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* strchr(sbyte* p0, int p1);
}
