namespace PrideZa.ViewFormsList {
    // ViewFormsList.xml of a content-deployment package: the views and forms of the exported lists,
    // with the members CVSPImportMerger (059) sets.
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-viewformlist-schema")]
    [System.Xml.Serialization.XmlRootAttribute("ViewFormsList", Namespace="urn:deployment-viewformlist-schema", IsNullable=false)]
    public partial class SPViewFormsList {

        [System.Xml.Serialization.XmlElementAttribute("ViewForm")]
        public SPViewForm[] ViewForm { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-viewformlist-schema")]
    public partial class SPViewForm {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type { get; set; }
    }
}
