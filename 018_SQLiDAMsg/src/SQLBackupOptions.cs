/*
 * Defines four message classes derived from ProcessingInfoBase: SQLRestoreOptions,
 * SQLBackupOptions, ShrinkTruncateDatabaseRequest and PipelineSetupParameters. They share one
 * storage pattern. Each value has a private field, and each scalar has a public Specified flag
 * that only its property setter raises. Scalars map to XML attributes, while nested objects and
 * lists map to XML elements. Members with the same name in several classes reuse the same
 * ProtoMember number, for example 9319956 for reservedOption1 and 5490716 for backupType. Nested
 * SQLTunableParameters objects and the lists carry no flag, and no property checks or copies what
 * it receives.
 */
namespace SQLiDAMsg
{
	using System;
	using System.Xml.Serialization;
	using System.Xml.Schema;

	using XmlManagedMsg;

    /// <remarks/>
    [ProtoClass(577729918)]
    [System.Serializable()]
    [ProtoContract]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLRestoreOptions", Namespace = "", IsNullable = false)]
    public class SQLRestoreOptions : ProcessingInfoBase
    {
        /// <summary>
        /// In every class here, the reservedOption members use tags 9319956 through 9319959 for
        /// options 1 through 4. Options 1 and 2 are strings and options 3 and 4 are ints.
        /// </summary>
        private string reservedOption1Field;
        public bool reservedOption1FieldSpecified;
        /// <summary>
        /// Holds a reference to a separately built SQLTunableParameters object. No flag sits beside
        /// it, so a null reference is what marks the tuning values as absent. That object's own
        /// flags say which of its four values were set.
        /// </summary>
        private SQLTunableParameters TunableParametersField;
        private string reservedOption2Field;
        public bool reservedOption2FieldSpecified;
        private int reservedOption3Field;
        public bool reservedOption3FieldSpecified;
        private int reservedOption4Field;
        public bool reservedOption4FieldSpecified;
        /// <summary>
        /// majorVersion, streams and backupType are ints stored without a range check. A raised
        /// flag therefore does not imply a non-zero or positive value: setting streams to 0 marks
        /// it specified with value 0.
        /// </summary>
        private int majorVersionField;
        public bool majorVersionFieldSpecified;
        private int streamsField;
        public bool streamsFieldSpecified;
        /// <summary>
        /// A string value is stored as given. Assigning null or an empty string through the setter
        /// still raises serverNameFieldSpecified.
        /// </summary>
        private string serverNameField;
        public bool serverNameFieldSpecified;
        private int backupTypeField;
        public bool backupTypeFieldSpecified;

        /// <remarks/>
        [ProtoMember(9319956)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public string reservedOption1
        {
            get
            {
                return this.reservedOption1Field;
            }

            set
            {
                this.reservedOption1Field = value;
                // Raised on every assignment, including null, so the flag shows that the setter
                // ran, not that a usable string is present.
                this.reservedOption1FieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(3584529)]
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLTunableParameters TunableParameters
        {
            // Returns the stored reference itself. Editing the returned object's properties
            // changes this message's tuning values directly, and two messages given the same
            // object share those values.
            get
            {
                return this.TunableParametersField;
            }

            set
            {
                // Unlike the scalar setters, this one raises no flag. Assigning null leaves no
                // TunableParameters element to write, and the XML element is unqualified, carrying
                // no namespace.
                this.TunableParametersField = value;
            }
        }

        /// <remarks/>
        [ProtoMember(9319957)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public string reservedOption2
        {
            get
            {
                return this.reservedOption2Field;
            }

            set
            {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(9319958)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int reservedOption3
        {
            get
            {
                return this.reservedOption3Field;
            }

            set
            {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(9319959)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int reservedOption4
        {
            get
            {
                return this.reservedOption4Field;
            }

            set
            {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(13880543)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int majorVersion
        {
            get
            {
                return this.majorVersionField;
            }

            set
            {
                this.majorVersionField = value;
                // Same tag 13880543 as majorVersion in SQLBackupOptions; both hold an int.
                this.majorVersionFieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(13934835)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int streams
        {
            get
            {
                return this.streamsField;
            }

            set
            {
                this.streamsField = value;
                // Same tag 13934835 as streams in SQLBackupOptions. PipelineSetupParameters uses a
                // differently named streamsUsed under another tag instead.
                this.streamsFieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(2606190)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string serverName
        {
            get
            {
                return this.serverNameField;
            }

            set
            {
                this.serverNameField = value;
                this.serverNameFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(5490716)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int backupType
        {
            get
            {
                return this.backupTypeField;
            }

            set
            {
                this.backupTypeField = value;
                // Tag 5490716 is used for backupType in BackupTypeRequest, SQLBackupOptions and
                // PipelineSetupParameters as well, each holding it as an int.
                this.backupTypeFieldSpecified = true;
            }
        }
                		
    }
    
    /// <remarks/>
    [ProtoClass(575906670)]
    [System.Serializable()]
    [ProtoContract]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLBackupOptions", Namespace = "", IsNullable = false)]
    public class SQLBackupOptions : ProcessingInfoBase
    {
        /// <summary>
        /// Five values in this class are bools: partialBackup, sqlCompression, isCopyBackup,
        /// noTruncateLog and tailLogBackup. For them the flag separates an assigned false from the
        /// default false. Setting partialBackup to false keeps the value false but turns
        /// partialBackupFieldSpecified true.
        /// </summary>
        private bool partialBackupField;
        public bool partialBackupFieldSpecified;
        /// <summary>
        /// jobId is a long here and in PipelineSetupParameters, both under tag 633272. The other
        /// identifiers in this class (subclientId, commcellId, instanceId, clientId and repsetId)
        /// are ints.
        /// </summary>
        private long jobIdField;
        public bool jobIdFieldSpecified;
        private int subclientIdField;
        public bool subclientIdFieldSpecified;
        private bool sqlCompressionField;
        public bool sqlCompressionFieldSpecified;
        private int backupPhaseField;
        public bool backupPhaseFieldSpecified;
        private bool isCopyBackupField;
        public bool isCopyBackupFieldSpecified;
        private bool noTruncateLogField;
        public bool noTruncateLogFieldSpecified;
        /// <summary>
        /// List of DBFileGroup entries with no Specified flag. The field starts null and stays null
        /// until a list is assigned, so code reading it meets both null and possibly empty lists.
        /// </summary>
        private System.Collections.Generic.List<DBFileGroup> fileGroupListField;
        private int commcellIdField;
        public bool commcellIdFieldSpecified;
        private bool tailLogBackupField;
        public bool tailLogBackupFieldSpecified;
        /// <summary>
        /// Same kind of nested object and same tag 3584529 as TunableParameters in
        /// SQLRestoreOptions. Null marks it absent, since no flag exists for it.
        /// </summary>
        private SQLTunableParameters TunableParametersField;
        private int majorVersionField;
        public bool majorVersionFieldSpecified;
        private int instanceIdField;
        public bool instanceIdFieldSpecified;
        private string serverNameField;
        public bool serverNameFieldSpecified;
        private int clientIdField;
        public bool clientIdFieldSpecified;
        private int applicationReadSizeField;
        public bool applicationReadSizeFieldSpecified;
        private string reservedOption1Field;
        public bool reservedOption1FieldSpecified;
        private int subclientTypeField;
        public bool subclientTypeFieldSpecified;
        private string reservedOption2Field;
        public bool reservedOption2FieldSpecified;
        private int reservedOption3Field;
        public bool reservedOption3FieldSpecified;
        private int reservedOption4Field;
        public bool reservedOption4FieldSpecified;
        private int operationTypeField;
        public bool operationTypeFieldSpecified;
        private int repsetIdField;
        public bool repsetIdFieldSpecified;
        private int snapEngineTypeField;
        public bool snapEngineTypeFieldSpecified;
        private int streamsField;
        public bool streamsFieldSpecified;
        /// <summary>
        /// Of all the flags in this class, only the ones beside scalar fields exist. fileGroupList
        /// and TunableParameters have none, so their presence is judged by null alone.
        /// </summary>
        private int backupTypeField;
        public bool backupTypeFieldSpecified;

        /// <remarks/>
        [ProtoMember(7030435)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool partialBackup
        {
            get
            {
                return this.partialBackupField;
            }

            set
            {
                this.partialBackupField = value;
                // Raised even when false is assigned, which is what lets a false that was set be
                // told apart from one never touched.
                this.partialBackupFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(633272)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long jobId
        {
            get
            {
                return this.jobIdField;
            }

            set
            {
                this.jobIdField = value;
                // A jobId of 0 or a negative number is stored without complaint. Only the flag
                // says whether any jobId was supplied.
                this.jobIdFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(10794118)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int subclientId
        {
            get
            {
                return this.subclientIdField;
            }

            set
            {
                this.subclientIdField = value;
                // subclientId is stored unchecked, and its flag turns true on any assignment,
                // including 0.
                this.subclientIdFieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(2963128)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool sqlCompression
        {
            get
            {
                return this.sqlCompressionField;
            }

            set
            {
                this.sqlCompressionField = value;
                this.sqlCompressionFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(15002841)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int backupPhase
        {
            get
            {
                return this.backupPhaseField;
            }

            set
            {
                this.backupPhaseField = value;
                // backupPhase is a raw int kept as given. No set of allowed values is enforced by
                // this class.
                this.backupPhaseFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(16310881)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool isCopyBackup
        {
            get
            {
                return this.isCopyBackupField;
            }

            set
            {
                this.isCopyBackupField = value;
                this.isCopyBackupFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(3883901)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool noTruncateLog
        {
            get
            {
                return this.noTruncateLogField;
            }

            set
            {
                this.noTruncateLogField = value;
                this.noTruncateLogFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(9460129)]
        [ListAttribute("SQLiDAMsg.DBFileGroup")]
        [System.Xml.Serialization.XmlElementAttribute("fileGroupList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<DBFileGroup> fileGroupList
        {
            // Returns the stored list itself, so adding to or removing from the returned list
            // changes this message. When no list was assigned the getter returns null rather than
            // creating one.
            get
            {
                return this.fileGroupListField;
            }

            set
            {
                // Stores the caller's list by reference without copying and raises no flag.
                // Because of XmlElementAttribute, each entry is written as its own fileGroupList
                // element with no wrapping element, so a null or empty list writes none.
                this.fileGroupListField = value;
            }
        }

        /// <remarks/>
        [ProtoMember(11270185)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int commcellId
        {
            get
            {
                return this.commcellIdField;
            }

            set
            {
                this.commcellIdField = value;
                // commcellId shares tag 11270185 with commcellId in PipelineSetupParameters; both
                // are ints.
                this.commcellIdFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(3295158)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool tailLogBackup
        {
            get
            {
                return this.tailLogBackupField;
            }

            set
            {
                this.tailLogBackupField = value;
                // tailLogBackup follows the same bool rule as the other options: assigning false
                // still raises its flag.
                this.tailLogBackupFieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(3584529)]
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SQLTunableParameters TunableParameters
        {
            get
            {
                return this.TunableParametersField;
            }

            set
            {
                // Stores the reference as given and raises no flag. Passing the same object to
                // another message makes both share its values.
                this.TunableParametersField = value;
            }
        }

        /// <remarks/>
        [ProtoMember(13880543)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int majorVersion
        {
            get
            {
                return this.majorVersionField;
            }

            set
            {
                this.majorVersionField = value;
                // Same tag 13880543 and int type as majorVersion in SQLRestoreOptions.
                this.majorVersionFieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(12831888)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int instanceId
        {
            get
            {
                return this.instanceIdField;
            }

            set
            {
                this.instanceIdField = value;
                // instanceId is stored unchecked. Its flag records only that the setter ran.
                this.instanceIdFieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(2606190)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string serverName
        {
            get
            {
                return this.serverNameField;
            }

            set
            {
                this.serverNameField = value;
                // serverName shares tag 2606190 with SQLRestoreOptions. Null or empty strings are
                // kept and still mark the value specified.
                this.serverNameFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(2438726)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int clientId
        {
            get
            {
                return this.clientIdField;
            }

            set
            {
                this.clientIdField = value;
                this.clientIdFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(5639207)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int applicationReadSize
        {
            get
            {
                return this.applicationReadSizeField;
            }

            set
            {
                this.applicationReadSizeField = value;
                // applicationReadSize is an int with no range check, so 0 or negative sizes pass
                // through unchanged.
                this.applicationReadSizeFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(9319956)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public string reservedOption1
        {
            get
            {
                return this.reservedOption1Field;
            }

            set
            {
                this.reservedOption1Field = value;
                // reservedOption1 keeps tag 9319956, as in every other class in this namespace.
                this.reservedOption1FieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(5179365)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int subclientType
        {
            get
            {
                return this.subclientTypeField;
            }

            set
            {
                this.subclientTypeField = value;
                // subclientType is a raw int. This class does not relate it to subclientId or
                // validate it.
                this.subclientTypeFieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(9319957)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public string reservedOption2
        {
            get
            {
                return this.reservedOption2Field;
            }

            set
            {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(9319958)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int reservedOption3
        {
            get
            {
                return this.reservedOption3Field;
            }

            set
            {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(9319959)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int reservedOption4
        {
            get
            {
                return this.reservedOption4Field;
            }

            set
            {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(8113473)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int operationType
        {
            get
            {
                return this.operationTypeField;
            }

            set
            {
                this.operationTypeField = value;
                // operationType is an int here. ShrinkTruncateDatabaseRequest uses the same tag
                // 8113473 for an operationType held as a string.
                this.operationTypeFieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(12474016)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int repsetId
        {
            get
            {
                return this.repsetIdField;
            }

            set
            {
                this.repsetIdField = value;
                // repsetId is stored as given, with its flag raised on every assignment.
                this.repsetIdFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(15934470)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int snapEngineType
        {
            get
            {
                return this.snapEngineTypeField;
            }

            set
            {
                this.snapEngineTypeField = value;
                // snapEngineType is a raw int with no check or mapping in this class.
                this.snapEngineTypeFieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(13934835)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int streams
        {
            get
            {
                return this.streamsField;
            }

            set
            {
                this.streamsField = value;
                // streams uses tag 13934835, the same as in SQLRestoreOptions. No lower or upper
                // bound is applied.
                this.streamsFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(5490716)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int backupType
        {
            get
            {
                return this.backupTypeField;
            }

            set
            {
                this.backupTypeField = value;
                // backupType ends the class under tag 5490716, the tag every backupType in this
                // namespace uses.
                this.backupTypeFieldSpecified = true;
            }
        }	
    }
    
    /// <remarks/>
    [ProtoClass(585654757)]
    [System.Serializable()]
    [ProtoContract]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_ShrinkTruncateDatabaseRequest", Namespace = "", IsNullable = false)]
    public class ShrinkTruncateDatabaseRequest : ProcessingInfoBase
    {
        /// <summary>
        /// Holds the options of a shrink or truncate request: the reserved values, a target
        /// percentage, an operation name, a list of database names and an int of options. Each
        /// scalar has its own Specified flag.
        /// </summary>
        private string reservedOption1Field;
        public bool reservedOption1FieldSpecified;
        private string reservedOption2Field;
        public bool reservedOption2FieldSpecified;
        private int reservedOption3Field;
        public bool reservedOption3FieldSpecified;
        private int reservedOption4Field;
        public bool reservedOption4FieldSpecified;
        /// <summary>
        /// targetPercent is an int with no range check. A value such as 150 or -5 is stored
        /// unchanged and marked specified.
        /// </summary>
        private int targetPercentField;
        public bool targetPercentFieldSpecified;
        /// <summary>
        /// operationType is a string here, unlike the int operationType in SQLBackupOptions under
        /// the same tag 8113473. Null assigned through the setter still raises the flag.
        /// </summary>
        private string operationTypeField;
        public bool operationTypeFieldSpecified;
        /// <summary>
        /// List of database names with no flag. It starts null, so readers of this message see
        /// either null, an empty list or a list of names.
        /// </summary>
        private System.Collections.Generic.List<string> databaseListField;
        private int optionsField;
        public bool optionsFieldSpecified;

        /// <remarks/>
        [ProtoMember(9319956)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public string reservedOption1
        {
            get
            {
                return this.reservedOption1Field;
            }

            set
            {
                this.reservedOption1Field = value;
                this.reservedOption1FieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(9319957)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public string reservedOption2
        {
            get
            {
                return this.reservedOption2Field;
            }

            set
            {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(9319958)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int reservedOption3
        {
            get
            {
                return this.reservedOption3Field;
            }

            set
            {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(9319959)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int reservedOption4
        {
            get
            {
                return this.reservedOption4Field;
            }

            set
            {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(14407028)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int targetPercent
        {
            get
            {
                return this.targetPercentField;
            }

            set
            {
                this.targetPercentField = value;
                // The flag turns true even for 0, so a request that sets targetPercent to 0
                // carries the value 0 as specified.
                this.targetPercentFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(8113473)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public string operationType
        {
            get
            {
                return this.operationTypeField;
            }

            set
            {
                this.operationTypeField = value;
                // Any string, including null or empty, is accepted and marks operationType
                // specified. No list of allowed names is enforced.
                this.operationTypeFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(10617017)]
        [ListAttribute("String")]
        [System.Xml.Serialization.XmlElementAttribute("databaseList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<string> databaseList
        {
            get
            {
                // Returns the stored list itself. Changes made to it through the getter alter this
                // request, and null is returned when no list was assigned.
                return this.databaseListField;
            }

            set
            {
                // Stores the reference without copying. Under XmlElementAttribute each string
                // becomes a separate databaseList element with no wrapping element, so duplicate
                // names are written once per occurrence.
                this.databaseListField = value;
            }
        }
        
        /// <remarks/>
        [ProtoMember(8816286)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int options
        {
            get
            {
                return this.optionsField;
            }

            set
            {
                this.optionsField = value;
                // options uses tag 8816286, the same tag as options in BackupTypeRequest; both are
                // ints kept without interpretation.
                this.optionsFieldSpecified = true;
            }
        }        		
    }
    /// <remarks/>
    [ProtoClass(583707941)]
    [System.Serializable()]
    [ProtoContract]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_PipelineSetupParameters", Namespace = "", IsNullable = false)]
    public class PipelineSetupParameters : ProcessingInfoBase
    {
        /// <summary>
        /// Holds the values sent to set up a pipeline: the reserved options, job, subclient and
        /// commcell identifiers, backup type, stream count, application type and two host strings.
        /// Each has its own Specified flag.
        /// </summary>
        private string reservedOption1Field;
        public bool reservedOption1FieldSpecified;
        private string reservedOption2Field;
        public bool reservedOption2FieldSpecified;
        private int reservedOption3Field;
        public bool reservedOption3FieldSpecified;
        private int reservedOption4Field;
        public bool reservedOption4FieldSpecified;
        /// <summary>
        /// jobId is a long under tag 633272, matching jobId in SQLBackupOptions.
        /// </summary>
        private long jobIdField;
        public bool jobIdFieldSpecified;
        private int subclientIdField;
        public bool subclientIdFieldSpecified;
        private int commcellIdField;
        public bool commcellIdFieldSpecified;
        private int backupTypeField;
        public bool backupTypeFieldSpecified;
        /// <summary>
        /// streamsUsed is a separate member with tag 872272, not the streams tag 13934835 used in
        /// the option classes, so the two do not map onto each other in protobuf data.
        /// </summary>
        private int streamsUsedField;
        public bool streamsUsedFieldSpecified;
        private int appTypeField;
        public bool appTypeFieldSpecified;
        /// <summary>
        /// mediagent and cshostname are strings stored as given. Nothing here checks their format
        /// or whether they are empty.
        /// </summary>
        private string mediagentField;
        public bool mediagentFieldSpecified;
        private string cshostnameField;
        public bool cshostnameFieldSpecified;

        /// <remarks/>
        [ProtoMember(9319956)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public string reservedOption1
        {
            get
            {
                return this.reservedOption1Field;
            }

            set
            {
                this.reservedOption1Field = value;
                this.reservedOption1FieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(9319957)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public string reservedOption2
        {
            get
            {
                return this.reservedOption2Field;
            }

            set
            {
                this.reservedOption2Field = value;
                this.reservedOption2FieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(9319958)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int reservedOption3
        {
            get
            {
                return this.reservedOption3Field;
            }

            set
            {
                this.reservedOption3Field = value;
                this.reservedOption3FieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(9319959)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int reservedOption4
        {
            get
            {
                return this.reservedOption4Field;
            }

            set
            {
                this.reservedOption4Field = value;
                this.reservedOption4FieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(633272)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long jobId
        {
            get
            {
                return this.jobIdField;
            }

            set
            {
                this.jobIdField = value;
                this.jobIdFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(10794118)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int subclientId
        {
            get
            {
                return this.subclientIdField;
            }

            set
            {
                this.subclientIdField = value;
                this.subclientIdFieldSpecified = true;
            }
        }        
        
        /// <remarks/>
        [ProtoMember(11270185)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int commcellId
        {
            get
            {
                return this.commcellIdField;
            }

            set
            {
                this.commcellIdField = value;
                this.commcellIdFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(5490716)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int backupType
        {
            get
            {
                return this.backupTypeField;
            }

            set
            {
                this.backupTypeField = value;
                // backupType again uses tag 5490716 as an int, consistent with the other classes
                // in this namespace.
                this.backupTypeFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(872272)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int streamsUsed
        {
            get
            {
                return this.streamsUsedField;
            }

            set
            {
                this.streamsUsedField = value;
                // A streamsUsed of 0 still raises the flag, so the flag alone does not mean at
                // least one stream.
                this.streamsUsedFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(11371771)]
        [System.Xml.Serialization.XmlAttributeAttribute()]		
		public int appType
        {
            get
            {
                return this.appTypeField;
            }

            set
            {
                this.appTypeField = value;
                // appType is a raw int kept without mapping or validation.
                this.appTypeFieldSpecified = true;
            }
        }
        
        /// <remarks/>
        [ProtoMember(10303752)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string mediagent
        {
            get
            {
                return this.mediagentField;
            }

            set
            {
                this.mediagentField = value;
                // The setter raises mediagentFieldSpecified even for null.
                this.mediagentFieldSpecified = true;
            }
        }

        /// <remarks/>
        [ProtoMember(4585635)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string cshostname
        {
            get
            {
                return this.cshostnameField;
            }

            set
            {
                this.cshostnameField = value;
                // As with mediagent, any string including null or empty marks cshostname
                // specified.
                this.cshostnameFieldSpecified = true;
            }
        }                
    }
}
