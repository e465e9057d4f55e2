/*
 * Reads job data from the database through two independent paths. One runs a stored procedure,
 * looked up by GetSPToExecute, for a given user GUID and returns its rows. The other selects jobId
 * values from JMJobStats rows with fixed opType and status filters into a list the caller
 * supplies. Both log any exception and do not rethrow it, reporting failure through an empty table
 * or a false result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.DorneNia
{
    internal sealed class csInfoManagementJobs : csBase
    {
        /// <summary>
        /// Copies every key from the given dbBase into this instance through the indexers.
        /// </summary>
        internal csInfoManagementJobs (dbBase _oInst)
        {
            foreach (string sKey in _oInst.dmKeys())
            {
                this[sKey] = _oInst[sKey];
            }
        }

        internal DataTable GetInfoManagementJobStatus(String userGuid)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            DataTable dtRs = new DataTable();
            string sSQL = "";
            // When the lookup fails, the empty table is returned and no command runs. On success
            // sSQL holds the procedure name, written through the ref parameter.
            if (!GetSPToExecute("JMGetJobStatusForComplianceJobs", "99999999999999999999", ref sSQL))
            {
                return dtRs;
            }

            try
            {
                SqlCommand sqlCommand = new SqlCommand(sSQL);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.AddWithValue("@userguid", userGuid);
                // If this throws, dtRs stays the empty table created above, so callers see the
                // same result for a failure as for no rows.
                dtRs = csBase.doSelectCommand(sqlCommand);
            }
            catch (Exception ex)
            {
                logger.Error("csInfoManagementJobs::GetInfoManagementJobStatus", "Failed to execute the command [" + sSQL + "].");
                logger.Error("csInfoManagementJobs::GetInfoManagementJobStatus", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                logger.DebugLvl("csInfoManagementJobs::GetInfoManagementJobStatus", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                if (ex.InnerException != null)
                {
                    logger.Error("csInfoManagementJobs::GetInfoManagementJobStatus", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    logger.DebugLvl("csInfoManagementJobs::GetInfoManagementJobStatus", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }
            }
            return dtRs;
        }

        // Retrieve list of jobs belonging to legal hold
        internal static bool GetCompletedLegalHoldJobList(List<String> completedLegalHoldJobList)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            bool success = false;
            try
            {
                string sSQL = "select jobId from JMJobStats where opType=64 and status = 2";
                DataTable dtRs = csBase.doSafeSelect(sSQL);

                // The method returns true only when at least one row came back. An empty result
                // returns false even though the query ran, and the list is left as it was.
                if (dtRs != null && dtRs.Rows != null && dtRs.Rows.Count > 0)
                {
                    foreach (DataRow row in dtRs.Rows)
                    {
                        if (row["jobId"] != null)
                        {
                            // Ids are appended as strings to whatever the list already holds, with
                            // no check for duplicates.
                            completedLegalHoldJobList.Add(row["jobId"].ToString());
                        }
                    }
                    success = true;
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, at debug level 1. Ids added before the exception
                // stay in the list, and the method returns false.
                logger.DebugLvl("csInfoManagementJobs::GetCompletedLegalHoldJobList", 1, e.Message);
            }
            return success;
        }
    }
}
