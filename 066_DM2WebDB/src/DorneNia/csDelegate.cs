/*
 * Fetches delegate information for a user by calling the DM2GetDelegateList stored procedure with
 * the user's GUID. The result is a DataTable. It is null when the GUID is null or empty, when the
 * procedure cannot be resolved, or when the call throws; a throw is logged at level 1.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.DorneNia
{
    internal sealed class csDelegate : csBase
    {
        internal csDelegate()
        { }
        /// <summary>
        /// Assigns each entry named by cscore.dmKeys() into this instance's indexer under the same
        /// key.
        /// </summary>
        internal csDelegate(dbBase cscore)
        {
            foreach (string type in cscore.dmKeys())
            {
                this[type] = cscore[type];
            }
        }
        /// <summary>
        /// Given a userGuid user, get the delegate info
        /// </summary>
        /// <param name="userGUID"></param>
        /// <returns></returns>
        public DataTable GetDelegateInfo(string userGUID)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            DataTable dt = null;
            logger.DebugLvl("csDelegate::GetDelegateInfo", 5, "Received params: userGUID[{0}] ", userGUID);
            if (string.IsNullOrEmpty(userGUID))
                return dt;

            string sql = "";
            // Passes a fixed string as the second argument where csContainer passes getRevision().
            // A false result returns null.
            if (!GetSPToExecute("DM2GetDelegateList", "99999999999999999999", ref sql))
                return dt;

            try
            {
                SqlCommand cmd = new SqlCommand(sql);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_userGUID", userGUID);
                dt = doSelectCommand(cmd);
            }
            catch
            {
                logger.DebugLvl("csDelegate::GetDelegateInfo", 1,
                                "Failed to get Delegate Info, userGuid[{0}]", userGUID);
            } 

            return dt;
        }
    }

}
