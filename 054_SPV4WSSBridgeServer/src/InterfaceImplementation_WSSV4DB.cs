/*
 * Collects a SharePoint farm's topology and runs backup and restore work against it, returning 0
 * or true on success and a failure code plus exception text through a ref string on most paths.
 * Topology is written as INI-style text by GetTopology or as serialized XML by GetXmlMOSSTopology,
 * both walking the backup-restore component tree and the caches that GetDatabases fills.
 * Invoke2k10PowerShellCmd deserializes a request into inputParams, which populate2k10Command,
 * IsUseSPAdminAPI and RestoreFarmItemUsingSPAdmin then read, so that call must come first.
 * InitializeEventLogger sets m_focus, which registry lookups, site-discovery checks and the site
 * export helper all depend on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Collections;
using System.Configuration;
using System.Reflection;
using System.Runtime.InteropServices;

using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security;
using System.Collections.ObjectModel;

using System.Management.Automation;
using System.Management.Automation.Runspaces;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration.Backup;
using Microsoft.SharePoint.Administration;
using Microsoft.Win32;

using ManagedLogging;
using SharepointXmlEntities;
using SharepointHelper;

using Microsoft.SharePoint.Search.Administration;
using Microsoft.SharePoint.Search;

namespace SPV4WSSBridgeServer
{
    /// <summary>
    /// Fixed class GUID that COM clients use to create this class; changing it breaks any client
    /// registered against the current value.
    /// </summary>
    [Guid("B3B8E182-C81C-4cc7-A687-C20877D86058")]
    public class InterfaceImplementation_WSSV4DB : IManagedInterface_WSSV4DB
    {
        /// <summary>
        /// Exact entity-type strings that getEntityType compares case-sensitively against the
        /// request's EntityType; SITE_COLLECTION also begins every line that CheckandFormatPaths
        /// writes.
        /// </summary>
        const string SITE_COLLECTION = "Site Collection";
        const string SERVICE_APPLICATION = "Service Application";
        const string SERVICE_APPLICATION_PROXY = "Service Application Proxy";

        #region import

        /// <summary>
        /// Reads one INI value into the buffer and returns the number of characters copied,
        /// excluding the terminating null; when the key is missing the third argument is copied
        /// instead, which AddWssWebAppContentDbToConfigDb uses as a sentinel.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpString, System.Text.StringBuilder lpReturnedString, int nSize, string lpFileName);

        /// <summary>
        /// Reads an INI value as an integer and returns nDefault when the key is missing; callers
        /// pass -1 so that -1 means "not found".
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileInt")]
        private static extern int GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);

        /// <summary>
        /// Writes one key into an INI section; it is the counterpart of the two readers above.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        #endregion

        /// <summary>
        /// Must run before any method that reads m_focus (topology XML, registry lookups, site
        /// export and import), since m_focus otherwise stays an empty string. The same instance
        /// name is handed to the shared logger together with the job id.
        /// </summary>
        public void InitializeEventLogger(String sGalaxyInstanceName, String sAppName, int jobId)
        {
            m_focus = sGalaxyInstanceName;
            ManagedLogging.EvEventLogger.Instance.Initialize(sAppName, sGalaxyInstanceName, jobId);

        }

        #region "Private Member Variables"
       
        /// <summary>
        /// Request parsed by Invoke2k10PowerShellCmd; it stays null until then, and
        /// populate2k10Command, IsUseSPAdminAPI and RestoreFarmItemUsingSPAdmin dereference it
        /// directly.
        /// </summary>
        private SharePoint2k10Parameter.SharePoint2k10Parameter inputParams = null;
        /// <summary>
        /// Human-readable text of the cmdlet being built, used for logging and appended to the
        /// caller's error text; RunPowerShellCmd(ref String) empties it after the command has run
        /// or thrown, so one request's text does not carry into the next.
        /// </summary>
        private System.Text.StringBuilder m_cmdString = new System.Text.StringBuilder();

        /// <summary>
        /// Filled by GetDatabases, which clears them first, so calling GetDatabases twice on one
        /// instance adds no duplicate entries.
        /// </summary>
        List<SPDatabase> _liSPD = new List<SPDatabase>();
        /// <summary>
        /// Every web application of every SPWebService, Central Administration included; most
        /// consumers skip that one by testing IsAdministrationWebApplication.
        /// </summary>
        List<SPWebApplication> _liWAs = new List<SPWebApplication>();
        /// <summary>
        /// String IDs of the content databases listed while writing web applications;
        /// GetXmlMOSSTopology checks this list so content databases are not treated as
        /// configuration databases in its final scan.
        /// </summary>
        List<String> _liCDIDs = new List<string>();

        /// <summary>
        /// Working list for one Project Server service application at a time; its sites are copied
        /// out with ToArray before the next application clears it.
        /// </summary>
        private List<SharepointXmlEntities.ProjectServerSite> saProjectSiteList = new List<ProjectServerSite>();

        /// <summary>
        /// Staging directory taken from the request by populate2k10Command and read later by
        /// RestoreFarmItemUsingSPAdmin as the restore source, so the command must be populated
        /// first, which RunPowerShellCmd(ref String) guarantees.
        /// </summary>
        string m_sStagingPath = "";

        Dictionary<String, SearchApplicationInformation> _liIndexInfo = new Dictionary<string, SearchApplicationInformation>();

        // WSS V4 only fields
        private List<SharepointXmlEntities.ServiceApplication> saList = new List<ServiceApplication>();
        /// <summary>
        /// Service application proxies found under the shared-services node; only their full paths
        /// are recorded.
        /// </summary>
        private List<SharepointXmlEntities.ServiceApplicationProxy> saProxyList = new List<ServiceApplicationProxy>();
        /// <summary>
        /// Parallel to _liSADBs: entry i holds the SQL service instance display name of the
        /// database whose name is entry i there. Both lists describe the databases of one service
        /// application at a time.
        /// </summary>
        private List<String> _liSADBSRVs = new List<string>();
        /// <summary>
        /// Database names for the service application currently being read; they are cleared before
        /// each application and copied into its record with ToArray.
        /// </summary>
        private List<string> _liSADBs = new List<string>();

        #endregion
        /// <summary>
        /// Instance name from InitializeEventLogger; it selects the registry subtree and is passed
        /// to Utility and the site export helper.
        /// </summary>
        private String m_focus = "";

        public enum EntityType
        {
            None = 0,
            Exists = 1,
            VersionExists = 2,
        }



        /// <summary>
        /// Kind of farm item a request targets; getEntityType derives it from text, and
        /// populate2k10Command builds a different cmdlet for each value.
        /// </summary>
        public enum SPDBENTITY
        {
            SP_TYPE_UNKNOWN,
            SITE_COLLECTION_TYPE,
            SERVICE_APPLICATION_TYPE,
            SERVICE_APPLICATION_PROXY_TYPE
        }

        #region helper functions
        /// <summary>
        /// Exact, case-sensitive match against the three constants. Any other text, including null
        /// or "site collection" in lower case, yields SP_TYPE_UNKNOWN, which populate2k10Command
        /// rejects with an error.
        /// </summary>
        public SPDBENTITY getEntityType(string dataTypeStr)
        {
            SPDBENTITY retVal = SPDBENTITY.SP_TYPE_UNKNOWN;
            if (dataTypeStr == InterfaceImplementation_WSSV4DB.SITE_COLLECTION)
            {
                retVal = SPDBENTITY.SITE_COLLECTION_TYPE;
            }
            else if (dataTypeStr == InterfaceImplementation_WSSV4DB.SERVICE_APPLICATION)
            {
                retVal = SPDBENTITY.SERVICE_APPLICATION_TYPE;
            }
            else if (dataTypeStr == InterfaceImplementation_WSSV4DB.SERVICE_APPLICATION_PROXY)
            {
                retVal = SPDBENTITY.SERVICE_APPLICATION_PROXY_TYPE;
            }
            return retVal;
        }


        public bool parseCommandParameters(String path, ref String[] cmdParams, ref String errExceptionMsg)
        {
            bool ret = false;
            try
            {
                char[] seperators = { '\\', '|' };
                cmdParams = path.Split(seperators);

                if (cmdParams.Length > 1)
                    ret = true;
            }
            catch (Exception e)
            {
                // A null path makes Split throw NullReferenceException, which ends here; the
                // caller receives the message followed by the stack trace.
                errExceptionMsg = e.Message + e.StackTrace;
                ret = false;
            }
            return ret;
        }


        /// <summary>
        /// Turns a local path on a given machine into an administrative-share UNC path; for example
        /// "C:\Index\App" on machine "SRV1" becomes "\\SRV1\C$\Index\App".
        /// </summary>
        private string GetPathInUNC(string strFilePath, string strMachineName)
        {
            string strUNCPath = strFilePath;
            // Every ':' is replaced, not just the drive-letter one, so the input is expected to be
            // a plain local path.
            strUNCPath = strUNCPath.Replace(':', '$');
            return String.Format(@"\\{0}\{1}", strMachineName, strUNCPath);
        }

        /// <summary>
        /// Refills both caches from a single pass over the local farm's services: every database of
        /// every database-service instance, and every web application of every web service.
        /// GetXmlMOSSTopology, GetTopology and CheckandFormatPaths call it before using
        /// GetSPDatabase, GetSPSite or _liWAs, which return nothing useful on an empty cache.
        /// </summary>
        private void GetDatabases()
        {
            SPFarm objFarm = SPFarm.Local;
            _liSPD.Clear();
            _liWAs.Clear();
            foreach (SPService srv in objFarm.Services)
            {
                if (srv is SPDatabaseService)
                {
                    SPDatabaseService dBSrv = (SPDatabaseService)srv;
                    foreach (SPDatabaseServiceInstance inst in dBSrv.Instances)
                    {
                        foreach (SPDatabase db in inst.Databases)
                        {
                            _liSPD.Add(db);
                        }
                    }
                }
                if (srv is SPWebService)
                {
                    SPWebService webSrv = (SPWebService)srv;
                    foreach (SPWebApplication db in webSrv.WebApplications)
                    {
                        _liWAs.Add(db);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search of the cached databases by Id. It returns null when the Id is absent or
        /// GetDatabases has not run; callers read properties from the result straight away, so a
        /// miss throws inside their try blocks.
        /// </summary>
        private SPDatabase GetSPDatabase(Guid guid)
        {
            foreach (SPDatabase db in _liSPD)
            {
                if (db.Id.CompareTo(guid) == 0)
                    return db;
            }
            return null;
        }

        /// <summary>
        /// Same linear search over the cached web applications; unlike the name-based overload it
        /// can return Central Administration.
        /// </summary>
        private SPWebApplication GetSPWebApplication(Guid guid)
        {
            foreach (SPWebApplication wa in _liWAs)
            {
                if (wa.Id.CompareTo(guid) == 0)
                    return wa;
            }
            return null;
        }

        /// <summary>
        /// Queries the live farm rather than the cache, so it works without GetDatabases. The first
        /// non-administration web application whose default-zone URL text or Name equals the
        /// argument exactly is returned, and null when none matches. Both RestoreSite and
        /// IsWSSWebAppConfigured resolve their web application here.
        /// </summary>
        private SPWebApplication GetSPWebApplication(string name)
        {
            SPFarm objFarm = SPFarm.Local;
            foreach (SPService srv in objFarm.Services)
            {
                if (srv is SPWebService)
                {
                    SPWebService webSrv = (SPWebService)srv;
                    foreach (SPWebApplication wa in webSrv.WebApplications)
                    {
                        if (wa.IsAdministrationWebApplication)
                        {
                            // ignore Central Admin
                        }
                        else if (wa.GetResponseUri(SPUrlZone.Default).ToString() == name ||
                        wa.Name == name)
                        {
                            return wa;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks every site collection of every cached web application, Central Administration
        /// included, and returns the first whose ID matches, or null. Because the search is linear,
        /// its cost grows with the total number of sites in the farm.
        /// </summary>
        private SPSite GetSPSite(Guid guid)
        {
            foreach (SPWebApplication wa in _liWAs)
            {
                SPSiteCollection sites = wa.Sites;
                foreach (SPSite site in sites)
                {
                    if (site.ID.CompareTo(guid) == 0)
                        return site;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads an instance property by reflection whether it is public or not, which lets the
        /// topology code pull values such as SearchDatabase or AdminName that the object model does
        /// not expose. When no property has that name, GetProperty returns null and the GetValue
        /// call throws NullReferenceException inside the caller's try block.
        /// </summary>
        private Object GetPrivatePropertyValue(Object instance, string name)
        {
            Type instType = instance.GetType();
            PropertyInfo pi = instType.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return pi.GetValue(instance, null);
        }


        /// <summary>
        /// Rewrites the "server" key of a semicolon-separated connection string to the given server
        /// name. Trace for "Server=OLD;Database=X" with server "NEW": the whole string is
        /// lower-cased and split into "server=old" and "database=x"; the first block gives
        /// "server=NEW" and the second appends ";database=x", so the result is
        /// "server=NEW;database=x". When no block yields output, the input is returned unchanged.
        /// </summary>
        private String CheckAndEditConnectionString(String strConnectionString, String strServerName)
        {
            String[] strSeparatedStrings = null;
            char[] Separator = { ';' };
            String outConnectionString = "";
            
            String lowerStrConnectionString = strConnectionString.ToLower();

            try
            {
                strSeparatedStrings = lowerStrConnectionString.Split(Separator);
                for (int i = 0; i < strSeparatedStrings.Length; i++)
                {
                    String strBlock = strSeparatedStrings[i];
                    // Blocks without '=' are dropped, such as the empty piece that follows a
                    // trailing ';'.
                    int k = strBlock.IndexOf("=");
                    if (k > -1)
                    {
                        String strKeyName = strBlock.Substring(0, k);
                        // Only the first '=' splits a block, so a value that itself contains '='
                        // stays whole.
                        k++;
                        String strKeyValue = strBlock.Substring(k);
                        // The server pair is placed ahead of any key/value pairs seen before
                        // "server", so none of them is dropped.
                        if (strKeyName == "server")
                        {
                            // The comparison is case-insensitive because both sides are
                            // lower-cased; on a match the original string is returned with its
                            // casing intact and nothing is rebuilt.
                            if (strKeyValue == strServerName.ToLower())
                            {
                                return strConnectionString;
                            }
                            strKeyValue = strServerName;
                            outConnectionString = String.Format("{0}={1}", strKeyName, strKeyValue) + outConnectionString;
                        }
                        else
                        {
                            outConnectionString += String.Format(";{0}={1}", strKeyName, strKeyValue);
                        }
                    }
                }
                if (outConnectionString != "")
                {
                    return outConnectionString;
                }
                else
                {
                    return strConnectionString;
                }
            }
            catch (Exception)
            {
                // Any failure, for example a null connection string, returns the input as it was.
                return strConnectionString;
            }
        }
        #endregion



        #region WSS V4 specific methods

        public int GetEntityCount(SPBackupRestoreObjectCollection collection, string entityType,
                     ref String errExceptionMsg)
        {
            int count = 0;

            try
            {

            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();

            }
            return count;
        }

        /// <summary>
        /// Builds a SharePointEntities object and serializes it to xmlFile. Service applications,
        /// proxies and search come from the backup-restore component tree; web applications, site
        /// collections, optional per-web site export lists and the configuration database come from
        /// the GetDatabases caches. The method returns 0 on success, and -1 with text in
        /// errExceptionMsg when the tree is empty or an uncaught exception occurs. Many inner
        /// failures are swallowed, so an item that fails to read is left out or only partly filled
        /// rather than failing the whole call.
        /// </summary>
        public int GetXmlMOSSTopology(String xmlFile, String agentDir, ref String errExceptionMsg)
        {
            Hashtable htSearchInfo = new Hashtable();
            // The old file is deleted first because FileMode.OpenOrCreate does not truncate, and a
            // shorter document written over a longer one would leave the old tail behind.
            if (System.IO.File.Exists(xmlFile))
            {
                System.IO.File.Delete(xmlFile);
            }
            System.IO.FileStream fs = new FileStream(xmlFile,
                                         FileMode.OpenOrCreate);
            SPBackupRestoreObjectCollection collection = null;
            try
            {
                // A full-backup operation pointed at agentDir is created only so that FindItems
                // can list the farm's components; this method never runs it.
                SPBackupSettings backupSettings = SPBackupRestoreSettings.GetBackupSettings(agentDir, "full");
                backupSettings.IsVerbose = true;
                Guid operationGUID = SPBackupRestoreConsole.CreateBackupRestore(backupSettings);

                // A null item name asks for the whole component tree, and index 0 is taken as its
                // root.
                collection = SPBackupRestoreConsole.FindItems(operationGUID, null);

                // The finally block still closes the stream on this early return, leaving an empty
                // file behind.
                if (collection.Count == 0)
                {
                    errExceptionMsg = "No backup items found";
                    return -1;
                }



                // cache the database list
                GetDatabases();


                XmlSerializer serializer = new XmlSerializer(typeof(SharepointXmlEntities.SharePointEntities));
                SharepointXmlEntities.SharePointEntities sharePointEntities = new SharepointXmlEntities.SharePointEntities();


                sharePointEntities.SPVersion = 103;

                sharePointEntities.DisplayVersionName = "";

                // Components are recognized by the text that their IBackupRestore object's
                // ToString returns, so a component is only picked up when that text contains, or
                // for two branches equals, the expected name.
                SPBackupRestoreObject rootObj = collection[0];
                foreach (SPBackupRestoreObject objLevel1 in rootObj.Children)
                {
                    IBackupRestore ibrLevel1 = objLevel1.IBackupRestore;
                    if (ibrLevel1.ToString().Contains("SPBackupRestoreSharedServices"))
                    {
                        foreach (SPBackupRestoreObject objLevel2 in objLevel1.Children)
                        {
                            IBackupRestore ibrLevel2 = objLevel2.IBackupRestore;
                            if (ibrLevel2.ToString().Contains("SPBackupRestoreSharedServicesApplications"))
                            {
                                foreach (SPBackupRestoreObject objLevel3 in objLevel2.Children)
                                {
                                    try
                                    {
                                        IBackupRestore ibrLevel3 = objLevel3.IBackupRestore;

                                        // Each service application is identified by the full path
                                        // of its component in the backup tree.
                                        ServiceApplication sa = new ServiceApplication();
                                        sa.Name = objLevel3.FullPath;
                                        // The database lists are shared fields, so they are
                                        // emptied at the start of each application to keep one
                                        // application's databases out of the next.
                                        if (_liSADBs.Count > 0)
                                        {
                                            _liSADBSRVs.Clear();
                                            _liSADBs.Clear();
                                        }
                                        if (ibrLevel3.ToString().Contains("Project Server Service Application"))
                                        {
                                            try
                                            {
                                                int pSiteListSize = 0;
                                                bool _proJectSADLLAvail = false;
                                                object projectSite = null;
                                                try
                                                {
                                                    // The Project Server administration assembly is
                                                    // loaded by name; if loading or creating the type
                                                    // fails, the flag stays false and the application is
                                                    // written without any project sites.
                                                    System.Reflection.Assembly pSarsser = System.Reflection.Assembly.Load("Microsoft.Office.Project.Server.Administration, Version=14.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                                                    Type psA = pSarsser.GetType("Microsoft.Office.Project.Server.Administration.ProjectSite", true, true);
                                                    // This instance only proves that the type can be
                                                    // created; the variable is reassigned to each
                                                    // ProjectSite component further down.
                                                    projectSite = Activator.CreateInstance(psA);
                                                    _proJectSADLLAvail = true;
                                                }
                                                catch (Exception )
                                                {
                                                }

                                                // saProjectSiteList, a member list, is cleared for
                                                // each Project Server application, so it gets only
                                                // its own sites.
                                                if (_proJectSADLLAvail)
                                                {
                                                    saProjectSiteList.Clear();
                                                    foreach (SPBackupRestoreObject objLevel4 in objLevel3.Children)
                                                    {
                                                        if (objLevel4.IBackupRestore.ToString().Contains("ProjectSite"))
                                                        {
                                                            SharepointXmlEntities.ProjectServerSite pSite = new ProjectServerSite();
                                                            try
                                                            {
                                                                // AdminName and SiteId are read by reflection;
                                                                // SiteId is resolved to the site's URL through the
                                                                // cached web applications via GetSPSite.
                                                                projectSite = objLevel4.IBackupRestore;
                                                                pSite.adminAccount = GetPrivatePropertyValue(projectSite, "AdminName").ToString();
                                                                Guid SiteId = (Guid)GetPrivatePropertyValue(projectSite, "SiteId");
                                                                SPSite sharepointSite = GetSPSite(SiteId);
                                                                pSite.siteUrl = sharepointSite.Url;

                                                                // Each of the four project databases gets its
                                                                // connection string rewritten to its own SQL service
                                                                // instance display name, plus its Id as text.
                                                                SPDatabase db1 = (SPDatabase)GetPrivatePropertyValue(projectSite, "PublishedDatabase");
                                                                pSite.ProjectServerPublishedDatabase = new Database();
                                                                pSite.ProjectServerPublishedDatabase.ConnectionString = CheckAndEditConnectionString(db1.DatabaseConnectionString, db1.ServiceInstance.DisplayName);
                                                                pSite.ProjectServerPublishedDatabase.ID = db1.Id.ToString();

                                                                db1 = (SPDatabase)GetPrivatePropertyValue(projectSite, "WorkingDatabase");
                                                                pSite.ProjectServerDraftDatabase = new Database();
                                                                pSite.ProjectServerDraftDatabase.ConnectionString = CheckAndEditConnectionString(db1.DatabaseConnectionString, db1.ServiceInstance.DisplayName);
                                                                pSite.ProjectServerDraftDatabase.ID = db1.Id.ToString();

                                                                db1 = (SPDatabase)GetPrivatePropertyValue(projectSite, "VersionsDatabase");
                                                                pSite.ProjectServerArchivedDatabase = new Database();
                                                                pSite.ProjectServerArchivedDatabase.ConnectionString = CheckAndEditConnectionString(db1.DatabaseConnectionString, db1.ServiceInstance.DisplayName);
                                                                pSite.ProjectServerArchivedDatabase.ID = db1.Id.ToString();

                                                                // At this point db1 holds the versions database, so
                                                                // primaryDbServer is that database's server name.
                                                                pSite.primaryDbServer = db1.Server.Name;

                                                                db1 = (SPDatabase)GetPrivatePropertyValue(projectSite, "ReportingDatabase");
                                                                pSite.ProjectServerReportingDatabase = new Database();
                                                                pSite.ProjectServerReportingDatabase.ConnectionString = CheckAndEditConnectionString(db1.DatabaseConnectionString, db1.ServiceInstance.DisplayName);
                                                                pSite.ProjectServerReportingDatabase.ID = db1.Id.ToString();

                                                                saProjectSiteList.Add(pSite);
                                                            }
                                                            catch (Exception e)
                                                            {
                                                                // A site that fails partway is not added, but its
                                                                // error text overwrites errExceptionMsg and the loop
                                                                // continues with the next site.
                                                                errExceptionMsg = e.Message;
                                                                errExceptionMsg += e.StackTrace;
                                                            }
                                                            pSiteListSize++;
                                                        }
                                                    }

                                                    // ToArray copies the list, so clearing
                                                    // saProjectSiteList for the next Project Server
                                                    // application leaves this record's array intact.
                                                    if (saProjectSiteList.Count > 0)
                                                        sa.ProjectServerApplication = saProjectSiteList.ToArray();
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                foreach (SPBackupRestoreObject objLevel4 in objLevel3.Children)
                                                {
                                                    IBackupRestore ibrLevel4 = objLevel4.IBackupRestore;
                                                    // Each database child is resolved through the cache
                                                    // by its component Id. If the lookup misses, the
                                                    // catch below leaves the application without
                                                    // database arrays, because the assignment after the
                                                    // loop is then skipped.
                                                    if (ibrLevel4.ToString().Contains("Database"))
                                                    {
                                                        SPDatabase saDatabase = GetSPDatabase(objLevel4.Id);
                                                        _liSADBSRVs.Add(saDatabase.ServiceInstance.DisplayName);
                                                        _liSADBs.Add(objLevel4.Name);
                                                    }
                                                }

                                                if (_liSADBs.Count > 0)
                                                {
                                                    // The two arrays are index-aligned: SqlServerName[i]
                                                    // is the instance that hosts DatabaseName[i].
                                                    sa.SqlServerName = _liSADBSRVs.ToArray();
                                                    sa.DatabaseName = _liSADBs.ToArray();
                                                }
                                            }
                                            catch (Exception)
                                            {

                                            }


                                        }
                                        // The application is added even when the nested Project
                                        // Server or database handling failed; only an exception
                                        // earlier in this outer try keeps it out of the list.
                                        saList.Add(sa);

                                    }
                                    catch
                                    { }


                                }
                            }
                            else if (ibrLevel2.ToString().Contains("SPBackupRestoreSharedServicesProxies"))
                            {
                                foreach (SPBackupRestoreObject objLevel3 in objLevel2.Children)
                                {
                                    try
                                    {
                                        ServiceApplicationProxy sa = new ServiceApplicationProxy();
                                        sa.Name = objLevel3.FullPath;
                                        saProxyList.Add(sa);
                                    }
                                    catch
                                    { }
                                }
                            }
                        }
                    }
                    else if (ibrLevel1.ToString().Equals("ApplicationRegistryService"))
                    {
                        // Matched with Equals, not Contains, so only components whose text is
                        // exactly this name land here. The application holds at most one database,
                        // and if several children match, the last one wins.
                        try
                        {
                            ServiceApplication sa = new ServiceApplication();
                            sa.Name = objLevel1.FullPath;
                            foreach (SPBackupRestoreObject objLevel2 in objLevel1.Children)
                            {
                                IBackupRestore ibrLevel2 = objLevel2.IBackupRestore;
                                if (ibrLevel2.ToString().Contains("ApplicationRegistryServiceApplication"))
                                {
                                    foreach (SPBackupRestoreObject objLevel3 in objLevel2.Children)
                                    {
                                        IBackupRestore ibrLevel3 = objLevel3.IBackupRestore;
                                        if (ibrLevel3.ToString().Contains("ApplicationRegistryServiceDatabase"))
                                        {
                                            SPDatabase saDatabase = GetSPDatabase(objLevel3.Id);
                                            sa.SqlServerName = new string[1];
                                            sa.SqlServerName[0] = saDatabase.ServiceInstance.DisplayName;
                                            sa.DatabaseName = new string[1];
                                            sa.DatabaseName[0] = objLevel3.Name;
                                        }
                                    }
                                }
                            }
                            saList.Add(sa);
                        }
                        catch
                        {}
                    }
                    else if (ibrLevel1.ToString().Equals("StateService"))
                    {
                        // Same pattern as the registry service, except that the record is added
                        // once for each level-2 child whose text contains StateServiceApplication,
                        // after that child's databases have been scanned.
                        try
                        {
                            ServiceApplication sa = new ServiceApplication();
                            sa.Name = objLevel1.FullPath;
                            foreach (SPBackupRestoreObject objLevel2 in objLevel1.Children)
                            {
                                IBackupRestore ibrLevel2 = objLevel2.IBackupRestore;
                                if (ibrLevel2.ToString().Contains("StateServiceApplication"))
                                {
                                    foreach (SPBackupRestoreObject objLevel3 in objLevel2.Children)
                                    {
                                        IBackupRestore ibrLevel3 = objLevel3.IBackupRestore;
                                        if (ibrLevel3.ToString().Contains("StateDatabase"))
                                        {
                                            SPDatabase saDatabase = GetSPDatabase(objLevel3.Id);
                                            sa.SqlServerName = new string[1];
                                            sa.SqlServerName[0] = saDatabase.ServiceInstance.DisplayName;
                                            sa.DatabaseName = new string[1];
                                            sa.DatabaseName[0] = objLevel3.Name;
                                        }
                                    }
                                    saList.Add(sa);
                                }
                            }
                        }
                        catch
                        { }
                    }
                    else if (ibrLevel1.ToString().Contains("SPUserCodeService"))
                    {
                        try
                        {
                            ServiceApplication sa = new ServiceApplication();
                            sa.Name = objLevel1.FullPath;
                        }
                        catch
                        { }
                    }
                    else if (ibrLevel1.ToString().Contains("SPSearchService"))
                    {
                        // Uses the first farm server whose search instance exists and is online
                        // and whose details can all be read; an exception on one server moves on
                        // to the next, and the break stops after the first success.
                        foreach (SPServer serverInFarm in SPFarm.Local.Servers)
                        {
                            try
                            {
                                SPSearchServiceInstance sssi = serverInFarm.ServiceInstances.GetValue<SPSearchServiceInstance>();
                                if (sssi == null || sssi.Status != SPObjectStatus.Online)
                                {
                                    // this server ain't running search
                                    continue;
                                }
                                sharePointEntities.SPSearch = new SPSearch[1];
                                sharePointEntities.SPSearch[0] = new SPSearch();
                                sharePointEntities.SPSearch[0].SearchDatabase = new Database[1];
                                sharePointEntities.SPSearch[0].SearchDatabase[0] = new Database();

                                // The connection string and database come from non-public
                                // properties of the search instance; the string is rewritten to
                                // the database's SQL instance display name.
                                String dbConnString = GetPrivatePropertyValue(sssi, "SearchDatabaseConnectionString").ToString();
                                SPDatabase db = (SPDatabase)GetPrivatePropertyValue(sssi, "SearchDatabase");
                                sharePointEntities.SPSearch[0].SearchDatabase[0].ConnectionString = CheckAndEditConnectionString(dbConnString, db.ServiceInstance.DisplayName);

                                String appname = GetPrivatePropertyValue(sssi, "ApplicationName").ToString();
                                sharePointEntities.SPSearch[0].SearchDatabase[0].ID = appname;
                                // The full index path is IndexLocation joined with the application
                                // name, and its UNC form is built on the server that owns the
                                // search instance.
                                string strFullIdxLoc = Path.Combine(sssi.IndexLocation, appname);
                                sharePointEntities.SPSearch[0].IndexLocation = strFullIdxLoc;
                                sharePointEntities.SPSearch[0].IndexUNCLocation = GetPathInUNC(strFullIdxLoc, sssi.Server.Name);

                                sharePointEntities.SPSearch[0].ServerName = serverInFarm.Name;
                                break;

                            }
                            catch
                            { 
                            }
                        }
                    }
                }

                // Arrays are assigned only when something was found; otherwise these members stay
                // null.
                if (saList.Count > 0)
                    sharePointEntities.ServiceApplication = saList.ToArray();

                if (saProxyList.Count > 0)
                    sharePointEntities.ServiceApplicationProxy = saProxyList.ToArray();

                int webAppCount = 0;


                // Sized for every cached web application, Central Administration included.
                // webAppCount only advances when a web application is written completely, so after
                // a failure the next web application overwrites that slot and the last slot stays
                // null.
                sharePointEntities.WindowsSharePointServicesWebApplication = new SharepointXmlEntities.WindowsSharePointServicesWebApplication[_liWAs.Count];
                foreach (SPWebApplication webApp in _liWAs)
                {
                    try
                    {
                        sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount] = new SharepointXmlEntities.WindowsSharePointServicesWebApplication();
                        // Central Administration is written under a fixed label instead of its own
                        // name.
                        sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].Name = webApp.IsAdministrationWebApplication ? "Central Administration" : webApp.Name;
                        sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].ID = webApp.Id.ToString();
                        sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].VirtualServerURL = webApp.GetResponseUri(SPUrlZone.Default).ToString();
                        sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].ApplicationPoolID = webApp.ApplicationPool.Id.ToString();
                        sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].ApplicationPoolName = webApp.ApplicationPool.Name;
                        if (htSearchInfo.ContainsKey(sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].VirtualServerURL))
                        {
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].SSPName = new string[1];
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].SSPName[0] = (String)htSearchInfo[sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].VirtualServerURL];
                        }
                        int nPrefixes = webApp.Prefixes.Count;
                        sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].PrefixList = new PrefixType[nPrefixes];

                        for (int ctPrefix = 0; ctPrefix < nPrefixes; ctPrefix++)
                        {
                            SPPrefix prefix = webApp.Prefixes[ctPrefix];
                            // The prefix type enum is stored as its integer value, the same form
                            // GetTopology writes and AddWssWebAppContentDbToConfigDb casts back to
                            // SPPrefixType.
                            int prefixType = (int)prefix.PrefixType;
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].PrefixList[ctPrefix] = new PrefixType();
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].PrefixList[ctPrefix].PrefixName = prefix.Name.ToString();
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].PrefixList[ctPrefix].type = prefixType;
                        }

                        int ncontentDBCount = 0;
                        sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].WSSWebApplicationContentDatabase = new SharepointXmlEntities.WebApplicationContentDatabase[webApp.ContentDatabases.Count];
                        foreach (SPContentDatabase contentDB in webApp.ContentDatabases)
                        {
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].WSSWebApplicationContentDatabase[ncontentDBCount] = new SharepointXmlEntities.WebApplicationContentDatabase();

                            // The connection string is rewritten to the content database's own
                            // server; ServerName swaps '\' for '/', so "SQL1\INST" becomes
                            // "SQL1/INST", and populate2k10Command swaps it back on restore.
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].WSSWebApplicationContentDatabase[ncontentDBCount].ConnectionString = CheckAndEditConnectionString(contentDB.DatabaseConnectionString, contentDB.Server);
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].WSSWebApplicationContentDatabase[ncontentDBCount].ID = contentDB.Id.ToString();
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].WSSWebApplicationContentDatabase[ncontentDBCount].ServerName = contentDB.Server.Replace("\\", "/");
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].WSSWebApplicationContentDatabase[ncontentDBCount].DisplayName = contentDB.DisplayName.ToString();
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].WSSWebApplicationContentDatabase[ncontentDBCount].WarningCount = contentDB.WarningSiteCount;
                            sharePointEntities.WindowsSharePointServicesWebApplication[webAppCount].WSSWebApplicationContentDatabase[ncontentDBCount].MaximumCount = contentDB.MaximumSiteCount;
                            ++ncontentDBCount;
                            // Recording the Id here is what keeps this database out of the
                            // configuration-database scan at the end of the method.
                            _liCDIDs.Add(contentDB.Id.ToString());
                        }
                        ++webAppCount;
                    }
                    catch
                    { }
                }
                int iSiteCollection = 0;

                Utility utility = new Utility();
                // Site discovery can be switched off per instance through Utility with m_focus; in
                // that case SiteCollection stays null.
                if (utility.ShouldSkipSiteDiscovery(m_focus) == false)
                {
                    // Sized by all cached web applications, but Central Administration is skipped
                    // without using a slot. For example, three web applications including Central
                    // Administration fill slots 0 and 1 and leave slot 2 null.
                    sharePointEntities.SiteCollection = new SiteCollection[_liWAs.Count];

                    foreach (SPWebApplication webApp in _liWAs)
                    {

                        try
                        {
                            if (webApp.IsAdministrationWebApplication)
                            {
                                continue;
                            }

                            SPSiteCollection siteCollection = webApp.Sites;
                            int nSites = 0;

                            sharePointEntities.SiteCollection[iSiteCollection] = new SiteCollection();
                            // Sized by the site count, so every skipped or failed site leaves a
                            // null slot at the end of the array.
                            sharePointEntities.SiteCollection[iSiteCollection].Site = new Site[webApp.Sites.Count];

                            // The using disposes each enumerated SPSite after its body, including
                            // when continue skips it.
                            foreach (SPSite site in siteCollection)
                            using (site)
                            {
                                try
                                {
                                    try
                                    {
                                        // Sites whose root web uses template 6221 or 40 are left
                                        // out unless that root web sits at "/"; if reading the
                                        // root web throws, the site is kept.
                                        if (site.RootWeb.WebTemplateId == 6221 || site.RootWeb.WebTemplateId == 40)
                                        {
                                            if (site.RootWeb.ServerRelativeUrl != "/")
                                            {
                                                continue;
                                            }
                                        }
                                        
                                    }
                                    catch {
                                    }

                                    sharePointEntities.SiteCollection[iSiteCollection].Site[nSites] = new Site();
                                    sharePointEntities.SiteCollection[iSiteCollection].VirtualServerURL = webApp.GetResponseUri(SPUrlZone.Default).ToString();
                                    sharePointEntities.SiteCollection[iSiteCollection].Site[nSites].URL = site.Url;
                                    sharePointEntities.SiteCollection[iSiteCollection].Site[nSites].ID = site.ID.ToString();
                                    sharePointEntities.SiteCollection[iSiteCollection].Site[nSites].VirtualServerURL = webApp.GetResponseUri(SPUrlZone.Default).ToString();
                                    sharePointEntities.SiteCollection[iSiteCollection].Site[nSites].WebApplicationName = webApp.Name.ToString();
                                    sharePointEntities.SiteCollection[iSiteCollection].Site[nSites].WebApplicationID = webApp.Id.ToString();
                                    ++nSites;
                                }
                                catch
                                {
                                }

                            }
                            ++iSiteCollection;
                        }
                        catch
                        {
                        }
                    }
                }

                // Site export is decided per instance by the helper built from m_focus; when it is
                // enabled, every web of every site is listed, not only site collections.
                if (SiteExportEnabled())
                {
                    iSiteCollection = 0;
                    // Uses the same sizing and Central Administration skip as SiteCollection
                    // above, so trailing slots can stay null here too.
                    sharePointEntities.SiteExport = new SiteExport[_liWAs.Count];

                    foreach (SPWebApplication spWA in _liWAs)
                    {
                        try
                        {
                            if (spWA.IsAdministrationWebApplication)
                            {
                                continue;
                            }

                            SPSiteCollection siteCollection = spWA.Sites;
                            int nSites = 0;

                            sharePointEntities.SiteExport[iSiteCollection] = new SiteExport();
                            // A growing list is used here, so the Site array of each export entry
                            // has no null slots.
                            List<SharepointXmlEntities.Site> siteList = new List<Site>();

                            foreach (SPSite site in siteCollection)
                            {
                                try
                                {
                                    // Applies the same template and root-URL filter as site
                                    // discovery above.
                                    if (site.RootWeb.WebTemplateId == 6221 || site.RootWeb.WebTemplateId == 40)
                                    {
                                        if (site.RootWeb.ServerRelativeUrl != "/")
                                        {
                                            continue;
                                        }
                                    }

                                }
                                catch
                                {
                                }

                                using (site)
                                {
                                    // The elevated delegate opens its own SPSite by URL, because
                                    // only objects created inside the delegate run under the
                                    // elevated identity. Each web is disposed as soon as its
                                    // fields have been copied.
                                    SPSecurity.RunWithElevatedPrivileges(delegate()
                                    {
                                        using (SPSite elevatedSite = new SPSite(site.Url))
                                        {
                                            foreach (SPWeb spWeb in elevatedSite.AllWebs)
                                            {
                                                Site s = new Site();

                                                s.VirtualServerURL = spWA.GetResponseUri(SPUrlZone.Default).ToString();
                                                s.URL = spWeb.Url;
                                                s.ID = spWeb.ID.ToString();
                                                s.VirtualServerURL = spWA.GetResponseUri(SPUrlZone.Default).ToString();
                                                s.WebApplicationName = spWA.Name.ToString();
                                                s.WebApplicationID = spWA.Id.ToString();
                                                siteList.Add(s);
                                                nSites++;
                                                spWeb.Dispose();
                                            }
                                        }
                                    });
                                }
                            }
                            sharePointEntities.SiteExport[iSiteCollection].Site = siteList.ToArray();
                            ++iSiteCollection;
                        }
                        catch
                        {
                        }
                    }
                }



                // Scans the cached databases for any that are not content databases and whose
                // runtime type name contains SPConfigurationDatabase; if several match, the last
                // one wins.
                foreach (SPDatabase dB in _liSPD)
                {
                    try
                    {
                        if (_liCDIDs.Contains(dB.Id.ToString()))
                        {

                        }
                        else
                        {
                            // check for standard WSS v3 databases
                            String s = dB.GetType().ToString();
                            if (s.Contains("SPConfigurationDatabase"))
                            {

                                sharePointEntities.ConfigurationDatabase = new Database[1];
                                sharePointEntities.ConfigurationDatabase[0] = new Database();
                                sharePointEntities.ConfigurationDatabase[0].ConnectionString = CheckAndEditConnectionString(dB.DatabaseConnectionString, dB.ServiceInstance.DisplayName);
                                sharePointEntities.ConfigurationDatabase[0].ID = dB.Id.ToString();

                            }
                        }
                    }
                    catch
                    { }

                }

                // Nothing is written to the stream before this call, so an exception anywhere
                // earlier leaves xmlFile empty and returns -1.
                serializer.Serialize(fs, sharePointEntities);




            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return 0;

        }


        #endregion

        /// <summary>
        /// Writes a console trace when a COM client or managed caller creates an instance.
        /// </summary>
        public InterfaceImplementation_WSSV4DB()
        {
            System.Console.WriteLine("In the constructor");
        }

        /// <summary>
        /// Runs on the finalizer thread at a time chosen by the garbage collector, not when the
        /// client releases the object.
        /// </summary>
        ~InterfaceImplementation_WSSV4DB()
        {
            System.Console.WriteLine("In the destructor");
        }

        #region Implementation of IManagedInterface using class 'InterfaceImplementation'

        /// <summary>
        /// Writes the topology as INI-style text: an optional [SPSearch] section, one numbered
        /// section per non-administration web application, one numbered section per site
        /// collection, and a closing [Topology] section with counts. It returns 0 on success and -1
        /// with exception text otherwise. The component tree is used only to detect the search
        /// service; everything else comes from the GetDatabases caches.
        /// </summary>
        [ComVisible(true)]

        public int GetTopology(String iniFile, String agentDir, ref String errExceptionMsg)
        {
            System.IO.StreamWriter iniFileWriter = null;
            try
            {
                if (System.IO.File.Exists(iniFile))
                {
                    System.IO.File.Delete(iniFile);
                }
                // Opened in append mode, which behaves like a new file only because of the delete
                // above. The finally block closes the writer on the error paths.
                iniFileWriter = new System.IO.StreamWriter(iniFile, true, System.Text.Encoding.UTF8);
                // The file starts with an empty line before the first section header.
                iniFileWriter.WriteLine("");

                // As in GetXmlMOSSTopology, the backup operation is created only to list
                // components and is never run.
                SPBackupSettings backupSettings = SPBackupRestoreSettings.GetBackupSettings(agentDir, "full");
                backupSettings.IsVerbose = true;
                Guid operationGUID = SPBackupRestoreConsole.CreateBackupRestore(backupSettings);

                SPBackupRestoreObjectCollection collection = SPBackupRestoreConsole.FindItems(operationGUID, null);

                if (collection.Count == 0)
                {
                    errExceptionMsg = "No backup items found";
                    return -1;
                }


                // cache the database list
                GetDatabases();

                int nSSPs = 0;

                SPBackupRestoreObject rootObj = collection[0];
                foreach (SPBackupRestoreObject objLevel1 in rootObj.Children)
                {
                    IBackupRestore ibrLevel1 = objLevel1.IBackupRestore;
                    // Only a search instance whose non-public Role reads exactly "IndexQuery" gets
                    // a section, and only the first such online server.
                    if (ibrLevel1.ToString().Contains("SPSearchService"))
                    {
                        foreach (SPServer serverInFarm in SPFarm.Local.Servers)
                        {
                            SPSearchServiceInstance sssi = serverInFarm.ServiceInstances.GetValue<SPSearchServiceInstance>();
                            if (sssi == null || sssi.Status != SPObjectStatus.Online)
                            {
                                // this server ain't running search
                                continue;
                            }

                            String role = GetPrivatePropertyValue(sssi, "Role").ToString();
                            if (role.ToString().CompareTo("IndexQuery") == 0)
                            {
                                iniFileWriter.WriteLine("[SPSearch]");

                                String dbConnString = GetPrivatePropertyValue(sssi, "SearchDatabaseConnectionString").ToString();
                                SPDatabase db = (SPDatabase)GetPrivatePropertyValue(sssi, "SearchDatabase");
                                iniFileWriter.WriteLine("WSS_SearchDatabase_ConnectionString={0}", CheckAndEditConnectionString(dbConnString, db.ServiceInstance.DisplayName));

                                String appname = GetPrivatePropertyValue(sssi, "ApplicationName").ToString();
                                iniFileWriter.WriteLine("WSS_SearchDatabase_ID={0}", appname);
                                string strFullIdxLoc = Path.Combine(sssi.IndexLocation, appname);
                                iniFileWriter.WriteLine("WSS_IndexLocation={0}", strFullIdxLoc);
                                iniFileWriter.WriteLine("WSS_Index_UNC_Location={0}", GetPathInUNC(strFullIdxLoc, sssi.Server.Name));

                                iniFileWriter.WriteLine("WSS_Server_Name={0}", serverInFarm.Name);
                                break;
                            }
                        }
                    }
                }

                
                // Web application sections are numbered from 1 in cache order; Central
                // Administration does not use a number.
                int nWebApps = 0;
                foreach (SPWebApplication webApp in _liWAs)
                {
                    if (webApp.IsAdministrationWebApplication)
                    {
                        // ignore Central Admin
                        continue;
                    }
                    ++nWebApps;
                    iniFileWriter.WriteLine("[WindowsSharePointServicesWebApplication_{0}]", nWebApps);
                    iniFileWriter.WriteLine("WebApplication_Name={0}", webApp.Name.ToString());
                    iniFileWriter.WriteLine("WebApplication_ID={0}", webApp.Id.ToString());
                    iniFileWriter.WriteLine("virtualserver_url={0}", webApp.GetResponseUri(SPUrlZone.Default));
                    iniFileWriter.WriteLine("ApplicationPool_ID={0}", webApp.ApplicationPool.Id.ToString());
                    iniFileWriter.WriteLine("ApplicationPool_Name={0}", webApp.ApplicationPool.Name.ToString());
                    int nPrefixes = webApp.Prefixes.Count;
                    iniFileWriter.WriteLine("numprefixes=" + nPrefixes.ToString());
                    // Key names are 1-based (prefix_1_name) while the collection index is 0-based,
                    // which is why ctPrefix - 1 is used.
                    for (int ctPrefix = 1; ctPrefix <= nPrefixes; ctPrefix++)
                    {
                        SPPrefix prefix = webApp.Prefixes[ctPrefix - 1];
                        int prefixType = (int)prefix.PrefixType;
                        iniFileWriter.WriteLine("prefix_" + ctPrefix + "_name=" + prefix.Name);
                        iniFileWriter.WriteLine("prefix_" + ctPrefix + "_type=" + prefixType);
                    }

                    // Content database keys are numbered from 1 within each web application, and
                    // their total is written after the entries.
                    int ncontentDBCount = 0;
                    foreach (SPContentDatabase contentDB in webApp.ContentDatabases)
                    {
                        ++ncontentDBCount;
                        iniFileWriter.WriteLine("WSSWebApplication_ContentDatabase_{0}_ConnectionString={1}", ncontentDBCount, CheckAndEditConnectionString(contentDB.DatabaseConnectionString, contentDB.Server));
                        iniFileWriter.WriteLine("WSSWebApplication_ContentDatabase_{0}_ID={1}", ncontentDBCount, contentDB.Id.ToString());
                        iniFileWriter.WriteLine("WSSWebApplication_ContentDatabase_{0}_ServerName={1}", ncontentDBCount, contentDB.Server.Replace("\\", "/"));
                        iniFileWriter.WriteLine("WSSWebApplication_ContentDatabase_{0}_DisplayName={1}", ncontentDBCount, contentDB.DisplayName);
                        iniFileWriter.WriteLine("WSSWebApplication_ContentDatabase_{0}_warningcount={1}", ncontentDBCount, contentDB.WarningSiteCount);
                        iniFileWriter.WriteLine("WSSWebApplication_ContentDatabase_{0}_maximumcount={1}", ncontentDBCount, contentDB.MaximumSiteCount);

                        _liCDIDs.Add(contentDB.Id.ToString());
                    }
                    iniFileWriter.WriteLine("WebApplication_NumContentDatabases={0}", ncontentDBCount);
                }


                // Site collection numbering runs across all web applications: two sites in the
                // first web application give SiteCollection_1 and _2, and the next web
                // application's first site is SiteCollection_3.
                int nSiteCollections = 0;

                foreach (SPWebApplication webApp in _liWAs)
                {
                    if (webApp.IsAdministrationWebApplication)
                    {

                    }
                    else
                    {
                        SPSiteCollection siteCollection = webApp.Sites;

                        // Each enumerated SPSite is disposed after its section is written.
                        foreach (SPSite site in siteCollection)
                        using (site)
                        {
                            ++nSiteCollections;
                            iniFileWriter.WriteLine("[SiteCollection_{0}]", nSiteCollections);
                            iniFileWriter.WriteLine("url={0}", site.Url);
                            iniFileWriter.WriteLine("id={0}", site.ID.ToString());
                            iniFileWriter.WriteLine("virtualserver_url={0}", webApp.GetResponseUri(SPUrlZone.Default));
                            iniFileWriter.WriteLine("WebApplication_Name={0}", webApp.Name);
                            iniFileWriter.WriteLine("WebApplication_ID={0}", webApp.Id);
                        }
                    }
                }

               
                // The summary section comes last, after all counts are final.
                iniFileWriter.WriteLine("[Topology]");
                iniFileWriter.WriteLine("FarmName={0}", SPFarm.Local.Name);
                iniFileWriter.WriteLine("NumShareSericeProviders={0}", nSSPs);
                iniFileWriter.WriteLine("NumWindowsSharePointServicesWebApplications={0}", nWebApps);
                iniFileWriter.WriteLine("NumSiteCollection={0}", nSiteCollections);
           
                // Closing here and again in finally is harmless, because closing a StreamWriter
                // that is already closed does nothing.
                iniFileWriter.Flush();
                iniFileWriter.Close();

            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            finally
            {
                if (iniFileWriter != null) iniFileWriter.Close();
            }
            return 0;
        }

        /// <summary>
        /// Backs up one site collection to backupFile, overwriting any existing file, and reports
        /// its storage size. A database snapshot is used when the content database supports
        /// snapshots and remote blob storage is not enabled; otherwise the live database is backed
        /// up. The method returns 0 on success and -1 with exception text otherwise;
        /// WebApplicationName is not used to find the site.
        /// </summary>
        public int BackupSite(string WebApplicationName, string siteUrl, string backupFile,
                             ref long size,
                             ref string errExceptionMsg)
        {
            try
            {
                using (SPSite site = new SPSite(siteUrl))
                {
                    bool isRBSEnabled = false;
                    // Missing remote blob storage settings count as disabled.
                    if (site.ContentDatabase.RemoteBlobStorageSettings != null && site.ContentDatabase.RemoteBlobStorageSettings.Enabled)
                    {
                        isRBSEnabled = true;
                    }

                    if (site.ContentDatabase.Snapshots.IsSnapshotSupported && !isRBSEnabled)
                    {
                        EvEventLogger.Instance.Debug(1,
                            EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                            "#Using Content DB Snapshot.#");

                        SPDatabaseSnapshot snapshot = site.ContentDatabase.Snapshots.CreateSnapshot();
                        try
                        {
                            // The snapshot is attached as an unattached content database so that
                            // the site can be read from it by its server-relative URL without
                            // touching the live data.
                            SPContentDatabase snapshotContentDatabase = SPContentDatabase.CreateUnattachedContentDatabase(snapshot.ConnectionString);
                            // Get the snapshot site
                            SPSite snapshotSite = snapshotContentDatabase.Sites[site.ServerRelativeUrl];
                            // Backup from the snapshot, not the actual site
                            snapshotContentDatabase.Sites.Backup(snapshotSite.Url, backupFile, true);
                        }
                        finally
                        {
                            // The snapshot is deleted even when the backup throws, so no snapshot
                            // is left on the SQL server.
                            snapshot.Delete();
                        }
                    }
                    else
                    {
                        if (isRBSEnabled)
                            EvEventLogger.Instance.Debug(1,
                            EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                            "#Using Live Content DB, RBS is enabled.#");
                        else
                        EvEventLogger.Instance.Debug(1,
                            EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                            "#Using Live Content DB.#");
                        // The third argument is overwrite, so an existing backupFile is replaced.
                        site.ContentDatabase.Sites.Backup(siteUrl, backupFile, true);
                    }
                    try
                    {
                        // If the usage lookup fails, size keeps the value the caller passed in.
                        size = site.Usage.Storage;
                    }
                    catch
                    { }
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
        /// Restores a backup file to siteUrl inside the web application found by name or default
        /// URL; it returns -1 with a message when that web application is missing or the restore
        /// throws.
        /// </summary>
        public int RestoreSite
            (string siteUrl,
             string WebApplicationName,
             string restoreFromFile,
             string szOverwriteDestSite,
             ref string errExceptionMsg)
        {
            try
            {
                // Open the web application
                SPWebApplication webApplication = GetSPWebApplication(WebApplicationName);
                if (webApplication == null)
                {
                    errExceptionMsg = String.Format("Cannot find WebApplication '{0}' in the local farm.", WebApplicationName);
                    return -1;
                }


                // Only the exact text "1" allows overwriting an existing site; any other value,
                // including "true", restores without overwrite.
                if (szOverwriteDestSite == "1")
                {
                    webApplication.Sites.Restore(siteUrl, restoreFromFile, true);
                }
                else
                {
                    webApplication.Sites.Restore(siteUrl, restoreFromFile, false);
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
        /// Opens the farm whose configuration database the connection string names and joins this
        /// server to it; it returns 0 on success and -1 with exception text on failure.
        /// </summary>
        public int RestoreConfigurationDb(string DbConnectionString,
                                         ref string errExceptionMsg)
        {
            try
            {
                SPFarm farm = SPFarm.Open(DbConnectionString);
                farm.Join();
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Attaches an existing content database to a virtual server using counts, application pool
        /// and prefixes read from a section of spIniFile. INI read failures return 1, while
        /// SharePoint failures return -1. Work done before a failure, such as extending the virtual
        /// server or adding prefixes, is not rolled back.
        /// </summary>
        public int AddWssWebAppContentDbToConfigDb
            (string spIniFile,
             string virtualServer,
             string dbServer,
             string dbName,
             string extendVirtualServer,
             ref string errExceptionMsg)
        {
            // ini file params
            int hr = -1;
            int maxSiteCount = -1;
            int warningSiteCount = -1;

            string sectionName = " ";
            // The 256-character capacity matches the nSize passed to GetPrivateProfileString, so
            // the API never writes past the buffer.
            System.Text.StringBuilder strBuff = new System.Text.StringBuilder(256);
            System.Text.StringBuilder appPoolStringGuidID = new System.Text.StringBuilder(256);

            sectionName = "WSS WebApplication Content Database";
            hr = GetPrivateProfileString(sectionName, "ApplicationPool ID", "NOT_AVAILABLE", appPoolStringGuidID,
                                         256, spIniFile);
            // Both a missing key (the sentinel was copied) and an empty value (zero characters
            // copied) count as failure.
            if (((appPoolStringGuidID.ToString()) == "NOT_AVAILABLE") || (hr <= 0))
            {
                errExceptionMsg = "Error reading INI entry 'ApplicationPoolId' from file " + spIniFile;
                return 1;
            }

            // A value actually stored as -1 cannot be told apart from a missing key and is
            // rejected as well.
            warningSiteCount = GetPrivateProfileInt(sectionName, "Warning Site Count", -1, spIniFile);

            if (-1 == warningSiteCount)
            {
                errExceptionMsg = "Error reading INI entry 'Warning Site Count' from file " + spIniFile;
                return 1;
            }

            maxSiteCount = GetPrivateProfileInt(sectionName, "Maximum Site Count", -1, spIniFile);
            if (-1 == maxSiteCount)
            {
                errExceptionMsg = "Error reading INI entry 'maxSiteCount' from file " + spIniFile;
                return 1;
            }


            try
            {
                SPGlobalAdmin globalAdmin = new SPGlobalAdmin();
                SPVirtualServer oVS = globalAdmin.OpenVirtualServer(new Uri(virtualServer));
                int nPrefixes = 0;
                if (null == oVS)
                {
                    errExceptionMsg = "Error opening Virtual Server " + virtualServer;
                    return -1;
                }
                // A virtual server that still needs extending is extended with the INI application
                // pool id only when extendVirtualServer is exactly "1"; otherwise the call fails.
                if (SPVirtualServerState.NeedExtend == oVS.State)
                {
                    if (extendVirtualServer == "1")
                    {
                        oVS = globalAdmin.ExtendVirtualServer(new Uri(virtualServer), false, appPoolStringGuidID.ToString(),
                                                            false, null, null);
                        if (null == oVS)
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

                // configure prefixes.
                nPrefixes = GetPrivateProfileInt(sectionName, "numprefixes", -1, spIniFile);
                // A missing prefix count is an error, but a count of 0 is valid and simply adds no
                // prefixes.
                if (-1 == nPrefixes)
                {
                    errExceptionMsg = "Error reading INI entry 'numprefixes' from file " + spIniFile;
                    return 1;
                }

                // Prefix keys are numbered from 1. A missing name skips that index, while a
                // missing type aborts the call with code 1.
                for (int iPos = 1; iPos <= nPrefixes; ++iPos)
                {
                    hr = GetPrivateProfileString(sectionName, String.Format("prefix_{0}_name", iPos), "NOT_AVAILABLE",
                                                 strBuff, 256, spIniFile);
                    if (((strBuff.ToString()) == "NOT_AVAILABLE") || (hr <= 0))
                    {
                        continue;
                    }
                    int prefixType = GetPrivateProfileInt(sectionName, String.Format("prefix_{0}_type", iPos), -1,
                                                          spIniFile);
                    if (-1 == prefixType)
                    {
                        errExceptionMsg = "Error reading INI entry for " + String.Format("'prefix_{0}_type'", iPos) +
                                          "from file " + spIniFile;
                        return 1;
                    }

                    // Existing prefixes are not re-added, so running the method again for the same
                    // INI does not fail on duplicates.
                    if (!oVS.Config.Prefixes.Contains(strBuff.ToString()))
                        oVS.Config.Prefixes.Add(strBuff.ToString(), (SPPrefixType)prefixType);
                }

                // The database is added with empty user name and password strings and the warning
                // and maximum site counts read from the INI.
                SPContentDatabase newCDB = oVS.ContentDatabases.Add(dbServer, dbName, "",
                                                                    "", warningSiteCount, maxSiteCount, 0);
                if (null == newCDB)
                {
                    errExceptionMsg = "Error creating Content Database " + dbName;
                    return -1;

                }

            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 when a non-administration web application matching the name exists and is
        /// online, -2 when it is missing or not online, and -1 when the lookup throws. The URL
        /// argument plays no part in the check.
        /// </summary>
        public int IsWSSWebAppConfigured(string wssWebAppName,
                                         string wssWebAppUrl,
                                         ref string errExceptionMsg)
        {
            try
            {
                SPWebApplication spWebApp = GetSPWebApplication(wssWebAppName);
                if (spWebApp != null)
                {
                    if (spWebApp.Status != SPObjectStatus.Online)
                    {
                        return -2;
                    }
                }
                else
                {
                    return -2;
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Pauses background activity on every farm server whose name equals searchServerName
        /// exactly. It returns -1 when no server has that name or when the call throws, including
        /// when the matched server has no search instance.
        /// </summary>
        public int PauseSPSearchCrawls(string searchServerName, ref string errExceptionMsg)
        {
            bool fFoundSearchServer = false;
            try
            {
                foreach (SPServer serverInFarm in SPFarm.Local.Servers)
                {
                    if (serverInFarm.Name == searchServerName)
                    {
                        fFoundSearchServer = true;
                        SPSearchServiceInstance sssi = serverInFarm.ServiceInstances.GetValue<SPSearchServiceInstance>();
                        sssi.PauseBackgroundActivity();
                    }
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            if (!fFoundSearchServer)
            {
                errExceptionMsg = String.Format("Cannot find Search Server '{0}' in the farm.", searchServerName);
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Mirror of PauseSPSearchCrawls: it resumes background activity on each matching server
        /// and applies the same name matching and return codes.
        /// </summary>
        public int ResumeSPSearchCrawls(string searchServerName, ref string errExceptionMsg)
        {
            bool fFoundSearchServer = false;
            try
            {
                foreach (SPServer serverInFarm in SPFarm.Local.Servers)
                {
                    if (serverInFarm.Name == searchServerName)
                    {
                        fFoundSearchServer = true;
                        SPSearchServiceInstance sssi = serverInFarm.ServiceInstances.GetValue<SPSearchServiceInstance>();
                        sssi.ResumeBackgroundActivity();
                    }
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            if (!fFoundSearchServer)
            {
                errExceptionMsg = String.Format("Cannot find Search Server '{0}' in the farm.", searchServerName);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Reads site URLs from InFile and writes one descriptor line per resolved site collection
        /// to outFile, returning 0 or -1 with the message and stack trace. If any trimmed line ends
        /// in '*', every site of every non-administration web application is matched against all
        /// lines; otherwise each line is opened directly as a site.
        /// </summary>
        public int CheckandFormatPaths
            (string InFile,
             string outFile,
             ref string errExceptionMsg)
        {
            try
            {
                SPSite siteColl;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                String outLine = "";

                String[] AllpathsToCheck = System.IO.File.ReadAllLines(InFile);
                String wappName = "";
                bool gotAsterisk = false;

                for (int i = 0; i < AllpathsToCheck.Length; i++)
                {
                    AllpathsToCheck[i] = AllpathsToCheck[i].Trim();
                    // A single wildcard line is enough to switch the whole file to enumeration
                    // mode, in which exact lines are matched only against sites that exist.
                    if (AllpathsToCheck[i].EndsWith("*"))
                    {
                        gotAsterisk = true;
                    }
                }
                if (gotAsterisk)
                {
                    // Enumeration mode needs the cached web application list, so the cache is
                    // refreshed first.
                    GetDatabases();
                    foreach (SPWebApplication wa in _liWAs)
                    {
                        try
                        {
                            if (wa.IsAdministrationWebApplication)
                            {
                                continue;
                            }

                            SPSiteCollection SPSC = wa.Sites;

                            foreach (SPSite site in SPSC)
                            {
                                try
                                {
                                    try
                                    {
                                        // Applies the same template and root-URL filter as
                                        // topology discovery, so excluded sites never reach the
                                        // output.
                                        if (site.RootWeb.WebTemplateId == 6221 || site.RootWeb.WebTemplateId == 40)
                                        {
                                            if (site.RootWeb.ServerRelativeUrl != "/")
                                            {
                                                continue;
                                            }
                                        }

                                    }
                                    catch
                                    {
                                    }
                                    wappName = site.WebApplication.Name;
                                    bool includePath = false;
                                    String tempPath = "";
                                    // Both kinds of match ignore case. A wildcard line matches by
                                    // prefix and stops the scan, while an exact line compares the
                                    // whole URL.
                                    for (int i = 0; i < AllpathsToCheck.Length; i++)
                                    {
                                        tempPath = site.Url;

                                        if (AllpathsToCheck[i].EndsWith("*"))
                                        {
                                            String path = AllpathsToCheck[i].Substring(0, AllpathsToCheck[i].Length - 1);
                                            if (site.Url.StartsWith(path, StringComparison.OrdinalIgnoreCase))
                                            {
                                                includePath = true;
                                                break;
                                            }
                                        }
                                        else if (site.Url.ToLower().CompareTo(AllpathsToCheck[i].ToLower()) == 0)
                                        {
                                            includePath = true;
                                        }
                                    }


                                    if (includePath)
                                    {
                                        // The line has the form "Site Collection\<web app
                                        // name>|<url>|<site id>| | \Place Holder";
                                        // parseCommandParameters splits it into seven pieces, with
                                        // the URL at index 2.
                                        outLine = SITE_COLLECTION;
                                        outLine += @"\";
                                        outLine += wappName;
                                        outLine += '|';
                                        outLine += tempPath;
                                        outLine += '|';
                                        outLine += site.ID;
                                        outLine += '|';
                                        outLine += " | ";
                                        outLine += @"\";
                                        outLine += "Place Holder";
                                        sb.AppendLine(outLine);
                                    }
                                }
                                catch { }

                            }
                        }
                        catch { }
                    }
                }
                else
                {
                    // Lines that cannot be opened as a site, blank lines included, are skipped
                    // without an error. The URL written is the line as given, not the site's
                    // canonical URL.
                    foreach (String p in AllpathsToCheck)
                    {
                        String tempPath = p;

                        try
                        {
                            siteColl = new SPSite(tempPath);
                            wappName = siteColl.WebApplication.Name;
                            outLine = SITE_COLLECTION;
                            outLine += @"\";
                            outLine += wappName;
                            outLine += '|';
                            outLine += tempPath;
                            outLine += '|';
                            outLine += siteColl.ID;
                            outLine += '|';
                            outLine += " | ";
                            outLine += @"\";
                            outLine += "Place Holder";
                            sb.AppendLine(outLine);
                            siteColl.Dispose();
                        }
                        catch (Exception) { }
                    }
                }
                // outFile is replaced, and it ends up empty when nothing matched.
                System.IO.File.WriteAllText(outFile,sb.ToString());
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.Message;
                errExceptionMsg += e.StackTrace;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Sets setupStr to a fixed label when the Project Server administration assembly can be
        /// loaded; otherwise setupStr keeps the caller's value.
        /// </summary>
        public void CheckSetupConfiguration(ref String setupStr)
        {
            try
            {
                System.Reflection.Assembly projectSARssser = System.Reflection.Assembly.Load("Microsoft.Office.Project.Server.Administration, Version=14.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                setupStr = "Project Server Configuration";
            }
            catch
            { 
                // we do not have the ProjectServer Configuration
            }
        }


        #region PowerShell commands invocation methods

        /// <summary>
        /// Turns inputParams into a single PowerShell Command and its text form in m_cmdString. The
        /// entity type selects Backup-SPFarm or Restore-SPFarm for service applications and
        /// proxies, or Backup-SPSite or Restore-SPSite for site collections, and the path parts
        /// supply the item, identity and restore targets. It returns false on an unknown type, an
        /// unsplittable path or an exception; otherwise it logs the command text and appends it to
        /// errExceptionMsg.
        /// </summary>
        private bool populate2k10Command(ref Command cmd, ref String errExceptionMsg)
        {
            bool ret = true;
            try
            {
                String[] entityArr = null;
                InterfaceImplementation_WSSV4DB.SPDBENTITY entityType = getEntityType(inputParams.EntityType);
                bool isBackup = inputParams.IsBackup;

                // The entity path is split on '\' and '|' into indexed parts; the indexes used
                // below depend on that layout.
                if (!parseCommandParameters(inputParams.EntityPath, ref entityArr, ref errExceptionMsg))
                {
                    return false;
                }

                m_sStagingPath = inputParams.StagingPath;
                switch (entityType)
                {
                    case InterfaceImplementation_WSSV4DB.SPDBENTITY.SERVICE_APPLICATION_PROXY_TYPE:
                        {
                            if (isBackup == true)
                            {
                                // Index 3 holds the farm item path, and '/' is turned back into
                                // the '\' that the farm cmdlets expect.
                                String sourceNode = entityArr[3].Replace('/', '\\');

                                int nThreads = 0;
                                try
                                {
                                    // When the options object is absent, reading it throws
                                    // NullReferenceException, so the thread count stays 0 and the
                                    // parameter is left out.
                                    nThreads = inputParams.BackupFarmOptions.BackupThreads;
                                }
                                catch {//no backup threads
                                }
                                cmd = new Command("Backup-SPFarm");
                                cmd.Parameters.Add("Directory", inputParams.StagingPath);
                                cmd.Parameters.Add("BackupMethod", "Full");
                                cmd.Parameters.Add("Item", sourceNode);
                                m_cmdString.AppendFormat("Backup-SPFarm -Directory {0} -BackupMethod Full -Item {1}", inputParams.StagingPath, sourceNode);
                                if (nThreads > 0)
                                {
                                    cmd.Parameters.Add("BackupThreads", nThreads);
                                    m_cmdString.AppendFormat("-BackupThreads {0}", nThreads);
                                }
                            }
                            else
                            {
                                // restore 
                                String destNode = entityArr[3].Replace('/', '\\');

                                int nThreads = 0;
                                try
                                {
                                    nThreads = inputParams.RestoreFarmOptions.RestoreThreads;
                                }
                                catch {//no restore threads
                                }

                                cmd = new Command("Restore-SPFarm");
                                cmd.Parameters.Add("Directory", inputParams.StagingPath);
                                cmd.Parameters.Add("RestoreMethod", "Overwrite");
                                cmd.Parameters.Add("Item", destNode);
                                // Confirm false keeps the cmdlet from waiting on a confirmation
                                // prompt, which nothing in this runspace could answer.
                                cmd.Parameters.Add("Confirm", false);
                                m_cmdString.AppendFormat("Restore-SPFarm -Directory {0} -RestoreMethod Overwrite -Confirm false", inputParams.StagingPath);
                                if (nThreads > 0)
                                {
                                    cmd.Parameters.Add("RestoreThreads", nThreads);
                                    m_cmdString.AppendFormat("-RestoreThreads {0}", nThreads);
                                }
                                // Adding a parameter by name alone adds it as a switch that is
                                // present.
                                cmd.Parameters.Add("Force");
                            }
                        }
                        break;
                    case InterfaceImplementation_WSSV4DB.SPDBENTITY.SERVICE_APPLICATION_TYPE:
                        {
                            if (isBackup)
                            {
                                String sourceNode = entityArr[3].Replace('/', '\\');

                                int nThreads = 0;
                                try
                                {
                                    nThreads = inputParams.BackupFarmOptions.BackupThreads;
                                }
                                catch {//no backup threads
                                }
                                cmd = new Command("Backup-SPFarm");
                                cmd.Parameters.Add("Directory", inputParams.StagingPath);
                                cmd.Parameters.Add("BackupMethod", "Full");
                                cmd.Parameters.Add("Item", sourceNode);
                                m_cmdString.AppendFormat("Backup-SPFarm -Directory {0} -BackupMethod Full -Item {1}", inputParams.StagingPath, sourceNode);
                                if (nThreads > 0)
                                {
                                    cmd.Parameters.Add("BackupThreads", nThreads);
                                    m_cmdString.AppendFormat("-BackupThreads {0}", nThreads);
                                }
                            }
                            else
                            {
                                // restore 
                                String destNode = entityArr[3].Replace('/', '\\');
                                String newDestNode = null;
                                int nThreads = 0;
                                try
                                {
                                    nThreads = inputParams.RestoreFarmOptions.RestoreThreads;
                                }
                                catch {//no restore threads
                                }
                                try
                                {
                                    newDestNode = inputParams.RestoreFarmOptions.NewDatabaseServer;
                                }
                                catch {//no new databser server
                                }

                                //for database mapping
                                if (entityArr.Length > 7 || newDestNode != null)
                                {
                                    if (newDestNode != null)
                                    {
                                        cmd = new Command("Restore-SPFarm");
                                        cmd.Parameters.Add("Directory", inputParams.StagingPath);
                                        cmd.Parameters.Add("RestoreMethod", "new");
                                        cmd.Parameters.Add("Item", destNode);
                                        cmd.Parameters.Add("NewDatabaseServer", newDestNode);
                                        cmd.Parameters.Add("Confirm", false);
                                        m_cmdString.AppendFormat("Restore-SPFarm -Directory {0} -RestoreMethod new -Confirm false -NewDatabaseServer {1}",
                                                    inputParams.StagingPath, newDestNode);
                                        if (nThreads > 0)
                                        {
                                            cmd.Parameters.Add("RestoreThreads", nThreads);
                                            m_cmdString.AppendFormat("-RestoreThreads {0}", nThreads);
                                        }
                                        cmd.Parameters.Add("Force");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            destNode = entityArr[3].Replace('/', '\\');
                                            String oldDbNode = entityArr[7].Replace('/','\\');
                                            char[] delim1 = { ',' };
                                            // Lists are comma-separated with empty entries
                                            // removed; the first entry of index 9 becomes the new
                                            // server, so "SQLA,SQLB" yields "SQLA".
                                            String[] oldDbNames = entityArr[4].Split(delim1,StringSplitOptions.RemoveEmptyEntries);
                                            String[] oldDbServer = entityArr[5].Split(delim1,StringSplitOptions.RemoveEmptyEntries);

                                            String[] newDbNames = entityArr[8].Split(delim1,StringSplitOptions.RemoveEmptyEntries);
                                            String[] newDbServer = entityArr[9].Split(delim1,StringSplitOptions.RemoveEmptyEntries);

                                            cmd = new Command("Restore-SPFarm");
                                            cmd.Parameters.Add("Directory", inputParams.StagingPath);
                                            cmd.Parameters.Add("RestoreMethod", "new");
                                            cmd.Parameters.Add("Item", destNode);
                                            cmd.Parameters.Add("NewDatabaseServer", newDbServer[0]);
                                            cmd.Parameters.Add("Confirm", false);
                                            m_cmdString.AppendFormat("Restore-SPFarm -Directory {0} -RestoreMethod new -Confirm false -NewDatabaseServer {1}",
                                                inputParams.StagingPath, newDbServer[0]);
                                            if (nThreads > 0)
                                            {
                                                cmd.Parameters.Add("RestoreThreads", nThreads);
                                                m_cmdString.AppendFormat("-RestoreThreads {0}", nThreads);
                                            }
                                            cmd.Parameters.Add("Force");
                                        }
                                        catch
                                        { }
                                    }
                                }
                                else
                                {
                                    // In-place restore of the item to its original location.
                                    cmd = new Command("Restore-SPFarm");
                                    cmd.Parameters.Add("Directory", inputParams.StagingPath);
                                    cmd.Parameters.Add("RestoreMethod", "Overwrite");
                                    cmd.Parameters.Add("Item", destNode);
                                    cmd.Parameters.Add("Confirm", false);
                                    m_cmdString.AppendFormat("Restore-SPFarm -Directory {0} -RestoreMethod Overwrite -Confirm false",
                                                inputParams.StagingPath);
                                    if (nThreads > 0)
                                    {
                                        cmd.Parameters.Add("RestoreThreads", nThreads);
                                        m_cmdString.AppendFormat("-RestoreThreads {0}", nThreads);
                                    }
                                    cmd.Parameters.Add("Force");
                                }
                            }
                        }
                        break;
                    case InterfaceImplementation_WSSV4DB.SPDBENTITY.SITE_COLLECTION_TYPE:
                        if (isBackup == true)
                        {
                            bool useSqlSnapshot = false;
                            bool isNoSiteLock = false;
                            // Index 2 is the site URL, matching the line layout that
                            // CheckandFormatPaths writes.
                            String siteColllectionName = entityArr[2];
                            try
                            {
                                // Each boolean option counts only when its Specified companion is
                                // true, following the XmlSerializer pattern for optional value
                                // types.
                                if (inputParams.BackupSiteCollectionOptions.IsUseSqlSnapshotSpecified == true)
                                    useSqlSnapshot = inputParams.BackupSiteCollectionOptions.IsUseSqlSnapshot;
                            }
                            catch { }

                            try
                            {
                                if (inputParams.BackupSiteCollectionOptions.IsNoSiteLockSpecified == true)
                                    isNoSiteLock = inputParams.BackupSiteCollectionOptions.IsNoSiteLock;
                            }
                            catch { }

                            cmd = new Command("Backup-SPSite");
                            cmd.Parameters.Add("Path", inputParams.StagingPath);
                            cmd.Parameters.Add("Identity", siteColllectionName);
                            if (useSqlSnapshot)
                                cmd.Parameters.Add("UseSqlSnapshot");

                            if (isNoSiteLock)
                                cmd.Parameters.Add("NoSiteLock");

                            // Force is always passed on backup, so an existing backup file at the
                            // staging path is overwritten.
                            cmd.Parameters.Add("Force");

                            m_cmdString.AppendFormat("Backup-SPSite -Path {0} -Identity {1} {2} {3}", inputParams.StagingPath, siteColllectionName,
                                useSqlSnapshot ? "-UseSqlSnapshot" : "", isNoSiteLock ? "-isNoSiteLock" : "");
                        }
                        else
                        {
                            String dbName = null;
                            String dbServer = null;
                            String dbHostHeader = null;
                            bool gradualDelete = false;

                            // A site restore path carries its destination URL at index 8 and an
                            // overwrite flag at index 9.
                            String sourcePath = entityArr[7];
                            String destination = entityArr[8];
                            String overwriteFlag = entityArr[9];

                            cmd = new Command("Restore-SPSite");
                            cmd.Parameters.Add("Path", inputParams.StagingPath);
                            cmd.Parameters.Add("Identity", destination);
                            cmd.Parameters.Add("Confirm", false);

                            m_cmdString.AppendFormat("Restore-SPSite -Path {0} -Identity {1}",
                                inputParams.StagingPath, destination);

                            try
                            {
                                dbName = inputParams.RestoreSiteCollectionOptions.DatabaseName;
                                if (dbName != null)
                                {
                                    cmd.Parameters.Add("DatabaseName", dbName);
                                    m_cmdString.AppendFormat("-DatabaseName {0}", dbName);
                                }
                            }
                            catch { }

                            try
                            {
                                dbServer = inputParams.RestoreSiteCollectionOptions.SqlDatabaseServer;
                                if (dbServer != null)
                                {
                                    // Turns the '/' form written by the topology code back into an
                                    // instance name with '\', so "SQL1/INST" becomes "SQL1\INST".
                                    dbServer = dbServer.Replace('/', '\\');
                                    cmd.Parameters.Add("DatabaseServer", dbServer);
                                    m_cmdString.AppendFormat("-DatabaseServer {0}", dbServer);
                                }
                            }
                            catch { }

                            try
                            {
                                dbHostHeader = inputParams.RestoreSiteCollectionOptions.HostHeader;
                                if (dbHostHeader != null)
                                {
                                    cmd.Parameters.Add("HostHeaderWebApplication", dbHostHeader);
                                    m_cmdString.AppendFormat("-HostHeaderWebApplication {0}", dbHostHeader);
                                }
                            }
                            catch { }

                            try
                            {
                                if (inputParams.RestoreSiteCollectionOptions.IsGradualDeleteSpecified == true)
                                    gradualDelete = inputParams.RestoreSiteCollectionOptions.IsGradualDelete;

                                if (gradualDelete == true)
                                {
                                    cmd.Parameters.Add("GradualDelete");
                                    m_cmdString.AppendFormat("-GradualDelete");
                                }
                            }
                            catch { }

                            // The restore overwrites an existing site only when the flag is
                            // exactly "1".
                            if (overwriteFlag == "1")
                                cmd.Parameters.Add("Force");
                        }
                        break;
                    // An unrecognized type stops here before any logging or command-text append.
                    case InterfaceImplementation_WSSV4DB.SPDBENTITY.SP_TYPE_UNKNOWN:
                        errExceptionMsg = String.Format("Invalid Entity Type. {0}", entityType);
                        return false;
                }

                EvEventLogger.Instance.DebugLvl(2,
                EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                m_cmdString.ToString());
                // The command text is appended even on success, so the caller's message always
                // shows which command was built.
                errExceptionMsg += m_cmdString.ToString();
                errExceptionMsg += "\n";
            }
            catch (System.Exception e)
            {
                // Exception text is appended to whatever the message already held, such as the
                // parse error.
                errExceptionMsg += e.Message;
                errExceptionMsg += e.StackTrace;
                return false;
            }

            return ret;
        }

        /// <summary>
        /// Builds the command from inputParams and then runs it either through the farm
        /// backup-restore API or through PowerShell, as IsUseSPAdminAPI decides; it returns the
        /// result of whichever path ran.
        /// </summary>
        private bool RunPowerShellCmd(ref String errExceptionMsg)
        {
            bool ret = true;
            try
            {
                Command cmd = null;
                if (!populate2k10Command(ref cmd, ref errExceptionMsg))
                {
                    return false;
                }

                // The backup-restore API path receives only the cmdlet's parameter collection and
                // reads the item and staging path from it and from the fields.
                if (IsUseSPAdminAPI())
                {
                    ret = RestoreFarmItemUsingSPAdmin(cmd.Parameters, ref errExceptionMsg);
                }
                else
                {
                    ret = RunPowerShellCmd(cmd, ref errExceptionMsg);
                }

            }
            catch (System.Exception e)
            {
                // On an exception the message is replaced with the command text, and the exception
                // and command go to the log instead.
                errExceptionMsg = String.Format("Failed to run command [{0}]", m_cmdString.ToString());
                EvEventLogger.Instance.DebugLvl(1,
                    EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                    e.ToString());
                EvEventLogger.Instance.DebugLvl(1,
                    EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                    m_cmdString.ToString());
                ret = false;
            }
            m_cmdString.Remove(0, m_cmdString.Length);
            return ret;
        }

        /// <summary>
        /// Runs one command in a new runspace that has the SharePoint snap-in loaded. It returns
        /// false with the concatenated error records when the command reports errors, or with the
        /// message and stack trace when it throws.
        /// </summary>
        private bool RunPowerShellCmd(Command cmd, ref String errExceptionMsg)
        {
            bool ret = true;
            try
            {

                //make sure that any other configuration required for sp2k10 is specified in SharePointPowerShell.exe.config
                RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;
                PSSnapInInfo info = null;
                // Loading the snap-in into the configuration before creating the runspace is what
                // makes the SharePoint cmdlet names resolve.
                info = rsConfig.AddPSSnapIn("Microsoft.SharePoint.PowerShell", out snapInException);

                Runspace runSpace = RunspaceFactory.CreateRunspace(rsConfig);

                runSpace.Open();

                Pipeline pipeline = runSpace.CreatePipeline();

                using (pipeline)
                {
                    pipeline.Commands.Add(cmd);

                    // Non-terminating errors are gathered in pipeline.Error, while terminating
                    // errors make Invoke throw into the catch below.
                    pipeline.Invoke();

                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        errExceptionMsg = "";
                        // ReadToEnd drains every pending error record, and their texts are joined
                        // without separators.
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                            errExceptionMsg += item.ToString();
                        }
                        ret = false;
                    }
                }

                pipeline = null;
                runSpace.Close();
                runSpace = null;
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.Message + e.StackTrace;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Looks up the settings' IndividualItem within the operation and returns it only when
        /// exactly one component matches; zero or several matches return null with a message.
        /// </summary>
        private SPBackupRestoreObject EnsureUniqueValidComponentName(SPBackupRestoreSettings settings, ref System.Guid operationGUID, ref String errExceptionMsg)
        {

            try
            {

                SPBackupRestoreObjectCollection objects = SPBackupRestoreConsole.FindItems(operationGUID, settings.IndividualItem);
                SPBackupRestoreObject item = null;

                if (objects.Count <= 0)
                {
                    errExceptionMsg = String.Format("There is no component with name {0} in the Farm", settings.IndividualItem);
                    return null;
                }
                if (objects.Count > 1)
                {
                    errExceptionMsg = String.Format("More than one component matches {0}in the Farm", settings.IndividualItem);
                    return null;
                }
                item = objects[0];
                return item;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.Message + e.StackTrace;
                return null;
            }
        }

        /// <summary>
        /// Returns the text of the first parameter whose name matches case-sensitively and whose
        /// value is not empty; a match with an empty value keeps the scan going. A parameter with a
        /// null value, such as a switch, throws when its value is converted to text.
        /// </summary>
        private bool GetParameterValue(CommandParameterCollection cmdParameterCollection, String sParameterName, out String sValue)
        {
            sValue = "";
            foreach (CommandParameter commParam in cmdParameterCollection)
            {
                if (String.Compare(commParam.Name, sParameterName, false) == 0)
                {
                    sValue = commParam.Value.ToString();
                    if (sValue.Length > 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Forces the named backup-restore parameter to the given value; null or empty data leaves
        /// it untouched. It always returns true, and a name missing from the collection surfaces as
        /// an exception in the caller.
        /// </summary>
        private Boolean SetParameterValue(ref SPBackupRestoreObject spBackupRestoreItem, String sValue, String sData)
        {
            SPBackupRestoreParameterCollection backupRestorePC = spBackupRestoreItem.Information.Parameters;
            SPBackupRestoreParameter backupRestoreP = backupRestorePC[sValue];

            if (!String.IsNullOrEmpty(sData))
            {
                backupRestoreP.ForceInputLtr = true;
                backupRestoreP.InputValue = sData;
            }
            return true;

        }

        /// <summary>
        /// Restores one farm item through the backup-restore console API instead of PowerShell. The
        /// item path comes from the command's Item parameter, the method is New when the entity
        /// path has extra parts, new names and locations are pushed into the item's parameters, and
        /// the operation is run and removed. It returns false with the console's failure message,
        /// or another message, on failure.
        /// </summary>
        private bool RestoreFarmItemUsingSPAdmin(CommandParameterCollection cmdParameterCollection, ref String errExceptionMsg)
        {
            String sNodeXPath = "";
            bool ret = false;

            try
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1,
                    ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                    "Restoring using SharePoint Admin");

                if (!GetParameterValue(cmdParameterCollection, "Item", out sNodeXPath))
                {
                    errExceptionMsg = "item name is not given";
                    return false;
                }

                String[] entityArr = null;
                if (!parseCommandParameters(inputParams.EntityPath, ref entityArr, ref errExceptionMsg))
                {
                    errExceptionMsg = "Failed to parse command line paramaters";
                    return false;
                }

                InterfaceImplementation_WSSV4DB.SPDBENTITY entityType = getEntityType(inputParams.EntityType);
                String restoreMethod = "Overwrite";
                // A proxy needs more than eight parts and any other type more than seven before
                // the restore uses New. For example, nine parts on a proxy give New, while seven
                // parts on a service application give Overwrite.
                int numRequiredArgs = 7;
                if (entityType == InterfaceImplementation_WSSV4DB.SPDBENTITY.SERVICE_APPLICATION_PROXY_TYPE)
                    numRequiredArgs = 8;

                if (entityArr.Length > numRequiredArgs)
                    restoreMethod = "New";

                SPRestoreSettings restoreSettings = SPBackupRestoreSettings.GetRestoreSettings(m_sStagingPath, restoreMethod);
                restoreSettings.IndividualItem = sNodeXPath;
                restoreSettings.IsVerbose = true;
                restoreSettings.UpdateProgress = 10;
                Guid operationID = SPBackupRestoreConsole.CreateBackupRestore(restoreSettings);
                // The restore settings already name the item, so this confirms that exactly one
                // component in the backup matches it.
                SPBackupRestoreObject spObj = EnsureUniqueValidComponentName(restoreSettings, ref operationID, ref errExceptionMsg);

                if (spObj == null)
                {
                    errExceptionMsg = String.Format("Failed to locate item {0} to restore", sNodeXPath);
                    return false;
                }

                try
                {
                    if (spObj.IBackupRestore is Microsoft.SharePoint.Administration.SPServiceApplication)
                    {
                        String itemName = "";
                        String dbServer = "";
                        String dbName = "";
                        String dbLocation = "";


                        // Index 7 is a slash path whose last segment is the new item name:
                        // "Shared/Apps/App1" gives "App1". Index 8 is the database server, and
                        // index 9 is the database name.
                        int index = entityArr[7].LastIndexOf('/') + 1;
                        itemName = entityArr[7].Substring(index);
                        dbServer = entityArr[8].Replace('/', '\\');
                        dbName = entityArr[9];
                        dbLocation = "";
                        // Parts from index 10 up to, but not including, the last one are joined
                        // with '\' to form the database location; with thirteen parts, "D:",
                        // "Data" and "SQL" become "D:\Data\SQL".
                        for (int i = 10; i < entityArr.Length - 1; ++i)
                        {
                            dbLocation += entityArr[i] + @"\";
                        }
                        char[] SEPARATORS = { '\\' };
                        dbLocation = dbLocation.TrimEnd(SEPARATORS);

                        SetParameterValue(ref spObj, "SPName", itemName);

                        // Only children that are databases receive the new server, name and
                        // location; other children keep their backed-up settings.
                        for (int index1 = 0; index1 < spObj.Children.Count; ++index1)
                        {
                            SPBackupRestoreObject dbObject = spObj.Children[index1];
                            if (dbObject.IBackupRestore is Microsoft.SharePoint.Administration.SPDatabase)
                            {
                                // we only want the settings for the database object during restore.
                                SetParameterValue(ref dbObject, "SPServer", dbServer);
                                SetParameterValue(ref dbObject, "SPName", dbName);
                                SetParameterValue(ref dbObject, "SPLocation", dbLocation);
                            }
                        }
                    }
                    else
                    {
                        // we are restoring a project server or usage and health data collection service application.
                        String itemName = "";
                        // Items that are not SPServiceApplication take their new name from the
                        // last segment of index 8 instead.
                        int index = entityArr[8].LastIndexOf('/') + 1;
                        itemName = entityArr[8].Substring(index);

                        SetParameterValue(ref spObj, "SPName", itemName);
                    }
                }
                catch (Exception e)
                {
                    // An in-place restore has no new-location parts, so the lookups above throw
                    // there and are ignored.
                    if (restoreMethod == "New")
                    {
                        errExceptionMsg = e.Message + e.StackTrace;
                        return false;
                    }
                }


                // SetActive fails when another backup or restore operation is already active, and
                // in that case the item is not run.
                if (SPBackupRestoreConsole.SetActive(operationID))
                {
                    ret = SPBackupRestoreConsole.Run(operationID, spObj);
                    if (!ret)
                        errExceptionMsg = SPBackupRestoreConsole.Get(operationID).FailureMessage;
                }
                else
                {
                    errExceptionMsg = "Another backup or restore operation is already underway. Try again when it ends.";
                    return false;
                }
                // The finished operation is removed so that a later request can become active.
                SPBackupRestoreConsole.Remove(operationID);
            }
            catch (Exception e)
            {
                EvEventLogger.Instance.DebugLvl(1,
                EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                        e.ToString());
                EvEventLogger.Instance.DebugLvl(1,
                    EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                    m_cmdString.ToString());

                ret = false;
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// Opens HKLM\SOFTWARE\PelveVel Systems\Galaxy\&lt;m_focus&gt;\&lt;key&gt; for reading. It
        /// returns null when the key is missing or access fails. The caller must close the key.
        /// </summary>
        private RegistryKey openRegistryKey(string key)
        {
            string entity = null;

            entity = "SOFTWARE\\PelveVel Systems\\Galaxy\\" + m_focus;
            // An empty key name opens the instance's base key itself.
            if (key.Length > 0)
            {
                entity += "\\";
                entity += key;
            }
            RegistryKey newKey = null;
            try
            {
                // OpenSubKey returns null for a missing key, and failures such as denied access
                // are caught and also give null.
                newKey = Registry.LocalMachine.OpenSubKey(entity);
            }
            catch
            {
                newKey = null;
            }
            return newKey;
        }

        /// <summary>
        /// Reads one value from the agent's subkey, returning the default when the key or value is
        /// missing, and closes the key it opened.
        /// </summary>
        private String getSPAgentRegistryValue(string entry, string defaultValue)
        {
            RegistryKey spAgentRegistryKey = openRegistryKey("MSSharepointDocAgent");

            string retVal = defaultValue;
            if (spAgentRegistryKey != null)
            {
                retVal = spAgentRegistryKey.GetValue(entry, defaultValue).ToString();
                spAgentRegistryKey.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Chooses the backup-restore API over PowerShell only for restores of service applications
        /// or proxies, and only when the registry value bUseSPAdminAPI parses to a number greater
        /// than 0.
        /// </summary>
        private bool IsUseSPAdminAPI()
        {
            InterfaceImplementation_WSSV4DB.SPDBENTITY entityType = getEntityType(inputParams.EntityType);
            bool isBackup = inputParams.IsBackup;

            if (isBackup == true)//always use backup-spfarm
                return false;
            
            if (entityType != InterfaceImplementation_WSSV4DB.SPDBENTITY.SERVICE_APPLICATION_PROXY_TYPE &&
                entityType != InterfaceImplementation_WSSV4DB.SPDBENTITY.SERVICE_APPLICATION_TYPE)
            {
                return false;
            }
            int iUseSPAdminAPI = 0;
            // The default is "0", so a missing value means PowerShell; "1" selects the API. A
            // non-numeric value makes int.Parse throw FormatException, which RunPowerShellCmd(ref
            // String) catches and reports as a failed command.
            String strUseSPAdminAPI = getSPAgentRegistryValue("bUseSPAdminAPI", iUseSPAdminAPI.ToString());
            ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                String.Format("Using SharePonit Admin Model Approach: {0}", ((int.Parse(strUseSPAdminAPI) > 0) ? true : false)));
            return ((int.Parse(strUseSPAdminAPI) > 0) ? true : false);
        }



        /// <summary>
        /// Entry point for cmdlet requests: it deserializes the XML into inputParams, which later
        /// steps depend on, then builds and runs the command. It returns false with text in
        /// errExceptionMsg when parsing or running fails.
        /// </summary>
        public bool Invoke2k10PowerShellCmd(string sXmlString,
                                        ref String errExceptionMsg)
        {
            bool ret = true;
            try
            {
                // first parse the XML string into a variable that can be used later on
                XmlSerializer serializer = new XmlSerializer(typeof(SharePoint2k10Parameter.SharePoint2k10Parameter));
                StringReader sr = new StringReader((sXmlString));
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // With DTDs prohibited and no resolver, a document containing a DTD makes
                // deserialization throw, and external references are never fetched.
                readerSettings.ProhibitDtd = true;
                readerSettings.XmlResolver = null;
                using (XmlReader xmlReader = XmlReader.Create(sr, readerSettings))
                {
                    inputParams = (SharePoint2k10Parameter.SharePoint2k10Parameter)serializer.Deserialize(xmlReader);
                }
                sr.Close();

                // now execute the command line

                if (!RunPowerShellCmd(ref errExceptionMsg))
                {
                    ret = false;
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.Message + e.StackTrace;
                ret = false;
            }
            return ret;
        }

        #region Site Export
        /// <summary>
        /// Each call builds and initializes a new helper for m_focus, so the answer reflects that
        /// instance's current configuration.
        /// </summary>
        public bool SiteExportEnabled()
        {
            SelneRioHelper oDeploy = new SelneRioHelper();
            oDeploy.Initialize(m_focus);
            return oDeploy.getSiteExportEnabled();
        }

        /// <summary>
        /// Delegates the export to a new helper initialized for m_focus and returns its result code
        /// unchanged.
        /// </summary>
        public int ExportSite(string WebApplicationName, string siteUrl, string backupFile, ref string errExceptionMsg)
        {
            SelneRioHelper oDeploy = new SelneRioHelper();
            oDeploy.Initialize(m_focus);

            return oDeploy.ExportSite(WebApplicationName, siteUrl, backupFile, ref errExceptionMsg);
        }

        /// <summary>
        /// Delegates the import, with its out-of-place and overwrite choices, to a new helper
        /// initialized for m_focus and returns its result code unchanged.
        /// </summary>
        public int ImportSite(string WebApplicationName, string siteUrl, string restoreFile, bool outOfPlace, bool overwrite,
                            ref string errExceptionMsg)
        {
            SelneRioHelper oDeploy = new SelneRioHelper();
            oDeploy.Initialize(m_focus);
            return oDeploy.ImportSite(WebApplicationName, siteUrl, restoreFile, outOfPlace, overwrite, ref errExceptionMsg);
        }
        #endregion


        #endregion

    }
}
