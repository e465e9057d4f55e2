/*
 * Keeps track of upload cache entries in the SYNCUPLOADINFO table, each keyed by a request id and
 * holding a local path, destination path, file size, chunk offset and flag. A caller can look for
 * an entry with FLAG 0 for the same client, user and destination, so it can reuse that entry's
 * request id and offset. It can also read an entry's stored values by request id, add an entry
 * through a stored procedure, and delete an entry by request id. Lookups and deletes send
 * parameterised text commands through doSelectCommand, and exceptions are logged and turned into
 * false or 1 instead of being thrown.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    sealed class sqlSyncUploadInfo : sqlBase
    {
        internal sqlSyncUploadInfo()
        { }

        /// <summary>
        /// Copies each non-null value of v whose key is a name in dmResultSet.Columns; none of the
        /// methods below read these values.
        /// </summary>
        internal sqlSyncUploadInfo(dbBase v)
        {
            string[] cols = Enum.GetNames(typeof(dmResultSet.Columns));
            foreach (string col in cols)
            {
                if (v[col] != null)
                    this[col] = v[col];
            }
        }

        /// <summary>
        /// Results come back through the ref arguments, and each one is overwritten only when its
        /// column is non-null, so callers should preset defaults. Returns true as soon as a row
        /// exists, even if every column in it is null, and false when no row matches or anything
        /// throws.
        /// </summary>
        internal bool GetCacheInfoPath(string requestId, ref string cachePath, ref int flag, ref long fileSize, ref long chunkOffset)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("sqlSyncUploadInfo::GetCacheInfoPath", 5, "Received Parameters: requestId:[{0}]", requestId);

            bool retCode = false;

            try
            {
                string cmdString = "SELECT LOCALPATH, FLAG, FILESIZE, CHUNKOFFSET FROM SYNCUPLOADINFO WHERE REQUESTID = @i_requestId";
                SqlCommand cmd = new SqlCommand(cmdString);
                cmd.Parameters.AddWithValue("@i_requestId", requestId);

                DataTable taskTable = doSelectCommand(cmd); //table with one row

                if (taskTable != null && taskTable.Rows != null && taskTable.Rows.Count > 0)
                {
                    if (taskTable.Rows[0]["LOCALPATH"] != DBNull.Value)
                        cachePath = taskTable.Rows[0]["LOCALPATH"].ToString();

                    // The unboxing casts need FLAG to come back as an int and FILESIZE and
                    // CHUNKOFFSET as 64-bit integers. Any other column type throws
                    // InvalidCastException, which is caught and returns false, possibly after
                    // earlier ref values were already assigned.
                    if (taskTable.Rows[0]["FLAG"] != DBNull.Value)
                        flag = (int)taskTable.Rows[0]["FLAG"];

                    if (taskTable.Rows[0]["FILESIZE"] != DBNull.Value)
                        fileSize = (long)taskTable.Rows[0]["FILESIZE"];

                    if (taskTable.Rows[0]["CHUNKOFFSET"] != DBNull.Value)
                        chunkOffset = (long)taskTable.Rows[0]["CHUNKOFFSET"];

                    logger.DebugLvl("sqlSyncUploadInfo::GetCacheInfoPath", 5, "Output: cachePath[{0}], flag[{1}], fileSize[{2}], chunkOffset[{3}]",
                        cachePath, flag, fileSize, chunkOffset);
                    retCode = true;
                }
            }
            catch (System.Exception ex)
            {
                logger.logException("sqlSyncUploadInfo::GetCacheInfoPath", ex);
                retCode = false;
            }

            return retCode;
        }

        /// <summary>
        /// Returns true only when a matching row has a non-null REQUESTID, and in that case
        /// requestId holds it. chunkOffset is written whenever the row's CHUNKOFFSET is non-null,
        /// even if REQUESTID was null and the result is false.
        /// </summary>
        internal bool CheckCacheForDuplicateInfo(int clientId, int userId, string destPath,
            ref string requestId, ref int chunkOffset)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("sqlSyncUploadInfo::CheckCacheForDuplicateInfo", 5, "Received Parameters: clientId:[{0}], userId:[{1}], destPath:[{2}]",
                clientId, userId, destPath);

            bool retCode = false;

            try
            {
                // TOP 1 has no ORDER BY, so when several rows match, the query does not fix which
                // one comes back.
                string cmdString = "SELECT TOP 1 REQUESTID, CHUNKOFFSET FROM SYNCUPLOADINFO WHERE ENTITYID = @i_clientId AND USERID = @i_userId AND DESTPATH = @i_destPath AND FLAG = 0";
                SqlCommand cmd = new SqlCommand(cmdString);
                cmd.Parameters.AddWithValue("@i_clientId", clientId);
                cmd.Parameters.AddWithValue("@i_userId", userId);
                cmd.Parameters.AddWithValue("@i_destPath", destPath);

                DataTable taskTable = doSelectCommand(cmd); //table with one row
                if (taskTable != null && taskTable.Rows != null && taskTable.Rows.Count > 0)
                {
                    if (taskTable.Rows[0]["REQUESTID"] != DBNull.Value)
                    {
                        retCode = true;
                        requestId = taskTable.Rows[0]["REQUESTID"].ToString();
                    }

                    if (taskTable.Rows[0]["CHUNKOFFSET"] != DBNull.Value)
                    {
                        // Convert.ToInt32 accepts any numeric column type but throws
                        // OverflowException for offsets above int.MaxValue, for example
                        // 3,000,000,000. That exception is caught and gives false, while requestId
                        // may already have been set.
                        chunkOffset = Convert.ToInt32(taskTable.Rows[0]["CHUNKOFFSET"]);
                    }
                }
            }
            catch (System.Exception ex)
            {
                logger.logException("sqlSyncUploadInfo::CheckCacheForDuplicateInfo", ex);
                retCode = false;
            }

            return retCode;
        }

        /// <summary>
        /// Returns 0 when the stored procedure ran without throwing, and 1 when the arguments are
        /// rejected or the call fails; the rows the procedure returns are never inspected.
        /// </summary>
        internal int AddCacheInfo(Boolean header, int entityId, int entityType, int userId,
                                  string requestId, string destPath, string localPath,
                                  long fileSize, long chunkOffset, int flag, int timestamp)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            DataTable retVal = null;
            int retCode = 0;

            // A null or empty requestId, or a negative timestamp, is rejected before the
            // parameters are logged or the database is touched; for example, a timestamp of -1
            // returns 1 at once.
            if (requestId == null || requestId == ""
                || timestamp < 0)
            {
                logger.DebugLvl("sqlSyncUploadInfo::AddCacheInfo", 1, "Invalid arguments.");
                return 1;
            }

            logger.DebugLvl("sqlSyncUploadInfo::AddCacheInfo", 5, "Received Parameters: header[{0}], entityId[{1}], entityType[{2}], userId[{3}], requestId[{4}], destPath[{5}], localPath[{6}], fileSize[{7}], chunkOffset[{8}], flag[{9}], timestamp[{10}]",
                header, entityId, entityType, userId, requestId, destPath, localPath, fileSize, chunkOffset, flag, timestamp);

            try
            {
                SqlCommand cmd = new SqlCommand("APP_Upload_AddCacheInfo");
                cmd.CommandType = CommandType.StoredProcedure;
                // The bool is passed to the procedure as an integer, with true as 1 and false as
                // 0.
                cmd.Parameters.AddWithValue("@i_header", header? 1: 0);
                cmd.Parameters.AddWithValue("@i_entityId", entityId);
                cmd.Parameters.AddWithValue("@i_entityType", entityType);
                cmd.Parameters.AddWithValue("@i_userId", userId);
                cmd.Parameters.AddWithValue("@i_requestId", requestId);
                cmd.Parameters.AddWithValue("@i_destPath", destPath);
                cmd.Parameters.AddWithValue("@i_localPath", localPath);
                cmd.Parameters.AddWithValue("@i_fileSize", fileSize);
                cmd.Parameters.AddWithValue("@i_chunkOffset", chunkOffset);
                cmd.Parameters.AddWithValue("@i_flag", flag);
                cmd.Parameters.AddWithValue("@i_timestamp", timestamp);

                retVal = doSelectCommand(cmd);
            }
            catch (Exception ex)
            {
                logger.Error("sqlSyncUploadInfo::AddCacheInfo", "Failed to execute the command [sp_sync_AddCacheInfo].");
                logger.Error("sqlSyncUploadInfo::AddCacheInfo",
                             "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                logger.DebugLvl("sqlSyncUploadInfo::AddCacheInfo", 3,
                                "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                if (ex.InnerException != null)
                {
                    logger.Error("sqlSyncUploadInfo::AddCacheInfo",
                                 "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    logger.DebugLvl("sqlSyncUploadInfo::AddCacheInfo", 3,
                                    "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }
                retCode = 1;
            }

            return retCode;
        }

        /// <summary>
        /// Runs the DELETE through doSelectCommand and returns true whenever it does not throw,
        /// whether or not any row matched the request id.
        /// </summary>
        internal bool DeleteCacheInfo(string requestId)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("sqlSyncUploadInfo::DeleteCacheInfo", 5, "Received Parameters: requestId:[{0}]", requestId);

            bool retCode = false;

            try
            {
                string cmdString = "DELETE SYNCUPLOADINFO WHERE REQUESTID = @i_requestId";
                SqlCommand cmd = new SqlCommand(cmdString);
                cmd.Parameters.AddWithValue("@i_requestId", requestId);

                DataTable taskTable = doSelectCommand(cmd);
                retCode = true;
            }
            catch (System.Exception ex)
            {
                logger.logException("sqlSyncUploadInfo::DeleteCacheInfo", ex);
                retCode = false;
            }

            return retCode;
        }
    }
}
