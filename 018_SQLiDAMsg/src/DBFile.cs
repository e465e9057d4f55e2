/*
 * Carries one file record (an id, a name, a logical name, size, maxSize, systemDbFlags and four
 * reserved slots) as a serializable message type derived from ProcessingInfoBase. XmlSerializer
 * attributes map it onto an SQLiDA_DBFile element, and every value is written as an XML attribute.
 * Each value sits in a private backing field beside a public bool flag. The getter only reads the
 * field, and the setter writes it and raises the flag. Nothing else in the class touches the
 * fields, so the flag is the only way to tell an assigned 0 or null from a value that was never
 * set.
 */
using System;
using System.Xml.Serialization;
using XmlManagedMsg;
namespace SQLiDAMsg
{

    /// <summary>
    /// ProtoClass and ProtoContract mark the type for the XmlManagedMsg library, and XmlRoot fixes
    /// the root element name as SQLiDA_DBFile in the empty namespace, so renaming the C# class does
    /// not change the element name that is read and written.
    /// </summary>
    [XmlManagedMsg.ProtoClass(583861018L)]
    [System.SerializableAttribute()]
    [XmlManagedMsg.ProtoContract()]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_DBFile", Namespace = "", IsNullable = false)]
    public class DBFile : ProcessingInfoBase
    {

        /// <summary>
        /// Each private field has a public bool partner named after it with a Specified suffix; on
        /// a new instance every field holds its type default (null or 0) and every flag is false.
        /// </summary>
        private string reservedOption1Field;

        /// <summary>
        /// Public and writable, so callers can clear it back to false after an assignment or raise
        /// it without assigning; the setters in this class only ever set flags to true.
        /// </summary>
        public bool reservedOption1FieldSpecified;

        /// <summary>
        /// Unsigned 64-bit, so id and systemDbFlags hold 0 through 18446744073709551615 and no
        /// negative value, unlike the signed long used by size and maxSize.
        /// </summary>
        private ulong idField;

        public bool idFieldSpecified;

        private string reservedOption2Field;

        public bool reservedOption2FieldSpecified;

        private int reservedOption3Field;

        public bool reservedOption3FieldSpecified;

        private int reservedOption4Field;

        public bool reservedOption4FieldSpecified;

        private string nameField;

        public bool nameFieldSpecified;

        private string logicalNameField;

        public bool logicalNameFieldSpecified;

        private long maxSizeField;

        public bool maxSizeFieldSpecified;

        private ulong systemDbFlagsField;

        public bool systemDbFlagsFieldSpecified;

        private long sizeField;

        public bool sizeFieldSpecified;

        /// <summary>
        /// The numbers 9319956 to 9319959 on the four reserved properties recur on the same-named
        /// properties of SQLDBBackupInfo, SQLDBBackupMetadata and SQLFileBackupInfo. Here
        /// reservedOption1 and reservedOption2 are strings and reservedOption3 and reservedOption4
        /// are ints, which is the reverse of those classes.
        /// </summary>
        [XmlManagedMsg.ProtoMember(9319956L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string reservedOption1
        {
            get
            {
                return this.reservedOption1Field;
            }
            set
            {
                this.reservedOption1Field = value;
                // Raised on every assignment, including assigning null, so for a string property a
                // raised flag means the setter ran, not that the value is non-null.
                this.reservedOption1FieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(3355L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ulong id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
                this.idFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(9319957L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string reservedOption2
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
        public int reservedOption3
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
        public int reservedOption4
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

        [XmlManagedMsg.ProtoMember(3373707L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
                this.nameFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(14507572L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string logicalName
        {
            get
            {
                return this.logicalNameField;
            }
            set
            {
                this.logicalNameField = value;
                this.logicalNameFieldSpecified = true;
            }
        }

        /// <summary>
        /// Signed and unchecked, so a negative maxSize, or one smaller than size, is stored exactly
        /// as given.
        /// </summary>
        [XmlManagedMsg.ProtoMember(5220229L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long maxSize
        {
            get
            {
                return this.maxSizeField;
            }
            set
            {
                this.maxSizeField = value;
                this.maxSizeFieldSpecified = true;
            }
        }

        /// <summary>
        /// Only stored and returned; this class gives the individual bits no meaning.
        /// </summary>
        [XmlManagedMsg.ProtoMember(2503546L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ulong systemDbFlags
        {
            get
            {
                return this.systemDbFlagsField;
            }
            set
            {
                this.systemDbFlagsField = value;
                this.systemDbFlagsFieldSpecified = true;
            }
        }

        [XmlManagedMsg.ProtoMember(3530753L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long size
        {
            get
            {
                return this.sizeField;
            }
            set
            {
                this.sizeField = value;
                this.sizeFieldSpecified = true;
            }
        }
    }
}
