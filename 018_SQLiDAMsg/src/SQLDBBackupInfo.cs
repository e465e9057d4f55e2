/*
 * Holds the description of one backup as a serializable message derived from ProcessingInfoBase,
 * written by XmlSerializer as attributes of an SQLiDA_SQLDBBackupInfo element. The description
 * covers identifiers, GUID and lsn strings, start, finish and creation values, sizes, version
 * numbers, two job numbers, backupmethod and backupVendor enums, and four reserved slots. Every
 * value follows one pattern: a private field, a public bool flag, and a property whose setter
 * stores the value and raises the flag. SQLDBBackupMetadata holds one instance in dbInfo beside
 * its list of SQLFileBackupInfo records. The class checks, converts or relates none of its values;
 * consistency between fields is left entirely to whoever fills it.
 */
using System;
using System.Xml.Serialization;
using XmlManagedMsg;
namespace SQLiDAMsg
{

    /// <summary>
    /// The XmlRoot name SQLiDA_SQLDBBackupInfo is used when this type is the document root; when
    /// nested in SQLDBBackupMetadata, the element takes the property name dbInfo instead.
    /// </summary>
    [XmlManagedMsg.ProtoClass(578595164L)]
    [System.SerializableAttribute()]
    [XmlManagedMsg.ProtoContract()]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLDBBackupInfo", Namespace = "", IsNullable = false)]
    public class SQLDBBackupInfo : ProcessingInfoBase
    {

        /// <summary>
        /// is_copy, begins_log_chain and has_backup_checksums are int rather than bool, so any
        /// integer is stored, not only 0 and 1, and attribute text such as "true" cannot be read
        /// into them.
        /// </summary>
        private int is_copyField;

        /// <summary>
        /// Stays false until the is_copy setter runs, so an is_copy of 0 with this flag false means
        /// never assigned, while 0 with the flag true means explicitly assigned 0.
        /// </summary>
        public bool is_copyFieldSpecified;

        private string last_recovery_fork_guidField;

        public bool last_recovery_fork_guidFieldSpecified;

        /// <summary>
        /// Held as a string while backup_size is a long, so the text is not checked to be numeric
        /// and the two sizes cannot be compared without parsing this one first.
        /// </summary>
        private string compressed_backup_sizeField;

        public bool compressed_backup_sizeFieldSpecified;

        /// <summary>
        /// A string here, but SQLFileBackupInfo.type is an int under the same ProtoMember number
        /// 3575610, so a value cannot be copied from one to the other without conversion.
        /// </summary>
        private string typeField;

        public bool typeFieldSpecified;

        private int backup_set_idField;

        public bool backup_set_idFieldSpecified;

        private int foreignJobIdField;

        public bool foreignJobIdFieldSpecified;

        private string group_database_idField;

        public bool group_database_idFieldSpecified;

        /// <summary>
        /// backup_start_Date, backup_finish_Date and database_creation_date are plain int, not
        /// DateTime, so the producer's encoding passes through untouched and nothing enforces that
        /// finish is not before start; sqlVssFullbackupTime, by contrast, is a string.
        /// </summary>
        private int backup_start_DateField;

        public bool backup_start_DateFieldSpecified;

        private int backup_finish_DateField;

        public bool backup_finish_DateFieldSpecified;

        private string fork_point_lsnField;

        public bool fork_point_lsnFieldSpecified;

        private string database_guidField;

        public bool database_guidFieldSpecified;

        private string checkpoint_lsnField;

        public bool checkpoint_lsnFieldSpecified;

        /// <summary>
        /// A signed long with no range check; a negative size is stored as given.
        /// </summary>
        private long backup_sizeField;

        public bool backup_sizeFieldSpecified;

        private int buildVersionField;

        public bool buildVersionFieldSpecified;

        private string first_recovery_fork_guidField;

        public bool first_recovery_fork_guidFieldSpecified;

        private string first_lsnField;

        public bool first_lsnFieldSpecified;

        private int begins_log_chainField;

        public bool begins_log_chainFieldSpecified;

        private int majorVersionField;

        public bool majorVersionFieldSpecified;

        /// <summary>
        /// An enum-typed field; on a new instance it holds the enum's zero value, and
        /// backupmethodFieldSpecified stays false until the setter runs.
        /// </summary>
        private CvBackupRestoreMethodType backupmethodField;

        public bool backupmethodFieldSpecified;

        private string last_lsnField;

        public bool last_lsnFieldSpecified;

        private int has_backup_checksumsField;

        public bool has_backup_checksumsFieldSpecified;

        private string dbGUIDField;

        public bool dbGUIDFieldSpecified;

        private int minorVersionField;

        public bool minorVersionFieldSpecified;

        private string sqlVssFullbackupTimeField;

        public bool sqlVssFullbackupTimeFieldSpecified;

        private int database_creation_dateField;

        public bool database_creation_dateFieldSpecified;

        private string differential_base_lsnField;

        public bool differential_base_lsnFieldSpecified;

        /// <summary>
        /// reservedOption1 and reservedOption2 are int here, while the DBFile properties with the
        /// same ProtoMember numbers are strings.
        /// </summary>
        private int reservedOption1Field;

        public bool reservedOption1FieldSpecified;

        private int reservedOption2Field;

        public bool reservedOption2FieldSpecified;

        private string databaseNameField;

        public bool databaseNameFieldSpecified;

        /// <summary>
        /// CVJobId and foreignJobId are two independent int values with separate flags, and setting
        /// one leaves the other untouched.
        /// </summary>
        private int CVJobIdField;

        public bool CVJobIdFieldSpecified;

        private string reservedOption3Field;

        public bool reservedOption3FieldSpecified;

        private string reservedOption4Field;

        public bool reservedOption4FieldSpecified;

        private string differential_base_guidField;

        public bool differential_base_guidFieldSpecified;

        private string full_bkup_lsnField;

        public bool full_bkup_lsnFieldSpecified;

        private string replica_idField;

        public bool replica_idFieldSpecified;

        private string backupset_nameField;

        public bool backupset_nameFieldSpecified;

        private BackupVendor backupVendorField;

        public bool backupVendorFieldSpecified;

        [XmlManagedMsg.ProtoMember(1377642L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int is_copy
        {
            get
            {
                return this.is_copyField;
            }
            // Every setter in this class has the same two steps: store the value, then raise the
            // matching flag. A setter added later must do both, or the new value will look
            // unassigned to anything reading the flag.
            set
            {
                this.is_copyField = value;
                // Set unconditionally, so assigning the same value twice, or assigning 0, still
                // leaves the flag true.
                this.is_copyFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(3522565L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string last_recovery_fork_guid
        {
            get
            {
                return this.last_recovery_fork_guidField;
            }
            set
            {
                this.last_recovery_fork_guidField = value;
                this.last_recovery_fork_guidFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(15218848L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string compressed_backup_size
        {
            get
            {
                return this.compressed_backup_sizeField;
            }
            set
            {
                this.compressed_backup_sizeField = value;
                this.compressed_backup_sizeFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(3575610L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
                this.typeFieldSpecified = true;
            }
        }

        /// <summary>
        /// Shares ProtoMember number 14199605 and the int type with
        /// SQLFileBackupInfo.backup_set_id; nothing here checks that the files listed beside this
        /// record carry the same value.
        /// </summary>
        [XmlManagedMsg.ProtoMember(14199605L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int backup_set_id
        {
            get
            {
                return this.backup_set_idField;
            }
            set
            {
                this.backup_set_idField = value;
                this.backup_set_idFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(10394948L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int foreignJobId
        {
            get
            {
                return this.foreignJobIdField;
            }
            set
            {
                this.foreignJobIdField = value;
                this.foreignJobIdFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(12007583L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string group_database_id
        {
            get
            {
                return this.group_database_idField;
            }
            set
            {
                this.group_database_idField = value;
                this.group_database_idFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(7854120L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int backup_start_Date
        {
            get
            {
                return this.backup_start_DateField;
            }
            set
            {
                this.backup_start_DateField = value;
                this.backup_start_DateFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(3257597L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int backup_finish_Date
        {
            get
            {
                return this.backup_finish_DateField;
            }
            set
            {
                this.backup_finish_DateField = value;
                this.backup_finish_DateFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(6774107L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string fork_point_lsn
        {
            get
            {
                return this.fork_point_lsnField;
            }
            set
            {
                this.fork_point_lsnField = value;
                this.fork_point_lsnFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(11072205L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string database_guid
        {
            get
            {
                return this.database_guidField;
            }
            set
            {
                this.database_guidField = value;
                this.database_guidFieldSpecified = true;
            }
        }

        /// <summary>
        /// The lsn values (checkpoint, first, last, fork point, differential base and full_bkup)
        /// are held as strings, so any comparison made on them as stored is textual: "9" sorts
        /// after "10".
        /// </summary>
        [XmlManagedMsg.ProtoMember(8332432L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string checkpoint_lsn
        {
            get
            {
                return this.checkpoint_lsnField;
            }
            set
            {
                this.checkpoint_lsnField = value;
                this.checkpoint_lsnFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(12414046L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long backup_size
        {
            get
            {
                return this.backup_sizeField;
            }
            set
            {
                this.backup_sizeField = value;
                this.backup_sizeFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(11040394L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int buildVersion
        {
            get
            {
                return this.buildVersionField;
            }
            set
            {
                this.buildVersionField = value;
                this.buildVersionFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(2180523L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string first_recovery_fork_guid
        {
            get
            {
                return this.first_recovery_fork_guidField;
            }
            set
            {
                this.first_recovery_fork_guidField = value;
                this.first_recovery_fork_guidFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(15912376L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string first_lsn
        {
            get
            {
                return this.first_lsnField;
            }
            set
            {
                this.first_lsnField = value;
                this.first_lsnFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(9917681L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int begins_log_chain
        {
            get
            {
                return this.begins_log_chainField;
            }
            set
            {
                this.begins_log_chainField = value;
                this.begins_log_chainFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(13880543L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int majorVersion
        {
            get
            {
                return this.majorVersionField;
            }
            set
            {
                this.majorVersionField = value;
                this.majorVersionFieldSpecified = true;
            }
        }

        /// <summary>
        /// XmlSerializer writes an enum attribute as a member name, so a value that is not a named
        /// member of CvBackupRestoreMethodType cannot be written, and an unknown name in incoming
        /// XML cannot be read.
        /// </summary>
        [XmlManagedMsg.ProtoMember(1273123L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CvBackupRestoreMethodType backupmethod
        {
            get
            {
                return this.backupmethodField;
            }
            set
            {
                this.backupmethodField = value;
                this.backupmethodFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(535198L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string last_lsn
        {
            get
            {
                return this.last_lsnField;
            }
            set
            {
                this.last_lsnField = value;
                this.last_lsnFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(11725144L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int has_backup_checksums
        {
            get
            {
                return this.has_backup_checksumsField;
            }
            set
            {
                this.has_backup_checksumsField = value;
                this.has_backup_checksumsFieldSpecified = true;
            }
        }

        /// <summary>
        /// dbGUID and database_guid are separate strings with separate flags; nothing here keeps
        /// them equal, and either one can be set without the other.
        /// </summary>
        [XmlManagedMsg.ProtoMember(2829319L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string dbGUID
        {
            get
            {
                return this.dbGUIDField;
            }
            set
            {
                this.dbGUIDField = value;
                this.dbGUIDFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(2041699L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int minorVersion
        {
            get
            {
                return this.minorVersionField;
            }
            set
            {
                this.minorVersionField = value;
                this.minorVersionFieldSpecified = true;
            }
        }

        /// <summary>
        /// A free-form string with no format check, unlike the int-valued date properties above.
        /// </summary>
        [XmlManagedMsg.ProtoMember(14919238L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sqlVssFullbackupTime
        {
            get
            {
                return this.sqlVssFullbackupTimeField;
            }
            set
            {
                this.sqlVssFullbackupTimeField = value;
                this.sqlVssFullbackupTimeFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(14081354L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int database_creation_date
        {
            get
            {
                return this.database_creation_dateField;
            }
            set
            {
                this.database_creation_dateField = value;
                this.database_creation_dateFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(11027869L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string differential_base_lsn
        {
            get
            {
                return this.differential_base_lsnField;
            }
            set
            {
                this.differential_base_lsnField = value;
                this.differential_base_lsnFieldSpecified = true;
            }
        }

        /// <summary>
        /// reservedOption1 to reservedOption4 use numbers 9319956 to 9319959, the same four used by
        /// the reserved properties of the other message types here; within this class each number
        /// appears once.
        /// </summary>
        [XmlManagedMsg.ProtoMember(9319956L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int reservedOption1
        {
            get
            {
                return this.reservedOption1Field;
            }
            set
            {
                this.reservedOption1Field = value;
                this.reservedOption1FieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(9319957L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int reservedOption2
        {
            get
            {
                return this.reservedOption2Field;
            }
            set
            {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(10668710L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string databaseName
        {
            get
            {
                return this.databaseNameField;
            }
            set
            {
                this.databaseNameField = value;
                this.databaseNameFieldSpecified = true;
            }
        }

        /// <summary>
        /// An int, so it holds at most 2147483647, while SQLQueryIndexRequest.JobId is a long.
        /// </summary>
        [XmlManagedMsg.ProtoMember(4784389L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int CVJobId
        {
            get
            {
                return this.CVJobIdField;
            }
            set
            {
                this.CVJobIdField = value;
                this.CVJobIdFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(9319958L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string reservedOption3
        {
            get
            {
                return this.reservedOption3Field;
            }
            set
            {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(9319959L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string reservedOption4
        {
            get
            {
                return this.reservedOption4Field;
            }
            set
            {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(6172531L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string differential_base_guid
        {
            get
            {
                return this.differential_base_guidField;
            }
            set
            {
                this.differential_base_guidField = value;
                this.differential_base_guidFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(11373916L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string full_bkup_lsn
        {
            get
            {
                return this.full_bkup_lsnField;
            }
            set
            {
                this.full_bkup_lsnField = value;
                this.full_bkup_lsnFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(2508290L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string replica_id
        {
            get
            {
                return this.replica_idField;
            }
            set
            {
                this.replica_idField = value;
                this.replica_idFieldSpecified = true;
            }
        }

        /// <summary>
        /// Uses ProtoMember number 11827210, the same as SQLDBBackupInfoRequest.backupset_name, and
        /// both are strings.
        /// </summary>
        [XmlManagedMsg.ProtoMember(11827210L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string backupset_name
        {
            get
            {
                return this.backupset_nameField;
            }
            set
            {
                this.backupset_nameField = value;
                this.backupset_nameFieldSpecified = true;
            }
        }

        /// <summary>
        /// Same enum rule as backupmethod: only named members of BackupVendor can be written or
        /// read as attribute text.
        /// </summary>
        [XmlManagedMsg.ProtoMember(13708714L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BackupVendor backupVendor
        {
            get
            {
                return this.backupVendorField;
            }
            set
            {
                this.backupVendorField = value;
                this.backupVendorFieldSpecified = true;
            }
        }
    }
}
