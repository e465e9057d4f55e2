/*
 * Fills job status details into a caller-supplied table of restore jobs. It collects the positive
 * job ids from that table and sends them in size-limited batches to the resolved
 * JMGetJobStatusForJobIdList procedure, then merges the batch results. Matching status rows are
 * copied into the caller's rows in place. Ids with no status row are added to invalidJobIds.
 */
using DM2WebLib;
using DM2WebLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace DM2WebDB.DorneNia
{
    sealed class csRestoreJob : csBase
    {
        enum Columns
        {
            jobId,
            status,
            percentcomplete,
            totCompBytes,
            totUnCompBytes,
            pendingReason,
            jobStartTime,
            jobEndTime,
            destClientId,
            destClientName,
            taskId
        }
        internal csRestoreJob() { } 
        internal csRestoreJob(dbBase ObjToCopy) { foreach (string col in ObjToCopy.dmKeys()) { this[col] = ObjToCopy[col]; } }
        /// <summary>
        /// Returns true for empty input and for a completed pass, and false when the procedure
        /// cannot be resolved or anything throws. invalidJobIds may be null, in which case missing
        /// ids go unrecorded; existing entries are kept.
        /// </summary>
        internal Boolean GetStatus(DataTable dtRestoreJob, ref List<int> invalidJobIds)
        {
            EvDebugDM2Wrapper oLog = LogUtil.getLogger();
            try
            {
                // With no rows there is nothing to look up, so the method succeeds without a
                // database call.
                if (dtRestoreJob == null || dtRestoreJob.Rows == null || dtRestoreJob.Rows.Count <= 0)
                    return true;
                string sqlToUse = "";
                if (!csBase.GetSPToExecute("JMGetJobStatusForJobIdList", "99999999999999999999", ref sqlToUse)) return false;
                string strJobIds = "";
                int jobId = 0;
                for (int lCtrl = 0; lCtrl < dtRestoreJob.Rows.Count; lCtrl++)
                {
                    // A DBNull job id makes Convert.ToInt32 throw, which sends the method to the
                    // catch and a false result.
                    jobId = Convert.ToInt32(dtRestoreJob.Rows[lCtrl][dmRestoreJob.Columns.RestoreJobId.ToString()]);
                    // Zero and negative ids are skipped, both here and when results are copied
                    // back. Duplicate ids are not removed.
                    if (jobId <= 0)
                        continue;
                    if (strJobIds.Length > 0)
                        strJobIds += ",";
                    strJobIds += jobId.ToString();
                }

                if (strJobIds.Length > 0)
                {
                    if (strJobIds.Length > 0)
                        strJobIds = "(" + strJobIds + ")";
                    // The list travels as a fixed-length char of 2048 characters, so it is padded
                    // with spaces and a longer list is sent in several calls of at most 2048 characters.
                    DataTable dtMain = null;
                    // Strips the parentheses and splits the list again into single ids. For
                    // example, rows with 12, 0 and 7 give "12,7", then "(12,7)", then ["12","7"].
                    string[] ids = strJobIds.Substring(1, strJobIds.Length - 2).Split(',');
                    int idx = 0;
                    while (idx < ids.Length)
                    {
                        string batch = "";
                        // The extra 3 leaves room for one comma and the two parentheses, so a
                        // wrapped batch never exceeds 2048 characters. A 2040-character batch can
                        // take a 5-digit id (2040+5+3 = 2048), giving 2046 characters plus the
                        // parentheses. The first id of a batch is always taken.
                        while (idx < ids.Length && (batch.Length == 0 || batch.Length + ids[idx].Length + 3 <= 2048))
                        {
                            batch += (batch.Length > 0 ? "," : "") + ids[idx];
                            idx++;
                        }
                        SqlCommand cmd = new SqlCommand(sqlToUse);
                        cmd.CommandType = CommandType.StoredProcedure;
                        SqlParameter param1 = new SqlParameter("@i_JobIds", SqlDbType.Char, 2048);
                        param1.Value = "(" + batch + ")";
                        cmd.Parameters.Add(param1);

                        DataTable dtPart = csBase.doSelectCommand(cmd);
                        // A null part discards everything gathered so far and stops batching. No
                        // rows are then updated and no ids are marked invalid, yet the method
                        // still returns true.
                        if (dtPart == null)
                        {
                            dtMain = null;
                            break;
                        }
                        // Later parts are appended through Merge, so dtMain holds the rows of
                        // every batch.
                        if (dtMain == null)
                            dtMain = dtPart;
                        else
                            dtMain.Merge(dtPart);
                    }
                    if (dtMain != null)
                    {
                        for (int lCtrl = 0; lCtrl < dtRestoreJob.Rows.Count; lCtrl++)
                        {
                            jobId = Convert.ToInt32(dtRestoreJob.Rows[lCtrl][dmRestoreJob.Columns.RestoreJobId.ToString()]);
                            if (jobId > 0)
                            {
                                // The filter reads like "jobId = 12"; when several status rows
                                // match, only the first is used.
                                DataRow[] dr = dtMain.Select(csRestoreJob.Columns.jobId.ToString() + " = " + jobId);
                                if (dr.Length > 0)
                                {
                                    dtRestoreJob.Rows[lCtrl][dmRestoreJob.Columns.DestinationComputer.ToString()] = dr[0][csRestoreJob.Columns.destClientName.ToString()];
                                    dtRestoreJob.Rows[lCtrl][dmRestoreJob.Columns.Status.ToString()] = dr[0][csRestoreJob.Columns.status.ToString()];
                                    dtRestoreJob.Rows[lCtrl][dmRestoreJob.Columns.Progress.ToString()] = dr[0][csRestoreJob.Columns.percentcomplete.ToString()];
                                    // Errors is an Int32 column; a non-numeric pending reason leaves it empty.
                                    int pendingReasonValue;
                                    dtRestoreJob.Rows[lCtrl][dmRestoreJob.Columns.Errors.ToString()] = int.TryParse(Convert.ToString(dr[0][csRestoreJob.Columns.pendingReason.ToString()]), out pendingReasonValue) ? (object)pendingReasonValue : DBNull.Value;
                                    dtRestoreJob.Rows[lCtrl][dmRestoreJob.Columns.StartTime.ToString()] = dr[0][csRestoreJob.Columns.jobStartTime.ToString()];
                                    dtRestoreJob.Rows[lCtrl][dmRestoreJob.Columns.EndTime.ToString()] = dr[0][csRestoreJob.Columns.jobEndTime.ToString()];
                                }
                                else
                                {
                                    // An id absent from every batch result is recorded once, even
                                    // if it appears on several rows.
                                    if (invalidJobIds != null && !invalidJobIds.Contains(jobId))
                                        invalidJobIds.Add(jobId);
                                }
                            }
                        }
                    }

                    if (invalidJobIds != null && invalidJobIds.Count > 0)
                        oLog.DebugLvl("csRestoreJob::GetStatus", 3,
                            "InvalidJob List : [{0}]", string.Join(",", invalidJobIds.Select(item => item.ToString()).ToArray()));
                    else
                        oLog.DebugLvl("csRestoreJob::GetStatus", 3,
                           "InvalidJob List in empty");
                }
            }
            catch (Exception ex)
            {
                // Rows already updated before the exception keep their new values, even though
                // false is returned.
                oLog.logException("csRestoreJob::GetStatus", ex);
                return false;
            }

            return true;
        }
    }
}
