// Data contracts that 066 DM2WebDB names in its signatures; members are added as its bodies read them.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DM2ContentIndexingDataContract
{
    /// <summary>
    /// XmlSerializer writes this enum in an attribute by member name, so the attribute value is the
    /// text USER_ONLY and not a number.
    /// </summary>
    public enum DM2GetEntityOptions { USER_ONLY }

    [System.SerializableAttribute()]
    public class FilterCondition
    {
        /// <summary>
        /// The two attribute members sit on the condition element; values has no XmlAttribute, so
        /// it becomes a child element holding one string element per value.
        /// </summary>
        [XmlAttribute] public string columnName { get; set; }
        [XmlAttribute] public bool ignorePrecise { get; set; }
        public List<string> values { get; set; }
    }

    [System.SerializableAttribute()]
    public class GetContainersReq
    {
        [XmlAttribute] public string userGuid { get; set; }
        /// <summary>
        /// Both enum attributes are written by member name; attribute has no XmlAttribute, so it is
        /// serialized as a child element.
        /// </summary>
        [XmlAttribute] public DM2ContentIndexingMsg.DM2EntityType entityType { get; set; }
        [XmlAttribute] public DM2GetEntityOptions getContainerOptions { get; set; }
        public DM2ContentIndexingMsg.AttributeFlag attribute { get; set; }
    }

    [System.SerializableAttribute()]
    public class GroupItem
    {
        /// <summary>
        /// count is a long, so a group's item count larger than the int range still fits.
        /// </summary>
        [XmlAttribute] public long count { get; set; }
        [XmlAttribute] public string columnValue { get; set; }
    }

    [System.SerializableAttribute()]
    public class AdvancedFilter
    {
        /// <summary>
        /// Each entry of whereClauses is a full FilterCondition with its own column, precision flag
        /// and values.
        /// </summary>
        public List<FilterCondition> whereClauses { get; set; }
    }

    [System.SerializableAttribute()]
    public class GetResultItemsMetaDataReq
    {
        [XmlAttribute] public string userGuid { get; set; }
        [XmlAttribute] public string sharedEntities { get; set; }
        [XmlAttribute] public int engineId { get; set; }
        [XmlAttribute] public string currentContainer { get; set; }
        /// <summary>
        /// GResultItems has an XmlRoot, but that name applies only when it is the document root;
        /// nested here, its element is named input, after the property.
        /// </summary>
        public GResultItems input { get; set; }
    }

    [System.SerializableAttribute()]
    public class GetBrowseIndexingPathReq
    {
        [XmlAttribute] public string nsfFileOrGUID { get; set; }
        [XmlAttribute] public string clientName { get; set; }
    }

    [System.SerializableAttribute()]
    public class GetBrowseIndexingPathResp
    {
    }

    [System.SerializableAttribute()]
    public class CIServer
    {
        /// <summary>
        /// Every CIServer member is an attribute, so the element has no children; an absent int
        /// attribute deserializes as 0.
        /// </summary>
        [XmlAttribute] public string cIServerURL { get; set; }
        [XmlAttribute] public int clientId { get; set; }
        [XmlAttribute] public string clientName { get; set; }
        [XmlAttribute] public int cloudID { get; set; }
        [XmlAttribute] public int basePort { get; set; }
        [XmlAttribute] public string hostName { get; set; }
        [XmlAttribute] public string version { get; set; }
    }

    [System.SerializableAttribute()]
    public class GetContainersResp
    {
        /// <summary>
        /// A null containers list is left out of the XML when serializing, rather than written as
        /// an empty element.
        /// </summary>
        public List<DM2ContentIndexingMsg.Container> containers { get; set; }
    }

    [System.SerializableAttribute()]
    public class GetAllUserAndGroupListReq
    {
    }

    [System.SerializableAttribute()]
    public class GetAllUserAndGroupListResp
    {
    }

    [System.SerializableAttribute()]
    public class AnalyticsGroupResp
    {
        /// <summary>
        /// AnalyticsGroupResp carries a single Error, whereas TagOperationResp and the responses in
        /// Operations.cs carry a list of them.
        /// </summary>
        public DM2ContentIndexingMsg.Error err { get; set; }
    }

    [System.SerializableAttribute()]
    public class TagOperationReq
    {
    }

    [System.SerializableAttribute()]
    public class TagOperationResp
    {
        public List<DM2ContentIndexingMsg.Error> errList { get; set; }
    }

    [System.SerializableAttribute()]
    public class GetAnnotationReq
    {
        /// <summary>
        /// Both identifiers are free strings, and nothing here checks their format.
        /// </summary>
        [XmlAttribute] public string resultSetID { get; set; }
        [XmlAttribute] public string containerGuid { get; set; }
    }

    [System.SerializableAttribute()]
    public class GetRecordCentersReq
    {
        /// <summary>
        /// XmlSerializer writes the bool as the text true or false.
        /// </summary>
        [XmlAttribute] public bool isTableOutput { get; set; }
    }

    [System.SerializableAttribute()]
    public class RecordConnectorListReq
    {
    }

    [System.SerializableAttribute()]
    public class RecordCenterOperation
    {
    }

    [System.SerializableAttribute()]
    public class RecordConnectorOperation
    {
    }

    [System.SerializableAttribute()]
    public class RecordConnectorDeleteReq
    {
    }

    [System.SerializableAttribute()]
    public class RecordCenterDeleteReq
    {
    }

    [System.SerializableAttribute()]
    public class GetAnnotationResp
    {
        /// <summary>
        /// Each UserComment is a child element of the comments element.
        /// </summary>
        public List<DM2ContentIndexingMsg.UserComment> comments { get; set; }
    }
}
