/*
 * Reads and maintains DMContainerExport rows, each recording one export of a container, with its
 * export id, destination path, status and create time. Lookups by export id or container id pick
 * the newest row by CreateTime. Update goes through a stored procedure with only the optional
 * values that were supplied, and DeleteFilePath removes a batch of export ids at once. The static
 * GetFilePaths and GetFilePathsCount page through every non-empty DestPath by row number, with the
 * count giving the range for the offsets. The instance methods log failures and return null or
 * false rather than throwing.
 */
using System;
using DM2WebLib.Utils;
using System.Data.SqlClient;
using System.Data;
using DM2WebLib;

namespace DM2WebDB.SQL2005
{
    internal class sqlContainerExport : sqlBase
    {
        internal sqlContainerExport()
        {

        }
        /// <summary>
        /// Returns a table with at most one row: the export record with the latest CreateTime for
        /// this container. It returns null when reviewSetId is null or empty or when the query
        /// throws.
        /// </summary>
        internal DataTable getReviewSetExportDetails(string reviewSetId)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            DataTable dtStatus = null;
            string query;

            if (string.IsNullOrEmpty(reviewSetId))
            {
                ev.DebugLvl("sqlContainerExport::getReviewSetExportDetails", 2, "reviewSetId is null");                
                return dtStatus = null;
            }

            ev.DebugLvl("sqlContainerExport::getReviewSetExportDetails", 5,
                 "Received Parameters: ExportId[{0}]", new object[] { reviewSetId });

            try
            {
                // TOP 1 with ORDER BY CreateTime DESC keeps only the newest export; if two rows
                // share the latest CreateTime, either one may be returned.
                query = "SELECT TOP 1 * FROM DMContainerExport WHERE ContainerId = @reviewSetId order by CreateTime desc ";

                SqlCommand q = new SqlCommand(query);
                q.CommandType = CommandType.Text;

                q.Parameters.AddWithValue("@reviewSetId", reviewSetId);
                dtStatus = sqlBase.doSelectCommand(q);
            }
            catch (Exception e)
            {
                ev.logException("sqlContainerExport::getReviewSetExportDetails", e);
                dtStatus = null;
            }
            return dtStatus;
        }

        /// <summary>
        /// exportId wins when both ids are given, and reviewSetId is used only when exportId is
        /// null or empty; if both are empty, null is returned without a query. The result is the
        /// raw ExportStatus value of the newest matching row, or null when no row matches, the
        /// value is DBNull, or an exception was logged.
        /// </summary>
        internal object getReviewSetExportStatus(string exportId, string reviewSetId)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            object result = null;
            if (string.IsNullOrEmpty(exportId) && string.IsNullOrEmpty(reviewSetId))
            {
                ev.DebugLvl("sqlContainerExport::getReviewSetExportStatus", 2, "exportId && reviewSetId  are null");                
                return null;
            }

            ev.DebugLvl("sqlContainerExport::getReviewSetExportStatus", 5,
                 "Received Parameters: ExportId[{0}] , reviewSetId [{1}]", new object[] { exportId, reviewSetId });

            try
            {
                string query = string.Empty;
                if (!string.IsNullOrEmpty(exportId))
                    query = "SELECT TOP 1 ExportStatus FROM DMContainerExport WHERE  ExportId = @exportId order by CreateTime desc";
                else
                    query = "SELECT TOP 1 ExportStatus FROM DMContainerExport WHERE  ContainerId = @reviewSetId order by CreateTime desc";

                SqlCommand q = new SqlCommand(query);
                q.CommandType = CommandType.Text;

                // The same test that chose the query picks the parameter, so each query text gets
                // the only parameter it names.
                if (!string.IsNullOrEmpty(exportId))
                    q.Parameters.AddWithValue("@exportId", exportId);
                else
                    q.Parameters.AddWithValue("@reviewSetId", reviewSetId);
                DataTable tblResultSetData = sqlBase.doSelectCommand(q);
                if (tblResultSetData != null && tblResultSetData.Rows.Count > 0)
                {
                    if (!tblResultSetData.Rows[0][0].Equals(System.DBNull.Value))
                    {
                        result = tblResultSetData.Rows[0][0];
                    }
                }
            }
            catch (Exception e)
            {
                ev.logException("sqlContainerExport::getReviewSetExportStatus", e);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Runs sp_dm2_ReviewSetSummary for the container and returns the table from
        /// doSelectCommand as is. A null or empty reviewSetId, or an exception, gives null.
        /// </summary>
        internal DataTable getReviewSetSummary(string reviewSetId)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            DataTable dtStatus = null;

            if (string.IsNullOrEmpty(reviewSetId))
            {
                ev.DebugLvl("sqlContainerExport::getStatus", 2, "reviewSetId is null");                
                return dtStatus = null;
            }

            ev.DebugLvl("sqlContainerExport::getStatus", 5,
                 "Received Parameters: ExportId[{0}]", new object[] { reviewSetId });

            try
            {
                SqlCommand q = new SqlCommand("sp_dm2_ReviewSetSummary");
                q.CommandType = CommandType.StoredProcedure;

                q.Parameters.AddWithValue("@i_ContainerID", reviewSetId);
                dtStatus = sqlBase.doSelectCommand(q);
            }
            catch (Exception e)
            {
                ev.logException("sqlContainerExport::getStatus", e);
                dtStatus = null;
            }
            return dtStatus;
        }

        /// <summary>
        /// exportId and exportStatus are required. containerId, destPath and dateTime are optional,
        /// and each is left out of the procedure call when empty or, for dateTime, equal to
        /// DateTime.MinValue. The method returns false on a missing required value or an exception,
        /// and true otherwise.
        /// </summary>
        internal bool Update(string exportId, string containerId, string destPath, DateTime dateTime, string exportStatus)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            try
            {
                ev.DebugLvl("sqlContainer::Update", 5,
                    "Received Parameters: exportId[{0}], containerId[{1}], destPath[{2}], dateTime[{3}],exportStatus [{4}]"
                    , new object[] { exportId, containerId, destPath, dateTime, exportStatus });

                if (string.IsNullOrEmpty(exportId))
                {
                    ev.DebugLvl("sqlContainer::Update", 1,
                    "ExportId is null. Cant perform operation on DMContainerExport table. ");
                    return false;
                }

                if (string.IsNullOrEmpty(exportStatus))
                {
                    ev.DebugLvl("sqlContainer::Update", 1,
                    "ExportStatus is null. Cant perform operation on DMContainerExport table. ");
                    return false;
                }

                SqlCommand q = new SqlCommand("sp_dm2_UpdateDMContainerExport");
                q.CommandType = CommandType.StoredProcedure;
                // Parameter names come from enum member names, such as "@i_ExportId",
                // "@i_ContainerID" or "@i_CreateTime", so renaming an enum member renames the
                // parameter the procedure receives.
                q.Parameters.AddWithValue("@i_" + dmContainerExport.eDMContainerExport.ExportId.ToString(), exportId);
                q.Parameters.AddWithValue("@i_" + dmContainerExport.eDMContainerExport.ExportStatus.ToString(), exportStatus);

                if (!string.IsNullOrEmpty(containerId))
                {
                    q.Parameters.AddWithValue("@i_" + dmContainerExport.eDMContainerExport.ContainerID.ToString(), containerId);
                }

                if (!string.IsNullOrEmpty(destPath))
                {
                    q.Parameters.AddWithValue("@i_" + dmContainerExport.eDMContainerExport.DestPath.ToString(), destPath);
                }

                // DateTime.MinValue serves as the no-date marker, since a DateTime cannot be null.
                if (!dateTime.Equals(DateTime.MinValue))
                {
                    q.Parameters.AddWithValue("@i_" + dmContainerExport.eDMContainerExport.CreateTime.ToString(), dateTime);
                }

                ev.DebugLvl("sqlContainer::Update", 5,
                        " Command String : [{0}] "
                       , new object[] { q.CommandText });

                // The return value of doCommand is not examined; true means only that no exception
                // was thrown.
                sqlBase.doCommand(q, null);

            }
            catch (Exception e)
            {
                ev.logException("sqlContainer::Update", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// All ids travel as one string that dbo.splitStringToTable breaks into rows with an ID
        /// column, so the delimiter is whatever that function expects. The method returns
        /// doCommand's result, or false after a logged exception.
        /// </summary>
        internal bool DeleteFilePath(string exportIdList)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            bool retVal = false;

            try
            {
                string query = "DELETE DMContainerExport WHERE ExportId IN (SELECT ID FROM dbo.splitStringToTable(@exportIdList))";
                SqlCommand q = new SqlCommand(query);
                q.CommandType = CommandType.Text;

                q.Parameters.AddWithValue("@exportIdList", exportIdList);
                retVal = sqlBase.doCommand(q);
            }
            catch (Exception e)
            {
                ev.logException("sqlContainer::DeleteFilePath", e);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Returns distinct DestPath and ExportId pairs for the container, or null when containerId
        /// is null or empty or the query throws.
        /// </summary>
        internal DataTable getAllDestinationPath(string containerId)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            DataTable dtBasketId = null;
            if (string.IsNullOrEmpty(containerId))
            {
                ev.DebugLvl("sqlContainerExport::getAllDestinationPath", 2, "containerId is null");
                return dtBasketId;
            }

            ev.DebugLvl("sqlContainerExport::getAllDestinationPath", 5,
                 "Received Parameters: containerId[{0}] ", new object[] { containerId });

            try
            {
                // Under SQL Server's default ANSI_NULLS setting, rows whose ExportStatus is NULL
                // fail the <> test and are left out along with the IN_PROGRESS ones.
                string query = "SELECT DISTINCT DestPath,ExportId FROM DMContainerExport WHERE ContainerID = @containerId  AND ExportStatus <> 'IN_PROGRESS'";
                SqlCommand q = new SqlCommand(query);
                q.CommandType = CommandType.Text;

                q.Parameters.AddWithValue("@containerId", containerId);
                dtBasketId = sqlBase.doSelectCommand(q);

            }
            catch (Exception e)
            {
                ev.logException("sqlContainerExport::getAllDestinationPath", e);
            }

            return dtBasketId;
        }

        /// <summary>
        /// Returns the DestPath of the newest row for exportId, or null when exportId is empty, no
        /// row matches, the value is DBNull, or the query throws.
        /// </summary>
        internal object getDestinationPath(string exportId)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            object objDestPath = null;

            if (string.IsNullOrEmpty(exportId))
            {
                ev.DebugLvl("sqlContainerExport::getDestinationPath", 2, "exportId is null");                
                return null;
            }

            ev.DebugLvl("sqlContainerExport::getDestinationPath", 5,
                 "Received Parameters: ExportId[{0}] ", new object[] { exportId });

            try
            {
                string select = "SELECT TOP 1 DestPath FROM DMContainerExport WHERE ExportId = @exportId order by CreateTime desc";

                SqlCommand q = new SqlCommand(select);
                q.CommandType = CommandType.Text;

                q.Parameters.AddWithValue("@exportId", exportId);

                DataTable tblResultSetData = sqlBase.doSelectCommand(q);
                if (tblResultSetData != null && tblResultSetData.Rows.Count > 0)
                {
                    if (!tblResultSetData.Rows[0][0].Equals(System.DBNull.Value))
                    {
                        objDestPath = tblResultSetData.Rows[0][0];
                    }
                }


            }
            catch (Exception e)
            {
                ev.logException("sqlContainerExport::getDestinationPath", e);
                objDestPath = null;
            }
            return objDestPath;
        }

        /// <summary>
        /// Returns the distinct DestPath values whose row numbers fall in the inclusive range
        /// stOffset to endOffset. Rows are numbered from 1 over every row with a non-empty
        /// DestPath, sorted ascending. Returns null after a logged exception.
        /// </summary>
        internal static DataTable GetFilePaths(long stOffset, long endOffset)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            DataTable table = null;
            try
            {
                string query = string.Empty;

                // Rows are numbered before DISTINCT is applied, so duplicates shrink a page and
                // can repeat across pages. For example, paths A, A, B get numbers 1, 2, 3: offsets
                // 1 to 2 return just A, and offsets 2 to 3 return A again next to B. LEN ignores
                // trailing spaces, so a path of only spaces is excluded, and READUNCOMMITTED can
                // return uncommitted rows.
                query = string.Format(@"WITH [dm2_GetContainerExport] AS " +
                                  "(SELECT DestPath, ROW_NUMBER() OVER (ORDER BY DestPath ASC) AS RowNumber" +
                                  " FROM [DMContainerExport] WITH (READUNCOMMITTED) WHERE LEN(ISNULL(DestPath, '')) > 0) " +
                                  "SELECT DISTINCT DestPath FROM [dm2_GetContainerExport] " +
                                  "WHERE RowNumber BETWEEN @stOffset AND @endOffset");


                SqlCommand cmd = new SqlCommand(query);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@stOffset", stOffset);
                cmd.Parameters.AddWithValue("@endOffset", endOffset);
                table = sqlBase.doSelectCommand(cmd);
            }
            catch (Exception ex)
            {
                ev.Error("sqlResultSet::GetFilePaths",
                    "Exception [{0}]. Error message ...\n\t{1}",
                    new object[] { ex.GetType(), ex.Message });
                ev.DebugLvl("sqlResultSet::GetFilePaths", 3,
                    "Exception [{0}] stack trace \n{1}",
                    new object[] { ex.GetType(), ex.StackTrace });
                if (ex.InnerException != null)
                {
                    ev.Error("sqlResultSet::GetFilePaths",
                        "InnerException is [{0}]. Error message ...\n\t{1}",
                        new object[] { ex.InnerException.GetType(), ex.InnerException.Message });
                    ev.DebugLvl("sqlResultSet::GetFilePaths", 3,
                        "InnerException [{0}] stack trace \n{1}",
                        new object[] { ex.InnerException.GetType(), ex.InnerException.StackTrace });
                }

            }
            return table;
        }

        /// <summary>
        /// Counts rows with a non-empty DestPath under the same filter and hint as GetFilePaths,
        /// without DISTINCT. The count therefore equals the highest row number the paging query can
        /// reach, which makes it the upper bound for endOffset. Returns 0 when the query yields no
        /// row or a DBNull count.
        /// </summary>
        internal static long GetFilePathsCount()
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            long datasetFileCount = 0;
            string query = string.Empty;

            query = string.Format(@"SELECT count(DestPath) FROM [DMContainerExport] WITH (READUNCOMMITTED) WHERE LEN(ISNULL(DestPath, '')) > 0");
            DataTable table = sqlBase.doSafeSelect(query);
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                if (!table.Rows[0][0].Equals(System.DBNull.Value))
                {
                    datasetFileCount = Convert.ToInt64(table.Rows[0][0].ToString());
                }
            }
            ev.DebugLvl("sqlResultSet::GetFilePathsCount", 3,
                "Total count : [{0}]",
                new object[] { datasetFileCount });
            return datasetFileCount;
        }
    }
}
