/*
 * Maps the lookup-list map for XmlSerializer. The root holds LookupList elements directly, with no
 * wrapper element, each list holds LookupItem elements, and every scalar value is an attribute.
 */
namespace PrideZa.LookupListMap {
    // LookupListMap.xml of a content-deployment package: the lists that lookup fields point at and
    // their items, with the members CVSPImportMerger (059) reads and sets.
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-lookuplistmap-schema")]
    [System.Xml.Serialization.XmlRootAttribute("LookupLists", Namespace="urn:deployment-lookuplistmap-schema", IsNullable=false)]
    public partial class SPLookupLists {

        /// <summary>
        /// XmlElement on an array writes one LookupList element per entry straight under the root,
        /// not inside a container.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("LookupList")]
        public SPLookupList[] LookupList { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-lookuplistmap-schema")]
    public partial class SPLookupList {

        /// <summary>
        /// The property name is plural, but each entry is read and written as a LookupItem element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("LookupItem")]
        public SPLookupItem[] LookupItems { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Url { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-lookuplistmap-schema")]
    public partial class SPLookupItem {

        /// <summary>
        /// Id and DocId are kept as the raw attribute text; nothing here parses them.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DocId { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Url { get; set; }
    }
}
