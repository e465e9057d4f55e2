/*
 * Maps the export settings document for XmlSerializer. Each property is written as an attribute of
 * the root ExportSettings element in the export-settings namespace, and the three enums supply the
 * allowed attribute values.
 */
namespace PrideZa.ExportSettings {
    // ExportSettings.xml of a content-deployment package, with the members CVSPImportMerger (059) sets.
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-exportsettings-schema")]
    [System.Xml.Serialization.XmlRootAttribute("ExportSettings", Namespace="urn:deployment-exportsettings-schema", IsNullable=false)]
    public partial class SPExportSettings {

        /// <summary>
        /// A null string property leaves its attribute out of the written XML.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SiteUrl { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FileLocation { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BaseFileName { get; set; }

        /// <summary>
        /// Enum values are written by member name, e.g. WssOnly as "WssOnly". There is no Specified
        /// companion, so the attribute is always written, as None when it was never set.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SPIncludeSecurity IncludeSecurity { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SPIncludeVersions IncludeVersions { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SPExportMethodType ExportMethod { get; set; }

        /// <summary>
        /// Written as "true" or "false"; when the attribute is absent on read, the property stays
        /// false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ExcludeDependencies { get; set; }
    }

    [System.SerializableAttribute()]
    public enum SPIncludeSecurity { None, WssOnly, All }

    [System.SerializableAttribute()]
    public enum SPIncludeVersions { LastMajor, CurrentVersion, LastMajorAndMinor, All }

    [System.SerializableAttribute()]
    public enum SPExportMethodType { ExportAll, ExportChanges }
}
