/*
 * Backs up and restores SharePoint webs through the MileRel interface using content-deployment
 * export and import. Scan and GetNextForScan walk farm objects through a CVSPScanner; the backup
 * calls then run PreBackup, Backup, GetNextForBackup, OpenForBackup, Read and Close, and
 * PostBackup, in that order. PreBackup exports a web to a staging folder and records it in a
 * locked map keyed by the path string. Backup lists that export's files, OpenForBackup streams
 * them through an export reader, and PostBackup deletes or keeps them and drops the map entry. On
 * restore, OpenForRestore, Write and Close stage files through one import writer per web URL, and
 * PostRestore imports every staged web in place or to a destination. Only the two maps are locked;
 * the file list, current path and mode are shared without locking.
 */
using System;
using System.Collections.Generic;
using DalriNia;
using MileRelInterfaceNamespace;
using CVSPUtilsNamespace;
using System.IO;
using System.Reflection;
using System.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using CVSPBackwardCompatibility;

namespace ZenriVio
{
    /// <summary>
    /// Per-web record kept between PreBackup and PostBackup; AddExportToMap fills only the export
    /// folder and the server-relative URL returned by the export.
    /// </summary>
    public struct RALNEREXExportedSiteInfo
    {
        public string exportLocation;
        public string serverRelativeUrl;
        public string changeToken;
        public string exportObjectMetadata;
    }

    public enum RALNEREXScannerMode
    {
        Invalid,
        Farm,
        WebApp,
        SiteCollection,
        Web
    }

    public struct RALNEREXSiteCollectionProp
    {
        public Boolean m_isHostHeader;
        public uint m_rootWebLcid;
        public String m_rootWebTitle;
        public String m_rootWebDescription;
        public String m_rootWebTemplate;
        public String m_ownerLogin;
        public String m_ownerEmail;
        public String m_ownerName;
        public String m_secondaryUserLogin;
        public String m_secondaryUserEmail;
        public String m_secondaryUserName;
        public String m_contentDBServer;
        public String m_contentDBName;
        public String m_shostheaderWebApp; /* Valid only if m_isHostHeader is false */
    }
    /// <summary>
    /// Delegate type taking a site and returning a site collection, with an extra Boolean result
    /// passed back through the out parameter.
    /// </summary>
    [Serializable]
    public delegate SPSiteCollection ExecPreBackupActions(SPSite spSite, out Boolean issnapenabled);

    public struct ExportObjectInfo
    {
        public String Url;
        public String parentWebUrl;
        public CVSPObjectType objType;
        public String ID;
    }

    
    public class RALNEREXSiteServer : MileRel
    {
        #region RALNEREXSiteServerDataMembers

        /// <summary>
        /// Shared by every web: PreBackup exports through it, PostBackup cleans its output folders
        /// and PostRestore imports through it.
        /// </summary>
        protected RALNEREXContentDeployment m_contentDeployment = new RALNEREXContentDeployment();
        CVSPScanner m_scanner = new CVSPScanner();
        /// <summary>
        /// Web being backed up; Backup sets it after a successful lookup and OpenForBackup replaces
        /// it with a new default path, so it is null until one of those runs.
        /// </summary>
        CVSPPath m_currentPath = null;
        private enum RALNEREXSiteServerMode
        {
            INVALID,
            BACKUP,
            RESTORE
        };
        /// <summary>
        /// Chooses what Close releases: BACKUP closes the export reader, RESTORE the import writer,
        /// and INVALID nothing.
        /// </summary>
        RALNEREXSiteServerMode m_mode = RALNEREXSiteServerMode.INVALID;

        object m_exportedSiteMapLock = new object();
        /// <summary>
        /// Keyed by the exact path string given to PreBackup, so Backup and PostBackup must pass
        /// the same string to find the entry; a second PreBackup of the same string makes
        /// Dictionary.Add throw, which PreBackup catches and turns into false.
        /// </summary>
        Dictionary<string, RALNEREXExportedSiteInfo> m_exportedSiteMap = new Dictionary<string, RALNEREXExportedSiteInfo>();

        CVSPExportReader m_exportReader = new CVSPExportReader();
        /// <summary>
        /// Staged files of the current web, built by EnumSiteExport, handed to the export reader by
        /// OpenForBackup and emptied by PostBackup; Backup does not clear it, so a second
        /// enumeration appends to it.
        /// </summary>
        List<String> m_siteFiles = new List<String>();

        /// <summary>
        /// Path of the item last opened by OpenForRestore; while it is non-null, a new open closes
        /// the previous one first.
        /// </summary>
        CVSPPath m_currentItemPath = null;

        CVSPImportWriter m_importWriter = null;

        object m_importSiteMapLock = new object();
        /// <summary>
        /// One writer per web URL, so every item restored under the same web is staged into the
        /// same folder, and PostRestore imports each key once.
        /// </summary>
        Dictionary<string, CVSPImportWriter> m_importSiteMap = new Dictionary<string, CVSPImportWriter>();

        #endregion RALNEREXSiteServerDataMembers

        #region MileRelMethods

        public RALNEREXSiteServer()
        {
        }

        public override bool CleanUp()
        {
            return true;
        }

        public override bool Initialize()
        {
            String methodName = "Initialize";
            CVSPLogger.Debug(methodName, "RALNEREXSiteServer Initialized Successfully");
            return true;
        }

        /// <summary>
        /// A web path returns true at once with a null handle and no scan. For any other path, the
        /// object type follows the first test that holds: root gives Farm, web application gives
        /// WebApplication, site collection gives SiteCollection, and anything else gives Folder.
        /// Exceptions are logged and give false.
        /// </summary>
        public override bool Scan(String spPathStr, out Object scanHandle)
        {
            bool ret = false;
            scanHandle = null;

            try
            {
                CVSPPath spPath = new CVSPPath(spPathStr);
                if (spPath.IsWeb())
                {
                    scanHandle = null;
                    /*
                     * A dummy scan handle - site objects are sent one-by-on with the next method.
                     */
                    return true;
                }
                ret = m_scanner.Scan(new CVSPObject() { sWebAppUrl = spPath.GetWebApp(), sSiteCollectionUrl = spPath.GetSiteCollection(), sWebUrl = spPath.GetWeb(), sContentPath = spPath, ObjType = spPath.IsRoot() ? CVSPObjectType.Farm : spPath.IsWebApp() ? CVSPObjectType.WebApplication : spPath.IsSiteCollection() ? CVSPObjectType.SiteCollection : CVSPObjectType.Folder }, out scanHandle);
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - {0}", e.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Returns false when the scanner has nothing more or when an exception occurs. The base
        /// class's relative-scan setting decides whether the caller gets the object's relative path
        /// or the full path.
        /// </summary>
        public override bool GetNextForScan(Object scanHandle, out String spPathStr)
        {
            spPathStr = "";

            try
            {
                CVSPObject spObject;
                String relativeSPPath = "";
                CVSPPath tmpPath = new CVSPPath();

                if (false == m_scanner.GetNext(scanHandle, out spObject))
                {
                    return false;
                }

                // The relative path is the scanned object's own; the full path names its web
                // application, site collection and web by their URLs, as PreBackup reads them.
                relativeSPPath = spObject.sRelativePath;
                tmpPath = new CVSPPath(spObject.sWebAppUrl, spObject.sSiteCollectionUrl, spObject.sWebUrl, spObject.sContentPath.GetSubPath(), true);
                if (base.GetRelativeScan())
                {
                    spPathStr = relativeSPPath;
                }
                else
                {
                    spPathStr = tmpPath.GetSPPath();
                }
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - {0}", e.ToString());
                return false;
            }
        }

        #region MileRelBackupAndRestore

        public override bool CheckIfObjectExists(String spPathStr)
        {
            return true;
        }

        private String GenerateStageLocation(CVSPPath path, string parentFileLocation)
        {
            String stagingDir = parentFileLocation;

            stagingDir += "\\";

            /* Sanitize the web's URL for file-name composition */
            string webUrl = path.GetWeb();
            webUrl = webUrl.Replace('/', '_');
            webUrl = webUrl.Replace(':', '_');
            stagingDir += webUrl;

            return stagingDir;
        }

        /// <summary>
        /// Throws when the URL is already present; the caller's catch handles it.
        /// </summary>
        private void AddExportToMap(String url, String exportLocation, String serverRelativeUrl)
        {
            RALNEREXExportedSiteInfo si = new RALNEREXExportedSiteInfo();
            si.exportLocation = exportLocation;
            si.serverRelativeUrl = serverRelativeUrl;
            lock (m_exportedSiteMapLock)
            {
                m_exportedSiteMap.Add(url, si);
            }
        }

        /// <summary>
        /// Only web paths are exported; any other path returns true without an export, which leaves
        /// nothing in the map, so Backup of it fails later. The all-versions setting is pushed onto
        /// the shared content-deployment object before every export, because it lasts across calls.
        /// A failed export sets the last error and returns false, and only a successful export is
        /// recorded.
        /// </summary>
        public override bool PreBackup(String spPathStr)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            CVSPLogger.DebugLow(methodName, "Input Path [{0}]", spPathStr);
            try
            {
                CVSPObject exportLog;
                String serverRelativeUrl = "";
                String destDirStr;
                CVSPPath spPath = new CVSPPath(spPathStr);

                ClearLastError();

                if (spPath.IsWeb())
                {
                    destDirStr = GenerateStageLocation(spPath, GetStagingDir());

                    CVSPLogger.Debug(methodName, "Export Location: [{0}]", destDirStr);

                    Boolean exportAllVersions = GetAllVersions();

                    CVSPLogger.DebugLow(methodName, "Export all versions? [{0}]", exportAllVersions);
                    m_contentDeployment.SetExportAllVersions(exportAllVersions);
                    // The web named by the path, whose web part holds its URL, is exported to the
                    // location derived from that URL.
                    if (false == m_contentDeployment.ExportObject(new CVSPObject() { sFullPath = spPath.GetWeb(), sWebUrl = spPath.GetWeb(), sContentPath = spPath, ObjType = CVSPObjectType.WEB }, destDirStr, out serverRelativeUrl, out exportLog))
                    {
                        SetLastError("Content Deployment Export Failed");
                        return false;
                    }
                    CVSPLogger.Debug(methodName, "Server relative URL: [{0}]", serverRelativeUrl);
                    AddExportToMap(spPathStr, destDirStr, serverRelativeUrl);
                }
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", e.ToString());
                return false;
            }
        }

        /// <summary>
        /// When the URL is absent, returns false and leaves both outputs as empty strings.
        /// </summary>
        private Boolean GetExportFromMap(String url, out String exportLocation, out String serverRelativeUrl)
        {
            Boolean ret = false;
            exportLocation = "";
            serverRelativeUrl = "";
            lock (m_exportedSiteMapLock)
            {
                RALNEREXExportedSiteInfo si;
                if (m_exportedSiteMap.TryGetValue(url, out si))
                {
                    exportLocation = si.exportLocation;
                    serverRelativeUrl = si.serverRelativeUrl;
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Collects the export's .dat and .xml files, then adds the export.log path whether or not
        /// that file exists. It then lists every file and, if there are more than the list holds,
        /// appends those not yet listed. For example, 3 .dat, 1 .xml and export.log give 5 entries,
        /// and a sixth file found by "*.*" is appended as an extra. rootUrl is used only for
        /// logging. Any I/O exception gives false.
        /// </summary>
        public Boolean EnumSiteExport(string rootUrl, string path)
        {
            string methodName = "EnumSiteExport";
            try
            {
                string[] files;

                CVSPLogger.DebugLow(methodName, "Enumerating Site Export of [{0}] at [{1}]", rootUrl, path);

                // GetFileSystemEntries throws when the folder does not exist, which sends control
                // to the catch below.
                files = Directory.GetFileSystemEntries(path, "*.dat");
                CVSPLogger.DebugLow(methodName, "Found [{0}] DAT files", files.Length);
                m_siteFiles.AddRange(files);

                files = Directory.GetFileSystemEntries(path, "*.xml");
                CVSPLogger.DebugLow(methodName, "Found [{0}] XML files", files.Length);
                m_siteFiles.AddRange(files);

                string[] logFileExtensions = { Path.Combine(path, "export.log") };
                m_siteFiles.AddRange(logFileExtensions);

                CVSPLogger.Debug(methodName, "Enumerated [{0}] known files for site", m_siteFiles.Count);

                files = Directory.GetFileSystemEntries(path, "*.*");
                if (files.Length > m_siteFiles.Count)
                {
                    CVSPLogger.Debug(methodName, "Enumerated [{0}] extra files", files.Length - m_siteFiles.Count);
                    IEnumerable<string> extraFiles = files.Except(m_siteFiles);
                    m_siteFiles.AddRange(extraFiles);
                    foreach (string file in extraFiles)
                    {
                        CVSPLogger.Debug(methodName, "Extra file: [{0}]", file);
                    }
                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodName, "Exception while enumerating export - [{0}]", e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports the current web as one parent object with size 1 and version "1.0". The title
        /// and owner are filled only when SharePoint supplies them, and the modified time comes
        /// from the web's last item change. It requires Backup to have set m_currentPath and filled
        /// the file list; otherwise it returns false. The site and web are opened in using blocks,
        /// so both are disposed before return.
        /// </summary>
        public Boolean GetNextForSite(out string objectName, ref CVSPObjectInfo objectInfo)
        {
            string methodName = "GetNextForSite";

            objectName = m_currentPath.GetSPPath();

            CVSPLogger.Debug(methodName, "site object [{0}]", objectName);

            if (m_siteFiles.Count == 0)
            {
                CVSPLogger.Error(methodName, "Empty export files list");
                return false;
            }

            if (m_currentPath.IsWeb())
            {
                using (SPSite site = new SPSite(m_currentPath.GetWeb()))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        objectInfo.type = CVSPObjectType.WEB;
                        objectInfo.isParent = true;
                        objectInfo.size = 1;
                        objectInfo.version = "1.0";

                        if (web.Title != null)
                        {
                            objectInfo.title = web.Title;
                            CVSPLogger.DebugLow(methodName, "Title: [{0}]", objectInfo.title);
                        }

                        if (web.Author != null && web.Author.Name != null)
                        {
                            objectInfo.owner = web.Author.Name;
                            CVSPLogger.DebugLow(methodName, "Owner: [{0}]", objectInfo.owner);
                        }

                        objectInfo.modified = web.LastItemModifiedDate;
                        CVSPLogger.DebugLow(methodName, "Modified: [{0}]", objectInfo.modified);
                        
                        return true;
                    }
                }
            }

            CVSPLogger.Error(methodName, "Failed to get object info");
            return false;
        }

        /// <summary>
        /// Requires a prior successful PreBackup with the same path string. It finds the export
        /// folder in the map and lists its files. Non-web paths and missing exports return false,
        /// and m_currentPath is set only after both steps succeed, so a failed call leaves the
        /// previous path in place.
        /// </summary>
        public override bool Backup(String spPathStr)
        {
            string s = MethodBase.GetCurrentMethod().Name;

            try
            {
                CVSPPath spPath = new CVSPPath(spPathStr);
                ClearLastError();

                if (spPath.IsWeb())
                {
                    String exportLocation;
                    String serverRelativeUrl;
                    if (false == GetExportFromMap(spPathStr, out exportLocation, out serverRelativeUrl))
                    {
                        CVSPLogger.Error(s, "There is no export for {0}", spPathStr);
                        SetLastError("Export does not exist in the map");
                        return false;
                    }

                    if (false == EnumSiteExport(spPathStr, exportLocation))
                    {
                        CVSPLogger.Error(s, "Unable to enumerate export for {0} at {1}", spPathStr, exportLocation);
                        SetLastError("Unable to enumerate export location");
                        return false;
                    }
                }
                else
                {
                    CVSPLogger.Error(s, "Not a Web - [{0}]", spPathStr);
                    return false;
                }
                m_currentPath = spPath;

                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(s, "Exception - [{0}]", e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Deletes the export folder unless GetKeepFiles asks to keep it. In both cases it removes
        /// the map entry, so the same path can be exported again, and clears the file list so the
        /// next web's enumeration starts empty. Non-web paths return true with no work.
        /// </summary>
        public override bool PostBackup(String spPathStr)
        {
            string s = MethodBase.GetCurrentMethod().Name;

            try
            {
                CVSPPath spPath = new CVSPPath(spPathStr);
                ClearLastError();

                if (spPath.IsWeb())
                {
                    String exportLocation;
                    String serverRelativeUrl;
                    if (false == GetExportFromMap(spPathStr, out exportLocation, out serverRelativeUrl))
                    {
                        CVSPLogger.Error(s, "There is no export for [{0}]", spPathStr);
                        SetLastError("Export does not exist in the map");
                        return false;
                    }

                    /* Delete the export once backup is done */
                    if (false == GetKeepFiles())
                        m_contentDeployment.Cleanup(exportLocation);
                    else
                    {
                        CVSPLogger.Debug(s, "Export path [{0}] - Not cleaned up", exportLocation);
                    }
                    RemoveExportFromMap(spPathStr);
                    m_siteFiles.Clear();
                }
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(s, "Exception - {0}", e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Delegates to GetNextForSite for a web. An empty path means the end of the objects, and
        /// any other path gives false after logging.
        /// </summary>
        public override bool GetNextForBackup(out string spPathStr, out CVSPObjectInfo info)
        {
            string s = MethodBase.GetCurrentMethod().Name;

            spPathStr = "";
            info = new CVSPObjectInfo();

            try
            {
                ClearLastError();

                if (m_currentPath.IsWeb())
                {
                    if (!GetNextForSite(out spPathStr, ref info))
                    {
                        CVSPLogger.Error(s, "Failed to get site object");
                        return false;
                    }

                    return true;
                }
                else if (m_currentPath.IsEmpty())
                    CVSPLogger.DebugLow(s, "Reached the end - empty path");
                else
                    CVSPLogger.DebugLow(s, "Not a web - Path [{0}]", m_currentPath.GetSPPath());
                return false;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(s, "Exception - [{0}]", e.ToString());
                return false;
            }
        }

        #endregion MileRelBackupAndRestore

        #region MileRelRestore

        /// <summary>
        /// Only logs the path; the restore work happens in OpenForRestore, Write, Close and
        /// PostRestore.
        /// </summary>
        public override bool PreRestore(String spSrcPathStr)
        {
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Src Path - [{0}]", spSrcPathStr);
            return true;
        }

        /// <summary>
        /// Only logs the path and returns true.
        /// </summary>
        public override bool Restore(String spPath)
        {
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Path - [{0}]", spPath);
            return true;
        }

        /// <summary>
        /// An empty destination means an in-place restore to each web's original URL. Otherwise the
        /// destination is split into web application, site collection and web, and a destination
        /// with no web falls back to the site collection. Each staged web is then imported, and the
        /// first failed import returns false without importing the rest.
        /// </summary>
        public override bool PostRestore(String spDestPathStr)
        {
            string s = MethodBase.GetCurrentMethod().Name;
            CVSPLogger.Debug(s, "Destination Path - [{0}]", spDestPathStr);

            Boolean destPrefixPresent = spDestPathStr.Length > 0;
            Boolean freshSource = false;

            ClearLastError();

            string destWebApp = "";
            string destSiteCollection = "";
            string destWeb = "";
            string destServerRelativePath = "";
            string destWebServerRelativeUrl = "";

            if (destPrefixPresent)
            {
                CVSPLogger.Debug(s, "Requested out of place restore to [{0}]", spDestPathStr);
                // The leading backslash is prepended because the destination string arrives
                // without one while CVSPPath is built from rooted paths.
                CVSPPath destPath = new CVSPPath("\\" + spDestPathStr);

                destWebApp = destPath.GetWebApp();
                destSiteCollection = destPath.GetSiteCollection();
                destWeb = destPath.GetWeb();
                destServerRelativePath = destPath.GetSubPath().Replace('\\', '/');

                CVSPLogger.Debug(s, "WebApp[{0}] SiteCollection[{1}] WebSite[{2}]", destWebApp, destSiteCollection, destWeb);

                CVSPPath webPath = new CVSPPath(destWeb);
                destWebServerRelativeUrl = "/" + webPath.GetRelativeSPPath(new CVSPPath(destWebApp));
                CVSPLogger.Debug(s, "DestinationWeb-ServerRelativeUrl[{0}]", destWebServerRelativeUrl);

                // The destination web is opened only to probe it and is disposed at once; an open
                // failure is logged and the restore goes on.
                SPWeb web = null;
                try
                {
                    try
                    {
                        if (destWeb.Length > 0)
                        {
                            web = new SPSite(destWeb).OpenWeb();
                        }
                    }
                    catch (Exception e)
                    {
                        CVSPLogger.Debug(s, "Site [{0}] open threw exception [{1}]", destWeb, e.ToString());
                    }
                }
                finally
                {
                    if (web != null)
                        web.Dispose();
                }

                // if web / parent web does not actually exist it has to restored from ground up
                if (destWeb.Length == 0)
                    destWeb = destSiteCollection;
            }
            else
            {
                CVSPLogger.Debug(s, "Restoring in-place");
            }

            foreach (string originalUrl in m_importSiteMap.Keys)
            {
                string dir = m_importSiteMap[originalUrl].GetImportLocation();
                Boolean toOutOfPlaceTgt = destPrefixPresent;

                CVSPLogger.Debug(s, "Processing - OriginalUrl[{0}], StagedFilesPath[{1}]", originalUrl, dir);

                if (toOutOfPlaceTgt)
                {
                    // A destination equal to the web's own URL is handled as in place.
                    if (destWeb == originalUrl)
                    {                        
                        CVSPLogger.Debug(s, "Requested restore to same path - converted to in-place");
                        toOutOfPlaceTgt = false;
                    }
                    else
                    {
                        string targetWeb = destWeb.Substring(destSiteCollection.Length);
                        CVSPLogger.Debug(s, "Out of place - target Web [{0}]", targetWeb);

                        targetWeb = targetWeb.TrimEnd(new char[] { '/' });    // Allow for http://site/sub/ and http://site/sub
                        if (targetWeb.Length > 0 && false == originalUrl.EndsWith(targetWeb))
                        {
                            CVSPLogger.Debug(s, "Failing job - renaming Web not supported");
                            return false;
                        }

                        CVSPLogger.Debug(s, "Out of place - restoring to [{0}]", originalUrl);
                    }
                }
                else
                {
                    CVSPLogger.Debug(s, "Restoring url [{0}] in place", originalUrl);
                }


                string targetUrl = originalUrl;
                if (toOutOfPlaceTgt)
                {
                    targetUrl = destWeb;
                }

                CVSPLogger.Debug(s, "DestinationUrl [{0}]", targetUrl);

                // Imports the staged folder into the chosen URL; the out-of-place flag tells the
                // import that the target differs from the source.
                if (m_contentDeployment.ImportSite(targetUrl, dir, toOutOfPlaceTgt, freshSource))
                {
                    CVSPLogger.Debug(s, "Total imported objs {0}", m_contentDeployment.GetImportedObjects().Count);
                    CVSPLogger.Debug(s, "Total failed objs {0}", m_contentDeployment.GetFailedObjects().Count);

                    /* success! */
                }
                else
                {
                    CVSPLogger.Error(s, "Error Importing site [{0}] from [{1}]", originalUrl, dir);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Opens the export reader over the file list that Backup built, so Backup must come first.
        /// The path argument is only logged. Replacing m_currentPath with a new default path means
        /// GetNextForBackup no longer works from the web that Backup set. Setting the BACKUP mode
        /// makes Close close this reader.
        /// </summary>
        public override bool OpenForBackup(String spPathStr)
        {
            string s = "OpenForBackup";
            CVSPLogger.DebugLow(s, "Open - Path: [{0}]", spPathStr);

            if (false == m_exportReader.Open(m_siteFiles.ToArray()))
                return false;

            m_currentPath = new CVSPPath();

            m_mode = RALNEREXSiteServerMode.BACKUP;

            return true;
        }

        /// <summary>
        /// If an item is still open, it is closed first. A path without a web is rejected. The
        /// web's import writer is taken from the map or created with the staging folder that
        /// GenerateStageLocation gives, and it is then opened on the item's sub-path. The current
        /// item, mode and writer change only after that open succeeds, and exceptions give false.
        /// </summary>
        public override bool OpenForRestore(String spPathStr)
        {
            string s = MethodBase.GetCurrentMethod().Name;

            try
            {
                CVSPLogger.Debug(s, "Opening Path - [{0}]", spPathStr);

                if (m_currentItemPath != null)
                {
                    CVSPLogger.error("Attempting to open [{0}] when [{1}] is still open", spPathStr, m_currentItemPath.GetSPPath());
                    Close();
                }

                CVSPLogger.DebugLow(s, "Opening [{0}]", spPathStr);
                CVSPPath spPath = new CVSPPath(spPathStr);
                if (spPath.GetWeb().Length == 0)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "No web for [{0}]", spPathStr);
                    return false;
                }

                CVSPImportWriter importWriter = GetImportWriterFromMap(spPath);
                if (importWriter == null)
                {
                    string dir = GenerateStageLocation(spPath, GetStagingDir());
                    importWriter = new CVSPImportWriter(dir);
                    AddImportWriterToMap(spPath, importWriter);
                }

                if (false == importWriter.Open(spPath.GetSubPath()))
                    return false;

                m_currentItemPath = spPath;
                m_mode = RALNEREXSiteServerMode.RESTORE;
                m_importWriter = importWriter;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(s, "Exception opening for restore - [{0}]", e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keyed by the path's web URL; Dictionary.Add throws if that web already has a writer, so
        /// callers look it up first.
        /// </summary>
        private void AddImportWriterToMap(CVSPPath spPath, CVSPImportWriter importWriter)
        {
            string web = spPath.GetWeb();
            lock (m_importSiteMapLock)
            {
                m_importSiteMap.Add(web, importWriter);
            }
        }

        /// <summary>
        /// Returns null when no writer exists yet for the path's web.
        /// </summary>
        private CVSPImportWriter GetImportWriterFromMap(CVSPPath spPath)
        {
            CVSPImportWriter importWriter = null;
            string web = spPath.GetWeb();
            lock (m_importSiteMapLock)
            {
                m_importSiteMap.TryGetValue(web, out importWriter);
            }
            return importWriter;
        }

        /// <summary>
        /// Removing an absent URL does nothing.
        /// </summary>
        private void RemoveExportFromMap(String url)
        {
            lock (m_exportedSiteMapLock)
            {
                m_exportedSiteMap.Remove(url);
            }
        }        

        #endregion MileRelRestore

        #region MileRelReadWrite

        /// <summary>
        /// A new 131072-byte buffer is allocated on every call and passed by ref, so the export
        /// reader fills it or may replace it. The reader supplies the type, name and size.
        /// Exceptions are logged, stored as the last error, and give false.
        /// </summary>
        public override bool Read(out Int32 bufferType, out String bufferName, out Int32 bufferSize, out Byte[] buffer)
        {
            bufferType = 0;
            bufferName = "";
            bufferSize = 0;
            buffer = null;

            try
            {
                buffer = new byte[131072];
                if (false == m_exportReader.Read(out bufferType, out bufferName, out bufferSize, ref buffer))
                    return false;

                CVSPLogger.debugLow("Read - [Type:{0},Name:{1},Size:{2}]", bufferType, bufferName, bufferSize);
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception reading - [{0}]", e.ToString());
                SetLastError(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Casts the integer type to CVSPBufferType and passes the buffer to the writer set by the
        /// last successful OpenForRestore.
        /// </summary>
        public override bool Write(Int32 bufferType, String bufferName, Int32 bufferSize, Byte[] buffer)
        {
            try
            {
                CVSPLogger.debugLow("Write - [Type:{0},Name:{1},Size:{2}]", bufferType, bufferName, bufferSize);
                if (false == m_importWriter.Write((CVSPBufferType)bufferType, bufferName, bufferSize, buffer))
                    return false;

                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception writing - [{0}]", e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Releases whatever the last open acquired, chosen by m_mode; with INVALID it does
        /// nothing, and it returns true whatever the outcome.
        /// </summary>
        public override bool Close()
        {
            switch (m_mode)
            {
                case RALNEREXSiteServerMode.BACKUP:
                    m_exportReader.Close();
                    break;
                case RALNEREXSiteServerMode.RESTORE:
                    m_importWriter.Close();
                    break;
            }

            return true;
        }

        #endregion MileRelReadWrite

        #endregion MileRelMethods

        #region RALNEREXSiteServerMethods

        /// <summary>
        /// The literal "\MB" is returned unchanged. Any other input is decoded as a SharePointItem
        /// XML message and its content path is returned. A decode failure is logged and gives an
        /// empty string.
        /// </summary>
        public override String GetContentPath(String spPathXml)
        {
            String ret = "";
            try
            {
                if (spPathXml == "\\MB")
                    return "\\MB";
                EVGuiMsg.SharePointItem spItem = new EVGuiMsg.SharePointItem();
                spItem = (EVGuiMsg.SharePointItem)XmlManagedMsg.XMLDecoder.ReadXml(spPathXml, spItem);
                ret = spItem.contentPath;
            }
            catch (Exception e)
            {
                CVSPLogger.Error("GetContentPath", "Exception Getting ContentPath - {0}",
                    e.Message);
            }
            return ret;
        }

        #endregion RALNEREXSiteServerMethods
    }
}
