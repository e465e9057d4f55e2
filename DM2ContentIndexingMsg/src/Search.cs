/*
 * Declares the search request shapes and their enums for XmlSerializer. SearchRequest carries flat
 * all-user fields, admin owner lists, per-application file and mail queries, and a nested
 * CVSearchReq. CVSearchReq holds a mode, paging with query parameters, and an advanced search
 * group. That group lists filter groups of FieldValue conditions joined by IRBooleanOperator, and
 * each Value pairs its strings with a ValueType holding a data type and modifiers. Enum attributes
 * are written by member name, and every enum, bool and number attribute is written even when
 * unset, as the first member or as 0.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using XmlManagedMsg;

namespace DM2ContentIndexingMsg
{
    // The search messages: the older (8.0) SearchRequest of the web console and the current
    // CVSearchReq that the content index takes, with the typed values and filters it carries.

    public enum SiteMode { ONLINE, OFFLINE, DM, CONNECTOR, SiteCustomized, DM2_MODE_COMPUSER, DM2_MODE_ENDUSER }

    /// <summary>How the keyword of an advanced search is read.</summary>
    public enum SearchMode { keyword, RAW, rawFQL, inputXML, xmlString }

    /// <summary>
    /// CVGalaxySecurityGroup uses this for both searchType and applicationType; when unset, both
    /// write ALL.
    /// </summary>
    public enum CVSearchType { ALL, ONLINE, OFFLINE, FILE, EMAIL }

    public enum DiscoveryOptions { NONE, ALL, EMAIL, FILE, NONEMAIL }

    /// <summary>
    /// NOOPERATOR is value 3, but an unset operator is 0, which is AND, so a new CVSearchGroup,
    /// CVSearchFilter or FieldValue carries AND unless set.
    /// </summary>
    public enum IRBooleanOperator { AND, OR, NOT, NOOPERATOR }

    public enum SortDir { Ascending, Descending }

    /// <summary>The filter groups of an advanced search; a group's groupId is its number.</summary>
    public enum GroupName { TAGANDMETA, FILEFILTER, EMAILFILTER }

    /// <summary>
    /// none is 0, so a ValueType or Modifier built without a type writes valTyp="none" or
    /// valDataType="none".
    /// </summary>
    public enum ValueDataType { none, literal, integer, timestamp }

    public enum ModifierType { action, code, range }

    public enum ModifierValue { whole, phrase }

    [System.SerializableAttribute()]
    public class Error
    {
        [XmlAttribute] public int errorCode { get; set; }
        [XmlAttribute] public string errLogMessage { get; set; }
    }

    /// <summary>A search request as the older (8.0) console sent it.</summary>
    [System.SerializableAttribute()]
    [XmlRoot("DM2ContentIndexing_SearchRequest", Namespace = "", IsNullable = false)]
    public class SearchRequest : ProcessingInfoBase
    {
        public GCFieldsAllUsers cFieldsAllUsers { get; set; }
        public GCFieldsAdminComp cFieldsAdminComp { get; set; }
        public GAppTypeSpecificQuery appTypeSpecific { get; set; }
        /// <summary>
        /// Nested here, it is written as &lt;searchReq90&gt;; the XmlRoot name
        /// DM2ContentIndexing_CVSearchReq applies only at a document root.
        /// </summary>
        public CVSearchReq searchReq90 { get; set; }
    }

    [System.SerializableAttribute()]
    public class GCFieldsAllUsers
    {
        [XmlAttribute] public string searchRequestId { get; set; }
        [XmlAttribute] public string keyWords { get; set; }
        /// <summary>
        /// An int flag, unlike the bool lemmatization and synonymSearch below, so it is written as
        /// a number while those are written as true or false.
        /// </summary>
        [XmlAttribute] public int isRawQuery { get; set; }
        [XmlAttribute] public long sizeRangeMin { get; set; }
        [XmlAttribute] public long sizeRangeMax { get; set; }
        /// <summary>
        /// A uint, so pageSize cannot be negative; SearchProcessingInfo.pageSize uses the same
        /// type, while fromResultOffset is an int where resultOffset is a long.
        /// </summary>
        [XmlAttribute] public uint pageSize { get; set; }
        [XmlAttribute] public int fromResultOffset { get; set; }
        [XmlAttribute] public string sortBy { get; set; }
        [XmlAttribute] public int sortDirection { get; set; }
        [XmlAttribute] public string userName { get; set; }
        [XmlAttribute] public bool lemmatization { get; set; }
        [XmlAttribute] public string language { get; set; }
        [XmlAttribute] public bool synonymSearch { get; set; }
        [XmlAttribute] public string searchPrimarySecondary { get; set; }
        /// <summary>
        /// Each list writes a wrapper named after the property, with one child per entry named
        /// after the item type, such as &lt;client&gt;&lt;int&gt;5&lt;/int&gt;&lt;/client&gt;.
        /// </summary>
        public List<string> tags { get; set; }
        public List<int> client { get; set; }
        public List<int> iDAs { get; set; }
    }

    [System.SerializableAttribute()]
    public class GCFieldsAdminComp
    {
        [XmlAttribute] public int searchEmailOwners { get; set; }
        [XmlAttribute] public int searchFileOwners { get; set; }
        public List<string> ownerList { get; set; }
        public List<string> ownerGroupList { get; set; }
    }

    [System.SerializableAttribute()]
    public class GAppTypeSpecificQuery
    {
        public GFilesQuery files { get; set; }
        public GEMailQuery eMail { get; set; }
    }

    [System.SerializableAttribute()]
    public class GFilesQuery
    {
        [XmlAttribute] public string fileName { get; set; }
        [XmlAttribute] public string folderPath { get; set; }
        [XmlAttribute] public long modifiedFromDate { get; set; }
        [XmlAttribute] public long modifiedToDate { get; set; }
    }

    [System.SerializableAttribute()]
    public class GEMailQuery
    {
        [XmlAttribute] public string from { get; set; }
        [XmlAttribute] public string to { get; set; }
        [XmlAttribute] public string cc { get; set; }
        [XmlAttribute] public string bcc { get; set; }
        [XmlAttribute] public string subject { get; set; }
        [XmlAttribute] public string attachmentName { get; set; }
        [XmlAttribute] public long receiveFromDate { get; set; }
        [XmlAttribute] public long receiveToDate { get; set; }
        public List<string> recipient { get; set; }
    }

    /// <summary>A search request in the current (9.0) schema.</summary>
    [System.SerializableAttribute()]
    [XmlRoot("DM2ContentIndexing_CVSearchReq", Namespace = "", IsNullable = false)]
    public class CVSearchReq : ProcessingInfoBase
    {
        [XmlAttribute] public string requestId { get; set; }
        /// <summary>
        /// When unset, mode writes ONLINE, the first SiteMode member.
        /// </summary>
        [XmlAttribute] public SiteMode mode { get; set; }
        public CvAdvancedSearchGroup advSearchGrp { get; set; }
        public UserInfo userInformation { get; set; }
        public SearchProcessingInfo searchProcessingInfo { get; set; }
    }

    [System.SerializableAttribute()]
    public class SearchProcessingInfo
    {
        [XmlAttribute] public uint pageSize { get; set; }
        [XmlAttribute] public long resultOffset { get; set; }
        /// <summary>
        /// Each SearchParameters is a param and value string pair with an optional valtype element.
        /// </summary>
        public List<SearchParameters> queryParams { get; set; }
    }

    [System.SerializableAttribute()]
    public class SearchParameters
    {
        [XmlAttribute] public string param { get; set; }
        [XmlAttribute] public string value { get; set; }
        /// <summary>
        /// Inside this namespace, ValueType names the class declared below, not System.ValueType,
        /// so code here gets the search type without qualifying it.
        /// </summary>
        public ValueType valtype { get; set; }
    }

    [System.SerializableAttribute()]
    public class CvAdvancedSearchGroup
    {
        /// <summary>
        /// When unset, this writes keyword, SearchMode's first member; rawQuery is a separate
        /// attribute beside the cvSearchKeyword element.
        /// </summary>
        [XmlAttribute] public SearchMode modeOfQuerying { get; set; }
        [XmlAttribute] public string rawQuery { get; set; }
        public CVSearchKeyword cvSearchKeyword { get; set; }
        /// <summary>
        /// The three List&lt;CVSearchGroup&gt; properties each get their own wrapper element, so
        /// the same group shape serves the common, file and mail filters under different names.
        /// </summary>
        public List<CVSearchGroup> commonFilter { get; set; }
        public List<CVSearchGroup> fileFilter { get; set; }
        public List<CVSearchGroup> emailFilter { get; set; }
        public List<CVDiscoveryFilter> discoveryFilter { get; set; }
        public List<CVGalaxySecurityGroup> galaxyFilter { get; set; }
    }

    [System.SerializableAttribute()]
    public class CVSearchKeyword
    {
        [XmlAttribute] public string keyword { get; set; }
    }

    [System.SerializableAttribute()]
    public class CVSearchGroup
    {
        [XmlAttribute] public GroupName groupIdentifier { get; set; }
        /// <summary>
        /// Nothing in this class ties groupId to groupIdentifier; a caller keeping them in step
        /// pairs FILEFILTER with 1, its enum value.
        /// </summary>
        [XmlAttribute] public int groupId { get; set; }
        [XmlAttribute] public IRBooleanOperator interGroupOP { get; set; }
        public CVSearchFilter filter { get; set; }
    }

    [System.SerializableAttribute()]
    public class CVSearchFilter
    {
        [XmlAttribute] public IRBooleanOperator interFilterOP { get; set; }
        /// <summary>
        /// Written as &lt;filters&gt;&lt;FieldValue …/&gt;&lt;/filters&gt;; interFilterOP stays AND
        /// unless set.
        /// </summary>
        public List<FieldValue> filters { get; set; }
    }

    [System.SerializableAttribute()]
    public class CVDiscoveryFilter
    {
        /// <summary>
        /// When unset, mode writes NONE, the value 0.
        /// </summary>
        [XmlAttribute] public DiscoveryOptions mode { get; set; }
        public List<FieldValue> filters { get; set; }
    }

    [System.SerializableAttribute()]
    public class CVGalaxySecurityGroup
    {
        [XmlAttribute] public CVSearchType searchType { get; set; }
        [XmlAttribute] public CVSearchType applicationType { get; set; }
        public List<CVGalaxySecurityClient> clients { get; set; }
    }

    [System.SerializableAttribute()]
    public class CVGalaxySecurityClient
    {
        [XmlAttribute] public int clientId { get; set; }
        [XmlAttribute] public string clientName { get; set; }
        public List<string> appTypeGroups { get; set; }
    }

    /// <summary>One field's condition: its values, and how they join (intraFieldOp).</summary>
    [System.SerializableAttribute()]
    public class FieldValue
    {
        [XmlAttribute] public string field { get; set; }
        [XmlAttribute] public string fieldGuid { get; set; }
        [XmlAttribute] public IRBooleanOperator intraFieldOp { get; set; }
        /// <summary>
        /// The values sit in a child element, so a FieldValue writes &lt;fieldValues
        /// isRange="false"&gt;&lt;values&gt;&lt;string&gt;..&lt;/string&gt;&lt;/values&gt;&lt;valtype
        /// …/&gt;&lt;/fieldValues&gt;, with valtype left out when null.
        /// </summary>
        public Value fieldValues { get; set; }
    }

    [System.SerializableAttribute()]
    public class Value
    {
        public List<string> values { get; set; }
        public ValueType valtype { get; set; }
        /// <summary>
        /// A bool attribute, so every Value writes isRange, false by default; nothing here checks
        /// how many values a range holds.
        /// </summary>
        [XmlAttribute] public bool isRange { get; set; }
    }

    /// <summary>The data type of a value and the modifiers that say how the index matches it.</summary>
    [System.SerializableAttribute()]
    public class ValueType
    {
        [XmlAttribute] public ValueDataType valTyp { get; set; }
        /// <summary>
        /// Written as &lt;modifiers&gt;&lt;Modifier field=".." value=".." valDataType=".."
        /// /&gt;&lt;/modifiers&gt;; field and value are free strings.
        /// </summary>
        public List<Modifier> modifiers { get; set; }
    }

    [System.SerializableAttribute()]
    public class Modifier
    {
        [XmlAttribute] public string field { get; set; }
        [XmlAttribute] public string value { get; set; }
        [XmlAttribute] public ValueDataType valDataType { get; set; }
    }
}
