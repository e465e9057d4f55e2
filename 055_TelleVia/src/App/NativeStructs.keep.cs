/*
 * Declares value types that mirror native C++ classes by size alone. None has fields, so each
 * carries only the fixed byte count set by StructLayout. That is enough for managed code to
 * allocate them, copy them, pass pointers to them and step through arrays of them with the right
 * stride, while their contents stay unreadable from C#. The types share no state and have no
 * members, so no call order applies. Every Size in this file is a multiple of 8, and the byte
 * counts are the only thing these declarations define.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App
{
    /// <summary>
    /// An empty struct would otherwise have a sizeof of 1; Size = 296 makes sizeof(BackupSetInfo)
    /// 296, so a block of four needs 4 × 296 = 1184 bytes. UnsafeValueType marks the type as
    /// holding an unmanaged buffer that might overflow, so the runtime guards stack copies of it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 296)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct BackupSetInfo { }

    /// <summary>
    /// This type has no UnsafeValueType, unlike the one above. Only the types that list that
    /// attribute get the overflow marking, so adding or removing it changes how stack copies are
    /// treated, not the 144-byte size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 144)]
    [NativeCppClass]
    internal struct BackupsetSCPolicyAssociation { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct CIServerInfo { }

    /// <summary>
    /// Pointer arithmetic on a Client pointer advances 432 bytes per element, so element 2 starts
    /// at byte offset 2 × 432 = 864 from the first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 432)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct Client { }

    [StructLayout(LayoutKind.Sequential, Size = 224)]
    [NativeCppClass]
    internal struct ClientInfo { }

    /// <summary>
    /// ClientProps is the largest type here. Passing it by value copies all 1768 bytes, while
    /// passing a pointer or ref moves only an address.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 1768)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct ClientProps { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct CloudConnectorPseudoClientProperties { }

    [StructLayout(LayoutKind.Sequential, Size = 152)]
    [NativeCppClass]
    internal struct ClusterClientProperties { }

    /// <summary>
    /// Sequential layout with no fields leaves the whole 360 bytes as one opaque span. C# code
    /// cannot reach any part of it by member name, only through raw memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 360)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct CommonBackupSetProps { }

    [StructLayout(LayoutKind.Sequential, Size = 176)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct ComponentInfo { }

    [StructLayout(LayoutKind.Sequential, Size = 176)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct DAGMemberServer { }

    [StructLayout(LayoutKind.Sequential, Size = 192)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct DAGPseudoClientProperties { }

    [StructLayout(LayoutKind.Sequential, Size = 176)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct DAGSetup { }

    [StructLayout(LayoutKind.Sequential, Size = 208)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct DB2BackupSetProps { }

    /// <summary>
    /// At 120 bytes this is the smallest Size in the file. default(DB2PseudoClientProperties) is
    /// 120 zero bytes, as for every type here, since there are no fields to initialize.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 120)]
    [NativeCppClass]
    internal struct DB2PseudoClientProperties { }

    [StructLayout(LayoutKind.Sequential, Size = 160)]
    [NativeCppClass]
    internal struct DLPProperties { }

    [StructLayout(LayoutKind.Sequential, Size = 152)]
    [NativeCppClass]
    internal struct DLPRMProperties { }

    [StructLayout(LayoutKind.Sequential, Size = 392)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct DataClassificationProperties { }

    [StructLayout(LayoutKind.Sequential, Size = 232)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct DataInterface { }

    [StructLayout(LayoutKind.Sequential, Size = 144)]
    [NativeCppClass]
    internal struct DataInterfacePair { }

    /// <summary>
    /// DataMigratorProp and ExchangeArchiverProp both have Size 808, so a sizeof comparison alone
    /// cannot tell them apart. C# still treats them as distinct types that do not convert into each
    /// other.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 808)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct DataMigratorProp { }

    [StructLayout(LayoutKind.Sequential, Size = 344)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct DataMigratorSubclientProp { }

    [StructLayout(LayoutKind.Sequential, Size = 144)]
    [NativeCppClass]
    internal struct DataPathsForSubclient { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct Db2Prop { }

    [StructLayout(LayoutKind.Sequential, Size = 144)]
    [NativeCppClass]
    internal struct Db2SubclientProp { }

    [StructLayout(LayoutKind.Sequential, Size = 144)]
    [NativeCppClass]
    internal struct DeDuplicationProperty { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct DeduplicationDetails { }

    [StructLayout(LayoutKind.Sequential, Size = 152)]
    [NativeCppClass]
    internal struct DesktopGuiProperties { }

    [StructLayout(LayoutKind.Sequential, Size = 136)]
    [NativeCppClass]
    internal struct EntityActivityControl { }

    /// <summary>
    /// EntityItem and IdName share 208 bytes and the UnsafeValueType marking. Equal declarations
    /// say nothing about equal native contents; only the byte count is fixed here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 208)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct EntityItem { }

    [StructLayout(LayoutKind.Sequential, Size = 160)]
    [NativeCppClass]
    internal struct EntitySecurity { }

    [StructLayout(LayoutKind.Sequential, Size = 808)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct ExchangeArchiverProp { }

    [StructLayout(LayoutKind.Sequential, Size = 152)]
    [NativeCppClass]
    internal struct ExchangeArchiverSubclientProp { }

    [StructLayout(LayoutKind.Sequential, Size = 184)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct ExchangeBackupSetProps { }

    [StructLayout(LayoutKind.Sequential, Size = 224)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct ExchangeDBInfo { }

    /// <summary>
    /// ExchangeDBProp and FileReplicationBackupSetProps both have Size 600. Code that picks a type
    /// by size would find both, so the type must be chosen by name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 600)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct ExchangeDBProp { }

    [StructLayout(LayoutKind.Sequential, Size = 136)]
    [NativeCppClass]
    internal struct ExchangeDBSubclientProp { }

    /// <summary>
    /// 976 = 122 × 8, in keeping with the multiple-of-8 rule. A change that breaks that rule alters
    /// the spacing of these values in any array.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 976)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct ExchangeMBProp { }

    [StructLayout(LayoutKind.Sequential, Size = 704)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct ExchangePublicFolderProp { }

    [StructLayout(LayoutKind.Sequential, Size = 144)]
    [NativeCppClass]
    internal struct ExchangePublicFolderSubclientProp { }

    [StructLayout(LayoutKind.Sequential, Size = 528)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct ExchangeSpecificSubclientInfo { }

    [StructLayout(LayoutKind.Sequential, Size = 320)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FLRProperties { }

    [StructLayout(LayoutKind.Sequential, Size = 208)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FSBackupSetProps { }

    [StructLayout(LayoutKind.Sequential, Size = 400)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FSDataMigratorProperties { }

    [StructLayout(LayoutKind.Sequential, Size = 392)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FSDataMigratorSubclientProp { }

    [StructLayout(LayoutKind.Sequential, Size = 160)]
    [NativeCppClass]
    internal struct FSDataRulesMigratorInfo { }

    [StructLayout(LayoutKind.Sequential, Size = 144)]
    [NativeCppClass]
    internal struct FSSubclientProp { }

    [StructLayout(LayoutKind.Sequential, Size = 136)]
    [NativeCppClass]
    internal struct FWTrivialConfig { }

    [StructLayout(LayoutKind.Sequential, Size = 216)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FastraxForExchProp { }

    /// <summary>
    /// Like ComponentInfo, DAGMemberServer and DAGSetup, FilePath is 176 bytes. No string or path
    /// field is visible from C#, so nothing here can be read as text without raw memory access.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 176)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FilePath { }

    [StructLayout(LayoutKind.Sequential, Size = 600)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FileReplicationBackupSetProps { }

    [StructLayout(LayoutKind.Sequential, Size = 160)]
    [NativeCppClass]
    internal struct FileSystemSubclient { }

    [StructLayout(LayoutKind.Sequential, Size = 136)]
    [NativeCppClass]
    internal struct FilterOptions { }

    [StructLayout(LayoutKind.Sequential, Size = 192)]
    [NativeCppClass]
    internal struct FireWallConfiguration { }

    [StructLayout(LayoutKind.Sequential, Size = 208)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FireWallOutGoingRouteOptions { }

    [StructLayout(LayoutKind.Sequential, Size = 200)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FirewallOptions { }

    [StructLayout(LayoutKind.Sequential, Size = 184)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct FirewallOutGoingRoutes { }

    [StructLayout(LayoutKind.Sequential, Size = 144)]
    [NativeCppClass]
    internal struct FirewallTPPM { }

    [StructLayout(LayoutKind.Sequential, Size = 136)]
    [NativeCppClass]
    internal struct FirewallTPPMProxyInformation { }

    [StructLayout(LayoutKind.Sequential, Size = 136)]
    [NativeCppClass]
    internal struct FirewallTrivialDetails { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct GranADProperties { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct GranularADSubclientProp { }

    [StructLayout(LayoutKind.Sequential, Size = 160)]
    [NativeCppClass]
    internal struct GroupAssociation { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct GroupAssociationReq { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct HyperV { }

    /// <summary>
    /// IDAInfo is 408 bytes yet has no UnsafeValueType, while smaller types such as FilePath carry
    /// it. The attribute follows each declaration, not the size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 408)]
    [NativeCppClass]
    internal struct IDAInfo { }

    [StructLayout(LayoutKind.Sequential, Size = 208)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct IdName { }

    [StructLayout(LayoutKind.Sequential, Size = 152)]
    [NativeCppClass]
    internal struct InformixSubclientProp { }

    [StructLayout(LayoutKind.Sequential, Size = 176)]
    [NativeCppClass]
    internal struct InstanceInfo { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct KeyInfoList { }

    /// <summary>
    /// An array of ten LNDMSubclientProp values spans 10 × 384 = 3840 bytes. Changing Size shifts
    /// every later element, so buffers sized from sizeof must be recomputed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 384)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct LNDMSubclientProp { }

    [StructLayout(LayoutKind.Sequential, Size = 368)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct LotuesNotesCommonProp { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct LotuesNotesDocSubclientProp { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct LotusNotesBackupSetProps { }

    [StructLayout(LayoutKind.Sequential, Size = 232)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct LotusNotesDBInfo { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [NativeCppClass]
    internal struct LotusNotesDBSubclientProp { }

    /// <summary>
    /// LotusNotesDocProperties is 200 bytes, the same as FirewallOptions. Both carry
    /// UnsafeValueType, and they remain unrelated types in C#.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 200)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct LotusNotesDocProperties { }

    /// <summary>
    /// Like every type here, this one is internal, so only code in this assembly can declare
    /// variables of it or take its sizeof (136).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 136)]
    [NativeCppClass]
    internal struct LotusNotesSubclientProp { }
}
