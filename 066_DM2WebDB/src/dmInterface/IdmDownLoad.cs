/*
 * Declares the data-access contract for download records. It covers status, job and description
 * updates, item listing with paging and counts, path lookups, bulk insert and delete, and finding
 * downloads to prune.
 */
#region

using System.Data;
using System.Data.Common;
using CVGuiMsg;
#endregion

namespace DM2WebDB.dmInterface
{
    public interface IdmDownLoad
    {
        #region Methods

        bool UpdateDownloadStatus(string downLoadID, int status);

        bool UpdateRestoreJobID(string downloadID, int restoreJobID);

        bool IsDescriptionUsed(string userGUID, string description, string downLoadSetID);

        bool Insert(DbConnection conn);


        /// <summary>
        /// Updates an existing downloadDescription
        /// </summary>
        /// <param name="downloadID"></param>
        /// <param name="description"> description</param>
        /// <returns></returns>
        bool UpdateDownloadDescription(string downloadID, string description);

        /// <summary>
        /// EDMDownload values 1, 2, 16384 and 32768 are separate bits, so one attribute value can
        /// carry several of them.
        /// </summary>
        bool UpdateAttribute(string downloadID, EDMDownload downloadAttrib);

        bool Update(string downloadID, int restoreJobID, string destinationPath, long fileSizeKB, string descrption, EDMDownload attr);

        bool AddDownloadResultBulk(string downloadID, string resultSets);

        DataTable GetDownLoadItems(string downloadID, int startPageNumber, int itemsOnPage,
            int numPages, string orderByClause, int restoreStatus);

        /// <summary>
        /// Unlike GetDownLoadItems, this method pages by start index and items per page and reports
        /// the unpaged total through the out parameter totalCount.
        /// </summary>
        DataTable GetDownLoadItemsByArchiveStatus(string downloadID, int startIndex, int itemsOnPage, int status,
            string orderByClause, string userGuid, out int totalCount);

        int GetDownLoadItemsCount(string downloadID, dmResultSet.ERestoreStatus status);

        DataTable SelectDownLoadSetItems(string downloadSetID, int startPageNumber, int itemsOnPage,
            int numPages, string orderByClause);

        int GetDownLoadSetItemsCount(string downLoadSetID);

        /// <summary>
        /// The two Select overloads filter differently: this one by user, download, container and
        /// EDMAttribute, the other by download, description and download set.
        /// </summary>
        DataTable Select(string userGUID, string downloadID, string containerID, EDMAttribute attr);

        DataTable Select(string downloadID, string description, string downLoadSetID);

        bool UpdateCabFilePath(string downloadID, string cabFilePath);

        /// <summary>
        /// Both paths are written to ref parameters, separately from the bool return value.
        /// </summary>
        bool GetDestinationPath(string downloadID, ref string destPath, ref string cabFilePath);

        DataTable GetAllPaths(string downloadIdList, string downloadSetIdList);

        bool DeleteBulk(string iXml);

        bool UpdateContainerId( string downloadIds, string containerGuid );
        /// <summary>
        /// Fetch all download ids for which there is a pending download 
        /// </summary>
        /// <returns></returns>
        DataTable GetDownloadIdsToPrune();

        #endregion
    }
}
