/*
 * Defines the message types for database instances, databases, their file groups, table names and
 * log marks. Each type can be written as XML through XmlSerializer attributes and carried through
 * the XmlManagedMsg proto attributes. The types nest: a DatabaseList holds DatabaseInfo entries,
 * and each DatabaseInfo may hold one DatabaseContents. That DatabaseContents' groupList holds
 * DBFileGroup entries with their DBFile lists, while AutoDiscoverInstancesReq carries InstanceInfo
 * entries and SQLLogMarkResponse carries SQLLogMarkInfo entries. Every scalar property pairs a
 * private backing field with a public ...FieldSpecified flag that its setter raises, so an
 * assigned value, even zero or null, can be told from one never set. List and nested-object
 * properties have no flag and start as null, and no type validates what it stores.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using XmlManagedMsg;

namespace SQLiDAMsg {
    /// <summary>
    /// Serialized on its own, this type becomes an SQLiDA_DBFileGroup root element with an empty
    /// namespace. Inside DatabaseContents.groupList, each instance is named by that property's
    /// XmlElement instead. The ProtoClass number differs for each of the ten classes in this file.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_DBFileGroup", Namespace="", IsNullable=false)]
    [System.SerializableAttribute()]
    [ProtoContract]
    [ProtoClass( 576250757 )]
    public class DBFileGroup : ProcessingInfoBase {
        
        /// <summary>
        /// Backing store read directly by the getter, so it stays null until the setter or a
        /// deserializer assigns it.
        /// </summary>
        private string reservedOption1Field;
        
        
        /// <summary>
        /// Raised by the reservedOption1 setter and never cleared by this class. Because it is a
        /// public field, callers can reset it, or raise it without supplying a value. Assigning
        /// null through the property still sets it to true.
        /// </summary>
        public bool reservedOption1FieldSpecified;
        /// <summary>
        /// Defaults to 0, so a zero read from id only means an assigned zero when idFieldSpecified
        /// is true.
        /// </summary>
        private ulong idField;
        
        
        public bool idFieldSpecified;
        
        private string reservedOption2Field;
        
        
        public bool reservedOption2FieldSpecified;
        /// <summary>
        /// Starts null and has no Specified flag, so null is how an absent file list shows up;
        /// check for null before iterating.
        /// </summary>
        private List<DBFile> fileListField;
        
        private int reservedOption3Field;
        
        
        public bool reservedOption3FieldSpecified;
        
        private int reservedOption4Field;
        
        
        public bool reservedOption4FieldSpecified;
        
        private string nameField;
        
        /// <summary>
        /// Set by the name setter alone; an empty string assigned through the property still counts
        /// as specified.
        /// </summary>
        public bool nameFieldSpecified;
        
        /// <summary>
        /// Signed long; nothing here rejects a negative size or relates it to the sizes of the
        /// files in fileList.
        /// </summary>
        private long sizeField;
        
        
        public bool sizeFieldSpecified;
        
        /// <summary>
        /// Written as an attribute on the group's element. Its proto tag 9319956 is the tag every
        /// reservedOption1 in this file uses. The reservedOption2 to reservedOption4 members follow
        /// it as 9319957, 9319958 and 9319959 in every class that has them.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        [XmlManagedMsg.ProtoMember(9319956L)]
        public string reservedOption1 {
            get {
                return this.reservedOption1Field;
            }
            // Assigning always marks the field specified, even when the new value equals the old
            // one, so the flag records that a write happened, not that the value changed.
            set {
                this.reservedOption1Field = value;
                this.reservedOption1FieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Unsigned, unlike DatabaseInfo.dbId, which is an int; nothing in these types links a
        /// group to its database through these two values.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        [XmlManagedMsg.ProtoMember(3355L)]
        public ulong id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.idFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttribute()]
        [XmlManagedMsg.ProtoMember(9319957L)]
        public string reservedOption2 {
            get {
                return this.reservedOption2Field;
            }
            set {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }
        
        /// <summary>
        /// XmlElement on a list makes XmlSerializer write each DBFile as its own fileList element
        /// directly under the group, with no wrapping element. The ListAttribute string repeats the
        /// element type's namespace-qualified name as plain text, so renaming or moving DBFile will
        /// not update it.
        /// </summary>
        [System.Xml.Serialization.XmlElement("fileList", Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlManagedMsg.ProtoMember(2423866L)]
        [ListAttribute("SQLiDAMsg.DBFile")]
        public List<DBFile> fileList {
            get {
                return this.fileListField;
            }
            // Stores the reference as given and raises no flag, so the caller's list and this
            // message share one instance and later edits to that list appear here.
            set {
                this.fileListField = value;
            }
        }
        
        /// <summary>
        /// An int attribute whose default 0 matches an assigned 0; only
        /// reservedOption3FieldSpecified tells the two apart.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        [XmlManagedMsg.ProtoMember(9319958L)]
        public int reservedOption3 {
            get {
                return this.reservedOption3Field;
            }
            set {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttribute()]
        [XmlManagedMsg.ProtoMember(9319959L)]
        public int reservedOption4 {
            get {
                return this.reservedOption4Field;
            }
            set {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }
        
        /// <summary>
        /// The proto tag 3373707 is also used by DatabaseInfo.name and SQLLogMarkInfo.name, so the
        /// same-named member keeps one tag across classes.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        [XmlManagedMsg.ProtoMember(3373707L)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.nameFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Shares proto tag 3530753 with DatabaseInfo.size; no total is computed from the files, so
        /// the value is whatever the sender assigned.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        [XmlManagedMsg.ProtoMember(3530753L)]
        public long size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
                this.sizeFieldSpecified = true;
            }
        }
    }
    
    /// <summary>
    /// Root element SQLiDA_DatabaseContents when serialized alone. Inside DatabaseInfo it is
    /// written as the dbContents element, holding the file groups as repeated groupList children.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_DatabaseContents", Namespace = "", IsNullable = false)]
    [System.SerializableAttribute()]
    [ProtoContract]
    [ProtoClass( 582445525 )]
    public class DatabaseContents :ProcessingInfoBase {    
        /// <summary>
        /// Null until assigned; the getter hands back this field unchanged.
        /// </summary>
        private string reservedOption1Field;
        
        public bool reservedOption1FieldSpecified;
        private string reservedOption2Field;
        
        public bool reservedOption2FieldSpecified;
        
        /// <summary>
        /// Defaults to 0; read reservedOption3FieldSpecified to know whether 0 was sent.
        /// </summary>
        private int reservedOption3Field;
        public bool reservedOption3FieldSpecified;
        
        /// <summary>
        /// No Specified flag; null means no groups were attached, which differs from an empty list,
        /// where the XML would simply carry no groupList elements.
        /// </summary>
        private List<DBFileGroup> groupListField;
        
        private int reservedOption4Field;
        
        public bool reservedOption4FieldSpecified;
        
        [System.Xml.Serialization.XmlAttribute()]
        [ProtoMember(9319956L)]
        public string reservedOption1 {
            get {
                return this.reservedOption1Field;
            }
            set {
                this.reservedOption1Field = value;
                this.reservedOption1FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttribute()]
        [ProtoMember(9319957L)]
        public string reservedOption2 {
            get {
                return this.reservedOption2Field;
            }
            set {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttribute()]
        [ProtoMember(9319958L)]
        public int reservedOption3 {
            get {
                return this.reservedOption3Field;
            }
            set {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Each DBFileGroup is written as a sibling groupList element under the contents element,
        /// with no wrapper. The ListAttribute text names the element type as SQLiDAMsg.DBFileGroup,
        /// matching the generic argument.
        /// </summary>
        [ProtoMember(9946045L)]
        [ListAttribute("SQLiDAMsg.DBFileGroup")]
        [System.Xml.Serialization.XmlElement("groupList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<DBFileGroup> groupList {
            get {
                return this.groupListField;
            }
            // Keeps the caller's list reference rather than a copy, so the groups can still be
            // changed through the caller's list after assignment.
            set {
                this.groupListField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttribute()]
        [ProtoMember(9319959L)]
        public int reservedOption4 {
            get {
                return this.reservedOption4Field;
            }
            set {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }
    }
    
    /// <summary>
    /// Describes one database: its identity (dbId, dbGUID, name), state, server, creation time,
    /// size, snapshot and recovery settings, and an optional nested DatabaseContents. Three facts
    /// are carried twice, as a number and as text: state and stateName, recoveryModel and
    /// recoveryModelName, creationUnixTime and creationTime. The setters are independent, so
    /// nothing keeps each pair consistent.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_DatabaseInfo", Namespace="", IsNullable=false)]
    [System.SerializableAttribute()]
    [ProtoContract]
    [ProtoClass( 577505513 )]
    public class DatabaseInfo :ProcessingInfoBase {
        
        /// <summary>
        /// Signed int defaulting to 0; whether 0 was sent is known only through dbIdFieldSpecified.
        /// </summary>
        private int dbIdField;
        
        
        public bool dbIdFieldSpecified;
        
        /// <summary>
        /// Held as a plain string and never parsed, so any text, including a malformed GUID, is
        /// accepted.
        /// </summary>
        private string dbGUIDField;
        public bool dbGUIDFieldSpecified;
        
        private int stateField;
        public bool stateFieldSpecified;
        
        private string serverNameField;
        public bool serverNameFieldSpecified;
        
        /// <summary>
        /// Unsigned; the default 0 is only an assigned value when creationUnixTimeFieldSpecified is
        /// true.
        /// </summary>
        private ulong creationUnixTimeField;
        public bool creationUnixTimeFieldSpecified;
        
        private long sizeField;
        public bool sizeFieldSpecified;
        private string reservedOption1Field;

        public bool reservedOption1FieldSpecified;
        
        private string reservedOption2Field;
        public bool reservedOption2FieldSpecified;
        
        /// <summary>
        /// Defaults to false, so the flag beside it is what separates a database reported as not a
        /// snapshot from one whose snapshot status was never set.
        /// </summary>
        private bool isSnapShotField;
        public bool isSnapShotFieldSpecified;      
        
        private int reservedOption3Field;
        public bool reservedOption3FieldSpecified;
        
        private int reservedOption4Field;
        public bool reservedOption4FieldSpecified;
        
        private int recoveryModelField;
        public bool recoveryModelFieldSpecified;
        
        private string recoveryModelNameField;
        public bool recoveryModelNameFieldSpecified;
        
        /// <summary>
        /// No Specified flag; a null reference means no contents were attached to this database.
        /// </summary>
        private DatabaseContents dbContentsField;
        
        private string nameField;
        public bool nameFieldSpecified;
        private string stateNameField;
        public bool stateNameFieldSpecified;
        private string creationTimeField;
        public bool creationTimeFieldSpecified;

        /// <summary>
        /// Written as an attribute, so it appears on the database element alongside the other
        /// scalar values, not as a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3075641L)]
        public int dbId {
            get {
                return this.dbIdField;
            }
            set {
                this.dbIdField = value;
                // Sets the same public flag as the other setters, only without the this.
                // qualifier.
                dbIdFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(2829319L)]
        public string dbGUID {
            get {
                return this.dbGUIDField;
            }
            set {
                this.dbGUIDField = value;
                this.dbGUIDFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9094289L)]
        public int state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
                this.stateFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(2606190L)]
        public string serverName {
            get {
                return this.serverNameField;
            }
            set {
                this.serverNameField = value;
                this.serverNameFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Kept apart from creationTime; setting one does not fill in the other.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(7413876L)]
        public ulong creationUnixTime {
            get {
                return this.creationUnixTimeField;
            }
            set {
                this.creationUnixTimeField = value;
                this.creationUnixTimeFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Uses proto tag 3530753, the same tag as DBFileGroup.size.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3530753L)]
        public long size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
                this.sizeFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319956L)]
        public string reservedOption1 {
            get { return this.reservedOption1Field; }
            set {
                this.reservedOption1Field = value;
                this.reservedOption1FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319957L)]
        public string reservedOption2 {
            get {
                return this.reservedOption2Field;
            }
            set {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }
        /// <summary>
        /// Setting false still raises isSnapShotFieldSpecified, which is how an explicit false is
        /// told apart from the default.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(10744110L)]
        public bool isSnapShot {
            get {
                return this.isSnapShotField;
            }
            set {
                this.isSnapShotField = value;
                this.isSnapShotFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319958L)]
        public int reservedOption3 {
            get {
                return this.reservedOption3Field;
            }
            set {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319959L)]
        public int reservedOption4 {
            get {
                return this.reservedOption4Field;
            }
            set {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Numeric form of the recovery model; recoveryModelName is stored separately and is not
        /// derived from this value.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9175188L)]
        public int recoveryModel {
            get {
                return this.recoveryModelField;
            }
            set {
                this.recoveryModelField = value;
                this.recoveryModelFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(14058815L)]
        public string recoveryModelName {
            get {
                return this.recoveryModelNameField;
            }
            set {
                this.recoveryModelNameField = value;
                this.recoveryModelNameFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// XmlElement without a name makes XmlSerializer use the property name, giving one
        /// dbContents child element. A null value is left out of the XML output.
        /// </summary>
        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [ProtoMember(15494584L)]
        public DatabaseContents dbContents {
            get {
                return this.dbContentsField;
            }
            set {
                // Assigns the reference with no flag, so a null assignment simply removes the
                // nested contents.
                this.dbContentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3373707L)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.nameFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(11076284L)]
        public string stateName {
            get {
                return this.stateNameField;
            }
            set {
                this.stateNameField = value;
                this.stateNameFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Free text beside creationUnixTime; no conversion between the two happens here.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(8957516L)]
        public string creationTime {
            get {
                return this.creationTimeField;
            }
            set {
                this.creationTimeField = value;
                this.creationTimeFieldSpecified = true;
            }
        }
    }
    
    /// <summary>
    /// Root element SQLiDA_DatabaseList. Its only content is the dbList entries, each a
    /// DatabaseInfo with its own optional nested contents.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_DatabaseList", Namespace="", IsNullable=false)]
    [System.SerializableAttribute()]
    [ProtoContract]
    [ProtoClass( 577590489 )]
    public class DatabaseList :ProcessingInfoBase {
        
        /// <summary>
        /// Null until assigned; no flag marks whether a list was supplied.
        /// </summary>
        private List<DatabaseInfo> dbListField;
        
        /// <summary>
        /// Each DatabaseInfo becomes a sibling dbList element. Proto tag 2998844 is also used by
        /// AutoDiscoverInstancesReq.dbList, which holds InstanceInfo items instead.
        /// </summary>
        [ProtoMember(2998844L)]
        [ListAttribute("SQLiDAMsg.DatabaseInfo")]
        [System.Xml.Serialization.XmlElement("dbList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<DatabaseInfo> dbList {
            get {
                return this.dbListField;
            }
            set {
                // Stores the caller's list reference, not a copy.
                this.dbListField = value;
            }
        }
    }
    
    /// <summary>
    /// Root element SQLiDA_DBTableList, holding only table names as strings.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_DBTableList", Namespace="", IsNullable=false)]
    [System.SerializableAttribute()]
    [ProtoContract]
    [ProtoClass( 580292270 )]
    public class DBTableList :ProcessingInfoBase {
        /// <summary>
        /// Null until assigned; an empty list and null both produce no tableNames elements in XML.
        /// </summary>
        private List<string> tableNamesField;
        
        /// <summary>
        /// Each name becomes its own tableNames text element. Unlike the other lists here, the
        /// ListAttribute text is String, with no namespace prefix.
        /// </summary>
        [ProtoMember(6020122L)]
        [ListAttribute("String")]
        [System.Xml.Serialization.XmlElement("tableNames", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<string> tableNames {
            get {
                return this.tableNamesField;
            }
            set {
                this.tableNamesField = value;
            }
        }
    }
    
    /// <summary>
    /// Describes one server instance: its names (serverInstanceName, serverName, instanceName),
    /// version as both majorVersion and version text, and type as both an int and typeString. It
    /// also carries clustered and local flags. Like DatabaseInfo's paired values, each pair is set
    /// independently and nothing keeps them consistent.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_InstanceInfo", Namespace="", IsNullable=false)]
    [System.SerializableAttribute()]
    [ProtoContract]
    [ProtoClass( 583954179 )]
    public class InstanceInfo :ProcessingInfoBase {
        
        /// <summary>
        /// Kept separately from serverName and instanceName; nothing here builds one from the
        /// others.
        /// </summary>
        private string serverInstanceNameField;
        public bool serverInstanceNameFieldSpecified;
        
        /// <summary>
        /// Defaults to 0; the version string is not parsed to fill it.
        /// </summary>
        private int majorVersionField;
        public bool majorVersionFieldSpecified;
        
        private int typeField;
        public bool typeFieldSpecified;
        private string serverNameField;
        
        public bool serverNameFieldSpecified;
        
        private string versionField;
        
        public bool versionFieldSpecified;
        
        private string reservedOption1Field;
        
        public bool reservedOption1FieldSpecified;
        private string reservedOption2Field;
        
        public bool reservedOption2FieldSpecified;
        
        private string typeStringField;
        
        public bool typeStringFieldSpecified;
        
        private int reservedOption3Field;
        
        public bool reservedOption3FieldSpecified;
        
        private int reservedOption4Field;
        
        public bool reservedOption4FieldSpecified;
        
        private string instanceNameField;
        public bool instanceNameFieldSpecified;
        
        /// <summary>
        /// Both booleans default to false, so isClusteredFieldSpecified and isLocalFieldSpecified
        /// decide whether false was actually reported.
        /// </summary>
        private bool isClusteredField;
        public bool isClusteredFieldSpecified;
        private bool isLocalField;
        public bool isLocalFieldSpecified;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(5171107L)]
        public string serverInstanceName {
            get {
                return this.serverInstanceNameField;
            }
            set {
                this.serverInstanceNameField = value;
                this.serverInstanceNameFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(13880543L)]
        public int majorVersion {
            get {
                return this.majorVersionField;
            }
            set {
                this.majorVersionField = value;
                this.majorVersionFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Numeric type beside typeString; assigning one leaves the other unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3575610L)]
        public int type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.typeFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Proto tag 2606190 is also used by DatabaseInfo.serverName.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(2606190L)]
        public string serverName {
            get {
                return this.serverNameField;
            }
            set {
                this.serverNameField = value;
                this.serverNameFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Free-form text; majorVersion is not derived from it.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(16063704L)]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
                this.versionFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319956L)]
        public string reservedOption1 {
            get {
                return this.reservedOption1Field;
            }
            set {
                this.reservedOption1Field = value;
                this.reservedOption1FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319957L)]
        public string reservedOption2 {
            get {
                return this.reservedOption2Field;
            }
            set {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3344363L)]
        public string typeString {
            get {
                return this.typeStringField;
            }
            set {
                this.typeStringField = value;
                this.typeStringFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319958L)]
        public int reservedOption3 {
            get {
                return this.reservedOption3Field;
            }
            set {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319959L)]
        public int reservedOption4 {
            get {
                return this.reservedOption4Field;
            }
            set {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Proto tag 340160 is also used by SQLLogMarkRequest.instanceName.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(340160L)]
        public string instanceName {
            get {
                return this.instanceNameField;
            }
            set {
                this.instanceNameField = value;
                this.instanceNameFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(12306959L)]
        public bool isClustered {
            get {
                return this.isClusteredField;
            }
            set {
                this.isClusteredField = value;
                this.isClusteredFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// An explicit false assignment still raises isLocalFieldSpecified.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(953441L)]
        public bool isLocal {
            get {
                return this.isLocalField;
            }
            set {
                this.isLocalField = value;
                this.isLocalFieldSpecified = true;
            }
        }
    }
    
    /// <summary>
    /// Root element SQLiDA_AutoDiscoverInstancesReq. Its list of InstanceInfo entries is named
    /// dbList even though it holds instances, and it shares that element name and proto tag with
    /// DatabaseList.dbList.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_AutoDiscoverInstancesReq", Namespace="", IsNullable=false)]
    [System.SerializableAttribute()]
    [ProtoContract]
    [ProtoClass( 573605944 )]
    public class AutoDiscoverInstancesReq :ProcessingInfoBase {        
        /// <summary>
        /// Null until assigned, with no Specified flag.
        /// </summary>
        private List<InstanceInfo> dbListField;
        
        /// <summary>
        /// Each InstanceInfo becomes a sibling dbList element with no wrapper; the ListAttribute
        /// text names SQLiDAMsg.InstanceInfo.
        /// </summary>
        [ProtoMember(2998844L)]
        [System.Xml.Serialization.XmlElement("dbList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [ListAttribute("SQLiDAMsg.InstanceInfo")]
        public List<InstanceInfo> dbList {
            get {
                return this.dbListField;
            }
            set {
                this.dbListField = value;
            }
        }
    }
    
    /// <summary>
    /// Describes one log mark: its name and description, the database by dbName and dbGUID, an lsn
    /// held as text, a numeric time and user_name. Each value carries its own Specified flag.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLLogMarkInfo", Namespace="", IsNullable=false)]
    [System.SerializableAttribute()]
    [ProtoContract]
    [ProtoClass( 585523697 )]
    public class SQLLogMarkInfo :ProcessingInfoBase {
        
        private string reservedOption1Field;
        public bool reservedOption1FieldSpecified;
        
        private string reservedOption2Field;
        
        public bool reservedOption2FieldSpecified;
        
        /// <summary>
        /// The underscore is part of the member name, so the XML attribute is written as user_name.
        /// </summary>
        private string user_nameField;
        
        public bool user_nameFieldSpecified;
        
        private int reservedOption3Field;
        
        public bool reservedOption3FieldSpecified;
        
        /// <summary>
        /// Unsigned and defaulting to 0; only timeFieldSpecified shows whether 0 was assigned.
        /// </summary>
        private ulong timeField;
        
        public bool timeFieldSpecified;
        
        private int reservedOption4Field;
        
        public bool reservedOption4FieldSpecified;
        
        private string dbNameField;
        public bool dbNameFieldSpecified;
        
        private string descriptionField;
        public bool descriptionFieldSpecified;
        
        private string dbGUIDField;
        public bool dbGUIDFieldSpecified;
        
        /// <summary>
        /// Held as text and never parsed or compared in this type.
        /// </summary>
        private string lsnField;
        public bool lsnFieldSpecified;
        
        private string nameField;
        public bool nameFieldSpecified;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319956L)]
        public string reservedOption1 {
            get {
                return this.reservedOption1Field;
            }
            set {
                this.reservedOption1Field = value;
                this.reservedOption1FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319957L)]
        public string reservedOption2 {
            get {
                return this.reservedOption2Field;
            }
            set {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3796607L)]
        public string user_name {
            get {
                return this.user_nameField;
            }
            set {
                this.user_nameField = value;
                this.user_nameFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319958L)]
        public int reservedOption3 {
            get {
                return this.reservedOption3Field;
            }
            set {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Attribute with proto tag 3560141; no unit conversion or validation happens in the
        /// setter.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3560141L)]
        public ulong time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
                this.timeFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319959L)]
        public int reservedOption4 {
            get {
                return this.reservedOption4Field;
            }
            set {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3050537L)]
        public string dbName {
            get {
                return this.dbNameField;
            }
            set {
                this.dbNameField = value;
                this.dbNameFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3507196L)]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.descriptionFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Proto tag 2829319 is shared with DatabaseInfo.dbGUID and SQLLogMarkRequest.dbGUID.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(2829319L)]
        public string dbGUID {
            get {
                return this.dbGUIDField;
            }
            set {
                this.dbGUIDField = value;
                this.dbGUIDFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Proto tag 107463 is shared with SQLLogMarkRequest.lsn.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(107463L)]
        public string lsn {
            get {
                return this.lsnField;
            }
            set {
                this.lsnField = value;
                this.lsnFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3373707L)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.nameFieldSpecified = true;
            }
        }
    }
    
    /// <summary>
    /// Carries selection values for log marks: the database by name or GUID, an instance name, an
    /// lsn and a fromTime and toTime pair. Each has its own Specified flag, so a reader can tell
    /// which of them were supplied.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLLogMarkRequest", Namespace="", IsNullable=false)]
    [System.SerializableAttribute()]
    [ProtoContract]
    [ProtoClass( 574311020 )]
    public class SQLLogMarkRequest :ProcessingInfoBase {

        private string reservedOption1Field;
        
        public bool reservedOption1FieldSpecified;
        private string reservedOption2Field;
        
        public bool reservedOption2FieldSpecified;
        
        private int reservedOption3Field;
        
        public bool reservedOption3FieldSpecified;
        
        private int reservedOption4Field;
        
        public bool reservedOption4FieldSpecified;
        
        /// <summary>
        /// Can be sent alongside dbGUID; this type does not require either one or check that they
        /// agree.
        /// </summary>
        private string dbNameField;
        public bool dbNameFieldSpecified;
        
        private string instanceNameField;
        public bool instanceNameFieldSpecified;
        
        private string lsnField;
        public bool lsnFieldSpecified;
        
        private string dbGUIDField;
        public bool dbGUIDFieldSpecified;
        
        /// <summary>
        /// Nothing checks that fromTime is not after toTime; a reversed pair is stored as given.
        /// </summary>
        private ulong fromTimeField;
        public bool fromTimeFieldSpecified;
        
        private ulong toTimeField;
        public bool toTimeFieldSpecified;
        
        [ProtoMember(9319956L)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string reservedOption1 {
            get {
                return this.reservedOption1Field;
            }
            set {
                this.reservedOption1Field = value;
                this.reservedOption1FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319957L)]
        public string reservedOption2 {
            get {
                return this.reservedOption2Field;
            }
            set {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319958L)]
        public int reservedOption3 {
            get {
                return this.reservedOption3Field;
            }
            set {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(9319959L)]
        public int reservedOption4 {
            get {
                return this.reservedOption4Field;
            }
            set {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3050537L)]
        public string dbName {
            get {
                return this.dbNameField;
            }
            set {
                this.dbNameField = value;
                this.dbNameFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(340160L)]
        public string instanceName {
            get {
                return this.instanceNameField;
            }
            set {
                this.instanceNameField = value;
                this.instanceNameFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(107463L)]
        public string lsn {
            get {
                return this.lsnField;
            }
            set {
                this.lsnField = value;
                this.lsnFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(2829319L)]
        public string dbGUID {
            get {
                return this.dbGUIDField;
            }
            set {
                this.dbGUIDField = value;
                this.dbGUIDFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Assigning 0 still raises fromTimeFieldSpecified, so an explicit zero lower bound differs
        /// from an unset one.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(13629847L)]
        public ulong fromTime {
            get {
                return this.fromTimeField;
            }
            set {
                this.fromTimeField = value;
                this.fromTimeFieldSpecified = true;
            }
        }
        
        /// <summary>
        /// Independent of fromTime; the setter compares it with nothing.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [ProtoMember(3547112L)]
        public ulong toTime {
            get {
                return this.toTimeField;
            }
            set {
                this.toTimeField = value;
                this.toTimeFieldSpecified = true;
            }
        }
    }
    
    /// <summary>
    /// Root element SQLiDA_SQLLogMarkResponse, holding a list of SQLLogMarkInfo entries.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLLogMarkResponse", Namespace="", IsNullable=false)]
    [System.SerializableAttribute()]
    [ProtoContract]
    [ProtoClass( 576043012 )]
    public class SQLLogMarkResponse :ProcessingInfoBase {
        
        /// <summary>
        /// Null until assigned; null and an empty list both yield no logMarkInfoList elements in
        /// XML.
        /// </summary>
        private List<SQLLogMarkInfo> logMarkInfoListField;
        /// <summary>
        /// Each SQLLogMarkInfo becomes a sibling logMarkInfoList element with no wrapper. The
        /// ListAttribute text names SQLiDAMsg.SQLLogMarkInfo.
        /// </summary>
        [ProtoMember(4850109L)]
        [System.Xml.Serialization.XmlElement("logMarkInfoList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [ListAttribute("SQLiDAMsg.SQLLogMarkInfo")]
        public List<SQLLogMarkInfo> logMarkInfoList {
            get {
                return this.logMarkInfoListField;
            }
            // Stores the given list reference, so entries added to the caller's list afterwards
            // are part of this response.
            set {
                this.logMarkInfoListField = value;
            }
        }  
    }
}
