/*
 * Carries a request made of a database name, a backup set name and an integer backup type. It is a
 * serializable message derived from ProcessingInfoBase, written as attributes of an
 * SQLiDA_SQLDBBackupInfoRequest element. Each value has a private field, a public bool flag and a
 * flag-raising setter, so the receiver can tell which of the three were assigned.
 */
using System;
using System.Xml.Serialization;
using XmlManagedMsg;
namespace SQLiDAMsg
{

    [XmlManagedMsg.ProtoClass(571924883L)]
    [System.SerializableAttribute()]
    [XmlManagedMsg.ProtoContract()]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLDBBackupInfoRequest", Namespace = "", IsNullable = false)]
    public class SQLDBBackupInfoRequest : ProcessingInfoBase
    {

        private string database_nameField;

        public bool database_nameFieldSpecified;

        private string backupset_nameField;

        public bool backupset_nameFieldSpecified;

        private int backupTypeField;

        public bool backupTypeFieldSpecified;

        [XmlManagedMsg.ProtoMember(11261647L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string database_name
        {
            get
            {
                return this.database_nameField;
            }
            set
            {
                this.database_nameField = value;
                this.database_nameFieldSpecified = true;
            }
        }

        /// <summary>
        /// Same ProtoMember number and string type as SQLDBBackupInfo.backupset_name.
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
        /// An int, while SQLDBBackupInfo.type is a string, so matching one against the other needs
        /// a conversion that this class does not supply.
        /// </summary>
        [XmlManagedMsg.ProtoMember(5490716L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int backupType
        {
            get
            {
                return this.backupTypeField;
            }
            set
            {
                this.backupTypeField = value;
                this.backupTypeFieldSpecified = true;
            }
        }
    }
}
