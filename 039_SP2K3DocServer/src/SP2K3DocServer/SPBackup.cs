using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using ManagedUtils;
using SPDocInterface;
using System.IO;
using ManagedLogging;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Data;
using System.Runtime.InteropServices.Expando;
using System.Security.Permissions;
using System.ComponentModel;
using System.DirectoryServices;
using System.Reflection;
using SP2K3DocServer.DataMigration;
using SP2K3DocServer.XMLUtil;


namespace SP2K3DocServer
{
	#region ISPBackup

	/// <summary>
	/// Description	: Base implementation of the BackupServer interface.
	/// </summary>
	[Guid("BB224FCC-A14B-4543-8208-C0F06CB7C0C7")]
	public partial class SPBackup : ISPBackup,IDisposable
	{
		protected IRule m_pRules;
		protected bool m_bScanAgain;
		protected int m_currentListType;
		protected string m_currentOtherListTypeName;
		protected string m_sAgentDirectory;
		protected string m_folderPath;
		protected string m_previousSite;
		protected string m_previousWeb;
		protected string m_asciiSepFileNameVersionString;
		protected bool m_bEBSMode = false;
		protected string m_idAreaListing;
		
		protected int m_iAppTypeId;
		protected int m_iVersion = -1;
		protected long m_nJobId;
		protected string m_sBaseDirectory;
		protected string m_sInstance;
		protected string m_sAppName;
		protected int m_iDebugLevel;
		protected SPView m_spView;
		protected SPFile m_spFile;
		protected SPFileVersion  m_spVersion;
		protected SPUser m_spDocUser;
		protected SPWeb  m_spWeb  = null;
		protected SPSite m_spSite = null;
		protected SPList m_otherList;
		protected SPListItemCollection m_otherListItemsCollection;
		protected SPListItem m_otherListItem;
		
		protected int mFileSequence;
		protected bool m_bBackupAllVersions = true;
		protected bool m_bBackupAlerts = false;
		protected bool m_bIsOtherList;
		protected bool m_bIsView;
		protected bool m_bIsWeb;
		protected bool m_bIsDocFromVersionHistory;
		protected bool m_bIsWebMetaDataFilesFolder;
		protected bool m_bIAreaListingFilesFolder;
		protected string m_previousOtherList;
		protected string m_previousOtherListFolder;
		protected SPGlobalAdmin m_globalAdmin = new SPGlobalAdmin();
		protected string m_sUserName;
		protected string m_sPassword;
		protected string m_strRuleMatrix;
		protected byte[] m_sepNameTitleBytes = { 0x0E };
		protected ArrayList m_arrTempFiles;
		protected System.IO.Stream m_FileInStream;
		protected long m_nLargeFileSizeThresholdVal;
		protected bool m_bAllowRssFeeds = false;
		protected bool m_bIsV2DocumentLibrary = false;
		protected int m_nNoOfFilesInV2DocumentLibrary = 0;
		protected string m_sDocumentLibName = "";
		protected bool m_bIsDM = false;
		protected DMHandler m_DMHandler = null;
		protected DBInterface m_pDBInterface = null;
		private bool is_disposed = false;
		protected bool m_bIsUseOMAPIForBackup = false;
		protected bool m_bIsUseExportInterfaceForASPXFileBackup = false;
		protected bool m_bIsIncludeExportDependency = false;
		protected bool m_bIsIncludeExportDependencySpecified = false;
		protected int m_iGetItemCollRetryCount = 0;
		private bool m_bHasLargeAttachments = false;
		private ArrayList m_alistLargeAttachmentFileUrls = new ArrayList();
		private ArrayList m_alistLargeAttachmentSize = new ArrayList();

		public bool UseSPDirectDip
		{
			get
			{
				return m_useSPDirectDip;
			}
			set
			{
				m_useSPDirectDip = value;
			}
		}
		/// <summary>
		/// Description: Sets Rules member in SPDocServer.
		/// </summary>
		public IRule Rules
		{
			get
			{
				return m_pRules;
			}
			set
			{
				m_pRules = value;
			}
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

		string  BACKUPQUERYFILE = "c:\\BackupQuery.sql";
		string BACKUPQUERYRESULTSFILE = "c:\\BackupQueryOutput.txt";
		bool m_useSPDirectDip = false;

		#region Constructor and Destructor

		/// <summary>
		/// Description		: Constructor - Base class
		/// </summary>
		public SPBackup()
		{			
			m_pRules                   = null;
			m_bIAreaListingFilesFolder = false;
			m_bScanAgain               = false;
			m_arrTempFiles             = new ArrayList(20);
			// The EBS mode is read once here and held for the life of the object.
			m_bEBSMode                 = ManagedUtils.Utils.IsEBSMode();
		}
		/// <summary>
		/// Description: Destructor - Base class
		/// </summary>
		~SPBackup()
		{
		}

		public DBInterface DBAccess
		{
			get
			{
				return m_pDBInterface;
			}
		}

		protected virtual void Dispose(bool disposing) 
		{
			// Cleanup runs at most once and only from an explicit Dispose call. The finalizer path
			// releases nothing.
			if(!is_disposed&&disposing)
			{
				// Errors while closing are swallowed so that disposal always completes and is
				// marked done.
				try
				{
					if(m_spWeb!=null)
					{
						m_spWeb.Close();
					}
					if(m_spSite!=null)
					{
						m_spSite.Close();
					}
					if(m_globalAdmin!=null)
						m_globalAdmin.Dispose();
					if(m_pDBInterface!=null)
						m_pDBInterface.Dispose();
				}
				catch(Exception)
				{
				}
				is_disposed = true;
			}
		}

		public void Dispose()
		{
            Dispose(true);
            // The finalizer is empty, so suppressing it only skips the finalization queue.
            GC.SuppressFinalize(this);
		}

        #endregion

		/// <summary>
		/// Description: Cleans up the temporary files.
		/// </summary>
		public void DeleteTemporaryFiles()
		{
			// Delete all temporary files that are in the list
			foreach ( Object o in m_arrTempFiles )
			{
				// Delete the file
				File.Delete( o.ToString() );
			}
		}

		/// <summary>
		/// Description: Sets Rules member in SPDocServer.
		/// </summary>
		/// <param name="rule"></param>
		public void SetRules(IRule rule)
		{
			m_pRules = rule;
		}
		
		
		/// <summary>
		/// Description: Resets flags being used while scanning through various sites.
		/// </summary>
		public void ResetScan()
		{
			m_bScanAgain = false;
			// The file sequence restarts at zero for each new scan.
			mFileSequence = 0;
		}
		/// <summary>
		/// Description: Disconnect from database.
		/// </summary>
		public void CloseDatabase()
		{
			if(m_pDBInterface!=null)
				m_pDBInterface.Dispose();
		}


		#region Private Methods

		/// <summary>
		/// A function which return Document library relative path for a given folder path. 
 		/// If the folder within the document library is not distinguishable then base document library 
		/// is considered.
		/// </summary>
		/// <param name="errExceptionMsg"></param>
		/// <param name="web"></param>
		/// <param name="sFolderPathFromUI"></param>
		/// <param name="sFolderPath"></param>
		/// <param name="docLib"></param>
		/// <returns></returns>
		private int GetFolderPathRelativeToWeb(ref string errExceptionMsg, SPWeb web, string sFolderPathFromUI, ref string sFolderPath, ref SPDocumentLibrary docLib)
		{
			try
			{
				string strFolderName = sFolderPathFromUI;
				// Only the first path segment names the library. The remaining segments are
				// folders inside it.
				int index = sFolderPathFromUI.IndexOf('\\');
				if (index > 0)
				{
					strFolderName = sFolderPathFromUI.Substring(0,index);
				}
				//The root folder is included so that the SP 2007 folder structure is backed up properly
				web.Lists.IncludeRootFolder = true;
				// Type 101 takes the title part of a combined title and name value, and the list
				// is looked up by that title.
				SPList list = web.Lists[GetFolderNameOrTitleFromPath(strFolderName, PDBStruct.URLFolderType.eSPFolderTitle)];
				docLib = (SPDocumentLibrary)list;
				string weburl = docLib.RootFolder.Url;
				// When the root folder URL holds a slash, its leading segment is kept as a prefix.
				// For example, a URL of "sites/Docs" with a UI path of "Docs\Sub" gives "sites/"
				// followed by the name part.
				index = weburl.IndexOf('/');
				if (index>0)
				{
					sFolderPath = weburl.Substring(0,index) + "/" + GetFolderNameOrTitleFromPath(sFolderPathFromUI, PDBStruct.URLFolderType.eSPFolder);
				}
				else
				{
					sFolderPath = GetFolderNameOrTitleFromPath(sFolderPathFromUI, PDBStruct.URLFolderType.eSPFolder);
				}
				// The result uses forward slashes even when the UI path used backslashes.
				sFolderPath = sFolderPath.Replace('\\','/');
			}
			catch(Exception ex)
			{
				errExceptionMsg = ex.ToString();
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Description: Extracts file extension from its name.
		/// </summary>
		/// <param name="sFileName">File name.</param>
		/// <returns>File extension.</returns>
		private string GetFileExtension(string sFileName)
		{
			try
			{
				// find the indext of the last occurence of (.) period character. This will help us decipher the file extension
				int pos = sFileName.LastIndexOf( "." );
				// A name with no period gives an empty extension. A trailing period also gives an
				// empty string.
				if ( pos > -1 )
				{
					pos += 1; // take it one forward since we do not want to save the (.) period character as well
					return sFileName.Substring( pos );
				}
				return "";
			}
			catch ( Exception )
			{
				return "";
			}
		}

		/// <summary>
		/// Description: Gets IP for a given sharepoint virtual server.
		/// </summary>
		/// <param name="errExceptionMsg">Error message.</param>
		/// <param name="VirtualServer">Sharepoint Virtual Server.</param>
		/// <returns></returns>
		internal static string GetVirtualServerIP(ref string errExceptionMsg, SPVirtualServer VirtualServer)
		{
			try
			{
				int port = VirtualServer.Port;
				string hostname = VirtualServer.HostName;
				// Only the first resolved address is used, and an empty address list ends in the
				// catch block, which returns null.
				System.Net.IPHostEntry ipentry = System.Net.Dns.GetHostByName(hostname);
				System.Net.IPAddress[] ipaddrlist =ipentry.AddressList;
				return string.Format("{0}://{1}:{2}", VirtualServer.Url.Scheme, ipaddrlist[0].ToString(), port);
			}
			catch(Exception ex)
			{
				errExceptionMsg = ex.ToString();
				return null;
			}
		}
		
		/// <summary>
		/// Finds the Web Root directory for the Web with the specified Port from IIS.
		/// </summary>
		/// <param name="sBindingFormatPort">The binding format port (e.g. ":80:" or if SSL is in use ":443:4")</param>
		/// <returns>Root directory (e.g. C:\Inetpub\wwwroot</returns>
		protected string GetWebRootDirectory(string sBindingFormatPort)
		{
			string IsSpecifiedMetaBasePathExist = @"IIS://Localhost/W3SVC";
			DirectoryEntry entries = new DirectoryEntry(IsSpecifiedMetaBasePathExist);
			System.DirectoryServices.PropertyCollection propColl = entries.Properties;
			DirectoryEntries Servers = entries.Children;

			foreach ( DirectoryEntry ServerEntry in Servers )
			{
				if ( ServerEntry.SchemaClassName.ToLower().Equals("iiswebserver") )
				{
					// Only the first binding of each site is compared. A site whose matching port
					// appears in a later binding is not found.
					string bindings = ServerEntry.Properties["ServerBindings"][0].ToString();
					// The binding ends with ":port:" when no host header is set. A binding with a
					// host name has text after the last colon and does not match.
					if ( bindings.EndsWith(sBindingFormatPort) )
					{
						DirectoryEntries siteChildren = ServerEntry.Children;
						foreach (DirectoryEntry siteChild in siteChildren)
						{
							if (siteChild.Name.ToLower().Equals("root"))
							{
								return siteChild.Properties["Path"].Value.ToString();
							}
						}
					}
				}
			}
			// An empty string means no site matched. GetWebConfigLocation treats this as a
			// failure.
			return "";
		}

		protected virtual 
        int GetWebConfigLocation(
            ref string errExceptionMsg, ref string sWebConfigLocation, string sVirtualServerUrl)
		{
			try
			{
				SPGlobalAdmin Admin = new SPGlobalAdmin();
				SPVirtualServer VirtualServer = Admin.OpenVirtualServer(new System.Uri(sVirtualServerUrl));
				// The admin object is closed right after opening the server, and only the port is
				// read afterwards.
				Admin.Close();

				// The binding format is ":port:", for example ":80:" for port 80.
				string sBindingFormatPort = string.Format(":{0}:", VirtualServer.Port.ToString());
					
				sWebConfigLocation = GetWebRootDirectory(sBindingFormatPort);
				if ( sWebConfigLocation == "" )
				{
					errExceptionMsg = string.Format("Cannot find Web '{0}'in IIS .", sVirtualServerUrl);
					return -1;
				}
			}
			catch(Exception ex)
			{
				errExceptionMsg = ex.ToString();
				return -1;
			}
			return 0;
		}	

		public virtual string WebConfigSafeControlDescription
		{
			get
			{
				return "DMWebPart, Version=8.0.0.0, Culture=neutral, PublicKeyToken=2930a9d6ade9c6ce";
			}
		}

		public int UpdateAllWebConfigFiles(ref string errExceptionMsg, string sClientName, string sBinDir, string sInstance, ref bool bWebConfigModified, ref bool bRecallMenuAdded)
		{
			return UpdateAllWebConfigFiles( ref errExceptionMsg, sClientName, sBinDir, sInstance, ref bWebConfigModified, ref bRecallMenuAdded, null );
		}

		public int UpdateAllWebConfigFiles(ref string errExceptionMsg, string sClientName, string sBinDir, string sInstance, ref bool bWebConfigModified, ref bool bRecallMenuAdded, ArrayList arrNewItems)
		{
			EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Executing Method");

			int result = -1;
			ArrayList VirtualServers = new ArrayList();
			bRecallMenuAdded = false;
			bWebConfigModified = false;

			// First - Update any new Web Configs not on the list of excluded sites (if provided)
			if ( arrNewItems == null )
			{
				arrNewItems = new ArrayList();

				// With no caller-supplied list, every browsable server URL is used.
				result = GetBrowseArray(ref errExceptionMsg, ref arrNewItems, null, null, null, null, false);
				if ( result < 0 ) return result;
			}

			// Read In Web Configs that have already been updated
			string sVirtualServerList = string.Format("{0}\\{1}", sBinDir, "VirtualServerList.txt");

			if ( File.Exists(sVirtualServerList) )
			{
				string line;
				using (StreamReader Strm = File.OpenText(sVirtualServerList))
				{
					while ((line = Strm.ReadLine()) != null)
					{
						VirtualServers.Add(line.Trim());
					}
					Strm.Close();
				}
			}

			bool bListModified = false;

			foreach ( object ObjVirtualServerUrl in arrNewItems )
			{
				// Servers already listed in the file are skipped, so each web.config is touched at
				// most once across runs, even if its entries are later removed by hand.
				if ( ! VirtualServers.Contains(ObjVirtualServerUrl) )
				{
					// A positive result, where the web root or the web.config is not found, still
					// counts as handled and is added to the list, so that server is not retried on
					// later runs.
					result = UpdateWebConfig(ref errExceptionMsg, ObjVirtualServerUrl.ToString(), sClientName, sBinDir, sInstance, ref bWebConfigModified );
                   
					// A negative result stops the loop before the list file is rewritten, so
					// servers updated earlier in this call are not recorded and will be visited
					// again. UpdateWebConfig only adds entries that are missing, so a repeat visit
					// is harmless.
					if ( result < 0 ) return result;

					bListModified = true;
					VirtualServers.Add(ObjVirtualServerUrl);
				}
			}

			// Keep a note of any new Web Configs that have been updated
			if ( bListModified ) 
			{
				// The list file is rewritten in full from the merged list, which keeps the lines
				// read earlier and adds the new ones.
				if ( File.Exists(sVirtualServerList) ) 
				{
					File.Delete(sVirtualServerList);
				}
				FileInfo vsFile = new FileInfo(sVirtualServerList);
				using (StreamWriter Writer = vsFile.CreateText())
				{
					foreach( Object o in VirtualServers )
					{
						Writer.WriteLine(o.ToString());
					}
					Writer.Close();
				}
			}

			// The recall menu is installed even when no web.config changed, so an override can
			// rely on being called on every run.
			result = InstallRecallMenu(ref errExceptionMsg, sBinDir, ref bRecallMenuAdded);	
			if ( result < 0 ) return result;


			// A message left by a non-fatal step, such as a server missing from IIS, is only
			// logged at debug level, and the method still returns 0.
			if ( errExceptionMsg != null && errExceptionMsg.Length != 0 ) 
				EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), errExceptionMsg);

			return 0;
		}

		/// <summary>
		/// Installs the custom recall menu. The base implementation installs nothing.
		/// </summary>
		/// <param name="errExceptionMsg">Error Message.</param>
		/// <param name="sBinDir">The Bin Directory.</param>
		/// <param name="bMenuEnabled">Flag to indicate that the Menu has been Enabled.</param>
		/// <returns></returns>
		public virtual int InstallRecallMenu(ref string errExceptionMsg, string sBinDir, ref bool bMenuEnabled)
		{
			bMenuEnabled = false;
			return 0;
		}

		public int UpdateWebConfig(ref string errExceptionMsg, string sVirtualServerUrl, string sClientName, string sBinDir, string sInstance, ref bool bWebConfigModified)
		{
			int result = 0;
			bool bUpdated = false;
			string sWebConfigLocation = "";

			result = GetWebConfigLocation(ref errExceptionMsg, ref sWebConfigLocation, sVirtualServerUrl);
			// A server that cannot be found in IIS returns 1, not a negative value, so the caller
			// carries on with the remaining servers.
			if ( result < 0 ) return 1; // Continue Processing it is not a real error

			string path = string.Format("{0}\\web.config", sWebConfigLocation);

			if ( ! File.Exists(path) ) return 1;  // Continue Processing it is not a real error

			XMLHelper xmlHelper = new XMLHelper();

			bool status = xmlHelper.Loadfile(path);
			if ( !status ) 
			{
				errExceptionMsg = string.Format("Failed to Open File {0}", path);
				return -1;
			}

			XmlNode node = null;
			string sQueryStr;
			XmlNodeList nodeList;

			// The match is on the exact Assembly string, so changing
			// WebConfigSafeControlDescription causes a second SafeControl entry to be added next
			// to the old one rather than the old one being replaced.
			sQueryStr = string.Format("/configuration/SharePoint/SafeControls/SafeControl[@Assembly = '{0}']", this.WebConfigSafeControlDescription);

			nodeList = xmlHelper.XPathQuery(sQueryStr);

			if ( nodeList.Count == 0 ) 
			{
				node = xmlHelper.AddEntry("/configuration/SharePoint/SafeControls", "SafeControl");
				if ( node == null )
				{
					errExceptionMsg = string.Format("Failed to Create Web.Config Entry, {0}: {1}/{2}", path, "/configuration/SharePoint/SafeControls", "SafeControl");
					return -1;
				}                

				status = xmlHelper.SetAttribute(node, "Assembly", this.WebConfigSafeControlDescription);
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", path, "/configuration/SharePoint/SafeControls", "Assembly");
					return -1;
				}
				status = xmlHelper.SetAttribute(node, "Namespace", "DMWebPartNameSpace");
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", path, "/configuration/SharePoint/SafeControls", "Namespace");
					return -1;
				}
				status = xmlHelper.SetAttribute(node, "TypeName", "*");
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", path, "/configuration/SharePoint/SafeControls", "TypeName");
					return -1;
				}
				status = xmlHelper.SetAttribute(node, "Safe", "True");
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", path, "/configuration/SharePoint/SafeControls", "Safe");
					return -1;
				}
				bUpdated = true;
			}

			// Each appSettings key is added only when it is absent. An existing ClientName,
			// BinDirectory or InstanceName keeps its old value even if the arguments differ.
			nodeList = xmlHelper.XPathQuery("/configuration/appSettings/add[@key = 'ClientName']");
			if ( nodeList.Count == 0 ) 
			{
				nodeList = xmlHelper.XPathQuery("/configuration/appSettings");
				if ( nodeList.Count == 0 ) 
				{
					nodeList = xmlHelper.XPathQuery("/configuration");
					if ( nodeList.Count == 0 ) 
					{
						errExceptionMsg = string.Format("Configuration Section not found in Web.Config file, {0}", path);
						return -1;
					}
					// An appSettings section is created only when a configuration root exists. The
					// add entry below then targets the new section.
					node = xmlHelper.AddEntry("/configuration", "appSettings");
				}
				
				node = xmlHelper.AddEntry("/configuration/appSettings", "add");
				if ( node == null )
				{
					errExceptionMsg = string.Format("Failed to Create Web.Config Entry, {0}: {1}/{2} {3}", path, "/configuration/appSettings", "add", "ClientName");
					return -1;
				}
				status = xmlHelper.SetAttribute(node, "key", "ClientName");
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", path, "/configuration/appSettings", "add");
					return -1;
				}
				status = xmlHelper.SetAttribute(node, "value", sClientName);
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", path, "/configuration/appSettings", "add");
					return -1;
				}
				bUpdated = true;
			}


			nodeList = xmlHelper.XPathQuery("/configuration/appSettings/add[@key = 'BinDirectory']");
			if ( nodeList.Count == 0 ) 
			{
				node = xmlHelper.AddEntry("/configuration/appSettings", "add");
				if ( node == null )
				{
					errExceptionMsg = string.Format("Failed to Create Web.Config Entry, {0}: {1}/{2} {3}", path, "/configuration/appSettings", "add", "BinDirectory");
					return -1;
				}
				status = xmlHelper.SetAttribute(node, "key", "BinDirectory");
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", path, "/configuration/appSettings", "add");
					return -1;
				}
				status = xmlHelper.SetAttribute(node, "value", sBinDir);
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", path, "/configuration/appSettings", "add");
					return -1;
				}
				bUpdated = true;
			}

			nodeList = xmlHelper.XPathQuery("/configuration/appSettings/add[@key = 'InstanceName']");
			if ( nodeList.Count == 0 )
			{
				node = xmlHelper.AddEntry("/configuration/appSettings", "add");
				if ( node == null )
				{
					errExceptionMsg = string.Format("Failed to Create Web.Config Entry, {0}: {1}/{2} {3}", path, "/configuration/appSettings", "add", "InstanceName");
					return -1;
				}
				status = xmlHelper.SetAttribute(node, "key", "InstanceName");
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", path, "/configuration/appSettings", "add");
					return -1;
				}
				status = xmlHelper.SetAttribute(node, "value", sInstance);
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to set Attribute in Web.Config File {0}: {1}/{2}", path, "/configuration/appSettings", "add");
					return -1;
				}
				bUpdated = true;
			}

			// if we have made any changes to the web.config, save it
			if ( bUpdated ) 
			{
				status = xmlHelper.SaveTofile(path);
				if ( ! status ) 
				{
					errExceptionMsg = string.Format("Failed to Open File {0}", path);
					return -1;
				}
				bWebConfigModified = true; // Signals the Web.Config was Updated
			}

			return 0;
		}

		/// <summary>
		/// Get Sharepoint version.
		/// </summary>
		/// <returns></returns>
		public static int GetSharePointVersion()
		{
			SPGlobalAdmin Admin = new SPGlobalAdmin();
			// Only the major version number is returned.
			System.Version version = Admin.Version;
			return version.Major;
		}

		/// <summary>
		/// This method returns the path based on the request type:
		/// 1) If request is for Foldername (type ==100), it gets the folder name following the separator.
		/// 2) If request is for Folder's Complete path (type==102), it gets the path together with the sub folders following the separator.
		/// 3) Otherwise it gets the path preceding the separator.
		/// </summary>
		/// <param name="strFolderNameCombo"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		protected string GetFolderNameOrTitleFromPath(string strFolderNameCombo, int type)
		{
			// There is a problem with storing \ and / characters in SharePoint List Title for some reason. SharePoint automatically 
			// replaces it with _ (underscore). This gives us problem while restoring the folder back to permanent location in sharepoint.
			// As a work-around what we do here is replacing those characters with a  certain array of chars while backing up. While restoring
			// we do the reverse. This causes problem for really weird title names. but nevermind we are posting a note that we do not support 
			// \, /, :,* symbols in Folder names while backing up documents for sharepoint server.
			System.Text.Encoding enc = System.Text.Encoding.ASCII;
			char[] sepCharArray = new char[enc.GetCharCount(m_sepNameTitleBytes, 0, m_sepNameTitleBytes.Length)];
			enc.GetChars(m_sepNameTitleBytes, 0, m_sepNameTitleBytes.Length, sepCharArray, 0); 
			string  strNameTitleSepVal = new string(sepCharArray);
			byte[] arrbyte1 = {0x11};
			char[] charArrReplaceWith = new  char[enc.GetCharCount(arrbyte1, 0, arrbyte1.Length)];
			enc.GetChars(arrbyte1, 0, arrbyte1.Length, charArrReplaceWith, 0); 
			string  strCharReplaceWith = new string(charArrReplaceWith);
			byte[] arrbyte2 = {0x0F};
			char[] charArrReplace = new  char[enc.GetCharCount(arrbyte2, 0, arrbyte2.Length)];
			enc.GetChars(arrbyte2, 0, arrbyte2.Length, charArrReplace, 0); 
			string  strCharReplace = new string(charArrReplace);
			int sepIndex;
			string path;
			string strNameTitleSeparatedValues;
			string folderName;
			// The last separator is used, so a title that itself holds the separator splits at the
			// final occurrence and everything before it counts as the title part.
			sepIndex = strFolderNameCombo.LastIndexOf(strNameTitleSepVal);
            
			// Input with no separator is a plain folder name and is returned unchanged for every
			// request type.
			if (sepIndex >-1)
			{
				try
				{
					path = strFolderNameCombo.Substring(0,sepIndex);				
					sepIndex +=1;
					strNameTitleSeparatedValues = strFolderNameCombo.Substring(sepIndex);
					int index = strNameTitleSeparatedValues.IndexOf("\\");
					if (index == -1)
					{
						index = strNameTitleSeparatedValues.IndexOf("/");
					}
					if (index > -1) // means it has a either forward or backward slash, meaning a folder which is below one level to document Library Level 
					{						
						// This concatenation rebuilds the whole name part, sub-folders included,
						// so type 100 returns "B\C" for "A<sep>B\C", not just "B".
						folderName = strNameTitleSeparatedValues.Substring(0,index) + strNameTitleSeparatedValues.Substring(index);
						if (type == 102) // request is for the Complete path of the folder
							{
								path += strNameTitleSeparatedValues.Substring(index);
								path = path.Replace(strCharReplaceWith, "\\");
								path = path.Replace(strCharReplace, "/");
								return path;
							}
					}
					else
					{
						// With no sub-folders, type 102 returns only the restored title part.
						if (type == 102)
						{
							path = path.Replace(strCharReplaceWith, "\\");
							path = path.Replace(strCharReplace, "/");
							return path;
						}
						else
							folderName = strNameTitleSeparatedValues;
					}
				}
				catch(Exception)
				{
						// Any failure while splitting falls back to the untouched input, so
						// callers always get a string.
						return strFolderNameCombo;
				}
			}
			else
			{
				return strFolderNameCombo;
			}

			if (type == PDBStruct.URLFolderType.eSPFolder)
			{
				return folderName;
			}
			else
			{
				path = path.Replace(strCharReplaceWith, "\\");
				path = path.Replace(strCharReplace, "/");
				return path;
			}
		}


		/// <summary>
		/// This method returns all the folders in the complete path by combining them with special characters
		/// This method is particularly required for case when Title for a particular folder is different.
		/// EX - donm/blah is the absolute directory within the document library. 
		/// Case - I: Where property title is set to "This/is/backup/dir" and Name Property of the Folder object is "donm" 
		/// Case - II: Where Property title is set to "This/is/backup/dir" and Name Property of the Folder object is "blah" 
		/// In both case even though the name of the folder is different, Title Property for the folder object is same 
		/// Issue - Title Property Value as a whole can not be used to create the sub folders in the document library. 
		/// As it has many invalid characters for which could not find a workaround
		/// Resolution - This method resolves the issue by using a special string as the seperator (between Title and Name Properties
		/// ex - ThisIsTitleName14isNameInCaseI
		/// ex - ThisIsTitleName14isNameInCaseII
		/// where In second ex 14 is the special Char used to seperate values.
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		protected string GetFolderPathCombo(SPList list)
		{
			// There is a problem with storing \ and / characters in SharePoint List Title for some reason. SharePoint automatically 
			// replaces it with _ (underscore). This gives us problem while restoring the folder back to permanent location in sharepoint.
			// As a work-around what we do here is replacing those characters with a  certain array of chars while backing up. While restoring
			// we do the reverse. This causes problem for really weird title names. but nevermind we are posting a note that we do not support 
			// \, /, :,* symbols in Folder names while backing up documents for sharepoint server.
			//WARNING - please check other functions in this class if u change the value in sepCharary variable - there is a corelation between this and other funcs
			System.Text.Encoding enc = System.Text.Encoding.ASCII;
			char[] sepChar = new char[enc.GetCharCount(m_sepNameTitleBytes, 0, m_sepNameTitleBytes.Length)];
			enc.GetChars(m_sepNameTitleBytes, 0, m_sepNameTitleBytes.Length, sepChar, 0); 
			string  strNameTitleSepVal = new string(sepChar);
			byte[] arrbyte1 = {0x11};
			char[] charArrReplaceWith = new  char[enc.GetCharCount(arrbyte1, 0, arrbyte1.Length)];
			enc.GetChars(arrbyte1, 0, arrbyte1.Length, charArrReplaceWith, 0); 
			string  strCharReplaceWith = new string(charArrReplaceWith);
			byte[] arrbyte2 = {0x0F};
			char[] charArrReplace = new  char[enc.GetCharCount(arrbyte2, 0, arrbyte2.Length)];
			enc.GetChars(arrbyte2, 0, arrbyte2.Length, charArrReplace, 0); 
			string  strCharReplace = new string(charArrReplace);

			// The comparison ignores case, so a library whose title differs from its root folder
			// name only by case is stored as the bare folder name with no separator.
			if (list.Title.ToLower() != list.RootFolder.Name.ToLower())
			{
				//there is a title and name difference
				string strTitle = list.Title;
				strTitle = strTitle.Replace("/",strCharReplace);
				strTitle = strTitle.Replace("\\",strCharReplaceWith);
				// The combined form is title, then separator, then root folder name. The split
				// side relies on the last separator to find the name.
				return string.Format("{0}{1}{2}", strTitle, strNameTitleSepVal, list.RootFolder.Name);
			}
			else
			{
				return list.RootFolder.Name;
			}
		}

		/// <summary>
		/// Method returns the fields relating to all built in alerts for SharePoint
		/// </summary>
		/// <param name="errExceptionMsg"></param>
		/// <param name="xmlDataString"></param>
		/// <param name="list"></param>
		/// <param name="listType"></param>
		/// <param name="alertType"></param>
		/// <returns></returns>
		protected virtual int GetAlerts(ref string errExceptionMsg, ref string xmlDataString, SPList list, int listType, int alertType)
		{
			int nCount = 0;

			EvEventLogger.Instance.DebugLvl(4, "GetAlerts", "Backing up Alerts..");

			if ( m_bBackupAlerts )
			{
				try
				{
					// All alerts of the parent web are scanned, and each one is filtered against
					// this list or the current document. Any other alertType value keeps every
					// alert.
					SPAlertCollection Alerts = list.ParentWeb.Alerts;

					string TempStr;

					foreach(SPAlert Alert in Alerts)
					{
						if ( alertType == 1000 )
						{
							// List Alerts
							if ( Alert.AlertType != SPAlertType.List || Alert.List.Title.ToLower() != list.Title.ToLower() )
							{
								//List is not correct type, process the next alert
								continue;
							}							
						}
						else if ( alertType == 1001 )
						{
							// Document Alerts
							if ( Alert.AlertType != SPAlertType.Item || Alert.Item.File == null || Alert.Item.File.Url != m_spFile.Url )
							{
								// The Alert is not a Doc Alert or associated with the document we are backing up.
								continue;
							}
							
						}

						// The element names carry a running index, for example ListAlert_0_Type,
						// ListAlert_1_Type, so that restore can read them back by position. The
						// total written at the end tells it how many to read.
						if ( alertType == 1000 )
							TempStr = string.Format("<ListAlert_{0}_Type>{1}</ListAlert_{2}_Type>", nCount, Alert.AlertType.ToString(), nCount);
						else
							TempStr = string.Format("<DocAlert_{0}_Type>{1}</DocAlert_{2}_Type>", nCount, Alert.AlertType.ToString(), nCount);

						// Titles and login names are HTML-encoded because they end up as element
						// text. Type, frequency and event type are enum names and are written as
						// they are.
						xmlDataString = xmlDataString + TempStr;

						
						if ( alertType == 1000 )
							TempStr = string.Format("<ListAlert_{0}_Title>{1}</ListAlert_{2}_Title>", nCount, SPEncode.HtmlEncode(Alert.Title), nCount);
						else
							TempStr = string.Format("<DocAlert_{0}_Title>{1}</DocAlert_{2}_Title>", nCount, SPEncode.HtmlEncode(Alert.Title), nCount);

						xmlDataString = xmlDataString + TempStr;

						if ( alertType == 1000 )
							TempStr = string.Format("<ListAlert_{0}_Frequency>{1}</ListAlert_{2}_Frequency>", nCount, Alert.AlertFrequency.ToString(), nCount);
						else
							TempStr = string.Format("<DocAlert_{0}_Frequency>{1}</DocAlert_{2}_Frequency>", nCount, Alert.AlertFrequency.ToString(), nCount);

						xmlDataString = xmlDataString + TempStr;

						if ( alertType == 1000 )
							TempStr = string.Format("<ListAlert_{0}_EventType>{1}</ListAlert_{2}_EventType>", nCount, Alert.EventType.ToString(), nCount);
						else
							TempStr = string.Format("<DocAlert_{0}_EventType>{1}</DocAlert_{2}_EventType>", nCount, Alert.EventType.ToString(), nCount);

						xmlDataString = xmlDataString + TempStr;						

						if ( alertType == 1000 )
							TempStr = string.Format("<ListAlert_{0}_LoginName>{1}</ListAlert_{2}_LoginName>", nCount, SPEncode.HtmlEncode(Alert.User.LoginName), nCount);
						else
							TempStr = string.Format("<DocAlert_{0}_LoginName>{1}</DocAlert_{2}_LoginName>", nCount, SPEncode.HtmlEncode(Alert.User.LoginName), nCount);

						xmlDataString = xmlDataString + TempStr;

						++nCount;
					}
					
					if ( alertType == 1000 )
						xmlDataString = xmlDataString + string.Format("<TotalListAlerts>{0}</TotalListAlerts>", nCount);
					else
						xmlDataString = xmlDataString + string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", nCount);
				}
				catch( Exception )
				{
					// On failure, the total reflects only the alerts written before the error, so
					// the output stays consistent with the partial entries.
					if ( alertType == 1000 )
						xmlDataString = xmlDataString + string.Format("<TotalListAlerts>{0}</TotalListAlerts>", nCount);
					else
						xmlDataString = xmlDataString + string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", nCount);
					return -1;
				}
			}
			else
			{
				// With alert backup off, a zero total is still written, so restore always finds a
				// total element.
				if ( alertType == 1000 )
					xmlDataString = xmlDataString + string.Format("<TotalListAlerts>{0}</TotalListAlerts>", nCount);
				else
					xmlDataString = xmlDataString + string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", nCount);
			}
			return 0;
		}

		/// <summary>
		/// Description: Return the details of users of a web.
		/// Caller: GetBackupData
		/// </summary>
		/// <param name="xmlDataString">string in which the query result is stored.</param>
		/// <returns>
		/// 0 if user queries produced valid result,
		/// -1 otherwise.
		/// </returns>
		private int GetWebUsers(ref string errExceptionMsg, ref StringBuilder xmlDataString)
		{
			try
			{
				string label = null;
				int userCount = 0;
				SPUserCollection users = m_spWeb.AllUsers;
				// The index forms part of each element name, for example User_0_LoginName, and
				// TotalUsers at the end gives the count to read back.
				foreach (SPUser user in users)
				{
					//user logonname
					label = user.LoginName;
					xmlDataString.AppendFormat("<User_{0}_LoginName>{1}</User_{2}_LoginName>", userCount, SPEncode.HtmlEncode(label), userCount);

					//user email
					label = user.Email;
					xmlDataString.AppendFormat("<User_{0}_Email>{1}</User_{2}_Email>", userCount, SPEncode.HtmlEncode(label), userCount);

					label = user.Name;
					xmlDataString.AppendFormat("<User_{0}_Name>{1}</User_{2}_Name>", userCount, SPEncode.HtmlEncode(label), userCount);

					label = user.Notes;
					xmlDataString.AppendFormat("<User_{0}_Notes>{1}</User_{2}_Notes>", userCount, SPEncode.HtmlEncode(label), userCount);

					int nRoles = 0;

					SPRoleCollection usersRole = user.Roles;
					foreach(SPRole role in usersRole)
					{
						// Role names are encoded in the same way as the user fields above.
						xmlDataString.AppendFormat("<User_{0}_RoleType_{1}>{2}</User_{3}_RoleType_{4}>", userCount, nRoles, SPEncode.HtmlEncode(role.Name), userCount, nRoles );
						++nRoles;
					}

					// The role count is written per user, so restore knows how many RoleType
					// entries belong to each user index.
					xmlDataString.AppendFormat("<Total_User_{0}_RoleTypes>{1}</Total_User_{2}_RoleTypes>", userCount, nRoles, userCount);
					++userCount;
				}
				xmlDataString.AppendFormat("<TotalUsers>{0}</TotalUsers>", userCount);
			}
			catch(Exception ex)
			{
				errExceptionMsg = ex.ToString();
				return -1;
			}
			return 0;
		}
		#endregion
		
	}
	#endregion
}
