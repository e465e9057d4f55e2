/*
 * Declares two XmlSerializer shapes for one legal hold's metadata, plus the enums they use.
 * LegalHoldItems nests container info and, per item, an assigned user with tags, comments and a
 * ResultItem80. LegalHoldItemMetaData nests a Container with owner and hold settings, then per
 * item a GResultItem, a comment list and an assigned-user list. Every int, long, bool and enum
 * attribute is always written, as 0 or the first enum member when unset, while null strings and
 * objects are left out. A List property without an XmlElement attribute becomes a wrapper element
 * named after the property, holding one element per entry named after its type.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using XmlManagedMsg;

namespace DM2ContentIndexingMsg
{
    /// <summary>Kind of a container (review set, legal hold, ...) as its number.</summary>
    public enum DM2EntityType
    {
        /// <summary>
        /// XmlSerializer writes and reads these members by name, as in
        /// containerType="DM2ContainerLegalHold"; their integer values follow declaration order
        /// from 0, so DM2ContainerLegalHold is 4.
        /// </summary>
        ARCHIVE,
        DM2ContainerReviewSet,
        DM2ContainerQuerySet,
        DM2ContainerExportSet,
        DM2ContainerLegalHold,
    }

    /// <summary>Kind of a container's owner as its number.</summary>
    public enum DM2OwnerType
    {
        /// <summary>
        /// This is the only member, so a Container whose containerOwnerType is never set still
        /// writes DM2_OT_USER, the value 0.
        /// </summary>
        DM2_OT_USER,
    }

    /// <summary>
    /// The metadata of a legal hold as the older (8.0) console stored it. A tag's id is read from
    /// its "TagIDValue" attribute.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlRoot("DM2ContentIndexing_LegalHoldItems", Namespace = "", IsNullable = false)]
    public class LegalHoldItems : ProcessingInfoBase
    {
        public LegalHoldContainerInfo ContainerInfo { get; set; }
        /// <summary>
        /// Serialized as &lt;ContainerItems&gt; holding one &lt;LegalHoldContainerItems&gt; per
        /// entry, each with a single &lt;ContainerItem&gt; child, so every held item sits two
        /// elements below this list.
        /// </summary>
        public List<LegalHoldContainerItems> ContainerItems { get; set; }
    }

    [System.SerializableAttribute()]
    public class LegalHoldContainerInfo
    {
        [XmlAttribute] public string ContainerID { get; set; }
        [XmlAttribute] public string ContainerName { get; set; }
        [XmlAttribute] public int Attribute { get; set; }
        [XmlAttribute] public string UserGUID { get; set; }
        [XmlAttribute] public string userName { get; set; }
    }

    [System.SerializableAttribute()]
    public class LegalHoldContainerItems
    {
        public LegalHoldContainerItem ContainerItem { get; set; }
    }

    [System.SerializableAttribute()]
    public class LegalHoldContainerItem
    {
        [XmlAttribute] public string ResultSetId { get; set; }
        public LegalHoldAssignedUser AssignedUser { get; set; }
        public LegalHoldUserComments UserComments { get; set; }
        /// <summary>
        /// XmlRoot only names a document's root, so nested here the item is written as
        /// &lt;resultItem&gt;, not DM2ContentIndexing_ResultItem80.
        /// </summary>
        public ResultItem80 resultItem { get; set; }
    }

    [System.SerializableAttribute()]
    public class LegalHoldAssignedUser
    {
        [XmlAttribute] public string AssignedUserGUID { get; set; }
        [XmlAttribute] public string AssignedUserName { get; set; }
        [XmlAttribute] public int AssignID { get; set; }
        [XmlAttribute] public string StateID { get; set; }
        [XmlAttribute] public string StateValue { get; set; }
        [XmlAttribute] public string UserNotes { get; set; }
        /// <summary>
        /// Each tag becomes a &lt;LegalHoldTag&gt; element inside &lt;Tags&gt;; its id is in
        /// TagIDValue, while Tag in the other schema uses id.
        /// </summary>
        public List<LegalHoldTag> Tags { get; set; }
    }

    [System.SerializableAttribute()]
    public class LegalHoldTag
    {
        [XmlAttribute] public string TagIDValue { get; set; }
        [XmlAttribute] public string TagValue { get; set; }
        [XmlAttribute] public string Notes { get; set; }
    }

    [System.SerializableAttribute()]
    public class LegalHoldUserComments
    {
        [XmlAttribute] public string comments { get; set; }
    }

    /// <summary>The metadata of a legal hold in the current (9.0) schema.</summary>
    [System.SerializableAttribute()]
    [XmlRoot("DM2ContentIndexing_LegalHoldItemMetaData", Namespace = "", IsNullable = false)]
    public class LegalHoldItemMetaData : ProcessingInfoBase
    {
        /// <summary>
        /// An int attribute, so it is always written and reads as 0 when the XML omits it.
        /// </summary>
        [XmlAttribute] public int version { get; set; }
        public Container containerInfo { get; set; }
        public ContainerItemList containerItems { get; set; }
    }

    [System.SerializableAttribute()]
    public class Container
    {
        [XmlAttribute] public int containerId { get; set; }
        [XmlAttribute] public string containerGuid { get; set; }
        [XmlAttribute] public string containerName { get; set; }
        [XmlAttribute] public DM2EntityType containerType { get; set; }
        [XmlAttribute] public int attribute { get; set; }
        [XmlAttribute] public DM2OwnerType containerOwnerType { get; set; }
        [XmlAttribute] public string description { get; set; }
        public UserInfo ownerInfo { get; set; }
        /// <summary>
        /// A null legalHold writes no element, and it stays null after reading XML that lacks one.
        /// </summary>
        public LegalHold legalHold { get; set; }
    }

    /// <summary>Hold settings of a container.</summary>
    [System.SerializableAttribute()]
    public class LegalHold
    {
        [XmlAttribute] public string name { get; set; }
        [XmlAttribute] public string description { get; set; }
        [XmlAttribute] public string emailIds { get; set; }
        [XmlAttribute] public string userId { get; set; }
        [XmlAttribute] public int storagePolicy { get; set; }
        [XmlAttribute] public long retentionPeriod { get; set; }
        [XmlAttribute] public int isReferenceCopy { get; set; }
    }

    [System.SerializableAttribute()]
    public class UserInfo
    {
        [XmlAttribute] public string userGuid { get; set; }
        [XmlAttribute] public string userName { get; set; }
    }

    [System.SerializableAttribute()]
    public class ContainerItemList
    {
        /// <summary>
        /// Serialized as &lt;containerItems&gt;&lt;contItem&gt;&lt;LHContainerItem&gt;…, because
        /// the list property adds its own wrapper inside the ContainerItemList element.
        /// </summary>
        public List<LHContainerItem> contItem { get; set; }
    }

    [System.SerializableAttribute()]
    public class LHContainerItem
    {
        /// <summary>
        /// Written as &lt;resultItem&gt; with GResultItem's attributes; its tags use GTags, so they
        /// nest one level deeper than ResultItem80's.
        /// </summary>
        public GResultItem resultItem { get; set; }
        public UserCommentInfoList userCommentInformation { get; set; }
        public AssignedUserList assignedUserInfo { get; set; }
    }

    [System.SerializableAttribute()]
    public class UserCommentInfoList
    {
        public List<UserCommentInfo> userCommentInfo { get; set; }
    }

    [System.SerializableAttribute()]
    public class UserCommentInfo
    {
        public UserComment userComment { get; set; }
        public UserInfo userInfo { get; set; }
    }

    [System.SerializableAttribute()]
    public class UserComment
    {
        [XmlAttribute] public string comments { get; set; }
        /// <summary>
        /// Both times are kept as strings, so nothing here checks or parses their format.
        /// </summary>
        [XmlAttribute] public string modifiedDateTime { get; set; }
        [XmlAttribute] public string creationDateTime { get; set; }
    }

    [System.SerializableAttribute()]
    public class AssignedUserList
    {
        public List<AssignedUser> assignedUser { get; set; }
    }

    [System.SerializableAttribute()]
    public class AssignedUser
    {
        [XmlAttribute] public int assignID { get; set; }
        public UserInfo userInformation { get; set; }
        public State docState { get; set; }
        /// <summary>
        /// The two tag lists stay apart: ReviewSetTags writes &lt;ReviewSetTags&gt;&lt;Tag
        /// …/&gt;&lt;/ReviewSetTags&gt; and CITags writes its own wrapper, both with the same Tag
        /// shape.
        /// </summary>
        public List<Tag> ReviewSetTags { get; set; }
        public List<Tag> CITags { get; set; }
    }

    [System.SerializableAttribute()]
    public class State
    {
        [XmlAttribute] public string stateID { get; set; }
        [XmlAttribute] public string stateValue { get; set; }
        [XmlAttribute] public string stateDescription { get; set; }
        [XmlAttribute] public int attribute { get; set; }
    }

    [System.SerializableAttribute()]
    public class Tag
    {
        [XmlAttribute] public string id { get; set; }
        [XmlAttribute] public string name { get; set; }
        [XmlAttribute] public string description { get; set; }
        /// <summary>
        /// A child element rather than an attribute, so a tag with all set writes &lt;attribute
        /// all="true" /&gt;, and a null AttributeFlag writes nothing.
        /// </summary>
        public AttributeFlag attribute { get; set; }
    }

    [System.SerializableAttribute()]
    public class AttributeFlag
    {
        [XmlAttribute] public bool all { get; set; }
    }
}
