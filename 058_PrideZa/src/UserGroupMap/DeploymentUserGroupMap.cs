/*
 * Maps the user-group map for XmlSerializer. Users sit inside a Users wrapper element as User
 * children, and each user's fields are attributes.
 */
namespace PrideZa.UserGroupMap {
    // UserGroup.xml of a content-deployment package: the users of the exported site collection, with the
    // members RALNEREXExportParser (059) reads.
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-usergroupmap-schema")]
    [System.Xml.Serialization.XmlRootAttribute("UserGroupMap", Namespace="urn:deployment-usergroupmap-schema", IsNullable=false)]
    public partial class DeploymentUserGroupMap {

        /// <summary>
        /// XmlArrayItem without XmlArray gives a wrapper element named after the property.
        /// IsNullable=false means null entries are not written as nil elements.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("User", IsNullable=false)]
        public DeploymentUser[] Users { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-usergroupmap-schema")]
    public partial class DeploymentUser {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Login { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SystemId { get; set; }

        /// <summary>
        /// Has no Specified flag, so it is always written, and it is false when the attribute is
        /// missing on read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsDeleted { get; set; }
    }
}
