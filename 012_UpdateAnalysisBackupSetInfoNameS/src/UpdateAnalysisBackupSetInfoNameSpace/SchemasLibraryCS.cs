/*
 * Defines the shapes that XmlSerializer maps to and from XML for backup sets, backup file trees,
 * server instances, restore folders, backup requests, remote partitions and databases. Root
 * classes carry both XmlRoot and XmlType so they can head a document, while nested classes carry
 * only XmlType and are reached through a parent's array field. Scalar fields become XML
 * attributes, and each one with a DefaultValue is left out of the output when it equals that
 * default; its field initializer gives the same value back when the attribute is absent on read.
 * Array fields become repeated child elements with no wrapper element around them.
 */
namespace UpdateAnalysisBackupSetInfoNameSpace {
    using System.Xml.Serialization;

    /// <summary>
    /// Document root for one backup set. Its XML namespace lacks the NameSpace suffix that the
    /// other classes in this C# namespace use, so its documents and AnalysisBackupFilesInfo
    /// documents sit in different XML namespaces, and a reader must match the exact namespace
    /// string or the root element will not be recognised.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/UpdateAnalysisBackupSetInfo")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/UpdateAnalysisBackupSetInfo", IsNullable=false)]
    public class AnalysisBackupSetInfo {
        
        /// <summary>
        /// The DefaultValue and the initializer agree on 0, so writing nSize = 0 emits no nSize
        /// attribute, and reading a document without one leaves 0 in place; nSize = 5 writes
        /// nSize="5".
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nSize = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nBkpSetId = 0;
        
        /// <summary>
        /// The version parts are three separate int attributes with no combined form, and each is
        /// omitted when 0, so version 2.0.0 writes only nMajorVersion="2" and the other two come
        /// back as 0 on read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nMajorVersion = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nMinorVersion = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nBuildVersion = 0;

        /// <summary>
        /// Dates are carried as plain strings with no parsing or format check in this class, so
        /// whatever text is set is written and read back unchanged; an empty string writes no
        /// attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sBackupStartDate = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sBackupFinishDate = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sDbCreateDate = "";

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sDbName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sType = "";
 
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sBackupSetName = "";
        
        /// <summary>
        /// Unlike the int nSize fields, this size is a string, and no conversion between the two
        /// happens here.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sBackup_size = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sBackup_File_Location = "";

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sServerName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sDataSource = "";

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sConnectionString = "";
        
        /// <summary>
        /// The nAllow flags are int attributes rather than bool, so any value round-trips
        /// unchanged, including ones other than 0 and 1; only 0 is omitted from the output.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue(0)]
        public int nAllowFileOverWrite = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue(0)]
        public int nAllowCompression = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue(0)]
        public int nAllowEncryption = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sEncryptionPassword = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue(0)]
        public int nAllowBackupRemotePartitions = 0;
    }
    
    /// <summary>
    /// Document root for the file listing of a backup; its XML namespace is the one shared by the
    /// nested file, measure group and partition classes below.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/UpdateAnalysisBackupSetInfoNameSpace")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/UpdateAnalysisBackupSetInfoNameSpace", IsNullable=false)]
    public class AnalysisBackupFilesInfo {
        
        /// <summary>
        /// Each array entry is written as its own oAnalysisBackupFileInfo element directly under
        /// the root, with unqualified form, so the child element name carries no namespace prefix;
        /// a null array writes no child elements.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oAnalysisBackupFileInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public AnalysisBackupFileInfo[] oAnalysisBackupFileInfo;
        
        /// <summary>
        /// This count is a separate attribute, and nothing in these classes keeps it equal to the
        /// length of oAnalysisBackupFileInfo; whoever fills the object must set both.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nSize = 0;
    }

    /// <summary>
    /// Element type of AnalysisBackupFilesInfo's array; it has no XmlRoot and is the second level
    /// of the nesting files, file, measure group, partition.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/UpdateAnalysisBackupSetInfoNameSpace")]
    public class AnalysisBackupFileInfo {
        
        /// <summary>
        /// Measure groups nest under each file as repeated oMeasureGroupInfo elements, and each
        /// group in turn holds its partitions.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oMeasureGroupInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MeasureGroupInfo[] oMeasureGroupInfo;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sCubeName = "";

        /// <summary>
        /// Despite its prefix this field is an int, so it is written as a number and 0 is omitted.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int sCubeSize = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sOriginalFolder = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nSize = 0;
    }
    
    /// <summary>
    /// Groups partitions under a measure group name; its nSize is an independent attribute, like
    /// the other counts.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/UpdateAnalysisBackupSetInfoNameSpace")]
    public class MeasureGroupInfo {
        
        [System.Xml.Serialization.XmlElementAttribute("oPartitionInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MeasureGroupPartitionInfo[] oPartitionInfo;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sMeasureGroupName = "";

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nSize = 0;
    }
    
    /// <summary>
    /// Innermost level of the file tree, with attributes only and no child elements.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/UpdateAnalysisBackupSetInfoNameSpace")]
    public class MeasureGroupPartitionInfo {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sPartitionName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sDataSource = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sConnectionString = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sOriginalFolder = "";

        /// <summary>
        /// An int flag with 0 as default, so a partition written with 0 carries no
        /// isRemotePartition attribute, and one read without it is treated as 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int isRemotePartition = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sRemoteBackupFile = "";
        
        /// <summary>
        /// The default is given as a ulong so that it has the same type as the field and 0 can be
        /// recognised as the default; this is the only ulong scalar attribute in the file.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(ulong), "0")]
        public ulong nSize = 0;
    }
}

namespace GetAnalysisInstancesNamespace {

    /// <summary>
    /// Document root listing server instances as two parallel string arrays; each name is written
    /// as an sInstanceName element and each version as an sVersion element, and pairing them by
    /// index is left to the code that fills and reads them.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetAnalysisInstancesNamespace")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetAnalysisInstancesNamespace", IsNullable=false)]
    public class AnalysisServerInstanceInfo {
        
        [System.Xml.Serialization.XmlElementAttribute("sInstanceName", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] sInstanceName;
        
        [System.Xml.Serialization.XmlElementAttribute("sVersion", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] sVersion;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nSize = 0;
    }
}

namespace RestoreFoldersInfoNameSpace {
    /// <summary>
    /// Document root for restore targets, holding one oRestoreFolderInfo element per entry plus an
    /// independent nSize count.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/RestoreFoldersInfoNameSpace")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/RestoreFoldersInfoNameSpace", IsNullable=false)]
    public class RestoreFoldersInfo {
        
        [System.Xml.Serialization.XmlElementAttribute("oRestoreFolderInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RestoreFolderInfo[] oRestoreFolderInfo;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nSize = 0;
    }
    
    /// <summary>
    /// Pairs a partition name with the folder it came from and the folder to restore it to, along
    /// with the connection details and file for that partition.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/RestoreFoldersInfoNameSpace")]
    public class RestoreFolderInfo {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sPartitionName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sOriginalFolder = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sRestorationFolder = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sConnectionString = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sDataSource = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sFile = "";
        
        /// <summary>
        /// Same int flag convention as in the backup file tree: 0 is the default and is omitted.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int isRemotePartition = 0;
    }
}

namespace GetBackupInfoNameSpace {
    /// <summary>
    /// Document root that combines backup options with a list of remote partitions; the option
    /// attributes use the same int flags and zero defaults as AnalysisBackupSetInfo.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetBackupInfoNameSpace")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetBackupInfoNameSpace", IsNullable=false)]
    public class AnalysisBackupInfo {
        
        /// <summary>
        /// The element type is this namespace's RemotePartitionInfo, not the one of the same name
        /// in GetAnalysisRemotePartitionInfoNameSpace.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("oRemotePartitionInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RemotePartitionInfo[] oRemotePartitionInfo;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sBackupLocation = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sDbName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sPassword = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nAllowFileOverWrite = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nAllowEncryption = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nAllowCompression = 0;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nAllowBackupRemotePartitions = 0;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nSize = 0;
    }
    
    /// <summary>
    /// Shares its class name and element name with RemotePartitionInfo in
    /// GetAnalysisRemotePartitionInfoNameSpace, but it is a distinct type in a different XML
    /// namespace and adds sRemoteBackupLocation and nSize, so the two are not interchangeable.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetBackupInfoNameSpace")]
    public class RemotePartitionInfo {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sServerName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sDataSource = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sPartitionName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValue("")]
        public string sRemoteBackupLocation = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nSize = 0;
    }
}

namespace GetAnalysisRemotePartitionInfoNameSpace {
    /// <summary>
    /// Document root for a plain list of remote partitions identified by server, data source and
    /// partition name.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetAnalysisRemotePartitionInfoNameSpace")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetAnalysisRemotePartitionInfoNameSpace", IsNullable=false)]
    public class RemotePartitionsInfo {
        
        [System.Xml.Serialization.XmlElementAttribute("oRemotePartitionInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RemotePartitionInfo[] oRemotePartitionInfo;

        /// <summary>
        /// Unlike every other nSize, this one has no DefaultValue, so XmlSerializer always writes
        /// it, including nSize="0" for an empty list.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nSize;
    }
    
    /// <summary>
    /// Has three string attributes, each omitted when empty, and no size field of its own.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetAnalysisRemotePartitionInfoNameSpace")]
    public class RemotePartitionInfo {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("")]
        public string sServerName = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("")]
        public string sDataSource = "";
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("")]
        public string sPartitionName = "";
    }
}

namespace GetAnalysisDatabasesNameSpace {
    /// <summary>
    /// Document root describing databases as four parallel arrays, each written as its own run of
    /// repeated elements; entry i of each array belongs to the same database only by the convention
    /// of the code that fills it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/GetAnalysisDatabasesNameSpace")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pelvevel.com/GetAnalysisDatabasesNameSpace", IsNullable=false)]
    public class AnalysisDatabaseInfo {
        
        [System.Xml.Serialization.XmlElementAttribute("sDbName", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] sDbName;

        [System.Xml.Serialization.XmlElementAttribute("sDbCreateTime", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] sDbCreateTime;
        
        /// <summary>
        /// Despite its prefix this array holds int values, while ulDbSize holds ulong values.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ulDbId", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int[] ulDbId;
        
        /// <summary>
        /// Sizes use ulong, so values above the int range are carried without overflow.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ulDbSize", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong[] ulDbSize;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int nSize = 0;
    }
}
