/*
 * Declares a COM-visible interface for managed operations: topology discovery; site backup,
 * export, import and restore; configuration and database restore; key backup; and pausing and
 * resuming crawls. Most methods return an int and pass an error text back through a ref string.
 * Callers should check both after each call. The code here gives no meaning to particular int
 * values.
 */
using System;
using System.Runtime.InteropServices;

namespace SPV3BridgeServer
{
    /// <summary>
    /// The Guid attribute fixes the interface identity that COM clients bind to. Changing it, or
    /// reordering or removing members, breaks clients built against the current layout.
    /// </summary>
    [Guid("41045711-71FE-4948-A582-42FF84F7E933")]
    public interface IManagedInterface_MOSSDB
    {
        void InitializeEventLogger(String sGalaxyInstanceName, String sAppName, int jobId);

        int GetXmlMOSSTopology(
            String xmlFile,
            String agentDir,
            ref string errExceptionMsg);

        int GetTopology(
            String iniFile,
            String agentDir,
            ref string errExceptionMsg);

        /// <summary>
        /// This method sets its marshaling explicitly. Strings cross as null-terminated UTF-16
        /// pointers, and size crosses by reference as a 64-bit integer, so values above the 32-bit
        /// range survive the call.
        /// </summary>
        int BackupSite(
            [In, MarshalAs(UnmanagedType.LPWStr)]   String virtualServerUrl,
            [In, MarshalAs(UnmanagedType.LPWStr)]   String siteUrl,
            [In, MarshalAs(UnmanagedType.LPWStr)]   String backupFile,
            [MarshalAs(UnmanagedType.I8)]           ref long size,
            [MarshalAs(UnmanagedType.LPWStr)]       ref string errExceptionMsg);

        int ExportSite(
            String virtualServerUrl,
            String siteUrl,
            String backupFile,
            ref string errExceptionMsg);

        int ImportSite(
            String WebApplicationName, 
            String siteUrl,
            String restoreFile,
            bool outOfPlace,
            bool overwrite,
            ref string errExceptionMsg);

        /// <summary>
        /// This method returns a Boolean rather than the int status the other methods use. The flag
        /// itself travels through the ref hostHeaderEnabled, which has the same type as
        /// RestoreSite's hostHeaderEnabled argument.
        /// </summary>
        Boolean GetHostHeaderEnabled(
            String WebApplicationName,
            String siteUrl,
            ref Boolean hostHeaderEnabled,
            ref string errExceptionMsg);

        int RestoreSite(
            String siteUrl,
            String virtualServerUrl,
            String restoreFromFile,
            String szOverwriteDestSite,
            Boolean hostHeaderEnabled,
            ref string errExceptionMsg);

        int RestoreConfigurationDb(
            String DbConnectionString,
            ref String errExceptionMsg);

        int AddWssWebAppContentDbToConfigDb(
            String spIniFile,
            String virtualServer,
            String dbServer,
            String dbName,
            String extendVirtualServer,
            ref String errExceptionMsg);

        /// <summary>
        /// doesMasterKeyExist is a ref int, not a bool, so callers receive it as an integer.
        /// </summary>
        int BackupSingleSignonMasterKey(
            String bkSsoKeyLocation,
            ref int doesMasterKeyExist,
            ref string errExceptionMsg);

        int RestoreSingleSignonDb(
            System.String AdminDomain,
            System.String AdminUser,
            System.String ApplicationDomain,
            System.String ApplicationUser,
            System.String DbServer,
            System.String DbName,
            System.String TicketTimeout,
            System.String AuditPurge,
            System.String BackupMasterKeyFile,
			ref System.String errExceptionMsg);

        int PauseSSPCrawls(String sspName, 
            ref string errExceptionMsg);

        int ResumeSSPCrawls(String sspName,
            ref string errExceptionMsg);

        /// <summary>
        /// The return attribute pins the result to a 4-byte integer. The string marshaling below
        /// matches BackupSite's.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        int RestoreGlobalSearchSettings(
               [In] [MarshalAs(UnmanagedType.LPWStr)] String spIniFile,
               [MarshalAs(UnmanagedType.LPWStr)] ref String errExceptionMsg);

        int PauseSPSearchCrawls(String searchServerName,
            ref string errExceptionMsg);

        int ResumeSPSearchCrawls(String searchServerName,
            ref string errExceptionMsg);

        int IsWSSWebAppConfigured(String wssWebAppName,
            String wssWebAppUrl,
            ref string errExceptionMsg);

        /// <summary>
        /// This method gives no status code and no error text, so the ref setupStr is its only
        /// output.
        /// </summary>
        void CheckSetupConfiguration(ref string setupStr);

        int CheckandFormatPaths(String InFile, String outFile, ref String errExceptionMsg);

    }

}
