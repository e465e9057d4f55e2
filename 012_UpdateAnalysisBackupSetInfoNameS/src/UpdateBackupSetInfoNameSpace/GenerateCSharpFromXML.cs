/*
 * Defines plain data classes that XmlSerializer turns into XML and back. They are grouped by C#
 * namespace, each group with its own XML namespace, and one or two classes per group are marked as
 * document roots that hold arrays of child records. Each public field maps either to an attribute
 * named after the field or, for arrays, to a run of repeated unqualified child elements with no
 * wrapper element. Fields that pair a DefaultValue with an equal initializer are left out of the
 * output while they hold that value, and read back as that value when missing. Count fields such
 * as nSize travel as ordinary attributes, so whoever fills an object must set them to match the
 * arrays.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using System.ComponentModel;

using UpdateBackupSetInfoNameSpace;

using GetDatabases2NameSpace;

using RemotePartitionRestoreInfoNameSpace;

using GetStepRestoreListNameSpace;

using GetAllVisibleInstancesNameSpace;

using GetBackupSetInfoNameSpace;

using AnalysisDbRestoreInfoNameSpace;

using RemotePartitionInfoNameSpace;
using GetDatabasesNameSpace;

using GetDatabaseContentsNameSpace;

using GetLogMarkInfoNameSpace;
namespace UpdateBackupSetInfoNameSpace
{
    /// <summary>
    /// The root element and its type share one XML namespace. The Unqualified form on the child
    /// elements below means those children carry no namespace prefix or default namespace of their
    /// own.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/UpdateBackupSetInfoNameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/UpdateBackupSetInfoNameSpace")]
    public class SQLBackupFilesInfo
    {
        /// <summary>
        /// Each array entry is written as its own oSQLBackupFileInfo element directly under the
        /// root, so an array of three gives three sibling elements. A null or empty array writes no
        /// child elements at all.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oSQLBackupFileInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLBackupFileInfo[] oSQLBackupFileInfo;
        
        /// <summary>
        /// This count is a separate attribute that the serializer never compares with the array
        /// length. When it is 0 it is omitted, and a reader that finds no nSize gets 0 from the
        /// initializer.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nSize = 0;
    }

    /// <summary>
    /// This type has no XmlRoot, so it only appears nested as an oSQLBackupFileInfo element. All of
    /// its values are attributes on that element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/UpdateBackupSetInfoNameSpace")]
    public class SQLBackupFileInfo
    {
        /// <summary>
        /// Each string field here starts as "" and has a default of "". An empty name is therefore
        /// not written, and a missing attribute reads back as "" rather than null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sLogicalFileName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sPhysicalFileName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sFileGroupName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nFileNumber = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nFileType = 0;
        
        /// <summary>
        /// The typed DefaultValue form converts the text "0" into a ulong zero. That matches both
        /// the field's type and its initializer, so a zero size is omitted on write.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong nFileSize = 0;
    }
}

namespace GetDatabases2NameSpace {
    /// <summary>
    /// Root holding a flat list of database records, plus a count and a sub-client id as
    /// attributes. Both numeric attributes disappear from the XML when they are zero.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetDatabases2NameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetDatabases2NameSpace")]
    public class SQLAutoDiscoverReq
    {
        /// <summary>
        /// Each entry becomes a sibling oDatabaseInfo element. The element name comes from this
        /// attribute, not from the DatabaseInfo class name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oDatabaseInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DatabaseInfo[] oDatabaseInfo;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong nSize = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong ulSubClientId = 0;
    }

    /// <summary>
    /// This DatabaseInfo is unrelated to the DatabaseInfo root in GetDatabasesNameSpace. Each lives
    /// in its own C# and XML namespace and has a different shape: this one holds one database per
    /// element, the other holds parallel arrays.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetDatabases2NameSpace")]
    public class DatabaseInfo
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sDbName = "";

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong ulCreationDate = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong ulDbId = 0;
    }
}

namespace RemotePartitionRestoreInfoNameSpace {
    /// <summary>
    /// Root for a list of remote partition records used on restore. Its count attribute has no
    /// default, unlike the counts in the item records.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/RemotePartitionRestoreInfoNameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/RemotePartitionRestoreInfoNameSpace")]
    public class RemotePartitionsRestoreInfo
    {
        /// <summary>
        /// The element name oRemotePartitionInfo is the same one RemotePartitionsInfo uses for its
        /// items. Because children are unqualified, the child elements of the two roots differ only
        /// in their attributes; here nSize is an int, there a ulong.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oRemotePartitionInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RemotePartitionRestoreInfo[] oRemotePartitionInfo;
        
        /// <summary>
        /// With no DefaultValue, this int is written on every serialization, including nSize="0"
        /// for an empty list.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nSize;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/RemotePartitionRestoreInfoNameSpace")]
    public class RemotePartitionRestoreInfo
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sParentServerName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sDataSource = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sParentCube = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sParentMeasureGroup = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sPartitionName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sRemoteBackupLocation = "";
        
        /// <summary>
        /// This per-partition nSize is independent of the parent's count. A zero value is omitted
        /// because of its DefaultValue.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nSize = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sOriginalFolder = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sRestorationFolder = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sConnectionString = "";
    }
}

namespace GetStepRestoreListNameSpace {
    /// <summary>
    /// Response root with an error code and error text as attributes. The data is nested two levels
    /// deep: root, then oStepRestoreList groups, then oSQLStepRestoreList entries.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetStepRestoreListNameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetStepRestoreListNameSpace")]
    public class SQLStepRestoreListRsp
    {
        /// <summary>
        /// Each group element can carry its own repeated oSQLStepRestoreList children. The whole
        /// response is therefore a list of lists.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oStepRestoreList", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StepRestoreList[] oStepRestoreList;

        /// <summary>
        /// The uint default is built through the typed DefaultValue form, so an error code of 0
        /// with an empty sError writes neither attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(uint), "0")]
        public uint ulError = 0;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sError = "";
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetStepRestoreListNameSpace")]
    public class StepRestoreList
    {
        [System.Xml.Serialization.XmlElementAttribute("oSQLStepRestoreList", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLStepRestoreList[] oSQLStepRestoreList;

        /// <summary>
        /// Count of the inner list, kept by hand alongside the oSQLStepRestoreList array and
        /// omitted when zero.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(uint), "0")]
        public uint unStepRestoreList_len = 0;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetStepRestoreListNameSpace")]
    public class SQLStepRestoreList
    {
        /// <summary>
        /// Every field of a step entry is an attribute on one oSQLStepRestoreList element. Zero and
        /// empty values are omitted under their defaults.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong ulBackup_set_id = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(long), "0")]
        public long lBackup_finish_time = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sType = "";
        
        /// <summary>
        /// The LSN values are carried as text. The serializer copies the strings through unchanged
        /// and performs no numeric parsing or ordering on them.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sFirstLSN = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sLastLSN = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sCheckpointLSN = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sFullBackupLSN = "";
    }
}

namespace GetAllVisibleInstancesNameSpace {
    /// <summary>
    /// Root listing instances; unlike most roots here, none of these fields has an initializer or a
    /// DefaultValue.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetAllVisibleInstancesNameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetAllVisibleInstancesNameSpace")]
    public class SQLInstancesInfo
    {
        [System.Xml.Serialization.XmlElementAttribute("oSQLInstanceInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLInstanceInfo[] oSQLInstanceInfo;
        
        /// <summary>
        /// Always written, including 0, since there is no DefaultValue to suppress it.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nSize;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetAllVisibleInstancesNameSpace")]
    public class SQLInstanceInfo
    {
        /// <summary>
        /// These string fields start as null, and null string attributes are not written. A missing
        /// attribute therefore reads back as null, not "".
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sInstanceName;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sServerName;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sServerNameInstance;
        
        /// <summary>
        /// The bool attributes have no default, so they are always written as "true" or "false",
        /// and a missing one reads back as false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool bIsClustered;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sVersion;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool bIsLocal;
    }
}

namespace GetBackupSetInfoNameSpace {
    /// <summary>
    /// Backup set request root. Inside this namespace block, SQLBackupFilesInfo and
    /// SQLBackupFileInfo resolve to the classes declared here, not to the same-named classes in
    /// UpdateBackupSetInfoNameSpace. Members of the enclosing namespace take precedence over types
    /// imported by the file's using directives.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetBackupSetInfoNameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetBackupSetInfoNameSpace")]
    public class SQLBackupSetInfoReq
    {
        /// <summary>
        /// Each entry is an oSQLBackupFilesInfo group that holds its own oSQLBackupFileInfo
        /// children. That gives three levels: request, file group, file.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oSQLBackupFilesInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLBackupFilesInfo[] oSQLBackupFilesInfo;
        
        /// <summary>
        /// The serializer writes elements in field order, so all oSQLBackupFilesInfo elements come
        /// before any oSQLBackupArchivesInfo element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oSQLBackupArchivesInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLBackupArchivesInfo[] oSQLBackupArchivesInfo;
        
        /// <summary>
        /// Every integer attribute on this request defaults to 0. Any id, version or type left at 0
        /// is dropped from the XML.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nBackupsetId = 0;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nDbId = 0;
        
        /// <summary>
        /// The dates here are longs with typed long defaults, while SQLBackupSetInfo carries its
        /// dates as strings. Values cannot be copied between the two without a conversion.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(long), "0")]
        public long lStartDate = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(long), "0")]
        public long lFinishDate = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(long), "0")]
        public long lCreateDate = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nMajorVersion = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nMinorVersion = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nBuildVersion = 0;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nAppId = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nAGroupId = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nInstanceId = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nAppType = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sFirstLSN = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sLastLSN = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sCheckpointLSN = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sFullBackupLSN = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sDbName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sBackupType = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sBackupsetName = "";
    }

    /// <summary>
    /// Separate type from UpdateBackupSetInfoNameSpace.SQLBackupFilesInfo, with its own XML
    /// namespace. Its nSize has no default, so it is always written.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetBackupSetInfoNameSpace")]
    public class SQLBackupFilesInfo
    {
        [System.Xml.Serialization.XmlElementAttribute("oSQLBackupFileInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLBackupFileInfo[] oSQLBackupFileInfo;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nSize;
    }

    /// <summary>
    /// Differs from the UpdateBackupSetInfoNameSpace SQLBackupFileInfo: there are no defaults, so
    /// null strings are omitted and numbers are always written. The size attribute is also named
    /// ulFileSize rather than nFileSize.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetBackupSetInfoNameSpace")]
    public class SQLBackupFileInfo
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sLogicalFileName;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sPhysicalFileName;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sFileGroupName;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nFileNumber;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nFileType;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ulong ulFileSize;
    }

    /// <summary>
    /// Declared before the container that uses it, which C# allows. Its four fields become
    /// attributes of one oSQLBackupArchiveInfo element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetBackupSetInfoNameSpace")]
    public class SQLBackupArchiveInfo
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nCommCellId;

        /// <summary>
        /// nAFileId and lAFileOffset have no defaults, so both are written even when zero.
        /// sFileName is omitted while null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nAFileId;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long lAFileOffset;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sFileName;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetBackupSetInfoNameSpace")]
    public class SQLBackupArchivesInfo
    {
        /// <summary>
        /// Archive entries are nested one level under each oSQLBackupArchivesInfo element, which
        /// also carries its own nSize.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oSQLBackupArchiveInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLBackupArchiveInfo[] oSQLBackupArchiveInfo;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nSize;
    }
}

namespace AnalysisDbRestoreInfoNameSpace {
    /// <summary>
    /// Root combining one partition's identity, as string attributes, with a list of restore folder
    /// records. The count attribute has no default and is always written.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/AnalysisDbRestoreInfoNameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/AnalysisDbRestoreInfoNameSpace")]
    public class AnalysisDbRestoreInfo
    {
        /// <summary>
        /// Each folder record is a separate oRestoreFolderInfo element. The array order is the
        /// order they appear in the XML.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oRestoreFolderInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RestoreFolderInfo[] oRestoreFolderInfo;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nSize;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sServerName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sDataSource = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sParentCube = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sParentMeasureGroup = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sPartitionName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sRemoteBackupLocation = "";
    }

    /// <summary>
    /// Per-folder record. Each string defaults to "" and is omitted when empty.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/AnalysisDbRestoreInfoNameSpace")]
    public class RestoreFolderInfo
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sPartitionName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sOriginalFolder = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sRestorationFolder = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sConnectionString = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sDataSource = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sFile = "";

        /// <summary>
        /// An int rather than a bool. It is omitted when 0, and a missing attribute reads back as
        /// 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int isRemotePartition = 0;
    }
}

namespace RemotePartitionInfoNameSpace {
    /// <summary>
    /// Root for remote partition records. Same child element name as RemotePartitionsRestoreInfo,
    /// but a different XML namespace on the root.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/RemotePartitionInfoNameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/RemotePartitionInfoNameSpace")]
    public class RemotePartitionsInfo
    {
        [System.Xml.Serialization.XmlElementAttribute("oRemotePartitionInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RemotePartitionInfo[] oRemotePartitionInfo;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nSize;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/RemotePartitionInfoNameSpace")]
    public class RemotePartitionInfo
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sParentServerName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sDataSource = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sParentCube = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sParentMeasureGroup = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sPartitionName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sRemoteBackupLocation = "";
        
        /// <summary>
        /// Here nSize is a ulong with a typed ulong default, where the RemotePartitionRestoreInfo
        /// item uses an int. Values above int range fit only in this form.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong nSize = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sOriginalFolder = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sRestorationFolder = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sConnectionString = "";
    }
}

namespace UpdateBackupSetInfoNameSpace {
    /// <summary>
    /// Root whose XML namespace differs from the one SQLBackupFilesInfo uses in the same C#
    /// namespace. A document must carry this class's own namespace on its root to be read as this
    /// type.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/UpdateBackupSetInfo", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/UpdateBackupSetInfo")]
    public class SQLBackupSetInfo
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nBkpSetId = 0;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nMajorVersion = 0;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nMinorVersion = 0;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nBuildVersion = 0;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sFirstLSN = "";
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sLastLSN = "";
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sCheckpointLSN = "";
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sBackupLSN = "";
        /// <summary>
        /// The backup dates and database create date are kept as strings. The serializer writes
        /// whatever text they hold and does no date parsing.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sBackupStartDate = "";
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sBackupFinishDate = "";
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sDbCreateDate = "";
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sDbName = "";
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sType = "";

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sBackupSetName = "";
        
        /// <summary>
        /// The size is also carried as text, so it needs no numeric default. An empty string is
        /// omitted.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sBackup_size = "";

        /// <summary>
        /// An int with default 0. It is left out of the XML when 0 and reads back as 0 when absent.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int is_copy = 0;
    }
}

namespace GetDatabasesNameSpace {
    /// <summary>
    /// Root that describes databases as parallel arrays rather than one record per database. nSize
    /// sits beside them as an attribute.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetDatabasesNameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetDatabasesNameSpace")]
    public class DatabaseInfo
    {
        /// <summary>
        /// The four arrays are written one after another in field order, grouped by field rather
        /// than by database. For two databases that gives two sDbName elements, then two
        /// sDbCreateTime, then two ulDbId, then two ulDbSize. Entries relate only by position, so
        /// the arrays must be filled in the same order and to the same length.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("sDbName", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] sDbName;
        [System.Xml.Serialization.XmlElementAttribute("sDbCreateTime", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] sDbCreateTime;
        [System.Xml.Serialization.XmlElementAttribute("ulDbId", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int[] ulDbId;
        [System.Xml.Serialization.XmlElementAttribute("ulDbSize", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong[] ulDbSize;

        /// <summary>
        /// The count is omitted when 0 and is not checked against any of the four arrays.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nSize = 0;
    }
}

namespace GetDatabaseContentsNameSpace {
    /// <summary>
    /// Root of a three-level tree: database contents, then oFileGroup elements, then oDbFile
    /// elements. Each level carries its own nSize.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetDatabaseContentsNameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetDatabaseContentsNameSpace")]
    public class DatabaseContents
    {
        [System.Xml.Serialization.XmlElementAttribute("oFileGroup", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public FileGroup[] oFileGroup;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nSize = 0;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetDatabaseContentsNameSpace")]
    public class FileGroup
    {
        /// <summary>
        /// Files are nested under their group's element, so the group a file belongs to is given by
        /// where it appears, not by a field.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oDbFile", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DbFile[] oDbFile;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int nSize = 0;
        
        /// <summary>
        /// A ulong with a typed ulong default, so a zero id is omitted.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong sFileGroupId = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sGroupName = "";
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetDatabaseContentsNameSpace")]
    public class DbFile
    {
        /// <summary>
        /// Every numeric attribute of a file defaults to a ulong zero and is dropped when zero. A
        /// missing value reads back as 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong ulFileId = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong ulFileSize = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong ulFileMaxSize = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(typeof(ulong), "0")]
        public ulong ulSystemDbFlags = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sFileName = "";

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue("")]
        public string sLogicalFileName = "";
    }
}

namespace GetLogMarkInfoNameSpace {
    /// <summary>
    /// Request root for log marks. None of its numeric attributes has a default, so unLogMark_len,
    /// ulInstanceId and ulDatabaseId are written even when they are 0.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetLogMarkInfoNameSpace", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetLogMarkInfoNameSpace")]
    public class SQLLogMarkUpdateReq
    {
        /// <summary>
        /// Each mark becomes a sibling oSQLLogMark element. unLogMark_len is set separately from
        /// this array.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oSQLLogMark", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLLogMark[] oSQLLogMark;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint unLogMark_len;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ulong ulInstanceId;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ulong ulDatabaseId;
    }

    /// <summary>
    /// Log mark entry whose string attributes are omitted while null. The lTime long has no default
    /// and is always written.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetLogMarkInfoNameSpace")]
    public class SQLLogMark
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sMarkName;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sDescription;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sDbName;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sLsn;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long lTime;
    }
}
