/*
 * Wraps the offline-browse request for XmlSerializer as two string attributes and a UserPassword
 * element. The setter of each string also turns on a public bool, so after construction the flag
 * tells whether the value was ever assigned, including by XmlSerializer, which reads attributes
 * through the setters.
 */
using XmlManagedMsg;
using CommonMsg;

namespace EVGuiMsg
{
    /// <summary>
    /// Opens a browse of an offline farm: the SQL instance, configuration database and account to read it with.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("EVGui_RemoteBrowseInitReq", Namespace = "", IsNullable = false)]
    public class RemoteBrowseInitReq : ProcessingInfoBase
    {
        private string spdocSQLInstanceNameField;

        /// <summary>
        /// False on a new request; any set, null included, makes it true, and nothing here resets
        /// it.
        /// </summary>
        public bool spdocSQLInstanceNameFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string spdocSQLInstanceName
        {
            get
            {
                return this.spdocSQLInstanceNameField;
            }
            set
            {
                this.spdocSQLInstanceNameField = value;
                this.spdocSQLInstanceNameFieldSpecified = true;
            }
        }

        private string spdocConfigDBNameField;

        /// <summary>
        /// Follows the same rule as the instance-name flag: any assignment, null included, leaves
        /// it true.
        /// </summary>
        public bool spdocConfigDBNameFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string spdocConfigDBName
        {
            get
            {
                return this.spdocConfigDBNameField;
            }
            set
            {
                this.spdocConfigDBNameField = value;
                this.spdocConfigDBNameFieldSpecified = true;
            }
        }

        private UserPassword spdocUserAccountField;

        /// <summary>
        /// Form Unqualified writes &lt;spdocUserAccount&gt; with no namespace prefix; unlike the
        /// two strings, it has no flag, so a null account simply writes no element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UserPassword spdocUserAccount
        {
            get
            {
                return this.spdocUserAccountField;
            }
            set
            {
                this.spdocUserAccountField = value;
            }
        }
    }
}
