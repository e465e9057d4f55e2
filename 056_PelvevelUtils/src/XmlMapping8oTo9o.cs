/*
 * Rebuilds two kinds of XML documents into a newer object layout: a single result item, and a
 * legal-hold container with its items. Each public method decodes the input string into an
 * old-layout message object with XMLDecoder.ReadXml. It then builds the new-layout object field by
 * field and returns it serialized with XMLEncoder.encode. A null or empty input yields an empty
 * string, while a failed decode yields null, so callers can tell the two apart. The intermediate
 * objects live in instance fields that every call overwrites, so calls on one instance share that
 * state.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace Pelvevel.Utils
{
    public class XmlMapping8oTo9o
    {
        public XmlMapping8oTo9o()
        {
        }

        /// <summary>
        /// resultItemId is not read from the XML. It is written unchanged into ResultItemID of the
        /// output, so the caller supplies the new item's identity.
        /// </summary>
        public string MapOldResultItemToNewGResultItem(string resultItemId, string xmlStr)
        {
            if (xmlStr == null || xmlStr == "") {
                return "";
            }
            // The sub-objects are created before decoding so the output always carries
            // appSpecific, security, tags and metaData. security and metaData stay as constructed,
            // because nothing from the old item fills them.
            oldResultItem = new DM2ContentIndexingMsg.ResultItem80();
            newResultItem = new DM2ContentIndexingMsg.GResultItem();
            newResultItem.appSpecific = new DM2ContentIndexingMsg.GAppSpecificResult();
            newResultItem.security = new DM2ContentIndexingMsg.GSecurity();
            newResultItem.tags = new DM2ContentIndexingMsg.GTags();
            newResultItem.metaData = new DM2ContentIndexingMsg.GResultItemMetaData();
            // A null from ReadXml means the text did not decode into ResultItem80. This returns
            // null rather than the empty string used for blank input.
            if (XmlManagedMsg.XMLDecoder.ReadXml(xmlStr, oldResultItem) == null) {
                return null;
            }
            newResultItem.filePath = oldResultItem.filePath;
            newResultItem.fileName = oldResultItem.fileName;
            newResultItem.folderPath = oldResultItem.folderPath;
            newResultItem.appId = oldResultItem.appId;
            newResultItem.appType = oldResultItem.appType;
            newResultItem.commcellNo = oldResultItem.commcellNo;
            newResultItem.clientId = oldResultItem.clientId;
            newResultItem.pushError = oldResultItem.pushError;
            newResultItem.sizeKB = oldResultItem.sizeKB;
            newResultItem.modifiedTime = oldResultItem.modifiedTime;
            newResultItem.jobId = oldResultItem.jobId;
            // A zero ciJobId falls back to contentIndexingJobId. For example, ciJobId 0 with
            // contentIndexingJobId 42 gives 42, while ciJobId 7 gives 7 whatever the other holds.
            if (oldResultItem.ciJobId != 0L)
            {
                newResultItem.ciJobId = oldResultItem.ciJobId;
            }
            else
            {
                newResultItem.ciJobId = oldResultItem.contentIndexingJobId;
            }
            
            newResultItem.backupTime = oldResultItem.backupTime;
            newResultItem.aFileId = oldResultItem.aFileId;
            newResultItem.aFileOffset = oldResultItem.aFileOffset;
            newResultItem.aFileLength = oldResultItem.aFileLength;
            newResultItem.dynTeaser = oldResultItem.dynTeaser;
            newResultItem.rank = oldResultItem.rank;
            newResultItem.viewsourceurl = oldResultItem.viewsourceurl;
            newResultItem.documentId = oldResultItem.documentId;
            newResultItem.MIMEType = oldResultItem.MIMEType;
            newResultItem.rank = oldResultItem.rank;
            newResultItem.ResultItemID = resultItemId;
            // eMail is copied only when the old item has one. Otherwise appSpecific stays the
            // empty object created above.
            if (oldResultItem.appSpecific != null && oldResultItem.appSpecific.eMail != null)
            {
                newResultItem.appSpecific.eMail = oldResultItem.appSpecific.eMail;
            }
            // Each old tag object is appended as the same instance, in input order. With a null or
            // empty tag list, nothing is added to tags.tag.
            if(oldResultItem.tags != null && oldResultItem.tags.Count > 0)
            {
                foreach(DM2ContentIndexingMsg.GTag tag in oldResultItem.tags)
                {
                    newResultItem.tags.tag.Add(tag);
                }
            }
            
            return XmlManagedMsg.XMLEncoder.encode(newResultItem);
        }
 

        /// <summary>
        /// Converts a legal-hold document. The container info becomes containerInfo, and each input
        /// container item becomes one LHContainerItem that bundles the assigned user, the comment
        /// and the result item. The decoded input must carry ContainerInfo and ContainerItems,
        /// since both are read without a null check.
        /// </summary>
        public string Map8oXmlTo9oXml(string xmlStr)
        {
            if (xmlStr == null || xmlStr == "") {
                return "";
            }
            LH80Object = new DM2ContentIndexingMsg.LegalHoldItems();
            LH90Object = new DM2ContentIndexingMsg.LegalHoldItemMetaData();
            // Every occurrence of the text "TagID" anywhere in the string is renamed before
            // decoding. The tag id then deserializes into the TagIDValue member that the tag loop
            // reads. The rename is plain text replacement, so it also changes values that contain
            // those letters.
            xmlStr = xmlStr.Replace("TagID", "TagIDValue");
            if (XmlManagedMsg.XMLDecoder.ReadXml(xmlStr, LH80Object) == null) {
                return null;
            }
            // containerInfo and containerItems must exist before the nested objects below are
            // attached to them.
            LH90Object.containerInfo = new DM2ContentIndexingMsg.Container();
            LH90Object.containerItems = new DM2ContentIndexingMsg.ContainerItemList();

            LH90Object.containerInfo.containerType = (DM2ContentIndexingMsg.DM2EntityType)0;
            LH90Object.containerInfo.containerOwnerType = (DM2ContentIndexingMsg.DM2OwnerType)0;
            LH90Object.containerInfo.ownerInfo = new DM2ContentIndexingMsg.UserInfo();
            LH90Object.containerInfo.legalHold = new DM2ContentIndexingMsg.LegalHold();
            LH90Object.containerItems.contItem = new System.Collections.Generic.List<DM2ContentIndexingMsg.LHContainerItem>();
            // version is fixed at 9 and containerId at 0. The old ContainerID goes into
            // containerGuid instead.
            LH90Object.version = 9;
            LH90Object.containerInfo.containerId = 0;
            LH90Object.containerInfo.containerGuid = LH80Object.ContainerInfo.ContainerID;
            LH90Object.containerInfo.containerName = LH80Object.ContainerInfo.ContainerName;
            // Every output gets the fixed containerType 9501, replacing the 0 set just above.
            // containerOwnerType stays 0.
            LH90Object.containerInfo.containerType = (DM2ContentIndexingMsg.DM2EntityType)9501;
            LH90Object.containerInfo.attribute = LH80Object.ContainerInfo.Attribute;
            LH90Object.containerInfo.containerOwnerType = (DM2ContentIndexingMsg.DM2OwnerType)0;
            // The container owner copied here is reused below as the userInformation of each
            // item's assigned user.
            LH90Object.containerInfo.ownerInfo.userGuid = LH80Object.ContainerInfo.UserGUID;
            LH90Object.containerInfo.ownerInfo.userName = LH80Object.ContainerInfo.userName;

            // One LHItem is appended per input item, even if it has no assigned user, comment or
            // result item. For example, three input items give three contItem entries.
            for (int i = 0; i < LH80Object.ContainerItems.Count; i++)
            {
                // All objects are created fresh per item, so no list or sub-object is shared
                // between output items.
                DM2ContentIndexingMsg.LHContainerItem LHItem = new DM2ContentIndexingMsg.LHContainerItem();
                LHItem.resultItem = new DM2ContentIndexingMsg.GResultItem();
                LHItem.userCommentInformation = new DM2ContentIndexingMsg.UserCommentInfoList();
                LHItem.assignedUserInfo = new DM2ContentIndexingMsg.AssignedUserList();
                LHItem.resultItem.appSpecific = new DM2ContentIndexingMsg.GAppSpecificResult();
                LHItem.resultItem.security = new DM2ContentIndexingMsg.GSecurity();
                LHItem.resultItem.tags = new DM2ContentIndexingMsg.GTags();
                LHItem.resultItem.metaData = new DM2ContentIndexingMsg.GResultItemMetaData();
                LHItem.userCommentInformation.userCommentInfo = new System.Collections.Generic.List<DM2ContentIndexingMsg.UserCommentInfo>();
                LHItem.assignedUserInfo.assignedUser = new System.Collections.Generic.List<DM2ContentIndexingMsg.AssignedUser>();
                DM2ContentIndexingMsg.UserCommentInfo userComment = new DM2ContentIndexingMsg.UserCommentInfo();
                DM2ContentIndexingMsg.AssignedUser assignUser = new DM2ContentIndexingMsg.AssignedUser();
                userComment.userComment = new DM2ContentIndexingMsg.UserComment();
                userComment.userInfo = new DM2ContentIndexingMsg.UserInfo();
                assignUser.userInformation = new DM2ContentIndexingMsg.UserInfo();
                assignUser.ReviewSetTags = new System.Collections.Generic.List<DM2ContentIndexingMsg.Tag>();
                assignUser.CITags = new System.Collections.Generic.List<DM2ContentIndexingMsg.Tag>();
                assignUser.docState = new DM2ContentIndexingMsg.State();
                // The assigned user record names the container owner, while the assigned user's
                // own GUID and name become the comment author further down.
                assignUser.userInformation.userGuid = LH90Object.containerInfo.ownerInfo.userGuid;
                assignUser.userInformation.userName = LH90Object.containerInfo.ownerInfo.userName;
                // Without an AssignedUser, assignedUser stays an empty list and the comment author
                // fields stay unset.
                if (LH80Object.ContainerItems[i].ContainerItem.AssignedUser != null)
                {
                    // The null check on Tags sits in the loop condition. A user whose Tags is null
                    // runs zero iterations and is still added, with empty ReviewSetTags. CITags is
                    // never filled.
                    for (int j = 0; LH80Object.ContainerItems[i].ContainerItem.AssignedUser.Tags != null && j < LH80Object.ContainerItems[i].ContainerItem.AssignedUser.Tags.Count; j++)
                    {
                        DM2ContentIndexingMsg.Tag tag = new DM2ContentIndexingMsg.Tag();
                        tag.attribute = new DM2ContentIndexingMsg.AttributeFlag();
                        tag.id = LH80Object.ContainerItems[i].ContainerItem.AssignedUser.Tags[j].TagIDValue;
                        tag.name = LH80Object.ContainerItems[i].ContainerItem.AssignedUser.Tags[j].TagValue;
                        tag.description = LH80Object.ContainerItems[i].ContainerItem.AssignedUser.Tags[j].Notes;
                        // Every converted tag gets attribute.all set to false, and its name and
                        // description come from TagValue and Notes.
                        tag.attribute.all = false;
                        assignUser.ReviewSetTags.Add(tag);
                    }
                    // The comment author is the assigned user, with or without tags; it stays empty
                    // when there is no assigned user.
                    userComment.userInfo.userGuid = LH80Object.ContainerItems[i].ContainerItem.AssignedUser.AssignedUserGUID;
                    userComment.userInfo.userName = LH80Object.ContainerItems[i].ContainerItem.AssignedUser.AssignedUserName;
                    // The old assignment id, state id and state value carry over unchanged. The
                    // user's notes become the state description, and the state attribute is fixed
                    // at 0.
                    assignUser.assignID = LH80Object.ContainerItems[i].ContainerItem.AssignedUser.AssignID;
                    assignUser.docState.stateID = LH80Object.ContainerItems[i].ContainerItem.AssignedUser.StateID;
                    assignUser.docState.stateValue = LH80Object.ContainerItems[i].ContainerItem.AssignedUser.StateValue;
                    assignUser.docState.stateDescription = LH80Object.ContainerItems[i].ContainerItem.AssignedUser.UserNotes;
                    assignUser.docState.attribute = 0;
                    LHItem.assignedUserInfo.assignedUser.Add(assignUser);
                }
                // A comment entry is added only when UserComments is present. Its modifiedDateTime
                // is set to an empty string rather than a time.
                if (LH80Object.ContainerItems[i].ContainerItem.UserComments != null)
                {
                    userComment.userComment.comments = LH80Object.ContainerItems[i].ContainerItem.UserComments.comments;
                    userComment.userComment.modifiedDateTime = "";
                    LHItem.userCommentInformation.userCommentInfo.Add(userComment);
                }
                // ResultItemID comes from ResultSetId and is set even when resultItem is absent,
                // so such an item carries only its id.
                LHItem.resultItem.ResultItemID = LH80Object.ContainerItems[i].ContainerItem.ResultSetId;
                if (LH80Object.ContainerItems[i].ContainerItem.resultItem != null)
                {
                    LHItem.resultItem.filePath = LH80Object.ContainerItems[i].ContainerItem.resultItem.filePath;
                    LHItem.resultItem.fileName = LH80Object.ContainerItems[i].ContainerItem.resultItem.fileName;
                    LHItem.resultItem.folderPath = LH80Object.ContainerItems[i].ContainerItem.resultItem.folderPath;
                    LHItem.resultItem.appId = LH80Object.ContainerItems[i].ContainerItem.resultItem.appId;
                    LHItem.resultItem.appType = LH80Object.ContainerItems[i].ContainerItem.resultItem.appType;
                    LHItem.resultItem.commcellNo = LH80Object.ContainerItems[i].ContainerItem.resultItem.commcellNo;
                    LHItem.resultItem.clientId = LH80Object.ContainerItems[i].ContainerItem.resultItem.clientId;
                    LHItem.resultItem.pushError = LH80Object.ContainerItems[i].ContainerItem.resultItem.pushError;
                    LHItem.resultItem.sizeKB = LH80Object.ContainerItems[i].ContainerItem.resultItem.sizeKB;
                    LHItem.resultItem.modifiedTime = LH80Object.ContainerItems[i].ContainerItem.resultItem.modifiedTime;
                    LHItem.resultItem.jobId = LH80Object.ContainerItems[i].ContainerItem.resultItem.jobId;
                    // This uses the same fallback as the single-item mapping: a zero ciJobId is
                    // replaced by contentIndexingJobId.
                    if (LH80Object.ContainerItems[i].ContainerItem.resultItem.ciJobId != 0L)
                    {
                        LHItem.resultItem.ciJobId = LH80Object.ContainerItems[i].ContainerItem.resultItem.ciJobId;
                    }
                    else
                    {
                        LHItem.resultItem.ciJobId = LH80Object.ContainerItems[i].ContainerItem.resultItem.contentIndexingJobId;
                    }
                    LHItem.resultItem.backupTime = LH80Object.ContainerItems[i].ContainerItem.resultItem.backupTime;
                    LHItem.resultItem.aFileId = LH80Object.ContainerItems[i].ContainerItem.resultItem.aFileId;
                    LHItem.resultItem.aFileOffset = LH80Object.ContainerItems[i].ContainerItem.resultItem.aFileOffset;
                    LHItem.resultItem.aFileLength = LH80Object.ContainerItems[i].ContainerItem.resultItem.aFileLength;
                    LHItem.resultItem.dynTeaser = LH80Object.ContainerItems[i].ContainerItem.resultItem.dynTeaser;
                    LHItem.resultItem.rank = LH80Object.ContainerItems[i].ContainerItem.resultItem.rank;
                    LHItem.resultItem.viewsourceurl = LH80Object.ContainerItems[i].ContainerItem.resultItem.viewsourceurl;
                    LHItem.resultItem.documentId = LH80Object.ContainerItems[i].ContainerItem.resultItem.documentId;
                    LHItem.resultItem.MIMEType = LH80Object.ContainerItems[i].ContainerItem.resultItem.MIMEType;
                    LHItem.resultItem.rank = LH80Object.ContainerItems[i].ContainerItem.resultItem.rank;

                    // eMail is copied only when present. Otherwise the item's appSpecific stays
                    // the empty object created for it.
                    if (LH80Object.ContainerItems[i].ContainerItem.resultItem.appSpecific != null && LH80Object.ContainerItems[i].ContainerItem.resultItem.appSpecific.eMail != null)
                    {
                        LHItem.resultItem.appSpecific.eMail = LH80Object.ContainerItems[i].ContainerItem.resultItem.appSpecific.eMail;
                    }
                }
                LH90Object.containerItems.contItem.Add(LHItem);
            }
            // The whole container, with all converted items, is serialized in one call.
            return XmlManagedMsg.XMLEncoder.encode(LH90Object);
        }


        /// <summary>
        /// These hold the last decoded input and built output of each mapping method. Each call
        /// replaces them, so concurrent calls on one instance would overwrite each other's objects.
        /// </summary>
        private DM2ContentIndexingMsg.LegalHoldItems LH80Object;
        private DM2ContentIndexingMsg.LegalHoldItemMetaData LH90Object;
        private DM2ContentIndexingMsg.ResultItem80 oldResultItem;
        private DM2ContentIndexingMsg.GResultItem newResultItem;

    }
}
