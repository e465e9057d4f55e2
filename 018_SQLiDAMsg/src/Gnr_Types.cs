/*
 * Declares the enums used by this namespace's message classes: a vendor choice, five
 * backup/restore method kinds, three recovery models, and TagType, a set of numeric tags named
 * after message types. The last seven TagType values equal the ProtoClass numbers on ErrorMessage,
 * AttachDB, AttachDBMsg and the four integrity-check classes, so each tag must change together
 * with its class attribute.
 */
using System.Xml.Serialization;

namespace SQLiDAMsg
{
#pragma warning disable 1591

/// <summary>
/// No member has an explicit value, so PELVEVEL is 0 and ThirdParty is 1. Inserting or reordering
/// members would renumber them; CvBackupRestoreMethodType likewise runs 0 to 4 in declaration
/// order.
/// </summary>
[XmlType(TypeName="BackupVendor")]
public enum BackupVendor
{
    PELVEVEL,
    ThirdParty,
}

[System.Xml.Serialization.XmlTypeAttribute(TypeName="CvBackupRestoreMethodType")]
public enum CvBackupRestoreMethodType
{
    CV_VDI,

    CV_VSS,

    CV_SNAP,

    CV_DDR,

    CV_EDC,
}

/// <summary>
/// Numbering starts at 1, so this enum's default value of 0 matches no named member.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(TypeName="DatabaseRecoveryModel")]
public enum DatabaseRecoveryModel
{
    Full = 1,

    BulkLogged = 2,

    Simple = 3,
}

public enum TagType
{
    SQLiDA_ID = 34,

    Tag_SQLDBBackupInfoRequest = 571924883,

    Tag_SQLDBBackupInfo = 578595164,

    Tag_SQLFileBackupInfo = 571296122,

    Tag_SQLDBBackupMetadata = 583710941,

    Tag_SQLIdxMetadata = 572364414,

    Tag_SQLIdxMetadataList = 578178108,

    Tag_SQLQueryIndexRequest = 571376183,

    Tag_DBFile = 583861018,

    Tag_DBFileGroup = 576250757,

    Tag_DatabaseContents = 582445525,

    Tag_DatabaseInfo = 577505513,

    Tag_DatabaseList = 577590489,

    Tag_DBTableList = 580292270,

    Tag_InstanceInfo = 583954179,

    Tag_AutoDiscoverInstancesReq = 573605944,

    Tag_SQLLogMarkInfo = 585523697,

    Tag_SQLLogMarkRequest = 574311020,

    Tag_SQLLogMarkResponse = 576043012,

    Tag_SQLStepRestoreInfo = 578126434,

    Tag_SQLStepRestoreInfoList = 577611296,

    Tag_BackupTypeRequest = 575138483,

    Tag_SQLTunableParameters = 585581091,

    Tag_SQLRestoreOptions = 577729918,

    Tag_SQLBackupOptions = 575906670,

    Tag_ShrinkTruncateDatabaseRequest = 585654757,

    Tag_PipelineSetupParameters = 583707941,

    Tag_ErrorMessage = 579027199,

    Tag_AttachDB = 586603939,

    Tag_AttachDBMsg = 571165406,

    Tag_SQLIntegrityCheckInit = 580530105,

    Tag_SQLIntegrityCheckDbs = 577781740,

    Tag_SQLIntegrityCheckResult = 581864582,

    Tag_SQLIntegrityCheckResponse = 586703466,
}

#pragma warning restore 1591
}
