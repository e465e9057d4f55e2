/*
 * Wraps SQL Server stored procedures for bulk tag changes on container items and for moving those
 * items through a sync with a CI server. Each method does the same things in order. It normalizes
 * or validates its inputs and logs the parameters. It then builds a stored-procedure SqlCommand
 * and runs it through the inherited doCommand or doSelectCommand. Any exception, a missing result,
 * or a negative ErrorCode in the first result row becomes a false return instead of an exception.
 * The uniqueID that SyncItemTagsWithCIServerBulk writes back is the key that
 * GetItemsToSyncWithCIServer and UpdateSubmitToSyncFlag require to be non-empty; the job ID used
 * by the two flag updates must be non-zero.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;


using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// Has no fields of its own. Column values are held through the indexer inherited from sqlBase,
    /// and commands run through its doCommand and doSelectCommand helpers.
    /// </summary>
    internal sealed class sqlTagging : sqlBase  //Used for all Tagging related operations
    {
        #region "New"

        internal sqlTagging()
        {

        }

        /// <summary>
        /// Copies column values from another dbBase object. Only names listed in the
        /// dmTagging.Columns enum are looked at, and only non-null values are copied. A column that
        /// is null in DBObj keeps whatever value this new object already holds.
        /// </summary>
        internal sqlTagging(dbBase DBObj) : this()
        {
            foreach (string cName in Enum.GetNames(typeof(dmTagging.Columns)))
            {
                if (DBObj[cName] != null)
                    this[cName] = DBObj[cName];
            }
        }
        #endregion


        #region "function to execute tag operation"

        /// <summary>
        /// Runs a bulk add or remove of tags in one stored-procedure call and returns true when the
        /// call completes without an exception. No result rows are read, so any error the procedure
        /// reports without raising an exception still gives true. With isSelectAll set, the file
        /// path is ignored; otherwise the items are named by a file that must exist.
        /// </summary>
        internal bool TagOperations(string containerID, string userID, bool isSelectAll, string dataFilePath, EDMTagOperation operation, string TagXML)
        {
            EvDebugDM2Wrapper cLogger = LogUtil.getLogger();

            // A null path becomes empty so the empty-string test below and the path parameter both
            // work on a real string.
            if (dataFilePath == null)
                dataFilePath = "";

            // Without select-all, the data file is the only source of items. An empty path or a
            // file missing on the machine running this code stops the call before any database
            // work.
            if (!isSelectAll)
            {
                if (dataFilePath == string.Empty)
                {
                    cLogger.DebugLvl("sqlTagging::TagOperations", DM2LogLevel.Degugging, "Filepath is incorrect.");
                    cLogger.DebugLvl("sqlTagging::TagOperations", DM2LogLevel.Degugging, "Received Parameters: containerID[{0}], userID[{1}], isSelectAll[{2}] dataFilePath[{3}], operation[{4}, TagXML[{5}]", containerID, userID, isSelectAll.ToString(), dataFilePath.ToString(), (operation == EDMTagOperation.ADD) ? "Add" : "Remove", TagXML.ToString());
                    return false;
                }

                FileInfo tempFile = new FileInfo(dataFilePath);
                if (!tempFile.Exists)
                {
                    cLogger.DebugLvl("sqlTagging::TagOperations", DM2LogLevel.Degugging, "File does not exist.");
                    cLogger.DebugLvl("sqlTagging::TagOperations", DM2LogLevel.Degugging, "Received Parameters: containerID[{0}], userID[{1}], isSelectAll[{2}] dataFilePath[{3}], operation[{4}, TagXML[{5}]", containerID, userID, isSelectAll.ToString(), dataFilePath.ToString(), (operation == EDMTagOperation.ADD) ? "Add" : "Remove", TagXML.ToString());
                    return false;
                }
            }
            else
            {
                // Select-all discards whatever path was passed, so the procedure always receives
                // an empty path in that mode.
                dataFilePath = "";
            }

            // Null IDs are sent as empty strings so every parameter carries a value rather than a
            // C# null.
            if (containerID == null)
                containerID = "";
            if (userID == null)
                userID = "";

            // The operation is logged as "Add" only for EDMTagOperation.ADD; every other value is
            // logged as "Remove".
            cLogger.DebugLvl("sqlTagging::TagOperations", DM2LogLevel.Degugging, "Received Parameters: containerID[{0}], userID[{1}], isSelectAll[{2}] dataFilePath[{3}], operation[{4}, TagXML[{5}]", containerID, userID, isSelectAll.ToString(), dataFilePath.ToString(), (operation == EDMTagOperation.ADD) ? "Add" : "Remove", TagXML.ToString());

            try
            {
                SqlCommand com = new SqlCommand("sp_dm2_ContainerItemTagsBulk");

                com.CommandType = CommandType.StoredProcedure;
                com.Parameters.AddWithValue("@i_ContainerID", containerID);
                com.Parameters.AddWithValue("@i_UserID", userID);
                // The flag is sent as an int, 1 for select-all and 0 otherwise.
                com.Parameters.AddWithValue("@i_SelALLFlag", (isSelectAll) ? 1 : 0);
                com.Parameters.AddWithValue("@i_DataFilePath", dataFilePath);
                // The enum is sent as its integer value, so the numbering of EDMTagOperation must
                // match what the procedure expects.
                com.Parameters.AddWithValue("@i_Operation", (int)operation);
                com.Parameters.AddWithValue("@i_TagGUIDList", TagXML);


                // The outcome is not inspected; reaching the next line counts as success.
                doCommand(com, null);
            }
            catch (Exception ex)
            {
                // Every failure is logged with the exception type and message, its stack trace at
                // debug level, and one level of inner exception. The caller only receives false
                // and never sees the exception.
                cLogger.Error("sqlTagging::TagOperations", "Failed to execute the command [sp_dm2_ContainerItemTagsBulk].");

                cLogger.Error("sqlTagging::TagOperations", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                cLogger.DebugLvl("sqlTagging::TagOperations", DM2LogLevel.Debug, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    cLogger.Error("sqlTagging::TagOperations", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    cLogger.DebugLvl("sqlTagging::TagOperations", DM2LogLevel.Debug, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts a bulk sync of item tags and reports the procedure's tracking ID through
        /// uniqueID. It uses the same path rules as TagOperations, but bad input is logged at Error
        /// level. Success needs at least one result row whose ErrorCode is zero or positive. If the
        /// call fails before a row is read, uniqueID keeps the caller's value.
        /// </summary>
        internal bool SyncItemTagsWithCIServerBulk(string ContainerId, string UserGUID, bool isSelectAll, string dataFilePath, bool forceSync, ref string uniqueID)
        {
            EvDebugDM2Wrapper cLogger = LogUtil.getLogger();

            if (dataFilePath == null)
                dataFilePath = "";

            if (!isSelectAll)
            {
                if (dataFilePath == string.Empty)
                {
                    cLogger.Error("sqlTagging::SyncItemTagsWithCIServerBulk", "Filepath is incorrect.");
                    cLogger.DebugLvl("sqlTagging::SyncItemTagsWithCIServerBulk", DM2LogLevel.Degugging, "Received Parameters: containerID[{0}], userID[{1}], isSelectAll[{2}] dataFilePath[{3}], forceSync[{4}]", ContainerId, UserGUID, isSelectAll.ToString(), dataFilePath.ToString(), forceSync.ToString());
                    return false;
                }

                FileInfo tempFile = new FileInfo(dataFilePath);
                if (!tempFile.Exists)
                {
                    cLogger.Error("sqlTagging::SyncItemTagsWithCIServerBulk", "File does not exist.");
                    cLogger.DebugLvl("sqlTagging::SyncItemTagsWithCIServerBulk", DM2LogLevel.Degugging, "Received Parameters: containerID[{0}], userID[{1}], isSelectAll[{2}] dataFilePath[{3}], forceSync[{4}]", ContainerId, UserGUID, isSelectAll.ToString(), dataFilePath.ToString(), forceSync.ToString());
                    return false;
                }
            }
            else
            {
                dataFilePath = "";
            }

            if (ContainerId == null)
                ContainerId = "";
            if (UserGUID == null)
                UserGUID = "";

            cLogger.DebugLvl("sqlTagging::SyncItemTagsWithCIServerBulk", DM2LogLevel.Degugging, "Received Parameters: containerID[{0}], userID[{1}], isSelectAll[{2}] dataFilePath[{3}], forceSync[{4}]", ContainerId, UserGUID, isSelectAll.ToString(), dataFilePath.ToString(), forceSync.ToString());

            try
            {
                SqlCommand com = new SqlCommand("sp_dm2_SyncItemTagsWithCIServerBulk");

                com.CommandType = CommandType.StoredProcedure;
                com.Parameters.AddWithValue("@i_ContainerID", ContainerId);
                com.Parameters.AddWithValue("@i_UserID", UserGUID);
                com.Parameters.AddWithValue("@i_SelALLFlag", (isSelectAll) ? 1 : 0);
                com.Parameters.AddWithValue("@i_DataFilePath", dataFilePath);
                // forceSync is sent as 1 or 0, like the select-all flag.
                com.Parameters.AddWithValue("@i_ForceSync", (forceSync) ? 1 : 0);

                // Unlike TagOperations, this call reads a result table, because the procedure's
                // status and ID come back as row data.
                DataTable dt = doSelectCommand(com);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    // Only the first row is read. An ErrorCode that Convert.ToInt32 cannot
                    // convert, such as DBNull, throws and ends in the catch block below.
                    int errorCode = Convert.ToInt32(dt.Rows[0][dmTagging.Columns_SyncItemTagsWithCIServerBulk.ErrorCode.ToString()]);
                    // uniqueID is assigned before the error check, so the caller's variable is
                    // overwritten even when the ErrorCode is negative. A DBNull ID converts to an
                    // empty string.
                    uniqueID = Convert.ToString(dt.Rows[0][dmTagging.Columns_SyncItemTagsWithCIServerBulk.UniqueID.ToString()]);
                    // Only negative codes mean failure: -1 returns false, while 0 or 5 returns
                    // true.
                    if (errorCode < 0)
                    {
                        cLogger.Error("sqlTagging::SyncItemTagsWithCIServerBulk", "Failed to execute the command [sp_dm2_SyncItemTagsWithCIServerBulk].");
                        return false;
                    }
                }
                else
                {
                    // A null table or one with no rows is a failure here, because no ErrorCode or
                    // ID could be read.
                    cLogger.Error("sqlTagging::SyncItemTagsWithCIServerBulk", "Failed to execute the command [sp_dm2_SyncItemTagsWithCIServerBulk].");
                    return false;
                }
            }
            catch (Exception ex)
            {
                cLogger.Error("sqlTagging::SyncItemTagsWithCIServerBulk", "Failed to execute the command [sp_dm2_SyncItemTagsWithCIServerBulk].");

                cLogger.Error("sqlTagging::SyncItemTagsWithCIServerBulk", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                cLogger.DebugLvl("sqlTagging::SyncItemTagsWithCIServerBulk", DM2LogLevel.Debug, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    cLogger.Error("sqlTagging::SyncItemTagsWithCIServerBulk", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    cLogger.DebugLvl("sqlTagging::SyncItemTagsWithCIServerBulk", DM2LogLevel.Debug, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches the next batch of items for the given uniqueID into dt. dt is assigned directly
        /// from the query, so the caller's table is replaced even when the method then returns
        /// false. A table with zero rows is a success, so the caller must check the row count to
        /// see whether any items are left.
        /// </summary>
        internal bool GetItemsToSyncWithCIServer(string uniqueID, ref DataTable dt)
        {
            EvDebugDM2Wrapper cLogger = LogUtil.getLogger();

            // Checks for null or empty only; whitespace or an unknown ID goes through to the
            // procedure.
            if (uniqueID == null || uniqueID == "")
            {
                cLogger.Error("sqlTagging::GetItemsToSyncWithCIServer", "UniqueId not valid [{0}]", uniqueID);
                return false;
            }
            cLogger.DebugLvl("sqlTagging::GetItemsToSyncWithCIServer", DM2LogLevel.Degugging, "Received Parameters: UniqueID[{0}]", uniqueID);

            try
            {
                SqlCommand com = new SqlCommand("dbo.sp_dm2_GetItemsToSyncWithCIServer");
                com.CommandType = CommandType.StoredProcedure;
                com.Parameters.AddWithValue("@i_UniqueID", uniqueID);
                // The batch size is fixed at 500 rows per call and cannot be changed through this
                // method.
                com.Parameters.AddWithValue("@i_itemsInBatch", 500);
                dt = doSelectCommand(com);
                // Unlike the other methods, an empty table returns true. Only a null table counts
                // as a failure here.
                if (dt != null && dt.Rows != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        // The status is read from the first row only, so later rows are treated as
                        // data without their own ErrorCode check.
                        int errorCode = Convert.ToInt32(dt.Rows[0][dmTagging.Columns_GetItemsToSyncWithCIServer.ErrorCode.ToString()]);
                        if (errorCode < 0)
                        {
                            cLogger.Error("sqlTagging::GetItemsToSyncWithCIServer", "Failed to execute the command [sp_dm2_SyncItemTagsWithCIServerBulk].");
                            return false;
                        }
                    }
                }
                else
                {
                    cLogger.Error("sqlTagging::GetItemsToSyncWithCIServer", "Failed to execute the command [sp_dm2_SyncItemTagsWithCIServerBulk].");
                    return false;
                }
            }
            catch (Exception ex)
            {
                cLogger.Error("sqlTagging::GetItemsToSyncWithCIServer", "Failed to execute the command [sp_dm2_GetItemsToSyncWithCIServer].");

                cLogger.Error("sqlTagging::GetItemsToSyncWithCIServer", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                cLogger.DebugLvl("sqlTagging::GetItemsToSyncWithCIServer", DM2LogLevel.Debug, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    cLogger.Error("sqlTagging::GetItemsToSyncWithCIServer", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    cLogger.DebugLvl("sqlTagging::GetItemsToSyncWithCIServer", DM2LogLevel.Debug, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes a job ID and a uniqueID to the procedure that sets the submitted-for-sync flag.
        /// jobId is checked first, so a call where both values are invalid logs only the job ID
        /// error. Only zero is rejected; a negative job ID goes through to the database.
        /// </summary>
        internal bool UpdateSubmitToSyncFlag(string uniqueID, int jobId)
        {
            EvDebugDM2Wrapper cLogger = LogUtil.getLogger();
            // This empty table is always replaced by the query result, or left unused when
            // validation fails.
            DataTable result = new DataTable();

            if (jobId == 0)
            {
                cLogger.Error("sqlTagging::UpdateSubmitToSyncFlag", "JobID not valid [{0}]", jobId);
                return false;
            }
            else if (uniqueID == null || uniqueID == "")
            {
                cLogger.Error("sqlTagging::UpdateSubmitToSyncFlag", "UniqueId not valid [{0}]", uniqueID);
                return false;
            }
            cLogger.DebugLvl("sqlTagging::UpdateSubmitToSyncFlag", DM2LogLevel.Degugging, "Received Parameters: UniqueId[{0}], JobID[{1}]", uniqueID, jobId);

            try
            {
                SqlCommand com = new SqlCommand("sp_dm2_UpdateSubmittedForSyncFlag");
                com.CommandType = CommandType.StoredProcedure;
                com.Parameters.AddWithValue("@i_UniqueID", uniqueID);
                com.Parameters.AddWithValue("@i_JobID", jobId);
                // A null result or one with no rows is a failure, as in
                // SyncItemTagsWithCIServerBulk.
                result = doSelectCommand(com);
                if (result != null && result.Rows != null && result.Rows.Count > 0)
                {
                    // The ErrorCode column name comes from the Columns_UpdateSyncWithCIServerFlag
                    // enum, the same one used by UpdateSyncWithCIServerFlag below.
                    int errorCode = Convert.ToInt32(result.Rows[0][dmTagging.Columns_UpdateSyncWithCIServerFlag.ErrorCode.ToString()]);
                    if (errorCode < 0)
                    {
                        cLogger.Error("sqlTagging::UpdateSubmitToSyncFlag", "Failed to execute the command [sp_dm2_UpdateSubmittedForSyncFlag].");
                        return false;
                    }
                }
                else
                {
                    cLogger.Error("sqlTagging::UpdateSubmitToSyncFlag", "Failed to execute the command [sp_dm2_UpdateSubmittedForSyncFlag].");
                    return false;
                }
            }
            catch (Exception ex)
            {
                cLogger.Error("sqlTagging::UpdateSubmitToSyncFlag", "Failed to execute the command [sp_dm2_UpdateSubmittedForSyncFlag].");

                cLogger.Error("sqlTagging::UpdateSubmitToSyncFlag", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                cLogger.DebugLvl("sqlTagging::UpdateSubmitToSyncFlag", DM2LogLevel.Debug, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    cLogger.Error("sqlTagging::UpdateSubmitToSyncFlag", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    cLogger.DebugLvl("sqlTagging::UpdateSubmitToSyncFlag", DM2LogLevel.Debug, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the synced-with-CI-server flag for one job ID. Zero is rejected before any database
        /// call. Success needs a first result row whose ErrorCode is zero or positive; every other
        /// outcome is logged and returns false.
        /// </summary>
        internal bool UpdateSyncWithCIServerFlag(int jobID)
        {
            EvDebugDM2Wrapper cLogger = LogUtil.getLogger();
            DataTable result = new DataTable();

            if (jobID == 0)
            {
                cLogger.Error("sqlTagging::UpdateSyncWithCIServerFlag", "JobID not valid [{0}]", jobID);
                return false;
            }
            cLogger.DebugLvl("sqlTagging::UpdateSyncWithCIServerFlag", DM2LogLevel.Degugging, "Received Parameters: JobID[{0}]", jobID);

            try
            {
                SqlCommand com = new SqlCommand("sp_dm2_UpdateSyncWithCIServerFlag");
                com.CommandType = CommandType.StoredProcedure;
                com.Parameters.AddWithValue("@i_JobID", jobID);
                result = doSelectCommand(com);
                // No rows means the procedure gave no status, so it is treated like an error code.
                if (result != null && result.Rows != null && result.Rows.Count > 0)
                {
                    int errorCode = Convert.ToInt32(result.Rows[0][dmTagging.Columns_UpdateSyncWithCIServerFlag.ErrorCode.ToString()]);
                    if (errorCode < 0)
                    {
                        cLogger.Error("sqlTagging::UpdateSyncWithCIServerFlag", "Failed to execute the command [sp_dm2_UpdateSyncWithCIServerFlag].");
                        return false;
                    }
                }
                else
                {
                    cLogger.Error("sqlTagging::UpdateSyncWithCIServerFlag", "Failed to execute the command [sp_dm2_UpdateSyncWithCIServerFlag].");
                    return false;
                }
            }
            catch (Exception ex)
            {
                cLogger.Error("sqlTagging::UpdateSyncWithCIServerFlag", "Failed to execute the command [sp_dm2_UpdateSyncWithCIServerFlag].");

                cLogger.Error("sqlTagging::UpdateSyncWithCIServerFlag", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                cLogger.DebugLvl("sqlTagging::UpdateSyncWithCIServerFlag", DM2LogLevel.Debug, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    cLogger.Error("sqlTagging::UpdateSyncWithCIServerFlag", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    cLogger.DebugLvl("sqlTagging::UpdateSyncWithCIServerFlag", DM2LogLevel.Debug, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }

                return false;
            }

            return true;
        }
        #endregion
    }
}
