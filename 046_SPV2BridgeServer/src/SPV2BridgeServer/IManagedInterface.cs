/*
 * Declares the contract, pinned to a fixed GUID for COM interop, for locking a topology manager,
 * querying farm state and backing up or restoring SQL databases, sites, site indexes, single
 * sign-on data and portal sites. Almost every method returns an int and passes a message back
 * through a ref string, while other ref parameters carry extra results such as flags or sizes.
 */
using System;
using System.Runtime.InteropServices;

namespace SPV2BridgeServer
{
    /// <summary>
    /// The GUID sets the interface identity that COM clients bind to, and COM calls go by member
    /// order, so changing the GUID, reordering members or changing signatures breaks clients built
    /// against the current layout.
    /// </summary>
    [Guid("3D0EF5A5-EDE1-42a7-9FC9-E07AA798F11C")]
    public interface IManagedInterface
    {
        void InitializeEventLogger(string sGalaxyInstanceName, string sAppName, int jobId);
        int LockTopologyManager(int operationMode, int forceLockRelease, ref string errExceptionMsg);
        void ReleaseToplogyManager();
        /// <summary>
        /// Both farm flags come back as ints through ref parameters rather than as bools, which
        /// keeps the signature simple to marshal.
        /// </summary>
        int IsFarm_Central_Federated(ref int isFederated, ref int isCentral, ref string errExceptionMsg);
        int CanPortalBeRestoredToFederatedFarm(ref string errExceptionMsg);
        int DoesDefaultDocumentServiceExist(ref string errExceptionMsg);
        int DoesMasterPortalExist(ref string errExceptionMsg);                     
        int GetXmlTopology(string xmlFile, ref string  errExceptionMsg);
        int BackupSqlDB(string connectionString, string dbName, string bkLocation, ref string errExceptionMsg);

        /// <summary>
        /// Besides the status code, the method reports a size through the ref long.
        /// </summary>
        int BackupSite(string virtualServerUrl, string siteUrl, string backupFile, ref long size, ref string errExceptionMsg);
        int BackupSiteIndex(string serverName, string siteUrl, string siteId, string backupFile, ref string errExceptionMsg);

        /// <summary>
        /// Whether a master key exists is reported through the ref int, separately from the
        /// returned status.
        /// </summary>
        int BackupSingleSignonMasterKey(string bkSsoKeyLocation, ref int doesMasterKeyExist, ref string errExceptionMsg);
        int BackupSingleSignonDb(string connectionString, string dbName, string bkDbLocation, string bkSsoKeyLocation,
                                            ref int doesMasterKeyExist, ref string errExceptionString);

        /// <summary>
        /// Every setting, including the timeout and purge values, is passed as a string, so any
        /// parsing is left to the implementation.
        /// </summary>
        int RestoreSingleSignonDb(string AdminDomain, string AdminUser, string ApplicationDomain, string ApplicationUser,
                                            string DbServer, string DbName, string TicketTimeout, string AuditPurge,
                                            string BackupMasterKeyFile, ref string errExceptionMsg);
        int RestoreSiteIndex(string serverName, string siteUrl, string restoreFromFile, string restoreToLocation, ref string errExceptionMsg);

        int RestoreSite(string siteUrl, string virtualServerUrl, string restoreFromFile, string szOverwriteDestSite, ref string errExceptionMsg);

        int RestoreSqlDB(string connectionString, string dbName, string rstLocation, ref string errExceptionMsg);
        /// <summary>
        /// OverwritePortal is passed as a string while setAsMasterPortal is an int flag, so the two
        /// options are not interchangeable in form.
        /// </summary>
        int RestorePortalSite(string PortalUrl, string VSUrl, string SiteDBServer, string SiteDBName,
                              string ProfilesDBServer, string ProfilesDBName, string ServiceDBServer, string ServiceDBName,
                              string OverwritePortal, string PortalId, int setAsMasterPortal, ref string errExceptionMsg);
        int AddPortalSiteUrlToConfigurationDatabase(string strSiteUrl, string strVirtualServerUrl, ref int foundSite, ref string errExceptionMsg);
        int AddWorkspacesToConfigurationDatabase(string spIniFile, ref string errExceptionMsg);

        int AddTeamsiteToConfigurationDatabase(string spIniFile, string virtualServerUrl, string dbServer,
                                                                 string dbName, int dbType, string extendVirtualServer, ref string errExceptionMsg);
        int PreparePortalSiteForBackup(string portalUrl, ref string errExceptionMsg);
        int DeletePortalSite(string PortalUrl, string PortalId, string OverwritePortal, int AreSqlDbsRemote, ref string errExceptionMsg);

        int CheckandFormatPaths(string InFile, string outFile, ref string errExceptionMsg);
    }
}
