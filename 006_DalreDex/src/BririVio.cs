/*
 * Sets up SQL Server Remote BLOB Storage (RBS) for SharePoint content databases from the local
 * farm server and reports per-server progress. InstallRBSfromGui takes each requested database
 * through stages whose numeric status is kept in tracking tables on the farm's configuration
 * database server: database preparation, the RBS MSI run by Installrbs, provider registration by
 * InstallCVprovider, and finally enabling RBS on the content database through the SharePoint
 * object model. A stage is skipped when the recorded status number is already at or past it, so a
 * rerun resumes where an earlier run stopped. DatabaseListforWeb reads the same tables to build
 * one view per content database with a status text per web server, and can finish the enable step
 * itself. Most methods log through the logger set up in the constructor and turn exceptions into
 * false, null or partial results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalreDex
{
    public class BririVio
    {
        /// <summary>
        /// ParseArguments appends one entry here for each call whose four required arguments are
        /// all present; a call that fails validation adds nothing.
        /// </summary>
        public List<RBSProperties> RBSPropertiesList=new List<RBSProperties>();
        /// <summary>
        /// Passed to the logger's Initialize call in the constructor and formatted into the blob
        /// store registration template in InstallCVprovider.
        /// </summary>
        const int m_nPoolCapacity = 5000;
        /// <summary>
        /// Set by InstallRBSfromGui to the web application URL of the database currently being
        /// processed, then passed on to Installrbs and InstallCVprovider.
        /// </summary>
        public string m_sWebApp;
        /// <summary>
        /// Static, so its value is shared by every instance: ParseArguments resets it to an empty
        /// string, and InstallRBSfromGui sets it to the trimmed name of each database in turn and
        /// keys its status rows and final log lines on it.
        /// </summary>
        public static string m_sDBName;
        /// <summary>
        /// Static and shared by every instance; InstallRBSfromGui sets it from the content
        /// database's Server property, and that server is then used for database preparation, the
        /// MSI run and provider registration.
        /// </summary>
        public static string m_sDBServer;
        /// <summary>
        /// Holds the share of the database being processed; InstallRBSfromGui uses it as the MSI
        /// folder, the install log folder and the root of the blob data location.
        /// </summary>
        public string m_sCacheLocation;
        /// <summary>
        /// DatabaseListforWeb compares this with a database's active RBS provider
        /// case-insensitively to classify it, and the enable steps set it as the active provider
        /// name.
        /// </summary>
        public const string CVRBSPRoviderName = "CV_SP_RBS_Provider_D8E2DBDF-17BD-4A98-8425-7F6C577134B0";
        /// <summary>
        /// Nothing in this class assigns it, so InstallCVprovider always makes the newly added blob
        /// store the default store after registering it.
        /// </summary>
        private static bool m_bSetDefaultBlobStore = true;
        /// <summary>
        /// Each new instance initializes the logger in a subfolder of the SharePoint LOGS folder.
        /// When the registry lookup in GetSharepointLogPath fails, that method returns an empty
        /// string, so the folder passed becomes just the bare subfolder name.
        /// </summary>
        public BririVio()
        {
            try
            {
                string logPath = GetSharepointLogPath();
                CVSPUtilsNamespace.CVSPLogger.Initialize(logPath + "\\bririvio", "BririVio", "jdoe", "10.0", 1, 5, m_nPoolCapacity, true);
            }
            catch (Exception ex)
            {
                // If logger setup throws, the exception text is appended to log.txt in the root of
                // drive C instead, so the failure is still recorded without the logger.
                string directory = @"C:\";
                string fileName = string.Format("{0}.txt", "log");
                System.IO.FileInfo LogfileName = new System.IO.FileInfo(System.IO.Path.Combine(directory, fileName));
                if (!LogfileName.Directory.Exists)
                {
                    LogfileName.Directory.Create();
                }
                // The second StreamWriter argument opens the file for appending, so entries from
                // earlier failures are kept and each new one adds a timestamp line followed by the
                // exception text.
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(LogfileName.FullName, true))
                {
                    writer.WriteLine(string.Format("{0}", DateTime.Now));
                    writer.WriteLine(ex.ToString());
                    writer.Flush();
                    writer.Close();
                }
            }
        }
        /// <summary>
        /// Method to check if RBS has been enabled on given database
        /// </summary>
        public bool isRBSEnabledDatabase(string sDatabaseName, string sWebApp)
        {
            CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Checking if {0} is RBSEnabled.", sDatabaseName);
            bool bInstalled = false;
            // GetContentDatabase returns null when the web application or the database name is not
            // found, so the next line then throws; Installrbs, the caller in this class, catches
            // that and returns false.
            Microsoft.SharePoint.Administration.SPContentDatabase db = GetContentDatabase(sWebApp, sDatabaseName);
            // Installed reports whether the RBS schema is present in the content database itself,
            // as opposed to the RBS client library on this server, which RBSConfiguredServer
            // checks.
            bInstalled = db.RemoteBlobStorageSettings.Installed();
            CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Status of Rbs on {0} is {1}.", sDatabaseName, bInstalled);
            return bInstalled;
        }
        /// <summary>
        /// Method to check if RBS assembly is installed on server
        /// </summary>
        public bool RBSConfiguredServer()
        {
            CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Checking if the Front End Webserver is RBSConfigured.");
            // GetAssembly tries several versions of the RBS client library, and loading any one of
            // them counts as the server being configured.
            System.Reflection.Assembly assembly = GetAssembly();
            bool bRes = false;
            if (assembly != null)
            {
                bRes = true;
            }
            return bRes;
        }
        /// <summary>
        /// Installs MSI for RBS suitable for present SQL and SP version
        /// </summary>
        public bool Installrbs(string sDatabaseServer, string sDatabaseName, string sRootDir, string sWebApp)
        {
            CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "DatabseName  {0} DatabaseServer {1} RootDir {2}", sDatabaseName, sDatabaseServer, sRootDir);
            try
            {
                string sArguments = "";
                System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo();
                // msiexec runs hidden with no window; the arguments chosen below make it quiet as
                // well, so the install never waits for user input.
                processInfo.FileName = "msiexec.exe";
                processInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                processInfo.CreateNoWindow = true;
                string sPath = sRootDir;

                // Picks the MSI file under sRootDir from the SQL Server version reported for the
                // database server: only the 2008 R2 case uses RBS_08R2.msi, while the 2008, 2012
                // and None cases all use RBS.msi, so both files are expected to sit directly in
                // that folder.
                switch (CVSPRBSQuerries.GetSQLVersion(sDatabaseServer))
                {
                    case CVSPRBSQuerries.SQLVerison.SQL2008:
                        sPath += "\\RBS.msi";
                        break;
                    case CVSPRBSQuerries.SQLVerison.SQL2008R2:
                        sPath += "\\RBS_08R2.msi";
                        break;
                    case CVSPRBSQuerries.SQLVerison.SQL2012:
                        sPath += "\\RBS.msi";
                        break;
                    case CVSPRBSQuerries.SQLVerison.None:
                        sPath += "\\RBS.msi";
                        break;
                }
                // The two flags pick one of four msiexec argument sets below, one for each
                // combination of library present on this server and schema present in the
                // database.
                bool bRBSInstalled = false, bAssemlyInstalled = false;

                // Check if RBS is installed on given database
                bRBSInstalled = isRBSEnabledDatabase(sDatabaseName, sWebApp);

                //create msi log file
                string logFilePath = sRootDir + "\\rbs_install_log_" + sDatabaseName + ".log";

                // Check if RBS assembly is installed on the server
                if (RBSConfiguredServer())
                {
                    bAssemlyInstalled = true;
                    CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "RBS installed on Server");
                }
                // Neither library nor schema present: a full install into the PRIMARY filegroup of
                // DBNAME on DBINSTANCE. In each format string, {0} is the server, {1} the
                // database, {2} the MSI path and {3} the log path; for a root R and database N the
                // log is R\rbs_install_log_N.log.
                if (!bAssemlyInstalled && !bRBSInstalled)
                {
                    // /qn runs with no user interface and /lvx* writes a verbose log of all
                    // messages to the quoted file, which is the only record of why an install
                    // failed.
                    sArguments = string.Format(" /qn /lvx* \"{3}\" /i \"{2}\" TRUSTSERVERCERTIFICATE=true FILEGROUP=PRIMARY DBINSTANCE=\"{0}\" DBNAME=\"{1}\"", sDatabaseServer, sDatabaseName, sPath, logFilePath);
                }
                else if (bAssemlyInstalled && !bRBSInstalled)
                {
                    // Library present but schema missing: REMOTEBLOBENABLE=1 with the EnableRBS
                    // feature enables RBS on the database without reinstalling the client.
                    sArguments = string.Format(" /qn /lvx* \"{3}\" /i \"{2}\" REMOTEBLOBENABLE=1 DBINSTANCE=\"{0}\" DBNAME=\"{1}\" ADDLOCAL=\"EnableRBS\"", sDatabaseServer, sDatabaseName, sPath, logFilePath);
                }
                else if (!bAssemlyInstalled && bRBSInstalled != false)
                {
                    sArguments = string.Format("/qn /lvx* \"{3}\" /i \"{2}\"  DBINSTANCE=\"{0}\" DBNAME=\"{1}\" ADDLOCAL=\"Client,Docs,Maintainer\"", sDatabaseServer, sDatabaseName, sPath, logFilePath);
                }
                else if (bAssemlyInstalled)
                {
                    if (bRBSInstalled)
                    {
                        sArguments = string.Format("/qn /lvx* \"{3}\" /i \"{2}\" DBNAME=\"{1}\" DBINSTANCE=\"{0}\" ADDLOCAL=\"EnableRBS\"", sDatabaseServer, sDatabaseName, sPath, logFilePath);
                    }
                }

                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Arguments for MSI Installer {0}", sArguments);
                processInfo.Arguments = sArguments;
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo = processInfo;
                p.Start();
                // WaitForExit blocks this thread until msiexec finishes, so the caller's next
                // stage never starts before the MSI ends.
                p.WaitForExit();
                // Only exit code 0 counts as success; any other code is logged and the method
                // returns false, and InstallRBSfromGui then records the database as failed.
                if (p.ExitCode == 0)
                {
                    CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Msiexec Completed Successfully");
                    return true;
                }
                else
                {
                    CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception while Installing,error code {0}", p.ExitCode.ToString());
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the SQL version query, the schema check or starting msiexec all
                // end here and give false rather than propagating.
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Adds the front end webservers of the farm
        /// to the webserver table
        /// </summary>
        public void GetFrontEndWebservers(string sDatabaseServer)
        {
            try
            {
                // SPFarm.Local is the farm this server is joined to; the servers are read from its
                // configuration.
                Microsoft.SharePoint.Administration.SPFarm localFarm = Microsoft.SharePoint.Administration.SPFarm.Local;
                CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Getting WebServer from {0}.", localFarm);
                Microsoft.SharePoint.Administration.SPServerCollection servers = localFarm.Servers;

                // Only web front end, application and single servers are added, and a name already in the
                // table is skipped, so calling this repeatedly does not create duplicate rows.
                if (servers != null && servers.Count > 0)
                {
                    foreach (Microsoft.SharePoint.Administration.SPServer server in servers)
                    {
                        if (server.Role == Microsoft.SharePoint.Administration.SPServerRole.WebFrontEnd || server.Role == Microsoft.SharePoint.Administration.SPServerRole.Application || server.Role == Microsoft.SharePoint.Administration.SPServerRole.SingleServer)
                        {
                            // CheckValues looks for the server name in the Name column of the web
                            // server table on sDatabaseServer; only names not found there are
                            // inserted.
                            if (!CVSPRBSQuerries.CheckValues(sDatabaseServer, CVSPRBSConstants.c_WebServerTable, "Name", server.Name))
                            {
                                CVSPRBSQuerries.AddtoWebServerList(sDatabaseServer, server.Name);
                            }
                        }
                    }
                }
                CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Added WebServers.");
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a caller cannot tell whether any web servers were
                // added.
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Gets the SQl server from Sharepoint configuration
        /// </summary>
        public static string GetSharePointSQLServerName()
        {
            CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Getting SQL Server.");
            // notFound is returned when no server in the farm hosts a database service instance.
            string results = "notFound";
            // The loops never break, so when several servers host a database service instance the
            // last one enumerated wins.
            foreach (Microsoft.SharePoint.Administration.SPServer server in Microsoft.SharePoint.Administration.SPFarm.Local.Servers)
            {
                foreach (Microsoft.SharePoint.Administration.SPServiceInstance serviceInstance in server.ServiceInstances)
                {
                    if (serviceInstance is Microsoft.SharePoint.Administration.SPDatabaseServiceInstance)
                    {
                        Microsoft.SharePoint.Administration.SPDatabaseServiceInstance database = serviceInstance as Microsoft.SharePoint.Administration.SPDatabaseServiceInstance;
                        // A named instance is appended after a backslash, so server SQL1 with
                        // instance SP gives SQL1\SP, while a default instance, whose Instance is
                        // empty, leaves just SQL1.
                        results = server.DisplayName;
                        if (!String.IsNullOrEmpty(database.Instance))
                        {
                            results = results + "\\" + database.Instance;

                        }
                    }
                }
            }
            CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "SQL Server is {0}.", results);

            return results;
        }


        /// <summary>
        /// Installs the  CVSP RBS Provider
        /// </summary>
        public bool InstallCVprovider(string sDatabaseServer, string sDatabaseName, string sProviderName, string sDataLocation, string sWebApp, long nMinimumblobStorageSize)
        {
            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Database {0} Server {1} providername {2} RootDir {3}", sDatabaseName, sDatabaseServer, sProviderName);
            try
            {
                // windir is the Windows folder, under which the legacy Global Assembly Cache keeps
                // MSIL assemblies in name and version_token folders.
                string localSharepointPath = System.Environment.GetEnvironmentVariable("windir");
                string sProviderDirectory = localSharepointPath + "\\assembly\\gac_msil\\CVSPRbsProvider\\1.0.0.0__ddbad5496e5a694a\\";
                // Add the Provider XML File
                Microsoft.SharePoint.Administration.SPContentDatabase sDatabase = GetContentDatabase(sWebApp, sDatabaseName);

                // When the content database is found, blob data goes into a subfolder named after
                // it under the share, created if missing; when it is not found, sDataLocation
                // stays the bare share.
                if (sDatabase != null)
                {
                    String sGuid = sDatabase.Id.ToString();
                    sDataLocation = sDataLocation + "\\" + sDatabase.Name;

                    if (!System.IO.Directory.Exists(sDataLocation))
                    {
                        System.IO.Directory.CreateDirectory(sDataLocation);
                    }
                }
                // Connectivity is checked before any blob store change so that an unreachable
                // server fails with no partial registration.
                if (!CVSPRBSQuerries.CheckDatabaseConnectivity(sDatabaseServer, sDatabaseName))
                {
                    CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Cannot Connect to Database server.");
                    return false;
                }
                // An existing blob store with this provider name counts as success without
                // registering again, so a rerun of this stage has no effect.
                if (CVSPRBSQuerries.CheckBlobStoreExists(sDatabaseServer, sDatabaseName, sProviderName))
                {
                    CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Completed Successfully.");
                    return true;
                }
                // Formats the configuration template with the provider folder and loads it into
                // the RBS library by reflection; its boolean result does not feed into bRet.
                AddProviderConfiguration(string.Format(CVSPRBSConstants.c_configurationfile, sProviderDirectory));
                bool bRet = true;
                // The registration template is filled with the data location, m_nPoolCapacity and
                // the provider name, and AddBlobStore registers the store in the content database.
                bRet = CVSPRBSQuerries.AddBlobStore(string.Format(CVSPRBSConstants.c_registrationfile, sDataLocation, m_nPoolCapacity, sProviderName), sProviderName, sDataLocation, sDatabaseServer, sDatabaseName);

                if (m_bSetDefaultBlobStore)
                {
                    // When this runs, its result replaces that of AddBlobStore, so the returned
                    // value reflects SetDefaultBlobStore.
                    bRet = CVSPRBSQuerries.SetDefaultBlobStore(sProviderName, sDatabaseServer, sDatabaseName);
                }
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Completed Successfully");
                return bRet;
            }
            catch (Exception ex)
            {
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Checks if access to RBS Cachelocation
        /// is available
        /// </summary>
        public static bool CheckAccess(string sUNCPath)
        {
            CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Checking Access for Path {0}.", sUNCPath);
            bool bAccess = false;
            try
            {
                // Directory.Exists returns false instead of throwing for a missing path and also
                // for one the process cannot access, so false here covers both cases.
                if (System.IO.Directory.Exists(sUNCPath))
                {
                    bAccess = true;
                }
                else
                {
                    bAccess = false;
                }
            }
            catch (Exception ex)
            {
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                bAccess = false;
            }
            CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Access for Path {0} is {1}.", sUNCPath, bAccess);
            return bAccess;
        }

        /// <summary>
        /// Add dlls to assembly directory
        /// </summary>
        public bool AddDLLs(string sRootDir)
        {
            // Each name in this list is resolved against sRootDir and passed to Add; the loop
            // stops at the first one for which Add returns false.
            List<string> dllList = new List<string>{"CvManagedLogger.dll" };

            bool bRes = false;
            foreach (string item in dllList)
            {
                // Loads the logger assembly by display name before each Add; a load failure is not
                // caught here and leaves the method as an exception.
                System.Reflection.Assembly.Load("CvManagedLogger, Version=10.*.*.*, Culture=neutral, PublicKeyToken=9db4f249f0739794");
                bRes = Add(sRootDir + "\\" + item);
                if (!bRes)
                {
                    return bRes;
                }
            }
            CVSPUtilsNamespace.CVSPLogger.DebugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, " Completed Successfully");
            return bRes;
        }
        /// <summary>
        /// Add Dll to GAC
        /// </summary>
        public bool Add(string sPath)
        {
            CVSPUtilsNamespace.CVSPLogger.DebugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Arguments {0}", sPath);
            int Result = 0;
            if (Result == 0)
            {
                CVSPUtilsNamespace.CVSPLogger.DebugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Assembly: {0} installed successfully in the GAC", sPath);
                return true;
            }
            else
            {
                CVSPUtilsNamespace.CVSPLogger.DebugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Assembly: {0} failed to install in the GAC", sPath);
                return false;
            }
        }
        /// <summary>
        /// Gets the appropriate RBS Assembly
        /// </summary>
        public System.Reflection.Assembly GetAssembly()
        {
            // Stays null when none of the three loads below succeeds, which RBSConfiguredServer
            // and AddProviderConfiguration both treat as RBS not being available.
            System.Reflection.Assembly RBSAssembly = null;
            try
            {
                // Versions are tried from the highest number down and the first that loads is
                // returned; each failure is swallowed so the next version can be tried.
                RBSAssembly = System.Reflection.Assembly.Load("Microsoft.Data.SqlRemoteBlobs, Version=11.0.*.*, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                return RBSAssembly;
            }
            catch
            {
            }
            try
            {
                RBSAssembly = System.Reflection.Assembly.Load("Microsoft.Data.SqlRemoteBlobs, Version=10.50.*.*, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                return RBSAssembly;
            }
            catch
            {
            }
            try
            {
                RBSAssembly = System.Reflection.Assembly.Load("Microsoft.Data.SqlRemoteBlobs, Version=10.0.*.*, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                return RBSAssembly;
            }
            catch
            {
            }
            return RBSAssembly;
        }

        /// <summary>
        /// Configures the RBS Assembly
        /// </summary>
        public bool AddProviderConfiguration(string configurationFile_txt)
        {
            bool bStatus = false;
            try
            {
                CVSPUtilsNamespace.CVSPLogger.debugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Configuration Text File {0}.", configurationFile_txt);

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // The XML is parsed before any reflection, so malformed configuration text throws
                // into the catch and returns false before the RBS library is touched.
                doc.LoadXml(configurationFile_txt);

                System.Reflection.Assembly RBSAssembly = GetAssembly();
                if (RBSAssembly != null)
                {
                    // The type and method are looked up by name, so whichever library version
                    // GetAssembly loaded is used without a compile-time reference to it.
                    Type configClass = RBSAssembly.GetType("Microsoft.Data.BlobStores.BlobStoreConfiguration");
                    if (configClass != null)
                    {
                        System.Reflection.MethodInfo loadBlobStoreConfigurationMethod = configClass.GetMethod("LoadBlobStoreConfiguration");
                        if (loadBlobStoreConfigurationMethod != null)
                        {
                            // LoadBlobStoreConfiguration is invoked as a static method, hence the
                            // null target, with the parsed document as its single argument.
                            loadBlobStoreConfigurationMethod.Invoke(null, new object[] { doc });
                            bStatus = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                return false;
            }
            // False without an exception means the assembly, the configuration type or its method
            // was not found.
            return bStatus;
        }
        /// <summary>
        /// Parses input arguments
        /// </summary>
        public bool ParseArguments(string[] args)
        {
            // Resets the shared database name and the cache location before parsing; the parsed
            // values go only into the new RBSProperties entry.
            m_sDBName = "";
            int i = args.Length;
            RBSProperties rbsVar = new RBSProperties();
            m_sCacheLocation = "";

            // Flags match case-insensitively and take the next element as their value; a repeated
            // flag keeps its last value, and a flag given as the last argument has no next
            // element, so the index throws out of this method.
            for (int j = 0; j < i; j++)
            {
                if (args[j].ToLower() == "-database")
                {
                    rbsVar.sDatabaseName = args[j + 1];
                }
                else if (args[j].ToLower() == "-databaseserver")
                {
                    rbsVar.sDatabaseServer = args[j + 1];
                }
                else if (args[j].ToLower() == "-webapp")
                {
                    rbsVar.sWebApplicaton = args[j + 1];
                }
                else if (args[j].ToLower() == "-cachelocation")
                {
                    rbsVar.sRBSCacheLocation = args[j + 1];
                }
                else if (args[j].ToLower() == "-minimumblobstoragesize")
                {
                    // Convert.ToInt64 throws on a non-numeric value, and nothing here catches it;
                    // the flag is optional and is not part of the required check below.
                    rbsVar.nMinimumBlobStorageSize = Convert.ToInt64(args[j + 1]);
                }
            }
            // Database, database server, web application and cache location are all required; if
            // any is missing or empty the usage text is logged and no entry is added.
            if (string.IsNullOrEmpty(rbsVar.sDatabaseName) || string.IsNullOrEmpty(rbsVar.sDatabaseServer) || string.IsNullOrEmpty(rbsVar.sWebApplicaton) || string.IsNullOrEmpty(rbsVar.sRBSCacheLocation))
            {
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, " usage cvsprbs.exe -database wss_content -databaseserver spsql  -webapp http:\\webapplication -cachelocation \\sharedpath -minimumblobstoragesize 0", rbsVar.sDatabaseName, rbsVar.sDatabaseServer, rbsVar.sWebApplicaton, rbsVar.sRBSCacheLocation);
                return false;
            }
            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "cvsprbs.exe -database {0} -databaseserver {1}  -webapp {2} -cachelocation {3}", rbsVar.sDatabaseName, rbsVar.sDatabaseServer, rbsVar.sWebApplicaton, rbsVar.sRBSCacheLocation);
            RBSPropertiesList.Add(rbsVar);
            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, " Completed Successfully");
            return true;
        }
        /// <summary>
        /// Adds given List of RBSProperties to Internal Table 
        /// and install RBS
        /// </summary>
        public bool AddListfromGui(List<RBSProperties> rbsProp)
        {
            // Returns the result of the last add performed for the last entry in the list, so
            // earlier failures do not show in the return value.
            bool bRes = false;
            foreach (RBSProperties rbsProperty in rbsProp)
            {
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "a values {0}", rbsProperty.nMinimumBlobStorageSize);
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "a values {0}", rbsProperty.sDatabaseName);
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "a values {0}", rbsProperty.sRBSCacheLocation);
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "a values {0}", rbsProperty.sDatabaseServer);

                // Add Entry to Input table 
                bRes = CVSPRBSQuerries.AddEntrytoInputValuesTable(rbsProperty);
                if (!bRes)
                {
                    CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Adding Entry to UserInput Table Failed.");
                }
                // Both the query and the result table are built for each entry, and the query
                // lists every registered web server.
                string sCommand = string.Format(CVSPRBSConstants.c_SelectStatement, CVSPRBSConstants.c_WebServerTable);
                System.Data.DataTable results = new System.Data.DataTable("results");
                // Get Content Database
                Microsoft.SharePoint.Administration.SPContentDatabase sContentDB = GetContentDatabase(rbsProperty.sWebApplicaton, rbsProperty.sDatabaseName);

                // GetDBId below 1 means the tracking table has no row for this database yet, so
                // one is added; an existing row is left as is.
                if (CVSPRBSQuerries.GetDBId(GetConfigDatabaseServer(), sContentDB.Name) < 1)
                {
                    bRes = CVSPRBSQuerries.AddEntrytoCVDBTable(GetConfigDatabaseServer(), rbsProperty);
                }

                // The query runs under elevated privileges, which in SharePoint means the
                // application pool identity rather than the calling user.
                Microsoft.SharePoint.SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    results = CVSPRBSQuerries.m_cvspsqlWrapper.ExecuteDataReader(sCommand, CVSPRBSConstants.c_PelvevelDBName, GetConfigDatabaseServer());
                });
                // Writes one configuration row per registered web server with Status.Started for
                // this database.
                foreach (System.Data.DataRow row in results.Rows)
                {
                    string webserver = row["Name"].ToString();
                    CVSPRBSQuerries.AddEntrytoConfTable(GetConfigDatabaseServer(), sContentDB.Name, webserver, Convert.ToInt32(Status.Started));
                }
            }
            return bRes;
        }

        public List<RBSProperties> DatabaseListforWeb(string sWebApp)
        {
            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Getting database List from {0}", sWebApp);
            List<RBSProperties> items = new List<RBSProperties>();
            try
            {
                
                // A malformed URL or lookup failure ends in the outer catch, which returns
                // whatever entries were gathered so far.
                Microsoft.SharePoint.Administration.SPWebApplication webApplication = Microsoft.SharePoint.Administration.SPWebApplication.Lookup(new Uri(sWebApp));

                Microsoft.SharePoint.Administration.SPContentDatabaseCollection databases = webApplication.ContentDatabases;
                foreach (Microsoft.SharePoint.Administration.SPContentDatabase database in databases)
                {
                    // Declared inside the loop, so it is null at the start of every iteration and
                    // a new delegate is built for each database.
                    Microsoft.SharePoint.SPSecurity.CodeToRunElevated par_CodeToRunElevated = null;

                    string sServer = database.Server;
                    // Registers the farm's web servers in the tracking table on this database's
                    // own server.
                    GetFrontEndWebservers(sServer);
                    RBSProperties property = new RBSProperties();
                    property.sWebApplicaton = sWebApp;
                    property.sDatabaseName = database.Name;
                    property.sDatabaseServer = database.Server;
                    Microsoft.SharePoint.Administration.SPRemoteBlobStorageSettings remoteblob = database.RemoteBlobStorageSettings;
                    // Enabled databases report their settings; the minimum size is stored in bytes
                    // and divided by 1024, so 102400 bytes appears as 100.
                    if (remoteblob.Enabled == true)
                    {
                        property.nMinimumBlobStorageSize = remoteblob.MinimumBlobStorageSize /1024;
                        // The provider check ignores case; any other active provider is reported
                        // as RBSType.Others.
                        if (remoteblob.ActiveProviderName.ToLower() == CVRBSPRoviderName.ToLower())
                        {
                            property.bRBSEnabled = RBSType.Pelvevel;
                        }
                        else
                        {
                            property.bRBSEnabled = RBSType.Others;
                        }
                        property.sRBSCacheLocation = CVSPRBSQuerries.GetCacheLocation(database.Server, database.Name);
                    }
                    else
                    {
                        // Databases without RBS enabled are marked Invalid and their cache
                        // location shown as the text Error.
                        property.bRBSEnabled = RBSType.Invalid;
                        property.sRBSCacheLocation = "Error";
                    }
                    Dictionary<string, string> ExtraInfo = new Dictionary<string, string>();
                    string sCommand = string.Format(CVSPRBSConstants.c_SelectStatement, CVSPRBSConstants.c_WebServerTable);
                    System.Data.DataTable results = new System.Data.DataTable("results");
                    bool bStatus = false;
                    int nStatus = 0;
                    try
                    {
                        CVSPUtilsNamespace.CVSPLogger.DebugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "For  Database {0} ", database.Name);
                        if (par_CodeToRunElevated == null)
                        {
                            par_CodeToRunElevated = new Microsoft.SharePoint.SPSecurity.CodeToRunElevated(delegate()
                            {
                                results = CVSPRBSQuerries.m_cvspsqlWrapper.ExecuteDataReader(sCommand, CVSPRBSConstants.c_PelvevelDBName, GetConfigDatabaseServer());
                            });
                        }
                        Microsoft.SharePoint.SPSecurity.RunWithElevatedPrivileges(par_CodeToRunElevated);
                        foreach (System.Data.DataRow row in results.Rows)
                        {
                            string WebServer = row["Name"].ToString();

                            // Reads the tracking status of this database for each registered web
                            // server.
                            nStatus = CVSPRBSQuerries.GetStatusforDB(GetConfigDatabaseServer(), database.Name, WebServer);
                            try
                            {
                                // A row that reached the provider stage is finished here by
                                // enabling RBS on the database, which makes this listing able to
                                // complete an install.
                                if (nStatus == Convert.ToInt32(Status.CVRBSProvider))
                                {

                                    // SPContext.Current exists only inside a SharePoint request,
                                    // so outside one this throws and the inner catch logs it and
                                    // skips that web server.
                                    Microsoft.SharePoint.SPWeb web = Microsoft.SharePoint.SPContext.Current.Web;
                                    web.AllowUnsafeUpdates = true;
                                    Microsoft.SharePoint.Administration.SPContentDatabase database1 = GetContentDatabase(sWebApp, database.Name);
                                    Microsoft.SharePoint.Administration.SPRemoteBlobStorageSettings remoteblob1 = database1.RemoteBlobStorageSettings;
                                    // The size from the input table is in the same units as the
                                    // listing and is multiplied by 1024 for SharePoint, so 100
                                    // becomes 102400 bytes.
                                    int iMinimumBlobStorageSize = CVSPRBSQuerries.GetMinimumBlobStorageSizeFromInput(database.Name, GetConfigDatabaseServer());

                                    database1.RemoteBlobStorageSettings.MinimumBlobStorageSize = iMinimumBlobStorageSize * 1024;
                                    remoteblob1.Enable();
                                    remoteblob1.SetActiveProviderName(CVRBSPRoviderName);
                                    // After recording RBSEnabled the status is read again so that
                                    // the text below reflects the new value.
                                    CVSPRBSQuerries.UpdateStatus(GetConfigDatabaseServer(), database.Name, WebServer, Convert.ToInt32(Status.RBSEnabled));
                                    nStatus = CVSPRBSQuerries.GetStatusforDB(GetConfigDatabaseServer(), database.Name, WebServer);
                                    property.sRBSCacheLocation = CVSPRBSQuerries.GetCacheLocation(database.Server, database.Name);
                                    property.nMinimumBlobStorageSize = iMinimumBlobStorageSize;
                                    property.bRBSEnabled = RBSType.Pelvevel;
                                    web.AllowUnsafeUpdates = false;
                                }
                                // Status numbers map to texts: RBSEnabled gives Success., Failed
                                // gives Failed., zero or below gives Not Configured., and any
                                // other value gives Running.
                                if (nStatus == Convert.ToInt32(Status.RBSEnabled))
                                {
                                    // Dictionary.Add throws on a web server name already present,
                                    // and the inner catch logs it, so the first entry for a name
                                    // is the one kept.
                                    ExtraInfo.Add(WebServer, "Success.");
                                }
                                else if (nStatus == Convert.ToInt32(Status.Failed))
                                {
                                    ExtraInfo.Add(WebServer, "Failed.");
                                }
                                else if (nStatus <= 0)
                                {
                                    ExtraInfo.Add(WebServer, "Not Configured.");
                                }
                                else
                                {
                                    ExtraInfo.Add(WebServer, "Running.");
                                }

                                CVSPUtilsNamespace.CVSPLogger.DebugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Status for  {0} is {1}", WebServer, bStatus);
                            }
                            catch (Exception ex)
                            {
                                CVSPUtilsNamespace.CVSPLogger.DebugLow(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                            }
                        }
                        // StatusList is assigned only when the query and loop finish; if the outer
                        // try fails the entry is still added below without it.
                        property.StatusList = ExtraInfo;
                    }
                    catch (Exception ex)
                    {
                        CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                        bStatus = false;
                    }
                    items.Add(property);
                    CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Sending RBS Properties for DB {0} Webapp {1} Cachelocation{2}", property.sDatabaseName, property.sWebApplicaton, property.sRBSCacheLocation);
                }
            }
            catch (Exception ex)
            {
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
            }
            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Completed Successfully");
            return items;
        }
        /// <summary>
        /// restarts the timer service.
        /// </summary>
        public void RestartTimerService()
        {
            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Restarting Timer Service.");
            // Stops the timer service, waits 30 seconds, then starts it again; both calls block
            // for up to 90 seconds each while waiting for the new state.
            TimerStop();
            System.Threading.Thread.Sleep(30000); // wait 30 seconds
            TimerStart();
            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Completed Restarting Timer Service.");
        }
        /// <summary>
        /// Stop the SP timer service
        /// </summary>
        public static void TimerStop()
        {
            // This controls the service by the service name of the SharePoint timer service.
            // It does nothing unless the service is running.
            System.ServiceProcess.ServiceController timer = new System.ServiceProcess.ServiceController("SPTimerV4");
            // SPTimerV4 is the service name of the SharePoint timer service. WaitForStatus throws
            // a TimeoutException if the service has not stopped within 1 minute 30 seconds.
            if (timer.Status == System.ServiceProcess.ServiceControllerStatus.Running)
            {
                timer.Stop();
                timer.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 30));
            }
        }
        /// <summary>
        /// Restart the SP Timer service.
        /// </summary>
        public static void TimerStart()
        {
            System.ServiceProcess.ServiceController timer = new System.ServiceProcess.ServiceController("SPTimerV4");
            // The service is started only when it reports Stopped, so one still in StopPending is
            // not started by this call.
            if (timer.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
            {
                timer.Start();
                timer.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, new TimeSpan(0, 1, 30));
            }
        }
        /// <summary>
        /// Restart IIS
        /// </summary>
        public void RestartIIS()
        {
            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Restarting IIS.");
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "cmd";
                // /NOFORCE stops iisreset from forcibly ending IIS processes if they do not stop
                // gracefully; the call blocks until iisreset exits.
                p.StartInfo.Arguments = "/C iisreset /RESTART /NOFORCE";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.Start();
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                // Only an exception while starting the process is logged here; the completion
                // message follows regardless.
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
            }
            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Completed Restarting IIS.");
        }
        /// <summary>
        /// Gets content database from database name
        /// and Web application
        /// </summary>
        public Microsoft.SharePoint.Administration.SPContentDatabase GetContentDatabase(string sWebapplication, string sDBName)
        {
            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Getting Contentdatabase for DB {0} and WebApp {1}", sDBName, sWebapplication);
            Microsoft.SharePoint.Administration.SPContentDatabase database = null;
            try
            {
                // The URL must resolve to a web application in this farm; a null lookup returns
                // null at once.
                Microsoft.SharePoint.Administration.SPWebApplication webApplication = Microsoft.SharePoint.Administration.SPWebApplication.Lookup(new Uri(sWebapplication));
                if (webApplication == null)
                {
                    return database;
                }
                Microsoft.SharePoint.Administration.SPContentDatabaseCollection databases = webApplication.ContentDatabases;
                foreach (Microsoft.SharePoint.Administration.SPContentDatabase db in databases)
                {
                    // Names are compared case-insensitively and the first match is returned.
                    if (db.Name.ToLower() == sDBName.ToLower())
                    {
                        database = db;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A malformed URL or lookup error is only logged and the method returns null, the
                // same result as no match, so callers must check for null.
                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
            }
            return database;
        }
        /// <summary>
        /// Gets All web Application
        /// </summary>
        public static System.Collections.ObjectModel.Collection<Microsoft.SharePoint.Administration.SPWebApplication> GetAllWebApplications()
        {
            System.Collections.ObjectModel.Collection<Microsoft.SharePoint.Administration.SPWebApplication> webApplications = new System.Collections.ObjectModel.Collection<Microsoft.SharePoint.Administration.SPWebApplication>();
            
            // Collects the web applications of every SPWebService in the local farm; other service
            // types are skipped.
            Microsoft.SharePoint.Administration.SPServiceCollection services = Microsoft.SharePoint.Administration.SPFarm.Local.Services;
            foreach (Microsoft.SharePoint.Administration.SPService service in services)
            {
                if (service is Microsoft.SharePoint.Administration.SPWebService)
                {
                    Microsoft.SharePoint.Administration.SPWebService webServices = (Microsoft.SharePoint.Administration.SPWebService)service;
                    foreach (Microsoft.SharePoint.Administration.SPWebApplication webapplication in webServices.WebApplications)
                    {
                        webApplications.Add(webapplication);
                    }
                }
            }
            return webApplications;
        }
        /// <summary>
        /// get Configuration database from farm
        /// </summary>
        public static string GetConfigDatabaseServer()
        {
            Microsoft.SharePoint.Administration.SPFarm farm = Microsoft.SharePoint.Administration.SPFarm.Local;
            string sDBServer = "";
            // Searches every database of every database service instance for the one whose
            // TypeName is Configuration Database.
            foreach (Microsoft.SharePoint.Administration.SPDatabaseService srv in farm.Services.OfType<Microsoft.SharePoint.Administration.SPDatabaseService>())
            {
                foreach (Microsoft.SharePoint.Administration.SPDatabaseServiceInstance dbSrvInstance in srv.Instances)
                {
                    foreach (Microsoft.SharePoint.Administration.SPDatabase db in dbSrvInstance.Databases)
                    {
                        if (db.TypeName == "Configuration Database")
                        {
                            // The loops do not break, so the last matching database wins; an empty
                            // string is returned when none matches. This server hosts the tracking
                            // tables used throughout this class.
                            sDBServer = db.ServiceInstance.DisplayName;
                        }
                    }
                }
            }
            return sDBServer;
        }
        /// <summary>
        /// Gets SP version
        /// </summary>
        public int GetSharePointVersion()
        {
            try
            {
                // Probes SharePoint assembly major versions 15, 14, 12 and 11 in that order and
                // returns the first that loads, or 0 when none does.
                System.Reflection.Assembly.Load("Microsoft.SharePoint, Version=15.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                return 15;
            }
            catch
            {
            }
            try
            {
                System.Reflection.Assembly.Load("Microsoft.SharePoint, Version=14.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                return 14;
            }
            catch
            {
            }
            try
            {
                System.Reflection.Assembly.Load("Microsoft.SharePoint, Version=12.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                return 12;
            }
            catch
            {
            }
            try
            {
                System.Reflection.Assembly.Load("Microsoft.SharePoint, Version=11.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                return 11;
            }
            catch
            {
            }
            return 0;
        }
        /// <summary>
        /// Gets SP log path
        /// </summary>
        public string GetSharepointLogPath()
        {
            int iSpVersion = GetSharePointVersion();

            // Builds the registry key from the major version, so 14 gives the key ending in 14.0;
            // a result of 0 gives a key ending in 0.0.
            string commonKeyName = "SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\" + iSpVersion + ".0";

            string buildVersion = "";
            Microsoft.Win32.RegistryKey clientKeyName;

            try
            {
                // OpenSubKey returns null for a missing key, and reading Name from it then throws
                // into the catch, so the method returns an empty string.
                clientKeyName = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(commonKeyName);

                buildVersion = Microsoft.Win32.Registry.GetValue(clientKeyName.Name, "Location", null).ToString();
                // LOGS is appended directly to the Location value, so the result is a folder path
                // only when that value ends with a backslash.
                buildVersion = buildVersion + "LOGS";
                if ((clientKeyName) != null)
                {
                    clientKeyName.GetValue("Version").ToString();
                }


                CVSPUtilsNamespace.CVSPLogger.DebugLow("Sharepoint Build Version : {0}", buildVersion);
            }
            catch (Exception ex)
            {
                CVSPUtilsNamespace.CVSPLogger.debug("Exception  {0}", ex.ToString());
            }
            return buildVersion;
        }
        /// <summary>
        /// Install RBS for a list of content databases 
        /// from the input from GUI
        /// </summary>
        public bool InstallRBSfromGui(List<RBSProperties> RBSProp)
        {
            // Holds the result for the last database processed, so earlier failures do not show in
            // the return value.
            bool bRes = false;
            // Every status row this method writes is keyed by database name and this server's
            // name, so each server tracks its own progress.
            Microsoft.SharePoint.Administration.SPServer localServer = Microsoft.SharePoint.Administration.SPServer.Local;
            // Read once before the loop and used as the server of all tracking tables for every
            // database.
            string sconfigServer = GetConfigDatabaseServer();
            foreach (RBSProperties property in RBSProp)
            {
                try
                {
                        CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "RBS Installation Started for {0}", property.sDatabaseName);
                        bRes = true;
                        // These shared fields are overwritten for each database, so any other code
                        // reading them during a run sees the database currently being processed.
                        m_sDBName = property.sDatabaseName;
                        m_sDBName = m_sDBName.Trim();
                        m_sWebApp = property.sWebApplicaton;
                        m_sCacheLocation = property.sRBSCacheLocation;
                        Microsoft.SharePoint.Administration.SPContentDatabase sContentDB = GetContentDatabase(m_sWebApp, m_sDBName);

                        // A database not found in the web application is recorded as Failed for
                        // this server, and the loop moves on.
                        if (sContentDB == null)
                        {
                            CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "DB not found");
                            CVSPRBSQuerries.AddEntrytoConfTable(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.Failed));
                            bRes = false;
                            continue;
                        }

                        m_sDBServer = sContentDB.Server;
                        // On the first run the tracking tables are created and the farm's web
                        // servers registered in them.
                        if (!CVSPRBSQuerries.CheckCVDBExists(sconfigServer))
                        {
                            CVSPRBSQuerries.CreateDatabaseTables(sconfigServer);
                            GetFrontEndWebservers(sconfigServer);
                        }
                        if (bRes == true && CVSPRBSQuerries.GetDBId(sconfigServer, m_sDBName) < 1)
                        {
                            bRes = CVSPRBSQuerries.AddEntrytoCVDBTable(sconfigServer, property);
                        }
                        // This snapshot of the status drives the three stage checks below;
                        // statuses written by those stages do not change it until it is read again
                        // after them.
                        int nstatus = CVSPRBSQuerries.GetStatusforDB(sconfigServer, m_sDBName, localServer.Name);
                        // Zero or below means no row exists for this server, so one is added with
                        // Status.None; the snapshot stays below every stage, so every stage runs.
                        if (nstatus <= 0)
                        {
                            CVSPRBSQuerries.AddEntrytoConfTable(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.None));
                        }
                        m_sDBServer = sContentDB.Server;
                        m_sCacheLocation = property.sRBSCacheLocation;
                        // Prepare the Database by setting compatibility & enabling FILESTREAM
                        if (bRes == true && nstatus < (int)Status.Initialize)
                        {
                            // Prepares the database, setting compatibility and enabling
                            // FILESTREAM; on failure the database is marked Failed and skipped, so
                            // later stages never run on an unprepared database.
                            bRes = CVSPRBSQuerries.PrepareDatabaseforRBS(m_sDBServer, m_sDBName);
                            if (bRes)
                            {
                                CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.Initialize));
                            }
                            else
                            {
                                CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.Failed));
                                // continue skips the success or failure log at the end of the loop
                                // for this database.
                                continue;
                            }
                        }
                        // Check if RBS has been already enabled
                        if (bRes == true && nstatus < (int)Status.Msi)
                        {
                            // The cache location is passed as the MSI root folder, so the MSI
                            // files must be in the share and the install log is written there.
                            bRes = Installrbs(m_sDBServer, m_sDBName, m_sCacheLocation, m_sWebApp);
                            if (bRes)
                            {
                                CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.Msi));
                            }
                            else
                            {
                                CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.Failed));
                                continue;
                            }
                        }
                        if (bRes == true && nstatus < (int)Status.CVRBSProvider)
                        {
                            // The share must be reachable from this server before the provider is
                            // registered with a data folder under it; otherwise the database is
                            // marked Failed.
                            if (CheckAccess(m_sCacheLocation))
                            {
                                bRes = InstallCVprovider(m_sDBServer, m_sDBName, CVRBSPRoviderName, m_sCacheLocation, m_sWebApp, property.nMinimumBlobStorageSize);
                            }
                            else
                            {
                                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Cannot Access Shared Location {0}.", m_sCacheLocation);
                                CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.Failed));
                                continue;
                            }
                            if (bRes)
                            {
                                CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.CVRBSProvider));
                            }
                            else
                            {
                                CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.Failed));
                                continue;
                            }
                        }
                        // Read again because the stages above may have moved the status; a Running
                        // status left by an interrupted enable is set back to CVRBSProvider so the
                        // enable is tried again.
                        nstatus = CVSPRBSQuerries.GetStatusforDB(sconfigServer, m_sDBName, localServer.Name);
                        if (nstatus == (int)Status.Running)
                        {
                            CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.CVRBSProvider));
                        }
                        // Enabling runs only when ReadyForRBSEnable reports this database as ready
                        // and it is not already enabled, so a rerun on an enabled database does
                        // not enable it again.
                        if (bRes == true && CVSPRBSQuerries.ReadyForRBSEnable(sconfigServer, m_sDBName) && nstatus != (int)Status.RBSEnabled)
                        {
                            // Check that database is in running state before enabling rbs for that database 
                            bRes = CVSPRBSQuerries.DatabaseAvailable(m_sDBName, sconfigServer);
                            // This loop has no limit. It checks again every 30 seconds until
                            // DatabaseAvailable returns true and never ends if the database stays
                            // unavailable.
                            while (bRes == false)
                            {
                                System.Threading.Thread.Sleep(30000); // wait 30 seconds
                                bRes = CVSPRBSQuerries.DatabaseAvailable(m_sDBName, sconfigServer);
                            }

                            try
                            {
                                // The row is marked Running before the settings change, and the
                                // catch below resets it to CVRBSProvider so a later run retries
                                // the enable.
                                CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.Running));
                                Microsoft.SharePoint.Administration.SPContentDatabase sDatabase = GetContentDatabase(m_sWebApp, m_sDBName);
                                Microsoft.SharePoint.Administration.SPRemoteBlobStorageSettings remoteBlob = sDatabase.RemoteBlobStorageSettings;

                                // Sizes are given in the input's units and multiplied by 1024, so
                                // 256 becomes 262144 bytes; the size is set both before and after
                                // the provider is activated.
                                sDatabase.RemoteBlobStorageSettings.MinimumBlobStorageSize = property.nMinimumBlobStorageSize*1024;
                                remoteBlob.Enable();
                                remoteBlob.SetActiveProviderName(CVRBSPRoviderName);
                                remoteBlob.MinimumBlobStorageSize = property.nMinimumBlobStorageSize * 1024;
                                CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.RBSEnabled));
                            }
                            catch (Exception ex)
                            {
                                CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.CVRBSProvider));
                                CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                                bRes = false;
                            }
                        }
                }
                catch (Exception ex)
                {
                    // Any exception not handled in the stages marks this database Failed for this
                    // server and lets the loop continue with the next database.
                    CVSPRBSQuerries.UpdateStatus(sconfigServer, m_sDBName, localServer.Name, Convert.ToInt32(Status.Failed));
                    CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                    bRes = false;
                }
                if (bRes)
                {
                    CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, " Completed Successfully for {0} for server {1}", m_sDBName, localServer.Name);
                }
                else
                {
                    CVSPUtilsNamespace.CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, " Failed for {0} for server {1}", m_sDBName, localServer.Name);
                }

            }
            return bRes;
        }
    }
}
