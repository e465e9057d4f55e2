/*
 * Reads and updates restore jobs. Select passes filters to sp_dm2_GetRestoreJob and returns the
 * rows from the inherited doSelectCommand. UpdateJobStatus turns a table of job rows into a single
 * XML document and hands it to a sqlResultSet built from this instance, for one bulk status
 * update. The clone constructor copies every key that src lists through dmKeys.
 */
namespace DM2WebDB.SQL2005
{
    using DM2WebLib;
    using DM2WebLib.Utils;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Xml.Linq;

    internal sealed class sqlRestoreJob : sqlBase
    {
        /// <summary>
        /// The member names match the parameter names that Select sends, without the leading @.
        /// </summary>
        private enum columns
        {
            i_RestoreJobID = 0,
            i_UserGUID = 1,
            i_RestoreStatus = 2,
            i_withInHours = 3,
            i_containerIdList = 4,
            i_resultSetIDs = 5,
        }

        #region Constructors

        internal sqlRestoreJob() : base() { }

        //cloneConstructor
        internal sqlRestoreJob(dbBase src) : base() 
        {
            // Copies every key, including those with null values, unlike the sqlQuery clone
            // constructor, which skips nulls.
            foreach (string key in src.dmKeys())
            {
                this[key] = src[key];
            }
        }

        #endregion

        #region Public Methods
        internal DataTable Select(string userGUID, string containerIdList, int jobID, dmResultSet.ERestoreStatus status, int withInHours, string resultSetIds)
        {
            EvDebugDM2Wrapper dbg = LogUtil.getLogger();

            // Zero and negative job ids are all sent as 0.
            if (jobID <= 0)
                jobID = 0;
            if (userGUID == null)
                userGUID = "";
            
            dbg.DebugLvl("sqlRestoreJob::Select", 5, "Received Parameters: userGUID[{0}], jobID[{1}], status[{2}],resultSetIds:[{4}],containerIdList:[{3}]",
                userGUID, jobID, (int)status, containerIdList, resultSetIds);

            SqlCommand command = new SqlCommand("sp_dm2_GetRestoreJob");
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@i_RestoreJobID", jobID);
            command.Parameters.AddWithValue("@i_UserGUID", userGUID);
            command.Parameters.AddWithValue("@i_RestoreStatus", (int)status);
            command.Parameters.AddWithValue("@i_withInHours", withInHours);
            // The two list filters are left out entirely when null or empty, rather than sent as
            // empty strings.
            if (!string.IsNullOrEmpty(containerIdList))
            {
                command.Parameters.AddWithValue("@i_containerIdList", containerIdList);
            }
            if (!string.IsNullOrEmpty(resultSetIds))
            {
                command.Parameters.AddWithValue("@i_resultSetIDs", resultSetIds);
            }

            return doSelectCommand(command);
        }

		/// <summary>
		/// Returns true on every path. A null or empty table exits early, and an exception is
		/// logged but not passed on, so the result cannot show a failure.
		/// </summary>
		internal bool UpdateJobStatus(DataTable dt)
		{
			EvDebugDM2Wrapper dbg = LogUtil.getLogger();
			try
			{
				if (dt == null || dt.Rows == null || dt.Rows.Count <= 0)
				{
					return true;
				}

				// These fixed values are written into every JobStatus entry.
				const int oldStatus = -1;
                const int isJM = 1;
				// Rows whose RestoreJobId is null or not positive are dropped, and a null Status
				// becomes 0. For example, a row with RestoreJobId 42 and Status 3 yields a
				// JobStatus element with i_RestoreJobID 42, i_OldRestoreStatus -1, i_RestoreStatus
				// 3 and i_IsJM 1. Field<int?> throws if the column is missing or not an int, and
				// that exception lands in the catch block.
				var xml = new XElement("JobStatusList",
				                       (from row in dt.Rows.Cast<DataRow>()
                                        let rid = row.Field<int?>(dmRestoreJob.Columns.RestoreJobId.ToString()) ?? 0
                                        let rstatus = row.Field<int?>(dmRestoreJob.Columns.Status.ToString()) ?? 0
				                        where rid > 0
				                        select new XElement("JobStatus",
                                                    new XAttribute(
                                                        dmResultSet.UpdateJobStatusSPColumn.i_RestoreJobID.ToString(),
                                                        rid),
                                                    new XAttribute(
                                                        dmResultSet.UpdateJobStatusSPColumn.i_OldRestoreStatus
                                                            .ToString(), oldStatus),
                                                    new XAttribute(
                                                        dmResultSet.UpdateJobStatusSPColumn.i_RestoreStatus.ToString(),
                                                        rstatus),
                                                    new XAttribute(dmResultSet.UpdateJobStatusSPColumn.i_IsJM.ToString(),
                                                                   isJM))));
                                        
				string xmlString = xml.ToString();
				dbg.DebugLvl("sqlRestoreJob::UpdateJobStatus", 5, "XML: [{0}]", xmlString);
				var rs = new sqlResultSet(this);
                // All jobs go to the database in this one call. If every row was filtered out, an
                // empty JobStatusList is still sent.
                rs.UpdateJMRestoreStatusBulk(xmlString);

				
			}
			catch (Exception ex)
			{
				dbg.Error("sqlRestoreJob::UpdateJobStatus", "Failed to execute the command [UpdateJMRestoreStatus].");
				dbg.Error("sqlRestoreJob::UpdateJobStatus", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
				dbg.DebugLvl("sqlRestoreJob::UpdateJobStatus", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

				if (ex.InnerException != null)
				{
					dbg.Error("sqlRestoreJob::UpdateJobStatus", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
					dbg.DebugLvl("sqlRestoreJob::UpdateJobStatus", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
				}
			}
			return true;
		}

        #endregion

    }
}
