/*
 * Declares XmlSerializer types without members in the manifest namespace, which other manifest
 * classes refer to. XmlSerializer skips attributes and children it has no member for, so anything
 * inside these elements is dropped when the XML is read and written back.
 */
namespace PrideZa.Manifest {
    // The element and enum types of Manifest.xml that SPWeb and SPSite refer to; no caller reads their members.
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-manifest-schema")]
    public partial class DictionaryEntry {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-manifest-schema")]
    public partial class SPEventReceiverDefinition {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-manifest-schema")]
    public partial class SPUserCustomActionDefinition {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-manifest-schema")]
    public partial class SPUserResourceDefinition {
    }

    /// <summary>
    /// With no members, any text read into this enum, and any value written from it, makes
    /// XmlSerializer throw; AnonymousState behaves the same way.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-manifest-schema")]
    public enum WebASPXPageIndexMode {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-manifest-schema")]
    public enum AnonymousState {
    }
}
