/*
 * Exports a SharePoint web to a zip archive and restores a web from such an archive, taking its
 * options from registry values under a focus-specific key. Export opens the web and checks that
 * its URL matches the requested one. It then runs SPExport into a folder derived from the backup
 * file name, zips that folder with zip.exe from the configured base directory, and deletes the
 * folder. Import checks whether the site collection and the web exist, unpacks the archive with
 * unzip.exe, and deletes the existing web when overwrite is chosen. It then runs SPImport on a
 * separate thread, which passes its result back through instance fields. The public site methods
 * return 0 on success and -1 on failure, and failure paths may put a message in the ref argument.
 */
using System;
using System.Data;
using System.Diagnostics;
using Microsoft.Win32;
using Microsoft.SharePoint.Deployment;
using Microsoft.SharePoint;

using ManagedLogging;

namespace SPV4WSSBridgeServer
{
    /// <summary>
    /// supports sharename and galaxy focus
    /// </summary>
    public class SelneRioHelper
    {
        /// <summary>
        /// Subkey name appended to the fixed Galaxy registry path; it is empty until Initialize
        /// sets it, so every registry read depends on Initialize having run first.
        /// </summary>
        string m_focus = "";

        /// <summary>
        /// Hand-off between ImportSPObject and ImportThread: the settings are stored before the
        /// thread starts, and the result flag and message written by the thread are read only after
        /// Join returns.
        /// </summary>
        SPImportSettings m_importSettings = null;
        bool m_importRet = false;
        string m_importErrorMessage = "";
 
        public SelneRioHelper()
        {
        }

        public void Initialize(string focus)
        {
            m_focus = focus;
        }

        private void Log(int level, string strFunction, string strFormat, params Object[] args)
        {
            EvEventLogger.Instance.Debug(level, strFunction, strFormat, args);
        }

        private RegistryKey openRegistryKey(string key)
        {
            // Builds the path under HKLM, adding the subkey only when one is given. For example,
            // focus "ShareA" and key "Base" give "...\Galaxy\ShareA\Base", while an empty key
            // gives "...\Galaxy\ShareA".
            string fullkeypath = "SOFTWARE\\PelveVel Systems\\Galaxy\\" + m_focus;

            if (key.Length > 0)
            {
                fullkeypath += "\\";
                fullkeypath += key;
            }

            RegistryKey rk = null;
            try
            {
                // OpenSubKey opens read-only and returns null for a missing key, so the key is
                // created instead. Any exception, such as denied access, ends in null, and callers
                // then fall back to their default.
                rk = Registry.LocalMachine.OpenSubKey(fullkeypath);
                if (rk == null)
                    rk = Registry.LocalMachine.CreateSubKey(fullkeypath);
            }
            catch(System.Exception)
            {
                rk = null;
            }
            
            return rk;
        }

        private string getRegistryValue(string key, string entry, string defaultValue)
        {
            RegistryKey rk = openRegistryKey(key);
            string val = defaultValue;

            //get value
            if (rk != null)
            {
                // GetValue returns the default when the entry is absent, and ToString turns DWORD
                // and string values alike into text, so integers come back as decimal strings.
                val = rk.GetValue(entry, defaultValue).ToString();
                rk.Close();
            }

            return val;
        }

        public string getSPDocAgentRegistryValue(string entry, string defaultValue)
        {
            return getRegistryValue("MSSharepointDocAgent", entry, defaultValue);
        }

        public int getSPDocAgentRegistryValue(string entry, int defaultValue)
        {
            // The int default travels as text through the string overload. A stored value that is
            // not an integer makes int.Parse throw, and nothing here catches it.
            string defaultValueStr = getSPDocAgentRegistryValue(entry, defaultValue.ToString());
            return int.Parse(defaultValueStr);
        }

        public bool getSPDocAgentRegistryValue(string entry, bool defaultValue)
        {
            int defaultIntVal = 0;
            // Booleans are stored as integers: the default becomes 1 or 0, and any non-zero stored
            // value reads as true. For example, a stored 5 gives true.
            if (defaultValue) defaultIntVal = 1;

            int val = getSPDocAgentRegistryValue(entry, defaultIntVal);

            if (val != 0) return true;
            else return false;
        }

        public bool getSiteExportEnabled()
        {
            // Reads false unless the value is present and non-zero.
            return getSPDocAgentRegistryValue("bSiteExportEnabled", false);
        }

        public bool getSiteExportExcludeDependencies(bool defaultValue)
        {
            return getSPDocAgentRegistryValue("bSiteExportExcludeDependencies", defaultValue);
        }

        public bool getSiteImportRetainObjectIdentity(bool defaultValue)
        {
            return getSPDocAgentRegistryValue("bSiteImportRetainObjectIdentity", defaultValue);
        }

        public string getBaseHomeDir()
        {
            string basehome = "";
            try
            {
                basehome = getRegistryValue("Base", "dBASEHOME", "");
            }
            catch (System.Exception)
            {
            }

            return basehome;
        }

        /// <summary>
        /// Strips the last extension to get a working folder beside the backup file, e.g.
        /// "D:\bk\site1.zip" gives "D:\bk\site1". With no dot in the file name the result is empty, and the
        /// export, zip and cleanup steps then receive an empty path.
        /// </summary>
        private string GenerateExportLocation(string fileName)
        {
            string location = "";

            int lastIndex = fileName.LastIndexOf('.');
            // The dot has to come after the last path separator. "D:\bk.v2\site" gives "" because
            // its only dot is in a folder name, while "D:\bk\a.b.zip" gives "D:\bk\a.b".
            if (lastIndex == -1 || lastIndex < fileName.LastIndexOfAny(new char[] { '\\', '/' })) return "";

            location = fileName.Substring(0, lastIndex);

            return location;
        }

        public int ExportSite(string WebApplicationName, string siteUrl, string backupFile, ref string errExceptionMsg)
        {
            string functionName = "ExportSite";
            try
            {
                bool siteExportRet = false;

                string exportLocation;
                // The working folder sits beside the backup file and is created by the export,
                // then zipped and removed afterwards.
                exportLocation = GenerateExportLocation(backupFile);

                // The SPSite constructor throws when the URL resolves to no site collection, and
                // the outer catch turns that into -1 with the exception message.
                using (SPSite spSite = new SPSite(siteUrl))
                {
                    using (SPWeb spWeb = spSite.OpenWeb())
                    {
                        // A URL naming a web that does not exist can open a different web, as the
                        // log message shows. A URL mismatch after trimming and case folding is
                        // therefore treated as a missing site.
                        if (!CompareUrl(siteUrl, spWeb.Url))
                        {
                            errExceptionMsg = "Site does not exist";
                            Log(-1, functionName, "Site {0} does not exist - {1} was opened", siteUrl, spWeb.Url);
                            return -1;
                        }

                        // Dependencies are excluded unless the registry value says otherwise.
                        bool excludeDependencies = getSiteExportExcludeDependencies(true);

                        siteExportRet = ExportSPObject(spSite, 
                                                       spWeb.ID,
                                                       SPDeploymentObjectType.Web, 
                                                       exportLocation, 
                                                       excludeDependencies,
                                                       ref errExceptionMsg);
                    }
                }

                // The folder is zipped only after a successful export. It is removed whether or
                // not the export or the zip succeeded, so loose export files are not left behind.
                if (siteExportRet) siteExportRet = CompressFiles(exportLocation, backupFile);
                RemoveExportFiles(exportLocation);

                if (!siteExportRet) return -1;
                return 0;

            }
            catch (Exception ex)
            {
                Log(-1, functionName, "Exception in ExportSite - {0}", ex.ToString());
                errExceptionMsg = ex.Message;
                return -1;
            }
        }

        private bool ExportSPObject(SPSite spSite, 
                                    Guid id, 
                                    SPDeploymentObjectType type, 
                                    string exportLocation,
                                    bool excludeDependencies, 
                                    ref string errExceptionMsg)
        {
            string functionName = "ExportSPObject";

            try
            {
                SPExportSettings sPExportSettings = new SPExportSettings();
  
                sPExportSettings.SiteUrl = spSite.Url;
                // ExportAll requests a full export rather than changes only. FileCompression false
                // writes loose files into FileLocation, so the external zip can pack them.
                sPExportSettings.ExportMethod = SPExportMethodType.ExportAll;
                sPExportSettings.FileCompression = false;
                sPExportSettings.CommandLineVerbose = false;
                sPExportSettings.ExcludeDependencies = excludeDependencies;
                sPExportSettings.OverwriteExistingDataFile = true;
                sPExportSettings.IncludeVersions = SPIncludeVersions.All;
                sPExportSettings.IncludeSecurity = SPIncludeSecurity.All;
                sPExportSettings.FileLocation = exportLocation;
                // The log file is written inside the export folder, so it is zipped into the
                // archive and deleted along with the folder.
                sPExportSettings.LogFilePath = exportLocation + "\\export.log";

                SPExportObject export = new SPExportObject();
                export.Id = id;
                export.Type = type;
                // Content rather than All sends the web's lists and items without its child webs.
                export.IncludeDescendants = SPIncludeDescendants.Content;
                sPExportSettings.ExportObjects.Add(export);

                SPExport spExport = new SPExport(sPExportSettings);
                // Run is synchronous, and any exception from the settings or the run is logged and
                // returned as false with its message.
                spExport.Run();
            }
            catch (Exception ex)
            {
                Log(-1, functionName, "Exception exporting object - {0}", ex.ToString());
                errExceptionMsg = ex.Message;
                return false;
            }

            return true;
        }

        public int ImportSite(string WebApplicationName, string siteUrl, string restoreFile, 
                              bool outOfPlace, 
                              bool overwrite,
                              ref string errExceptionMsg)
        {
            string functionName = "ImportSite";

            try
            {
                bool siteImportRet = false;

                SPSite spSite = null;
                SPWeb spWeb = null;

                bool siteCollectionExists = false;
                bool siteExists = false;
                string siteImportLocation = "";

                string importLocation;
                // Derived the same way as on export, so an archive made by ExportSite unpacks into
                // a folder of the same name beside it.
                importLocation = GenerateExportLocation(restoreFile);

                //first check if the site exists
                try
                {
                    // The constructor throws when no site collection matches. The catch below only
                    // logs this, which leaves siteCollectionExists false, and that is then
                    // reported as "Site Collection does not exist".
                    spSite = new SPSite(siteUrl);
                    if (spSite != null)
                    {
                        siteCollectionExists = true;

                        //attempt to open web....  if exception site does not exist
                        spWeb = spSite.OpenWeb();
                        if (spWeb != null)
                        {
                            // On a mismatch a different web was opened, so siteExists stays false
                            // and the import goes ahead as the creation of a new web.
                            if (CompareUrl(siteUrl, spWeb.Url))
                            {
                                siteExists = true;

                                //if overwrite selected, try to delete the site first
                                if (overwrite)
                                {
                                    // The archive is unpacked before the delete, so one that fails
                                    // to unzip leaves the existing site in place.
                                    siteImportRet = UncompressFiles(importLocation, restoreFile);
                                    // This early return still passes through the finally below,
                                    // which disposes the site and the web.
                                    if (!siteImportRet) return -1;

                                    try
                                    {
                                        Log(-1, functionName, "Deleting site {0} for overwrite", spWeb.Url);
                                        // A failed delete is only logged, and the import then runs
                                        // against the web that is still there.
                                        spWeb.Delete();
                                    }
                                    catch (Exception delEx)
                                    {
                                        Log(-1, functionName, "Exception deleting site {0}", spWeb.Url);
                                        Log(2, functionName, "Exception deleting site {0} - {1}", spWeb.Url, delEx.ToString());
                                    }
                                }
                            }
                            else
                            {
                                Log(-1, functionName, "Site {0} does not exist, opened Web URL {1} does not match", siteUrl, spWeb.Url);
                            }
                        }
                        else
                        {
                            Log(-1, functionName, "Site {0} does not exist", siteUrl);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(-1, functionName, "Exception opening url {0} - {1}", siteUrl, ex.ToString());
                }
                finally
                {
                    // Runs on every path, including the early return after a failed unzip and an
                    // exception while opening the URL.
                    if (spSite != null) spSite.Dispose();
                    if (spWeb != null) spWeb.Dispose();
                }
                
                
                //if a site does not exist, fail, we can't import into a subweb because we don;t know the parent web
                if (!siteCollectionExists)
                {
                    // Outcomes in order: no collection means failure; an existing web without
                    // overwrite means failure; every other case, including a missing web, goes on
                    // to the import.
                    Log(-1, functionName, "No Site collection exists for {0}", siteUrl);
                    errExceptionMsg = "Site Collection does not exist";
                    return -1;
                }
                else if (siteExists && !overwrite)
                {
                    Log(-1, functionName, "Site exists for {0} and overwrite is not selected", siteUrl);
                    errExceptionMsg = "Site already exists";
                    return -1;
                }

                // The overwrite above has unpacked the archive already when it ran.
                if (!siteImportRet) siteImportRet = UncompressFiles(importLocation, restoreFile);

                if (!siteImportRet) return -1;

                bool retainIdentity = false;
                if (!outOfPlace) retainIdentity = true;
                // The default is to retain identity for in-place restores and not for out-of-place
                // ones, and a registry value, when present, overrides both.
                retainIdentity = getSiteImportRetainObjectIdentity(retainIdentity);

                //if the site is being created out of place, the siteUrl is unchanged,
                //but we need to create the new site
                if (outOfPlace)
                    siteImportLocation = siteUrl.TrimEnd('/').Substring(0, siteUrl.TrimEnd('/').LastIndexOf('/'));

                if (siteImportRet) siteImportRet = ImportSPObject(siteUrl, siteImportLocation, importLocation, retainIdentity, ref errExceptionMsg);
                // The unpacked folder is removed whether the import succeeded or not.
                RemoveExportFiles(importLocation);

                if (!siteImportRet) return -1;
                return 0;
            }
            catch (Exception ex)
            {
                Log(-1, functionName, "Exception in ImportSite - {0}", ex.ToString());
                errExceptionMsg = ex.Message;
                return -1;
            }
        }

        private bool ImportSPObject(string siteUrl, 
                                    string parentWebUrl,
                                    string importLocation,
                                    bool retainIdentity,
                                    ref string errExceptionMsg)
        {   
            string functionName = "ImportSPObject";

            //need to do the import on a different thread here as the deployment object
            //sets the current thread culture in a try catch, and if it fails (in this
            //case throws an exception...  it leaves the current thread culture invalid,
            //which causes later calls to fail

            try
            {
                SPImportSettings importSettings = new SPImportSettings();

                importSettings.SiteUrl = siteUrl;
                // WebUrl is set only for out-of-place imports, and in-place imports leave it at
                // its default.
                if (parentWebUrl.Length > 0) 
                    importSettings.WebUrl = parentWebUrl;

                importSettings.FileCompression = false;
                importSettings.RetainObjectIdentity = retainIdentity;
                importSettings.CommandLineVerbose = false;
                // Non-fatal errors do not stop the run; only an exception from Run counts as
                // failure.
                importSettings.HaltOnNonfatalError = false;
                importSettings.FileLocation = importLocation;
                // Existing files at the target are replaced rather than given added versions.
                importSettings.UpdateVersions = SPUpdateVersions.Overwrite;
                importSettings.IncludeSecurity = SPIncludeSecurity.All;
                importSettings.UserInfoDateTime = SPImportUserInfoDateTimeOption.ImportAll;

                // The shared result fields are reset first, so a result or message from an earlier
                // import on this instance cannot be reported for this one.
                m_importRet = false;
                m_importErrorMessage = "";
                m_importSettings = importSettings;

                System.Threading.Thread impThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.ImportThread));

                Log(-1, functionName, "Import started for {0}", siteUrl);

                impThread.Start();
                // Join blocks until the thread ends, which keeps the call synchronous and makes
                // the fields read below hold what the thread wrote.
                impThread.Join();

                Log(-1, functionName, "Import completed for {0}", siteUrl);
            }
            catch (Exception ex)
            {
                Log(-1, functionName, "Exception importing object - {0}", ex.ToString());
                return false;
            }

            // The thread's message is copied out only on failure, so a successful import leaves
            // the caller's message as it was.
            if (!m_importRet) errExceptionMsg = m_importErrorMessage;

            return m_importRet;
        }

        private void ImportThread()
        {
            string functionName = "ImportThread";
            
            try
            {
                SPImport import = new SPImport(m_importSettings);
                import.Run();

                // This is reached only when Run returns without throwing; an exception leaves the
                // flag at the false set by ImportSPObject.
                m_importRet = true;

            }
            catch (Exception ex)
            {
                Log(-1, functionName, "Exception importing object - {0}", ex.ToString());
                m_importErrorMessage = ex.Message;
            }
        }
        
        private bool CompressFiles(string inputFolder, string outputFile)
        {
            string functionName = "CompressFiles";
            bool ret = false;
            try
            {
                Process process = new Process();

                string basehome = getBaseHomeDir();

                process.StartInfo.FileName = basehome + "\\zip.exe";
                // -r adds the folder's contents recursively, and the archive is written to the
                // backup file path.
                process.StartInfo.Arguments = string.Format("-r \"{0}\" \"{1}\"", outputFile, inputFolder);
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                // Start returns false when no new process was started.
                if (!process.Start())
                {
                    Log(-1, functionName, "failed to start zip process");
                    return false;
                }

                // wait for the zip process to exit
                process.WaitForExit();

                // Any non-zero exit code from the tool counts as failure, and a missing executable
                // makes Start throw, which is logged and yields false.
                if (process.ExitCode != 0)
                {
                    Log(-1, functionName, "zip process returned exit code {0}", process.ExitCode);
                    return false;
                }

                ret = true;
            }
            catch(Exception ex)
            {
                Log(-1, functionName, "Exception compressing files - {0}", ex.ToString());
            }

            return ret;
        }

        private bool UncompressFiles(string outputFolder, string inputFile)
        {
            string functionName = "CompressFiles";
            bool ret = false;
            try
            {
                Process process = new Process();

                string basehome = getBaseHomeDir();

                process.StartInfo.FileName = basehome + "\\unzip.exe";
                // -j drops the directory names stored in the archive, so the folder path recorded
                // by zip -r does not reappear under the target, and every entry lands directly in
                // it.
                process.StartInfo.Arguments = string.Format("-j \"{0}\" -d \"{1}\"", inputFile, outputFolder);
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                if (!process.Start())
                {
                    Log(-1, functionName, "failed to start unzip process");
                    return false;
                }


                // wait for the unzip process to exit
                process.WaitForExit();

                // As with zip, only exit code 0 counts as success.
                if (process.ExitCode != 0)
                {
                    Log(-1, functionName, "unzip process returned exit code {0}", process.ExitCode);
                    return false;
                }

                ret = true;
            }
            catch (Exception ex)
            {
                Log(-1, functionName, "Exception uncompressing files - {0}", ex.ToString());
            }

            return ret;
        }

        private void RemoveExportFiles(string exportLocation)
        {
            string functionName = "RemoveExportFiles";

            try
            {
                // Directory.Exists is false for an empty or missing path, so the empty location
                // from a name without an extension makes this a no-op. The delete is recursive,
                // and its failures are only logged.
                if (System.IO.Directory.Exists(exportLocation))
                    System.IO.Directory.Delete(exportLocation, true);
            }
            catch (Exception ex)
            {
                Log(-1, functionName, "Exception removing directory {0} - {1}", exportLocation, ex.ToString());
            }
        }

        private bool CompareUrl(string url1, string url2)
        {
            url1 = url1.TrimEnd(new char[] { '/', '\\', ' ' });
            url2 = url2.TrimEnd(new char[] { '/', '\\', ' ' });

            if (String.Compare(url1, url2, true) == 0) return true;
            else return false;
        }
    }
}
