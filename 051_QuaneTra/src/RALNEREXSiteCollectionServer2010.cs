using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;
using ZenriVio;
using CVSPUtilsNamespace;
using System.Collections.Generic;
using MileRelInterfaceNamespace;

namespace QuaneTra
{
    /// <summary>
    /// A wrapper class for a SharePoint site collection
    /// </summary>
    public class RALNEREXSiteCollectionServer2010 : CVSPSiteCollectionServer
    {
        private RALNEREXSnapshotManager m_snapshotManager;
        // whether or not to use snaphosts (used to avoid double snapshotting in Backup)
        private Boolean m_useSnapshots;
        /// <summary>
        /// Holds the server, database and SQL login used to open a content database that is not
        /// attached to the farm.
        /// </summary>
        public CVSPOfflineBrowseCred m_BrowseCred;
        /// <summary>
        /// Constructor
        /// </summary>
        public RALNEREXSiteCollectionServer2010()
        {
            m_snapshotManager = new RALNEREXSnapshotManager();
            m_useSnapshots = true;
            m_BrowseCred = new CVSPOfflineBrowseCred();
            CVSPLogger.Trace("RALNEREXSiteCollectionServer2010", "Loaded SharePoint 2010 Site Collection Server");
            // The pre-backup hook is bound here, so the base class calls GetSiteCollectionForSnap
            // to choose which site collections to back up.
            m_delegatePreBackup = new ExecPreBackupActions(this.GetSiteCollectionForSnap);
        }

        /// <summary>
        /// Initialize the site collection server
        /// </summary>
        /// <returns>true if successful</returns>
        public override Boolean Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }
        
            return true;
        }

        #region MapSpot_2010

        public void Set_OfflineMining_Cred(CVSPOfflineBrowseCred userCred)
        {
            // Fields are copied one by one into the existing credential object rather than keeping
            // the caller's reference, so later changes to userCred do not affect this server.
            m_BrowseCred.sDatabaseName  = userCred.sDatabaseName;
            m_BrowseCred.spassword      = userCred.spassword;
            m_BrowseCred.sServerName    = userCred.sServerName;
            m_BrowseCred.sUserName      = userCred.sUserName;
        }

        public Boolean CopyPropertiesforUnattachedContentDb(String spPathStr)
        {
            SPSite spsite       = null;
            string sSiteCollURLStr =  string.Empty;
              
            try
            {   
                string sMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                CVSPLogger.DebugLow(sMethodName, "Path: [{0}]", spPathStr);

                CVSPPath p  = new CVSPPath(spPathStr);
                sSiteCollURLStr = p.GetSiteCollection();

                // spsite is always null here, so a lookup in the detached database always happens.
                if (spsite == null)
                {
                    spsite = GetSPSiteforUnattachedContentDb(sSiteCollURLStr);
                    if (spsite == null) { return false; }
                }

                RALNEREXSiteCollectionProp spprop = new RALNEREXSiteCollectionProp();
                spprop.m_isHostHeader       = spsite.HostHeaderIsSiteName;
                spprop.m_rootWebLcid        = (uint)spsite.RootWeb.Locale.LCID;
                spprop.m_rootWebTitle       = spsite.RootWeb.Title;
                spprop.m_rootWebDescription = spsite.RootWeb.Description;
                spprop.m_rootWebTemplate    = spsite.RootWeb.WebTemplate;
                spprop.m_ownerLogin         = spsite.Owner.LoginName;
                spprop.m_ownerEmail         = spsite.Owner.Email;
                spprop.m_ownerName          = spsite.Owner.Name;

                if (spsite.HostHeaderIsSiteName)
                {
                    // this property hold the scheme + domain name or the host name for the webapp url
                    spprop.m_shostheaderWebApp = spsite.WebApplication.AlternateUrls[0].Uri.OriginalString;
                }
                else
                {
                    spprop.m_shostheaderWebApp  = "";
                }

                // The secondary contact fields are left at their defaults when the site has none.
                if (spsite.SecondaryContact != null)
                {
                    spprop.m_secondaryUserLogin = spsite.SecondaryContact.LoginName;
                    spprop.m_secondaryUserEmail = spsite.SecondaryContact.Email;
                    spprop.m_secondaryUserName  = spsite.SecondaryContact.Name;
                }

                spprop.m_contentDBServer        = spsite.ContentDatabase.Server;
                spprop.m_contentDBName          = spsite.ContentDatabase.Name;
                // Dictionary.Add throws on a duplicate path, so mapping the same path twice ends
                // in the catch and returns false.
                m_restoreSitePropMap.Add(spPathStr, spprop);

                CVSPLogger.DebugLow(sMethodName, "Login[{0}] Email[{1}] Name[{2}] DB[{3}]",  
                                                                spprop.m_ownerLogin, spprop.m_ownerEmail, spprop.m_ownerName,
                                                                spprop.m_contentDBName);
                return true;
            }
            catch (Exception exp)
            {
                string sMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                CVSPLogger.Error(sMethodName, "Exception - {0}", exp.ToString());
                SetLastError(exp.Message);
                SetLastError(exp.Message);
                Addarguments(exp.Message);
                // The message id identifies this failure to the caller; the same id is used in
                // GetSPSiteforUnattachedContentDb.
                this.SetMessageId(452985045);
                return false;
            }
        }
        public override SPSite GetSPSiteforUnattachedContentDb(string sServerRelativeUrl)
        {
            SPSecurity.CodeToRunElevated elevateCode = null;
            SPSite spsite = null;

            try
            {
                // elevateCode is always null at this point, so this branch always runs and the
                // trailing return null is reached only through the catch.
                if(elevateCode == null)
                {
                    // The delegate writes its result into the captured local spsite, which is read
                    // only after RunWithElevatedPrivileges returns.
                    elevateCode = delegate()
                    {
                        SPContentDatabase unattachedContentDb;

                        // Opening the detached database runs under elevated privileges with the
                        // stored server, database and SQL credentials.
                        unattachedContentDb = SPContentDatabase.CreateUnattachedContentDatabase(m_BrowseCred.sServerName
                                                                                                    , m_BrowseCred.sDatabaseName
                                                                                                    , m_BrowseCred.sUserName 
                                                                                                    , m_BrowseCred.spassword);

                        int stecollCount = unattachedContentDb.Sites.Count;
                        SPSite itersite = null;

                        // The match is an exact, case-sensitive comparison against each site
                        // collection's server-relative URL; if none match, null is returned.
                        for (int i = 0; i < stecollCount; i++)
                        {
                            itersite = unattachedContentDb.Sites[i];
                            // A null entry stops the scan and opens the site by URL instead of
                            // from the detached database.
                            if(itersite == null)
                            {
                                itersite = new SPSite(sServerRelativeUrl);
                                spsite = itersite;
                                break;
                            }
                            if (sServerRelativeUrl == itersite.ServerRelativeUrl)
                            {
                                spsite = itersite;
                                break;
                            }
                        }
                    };

                    SPSecurity.RunWithElevatedPrivileges(elevateCode);
                    return spsite;
                    
                }
            }
            catch (Exception exp)
            {
                CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception - {0}",
                    exp.ToString());
                SetLastError(exp.Message);
                SetLastError(exp.Message);
                Addarguments(exp.Message);
                this.SetMessageId(452985045);
                return null;
            }

            return null;
        }

        #endregion MapSpot_2010

        /// <summary>
        /// Get the sites to snapshot to ensure correct backup
        /// </summary>
        /// <param name="spSite">current site collection</param>
        /// <param name="issnapenabled">if the snapshot is enabled</param>
        /// <returns>sites to take the snapshot</returns>
        protected override SPSiteCollection GetSiteCollectionForSnap(SPSite spSite, out Boolean issnapenabled)
        {
            // The snapshot setting is read again on every call, so a change to it takes effect for
            // the next site collection without recreating this object.
            m_useSnapshots      = CVSPUtils.GetBUseSqlSnapshot("1");
            //
            // Flag to indicate that snapshot can be enabled
            //
            issnapenabled       = m_useSnapshots;

            // Outside unattached mode, snapshots are attempted only when enabled and the site
            // collection is not host-header named; every other case, including a failed snapshot,
            // falls through to the web application's sites.
            if (m_bUnattachedContentDBEnabled == false)
            {
                // if snapshots should be used and the site collection
                // does not use host header names, then try to get a snapshot of
                // the DB, otherwise revert to the site collections web 
                // application for backup.
                if (m_useSnapshots && !spSite.HostHeaderIsSiteName)
                {
                    CVSPLogger.Trace(System.Reflection.MethodBase.GetCurrentMethod().Name,
                        "Getting snapshot for site {0}  DB {1}", spSite.Url, spSite.ContentDatabase.DisplayName);

                    // Try to get the snapshot from the datbase
                    SPContentDatabase snapshotDB = m_snapshotManager.GetDatabaseSnapshot(spSite.ContentDatabase);
                    // A null snapshot means it was unsupported or failed, not that the database is
                    // empty.
                    if (snapshotDB != null)
                    {
                        // if we get the snapshot
                        // return the site collections from the snapshot
                        return snapshotDB.Sites;
                    }
                }
                else
                {
                    CVSPLogger.Trace(System.Reflection.MethodBase.GetCurrentMethod().Name,
                            "Skipping snapshot for site {0}  DB {1}", spSite.Url, spSite.ContentDatabase.DisplayName);
                }

                // if snapshots are not allowed or we cannot get a snaphot
                // we will just return the Site collections from web app.

                return spSite.WebApplication.Sites;
            }
            else
            {
                // In unattached mode, host-header site collections still come from the web
                // application rather than from the detached database.
                if (spSite.HostHeaderIsSiteName == true)
                {
                    return spSite.WebApplication.Sites;
                }
                else
                {
                    SPContentDatabase unattachedContentDb;

                    // This opens the detached database with the credentials from
                    // Set_OfflineMining_Cred; if those were never set, the fields hold whatever
                    // CVSPOfflineBrowseCred starts with.
                    unattachedContentDb = SPContentDatabase.CreateUnattachedContentDatabase(m_BrowseCred.sServerName
                                                                                                , m_BrowseCred.sDatabaseName
                                                                                                , m_BrowseCred.sUserName 
                                                                                                , m_BrowseCred.spassword);


                    return unattachedContentDb.Sites;
               }
                
             }
        }

        /// <summary>
        /// Call this At the end to delete any snapshots created for the backup process
        /// </summary>
        public override void DeleteSnapshots()
        {
            m_snapshotManager.CleanupSnapshots();
        }
    }

    /// <summary>
    /// A wrapper class for SharePoint site
    /// </summary>
    public class RALNEREXSiteServer2010 : RALNEREXSiteServer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RALNEREXSiteServer2010()
        {
            CVSPLogger.debug("Loaded SharePoint 2010 Site Server");
        }

        /// <summary>
        /// Initialize the site server
        /// </summary>
        /// <returns>true if successful</returns>
        public override Boolean Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }

            return true;
        }
    }

    //
    // RALNEREXSnapshotManager
    // Class to handle creating and deleting SQL Server snapshots for use
    // in the backup process.
    //
    class RALNEREXSnapshotManager
    {
        //
        // A dictionary to keep track of snapshots
        // Key = DB GUID  Value = snapshot info
        //
        Dictionary<Guid, RALNEREXSnapshotInfo> m_snapshots = new Dictionary<Guid, RALNEREXSnapshotInfo>();

        public RALNEREXSnapshotManager()
        {

        }

        ~RALNEREXSnapshotManager()
        {
        }

        //
        // GetDatabaseSnapshot
        // Method used to obtain a snapshot for a give content DB
        //
        public SPContentDatabase GetDatabaseSnapshot(SPContentDatabase contentDB)
        {
            try
            {
                RALNEREXSnapshotInfo snapshotInfo;

                // see if we previously made a snapshot for this DB
                if (!m_snapshots.TryGetValue(contentDB.Id, out snapshotInfo))
                {
                    snapshotInfo = new RALNEREXSnapshotInfo();

                    string message;

                    // ensure snapshots are supported for this DB
                    if (!IsSnapshotSupported(contentDB, out message))
                    {
                        CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name,
                            "Skipping snapshot creation for DB {0} - {1}", contentDB.Name, message);
                        return null;
                    }

                    // create a new snapshot for the given database and store it in the cache
                    CVSPLogger.Trace(System.Reflection.MethodBase.GetCurrentMethod().Name,
                        "Creating Snapshot of DB {0}", contentDB.Name);

                    // A snapshot is created once per content database id and then cached, so
                    // repeated calls for sites in the same database return the same snapshot
                    // instead of creating another.
                    snapshotInfo.snapshot = contentDB.Snapshots.CreateSnapshot();
                    // The snapshot is opened as an unattached content database from its connection
                    // string so its site collections can be read without attaching it to a web
                    // application.
                    snapshotInfo.snapshotDB = SPContentDatabase.CreateUnattachedContentDatabase(snapshotInfo.snapshot.ConnectionString);

                    // The entry is added only after both the snapshot and its unattached database
                    // exist; if either step throws, nothing is cached and the catch returns null.
                    m_snapshots.Add(contentDB.Id, snapshotInfo);

                    CVSPLogger.Trace(System.Reflection.MethodBase.GetCurrentMethod().Name,
                        "Created Snapshot {0} of DB {1}", snapshotInfo.snapshotDB.Name, contentDB.Name);
                }
                else
                {
                    CVSPLogger.Trace(System.Reflection.MethodBase.GetCurrentMethod().Name,
                        "Reusing Snapshot {0} of DB {1}", snapshotInfo.snapshotDB.Name, contentDB.Name);
                }
                    

                // return it to the caller
                return snapshotInfo.snapshotDB;
            }
            catch (Exception exp)
            {
                // Returning null here makes the caller fall back to the web application's site
                // collections, so a snapshot failure never stops the backup.
                CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name,
                           "Exception - {0}", exp.ToString());
                // any exception when we are working with snapshots is not fatal.
                // just return null so the caller will instead use the web application.
                return null;
            }
        }

        //
        // CleanupSnapshots
        // delete all snapshots in the manager
        //
        public void CleanupSnapshots()
        {
            try
            {
                // go through the cache of snpshots and delete then
                foreach (RALNEREXSnapshotInfo snapshotInfo in m_snapshots.Values)
                {
                    // One exception ends the whole loop, so snapshots after a failing one are left
                    // undeleted.
                    CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name,
                                "Deleting Snapshot of DB {0}", snapshotInfo.snapshotDB.Name);
                    // Only the SQL snapshot is deleted here; the cache entries are cleared after
                    // the loop, so a later GetDatabaseSnapshot creates a new snapshot.
                    snapshotInfo.snapshot.Delete();
                }
            }
            catch (Exception exp)
            {
                CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name,
                           "Exception - {0}", exp.ToString());
            }
            m_snapshots.Clear();
        }

        //
        // IsSnapshotSupported
        // Determines if the contentDB supports sql snapshots
        //
        private Boolean IsSnapshotSupported(SPContentDatabase contentDB, out string message)
        {
            message = "";

            // A null Snapshots collection is treated the same as an unsupported one.
            if (contentDB.Snapshots == null ||
                contentDB.Snapshots.IsSnapshotSupported == false)
            {
                message = "Snapshots are not supported";
                return false;
            }
            else if (contentDB.RemoteBlobStorageSettings != null &&
               contentDB.RemoteBlobStorageSettings.Enabled)
            {
                // Remote blob storage keeps content outside the database, so a database snapshot
                // would not give a consistent copy of it.
                message = "RBS is enabled";
                // snapshots are not supported when RBS is used
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Keeps the snapshot, needed to delete it, together with its opened database, needed to read
    /// sites from it.
    /// </summary>
    struct RALNEREXSnapshotInfo
    {

        public SPDatabaseSnapshot snapshot;
        public SPContentDatabase snapshotDB;
    }
}
