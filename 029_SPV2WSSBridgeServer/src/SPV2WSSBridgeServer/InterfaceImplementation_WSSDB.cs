/*
 * Exposes SharePoint administration and SQL Server backup operations to COM callers through an
 * interface with fixed GUIDs. Two topology exporters walk the farm's virtual servers in the Ready
 * state and record their site collections, URL prefixes and content databases, either as an
 * INI-style text file or as XML serialized from SharepointXmlEntities objects. Other methods back
 * up or restore a SQL database, back up or restore a single site collection, register a content
 * database on a virtual server using settings read from an INI file, and turn a list of site URLs
 * into pipe-delimited path lines. The int-returning methods give 0 on success and report failures
 * as text in the ref errExceptionMsg argument. The topology, site and content-database methods
 * each create their own SPGlobalAdmin rather than share one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using System.Data;
using System.Data.SqlClient;

using System.IO;

using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;

namespace SPV2WSSBridgeServer
{
    /// <summary>
    /// COM contract with a fixed interface GUID; each operation returns an int status code and
    /// passes error text back through the ref errExceptionMsg argument.
    /// </summary>
    [Guid("41045711-71FE-4948-A582-42FF84F7E933")]
    public interface IManagedInterface_WSSDB
    {
        void InitializeEventLogger(string sGalaxyInstanceName, 
                              string sAppName, 
                              int jobId);
         
        /// <summary>
        /// Writes the topology as an INI-style text file at iniFile, replacing any file already
        /// there.
        /// </summary>
        int GetTopology(string iniFile, ref string errExceptionMsg);
        /// <summary>
        /// Writes the same topology as an XML document serialized from a SharePointEntities object.
        /// </summary>
        int GetXmlTopology(string iniFile, ref string errExceptionMsg);

        int BackupSqlDB(string connectionString, string dbName, string bkLocation, ref string errExceptionMsg);

        int  BackupSite(string virtualServerUrl, string siteUrl, string backupFile, ref long size, ref string errExceptionMsg);
        int  RestoreSite(string siteUrl, string virtualServerUrl, string restoreFromFile, string szOverwriteDestSite, ref string errExceptionMsg);
        int  AddTeamsiteToConfigurationDatabase(string spIniFile, string virtualServerUrl, string dbServer, string dbName, int dbType, string extendVirtualServer, ref string errExceptionMsg);	//dbType = 1 (Content) else teamsite
        int CheckandFormatPaths(string InFile, string outFile, ref string errExceptionMsg);
    }

    /// <summary>
    /// COM-creatable implementation of IManagedInterface_WSSDB; most methods catch their own
    /// exceptions and turn them into a -1 return plus the exception text.
    /// </summary>
    [Guid("0BBDEAE7-AC00-4631-B352-9FEE81B214FA")]
    public class InterfaceImplementation_WSSDB : IManagedInterface_WSSDB
    {
        #region Win32 prototypes
        /// <summary>
        /// Kernel32 INI reader used by AddTeamsiteToConfigurationDatabase; it copies at most nSize
        /// characters into the caller's StringBuilder, returns the number copied, and fills in the
        /// default string when the key is absent.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpString, StringBuilder lpReturnedString, int nSize, string lpFileName);

        /// <summary>
        /// Returns nDefault when the key is missing, which AddTeamsiteToConfigurationDatabase uses
        /// as its missing-entry sentinel.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileInt")]
        private static extern int GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);
        #endregion
        #region member variables
        SPGlobalAdmin m_globalAdmin = new SPGlobalAdmin();
        #endregion
        #region Constructors and Destructors
        public InterfaceImplementation_WSSDB()
        {
            Console.WriteLine("In the constructor");
        }
        ~InterfaceImplementation_WSSDB()
        {
            Console.WriteLine("In the destructor");
        }
        #endregion
        #region IManagedInterface80Methods
        /// <summary>
        /// Forwards to the shared EvEventLogger.Instance; the argument order there is application
        /// name first, then galaxy instance name, unlike this method's own parameters.
        /// </summary>
        public void InitializeEventLogger(string sGalaxyInstanceName, 
                                     string sAppName, 
                                     int jobId)
        {
            ManagedLogging.EvEventLogger.Instance.Initialize(sAppName, 
                                                             sGalaxyInstanceName, 
                                                             jobId);
        }

        #region WSS topology from Database or configuration file
        public int GetXmlTopology(string iniFile, ref string errExceptionMsg)
        {
            try
            {

                if (File.Exists(iniFile))
                {
                    File.Delete(iniFile);
                }

                //Initialize SharePointEntities Object
                SharepointXmlEntities.SharePointEntities spEntities = new SharepointXmlEntities.SharePointEntities();
                // Fixed version tag stored in the serialized XML document.
                spEntities.SPVersion = SharepointXmlEntities.SharepointVersion.v3_0;
                spEntities.DisplayVersionName = "";
                SPGlobalAdmin spGlobalAdmin = new SPGlobalAdmin();
                //Get List of VirtualServers from the Configuration Database
                SPVirtualServerCollection vsCollection = spGlobalAdmin.VirtualServers;

                ArrayList AcceptedvirtualServers = new ArrayList();
                int x;

                for (x = 0; x < vsCollection.Count; x++)
                {
                    SPVirtualServer iVS = vsCollection[x];
                    // The Ready comparison alone decides acceptance, so servers that are
                    // upgrading, need extending or are in any other state are left out of the
                    // topology.
                    if ((SPVirtualServerState.Upgrading != iVS.State)
                        && (SPVirtualServerState.NeedExtend != iVS.State)
                        && (SPVirtualServerState.Ready == iVS.State))
                    {
                        AcceptedvirtualServers.Add(iVS);
                    }
                }

                int count = AcceptedvirtualServers.Count;

                // Arrays are sized up front from the counts and filled by index; with no accepted
                // servers the array is empty but is still serialized.
                spEntities.WSSV2Site = new SharepointXmlEntities.WSSV2Site[count];
                x = 0;
                if (count > 0)
                {

                    // x runs from 1 to count and every array index uses x - 1; with 2 accepted
                    // servers, entries 0 and 1 are written.
                    for (x = 1; x <= count; x++)
                    {
                        SPVirtualServer vs = (SPVirtualServer)AcceptedvirtualServers[x - 1];

                        spEntities.WSSV2Site[x - 1] = new SharepointXmlEntities.WSSV2Site();
                        spEntities.WSSV2Site[x - 1].Description = vs.Description;
                        spEntities.WSSV2Site[x - 1].URL = vs.Url.ToString();
                        spEntities.WSSV2Site[x - 1].ID = vs.VirtualServerId.ToString();
                        spEntities.WSSV2Site[x - 1].PrefixList = new SharepointXmlEntities.PrefixType[vs.Config.Prefixes.Count];
                        spEntities.WSSV2Site[x - 1].SiteCollection = new SharepointXmlEntities.Site[vs.Sites.Count];
                        spEntities.WSSV2Site[x - 1].TeamSiteDatabase = new SharepointXmlEntities.TeamDatabase[vs.ContentDatabases.Count];

                        int numprefix = vs.Config.Prefixes.Count;

                        SPSiteCollection spSites = vs.Sites;
                        int k = 0;

                        // k fills SiteCollection in enumeration order; each SPSite is closed and
                        // disposed right after its ID and URL are copied, so the loop does not
                        // keep every site object open.
                        foreach (SPSite iSite in spSites)
                        {
                            spEntities.WSSV2Site[x - 1].SiteCollection[k] = new SharepointXmlEntities.Site();
                            spEntities.WSSV2Site[x - 1].SiteCollection[k].ID = iSite.ID.ToString();
                            spEntities.WSSV2Site[x - 1].SiteCollection[k].URL = iSite.Url;
                            spEntities.WSSV2Site[x - 1].SiteCollection[k].VirtualServerURL = vs.Url.ToString();
                            k++;

                            iSite.Close();
                            iSite.Dispose();
                        }

                        for (int y = 1; y <= numprefix; y++)
                        {
                            SPPrefix iPrefix = vs.Config.Prefixes[y - 1];
                            // The prefix type is stored as the integer value of its enum.
                            int prefixType = (int)iPrefix.PrefixType;
                            spEntities.WSSV2Site[x - 1].PrefixList[y - 1] = new SharepointXmlEntities.PrefixType();
                            spEntities.WSSV2Site[x - 1].PrefixList[y - 1].PrefixName = iPrefix.Name;
                            spEntities.WSSV2Site[x - 1].PrefixList[y - 1].type = prefixType;
                        }
                        int count2 = vs.ContentDatabases.Count;
                        if (count2 > 0)
                        {


                            for (int y = 1; y <= count2; y++)
                            {
                                SPContentDatabase iDB = vs.ContentDatabases[y - 1];
                                spEntities.WSSV2Site[x - 1].TeamSiteDatabase[y - 1] = new SharepointXmlEntities.TeamDatabase();
                                spEntities.WSSV2Site[x - 1].TeamSiteDatabase[y - 1].DatabaseName = iDB.Name;
                                spEntities.WSSV2Site[x - 1].TeamSiteDatabase[y - 1].ServerName = iDB.Server;
                                spEntities.WSSV2Site[x - 1].TeamSiteDatabase[y - 1].MaximumCount = iDB.MaximumSiteCount;
                                spEntities.WSSV2Site[x - 1].TeamSiteDatabase[y - 1].WarningCount = iDB.WarningSiteCount;
                            }
                        }
                    }
                }//if

                // Exactly one configuration database entry is written; its connection string names
                // only the server and database, with no credentials or other settings.
                spEntities.ConfigurationDatabase = new SharepointXmlEntities.Database[1];
                spEntities.ConfigurationDatabase[0] = new SharepointXmlEntities.Database();
                string constr = "Server=" + spGlobalAdmin.ConfigDatabase.Server + ";Database=" + spGlobalAdmin.ConfigDatabase.Name;
                spEntities.ConfigurationDatabase[0].ConnectionString = constr;
                spEntities.ConfigurationDatabase[0].ID = spGlobalAdmin.ConfigDatabase.ToString();

                //SharePointEntities OBject To XML
                XmlSerializer spEntitySer = new XmlSerializer(typeof(SharepointXmlEntities.SharePointEntities));

                // UTF-8 writer over the target path; closing it flushes the serialized document to
                // disk.
                System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(iniFile, System.Text.Encoding.UTF8);
                spEntitySer.Serialize(xmlWriter, spEntities);
                xmlWriter.Close();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }
        public int GetTopology(string iniFile, ref string errExceptionMsg)
        {
            // Collects the key/value pairs written to the trailing [Topology] section; the only
            // key added is the accepted server count.
            Hashtable tsTopology = new Hashtable();
            try
            {

                // The writer below opens in append mode, so deleting the file first makes sure it
                // holds only this run's output.
                if (File.Exists(iniFile))
                {
                    File.Delete(iniFile);
                }


                StreamWriter sw = new StreamWriter(iniFile, true, System.Text.Encoding.UTF8);
                // A blank first line comes before the first section header.
                sw.WriteLine("");

                SPGlobalAdmin spGlobalAdmin = new SPGlobalAdmin();

                SPVirtualServerCollection vsCollection = spGlobalAdmin.VirtualServers;

                ArrayList AcceptedvirtualServers = new ArrayList();
                int x;

                for (x = 0; x < vsCollection.Count; x++)
                {
                    SPVirtualServer iVS = vsCollection[x];
                    if ((SPVirtualServerState.Upgrading != iVS.State)
                        && (SPVirtualServerState.NeedExtend != iVS.State)
                        && (SPVirtualServerState.Ready == iVS.State))
                    {
                        AcceptedvirtualServers.Add(iVS);
                    }
                }

                int count = AcceptedvirtualServers.Count;

                tsTopology.Add("num_non_portal_non_admin_extended_virtualservers", count.ToString());
                x = 0;
                if (count > 0)
                {

                    for (x = 1; x <= count; x++)
                    {
                        SPVirtualServer vs = (SPVirtualServer)AcceptedvirtualServers[x - 1];

                        // Sections are numbered from 1, e.g.
                        // [non_portal_non_admin_extended_virtualserver_1], up to the count written
                        // under [Topology].
                        sw.WriteLine("[non_portal_non_admin_extended_virtualserver_" + x.ToString() + "]");
                        sw.WriteLine("Virtual Server=" + vs.Url.ToString());
                        sw.WriteLine("Description=" + vs.Description);
                        sw.WriteLine("ID=" + vs.VirtualServerId.ToString());
                        sw.WriteLine("ApplicationPoolId=" + vs.ApplicationPoolId);

                        int numprefix = vs.Config.Prefixes.Count;
                        sw.WriteLine("numprefixes=" + numprefix.ToString());

                        SPSiteCollection spSites = vs.Sites;
                        int k = 0;
                        // k is incremented before writing, so site keys start at teamsite_1 and
                        // numteamsites equals the last index used; it appears after the site
                        // entries, and each SPSite is disposed once its URL and ID are written.
                        foreach (SPSite iSite in spSites)
                        {
                            k++;
                            sw.WriteLine("teamsite_" + k + "_url=" + iSite.Url);
                            sw.WriteLine("teamsite_" + k + "_id=" + iSite.ID.ToString());
                            iSite.Close();
                            iSite.Dispose();
                        }
                        sw.WriteLine("numteamsites=" + k.ToString());

                        for (int y = 1; y <= numprefix; y++)
                        {
                            SPPrefix iPrefix = vs.Config.Prefixes[y - 1];
                            // The type is written as its integer enum value, the prefix_N_type key
                            // shape that AddTeamsiteToConfigurationDatabase reads and casts back
                            // to SPPrefixType.
                            int iprefixType = (int)iPrefix.PrefixType;
                            sw.WriteLine("prefix_" + y.ToString() + "_name=" + iPrefix.Name);
                            sw.WriteLine("prefix_" + y.ToString() + "_type=" + iprefixType.ToString());
                        }
                        int count2 = vs.ContentDatabases.Count;
                        // numteamdbs is written even when it is zero, so readers always find the
                        // key.
                        sw.WriteLine("numteamdbs=" + count2.ToString());
                        if (count2 > 0)
                        {

                            for (int y = 1; y <= count2; y++)
                            {
                                SPContentDatabase iDB = vs.ContentDatabases[y - 1];
                                sw.WriteLine("teamsite_db_" + y.ToString() + "_name=" + iDB.Name);
                                sw.WriteLine("teamsite_db_" + y.ToString() + "_server=" + iDB.Server);
                                sw.WriteLine("teamsite_db_" + y.ToString() + "_warningcount=" + iDB.WarningSiteCount.ToString());
                                sw.WriteLine("teamsite_db_" + y.ToString() + "_maximumcount=" + iDB.MaximumSiteCount.ToString());
                            }
                        }

                    }
                }//if

                // This section comes after all server sections, so the server count sits at the
                // end of the file.
                sw.WriteLine("[Topology]");
                IDictionaryEnumerator tsTopoEnum = tsTopology.GetEnumerator();
                while (tsTopoEnum.MoveNext())
                    sw.WriteLine(tsTopoEnum.Key + "=" + tsTopoEnum.Value);

                tsTopology.Clear();

                sw.Flush();
                sw.Close();

            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }
        #endregion
        #region Teamspace Content DB Backup/Restore/Add

        /// <summary>
        /// Runs BACKUP DATABASE with the database name and disk path passed as SQL parameters
        /// rather than built into the statement text. SQL Server itself writes the file, so
        /// bkLocation is a path as seen from the database server.
        /// </summary>
        public int BackupSqlDB(string connectionString, string dbName, string bkLocation, ref string errExceptionMsg)
        {
            try
            {
                SqlConnection db = new SqlConnection(connectionString);
                db.Open();
                SqlCommand myCommand = db.CreateCommand();
                string backupSql = "BACKUP DATABASE @dbName TO DISK = @bkLocation";
                myCommand.CommandText = backupSql;
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.AddWithValue("@dbName", dbName);
                myCommand.Parameters.AddWithValue("@bkLocation", bkLocation);

                // Errors from the backup statement and errors from connecting both end as -1 with
                // the exception text.
                try
                {
                    myCommand.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    errExceptionMsg = ex.ToString();
                    return -1;
                }
                db.Close();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Counterpart of BackupSqlDB using RESTORE DATABASE; it is public but not declared on
        /// IManagedInterface_WSSDB, so callers going through the COM interface cannot reach it.
        /// </summary>
        public int RestoreSqlDB(string connectionString, string dbName, string rstLocation, ref string errExceptionMsg)
        {
            try
            {
                SqlConnection db = new SqlConnection(connectionString);
                db.Open();
                SqlCommand myCommand = db.CreateCommand();

                string restoreSql = "RESTORE DATABASE @dbName FROM DISK = @rstLocation";
                myCommand.CommandText = restoreSql;
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.AddWithValue("@dbName", dbName);
                myCommand.Parameters.AddWithValue("@rstLocation", rstLocation);

                try
                {
                    myCommand.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    errExceptionMsg = ex.ToString();
                    return -1;
                }
                db.Close();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }


        #region WSS Site Level Backup/Restore

        /// <summary>
        /// Backs up one site collection of the given virtual server to backupFile; the true
        /// argument to Backup lets it overwrite an existing file.
        /// </summary>
        public int BackupSite(string virtualServerUrl, string siteUrl, string backupFile, ref long size, ref string errExceptionMsg)
        {
            try
            {
                SPGlobalAdmin spGlobalAdmin = new SPGlobalAdmin();
                SPVirtualServer iVS = spGlobalAdmin.OpenVirtualServer(new Uri(virtualServerUrl));

                // size receives the site's storage usage before the backup; if that lookup fails,
                // the error is swallowed, size keeps the caller's value and the backup still runs.
                try
                {
                    size = iVS.Sites[siteUrl].Usage.Storage;

                }
                catch (Exception) { };

                iVS.Sites.Backup(siteUrl, backupFile, true);
                spGlobalAdmin.Close();
                spGlobalAdmin.Dispose();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Takes siteUrl before virtualServerUrl, the reverse of BackupSite. Only the exact string
        /// "1" in szOverwriteDestSite lets the restore replace an existing site; any other value,
        /// null included, restores without overwrite.
        /// </summary>
        public int RestoreSite(string siteUrl, string virtualServerUrl, string restoreFromFile, string szOverwriteDestSite, ref string errExceptionMsg)
        {
            try
            {

                SPGlobalAdmin spGlobalAdmin = new SPGlobalAdmin();
                SPVirtualServer iVS = spGlobalAdmin.OpenVirtualServer(new Uri(virtualServerUrl));

                if (szOverwriteDestSite == "1")
                {
                    iVS.Sites.Restore(siteUrl, restoreFromFile, true);

                }
                else
                {
                    iVS.Sites.Restore(siteUrl, restoreFromFile, false);
                }
                spGlobalAdmin.Dispose();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Registers a content database on a virtual server. dbType 1 reads the "Site Content
        /// Database" section and needs only the two site counts; any other value reads "Teamsite
        /// Database", also requires ApplicationPoolId, may extend the virtual server and adds URL
        /// prefixes first. Returns 1 for a missing INI entry, -1 for SharePoint failures and 0 on
        /// success.
        /// </summary>
        public int AddTeamsiteToConfigurationDatabase(string spIniFile, string virtualServer, string dbServer, string dbName, int dbType, string extendVirtualServer, ref string errExceptionMsg)
        {

            int rNumBytes = -1;

            int warningSiteCount = -1;
            int maximumSiteCount = -1;

            string section = " ";
            StringBuilder strContent = new StringBuilder(256);
            StringBuilder strurl = new StringBuilder(256);

            if (dbType == 1)
            {
                section = "Site Content Database";
            }
            else
            {
                section = "Teamsite Database";
            }

            if (dbType != 1)
            {
                // NOT_AVAILABLE is the default when the key is absent; the value, up to 256
                // characters, stays in strurl and is later passed to ExtendVirtualServer as the
                // application pool identifier.
                rNumBytes = GetPrivateProfileString(section, "ApplicationPoolId", "NOT_AVAILABLE", strurl, 256, spIniFile);
                if (strurl.ToString() == "NOT_AVAILABLE" || rNumBytes <= 0)
                {
                    errExceptionMsg = "Error reading INI entry 'ApplicationPoolId' from file " + spIniFile;

                    return 1;
                }
            }
            // -1 doubles as the missing-entry sentinel, so a file that actually stores -1 is
            // rejected as well.
            warningSiteCount = GetPrivateProfileInt(section, "Warning Site Count", -1, spIniFile); ;
            if (warningSiteCount == -1)
            {
                errExceptionMsg = "Error reading INI entry 'Warning Site Count' from file " + spIniFile;

                return 1;
            }
            maximumSiteCount = GetPrivateProfileInt(section, "Maximum Site Count", -1, spIniFile); ;
            if (maximumSiteCount == -1)
            {
                errExceptionMsg = "Error reading INI entry 'maxSiteCount' from file " + spIniFile;

                return 1;
            }

            try
            {
                SPGlobalAdmin spGlobalAdmin = new SPGlobalAdmin();

                SPVirtualServer iVS = spGlobalAdmin.OpenVirtualServer(new Uri(virtualServer));

                if (iVS == null)
                {
                    errExceptionMsg = "Error opening Virtual Server " + virtualServer;
                    return -1;
                }
                if (dbType != 1)
                {


                    // A server in the NeedExtend state is extended only when extendVirtualServer
                    // is exactly "1"; otherwise the method returns -1 before touching prefixes or
                    // databases. Servers in other states go straight on.
                    if (SPVirtualServerState.NeedExtend == iVS.State)
                    {
                        if (extendVirtualServer == "1")
                        {
                            // The extended server replaces iVS, so the prefixes and the database
                            // below are added to it.
                            iVS = spGlobalAdmin.ExtendVirtualServer(new Uri(virtualServer), false, strurl.ToString(), false, null, null);

                            if (iVS == null)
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

                    int numprefix = 0;


                    // This read happens after the server may already have been extended, so a
                    // missing numprefixes returns 1 with that extension already done.
                    numprefix = GetPrivateProfileInt(section, "numprefixes", -1, spIniFile);
                    if (numprefix == -1)
                    {
                        errExceptionMsg = "Error reading INI entry 'numprefixes' from file " + spIniFile;

                        return 1;
                    }

                    // Prefix entries are numbered 1 to numprefixes. A missing prefix_N_name is
                    // skipped silently, but a name without a prefix_N_type returns 1; with
                    // numprefixes=2 and only prefix_2_name set, just the second prefix is added.
                    for (int y = 1; y <= numprefix; y++)
                    {

                        rNumBytes = GetPrivateProfileString(section, string.Format("prefix_{0}_name", y), "NOT_AVAILABLE", strContent, 256, spIniFile);
                        if (strContent.ToString() != "NOT_AVAILABLE" && rNumBytes > 0)
                        {
                            int prefixType = GetPrivateProfileInt(section, string.Format("prefix_{0}_type", y), -1, spIniFile);
                            if (prefixType == -1)
                            {
                                errExceptionMsg = "Error reading INI entry for " + string.Format("'prefix_{0}_type'", y) + "from file " + spIniFile;

                                return 1;
                            }
                            // Prefixes that already exist are left alone, whatever their type, so
                            // rerunning with the same INI file adds no duplicates.
                            if (!iVS.Config.Prefixes.Contains(strContent.ToString()))
                            { 
                                iVS.Config.Prefixes.Add(strContent.ToString(), (SPPrefixType)prefixType);
                            }
                        }
                    }
                }

                // Both database kinds end here: the database server and name come from the
                // arguments, while the warning and maximum site counts come from the INI file.
                SPContentDatabase iDB = iVS.ContentDatabases.Add(dbServer, dbName, "", "", warningSiteCount, maximumSiteCount, 0);
                if (iDB == null)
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

        #endregion

        #endregion


        /// <summary>
        /// Reads one site URL per line from InFile and writes one pipe-delimited line to outFile
        /// for each site that opens; any line that fails is dropped without an error.
        /// </summary>
        public int CheckandFormatPaths(string InFile, string outFile, ref string errExceptionMsg)
        {
            try
            {
                StringBuilder FilePathAndName = new StringBuilder();
                string strpath = "";
                string[] lines = File.ReadAllLines(InFile);
                string webappurl = "";

                foreach (string line in lines)
                {
                    try
                    {
                        SPSite inSite = new SPSite(line);
                        string Url = inSite.ServerRelativeUrl;

                        if (Url.StartsWith("/"))
                            Url = Url.Remove(0, 1);

                        string siteUrl = inSite.Url;

                        // For a root site the path "/" becomes empty, so the site URL itself is
                        // the web application URL.
                        if (Url.Length > 0)
                        {
                            int index = siteUrl.LastIndexOf(Url);
                            // If the relative part is not found after the start, index is -1 or 0
                            // and webappurl keeps the previous line's value, or stays empty on the
                            // first line.
                            if (index > 0)
                                webappurl = siteUrl.Substring(0, index);
                        }
                        else
                        {
                            webappurl = siteUrl.TrimEnd('/') + "/";
                        }

                        // Builds Site Collection\<web app URL>|<input line>|<site ID>| | \Place
                        // Holder; the input line is written exactly as read, not the site's
                        // normalized URL.
                        strpath = "Site Collection";
                        strpath = strpath + "\\";
                        strpath = strpath + webappurl;
                        strpath = strpath + "|";
                        strpath = strpath + line;
                        strpath = strpath + "|";
                        strpath = strpath + inSite.ID;
                        strpath = strpath + "| | ";
                        strpath = strpath + "\\";
                        strpath = strpath + "Place Holder";
                        FilePathAndName.AppendLine(strpath);
                        inSite.Dispose();
                    }
                    catch
                    {
                    }
                }

                // The whole output is written once after the loop, replacing outFile; input with
                // no usable lines yields an empty file.
                File.WriteAllText(outFile, FilePathAndName.ToString());
            }
            catch (Exception e)
            {
                // Error text here is Message followed by StackTrace rather than the ToString used
                // by the other methods, so inner exception details are not included.
                errExceptionMsg = e.Message;
                errExceptionMsg = errExceptionMsg + e.StackTrace;
                return -1;
            }
            return 0;
        }
        #endregion
    }
}
