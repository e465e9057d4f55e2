/*
 * Exposes a SharePoint portal farm to a backup and restore caller through COM-friendly methods
 * that return integer codes and pass error text back in errExceptionMsg. GetXmlTopology walks the
 * topology manager and the WSS administration objects to write an XML description of the farm.
 * Most other methods back up or restore what that description lists: SQL databases, the single
 * sign-on secret, site collections, search indexes, portals, and workspace and team site
 * registrations read back from an INI file. All topology work goes through one TopologyManager
 * held per instance, whose lock is taken by LockTopologyManager and given back by
 * ReleaseToplogyManager. Index backups and restores wrap their work in the index server's backup
 * permission, keeping the granted signature in an instance field between the lock and release
 * helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ManagedLogging;
using Microsoft.SharePoint.Portal;
using Microsoft.SharePoint.Portal.Topology;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Portal.SingleSignon;
using Microsoft.SharePoint.Portal.Admin.Search;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using GalvaVio.Core.Sharepoint2010Bridge;

namespace SPV2BridgeServer
{
    /// <summary>
    /// The fixed GUID gives the class a stable COM identity. Most public members catch their own
    /// exceptions and report through an int result: 0 on success, -1 with the exception text in
    /// errExceptionMsg, and 1 or 2 for specific outcomes in a few methods.
    /// </summary>
    [GuidAttribute("D305EE4E-D829-438f-869E-B780C9C409E5")]
    public class InterfaceImplementation : IManagedInterface
    {
        /// <summary>
        /// Signature handed back by the index server when a backup permission is granted, and
        /// handed back again by ReleaseIndexServer. It lives in the instance, so it outlives a
        /// single call, and while it is empty no release is attempted.
        /// </summary>
        string m_ownerSignature = "";

        /// <summary>
        /// Win32 INI readers used for the Workspaces, Site Content Database and Teamsite Database
        /// sections. GetPrivateProfileString copies the default string when the key is missing and
        /// returns the number of characters copied; GetPrivateProfileInt returns nDefault when the
        /// key is missing.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern int GetPrivateProfileString(string lpAppName,string lpKeyName,string lpString,StringBuilder lpReturnedString,int nSize,string lpFileName);
        
        [DllImport("kernel32.dll")]
        static extern int GetPrivateProfileInt(string lpAppName,string lpKeyName,int nDefault,string lpFileName);

        [DllImport("kernel32.dll")]
        static extern int WritePrivateProfileString(string lpAppName,string lpKeyName,string lpString,string lpFileName);
        
        // CONSTRUCTOR (SAME NAME AS CLASS)
        public InterfaceImplementation()
        {
            System.Console.WriteLine("In the constructor");
            
        }
        
        // DESTRUCTOR (~ FOLLOWED BY CLASS NAME
        ~InterfaceImplementation()
        {
            // The finalizer runs on the garbage collector's finalizer thread at an unspecified
            // time, so this line may be printed long after the last call on the instance.
            System.Console.WriteLine("In the destructor");
        }

        /// <summary>
        /// Forwards to the shared event logger singleton. The argument order differs from this
        /// method's: the application name goes first, the galaxy instance name second, and the job
        /// id is widened to long.
        /// </summary>
        public void InitializeEventLogger(string sGalaxyInstanceName, string sAppName, int jobId)
        {
            EvEventLogger.Instance.Initialize(sAppName, sGalaxyInstanceName, (long)jobId);
        }
        
        /// <summary>
        /// Scratch list of active index servers, rebuilt for each non-federated portal in
        /// GetXmlTopology. It is cleared at the start of each rebuild, so its contents only mean
        /// something inside that loop.
        /// </summary>
        ArrayList m_alIndexes = new ArrayList();
        /// <summary>
        /// One topology manager per instance serves every topology read and change, so the lock
        /// taken by LockTopologyManager is released through this same object by
        /// ReleaseToplogyManager.
        /// </summary>
        TopologyManager m_defaultTopologyManager = new TopologyManager();


        /// <summary>
        /// Linear search of the farm's portal sites for one whose Guid, in its default lowercase
        /// hyphenated string form, compares equal to ID. CompareTo is case-sensitive, so an
        /// upper-case Guid string finds nothing. Returns null when no portal matches.
        /// </summary>
        PortalSite GetPortalByID(string ID)
        {

            foreach (PortalSite _portalSite in m_defaultTopologyManager.PortalSites)
            {
                Guid _gid;
                _gid = _portalSite.ID;

                if (_gid.ToString().CompareTo(ID) == 0)
                {
                    return _portalSite;
                }
            }

            return null;
        }

        /// <summary>
        /// Exact, case-sensitive URL match against each portal site; returns null when none
        /// matches. DeletePortalSite treats that null as nothing to delete.
        /// PreparePortalSiteForBackup, by contrast, compares case-insensitively.
        /// </summary>
        PortalSite GetPortalByUrl(string strUrl)
        {

            foreach (PortalSite _portalSite in m_defaultTopologyManager.PortalSites)
            {
                if (_portalSite.Url.CompareTo(strUrl) == 0)
                {
                    return _portalSite;
                }
            }

            return null;
        }

        string GetServerUrl(string absUrl)
        {
            try
            {
                // No colon (IndexOf -1 gives 2) or a colon at index 0 (gives 3) fails this test,
                // so strings without a scheme separator return null.
                if ((absUrl.IndexOf(":") + 3) > 3)
                {
                    string substr1 = absUrl.Substring(absUrl.IndexOf(":") + 3);
                    // Requiring the slash at index 2 or later means a host of at least two
                    // characters; a slash at 0 or 1 counts as no path. An out-of-range Substring
                    // on short input, such as "a:b", falls into the catch and also yields null.
                    if (substr1.IndexOf("/") > 1)
                    {
                        int idx = substr1.IndexOf("/");
                        idx += 1;
                        return substr1.Substring(idx);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Counts the collection by enumerating it and adds the count to colSize, so the caller
        /// starts colSize at zero for a plain count.
        /// </summary>
        void GetSiteCollectionSize(ref PortalSiteCollection pss, ref int colSize)
        {
            foreach (PortalSite ps in pss)
            {
                colSize += 1;
            }
        }

        /// <summary>
        /// Same counting pattern for document workspaces: colSize is incremented, never reset.
        /// </summary>
        void GetDocumentWorkspaceCollectionSize(ref DocumentWorkspaceCollection wss, ref int colSize)
        {
            foreach (DocumentWorkspace ws in wss)
            {
                colSize += 1;
            }
        }

        /// <summary>
        /// Tries up to three times to obtain the index server's backup permission for this DLL and
        /// server. Trace: a refused first attempt sleeps 3 s and drops retries to 2; a second
        /// refusal sleeps and drops it to 1; a third refusal sleeps once more and returns false. A
        /// grant on any attempt stores the signature and returns true. Any nonzero releaseStatus
        /// counts as a refusal.
        /// </summary>
        private bool LockIndexServer(mssctlbm.SearchAdminClass sAdmin, string serverName)
        {
            string AdminOperation = "";
            int releaseStatus = 0;
            string lpOwnerSignature = "";
            DateTime lpOwnerUTCTime = DateTime.MinValue;
            bool lockSuccess = true;
            int retries = 3;

            // HostName is set before the permission call so the request goes to the named index
            // server; ReleaseIndexServer sets it again for the same reason.
            sAdmin.HostName = serverName;
            // The operation name is the DLL name with the server name appended directly, for
            // example "SPV2BridgeServer.dllidx01" for server idx01.
            AdminOperation = string.Format("SPV2BridgeServer.dll{0}", serverName);
            while (retries > 0)
            {
                sAdmin.AcquireBackupPermission(AdminOperation, out releaseStatus, out lpOwnerSignature, out lpOwnerUTCTime);
                // The signature is stored only when the attempt is granted, so
                // ReleaseIndexServer never works from the signature of another owner.
                if (releaseStatus != 0)
                {
                    Thread.Sleep(3000);
                    if (1 == retries)
                    {
                        lockSuccess = false;
                        break;
                    }
                }
                else
                {
                    m_ownerSignature = lpOwnerSignature;
                    break;
                }
                --retries;
            }
            return lockSuccess;
        }

        /// <summary>
        /// Gives the permission back only when a signature has been stored, and does nothing while
        /// it is empty. The signature is not cleared afterwards, so it stays in the instance after
        /// the release.
        /// </summary>
        private void ReleaseIndexServer(mssctlbm.SearchAdminClass sAdmin, string serverName)
        {
            if (m_ownerSignature.Length > 0)
            {
                sAdmin.HostName = serverName;
                sAdmin.ReleaseBackupPermission(m_ownerSignature);
            }
        }


        //Interface Implemented Members:
        public int LockTopologyManager(int operationMode, int forceLockRelease, ref string errExceptionMsg)
        {
            try
            {
                // An unsupported topology is reported before any lock is attempted, so nothing is
                // left to release on that path.
                if (!m_defaultTopologyManager.IsSupportedTopology)
                {
                    errExceptionMsg = "Error. Topology is unsupported";
                    return -1;
                }

                // Acquire() returns false when the lock is already held. With forceLockRelease set
                // to 1, Acquire(true) is called and its result is not checked, so the method goes
                // on to return 0. Any other value reports the client, owner and date of the
                // current lock and returns -1.
                if (!m_defaultTopologyManager.Lock.Acquire())
                {
                    if (forceLockRelease == 1)
                    {
                        m_defaultTopologyManager.Lock.Acquire(true);
                    }
                    else
                        {
                        errExceptionMsg = "Client " + m_defaultTopologyManager.Lock.Client + 
                                                      " locked by " + m_defaultTopologyManager.Lock.Owner +
                                                      " on " + m_defaultTopologyManager.Lock.DateTime.ToLongDateString();
                        return -1;
                    }
                }
            }
            catch(
                 Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }
        
        /// <summary>
        /// Releases the topology lock with no try block, so an exception from Release reaches the
        /// caller directly. It is meant to follow a LockTopologyManager call that returned 0.
        /// </summary>
        public void ReleaseToplogyManager()
        {
            m_defaultTopologyManager.Lock.Release();
        }
        
        /// <summary>
        /// Reports the farm's central and federated flags as 1 or 0. isCentral is written before
        /// IsFederated is read, so if that read throws, isCentral may already be set while the
        /// method returns -1.
        /// </summary>
        public int IsFarm_Central_Federated(ref int isFederated, ref int isCentral, ref string errExceptionMsg)
        {
            try
            {
                if (m_defaultTopologyManager.GlobalProperties.IsCentral)
                {
                    isCentral  = 1;
                }
                else
                {
                    isCentral = 0;
                }

                if (m_defaultTopologyManager.GlobalProperties.IsFederated)
                {
                    isFederated =  1;
                }
                else
                {
                    isFederated = 0;
                }

            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Returns 1 when either the master farm connection string or the master configuration
        /// database is null, 0 when both are set, and -1 if reading the global properties throws.
        /// </summary>
        public int CanPortalBeRestoredToFederatedFarm(ref string errExceptionMsg)
        {
            try
            {
                if ((null == m_defaultTopologyManager.GlobalProperties.MasterFarmConnectionString) ||
                    (null == m_defaultTopologyManager.GlobalProperties.MasterConfigurationDatabase))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Returns 1 when the farm has no default document service, 0 when one is set, and -1 on
        /// exception. AddWorkspacesToConfigurationDatabase builds every workspace URL from that
        /// service's server, so a 1 here means it has nothing to build from.
        /// </summary>
        public int DoesDefaultDocumentServiceExist(ref string errExceptionMsg)
        {
            try
            {
                if (null == m_defaultTopologyManager.GlobalProperties.DefaultDocumentService)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Returns 1 without consulting the topology and leaves errExceptionMsg untouched.
        /// </summary>
        public int DoesMasterPortalExist(ref string errExceptionMsg)
        {

            return 1;
        }
        
        /// <summary>
        /// Builds a SharePointEntities object describing the farm and serializes it as UTF-8 XML
        /// into xmlFile, replacing any existing file. Sections are filled in order: farm flags, the
        /// SSO and configuration databases, portal sites with their databases and index services,
        /// site collections on portal virtual servers, and standalone WSS virtual servers. Two hash
        /// tables carry portal state forward. _vsHashTable marks portal virtual servers, which the
        /// later sections include or exclude. _dbHashTable marks portal databases, which are kept
        /// out of the content database lists.
        /// </summary>
        public int GetXmlTopology(string xmlFile, ref string errExceptionMsg)
        {
            try
            {
                // Once this runs, a failure before serialization leaves no file at xmlFile instead
                // of the one from an earlier run.
                if (System.IO.File.Exists(xmlFile))
                {
                    System.IO.File.Delete(xmlFile);
                }

                Microsoft.SharePoint.Administration.SPGlobalAdmin sharePointAdministration = new Microsoft.SharePoint.Administration.SPGlobalAdmin();
                ConfigurationDatabase _configurationDatabase = m_defaultTopologyManager.ConfigurationDatabase;

                // Instantiate of SharePointEntities class
                SharepointHelper.CVSharePointVersion _svCurrentVersion = new SharepointHelper.CVSharePointVersion();
                SharepointXmlEntities.SharePointEntities _sharePointEntities = new SharepointXmlEntities.SharePointEntities();
                // SPVersion is fixed at 100 for this bridge and DisplayVersionName is left empty.
                _sharePointEntities.SPVersion = 100;
                _sharePointEntities.DisplayVersionName = "";
                Hashtable _dbHashTable = new Hashtable();
                Hashtable _vsHashTable = new Hashtable();

                // add farm settings into sharepoint v2 entity
                _sharePointEntities.SPV2FarmSettings = new SharepointXmlEntities.SPV2FarmSettings[1];
                _sharePointEntities.SPV2FarmSettings[0] = new SharepointXmlEntities.SPV2FarmSettings();
                _sharePointEntities.SPV2FarmSettings[0].IsFarmFederated
                    = m_defaultTopologyManager.GlobalProperties.IsFederated;
                _sharePointEntities.SPV2FarmSettings[0].IsFarmCentral
                    = m_defaultTopologyManager.GlobalProperties.IsCentral;

                // The document workspace flag is true only for a non-federated farm whose default
                // document service exists and reports IsActive; every other case writes false.
                if (!_sharePointEntities.SPV2FarmSettings[0].IsFarmFederated &&
                    null != m_defaultTopologyManager.GlobalProperties.DefaultDocumentService)// is valid
                {
                    DocumentService _dws = m_defaultTopologyManager.GlobalProperties.DefaultDocumentService;
                    if (_dws.IsActive()) // is up
                    {
                        _sharePointEntities.SPV2FarmSettings[0].IsDocumentWorkspaceConfigured = true;
                    }
                    else
                    {
                        _sharePointEntities.SPV2FarmSettings[0].IsDocumentWorkspaceConfigured = false;
                    }
                }
                else
                {
                    _sharePointEntities.SPV2FarmSettings[0].IsDocumentWorkspaceConfigured = false;
                }

                try
                {
                    // The SSO database is recorded only when this machine's address equals the job
                    // server's address, the farm is not federated and an SSO connection string
                    // exists. Any exception in this block is swallowed, so the rest of the
                    // topology is still written.
                    if (m_defaultTopologyManager.Servers.Current.Address ==
                        m_defaultTopologyManager.GlobalProperties.JobServer.Address)
                    {
                        SqlConnectionString _ssoConnectionString;
                        _ssoConnectionString = m_defaultTopologyManager.GlobalProperties.SSODatabaseConnectionString;
                        if (!m_defaultTopologyManager.GlobalProperties.IsFederated && null != _ssoConnectionString)
                        {
                            _sharePointEntities.SingleSignOnDatabase = new SharepointXmlEntities.Database[1];
                            _sharePointEntities.SingleSignOnDatabase[0] = new SharepointXmlEntities.Database();
                            _sharePointEntities.SingleSignOnDatabase[0].ConnectionString = _ssoConnectionString.ToString();
                            _sharePointEntities.SingleSignOnDatabase[0].ID = m_defaultTopologyManager.GlobalProperties.ID.ToString();
                        }
                    }
                }
                catch (Exception)
                {
                }

                // add config database into sharepoint v2 entity
                try
                {
                    // The configuration database entry reuses the global properties ID. If reading
                    // the connection string throws, the failure is swallowed and the array keeps
                    // one element whose later fields are unset.
                    _sharePointEntities.ConfigurationDatabase = new SharepointXmlEntities.Database[1];
                    _sharePointEntities.ConfigurationDatabase[0] = new SharepointXmlEntities.Database();
                    _sharePointEntities.ConfigurationDatabase[0].ConnectionString = (string)_configurationDatabase.SqlConnectionString;
                    _sharePointEntities.ConfigurationDatabase[0].ID = m_defaultTopologyManager.GlobalProperties.ID.ToString(); // assuming config db shares same id with global properties
                }
                catch
                {
                }


                // ****** add site into sharepoint v2 entity ********
                ArrayList _allportalSites = new ArrayList();
                // Only portals whose virtual server resolves to a WSS virtual server are kept; a
                // null result or an exception skips the portal. Later per-portal code therefore
                // calls GetSPVirtualServer again without a null check.
                foreach (PortalSite _portalSite in m_defaultTopologyManager.PortalSites)
                {
                    try
                    {
                        if (null == _portalSite.VirtualServer.GetSPVirtualServer())
                        {
                            continue;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                    _allportalSites.Add(_portalSite);
                }

                // count of how many portal sites
                int portalSiteCount = _allportalSites.Count;

                // The portal array is sized after filtering, so every slot is filled by the loop
                // below.
                _sharePointEntities.PortalSite = new SharepointXmlEntities.SharePointV2PortalSite[portalSiteCount];

                // iterate of portal site collection
                for (int i = 0; i < portalSiteCount; i++)
                {
                    PortalSite _portalSite = ((PortalSite)_allportalSites[i]);

                    _sharePointEntities.PortalSite[i] = new SharepointXmlEntities.SharePointV2PortalSite();

                    // Hashtable.Add throws on a duplicate key, so two kept portals on the same
                    // virtual server make the outer catch return -1, and no XML is written. The
                    // key later marks this virtual server as belonging to a portal.
                    _vsHashTable.Add(_portalSite.VirtualServer.ID.ToString(), _portalSite.VirtualServer.ID.ToString());

                    // add portal site URL to sharepoint entity
                    _sharePointEntities.PortalSite[i].PortalURL = _portalSite.Url;

                    _sharePointEntities.PortalSite[i].VirtualServerURL = _portalSite.VirtualServer.GetSPVirtualServer().Url.ToString();

                    // add flags to sharepoint entity
                    _sharePointEntities.PortalSite[i].IsPortalFederated = _portalSite.IsFederated;
                    _sharePointEntities.PortalSite[i].IsPortalCentral = _portalSite.IsCentral;

                    //Getting Site Database
                    Database _siteDatabase = _portalSite.SiteDatabase;
                    // Each portal database ID is recorded so the content database scan below skips
                    // it. The table is not cleared between portals, and a database ID seen twice
                    // throws from Add and fails the whole export.
                    _dbHashTable.Add(_portalSite.SiteDatabase.ID.ToString(), _portalSite.SiteDatabase.ID.ToString());
                    _sharePointEntities.PortalSite[i].SiteDatabase = new SharepointXmlEntities.Database();
                    _sharePointEntities.PortalSite[i].SiteDatabase.ConnectionString =
                        (string)_siteDatabase.SqlConnectionString;
                    _sharePointEntities.PortalSite[i].SiteDatabase.ID = _siteDatabase.ID.ToString();

                    //Getting Service Database
                    Database _serviceDatabase = _portalSite.ServiceDatabase;
                    _dbHashTable.Add(_portalSite.ServiceDatabase.ID.ToString(), _portalSite.ServiceDatabase.ID.ToString());
                    _sharePointEntities.PortalSite[i].ServiceDatabase = new SharepointXmlEntities.Database();
                    _sharePointEntities.PortalSite[i].ServiceDatabase.ConnectionString =
                        (string)_serviceDatabase.SqlConnectionString;
                    _sharePointEntities.PortalSite[i].ServiceDatabase.ID = _serviceDatabase.ID.ToString();

                    //Getting User Profile Database
                    Database _profileDatabase = _portalSite.UserProfileDatabase;
                    _dbHashTable.Add(_portalSite.UserProfileDatabase.ID.ToString(), _portalSite.UserProfileDatabase.ID.ToString());
                    _sharePointEntities.PortalSite[i].UserProfileDatabase = new SharepointXmlEntities.Database();
                    _sharePointEntities.PortalSite[i].UserProfileDatabase.ConnectionString =
                        (string)_profileDatabase.SqlConnectionString;
                    _sharePointEntities.PortalSite[i].UserProfileDatabase.ID = _profileDatabase.ID.ToString();

                    // Getting SiteContentdatabase
                    ArrayList alContentDb = new ArrayList();
                    try
                    {
                        SPVirtualServer _virtualServer = _portalSite.VirtualServer.GetSPVirtualServer();

                        // Content databases of the portal's virtual server are listed unless their
                        // ID is already in _dbHashTable. By now that table holds the site, service
                        // and profile databases of this portal and of all earlier ones. Errors
                        // here are swallowed, leaving the list as far as it got.
                        for (int j = 0; j < _virtualServer.ContentDatabases.Count; j++)
                        {
                            SPContentDatabase contentDb = _virtualServer.ContentDatabases[j];

                            bool isDbvalid = true;
                            if (_dbHashTable.ContainsKey(contentDb.ID.ToString()))
                            {
                                isDbvalid = false;
                            }
                            if (isDbvalid)
                            {
                                alContentDb.Add(contentDb);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }

                    int numTeamSites = alContentDb.Count;
                    // SiteContentDatabase stays null when no content database survives the filter.
                    if (numTeamSites > 0)
                    {
                        _sharePointEntities.PortalSite[i].SiteContentDatabase = new SharepointXmlEntities.TeamDatabase[numTeamSites];
                        for (int j = 0; j < numTeamSites; j++)
                        {
                            SPContentDatabase dbContent = (SPContentDatabase)alContentDb[j];
                            _sharePointEntities.PortalSite[i].SiteContentDatabase[j] = new SharepointXmlEntities.TeamDatabase();
                            _sharePointEntities.PortalSite[i].SiteContentDatabase[j].DatabaseName = dbContent.Name;
                            _sharePointEntities.PortalSite[i].SiteContentDatabase[j].ServerName = dbContent.Server;
                            _sharePointEntities.PortalSite[i].SiteContentDatabase[j].WarningCount = dbContent.WarningSiteCount;
                            _sharePointEntities.PortalSite[i].SiteContentDatabase[j].MaximumCount = dbContent.MaximumSiteCount;
                        }
                    }
                    // The portal context supplies the job server address and the search
                    // application name; the latter is also written as the portal's ID in the XML.
                    PortalContext _portalContext = PortalApplication.GetContext(_portalSite);
                    _sharePointEntities.PortalSite[i].JobServerAddress = _portalContext.JobServerAddress;

                    _sharePointEntities.PortalSite[i].ID = _portalContext.SearchApplicationName;
                    // Get Index Service Information
                    int iCount;
                    
                    // Federated portals get no index service entries. For the others, every active
                    // index service in the farm is listed for this portal, each paired with this
                    // portal's search application name, so two portals list the same servers.
                    if (!(_portalSite.IsFederated))
                    {
                        SqlCollectionBase.SqlEnumerator _indexServicesEnumerator =
                            (SqlCollectionBase.SqlEnumerator)
                            m_defaultTopologyManager.IndexServices.GetEnumerator();
                        m_alIndexes.Clear();

                        while (_indexServicesEnumerator.MoveNext())
                        {
                            IndexService _indexService = (IndexService)_indexServicesEnumerator.Current;
                            
                            if (_indexService.IsActive())
                            {
                                TmpIndex _tmpIndex = new TmpIndex();
                                _tmpIndex.newServerName = _indexService.Server.Name;
                                _tmpIndex.SearchApplicationName = _portalContext.SearchApplicationName;
                                m_alIndexes.Add(_tmpIndex);
                            }
                        }

                        // Manual enumeration does not dispose the enumerator the way foreach
                        // would, so it is disposed here; an exception inside the loop skips this
                        // call.
                        _indexServicesEnumerator.Dispose();

                        iCount = m_alIndexes.Count;
                        if (iCount > 0)
                        {
                            _sharePointEntities.PortalSite[i].IndexService =
                            new SharepointXmlEntities.V2IndexService[iCount];

                            for (int j2 = 0; j2 < m_alIndexes.Count; ++j2)
                            {
                                TmpIndex _ti = (TmpIndex)m_alIndexes[j2];

                                _sharePointEntities.PortalSite[i].IndexService[j2] =
                                    new SharepointXmlEntities.V2IndexService();

                                _sharePointEntities.PortalSite[i].IndexService[j2].PortalURL = _portalSite.Url;
                                _sharePointEntities.PortalSite[i].IndexService[j2].SearchServiceName =
                                    _ti.newServerName;
                                _sharePointEntities.PortalSite[i].IndexService[j2].SearchApplicationName =
                                    _ti.SearchApplicationName;
                            }
                        }
                    }
                }// Portal Site Loop


                // ********* add site collection into sharepoint v2 entity ********
                SPVirtualServerCollection _vsc = sharePointAdministration.VirtualServers;
                
                // SiteCollection is sized by the total number of virtual servers. Only portal
                // virtual servers with at least one site fill a slot, and _index advances only
                // then. Example: three virtual servers, one of which hosts a portal with sites,
                // give an array of three with slots 1 and 2 left null.
                int _vsCount = _vsc.Count;
                int _index = 0;
                if (_vsCount > 0)
                {
                    _sharePointEntities.SiteCollection = new SharepointXmlEntities.SiteCollection[_vsCount];
                    foreach (SPVirtualServer _vs in _vsc)
                    {
                        //Check if hastable contianing portal vs contains vs
                        //Do not write it out if it does not.
                        if (!_vsHashTable.ContainsKey(_vs.VirtualServerId.ToString()))
                        {
                            continue;
                        }

                        SPSiteCollection _sc = _vs.Sites;
                        int _siteCount = _sc.Count;
                        int _siteIndex = 0;
                        if (_siteCount > 0)
                        {
                            _sharePointEntities.SiteCollection[_index] =
                                new SharepointXmlEntities.SiteCollection();
                            _sharePointEntities.SiteCollection[_index].Site =
                                new SharepointXmlEntities.Site[_siteCount];

                            foreach (SPSite _sps in _sc)
                            {
                                try
                                {
                                    // Need to ignore Portal Portal sites here already
                                    if (null == GetServerUrl(_sps.Url.ToString()))
                                    {
                                        continue;
                                    }
                                }
                                catch (Exception e1)
                                {
                                    continue;
                                }
                                // VirtualServerURL is set on the collection only when at least one
                                // site is written, so a collection whose sites are all skipped has
                                // it null.
                                _sharePointEntities.SiteCollection[_index].VirtualServerURL = _vs.Url.ToString();
                                _sharePointEntities.SiteCollection[_index].Site[_siteIndex] =
                                    new SharepointXmlEntities.Site();
                                _sharePointEntities.SiteCollection[_index].Site[_siteIndex].VirtualServerURL
                                    = _vs.Url.ToString();
                                _sharePointEntities.SiteCollection[_index].Site[_siteIndex].URL
                                    = _sps.Url;
                                _sharePointEntities.SiteCollection[_index].Site[_siteIndex].ID = _sps.ID.ToString() ;
                                _sps.Close();
                                _sps.Dispose();

                                ++_siteIndex;
                            }
                            ++_index;
                        }
                    } // SPSite loop
                }

                // A second SPGlobalAdmin enumerates the virtual servers again to find those that
                // host no portal.
                SPGlobalAdmin _globalAdmin = new SPGlobalAdmin();
                SPVirtualServerCollection _virtualServers = _globalAdmin.VirtualServers;
                ArrayList filteredVSs = new ArrayList();
                for (int i = 0; i < _virtualServers.Count; ++i)
                {
                    SPVirtualServer vs = _virtualServers[i];

                    // Net effect: only virtual servers in the Ready state that host no portal are
                    // kept, since the last test skips any state other than Ready.
                    if (_vsHashTable.ContainsKey(vs.VirtualServerId.ToString()) ||
                       (SPVirtualServerState.NeedUpgrade == vs.State) ||
                       (SPVirtualServerState.NeedExtend == vs.State) ||
                       (SPVirtualServerState.Ready != vs.State))
                    {
                        continue;
                    }
                    else
                    {
                        filteredVSs.Add(vs);
                    }
                }

                int filteredVSCount = filteredVSs.Count;

                if (filteredVSCount > 0)
                {
                    _sharePointEntities.WSSV2Site = new SharepointXmlEntities.WSSV2Site[filteredVSCount];

                    for (int i = 0; i < filteredVSCount; ++i)
                    {
                        _sharePointEntities.WSSV2Site[i] = new SharepointXmlEntities.WSSV2Site();
                        SPVirtualServer virtualServer = (SPVirtualServer)filteredVSs[i];
                        _sharePointEntities.WSSV2Site[i].URL = virtualServer.Url.ToString();
                        _sharePointEntities.WSSV2Site[i].Description = virtualServer.Description;
                        _sharePointEntities.WSSV2Site[i].ID = virtualServer.VirtualServerId.ToString(); ;


                        SPSiteCollection sCol = virtualServer.Sites;
                        int sColSize = sCol.Count;
                        int WSSV2Site_Index2 = 0;

                        // The site array is created only when there are sites. With none, the
                        // foreach below does not run, so the null array is never indexed.
                        if (sColSize > 0)
                        {
                            _sharePointEntities.WSSV2Site[i].SiteCollection
                                    = new SharepointXmlEntities.Site[sColSize];
                        }

                        foreach (SPSite _site in sCol)
                        {
                            _sharePointEntities.WSSV2Site[i].SiteCollection[WSSV2Site_Index2] =
                                new SharepointXmlEntities.Site();
                            _sharePointEntities.WSSV2Site[i].SiteCollection[WSSV2Site_Index2].URL = _site.Url;
                            _sharePointEntities.WSSV2Site[i].SiteCollection[WSSV2Site_Index2].ID =
                                _site.ID.ToString();
                            _sharePointEntities.WSSV2Site[i].SiteCollection[WSSV2Site_Index2].VirtualServerURL =
                                virtualServer.Url.ToString();
                            _site.Close();
                            _site.Dispose();
                            ++WSSV2Site_Index2;
                        }


                        // Prefixes follow the same pattern: the array is created only for a
                        // positive count, and otherwise the loop runs zero times. Each prefix type
                        // is stored as the integer value of its enum, which
                        // AddTeamsiteToConfigurationDatabase casts back to SPPrefixType.
                        int _prefixes_size = virtualServer.Config.Prefixes.Count;

                        if (_prefixes_size > 0)
                        {
                            _sharePointEntities.WSSV2Site[i].PrefixList
                                    = new SharepointXmlEntities.PrefixType[_prefixes_size];
                        }
                        for (int j = 0; j < _prefixes_size; ++j)
                        {
                            _sharePointEntities.WSSV2Site[i].PrefixList[j] =
                                new SharepointXmlEntities.PrefixType();

                            SPPrefix _prefix = virtualServer.Config.Prefixes[j];
                            int prefixType = (int)_prefix.PrefixType;
                            _sharePointEntities.WSSV2Site[i].PrefixList[j].PrefixName = _prefix.Name;
                            _sharePointEntities.WSSV2Site[i].PrefixList[j].type = prefixType;
                        }

                        // Add WSS V2 team site database information into topology xml
                        int _contentDB_size = virtualServer.ContentDatabases.Count;
                        // Unlike the portal section, every content database of a standalone
                        // virtual server is listed, with no ID filter.
                        if (_contentDB_size > 0)
                        {
                            _sharePointEntities.WSSV2Site[i].TeamSiteDatabase =
                                    new SharepointXmlEntities.TeamDatabase[_contentDB_size];

                            for (int j = 0; j < _contentDB_size; ++j)
                            {
                                _sharePointEntities.WSSV2Site[i].TeamSiteDatabase[j] =
                                    new SharepointXmlEntities.TeamDatabase();

                                SPContentDatabase dbContent = virtualServer.ContentDatabases[j];

                                _sharePointEntities.WSSV2Site[i].TeamSiteDatabase[j].DatabaseName = dbContent.Name;
                                _sharePointEntities.WSSV2Site[i].TeamSiteDatabase[j].ServerName = dbContent.Server;
                                _sharePointEntities.WSSV2Site[i].TeamSiteDatabase[j].WarningCount = dbContent.WarningSiteCount;
                                _sharePointEntities.WSSV2Site[i].TeamSiteDatabase[j].MaximumCount = dbContent.MaximumSiteCount;
                            }
                        }
                    }
                }

                // Serialize the count variable into an XML document
                System.Xml.Serialization.XmlSerializer x
                    = new System.Xml.Serialization.XmlSerializer(typeof(SharepointXmlEntities.SharePointEntities));

                // The writer is closed only after Serialize succeeds; an exception goes to the
                // outer catch, which returns -1.
                XmlTextWriter writer = new XmlTextWriter(xmlFile, Encoding.UTF8);
                x.Serialize(writer, _sharePointEntities);
                writer.Close();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Runs BACKUP DATABASE on the server named by connectionString, with the database name and
        /// target passed as parameters. The disk path is resolved by SQL Server on its own machine.
        /// A SQL error returns -1 with the SqlException text; other failures, such as a failed
        /// Open, return -1 through the outer catch.
        /// </summary>
        public int BackupSqlDB(string connectionString, string dbName, string bkLocation, ref string errExceptionMsg)
        {
            try
            {

                System.Data.SqlClient.SqlConnection myConnection =
                        new System.Data.SqlClient.SqlConnection(connectionString);

                myConnection.Open();

                SqlCommand myCommand = myConnection.CreateCommand();
                string strSQL = "BACKUP DATABASE @dbName TO DISK = @bkLocation";
                myCommand.CommandText = strSQL;
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.AddWithValue("@dbName", dbName);
                myCommand.Parameters.AddWithValue("@bkLocation", bkLocation);

                try
                {
                    myCommand.ExecuteNonQuery();
                }
                catch (System.Data.SqlClient.SqlException Sqlerr)
                {
                    errExceptionMsg = Sqlerr.ToString();
                    return -1;
                }
                myConnection.Close();
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Writes the SSO master secret bytes to a new file. FileMode.CreateNew throws if the file
        /// already exists, so an existing key file is not overwritten. That case, like any other
        /// failure, sets doesMasterKeyExist to 0 and returns -1.
        /// </summary>
        public int BackupSingleSignonMasterKey(string bkSsoKeyLocation, ref int doesMasterKeyExist, ref string errExceptionMsg)
        {
            try
            {
                FileStream _outFileStream = new FileStream(bkSsoKeyLocation, FileMode.CreateNew);
                _outFileStream.Write(Microsoft.SharePoint.Portal.SingleSignon.Configuration.MasterSecret,
                                        0,
                                        Microsoft.SharePoint.Portal.SingleSignon.Configuration.MasterSecret.Length);
                _outFileStream.Close();

                doesMasterKeyExist = 1; // yes
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                doesMasterKeyExist = 0; // no
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Backs up the SSO SQL database through BackupSqlDB, passing its error text through
        /// unchanged; a negative result becomes -1, anything else 0.
        /// </summary>
        public int BackupSingleSignonDb(string connectionString, string dbName, string bkDbLocation,
            string bkSsoKeyLocation, ref int doesMasterKeyExist, ref string errExceptionMsg)
        {
            if (BackupSqlDB(connectionString, dbName, bkDbLocation, ref errExceptionMsg) < 0)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Mirror of BackupSqlDB using RESTORE DATABASE. rstLocation is a path on the SQL Server
        /// machine, and errors are reported at the same two levels.
        /// </summary>
        public int RestoreSqlDB(string connectionString, string dbName, string rstLocation, ref string errExceptionMsg)
        {
            try
            {

                System.Data.SqlClient.SqlConnection myConnection =
                        new System.Data.SqlClient.SqlConnection(connectionString);

                myConnection.Open();

                SqlCommand myCommand = myConnection.CreateCommand();
                string strSQL = "RESTORE DATABASE @dbName FROM DISK = @rstLocation";
                myCommand.CommandText = strSQL;
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.AddWithValue("@dbName", dbName);
                myCommand.Parameters.AddWithValue("@rstLocation", rstLocation);

                try
                {
                    myCommand.ExecuteNonQuery();
                }
                catch (System.Data.SqlClient.SqlException Sqlerr)
                {
                    errExceptionMsg = Sqlerr.ToString();
                    return -1;
                }
                myConnection.Close();
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }
        public int RestoreSingleSignonDb(string AdminDomain, string AdminUser, string ApplicationDomain, string ApplicationUser,
                string DbServer, string DbName, string TicketTimeout, string AuditPurge, string BackupMasterKeyFile, ref string errExceptionMsg)
        {
            try
            {
                // TicketTimeout and AuditPurge must be non-negative decimal strings that fit in a
                // uint. Otherwise Convert throws and the method returns -1 before configuring
                // anything. Example: "10" converts, while "-1" throws.
                uint _singleSignOnTicketTimeOut = System.Convert.ToUInt32(TicketTimeout);
                uint _singleSignOnAuditPurgeDays = System.Convert.ToUInt32(AuditPurge);
                string AdminAccount = AdminDomain + "\\" + AdminUser;
                string MySSOUser = ApplicationDomain + "\\" + ApplicationUser;
                Configuration.ConfigureSecretServer(AdminAccount, MySSOUser,
                        DbServer, DbName, _singleSignOnTicketTimeOut, _singleSignOnAuditPurgeDays);

                FileStream _inStream = new FileStream(BackupMasterKeyFile, FileMode.Open, FileAccess.Read);

                // The whole key file is read into a buffer sized to the file's length and passed
                // with true to RestoreMasterSecret.
                Byte[] _masterKeyBuf = new Byte[_inStream.Length]; ;
                _inStream.Read(_masterKeyBuf, 0, (int)_inStream.Length);
                Configuration.RestoreMasterSecret(_masterKeyBuf, true);
                _inStream.Close();
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Backs up one site collection to backupFile with overwrite set to true. The storage
        /// figure is read first; if that read fails, size keeps the caller's value and the backup
        /// still goes ahead.
        /// </summary>
        public int BackupSite(string virtualServerUrl, string siteUrl, string backupFile, ref long size, ref string errExceptionMsg)
        {
            try
            {
                SPGlobalAdmin _sharePointAdministration = new SPGlobalAdmin();
                SPVirtualServer _virtualServer
                    = _sharePointAdministration.OpenVirtualServer(new Uri(virtualServerUrl));
                try
                {
                    size = _virtualServer.Sites[siteUrl].Usage.Storage;
                }
                catch
                {
                }
                _virtualServer.Sites.Backup(siteUrl, backupFile, true);
                _sharePointAdministration.Close();
                _sharePointAdministration.Dispose();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Takes the index server's backup permission, backs up the search catalog for siteId to
        /// backupFile, and releases the permission on each path out: refused lock, exception and
        /// success.
        /// </summary>
        public int BackupSiteIndex(string serverName, string siteUrl, string siteId, string backupFile, ref string errExceptionMsg)
        {
            mssctlbm.SearchAdminClass sAdmin = new mssctlbm.SearchAdminClass();
            try
            {
                bool lockSuccess = LockIndexServer(sAdmin, serverName);
                if (!lockSuccess)
                {
                    errExceptionMsg = "Couldn't acquire backup lock for index server " + serverName;
                    ReleaseIndexServer(sAdmin, serverName);
                    return -1;
                }

                SearchSite _searchSite = new SearchSite();
                _searchSite.Connect(serverName, siteId);
                _searchSite.BackUp(backupFile, "");
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                ReleaseIndexServer(sAdmin, serverName);
                return -1;
            }

            ReleaseIndexServer(sAdmin, serverName);

            return 0;
        }

        /// <summary>
        /// Same lock-and-release pattern as BackupSiteIndex. The target site's ID comes from
        /// opening siteUrl with SPSite, so the site collection must already exist on this farm when
        /// this runs.
        /// </summary>
        public int RestoreSiteIndex(string serverName, String siteUrl, string restoreFromFile, string restoreToLocation, ref string errExceptionMsg)
        {
            mssctlbm.SearchAdminClass sAdmin = new mssctlbm.SearchAdminClass();
            try
            {
                bool lockSuccess = LockIndexServer(sAdmin, serverName);
                if (!lockSuccess)
                {
                    errExceptionMsg = "Couldn't acquire backup lock for index server " + serverName;
                    ReleaseIndexServer(sAdmin, serverName);
                    return -1;
                }

                SearchSite _searchSite = new SearchSite();
                SPSite _site = new SPSite(siteUrl);

                _searchSite.Restore(serverName, _site.ID.ToString(), restoreFromFile, restoreToLocation, "");
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                ReleaseIndexServer(sAdmin, serverName);
                return -1;
            }

            ReleaseIndexServer(sAdmin, serverName);

            return 0;
        }

        /// <summary>
        /// Restores a site collection from a backup file. Only the exact string "1" enables
        /// overwriting an existing site; any other value passes false.
        /// </summary>
        public int RestoreSite(string siteUrl, String virtualServerUrl, string restoreFromFile, string szOverwriteDestSite, ref string errExceptionMsg)
        {
            try
            {
                SPGlobalAdmin _sharePointAdministration = new SPGlobalAdmin();
                SPVirtualServer _virtualServer
                    = _sharePointAdministration.OpenVirtualServer(new Uri(virtualServerUrl));
                if (szOverwriteDestSite == "1")
                {
                    _virtualServer.Sites.Restore(siteUrl, restoreFromFile, true);
                }
                else
                {
                    _virtualServer.Sites.Restore(siteUrl, restoreFromFile, false);
                }
                _sharePointAdministration.Dispose();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Restores a portal from its site, profile and service databases, marks it Provisioned and
        /// commits it. The master portal assignment runs only after a successful commit, since any
        /// earlier exception returns -1.
        /// </summary>
        public int RestorePortalSite(string PortalUrl, string VSUrl, string SiteDBServer, string SiteDBName, string ProfilesDBServer,
         string ProfilesDBName, string ServiceDBServer, string ServiceDBName, string OverwritePortal, string PortalId, int setAsMasterPortal, ref string errExceptionMsg)
        {
            try
            {
                PortalSite newPortalSite = PortalSite.Restore(PortalUrl, new Uri(VSUrl), SiteDBServer, SiteDBName, ProfilesDBServer, ProfilesDBName, ServiceDBServer,
                               ServiceDBName);

                newPortalSite.Status = TopologyStatus.Provisioned;
                newPortalSite.Commit(true);

                // The master portal is assigned when setAsMasterPortal is 1.
                if (setAsMasterPortal == 1)
                {
                    m_defaultTopologyManager.GlobalProperties.MasterPortalSite = newPortalSite;
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Return codes: 0 when no portal has this exact URL or it was deleted; 1 when it exists
        /// and OverwritePortal is not "1", with a message saying it already exists; -1 on
        /// exception. The second Delete argument is false only when AreSqlDbsRemote is 0; for
        /// example, 2 passes true.
        /// </summary>
        public int DeletePortalSite(string PortalUrl, string PortalId, string OverwritePortal, int AreSqlDbsRemote, ref string errExceptionMsg)
        {
            try
            {
                PortalSite _ps = GetPortalByUrl(PortalUrl);
                if (null != _ps)
                {
                    if (OverwritePortal == "1")
                    {
                        if (AreSqlDbsRemote == 0)
                        {
                            m_defaultTopologyManager.PortalSites.Delete(_ps, false);
                        }
                        else
                        {
                            m_defaultTopologyManager.PortalSites.Delete(_ps, true);
                        }
                    }
                    else
                    {
                        errExceptionMsg = "Error: Portal " + PortalUrl + " already exists.";
                        return 1;
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        public int AddPortalSiteUrlToConfigurationDatabase(string strSiteUrl, string strVirtualServerUrl, ref int foundSite, ref string errExceptionMsg)
        {
            SPGlobalAdmin _sharePointAdministration = new SPGlobalAdmin();
            try
            {
                SPVirtualServer _virtualServer = _sharePointAdministration.OpenVirtualServer(new Uri(strVirtualServerUrl));
                if (null == _virtualServer)
                {
                    errExceptionMsg = "Error opening Virtual Server " + strVirtualServerUrl;
                    return -1;
                }

                SPSiteCollection spVsSites = _virtualServer.Sites;

                string[] sites = spVsSites.Names;

                foreach (string siteName in sites)
                {
                    // The URL is rebuilt with the http scheme, so a strSiteUrl that starts with
                    // https never matches, and the site is added instead.
                    string strConstructedSiteUrl = string.Format("http://{0}/{1}",
                        _virtualServer.HostName, siteName);
                    string strApp = strConstructedSiteUrl + ";" + strSiteUrl;
                    // Every site compared is written to the console, so no desktop session is
                    // needed.
                    System.Console.WriteLine(strApp);
                    if (strConstructedSiteUrl == strSiteUrl)
                    {
                        foundSite = 1;
                        break;
                    }
                }

                if (0 == foundSite)
                {
                    string strServerUrl = GetServerUrl(strSiteUrl);

                    if (null != strServerUrl)
                    {
                        System.Console.WriteLine("Server Url: " + strServerUrl);
                        // The site is owned by the account the restore runs under, as the document
                        // restore does for the site collections it creates; no email is known here.
                        SPSite _siteProxy
                            = spVsSites.Add(strServerUrl, System.Security.Principal.WindowsIdentity.GetCurrent().Name, "");
                    }
                    else
                    {
                        errExceptionMsg = "Got null parsing url '" + strSiteUrl + "' for server url";
                        return -1;
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Recreates document workspaces listed in the backup INI file that the farm does not have.
        /// Every entry is read and checked before any workspace is added, so a bad entry returns 1
        /// with nothing changed. Returns 2 when the count is zero and 0 otherwise. The method has
        /// no try block, so topology exceptions, including a duplicate existing name from
        /// Hashtable.Add, reach the caller.
        /// </summary>
        public int AddWorkspacesToConfigurationDatabase(string spIniFile, ref string errExceptionMsg)
        {
            int rc = -1;
            int i = 0;
            int numworkspaces = -1;
            int workspace_num = 0;
            StringBuilder _strName = new StringBuilder(256);
            StringBuilder _strUrl = new StringBuilder(256);

            Hashtable _cWorkspaceHash = new Hashtable();

            ArrayList _alWorkspace = new ArrayList();

            // The default document service must exist, because its server name is used to rebuild
            // every workspace URL; DoesDefaultDocumentServiceExist reports this.
            DocumentService defaultWsDocService = m_defaultTopologyManager.GlobalProperties.DefaultDocumentService;

            DocumentWorkspaceCollection defaultWsDocCol = m_defaultTopologyManager.DocumentWorkspaces;

            //register all the current doc workspaces
            foreach (DocumentWorkspace currDocWorkspace in defaultWsDocCol)
            {
                _cWorkspaceHash.Add(currDocWorkspace.Name, currDocWorkspace.Name);
            }


            /*[Workspaces]
             numworkspaces=2		
             workspace_name_1=<name>
             workspace_url_1=<url>
             workspace_name_2=<name>
             workspace_url_2=<url>*/

            numworkspaces = GetPrivateProfileInt("Workspaces", "numworkspaces", -1, spIniFile);
            if (numworkspaces == -1)
            {
                errExceptionMsg = "Error reading INI entry 'numworkspaces' from file " + spIniFile;
                return 1;
            }
            if (0 == numworkspaces)
            {
                errExceptionMsg = "No workspaces were available at backup time";
                return 2;
            }
            workspace_num = 1;
            for (; workspace_num <= numworkspaces; ++workspace_num)
            {

                // A missing key yields the default text and an empty value yields rc 0; both count
                // as a read error. Values longer than the 255 characters a 256-character buffer
                // holds are truncated.
                rc = GetPrivateProfileString("Workspaces", "workspace_name_" + workspace_num.ToString(), "NOT_AVAILABLE", _strName, 256, spIniFile);
                if ((_strName.ToString() == "NOT_AVAILABLE") || (0 >= rc))
                {
                    errExceptionMsg = "Error reading INI entry for Workspace Name from file " + spIniFile;
                    return 1;
                }


                rc = GetPrivateProfileString("Workspaces", "workspace_url_" + workspace_num.ToString(), "NOT_AVAILABLE", _strUrl, 256, spIniFile);
                if ((_strUrl.ToString() == "NOT_AVAILABLE") || (0 >= rc))
                {
                    errExceptionMsg = "Error reading INI entry for Workspace Url from file " + spIniFile;
                    return 1;
                }

                TmpDocWorkspace currDocWorkspace = new TmpDocWorkspace();
                currDocWorkspace.Name = _strName.ToString();
                currDocWorkspace.Url = _strUrl.ToString();

                _alWorkspace.Add(currDocWorkspace);
            }

            for (i = 0; i < _alWorkspace.Count; ++i)
            {

                TmpDocWorkspace _tmpwskp = (TmpDocWorkspace)_alWorkspace[i];
                if (false == _cWorkspaceHash.ContainsKey(_tmpwskp.Name))
                {
                    string serverAbsUrl = GetServerUrl(_tmpwskp.Url);
                    string realUrl;
                    if (null == serverAbsUrl)
                    {
                        realUrl = string.Format("http://{0}/{1}",
                    defaultWsDocService.Server.Name, _tmpwskp.Name);
                        DocumentWorkspace nDocWorkspace = new DocumentWorkspace(_tmpwskp.Name, realUrl, defaultWsDocService);
                        m_defaultTopologyManager.DocumentWorkspaces.Add(nDocWorkspace);
                    }
                    else
                    {
                        realUrl = string.Format("http://{0}/{1}",
                   defaultWsDocService.Server.Name, serverAbsUrl);

                        DocumentWorkspace nDocWorkspace = new DocumentWorkspace(_tmpwskp.Name, realUrl, defaultWsDocService);
                        m_defaultTopologyManager.DocumentWorkspaces.Add(nDocWorkspace);
                    }

                }
            }

            return 0;
        }

        /// <summary>
        /// Registers a content database from the INI file with its warning and maximum site counts.
        /// dbType 1 selects the "Site Content Database" section and skips the extension and prefix
        /// work; any other value uses "Teamsite Database". INI problems return 1 and SharePoint
        /// failures return -1. Both counts are read before any SharePoint object is opened.
        /// </summary>
        public int AddTeamsiteToConfigurationDatabase(string spIniFile, string virtualServer, string dbServer,
                            string dbName, int dbType, string extendVirtualServer, ref string errExceptionMsg)
        {
            int rc = -1;
            int maxValue = -1;
            int warnValue = -1;
            string section = " ";
            StringBuilder prefixName = new StringBuilder(256);

            if (1 == dbType)
            {
                section = "Site Content Database";
            }
            else
            {
                section = "Teamsite Database";
            }

            // GetPrivateProfileInt returns the -1 default for a missing key, so a stored value of
            // -1 cannot be told apart from a missing one and also returns 1.
            warnValue = GetPrivateProfileInt(section, "Warning Site Count", -1, spIniFile);
            if (-1 == warnValue)
            {
                errExceptionMsg = "Error reading INI entry " + "'Warning Site Count'" +
                    " from file " + spIniFile;
                return 1;
            }

            maxValue = GetPrivateProfileInt(section, "Maximum Site Count", -1, spIniFile);
            if (-1 == maxValue)
            {
                errExceptionMsg = "Error reading INI entry 'maxSiteCount'" + " from file " + spIniFile;
                return 1;
            }

            try
            {

                SPGlobalAdmin _sharePointAdministration = new SPGlobalAdmin();
                SPVirtualServer _virtualServer = _sharePointAdministration.OpenVirtualServer(new Uri(virtualServer));
                if (null == _virtualServer)
                {
                    errExceptionMsg = "Error opening Virtual Server " + virtualServer;
                    return -1;
                }

                if (1 != dbType) // only add valid prefixes if this is not a portal
                {
                    // A virtual server that needs extending is extended only when
                    // extendVirtualServer is "1", using the default application pool. Otherwise
                    // the method returns -1 before touching prefixes or databases.
                    if (_virtualServer.State == SPVirtualServerState.NeedExtend)
                    {
                        if (extendVirtualServer == "1")
                        {
                            _virtualServer = _sharePointAdministration.ExtendVirtualServer(new Uri(virtualServer), false, TopologyManager.DefaultApplicationPoolName, false, null, null);
                            if (null == _virtualServer)
                            {
                                errExceptionMsg = "Error extending Virtual Server " + virtualServer;
                                return -1;
                            }
                        }
                        else
                        {
                            errExceptionMsg = "Error: Virtual Server " + virtualServer + " needs to be extended";
                            return -1;
                        }
                    }

                    int numprefixes = 0;
                    numprefixes = GetPrivateProfileInt(section, "numprefixes", -1, spIniFile);
                    if (numprefixes == -1)
                    {
                        errExceptionMsg = "Error reading INI entry 'numprefixes'" + " from file " + spIniFile;
                        return 1;
                    }

                    // Prefixes are numbered from 1. A missing or empty name is skipped, but a name
                    // without a readable type aborts with 1, possibly after earlier prefixes were
                    // already added. A prefix already present keeps its existing type.
                    for (int i = 1; i <= numprefixes; ++i)
                    {
                        rc = GetPrivateProfileString(section, String.Format("prefix_{0}_name", i),
                         "NOT_AVAILABLE", prefixName, 256, spIniFile);

                        if ((prefixName.ToString() == "NOT_AVAILABLE") || (0 >= rc))
                        {
                            continue;
                        }

                        int prefixType = GetPrivateProfileInt(section, String.Format("prefix_{0}_type", i), -1, spIniFile);
                        if (prefixType == -1)
                        {
                            errExceptionMsg = "Error reading INI entry for " + String.Format("'prefix_{0}_type'", i) +
                                 "from file " + spIniFile;
                            return 1;
                        }

                        if (false == _virtualServer.Config.Prefixes.Contains(prefixName.ToString()))
                        {
                            _virtualServer.Config.Prefixes.Add(prefixName.ToString(), (SPPrefixType)prefixType);
                        }
                    }
                }

                // The content database is added last, with the INI warning and maximum counts,
                // after any extension and prefix registration.
                SPContentDatabase _contentDatabase = _virtualServer.ContentDatabases.Add(dbServer, dbName, "", "", warnValue, maxValue, 0);
                if (null == _contentDatabase)
                {
                    errExceptionMsg = "Error creating Content Database " + dbName;
                    return -1;
                }

            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Finds the first portal whose URL matches portalUrl ignoring case and calls
        /// PrepareForBackup on it. Returns 0 when prepared, 1 when no portal matches, and -1 on
        /// exception.
        /// </summary>
        public int PreparePortalSiteForBackup(string portalUrl, ref string errExceptionMsg)
        {
            PortalSiteCollection _portalSites = m_defaultTopologyManager.PortalSites;
            try
            {
                foreach (PortalSite _ps in _portalSites)
                {
                    if (_ps.Url.ToString().ToLower() == portalUrl.ToLower())
                    {
                        _ps.PrepareForBackup();
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Reads one site URL per line from InFile and writes one formatted line to outFile,
        /// replacing its contents, for each site that SPSite can open; lines that fail are dropped
        /// silently. Unlike the other methods, the error text is the message followed by the stack
        /// trace.
        /// </summary>
        public int CheckandFormatPaths(string InFile, string outFile, ref string errExceptionMsg)
        {
            try
            {
                string siteUrl;
                string serverRelUrl;
                string absoluteUrl;
                string siteCollectionType = "Site Collection";
                string serverName = "";
                string strOut = "";
                int idx;
                StringBuilder contentV = new StringBuilder();

                string[] sitesInBackupList = System.IO.File.ReadAllLines(InFile);
                foreach (string absUrl in sitesInBackupList)
                {
                    SPSite spSite;
                    try
                    {
                        spSite = new SPSite(absUrl);

                        serverRelUrl = spSite.ServerRelativeUrl;
                        if (serverRelUrl.StartsWith("/"))
                        {
                            serverRelUrl = serverRelUrl.Remove(0, 1);
                        }

                        absoluteUrl = spSite.Url;
                        siteUrl = absoluteUrl;

                        // The server part is taken as everything before the relative path inside
                        // the absolute URL. For a root site the path is empty, so the absolute
                        // URL itself is the server part.
                        if (serverRelUrl.Length > 0)
                        {
                            idx = absoluteUrl.LastIndexOf(serverRelUrl);

                            // serverName is declared outside the loop, so when the relative path
                            // is not found past index 0, the previous line's server part is
                            // reused, or the empty string for the first line.
                            if (idx > 0)
                            {
                                serverName = absoluteUrl.Substring(0, idx);
                            }
                        }
                        else
                        {
                            serverName = absoluteUrl.TrimEnd('/') + "/";
                        }

                        strOut = siteCollectionType;
                        strOut += "\\";
                        strOut += serverName;
                        strOut += "|";
                        // The input line itself, not spSite.Url, is written as the site URL.
                        strOut += absUrl;
                        strOut += "|";
                        strOut += spSite.ID;
                        strOut += "| | ";
                        strOut += "\\";
                        strOut += "Place Holder";

                        contentV.AppendLine(strOut);
                        spSite.Dispose();
                    }
                    catch
                    {
                        continue;
                    }
                }
                System.IO.File.WriteAllText(outFile, contentV.ToString());
            }
            catch (Exception e)
            {
                errExceptionMsg = e.Message;
                errExceptionMsg += e.StackTrace;
                return -1;
            }
            return 0;
        }
    }
}
