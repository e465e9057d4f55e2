/*
 * Reads and writes DM2Container rows and checks a user's rights on containers through the helpers
 * of csBase. Lookups build parameterized SqlCommands and read only the first cell of the first
 * row. When nothing comes back they return 0, an empty string or false. The XML request methods
 * pass their object unchanged to a named stored procedure through executeXMLOnSP. Access checks
 * first map an access type to a security procedure and its output parameter, then run that
 * procedure. Most query methods catch exceptions, log them and return their default value instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Xml.Serialization;

using DM2ContentIndexingMsg;
using DM2WebLib;
using DM2WebLib.Utils;
using ErrorMessageFramework;

namespace DM2WebDB.DorneNia
{
    /// <summary>
    /// Has no instance fields of its own. Each method builds its command and hands it to a csBase
    /// helper (doSelectCommand, doSafeSelect, doCommand or executeXMLOnSP), so calls do not depend
    /// on each other's order.
    /// </summary>
    internal sealed class csContainer : csBase
    {
        internal csContainer()
        { }

        #region Container Queries

        /// <summary>
        /// The request object goes unchanged to DM2GetContainerList. Its shape and the shape of the
        /// result are defined by executeXMLOnSP and that procedure.
        /// </summary>
        internal Object GetContainerList(Object containerReq)
        {
            return executeXMLOnSP(containerReq, "DM2GetContainerList");
        }

        /// <summary>
        /// Returns the ContainerId stored for containerGuid, or 0 when no such row can be read
        /// back. If the GUID already existed, the batch inserts nothing and the id of the existing
        /// row is returned. A repeated call with the same GUID therefore gives the same id rather
        /// than a second container. The duplicate-name check always looks at type 9501, whatever
        /// containerType is passed. The inserted row stores the passed containerType and an
        /// origCommCellId of 0.
        /// </summary>
        internal int addMigratedContainer(string containerGuid, string containerName, int userId, int attribute, int containerType, string comment)
        {
            int containerID = 0;
            // The GUID check makes a repeat migration a no-op. When a type-9501 container with the
            // same name already belongs to this user, the new name gets a suffix of the count plus
            // one, raised until that name is free. For example, two existing "Set" rows give
            // "Set_3". Bit 8 is always OR-ed into the attribute.
            string sql = string.Join(" " + Environment.NewLine,
                                    "IF NOT EXISTS (SELECT TOP 1 ContainerId FROM DM2Container WHERE containerGUID = @containerGuid)",
                                    "BEGIN",
                                    "IF NOT EXISTS (SELECT TOP 1 ContainerId FROM DM2Container WHERE containerName = @containerName AND containerType = 9501 AND userId = @userId)",
                                    "BEGIN",
                                    "INSERT INTO DM2Container(containerGuid, containerName, containerType, userId, attribute, comment, origCommCellId)",
                                    "VALUES (@containerGuid, @containerName, @containerType, @userId, (@attribute| 8), @comment, 0)",
                                    "END",
                                    "ELSE",
                                    "BEGIN",
                                    "DECLARE @cnt INTEGER",
                                    "SELECT @cnt = COUNT(*) FROM DM2Container WHERE containerName = @containerName AND containerType = 9501 AND userId = @userId",
                                    "SET @cnt = @cnt + 1",
                                    "WHILE EXISTS (SELECT TOP 1 ContainerId FROM DM2Container WHERE containerName = (@containerName + '_' + CAST(@cnt AS VARCHAR(5))) AND containerType = 9501 AND userId = @userId) SET @cnt = @cnt + 1",
                                    "INSERT INTO DM2Container(containerGuid, containerName, containerType, userId, attribute, comment, origCommCellId)",
                                    "VALUES (@containerGuid, (@containerName + '_' + CAST(@cnt AS VARCHAR(5))), @containerType, @userId, (@attribute| 8), @comment, 0)",
                                    "END",
                                    "END");
            SqlCommand cmd = new SqlCommand(sql);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@containerGuid", containerGuid);
            cmd.Parameters.AddWithValue("@containerName", containerName);
            cmd.Parameters.AddWithValue("@userId", userId);
            cmd.Parameters.AddWithValue("@attribute", attribute);
            cmd.Parameters.AddWithValue("@containerType", containerType);
            cmd.Parameters.AddWithValue("@comment", comment);
            // The batch is sent through doSelectCommand and its result is discarded. The new id is
            // not returned by the batch, so it is read in a second query.
            doSelectCommand(cmd);

            // This second query runs after the insert and finds the row by GUID alone. It
            // therefore works both when this call inserted the row and when a previous migration
            // did.
            sql = "SELECT TOP 1 ContainerId FROM DM2Container WITH (NOLOCK) WHERE containerGUID = @containerGUID";
            SqlCommand cmd1 = new SqlCommand(sql);
            cmd1.Parameters.AddWithValue("@containerGUID", containerGuid);
            DataTable dt = doSelectCommand(cmd1);
            if (dt != null && dt.Rows.Count > 0)
            {
                // A row whose ContainerId is NULL leaves containerID at 0. This is the same value
                // the caller gets when the GUID is not found.
                if (!(dt.Rows[0][0] == DBNull.Value))
                {
                    containerID = Convert.ToInt32(dt.Rows[0][0]);
                }
            }

            return containerID;
        }

        /// <summary>
        /// Resolves a container's GUID from its name, type and owning user's GUID by joining
        /// DM2Container to UMUsers. A null, empty or whitespace userGuid leaves sql empty, so no
        /// query runs and string.Empty is returned.
        /// </summary>
        internal string getContainerGuid(string containerName, int containerType, string userGuid)
        {
            string containerGUID = string.Empty;
            string sql = string.Empty;
            if (!string.IsNullOrWhiteSpace(userGuid))
            {
                // TOP 1 has no ORDER BY, so when several containers match, the query returns one
                // of them without a defined order.
                sql = "SELECT TOP 1 ContainerGuid FROM DM2Container C JOIN UMUsers U on c.userid = U.id WHERE containerName = @containerName AND containerType = @containerType AND U.UserGUID = @UserGUID";
            }
            if (sql != string.Empty)
            {
                SqlCommand cmd = new SqlCommand(sql);
                cmd.Parameters.AddWithValue("@containerName", containerName);
                cmd.Parameters.AddWithValue("@containerType", containerType);
                cmd.Parameters.AddWithValue("@UserGUID", userGuid);
                DataTable dt = doSelectCommand(cmd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (!(dt.Rows[0][0] == DBNull.Value))
                    {
                        containerGUID = Convert.ToString(dt.Rows[0][0]);
                    }
                }
            }

            return containerGUID;
        }
        /// <summary>
        /// Looks up a container by name and type for one user. It returns true only when a
        /// ContainerId greater than 0 is found, and hands that id back through containerID. A
        /// positive userId takes precedence: userGuid is used only when userId is 0 or negative.
        /// For example, userId 0 with a non-blank userGuid takes the UMUsers join. userId 0 with a
        /// blank userGuid runs no query, logs at level 1 and returns false.
        /// </summary>
        internal bool isContainerExists(string containerName, int containerType, int userId, out int containerID, string userGuid = "")
        {
            string sql = string.Empty;
            containerID = 0;
            // The command is created without text. The name and type parameters are added first,
            // and the text and the user parameter are filled in by whichever branch applies.
            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@containerName", containerName);
            cmd.Parameters.AddWithValue("@containerType", containerType);
            if (userId > 0)
            {
                sql = "SELECT TOP 1 ContainerId FROM DM2Container WHERE containerName = @containerName AND containerType = @containerType AND userId = @userId";
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@userId", userId);
            }
            else if (!string.IsNullOrWhiteSpace(userGuid))
            {
                sql = "SELECT TOP 1 ContainerId FROM DM2Container C JOIN UMUsers U on c.userid = U.id WHERE containerName = @containerName AND containerType = @containerType AND U.UserGUID = @UserGUID";
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@UserGUID", userGuid);
            }
            // An empty sql means neither user identifier was usable. In that case the command,
            // which has parameters but no text, is never executed.
            if (sql != string.Empty)
            {
                DataTable dt = doSelectCommand(cmd);
                containerID = 0;
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (!(dt.Rows[0][0] == DBNull.Value))
                    {
                        containerID = Convert.ToInt32(dt.Rows[0][0]);
                    }
                }
            }
            else
            {
                EvDebugDM2Wrapper logger = LogUtil.getLogger();
                logger.DebugLvl("csContainer::isContainerExists()", 1, "At-least either userguid or userId is not supplied.");
            }
            // A found row with ContainerId 0 or NULL is reported the same as no row.
            return containerID > 0;
        }

        /// <summary>
        /// Returns GUID, type and owner GUID for every container whose type is in setTypes, across
        /// all users. The integers are turned into a comma-separated IN list; for example, [3, 7]
        /// gives "ContainerType in (3,7)". setTypes must hold at least one value, because an empty
        /// list produces "in ()".
        /// </summary>
        internal DataTable GetUserSetInfo(List<int> setTypes)
        {
            string setTypesStr = "";
            string[] setTypesArr = new string[setTypes.Count];
            int tempId = 0;
            for (int counter = 0; counter < setTypes.Count; counter++)
            {
                tempId = setTypes[counter];
                setTypesArr[counter] = tempId.ToString();
            }
            setTypesStr = String.Join(",", setTypesArr);
            string sql = string.Format(@"SELECT ContainerGuid, ContainerType, U.UserGuid FROM DM2Container C JOIN UMUsers U ON C.userId = U.id
                WHERE ContainerType in ({0})", setTypesStr);
            return doSafeSelect(sql);
        }

        /// <summary>
        /// Gets a count from the scalar function dbo.DM2GetContainerCount for the given entity type
        /// and user GUID. The result is 0 when the function returns NULL, when no row comes back,
        /// or when the call throws. A throw is logged through LogCommandError together with the SQL
        /// text.
        /// </summary>
        internal int GetContainerCount(int entityType, string userGuid)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("csContainer::GetContainerCount", 5, "Received params: entityType[{1}], userGuid[{0}]", entityType, userGuid);
            int containerCount = 0;

            DataTable dt = new DataTable();
            string sql = string.Empty;
            try
            {
                sql = "SELECT dbo.DM2GetContainerCount(@entityType, @userGuid) AS ContainerCount";
                SqlCommand cmd = new SqlCommand(sql);
                cmd.Parameters.AddWithValue("@entityType", entityType);
                cmd.Parameters.AddWithValue("@userGuid", userGuid);
                dt = doSelectCommand(cmd);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0 && dt.Columns.Count > 0)
                {
                    if (!(dt.Rows[0][0] == DBNull.Value))
                    {
                        containerCount = Convert.ToInt32(dt.Rows[0][0]);
                    }
                }

                logger.DebugLvl("csContainer::GetContainerCount", 4, "No rows obtained for DM2GetContainerCount call.");
            }
            catch (Exception e)
            {
                LogCommandError(sql, e, logger, "csContainer::GetContainerCount");
            }

            return containerCount;
        }

        #endregion

        #region Container Operations

        /// <summary>
        /// Creation requests go unchanged to DM2PerformContainerOperation through executeXMLOnSP.
        /// </summary>
        internal Object CreateContainers(Object containerCreateReq)
        {
            return executeXMLOnSP(containerCreateReq, "DM2PerformContainerOperation");
        }

        /// <summary>
        /// Deletion uses its own procedure, DM2PerformContainerDelete, not the one used for
        /// creation.
        /// </summary>
        internal Object DeleteContainers(Object containerDeleteReq)
        {
            return executeXMLOnSP(containerDeleteReq, "DM2PerformContainerDelete");
        }

        internal bool CheckContainerAcces(string userGuid, int containerId, int entityType, dmContainer.Container_Access accessType)
        {
            string sp_procName = null;
            string procParamName = null;
            if (dmContainer.Container_Access.EDIT == accessType)
            {
                sp_procName = "sec_canEditDM2EntityType";
                procParamName = "@o_canEditEntityType";
            }
            else if (dmContainer.Container_Access.DELETE == accessType)
            {
                sp_procName = "sec_canDeleteDM2EntityType";
                procParamName = "@o_canDeleteEntityType";
            }
            else if (dmContainer.Container_Access.EXECUTE == accessType)
            {
                sp_procName = "sec_canExecuteDM2EntityType";
                procParamName = "@o_canExecuteEntityType";
            }
            else if (dmContainer.Container_Access.MANAGE == accessType)
            {
                sp_procName = "sec_canManageDM2EntityType";
                procParamName = "@o_canManageEntityType";
            }
            else if (dmContainer.Container_Access.RESTORE == accessType)
            {
                sp_procName = "sec_canRestoreDM2EntityType";
                procParamName = "@o_canRestoreEntityType";
            }
            else if (dmContainer.Container_Access.VIEW == accessType)
            {
                sp_procName = "sec_canViewDM2EntityType";
                procParamName = "@o_canViewEntityType";
            }
            else
            {
                EvDebugHelper.getLogger().DebugLvl("csContainer:CheckContainerAccess", 1, "Container access is empty");
                return false;
            }
            return ExecuteContainerAccess(userGuid, containerId, entityType, sp_procName, procParamName);
        }

        /// <summary>
        /// Runs one security procedure and grants access only when its output parameter comes back
        /// as exactly 1. An empty or null userGuid returns false without a call. So does a
        /// procedure name that GetSPToExecute cannot resolve into sqlCmd. Here the revision
        /// argument is getRevision().
        /// </summary>
        private bool ExecuteContainerAccess(string userGuid, int containerId, int entityType, string sp_procName, string procParamName)
        {
            EvDebugDM2Wrapper logger = EvDebugHelper.getLogger();
            logger.DebugLvl("csContainer::findContainerOperation", 5,
                "Receiced parameters userguid = {0}, containerid = {1},  entityType = {2}, storeprocName = {3}, sp_procName = {4} ",
                userGuid, containerId, entityType, sp_procName, procParamName);

            int result = 0;
            if (!string.IsNullOrEmpty(userGuid))
            {
                string sqlCmd = "";
                if (!GetSPToExecute(sp_procName, getRevision(), ref sqlCmd))
                    return false;
                try
                {
                    SqlCommand cmd = new SqlCommand(sqlCmd);
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The commcell and user id inputs are passed as 0. The user is identified to
                    // the procedure only through @i_userGuid.
                    cmd.Parameters.AddWithValue("@i_commcellId", 0);
                    cmd.Parameters.AddWithValue("@i_userId", 0);
                    cmd.Parameters.AddWithValue("@i_entityType", entityType);
                    cmd.Parameters.AddWithValue("@i_entityId", containerId);
                    cmd.Parameters.AddWithValue("@i_userGuid", userGuid);
                    // The output parameter is sent in as InputOutput with 0. If the procedure does
                    // not set it, the check reads 0 and denies.
                    SqlParameter param = new SqlParameter(procParamName, SqlDbType.Int);
                    param.Value = 0;
                    param.Direction = ParameterDirection.InputOutput;
                    cmd.Parameters.Add(param);
                    doCommand(cmd);
                    // If the procedure leaves the parameter NULL, DBNull.ToString() gives "" and
                    // int.Parse throws. The catch below logs this, result stays 0 and the method
                    // returns false.
                    result = int.Parse(param.Value.ToString());
                }
                catch (Exception e)
                {
                    EvDebugHelper.getLogger().DebugLvl("csContainer::findContainerOperation", 1, "Error executing : [{0}]", sqlCmd);
                    EvDebugHelper.getLogger().logException("csContainer::findContainerOperation", e);
                }
            }

            return result == 1;
        }
        /// <summary>
        /// Reads a user's capability value as a long from the first cell returned by
        /// GetUserCapabilities. The result is 0 for an empty or null userGUID, for no rows, for a
        /// NULL cell, or after a logged exception.
        /// </summary>
        internal long GetContainerCapability(string userGUID)
        {
            long capability = 0;

            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("csContainer::GetContainerCapability", 5, "Received params: userGUID [{0}]", userGUID);

            if (string.IsNullOrEmpty(userGUID))
                return 0;

            DataTable dt = new DataTable();
            string sql = string.Empty;
            try
            {
                SqlCommand cmd = new SqlCommand("GetUserCapabilities");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_userGuid", userGUID);
                dt = doSelectCommand(cmd);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0 && dt.Columns.Count > 0)
                {
                    if (!(dt.Rows[0][0] == DBNull.Value))
                    {
                        capability = Convert.ToInt64(dt.Rows[0][0]);
                    }
                }

                logger.DebugLvl("csContainer::GetContainerCapability", 5, "Returned value :[{0}] for userGUID : [{1}].", capability, userGUID);
            }
            catch (Exception e)
            {
                LogCommandError(sql, e, logger, "csContainer::GetContainerCapability");
            }

            return capability;
        }
        /// <summary>
        /// Passes the request unchanged to the sec_ procedure that lists users and groups sharing
        /// an entity. setSharedUserAndGroupsOnEntity below sends its request to the matching update
        /// procedure.
        /// </summary>
        internal Object getSharedUserAndGroupsOnEntity(Object req)
        {
            return executeXMLOnSP(req, "sec_getDM2UserAndGroupListSharingCap");
        }

        internal Object setSharedUserAndGroupsOnEntity(Object req)
        {
            return executeXMLOnSP(req, "sec_updateDM2CapabilitesAndAssociations");
        }

        /// <summary>
        /// The compliance-user and end-user variants differ only in the procedure they call. Both
        /// pass the request unchanged.
        /// </summary>
        internal Object getUserAndUserGroupsForSharingForCompUser(Object req)
        {
            return executeXMLOnSP(req, "sec_getComplianceUsersAndGroupsList");
        }

        internal Object getUserAndUserGroupsForSharingForEndUser(Object req)
        {
            return executeXMLOnSP(req, "sec_getEndUsersAndGroupsList");
        }

        /// <summary>
        /// Returns the name of the container with this GUID. It returns string.Empty for an empty
        /// or null GUID, for no match, for a NULL name, or after a logged exception.
        /// </summary>
        internal string GetContainerName(string containerGuid)
        {
            string containerName = string.Empty;

            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("csContainer::GetContainerName", 5, "Received params: containerGuid [{0}]", containerGuid);

            if (string.IsNullOrEmpty(containerGuid))
                return string.Empty;

            DataTable dt = new DataTable();
            string sql = string.Empty;
            try
            {
                // The query has no TOP 1. If several rows share the GUID, only the first row
                // returned is read.
                sql = "SELECT containerName FROM DM2Container where containerGuid = @containerGuid";
                SqlCommand cmd = new SqlCommand(sql);
                cmd.Parameters.AddWithValue("@containerGuid", containerGuid);
                dt = doSelectCommand(cmd);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0 && dt.Columns.Count > 0)
                {
                    if (!(dt.Rows[0][0] == DBNull.Value))
                    {
                        containerName = dt.Rows[0][0].ToString();
                    }
                }

                logger.DebugLvl("csContainer::GetContainerName", 4, "Returned value :[{0}] for ContainerGuid : [{1}].", containerName, containerGuid);
            }
            catch (Exception e)
            {
                LogCommandError(sql, e, logger, "csContainer::GetContainerName");
            }

            return containerName;
        }

        #endregion
        /// <summary>
        /// This API will get all the default containers of given type in the system
        /// </summary>
        /// <param name="containerType">ContainerType for which we have to find all the preexisting default containers</param>
        /// <returns>List of containerNames or empty list</returns>
        internal List<string> GetAllDefaultSets(DM2EntityType containerType)
        {
            // The result list is returned even on failure. It is empty both for an unsupported
            // containerType and when the query throws.
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            DataTable dtContainerNames = new DataTable();
            List<string> containerNames = new List<string>();
            try
            {
                //Create and initialize the variables
                string DefaultRootContainerName = null;
                string sql = String.Empty;

                //Decide what default root container we have to search for based on containerType
                if (containerType == DM2EntityType.DM2ContainerReviewSet)
                    DefaultRootContainerName = "My ReviewSet";
                else if (containerType == DM2EntityType.DM2ContainerQuerySet)
                    DefaultRootContainerName = "My QuerySet";
                else if (containerType == DM2EntityType.DM2ContainerExportSet)
                    DefaultRootContainerName = "My ExportSet";
                else
                {
                    // Only the review, query and export set types have a default root name. Any
                    // other type logs at level 1 and returns the empty list without querying.
                    logger.DebugLvl("csContainer::GetAllDefaultSets", 1, " Not a valid contaienrType [{0}]", containerType.ToString());
                    return containerNames;
                }

                sql = string.Empty;
                //Get all the containers of this type which carry the default root container name
                sql = string.Format(@"SELECT distinct {1} FROM DM2Container	WITH (NOLOCK)
	                        WHERE {2} = '{4}' AND {3} = {0} AND LEN(ISNULL({1},'')) > 0 ",
                                                   (int)containerType,
                                                   dmContainer.Columns.containerGuid.ToString(),
                                                   dmContainer.Columns.ContainerName.ToString(),
                                                   dmContainer.Columns.containerType.ToString(),
                                                   DefaultRootContainerName);
                // The formatted query selects the distinct containerGuid column ({1}), not the
                // name. The filters are ContainerName equal to the default root name and
                // containerType equal to the enum's integer value. For example,
                // DM2ContainerQuerySet returns the GUID of every "My QuerySet" row of that type
                // for all users. Rows with a NULL or empty GUID are excluded by the LEN(ISNULL)
                // test.
                dtContainerNames = doSafeSelect(sql);

                if (dtContainerNames != null && dtContainerNames.Rows != null && dtContainerNames.Rows.Count > 0)
                {
                    foreach (DataRow row in dtContainerNames.Rows)
                    {
                        // row[0] is the containerGuid column, so the list holds GUIDs.
                        containerNames.Add(row[0].ToString());
                    }
                }

                logger.DebugLvl("csContainer::GetAllDefaultSets", 1, " Total rows returned [{0}] for containerType [{1}]", containerNames.Count, containerType.ToString());
            }
            //Log any exceptions
            catch (Exception e)
            {
                logger.logException("csContainer::GetAllDefaultSets", e);
            }

            return containerNames;
        }
        /// <summary>
        /// This operation will retrieve all list of container guids of given type
        /// </summary>
        internal List<string> GetAllContainerGuid(DM2EntityType containerType)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            DataTable dtContainerParentIds = new DataTable();
            List<string> containerGuidList = new List<string>();
            try
            {               
                string sql = string.Empty;
                // Selects the distinct, non-empty GUIDs of every container of this type,
                // regardless of name or owner. An exception is logged and leaves the list empty.
                sql = string.Format(@"SELECT distinct {1} FROM DM2Container	WITH (NOLOCK)
	                        WHERE {2} = {0} AND LEN(ISNULL({1},'')) > 0 ",
                                                   (int)containerType,
                                                   dmContainer.Columns.containerGuid.ToString(),
                                                   dmContainer.Columns.containerType.ToString());
                dtContainerParentIds = doSafeSelect(sql);
               
                if (dtContainerParentIds != null && dtContainerParentIds.Rows != null && dtContainerParentIds.Rows.Count > 0)
                {
                    foreach (DataRow row in dtContainerParentIds.Rows)
                    {
                        containerGuidList.Add(row[0].ToString());
                    }
                }

                logger.DebugLvl("csContainer::GetAllDefaultSets", 1, " Total rows returned [{0}] for containerType [{1}]", containerGuidList.Count, containerType.ToString());
            }
            //Log any exceptions
            catch (Exception e)
            {
                logger.logException("csContainer::GetAllDefaultSets", e);
            }
            return containerGuidList;
        }
    } //class csContainer
} //namespace DM2WebDB.DorneNia
