/*
 * Fetches information-management job status rows for a user through csInfoManagementJobs and
 * reshapes them into the column layout named by dmRestoreJob.Columns. Each source row gives one
 * output row: jobId becomes RestoreJobId, status, percentcomplete and the times are copied,
 * pendingReason is parsed into Errors, and every row gets a fixed job type and the web server host
 * name. The host name comes from DM2Cache and, when absent, is resolved through the CommClientName
 * setting and stored back in the cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DM2WebDB.DorneNia;
using DM2WebLib;

namespace DM2WebDB
{
    public class dmInfoManagementJobs : dbBase
    {
        /// <summary>
        /// Source column names that the private conversion reads by name; the DataRow indexer
        /// throws if the returned table lacks one of the columns it reads.
        /// </summary>
        public enum InfoMgmtJobStatus_Columns
        {
            jobId,
            status,
            percentcomplete,
            totCompBytes,
            totUnCompBytes,
            pendingReason,
            jobStartTime,
            jobEndTime,
            destClientId
        }


        public dmInfoManagementJobs()
        {

        }
        public dmInfoManagementJobs(dbBase v)
        {
            foreach (string k in v.dmKeys())
            {
                this[k] = v[k];
            }
        }

        public DataTable GetInfoManagementJobStatus(string userGuid)
        {
            DataTable dt = new csInfoManagementJobs(this).GetInfoManagementJobStatus(userGuid);
            return GetInfoManagementJobStatus(dt);
        }
        /// <summary>
        /// Hands the caller's list straight to the static csInfoManagementJobs method; no values
        /// held by this instance are used.
        /// </summary>
        public bool GetCompletedLegalHoldJobList(List<string> completedLegalHoldJobList)
        {
            return csInfoManagementJobs.GetCompletedLegalHoldJobList(completedLegalHoldJobList);
        }

        private DataTable GetInfoManagementJobStatus(DataTable dt)
        {
            // When the input is null or has no rows, a table with no columns is returned, so
            // callers cannot assume the dmRestoreJob columns exist.
            DataTable ItemsToRestore = new DataTable();

            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                ItemsToRestore.Columns.Add(new DataColumn(dmRestoreJob.Columns.RestoreJobId.ToString(), typeof(Int32)));
                ItemsToRestore.Columns.Add(new DataColumn(dmRestoreJob.Columns.JobType.ToString(), typeof(string)));
                ItemsToRestore.Columns.Add(new DataColumn(dmRestoreJob.Columns.DestinationComputer.ToString(), typeof(string)));
                ItemsToRestore.Columns.Add(new DataColumn(dmRestoreJob.Columns.Status.ToString(), typeof(Int32)));
                ItemsToRestore.Columns.Add(new DataColumn(dmRestoreJob.Columns.Progress.ToString(), typeof(Int32)));
                ItemsToRestore.Columns.Add(new DataColumn(dmRestoreJob.Columns.Errors.ToString(), typeof(Int32)));
                ItemsToRestore.Columns.Add(new DataColumn(dmRestoreJob.Columns.StartTime.ToString(), typeof(string)));
                ItemsToRestore.Columns.Add(new DataColumn(dmRestoreJob.Columns.EndTime.ToString(), typeof(string)));

                DataRow dr;
                // Resolved once before the loop, so the cache is read once per conversion rather
                // than once per row.
                string hostName = getWebServerHostName();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dataSourceRow = dt.Rows[i];

                    dr = ItemsToRestore.NewRow();

                    // Convert.ToInt32 throws on DBNull or a non-numeric jobId, which stops the
                    // whole conversion.
                    dr[dmRestoreJob.Columns.RestoreJobId.ToString()] = Convert.ToInt32(dataSourceRow[dmInfoManagementJobs.InfoMgmtJobStatus_Columns.jobId.ToString()]);
                    dr[dmRestoreJob.Columns.JobType.ToString()] = "Information Management";
                    dr[dmRestoreJob.Columns.DestinationComputer.ToString()] = hostName;
                    // Status and Progress are Int32 columns: DBNull is accepted, but a value that
                    // cannot be converted to Int32 makes the assignment throw.
                    dr[dmRestoreJob.Columns.Status.ToString()] = dataSourceRow[dmInfoManagementJobs.InfoMgmtJobStatus_Columns.status.ToString()];
                    dr[dmRestoreJob.Columns.Progress.ToString()] = dataSourceRow[dmInfoManagementJobs.InfoMgmtJobStatus_Columns.percentcomplete.ToString()];
                    // pendingReason goes into the Errors column, which is typed Int32; a non-numeric
                    // reason leaves the column empty.
                    int pendingReasonValue;
                    // Example: a pendingReason of "12" stores 12, while "" or "waiting" stores
                    // DBNull.
                    dr[dmRestoreJob.Columns.Errors.ToString()] = int.TryParse(Convert.ToString(dataSourceRow[dmInfoManagementJobs.InfoMgmtJobStatus_Columns.pendingReason.ToString()]), out pendingReasonValue) ? (object)pendingReasonValue : DBNull.Value;
                    dr[dmRestoreJob.Columns.StartTime.ToString()] = dataSourceRow[dmInfoManagementJobs.InfoMgmtJobStatus_Columns.jobStartTime.ToString()];
                    dr[dmRestoreJob.Columns.EndTime.ToString()] = dataSourceRow[dmInfoManagementJobs.InfoMgmtJobStatus_Columns.jobEndTime.ToString()];


                    ItemsToRestore.Rows.Add(dr);
                }
            }
            return ItemsToRestore;
        }

        private string getWebServerHostName()
        {
            // A missing cache entry and a whitespace-only cached value are both treated as absent.
            object cachedHostname = DM2WebLib.DM2Cache.CacheImpl.Get("WEBSERVER_HOST_NAME");

            string WebServerHostname = cachedHostname !=null ? cachedHostname.ToString():string.Empty;

           
            if(string.IsNullOrWhiteSpace(WebServerHostname))
            {
                // Only a non-empty CommClientName leads to the dmConf lookup; otherwise the host
                // name stays empty.
                string commcell_name = new dmSetting(this).GetSetting("CommClientName").ToString();
                if (commcell_name != null && commcell_name != string.Empty)
                {
                    WebServerHostname = dmConf.getWebServerHostName(commcell_name);

                }
                // The value is cached even when empty, and because whitespace counts as absent,
                // the next call resolves it again.
                DM2WebLib.DM2Cache.CacheImpl.Add("WEBSERVER_HOST_NAME", WebServerHostname);
            }
            return WebServerHostname;
        }
    }
}
