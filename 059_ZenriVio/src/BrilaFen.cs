/*
 * Backs up and restores SharePoint content through the MileRel base by exporting objects with
 * content deployment and importing them back. Browse calls wrap a CVSPScanner. Backup runs in a
 * fixed order: PreBackup exports an item, folder or web into a GUID staging folder and records it
 * in m_exportedSiteMap under its SP path. Backup then parses that export, GetNextForBackup
 * enumerates its objects, OpenForBackup/Read/Close stream their files, and PostBackup deletes the
 * entry. Restore runs PreRestore, then OpenForRestore/Write/Close for each streamed object to fill
 * per-web import writers and path maps, and finally PostRestore, which applies the restore option
 * and imports every staged web.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

using System.Text.RegularExpressions;  //used for regex strings..

using CVSPUtilsNamespace;
using DalriNia;
using Microsoft.SharePoint;


using DalriNia;
using MileRelInterfaceNamespace;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Text;  //used for Unicode encoding
using System.Linq;
using System.Threading;
using CVSPUtilsNamespace;
using Microsoft.SharePoint.Administration;
using System.Security.Principal;
using System.Diagnostics.Eventing.Reader;
using CVSPBackwardCompatibility;

namespace ZenriVio
{
   
    /// <summary>
    /// One instance keeps the maps shared across a session's calls, so the export, restore and
    /// import maps must outlive single calls. The export, import-writer and parsed-time maps are
    /// guarded by their own lock objects; the restore maps are not locked.
    /// </summary>
    public class BrilaFen : MileRel
    {
        
        private const string BROWSE_VIEW_GUID = "{20d03aa2-7726-42d8-8381-fdda7a8a1c47}";
        private const string VERSION_VIEW = "VersionView";
        private const string CV_ITEM_TEMP = "CV_Item_Temp";

        
        
        /// <summary>
        /// Shared by export in PreBackup and GetExportForObject, cleanup in PostBackup and CleanUp,
        /// and ImportSite in PostRestore. Export settings such as all-versions and the change token
        /// stay on this object between calls.
        /// </summary>
        public RALNEREXContentDeployment m_contentDeployment = new RALNEREXContentDeployment();

        /// <summary>
        /// Created by Initialize and dereferenced by Scan, GetNextForScan and CheckIfObjectExists,
        /// so Initialize has to run before any browse call.
        /// </summary>
        protected CVSPScanner m_scanner = null;
        /// <summary>
        /// Set once Initialize has built the scanner; later Initialize calls return early and keep
        /// the same scanner.
        /// </summary>
        protected bool m_bInitialized = false;

        //MOSS2007 Snapshot Lite Export
        protected SPContentDatabase m_unattachedContentDatabase = null;
        /// <summary>
        /// When true, PreBackup turns on the unattached-database mode of m_contentDeployment and
        /// does not copy logs and manifest with PreserveBackupRestoreFiles.
        /// </summary>
        public bool unattachedContentDatabaseEnabled = false;



        public BrilaFen()
        {
          
        }

        /// <summary>
        /// Keeps the given content database in m_unattachedContentDatabase; export through it also
        /// needs unattachedContentDatabaseEnabled to be set.
        /// </summary>
        public BrilaFen(SPContentDatabase unattachedcontentdb)
        {
            //Added for MOSS2007 - Snapshot Lite Export - Export using unattached content database.
            m_unattachedContentDatabase = unattachedcontentdb;
        }

        /// <summary>
        /// Idempotent: only the first call creates the scanner, and every call returns true.
        /// </summary>
        public override bool Initialize()
        {
            string functionName = "Initialize";

            if (m_bInitialized)
                return true;

            m_scanner = new CVSPScanner();

            CVSPLogger.Debug(functionName, "BrilaFen Initialized Successfully");
            m_bInitialized = true;
            return true;

        }


        #region Browse

        /// <summary>
        /// Turns the path XML into a CVSPObject and starts a scanner walk from it, returning the
        /// walk's handle for GetNextForScan. Errors are stored through SetLastError,
        /// SetServerLastError and a message id, and the method returns false.
        /// </summary>
        public override bool Scan(string spPathXml, out object scanHandle)
        {
            scanHandle = null;

            try
            {

                CVSPObject spObject = CVSPObject.GetSPObjectFromXml(spPathXml);

                ClearLastError();
                // The level comes from the base class and is read on every call, because the same
                // scanner serves all scans and must be set again each time.
                CVSPBrowseLevel browseLevel = GetScanLevel();

                //When we are only asking for Top level, stop after that..
                if (
                    CVSPBrowseLevel.CVSPScanLevelTop == browseLevel &&
                    spObject.ObjType >= CVSPObjectType.CVSPScanLevelWeb)
                {
                    scanHandle = null;
                    return true;
                }





                m_scanner.SetScanLevel(browseLevel);

                // The scanner's own message and its server error are both copied so the caller
                // sees why the walk could not start.
                if (!m_scanner.Scan(spObject, out scanHandle))
                {
                    SetLastError(m_scanner.GetLastError());
                    SetServerLastError(m_scanner.GetLastScannerError());
                    return false;
                }

                return true;


            }
            catch (UnauthorizedAccessException ex)
            {

                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                    "Exception - {0}", ex.ToString());
                // Permission failures get a separate message and id from the generic exception
                // branch below, with the exception message as the argument.
                SetLastError("Current user has insufficient privileges.");
                Addarguments(ex.Message);
                SetMessageId(452985035);
                return false;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                    "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId(452985043);//452985043 - SP_EXPORT_ERROR

                return false;

            }

        }

        /// <summary>
        /// Returns the next scanned object as XML in the same format Scan accepts, or false when
        /// the handle is null, the scanner is exhausted, or a folder-level browse has finished its
        /// folders.
        /// </summary>
        public override bool GetNextForScan(object scanHandle, out string spPathStr)
        {
            spPathStr = "";
            try
            {
                ClearLastError();
                if (scanHandle == null)
                {
                    return false;
                }
                CVSPObject spObject;

                if (!m_scanner.GetNext(scanHandle, out spObject))
                {
                    return false;
                }

                // For a folder-level browse the scanner handle reports when all folders are done;
                // the object returned alongside that state is dropped and the walk ends, so
                // item-level objects after the folders are never returned.
                if (CVSPBrowseLevel.CVSPScanLevelFolder == GetScanLevel())
                {
                    // need to return at folderlevel instead of item level 
                    // scanhandle keeptrack if folders has been completed scanning

                    if (((CVSPScannerHandle)scanHandle).m_foldersComplete)
                    {
                        CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Stopped browsing at Folders");

                        scanHandle = null; // prevent subsequent calls to this function
                        return false;
                    }
 
                }
                // Serialized with the same format GetSPObjectFromXml reads, so the result can be
                // passed straight back to Scan, PreBackup or CheckIfObjectExists.
                spPathStr = spObject.SerialzeToXml();
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                    "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId(452985043);//452985043 - SP_EXPORT_EXCEPTION

                return false;
            }
        }

        /// <summary>
        /// Only a FileNotFoundException gives false. A failed scan sets the last error but still
        /// returns true, and any other exception also returns true, so callers learn only that the
        /// object is missing, not that the check failed.
        /// </summary>
        public override bool CheckIfObjectExists(string spPathXml)
        {

            try
            {

                ClearLastError();
                object scanHandle;
                CVSPBrowseLevel scanLevel = GetScanLevel();
                m_scanner.SetScanLevel(scanLevel);
                CVSPObject spObject = CVSPObject.GetSPObjectFromXml(spPathXml);

                // The handle from this probe is discarded; the scan is run only to see whether the
                // object can be reached.
                if (!m_scanner.Scan(spObject, out scanHandle))
                    SetLastError(m_scanner.GetLastError());


                return true;
            }
            catch (FileNotFoundException ex)
            {

                SetLastError(ex.Message);
                SetMessageId(452985043);//452985043 - SP_EXPORT_EXCEPTION
                Addarguments(ex.Message);

                return false;

            }
            catch
            {
                return true;
            }
        }



        #endregion


        #region Backup



        /// <summary>
        /// Exports one item, folder or web to a new staging folder and records where it went, so
        /// Backup and PostBackup can find it by the same SP path. Farm, web application and site
        /// collection objects return true without exporting anything.
        /// </summary>
        public override bool PreBackup(string spPathStrXml)
        {
            string functionName = MethodBase.GetCurrentMethod().Name;

            // Must be set before ExportObject runs; the flag is only ever turned on here, so it
            // stays on for later exports by this instance.
            if (unattachedContentDatabaseEnabled)
            {
                m_contentDeployment.m_bUnattachedContentdbenabled = true;
            }
            try
            {
                CVSPObject spObject = CVSPObject.GetSPObjectFromXml(spPathStrXml);
                CVSPObject spExportObjectMetadataObject = new CVSPObject();

                string exportLocation = "";
                string spObjectUrl = spObject.sContentPath.GetSPPath();

                ClearLastError();

                CVSPObjectType objectType = spObject.ObjType;
                switch (objectType)
                {
                    case CVSPObjectType.CVSPScanLevelFarm:
                    case CVSPObjectType.CVSPScanLevelWebApplication:
                    case CVSPObjectType.CVSPScanLevelSiteCollection:
                        return true;  //only work on Items, Folders, Webs
                }

                // Each call gets its own GUID folder under the network share, so concurrent
                // exports of different objects do not overwrite each other.
                string networkDir = GenerateStageLocation(GetNetworkShareDir());


                bool allVersions = GetAllVersions();
                m_contentDeployment.SetExportAllVersions(allVersions);


                // BackupMethod defaults to 1. The stored token is reduced to the part this method
                // needs before export, so only changes after that token are exported.
                int backupMethod = GetProperty("BackupMethod", 1);
                string currentToken = GetProperty("docChangeToken", "");
                string parsedToken = CVSPUtils.ExtractChangeToken(currentToken, backupMethod);

                CVSPLogger.Trace(MethodBase.GetCurrentMethod().Name, "Indexing token: {0}, Parsed change token is {1}", currentToken, parsedToken);
                m_contentDeployment.SetExportChangeToken(parsedToken);

                // For methods other than 1, the time carried in the token is kept per URL; Backup
                // turns this into m_bcheckForRefTime and GetNextForBackup skips objects modified
                // before it. The map uses Add, so a URL already present throws and the catch below
                // makes PreBackup return false.
                if (backupMethod != 1)
                {
                    DateTime parsedTimeFromToken;
                    if (ParseChangeTokenReferenceTime(parsedToken, out parsedTimeFromToken))
                    {
                        AddParsedTimeToMap(spObjectUrl, parsedTimeFromToken);
                        CVSPLogger.Trace(functionName, "Parsed referenced time from Change token is {0}", parsedTimeFromToken.ToString());

                    }
                }
                m_contentDeployment.m_PathforUnattachedContentDb = spObjectUrl;
                // On failure both the deployment's server error and its message are copied, and no
                // map entry is written, so Backup for this URL fails with "Export does not exist
                // in the map".
                if (!m_contentDeployment.ExportObject(spObject, networkDir, out exportLocation, out spExportObjectMetadataObject))
                {
                    SetServerLastError(m_contentDeployment.GetLastContentDeploymentError());
                    SetLastError(m_contentDeployment.GetLastError());
                    return false;
                }

                string newToken = m_contentDeployment.GetCurrentChangeToken();
                // The new token from this export is merged with the incoming one according to the
                // backup method, and it is the value later handed out through info.changeToken.
                string formattedToken = CVSPUtilsNamespace.CVSPUtils.FormatChangeToken(currentToken, newToken, backupMethod);

                CVSPLogger.Trace(functionName, "Storing new change token as {0}", formattedToken);

                string spObjectXml = spExportObjectMetadataObject.SerialzeToXml();
                // Arguments go in by position: the GUID staging folder lands in the map's
                // exportLocation slot and the location returned by ExportObject in its
                // serverRelativeUrl slot. Backup and PostBackup read them back in the same order.
                // Add throws if the URL is already mapped.
                AddExportToMap(spObjectUrl, networkDir, exportLocation, formattedToken, spObjectXml);
                string searchFilterName = spObject.sFullPath.Replace('/', '_');
                searchFilterName = searchFilterName.Replace(':', '_');
                if (!unattachedContentDatabaseEnabled)
                PreserveBackupRestoreFiles("", searchFilterName, networkDir, true);
                return true;
            }
            catch (ThreadAbortException tAbortEx)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                    "Thread Abort Exception - {0}", tAbortEx.ExceptionState);
                SetLastError(tAbortEx.Message);
                SetMessageId(452985043);//452985043 - SP_EXPORT_EXCEPTION
                Addarguments(tAbortEx.Message);

                // ResetAbort cancels the pending abort so the thread keeps running after this
                // handler, and the method reports the failure by returning false.
                Thread.ResetAbort();
                
               return false;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                    "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                SetMessageId(452985043);//452985043 - SP_EXPORT_EXCEPTION
                Addarguments(ex.Message);

                return false;
            }

        }


        /// <summary>
        /// Prepares enumeration of one exported object. It looks up the PreBackup entry, parses
        /// that export, and sets m_currentPath and m_currentPathExportMetadata for
        /// GetNextForBackup. Farm, web application and site collection objects return true at once.
        /// </summary>
        public override bool Backup(string spPathXml)
        {
            string functionName = MethodBase.GetCurrentMethod().Name;

            try
            {


                CVSPObject spObject = CVSPObject.GetSPObjectFromXml(spPathXml);
                string objectUrl = spObject.sContentPath.GetSPPath();

                ClearLastError();

                CVSPObjectType objectType = spObject.ObjType;

                switch (objectType)
                {
                    case CVSPObjectType.CVSPScanLevelFarm:
                    case CVSPObjectType.CVSPScanLevelWebApplication:
                    case CVSPObjectType.CVSPScanLevelSiteCollection:
                        return true;  //only work on items, folders or webs
                }

                string exportLocation, serverRelativeUrl, changeToken, spObjectXml;

                if (!GetExportFromMap(objectUrl, out exportLocation, out serverRelativeUrl, out changeToken, out spObjectXml))
                {

                    CVSPLogger.Error(functionName,
                        "There is no export for {0}", objectUrl);
                    SetLastError("Export does not exist in the map");
                    SetMessageId(452985043);//452985043 - SP_EXPORT_EXCEPTION
                    Addarguments("");
                    return false;
                }

                DateTime parsedTimeFromToken;
                // True only when PreBackup stored a reference time for this exact URL, that is,
                // for a non-1 backup method with a token that parsed.
                m_bcheckForRefTime = GetParsedTimeFromMap(objectUrl, out parsedTimeFromToken);
                //the parse export looks to export path to parse the export and compute full path

                bool bacllCollectionFlag = GetAclCollectionEnabled();
                m_exportParser.m_IsAclCollectionEnabled = bacllCollectionFlag;

                // The parser is passed the location returned by ExportObject and the GUID staging
                // folder, in the map's slot order. It keeps its state for the following
                // GetNextObject and GetFileList calls.
                if (!m_exportParser.ParseExport(serverRelativeUrl, exportLocation))
                {
                    CVSPLogger.Error(functionName,
                        "Unable to parse export for [{0}] at [{1}]", objectUrl, exportLocation);
                    SetLastError(m_exportParser.LastError);
                    SetServerLastError(m_exportParser.GetLastExportParserError());
                    return false;
                }
                CVSPUtilsNamespace.CVSPPath itemWeb = spObject.sContentPath;
                // The path is rebuilt from its parts so GetNextForBackup can swap in each object's
                // relative URL as the sub-path.
                m_currentPath = new CVSPPath(itemWeb.GetWebApp(), itemWeb.GetSiteCollection(),
                                         itemWeb.GetWeb(), itemWeb.GetSubPath(), false);

                // Kept to be attached to any web returned by GetNextForBackup, so restore can
                // recover where the web came from.
                m_currentPathExportMetadata = spObjectXml;


                return true;

            }
            catch (Exception ex)
            {
                CVSPLogger.Error(functionName,
                    "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                SetMessageId(452985043);//452985043 - SP_EXPORT_EXCEPTION
                Addarguments(ex.Message);
                return false;
            }



        }

        /// <summary>
        /// Ends one object's backup. It deletes the staging folder unless keep-files is set and
        /// always removes the map entry, so a repeated Backup for that URL fails until PreBackup
        /// runs again.
        /// </summary>
        public override bool PostBackup(string spPathXml)
        {
            string functionName = MethodBase.GetCurrentMethod().Name;

            try
            {


                CVSPObject spObject = CVSPObject.GetSPObjectFromXml(spPathXml);
                string objectUrl = spObject.sContentPath.GetSPPath();

                ClearLastError();

                CVSPObjectType objectType = spObject.ObjType;

                switch (objectType)
                {
                    case CVSPObjectType.CVSPScanLevelFarm:
                    case CVSPObjectType.CVSPScanLevelWebApplication:
                    case CVSPObjectType.CVSPScanLevelSiteCollection:
                        return true;  //only work on items, folders or webs
                }

                string exportLocation, fixedUrl, changeToken, spObjectXml;

                if (!GetExportFromMap(objectUrl, out exportLocation, out fixedUrl, out changeToken, out spObjectXml))
                {

                    CVSPLogger.Error(functionName,
                        "There is no export for {0}", objectUrl);
                    SetLastError("Export does not exist in the map");
                    SetMessageId(452985043);//452985043 - SP_EXPORT_EXCEPTION

                    Addarguments("");
                    return false;
                }

                if (!GetKeepFiles())
                {
                    // The map's exportLocation slot holds the GUID folder made by PreBackup, so
                    // the whole staging folder for this object is removed.
                    m_contentDeployment.Cleanup(exportLocation);
                    CVSPLogger.Debug(functionName,
                    "Deleted Export path [{0}]", exportLocation);
                }
                else
                {
                    CVSPLogger.Debug(functionName,
                    "Export path [{0}] - Not cleaned up", exportLocation);
                }

                RemoveExportFromMap(objectUrl);

                return true;

            }
            catch (Exception ex)
            {
                CVSPLogger.Error(functionName,
                    "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                SetMessageId(452985043);//452985043 - SP_EXPORT_EXCEPTION
                Addarguments(ex.Message);
                return false;
            }




        }

        /// <summary>
        /// Returns the next object of the export parsed in Backup as an SP path and info. It loops
        /// past objects older than the reference time and returns false once the parser runs out or
        /// an exception occurs.
        /// </summary>
        public override bool GetNextForBackup(out string spPathStr, out CVSPObjectInfo info)
        {

            string functionName = MethodBase.GetCurrentMethod().Name;

            while (true)
            {


                spPathStr = "";

                // A new info per pass keeps fields from a skipped object from leaking into the
                // next one.
                info = new CVSPObjectInfo();

                try
                {

                    ClearLastError();
                    info.isDeleted = false;



                    string spRelUrl;

                    //m_exportParser is initialized with the export file path in Backup()
                    if (!m_exportParser.GetNextObject(out spRelUrl, ref info))
                    {
                        return false;
                    }

                    // The current export root is copied and its sub-path replaced, so each object
                    // path is built relative to the object given to Backup.
                    CVSPPath spObjPath = new CVSPPath(m_currentPath.GetSPPath());

                    spObjPath.SetSubPath(spRelUrl);
                    spPathStr = spObjPath.GetSPPath();

                    if (spObjPath.IsWeb())
                    {
                        info.isWeb= true;
                        // Only web objects carry the export metadata saved by Backup; Close on
                        // restore reads it back as the ExportMetadata property.
                        info.spExportObjectMetadata = m_currentPathExportMetadata;
                    }
                    string exportLocation, serverRelativeUrl, changeToken, spObjectXml;

                    // A change token exists only for objects that have their own PreBackup entry;
                    // all others get an empty token.
                    if (!GetExportFromMap(spPathStr, out exportLocation, out serverRelativeUrl, out changeToken, out spObjectXml))
                        info.changeToken = "";
                    else
                        info.changeToken = changeToken;



                    // Skip rule, applied only when a reference time exists: an object that is not
                    // a site collection or web, has no own token and is not deleted is passed over
                    // when modified before the time of the Backup root. Example: time 10:00 and an
                    // item modified at 09:00 is skipped; one modified at 11:00 is returned.
                    if (m_bcheckForRefTime)
                    {
                        if ((info.type != CVSPObjectType.CVSPScanLevelSiteCollection) && (info.type != CVSPObjectType.CVSPScanLevelWeb))
                        {
                            if (string.IsNullOrEmpty(info.changeToken) && (!info.isDeleted))
                            {
                                DateTime ParentParsedTime;
                                // The lookup uses the Backup root's path, not the object's,
                                // because child objects have no entry of their own.
                                if (GetParsedTimeFromMap(m_currentPath.GetSPPath(), out ParentParsedTime))
                                {
                                    if (info.modified < ParentParsedTime)
                                    {
                                        CVSPLogger.Debug(functionName,
                                       "Skipping Object {0}", spPathStr);
                                        continue;
                                    }
                                }
                            }
                        }
                    }


                    return true;


                }
                catch (Exception ex)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                        "Exception - {0}", ex.ToString());
                    SetLastError(ex.Message);
                    SetMessageId(452985043);//452985043 - SP_EXPORT_EXCEPTION
                    Addarguments(ex.Message);
                    return false;
                }
            }

        }
        #endregion

        #region Restore

        /// <summary>
        /// Reads the restore option once per instance, matching the enum name without regard to
        /// case; a name that is not in the enum makes Enum.Parse throw, and this method does not
        /// catch it.
        /// </summary>
        public override bool PreRestore(string spSrcPathStr)
        {
            //"Get Restore Option"
            if (!m_isRestoreOptionSet)
            {
                m_isRestoreOptionSet = true;
                m_restoreOption = (CVSPRestoreOptionType)Enum.Parse(typeof(CVSPRestoreOptionType), GetRestoreOption(), true);
            }
            return true;
        }


        /// <summary>
        /// Does nothing: restore data comes in through OpenForRestore, Write and Close and is
        /// imported in PostRestore.
        /// </summary>
        public override bool Restore(string spPath)
        {
            return true;
        }

        /// <summary>
        /// Imports everything staged by OpenForRestore/Write/Close. Each web in m_importSiteMap is
        /// merged, imported, verified and logged; afterwards recycled objects are restored from the
        /// recycle bin and skipped objects are reported. Returns false only when an exception
        /// escapes the import loop; failures inside single webs are reported through SetLastError.
        /// </summary>
        public override bool PostRestore(string spDestPathStr)
        {
            string functionName = MethodBase.GetCurrentMethod().Name;

            string sSkipItemsDetails = "";
            bool bOutOfPlaceRestore = false;
            bool isRootWeb = false;
            // Any registry value above zero turns on recycle-bin cleanup in RemoveAttachments;
            // int.Parse throws on non-numeric text, before the error state is cleared.
            int isRecycleBinCleanup = int.Parse(CVSPUtilsNamespace.CVSPUtils.GetSPAgentRegistryValue("MSSharepointDocAgent", "dCleanupRecycleBin", "0"));
            ClearLastError();
            string detinationSiteUrl = "";
            string detinationSiteRelativeUrl = "";
            string detinationSubPath = "";
            int countItems = 0; int countImportedObjects = 0; int countFailedObjects = 0;
            bool bImportException = false;

            //if this is old data format handle the restore and return 
            if (m_isOldDataFormat)
            {
                return OpenForOldDataFormatRestore(spDestPathStr,m_restoreOption.ToString());
            }

            // A non-empty destination XML means out-of-place restore; its web URL is used, or the
            // site collection URL when the web URL is empty, and the sub-path is switched to
            // forward slashes.
            if (spDestPathStr.Length > 0)
            {
                CVSPLogger.Debug(functionName,
                    "Restoring out-of-place to [{0}]", spDestPathStr);
                bOutOfPlaceRestore = true;

                CVSPObject spObject = CVSPObject.GetSPObjectFromXml(spDestPathStr);
                detinationSiteUrl = spObject.sWebUrl;
                if (String.IsNullOrEmpty(detinationSiteUrl))
                {
                    detinationSiteUrl = spObject.sSiteCollectionUrl;
                }
                detinationSubPath = spObject.sContentPath.GetSubPath().Replace('\\', '/');

                CVSPLogger.Debug(functionName,
                    "Destination WebUrl {0}", detinationSiteUrl);

                SPWeb webDestination = null;
                try
                {
                    // The destination web is opened only to learn whether it is a root web and its
                    // server-relative URL. A failure here is logged and flagged, but the restore
                    // goes on with an empty relative URL.
                    if (detinationSiteUrl.Length > 0)
                    {
                        webDestination = new SPSite(detinationSiteUrl).OpenWeb();

                        isRootWeb = webDestination.IsRootWeb;
                        detinationSiteRelativeUrl = webDestination.ServerRelativeUrl;
                    }
                }
                catch (Exception ex)
                {
                    CVSPLogger.Debug(functionName,
                           "Site {0} open threw exception {1}", detinationSiteUrl, ex.ToString());
                    SetLastError(ex.Message);
                    SetMessageId(452985045);
                    Addarguments(ex.Message);
                }
                finally
                {
                    if (webDestination != null)
                        webDestination.Dispose();
                }
            }
            else
            {
                CVSPLogger.Debug(functionName, "Restoring in-place");
            }

            try
            {
                // Stays true for all options except Rollback, where VerifyRestoreOption sets it
                // false before ImportSite gets it.
                bool overwriteForOutofPlace = true;
                // This fills the skip and merge lists that are passed to each merger below, so it
                // must run before the loop.
                if (!VerifyRestoreOption(bOutOfPlaceRestore, detinationSiteUrl,
                                            detinationSubPath, ref overwriteForOutofPlace))
                {
                    CVSPLogger.Error(functionName,
                                       "Failed to verify restore option");
                    return false;
                }
                // Progress counters: the total is the number of staged webs, and one is added to
                // the count as each web is processed.
                m_totalobjectstoberestored = m_importSiteMap.Keys.Count();

                foreach (string spSiteUrl in m_importSiteMap.Keys)
                {
                m_objectsrestored++;
                string importLocation = m_importSiteMap[spSiteUrl].GetImportLocation();
                CVSPLogger.Debug(functionName,
                        "Processing {0}", spSiteUrl);

                CVSPImportMerger importMerger = new CVSPImportMerger();

                if (bOutOfPlaceRestore)
                {
                    // With a destination sub-path, objects whose folders lie above the selection
                    // can be dropped from the import.
                    bool bSkipParentFolders = detinationSubPath.Length > 0 ? true : false;
                    UpdateMergeProperties(importMerger, spSiteUrl, bSkipParentFolders);
                }

                if (this.m_skipObjetsForRestore.Count > 0)
                    importMerger.SetSkipObjects(this.m_skipObjetsForRestore);

                if (this.m_mergeObjectsForRestore.Count > 0)
                    importMerger.SetMergeItems(this.m_mergeObjectsForRestore);

                // The merger combines the staged export with the skip and merge lists; if it fails
                // the web is not imported and its error is passed to SetServerLastError.
                if (importMerger.MergeImport(spSiteUrl, importLocation, detinationSiteRelativeUrl, detinationSubPath, bOutOfPlaceRestore, isRootWeb))
                {
                    string siteToImport = spSiteUrl;
                    // Must run before notifications: VerifyImport and the skipped-object loop put
                    // m_currentWebAppPath in front of relative object paths.
                    UpdateCurrentWebApp(siteToImport);
                    // Out-of-place imports go to the destination web; in-place imports go to the
                    // web's recorded source full path, or the key itself when none is recorded.
                    if (bOutOfPlaceRestore)
                        siteToImport = detinationSiteUrl;
                    else
                        siteToImport = GetSrcWebUrl(siteToImport);

                    // A web with nothing merged is logged and not imported.
                    if (importMerger.GetMergedObjects().Count > 0)
                    {
                        if (importMerger.m_attachmentFiles.Count > 0 || isRecycleBinCleanup > 0)
                            RemoveAttachments(siteToImport, importMerger.m_attachmentFiles, importMerger.GetMergedObjects());

                        // Totals add up across webs. Example: two webs with 3 and 4 merged objects
                        // give countItems 7.
                        if (m_contentDeployment.ImportSite(siteToImport, importLocation, bOutOfPlaceRestore, overwriteForOutofPlace))
                        {
                            countItems = countItems + importMerger.GetMergedObjects().Count;
                            countImportedObjects = countImportedObjects + m_contentDeployment.GetImportedObjects().Count;
                            countFailedObjects = countFailedObjects + m_contentDeployment.GetFailedObjects().Count;

                            // Reports success or failure for each merged object; its return value
                            // is not used here.
                            VerifyImport(importMerger.GetMergedObjects(), m_contentDeployment.GetImportedObjects());

                            // Permissions are applied only when the import produced
                            // Manifest_Lists.xml; UpdateListUniquePermissions then reads
                            // ListUniquePermissions.xml from the same folder.
                            string uniquePermissionfilePath = System.IO.Path.Combine(importLocation, "Manifest_Lists.xml");
                            if (System.IO.File.Exists(uniquePermissionfilePath))
                            {
                                UpdateListUniquePermissions(siteToImport, importLocation);
                            }
                        }
                        else
                        {
                            CVSPLogger.Error(functionName,
                                      "Error Importing site {0} from {1}", spSiteUrl, importLocation);
                            // Error text from each failed web is joined and becomes the last error
                            // after the loop.
                            sSkipItemsDetails += m_contentDeployment.GetLastError();
                            SetServerLastError(m_contentDeployment.GetLastContentDeploymentError());
                        }
                    }
                    else
                    {
                        CVSPLogger.Error(functionName,
                                     "Skipping import for {0}", spSiteUrl);
                    }
                }
                else
                {
                    CVSPLogger.Error(functionName,
                                         "Error Merging Import of {0}", spSiteUrl);
                    SetServerLastError(importMerger.GetLastExportError());
                }
                // Logs are saved for every web, whether or not it imported; isBackup is false
                // here, so Manifest.xml is not copied.
                string searchFilterName = spSiteUrl.Replace('/', '_');
                searchFilterName = searchFilterName.Replace(':', '_');

                PreserveBackupRestoreFiles("", searchFilterName, importLocation);

                }

            }
            catch (Exception ex)
            {
                CVSPLogger.Error(functionName,
                         "Error during import - {0}", ex.Message);
                sSkipItemsDetails += ex.Message;
                SetMessageId(452985045);//452985045 - SP_IMPORT_EXCEPTION
                Addarguments(ex.Message);
                bImportException = true;
            }

            // code for handling failed import restoration
            if (m_restoreFailedImportObj.Count > 0)
                RestoreFromRecycleBin();



            // Skipped objects count toward the total and each is reported with the current web
            // application path in front.
            if (this.m_skipObjetsForRestore.Count > 0)
            {
                countItems = countItems + this.m_skipObjetsForRestore.Count;
                CVSPLogger.Debug(functionName,
                        "Total skipped objs {0}", this.m_skipObjetsForRestore.Count);

                foreach (string item in this.m_skipObjetsForRestore)
                {
                    string spSrcObjUrl = m_currentWebAppPath + item;
                    OnRestoreObjectSkipped(spSrcObjUrl);
                }
            }


            // A partial failure sets the last error but still returns true if no exception escaped
            // the loop.
            if (sSkipItemsDetails.Length > 0)
                SetLastError(sSkipItemsDetails);

            CVSPLogger.Debug(functionName,
                                     "Total imported objs {0}", countImportedObjects);

            CVSPLogger.Debug(functionName,
                                     "Total failed objs {0}", countFailedObjects);

            CVSPLogger.Debug(functionName,
                                     "Total objects {0}", countItems);

            return !bImportException;
        }


        /// <summary>
        /// Opens one backed-up object for Read. Any object still open is closed first; the parser
        /// supplies the files for the sub-path and the reader opens them as streams. m_mode is set
        /// to BACKUP so Close closes the reader.
        /// </summary>
        public override bool OpenForBackup(string spPathStr)
        {
            if (m_currentItemPath != null)
            {
                CVSPLogger.error("Attempting to open {0} when {1} is still open",
                    spPathStr, m_currentItemPath.GetSPPath());
                Close();
            }

            CVSPLogger.debugLow("Opening {0}", spPathStr);

            CVSPUtilsNamespace.CVSPPath cvspPath = new CVSPUtilsNamespace.CVSPPath(spPathStr);


            String[] fileList;
            // Relies on Backup having parsed the export that contains this object.
            if (!m_exportParser.GetFileList(cvspPath.GetSubPath(), out fileList))
            {
                SetServerLastError(m_exportParser.GetLastExportParserError());
                return false;
            }

            //m_exportReader.Open opens the files for read stream reader
            if (!m_exportReader.Open(fileList))
            {
                SetServerLastError(m_exportReader.GetLastExportReaderError());
                return false;
            }

            m_currentItemPath = cvspPath;
            m_mode = BrilaFenMode.BACKUP;

            return true;
        }

       

        /// <summary>
        /// Opens one object for Write, closing any object still open. Paths without a web are
        /// rejected.
        /// </summary>
        public override bool OpenForRestore(string spPathStr)
        {
            string functionName = MethodBase.GetCurrentMethod().Name;

            try
            {
            if (m_currentItemPath != null)
            {

                CVSPLogger.error("Attempting to open {0} when {1} is still open",
                    spPathStr, m_currentItemPath.GetSPPath());
                Close();
            }

            CVSPLogger.debugLow("Opening {0}", spPathStr);

            CVSPUtilsNamespace.CVSPPath cvspPath = CVSPUtils.SPFormatPath(spPathStr);
            if (cvspPath.GetWeb().Length == 0)
            {
                CVSPLogger.Error(functionName, "No web for {0}", spPathStr);
                SetMessageId(452985045);//452985045 - SP_IMPORT_EXCEPTION
                Addarguments(String.Format("No web for {0}", spPathStr));
                return false;

            }

            // One import writer per web: the first object of a web makes a new GUID staging folder
            // and registers it, and later objects of that web write into the same folder, which
            // PostRestore imports as one unit.
            CVSPImportWriter importWriter = GetImportWriterFromMap(cvspPath);
            if (importWriter == null)
            {
                string importLocation = GenerateStageLocation(GetNetworkShareDir());

                importWriter = new CVSPImportWriter(importLocation);
                importWriter.SetImportLocation(importLocation);
                AddImportWriterToMap(cvspPath, importWriter);

            }

            // The writer is positioned on the object's sub-path; a failure returns false without
            // setting an error message here.
            if (!importWriter.Open(cvspPath.GetSubPath()))
                return false;

            m_currentItemPath = cvspPath;
            m_mode = BrilaFenMode.RESTORE;
            m_importWriter = importWriter;

            return true;
            }

            catch (Exception ex)
            {
                CVSPLogger.Error(functionName,
                "Exception opening for restore - {0}", ex.ToString());
                SetLastError(ex.Message);
                SetMessageId(452985045);//452985045
                Addarguments(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Fills a new 131072-byte (128 KiB) buffer each call from the export reader; bufferSize
        /// tells how much of it holds data, and false ends the stream or reports an error.
        /// </summary>
        public override bool Read(out int bufferType, out string bufferName, out int bufferSize, out byte[] buffer)
        {

            bufferType = 0;
            bufferName = "";
            bufferSize = 0;
            buffer = null;
            string functionName = MethodBase.GetCurrentMethod().Name;

            try
            {
                buffer = new byte[131072];
                if (!m_exportReader.Read(
                                            out bufferType,
                                            out bufferName,
                                            out bufferSize,
                                            ref buffer))
                    return false;

                return true;
            }
            catch (Exception ex) 
            {
               CVSPLogger.Error(functionName, "Exception reading - {0}", ex.ToString());
               SetLastError(ex.Message);
               SetMessageId(452985043); //452985043 -  SP_EXPORT_EXCEPTION
               Addarguments(ex.Message);
               return false;
            }
           

           
   
        }

        /// <summary>
        /// Caches the IsOldDataFormat property, defaulting to false. The set flag makes Write read
        /// it only once per instance.
        /// </summary>
        public void IsOldDataFormat()
        {
          
            m_isOldDataFormatFlagSet = true;
            m_isOldDataFormat = GetProperty("IsOldDataFormat",false);
           
        }

        /// <summary>
        /// Passes one buffer to the import writer opened by OpenForRestore. The data format is
        /// fixed by the first Write: old-format data goes in as size and bytes only, the newer
        /// format also carries buffer type and name.
        /// </summary>
        public override bool Write(int bufferType, string bufferName, int bufferSize, byte[] buffer)
        {
            string functionName = MethodBase.GetCurrentMethod().Name;

            try
            {
                if (!m_isOldDataFormatFlagSet)
                {
                    IsOldDataFormat();
                }
                if (m_isOldDataFormat)
                {
                    if (!m_importWriter.Write(bufferSize, buffer))
                    {
                        SetServerLastError(m_importWriter.GetLastImportWriterError());
                        return false;
                    }
                }
                else
                {
                    if (!m_importWriter.Write((CVSPBufferType)bufferType, bufferName, bufferSize, buffer))
                    {
                        SetServerLastError(m_importWriter.GetLastImportWriterError());
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex) 
            {
                CVSPLogger.Error(functionName,"Exception writing - {0}", ex.ToString());
                SetLastError(ex.Message);
               SetMessageId(452985045);//452985045 - SP_IMPORT_EXCEPTION
               Addarguments(ex.Message);
                return false;
            }
         }

        
        /// <summary>
        /// In BACKUP mode closes the export reader. In RESTORE mode records where the object was
        /// staged and which server-relative URL it maps to, then closes the writer. Webs must be
        /// closed before their children, because children read their web's recorded metadata.
        /// </summary>
        public override bool Close()
        {
            switch (m_mode)
            {
                case BrilaFenMode.BACKUP:
                    m_exportReader.Close();
                    break;
                case BrilaFenMode.RESTORE:
                     
                      CVSPObjectType itemObjectType = CVSPObjectType.CVSPScanLevelNone;
                      String sExportFilePath = "";
                      String spObjUrl = "";
                      try
                      {
                          // ObjectType defaults to None; a failed read is only logged and the
                          // object is still recorded with None.
                          itemObjectType = (CVSPObjectType)GetProperty("ObjectType", (int)CVSPObjectType.CVSPScanLevelNone);

                      }
                      catch (Exception e)
                      {
                          CVSPLogger.Error("Close", "Exception {0}", e.Message);
                          /*
                          * For old export formats where the object type was not exported.
                          */
                      }

                      // A web takes its export metadata from the ExportMetadata property. If that
                      // is missing or cannot be parsed, the relative URL is rebuilt from the path
                      // and the full path is set to the web itself.
                      if (m_currentItemPath.IsWeb())
                      {
                          string spExportXml = GetProperty("ExportMetadata", "");
                          CVSPObject spExportXmlObject = new CVSPObject();


                          bool bsuccess = false;
                          if (!String.IsNullOrEmpty(spExportXml))
                          {
                              CVSPLogger.debug("Reading export metadata {0}", spExportXml);
                              try
                              {
                                  spExportXmlObject = CVSPObject.GetSPObjectFromXml(spExportXml);
                                  bsuccess = true;
                              }
                              catch (Exception e)
                              {
                                  CVSPLogger.debugLow("Exception reading export metadata - {0}", e.Message);

                              }
                          }

                          if (bsuccess == false)
                          {
                              
                              spObjUrl = "";
                              GetSPObjectRelUrl(m_currentItemPath, out spObjUrl);
                              spExportXmlObject.sRelativePath = spObjUrl;
                              spExportXmlObject.sFullPath = m_currentItemPath.GetWeb();



                          }
                          // A web's export path is its full path plus a trailing backslash. Only
                          // the first close of each web is stored, and that record is used by
                          // every later child.
                          sExportFilePath = spExportXmlObject.sFullPath + "\\";
                          spObjUrl = spExportXmlObject.sRelativePath;
                          if (!m_ExportWebInfoForRestore.ContainsKey(m_currentItemPath.GetWeb()))
                              m_ExportWebInfoForRestore.Add(m_currentItemPath.GetWeb(), spExportXmlObject);
                      }
                      else
                      {
                          // A child's paths come from its web's record. Example: record sFullPath
                          // "X" and sRelativePath "/sites/a/", sub-path "Docs\f.txt" gives export
                          // path "X\Docs/f.txt" and URL "/sites/a/Docs/f.txt". The indexer throws
                          // KeyNotFoundException when the web was never closed.
                          string spRelUrl = m_currentItemPath.GetSubPath().Replace("\\", "/");
                          CVSPObject spExportXmlObject = m_ExportWebInfoForRestore[(m_currentItemPath.GetWeb())];
                          sExportFilePath = spExportXmlObject.sFullPath + "\\" + spRelUrl;
                          spObjUrl = spExportXmlObject.sRelativePath.TrimEnd(new char[] { '/' }) +
                                     "/" + spRelUrl.Trim(new char[] { '/' });

                      }



                      // The first object closed for an export path wins, and later duplicates are
                      // ignored in both maps.
                      if (!this.m_restoreObjects.ContainsKey(sExportFilePath))
                          this.m_restoreObjects.Add(sExportFilePath, spObjUrl);

                       //ADDING TO MAP
                      if (!this.m_FileObjectTypeMap.ContainsKey(sExportFilePath))
                      {
                          this.m_FileObjectTypeMap.Add(sExportFilePath, itemObjectType);
                          CVSPLogger.debugLow("Adding to Map {0} {1}", itemObjectType.ToString(), sExportFilePath);
                      }
                      m_importWriter.Close();
                  break;
            }

            //For old export formats maintain data location and path to open. This is specially for
            //mst file.
            if (m_isOldDataFormat)
            {
                // For old-format data each close adds the writer's staged location to the list for
                // this SP path, so a path closed several times collects several entries for
                // OpenForOldDataFormatRestore.
                string exportLocation = m_importWriter.GetCurrentItemStagedLocation();
                string spObjUrl = m_currentItemPath.GetSPPath();


                if (m_importItemMap.ContainsKey(spObjUrl))
                {
                    List<string> itemList = m_importItemMap[spObjUrl];
                    itemList.Add(exportLocation);
                }
                else
                {
                    List<string> itemList = new List<string>();
                    itemList.Add(exportLocation);
                    m_importItemMap.Add(spObjUrl, itemList);

                }
            }

            // Clearing the path lets the next Open run without the forced Close; m_mode is left as
            // it is.
            m_currentItemPath = null;
            return true;
        }

        /// <summary>
        /// Deletes staging data when the agent is not set to keep it. Export folders still in the
        /// map are removed unless keep-files is set, then ".cvf" files in the share are cleaned.
        /// Content-deployment snapshots are deleted in every case, and the method always returns
        /// true.
        /// </summary>
        public override bool CleanUp()
        {
            string dirName = GetNetworkShareDir();
            string functionName = MethodBase.GetCurrentMethod().Name;
            if (!(CVSPUtilsNamespace.CVSPUtils.GetKeepStagedFiles()))
            {
                try
                {
                    string exportLocation;


                    // The lock keeps the map unchanged while enumerating it, because PreBackup and
                    // PostBackup change it under the same lock.
                    lock (m_exportedSiteMapLock)
                    {

                        foreach (string spSiteUrl in m_exportedSiteMap.Keys)
                        {
                            RALNEREXExportedSiteInfo exportInfo;
                            if (m_exportedSiteMap.TryGetValue(spSiteUrl, out exportInfo))
                            {

                                exportLocation = exportInfo.exportLocation;


                                if (!GetKeepFiles())
                                    m_contentDeployment.Cleanup(exportLocation);
                                else
                                {
                                    CVSPLogger.Debug(functionName,
                                    "Export path [{0}] - Not cleaned up", exportLocation);
                                }



                                CVSPLogger.Debug(functionName,
                                "Deleted Export path [{0}]", exportLocation);
                                CVSPLogger.Debug("Export Location ", exportLocation);

                            }
                        }
                    }

                    CVSPLogger.debug("Directory Name ", dirName);

                }
                catch (Exception ex)
                {
                    CVSPLogger.Error(functionName,
                        "Caught excpetion {0}", ex.ToString());
                }

                CVSPUtils.CleanStagedFolder(dirName, ".cvf");
            }

            //Clean the snapshots created for DB export.
            m_contentDeployment.DeleteSnapshots();
            return true;
        }

        /// <summary>
        /// Gives a new staging folder name under the parent. Example "D:\stage" becomes
        /// "D:\stage\&lt;guid&gt;". If the parent cannot be created, the parent with a trailing
        /// backslash is returned instead.
        /// </summary>
        private string GenerateStageLocation(string parentFileLocation)
        {
            string networkDir = parentFileLocation;
            networkDir = networkDir + "\\";
            if (CVSPUtilsNamespace.CVSPUtils.CreatePath(networkDir, false))
            {
                string guidString = System.Guid.NewGuid().ToString();
                guidString = guidString.Replace('/', '_');
                guidString = guidString.Replace(':', '_');
                networkDir += guidString;
            }
            return (networkDir);
        }

        /// <summary>
        /// Builds "&lt;import location&gt;\CV_Item_Temp\&lt;itemId&gt;" inside the web's restore
        /// staging folder. A web with no import writer returns "", and if CV_Item_Temp cannot be
        /// created the id is not appended.
        /// </summary>
        private string GenerateStageLocation(string spWebUrl, string itemId)
        {
            string exportLocation = "";

            try
            {
                exportLocation = m_importSiteMap[spWebUrl].GetImportLocation();
            }
            catch
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().ToString(), "Could not find staging folder {0}");
            }

            if (exportLocation.Length > 0)
            {
                exportLocation += "\\" + CV_ITEM_TEMP;
                if (CVSPUtilsNamespace.CVSPUtils.CreatePath(exportLocation, false))
                {
                    exportLocation += string.Format("\\{0}", itemId);
                }
            }

            return exportLocation;
        }
        
        private string GetShortcutPath(CVSPUtilsNamespace.CVSPPath path)
        {
            string cvspShortcutDir = path.GetWeb();
            if (cvspShortcutDir == @"/")
                cvspShortcutDir = System.Guid.NewGuid().ToString();


            cvspShortcutDir = cvspShortcutDir.Replace('/', '_');
            cvspShortcutDir = cvspShortcutDir.Replace(':', '_');
            cvspShortcutDir = GetNetworkShareDir() + "\\" + cvspShortcutDir;

            return cvspShortcutDir;

        }



        #region Export Map

        /// <summary>
        /// Add throws on a URL already present; PreBackup catches that and returns false.
        /// </summary>
        private void AddParsedTimeToMap(String url, DateTime dt)
        {

            lock (m_ParsedTimeMapLock)
                m_ChangeTokenReferenceTime.Add(url, dt);

        }

        /// <summary>
        /// TryGetValue writes the out value in both cases, so on a miss dt ends as
        /// DateTime.MinValue, not the 1970 date set first; only the return value is meant to be
        /// tested.
        /// </summary>
        private bool GetParsedTimeFromMap(String url, out DateTime dt)
        {
            bool bSuccess = false;
            dt = new DateTime(1970, 1, 1);
            lock (m_ParsedTimeMapLock)
            {
                if (m_ChangeTokenReferenceTime.TryGetValue(url, out dt))
                {
                    bSuccess = true;
                }
            }

            return bSuccess;
        }


        /// <summary>
        /// Copies the four stored strings for a URL under the lock; on a miss all four are empty
        /// and false is returned. Callers depend on the slot order used by AddExportToMap.
        /// </summary>
        private bool GetExportFromMap(
                                string url,
                                out string exportLocation,
                                out string serverRelativeUrl,
                                out string currentChangeToken,
                                out string spObjectXml)
        {
            exportLocation = "";
            serverRelativeUrl = "";
            currentChangeToken = "";
            spObjectXml = "";
            RALNEREXExportedSiteInfo exportInfo;
            bool bSuccess = false;

            lock (m_exportedSiteMapLock)
            {

                if (m_exportedSiteMap.TryGetValue(url, out exportInfo))
                {

                    exportLocation = exportInfo.exportLocation;
                    serverRelativeUrl = exportInfo.serverRelativeUrl;
                    currentChangeToken = exportInfo.changeToken;
                    spObjectXml = exportInfo.exportObjectMetadata;
                    bSuccess = true;
                }


            }
            return bSuccess;

        }

        /// <summary>
        /// Add throws ArgumentException on a URL already present, so each URL can be exported only
        /// once until PostBackup removes it.
        /// </summary>
        private void AddExportToMap(
                                    string url,
                                     string exportLocation,
                                     string serverRelativeUrl,
                                     string currentChangeToken,
                                     string spObjectXml)
        {
            RALNEREXExportedSiteInfo exportInfo = new RALNEREXExportedSiteInfo();
            exportInfo.exportLocation = exportLocation;
            exportInfo.serverRelativeUrl = serverRelativeUrl;
            exportInfo.changeToken = currentChangeToken;
            exportInfo.exportObjectMetadata = spObjectXml;

            lock (m_exportedSiteMapLock)
            {


                m_exportedSiteMap.Add(url, exportInfo);


            }

        }


        /// <summary>
        /// Removing a URL that is not mapped does nothing.
        /// </summary>
        private void RemoveExportFromMap(string url)
        {
            lock (m_exportedSiteMapLock)
            {


                m_exportedSiteMap.Remove(url);


            }

        }

        /// <summary>
        /// Returns null when the web has no writer yet, which tells OpenForRestore to make one.
        /// </summary>
        private CVSPImportWriter GetImportWriterFromMap(CVSPUtilsNamespace.CVSPPath spPath)
        {
            CVSPImportWriter importExportObj = null;
            string spWebUrl = spPath.GetWeb();

            lock (m_importSiteMapLock)
            {

                // List needs to be resolved
                m_importSiteMap.TryGetValue(spWebUrl, out importExportObj);


            }

            return importExportObj;
        }

        /// <summary>
        /// Keyed by web URL; Add throws if a writer for that web already exists. OpenForRestore
        /// checks and adds under separate lock acquisitions.
        /// </summary>
        public void AddImportWriterToMap(CVSPUtilsNamespace.CVSPPath spPath, CVSPImportWriter importWriter)
        {
            string spWebUrl = spPath.GetWeb();

            lock (m_importSiteMapLock)
            {
                // List needs to be resolved


                m_importSiteMap.Add(spWebUrl, importWriter);


            }

            return;
        }

        #endregion

        /// <summary>
        /// Predicate for RemoveAll in VerifyImport: returns true and reports a failure when the
        /// merged path ends with, and is longer than, a failed-object key, compared
        /// case-insensitively. Example: "/sites/a/Docs/f.txt" against key "Docs/f.txt" matches. An
        /// exception reports an error and keeps the entry.
        /// </summary>
        private bool RestoreFailureObject(string s)
        {

            try
            {
                var failedObjects = m_contentDeployment.GetFailedObjects();

                foreach (string spObjectUrl in failedObjects.Keys)
                {
                    int length = spObjectUrl.Length;
                    if (s.Length > length)
                    {
                        string tmp = s.Substring(s.Length - length).ToLower();

                        if (tmp == spObjectUrl.ToLower())
                        {
                            string spSrcObjUrl = m_currentWebAppPath + s;
                            OnRestoreObjectFailed(spSrcObjUrl, failedObjects[spObjectUrl]);
                            return true;

                        }
                    }


                }
            }
            catch (Exception e)
            {
                CVSPLogger.debug("Exception while removing failed merged objects {0}", e.ToString());

                SetLastError(e.Message);
                //452985045
                SetMessageId(452985045);
                Addarguments(e.Message);

            }

            return false;
        }

        /// <summary>
        /// Sorts merged objects into failed, succeeded and unreferenced. Failures are removed and
        /// reported first, then each object the import reports as imported is reported as
        /// succeeded. Returns false if any object remains unreferenced.
        /// </summary>
        public bool VerifyImport(HashSet<string> hMergedObjs, HashSet<string> hImportedObjs)
        {
            try
            {
                var MergedObjs = hMergedObjs.ToList();

                var removedMergedObjects = MergedObjs.RemoveAll(RestoreFailureObject);

                CVSPLogger.debugLow("Removed faild objects count {0}", removedMergedObjects.ToString());

                // The loop runs over a copy, because removing from the list being enumerated would
                // throw.
                var MergedObjs1 = MergedObjs.ToList();
                foreach (string mergedObj in MergedObjs1)
                {
                    if (hImportedObjs.Contains(mergedObj))
                    {
                        MergedObjs.Remove(mergedObj);
                        string spSrcObjUrl = m_currentWebAppPath + mergedObj;
                        OnRestoreObjectSucceeded(spSrcObjUrl);

                    }
                    else
                    {
                        //Lists/Announcements/users/1073741823_.000
                        if (mergedObj.Contains("/users/1073741823_.000"))
                            MergedObjs.Remove(mergedObj);
                    }
                }

                foreach (string s in MergedObjs)
                {
                    CVSPLogger.debug("Object {0} is not referenced by the import", s);
                }
                if (MergedObjs.Count > 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.debug("Exception while verifying import - {0}", ex.ToString());

                SetMessageId(452985045);//452985045 - SP_IMPORT_EXCEPTION
                Addarguments(ex.Message);
                return false;
            }


        }

        /// <summary>
        /// Fills the skip and merge lists for the chosen option before PostRestore merges.
        /// SkipExisting and Merge check destinations directly; Replace and Rollback skip unselected
        /// objects only for in-place restores, and Rollback also turns off overwrite. Other options
        /// change nothing, and an exception returns false.
        /// </summary>
        private bool VerifyRestoreOption(bool outOfPlace, string spDestWebPath, string spDestSubPath,
                                             ref bool overwrite)
        {
            string functionName = "VerifyRestoreOption";

            try
            {
                switch (m_restoreOption)
                {
                    case CVSPRestoreOptionType.SkipExisting:
                        {
                            UpdateSkipObjectsForRestore(outOfPlace, spDestWebPath, spDestSubPath);
                        }
                        break;
                    case CVSPRestoreOptionType.Merge:
                        {
                            UpdateMergedObjectsForRestore(outOfPlace, spDestWebPath, spDestSubPath);
                        }
                        break;
                    case CVSPRestoreOptionType.Replace:
                        {
                            if (!outOfPlace)
                            {
                                ArrayList restoreSelectedItems = GetPropertyList("RestoreSelectedItems");
                                UpdateSkipObjectsForOverWriteRestore(restoreSelectedItems);
                            }
                        }
                        break;
                    case CVSPRestoreOptionType.Rollback:
                        {
                            overwrite = false;
                            if (!outOfPlace)
                            {
                                ArrayList restoreSelectedItems = GetPropertyList("RestoreSelectedItems");
                                UpdateSkipObjectsForOverWriteRestore(restoreSelectedItems);
                            }
                        }break;
                }

            }
            catch (Exception e)
            {
                CVSPLogger.Error(functionName, "Exception - {0}", e.ToString());

                SetLastError(e.Message);
                SetMessageId(452985045);//452985045 - SP_IMPORT_EXCEPTION
                Addarguments(e.Message);
                return false;
            }
            return true;
        }


        /// <summary>
        /// For Merge, first skips unselected objects, then checks each selected object's
        /// destination in Merge mode, which exports and recycles or marks it for merging.
        /// Out-of-place destinations use only the last source segment. An exception ends the whole
        /// loop and is logged as a warning.
        /// </summary>
        private void UpdateMergedObjectsForRestore(bool bOutOfPlaceRestore, string spDstWebPath, string spDstSubPath)
        {
            string functionName = "UpdateMergedObjectsForRestore";
            SPWeb spWeb = null;

            ArrayList restoreSelectedItems = GetPropertyList("RestoreSelectedItems");
            try
            {
                UpdateSkipObjectsForOverWriteRestore(restoreSelectedItems);

                for (int index = 0; index < restoreSelectedItems.Count; index++)
                {
                    string spSrcObjectUrl = (string)restoreSelectedItems[index];

                    CVSPUtilsNamespace.CVSPPath spObjPath = CVSPUtilsNamespace.CVSPUtils.SPFormatPath(spSrcObjectUrl);

                    string spSrcWebRelativeUrl = spObjPath.GetSubPath();

                    if (spSrcWebRelativeUrl.Length > 0)
                    {
                        string spDstObjectUrl = "";
                        if (bOutOfPlaceRestore)
                        {
                            string tmp = "";
                            if (spDstSubPath.Length > 0)
                                tmp = spDstSubPath + "/";

                            int lastSrcSubDirIndex = spSrcWebRelativeUrl.LastIndexOf('/');
                            if (lastSrcSubDirIndex > -1)
                                spDstObjectUrl = spDstWebPath + tmp + spSrcWebRelativeUrl.Substring(lastSrcSubDirIndex + 1);
                            else
                                spDstObjectUrl = spDstWebPath + tmp + spSrcWebRelativeUrl;

                        }
                        else
                        {

                            spDstObjectUrl = GetSrcWebUrl(spObjPath) + "/" + spSrcWebRelativeUrl.Replace('\\', '/');

                        }

                        // One SPWeb is reused while destinations stay under its URL, and it is
                        // disposed and reopened when one falls outside it.
                        if (spWeb == null ||
                            !spDstObjectUrl.StartsWith(spWeb.Url))
                        {

                            if (spWeb != null)
                                spWeb.Dispose();

                            spWeb = new SPSite(spDstObjectUrl).OpenWeb();
                        }

                        // A numeric last segment is treated as a list item id and removed. Example
                        // ".../Lists/Tasks/12" becomes ".../Lists/Tasks".
                        string spObjectId = spDstObjectUrl.Substring(spDstObjectUrl.LastIndexOf("/") + 1);
                        decimal id;

                        if (decimal.TryParse(spObjectId, out id))
                            spDstObjectUrl = spDstObjectUrl.Substring(0, spDstObjectUrl.LastIndexOf(spObjectId) - 1);

                        // The web URL goes in as the source key, so a Merge export runs against
                        // the selected object's web.
                        ValidateObjectForRstOption(spWeb, spDstObjectUrl, spObjPath.GetWeb(),
                                                   CVSPRestoreOptionType.Merge);

                    }

                }

            }
            catch (Exception e)
            {
                CVSPLogger.Error(functionName, "Warning - {0}", e.Message);
            }
            finally
            {
                if (spWeb != null)
                    spWeb.Dispose();
            }




        }


        /// <summary>
        /// Works out which restore objects were not selected and adds those that already exist at
        /// their destination to the skip list. Each selection becomes "&lt;source full
        /// path&gt;\&lt;sub-path&gt;"; for list items and item versions, the parent path without
        /// the numeric id is added too.
        /// </summary>
        private void UpdateSkipObjectsForOverWriteRestore(ArrayList arrayRestoreSelectedItems)
        {
            List<string> spdstSelectedRestoreItems = new List<string>();
            for (int index = 0; index < arrayRestoreSelectedItems.Count; index++)
            {

                CVSPPath spObjPath = CVSPUtils.SPFormatPath((string)arrayRestoreSelectedItems[index]);

                string spSrcObjectUrl = GetSrcWebUrl(spObjPath);

                string spDstObjectUrl = CVSPPath.CombineSPUrl('\\',
                                                                spSrcObjectUrl, spObjPath.GetSubPath());

                spdstSelectedRestoreItems.Add(spDstObjectUrl);


                CVSPObjectType sObjectType;

                // Only paths Close recorded with a type are checked, so selections never streamed
                // in are not widened to their parent.
                if (m_FileObjectTypeMap.ContainsKey(spDstObjectUrl))
                {
                    sObjectType = m_FileObjectTypeMap[spDstObjectUrl];
                    if (sObjectType == CVSPObjectType.CVSPScanLevelListItem ||
                        sObjectType == CVSPObjectType.CVSPScanLevelListItemVersion)
                    {
                        string spobjectId = spDstObjectUrl.Substring(spDstObjectUrl.LastIndexOf("/") + 1);
                        decimal id;

                        if (decimal.TryParse(spobjectId, out id))
                            spDstObjectUrl = spDstObjectUrl.Substring(0, spDstObjectUrl.LastIndexOf(spobjectId) - 1);
                        if(!(spdstSelectedRestoreItems.Contains(spDstObjectUrl)))
                         spdstSelectedRestoreItems.Add(spDstObjectUrl);
                    }
                }

            }

            SPWeb spWeb = null;
            try
            {

                foreach (string item in m_restoreObjects.Keys)
                {
                    string srcObjictUrl = null;

                    //get the selected object the export object starts with
                    srcObjictUrl = spdstSelectedRestoreItems.Find(url => string.Compare(item, 0, url, 0, url.Length) == 0);

                    //If object not found for restore.
                    if (srcObjictUrl == null)
                    {
                        // Keys are split at the first backslash into site and relative path. Keys
                        // starting with a backslash or without one are left alone.
                        int index = item.IndexOf('\\');
                        //export object does have key with a site.
                        if (index > 0)
                        {
                            string spSrcSiteUrl = item.Substring(0, index);
                            string spSrcWebRelativeUrl = item.Substring(index + 1).Replace('\\', '/'); //"AllDocs/Item1.txt"
                            string spDstObjectUrl = CVSPPath.CombineSPUrl('/', spSrcSiteUrl, spSrcWebRelativeUrl);

                            if (spWeb == null ||
                            !spSrcSiteUrl.StartsWith(spWeb.Url))
                            {

                                if (spWeb != null)
                                    spWeb.Dispose();

                                spWeb = new SPSite(spSrcSiteUrl).OpenWeb();
                            }

                            // An object that is exactly "<web>/Lists" goes straight to the skip
                            // list without a check.
                            if (!(spDstObjectUrl.Equals(string.Format("{0}/Lists", spWeb.Url))))
                            {
                                ValidateObjectForRstOption(spWeb, spDstObjectUrl, item, CVSPRestoreOptionType.SkipExisting);
                            }
                            else
                            {
                                this.m_skipObjetsForRestore.Add(m_restoreObjects[item]);
                            }

                        }

                    }

                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error("UpdateSkipObjectsForOverWriteRestore", "Exception {0}", e.Message);
            }
            finally
            {
                if (spWeb != null)
                    spWeb.Dispose();
            }

        }
        /// <summary>
        /// For SkipExisting, checks every restore object at its destination and skips those that
        /// already exist. Example key "X\Docs\f.txt" gives site "X", relative "Docs/f.txt" and leaf
        /// "f.txt". Out-of-place with a sub-path uses web + sub-path + leaf; without one, web +
        /// relative path; in place, site + relative path.
        /// </summary>
        private void UpdateSkipObjectsForRestore(bool bOutOfPlaceRestore, string spDstWebPath, string spDstSubPath)
        {
            string functionName = "UpdateSkipObjectsForRestore";
            SPWeb spWeb = null;
            try
            {

                foreach (string spSrcObjectUrl in m_restoreObjects.Keys)
                {

                    string spDstSiteUrl = "";
                    string spSrcWebRelativeUrl = "";
                    string spDstWebRelativeUrl = "";
                    string spDstObjectUrl = "";
                    int index = spSrcObjectUrl.IndexOf('\\');
                    if (index > 0)
                    {
                        spDstSiteUrl = spSrcObjectUrl.Substring(0, index);

                        spSrcWebRelativeUrl = spSrcObjectUrl.Substring(index + 1).Replace('\\', '/');
                    }

                    index = spSrcWebRelativeUrl.LastIndexOf("/");
                    if (index > -1)
                        spDstWebRelativeUrl = spSrcWebRelativeUrl.Substring(index + 1);
                    else
                        spDstWebRelativeUrl = spSrcWebRelativeUrl;
                    if (bOutOfPlaceRestore)
                    {
                        if (spDstSubPath.Length > 0)
                        {
                            spDstObjectUrl = CVSPPath.CombineSPUrl('/', spDstWebPath, spDstSubPath, spDstWebRelativeUrl);
                        }
                        else
                        {

                            spDstObjectUrl = CVSPPath.CombineSPUrl('/', spDstWebPath, spSrcWebRelativeUrl);
                        }

                    }
                    else
                    {

                        spDstObjectUrl = CVSPPath.CombineSPUrl('/', spDstSiteUrl, spSrcWebRelativeUrl);

                    }

                    if (spWeb == null ||
                        !spDstObjectUrl.StartsWith(spWeb.Url))
                    {

                        if (spWeb != null)
                            spWeb.Dispose();

                        spWeb = new SPSite(spDstObjectUrl).OpenWeb();
                    }



                    CVSPLogger.DebugLow(functionName,
                                "Verify if exists - {0}", spDstObjectUrl);

                    ValidateObjectForRstOption(spWeb, spDstObjectUrl, spSrcObjectUrl, CVSPRestoreOptionType.SkipExisting);


                 }
            }
            catch (Exception e)
            {
                CVSPLogger.Error(functionName, "Warning - {0}", e.ToString());
            }
            finally
            {
                if (spWeb != null)
                    spWeb.Dispose();
            }
            
        }


        /// <summary>
        /// Finds what exists at a destination URL by trying, in order, web, list, folder, a parent
        /// folder ending in Forms or Document with no item, and list item. The first match acts
        /// according to the mode and returns. If any SharePoint call throws, the catch ends the
        /// check and the later kinds are not tried.
        /// </summary>
        private void ValidateObjectForRstOption(SPWeb spWeb, string spDstObjectUrl, string spSrcObjectUrl,
                                                CVSPRestoreOptionType modeOfValidation)
        {
            string functionName = "ValidateObjectForRstOption";

            try
            {
                string spObjectName = "";

                // Repeated slashes after the scheme are collapsed and any trailing slash is cut,
                // so the last segment is the object name.
                GetTrimmedPath(ref spDstObjectUrl);
                spDstObjectUrl = spDstObjectUrl.TrimEnd(new char[] { '/' });
                int index = spDstObjectUrl.LastIndexOf("/");
                if (index > -1)
                    spObjectName = spDstObjectUrl.Substring(index + 1);


                CVSPLogger.Debug(functionName, "Validating [{0}] on site - [{1}] and Source URL - [{2}] - Mode - [{3}]",
                                  spDstObjectUrl, spWeb.Url, spSrcObjectUrl, modeOfValidation.ToString());

                if (spWeb != null && spWeb.Exists)
                {

                    // Counts as the web itself when the web URL ends with the last segment. It is
                    // skipped only when its server-relative URL equals the recorded relative path,
                    // compared without case; Merge takes no action for webs.
                    if (spWeb.Url.EndsWith(spObjectName))
                    {
                        switch (modeOfValidation)
                        {
                            case CVSPRestoreOptionType.Replace:
                            case CVSPRestoreOptionType.SkipExisting:
                                {
                                    string webRelPath = m_restoreObjects[spSrcObjectUrl];

                                    if (!webRelPath.Equals("/"))
                                        webRelPath = webRelPath.TrimEnd(new char[] { '/' });
                                    if (string.Compare(spWeb.ServerRelativeUrl, webRelPath, true) == 0)
                                        this.m_skipObjetsForRestore.Add(webRelPath);
                                }
                                break;
                        }
                        return;
                    }
                }

                // An existing list is skipped for Replace and SkipExisting. For Merge its content
                // is exported by list id, and for runtime types whose name contains "LormeVik" its
                // items are then recycled.
                SPList spList = spWeb.GetList(spDstObjectUrl);
                if (spList != null && spList.RootFolder != null && spList.RootFolder.Url.EndsWith(spObjectName))
                {
                    switch (modeOfValidation)
                    {
                        case CVSPRestoreOptionType.Replace:
                        case CVSPRestoreOptionType.SkipExisting:
                            this.m_skipObjetsForRestore.Add(m_restoreObjects[spSrcObjectUrl]);
                            break;
                        case CVSPRestoreOptionType.Merge:
                            {
                                if (!GetExportForObject(spSrcObjectUrl, spList.ID, CVSPObjectType.CVSPScanLevelList))
                                {
                                    CVSPLogger.Error(functionName, "Exception during export of list {0}", spDstObjectUrl);
                                }
                                else
                                {
                                    // Objects are recycled only when the runtime type name
                                    // contains "LormeVik". Other server types rely on the
                                    // merge list instead.
                                    if (this.GetType().FullName.Contains("LormeVik"))
                                    {
                                        RecycleItemsToBin(spList, CVSPObjectType.CVSPScanLevelList);

                                    }


                                }
                            }
                            break;
                    }
                    return;
                }
                
                SPFolder spFolder = spWeb.GetFolder(spDstObjectUrl);
                if (spFolder != null && spFolder.Exists)
                {
                    int lastIndex = spFolder.Url.LastIndexOf("/");
                    if (lastIndex > -1)
                    {

                        if (spFolder.Url.EndsWith(spObjectName))
                        {
                            switch (modeOfValidation)
                            {
                                case CVSPRestoreOptionType.Replace:
                                case CVSPRestoreOptionType.SkipExisting:
                                    this.m_skipObjetsForRestore.Add(m_restoreObjects[spSrcObjectUrl]);
                                    break;
                                case CVSPRestoreOptionType.Merge:
                                    {
                                        // For Merge the export scope depends on the runtime type:
                                        // "LormeVik" types export the whole parent list and then
                                        // recycle the folder's items; others export just the
                                        // folder by its unique id.
                                        System.Guid parentFolderId=System.Guid.Empty;
                                        CVSPObjectType parentFolderType = CVSPObjectType.CVSPScanLevelNone;
                                        if (this.GetType().FullName.Contains("LormeVik"))
                                        {
                                            parentFolderId = spFolder.ParentListId;
                                            parentFolderType = CVSPObjectType.CVSPScanLevelList;
                                        }
                                        else
                                        {
                                            parentFolderId = spFolder.UniqueId;
                                            parentFolderType = CVSPObjectType.CVSPScanLevelFolder;
                                        }
                                        if (!GetExportForObject(spSrcObjectUrl, parentFolderId, parentFolderType))
                                        {
                                            CVSPLogger.Error(functionName, "Exception during export of folder {0}", spDstObjectUrl);
                                        }
                                        else
                                        {

                                            if (this.GetType().FullName.Contains("LormeVik"))
                                            {
                                                RecycleItemsToBin( spFolder, CVSPObjectType.CVSPScanLevelFolder);

                                            }


                                        }

                                    }
                                    break;
                            }
                            return;
                        }
                    }

                }


                // The parent is everything before the last slash; when there is no slash, index is
                // -1, Substring throws, and the catch ends the check.
                string spParentFolderObjUrl = spDstObjectUrl.Substring(0, index);

                if (spParentFolderObjUrl.EndsWith("Forms") || spParentFolderObjUrl.EndsWith("Document"))
                {
                    SPFolder spParentFolder = spWeb.GetFolder(spParentFolderObjUrl);

                    if (spParentFolder != null &&
                        spParentFolder.Exists &&
                        spParentFolder.Item == null)
                    {

                        switch (modeOfValidation)
                        {
                            case CVSPRestoreOptionType.Replace:
                            case CVSPRestoreOptionType.SkipExisting:
                                this.m_skipObjetsForRestore.Add(m_restoreObjects[spSrcObjectUrl]);
                                break;
                        }
                        return;
                    }
                }

                // List items are skipped only for SkipExisting. For Merge the item is exported;
                // "LormeVik" types then recycle it and record its recycle id for PostRestore,
                // others add its server-relative path and unique id to the merge map.
                SPListItem spListItem = spWeb.GetListItem(spDstObjectUrl);
                if (spListItem != null && spListItem.Url.EndsWith(spObjectName))
                {
                    switch (modeOfValidation)
                    {
                        case CVSPRestoreOptionType.SkipExisting:
                            this.m_skipObjetsForRestore.Add(m_restoreObjects[spSrcObjectUrl]);
                            break;
                        case CVSPRestoreOptionType.Merge:
                            {
                                System.Guid parentFolderId = System.Guid.Empty;
                                CVSPObjectType parentFolderType = CVSPObjectType.CVSPScanLevelNone;
                                if (this.GetType().FullName.Contains("LormeVik"))
                                {
                                    parentFolderId = spListItem.ParentList.ID;
                                    parentFolderType = CVSPObjectType.CVSPScanLevelList;

                                }
                                else
                                {
                                    parentFolderId = spListItem.UniqueId;
                                    parentFolderType = CVSPObjectType.CVSPScanLevelListItem;
                                }

                                if (!GetExportForObject(spSrcObjectUrl, parentFolderId, parentFolderType))
                                {

                                    CVSPLogger.Error(functionName, "Exception during export of listitem {0}", spDstObjectUrl);
                                }
                                else
                                {
                                    // The following handles the recycle bin based deletion.
                                    if (this.GetType().FullName.Contains("LormeVik"))
                                    {
                                        Guid idOfRecycledObject = spListItem.Recycle();
                                        // Add throws if this URL was already recycled; the catch
                                        // below ends the check.
                                        m_restoreFailedImportObj.Add(spDstObjectUrl, idOfRecycledObject);

                                    }
                                    else
                                    {
                                        string destPath = CVSPUtilsNamespace.CVSPUtils.AppendPath(spWeb.ServerRelativeUrl, spListItem.Url);
                                        destPath = destPath.Replace('\\', '/');

                                        m_mergeObjectsForRestore.Add(destPath, spListItem.UniqueId.ToString());
                                    }

                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                CVSPLogger.DebugLow(functionName, "Warning - {0}", e.ToString());
            }
        }

        private void GetTrimmedPath(ref string spPath)
        {

            string path1 = spPath;
            int index = path1.IndexOf("//");
            if (index > 0)
            {
                string path2 = path1.Substring(index + 2);
                path2 = path2.Replace("//", "/");
                path1 = spPath.Substring(0, index + 2);
                path1 += path2;
            }
            if (String.Compare(path1, spPath) != 0)
                spPath = path1;

        }

        /// <summary>
        /// Exports one SharePoint object with all versions into the web's CV_Item_Temp folder. For
        /// every type except list items, the parser then adds the exported objects to the merge
        /// map. Returns true on every path; failures are recorded only through SetLastError and the
        /// message id.
        /// </summary>
        private bool GetExportForObject(string spWebUrl, System.Guid itemId, CVSPObjectType objectType)
        {
            String functionName = "GetExportForObject";
            try
            {
                string dstlocation = GenerateStageLocation(spWebUrl, itemId.ToString());
                // All-versions stays set on the shared deployment object afterwards; PreBackup
                // sets it again from its own property on each export.
                m_contentDeployment.SetExportAllVersions(true);
                if (!m_contentDeployment.ExportSPObject(spWebUrl, itemId, dstlocation, objectType))
                    SetLastError(m_contentDeployment.GetLastError());

                if (!(objectType == CVSPObjectType.CVSPScanLevelListItem))
                    m_exportParser.ExtractMergeSPObject(dstlocation, ref m_mergeObjectsForRestore);

            }
            catch (Exception e)
            {
                SetLastError(e.Message);
                CVSPLogger.Error(functionName, "Exception {0}", e.ToString());
                Addarguments(e.Message);
                SetMessageId(452985045);//452985045 - SP_IMPORT_EXCEPTION

            }

            return true;
        }

        /// <summary>
        /// Returns false when the decoded path starts with any selected path, and true to skip it
        /// otherwise. Each selection is first cut to begin at its first backslash, e.g. "srv\Docs"
        /// becomes "\Docs". A selection without a backslash makes Substring throw to the caller.
        /// </summary>
        private bool ShouldSkipObjectForRestore(string spPath)
        {
            string spOriginalPath = CVSPPath.GetDecodedPath(spPath);

            ArrayList restoreSelectedItems = GetPropertyList("RestoreSelectedItems");
            for (int index = 0; index < restoreSelectedItems.Count; index++)
            {
                string selectedPath = restoreSelectedItems[index].ToString();
                if (!selectedPath.StartsWith("\\"))
                    selectedPath = selectedPath.Substring(selectedPath.IndexOf("\\"));
                string spSelectedPath = CVSPPath.GetDecodedPath(selectedPath);
                if (string.Compare(spOriginalPath, 0, spSelectedPath, 0, spSelectedPath.Length) == 0)
                {
                    return false;
                }

            }
            return true;

        }

        
        /// <summary>
        /// Restores old-format data with the compatibility layer, set up for the SharePointVersion
        /// property, the Replace option and whether a destination was given. Every staged entry of
        /// an object that is not skipped is restored and reported, so one object with several
        /// entries can get several notifications. Any exception returns false.
        /// </summary>
        private bool OpenForOldDataFormatRestore(string spDestPathStr, string restoreOption)
        {
            string functionName = "OpenForOldDataFormatRestore";

            try
            {

                int backupVersion = 0;
                int destinationVersion = GetProperty("SharePointVersion", 0);
                bool bReplaceOption = false;
                bool bDestProvided = false;
                m_spBackwardCompatibility = new CVSPBackwardCompatibility.CVSPBackwardCompatibility();
                if (restoreOption == CVSPRestoreOptionType.Replace.ToString())
                    bReplaceOption = true;
                if (spDestPathStr.Length > 0)
                    bDestProvided = true;


                //Initialize the backward compatibility layer. Initial patch for MOSS 2007 going live.
                m_spBackwardCompatibility.Initialize(destinationVersion, bReplaceOption, bDestProvided);

                foreach (string spObject in m_importItemMap.Keys)
                {
                    //Verify the restoer option and also skip objects if required.
                    if (ShouldSkipObjectForRestore(spObject))
                    {
                        OnRestoreObjectSkipped(spObject);
                        continue;
                    }

                    //Restore the item
                    foreach (string spItemData in m_importItemMap[spObject])
                    {
                        string debugString = null;
                        
                        OldDataFormatRestoreStatus restoreStatus = (OldDataFormatRestoreStatus)m_spBackwardCompatibility.Restore(spObject, spItemData, bReplaceOption, spDestPathStr, out debugString);

                        if (restoreStatus == OldDataFormatRestoreStatus.OldDataFormatRestoreSkip)
                        {
                            OnRestoreObjectSkipped(spObject);
                            continue;
                        }
                        else if (restoreStatus != OldDataFormatRestoreStatus.OldDataFormatRestoreSuccess)
                        {
                            CVSPLogger.Error(functionName, "Failed restoring item {0} with exception - {1}", spObject, debugString);
                            Addarguments(debugString);
                            SetMessageId(452985045);
                            OnRestoreObjectFailed(spObject, debugString);
                        }
                        else
                        {
                            OnRestoreObjectSucceeded(spObject);
                            continue;
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                CVSPLogger.Error(functionName,
                    "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId(452985045);//452985045 - SP_IMPORT_EXCEPTION

                return false;
            }


            return true;

        }

        /// <summary>
        /// Builds a server-relative URL from the web and sub-path with one leading slash and no
        /// repeated slashes. Example web "/sites/a/" and sub-path "Docs/f" give "/sites/a/Docs/f".
        /// </summary>
        private void GetSPObjectRelUrl(CVSPUtilsNamespace.CVSPPath spObjPath, out string spObjectRelUrl)
        {
            string spObjWeb = spObjPath.GetWeb();
            string spSubPath = spObjPath.GetSubPath();
            CVSPUtilsNamespace.CVSPPath.
                GetServerRelativeUrl(spObjWeb, out spObjectRelUrl);


            if (spSubPath.Length > 0)
            {
                if (!spObjectRelUrl.EndsWith("/"))
                    spObjectRelUrl = spObjectRelUrl + "/";
                spObjectRelUrl = spObjectRelUrl + spSubPath;
            }

            spObjectRelUrl = "/" + spObjectRelUrl.Trim(new char[] { '/' });

            //replace multiple / with one /

            Regex regex = new Regex(@"[/]{2,}");
            spObjectRelUrl = regex.Replace(spObjectRelUrl, @"/");

        }

        /// <summary>
        /// For out-of-place restore, decides which restore objects and root objects the merger
        /// keeps for the web being imported. A restore object is skipped when it matches none of
        /// the selections under this web while parent folders are being skipped. Example: with two
        /// such selections, matching neither gives processCount 2 and skipcount 2, so it is
        /// skipped; matching the first breaks with 1 and 0 and it is kept.
        /// </summary>
        private void UpdateMergeProperties(CVSPImportMerger importMerger, string importUrl, bool bSkipParentFolders)
        {
            bool bIsSkipRootObjs = true;
            ArrayList restoreSelectedItems = GetPropertyList("RestoreSelectedItems");
            foreach (string restoreObjUrl in m_restoreObjects.Keys)
            {
                int skipcount = 0;
                int processCount = 0;
                for (int index = 0; index < restoreSelectedItems.Count; index++)
                {
                    string spSelectedUrl = (string)restoreSelectedItems[index];
                    CVSPPath spObjPath = CVSPUtils.SPFormatPath(spSelectedUrl);

                    //Checking if the import url is the part of the selected url ,removal of below if condition
                    //breaks SkipExisting page destination selection scenario
                    if (String.Compare(spSelectedUrl, 0, importUrl, 0, spSelectedUrl.Length) == 0)
                    {
                        if (spSelectedUrl.Length < importUrl.Length)
                        {
                            bIsSkipRootObjs = false;
                            continue;
                        }
                    }

                    //Checking if the selected url matches with the import url
                    if (String.Compare(importUrl, spObjPath.GetWeb(), true) == 0)
                    {
                        // Selecting the web itself keeps root objects and turns off parent-folder
                        // skipping for the rest of this call, since the parameter is changed in
                        // place.
                        if (spObjPath.IsWeb())
                        {
                            bIsSkipRootObjs = false;
                            bSkipParentFolders = false;
                        }
                        else
                        {
                            // The "<source full path>\Lists" object is skipped for selections that
                            // are not webs, with no duplicate entry added.
                            string spObjectWebUrl = GetSrcWebUrl(spObjPath) + @"\Lists";
                            if (String.Compare(spObjectWebUrl, restoreObjUrl) == 0)
                            {
                                if(!this.m_skipObjetsForRestore.Contains(m_restoreObjects[restoreObjUrl]))
                                    this.m_skipObjetsForRestore.Add(m_restoreObjects[restoreObjUrl]);
                                continue;
                            }

                        }
                        if (bSkipParentFolders)
                        {
                            string spSelectedPath = GetSrcWebUrl(spObjPath) + @"\" + spObjPath.GetSubPath();
                            processCount++;
                            if (String.Compare(restoreObjUrl, 0, spSelectedPath, 0, spSelectedPath.Length) == 0)
                            {
                                break;
                            }
                            else
                            {
                                skipcount++;
                            }
                        }
                    }
                }
                if (processCount == skipcount && processCount != 0)
                {
                    if (!this.m_skipObjetsForRestore.Contains(m_restoreObjects[restoreObjUrl]))
                    {
                        this.m_skipObjetsForRestore.Add(m_restoreObjects[restoreObjUrl]);
                    }
                }
            }

            importMerger.IsSkipRootObjects(bIsSkipRootObjs);
        }

        /// <summary>
        /// Copies every *.log file under the staging location, searched recursively, next to the
        /// staging dir's parent as "&lt;log name&gt;_&lt;component&gt;", overwriting older copies.
        /// With an empty component, the grandparent folder name of the first log is used for all of
        /// them. Backups also copy Manifest.xml as "Manifest.xml_&lt;component&gt;". Any exception
        /// returns false.
        /// </summary>
        public virtual bool PreserveBackupRestoreFiles(string sLocationForItem, string sFileComponent, string sStagingLocation, bool isBackup = false)
        {
           
            try
            {
          
                string sCopyLocation = Directory.GetParent(base.GetStagingDir()).FullName;
                string sDestLocation = "";

                //if an explicit file component is not requested, grandparent name is used as a token to identify the backup/restore files.
                //Backup and Restore paths set the file component to sp path.
                //sStagingLocation is guid path where the files are extracted by import function.

                DirectoryInfo rootInfo = new DirectoryInfo(sStagingLocation);

                //appending all important logs to root staging folder.
                FileInfo[] Logs = rootInfo.GetFiles("*.log", SearchOption.AllDirectories);

                foreach (FileInfo perfLog in Logs)
                {

                    if (sFileComponent.Length == 0)
                        sFileComponent = perfLog.Directory.Parent.Name;
                    sDestLocation = sCopyLocation + @"\" + perfLog.Name + @"_" + sFileComponent;
                    File.Copy(perfLog.FullName, sDestLocation, true);

                }

                // For backup operation check if manifest.xml exists in the backup files, copy the file as it is 
                // required for incremental backup.
                if (isBackup)
                {
                    //copy manifest file from export dir  to staging dir
                    string manifestFilePath = CVSPUtilsNamespace.CVSPUtils.AppendPath(sStagingLocation, "Manifest.xml");
                  
                    if(File.Exists(manifestFilePath))
                    {
                        sDestLocation = string.Format(@"{0}\Manifest.xml_{1}", sCopyLocation, sFileComponent);
                        File.Copy(manifestFilePath, sDestLocation, true);
                    }

                }
            }
            catch (Exception e)
            {
                CVSPLogger.debugLow("Caught Exception  {0}", e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Restores every recycled object recorded during merge by its recycle-bin id. Runs of
        /// consecutive entries under the same site share one SPSite: after each entry the next one
        /// is read, and if it is under another site, i is stepped back so the outer loop's
        /// increment opens a new site for it. A failed restore is logged and the rest continue.
        /// PostRestore calls this only when the map is not empty, which ElementAt(0) needs.
        /// </summary>
        private bool RestoreFromRecycleBin()
        {

            string functionName = "RestoreFromRecycleBin";

            String spObjUrl;
            Guid itemId;
            KeyValuePair<string, Guid> restoreitem = m_restoreFailedImportObj.ElementAt(0);


            for (int i = 0; i < m_restoreFailedImportObj.Count; i++)
            {
                //Image binary stream not found error seen with the below command when opened each time as new.
                SPSite spSite = new SPSite(restoreitem.Key);
                try
                {
                    while (true)
                    {
                        spObjUrl = restoreitem.Key;
                        itemId = restoreitem.Value;
                        try
                        {
                            SPRecycleBinItem recItem = spSite.RecycleBin.GetItemById(itemId);
                            recItem.Restore();
                        }
                        catch (Exception e)
                        {
                            CVSPLogger.Debug(functionName, "Object {0} recycle failed - {1}", spObjUrl, e.Message);
                        }
                        if ((i != m_restoreFailedImportObj.Count - 1))
                        {
                            i++;
                            restoreitem = m_restoreFailedImportObj.ElementAt(i);
                            if(restoreitem.Key.StartsWith(spSite.Url,StringComparison.CurrentCultureIgnoreCase))
                            {
                                continue;
                            }
                            i--;
                        }
                        spSite.Dispose();
                        break;
                    }

                }
                catch
                {

                }
                finally
                {
                    if (spSite != null)
                            spSite.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Recycles the items of a list, or every non-folder item anywhere below a folder, and
        /// records each item's URL and recycle id so RestoreFromRecycleBin can bring them back. Ids
        /// are gathered before any item is recycled, so no item collection is changed while being
        /// enumerated. Add throws on a URL already recorded.
        /// </summary>
        private bool RecycleItemsToBin(object obj, CVSPObjectType objType)
        {
            SPList list = null;
            List<int> ItemsCol = new List<int>();


            if (objType == CVSPObjectType.CVSPScanLevelList)
            {
                list = (SPList)obj;
                foreach (SPListItem items in list.Items)
                {
                    ItemsCol.Add(items.ID);
                }
            }else if (objType == CVSPObjectType.CVSPScanLevelFolder)
            {
                
                    SPFolder folder = (SPFolder)obj;
                    list = folder.ParentWeb.Lists[folder.ParentListId];

                    SPQuery query = new SPQuery();
                    query.Folder = folder;
                    // RecursiveAll scope returns items in subfolders as well as the folder's own
                    // items.
                    query.ViewAttributes = "Scope='RecursiveAll'";
                    SPListItemCollection itemCollection = list.GetItems(query);

                    foreach (SPListItem listItem in itemCollection)
                    {
                        if (listItem.Folder == null)
                        {
                            ItemsCol.Add(listItem.ID);
                        }
                    }

                
            }
            foreach (int id in ItemsCol)
            {
                SPListItem item = list.GetItemById(id);
                string url = list.ParentWeb.Url + "/" + item.Url;
                Guid idOfRecycledObject = item.Recycle();
                m_restoreFailedImportObj.Add(url, idOfRecycledObject);
            }
            return true;
        }

        /// <summary>
        /// Sets the web-application prefix used in restore notifications from the web's recorded
        /// metadata; a web with no record is logged and the previous prefix stays.
        /// </summary>
        private void UpdateCurrentWebApp(string importWeb)
        {
            try
            {
                CVSPObject exportXmlObject = m_ExportWebInfoForRestore[importWeb];
                m_currentWebAppPath = exportXmlObject.sWebAppUrl;
            }
            catch (Exception x)
            {
                CVSPLogger.Error("Exception updating current WebApp - {0}", x.Message);
            }
        }

        /// <summary>
        /// Prepares a web before import. With Replace, each listed attachment file under the
        /// web-application path is deleted, and failures are only logged. When nothing was recycled
        /// during merge, recycle-bin entries whose "/dir/leaf" path is among the merged objects are
        /// then deleted permanently.
        /// </summary>
        private void RemoveAttachments(string importWeb, List<string> fileList, HashSet<string> mergedObjects)
        {
            //To handle Attachment files.
            String spObjUrl;
            SPFile afile;
            List<Guid> afileId;
            string fullFileName;
            Guid id;
            try
            {
                if (!String.IsNullOrEmpty(importWeb))
                {
                    using (SPSite spSite = new SPSite(importWeb))
                    {
                        using (SPWeb spWeb = spSite.OpenWeb())
                        {
                            if ((fileList.Count > 0) && (m_restoreOption == CVSPRestoreOptionType.Replace))
                            {

                                foreach (String file in fileList)
                                {

                                    spObjUrl = m_currentWebAppPath.TrimEnd(new char[] { '/' }) + "/" + file;
                                    try
                                    {
                                        afile = spWeb.GetFile(spObjUrl);
                                        afile.Delete();

                                    }
                                    catch
                                    {

                                        CVSPLogger.DebugLow("CleanUpAttachmentFiles", "Exception while deleting attachments - {0}", spObjUrl);

                                    }
                                }


                            }
                        }

                        if (m_restoreFailedImportObj.Count == 0)
                        {
                            // workaround for already existsing item/attachment not in recycle bin 
                            if (mergedObjects.Count > 0)
                            {
                                afileId = new List<Guid>();
                                // Ids are gathered in a first pass and deleted in a second, so the
                                // recycle-bin collection is not changed while being enumerated.
                                foreach (SPRecycleBinItem recItem in spSite.RecycleBin)
                                {
                                    fullFileName = "/" + recItem.DirName.TrimEnd(new char[] { '/' }) + "/" + recItem.LeafName;
                                    if (mergedObjects.Contains(fullFileName))
                                    {
                                        id = recItem.ID;
                                        afileId.Add(id);
                                    }
                                }
                                for (int i = 0; i < afileId.Count; i++)
                                {
                                    try
                                    {
                                        spSite.RecycleBin.GetItemById(afileId[i]).Delete();
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                CVSPLogger.DebugLow("RemoveAttachments", "Exception - {0}", e.Message);

            }
        }

        /// <summary>
        /// Applies saved list permissions from ListUniquePermissions.xml when that file exists in
        /// the import folder; a failure is only logged.
        /// </summary>
        private void UpdateListUniquePermissions(string importWeb, string importPath)
        {
            if (!String.IsNullOrEmpty(importPath))
            {
                string uniquePermissionfilePath = System.IO.Path.Combine(importPath, "ListUniquePermissions.xml");
                if (System.IO.File.Exists(uniquePermissionfilePath))
                {
                    string uniquePermissions = System.IO.File.ReadAllText(uniquePermissionfilePath);
                    try
                    {
                        ParseAndUpdateListPermissions(importWeb, uniquePermissions);
                    }
                    catch (Exception e)
                    {
                        CVSPLogger.DebugLow("UpdateListUniquePermissions", "Failed to update permissions - {0}", e.ToString());
                    }

                }
            }
        }
        /// <summary>
        /// Takes the second-to-last ';' field as DateTime ticks. Example "x;y;600000000000000000;z"
        /// gives the date with those ticks. An empty token, one with fewer than two fields, or a
        /// field that is not a number returns false.
        /// </summary>
        private bool ParseChangeTokenReferenceTime(string changeToken,out DateTime tokenRefTime)
        {
            tokenRefTime = new DateTime(1970, 1, 1);
            if (!String.IsNullOrEmpty(changeToken))
            {
                try
                {
                    string[] token = changeToken.Split(';');
                    int index = token.Length - 2;
                    tokenRefTime = new DateTime(Convert.ToInt64(token[index]));
                    return true;
                }
                catch (Exception e)
                {
                    CVSPLogger.debugLow("ParseChangeTokenReferenceTime", new object[] {
                        "Exception Parsing the changetoken {0}", e.Message});
                }

            }

            return false;

        }

        /// <summary>
        /// Maps a web to the full path recorded for it in Close; with no record the input comes
        /// back unchanged.
        /// </summary>
        private string GetSrcWebUrl(string spPathWebUrl)
        {
            string functionName = "GetSrcWebUrl";
            string retWebName = spPathWebUrl;

            try
            {

            CVSPObject exportObject;

            if (m_ExportWebInfoForRestore.TryGetValue(spPathWebUrl, out exportObject))
            {
                retWebName = exportObject.sFullPath;

            }
           } 
            catch(Exception ex)
            {
                CVSPLogger.Error(functionName, "Exception - {0}", ex.Message);
                
            }
           return retWebName;
        }

        private string GetSrcWebUrl(CVSPPath spPath)
        {
            return GetSrcWebUrl(spPath.GetWeb());
        }

        /// <summary>
        /// The file holds a list id, the four-character marker "0x13", then user XML. The id picks
        /// the list and the rest is wrapped in a &lt;test&gt; root so several user nodes parse as
        /// one document. Without the marker, or with it at position 0, both stay empty and a later
        /// call throws to UpdateListUniquePermissions.
        /// </summary>
        private void ParseAndUpdateListPermissions(string importWeb, string permissionsXml)
        {

            string listGUID = string.Empty;
            string uniquePermissionXML = string.Empty;

            int xmlPos = permissionsXml.IndexOf("0x13");

            if (xmlPos > 0)
            {
                listGUID = permissionsXml.Substring(0, xmlPos);
                permissionsXml = permissionsXml.Substring(xmlPos + 4);

                uniquePermissionXML = "<test>" + permissionsXml + "</test>";
            }

            using (SPSite site = new SPSite(importWeb))
            {
                using (SPWeb currentWeb = site.OpenWeb())
                {
                    SPList list = currentWeb.Lists[listGUID];

                    // 2007 specific code ( uniquePermissions issue )
                    if (this.GetType().FullName.Contains("LormeVik"))
                    {
                        list.BreakRoleInheritance(true);
                        SPRoleAssignmentCollection collection = list.RoleAssignments;
                        for (int i = collection.Count - 1; i >= 0; i--)
                        {
                            collection.Remove(i);
                        }
                    }
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, XML loading does not fetch external DTDs or entities.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(uniquePermissionXML);

                    if (null != xmlDoc.FirstChild)
                    {
                        // Each child is one principal: loginName is looked up in all users first
                        // and then in groups, whose collection depends on the runtime type. Its
                        // permission names come from the first child's children, and a failure on
                        // one user only drops that user.
                        foreach (XmlNode user in xmlDoc.FirstChild.ChildNodes)
                        {
                            try
                            {
                                SPRoleAssignment roleAssignment = null;
                                SPRoleDefinitionBindingCollection definitionCollection = new SPRoleDefinitionBindingCollection();

                                string userLoginName = user.Attributes["loginName"].Value;

                                SPPrincipal principal;
                                try
                                {
                                    principal = currentWeb.AllUsers[userLoginName];
                                }
                                catch
                                {
                                    // 2007 specfic code to handle SharePoint Groups ( API change )
                                    if (this.GetType().FullName.Contains("LormeVik"))
                                        principal = currentWeb.SiteGroups[userLoginName];
                                    else
                                        principal = currentWeb.Groups[userLoginName];
                                }



                                roleAssignment = new SPRoleAssignment(principal);

                                foreach (XmlNode permissions in user.FirstChild.ChildNodes)
                                {
                                    try
                                    {
                                        string roleName = permissions.Attributes["Name"].Value;

                                        SPRoleDefinition role = currentWeb.RoleDefinitions[roleName];

                                        if (null == role)
                                        {
                                            currentWeb.AllowUnsafeUpdates = true;
                                            currentWeb.RoleDefinitions.Add(role);
                                            currentWeb.AllowUnsafeUpdates = false;
                                        }

                                        if (!definitionCollection.Contains(role))
                                            definitionCollection.Add(role);
                                    }
                                    catch
                                    {

                                    }
                                }
                                // 2010 handles to add role definitions with added permissions
                                roleAssignment.ImportRoleDefinitionBindings(definitionCollection);


                                try
                                {
                                    // Any existing assignment for the principal is removed first,
                                    // so the assignment added next replaces it instead of adding
                                    // to it.
                                    if (list.RoleAssignments.GetAssignmentByPrincipal(principal) != null)
                                    {

                                        list.RoleAssignments.Remove(principal);
                                    }

                                }
                                catch
                                {
                                    //handled.
                                }
                                //update existing role assignment
                                list.RoleAssignments.Add(roleAssignment);
                                list.Update();
                            }
                            catch
                            {
                                // handled
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pulls contentPath out of a SharePointItem XML message. The literal "\MB" passes through
        /// unchanged, and any decoding failure returns "".
        /// </summary>
        public override string GetContentPath(string spPathXml)
        {

            string contentPath = "";

            try
            {

            if (spPathXml == @"\MB")
                return @"\MB";

            EVGuiMsg.SharePointItem spItem = new EVGuiMsg.SharePointItem();
            spItem = (EVGuiMsg.SharePointItem)(XmlManagedMsg.XMLDecoder.ReadXml(spPathXml, spItem));

            contentPath = spItem.contentPath;
            }
            catch(Exception ex)
            {
                CVSPLogger.Error("GetContentPath", "Exception Getting ContentPath - {0}", ex.Message);
            }
            return contentPath;



        }

        /// <summary>
        /// Chooses what Close releases: INVALID and BACKUP are set here; only BACKUP and RESTORE do
        /// work in Close.
        /// </summary>
        private enum BrilaFenMode
        {
            INVALID,
            BACKUP,
            RESTORE
        };
        /// <summary>
        /// Holds the export parsed by Backup; GetNextForBackup, OpenForBackup and
        /// GetExportForObject all read that state.
        /// </summary>
        private RALNEREXExportParser m_exportParser = new RALNEREXExportParser();
        private CVSPExportReader m_exportReader = new CVSPExportReader();

        private object m_exportedSiteMapLock = new object();

        //Key was sp url 
        public Dictionary<string, RALNEREXExportedSiteInfo> m_exportedSiteMap = new Dictionary<string, RALNEREXExportedSiteInfo>();

        private object m_ParsedTimeMapLock = new object();

        private CVSPPath m_currentPath = null;
        private string m_currentPathExportMetadata = "";
        private bool m_bcheckForRefTime = false;
        /// <summary>
        /// URL to reference time from the change token, written by PreBackup and read by Backup and
        /// GetNextForBackup under m_ParsedTimeMapLock; entries are never removed here.
        /// </summary>
        Dictionary<string, DateTime> m_ChangeTokenReferenceTime = new Dictionary<string, DateTime>();
        private CVSPPath m_currentItemPath = null;
        private object m_importSiteMapLock = new object();
        /// <summary>
        /// Web URL to its import writer; each writer's staging folder is the import location
        /// PostRestore merges and imports.
        /// </summary>
        public Dictionary<string, CVSPImportWriter> m_importSiteMap = new Dictionary<string, CVSPImportWriter>();
        private CVSPImportWriter m_importWriter = null;
        private bool m_isRestoreOptionSet = false;
        /// <summary>
        /// Stays Invalid until PreRestore parses it; VerifyRestoreOption and RemoveAttachments act
        /// on it.
        /// </summary>
        public CVSPRestoreOptionType m_restoreOption = CVSPRestoreOptionType.Invalid;
        private string m_currentWebAppPath = "";
        /// <summary>
        /// Export file path to server-relative object URL, filled by Close, with the first entry
        /// kept for each path.
        /// </summary>
        public Dictionary<string, string> m_restoreObjects = new Dictionary<string, string>();
        /// <summary>
        /// Server-relative paths the merger leaves out; PostRestore reports each one as skipped.
        /// </summary>
        private List<string> m_skipObjetsForRestore = new List<string>();
        /// <summary>
        /// Server-relative path to item id or merge data, filled during validation and by the
        /// export parser for Merge.
        /// </summary>
        private Dictionary<string, string> m_mergeObjectsForRestore = new Dictionary<string, string>();
        /// <summary>
        /// Web to its export metadata, filled when a web is closed; children, GetSrcWebUrl and
        /// UpdateCurrentWebApp look it up.
        /// </summary>
        private Dictionary<string, CVSPObject> m_ExportWebInfoForRestore = new Dictionary<string, CVSPObject>();
        /// <summary>
        /// Export file path to object type from Close, used to widen list-item selections to their
        /// parent list.
        /// </summary>
        private Dictionary<string, CVSPObjectType> m_FileObjectTypeMap = new Dictionary<string, CVSPObjectType>();


        private BrilaFenMode m_mode = BrilaFenMode.INVALID;

        //backward compatibility flag
        private bool m_isOldDataFormatFlagSet = false;
        /// <summary>
        /// Meaningful only after Write or IsOldDataFormat has run; it decides the write format and
        /// makes PostRestore use the compatibility layer.
        /// </summary>
        private bool m_isOldDataFormat = false;


        private CVSPBackwardCompatibility.CVSPBackwardCompatibility m_spBackwardCompatibility = null;
        /// <summary>
        /// SP path to the staged locations of old-format objects; the sorted keys set the order in
        /// which OpenForOldDataFormatRestore restores them.
        /// </summary>
        private SortedDictionary<String, List<String>> m_importItemMap = new SortedDictionary<String, List<String>>();

        //list for handling import or out-place restore failures.
        private Dictionary<string, Guid> m_restoreFailedImportObj = new Dictionary<string, Guid>();
        #endregion
    }
}
