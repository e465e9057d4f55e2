/*
 * Describes the local SharePoint farm's topology, either as XML serialized from
 * SharepointXmlEntities types or as an INI file, and runs farm operations such as site backup and
 * restore, content database attachment, crawl pause and resume, and single sign-on key handling.
 * Both topology writers walk a backup/restore object tree from SPBackupRestoreConsole after
 * GetDatabases fills the caches that the Guid lookups search. Search-server details come through
 * Process, which drives a separate assembly in this assembly's folder, only when
 * loadOfficeServerSearchDll succeeds. Fields keep state across calls: the caches, reported
 * database IDs, the index map and the instance name used by the site export helpers.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using Microsoft.Win32;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration.Backup;
using System.Xml.Serialization;
using Microsoft.SharePoint.Administration;
using System.Collections;
using System.Collections.Generic;
using Microsoft.SharePoint.Search;
using Microsoft.SharePoint.Search.Administration;
using System.IO.Compression;
using System.Configuration;
using SharepointXmlEntities;


namespace SPV3BridgeServer
{
    /// <summary>
    /// The fixed Guid gives the class a stable identity for COM registration; one object implements
    /// both bridge interfaces, so callers of either interface share the same fields and caches.
    /// </summary>
    [Guid("A2C93D0D-0CBB-47dc-9399-5AAA7622D9D9")]
    public class InterfaceImplementation_MOSSDB : IManagedInterface_MOSSDB, SPV3WSSBridgeServer.IManagedInterface_WSSV3DB
    {
        /// <summary>
        /// Reads a string key from an INI section into the supplied buffer and returns the number
        /// of characters copied; AddWssWebAppContentDbToConfigDb passes a sentinel default and
        /// checks both the buffer and the count to detect a missing key.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        static extern int GetPrivateProfileString(String lpAppName, String lpKeyName, String lpString, StringBuilder lpReturnedString, int nSize, String lpFileName);

        /// <summary>
        /// Reads an integer key from an INI section; the caller's default comes back when the key
        /// is absent, which is how the callers below use -1 to mark a missing entry.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileInt")]
        private static extern int GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
        static extern int WritePrivateProfileString(String lpAppName, String lpKeyName, String lpString, String lpFileName);

        /// <summary>
        /// Stores the instance name in m_focus, which SiteExportEnabled, ExportSite and ImportSite
        /// pass to each new SelneRioHelper, and initializes the shared event logger with the app
        /// name, the instance name and the job id widened to long. Until this runs, those helpers
        /// receive an empty m_focus.
        /// </summary>
        public void InitializeEventLogger(string sGalaxyInstanceName, string sAppName, Int32 jobId)
        {
            m_focus = sGalaxyInstanceName;
            ManagedLogging.EvEventLogger.Instance.Initialize(sAppName, sGalaxyInstanceName, (long)jobId);
        }

        /// <summary>
        /// The database and web application caches are refilled by GetDatabases, which clears them
        /// first, so each topology call lists every database and web application once.
        /// </summary>
        private List<SPDatabase> _liSPD = new List<SPDatabase>();
        private List<SPWebApplication> _liWAs = new List<SPWebApplication>();
        /// <summary>
        /// Holds the string form of every database ID already written as an SSP, search or content
        /// database, so the final pass of each topology writer reports only the remaining
        /// databases. Nothing in this class clears it, so IDs gathered by earlier topology calls on
        /// the same instance stay in it.
        /// </summary>
        private List<string> _liCDIDs = new List<string>();
        /// <summary>
        /// Reused for each Project application child: it is cleared before that child's sites are
        /// read and copied into an array afterwards.
        /// </summary>
        private List<SharepointXmlEntities.ProjectServerSite> sspProjectSiteList = new List<SharepointXmlEntities.ProjectServerSite>();
        /// <summary>
        /// Maps a search context name to its search application GUID, index location and server;
        /// the external GetIndexLocations call fills it, and both topology writers look up an SSP's
        /// context name in it.
        /// </summary>
        private Dictionary<string, SearchApplicationInformation> _liIndexInfo = new Dictionary<string, SearchApplicationInformation>();
        /// <summary>
        /// Instance name recorded by InitializeEventLogger; it stays empty until that method is
        /// called.
        /// </summary>
        private string m_focus = "";

        public InterfaceImplementation_MOSSDB()
        {
            // Writes only a console trace line; every field is already initialized by its
            // declaration.
            System.Console.WriteLine("In the constructor");
        }

        ~InterfaceImplementation_MOSSDB()
        {
            // The finalizer runs on the garbage collector's thread at no fixed time and only
            // writes a console trace line.
            System.Console.WriteLine("In the destructor");
        }

     
        /*******************************HELPER METHODS**********************************/
        private Object GetPrivateFieldValue(Object instance, String name)
        {
            // Looks up an instance field, public or non-public, on the object's runtime type. When
            // no field has that exact name GetField returns null and the next line throws
            // NullReferenceException, so the name must match exactly.
            Type type = instance.GetType();
            System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            return field.GetValue(instance);
        }

        private void SetPrivateFieldValue(Object instance, String name, Object value)
        {
            // Same lookup rules as GetPrivateFieldValue, but writes the value; a value whose type
            // does not fit the field makes SetValue throw ArgumentException.
            Type type = instance.GetType();
            System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

            field.SetValue(instance, value);
        }

        /// <summary>
        /// Get the Path to the file in UNC format
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <param name="strMachineName"></param>
        /// <returns></returns>
        private string GetPathInUNC(string strFilePath, string strMachineName)
        {
            String path = strFilePath;
            // Every colon becomes a dollar sign to form the administrative share name, so
            // D:\Index\App on server SRV1 becomes \\SRV1\D$\Index\App.
            path = path.Replace(':', '$');

            return String.Format(@"\\{0}\{1}", strMachineName, path);
        }

        private void GetDatabases()
        {
            // Reads the live farm each time; a service can contribute databases, web applications,
            // or neither.
            SPFarm local = SPFarm.Local;

            // Collects every database from the database service instances and every web
            // application from the web services into the field caches, replacing earlier contents.
            _liSPD.Clear();
            _liWAs.Clear();
            foreach (SPService svc in local.Services)
            {

                if (svc is SPDatabaseService)
                {
                    SPDatabaseService dbsvc = (SPDatabaseService)svc;
                    foreach (SPServiceInstance ins in dbsvc.Instances)
                    {
                        // Each instance of a database service is cast directly, so an instance of
                        // any other type would throw InvalidCastException out of this method.
                        SPDatabaseServiceInstance di = (SPDatabaseServiceInstance)ins;
                        foreach (SPDatabase db in di.Databases)
                        {
                            _liSPD.Add(db);
                        }
                    }
                }
                if (svc is SPWebService)
                {
                    SPWebService wsvc = (SPWebService)svc;
                    // Administration web applications are cached too; the topology writers skip
                    // them later by testing IsAdministrationWebApplication.
                    foreach (SPWebApplication wa in wsvc.WebApplications)
                    {
                        _liWAs.Add(wa);
                    }
                }
            }
        }

        
        /// <summary>
        /// Gets the SPDatabase for given Guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private SPDatabase GetSPDatabase(Guid guid)
        {
            // Searches only the cache, so GetDatabases must have run first. An unknown ID returns
            // null, and the callers dereference the result inside try blocks, so a miss becomes
            // whatever their catch does: a dropped XML element or a failed INI call.
            foreach (SPDatabase db in _liSPD)
            {
                if (db.Id.CompareTo(guid) == 0)
                {
                    return db;
                }
            }
            return null;
        }

        /// <summary>
        /// Get WebApplication for the given Guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private SPWebApplication GetSPWebApplication(Guid guid)
        {
            // Cache-only search like GetSPDatabase, with the same need for GetDatabases to run
            // first and the same null result on a miss.
            foreach (SPWebApplication wa in _liWAs)
            {
                if (wa.Id.CompareTo(guid) == 0)
                {
                    return wa;
                }
            }
            return null;
        }

        /// <summary>
        /// Same as above but using WA name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private SPWebApplication GetSPWebApplication(string name)
        {
            // Unlike the Guid overload, this one reads the live farm rather than the cache, so it
            // works without GetDatabases; the first non-administration web application whose
            // default-zone URL or name matches wins.
            SPFarm local = SPFarm.Local;

            foreach (SPService svc in local.Services)
            {
                if (svc is SPWebService)
                {
                    SPWebService wsvc = (SPWebService)svc;
                    foreach (SPWebApplication wa in wsvc.WebApplications)
                    {
                        if (!wa.IsAdministrationWebApplication)
                        {
                            if ((String.Compare(wa.GetResponseUri(SPUrlZone.Default).ToString(), name, true) == 0) ||
                                (String.Compare(wa.Name, name, true) == 0))
                            {
                                return wa;
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same as above but using SPSite
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private SPSite GetSPSite(Guid guid)
        {
            SPSiteCollection siteCollection;
            // Scans every site collection of every cached web application until the ID matches, so
            // the cost grows with the total number of site collections in the farm; null comes
            // back when nothing matches.
            foreach (SPWebApplication wa in _liWAs)
            {
                siteCollection = wa.Sites;
                foreach (SPSite site in siteCollection)
                {
                    if (site.ID.CompareTo(guid) == 0)
                    {
                        return site;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the value of a property, including non-public ones, by name
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private object GetPrivatePropertyValue(object instance, string name)
        {
            // Property counterpart of GetPrivateFieldValue: public or non-public instance
            // properties, exact name, and a null PropertyInfo throws on the next line when the
            // name is not found.
            Type type = instance.GetType();
            System.Reflection.PropertyInfo field = type.GetProperty(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            return field.GetValue(instance, null);
        }

        private string CheckAndEditConnectionString(string strConnectionString, string strServerName)
        {
            // Rewrites the server key of a semicolon-separated connection string to strServerName.
            // The whole input is lowercased first, so a rebuilt result is lowercase except the new
            // server name. Example: "Server=SQL1;Database=Cfg" with server "SQL2" yields
            // "server=SQL2;database=cfg"; with server "sql1" the input comes back unchanged.
            string strLowerConnectString = strConnectionString.ToLower();
            string[] values = null;
            char[] param = { ';' };
            string strNewConnectString = "";
            try
            {
                values = strLowerConnectString.Split(param);
                foreach (string val in values)
                {
                    int result = 0;
                    // A part without '=' (such as the empty part after a trailing semicolon) is
                    // dropped. The value is everything after the first '=', so a value that itself
                    // holds '=' stays whole.
                    result = val.IndexOf("=");
                    if (result > -1)
                    {
                        string first = val.Substring(0, result);
                        int index = ++result;
                        string second = val.Substring(index);
                        // The server key may appear anywhere in the input. The server branch
                        // appends, so keys gathered before it are kept.
                        if (first == "server")
                        {
                            // The server comparison ignores case because both sides are lowercase;
                            // a match returns the caller's original text, keeping its original
                            // casing.
                            if (second == strServerName.ToLower())
                            {
                                return strConnectionString;
                            }
                            else
                            {
                                second = strServerName;
                                strNewConnectString = strNewConnectString + String.Format(strNewConnectString == "" ? "{0}={1}" : ";{0}={1}", first, second);
                            }
                        }
                        else
                        {
                            // Every other key is appended with a leading semicolon, so when no
                            // server key appears at all the rebuilt string begins with ';'.
                            strNewConnectString = strNewConnectString + String.Format(";{0}={1}", first, second);
                        }
                    }
                }
                // An input with no key=value part leaves the builder empty, and the original
                // string is returned.
                if (strNewConnectString != "")
                {
                    return strNewConnectString;
                }
                return strConnectionString;
            }
            catch (Exception )
            {
                // A failure inside the loop, such as a null strServerName at ToLower, returns the
                // input unedited.
                return strConnectionString;
            }
        }

        public int GetEntityCount(SPBackupRestoreObjectCollection collection, string entityType, ref String errExceptionMsg)
        {
            // Counts collection entries whose IBackupRestore string form contains entityType as a
            // substring, so any type name that merely includes the text also counts. On an
            // exception, the count reached so far is returned and the message is set.
            int count = 0;
            try
            {
                foreach (SPBackupRestoreObject obj in collection)
                {
                    IBackupRestore IBRobj = obj.IBackupRestore;
                    if (IBRobj.ToString().Contains(entityType))
                    {
                        count++;
                    }
                }
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
            }

            return count;
        }

        public int GetXmlMOSSTopology(string xmlFile, string agentDir, ref String errExceptionMsg)
        {
            // Maps each SSP web application's default-zone URL to its SSP name, so the web
            // application pass below can tag matching web applications with SSPName.
            Hashtable sspNames = new Hashtable();

            bool useOfficeServerDll = false;
            string officeServerPath = null, pathName = null;
            // pathName is this assembly's folder with a trailing backslash, where Process looks
            // for its helper assembly; when the search assembly cannot load it stays null and
            // every Process call below is skipped.
            if (loadOfficeServerSearchDll())
            {
                useOfficeServerDll = true;
                officeServerPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                pathName = officeServerPath.Substring(0, officeServerPath.LastIndexOf('\\') + 1);
            }

            // A null or empty path returns -1 before any file or farm work.
            if (xmlFile == null || (xmlFile.Length < 1))
            {
                errExceptionMsg = "Invalid xml file name";
                return -1;
            }
            /*Delete old temp topology files*/
            if (File.Exists(xmlFile))
            {
                try
                {
                    File.Delete(xmlFile);
                }
                catch (Exception exception)
                {
                    // Known file errors become -1 with a message; any other exception propagates
                    // to the caller unhandled.
                    if ((exception is FileNotFoundException) || (exception is UnauthorizedAccessException) || (exception is IOException))
                    {
                        errExceptionMsg = "Delete Exception: " + exception.ToString();
                        return -1;
                    }
                    throw;
                }
            }
            FileStream stream = null;
            try
            {
                stream = new FileStream(xmlFile, FileMode.OpenOrCreate);
            }
            catch (Exception exception2)
            {
                // The same split as the delete: expected open failures return -1, anything else
                // propagates.
                if ((((exception2 is ArgumentException) || (exception2 is UnauthorizedAccessException)) || ((exception2 is DirectoryNotFoundException) || (exception2 is System.Security.SecurityException))) || (exception2 is IOException))
                {
                    errExceptionMsg = "Stream Exception: " + exception2.ToString();
                    return -1;
                }
                throw;
            }
            if (stream == null)
            {
                errExceptionMsg = "Failed to open stream";
                return -1;
            }
            try
            {
                // Backup settings for a full backup rooted at agentDir are used only to build the
                // object tree; the code treats the first returned item as the root whose children
                // are walked.
                SPBackupSettings backupSettings = SPBackupRestoreSettings.GetBackupSettings(agentDir, "full");
                backupSettings.IsVerbose = true;


                Guid backupRestoreId = SPBackupRestoreConsole.CreateBackupRestore(backupSettings);
                SPBackupRestoreObjectCollection backupRestoreObjects = SPBackupRestoreConsole.FindItems(backupRestoreId, null);
                if (backupRestoreObjects.Count == 0)
                {
                    errExceptionMsg = "No backup items found";
                    // Returning inside this try still runs the finally, which closes the stream
                    // and leaves an empty file.
                    return -1;
                }


                /*Fetch Index information using Microsoft.Offics.Search Dlls*/
                if (useOfficeServerDll)
                {
                    // pValue is the external method's argument list; reflection copies values of
                    // ref or out parameters back into the array, which is why pValue[0] is read
                    // back as the new index map and pValue[1] holds the called method's own
                    // message on failure.
                    object[] pValue = new object[2];
                    pValue[0] = _liIndexInfo;
                    pValue[1] = errExceptionMsg;
                    if (Convert.ToInt32(Process(pathName, "GetIndexLocations", pValue, ref errExceptionMsg)) == 0)
                    {
                        _liIndexInfo = (Dictionary<string, SearchApplicationInformation>)pValue[0];
                    }
                    else
                    {
                        errExceptionMsg += "Failed to Fetch Index Locations using Office Server Search";
                        errExceptionMsg += Convert.ToString(pValue[1]);
                    }
                }

                /*MOSS Topology as horizontal*/
                GetDatabases();
                SharepointXmlEntities.SharePointEntities spe = new SharepointXmlEntities.SharePointEntities();
                spe.SPVersion = 103;
                spe.DisplayVersionName = "";
                SPBackupRestoreObject obja = backupRestoreObjects[0];
                // SPVersion ends as 102, the value that is serialized.
                spe.SPVersion = 102;

                List<SharepointXmlEntities.SharedServiceProvider> liSSP = new List<SharepointXmlEntities.SharedServiceProvider>();
                // Each child of the root is classified by the text of its IBackupRestore: shared
                // resource providers become SSP entries, and a search-service child produces the
                // SPSearch element.
                foreach (SPBackupRestoreObject sspbro in obja.Children)
                {
                    IBackupRestore ibacko = sspbro.IBackupRestore;
                    if (ibacko.ToString().Contains("SharedResourceProvider"))
                    {
                        SharepointXmlEntities.SharedServiceProvider singleSSP = new SharepointXmlEntities.SharedServiceProvider();
                        singleSSP.Name = sspbro.Name;
                        singleSSP.ID = sspbro.Id.ToString();

                        // Each SSP child has its own try, so a failed lookup or cache miss drops
                        // only that child's element while the SSP itself is still added to the
                        // list.
                        foreach (SPBackupRestoreObject spbacko in sspbro.Children)
                        {
                            try
                            {
                                IBackupRestore ibackoo = spbacko.IBackupRestore;
                                if (ibackoo.ToString().Contains("SharedDatabase"))
                                {
                                    SPDatabase db = GetSPDatabase(spbacko.Id);

                                    // Only one SSP database is kept: a second SharedDatabase child
                                    // would replace this array. Its ID goes into _liCDIDs so the
                                    // final pass does not report it again.
                                    singleSSP.SharedServiceProviderDatabase = new SharepointXmlEntities.Database[1];
                                    singleSSP.SharedServiceProviderDatabase[0] = new SharepointXmlEntities.Database();
                                    singleSSP.SharedServiceProviderDatabase[0].ConnectionString = CheckAndEditConnectionString(db.DatabaseConnectionString, db.ServiceInstance.DisplayName);
                                    singleSSP.SharedServiceProviderDatabase[0].ID = spbacko.Id.ToString();
                                    _liCDIDs.Add(db.Id.ToString());
                                }
                                else if (ibackoo.ToString().Contains("SPWebApplication"))
                                {
                                    SPWebApplication wa = GetSPWebApplication(spbacko.Id);
                                    // Hashtable.Add throws on a repeated URL; the catch then drops
                                    // the rest of this child, including its prefixes and content
                                    // databases.
                                    sspNames.Add(wa.GetResponseUri(SPUrlZone.Default).ToString(), singleSSP.Name);

                                    singleSSP.SSPWebApplication = new SharepointXmlEntities.SSPWebApplication[1];
                                    singleSSP.SSPWebApplication[0] = new SharepointXmlEntities.SSPWebApplication();
                                    singleSSP.SSPWebApplication[0].Name = wa.Name;
                                    singleSSP.SSPWebApplication[0].ID = wa.Id.ToString();
                                    singleSSP.SSPWebApplication[0].VirtualServerURL = wa.GetResponseUri(SPUrlZone.Default).ToString();
                                    // Prefix types are stored as the integer value of
                                    // SPPrefixType, the same form AddWssWebAppContentDbToConfigDb
                                    // casts back.
                                    int numPrefixes = wa.Prefixes.Count;
                                    singleSSP.PrefixList = new SharepointXmlEntities.PrefixType[numPrefixes];
                                    for (int iloop = 0; iloop < numPrefixes; iloop++)
                                    {
                                        singleSSP.PrefixList[iloop] = new SharepointXmlEntities.PrefixType();
                                        SPPrefix prefix = wa.Prefixes[iloop];
                                        int prefixType = (int)prefix.PrefixType;
                                        singleSSP.PrefixList[iloop].PrefixName = prefix.Name;
                                        singleSSP.PrefixList[iloop].type = prefixType;
                                    }
                                    int i = 0;
                                    // The array is sized by the child count; every child ID must
                                    // resolve to a cached content database, since a miss throws on
                                    // dereference and the catch leaves the remaining slots empty.
                                    singleSSP.SSPWebApplicationContentDatabase = new SharepointXmlEntities.WebApplicationContentDatabase[spbacko.Children.Count];
                                    foreach (SPBackupRestoreObject cdspbacko in spbacko.Children)
                                    {
                                        singleSSP.SSPWebApplicationContentDatabase[i] = new SharepointXmlEntities.WebApplicationContentDatabase();
                                        SPContentDatabase cdb = (SPContentDatabase)GetSPDatabase(cdspbacko.Id);
                                        // Content database strings use cdb.Server as the server
                                        // name, where other databases use the service instance's
                                        // display name.
                                        singleSSP.SSPWebApplicationContentDatabase[i].ConnectionString = CheckAndEditConnectionString(cdb.DatabaseConnectionString, cdb.Server);
                                        singleSSP.SSPWebApplicationContentDatabase[i].ID = cdb.Id.ToString();
                                        // Backslashes become forward slashes, so a named instance
                                        // SQL1\INST is written as SQL1/INST.
                                        singleSSP.SSPWebApplicationContentDatabase[i].ServerName = cdb.Server.Replace("\\", "/");
                                        singleSSP.SSPWebApplicationContentDatabase[i].DisplayName = cdb.DisplayName;
                                        singleSSP.SSPWebApplicationContentDatabase[i].WarningCount = cdb.WarningSiteCount;
                                        singleSSP.SSPWebApplicationContentDatabase[i].MaximumCount = cdb.MaximumSiteCount;
                                        i++;
                                        _liCDIDs.Add(cdb.Id.ToString());
                                    }
                                }
                                else if (ibackoo.ToString().Contains("SearchSharedApplication"))
                                {
                                    singleSSP.SearchSharedApplication = new SharepointXmlEntities.SearchSharedApplication[1];
                                    singleSSP.SearchSharedApplication[0] = new SharepointXmlEntities.SearchSharedApplication();
                                    singleSSP.SearchSharedApplication[0].Name = spbacko.Name;
                                    singleSSP.SearchSharedApplication[0].ID = spbacko.Id.ToString();
                                    int i = 0;
                                    singleSSP.SearchSharedDatabase = new SharepointXmlEntities.Database[spbacko.Children.Count];
                                    foreach (SPBackupRestoreObject cdspbacko in spbacko.Children)
                                    {
                                        singleSSP.SearchSharedDatabase[i] = new SharepointXmlEntities.Database();
                                        SPDatabase cdb = GetSPDatabase(cdspbacko.Id);
                                        // Search databases take the ID of the backup child, not of
                                        // the SPDatabase, and are not added to _liCDIDs.
                                        singleSSP.SearchSharedDatabase[i].ConnectionString = CheckAndEditConnectionString(cdb.DatabaseConnectionString, cdb.ServiceInstance.DisplayName);
                                        singleSSP.SearchSharedDatabase[i].ID = cdspbacko.Id.ToString();
                                        i++;
                                    }

                                    if (useOfficeServerDll)
                                    {
                                        // The helper turns the SSP name into a search context
                                        // name, which is then looked up in the index map. A
                                        // missing key throws KeyNotFoundException and is caught,
                                        // so the SSP simply gets no SearchApplication element.
                                        string sspName = null;
                                        object[] pValue = new object[3];
                                        pValue[0] = sspbro.Name;
                                        pValue[1] = sspName;
                                        pValue[2] = errExceptionMsg;
                                        if (Convert.ToInt32(Process(pathName, "GetSearchContextName", pValue, ref errExceptionMsg)) == 0)
                                        {
                                            sspName = Convert.ToString(pValue[1]);
                                            try
                                            {
                                                SharepointXmlEntities.SearchApplicationInformation appInfo = _liIndexInfo[sspName];
                                                singleSSP.SearchApplication = new SharepointXmlEntities.SearchApplication[1];
                                                singleSSP.SearchApplication[0] = new SharepointXmlEntities.SearchApplication();
                                                singleSSP.SearchApplication[0].ID = appInfo.SearchAppGuid;
                                                singleSSP.SearchApplication[0].Location = appInfo.IndexLocation;
                                                singleSSP.SearchApplication[0].Server = appInfo.ServerName;
                                                singleSSP.SearchApplication[0].UNCLocation = GetPathInUNC(appInfo.IndexLocation, appInfo.ServerName);
                                                // Both paths continue to the next child, so the two
                                                // error appends below run only when the helper call
                                                // itself fails.
                                                continue;
                                            }
                                            catch (Exception)
                                            {
                                                continue;
                                            }
                                        }
                                        errExceptionMsg += "Failed to Fetch Search Context Name using Office Search Server";
                                        errExceptionMsg += Convert.ToString(pValue[2]);
                                    }
                                }
                                else if (ibackoo.ToString().Contains("ProjectPSISharedApplication"))
                                {
                                    
                                        // The Project administration assembly is loaded and a
                                        // ProjectSite instance created only to confirm the
                                        // assembly can be used; the instance is then replaced by
                                        // each child's own IBackupRestore object.
                                        int i = 0;
                                        bool proceed = false;
                                        object psiSite = null;

                                    /*Load the dll into memory*/
                                        try
                                        {
                                            string psiSiteLoc = "Microsoft.Office.Project.Server.Administration, Version=12.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c";
                                            Assembly admAssemble = Assembly.Load(psiSiteLoc);
                                            Type psiSiteType = admAssemble.GetType("Microsoft.Office.Project.Server.Administration.ProjectSite", true, true);
                                            psiSite = Activator.CreateInstance(psiSiteType);
                                            proceed = true;
                                        }
                                        catch (Exception ex)
                                        {
                                            // A load failure replaces errExceptionMsg and leaves
                                            // this SSP without Project entries.
                                            errExceptionMsg = ex.Message;
                                        }
                                        if (proceed)
                                        {
                                            sspProjectSiteList.Clear();
                                            foreach (SPBackupRestoreObject ipbackoo in spbacko.Children)
                                            {
                                                SharepointXmlEntities.ProjectServerSite pps = new SharepointXmlEntities.ProjectServerSite();
                                                try
                                                {
                                                    // Values are read by reflection from the child
                                                    // object: the admin name, the site ID (resolved to a
                                                    // URL through GetSPSite) and four databases. Any
                                                    // failure skips only this site and replaces
                                                    // errExceptionMsg with the message and stack trace.
                                                    psiSite = ipbackoo.IBackupRestore;
                                                    pps.adminAccount = GetPrivatePropertyValue(psiSite, "AdminName").ToString();
                                                    Guid siteGuid = (Guid)GetPrivatePropertyValue(psiSite, "SiteId");
                                                    SPSite site = GetSPSite(siteGuid);
                                                    pps.siteUrl = site.Url;

                                                    SPDatabase pubdb = (SPDatabase)GetPrivatePropertyValue(psiSite, "PublishedDatabase");
                                                    pps.ProjectServerPublishedDatabase = new SharepointXmlEntities.Database();
                                                    pps.ProjectServerPublishedDatabase.ConnectionString = CheckAndEditConnectionString(pubdb.DatabaseConnectionString, pubdb.ServiceInstance.DisplayName);
                                                    pps.ProjectServerPublishedDatabase.ID = pubdb.Id.ToString();
                                                    pubdb = (SPDatabase)GetPrivatePropertyValue(psiSite, "WorkingDatabase");
                                                    pps.ProjectServerDraftDatabase = new SharepointXmlEntities.Database();
                                                    pps.ProjectServerDraftDatabase.ConnectionString = CheckAndEditConnectionString(pubdb.DatabaseConnectionString, pubdb.ServiceInstance.DisplayName);
                                                    pps.ProjectServerDraftDatabase.ID = pubdb.Id.ToString();
                                                    pubdb = (SPDatabase)GetPrivatePropertyValue(psiSite, "VersionsDatabase");
                                                    pps.ProjectServerArchivedDatabase = new SharepointXmlEntities.Database();
                                                    pps.ProjectServerArchivedDatabase.ConnectionString = CheckAndEditConnectionString(pubdb.DatabaseConnectionString, pubdb.ServiceInstance.DisplayName);
                                                    pps.ProjectServerArchivedDatabase.ID = pubdb.Id.ToString();
                                                    // primaryDbServer is taken from the versions
                                                    // database, the third one read.
                                                    pps.primaryDbServer = pubdb.Server.Name;
                                                    pubdb = (SPDatabase)GetPrivatePropertyValue(psiSite, "ReportingDatabase");
                                                    pps.ProjectServerReportingDatabase = new SharepointXmlEntities.Database();
                                                    pps.ProjectServerReportingDatabase.ConnectionString = CheckAndEditConnectionString(pubdb.DatabaseConnectionString, pubdb.ServiceInstance.DisplayName);
                                                    pps.ProjectServerReportingDatabase.ID = pubdb.Id.ToString();
                                                    pps.SSPName = sspbro.Name;
                                                    // sspProjectSiteList is a field that is cleared
                                                    // for each SSP, so it holds only the Project
                                                    // sites of this SSP.
                                                    sspProjectSiteList.Add(pps);
                                                }
                                                catch (Exception Exs)
                                                {
                                                    errExceptionMsg = Exs.Message;
                                                    errExceptionMsg = errExceptionMsg + Exs.StackTrace;
                                                }

                                                i++;
                                            }
                                            if (sspProjectSiteList.Count > 0)
                                            {
                                                // ToArray copies the list, so clearing it for the
                                                // next Project child does not alter this SSP's
                                                // array.
                                                singleSSP.ProjectServerApplication = sspProjectSiteList.ToArray();
                                            }
                                        }
                                    }
                            }
                            catch
                            {
                                /*In case of exceptions while reflection, just ignore databases*/
                            }
                        }
                        liSSP.Add(singleSSP);
                    }
                    // Tested separately from the SSP check; the first online server whose search
                    // instance reports role IndexQuery supplies the SPSearch element and ends the
                    // loop.
                    if (ibacko.ToString().Contains("SPSearchService"))
                    {
                        foreach (SPServer srvr in SPFarm.Local.Servers)
                        {
                            try
                            {
                                SPSearchServiceInstance searchService = srvr.ServiceInstances.GetValue<SPSearchServiceInstance>();
                                if (searchService == null || searchService.Status != SPObjectStatus.Online)
                                    continue;
                                // The element is created before the role test, so when no online
                                // server has that role, the element made for the last online
                                // server stays with an empty database entry.
                                spe.SPSearch = new SharepointXmlEntities.SPSearch[1];
                                spe.SPSearch[0] = new SharepointXmlEntities.SPSearch();
                                spe.SPSearch[0].SearchDatabase = new SharepointXmlEntities.Database[1];
                                spe.SPSearch[0].SearchDatabase[0] = new SharepointXmlEntities.Database();
                                string role = null;
                                try
                                {
                                    // A missing Role property leaves role null, and the server is
                                    // passed over.
                                    role = GetPrivatePropertyValue(searchService, "Role").ToString();
                                }
                                catch
                                {
                                    /*Some property might not exist*/
                                }
                                if (role != null && role.ToString().CompareTo("IndexQuery") == 0)
                                {
                                    string connectionString = GetPrivatePropertyValue(searchService, "SearchDatabaseConnectionString").ToString();

                                    SPDatabase dbt = (SPDatabase)GetPrivatePropertyValue(searchService, "SearchDatabase");
                                    spe.SPSearch[0].SearchDatabase[0].ConnectionString = CheckAndEditConnectionString(connectionString, dbt.ServiceInstance.DisplayName);
                                    


                                    string appName = GetPrivatePropertyValue(searchService, "ApplicationName").ToString();

                                    spe.SPSearch[0].SearchDatabase[0].ID = appName;
                                    // The index path is the instance's index location joined with
                                    // the application name, so C:\Index and App give C:\Index\App,
                                    // and its UNC form names the search instance's server.
                                    string indexPath = System.IO.Path.Combine(searchService.IndexLocation, appName);
                                    spe.SPSearch[0].IndexLocation = indexPath;
                                    spe.SPSearch[0].IndexUNCLocation = GetPathInUNC(indexPath, searchService.Server.Name);
                                    spe.SPSearch[0].ServerName = srvr.Name;
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                if (liSSP.Count > 0)
                {
                    // The SSP array is set only when at least one SSP was found; otherwise the
                    // property keeps its default.
                    spe.SharedServiceProvider=liSSP.ToArray();
                }

                int j = 0;
                // The array has one slot per cached web application, administration ones included,
                // and j advances only after a web application is fully written; an exception
                // leaves j unchanged, so the next web application reuses that slot.
                spe.WindowsSharePointServicesWebApplication = new SharepointXmlEntities.WindowsSharePointServicesWebApplication[_liWAs.Count];
                foreach (SPWebApplication wai in _liWAs)
                {
                    try
                    {
                        if (wai.IsAdministrationWebApplication)
                        {
                            continue; /*Just ignore*/
                        }
                        
                        spe.WindowsSharePointServicesWebApplication[j] = new SharepointXmlEntities.WindowsSharePointServicesWebApplication();
                        spe.WindowsSharePointServicesWebApplication[j].Name = ((wai.IsAdministrationWebApplication) ? "Central Administration" : wai.Name);
                        spe.WindowsSharePointServicesWebApplication[j].ID = wai.Id.ToString();
                        spe.WindowsSharePointServicesWebApplication[j].VirtualServerURL = wai.GetResponseUri(SPUrlZone.Default).ToString();
                        spe.WindowsSharePointServicesWebApplication[j].ApplicationPoolID = wai.ApplicationPool.Id.ToString();
                        spe.WindowsSharePointServicesWebApplication[j].ApplicationPoolName = wai.ApplicationPool.Name;

                        // Tags the web application with the SSP whose web application had the same
                        // default URL.
                        if (sspNames.ContainsKey(spe.WindowsSharePointServicesWebApplication[j].VirtualServerURL))
                        {
                            spe.WindowsSharePointServicesWebApplication[j].SSPName = new string[1];
                            spe.WindowsSharePointServicesWebApplication[j].SSPName[0] = (string)sspNames[spe.WindowsSharePointServicesWebApplication[j].VirtualServerURL];
                        }
                        int numPrefixes = wai.Prefixes.Count;
                        spe.WindowsSharePointServicesWebApplication[j].PrefixList = new SharepointXmlEntities.PrefixType[numPrefixes];
                        for (int iloop = 0; iloop < numPrefixes; iloop++)
                        {
                            SPPrefix prefix = wai.Prefixes[iloop];
                            int prefixType = (int)prefix.PrefixType;
                            spe.WindowsSharePointServicesWebApplication[j].PrefixList[iloop] = new SharepointXmlEntities.PrefixType();
                            spe.WindowsSharePointServicesWebApplication[j].PrefixList[iloop].PrefixName = prefix.Name;
                            spe.WindowsSharePointServicesWebApplication[j].PrefixList[iloop].type = prefixType;
                        }
                        int i = 0;
                        // Content databases come straight from the web application here, not from
                        // the backup tree, and each ID joins _liCDIDs.
                        spe.WindowsSharePointServicesWebApplication[j].WSSWebApplicationContentDatabase = new SharepointXmlEntities.WebApplicationContentDatabase[wai.ContentDatabases.Count];
                        foreach (SPContentDatabase cdb in wai.ContentDatabases)
                        {
                            spe.WindowsSharePointServicesWebApplication[j].WSSWebApplicationContentDatabase[i] = new SharepointXmlEntities.WebApplicationContentDatabase();
                            spe.WindowsSharePointServicesWebApplication[j].WSSWebApplicationContentDatabase[i].ConnectionString = CheckAndEditConnectionString(cdb.DatabaseConnectionString, cdb.Server);
                            spe.WindowsSharePointServicesWebApplication[j].WSSWebApplicationContentDatabase[i].ID = cdb.Id.ToString();
                            spe.WindowsSharePointServicesWebApplication[j].WSSWebApplicationContentDatabase[i].ServerName = cdb.Server.Replace("\\", "/");
                            spe.WindowsSharePointServicesWebApplication[j].WSSWebApplicationContentDatabase[i].DisplayName = cdb.DisplayName;
                            spe.WindowsSharePointServicesWebApplication[j].WSSWebApplicationContentDatabase[i].WarningCount = cdb.WarningSiteCount;
                            spe.WindowsSharePointServicesWebApplication[j].WSSWebApplicationContentDatabase[i].MaximumCount = cdb.MaximumSiteCount;
                            i++;
                            _liCDIDs.Add(cdb.Id.ToString());
                        }
                        j++;
                    }
                    catch
                    {
                        continue;
                    }
                }

                j = 0;
                // Same slotting as the web application pass: j moves only for non-administration
                // web applications that finish without error.
                spe.SiteCollection = new SharepointXmlEntities.SiteCollection[_liWAs.Count];
                foreach (SPWebApplication wai in _liWAs)
                {
                    try
                    {
                        if (wai.IsAdministrationWebApplication)
                        {
                            continue; /*Just ignore*/
                        }
                        SPSiteCollection siteCollection = wai.Sites;
                        int i = 0;
                        spe.SiteCollection[j] = new SharepointXmlEntities.SiteCollection();
                        // The Site array is sized by the full site count, while i advances only
                        // for sites that are kept.
                        spe.SiteCollection[j].Site = new SharepointXmlEntities.Site[wai.Sites.Count];
                        foreach (SPSite site in siteCollection)
                        using (site)
                        {
                            try
                            {
                                // A site whose root web has template ID 6221 or 40 is skipped
                                // unless that root web is at "/"; an error reading the root web is
                                // ignored and the site is kept.
                                if (site.RootWeb.WebTemplateId == 6221 || site.RootWeb.WebTemplateId == 40)
                                {
                                    if (site.RootWeb.ServerRelativeUrl != "/")
                                        continue;
                                }
                            }
                            catch
                            {
                            }
                            spe.SiteCollection[j].Site[i] = new SharepointXmlEntities.Site();
                            spe.SiteCollection[j].VirtualServerURL = wai.GetResponseUri(SPUrlZone.Default).ToString();
                            spe.SiteCollection[j].Site[i].URL = site.Url;
                            spe.SiteCollection[j].Site[i].ID = site.ID.ToString();
                            spe.SiteCollection[j].Site[i].VirtualServerURL = wai.GetResponseUri(SPUrlZone.Default).ToString();
                            spe.SiteCollection[j].Site[i].WebApplicationName = wai.Name;
                            spe.SiteCollection[j].Site[i].WebApplicationID = wai.Id.ToString();
                            i++;
                        }
                        j++;
                    }
                    catch
                    {
                        continue;
                    }
                }

                // SiteExport is built only when the helper reports site export as enabled for the
                // instance in m_focus.
                if (SiteExportEnabled())
                {
                    j = 0;
                    spe.SiteExport = new SharepointXmlEntities.SiteExport[_liWAs.Count];
                    foreach (SPWebApplication wai in _liWAs)
                    {
                        try
                        {
                            if (wai.IsAdministrationWebApplication)
                            {
                                continue; /*Just ignore*/
                            }
                            SPSiteCollection siteCollection = wai.Sites;
                            int i = 0;
                            spe.SiteExport[j] = new SharepointXmlEntities.SiteExport();
                            List<SharepointXmlEntities.Site> exportSitesList = new List<SharepointXmlEntities.Site>();
                            foreach (SPSite site in siteCollection)
                            using (site)
                            {
                                try
                                {
                                    if (site.RootWeb.WebTemplateId == 6221 || site.RootWeb.WebTemplateId == 40)
                                    {
                                        if (site.RootWeb.ServerRelativeUrl != "/")
                                            continue;
                                    }
                                }
                                catch
                                {
                                }
                                // Lists every web in the site, root web included, as its own Site
                                // entry; each SPWeb is disposed right after its values are copied.
                                foreach (SPWeb web in site.AllWebs)
                                {
                                    Site exportSite = new Site();
                                    exportSite.VirtualServerURL = wai.GetResponseUri(SPUrlZone.Default).ToString();
                                    exportSite.URL = web.Url;
                                    exportSite.ID = web.ID.ToString();
                                    exportSite.VirtualServerURL = wai.GetResponseUri(SPUrlZone.Default).ToString();
                                    exportSite.WebApplicationName = wai.Name;
                                    exportSite.WebApplicationID = wai.Id.ToString();
                                    exportSitesList.Add(exportSite);
                                    i++;
                                    web.Dispose();
                                }
                            }
                            spe.SiteExport[j].Site = exportSitesList.ToArray();
                            j++;
                        }
                        catch
                        {
                            continue;
                        }
                    }
                }


                // Databases not already reported are classified by their runtime type name; a
                // later match replaces an earlier one, so at most one single sign-on and one
                // configuration database are written.
                foreach (SPDatabase db in _liSPD)
                {
                    try
                    {
                        if (!_liCDIDs.Contains(db.Id.ToString()))
                        {
                            string tname = db.GetType().ToString();

                            if (tname.Contains("SsoDatabase"))
                            {
                                spe.SingleSignOnDatabase = new SharepointXmlEntities.Database[1];
                                spe.SingleSignOnDatabase[0] = new SharepointXmlEntities.Database();
                                spe.SingleSignOnDatabase[0].ConnectionString = CheckAndEditConnectionString(db.DatabaseConnectionString, db.ServiceInstance.DisplayName);
                                spe.SingleSignOnDatabase[0].ID = db.Id.ToString();
                            }
                            if (tname.Contains("SPConfigurationDatabase"))
                            {
                                spe.ConfigurationDatabase = new SharepointXmlEntities.Database[1];
                                spe.ConfigurationDatabase[0] = new SharepointXmlEntities.Database();
                                spe.ConfigurationDatabase[0].ConnectionString = CheckAndEditConnectionString(db.DatabaseConnectionString, db.ServiceInstance.DisplayName);
                                spe.ConfigurationDatabase[0].ID = db.Id.ToString();
                            }
                        }
                    }

                    catch
                    {
                        /*Some databases may not have this, ignore*/
                    }
                }
                /**********************Search Global settings here********************************/
                if (useOfficeServerDll)
                {
                    // The whole entity object goes to the helper, which can fill the global search
                    // settings and hand back a replacement through pValue[0].
                    object[] pValue = new object[2];
                    pValue[0] = spe;
                    pValue[1] = errExceptionMsg;
                    if (Convert.ToInt32(Process(pathName, "GetGlobalSearchSettings", pValue, ref errExceptionMsg)) == 0)
                    {
                        spe = (SharepointXmlEntities.SharePointEntities)pValue[0];
                    }
                    else
                    {
                        errExceptionMsg += "Failed to Fetch Global Search Settings";
                        errExceptionMsg += Convert.ToString(pValue[1]);
                    }
                }

                // The serializer writes into the stream opened above; any failure in this try
                // returns -1 with the exception text, and the finally closes the stream on every
                // path.
                XmlSerializer serializer = new XmlSerializer(typeof(SharepointXmlEntities.SharePointEntities));
                serializer.Serialize(stream, spe);
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return 0;
        }
        /// <summary>
        /// Writes the farm topology INI file
        /// </summary>
        /// <param name="iniFile"></param>
        /// <param name="agentDir"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        [ComVisible(true)]
        public int GetTopology(string iniFile, string agentDir, ref String errExceptionMsg)
        {
            // Mirrors GetXmlMOSSTopology but writes INI sections as it goes. Lookups are not
            // wrapped per child here, so a missing database or web application fails the whole
            // call with -1 and leaves a partly written file.
            StreamWriter sw = null;
            try
            {
                bool useOfficeServerDll = false;
                string officeServerPath = null, pathName = null;
                if (loadOfficeServerSearchDll())
                {
                    useOfficeServerDll = true;
                    officeServerPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    pathName = officeServerPath.Substring(0, officeServerPath.LastIndexOf('\\') + 1);
                }
                if (File.Exists(iniFile))
                {
                    // Delete failures are not filtered here; any of them returns -1 through the
                    // outer catch.
                    File.Delete(iniFile);
                }
                // The file was just deleted, so the append-mode writer starts on an empty file; a
                // blank line is written before any section.
                sw = new StreamWriter(iniFile, true, Encoding.UTF8);
                sw.WriteLine("");
                SPBackupSettings backupSettings = SPBackupRestoreSettings.GetBackupSettings(agentDir, "full");
                backupSettings.IsVerbose = true;


                Guid backupRestoreId = SPBackupRestoreConsole.CreateBackupRestore(backupSettings);
                SPBackupRestoreObjectCollection backupRestoreObjects = SPBackupRestoreConsole.FindItems(backupRestoreId, null);
                if (backupRestoreObjects.Count == 0)
                {
                    errExceptionMsg = "No backup items found";
                    // The finally block closes the writer on this return.
                    return -1;
                }


                /*Fetch Index information using Microsoft.Offics.Search Dlls*/
                if (useOfficeServerDll)
                {
                    object[] pValue = new object[2];
                    pValue[0] = _liIndexInfo;
                    pValue[1] = errExceptionMsg;
                    if (Convert.ToInt32(Process(pathName, "GetIndexLocations", pValue, ref errExceptionMsg)) == 0)
                    {
                        _liIndexInfo = (Dictionary<string, SearchApplicationInformation>)pValue[0];
                    }
                    else
                    {
                        errExceptionMsg += "Failed to Fetch Index Locations using Office Server Search";
                        errExceptionMsg += Convert.ToString(pValue[1]);
                    }
                }

                /*MOSS Topology as horizontal*/
                GetDatabases();
                int iloop = 0;
                SPBackupRestoreObject obja = backupRestoreObjects[0];
                foreach (SPBackupRestoreObject sspbro in obja.Children)
                {
                    IBackupRestore ibacko = sspbro.IBackupRestore;
                    if (ibacko.ToString().Contains("SharedResourceProvider"))
                    {
                        // iloop counts SSP sections, numbered from 1 as [SharedServiceProvider_1],
                        // and is written as NumShareSericeProviders at the end.
                        iloop++;
                        sw.WriteLine("[SharedServiceProvider_" + iloop.ToString() + "]");
                        sw.WriteLine("SSP_Name={0}", sspbro.Name);
                        sw.WriteLine("SSP_ID={0}", sspbro.Id.ToString());

                        foreach (SPBackupRestoreObject spbacko in sspbro.Children)
                        {
                            IBackupRestore ibackoo = spbacko.IBackupRestore;
                            if (ibackoo.ToString().Contains("SharedDatabase"))
                            {
                                SPDatabase db = GetSPDatabase(spbacko.Id);
                                sw.WriteLine("SharedServiceProviderDatabase_ConnectionString={0}", CheckAndEditConnectionString(db.DatabaseConnectionString, db.ServiceInstance.DisplayName));
                                sw.WriteLine("SharedServiceProviderDatabase_ID={0}", spbacko.Id.ToString());
                                _liCDIDs.Add(db.Id.ToString());
                            }
                            else if (ibackoo.ToString().Contains("SPWebApplication"))
                            {
                                SPWebApplication wa = GetSPWebApplication(spbacko.Id);
                                sw.WriteLine("SSPWebApplication_Name={0}", wa.Name);
                                sw.WriteLine("SSPWebApplication_ID={0}", wa.Id.ToString());
                                sw.WriteLine("virtualserver_url={0}", wa.GetResponseUri(SPUrlZone.Default));
                                int numPrefixes = wa.Prefixes.Count;
                                sw.WriteLine("numprefixes=" + numPrefixes.ToString());
                                // Prefix keys run from 1 to numprefixes, so two prefixes give
                                // prefix_1_name, prefix_1_type, prefix_2_name and prefix_2_type;
                                // AddWssWebAppContentDbToConfigDb reads the same numbering back.
                                for (int iloop2 = 1; iloop2 <= numPrefixes; iloop2++)
                                {
                                    SPPrefix prefix = wa.Prefixes[iloop2 - 1];
                                    int prefixType = (int)prefix.PrefixType;
                                    sw.WriteLine("prefix_" + iloop2.ToString() + "_name=" + prefix.Name);
                                    sw.WriteLine("prefix_" + iloop2.ToString() + "_type=" + prefixType.ToString());
                                }
                                int i = 0;
                                foreach (SPBackupRestoreObject cdspbacko in spbacko.Children)
                                {
                                    // i is incremented before writing, so keys are numbered from 1
                                    // and its final value is the count written after the loop.
                                    i++;
                                    SPContentDatabase cdb = (SPContentDatabase)GetSPDatabase(cdspbacko.Id);
                                    sw.WriteLine("SSPWebApplication_ContentDatabase_{0}_ConnectionString={1}", i, CheckAndEditConnectionString(cdb.DatabaseConnectionString, cdb.Server));
                                    sw.WriteLine("SSPWebApplication_ContentDatabase_{0}_ID={1}", i, cdb.Id.ToString());
                                    sw.WriteLine("SSPWebApplication_ContentDatabase_{0}_ServerName={1}", i, cdb.Server.Replace("\\", "/"));
                                    sw.WriteLine("SSPWebApplication_ContentDatabase_{0}_DisplayName={1}", i, cdb.DisplayName);
                                    sw.WriteLine("SSPWebApplication_ContentDatabase_{0}_warningcount={1}", i, cdb.WarningSiteCount);
                                    sw.WriteLine("SSPWebApplication_ContentDatabase_{0}_maximumcount={1}", i, cdb.MaximumSiteCount);
                                    _liCDIDs.Add(cdb.Id.ToString());
                                }
                                sw.WriteLine("SSPWebApplication_NumContentDatabases={0}", i);
                            }
                            else if (ibackoo.ToString().Contains("SearchSharedApplication"))
                            {
                                sw.WriteLine("SearchSharedApplication_Name={0}", spbacko.Name);
                                sw.WriteLine("SearchSharedApplication_ID={0}", spbacko.Id.ToString());
                                int i = 0;
                                foreach (SPBackupRestoreObject cdspbacko in spbacko.Children)
                                {
                                    i++;
                                    SPDatabase cdb = GetSPDatabase(cdspbacko.Id);
                                    sw.WriteLine("SearchSharedDatabase_{0}_ConnectionString={1}", i, CheckAndEditConnectionString(cdb.DatabaseConnectionString, cdb.ServiceInstance.DisplayName));
                                    sw.WriteLine("SearchSharedDatabase_{0}_ID={1}", i, cdspbacko.Id.ToString());
                                }
                                sw.WriteLine("SearchSharedApplication_NumSearchSharedDatabases={0}", i);

                                if (useOfficeServerDll)
                                {
                                    string sspName = null;
                                    object[] pValue = new object[3];
                                    pValue[0] = sspbro.Name;
                                    pValue[1] = sspName;
                                    pValue[2] = errExceptionMsg;
                                    // Same context-name lookup as the XML writer: a missing map
                                    // entry only omits the SearchApplication keys, and the error
                                    // appends run only when the helper call fails.
                                    if (Convert.ToInt32(Process(pathName, "GetSearchContextName", pValue, ref errExceptionMsg)) == 0)
                                    {
                                        sspName = Convert.ToString(pValue[1]);
                                        try
                                        {
                                            SearchApplicationInformation appInfo = _liIndexInfo[sspName];
                                            sw.WriteLine("SearchApplication_ID={0}", appInfo.SearchAppGuid);
                                            sw.WriteLine("SearchApplication_Location={0}", appInfo.IndexLocation);
                                            sw.WriteLine("SearchApplication_Server={0}", appInfo.ServerName);
                                            sw.WriteLine("SearchApplication_UNC_Location={0}", GetPathInUNC(appInfo.IndexLocation, appInfo.ServerName));
                                            continue;
                                        }
                                        catch (Exception)
                                        {
                                            continue;
                                        }
                                    }
                                    errExceptionMsg += "Failed to Fetch Search Context Name using Office Search Server";
                                    errExceptionMsg += Convert.ToString(pValue[2]);
                                }
                            }
                        }
                    }
                    if (ibacko.ToString().Contains("SPSearchService"))
                    {
                        foreach (SPServer srvr in SPFarm.Local.Servers)
                        {
                            SPSearchServiceInstance searchService = srvr.ServiceInstances.GetValue<SPSearchServiceInstance>();
                            if (searchService == null || searchService.Status != SPObjectStatus.Online)
                                continue;
                            // Unlike the XML writer, the role read is not guarded, so a server
                            // whose search instance lacks the Role property fails the whole call
                            // with -1.
                            string role = GetPrivatePropertyValue(searchService, "Role").ToString();
                            if (role.ToString().CompareTo("IndexQuery") == 0)
                            {
                                // [SPSearch] is written only for the first online server with role
                                // IndexQuery, after which the loop ends.
                                sw.WriteLine("[SPSearch]");
                                string connectionString = GetPrivatePropertyValue(searchService, "SearchDatabaseConnectionString").ToString();

                                SPDatabase dbt = (SPDatabase)GetPrivatePropertyValue(searchService, "SearchDatabase");
                                sw.WriteLine("WSS_SearchDatabase_ConnectionString={0}", CheckAndEditConnectionString(connectionString, dbt.ServiceInstance.DisplayName));
                                string appName = GetPrivatePropertyValue(searchService, "ApplicationName").ToString();

                                sw.WriteLine("WSS_SearchDatabase_ID={0}", appName);
                                string indexPath = System.IO.Path.Combine(searchService.IndexLocation, appName);
                                sw.WriteLine("WSS_IndexLocation={0}", indexPath);
                                sw.WriteLine("WSS_Index_UNC_Location={0}", GetPathInUNC(indexPath, searchService.Server.Name));
                                sw.WriteLine("WSS_Server_Name={0}", srvr.Name);
                                break;
                            }

                        }
                    }
                }
                // j counts written web application sections, so its final value is the number of
                // non-administration web applications.
                int j = 0;
                foreach (SPWebApplication wai in _liWAs)
                {
                    if (wai.IsAdministrationWebApplication)
                    {
                        continue; /*Just ignore*/
                    }
                    j++;
                    sw.WriteLine("[WindowsSharePointServicesWebApplication_{0}]", j);
                    sw.WriteLine("WebApplication_Name={0}", wai.Name);
                    sw.WriteLine("WebApplication_ID={0}", wai.Id.ToString());
                    sw.WriteLine("virtualserver_url={0}", wai.GetResponseUri(SPUrlZone.Default));
                    sw.WriteLine("ApplicationPool_ID={0}", wai.ApplicationPool.Id.ToString());
                    sw.WriteLine("ApplicationPool_Name={0}", wai.ApplicationPool.Name);
                    int numPrefixes = wai.Prefixes.Count;
                    sw.WriteLine("numprefixes=" + numPrefixes.ToString());
                    for (int iloop2 = 1; iloop2 <= numPrefixes; iloop2++)
                    {
                        SPPrefix prefix = wai.Prefixes[iloop2 - 1];
                        int prefixType = (int)prefix.PrefixType;
                        sw.WriteLine("prefix_" + iloop2.ToString() + "_name=" + prefix.Name);
                        sw.WriteLine("prefix_" + iloop2.ToString() + "_type=" + prefixType.ToString());
                    }
                    int i = 0;
                    foreach (SPContentDatabase cdb in wai.ContentDatabases)
                    {
                        i++;
                        sw.WriteLine("WSSWebApplication_ContentDatabase_{0}_ConnectionString={1}", i, CheckAndEditConnectionString(cdb.DatabaseConnectionString, cdb.Server));
                        sw.WriteLine("WSSWebApplication_ContentDatabase_{0}_ID={1}", i, cdb.Id.ToString());
                        sw.WriteLine("WSSWebApplication_ContentDatabase_{0}_ServerName={1}", i, cdb.Server.Replace("\\", "/"));
                        sw.WriteLine("WSSWebApplication_ContentDatabase_{0}_DisplayName={1}", i, cdb.DisplayName);
                        sw.WriteLine("WSSWebApplication_ContentDatabase_{0}_warningcount={1}", i, cdb.WarningSiteCount);
                        sw.WriteLine("WSSWebApplication_ContentDatabase_{0}_maximumcount={1}", i, cdb.MaximumSiteCount);
                        _liCDIDs.Add(cdb.Id.ToString());

                    }
                    sw.WriteLine("WebApplication_NumContentDatabases={0}", i);
                }

                // flag numbers site collection sections from 1 and ends as their total; no
                // template filter applies here, unlike the XML writer.
                long flag = 0;
                foreach (SPWebApplication wai in _liWAs)
                {
                    if (!wai.IsAdministrationWebApplication)
                    {
                        SPSiteCollection siteCollection = wai.Sites;
                        foreach (SPSite site in siteCollection)
                        using (site)
                        {
                            flag++;
                            sw.WriteLine("[SiteCollection_{0}]", flag);
                            sw.WriteLine("url={0}", site.Url);
                            sw.WriteLine("id={0}", site.ID.ToString());

                            sw.WriteLine("virtualserver_url={0}", wai.GetResponseUri(SPUrlZone.Default));
                            sw.WriteLine("WebApplication_Name={0}", wai.Name);
                            sw.WriteLine("WebApplication_ID={0}", wai.Id.ToString());
                        }
                    }
                }
                foreach (SPDatabase db in _liSPD)
                {
                    if (!_liCDIDs.Contains(db.Id.ToString()))
                    {
                        // Filters on the TypeName text rather than the runtime type: a database is
                        // written when its TypeName contains "Single Sign-on Database", holds
                        // neither configuration wording and the database exists. Configuration
                        // databases are not written to this file.
                        if (!db.TypeName.Contains("SPConfigurationDatabase") && !db.TypeName.Contains("Configuration Database") && db.TypeName.Contains("Single Sign-on Database") && db.Exists)
                        {
                            sw.WriteLine("[SingleSignOn Database]");
                            sw.WriteLine("SingleSignOnDatabase_ConnectionString={0}", CheckAndEditConnectionString(db.DatabaseConnectionString, db.ServiceInstance.DisplayName));
                            sw.WriteLine("SingleSignOnDatabase_ID={0}", db.Id.ToString());
                        }
                    }
                }

                /**********************Search Global settings here********************************/

                if (useOfficeServerDll)
                {
                    object[] pValue = new object[2];
                    // The writer itself is passed so the helper can append global search sections;
                    // if the helper hands back a different writer in pValue[0], the remaining
                    // lines go there.
                    pValue[0] = sw;
                    pValue[1] = errExceptionMsg;
                    if (Convert.ToInt32(Process(pathName, "GetGlobalSearchSettings", pValue, ref errExceptionMsg)) == 0)
                    {
                        sw = (StreamWriter)pValue[0];
                    }
                    else
                    {
                        errExceptionMsg += "Failed to Fetch Global Search Settings";
                        errExceptionMsg += Convert.ToString(pValue[1]);
                    }
                }



                // The [Topology] section comes last and carries the counts gathered above; for
                // example 2 SSPs, 3 web applications and 10 site collections give
                // NumShareSericeProviders=2, NumWindowsSharePointServicesWebApplications=3 and
                // NumSiteCollection=10.
                sw.WriteLine("[Topology]");
                sw.WriteLine("FarmName={0}", SPFarm.Local.Name);
                sw.WriteLine("NumShareSericeProviders={0}", iloop);
                sw.WriteLine("NumWindowsSharePointServicesWebApplications={0}", j);
                sw.WriteLine("NumSiteCollection={0}", flag);
                sw.Flush();
                sw.Close();


            }

            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            finally
            {
                // The finally also closes the writer on the early return and when an exception
                // leaves the try.
                if (sw != null) sw.Close();
            }
            return 0;
        }
        /// <summary>
        /// Backs up a site collection to a file
        /// </summary>
        /// <param name="WebApplicationName"></param>
        /// <param name="siteUrl"></param>
        /// <param name="backupFile"></param>
        /// <returns></returns>
        public int BackupSite(string WebApplicationName, string siteUrl, string backupFile, ref long size, ref String errExceptionMsg)
        {
            try
            {
                // The web application is found by name or default URL through the live-farm
                // overload, so no cache refresh is needed.
                SPWebApplication webApp = GetSPWebApplication(WebApplicationName);
                if (webApp == null)
                {
                    errExceptionMsg = String.Format("Cannot find WebApplication '{0}' in the local farm.",
                        WebApplicationName);
                    return -1;
                }
                try
                {
                    // The storage figure is best effort: when the site is not found or its usage
                    // cannot be read, size keeps the caller's value and the backup still runs.
                    size = webApp.Sites[siteUrl].Usage.Storage;
                }
                catch (Exception)
                {
                }
                // The true argument overwrites an existing backup file; any backup error returns
                // -1 with the exception text.
                webApp.Sites.Backup(siteUrl, backupFile, true);
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Retrieves whether the Web Application is HostHeaderIsSiteName
        /// </summary>
        /// <param name="WebApplicationName"></param>
        /// <param name="siteUrl"></param>
        /// <returns></returns>
        public bool GetHostHeaderEnabled(string WebApplicationName, string siteUrl, ref bool hostHeaderEnabled, ref String errExceptionMsg)
        {
            // Returns true only when the flag was read; hostHeaderEnabled is left as passed in on
            // every failure. RestoreSite takes the same flag as its hostHeaderEnabled argument.
            bool retVal = true;
            try
            {
                SPWebApplication webApp = GetSPWebApplication(WebApplicationName);
                if (webApp == null)
                {
                    errExceptionMsg = String.Format("Cannot find WebApplication '{0}' in the local farm.",
                        WebApplicationName);
                    return false;
                }
                hostHeaderEnabled = webApp.Sites[siteUrl].HostHeaderIsSiteName;
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Restores a site collection from a backup file
        /// </summary>
        /// <param name="siteUrl"></param>
        /// <param name="WebApplicationName"></param>
        /// <param name="restoreFromFile"></param>
        /// <param name="szOverwriteDestSite">"0" of NO , "1" for YES</param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int RestoreSite(string siteUrl, string WebApplicationName, string restoreFromFile, string szOverwriteDestSite, bool hostHeaderEnabled, ref String errExceptionMsg)
        {
            try
            {
                SPWebApplication webApp = GetSPWebApplication(WebApplicationName);

                if (webApp == null)
                {
                    errExceptionMsg = String.Format("Cannot find WebApplication '{0}' in the local farm.",
                        WebApplicationName);
                    return -1;
                }
                // Only the exact string "1" overwrites an existing site at siteUrl; any other
                // value, null included, restores without overwrite.
                if (szOverwriteDestSite == "1")
                {

                    webApp.Sites.Restore(siteUrl, restoreFromFile, true, hostHeaderEnabled);
                }
                else
                {
                    webApp.Sites.Restore(siteUrl, restoreFromFile, false, hostHeaderEnabled);
                }
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Associates Configuration DB
        /// </summary>
        /// <param name="DbConnectionString"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int RestoreConfigurationDb(string DbConnectionString, ref String errExceptionMsg)
        {
            try
            {

                // Opens the farm whose configuration database the connection string names, then
                // joins this server to it; a failure in either step returns -1 with the exception
                // text.
                SPFarm oFarm = SPFarm.Open(DbConnectionString);
                oFarm.Join();
            }

            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Creats new or Extend an existing Web Application creates and add content database
        /// </summary>
        /// <param name="spIniFile"></param>
        /// <param name="virtualServer"></param>
        /// <param name="dbServer"></param>
        /// <param name="dbName"></param>
        /// <param name="extendVirtualServer"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int AddWssWebAppContentDbToConfigDb(string spIniFile, string virtualServer, string dbServer, string dbName, string extendVirtualServer, ref String errExceptionMsg)
        {
            int retValget = -1;
            int maxSiteCount = -1;
            int warnSiteCount = -1;
            string secName = " ";
            StringBuilder strBuilderprefixname = new StringBuilder(256);
            StringBuilder strBuilderTempVal = new StringBuilder(256);
            // Every INI value comes from this one section. Return codes: 1 for a missing INI
            // entry, -1 for a SharePoint failure, 0 on success.
            secName = "WSS WebApplication Content Database";
            // The application pool ID read here is used only if the virtual server has to be
            // extended; a missing key leaves the sentinel in the buffer, and a read of zero
            // characters also counts as missing.
            retValget = GetPrivateProfileString(secName, "ApplicationPool ID", "NOT_AVAILABLE", strBuilderTempVal, 256, spIniFile);
            if (strBuilderTempVal.ToString() == "NOT_AVAILABLE" || retValget <= 0)
            {
                errExceptionMsg = "Error reading INI entry 'ApplicationPoolId' from file " + spIniFile;
                return 1;
            }
            // The -1 default marks an absent key for both site counts.
            warnSiteCount = GetPrivateProfileInt(secName, "Warning Site Count", -1, spIniFile);
            if (warnSiteCount == -1)
            {
                errExceptionMsg = "Error reading INI entry 'Warning Site Count' from file " + spIniFile;
                return 1;
            }
            maxSiteCount = GetPrivateProfileInt(secName, "Maximum Site Count", -1, spIniFile);
            if (maxSiteCount == -1)
            {
                errExceptionMsg = "Error reading INI entry 'maxSiteCount' from file " + spIniFile;
                return 1;
            }
            try
            {
                SPGlobalAdmin admin = new SPGlobalAdmin();
                // Opens the target through the SPGlobalAdmin and SPVirtualServer administration
                // classes by its URL.
                SPVirtualServer ssVS = admin.OpenVirtualServer(new Uri(virtualServer));
                if (ssVS == null)
                {
                    errExceptionMsg = "Error opening Virtual Server " + virtualServer;
                    return -1;
                }
                // A virtual server in NeedExtend state is extended only when extendVirtualServer
                // is exactly "1", using the pool ID read above; otherwise the call stops with -1
                // before any prefix or database change.
                if (SPVirtualServerState.NeedExtend == ssVS.State)
                {
                    if (extendVirtualServer == "1")
                    {
                        ssVS = admin.ExtendVirtualServer(new Uri(virtualServer), false, strBuilderTempVal.ToString(), false, null, null);
                        if (ssVS == null)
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

                int numPrefixes = 0;
                numPrefixes = GetPrivateProfileInt(secName, "numprefixes",
                       -1, spIniFile);
                if (numPrefixes == -1)
                {
                    errExceptionMsg = "Error reading INI entry 'numprefixes' from file " + spIniFile;
                    return 1;
                }

                // Keys are numbered from 1; a missing name is skipped silently, while a missing
                // type for a present name stops with 1. Existing prefixes are left as they are,
                // and prefixes added before a later error stay in place.
                for (int iloop = 1; iloop <= numPrefixes; iloop++)
                {

                    retValget = GetPrivateProfileString(
                        secName,
                        string.Format("prefix_{0}_name", iloop),					// points to key name
                        "NOT_AVAILABLE",						// points to default string
                        strBuilderprefixname,						// points to destination buffer									     
                        256,					// size of destination buffer
                        spIniFile); 				// points to INI filename
                    if (!(strBuilderprefixname.ToString() == "NOT_AVAILABLE") && retValget > 0)
                    {
                        int prefixType = GetPrivateProfileInt(secName,
                                    string.Format("prefix_{0}_type", iloop),
                                    -1, spIniFile);
                        if (prefixType == -1)
                        {
                            errExceptionMsg = "Error reading INI entry for " + string.Format("'prefix_{0}_type'", iloop) + "from file " + spIniFile;
                            return 1;
                        }
                        if (!ssVS.Config.Prefixes.Contains(strBuilderprefixname.ToString()))
                        {
                            ssVS.Config.Prefixes.Add(strBuilderprefixname.ToString(), (SPPrefixType)prefixType);
                        }
                    }
                }


                // Adds the content database with the warning and maximum site counts from the INI,
                // passing empty user name and password; a null result returns -1.
                SPContentDatabase db = ssVS.ContentDatabases.Add(dbServer, dbName, "", "", warnSiteCount, maxSiteCount, 0);
                if (null == db)
                {
                    errExceptionMsg = "Error creating Content Database " + dbName;
                    return -1;
                }
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Pauses SSP Crawls 
        /// </summary>
        /// <param name="sspName"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int PauseSSPCrawls(string sspName, ref String errExceptionMsg)
        {
            // retVal stays -1 when the search assembly cannot load, since the helper is then never
            // called; otherwise it is the helper's own result, or -1 from Process when loading or
            // invoking fails.
            int retVal = -1;
            try
            {
                bool useOfficeServerDll = false;
                string officeServerPath = null, pathName = null;
                if (loadOfficeServerSearchDll())
                {
                    useOfficeServerDll = true;
                    officeServerPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    pathName = officeServerPath.Substring(0, officeServerPath.LastIndexOf('\\') + 1);
                }
                if (useOfficeServerDll)
                {
                    object[] pValue = new object[2];
                    pValue[0] = sspName;
                    pValue[1] = errExceptionMsg;
                    object objRet = Process(pathName, "PauseSSPCrawls", pValue, ref errExceptionMsg);
                    retVal = Convert.ToInt32(objRet);
                }
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return retVal;
            }
            return retVal;
        }
        /// <summary>
        /// Resume SSP crawls
        /// </summary>
        /// <param name="sspName"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int ResumeSSPCrawls(string sspName, ref String errExceptionMsg)
        {
            // Same flow as PauseSSPCrawls, calling the helper's ResumeSSPCrawls method instead.
            int retVal = -1;
            try
            {
                bool useOfficeServerDll = false;
                string officeServerPath = null, pathName = null;
                if (loadOfficeServerSearchDll())
                {
                    useOfficeServerDll = true;
                    officeServerPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    pathName = officeServerPath.Substring(0, officeServerPath.LastIndexOf('\\') + 1);
                }
                if (useOfficeServerDll)
                {
                    object[] pValue = new object[2];
                    pValue[0] = sspName;
                    pValue[1] = errExceptionMsg;
                    object objRet = Process(pathName, "ResumeSSPCrawls", pValue, ref  errExceptionMsg);
                    retVal = Convert.ToInt32(objRet);
                }

            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return retVal;
            }
            return retVal;
        }
        /// <summary>
        /// Check to see if WSS WebApp is Configured
        /// </summary>
        /// <param name="wssWebAppName"></param>
        /// <param name="wssWebAppUrl"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int IsWSSWebAppConfigured(string wssWebAppName, string wssWebAppUrl, ref String errExceptionMsg)
        {
            try
            {
                // Returns 0 only when the named web application exists and its status is Online; a
                // missing one or any other status gives -2, and an exception gives -1. Lookup is
                // by name or default URL.
                SPWebApplication ssWSSWebApp = GetSPWebApplication(wssWebAppName);
                if (ssWSSWebApp != null)
                {
                    if (ssWSSWebApp.Status != SPObjectStatus.Online)
                    {
                        return -2;
                    }
                }
                else
                {
                    return -2;
                }
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Pauses SPSearch service application background activity
        /// </summary>
        /// <param name="searchServerName"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int PauseSPSearchCrawls(string searchServerName, ref string errExceptionMsg)
        {
            bool serverFound = false;
            try
            {
                foreach (SPServer srvr in SPFarm.Local.Servers)
                {
                    // The name comparison is exact and case-sensitive; every server with that name
                    // is paused, and a server without a search instance gives a null instance
                    // whose call throws, returning -1.
                    if (srvr.Name == searchServerName)
                    {
                        serverFound = true;
                        SPSearchServiceInstance ssInstance = srvr.ServiceInstances.GetValue<SPSearchServiceInstance>();
                        ssInstance.PauseBackgroundActivity();
                    }
                }
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            // Checked after the loop, so not finding the server is reported apart from failures
            // while pausing.
            if (!serverFound)
            {
                errExceptionMsg = String.Format("Cannot find Search Server '{0}' in the farm.",
                searchServerName);
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Resumes SPSearch service application background activity
        /// </summary>
        /// <param name="searchServerName"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int ResumeSPSearchCrawls(string searchServerName,ref string errExceptionMsg)
        {
            bool serverFound = false;
            try
            {
                foreach (SPServer srvr in SPFarm.Local.Servers)
                {

                    // Same matching rules as PauseSPSearchCrawls, resuming background activity
                    // instead.
                    if (srvr.Name == searchServerName)
                    {
                        serverFound = true;
                        SPSearchServiceInstance ssInstance = srvr.ServiceInstances.GetValue<SPSearchServiceInstance>();
                        ssInstance.ResumeBackgroundActivity();
                    }
                }
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            if (!serverFound)
            {
                errExceptionMsg = String.Format("Cannot find Search Server '{0}' in the farm.", searchServerName);
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Backups up the symmetric key used by SingleSignOn database to encrypt service credentials
        /// </summary>
        /// <param name="bkSsoKeyLocation"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int BackupSingleSignonMasterKey(string bkSsoKeyLocation, ref int doesMasterKeyExist, ref String errExceptionMsg)
        {
            try
            {
                // CreateNew refuses an existing file, so an old key file at this path makes the
                // call return -1 with doesMasterKeyExist set to 0; each backup needs a path that
                // does not exist yet.
                FileStream sm = new FileStream(bkSsoKeyLocation, System.IO.FileMode.CreateNew);
                sm.Write(Microsoft.SharePoint.Portal.SingleSignon.Configuration.MasterSecret, 0, Microsoft.SharePoint.Portal.SingleSignon.Configuration.MasterSecret.Length);
                sm.Close();
                // Set to 1 only after the key bytes were written and the file closed.
                doesMasterKeyExist = 1;
            }
            /*Getting the master key will throw an exception, if there are no entries in the table*/
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                doesMasterKeyExist = 0;
                return -1;
            }

            return 0;
        }
        /// <summary>
        /// Restores SSO database
        /// </summary>
        /// <param name="AdminDomain"></param>
        /// <param name="AdminUser"></param>
        /// <param name="ApplicationDomain"></param>
        /// <param name="ApplicationUser"></param>
        /// <param name="DbServer"></param>
        /// <param name="DbName"></param>
        /// <param name="TicketTimeout"></param>
        /// <param name="AuditPurge"></param>
        /// <param name="BackupMasterKeyFile"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int RestoreSingleSignonDb(string AdminDomain, string AdminUser, string ApplicationDomain, string ApplicationUser, string DbServer, string DbName, string TicketTimeout, string AuditPurge, string BackupMasterKeyFile, ref String errExceptionMsg)
        {
            try
            {
                // Both timeouts must parse as unsigned integers; text such as "-1" or "abc" throws
                // and returns -1 before anything is configured.
                uint timeout = Convert.ToUInt32(TicketTimeout);
                uint auditTimeout = Convert.ToUInt32(AuditPurge);
                string adminAccount = AdminDomain + @"\" + AdminUser;
                string appAccount = ApplicationDomain + @"\" + ApplicationUser;
                Microsoft.SharePoint.Portal.SingleSignon.Configuration.ConfigureSecretServer(adminAccount, appAccount, DbServer, DbName, timeout, auditTimeout);

                FileStream sm = new FileStream(BackupMasterKeyFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                // The buffer is sized to the whole file, so the file must hold only the key bytes
                // written by BackupSingleSignonMasterKey.
                byte[] masterKey = new byte[sm.Length];
                sm.Read(masterKey, 0, (int)sm.Length);
                Microsoft.SharePoint.Portal.SingleSignon.Configuration.RestoreMasterSecret(masterKey, true);
                sm.Close();
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Restores Shared Service Provider (SPSearch, Shared Service Provider) global settings
        /// </summary>
        /// <param Name="spIniFile"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int RestoreGlobalSearchSettings(string spIniFile, ref String errExceptionMsg)
        {
            // Same flow as PauseSSPCrawls: -1 when the search assembly cannot load, otherwise the
            // helper's result for the INI path it is given.
            int retVal = -1;
            try
            {
                bool useOfficeServerDll = false;
                string officeServerPath = null, pathName = null;
                if (loadOfficeServerSearchDll())
                {
                    useOfficeServerDll = true;
                    officeServerPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    pathName = officeServerPath.Substring(0, officeServerPath.LastIndexOf('\\') + 1);
                }
                if (useOfficeServerDll)
                {
                    object[] pValue = new object[2];
                    pValue[0] = spIniFile;
                    pValue[1] = errExceptionMsg;
                    object objRet = Process(pathName, "RestoreGlobalSearchSettings", pValue, ref errExceptionMsg);
                    retVal = Convert.ToInt32(objRet);
                }
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return retVal;
            }
            return retVal;
        }

        public bool loadOfficeServerSearchDll()
        {
            // Returns true when the search assembly named in pvs can be loaded and false on any
            // load failure; the assembly itself is not kept, and the result only gates the Process
            // calls.
            bool retval = false;
            try
            {
                string pvs = "Microsoft.Office.Server.Search, Version=12.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c";
                Assembly admAssemble = Assembly.Load(pvs);
                retval = true;
            }
            catch
            {

            }
            return retval;
        }

        /// <summary>
        /// Calls the 12 dlls via reflection using this function
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="methodName"></param>
        /// <param name="parameterForTheMethod"></param>
        /// <param name="errExceptionString"></param>
        /// <returns></returns>
        public static int Process(string sPath, string methodName, object[] parameterForTheMethod, ref String errExceptionString)
        {
            // Loads SPOfficeServerSearch.dll from sPath on each call, creates a
            // MossOfficeServer.OfficeServerSearch with its parameterless constructor and invokes
            // methodName with the array as arguments, so argument count and types must fit that
            // method. Its return value is converted to int; any exception, including one raised
            // inside the invoked method and wrapped by reflection, returns -1 and replaces
            // errExceptionString with the message.
            int retVal = 0;
            object rslt;
            Type type = null;
            string assemblyLoc;

            try
            {
                assemblyLoc = Path.Combine(sPath, "SPOfficeServerSearch.dll");
                Assembly admAssemble = Assembly.LoadFrom(assemblyLoc);
                type = admAssemble.GetType("MossOfficeServer.OfficeServerSearch");
                object instance = Activator.CreateInstance(type);
                object retValue = type.InvokeMember(methodName, BindingFlags.InvokeMethod, null, instance, parameterForTheMethod);
                retVal = Convert.ToInt32(retValue);
            }
            catch (Exception E)
            {
                errExceptionString = E.Message;
                return -1;
            }
            finally
            {
                type = null;
                rslt = null;
            }
            return retVal;
        }
        /// <summary>
        /// Checks the in file for folders or web applications Or site collections, which will then be backed up using INI
        /// </summary>
        /// <param name="InFile"></param>
        /// <param name="outFile"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public int CheckandFormatPaths(string InFile, string outFile, ref String errExceptionMsg)
        {
            // Each input line is a site collection URL, or a URL prefix ending in '*'. Lines are
            // trimmed, and a single '*' line anywhere switches the whole file to enumeration mode,
            // where plain lines still match by case-insensitive comparison.
            SPSite mySite;
            StringBuilder outString = new StringBuilder();
            string outStr = "";
            string[] inStr;
            string webAppName = "";
            bool isContEx = false;
            try
            {
                inStr = System.IO.File.ReadAllLines(InFile);
                for (int i = 0; i < inStr.Length; i++)
                {
                    inStr[i] = inStr[i].Trim();
                    if (inStr[i].EndsWith("*"))
                    {
                        isContEx = true;
                    }
                }
                if (isContEx)
                {
                    // Enumeration walks every non-administration site collection in the farm and
                    // keeps those matching any line.
                    GetDatabases();
                    foreach (SPWebApplication oWAInfo in _liWAs)
                    {
                        try
                        {
                            if (oWAInfo.IsAdministrationWebApplication)
                            {
                                continue; /*Just ignore*/
                            }

                            /*First fetch site collections*/
                            SPSiteCollection siteCollection = oWAInfo.Sites;
                            foreach (SPSite site in siteCollection)
                            {
                                try
                                {
                                    try
                                    {
                                        // Same template filter as the XML topology: a site with
                                        // template ID 6221 or 40 is skipped unless its root web is
                                        // at "/".
                                        if (site.RootWeb.WebTemplateId == 6221 || site.RootWeb.WebTemplateId == 40)
                                        {
                                            if (site.RootWeb.ServerRelativeUrl != "/")
                                                continue;
                                        }

                                        webAppName = site.WebApplication.Name;
                                        bool isRel = false;
                                        string outFid= "";
                                    
                                        for (int i = 0; i < inStr.Length; i++)
                                        {
                                            outFid = site.Url;
                                            if (inStr[i].EndsWith("*"))
                                            {
                                                string tmpInFile = inStr[i].Substring(0, (inStr[i].Length - 1));
                                                if (site.Url.StartsWith(tmpInFile, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    isRel = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                            else if (site.Url.ToLower().CompareTo(inStr[i].ToLower()) == 0)
                                            {
                                                isRel = true;
                                            }
                                        }

                                        if (isRel)
                                        {
                                            // One output line per matching site: Site
                                            // Collection\<web application name>|<site URL>|<site
                                            // ID>| | \Place Holder.
                                            outStr = "Site Collection";
                                            outStr += "\\";
                                            outStr += webAppName;
                                            outStr += "|";
                                            outStr += outFid;
                                            outStr += "|";
                                            outStr += site.ID;
                                            outStr += "| | ";
                                            outStr += "\\";
                                            outStr += "Place Holder";
                                            outString.AppendLine(outStr);
                                        }
                                    }
                                    catch
                                    { }
                                }
                                catch
                                { }
                            }
                        }
                        catch
                        { }
                    }
                }
                else
                {
                    /*CHeck every site collection*/
                    foreach (string pt in inStr)
                    {
                        try
                        {
                            // Direct mode opens each line as a site; lines that do not resolve,
                            // blank ones included, are skipped without a message. The line text,
                            // not the site's own URL, goes into the output.
                            mySite = new SPSite(pt);
                            webAppName = (mySite.WebApplication.Name);
                            outStr = "Site Collection";
                            outStr += "\\";
                            outStr += webAppName;
                            outStr += "|";
                            outStr += pt;
                            outStr += "|";
                            outStr += mySite.ID;
                            outStr += "| | ";
                            outStr += "\\";
                            outStr += "Place Holder";
                            outString.AppendLine(outStr);
                            mySite.Dispose();
                        }
                        catch (System.Exception)
                        {
                            /*Site collection not available*/
                        }
                    }
                }
                // The output file is written even when nothing matched, leaving it empty; a read
                // or write failure returns -1 with message and stack trace.
                System.IO.File.WriteAllText(outFile, outString.ToString());
            }
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.Message;
                errExceptionMsg = errExceptionMsg + ex.StackTrace;
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Checks the setup Configuration type
        /// </summary>
        /// <param name="setupStr"></param>
        /// <returns></returns>
        public void CheckSetupConfiguration(ref string setupStr)
        {
            // setupStr becomes "Project Server Configuration" when the Project administration
            // assembly loads, and "Form Server Configuration" when neither that nor the search
            // assembly loads; when only the search assembly loads, the caller's value is left as
            // passed in.
            bool isPsSun = false;
            try
            {
                string pvs = "Microsoft.Office.Project.Server.Administration, Version=12.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c";
                Assembly admAssemble = Assembly.Load(pvs);
                setupStr = "Project Server Configuration";
                isPsSun = true;
            }
            catch
            {

            }
            if (!isPsSun)
            {
                /*Check for Forms server Configuration*/
                try
                {
                    string pvs = "Microsoft.Office.Server.Search, Version=12.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c";
                    Assembly admAssemble = Assembly.Load(pvs);

                }
                catch
                {
                    setupStr = "Form Server Configuration";
                }
            }
        }

        public bool SiteExportEnabled()
        {
            // Each call builds a fresh SelneRioHelper initialized with m_focus, so no helper state
            // carries between calls; GetXmlMOSSTopology asks this before building SiteExport.
            SelneRioHelper cvHelper = new SelneRioHelper();
            cvHelper.Initialize(m_focus);
            return cvHelper.getSiteExportEnabled();
        }

        public int ExportSite(string WebApplicationName, string siteUrl, string backupFile, ref String errExceptionMsg)
        {
            // Hands the call to a new SelneRioHelper initialized with m_focus and returns its
            // result and message unchanged.
            SelneRioHelper cvHelper = new SelneRioHelper();
            cvHelper.Initialize(m_focus);
            return cvHelper.ExportSite(WebApplicationName, siteUrl, backupFile, ref errExceptionMsg);
        }

        public int ImportSite(string WebApplicationName, string siteUrl, string restoreFile, bool outOfPlace, bool overwrite, ref String errExceptionMsg)
        {
            // Same pattern as ExportSite, passing the out-of-place and overwrite choices through
            // to the helper.
            SelneRioHelper cvHelper = new SelneRioHelper();
            cvHelper.Initialize(m_focus);
            return cvHelper.ImportSite(WebApplicationName, siteUrl, restoreFile, outOfPlace, overwrite, ref errExceptionMsg);
        }

    }
}
