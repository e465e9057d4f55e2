/*
 * Defines the XML form of a records center routing rule: the root element
 * DM2ContentIndexing_RecordRoutingRule carries the rule's name, content type, target document
 * library and description as attributes, with a list of ContentTypeProperties as children. Each
 * ContentTypeProperties entry names a column, tags its kind with the ContentType enum and holds
 * settings slots for the column kinds, plus an optional RoutingRuleCriteria. XmlSerializer writes
 * enum values by member name, so renaming a member changes the XML, while changing a member's
 * number changes only int casts.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using XmlManagedMsg;

namespace DM2ContentIndexingDataContract
{
    // A records center's routing rules: which content type goes to which document library, and
    // the columns (properties) an item of that type must carry. The enum numbers follow the
    // record repository library's int constants (DM2ContentIndexing_ContentTypeEnum, ...).

    public enum ContentType
    {
        /// <summary>
        /// Each member has an explicit number, so reordering the members does not change the int a
        /// member casts to.
        /// </summary>
        Choice = 0,
        Currency = 1,
        DateTime = 2,
        Note = 3,
        URL = 4,
        MultiChoice = 5,
        Checkbox = 6,
        LookupId = 7,
        Lookup = 8,
        Number = 9,
        Text = 10
    }

    /// <summary>
    /// ChoiceFormat, DateTimeFormat and URLFormat each give fixed numbers, starting at 0, to a
    /// column's display form.
    /// </summary>
    public enum ChoiceFormat { Dropdown = 0, RadioButtons = 1, CheckBox = 2 }

    public enum DateTimeFormat { DateTime = 0, DateOnly = 1 }

    public enum URLFormat { Hyperlink = 0, Image = 1 }

    [System.SerializableAttribute()]
    [XmlRoot("DM2ContentIndexing_RecordRoutingRule", Namespace = "", IsNullable = false)]
    public class RecordRoutingRule : ProcessingInfoBase
    {
        [XmlAttribute] public string recordRoutingRuleName { get; set; }
        [XmlAttribute] public string contenttypeName { get; set; }
        /// <summary>
        /// The XML attribute is named documentLibaryName, as the property is spelled, so renaming
        /// the property changes the wire name.
        /// </summary>
        [XmlAttribute] public string documentLibaryName { get; set; }
        [XmlAttribute] public string description { get; set; }
        /// <summary>
        /// Each ContentTypeProperties entry is one column the routed item carries.
        /// </summary>
        public List<ContentTypeProperties> properties { get; set; }
    }

    [System.SerializableAttribute()]
    public class ContentTypeProperties
    {
        [XmlAttribute] public string name { get; set; }
        /// <summary>
        /// contentType tags the column's kind. The settings slots below are separate properties,
        /// and XmlSerializer leaves out any slot that is null, so an entry's XML holds only the
        /// slots that were set.
        /// </summary>
        [XmlAttribute] public ContentType contentType { get; set; }
        public RoutingRuleCriteria rule { get; set; }
        public ChoiceProperty choiceField { get; set; }
        /// <summary>
        /// currentyField and dataTimeField are spelled as shown, and their element names follow
        /// those spellings.
        /// </summary>
        public CurrencyProperty currentyField { get; set; }
        public BooleanProperty checkBoxField { get; set; }
        public DateTimeProperty dataTimeField { get; set; }
        public LookupProperty lookupField { get; set; }
        public NoteProperty noteField { get; set; }
        public NumberProperty numberField { get; set; }
        public TextProperty textField { get; set; }
        public URLProperty urlField { get; set; }
    }

    [System.SerializableAttribute()]
    public class RoutingRuleCriteria
    {
        [XmlAttribute] public string name { get; set; }
        /// <summary>
        /// The criteria's type uses the same ContentType numbering as the column it applies to.
        /// </summary>
        [XmlAttribute] public ContentType type { get; set; }
        [XmlAttribute] public string value { get; set; }
    }

    [System.SerializableAttribute()]
    public class ChoiceProperty
    {
        [XmlAttribute] public bool allowFillInChoice { get; set; }
        [XmlAttribute] public string defaultChoice { get; set; }
        [XmlAttribute] public ChoiceFormat format { get; set; }
        /// <summary>
        /// possibleChoices is a child list of strings; defaultChoice is not checked against it
        /// here.
        /// </summary>
        public List<string> possibleChoices { get; set; }
    }

    [System.SerializableAttribute()]
    public class CurrencyProperty
    {
        [XmlAttribute] public int currencyDecimals { get; set; }
        [XmlAttribute] public int currencyLCID { get; set; }
        [XmlAttribute] public float currencyMin { get; set; }
        [XmlAttribute] public float currencyMax { get; set; }
        /// <summary>
        /// These flags are named is...Specified rather than currencyMinSpecified, so XmlSerializer
        /// does not apply its Specified pattern to them: currencyMin and currencyMax are written
        /// even when their flag is false. In the XML, the flag is the only sign that the number is
        /// set.
        /// </summary>
        [XmlAttribute] public bool isCurrencyMinSpecified { get; set; }
        [XmlAttribute] public bool isCurrencyMaxSpecified { get; set; }
        [XmlAttribute] public bool isDefaultValueSpecified { get; set; }
        [XmlAttribute] public float selectedValue { get; set; }
    }

    [System.SerializableAttribute()]
    public class NumberProperty
    {
        [XmlAttribute] public float numberMin { get; set; }
        [XmlAttribute] public float numberMax { get; set; }
        /// <summary>
        /// The same holds here: numberMin, numberMax and selectedValue are always written, and the
        /// is...Specified flags say which of them count.
        /// </summary>
        [XmlAttribute] public bool isNumberMinSpecified { get; set; }
        [XmlAttribute] public bool isNumberMaxSpecified { get; set; }
        [XmlAttribute] public bool isDefaultValueSpecified { get; set; }
        [XmlAttribute] public float selectedValue { get; set; }
    }

    [System.SerializableAttribute()]
    public class TextProperty
    {
        /// <summary>
        /// maxLength is an int attribute; selectedValue is stored as text.
        /// </summary>
        [XmlAttribute] public int maxLength { get; set; }
        [XmlAttribute] public string selectedValue { get; set; }
    }

    [System.SerializableAttribute()]
    public class NoteProperty
    {
        /// <summary>
        /// numberOfLines is an int attribute alongside the note's default text.
        /// </summary>
        [XmlAttribute] public int numberOfLines { get; set; }
        [XmlAttribute] public string selectedValue { get; set; }
    }

    [System.SerializableAttribute()]
    public class DateTimeProperty
    {
        /// <summary>
        /// dateTimeFormat is written by name, DateTime or DateOnly.
        /// </summary>
        [XmlAttribute] public DateTimeFormat dateTimeFormat { get; set; }
    }

    [System.SerializableAttribute()]
    public class URLProperty
    {
        /// <summary>
        /// The URL column's form is written by name, Hyperlink or Image.
        /// </summary>
        [XmlAttribute] public URLFormat format { get; set; }
    }

    /// <summary>A yes/no column; routing sets no values on it.</summary>
    [System.SerializableAttribute()]
    public class BooleanProperty
    {
    }

    /// <summary>A lookup column; routing sets no values on it.</summary>
    [System.SerializableAttribute()]
    public class LookupProperty
    {
    }
}
