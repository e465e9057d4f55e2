/*
 * Declares the contract for working from offline data. Its Initialize also receives a SQL server
 * instance and config database name, and it has browse, time and file-list queries plus a Restore
 * call. Most members return int and take a ref string first, which the implementation can replace.
 * SetOfflineRestore is the exception: it is void and takes nothing, so it can only change state
 * held by the instance.
 */
namespace SPDirectDipInterfaces
{
    public interface ISPOffline
    {
        int GetOfflineDBVersion(string sErrorMsg, string sSQLServerInstance, string sConfigDB);
        int Initialize(
            ref string errExceptionMsg,
            string sAgentDirectory,
            string sBaseDirectory,
            string sInstance,
            string sAppName,
            int nAppType,
            long nJobId,
            int nDebugLevel,
            bool bBackupAllVersions,
            string sSQLServerInstance,
            string sConfigDB,
            bool bRestoreToFS);

        int GetVirtualServers(
            ref string errExceptionMsg,
            ref string filename);

        int GetOffLineBrowseInfo(
            ref string errExceptionMsg,
            ref string filename,
            string sVirtualServerURL,
            string sSiteURL,
            string sWebURL,
            string sFolderPath,
            long nSessionId);

        /// <summary>
        /// GetBrowseInfo and GetFileList match the ISPDirectDipBackup signatures exactly, so a
        /// class implementing both interfaces can use one method for each.
        /// </summary>
        int GetBrowseInfo(
            ref string errExceptionMsg,
            ref string filename,
            string sVirtualServerUrl,
            string sSiteUrl,
            string sWebUrl,
            string sFolderPath);

        /// <summary>
        /// The types match ISPDirectDipBackup.GetTimeInfo, but the folder argument is named
        /// sFolderPathCombo. The difference matters only to callers that use named arguments.
        /// </summary>
        int GetTimeInfo(
            ref string errExceptionMsg,
            ref System.DateTime modifyTime,
            string sVirtualServerUrl,
            string sSiteUrl,
            string sWebUrl,
            string sFolderPathCombo,
            string sFileName);

        int GetFileList(
            ref string errExceptionMsg,
            ref string filename,
            string sVirtualServerUrl,
            string sSiteUrl,
            string sWebUrl,
            string sFolderPath);

        /// <summary>
        /// nFileSize is a ref long, so the implementation can report a size back through it while
        /// the int return is a separate value.
        /// </summary>
        int Restore(
            ref string sError,
            ref long nFileSize,
            bool bRestoreContainsFolders,
            string sDestinationLocation,
            string sVSURL,
            string sSiteURL,
            string sWebURL,
            string sFolderURL,
            string sFileURL);

        void SetOfflineRestore();
    }
}
