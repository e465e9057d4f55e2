/*
 * Reads and writes the table of legal hold items queued for backup. It builds SqlCommand objects,
 * mostly stored procedure calls plus a few inline queries, and runs them through the doCommand,
 * doSelectCommand and doSafeSelect helpers inherited from sqlBase. Most methods catch exceptions,
 * log the exception and any inner exception, and report failure through their return value: false,
 * 0, an empty table or null, depending on the method. Deleting by legal hold name first resolves
 * the CompPolicyID through dmLegalHold. Rows written by InsertXMLFileInfo have empty ContainerID
 * and ResultSetID, so GetFilePathsCount and GetFilePaths select them and can page through them by
 * row number.
 */
#region Using directives

using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Xml.Serialization;
using System.IO;

using DM2WebLib;
using DM2WebLib.Utils;

#endregion

namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// Each method builds its own command and keeps no state between calls, so methods can be
    /// called in any order on one instance.
    /// </summary>
    internal sealed class sqlLegalHoldItemsToBackup : sqlBase
    {
        #region Constructors

        /// <summary>
        /// Creates an instance with no column values set, for callers that only run the query and
        /// command methods.
        /// </summary>
        internal sqlLegalHoldItemsToBackup()
            : base()
        {
        }

        /// <summary>
        /// Copies column values from another record into this one, for every name in the
        /// dmLegalHoldItemsToBackup.Columns enum.
        /// </summary>
        internal sqlLegalHoldItemsToBackup(dbBase v)
            : base()
        {
            // Using the enum names as keys means a column is copied only if it has a member in
            // that enum; values stored under any other key in v are ignored.
            string[] ss = Enum.GetNames(typeof(dmLegalHoldItemsToBackup.Columns));

            foreach (string s in ss)
            {
                // Null values are skipped, so a column missing from v keeps whatever this instance
                // already holds rather than being set to null.
                if (v[s] != null) this[s] = v[s];
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Hands a list file to a stored procedure for bulk loading and returns true once the call
        /// returns without throwing. False comes only from the empty-path check, the missing-file
        /// check or an exception.
        /// </summary>
        internal bool BulkInsertItemsToBackupList(string listFileName)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // A null or empty path is rejected before FileInfo is built, because the FileInfo
            // constructor throws on an empty string.
            if (listFileName == null || listFileName == string.Empty)
            {
                logger.DebugLvl("sqlLegalHoldItemsToBackup::BulkInsertItemsToBackupList", 5,
                    "Returning from here as filepath is incorrect.");
                return false;
            }

            // The existence check runs on the machine this process runs on, while the path itself
            // is passed to the database as a plain string.
            System.IO.FileInfo fi = new System.IO.FileInfo(listFileName);
            if (!fi.Exists)
            {
                logger.DebugLvl("sqlLegalHoldItemsToBackup::BulkInsertItemsToBackupList", 5,
                        "Returning from here as file does not exist.");
                logger.DebugLvl("sqlLegalHoldItemsToBackup::BulkInsertItemsToBackupList", 5,
                          "Received Parameters: listFileName[{0}]",
                          listFileName.ToString());
                return false;
            }

            try
            {
                // Only the path travels to the server; the file contents are not read here.
                string updateCmd = "sp_dm2_AddLegalHoldItemsToBackupBulk";

                SqlCommand cmd = new SqlCommand(updateCmd);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_DataFilePath", listFileName);
                doCommand(cmd);
            }
            catch (Exception e)
            {
                logger.Error("sqlLegalHoldItemsToBackup::BulkInsertItemsToBackupList",
                        "Failed to execute the command [sp_dm2_AddLegalHoldItemsToBackupBulk].");
                logger.Error("sqlLegalHoldItemsToBackup::BulkInsertItemsToBackupList",
                            "Exception [{0}]. Error message ...\n\t{1}",
                            e.GetType(), e.Message);
                logger.DebugLvl("sqlLegalHoldItemsToBackup::BulkInsertItemsToBackupList", 3,
                            "Exception [{0}] stack trace \n{1}",
                            e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlLegalHoldItemsToBackup::BulkInsertItemsToBackupList",
                            "InnerException is [{0}]. Error message ...\n\t{1}",
                            e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlLegalHoldItemsToBackup::BulkInsertItemsToBackupList", 3,
                            "InnerException [{0}] stack trace \n{1}",
                            e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                // Errors are logged at the error level with the message, and stack traces only at
                // debug level 3, for both the exception and its inner exception.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the TotalSizeKB value from the first row of the stored procedure's result, or 0
        /// when no row comes back or the call throws.
        /// </summary>
        internal double GetLegalHoldItemsSize(string CompPolicyID, string backupStatus)
        {
            double size = 0;
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldItemsSize",
                             5,
                            "Received parameters: LegalHoldId [{0}], backupStatus [{1}]",
                            CompPolicyID, backupStatus);
            // Starts as an empty table, so a successful call that returns nothing still reaches
            // the row check below.
            DataTable dt = new DataTable();
            try
            {

                string selectCmd = "sp_dm2_GetLegalHoldItemsSize";
                SqlCommand cmd = new SqlCommand(selectCmd);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_CompPolicyID", CompPolicyID);
                cmd.Parameters.AddWithValue("@i_backupStatus", backupStatus);
                dt = doSelectCommand(cmd);
            }
            catch (Exception e)
            {
                logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldItemsSize",
                       "Failed to execute the command [sp_dm2_GetLegalHoldItemsSize].");
                logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldItemsSize",
                           "Exception [{0}]. Error message ...\n\t{1}",
                           e.GetType(), e.Message);
                logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldItemsSize", 3,
                           "Exception [{0}] stack trace \n{1}",
                           e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldItemsSize",
                           "InnerException is [{0}]. Error message ...\n\t{1}",
                           e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldItemsSize", 3,
                           "InnerException [{0}] stack trace \n{1}",
                           e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                // Setting the table to null on failure sends control to the branch below that
                // yields 0.
                dt = null;
            }
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                size = Convert.ToDouble(dt.Rows[0]["TotalSizeKB"].ToString());
            }
            else
                size = 0;
            return size;
        }

        /// <summary>
        /// Asks the stored procedure to move a legal hold's failed items for one container and
        /// user, returning false only if the call throws.
        /// </summary>
        internal bool MoveFailedLegalHoldItems(string LegalHoldId, string ContainerID, string UserGUID)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("sqlLegalHoldItemsToBackup::MoveFailedLegalHoldItems",
                            5,
                            "Received parameters: LegalHoldId [{0}], ContainerId [{1}], UserGUID [{2}]",
                            LegalHoldId, ContainerID, UserGUID);
            try
            {
                string updateCmd = "sp_dm2_MoveFailedLegalHoldItems";

                SqlCommand cmd = new SqlCommand(updateCmd);
                cmd.CommandType = CommandType.StoredProcedure;
                // Parameter names are built from the MoveFailedLegalHoldItems_Columns enum names,
                // so this one becomes @i_CompPolicyId. Renaming an enum member renames the
                // parameter sent to the procedure.
                cmd.Parameters.AddWithValue("@i_" + dmLegalHoldItemsToBackup.MoveFailedLegalHoldItems_Columns.CompPolicyId.ToString(), LegalHoldId);
                cmd.Parameters.AddWithValue("@i_" + dmLegalHoldItemsToBackup.MoveFailedLegalHoldItems_Columns.ContainerId.ToString(), ContainerID);
                cmd.Parameters.AddWithValue("@i_" + dmLegalHoldItemsToBackup.MoveFailedLegalHoldItems_Columns.UserGUID.ToString(), UserGUID);
                doCommand(cmd);
            }
            catch (Exception e)
            {
                logger.Error("sqlLegalHoldItemsToBackup::MoveFailedLegalHoldItems",
                        "Failed to execute the command [sp_dm2_MoveFailedLegalHoldItems].");
                logger.Error("sqlLegalHoldItemsToBackup::MoveFailedLegalHoldItems",
                            "Exception [{0}]. Error message ...\n\t{1}",
                            e.GetType(), e.Message);
                logger.DebugLvl("sqlLegalHoldItemsToBackup::MoveFailedLegalHoldItems", 3,
                            "Exception [{0}] stack trace \n{1}",
                            e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlLegalHoldItemsToBackup::MoveFailedLegalHoldItems",
                            "InnerException is [{0}]. Error message ...\n\t{1}",
                            e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlLegalHoldItemsToBackup::MoveFailedLegalHoldItems", 3,
                            "InnerException [{0}] stack trace \n{1}",
                            e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Page-based entry point: forwards to the full overload with offset 0, so paging is driven
        /// by the page number, page size and page count.
        /// </summary>
        internal DataTable GetLegalHoldItemsList(string CompPolicyID, int startPageNumber
                                                , int itemsOnPage
                                                , int numPages
                                                , string orderByClause
                                                , string backupStatus
                                                , bool fetchEmails
                                                , bool fetchFiles)
        {
            return GetLegalHoldItemsList(CompPolicyID, startPageNumber, itemsOnPage, numPages, orderByClause, backupStatus, fetchEmails, fetchFiles, 0);
        }
        /// <summary>
        /// Offset-based entry point: passes 0 for startPageNumber and numPages and uses limit as
        /// the page size.
        /// </summary>
        internal DataTable GetLegalHoldItemsList(string CompPolicyID, int offset, int limit
                                                 , string orderByClause
                                                 , string backupStatus
                                                 , bool fetchEmails
                                                 , bool fetchFiles)
        {
            // With a positive offset, the full overload leaves those zeros unchanged. With offset
            // 0, they default to page 1 and one page, which gives the same first window as the
            // page-based form.
            return GetLegalHoldItemsList(CompPolicyID, 0, limit, 0, orderByClause, backupStatus, fetchEmails, fetchFiles, offset);
        }

        /// <summary>
        /// Fetches a page of legal hold items from sp_dm2_GetLegalHoldResultSet after filling in
        /// defaults for missing arguments. It returns an empty table, not null, when the call
        /// throws.
        /// </summary>
        internal DataTable GetLegalHoldItemsList(string CompPolicyID, int startPageNumber
                                                , int itemsOnPage
                                                , int numPages
                                                , string orderByClause
                                                , string backupStatus
                                                , bool fetchEmails
                                                , bool fetchFiles
                                                , int offset)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // A null policy id is sent as an empty string rather than as a null parameter value.
            if (CompPolicyID == null) CompPolicyID = "";
            // The page number and page count default to 1 only when no positive offset is given.
            // For example, startPageNumber 0, numPages 0 and offset 0 become page 1 and one page,
            // while offset 50 leaves both at 0.
            if (startPageNumber <= 0 && offset <= 0) startPageNumber = 1;
            // The page size defaults to 10 whenever it is zero or negative, whatever the offset.
            if (itemsOnPage <= 0) itemsOnPage = 10;
            if (numPages <= 0 && offset <= 0) numPages = 1;
            
            if (orderByClause == null || orderByClause == "")
            {
                // With no ordering given, rows are sorted by modifiedTime ascending. The clause is
                // passed to the procedure as a string value.
                orderByClause = "modifiedTime asc";
            }

            // A missing status defaults to the name of the SUCCESS member, so by default only
            // successfully backed-up items are listed.
            if (backupStatus == null || backupStatus == "") backupStatus = dmLegalHoldItemsToBackup.LegalHoldItems_BackupStatus.SUCCESS.ToString();

            logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldItemsList", 5,
                    "Received Parameters: CompPolicyID[{0}], startPageNumber[{1}], itemsOnPage[{2}], numPages[{3}],orderByClause[{4}],  backupStatus[{5}], fetchEmailFlag[{6}], fetchFileFlag[{7}], offset[{8}]",
                    CompPolicyID, startPageNumber, itemsOnPage, numPages, orderByClause, backupStatus, fetchEmails ? "1" : "0", fetchFiles ? "1" : "0", offset);

            // Created before the try and not reassigned in the catch, so a failed call returns
            // this empty table.
            DataTable dt = new DataTable();

            try
            {

                string selectCmd = "sp_dm2_GetLegalHoldResultSet";

                SqlCommand cmd = new SqlCommand(selectCmd);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_CompPolicyID", CompPolicyID);
                cmd.Parameters.AddWithValue("@i_StartPageNumber", startPageNumber);
                cmd.Parameters.AddWithValue("@i_ItemsOnPage", itemsOnPage);
                cmd.Parameters.AddWithValue("@i_NumPages", numPages);
                cmd.Parameters.AddWithValue("@i_OrderByClause", orderByClause);
                cmd.Parameters.AddWithValue("@i_BackupStatus", backupStatus);
                // Both flags are sent as the strings "1" and "0" rather than as bit values.
                cmd.Parameters.AddWithValue("@i_GetEmailsFlag", fetchEmails ? "1" : "0");
                cmd.Parameters.AddWithValue("@i_GetFilesFlag", fetchFiles ? "1" : "0");
                // The offset is always sent, including 0 when the page-based overload was used.
                cmd.Parameters.AddWithValue("@i_offset", offset);
                dt = doSelectCommand(cmd);
            }
            catch (Exception e)
            {
                logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldItemsList",
                       "Failed to execute the command [sp_dm2_GetLegalHoldResultSet].");
                logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldItemsList",
                           "Exception [{0}]. Error message ...\n\t{1}",
                           e.GetType(), e.Message);
                logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldItemsList", 3,
                           "Exception [{0}] stack trace \n{1}",
                           e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldItemsList",
                           "InnerException is [{0}]. Error message ...\n\t{1}",
                           e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldItemsList", 3,
                           "InnerException [{0}] stack trace \n{1}",
                           e.InnerException.GetType(), e.InnerException.StackTrace);
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns the count result of sp_dm2_GetLegalHoldResultSetCount for a policy, status and
        /// item types, using the same policy and status defaults as GetLegalHoldItemsList.
        /// </summary>
        internal DataTable GetLegalHoldItemsCount(string CompPolicyID, string status, bool fetchEmails, bool fetchFiles)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            if (CompPolicyID == null)
                CompPolicyID = "";
            if (status == null || status == "")
                status = dmLegalHoldItemsToBackup.LegalHoldItems_BackupStatus.SUCCESS.ToString();
            logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldItemsCount", 5,
                    "Received Parameters: CompPolicyID[{0}], Status[{1}, fetchEmailFlag[{2}], fetchFileFlag[{3}]]",
                    CompPolicyID, status, fetchEmails ? "1" : "0", fetchFiles ? "1" : "0");

            // As in GetLegalHoldItemsList, a failed call returns this empty table rather than
            // null.
            DataTable dt = new DataTable();

            try
            {
                string selectCmd = "sp_dm2_GetLegalHoldResultSetCount";

                SqlCommand cmd = new SqlCommand(selectCmd);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_CompPolicyID", CompPolicyID);
                cmd.Parameters.AddWithValue("@i_BackupStatus", status);
                cmd.Parameters.AddWithValue("@i_GetEmailsFlag", fetchEmails ? "1" : "0");
                cmd.Parameters.AddWithValue("@i_GetFilesFlag", fetchFiles ? "1" : "0");
                dt = doSelectCommand(cmd);
            }
            catch (Exception e)
            {
                logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldItemsCount",
                       "Failed to execute the command [sp_dm2_GetLegalHoldResultSetCount].");
                logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldItemsCount",
                           "Exception [{0}]. Error message ...\n\t{1}",
                           e.GetType(), e.Message);
                logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldItemsCount", 3,
                           "Exception [{0}] stack trace \n{1}",
                           e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldItemsCount",
                           "InnerException is [{0}]. Error message ...\n\t{1}",
                           e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldItemsCount", 3,
                           "InnerException [{0}] stack trace \n{1}",
                           e.InnerException.GetType(), e.InnerException.StackTrace);
                }
            }
            return dt;
        }

        /// <summary>
        /// Runs the grouping query described by getItems and writes the result table, both counts
        /// and both grouping XML strings back into getItems. Returns false only if an exception is
        /// caught.
        /// </summary>
        internal bool GetLegalHoldItemsWithGrouping(dmResultSet.GetItems getItems)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            bool retVal = true;
            try
            {
                string xmlString = getItems.GetXMLString();
                // An empty request XML skips the query entirely and returns true with getItems
                // left unchanged.
                if (!string.IsNullOrEmpty(xmlString))
                {
                    string selectCmd = "sp_dm2_GetLegalHoldItemsWithGrouping";

                    SqlCommand cmd = new SqlCommand(selectCmd);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@i_XML", xmlString);

                    // Each output parameter starts with a value of 0 or an empty string, and its
                    // direction is set to Output so the procedure's values can be read back after
                    // the call.
                    SqlParameter o_resultItemsCount = new SqlParameter("@o_resultItemsCount", SqlDbType.BigInt);
                    o_resultItemsCount.Value = 0;
                    o_resultItemsCount.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(o_resultItemsCount);

                    SqlParameter o_groupingitemsCount = new SqlParameter("@o_groupingCount", SqlDbType.BigInt);
                    o_groupingitemsCount.Value = 0;
                    o_groupingitemsCount.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(o_groupingitemsCount);

                    // A size of -1 declares the parameter as NVarChar(max), so grouping XML of any
                    // length can be returned.
                    SqlParameter o_localgroupingxml = new SqlParameter("@o_localGroupingXml", SqlDbType.NVarChar, -1);
                    o_localgroupingxml.Value = string.Empty;
                    o_localgroupingxml.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(o_localgroupingxml);

                    SqlParameter o_groupingxml = new SqlParameter("@o_groupingXml", SqlDbType.NVarChar, -1);
                    o_groupingxml.Value = string.Empty;
                    o_groupingxml.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(o_groupingxml);

                    // The procedure's run time is measured around the select call and logged at
                    // level 2.
                    DateTime startTime = DateTime.Now;
                    getItems.resultItemsTable = doSelectCommand(cmd);
                    DateTime endTime = DateTime.Now;
                    logger.DebugLvl("sqlLegalHoldItems::GetLegalHoldItemsWithGrouping", 2,
                                       "Time taken by sp_dm2_GetLegalHoldItemsWithGrouping : [{0}]ms",
                                       (endTime - startTime).TotalMilliseconds);

                    // The counts are parsed from their string form. If TryParse fails, for example
                    // on a null database value whose string form is empty, the count already in
                    // getItems is kept.
                    long lngResult = 0;

                    if (o_resultItemsCount != null && o_resultItemsCount.Value != null)
                        if (long.TryParse(o_resultItemsCount.Value.ToString(), out lngResult))
                            getItems.o_resultItemsCount = lngResult;

                    // Resets the parse target so a failed parse of the second count cannot reuse
                    // the first count's value.
                    lngResult = 0;
                    if (o_groupingitemsCount != null && o_groupingitemsCount.Value != null)
                        if (long.TryParse(o_groupingitemsCount.Value.ToString(), out lngResult))
                            getItems.o_groupingCount = lngResult;

                    // The XML outputs are cast straight to string, so any exception from the cast
                    // is caught below and makes the method return false.
                    if (o_localgroupingxml != null)
                        getItems.o_localGroupingXml = (string)o_localgroupingxml.Value;

                    if (o_groupingxml != null)
                        getItems.o_groupingXml = (string)o_groupingxml.Value;

                    logger.DebugLvl("sqlLegalHoldItems::GetLegalHoldItemsWithGrouping", 3,
                                  "Total Count : ResultItem -- [{0}], GroupingItems -- [{1}]",
                                  getItems.o_resultItemsCount, getItems.o_groupingCount);
                }
            }
            catch (Exception e)
            {
                logger.logException("sqlLegalHoldItems::GetLegalHoldItemsWithGrouping", e);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Adds one row for the legal hold's XML file to the backup list, recording where the file
        /// is now and where it goes in the backup. Returns false only if the insert throws.
        /// </summary>
        internal bool InsertXMLFileInfo(int JobId, int CommCellId, string CompPolicyID, string LegalHoldName, string XMLFilePath, string xmlFileName)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            // The backup path is assembled from the raw legal hold name before that name is
            // reformatted. For example, name Case1, job 42 and file a.xml give
            // \LegalHold\Case1\42\a.xml.
            string xmlBackupPath = "\\LegalHold\\" + LegalHoldName + @"\" + JobId.ToString() + @"\" + xmlFileName;
            // Each value is passed through Utilities.FormatXMLString before being placed between
            // attribute quotes in the item XML built below.
            CompPolicyID = Utilities.FormatXMLString(CompPolicyID);
            LegalHoldName = Utilities.FormatXMLString(LegalHoldName);
            // The variable is reused to hold the full original path, directory plus backslash plus
            // file name, which goes into the OriginalPath attribute.
            xmlFileName = Utilities.FormatXMLString(XMLFilePath + "\\" + xmlFileName);
            xmlBackupPath = Utilities.FormatXMLString(xmlBackupPath);
            // ContainerID and ResultSetID are written as empty strings. This matches the filter
            // used by GetFilePaths and GetFilePathsCount, so these rows are among the paths they
            // return.
            string itemList = "<LegalHoldItem LegalHoldJobId=\"" + JobId.ToString() +
                                 "\" CommCellId=\"" + CommCellId.ToString() +
                                 "\" CompPolicyID=\"" + CompPolicyID +
                                 "\" ContainerID=\"\" ResultSetID=\"\" OriginalPath=\"" + xmlFileName +
                                 "\" BackupPath=\"" + xmlBackupPath + "\" MetaDataXML=\"\" ></LegalHoldItem>";
            logger.DebugLvl("sqlLegalHoldItemsToBackup::InsertXMLFileInfo", 5,
                 "Inserting LegalHold XML File Info [{0}]",
                  itemList);
            try
            {
                string updateCmd = "sp_dm2_AddDMLegalHoldItemsToBackup";
                SqlCommand cmd = new SqlCommand(updateCmd);
                cmd.CommandType = CommandType.StoredProcedure;
                // The parameter name comes from the i_itemList member of the Columns enum,
                // prefixed with @.
                cmd.Parameters.AddWithValue("@" + dmLegalHoldItemsToBackup.Columns.i_itemList, itemList);
                doCommand(cmd);
            }
            catch (Exception e)
            {
                logger.Error("sqlLegalHoldItemsToBackup::InsertXMLFileInfo",
                        "Failed to execute the command [sp_dm2_AddDMLegalHoldItemsToBackup].");
                logger.Error("sqlLegalHoldItemsToBackup::InsertXMLFileInfo",
                            "Exception [{0}]. Error message ...\n\t{1}",
                            e.GetType(), e.Message);
                logger.DebugLvl("sqlLegalHoldItemsToBackup::InsertXMLFileInfo", 3,
                            "Exception [{0}] stack trace \n{1}",
                            e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlLegalHoldItemsToBackup::InsertXMLFileInfo",
                            "InnerException is [{0}]. Error message ...\n\t{1}",
                            e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlLegalHoldItemsToBackup::InsertXMLFileInfo", 3,
                            "InnerException [{0}] stack trace \n{1}",
                            e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the queued backup items of a legal hold identified by name and user. It looks up
        /// the hold's CompPolicyID and then calls the policy-id overload.
        /// </summary>
        internal bool Delete(string LegalHoldName, string userGUID)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("sqlLegalHoldItemsToBackup::Delete",
                    5,
                    "Deleting LegalHold Items To Backup For LegalHold [{0}]", LegalHoldName);
            // The lookup goes through dmLegalHold, built from this instance, and the method uses
            // only the first matching row.
            DataTable dt = new dmLegalHold(this).Select(LegalHoldName, userGUID);

            string compPolicyId = "";

            bool retVal = false;

            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                // The CompPolicyID column is read by the dmLegalHold.Columns member name and
                // converted to a string before the delete is called.
                compPolicyId = dt.Rows[0][dmLegalHold.Columns.CompPolicyID.ToString()].ToString();
                dt = null;
                retVal = Delete(compPolicyId);
            }
            else
            {
                // When no legal hold matches, there is nothing to delete, and the method reports
                // success.
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Prunes the queued items of one CompPolicyID through sp_dm2_PruneLegalHoldItemsToBackup.
        /// Returns the result of doCommand, or false if it throws.
        /// </summary>
        internal bool Delete(string CompPolicyID)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            bool retVal = true;

            logger.DebugLvl("sqlLegalHoldItemsToBackup::Delete(1)",
                    2,
                    "Deleting LegalHold Items To Backup For LegalHold [{0}]", CompPolicyID);

            // A null, empty or whitespace-only id sends no command, is logged at level 1 and still
            // returns true.
            if (!string.IsNullOrWhiteSpace(CompPolicyID))
            {
                try
                {
                    string deleteCmd = "sp_dm2_PruneLegalHoldItemsToBackup";

                    SqlCommand cmd = new SqlCommand(deleteCmd);
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Concatenating the enum member converts it to its name, so the parameter
                    // becomes @i_CompPolicyID.
                    cmd.Parameters.AddWithValue("@i_" + dmLegalHold.Columns.CompPolicyID, CompPolicyID);
                    // Unlike the insert and move methods, this returns the helper's own result,
                    // not just whether it threw.
                    retVal = doCommand(cmd);
                }
                catch (Exception e)
                {
                    logger.logException("sqlLegalHoldItemsToBackup::Delete(1)", e);
                    retVal = false;
                }
            }
            else
            {
                logger.DebugLvl("sqlLegalHoldItemsToBackup::Delete(1)",
                   1,
                   "Input compPolicyId is empty.");
            }
            return retVal;
        }

        /// <summary>
        /// Prunes a legal hold's items for one job through sp_dm2_PruneDMLegalHoldItems. Returns
        /// the doCommand result, or false on an exception.
        /// </summary>
        internal bool PruneLegalHoldItemsToBackup(string compPolicyId, int jobId)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            logger.DebugLvl("sqlLegalHoldItemsToBackup::PruneLegalHoldItemsToBackup", 3,
                "Pruning invoked for CompPolicyId: [{0}], jobId : [{1}]", compPolicyId, jobId);

            // Timing starts before the try so the duration logged at the end covers failed
            // attempts too.
            DateTime startTime = DateTime.Now;

            bool retVal = true;
            try
            {
                string deleteCmd = "sp_dm2_PruneDMLegalHoldItems";

                SqlCommand cmd = new SqlCommand(deleteCmd);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_CompPolicyId", compPolicyId);
                cmd.Parameters.AddWithValue("@i_JobId", jobId);
                retVal = doCommand(cmd);
            }
            catch (Exception e)
            {
                logger.Error("sqlLegalHoldItemsToBackup::PruneLegalHoldItemsToBackup",
                       "Failed to execute the command [sp_dm2_PruneLegalHoldItemsToBackup].");
                logger.Error("sqlLegalHoldItemsToBackup::PruneLegalHoldItemsToBackup",
                           "Exception [{0}]. Error message ...\n\t{1}",
                           e.GetType(), e.Message);
                logger.DebugLvl("sqlLegalHoldItemsToBackup::PruneLegalHoldItemsToBackup", 3,
                           "Exception [{0}] stack trace \n{1}",
                           e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlLegalHoldItemsToBackup::PruneLegalHoldItemsToBackup",
                           "InnerException is [{0}]. Error message ...\n\t{1}",
                           e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlLegalHoldItemsToBackup::PruneLegalHoldItemsToBackup", 3,
                           "InnerException [{0}] stack trace \n{1}",
                           e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                retVal = false;
            }
            // The elapsed time is logged at level 1 whether the prune succeeded or failed.
            DateTime endTime = DateTime.Now;
            logger.DebugLvl("sqlLegalHoldItemsToBackup::PruneLegalHoldItemsToBackup",
                1,
                "Time taken for pruning LH table for jobId : [{0}]: [{1}]ms", jobId, (endTime - startTime).TotalMilliseconds);
            return retVal;
        }

        /// <summary>
        /// Fetches XML data for a container and result set, filtered by state and tag XML. Returns
        /// null when the call throws.
        /// </summary>
        internal DataTable GetLegalHoldXMLData(string ContainerID, string ResultSetID, string StateXML, string TagsXML)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            DataTable dt = new DataTable();
            // Missing state or tag filters are sent as empty strings, while ContainerID and
            // ResultSetID are passed through as given.
            if (StateXML == null)
                StateXML = "";
            if (TagsXML == null)
                TagsXML = "";
            logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldXMLData", 5,
                    "Received parameters: ContainerID: [{0}], ResultSetID: [{1}], StatesXML: [{2}], TagsXML: [{3}]",
                    ContainerID, ResultSetID, StateXML, TagsXML);
            try
            {
                string selectCmd = "sp_dm2_GetLegalHoldXMLData";

                SqlCommand cmd = new SqlCommand(selectCmd);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_ContainerID", ContainerID);
                cmd.Parameters.AddWithValue("@i_ResultSetID", ResultSetID);
                cmd.Parameters.AddWithValue("@i_StateXML", StateXML);
                cmd.Parameters.AddWithValue("@i_TagsXML", TagsXML);
                dt = doSelectCommand(cmd);
            }
            catch (Exception e)
            {
                logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldXMLData",
                       "Failed to execute the command [sp_dm2_GetLegalHoldXMLData].");
                logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldXMLData",
                           "Exception [{0}]. Error message ...\n\t{1}",
                           e.GetType(), e.Message);
                logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldXMLData", 3,
                           "Exception [{0}] stack trace \n{1}",
                           e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlLegalHoldItemsToBackup::GetLegalHoldXMLData",
                           "InnerException is [{0}]. Error message ...\n\t{1}",
                           e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlLegalHoldItemsToBackup::GetLegalHoldXMLData", 3,
                           "InnerException [{0}] stack trace \n{1}",
                           e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                // Unlike GetLegalHoldItemsList, this method reports failure with null, so callers
                // must check for null as well as for empty.
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns one window of original paths for items that belong to no container or result
        /// set, are not in backup status 1 and have a non-empty path. Returns null if the query
        /// throws.
        /// </summary>
        internal DataTable GetFilePaths(long stOffset, long endOffset)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            DataTable dt = null;
            try
            {
                string selectCmd = string.Empty;
                // Rows are numbered from 1 in ascending OriginalPath order, and BETWEEN keeps both
                // ends. For example, offsets 1 and 1000 give the first 1000 numbered rows.
                // DISTINCT is applied after numbering, so repeated paths inside a window collapse
                // and the window can return fewer rows.
                selectCmd = string.Format(@"WITH [dm2_GetLegalHoldItems] AS (SELECT OriginalPath, ROW_NUMBER() OVER (order by OriginalPath asc) AS RowNumber
                                                                 FROM DMLegalHoldItemsToBackup WITH (READUNCOMMITTED)
                                                                 WHERE LEN(ISNULL(ContainerID,'')) = 0 AND LEN(ISNULL(ResultSetID,'')) = 0 AND BackupStatus <> 1 AND LEN(ISNULL(OriginalPath,'')) > 0)
                                     SELECT DISTINCT OriginalPath FROM [dm2_GetLegalHoldItems]
                                     WHERE RowNumber BETWEEN @stOffset AND @endOffset");

                SqlCommand command = new SqlCommand(selectCmd);
                command.CommandType = CommandType.Text;
                // The window bounds are sent as parameters rather than joined into the SQL text.
                command.Parameters.AddWithValue("@stOffset", stOffset);
                command.Parameters.AddWithValue("@endOffset", endOffset);
                dt = doSelectCommand(command);
            }
            catch (Exception e)
            {
                logger.Error("sqlLegalHoldItemsToBackup::GetFilePaths",
                        "Exception [{0}]. Error message ...\n\t{1}",
                        e.GetType(), e.Message);
                logger.DebugLvl("sqlLegalHoldItemsToBackup::GetFilePaths", 3,
                        "Exception [{0}] stack trace \n{1}",
                        e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlLegalHoldItemsToBackup::GetFilePaths",
                        "InnerException is [{0}]. Error message ...\n\t{1}",
                        e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlLegalHoldItemsToBackup::GetFilePaths", 3,
                        "InnerException [{0}] stack trace \n{1}",
                        e.InnerException.GetType(), e.InnerException.StackTrace);
                }
            }
            return dt;
        }

        /// <summary>
        /// Lists each JobID that has queued items for a policy, one row per job. There is no catch
        /// here, so exceptions from the select reach the caller.
        /// </summary>
        internal DataTable getDistinctJobs(string compPolicyId)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            // GROUP BY JobID with no aggregate collapses the rows to one per distinct job.
            string selectCmd = "SELECT JobID FROM DMLegalHoldItemsToBackup WHERE CompPolicyId = @compPolicyId GROUP BY JobID";
            SqlCommand command = new SqlCommand(selectCmd);
            command.CommandType = CommandType.Text;
            command.Parameters.AddWithValue("@compPolicyId", compPolicyId);
            return doSelectCommand(command);
        }

        /// <summary>
        /// Counts the rows that GetFilePaths numbers, using the same filter. Callers can use this
        /// count as the upper bound when choosing window offsets.
        /// </summary>
        internal long GetFilePathsCount()
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            long count = 0;
            string statement = string.Empty;
            // This counts rows, not distinct paths, matching the row numbering in GetFilePaths.
            // The READUNCOMMITTED hint reads without waiting on locks, so the count can include
            // uncommitted changes.
            statement = string.Format(@"SELECT COUNT(OriginalPath)
                                             FROM DMLegalHoldItemsToBackup WITH (READUNCOMMITTED)
                                             WHERE LEN(ISNULL(ContainerID,'')) = 0 AND LEN(ISNULL(ResultSetID,'')) = 0
                                                AND BackupStatus <> 1 AND LEN(ISNULL(OriginalPath,'')) > 0");
            logger.DebugLvl("sqlLegalHoldItemsToBackup::GetFilePathsCount", 5,
                "Statement : [{0}]", statement);
            // This query goes through doSafeSelect rather than doSelectCommand, because the
            // statement has no parameters.
            DataTable dt = doSafeSelect(statement);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                // A missing row or a null first value leaves the count at 0. Otherwise the value
                // is parsed from its string form as a 64-bit integer.
                if (dt.Rows[0][0] != DBNull.Value)
                {
                    count = Convert.ToInt64(dt.Rows[0][0].ToString());
                }
            }
            logger.DebugLvl("sqlLegalHoldItemsToBackup::GetFilePathsCount", 3,
                "Total count : [{0}]", count);
            return count;
        }
        #endregion
    }
}
