// The native half of the bridge module (026): its native types and entry points, declared from the call sites; no bodies.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

/// <summary>
/// An enum with no members still has int as its underlying type. A field of this type starts at 0,
/// and any other value can reach it only through a cast.
/// </summary>
internal enum __enative_startup_state {  }
/// <summary>
/// NativeCppClass marks the struct as a native C++ class as seen from managed code. With no fields
/// and no Size, C# gives an empty struct one byte, not the native layout, so the externs below take
/// such types only as pointers.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _EXCEPTION_POINTERS { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _s__ThrowInfo { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ApplicationId { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ApplProperties { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ApplProperty { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct BackupContent { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct BackupSet { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVApplicationType { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVFile { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CvIDASubclient { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVPlatformInfo { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CvSPDBSubclient { }
/// <summary>
/// Same as the other member-less enums: int-backed, 0 by default, other values only by cast.
/// </summary>
internal enum cvTaskOptions {  }
/// <summary>
/// Size = 8 makes the runtime reserve eight bytes for this type even though it declares no field.
/// sizeof and pointer arithmetic over it therefore move by eight bytes, not one.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct SPV2BridgeHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct SPV2WSSBridgeHandle { }
/// <summary>
/// Each bridge handle struct carries the same Size = 8, so all of them are the same size to managed
/// code.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct SPV3BridgeHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct SPV3WSSBridgeHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct EvEvent { }
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct SPV4BridgeHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct SPV4WSSBridgeHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct IniParser { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct Instance { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct LanguageSupport { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct MsExchangeMBoxInstance { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct MsSharePointDocInstance { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct MsSharePointDocSubclient { }
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct nq { }
internal enum OpenMode_t {  }
/// <summary>
/// Progress declares no fields of its own; from outside, its nested enum is named Progress.State.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct Progress
{
    /// <summary>
    /// Has no members, so like the top-level empty enums it holds only 0 or values cast from int.
    /// </summary>
    internal enum State {  }
}
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct PropertiesList { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SchedularInterfaceNet { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SharePointV2DBProperty { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SPCollectFileEntry { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SPDBIniParser { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct Subclient { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SubclientConf { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct TPathMatch { }
namespace c
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ThisModule { }
}
namespace lmx
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_big_int { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_string_stack { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_string_stack_node { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_xml { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_xml_reader { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_xml_reader_file { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_xml_reader_local { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_xml_reader_memory { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_xml_writer { }
    /// <summary>
    /// ELMX_OK is the first member and therefore equals 0. It is the only named result of the
    /// lmx-returning externs exl, fip, fiq, gcv, gdj and gdk; any other result is an unnamed value
    /// of the enum.
    /// </summary>
    internal enum elmx_error { ELMX_OK, }
    internal enum elmx_whitespace {  }
    internal enum elxp_attr_elem {  }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct em { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct s_event_map { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct s_ns_map { }
}
namespace SPIni
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_Database { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_GlobalSearchSettings { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_GlobalSearchSettingsProxyBypassAddress { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_GlobalSearchSettingsRuleHitRate { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_GlobalSearchSettingsRuleSite { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_PrefixType { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_ProjectServerApplication { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_ProjectServerSite { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SearchApplication { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SearchSharedApplication { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_ServiceApplication { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_ServiceApplicationProxy { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SharedServiceProvider { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SharePointEntities { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SharePointEntities_2 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SharePointV2PortalSite { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_Site { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SiteCollection { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SiteExport { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SPSearch { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SPV2FarmSettings { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SSPWebApplication { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_TeamDatabase { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_V2IndexService { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_WebApplicationContentDatabase { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_WindowsSharePointServicesWebApplication { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_WSSV2Site { }
}
namespace SPParam
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_BackupFarmOptions { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_BackupSiteCollectionOptions { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_FarmCredentials { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_RestoreFarmOptions { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_RestoreSiteCollectionOptions { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SharePoint2k10Parameter { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SharePoint2k10Parameter_2 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct c_SPOption { }
}
namespace std
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct exception { }
}
namespace stlp_std
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bf { }
    /// <summary>
    /// Passed by pointer to exl, gcv and one overload each of fip and gdj.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NarrowString { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct WideString { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bi { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CharAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct WideCharAllocator { }
    /// <summary>
    /// Used by pointer in the third overload of fip and of gdj.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct OutputStream { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bn { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct br { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ck { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cm { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ds { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ez { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fm { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fs { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fy { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ga { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ge { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gi { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gm { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct go { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gs { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct gy { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ha { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct hc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct he { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct hg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct hr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct li { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct np { }
}
namespace stlp_std.priv
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _List_node_base { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _String_reserve_t { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct av { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct be { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bs { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct cg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ch { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ci { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ki { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct km { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kn { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ko { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ks { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kt { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ku { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ky { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct la { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lb { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ld { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct le { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ng { }
}
unsafe partial class Module1
{
    /// <summary>
    /// extern with MethodImplOptions.Unmanaged tells the runtime that the body is unmanaged code,
    /// so every parameter and return type must line up with the native signature.
    /// SuppressUnmanagedCodeSecurity skips the permission stack walk on each call. The same pair of
    /// attributes appears on every entry point below.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void _app_exit_callback();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void _exit_callback();
    /// <summary>
    /// Takes two CvIDASubclient pointers and returns nothing, so any result can only come back
    /// through the memory they point at.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void dcu(CvIDASubclient* p0, CvIDASubclient* p1);
    /// <summary>
    /// Returns a bool for a single SPDBIniParser pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool dfx(SPDBIniParser* p0);
    /// <summary>
    /// Begins a run of externs, down to erd, that share one shape: an untyped pointer p0 and a
    /// typed pointer p1, returning a pointer of p1's type, with one extern for each SPIni type.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_Site* dne(void* p0, SPIni.c_Site* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_TeamDatabase* doo(void* p0, SPIni.c_TeamDatabase* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_V2IndexService* dpk(void* p0, SPIni.c_V2IndexService* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_GlobalSearchSettingsProxyBypassAddress* dqe(void* p0, SPIni.c_GlobalSearchSettingsProxyBypassAddress* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_GlobalSearchSettingsRuleSite* dqu(void* p0, SPIni.c_GlobalSearchSettingsRuleSite* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_GlobalSearchSettingsRuleHitRate* dro(void* p0, SPIni.c_GlobalSearchSettingsRuleHitRate* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_PrefixType* dsi(void* p0, SPIni.c_PrefixType* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SSPWebApplication* dta(void* p0, SPIni.c_SSPWebApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_WebApplicationContentDatabase* duc(void* p0, SPIni.c_WebApplicationContentDatabase* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_Database* dvc(void* p0, SPIni.c_Database* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SearchSharedApplication* dvu(void* p0, SPIni.c_SearchSharedApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_ProjectServerSite* dwm(void* p0, SPIni.c_ProjectServerSite* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_ProjectServerApplication* dye(void* p0, SPIni.c_ProjectServerApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SearchApplication* dza(void* p0, SPIni.c_SearchApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SiteCollection* dzw(void* p0, SPIni.c_SiteCollection* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SiteExport* eaw(void* p0, SPIni.c_SiteExport* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SharePointV2PortalSite* ebw(void* p0, SPIni.c_SharePointV2PortalSite* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_WSSV2Site* eds(void* p0, SPIni.c_WSSV2Site* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SharedServiceProvider* efk(void* p0, SPIni.c_SharedServiceProvider* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_WindowsSharePointServicesWebApplication* eik(void* p0, SPIni.c_WindowsSharePointServicesWebApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SPSearch* ekf(void* p0, SPIni.c_SPSearch* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_GlobalSearchSettings* elv(void* p0, SPIni.c_GlobalSearchSettings* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SPV2FarmSettings* eob(void* p0, SPIni.c_SPV2FarmSettings* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_ServiceApplication* eoz(void* p0, SPIni.c_ServiceApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_ServiceApplicationProxy* erd(void* p0, SPIni.c_ServiceApplicationProxy* p1);
    /// <summary>
    /// Returns lmx.elmx_error, so success reads as ELMX_OK (0). It takes an
    /// SPIni.c_SharePointEntities_2 pointer together with an lmx.c_xml_reader and a NarrowString
    /// pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error exl(SPIni.c_SharePointEntities_2* p0, lmx.c_xml_reader* p1, stlp_std.NarrowString* p2);
    /// <summary>
    /// These static fields start at zero, false or null when the type is initialized.
    /// __native_startup_state starts at the 0 value of its member-less enum.
    /// </summary>
    internal static uint __native_dllmain_reason;
    internal static __enative_startup_state __native_startup_state;
    internal static uint __native_vcclrit_reason;
    internal static bool dbs;
    internal static bool dbv;
    internal static int dbw;
    internal static bool dbz;
    internal static ulong dcg;
    /// <summary>
    /// A pointer to slots that hold function pointers taking no arguments and returning nothing. It
    /// starts null, and both levels must be non-null before the pointer is dereferenced or invoked.
    /// </summary>
    internal static delegate*<void>* dch;
    internal static delegate*<void>* dci;
    /// <summary>
    /// fip has three overloads on SPIni.c_SharePointEntities that differ only in the second
    /// pointer: sbyte*, NarrowString* or OutputStream*. The C# compiler picks one by that pointer's
    /// static type, so a bare null literal as the second argument is ambiguous and will not
    /// compile.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error fip(SPIni.c_SharePointEntities* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error fip(SPIni.c_SharePointEntities* p0, stlp_std.NarrowString* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error fip(SPIni.c_SharePointEntities* p0, stlp_std.OutputStream* p1);
    /// <summary>
    /// fiq is overloaded on whether a ulong follows the sbyte pointer; the two-argument form is
    /// chosen when no third value is given.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error fiq(SPIni.c_SharePointEntities* p0, sbyte* p1, ulong p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error fiq(SPIni.c_SharePointEntities* p0, sbyte* p1);
    /// <summary>
    /// ftr through fzp repeat the (void*, T*) returning T* shape for the SPParam option and
    /// credential types.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_SPOption* ftr(void* p0, SPParam.c_SPOption* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_BackupSiteCollectionOptions* fun(void* p0, SPParam.c_BackupSiteCollectionOptions* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_RestoreSiteCollectionOptions* fvr(void* p0, SPParam.c_RestoreSiteCollectionOptions* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_BackupFarmOptions* fxh(void* p0, SPParam.c_BackupFarmOptions* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_FarmCredentials* fyl(void* p0, SPParam.c_FarmCredentials* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_RestoreFarmOptions* fzp(void* p0, SPParam.c_RestoreFarmOptions* p1);
    /// <summary>
    /// Mirrors exl for SPParam.c_SharePoint2k10Parameter_2: an xml reader and a NarrowString
    /// pointer in, an elmx_error out.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error gcv(SPParam.c_SharePoint2k10Parameter_2* p0, lmx.c_xml_reader* p1, stlp_std.NarrowString* p2);
    /// <summary>
    /// gdj and gdk mirror fip and fiq for SPParam.c_SharePoint2k10Parameter, with the same overload
    /// choices by pointer type and by the extra ulong.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error gdj(SPParam.c_SharePoint2k10Parameter* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error gdj(SPParam.c_SharePoint2k10Parameter* p0, stlp_std.NarrowString* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error gdj(SPParam.c_SharePoint2k10Parameter* p0, stlp_std.OutputStream* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error gdk(SPParam.c_SharePoint2k10Parameter* p0, sbyte* p1, ulong p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern lmx.elmx_error gdk(SPParam.c_SharePoint2k10Parameter* p0, sbyte* p1);
    /// <summary>
    /// gfw and gfx take no arguments and return a bool; gfz, ggq and ghe take no arguments and
    /// return nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool gfw();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool gfx();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void gfz();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ggn(LanguageSupport* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ggq();
    /// <summary>
    /// ghc and ghd are the only externs here that pass a managed object: ghc takes one and ghd
    /// returns one.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ghc(object p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern object ghd();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ghe();
    /// <summary>
    /// From hbo to the end, every extern returns void* and takes one typed pointer, sometimes
    /// followed by a ulong. The result has no type, so a caller must cast it before use. Runs such
    /// as hbo to hbr and hbv to hbx have identical signatures, so the compiler cannot catch a call
    /// made to the wrong one.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbo(SPIni.c_ProjectServerSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbp(SPIni.c_ProjectServerSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbq(SPIni.c_ProjectServerSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbr(SPIni.c_ProjectServerSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbs(SPIni.c_ProjectServerApplication* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbt(SPIni.c_SiteCollection* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbu(SPIni.c_SiteExport* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbv(SPIni.c_SharePointV2PortalSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbw(SPIni.c_SharePointV2PortalSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbx(SPIni.c_SharePointV2PortalSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hby(SPIni.c_SharePointV2PortalSite* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hbz(SPIni.c_SharePointV2PortalSite* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hca(SPIni.c_WSSV2Site* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcb(SPIni.c_WSSV2Site* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcc(SPIni.c_WSSV2Site* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcd(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hce(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcf(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcg(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hch(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hci(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcj(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hck(SPIni.c_SharedServiceProvider* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcl(SPIni.c_WindowsSharePointServicesWebApplication* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcm(SPIni.c_WindowsSharePointServicesWebApplication* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcn(SPIni.c_SPSearch* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hco(SPIni.c_GlobalSearchSettings* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcp(SPIni.c_GlobalSearchSettings* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcq(SPIni.c_GlobalSearchSettings* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcr(SPIni.c_ServiceApplication* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcs(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hct(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcu(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcv(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcw(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcx(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcy(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hcz(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hda(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdb(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdc(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdd(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hde(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdf(SPParam.c_BackupSiteCollectionOptions* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdg(SPParam.c_RestoreSiteCollectionOptions* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdh(SPParam.c_BackupFarmOptions* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdi(SPParam.c_FarmCredentials* p0, ulong p1);
    /// <summary>
    /// hdj and hdk both take c_RestoreFarmOptions, one without and one with the ulong. They are
    /// separate names, not overloads.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdj(SPParam.c_RestoreFarmOptions* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdk(SPParam.c_RestoreFarmOptions* p0, ulong p1);
    /// <summary>
    /// hdl, hdm, hdn and hdo share exactly the same signature, a single c_SharePoint2k10Parameter_2
    /// pointer, so type checking cannot tell a call to one from a call to another.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdl(SPParam.c_SharePoint2k10Parameter_2* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdm(SPParam.c_SharePoint2k10Parameter_2* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdn(SPParam.c_SharePoint2k10Parameter_2* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdo(SPParam.c_SharePoint2k10Parameter_2* p0);
    /// <summary>
    /// The only extern for c_SharePoint2k10Parameter_2 that also takes a ulong, which sets it apart
    /// from hdl through hdo.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* hdp(SPParam.c_SharePoint2k10Parameter_2* p0, ulong p1);
}
