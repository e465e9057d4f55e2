/*
 * Declares the contract unmanaged callers bind to. The fixed GUID pins the interface identity for
 * COM interop. Seventeen of the operations return an int status, and every method except
 * InitializeEventLogger and CheckSetupConfiguration ends with a ref string that can carry text
 * back to the caller, because ref parameters marshal both ways.
 */
using System;

using System.Runtime.InteropServices;

namespace SPV4BridgeServer
{
    // This interface defines the methods to be called by unmanaged code.
    [GuidAttribute("19C59283-8301-4596-AD39-3DAA1DCCB17A")]
    public interface IManagedInterface_MOSSV4DB
    {

        // Initialize Event Logging
        void InitializeEventLogger(String sGalaxyInstanceName, String sAppName, int jobId);

        // Get Topology
        int GetXmlMOSSTopology(String xmlFile, String agentDir, ref String errExceptionMsg);
        int GetTopology(String iniFile, String agentDir, ref String errExceptionMsg);

        // Backup/Restore Site
        int BackupSite(String virtualServerUrl, String siteUrl, String backupFile, ref long size, ref String errExceptionMsg);
        /// <summary>
        /// The order here is siteUrl then virtualServerUrl, the reverse of BackupSite and
        /// ExportSite, so positional callers must not copy that argument order.
        /// </summary>
        int RestoreSite(String siteUrl, String virtualServerUrl, String restoreFromFile, String szOverwriteDestSite, ref String errExceptionMsg);

        // Import/Export Site
        int ExportSite(String virtualServerUrl, String siteUrl, String backupFile, ref String errExceptionMsg);
        /// <summary>
        /// Here the overwrite choice arrives as a Boolean, while RestoreSite receives its overwrite
        /// choice as the string szOverwriteDestSite.
        /// </summary>
        int ImportSite(String WebApplicationName, String siteUrl, String restoreFile, Boolean outOfPlace, Boolean overwrite, ref String errExceptionMsg);

        // Backup/Restore Config DB
        int RestoreConfigurationDb(String DbConnectionString, ref String errExceptionMsg);
        /// <summary>
        /// extendVirtualServer is declared as a String, not a Boolean, so any flag value crosses
        /// the boundary as text.
        /// </summary>
        int AddWssWebAppContentDbToConfigDb(String spIniFile, String virtualServer, String dbServer, String dbName, String extendVirtualServer, ref String errExceptionMsg);

        // Backup/Restore SSO
        int BackupSingleSignonMasterKey(String bkSsoKeyLocation, ref int doesMasterKeyExist, ref String errExceptionMsg);
        int RestoreSingleSignonDb(String AdminDomain, String AdminUser, String ApplicationDomain, String ApplicationUser, String DbServer, String DbName, String TicketTimeout, String AuditPurge, String BackupMasterKeyFile, ref String errExceptionMsg);

        // Backup/Restore SSP and Search Settings
        int PauseSSPCrawls(String sspName, ref String errExceptionMsg);
        int ResumeSSPCrawls(String sspName, ref String errExceptionMsg);

     int RestoreGlobalSearchSettings(String spIniFile, ref String errExceptionMsg);
        int PauseSPSearchCrawls(String searchServerName, ref String errExceptionMsg);
        int ResumeSPSearchCrawls(String searchServerName, ref String errExceptionMsg);

        // Misc
        int IsWSSWebAppConfigured(String wssWebAppName, String wssWebAppUrl, ref String errExceptionMsg);
        /// <summary>
        /// This method has no status return, and its only output is setupStr.
        /// </summary>
        void CheckSetupConfiguration(ref String setupStr);
        int CheckandFormatPaths(String InFile, String outFile, ref String errExceptionMsg);
        /// <summary>
        /// This method reports its outcome as a Boolean rather than an int status.
        /// </summary>
        Boolean Invoke2k10PowerShellCmd(String xmlString, ref String errExceptionMsg);
    }
}
