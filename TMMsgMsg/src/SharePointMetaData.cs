/*
 * Describes how one farm item is to be restored. It names the source item and the kind of item. It
 * also gives the new name, web application, database server, directory, database and service the
 * item should get, plus credentials. Every string and the enum are XML attributes, and each setter
 * also raises a matching public flag, so a caller can tell an assigned value from one never set.
 * The credentials element has no flag.
 */
using XmlManagedMsg;
using CommonMsg;

namespace TMMsgMsg
{
    /// <summary>
    /// One restore option of a farm item: the source item path, the kind of item and the new names, places and account to give it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("TMMsg_SharePointMetaData", Namespace = "", IsNullable = false)]
    public class SharePointMetaData : ProcessingInfoBase
    {
        private string sourceItemField;

        /// <summary>
        /// The flag goes true on every assignment through the property, also when the value is null
        /// or empty. Nothing in the class resets it.
        /// </summary>
        public bool sourceItemFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sourceItem
        {
            get
            {
                return this.sourceItemField;
            }
            set
            {
                this.sourceItemField = value;
                this.sourceItemFieldSpecified = true;
            }
        }

        /// <summary>
        /// The enum's first member is WEBAPPLICATION, so an instance never given a kind still reads
        /// as WEBAPPLICATION. Only sharePointMetaDataTypeFieldSpecified being false shows that the
        /// kind was not set.
        /// </summary>
        private SharePointMetaDataType sharePointMetaDataTypeField;

        public bool sharePointMetaDataTypeFieldSpecified;

        /// <summary>
        /// Written as an attribute holding the member name, for example
        /// sharePointMetaDataType="DATABASE".
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SharePointMetaDataType sharePointMetaDataType
        {
            get
            {
                return this.sharePointMetaDataTypeField;
            }
            set
            {
                this.sharePointMetaDataTypeField = value;
                this.sharePointMetaDataTypeFieldSpecified = true;
            }
        }

        private string newNameField;

        public bool newNameFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string newName
        {
            get
            {
                return this.newNameField;
            }
            set
            {
                this.newNameField = value;
                this.newNameFieldSpecified = true;
            }
        }

        /// <summary>
        /// The new web application URL and name travel as two separate attributes with separate
        /// flags, so either can be set without the other.
        /// </summary>
        private string newWebApplicationURLField;

        public bool newWebApplicationURLFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string newWebApplicationURL
        {
            get
            {
                return this.newWebApplicationURLField;
            }
            set
            {
                this.newWebApplicationURLField = value;
                this.newWebApplicationURLFieldSpecified = true;
            }
        }

        private string newWebApplicationNameField;

        public bool newWebApplicationNameFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string newWebApplicationName
        {
            get
            {
                return this.newWebApplicationNameField;
            }
            set
            {
                this.newWebApplicationNameField = value;
                this.newWebApplicationNameFieldSpecified = true;
            }
        }

        /// <summary>
        /// Follows the same setter pattern as the other new-value attributes: assigning through the
        /// property sets the value and its flag together. Code that fills the backing field
        /// directly must also set the flag itself.
        /// </summary>
        private string newDatabaseServerNameField;

        public bool newDatabaseServerNameFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string newDatabaseServerName
        {
            get
            {
                return this.newDatabaseServerNameField;
            }
            set
            {
                this.newDatabaseServerNameField = value;
                this.newDatabaseServerNameFieldSpecified = true;
            }
        }

        private string newDirectoryNameField;

        public bool newDirectoryNameFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string newDirectoryName
        {
            get
            {
                return this.newDirectoryNameField;
            }
            set
            {
                this.newDirectoryNameField = value;
                this.newDirectoryNameFieldSpecified = true;
            }
        }

        private string newDatabaseNameField;

        public bool newDatabaseNameFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string newDatabaseName
        {
            get
            {
                return this.newDatabaseNameField;
            }
            set
            {
                this.newDatabaseNameField = value;
                this.newDatabaseNameFieldSpecified = true;
            }
        }

        private string newServiceNameField;

        public bool newServiceNameFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string newServiceName
        {
            get
            {
                return this.newServiceNameField;
            }
            set
            {
                this.newServiceNameField = value;
                this.newServiceNameFieldSpecified = true;
            }
        }

        /// <summary>
        /// Credentials go out as an unqualified child element rather than an attribute and have no
        /// companion flag. The value stays null until a caller assigns one.
        /// </summary>
        private UserPassword credentialsField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UserPassword credentials
        {
            get
            {
                return this.credentialsField;
            }
            set
            {
                this.credentialsField = value;
            }
        }
    }
}
