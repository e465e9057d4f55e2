/*
 * Stores and reads email share records through three stored procedures: sp_dm2_AddEmailShare adds
 * one, sp_dm2_GetEmailShare looks one up by download ID, token and mode, and
 * sp_dm2_GetEmailShareFileName reads the shared file name. Each string argument is changed from
 * null to an empty string before it is logged or bound. Both places that log the token write ***
 * in its place. Insert logs any failure and returns false, while the two reads return
 * doSelectCommand's result directly.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// Provides Add and Select operations on the email share data
    /// </summary>
    internal sealed class sqlDMShare : sqlBase
    {
        /// <summary>
        /// Construct an instance of this object using the specified parameters
        /// </summary>
        internal sqlDMShare()
        {
        }

        /// <summary>
        /// Construct an instance of this object using the specified parameters
        /// </summary>
        internal sqlDMShare(dbBase v)
        {
            // Copies by the column names of dmShare.Columns, from which Insert also names its
            // parameters.
            string[] names = Enum.GetNames(typeof(dmShare.Columns));
            // Columns that are null in v are skipped and stay unset on this instance.
            foreach(string colName in names)
            {
                if(v[colName] != null)
                    this[colName] = v[colName];
            }
        }

        /// <summary>
        /// Builds the command from its arguments, not from the indexer that the dbBase constructor
        /// fills.
        /// </summary>
        internal bool Insert(string downloadID, string emailList, string downloadLink, string token, string message, int type)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            // The five strings are normalised to empty strings so that no null is logged or bound.
            // type is an int and needs no check.
            if(downloadID == null)
                downloadID = string.Empty;
            if(emailList == null)
                emailList = string.Empty;
            if(downloadLink == null)
                downloadLink = string.Empty;
            if(token == null)
                token = string.Empty;
            if(message == null)
                message = string.Empty;
            // The token argument is replaced by *** in this log entry, so its value is not written
            // to the debug log.
            ed.DebugLvl("sqlDMShare::Insert", 5, "Received Parameters: downloadID[{0}], emailList[{1}], downloadLink[{2}], token[{3}], Message[{4}]",
                        downloadID, emailList, downloadLink, "***", message);

            try
            {
                SqlCommand cmd = new SqlCommand("sp_dm2_AddEmailShare");
                cmd.CommandType = CommandType.StoredProcedure;
                
                // Names come from dmShare.Columns, for example @i_DownloadID. Stored procedure
                // parameters are matched by name, so the order of these adds does not matter.
                cmd.Parameters.AddWithValue("@i_" + dmShare.Columns.DownloadID, downloadID);
                cmd.Parameters.AddWithValue("@i_" + dmShare.Columns.EmailList, emailList);
                cmd.Parameters.AddWithValue("@i_" + dmShare.Columns.DownloadLink, downloadLink);
                cmd.Parameters.AddWithValue("@i_" + dmShare.Columns.Token, token);
                cmd.Parameters.AddWithValue("@i_" + dmShare.Columns.Type, type);
                cmd.Parameters.AddWithValue("@i_" + dmShare.Columns.Message, message);
              
                doCommand(cmd, null);
            }
            catch (Exception e)
            {
                ed.Error("sqlDMShare::Insert", "Failed to execute the command [sp_dm2_AddShare].");
                ed.Error("sqlDMShare::Insert", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                ed.DebugLvl("sqlDMShare::Insert", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if(e.InnerException != null)
                {
                    ed.Error("sqlDMShare::Insert", "InnerException is [{0}]. Error message ...\n\t{1}",
                        e.InnerException.GetType(), e.InnerException.Message);
                    ed.DebugLvl("sqlDMShare::Insert", 3, "InnerException [{0}] stack trace \n{1}",
                        e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                // Any failure is logged, with the inner exception when there is one, and returned
                // as false.
                return(false);
            }

            return(true);
        }

        /// <summary>
        /// mode is passed to the procedure unchecked, together with the download ID and the token.
        /// </summary>
        internal DataTable Select(string downloadId, string token, int mode)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            if(downloadId == null)
                downloadId = "";
            if(token == null)
                token = "";
            
            // The token is masked here in the same way as in Insert.
            ed.DebugLvl("sqlDMShare::Select", 5, "Received Parameters: DownloadId[{0}], Token[{1}], Mode[{2}]",
                        downloadId, "***", mode);
            
            SqlCommand cmd = new SqlCommand("sp_dm2_GetEmailShare");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@i_DownloadId", downloadId);
            cmd.Parameters.AddWithValue("@i_Token", token);
            cmd.Parameters.AddWithValue("@i_Mode", mode);
            
            // There is no catch here, so errors from doSelectCommand reach the caller.
            return(doSelectCommand(cmd));
        }

        internal DataTable SelectSharedFileName(string downloadID)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            if(downloadID == null)
                downloadID = "";
            
            ed.DebugLvl("sqlDMShare::SelectSharedFileName", 5, "Received Parameters: downloadID[{0}]",
                        downloadID);
            
            SqlCommand cmd = new SqlCommand("sp_dm2_GetEmailShareFileName");
            cmd.CommandType = CommandType.StoredProcedure;
         
            cmd.Parameters.AddWithValue("@i_DownLoadID", downloadID);
                       
            return(doSelectCommand(cmd));
        }
    }
}
