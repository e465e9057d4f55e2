/*
 * Declares the types that XmlSerializer maps to and from a parameter document, with
 * SharePoint2k10Parameter as the root element. The root holds scalar settings, per-operation
 * option objects and a list of SPOption type/value pairs. The root and the types share one
 * namespace, but every child element is unqualified, so only the root element sits in that
 * namespace. Nothing here reads or writes XML; the field declarations alone decide element names,
 * write order and which values appear.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace SharePoint2k10Parameter
{
    [XmlRoot(Namespace = "http://www.pelvevel.com/SPParam", IsNullable = false)]
    [XmlType(Namespace = "http://www.pelvevel.com/SPParam")]
    public class SharePoint2k10Parameter
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string EntityType;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string EntityPath;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string StagingPath;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool IsConfigurationOnly;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool IsBackup;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool IsOverWrite;

        /// <summary>
        /// Uses XmlSerializer's Specified pattern: IsOverWrite is written only while this is true,
        /// and reading sets it to true when the element is present. False here means the value was
        /// absent, not that it was false; the other bools have no partner and are always written.
        /// </summary>
        [XmlIgnore]
        public bool IsOverWriteSpecified;

        /// <summary>
        /// Each option object is a single child element that stays null when its element is absent
        /// and writes nothing while it is null.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public BackupSiteCollectionOptions BackupSiteCollectionOptions;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public RestoreSiteCollectionOptions RestoreSiteCollectionOptions;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public BackupFarmOptions BackupFarmOptions;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public RestoreFarmOptions RestoreFarmOptions;

        /// <summary>
        /// Each SPOption becomes its own UnusedOptions element directly under the parent, with no
        /// wrapping list element; a null array writes none.
        /// </summary>
        [XmlElement("UnusedOptions", Form = XmlSchemaForm.Unqualified)]
        public SPOption[] UnusedOptions;
    }
    
    [XmlType(Namespace = "http://www.pelvevel.com/SPParam")]
    public class BackupSiteCollectionOptions
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool IsUseSqlSnapshot;
        [XmlIgnore]
        public bool IsUseSqlSnapshotSpecified;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool IsNoSiteLock;
        [XmlIgnore]
        public bool IsNoSiteLockSpecified;

        [XmlElement("UnusedOptions", Form = XmlSchemaForm.Unqualified)]
        public SPOption[] UnusedOptions;
    }
    [XmlType(Namespace = "http://www.pelvevel.com/SPParam")]
    public class SPOption
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Type;
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Value;
    }

    [XmlType(Namespace = "http://www.pelvevel.com/SPParam")]
    public class FarmCredentials
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string UserName;
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Password;

        [XmlElement("UnusedOptions", Form = XmlSchemaForm.Unqualified)]
        public SPOption[] UnusedOptions;
    }
}
