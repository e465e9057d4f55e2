/*
 * Declares the contract a backup component implements for browsing and copying content out of an
 * installation. It has three groups: environment queries, int-returning high-level calls, and
 * lookups keyed by site, web and list GUID strings. All high-level calls except
 * HasLargeAttachments take a ref string as their first parameter, which the implementation can
 * replace. Several of them also return data through ref string filename or ref byte[] buffers
 * instead of the return value. The lookups return text through out parameters instead, most ending
 * with out string sError. The interface imposes no call order, so any order between Initialize and
 * the other calls is set by the implementing class.
 */
namespace SPDirectDipInterfaces
{
    using System;

    /// <summary>
    /// Every member is implicitly public, so an implementing class must either expose each one
    /// publicly or implement it explicitly through the interface.
    /// </summary>
    public interface ISPDirectDipBackup
    {
        // Functions
        string GetSQLServerInstance();

        string GetConfigDB();

        string GetMachineName();

        int GetSPVersion();

        bool Is2007VirtualServer(string sVirtualServer);

        string SPEncodeString(string sInput);

        string SPDecodeString(string sInput);

        // High Level Functions
        int Initialize(
            ref string errExceptionMsg,
            string sSubClientDirectory,
            string sAgentDirectory,
            string sBaseDirectory,
            string sInstance,
            string sAppName,
            int nAppType,
            long nJobId,
            int nDebugLevel,
            bool bBackupAllVersions,
            bool bBackupAlerts,
            long nLargeFileSizeThresholdVal);

        /// <summary>
        /// filename, bWebConfigModified and bRecallMenuAdded are ref parameters. The implementation
        /// can therefore hand back a different path and two separate flags alongside the int
        /// result.
        /// </summary>
        int GetVirtualServers(
            ref string errExceptionMsg,
            ref string filename,
            bool bAppendToFile,
            string sFocusClientName,
            string sBinDir,
            string sInstance,
            bool bUpdateRecallMenu,
            ref bool bWebConfigModified,
            ref bool bRecallMenuAdded);

        int GetBrowseInfo(
            ref string errExceptionMsg,
            ref string filename,
            string sVirtualServerUrl,
            string sSiteUrl,
            string sWebUrl,
            string sFolderPath);

        /// <summary>
        /// modifyTime is a DateTime passed by ref, so the value the implementation assigns is
        /// copied into the caller's variable when the call returns.
        /// </summary>
        int GetTimeInfo(
            ref string errExceptionMsg,
            ref DateTime modifyTime,
            string sVirtualServerUrl,
            string sSiteUrl,
            string sWebUrl,
            string sFolderPath,
            string sFileName);

        /// <summary>
        /// folderData is a ref byte[], so the implementation may allocate a new array of any length
        /// and hand it back. The caller cannot assume its own array was filled in place.
        /// </summary>
        int BackupFolder(
            ref string errExceptionMsg,
            ref byte[] folderData);

        int GetFileList(
            ref string errExceptionMsg,
            ref string filename,
            string sVirtualServerUrl,
            string sSiteUrl,
            string sWebUrl,
            string sFolderPath);

        /// <summary>
        /// Five ref parameters let one call return attributes, metadata bytes, content bytes and a
        /// SID string together, while the int return is a separate value.
        /// </summary>
        int BackupItem(
            ref string errExceptionMsg,
            ref string itemAttributes,
            ref byte[] fileMetaData,
            ref byte[] fileData,
            ref string sUserSID);

        /// <summary>
        /// Takes no arguments, so any answer it gives depends on state held by the implementing
        /// instance.
        /// </summary>
        int HasLargeAttachments();

        /// <summary>
        /// The size comes back as byte[] rather than a numeric type, so its layout is whatever the
        /// implementation writes into it.
        /// </summary>
        int GetNextLargeAttachmentFileInfo(
            ref string errExceptionMsg,
            ref string strFileUrl,
            ref byte[] fileSize);

        /// <summary>
        /// bFirstTime is the only argument passed by value. fileData and fileUrl are ref, so the
        /// implementation can swap in a new buffer and URL on each call.
        /// </summary>
        int ReadFileDataInChunks(
            ref string errExceptionMsg,
            ref byte[] fileData,
            ref string fileUrl,
            bool bFirstTime);

        // Supplement Functions
        string GetShortDateString(long value);

        /// <summary>
        /// GetShortDateString and this method both turn a long into a string.
        /// ISPOfflineBackupHelper declares both with the same signatures, so one class can satisfy
        /// the two interfaces with a single method each.
        /// </summary>
        string GetLocalDateTimeObject(long value);

        // DD-SAP-1565
        int BackupWebPartsForDD(
                string sSiteGuid,
                string sWebGuid,
                string sFileName,
                out string sXmlDataString,
                out int nWebParts,
                out string sError);

        // DD-SAP-1564
        bool GetViewPropertiesUsingWebRequest(
                string sWebURL,
                string sListName,
                string sViewGUID,
                out string sViewFields,
                out string sQuery,
                out string sRowLimit,
                out string sAggregations,
                out string sViewStyle,
                out string sGroupByHeader,
                out string sGroupByFooter,
                out string sViewHeader,
                out string sViewBody,
                out string sViewFooter,
                out string sViewEmpty,
                out string sScript,
                out string sPagedRowset,
                out string sPagedClientCallbackRowset,
                out string sPagedRecurrenceRowset,
                out string sToolbar,
                out string sScope,
                out string sError);
                
        // DD-SAP-1555
        string GetCalendarEventDate(long value, bool bAllDayEvent);

        /// <summary>
        /// ISPOfflineBackupHelper declares the same signature, as it does for GetCalendarEventDate
        /// above.
        /// </summary>
        string GetCalendarEndDate(long StartInput, long EndInput, bool bRecurrence, bool bAllDayEvent, long duration);

        string GetQuickLaunchProperty(string sWebFullUrl, string sListName);

        // DD-SAP-1554
        int GetUserLoginName(
                string sSiteGuid,
                string sWebGuid,
                Int32   Id,
                out string  sLogin,
                out string  sError);

        // DD-SAP-1562
        int GetUserFieldValue(
                string sSiteGuid,
                string sWebGuid,
                string sListGuid,
                string sItemGuid,
                string sFieldDisplayName,
                out string sFieldValue,
                out string sError);

        // DD-SAP-1561
        int GetCalculateFieldFormula(
                string sSiteGuid,
                string sWebGuid,
                string sListGuid,
                string sDisplayName,
                out string  sFormula,
                out string  sError);

        // DD-SAP-1557
        int GetContentTypesConfigured(
                string sSiteGuid,
                string sWebGuid,
                string sListGuid,
                Int32   nFieldId,
                out string  sContentTypes,
                out string  sError);

        /// <summary>
        /// Because sFields and sError are out parameters, an implementation must assign both before
        /// any normal return, including failure paths.
        /// </summary>
        int ParseFields(string sHexValue, out string  sFields,out string  sError);
        /// <summary>
        /// BackupWebPart has the same signature on ISPOfflineBackupHelper, so a class implementing
        /// both interfaces satisfies both with one public method.
        /// </summary>
        int BackupWebPart(
   string sWebURL,
   string sFileName,
   string sWebPartID,
   out string sXmlDataString,
   out string sError);
    }

}
