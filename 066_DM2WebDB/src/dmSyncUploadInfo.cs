using System;
using DM2WebDB.SQL2005;

namespace DM2WebDB
{
    /// <summary>
    /// Row object tracking chunked upload state (file size, chunk offset, flag) for each request
    /// id; every method hands off to sqlSyncUploadInfo.
    /// </summary>
    public class dmSyncUploadInfo : dbBase
    {
        public enum Columns
        {
            entityId,
            entityType,
            userId,
            requestId,
            destPath,
            localPath,
            fileSize,
            chunkOffset,
            flag,
            created,
            modified
        }

        public dmSyncUploadInfo()
            : base()
		{ }

        /// <summary>
        /// Copies only the Columns properties that are non-null in the source.
        /// </summary>
        public dmSyncUploadInfo(dbBase v)
            : this()
        {
            String[] colArr = Enum.GetNames(typeof(Columns));
            foreach (string key in colArr)
            {
                if (v[key] != null)
                    this[key] = v[key];
            }
        }

        /// <summary>
        /// Get Cache Path of temporary file for given request Id
        /// </summary>
        /// <param name="requestId">Request ID to search</param>
        /// <param name="cachePath">Cache file path</param>
        /// <param name="chunkOffset">Cached upload offset</param>
        public bool GetCacheInfoPath(string requestId, ref string cachePath, ref int flag, ref long fileSize, ref long chunkOffset)
        {
            sqlSyncUploadInfo s = new sqlSyncUploadInfo(this);
            return s.GetCacheInfoPath(requestId, ref cachePath, ref flag, ref fileSize, ref chunkOffset);
        }

        /// <summary>
        /// Collision check for cache upload
        /// </summary>
        public bool CheckCacheForDuplicateInfo(int clientId, int userId, string destPath, ref string requestId, ref int chunkOffset)
        {
            sqlSyncUploadInfo s = new sqlSyncUploadInfo(this);
            return s.CheckCacheForDuplicateInfo(clientId, userId, destPath, ref requestId, ref chunkOffset);
        }

        /// <summary>
        /// Add Cache file information
        /// </summary>
        public int AddCacheInfo(bool header, int entityId, int entityType, int userId, string requestId, string destPath, string localPath, long fileSize, long chunkOffset, int flag, int timestamp)
        {
            sqlSyncUploadInfo s = new sqlSyncUploadInfo(this);
            return s.AddCacheInfo(header, entityId, entityType, userId, requestId, destPath, localPath, fileSize, chunkOffset, flag, timestamp);
        }

        /// <summary>
        /// Delete cache data
        /// </summary>
        /// <param name="requestId">request id to match</param>
        public bool DeleteCacheInfo(string requestId)
        {
            sqlSyncUploadInfo s = new sqlSyncUploadInfo(this);
            return s.DeleteCacheInfo(requestId);
        }
    }
}
