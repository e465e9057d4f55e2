// The native half of the file-system restore module (010 + 037): its native types and entry points, declared from the call sites; no bodies.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

/// <summary>
/// NativeCppClass marks this struct as the managed face of a native C++ type. With no fields and no
/// Size it occupies one byte in managed terms, so a value created on the managed side has no room
/// for the native object. Only pointers that native code hands out are meaningful, and the garbage
/// collector neither tracks nor keeps alive anything such a pointer refers to.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct AppMgrHandle { }
/// <summary>
/// Opaque in the same way. The distinct empty types let the compiler reject a pointer of one kind
/// where another is expected; a cast through void* bypasses that check.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ArchiveHandle { }
/// <summary>
/// fmj in Module1 takes a pointer to this type.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVPI_FileSystemAgent { }
/// <summary>
/// ffd in Module1 takes a pointer to this type.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct CVPlatformInfo { }
/// <summary>
/// Every dv*, dw* and dx* entry in Module1 (dvt, dvv, dwa, dwn, dxh, dxl) takes a pointer to this
/// type as its first argument.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FclRestore { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FclRestorePrivate { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FSRArchiveId { }
/// <summary>
/// euy in Module1 takes a pointer to this type.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreDirectory { }
/// <summary>
/// eud and eue both take only a pointer to this type and return int, so the compiler cannot tell a
/// call to one from a call to the other by signature.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreFile { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreNetWareFile { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreNonNTFile { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreNTDirectory { }
/// <summary>
/// ess in Module1 takes a pointer to this type.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreNTObject { }
/// <summary>
/// erh, erl, ery and esk in Module1 all take a pointer to this type first.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreNTObjectsFactory { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreObject { }
/// <summary>
/// dnz takes two pointers to this type and eqo takes one.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreObjectsFactory { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestorePerformanceObjectsFactory { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreRegistry { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FsRestoreStatistics { }
/// <summary>
/// epm takes three double pointers to this type and returns one of the same kind.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FSRImgAfileOffsets { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FSRInitDataVer2 { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FSRNasSeekArchiveArray { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FSRPreHeader { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FSRVirtualServerRestoreEnd { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct FSRVirtualServerRestoreInfo { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct JobClientHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct RALNEREXRestore { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct RestoreItemMetaData_t { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct restoreMapFileEntry { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct RestoreReceiverHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct SeekDecisionFactoryObj { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct ServerInterfaceHandle { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct type_info { }
namespace App
{
    /// <summary>
    /// Size = 184 reserves 184 bytes, so a local or field of this type can hold the native object
    /// in place, and its address, taken with &amp; or fixed, can go to native code. The figure has
    /// to equal the native type's size: with fewer bytes, native code writing a full object would
    /// run over adjacent memory.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 184)]
    internal unsafe struct AppTypePatchStatus { }
    /// <summary>
    /// Four bytes. Assigning one managed value to another copies those bytes and nothing more; no
    /// native copy constructor or destructor runs, so a value that owns native resources must not
    /// be duplicated this way.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
    internal unsafe struct Capabilities { }
}
namespace boost.detail
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qi { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct shared_count { }
}
namespace Common
{
    /// <summary>
    /// Unrelated to System.Net.IPAddress; a file that imports both namespaces has to qualify the
    /// name.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IPAddress { }
}
namespace CvEntities
{
    /// <summary>
    /// Entities in this namespace come in two kinds. Those with a Size can be held by value; those
    /// without, like this one, are one byte and usable only through pointers.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientGroupEntity { }
    /// <summary>
    /// 320 bytes, the same figure as LibraryEntity, LMCriteriaEntity, LocationEntity,
    /// MediaAgentEntity, MediaEntity, MonitoringPolicyEntity, MountPathEntity, ShelfEntity and
    /// TrackingPolicyEntity. The ten sizes are separate attributes, so a native layout change must
    /// be mirrored on each affected line.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct DriveEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct GenericEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IDAEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct LibraryEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct LMCriteriaEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct LocationEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct MediaAgentEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct MediaEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct MonitoringPolicyEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct MountPathEntity { }
    /// <summary>
    /// 368 bytes, 48 more than the 320-byte entities beside it; sizeof(ReviewSetEntity) in unsafe
    /// code yields 368, and pointer arithmetic on ReviewSetEntity* steps by that amount.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 368)]
    internal unsafe struct ReviewSetEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct ShelfEntity { }
    /// <summary>
    /// 416 bytes, the largest entity in this namespace; four of them in a contiguous array take
    /// 1664 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 416)]
    internal unsafe struct SpareMediaGroupEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StoragePolicyCopyEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct TrackingPolicyEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct UserEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct UserGroupEntity { }
    /// <summary>
    /// 336 bytes. Like every sized entity here its Size is a multiple of 16 (320 = 20 × 16, 336 =
    /// 21 × 16, 368 = 23 × 16, 416 = 26 × 16).
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 336)]
    internal unsafe struct WebServerEntity { }
}
namespace databrowse
{
    /// <summary>
    /// No databrowse type but FilteredBrowseCriteriaValue and FilteredBrowseField carries a Size;
    /// the rest are one byte and pointer-only.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DateParameter { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FacetInfo { }
    /// <summary>
    /// 152 bytes, so ten values in a contiguous array take 1520 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 152)]
    internal unsafe struct FilteredBrowseCriteriaValue { }
    /// <summary>
    /// Four bytes, the same as App.Capabilities. The two are still distinct types, and a pointer to
    /// one cannot be passed for the other without a cast.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
    internal unsafe struct FilteredBrowseField { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct GroupItem { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RangeParameter { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StatsDateParameter { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StatsGroup { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StatsInfo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StatsRangeParameter { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StatsStringParameter { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StringParameter { }
}
namespace DM2ContentIndexing
{
    /// <summary>
    /// None of the DM2ContentIndexing types has a Size, so each is reachable only through pointers
    /// obtained from native code.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CIServer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CommonDataItem { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVDiscoveryFilter { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVFacetBin { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVGalaxySecurityClient { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVGalaxySecurityGroup { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVQueryFacet { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVSearchFilter { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVSearchGroup { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DomainInfo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FieldValue { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct GAppType { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct GDomainCredential { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct GSearchClient { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Modifier { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SearchParameters { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ValueDetail { }
}
namespace ResponseFile
{
    /// <summary>
    /// No ResponseFile type carries a Size, so each is pointer-only.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientInfo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CpuInfo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DiskInfo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Firewall { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Host { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Interface { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MountPoint { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MountPointSizeDiskNameMap { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Protocol { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ResponseFileBean { }
}
namespace SRMReports
{
    /// <summary>
    /// Of the SRMReports types, only ReportParameterCellNode, ReportTemplateNode and
    /// ReportWhereClauseLineNode have a Size.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IdTypeName { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ReportACCellNode { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ReportFilterItemsNode { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ReportOBCellNode { }
    /// <summary>
    /// 176 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 176)]
    internal unsafe struct ReportParameterCellNode { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ReportSCCellNode { }
    /// <summary>
    /// 5704 bytes, far larger than any other type here. A local of it takes that much stack in
    /// every frame of a method that declares it, so recursion through such a method adds 5704 bytes
    /// per level.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 5704)]
    internal unsafe struct ReportTemplateNode { }
    /// <summary>
    /// 280 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 280)]
    internal unsafe struct ReportWhereClauseLineNode { }
}
namespace stlp_std
{
    /// <summary>
    /// Module1 passes this type to ffg, fhg and fhy. fhy returns char*, which is two-byte text
    /// because C# char is UTF-16.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct WideString { }
    /// <summary>
    /// Module1 passes this type to ffk, fgr, fgs, fgu, fhx and erh. fgr, fgs and fhx return sbyte*,
    /// which is one-byte text.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NarrowString { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct eg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct eh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct en { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ep { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ev { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ew { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ff { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct jk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct jz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kb { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ko { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ky { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ls { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ms { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mt { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct na { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nb { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ne { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ng { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ni { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct oe { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct og { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct oh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct oi { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct oj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ok { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ol { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct oq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct os { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ou { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct pd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sm { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sn { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct so { }
}
namespace stlp_std.priv
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct eo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct eq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ey { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ez { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fa { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct jr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lt { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ly { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ma { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ml { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mm { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mn { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct mp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct np { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ns { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nt { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ny { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct nz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct oa { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ob { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct oc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct od { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ov { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ow { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct pf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct pg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ph { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qe { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct si { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sp { }
}
namespace StlPort
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct __false_type { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct __true_type { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aaa { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aab { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aac { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aad { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aae { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct aaf { }
    /// <summary>
    /// The Allocator, Handle, Slot, Storage and Buffer structs in this namespace are empty and
    /// unsized like the rest. None converts to another without an explicit pointer cast.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ActivityControlOptionsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AdditionalFlagAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AdditionalFlagHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AddOnComponentsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AddOnComponentsHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AdServerInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ADServerInfoHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AggregateResultSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AggregateResultStorage { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AppTypePatchStatusAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AppTypePatchStatusHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ArchiveAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ArchiveSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ArrayInterfaceAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ArrayInterfaceHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAih { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAik { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAil { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAim { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAin { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAio { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAip { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAiq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAir { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAis { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAit { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAiu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAiv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAiw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAix { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAiy { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAiz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAja { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAjb { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAjc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AssignSourceAjd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AttributeInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AttributeInfoExAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AuxDbMapBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AvailableContentIndexingClustersAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AvailableContentIndexingClustersHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AvailableWebServersAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AvailableWebServersHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BackupCycleAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BackupCycleSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BackupSetInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BackupsetSCPolicyAssocHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BackupsetSCPolicyAssociationAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseCriteriaSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseDataSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseDataStorage { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseErrorSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseErrorStorage { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseInfoSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseInfoStorage { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowsePathAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowsePathHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseQuerySlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseResponseSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseResponseStorage { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CapabilitiesAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CIServerHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientEntityHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientGroupEntityHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientGroupNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientGroupNodeHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientInfoHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientInfoSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientNodeHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientsCompositionAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientsCompositionHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CommonDataItemHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CommonRecordAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ComponentEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ComponentEntityHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ComponentInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ContentContainerAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ContentContainerSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ContentIndexingClusterEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ContentIndexingClusterEntityHandle { }
    /// <summary>
    /// The CopyableSlot types differ only in name; the numeric suffix is part of the identifier and
    /// gives the runtime no order among them.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot001 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot002 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot003 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot005 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot006 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot007 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot008 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot009 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot010 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot011 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot013 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot019 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot023 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot024 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot025 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot026 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot027 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot028 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot029 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot030 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot031 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot032 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot034 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot035 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot037 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot038 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot040 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot041 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot042 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot043 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot044 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot045 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot046 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot047 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot048 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot049 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot050 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot052 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot053 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot054 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot055 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot056 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot057 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot058 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot059 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot060 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot061 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot062 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot063 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot064 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot065 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot066 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot092 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot093 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot094 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot095 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot096 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot097 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot098 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot100 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot101 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot102 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot103 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot105 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot106 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot108 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot109 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot113 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot114 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot115 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot118 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot121 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot122 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot123 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot124 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot126 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot127 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot131 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot132 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyableSlot136 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyFileMsgListAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CopyFileMsgListSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CreateIndexMapElementSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CreateIndexParamsStorage { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CriteriaAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVDiscoveryFilterHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVFacetBinHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVGalaxySecurityClientHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVGalaxySecurityGroupHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVQueryFacetHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CvsClientInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CvsClientInfoSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVSearchFilterHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CVSearchGroupHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CvsInstanceInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CvsInstanceInfoSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CvsRegistryEntryAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CvsRegistryEntrySlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CvsSpaceCheckTaskReqInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CvsSpaceCheckTaskReqInfoSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CvsSpaceCheckTaskRespInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CvsSpaceCheckTaskRespInfoSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DAGMemberServerAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DataInterfacePairAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DataPathEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DataPathsForSubclientAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DataTypePointerAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DialogAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DocOptionBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DocSourcePathBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DriveAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EdcGroupsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EntityItemAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ExchangeSpecificSubclientInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ExternalBrowseRequestAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ExternalBrowseRequestSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FileListSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FileListStorage { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FilePathAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FilePathSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FilteredBrowseCriteriaAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FilteredBrowseFieldAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FirewallOutGoingRoutesAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FirewallTPPMAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ForeignJobsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ForeignJobsSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct GroupAssociationAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct GuiEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct GuiEntitySlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IcdFileFolderItemAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IcdFileFolderItemSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IDAInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IdIdNameBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IdNameAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct InstanceInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IntBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IpAddressBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Item48 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Item48Buffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Item80 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Item80Buffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct JobErrorAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct JobErrorSlot { }
    /// <summary>
    /// A struct named kv is also declared in stlp_std. These are two separate types, so code
    /// importing both namespaces must qualify the name.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct kx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LibraryAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LibraryNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LibraryNodeSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LicenseEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LMCriteriaAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LmCriteriaNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LmCriteriaNodeSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LocationAllocator { }
    /// <summary>
    /// avft in Module1 takes a pointer to this type.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LogicalMediaPtrHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LogicalMediaSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LogicalMediaStorage { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LotuesNotesCommonPropAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct lv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MediaAgentAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MediaAgentNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MediaAgentNodeSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MediaAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MemberServerAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MetaDataAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MetaDataSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MmlscsElementAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MmlscsElementSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MonitoringPolicyAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MountPathAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MySqlDatabaseBuffer { }
    /// <summary>
    /// Each of the thirteen NativeBlock types is the sole parameter of exactly one av* entry in
    /// Module1; for instance, avep takes NativeBlock17 and avem takes NativeBlock18.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock17 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock18 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock19 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock20 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock21 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock22 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock23 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock24 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock78 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock79 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock80 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock81 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeBlock83 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct OpWindowRuleAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct OracleDataFileAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct OracleTableSpaceInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PackageInformationAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PointerBlock47 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PointerBlock48 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PointerBlock49 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PointerBlock50 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PointerBlock52 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PointerBlock56 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PointerBlock58 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PointerBlock75 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PointerBlock81 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PortRangeAllocator { }
    /// <summary>
    /// avfn in Module1 takes a pointer to this type.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PredictionDataPtrHandle { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PredictionDataStorage { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ProtocolBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct QueryAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct qy { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RefCopySourceJobAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RegistryKeyInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RepeatPatternAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ReportParameterCellAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ReportTemplateAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RestrictionToAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ReviewSetAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct rk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SecurityGroupsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SelectItemAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ShelfAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SimApplicationInstanceAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SnapVendorAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SpareMediaGroupAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SQLFileGroupInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SQLFileInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StoragePolicyEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StoragePolicyNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SubClientContentsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SubClientInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SubStoreAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SybaseDatabaseBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SybaseIQDataspaceInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct TaskEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ThrottleScheduleOptionAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct TrackingJobsNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct TrackingPolicyAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct TrackingPolicyNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct TrackingScheduleNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct UInt32BufferAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct UIntBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VirtualHardDiskAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VmBrowsePathNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VmOpRequestAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VmSnapOpRequestAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VMSubClientAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VmUpdateInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VmwDiskOptionsBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VmwOptionsBuffer { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct vServerAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct WebServerAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct WorkFlowNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct XenServerInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ye { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yi { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ym { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yn { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ys { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yt { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yy { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct yz { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct za { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zb { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zc { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zd { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ze { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zf { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zg { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zh { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zi { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zj { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zl { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zm { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zn { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zp { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zr { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zs { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zt { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zu { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zv { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zw { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zy { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct zz { }
}
namespace StlPort.priv
{
    /// <summary>
    /// axde in Module1 takes two pointers to this type.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ads { }
}
namespace TMMsg
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AuxillayDBMapForPGTableRestore { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DocumentumOption { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DocumentumSourcePath { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IdIdName { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MapFilePath { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MySqlDatabase { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SharePointMetaData { }
    /// <summary>
    /// 536 bytes, the only TMMsg type with a Size.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 536)]
    internal unsafe struct SubStore { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SybaseDatabase { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VMWAdvancedRestoreOptions { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VMWAdvancedRestoreOptionsDisk { }
}
namespace VirtualServer
{
    /// <summary>
    /// No VirtualServer type carries a Size, so all of them are pointer-only.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ExtentsInfo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct vmChildDisk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VMDatastoreInfo { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct vmDisk { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VMInfo { }
}
unsafe partial class Module1
{
    /// <summary>
    /// MethodImplOptions.Unmanaged with extern means the body is native code.
    /// SuppressUnmanagedCodeSecurity drops the per-call stack walk for the unmanaged-code
    /// permission. Pointer arguments pass as raw addresses with no marshaling or pinning, so
    /// anything on the managed heap whose address is passed must stay fixed for the whole call.
    /// auey takes two pointers of the same type, so the compiler cannot catch them being swapped.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void auey(TelleVia.CVSP_Object* p0, TelleVia.CVSP_Object* p1);
    /// <summary>
    /// Each av* entry takes one pointer and returns nothing, so it reports no status to the caller;
    /// the pointer's type alone decides which block or handle it accepts.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avem(StlPort.NativeBlock18* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avep(StlPort.NativeBlock17* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void aves(StlPort.NativeBlock20* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avev(StlPort.NativeBlock22* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avey(StlPort.NativeBlock24* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avfb(StlPort.NativeBlock23* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avfe(StlPort.NativeBlock78* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avfh(StlPort.NativeBlock79* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avfk(StlPort.NativeBlock80* p0);
    /// <summary>
    /// The av* entry that takes PredictionDataPtrHandle instead of a NativeBlock.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avfn(StlPort.PredictionDataPtrHandle* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avfq(StlPort.NativeBlock83* p0);
    /// <summary>
    /// The av* entry that takes LogicalMediaPtrHandle instead of a NativeBlock.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avft(StlPort.LogicalMediaPtrHandle* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avfw(StlPort.NativeBlock81* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avfz(StlPort.NativeBlock21* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void avgc(StlPort.NativeBlock19* p0);
    /// <summary>
    /// Both arguments have the same type, so swapping them compiles; the order must follow what the
    /// native side expects.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void axde(StlPort.priv.ads* p0, StlPort.priv.ads* p1);
    /// <summary>
    /// Two pointers of one type, as with axde; argument order is not checked by the compiler.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void dnz(FsRestoreObjectsFactory* p0, FsRestoreObjectsFactory* p1);
    /// <summary>
    /// The FclRestore pointer comes first in this and each following dv/dw/dx entry. Because
    /// FclRestore has no managed size, that pointer has to come from native allocation.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void dvt(FclRestore* p0);
    /// <summary>
    /// Returns int. Because no marshaling happens, the two sbyte* arguments need native byte
    /// buffers: a managed string must first be converted, for example with
    /// Marshal.StringToHGlobalAnsi, and freed with Marshal.FreeHGlobal once the call returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int dvv(FclRestore* p0, TelleVia.CVSession* p1, sbyte* p2, sbyte* p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void dwa(FclRestore* p0, int p1);
    /// <summary>
    /// Six arguments. C# ulong is always 64 bits, so the two matching native parameters must be
    /// 64-bit as well for the arguments to line up.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void dwn(FclRestore* p0, uint p1, sbyte* p2, ulong p3, ulong p4, bool p5);
    /// <summary>
    /// Takes a uint. A negative int has to be cast explicitly, which in an unchecked context
    /// reinterprets it; for example, -1 becomes 4294967295.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void dxh(FclRestore* p0, uint p1);
    /// <summary>
    /// Returns uint. Values above int.MaxValue (2147483647) turn negative if cast to int in an
    /// unchecked context, and throw OverflowException in a checked one.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern uint dxl(FclRestore* p0);
    /// <summary>
    /// Three FSRImgAfileOffsets** arguments and two void*; the result has the same type as the
    /// first three arguments.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern FSRImgAfileOffsets** epm(FSRImgAfileOffsets** p0, FSRImgAfileOffsets** p1, FSRImgAfileOffsets** p2, void* p3, void* p4);
    /// <summary>
    /// Each char* here is two-byte text and is followed by a ulong; a managed char[] or string must
    /// be pinned with fixed before its address is passed.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int epo(char* p0, ulong p1, void* p2, char* p3, ulong p4);
    /// <summary>
    /// Accepts any pointer; void* removes the type check that the opaque structs give elsewhere.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void epv(void* p0);
    /// <summary>
    /// Takes a single FsRestoreObjectsFactory pointer and returns nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void eqo(FsRestoreObjectsFactory* p0);
    /// <summary>
    /// Takes NarrowString objects rather than raw text, so callers need native string objects, not
    /// sbyte* buffers, for the two middle arguments.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool erh(FsRestoreNTObjectsFactory* p0, stlp_std.NarrowString* p1, stlp_std.NarrowString* p2, ulong p3, ulong p4);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool erl(FsRestoreNTObjectsFactory* p0, sbyte* p1, sbyte* p2, void* p3, void* p4);
    /// <summary>
    /// erl and ery have identical signatures, so calling one in place of the other compiles without
    /// warning.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool ery(FsRestoreNTObjectsFactory* p0, sbyte* p1, sbyte* p2, void* p3, void* p4);
    /// <summary>
    /// Returns int given an int and a ulong after the factory pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int esk(FsRestoreNTObjectsFactory* p0, int p1, ulong p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ess(FsRestoreNTObject* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int eud(FsRestoreFile* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int eue(FsRestoreFile* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void euy(FsRestoreDirectory* p0);
    /// <summary>
    /// Static, so one copy is shared by all callers and threads. It starts false until assigned,
    /// and these declarations add no synchronization around it.
    /// </summary>
    internal static bool bsx;
    /// <summary>
    /// Starts at 0 until assigned.
    /// </summary>
    internal static uint cof;
    /// <summary>
    /// A void* field starts null and keeps nothing alive: the garbage collector neither tracks nor
    /// moves what it points to, so it must hold native memory, or memory pinned for as long as the
    /// pointer is kept.
    /// </summary>
    internal static void* cog;
    internal static uint coh;
    /// <summary>
    /// Starts false until assigned, like bsx.
    /// </summary>
    internal static bool cok;
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ffd(CVPlatformInfo* p0);
    /// <summary>
    /// Takes a WideString object and returns nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ffg(stlp_std.WideString* p0);
    /// <summary>
    /// Takes a NarrowString object and returns nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ffk(stlp_std.NarrowString* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void ffo(void* p0);
    /// <summary>
    /// Returns raw one-byte text. new string(sbyte*) copies it into a managed string, reading up to
    /// the first zero byte, and gives an empty string for a null pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* fgr(stlp_std.NarrowString* p0);
    /// <summary>
    /// Same signature as fgr and fhx: all three take a NarrowString and return sbyte*, so the
    /// compiler does not distinguish them.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* fgs(stlp_std.NarrowString* p0);
    /// <summary>
    /// ulong result. Narrowing it to int unchecked keeps only the low 32 bits; for example,
    /// 4294967296 becomes 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern ulong fgu(stlp_std.NarrowString* p0);
    /// <summary>
    /// Matches fgu except that it takes a WideString.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern ulong fhg(stlp_std.WideString* p0);
    /// <summary>
    /// Four sbyte* arguments and an int result; each pointer needs its own native or pinned byte
    /// buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int fhn(sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* fhx(stlp_std.NarrowString* p0);
    /// <summary>
    /// Returns char*. new string(char*) copies the two-byte text up to the first zero char into a
    /// managed string.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern char* fhy(stlp_std.WideString* p0);
    /// <summary>
    /// fii (char*) and fik (sbyte*) share one shape, two text pointers and a ulong returning int,
    /// and differ only in character width.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int fii(char* p0, char* p1, ulong p2);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int fik(sbyte* p0, sbyte* p1, ulong p2);
    /// <summary>
    /// fim takes char* and fio takes sbyte*; both return a ulong.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern ulong fim(char* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern ulong fio(sbyte* p0);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void fmj(CVPI_FileSystemAgent* p0);
    /// <summary>
    /// Bears the C library free signature. Under that contract, a pointer may be passed once and
    /// only if it came from the matching native allocator, never from Marshal.AllocHGlobal or a
    /// fixed managed buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void free(void* p0);
    /// <summary>
    /// Returns sbyte* given a text pointer and an int.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern sbyte* gkl(sbyte* p0, int p1);
    /// <summary>
    /// Bears the C library toupper signature: the character travels as int, so a byte is widened
    /// going in and cast back coming out, as in (sbyte)toupper(c).
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern int toupper(int p0);
}
