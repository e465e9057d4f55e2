/*
 * Carries request parameters as a serializable message derived from ProcessingInfoBase, written as
 * attributes of an SQLiDA_SQLQueryIndexRequest element. The parameters are two ulong identifiers,
 * a long JobId, a MediaAgentName string and four int values, cacheType, PageSize, lookupFlags and
 * initFlags. Each value follows the private field, public bool flag and flag-raising setter
 * pattern, so the receiver can separate an explicit 0 from a value never set. The class validates
 * nothing, and its setters accept any value their types allow.
 */
using System;
using System.Xml.Serialization;
using XmlManagedMsg;
namespace SQLiDAMsg
{

    [XmlManagedMsg.ProtoClass(571376183L)]
    [System.SerializableAttribute()]
    [XmlManagedMsg.ProtoContract()]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLQueryIndexRequest", Namespace = "", IsNullable = false)]
    public class SQLQueryIndexRequest : ProcessingInfoBase
    {

        /// <summary>
        /// Unsigned 64-bit, like SubclientId, so neither can hold a negative value.
        /// </summary>
        private ulong CommcellIdField;

        public bool CommcellIdFieldSpecified;

        private int cacheTypeField;

        public bool cacheTypeFieldSpecified;

        /// <summary>
        /// A signed int with no range check, so 0 or a negative page size is stored as given; it is
        /// unrelated to SQLFileBackupInfo.pageSize, which is a long with a different ProtoMember
        /// number.
        /// </summary>
        private int PageSizeField;

        public bool PageSizeFieldSpecified;

        /// <summary>
        /// A long, so values above 2147483647 fit here but not in the int CVJobId or foreignJobId
        /// of SQLDBBackupInfo.
        /// </summary>
        private long JobIdField;

        public bool JobIdFieldSpecified;

        /// <summary>
        /// lookupFlags and initFlags are signed ints, so a word with its top bit set is stored and
        /// written as a negative number: 0x80000000 appears as -2147483648 in the attribute text.
        /// </summary>
        private int lookupFlagsField;

        public bool lookupFlagsFieldSpecified;

        private string MediaAgentNameField;

        public bool MediaAgentNameFieldSpecified;

        private ulong SubclientIdField;

        public bool SubclientIdFieldSpecified;

        private int initFlagsField;

        public bool initFlagsFieldSpecified;

        [XmlManagedMsg.ProtoMember(8246345L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ulong CommcellId
        {
            get
            {
                return this.CommcellIdField;
            }
            set
            {
                this.CommcellIdField = value;
                this.CommcellIdFieldSpecified = true;
            }
        }

        /// <summary>
        /// An int with no named values in this class, so any integer is accepted.
        /// </summary>
        [XmlManagedMsg.ProtoMember(74204L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int cacheType
        {
            get
            {
                return this.cacheTypeField;
            }
            set
            {
                this.cacheTypeField = value;
                this.cacheTypeFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(1325904L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PageSize
        {
            get
            {
                return this.PageSizeField;
            }
            set
            {
                this.PageSizeField = value;
                this.PageSizeFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(4635032L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long JobId
        {
            get
            {
                return this.JobIdField;
            }
            set
            {
                this.JobIdField = value;
                this.JobIdFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(8532269L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int lookupFlags
        {
            get
            {
                return this.lookupFlagsField;
            }
            set
            {
                this.lookupFlagsField = value;
                this.lookupFlagsFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(7881676L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MediaAgentName
        {
            get
            {
                return this.MediaAgentNameField;
            }
            set
            {
                this.MediaAgentNameField = value;
                this.MediaAgentNameFieldSpecified = true;
            }
        }

        /// <summary>
        /// Stored and written independently of CommcellId; nothing here checks the two together.
        /// </summary>
        [XmlManagedMsg.ProtoMember(941158L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ulong SubclientId
        {
            get
            {
                return this.SubclientIdField;
            }
            set
            {
                this.SubclientIdField = value;
                this.SubclientIdFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(4211543L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int initFlags
        {
            get
            {
                return this.initFlagsField;
            }
            set
            {
                this.initFlagsField = value;
                this.initFlagsFieldSpecified = true;
            }
        }
    }
}
