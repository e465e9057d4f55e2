/*
 * Runs two compliance-policy stored procedures and turns their result sets into plain values for
 * the caller. UpdateItemStatusForCompDirectorPolicy checks its string arguments, runs the status
 * update and reads an error code and error string from the first returned row to choose between
 * true and false. GetResultItemTags reads a tag GUID string from the first row of a result-set
 * query. Both methods catch every exception, log its type, message and stack trace plus one level
 * of inner exception, and report failure through their return value instead of throwing.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using DM2WebLib.Utils;
using System.Data;
using DM2WebLib;
using System.Data.SqlTypes;

namespace DM2WebDB.SQL2005
{
    internal class sqlComplianceDirector : sqlBase
    {
        internal sqlComplianceDirector()
        {
        }

        /// <summary>
        /// Every key that b reports through dmKeys is copied as is, null values included, with no
        /// filter on column names.
        /// </summary>
        internal sqlComplianceDirector(dbBase b)
        {
            foreach (string s in b.dmKeys())
                this[s] = b[s];
        }

        #region Public Members
        
        /// <summary>
        /// Returns false when UserGUID or containerID is null or empty, when the call throws, or
        /// when the first result row reports an error; otherwise it returns true. retainOption,
        /// operationTypeFlags and jobId are passed through unchecked.
        /// </summary>
        public bool UpdateItemStatusForCompDirectorPolicy(int retainOption, String UserGUID, string containerID, int operationTypeFlags, int jobId)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();

            if (string.IsNullOrEmpty(UserGUID) || string.IsNullOrEmpty(containerID))
            {
                ev.DebugLvl("sqlComplianceDirector::UpdateItemStatusForCompDirectorPolicy", 1,
                    "One or more argument supplied are null or empty. Cannot proceed from here. " +
                    "UserGuid:[{0}], ContainerID:[{1}]",
                    new object[] { UserGUID, containerID });
                return false;
            }

            ev.DebugLvl("sqlComplianceDirector::UpdateItemStatusForCompDirectorPolicy", 5,
                "Received Parameters: containerID:[{0}], UserGUID:[{1}], RetainOption:[{2}], operationTypeFlags: [{3}]",
                new object[] { containerID, UserGUID, retainOption, operationTypeFlags });

            try
            {
                SqlCommand q = new SqlCommand("sp_dm2_UpdateCompliancePolicyItemsStatus");
                q.CommandType = CommandType.StoredProcedure;
                q.Parameters.AddWithValue("@i_RetainOption", retainOption);
                q.Parameters.AddWithValue("@i_UserGUID", UserGUID);
                q.Parameters.AddWithValue("@i_ContainerID", containerID);
                q.Parameters.AddWithValue("@i_OperationTypeFlags", operationTypeFlags);
                q.Parameters.AddWithValue("@i_JobID", jobId);

                // The procedure reports errors through its result set. A null or empty table means
                // success, and a missing ErrorCode or ErrorString column counts as 0 or empty.
                DataTable tblResultSetData = sqlBase.doSelectCommand(q);

                if (tblResultSetData != null && tblResultSetData.Rows.Count > 0)
                {
                    int errorCode = tblResultSetData.Columns.Contains("ErrorCode") ? Convert.ToInt32(tblResultSetData.Rows[0]["ErrorCode"]) : 0;
                    string errorString = tblResultSetData.Columns.Contains("ErrorString") ? Convert.ToString(tblResultSetData.Rows[0]["ErrorString"]) : string.Empty;
                    // Either condition alone means failure. For example, ErrorCode 0 with
                    // ErrorString "x" returns false, while ErrorCode -1 with an empty string
                    // passes as success. A DBNull ErrorString converts to an empty string, but a
                    // DBNull ErrorCode makes Convert.ToInt32 throw InvalidCastException, which the
                    // catch turns into false.
                    if (errorCode > 0 || !string.IsNullOrEmpty(errorString))
                    {
                        ev.Error("sqlComplianceDirector::UpdateItemStatusForCompDirectorPolicy", "Error information returned by stored procedure sp_dm2_UpdateCompliancePolicyItemsStatus: Error Code = {0}, Error String = {1}",
                            new object[] { errorCode, errorString });
                        return false;
                    }
                }

            }
            catch (Exception exception)
            {
                // Messages are logged at Error level and stack traces only at debug level 3. Only
                // the first inner exception is logged, not deeper ones.
                ev.Error("sqlComplianceDirector::UpdateItemStatusForCompDirectorPolicy", "Failed to execute the command [sp_dm2_UpdateCompliancePolicyItemsStatus].");

                ev.Error("sqlComplianceDirector::UpdateItemStatusForCompDirectorPolicy",
                         "Exception [{0}]. Error message ...\n\t{1}",
                         new object[] { (exception.GetType()), exception.Message });
                ev.DebugLvl("sqlComplianceDirector::UpdateItemStatusForCompDirectorPolicy", 3,
                         "Exception [{0}] stack trace \n{1}",
                         new object[] { exception.GetType(), exception.StackTrace });
                if (exception.InnerException != null)
                {
                    ev.Error("sqlComplianceDirector::UpdateItemStatusForCompDirectorPolicy",
                        "InnerException is [{0}]. Error message ...\n\t{1}",
                        new object[] { exception.InnerException.GetType(), exception.InnerException.Message });
                    ev.DebugLvl("sqlComplianceDirector::UpdateItemStatusForCompDirectorPolicy", 3,
                        "InnerException [{0}] stack trace \n{1}",
                        new object[] { exception.InnerException.GetType(), exception.InnerException.StackTrace });
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the TagGuids value of the first row as a string. It returns an empty string when
        /// the procedure gives no rows, lacks that column, or throws. A null or empty resultSetID
        /// is handed back unchanged without touching the database, so the caller can receive null.
        /// </summary>
        internal string GetResultItemTags(string resultSetID)
        {
            string tagguids = string.Empty;
            EvDebugDM2Wrapper ev = LogUtil.getLogger();

            if (string.IsNullOrEmpty(resultSetID))
            {
                ev.DebugLvl("sqlComplianceDirector::GetResultItemTags", 1,
                    "One or more argument supplied are null or empty. Cannot proceed from here. " +
                    "ResultSetID:[{0}]",
                    new object[] { resultSetID });
                return resultSetID;
            }

            ev.DebugLvl("sqlComplianceDirector::GetResultItemTags", 5,
                "Received Parameters: ResultSetID:[{0}]",
                new object[] { resultSetID });

            try
            {
                SqlCommand q = new SqlCommand("sp_dm2_GetResultSetItemTagGUIDs");
                q.CommandType = CommandType.StoredProcedure;
                q.Parameters.AddWithValue("@i_ResultSetId ", resultSetID);
                DataTable tblResultSetData = sqlBase.doSelectCommand(q);

                if (tblResultSetData != null && tblResultSetData.Rows.Count > 0)
                {
                    // Convert.ToString turns a DBNull TagGuids value into an empty string; rows
                    // after the first are ignored.
                    tagguids = tblResultSetData.Columns.Contains(dmComplianceDirector.Columns_ItemTags.TagGuids.ToString()) ? Convert.ToString(tblResultSetData.Rows[0][dmComplianceDirector.Columns_ItemTags.TagGuids.ToString()]) : string.Empty;
                }
            }
            catch (Exception exception)
            {
                ev.Error("sqlComplianceDirector::GetResultItemTags", "Failed to execute the command [sp_dm2_UpdateCompliancePolicyItemsStatus].");

                ev.Error("sqlComplianceDirector::GetResultItemTags",
                         "Exception [{0}]. Error message ...\n\t{1}",
                         new object[] { (exception.GetType()), exception.Message });
                ev.DebugLvl("sqlComplianceDirector::GetResultItemTags", 3,
                         "Exception [{0}] stack trace \n{1}",
                         new object[] { exception.GetType(), exception.StackTrace });
                if (exception.InnerException != null)
                {
                    ev.Error("sqlComplianceDirector::GetResultItemTags",
                        "InnerException is [{0}]. Error message ...\n\t{1}",
                        new object[] { exception.InnerException.GetType(), exception.InnerException.Message });
                    ev.DebugLvl("sqlComplianceDirector::GetResultItemTags", 3,
                        "InnerException [{0}] stack trace \n{1}",
                        new object[] { exception.InnerException.GetType(), exception.InnerException.StackTrace });
                }
            }
            return tagguids;
        }

        #endregion
    }
}
