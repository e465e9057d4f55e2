// Console messages that 066 DM2WebDB names in its signatures: containers, item views and
// compliance-director requests. Their members are added as 066's bodies read them.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DM2ContentIndexingMsg
{
    /// <summary>The fields a container item view can filter on.</summary>
    public enum ItemViewFilterOption { APPTYPE, COMMENTSTATUS, CONTAINERGUID, CREATEDTIME, FILENAME, INCLUDEEXCLUDELEGALHOLD, ITEMMODIFIEDTIME, TAGGEDITEMS, TAGSTATUS }

    /// <summary>
    /// One filter condition. CriteriaFieldId is a string, and the values travel together in the
    /// single FilterValues string with Seperator held beside it. IsRange, GroupId and
    /// intraFieldOperator are sent as attributes alongside.
    /// </summary>
    [System.SerializableAttribute()]
    public class ViewFilterCriteria
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string RequestId { get; set; }
        [XmlAttribute] public string CriteriaFieldId { get; set; }
        [XmlAttribute] public bool IsRange { get; set; }
        [XmlAttribute] public string Seperator { get; set; }
        [XmlAttribute] public string FilterValues { get; set; }
        [XmlAttribute] public int GroupId { get; set; }
        [XmlAttribute] public IRBooleanOperator intraFieldOperator { get; set; }
    }

    [System.SerializableAttribute()]
    public class ItemViewFilterReq
    {
        public List<ViewFilterCriteria> filters { get; set; }
    }

    /// <summary>
    /// Pairs paging, pageSize and startIndex in PagingInfo, with a container operation that carries
    /// the user's GUID.
    /// </summary>
    [System.SerializableAttribute()]
    public class GetContainerItemReq
    {
        public PagingInfo pagingData { get; set; }
        public ContainerOpReq containerOpReq { get; set; }
    }

    /// <summary>
    /// totalHits and fromResultOffset sit as attributes on the reply. The items for the page are
    /// nested one level down, in FilterContainerItems.
    /// </summary>
    [System.SerializableAttribute()]
    public class GetContainerItemResp
    {
        [XmlAttribute] public int totalHits { get; set; }
        [XmlAttribute] public int fromResultOffset { get; set; }
        public GetFilterContainerItemResp FilterContainerItems { get; set; }
    }

    [System.SerializableAttribute()]
    public class GetFilterContainerItemResp
    {
        public List<FilteredContainerItem> containerItems { get; set; }
    }

    /// <summary>
    /// Each item couples the container it came from with the result item itself.
    /// </summary>
    [System.SerializableAttribute()]
    public class FilteredContainerItem
    {
        public Container containerInfo { get; set; }
        public GResultItem result { get; set; }
    }

    /// <summary>
    /// input has the type that GetContainerItemResp nests, so a reply's FilterContainerItems can be
    /// passed on unchanged.
    /// </summary>
    [System.SerializableAttribute()]
    public class GetFilteredResultItemsMetaDataReq
    {
        public GetFilterContainerItemResp input { get; set; }
    }

    /// <summary>
    /// complianceId and searchId are unsigned here and repeated in ComplianceOptions. startJob is
    /// an int, not a bool.
    /// </summary>
    [System.SerializableAttribute()]
    public class ComplianceDirector
    {
        [XmlAttribute] public string description { get; set; }
        [XmlAttribute] public string compliancePolicyName { get; set; }
        [XmlAttribute] public string userId { get; set; }
        [XmlAttribute] public uint complianceId { get; set; }
        [XmlAttribute] public uint searchId { get; set; }
        [XmlAttribute] public uint cloudId { get; set; }
        [XmlAttribute] public int startJob { get; set; }
        [XmlAttribute] public bool isBulkJobFromWebUI { get; set; }
        public ComplianceSelection complianceSteps { get; set; }
        public ComplianceOptions options { get; set; }
    }

    /// <summary>
    /// errorCode is a uint, unlike the int in GenericResp. The reply also returns the compliance,
    /// search, job and task ids.
    /// </summary>
    [System.SerializableAttribute()]
    public class ComplianceDirectorResp
    {
        [XmlAttribute] public uint errorCode { get; set; }
        [XmlAttribute] public string errorString { get; set; }
        [XmlAttribute] public uint complianceId { get; set; }
        [XmlAttribute] public uint searchId { get; set; }
        [XmlAttribute] public uint jobId { get; set; }
        [XmlAttribute] public uint taskId { get; set; }
    }

    /// <summary>
    /// Holds five bool switches, a search request, two TagItem lists and the RstSearchItem paths.
    /// An unset bool serializes as false.
    /// </summary>
    [System.SerializableAttribute()]
    public class ComplianceOptions
    {
        [XmlAttribute] public uint complianceId { get; set; }
        [XmlAttribute] public uint searchId { get; set; }
        [XmlAttribute] public bool moss { get; set; }
        [XmlAttribute] public bool legalHold { get; set; }
        [XmlAttribute] public bool restoreToResultSet { get; set; }
        [XmlAttribute] public bool saveToFile { get; set; }
        [XmlAttribute] public bool sendMail { get; set; }
        public SearchRequest searchRequest { get; set; }
        public List<TagItem> tags { get; set; }
        public List<TagItem> webUITags { get; set; }
        public List<RstSearchItem> searchPaths { get; set; }
    }

    /// <summary>
    /// containerId and userId are strings, while destClientId and backupsetId are unsigned, unlike
    /// the int ids in CvEntitiesMsg.
    /// </summary>
    [System.SerializableAttribute()]
    public class StartLegalHoldRestoreReq
    {
        [XmlAttribute] public string containerId { get; set; }
        [XmlAttribute] public string userId { get; set; }
        [XmlAttribute] public uint destClientId { get; set; }
        [XmlAttribute] public uint backupsetId { get; set; }
        [XmlAttribute] public string downloadId { get; set; }
    }

    [System.SerializableAttribute()]
    public class GDownloadCenterResultItems
    {
        public List<GResultItem> packages { get; set; }
    }

    [System.SerializableAttribute()]
    public class UserSessionDetail
    {
        [XmlAttribute] public string userGUID { get; set; }
        [XmlAttribute] public string userName { get; set; }
        [XmlAttribute] public string sessionID { get; set; }
        [XmlAttribute] public string ipAddress { get; set; }
        [XmlAttribute] public long lastLoginTime { get; set; }
        [XmlAttribute] public long lastAccessTime { get; set; }
    }

    [System.SerializableAttribute()]
    public class DMItemInfo
    {
        [XmlAttribute] public int commcellId { get; set; }
    }

    public enum IncludeFilterOption { NONE, INCLUDE, EXCLUDE }

    /// <summary>
    /// email is the only member and takes 0, so a new TagItem's type is email by default.
    /// </summary>
    public enum TaggingType { email }

    /// <summary>The block-level in-place restore steps a restore request can name.</summary>
    public enum enumInPlaceOperationType { DM_RESTORE_BLOCKLEVEL_APPLY_SP14, DM_RESTORE_BLOCKLEVEL_APPLY_STUB, DM_RESTORE_BLOCKLEVEL_APPLY_DELETE }

    [System.SerializableAttribute()]
    public class ComplianceSelection
    {
        [XmlAttribute] public bool tag { get; set; }
        [XmlAttribute] public bool referenceCopy { get; set; }
    }

    /// <summary>
    /// Has the same archive location fields as PowerRstSearchItem, but uses ccId in place of
    /// ccNumber and adds exchLinkName.
    /// </summary>
    [System.SerializableAttribute()]
    public class RstSearchItem
    {
        [XmlAttribute] public int ccId { get; set; }
        [XmlAttribute] public long archiveFileId { get; set; }
        [XmlAttribute] public long archiveFileOffset { get; set; }
        [XmlAttribute] public string exchLinkName { get; set; }
    }

    [System.SerializableAttribute()]
    public class SearchRequestOption
    {
        public SearchRequest searchRequest { get; set; }
    }

    /// <summary>
    /// archiveFileId is an int here, while RstSearchItem and PowerRstSearchItem hold it as a long,
    /// so copying from them needs an explicit cast. TagInfo lists the operations for this one item.
    /// </summary>
    [System.SerializableAttribute()]
    public class TagItem
    {
        [XmlAttribute] public int ccId { get; set; }
        [XmlAttribute] public int archiveFileId { get; set; }
        [XmlAttribute] public long archiveFileOffset { get; set; }
        [XmlAttribute] public string documentId { get; set; }
        [XmlAttribute] public TaggingType type { get; set; }
        public List<TagOperation> TagInfo { get; set; }
    }

    /// <summary>
    /// operationType is qualified as CommonMsg.OperationType because this file does not import
    /// CommonMsg. An unset one is Default, which is 0.
    /// </summary>
    [System.SerializableAttribute()]
    public class TagOperation
    {
        [XmlAttribute] public CommonMsg.OperationType operationType { get; set; }
        [XmlAttribute] public string tagId { get; set; }
    }

    [System.SerializableAttribute()]
    public class PagingInfo
    {
        [XmlAttribute] public int pageSize { get; set; }
        [XmlAttribute] public int startIndex { get; set; }
    }

    /// <summary>
    /// userGuid differs in case from UserSessionDetail's userGUID. XML names are case-sensitive, so
    /// the two attributes do not match.
    /// </summary>
    [System.SerializableAttribute()]
    public class ContainerOpReq
    {
        [XmlAttribute] public string userGuid { get; set; }
    }
}
