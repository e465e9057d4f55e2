/*
 * Holds what an offline-mining restore needs to read a farm from SQL: a database server instance,
 * the configuration database on it and the account to log in with. Each string property has a
 * public companion flag that its setter raises. The account has no flag. The class is read and
 * written by XML serialization under the root name given below.
 */
using XmlManagedMsg;
using CommonMsg;

namespace TMMsgMsg
{
    /// <summary>
    /// Restore options of an offline-mining job: the SQL instance, configuration database and account to read the farm with.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("TMMsg_OfflineMiningRestoreOptions", Namespace = "", IsNullable = false)]
    public class OfflineMiningRestoreOptions : ProcessingInfoBase
    {
        private string configDatabaseField;

        public bool configDatabaseFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string configDatabase
        {
            get
            {
                return this.configDatabaseField;
            }
            set
            {
                this.configDatabaseField = value;
                // The flag turns true on any assignment through the property, null included, and
                // nothing here clears it. Writing the backing field directly leaves the flag
                // false.
                this.configDatabaseFieldSpecified = true;
            }
        }

        private string sqlInstanceField;

        public bool sqlInstanceFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sqlInstance
        {
            get
            {
                return this.sqlInstanceField;
            }
            set
            {
                this.sqlInstanceField = value;
                this.sqlInstanceFieldSpecified = true;
            }
        }

        /// <summary>
        /// Carried as an unqualified child element rather than an attribute; it stays null until
        /// set.
        /// </summary>
        private UserPassword userAccountOfSQLField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UserPassword userAccountOfSQL
        {
            get
            {
                return this.userAccountOfSQLField;
            }
            set
            {
                this.userAccountOfSQLField = value;
            }
        }
    }
}
