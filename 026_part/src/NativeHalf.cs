// Declarations of the module's native half (generated from the call sites; no bodies).
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct __enative_startup_state { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _EXCEPTION_POINTERS { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct _s__ThrowInfo { }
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
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct cvTaskOptions { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct es { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct et { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct eu { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ev { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct EvEvent { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ew { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ex { }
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
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct nq { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct OpenMode_t { }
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
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct elmx_error { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct elmx_whitespace { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct elxp_attr_elem { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct em { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct s_event_map { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct s_ns_map { }
}
namespace Progress
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct State { }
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
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bi { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct bm { }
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
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void _app_exit_callback();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void _exit_callback();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void dcu(CvIDASubclient* p0, CvIDASubclient* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool dfx(SPDBIniParser* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_Site* dne(int p0, SPIni.c_Site* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_TeamDatabase* doo(int p0, SPIni.c_TeamDatabase* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_V2IndexService* dpk(int p0, SPIni.c_V2IndexService* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_GlobalSearchSettingsProxyBypassAddress* dqe(int p0, SPIni.c_GlobalSearchSettingsProxyBypassAddress* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_GlobalSearchSettingsRuleSite* dqu(int p0, SPIni.c_GlobalSearchSettingsRuleSite* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_GlobalSearchSettingsRuleHitRate* dro(int p0, SPIni.c_GlobalSearchSettingsRuleHitRate* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_PrefixType* dsi(int p0, SPIni.c_PrefixType* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SSPWebApplication* dta(int p0, SPIni.c_SSPWebApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_WebApplicationContentDatabase* duc(int p0, SPIni.c_WebApplicationContentDatabase* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_Database* dvc(int p0, SPIni.c_Database* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SearchSharedApplication* dvu(int p0, SPIni.c_SearchSharedApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_ProjectServerSite* dwm(int p0, SPIni.c_ProjectServerSite* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_ProjectServerApplication* dye(int p0, SPIni.c_ProjectServerApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SearchApplication* dza(int p0, SPIni.c_SearchApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SiteCollection* dzw(int p0, SPIni.c_SiteCollection* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SiteExport* eaw(int p0, SPIni.c_SiteExport* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SharePointV2PortalSite* ebw(int p0, SPIni.c_SharePointV2PortalSite* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_WSSV2Site* eds(int p0, SPIni.c_WSSV2Site* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SharedServiceProvider* efk(int p0, SPIni.c_SharedServiceProvider* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_WindowsSharePointServicesWebApplication* eik(int p0, SPIni.c_WindowsSharePointServicesWebApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SPSearch* ekf(int p0, SPIni.c_SPSearch* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_GlobalSearchSettings* elv(int p0, SPIni.c_GlobalSearchSettings* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_SPV2FarmSettings* eob(int p0, SPIni.c_SPV2FarmSettings* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_ServiceApplication* eoz(int p0, SPIni.c_ServiceApplication* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPIni.c_ServiceApplicationProxy* erd(int p0, SPIni.c_ServiceApplicationProxy* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int exl(SPIni.c_SharePointEntities_2* p0, lmx.c_xml_reader* p1, stlp_std.bg* p2);
    internal static uint __native_dllmain_reason;
    internal static int __native_startup_state;
    internal static uint __native_vcclrit_reason;
    internal static bool dbs;
    internal static bool dbv;
    internal static int dbw;
    internal static bool dbz;
    internal static ulong dcg;
    internal static int dch;
    internal static int dci;
    internal static int lmx;
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int fip(SPIni.c_SharePointEntities* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int fip(SPIni.c_SharePointEntities* p0, stlp_std.bg* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int fip(SPIni.c_SharePointEntities* p0, stlp_std.bm* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int fiq(SPIni.c_SharePointEntities* p0, sbyte* p1, ulong p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int fiq(SPIni.c_SharePointEntities* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_SPOption* ftr(int p0, SPParam.c_SPOption* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_BackupSiteCollectionOptions* fun(int p0, SPParam.c_BackupSiteCollectionOptions* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_RestoreSiteCollectionOptions* fvr(int p0, SPParam.c_RestoreSiteCollectionOptions* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_BackupFarmOptions* fxh(int p0, SPParam.c_BackupFarmOptions* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_FarmCredentials* fyl(int p0, SPParam.c_FarmCredentials* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SPParam.c_RestoreFarmOptions* fzp(int p0, SPParam.c_RestoreFarmOptions* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int gcv(SPParam.c_SharePoint2k10Parameter_2* p0, lmx.c_xml_reader* p1, stlp_std.bg* p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int gdj(SPParam.c_SharePoint2k10Parameter* p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int gdj(SPParam.c_SharePoint2k10Parameter* p0, stlp_std.bg* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int gdj(SPParam.c_SharePoint2k10Parameter* p0, stlp_std.bm* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int gdk(SPParam.c_SharePoint2k10Parameter* p0, sbyte* p1, ulong p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int gdk(SPParam.c_SharePoint2k10Parameter* p0, sbyte* p1);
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
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ghc(object p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void* ghd();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ghe();
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbo(SPIni.c_ProjectServerSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbp(SPIni.c_ProjectServerSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbq(SPIni.c_ProjectServerSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbr(SPIni.c_ProjectServerSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbs(SPIni.c_ProjectServerApplication* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbt(SPIni.c_SiteCollection* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbu(SPIni.c_SiteExport* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbv(SPIni.c_SharePointV2PortalSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbw(SPIni.c_SharePointV2PortalSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbx(SPIni.c_SharePointV2PortalSite* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hby(SPIni.c_SharePointV2PortalSite* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hbz(SPIni.c_SharePointV2PortalSite* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hca(SPIni.c_WSSV2Site* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcb(SPIni.c_WSSV2Site* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcc(SPIni.c_WSSV2Site* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcd(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hce(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcf(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcg(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hch(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hci(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcj(SPIni.c_SharedServiceProvider* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hck(SPIni.c_SharedServiceProvider* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcl(SPIni.c_WindowsSharePointServicesWebApplication* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcm(SPIni.c_WindowsSharePointServicesWebApplication* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcn(SPIni.c_SPSearch* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hco(SPIni.c_GlobalSearchSettings* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcp(SPIni.c_GlobalSearchSettings* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcq(SPIni.c_GlobalSearchSettings* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcr(SPIni.c_ServiceApplication* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcs(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hct(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcu(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcv(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcw(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcx(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcy(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hcz(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hda(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdb(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdc(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdd(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hde(SPIni.c_SharePointEntities_2* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdf(SPParam.c_BackupSiteCollectionOptions* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdg(SPParam.c_RestoreSiteCollectionOptions* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdh(SPParam.c_BackupFarmOptions* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdi(SPParam.c_FarmCredentials* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdj(SPParam.c_RestoreFarmOptions* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdk(SPParam.c_RestoreFarmOptions* p0, ulong p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdl(SPParam.c_SharePoint2k10Parameter_2* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdm(SPParam.c_SharePoint2k10Parameter_2* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdn(SPParam.c_SharePoint2k10Parameter_2* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdo(SPParam.c_SharePoint2k10Parameter_2* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int hdp(SPParam.c_SharePoint2k10Parameter_2* p0, ulong p1);
}
