/*
 * Defines four data-only messages for an integrity check. The first is an initialisation record of
 * ids, version numbers, a user id and password string, and reserved slots. The second wraps a
 * DatabaseList. The third is a per-database result holding error strings, and the fourth is a
 * response holding an integer result plus a list of those results. Scalar properties pair a
 * private backing field with a public bool flag that the setter raises, so an unset value is
 * distinguishable from 0 or null. Lists carry no flag and stay null until assigned. Members with
 * the same name in different classes here share their ProtoMember number, and each ProtoClass
 * number equals the matching Tag_ entry in TagType.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using XmlManagedMsg;

namespace SQLiDAMsg
{
#pragma warning disable 1591

    [System.Serializable, ProtoContract, ProtoClass(580530105), XmlRootAttribute("SQLiDA_SQLIntegrityCheckInit", Namespace = "", IsNullable = false)]
    public class SQLIntegrityCheckInit : ProcessingInfoBase
    {
        /// <summary>
        /// unused2 is a long here but an int in SQLIntegrityCheckResponse, though both use
        /// ProtoMember 9745692. Copying a value across therefore needs an explicit narrowing cast,
        /// and a value outside the int range will not survive it unchanged; unused1 and 9745691
        /// pair up the same way.
        /// </summary>
        private long unused2Field;

        /// <summary>
        /// The unused2 setter raises this flag even when 0 is assigned. The flag, not the value,
        /// says whether the field was set.
        /// </summary>
        public bool unused2FieldSpecified;

        /// <summary>
        /// edition is a string, while buildNumber, minorNumber and majorNumber are separate longs.
        /// Nothing in this class checks any of them against the others.
        /// </summary>
        private string editionField;

        public bool editionFieldSpecified;

        private long buildNumberField;

        public bool buildNumberFieldSpecified;

        /// <summary>
        /// appId, jobId, instanceId, commCellId and srcClientId are all plain longs with their own
        /// flags. None is validated or given a value other than the language default of 0 until a
        /// setter runs.
        /// </summary>
        private long appIdField;

        public bool appIdFieldSpecified;

        private long jobIdField;

        public bool jobIdFieldSpecified;

        private long unused1Field;

        public bool unused1FieldSpecified;

        private long minorNumberField;

        public bool minorNumberFieldSpecified;

        private long instanceIdField;

        public bool instanceIdFieldSpecified;

        /// <summary>
        /// userid and password are strings under the same pattern. Assigning null or an empty
        /// string still raises the flag, so a raised flag does not mean a non-empty value.
        /// </summary>
        private string useridField;

        public bool useridFieldSpecified;

        private long commCellIdField;

        public bool commCellIdFieldSpecified;

        private long srcClientIdField;

        public bool srcClientIdFieldSpecified;

        private string sqlServerField;

        public bool sqlServerFieldSpecified;

        private string passwordField;

        public bool passwordFieldSpecified;

        /// <summary>
        /// strReserved1 and strReserved2 use ProtoMember 2663128 and 2663129, the same numbers as
        /// the properties of the same names in SQLIntegrityCheckResponse.
        /// </summary>
        private string strReserved1Field;

        public bool strReserved1FieldSpecified;

        private string strReserved2Field;

        public bool strReserved2FieldSpecified;

        private long majorNumberField;

        public bool majorNumberFieldSpecified;

        [ProtoMember(9745692), XmlAttributeAttribute()]
        public long unused2
        {
            get
            {
                return this.unused2Field;
            }
            set
            {
                this.unused2Field = value;
                // The setter only ever raises the flag; assigning again keeps it true, and
                // resetting it means writing the public field directly.
                this.unused2FieldSpecified = true;
            }
        }

        [XmlAttributeAttribute()]
        [ProtoMember(7861694)]
        public string edition
        {
            get
            {
                return this.editionField;
            }
            set
            {
                this.editionField = value;
                this.editionFieldSpecified = true;
            }
        }

        [XmlAttributeAttribute()]
        [ProtoMember(14320471)]
        public long buildNumber
        {
            get
            {
                return this.buildNumberField;
            }
            set
            {
                this.buildNumberField = value;
                this.buildNumberFieldSpecified = true;
            }
        }

        [ProtoMember(9142044), XmlAttributeAttribute()]
        public long appId
        {
            get
            {
                return this.appIdField;
            }
            set
            {
                this.appIdField = value;
                this.appIdFieldSpecified = true;
            }
        }

        [XmlAttributeAttribute()]
        [ProtoMember(633272)]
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

        [ProtoMember(9745691), XmlAttributeAttribute()]
        public long unused1
        {
            get
            {
                return this.unused1Field;
            }
            set
            {
                this.unused1Field = value;
                this.unused1FieldSpecified = true;
            }
        }

        [ProtoMember(13488990), XmlAttributeAttribute()]
        public long minorNumber
        {
            get
            {
                return this.minorNumberField;
            }
            set
            {
                this.minorNumberField = value;
                this.minorNumberFieldSpecified = true;
            }
        }

        [XmlAttributeAttribute()]
        [ProtoMember(12831888)]
        public long instanceId
        {
            get
            {
                return this.instanceIdField;
            }
            set
            {
                this.instanceIdField = value;
                this.instanceIdFieldSpecified = true;
            }
        }

        [ProtoMember(2830886), XmlAttributeAttribute()]
        public string userid
        {
            get
            {
                return this.useridField;
            }
            set
            {
                this.useridField = value;
                this.useridFieldSpecified = true;
            }
        }

        [XmlAttributeAttribute()]
        [ProtoMember(1107017)]
        public long commCellId
        {
            get
            {
                return this.commCellIdField;
            }
            set
            {
                this.commCellIdField = value;
                this.commCellIdFieldSpecified = true;
            }
        }

        [ProtoMember(15152202), XmlAttributeAttribute()]
        public long srcClientId
        {
            get
            {
                return this.srcClientIdField;
            }
            set
            {
                this.srcClientIdField = value;
                this.srcClientIdFieldSpecified = true;
            }
        }

        [ProtoMember(11191985), XmlAttributeAttribute()]
        public string sqlServer
        {
            get
            {
                return this.sqlServerField;
            }
            set
            {
                this.sqlServerField = value;
                this.sqlServerFieldSpecified = true;
            }
        }

        [ProtoMember(9026203), XmlAttributeAttribute()]
        public string password
        {
            get
            {
                return this.passwordField;
            }
            set
            {
                this.passwordField = value;
                this.passwordFieldSpecified = true;
            }
        }

        [XmlAttributeAttribute()]
        [ProtoMember(2663128)]
        public string strReserved1
        {
            get
            {
                return this.strReserved1Field;
            }
            set
            {
                this.strReserved1Field = value;
                this.strReserved1FieldSpecified = true;
            }
        }

        [XmlAttributeAttribute()]
        [ProtoMember(2663129)]
        public string strReserved2
        {
            get
            {
                return this.strReserved2Field;
            }
            set
            {
                this.strReserved2Field = value;
                this.strReserved2FieldSpecified = true;
            }
        }

        [XmlAttributeAttribute()]
        [ProtoMember(7376482)]
        public long majorNumber
        {
            get
            {
                return this.majorNumberField;
            }
            set
            {
                this.majorNumberField = value;
                this.majorNumberFieldSpecified = true;
            }
        }
    }

    /// <summary>
    /// Holds nothing but a DatabaseList, whose type is defined elsewhere in this namespace.
    /// </summary>
    [System.Serializable, ProtoContract, ProtoClass(577781740), XmlRootAttribute("SQLiDA_SQLIntegrityCheckDbs", Namespace = "", IsNullable = false)]
    public class SQLIntegrityCheckDbs : ProcessingInfoBase
    {
        private DatabaseList dbListField;

        /// <summary>
        /// The XmlElement attribute gives no name, so the element takes the property name dbList.
        /// Unlike the scalar properties in this file, dbList has no flag, and its setter only
        /// stores the value.
        /// </summary>
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [ProtoMember(2998844)]
        public DatabaseList dbList
        {
            get
            {
                return this.dbListField;
            }
            set
            {
                this.dbListField = value;
            }
        }
    }

    /// <summary>
    /// Each instance pairs one database name with a list of error strings. This type is the element
    /// type of SQLIntegrityCheckResponse.errorList.
    /// </summary>
    [System.Serializable, ProtoContract, ProtoClass(581864582), XmlRootAttribute("SQLiDA_SQLIntegrityCheckResult", Namespace = "", IsNullable = false)]
    public class SQLIntegrityCheckResult : ProcessingInfoBase
    {
        private string databaseNameField;

        public bool databaseNameFieldSpecified;

        /// <summary>
        /// Null until assigned and never allocated by the getter, so code adding errors must assign
        /// a list first. Because XmlElement has no wrapper, each string is written as its own
        /// errorList element.
        /// </summary>
        private List<string> errorListField;

        [XmlAttributeAttribute()]
        [ProtoMember(10668710)]
        public string databaseName
        {
            get
            {
                return this.databaseNameField;
            }
            set
            {
                this.databaseNameField = value;
                this.databaseNameFieldSpecified = true;
            }
        }

        [XmlElement("errorList", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [ProtoMember(10531526), ListAttribute("String")]
        public List<string> errorList
        {
            get
            {
                return this.errorListField;
            }
            set
            {
                this.errorListField = value;
            }
        }
    }

    /// <summary>
    /// Carries an integer result and a list of per-database results. The errorList element name and
    /// ProtoMember 10531526 match SQLIntegrityCheckResult's, but here each item is a whole result
    /// object rather than a string. That gives two levels: response, then one entry per database,
    /// then that database's error strings.
    /// </summary>
    [System.Serializable, ProtoContract, ProtoClass(586703466), XmlRootAttribute("SQLiDA_SQLIntegrityCheckResponse", Namespace = "", IsNullable = false)]
    public class SQLIntegrityCheckResponse : ProcessingInfoBase
    {
        private int unused2Field;

        public bool unused2FieldSpecified;

        /// <summary>
        /// result defaults to 0, so resultFieldSpecified is what separates an explicit 0 from an
        /// unset result. This class gives no meaning to particular values.
        /// </summary>
        private int resultField;

        public bool resultFieldSpecified;

        private string strReserved1Field;

        public bool strReserved1FieldSpecified;

        private string strReserved2Field;

        public bool strReserved2FieldSpecified;

        /// <summary>
        /// unused1 is an int here but a long in SQLIntegrityCheckInit under the same ProtoMember
        /// 9745691.
        /// </summary>
        private int unused1Field;

        public bool unused1FieldSpecified;

        /// <summary>
        /// Null until assigned, with no flag. The setter keeps the caller's List instance, so
        /// results added to that list after assignment become part of this message.
        /// </summary>
        private List<SQLIntegrityCheckResult> errorListField;

        [ProtoMember(9745692), XmlAttributeAttribute()]
        public int unused2
        {
            get
            {
                return this.unused2Field;
            }
            set
            {
                this.unused2Field = value;
                this.unused2FieldSpecified = true;
            }
        }

        [ProtoMember(5097501), XmlAttributeAttribute()]
        public int result
        {
            get
            {
                return this.resultField;
            }
            set
            {
                this.resultField = value;
                this.resultFieldSpecified = true;
            }
        }

        [ProtoMember(2663128), XmlAttributeAttribute()]
        public string strReserved1
        {
            get
            {
                return this.strReserved1Field;
            }
            set
            {
                this.strReserved1Field = value;
                this.strReserved1FieldSpecified = true;
            }
        }

        [ProtoMember(2663129), XmlAttributeAttribute()]
        public string strReserved2
        {
            get
            {
                return this.strReserved2Field;
            }
            set
            {
                this.strReserved2Field = value;
                this.strReserved2FieldSpecified = true;
            }
        }

        [ProtoMember(9745691), XmlAttributeAttribute()]
        public int unused1
        {
            get
            {
                return this.unused1Field;
            }
            set
            {
                this.unused1Field = value;
                this.unused1FieldSpecified = true;
            }
        }

        [XmlElement("errorList", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [ProtoMember(10531526), ListAttribute("SQLiDAMsg.SQLIntegrityCheckResult")]
        public List<SQLIntegrityCheckResult> errorList
        {
            get
            {
                return this.errorListField;
            }
            set
            {
                this.errorListField = value;
            }
        }
    }

#pragma warning restore 1591
}
