/*
 * Groups one SQLDBBackupInfo record, a list of SQLFileBackupInfo records and four reserved values
 * into a serializable message derived from ProcessingInfoBase, rooted at
 * SQLiDA_SQLDBBackupMetadata. The reserved scalars use the field, flag and flag-raising setter
 * pattern and become XML attributes. The list and the nested record become child elements and have
 * no flag: their presence is shown only by null versus non-null. SQLIdxMetadata holds one of these
 * in its MetaData property.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using XmlManagedMsg;
namespace SQLiDAMsg
{

    [XmlManagedMsg.ProtoClass(583710941L)]
    [System.SerializableAttribute()]
    [XmlManagedMsg.ProtoContract()]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLDBBackupMetadata", Namespace = "", IsNullable = false)]
    public class SQLDBBackupMetadata : ProcessingInfoBase
    {

        private int reservedOption1Field;

        public bool reservedOption1FieldSpecified;

        private int reservedOption2Field;

        public bool reservedOption2FieldSpecified;

        private string reservedOption3Field;

        public bool reservedOption3FieldSpecified;

        private string reservedOption4Field;

        public bool reservedOption4FieldSpecified;

        /// <summary>
        /// Starts null, and no field initializer or constructor in this class creates it, so a list
        /// must be assigned before items are added through the getter.
        /// </summary>
        private System.Collections.Generic.List<SQLFileBackupInfo> fileInfoField;

        /// <summary>
        /// Also null until assigned; when it is null, no dbInfo element is written.
        /// </summary>
        private SQLDBBackupInfo dbInfoField;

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
        /// Written as one unqualified fileInfo element per item, with no wrapper element, so a null
        /// list and an empty list both produce no fileInfo elements. The ListAttribute string
        /// spells out the item type's namespace-qualified name. The compiler does not check it, so
        /// it must be edited by hand if SQLFileBackupInfo is renamed or moved.
        /// </summary>
        [XmlManagedMsg.ProtoMember(2338890L)]
        [XmlManagedMsg.ListAttribute("SQLiDAMsg.SQLFileBackupInfo")]
        [System.Xml.Serialization.XmlElementAttribute("fileInfo", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<SQLFileBackupInfo> fileInfo
        {
            get
            {
                return this.fileInfoField;
            }
            // Stores the caller's list reference itself, so later changes the caller makes to that
            // list also appear in this message.
            set
            {
                this.fileInfoField = value;
            }
        }

        /// <summary>
        /// Written as a child element named dbInfo; the nested record's own XmlRoot name is not
        /// used here.
        /// </summary>
        [XmlManagedMsg.ProtoMember(2913868L)]
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLDBBackupInfo dbInfo
        {
            get
            {
                return this.dbInfoField;
            }
            set
            {
                this.dbInfoField = value;
            }
        }
    }
}
