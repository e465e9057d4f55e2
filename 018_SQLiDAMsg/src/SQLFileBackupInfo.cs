/*
 * Describes one file within a backup as a serializable message derived from ProcessingInfoBase.
 * Its values are logical and physical names, file group, number, type, page count, page size,
 * backup_set_id and four reserved slots, all written as attributes of an SQLiDA_SQLFileBackupInfo
 * element. Each value uses a private field, a public bool flag and a setter that stores the value
 * and raises the flag. Instances are collected in SQLDBBackupMetadata.fileInfo. Three properties
 * carry XmlManagedMsg TextAttribute labels that do not match their property names.
 */
using System;
using System.Xml.Serialization;
using XmlManagedMsg;
namespace SQLiDAMsg
{

    [XmlManagedMsg.ProtoClass(571296122L)]
    [System.SerializableAttribute()]
    [XmlManagedMsg.ProtoContract()]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLFileBackupInfo", Namespace = "", IsNullable = false)]
    public class SQLFileBackupInfo : ProcessingInfoBase
    {

        /// <summary>
        /// As in SQLDBBackupInfo, reservedOption1 and reservedOption2 are int and reservedOption3
        /// and reservedOption4 are string, which is the reverse of DBFile.
        /// </summary>
        private int reservedOption1Field;

        public bool reservedOption1FieldSpecified;

        private int reservedOption2Field;

        public bool reservedOption2FieldSpecified;

        /// <summary>
        /// pageCount and pageSize are signed longs with no range check; the class stores them
        /// separately and computes no product from them.
        /// </summary>
        private long pageCountField;

        public bool pageCountFieldSpecified;

        private string reservedOption3Field;

        public bool reservedOption3FieldSpecified;

        private string reservedOption4Field;

        public bool reservedOption4FieldSpecified;

        private long pageSizeField;

        public bool pageSizeFieldSpecified;

        private string physicalFileNameField;

        public bool physicalFileNameFieldSpecified;

        private string fileGroupNameField;

        public bool fileGroupNameFieldSpecified;

        private int numberField;

        public bool numberFieldSpecified;

        private int typeField;

        public bool typeFieldSpecified;

        private int backup_set_idField;

        public bool backup_set_idFieldSpecified;

        private string logicalFileNameField;

        public bool logicalFileNameFieldSpecified;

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

        [XmlManagedMsg.ProtoMember(2244544L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long pageCount
        {
            get
            {
                return this.pageCountField;
            }
            set
            {
                this.pageCountField = value;
                this.pageCountFieldSpecified = true;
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

        /// <summary>
        /// The label text is "Size" and comes only from this attribute, so renaming pageSize leaves
        /// the label unchanged, and changing the label needs no rename.
        /// </summary>
        [XmlManagedMsg.ProtoMember(3790640L)]
        [XmlManagedMsg.TextAttribute(text = "Size")]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long pageSize
        {
            get
            {
                return this.pageSizeField;
            }
            set
            {
                this.pageSizeField = value;
                this.pageSizeFieldSpecified = true;
            }
        }

        /// <summary>
        /// Labels physicalFileName as "Physical Path", a different wording from its property name.
        /// </summary>
        [XmlManagedMsg.ProtoMember(10830878L)]
        [XmlManagedMsg.TextAttribute(text = "Physical Path")]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string physicalFileName
        {
            get
            {
                return this.physicalFileNameField;
            }
            set
            {
                this.physicalFileNameField = value;
                this.physicalFileNameFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(9511822L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string fileGroupName
        {
            get
            {
                return this.fileGroupNameField;
            }
            set
            {
                this.fileGroupNameField = value;
                this.fileGroupNameFieldSpecified = true;
            }
        }

        /// <summary>
        /// A plain int with no uniqueness check, so two files in the same fileInfo list can carry
        /// the same number.
        /// </summary>
        [XmlManagedMsg.ProtoMember(5823305L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int number
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
                this.numberFieldSpecified = true;
            }
        }

        /// <summary>
        /// An int here, but a string in SQLDBBackupInfo under the same ProtoMember number 3575610.
        /// </summary>
        [XmlManagedMsg.ProtoMember(3575610L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int type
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
        /// Nothing links this value to the containing SQLDBBackupMetadata.dbInfo.backup_set_id, so
        /// a mismatch between them is stored without complaint.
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

        /// <summary>
        /// Labels logicalFileName as "File Name", while physicalFileName is labelled "Physical
        /// Path".
        /// </summary>
        [XmlManagedMsg.ProtoMember(7581008L)]
        [XmlManagedMsg.TextAttribute(text = "File Name")]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string logicalFileName
        {
            get
            {
                return this.logicalFileNameField;
            }
            set
            {
                this.logicalFileNameField = value;
                this.logicalFileNameFieldSpecified = true;
            }
        }
    }
}
