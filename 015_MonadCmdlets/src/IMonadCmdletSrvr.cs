using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace MonadCmdlets
{
    //create a GUID in visual studio->Tools->Create GUID->DEFINE_GUID
    //then remove DEFINE_GUID in front of the open parentheses
    [GuidAttribute("DBE0E8C4-1C61-41f3-B6A4-4E2F353D3D05")]
    public interface IMonadCmdletSrvr
    {
        /// <summary>
        /// Each method reports failure through errExceptionMsg instead of throwing, so callers
        /// should check that string as well as the returned value.
        /// </summary>
        List<sExchSrvr> GetExchangeServers(string strExchSrvr, ref string errExceptionMsg);
        List<sStorageGroup> GetStorageGroups(string strExchSrvr, ref string errExceptionMsg);
        List<sMbxDatabase> GetMailboxDatabase(string strExchSrvr, string strSG, ref string errExceptionMsg);
        List<sPubDatabase> GetPublicDatabase(string strExchSrvr, string strSG, ref string errExceptionMsg);
        List<sMailbox> GetMailboxes(string strExchSrvr, string strSG, string strMbxDb, ref string errExceptionMsg);
        /// <summary>
        /// No server argument is taken, so the result covers whatever clustered replication setup
        /// the component can reach.
        /// </summary>
        List<sCCRMbxSrvr> GetCCRInfo(ref string errExceptionMsg);
        List<string> GetJournalMailboxes(string strMbxDb, ref string errExceptionMsg);
        List<string> GetRecoverySGs(string strExchSrvr, ref string errExceptionMsg);
        List<string> GetCCRPassiveNodes(ref string errExceptionMsg);
        /// <summary>
        /// Returns a single host name, while GetCCRPassiveNodes returns a list because a cluster
        /// can have more than one passive node.
        /// </summary>
        string GetCCRActiveNode(ref string errExceptionMsg);
        string GetSGCopyStatus(string strExchSrvr, string strSG, ref string errExceptionMsg);
        string GetStorageGroupGUID(string strExchSrvr, string strSG, ref string errExceptionMsg);
        /// <summary>
        /// Databases are addressed by distinguished name rather than display name, so pass
        /// strDistinguishedName from the database records.
        /// </summary>
        int MountDatabase(string strDbDN, ref string errExceptionMsg);
        int DismountDatabase(string strDbDN, ref string errExceptionMsg);
        Boolean IsLocalReplication(string strSG, ref string errExceptionMsg);
        Boolean IsNodeActive(string strCCRNode, ref string errExceptionMsg);
        Boolean IsCCREnabled(ref string errExceptionMsg);
        List<sDBCopyStatus> GetDatabaseCopyStatus(string strDBName, ref string errExceptionMsg);
        /// <summary>
        /// This overload takes several database names in one call and returns the same record shape
        /// as the single-name overload.
        /// </summary>
        List<sDBCopyStatus> GetDatabaseCopyStatus(Collection<string> DBNames, ref string errExceptionMsg);
        /// <summary>
        /// Unlike the name-based overloads, this queries by server and also returns each copy's
        /// activation preference.
        /// </summary>
        List<sDBCopyStatusEx> GetDatabaseCopyStatusFromServers(Collection<string> Servers, ref string errExceptionMsg);

        /// <summary>
        /// This method will get all VSS backup history.
        /// </summary>
        /// <param name="strServer">The Exchange server you wish to get backup history</param>
        /// <param name="strExceptionMsg">The exception message if such occurs</param>
        /// <returns>List of sGaldaLorBackup struct representing all backups on <paramref name="strServer"/> server</returns>
        List<sGaldaLorBackup> GetGaldaLorBackups(string strServer, ref string strExceptionMsg);

        /// <summary>
        /// This method will get all SQL backup history
        /// </summary>
        /// <param name="strServer">The name of the server we are trying to parse backup history from</param>
        /// <param name="strExceptionMsg">The exception message of this method, if any</param>
        /// <returns>List of sGaldaLorBackupSQL all SQL Backups done on requested server</returns>
        List<sGaldaLorBackupSQL> GetGaldaLorBackupsSQL(string strServer, ref string strExceptionMsg);
        
    }
}
