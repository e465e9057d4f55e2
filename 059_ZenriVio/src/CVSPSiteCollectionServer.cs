/*
 * Backs up SharePoint site collections into staged files on a network share and restores them from
 * such files. On backup, PreBackup runs the platform's site collection backup into a staged file,
 * optionally write-locking the site around it. Backup then records the path, GetNextForBackup
 * reports it once, and OpenForBackup opens the staged file. Read emits a serialized property
 * buffer followed by file chunks, and Close and PostBackup end the cycle. On restore, Write
 * rebuilds the property record and staged file, and Close files both under the item path.
 * PostRestore then walks those entries, validating destination and content database and either
 * overwriting an existing site collection or creating one first. The calls share the current-path,
 * stream, file-name, mode and host-header fields, so they must run in these orders.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using DalriNia;
using MileRelInterfaceNamespace;
using CVSPUtilsNamespace;
using System.Xml.Serialization; // For Serialization
using System.Xml;
using EVGuiMsg;
using XmlManagedMsg;
using TMMsgMsg;
using System.Linq;

namespace ZenriVio
{
    /// <summary>
    /// The server class that backs up SharePoint data.
    /// </summary>
    public class CVSPSiteCollectionServer : MileRel
    {
        #region Private Attributes

        /// <summary>
        /// Template name passed to Sites.Add, used only when RestoreToNewSite creates a host-named
        /// site collection.
        /// </summary>
        const string                    m_sTemplate_c = "STS#0";
        /// <summary>
        /// Language identifier passed to Sites.Add together with the template, again only for
        /// host-named creation.
        /// </summary>
        const uint                      m_nLanguage_c = (uint)1033;

        /// <summary>
        /// OpenForBackup and OpenForRestore set the mode, and Close reads it to choose its cleanup
        /// and then resets it to INVALID; in INVALID mode Close does nothing.
        /// </summary>
        private enum CVSPSiteCollectionServerMode
        {
            INVALID = 0,
            BACKUP = 1,
            RESTORE = 2
        }

        /// <summary>
        /// Filled by GetSiteProperties during backup and by SetSiteProperties when a ROOT buffer
        /// arrives on restore. In restore mode Close stores whatever instance is here under the
        /// item path, so the property buffer must be written before Close.
        /// </summary>
        private RALNEREXSiteCollectionProp m_siteProp;
        private CVSPSiteCollectionServerMode m_mode = CVSPSiteCollectionServerMode.INVALID;
        /// <summary>
        /// One scanner instance is shared by Scan, GetNextForScan, CheckIfObjectExists and the web
        /// application URL lookup in GetSiteProperties, so scan level and last error carry over
        /// between those calls.
        /// </summary>
        private CVSPScanner m_scanner = new CVSPScanner();

        /// <summary>
        /// Backup sets this, and GetNextForBackup, GetObjectInfo and OpenForBackup read it.
        /// OpenForBackup replaces it with an empty path, so the next GetNextForBackup sees IsEmpty
        /// and ends the enumeration after one object.
        /// </summary>
        private CVSPPath m_currentPath = null;
        /// <summary>
        /// Path of the item open for Read or Write. Read derives the buffer name from it, and Close
        /// uses it as the key in both restore maps.
        /// </summary>
        private CVSPPath m_currentItemPath = null;
        /// <summary>
        /// Opened for reading by OpenForBackup, created lazily by the first data buffer in Write
        /// during restore, and closed and cleared by Close.
        /// </summary>
        private FileStream m_currentItemFile = null;
        /// <summary>
        /// Full path of the staged file. On restore Close stores it as the value in
        /// m_restoreSiteMap, and PostBackup deletes that file unless files are kept, then clears
        /// the field.
        /// </summary>
        public string m_currentFileName = null;

        // Hook that decides when locking is required.
        protected ExecPreBackupActions m_delegatePreBackup = null; 

        /// <summary>
        /// Maps an item path to its staged file. Close adds entries in restore mode, and PreBackup
        /// adds them when unattached content databases are enabled. Dictionary.Add throws on a
        /// duplicate key, so the same path cannot be recorded twice. PostRestore iterates the keys.
        /// </summary>
        public Dictionary<string, string> m_restoreSiteMap = new Dictionary<string, string>();
        /// <summary>
        /// Keyed like m_restoreSiteMap. PostRestore indexes this map with every key of that map, so
        /// each key there needs an entry here or the lookup throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, RALNEREXSiteCollectionProp> m_restoreSitePropMap = new Dictionary<string, RALNEREXSiteCollectionProp>();
        /// <summary>
        /// When non-empty, ValidateWebApplication looks up this web application URL instead of the
        /// site URL. PostRestore sets it for each entry, from the metadata for in-place restores or
        /// from the destination for out-of-place ones.
        /// </summary>
        private string m_sHostHeaderWebApplication = "";
        /// <summary>
        /// Overwritten by every GetSiteCollection call and by PostRestore from the metadata.
        /// ValidateSite, RestoreToNewSite and RestoreSite read it, so it reflects whichever path
        /// was resolved last.
        /// </summary>
        private bool m_bHostHeaderSiteCollection = false;
        /// <summary>
        /// When true, PreBackup takes the site from GetSPSiteforUnattachedContentDb and records the
        /// staged file. PostRestore then returns on the first failed, skipped or newly created
        /// entry instead of moving on to the next.
        /// </summary>
        public bool m_bUnattachedContentDBEnabled = false;

        #endregion Private Attributes

        #region MileRel Implementation

        /// <summary>
        /// All state comes from field initializers; nothing else is set up here.
        /// </summary>
        public CVSPSiteCollectionServer()
        {            
        }

        /// <summary>
        /// Initialize the Server
        /// </summary>
        /// <returns>true = success, false = failure</returns>
        public override bool Initialize()
        {
            CVSPLogger.Trace(MethodBase.GetCurrentMethod().Name, "CVSPSiteCollectionServer Initialized Successfully");
            // Installs the default pre-backup hook. PreBackup reinstalls it if it is still null,
            // so backup also works when Initialize was not called.
            m_delegatePreBackup = new ExecPreBackupActions(GetSiteCollectionForSnap);
            return true;
        }

        /// <summary>
        /// Gets the Site Collection
        /// </summary>
        /// <param name="spPath"></param>
        /// <returns></returns>
        protected string GetSiteCollection(CVSPPath spPath)
        {
            //if the site collection starts with http: or https:, then its a host named site collection
            if (spPath.GetSiteCollection().StartsWith("http:") || spPath.GetSiteCollection().StartsWith("https:"))
            {
                m_bHostHeaderSiteCollection = true;
                return spPath.GetSiteCollection();
            }
            else
            {
                m_bHostHeaderSiteCollection = false;
                //we have to be carefule with the absolute and the relative notations of webapp and site collection
                //for example http://foo/default.aspx and http://foo are the same but in SPPath it is interpreted as two different webapps
                return spPath.GetWebApp() + spPath.GetSiteCollection();
            }
        }

        /// <summary>
        /// Converts CVSP path to a string that can be used as a file / directory name
        /// </summary>
        /// <param name="spPath">The path</param>
        /// <returns>The converted item path</returns>
        private string GetConvertedUrl(CVSPPath spPath)
        {
            string spPathStr = GetSiteCollection(spPath);
            spPathStr = spPathStr.Replace('/', '_');
            spPathStr = spPathStr.Replace(':', '_');
            return spPathStr;
        }

        /// <summary>
        /// Generates file name to hold the site collection snapshot
        /// </summary>
        /// <param name="spPath">The path</param>
        /// <returns>unique file location</returns>
        protected string GenerateStageLocation(CVSPPath spPath, string parentFileLocation)
        {
            // The staged file goes directly under the parent folder; CreatePath is asked to make
            // sure that folder exists first.
            string fileLocation = parentFileLocation;
            fileLocation += "\\";

            // On success the converted name is appended to the folder. On failure the folder path,
            // ending in a backslash, is returned in place of a file path.
            if (CVSPUtils.CreatePath(fileLocation, false))
            {
                string fileName = GetConvertedUrl(spPath);
                fileName = fileName.Replace('/', '_');
                fileName = fileName.Replace(':', '_');
                fileLocation += fileName;
                return fileLocation;
            }
            else
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Creating Directory failed ");
                return fileLocation;
            }
        }

        /// <summary>
        /// Cleanup the server after a backup/restore operation
        /// </summary>
        /// <returns>true = success, false = failure</returns>
        public override bool CleanUp()
        {
            // delete the site collection snapshots that were created during backup
            string networkShareDir = GetNetworkShareDir();
            // Staged .cvf files are removed from the share unless the keep-staged-files setting is
            // on; the snapshot hook runs either way.
            if (!CVSPUtils.GetKeepStagedFiles())
                    CVSPUtils.CleanStagedFolder(networkShareDir, ".cvf");
            
            // Virtual hook; the base implementation is empty.
            DeleteSnapshots();

            return true;
        }

        /// <summary>
        /// Override point for snapshot cleanup; the base body does nothing.
        /// </summary>
        public virtual void DeleteSnapshots()
        {
            //if this is 2007 there will be no snapshots
        }

        /// <summary>
        /// Gets the Site Object information
        /// </summary>
        /// <param name="objectName">The name object</param>
        /// <param name="objectInfo">The object detail</param>
        /// <returns>true = success, false = failure</returns>
        public bool GetObjectInfo(out string objectName, ref CVSPObjectInfo objectInfo)
        {
            // Reads m_currentPath, so Backup must have set it. The SPSite is opened only for the
            // site-collection case and is disposed by the using block.
            string methodName = MethodBase.GetCurrentMethod().Name;
            
            objectName = m_currentPath.GetSPPath();

            CVSPLogger.DebugLow(methodName, "site object [{0}]", objectName);
            if (m_currentPath.IsSiteCollection())
            {
                using (SPSite curSite = new SPSite(GetSiteCollection(m_currentPath)))
                {
                    objectInfo.type = CVSPObjectType.OBJECT;
                    objectInfo.isParent = false;
                    // Usage.Storage is the site's storage figure, reported here as the object
                    // size.
                    objectInfo.size = (ulong)curSite.Usage.Storage;
                    objectInfo.modified = curSite.LastContentModifiedDate;
                    // The created field is also filled with the last content modified date, so
                    // created and modified are equal.
                    objectInfo.created = curSite.LastContentModifiedDate;
                    objectInfo.version = null;
                    objectInfo.owner = curSite.Owner.Name;
                    objectInfo.title = curSite.PortalName;
                    objectInfo.siteDbName = curSite.ContentDatabase.Name;
                }
                return true;
            }
            else
            {
                // Paths that are not site collections produce no object info and return false.
                CVSPLogger.Error(methodName, "Current path [{0}] is not a Site", objectName);
                return false;
            }
        }

        /// <summary>
        /// Prepare for a scan operation
        /// </summary>
        /// <param name="scanPath">The path to scan</param>
        /// <returns>true = success, false = failure</returns>
        public override bool Scan(String spPathXml, out object scanHandle)
        {
            // Parses the XML into a path, scans its children with the shared scanner, and hands
            // back the scanner's handle for GetNextForScan.
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Param: [{0}]", spPathXml);
            scanHandle = null;

            try
            {
                CVSPObject cvspPath = CVSPObject.GetSPObjectFromXml(spPathXml);
                // The scan level is set on the shared scanner before each Scan call here.
                m_scanner.SetScanLevel(CVSPBrowseLevel.CHILD_OBJECT);
                if (!m_scanner.Scan(cvspPath, out scanHandle))
                {
                    // Both the general and the scanner-specific errors are copied from the scanner
                    // so the caller sees why the scan failed.
                    SetLastError(m_scanner.GetLastError());
                    SetServerLastError(m_scanner.GetLastScannerError());
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                // Any exception is reported with the backup-failure message id and the exception
                // text as argument.
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);

                return false;
            }
        }

        /// <summary>
        /// Get the next SharePoint path to scan
        /// </summary>
        /// <param name="scanHandle">The scan handle</param>
        /// <param name="spPathStr">The returned scan path</param>
        /// <returns>true = success, false = failure</returns>
        public override bool GetNextForScan(object scanHandle, out string spPathStr)
        {
            // A null handle means no scan is in progress; returning false ends the caller's loop
            // at once.
            spPathStr = "";
            if (null == scanHandle)
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "End of Next");
                return false;
            }

            try
            {
                CVSPObject nextSpPath;
                // A false from the scanner marks the end of the children and is not treated as an
                // error.
                if (!m_scanner.GetNext(scanHandle, out nextSpPath))
                {
                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "End of Scanner GetNext");
                    return false;
                }
                // Each child is returned as XML so the caller can pass it back into Scan or the
                // backup calls.
                spPathStr = nextSpPath.SerialzeToXml();
                
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                return false;
            }
        }

        /// <summary>
        /// Check if an sp object exists
        /// </summary>
        /// <param name="spPath">The object path</param>
        /// <returns>true = success, false = failure</returns>
        public override bool CheckIfObjectExists(String spPathXml)
        {
            // Returns false only when the scanner reports failure or a FileNotFoundException is
            // thrown; any other exception yields true. The scan handle is discarded.
            try
            {
                // Clears earlier errors so that a false return carries only this check's message.
                ClearLastError();
                object scanHandle;
                CVSPObject cvspPath = CVSPObject.GetSPObjectFromXml(spPathXml);
                // Scan to check if it exists
                if (!m_scanner.Scan(cvspPath, out scanHandle))
                {
                    SetLastError(m_scanner.GetLastError());
                    return false;
                }
                return true;
            }
            catch (FileNotFoundException ex)
            {
                // Not-found is the one exception that counts as "does not exist".
                SetLastError(ex.Message);
                return false;
            }
            catch
            {
                // Other exceptions are ignored
                return true;
            }
        }

        /// <summary>
        /// Gets the Site properties into a buffer
        /// </summary>
        /// <param name="buffer">The buffer for the properties</param>
        /// <param name="bufferSize">The size of the buffer</param>
        /// <returns>The required buffer size</returns>
        public int GetSiteProperties(ref byte[] buffer, int bufferSize)
        {
            // Uses m_currentItemPath, so it is only valid after OpenForBackup. It serializes into
            // the caller's buffer and returns the byte count, or 0 on any failure, which Read
            // treats as failure. The bufferSize argument is not used; capacity comes from buffer
            // itself.
            try
            {
                using (SPSite site = new SPSite(GetSiteCollection(m_currentItemPath)))
                {
                    m_siteProp = new RALNEREXSiteCollectionProp();

                    // The host-header flag and web application URL travel with the backup so
                    // PostRestore can choose the web application and creation overload later.
                    m_siteProp.m_isHostHeader = site.HostHeaderIsSiteName;
                    m_siteProp.m_rootWebLcid = (uint)site.RootWeb.Locale.LCID;
                    m_siteProp.m_rootWebTitle = site.RootWeb.Title;
                    m_siteProp.m_rootWebDescription = site.RootWeb.Description;
                    m_siteProp.m_rootWebTemplate = site.RootWeb.WebTemplate;
                    m_siteProp.m_ownerLogin = site.Owner.LoginName;
                    m_siteProp.m_ownerEmail = site.Owner.Email;
                    m_siteProp.m_ownerName = site.Owner.Name;
                    // Host named site collection
                    if (site.HostHeaderIsSiteName)
                    {
                        // For host-named collections the owning web application's URL is stored,
                        // since the site URL alone does not identify it.
                        m_siteProp.m_shostheaderWebApp = m_scanner.GetSPWebApplicationUrl(site.WebApplication);
                    }
                    else
                        m_siteProp.m_shostheaderWebApp = "";

                    // Secondary users
                    if (null != site.SecondaryContact)
                    {
                        // Secondary contact fields are set only when a secondary contact exists;
                        // otherwise they keep the new object's defaults.
                        m_siteProp.m_secondaryUserLogin = site.SecondaryContact.LoginName;
                        m_siteProp.m_secondaryUserEmail = site.SecondaryContact.Email;
                        m_siteProp.m_secondaryUserName = site.SecondaryContact.Name;
                    }

                    // Database details
                    m_siteProp.m_contentDBServer = site.ContentDatabase.Server;
                    // Content database server and name are what PostRestore falls back to for an
                    // in-place restore when no new database is given.
                    m_siteProp.m_contentDBName = site.ContentDatabase.Name;

                    CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Login[{0}] Email[{1}] Name[{2}] DB[{3}]",
                        m_siteProp.m_ownerLogin,
                        m_siteProp.m_ownerEmail,
                        m_siteProp.m_ownerName,
                        m_siteProp.m_contentDBName);

                    XmlSerializer serializer = new XmlSerializer(typeof(RALNEREXSiteCollectionProp));
                    // A MemoryStream over an existing array cannot grow, so XML longer than the
                    // buffer throws NotSupportedException, which the catch turns into a return of
                    // 0.
                    MemoryStream stream = new MemoryStream(buffer, true);

                    // Serialize
                    serializer.Serialize(stream, m_siteProp);
                    // After serializing, Position equals the bytes written; a 2,000-byte XML
                    // document gives 2000.
                    int size = (int)stream.Position;

                    // Close stream
                    stream.Close();

                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Serialized Size [{0}]", size);
                    return size;
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                return 0;
            }
        }

        /// <summary>
        /// Called once per node before a backup operation
        /// </summary>
        /// <param name="spPathXml">The path to backup</param>
        /// <returns>true = success, false = failure</returns>
        public override bool PreBackup(string spPathXml)
        {
            // Declared outside the try so the finally block can dispose it on every exit path.
            SPSite site = null;
            try
            {
                string destPathStr = "";
                // Only site-collection paths are backed up here; any other path falls through and
                // returns true without doing anything.
                string spSrcPathStr = GetContentPath(spPathXml);

                CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Path: [{0}]", spSrcPathStr);

                CVSPPath spPath = new CVSPPath(spSrcPathStr);
                ClearLastError();
                
                if (spPath.IsSiteCollection())
                {
                    // Staged file path under the network share; OpenForBackup later regenerates
                    // the same path to read it.
                    string spSrc = GenerateStageLocation(spPath, GetNetworkShareDir());

                    CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "SiteCollection [{0}]", GetSiteCollection(spPath));
                    // In unattached mode the site comes from a virtual hook whose base returns
                    // null, so the base class fails this step with false.
                    if (m_bUnattachedContentDBEnabled)
                        site = GetSPSiteforUnattachedContentDb(spPath.GetSiteCollection());
                    else
                        site = new SPSite(GetSiteCollection(spPath));
                    if (null == site)
                    {
                        return false;
                    }

                    // Recreates the default hook when Initialize was not called first.
                    if (null == m_delegatePreBackup)
                        m_delegatePreBackup = new ExecPreBackupActions(GetSiteCollectionForSnap);

                    bool issnapenabled = false;

                    //issnapenabled can be specified in the subassociate of the backup computer association however the default behavior is to set it to false
                    SPSiteCollection spSites = m_delegatePreBackup(site, out issnapenabled);

                    // Locking is opt-in through this property, which defaults to false.
                    bool bForceLockReleaseItem = GetProperty("ForceLockReleaseItem", false);

                    // The site is write-locked only when locking is forced and no snapshot is
                    // used; the finally block tests the same condition, so every lock is matched
                    // by an unlock.
                    if (bForceLockReleaseItem && !issnapenabled)
                    {
                        CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Locking Site - Url [{0}], for write operations", site.Url);
                        site.WriteLocked = true;
                    }

                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Backup Site - Url [{0}], Location [{1}]", site.Url, spSrc);

                    // For MPSS/cross Farm scenarios got a valid site collection from a different farm need 
                    // the server relative url from the SPW farm to backup the site collection, so writing the correct url
                    // to the backup file.
                    destPathStr = site.HostHeaderIsSiteName ? site.Url : site.ServerRelativeUrl;

                    try
                    {
                        // The third argument allows overwriting, so an existing staged file from
                        // an earlier run is replaced.
                        spSites.Backup(destPathStr, spSrc, true);

                        CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Successful site backup - ID [{0}], Relative Url [{1}]", site.ID, destPathStr);
                    }
                    finally
                    {
                        // This unlock runs whether Backup returns normally or throws.
                        if (bForceLockReleaseItem && !issnapenabled)
                        {
                            // Unlocks even when Backup throws, so a failed backup does not leave
                            // the site write-locked.
                            site.WriteLocked = false;
                        }
                    }

                    // Records path to staged file so a PostRestore on this instance can restore
                    // from it.
                    if (m_bUnattachedContentDBEnabled)
                        m_restoreSiteMap.Add(spSrcPathStr, spSrc);
                }
            }
            catch (System.Threading.ThreadAbortException tAbort)
            {
                // A thread abort is caught separately so it can be reported with the
                // backup-failure id.
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Thread Abort Exception - {0}", tAbort.ExceptionState);
                SetLastError(tAbort.Message);
                Addarguments(tAbort.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                // ResetAbort cancels the pending abort so the thread continues and this method
                // returns false instead of the abort being rethrown.
                System.Threading.Thread.ResetAbort();
                return false;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                // This message id receives two arguments, the exception text and a blank.
                Addarguments(" ");
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_PRE_BACKUP_FAILED);
                return false;

            }
            finally
            {
                // The site is disposed whether backup succeeded, failed or aborted.
                if (null != site)
                {
                    site.Dispose();
                    site.Close();
                }
            }
            // Also reached for non-site-collection paths, which count as success without any
            // backup.
            return true;
        }

        /// <summary>
        /// Backup a SharePoint path
        /// </summary>
        /// <param name="spPath">The path to backup</param>
        /// <returns>true = success, false = failure</returns>
        public override bool Backup(String spPathXml)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                ClearLastError();
                // Only records the path. The data was already staged by PreBackup, and
                // GetNextForBackup and OpenForBackup work from this field.
                string spSrcPathStr = GetContentPath(spPathXml);
                CVSPPath spPath = new CVSPPath(spSrcPathStr);
                m_currentPath = spPath;
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(methodName, "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                return false;
            }
        }

        /// <summary>
        /// Get the next SharePoint path to backup, with its info
        /// </summary>
        /// <param name="spPathStr">The object path</param>
        /// <param name="info">The object info</param>
        /// <returns>true = success, false = failure</returns>
        public override bool GetNextForBackup(out string spPathStr, out CVSPObjectInfo info)
        {
            // info always starts as a fresh object, so callers get defaults on every false return.
            spPathStr = "";
            info = new CVSPObjectInfo();
            try
            {
                ClearLastError();
                // A site collection yields its info once; after OpenForBackup empties
                // m_currentPath the empty branch ends the loop.
                if (m_currentPath.IsSiteCollection())
                {
                    if (!GetObjectInfo(out spPathStr, ref info))
                    {
                        CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Failed to get site object");
                        Addarguments("");
                        SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                        return false;
                    }
                    return true;
                }
                else if (m_currentPath.IsEmpty())
                {
                    CVSPLogger.Trace(MethodBase.GetCurrentMethod().Name, "Empty path - Reached the end");
                    return false;
                }
                else if (m_currentPath.IsWebApp())
                {
                    // A web application is only logged; it returns false without producing an
                    // object here.
                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Found a Web App - [{0}]", m_currentPath.GetSPPath());
                }
                else
                {
                    // Any other kind of path is logged as an error but reported only through the
                    // false return, with no message id set.
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Not a Site Path - [{0}]", m_currentPath.GetSPPath());
                }
                return false;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                return false;
            }
        }

        /// <summary>
        /// Called once per node after a backup operation
        /// </summary>
        /// <param name="spPath">The path to backup</param>
        /// <returns>true = success, false = failure</returns>
        public override bool PostBackup(string spPathXml)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                ClearLastError();
                // Decodes the path from the XML; the delete below works only from
                // m_currentFileName.
                string spSrcPathStr = GetContentPath(spPathXml);

                // Unless files are to be kept, the staged file read during this backup is removed
                // once the item is done.
                if (false == GetKeepFiles())
                {
                    // Delete the temporary files created during backup
                    if (File.Exists(m_currentFileName))
                    {
                        File.Delete(m_currentFileName);
                    }
                }

                // Cleared so the next item does not see this item's file name.
                m_currentFileName = null;

                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(methodName, "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                return false;
            }
        }

        /// <summary>
        /// Open an sp path for the purpose of backup, so that Read can be called
        /// </summary>
        /// <param name="spPathStr">The path</param>
        /// <returns>true = success, false = failure</returns>
        public override bool OpenForBackup(String spPathStr)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            CVSPLogger.DebugLow(methodName, "Open SP Path [{0}]", spPathStr);

            // Regenerates the name PreBackup used, so PreBackup must have staged this same path
            // under the same share folder.
            m_currentFileName = GenerateStageLocation(m_currentPath, GetNetworkShareDir());

            // An empty name is refused before any file access is attempted.
            if (string.IsNullOrEmpty(m_currentFileName))
            {
                CVSPLogger.Error(methodName, "Backup file name not set");
                Addarguments("");
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                return false;
            }

            try
            {
                // FileMode.Open requires the staged file to exist; a missing file throws and is
                // reported as a backup failure.
                m_currentItemFile = new FileStream(m_currentFileName, FileMode.Open);
                // Reset so the first Read of this item sends the metadata buffer before any file
                // data.
                bRead = false;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(methodName, "Exception [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                return false;
            }

            // The path moves to m_currentItemPath for Read and Close, and m_currentPath is emptied
            // so GetNextForBackup stops after this item.
            m_currentItemPath = m_currentPath;
            m_currentPath = new CVSPPath();
            // BACKUP mode tells Close to close the staged file stream.
            m_mode = CVSPSiteCollectionServerMode.BACKUP;
            return true;
        }

        
        /// <summary>
        /// False until the metadata buffer of the open item has been sent; OpenForBackup resets it.
        /// </summary>
        private bool bRead = false;

        /// <summary>
        /// Read a buffer for the opened SP path
        /// </summary>
        /// <param name="bufferType">The type of buffer</param>
        /// <param name="bufferName">The name of the buffer</param>
        /// <param name="bufferSize">The size of the buffer</param>
        /// <param name="buffer">the read data</param>
        /// <returns>true = success, false = unknown failure</returns>
        public override bool Read(out int bufferType, out string bufferName, out int bufferSize, out byte[] buffer)
        {
            bufferType = 0;
            bufferName = "";
            bufferSize = 0;
            buffer = null;

            try
            {
                // A new 128 KiB (131072-byte) buffer is allocated on every call.
                buffer = new byte[131072];

                // First call of an item: the serialized site properties are sent as a ROOT buffer
                // named after the property class, for example 2,000 bytes with size 2000.
                if (false == bRead)
                {
                    // Metadata
                    bufferSize = GetSiteProperties(ref buffer, buffer.Length);
                    // A zero size means serializing failed; the error details were already set by
                    // GetSiteProperties.
                    if (0 == bufferSize)
                        return false;
                    bufferName = m_siteProp.GetType().Name;
                    bufferType = (int)SPObjectType.ROOT;
                    bRead = true;
                }
                else
                {
                    // Later calls return file chunks of at most 131072 bytes. A 300,000-byte file
                    // gives 131072, 131072 and 37856, then 0. At end of file the call still
                    // returns true with size 0, type 0 and an empty name, so the caller must stop
                    // on size 0.
                    bufferSize = m_currentItemFile.Read(buffer, 0, buffer.Length);
                    if (0 < bufferSize)
                    {
                        bufferType = (int)SPObjectType.CVF_FILE;
                        // The chunk name is the converted URL; Write uses it as the file name
                        // inside the share on restore.
                        bufferName = GetConvertedUrl(m_currentItemPath);
                    }
                }

                CVSPLogger.debugLow("Read - [Type:{0},Name:{1},Size:{2}]", bufferType, bufferName, bufferSize);
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                return false;
            }
        }

        /// <summary>
        /// Restore-side counterpart of GetSiteProperties; Write calls it for ROOT buffers.
        /// </summary>
        public bool SetSiteProperties(byte[] buffer, int bufferSize)
        {
            try
            {
                // Only the first bufferSize bytes of the array are read.
                XmlSerializer serializer = new XmlSerializer(typeof(RALNEREXSiteCollectionProp));
                MemoryStream stream = new MemoryStream(buffer, 0, bufferSize);

                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // Prohibit makes a DTD in the input raise an exception, and the null resolver
                // stops any external resources from being fetched while parsing.
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(stream, readerSettings))
                {
                    // The parsed record replaces m_siteProp, which Close then stores under the
                    // current restore path.
                    m_siteProp = (RALNEREXSiteCollectionProp)serializer.Deserialize(reader);
                }

                // Close stream
                stream.Close();

                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "MetaData - BufferSize[{0}] ownerLogin[{1}]", bufferSize, m_siteProp.m_ownerLogin);
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_BACKUP);
                return false;
            }
        }

        /// <summary>
        /// Prepare for a restore operation
        /// </summary>
        /// <param name="spSrcPathStr">The source path to restore</param>
        /// <returns>true = success, false = failure</returns>
        public override bool PreRestore(String spSrcPathStr)
        {
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "SRC Path - [{0}]", spSrcPathStr);
            // The path is parsed and then discarded; this step always returns true.
            CVSPPath tempSpPath = new CVSPPath(spSrcPathStr);

            return true;
        }

        /// <summary>
        /// Restore a SharePoint path
        /// </summary>
        /// <param name="spPath">The path to restore</param>
        /// <returns>true = success, false = failure</returns>
        public override bool Restore(String spPath)
        {
            // Only logs; the restore itself happens in PostRestore after all items have been
            // written and closed.
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Restore Path - [{0}]", spPath);
            return true;
        }

        /// <summary>
        /// Opens a path for restore, so that Write can be called
        /// </summary>
        /// <param name="spPathStr">The path</param>
        /// <returns>true = success, false = failure</returns>
        public override bool OpenForRestore(String spPathStr)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                CVSPLogger.DebugLow(methodName, "Open path [{0}]", spPathStr);
                // An item that is still open is only logged; the new path replaces it.
                if (null != m_currentItemPath)
                {
                    CVSPLogger.Error(methodName, "Attempting to open [{0}] when [{1}] is still open", spPathStr, m_currentItemPath.GetSPPath());
                }

                // Restore mode makes Close record this path, its staged file and its properties
                // for PostRestore.
                m_currentItemPath = new CVSPPath(spPathStr);
                m_mode = CVSPSiteCollectionServerMode.RESTORE;
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(methodName, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                return false;
            }
        }

        /// <summary>
        /// Works out the target path for one restore entry. bOutOfPlace is true when PostRestore
        /// got a non-empty destination; in that case the destination decides the target, otherwise
        /// the source path is used.
        /// </summary>
        private bool ValidateSite(string spSitePath, string destinationSite,bool bOutOfPlace, out CVSPPath spPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            spPath = null;

            if (bOutOfPlace)
            {
                // The destination is prefixed with a backslash so it parses in the same path form
                // as the source paths.
                CVSPPath tempSpPath = new CVSPPath("\\" + destinationSite);

                CVSPLogger.Debug(methodName, "Restoring Site collection out of place");

                // If restore to Web App, create a site collection
                if (!tempSpPath.IsSiteCollection())
                {
                    if (tempSpPath.IsWebApp())
                    {
                        // Restoring into a web application keeps the source's site collection part
                        // and appends it after a backslash to the destination web application
                        // path.
                        CVSPPath spObpPath = new CVSPPath(spSitePath);
                        string spOofPath = tempSpPath.GetSPPath();    
                        //Does not allow restore to host headers extended web applicaiton for os site collection restores.
                        if(m_bHostHeaderSiteCollection)
                        {
                            // A host-named collection cannot be restored into a web application
                            // this way; the destination must be the host-named site collection
                            // itself.
                            CVSPLogger.Error(methodName, "SP Path [{0}] - For  Host Named Sitecollection Out of Place Restore Please enter the host named site collection in dest path.",
                                                        destinationSite);

                            OnRestoreObjectFailed(destinationSite, "For  Host Named Sitecollection Out of Place Restore Please enter the host named site collection in dest path.");

                            return false;
                        }
                        spOofPath += "\\" + spObpPath.GetSiteCollection();

                        spPath = new CVSPPath(spOofPath);
                    }
                }
                else
                {
                    // A destination that is already a site collection is used as it stands.
                    spPath = new CVSPPath(tempSpPath.GetSPPath());
                    CVSPLogger.Error(methodName, "Restoring Site collection out of place to {0}", tempSpPath.GetSPPath());
                }
            }
            else
            {
                // In place: the source path from the map key is the target.
                spPath = new CVSPPath(spSitePath);
                CVSPLogger.Debug(methodName, "Inplace restore of Site collection {0}", spPath.GetSiteCollection());
            }

            try
            {
                // If the destination was neither site collection nor web application, spPath is
                // still null, so this call throws and the catch reports a restore failure.
                if (!spPath.IsSiteCollection())
                {
                    CVSPLogger.Error(methodName, "SP Path [{0}] - Not a Site collection", spPath.GetSPPath());
                    OnRestoreObjectFailed(spPath.GetSPPath(),"Not a valid Site Collection");
                    return false;
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(methodName, "FAILED Site collection restore [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Called once per node after a restore operation
        /// </summary>
        /// <param name="spDestPathStr">The path to restore</param>
        /// <returns>true = success, false = failure</returns>
        public override bool PostRestore(string spDestPathStr) 
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            // Decodes the destination; an empty result means an in-place restore.
            spDestPathStr = GetContentPath(spDestPathStr);

            CVSPLogger.DebugLow(methodName, "Destination Path - [{0}]", spDestPathStr);

            bool newSite = false;

            // A non-empty destination turns on out-of-place handling in ValidateSite and the
            // database lookup below.
            bool isValidDestination = spDestPathStr.Length > 0;

            // Overwrite is chosen by a case-insensitive match of the restore option against the
            // OVERWRITE name; it is recomputed for each entry.
            bool bOverWrite = (string.Compare(CVSPRestoreOptionType.OVERWRITE.ToString(),GetRestoreOption(), true) == 0);
            
            CVSPLogger.Debug(methodName, "Overwrite [{0}]", bOverWrite);

            //Default DBServer  and DBName
            string dbServerName = "";
            string dbName = "";
            string newsitecollectionname = "";
            //location of the user to whome the ownership has to be assigned to if there is no owner on destination.
            string owneremail = "";

            // Each restore-options XML entry is decoded in turn; non-empty fields override earlier
            // ones, so the last non-empty value of each field wins.
            ArrayList restoreOptions = GetPropertyList("RestoreOptionsXML");
            for (int nRestoreOption = 0; nRestoreOption < restoreOptions.Count; nRestoreOption++)
            {
                SharePointMetaData md = new SharePointMetaData();
                XmlManagedMsg.XMLDecoder.ReadXml(restoreOptions[nRestoreOption].ToString(), md);

                if(!(string.IsNullOrEmpty(md.newDatabaseServerName)))
                    dbServerName = md.newDatabaseServerName;
                if(!(string.IsNullOrEmpty(md.newDatabaseName)))
                    dbName = md.newDatabaseName;
                if(!(string.IsNullOrEmpty(md.newName)))
                    newsitecollectionname = md.newName;

                // A credential user name becomes the owner login for new sites, replacing the
                // login recorded in the backup metadata.
                if(md.credentials != null      &&
                    ( !(string.IsNullOrEmpty(md.credentials.userName))))
                    owneremail = md.credentials.userName;
            }

            // Whitespace is trimmed so a blank-padded option counts as empty in the checks below.
            dbServerName = dbServerName.Trim();
            dbName = dbName.Trim();
            string userLoginName = "";
            string userEmail = "";
            string sDestDBName = "";
            string sDestDBServer = "";

            ClearLastError();

            // The total is the number of recorded entries; the restored counter goes up at the
            // start of each entry, before its outcome is known.
            m_totalobjectstoberestored = m_restoreSiteMap.Keys.Count();


            foreach (string sSiteCollectionRelativeUrl in m_restoreSiteMap.Keys)
            {
                m_objectsrestored++;
                newSite = false;
                // Overwrite and newSite are reset per entry so one entry's outcome does not carry
                // into the next.
                bOverWrite = (string.Compare(CVSPRestoreOptionType.OVERWRITE.ToString(),GetRestoreOption(), true) == 0);

                // Metadata
                string sFileLocation = m_restoreSiteMap[sSiteCollectionRelativeUrl];
                //gets the site properties
                //site collection properties including web application. the web Application can be different while restoring a site
                //in that case we build the backup once again for out of place restore
                RALNEREXSiteCollectionProp siteProp = m_restoreSitePropMap[sSiteCollectionRelativeUrl];

                // The override from the options is used if present, otherwise the owner login
                // saved in the metadata.
                userLoginName = String.IsNullOrEmpty(owneremail) ? siteProp.m_ownerLogin : owneremail;
                userEmail = siteProp.m_ownerEmail;
                // Host-header state comes from the entry's metadata and drives ValidateSite,
                // ValidateWebApplication, RestoreToNewSite and RestoreSite for this entry.
                m_sHostHeaderWebApplication = siteProp.m_shostheaderWebApp;
                m_bHostHeaderSiteCollection = siteProp.m_isHostHeader;

                
                CVSPPath spPath;

                // An invalid target skips this entry, or ends the whole call with false in
                // unattached mode.
                if (!ValidateSite(sSiteCollectionRelativeUrl, spDestPathStr, isValidDestination, out spPath))
                {
                    if (m_bUnattachedContentDBEnabled)
                        return false;
                    continue;
                }

                // In place: database name and server come from the options when given, otherwise
                // from the metadata.
                if (!isValidDestination)
                {
                    //For Host Header Site collection the webapp address in the metadata will be the combination of hostheader+':'+port
                    //In this scenario we will search across all the webapps for the hostheader requested if not found
                    //Fail.
                    sDestDBName = string.IsNullOrEmpty(dbName) ? siteProp.m_contentDBName : dbName;
                    // Same rule for the server: the option wins when non-empty, else the server
                    // saved in the backup.
                    sDestDBServer = string.IsNullOrEmpty(dbServerName) ? siteProp.m_contentDBServer: dbServerName;
                }
                else
                {
                    // Out of place: the destination's web application becomes the lookup target
                    // for ValidateWebApplication.
                    CVSPPath cvspSite = new CVSPPath("\\" + spDestPathStr);
                    m_sHostHeaderWebApplication = cvspSite.GetWebApp();
                    if (string.IsNullOrEmpty(dbName) || string.IsNullOrEmpty(dbServerName))
                    {//For a webApp get the contentDBName and Server Name from the webApplication object
                        // If either database value is missing, both are replaced by the web
                        // application's first content database. The results are written back into
                        // dbName and dbServerName, so later entries reuse them.
                        bool dbExists = GetDBandServer(GetSiteCollection(spPath), out dbName, out dbServerName);

                        if (!dbExists)
                        {
                            // A missing content database is reported as a failure for this entry,
                            // but processing continues with the empty names.
                            String failureMessage = "Could not locate content database for web app " + cvspSite;
                            SetLastError(failureMessage);
                            Addarguments(failureMessage);
                            SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                            OnRestoreObjectFailed(spPath.GetSPPath(), failureMessage);
                        }
                    }

                    sDestDBName = dbName;
                    sDestDBServer = dbServerName;
                }

                // Logs the database and server chosen for this entry before the existing-site
                // check.
                CVSPLogger.Debug(methodName, "Using Database {0} from DatabaseServer {1}", sDestDBName, sDestDBServer);
                try
                {
                    // Opening a site that does not exist throws FileNotFoundException, which the
                    // catch below treats as "create a new site".
                    using (SPSite curSite = new SPSite(GetSiteCollection(spPath)))
                    {
                        string siteAddress = curSite.Url;
                        if (spPath.GetSiteCollection() == "/")
                            siteAddress += "/";
                        // Checked before the existing-site branch is entered.
                        if (null != curSite)
                        {
                            //For Site collection only if the url requested and the site url retrived from the scanned path match ..go thru the overwrite logic 
                            if (GetSiteCollection(spPath) == siteAddress)
                            {
                                //validate database and db server
                                //The webApplication may not be the same while restoring to a site collection. 
                                if (!ValidateDatabaseServer(GetSiteCollection(spPath), sDestDBServer, sDestDBName))
                                {
                                    // Database validation failed for the existing site: the entry
                                    // fails and is skipped, or the call returns false in
                                    // unattached mode.
                                    OnRestoreObjectFailed(spPath.GetSPPath(), "Failed to Restore Site collection");
                                    if (m_bUnattachedContentDBEnabled)
                                        return false;
                                    continue;
                                }

                                // Site collection exist, overwrite?
                                newSite = true;

                                // newSite is true here, so the create step below is skipped for
                                // this existing site; without overwrite it is only reported as
                                // skipped.
                                if (!bOverWrite)
                                {
                                    CVSPLogger.Debug(methodName, "Overwrite is required to restore to existing Site collection [{0}]", curSite.Url);
                                    OnRestoreObjectSkipped(curSite.Url);
                                    if (m_bUnattachedContentDBEnabled)
                                    {
                                        // In unattached mode a skip ends the call with success and
                                        // raises the skipped flag.
                                        m_skippedObject = true;
                                        return true;
                                    }
                                    continue;
                                }
                                else
                                {
                                    CVSPLogger.Debug(methodName, "Restoring to the Site collection {0}", GetSiteCollection(spPath));
                                    // Existing site plus overwrite: restore straight over it into
                                    // the chosen database.
                                    bool result = RestoreSite(GetSiteCollection(spPath), sFileLocation, sDestDBServer, sDestDBName, bOverWrite);
                                    if (result)
                                    {
                                        CVSPLogger.Debug(methodName, "Site collection restored successfully");
                                        OnRestoreObjectSucceeded(spPath.GetSPPath());
                                    }
                                    else
                                    {
                                        CVSPLogger.Debug(methodName, "Failed to Restore Site collection");
                                        OnRestoreObjectFailed(spPath.GetSPPath(), "Failed to Restore Site collection");
                                    }
                                }
                            }       // SiteUrl match
                        }
                    }
                }
                catch (Exception ex) // Site does not exists
                {
                    // Site not found: only the database is validated here; the entry then falls
                    // through to RestoreToNewSite because newSite is false.
                    if (ex is System.IO.FileNotFoundException)
                    {
                        CVSPLogger.Debug(methodName, "Site does not exist");
                        //validate database and db server
                        //The webApplication may not be the same while restoring a site collection. 
                        if (!ValidateDatabaseServer(GetSiteCollection(spPath), sDestDBServer, sDestDBName))
                        {
                            // Invalid database for a new site: the entry fails and is skipped, or
                            // the call returns false in unattached mode.
                            OnRestoreObjectFailed(spPath.GetSPPath(), "Failed to Restore Site collection");
                            if (m_bUnattachedContentDBEnabled)
                                return false;
                            continue;
                        }
                    }
                    else
                    {
                        // Any other exception fails the entry with a generic destination message
                        // and uses the pre-restore message id.
                        CVSPLogger.Error(methodName, "Exception [{0}]", ex.ToString());
                        SetLastError("Please select a valid Destination path");
                        Addarguments(ex.Message);
                        SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_PRE_RESTORE_FAILED);
                        OnRestoreObjectFailed(spPath.GetSPPath(), ex.Message);
                        if (m_bUnattachedContentDBEnabled)
                            return false;
                        continue;
                    }
                }

                

                // Logged again so the creation attempt shows which database it targets.
                CVSPLogger.Debug(methodName, "Using Database {0} from DatabaseServer {1}", sDestDBName, sDestDBServer);

                // Reached when the site does not exist, or opened to a different URL than
                // requested; it is created and then restored.
                if (!newSite)
                {
                    bool restoreResult = RestoreToNewSite(bOverWrite, spPath, sFileLocation, sDestDBServer, sDestDBName,
                            userEmail, userLoginName);
                    // In unattached mode the first created entry's result ends the call.
                    if (m_bUnattachedContentDBEnabled)
                        return restoreResult;
                }
            }

            // Entries that failed were reported one by one through the restore callbacks; the
            // method itself still returns true.
            return true;
        }

        /// <summary>
        /// Returns a dictionary containig content database and SQLServer that is associated with 
        /// an Application
        /// </summary>
        /// <param name="sRelativeurl"></param>
        /// <param name="DBName"></param>
        /// <param name="DBServerName"></param>
        /// <returns></returns>
        public bool GetDBandServer(string sRelativeurl, out string sDBName, out string sDBServername)
        {
            // Outputs start empty so callers get empty strings on every false return.
            sDBName = "";
            sDBServername = "";
            // Uses the host-header web application if one is set, otherwise the web application
            // owning the URL.
            SPWebApplication sWebApp = ValidateWebApplication(sRelativeurl);

            try
            {
                if (sWebApp == null)
                {
                    return false;
                }

                // There will be only one content database as we never restore out of place to an application with
                // more than one content database (because we restore the first one, All our customers in 2003 had
                // one application and 1 content database associated with that application, so no EV running with
                // more than one content database per application
                SPContentDatabase sDatabase = sWebApp.ContentDatabases[0];

                // DisplayName is used as the database name, and Server is the SQL server string
                // later split by GetSqlSeverAndInstance.
                sDBName = sDatabase.DisplayName;
                sDBServername = sDatabase.Server;

                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Restore to a new SiteCollection when the site collection does not exist
        /// </summary>
        /// <param name="bOverwrite">Will there be an overwrite</param>
        /// <param name="spPath">The SP path</param>
        /// <param name="currentFileName">The backup file</param>
        /// <param name="DBServerName">The SQL server name</param>
        /// <param name="DBName">The SQL database name</param>
        /// <param name="owneremail">The owner email address</param>
        /// <param name="ownername">The new owner's name</param>
        /// <returns></returns>
        public bool RestoreToNewSite(bool bOverwrite, CVSPPath spPath, string currentFileName, string newDbServerName, string newDbName,
                string owneremail, string ownername)
        {
            bool bRestore;
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // The site created below already exists when RestoreSite runs, so the restore must
                // overwrite it whatever the caller passed.
                bOverwrite = true;

                // If the lookup returns null, creation and restore are skipped and the method
                // still returns true.
                SPWebApplication webApp = SPWebApplication.Lookup(new Uri(spPath.GetWebApp()));

                if (null != webApp)
                {
                    CVSPLogger.Debug(methodName, "Creating a New Site collection - [{0}]", GetSiteCollection(spPath));

                    // As part of granular backup, the site collection does not exist when creating the site collection, add it with existing admin
                    SPSite newSite = null;

                    // Creation runs with elevated privileges; the delegate assigns the captured
                    // newSite variable.
                    SPSecurity.RunWithElevatedPrivileges(delegate()
                    {
                        // Path-based sites use the short Add overload, with ownername as owner
                        // login. Host-named sites use the full overload with empty title and
                        // description, the language and template constants, the same owner values
                        // reused as secondary contact, and the host-header flag.
                        if (!m_bHostHeaderSiteCollection)
                            newSite = webApp.Sites.Add(GetSiteCollection(spPath), ownername, owneremail);
                        else
                            newSite = webApp.Sites.Add(GetSiteCollection(spPath), "", "", m_nLanguage_c,
                                m_sTemplate_c, ownername, ownername, owneremail,
                                ownername, ownername, owneremail,
                                m_bHostHeaderSiteCollection);
                    });

                    // The new site is only needed as a restore target, so its object is released
                    // right away.
                    if (null != newSite)
                    {
                        newSite.Dispose();
                        newSite.Close();
                    }
                    else
                    {
                        CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Failed to create a New Site collection");
                        // No site object after Add counts as a failed creation for this entry.
                        OnRestoreObjectFailed(spPath.GetSPPath(), "Failed to create a New Site collection");
                        return false;
                    }

                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Restoring to the New Site collection {0}", GetSiteCollection(spPath));


                    // Restores over the newly created site into the chosen database.
                    bRestore = RestoreSite(GetSiteCollection(spPath), currentFileName, newDbServerName, newDbName, bOverwrite);
                    if (bRestore)
                    {
                        CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "New Site collection restored successfully");
                        OnRestoreObjectSucceeded(spPath.GetSPPath());
                    }
                    else
                    {
                        CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Failed to Restore Site collection");
                        OnRestoreObjectFailed(spPath.GetSPPath(), "Failed to Restore Site collection");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(methodName, "FAILED Site collection restore [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                OnRestoreObjectFailed(spPath.GetSPPath(), ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Override point for unattached content databases; the base returns null, which makes
        /// PreBackup fail in that mode.
        /// </summary>
        public virtual SPSite GetSPSiteforUnattachedContentDb(string sServerRelativeUrl)
        {
            return null;
        }

        /// <summary>
        /// Write a buffer for the opened SP path
        /// </summary>
        /// <param name="bufferType">The type of buffer</param>
        /// <param name="bufferName">The name of the buffer</param>
        /// <param name="bufferSize">The size of the buffer</param>
        /// <param name="buffer">The data to write</param>
        /// <returns>true = success, false = failure</returns>
        public override bool Write(int bufferType, string bufferName, int bufferSize, byte[] buffer)
        {
            // Restore-side counterpart of Read: one ROOT buffer with properties, then data buffers
            // appended to a staged file.
            try
            {
                CVSPLogger.debugLow("Write - [Type:{0},Name:{1},Size:{2}]", bufferType, bufferName, bufferSize);
                // Property buffers go to SetSiteProperties and are never written to the file.
                if (bufferType == (int)SPObjectType.ROOT)
                {
                    // Properties
                    return SetSiteProperties(buffer, bufferSize);
                }

                // The first data buffer of an item opens the file named by the buffer inside the
                // share; FileMode.Create truncates any existing file of that name.
                if (null == m_currentItemFile)
                {
                    string networkShareDir = GetNetworkShareDir();
                    string fileName = networkShareDir + "\\" + bufferName;
                    // Names resolving outside the share, such as "..\x", are rejected before any
                    // file is created.
                    if (!IsInsideFolder(networkShareDir, fileName))
                    {
                        CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Invalid buffer name - bufferName[{0}]", bufferName);
                        return false;
                    }
                    m_currentFileName = fileName;
                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Opening for write - [{0}]", m_currentFileName);
                    m_currentItemFile = new FileStream(m_currentFileName, FileMode.Create);
                }
                else if (!m_currentFileName.EndsWith(bufferName, StringComparison.OrdinalIgnoreCase))
                {
                    // Later buffers must carry the same name, checked as a case-insensitive suffix
                    // of the open file's path.
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Name mismatch - bufferName[{0}], currentFileName[{1}]",
                        bufferName, m_currentFileName);
                    return false;
                }

                // Writes exactly bufferSize bytes, appending to what earlier buffers wrote.
                m_currentItemFile.Write(buffer, 0, bufferSize);
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                return false;
            }
        }

        private static bool IsInsideFolder(string baseDir, string filePath)
        {
            // The trailing backslash stops share "C:\s" from matching "C:\s2\f". With base "C:\s"
            // and name "C:\s\..\t", the full path is "C:\t", which lacks the "C:\s\" prefix, so
            // the result is false.
            string fullBase = Path.GetFullPath(baseDir + "\\");
            string fullPath = Path.GetFullPath(filePath);
            // The length test also rejects a path equal to the share folder itself.
            return fullPath.Length > fullBase.Length &&
                   fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Close the opened path (end of work with this path)
        /// </summary>
        /// <returns>true = success, false = failure</returns>
        public override bool Close()
        {
            // Closing has no try block, so an exception in either branch reaches the caller.
            switch(m_mode)
            {
                case CVSPSiteCollectionServerMode.BACKUP:
                    CVSPLogger.DebugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Closing backup [{0}]", m_currentItemPath.GetSPPath());
                    // Backup mode: the staged file stream opened by OpenForBackup is closed and
                    // cleared.
                    m_currentItemFile.Close();
                    m_currentItemFile = null;
                    m_mode = CVSPSiteCollectionServerMode.INVALID;
                    break;
                case CVSPSiteCollectionServerMode.RESTORE:
                    if (null != m_currentItemPath)
                    {
                        CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Closing restore [{0}]", m_currentItemPath.GetSPPath());
                        // Restore mode: the item is recorded for PostRestore. Dictionary.Add
                        // throws if the same path was already closed once.
                        m_restoreSiteMap.Add(m_currentItemPath.GetSPPath(), m_currentFileName);
                        m_restoreSitePropMap.Add(m_currentItemPath.GetSPPath(), m_siteProp);
                        m_currentItemFile.Close();
                        m_currentItemFile = null;
                    }
                    else
                        CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Closing Restore - no path set");
                    // Mode is reset in both branches, so a second Close does nothing.
                    m_mode = CVSPSiteCollectionServerMode.INVALID;
                    break;
            }
            return true;
        }

        #endregion MileRel Implementation

        #region Specific Operations
        /// <summary>
        /// Default pre-backup hook: returns the web application's site collections and reports no
        /// snapshot, so PreBackup may lock the site.
        /// </summary>
        protected virtual SPSiteCollection GetSiteCollectionForSnap(SPSite spSite, out bool issnapenabled)
        {
            // Backup is invoked on the whole collection set of the site's web application, with
            // the site's URL picked out by PreBackup.
            SPSiteCollection spsites = spSite.WebApplication.Sites;

            issnapenabled = false;

            return spsites;
        }

        /// <summary>
        ///  Restores a site collection from a backup file
        /// </summary>
        /// <returns></returns>
        // Supports restore to a web application given as parameter
        public bool RestoreSite(string relateiveSiteUrl, string path, string dbserver, string dbname, bool overwrite)
        {
            string message;
            // Built before the try, so a relative or malformed URL throws to the caller instead of
            // returning false.
            Uri restoreAddr = new Uri(relateiveSiteUrl);

            try
            {
                // Check for dbserver and dsname selected
                // both parameters are not supplied it means restore site collection
                // either of the parameter specified it means out of place restore site collection
                if (string.IsNullOrEmpty(dbserver))
                {
                    // Without a server, the farm's default database instance is used and the
                    // database-name check below is skipped.
                    dbserver = SPWebService.ContentService.DefaultDatabaseInstance.NormalizedDataSource;
                }
                else if (string.IsNullOrEmpty(dbname))
                {
                    // A server without a database name returns false without any error message.
                    return false;
                }

                //Looksup for the web application based on the webapplication passed from the WebApplication
                SPWebApplication application = ValidateWebApplication(relateiveSiteUrl);

                // A failed web application lookup is reported with a restore-failure message.
                if (application == null)
                {
                    message = SPResource.GetString("WebApplicationLookupFailed", relateiveSiteUrl);
                    CVSPLogger.debug(MethodBase.GetCurrentMethod().Name, message);
                    SetLastError(message);
                    Addarguments(message);
                    SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                    return false;
                }

                SPSiteCollection sitecollections = null;

                // With a database name, the restore goes into that content database's sites; if
                // the database is not found, the web application's Sites are used instead.
                if (!string.IsNullOrEmpty(dbname))
                {
                    //This will give the content database with the specified name
                    //For host Named site collection the db and server name will not be available in the source path
                    //we have to locate the database from all the available databases
                    //GetContentDatabase Api locates the database and server for us
                    SPContentDatabase spDB = GetContentDatabase(application, dbserver, dbname);
                    if (spDB != null)
                        sitecollections = spDB.Sites;
                    else
                        //hostHeader site collection can reside in a different application over another.
                        //Get a new list of collections when we dont find the requested collection i.e., the webApp:8097
                        //webApp is not found.
                        sitecollections = application.Sites;
                }
                else
                {
                    // Without a database name, the web application's Sites take the restore.
                    sitecollections = application.Sites;
                }

                // The last argument tells Restore whether the URL is a host-named site collection,
                // taken from the host-header field.
                sitecollections.Restore(restoreAddr.OriginalString, path
                    , overwrite, m_bHostHeaderSiteCollection);

                //remove lock of overwrite is set
                SPSite site = new SPSite(relateiveSiteUrl);
                // Clears the write lock on the restored site so it can be edited.
                site.WriteLocked = false;
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                return false;
            }
        }

        /// <summary>
        ///  Requests the Content Database on the MOSS Farm, and if it exists on the SQLServer requested it 
        ///  then,returns True else Failes
        /// </summary>
        /// <returns></returns>
        public bool ValidateDatabaseServer(string sRelativeurl, string sDBServerName, string sDBName)
        {
            //If the Web Application is not Discovered or not sheduled for Sync operation the GetContentDatabase of this line
            //will error out
            SPWebApplication spWeb_Application = ValidateWebApplication(sRelativeurl);

            // Succeeds only when the web application is found and the named database is one of its
            // content databases.
            string message;

            if (spWeb_Application == null)
            {
                // A failed lookup sets a restore-failure message and returns false.
                message = SPResource.GetString("WebApplicationLookupFailed", sRelativeurl);
                CVSPLogger.debug(MethodBase.GetCurrentMethod().Name, message);
                SetLastError(message);
                Addarguments(message);
                SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                return false;
            }

            // GetContentDatabase itself sets the error messages when the server, instance or
            // database cannot be matched.
            SPContentDatabase spDB = GetContentDatabase(spWeb_Application, sDBServerName, sDBName);
            if (spDB == null)
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Failed to Restore Site collection");
                return false;
            }
            else
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Application {0} {1} {2}", sDBServerName, sDBName, sRelativeurl);

                return true;
            }
        }
        #endregion Specific Operations

        public SPWebApplication ValidateWebApplication(string strUrl)
        {
            // When the host-header web application is set, it is looked up in place of the web
            // application owning strUrl.
            string strWebAppUrlName = m_sHostHeaderWebApplication;

            // SPFarm.Local is null when this process is not on a farm server, so no lookup is
            // possible.
            if (SPFarm.Local == null)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, SPResource.GetString("OperationInvalidInRemoteFarm"));
                return null;
            }

            Uri uri = new Uri(strUrl);
            // Only http and https URLs are accepted.
            if (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, SPResource.GetString("InvalidSiteName", strUrl));
                return null;
            }

            if (string.IsNullOrEmpty(strWebAppUrlName))
                return SPWebApplication.Lookup(uri);

            // Looks up the host-header web application and then checks that one of its secure or
            // server bindings uses the same port as strUrl.
            Uri webAppaddress = new Uri(strWebAppUrlName);
            SPWebApplication webApp = SPWebApplication.Lookup(webAppaddress);
            if (webApp != null)
            {
                bool isHostHeaderValid = false;

                foreach (SPIisSettings iisSetting in webApp.IisSettings.Values)
                {
                    foreach (SPSecureBinding secureBinding in iisSetting.SecureBindings)
                    {
                        if (secureBinding.Port == uri.Port)
                        {
                            isHostHeaderValid = true;
                            break;
                        }
                    }
                    if (isHostHeaderValid)
                    {
                        break;
                    }
                    foreach (SPServerBinding binding in iisSetting.ServerBindings)
                    {
                        if (binding.Port == uri.Port)
                        {
                            isHostHeaderValid = true;
                            break;
                        }

                    }
                    if (isHostHeaderValid)
                    {
                        break;
                    }
                }

                // A port mismatch is only logged; the web application is still returned.
                if (!isHostHeaderValid)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, SPResource.GetString("HostHeaderDoesNotMatchWebAppPort"));
                }
            }
            return webApp;
        }

        public void GetSqlSeverAndInstance(string serverAndInstance, out string server, out string instance)
        {
            // "SQL01\INST" gives server "SQL01" and instance "INST"; "SQL01" or "SQL01\" give
            // instance "". Parts after a second backslash are ignored.
            string[] items = serverAndInstance.Split('\\');
            server = items[0];
            if (items.Length > 1)
            {
                instance = items[1];
                if (instance.Length == 0)
                {
                    instance = String.Empty;
                }
            }
            else
            {
                instance = String.Empty;
            }
        }

        public override string GetContentPath(String spPathXml)
        {
            //WebApp should be handled by MasterServer
            String spContentPath = "";
            try
            {       // Construct path from Corresponding XML string
                // The special path "\MB" is passed through unchanged.
                if (spPathXml == "\\MB") return "\\MB";
                SharePointItem spSpohere = new SharePointItem();
                // The content path is read from the decoded SharePoint item XML.
                spSpohere = (EVGuiMsg.SharePointItem)XmlManagedMsg.XMLDecoder.ReadXml(spPathXml, spSpohere);
                spContentPath = spSpohere.contentPath;
            }
            catch (Exception ex)
            {
                // Decode errors are only logged, and an empty path is returned.
                CVSPLogger.Error("GetContentPath", "Exception Getting ContentPath - {0}", ex.Message);
            }

            return spContentPath;
        }

         /// <summary>
        ///  Gets the content database with the given name on the given SQL Server
        /// </summary>
        /// <returns></returns>
        public SPContentDatabase GetContentDatabase(SPWebApplication application, string strDatabaseServer, string strDatabase)
        {
            SPContentDatabase mossDB = null;

            string server = "";
            string instance="";

            // A null application is only logged; the method carries on.
            if (application == null)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, SPResource.GetString("V_K2_INSTANCE_NOT_FOUND"));
            }

            // An empty database name returns null without setting any error.
            if (!string.IsNullOrEmpty(strDatabase))
            {
                GetSqlSeverAndInstance(strDatabaseServer, out server, out instance);
                // The server name is looked up among the farm's servers, and the instance among
                // that server's service instances, where "" selects the default instance.
                SPServer spdbServer = SPFarm.Local.Servers.GetValue<SPServer>(server);
                SPDatabaseServiceInstance dbSvcInstance = null;
                if (spdbServer != null)
                {
                    dbSvcInstance = spdbServer.ServiceInstances.GetValue<SPDatabaseServiceInstance>(instance);
                }
                if (dbSvcInstance == null || spdbServer == null)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, SPResource.GetString("SQLServerNotFound"));
                    SetLastError(SPResource.GetString("SQLServerNotFound"));
                    Addarguments(SPResource.GetString("SQLServerNotFound"));
                    SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                    return mossDB;
                }
                // The database is found by name on that instance.
                mossDB = dbSvcInstance.Databases.GetValue<SPContentDatabase>(strDatabase);
                if (mossDB == null)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, SPResource.GetString("DatabaseNotAssociatedWebApplication", strDatabase));
                    SetLastError(SPResource.GetString("DatabaseNotAssociatedWebApplication", strDatabase));
                    Addarguments(SPResource.GetString("DatabaseNotAssociatedWebApplication", strDatabase));
                    SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                }

                if (mossDB == null)
                {
                    return mossDB;
                }

                bool dbEqual = false;
                // The database must also be one of the application's content databases, compared
                // by Id; otherwise null is returned with an error.
                foreach (SPContentDatabase db in application.ContentDatabases)
                {
                    if (db.Id.Equals(mossDB.Id))
                    {
                        dbEqual = true;
                        break;
                    }
                }
                if (dbEqual == false)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, SPResource.GetString("DatabaseNotAssociatedWebApplication", strDatabase));
                    SetLastError(SPResource.GetString("DatabaseNotAssociatedWebApplication", strDatabase));
                    Addarguments(SPResource.GetString("DatabaseNotAssociatedWebApplication", strDatabase));
                    SetMessageId((int)HubMessage.HubMessageType.MSG_CVSP_SERVER_FAILED_TO_RESTORE);
                    mossDB = null;
                }
            }
            return mossDB;
        }
    }
}
