// Data contracts that 064 CVSearchAndDBWrapper sends to the search service and the console's
// business layer (generic message wrapper, search reply, container and restore-all requests).
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DM2ContentIndexingDataContract
{
    public enum EventType { RestoreAll }

    /// <summary>
    /// Members are written by name exactly as spelled, for example containerguid in lower case.
    /// Reading an unknown name makes XmlSerializer throw InvalidOperationException.
    /// </summary>
    public enum ParamName { searchSource, containerguid, keyword, maximumitems }

    public enum ItemSource { FromDirectorPolicy }

    public enum ContainerItemOpOn { FromSearchRequest, FromContainer }

    public enum ContainerItemOpType { Add }

    [System.SerializableAttribute()]
    public class GenericReq
    {
        /// <summary>
        /// messageName, ver and token are attributes. genericReqObject is a string child element,
        /// so a nested request travels as escaped text inside it rather than as markup.
        /// </summary>
        [XmlAttribute] public string messageName { get; set; }
        [XmlAttribute] public string ver { get; set; }
        [XmlAttribute] public string token { get; set; }
        public string genericReqObject { get; set; }
    }

    [System.SerializableAttribute()]
    public class GenericResp
    {
        public List<DM2ContentIndexingMsg.Error> errList { get; set; }
        /// <summary>
        /// genericRespObject is plain text in the same way, and the caller parses it separately
        /// from errList.
        /// </summary>
        public string genericRespObject { get; set; }
    }

    [System.SerializableAttribute()]
    public class SearchRespProcessingInfo
    {
        /// <summary>
        /// totalHits is a long, so hit counts above the int range are kept.
        /// </summary>
        [XmlAttribute] public long totalHits { get; set; }
    }

    [System.SerializableAttribute()]
    public class CVSearchResp
    {
        public List<DM2ContentIndexingMsg.Error> errList { get; set; }
        /// <summary>
        /// The element name follows the property name as spelled, proccessingInfo, so renaming the
        /// property changes what a reader must match.
        /// </summary>
        public SearchRespProcessingInfo proccessingInfo { get; set; }
    }

    [System.SerializableAttribute()]
    public class ParamNameValuePair
    {
        [XmlAttribute] public ParamName paramName { get; set; }
        [XmlAttribute] public string paramValue { get; set; }
    }

    [System.SerializableAttribute()]
    public class EventOperation
    {
        [XmlAttribute] public EventType type { get; set; }
        [XmlAttribute] public string containerGuid { get; set; }
        [XmlAttribute] public string userGuid { get; set; }
        /// <summary>
        /// Each pair's paramName can only be one of the four ParamName members. paramValue is
        /// always a string, whatever the parameter is.
        /// </summary>
        public List<ParamNameValuePair> paramList { get; set; }
    }

    [System.SerializableAttribute()]
    public class RestoreAllReq
    {
        /// <summary>
        /// eContext is an enum attribute, written by member name, for example eFromDirectorPolicy.
        /// </summary>
        [XmlAttribute] public ERetrieveAllContext eContext { get; set; }
        public DM2ContentIndexingMsg.UserInfo userInfo { get; set; }
        public DM2ContentIndexingMsg.Container container { get; set; }
        /// <summary>
        /// searchRequest is carried as a string element, not as a typed object.
        /// </summary>
        public string searchRequest { get; set; }
    }

    [System.SerializableAttribute()]
    public class ContainerOperationReq
    {
        [XmlAttribute] public DM2ContentIndexingMsg.DM2EntityType entityType { get; set; }
        /// <summary>
        /// operationType comes from CommonMsg, while fromSite comes from DM2ContentIndexingMsg;
        /// both are written as enum names.
        /// </summary>
        [XmlAttribute] public CommonMsg.OperationType operationType { get; set; }
        [XmlAttribute] public string userGuid { get; set; }
        [XmlAttribute] public DM2ContentIndexingMsg.SiteMode fromSite { get; set; }
        public DM2ContentIndexingMsg.Container container { get; set; }
    }

    [System.SerializableAttribute()]
    public class ContainerOperationResp
    {
        public List<DM2ContentIndexingMsg.Error> errList { get; set; }
        public DM2ContentIndexingMsg.Container container { get; set; }
    }

    /// <summary>
    /// When it is serialized as the document root, the element takes the class name as spelled,
    /// ContainerItemOpearationReq.
    /// </summary>
    [System.SerializableAttribute()]
    public class ContainerItemOpearationReq
    {
        [XmlAttribute] public int jobId { get; set; }
        [XmlAttribute] public bool isCompliancePolicy { get; set; }
        [XmlAttribute] public ContainerItemOpOn operationOn { get; set; }
        [XmlAttribute] public ContainerItemOpType operationType { get; set; }
        public string searchRequest { get; set; }
        /// <summary>
        /// orgContainer and container are separate Container elements, so one request can name two
        /// containers.
        /// </summary>
        public DM2ContentIndexingMsg.Container orgContainer { get; set; }
        public DM2ContentIndexingMsg.Container container { get; set; }
        public DM2ContentIndexingMsg.UserInfo userInfo { get; set; }
    }
}
