/*
 * Maps a root-object entry for XmlSerializer. Every value is an attribute, and the two Specified
 * flags decide whether Type and IsDependency appear at all.
 */
namespace PrideZa.RootObjectMap {
    // The entry type and the object-type enum of RootObjectMap.xml that SPRootObjects refers to, with the
    // members CVSPImportMerger (059) sets.
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-rootobjectmap-schema")]
    public partial class SPRootObject {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SPDeploymentObjectType Type { get; set; }

        /// <summary>
        /// XmlSerializer writes Type only while this is true and sets it to true when it reads a
        /// Type attribute, so setting Type without this flag leaves the attribute out.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ParentId { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WebUrl { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Url { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsDependency { get; set; }

        /// <summary>
        /// Same rule for IsDependency: without this flag it is not written, even when true.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsDependencySpecified { get; set; }
    }

    /// <summary>
    /// Written by member name, e.g. Folder as "Folder"; the numeric values 0 to 3 never appear in
    /// the XML.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-rootobjectmap-schema")]
    public enum SPDeploymentObjectType {
        Web,
        List,
        Folder,
        File,
    }
}
