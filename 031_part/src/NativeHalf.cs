// The native half of the entity-vector module (031 + 032): its native types and entry points, declared from the call sites; no bodies.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace App
{
    /// <summary>
    /// ActivityControlOptions has no managed fields. Size = 136 makes the runtime reserve exactly
    /// 136 bytes, so sizeof returns 136 and an ActivityControlOptions* steps 136 bytes per element:
    /// p + 3 lands 408 bytes past p. NativeCppClass marks the struct as a native C++ class, so its
    /// contents are read and written only by native code. The figure must equal the native class's
    /// size. A smaller one makes strides and copies fall short of each element, and a larger one
    /// runs into the next element.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 136)]
    internal unsafe struct ActivityControlOptions { }
    /// <summary>
    /// Size = 184, so element k of an AppTypePatchStatus* sits 184 × k bytes in: index 2 starts at
    /// byte 368. SameAddressAox works on the separate AppTypePatchStatusSlot type, not on this
    /// struct.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 184)]
    internal unsafe struct AppTypePatchStatus { }
    /// <summary>
    /// Size = 240 bytes. A C# default value or stack local of this type holds 240 zero bytes, and
    /// no native constructor runs on it, so it is not a constructed native object.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 240)]
    internal unsafe struct AttributeInfo { }
    /// <summary>
    /// Size = 248, eight bytes more than AttributeInfo. The two are distinct types, so an
    /// AttributeInfo* and an AttributeInfoEx* never convert without an explicit cast, and each has
    /// its own Slot and Allocator companions.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 248)]
    internal unsafe struct AttributeInfoEx { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
    internal unsafe struct Capabilities { }
    /// <summary>
    /// Size = 128, the same figure as PortRange. The two are still separate types, so code cannot
    /// pass one where the other is expected without a cast. Five contiguous elements span 640
    /// bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 128)]
    internal unsafe struct MemberServer { }
    /// <summary>
    /// Size = 240, equal to AttributeInfo, though the types are unrelated to the compiler. Element
    /// 1 of an OpWindowRule* begins at byte 240.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 240)]
    internal unsafe struct OpWindowRule { }
    /// <summary>
    /// Size = 184 bytes: three in a row span 552.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 184)]
    internal unsafe struct OracleDataFile { }
    /// <summary>
    /// Size = 192, eight bytes more than OracleDataFile. Pointer arithmetic uses each type's own
    /// figure, so the two strides drift apart by 8 bytes per element.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 192)]
    internal unsafe struct OracleTableSpaceInfo { }
    /// <summary>
    /// Size = 128 bytes per PortRange, so index 4 of a PortRange* starts at byte 512.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 128)]
    internal unsafe struct PortRange { }
    /// <summary>
    /// Size = 328, shared with SubClientContents. Element 2 of a RegistryKeyInfo* sits at byte 656.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 328)]
    internal unsafe struct RegistryKeyInfo { }
    /// <summary>
    /// Size = 152 bytes: two RestrictionTo values back to back occupy 304.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 152)]
    internal unsafe struct RestrictionTo { }
    /// <summary>
    /// Size = 136, the same as ActivityControlOptions and DataPathEntity. A SnapVendor* stride is
    /// therefore 136 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 136)]
    internal unsafe struct SnapVendor { }
    /// <summary>
    /// Size = 296 bytes, so element 3 of a SQLFileGroupInfo* begins at byte 888.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 296)]
    internal unsafe struct SQLFileGroupInfo { }
    /// <summary>
    /// Size = 488, one of the larger App types. A by-value copy moves all 488 bytes, and p + 2
    /// lands 976 bytes past p.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 488)]
    internal unsafe struct SQLFileInfo { }
    /// <summary>
    /// Size = 328 bytes. A C# copy of a SubClientContents duplicates the raw bytes only and runs no
    /// native copy constructor.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 328)]
    internal unsafe struct SubClientContents { }
    /// <summary>
    /// Size = 560, the largest type in the App namespace. Four consecutive SubClientInfo elements
    /// span 2240 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 560)]
    internal unsafe struct SubClientInfo { }
    /// <summary>
    /// Size = 376: element 1 at byte 376, element 2 at byte 752.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 376)]
    internal unsafe struct SybaseIQDataspaceInfo { }
    /// <summary>
    /// Size = 160 bytes per ThrottleScheduleOption, so ten contiguous elements take 1600.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 160)]
    internal unsafe struct ThrottleScheduleOption { }
    /// <summary>
    /// Size = 272, shared with Common.FixedStateBlock. A vServer* moves 272 bytes per increment.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 272)]
    internal unsafe struct vServer { }
    /// <summary>
    /// Size = 176, the same as Common.ArrayInterface and CVInstallManager.Dialog. Three elements
    /// span 528 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 176)]
    internal unsafe struct XenServerInfo { }
}
namespace Common
{
    /// <summary>
    /// Size = 176 bytes. Like the App types it carries no managed fields, so managed code can only
    /// hold it, point at it or copy its raw bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 176)]
    internal unsafe struct ArrayInterface { }
    /// <summary>
    /// Size = 272: index 2 of a FixedStateBlock* starts at byte 544.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 272)]
    internal unsafe struct FixedStateBlock { }
}
namespace CvEntities
{
    /// <summary>
    /// Size = 352 bytes, so p + 1 on a ComponentEntity* moves 352 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 352)]
    internal unsafe struct ComponentEntity { }
    /// <summary>
    /// Size = 288, shared with LicenseEntity. Two elements occupy 576 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 288)]
    internal unsafe struct ContentIndexingClusterEntity { }
    /// <summary>
    /// Size = 136. SameAddressApl compares pointers to the DataPathEntitySlot type, not to this
    /// struct.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 136)]
    internal unsafe struct DataPathEntity { }
    /// <summary>
    /// Size = 320, the figure most CvEntities types share. DriveEntity is still its own type, and
    /// SameAddressAov pairs pointers to DriveEntitySlot.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct DriveEntity { }
    /// <summary>
    /// Size = 320 bytes: element 3 of a LibraryEntity* begins at byte 960.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct LibraryEntity { }
    /// <summary>
    /// Size = 288 bytes per LicenseEntity.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 288)]
    internal unsafe struct LicenseEntity { }
    /// <summary>
    /// Size = 320. LMCriteriaEntity and LocationEntity have equal sizes but are not interchangeable
    /// without a cast.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct LMCriteriaEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct LocationEntity { }
    /// <summary>
    /// Size = 320 bytes. A default MediaAgentEntity is 320 zero bytes, and no native constructor
    /// has run on it.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct MediaAgentEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct MediaEntity { }
    /// <summary>
    /// Size = 320 bytes, so five MonitoringPolicyEntity elements span 1600.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct MonitoringPolicyEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct MountPathEntity { }
    /// <summary>
    /// Size = 368, sixteen bytes more than ComponentEntity. Element 2 sits at byte 736.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 368)]
    internal unsafe struct ReviewSetEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct ShelfEntity { }
    /// <summary>
    /// Size = 416, the largest CvEntities type. Two elements span 832 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 416)]
    internal unsafe struct SpareMediaGroupEntity { }
    /// <summary>
    /// Size = 320 bytes per StoragePolicyEntity.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct StoragePolicyEntity { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 320)]
    internal unsafe struct TrackingPolicyEntity { }
    /// <summary>
    /// Size = 336: index 1 of a WebServerEntity* starts at byte 336, index 3 at byte 1008.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 336)]
    internal unsafe struct WebServerEntity { }
}
namespace CVInstallManager
{
    /// <summary>
    /// Size = 128 bytes, so an AddOnComponents* steps 128 bytes, as a PortRange* does.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 128)]
    internal unsafe struct AddOnComponents { }
    /// <summary>
    /// Size = 184 bytes. Three elements take 552.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 184)]
    internal unsafe struct AvailableContentIndexingClusters { }
    /// <summary>
    /// Size = 136 bytes per AvailableWebServers.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 136)]
    internal unsafe struct AvailableWebServers { }
    /// <summary>
    /// Size = 360: element 2 of a ClientsComposition* begins at byte 720.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 360)]
    internal unsafe struct ClientsComposition { }
    /// <summary>
    /// Size = 176 bytes, the same as EDCGroups just below.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 176)]
    internal unsafe struct Dialog { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 176)]
    internal unsafe struct EDCGroups { }
    /// <summary>
    /// Size = 512, the largest CVInstallManager type. Two elements span 1024 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 512)]
    internal unsafe struct PackageInformation { }
    /// <summary>
    /// Size = 264 bytes, so element 4 starts at byte 1056.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 264)]
    internal unsafe struct SIMApplicationInstance { }
}
namespace databrowse
{
    /// <summary>
    /// Size = 224 bytes per AdditionalFlag. Three in a row take 672.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 224)]
    internal unsafe struct AdditionalFlag { }
    /// <summary>
    /// Size = 136 bytes: a Criteria* strides the same as SnapVendor* and DataPathEntity*.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 136)]
    internal unsafe struct Criteria { }
    /// <summary>
    /// Size = 152, shared with App.RestrictionTo. Element 1 sits at byte 152.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 152)]
    internal unsafe struct FilteredBrowseCriteriaValue { }
    /// <summary>
    /// Size = 4, one 32-bit value wide, like App.Capabilities. A FilteredBrowseField* advances four
    /// bytes per step.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
    internal unsafe struct FilteredBrowseField { }
    /// <summary>
    /// Size = 200 bytes: five SelectItem elements span 1000.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 200)]
    internal unsafe struct SelectItem { }
}
namespace Ida
{
    /// <summary>
    /// Size = 168 bytes, so index 2 of a SecurityGroups* is at byte 336.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 168)]
    internal unsafe struct SecurityGroups { }
    /// <summary>
    /// Size = 184 bytes per VHardDisk.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 184)]
    internal unsafe struct VHardDisk { }
    /// <summary>
    /// Size = 216, eighty bytes larger than VMSnapOpReq below. Pointer strides follow each type's
    /// own figure.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 216)]
    internal unsafe struct VMOpReq { }
    /// <summary>
    /// Size = 136 bytes per VMSnapOpReq.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 136)]
    internal unsafe struct VMSnapOpReq { }
}
namespace SRMReports
{
    /// <summary>
    /// Size = 176: two ReportParameterCellNode elements occupy 352 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 176)]
    internal unsafe struct ReportParameterCellNode { }
    /// <summary>
    /// Size = 5704, by far the largest struct here. A by-value copy or stackalloc of one
    /// ReportTemplateNode moves or reserves 5704 bytes, and p + 2 lands 11408 bytes past p.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 5704)]
    internal unsafe struct ReportTemplateNode { }
    /// <summary>
    /// Size = 280 bytes, so element 3 of a ReportWhereClauseLineNode* starts at byte 840.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 280)]
    internal unsafe struct ReportWhereClauseLineNode { }
}
namespace stlp_std
{
    /// <summary>
    /// No Size and no fields, so the runtime gives this struct the one-byte minimum. It carries no
    /// native data that managed code can read: sizeof returns 1 and a pointer to it advances one
    /// byte. The same holds for every Allocator and Ref type in this namespace.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ActivityControlOptionsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AdditionalFlagAllocator { }
    /// <summary>
    /// One byte, like its siblings. AddOnComponentsAllocator and CVInstallManager.AddOnComponents
    /// are unrelated types to the compiler.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AddOnComponentsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ADServerInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AppTypePatchStatusAllocator { }
    /// <summary>
    /// Declared with no size, unlike the 176-byte Common.ArrayInterface it is named after, so the
    /// two have no layout in common.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ArrayInterfaceAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AttributeInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AttributeInfoExAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AvailableContentIndexingClustersAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AvailableWebServersAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BackupSetInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BackupsetSCPolicyAssociationAllocator { }
    /// <summary>
    /// One-byte empty type. Nothing in its declaration ties it to App.Capabilities.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CapabilitiesAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientsCompositionAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ComponentEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ComponentInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ContentIndexingClusterEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CriteriaAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DAGMemberServerAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DataInterfacePairAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DataPathEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DataPathsForSubclientAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DialogAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DriveEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EDCGroupsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EntityItemAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ExchangeSpecificSubclientInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FilteredBrowseCriteriaValueAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FilteredBrowseFieldAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FirewallOutGoingRoutesAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FirewallTPPMAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct GroupAssociationAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IDAInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IdNameAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct InstanceInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LibraryEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LicenseEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LMCriteriaEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LocationEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct LotuesNotesCommonPropAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MediaAgentEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MediaEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MemberServerAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MonitoringPolicyEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct MountPathEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct OpaqueCommonRecordAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct OpWindowRuleAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct OracleDataFileAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct OracleTableSpaceInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PackageInformationAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ParameterCellNodeAllocator { }
    /// <summary>
    /// ParameterCellNodeRef, like UIntRef and the other Ref types, is an empty one-byte struct with
    /// nothing to read from managed code.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ParameterCellNodeRef { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct PortRangeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RegistryKeyInfoAllocator { }
    /// <summary>
    /// ReportTemplateNodeAllocator is a single byte, while the ReportTemplateNode it is named after
    /// is 5704 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ReportTemplateNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ReportTemplateNodeRef { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RestrictionToAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ReviewSetEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SecurityGroupsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SelectItemAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ShelfEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SIMApplicationInstanceAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SnapVendorAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SpareMediaGroupEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SQLFileGroupInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SQLFileInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StoragePolicyEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SubClientContentsAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SubClientInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SubStoreAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SybaseIQDataspaceInfoAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ThrottleScheduleOptionAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct TrackingPolicyEntityAllocator { }
    /// <summary>
    /// UIntAllocator and the UIntRef below are declared like the other empty types, with one byte
    /// and no fields.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct UIntAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct UIntRef { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VHardDiskAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VMOpReqAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VMSnapOpReqAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VMSubClientEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct vServerAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct WebServerEntityAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct WhereClauseLineNodeAllocator { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct WhereClauseLineNodeRef { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct XenServerInfoAllocator { }
}
namespace StlpStd
{
    /// <summary>
    /// __false_type has no fields and no Size, so it occupies one byte and carries no value,
    /// whatever its name suggests.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct __false_type { }
    /// <summary>
    /// The Slot types carry no Size either, so each is a one-byte opaque type. A SameAddress entry
    /// point below takes two pointers to one Slot type, and a pointer to a different Slot type
    /// needs an explicit cast to match.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ActivityControlOptionsSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AppTypePatchStatusSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AttributeInfoExSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AttributeInfoSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BackupSetInfoSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CapabilitiesSlot { }
    /// <summary>
    /// One byte, with no fields. SameAddressAnu takes its two pointers as ClientEntitySlot*.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ClientEntitySlot { }
    /// <summary>
    /// One-byte empty type, paired with itself in SameAddressAnp.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ContentIndexSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DataPathEntitySlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DataPathsForSubclientSlot { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DriveEntitySlot { }
    /// <summary>
    /// EightByteBlock11 is declared without a Size, so managed code sees it as one byte whatever
    /// its name says. sizeof returns 1 and a pointer to it steps one byte. Each numbered block here
    /// is a distinct type, and each is taken by exactly one SameAddress entry point.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock11 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock12 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock13 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock14 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock15 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock16 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock17 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock18 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock19 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock20 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock21 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock22 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock23 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock24 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock25 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock26 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock27 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock28 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock29 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock30 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock31 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock32 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock33 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock34 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock35 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock36 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock37 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock38 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock39 { }
    /// <summary>
    /// EightByteBlock41 follows the same one-byte, field-less pattern and is taken only by
    /// SameAddressAnq.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock41 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock42 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock43 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock44 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock46 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock47 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock48 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock49 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock50 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock51 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock52 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock53 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock54 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock55 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock56 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock58 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock59 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock60 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock61 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock62 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock63 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock64 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock65 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock66 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock67 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock68 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock69 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock70 { }
    /// <summary>
    /// One byte, no fields. SameAddressAow is the entry point declared with EightByteBlock72
    /// pointers.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock72 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock74 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock75 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock76 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock78 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock79 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock80 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock81 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock82 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock83 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock84 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock86 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock90 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock93 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock94 { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock95 { }
    /// <summary>
    /// EightByteBlock96, the last numbered block, is taken by SameAddressApu at the end of Module1.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EightByteBlock96 { }
}
namespace TMMsg
{
    /// <summary>
    /// Size = 232 bytes. Three ADServerInfo elements span 696.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 232)]
    internal unsafe struct ADServerInfo { }
    /// <summary>
    /// Size = 136 bytes per ClientInfo, so index 2 starts at byte 272.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 136)]
    internal unsafe struct ClientInfo { }
    /// <summary>
    /// Size = 536, the largest TMMsg type. Two SubStore elements span 1072 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 536)]
    internal unsafe struct SubStore { }
}
namespace VirtualServer
{
    /// <summary>
    /// Size = 344: p + 1 on a VMSubClientEntity* moves 344 bytes and p + 3 moves 1032.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 344)]
    internal unsafe struct VMSubClientEntity { }
}
unsafe partial class Module1
{
    /// <summary>
    /// MethodImplOptions.Unmanaged with extern means the body is native code built into this
    /// module, not a managed method. SuppressUnmanagedCodeSecurity skips the runtime's security
    /// stack walk on each call into it. The @ prefix lets the C# keyword new serve as the method
    /// name. It takes a ulong and an App.Capabilities* and returns an App.Capabilities*.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern App.Capabilities* @new(ulong p0, App.Capabilities* p1);
    /// <summary>
    /// adhy is a native entry point. Its void* parameter accepts a pointer of any type without a
    /// cast, followed by a ulong. Its behaviour lives entirely in native code.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void adhy(void* p0, ulong p1);
    /// <summary>
    /// SameAddressAml takes two pointers of the one type EightByteBlock11 and returns a bool
    /// computed in native code. Passing pointers to any other block type requires an explicit cast,
    /// so each block type has its own entry point.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAml(StlpStd.EightByteBlock11* p0, StlpStd.EightByteBlock11* p1);
    /// <summary>
    /// Same shape as SameAddressAml, but typed on EightByteBlock12. A call mixing block types fails
    /// to compile.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmm(StlpStd.EightByteBlock12* p0, StlpStd.EightByteBlock12* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmn(StlpStd.EightByteBlock13* p0, StlpStd.EightByteBlock13* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmo(StlpStd.EightByteBlock14* p0, StlpStd.EightByteBlock14* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmp(StlpStd.EightByteBlock15* p0, StlpStd.EightByteBlock15* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmq(StlpStd.EightByteBlock16* p0, StlpStd.EightByteBlock16* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmr(StlpStd.EightByteBlock17* p0, StlpStd.EightByteBlock17* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAms(StlpStd.EightByteBlock18* p0, StlpStd.EightByteBlock18* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmt(StlpStd.EightByteBlock19* p0, StlpStd.EightByteBlock19* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmu(StlpStd.EightByteBlock20* p0, StlpStd.EightByteBlock20* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmv(StlpStd.EightByteBlock21* p0, StlpStd.EightByteBlock21* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmw(StlpStd.EightByteBlock22* p0, StlpStd.EightByteBlock22* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmx(StlpStd.EightByteBlock23* p0, StlpStd.EightByteBlock23* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmy(StlpStd.EightByteBlock24* p0, StlpStd.EightByteBlock24* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAmz(StlpStd.EightByteBlock25* p0, StlpStd.EightByteBlock25* p1);
    /// <summary>
    /// SameAddressAna takes two EightByteBlock26 pointers. The SameAddress entries declared from
    /// here on keep that pattern: two pointers of one type, a bool result.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAna(StlpStd.EightByteBlock26* p0, StlpStd.EightByteBlock26* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnb(StlpStd.EightByteBlock27* p0, StlpStd.EightByteBlock27* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnc(StlpStd.EightByteBlock28* p0, StlpStd.EightByteBlock28* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAne(StlpStd.EightByteBlock29* p0, StlpStd.EightByteBlock29* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnf(StlpStd.EightByteBlock30* p0, StlpStd.EightByteBlock30* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAng(StlpStd.EightByteBlock31* p0, StlpStd.EightByteBlock31* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnh(StlpStd.EightByteBlock32* p0, StlpStd.EightByteBlock32* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAni(StlpStd.EightByteBlock33* p0, StlpStd.EightByteBlock33* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnj(StlpStd.EightByteBlock34* p0, StlpStd.EightByteBlock34* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnk(StlpStd.EightByteBlock35* p0, StlpStd.EightByteBlock35* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnl(StlpStd.EightByteBlock36* p0, StlpStd.EightByteBlock36* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnm(StlpStd.EightByteBlock37* p0, StlpStd.EightByteBlock37* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnn(StlpStd.EightByteBlock38* p0, StlpStd.EightByteBlock38* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAno(StlpStd.EightByteBlock39* p0, StlpStd.EightByteBlock39* p1);
    /// <summary>
    /// SameAddressAnp takes ContentIndexSlot pointers rather than a numbered block type. Both
    /// arguments must be ContentIndexSlot*.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnp(StlpStd.ContentIndexSlot* p0, StlpStd.ContentIndexSlot* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnq(StlpStd.EightByteBlock41* p0, StlpStd.EightByteBlock41* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnr(StlpStd.EightByteBlock42* p0, StlpStd.EightByteBlock42* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAns(StlpStd.EightByteBlock43* p0, StlpStd.EightByteBlock43* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnt(StlpStd.EightByteBlock44* p0, StlpStd.EightByteBlock44* p1);
    /// <summary>
    /// SameAddressAnu is typed on ClientEntitySlot. Like the others, it is resolved only by its
    /// name and pointer type.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnu(StlpStd.ClientEntitySlot* p0, StlpStd.ClientEntitySlot* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnv(StlpStd.EightByteBlock46* p0, StlpStd.EightByteBlock46* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnw(StlpStd.EightByteBlock47* p0, StlpStd.EightByteBlock47* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnx(StlpStd.EightByteBlock48* p0, StlpStd.EightByteBlock48* p1);
    /// <summary>
    /// SameAddressAnz takes two EightByteBlock49 pointers. Callers pick an entry by the exact
    /// pointer type they hold.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAnz(StlpStd.EightByteBlock49* p0, StlpStd.EightByteBlock49* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAoa(StlpStd.EightByteBlock50* p0, StlpStd.EightByteBlock50* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAob(StlpStd.EightByteBlock51* p0, StlpStd.EightByteBlock51* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAoc(StlpStd.EightByteBlock52* p0, StlpStd.EightByteBlock52* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAod(StlpStd.EightByteBlock53* p0, StlpStd.EightByteBlock53* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAoe(StlpStd.EightByteBlock54* p0, StlpStd.EightByteBlock54* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAof(StlpStd.EightByteBlock55* p0, StlpStd.EightByteBlock55* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAog(StlpStd.EightByteBlock56* p0, StlpStd.EightByteBlock56* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAoi(StlpStd.EightByteBlock58* p0, StlpStd.EightByteBlock58* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAoj(StlpStd.EightByteBlock59* p0, StlpStd.EightByteBlock59* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAok(StlpStd.EightByteBlock60* p0, StlpStd.EightByteBlock60* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAol(StlpStd.EightByteBlock61* p0, StlpStd.EightByteBlock61* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAom(StlpStd.EightByteBlock62* p0, StlpStd.EightByteBlock62* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAon(StlpStd.EightByteBlock63* p0, StlpStd.EightByteBlock63* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAoo(StlpStd.EightByteBlock64* p0, StlpStd.EightByteBlock64* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAop(StlpStd.EightByteBlock65* p0, StlpStd.EightByteBlock65* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAoq(StlpStd.EightByteBlock66* p0, StlpStd.EightByteBlock66* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAor(StlpStd.EightByteBlock67* p0, StlpStd.EightByteBlock67* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAos(StlpStd.EightByteBlock68* p0, StlpStd.EightByteBlock68* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAot(StlpStd.EightByteBlock69* p0, StlpStd.EightByteBlock69* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAou(StlpStd.EightByteBlock70* p0, StlpStd.EightByteBlock70* p1);
    /// <summary>
    /// SameAddressAov takes two DriveEntitySlot pointers, not CvEntities.DriveEntity pointers.
    /// Those are a separate 320-byte type.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAov(StlpStd.DriveEntitySlot* p0, StlpStd.DriveEntitySlot* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAow(StlpStd.EightByteBlock72* p0, StlpStd.EightByteBlock72* p1);
    /// <summary>
    /// SameAddressAox works on AppTypePatchStatusSlot*. The 184-byte App.AppTypePatchStatus cannot
    /// be passed without a cast.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAox(StlpStd.AppTypePatchStatusSlot* p0, StlpStd.AppTypePatchStatusSlot* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAoy(StlpStd.EightByteBlock74* p0, StlpStd.EightByteBlock74* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAoz(StlpStd.EightByteBlock75* p0, StlpStd.EightByteBlock75* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApa(StlpStd.EightByteBlock76* p0, StlpStd.EightByteBlock76* p1);
    /// <summary>
    /// SameAddressApb takes two DataPathsForSubclientSlot pointers and returns a bool from native
    /// code.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApb(StlpStd.DataPathsForSubclientSlot* p0, StlpStd.DataPathsForSubclientSlot* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApc(StlpStd.EightByteBlock78* p0, StlpStd.EightByteBlock78* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApd(StlpStd.EightByteBlock79* p0, StlpStd.EightByteBlock79* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApe(StlpStd.EightByteBlock80* p0, StlpStd.EightByteBlock80* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApf(StlpStd.EightByteBlock81* p0, StlpStd.EightByteBlock81* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApg(StlpStd.EightByteBlock82* p0, StlpStd.EightByteBlock82* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAph(StlpStd.EightByteBlock83* p0, StlpStd.EightByteBlock83* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApi(StlpStd.EightByteBlock84* p0, StlpStd.EightByteBlock84* p1);
    /// <summary>
    /// SameAddressApj is typed on AttributeInfoExSlot, separate from the AttributeInfoSlot entry
    /// SameAddressApn.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApj(StlpStd.AttributeInfoExSlot* p0, StlpStd.AttributeInfoExSlot* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApk(StlpStd.EightByteBlock86* p0, StlpStd.EightByteBlock86* p1);
    /// <summary>
    /// SameAddressApl pairs two DataPathEntitySlot pointers. Both one-byte Slot arguments are
    /// passed as raw addresses.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApl(StlpStd.DataPathEntitySlot* p0, StlpStd.DataPathEntitySlot* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApm(StlpStd.CapabilitiesSlot* p0, StlpStd.CapabilitiesSlot* p1);
    /// <summary>
    /// SameAddressApn takes two AttributeInfoSlot pointers and returns a bool.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApn(StlpStd.AttributeInfoSlot* p0, StlpStd.AttributeInfoSlot* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApo(StlpStd.EightByteBlock90* p0, StlpStd.EightByteBlock90* p1);
    /// <summary>
    /// SameAddressApp is typed on BackupSetInfoSlot. Both parameters must share that type.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApp(StlpStd.BackupSetInfoSlot* p0, StlpStd.BackupSetInfoSlot* p1);
    /// <summary>
    /// SameAddressApq takes two ActivityControlOptionsSlot pointers and returns a bool from native
    /// code.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApq(StlpStd.ActivityControlOptionsSlot* p0, StlpStd.ActivityControlOptionsSlot* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApr(StlpStd.EightByteBlock93* p0, StlpStd.EightByteBlock93* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressAps(StlpStd.EightByteBlock94* p0, StlpStd.EightByteBlock94* p1);
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApt(StlpStd.EightByteBlock95* p0, StlpStd.EightByteBlock95* p1);
    /// <summary>
    /// SameAddressApu, the last entry point, takes two EightByteBlock96 pointers. Like every
    /// SameAddress declaration here, it is native, skips the unmanaged-code security walk and
    /// returns a bool.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern bool SameAddressApu(StlpStd.EightByteBlock96* p0, StlpStd.EightByteBlock96* p1);
}
