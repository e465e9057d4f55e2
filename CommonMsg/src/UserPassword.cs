/*
 * An account message for XML serialization, written under the root element Common_UserPassword
 * with no namespace. userName is a string attribute, and password is a byte array attribute that
 * the serializer writes as base64 text.
 */
using XmlManagedMsg;

namespace CommonMsg
{
    /// <summary>
    /// An account: the user name and the password as the bytes of its encrypted text.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("Common_UserPassword", Namespace = "", IsNullable = false)]
    public class UserPassword : ProcessingInfoBase
    {
        private string userNameField;

        /// <summary>
        /// Each setter sets its Specified flag to true, even when given null. Nothing in this class
        /// clears the flag, so it only records that the property was assigned at some point.
        /// </summary>
        public bool userNameFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string userName
        {
            get
            {
                return this.userNameField;
            }
            set
            {
                this.userNameField = value;
                this.userNameFieldSpecified = true;
            }
        }

        private byte[] passwordField;

        public bool passwordFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte[] password
        {
            get
            {
                return this.passwordField;
            }
            set
            {
                this.passwordField = value;
                this.passwordFieldSpecified = true;
            }
        }
    }
}
