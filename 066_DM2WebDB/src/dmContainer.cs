/*
 * Holds one container's column values in the inherited dbBase indexer and passes most container
 * operations to a csContainer or sqlContainer, creating a new one for each call. The constructors
 * set a new GUID id and the current time, then can copy column values from another dbBase.
 * createMySets turns the user names from a session into numeric ids. For each positive id it makes
 * sure three default sets exist: review, query and export. Missing sets are created as migrated
 * containers. updateMySetInfo then reads the existing query and export sets and links legacy
 * queries and downloads to them, so it only acts on sets already in the database. The request
 * methods return null or false for a null request without touching the database.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using DM2WebLib;
using DM2WebDB.SQL2005;
using DM2WebDB.DorneNia;
using DM2WebDB.dmInterface;
using DM2ContentIndexingDataContract;
using DM2ContentIndexingMsg;
using System.Collections.Generic;
using DM2WebLib.Utils;
using DM2WebLib.Security;


namespace DM2WebDB
{
    public class dmContainer : dbBase, IdmContainer
    {
        /// <summary>
        /// The member names are used as indexer keys and as DataRow column names in
        /// SelectContainersToMoveToCS, so renaming a member changes which column is read. The
        /// trailing comments give each stored type.
        /// </summary>
        public enum Columns
        {
            ContainerID,      //string
            ContainerName,      //string
            UserGUID,       //char(36)
            CreateTime,         //datetime
            Attribute,         //int
            Comment,            //char(256)
            OrigContainerID,
            containerGuid,  //string
            containerType,   //int
        };
        /// <summary>
        /// Used only to read the owner's UserName column from the rows that
        /// SelectContainersToMoveToCS gets back.
        /// </summary>
        public enum Columns_User
        {
            UserName
        };
        public enum Columns_Statistics
        {
            ContainerID,    //string
            AppType,      //int
            TotalCount,         //int
            TotalSizeKB,        //int
            DiskSpaceUsedKB,    //int
        };
        /// <summary>
        /// Passed unchanged to csContainer.CheckContainerAcces as the kind of access being checked.
        /// </summary>
        public enum Container_Access
        {
            VIEW,
            EDIT,
            DELETE,
            EXECUTE,
            MANAGE,
            RESTORE,
            NONE,
        }

        /// <summary>
        /// Every new instance gets a fresh GUID string as ContainerID and local time as CreateTime.
        /// Comment and OrigContainerID are set to null explicitly.
        /// </summary>
        public dmContainer()
        {
            this[dmContainer.Columns.ContainerID.ToString()] = Guid.NewGuid().ToString();
            this[dmContainer.Columns.CreateTime.ToString()] = DateTime.Now;
            this[dmContainer.Columns.Comment.ToString()] = null;      //Can be null
            this[dmContainer.Columns.OrigContainerID.ToString()] = null; //Can be null
        }

        /// <summary>
        /// Runs the default constructor first, then copies every value that v holds under a Columns
        /// name, skipping null ones. A null in v keeps the default. Example: if v has a
        /// ContainerName but a null ContainerID, the copy keeps its own new GUID.
        /// </summary>
        public dmContainer(dbBase v)
            : this()
        {
            string[] enumList = Enum.GetNames(typeof(dmContainer.Columns));
            foreach (string v1 in enumList)
            {
                if (v[v1] != null) this[v1] = v[v1];
            }
        }

        /// <summary>
        /// Passes entityType and userGuid as given and returns the count from csContainer.
        /// </summary>
        public int GetContainerCount(int entityType, string userGuid)
        {
            csContainer v = new csContainer();
            return v.GetContainerCount(entityType, userGuid);
        }

        /// <summary>
        /// Add migrated container
        /// </summary>
        /// <param name="containerGuid"></param>
        /// <param name="containerName"></param>
        /// <param name="userId"></param>
        /// <param name="attribute"></param>
        /// <param name="comment"></param>
        /// <param name="containerType"></param>
        /// <returns></returns>
        public int addMigratedContainer(string containerGuid, string containerName, int userId, int attribute, string comment, DM2EntityType containerType)
        {
            // The entity type is cast to its int value, and comment moves to the last argument to
            // fit csContainer's order. createMySets treats a negative result as a failed creation.
            csContainer v = new csContainer();
            return v.addMigratedContainer(containerGuid, containerName, userId, attribute, (int)(containerType), comment);
        }

        /// <summary>
        /// Returns Failed if any single set could not be created, but every remaining set and user
        /// is still tried. Returns Success when the id lookup gives no rows.
        /// </summary>
        public ProcessExitCode createMySets()
        {
            ProcessExitCode procExitCode = ProcessExitCode.Success;
            try
            {
                //Get all existing users
                //From given users list get all userIds
                dmUserSession loUserSession = new dmUserSession(this);
                EvDebugDM2Wrapper debugMsg = LogUtil.getLogger();
                // The user names come from a session built on this instance. They are resolved to
                // numeric ids in one query below.
                List<string> loUsers = loUserSession.GetUsers();
                int userId = 0;
                int containerID = 0;
                Object lVal = null;

                //Since a large number of CVUser IDs can be returned, this was also giving an error as recursion was too deep in arrange enter, doing single datatable access in the loop
                dmSecurity loSecurity = new dmSecurity();
                DataTable loUserIDs = loSecurity.GetUserIdForUsers(loUsers, null);

                // No point if we cannot get the users from the DB.
                if (loUserIDs == null || loUserIDs.Rows.Count == 0)
                {
                    // This early return skips the completion log at the end and reports Success,
                    // not Failed.
                    return ProcessExitCode.Success;
                }

                //For existing Ids create Review Set Container, Query Set Container and Download Set Container
                foreach (DataRow loRow in loUserIDs.Rows)
                {
                    lVal = loRow["Id"];

                    // Both null and DBNull end up as an empty string, which TryParse rejects. That
                    // leaves userId at 0, so the row is skipped. Example: Id 42 gives three sets
                    // for user 42; an Id of "abc" or 0 gives none.
                    string id = (lVal != null ? lVal.ToString() : "");
                    userId = 0;
                    int.TryParse(id, out userId);

                    // Only positive ids get default sets.
                    if (userId > 0)
                    {
                        // Each set is handled on its own. A negative id logs the problem and marks
                        // Failed, but the next set or user is still tried. A set that
                        // isContainerExists already finds is not created again.
                        containerID = createMySet("My ReviewSet", "Default Review Set (System Created)", DM2EntityType.DM2ContainerReviewSet, userId);
                        if (containerID < 0)
                        {
                            procExitCode = ProcessExitCode.Failed;
                            debugMsg.DebugLvl("dmContainer:createMySets()", 1, "Unable to create My ReviewSet container for userId: [{0}]", userId);
                        }
                        containerID = createMySet("My QuerySet", "Default Query Set (System Created)", DM2EntityType.DM2ContainerQuerySet, userId);
                        if (containerID < 0)
                        {
                            procExitCode = ProcessExitCode.Failed;
                            debugMsg.DebugLvl("dmContainer:createMySets()", 1, "Unable to create My QuerySet container for userId: [{0}]", userId);
                        }

                        containerID = createMySet("My ExportSet", "Default Export Set (System Created)", DM2EntityType.DM2ContainerExportSet, userId);
                        if (containerID < 0)
                        {
                            procExitCode = ProcessExitCode.Failed;
                            debugMsg.DebugLvl("dmContainer:createMySets()", 1, "Unable to create My ExportSet container for userId: [{0}]", userId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop at once. Sets created before it stay in place, and
                // the result is Failed.
                procExitCode = ProcessExitCode.Failed;
                LogUtil.getLogger().logException("dmContainer:createMySets()", ex);
            }
            // Runs after success or an exception, but not after the early return for no user ids.
            LogUtil.getLogger().DebugLvl("dmContainer:createMySets()", 2, "Completed procedure for creating default Review Set, Query Set and Download Set for existing Web UI users in the system.");
            return procExitCode;
        }

        /// <summary>
        /// Get review set, query set, export set info
        /// setTypes list takes in account of type of entity ENTITY_TYPE_REVIEWSET/ENTITY_TYPE_REVIEWQUERYSET/ENTITY_TYPE_EXPORTSET
        /// </summary>
        /// <param name="setTypes"></param>
        /// <returns>Datatable with container info</returns>
        /// 
        public DataTable GetUserSetInfo(List<int> setTypes)
        {
            csContainer csContainerDBOps = new csContainer();
            return csContainerDBOps.GetUserSetInfo(setTypes);
        }

        /// <summary>
        /// Reads the export and query set rows and sends each one to the matching relink call by
        /// its ContainerType. Returns Success when there are no rows. Any exception stops the loop
        /// and returns Failed.
        /// </summary>
        public ProcessExitCode updateMySetInfo()
        {
            ProcessExitCode procExitCode = ProcessExitCode.Success;
            try
            {
                //Get review set info
                List<int> setTypes = new List<int>();
                // Review sets are left out because only queries and downloads are relinked here.
                setTypes.Add((int)DM2EntityType.DM2ContainerExportSet);
                setTypes.Add((int)DM2EntityType.DM2ContainerQuerySet);
                DataTable setInfo = GetUserSetInfo(setTypes);
                // One helper of each kind is reused for all rows.
                dmDownload loDataDownload = new dmDownload();
                dmQuery loDataQuery = new dmQuery();
                if (setInfo != null && setInfo.Rows.Count > 0)
                {
                    string containerGuid = string.Empty;
                    string userGuid = string.Empty;
                    int containerType = 0;
                    foreach (DataRow row in setInfo.Rows)
                    {
                        containerGuid = row["ContainerGuid"].ToString();
                        userGuid = row["UserGuid"].ToString();
                        // Convert.ToInt32 throws on a DBNull ContainerType, and the catch below
                        // turns that into Failed.
                        containerType = Convert.ToInt32(row["ContainerType"]);
                        // Rows of any other type are skipped.
                        if (containerType == (int)DM2EntityType.DM2ContainerQuerySet)
                        {
                            loDataQuery.UpdateSetForUserQueries(containerGuid, userGuid);
                        }
                        else if (containerType == (int)DM2EntityType.DM2ContainerExportSet)
                        {
                            loDataDownload.UpdateSetForUserDownloads(containerGuid, userGuid);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                procExitCode = ProcessExitCode.Failed;
                LogUtil.getLogger().logException("dmContainer.updateMySetInfo", ex);
            }
            // Logged on every path, including after an exception.
            LogUtil.getLogger().DebugLvl("dmContainer.updateMySetInfo", 2, "Completed procedure for relating entries of legacy queries and downloads in database to default Query Set and Download Set appropriately.");
            return procExitCode;
        }

        /// <summary>
        /// Get container guid using container name and user guid
        /// </summary>
        /// <param name="containerName"></param>
        /// <param name="containerType"></param>
        /// <param name="userGuid"></param>
        /// <returns></returns>
        public string getContainerGuid(string containerName, int containerType, string userGuid)
        {
            csContainer loContainersDBOps = new csContainer();
            return loContainersDBOps.getContainerGuid(containerName, containerType, userGuid);
        }

        /// <summary>
        /// The optional userGuid defaults to an empty string and is passed on together with userId.
        /// containerID gets whatever value csContainer sets.
        /// </summary>
        public bool isContainerExists(string containerName, int containerType, int userId, out int containerID, string userGuid = "")
        {
            csContainer loContainersDBOps = new csContainer();
            return loContainersDBOps.isContainerExists(containerName, containerType, userId, out containerID, userGuid);
        }

        /// <summary>
        /// Returns the id of an existing set with this name, type and user. If there is none, it
        /// returns the id from addMigratedContainer for a new GUID with attribute 0. Example: the
        /// first run for user 7 creates My ReviewSet; a second run finds it and returns its id
        /// without inserting.
        /// </summary>
        private int createMySet(string setName, string comment, DM2EntityType setType, int userId)
        {
            csContainer loContainer = new csContainer();

            int containerID = 0;

            if (!loContainer.isContainerExists(setName, (int)setType, userId, out containerID))
            {
                containerID = addMigratedContainer(Guid.NewGuid().ToString(), setName, userId, 0, comment, setType);
            }

            return containerID;
        }

        /// <summary>
        /// Uses a sqlContainer built on this instance, where most methods here use a plain
        /// csContainer.
        /// </summary>
        public bool MarkContainerAsMovedToCS(string containerGuid)
        {
            sqlContainer v = new sqlContainer(this);
            return v.MarkContainerAsMovedToCS(containerGuid);
        }

        public string GetContainerName(string containerGuid)
        {
            csContainer loContainersDBOps = new csContainer();
            return loContainersDBOps.GetContainerName(containerGuid);
        }

        /// <summary>
        /// Turns each row into a Container marked as a review set, whatever the row holds. A null
        /// table or one with no rows gives an empty list, never null.
        /// </summary>
        public List<Container> SelectContainersToMoveToCS(bool fetchAll)
        {
            List<Container> containers = new List<Container>();
            sqlContainer v = new sqlContainer(this);
            DataTable dt = v.SelectContainersToMoveToCS(fetchAll);
            Container loContainer = null;

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    loContainer = new Container();
                    // The ContainerID column becomes containerGuid.
                    loContainer.containerGuid = Convert.ToString(row[dmContainer.Columns.ContainerID.ToString()]);
                    loContainer.containerName = Convert.ToString(row[dmContainer.Columns.ContainerName.ToString()]);
                    loContainer.containerType = DM2EntityType.DM2ContainerReviewSet;
                    loContainer.ownerInfo = new UserInfo();
                    loContainer.ownerInfo.userGuid = Convert.ToString(row[dmContainer.Columns.UserGUID.ToString()]);
                    // A DBNull UserName becomes an empty string. Attribute is converted directly,
                    // so a DBNull there throws.
                    loContainer.ownerInfo.userName = row[dmContainer.Columns_User.UserName.ToString()] != DBNull.Value ? Convert.ToString(row[dmContainer.Columns_User.UserName.ToString()]) : string.Empty;
                    loContainer.attribute = Convert.ToInt32(row[dmContainer.Columns.Attribute.ToString()]);
                    // Writes one debug entry at level 5 for each container added.
                    LogUtil.getLogger().DebugLvl("dmContainer.SelectContainersToMoveToCS", 5, "Container [{0}] for user guid [{1}] and user name [{2}] added to list of reviewsets to be processed.", loContainer.containerName, loContainer.ownerInfo.userGuid, string.IsNullOrEmpty(loContainer.ownerInfo.userName) ? string.Empty : loContainer.ownerInfo.userName);
                    containers.Add(loContainer);
                }
            }
            return containers;
        }

        public List<string> GetAllDefaultSets(DM2EntityType containerType)
        {
            return (new csContainer()).GetAllDefaultSets(containerType);
        }

        public List<string> GetAllContainerGuid(DM2EntityType containerType)
        {
            return (new csContainer()).GetAllContainerGuid(containerType);
        }

        /// <summary>
        /// A null request returns null and creates no csContainer. Both the request and the result
        /// stay untyped objects.
        /// </summary>
        public object GetContainerList(object containerReq)
        {
            object containerList = null;
            if (containerReq != null)
            {
                csContainer v = new csContainer();
                containerList = v.GetContainerList(containerReq);
            }
            return containerList;
        }
        /// <summary>
        /// Same null guard as GetContainerList: a null request gives a null response.
        /// </summary>
        public object CreateContainerReq(object createContainerReq)
        {
            object response = null;

            if (createContainerReq != null)
            {
                csContainer v = new csContainer();
                response = v.CreateContainers(createContainerReq);
            }
            return response;
        }
        /// <summary>
        /// A null request gives a null response; otherwise the result comes from
        /// csContainer.DeleteContainers.
        /// </summary>
        public object DeleteContainerReq(object deleteContainerReq)
        {
            object response = null;

            if (deleteContainerReq != null)
            {
                csContainer v = new csContainer();
                response = v.DeleteContainers(deleteContainerReq);
            }
            return response;
        }

        /// <summary>
        /// Returns false without a lookup when userGuid is null or empty or entityType is zero or
        /// less. containerId is not checked here.
        /// </summary>
        public bool checkContainerAcces(string userGuid, int containerId, int entityType, Container_Access accessType)
        {
            if (!String.IsNullOrEmpty(userGuid) && entityType > 0)
            {
                csContainer loContainer = new csContainer();
                return loContainer.CheckContainerAcces(userGuid, containerId, entityType, accessType);
            }
            return false;
        }
        /// <summary>
        /// A null or empty GUID gives a capability of 0 without a lookup.
        /// </summary>
        public long GetContainerCapability(string userGUID)
        {
            if (!String.IsNullOrEmpty(userGUID))
            {
                csContainer loContainer = new csContainer();
                return loContainer.GetContainerCapability(userGUID);
            }
            return 0;
        }
        public object getSharedUserAndGroupsOnEntity(object req)
        {
            if (req != null)
            {
                csContainer containerOps = new csContainer();
                return containerOps.getSharedUserAndGroupsOnEntity(req);
            }

            // A null request returns the boxed value false, not null, so a caller gets a bool here
            // instead of the csContainer result type.
            return false;
            
        }
        public object setSharedUserAndGroupsOnEntity(object req)
        {
            if (req != null)
            {
                csContainer containerOps = new csContainer();
                return containerOps.setSharedUserAndGroupsOnEntity(req);
            }

            // Like the get method: a null request returns boxed false.
            return false;
        }
        /// <summary>
        /// Chooses the compliance-user or the end-user lookup by mode. Any other mode, or a null
        /// request, returns boxed false.
        /// </summary>
        public object getUserAndUserGroupsForSharing(object req, SiteMode mode)
        {
            if (req != null)
            {
                csContainer containerOps = new csContainer();

                if (mode == SiteMode.DM2_MODE_COMPUSER)
                {
                    return containerOps.getUserAndUserGroupsForSharingForCompUser(req);
                }
                else if (mode == SiteMode.DM2_MODE_ENDUSER)
                {
                    return containerOps.getUserAndUserGroupsForSharingForEndUser(req);
                }
            }
            return false;
        }
    }
}
