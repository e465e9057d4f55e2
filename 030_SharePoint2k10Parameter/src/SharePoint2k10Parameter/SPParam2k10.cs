/*
 * Option sets for restoring a farm, backing up a farm and restoring a site collection, shaped for
 * XmlSerializer with unqualified child elements. Each int or bool field is paired with an ignored
 * "Specified" flag that decides whether the value reaches the XML and records whether it appeared
 * when read back.
 */
namespace SharePoint2k10Parameter {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/SPParam")]
    public class RestoreFarmOptions {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int RestoreThreads;
        
        /// <summary>
        /// XmlSerializer writes RestoreThreads only when this is true and sets it true when the
        /// element is read, so a thread count of, say, 4 with this left false is dropped from the
        /// output.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RestoreThreadsSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RestoreMethod;
        
        /// <summary>
        /// Null string fields such as this one are left out of the serialized XML.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string NewDatabaseServer;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public FarmCredentials FarmCredentials;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsPreserveChangeLog;
        
        /// <summary>
        /// With this false, IsPreserveChangeLog is not written, so a reader cannot tell an explicit
        /// false from an absent element.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPreserveChangeLogSpecified;
        
        /// <summary>
        /// An array marked as an element is written as repeated UnusedOptions elements with no
        /// wrapping parent; a null array writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("UnusedOptions", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SPOption[] UnusedOptions;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/SPParam")]
    public class BackupFarmOptions {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int BackupThreads;
        
        /// <summary>
        /// Same pairing as RestoreThreadsSpecified: BackupThreads is written only when this is
        /// true.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackupThreadsSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BackupMethod;
        
        [System.Xml.Serialization.XmlElementAttribute("UnusedOptions", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SPOption[] UnusedOptions;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pelvevel.com/SPParam")]
    public class RestoreSiteCollectionOptions {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DatabaseName;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SqlDatabaseServer;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsGradualDelete;
        
        /// <summary>
        /// IsGradualDelete is written only when this is true and is set on read when the element is
        /// present.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsGradualDeleteSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HostHeader;
        
        [System.Xml.Serialization.XmlElementAttribute("UnusedOptions", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SPOption[] UnusedOptions;
    }
}
