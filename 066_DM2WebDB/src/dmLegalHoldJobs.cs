/*
 * Reads, reshapes and acts on the backup jobs of a legal hold. Each public method passes this
 * object to a csLegalHoldJobs or csLegalHold object created for that call. Status results are
 * copied into a table that uses restore-job column names. Job lookups resolve a legal hold name
 * and user GUID to a backup set ID and then to its jobs. Pin, unpin and prune send that job list
 * in batches of at most 100. The nested enums give the column names read from the returned tables.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace DM2WebDB
{
	public class dmLegalHoldJobs:  dbBase
	{
        public dmLegalHoldJobs()
        {
        }

        /// <summary>
        /// Copies every key from source.dmKeys() into this object, so the data-layer calls below
        /// receive the same values as source.
        /// </summary>
        public dmLegalHoldJobs(dbBase source)
        {
            foreach (string key in source.dmKeys())
            {
                this[key] = source[key];
            }
        }

        public DataTable getLegalHoldBackupJobStatus(string userName, int dstClientId)
        {
            // The two public overloads differ only in the arguments passed to csLegalHoldJobs, and
            // both results go through the same private reshaping.
            DataTable inputDT = new DorneNia.csLegalHoldJobs(this).getLegalHoldBackupJobStatus(userName, dstClientId);

            return getLegalHoldBackupJobStatus(inputDT);
        }

        public DataTable getLegalHoldBackupJobStatus(string userName, string domainName, List<string> groupList, int dstClientId)
        {
            DataTable inputDT = new DorneNia.csLegalHoldJobs(this).getLegalHoldBackupJobStatus(userName, domainName, groupList, dstClientId);
            
            return getLegalHoldBackupJobStatus(inputDT);            
        }
        
        /// <summary>
        /// With null or empty input the result is an empty table with no columns at all, not a
        /// table with the eight headers.
        /// </summary>
        private DataTable getLegalHoldBackupJobStatus(DataTable dt)
        {
            DataTable outputDT = new DataTable(); 
            
            if(dt != null && dt.Rows!= null && dt.Rows.Count > 0)
            {
                // Output columns reuse dmRestoreJob's column names, with Int32 for the ID, status,
                // progress and errors, and strings for the type, destination and times.
                outputDT.Columns.Add(new DataColumn(dmRestoreJob.Columns.RestoreJobId.ToString(), typeof(Int32)));
                outputDT.Columns.Add(new DataColumn(dmRestoreJob.Columns.JobType.ToString(), typeof(string)));
                outputDT.Columns.Add(new DataColumn(dmRestoreJob.Columns.DestinationComputer.ToString(), typeof(string)));
                outputDT.Columns.Add(new DataColumn(dmRestoreJob.Columns.Status.ToString(), typeof(Int32)));
                outputDT.Columns.Add(new DataColumn(dmRestoreJob.Columns.Progress.ToString(), typeof(Int32)));
                outputDT.Columns.Add(new DataColumn(dmRestoreJob.Columns.Errors.ToString(), typeof(Int32)));
                outputDT.Columns.Add(new DataColumn(dmRestoreJob.Columns.StartTime.ToString(), typeof(string)));
                outputDT.Columns.Add(new DataColumn(dmRestoreJob.Columns.EndTime.ToString(), typeof(string)));

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow currentRow = dt.Rows[i];
                    DataRow newRow = outputDT.NewRow();
                    
                    // jobId fills RestoreJobId. Convert.ToInt32 makes it fit the Int32 column, and
                    // it throws if the jobId cannot be converted.
                    newRow[dmRestoreJob.Columns.RestoreJobId.ToString()] = Convert.ToInt32(currentRow[dmLegalHoldJobs.getLegalHoldBackupJobStatus_Columns.jobId.ToString()]);                    
                    // Every row gets the fixed job type "Archive", whatever the source row holds.
                    newRow[dmRestoreJob.Columns.JobType.ToString()] = "Archive";
                    newRow[dmRestoreJob.Columns.DestinationComputer.ToString()] = currentRow[dmLegalHoldJobs.getLegalHoldBackupJobStatus_Columns.name.ToString()];
                    newRow[dmRestoreJob.Columns.Status.ToString()] = currentRow[dmLegalHoldJobs.getLegalHoldBackupJobStatus_Columns.status.ToString()];
                    newRow[dmRestoreJob.Columns.Progress.ToString()] = currentRow[dmLegalHoldJobs.getLegalHoldBackupJobStatus_Columns.percentcomplete.ToString()];
                    // The Errors column is filled from pendingReason; a non-numeric reason leaves it
                    // empty.
                    int pendingReasonValue;
                    // Example: "3" gives 3. A DBNull becomes "" through Convert.ToString, fails
                    // TryParse, and gives DBNull.
                    newRow[dmRestoreJob.Columns.Errors.ToString()] = int.TryParse(Convert.ToString(currentRow[dmLegalHoldJobs.getLegalHoldBackupJobStatus_Columns.pendingReason.ToString()]), out pendingReasonValue) ? (object)pendingReasonValue : DBNull.Value;
                    newRow[dmRestoreJob.Columns.StartTime.ToString()] = currentRow[dmLegalHoldJobs.getLegalHoldBackupJobStatus_Columns.jobStartTime.ToString()];
                    newRow[dmRestoreJob.Columns.EndTime.ToString()] = currentRow[dmLegalHoldJobs.getLegalHoldBackupJobStatus_Columns.jobEndTime.ToString()];
				
				    outputDT.Rows.Add(newRow);
                }
            }

            return outputDT;
        }

        /// <summary>
        /// Looks up the hold by name and user GUID and reads BackupsetId from the first returned
        /// row only. Returns null when no row matches or when the ID is not positive; otherwise
        /// returns the job table unchanged.
        /// </summary>
        public DataTable getLegalHoldJobs(string LegalHoldName,string userGUID)
        {
            int BackupSetId = 0;
            DataTable dt = new DorneNia.csLegalHold(this).Select(null, LegalHoldName, userGUID, 0);

            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                BackupSetId = Convert.ToInt32(dt.Rows[0][dmLegalHold.Columns.BackupsetId.ToString()]);
                dt = null;
            }

            if (BackupSetId > 0)
                return new DorneNia.csLegalHoldJobs(this).getLegalHoldJobs(BackupSetId);
            else
                return null;
        }

        /// <summary>
        /// Uses the same lookup as getLegalHoldJobs, but returns an empty LegalHoldBackupJobList
        /// instead of null when nothing is found. Each job row supplies jobID, commCellId and
        /// dataArchGrpId, in table order.
        /// </summary>
        public LegalHoldBackupJobList getLegalHoldJobList(string LegalHoldName, string userGUID)
        {
            int BackupSetId = 0;
            
            DataTable dt = new DorneNia.csLegalHold(this).Select(null, LegalHoldName, userGUID, 0);

            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                BackupSetId = Convert.ToInt32(dt.Rows[0][dmLegalHold.Columns.BackupsetId.ToString()]);
                dt = null;
            }

            if (BackupSetId > 0)
                dt = new DorneNia.csLegalHoldJobs(this).getLegalHoldJobs(BackupSetId);
            else
                dt = null;

            LegalHoldBackupJobList bl = new LegalHoldBackupJobList();

            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LegalHoldBackupJob job = new LegalHoldBackupJob();
                    job.JobId = Convert.ToInt32(dt.Rows[i][dmLegalHoldJobs.getLegalHoldJobs_Columns.jobID.ToString()]);
                    job.CommcellId = Convert.ToInt32(dt.Rows[i][dmLegalHoldJobs.getLegalHoldJobs_Columns.commCellId.ToString()]);
                    job.archGroupId = Convert.ToInt32(dt.Rows[i][dmLegalHoldJobs.getLegalHoldJobs_Columns.dataArchGrpId.ToString()]);
                    bl.AddLHBackupJob(job);
                }
                dt = null;
            }

            return bl;
        }

        /// <summary>
        /// Gathers the hold's jobs through getLegalHoldJobList and pins them until expirationTime.
        /// A hold with no jobs yields an empty list, which returns true.
        /// </summary>
        public bool PinLegalHoldJobs(string LegalHoldName, string userGUID, DateTime expirationTime)
        {
            LegalHoldBackupJobList bl = new LegalHoldBackupJobList();
            bl = getLegalHoldJobList(LegalHoldName, userGUID);
            return PinLegalHoldJobs(bl, expirationTime);
        }

        /// <summary>
        /// Sends the jobs in slices from start up to, but not including, end, with at most 100 per
        /// slice. It stops at the first slice the data layer rejects, and slices already sent are
        /// not undone here. Example: 250 jobs give (0,100), (100,200) and (200,250); then start and
        /// end both become 250 and the loop ends. With 0 jobs the loop never runs and the result is
        /// true.
        /// </summary>
        public bool PinLegalHoldJobs(LegalHoldBackupJobList LHBackupJobList, DateTime expirationTime)
        {
            int JobListStartIndxPos = 0;
            int JobListEndIndxPos = Math.Min(100, LHBackupJobList.BackupJobCount);
            while (JobListStartIndxPos < JobListEndIndxPos && JobListEndIndxPos <= LHBackupJobList.BackupJobCount)
            {
                if (!new DorneNia.csLegalHoldJobs(this).PinLegalHoldJobs(JobListStartIndxPos, JobListEndIndxPos, LHBackupJobList, expirationTime)) return false;
                JobListStartIndxPos = JobListEndIndxPos;
                // The next end is start plus the smaller of 100 and the number of jobs left, so it
                // never passes BackupJobCount.
                JobListEndIndxPos = JobListStartIndxPos + Math.Min(100, LHBackupJobList.BackupJobCount - JobListStartIndxPos);
            }
            return true;
        }

        /// <summary>
        /// Resolves the hold's jobs the same way as the pinning overload and unpins them all.
        /// </summary>
        public bool UnPinLegalHoldJobs(string LegalHoldName, string userGUID)
        {
            LegalHoldBackupJobList bl = new LegalHoldBackupJobList();
            bl = getLegalHoldJobList(LegalHoldName, userGUID);
            return UnPinLegalHoldJobs(bl);
        }

        /// <summary>
        /// Uses the same 100-job batching and stop-on-first-failure rule as PinLegalHoldJobs,
        /// without an expiration time.
        /// </summary>
        public bool UnPinLegalHoldJobs(LegalHoldBackupJobList LHBackupJobList)
        {
            int JobListStartIndxPos = 0;
            int JobListEndIndxPos = Math.Min(100, LHBackupJobList.BackupJobCount);
            while (JobListStartIndxPos < JobListEndIndxPos && JobListEndIndxPos <= LHBackupJobList.BackupJobCount)
            {
                if (!new DorneNia.csLegalHoldJobs(this).UnPinLegalHoldJobs(JobListStartIndxPos, JobListEndIndxPos, LHBackupJobList)) return false;
                JobListStartIndxPos = JobListEndIndxPos;
                JobListEndIndxPos = JobListStartIndxPos + Math.Min(100, LHBackupJobList.BackupJobCount - JobListStartIndxPos);
            }
            return true;
        }

        /// <summary>
        /// Resolves the hold's jobs through getLegalHoldJobList and prunes them in batches.
        /// </summary>
        public bool PruneLegalHoldJobs(string LegalHoldName, string userGUID)
        {
            LegalHoldBackupJobList bl = new LegalHoldBackupJobList();
            bl = getLegalHoldJobList(LegalHoldName, userGUID);
            return PruneLegalHoldJobs(bl);
        }

        /// <summary>
        /// Uses the same batching as PinLegalHoldJobs and returns false as soon as one batch fails.
        /// </summary>
        public bool PruneLegalHoldJobs(LegalHoldBackupJobList LHBackupJobList)
        {
            int JobListStartIndxPos = 0;
            int JobListEndIndxPos = Math.Min(100, LHBackupJobList.BackupJobCount);
            while (JobListStartIndxPos < JobListEndIndxPos && JobListEndIndxPos <= LHBackupJobList.BackupJobCount)
            {
                if (!new DorneNia.csLegalHoldJobs(this).PruneLegalHoldJobs(JobListStartIndxPos, JobListEndIndxPos, LHBackupJobList)) return false;
                JobListStartIndxPos = JobListEndIndxPos;
                JobListEndIndxPos = JobListStartIndxPos + Math.Min(100, LHBackupJobList.BackupJobCount - JobListStartIndxPos);
            }
            return true;
        }

        #region Columns
        /// <summary>
        /// Member names, taken through ToString, are the column names read from the status table.
        /// Renaming a member changes which column is read.
        /// </summary>
        public enum getLegalHoldBackupJobStatus_Columns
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
            name
        }

        /// <summary>
        /// In this class only jobID, commCellId and dataArchGrpId are read, by name, so the order
        /// of the members does not affect those lookups.
        /// </summary>
        public enum getLegalHoldJobs_Columns
        {
            jobID, appID, opType, commCellId, commcellNumber, commcellName, clientId, clientName, appType, appTypeName, instance, instanceName, backupSet, backupSetName, subclientName,
            numStreams, numStreamsRequested, numCopies, dataArchGrpId, dataArchGrpName, logArchGrpId, logArchGrpName, diffArchGrpId, diffArchGrpName,
            bkpLevel, status, childJobId, childJobStatus, duration, servStartDate, servEndDate, uncompBytes, compBytes, numObjects, numFolders,
            initFrom, failureReason, bkpOptions, scanFileFailures, scanFolderFailures, backupFileFailures, backupFolderFailures, oraSubLevel, totalWriteTime,
            cloudId, username, bkpattributes, dataStatus, filesToXfer, AFCIFlags, AFCICloudId, AFCITime, failureErrorCode,scanType, scanTypeChangeReason,
            cloudName, AFCICloudName, failureKBArticle
        }

        public enum PinJob_Columns
        {
            i_jobList,
            i_pinEndTime,
            i_pinOrUnpin
        }

        public enum PruneJobs_Columns
        {
            i_jobList
        }
        #endregion
    }
}
