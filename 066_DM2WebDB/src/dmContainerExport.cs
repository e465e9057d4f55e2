/*
 * Reads and writes the export records of review set containers. Each call creates a new
 * sqlContainerExport and returns its result unchanged. Inserts and status changes go through the
 * same Update call. updateExportStatus passes an empty container id, an empty path and
 * DateTime.MinValue along with the new status. The two static methods read stored file paths for a
 * range of offsets and give their total count.
 */
using System;
using System.Data;
using DM2WebDB.SQL2005;
using DM2WebLib.Utils;

namespace DM2WebDB
{
    public class dmContainerExport : dmBase
    {
        /// <summary>
        /// The member names list the export record fields: export id, owning container, destination
        /// path, creation time and status.
        /// </summary>
        public enum eDMContainerExport
        {
            ExportId,
            ContainerID,
            DestPath,
            CreateTime,
            ExportStatus
        }

        /// <summary>
        /// Summary fields for a review set: item totals and sizes by kind, then counts for each
        /// submission and restore outcome.
        /// </summary>
        public enum eResultSetSummary
        {
            TotalItems,
            TotalSize,
            TotalEmails,
            TotalEmailSize,
            TotalFiles,
            TotalFileSize,
            Not_Submitted,
            Submitted_for_viewing,
            Restore_completed,
            Restore_Failed
        };

        public dmContainerExport() { }

        public object getReviewSetExportStatus(string exportId, string reviewSetId)
        {
            sqlContainerExport v = new sqlContainerExport();
            return v.getReviewSetExportStatus(exportId, reviewSetId);
        }

        public DataTable getReviewSetSummary(string reviewSetId)
        {
            sqlContainerExport v = new sqlContainerExport();
            return v.getReviewSetSummary(reviewSetId);            
        }

        public DataTable getReviewSetExportDetails(string reviewSetId)
        {
            sqlContainerExport v = new sqlContainerExport();
            return v.getReviewSetExportDetails(reviewSetId);
        }

        /// <summary>
        /// Despite the name, this calls sqlContainerExport.Update with every field and returns its
        /// success flag.
        /// </summary>
        public bool InsertDMDownloadExport(string exportId, string containerId, string destPath, DateTime dateTime, string exportStatus)
        {
            sqlContainerExport v = new sqlContainerExport();
            return v.Update(exportId, containerId, destPath, dateTime, exportStatus);            
        }

        public bool updateExportStatus(string exportId, string exportStatus)
        {
            // Example: updateExportStatus("E1", "Done") calls Update("E1", "", "",
            // DateTime.MinValue, "Done"). How the empty values and MinValue are stored is decided
            // by sqlContainerExport.
            return InsertDMDownloadExport(exportId, string.Empty, string.Empty, DateTime.MinValue, exportStatus);
        }

        public object getDestinationPath(string exportId)
        {
            sqlContainerExport v = new sqlContainerExport();
            return v.getDestinationPath(exportId);            
        }

        public DataTable getAllDestinationPath(string containerId)
        {
            sqlContainerExport v = new sqlContainerExport();
            return v.getAllDestinationPath(containerId);            
        }

        /// <summary>
        /// exportIdList is a single string passed on unchanged; its format is whatever
        /// sqlContainerExport expects.
        /// </summary>
        public bool DeleteFilePath(string exportIdList)
        {
            sqlContainerExport v = new sqlContainerExport();
            return v.DeleteFilePath(exportIdList);            
        }

        /// <summary>
        /// Static, so no instance is needed. The start and end offsets are passed straight through;
        /// GetFilePathsCount gives the total for choosing ranges.
        /// </summary>
        public static DataTable GetFilePaths(long stOffset, long endOffset)
        {
            return sqlContainerExport.GetFilePaths(stOffset, endOffset);
        }
        public static long GetFilePathsCount()
        {
            return sqlContainerExport.GetFilePathsCount();
        }
    }
}
