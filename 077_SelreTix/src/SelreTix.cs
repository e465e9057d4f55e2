/*
 * Declares two int-backed enumerations of numeric codes: CvAppType, with application type codes
 * from 0 to 1041, and SRMAdvisoryType, with advisory codes that fill 10000 through 10112 without a
 * gap. Neither enum has methods or state. Code converts between a name and its integer by casting,
 * so each member's explicit value matters and its place in the list does not. CvAppType has three
 * pairs of names that share one value, while SRMAdvisoryType has no shared values and no member
 * equal to zero.
 */
namespace SelreTix {
    /// <summary>
    /// Members are listed out of numeric order, and each one sets its value explicitly, so
    /// reordering, inserting or removing lines never changes another member's number. Values fall
    /// into four bands: 0–128, 600–607, 650–652 and 1000–1041. Casting an int that no member uses,
    /// such as (CvAppType)49, still succeeds without error, and Enum.IsDefined is the check that
    /// reports whether the number has a name. Both the APP_TYPE_ and APPTYPE_ name prefixes occur,
    /// and Enum.Parse matches names case-sensitively by default.
    /// </summary>
    public enum CvAppType {
        /// <summary>
        /// This band is listed as 1039, 1019, 1021, 1038, 1041 and 1000, so reading neighbouring
        /// lines does not give the next free number: scan the values before adding one. On every
        /// member, the hex comment repeats the decimal value, for example 1039 is 0x40F.
        /// </summary>
        APP_TYPE_ADV_IDA = 1039,// 0x0000040F
        APP_TYPE_VAULT_TRACKER = 1019,// 0x000003FB
        APP_TYPE_DATA_ENCRYPTION = 1021,// 0x000003FD
        APP_TYPE_CC_READY_CHK = 1038,// 0x0000040E
        APP_TYPE_SELECTIVE_DELETION = 1041,// 0x00000411
        APP_TYPE_COMMSRVMGMT = 1000,// 0x000003E8
        /// <summary>
        /// The 650–652 band counts downward in the listing. 651 and 652 sit above 650, so a new
        /// neighbour's value must be checked against the whole band.
        /// </summary>
        APPTYPE_SRM_NETWARE_PROXY = 652,// 0x0000028C
        APPTYPE_SRM_NAS_PROXY = 651,// 0x0000028B
        APPTYPE_SRM_ORACLE_PROXY = 650,// 0x0000028A
        /// <summary>
        /// The 600–607 band is contiguous. 604, for example, sits between 603 and 605 with nothing
        /// skipped.
        /// </summary>
        APPTYPE_SRM_SHAREPOINT = 607,// 0x0000025F
        APPTYPE_SRM_EXCHG = 606,// 0x0000025E
        APPTYPE_SRM_UNIXFS = 605,// 0x0000025D
        APPTYPE_SRM_NETWARE = 604,// 0x0000025C
        APPTYPE_SRM_NAS = 603,// 0x0000025B
        APPTYPE_SRM_SQL = 602,// 0x0000025A
        APPTYPE_SRM_ORACLE = 601,// 0x00000259
        APPTYPE_SRM_WINFS = 600,// 0x00000258
        /// <summary>
        /// In the 120–128 band, no member has the value 123, so (CvAppType)123 is an undefined
        /// value: Enum.IsDefined returns false, and ToString gives "123" rather than a name.
        /// </summary>
        APPTYPE_DOCUMENTUM = 128,// 0x00000080
        APPTYPE_FOREIGN_DATA_DISCOVERY_AGENT = 127,// 0x0000007F
        APPTYPE_SYBASE_IQ = 126,// 0x0000007E
        APPTYPE_POSTGRESS = 125,// 0x0000007D
        APPTYPE_OBJECT_SERVER = 124,// 0x0000007C
        APPTYPE_COMMNET_AGENT = 122,// 0x0000007A
        APPTYPE_COMMNET_SERVER = 121,// 0x00000079
        APPTYPE_SHAREPOINT_SEARCH_CONN = 120,// 0x00000078
        /// <summary>
        /// Here 106 is listed before 107, and 105 follows both. Below this point the lines run
        /// downward by value, apart from 81 on the next entry.
        /// </summary>
        APP_TYPE_VMWARE = 106,// 0x0000006A
        APP_TYPE_WORKSTATION_BACKUP = 107,// 0x0000006B
        APP_TYPE_OCI_EXCH_MB_IDA = 105,// 0x00000069
        APP_TYPE_MYSQL = 104,// 0x00000068
        APP_TYPE_DB2_DPF = 103,// 0x00000067
        /// <summary>
        /// 81 appears among the 90s, but its value is explicit, so it still equals 0x51 wherever
        /// the line sits. No member has a value from 94 through 102 or from 108 through 119.
        /// </summary>
        APP_TYPE_MSSQL = 81,// 0x00000051
        APP_TYPE_CONTENT_INDEXING_IDA = 93,// 0x0000005D
        APP_TYPE_FILE_REPLICATION_UNIX_IDA = 92,// 0x0000005C
        APP_TYPE_DPM_AGENT = 91,// 0x0000005B
        APP_TYPE_NOTES_DOC_DATA_MIGRATOR = 90,// 0x0000005A
        APP_TYPE_SPP_DATA_MIGRATOR = 89,// 0x00000059
        APP_TYPE_CENTERA = 88,// 0x00000058
        APP_TYPE_PROXYHOST_IMAGELEVEL_UNIX = 87,// 0x00000057
        APP_TYPE_LINUX_OES_FS = 86,// 0x00000056
        APP_TYPE_DATA_CLASSIFICATION_IDA = 85,// 0x00000055
        APP_TYPE_FILE_REPLICATION_IDA = 84,// 0x00000054
        APP_TYPE_NETWARE_FS_DATA_MIGRATOR = 83,// 0x00000053
        APP_TYPE_XCHG_PUB_FLDR_DATA_MIGRATOR = 82,// 0x00000052
        APP_TYPE_ORACLE_RAC = 80,// 0x00000050
        APP_TYPE_SAP_FOR_SAPDB = 79,// 0x0000004F
        APP_TYPE_MS_SHAREPOINTV2_DOC = 78,// 0x0000004E
        APP_TYPE_UNIX_LOTUSNOTES6_DB = 77,// 0x0000004D
        APP_TYPE_PROXYHOST_IMAGELEVEL = 76,// 0x0000004C
        APP_TYPE_IMAGE_UNIXFS_IDA = 75,// 0x0000004B
        APP_TYPE_FREE_BSD = 74,// 0x0000004A
        APP_TYPE_NTAP_DATA_MIGRATOR = 73,// 0x00000049
        APP_TYPE_RECOVERY_DIRECTOR = 72,// 0x00000048
        APP_TYPE_GROUPWISEDB = 71,// 0x00000047
        APP_TYPE_SQL_SERVER_YUKON = 70,// 0x00000046
        /// <summary>
        /// This member and the next both equal 69, so they compare equal and are interchangeable at
        /// runtime. Enum.Parse on either name yields 69. ToString on the value 69 may return either
        /// name, so code must not rely on which one comes back. Two case labels using these names
        /// in one switch are a compile error, because the constants are duplicates.
        /// </summary>
        APP_TYPE_MS_SHAREPOINTV2_DB = 69,// 0x00000045
        APP_TYPE_SHAREPOINT_V2 = 69,// 0x00000045
        APP_TYPE_MS_EXCHANGE_ARCHIVER_55 = 68,// 0x00000044
        APP_TYPE_MS_EXCHANGE_ARCHIVER = 67,// 0x00000043
        APP_TYPE_UNIX_FS_DATA_MIGRATOR = 66,// 0x00000042
        APP_TYPE_IMAGE_WINFS_IDA = 65,// 0x00000041
        APP_TYPE_SGI_FS = 64,// 0x00000040
        APP_TYPE_APPLEMAC_FS = 63,// 0x0000003F
        /// <summary>
        /// APP_TYPE_DB2_UNIX and APP_TYPE_UNIX_DB2 both equal 62, with the same effects on
        /// ToString, Parse and switch labels as the pair at 69.
        /// </summary>
        APP_TYPE_DB2_UNIX = 62,// 0x0000003E
        APP_TYPE_UNIX_DB2 = 62,// 0x0000003E
        APP_TYPE_SAP = 61,// 0x0000003D
        APP_TYPE_NOTES6_DOC = 60,// 0x0000003C
        APP_TYPE_NOTES6_DB = 59,// 0x0000003B
        APP_TYPE_MS_WINFS_DATA_MIGRATOR = 58,// 0x0000003A
        APP_TYPE_EX55_DATA_MIGRATOR = 57,// 0x00000039
        APP_TYPE_TITANIUM_DATA_MIGRATOR = 56,// 0x00000038
        APP_TYPE_TITANIUM_PUBLIC_FOLDER = 55,// 0x00000037
        APP_TYPE_TITANIUM_MAILBOX = 54,// 0x00000036
        APP_TYPE_TITANIUM_DB = 53,// 0x00000035
        APP_TYPE_UNIX_LOTUSNOTES_DOC = 52,// 0x00000034
        APP_TYPE_UNIX_LOTUSNOTES_DB = 51,// 0x00000033
        /// <summary>
        /// No member has the value 49. Entries jump from APP_TYPE_UNIX_REPLICATION at 50 to
        /// APP_TYPE_SAN_VOL_UNIX at 48.
        /// </summary>
        APP_TYPE_UNIX_REPLICATION = 50,// 0x00000032
        APP_TYPE_SAN_VOL_UNIX = 48,// 0x00000030
        APP_TYPE_REPLICATION = 47,// 0x0000002F
        APP_TYPE_MS_SHAREPOINT_DOC = 46,// 0x0000002E
        APP_TYPE_MS_XCHG_2K_DATA_MIGRATOR = 45,// 0x0000002D
        APP_TYPE_MS_XCHG_2K_WEB_FOLDER = 44,// 0x0000002C
        APP_TYPE_MS_WINDOWS_DOTNET_FS_64 = 43,// 0x0000002B
        APP_TYPE_MS_WINDOWS_DOTNET_FS_32 = 42,// 0x0000002A
        APP_TYPE_GRANULAR_AD = 41,// 0x00000029
        APP_TYPE_UNIX_PROXYHOST = 40,// 0x00000028
        APP_TYPE_SDM = 39,// 0x00000027
        APP_TYPE_UNIX_TRU64_FS_32 = 38,// 0x00000026
        APP_TYPE_DB2 = 37,// 0x00000025
        APP_TYPE_UNIX_TRU_64_FS = 36,// 0x00000024
        APP_TYPE_MS_XCHG_55_PUB_FOLDER = 35,// 0x00000023
        APP_TYPE_MS_WINDOWS_XP_FS_64 = 34,// 0x00000022
        APP_TYPE_MS_WINDOWS_XP_FS_32 = 33,// 0x00000021
        APP_TYPE_MS_SHAREPOINT_DB = 32,// 0x00000020
        APP_TYPE_FASTRAX_XCHG2K_DB = 31,// 0x0000001F
        APP_TYPE_FASTRAX_XCHG2K_MB = 30,// 0x0000001E
        APP_TYPE_LINUX_FS = 29,// 0x0000001D
        APP_TYPE_FASTTRAX_FS = 28,// 0x0000001C
        APP_TYPE_FASTTRAX_XCHANGE_DB = 27,// 0x0000001B
        APP_TYPE_FASTTRAX_XCHANGE_MB = 26,// 0x0000001A
        APP_TYPE_TIMEFINDER_FS = 25,// 0x00000019
        /// <summary>
        /// APP_TYPE_SAN_VOL_WIN2K and APP_TYPE_SERVERLESS share 24, the third aliased pair in this
        /// enum. A lookup keyed by these values gets a single entry for both names.
        /// </summary>
        APP_TYPE_SAN_VOL_WIN2K = 24,// 0x00000018
        APP_TYPE_SERVERLESS = 24,// 0x00000018
        APP_TYPE_ORACLE8I = 23,// 0x00000017
        APP_TYPE_ORACLE8 = 22,// 0x00000016
        APP_TYPE_AIX_FS = 21,// 0x00000015
        APP_TYPE_SOLARIS64_FS = 20,// 0x00000014
        APP_TYPE_SOLARIS32_FS = 19,// 0x00000013
        APP_TYPE_HPUX64_FS = 18,// 0x00000012
        APP_TYPE_HPUX32_FS = 17,// 0x00000011
        APP_TYPE_MSSQLSERVER_2000 = 16,// 0x00000010
        APP_TYPE_W2K_XDB = 15,// 0x0000000F
        APP_TYPE_W2K_XMB = 14,// 0x0000000E
        APP_TYPE_NAS_FS = 13,// 0x0000000D
        APP_TYPE_NW_FILESYSTEM = 12,// 0x0000000C
        APP_TYPE_W2000_FILESYSTEM = 11,// 0x0000000B
        APP_TYPE_NDS_FILESYSTEM = 10,// 0x0000000A
        APP_TYPE_MSEXCHANGE_DATABASE = 9,// 0x00000009
        APP_TYPE_MSEXCHANGE_MAILBOX = 8,// 0x00000008
        APP_TYPE_LOTUSNOTES_DOCUMENT = 7,// 0x00000007
        APP_TYPE_LOTUSNOTES_DATABASE = 6,// 0x00000006
        APP_TYPE_SYBASE = 5,// 0x00000005
        APP_TYPE_SQL = 4,// 0x00000004
        APP_TYPE_INFORMIX = 3,// 0x00000003
        APP_TYPE_ORACLE = 2,// 0x00000002
        APP_TYPE_FILESYSTEM = 1,// 0x00000001
        /// <summary>
        /// Zero is what default(CvAppType) and any unassigned field of this type hold. An
        /// uninitialized value therefore reads as APP_TYPE_ALL, and that reading cannot be told
        /// apart from an explicit assignment.
        /// </summary>
        APP_TYPE_ALL = 0,// 0x00000000
    }
    /// <summary>
    /// Codes run from 10112 down to 10000, one per line, so all 113 members are distinct and
    /// contiguous. Each agent segment in the names takes one unbroken block. No member is zero, so
    /// default(SRMAdvisoryType) has no name, and Enum.IsDefined returns false for it.
    /// </summary>
    public enum SRMAdvisoryType {
        /// <summary>
        /// Names containing _NASAgent_ take 10072 through 10112, 41 codes that form the highest
        /// block. A new code added above it would be 10113.
        /// </summary>
        NT_SRM_ADVISORY_NASAgent_AggVolumeOvercommit = 10112,// 0x00002780
        NT_SRM_ADVISORY_NASAgent_AggVolumeUnavailable = 10111,// 0x0000277F
        NT_SRM_ADVISORY_NASAgent_AggVolumeFullAdvisory = 10110,// 0x0000277E
        NT_SRM_ADVISORY_NASAgent_vFilerNotAvailable = 10109,// 0x0000277D
        NT_SRM_ADVISORY_NASAgent_CelerraGroupMaxQuotaLimitExceeded = 10108,// 0x0000277C
        NT_SRM_ADVISORY_NASAgent_CelerraUserMaxQuotaLimitExceeded = 10107,// 0x0000277B
        NT_SRM_ADVISORY_NASAgent_CelerraQuotaTreeMaxQuotaLimitExceeded = 10106,// 0x0000277A
        NT_SRM_ADVISORY_NASAgent_NetworkFSNotMountedAdvisory = 10105,// 0x00002779
        NT_SRM_ADVISORY_NASAgent_NFSiSCSILUNFS = 10104,// 0x00002778
        NT_SRM_ADVISORY_NASAgent_CelerraNFSShareSPFull = 10103,// 0x00002777
        NT_SRM_ADVISORY_NASAgent_NFSShareFSFull = 10102,// 0x00002776
        NT_SRM_ADVISORY_NASAgent_CelerraNFSShareDMUnavailable = 10101,// 0x00002775
        NT_SRM_ADVISORY_NASAgent_CIFSShareiSCSILUNFS = 10100,// 0x00002774
        NT_SRM_ADVISORY_NASAgent_CelerraCIFSShareSPFull = 10099,// 0x00002773
        NT_SRM_ADVISORY_NASAgent_CIFSShareFSFull = 10098,// 0x00002772
        NT_SRM_ADVISORY_NASAgent_CelerraCIFSShareDMUnavailable = 10097,// 0x00002771
        NT_SRM_ADVISORY_NASAgent_CelerraCIFSShareCIFSServerUnavailable = 10096,// 0x00002770
        NT_SRM_ADVISORY_NASAgent_CIFSShareFileSystemUnavailableAdvisory = 10095,// 0x0000276F
        NT_SRM_ADVISORY_NASAgent_CelerraWrongQuotaForCIFS = 10094,// 0x0000276E
        NT_SRM_ADVISORY_NASAgent_CelerraInvalidChkPointName = 10093,// 0x0000276D
        NT_SRM_ADVISORY_NASAgent_CelerraMaxNestedMountPoints = 10092,// 0x0000276C
        NT_SRM_ADVISORY_NASAgent_FileSystemNotSharedAdvisory = 10091,// 0x0000276B
        NT_SRM_ADVISORY_NASAgent_FileSystemFullAdvisory = 10090,// 0x0000276A
        NT_SRM_ADVISORY_NASAgent_CelerraSPOvercommitAdvisory = 10089,// 0x00002769
        NT_SRM_ADVISORY_NASAgent_CelerraNoDiskVolsAvailableSP = 10088,// 0x00002768
        NT_SRM_ADVISORY_NASAgent_CelerraAutoExtDisabledSP = 10087,// 0x00002767
        NT_SRM_ADVISORY_NASAgent_CelerraStoragePoolFull = 10086,// 0x00002766
        NT_SRM_ADVISORY_NASAgent_CelerraUnassignedMetaVolume = 10085,// 0x00002765
        NT_SRM_ADVISORY_NASAgent_CelerraUnassignedStripeVolume = 10084,// 0x00002764
        NT_SRM_ADVISORY_NASAgent_CelerraUnassignedSliceVolume = 10083,// 0x00002763
        NT_SRM_ADVISORY_NASAgent_CelerraVDMNotReplicating = 10082,// 0x00002762
        NT_SRM_ADVISORY_NASAgent_CelerraPrimaryDMNoStandby = 10081,// 0x00002761
        NT_SRM_ADVISORY_NASAgent_CelerraDMUnavailable = 10080,// 0x00002760
        NT_SRM_ADVISORY_NASAgent_CelerraNotReachable = 10079,// 0x0000275F
        NT_SRM_ADVISORY_NASAgent_NFSShareLogicalVolumeIsFull = 10078,// 0x0000275E
        NT_SRM_ADVISORY_NASAgent_NFSShareLogicalVolumeIsNotAvailable = 10077,// 0x0000275D
        NT_SRM_ADVISORY_NASAgent_CIFSShareLogicalVolumeIsFull = 10076,// 0x0000275C
        NT_SRM_ADVISORY_NASAgent_CIFSShareLogicalVolumeIsNotAvailable = 10075,// 0x0000275B
        NT_SRM_ADVISORY_NASAgent_LogicalVolumeIsNotAvailable = 10074,// 0x0000275A
        NT_SRM_ADVISORY_NASAgent_LogicalVolumeIsFull = 10073,// 0x00002759
        NT_SRM_ADVISORY_NASAgent_FilerIsNotReachable = 10072,// 0x00002758
        /// <summary>
        /// Names containing _OracleAgent_ occupy 10050 through 10071, the 22 codes just below the
        /// NASAgent block.
        /// </summary>
        NT_SRM_ADVISORY_OracleAgent_TableChainedRowsAdvisory = 10071,// 0x00002757
        NT_SRM_ADVISORY_OracleAgent_TableTooManyIndexesAdvisory = 10070,// 0x00002756
        NT_SRM_ADVISORY_OracleAgent_TablespaceUserDataInSystemAdvisory = 10069,// 0x00002755
        NT_SRM_ADVISORY_OracleAgent_UserSystemTablespaceAsDefaultAdvisory = 10068,// 0x00002754
        NT_SRM_ADVISORY_OracleAgent_UserTempTablespaceAsPermanentAdvisory = 10067,// 0x00002753
        NT_SRM_ADVISORY_OracleAgent_InstanceAverageWaitAdvisory = 10066,// 0x00002752
        NT_SRM_ADVISORY_OracleAgent_InstanceNotEnoughRedoSpaceAdvisory = 10065,// 0x00002751
        NT_SRM_ADVISORY_OracleAgent_SegmentTooManyExtentsAdvisory = 10064,// 0x00002750
        NT_SRM_ADVISORY_OracleAgent_TablespaceNoFreeSpaceAdvisory = 10063,// 0x0000274F
        NT_SRM_ADVISORY_OracleAgent_TablespaceBothRollbackAndData = 10062,// 0x0000274E
        NT_SRM_ADVISORY_OracleAgent_TablespaceUnlimitedExtension = 10061,// 0x0000274D
        NT_SRM_ADVISORY_OracleAgent_InstanceNoAssm = 10060,// 0x0000274C
        NT_SRM_ADVISORY_OracleAgent_InstanceNoAutoUndo = 10059,// 0x0000274B
        NT_SRM_ADVISORY_OracleAgent_InstanceNoArchivelogMode = 10058,// 0x0000274A
        NT_SRM_ADVISORY_OracleAgent_SystemTablespaceHasRollback = 10057,// 0x00002749
        NT_SRM_ADVISORY_OracleAgent_DatabaseDictionaryManagedAdvisory = 10056,// 0x00002748
        NT_SRM_ADVISORY_OracleAgent_DatabaseNoSpfileAdvisory = 10055,// 0x00002747
        NT_SRM_ADVISORY_OracleAgent_DatabasePublicExecutePrivileges = 10054,// 0x00002746
        NT_SRM_ADVISORY_OracleAgent_DatabaseUnlimitedLoginAttempts = 10053,// 0x00002745
        NT_SRM_ADVISORY_OracleAgent_DatabasePublicSystemPrivileges = 10052,// 0x00002744
        NT_SRM_ADVISORY_OracleAgent_DatabaseGuessablePasswords = 10051,// 0x00002743
        NT_SRM_ADVISORY_OracleAgent_DatabaseTooFewControlFiles = 10050,// 0x00002742
        /// <summary>
        /// Names containing _ExchAgent_ occupy 10045 through 10049.
        /// </summary>
        NT_SRM_ADVISORY_ExchAgent_DiskSpaceLimited = 10049,// 0x00002741
        NT_SRM_ADVISORY_ExchAgent_LowMemoryAdvisory = 10048,// 0x00002740
        NT_SRM_ADVISORY_ExchAgent_ClusterFailureAdvisory = 10047,// 0x0000273F
        NT_SRM_ADVISORY_ExchAgent_ExcessiveCPUUtilization = 10046,// 0x0000273E
        NT_SRM_ADVISORY_ExchAgent_FailingMonitoringServices = 10045,// 0x0000273D
        /// <summary>
        /// Only two names contain _NetwareAgent_: 10043 and 10044.
        /// </summary>
        NT_SRM_ADVISORY_NetwareAgent_UserLimit = 10044,// 0x0000273C
        NT_SRM_ADVISORY_NetwareAgent_PoolIsFull = 10043,// 0x0000273B
        /// <summary>
        /// Names containing _SQLAgent_ occupy 10032 through 10042.
        /// </summary>
        NT_SRM_ADVISORY_SQLAgent_ExtentScanFragForIdxExceedsLimit = 10042,// 0x0000273A
        NT_SRM_ADVISORY_SQLAgent_LogicalScanFragForIdxExceedsLimit = 10041,// 0x00002739
        NT_SRM_ADVISORY_SQLAgent_DatabaseInSingleUserMode = 10040,// 0x00002738
        NT_SRM_ADVISORY_SQLAgent_TornPagesDetectedAdvisory = 10039,// 0x00002737
        NT_SRM_ADVISORY_SQLAgent_SimpleRecoveryMode = 10038,// 0x00002736
        NT_SRM_ADVISORY_SQLAgent_DatabaseLogNotBackedUp = 10037,// 0x00002735
        NT_SRM_ADVISORY_SQLAgent_DatabaseNotBackedUpAdvisory = 10036,// 0x00002734
        NT_SRM_ADVISORY_SQLAgent_AutoCloseIsEnabled = 10035,// 0x00002733
        NT_SRM_ADVISORY_SQLAgent_AutoShrinkIsEnabled = 10034,// 0x00002732
        NT_SRM_ADVISORY_SQLAgent_AutoUpdateStatisticIsDisabled = 10033,// 0x00002731
        NT_SRM_ADVISORY_SQLAgent_AutoCreateStatisticIsDisabled = 10032,// 0x00002730
        /// <summary>
        /// Names containing _FSAgent_ occupy 10022 through 10031. These are separate from the
        /// _UXFSAgent_ names below, which use 10009 through 10021.
        /// </summary>
        NT_SRM_ADVISORY_FSAgent_QuotasDisabled = 10031,// 0x0000272F
        NT_SRM_ADVISORY_FSAgent_GroupHardLimitExceeded = 10030,// 0x0000272E
        NT_SRM_ADVISORY_FSAgent_GroupSoftLimitExceeded = 10029,// 0x0000272D
        NT_SRM_ADVISORY_FSAgent_UserHardLimitExceeded = 10028,// 0x0000272C
        NT_SRM_ADVISORY_FSAgent_UserSoftLimitExceeded = 10027,// 0x0000272B
        NT_SRM_ADVISORY_FSAgent_SoftwareFWNotInstalled = 10026,// 0x0000272A
        NT_SRM_ADVISORY_FSAgent_AVNotInstalled = 10025,// 0x00002729
        NT_SRM_ADVISORY_FSAgent_AutoUpdateDisabled = 10024,// 0x00002728
        NT_SRM_ADVISORY_FSAgent_DiskIsNotUsed = 10023,// 0x00002727
        NT_SRM_ADVISORY_FSAgent_VolumeIsFull = 10022,// 0x00002726
        /// <summary>
        /// In this block the name parts BHLQ, BSLQ, FCHLQ and FCSLQ each come in a User and a Group
        /// form, with the Group form one above the User form. For example, UserExceededBHLQ is
        /// 10020 and GroupExceededBHLQ is 10021.
        /// </summary>
        NT_SRM_ADVISORY_UXFSAgent_GroupExceededBHLQ = 10021,// 0x00002725
        NT_SRM_ADVISORY_UXFSAgent_UserExceededBHLQ = 10020,// 0x00002724
        NT_SRM_ADVISORY_UXFSAgent_GroupExceededBSLQ = 10019,// 0x00002723
        NT_SRM_ADVISORY_UXFSAgent_UserExceededBSLQ = 10018,// 0x00002722
        NT_SRM_ADVISORY_UXFSAgent_GroupExceededFCHLQ = 10017,// 0x00002721
        NT_SRM_ADVISORY_UXFSAgent_UserExceededFCHLQ = 10016,// 0x00002720
        NT_SRM_ADVISORY_UXFSAgent_GroupExceededFCSLe = 10015,// 0x0000271F
        NT_SRM_ADVISORY_UXFSAgent_UserExceededFCSLQ = 10014,// 0x0000271E
        NT_SRM_ADVISORY_UXFSAgent_LogicalVolumeOffline = 10013,// 0x0000271D
        NT_SRM_ADVISORY_UXFSAgent_VolumeGroupOffline = 10012,// 0x0000271C
        NT_SRM_ADVISORY_UXFSAgent_LogicalVolumeAlmostFull = 10011,// 0x0000271B
        NT_SRM_ADVISORY_UXFSAgent_PartitionAlmostFull = 10010,// 0x0000271A
        NT_SRM_ADVISORY_UXFSAgent_UnusedDiskSpace = 10009,// 0x00002719
        /// <summary>
        /// Names containing _SPAgent_ take 10000 through 10008, the lowest block.
        /// </summary>
        NT_SRM_ADVISORY_SPAgent_VSRecycleBinCUDisabled = 10008,// 0x00002718
        NT_SRM_ADVISORY_SPAgent_VSRecycleBinDisabled = 10007,// 0x00002717
        NT_SRM_ADVISORY_SPAgent_SCNoUsageQuota = 10006,// 0x00002716
        NT_SRM_ADVISORY_SPAgent_SCQuotaSizeExceeded = 10005,// 0x00002715
        NT_SRM_ADVISORY_SPAgent_ContentDBSiteWarning = 10004,// 0x00002714
        NT_SRM_ADVISORY_SPAgent_SiteDBOffline = 10003,// 0x00002713
        NT_SRM_ADVISORY_SPAgent_ULNotEnabled = 10002,// 0x00002712
        NT_SRM_ADVISORY_SPAgent_UAPNotEnabled = 10001,// 0x00002711
        /// <summary>
        /// 10000 is the smallest value, and the hex comment 0x2710 repeats it.
        /// </summary>
        NT_SRM_ADVISORY_SPAgent_InvalidCfg = 10000,// 0x00002710
    }
}
