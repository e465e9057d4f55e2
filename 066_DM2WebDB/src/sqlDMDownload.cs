/*
 * Wraps SQL Server access for download records in the DMDownload table and their
 * DMDownloadResultSet rows. Each method builds a SqlCommand, either a stored procedure call or a
 * parameterized text statement, and hands it to the inherited doCommand, doSelectCommand or
 * doSafeSelect helpers. An instance can carry column values through its indexer, keyed by the
 * names in dmDownload.Columns. The copying constructor or the caller fills those values, and
 * Insert sends them and writes the database-assigned DownloadID back into the same indexer, so the
 * values must be in place before Insert runs. The other methods take all their inputs as arguments
 * and never read the indexer. The static path methods let a caller count file paths first and then
 * page through them by row number using the same filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using DM2WebLib.Utils;
using DM2WebLib;

namespace DM2WebDB
{
    namespace SQL2005
    {
        /// <summary>
        /// This class is responsible to handle the sql operations.
        /// </summary>
        internal sealed class sqlDMDownload : sqlBase
        {
            /// <summary>
            /// Empty constructor; any column values that Insert should send are assigned afterwards
            /// through the indexer, using their dmDownload.Columns name.
            /// </summary>
            internal sqlDMDownload()
                : base()
            {

            }

            internal sqlDMDownload(dbBase v): base()
            {
                // Only the names listed in dmDownload.Columns are copied, so other entries that v
                // may hold are ignored.
                string[] clms = Enum.GetNames(typeof(dmDownload.Columns));
                // A null value in v is skipped rather than copied, so that column keeps whatever
                // this new instance already had, and Insert later leaves it out of the command.
                foreach (string clmName in clms) { if (v[clmName] != null) this[clmName] = v[clmName]; }
            }

            internal bool Insert(DbConnection conn)
            {
                // Get the logger    
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                try
                {
                    SqlCommand sqlCmd = new SqlCommand("sp_dm2_AddDownload");
                    sqlCmd.CommandType = CommandType.StoredProcedure;

                    string[] clms = Enum.GetNames(typeof(dmDownload.Columns));

                    // Example: with Description set and DestinationPath null, the command gets
                    // @i_Description but has no @i_DestinationPath parameter at all. DownloadID is
                    // skipped here even when set, because it is added once below with a different
                    // direction.
                    foreach (string column in clms)
                        if (this[column] != null && column != dmDownload.Columns.DownloadID.ToString())
                            sqlCmd.Parameters.AddWithValue("@i_" + column, this[column]);

                    // Add an output parameter to store the Identity from database
                    SqlParameter idParam = new SqlParameter("@i_" + dmDownload.Columns.DownloadID, this[dmDownload.Columns.DownloadID.ToString()]);
                    // InputOutput rather than Output, so an existing DownloadID value goes in and
                    // whatever the procedure sets comes back in the same parameter.
                    idParam.Direction = ParameterDirection.InputOutput;
                    sqlCmd.Parameters.Add(idParam);

                    // Do the command
                    doCommand(sqlCmd, conn);

                    // Set the UID in this object
                    if (idParam.Value != null)
                    {
                        // Value is read only after doCommand has run, because before execution it
                        // still holds the value that was sent in.
                        this[dmDownload.Columns.DownloadID.ToString()] = idParam.Value;
                        log.DebugLvl("sqlDMDownload::Insert", 2, "pDownloadID={0}", idParam.Value);
                    }
                }
                catch (Exception ex)
                {
                    // Logs the failure at error level, writes the stack trace only at debug level
                    // 3, and adds the inner exception when there is one. It then reports false
                    // instead of rethrowing.
                    log.Error("sqlDMDownload::Insert", "Failed to execute the command [sp_dm2_AddDownload].");
                    log.Error("sqlDMDownload::Insert", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                    log.DebugLvl("sqlDMDownload::Insert", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                    // Result
                    if (ex.InnerException != null)
                    {
                        log.Error("sqlDMDownload::Insert", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                        log.DebugLvl("sqlDMDownload::Insert", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                    }
                    // Result
                    return false;
                }

                // Result
                return true;
            }

            /// <summary>
            /// Sends one downloadID and a single resultSets string to
            /// sp_dm2_AddDownloadResultSetBulk, so all result sets for that download go in one
            /// call. The layout of resultSets is whatever the procedure expects and is not
            /// inspected here. Returns false after logging any exception.
            /// </summary>
            internal bool AddDownloadResultBulk(string downloadID, string resultSets)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                DateTime calledTime, returnedTime;

                // Null arguments become empty strings, so both parameters and the level 5 log line
                // always carry a string value.
                if (downloadID == null) downloadID = string.Empty;
                if (resultSets == null) resultSets = string.Empty;
                log.DebugLvl("sqlDMDownload::AddDownloadResultBulk", 5, "Received Parameters: downloadID[{0}], resultSets[{1}]", downloadID, resultSets);
                try
                {
                    // The timing covers building and running the command and is logged only when
                    // no exception occurs. Example: a call starting at 10.000 s that returns at
                    // 10.250 s logs 250 ms at level 3.
                    calledTime = DateTime.Now;
                    SqlCommand sqlCmd = new SqlCommand("sp_dm2_AddDownloadResultSetBulk");
                    sqlCmd.CommandType = CommandType.StoredProcedure;

                    sqlCmd.Parameters.AddWithValue("@i_" + dmDownload.Columns.DownloadID, downloadID);
                    sqlCmd.Parameters.AddWithValue("@i_ResultSet", resultSets);

                    doCommand(sqlCmd);

                    returnedTime = DateTime.Now;
                    log.DebugLvl("sqlDMDownload::AddDownloadResultBulk", 3, "Total time taken by sp_dm2_AddDownloadResultSetBulk :[{0}]ms ", (returnedTime - calledTime).TotalMilliseconds);
                }
                catch (Exception ex)
                {
                    log.Error("sqlDMDownload::AddDownloadResultBulk", "Failed to execute the command [sp_dm2_AddDownloadResultSetBulk].");
                    log.Error("sqlDMDownload::AddDownloadResultBulk", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                    log.DebugLvl("sqlDMDownload::AddDownloadResultBulk", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        log.Error("sqlDMDownload::AddDownloadResultBulk", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                        log.DebugLvl("sqlDMDownload::AddDownloadResultBulk", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                    }
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Same shape as AddDownloadResultBulk, but it calls sp_dm2_UpdateDownloadBulk and logs
            /// no timing. Null arguments are replaced by empty strings, and any exception is logged
            /// and turned into false.
            /// </summary>
            internal bool UpdateDownloadResultBulk(string downloadID, string resultSets)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                if (downloadID == null) downloadID = string.Empty;
                if (resultSets == null) resultSets = string.Empty;
                log.DebugLvl("sqlDMDownload::UpdateDownloadResultBulk", 5, "Received Parameters: downloadID[{0}], resultSets[{1}]", downloadID, resultSets);
                try
                {
                    SqlCommand sqlCmd = new SqlCommand("sp_dm2_UpdateDownloadBulk");
                    sqlCmd.CommandType = CommandType.StoredProcedure;

                    sqlCmd.Parameters.AddWithValue("@i_" + dmDownload.Columns.DownloadID, downloadID);
                    sqlCmd.Parameters.AddWithValue("@i_ResultSet", resultSets);

                    doCommand(sqlCmd);
                }
                catch (Exception ex)
                {
                    log.Error("sqlDMDownload::UpdateDownloadResultBulk", "Failed to execute the command [sp_dm2_UpdateDownloadBulk].");
                    log.Error("sqlDMDownload::UpdateDownloadResultBulk", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                    log.DebugLvl("sqlDMDownload::UpdateDownloadResultBulk", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        log.Error("sqlDMDownload::UpdateDownloadResultBulk", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                        log.DebugLvl("sqlDMDownload::UpdateDownloadResultBulk", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                    }
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Updates one download through sp_dm2_UpdateDownload, sending all seven values on
            /// every call whether or not they changed. status defaults to 0 when the caller omits
            /// it. Returns false after logging any exception.
            /// </summary>
            internal bool Update(string downloadID, int restoreJobID, string destinationPath, long fileSizeKB, string descrption, EDMDownload attr, int status = 0)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                // Only the three string arguments are converted from null to empty strings.
                // restoreJobID, fileSizeKB, attr and status are value types and are sent as given.
                if (downloadID == null) downloadID = string.Empty;
                if (destinationPath == null) destinationPath = string.Empty;
                if (descrption == null) descrption = string.Empty;
                
                log.DebugLvl("sqlDMDownload::Update", 5, "Received Parameters: downloadID[{0}], restoreJobID[{1}], destinationPath[{2}], fileSizeKB[{3}], attr[{4}], descrption[{5}]",
                                                         downloadID, restoreJobID, destinationPath, fileSizeKB, (int)attr, descrption);

                try
                {
                    SqlCommand sqlCmd = new SqlCommand("sp_dm2_UpdateDownload");
                    sqlCmd.CommandType = CommandType.StoredProcedure;

                    sqlCmd.Parameters.AddWithValue("@i_" + dmDownload.Columns.DownloadID, downloadID);
                    sqlCmd.Parameters.AddWithValue("@i_" + dmDownload.Columns.RestoreJobID, restoreJobID);
                    sqlCmd.Parameters.AddWithValue("@i_" + dmDownload.Columns.DestinationPath, destinationPath);
                    // fileSizeKB is sent as its decimal text, so 2048 becomes "2048", while attr
                    // on the next line goes as its underlying int.
                    sqlCmd.Parameters.AddWithValue("@i_" + dmDownload.Columns.FileSizeKB, fileSizeKB.ToString());
                    sqlCmd.Parameters.AddWithValue("@i_" + dmDownload.Columns.Attribute, (int)attr);
                    sqlCmd.Parameters.AddWithValue("@i_" + dmDownload.Columns.Description, descrption);
                    sqlCmd.Parameters.AddWithValue("@i_" + dmDownload.Columns.Status, status);

                    doCommand(sqlCmd);
                }
                catch (Exception ex)
                {
                    log.Error("sqlDMDownload::Update", "Failed to execute the command [sp_dm2_UpdateDownload].");
                    log.Error("sqlDMDownload::Update", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                    log.DebugLvl("sqlDMDownload::Update", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        log.Error("sqlDMDownload::Update", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                        log.DebugLvl("sqlDMDownload::Update", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                    }
                    return false;
                }

                return true;
            }


            /// <summary>
            /// Queries sp_dm2_GetDownload with every filter sent as a parameter. Null strings
            /// become empty strings, except description, which is passed unchanged. There is no
            /// try/catch here, so any exception that escapes doSelectCommand reaches the caller.
            /// </summary>
            internal DataTable Select(string userGUID, string downloadID, string containerID, int restoreJobID, string description, EDMAttribute attr, string downLoadSetID)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                if (userGUID == null) userGUID = "";
                if (downloadID == null) downloadID = "";
                if (containerID == null) containerID = "";
                if (downLoadSetID == null) downLoadSetID = "";

                log.DebugLvl("sqlDMDownload::Select", 5, "Received Parameters: userGUID[{0}], downloadID[{1}], containerID[{2}], restoreJobID[{3}], attr[{4}],description [{5}],downLoadSetID [{6}]", userGUID, downloadID, containerID, restoreJobID, (int)attr, description, downLoadSetID);

                SqlCommand sqlCmd = new SqlCommand("sp_dm2_GetDownload");
                sqlCmd.CommandType = CommandType.StoredProcedure;

                sqlCmd.Parameters.AddWithValue("@i_UserGUID", userGUID);
                sqlCmd.Parameters.AddWithValue("@i_DownLoadID", downloadID);
                sqlCmd.Parameters.AddWithValue("@i_ContainerID", containerID);
                sqlCmd.Parameters.AddWithValue("@i_RestoreJobID", restoreJobID);
                // The attribute enum is sent as its int value, matching how Update sends its
                // attribute.
                sqlCmd.Parameters.AddWithValue("@i_Attribute", (int)attr);
                sqlCmd.Parameters.AddWithValue("@i_Description", description);
                sqlCmd.Parameters.AddWithValue("@i_DownLoadSetID", downLoadSetID);

                return doSelectCommand(sqlCmd);
            }

            internal DataTable SelectDownloadResultSet(string downloadID)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                if (downloadID == null) downloadID = "";

                log.DebugLvl("sqlDMDownload::SelectDownloadResultSet", 5, "Received Parameters: downloadID[{0}]", downloadID);

                SqlCommand sqlCmd = new SqlCommand("sp_dm2_GetDownloadResultSet");
                sqlCmd.CommandType = CommandType.StoredProcedure;

                sqlCmd.Parameters.AddWithValue("@i_DownLoadID", downloadID);

                return doSelectCommand(sqlCmd);
            }

            internal DataTable SelectDownloadResultSet(int restoreJobID)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                log.DebugLvl("sqlDMDownload::SelectDownloadResultSet", 5, "Received Parameters: restoreJobID[{0}]", restoreJobID);

                SqlCommand sqlCmd = new SqlCommand("dbo.sp_dm2_GetDownloadResultSet");
                sqlCmd.CommandType = CommandType.StoredProcedure;

                sqlCmd.Parameters.AddWithValue("@i_RestoreJobID", restoreJobID);
               
                return doSelectCommand(sqlCmd);
            }

            /// <summary>
            /// Pages download items through sp_dm2_GetDownloadItemsByStatus and also returns the
            /// total number of matching items through totalCount. The paging values, status, order
            /// clause and user are passed straight to the procedure, with no defaults or null
            /// checks.
            /// </summary>
            internal DataTable SelectDownLoadItemsByArchiveStatus(string downloadID, int startIndex, int itemsOnPage, int status, string orderByClause, string userGuid, out int totalCount)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                // totalCount is assigned first so it still reads 0 if the output parameter comes
                // back empty.
                totalCount = 0;
                log.DebugLvl("sqlDMDownload::SelectDownLoadItemsByArchiveStatus", 5, "Received Parameters: downLoadID[{0}], startIndex[{1}], itemsOnPage[{2}], status[{3}]", downloadID, startIndex, itemsOnPage, status);

                SqlCommand sqlCmd = new SqlCommand("sp_dm2_GetDownloadItemsByStatus");
                sqlCmd.CommandType = CommandType.StoredProcedure;

                sqlCmd.Parameters.AddWithValue("@i_DownloadID", downloadID);
                sqlCmd.Parameters.AddWithValue("@i_StartIndex", startIndex);
                sqlCmd.Parameters.AddWithValue("@i_ItemsOnPage", itemsOnPage);
                sqlCmd.Parameters.AddWithValue("@i_DownloadStatus", status);
                sqlCmd.Parameters.AddWithValue("@i_OrderByClause", orderByClause);
                sqlCmd.Parameters.AddWithValue("@i_UserGUID",userGuid);
                // The output parameter is typed Int explicitly because it carries no input value
                // from which a type could be inferred.
                SqlParameter p_out = new SqlParameter();
                p_out.ParameterName = "@o_TotalCount";
                p_out.SqlDbType = SqlDbType.Int;
                p_out.Direction = ParameterDirection.Output;

                sqlCmd.Parameters.Add(p_out);

               DataTable dt = doSelectCommand(sqlCmd);
                
               // Read only after doSelectCommand has run, because output parameter values are
               // filled in once the command executes. A null or DBNull result leaves totalCount at
               // 0.
               object result = sqlCmd.Parameters[p_out.ParameterName].Value;

                if (result != null && result != DBNull.Value)
                {
                    totalCount = Convert.ToInt32(result);
                }
                return dt;

            }

            /// <summary>
            /// Returns one window of items for a download through sp_dm2_GetDownloadSetItems. The
            /// window is described by startPageNumber, itemsOnPage and numPages, and restoreStatus
            /// filters the items. All values are passed unchanged, including a null orderByClause.
            /// </summary>
            internal DataTable SelectDownLoadItems(string downloadID, int startPageNumber, int itemsOnPage, int numPages, string orderByClause, int restoreStatus)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                log.DebugLvl("sqlDMDownload::SelectDownLoadItems", 5, "Received Parameters: downLoadID[{0}]", downloadID);

                SqlCommand sqlCmd = new SqlCommand("sp_dm2_GetDownloadSetItems");
                sqlCmd.CommandType = CommandType.StoredProcedure;

                sqlCmd.Parameters.AddWithValue("@i_DownloadID", downloadID);
                sqlCmd.Parameters.AddWithValue("@i_StartPageNumber", startPageNumber);
                sqlCmd.Parameters.AddWithValue("@i_ItemsOnPage", itemsOnPage);
                sqlCmd.Parameters.AddWithValue("@i_NumPages", numPages);
                sqlCmd.Parameters.AddWithValue("@i_RestoreStatus", restoreStatus);
                sqlCmd.Parameters.AddWithValue("@i_OrderByClause", orderByClause);

                return doSelectCommand(sqlCmd);
            }

            /// <summary>
            /// Counts the items of a download that have the given restore status by calling
            /// sp_dm2_GetDownloadSetItemsCount and reading the first cell of the first row.
            /// </summary>
            internal int SelectDownLoadItemsCount(string downloadID, dmResultSet.ERestoreStatus status)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                log.DebugLvl("sqlDMDownload::SelectDwonLoadResultSetItemsXML", 5, "Received Parameters: downLoadID[{0}]", downloadID);

                int count = 0;

                string cmd = "sp_dm2_GetDownloadSetItemsCount";
                SqlCommand sqlCmd = new SqlCommand(cmd);
                sqlCmd.CommandType = CommandType.StoredProcedure;

                sqlCmd.Parameters.AddWithValue("@i_DownloadID", downloadID);
                // The restore status enum is sent as its int value.
                sqlCmd.Parameters.AddWithValue("@i_Status", (int)status);

                DataTable dt = doSelectCommand(sqlCmd);

                if (dt != null && dt.Rows != null)
                {
                    // The cell is read as text and parsed. If it is not an integer, TryParse sets
                    // count to 0, so a result of 0 can mean either no items or an unreadable
                    // value.
                    int.TryParse(dt.Rows[0][0].ToString(), out count);
                }
                return count;
            }

            /// <summary>
            /// Pages download-set items through sp_dm2_GetDownloadItems after applying two
            /// defaults. Example: (set, 1, 0, 3, null) sends ItemsOnPage 20 and OrderByClause
            /// Description. A negative itemsOnPage is not replaced and goes through as given.
            /// </summary>
            internal DataTable SelectDownLoadSetItems(string downloadSetID, int startPageNumber, int itemsOnPage, int numPages, string orderByClause)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                log.DebugLvl("sqlDMDownload::SelectDownLoadSetItems", 5, "Received Parameters: downLoadID[{0}]", downloadSetID);
                if (String.IsNullOrEmpty(orderByClause))
                    orderByClause = "Description";

                if (itemsOnPage == 0)
                    itemsOnPage = 20;

                SqlCommand sqlCmd = new SqlCommand("sp_dm2_GetDownloadItems");
                sqlCmd.CommandType = CommandType.StoredProcedure;

                sqlCmd.Parameters.AddWithValue("@i_DownLoadSetID", downloadSetID);
                sqlCmd.Parameters.AddWithValue("@i_StartPageNumber", startPageNumber);
                sqlCmd.Parameters.AddWithValue("@i_ItemsOnPage", itemsOnPage);
                sqlCmd.Parameters.AddWithValue("@i_NumPages", numPages);
                sqlCmd.Parameters.AddWithValue("@i_OrderByClause", orderByClause);

                return doSelectCommand(sqlCmd);
            }

            /// <summary>
            /// Counts the rows of a download set whose FileType is 1 or 2, using a parameterized
            /// text query instead of a procedure. A null set id returns 0 without touching the
            /// database; an empty string still runs the query.
            /// </summary>
            internal int SelectDownLoadSetItemsCount(string downLoadSetID)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                int count = 0;
                if (downLoadSetID == null)
                {
                    log.DebugLvl("sqlDMDownload::SelectDownLoadSetItemsCount", 5, "Received Parameters: downLoadID[{0}]", downLoadSetID);
                    log.DebugLvl("sqlDMDownload::SelectDownLoadSetItemsCount", 5, "No download id received. return 0");
                    return count;
                }
                string statement = "";
                // READUNCOMMITTED lets the count read without waiting on other writers' locks, so
                // it may include rows from work that is not yet committed. String.Format has no
                // arguments here and returns the text unchanged.
                statement = String.Format(@"SELECT COUNT(a.DownloadID) FROM DMDownload a WITH (READUNCOMMITTED) 
                                    WHERE a.DownloadSetID = @downLoadSetID AND FileType IN (1,2)");
                SqlCommand sqlCmd = new SqlCommand(statement);
                sqlCmd.CommandType = CommandType.Text;

                sqlCmd.Parameters.AddWithValue("@downLoadSetID", downLoadSetID);
                
                DataTable dt =  doSelectCommand(sqlCmd);

                // Rows.Count is checked before row 0 is read, and a non-numeric cell leaves count
                // at 0 through TryParse.
                if (dt != null && dt.Rows.Count > 0)
                {
                    int.TryParse(dt.Rows[0][0].ToString(), out count);
                }

                return count;
            }

            /// <summary>
            /// Looks up DestinationPath and CabFilePath for one download and writes them into the
            /// ref arguments. Returns true only when exactly one row comes back. A null or empty
            /// downloadID returns false at once and leaves both ref values as the caller passed
            /// them.
            /// </summary>
            internal bool GetDestinationPath(string downloadID,ref string destPath, ref string cabFilePath)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                log.DebugLvl("sqlDMDownload::GetDestinationPath", 5, "Received input param: downloadID [{0}]",downloadID);
                string stmt = "";
                bool isSuccess = false;

                // top 1 caps the result at one row, so the Count == 1 test below fails only when
                // no row matches.
                if(!string.IsNullOrEmpty(downloadID))
                    stmt = String.Format(@"select  top 1 DestinationPath,CabFilePath from DMDownload where DownLoadID = @downloadID");
                else
                    return false;
                try
                {
                    SqlCommand sqlCmd = new SqlCommand(stmt);
                    sqlCmd.CommandType = CommandType.Text;
                    sqlCmd.Parameters.AddWithValue("@downloadID", downloadID);

                    DataTable dt = doSelectCommand(sqlCmd);
                    if (dt != null && dt.Rows != null && dt.Rows.Count == 1)
                    {
                        // A DBNull column leaves its ref value untouched instead of clearing it.
                        // Example: DestinationPath set and CabFilePath NULL gives destPath the
                        // stored path, while cabFilePath keeps what the caller passed, and the
                        // method still returns true.
                        if (dt.Rows[0][dmDownload.Columns.DestinationPath.ToString()] != DBNull.Value)
                            destPath = Convert.ToString(dt.Rows[0][dmDownload.Columns.DestinationPath.ToString()]);

                        if (dt.Rows[0][dmDownload.Columns.CabFilePath.ToString()] != DBNull.Value)
                            cabFilePath = Convert.ToString(dt.Rows[0][dmDownload.Columns.CabFilePath.ToString()]);
                        isSuccess = true;
                    }
                    else
                    {
                        // When no row matches, both outputs are cleared to empty strings and
                        // isSuccess stays false.
                        destPath = "";
                        cabFilePath = "";
                    }
                }catch (Exception ex)
                {
                    // Failures are logged only through DebugLvl at levels 1 and 3, not through
                    // log.Error. The ref values keep whatever they held when the exception was
                    // raised.
                    log.DebugLvl("sqlDMDownload::GetDestinationPath", 1, "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                    log.DebugLvl("sqlDMDownload::GetDestinationPath", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                    isSuccess = false;
                }
                log.DebugLvl("sqlDMDownload::GetDestinationPath", 5, "Return Value and Destination Path for downloadID [{0}], Return Value [{1}], Destination Path [{2}]", downloadID, isSuccess, destPath);
                return isSuccess;
            }
            /// <summary>
            /// Internal function to update Download entries with new download set id.
            /// Whhich is required for Multi select.
            /// </summary>
            /// <param name="downloadSetID"></param>
            /// <param name="userGuid"></param>
            /// <returns></returns>
            internal bool UpdateSetForUserDownloads(string downloadSetID,string userGuid)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                log.DebugLvl("sqlDMDownload::UpdateSetForUserDownloads", 5, "Received input param: downloadSetID [{0}], UserGUID [{1}] ", downloadSetID,userGuid);

                // Only the user's rows with a null or empty DownLoadSetID are claimed, so rows
                // already in a set keep theirs. A second call with another set id moves only rows
                // that were added unassigned in between. Returns doCommand's result and does no
                // exception handling of its own.
                string strStmt = "UPDATE DMDownload SET DownLoadSetID = @downloadSetID WHERE UserGUID = @userGuid AND ISNULL(DownLoadSetID, '') = ''";
                SqlCommand sqlCmd = new SqlCommand(strStmt);
                sqlCmd.CommandType = CommandType.Text;

                sqlCmd.Parameters.AddWithValue("@downloadSetID",downloadSetID);
                sqlCmd.Parameters.AddWithValue("@userGuid", userGuid);

                return doCommand(sqlCmd);
            }

            internal bool UpdateCabFilePath(string downloadID, string cabFilePath)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                log.DebugLvl("sqlDMDownload::GetDestinationPath", 5, "Received input param: downloadID [{0}], cabFilePath [{1}] ", downloadID,cabFilePath);
                                
                // Sets CabFilePath for the single download id given. A downloadID that matches no
                // row changes nothing, and doCommand's result is returned without exception
                // handling here.
                string strStmt = "UPDATE DMDownload SET CabFilePath = @cabFilePath WHERE  DownLoadID = @downloadID";
                SqlCommand sqlCmd = new SqlCommand(strStmt);
                sqlCmd.CommandType = CommandType.Text;

                sqlCmd.Parameters.AddWithValue("@cabFilePath",cabFilePath);
                sqlCmd.Parameters.AddWithValue("@downloadID", downloadID);

                return doCommand(sqlCmd);
            }

            /// <summary>
            /// Method to return the DMDownload records based on Download Id or download setID
            /// </summary>
            /// <param name="downloadIdList"></param>
            /// <param name="downloadSetIdList"></param>
            /// <returns></returns>
            internal DataTable GetAllPaths(string downloadIdList,string downloadSetIdList)
            {
                // Declare Local Variables
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                DataTable dt = null;
                try
                {
                    log.DebugLvl("sqlDMDownload::GetAllPaths", 5, "Received Parameters: downLoadIDList[{0}],downloadSetIdList : [{1}]", String.IsNullOrEmpty(downloadIdList) ? "Empty/Null" : downloadIdList,
                                                                                                                                         String.IsNullOrEmpty(downloadSetIdList) ? "Empty/Null" : downloadSetIdList);

                    // ISNULL maps missing paths to empty strings, so callers can read every column
                    // as a string without DBNull checks.
                    string stmt = "SELECT DownLoadID,ISNULL(DestinationPath,'') AS DestinationPath,ISNULL(CabFilePath,'') AS CabFilePath FROM DMDownload ";

                    SqlCommand sqlCmd = new SqlCommand();
                    sqlCmd.CommandType = CommandType.Text;

                    // downloadIdList takes precedence when both lists are given; the set list is
                    // used only when the id list is null or empty. Each list goes as one
                    // parameter, and dbo.splitStringToTable turns it into rows in its ID column.
                    if (!string.IsNullOrEmpty(downloadIdList))
                    {
                        stmt += " WHERE DownLoadID IN (SELECT ID FROM dbo.splitStringToTable(@downloadIdList))";
                        sqlCmd.CommandText = stmt;
                        sqlCmd.Parameters.AddWithValue("@downloadIdList", downloadIdList);
                    }
                    else if (!string.IsNullOrEmpty(downloadSetIdList))
                    {
                        stmt += " WHERE DownLoadSetID IN (SELECT ID FROM dbo.splitStringToTable(@downloadSetIdList))";
                        sqlCmd.CommandText = stmt;
                        sqlCmd.Parameters.AddWithValue("@downloadSetIdList", downloadSetIdList);
                    }
                    else
                    {
                        // When neither list is given, stmt is emptied so the check below skips the
                        // query, and the method returns null rather than every row of the table.
                        log.DebugLvl("sqlDMDownload::GetAllPaths", 5, "Will not  process as no where clause found");
                        dt = null;
                        stmt = string.Empty;
                    }

                    if (!string.IsNullOrEmpty(stmt))
                    {
                        dt = doSelectCommand(sqlCmd);
                    }                    
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and rethrown here, unlike the write methods, which
                    // return false.
                    log.logException("sqlDMDownload::GetAllPaths", ex);
                    throw ex;
                }
                return dt;
            }

            internal bool DeleteBulk(string iXml)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                try
                {
                    SqlCommand sqlCmd = new SqlCommand("sp_dm2_PruneDownloadBulk");
                    sqlCmd.CommandType = CommandType.StoredProcedure;

                    sqlCmd.Parameters.AddWithValue("@i_downloadXML", iXml);

                    doCommand(sqlCmd);
                }
                catch (Exception ex)
                {
                    log.Error("sqlDMDownload::DeleteBulk", "Failed to execute the command [sp_dm2_PruneDownloadBulk].");
                    log.Error("sqlDMDownload::DeleteBulk", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                    log.DebugLvl("sqlDMDownload::DeleteBulk", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        log.Error("sqlDMDownload::DeleteBulk", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                        log.DebugLvl("sqlDMDownload::DeleteBulk", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                    }
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Method to fetch the prune able records
            /// </summary>
            /// <returns></returns>
            internal DataTable GetDownloadIdsToPrune()
            {
                // Declare Local Variables
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                DataTable dataTable = null;
                try
                {
                    // Selects the DownloadID of rows whose FileType is neither 1 nor 2 and whose
                    // CreateTime is more day boundaries in the past than the
                    // PRUNE_TIME_IN_DMDOWNLOAD_IN_DAYS setting, or 7 when that setting is missing.
                    // Example with no setting: a row created 8 days ago has DATEDIFF 8 > 7 and is
                    // returned, while one created 7 days ago is not. Column names come from
                    // dmDownload.Columns.
                    string strStatement = String.Format(" SELECT {0} FROM DMDownload WHERE {1} NOT IN (1,2) AND " +
                     "DATEDIFF(DD,{2},GETDATE()) > ISNULL((SELECT CONVERT(INT,S.SettingValue) FROM DMSetting AS S WHERE " +
                     "S.SettingName = 'PRUNE_TIME_IN_DMDOWNLOAD_IN_DAYS'),7)", 
                     dmDownload.Columns.DownloadID.ToString(), dmDownload.Columns.FileType.ToString(),
                     dmDownload.Columns.CreateTime.ToString());

                    // The statement has no parameters and is run as plain text through
                    // doSafeSelect.
                    dataTable  = doSafeSelect(strStatement);
                }
                catch (Exception ex)
                {
                    // The exception is logged and then rethrown, so the caller sees the failure
                    // instead of a null table.
                    log.logException("sqlDMDownload::GetDownloadIdsToPrune", ex);
                    throw ex;
                }
                return dataTable;
            }


            /// <summary>
            /// Method to fetch all valid file paths in DM download table.
            /// </summary>
            /// <returns></returns>
            internal static string GetAllFilePaths()
            {
                string strAllPaths = string.Empty;
                string stmt = string.Empty;
                // Builds one ';'-joined string of every non-empty DestinationPath in a single
                // round trip. COALESCE leaves out the separator before the first path because
                // @filePath starts as NULL. Example: rows "A" and "B" give "A;B". CabFilePath
                // values are not included.
                stmt = String.Format("DECLARE @filePath VARCHAR(MAX);SET @filePath = null;" +
                                     "SELECT @filePath = COALESCE(@filePath+';','') + DestinationPath" +
                                     " FROM DMDownload WHERE DestinationPath is not null and LEN(DestinationPath) > 0 ;" +
                                     "SELECT @filePath");

                DataTable dt = doSafeSelect(stmt);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    // With no qualifying rows, the final SELECT returns NULL, and this check turns
                    // that into an empty string.
                    if (dt.Rows[0][0] != DBNull.Value)
                    {
                        strAllPaths = Convert.ToString(dt.Rows[0][0]);
                    }
                }
                return strAllPaths;
            }

            /// <summary>
            /// Counts rows that have a non-empty DestinationPath or CabFilePath. The filter is the
            /// same as in GetFilePaths, so the count gives the last row number a caller can request
            /// there. The READUNCOMMITTED hint lets it read without waiting on locks.
            /// </summary>
            internal static long GetFilePathsCount()
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                long totalCount = 0;
                string stmt = string.Empty;
                stmt = String.Format("SELECT COUNT(*) FROM DMDownload WITH (READUNCOMMITTED)" +
                                        "WHERE LEN(ISNULL(DestinationPath, '')) > 0 OR LEN(ISNULL(CabFilePath, '')) > 0");

                log.DebugLvl("sqlResultSet::GetFilePathsCount", 5, "Statement : [{0}]", stmt);

                DataTable dt = sqlBase.doSafeSelect(stmt);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    // A DBNull or missing result leaves totalCount at 0.
                    if (dt.Rows[0][0] != DBNull.Value)
                    {
                        totalCount = Convert.ToInt64(dt.Rows[0][0].ToString());
                    }
                }

                log.DebugLvl("sqlResultSet::GetFilePathsCount", 3, "Total count : [{0}]", totalCount);
                return totalCount;
            }

            /// <summary>
            /// Numbers the rows matching the GetFilePathsCount filter in ascending DestinationPath
            /// order and returns the path pairs numbered stOffset through endOffset, both ends
            /// included. Example: a count of 250 pages as 1–100, 101–200 and 201–250. Missing paths
            /// come back as empty strings. On any exception the error is logged and null is
            /// returned.
            /// </summary>
            internal static DataTable GetFilePaths(long stOffset, long endOffset)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                DataTable dt = null;
                try
                {
                    string stmt = string.Empty;
                    stmt = "WITH [dm2_GetDownload] AS " +
                            "(SELECT DestinationPath,CabFilePath, ROW_NUMBER() OVER (order by DestinationPath asc) AS RowNumber FROM DMDownload WITH (READUNCOMMITTED) " +
                            "WHERE LEN(ISNULL(DestinationPath, '')) > 0 OR LEN(ISNULL(CabFilePath, '')) > 0) " +
                            "SELECT ISNULL(DestinationPath, '') AS DestinationPath,ISNULL(CabFilePath, '') AS 'CabFilePath' " +
                            "FROM [dm2_GetDownload] WHERE RowNumber BETWEEN @stOffset AND @endOffset";

                    SqlCommand sqlCmd = new SqlCommand(stmt);
                    sqlCmd.CommandType = CommandType.Text;

                    // The offsets are bound as parameters, so the same statement text serves every
                    // page.
                    sqlCmd.Parameters.AddWithValue("@stOffset", stOffset);
                    sqlCmd.Parameters.AddWithValue("@endOffset", endOffset);

                    dt = doSelectCommand(sqlCmd);
                }
                catch (Exception ex)
                {
                    log.Error("sqlResultSet::GetFilePaths", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                    log.DebugLvl("sqlResultSet::GetFilePaths", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                    // Result
                    if (ex.InnerException != null)
                    {
                        log.Error("sqlResultSet::GetFilePaths", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                        log.DebugLvl("sqlResultSet::GetFilePaths", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                    }
                }

                return dt;
            }

            /// <summary>
            /// Update containerGuid for downloadids
            /// </summary>
            /// <returns></returns>
            internal bool UpdateContainerId(string downloadIds, string containerGuid)
            {
                // Declare Local Variables
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                log.DebugLvl("sqlDMDownload::UpdateContainerId", 5, "Received Param: containerGuid - [{0}],downloadIds - [{1}]", containerGuid, downloadIds);

                // Assigns containerGuid to every download whose id appears in the downloadIds
                // list, which dbo.splitStringToTable splits into rows. No CommandType is set, so
                // the SqlCommand default of Text applies. doCommand's result is returned as is.
                string stmt = "UPDATE DMDownload SET ContainerID = @containerGuid WHERE DownLoadID IN (SELECT ID FROM dbo.splitStringToTable(@downloadIds))";
                SqlCommand sqlCmd = new SqlCommand(stmt);
                sqlCmd.Parameters.AddWithValue("@containerGuid", containerGuid);
                sqlCmd.Parameters.AddWithValue("@downloadIds", downloadIds);

                return doCommand(sqlCmd);
            }

            /// <summary>
            /// Lists the distinct restore jobs a user created downloads for within the last
            /// withInHours hours, leaving out any jobs named in excludeRestoreJobs. The other
            /// columns are constants, so the table has a fixed job-list shape and DISTINCT yields
            /// one row per RestoreJobID. On an exception the error is logged and null is returned.
            /// </summary>
            internal DataTable GetRestoreJobId(string userGuid, int withInHours, string excludeRestoreJobs)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                DataTable dt = null;

                try
                {
                    if (excludeRestoreJobs == null)
                        excludeRestoreJobs = string.Empty;

                    // Commas become semicolons, so "12,15" is sent as "12;15", the same separator
                    // Delete uses when it builds a list for dbo.splitStringToTable.
                    excludeRestoreJobs = excludeRestoreJobs.Replace(",", ";");

                    log.DebugLvl("sqlDMDownload::GetRestoreJobId", 5, "Input Param --> userGuid : [{0}],withinHours : [{1}], excludeRestoreJobs : [{2}]", userGuid, withInHours, excludeRestoreJobs);

                    string strStmt = string.Empty;
                    string strWhereClause = string.Empty;

                    if (string.IsNullOrEmpty(userGuid))
                        userGuid = string.Empty;

                    // Zero or negative hours fall back to 168, so a call with 0 looks back 168
                    // hours.
                    if (withInHours <= 0)
                        withInHours = 168;

                    // The NOT IN clause and its @excludeRestoreJobs parameter are added under the
                    // same condition, so the statement never names a parameter that was not
                    // supplied.
                    if (!string.IsNullOrEmpty(excludeRestoreJobs))
                    {
                        strWhereClause = String.Format(" AND RestoreJobID NOT IN (SELECT ID FROM dbo.splitStringToTable(@excludeRestoreJobs)) ");
                    }

                    // datediff(hh, ...) counts the hour boundaries crossed. With 168, a row 168
                    // boundaries old is still included and one 169 old is not. Only rows with
                    // RestoreJobID above 0 are considered.
                    strStmt = String.Format(@"SELECT DISTINCT RestoreJobID,JobType = 'Retrieve' ,DestinationComputer = '' , Status = 0,Progress = 0,Errors = 0,StartTime = '',EndTime = ''
                                      FROM DMDownload AS D  WHERE RestoreJobID > 0 AND datediff(hh, D.CreateTime, getdate()) <= @withInHours AND UserGUID = @userGuid {0}", strWhereClause);

                    SqlCommand sqlCmd = new SqlCommand(strStmt);
                    sqlCmd.CommandType = CommandType.Text;

                    if (!string.IsNullOrEmpty(excludeRestoreJobs))
                    {
                        sqlCmd.Parameters.AddWithValue("@excludeRestoreJobs", excludeRestoreJobs);
                    }
                    sqlCmd.Parameters.AddWithValue("@withInHours", withInHours);
                    sqlCmd.Parameters.AddWithValue("@userGuid", userGuid);

                    dt = doSelectCommand(sqlCmd);
                }
                catch (Exception ex)
                {
                    log.Error("sqlDMDownload::GetRestoreJobId", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                    log.DebugLvl("sqlDMDownload::GetRestoreJobId", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                    
                    // Result
                    if (ex.InnerException != null)
                    {
                        log.Error("sqlDMDownload::GetRestoreJobId", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                        log.DebugLvl("sqlDMDownload::GetRestoreJobId", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                    }
                }
                return dt;
            }

            /// <summary>
            /// Deletes the downloads and their result sets of the given restore jobs
            /// that have status 0 and are older than the configured reset time.
            /// </summary>
            /// <param name="restoreJobIds"></param>
            /// <returns></returns>
            internal bool Delete(List<int> restoreJobIds)
            {
                // Get the logger
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                // Starts as false, so a null or empty list returns false without any database
                // call, and so does an exception.
                bool isSucces = false;
                try
                {
                    if (restoreJobIds != null && restoreJobIds.Count > 0)
                    {
                        // Construct a single string with all ; seperated jobs
                        string jobIds = string.Join(";", restoreJobIds.Select(item => item.ToString()).ToArray());
                        string stmt = string.Empty;
                        // Example: restore jobs 3 and 7 give @jobIds "3;7". The batch first
                        // collects the matching DownloadIDs into a temporary table, then deletes
                        // DMDownloadResultSet rows before DMDownload rows, so result sets go
                        // before the downloads they belong to and both deletes use the same id
                        // list. Rows qualify when Status is 0 and CreateTime is more day
                        // boundaries back than RESET_TIME_IN_DMDOWNLOAD_IN_DAYS, or 10 when that
                        // setting is missing.
                        stmt = String.Format(@"
                        CREATE TABLE #tblDownloadID ([DownloadID] [varchar](36))
                        INSERT INTO #tblDownloadID 
                        SELECT {1} FROM DMDownload WHERE 
	                          {0} IN (select * from dbo.splitStringToTable(@jobIds)) AND {3} = 0 AND
	                          DATEDIFF(dd,{2},GETDATE()) > 
						ISNULL((SELECT CONVERT(INT,S.SettingValue) FROM DMSetting AS S WHERE S.SettingName ="
                                             + @" 'RESET_TIME_IN_DMDOWNLOAD_IN_DAYS'),10)
                        IF((SELECT COUNT(*) FROM #tblDownloadID) > 0)
                        BEGIN
	                        DELETE FROM DMDownloadResultSet 
	                        WHERE {1} IN (SELECT DownloadID FROM #tblDownloadID)
	                        DELETE FROM DMDownload
                            WHERE {1} IN (SELECT DownloadID FROM #tblDownloadID)
                        END	
                        DROP TABLE #tblDownloadID",
                            dmDownload.Columns.RestoreJobID.ToString(),dmDownload.Columns.DownloadID.ToString(),
                            dmDownload.Columns.CreateTime.ToString(),dmDownload.Columns.Status.ToString());
                        SqlCommand sqlCmd = new SqlCommand(stmt);
                        sqlCmd.CommandType = CommandType.Text;

                        sqlCmd.Parameters.AddWithValue("@jobIds", jobIds);

                        // Returns doCommand's result. The temporary table is dropped at the end of
                        // the same batch.
                        isSucces = doCommand(sqlCmd);
                    }
                }
                catch (Exception ex)
                {
                    // Result
                    log.Error("sqlResultSet::Delete", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                    log.DebugLvl("sqlResultSet::Delete", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                    // Result
                    if (ex.InnerException != null)
                    {
                        log.Error("sqlResultSet::Delete", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                        log.DebugLvl("sqlResultSet::Delete", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                    }
                }
                return isSucces;
            }
        }
    }
}
