using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace SPV3WSSBridgeServer
{
    /// <summary>
    /// Represents the methods to read WSS V3 topology, Backup and Restore WSS level functions
    /// </summary>
    [Guid("0260461A-57D3-4598-A9DE-0653767A06F8")]
    public interface IManagedInterface_WSSV3DB
    {

        /// <summary>
        /// Intilaize Event Logger
        /// </summary>     
        /// <param name="sGalaxyInstanceName">String parameter containing the current Galaxy Instance</param>
        /// <param name="sAppName">String parameter containing the MxSharePointAgentService</param>
        void InitializeEventLogger(string sGalaxyInstanceName,string sAppName,int jobId);

        /// <summary>
        /// Read MOSS topology. 
        /// </summary>
        /// <param name="xmlFile">String parameter containing the xml file to be returned </param>
        /// <param name="agentDir">String parameter containing the MxSharePointAgentService</param>
        int GetXmlMOSSTopology(string xmlFile, string agentDir, ref string errExceptionMsg);

        /// <summary>
        /// Read MOSS topology. 
        /// </summary>
        /// <param name="iniFile">String parameter containing the ini file to be created </param>
        /// <param name="agentDir">String parameter containing the MxSharePointAgentService</param>
        int GetTopology(string iniFile, string agentDir, ref string errExceptionMsg);

        /// <summary>
        /// Backup SharePoint Site Collections
        /// </summary>
        /// <param name="virtualServerUrl">String parameter containing the web application url</param>
        /// <param name="siteUrl">String parameter containing the site collection url</param>
        /// <param name="backupFile">String parameter of the fully qualified name of the output backup file</param>
        int BackupSite(string virtualServerUrl, string siteUrl, string backupFile, ref long size, ref string errExceptionMsg);


        /// <summary>
        /// Writes a site collection export to backupFile. Unlike BackupSite, it reports no size
        /// back, so callers that need the file size must read it themselves.
        /// </summary>
        int ExportSite(string virtualServerUrl, string siteUrl, string backupFile, ref string errExceptionMsg);

        /// <summary>
        /// Imports a file written by ExportSite. outOfPlace and overwrite are passed as separate
        /// flags, so the caller decides both where the import lands and whether an existing site is
        /// replaced.
        /// </summary>
        int ImportSite(string WebApplicationName, string siteUrl, string restoreFile, bool outOfPlace, bool overwrite, ref string errExceptionMsg);


        /// <summary>
        /// Returns a bool while its siblings return an int status. The host header setting comes
        /// back through the ref parameter, and errExceptionMsg carries the reason on failure.
        /// Callers feed the result into the hostHeaderEnabled argument of RestoreSite.
        /// </summary>
        bool GetHostHeaderEnabled(string WebApplicationName, string siteUrl, ref bool hostHeaderEnabled, ref string errExceptionMsg);
        /// <summary>
        /// Restore Site Collections for a given Web Application.
        /// </summary>
        /// <param name="siteUrl">String parameter containing the site collection url like /sites/scoped10</param>
        /// <param name="virtualServerUrl">String parameter containing the web application url like http://localhost</param>
        /// <param name="restoreFromFile">restoreFromFile String parameter of the fully qualified name of the restore file like c:\temp\sites_scoped10.bak</param>
        /// <param name="szOverwriteDestSite">String parameter for specifying if the destination Site should be deleted "true|false"</param>
        /// <param name="hostHeaderEnabled">String parameter for specifying whether the destination Web Application is configured with host header specified or not.</param>
        /// <param name="errExceptionMsg">String parameter containing the exception message returned in case of any exception..</param>
        int RestoreSite(string siteUrl, string virtualServerUrl, string restoreFromFile, string szOverwriteDestSite, bool hostHeaderEnabled, ref string errExceptionMsg);

        /// <summary>
        /// Create a new Configuration Database where the configuration data from the backup file will be restored
        /// </summary>
        /// <param name="DbConnectionString">String parameter containing the Sql connection string to the new Configuration Database. The connection string should be in the format "server\server_instance;trusteddbconnection=true"</param>        
        int RestoreConfigurationDb(string DbConnectionString, ref string errExceptionMsg);

        /// <summary>
        /// Attaches a content database to a web application in the configuration database.
        /// extendVirtualServer is passed as a string rather than a bool.
        /// </summary>
        int AddWssWebAppContentDbToConfigDb(string spIniFile, string virtualServer, string dbServer, string dbName, string extendVirtualServer, ref string errExceptionMsg);

        /// <summary>
        /// Crawls paused here stay paused until ResumeSPSearchCrawls is called with the same
        /// searchServerName. Callers pair the two calls around the backup or restore.
        /// </summary>
        int PauseSPSearchCrawls(string searchServerName, ref string errExceptionMsg);

        int ResumeSPSearchCrawls(string searchServerName, ref string errExceptionMsg);
        /// <summary>
        /// Returns an int status and writes no setup details back, unlike CheckSetupConfiguration,
        /// which returns its findings only through setupStr.
        /// </summary>
        int IsWSSWebAppConfigured(string wssWebAppName, string wssWebAppUrl, ref string errExceptionMsg);
        void CheckSetupConfiguration(ref string setupStr);
        /// <summary>
        /// Takes an input file and an output file path, and reports failure through the int status
        /// and errExceptionMsg.
        /// </summary>
        int CheckandFormatPaths(string InFile, string outFile, ref string errExceptionMsg);
    }
}
