/*
 * Wraps a single tag record, kept as named column values through the dbBase indexer, and routes
 * tag work to two helpers: DorneNia.csTagging for tag lookup, save, modify, licence checks and job
 * submission, and SQL2005.sqlTagging for tagging result items in the database. The add and remove
 * methods first apply the tag list to either the selected items under a data file path or all
 * items of a container. They pass that list as a TagList XML string built by getTagXML, and only
 * after success do they optionally run the CI server sync. That sync collects pending items into a
 * result set and submits them batch by batch. When a cloud id is given it also schedules a job,
 * and it finishes by updating two flags keyed by the result set and the job id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using DM2WebLib.Utils;
using DM2WebLib;
using DM2ContentIndexingDataContract;
using DM2ContentIndexingMsg;
using TMMsgMsg;

namespace DM2WebDB
{
    /// <summary>
    /// Data object for a tag. It delegates tag lookup, save and modify to DorneNia.csTagging, and
    /// tag and untag work on result items to SQL2005.sqlTagging.
    /// </summary>
    public class dmTagging : dbBase, dmInterface.IdmTagging
    {
        public enum IsTaggingLicenseValid_Columns
        {
            retVal = 0
        };

        /// <summary>
        /// The names double as the column keys used with the indexer, and the copy constructor
        /// copies exactly these six names, so a name added here is copied too.
        /// </summary>
        public enum Columns
        {
            TagID,
            name,
            description,
            attribute,
            id,
            containerGuid
        };

        public enum Columns_GetItemsToSyncWithCIServer
        {
            ErrorCode,
            ResultSetID,
            aFileId,
            aFileOffset,
            CommcellNumber,
            documentID,
            UserID,
            TagID,
            TagOperation
        };

        public enum Columns_SyncItemTagsWithCIServerBulk
        {
            ErrorCode,
            UniqueID
        };

        /// <summary>
        /// Defaults give each new tag a fresh GUID, an empty name and description, and attribute 0;
        /// id and containerGuid are left unset.
        /// </summary>
        public dmTagging()
        {
            this[Columns.TagID.ToString()] = Guid.NewGuid();
            this[Columns.name.ToString()] = string.Empty;
            this[Columns.description.ToString()] = string.Empty;
            this[Columns.attribute.ToString()] = 0;
        }

        /// <summary>
        /// Starts from the defaults, then overwrites each Columns entry that is non-null in v, so a
        /// source without a TagID keeps the freshly generated GUID.
        /// </summary>
        public dmTagging(dbBase v)
            : this()
        {
            Array a = Enum.GetNames(typeof(Columns));
            foreach (string col in a)
            {
                if (v[col] != null)
                    this[col] = v[col];
            }
        }

        public static dmInterface.IdmTagging instance()
        {
            return new dmTagging();
        }

        public static dmInterface.IdmTagging instance(dbBase v)
        {
            return new dmTagging(v);
        }

        public DataTable getTagInfo(string TagGUID, int attribute, EDMEnabledDisabledTag isEnabled)
        {
            return new DorneNia.csTagging(this).GetTagInfo(TagGUID, attribute, isEnabled);
        }

        public DataTable getTagInfo(string getTagsReqXML)
        {
            return new DorneNia.csTagging(this).GetTagInfo(getTagsReqXML);
        }

        /// <summary>
        /// A null request returns null without creating a helper; unlike the string overloads, this
        /// helper is built without this object's columns.
        /// </summary>
        public object getTagInfo(object getTagsReq, bool isMsgObject)
        {
            object res = null;
            if (getTagsReq != null)
            {
                DorneNia.csTagging getTagsInfo = new DorneNia.csTagging();
                res = getTagsInfo.GetTagInfo(getTagsReq, isMsgObject);
            }
            return res;
        }
        /// <summary>
        /// Same path as the two-argument overload with isMsgObject false, so a null request also
        /// yields null.
        /// </summary>
        public object getTagInfo(object getTagsReqXML)
        {
            return getTagInfo(getTagsReqXML, false);
        }

        /// <summary>
        /// Serialises the request to XML, hands it to csTagging.SaveTag and parses the XML reply;
        /// an exception in either stage is logged and swallowed, which leaves the result null.
        /// </summary>
        public TagOperationResp SaveTag(TagOperationReq tagOperationRequest)
        {
            string FUNC = "dmTagging:SaveTag";
            string strResponse = string.Empty;
            TagOperationResp response = null;
            try
            {
                String tagOperation = XMLHelper.encode(tagOperationRequest);
                strResponse = new DM2WebDB.DorneNia.csTagging(this).SaveTag(tagOperation);
            }
            catch (Exception ex)
            {
                LogUtil.getLogger().logException(FUNC, ex);
            }
            // An empty reply, including one left empty by a failure above, skips parsing and
            // returns null.
            if (!string.IsNullOrEmpty(strResponse))
            {
                try
                {
                    Object readXml = null;
                    // A reply containing CVGui is read as a CVGui contract; only a GenericResp is
                    // turned into a TagOperationResp carrying that single error, and any other
                    // parsed type leaves the result null.
                    if (strResponse.Contains("CVGui"))
                    {
                        readXml = XMLHelper.ReadXml(strResponse, null, "CVGuiDataContract", "IMWSDataContract");
                        if (readXml is CVGuiDataContract.GenericResp)
                        {
                            DM2ContentIndexingMsg.Error error = ErrorUtil.GetDM2ErrorObject((CVGuiDataContract.GenericResp)readXml);
                            response = new TagOperationResp();
                            response.errList = new List<DM2ContentIndexingMsg.Error>();
                            response.errList.Add(error);
                            LogUtil.getLogger().DebugLvl(FUNC, 1, "The Error Message from the CS Stored Proc:[{0}] and Error Code:[{1}]", ((CVGuiDataContract.GenericResp)readXml).errorMessage, ((CVGuiDataContract.GenericResp)readXml).errorCode);
                        }
                    }
                    else
                    {
                        // Any other reply must deserialise to TagOperationResp; a different type
                        // makes the cast throw, and the catch below logs it before null is
                        // returned.
                        response = (TagOperationResp)XMLHelper.ReadXml(strResponse, null, "DM2ContentIndexingDataContract", "IMWSDataContract");
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.getLogger().logException(FUNC, ex);
                }
            }

            return response;
        }

        /// <summary>
        /// Tagging and syncing are independent here. A null or empty tagGUIDList skips the database
        /// step but still runs the sync when syncWithCI is true, while a failed database step
        /// returns false before any sync.
        /// </summary>
        public bool AddTagsOnSelectedItems(string containerID, string userID, string dataFilePath, System.Collections.ArrayList tagGUIDList, 
            bool syncWithCI, int cloudId, bool forceSync)
        {   
            EvDebugDM2Wrapper LogMgr = LogUtil.getLogger();

            if ( tagGUIDList != null && tagGUIDList.Count > 0 )
            {
                bool bVal = false;
                // Passes isSelectAll false together with dataFilePath; the all-items variants pass
                // true and an empty path instead.
                bVal = new DM2WebDB.SQL2005.sqlTagging(this).TagOperations(containerID, userID, false, dataFilePath, EDMTagOperation.ADD, getTagXML(tagGUIDList));
                if ( bVal == false )
                {
                    LogMgr.Error("dmTagging::AddTagsOnSelectedItems", "Failed to Add Tags on selected Items.");
                    return false;
                }
            }

            // When syncing, the sync result becomes the method result, so a successful tag step
            // can still report false.
            if ( syncWithCI == true )
                return SyncItemTagsOnSelectedItems(containerID, userID, dataFilePath, forceSync, cloudId);
            return true;
        }

        /// <summary>
        /// JobId is forwarded to the sync. There it becomes the id written into both sync flags,
        /// unless a positive cloudId schedules a job whose id replaces it.
        /// </summary>
        public bool AddTagsOnAllItems(string containerID, string userID, System.Collections.ArrayList tagGUIDList,
            bool syncWithCI, int cloudId, bool forceSync, int JobId)
        {
            EvDebugDM2Wrapper LogMgr = LogUtil.getLogger();

            if (tagGUIDList != null && tagGUIDList.Count > 0)
            {
                bool bVal = false;
                bVal = new DM2WebDB.SQL2005.sqlTagging(this).TagOperations( containerID, userID, true, "", EDMTagOperation.ADD, getTagXML(tagGUIDList));
                if (bVal == false)
                {
                    LogMgr.Error("dmTagging::AddTagsOnAllItems", "Failed to Add Tags on All Items.");
                    return false;
                }
            }

            if (syncWithCI == true)
                return SyncItemTagsOnAllItems(containerID, userID, forceSync, cloudId, JobId);
            return true;
        }

        /// <summary>
        /// Passes JobId 0, so with cloudId 0 the sync flags are updated with id 0.
        /// </summary>
        public bool AddTagsOnAllItems(string containerID, string userID, System.Collections.ArrayList tagGUIDList,
          bool syncWithCI, int cloudId, bool forceSync)
        {
            return AddTagsOnAllItems(containerID, userID, tagGUIDList, syncWithCI, cloudId, forceSync, 0);
        }


        /// <summary>
        /// Mirror of AddTagsOnSelectedItems using EDMTagOperation.REMOVE, with the same empty-list
        /// and sync rules.
        /// </summary>
        public bool RemoveTagsOnSelectedItems(string containerID, string userID, string dataFilePath, System.Collections.ArrayList tagGUIDList, 
            bool syncWithCI, int cloudId, bool forceSync)
        {
            EvDebugDM2Wrapper LogMgr = LogUtil.getLogger();

            if (tagGUIDList != null && tagGUIDList.Count > 0)
            {
                bool bVal = false;
                bVal = new DM2WebDB.SQL2005.sqlTagging(this).TagOperations(containerID, userID, false, dataFilePath, EDMTagOperation.REMOVE, getTagXML(tagGUIDList));
                if (bVal == false)
                {
                    LogMgr.Error("dmTagging::RemoveTagsOnSelectedItems", "Failed to Remove Tags on Selected Items.");
                    return false;
                }
            }

            if (syncWithCI == true)
                return SyncItemTagsOnSelectedItems(containerID, userID, dataFilePath, forceSync, cloudId);
            return true;
        }

        /// <summary>
        /// Mirror of AddTagsOnAllItems using REMOVE: the operation covers all items of the
        /// container with an empty path, and JobId is forwarded to the sync.
        /// </summary>
        public bool RemoveTagsOnAllItems( string containerID, string userID, System.Collections.ArrayList tagGUIDList,
            bool syncWithCI, int cloudId, bool forceSync, int JobId)
        {
            EvDebugDM2Wrapper LogMgr = LogUtil.getLogger();

            if (tagGUIDList != null && tagGUIDList.Count > 0)
            {
                bool bVal = false;
                bVal = new DM2WebDB.SQL2005.sqlTagging(this).TagOperations(containerID, userID, true, "", EDMTagOperation.REMOVE, getTagXML(tagGUIDList));
                if (bVal == false)
                {
                    LogMgr.Error("dmTagging::RemoveTagsOnAllItems", "Failed to Remove Tags on All Items.");
                    return false;
                }
            }

            if (syncWithCI == true)
                return SyncItemTagsOnAllItems(containerID, userID, forceSync, cloudId, JobId);
            return true;
        }

        public bool RemoveTagsOnAllItems(string containerID, string userID, System.Collections.ArrayList tagGUIDList,
            bool syncWithCI, int cloudId, bool forceSync)
        {
            return RemoveTagsOnAllItems(containerID, userID, tagGUIDList, syncWithCI, cloudId, forceSync, 0);
        }

        public enum Columns_UpdateSyncWithCIServerFlag
        {
            ErrorCode
        };

        /// <summary>
        /// Runs the sync on a copy built by the copy constructor, which carries only the Columns
        /// values of this object.
        /// </summary>
        public bool SyncItemTagsOnSelectedItems( string containerID, string userID, string dataFilePath, bool forceSync, int cloudId)
        {
            return new dmTagging(this).SyncItemTagsWithCIServer(containerID, userID, false, dataFilePath, forceSync, cloudId);
        }

        public bool SyncItemTagsOnAllItems( string containerID, string userID, bool forceSync, int cloudId, int JobId)
        {
            return new dmTagging(this).SyncItemTagsWithCIServer(containerID, userID, true, "", forceSync, cloudId, JobId);
        }

        /// <summary>
        /// The sync runs in three stages. A bulk call collects pending tag changes and returns
        /// their result set id by reference, then a loop submits them batch by batch, and finally,
        /// if anything was submitted, the submit and synced flags are updated. Each failing step
        /// logs and returns false at once and leaves earlier stages in place.
        /// </summary>
        internal bool SyncItemTagsWithCIServer(string ContainerId, string UserGUID, bool isSelectAll, string dataFilePath, 
            bool forceSync, int cloudId, int a_jobId)
        {
            string FUNC = "dmTagging:SyncItemTagsWithCIServer";

            EvDebugDM2Wrapper LogMgr = LogUtil.getLogger();

            bool bVal = false;

            string resultSetID = "";
            // resultSetID is filled here and is the only link between this call, the batch fetches
            // and UpdateSubmitToSyncFlag.
            bVal = new DM2WebDB.SQL2005.sqlTagging(this).SyncItemTagsWithCIServerBulk( ContainerId, UserGUID, isSelectAll, dataFilePath, forceSync, ref resultSetID);
            if (bVal == false)
            {
                LogMgr.Error(FUNC, "Failed to Sync Item Tags with CI Server.");
                return false;
            }
            // Both ids are passed by ref to every submission. Each batch therefore receives the
            // values left by the previous one, and the last values are the ones used after the
            // loop.
            DataTable itemsToBeSyncedWithCIServer = new DataTable();
            int submitToSyncComplianceID = 0;
            int submitToSyncSearchId = 0;

            do
            {
                // The table is reused, so it is cleared before each fetch to keep rows of the
                // previous batch out of the next submission.
                itemsToBeSyncedWithCIServer.Clear();
                bVal = new DM2WebDB.SQL2005.sqlTagging(this).GetItemsToSyncWithCIServer(resultSetID, ref itemsToBeSyncedWithCIServer);
                if (bVal == false)
                {
                    LogMgr.Error(FUNC, "Failed to Sync Item Tags with CI Server.");
                    return false;
                }

                // The loop ends only here, on an empty batch, or through one of the error returns.
                if (itemsToBeSyncedWithCIServer.Rows.Count == 0)
                {
                    
                    break;
                }

                bVal = new DM2WebDB.DorneNia.csTagging(this).SubmitTaggingJobOptions( 
                                                        ref submitToSyncComplianceID, 
                                                        itemsToBeSyncedWithCIServer,
                                                        ref submitToSyncSearchId,
                                                        UserGUID,
                                                        cloudId
                                                        );
                if (bVal == false)
                {
                    LogMgr.Error(FUNC, "Failed to Sync Item Tags with CI Server.");
                    return false;
                }

                // A successful submit must leave a non-zero compliance id, and zero is treated as
                // failure.
                if (submitToSyncComplianceID == 0)
                {
                    LogMgr.Error(FUNC, "Failed to Sync Item Tags with CI Server. ComplianceID [{0}], SearchId[{1}]", submitToSyncComplianceID,submitToSyncSearchId);
                    return false;
                }
            } while (true);

            // Reaching here with id 0 means the first fetch was already empty, because any later
            // pass with id 0 would have returned false above. Nothing was submitted, so both flags
            // are left alone and the call succeeds.
            if (submitToSyncComplianceID == 0)
            {
                LogMgr.DebugLvl(FUNC, 5, "No pending tags to be Synced with CI Server.");
                return true;
            }

            if (submitToSyncComplianceID > 0)
            {
                // Without a cloud id the caller's job id is used as is: AddTagsOnAllItems with
                // JobId 42 and cloudId 0, for example, updates both flags with 42.
                int comID = a_jobId;
                // With a cloud id, a compliance job that selects only the tag step is submitted
                // for the compliance and search ids from the loop, and the job id it returns
                // replaces comID.
                if ( cloudId > 0 )
                {
                    string desc = "Tagging from Web";
                    ComplianceDirector objRestoreOption = new ComplianceDirector();
                    objRestoreOption.description = desc;
                    objRestoreOption.complianceId = (uint)submitToSyncComplianceID;
                    objRestoreOption.userId = UserGUID;
                    objRestoreOption.cloudId = (uint)cloudId;
                    objRestoreOption.compliancePolicyName = String.Empty;
                    ComplianceSelection objSelection = new ComplianceSelection();
                    objSelection.tag = true;
                    objRestoreOption.complianceSteps = objSelection;
                    objRestoreOption.searchId = (uint)submitToSyncSearchId;
                    ComplianceOptions objOptions = new ComplianceOptions();
                    objOptions.searchId = (uint)submitToSyncSearchId;
                    objRestoreOption.options = objOptions;
                    objRestoreOption.startJob = 1;

                    ComplianceDirectorResp objResponse = null;
                    bVal = new DorneNia.csSchedule(this).SubmitRestoreToScheduler(null, objRestoreOption, null, null, out objResponse, TaskOperationType.INTERNAL_TASK, SubTaskType.TASK_SUBTASK, "", false, UserGUID, false);
                    if ( bVal == false )
                    {
                        LogMgr.Error(FUNC, "Failed to Sync Item Tags with CI Server.");
                        return false;
                    }
                    comID = (Int32)objResponse.jobId;
                }
                // The flags are written in order: first the result set is tied to comID, then the
                // synced flag is updated by comID alone. A failure in the second step leaves the
                // first in place.
                bVal = new SQL2005.sqlTagging(this).UpdateSubmitToSyncFlag(resultSetID, comID);
                if (bVal == false)
                {
                    LogMgr.Error(FUNC, "Failed to update Submit to Sync Flag in DM2.");
                    return false;
                }

                bVal = new SQL2005.sqlTagging(this).UpdateSyncWithCIServerFlag(comID);
                if (bVal == false)
                {
                    LogMgr.Error(FUNC, "Failed to update Synced Flag in DM2.");
                    return false;
                }
            }

            return true;
        }
        
        internal bool SyncItemTagsWithCIServer(string ContainerId, string UserGUID, bool isSelectAll, string dataFilePath, 
            bool forceSync, int cloudId)
        {
            return SyncItemTagsWithCIServer(ContainerId, UserGUID, isSelectAll, dataFilePath, forceSync, cloudId, 0);
        }

        /// <summary>
        /// Builds the tag list XML passed to sqlTagging. Empty strings are skipped, so the values
        /// a, an empty string and b give a TagList element holding two TagInfo elements with
        /// TagGUID a and b, and a null list gives an empty TagList. Each element must be non-null
        /// because ToString is called on it, and each value goes through Utilities.FormatXMLString
        /// before entering the attribute.
        /// </summary>
        internal string getTagXML(System.Collections.ArrayList tagGUIDList)
        {
            string retVal = "<TagList>";
            if (tagGUIDList != null)
            {
                for (int i = 0; i < tagGUIDList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(tagGUIDList[i].ToString()))
                    {
                        retVal += "<TagInfo TagGUID=\"" + Utilities.FormatXMLString(tagGUIDList[i].ToString()) + "\" />";
                    }
                }
            }
            retVal += "</TagList>";

            return retVal;
        }

        /// <summary>
        /// Uses a helper built from this object's columns, unlike ModifyTag and
        /// getBlacklistedTagIDList, whose helpers are created without it.
        /// </summary>
        public bool IsTaggingLicenseValid()
        {
            DM2WebDB.DorneNia.csTagging objTagging = new DM2WebDB.DorneNia.csTagging(this);
            return objTagging.IsTaggingLicenseValid();
            
        }

        public object ModifyTag(object tagOperation)
        {
            return new DM2WebDB.DorneNia.csTagging().ModifyTag(tagOperation);
        }

        public List<string> getBlacklistedTagIDList()
        {
            return new DM2WebDB.DorneNia.csTagging().GetBlacklistedTagList();
        }
        /// <summary>
        /// Same result as instance(): a new tag holding the default values.
        /// </summary>
        public static DM2WebDB.dmInterface.IdmTagging getInstance()
        {
            return new dmTagging();
        }
    }
}
