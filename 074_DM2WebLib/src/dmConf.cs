/*
 * Supplies configuration to the rest of the library: database connection strings, folder paths,
 * site aliases, host names, feature flags and numeric limits. A static mode flag decides where
 * values come from. Until SetDBInfo is called the class is in web mode and reads values from the
 * registry through readRegistry, decrypting stored credentials through the wrapper API. After
 * SetDBInfo it is in service mode, and mode-aware getters return the values that call supplied or
 * a fixed empty answer. Registry reads without an explicit instance resolve one through getFocus,
 * and many flag and number getters keep their result in CacheImpl so the registry is read once per
 * cache entry.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Text;
using Microsoft.Win32;
using DM2WebLib.Utils;
using System.Diagnostics;
using DM2WebLib.DM2Cache;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Runtime.InteropServices;


namespace DM2WebLib
{
    //Common Layer configuration
    public class dmConf
    {
        #region fields
        private static string m_srmdbConnectString = string.Empty;//cached value of srm database connection string
        private static string m_csdbConnectString = string.Empty; // cached value of drarano database connection string
        private static string m_dm2ConnectString = string.Empty; // cached value of dm2 database connection string
        private static string m_dm2StagingPath = string.Empty; // cached value of dm2 staging path
        private static string m_clientHostName = string.Empty;//Cached value of client web server host name
        /// <summary>
        /// Instance name for registry lookups. SetDBInfo fills it, or getFocus fills it lazily.
        /// Because getFocus only resolves it while it is blank, a non-blank value stays until
        /// SetDBInfo replaces it.
        /// </summary>
        private static string m_instanceName = string.Empty;
        private static string m_clouddbConnectString = string.Empty; // Cached Value of Cloud database connection string
        #endregion

        #region remove dependency with cvbase
        /// <summary>
        /// Makes the fallback warning in getFocus reach the event log at most once per process.
        /// </summary>
        private static bool m_EventLogged = false;
        //Add then the logger initialization in the SetDBInfo.
        public static string externalInstanceName = string.Empty;
        //Introduced for nonCV-container logger implementation.
        #endregion

        private static CALLMODE m_mode = CALLMODE.WEBMODE;

        //This is called from Servicemode
        //For web mode, these information will be read from the registry
        public static bool SetDBInfo(string csdbConnectString, string dm2ConnectString, string stagingpath, string clienthostname, string instanceName)
        {
            //set the connection string paramerters
            m_csdbConnectString = csdbConnectString;
            // Service-mode setup stores the supplied strings verbatim, with no decryption or
            // validation, so callers must pass ready-to-use connection strings. A null argument is
            // stored as null and is later returned as null by its getter.
            m_dm2ConnectString = dm2ConnectString;
            // The SRM string is derived from the DraraNo string by a case-sensitive text
            // replace. For example, "server=x;database=dornenia;" becomes
            // "server=x;database=srm;". A DraraNo string that spells the name in another case
            // keeps it unchanged.
            m_srmdbConnectString = m_csdbConnectString != null ? m_csdbConnectString.Replace("dornenia", "srm") : null;
            // getRestoreFolderPath returns this staging path in service mode without touching the
            // registry or the cache.
            m_dm2StagingPath = stagingpath;
            m_clientHostName = clienthostname;
            // A blank instanceName is stored as given. getFocus can still resolve one later, but
            // the service-mode lookups in the expiration, batch and generic readers pass this
            // field straight to readRegistry, which only substitutes the focus instance for null,
            // not for an empty string.
            m_instanceName = instanceName;
            // Switches every mode-aware getter to the stored values or an empty result. Nothing in
            // this class sets the mode back to web mode, so the switch lasts for the process.
            m_mode = CALLMODE.SERVICEMODE;
            return true;
        }

        //overloaded function, call this when the DM2 DB values from webconnector.
        public static bool SetDBInfo(string csdbConnectString, string dm2ConnectString, string cloudConnectString,
                                    string stagingpath, string clienthostname, string instanceName)
        {
            //set the connection string paramerters
            m_csdbConnectString = csdbConnectString;
            // Same as the five-argument overload, but this one also stores the cloud string. After
            // the shorter overload, m_clouddbConnectString keeps its previous value, which starts
            // as empty, and that is what GetCloudDBConnectionString returns in service mode.
            m_dm2ConnectString = dm2ConnectString;
            m_srmdbConnectString = m_csdbConnectString != null ? m_csdbConnectString.Replace("dornenia", "srm") : null;
            m_dm2StagingPath = stagingpath;
            m_clientHostName = clienthostname;
            m_clouddbConnectString = cloudConnectString;
            m_instanceName = instanceName;
            m_mode = CALLMODE.SERVICEMODE;
            return true;
        }   

        /// <summary>
        /// To get the CS Database string.
        /// This is the actual method which handles both web and Service mode.
        /// For Encryption and Decryption, SP is viewing the Source.
        /// Not required to substitute the parameters instead of the hardcode like DB uid/pwd
        /// </summary>
        /// <param name="encryptedValue"></param>
        /// <returns>Connection String</returns>
        public String GetDBDecryptString(string encryptedValue)
        {
            // This is the only instance method in the class. In service mode it ignores
            // encryptedValue and returns the stored DraraNo connection string. In web mode it
            // returns only the decrypted user and password joined as "user;password", not a full
            // connection string.
            string DBID = string.Empty;
            string DBPass = string.Empty;
            //in service mode return the values as set by set DBConnection.
            if (m_mode == CALLMODE.SERVICEMODE)
            { return m_csdbConnectString; }
            //Get AccessID, AccessPass, Instance name
            StringBuilder decryptedString = new System.Text.StringBuilder(1024);
            // The builder's capacity, 1024, is handed to the decryption call by reference as the
            // size it may fill.
            int size = decryptedString.Capacity;
            // A nonzero status from the decryption call means failure and yields null. Several
            // other getters return an empty string when a value is missing, so callers must handle
            // both.
            if (DecryptString(encryptedValue, ref decryptedString, ref size) != 0)
                return null;

            if (decryptedString != null)
            {
                string credstring = decryptedString.ToString();
                // The decrypted text is a two-digit decimal length, then the user id, then the
                // password. For "05adminsecret" the length is 5, the id is "admin" and the
                // password is "secret", taken from index 7 onward. A prefix that is not a number
                // makes int.Parse throw, and text shorter than the prefix claims makes Substring
                // throw; neither exception is caught here.
                int DBIDLEN = int.Parse(credstring.Substring(0, 2));
                DBID = credstring.Substring(2, DBIDLEN);
                DBPass = credstring.Substring(DBIDLEN + 2);
            }
            string connectString = DBID + ";" + DBPass;
            return connectString;
        }

        /// <summary>
        /// Returns the DM2 Database connection string
        /// </summary>
        /// <returns>Connection String</returns>
        public static string GetDBConnectionString()
        {
            // Service mode returns the stored DM2 string, even when it is null. Web mode builds
            // the string from the registry once and keeps it in m_dm2ConnectString, and later
            // calls return that cached string.
            if (m_mode == CALLMODE.SERVICEMODE)
                return m_dm2ConnectString;
            else
            {
                // The cache test is emptiness only. A failed build (missing credential or failed
                // decryption) leaves the field empty, so the next call reads the registry again.
                if (string.IsNullOrEmpty(m_dm2ConnectString))
                {
                    //Get AccessID, AccessPass, Instance name
                    DM2WebLib.Utils.LogUtil.getLogger().DebugLvl("dmConf::GetDBConnectionString()", 5, "DM2 Connection not found in cache. Reading registry..");
                    string dbid = String.Empty;
                    string dbpass = String.Empty;
                    // Both reads pass a null instance, so readRegistry resolves the focus
                    // instance. A failed read gives null, and concatenating null produces
                    // "server=;" in the final string.
                    string instanceName = readRegistry(null, "Database", "sDM2INSTANCE");
                    string credential = readRegistry(null, "Database", "pDM2ACCESS");
                    StringBuilder decryptedString = new System.Text.StringBuilder(1024);
                    int size = decryptedString.Capacity;
                    // A missing credential returns the empty string, while a decryption failure
                    // below returns null.
                    if (string.IsNullOrWhiteSpace(credential))
                    {
                        DM2WebLib.Utils.LogUtil.getLogger().DebugLvl("dmConf::GetDBConnectionString()", 1, " ERROR:: Connection string Cannot be found in the registry. For key [Database\\pDM2ACCESS]");
                        return string.Empty;
                    }
                    if (DecryptString(credential, ref decryptedString, ref size) != 0)
                        return null;

                    if (decryptedString != null)
                    {
                        string credstring = decryptedString.ToString();
                        int DBIDLEN = int.Parse(credstring.Substring(0, 2));
                        dbid = credstring.Substring(2, DBIDLEN);
                        dbpass = credstring.Substring(DBIDLEN + 2);
                    }
                    string DBName;
                    try
                    {
                        // AppSettingsReader.GetValue throws when the DB_NAME key is absent, and
                        // the catch then supplies the database name "DM2".
                        AppSettingsReader appReader = new AppSettingsReader();
                        DBName = (string)appReader.GetValue("DB_NAME", typeof(string));
                    }
                    catch (Exception) { DBName = "DM2"; }
                    // For server "host1", no DB_NAME setting, id "admin" and password "secret",
                    // the result is "server=host1;database=DM2;uid=admin;pwd=secret;".
                    m_dm2ConnectString = "server=" + instanceName + ";" + "database=" + DBName + ";" + "uid=" + dbid + ";" + "pwd=" + dbpass + ";";
                }
                return m_dm2ConnectString;
            }
        }

        /// <summary>
        /// Get Drarano Database connection string
        /// </summary>
        /// <returns></returns>
        public static string GetDorneNiaDBConnectionString()
        {
            // Delegates with a null instance, so the registry reads fall back to the getFocus
            // instance.
            return GetDorneNiaDBConnectionString(null);
        }

        //For Redaction
        public static DBInfo GetDorneNiaDBConnectionInfo()
        {
            // Returns server, user and password as separate fields instead of a connection string.
            // It checks neither the mode nor any cache, so each call reads the registry and
            // decrypts again, using the getFocus instance even in service mode.
            string sDBID = string.Empty;
            DBInfo oDBInfo = new DBInfo();
            // sCred is preset to empty; only the credential parse below changes it.
            oDBInfo.sCred = string.Empty;
            string instanceName = getFocus();
            DM2WebLib.Utils.LogUtil.getLogger().DebugLvl("dmConf::GetDorneNiaDBConnectionInfo()", 5, "DorneNia database connection details not found in cache. Reading registry..");
            oDBInfo.sServer = readRegistry(instanceName, "Database", "sINSTANCE");
            string credential = readRegistry(instanceName, "Database", "pACCESS");
            StringBuilder decryptedString = new System.Text.StringBuilder(1024);
            int size = decryptedString.Capacity;
            if (string.IsNullOrWhiteSpace(credential))
            {
                DM2WebLib.Utils.LogUtil.getLogger().DebugLvl("dmConf::GetDorneNiaDBConnectionInfo()", 1, " ERROR:: Connection Credential Cannot be found in the registry. For key [Database\\pACCESS]");
                // A missing credential yields null here, where the string getters yield an empty
                // string.
                return null;
            }
            if (DecryptString(credential, ref decryptedString, ref size) != 0)
                return null;

            if (decryptedString != null)
            {
                string credstring = decryptedString.ToString();
                // Uses the same length-prefixed layout as the other getters; the id goes to sUser
                // and the remainder to sCred.
                int DBIDLEN = int.Parse(credstring.Substring(0, 2));
                oDBInfo.sUser = credstring.Substring(2, DBIDLEN);
                oDBInfo.sCred = credstring.Substring(DBIDLEN + 2);
            }
            return oDBInfo;
        }

        /// <summary>
        /// Get Drarano Database connection string
        /// </summary>
        /// <param name="instanceName">Drarano instance name</param>
        /// <returns>Drarano Database connection string value</returns>
        public static string GetDorneNiaDBConnectionString(string instanceName)
        {
            string dbid = String.Empty;
            string dbpass = String.Empty;
            // Service mode ignores instanceName and returns the stored DraraNo string.
            if (m_mode == CALLMODE.SERVICEMODE)
            { return m_csdbConnectString; }

            // One static field caches the result for every instanceName. Whichever instance is
            // asked first fixes the string, and later calls with a different instance get that
            // same string without reading their own registry.
            if (string.IsNullOrEmpty(m_csdbConnectString))
            {
                LogUtil.getLogger().DebugLvl("dmConf::GetDorneNiaDBConnectionString()", 5, "DorneNia Db Connection not found in cache. Reading registry..");

                // instanceName selects which instance's registry is read, and null falls back to
                // getFocus inside readRegistry. The value read becomes the server part of the
                // string.
                string instanceName1 = readRegistry(instanceName, "Database", "sINSTANCE");
                string credential = readRegistry(instanceName, "Database", "pACCESS");
                StringBuilder decryptedString = new System.Text.StringBuilder(1024);
                int size = decryptedString.Capacity;

                if (string.IsNullOrWhiteSpace(credential))
                {
                    LogUtil.getLogger().DebugLvl("dmConf::GetDorneNiaDBConnectionString()", 1, " ERROR:: Connection string Cannot be found in the registry. For key [Database\\pACCESS]");
                    return string.Empty;
                }
                if (DecryptString(credential, ref decryptedString, ref size) != 0)
                    return null;

                if (decryptedString != null)
                {
                    string credstring = decryptedString.ToString();
                    int DBIDLEN = int.Parse(credstring.Substring(0, 2));
                    dbid = credstring.Substring(2, DBIDLEN);
                    dbpass = credstring.Substring(DBIDLEN + 2);
                }
                // The database name is fixed to "dornenia" and is not read from configuration.
                m_csdbConnectString = ("server=" + instanceName1 + ";" +
                                    "database=" + "dornenia" + ";" +
                                    "uid=" + dbid + ";" + "pwd=" + dbpass + ";");
            }
            return m_csdbConnectString;
        }

        /// <summary>
        /// Returns the SRM database connection string
        /// </summary>
        /// <returns></returns>
        public static string GetSRMDBConnectionString()
        {
            string dbid = String.Empty;
            string dbpass = String.Empty;

            // In service mode this is the string derived by replace in SetDBInfo, or null if the
            // DraraNo string was null.
            if (m_mode == CALLMODE.SERVICEMODE)
                return m_srmdbConnectString;

            // Web mode caches the built string in m_srmdbConnectString. A failed build leaves it
            // empty, so the next call reads the registry again.
            if (string.IsNullOrEmpty(m_srmdbConnectString))
            {
                LogUtil.getLogger().DebugLvl("dmConf::GetSRMDBConnectionString()", 5, "SRM Db Connection not found in cache. Reading registry..");
                // The SRM string reuses the DraraNo server and the same credential, so only the
                // database name differs.
                string instanceName = readRegistry(null, "Database", "sINSTANCE");

                string credential = readRegistry(null, "Database", "pACCESS");
                StringBuilder decryptedString = new System.Text.StringBuilder(1024);
                int size = decryptedString.Capacity;
                if (string.IsNullOrWhiteSpace(credential))
                {
                    LogUtil.getLogger().DebugLvl("dmConf::GetSRMDBConnectionString()", 1, " ERROR:: Connection string Cannot be found in the registry. For key [Database\\pACCESS]");
                    return string.Empty;
                }
                if (DecryptString(credential, ref decryptedString, ref size) != 0)
                    return null;

                if (decryptedString != null)
                {
                    string credstring = decryptedString.ToString();
                    int DBIDLEN = int.Parse(credstring.Substring(0, 2));
                    dbid = credstring.Substring(2, DBIDLEN);
                    dbpass = credstring.Substring(DBIDLEN + 2);
                }
                // The database name here is uppercase "SRM", while SetDBInfo derives the
                // service-mode string with lowercase "srm".
                m_srmdbConnectString = ("server=" + instanceName + ";" +
                                "database=" + "SRM" + ";" + "uid=" + dbid + ";" + "pwd=" + dbpass + ";");
            }
            return m_srmdbConnectString;
        }

        /// <summary>
        /// To decrypted connection string
        /// </summary>
        /// <param name="encryptedString">The string which is encrypted earlier</param>
        /// <param name="decryptedString">Output parameter to get the decrypted connection string</param>
        /// <param name="size">Output parameter indicating the size</param>
        /// <returns>value indicates whether the string is decrypted</returns>
        private static int DecryptString(string encryptedString, ref StringBuilder decryptedString, ref int size)
        {
            // Passes the builder to be filled and the size by reference, and returns the call's
            // status unchanged. Every caller treats a nonzero status as failure.
            int retValue = QSDKApiCsWrapper.QSDKApi.QsdkApiWrapper.cvtlUHiigvcctxTTewwwasvvhErrwm(encryptedString, decryptedString, ref size);
            return retValue;
        }

        /// <summary>
        /// Temp function to call the getFocus from the DM2WebMailInterface
        /// </summary>
        public static string getInstanceName()
        {
            // Returns exactly what getFocus returns, including its fallback to "Instance001".
            return getFocus();
        }

        /// <summary>
        /// Returns the string value present in commcell.
        /// If any error occurs, then null will be returned;
        /// </summary>
        /// <param name="sectionName">Section Name</param>
        /// <param name="_regKey">Config value</param>
        /// <returns>Config value</returns>
        private static string readRegistry(string instanceName, string _sectionName, string _regKey)
        {
            // Registry reader behind the getters in this class. It returns the value as a string,
            // or null when the wrapper reports an error or anything throws, so callers only need a
            // null check.
            string value = null;
            string szHeader = "dmConf:ReadRegistry";
            try
            {
                // Only null triggers the getFocus fallback; an empty string is passed on as the
                // instance name.
                if (instanceName == null)
                {
                    AppSettingsReader authPropReader = new AppSettingsReader();
                    instanceName = getFocus();
                }
                StringBuilder inValStr = new StringBuilder(1024);
                // The size starts as the buffer capacity, 1024, and the call may update it by
                // reference. The value itself is taken from the builder, not from size.
                int size = inValStr.Capacity;
                int res = QSDKApiCsWrapper.QSDKApi.QsdkApiWrapper.GetStringFromGalaxyRegistryAnsi(instanceName, _sectionName, _regKey, inValStr, ref size);
                if (res != 0)
                {
                    int logLevel = 1;
                    // Return code 771 is logged at level 5 instead of level 1, so that one failure
                    // goes to the more detailed log level. Every nonzero code still yields null.
                    if (res == 771)
                        logLevel = 5;
                    LogUtil.getLogger().DebugLvl(szHeader, logLevel, " Error Return code : [{0}] for Input -- InstanceName:[{1}], sectionName:[{2}],regKey:[{3}] ", res, instanceName, _sectionName, _regKey);
                }
                else
                {
                    value = inValStr.ToString();
                }
            }
            catch (Exception e)
            {
                LogUtil.getLogger().DebugLvl(szHeader, 1, " Inputs -- InstanceName:[{0}], sectionName:[{1}],regKey:[{2}]", instanceName, _sectionName, _regKey);
                LogUtil.getLogger().logException(szHeader, e);
                // Exceptions are logged with the inputs and turned into null. This includes
                // exceptions raised inside getFocus, so none reach the caller.
                value = null;
            }
            return value;
        }

        /// <summary>
        /// Returns the path to the Qsdk Session File folder
        /// </summary>
        /// <returns></returns>
        public static String getQSDKSessionFilePath()
        {
            // Service mode returns empty. Web mode reads the temp directory value in the Base
            // section and returns null if that read fails.
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return string.Empty;
            }
            string data = readRegistry(null, "Base", "dGALAXYTEMPDIR");
            return data;
        }

        /// <summary>
        /// Returns the SearchRestore StagingPath
        /// </summary>
        /// <returns></returns>
        public static string getRestoreFolderPath()
        {
            // Service mode returns the staging path from SetDBInfo. Web mode goes through the
            // cached registry lookup with a null instance, which resolves to the focus instance.
            if (m_mode == CALLMODE.SERVICEMODE)
                return m_dm2StagingPath;
            else
                return getRestoreFolderPath(null);
        }

        /// <summary>
        /// Gets the username for staging path folder
        /// </summary>
        /// <returns>Username for the staging path folder</returns>
        public static string getRestoreFolderPathUsername()
        {
            // Service mode returns empty. Web mode needs two reads: first the DraraNo client name,
            // then the username under that client's machine section. The result is not cached.
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return string.Empty;
            }
            //First get the CS clientname
            string csclientname = readRegistry(null, "DraraNo", "sCSCLIENTNAME");
            // The value lives under the DraraNo client's own machine section. If the client name
            // read fails, the section becomes "Machines\" followed by nothing.
            string data = readRegistry(null, "Machines\\" + csclientname, "dJOBRESULTSDIR_Username");
            return data;
        }

        /// <summary>
        /// Gets the password for staging path folder
        /// </summary>
        /// <returns></returns>
        public static string getRestoreFolderPathPassword()
        {
            //First get the CS clientname
            string csclientname = readRegistry(null, "DraraNo", "sCSCLIENTNAME");
            // Unlike the username getter, this one has no service-mode check, so it reads the
            // registry in both modes. It is uncached and returns null when the second read fails.
            string data = readRegistry(null, "Machines\\" + csclientname, "dJOBRESULTSDIR_Password");
            return data;
        }

        /// <summary>
        /// Gets the Host Name value present in the CommCell
        /// </summary>
        /// <returns>Host Name value in the key</returns>
        public static string getDorneNiaHostName()
        {
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return string.Empty;
            }
            //cache it for the time being

            string sCSHostName = string.Empty;
            // This is the cache-or-read pattern. A cached non-blank value is returned directly.
            // Otherwise the registry is read, null becomes empty, and only a non-blank result is
            // cached, so a missing value sends every call back to the registry.
            Object uriObj = CacheImpl.Get("sCSHOSTNAME", CacheImpl.CacheEntity.Registry);
            // The assignment inside the condition captures the cached text, so a hit needs no
            // second lookup.
            if (uriObj == null || string.IsNullOrWhiteSpace((sCSHostName = uriObj.ToString())))
            {
                string szHeader = "getDorneNiaHostName";
                sCSHostName = readRegistry(null, "DraraNo", "sCSHOSTNAME") ?? string.Empty;
                LogUtil.getLogger().DebugLvl(szHeader, 1, " CS hostname [{0}]", sCSHostName);
                if (!string.IsNullOrWhiteSpace(sCSHostName)) CacheImpl.Add("sCSHOSTNAME", sCSHostName, CacheImpl.CacheEntity.Registry);
                else
                    LogUtil.getLogger().DebugLvl(szHeader, 1, " ERROR: CS host name is empty ");
            }
            return sCSHostName;
        }

        /// <summary>
        /// Gets the DraraNo Client Name.
        /// </summary>
        /// <returns></returns>
        public static string getDorneNiaClientName()
        {
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return string.Empty;
            }
            //cache it for the time being
            string sCSClientName = string.Empty;
            // This uses the same cache-or-read pattern as getDorneNiaHostName. Blank results are
            // never cached.
            Object uriObj = CacheImpl.Get("sCSCLIENTNAME", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || string.IsNullOrWhiteSpace(sCSClientName = uriObj.ToString()))
            {
                string szHeader = "getDorneNiaClientName";
                // This reads the same DraraNo client name that the restore-folder username and
                // password getters read, but only this getter caches it.
                sCSClientName = readRegistry(null, "DraraNo", "sCSCLIENTNAME") ?? string.Empty;
                LogUtil.getLogger().DebugLvl(szHeader, 1, " CS clientname [{0}]", sCSClientName);
                if (!string.IsNullOrWhiteSpace(sCSClientName)) CacheImpl.Add("sCSCLIENTNAME", sCSClientName, CacheImpl.CacheEntity.Registry);
                else
                    LogUtil.getLogger().DebugLvl(szHeader, 1, " ERROR: CS client name is empty ");
            }
            return sCSClientName;
        }

        /// <summary>
        /// Get the facet choice settings from registry
        /// </summary>
        /// <returns></returns>
        public static string GetFacetsFromRegistry()
        {
            // There is no mode check, so this reads the registry in service mode too. It follows
            // the cache-or-read pattern, and a cache hit is also logged at level 1 on every call.
            string sFacetSettings = string.Empty;
            Object uriObj = CacheImpl.Get("sFacetChoice", CacheImpl.CacheEntity.Registry);

            if (uriObj == null || string.IsNullOrWhiteSpace(sFacetSettings = uriObj.ToString()))
            {
                sFacetSettings = readRegistry(null, "DM2WebSearchServer", "sFacetChoice") ?? string.Empty;
                LogUtil.getLogger().DebugLvl("GetFacetsFromRegistry", 1, "Fetched facet list from [{0}] registry key : [{1}]", "sFacetChoice", sFacetSettings);
                if (!string.IsNullOrWhiteSpace(sFacetSettings))
                    CacheImpl.Add("sFacetChoice", sFacetSettings, CacheImpl.CacheEntity.Registry);
                else
                    LogUtil.getLogger().DebugLvl("GetFacetsFromRegistry", 1, "[{0}] registry key value is Empty", "sFacetChoice");
            }
            else
                LogUtil.getLogger().DebugLvl("GetFacetsFromRegistry", 1, "Got [{0}] registry key value from cache [{1}]", "sFacetChoice", sFacetSettings);

            return sFacetSettings;
        }

        /// <summary>
        /// Get Download Center Boost Params from Registry.
        /// </summary>
        /// <returns></returns>
        public static string GetDownloadCenterBoostParamsFromRegistry()
        {
            // This follows the same pattern as GetFacetsFromRegistry, under its own key. The
            // returned text is passed through unparsed.
            string sDCBoostParams = string.Empty;
            Object uriObj = CacheImpl.Get("sDCBoostParams", CacheImpl.CacheEntity.Registry);

            if (uriObj == null || string.IsNullOrWhiteSpace(sDCBoostParams = uriObj.ToString()))
            {
                sDCBoostParams = readRegistry(null, "DM2WebSearchServer", "sDCBoostParams") ?? string.Empty;
                LogUtil.getLogger().DebugLvl("GetDownloadCenterBoostParamsFromRegistry", 1, "Fetched DownloadCenter boost parameters [{0}] from registry key : [{1}]", "sDCBoostParams", sDCBoostParams);
                if (!string.IsNullOrWhiteSpace(sDCBoostParams))
                    CacheImpl.Add("sDCBoostParams", sDCBoostParams, CacheImpl.CacheEntity.Registry);
                else
                    LogUtil.getLogger().DebugLvl("GetDownloadCenterBoostParamsFromRegistry", 1, "[{0}] registry key value is Empty", "sDCBoostParams");
            }
            else
                LogUtil.getLogger().DebugLvl("GetDownloadCenterBoostParamsFromRegistry", 1, "Got [{0}] registry key value from cache [{1}]", "sDCBoostParams", sDCBoostParams);

            return sDCBoostParams;
        }

        /// <summary>
        /// Returns true if AppID shrinking is enabled, false otherwise
        /// </summary>
        /// <returns></returns>
        public static bool IsAppIDShrinkingEnabled()
        {
            string szHeader = "IsFacetDisabled";
            bool enabled = false;

            // The flag defaults to false, and only a registry value equal to "true" in any case
            // enables it, so "1" or "yes" read as false. The result is cached whether true or
            // false, so the registry is read once while the entry lasts.
            Object uriObj = CacheImpl.Get("sAllowAppIDShrinking", CacheImpl.CacheEntity.Registry);
            // The cache holds a bool, whose ToString text ("True"/"False") parses back. A missing
            // or unparsable entry leaves enabled false and triggers the registry read.
            if(uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out enabled)))
            {
                //Get the AppID shrinking setting from GX reg
                string c = readRegistry(null, "DM2WebSearchServer", "sAllowAppIDShrinking");
                if (!string.IsNullOrWhiteSpace(c) && Boolean.TrueString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                {
                    enabled = true;
                }
                //Add it to cache
                CacheImpl.Add("sAllowAppIDShrinking", enabled, CacheImpl.CacheEntity.Registry);	
            }
            LogUtil.getLogger().DebugLvl(szHeader, 2, " AppID shrinking enabled? :[{0}]", enabled.ToString());
            return enabled;
        }

        /// <summary>
        /// Returns a site alias from the DM2WebSearchServer section. In web mode the app setting
        /// can name the registry value to read; when that setting is absent, GetValue throws and
        /// the default value name sDM2COMPLIANCEWEBALIAS is used. Service mode returns empty.
        /// </summary>
        public static string getComplianceSite()
        {
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return string.Empty;
            }
            try
            {
                AppSettingsReader appReader = new AppSettingsReader();
                // When the app setting exists, its text is used as the registry value name. If
                // that read then fails, null is returned with no fallback to the default name.
                string alias = (String)appReader.GetValue("DevModeCompUser", typeof(String));
                return readRegistry(null, "DM2WebSearchServer", alias);
            }
            catch (Exception)
            {
                return readRegistry(null, "DM2WebSearchServer", "sDM2COMPLIANCEWEBALIAS");
            }
        }

        /// <summary>
        /// Get End User site alias (url)
        /// </summary>
        /// <returns></returns>
        public static string getEndUserSite()
        {
            // This uses the same override-then-default lookup as getComplianceSite, with
            // DevModeEndUser as the override setting and sDM2ENDUSERWEBALIAS as the default value
            // name.
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return string.Empty;
            }
            try
            {
                AppSettingsReader appReader = new AppSettingsReader();
                string alias = (String)appReader.GetValue("DevModeEndUser", typeof(String));
                return readRegistry(null, "DM2WebSearchServer", alias);
            }
            catch (Exception)
            {
                return readRegistry(null, "DM2WebSearchServer", "sDM2ENDUSERWEBALIAS");
            }
        }

        /// <summary>
        /// get xmlViewer site alias
        /// </summary>
        /// <returns></returns>
        public static string getXmlViewerAlias()
        {
            // This uses the same override-then-default lookup, with DevModeXmlViewerAlias as the
            // override and sDM2XMLVIEW as the default value name.
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return string.Empty;
            }
            try
            {
                AppSettingsReader appReader = new AppSettingsReader();
                string alias = (String)appReader.GetValue("DevModeXmlViewerAlias", typeof(String));
                return readRegistry(null, "DM2WebSearchServer", alias);
            }
            catch (Exception)
            {
                return readRegistry(null, "DM2WebSearchServer", "sDM2XMLVIEW");
            }
        }

        /// <summary>
        /// get Search Admin site alias
        /// </summary>
        /// <returns></returns>
        public static string getSearchAdminSite()
        {
            // This uses the same override-then-default lookup, with DevModeSearchAdmin as the
            // override and sDM2SEARCHADMINWEBALIAS as the default value name.
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return string.Empty;
            }
            try
            {
                AppSettingsReader appReader = new AppSettingsReader();
                string alias = (String)appReader.GetValue("DevModeSearchAdmin", typeof(String));
                return readRegistry(null, "DM2WebSearchServer", alias);
            }
            catch (Exception)
            {
                return readRegistry(null, "DM2WebSearchServer", "sDM2SEARCHADMINWEBALIAS");
            }
        }

        /// <summary>
        /// To get the DM Database string
        /// </summary>
        /// <param name="instanceName">Instance name to read the registry from</param>
        /// <returns>DM database connection string</returns>
        public static string GetDBConnectionString(string instanceName)
        {
            // Builds an instance-specific DM2 string fresh on every web-mode call. Unlike the
            // parameterless overload, it neither reads nor writes m_dm2ConnectString, so
            // successive calls can serve different instances.
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return m_dm2ConnectString;
            }
            string dbid = string.Empty;
            string dbpass = string.Empty;
            string instanceNameFromReg = readRegistry(instanceName, "Database", "sDM2INSTANCE");
            string credential = readRegistry(instanceName, "Database", "pDM2ACCESS");
            StringBuilder decryptedString = new System.Text.StringBuilder(1024);
            int size = decryptedString.Capacity;
            // The credential is not checked for emptiness first. It goes straight to
            // DecryptString, and any nonzero status gives null.
            if (DecryptString(credential, ref decryptedString, ref size) != 0)
                return null;

            if (decryptedString != null)
            {
                string credstring = decryptedString.ToString();
                int DBIDLEN = int.Parse(credstring.Substring(0, 2));
                dbid = credstring.Substring(2, DBIDLEN);
                dbpass = credstring.Substring(DBIDLEN + 2);
            }
            string DBName;
            try
            {
                AppSettingsReader appReader = new AppSettingsReader();
                DBName = (string)appReader.GetValue("DB_NAME", typeof(string));
            }
            catch (Exception) { DBName = "DM2"; }
            // The server part comes from instanceNameFromReg, the value read from the registry.
            // The instanceName argument only chooses which registry is read.
            string connectString = "server=" + instanceNameFromReg + ";" + "database=" + DBName + ";" + "uid=" + dbid + ";" + "pwd=" + dbpass + ";";
            return connectString;
        }

        /// <summary>
        /// To get the Encrypted string
        /// </summary>
        /// <param name="clearPassword">The string which has to be encrypted</param>
        /// <returns>Encrypted string</returns>
        public static string getEncryptedString(string clearPassword)
        {
            // Null input returns null, and a nonzero encryption status also returns null, so null
            // means either no input or a failed call. An empty string is still passed to the
            // encryption call.
            if (clearPassword == null)
                return clearPassword;

            StringBuilder encryptedString = new System.Text.StringBuilder(1024);
            int size = encryptedString.Capacity;
            int retValue = -1;
            retValue = QSDKApiCsWrapper.QSDKApi.QsdkApiWrapper.cvtlUIrrgvcctxTTewwwasvvhYXXJ166(clearPassword, encryptedString, ref size);
            if (retValue != 0)
                return null;

            return encryptedString.ToString();
        }

        /// <summary>
        /// In service mode this returns the host name from SetDBInfo, whatever sectionName is. In
        /// web mode sectionName names a machine section whose sHOSTNAME value is read, and a blank
        /// name returns null without any read.
        /// </summary>
        public static string getWebServerHostName(string sectionName)
        {
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return m_clientHostName;
            }
            if (!string.IsNullOrWhiteSpace(sectionName))
                return readRegistry(null, "Machines\\" + sectionName, "sHOSTNAME");
            else
                return null;
        }

        /// <summary>
        /// Cached function to get the focus value passed in URL
        /// </summary>
        /// <returns></returns>
        public static string getFocus()
        {
            // Resolves the instance name once and keeps it in m_instanceName. The order is: an
            // already set name, then externalInstanceName, then the INSTANCE_NAME app setting, and
            // finally "Instance001".
            if (string.IsNullOrWhiteSpace(m_instanceName))
            {
                ///Current Instance name will be there in the case when the focus is web service. 
                if (!string.IsNullOrEmpty(externalInstanceName))
                {
                    // externalInstanceName is consulted only while m_instanceName is blank, so
                    // setting it after a successful resolve has no effect.
                    m_instanceName = externalInstanceName;
                }
                else
                {
                    try
                    {
                        AppSettingsReader appReader = new AppSettingsReader();
                        m_instanceName = (string)appReader.GetValue("INSTANCE_NAME", typeof(string));
                    }
                    catch (Exception)
                    {
                        // A missing INSTANCE_NAME makes GetValue throw and lands here. The warning
                        // is written to the event log with getApplicationName as the source, and
                        // an exception from that write is not caught in this method.
                        if (!m_EventLogged)
                        {
                            EventLog.WriteEntry(getApplicationName(), string.Format("Application focus assumed as Instance001. Current Process Name: [{0}]", Process.GetCurrentProcess().ProcessName), EventLogEntryType.Warning);
                            m_EventLogged = true;
                        }
                    }
                }
                // This also covers an INSTANCE_NAME that is present but blank; in that case the
                // fallback happens without the event-log warning.
                if (string.IsNullOrWhiteSpace(m_instanceName))
                    m_instanceName = "Instance001";

            }
            return m_instanceName;
        }

        /// <summary>
        /// To find out the application name of the DM2Web
        /// This was earlier used to find out the source of the log. 
        /// Now the event is rogging module name instead of the application
        /// </summary>
        /// <returns></returns>
        public static string getApplicationName()
        {
            return "DM2Web";
        }

        /// <summary>
        /// The Web Service which handles all the DB queries
        /// xmlfile name, moduleName, eventLogfile, instanceName can be read from databse/registry
        /// </summary>
        /// <returns></returns>
        public static string getWebDBModuleName()
        {
            return "DM2WebDB";
        }

        /// <summary>
        /// Returns the Qinetix release version
        /// </summary>
        /// <returns></returns>
        public static string getQinetixRelease()
        {
            // Service mode returns empty. In web mode the app setting is read outside any try
            // block, so a missing key throws to the caller, unlike the other app-setting readers
            // in this class.
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return string.Empty;
            }
            AppSettingsReader appReader = new AppSettingsReader();
            string retVal = (String)appReader.GetValue("QINETIX_RELEASE", typeof(String));
            return retVal;
        }

        /// <summary>
        /// Get Page size
        /// </summary>
        /// <returns></returns>
        public static int getEDRMPageSize()
        {
            // Reads the page size from the EDRM_PAGE_SIZE app setting and caches it under the
            // AppSetting entity. Missing, unparsable or non-positive values become 10: "25" gives
            // 25, while "0", "-3" or "abc" give 10.
            int pageSize = 0;
            Object obj = CacheImpl.Get("EDRM_PAGE_SIZE", CacheImpl.CacheEntity.AppSetting);
            // A cached value that is not a positive integer counts as a miss and is recomputed.
            if (obj == null || (!int.TryParse(obj.ToString(), out pageSize)) || pageSize <= 0)
            {
                string hdr = "getEDRMPageSize";
                try
                {
                    AppSettingsReader appReader = new AppSettingsReader();
                    string retVal = (String)appReader.GetValue("EDRM_PAGE_SIZE", typeof(String));
                    if (string.IsNullOrEmpty(retVal) || !int.TryParse(retVal, out pageSize) || pageSize <= 0)
                    {
                        pageSize = 10;
                    }
                }
                catch (Exception exp1)
                {
                    LogUtil.getLogger().DebugLvl(hdr, 1, exp1.Message);
                    pageSize = 10;
                }
                LogUtil.getLogger().DebugLvl(hdr, 1, " EDRM page size : [{0}]", pageSize);
                CacheImpl.Add("EDRM_PAGE_SIZE", pageSize, CacheImpl.CacheEntity.AppSetting);
            }
            return pageSize;
        }

        /// <summary>
        /// Get Galaxy Home path
        /// </summary>
        /// <returns></returns>
        public static string getGalaxyHomeDir()
        {
            // This follows the same cache-or-read pattern as getDorneNiaHostName. There is no mode
            // check, so service mode reads the registry as well.
            string dGalaxyHome = string.Empty;
            Object uriObj = CacheImpl.Get("dGALAXYHOME", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || string.IsNullOrWhiteSpace(dGalaxyHome = uriObj.ToString()))
            {
                string szHeader = "getGalaxyHomeDir";
                dGalaxyHome = readRegistry(null, "Base", "dGALAXYHOME") ?? string.Empty;
                LogUtil.getLogger().DebugLvl(szHeader, 1, " Galaxy home path [{0}]", dGalaxyHome);
                if (!string.IsNullOrWhiteSpace(dGalaxyHome)) CacheImpl.Add("dGALAXYHOME", dGalaxyHome, CacheImpl.CacheEntity.Registry);
                else
                    LogUtil.getLogger().DebugLvl(szHeader, 1, " ERROR: Galaxy home path is empty");
            }
            return dGalaxyHome;
        }

        /// <summary>
        /// Get bool value for whether to delete the temp file from the staging path.
        /// </summary>
        /// <returns></returns>
        internal static bool isDeleteFile()
        {
            // Service mode always answers false. In web mode deletion defaults to on, and only the
            // exact text "0" turns it off; "false", "no" or a missing value keep it on. The result
            // is cached either way.
            if (m_mode == CALLMODE.SERVICEMODE)
                return false;

            bool deleteTempFile = true;
            Object uriObj = CacheImpl.Get("sDM2DELETEFILE", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out deleteTempFile)))
            {
                string szHeader = "isDeleteFile";
                string data = readRegistry(null, "DM2WebSearchServer", "sDM2DELETEFILE");
                if (!string.IsNullOrWhiteSpace(data) && data == "0")
                {
                    deleteTempFile = false;
                }
                LogUtil.getLogger().DebugLvl(szHeader, 1, " delete temp(bulk insert) file enabled : [{0}]", deleteTempFile.ToString());
                CacheImpl.Add("sDM2DELETEFILE", deleteTempFile, CacheImpl.CacheEntity.Registry);
            }
            return deleteTempFile;
        }

        /// <summary>
        /// For JFit and onwards release, check-in for json preview to be triggered via web-service,
        /// unless it is explicitly disabled through this registry key.
        /// </summary>
        /// <returns>
        /// false, if the key doesn't exist;
        /// true, otherwise.
        /// </returns>
        public static bool IsCheckinViaWS()
        {
            // Only presence matters here. Any successfully read value, even an empty one or "0",
            // returns true, and only the null from a failed read returns false. The result is not
            // cached.
            string data = readRegistry(null, "DM2WebSearchServer", "sDM2MOSS");
            if (data == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decrypts a single stored password. Null input and a nonzero status both give an empty
        /// string, whereas getEncryptedString returns null in those cases.
        /// </summary>
        public static string GetDecryptedPassword(string serviceEncryptedPassword)
        {

            if (serviceEncryptedPassword != null)
            {
                StringBuilder decryptedPass = new System.Text.StringBuilder(1024);
                int size = decryptedPass.Capacity;
                int retValue = -1;
                retValue = QSDKApiCsWrapper.QSDKApi.QsdkApiWrapper.cvtlUHiigvcctxTTewwwasvvhErrwm(serviceEncryptedPassword, decryptedPass, ref size);
                if (retValue != 0)
                    return string.Empty;

                return decryptedPass.ToString();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// To get the Federation Service IIS Location from the reg key
        /// </summary>
        /// <returns></returns>
        public static String getBrowseServiceLocation()
        {
            // Reads the service URL for the focus instance, and null or empty falls back to the
            // fixed local URL. The result is not cached and the mode is ignored.
            String instanceName = getFocus();
            String serviceURI = readRegistry(instanceName, "DM2WebSearchServer", "sBrowseServiceURL");
            if (String.IsNullOrEmpty(serviceURI))
            {
                serviceURI = @"http://localhost/cvbrowse";
            }
            return serviceURI;
        }

        /// <summary>
        /// To do a federation search
        /// </summary>
        /// <returns></returns>
        public static bool isFederation()
        {
            // Only the exact registry text "1" enables this; "true" reads as disabled. The result
            // is cached, including false.
            bool enabled = false;
            Object uriObj = CacheImpl.Get("sFederatedSearch", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out enabled)))
            {
                string szHeader = "isFederation";
                string data = readRegistry(null, "DM2WebSearchServer", "sFederatedSearch");
                if (!string.IsNullOrWhiteSpace(data) && data == "1")
                {
                    enabled = true;
                }
                LogUtil.getLogger().DebugLvl(szHeader, 1, " Federation Search enabled : [{0}]", enabled.ToString());
                CacheImpl.Add("sFederatedSearch", enabled, CacheImpl.CacheEntity.Registry);
            }
            return enabled;
        }

        /// <summary>
        /// To get the Event manager port number
        /// </summary>
        /// <returns></returns>
        public static int getEvMgrSPortNumber()
        {
            // Defaults to 8401 when the value is missing or empty. int.TryParse sets its output to
            // 0 when parsing fails, so a present but non-numeric value such as "abc" returns 0,
            // not 8401.
            int portNmumber = 8401;
            // The instance name for this reg key would always be the CS instance name, Hence we always connect to CS instance EM
            String instanceName = getFocus();
            String portStr = readRegistry(instanceName, "Session", "nEMSPORT");
            if (!String.IsNullOrEmpty(portStr))
            {
                int.TryParse(portStr, out portNmumber);
            }
            return portNmumber;
        }

        /// <summary>
        /// returns the registry entry 
        /// </summary>
        /// <param name="registry"></param>
        /// <returns></returns>
        public static Object getRegistryValue(String keyName, String valueName, Object defaultValue)
        {

            // Reads the Windows registry directly through Microsoft.Win32.Registry rather than
            // readRegistry. keyName must begin with a root such as HKEY_LOCAL_MACHINE. A missing
            // key gives null, and a missing value name gives defaultValue.
            Object obj = Registry.GetValue(keyName, valueName, defaultValue);
            return obj;
        }

        /// <summary>
        /// get the LotusNotes install path from registry.
        /// </summary>
        /// <returns></returns>
        public static String getLotusNotesInstallDir()
        {
            {
                // The as-cast turns a missing key (null) or a non-string value into null, while a
                // missing value name yields the empty-string default.
                String notesInstallDir = getRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Lotus\Notes", "Path", string.Empty) as String;
                return notesInstallDir;
            }
        }

        /// <summary>
        /// Check if the folder name contains invalid characters for folder creation
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public static bool containsInvalidCharacterForFolderCreation(String folderName)
        {
            // Returns true if the name contains any of the eight characters \ / : * " < > |. A
            // null or empty name returns false.
            if (String.IsNullOrEmpty(folderName))
            {
                return false;
            }

            else if (folderName.Contains(@"\") || folderName.Contains(@"/") || folderName.Contains(@":")
                    || folderName.Contains(@"*") || folderName.Contains(@"""") || folderName.Contains(@"<")
                    || folderName.Contains(@">") || folderName.Contains(@"|"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Base 64 Decoder
        /// </summary>
        /// <param name="dataTobeDecoded"></param>
        /// <returns></returns>
        public static string decodePass(string dataTobeDecoded)
        {
            // Converts Base64 text to a UTF-8 string, and null or empty input gives an empty
            // string. Malformed Base64 makes Convert.FromBase64String throw, and that exception is
            // rethrown as a plain Exception that keeps only its message.
            string decodedData = string.Empty;
            if (String.IsNullOrEmpty(dataTobeDecoded))
            {
                return decodedData;
            }
            try
            {
                UTF8Encoding encoder = new UTF8Encoding();
                Decoder utf8Decode = encoder.GetDecoder();

                byte[] todecode_byte = Convert.FromBase64String(dataTobeDecoded);

                // Counting first lets the char array be sized exactly before GetChars fills it.
                int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);

                char[] decoded_char = new char[charCount];

                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);

                decodedData = new String(decoded_char);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Error in base64Decode. Exception Message:[{0}] ", e.Message));
            }
            return decodedData;
        }

        /// <summary>
        /// Base 64 Encoder
        /// </summary>
        /// <param name="dataTobeEncoded"></param>
        /// <returns></returns>
        public static String encodePass(String dataTobeEncoded)
        {
            // Reverses decodePass: the text goes to UTF-8 bytes and then Base64, so "abc" becomes
            // "YWJj". Null or empty input is returned unchanged, so null stays null here, while
            // decodePass turns null into an empty string.
            string Encoded_Data = string.Empty;
            if (String.IsNullOrEmpty(dataTobeEncoded))
            {
                return dataTobeEncoded;
            }
            try
            {
                byte[] data = new byte[dataTobeEncoded.Length];

                data = System.Text.Encoding.UTF8.GetBytes(dataTobeEncoded);

                Encoded_Data = Convert.ToBase64String(data);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Error in base64Encode. Exception Message:[{0}] ", e.Message));
            }

            return Encoded_Data;
        }

        /// <summary>
        /// Returns the SearchRestore StagingPath
        /// </summary>
        /// <returns></returns>
        public static string getRestoreFolderPath(string instanceName)
        {
            // Service mode returns the stored staging path. Web mode uses one cache key for every
            // instanceName, so the first non-blank path read, from whatever instance, is returned
            // to later callers whatever instance they pass.
            if (m_mode == CALLMODE.SERVICEMODE)
            {
                return m_dm2StagingPath;
            }
            //cache it for the time being
            string dm2RestoreFolderPath = string.Empty;
            Object uriObj = CacheImpl.Get("sZCACHEDATAFILESPATH", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || string.IsNullOrWhiteSpace(dm2RestoreFolderPath = uriObj.ToString()))
            {
                string szHeader = "getRestoreFolderPath";
                // Null from a failed read becomes empty, and blank paths are not cached, so each
                // call reads the registry again until a value appears.
                dm2RestoreFolderPath = readRegistry(instanceName, "DM2WebSearchServer", "sZCACHEDATAFILESPATH") ?? string.Empty;
                LogUtil.getLogger().DebugLvl(szHeader, 1, " Restore folder {0}", dm2RestoreFolderPath);
                if (!string.IsNullOrWhiteSpace(dm2RestoreFolderPath)) CacheImpl.Add("sZCACHEDATAFILESPATH", dm2RestoreFolderPath, CacheImpl.CacheEntity.Registry);
                else
                    LogUtil.getLogger().DebugLvl(szHeader, 1, " ERROR: Restore Cache directory folder is empty");
            }
            return dm2RestoreFolderPath;
        }

        /// <summary>
        /// This is a presence check like IsCheckinViaWS. Any readable dDONOTAUTH value, whatever
        /// its text, returns true, and only a failed read returns false. It is not cached and not
        /// mode-aware.
        /// </summary>
        public static bool isSkipAuth()
        {
            String data = readRegistry(null, "DM2WebSearchServer", "dDONOTAUTH");

            if (data == null)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the query timeout in milliseconds, defaulting to 600000. Missing, unparsable,
        /// zero or negative values all become 600000, while "30000" gives 30000. The result is
        /// cached, so a registry change is seen only once the cache entry is gone.
        /// </summary>
        public static int getTimeoutInMS()
        {
            int iTimeout = 0;
            Object uriObj = CacheImpl.Get("QueryTimeoutInMs", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!int.TryParse(uriObj.ToString(), out iTimeout)) || iTimeout <= 0)
            {
                string szHeader = "getTimeoutInMS";
                string strTimeout = readRegistry(null, "DM2WebSearchServer", "QueryTimeoutInMs");

                if (!string.IsNullOrEmpty(strTimeout))
                {
                    if (!int.TryParse(strTimeout, out iTimeout))
                    {
                        LogUtil.getLogger().DebugLvl(szHeader, 1, " ERROR: Failed to parse the timeout value found in Registry [{0}]", strTimeout);
                    }
                }
                if (iTimeout <= 0) iTimeout = 600000;
                LogUtil.getLogger().DebugLvl(szHeader, 1, " QueryTimeout value  : [{0}]ms", iTimeout);
                CacheImpl.Add("QueryTimeoutInMs", iTimeout, CacheImpl.CacheEntity.Registry);
            }
            return iTimeout;
        }
        /// <summary>
        /// Built on first use and kept for the life of the process. Keys are uppercase English
        /// language names, matched case-sensitively by the default comparer.
        /// </summary>
        private static Dictionary<String, String> languageExtensions = null;
        /// <summary>
        /// Maps a language name to a three-letter extension: "FRENCH" gives "fra". "French" or an
        /// unknown name gives null, because TryGetValue sets its output to null on a miss, and a
        /// null language makes the dictionary throw.
        /// </summary>
        public static string GetLanguageExtension(string language)
        {
            string extension = string.Empty;
            if (languageExtensions == null)
            {
                languageExtensions = new Dictionary<String, String>()
                {
                    {"CHINESE SIMPLIFIED","zhs"},{"CHINESE TRADITIONAL","zht"},{"DUTCH","nld"}
                    ,{"FRENCH","fra"},{"GERMAN","deu"},{"ITALIAN","ita"},{"JAPANESE","jpn"}
                    ,{"KOREAN","kor"},{"RUSSIAN","rus"},{"SPANISH","spa"}
                };
            }
            languageExtensions.TryGetValue(language, out extension);
            return extension;
        }

        /// <summary>
        /// Reads the registry on every call, with no cache. Only "true" in any case enables
        /// pruning; anything else or a failed read means disabled.
        /// </summary>
        public static bool IsPrunningEnabledForCDPolicyWithLegalHold()
        {
            bool isEnabled = false;
            String enabled = readRegistry(null, "DM2WebSearchServer", "sPrunePolicyItems");
            if (!string.IsNullOrWhiteSpace(enabled) && Boolean.TrueString.Equals(enabled, StringComparison.InvariantCultureIgnoreCase))
            {
                isEnabled = true; // Enabled
            }
            return isEnabled;
        }


        /// <summary>
        /// Returns true if Suggestion Security is disabled, false otherwise
        /// </summary>
        /// <returns></returns>
        public static bool IsSecurityDisabledForSuggestion()
        {
            // A cached flag that defaults to false and is set only by "true" in any case; the
            // false result is cached too.
            string szHeader = "IsSecurityDisabledForSuggestion";
            bool isDisabled = false;

            Object uriObj = CacheImpl.Get("sSuggestionWithoutSecurity", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out isDisabled)))
            {
                //Get  settings from GX reg
                string c = readRegistry(null, "DM2WebSearchServer", "sSuggestionWithoutSecurity");
                if (!string.IsNullOrWhiteSpace(c) && Boolean.TrueString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                {
                    isDisabled = true;
                }
                LogUtil.getLogger().DebugLvl(szHeader, 1, " Security disabled for suggestion : [{0}]", isDisabled.ToString());
                //Add it to cache
                CacheImpl.Add("sSuggestionWithoutSecurity", isDisabled, CacheImpl.CacheEntity.Registry);
            }
            return isDisabled;
        }

        /// <summary>
        /// This reg key whether or not fake resource domain alias need to be used for enterprise users
        /// </summary>
        public static bool AllowFakeResourceDomainUser
        {
            // This follows the same cached true-only pattern, keyed by
            // sAllowFakeResourceDomainUser, and defaults to false.
            get
            {
                bool enabled = false;
                string szKey = "sAllowFakeResourceDomainUser";
                Object uriObj = CacheImpl.Get(szKey, CacheImpl.CacheEntity.Registry);
                if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out enabled)))
                {
                    string szHeader = "AllowFakeResourceDomainUser";
                    string c = readRegistry(null, "DM2WebSearchServer", szKey);
                    if (!string.IsNullOrWhiteSpace(c) && Boolean.TrueString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                    {
                        enabled = true;
                    }
                    LogUtil.getLogger().DebugLvl(szHeader, 1, "Allow user with same alias on the resource domain  : [{0}]", enabled.ToString());
                    CacheImpl.Add(szKey, enabled, CacheImpl.CacheEntity.Registry);
                }
                return enabled;
            }
        }

        /// <summary>
        /// This registry key controls whether or not the search results are to be ranked according to the 
        /// conversation fields
        /// </summary>
        public static bool AllowCustomRanking
        {
            // This is a cached true-only flag. The getter reads the registry only when the cache
            // lacks a parseable entry.
            get
            {
                bool enabled = false;
                string szKey = "sAllowCustomRanking";
                Object uriObj = CacheImpl.Get(szKey, CacheImpl.CacheEntity.Registry);
                if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out enabled)))
                {
                    string szHeader = "AllowCustomRanking";
                    string c = readRegistry(null, "DM2WebSearchServer", szKey);
                    if (!string.IsNullOrWhiteSpace(c) && Boolean.TrueString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                    {
                        enabled = true;
                    }
                    LogUtil.getLogger().DebugLvl(szHeader, 1, "Allow search results to be ranked by conv field  : [{0}]", enabled.ToString());
                    CacheImpl.Add(szKey, enabled, CacheImpl.CacheEntity.Registry);
                }
                return enabled;
            }
            set
            {
                // The setter writes only the cache, never the registry. The value it sets holds
                // while that cache entry exists, after which the getter goes back to the registry
                // value.
                CacheImpl.Add("sAllowCustomRanking", value, CacheImpl.CacheEntity.Registry);
            }
        }

        /// <summary>
        /// To get the cache expiration time value
        /// </summary>
        /// <returns></returns>
        public static int GetExpirationTimeInSec()
        {
            // Reads the registry on every call, with no cache. The default is 1200 seconds. A
            // non-numeric value makes TryParse yield 0, and any zero or negative result falls back
            // to 1200, so "600" gives 600 while "abc" or "-5" give 1200.
            int expInSec = 1200; //20 Mins
            try
            {
                string instanceName = null;
                // In service mode the name from SetDBInfo is passed as is, even if empty. In web
                // mode, null lets readRegistry fall back to getFocus.
                if (m_mode == CALLMODE.SERVICEMODE)
                {
                    instanceName = m_instanceName;
                }
                string expInSecStr = readRegistry(instanceName, "DM2WebSearchServer", "CacheExpirationTimeInSec");
                if(!String.IsNullOrEmpty(expInSecStr))
                    int.TryParse(expInSecStr, out expInSec);
            }
            catch (Exception)
            { }
            if (expInSec <= 0)
                expInSec = 1200; //20 mins
            return expInSec;
        }

        /// <summary>
        /// To get the cache expiration time value
        /// </summary>
        /// <returns></returns>
        public static int GetExpirationTimeForCacheEntityInSec(string entityName, int defaultValue = 0)
        {
            // Reads the value CacheExpirationTimeInSecFor_<entityName>. With entityName "Users"
            // and defaultValue 300, a missing value or "abc" gives 300 and "90" gives 90. With
            // defaultValue 0 or less, the fallback is 1200.
            int expInSec = defaultValue <= 0 ? 1200 : defaultValue; //20 Mins
            try
            {
                string instanceName = null;
                if (m_mode == CALLMODE.SERVICEMODE)
                {
                    instanceName = m_instanceName;
                }
                string expInSecStr = readRegistry(instanceName, "DM2WebSearchServer", string.Format("CacheExpirationTimeInSecFor_{0}", entityName));
                if (!String.IsNullOrEmpty(expInSecStr))
                    int.TryParse(expInSecStr, out expInSec);
            }
            catch (Exception)
            { }
            if (expInSec <= 0)
            {
                if (defaultValue > 0) expInSec = defaultValue;
                else
                    expInSec = 1200; //20 mins
            }
            return expInSec;
        }

        /// <summary>
        /// Interval of time at which LogParam instances should get refreshed
        /// </summary>
        /// <returns></returns>
        public static double GetlogRefreshTimeinMS()
        {
            // Returns the refresh interval in milliseconds as a double, defaulting to 45000.
            // Missing, unparsable or non-positive values become 45000, and the result is cached.
            double sec = 0;
            Object obj = CacheImpl.Get("LogParamRefreshTimeInMS", CacheImpl.CacheEntity.Registry);
            if (obj == null || (!double.TryParse(obj.ToString(), out sec)) || sec <= 0)
            {
                string hdr = "GetlogRefreshTimeinMS";
                try
                {
                    string retVal = readRegistry(null, "DM2WebSearchServer", "LogParamRefreshTimeInMS");
                    if (!string.IsNullOrEmpty(retVal))
                    {
                        if (!double.TryParse(retVal, out sec))
                        {
                            LogUtil.getLogger().DebugLvl(hdr, 1, " ERROR: Failed to parse the value found in Registry [{0}]", retVal);
                        }
                    }
                    if (sec <= 0) sec = 45000;
                    LogUtil.getLogger().DebugLvl(hdr, 1, " Log param refresh time interval value  : [{0}]ms", sec);
                    CacheImpl.Add("LogParamRefreshTimeInMS", sec, CacheImpl.CacheEntity.Registry);
                }
                catch (Exception e)
                {
                    // If anything throws before the cache write, the default is still returned but
                    // nothing is cached, so the next call reads the registry again.
                    if (sec <= 0) sec = 45000;
                    LogUtil.getLogger().logException(hdr, e);
                }
            }
            return sec;
        }

        /// <summary>
        /// Gets the Engine name to be used for preview
        /// production sep-search service doesn't expose any engines for Preview, Hence get the name from registry
        /// "t" --> General Engine
        /// "u" ---> User Engine
        /// </summary>
        /// <returns></returns>
        public static string GetEngineNameForPreview()
        {
            // Unlike the other string lookups, this one caches the result even when it is empty. A
            // missing value is therefore read only once, and later calls return the cached empty
            // string until the entry is gone.
            string sEngineName = string.Empty;
            Object uriObj = CacheImpl.Get("sEngineNameForPreview", CacheImpl.CacheEntity.Registry);
            // Any cached object counts as a hit; there is no blank check here.
            if (uriObj == null)
            {
                string szHeader = "GetEngineNameForPreview";
                sEngineName = readRegistry(null, "DM2WebSearchServer", "sEngineNameForPreview") ?? string.Empty;
                LogUtil.getLogger().DebugLvl(szHeader, 1, " Default EngineName for preview {0}", string.IsNullOrWhiteSpace(sEngineName)?"is not set":sEngineName);
                CacheImpl.Add("sEngineNameForPreview", sEngineName, CacheImpl.CacheEntity.Registry);
                
            }
            else
                sEngineName = uriObj.ToString();
            return sEngineName;
        }

        /// <summary>
        /// This reg key command preview service to do augment locally or throw error.
        /// default is true.(based on the customer need)
        /// </summary>
        public static bool doIncrIndexForPreview()
        {
            // Defaults to true, and only "false" in any case turns it off. Both results are
            // cached.
            bool doIncrIndex = true;
            Object uriObj = CacheImpl.Get("sDoIncrementIndex", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out doIncrIndex)))
            {
                string szHeader = "doIncrIndexForPreview";
                string c = readRegistry(null, "DM2WebSearchServer", "sDoIncrementIndex");
                if (!string.IsNullOrWhiteSpace(c) && Boolean.FalseString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                {
                    doIncrIndex = false;
                }
                LogUtil.getLogger().DebugLvl(szHeader, 1, " Increment index for preview : [{0}]", doIncrIndex.ToString());
                CacheImpl.Add("sDoIncrementIndex", doIncrIndex, CacheImpl.CacheEntity.Registry);
            }
            return doIncrIndex;
        }

        /// <summary>
        /// For preview, if the engine encounters DataAlreadyAvailable (TECH_E_DATA_ALREADY_AVAILABLE) error,
        /// it refeteches msb index file to go with Augmentation
        /// </summary>
        /// <returns></returns>
        public static int getRetryCountForPreview()
        {
            // The default is 5, and a non-numeric registry value is reset to 5. Any integer is
            // taken as is, including 0 or negatives: "3" gives 3 and "-1" gives -1. The result is
            // cached.
            int retryCount = 5;
            Object uriObj = CacheImpl.Get("sRetryCountForPreview", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!int.TryParse(uriObj.ToString(), out retryCount)))
            {
                string szHeader = "getRetryCountForPreview";
                string strretryCount = readRegistry(null, "DM2WebSearchServer", "sRetryCountForPreview");

                if (!string.IsNullOrEmpty(strretryCount))
                {
                    if (!int.TryParse(strretryCount, out retryCount))
                    {
                        retryCount = 5;
                    }
                }
                LogUtil.getLogger().DebugLvl(szHeader, 1, " Retry count for preview : [{0}]", retryCount);
                CacheImpl.Add("sRetryCountForPreview", retryCount, CacheImpl.CacheEntity.Registry);
            }
            return retryCount;
        }

        /// <summary>
        /// In some cases, No need to calculate facets. 
        /// DAgent uses this reg key to disable facet calculation
        /// default is false.
        /// </summary>
        public static bool IsFacetDisabled()
        {
            // This follows the same cached true-only pattern, so facets stay enabled unless the
            // value is "true" in any case.
            string szHeader = "IsFacetDisabled";
            bool isDisabled = false;

            Object uriObj = CacheImpl.Get("sDisableFacetQuery", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out isDisabled)))
            {
                //Get the facet settings from GX reg
                string c = readRegistry(null, "DM2WebSearchServer", "sDisableFacetQuery");
                if (!string.IsNullOrWhiteSpace(c) && Boolean.TrueString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                {
                    isDisabled = true;
                }
                LogUtil.getLogger().DebugLvl(szHeader, 1, " Facet Disabled : [{0}]", isDisabled.ToString());
                //Add it to cache
                CacheImpl.Add("sDisableFacetQuery", isDisabled, CacheImpl.CacheEntity.Registry);	
            }
            return isDisabled;
        }

        /// <summary>
        /// This reg key should be used to set a time filter until when
        /// the AutoQuery should fetch data.
        /// 
        /// For websearch: It applies the Backup_EndTime as AutoQuery filter until 
        /// start of the last restored file backed up in Forever mode.
        /// </summary>
        /// <returns>True (Default) if backup end time filter is to be used</returns>
        public static bool IsBackupEndTimeFilterEnabled()
        {
            // Defaults to true, and only "false" in any case disables it. The result is cached and
            // logged on every call, whether the cache hits or misses.
            bool enabled = true;

            Object uriObj = CacheImpl.Get("sBkpEndTimeFilter", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out enabled)))
            {
                string c = readRegistry(null, "DM2WebSearchServer", "sBkpEndTimeFilter");
                if (!string.IsNullOrWhiteSpace(c) && Boolean.FalseString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                {
                    enabled = false;
                }
                CacheImpl.Add("sBkpEndTimeFilter", enabled, CacheImpl.CacheEntity.Registry);	
            }
            LogUtil.getLogger().DebugLvl("IsBackupEndTimeFilterEnabled", 1, " BackupEndTimeFilter enabled ? : [{0}]", enabled.ToString());
            return enabled;
        }

        /// <summary>
        /// This reg key command dmconf to read special_mailboxowner_GUID
        /// </summary>
        public static bool IsSearchByUserGUIDEnabled(bool special = false)
        {
            // The argument picks one of two independent keys: special=false reads
            // sUseGUIDForMailboxOwnership and special=true reads
            // sUseGUIDForMailboxOwnershipSpecial. Each key has its own cache entry and is true
            // only for "true" in any case.
            bool enabled = false;
            string regKeySuffix = special ? "Special" : string.Empty;
            string regKeyName = "sUseGUIDForMailboxOwnership" + regKeySuffix;
            Object uriObj = CacheImpl.Get(regKeyName, CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out enabled)))
            {
                string szHeader = "IsSearchByUserGUIDEnabled";
                string c = readRegistry(null, "DM2WebSearchServer", regKeyName);
                if (!string.IsNullOrWhiteSpace(c) && Boolean.TrueString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                {
                    enabled = true;
                }
                LogUtil.getLogger().DebugLvl(szHeader, 1, "SearchByUserGUID{1} enabled ? : [{0}]", enabled.ToString(), regKeySuffix);
                CacheImpl.Add(regKeyName, enabled, CacheImpl.CacheEntity.Registry);
            }
            return enabled;
        }

        /// <summary>
        /// This reg key command to apply conversation grouping.
        /// </summary>
        public static bool IsGroupingEnabled()
        {
            // A cached true-only flag under sEnableGrouping that defaults to false; the false
            // result is cached as well.
            bool enabled = false;
            Object uriObj = CacheImpl.Get("sEnableGrouping", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out enabled)))
            {
                string szHeader = "IsGroupingEnabled";
                string c = readRegistry(null, "DM2WebSearchServer", "sEnableGrouping");
                if (!string.IsNullOrWhiteSpace(c) && Boolean.TrueString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                {
                    enabled = true;
                }
                LogUtil.getLogger().DebugLvl(szHeader, 1, "enabled ? : [{0}]", enabled.ToString());
                CacheImpl.Add("sEnableGrouping", enabled, CacheImpl.CacheEntity.Registry);
            }
            return enabled;
        }

        /// <summary>
        /// This reg key commands the search to be performed by filtering with 
        /// alternate SMTP address(es). Then the search results(appids) are sorted 
        /// based on the first_recvd_time for appid
        /// </summary>
        public static bool IsSearchWithAlternateSMTP()
        {
            // Follows the same cached true-only pattern under sSearchWithAlternateSMTP; any text
            // other than "true" in any case reads as false.
            bool enabled = false;
            Object uriObj = CacheImpl.Get("sSearchWithAlternateSMTP", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out enabled)))
            {
                string szHeader = "IsSearchWithAlternateSMTP";
                string c = readRegistry(null, "DM2WebSearchServer", "sSearchWithAlternateSMTP");
                if (!string.IsNullOrWhiteSpace(c) && Boolean.TrueString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                {
                    enabled = true;
                }
                LogUtil.getLogger().DebugLvl(szHeader, 1, "enabled ? : [{0}]", enabled.ToString());
                CacheImpl.Add("sSearchWithAlternateSMTP", enabled, CacheImpl.CacheEntity.Registry);
            }
            return enabled;
        }


        /// <summary>
        /// This reg key commands the search on From field also while 
        /// adding mailbox ownership filter
        /// </summary>
        public static bool IsFromFieldIncludedInMailboxOwnership()
        {
            // Follows the same cached true-only pattern under sIncludeFromInMailboxOwnership,
            // defaulting to false.
            bool enabled = false;
            Object uriObj = CacheImpl.Get("sIncludeFromInMailboxOwnership", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!Boolean.TryParse(uriObj.ToString(), out enabled)))
            {
                string szHeader = "IsFromFieldIncludedInMailboxOwnership";
                string c = readRegistry(null, "DM2WebSearchServer", "sIncludeFromInMailboxOwnership");
                if (!string.IsNullOrWhiteSpace(c) && Boolean.TrueString.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                {
                    enabled = true;
                }
                LogUtil.getLogger().DebugLvl(szHeader, 1, "enabled ? : [{0}]", enabled.ToString());
                CacheImpl.Add("sIncludeFromInMailboxOwnership", enabled, CacheImpl.CacheEntity.Registry);
            }
            return enabled;
        }

        /// <summary>
        /// To get the bulk export batch number limit registry key
        /// </summary>
        /// <returns></returns>
        public static int getBulkBatchLimit()
        {
            // Defaults to 0, which callers receive whenever the value is missing or non-numeric;
            // negative numbers pass through. The registry is read on every call, with no cache.
            int batchLimit = 0;
            try
            {
                string instanceName = null;
                if (m_mode == CALLMODE.SERVICEMODE)
                {
                    instanceName = m_instanceName;
                }
                string batchLimitStr = readRegistry(instanceName, "DM2WebSearchServer", "sBulkBatchLimit");
                if (!String.IsNullOrEmpty(batchLimitStr))
                    int.TryParse(batchLimitStr, out batchLimit);
            }
            catch (Exception e)
            { LogUtil.getLogger().logException("getBulkBatchLimit", e); }
            return batchLimit;
        }

        /// <summary>
        /// This will give number of guids searched on a AD Object at a time.
        /// </summary>
        /// <returns></returns>
        public static int getLDAPBatchCount()
        {
            // The batch size defaults to 10. Missing, non-numeric, zero or negative values become
            // 10, and the result is cached. An exception anywhere also gives 10, without caching.
            int count = 10;
            try
            {
                Object obj = CacheImpl.Get("sLDAPBatchCount", CacheImpl.CacheEntity.Registry);
                if (obj == null || (!int.TryParse(obj.ToString(), out count)) || count <= 0)
                {
                    string instanceName = null;
                    if (m_mode == CALLMODE.SERVICEMODE)
                    {
                        instanceName = m_instanceName;
                    }
                    string countStr = readRegistry(instanceName, "DM2WebSearchServer", "sLDAPBatchCount");
                    if (!String.IsNullOrEmpty(countStr))
                        int.TryParse(countStr, out count);
                    if (count <= 0)
                        count = 10; //default value
                    LogUtil.getLogger().DebugLvl("getLDAPBatchCount", 1, " LDAP batch count (sLDAPBatchCount): [{0}]", count);
                    CacheImpl.Add("sLDAPBatchCount", count, CacheImpl.CacheEntity.Registry);
                }
            }
            catch (Exception e)
            {
                LogUtil.getLogger().logException("getLDAPBatchCount", e);
                count = 10;
            }
            return count;
        }

        /// <summary>
        /// Gets the Bool value of whether to refresh the usercredential always for DM2Login Form.
        /// appSetting.setting (MSAdmin,misc)
        /// </summary>
        /// <returns></returns>
        public static bool isRefreshUserCredential()
        {
            // Reads a flag from the ALWAYS_UPDATE_USERCREDENTIAL app setting, defaulting to false.
            // Only text bool.TryParse accepts ("true" or "false" in any case) is used, and the
            // result is cached under the AppSetting entity.
            bool bissilent = false;
            Object obj = CacheImpl.Get("ALWAYS_UPDATE_USERCREDENTIAL", CacheImpl.CacheEntity.AppSetting);
            if (obj == null || (!Boolean.TryParse(obj.ToString(), out bissilent)))
            {
                string hdr = "isRefreshUserCredential";
                try
                {
                    AppSettingsReader appReader = new AppSettingsReader();
                    string retVal = (String)appReader.GetValue("ALWAYS_UPDATE_USERCREDENTIAL", typeof(String));
                    if (string.IsNullOrEmpty(retVal) || !bool.TryParse(retVal, out bissilent))
                    {
                        bissilent = false;
                    }
                }
                catch (Exception exp1)
                {
                    //Ignore if no entries found for login form
                    LogUtil.getLogger().DebugLvl(hdr, 3, exp1.Message);
                    // A missing setting makes GetValue throw, which is logged at level 3 and read
                    // as false.
                    bissilent = false;
                }
                LogUtil.getLogger().DebugLvl(hdr, 1, " Update Usercredential always enabled = [{0}]", bissilent.ToString());
                CacheImpl.Add("ALWAYS_UPDATE_USERCREDENTIAL", bissilent, CacheImpl.CacheEntity.AppSetting);
            }
            return bissilent;
        }
        
        /// <summary>
        /// This will give the max possible string size printed in verbose trace
        /// </summary>
        public static int getMaxStringSizetoPrintInVerbose()
        {
            // Defaults to 5000 characters. Missing, non-numeric, zero or negative values become
            // 5000, and the result is cached.
            int maxCharSize = 5000;
            Object uriObj = CacheImpl.Get("sMaxNumberOfChar", CacheImpl.CacheEntity.Registry);
            if (uriObj == null || (!int.TryParse(uriObj.ToString(), out maxCharSize)) || maxCharSize <= 0)
            {
                string szHeader = "getMaxStringSizetoPrintInVerbose";
                string strTimeout = readRegistry(null, "DM2WebSearchServer", "sMaxNumberOfChar");
                if (!string.IsNullOrEmpty(strTimeout))
                {
                    if (!int.TryParse(strTimeout, out maxCharSize))
                    {
                        LogUtil.getLogger().DebugLvl(szHeader, 1, " ERROR: Failed to parse the timeout value found in Registry [{0}]", strTimeout);
                    }
                }
                if (maxCharSize <= 0) maxCharSize = 5000;
                LogUtil.getLogger().DebugLvl(szHeader, 1, " Max size of string to be printed in VERBOSE : [{0}]", maxCharSize);
                CacheImpl.Add("sMaxNumberOfChar", maxCharSize, CacheImpl.CacheEntity.Registry);
            }
            return maxCharSize;
        }
        /// <summary>
        /// This helper API can be used to retrieve any generic bool value.
        /// </summary>
        /// <returns></returns>
        public static bool GetGenericBoolVal(string key, bool defaultValue)
        {
            // An uncached lookup of any key in the DM2WebSearchServer section. bool.TryParse sets
            // retVal to false when parsing fails, so the explicit reset restores defaultValue: a
            // missing key or "yes" gives defaultValue, while "True" gives true.
            bool retVal = defaultValue;
            try
            {
                string instanceName = null;
                if (m_mode == CALLMODE.SERVICEMODE)
                {
                    instanceName = m_instanceName;
                }
                string sVal = readRegistry(instanceName, "DM2WebSearchServer", key);
                if (string.IsNullOrEmpty(sVal) || !bool.TryParse(sVal, out retVal))
                {
                    retVal = defaultValue;
                }
                LogUtil.getLogger().DebugLvl("GetGenericBoolVal", 5, " Value returned [{0}] for input key [{1}]", retVal, key);
            }
            catch
            {
                retVal = defaultValue;
            }
            return retVal;
        }

        #region CVCLOUD

        /// <summary>
        /// Returns the Cloud database connection string
        /// </summary>
        /// <param name="instanceName">Instance name to read the registry from</param>
        /// <returns>Connection String</returns>
        public static string GetCloudDBConnectionString(string instanceName)
        {
            string dbid = string.Empty;
            string dbpass = string.Empty;

            // Service mode returns the stored cloud string without reading the registry.
            if (m_mode == CALLMODE.SERVICEMODE)
                return m_clouddbConnectString;

            // As with the DraraNo cache, one static string serves every instanceName.
            if (string.IsNullOrEmpty(m_clouddbConnectString))
            {
                LogUtil.getLogger().DebugLvl("dmConf::GetCloudDBConnectionString()", 5, "Cloud Db Connection not found in cache. Reading registry..");

                // The server and credential come from the cloud-specific registry values, and the
                // database name in the string below is fixed.
                string instanceName1 = readRegistry(instanceName, "Database", "sCLOUDINSTANCE");
                string credential = readRegistry(instanceName, "Database", "pCLOUDACCESS");
                StringBuilder decryptedString = new System.Text.StringBuilder(1024);
                int size = decryptedString.Capacity;

                if (string.IsNullOrWhiteSpace(credential))
                {
                    LogUtil.getLogger().DebugLvl("dmConf::GetCloudDBConnectionString()", 1, " ERROR:: Connection string Cannot be found in the registry. For key [Database\\pACCESS]");
                    return string.Empty;
                }
                if (DecryptString(credential, ref decryptedString, ref size) != 0)
                    return null;

                if (decryptedString != null)
                {
                    string credstring = decryptedString.ToString();
                    int DBIDLEN = int.Parse(credstring.Substring(0, 2));
                    dbid = credstring.Substring(2, DBIDLEN);
                    dbpass = credstring.Substring(DBIDLEN + 2);
                }
                m_clouddbConnectString = ("server=" + instanceName1 + ";" +
                                    "database=" + "cvcloud" + ";" + "uid=" + dbid + ";" + "pwd=" + dbpass + ";");
            }
            return m_clouddbConnectString;
        }

        #endregion CVCLOUD

        /// <summary>
        /// This helper API can be used to retrieve any generic int value.
        /// </summary>
        /// <returns></returns>
        public static int GetGenericIntVal(string key, int defaultValue)
        {
            // The integer counterpart of GetGenericBoolVal. Missing or non-numeric text gives
            // defaultValue, and any integer, even zero or negative, is returned as is. The result
            // is not cached.
            int retVal = defaultValue;
            try
            {
                string instanceName = null;
                if (m_mode == CALLMODE.SERVICEMODE)
                {
                    instanceName = m_instanceName;
                }
                string sVal = readRegistry(instanceName, "DM2WebSearchServer", key);
                if (string.IsNullOrEmpty(sVal) || !int.TryParse(sVal, out retVal))
                {
                    retVal = defaultValue;
                }
                LogUtil.getLogger().DebugLvl("GetGenericIntVal", 5, " Value returned [{0}] for input key [{1}]", retVal, key);
            }
            catch
            {
                retVal = defaultValue;
            }
            return retVal;
        }
    }
}
