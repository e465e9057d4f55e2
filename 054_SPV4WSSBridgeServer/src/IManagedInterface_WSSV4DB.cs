/*
 * Declares a COM-visible interface, fixed by a GUID, that groups SharePoint-style operations:
 * topology retrieval, site backup, restore, export and import, configuration-database work,
 * search-crawl control, setup checks and PowerShell invocation. Most members return an int and
 * pass error text back through a caller-supplied string, which is marked in-out so the
 * implementation can replace it.
 */
using System;

namespace SPV4WSSBridgeServer
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The GUID fixes the identity COM clients bind to, so changing it or reordering members breaks
    /// callers compiled against this layout.
    /// </summary>
    [Guid("B3B8E182-C81C-4cc7-A687-C20877D86058")]
    public interface IManagedInterface_WSSV4DB
    {
        void InitializeEventLogger([In] string sGalaxyInstanceName, [In] string sAppName, [In] int jobId);
        int GetXmlMOSSTopology([In] string xmlFile, [In] string agentDir, [In, Out] ref string errExceptionMsg);
        int GetTopology([In] string iniFile, [In] string agentDir, [In, Out] ref string errExceptionMsg);
        /// <summary>
        /// size is also passed in and out by reference, so the callee can return a value through
        /// it.
        /// </summary>
        int BackupSite([In] string virtualServerUrl, [In] string siteUrl, [In] string backupFile,[In, Out] ref long size,
                       [In, Out] ref string errExceptionMsg);

        /// <summary>
        /// Unlike ImportSite's bool, the overwrite choice here travels as a string.
        /// </summary>
        int RestoreSite([In] string siteUrl, [In] string virtualServerUrl, [In] string restoreFromFile, [In] string szOverwriteDestSite,
                        [In, Out] ref string errExceptionMsg);

        int ExportSite([In]string virtualServerUrl, [In] string siteUrl, [In] string backupFile, [In, Out] ref string errExceptionMsg);

        int ImportSite([In]string WebApplicationName, [In] string siteUrl, [In] string restoreFile, [In] bool outOfPlace,
            [In] bool overwrite, [In, Out] ref string errExceptionMsg);

        
        int RestoreConfigurationDb([In]string DbConnectionString, [In, Out] ref string errExceptionMsg);

        int AddWssWebAppContentDbToConfigDb([In]string spIniFile, [In] string virtualServer, [In] string dbServer,
                                                [In] string dbName, [In]string extendVirtualServer, [In, Out] ref string errExceptionMsg);
        int PauseSPSearchCrawls([In] string searchServerName, [In, Out] ref string errExceptionMsg);
        int ResumeSPSearchCrawls([In] string searchServerName, [In, Out] ref string errExceptionMsg);
        int IsWSSWebAppConfigured([In] string wssWebAppName, [In] string wssWebAppUrl, [In, Out] ref string errExceptionMsg);
        /// <summary>
        /// Returns its result only through setupStr.
        /// </summary>
        void CheckSetupConfiguration([In, Out] ref string setupStr);
        int CheckandFormatPaths([In] string InFile, [In] string outFile, [In, Out] ref string errExceptionMsg);

        // Add a way to execute PowerShell commands.
        bool Invoke2k10PowerShellCmd([In] string xmlString,[In, Out] ref string errExceptionMsg);

    }
}
