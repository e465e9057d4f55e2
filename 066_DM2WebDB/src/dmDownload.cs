using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using DM2WebDB.dmInterface;
using DM2WebDB.SQL2005;
using DM2WebLib;

namespace DM2WebDB
{
    // dm DownloadJob
    public class dmDownload : dbBase, IdmDownLoad
    {
        #region "enums"
        public enum Columns
        {
            DownloadID, //need, internal DM, nvarchar, not null
            DestinationPath, //need(actually DownLoadContainer path), external CS, nvarchar, not null
            Description, //need, external CS, nvarchar, can be empty
            FileType, //don't need
            FileSizeKB, //don't need
            UserGUID, //optional, external CS, nvarchar not null, can be empty
            ContainerID, //don't need
            Status, //new, zero, if downloaded from web site
            Attribute,
            CreateTime, //auto
            DownloadTime, //auto, set at downloading is done
            RestoreJobID, //current CS restore job ID, we need to record that to update job status from status manager, int, not null
            DownLoadSetID,
            CabFilePath,
            //this added for id fix Id 3514488
            PruneUpdateTime,
            PruneStatus,
            TotalItemCount,
            RestoredItemCount,
        }
        #endregion

        public dmDownload()
        {
        }
        /// <summary>
        /// Every download made this way gets a fresh DownloadID at construction, before any insert.
        /// </summary>
        public dmDownload(string userGUID)
        {
            this[Columns.UserGUID.ToString()] = userGUID;
            this[Columns.DownloadID.ToString()] = Guid.NewGuid();
        }
        /// <summary>
        /// Runs the userGUID constructor first, so a DownloadID from the source object replaces the
        /// generated one only when it is not null.
        /// </summary>
        public dmDownload(dbBase v, string userGUID): this(userGUID)
        {
            string[] cols = Enum.GetNames(typeof(Columns));
            foreach (string c in cols)
            {
                // Null values in the source are skipped, leaving the generated DownloadID and the
                // given UserGUID in place.
                if (v[c] != null)
                    this[c] = v[c];
            }
        }
        public static IdmDownLoad instance(string userGUID)
        {
            return (IdmDownLoad)new dmDownload(userGUID);
        }
        public static IdmDownLoad instance(dbBase v, string userGUID)
        {
            return (IdmDownLoad)new dmDownload(v, userGUID);
        }
        public static IdmDownLoad instance()
        {
            return new dmDownload();
        }
        #region IdmDownLoad Members
        // add
        // 1. create a download to DM indirect (indirect through CvSDK DM class call)
        public new bool Insert(DbConnection conn)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            // On failure this object's DownloadID is left as it was before the insert.
            if (db.Insert(conn) == false)
                return false;
            // The stored DownloadID is copied back from the SQL object, so after a successful
            // insert this object holds whatever the insert left there.
            this[Columns.DownloadID.ToString()] = db[Columns.DownloadID.ToString()];
            return true;
        }

        #region "select"

        // select
        public DataTable Select(string userGUID, //NULL means not check
            string downloadID, // NULL means not check
            string containerID,  // NULL means not check
            EDMAttribute attr)
        {
            SQL2005.sqlDMDownload db = new sqlDMDownload(this);
            // A job ID of 0 and null description and set ID mean those filters are not applied.
            return db.Select(userGUID, downloadID, containerID, 0, null, attr, null);
        }

        public DataTable Select(string downloadID, 
            string description,
            string downLoadSetID)
        {
            SQL2005.sqlDMDownload db = new sqlDMDownload(this);
            // Empty strings rather than null are passed for user GUID and container ID here,
            // unlike the other Select overloads.
            return db.Select(string.Empty, // added ., removed user guid
                downloadID, 
                string.Empty, 
                0, 
                description, 
                EDMAttribute.None,
                downLoadSetID);
        }

        public DataTable Select(string downLoadSetID)
        {
            SQL2005.sqlDMDownload db = new sqlDMDownload(this);
            return db.Select(null, // added ., removed user guid
                null, 
                null, 
                0, 
                null, 
                EDMAttribute.None,
                downLoadSetID);
        }
        
        // added for partial results
        public DataTable GetDownloadResultSet(Int32 restoreJobID)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.SelectDownloadResultSet(restoreJobID);
        }

        public DataTable GetDownloadResultSet(string downloadID)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.SelectDownloadResultSet(downloadID);
        }
        // select
        public DataTable Select(int restoreJobID)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            // Only the restore job ID filters here; every other argument is null, 0 or None.
            return db.Select(null,
                null,
                null,  //ContainerID  5 
                restoreJobID,
                null, //Description
                EDMAttribute.None,
                null);
        }

        #endregion

        //check duplicate
        public bool IsDescriptionUsed(
            string userGUID,
            string description)
        {
            sqlDMDownload dmdb = new sqlDMDownload(this);
            DataTable dt = dmdb.Select(userGUID,
                null,
                null,  //ContainerID   
                0,
                description, //Description
                EDMAttribute.None,
                null);
            
            // Any matching row, for this user or across all users when userGUID is null, counts as
            // a duplicate.
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                return true;
            else
                return false;
        }

        public bool IsDescriptionUsed(string userGUID, string description, string downLoadSetID)
        {
            sqlDMDownload dmdb = new sqlDMDownload(this);
            DataTable dt = dmdb.Select(userGUID,
                null,
                null,  //ContainerID   
                0,
                description, //Description
                EDMAttribute.None,
                downLoadSetID);

            // Same check narrowed to one download set, so one description can be reused in another
            // set.
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                return true;
            else
                return false;
        }

        // update
        // when markup, call status manager right away

        public bool MarkDownloaded(string downloadID)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            // Null path and description with zero size and job ID are passed for fields that are
            // meant to stay unchanged.
            return db.Update(downloadID,
                0,
                null, //save resultset, DestinationPath
                0,
                null, // no change, Description
                EDMDownload.Downloaded,
                0
            );
        }

        public bool UpdateDownload(string downloadID,
            int restoreJobID,
            string destinationPath,
            long fileSizeKB)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            // Always marks the record Downloaded along with the new path, size and job ID.
            return db.Update(downloadID,
                restoreJobID,
                destinationPath,
                fileSizeKB,
                null, // no change, Description
                EDMDownload.Downloaded,
                0
            );
        }

        public bool UpdateDownloadDescription(string downloadID, string description)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            // Passes Downloaded as the attribute too, so renaming a download also marks it
            // downloaded.
            return db.Update(downloadID,
                0,
                null, //save resultset, DestinationPath
                0,
                description,
                EDMDownload.Downloaded,
                0
            );
        }

        public bool UpdateDownloadStatus(string downloadID, int status)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            // Only this call passes a non-zero status; the other updates all pass 0. Path and
            // description are empty strings here, not null.
            return db.Update(downloadID,
                0,
                string.Empty,
                0,
                string.Empty,
                EDMDownload.None,
                status
            );
        }

        public bool UpdateAttribute(
            string downloadID,
            EDMDownload downloadAttrib)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.Update(downloadID,
                0,
                null, //save resultset, DestinationPath
                0,
                null,
                downloadAttrib,
                0    // Set status to Zero
            );
        }

        public bool Update(
            string downloadID,
            int restoreJobID,
            string destinationPath,
            long fileSizeKB,
            string descrption,
            EDMDownload attr)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            // Negative IDs or sizes become 0 and null text becomes empty, so callers can pass
            // unset values. Status is always reset to 0.
            return db.Update(downloadID,
                restoreJobID > 0 ? restoreJobID : 0,
                string.IsNullOrEmpty(destinationPath) ? string.Empty : destinationPath, //save resultset, DestinationPath
                fileSizeKB > 0 ? fileSizeKB : 0,
                string.IsNullOrEmpty(descrption) ? string.Empty : descrption,
                attr,
                0); // Set status to Zero
        }

        public bool UpdateContainerId(string downloadIds, string containerGuid)
        {
            // Built without this object's keys, unlike most calls in this class.
            sqlDMDownload db = new sqlDMDownload();
            return db.UpdateContainerId(downloadIds, containerGuid);
        }

        public bool UpdateRestoreJobID(string downloadID, 
            int restoreJobID)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            // Attribute None with null path and description, so only the restore job ID is meant
            // to change.
            return db.Update(downloadID,
                restoreJobID,
                null, //save resultset, DestinationPath
                0,
                null, // no change, Description
                EDMDownload.None,
                0
            );
        }
        // added for partial results
        public bool AddDownloadResultBulk(string downloadID, string resultSets)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.AddDownloadResultBulk(downloadID, resultSets);
        }

        public bool UpdateDownloadResultBulk(string downloadID, string resultSets)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.UpdateDownloadResultBulk(downloadID, resultSets);
        }

        public bool DeleteBulk(string iXml)
        {
            sqlDMDownload db = new sqlDMDownload();
            // The argument is an XML string that is passed through unchanged.
            return db.DeleteBulk(iXml);
        }

        public bool Delete(List<Int32> restoreJobIds)
        {
            sqlDMDownload db = new sqlDMDownload();
            return db.Delete(restoreJobIds);
        }

        public DataTable GetDownLoadItems(string downloadID, int startPageNumber, int itemsOnPage, int numPages, string orderByClause, int restoreStatus)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.SelectDownLoadItems(downloadID, startPageNumber, itemsOnPage, numPages, orderByClause, restoreStatus);
        }

        // added for archive status' 
        public DataTable GetDownLoadItemsByArchiveStatus(string downloadID, int startIndex, int itemsOnPage, int status, string orderByClause, string userGuid, out int totalCount)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.SelectDownLoadItemsByArchiveStatus(downloadID, startIndex, itemsOnPage, status, orderByClause, userGuid, out totalCount);
        }

        public int GetDownLoadItemsCount(string downloadID, dmResultSet.ERestoreStatus status)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.SelectDownLoadItemsCount(downloadID, status);
        }

        public DataTable SelectDownLoadSetItems(string downloadSetID, int startPageNumber, int itemsOnPage, int numPages, string orderByClause)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.SelectDownLoadSetItems(downloadSetID, startPageNumber, itemsOnPage, numPages, orderByClause);
        }

        public int GetDownLoadSetItemsCount(string downLoadSetID)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.SelectDownLoadSetItemsCount(downLoadSetID);
        }

        /// <summary>
        /// Results come back through the ref parameters; the return value shows whether the lookup
        /// worked.
        /// </summary>
        public bool GetDestinationPath(string downloadID, ref string destPath, ref string cabFilePath)
        {
            sqlDMDownload db = new sqlDMDownload();
            return db.GetDestinationPath(downloadID, ref destPath, ref cabFilePath);
        }

        public bool UpdateSetForUserDownloads(string downloadSetID, string userGuid)
        {
            sqlDMDownload db = new sqlDMDownload(this);
            return db.UpdateSetForUserDownloads(downloadSetID, userGuid);
        }

        /// <summary>
        /// This function will update the cab file path to the downloadID DownloadStatistics table
        /// </summary>
        /// <param name="downloadID">DownloadID</param>
        /// <param name="cabFilePath">Cab file Path that must be saved to DownloadStatistics table</param>
        /// <returns>Returns true if update is successfull otherwise false</returns>
        public bool UpdateCabFilePath(string downloadID, string cabFilePath)
        {
            sqlDMDownload db = new sqlDMDownload();
            return db.UpdateCabFilePath(downloadID, cabFilePath);
        }
        
        /// <summary>
        /// This function will give you the DownloadID and DownloadSetID of all completed or downloading
        /// Access navigation compeleted or downloading navigation set
        /// </summary>
        /// <param name="downloadIdList"> Comma Seperated DownloadID list from AccessnaVIgation/DownloadID_History</param>
        /// <param name="downloadSetIdList"> Comma Seperated DownloadSetID list from AccessNaVIgation/Reports-Summary</param>
        /// <returns></returns>
        public DataTable GetAllPaths(string downloadIdList, string downloadSetIdList)
        {
            sqlDMDownload db = new sqlDMDownload();
            return db.GetAllPaths(downloadIdList, downloadSetIdList);
        }

        public static string GetAllFilePaths()
        {
            return sqlDMDownload.GetAllFilePaths();
        }

        public static DataTable GetFilePaths(long stOffset, long endOffset)
        {
            return sqlDMDownload.GetFilePaths(stOffset, endOffset);
        }

        public static long GetFilePathsCount()
        {
            return sqlDMDownload.GetFilePathsCount();
        }

        /// <summary>
        /// This function will give the restore job id that are still pending
        /// as per the ears admin specification,
        /// result-set download has last for 24 hour at the moment
        /// </summary>
        /// <returns></returns>
        public DataTable GetRestoreJobId(string userGuid, int withInHours, string excludeRestoreJobs)
        {
            sqlDMDownload db = new sqlDMDownload();
            return db.GetRestoreJobId(userGuid, withInHours, excludeRestoreJobs);
        }

        public DataTable GetDownloadIdsToPrune()
        {
            sqlDMDownload db = new sqlDMDownload();
            return db.GetDownloadIdsToPrune();
        }

        #endregion
    }
}
