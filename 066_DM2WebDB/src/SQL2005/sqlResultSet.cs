/*
 * Reads and updates result-set items in a SQL Server database through stored procedures and
 * parameterized text queries over the DMResultSet, DMContainerItem and DMResultSetInfo tables. The
 * bulk methods first check that a data file path is non-empty and that the file exists on the
 * local file system, then pass that path to a stored procedure. The paged reads, GetResultSet and
 * GetResultSetWithGrouping, pass their tables through UpdateRestoreStatus(DataTable). That method
 * resets rows whose destination file is gone and may issue a database update of its own, so a read
 * can also write. The metadata methods encode a request to XML and call a procedure. They then
 * match each returned row to a request item by a composite key built with getItemKey or
 * getFilteredItemKey, and fill those items in place. The other methods are single calls that
 * return a table, a count or a success flag, mostly logging and swallowing exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using DM2WebLib;
using System.Data.Common;
using System.IO;
using System.Linq;
using DM2WebLib.Utils;
using XmlManagedMsg;


namespace DM2WebDB.SQL2005
{



    #region sqlResultSet Class

    /// <summary>
    /// Each method builds one SqlCommand and hands it to the sqlBase helpers (doSelectCommand,
    /// doSelectCommandSet, doSelect, doCommand, doSafeSelect). The instance itself holds only
    /// column values, through the inherited string indexer that the copy constructor fills.
    /// </summary>
    internal sealed class sqlResultSet : sqlBase
    {
        #region Constructor
        /// <summary>
        /// Leaves every column unset. This form is enough when the caller only needs the query and
        /// update methods, none of which read instance columns.
        /// </summary>
        internal sqlResultSet() { }

        /// <summary>
        /// Copies a dbBase's values into this object by column name, not by position, because the
        /// two classes order their columns differently.
        /// </summary>
        internal sqlResultSet(DM2WebDB.dbBase v)
        {

            //copy only specified columns because order of columns in dbBase and sqlBase are 
            //different
            string[] columns = Enum.GetNames(typeof(dmResultSet.Columns));

            // The names come from the dmResultSet.Columns enum, so only the columns listed there
            // are copied. Any other column the source holds is ignored, and adding a column means
            // adding it to that enum.
            foreach (string column in columns)
            {
                // A null value in the source leaves the column here untouched instead of
                // overwriting it, so unset source columns never clear values already set on this
                // object.
                if (v[column] != null)
                    this[column] = v[column];
            }
        }
        #endregion

        #region internal Functions

        /// <summary>
        /// Bulk Insert implementation
        /// </summary>
        /// <param name="containerID"></param>
        /// <param name="queryID"></param>
        /// <param name="userGUID"></param>
        /// <param name="dataFilePath"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        internal DataTable BulkInsert(string containerID, string queryID, string userGUID, string dataFilePath, DbConnection conn, bool isCompliancePolicy, ref int totalRowsInserted)
        {
            // BulkInsert returns the table selected by sp_dm2_AddResultSetBulk, and the inserted
            // row count comes back through totalRowsInserted. It returns null when the path is
            // empty, when the file does not exist, or when the call throws before a table is
            // produced.
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            // Stays null on every early return, so callers should read null as nothing inserted.
            // totalRowsInserted keeps the caller's value in those cases.
            DataTable retVal = null;

            // Both null and the empty string are rejected here before any file access. The
            // received parameters are logged at level 5 so the rejected call can be traced.
            if ((dataFilePath == null) || (dataFilePath == string.Empty))
            {
                log.DebugLvl("sqlResultSet::BulkInsert", 5, "Returning from here as filepath is incorrect.");

                log.DebugLvl("sqlResultSet::BulkInsert", 5,
                    "Received Parameters: containerID[{0}], queryID[{1}], dataFilePath[{2}]", containerID, queryID, dataFilePath);
                return retVal;
            }

            // The existence check uses the path as the web process sees it. The same path string
            // is then sent unchanged as @i_DataFilePath.
            FileInfo fi = new FileInfo(dataFilePath);

            if (!fi.Exists)
            {
                log.DebugLvl("sqlResultSet::BulkInsert", 5, "Returning from here as file does not exist.");

                log.DebugLvl("sqlResultSet::BulkInsert", 5,
                    "Received Parameters: containerID[{0}], queryID[{1}], dataFilePath[{2}]", containerID, queryID, dataFilePath);
                return retVal;

            }

            // Null IDs become empty strings before they are logged and sent. AddWithValue with a
            // null reference does not send DBNull, so the procedure would treat that parameter as
            // not supplied.
            if (containerID == null)
                containerID = "";

            if (queryID == null)
                queryID = "";

            log.DebugLvl("sqlResultSet::BulkInsert", 5,
                "Received Parameters: containerID[{0}], queryID[{1}]", containerID, queryID);

            // The timing variables exist only for the level 2 log message that reports how long
            // the procedure took.
            DateTime curTime;
            DateTime finalTime;
            TimeSpan t;
            try
            {
                curTime = DateTime.Now;
                // The command is created without a connection. The execution itself is left to
                // doSelectCommand.
                SqlCommand select_cmd = new SqlCommand("sp_dm2_AddResultSetBulk");
                select_cmd.CommandType = CommandType.StoredProcedure;

                select_cmd.Parameters.AddWithValue("@i_DataFilePath", dataFilePath);
                select_cmd.Parameters.AddWithValue("@i_ContainerID", containerID);
                select_cmd.Parameters.AddWithValue("@i_QueryID", queryID);
                // The compliance flag travels as the string "1" or "0", not as a bit or an
                // integer, so the procedure receives a character value.
                select_cmd.Parameters.AddWithValue("@i_isCompliancePolicy", (isCompliancePolicy ? 1 : 0).ToString());
                select_cmd.Parameters.AddWithValue("@i_UserGUID", userGUID);

                //output param
                SqlParameter paramRowsReturned = null;
                // The output parameter must be added before execution. Its Value is read only
                // after doSelectCommand has run and returned the result table.
                paramRowsReturned = select_cmd.Parameters.Add("@o_RowsInserted", SqlDbType.Int);
                paramRowsReturned.Direction = ParameterDirection.Output;

                // The returned table is kept even if reading the output parameter below fails,
                // because it is assigned before that read.
                retVal = doSelectCommand(select_cmd);

                // paramRowsReturned is assigned just above, so this test always passes. If the
                // procedure leaves the output as DBNull, the int cast throws and the catch below
                // logs it, and the table already in retVal is still returned.
                if (paramRowsReturned != null)
                    totalRowsInserted = (int)paramRowsReturned.Value;

                finalTime = DateTime.Now;
                t = finalTime - curTime;

                // Level 2 records the elapsed milliseconds and level 3 the inserted row count, so
                // raising the level to 3 shows both.
                log.DebugLvl("sqlResultSet::BulkInsert", 2,
                    "Total time taken by sp_dm2_AddResultSetBulk :[{0}]ms ", t.TotalMilliseconds);
                log.DebugLvl("sqlResultSet::BulkInsert", 3,
                    "Total Rows affected : [{0}]", totalRowsInserted);

            }
            catch (Exception e)
            {
                // Failures are logged and swallowed here. The method then returns whatever retVal
                // held, which is null unless the failure happened after doSelectCommand returned.
                log.Error("sqlResultSet::BulkInsert",
                    "Failed to execute the command [sp_dm2_AddResultSetBulk].");
                log.Error("sqlResultSet::BulkInsert",
                    "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                log.DebugLvl("sqlResultSet::BulkInsert", 3,
                    "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                // Only one level of inner exception is logged. Deeper causes are not walked.
                if (e.InnerException != null)
                {
                    log.Error("sqlResultSet::BulkInsert",
                        "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    log.DebugLvl("sqlResultSet::BulkInsert", 3,
                        "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }
            }
            // This is the single exit for both the success and the failure paths once the file
            // checks have passed.
            return retVal;
        }

        /// <summary>
        /// Passes the user GUID, restore job ID and data file path to
        /// sp_dm2_UpdateRestoreJobIDBulk. It returns false for an empty path, a missing file or a
        /// thrown exception, and true otherwise.
        /// </summary>
        public bool BulkUpdateRestoreJobID(string userGUID, int restoreJobID, string dataFilePath, DbConnection conn)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();

            // The parameters are logged before validation, unlike in BulkInsert, so even calls
            // rejected for a bad path leave a level 5 trace with all three values.
            log.DebugLvl("sqlResultSet::BulkUpdateRestoreJobID", 5,
                "Received Parameters: userGUID[{0}], restoreJobID[{1}], dataFilePath[{2}]"
                ,userGUID
                ,restoreJobID
                , dataFilePath);
            // Same path rule as BulkInsert: null or empty stops the call with false before the
            // file system is touched.
            if ((dataFilePath == null) || (dataFilePath == string.Empty))
            {
                log.DebugLvl("sqlResultSet::BulkUpdateRestoreJobID", 5, "Returning from here as filepath is incorrect.");
                return false;
            }

            FileInfo fi = new FileInfo(dataFilePath);
            if (!fi.Exists)
            {
                log.DebugLvl("sqlResultSet::BulkUpdateRestoreJobID", 5, "Returning from here as file does not exist.");
                return false;

            }

            try
            {
                SqlCommand select_cmd = new SqlCommand("sp_dm2_UpdateRestoreJobIDBulk");
                select_cmd.CommandType = CommandType.StoredProcedure;
                select_cmd.Parameters.AddWithValue("@i_UserGUID", userGUID);
                select_cmd.Parameters.AddWithValue("@i_RestoreJobID", restoreJobID);
                select_cmd.Parameters.AddWithValue("@i_DataFilePath", dataFilePath);

                // Unlike BulkInsert, this passes conn through to doCommand. The boolean doCommand
                // returns is not looked at, so true here means only that no exception escaped.
                sqlBase.doCommand(select_cmd, conn);
            }
            catch (Exception e)
            {
                log.Error("sqlResultSet::BulkUpdateRestoreJobID",
                    "Failed to execute the command [sp_dm2_UpdateRestoreJobIDBulk].");
                log.Error("sqlResultSet::BulkUpdateRestoreJobID", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                log.DebugLvl("sqlResultSet::BulkUpdateRestoreJobID", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);

                if (e.InnerException != null)
                {
                    log.Error("sqlResultSet::BulkUpdateRestoreJobID", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    log.DebugLvl("sqlResultSet::BulkUpdateRestoreJobID", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Performs a database operation.
        /// </summary>
        /// <param name="dataFilePath">Path to the csv input file</param>
        /// <exception cref="System.Exception">
        /// Raised if database operation failes.
        /// </exception>
        /// <returns>DataTable containing the result set.</returns>
        public DataTable BulkGetDestPathForItems(string dataFilePath, DbConnection conn)
        {
            // This method has no try block, so a database failure propagates to the caller, as the
            // exception note above says. Only path problems produce the null return.
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            DataTable retVal = null;

            log.DebugLvl("sqlResultSet::BulkGetDestPathForItems", 5, "Received Parameters: dataFilePath[{0}]"
                , dataFilePath);

            // Null or empty path returns null, the same value as a missing file, so the caller
            // cannot tell the two cases apart.
            if ((dataFilePath == null) || (dataFilePath == string.Empty))
            {
                log.DebugLvl("sqlResultSet::BulkGetDestPathForItems", 5, "Returning from here as filepath is incorrect.");
                return retVal;
            }

            FileInfo fi = new FileInfo(dataFilePath);

            if (!fi.Exists)
            {
                log.DebugLvl("sqlResultSet::BulkGetDestPathForItems", 5, "Returning from here as file does not exist.");
                return retVal;
            }

            // Only the file path is sent. The result is whatever table the procedure selects,
            // returned unchanged; UpdateRestoreStatus is not applied here.
            SqlCommand select_cmd = new SqlCommand("sp_dm2_BulkGetDestPathForItems");
            select_cmd.CommandType = CommandType.StoredProcedure;
            select_cmd.Parameters.AddWithValue("@i_DataFilePath", dataFilePath);

            //execute sp.
            retVal = doSelectCommand(select_cmd);

            return retVal;
        }


        /// <summary>
        /// Peforms a database operation.
        /// </summary>
        /// <param name="containerID">Search containerID</param>
        /// <param name="startPageNumber">Start page number from which to produce the result set</param>
        /// <param name="itemsOnPage">Number of items on a single page</param>
        /// <param name="numPages">Maximum number of pages to return from stored procedure</param> 
        /// <exception cref="System.Exception">
        /// Raised if database operation fails.
        /// </exception>
        /// <returns>DataTable containing the result set</returns>
        internal DataTable GetResultSet(string containerID, int startPageNumber, int itemsOnPage, int numPages, string orderByClause, bool fetchEmailsFlag, bool fetchFilesFlag)
        {
            // Page-based overload. It forwards with offset 0, so the page number and page count
            // drive paging in the full overload.
            return GetResultSet(containerID, startPageNumber, itemsOnPage, numPages, orderByClause, fetchEmailsFlag, fetchFilesFlag, 0);
        }

        /// <summary>
        /// Offset-based overload. Page number and page count are passed as 0 and limit becomes the
        /// page size, so the offset drives paging. For example, offset 25 and limit 10 reach the
        /// procedure as start page 0, 10 items, 0 pages and offset 25.
        /// </summary>
        internal DataTable GetResultSet(string containerID, int offset, int limit, string orderByClause, bool fetchEmailsFlag, bool fetchFilesFlag)
        {
            return GetResultSet(containerID, 0, limit, 0, orderByClause, fetchEmailsFlag, fetchFilesFlag, offset);
        }

        /// <summary>
        /// Normalizes the paging inputs and runs sp_dm2_GetResultSet. The table then goes through
        /// UpdateRestoreStatus, so rows whose restored file has vanished come back reset.
        /// </summary>
        internal DataTable GetResultSet(string containerID, int startPageNumber, int itemsOnPage, int numPages, string orderByClause, bool fetchEmailsFlag, bool fetchFilesFlag, int offset)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            // A null container becomes an empty string so the parameter carries a value instead of
            // being reported as not supplied.
            if (containerID == null)
                containerID = "";

            // The page default applies only when offset is not positive. With offset 0 and
            // startPageNumber -3, the page becomes 1. With offset 25, a page of 0 is kept, so the
            // offset overload's zeros reach the procedure unchanged.
            if ((startPageNumber <= 0) && (offset <= 0))
                startPageNumber = 1;

            // The page size is forced to 10 for zero or negative values, whatever the offset. So
            // the offset overload called with limit 0 still requests 10 items.
            if (!(itemsOnPage > 0))
                itemsOnPage = 10;

            // Same rule as the page number: numPages becomes 1 only when it is not positive and no
            // positive offset is given.
            if ((numPages <= 0) && (offset <=0))
                numPages = 1;

            // The default sort is container item creation time, newest first. The clause travels
            // as a parameter value, and how it is applied is up to the procedure.
            if (string.IsNullOrEmpty(orderByClause))
                orderByClause = "DMContainerItem.CreateTime DESC";

            log.DebugLvl("sqlResultSet::Select", 5,
                "Received Parameters: containerID[{0}], startPageNumber[{1}], itemsOnPage[{2}]\r\n                    , numPages[{3}], orderByClause[{4}], offset[{5}]"
                , containerID, startPageNumber, itemsOnPage, numPages, orderByClause, offset);

            DateTime initialTime;
            DateTime finalTime;
            TimeSpan t;
            initialTime = DateTime.Now;
            

            SqlCommand select_cmd = new SqlCommand("sp_dm2_GetResultSet");
            select_cmd.CommandType = CommandType.StoredProcedure;

            select_cmd.Parameters.AddWithValue("@i_ContainerID", containerID);
            select_cmd.Parameters.AddWithValue("@i_StartPageNumber", startPageNumber);
            select_cmd.Parameters.AddWithValue("@i_ItemsOnPage", itemsOnPage);
            select_cmd.Parameters.AddWithValue("@i_NumPages", numPages);
            select_cmd.Parameters.AddWithValue("@i_OrderByClause", orderByClause);
            // Both fetch flags are sent as the strings "1" and "0", as in the count query further
            // down.
            select_cmd.Parameters.AddWithValue("@i_GetEmailsFlag", (fetchEmailsFlag ? "1" : "0"));
            select_cmd.Parameters.AddWithValue("@i_GetFilesFlag", (fetchFilesFlag ? "1" : "0"));
            select_cmd.Parameters.AddWithValue("@i_offset", offset);

            // There is no try block here, so database exceptions reach the caller and the
            // restore-status pass below is skipped.
            DataTable retVal = doSelectCommand(select_cmd);

            finalTime = DateTime.Now;
            t = finalTime - initialTime;
            log.DebugLvl("sqlResultSet::Select", 1, "Total time taken by sp_dm2_GetResultSet :[{0}]ms for offset [{1}]"
                , t.TotalMilliseconds, offset);

            
            // Runs on every result, null included, because UpdateRestoreStatus itself ignores null
            // or empty tables. It may edit rows of retVal and call sp_dm2_UpdateRestoreStatus
            // before the table is returned.
            UpdateRestoreStatus(retVal);
            return retVal;
        }


        /// <summary>
        /// Peforms a database operation.
        /// </summary>
        /// <param name="containerID">Search containerID</param>
        /// <exception cref="System.Exception">
        /// Raised if database operation fails.
        /// </exception>
        /// <returns>DataTable containing the result set</returns>
        internal DataTable SelectNonRestoredItemsByContainerId(string containerID, bool isCompliancePolicy)
        {
            // There is no null normalization or try block here. containerID is sent as given, and
            // database errors reach the caller.
            SqlCommand select_cmd = new SqlCommand("sp_dm2_GetNonRestoredItems");
            select_cmd.CommandType = CommandType.StoredProcedure;
            select_cmd.Parameters.AddWithValue("@i_ContainerID", containerID);
            // The compliance flag is sent as the string "1" or "0", the same form BulkInsert uses.
            select_cmd.Parameters.AddWithValue("@i_isCompliancePolicy", (isCompliancePolicy ? 1 : 0).ToString());

            return doSelectCommand(select_cmd);
        }


        /// <summary>
        /// Peforms a database operation.
        /// </summary>
        /// <param name="containerID">Search containerID</param>
        /// <exception cref="System.Exception">
        /// Raised if database operation fails.
        /// </exception>
        /// <returns>DataTable containing the result set</returns>
        internal DataTable SelectNonRestoredItemsByResultSetItemsList(string resultSetItemList, string containerID)
        {
            // The item list is not logged, only the container, since the list can be long.
            EvDebugDM2Wrapper log = LogUtil.getLogger();

            log.DebugLvl("sqlResultSet::SelectNonRestoredItemsByResultSetItemsList", 5,
                "Received Parameters: containerID[{0}]", containerID);

            // A null or empty container returns an empty DataTable rather than null, so callers
            // can iterate the result without a null check.
            if (string.IsNullOrEmpty(containerID))
            {
                log.DebugLvl("sqlResultSet::SelectNonRestoredItemsByResultSetItemsList", 1,
                    "Failed to Proceed as no container specified: containerID[{0}]", containerID);
                return new DataTable();
            }

            // The list is wrapped in parentheses before it is sent, so "12,15" reaches the
            // procedure as "(12,15)". A null list becomes "()", because string concatenation
            // treats null as empty.
            resultSetItemList = "(" + resultSetItemList + ")";

            SqlCommand select_cmd = new SqlCommand("sp_dm2_GetNonRestoredItems");
            select_cmd.CommandType = CommandType.StoredProcedure;
            select_cmd.Parameters.AddWithValue("@i_ContainerID", containerID);
            select_cmd.Parameters.AddWithValue("@i_ResultSetIDList", resultSetItemList);
            // The compliance flag is the integer 0 here, whereas the container-only overload sends
            // the string "1" or "0" to the same procedure.
            select_cmd.Parameters.AddWithValue("@i_isCompliancePolicy", 0);
            return doSelectCommand(select_cmd);
        }


        /// <summary>
        /// Peforms a database operation.
        /// </summary>
        /// <param name="resultSetItemList">Result set item list.</param>
        /// <exception cref="System.Exception">
        /// Raised if database operation fails.
        /// </exception>
        /// <returns>DataTable containing the result set</returns>
        internal DataTable Select(string resultSetItemList)
        {
            // Remains null unless the list is long enough to query, so callers must handle a null
            // table.
            DataTable retVal = null;

            // The list must be longer than two characters before the query runs. A one- or
            // two-character list returns null without a database call.
            if (resultSetItemList.Length > 2)
            {
                // The same parenthesis wrapping as SelectNonRestoredItemsByResultSetItemsList, so
                // "7,9" is sent as "(7,9)".
                resultSetItemList = "(" + resultSetItemList + ")";
                SqlCommand select_cmd = new SqlCommand("sp_dm2_GetResultSetItemStatus");
                select_cmd.CommandType = CommandType.StoredProcedure;
                select_cmd.Parameters.AddWithValue("@i_ResultSetIDList", resultSetItemList);

                retVal = doSelectCommand(select_cmd);
            }
            return retVal;
        }

        /// <summary>
        /// Updates the value of Destination Path and RestoreStatus field for
        /// item which are not restored.
        /// </summary>
        /// <param name="dt"></param>
        internal void UpdateRestoreStatus(DataTable dt)
        {
            // Every log line from this method uses this tag, so they can be filtered together.
            string funcName = "sqlResultSet:UpdateRestoreStatus";
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            // A null table, a null Rows collection or zero rows make the method a no-op: no file
            // checks and no database call.
            if ((dt != null) && (dt.Rows != null) && (dt.Rows.Count > 0))
            {
                // Collects the ResultSetIDs of rows whose destination file is missing, so that one
                // procedure call covers all of them instead of one call per row.
                List<string> not_in_cs = new List<string>();

                foreach (DataRow oDR in dt.Rows)
                {
                    int appType = Convert.ToInt32(oDR[dmResultSet.Columns.AppType.ToString()]);
                    // Compliance archiver app types are skipped entirely. Those rows keep their
                    // destination path and restore status even when no file exists at that path.
                    if (Utilities.isComplianceArchiverApptype(appType))
                    {
                        // Do Nothing as this could be Archive File which we need to just display
                        // do not check on file system check for the same.   
                        continue;
                    }

                    // Field<string> returns null for DBNull, which the ?? turns into empty. An
                    // empty path means there is nothing to check, and those rows are left as they
                    // are.
                    string dest = oDR.Field<string>(dmResultSet.Columns.DestinationPath.ToString()) ?? string.Empty;
                    // Only a non-empty path that CVFile.Exists reports as absent triggers the
                    // reset, so a file check runs once per such row.
                    if ((dest.Length > 0) && (!CVFile.Exists(dest)))
                    {
                        // A row without a ResultSetID is still reset in memory below but is not
                        // added to the database update list.
                        string target = oDR.Field<string>(dmResultSet.Columns.ResultSetID.ToString()) ?? string.Empty;
                        if (!string.IsNullOrEmpty(target))
                            not_in_cs.Add(target);

                        // The row is reset in the caller's table: destination cleared, and restore
                        // job and status set to 0. The returned data therefore shows the item as
                        // not restored even before, or without, the database update.
                        oDR[dmResultSet.Columns.DestinationPath.ToString()] = "";
                        oDR[dmResultSet.Columns.RestoreJobID.ToString()] = 0;
                        oDR[dmResultSet.Columns.RestoreStatus.ToString()] = 0;
                        log.DebugLvl(funcName, 2,
                            "File [{0}] doesnot exists,its Resultsetid [{1}]", dest, target);
                    }
                }
                // The database call is made only when at least one row was reset and had a
                // ResultSetID.
                if (not_in_cs.Count > 0)
                {
                    try
                    {
                        // IDs are joined with a quote-comma-quote separator: A, B and C give
                        // A','B','C. Only the inner separators are added here, with no leading or
                        // trailing quote.
                        string root = string.Join("','", not_in_cs.ToArray());
                        log.DebugLvl(funcName, 5, " ResultSetIds : [{0}]", root);
                        SqlCommand update_cmd = new SqlCommand("sp_dm2_UpdateRestoreStatus");
                        update_cmd.CommandType = CommandType.StoredProcedure;
                        // The parameter name is built from the enum, giving @i_ResultSetID. This
                        // call sends no status or job ID parameter, unlike the other overloads
                        // that call the same procedure.
                        update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.ResultSetID, root);
                        // A null connection is passed to doCommand. Failures are logged and
                        // swallowed, so the in-memory reset stands even if the database keeps its
                        // old values.
                        sqlBase.doCommand(update_cmd, null);
                    }
                    catch (Exception ex)
                    {
                        log.logException(funcName, ex);
                    }
                }
            }
        }

        #region Delete Review Set

        internal bool deleteResultSetBulk(
            string resultSetItemList,
            string containerID,
            bool isItemIDList = false
            )
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();

            log.DebugLvl("sqlResultSet::deleteResultSetBulk", 5
                , "Received Parameters: resultSetID[{0}], containerName[{1}]", resultSetItemList, containerID);

            try
            {

                SqlCommand delete_cmd = new SqlCommand("sp_dm2_PruneResultSetItemsBulk");
                delete_cmd.CommandType = CommandType.StoredProcedure;

                // The list is sent exactly as given, without the parentheses that Select and
                // SelectNonRestoredItemsByResultSetItemsList add.
                delete_cmd.Parameters.AddWithValue("@i_ResultSetIds", resultSetItemList);

                delete_cmd.Parameters.AddWithValue("@i_containerID", containerID);
                // Attribute is always 0 from this method, so callers cannot pass another value
                // through it.
                delete_cmd.Parameters.AddWithValue("@i_Attribute", 0);
                delete_cmd.Parameters.AddWithValue("@i_InputAsItemID", (isItemIDList ? 1 : 0));

                doCommand(delete_cmd, null);

                // doCommand's boolean result is not used here, so true means only that no
                // exception was thrown.
                return true;
            }
            catch (Exception e)
            {
                log.Error("sqlResultSet::deleteResultSetBulk",
                    "Failed to execute the command [sp_dm2_PruneResultSetItemsBulk].");
                log.Error("sqlResultSet::deleteResultSetBulk", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                log.DebugLvl("sqlResultSet::deleteResultSetBulk", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);

                if (e.InnerException != null)
                {
                    log.Error("sqlResultSet::deleteResultSetBulk", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    log.DebugLvl("sqlResultSet::deleteResultSetBulk", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }

                return false;
            }
        }

        #endregion


        /// <summary>
        /// Updates restore status of one record.
        /// </summary>
        /// <param name="resultSetId">ResultSetId</param>
        /// <param name="newRestoreStatus">New value of the restore status</param>
        /// <returns>True if the update succeeded</returns>
        internal bool UpdateRestoreStatus(string resultSetId,
            dmResultSet.ERestoreStatus newRestoreStatus)
        {
            // Any exception, from parameter handling or from the database, turns into false with
            // nothing logged.
            try
            {
                SqlCommand update_cmd = new SqlCommand("sp_dm2_UpdateRestoreStatus");
                update_cmd.CommandType = CommandType.StoredProcedure;
                // Parameter names come from enum member names: @i_ResultSetID and
                // @i_RestoreStatus. Renaming either enum member changes the name sent to the
                // procedure.
                update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.ResultSetID
                    , resultSetId);
                // The status is sent as the enum's integer value, so the database compares against
                // those numbers.
                update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.RestoreStatus
                    , (int)newRestoreStatus);

                sqlBase.doCommand(update_cmd, null);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the result set count for search start.
        /// </summary>
        /// <param name="containerID">container ID .</param>
        /// <exception cref="System.Exception">
        /// Raised if database operation fails.
        /// </exception>
        /// <returns>Count of  result set</returns>
        internal int GetResultSetCount(string containerID, dmResultSet.ERestoreStatus restoreStatus)
        {
            // Defaults to 0, which is returned when the count cell cannot be parsed.
            int retVal = 0;
            if (containerID == null)
                containerID = "";
            string query = "";

            // ANY drops the status filter; any other value adds RS.RestoreStatus = @restoreStatus.
            // Both queries skip container items whose Attribute has the 4 bit set, and read with
            // READUNCOMMITTED, so uncommitted rows may be counted.
            if (restoreStatus == dmResultSet.ERestoreStatus.ANY)
                query = "select count(*) from dmcontainerItem as CI WITH (READUNCOMMITTED), dmResultSet as RS WITH (READUNCOMMITTED) where CI.ContainerID = @containerID AND RS.ResultSetId = CI.ResultSetId AND (CI.Attribute & 4) = 0";
            else
                query = "select count(*) from dmcontainerItem as CI WITH (READUNCOMMITTED), dmResultSet as RS WITH (READUNCOMMITTED) where CI.ContainerID = @containerID AND RS.ResultSetId = CI.ResultSetId AND (CI.Attribute & 4) = 0 AND RS.RestoreStatus = @restoreStatus";

            SqlCommand cmd = new SqlCommand(query);

            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@containerID", containerID);

            // @restoreStatus is added in both branches. With ANY the query text does not reference
            // it, and SQL Server accepts the extra declared parameter.
            cmd.Parameters.AddWithValue("@restoreStatus", (int)restoreStatus);

            // There is no try block, so query failures reach the caller instead of producing 0.
            DataTable result = doSelectCommand(cmd);

            if ((result != null) && (result.Rows != null))
            {
                // Only Rows[0][0] is read, and a count(*) with no GROUP BY always yields one row.
                // TryParse leaves retVal at 0 if parsing fails.
                Int32.TryParse(result.Rows[0][0].ToString(), out retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the result set count for search start.
        /// </summary>
        /// <param name="containerID">container ID .</param>
        /// <exception cref="System.Exception">
        /// Raised if database operation fails.
        /// </exception>
        /// <returns>Count of  result set</returns>
        internal int GetResultSetCount(string containerID, bool fetchEmailsFlag, bool fetchFilesFlag)
        {
            // Defaults to 0, which is returned when the count cell does not parse.
            int retVal = 0;
            string query = string.Empty;
            SqlCommand cmd;
            // With both flags true, the app-type join is skipped and every container item without
            // the 4 bit is counted. Otherwise the subquery keeps app types where IsEmailAppType
            // equals the email flag or IsFileAppType equals the file flag. With emails on and
            // files off, that means IsEmailAppType = '1' OR IsFileAppType = '0'.
            if(fetchEmailsFlag == true && fetchFilesFlag == true)
            {
                 // There is no space between COUNT(...) and FROM; SQL Server still parses it
                 // because the closing parenthesis separates the tokens.
                 query = "SELECT COUNT(DMContainerItem.ResultSetID)" 
                    + "FROM DMContainerItem AS DMContainerItem WITH (READUNCOMMITTED) "
                    + "WHERE (DMContainerItem.ContainerID = @containerID) "
                    + " AND "
                    + " (DMContainerItem.Attribute & 4) = 0 ";
                cmd = new SqlCommand(query);
            }
            else
            {
                // string.Format has no arguments here, so the text passes through unchanged.
                // Adding a brace to this text would make Format throw.
                query = string.Format("SELECT COUNT(DMContainerItem.ResultSetID)FROM DMResultSet AS DMResultSet WITH (READUNCOMMITTED) \r\n"
                    + "\t\t\t\t                INNER JOIN DMContainerItem AS DMContainerItem WITH (READUNCOMMITTED)\t\t\r\n"
                    + "\t\t\t\t                ON\tDMResultSet.ResultSetID = DMContainerItem.ResultSetID AND\r\n"
                    + "\t\t\t\t\t                (DMContainerItem.Attribute & 4) = 0 \r\n"
                    + "                                    AND DMResultSet.AppType IN (SELECT distinct AppTypeId FROM DMUIAppTypeMap AS AT WITH (READUNCOMMITTED) \r\n"
                    + "\t\t\t\t\t                WHERE AT.IsEmailAppType = @fetchEmailsFlag OR AT.IsFileAppType = @fetchFilesFlag)\r\n"
                    + "\t\t\t                    WHERE (DMContainerItem.ContainerID = @containerID)");

                cmd = new SqlCommand(query);

                // The flags are compared as the strings "1" and "0" against the DMUIAppTypeMap
                // columns. Only this branch adds them, because the first query has no such
                // parameters.
                cmd.Parameters.AddWithValue("@fetchEmailsFlag", (fetchEmailsFlag ? "1" : "0"));
                cmd.Parameters.AddWithValue("@fetchFilesFlag", (fetchFilesFlag ? "1" : "0"));
            }
            cmd.CommandType = CommandType.Text;

            // Added after the branch so both query texts receive @containerID.
            cmd.Parameters.AddWithValue("@containerID", containerID);

            DataTable result = doSelectCommand(cmd);

            if ((result != null) && (result.Rows != null))
            {
                // Same single-cell read as the other count overload; TryParse leaves 0 when
                // parsing fails.
                Int32.TryParse(result.Rows[0][0].ToString(), out retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Updates restore status of multiple records.
        /// </summary>
        /// <param name="restoreJobID">Restore job id</param>
        /// <param name="oldRestoreStatus">Old value of the restore status</param>
        /// <param name="newRestoreStatus">New value of the restore status</param>
        /// <returns>True if the update succeeded</returns>
        internal bool UpdateRestoreStatus(int restoreJobID,
            dmResultSet.ERestoreStatus oldRestoreStatus,
            dmResultSet.ERestoreStatus newRestoreStatus)
        {
            // Sends a restore job ID, an old status and a new status to the same procedure the
            // per-item overload uses. Each overload sends a different set of parameters.
            // Exceptions return false without logging.
            try
            {
                SqlCommand update_cmd = new SqlCommand("sp_dm2_UpdateRestoreStatus");
                update_cmd.CommandType = CommandType.StoredProcedure;
                update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.RestoreJobID
                    , restoreJobID);
                // "@i_Old" plus the enum name gives @i_OldRestoreStatus, sent next to
                // @i_RestoreStatus for the new value.
                update_cmd.Parameters.AddWithValue("@i_Old" + dmResultSet.Columns.RestoreStatus
                    , (int)oldRestoreStatus);
                update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.RestoreStatus
                    , (int)newRestoreStatus);

                sqlBase.doCommand(update_cmd, null);
            }
            catch
            {
                return false;
            }

            return true;
        }


        internal bool UpdateJMRestoreStatus(int restoreJobID,
            dmResultSet.ERestoreStatus oldRestoreStatus,
            int newRestoreStatus)
        {
            try
            {
                SqlCommand update_cmd = new SqlCommand("sp_dm2_UpdateRestoreStatus");
                update_cmd.CommandType = CommandType.StoredProcedure;
                update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.RestoreJobID
                    , restoreJobID);
                update_cmd.Parameters.AddWithValue("@i_Old" + dmResultSet.Columns.RestoreStatus
                    , (int)oldRestoreStatus);
                update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.RestoreStatus
                    , newRestoreStatus);
                // This extra parameter is what separates this call from the job-level overload.
                update_cmd.Parameters.AddWithValue("@i_IsJM", 1);
                sqlBase.doCommand(update_cmd, null);
            }
            catch
            {
                return false;
            }

            return true;
        }

        internal bool UpdateJMRestoreStatusBulk(string i_xml)
        {
            try
            {
                SqlCommand update_cmd = new SqlCommand("sp_dm2_UpdateJMRestoreStatusBulk");
                update_cmd.CommandType = CommandType.StoredProcedure;
                update_cmd.Parameters.AddWithValue("@i_xml", i_xml);

                sqlBase.doCommand(update_cmd, null);
            }
            catch (Exception e)
            {
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                // Unlike the other restore-status updates in this class, a failure here is logged
                // before false is returned.
                log.logException("sqlResultSet:UpdateJMRestoreStatusBulk", e);
                return false;
            }

            return true;
        }



        /// <summary>
        /// Sets the restore job ID for the item identified by user GUID, container name, CommCell
        /// number, aFileID and aFileOffset. Returns false when an exception is thrown, without
        /// logging.
        /// </summary>
        internal bool UpdateRestoreJobID(string userGUID, string containerName
            , int commCellNumber, long aFileID, long aFileOffset, int restoreJobID)
        {
            // Null user and container strings become empty so both parameters carry values. The
            // numeric keys cannot be null.
            if (userGUID == null)
                userGUID = "";

            if (containerName == null)
                containerName = "";

            try
            {
                SqlCommand update_cmd = new SqlCommand("sp_dm2_UpdateRestoreJobID");
                update_cmd.CommandType = CommandType.StoredProcedure;
                // Parameter names mix dmContainer and dmResultSet enum names, for example
                // @i_UserGUID, @i_ContainerName, @i_aFileID and @i_aFileOffset, so those enum
                // members must stay in step with the procedure's signature.
                update_cmd.Parameters.AddWithValue("@i_" + dmContainer.Columns.UserGUID, userGUID);
                update_cmd.Parameters.AddWithValue("@i_" + dmContainer.Columns.ContainerName
                    , containerName);
                update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.CommCellNumber
                    , commCellNumber);
                update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.aFileID
                    , aFileID);
                update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.aFileOffset
                    , aFileOffset);
                update_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.RestoreJobID
                    , restoreJobID);

                sqlBase.doCommand(update_cmd, null);
            }
            catch
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Builds a copy of the request that carries only the identifying fields of each item.
        /// </summary>
        /// <param name="inpRequest"></param>
        /// <returns></returns>
        private static DM2ContentIndexingDataContract.GetResultItemsMetaDataReq getModifiedRequest(DM2ContentIndexingDataContract.GetResultItemsMetaDataReq inpRequest)
        {
            // A fresh request is returned even for null input, so the encoder in
            // GetResultItemDetail always gets an object.
            DM2ContentIndexingDataContract.GetResultItemsMetaDataReq retVal = new DM2ContentIndexingDataContract.GetResultItemsMetaDataReq();
            if (inpRequest != null)
            {
                retVal.userGuid = inpRequest.userGuid;
                retVal.sharedEntities = inpRequest.sharedEntities;
                retVal.engineId = inpRequest.engineId;
                retVal.currentContainer = inpRequest.currentContainer;
                retVal.input = new DM2ContentIndexingDataContract.GResultItems();
                // Items are copied field by field into new GResultItem objects, so only
                // documentId, commcellNo, aFileId, aFileOffset, ResultItemID and tags reach the
                // XML. The caller's items are not modified here. With no source items,
                // input.resultItem stays unset.
                if (inpRequest != null && inpRequest.input != null && inpRequest.input.resultItem != null)
                    retVal.input.resultItem = inpRequest.input.resultItem.Select(item => new DM2ContentIndexingDataContract.GResultItem()
                    {
                        documentId = item.documentId,
                        commcellNo = item.commcellNo,
                        aFileId = item.aFileId,
                        aFileOffset = item.aFileOffset,
                        ResultItemID = item.ResultItemID,
                        tags = item.tags
                    }).ToList();
            }
            return retVal;
        }

        /// <summary>
        /// Sends the rows of tblItems marked for syncing to sp_dm2_SyncResultSetOffset as a
        /// table-valued parameter. Success is read from the ErrorCode in the first returned row.
        /// </summary>
        internal bool SyncTurboResults(DataTable tblItems)
        {
            // Starts false and is set true only when there is nothing to sync or the procedure
            // reports ErrorCode 0. A result with no rows therefore counts as failure.
            bool bRetVal = false;
            DataTable retCode = null;
            EvDebugDM2Wrapper log = EvDebugHelper.getLogger();
            try
            {
                // The DataView filter keeps rows whose SyncStatus is 1. CurrentRows excludes
                // deleted rows, so removed rows are never sent.
                DataView dv = new DataView(tblItems, "SyncStatus IN (1)", "", DataViewRowState.CurrentRows);
                log.DebugLvl("sqlResultSet::SyncTurboResults", 1, "Sync Result Offset in DMResultset needed for #{0} number of items", dv.Count);
                if (dv.Count > 0)
                {
                    SqlCommand select_cmd = new SqlCommand("sp_dm2_SyncResultSetOffset");
                    select_cmd.CommandType = CommandType.StoredProcedure;

                    // dv.ToTable copies the filtered rows, with every column of tblItems, into a
                    // new table. Its columns have to line up with the
                    // DMItemsToSyncWithIndexingTypeV2 table type for the parameter to bind.
                    SqlParameter paraItemList = select_cmd.Parameters.AddWithValue("@ItemsToSync", dv.ToTable());
                    // TypeName and SqlDbType.Structured turn the AddWithValue parameter into a
                    // table-valued parameter of that user-defined type.
                    paraItemList.TypeName = "DMItemsToSyncWithIndexingTypeV2";
                    paraItemList.SqlDbType = SqlDbType.Structured;

                    // The second argument is true only when the logger's level is 10 or higher.
                    retCode = doSelectCommand(select_cmd, (EvDebugHelper.getLogger().GetLogLevel() >= 10));
                    if (retCode != null && retCode.Rows.Count > 0)
                    {
                        DataRow dr = retCode.Rows[0];
                        // A DBNull ErrorCode counts as 0, which is success. ErrorMessage is read
                        // only for a non-zero code.
                        int errorCode = (dr.IsNull("ErrorCode") ? 0 : Convert.ToInt32(dr["ErrorCode"]));
                        bRetVal = (errorCode == 0);
                        if (bRetVal == false)
                        {
                            string errorMessage = (dr.IsNull("ErrorMessage") ? string.Empty : Convert.ToString(dr["ErrorMessage"]));
                            log.DebugLvl("sqlResultSet::SyncTurboResults", 1
                                , "Database returned error code:[{0}], error message:[{1}]"
                                , errorCode
                                , errorMessage
                                );
                        }
                    }
                }
                else
                {
                    // Nothing marked for sync counts as success without a database call.
                    bRetVal = true;
                }
            }
            catch (Exception e)
            {
                // Any exception leaves bRetVal false and is logged under the procedure name
                // sp_dm2_SyncTurboResultSet.
                log.DebugLvl("sqlResultSet::SyncTurboResults", 1, "Error in routine which executes sp_dm2_SyncTurboResultSet");
                log.logException("sqlResultSet::SyncTurboResults", e);
            }
            return bRetVal;
        }

        /// <summary>
        /// Fills metadata into the caller's request items. The trimmed request is sent as XML, and
        /// each returned row is matched to an item by a CommCell, aFile, offset and document key.
        /// Matched items get their metaData replaced. The return value is request.input itself, so
        /// the caller's objects change in place.
        /// </summary>
        internal static DM2ContentIndexingDataContract.GResultItems GetResultItemDetail(DM2ContentIndexingDataContract.GetResultItemsMetaDataReq request)
        {
            DataSet outputDSet = null;
            // For a null request this empty GResultItems is what gets returned.
            DM2ContentIndexingDataContract.GResultItems retVal = new DM2ContentIndexingDataContract.GResultItems();
            if (request != null)
            {
                string outputResXml = string.Empty;
                try
                {
                    // Set before encoding, so even a serialization failure returns the caller's
                    // items unchanged rather than an empty object.
                    retVal = request.input;
                    // Only the identifying fields are encoded, which keeps the XML limited to what
                    // getModifiedRequest copies.
                    DM2ContentIndexingDataContract.GetResultItemsMetaDataReq modifiedRequest = getModifiedRequest(request);
                    DateTime DT_Ser1 = DateTime.Now;
                    outputResXml = XMLEncoder.encode(modifiedRequest);
                    DateTime DT_Ser2 = DateTime.Now;
                    EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetResultItemDetail", 1, "Time taken to encode :[{0}]ms", (DT_Ser2 - DT_Ser1).TotalMilliseconds);
                        EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetResultItemDetail", 5, "Serialized request object..");
                }
                catch (Exception)
                {
                    // outputResXml is still empty in this message, because encoding threw before
                    // the assignment.
                    EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetResultItemDetail", 1, "Cannot proceed..Error serializing the request : [{0}]",outputResXml);
                    return retVal;
                }
                // Empty XML means no database call; the caller's items come back untouched.
                if (!string.IsNullOrEmpty(outputResXml))
                {
                    SqlCommand select_cmd = new SqlCommand("sp_dm2_GetResultItemDetail");
                    select_cmd.CommandType = CommandType.StoredProcedure;
                    select_cmd.Parameters.AddWithValue("@i_ItemsXML", outputResXml);
                    try
                    {
                        DateTime initialTime = DateTime.Now;
                        // doSelect returns a DataSet, and only Tables[0] is read below.
                        outputDSet = sqlBase.doSelect(select_cmd);
                        DateTime finalTime = DateTime.Now;
                        TimeSpan t = finalTime - initialTime;
                        EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetResultItemDetail", 1, "Total time taken by sp_dm2_GetResultItemDetail :[{0}]ms", t.TotalMilliseconds);
                        DataTable metaTable = null;
                        if (outputDSet != null && outputDSet.Tables != null && outputDSet.Tables.Count > 0)
                        {
                            metaTable = outputDSet.Tables[0];
                            DM2ContentIndexingDataContract.GResultItem item = null;
                            if (metaTable != null && metaTable.Rows != null && metaTable.Rows.Count > 0)
                            {
                                // Both branches yield request.input, because retVal was already
                                // set to it before encoding.
                                retVal = (request != null && request.input != null && request.input.resultItem != null) ? request.input : retVal;
                                // The lookup map is built once per call. Items without a positive
                                // aFileId are not in it, so rows for them change nothing.
                                Dictionary<string, DM2ContentIndexingDataContract.GResultItem> itemMap = GetResultItemDict(retVal);
                                foreach (DataRow row in metaTable.Rows)
                                {
                                    try
                                    {
                                        // Each DBNull key part falls back to 0 for the numbers, or
                                        // to an empty string for documentId through
                                        // Convert.ToString(null), before the key is built. This
                                        // matches how getItemKey treats a null documentId.
                                        object tempval = (row["CommCellNumber"] != DBNull.Value ? row["CommCellNumber"] : null);
                                        int ccn = 0;
                                        long aFileId = 0, aOffSet = 0;
                                        if (tempval != null)
                                        {
                                            ccn = Convert.ToInt32(tempval);
                                        }
                                        tempval = (row["aFileId"] != DBNull.Value ? row["aFileId"] : null);
                                        if (tempval != null)
                                        {
                                            aFileId = Convert.ToInt64(tempval);
                                        }
                                        tempval = (row["aFileOffSet"] != DBNull.Value ? row["aFileOffSet"] : null);
                                        if (tempval != null)
                                        {
                                            aOffSet = Convert.ToInt64(tempval);
                                        }
                                        tempval = (row["documentId"] != DBNull.Value ? row["documentId"] : null);
                                        string documentId = Convert.ToString(tempval);
                                        // For example, CommCell 2, aFileId 100, offset 4096 and
                                        // document " D7 " give the key 2_100_4096_D7 after
                                        // trimming.
                                        string key = getItemKey(ccn, aFileId, aOffSet, documentId);
                                        // Rows with no matching request item are read but change
                                        // nothing.
                                        item = itemMap.ContainsKey(key) ? itemMap[key] : null;
                                        // The metadata is read from the current row itself, so
                                        // each item is filled from the row that matched its key.
                                        DataRow[] metaData = new DataRow[] { row };
                                        DataRow metaRow = null;
                                        if (metaData != null && metaData.Length>0) {
                                            metaRow = metaData[0];
                                        }
                                        if (item != null && metaRow != null)
                                        {
                                            // metaData is replaced, not merged. Earlier metadata
                                            // on the item is discarded, and fields whose column is
                                            // DBNull stay at their defaults.
                                            item.metaData = new DM2ContentIndexingMsg.GResultItemMetaData();
                                            if (metaRow["ResultSetId"] != DBNull.Value)
                                                item.ResultItemID = Convert.ToString(metaRow["ResultSetId"]);
                                            if (metaRow["ContainerList"] != DBNull.Value)
                                            {
                                                // ContainerList and LHGUIDList go through
                                                // ContainerNameUtil.getIdNameValues here, while
                                                // GetFilteredResultItemDetail copies them as raw
                                                // strings.
                                                item.metaData.containerIdList = DM2WebLib.Utils.ContainerNameUtil.getIdNameValues(Convert.ToString(metaRow["ContainerList"]));
                                            }
                                            if (metaRow["DBTagGUIDList"] != DBNull.Value)
                                                item.metaData.DBtagIdList = Convert.ToString(metaRow["DBTagGUIDList"]);
                                            if (metaRow["TagGUIDList"] != DBNull.Value)
                                                item.metaData.tagIdList = Convert.ToString(metaRow["TagGUIDList"]);
                                            if (metaRow["LHGUIDList"] != DBNull.Value)
                                            {
                                                item.metaData.legalHoldList = DM2WebLib.Utils.ContainerNameUtil.getIdNameValues(Convert.ToString(metaRow["LHGUIDList"]));
                                            }
                                            // restoreStatus is set on the item itself, not inside
                                            // metaData.
                                            if (metaRow["restoreStatus"] != DBNull.Value)
                                                item.restoreStatus = Convert.ToInt32(metaRow["restoreStatus"]);
                                            if (metaRow["LegalHoldStatus"] != DBNull.Value)
                                                item.metaData.legalHoldStatus = Convert.ToInt32(metaRow["LegalHoldStatus"]);
                                            if (metaRow["ERMStatus"] != DBNull.Value)
                                                item.metaData.ermStatus = Convert.ToInt32(metaRow["ERMStatus"]);
                                            if (metaRow["DestinationPath"] != DBNull.Value)
                                                item.metaData.destinationPath = Convert.ToString(metaRow["DestinationPath"]);

                                            // Annotation Info
                                            // this sp provides commentsXML and comments.
                                            // XML is preferred - check if available otherwise fall back to older method.
                                            if (metaTable.Columns.Contains(dmResultSet.MetaDataColumns.Comment.ToString()))
                                            {
                                                string commentString = string.Empty;
                                                if (metaRow["Comment"] != DBNull.Value)
                                                {
                                                    commentString = Convert.ToString(metaRow["Comment"]);
                                                    // A comment containing the
                                                    // DM2ContentIndexing_GetAnnotationResp marker is
                                                    // decoded as XML into the comments collection. Any
                                                    // other non-empty text goes into the single comment
                                                    // field, so only one of the two is set per row.
                                                    if (commentString != null && commentString.IndexOf("DM2ContentIndexing_GetAnnotationResp") > -1)
                                                    {
                                                        // The object created here is passed to ReadXml, and
                                                        // annResp is that same instance after the cast.
                                                        object annotationResp = new DM2ContentIndexingDataContract.GetAnnotationResp();
                                                        XMLDecoder.ReadXml(commentString, annotationResp);
                                                        DM2ContentIndexingDataContract.GetAnnotationResp annResp = (DM2ContentIndexingDataContract.GetAnnotationResp)annotationResp;
                                                        if (annResp != null && annResp.comments != null)
                                                        {
                                                            item.metaData.comments = annResp.comments;
                                                        }
                                                    }
                                                    else if (commentString != null && commentString.Length > 0)
                                                    {
                                                        item.metaData.comment = commentString;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Because this check sits inside the row loop, a
                                                // missing Comment column is logged once for every
                                                // matched row.
                                                EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetResultItemDetail", 1, "DataTable obtained calling stored proc sp_dm2_GetResultItemDetail does not contain Comment column");
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Per-row failures are logged and the loop moves on, so
                                        // one bad row does not stop the remaining items from being
                                        // filled.
                                        EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetResultItemDetail", 1, "Error processing a record returned from sp_dm2_GetResultItemDetail");
                                        EvDebugHelper.getLogger().logException("sqlResultSet::GetResultItemDetail", e);
                                    }
                                }    
                            }
                        }
                        else
                        {
                            EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetResultItemDetail", 1, "No Tables are returned from sp_dm2_GetResultItemDetail");
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure part way through the loop leaves the items filled so far, and
                        // they are still returned.
                        EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetResultItemDetail", 1, "Error executing : [sp_dm2_GetResultItemDetail]");
                        EvDebugHelper.getLogger().logException("sqlResultSet::GetResultItemDetail", e);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Filtered-item variant of GetResultItemDetail. The whole request is encoded without
        /// trimming, the key adds the container GUID in front, and matched items get
        /// result.metaData replaced in place. request.input is returned only when the procedure
        /// returned rows and it has container items; otherwise a new empty response is returned.
        /// </summary>
        internal static DM2ContentIndexingMsg.GetFilterContainerItemResp GetFilteredResultItemDetail(DM2ContentIndexingMsg.GetFilteredResultItemsMetaDataReq request)
        {
            DataSet outputDSet = null;
            DM2ContentIndexingMsg.GetFilterContainerItemResp retVal = new DM2ContentIndexingMsg.GetFilterContainerItemResp();
            if (request != null )
            {
                string outputResXml = string.Empty;
                try
                {
                   // The full request is encoded as is; there is no getModifiedRequest step in
                   // this variant.
                   outputResXml = XMLEncoder.encode(request);
                        EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetFilteredResultItemDetail", 5, "Serialized request object..");
                }
                catch (Exception)
                {
                    EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetFilteredResultItemDetail", 1, "Cannot proceed..Error serializing the request : [{0}]", outputResXml);
                    return retVal;
                }
                if (!string.IsNullOrEmpty(outputResXml))
                {
                    SqlCommand select_cmd = new SqlCommand("sp_dm2_GetFilteredResultItemDetail");
                    select_cmd.CommandType = CommandType.StoredProcedure;
                    select_cmd.Parameters.AddWithValue("@i_ItemsXML", outputResXml);
                   
                    try
                    {
                        // doSelectCommandSet returns a DataSet, and only Tables[0] is used.
                        outputDSet = sqlBase.doSelectCommandSet(select_cmd);
                        DataTable metaTable = null;
                        if (outputDSet != null && outputDSet.Tables.Count > 0)
                        {
                            metaTable = outputDSet.Tables[0];
                        }
                        DM2ContentIndexingMsg.FilteredContainerItem filteredCItem = null; 
                        if (outputDSet != null && metaTable.Rows != null && metaTable.Rows.Count > 0)
                        {
                            // Only here does retVal become request.input. If the procedure returns
                            // no rows, the caller gets a new empty response rather than its own
                            // request.
                            retVal = (request != null) && (request.input != null) && (request.input.containerItems != null) ? request.input : retVal;
                            Dictionary<string, DM2ContentIndexingMsg.FilteredContainerItem> itemMap = GetFilteredContainerItemDict(retVal);
                            foreach (DataRow row in metaTable.Rows)
                            {
                                try
                                {
                                    object tempval = (row["CommCellNumber"] != DBNull.Value ? row["CommCellNumber"] : null);
                                    int ccn = 0;
                                    long aFileId = 0, aOffSet = 0;
                                    // The container GUID defaults to empty, so a DBNull
                                    // ContainerId gives a key starting with an underscore.
                                    string cGUID = "";
                                    if (tempval != null)
                                    {
                                        ccn = Convert.ToInt32(tempval);
                                    }
                                    tempval = (row["aFileId"] != DBNull.Value ? row["aFileId"] : null);
                                    if (tempval != null)
                                    {
                                        aFileId = Convert.ToInt64(tempval);
                                    }
                                    tempval = (row["aFileOffSet"] != DBNull.Value ? row["aFileOffSet"] : null);
                                    if (tempval != null)
                                    {
                                        aOffSet = Convert.ToInt64(tempval);
                                    }
                                    tempval = (row["ContainerId"] != DBNull.Value ? row["ContainerId"] : null);
                                    if (tempval != null)
                                    {
                                        cGUID = tempval.ToString();
                                    }
                                    tempval = (row["DocumentId"] != DBNull.Value ? row["DocumentId"] : null);
                                    string documentId = Convert.ToString(tempval);
                                    // For example, container G1, CommCell 2, aFileId 100, offset
                                    // 4096 and document D7 give the key G1_2_100_4096_D7.
                                    string key = getFilteredItemKey(cGUID, ccn, aFileId, aOffSet, documentId);
                                    filteredCItem = itemMap.ContainsKey(key) ? itemMap[key] : null;
                                    EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetFilteredResultItemDetail", 5, "itemKey = [{0}]", key);
                                    if (filteredCItem != null && filteredCItem.result != null)
                                    {
                                        filteredCItem.result.metaData = new DM2ContentIndexingMsg.GResultItemMetaData();
                                        if (row["ContainerId"] != DBNull.Value)
                                            filteredCItem.containerInfo.containerGuid = Convert.ToString(row["ContainerId"]);
                                        if (row["ResultSetId"] != DBNull.Value)
                                            filteredCItem.result.ResultItemID = Convert.ToString(row["ResultSetId"]);
                                        // The list columns are copied as raw strings here, with no
                                        // ContainerNameUtil conversion.
                                        if (row["ContainerList"] != DBNull.Value)
                                            filteredCItem.result.metaData.containerIdList = Convert.ToString(row["ContainerList"]);
                                        if (row["DBTagGUIDList"] != DBNull.Value)
                                            filteredCItem.result.metaData.DBtagIdList = Convert.ToString(row["DBTagGUIDList"]);
                                        if (row["TagGUIDList"] != DBNull.Value)
                                            filteredCItem.result.metaData.tagIdList = Convert.ToString(row["TagGUIDList"]);
                                        if (row["LHGUIDList"] != DBNull.Value)
                                            filteredCItem.result.metaData.legalHoldList = Convert.ToString(row["LHGUIDList"]);

                                        if (row["restoreStatus"] != DBNull.Value)
                                            filteredCItem.result.restoreStatus = Convert.ToInt32(row["restoreStatus"]);
                                        if (row["LegalHoldStatus"] != DBNull.Value)
                                            filteredCItem.result.metaData.legalHoldStatus = Convert.ToInt32(row["LegalHoldStatus"]);
                                        if (row["ERMStatus"] != DBNull.Value)
                                            filteredCItem.result.metaData.ermStatus = Convert.ToInt32(row["ERMStatus"]);
                                        if (row["DestinationPath"] != DBNull.Value)
                                            filteredCItem.result.metaData.destinationPath = Convert.ToString(row["DestinationPath"]);

                                        // Annotation Info
                                        // this sp provides commentsXML and comments.
                                        // XML is preferred - check if available otherwise fall back to older method.
                                        if (metaTable.Columns.Contains("Comment"))
                                        {
                                            string commentString = string.Empty;
                                            if (row["Comment"] != DBNull.Value)
                                            {
                                                commentString = Convert.ToString(row["Comment"]);
                                                // Same marker rule as GetResultItemDetail: XML
                                                // annotations fill comments, and plain text fills
                                                // comment.
                                                if (commentString != null && commentString.IndexOf("DM2ContentIndexing_GetAnnotationResp") > -1)
                                                {
                                                    object annotationResp = new DM2ContentIndexingDataContract.GetAnnotationResp();
                                                    XMLDecoder.ReadXml(commentString, annotationResp);
                                                    DM2ContentIndexingDataContract.GetAnnotationResp annResp = (DM2ContentIndexingDataContract.GetAnnotationResp)annotationResp;
                                                    if (annResp != null && annResp.comments != null)
                                                    {
                                                        filteredCItem.result.metaData.comments = annResp.comments;
                                                    }
                                                }
                                                else if (commentString != null && commentString.Length > 0)
                                                {
                                                    filteredCItem.result.metaData.comment = commentString;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetFilteredResultItemDetail", 1, "DataTable obtained calling stored proc sp_dm2_GetFilteredResultItemDetail does not contain Comment column");
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetFilteredResultItemDetail", 1, "Error processing a record returned from sp_dm2_GetFilteredResultItemDetail");
                                    EvDebugHelper.getLogger().logException("sqlResultSet::GetFilteredResultItemDetail", e);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        EvDebugHelper.getLogger().DebugLvl("sqlResultSet::GetFilteredResultItemDetail", 1, "Error executing : [sp_dm2_GetFilteredResultItemDetail]");
                        EvDebugHelper.getLogger().logException("sqlResultSet::GetFilteredResultItemDetail", e);
                    }
                }
            }
            // Returns either the caller's request.input, now carrying metadata, or the empty
            // response created at the start.
            return retVal;
        }

        /// <summary>
        /// Joins the CommCell number, aFileId, aFileOffset and trimmed documentId with underscores;
        /// a null documentId becomes empty, so 2, 100, 4096 and null give 2_100_4096_. Request
        /// items and database rows must both go through this function to match.
        /// </summary>
        private static string getItemKey(int ccn, long aFileId, long aFileOffset, string documentId)
        {
            return Convert.ToString(ccn) + "_" + Convert.ToString(aFileId) + "_" + Convert.ToString(aFileOffset) + "_" + ((documentId == null) ? "" : documentId.Trim());
        }

        /// <summary>
        /// Same as getItemKey with the container GUID in front. A null GUID becomes empty through
        /// Convert.ToString, so null, 2, 100, 4096 and D7 give _2_100_4096_D7.
        /// </summary>
        private static string getFilteredItemKey(string containerGUID, int ccn, long aFileId, long aFileOffset, string documentId)
        {
            return Convert.ToString(containerGUID) + "_" + Convert.ToString(ccn) + "_" + Convert.ToString(aFileId) + "_" + Convert.ToString(aFileOffset) + "_" + ((documentId == null) ? "" : documentId.Trim());
        }

        /// <summary>
        /// Indexes request items by getItemKey. When two items share a key, only the first is kept,
        /// so a database row fills at most that first item.
        /// </summary>
        private static Dictionary<string, DM2ContentIndexingDataContract.GResultItem> GetResultItemDict(DM2ContentIndexingDataContract.GResultItems oResultItems)
        {
            Dictionary<string, DM2ContentIndexingDataContract.GResultItem> retVal = new Dictionary<string, DM2ContentIndexingDataContract.GResultItem>();
            if (oResultItems != null && oResultItems.resultItem != null)
            {
                string key = "";
                foreach (DM2ContentIndexingDataContract.GResultItem item in oResultItems.resultItem)
                {
                    // Items with aFileId 0 or below are left out of the map, so no database row
                    // can reach them.
                    if(item.aFileId > 0)
                    {
                        key = getItemKey(item.commcellNo, item.aFileId, item.aFileOffset, item.documentId);
                        // Duplicate keys are skipped rather than added, which avoids the exception
                        // Dictionary.Add would throw.
                        if (!retVal.ContainsKey(key))
                            {
                                retVal.Add(key, item);
                            }
                    }
                }
            }
            return retVal;
        }


        /// <summary>
        /// Indexes filtered container items by getFilteredItemKey, keeping the first item for each
        /// key.
        /// </summary>
        private static Dictionary<string, DM2ContentIndexingMsg.FilteredContainerItem> GetFilteredContainerItemDict(DM2ContentIndexingMsg.GetFilterContainerItemResp oResultItems)
        {
            Dictionary<string, DM2ContentIndexingMsg.FilteredContainerItem> retVal = new Dictionary<string, DM2ContentIndexingMsg.FilteredContainerItem>();
            if (oResultItems != null && oResultItems.containerItems != null)
            {
                string key = "";
                foreach (DM2ContentIndexingMsg.FilteredContainerItem item in oResultItems.containerItems)
                {
                    // Items without a result, or with aFileId 0 or below, are not indexed.
                    if (item.result != null && item.result.aFileId > 0)
                    {
                        key = getFilteredItemKey(item.containerInfo.containerGuid, item.result.commcellNo, item.result.aFileId, item.result.aFileOffset, item.result.documentId);
                        if (!retVal.ContainsKey(key))
                        {
                            retVal.Add(key, item);
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Looks up a destination path by ResultSetID, by documentId, or by either one when both
        /// are given. Returns true and sets destPath from the first row with a non-empty path;
        /// otherwise returns false and leaves destPath as it was.
        /// </summary>
        internal bool GetDestinationPath(string inputId, ref string destPath, string documentID="")
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            SqlCommand select_stmt = null;
            bool retVal = false;
            if (documentID == null)
                documentID = "";
            log.DebugLvl("sqlResultSet::GetDestinationPath", 2, "Received input param: inputId [{0}], documentID[{1}]", inputId, documentID);
            // The query runs when at least one of the two IDs is non-empty. With both empty, the
            // method returns false without a database call.
            if (!(string.IsNullOrEmpty(inputId) && string.IsNullOrEmpty(documentID)))
            {
                bool resultSetIDUsed = false;
                bool documentIDUsed = false;
                // ISNULL turns NULL paths into '', so the in-memory filter below drops them with
                // one comparison. NOLOCK lets the read see uncommitted rows.
                string query = "select ISNULL(DestinationPath, '') AS DestinationPath from DMResultSet WITH (NOLOCK) WHERE ";
                if (!string.IsNullOrEmpty(inputId))
                {
                    query+= "ResultSetID = @ResultSetID";
                    resultSetIDUsed = true;
                }
                if (!string.IsNullOrEmpty(documentID))
                {
                    documentIDUsed = true;
                    // With both IDs the WHERE becomes ResultSetID = @ResultSetID OR documentId =
                    // @documentId, so a row matching either one counts.
                    if (resultSetIDUsed)
                    {
                        query += " OR ";
                    }
                    query += "documentId = @documentId ";
                }
                select_stmt = new SqlCommand(query);
                // Parameters are added only for the clauses actually in the query text. An extra,
                // unreferenced parameter is never sent.
                if(resultSetIDUsed)
                {
                    select_stmt.Parameters.AddWithValue("@ResultSetID", inputId);
                }
                if (documentIDUsed)
                {
                    select_stmt.Parameters.AddWithValue("@documentId", documentID);
                }
                
            }
            else
                return retVal;
            try
            {
                DataTable retTable = sqlBase.doSelectCommand(select_stmt);
                // DataTable.Select filters in memory. When several rows match, the one taken
                // depends on the order the query returned them in, since it has no ORDER BY.
                DataRow[] dRow = retTable.Select("DestinationPath <> ''");
                if (dRow != null && dRow.Length > 0)
                {
                    destPath = Convert.ToString(dRow[0][dmResultSet.Columns.DestinationPath.ToString()]);
                    retVal = true;
                }     
            }
            catch (Exception e)
            {
                log.DebugLvl("sqlResultSet::GetDestinationPath", 1, "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                log.DebugLvl("sqlResultSet::GetDestinationPath", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                retVal = false;
            }
            log.DebugLvl("sqlResultSet::GetDestinationPath", 5, "Return Value and Destination Path for inputId [{0}], Return Value [{1}], Destination Path [{2}]", inputId, retVal, destPath);
            return retVal;
        }

        /// <summary>
        /// Copies the first row returned by sp_dm2_GetResultItemStatus into values as column-name
        /// to string pairs. Returns true only when such a row exists and every pair was added.
        /// </summary>
        internal bool GetInfoFromDMResultSet(string commcellId, string aFileId, string aFileOffset, string containerId, Dictionary<string, string> values)
        {
            bool bRetVal = false;
            try
            {
                SqlCommand select_cmd = new SqlCommand("sp_dm2_GetResultItemStatus");
                select_cmd.CommandType = CommandType.StoredProcedure;
                // The IDs are passed as the strings received. Any conversion to the procedure's
                // parameter types happens on the server.
                select_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.aFileID.ToString(), aFileId);
                select_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.aFileOffset.ToString(), aFileOffset);
                select_cmd.Parameters.AddWithValue("@i_" + dmResultSet.Columns.CommCellNumber.ToString(), commcellId);
                select_cmd.Parameters.AddWithValue("@i_" + dmContainer.Columns.ContainerID.ToString(), containerId);

                DataSet ds = sqlBase.doSelect(select_cmd);

                DataTable retTable = null;
                if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                {
                    retTable = ds.Tables[0];
                }

                if (retTable != null && retTable.Rows != null && retTable.Rows.Count > 0)
                {
                    DataRow retRow = retTable.Rows[0];
                    if (retRow != null)
                    {
                        foreach (DataColumn dc in retTable.Columns)
                        {
                            // Dictionary.Add throws on a key already present, so values should be
                            // empty on entry. Such a throw is caught below and returns false,
                            // after some entries may already have been added. A DBNull cell
                            // becomes an empty string.
                            values.Add(dc.ColumnName, retRow[dc.ColumnName].ToString());
                        }
                        bRetVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                EvDebugHelper.getLogger().DebugLvl("sqlResultSet::UpdateRestoreStatus", 1
                    , "Unable to fetch the info for CommcellId:[{0}], aFileId:[{1}], aFileOffset:[{2}], exception:[{3}]"
                    , commcellId
                    , aFileId
                    , aFileOffset
                    , e);
            }
            return bRetVal;
        }

        /// <summary>
        /// Executes the stored procedures passing XML to them and returns the row of 0 th column and result set
        /// </summary>
        /// <param name="req"></param>
        /// <param name="storedProc"></param>
        /// <returns></returns>
        private string ExecuteSPWithXML(object req, string storedProc, Hashtable argsToStoreProcedure)
        {
            // Returns null on a serialization failure, an empty result or a database error.
            // Otherwise it returns the first column of the first row.
            string strRetVal = null;
            DataTable dtTemp = null;
            string xmlString = string.Empty;

            // A null req skips encoding, and no @i_inputXML parameter is sent. The procedure is
            // still called with only the extra arguments.
            if (req != null)
            {
                try
                {
                    xmlString = XMLEncoder.encode(req);
                }
                catch (Exception e)
                {
                    EvDebugHelper.getLogger().DebugLvl("sqlResultSet::ExecuteSPWithXML", 1, "Cannot proceed..Error serializing the request : [{0}]", xmlString);
                    EvDebugHelper.getLogger().logException("sqlResultSet::ExecuteSPWithXML", e);
                    return strRetVal; 
                }   
            }
            // The level check avoids building a potentially large message when level 5 is not
            // enabled.
            if (EvDebugHelper.getLogger().GetLogLevel() >= 5)
                EvDebugHelper.getLogger().DebugLvl("sqlResultSet::ExecuteSPWithXML", 5, "The Request : [{0}]", xmlString);
            string sp = storedProc;
            try
            {
                SqlCommand select_cmd = new SqlCommand(sp);
                select_cmd.CommandType = CommandType.StoredProcedure;

                if (argsToStoreProcedure != null && argsToStoreProcedure.Keys.Count > 0)
                {
                    // Hashtable keys are used as parameter names exactly as given, so callers pass
                    // the full @i_ name. Their enumeration order does not matter, because stored
                    // procedure parameters bind by name.
                    foreach (string key in argsToStoreProcedure.Keys)
                    {
                        select_cmd.Parameters.AddWithValue(key, argsToStoreProcedure[key]);
                    }
                }
                // The XML parameter is added last and only when encoding produced text.
                if (!string.IsNullOrEmpty(xmlString))
                {
                    select_cmd.Parameters.AddWithValue("@i_inputXML", xmlString);
                }

                dtTemp = sqlBase.doSelectCommand(select_cmd);

                if (dtTemp != null && dtTemp.Rows != null && dtTemp.Rows.Count > 0)
                {
                    // This is a direct cast, so a non-string or DBNull first cell throws
                    // InvalidCastException. The catch below turns that into a null return.
                    strRetVal = (string)dtTemp.Rows[0][0];
                }
            }
            catch (Exception e)
            {
                EvDebugHelper.getLogger().DebugLvl("sqlResultSet::ExecuteSPWithXML", 1, "Error executing : [{0}]", sp);
                EvDebugHelper.getLogger().logException("sqlResultSet::ExecuteSPWithXML", e);
            }
            if (EvDebugHelper.getLogger().GetLogLevel() >= 5)
                EvDebugHelper.getLogger().DebugLvl("sqlResultSet::ExecuteSPWithXML", 5, "The response returned :[{0}]", strRetVal);
            return strRetVal;
        }

        internal string InsertRetrieveRequestInfo(DM2ContentIndexingDataContract.GResultItem item, int attribute, string containerGUID, string restoreUserGuid, string restoreTime)
        {
            // The keys resolve to @i_ContainerID, @i_userGuid, @i_Attribute and @i_RestoreTime.
            // The user key is a fixed string, and Format without arguments just returns it.
            string containerGUIDKey = string.Format("@i_{0}", dmContainer.Columns.ContainerID.ToString());
            string restoreUserGuidKey = string.Format("@i_userGuid");
            string attributeKey = string.Format("@i_{0}", dmContainer.Columns.Attribute.ToString());
            string restoreTimeKey = string.Format("@i_{0}", dmResultSet.Columns.RestoreTime.ToString());
            Hashtable storedProcParams = new Hashtable();
            storedProcParams.Add(containerGUIDKey, containerGUID);
            storedProcParams.Add(restoreUserGuidKey, restoreUserGuid);
            storedProcParams.Add(attributeKey, attribute);
            storedProcParams.Add(restoreTimeKey, restoreTime);

            return ExecuteSPWithXML(item, "sp_dm2_AddResultSet", storedProcParams);
        }

        /// <summary>
        /// With an empty list, returns ResultSet for every row of DMResultSetInfo; otherwise only
        /// rows whose ResultSetID appears in the list. There is no try block, so failures reach the
        /// caller.
        /// </summary>
        public DataTable getResultSetInfo(string resultSetIdList)
        {
            DataTable retVal = null;
            SqlCommand select_cmd = null;
            if (string.IsNullOrEmpty(resultSetIdList))
            {
                select_cmd = new SqlCommand("select ResultSet from DMResultSetInfo");
            }
            else
            {
                // The list is split on the server by dbo.splitStringToTable, so the whole list
                // travels as one parameter.
                select_cmd = new SqlCommand(" select ResultSet from DMResultSetInfo where ResultSetID in (select * from dbo.splitStringToTable(@resultSetIdList)) ");
                select_cmd.Parameters.AddWithValue("@resultSetIdList", resultSetIdList);
            }
            retVal = sqlBase.doSelectCommand(select_cmd);
            return retVal;
        }

        /// <summary>
        /// Returns one page of ResultSet values for a container, numbered in descending ResultSetId
        /// order. stIndex and endIndex are 1-based and inclusive, so 1 and 50 return the first 50
        /// rows of that order.
        /// </summary>
        public DataTable getResultSetInfoForContainerId(string containerId, long stIndex, long endIndex)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            try{
                // An empty ID returns null, the same value as a failure, so callers cannot tell
                // the two apart.
                if (string.IsNullOrEmpty(containerId))
                {
                    log.DebugLvl("sqlResultSet::getResultSetInfoForContainerId", 1, "ContainerId is null. Operation cancelled");
                    return null;
                }
                log.DebugLvl("sqlResultSet::getResultSetInfoForContainerId", 5, "Received input param: resultSetId [{0}], startIndex [{1}] endIndex [{2}]", containerId, stIndex, endIndex);
                string query = "";
                // ROW_NUMBER starts at 1. The inner query skips container items whose Attribute
                // has the 4 bit set, the same rule the count queries use.
                query = string.Format("WITH [OrdereddmResultSetInfo] AS " +
                                                            "( SELECT ResultSet, " +
                                                            "ROW_NUMBER() OVER (ORDER BY ResultSetId DESC) AS RowNumber " +
                                                            "FROM DMResultSetInfo " +
                                                            "WHERE ResultSetID in " +
                                                            "( SELECT ResultSetID FROM DMContainerItem WHERE ContainerID = @containerId AND (Attribute&4)=0) " +
                                                            ") " +
                                                            "SELECT ResultSet " +
                                                            "FROM [OrdereddmResultSetInfo] " +
                                                            "WHERE RowNumber BETWEEN @stIndex AND @endIndex"
                                                          );
                SqlCommand stmt = new SqlCommand(query);
                stmt.CommandType = CommandType.Text;
                stmt.Parameters.AddWithValue("@containerId", containerId);
                stmt.Parameters.AddWithValue("@stIndex", stIndex);
                stmt.Parameters.AddWithValue("@endIndex", endIndex);
                return sqlBase.doSelectCommand(stmt);

            }
            catch (Exception e)
            {
                log.logException("sqlResultSet::getResultSetInfoForContainerId", e);
            }
            return null;
        }

        /// <summary>
        /// Counts the non-null ResultSet values in DMResultSetInfo for the container's items with
        /// the Attribute 4 bit clear. Returns 0 for an empty ID, a NULL count or an error.
        /// </summary>
        public long getResultSetCountInfoForContainerId(string containerId)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            long totalElementInContainer = 0;
            try
            {

                if (string.IsNullOrEmpty(containerId))
                {
                    log.DebugLvl("sqlResultSet::getResultSetInfoForContainerId", 1, "ContainerId is null. Operation cancelled");
                    return 0;
                }
                log.DebugLvl("sqlResultSet::getResultSetInfoForContainerId", 5, "Received input param: resultSetId [{0}]", containerId);
                string query = "";
                // COUNT(ResultSet) skips rows whose ResultSet is NULL.
                query = "Select COUNT(ResultSet) from DMResultSetInfo where ResultSetID in ( "+
                                                                                                                           "select ResultSetID from DMContainerItem where ContainerID = @containerId AND (Attribute&4)=0" +
                                                                                                                           ")";
                SqlCommand stmt = new SqlCommand(query);
                stmt.CommandType = CommandType.Text;
                stmt.Parameters.AddWithValue("@containerId", containerId);
                DataTable retVal = sqlBase.doSelectCommand(stmt);
                if ((retVal != null) && (retVal.Rows != null) && (retVal.Rows.Count > 0))
                {
                    // The DBNull check keeps 0 rather than letting Convert throw.
                    if (retVal.Rows[0][0] != DBNull.Value)
                        totalElementInContainer = Convert.ToInt64(retVal.Rows[0][0].ToString());
                }

            }
            catch (Exception e)
            {
                log.logException("sqlResultSet::getResultSetInfoForContainerId", e);
            }
            log.DebugLvl("sqlResultSet::getResultSetInfoForContainerId", 4, "Total Elements in Container : [{0}]", totalElementInContainer);
            return totalElementInContainer;
        }

        /// <summary>
        /// Uses the same path checks as the other bulk methods. Here doCommand's boolean is
        /// returned, so false can come from the procedure call as well as from a bad path or an
        /// exception.
        /// </summary>
        public bool UpdateERMStatusBulk(string dataFilePath)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            bool bRetVal = false;
            if ((dataFilePath == null) || (dataFilePath == string.Empty))
            {
                log.DebugLvl("sqlResultSet::UpdateERMStatusBulk", 5, "Returning from here as filepath is incorrect.");
                return bRetVal;
            }

            FileInfo fi = new FileInfo(dataFilePath);

            if (!fi.Exists)
            {
                log.DebugLvl("sqlResultSet::UpdateERMStatusBulk", 5, "Returning from here as file does not exist.");
                log.DebugLvl("sqlResultSet::UpdateERMStatusBulk", 5, "Received Parameters: dataFilePath[{0}]", dataFilePath);
                return bRetVal;
            }

            try
            {
                SqlCommand select_cmd = new SqlCommand("sp_dm2_UpdateERMStatusBulk");
                select_cmd.CommandType = CommandType.StoredProcedure;

                select_cmd.Parameters.AddWithValue("@i_DataFilePath", dataFilePath);
                // The null connection leaves the choice of connection to doCommand.
                bRetVal=sqlBase.doCommand(select_cmd, null);
                
            }
            catch (Exception e)
            {
                log.logException("sqlResultSet::UpdateERMStatusBulk", e);
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Sends the XML and the review set list to sp_dm2_GetResultItemNotInAnyContainer and
        /// returns its table. Exceptions give null.
        /// </summary>
        public DataTable getResultItemNotInReviewSet(string iXml, string reviewSetList)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            try{
                 // Null or empty inputs become empty strings, so both parameters always carry a
                 // value.
                 if (string.IsNullOrEmpty(iXml))
                    iXml = string.Empty;

                 if (string.IsNullOrEmpty(reviewSetList))
                     reviewSetList = string.Empty;

                log.DebugLvl("sqlResultSet::getResultItemNotInReviewSet", 5, "Received input param: iXml [{0}], reviewSetList[{1}]", iXml, reviewSetList);

                SqlCommand stmt = new SqlCommand("sp_dm2_GetResultItemNotInAnyContainer");
                stmt.CommandType = CommandType.StoredProcedure;
                stmt.Parameters.AddWithValue("@i_Xml", iXml);
                stmt.Parameters.AddWithValue("@i_ReviewSetList", reviewSetList);

                return sqlBase.doSelectCommand(stmt);

            }
            catch (Exception e)
            {
                log.logException("sqlResultSet::getResultItemNotInReviewSet", e);
            }
            return null;
        }

        /// <summary>
        /// Numbers every DMResultSet row with a non-empty DestinationPath in ascending path order,
        /// and returns the distinct paths whose row number lies between stOffset and endOffset
        /// inclusive. Numbering happens before DISTINCT, so a range of 100 rows can return fewer
        /// than 100 paths when a path repeats.
        /// </summary>
        internal static DataTable GetFilePaths(long stOffset, long endOffset)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();

            DataTable dtRetVal = null;
            try
            {
                string sqlText = string.Empty;
                // string.Format has no arguments here. The offsets are bound as @stOffset and
                // @endOffset parameters.
                sqlText = string.Format("WITH [dm2_GetResultSet] AS " +
                                        "(SELECT DestinationPath, " +
                                        "ROW_NUMBER() OVER (ORDER BY DestinationPath ASC) AS RowNumber FROM [DMResultSet] WITH (READUNCOMMITTED) WHERE LEN(ISNULL(DestinationPath, '')) > 0) " +
                                        "SELECT DISTINCT DestinationPath FROM [dm2_GetResultSet] WHERE RowNumber BETWEEN @stOffset AND @endOffset");
                SqlCommand select_cmd = new SqlCommand(sqlText);
                select_cmd.CommandType = CommandType.Text;
                select_cmd.Parameters.AddWithValue("@stOffset", stOffset);
                select_cmd.Parameters.AddWithValue("@endOffset", endOffset);

                dtRetVal = sqlBase.doSelectCommand(select_cmd);
            }
            catch (Exception e)
            {
                log.Error("sqlResultSet::GetFilePaths",
                    "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                log.DebugLvl("sqlResultSet::GetFilePaths", 3,
                    "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    log.Error("sqlResultSet::GetFilePaths",
                        "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    log.DebugLvl("sqlResultSet::GetFilePaths", 3,
                        "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }
            }
            return dtRetVal;
        }

        /// <summary>
        /// Counts rows with a non-empty DestinationPath, duplicates included. That is the same set
        /// GetFilePaths numbers, so the count is the highest row number it can return.
        /// </summary>
        internal static long GetFilePathsCount()
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            long retVal = 0;
            string sqlText = string.Empty;
            sqlText = string.Format("SELECT count(DestinationPath) FROM [DMResultSet] WITH (READUNCOMMITTED) WHERE LEN(ISNULL(DestinationPath, '')) > 0");

            log.DebugLvl("sqlResultSet::GetFilePathsCount", 5, "Statement : [{0}]", sqlText);
            
            // The statement has no parameters and is run through doSafeSelect as plain text.
            DataTable dtRetVal = sqlBase.doSafeSelect(sqlText);
            if ((dtRetVal != null) && (dtRetVal.Rows != null) && (dtRetVal.Rows.Count > 0))
            {
                if (dtRetVal.Rows[0][0] != DBNull.Value)
                {
                    retVal = Convert.ToInt64(dtRetVal.Rows[0][0].ToString());
                }
            }
            log.DebugLvl("sqlResultSet::GetFilePathsCount", 3, "Total count : [{0}]", retVal);
            return retVal;
        }

        /// <summary>
        /// Resets the rows of one restore job if it has sat long enough. For a positive job ID, it
        /// clears status, job ID, restore user and destination path on that job's rows whose status
        /// is not 4. This happens only when the latest RestoreTime among those rows is older than
        /// the DMSetting RESET_TIME_IN_DMRESULTSET_IN_HOURS value, or 24 hours when that setting is
        /// absent.
        /// </summary>
        internal bool ResetRestoreJobIDAndRestoreStatus(int restoreJobId)
        {
            string funcName = "sqlResultSet:ResetRestoreJobIDAndRestoreStatus";
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            bool bRetVal = false;
            try
            {
                log.DebugLvl(funcName, 3,"RestoreJobId : [{0}]",restoreJobId);
                string strCommand = string.Empty;
                // Zero or negative job IDs do nothing and return false. In the format, {0} is
                // RestoreStatus, {1} RestoreJobID, {2} the job ID, {3} RestoreTime, {4}
                // RestoreUserGUID and {5} DestinationPath. For example, job 57 whose newest
                // RestoreTime was 30 hours ago, with no setting row, gives DATEDIFF 30 > 24 and is
                // reset; at 20 hours nothing changes.
                if (restoreJobId > 0)
                {
                    // Modifying the behavior such that non restored items in DMResultSet shall get cleaned up after 24 hours
                    strCommand = string.Format("UPDATE DMResultSet SET {0} = 0 , {1}= 0 , {4} = '' , {5} ='' \r\n" +
                        "WHERE {1} = {2} and {0} <> 4 and\tDATEDIFF(HOUR,(SELECT TOP 1 MAX(A.{3}) FROM DMResultSet A WHERE A.{1}= {2} AND A.{0} <> 4 ),GETDATE()) > \r\n"+
	                    "\tISNULL((SELECT CONVERT(INT,S.SettingValue) FROM DMSetting AS S \r\n"+
		                "\t\tWHERE S.SettingName = 'RESET_TIME_IN_DMRESULTSET_IN_HOURS'),24)"
						,dmResultSet.Columns.RestoreStatus.ToString()
                        ,dmResultSet.Columns.RestoreJobID.ToString()
                        , restoreJobId
                        , dmResultSet.Columns.RestoreTime.ToString()
                        , dmResultSet.Columns.RestoreUserGUID.ToString()
                        , dmResultSet.Columns.DestinationPath.ToString()
                        );

                    // The job ID is an int formatted into the text, so the statement has no
                    // parameters. doCommand's result becomes the return value.
                    bRetVal = sqlBase.doCommand(new SqlCommand(strCommand) { CommandType = CommandType.Text });
                }
            }
            catch (Exception e)
            {
                log.logException(funcName, e);
                bRetVal = false;
            }
            return bRetVal;
        }
        /// <summary>
        /// Runs sp_dm2_GetResultSetWithGrouping with the XML from getItems and writes the results
        /// back onto that same object: the result table, two counts and two grouping XML strings.
        /// Returns false only when an exception is thrown; empty XML returns true without a call.
        /// </summary>
        internal bool GetResultSetWithGrouping(dmResultSet.GetItems getItems)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            bool bRetVal = true;
            try
            {
                // An exception from GetXMLString is caught below as well, returning false.
                string resultItemXml = getItems.GetXMLString(); 
                if (!string.IsNullOrEmpty(resultItemXml))
                {
                    SqlCommand select_cmd = new SqlCommand("sp_dm2_GetResultSetWithGrouping");
                    select_cmd.CommandType = CommandType.StoredProcedure;
                    select_cmd.Parameters.AddWithValue("@i_XML", resultItemXml);

                    // The output parameters get initial values and an Output direction before
                    // execution; their values are read only after the call.
                    SqlParameter resultItemsCountParam = new SqlParameter("@o_resultItemsCount", SqlDbType.BigInt);
                    resultItemsCountParam.Value = 0;
                    resultItemsCountParam.Direction = ParameterDirection.Output;
                    select_cmd.Parameters.Add(resultItemsCountParam);

                    SqlParameter groupingCountParam = new SqlParameter("@o_groupingCount", SqlDbType.BigInt);
                    groupingCountParam.Value = 0;
                    groupingCountParam.Direction = ParameterDirection.Output;
                    select_cmd.Parameters.Add(groupingCountParam);

                    // Size -1 declares NVARCHAR(MAX), so grouping XML of any length comes back
                    // whole.
                    SqlParameter localGroupingXmlParam = new SqlParameter("@o_localGroupingXml", SqlDbType.NVarChar, -1);
                    localGroupingXmlParam.Value = string.Empty;
                    localGroupingXmlParam.Direction = ParameterDirection.Output;
                    select_cmd.Parameters.Add(localGroupingXmlParam);

                    SqlParameter groupingXmlParam = new SqlParameter("@o_groupingXml", SqlDbType.NVarChar, -1);
                    groupingXmlParam.Value = string.Empty;
                    groupingXmlParam.Direction = ParameterDirection.Output;
                    select_cmd.Parameters.Add(groupingXmlParam);

                    DateTime initialTime = DateTime.Now;
                    // The table is stored on getItems before the outputs are read, so it is kept
                    // even if reading them fails.
                    getItems.resultItemsTable = sqlBase.doSelectCommand(select_cmd, true);
                    DateTime finalTime = DateTime.Now;
                    TimeSpan t = finalTime - initialTime;
                    log.DebugLvl("sqlResultSet::Select", 2, "Time taken by sp_dm2_GetResultSetWithGrouping : [{0}]ms",
                        t.TotalMilliseconds);
                    long parseLong = 0;
                    // The counts are parsed through strings. A DBNull output gives an empty
                    // string, fails TryParse and leaves the earlier value on getItems.
                    if (resultItemsCountParam != null && resultItemsCountParam.Value != null && long.TryParse(resultItemsCountParam.Value.ToString(), out parseLong))  getItems.o_resultItemsCount = parseLong;
                    parseLong = 0;
                    if (groupingCountParam != null && groupingCountParam.Value != null && long.TryParse(groupingCountParam.Value.ToString(), out parseLong)) getItems.o_groupingCount = parseLong;
                    // This is a direct string cast, so a DBNull output throws into the catch and
                    // the method returns false, although the table is already set.
                    if (localGroupingXmlParam != null) getItems.o_localGroupingXml = (string)localGroupingXmlParam.Value;
                    if (groupingXmlParam != null) getItems.o_groupingXml = (string)groupingXmlParam.Value;
                    log.DebugLvl("sqlResultSet::Select", 3, 
                        "Total Count : ResultItem -- [{0}], GroupingItems -- [{1}]", getItems.o_resultItemsCount, getItems.o_groupingCount);
                    DataTable retTable = getItems.resultItemsTable;
                    if ((retTable != null) && (retTable.Rows != null) && (retTable.Rows.Count > 0))
                    {
                        // Same disk check and reset as GetResultSet applies to the grouped
                        // results.
                        UpdateRestoreStatus(retTable);
                    }
                }
            }
            catch (Exception e)
            {
                log.logException("sqlResultSet::Select", e);
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Sends a file path list to sp_dm2_getPruneFileList. An empty list returns an empty table,
        /// and an exception returns null.
        /// </summary>
        internal DataTable GetPruneFileList(string filePathList)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            try
            {
                // The empty table here lets callers tell "nothing asked" from the null returned on
                // failure.
                if (string.IsNullOrEmpty(filePathList))
                {                    
                    return new DataTable();
                }
             
                SqlCommand select_cmd = new SqlCommand("sp_dm2_getPruneFileList");
                select_cmd.CommandType = CommandType.StoredProcedure;
                select_cmd.Parameters.AddWithValue("@i_filePathList", filePathList);
                
                return sqlBase.doSelectCommand(select_cmd);

            }
            catch (Exception e)
            {
                log.logException("sqlResultSet::GetPruneFileList", e);
            }
            return null;
        }

        /// <summary>
        /// Returns ContainerID and ResultSetID pairs for container items whose Attribute equals 16
        /// and whose result set's RestoreTime is more than nHrs hours old.
        /// </summary>
        internal DataTable GetPruneForRecallFramework(int nHrs)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            try
            {
                // Zero or negative hours fall back to 72, so a call with 0 selects items restored
                // more than three days ago.
                if (nHrs <=0)
                    nHrs = 72; //3 * 24

                string query = string.Empty;
                // nHrs is an int and the column names come from enums, so the text is built by
                // Format and run without parameters.
                query = string.Format("SELECT CI.{0},CI.{1} FROM DMContainerItem AS CI WITH (NOLOCK) \r\n" +
                    "                    WHERE CI.{2} = 16\r\n" +
                    "                    AND EXISTS ( SELECT RS.{3} FROM DMResultSet AS RS WITH (NOLOCK) \r\n" +
                    "                        \tWHERE RS.{3} = CI.{1} AND DATEDIFF(HOUR,{4},GETDATE())>{5})", 
                    dmResultSet.DMContainerItem.ContainerID.ToString(),
                    dmResultSet.DMContainerItem.ResultSetID.ToString(),
                    dmResultSet.DMContainerItem.Attribute.ToString(),    
                    dmResultSet.Columns.ResultSetID.ToString(),
                    dmResultSet.Columns.RestoreTime.ToString(),
                    nHrs);
                return sqlBase.doSafeSelect(query);

            }
            catch (Exception e)
            {
                log.logException("sqlResultSet::GetPruneForRecallFramework", e);
            }
            return null;
        }

        /// <summary>
        /// Passes a container GUID list to sp_dm2_PruneReviewSets and returns doCommand's result.
        /// It logs the elapsed time at level 1.
        /// </summary>
        internal bool PruneReviewSets(string containerguidList)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            bool bRetVal = true;
            try
            {
                SqlCommand select_cmd = new SqlCommand("sp_dm2_PruneReviewSets");
                select_cmd.CommandType = CommandType.StoredProcedure;
                select_cmd.Parameters.AddWithValue("@i_ContainerGuid", containerguidList);
                // CommandTimeout is in seconds, so 6000 allows the prune about 100 minutes before
                // ADO.NET cancels it.
                select_cmd.CommandTimeout = 6000;
                DateTime initialTime = DateTime.Now;
                bRetVal = sqlBase.doCommand(select_cmd);
                DateTime finalTime = DateTime.Now;
                TimeSpan t = finalTime - initialTime;
                log.DebugLvl("sqlResultSet::PruneReviewSets", 1, "Time taken by sp_dm2_PruneReviewSets : [{0}]ms",
                    t.TotalMilliseconds);
            }
            catch (Exception e)
            {
                log.logException("sqlResultSet::PruneReviewSets", e);
                bRetVal = false;
            }
            return bRetVal;
        }
        
        /// <summary>
        /// Runs sp_dm2_PruneItemsToSyncWithIndexing through an EXEC text statement via
        /// doSafeSelect.
        /// </summary>
        internal bool PruneItemsSyncWithIndex() 
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            bool bRetVal = true;
            try
            {
                string sqlText = string.Empty;
                sqlText = string.Format("EXEC sp_dm2_PruneItemsToSyncWithIndexing");

                // The returned table is discarded, so true means only that no exception reached
                // this method.
                sqlBase.doSafeSelect(sqlText);

            }
            catch (Exception e)
            {
                log.logException("sqlResultSet::PruneItemsSyncWithIndex", e);
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Passes a container GUID list to sp_dm2_PruneOrphanReviewSetsAndResultItems. The
        /// procedure's message is returned through outputMessage, and the result is doCommand's
        /// boolean.
        /// </summary>
        internal bool PruneOrphanReviewSetsAndResultItems(string containerGuidList, ref string outputMessage)
        {
            string funcName = "PruneOrphanReviewSetsAndResultItems";
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            bool bRetVal = true;
            try
            {
                log.DebugLvl(funcName, 2, "List of conainerGuid passed : [{0}]", containerGuidList);
                SqlCommand select_cmd = new SqlCommand("sp_dm2_PruneOrphanReviewSetsAndResultItems");
                select_cmd.CommandType = CommandType.StoredProcedure;
                select_cmd.Parameters.AddWithValue("@i_ContainerGuids", containerGuidList);

                // Size -1 makes the message NVARCHAR(MAX), so a long message is not cut off.
                SqlParameter paramErrMsg = new SqlParameter("@o_OutputMessage", SqlDbType.NVarChar, -1);
                paramErrMsg.Value = string.Empty;
                paramErrMsg.Direction = ParameterDirection.Output;
                select_cmd.Parameters.Add(paramErrMsg);

                select_cmd.CommandTimeout = 6000;
                DateTime initialTime = DateTime.Now;
                bRetVal = sqlBase.doCommand(select_cmd);
                // The message is read after doCommand returns. A DBNull value makes the string
                // cast throw, and the catch then sets the return to false.
                if (paramErrMsg != null)
                    outputMessage = (string)paramErrMsg.Value;
                DateTime finalTime = DateTime.Now;
                TimeSpan t = finalTime - initialTime;
                log.DebugLvl(funcName, 2, "Time taken by sp_dm2_PruneOrphanReviewSetsAndResultItems : [{0}]ms",
                    t.TotalMilliseconds);
            }
            catch (Exception e)
            {
                log.logException(funcName, e);
                bRetVal = false;
            }
            return bRetVal;
        }
        #endregion

    }

    #endregion
}
