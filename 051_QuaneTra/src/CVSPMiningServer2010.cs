/*
 * Browses and restores SharePoint 2010 content from offline, unattached content databases by
 * handing the work to a document server (Ralletro) and a site-collection server. Scan and
 * GetNextForScan read browse credentials from a property, pass them to the scanner, turn the path
 * string into a CVSPObject and then walk the scanner's results. Restore runs in two steps on one
 * instance. PreBackup loads restore credentials, picks the site-collection or document route and
 * records that choice in isSiteCollection; on the document route it also stages the export
 * location in m_stagedlocation. PostRestore then reads that state back, rewrites the staged
 * RootObjectMap.xml to point at the destination, imports, and clears the shared maps. Most
 * backup-side overrides do nothing and return true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using ZenriVio;
using CVSPUtilsNamespace;
using DalriNia;
using CVSPManagedLibNameSpace;

using XmlManagedMsg;
using MileRelInterfaceNamespace;

using System.Data;
using System.Collections;

using Microsoft.SharePoint;
using System.IO;
using System.Xml;

namespace QuaneTra
{
    public class CVSPMiningServer2010 : MileRel
    {

        // Encapsulated DataObject Pointers
        public Ralletro m_docServer;
        /// <summary>
        /// Handles every path that CVSPPath classifies as a site collection, in both PreBackup and
        /// PostRestore.
        /// </summary>
        public RALNEREXSiteCollectionServer2010 m_sitecollectionServer;

        /// <summary>
        /// Set only after both inner servers initialize, so a failed Initialize is retried in full
        /// on the next call.
        /// </summary>
        private bool m_bInitialized = false;
        /// <summary>
        /// Built as a CVSPMiningScanner2010; Scan gives it the offline credentials before each
        /// scan.
        /// </summary>
        public CVSPScanner m_scanner = null;

        private  Object m_exportedSiteMapLock = new Object();
        /// <summary>
        /// Set by CopyImportWriterfromExport to the export folder and read by ChangeRootObjectMap
        /// and ImportSite in PostRestore, which resets it to "" when done.
        /// </summary>
        private  string m_stagedlocation = "";
        /// <summary>
        /// Written by PreBackup and read by PostRestore to choose the same route for the same
        /// object.
        /// </summary>
        public bool isSiteCollection = false;
        /// <summary>
        /// ExportMaptoImportMap points this at the document server's own dictionary, so both names
        /// refer to one object from then on.
        /// </summary>
        Dictionary<string, RALNEREXExportedSiteInfo> m_exportMap = new Dictionary<string, RALNEREXExportedSiteInfo>();
        /// <summary>
        /// Filled by both credential loaders, which overwrite a field only when the decoded value
        /// is present, so values from an earlier call remain otherwise.
        /// </summary>
        public CVSPOfflineBrowseCred m_OfflineMiningCred = new CVSPOfflineBrowseCred();

        // Variables for Change rootObject map
        private SPWeb m_destSPWeb = null;
        /// <summary>
        /// Destination web URL with no trailing slash, and the sub path below it, both set in
        /// PostRestore for GetSPDestObjUrl and ValidateImportForSkipOption.
        /// </summary>
        string m_destWebUrl = "";
        string m_destSubPath = "";
        CVSPPath m_spPath = new CVSPPath();

        // Constructors
        public CVSPMiningServer2010()
        {
            CVSPLogger.Trace("CVSPMiningServer2010", "Loaded SharePoint 2010 MiningServer");
            m_docServer = new Ralletro();
            m_scanner = new CVSPMiningScanner2010();
            m_sitecollectionServer = new RALNEREXSiteCollectionServer2010();
            // The site-collection server gets the unattached-database flag here, while the
            // document server's flag is only set once Initialize succeeds.
            m_sitecollectionServer.m_bUnattachedContentDBEnabled = true;
        }

        public override bool Initialize()
        {

            const string FCode = "Initialize";
            if (m_bInitialized)
                return true;
            // Short-circuit order: the site-collection server is not initialized if the document
            // server fails.
            if (m_docServer.Initialize() && m_sitecollectionServer.Initialize())
            {

                CVSPLogger.DebugLow(FCode, "CVSPMiningServer2010 Initialized Successfully");

                //For Offline Mining
                m_docServer.unattachedContentDatabaseEnabled = true;
                // Reached only when both inner Initialize calls return true.
                m_bInitialized = true;
                return true;
            }
            else
                return false;
        }

        public override bool Close()
        { return true; }
        public override bool Read(out int bufferType, out string bufferName, out int  bufferSize, out byte[] buffer)
        {
            // Reading buffers is not supported by this server.
            throw new System.NotSupportedException();
        }

        public override bool Write(int bufferType, string bufferName, int bufferSize, byte[] buffer)
        {
            // Accepts and discards any buffer.
            return true;
        }

        public override bool CleanUp()
        {
            // Empties the staged folder under the network share directory; it always reports
            // success.
            string staging_dir = GetNetworkShareDir();
            CVSPUtils.CleanStagedFolder(staging_dir,"");
            return true;
        }
        /// <summary>
        /// Backup-side hooks here and through PostBackup return success without doing anything, and
        /// this one yields an empty path.
        /// </summary>
        public override bool GetNextForBackup(out string spPath, out CVSPObjectInfo info)
        {
            spPath = "";
            info = new CVSPObjectInfo();
            return true;
        }
        public override bool Backup(string spPath)
        {
            return true;
        }
     
        public override bool Restore(string spPath)
        {
            return true;
        }
        public override bool PreRestore(string spPath)
        {
            return true;
        }
        public override bool OpenForBackup(string spPath)
        {
            return true;
        }
        public override bool OpenForRestore(string spPath)
        {
            return true;
        }
        public override bool CheckIfObjectExists(string spPath)
        {
            return true;
        }
        public override bool PostBackup(string spPath)
        {
            return true;
        }

        /// <summary>
        /// Decodes the "OfflingMiningBrowseXML" property, spelled as it is stored, into a browse
        /// request and copies its SQL instance, config database, user and password into
        /// m_OfflineMiningCred.
        /// </summary>
        public void GetOfflineMiningCredentialsforBrowse()
        {
            EVGuiMsg.RemoteBrowseInitReq sdata = new EVGuiMsg.RemoteBrowseInitReq();
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "{0}", GetProperty("OfflingMiningBrowseXML"));

           XMLDecoder.ReadXml(GetProperty("OfflingMiningBrowseXML"), sdata);

            if (!string.IsNullOrEmpty(sdata.spdocSQLInstanceName))
                m_OfflineMiningCred.sServerName = sdata.spdocSQLInstanceName;

            if (!string.IsNullOrEmpty(sdata.spdocConfigDBName))
                m_OfflineMiningCred.sDatabaseName = sdata.spdocConfigDBName;

            if (sdata.spdocUserAccount != null && !string.IsNullOrEmpty(sdata.spdocUserAccount.userName))
                m_OfflineMiningCred.sUserName = sdata.spdocUserAccount.userName;

            // The password comes as bytes; they are read as UTF-8 to recover the encrypted text,
            // which CVManagedPwd decrypts into retrievedpassword through the ref argument. A null
            // password leaves the previously stored one in place.
            if ( sdata.spdocUserAccount != null && sdata.spdocUserAccount.password != null)
            {
                string retrievedpassword = "";
                // Retrieve the string bytes from the byte array
                string encryptedStoredpassword= System.Text.Encoding.UTF8.GetString(sdata.spdocUserAccount.password);

                //Decrypt 
                CVManagedPwd manpwd = new CVManagedPwd();
                manpwd.DecryptText(encryptedStoredpassword, ref retrievedpassword);

                m_OfflineMiningCred.spassword = retrievedpassword; 
            }
        }

        /// <summary>
        /// Same copying rules as the browse loader, but the source is the "OfflineMiningOptionsXML"
        /// property decoded into restore options.
        /// </summary>
        public void GetOfflineMiningCredentialsforRestore()
        {

            TMMsgMsg.OfflineMiningRestoreOptions opts = new TMMsgMsg.OfflineMiningRestoreOptions();
            XMLDecoder.ReadXml(GetProperty("OfflineMiningOptionsXML"), opts);

            if (!string.IsNullOrEmpty(opts.configDatabase))
                m_OfflineMiningCred.sDatabaseName = opts.configDatabase;

            if (!string.IsNullOrEmpty(opts.sqlInstance))
                m_OfflineMiningCred.sServerName = opts.sqlInstance;

            if (opts.userAccountOfSQL != null && !string.IsNullOrEmpty(opts.userAccountOfSQL.userName))
                m_OfflineMiningCred.sUserName = opts.userAccountOfSQL.userName;

            if (opts.userAccountOfSQL != null  && opts.userAccountOfSQL.password != null)
            {
                string retrievedpassword = "";
                // Retrieve the string bytes from the byte array
                string encryptedStoredpassword = System.Text.Encoding.UTF8.GetString(opts.userAccountOfSQL.password);

                //Decrypt 
                CVManagedPwd manpwd = new CVManagedPwd();
                manpwd.DecryptText(encryptedStoredpassword, ref retrievedpassword);

                m_OfflineMiningCred.spassword = retrievedpassword; 
            }
        }

        public override bool Scan(string spPathStr, out object scanHandle)
        {
            try
            {
                CVSPPath spPath = new CVSPPath(spPathStr);
                // Credentials must be loaded and handed to the scanner before Scan runs, because
                // the scanner works against the offline database.
                GetOfflineMiningCredentialsforBrowse();
                m_scanner.Set_OfflineMining_Cred(m_OfflineMiningCred);
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Offline Browse Credentials {0} {1} {2}",
                        m_OfflineMiningCred.sDatabaseName,
                        m_OfflineMiningCred.sServerName,
                        m_OfflineMiningCred.sUserName);
                // Classifies the path as root, web application, site collection, list/folder or
                // web; see GetSPObjectfromPath.
                CVSPObject spObj = GetSPObjectfromPath(spPathStr);
                if (!(this.m_scanner.Scan(spObj, out scanHandle)))
                {
                    // Both the general and the scanner-specific error are copied so the caller
                    // sees why the scan failed.
                    SetLastError(m_scanner.GetLastError());
                    SetServerLastError (m_scanner.GetLastScannerError());
                    return false;
                }
                else
                    return true;
            }
            catch (Exception e)
            {
                // The out handle must be assigned on every path; a null handle makes
                // GetNextForScan report the end at once.
                scanHandle = null;
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", e.ToString());
                SetLastError(e.Message);
                Addarguments(e.Message);
                SetMessageId(452985043);
                return false;
            }
        }

        public override bool GetNextForScan(object scanHandle, out string spPathStr)
        {
            spPathStr = "";
            CVSPObject spObj = null;

            // A null handle, as left by a failed Scan, ends the enumeration without touching the
            // scanner.
            if (scanHandle == null)
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "End of Next");
                return false;
            }

            try
            {
                if (!(this.m_scanner.GetNext(scanHandle, out spObj)))
                {
                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "End of Scanner GetNext");
                    return false;
                }
                // Relative-scan mode returns the object's path relative to the scan root;
                // otherwise the full SP path is rebuilt from sContentPath.
                if (this.GetRelativeScan ())
                {
                    spPathStr = spObj.sRelativePath;
                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Relative Path [{0}]", spPathStr);
                }
                else
                {
                    spPathStr = spObj.sContentPath.GetSPPath();
                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "SP Path [{0}]", spPathStr);
                }
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", e.ToString());
                SetLastError(e.Message);
                Addarguments(e.Message);
                SetMessageId(452985043);
                return false;
            }
        }

        /// <summary>
        /// Despite its name, this prepares a restore: it loads restore credentials and stages
        /// content through one of the two inner servers.
        /// </summary>
        public override bool PreBackup(string spPathStr)
        {
            bool ret = false;
            string networkShareStaged = "";
            try
            {
                CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Path: [{0}]", spPathStr);
                GetOfflineMiningCredentialsforRestore();
                CVSPPath spPath = new CVSPPath(spPathStr);

                CVSPObject spObj = GetSPObjectfromPath(spPathStr);
                // The inner servers' PreBackup takes the object as XML, so it is serialized here.
                string spPathXml = spObj.SerialzeToXml();
                CVSPLogger.error(spPathXml);
                ArrayList list = GetPropertyList("RestoreSelectedItems");
 
                // Cleared before delegating so any error left afterwards comes from this call.
                ClearLastError();

                string szPath = spPathStr;
                if (spPath.IsSiteCollection())
                {

                    m_sitecollectionServer.Set_OfflineMining_Cred(m_OfflineMiningCred);
                    networkShareStaged = GetProperty("networkShareStaged", "");
                    m_sitecollectionServer.SetProperty("networkShareStaged", networkShareStaged);
                    ret = m_sitecollectionServer.PreBackup(spPathXml);
                    // Set to true whether or not the inner PreBackup succeeded, so the next
                    // PostRestore takes the site-collection branch either way.
                    isSiteCollection = true;
                    // Runs only on success and is given the original path string, not the XML.
                    if (ret)
                        ret = m_sitecollectionServer.CopyPropertiesforUnattachedContentDb(spPathStr);
                    else
                    {
                        SetLastError(m_sitecollectionServer.GetLastError());
                        SetServerLastError(m_sitecollectionServer.GetLastServerError());
                    }

                }
                else
                {
                    isSiteCollection = false;
                    m_docServer.m_contentDeployment.Set_OfflineMining_Cred(m_OfflineMiningCred);
                    // Passes the version setting through to the document server before it stages
                    // content.
                    m_docServer.SetProperty("AllVersions", GetProperty("AllVersions")); //Fix for Offline Restore discard.
                    networkShareStaged = GetProperty("networkShareStaged", "");
                    m_docServer.SetProperty("networkShareStaged", networkShareStaged);
                    // The inner PreBackup gets the network share path first;
                    // CopyImportWriterfromExport then reads the entry for this exact path string
                    // from m_docServer.m_exportedSiteMap.
                    ret = m_docServer.PreBackup(spPathXml);
                    if (ret)
                    {
                        ret = CopyImportWriterfromExport(szPath);
                    }
                    else
                    {
                        SetLastError(m_docServer.GetLastError());
                        SetServerLastError(m_docServer.GetLastServerError());
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId(452985043);
                return false;
            }
        }

        /// <summary>
        /// Uses isSiteCollection as left by the last PreBackup to pick the route for this object.
        /// </summary>
        public override bool PostRestore(string spPathXml)
        {
            // Reset on every call so a skip from the previous object does not carry over.
            m_skippedObject = false;
            const string FCode = "PostRestore";
            string contentPath = GetContentPath(spPathXml);
            try
            {
                bool ret = false;
                if (!isSiteCollection)
                {
                    // The content path is stored without a leading backslash, so one is added
                    // before CVSPPath parses it.
                    string szPath = @"\" + contentPath;
                    CVSPPath spPath = new CVSPPath(szPath); 
                    string url = CVSPPath.GetSPObjectUrl(spPath, true); ;
                    CVSPLogger.Debug(FCode, "Destination WebUrl : {0}", url);
                    // Trailing slashes are trimmed so later concatenation gives one separator,
                    // e.g. "W/sites/a/" becomes "W/sites/a".
                    m_destWebUrl = url.TrimEnd(new char[] { '/' });
                    m_destSubPath = spPath.GetSubPath();

                    // True only when the restore option equals the CopyWriteIfNewer name, ignoring
                    // case; ImportSite then overwrites. In every other case an object already
                    // found at the destination is skipped and counted as success.
                    bool bDeleteIfexists=  string.Compare(CVSPRestoreOptionType.CopyWriteIfNewer.ToString(), GetRestoreOption(), true) == 0; 
                    if (!bDeleteIfexists)
                    {
                        if (!ValidateImportForSkipOption())
                        {
                            CVSPLogger.Debug(FCode, "Skipping Object");
                            m_skippedObject = true;
                            ret = true;
                        }
                    }

                    if (!m_skippedObject)
                    {
                        // The staged root map must point at the destination before import,
                        // otherwise ImportSite would place objects at their source locations.
                        ret = ChangeRootObjectMap(spPath);
                        if (ret)
                        {
                            ret = m_docServer.m_contentDeployment.ImportSite(url, m_stagedlocation, true, bDeleteIfexists);
                            if (!ret)
                            {
                                SetLastError(m_docServer.m_contentDeployment.GetLastError());
                                SetServerLastError(m_docServer.m_contentDeployment.GetLastContentDeploymentError());
                            }
                            // Any failed object makes the result false, even when ImportSite
                            // itself returned true.
                            if (m_docServer.m_contentDeployment.GetFailedObjects().Count >0)
                                ret = false;
                            m_objectsrestored = m_docServer.m_contentDeployment.GetImportedObjects().Count;
                            // Total is failed plus imported, e.g. 8 imported and 2 failed gives 8
                            // restored of 10.
                            m_totalobjectstoberestored = m_docServer.m_contentDeployment.GetFailedObjects().Count + m_docServer.m_contentDeployment.GetImportedObjects().Count;
                        }
                    }

                    // Reset after each object, including skipped ones, so the next object needs a
                    // fresh PreBackup; an exception skips this reset.
                    m_stagedlocation = "";
                    m_docServer.m_importSiteMap.Clear();
                }
                else
                {
                    // Restore options are forwarded because the site-collection server reads them
                    // from its own property store.
                    ArrayList list = GetPropertyList("RestoreOptionsXML");
                    m_sitecollectionServer.SetPropertyList("RestoreOptionsXML", ref list);
                    m_sitecollectionServer.SetProperty("RestoreOption", GetProperty("RestoreOption"));
                    ret = m_sitecollectionServer.PostRestore(spPathXml);
                    if (!ret)
                    {
                        SetLastError(m_sitecollectionServer.GetLastError());
                        SetServerLastError(m_sitecollectionServer.GetLastServerError());
                    }

                    // Cleared so site maps from this restore do not leak into the next object.
                    m_sitecollectionServer.m_restoreSiteMap.Clear();
                    m_sitecollectionServer.m_restoreSitePropMap.Clear();
                }

                return ret;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", e.ToString());
                SetLastError(e.Message);
                Addarguments(e.Message);
                Addarguments(" "); // This space is required, second argument is treated as localseid for SPEventlog
                SetMessageId(452985045);
                return false;
            }
        }

        /// <summary>
        /// Returns true when the exported object is not found at the destination, which means the
        /// import should go ahead. If the web cannot be opened, the object counts as not found.
        /// </summary>
        protected bool ValidateImportForSkipOption()
        { 
            ExportObjectInfo eobjInfo = m_docServer.m_contentDeployment.m_ExportObjectInfo;
            string szServerUrl = GetSPDestObjUrl(eobjInfo.Url);
            bool bFoundOnServer = false;
            if (OpenSPWeb(m_destWebUrl))
                bFoundOnServer = ValidateObjectOnServer(szServerUrl, eobjInfo.objType,false);
            return !bFoundOnServer;
        }

         /// <summary>
         /// Types are checked in order list, folder, file, and Invalid tries all three. Any
         /// exception is logged and read as not found.
         /// </summary>
         protected bool ValidateObjectOnServer(string url, CVSPObjectType objType, bool bDeleteIfexists)
        {
            try
            {
                CVSPLogger.Debug("ValidateObjectOnServer", "Validating {0}", url);
                string lookupName = "";

                // lookupName stays "" when there is no '/' or it is at index 0; EndsWith("") is
                // then always true, so only the list's existence is checked.
                int iter = url.LastIndexOf(@"/");
                if (iter > 0)
                    lookupName = url.Substring(iter + 1);

                if (objType == CVSPObjectType.ListorFolder || objType == CVSPObjectType.Invalid || objType == CVSPObjectType.List)
                {
                    SPList list = m_destSPWeb.GetList(url);
                    // The list counts only if its root folder URL ends with the last segment of
                    // the requested URL.
                    if (list != null && list.RootFolder != null && list.RootFolder.Url.EndsWith(lookupName))
                    {
                        CVSPLogger.DebugLow("ValidateObjectOnServer", "Found List {0} {1}", list.RootFolder.Url, url);
                        return true;
                    }
                }

                if (objType == CVSPObjectType.Folder || objType == CVSPObjectType.Invalid)
                {
                    SPFolder lookupFolder = m_destSPWeb.GetFolder(url);
                    if (lookupFolder != null && lookupFolder.Exists)
                    {
                        CVSPLogger.DebugLow("ValidateObjectOnServer", "Found Folder {0}", lookupFolder.ServerRelativeUrl);
                        return true;
                    }
                }

                if (objType == CVSPObjectType.File || objType == CVSPObjectType.Invalid)
                {
                    SPFile lookupFile = m_destSPWeb.GetFile(url);
                    CVSPLogger.DebugLow("ValidateObjectOnServer", "Found File {0}", lookupFile.ServerRelativeUrl);
                    // A file with no list item falls through to false. Deletion happens only when
                    // bDeleteIfexists is set, and the skip check always passes false.
                    if (lookupFile.Item != null)
                    {
                        if (bDeleteIfexists)
                        {
                            CVSPLogger.DebugLow("deleting Item {0} before Import", lookupFile.Url);
                            lookupFile.Item.Delete();
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                CVSPLogger.DebugLow("ValidateObjectOnServer", "Exception - {0}", e.Message);
            }

            return false;
        }

         /// <summary>
         /// With no sub path the source URL is appended to the web URL: "W" and "/Lists/Docs" give
         /// "W/Lists/Docs". With a sub path only the last source segment is kept: sub path
         /// "Docs/F1/" and "/x/Report.docx" give "W/Docs/F1/Report.docx".
         /// </summary>
         protected string GetSPDestObjUrl(string srcUrl)
         {
             string response = "";
             if (string.IsNullOrEmpty(m_destSubPath))
                 response = m_destWebUrl.TrimEnd (new char[]{'/'})+srcUrl;
             else
             {
                 string childName = "";
                 int iter = srcUrl.LastIndexOf(@"/");
                 if (iter > 0)
                     childName = srcUrl.Substring(iter + 1);
                 response = m_destWebUrl + "/" + m_destSubPath.Trim (new char [] {'/'})+ "/" + childName;
             }
             return response;
         }

         /// <summary>
         /// The opened web is kept in m_destSPWeb, which ValidateObjectOnServer queries afterwards.
         /// </summary>
         protected bool OpenSPWeb(string url)
         {
             SPSite destSPsite = new SPSite(url); 
             m_destSPWeb = destSPsite.OpenWeb ();

             if (m_destSPWeb == null)
                 return false;
             return true;
         }

         /// <summary>
         /// A path missing from the export map throws KeyNotFoundException, which is caught and
         /// returned as false. On success the staged location is recorded for PostRestore, an
         /// import writer reading from the export folder is registered, and the selected items are
         /// forwarded.
         /// </summary>
         public bool CopyImportWriterfromExport(string spSrcPath)
         {
             try
             {
                 ArrayList list = GetPropertyList("RestoreSelectedItems");
                 string ExportLocation = "";
                 RALNEREXExportedSiteInfo exportSite = m_docServer.m_exportedSiteMap[spSrcPath];
                 CVSPPath spExpPath = CVSPUtils.SPFormatPath(spSrcPath);
                 ExportLocation = exportSite.exportLocation;
                 m_stagedlocation = ExportLocation;
                 CVSPImportWriter iwriter = new CVSPImportWriter(ExportLocation);
                 iwriter.SetImportLocation(ExportLocation);
                 m_docServer.AddImportWriterToMap(spExpPath, iwriter);

                 // The restore object is added only once per path, so a repeated PreBackup for the
                 // same path does not throw a duplicate-key error.
                 if (!m_docServer.m_restoreObjects.ContainsKey(spSrcPath))
                     m_docServer.m_restoreObjects.Add(spSrcPath, exportSite.serverRelativeUrl);

                 m_docServer.SetPropertyList("RestoreSelectedItems", ref list);
                 return true;
             }
             catch (Exception e)
             {
                 CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", e.ToString());
                 SetLastError(e.Message);
                 Addarguments(e.Message);
                 Addarguments(" ");  // This space is required, second argument is treated as localseid for SPEventlog
                 SetMessageId (452985046);
                 return false;
             }
         }

         /// <summary>
         /// Retargets the staged root objects under dest. For example, root "/sites/a" and sub path
         /// "Docs" give "/sites/a/Docs". A List node with Url "/sites/old/Lists/Tasks" becomes
         /// "/sites/a/Docs/Tasks", and a Web node becomes "/sites/a/Docs" itself.
         /// </summary>
         public bool ChangeRootObjectMap(CVSPPath dest)
         {
             string destRootUrl  =CVSPPath.GetServerRelURL(dest, true);
             string destFullUrl = destRootUrl;
             if (!string.IsNullOrEmpty(dest.GetSubPath()))
                 destFullUrl = destRootUrl.TrimEnd(new char[] { '/' }) + "/" + dest.GetSubPath();

             CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Changing Object's Parent to {0}", destFullUrl);
             try
             {
                 XmlDocument xmlDoc = loadXmlfile(m_stagedlocation);
                 // loadXmlfile has already recorded the error when it returns null.
                 if (xmlDoc == null)
                     return false;

                 // If no RootObjects element is found, the null result makes the loop throw and
                 // the catch below returns false.
                 XmlNode rootObjNode = FindRootObjects(xmlDoc);
                 foreach (XmlNode objNode in rootObjNode.ChildNodes)
                 {
                     string destItemFullUrl = destFullUrl;
                     if (objNode.Attributes["Type"].Value != "Web")
                     {
                         string srcItemFullUrl = objNode.Attributes["Url"].Value;
                         int iter = srcItemFullUrl.LastIndexOf(@"/");
                         // With no '/', LastIndexOf gives -1 and Substring(0) keeps the whole URL.
                         srcItemFullUrl = srcItemFullUrl.Substring(iter + 1);

                         destItemFullUrl = destFullUrl.TrimEnd(new char[] { '/' }) + "/" + srcItemFullUrl;
                     }
                     // Every root object gets the destination root as its WebUrl, including nested
                     // targets.
                     objNode.Attributes["WebUrl"].Value = destRootUrl;
                     objNode.Attributes["Url"].Value = destItemFullUrl;
                 }

               return WritetoXml(xmlDoc, m_stagedlocation);
               
             }
             catch (Exception e)
             {
                 CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", e.ToString());
                 SetLastError(e.Message);
                 Addarguments(e.Message);
                 Addarguments(" ");  // This space is required, second argument is treated as localseid for SPEventlog
                 SetMessageId(452985046);
                 return false;
             }
         }

         public bool WritetoXml(XmlDocument xmlDoc, string stagingLocation)
         {
             try
             {
                 // write all the blocks to the staging location.
                 // we always overwrite 
                 string path = stagingLocation + "/RootObjectMap.xml";
                 // The second argument false makes StreamWriter truncate any existing
                 // RootObjectMap.xml.
                 StreamWriter sw = new StreamWriter(path, false);
                 string xml = xmlDoc.OuterXml;
                 sw.Write(xmlDoc.OuterXml);
                 sw.Close();
                 return true;
             }
             catch (Exception e)
             {
                 CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - [{0}]", e.ToString());
                 SetLastError(e.Message);
                 Addarguments(e.Message);
                 Addarguments(" ");  // This space is required, second argument is treated as localseid for SPEventlog
                 SetMessageId(452985046);
                 return false;
             }
         }

         /// <summary>
         /// Returns null on any load or parse failure after recording the error.
         /// </summary>
         public XmlDocument loadXmlfile(string stagingLocation)
         {
             try
             {
                 string path = stagingLocation + "/RootObjectMap.xml";
                 XmlDocument txmlDoc = new XmlDocument();
                 // With a null resolver, external DTDs and entities are not fetched while loading.
                 txmlDoc.XmlResolver = null;
                 CVSPLogger.debug("Reading {0} ", path);
                 txmlDoc.Load(path);
                 return txmlDoc;
             }
             catch (Exception e)
             {
                 CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "exception - {0}", e.ToString());
                 SetLastError(e.Message);
                 Addarguments(e.Message);
                 Addarguments(" ");  // This space is required, second argument is treated as localseid for SPEventlog
                 SetMessageId(452985046);
                 return null;
             }
         }

         /// <summary>
         /// Only the document's top-level nodes are searched, so RootObjects must be the document
         /// element.
         /// </summary>
         public XmlNode FindRootObjects(XmlDocument xmlDoc)
         {
             foreach (XmlNode node in xmlDoc.ChildNodes)
             {
                 if (node.Name == "RootObjects")
                 {
                     return node;
                 }
             }

             CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Could not find SPObjects node in {0}");
             SetMessageId(452985043);
             return null;
         }

        /// <summary>
        /// Registers an import writer for every exported site. If one entry throws, the writers
        /// added before it stay registered and false is returned.
        /// </summary>
        public bool ExportMaptoImportMap()
        {
            string ExportLocation = "";
            m_exportMap = m_docServer.m_exportedSiteMap;
            try
            {
                foreach (string expUrl in m_exportMap.Keys)
                {
                    RALNEREXExportedSiteInfo exportSite = m_exportMap[expUrl];
                    CVSPPath spExpPath = CVSPUtils.SPFormatPath(expUrl);
                    ExportLocation = exportSite.exportLocation;
                    CVSPImportWriter iwriter = new CVSPImportWriter(ExportLocation);
                    iwriter.SetImportLocation(ExportLocation);
                    m_docServer.AddImportWriterToMap(spExpPath, iwriter);
                }
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception  {0}", e.ToString());
                return false;
            }
        }
        /// <summary>
        /// Checks run in order: root, web application, site collection, then any other path, which
        /// becomes a list/folder when it has a sub path and a web otherwise.
        /// </summary>
        private CVSPObject GetSPObjectfromPath(string spPathStr)
        {
            CVSPObject spObj = new CVSPObject();
            CVSPPath spPath = new CVSPPath(spPathStr);
            spObj.sContentPath = spPath;

            string tmp;
            if (spPath.IsRoot())
            {
                spObj.ObjType = CVSPObjectType.Root;
                // The root uses "\MB" for both paths, the same marker GetContentPath returns
                // unchanged.
                spObj.sFullPath = @"\MB";
                spObj.sRelativePath = @"\MB";
            }
            else if (spPath.IsWebApp())
            {
                spObj.ObjType = CVSPObjectType.WebApp;
                spObj.sWebAppUrl = spPath.GetWebApp();
                spObj.sRelativePath = spObj.sWebAppUrl = spPath.GetWebApp();
                spObj.sFullPath = tmp = spPath.GetWebApp();
            }
            else if (spPath.IsSiteCollection())
            {
                spObj.ObjType = CVSPObjectType.SiteCollection;
                spObj.sSiteCollectionUrl = tmp = CVSPPath.GetSPObjectUrl(spPath, false);
                spObj.sFullPath = tmp;
                spObj.sRelativePath = spObj.sContentPath.GetSiteCollection();
            }
            else
            {
                if (spPath.HasSubPath())
                {
                    spObj.ObjType = CVSPObjectType.ListorFolder;
                    spObj.sRelativePath = spPath.GetSubPath();
                }
                else
                {
                    spObj.ObjType = CVSPObjectType.SiteWeb;
                    spObj.sRelativePath = spPath.GetWeb();
                }

                spObj.sSiteCollectionUrl = CVSPPath.GetSPObjectUrl(spPath, false);
                spObj.sWebUrl = spObj.sSiteCollectionUrl + spPath.GetWeb();
                // TrimEnd with an empty array trims whitespace; backslashes in the sub path become
                // '/' so the result reads as a URL.
                spObj.sFullPath = spObj.sWebUrl.TrimEnd(new char[] { }) + "/" + spPath.GetSubPath().Replace(@"\", "/");
            }
            // For a web with no sub path the join above ends in '/', which this removes.
            spObj.sFullPath = spObj.sFullPath.TrimEnd(new char[] { '/' }); // Remove ending / this ensure proper path

            return spObj;
        }
        /// <summary>
        /// Returns "\MB" as it is; otherwise decodes the SharePoint item XML and returns its
        /// contentPath, or "" if decoding throws.
        /// </summary>
        public override string GetContentPath(string spPathXml)
        {
            const string DMETHOD = "GetContentPath";

            string ContentPath = "";

            try
            {
                if (spPathXml == @"\MB")
                    return @"\MB";
                EVGuiMsg.SharePointItem itemInfo = new EVGuiMsg.SharePointItem();
                itemInfo = (EVGuiMsg.SharePointItem)XMLDecoder.ReadXml(spPathXml, itemInfo);
                ContentPath = itemInfo.contentPath;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(DMETHOD, "Exception Getting ContentPath - {0}", e.Message);
            }
            return ContentPath;
        }
    }
}
