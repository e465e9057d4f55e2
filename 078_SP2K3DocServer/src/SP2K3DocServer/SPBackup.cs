/*
 * Holds the shared state and helper routines of a SharePoint backup object: the site, web, list,
 * file and version being scanned, flags that steer a scan, and a list of temporary files. Its
 * setup path adds a web part and three appSettings keys to each web application's web.config.
 * UpdateAllWebConfigFiles collects web application URLs and skips those already recorded in
 * VirtualServerList.txt. It calls UpdateWebConfig for each new one, rewrites that list, then calls
 * InstallRecallMenu; UpdateWebConfig finds web.config by matching the server's port against IIS
 * bindings through GetWebConfigLocation and GetWebRootDirectory. GetFolderPathCombo joins a list
 * title and root folder name with a one-byte separator, and GetFolderNameOrTitleFromPath splits
 * them again, while GetAlerts appends alert data as flat XML elements to a caller's string.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Data.OleDb;
using System.Web;
using SPDocInterface;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Net;
using System.Web.Configuration;
using System.Xml;
using System.Text;
using System.IO;
using System.DirectoryServices;
using System.Collections;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Deployment;
using System.Reflection;
using System.Reflection.Emit;


using ManagedLogging;
using SP2K3DocServer;
using ManagedUtils;
using Microsoft.SharePoint.Taxonomy;
using System.Collections.Generic;

namespace SP2K3DocServer
{
	#region Microsoft SharePoint 2003 Extensions for Documentation Backup
    [GuidAttribute("BB224FCC-A14B-4543-8208-C0F06CB7C0C7")]
	public partial class SPBackup : ISPBackup, IDisposable
    {
        private string BACKUPQUERYFILE = "c:\\BackupQuery.sql";
        private string BACKUPQUERYRESULTSFILE = "c:\\BackupQueryOutput.txt";
        #region MEMBER VARIABLES

        /// <summary>
        /// Rule object set through Rules or SetRules; the constructor starts it at null.
        /// </summary>
        protected IRule m_pRules;
        protected int m_iVersion = -1;
        /// <summary>
        /// Created with each instance and disposed in Dispose(true); GetWebConfigLocation and
        /// GetSharePointVersion create their own SPGlobalAdmin instead of using this one.
        /// </summary>
        protected SPGlobalAdmin m_globalAdmin = new SPGlobalAdmin();
        /// <summary>
        /// Cleared by the constructor and by ResetScan.
        /// </summary>
        protected bool m_bScanAgain;
        protected bool m_bBackupAllVersions = true;
        private bool m_useSPDirectDip = false;
        /// <summary>
        /// Read once in the constructor from ManagedUtils.Utils.IsEBSMode and kept for the life of
        /// the instance.
        /// </summary>
        protected bool m_bEBSMode;
        protected int m_currentListType;
        protected string m_currentOtherListTypeName;

        protected string m_sAgentDirectory;
        protected string m_folderPath;
        protected string m_previousSite;
        protected string m_previousWeb;
        protected string m_asciiSepFileNameVersionString;
        protected string m_idAreaListing;
        protected int m_iAppTypeId;
        protected long m_nJobId;
        protected string		m_sBaseDirectory;
        protected string m_sInstance;

        protected string m_sAppName;
        protected int m_iDebugLevel;
        protected SPView		m_spView = null;
        protected SPFile		m_spFile = null;
        protected SPFileVersion	m_spVersion = null;
        protected SPListItemVersion m_spListItemVersion;
        private SPExportSettings m_exportSettings;
        protected SPUser		m_spDocUser = null;
        protected SPWeb			m_spWeb = null;
        protected SPSite		m_spSite = null;
        protected SPList		m_otherList = null;
        protected SPListItemCollection m_otherListItemsCollection= null;
        protected SPListItem	m_otherListItem = null;
        /// <summary>
        /// One-byte separator that GetFolderPathCombo places between a list title and its root
        /// folder name, and that GetFolderNameOrTitleFromPath searches for when splitting; both
        /// turn it into a string through ASCII decoding.
        /// </summary>
        protected Byte[]	m_sepNameTitleBytes = new byte[] {0x0E};
        protected string m_sDocumentLibName = "";

        /// <summary>
        /// Reset to zero by ResetScan together with m_bScanAgain.
        /// </summary>
        protected int			mFileSequence = 0;
        protected bool			m_bIsOtherList=false;
        protected bool			m_bIsView=false;
        protected bool			m_bIsWeb=false;
        protected bool			m_bIsDocFromVersionHistory=false;
        protected bool			m_bIsWebMetaDataFilesFolder=false;
        protected bool			m_bIAreaListingFilesFolder=false;
        /// <summary>
        /// When false, GetAlerts skips the alert scan and only appends a total of zero.
        /// </summary>
        protected bool			m_bBackupAlerts=false;

        protected System.Collections.IEnumerator	m_otherListEnumerator=null;
        protected string		m_previousOtherList="";
        protected string		m_previousOtherListFolder="";
        protected bool			m_bAllowRssFeeds = false;
        protected string m_sUserName = "";
		protected string m_sPassword = "";

        protected bool			m_bIsV2DocumentLibrary = false;
        protected int			m_nNoOfFilesInV2DocumentLibrary = 0;
        protected bool m_bIsDM = false;
        protected string		m_strRuleMatrix;

        protected SP2K3DocServer.DataMigration.DMHandler m_DMHandler = null;
        protected DBInterface m_pDBInterface;
        /// <summary>
        /// Set only after Dispose(true) has run, so later Dispose calls do nothing; a call with
        /// false leaves it unset and releases nothing.
        /// </summary>
        private bool is_disposed = false; 
        /// <summary>
        /// Paths of temporary files; DeleteTemporaryFiles deletes each entry by its ToString value.
        /// The constructor creates it with room for 20 entries.
        /// </summary>
        protected System.Collections.ArrayList m_arrTempFiles;
        protected bool m_bIsUseOMAPIForBackup = false;
        protected bool m_bIsUseExportInterfaceForASPXFileBackup;
        protected bool m_bIsIncludeExportDependency;
        protected bool m_bIsIncludeExportDependencySpecified;
        protected int m_iGetItemCollRetryCount;
        protected System.IO.Stream m_FileInStream;
        private ArrayList m_alistLargeAttachmentFileUrls = new ArrayList();
        private ArrayList m_alistLargeAttachmentSize = new ArrayList();
        protected long m_nLargeFileSizeThresholdVal;
        private bool m_bHasLargeAttachments;
        
        #endregion
        #region PROPERTIES

        public bool UseSPDirectDip
        {
            get{ return this.m_useSPDirectDip; }
            set{ this.m_useSPDirectDip = value; }
        }
        public IRule Rules
        {
            get{ return m_pRules; }
            set{ m_pRules = value; }
        }
        public virtual bool checkIsV2DocumentLibrary()
        {
            return m_bIsV2DocumentLibrary;
        }
        public virtual void setIsV2DocumentLibrary(bool bIsV2DocumentLibrary)
        {
            m_bIsV2DocumentLibrary = bIsV2DocumentLibrary;
        }
        public virtual int getNoOfFilesInV2DocumentLibrary()
        {
            return m_nNoOfFilesInV2DocumentLibrary;
        }
        public virtual void setNoOfFilesInV2DocumentLibrary(int nNoOfFilesInV2DocumentLibrary)
        {
            m_nNoOfFilesInV2DocumentLibrary = nNoOfFilesInV2DocumentLibrary;
        }
        public virtual string GetDocumentLibName()
        {
            return m_sDocumentLibName;
        }

        #endregion
        #region CONSTRUCTORS AND DESTRUCTORS

        /// <summary>
        /// Only the rules, the two scan flags and the temporary file list are set here; the global
        /// admin object comes from its field initializer, and EBS mode is sampled once, so later
        /// changes to it are not seen by this instance.
        /// </summary>
        public SPBackup()
        {
            m_pRules = null;
            m_bIAreaListingFilesFolder=false;
            m_bScanAgain = false;
            m_arrTempFiles = new System.Collections.ArrayList(20);
            m_bEBSMode = ManagedUtils.Utils.IsEBSMode();
        }
        ~SPBackup() 
        {
        }
        /// <summary>
        /// Returns the database interface field, which may be null; CloseDatabase and Dispose both
        /// dispose it but leave the field set, so this still returns the same object afterwards.
        /// </summary>
        public DBInterface DBAccess
        {
            get
            {
                return m_pDBInterface;
            }
        }

        /// <summary>
        /// Closes the web before the site, then disposes the global admin and the database
        /// interface. An exception from any of these is swallowed and the steps after it are
        /// skipped, yet is_disposed is still set, so the object counts as disposed either way.
        /// </summary>
        protected virtual void Dispose(bool disposing) 
        {
          if (!is_disposed) 
          {
            if (disposing)
            {
              try   
              {
                if (m_spWeb != null)
                  m_spWeb.Close();
                if (m_spSite != null)
                  m_spSite.Close();
                if (m_globalAdmin != null)
                  m_globalAdmin.Dispose();
                if (m_pDBInterface != null)
                  m_pDBInterface.Dispose();

              }
              catch (System.Exception)  
              { 
              }
              is_disposed = true;
            }
          }
        }

        /// <summary>
        /// Suppressing finalization after the release means the finalizer will not run for this
        /// object.
        /// </summary>
        public void Dispose() 
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Deletes each path in m_arrTempFiles but does not clear the list, so a second call
        /// repeats the deletes. File.Delete does nothing for a missing file but throws on a bad
        /// path or a locked file, which ends the loop at that entry.
        /// </summary>
        public void DeleteTemporaryFiles()
        {
            foreach (object s in m_arrTempFiles)
            {
                File.Delete(s.ToString());
            }
        }

        #endregion

        #region INTERFACE METHODS

        public void SetRules(IRule rule)
        {
            m_pRules = rule;
        }

        /// <summary>
        /// Returns the scan state to its start: clears the rescan flag and restarts file sequence
        /// numbering from zero.
        /// </summary>
        public void ResetScan()
        {
            m_bScanAgain = false;
            mFileSequence = 0;
        }

        /// <summary>
        /// Can be called before Dispose; Dispose will then call Dispose on the same database
        /// interface again, because the field stays set.
        /// </summary>
        public void CloseDatabase()
        {
            if (m_pDBInterface != null)
            {
                m_pDBInterface.Dispose();
            }
        }

        #endregion
        #region OTHER METHODS
        /// <summary>
        /// Resolves a UI folder path against a web and returns the library through docLib. For
        /// "T&lt;sep&gt;Shared Documents\Sub" the list part "T&lt;sep&gt;Shared Documents" becomes
        /// title "T" through type 101, and that list is cast to a document library. The result is
        /// the root folder URL's first segment, if it has a slash, then the type 100 part "Shared
        /// Documents\Sub", giving "Shared Documents/Sub". Returns 0, or -1 with the exception text
        /// when the lookup or cast fails.
        /// </summary>
        private int GetFolderPathRelativeToWeb(ref string errExceptionMsg,
			SPWeb web, 
			string sFolderPathFromUI,
			ref string sFolderPath,
			ref SPDocumentLibrary docLib)
		{
			try 
			{
				string sListFolderPathFromWebViaUI = sFolderPathFromUI;
				// Only a backslash is looked for; with none, or with one at index 0, the whole UI
				// path is used as the list part.
				int indx = sFolderPathFromUI.IndexOf('\\');
				if (indx > 0)
				{
					sListFolderPathFromWebViaUI = sFolderPathFromUI.Substring(0, indx);
				}
				//Get List Folder Path from Web
				web.Lists.IncludeRootFolder = true;
				SPList list = web.Lists[GetFolderNameOrTitleFromPath(sListFolderPathFromWebViaUI, 101)];
				docLib = (SPDocumentLibrary)list;
				string sListFolderPathFromWebViaServer = list.RootFolder.Url;

				// The part of the root folder URL before its first slash becomes a prefix; a URL
				// with no slash adds no prefix.
				indx = sListFolderPathFromWebViaServer.IndexOf('/');
				if(indx > 0)
				{
					sFolderPath = sListFolderPathFromWebViaServer.Substring(0, indx) + "/" + 
                        GetFolderNameOrTitleFromPath(sFolderPathFromUI, 100);
				}
				else 
				{
                    sFolderPath = GetFolderNameOrTitleFromPath(sFolderPathFromUI, 100);
				}
				// Forward slashes are needed in the returned path, so the backslashes kept from
				// the UI path are converted last.
				sFolderPath = sFolderPath.Replace('\\', '/');
			}
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns the text after the last dot, without the dot: "a.b.docx" gives "docx", "name."
        /// gives an empty string, and a name with no dot also gives an empty string. A null name
        /// throws inside the try and likewise yields an empty string.
        /// </summary>
        private string GetFileExtension(string sFileName)
        {
            try
            {
                int lastindex = sFileName.LastIndexOf(".");
                if( lastindex > -1)
                {
                    lastindex++;
                    return sFileName.Substring(lastindex);
                } 
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        private string GetVirtualServerIP(ref string errExceptionMsg,
										  SPVirtualServer VirtualServer)
		{
			try
			{
				int iPort = VirtualServer.Port;
				string sHostName = VirtualServer.HostName;
				IPHostEntry hostEntry = System.Net.Dns.GetHostByName (sHostName);
				IPAddress [] addressList = hostEntry.AddressList;
				return String.Format ("https://{0}:{1}", addressList[0].ToString (),iPort);
			}
            catch (System.Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Walks the IIS metabase through ADSI. For each IIsWebServer child of W3SVC, only the
        /// first ServerBindings entry is checked. If it ends with the given ":port:" text, the Path
        /// of the site's "root" child is returned. Bindings read IP:port:host, so ":80:" matches a
        /// binding with an empty host part but not ":80:intranet". Returns an empty string when
        /// nothing matches; ADSI errors are not caught here and pass to the caller.
        /// </summary>
        protected string GetWebRootDirectory (string sBindingFormatPort) 
		{
			string sADsPath = "IIS://Localhost/W3SVC";
			DirectoryEntry rootEntry = new DirectoryEntry (sADsPath);
			System.DirectoryServices.PropertyCollection p = rootEntry.Properties;
			DirectoryEntries children = rootEntry.Children;
			foreach (DirectoryEntry child in children)
			{
				if (child.SchemaClassName.ToLower () == "iiswebserver")
				{
					string sServerBinding = child.Properties["ServerBindings"][0].ToString ();
					if (sServerBinding.EndsWith (sBindingFormatPort))
					{
						DirectoryEntries grandchildren = child.Children;
						foreach (DirectoryEntry grandchild in grandchildren)
						{
							if (grandchild.Name.ToLower () == "root")
							{
								return grandchild.Properties["Path"].Value.ToString ();
							}
						}
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Opens the virtual server for the URL only to read its port, formats it as ":port:" (port
		/// 8080 gives ":8080:") to match the middle field of an IIS binding, and looks up that
		/// site's root directory. Returns 0 with the directory in sWebConfigLocation, or -1 with a
		/// message when no IIS site matches or any call throws.
		/// </summary>
		protected virtual int GetWebConfigLocation (ref string errExceptionMsg,
													ref string sWebConfigLocation,
													string sVirtualServerUrl)
		{
			try 
			{
				SPGlobalAdmin globalAdmin = new SPGlobalAdmin();
                SPVirtualServer vs = globalAdmin.OpenVirtualServer(new Uri(sVirtualServerUrl));
                globalAdmin.Close();

				string sBindingFormatPort = string.Format(":{0}:", vs.Port.ToString());
				
				sWebConfigLocation = GetWebRootDirectory (sBindingFormatPort);
				if (sWebConfigLocation == "")
				{
					errExceptionMsg = string.Format("Cannot find Web '{0}'in IIS .", sVirtualServerUrl);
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
        /// Full assembly name written to, and searched for in, the SafeControl's Assembly
        /// attribute. The XPath in UpdateWebConfig needs an exact match with this text; being
        /// virtual, a derived class can register a different assembly.
        /// </summary>
        public virtual string WebConfigSafeControlDescription
        {
            get
            {
                return "DMWebPart, Version=8.0.0.0, Culture=neutral, PublicKeyToken=2930a9d6ade9c6ce";
            }

     
        }

        /// <summary>
        /// Passing null for the item list makes the main overload fetch the whole list of web
        /// application URLs through GetBrowseArray.
        /// </summary>
        public int UpdateAllWebConfigFiles(ref string errExceptionMsg, 
                                           string sClientName, 
                                           string sBinDir, 
                                           string sInstance,
                                           ref bool bWebConfigModified,
                                           ref bool bRecallMenuAdded)
        {
            return UpdateAllWebConfigFiles(ref errExceptionMsg,
                                           sClientName,
                                           sBinDir,
                                           sInstance,
                                           ref bWebConfigModified,
                                           ref bRecallMenuAdded,
                                           null);


        }

        /// <summary>
        /// Adds settings to the web.config of each web application not yet recorded in
        /// VirtualServerList.txt in the bin directory. Each line of that file is one trimmed URL,
        /// and listed items are skipped, so reruns leave them alone. A negative result from
        /// UpdateWebConfig returns at once without saving the file, so earlier URLs are redone next
        /// run. That is harmless, since UpdateWebConfig only adds missing entries. A result of 1,
        /// for a URL with no IIS site or web.config, still records the URL.
        /// </summary>
        public int UpdateAllWebConfigFiles(ref string errExceptionMsg,
                                           string sClientName,
                                           string sBinDir,
                                           string sInstance,
                                           ref bool bWebConfigModified,
                                           ref bool bRecallMenuAdded,
                                           ArrayList arrNewItems)
        {
            ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                    ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                    MethodInfo.GetCurrentMethod().Name), "Executing Method");

            int hr = -1;
            ArrayList arrVirtualServerList = new ArrayList();
            bRecallMenuAdded = false;
            bWebConfigModified = false;

            if (arrNewItems == null)
            {
                // GetBrowseArray fills the list; if it returns a negative code that code is
                // returned and nothing is changed.
                arrNewItems = new ArrayList();

                // using default arrayStatus and all items will be marked as New as all items need to be updated
                hr = GetBrowseArray(ref errExceptionMsg, ref arrNewItems, null, null, null, null, false  /*get full WSS list integrated in SPwebs list*/);
                if (hr < 0)
                {
                    return hr;
                }
            }
            string strWebApp;
            string sVirtualServerFilePath = string.Format ("{0}\\{1}", sBinDir, "VirtualServerList.txt");
            if (File.Exists (sVirtualServerFilePath))
            {
                using (StreamReader reader = File.OpenText (sVirtualServerFilePath))
                {
                    while((strWebApp = reader.ReadLine()) != null)
                    {
                        arrVirtualServerList.Add (strWebApp.Trim ());
                    }
                    reader.Close ();
                }
            }
            bool bUpdatedVirtualServerListFile = false;

            foreach (object o in arrNewItems)
            {
                // Contains uses Equals, so an item is skipped only when it equals a trimmed line
                // of the file exactly, including case.
                if (!arrVirtualServerList.Contains(o))
                {
                    hr = UpdateWebConfig (ref errExceptionMsg, o.ToString(), sClientName, sBinDir, sInstance, ref bWebConfigModified);
                    if (hr < 0)
                    {
                        return hr;
                    }

                    bUpdatedVirtualServerListFile = true;

                    arrVirtualServerList.Add(o);
                }
            }
            // The list file is rewritten from the merged list only when some new item was handled,
            // so a run with nothing new leaves it as it was.
            if (bUpdatedVirtualServerListFile)
            {
                if (File.Exists (sVirtualServerFilePath))
                {
                    File.Delete (sVirtualServerFilePath);
                }
                FileInfo fileInfo = new FileInfo (sVirtualServerFilePath);
                using (StreamWriter sw = fileInfo.CreateText ())
                {
                    foreach (object sServer in arrVirtualServerList)
                    {
                        sw.WriteLine (sServer.ToString ());
                    }
                    sw.Close ();
                }

            }

            // Runs after the web.config pass even when no item was new; in this class it sets the
            // flag to false and returns 0, and derived classes may override it.
            hr = InstallRecallMenu(ref errExceptionMsg,
                                       sBinDir, ref bRecallMenuAdded);
            if (hr < 0)
            {
                return hr;
            }

            // errExceptionMsg can hold text from a step that did not fail, such as the message
            // GetWebConfigLocation left for a URL that UpdateWebConfig then skipped with 1; it is
            // logged at level 3 and 0 is still returned.
            if (errExceptionMsg != null && errExceptionMsg.Length != 0)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                    ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                    MethodInfo.GetCurrentMethod().Name), errExceptionMsg);
            }

            return 0;
        }
     
        public virtual int InstallRecallMenu(ref string errExceptionMsg, string sBinDir,  ref bool bMenuEnabled)
        {
            bMenuEnabled = false;
            return 0;
        }

		/// <summary>
		/// Adds to one web.config whichever of four entries is missing: the SafeControl for
		/// WebConfigSafeControlDescription and the appSettings keys ClientName, BinDirectory and
		/// InstanceName. Existing entries are left alone even if their values differ from the
		/// arguments. The file is saved, and bWebConfigModified set, only when something was added;
		/// the flag is never cleared here, so over many calls it shows whether any file changed.
		/// Returns 1 when no site or file is found, -1 on failure, 0 otherwise.
		/// </summary>
		public int UpdateWebConfig(ref string errExceptionMsg, 
								   string sVirtualServerUrl, 
								   string sClientName, 
								   string sBinDir, 
                                   string sInstance,
								   ref bool bWebConfigModified)
		{
			int hr = 0;
            bool bNeedToUpdate = false;
			string sWebConfigLocation = "";
			hr = GetWebConfigLocation (ref errExceptionMsg, ref sWebConfigLocation, sVirtualServerUrl);
			if (hr < 0)
			{
				// Returning 1 rather than a negative code lets UpdateAllWebConfigFiles go on with
				// the next URL.
				return 1; // the URL may not be a WebApplication
			}
			string sWebConfigFile = string.Format("{0}\\web.config", sWebConfigLocation);
			if (!File.Exists (sWebConfigFile))
			{
				return 1;
			}
			XMLUtil.XMLHelper webConfig = new XMLUtil.XMLHelper ();

			bool bOkay = webConfig.Loadfile (sWebConfigFile);
			if(bOkay != true)
			{
				errExceptionMsg = string.Format("Failed to Open File {0}",sWebConfigFile);

				return -1;
			}
			XmlNode entry = null;
			// The match uses the Assembly attribute alone, so a SafeControl already present with
			// another Namespace or TypeName still counts as present and is not changed.
			string item = string.Format ("/configuration/SharePoint/SafeControls/SafeControl[@Assembly = '{0}']", WebConfigSafeControlDescription);
			XmlNodeList nodeList = webConfig.XPathQuery(item);
			if (nodeList.Count == 0)
			{
				entry = webConfig.AddEntry ("/configuration/SharePoint/SafeControls", "SafeControl");
			
				if(entry == null)
				{
					errExceptionMsg = string.Format("Failed to Create Web.Config Entry, {0}: {1}/{2}", sWebConfigFile, "/configuration/SharePoint/SafeControls", "SafeControl");
					return -1;
				}

				bOkay = webConfig.SetAttribute(entry,"Assembly", WebConfigSafeControlDescription);
				if(bOkay != true)
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", sWebConfigFile,  "/configuration/SharePoint/SafeControls","Assembly");
					return -1;
				}
                bOkay = webConfig.SetAttribute(entry, "Namespace", "DMWebPartNameSpace");
                if (bOkay != true)
                {
                    errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", sWebConfigFile, "/configuration/SharePoint/SafeControls", "Namespace");
                    return -1;
                }
                // TypeName "*" makes every type in the given namespace of the assembly count as a
                // safe control.
                bOkay = webConfig.SetAttribute(entry, "TypeName", "*");
                if (bOkay != true)
                {
                    errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", sWebConfigFile, "/configuration/SharePoint/SafeControls", "TypeName");
                    return -1;
                }

                bOkay = webConfig.SetAttribute(entry, "Safe", "True");
				if(bOkay != true)
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", sWebConfigFile,  "/configuration/SharePoint/SafeControls","Safe");
					return -1;
				}
                bNeedToUpdate = true;
			}

            // When ClientName is missing, the code first makes sure appSettings exists, adding it
            // under configuration if needed, and fails only when there is no configuration element
            // at all.
            nodeList = webConfig.XPathQuery("/configuration/appSettings/add[@key = 'ClientName']");
			if(nodeList.Count == 0)
			{
                nodeList = webConfig.XPathQuery("/configuration/appSettings");
                if (nodeList.Count == 0)
                {
                    nodeList = webConfig.XPathQuery("/configuration");
                    if (nodeList.Count == 0)
                    {
                        errExceptionMsg = string.Format("Configuration Section not found in Web.Config file, {0}", sWebConfigFile);
                        return -1;
                    }
                    entry = webConfig.AddEntry("/configuration", "appSettings");
                    
                }
				entry = webConfig.AddEntry("/configuration/appSettings","add");
			
				if(entry == null)
				{
					errExceptionMsg = string.Format("Failed to Create Web.Config Entry, {0}: {1}/{2} {3}", 
                        sWebConfigFile, "/configuration/appSettings", "add", "ClientName");
					return -1;
				}

				bOkay = webConfig.SetAttribute(entry,"key", "ClientName");
				if(bOkay != true)
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", sWebConfigFile,  "/configuration/appSettings","add");
					return -1;
				}

                bOkay = webConfig.SetAttribute(entry, "value", sClientName);
                if (bOkay != true)
                {
                    errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", sWebConfigFile, "/configuration/appSettings", "add");
                    return -1;
                }
                bNeedToUpdate = true;
            }
            // No appSettings check is needed here: if ClientName was missing, the step above has
            // already created appSettings, and if ClientName was present, appSettings already
            // holds it.
            nodeList = webConfig.XPathQuery("/configuration/appSettings/add[@key = 'BinDirectory']");
            if (nodeList.Count == 0)
            {
                entry = webConfig.AddEntry("/configuration/appSettings", "add");

                if (entry == null)
                {
                    errExceptionMsg = string.Format("Failed to Create Web.Config Entry, {0}: {1}/{2} {3}",
                        sWebConfigFile, "/configuration/appSettings", "add", "BinDirectory");
                    return -1;
                }

                bOkay = webConfig.SetAttribute(entry, "key", "BinDirectory");
                if (bOkay != true)
                {
                    errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", sWebConfigFile, "/configuration/appSettings", "add");
                    return -1;
                }

                bOkay = webConfig.SetAttribute(entry, "value", sBinDir);
                if (bOkay != true)
                {
                    errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", sWebConfigFile, "/configuration/appSettings", "add");
                    return -1;
                }
                bNeedToUpdate = true;
            }

            nodeList = webConfig.XPathQuery("/configuration/appSettings/add[@key = 'InstanceName']");
            if (nodeList.Count == 0)
            {
                entry = webConfig.AddEntry("/configuration/appSettings", "add");

                if (entry == null)
                {
                    errExceptionMsg = string.Format("Failed to Create Web.Config Entry, {0}: {1}/{2} {3}", 
                        sWebConfigFile, "/configuration/appSettings", "add", "InstanceName");
                    return -1;
                }

                bOkay = webConfig.SetAttribute(entry, "key", "InstanceName");
                if (bOkay != true)
                {
                    errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", sWebConfigFile, "/configuration/appSettings", "add");
                    return -1;
                }

                bOkay = webConfig.SetAttribute(entry, "value", sInstance);
                if (bOkay != true)
                {
                    errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", sWebConfigFile, "/configuration/appSettings", "add");
                    return -1;
                }
                bNeedToUpdate = true;
            }
            if (bNeedToUpdate)
            {
                // A save failure is reported with the same "Failed to Open File" text as a load
                // failure.
                bOkay = webConfig.SaveTofile(sWebConfigFile);
                if (bOkay != true)
                {
                    errExceptionMsg = string.Format("Failed to Open File {0}", sWebConfigFile);
                    return -1;
                }
                bWebConfigModified = true;
			}

			return 0;
		}

        /// <summary>
        /// Returns the major version number reported by a new SPGlobalAdmin; being static, it needs
        /// no SPBackup instance and does not touch m_globalAdmin.
        /// </summary>
        public static int GetSharePointVersion()
        {
           int ver = 12;
            SPGlobalAdmin globalAdmin = new SPGlobalAdmin();
            Version v = globalAdmin.Version;
            ver = v.Major;
            return ver;
        }

        /// <summary>
        /// Splits a combo string from GetFolderPathCombo at the last separator. For
        /// "T&lt;sep&gt;Docs\Sub", type 100 returns everything after the separator, "Docs\Sub";
        /// type 102 returns the title plus the text from the first slash after the separator,
        /// "T\Sub"; any other type, such as 101, returns "T". Results built from the title have the
        /// characters that replaced slashes turned back into "\" and "/". With no separator, or on
        /// an exception, the input is returned unchanged.
        /// </summary>
        protected string GetFolderNameOrTitleFromPath(string strFolderNameCombo, int type)
        {
            // Convert the ASCII values to a string.
            System.Text.Encoding ascii = System.Text.Encoding.ASCII;
            // The three separators are rebuilt from their byte values through ASCII decoding on
            // every call.
            char[] m_sepNameTitleChars = new char[ascii.GetCharCount(m_sepNameTitleBytes, 0,
                                                       m_sepNameTitleBytes.Length)];
            ascii.GetChars(m_sepNameTitleBytes, 0, m_sepNameTitleBytes.Length,
                           m_sepNameTitleChars, 0);
            string m_sSepNameTitle = new string(m_sepNameTitleChars);
            Byte[] m_sepBackslashBytes = new Byte[] { ActiveAppTypes.dc1 };
            char[] m_sepBackslashChars = new char[ascii.GetCharCount(m_sepBackslashBytes, 0,
                                                       m_sepBackslashBytes.Length)];
            ascii.GetChars(m_sepBackslashBytes, 0, m_sepBackslashBytes.Length,
                           m_sepBackslashChars, 0);
            string m_sSepBackslash = new string(m_sepBackslashChars);

            Byte[] m_sepForwardbackslashBytes = new Byte[] { ActiveAppTypes.SI};
            char[] m_sepForwardbackslashChars = new char[ascii.GetCharCount(m_sepForwardbackslashBytes, 0,
                                                       m_sepForwardbackslashBytes.Length)];
            ascii.GetChars(m_sepForwardbackslashBytes, 0, m_sepForwardbackslashBytes.Length,
                           m_sepForwardbackslashChars, 0);
            string m_sepForwardbackslash = new string(m_sepForwardbackslashChars);
            // LastIndexOf is used, so if the text after the title also holds the separator, the
            // split happens at the last one.
            int index = strFolderNameCombo.LastIndexOf(m_sSepNameTitle);
            if (index > -1)
            {
                try
                {
                    string sFolderPath = strFolderNameCombo.Substring(0, index);
                    // The separator is one character, so stepping one past it starts the text
                    // after the title.
                    index++;
                    string strFolderNameCombo2 = strFolderNameCombo.Substring(index);
                    // A backslash is looked for first; only when there is none does a forward
                    // slash mark where the folder part after the root folder name begins.
                    int pos = strFolderNameCombo2.IndexOf("\\");
                    if (pos == -1)
                    {
                        pos = strFolderNameCombo2.IndexOf("/");
                    }
                    string strItemFolderName = "";
                    if (pos > -1)
                    {
                        strItemFolderName = strFolderNameCombo2.Substring(0, pos) +  strFolderNameCombo2.Substring(pos);
                       
                        if (type == 102)
                        {
                            sFolderPath = sFolderPath+strFolderNameCombo2.Substring(pos);
                            sFolderPath = sFolderPath.Replace(m_sSepBackslash, "\\");
                            sFolderPath = sFolderPath.Replace(m_sepForwardbackslash, "/");
                            return sFolderPath;
                        }
                    }
                    else
                    {
                        if (type == 102)
                        {
                            sFolderPath = sFolderPath.Replace(m_sSepBackslash, "\\");
                            sFolderPath = sFolderPath.Replace(m_sepForwardbackslash, "/");
                            return sFolderPath;
                        }
                        strItemFolderName = strFolderNameCombo2;
                    }

                    if (type == 100)
                    {
                        return strItemFolderName;
                    }
                    else
                    {
                        sFolderPath = sFolderPath.Replace(m_sSepBackslash, "\\");
                        sFolderPath = sFolderPath.Replace(m_sepForwardbackslash, "/");
                        return sFolderPath;
                    }
                }
                catch (System.Exception)
                {
                    return strFolderNameCombo;
                }
            }
            else
            {
                return strFolderNameCombo;
            }
        }

        /// <summary>
        /// Builds the name a list goes by in folder paths. When the title and root folder name
        /// differ, ignoring case, the result is the title, the name separator, then the root folder
        /// name. A list titled "Team Docs" with root folder "TeamDocs" yields that three-part
        /// combo, and one where both are "Documents" yields "Documents". Slashes in the title are
        /// replaced by separator characters, so callers that split on slashes are not misled;
        /// GetFolderNameOrTitleFromPath turns them back.
        /// </summary>
        protected string GetFolderPathCombo (SPList list)
        {
            // Convert the ASCII values to a string.
            System.Text.Encoding ascii = System.Text.Encoding.ASCII;
            char[] m_sepNameTitleChars = new char[ascii.GetCharCount(m_sepNameTitleBytes, 0,
                                                       m_sepNameTitleBytes.Length)];
            ascii.GetChars(m_sepNameTitleBytes, 0, m_sepNameTitleBytes.Length,
                           m_sepNameTitleChars, 0);
            string m_sSepNameTitle = new string(m_sepNameTitleChars);
            Byte[] m_sepBackslashBytes = new Byte[] { ActiveAppTypes.dc1 };
            char[] m_sepBackslashChars = new char[ascii.GetCharCount(m_sepBackslashBytes, 0,
                                                       m_sepBackslashBytes.Length)];
            ascii.GetChars(m_sepBackslashBytes, 0, m_sepBackslashBytes.Length,
                           m_sepBackslashChars, 0);
            string m_sSepBackslash = new string(m_sepBackslashChars);

            Byte[] m_sepForwardbackslashBytes = new Byte[] { ActiveAppTypes.SI};
            char[] m_sepForwardbackslashChars = new char[ascii.GetCharCount(m_sepForwardbackslashBytes, 0,
                                                       m_sepForwardbackslashBytes.Length)];
            ascii.GetChars(m_sepForwardbackslashBytes, 0, m_sepForwardbackslashBytes.Length,
                           m_sepForwardbackslashChars, 0);
            string m_sepForwardbackslash = new string(m_sepForwardbackslashChars);
            if (list.Title.ToLower() != list.RootFolder.Name.ToLower())
            {
                string sTitle = list.Title;
                sTitle = sTitle.Replace("/", m_sepForwardbackslash);
                sTitle = sTitle.Replace("\\", m_sSepBackslash);
                return string.Format ("{0}{1}{2}", sTitle, m_sSepNameTitle, list.RootFolder.Name);
            }
            else
            {
                return list.RootFolder.Name;
            }
        }
      
        /// <summary>
        /// Appends the parent web's alerts to xmlDataString, numbered from 0. alertType 1000 keeps
        /// list alerts on a list of the same title, ignoring case, and writes ListAlert_n_ tags;
        /// 1001 keeps item alerts whose file URL equals m_spFile's, so m_spFile must be set first.
        /// Any other value keeps all alerts; it and 1001 write DocAlert_n_ tags. Each alert gives
        /// five elements. A total element is always added: 0 when backup is off, or the count so
        /// far on error, which returns -1.
        /// </summary>
        protected virtual int GetAlerts(ref string errExceptionMsg,
                                        ref string xmlDataString,
                                        SPList list,
                                        int listType,
                                        int alertType)
        {
            int i = 0;
            ManagedLogging.EvEventLogger.Instance.DebugLvl(4, "GetAlerts",
                                                           "Backing up Alerts..");
            #region backup alerts

            if (m_bBackupAlerts)
            {
                try
                {
                    SPAlertCollection alerts = list.ParentWeb.Alerts;
                    SPAlert alert;
                    string data;

                    // With two kept list alerts the output runs
                    // <ListAlert_0_Type>...</ListAlert_0_Type> through the five elements for 0,
                    // then for 1, and ends with <TotalListAlerts>2</TotalListAlerts>; i counts
                    // only alerts that pass the filter.
                    foreach (SPAlert j in alerts)
                    {
                        alert = j;
                        data = "";
                        if (alertType == 1000)
                        {
                            if (alert.AlertType != SPAlertType.List) continue;
                            if (
                                j.List.Title.ToLower() != list.Title.ToLower()) continue;
                        }
                        else if (alertType == 1001)
                        {
                            if (alert.AlertType != SPAlertType.Item) continue;
                            // An item alert whose item has no file is skipped before its Url is
                            // read, so that case does not reach the catch.
                            if (j.Item.File == null || j.Item.File.Url != m_spFile.Url) continue;
                        }

                        if (alertType == 1000)
                        {
                            data = string.Format("<ListAlert_{0}_Type>{1}</ListAlert_{2}_Type>", i,
                                                alert.AlertType.ToString(), i);
                        }
                        else
                        {
                            data = string.Format("<DocAlert_{0}_Type>{1}</DocAlert_{2}_Type>", i,
                                            alert.AlertType.ToString(), i);
                        }
                        xmlDataString += data;

                        if (alertType == 1000)
                        {
                            data = string.Format("<ListAlert_{0}_Title>{1}</ListAlert_{2}_Title>", i,
                                                SPEncode.HtmlEncode(alert.Title), i);
                        }
                        else
                        {
                            data = string.Format("<DocAlert_{0}_Title>{1}</DocAlert_{2}_Title>", i,
                                                            SPEncode.HtmlEncode(alert.Title), i);
                        }
                        xmlDataString += data;

                        if (alertType == 1000)
                        {
                            data = string.Format("<ListAlert_{0}_Frequency>{1}</ListAlert_{2}_Frequency>", i,
                                                alert.AlertFrequency.ToString(), i);
                        }
                        else
                        {
                            data = string.Format("<DocAlert_{0}_Frequency>{1}</DocAlert_{2}_Frequency>", i,
                                                alert.AlertFrequency.ToString(), i);
                        }
                        xmlDataString += data;

                        if (alertType == 1000)
                        {
                            data = string.Format("<ListAlert_{0}_EventType>{1}</ListAlert_{2}_EventType>", i,
                                                alert.EventType.ToString(), i);
                        }
                        else
                        {
                            data = string.Format("<DocAlert_{0}_EventType>{1}</DocAlert_{2}_EventType>", i,
                                                alert.EventType.ToString(), i);
                        }
                        xmlDataString += data;

                        // The login name is HTML-encoded, like the title, so that characters such
                        // as "<" or "&" in it cannot break the element text.
                        if (alertType == 1000)
                        {
                            data = string.Format("<ListAlert_{0}_LoginName>{1}</ListAlert_{2}_LoginName>", i,
                                                     SPEncode.HtmlEncode(alert.User.LoginName)
                                                     , i);
                        }
                        else
                        {
                            data = string.Format("<DocAlert_{0}_LoginName>{1}</DocAlert_{2}_LoginName>", i,
                                                    SPEncode.HtmlEncode(alert.User.LoginName)
                                                     , i);
                        }
                        xmlDataString += data;
                        i++;
                    }

                    if (alertType == 1000)
                    {
                        xmlDataString += string.Format("<TotalListAlerts>{0}</TotalListAlerts>", i);
                    }
                    else
                    {
                        xmlDataString += string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", i);
                    }
                }
                catch (System.Exception)
                {
                    // Elements already appended, including any for the alert that failed part way,
                    // stay in the string; the total counts only alerts whose five elements were
                    // all written, since i rises only after the last one.
                    if (alertType == 1000)
                    {
                        xmlDataString += string.Format("<TotalListAlerts>{0}</TotalListAlerts>", i);
                    }
                    else
                    {
                        xmlDataString += string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", i);
                    }
                    return -1;
                }
            }
            else
            {
                if (alertType == 1000)
                {
                    xmlDataString += string.Format("<TotalListAlerts>{0}</TotalListAlerts>", 0);
                }
                else
                {
                    xmlDataString += string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", 0);
                }
            }
            #endregion //backup alerts
            return 0;
        }
        #endregion
	}
	#endregion

}
