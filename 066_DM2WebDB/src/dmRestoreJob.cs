/*
 * Reads restore jobs from the SQL store and reconciles them with live job status. GetStatus
 * selects rows for any restore status and hands them to SyncJobStatus. SyncJobStatus has
 * csRestoreJob update the table and collect the job IDs it reports as invalid. Outside downloads,
 * the table is written back and each invalid job's items are reset. For downloads, the invalid IDs
 * are deleted from the download records instead. In both cases, rows with invalid IDs are then
 * dropped from the returned table.
 */
using System;
using System.Collections.Generic;
using System.Data;

using DM2WebLib.Utils;
using DM2WebDB.dmInterface;
using DM2WebDB.DorneNia;
using DM2WebDB.SQL2005;
using System.Linq;

namespace DM2WebDB
{
    public class dmRestoreJob : dbBase
    {
        #region Enumerations
        /// <summary>
        /// RestoreJobId here is also the column name used in the row filter below.
        /// </summary>
        public enum Columns : int
        {
            RestoreJobId = 0,
            JobType,
            ResultSet,
            DestinationComputer,
            Status,
            Progress,
            Errors,
            StartTime,
            EndTime
        }
        #endregion


        public dmRestoreJob() { }

        public dmRestoreJob(dbBase baseObj)
        {
            foreach (string key in baseObj.dmKeys())
            {
                this[key] = baseObj[key];
            }
        }

        public DataTable GetStatus(String userGUID, String containerIdList,
            int jobID, int withInHours, string resultSetIds)
        {
            DataTable dtJobs = new sqlRestoreJob(this).Select(userGUID, containerIdList, jobID,
                                          dmResultSet.ERestoreStatus.ANY, withInHours, resultSetIds);
            SyncJobStatus(ref dtJobs, false);
            return dtJobs;
        }

        /// <summary>
        /// dtJobs is passed by ref because the filter step can replace it with a new table. Any
        /// exception is logged and swallowed, leaving dtJobs in whatever state it had reached.
        /// </summary>
        public void SyncJobStatus(ref DataTable dtJobs, bool isDownloadReq)
        {
            var logger = LogUtil.getLogger();
            try
            {
                if (dtJobs != null && dtJobs.Rows != null && dtJobs.Rows.Count > 0)
                {
                    // Filled by csRestoreJob.GetStatus, which has to run before the write-back and
                    // the filter that read this list.
                    List<int> invalidJobIds = new List<int>();

                    // to set appropriate defaults
                    new csRestoreJob(this).GetStatus(dtJobs, ref invalidJobIds);

                    if (!isDownloadReq)
                    {
                        // to sync in db layer (default values)
                        new sqlRestoreJob(this).UpdateJobStatus(dtJobs);

                        if (invalidJobIds != null && invalidJobIds.Count > 0)
                        {
                            logger.DebugLvl("dmRestoreJob::SyncJobStatus", 2, @"Items belonging to below list will have the restoreJodId and restoreStatus reset, if matches the reset criteria(ie., time interval before it resets). 
                            InvalidJob List : [{0}]", string.Join(",", invalidJobIds.Select(item => item.ToString()).ToArray()));
                            // Built without a base object. Each invalid job ID is reset in its own
                            // call.
                            sqlResultSet resultObj = new sqlResultSet();
                            foreach (int id in invalidJobIds)
                                resultObj.ResetRestoreJobIDAndRestoreStatus(id);
                        }
                    }
                    else
                    {
                        if (invalidJobIds != null && invalidJobIds.Count > 0)
                        {
                            logger.DebugLvl("dmRestoreJob::SyncJobStatus", 5, @"total number of items to be removed from DMDownload table : [{0}]", invalidJobIds.Count);
                            new dmDownload().Delete(invalidJobIds);
                        }
                    }

                    #region Remove completed ones
                    if (invalidJobIds != null && invalidJobIds.Count > 0 && dtJobs != null && dtJobs.Rows != null)
                    {
                        // Example: invalid IDs 4 and 7 give the filter "RestoreJobId NOT IN
                        // (4,7)".
                        DataRow[] jobIds = dtJobs.Select(string.Format("{0} NOT IN ({1})", Columns.RestoreJobId.ToString(), string.Join(",", invalidJobIds.Select(item => item.ToString()).ToArray())));
                        logger.DebugLvl("dmRestoreJob::SyncJobStatus", 5, @"Valid number of rows : [{0}]", (jobIds != null ? jobIds.Count() : 0));
                        if (jobIds != null && jobIds.Count() > 0)
                            dtJobs = jobIds.CopyToDataTable();
                        else
                        {
                            // CopyToDataTable throws on an empty row set, so the table is emptied
                            // in place instead, keeping its columns.
                            dtJobs.Rows.Clear();
                            logger.DebugLvl("dmRestoreJob::SyncJobStatus", 5, @"No valid rows. clearing all exisitng rows ");
                        }
                    }
                    #endregion
                }
            }
            catch (Exception e)
            {
                logger.logException("dmRestoreJob::SyncJobStatus", e);
            }
        }

        public bool GetStatus(DataTable dtRestoreJob, ref List<int> invalidJobIds)
        {
            // Unlike SyncJobStatus, this builds csRestoreJob without this object's keys.
            return new csRestoreJob().GetStatus(dtRestoreJob, ref invalidJobIds);
        }
    }
}
