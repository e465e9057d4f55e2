/*
 * Backs up and restores one SharePoint web through the SharePoint content deployment API, moving
 * the data between a work folder and a zip archive. ExportSite exports the web into a folder named
 * after the backup file without its extension, packs that folder with an external zip.exe, then
 * removes the folder. ImportSite unpacks the archive into the same kind of folder with unzip.exe,
 * may delete the existing web first, imports it, then removes the folder. Settings and the
 * directory holding the zip tools come from registry subkeys under a path set by Initialize, so
 * Initialize must run before any other call. The import runs on a worker thread that is joined at
 * once, and the two sides exchange data through instance fields.
 */
using System;
using System.IO;
using System.Security.Principal;

using System.Diagnostics;
using System.Threading;

namespace SPV3BridgeServer
{
    /// <summary>
    /// Keeps per-instance state, namely the registry focus and the fields shared with the import
    /// thread, so one instance carries one import at a time.
    /// </summary>
    public class SelneRioHelper
    {
        //
        // Directs where the registry values are read from
        //
        private string				m_focus = "";

        /// <summary>
        /// These three fields pass data between ImportSPObject and ImportThread. The settings go in
        /// before the thread starts, and the result and message are read back only after Join
        /// returns.
        /// </summary>
        private Microsoft.SharePoint.Deployment.SPImportSettings m_importSettings;
        private bool				m_importRet;
        private string				m_importErrorMessage = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public SelneRioHelper()
        {
        }

        /// <summary>
        /// Sets the last part of the registry path used by every registry read, so a different
        /// focus reads a different set of values.
        /// </summary>
        public void Initialize(string focus)
        {
            m_focus = focus;
        }

        /// <summary>
        /// Forwards every message to the shared event logger singleton, together with a level and
        /// the name of the calling method.
        /// </summary>
        private void Log(int level, string strFunction, string strFormat, params object[] args)
        {
            ManagedLogging.EvEventLogger.Instance.Debug( level, strFunction, strFormat, args );
        }

        ///
        ///  Registry helper methods
        ///

        private Microsoft.Win32.RegistryKey openRegistryKey( string key )
        {
            // The key path is the fixed base, then the focus, then an optional subkey. For
            // example, key "Base" adds "\Base" after the focus.
            String keyPath = "SOFTWARE\\PelveVel Systems\\Galaxy\\" + m_focus;
            if( key.Length > 0 ) { keyPath += "\\"; keyPath += key; }

            Microsoft.Win32.RegistryKey localKey = null;
            try
            {
                // OpenSubKey without a writable flag opens the key read-only. If the key is
                // missing, it is created so later reads find an empty key and fall back to their
                // defaults.
                localKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath);
                if( localKey == null )
                {
                    localKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyPath);
                }
            }
            catch
            {
                // Any failure to open or create the key, such as missing access rights to the
                // local machine hive, yields null, and callers then use their default value.
                localKey = null;
            }
            return localKey;
        }

        private string getRegistryValue(string key, string entry, string defaultValue)
        {
            // Each call opens the key and closes it again, so no handle is kept between reads.
            Microsoft.Win32.RegistryKey localKey = openRegistryKey(key);

            string ret = defaultValue;

            if (localKey != null)
            {
                // GetValue returns defaultValue when the entry is missing, and ToString turns any
                // stored type into text. A DWORD of 1 becomes "1".
                ret = (localKey.GetValue(entry, defaultValue)).ToString();
                localKey.Close();
            }
            return ret;
        }

        public string getSPDocAgentRegistryValue(string entry, string defaultValue)
        {
            return getRegistryValue("MSSharepointDocAgent", entry, defaultValue);
        }

        public int getSPDocAgentRegistryValue(string entry, int defaultValue)
        {
            // The default goes through text so one string lookup serves both cases. With default 5
            // and no entry this gives "5" and then 5. A stored value that is not numeric makes
            // Int32.Parse throw.
            string val = getSPDocAgentRegistryValue(entry, defaultValue.ToString());
            return Int32.Parse(val);
        }

        public bool getSPDocAgentRegistryValue(string entry, bool defaultValue)
        {
            int def = 0;
            if (defaultValue) { def = 1; }
            // Booleans are stored as numbers. Any nonzero value reads as true, so "2" gives true
            // and "0" gives false, and a default of true is looked up as 1.
            int val = getSPDocAgentRegistryValue(entry, def);
            if (val != 0) { return true; }
            return false;
        }

        // Site Export backup enabled - true = use export for backup
        public bool getSiteExportEnabled()
        {
            return getSPDocAgentRegistryValue("bSiteExportEnabled", false);
        }

        // Exclude site export dependencies (Solution files ..)
        public bool getSiteExportExcludeDependencies(bool defaultValue)
        {
            return getSPDocAgentRegistryValue("bSiteExportExcludeDependencies", defaultValue);
        }

        // Default site import setting (may be overridden on restore)
        public bool getSiteImportRetainObjectIdentity(bool defaultValue)
        {
            return getSPDocAgentRegistryValue("bSiteImportRetainObjectIdentity", defaultValue);
        }

        public string getBaseHomeDir()
        {
            string val = "";
            try
            {
                val = getRegistryValue("Base", "dBASEHOME", "");
            }
            catch
            {
            }

            return val;
        }

        private string GenerateExportLocation(string fileName)
        {
            string val = "";
            // Only the last '.' in the file name counts. For example, "a.b\site.zip" gives
            // "a.b\site", and "a.b\site" gives "" because the file name has no extension.
            int lastIndex = fileName.LastIndexOf('.');
            // The last separator is found so that a dot in a folder name is not taken as the
            // file's extension.
            int lastSep = fileName.LastIndexOfAny(new char[] { '\\', '/' });
            // no extension - error
            if (lastIndex == -1 || lastIndex < lastSep) { return ""; }

            val = fileName.Substring(0, lastIndex);
            return val;
        }

        /// <summary>
        /// Note that SiteUrl can contain a / to indicate a subsite
        /// </summary>
        public int ExportSite(string WebApplicationName, string siteUrl, string backupFile, ref string errExceptionMsg)
        {
            string methodName = "ExportSite";
            try
            {
                bool ret = false;

                // The work folder sits beside the backup file, so "D:\bk\site.zip" exports into
                // "D:\bk\site".
                string exportLocation = GenerateExportLocation(backupFile);

                using (Microsoft.SharePoint.SPSite spSite = new Microsoft.SharePoint.SPSite(siteUrl))
                {
                    using (Microsoft.SharePoint.SPWeb spWeb = spSite.OpenWeb())
                    {
                        // OpenWeb can return a web whose URL differs from the one asked for. Any
                        // difference after trimming is treated as the requested site not existing,
                        // and nothing is exported.
                        if (!CompareUrl(siteUrl, spWeb.Url))
                        {
                            errExceptionMsg = "Site does not exist";
                            Log(-1, methodName, "Site {0} does not exist - {1} was opened", siteUrl, spWeb.Url);
                            return -1;
                        }

                        // When the registry has no entry, dependencies are left out by default.
                        bool excludeDependencies = getSiteExportExcludeDependencies(true);

                        // The export is started inside both using blocks because it needs the open
                        // site collection and the web's ID. The objects are disposed before
                        // zipping starts.
                        ret = ExportSPObject(spSite, spWeb.ID, Microsoft.SharePoint.Deployment.SPDeploymentObjectType.Web, exportLocation, excludeDependencies, ref errExceptionMsg);
                    }
                }

                if (ret)
                {
                    // The archive is built only if the export succeeded, so a failed export never
                    // yields a new backup file.
                    ret = CompressFiles(exportLocation, backupFile);
                }

                // The work folder is removed whatever the outcome, including after a failed export
                // or zip.
                RemoveExportFiles(exportLocation);


                if (!ret) { return -1; } // failure
                return 0;
            }
            catch (System.Exception ex)
            {
                Log(-1, methodName, "Exception in ExportSite - {0}", ex.ToString());
                errExceptionMsg = ex.Message;
                return -1;
            }
        }

        private bool ExportSPObject(Microsoft.SharePoint.SPSite spSite, Guid id, Microsoft.SharePoint.Deployment.SPDeploymentObjectType type, string exportLocation, bool excludeDependencies, ref string errExceptionMsg)
        {
            string methodName = "ExportSPObject";
            try
            {
                Microsoft.SharePoint.Deployment.SPExportSettings settings = new Microsoft.SharePoint.Deployment.SPExportSettings();
                // The export runs against the site collection URL. The web to export is picked out
                // by the ID and type added to ExportObjects below.
                settings.SiteUrl = spSite.Url;
                settings.ExportMethod = Microsoft.SharePoint.Deployment.SPExportMethodType.ExportAll;

                // Leaving deployment compression off makes the export write plain files into
                // FileLocation, which CompressFiles then packs into one archive.
                settings.FileCompression = false;           // backup will do the compression

                settings.CommandLineVerbose = false;
                settings.ExcludeDependencies = excludeDependencies;
                settings.OverwriteExistingDataFile = true;
                settings.IncludeVersions = Microsoft.SharePoint.Deployment.SPIncludeVersions.All;
                settings.IncludeSecurity = Microsoft.SharePoint.Deployment.SPIncludeSecurity.All;

                settings.FileLocation = exportLocation;

                // The log is written inside the work folder, so it is removed together with the
                // exported files.
                settings.LogFilePath = exportLocation + "\\export.log";

                Microsoft.SharePoint.Deployment.SPExportObject exportObject = new Microsoft.SharePoint.Deployment.SPExportObject();
                exportObject.Id = id;
                exportObject.Type = type;
                // Content means the web's lists, items and other content are exported along with
                // it.
                exportObject.IncludeDescendants = Microsoft.SharePoint.Deployment.SPIncludeDescendants.Content;

                settings.ExportObjects.Add(exportObject);       // export objects

                Microsoft.SharePoint.Deployment.SPExport exp = new Microsoft.SharePoint.Deployment.SPExport(settings);

                // Run blocks until the export ends. Any exception is turned into a false return,
                // and its message goes into errExceptionMsg.
                exp.Run();
            }
            catch (System.Exception ex)
            {
                Log(-1, methodName, "Exception exporting object - {0}", ex.ToString());
                errExceptionMsg = ex.Message;
                return false;
            }

            return true; //Success
        }

        public int ImportSite(string WebApplicationName, string siteUrl, string restoreFile, bool outOfPlace, bool overwrite, ref string errExceptionMsg)
        {
            string methodName = "ImportSite";
            try
            {
                bool ret = false;

                Microsoft.SharePoint.SPSite spSite = null;
                Microsoft.SharePoint.SPWeb spWeb = null;

                bool bExistingSiteCollection = false;

                bool bExistingSite = false;
                string parentWebUrl = "";

                string exportLocation = GenerateExportLocation(restoreFile);

                try
                {
                    // If the constructor throws, the catch below logs the error and
                    // bExistingSiteCollection stays false, so the method returns "Site Collection
                    // does not exist".
                    spSite = new Microsoft.SharePoint.SPSite(siteUrl);

                    if (spSite != null)
                    {
                        bExistingSiteCollection = true;

                        spWeb = spSite.OpenWeb();
        
                        if (spWeb != null)
                        {
                            if (CompareUrl(siteUrl,spWeb.Url))
                            {
                                bExistingSite = true;

                                if (overwrite)
                                {
                                    // The archive is unpacked before the delete, so one that fails to
                                    // unzip leaves the existing site in place.
                                    ret = UncompressFiles(exportLocation, restoreFile);
                                    // A failed unzip returns -1 here, before anything is deleted.
                                    // The finally block still disposes the site objects.
                                    if (!ret) { return -1; } // failure

                                    bool retOld = false;
                                    try
                                    {
                                        Log(-1, methodName, "Deleting site {0} for overwrite", spWeb.Url);
                                        // If the delete fails, the error is only logged and the
                                        // import below still runs over the existing web.
                                        spWeb.Delete();
                                        retOld = true;
                                    }
                                    catch (System.Exception ex)
                                    {
                                        Log(-1, methodName, "Exception deleting site {0}", spWeb.Url);
                                        Log(2, methodName, "Exception deleting site {0} - {1}", spWeb.Url, ex.ToString());
                                    }
                                }
                            }
                            else
                            {
                                Log(-1, methodName, "Site {0} does not exist, opened Web URL {1} does not match",siteUrl, spWeb.Url);
                            }
                        }
                        else
                        {
                            Log(-1, methodName, "Site {0} does not exist", siteUrl);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Errors while opening the site are logged, and the decision is left to the
                    // flags checked after the finally block.
                    Log(-1, methodName, "Exception opening url {0} - {1}", siteUrl, ex.ToString());
                }
                finally
                {
                    // dispose of the web and site collection objects
                    if (spSite != null) { spSite.Dispose(); }
                    if (spWeb != null) { spWeb.Dispose(); }
                }

                // The import needs an existing site collection, and it never creates one.
                if (!bExistingSiteCollection)
                {
                    Log(-1, methodName, "No Site collection exists for {0}", siteUrl);
                    errExceptionMsg = "Site Collection does not exist";
                    return -1;
                }

                // A site that exists is kept unless overwrite was asked for. A missing site is
                // imported whatever overwrite says.
                if (bExistingSite && !overwrite)
                {
                    Log(-1, methodName, "Site exists for {0} and overwrite is not selected", siteUrl);
                    errExceptionMsg = "Site already exists";
                    return -1;
                }
                // For both the restore out of place and restore in place, we will import into the same site collection

                // uncompress the contents, unless the overwrite above has unpacked them already
                if (!ret) { ret = UncompressFiles(exportLocation, restoreFile); }
                // Here ret is true either from the unzip done during overwrite or from this one,
                // so the archive is unpacked exactly once.
                if (!ret) { return -1; } // failure

                bool retainIdentity = false;

                if (!outOfPlace) { retainIdentity = true; }
                // In-place restores keep object identity by default and out-of-place restores do
                // not. A registry entry, if present, overrides both.
                retainIdentity = getSiteImportRetainObjectIdentity(retainIdentity);

                if (outOfPlace)
                {
                    parentWebUrl = siteUrl.TrimEnd('/').Substring(0, siteUrl.TrimEnd('/').LastIndexOf('/'));
                }

                if (ret)
                {
                    ret = ImportSPObject(siteUrl, parentWebUrl, exportLocation, retainIdentity, ref errExceptionMsg);
                }

                // The unpacked files are removed whether the import succeeded or not.
                RemoveExportFiles(exportLocation);

                if (!ret) { return -1; } // failure
                return 0;
            }
            catch (System.Exception ex)
            {
                Log(-1, methodName, "Exception in ImportSite - {0}", ex.ToString());
                errExceptionMsg = ex.Message;
                return -1;
            }
        }
    
        private bool ImportSPObject(string siteUrl, string parentWebUrl, string importLocation, bool retainIdentity, ref string errExceptionMsg)
        {
            string methodName = "ImportSPObject";
            try
            {
                Microsoft.SharePoint.Deployment.SPImportSettings settings = new Microsoft.SharePoint.Deployment.SPImportSettings();
                settings.SiteUrl = siteUrl;
                // WebUrl is set only for an out-of-place restore. Otherwise the import target
                // comes from SiteUrl and the retained object identity.
                if (parentWebUrl.Length > 0) { settings.WebUrl = parentWebUrl; }
                settings.FileCompression = false;               // restore will do the compression
                settings.RetainObjectIdentity = retainIdentity; // true = restore in place, otherwise it is a restore out of place

                settings.CommandLineVerbose = false;
                // Non-fatal errors are logged by the import, but they do not stop it or make it
                // fail.
                settings.HaltOnNonfatalError = false;

                settings.FileLocation = importLocation;

                settings.UpdateVersions = Microsoft.SharePoint.Deployment.SPUpdateVersions.Overwrite;
                settings.IncludeSecurity = Microsoft.SharePoint.Deployment.SPIncludeSecurity.All;
 
                settings.UserInfoDateTime = Microsoft.SharePoint.Deployment.SPImportUserInfoDateTimeOption.ImportAll;

                // The result fields are reset before each run, so a value from an earlier import
                // is never read as this one's.
                m_importRet = false;
                m_importErrorMessage = "";
                m_importSettings = settings;
                Thread t = new Thread(new ThreadStart(ImportThread));
                Log(-1, methodName, "Import started for {0}", siteUrl);
                t.Start();
                // Join makes the call synchronous, so m_importRet and m_importErrorMessage are
                // read below only after the thread has finished.
                t.Join();

                Log(-1, methodName, "Import completed for {0}", siteUrl);
            }
            catch (System.Exception ex)
            {
                Log(-1, methodName, "Exception importing object - {0}", ex.ToString());
                return false;
            }
            // Only a failed import fills errExceptionMsg, and the message is the one ImportThread
            // stored.
            if (!m_importRet) { errExceptionMsg = m_importErrorMessage; }

            return m_importRet;
        }

        private void ImportThread()
        {
            string methodName = "ImportThread";
            try
            {
                Microsoft.SharePoint.Deployment.SPImport imp = new Microsoft.SharePoint.Deployment.SPImport(m_importSettings);
                imp.Run();
                // m_importRet becomes true only if Run returns without throwing. Any exception
                // leaves it false and stores its message.
                m_importRet = true;
            }
            catch (System.Exception ex)
            {
                Log(-1, methodName, "Exception importing object - {0}", ex.ToString());
                m_importErrorMessage = ex.Message;
            }
        }

        ///
        ///  Compress / Uncompress / Removal methods
        ///
        private bool CompressFiles(string inputFolder, string outputFile)
        {
            string methodName = "CompressFiles";
            bool ret = false;

            try
            {
                Process proc = new Process();
                string baseDir = getBaseHomeDir();
                // The tool is run from the base home directory read from the registry, with -r so
                // the whole folder tree is added to the archive.
                proc.StartInfo.FileName = baseDir + "\\zip.exe";
                proc.StartInfo.Arguments = string.Format("-r \"{0}\" \"{1}\"", SafeArgument(outputFile), SafeArgument(inputFolder));
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                if (!proc.Start())
                {
                    Log(-1, methodName, "failed to start zip process");
                    return false;
                }
                // The call blocks until the tool exits. Only exit code 0 counts as success, and
                // any other code returns false.
                proc.WaitForExit();
                if (proc.ExitCode != 0)
                {
                    Log(-1, methodName, "zip process returned exit code {0}", proc.ExitCode);
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                Log(-1, methodName, "Exception compressing files - {0}", ex.ToString());
            }
            // This line is reached only after an exception, so ret is still false here.
            return ret;
        }

        private bool UncompressFiles(string outputFolder, string inputFile)
        {
            string methodName = "UncompressFiles";
            bool ret = false;

            try
            {
                Process proc = new Process();
                string baseDir = getBaseHomeDir();
                // Here -j drops folder names from the stored paths, so every file lands directly
                // in outputFolder. Then -d names that folder as the destination.
                proc.StartInfo.FileName = baseDir + "\\unzip.exe";
                proc.StartInfo.Arguments = string.Format("-j \"{0}\" -d \"{1}\"", SafeArgument(inputFile), SafeArgument(outputFolder));
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                if (!proc.Start())
                {
                    Log(-1, methodName, "failed to start unzip process");
                    return false;
                }
                // As with zip, the call waits for the tool to exit, and only exit code 0 counts as
                // success.
                proc.WaitForExit();
                if (proc.ExitCode != 0)
                {
                    Log(-1, methodName, "unzip process returned exit code {0}", proc.ExitCode);
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                Log(-1, methodName, "Exception uncompressing files - {0}", ex.ToString());
            }
            return ret;
        }

        // paths cannot hold quotes, so strip them to keep each path a single argument
        private string SafeArgument(string value)
        {
            // A null path becomes an empty argument, and a path like a"b becomes ab.
            if (value == null) { return ""; }
            return value.Replace("\"", "");
        }

        private void RemoveExportFiles(string exportLocation)
        {
            string methodName = "RemoveExportFiles";
            try
            {
                // The work folder is deleted recursively, and a missing folder is skipped quietly.
                if (Directory.Exists(exportLocation))
                {
                    Directory.Delete(exportLocation, true);
                }
            }
            catch (System.Exception ex)
            {
                // A failed removal is only logged and does not change the caller's result.
                Log(-1, methodName, "Exception removing directory {0} - {1}", exportLocation, ex.ToString());
            }
        }

        private bool CompareUrl(string url1, string url2)
        {
            // start by trimming the urls
            url1 = url1.TrimEnd('/', '\\', ' '); 
            url2 = url2.TrimEnd('/', '\\', ' ');

            // case insensitive compare
            if (String.Compare(url1, url2, true) == 0)
            {
                return true;
            }

            // could not match url
            return false;
        }
    }
}
