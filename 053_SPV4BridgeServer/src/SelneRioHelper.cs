/*
 * Exports a SharePoint web to a zip archive and restores a web from such an archive, reading its
 * settings from the local machine registry. Export runs the SharePoint deployment export into a
 * folder named after the archive, packs that folder with an external zip tool, then deletes the
 * folder. Import unpacks the archive into the same kind of folder, runs the deployment import on a
 * worker thread and then deletes the folder. Both public entry points return 0 on success or -1 on
 * failure, with a message in the ref string. Initialize sets the registry sub-key that every
 * setting lookup uses, so it should be called before anything else.
 */
using System;
using System.Linq;
using System.Data;
using System.Management;
using System.Management.Automation;
using System.Diagnostics;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using System.Web;
using System.ServiceModel;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using Microsoft.SharePoint.Deployment;
using ManagedLogging;

namespace SPV4BridgeServer
{
    /// <summary>
    /// Holds the registry focus and the state handed between ImportSPObject and its worker thread,
    /// so calls that import must not overlap on one instance.
    /// </summary>
    public class SelneRioHelper
    {
        /// <summary>
        /// Settings built by ImportSPObject and read by ImportThread; only valid while an import is
        /// running.
        /// </summary>
        SPImportSettings m_importSettings = null;
        /// <summary>
        /// Set to true by ImportThread only when SPImport.Run returns without throwing; reset to
        /// false before each import.
        /// </summary>
        bool m_importRet = false;

        /// <summary>
        /// Last segment of every registry path built by openRegistryKey.
        /// </summary>
        string m_focus = "";
        /// <summary>
        /// Message of the exception caught on the worker thread, copied to the caller's error
        /// string when the import fails.
        /// </summary>
        string m_importErrorMessage = "";

        public SelneRioHelper()
        { }

        /// <summary>
        /// Stores the registry focus; getter results before this call come from a path that lacks
        /// the focus segment.
        /// </summary>
        public void Initialize(string focus)
        {
            m_focus = focus;
        }


        /// <summary>
        /// Forwards to the shared debug logger; this class passes -1 for its main messages and 2
        /// for the detailed exception text when a delete fails.
        /// </summary>
        private void Log(int level, string strFunction, string strFormat, params object[] args)
        {
            EvEventLogger.Instance.Debug(level, strFunction, strFormat, args);
        }

        /// <summary>
        /// Opens HKLM\SOFTWARE\PelveVel Systems\Galaxy\&lt;focus&gt;[\key] and creates it if it is
        /// missing. It returns null on any failure, such as lack of access, and callers then fall
        /// back to their default.
        /// </summary>
        private RegistryKey openRegistryKey(string key)
        {
            // The focus is always appended, and the optional key is appended only when it is
            // non-empty, giving base\focus or base\focus\key.
            string regPath = "SOFTWARE\\PelveVel Systems\\Galaxy\\" + m_focus;
            if (key.Length > 0)
            {
                regPath += "\\";
                regPath += key;
            }

            RegistryKey Key = null;
            try
            {
                Key = Registry.LocalMachine.OpenSubKey(regPath);
                if (Key == null)
                {
                    // A missing key is created so later reads find it; if creation is refused, the
                    // catch below turns the failure into null.
                    Key = Registry.LocalMachine.CreateSubKey(regPath);
                }
            }
            catch
            {
                Key = null;
            }
            return Key;
        }

        /// <summary>
        /// Returns the value's text, or defaultValue when the key cannot be opened or the entry is
        /// absent, since GetValue already falls back to the default.
        /// </summary>
        private string getRegistryValue(string key, string entry, string defaultValue)
        {
            RegistryKey subKey = openRegistryKey(key);
            string retValue = defaultValue;
            if (subKey != null)
            {
                retValue = subKey.GetValue(entry, defaultValue).ToString();
                subKey.Close();
            }
            return retValue;
        }

        /// <summary>
        /// String lookup under the MSSharepointDocAgent sub-key of the focus key.
        /// </summary>
        public string getSPDocAgentRegistryValue(string entry, string defaultValue)
        {
            return getRegistryValue("MSSharepointDocAgent", entry, defaultValue);
        }

        /// <summary>
        /// The default travels as text through the string overload and is parsed back; a stored
        /// value that is not an integer makes int.Parse throw to the caller.
        /// </summary>
        public int getSPDocAgentRegistryValue(string entry, int defaultValue)
        {
            string res = getSPDocAgentRegistryValue(entry, defaultValue.ToString());
            return int.Parse(res);
        }

        /// <summary>
        /// Maps the default true to 1 and false to 0, then treats any non-zero stored integer as
        /// true, so 2 reads as true and 0 as false.
        /// </summary>
        public bool getSPDocAgentRegistryValue(string entry, bool defaultValue)
        {
            int defInt = 0;
            if (defaultValue)
            {
                defInt = 1;
            }
            int res = getSPDocAgentRegistryValue(entry, defInt);
            if (res != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Defaults to false when the entry is missing.
        /// </summary>
        public bool getSiteExportEnabled()
        {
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

        /// <summary>
        /// Reads the folder that holds zip.exe and unzip.exe; any exception is swallowed and gives
        /// an empty string.
        /// </summary>
        public string getBaseHomeDir()
        {
            string retVal = "";

            try
            {
                retVal = getRegistryValue("Base", "dBASEHOME", "");
            }
            catch
            {
            }

            return retVal;
        }

        // generate export location from file name - for now we will just remove .zip from the file name
        // to create the directory within the same directory as the zip file
        private string GenerateExportLocation(string fileName)
        {
            string retLocation = "";

            // find last . 
            int dotLocation = fileName.LastIndexOf('.');
            // A dot before the last slash or backslash belongs to a directory name, not an
            // extension, so "C:\dir.v2\backup" yields an empty string.
            if (dotLocation == -1 || dotLocation < fileName.LastIndexOfAny(new char[] { '\\', '/' }))
            {
                return "";
            }

            // For example "C:\backups\site.zip" becomes the folder "C:\backups\site".
            retLocation = fileName.Substring(0, dotLocation);

            return retLocation;
        }

        /// <summary>
        /// Exports the web at siteUrl into the folder derived from backupFile, zips that folder
        /// into backupFile and then deletes the folder; returns 0 on success and -1 on any failure.
        /// </summary>
        public int ExportSite(string WebApplicationName, string siteUrl, string backupFile, ref string errExceptionMsg)
        {
            string strFunction = "ExportSite";

            try
            {
                bool exportRet = false;
                string exportLocation = GenerateExportLocation(backupFile);

                // export site
                using (SPSite s1 = new SPSite(siteUrl))
                {
                    using (SPWeb w1 = s1.OpenWeb())
                    {
                        // check we opened the site (strip out any trailing '/' chars before comparing)
                        if (!CompareUrl(siteUrl, w1.Url))
                        {
                            errExceptionMsg = "Site does not exist";
                            Log(-1, strFunction, "Site {0} does not exist - {1} was opened", siteUrl, w1.Url);
                            return -1;
                        }

                        // Dependencies are excluded by default, unless the registry entry says
                        // otherwise.
                        bool excludeDependencies = getSiteExportExcludeDependencies(true);

                        exportRet = ExportSPObject(s1, w1.ID, SPDeploymentObjectType.Web, exportLocation, excludeDependencies, ref errExceptionMsg);
                    }
                }

                // now attempt to compress the files
                if (exportRet)
                {
                    // The zip step is skipped when the export failed, so no partial archive is
                    // produced from a failed export.
                    exportRet = CompressFiles(exportLocation, backupFile);
                }

                // finally remote the directory that we created
                RemoveExportFiles(exportLocation);

                if (exportRet == false)
                {
                    return -1;
                }
                return 0;
            }
            catch (Exception e)
            {
                Log(-1, strFunction, "Exception in ExportSite - {0}", e.ToString());
                errExceptionMsg = e.Message;
                return -1;
            }
        }

        /// <summary>
        /// Exports one object by ID with all its content, versions and security into exportLocation
        /// without compression, because packing is done afterwards by CompressFiles; returns false
        /// and sets the message if the export throws.
        /// </summary>
        private bool ExportSPObject(SPSite spSite, Guid id, SPDeploymentObjectType type, string exportLocation, bool excludeDependencies, ref string errExceptionMsg)
        {
            string strFunction = "ExportSPObject";

            try
            {
                // export site
                SPExportSettings ExportSettings = new SPExportSettings();
                ExportSettings.SiteUrl = spSite.Url;
                ExportSettings.ExportMethod = SPExportMethodType.ExportAll; // All Objects 
                ExportSettings.FileCompression = false;
                ExportSettings.CommandLineVerbose = false;
                ExportSettings.ExcludeDependencies = excludeDependencies;
                ExportSettings.OverwriteExistingDataFile = true;
                ExportSettings.IncludeVersions = SPIncludeVersions.All;
                ExportSettings.IncludeSecurity = SPIncludeSecurity.All;
                ExportSettings.FileLocation = exportLocation;
                // The log is written inside the export folder, so it ends up in the archive and is
                // deleted with the folder.
                ExportSettings.LogFilePath = exportLocation + "\\export.log";
                SPExportObject obj = new SPExportObject();
                obj.Id = id;
                obj.Type = type;
                obj.IncludeDescendants = SPIncludeDescendants.Content;
                ExportSettings.ExportObjects.Add(obj);
                SPExport export = new SPExport(ExportSettings);
                export.Run();
            }
            catch (Exception e)
            {
                Log(-1, strFunction, "Exception exporting object - {0}", e.ToString());
                errExceptionMsg = e.Message;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Restores the archive at restoreFile to siteUrl; in place by default, or under siteUrl's
        /// parent web when outOfPlace is set, and replacing an existing web only when overwrite is
        /// true.
        /// </summary>
        public int ImportSite(string WebApplicationName, string siteUrl, string restoreFile, bool outOfPlace, bool overwrite, ref string errExceptionMsg)
        {
            string strFunction = "ImportSite";

            try
            {
                bool importRet = false;
                SPSite spSite = null;
                SPWeb spWeb = null;
                bool siteExists = false;
                bool webExists = false;
                string importLocation = "";
                // The unpack folder is derived from the archive name exactly as in ExportSite.
                string exportLocation = GenerateExportLocation(restoreFile);

                // check the site exists, or if out of place, that the parent exists
                try
                {
                    spSite = new SPSite(siteUrl);
                    if (spSite != null)
                    {
                        // siteExists is true once the SPSite constructor succeeds; it stays false
                        // only when that constructor throws into the catch below.
                        siteExists = true;
                        spWeb = spSite.OpenWeb();
                        if (spWeb != null)
                        {
                            // webExists is true only when the opened web's URL matches siteUrl, so
                            // a mismatch is handled as "web not there yet" and the import goes
                            // ahead.
                            if (CompareUrl(siteUrl, spWeb.Url))
                            {
                                webExists = true;
                                if (overwrite)
                                {
                                    // The archive is unpacked before the delete, so one that fails to
                                    // unzip leaves the existing web in place.
                                    importRet = UncompressFiles(exportLocation, restoreFile);
                                    if (!importRet)
                                    {
                                        return -1;
                                    }

                                    // remove prior to import, need to delete 
                                    bool deleteRet = false;
                                    try
                                    {
                                        Log(-1, strFunction, "Deleting site {0} for overwrite", spWeb.Url);
                                        // A failed delete is logged, and the import still goes
                                        // ahead.
                                        spWeb.Delete();
                                        deleteRet = true;
                                    }
                                    catch (Exception e)
                                    {
                                        Log(-1, strFunction, "Exception deleting site {0}", spWeb.Url);
                                        Log(2, strFunction, "Exception deleting site {0} - {1}", spWeb.Url, e.ToString());
                                    }
                                    if (!deleteRet)
                                    {
                                        // go ahead and continue with the import since the error may have indicated that the web didnt exist
                                    }
                                }
                            }
                            else
                            {
                                Log(-1, strFunction, "Site {0} does not exist, opened Web URL {1} does not match", siteUrl, spWeb.Url);
                            }
                        }
                        else
                        {
                            Log(-1, strFunction, "Site {0} does not exist", siteUrl);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log(-1, strFunction, "Exception opening url {0} - {1}", siteUrl, e.ToString());
                }
                finally
                {
                    if (spSite != null)
                    {
                        spSite.Dispose();
                    }
                    if (spWeb != null)
                    {
                        spWeb.Dispose();
                    }
                }

                // report the failures

                if (!siteExists)
                {
                    Log(-1, strFunction, "No Site collection exists for {0}", siteUrl);
                    errExceptionMsg = "Site Collection does not exist";
                    return -1;
                }
                // An existing web without overwrite is refused before anything is unpacked.
                if (webExists && !overwrite)
                {
                    Log(-1, strFunction, "Site exists for {0} and overwrite is not selected", siteUrl);
                    errExceptionMsg = "Site already exists";
                    return -1;
                }


                // uncompress file, unless the overwrite above has unpacked it already
                if (!importRet)
                {
                    importRet = UncompressFiles(exportLocation, restoreFile);
                }
                if (!importRet)
                {
                    return -1;
                }


                bool retainIdentify = false;

                // Object identity is kept by default for in-place restores and not for
                // out-of-place ones; the registry entry can override either default.
                if (!outOfPlace)
                    retainIdentify = true;

                retainIdentify = getSiteImportRetainObjectIdentity(retainIdentify);

                if (outOfPlace)
                {
                    importLocation = siteUrl.TrimEnd('/').Substring(0, siteUrl.TrimEnd('/').LastIndexOf('/'));
                }

                // import site
                if (importRet)
                {
                    // The second argument is the parent URL, empty for in-place restores, and the
                    // third is the unpacked folder.
                    importRet = ImportSPObject(siteUrl, importLocation, exportLocation, retainIdentify, ref errExceptionMsg);
                }

                // finally remote the directory that we created
                RemoveExportFiles(exportLocation);

                if (importRet == false)
                {
                    return -1;
                }
                return 0;
            }
            catch (Exception e)
            {
                Log(-1, strFunction, "Exception in ImportSite - {0}", e.ToString());
                errExceptionMsg = e.Message;
                return -1;
            }
        }

        /// <summary>
        /// Builds import settings, stores them in the shared fields and runs SPImport on a separate
        /// thread, blocking on Join until it ends; the result and error text come back through
        /// m_importRet and m_importErrorMessage.
        /// </summary>
        private bool ImportSPObject(string siteUrl, string parentWebUrl, string importLocation, bool retainIdentity, ref string errExceptionMsg)
        {
            string strFunction = "ImportSPObject";

            try
            {
                // import site
                SPImportSettings ImportSettings = new SPImportSettings();
                ImportSettings.SiteUrl = siteUrl;
                // WebUrl is set only for out-of-place restores, when a parent URL was computed.
                if (parentWebUrl.Length > 0)
                {
                    ImportSettings.WebUrl = parentWebUrl;
                }
                ImportSettings.FileCompression = false;
                ImportSettings.RetainObjectIdentity = retainIdentity;
                ImportSettings.CommandLineVerbose = false;
                // Non-fatal import errors do not stop the import; only an exception from Run
                // counts as failure.
                ImportSettings.HaltOnNonfatalError = false;
                ImportSettings.FileLocation = importLocation;
                ImportSettings.UpdateVersions = SPUpdateVersions.Overwrite;
                ImportSettings.IncludeSecurity = SPIncludeSecurity.All;
                ImportSettings.UserInfoDateTime = SPImportUserInfoDateTimeOption.ImportAll;

                // The result fields are reset before the thread starts so a previous import's
                // outcome cannot leak into this one.
                m_importRet = false;
                m_importErrorMessage = "";
                m_importSettings = ImportSettings;

                Thread myThread = new Thread(ImportThread);
                Log(-1, strFunction, "Import started for {0}", siteUrl);
                myThread.Start();

                // wait for thread to finish
                myThread.Join();
                Log(-1, strFunction, "Import completed for {0}", siteUrl);
            }
            catch (Exception e)
            {
                Log(-1, strFunction, "Exception importing object - {0}", e.ToString());

                return false;
            }

            // Exceptions on the worker thread are caught there, so failure is detected through
            // this flag rather than by the catch above.
            if (!m_importRet)
            {
                errExceptionMsg = m_importErrorMessage;
            }

            return m_importRet;
        }



        // do the import in a thread to work around memory allocation issues
        private void ImportThread()
        {
            string strFunction = "ImportThread";

            try
            {
                SPImport import = new SPImport(m_importSettings);
                import.Run();

                m_importRet = true;
            }
            catch (Exception e)
            {
                Log(-1, strFunction, "Exception importing object - {0}", e.ToString());
                m_importErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Runs zip.exe from the base folder with -r on inputFolder to build outputFile; returns
        /// true only when the process starts and exits with code 0, and false on a start failure,
        /// non-zero exit or exception.
        /// </summary>
        private bool CompressFiles(string inputFolder, string outputFile)
        {
            string strFunction = "CompressFiles";
            bool retVal = false;

            try
            {
                Process prc = new Process();

                // use zip from base
                string baseDir = getBaseHomeDir();
                prc.StartInfo.FileName = baseDir + "\\zip.exe";
                // Both paths are quoted so folders with spaces reach the tool as single arguments.
                prc.StartInfo.Arguments = String.Format("-r \"{0}\" \"{1}\"", outputFile, inputFolder);
                prc.StartInfo.CreateNoWindow = true;
                prc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                if (!prc.Start())
                {
                    Log(-1, strFunction, "failed to start zip process");
                    return false;
                }

                prc.WaitForExit();
                if (prc.ExitCode != 0)
                {
                    Log(-1, strFunction, "zip process returned exit code {0}", prc.ExitCode);
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Log(-1, strFunction, "Exception compressing files - {0}", e.ToString());
            }
            return retVal;
        }


        /// <summary>
        /// Runs unzip.exe from the base folder, with -j so stored directory names are dropped and
        /// every entry lands directly in outputFolder; success follows the same exit-code rule as
        /// CompressFiles.
        /// </summary>
        private bool UncompressFiles(string outputFolder, string inputFile)
        {
            string strFunction = "UncompressFiles";
            bool retVal = false;

            try
            {
                Process prc = new Process();

                // use zip from base
                string baseDir = getBaseHomeDir();
                prc.StartInfo.FileName = baseDir + "\\unzip.exe";
                prc.StartInfo.Arguments = String.Format("-j \"{0}\" -d \"{1}\"", inputFile, outputFolder);
                prc.StartInfo.CreateNoWindow = true;
                prc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                if (!prc.Start())
                {
                    Log(-1, strFunction, "failed to start unzip process");
                    return false;
                }

                prc.WaitForExit();
                if (prc.ExitCode != 0)
                {
                    Log(-1, strFunction, "unzip process returned exit code {0}", prc.ExitCode);
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Log(-1, strFunction, "Exception uncompressing files - {0}", e.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Deletes the working folder and everything in it; a missing folder is ignored and a
        /// failed delete is only logged, so cleanup never changes the caller's result.
        /// </summary>
        private void RemoveExportFiles(string exportLocation)
        {
            string strFunction = "RemoveExportFiles";
            try
            {
                if (Directory.Exists(exportLocation))
                {
                    Directory.Delete(exportLocation, true);
                }
            }
            catch (Exception e)
            {
                Log(-1, strFunction, "Exception removing directory {0} - {1}", exportLocation, e.ToString());
            }
        }

        bool CompareUrl(string url1, string url2)
        {
            // strip off '/' and '\' and ' ' before comparing
            url1 = url1.TrimEnd(new char[] { '/', '\\', ' ' });
            url2 = url2.TrimEnd(new char[] { '/', '\\', ' ' });

            if (string.Compare(url1, url2, true) == 0)
            {
                return true;
            }
            return false;
        }
    }
}
