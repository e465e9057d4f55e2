/*
 * Bridges a caller to a SharePoint farm: it writes the farm topology as INI-style text or as
 * SharePointEntities XML, backs up and restores site collections, joins a configuration database,
 * pauses or resumes search crawls, and runs farm or site backup and restore commands described by
 * an XML parameter document. Topology methods first call GetDatabases, whose instance lists back
 * the GUID lookups. Invoke2k10PowerShellCmd stores the parameters in inputParams,
 * populate2k10Command turns them into a PowerShell Command, and RunPowerShellCmd runs it in a
 * runspace or replays it through the SharePoint backup console API. Office Server Search work goes
 * through Process, which loads a helper assembly by reflection.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Management.Automation.Runspaces;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;
using Microsoft.SharePoint.Search.Administration;
using SharepointXmlEntities;
using SharepointHelper;
using ManagedLogging;
using Microsoft.Win32;
using SharePoint2k10Parameter;
using System.Reflection;
using System.Security;
using System.Data.SqlClient;
using System.Data;
using System.Security.Permissions;

namespace SPV4BridgeServer
{
    /// <summary>
    /// The fixed GUID gives the class a stable COM class identity, so COM clients create it by this
    /// identifier rather than by a generated one.
    /// </summary>
    [GuidAttribute("19C59283-8301-4596-AD39-3DAA1DCCB17A")]
    public class InterfaceImplementation_MOSSV4DB : IManagedInterface_MOSSV4DB
    {
        /// <summary>
        /// getEntityType compares inputParams.EntityType against these three strings exactly and
        /// case-sensitively; CheckandFormatPaths also writes SITE_COLLECTION as the first segment
        /// of every path line it produces.
        /// </summary>
        const string SITE_COLLECTION = "Site Collection";
        const string SERVICE_APPLICATION = "Service Application";
        const string SERVICE_APPLICATION_PROXY = "Service Application Proxy";

        /// <summary>
        /// Set only by Invoke2k10PowerShellCmd from the deserialized XML; populate2k10Command,
        /// IsUseSPAdminAPI and RestoreFarmItemUsingSPAdmin all read it, so they depend on that
        /// method having run on this instance first.
        /// </summary>
        private SharePoint2k10Parameter.SharePoint2k10Parameter inputParams;

        /// <summary>
        /// Inner enum used to symbolize the EntityType input in the methods called from the DataProtection UI
        /// </summary>
        public enum SPDBENTITY
        {
            /// <summary>
            /// Value indicating the unknown entity type.
            /// </summary>
            SP_TYPE_UNKNOWN = 0,

            /// <summary>
            /// Value indicating the site collection type.
            /// </summary>
            SITE_COLLECTION_TYPE = 1,

            /// <summary>
            /// Value indicating the service application type.
            /// </summary>
            SERVICE_APPLICATION_TYPE = 2,

            /// <summary>
            /// Value indicating the service application proxy type.
            /// </summary>
            SERVICE_APPLICATION_PROXY_TYPE = 3
        }

        /// <summary>
        /// Inner enum used to symbolize the values returned through the 'CheckEntityExistance' method call.
        /// </summary>
        public enum EntityType
        {
            /// <summary>
            /// Value indicating the selected entity type exists.
            /// </summary>
            None = 0,

            /// <summary>
            /// Value indicating the selected entity type exists.
            /// </summary>
            Exists = 1,

            /// <summary>
            /// Value indicating the selected entity version type exists.
            /// </summary>
            VersionExists = 2
        };

        /// <summary>
        /// Win32 INI reader: copies the value of a key in a section into the buffer, or the default
        /// text when the key is absent, and returns the number of characters copied, not counting
        /// the terminator. AddWssWebAppContentDbToConfigDb uses it with 256-character buffers.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpString, StringBuilder lpReturnedString, int nSize, string lpFileName);

        /// <summary>
        /// Returns the key's value as an integer, or nDefault when the key is absent; callers pass
        /// -1 so that -1 means the entry is missing, which also makes an entry that really holds -1
        /// look missing.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);

        /// <summary>
        /// Win32 INI writer counterpart: sets a key in a section of the named file, creating the
        /// section or the file as needed.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// Must run before any method that reads m_focus, namely the registry lookups, the
        /// site-discovery skip check and the site export helpers, because they all use the instance
        /// name stored here.
        /// </summary>
        public void InitializeEventLogger(String sGalaxyInstanceName,String sAppName, int jobId) 
        {
            m_focus = sGalaxyInstanceName;
            // Configures the shared EvEventLogger.Instance with the application name, instance
            // name and job id; the logging calls elsewhere in this class go through that same
            // instance.
            EvEventLogger.Instance.Initialize(sAppName,sGalaxyInstanceName, jobId);
        }

        /// <summary>
        /// Human-readable copy of the command being built, used only for logging and for the text
        /// appended to errExceptionMsg; fragments are appended as each parameter is added, while
        /// the Command object carries the real parameters. RunPowerShellCmd(ref string) empties it
        /// after a run.
        /// </summary>
        StringBuilder m_cmdString = new StringBuilder();

        /// <summary>
        /// Every database from every SPDatabaseService instance in the farm, filled by
        /// GetDatabases; GetSPDatabase searches it, so database lookups return null until
        /// GetDatabases has run on this instance.
        /// </summary>
        private List<SPDatabase> _liSPD = new List<SPDatabase>();
        /// <summary>
        /// Every web application of every SPWebService, Central Administration included;
        /// GetSPWebApplication(Guid), GetSPSite and the topology loops read it, and the site loops
        /// skip the administration application themselves.
        /// </summary>
        private List<SPWebApplication> _liWAs = new List<SPWebApplication>();
        /// <summary>
        /// IDs, as strings, of databases already written out as content or shared service provider
        /// databases; the unattached-database pass at the end of each topology method only
        /// considers databases whose ID is not in this list.
        /// </summary>
        private List<string> _liCDIDs = new List<string>();
        /// <summary>
        /// Scratch list for one Project Server service application at a time; its contents are
        /// copied into that application's record with ToArray.
        /// </summary>
        private List<ProjectServerSite> saProjectSiteList = new List<ProjectServerSite>();
        /// <summary>
        /// Staging directory copied from inputParams by populate2k10Command;
        /// RestoreFarmItemUsingSPAdmin uses it as the restore directory, which works because
        /// RunPowerShellCmd calls populate2k10Command before that method.
        /// </summary>
        private string m_sStagingPath = "";
        /// <summary>
        /// Search index details keyed by search context name, replaced by the result of the
        /// helper's GetIndexLocations call; GetTopology looks entries up by the name that
        /// GetSearchContextName returns.
        /// </summary>
        private Dictionary<string, SearchApplicationInformation> _liIndexInfo = new Dictionary<string, SearchApplicationInformation>();
        /// <summary>
        /// Service application records gathered by GetXmlMOSSTopology and copied into the XML
        /// document when the list is non-empty.
        /// </summary>
        private List<ServiceApplication> saList = new List<ServiceApplication>();
        /// <summary>
        /// Service application proxy records, which carry only the backup component's full path as
        /// the name.
        /// </summary>
        private List<ServiceApplicationProxy> saProxyList = new List<ServiceApplicationProxy>();
        /// <summary>
        /// Parallel to _liSADBs: the entry at index i is the database server display name for the
        /// database named at index i of _liSADBs.
        /// </summary>
        private List<string> _liSADBSRVs = new List<string>();
        /// <summary>
        /// Database names for the service application being processed; both lists are cleared
        /// before each application, so the arrays built from them describe one application only.
        /// </summary>
        private List<string> _liSADBs = new List<string>();
        /// <summary>
        /// Instance name given to InitializeEventLogger; it selects the registry subkey and
        /// configures the site-discovery and site-export helpers.
        /// </summary>
        string m_focus = "";

        public InterfaceImplementation_MOSSV4DB()
        {
            // Writes a trace line to the console when the object is created; nothing else is set
            // up here.
            Console.WriteLine("In the constructor");
        }

        /// <summary>
        /// Finalizer that writes a trace line to the console when the garbage collector reclaims
        /// the object; it releases no resources.
        /// </summary>
        ~InterfaceImplementation_MOSSV4DB()
        {
            Console.WriteLine("In the destructor");
        }

        /// <summary>
        /// Reads an instance field by name through reflection, public or not; when no field of that
        /// name is found, GetField returns null and the next line throws NullReferenceException.
        /// </summary>
        private object GetPrivateFieldValue(object instance, string name)
        {
            Type type = instance.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            return field.GetValue(instance);
        }

        /// <summary>
        /// Writes an instance field by name through reflection, the counterpart of
        /// GetPrivateFieldValue, with the same NullReferenceException when the name matches no
        /// field.
        /// </summary>
        private void SetPrivateFieldValue(object instance, string name, object value)
        {
            Type type = instance.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            field.SetValue(instance, value);
        }
        /// <summary>
        /// Maps the display string to SPDBENTITY by exact, case-sensitive comparison; anything
        /// else, for example "site collection" in lower case or null, gives SP_TYPE_UNKNOWN, which
        /// populate2k10Command rejects with an error.
        /// </summary>
        public SPDBENTITY getEntityType(string dataTypeStr)
        {
            SPDBENTITY eDataType = SPDBENTITY.SP_TYPE_UNKNOWN;
            if (dataTypeStr == SITE_COLLECTION)
            {
                eDataType = SPDBENTITY.SITE_COLLECTION_TYPE;
            }
            else if (dataTypeStr == SERVICE_APPLICATION)
            {
                eDataType = SPDBENTITY.SERVICE_APPLICATION_TYPE;
            }
            else if (dataTypeStr == SERVICE_APPLICATION_PROXY)
            {
                eDataType = SPDBENTITY.SERVICE_APPLICATION_PROXY_TYPE;
            }
            return eDataType;
        }

        public bool parseCommandParameters(string path, ref string[] cmdParams, ref string errExceptionMsg)
        {
            bool bretVal = false;
            try
            {
                char[] sep = { '\\', '|' };
                cmdParams = path.Split(sep);
                // Success needs at least two segments; a path with no separator gives one segment
                // and false without setting errExceptionMsg.
                if (cmdParams.Length > 1)
                {
                    bretVal = true;
                }
            }
            catch (Exception ex)
            {
                errExceptionMsg = ex.Message + ex.StackTrace;
                bretVal = false;
            }

            return bretVal;
        }

        /// <summary>
        /// Turns a local path on a given machine into an administrative-share UNC path by replacing
        /// every ':' with '$', e.g. C:\Index\App on SRV1 becomes \\SRV1\C$\Index\App.
        /// </summary>
        private string GetPathInUNC(string strFilePath, string strMachineName)
        {
            String strPathInUNC = strFilePath;
            strPathInUNC = strPathInUNC.Replace(':', '$');
            return String.Format(@"\\{0}\{1}", strMachineName, strPathInUNC);
        }



        /// <summary>
        /// Fills _liSPD and _liWAs from the local farm. The lists are cleared first, so calling
        /// this twice on one instance lists every item once.
        /// </summary>
        private void GetDatabases()
        {
            SPFarm Farm = SPFarm.Local;
            _liSPD.Clear();
            _liWAs.Clear();
            // Only database services and web services contribute; every other farm service is
            // passed over.
            foreach (SPService farmService in Farm.Services)
            {

                if (farmService is SPDatabaseService)
                {
                    SPDatabaseService databaseService = (SPDatabaseService)farmService;
                    // Databases are gathered per database service instance, so databases on
                    // different SQL instances all land in the one list.
                    foreach (SPDatabaseServiceInstance instance in databaseService.Instances)
                    {
                        foreach (SPDatabase database in instance.Databases)
                        {
                            _liSPD.Add(database);
                        }
                    }
                }
                if (farmService is SPWebService)
                {
                    SPWebService wss = (SPWebService)farmService;
                    foreach (SPWebApplication webApplication in wss.WebApplications)
                    {
                        _liWAs.Add(webApplication);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search of _liSPD by Id; returns null when GetDatabases has not run or no database
        /// matches. Callers dereference the result directly, so a miss surfaces as a
        /// NullReferenceException in whatever try block surrounds them.
        /// </summary>
        private SPDatabase GetSPDatabase(Guid guid)
        {
            foreach (SPDatabase database in _liSPD)
            {
                if (0 == database.Id.CompareTo(guid))
                {
                    return database;
                }
            }
            return null;
        }

        /// <summary>
        /// Same linear search over _liWAs by Id, with null on a miss; GetTopology uses it to
        /// resolve web applications found under a shared service provider.
        /// </summary>
        private SPWebApplication GetSPWebApplication(Guid guid)
        {
            foreach (SPWebApplication webApplication in _liWAs)
            {
                if (0 == webApplication.Id.CompareTo(guid))
                {
                    return webApplication;
                }
            }
            return null;
        }


        /// <summary>
        /// Unlike the Guid overload, this queries the farm directly and needs no prior GetDatabases
        /// call. It matches a non-administration web application whose Default-zone response URI,
        /// as Uri.ToString renders it, or whose Name equals the argument exactly; the first match
        /// wins and null means none.
        /// </summary>
        private SPWebApplication GetSPWebApplication(String name)
        {
            SPFarm Farm = SPFarm.Local;
            foreach (SPService farmService in Farm.Services)
            {
                if (farmService is SPWebService)
                {
                    SPWebService wss = (SPWebService)farmService;
                    foreach (SPWebApplication webApplication in wss.WebApplications)
                    {
                        if (!webApplication.IsAdministrationWebApplication)
                        {
                            if (webApplication.GetResponseUri(SPUrlZone.Default).ToString() == name || webApplication.Name == name)
                            {
                                return webApplication;
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Searches every site collection of every web application in _liWAs for a matching ID and
        /// returns the first match, or null; the cost grows with the total number of site
        /// collections in the farm.
        /// </summary>
        private SPSite GetSPSite(Guid guid)
        {
            foreach (SPWebApplication webApplication in _liWAs)
            {
                SPSiteCollection SiteCollection = webApplication.Sites;
                foreach (SPSite site in SiteCollection)
                {
                    if (0 == site.ID.CompareTo(guid))
                    {
                        return site;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads a property by name through reflection, public or not, to reach values that
        /// SharePoint objects do not expose publicly, such as SiteId or SearchDatabase. An unknown
        /// name makes GetProperty return null and the next line throw.
        /// </summary>
        private object GetPrivatePropertyValue(object instance, string name)
        {
            Type type = instance.GetType();
            PropertyInfo prop = type.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            return prop.GetValue(instance, null);
        }

        /// <summary>
        /// Returns the original string unchanged when its server value already matches
        /// strServerName ignoring case, or when nothing can be rebuilt; otherwise returns a
        /// lower-cased rebuild with the server value replaced by strServerName as given.
        /// </summary>
        private string CheckAndEditConnectionString(string strConnectionString, string strServerName)
        {
            // we get connection string from our API, with potentially incorrect
            // values of server name (too few parts or bogus IP address etc)
            // we replace the value of 'Server' key with well formed multipart
            // server name that is fetched from LocalServer
            String[] strarray = null;
            // Lower-casing lets keys be compared to "server" directly, but it also lowers every
            // other value in the rebuilt string; only the early returns hand back the original
            // casing.
            String strValues = strConnectionString.ToLower();
            char[] Seprator = { ';' };
            String strRetConnectionString = "";
            try
            {
                strarray = strValues.Split(Seprator);

                foreach (String strSplit in strarray)
                {
                    // Only the first '=' splits key from value, so "password=a=b" keeps "a=b";
                    // segments without '=' are dropped, and a key matches only when it is exactly
                    // "server", so "data source=x" or " server=x" with a leading space is carried
                    // through as an ordinary key.
                    Int32 index = strSplit.IndexOf("=");
                    if (index > -1)
                    {
                        String strKey1 = strSplit.Substring(0, index);

                        index++;
                        String strKey2 = strSplit.Substring((index));

                        if (String.Equals(strKey1, "server"))
                        {
                            // A matching server value returns the caller's string untouched,
                            // casing included; e.g. "Server=SQL01;Database=X" checked against
                            // SQL01 comes back exactly as passed.
                            if (String.Equals(strKey2, strServerName.ToLower()))
                            {
                                return strConnectionString;
                            }
                            else
                            {
                               strKey2 = strServerName;
                               // The server pair is placed ahead of anything collected before it,
                               // so "a=1;server=x;b=2" with server name Y gives
                               // "server=Y;a=1;b=2".
                               strRetConnectionString = String.Format("{0}={1}", strKey1, strKey2) + strRetConnectionString;
                            }
                        }
                        else
                        {
                            // Every other key is written with a leading ';', so the rebuilt
                            // string starts with ';' when no server key is present.
                            strRetConnectionString += String.Format(";{0}={1}", strKey1, strKey2);
                        }
                    }
                }
                // Nothing was collected when no segment contained '=', so the original string is
                // returned; the same happens on any exception below.
                if (strRetConnectionString != "")
                {
                    return strRetConnectionString;
                }
                return strConnectionString;
            }
            catch (Exception)
            {
                return strConnectionString;
            }
        }

        /// <summary>
        /// Counts the direct members of the collection whose IBackupRestore string form contains
        /// entityType, case-sensitively. If enumeration throws, the count reached so far is
        /// returned and errExceptionMsg holds the exception text, so a non-zero count does not by
        /// itself mean success.
        /// </summary>
        public int GetEntityCount(SPBackupRestoreObjectCollection collection, String entityType, ref string errExceptionMsg)
        {
            int nCount = 0;
            try
            {
                foreach (SPBackupRestoreObject child in collection)
                {
                    IBackupRestore backupRsio = child.IBackupRestore;
                    if (((Object)backupRsio).ToString().Contains(entityType))
                    {
                        nCount++;
                    }
                }
            }
            catch (Exception se)
            {
                errExceptionMsg = se.ToString();
            }
            return nCount;
        }

        /// <summary>
        /// Builds a SharePointEntities object describing the farm and serializes it as XML into
        /// xmlFile, returning 0 on success and -1 with errExceptionMsg set on failure. Most
        /// per-item steps swallow their own exceptions, so a failing item is left out or left
        /// partial while the rest of the document is still written.
        /// </summary>
        public int GetXmlMOSSTopology(String xmlFile, String agentDir, ref string errExceptionMsg)
        {

            System.Collections.Hashtable hashTable2 = new System.Collections.Hashtable();

            bool bIsOffice = false;
            string strCurrentDir = null, strExecutingDir = null;
            // When the Office Server Search assembly loads, the helper DLL is looked for next to
            // this assembly: for a location such as C:\Agent\Bridge.dll the directory kept is
            // C:\Agent\ with its trailing backslash, which Process combines with the helper's file
            // name.
            if (loadOfficeServerSearchDll())
            {
                bIsOffice = true;
                strCurrentDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
                strExecutingDir = strCurrentDir.Substring(0, strCurrentDir.LastIndexOf('\\') + 1);
            }

            // open xml file store all info in above objects
            if (File.Exists(xmlFile))
            {
                // Removing the old file first means the new document cannot carry leftover bytes
                // from a longer previous one.
                File.Delete(xmlFile);
            }

            // Opened outside the try, so an error creating the file reaches the caller as an
            // exception rather than as a -1 return; once the try is entered, the finally block
            // closes the stream on every exit.
            FileStream fs = new FileStream(xmlFile, FileMode.OpenOrCreate);

            try
            {
                // A full-backup settings object with agentDir as its directory is registered only
                // to enumerate components; FindItems with a null name returns the whole tree,
                // whose first item is treated as the farm root.
                SPBackupSettings settings = SPBackupRestoreSettings.GetBackupSettings(agentDir, "full");

                settings.IsVerbose = true;
                // create a new backuprestore instance
                Guid backupId = SPBackupRestoreConsole.CreateBackupRestore(settings);
                // get list of all backup items
                SPBackupRestoreObjectCollection collection = SPBackupRestoreConsole.FindItems(backupId, null);

                // With nothing to enumerate the method returns -1 here; the finally block still
                // closes the empty file.
                if (collection.Count == 0)
                {
                    errExceptionMsg = "No backup items found";
                    return -1;
                }

                // Index locations are optional: a failed helper call appends a message, including
                // the helper's own error text from indexParams[1], and discovery continues with
                // whatever _liIndexInfo already held.
                if (bIsOffice)
                {
                    Object[] indexParams = new Object[2];
                    indexParams[0] = _liIndexInfo;
                    indexParams[1] = errExceptionMsg;
                    // Process lets reflection write by-reference outputs of the helper method back
                    // into indexParams, which is why the dictionary is read from element 0
                    // afterwards.
                    if (Process(strExecutingDir, "GetIndexLocations", indexParams, ref errExceptionMsg) == 0)
                    {
                        _liIndexInfo = (Dictionary<string, SearchApplicationInformation>)indexParams[0];
                    }
                    else
                    {
                        errExceptionMsg += "Failed to Fetch Index Locations using Office Server Search";
                        errExceptionMsg += Convert.ToString(indexParams[1]);
                    }
                }
                // Must run before the walk below, because GetSPDatabase, GetSPSite and the web
                // application loop all read the lists it fills.
                GetDatabases();

                SharePointEntities xmlEnt = new SharePointEntities();
                xmlEnt.SPVersion = 103;
                xmlEnt.DisplayVersionName = "";

                // Only one farm.             
                SPBackupRestoreObject bkFarm = collection[0];
                foreach (SPBackupRestoreObject bkChl in bkFarm.Children)
                {
                    IBackupRestore bkRsChl = bkChl.IBackupRestore;
                    // Shared services sit two levels down: this node, then an applications node
                    // and a proxies node, each holding one child per application or proxy.
                    if (((Object)bkRsChl).ToString().Contains("SPBackupRestoreSharedServices"))
                    {
                        // These are below level 1:
                        foreach (SPBackupRestoreObject bkChl2 in bkChl.Children)
                        {
                            // This must be: SPBackupRestoreSharedServicesApplications
                            IBackupRestore bkRsChl2 = bkChl2.IBackupRestore;
                            if (((Object)bkRsChl2).ToString().Contains("SPBackupRestoreSharedServicesApplications"))
                            {
                                foreach (SPBackupRestoreObject child in bkChl2.Children)
                                {
                                    try
                                    {
                                        IBackupRestore backupRsio = child.IBackupRestore;
                                        ServiceApplication saInfo = new ServiceApplication();

                                        // The full path of the backup component becomes the
                                        // application's name in the XML.
                                        saInfo.Name = child.FullPath;

                                        // Both database lists grow together, so clearing them
                                        // whenever the name list is non-empty gives each
                                        // application a fresh pair.
                                        if (_liSADBs.Count > 0)
                                        {
                                            _liSADBSRVs.Clear();
                                            _liSADBs.Clear();
                                        }

                                        // Project Server applications are described through their
                                        // ProjectSite children instead of through generic database
                                        // children.
                                        if (((Object)backupRsio).ToString().Contains("Project Server Service Application"))
                                        {
                                            try
                                            {
                                                Int32 iCount = 0;
                                                bool bIsProjectServer = false;
                                                Object obj = null;

                                                try
                                                {
                                                    // Loading the Project Server administration assembly
                                                    // and creating a ProjectSite proves Project Server
                                                    // is installed; if either step fails the flag stays
                                                    // false and the application is recorded with its
                                                    // name only.
                                                    Assembly projectAssembly = Assembly.Load("Microsoft.Office.Project.Server.Administration, Version=14.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                                                    Type type = projectAssembly.GetType("Microsoft.Office.Project.Server.Administration.ProjectSite", true, true);
                                                    obj = Activator.CreateInstance(type);
                                                    bIsProjectServer = true;
                                                }
                                                catch (Exception)
                                                {
                                                }
                                                if (bIsProjectServer)
                                                {
                                                    saProjectSiteList.Clear();
                                                    foreach (SPBackupRestoreObject psChild in child.Children)
                                                    {
                                                        // Each ProjectSite child is read independently: a
                                                        // failure on one sets errExceptionMsg to that
                                                        // exception and moves on to the next child, so only
                                                        // the last failure's text survives.
                                                        if (((Object)psChild.IBackupRestore).ToString().Contains("ProjectSite"))
                                                        {
                                                            ProjectServerSite psInfo = new ProjectServerSite();
                                                            try
                                                            {
                                                                // The ProjectSite object does not expose these
                                                                // members publicly, so admin name, site ID and the
                                                                // four databases are read by property name through
                                                                // reflection.
                                                                obj = psChild.IBackupRestore;
                                                                psInfo.adminAccount = GetPrivatePropertyValue(obj, "AdminName").ToString();
                                                                Guid siteId = (Guid)GetPrivatePropertyValue(obj, "SiteId");
                                                                // GetSPSite needs _liWAs from GetDatabases; a
                                                                // missing site gives null and the Url read throws
                                                                // into the catch, so that ProjectSite is left out.
                                                                SPSite site = GetSPSite(siteId);
                                                                psInfo.siteUrl = site.Url;

                                                                SPDatabase database = (SPDatabase)GetPrivatePropertyValue(obj, "PublishedDatabase");

                                                                // Each of the four databases gets a connection
                                                                // string normalized to its service instance display
                                                                // name, plus its ID as a string.
                                                                psInfo.ProjectServerPublishedDatabase = new Database
                                                                {
                                                                    ConnectionString = CheckAndEditConnectionString
                                                                                          (database.DatabaseConnectionString, database.ServiceInstance.DisplayName),
                                                                    ID = database.Id.ToString()
                                                                };

                                                                database = (SPDatabase)GetPrivatePropertyValue(obj, "WorkingDatabase");
                                                                psInfo.ProjectServerDraftDatabase = new Database
                                                                {
                                                                    ConnectionString = CheckAndEditConnectionString
                                                                                        (database.DatabaseConnectionString, database.ServiceInstance.DisplayName),
                                                                    ID = database.Id.ToString()
                                                                };

                                                                database = (SPDatabase)GetPrivatePropertyValue(obj, "VersionsDatabase");
                                                                psInfo.ProjectServerArchivedDatabase = new Database
                                                                {
                                                                    ConnectionString = CheckAndEditConnectionString
                                                                                        (database.DatabaseConnectionString, database.ServiceInstance.DisplayName),
                                                                    ID = database.Id.ToString()
                                                                };
                                                                // The primary server is taken from the versions
                                                                // database just read, not from the published or
                                                                // draft database.
                                                                psInfo.primaryDbServer = database.Server.Name;

                                                                database = (SPDatabase)GetPrivatePropertyValue(obj, "ReportingDatabase");
                                                                psInfo.ProjectServerReportingDatabase = new Database
                                                                {
                                                                    ConnectionString = CheckAndEditConnectionString
                                                                                         (database.DatabaseConnectionString, database.ServiceInstance.DisplayName),
                                                                    ID = database.Id.ToString()
                                                                };
                                                                // saProjectSiteList is cleared for each Project
                                                                // Server application, so it holds only its own
                                                                // sites.
                                                                saProjectSiteList.Add(psInfo);
                                                            }
                                                            catch (Exception exp)
                                                            {
                                                                errExceptionMsg = exp.Message;
                                                                errExceptionMsg += exp.StackTrace;
                                                            }
                                                            iCount++;
                                                        }
                                                    }

                                                    // ToArray makes a copy, so clearing
                                                    // saProjectSiteList for the next Project Server
                                                    // application leaves this record intact; with no
                                                    // sites the field stays unset.
                                                    if (saProjectSiteList.Count > 0)
                                                    {
                                                        saInfo.ProjectServerApplication = saProjectSiteList.ToArray();
                                                    }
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
                                                // Every child whose string form contains "Database"
                                                // is recorded as one server display name plus one
                                                // component name.
                                                foreach (SPBackupRestoreObject psChild in child.Children)
                                                {
                                                    IBackupRestore rsePS = psChild.IBackupRestore;
                                                    if (((Object)rsePS).ToString().Contains("Database"))
                                                    {
                                                        // A child that GetSPDatabase cannot resolve throws
                                                        // here; the catch below then skips the array
                                                        // assignment, so the application is still added but
                                                        // without database names.
                                                        SPDatabase database = GetSPDatabase(psChild.Id);
                                                        _liSADBSRVs.Add(database.ServiceInstance.DisplayName);
                                                        _liSADBs.Add(psChild.Name);
                                                    }
                                                }
                                                if (_liSADBs.Count > 0)
                                                {
                                                    // Arrays are set only when at least one database was
                                                    // found, so applications without databases carry no
                                                    // database elements.
                                                    saInfo.SqlServerName = _liSADBSRVs.ToArray();
                                                    saInfo.DatabaseName = _liSADBs.ToArray();
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                        // Added whether or not the database or Project Server
                                        // steps succeeded; only an exception before this line,
                                        // inside the outer try, drops the application.
                                        saList.Add(saInfo);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }

                            if (((Object)bkRsChl2).ToString().Contains("SPBackupRestoreSharedServicesProxies"))
                            {
                                // Proxies are recorded by their full component path only; nothing
                                // about their databases is read.
                                foreach (SPBackupRestoreObject child in bkChl2.Children)
                                {
                                    try
                                    {
                                        ServiceApplicationProxy saProxyInfo = new ServiceApplicationProxy();

                                        //Getting all service proxies
                                        saProxyInfo.Name = child.FullPath;

                                        saProxyList.Add(saProxyInfo);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                    }


                    // Here the string form must equal "ApplicationRegistryService" exactly, while
                    // the surrounding branches test with Contains.
                    if (((Object)bkRsChl).ToString().Equals("ApplicationRegistryService"))
                    {
                        try
                        {
                            ServiceApplication saInfo = new ServiceApplication();
                            saInfo.Name = bkChl.FullPath;
                            foreach (SPBackupRestoreObject bkChl2 in bkChl.Children)
                            {
                                //appRegRsio
                                IBackupRestore appRegRsio = bkChl2.IBackupRestore;
                                if (((Object)appRegRsio).ToString().Contains("ApplicationRegistryServiceApplication"))
                                {
                                    foreach (SPBackupRestoreObject child in bkChl2.Children)
                                    {
                                        IBackupRestore backupRsio = child.IBackupRestore;
                                        // When several children match, each one replaces the
                                        // one-element arrays, so the last matching database is the
                                        // one recorded.
                                        if (((Object)backupRsio).ToString().Contains("ApplicationRegistryServiceDatabase"))
                                        {

                                            SPDatabase database = GetSPDatabase(child.Id);
                                            saInfo.SqlServerName = new String[1];
                                            saInfo.SqlServerName[0] = database.ServiceInstance.DisplayName;
                                            saInfo.DatabaseName = new String[1];
                                            saInfo.DatabaseName[0] = child.Name;

                                        }
                                    }
                                }
                            }
                            saList.Add(saInfo);
                        }
                        catch
                        {
                        }
                    }

                    // Same shape as the application registry branch, matching "StateService"
                    // exactly and recording its state database.
                    if (((Object)bkRsChl).ToString().Equals("StateService"))
                    {
                        try
                        {
                            ServiceApplication saInfo = new ServiceApplication();
                            saInfo.Name = bkChl.FullPath;
                            foreach (SPBackupRestoreObject bkChl2 in bkChl.Children)
                            {
                                //appRegRsio                                  
                                IBackupRestore bkRs2 = bkChl2.IBackupRestore;
                                if (((Object)bkRs2).ToString().Contains("StateServiceApplication"))
                                {
                                    foreach (SPBackupRestoreObject child in bkChl2.Children)
                                    {
                                        IBackupRestore backupRsio = child.IBackupRestore;
                                        if (((Object)backupRsio).ToString().Contains("StateDatabase"))
                                        {
                                            SPDatabase database = GetSPDatabase(child.Id);
                                            saInfo.SqlServerName = new String[1];
                                            saInfo.SqlServerName[0] = database.ServiceInstance.DisplayName;
                                            saInfo.DatabaseName = new String[1];
                                            saInfo.DatabaseName[0] = child.Name;

                                        }
                                    }
                                    saList.Add(saInfo);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    if (((Object)bkRsChl).ToString().Contains("SPUserCodeService"))
                    {
                        try
                        {
                            ServiceApplication saInfo = new ServiceApplication();
                            saInfo.Name = bkChl.FullPath;
                        }
                        catch
                        {
                        }
                    }

                    // The farm's search service is described by the first server whose search
                    // instance exists and is Online; break stops after it, and a server that
                    // throws is skipped in favour of the next.
                    if (((Object)bkRsChl).ToString().Contains("SPSearchService"))
                    {
                        foreach (SPServer SPSearchServer in SPFarm.Local.Servers)
                        {
                            try
                            {
                                //Check if this server is IS role?
                                SPSearchServiceInstance searchInstance = SPSearchServer.ServiceInstances.GetValue<SPSearchServiceInstance>();

                                if (searchInstance == null || searchInstance.Status != SPObjectStatus.Online)
                                    continue;
                                // A fresh one-element array is built for the chosen server, so at
                                // most one search entry is written.
                                xmlEnt.SPSearch = new SPSearch[1];
                                xmlEnt.SPSearch[0] = new SPSearch();
                                xmlEnt.SPSearch[0].SearchDatabase = new Database[1];
                                xmlEnt.SPSearch[0].SearchDatabase[0] = new Database();
                                // The search database connection string, database object and
                                // application name are not public on the instance and are read by
                                // name through reflection.
                                String dbConnStr = GetPrivatePropertyValue(searchInstance, "SearchDatabaseConnectionString").ToString();
                                SPDatabase database = (SPDatabase)GetPrivatePropertyValue(searchInstance, "SearchDatabase");
                                xmlEnt.SPSearch[0].SearchDatabase[0].ConnectionString = CheckAndEditConnectionString(dbConnStr, database.ServiceInstance.DisplayName);
                                String applicationName = GetPrivatePropertyValue(searchInstance, "ApplicationName").ToString();
                                xmlEnt.SPSearch[0].SearchDatabase[0].ID = applicationName;
                                // The index folder is the instance's index location plus the
                                // application name, e.g. D:\Index with App1 gives D:\Index\App1,
                                // and its UNC form uses the instance's server, giving
                                // \\SRV1\D$\Index\App1.
                                String indexLocation = System.IO.Path.Combine(searchInstance.IndexLocation, applicationName);
                                xmlEnt.SPSearch[0].IndexLocation = indexLocation;
                                xmlEnt.SPSearch[0].IndexUNCLocation = GetPathInUNC(indexLocation, searchInstance.Server.Name);
                                xmlEnt.SPSearch[0].ServerName = SPSearchServer.Name;
                                break;
                            }
                            catch
                            {
                            }
                        }
                    }

                }

                // Left null when empty, so XmlSerializer writes no element for them.
                if (saList.Count > 0)
                {
                    xmlEnt.ServiceApplication = saList.ToArray();
                }

                if (saProxyList.Count > 0)
                {
                    xmlEnt.ServiceApplicationProxy = saProxyList.ToArray();
                }

                // Web Application info
                int nWAIndex = 0;
                // Sized for every web application in _liWAs, Central Administration included,
                // which is written under the name "Central Administration".
                xmlEnt.WindowsSharePointServicesWebApplication = new WindowsSharePointServicesWebApplication[_liWAs.Count];
                foreach (SPWebApplication webApplication in _liWAs)
                {
                    // If a web application throws part-way, nWAIndex is not advanced, so the next
                    // web application overwrites that slot and the last slot stays null.
                    try
                    {
                        xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex] = new WindowsSharePointServicesWebApplication();

                        xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].Name =
                                                            webApplication.IsAdministrationWebApplication ? "Central Administration" : webApplication.Name;

                        xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].ID = webApplication.Id.ToString();
                        xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].VirtualServerURL = webApplication.GetResponseUri(SPUrlZone.Default).ToString();
                        xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].ApplicationPoolID = webApplication.ApplicationPool.Id.ToString();
                        xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].ApplicationPoolName = webApplication.ApplicationPool.Name;
                        if (hashTable2.ContainsKey(
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].VirtualServerURL))
                        {
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].SSPName = new String[1];
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].SSPName[0] =
                                (String)hashTable2[xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].VirtualServerURL];
                        }

                        // Get WA Prefix
                        int iPrefix = webApplication.Prefixes.Count;
                        xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].PrefixList = new PrefixType[iPrefix];
                        for (int nIndex = 0; nIndex < iPrefix; nIndex++)
                        {
                            SPPrefix prefix = webApplication.Prefixes[nIndex];
                            int iType = (int)prefix.PrefixType;
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].PrefixList[nIndex] = new PrefixType();
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].PrefixList[nIndex].PrefixName = prefix.Name;
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].PrefixList[nIndex].type = iType;
                        }

                        int nCDIndex = 0;
                        //Fetch content database names
                        xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].WSSWebApplicationContentDatabase
                            = new WebApplicationContentDatabase[webApplication.ContentDatabases.Count];
                        // Content database connection strings are normalized against
                        // database.Server, whereas the other databases in this method use their
                        // service instance display name.
                        foreach (SPContentDatabase database in webApplication.ContentDatabases)
                        {
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].WSSWebApplicationContentDatabase[nCDIndex] = new WebApplicationContentDatabase();
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].WSSWebApplicationContentDatabase[nCDIndex].ConnectionString
                                 = CheckAndEditConnectionString(database.DatabaseConnectionString, database.Server);

                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].WSSWebApplicationContentDatabase[nCDIndex].ID = database.Id.ToString();
                            // Backslashes become forward slashes, e.g. SQL01\INST is written as
                            // SQL01/INST.
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].WSSWebApplicationContentDatabase[nCDIndex].ServerName
                                = database.Server.Replace("\\", "/");
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].WSSWebApplicationContentDatabase[nCDIndex].DisplayName
                                = database.DisplayName;
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].WSSWebApplicationContentDatabase[nCDIndex].WarningCount
                                = database.WarningSiteCount;
                            xmlEnt.WindowsSharePointServicesWebApplication[nWAIndex].WSSWebApplicationContentDatabase[nCDIndex].MaximumCount
                                = database.MaximumSiteCount;
                            nCDIndex++;
                            // Recording the ID keeps this database out of the unattached-database
                            // pass at the end.
                            _liCDIDs.Add(database.Id.ToString());
                        }
                        nWAIndex++;

                    }
                    catch
                    {
                    }


                }
                int nSCIndex = 0;
                // The helper decides per instance name whether site collections are listed at all;
                // when it says skip, SiteCollection stays null and is omitted from the XML.
                SharepointHelper.Utility dephelper = new SharepointHelper.Utility();

                if (!dephelper.ShouldSkipSiteDiscovery(m_focus))
                {
                    // Sized for all web applications while Central Administration is skipped
                    // without using a slot, so when it is present at least one trailing slot stays
                    // null.
                    xmlEnt.SiteCollection = new SharepointXmlEntities.SiteCollection[_liWAs.Count];
                    // Sites info
                    foreach (SPWebApplication webApplication in _liWAs)
                    {
                        try
                        {
                            if (webApplication.IsAdministrationWebApplication)
                            {
                                continue;
                            }
                            SPSiteCollection SiteCollection = webApplication.Sites;
                            int iSite = 0;
                            xmlEnt.SiteCollection[nSCIndex] = new SharepointXmlEntities.SiteCollection();
                            // Sized to the site count; filtered or failing sites are not written,
                            // leaving trailing null entries.
                            xmlEnt.SiteCollection[nSCIndex].Site = new Site[webApplication.Sites.Count];

                            foreach (SPSite site in SiteCollection)
                            {
                                try
                                {
                                    try
                                    {
                                        // Sites whose root web uses either of these two template
                                        // IDs are skipped unless their root web sits at the server
                                        // root "/"; if reading RootWeb throws, the site is kept.
                                        if (
                                            ((site.RootWeb.WebTemplateId == 6221) || (site.RootWeb.WebTemplateId == 40))
                                                &&
                                            site.RootWeb.ServerRelativeUrl != "/"
                                            )
                                            continue;
                                    }
                                    catch { }

                                    xmlEnt.SiteCollection[nSCIndex].Site[iSite] = new SharepointXmlEntities.Site();
                                    xmlEnt.SiteCollection[nSCIndex].VirtualServerURL = webApplication.GetResponseUri(SPUrlZone.Default).ToString();
                                    xmlEnt.SiteCollection[nSCIndex].Site[iSite].URL = site.Url;
                                    xmlEnt.SiteCollection[nSCIndex].Site[iSite].ID = site.ID.ToString();
                                    xmlEnt.SiteCollection[nSCIndex].Site[iSite].VirtualServerURL = webApplication.GetResponseUri(SPUrlZone.Default).ToString();
                                    xmlEnt.SiteCollection[nSCIndex].Site[iSite].WebApplicationName = webApplication.Name;
                                    xmlEnt.SiteCollection[nSCIndex].Site[iSite].WebApplicationID = webApplication.Id.ToString();
                                    iSite++;
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    // The enumerated SPSite is disposed here on every path,
                                    // including the continue for filtered sites, because continue
                                    // leaves the try through this finally.
                                    site.Dispose();
                                }
                            }

                            nSCIndex++;
                        }
                        catch
                        {
                        }

                    }
                }

                // When site export is enabled for this instance, every web, not only each site
                // collection's root, is listed per web application.
                if (SiteExportEnabled())
                {
                    nSCIndex = 0;
                    xmlEnt.SiteExport = new SharepointXmlEntities.SiteExport[_liWAs.Count];
                    // Sites info
                    foreach (SPWebApplication webApplication in _liWAs)
                    {
                        try
                        {
                            if (webApplication.IsAdministrationWebApplication)
                            {
                                continue;
                            }
                            SPSiteCollection SiteCollection = webApplication.Sites;
                            int nSites = 0;
                            xmlEnt.SiteExport[nSCIndex] = new SharepointXmlEntities.SiteExport();
                            List<Site> siteList = new List<Site>();
                            // The same template filter as the site collection listing decides
                            // which site collections are expanded into their webs.
                            foreach (SPSite site in SiteCollection)
                            {
                                try
                                {
                                    if (
                                        ((site.RootWeb.WebTemplateId == 6221) || (site.RootWeb.WebTemplateId == 40))
                                            &&
                                        site.RootWeb.ServerRelativeUrl != "/"
                                        )
                                        continue;
                                }
                                catch { }

                                // The using block disposes the enumerated SPSite once its webs
                                // have been listed.
                                using (site)
                                {
                                    void elevatedMethodDelegate()
                                    {
                                        // A new SPSite is opened inside the elevated delegate
                                        // because SharePoint objects created there run under the
                                        // elevated identity, whereas the enumerated site keeps the
                                        // caller's rights.
                                        using (SPSite elevatedSite = new SPSite(site.Url))
                                        {
                                            foreach (SPWeb web in elevatedSite.AllWebs)
                                            {
                                                Site volatileSite = new Site();
                                                volatileSite.VirtualServerURL = webApplication.GetResponseUri(SPUrlZone.Default).ToString();
                                                volatileSite.URL = web.Url;
                                                volatileSite.ID = web.ID.ToString();
                                                volatileSite.VirtualServerURL = webApplication.GetResponseUri(SPUrlZone.Default).ToString();
                                                volatileSite.WebApplicationName = webApplication.Name;
                                                volatileSite.WebApplicationID = webApplication.Id.ToString();
                                                siteList.Add(volatileSite);
                                                nSites++;
                                                // Each SPWeb from AllWebs is disposed as soon as its
                                                // details are copied.
                                                web.Dispose();
                                            }
                                        }
                                    }
                                    SPSecurity.CodeToRunElevated elevatedMethod = new SPSecurity.CodeToRunElevated(elevatedMethodDelegate);
                                    SPSecurity.RunWithElevatedPrivileges(elevatedMethod);
                                }
                            }

                            // One SiteExport entry per non-administration web application, holding
                            // every web found under its site collections.
                            xmlEnt.SiteExport[nSCIndex].Site = siteList.ToArray();
                            nSCIndex++;
                        }
                        catch
                        {
                        }

                    }
                }


                // Check for Unattached Content database.
                foreach (SPDatabase database in _liSPD)
                {
                    try
                    {
                        // Databases already written as content databases are skipped; the rest are
                        // checked by their CLR type name for the single sign-on and configuration
                        // databases.
                        if (false == _liCDIDs.Contains(database.Id.ToString()))
                        {
                            String dbType = ((Object)database).GetType().ToString();

                            if (dbType.Contains("SsoDatabase"))
                            {
                                // Each match replaces the one-element array, so if several
                                // databases match, the last one is the one written.
                                xmlEnt.SingleSignOnDatabase = new Database[1];
                                xmlEnt.SingleSignOnDatabase[0] = new Database();
                                xmlEnt.SingleSignOnDatabase[0].ConnectionString = CheckAndEditConnectionString(database.DatabaseConnectionString, database.ServiceInstance.DisplayName);
                                xmlEnt.SingleSignOnDatabase[0].ID = database.Id.ToString();
                            }

                            if (dbType.Contains("SPConfigurationDatabase"))
                            {
                                xmlEnt.ConfigurationDatabase = new Database[1];
                                xmlEnt.ConfigurationDatabase[0] = new Database();
                                xmlEnt.ConfigurationDatabase[0].ConnectionString = CheckAndEditConnectionString(database.DatabaseConnectionString, database.ServiceInstance.DisplayName);
                                xmlEnt.ConfigurationDatabase[0].ID = database.Id.ToString();
                            }
                        }
                    }
                    catch
                    {
                    }

                }

                // Serialize the entities to the stream.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SharePointEntities));
                // The whole document is written in this one call, so an exception before it leaves
                // the file empty.
                xmlSerializer.Serialize(fs, xmlEnt);
            }
            catch (Exception exp)
            {
                // The full exception text, stack trace included, goes back to the caller.
                errExceptionMsg = exp.ToString();
                return -1;
            }
            finally
            {
                if (fs != null) fs.Close();
            }

            return 0;
        }

        /// <summary>
        /// Writes the farm topology as an INI-style text file: one section per shared service
        /// provider, an SPSearch section, one per web application and one per site collection,
        /// optional single sign-on sections, then a closing [Topology] section with the counts.
        /// Returns 0, or -1 with errExceptionMsg set; unlike the XML variant, most steps have no
        /// local catch, so one failing lookup aborts the whole file.
        /// </summary>
        [ComVisible(true)]
        public int GetTopology(string iniFile, string agentDir, ref string errExceptionMsg)
        {
            StreamWriter w = null;
            try
            {
                bool bIsOffice = false;
                string strCurrentDir = null, strExecutingDir = null;
                if ( loadOfficeServerSearchDll())
                {
                    bIsOffice = true;
                    strCurrentDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    strExecutingDir = strCurrentDir.Substring(0, strCurrentDir.LastIndexOf('\\')+1);
                }

                // open ini file overwrite all existing info
                if (File.Exists(iniFile))
                {
                    File.Delete(iniFile);
                }

                // Appending to a file just deleted starts it fresh; Encoding.UTF8 makes the writer
                // emit a byte-order mark first, and the empty line that follows leaves the first
                // section header on the second line.
                w = new StreamWriter(iniFile, true, System.Text.Encoding.UTF8);
                w.WriteLine("");

                SPBackupSettings settings = SPBackupRestoreSettings.GetBackupSettings(agentDir, "full");
                
                settings.IsVerbose = true;
                // create a new backuprestore instance
                Guid backupId = SPBackupRestoreConsole.CreateBackupRestore(settings);
                // get list of all backup items
                SPBackupRestoreObjectCollection collection = SPBackupRestoreConsole.FindItems(backupId, null);

                if (collection.Count == 0)
                {
                    errExceptionMsg = "No backup items found";
                    // The finally block closes the writer on this return.
                    return -1;
                }

                if (bIsOffice)
                {
                    Object[] indexParams = new Object[2];
                    indexParams[0] = _liIndexInfo;
                    indexParams[1] = errExceptionMsg;
                    if (Process(strExecutingDir, "GetIndexLocations", indexParams, ref errExceptionMsg) == 0)
                    {
                        _liIndexInfo = (Dictionary<string, SearchApplicationInformation>)indexParams[0];
                    }
                    else
                    {
                        errExceptionMsg += "Failed to Fetch Index Locations using Office Server Search";
                        errExceptionMsg += Convert.ToString(indexParams[1]);
                    }
                }
                // Needed before the loop, since GetSPDatabase and GetSPWebApplication(Guid) search
                // the lists it fills.
                GetDatabases();


                int nSSP = 0;
                SPBackupRestoreObject bRoot = collection[0];
                foreach (SPBackupRestoreObject bChl in bRoot.Children)
                {
                    IBackupRestore rse = bChl.IBackupRestore;
                    // Each shared resource provider child becomes a numbered section, starting at
                    // [SharedServiceProvider_1].
                    if (((Object)rse).ToString().Contains("SharedResourceProvider"))
                    {
                        // This is SSP
                        nSSP++;

                        w.WriteLine("[SharedServiceProvider_" + nSSP.ToString() + "]");
                        w.WriteLine("SSP_Name={0}", bChl.Name);
                        w.WriteLine("SSP_ID={0}", bChl.Id.ToString());

                        // There could be at this level: SharedDatabase or SPWebApplication
                        foreach (SPBackupRestoreObject bChl2 in bChl.Children)
                        {
                            IBackupRestore rse2 = bChl2.IBackupRestore;
                            // A provider's children are handled as its shared database, its web
                            // application or its search application; other kinds are passed over.
                            if (((Object)rse2).ToString().Contains("SharedDatabase"))
                            {
                                // this is: SSP Database
                                SPDatabase database = GetSPDatabase(bChl2.Id);
                                // An unresolved database is null here and throws, ending the whole
                                // method with -1.
                                w.WriteLine("SharedServiceProviderDatabase_ConnectionString={0}",
                                    CheckAndEditConnectionString(database.DatabaseConnectionString, database.ServiceInstance.DisplayName));
                                w.WriteLine("SharedServiceProviderDatabase_ID={0}", bChl2.Id.ToString());
                                _liCDIDs.Add(database.Id.ToString());
                            }
                            else if (((Object)rse2).ToString().Contains("SPWebApplication"))
                            {
                                // This must be SPWebApplication
                                SPWebApplication webApplication = GetSPWebApplication(bChl2.Id);
                                // GetSPWebApplication(Guid) returns null for an unknown ID, and
                                // reading Name then throws, aborting the file.
                                w.WriteLine("SSPWebApplication_Name={0}", webApplication.Name);
                                w.WriteLine("SSPWebApplication_ID={0}", webApplication.Id.ToString());
                                w.WriteLine("virtualserver_url={0}", webApplication.GetResponseUri(SPUrlZone.Default));

                                // Get WA Prefix
                                int iPrefix = webApplication.Prefixes.Count;
                                w.WriteLine("numprefixes=" + iPrefix.ToString());
                                // Prefix keys are 1-based, e.g. prefixes "/" and "sites" give
                                // numprefixes=2, prefix_1_name=/ and prefix_2_name=sites;
                                // AddWssWebAppContentDbToConfigDb reads keys of the same names.
                                for (int ixx = 1; ixx <= iPrefix; ixx++)
                                {
                                    SPPrefix prefix = webApplication.Prefixes[ixx - 1];
                                    int iType = (int)prefix.PrefixType;
                                    w.WriteLine("prefix_" + ixx.ToString() + "_name=" + prefix.Name);
                                    w.WriteLine("prefix_" + ixx.ToString() + "_type=" + iType.ToString());
                                }

                                int nCount = 0;
                                //Fetch content database names
                                foreach (SPBackupRestoreObject dbChild in bChl2.Children)
                                {
                                    nCount++;
                                    // Each child is cast to SPContentDatabase, so a child that is
                                    // another kind of database throws InvalidCastException and the
                                    // method returns -1.
                                    SPContentDatabase database = (SPContentDatabase)GetSPDatabase(dbChild.Id);
                                    w.WriteLine("SSPWebApplication_ContentDatabase_{0}_ConnectionString={1}",
                                        nCount, CheckAndEditConnectionString(database.DatabaseConnectionString, database.Server));
                                    w.WriteLine("SSPWebApplication_ContentDatabase_{0}_ID={1}", nCount, database.Id.ToString());
                                    w.WriteLine("SSPWebApplication_ContentDatabase_{0}_ServerName={1}", nCount, database.Server.Replace("\\", "/"));
                                    w.WriteLine("SSPWebApplication_ContentDatabase_{0}_DisplayName={1}", nCount, database.DisplayName);
                                    w.WriteLine("SSPWebApplication_ContentDatabase_{0}_warningcount={1}", nCount, database.WarningSiteCount);
                                    w.WriteLine("SSPWebApplication_ContentDatabase_{0}_maximumcount={1}", nCount, database.MaximumSiteCount);
                                    _liCDIDs.Add(database.Id.ToString());
                                }

                                // The count is written after the numbered entries it counts.
                                w.WriteLine("SSPWebApplication_NumContentDatabases={0}", nCount);

                            }
                            else if (((Object)rse2).ToString().Contains("SearchSharedApplication"))
                            {
                                w.WriteLine("SearchSharedApplication_Name={0}", bChl2.Name);
                                w.WriteLine("SearchSharedApplication_ID={0}", bChl2.Id.ToString());

                                int nSearch = 0;
                                // Search databases are numbered from 1 within this search
                                // application.
                                foreach (SPBackupRestoreObject searchChl3 in bChl2.Children)
                                {
                                    nSearch++;
                                    SPDatabase database = GetSPDatabase(searchChl3.Id);
                                    w.WriteLine("SearchSharedDatabase_{0}_ConnectionString={1}", nSearch,
                                        CheckAndEditConnectionString(database.DatabaseConnectionString, database.ServiceInstance.DisplayName));
                                    w.WriteLine("SearchSharedDatabase_{0}_ID={1}", nSearch, searchChl3.Id.ToString());

                                }

                                w.WriteLine("SearchSharedApplication_NumSearchSharedDatabases={0}", nSearch);

                                if (bIsOffice)
                                {
                                    // The helper receives the provider name in element 0 and
                                    // returns the context name in element 1, which then serves as
                                    // the key into _liIndexInfo.
                                    String searchContextName = null;
                                    object[] searchParams = new Object[3];
                                    searchParams[0] = bChl.Name;
                                    searchParams[1] = searchContextName;
                                    searchParams[2] = errExceptionMsg;
                                    if (Process(strExecutingDir, "GetSearchContextName", searchParams, ref errExceptionMsg) == 0)
                                    {
                                        searchContextName = Convert.ToString(searchParams[1]);
                                        try
                                        {
                                            // A context name with no entry in _liIndexInfo throws
                                            // KeyNotFoundException, caught below, so the
                                            // SearchApplication_ keys are simply left out.
                                            SearchApplicationInformation searchInfo = _liIndexInfo[searchContextName];
                                            w.WriteLine("SearchApplication_ID={0}", searchInfo.SearchAppGuid);
                                            w.WriteLine("SearchApplication_Location={0}", searchInfo.IndexLocation);
                                            w.WriteLine("SearchApplication_Server={0}", searchInfo.ServerName);
                                            w.WriteLine("SearchApplication_UNC_Location={0}", GetPathInUNC(searchInfo.IndexLocation, searchInfo.ServerName));
                                        }
                                        catch(Exception)
                                        {

                                        }
                                    }
                                    else
                                    {
                                        // A failed helper call does not stop the file; the message
                                        // and the helper's text from element 2 are appended to
                                        // errExceptionMsg.
                                        errExceptionMsg += "Failed to Fetch Search Context Name using Office Search Server";
                                        errExceptionMsg += Convert.ToString(searchParams[2]);
                                    }
                                }
                            }

                        }
                    }


                    // Only a server whose search instance is Online and whose Role reads
                    // "IndexQuery" is written, and only the first such server.
                    if (((Object)rse).ToString().Contains("SPSearchService"))
                    {
                        // This must be SPSearchService 
                        foreach (SPServer SPSearchServer in SPFarm.Local.Servers)
                        {
                            //Check if this server is IS role?
                            SPSearchServiceInstance searchInstance = SPSearchServer.ServiceInstances.GetValue<SPSearchServiceInstance>();

                            if (searchInstance == null || searchInstance.Status != SPObjectStatus.Online)
                                continue;
                            // Role is not public on the instance, so it is read by name through
                            // reflection and compared as text.
                            String role = GetPrivatePropertyValue(searchInstance, "Role").ToString();
                            if (role.ToString().CompareTo("IndexQuery") == 0)
                            {
                                w.WriteLine("[SPSearch]");
                                String dbConnStr = GetPrivatePropertyValue(searchInstance, "SearchDatabaseConnectionString").ToString();
                                SPDatabase database = (SPDatabase)GetPrivatePropertyValue(searchInstance, "SearchDatabase");
                                w.WriteLine("WSS_SearchDatabase_ConnectionString={0}", CheckAndEditConnectionString(dbConnStr, database.ServiceInstance.DisplayName));
                                String applicationName = GetPrivatePropertyValue(searchInstance, "ApplicationName").ToString();
                                w.WriteLine("WSS_SearchDatabase_ID={0}", applicationName);
                                String indexLocation = System.IO.Path.Combine(searchInstance.IndexLocation, applicationName);
                                w.WriteLine("WSS_IndexLocation={0}", indexLocation); 

                                w.WriteLine("WSS_Index_UNC_Location={0}", GetPathInUNC(indexLocation, searchInstance.Server.Name));
                                
                                w.WriteLine("WSS_Server_Name={0}", SPSearchServer.Name);
                                break;
                            }
                        }
                    }
                }

                // Web Application info
                int nWAIndex = 0;
                // Central Administration is skipped here, and nWAIndex counts only the
                // applications written, which is the number reported in [Topology].
                foreach (SPWebApplication webApplication in _liWAs)
                {
                    if (!webApplication.IsAdministrationWebApplication)
                    {
                        nWAIndex++;

                        w.WriteLine("[WindowsSharePointServicesWebApplication_{0}]", nWAIndex);
                        w.WriteLine("WebApplication_Name={0}", webApplication.Name);
                        w.WriteLine("WebApplication_ID={0}", webApplication.Id.ToString());
                        w.WriteLine("virtualserver_url={0}", webApplication.GetResponseUri(SPUrlZone.Default));

                        w.WriteLine("ApplicationPool_ID={0}", webApplication.ApplicationPool.Id.ToString());
                        w.WriteLine("ApplicationPool_Name={0}", webApplication.ApplicationPool.Name);

                        // Get WA Prefix
                        int iPrefix = webApplication.Prefixes.Count;
                        w.WriteLine("numprefixes=" + iPrefix.ToString());
                        for (int ix = 1; ix <= iPrefix; ix++)
                        {
                            SPPrefix prefix = webApplication.Prefixes[ix - 1];
                            int iType = (int)prefix.PrefixType;
                            w.WriteLine("prefix_" + ix.ToString() + "_name=" + prefix.Name);
                            w.WriteLine("prefix_" + ix.ToString() + "_type=" + iType.ToString());
                        }

                        int nCount = 0;
                        //Fetch content database names
                        foreach (SPContentDatabase database in webApplication.ContentDatabases)
                        {
                            nCount++;
                            w.WriteLine("WSSWebApplication_ContentDatabase_{0}_ConnectionString={1}",
                                 nCount, CheckAndEditConnectionString(database.DatabaseConnectionString, database.Server));
                            w.WriteLine("WSSWebApplication_ContentDatabase_{0}_ID={1}", nCount, database.Id.ToString());
                            w.WriteLine("WSSWebApplication_ContentDatabase_{0}_ServerName={1}", nCount, database.Server.Replace("\\", "/"));
                            w.WriteLine("WSSWebApplication_ContentDatabase_{0}_DisplayName={1}", nCount, database.DisplayName);
                            w.WriteLine("WSSWebApplication_ContentDatabase_{0}_warningcount={1}", nCount, database.WarningSiteCount);
                            w.WriteLine("WSSWebApplication_ContentDatabase_{0}_maximumcount={1}", nCount, database.MaximumSiteCount);
                            _liCDIDs.Add(database.Id.ToString());
                        }

                        w.WriteLine("WebApplication_NumContentDatabases={0}", nCount);

                    }
                }

                // Sites info
                int nSCIndex = 0;
                // Every site collection of every non-administration web application is written,
                // without the template filter the XML variant applies; each SPSite is disposed
                // after its lines.
                foreach (SPWebApplication webApplication in _liWAs)
                {
                    if (!webApplication.IsAdministrationWebApplication)
                    {
                        SPSiteCollection SiteCollection = webApplication.Sites;
                        foreach (SPSite site in SiteCollection)
                        {
                            nSCIndex++;
                            w.WriteLine("[SiteCollection_{0}]", nSCIndex);
                            w.WriteLine("url={0}", site.Url);
                            w.WriteLine("id={0}", site.ID.ToString());
                            w.WriteLine("virtualserver_url={0}", webApplication.GetResponseUri(SPUrlZone.Default));
                            w.WriteLine("WebApplication_Name={0}", webApplication.Name);
                            w.WriteLine("WebApplication_ID={0}", webApplication.Id.ToString());
                            site.Dispose();

                        }
                    }
                }


                // Check for Unattached Content database.
                foreach (SPDatabase database in _liSPD)
                {
                    // Databases not yet written, other than the configuration database, are
                    // checked for single sign-on by TypeName; each match writes a section with the
                    // same [SingleSignOn Database] header.
                    if (false == _liCDIDs.Contains(database.Id.ToString()))
                    {
                        if ((false == database.TypeName.Contains("SPConfigurationDatabase")) && (false == database.TypeName.Contains("Configuration Database")))
                        {
                            //SsoDatabase
                            if (database.TypeName.Contains("Single Sign-on Database"))
                            {
                                w.WriteLine("[SingleSignOn Database]");
                                w.WriteLine("SingleSignOnDatabase_ConnectionString={0}",
                                    CheckAndEditConnectionString(database.DatabaseConnectionString,database.ServiceInstance.DisplayName));
                                w.WriteLine("SingleSignOnDatabase_ID={0}", database.Id.ToString());
                            }

                        }
                    }
                }

                // The open writer itself is passed to the helper, which writes its global search
                // settings into the same file; the writer handed back through element 0 is used
                // from then on.
                if (bIsOffice)
                {
                    object[] searchSettingsParams = new Object[2];
                    searchSettingsParams[0] = w;
                    searchSettingsParams[1] = errExceptionMsg;
                    if (Process(strExecutingDir, "GetGlobalSearchSettings", searchSettingsParams, ref errExceptionMsg) == 0)
                    {
                        w = (StreamWriter)searchSettingsParams[0];

                    }
                    else
                    {
                        errExceptionMsg += "Failed to Fetch Global Search Settings";
                        errExceptionMsg += Convert.ToString(searchSettingsParams[1]);
                    }
                }

                // construct farm level info
                w.WriteLine("[Topology]");
                w.WriteLine("FarmName={0}", SPFarm.Local.Name);
                w.WriteLine("NumShareSericeProviders={0}", nSSP);
                w.WriteLine("NumWindowsSharePointServicesWebApplications={0}", nWAIndex);
                w.WriteLine("NumSiteCollection={0}", nSCIndex);
                // Flush and Close end the file on success; the finally block's Close on an already
                // closed writer has no further effect.
                w.Flush();
                w.Close();
            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.ToString();
                return -1;
            }
            finally
            {
                if (w != null) w.Close();
            }


            return 0;
        }

        /// <summary>
        /// Backs up one site collection to backupFile with overwrite enabled, from a database
        /// snapshot when the content database supports snapshots and remote blob storage is off,
        /// otherwise from the live database. Returns 0, or -1 with the exception text; size
        /// receives the site's storage usage when that can be read.
        /// </summary>
        public int BackupSite(string WebApplicationName, string siteUrl, string backupFile, ref long size, ref string errExceptionMsg)
        {
            try
            {
                // Backup site collection
                using (SPSite site = new SPSite(siteUrl))
                {
                    bool isRBSEnabled = false;
                    if (site.ContentDatabase.RemoteBlobStorageSettings != null)
                    {
                        if (site.ContentDatabase.RemoteBlobStorageSettings.Enabled)
                            isRBSEnabled = true;
                    }

                    // Snapshots are used only when supported and RBS is not enabled; with RBS on,
                    // the live database path below is taken.
                    if (site.ContentDatabase.Snapshots.IsSnapshotSupported && !isRBSEnabled)
                    {
                        ManagedLogging.EvEventLogger.Instance.Debug(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), string.Format("#Using Content DB Snapshot.#"));
                        // Creating a database snapshot.
                        SPDatabaseSnapshot snapshot = site.ContentDatabase.Snapshots.CreateSnapshot();
                        try
                        {
                            SPContentDatabase ContentDb = SPContentDatabase.CreateUnattachedContentDatabase(snapshot.ConnectionString);
                            // The site is found in the snapshot by its server-relative URL and
                            // backed up under its own URL with overwrite true.
                            SPSite site_to_backup = ContentDb.Sites[site.ServerRelativeUrl];
                            ContentDb.Sites.Backup(site_to_backup.Url, backupFile, true);
                        }
                        finally
                        {
                            // The snapshot is deleted even when the backup throws.
                            snapshot.Delete();
                        }
                    }
                    else
                    {
                        if (isRBSEnabled)
                            ManagedLogging.EvEventLogger.Instance.Debug(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), string.Format("#Using Live Content DB, RBS is enabled.#"));
                        else
                            ManagedLogging.EvEventLogger.Instance.Debug(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), string.Format("#Using Live Content DB.#"));
                        site.ContentDatabase.Sites.Backup(siteUrl, backupFile, true);
                    }
                    try
                    {
                         // Best effort: if storage usage cannot be read, size keeps whatever value
                         // the caller passed in.
                         size = site.Usage.Storage;
                    }
                    catch { }
                    
                }

            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Restores a site backup file to siteUrl within the named web application. Only "1" in
        /// szOverwriteDestSite permits overwriting an existing site; any other text, null included,
        /// restores without overwrite.
        /// </summary>
        public int RestoreSite(string siteUrl, string WebApplicationName, string restoreFromFile, string szOverwriteDestSite, ref string errExceptionMsg)
        {
            try
            {
                // The variable holds a web application, found by name or Default-zone URL through
                // the farm rather than _liWAs, so no GetDatabases call is needed first.
                SPWebApplication site = GetSPWebApplication(WebApplicationName);
                if (site == null)
                {
                    errExceptionMsg = String.Format("Cannot find WebApplication '{0}' in the local farm.", WebApplicationName);
                    return -1;
                }

                if (szOverwriteDestSite == "1")
                {
                    site.Sites.Restore(siteUrl, restoreFromFile, true);
                }
                else
                {
                    site.Sites.Restore(siteUrl, restoreFromFile, false);
                }
            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Opens the farm whose configuration database the connection string names and joins this
        /// server to it; any failure returns -1 with the exception text.
        /// </summary>
        public int RestoreConfigurationDb(string DbConnectionString, ref string errExceptionMsg)
        {
            try
            {
                SPFarm Farm = SPFarm.Open(DbConnectionString);

                // Join current server to the farm
                Farm.Join();
            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.ToString();
                return -1;
            }

            return 0;
        }



        /// <summary>
        /// Reads application pool ID, warning and maximum site counts and URL prefixes from the
        /// "WSS WebApplication Content Database" section of an INI file, then, through the
        /// SPGlobalAdmin virtual server API, extends the virtual server if needed, adds missing
        /// prefixes and attaches dbName on dbServer as a content database. INI problems return 1,
        /// SharePoint failures -1, success 0.
        /// </summary>
        public int AddWssWebAppContentDbToConfigDb(string spIniFile, string virtualServer, string dbServer, string dbName, string extendVirtualServer, ref string errExceptionMsg)
        {
            int n = -1;
            int nWSize = -1;
            int max = -1;
            String SECTION = " ";
            StringBuilder result = new StringBuilder(256);
            StringBuilder resultID = new StringBuilder(256);
            SECTION = "WSS WebApplication Content Database";
            // The value counts as missing when the default text comes back or nothing was copied,
            // so an empty value is rejected too; the buffer holds at most 255 characters.
            n = GetPrivateProfileString(SECTION, "ApplicationPool ID", "NOT_AVAILABLE", resultID, 256, spIniFile);
            if (resultID.ToString() == "NOT_AVAILABLE" || n <= 0)
            {
                errExceptionMsg = "Error reading INI entry 'ApplicationPoolId' from file " + spIniFile;
                return 1;
            }

            // -1 is the missing-entry sentinel passed as the P/Invoke default.
            nWSize = GetPrivateProfileInt(SECTION, "Warning Site Count", -1, spIniFile);
            if (nWSize == -1)
            {
                errExceptionMsg = "Error reading INI entry 'Warning Site Count' from file " + spIniFile;
                return 1;
            }
            max = GetPrivateProfileInt(SECTION, "Maximum Site Count", -1, spIniFile);
            if (max == -1)
            {
                errExceptionMsg = "Error reading INI entry 'maxSiteCount' from file " + spIniFile;
                return 1;
            }

            try
            {
                SPGlobalAdmin m_admin = new SPGlobalAdmin();
                SPVirtualServer vss = m_admin.OpenVirtualServer(new Uri(virtualServer));
                if (vss == null)
                {
                    errExceptionMsg = "Error opening Virtual Server " + virtualServer;
                    return (-1);
                }

                // A virtual server in NeedExtend state is extended only when extendVirtualServer
                // is "1", using the INI application pool ID; otherwise the method stops with -1.
                if (vss.State == SPVirtualServerState.NeedExtend)
                {
                    if (extendVirtualServer == "1")
                    {
                        vss = m_admin.ExtendVirtualServer(new Uri(virtualServer), false, resultID.ToString(),
                            false, null, null);
                        if (vss == null)
                        {
                            errExceptionMsg = "Error extending Virtual Server " + virtualServer;
                            return (-1);
                        }

                    }
                    else
                    {
                        errExceptionMsg = "Error: Virtual Server " + virtualServer + " needs to be extended";
                        return (-1);
                    }


                }

                int numprefixes = 0;
                // Read after any extension, so an INI error here returns 1 with the virtual server
                // already extended.
                numprefixes = GetPrivateProfileInt(SECTION, "numprefixes", -1, spIniFile);
                if (numprefixes == -1)
                {
                    errExceptionMsg = "Error reading INI entry 'numprefixes' from file " + spIniFile;
                    return 1;
                }

                // Prefix keys are 1-based: numprefixes=2 means prefix_1_* and prefix_2_*. A
                // missing name is skipped silently, but a name without a type stops the method
                // with 1 and leaves earlier prefixes added.
                for (int nIndex = 1; nIndex <= numprefixes; nIndex++)
                {
                    n = GetPrivateProfileString(SECTION, String.Format("prefix_{0}_name", nIndex), "NOT_AVAILABLE", result,
                                                                                                                        256, spIniFile);
                    if ((result.ToString() != "NOT_AVAILABLE") && n > 0)
                    {
                        int prefixType = GetPrivateProfileInt(SECTION, String.Format("prefix_{0}_type", nIndex), -1, spIniFile);
                        if (prefixType == -1)
                        {
                            errExceptionMsg = "Error reading INI entry for " + String.Format("'prefix_{0}_type'", nIndex) +
                                          "from file " + spIniFile;
                            return 1;
                        }

                        // Prefixes already on the virtual server are left as they are, so
                        // rerunning does not duplicate them.
                        if (!vss.Config.Prefixes.Contains(result.ToString()))
                        {
                            vss.Config.Prefixes.Add(result.ToString(), (SPPrefixType)prefixType);
                        }
                    }
                }


                // The two string arguments are passed empty and the warning and maximum site
                // counts come from the INI; a null result is reported as -1.
                SPContentDatabase praxastore = vss.ContentDatabases.Add(dbServer, dbName,
                                                            "", "", nWSize, max, 0);
                if (null == praxastore)
                {
                    errExceptionMsg = "Error creating Content Database " + dbName;
                    return -1;
                }
            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Pauses crawls for the named shared service provider through the helper's PauseSSPCrawls.
        /// Returns -1 when the Office Server Search assembly cannot be loaded or the helper call
        /// fails; otherwise the helper's own integer result.
        /// </summary>
        public int PauseSSPCrawls(String sspName, ref string errExceptionMsg)
        {
            int dwAssociateOpState = -1;
            try
            {
                bool bIsOffice = false;
                string strCurrentDir = null, strExecutingDir = null;
                if (loadOfficeServerSearchDll())
                {
                    bIsOffice = true;
                    strCurrentDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    strExecutingDir = strCurrentDir.Substring(0, strCurrentDir.LastIndexOf('\\') + 1);
                }

                if (bIsOffice)
                {
                    Object[] pauseParams = new Object[2];
                    pauseParams[0] = sspName;
                    pauseParams[1] = errExceptionMsg;

                    // Process already converts the helper's return to int, or gives -1 on failure;
                    // the Convert here only unboxes that value.
                    Object result = Process(strExecutingDir, "PauseSSPCrawls", pauseParams, ref errExceptionMsg);
                    dwAssociateOpState = Convert.ToInt32(result);
                }
            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.ToString();
                return dwAssociateOpState;
            }

            return dwAssociateOpState;
        }

        /// <summary>
        /// Mirror of PauseSSPCrawls that calls the helper's ResumeSSPCrawls, with the same return
        /// values.
        /// </summary>
        public int ResumeSSPCrawls(String sspName, ref string errExceptionMsg)
        {
            int dwAssociateOpState = -1;
            try
            {
                bool bIsOffice = false;
                string strCurrentDir = null, strExecutingDir = null;
                if (loadOfficeServerSearchDll())
                {
                    bIsOffice = true;
                    strCurrentDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    strExecutingDir = strCurrentDir.Substring(0, strCurrentDir.LastIndexOf('\\') + 1);
                }

                if (bIsOffice)
                {
                    Object[] resumeParams = new Object[2];
                    resumeParams[0] = sspName;
                    resumeParams[1] = errExceptionMsg;

                    Object result = Process(strExecutingDir, "ResumeSSPCrawls", resumeParams, ref errExceptionMsg);
                    dwAssociateOpState = Convert.ToInt32(result);
                }
            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.ToString();
                return dwAssociateOpState;
            }

            return dwAssociateOpState;

        }

        /// <summary>
        /// Returns 0 when the web application is found and Online, -2 when it is missing or in any
        /// other status, and -1 with the exception text if the lookup throws; the lookup goes by
        /// name or Default-zone URL through GetSPWebApplication(String).
        /// </summary>
        public int IsWSSWebAppConfigured(String wssWebAppName, String wssWebAppUrl, ref string errExceptionMsg)
        {
             try
             {
                 SPWebApplication wa = GetSPWebApplication(wssWebAppName);

                 if (wa != null)
                 {
                     if (wa.Status != SPObjectStatus.Online)
                     {
                         return -2;
                     }
                 }
                 else
                 {
                     return -2;
                 }
             }  
            catch (Exception exp)
                 {
                     errExceptionMsg = exp.ToString();
                     return -1;
                 }
   
                return 0;
        }

        /// <summary>
        /// Pauses background activity on the search instance of every farm server whose name equals
        /// searchServerName exactly; returns -1 with a message when no server matches, and -1 with
        /// the exception text when a pause throws, for example when GetValue finds no search
        /// instance.
        /// </summary>
        public int PauseSPSearchCrawls(String searchServerName, ref string errExceptionMsg)
        {
            bool bFoundServer = false;
            try
            {
                foreach (SPServer SPSearchServer in SPFarm.Local.Servers)
                {
                    if (SPSearchServer.Name == searchServerName)
                    {
                        bFoundServer = true;
                        SPServiceInstance searchInstance = SPSearchServer.ServiceInstances.GetValue<SPSearchServiceInstance>();

                        ((SPSearchServiceInstance)searchInstance).PauseBackgroundActivity();
                    }
                }
            }  
            catch (Exception exp)
            {
                errExceptionMsg = exp.ToString();
                return -1;
            }

            if (!bFoundServer)
            {
                errExceptionMsg = String.Format("Cannot find Search Server '{0}' in the farm.", searchServerName);
                return -1;
            }
   
            return 0;
        }

        /// <summary>
        /// Counterpart of PauseSPSearchCrawls that resumes background activity, with the same name
        /// matching and return values.
        /// </summary>
        public int ResumeSPSearchCrawls(String searchServerName, ref string errExceptionMsg)
        {
            bool bFoundServer = false;
            try
            {
                foreach (SPServer SPSearchServer in SPFarm.Local.Servers)
                {
                    if (SPSearchServer.Name == searchServerName)
                    {
                        bFoundServer = true;
                        SPServiceInstance searchInstance = SPSearchServer.ServiceInstances.GetValue<SPSearchServiceInstance>();

                        ((SPSearchServiceInstance)searchInstance).ResumeBackgroundActivity();
                    }
                }
            }  
            catch (Exception exp)
            {
                errExceptionMsg = exp.ToString();
                return -1;
            }

            if (!bFoundServer)
            {
                errExceptionMsg = String.Format("Cannot find Search Server '{0}' in the farm.", searchServerName);
                return -1;
            }

            return 0;
        }

        public int BackupSingleSignonMasterKey(String bkSsoKeyLocation, ref int doesMasterKeyExist, ref string errExceptionMsg)
        {
            // Backing up the single sign-on master key is not supported.
            return -1; 
        }

        public int RestoreSingleSignonDb(String AdminDomain, String AdminUser, String ApplicationDomain, String ApplicationUser, String DbServer, String DbName, String TicketTimeout,
                          String AuditPurge, String BackupMasterKeyFile, ref string errExceptionMsg)
        {
            // Restoring the single sign-on database is not supported.
            return -1;
        }

        /// <summary>
        /// Hands the INI file path to the helper's RestoreGlobalSearchSettings; returns -1 when the
        /// Office Server Search assembly is not available or the call fails, else the helper's
        /// result.
        /// </summary>
        public int RestoreGlobalSearchSettings(string spIniFile, ref string errExceptionMsg)
        {
            int dwReturnCode = -1;
            try
            {
                bool bIsOffice = false;
                string strCurrentDir = null, strExecutingDir = null;
                if (loadOfficeServerSearchDll())
                {
                    bIsOffice = true;
                    strCurrentDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    strExecutingDir = strCurrentDir.Substring(0, strCurrentDir.LastIndexOf('\\') + 1);
                }

                if (bIsOffice)
                {
                    Object[] restoreParams = new Object[2];
                    restoreParams[0] = spIniFile;
                    restoreParams[1] = errExceptionMsg;

                    Object result = Process(strExecutingDir, "RestoreGlobalSearchSettings", restoreParams, ref errExceptionMsg);
                    dwReturnCode = Convert.ToInt32(result);
                }
            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.ToString();
                return dwReturnCode;
            }

             return dwReturnCode;
        }

        /// <summary>
        /// True when the Office Server Search assembly loads by its strong name; the callers use
        /// this as the test for whether the SPOfficeServerSearch.dll helper may be called. Any load
        /// failure is swallowed and gives false.
        /// </summary>
        public  bool loadOfficeServerSearchDll()
        {
            bool retVal = false;
            try
            {
                Assembly a = 
                    Assembly.Load("Microsoft.Office.Server.Search, Version=14.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                retVal = true;
           }
           catch
           {
           }
            
            return retVal;
        }

        /// <summary>
        /// Loads SPOfficeServerSearch.dll from sPath, creates MossOfficeServer.OfficeServerSearch
        /// with its parameterless constructor and invokes methodName with the given array;
        /// reflection copies by-reference outputs back into that array, which is how callers read
        /// results. A void method returns null, which converts to 0. On failure only the exception
        /// message is kept and -1 returned; helper exceptions arrive wrapped in
        /// TargetInvocationException, so the message is the wrapper's.
        /// </summary>
        public static int Process(string sPath, string methodName, object[] parameterForTheMethod,ref string errExceptionString)
        {
            int OOTBReturnValue = 0;
            object OOTBInvokedReturn = null;
            Type t = null;
            try
            {
                string path =System.IO.Path.Combine(sPath, "SPOfficeServerSearch.dll");
                // The helper is loaded on every call; within one process, LoadFrom of the same
                // path returns the assembly already loaded.
                Assembly asm = Assembly.LoadFrom(path);
                t = asm.GetType("MossOfficeServer.OfficeServerSearch");
                object ob = Activator.CreateInstance(t);
                OOTBInvokedReturn = t.InvokeMember(methodName,BindingFlags.InvokeMethod,null,ob,parameterForTheMethod);
                OOTBReturnValue = Convert.ToInt32(OOTBInvokedReturn);
            }
            catch (Exception ex)
            {
                errExceptionString = ex.Message;
                return -1;
            }
            finally
            {
                t = null;
                OOTBInvokedReturn = null;
            }
            return OOTBReturnValue;
        }

        /// <summary>
        /// Turns site URLs listed in InFile into entity path lines in outFile, one per site
        /// collection found, shaped "Site Collection\&lt;web application&gt;|&lt;url&gt;|&lt;site
        /// ID&gt;| | \Place Holder". Lines are trimmed first; if any ends in '*', the farm is
        /// scanned and matched against the list, otherwise each line is opened directly as a site.
        /// </summary>
        public int CheckandFormatPaths(string InFile, string outFile, ref string errExceptionMsg)
        {
            try
            {
                SPSite site;
                StringBuilder strBuilder = new StringBuilder();
                String strPath = "";
                String[] allLines = File.ReadAllLines(InFile);
                string WebAppName = "";
                bool bHasWildCard = false;
                for(int i =0;i <allLines.Length;i++)
                {
                    allLines[i] = allLines[i].Trim();
                    if(allLines[i].EndsWith("*"))
                    {
                        bHasWildCard = true;
                    }
                }
                // In wildcard mode every line, wildcard or not, is matched against every site
                // collection of every non-administration web application, with the same template
                // filter the XML topology uses.
                if (bHasWildCard)
                {
                    GetDatabases();
                    foreach (SPWebApplication webApplication in _liWAs)
                    {
                        try
                        {
                            if (webApplication.IsAdministrationWebApplication)
                            {
                                continue;
                            }
                            SPSiteCollection SiteCollection = webApplication.Sites;
                            foreach (SPSite site1 in SiteCollection)
                            {
                                try
                                {
                                    if (
                                        ((site1.RootWeb.WebTemplateId == 6221) || (site1.RootWeb.WebTemplateId == 40))
                                            &&
                                        site1.RootWeb.ServerRelativeUrl != "/"
                                        )
                                        continue;
                                    WebAppName = site1.WebApplication.Name;
                                    bool bsSiteExists = false;
                                    string mountPath ="";
                                    for (int i = 0; i < allLines.Length; i++)
                                    {
                                        mountPath = site1.Url;
                                        if (allLines[i].EndsWith("*"))
                                        {
                                            string tmpString = allLines[i].Substring(0, allLines[i].Length - 1);
                                            if (!site1.Url.StartsWith(tmpString, StringComparison.OrdinalIgnoreCase))
                                            {
                                                continue;
                                            }
                                            bsSiteExists = true;
                                            break;

                                        }
                                        else if (site1.Url.ToLower().CompareTo(allLines[i].ToLower()) == 0)
                                        {
                                            bsSiteExists = true;
                                        }
                                    }

                                    if (bsSiteExists)
                                    {
                                        strPath = SITE_COLLECTION;
                                        strPath += "\\";
                                        strPath += WebAppName;
                                        strPath += "|";
                                        strPath += mountPath;
                                        strPath += "|";
                                        strPath += site1.ID;
                                        strPath += "| | ";
                                        strPath += "\\";
                                        strPath += "Place Holder";
                                        strBuilder.AppendLine(strPath);
                                    }
                                }
                                catch
                                {
                                }
                            }
                            
                            
                        }
                        catch
                        {
                        }
                        
                        
                    }
                }
                else
                {
                    // Without wildcards each line is opened as an SPSite; a line that cannot be
                    // opened, blank lines included, is skipped silently, and the line text rather
                    // than the site's URL goes into the path.
                    foreach (String strURL in allLines)
                    {
                        try
                        {
                            site = new SPSite(strURL);

                            WebAppName = site.WebApplication.Name;

                            strPath = SITE_COLLECTION;
                            strPath += "\\";
                            strPath += WebAppName;
                            strPath += "|";
                            strPath += strURL;
                            strPath += "|";
                            strPath += site.ID;
                            strPath += "| | ";
                            strPath += "\\";
                            strPath += "Place Holder";
                            strBuilder.AppendLine(strPath);
                            site.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // The file is written even when no line matched, and then holds an empty string.
                File.WriteAllText(outFile, strBuilder.ToString());
            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.Message;
                errExceptionMsg += exp.StackTrace;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Sets setupStr to "Project Server Configuration" when the Project Server administration
        /// assembly loads; otherwise leaves the caller's value unchanged.
        /// </summary>
        public void CheckSetupConfiguration(ref string setupStr)
        {
            try
            {
                Assembly.Load("Microsoft.Office.Project.Server.Administration, Version=14.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                setupStr = "Project Server Configuration";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the Backup-SPFarm, Restore-SPFarm, Backup-SPSite or Restore-SPSite command from
        /// inputParams and the segments of its entity path, and appends a text form to m_cmdString.
        /// Returns false for an unknown entity type, an unparsable path or an exception; index
        /// errors from a path with too few segments land in the catch.
        /// </summary>
        private bool populate2k10Command(ref Command cmd, ref string errExceptionMsg)
        {
            bool bretVal = true;
            try
            {
                string[] cmdParams = null;
                SPDBENTITY eDataType = getEntityType(inputParams.EntityType);
                bool isBackup = inputParams.IsBackup;

                if (!parseCommandParameters(inputParams.EntityPath, ref cmdParams, ref errExceptionMsg))
                {
                    return false;
                }

                // Stored for RestoreFarmItemUsingSPAdmin, which runs after this method and needs
                // the same directory.
                m_sStagingPath = inputParams.StagingPath;
                switch (eDataType)
                {
                    // Proxies are backed up and restored as farm items named by the fourth path
                    // segment with '/' turned into '\', e.g. Farm/Shared Services/Proxy1 becomes
                    // Farm\Shared Services\Proxy1.
                    case (SPDBENTITY.SERVICE_APPLICATION_PROXY_TYPE):
                    {
                        if (isBackup)
                        {
                            string item = cmdParams[3].Replace('/', '\\');
                            int backUpThreads = 0;
                            // A missing option object throws on access and leaves the thread count
                            // at 0, which means the thread parameter is not added.
                            try
                            {
                                backUpThreads = inputParams.BackupFarmOptions.BackupThreads;
                            }
                            catch
                            {

                            }
                            cmd = new Command("Backup-SPFarm");
                            cmd.Parameters.Add("Directory", inputParams.StagingPath);
                            cmd.Parameters.Add("BackupMethod", "Full");
                            cmd.Parameters.Add("Item", item);
                            m_cmdString.AppendFormat("Backup-SPFarm -Directory {0} -BackupMethod Full -Item {1}", inputParams.StagingPath, item);
                            if (backUpThreads > 0)
                            {
                                cmd.Parameters.Add("BackupThreads", backUpThreads);
                                m_cmdString.AppendFormat("-BackupThreads {0}", backUpThreads);
                            }
                        }
                        else
                        {
                            string item = cmdParams[3].Replace('/', '\\');
                            int restoreThreads = 0;
                            try
                            {
                                restoreThreads = inputParams.RestoreFarmOptions.RestoreThreads;
                            }
                            catch
                            {
                            }
                            cmd = new Command("Restore-SPFarm");
                            cmd.Parameters.Add("Directory", inputParams.StagingPath);
                            cmd.Parameters.Add("RestoreMethod", "Overwrite");
                            cmd.Parameters.Add("Item", item);
                            cmd.Parameters.Add("Confirm", false);
                            m_cmdString.AppendFormat("Restore-SPFarm -Directory {0} -RestoreMethod Overwrite -Confirm false", inputParams.StagingPath);
                            if (restoreThreads > 0)
                            {
                                cmd.Parameters.Add("RestoreThreads", restoreThreads);
                                m_cmdString.AppendFormat("-RestoreThreads {0}", restoreThreads);
                            }
                            // Confirm is set to false so the cmdlet does not wait for an
                            // interactive answer, and Force is added as a switch.
                            cmd.Parameters.Add("Force");
                        }
                        break;
                    }
                    case (SPDBENTITY.SERVICE_APPLICATION_TYPE):
                    {
                        if (isBackup)
                        {
                            string item = cmdParams[3].Replace('/', '\\');
                            int backupThreads = 0;
                            try
                            {
                                backupThreads = inputParams.BackupFarmOptions.BackupThreads;
                            }
                            catch
                            {
                            }
                            cmd = new Command("Backup-SPFarm");
                            cmd.Parameters.Add("Directory", inputParams.StagingPath);
                            cmd.Parameters.Add("BackupMethod", "Full");
                            cmd.Parameters.Add("Item", item);
                            m_cmdString.AppendFormat("Backup-SPFarm -Directory {0} -BackupMethod Full -Item {1}", inputParams.StagingPath, item);
                            if (backupThreads > 0)
                            {
                                cmd.Parameters.Add("BackupThreads", backupThreads);
                                m_cmdString.AppendFormat("-BackupThreads {0}", backupThreads);
                            }
                        }
                        else
                        {
                            string item = cmdParams[3].Replace('/', '\\');
                            string newDatabaseServer = null;
                            int restoreThreads = 0;
                            try
                            {
                                restoreThreads = inputParams.RestoreFarmOptions.RestoreThreads;
                            }
                            catch
                            {

                            }
                            try
                            {
                                newDatabaseServer = inputParams.RestoreFarmOptions.NewDatabaseServer;
                            }
                            catch
                            {

                            }

                            // A restore is redirected to a new database server when the options
                            // name one, or when the path has more than seven segments; otherwise
                            // the item is overwritten in place.
                            if ((cmdParams.Length > 7) || newDatabaseServer != null)
                            {

                                if (newDatabaseServer != null)
                                {
                                    cmd = new Command("Restore-SPFarm");
                                    cmd.Parameters.Add("Directory", inputParams.StagingPath);
                                    cmd.Parameters.Add("RestoreMethod", "new");
                                    cmd.Parameters.Add("Item", item);
                                    cmd.Parameters.Add("NewDatabaseServer", newDatabaseServer);
                                    cmd.Parameters.Add("Confirm", false);
                                    m_cmdString.AppendFormat("Restore-SPFarm -Directory {0} -RestoreMethod new -Confirm false -NewDatabaseServer {1}", inputParams.StagingPath, newDatabaseServer);
                                    if (restoreThreads > 0)
                                    {
                                        cmd.Parameters.Add("RestoreThreads", restoreThreads);
                                        m_cmdString.AppendFormat("-RestoreThreads {0}", restoreThreads);
                                    }
                                    cmd.Parameters.Add("Force");
                                }
                                else
                                {
                                    try
                                    {
                                        string sName = cmdParams[3].Replace('/', '\\');
                                        string sSqlServer = cmdParams[7].Replace('/', '\\');
                                        string[] sep = { "," };
                                        // Segments 4, 5, 8 and 9 are split on commas with empty
                                        // entries dropped; only segment 8 feeds the command,
                                        // through its first entry. If any of these segments is
                                        // missing, the exception is swallowed and cmd is left
                                        // unset.
                                        string[] sqlServerList = cmdParams[4].Split(sep, StringSplitOptions.RemoveEmptyEntries);
                                        string[] dbNameList = cmdParams[5].Split(sep, StringSplitOptions.RemoveEmptyEntries);
                                        string[] restoreList = cmdParams[8].Split(sep, StringSplitOptions.RemoveEmptyEntries);
                                        string[] excludeList = cmdParams[9].Split(sep, StringSplitOptions.RemoveEmptyEntries);
                                        // Setting a different database server per database is not supported; use the first one.
                                        cmd = new Command("Restore-SPFarm");
                                        cmd.Parameters.Add("Directory", inputParams.StagingPath);
                                        cmd.Parameters.Add("RestoreMethod", "new");
                                        cmd.Parameters.Add("Item", item);
                                        cmd.Parameters.Add("NewDatabaseServer", restoreList[0]);
                                        cmd.Parameters.Add("Confirm", false);
                                        m_cmdString.AppendFormat("Restore-SPFarm -Directory {0} -RestoreMethod new -Confirm false -NewDatabaseServer {1}", inputParams.StagingPath, restoreList[0]);
                                        if (restoreThreads > 0)
                                        {
                                            cmd.Parameters.Add("RestoreThreads", restoreThreads);
                                            m_cmdString.AppendFormat("-RestoreThreads {0}", restoreThreads);
                                        }
                                        cmd.Parameters.Add("Force");
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            else
                            {
                                cmd = new Command("Restore-SPFarm");
                                cmd.Parameters.Add("Directory", inputParams.StagingPath);
                                cmd.Parameters.Add("RestoreMethod", "Overwrite");
                                cmd.Parameters.Add("Item", item);
                                cmd.Parameters.Add("Confirm", false);
                                m_cmdString.AppendFormat("Restore-SPFarm -Directory {0} -RestoreMethod Overwrite -Confirm false", inputParams.StagingPath);
                                if (restoreThreads > 0)
                                {
                                    cmd.Parameters.Add("RestoreThreads", restoreThreads);
                                    m_cmdString.AppendFormat("-RestoreThreads {0}", restoreThreads);
                                }
                                cmd.Parameters.Add("Force");
                            }

                        }
                        break;
                    }
                    case (SPDBENTITY.SITE_COLLECTION_TYPE):
                    {
                        if (isBackup)
                        {
                            // Both switches default to off and are turned on only when the option
                            // says it was specified; a missing options object throws and is
                            // ignored.
                            bool isSnapShot = false;
                            bool isNoLock = false;
                            try
                            {
                                if (inputParams.BackupSiteCollectionOptions.IsUseSqlSnapshotSpecified)
                                {
                                    isSnapShot = inputParams.BackupSiteCollectionOptions.IsUseSqlSnapshot;
                                }
                            }
                            catch { }

                            try
                            {
                                if (inputParams.BackupSiteCollectionOptions.IsNoSiteLockSpecified)
                                {
                                    isNoLock = inputParams.BackupSiteCollectionOptions.IsNoSiteLock;
                                }
                            }
                            catch { }


                            // The third path segment is the site URL, as in the lines
                            // CheckandFormatPaths writes.
                            string item = cmdParams[2];
                            cmd = new Command("Backup-SPSite");
                            cmd.Parameters.Add("Path", inputParams.StagingPath);
                            cmd.Parameters.Add("Identity", item);
                            if (isSnapShot)
                            {
                                cmd.Parameters.Add("UseSqlSnapshot");
                            }

                            if (isNoLock)
                            {
                                cmd.Parameters.Add("NoSiteLock");
                            }

                            // Force is added to every site backup, so an existing backup file at
                            // the staging path does not stop the cmdlet.
                            cmd.Parameters.Add("Force");
                            m_cmdString.AppendFormat("Backup-SPSite -Path {0} -Identity {1} {2} {3}", 
                                inputParams.StagingPath, item,
                                     isSnapShot?"-UseSqlSnapshot":"",isNoLock?"-isNoSiteLock":"");

                        }
                        else
                        {
                            string SPName = null;
                            string SPServer = null;
                            string RestoredName = null;
                            bool isGradualDelete = false;
                            // A site restore needs at least ten path segments: segment 8 names the
                            // site to restore and segment 9 must be "1" to add Force; fewer
                            // segments throw into the outer catch and make the method return
                            // false.
                            string sLoc = cmdParams[7];
                            string item = cmdParams[8];
                            string overwrite = cmdParams[9];
                            cmd = new Command("Restore-SPSite");

                            cmd.Parameters.Add("Path", inputParams.StagingPath);
                            cmd.Parameters.Add("Identity", item);
                            cmd.Parameters.Add("Confirm", false);
                            m_cmdString.AppendFormat("Restore-SPSite -Path {0} -Identity {1}", inputParams.StagingPath, item);
                            try
                            {
                                // Each optional restore setting is added only when present; a
                                // missing options object throws on access and that setting is
                                // skipped.
                                SPName = inputParams.RestoreSiteCollectionOptions.DatabaseName;
                                if (SPName != null)
                                {
                                    cmd.Parameters.Add("DatabaseName", SPName);
                                    m_cmdString.AppendFormat("-DatabaseName {0}", SPName);
                                }
                            }
                            catch
                            {

                            }

                            try
                            {
                                SPServer = inputParams.RestoreSiteCollectionOptions.SqlDatabaseServer;
                                if (SPServer != null)
                                {
                                    // BDR UI does not allow escape of chars such as SPS/2010/SQLInstance 
                                    SPServer = SPServer.Replace('/', '\\');
                                     cmd.Parameters.Add("DatabaseServer", SPServer);
                                    m_cmdString.AppendFormat("-DatabaseServer {0}", SPServer);
                                }
                            }
                            catch
                            {

                            }

                            try
                            {
                                RestoredName = inputParams.RestoreSiteCollectionOptions.HostHeader;
                                if (RestoredName != null)
                                {
                                     cmd.Parameters.Add("HostHeaderWebApplication", RestoredName);
                                    m_cmdString.AppendFormat("-HostHeaderWebApplication {0}", RestoredName);
                                }
                            }
                            catch
                            {

                            }

                            try
                            {
                                if (inputParams.RestoreSiteCollectionOptions.IsGradualDeleteSpecified)
                                {
                                    isGradualDelete = inputParams.RestoreSiteCollectionOptions.IsGradualDelete;

                                }

                                if (isGradualDelete)
                                {
                                    cmd.Parameters.Add("GradualDelete");
                                    m_cmdString.AppendFormat("-GradualDelete");
                                }
                            }
                            catch
                            {

                            }

                            // Only the exact text "1" adds Force, which lets the restore overwrite
                            // an existing site collection.
                            if (overwrite == "1")
                            {
                                cmd.Parameters.Add("Force");
                            }
                        }
                        break;
                    }
                    // An unrecognized type string ends here with false and no command built.
                    case SPDBENTITY.SP_TYPE_UNKNOWN:
                    {
                        errExceptionMsg = string.Format("Invalid Entity Type. {0}", eDataType);
                        return false;
                    }
                }

                ManagedLogging.EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), m_cmdString.ToString(), new object[0]);
                // The command text is appended to errExceptionMsg even on success, followed by a
                // newline, so callers see which command was run.
                errExceptionMsg += m_cmdString.ToString();
                errExceptionMsg += "\n";
            }
            catch(Exception exp)
            {
                errExceptionMsg += exp.Message;
                errExceptionMsg += exp.StackTrace;
                bretVal = false;
            }

            return bretVal;
        }

        /// <summary>
        /// Builds the command, then either replays it through the SharePoint backup console API,
        /// for restores of service applications or proxies with the registry switch on, or runs it
        /// in PowerShell. Any exception is logged with the command text and turned into false.
        /// </summary>
        private bool RunPowerShellCmd(ref string errExceptionMsg)
        {
            bool bretVal = true;
            try
            {
                Command cmd = null;
                if (false == populate2k10Command(ref cmd, ref errExceptionMsg))
                {
                    return false;
                }

                if (IsUseSPAdminAPI())
                {
                    bretVal = RestoreFarmItemUsingSPAdmin(cmd.Parameters, ref errExceptionMsg);
                }
                else
                {
                    bretVal = RunPowerShellCmd(cmd, ref errExceptionMsg);
                } 
            }
            catch (Exception exp)
            {
                errExceptionMsg = string.Format("Failed to run command [{0}]", (m_cmdString.ToString()));
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), exp.ToString(), new object[0]);
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), m_cmdString.ToString(), new object[0]);
                bretVal = false;
            }

            // Clearing the command text after both success and exception keeps one run's text out
            // of the next run's log.
            m_cmdString.Remove(0, m_cmdString.Length);
            return bretVal;
        }

        /// <summary>
        /// Runs one command in a fresh runspace with the SharePoint PowerShell snap-in loaded.
        /// Non-terminating errors in the pipeline's error stream are concatenated into
        /// errExceptionMsg and give false; a terminating error throws from Invoke and is reported
        /// as message plus stack trace.
        /// </summary>
        private bool RunPowerShellCmd(Command cmd, ref string errExceptionMsg)
        {
            bool bretVal = true;
            try
            {
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                PSSnapInException snapInException = null;
                runspaceConfiguration.AddPSSnapIn("Microsoft.SharePoint.PowerShell", out snapInException);

                Runspace myRunSpace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                myRunSpace.Open();
                Pipeline pipeline = myRunSpace.CreatePipeline();
                using (pipeline)
                {
                    pipeline.Commands.Add(cmd);
                    pipeline.Invoke();
                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        errExceptionMsg = "";
                        foreach (object item in pipeline.Error.ReadToEnd())
                        {
                            errExceptionMsg = errExceptionMsg + item.ToString();
                        }
                        bretVal = false;
                    }
                }
                // The runspace is closed after the using block has disposed the pipeline.
                pipeline = null;
                myRunSpace.Close();
                myRunSpace = null;

            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.Message;
                errExceptionMsg += exp.StackTrace;
                bretVal = false;
            }

            return bretVal;
        }

        /// <summary>
        /// Looks up settings.IndividualItem in the registered operation and insists on exactly one
        /// match: none or several give null with a message naming the item.
        /// </summary>
        private SPBackupRestoreObject EnsureUniqueValidComponentName(SPBackupRestoreSettings settings, ref Guid operationGUID, ref string errExceptionMsg)
        {
            try
            {
                SPBackupRestoreObjectCollection compCollection = SPBackupRestoreConsole.FindItems(operationGUID, settings.IndividualItem);

                SPBackupRestoreObject backupRsio = null;
                if (compCollection.Count <= 0)
                {
                    errExceptionMsg = String.Format("There is no component with name {0} in the Farm", settings.IndividualItem);
                    return null;
                }
                else if (compCollection.Count > 1)
                {
                    errExceptionMsg = String.Format("More than one component matches {0}in the Farm", settings.IndividualItem);
                    return null;
                }

                backupRsio = compCollection[0];
                return backupRsio;
            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.Message;
                errExceptionMsg += exp.StackTrace;
                return null;
            }

        }

        /// <summary>
        /// Finds the first parameter named exactly sParameterName, case-sensitive, with a non-empty
        /// value and returns true with that value; an empty match is passed over and the search
        /// continues. sValue is empty when nothing qualifies.
        /// </summary>
        private bool GetParameterValue(CommandParameterCollection cmdParameterCollection, String sParameterName, out String sValue)
        {
            sValue = "";
            foreach (CommandParameter cp in cmdParameterCollection)
            {
                if (String.Compare(cp.Name, sParameterName, false) == 0)
                {
                    sValue = cp.Value.ToString();

                    if (sValue.Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the named restore parameter's input value and ForceInputLtr only when sData is
        /// non-empty; empty or null data leaves the parameter's default. Returns true unless the
        /// lookup throws.
        /// </summary>
        private bool SetParameterValue(ref SPBackupRestoreObject spBackupRestoreItem, String sValue, String sData)
        {
            SPBackupRestoreParameterCollection paramCollection = spBackupRestoreItem.Information.Parameters;
            SPBackupRestoreParameter sParameter = paramCollection[sValue];
            if (!String.IsNullOrEmpty(sData))
            {
                sParameter.ForceInputLtr = true;
                
                sParameter.InputValue = sData;
            }
            return true;
        }

        /// <summary>
        /// Restores one farm item through the SharePoint backup console instead of PowerShell: the
        /// item name comes from the command's Item parameter, the directory from m_sStagingPath,
        /// and new names, servers and locations from the entity path. Returns true only when the
        /// console run succeeds.
        /// </summary>
        private bool RestoreFarmItemUsingSPAdmin(CommandParameterCollection cmdParameterCollection, ref string errExceptionMsg)
        {
            string sItemName = "";
            bool bRetVal = false;
            try
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Restoring using SharePoint Admin", new object[0]);
                if (!GetParameterValue(cmdParameterCollection, "Item", out sItemName))
                {
                    errExceptionMsg = "item name is not given";
                    return false;
                }


                string[] cmdParams = null;
                if (!parseCommandParameters(inputParams.EntityPath, ref cmdParams, ref errExceptionMsg))
                {
                    errExceptionMsg = "Failed to parse command line paramaters";
                    return false;
                }
                SPDBENTITY eDataType = getEntityType(inputParams.EntityType);
                string Method = "Overwrite";
                // A path longer than seven segments, or eight for a proxy, selects a restore to a
                // new location; e.g. ten segments for a service application gives New, seven gives
                // Overwrite.
                int max = 7;
                if (eDataType == SPDBENTITY.SERVICE_APPLICATION_PROXY_TYPE)
                {
                    max = 8;
                }
                if (cmdParams.Length > max)
                {
                    Method = "New";
                }

                // Restore settings combine the staging directory saved by populate2k10Command with
                // the method chosen above.
                SPRestoreSettings backupSettings = SPBackupRestoreSettings.GetRestoreSettings(m_sStagingPath, Method);
                backupSettings.IndividualItem = sItemName;
                backupSettings.IsVerbose = true;
                backupSettings.UpdateProgress = 10;

                // Creates the console operation whose ID is used for lookup, activation, run and
                // removal below.
                Guid Id = SPBackupRestoreConsole.CreateBackupRestore(backupSettings);
                SPBackupRestoreObject backupRsio = EnsureUniqueValidComponentName(backupSettings, ref Id, ref errExceptionMsg);

                if (backupRsio == null)
                {
                    errExceptionMsg = string.Format("Failed to locate item {0} to restore", sItemName);
                    return false;
                }

                // In case of an alternate restore we need additional changes.
                try
                {
                    if (backupRsio.IBackupRestore is SPServiceApplication)
                    {
                        string strSPName = "";
                        string strSPLocation = "";
                        string strSPDBName = "";
                        string strSPDBServer = "";

                        // The new application name is whatever follows the last '/' of segment 7,
                        // e.g. Farm/Shared Services/App1 gives App1; with no '/', LastIndexOf
                        // gives -1 and the whole segment is used.
                        int nIndexStart = cmdParams[7].LastIndexOf('/') + 1;
                        strSPName = String.Copy(cmdParams[7].Substring(nIndexStart));
                        strSPDBServer = cmdParams[8].Replace('/', '\\');
                        strSPDBName = cmdParams[9];
                        strSPLocation = "";
                        // Segments 10 up to, but not including, the last one are joined with '\'
                        // and the trailing '\' trimmed, e.g. C:, Data and a final extra segment
                        // give C:\Data.
                        for (int i = 10; i < (cmdParams.Length - 1); i++)
                        {
                            strSPLocation += cmdParams[i] + "\\";
                        }
                        char[] charsToTrim = { '\\' };
                        strSPLocation = strSPLocation.TrimEnd(charsToTrim);

                        SetParameterValue(ref backupRsio, "SPName", strSPName);
                  
                        // Every database child of the application receives the same server, name
                        // and location.
                        for (int i = 0; i < backupRsio.Children.Count; i++)
                        {
                            SPBackupRestoreObject spDatabase = backupRsio.Children[i];
                            if (spDatabase.IBackupRestore is SPDatabase)
                            {
                                SetParameterValue(ref spDatabase, "SPServer", strSPDBServer);
                                SetParameterValue(ref spDatabase, "SPName", strSPDBName);
                                SetParameterValue(ref spDatabase, "SPLocation", strSPLocation);
                            }
                        }

                    }
                    else
                    {
                        // Other item types, proxies included, take the new name from after the
                        // last '/' of segment 8.
                        int nIndexStart = cmdParams[8].LastIndexOf('/') + 1;
                        String strSPName = String.Copy(cmdParams[8].Substring(nIndexStart));
                        SetParameterValue(ref backupRsio, "SPName", strSPName);
                    }

                }
                catch (Exception e)
                {
                    // An in-place restore has no new-location parts, so the lookups above throw
                    // there and are ignored.
                    if (Method == "New")
                    {
                        errExceptionMsg = e.Message + e.StackTrace;
                        return false;
                    }
                }

                // SetActive fails when another backup or restore is active; otherwise the item
                // runs, and on failure the operation's failure message is read back.
                if (SPBackupRestoreConsole.SetActive(Id))
                {
                    bRetVal = SPBackupRestoreConsole.Run(Id, backupRsio);
                    if (!bRetVal)
                    {
                        errExceptionMsg = SPBackupRestoreConsole.Get(Id).FailureMessage;
                    }
                }
                else
                {
                    errExceptionMsg = "Another backup or restore operation is already underway. Try again when it ends.";
                    return false;
                }
                // The operation is removed after a run, successful or not.
                SPBackupRestoreConsole.Remove(Id);

            }
            catch (Exception exp)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), exp.ToString(), new object[0]);
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), m_cmdString.ToString(), new object[0]);
                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        /// Opens, read-only, the HKLM key made of a fixed software path, the instance name from
        /// m_focus and an optional subkey; returns null when the key is missing or cannot be
        /// opened.
        /// </summary>
        private RegistryKey openRegistryKey(string key)
        {
            String registryKey = "SOFTWARE\\PelveVel Systems\\Galaxy\\" + m_focus;
            if (key.Length > 0)
            {
                registryKey += "\\";
                registryKey += key;
            }
            RegistryKey rSubKey = null;
            try
            {
                rSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryKey);
            }
            catch
            {
                rSubKey = null;
            }

            return rSubKey;
        }

        /// <summary>
        /// Reads one value from the agent's registry subkey, falling back to defaultValue when the
        /// key or value is absent, and closes the key after reading.
        /// </summary>
        private String getSPAgentRegistryValue(String entry, String defaultValue)
        {
            RegistryKey rSubKey = openRegistryKey("MSSharepointDocAgent");
            String sEntryValue = defaultValue;
            if (rSubKey != null)
            {
                sEntryValue = rSubKey.GetValue(entry, defaultValue).ToString();
                rSubKey.Close();
            }
            return sEntryValue;
        }

        /// <summary>
        /// True only for a restore of a service application or proxy when the registry value
        /// bUseSPAdminAPI parses to a number above 0, e.g. "1"; the default "0" keeps the
        /// PowerShell route. A non-numeric value makes int.Parse throw, which RunPowerShellCmd
        /// turns into false.
        /// </summary>
        private bool IsUseSPAdminAPI()
        {
            SPDBENTITY eDataType = getEntityType(inputParams.EntityType);
            bool isBackup = inputParams.IsBackup;

            if (isBackup)
            {
                //We don't need this for backup.
                return false;
            }
            if ((eDataType != SPDBENTITY.SERVICE_APPLICATION_PROXY_TYPE) &&
                (eDataType != SPDBENTITY.SERVICE_APPLICATION_TYPE))
            {
                return false;
            }

            int defValue = 0;
            string SPAdminAPIUsage = getSPAgentRegistryValue("bUseSPAdminAPI", defValue.ToString());
            ManagedLogging.EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), string.Format("Using SharePonit Admin Model Approach: {0}", (int.Parse(SPAdminAPIUsage) > 0 ? true : false)));
            if (int.Parse(SPAdminAPIUsage) <= 0)
            {
                return false;
            }

            return true;
        }

        // gets xml string of DC/SCanned OOTB entries
        // unmarshalls it back to DC/SCanned entires
        // adds some more info required at backup/restore and executes the PS cmd     
        public bool Invoke2k10PowerShellCmd(String sXmlString, ref string errExceptionMsg)
        {
            bool bretVal = true;
            try
            {
                // The XML must deserialize as SharePoint2k10Parameter; it replaces inputParams for
                // this and later calls, and a deserialization error returns false with message and
                // stack trace.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SharePoint2k10Parameter.SharePoint2k10Parameter));
                StringReader sr = new StringReader(sXmlString);

                inputParams = (SharePoint2k10Parameter.SharePoint2k10Parameter)xmlSerializer.Deserialize(sr);
                sr.Close();

                if (!RunPowerShellCmd(ref errExceptionMsg))
                {
                    bretVal = false;
                }
            }
            catch (Exception exp)
            {
                errExceptionMsg = exp.Message;
                errExceptionMsg += exp.StackTrace;
                bretVal = false;
            }

            return bretVal;
        }
        #region SiteExport

        /// <summary>
        /// A new helper is created and initialized with the instance name on each call, and its
        /// site-export setting is returned.
        /// </summary>
        public Boolean SiteExportEnabled()
        {
            SelneRioHelper SPHelper = new SelneRioHelper();
            SPHelper.Initialize(m_focus);
            return SPHelper.getSiteExportEnabled();
        }

        /// <summary>
        /// Delegates the export of one site to a helper initialized for this instance and returns
        /// its result unchanged.
        /// </summary>
        public int ExportSite(string WebApplicationName, string siteUrl, string backupFile, ref string errExceptionMsg)
        {
            SelneRioHelper SPHelper = new SelneRioHelper();
            SPHelper.Initialize(m_focus);
            return SPHelper.ExportSite(WebApplicationName, siteUrl, backupFile, ref errExceptionMsg);
        }

        /// <summary>
        /// Delegates the import to a helper initialized for this instance, passing the out-of-place
        /// and overwrite choices unchanged.
        /// </summary>
        public int ImportSite(string WebApplicationName, string siteUrl, string restoreFile, bool outOfPlace, bool overwrite, ref string errExceptionMsg)
        {
            SelneRioHelper SPHelper = new SelneRioHelper();
            SPHelper.Initialize(m_focus);
            return SPHelper.ImportSite(WebApplicationName, siteUrl, restoreFile, outOfPlace, overwrite, ref errExceptionMsg);
        }

        #endregion

    }
}
