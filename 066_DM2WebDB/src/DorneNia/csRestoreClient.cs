/*
 * Looks up the clients a user may restore to by running the resolved sec_getRestoreClients
 * procedure with the user, domain, group list, capability, client, app type and restore flag. The
 * result table is returned as is.
 */
using DM2WebLib;
using DM2WebLib.Utils;
using System.Data;
using System.Data.SqlClient;

namespace DM2WebDB.DorneNia
{
    sealed class csRestoreClient : csBase
    {
        enum Columns
        {
            clientId,
            clientName,
            appTypeId
        }; 

        internal csRestoreClient() { }
        internal csRestoreClient(dbBase ObjToCopy) { foreach (string col in ObjToCopy.dmKeys()) { this[col] = ObjToCopy[col]; } }

        /// <summary>
        /// All seven arguments are forwarded unchanged as parameters of the same meaning, so any
        /// filtering or defaulting happens in the procedure.
        /// </summary>
        internal DataTable GetRestoreClients(string userName, string domainName, string groupList,
            int capability, int clientId, int apptypeId, int restoreFlag)
        {
            EvDebugDM2Wrapper oLog = LogUtil.getLogger();
            // Null strings are written as the text "null" so the level-5 log line can still be
            // formatted.
            oLog.DebugLvl("csRestoreClient::GetRestoreClients", 5, "Received input param: userName [{0}], domainName[{1}], groupList[{2}], capability[{3}], clientId[{4}], apptypeId[{5}], restoreFlag[{6}]",
                userName == null?"null":userName,
                domainName == null? "null" : domainName,
                groupList == null? "null" : groupList,
                capability, clientId, apptypeId, restoreFlag);
            // Starts as an empty table, so a failed resolution or a throw returns an empty table
            // rather than null.
            DataTable outTable = new DataTable();
            string sqlToUse = "";
            if (!csBase.GetSPToExecute("sec_getRestoreClients", "99999999999999999999", ref sqlToUse)) return outTable;
            try
            {
                SqlCommand cmd = new SqlCommand(sqlToUse);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_userName", userName);
                cmd.Parameters.AddWithValue("@i_domainName", domainName);
                cmd.Parameters.AddWithValue("@i_groupList",groupList);
                cmd.Parameters.AddWithValue("@i_capability", capability);
                cmd.Parameters.AddWithValue("@i_clientId", clientId);
                cmd.Parameters.AddWithValue("@i_apptypeId", apptypeId);
                cmd.Parameters.AddWithValue("@i_restoreFlag", restoreFlag);
                outTable = csBase.doSelectCommand(cmd);
            }
            catch { }

            return outTable;

        }
    }
}
