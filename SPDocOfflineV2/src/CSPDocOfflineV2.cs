// SPDocOfflineV2.cs : the offline reader of a document server's databases (ISPOffline), and the base of the
// DirectDip engines. It walks virtual server / site / web / list / folder straight from the config and content
// databases through SPDirectDip, and writes what it finds to the browse files the agent reads.

using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using SPDirectDip;
using SPDirectDipInterfaces;

namespace SPDocOfflineV2
{
	/// <summary>
	/// Each public entry point (Initialize, GetBrowseInfo, GetFileList, GetTimeInfo, Restore) opens
	/// the virtual server again from the config database through SPDirectDip. The protected virtual
	/// hooks let derived engines change the version, the ini section, list filtering, virtual
	/// server listing and list-item handling.
	/// </summary>
	public class CSPDocOfflineV2 : ISPOffline
	{
		/// <summary>
		/// Only the overload of Initialize that takes a SQL instance sets m_bUseOffline to true.
		/// </summary>
		protected bool m_bUseOffline = false;
		protected bool m_bBackupAllVersions = false;
		protected bool m_bRestoreToFS = false;
		protected bool m_bOfflineRestore = false;
		// separates name, version and guid in a file list line
		protected string m_sAsciiSepFileNameVersionString = "\u0012";
		protected string m_sAgentDirectory = "";
		protected string m_sBaseDirectory = "";
		protected string m_sSubClientDirectory = "";
		protected string m_sInstance = "";
		protected string m_sAppName = "";
		protected int m_nAppType = 0;
		/// <summary>
		/// m_nJobId becomes part of the generated browse file name in GetTempFileName.
		/// </summary>
		protected long m_nJobId = 0;
		protected int m_nDebugLevel = 0;
		protected string m_sSQLServerInstance = "";
		protected string m_sConfigDB = "";
		protected string m_sMachineName = Environment.MachineName;
		protected bool m_bBackupAlerts = false;
		protected int m_nFileSequence = 0;
		protected int m_nVersion = 0;
		// where the last GetTimeInfo put the job: the object BackupFolder / BackupItem write next
		protected CvSPVirtualServer m_CvSPVirtualServer = null;
		protected CvSPSite m_CvSPSite = null;
		protected CvSPWeb m_CvSPWeb = null;
		/// <summary>
		/// m_otherList is set by GetTimeInfo after a list lookup, or by GetView on success.
		/// IsDocumentLibrary and the item lookups read it.
		/// </summary>
		protected CvSPList m_otherList = null;
		protected int m_currentListType = 0;
		protected CvSPView m_CvSPView = null;
		protected CvSPListItem m_OtherListItem = null;
		/// <summary>
		/// GetTimeInfo resets m_CvSPListItemVersion to null on each call, so it is non-null only
		/// when the last call found an older version.
		/// </summary>
		protected CvSPListItem m_CvSPListItemVersion = null;
		protected CvSPFile m_CvSPFile = null;
		/// <summary>
		/// m_sFolderPath holds the folder path with backslashes turned into forward slashes.
		/// </summary>
		protected string m_sFolderPath = "";
		/// <summary>
		/// GetTimeInfo clears these flags at the start of each call, so they describe only the most
		/// recent call.
		/// </summary>
		protected bool m_bIsWeb = false;
		protected bool m_bIsView = false;
		protected bool m_bIsOtherList = false;
		protected bool m_bIsWebMetaDataFilesFolder = false;
		protected bool m_bIsDocFromVersionHistory = false;

		public CSPDocOfflineV2()
		{
		}

		/// <summary>
		/// Derived engines override the version number; BackupWebMetaDataFolder writes it into the
		/// folder record.
		/// </summary>
		public virtual int GetSPVersion()
		{
			return 2;
		}

		public string GetSQLServerInstance() { return m_sSQLServerInstance; }
		public string GetConfigDB() { return m_sConfigDB; }
		public string GetMachineName() { return m_sMachineName; }

		/// <summary>
		/// This is the ini section that SetConfigurationEnv reads; derived engines return their own
		/// section name.
		/// </summary>
		protected virtual void GetSectionName(ref String sSection)
		{
			sSection = "CvSPInfo2003";
		}

		// false leaves the list out of the browse
		protected virtual bool FilterList(string sListTitle, CvSPListTemplateType listTemplate)
		{
			// By default every list is kept.
			return true;
		}

		// the full url of a virtual server given by its server relative url
		protected virtual bool GetVirtualServer(string sURL, out string sURL_Name, out string sErrException)
		{
			// By default the URL is returned unchanged and the call never fails.
			sURL_Name = sURL;
			sErrException = "";
			return true;
		}

		// the urls of all virtual servers of the farm
		protected virtual int GetAllVirtualServers(ref string errExceptionMsg, ref ArrayList arrServers)
		{
			string sError;
			List<CvSPVirtualServer> servers;
			// On failure the error text goes to errExceptionMsg and the result is -1. A null
			// server list counts as zero servers. The full URLs are appended after any entries
			// already in arrServers.
			if (!CvSPVirtualServer.GetVirtualServers(m_sConfigDB, null, out servers, out sError))
			{
				errExceptionMsg = sError;
				return -1;
			}
			if (servers != null)
				foreach (CvSPVirtualServer vs in servers)
					arrServers.Add(vs.GetFullUrl());
			return 0;
		}

		// the time of an item of the list other than a document library (m_otherList), found by its name
		protected virtual int GetTimeInfoForListItem(ref string errExceptionMsg, ref DateTime modifyTime, string sFileName)
		{
			// By default every item fails with -1; derived engines override this to read lists
			// that are not libraries.
			errExceptionMsg = "No item " + sFileName;
			return -1;
		}

		// the galleries (catalogs) that are walked like lists
		protected virtual bool IsSupportedGallery(CvSPListTemplateType iType)
		{
			// By default no gallery counts as supported, so IsDocumentLibrary's base-type test
			// treats every library-based list as a library.
			return false;
		}

		protected virtual bool InitializeDirectDipEnv(out string sError)
		{
			// The connection reads m_sSQLServerInstance, so that field must be set before
			// Initialize calls this method.
			return CInitSQLServer.InitializeSQLServerConnection(m_sSQLServerInstance, out sError);
		}

		// 11 for a 2003 config database, 12 for 2007, -1 when it cannot be read
		public int GetOfflineDBVersion(string sErrorMsg, string sSQLServerInstance, string sConfigDB)
		{
			int iVersion;
			string sError;
			// When the check fails the result is -1; the check's error text stays local.
			if (!CInitSQLServer.CheckSPDBVersion(sSQLServerInstance, sConfigDB, out iVersion, out sError))
				return -1;
			return iVersion;
		}

		public int Initialize(ref string errExceptionMsg, string sAgentDirectory, string sBaseDirectory, string sInstance, string sAppName,
			int nAppType, long nJobId, int nDebugLevel, bool bBackupAllVersions, string sSQLServerInstance, string sConfigDB, bool bRestoreToFS)
		{
			// These fields are set before delegating because the nine-parameter overload calls
			// InitializeDirectDipEnv, which reads m_sSQLServerInstance.
			m_sSQLServerInstance = sSQLServerInstance;
			m_sConfigDB = sConfigDB;
			m_bRestoreToFS = bRestoreToFS;
			m_bUseOffline = true;
			return Initialize(ref errExceptionMsg, sAgentDirectory, sBaseDirectory, sInstance, sAppName, nAppType, nJobId, nDebugLevel, bBackupAllVersions);
		}

		public int Initialize(ref string errExceptionMsg, string sAgentDirectory, string sBaseDirectory, string sInstance, string sAppName,
			int nAppType, long nJobId, int nDebugLevel, bool bBackupAllVersions)
		{
			// The job settings are stored before connecting, so they stay set even when the
			// connection fails and -1 is returned.
			m_sAgentDirectory = sAgentDirectory;
			m_sBaseDirectory = sBaseDirectory;
			m_sInstance = sInstance;
			m_sAppName = sAppName;
			m_nAppType = nAppType;
			m_nJobId = nJobId;
			m_nDebugLevel = nDebugLevel;
			m_bBackupAllVersions = bBackupAllVersions;
			string sError;
			if (!InitializeDirectDipEnv(out sError))
			{
				errExceptionMsg = sError;
				return -1;
			}
			return 0;
		}

		// reads CvSPSQLInstance and CvSPSQLConfigDb from the section of the ini file the helper wrote
		protected bool SetConfigurationEnv(string sFile, ref string sError)
		{
			string sSection = "";
			GetSectionName(ref sSection);
			if (!File.Exists(sFile))
			{
				sError = "Configuration file " + sFile + " not found";
				return false;
			}
			bool bInSection = false;
			// Each line is trimmed, and a line starting with [ switches bInSection; the section
			// name is compared without case. Keys are matched with case, and only inside the
			// section, with no spaces around =. If a key appears twice, the later value wins. For
			// example, CvSPSQLInstance=HOST\INST sets m_sSQLServerInstance to HOST\INST, and
			// CvSPClientName replaces the machine name.
			foreach (string sLine in File.ReadAllLines(sFile))
			{
				string s = sLine.Trim();
				if (s.StartsWith("["))
					bInSection = string.Compare(s, "[" + sSection + "]", true) == 0;
				else if (bInSection && s.StartsWith("CvSPSQLInstance="))
					m_sSQLServerInstance = s.Substring("CvSPSQLInstance=".Length);
				else if (bInSection && s.StartsWith("CvSPSQLConfigDb="))
					m_sConfigDB = s.Substring("CvSPSQLConfigDb=".Length);
				else if (bInSection && s.StartsWith("CvSPClientName="))
					m_sMachineName = s.Substring("CvSPClientName=".Length);
			}
			// A key the file lacks keeps its earlier value, so an instance or database already set
			// by Initialize passes this check.
			if (m_sSQLServerInstance.Length == 0 || m_sConfigDB.Length == 0)
			{
				sError = "No SQL instance or config database in section " + sSection + " of " + sFile;
				return false;
			}
			return CInitSQLServer.InitializeSQLServerConnection(m_sSQLServerInstance, out sError);
		}

		public void SetOfflineRestore()
		{
			m_bOfflineRestore = true;
		}

		public int GetVirtualServers(ref string errExceptionMsg, ref string filename)
		{
			// Passing null for all four URLs makes GetBrowseArray list the virtual servers.
			return GetBrowseInfo(ref errExceptionMsg, ref filename, null, null, null, null);
		}

		public int GetOffLineBrowseInfo(ref string errExceptionMsg, ref string filename, string sVirtualServerURL, string sSiteURL,
			string sWebURL, string sFolderPath, long nSessionId)
		{
			return GetBrowseInfo(ref errExceptionMsg, ref filename, sVirtualServerURL, sSiteURL, sWebURL, sFolderPath);
		}

		// one name a line: the virtual servers, the sites of a virtual server, the webs of a site, or the lists of a web
		public int GetBrowseInfo(ref string errExceptionMsg, ref string filename, string sVirtualServerUrl, string sSiteUrl,
			string sWebUrl, string sFolderPath)
		{
			ArrayList names = new ArrayList();
			// The names are gathered first, so a failed lookup returns before any file is created.
			// An empty filename gets a generated name, which goes back to the caller through ref.
			int retCode = GetBrowseArray(ref errExceptionMsg, ref names, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath, false);
			if (retCode != 0)
				return retCode;
			if (filename == null || filename.Length == 0)
				GetTempFileName(ref errExceptionMsg, ref filename, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath);
			// Append is false, so an existing file is overwritten. Encoding.UTF8 writes a byte
			// order mark first.
			using (StreamWriter sw = new StreamWriter(filename, false, Encoding.UTF8))
			{
				foreach (object o in names)
					sw.WriteLine(o.ToString());
			}
			return 0;
		}

		/// <summary>
		/// The first empty URL picks the level to list. With no virtual server it lists all virtual
		/// servers. With a server but no site it lists the server's sites. With a site but no web
		/// it lists the root web and then its sub webs, so two sub webs give three lines. With a
		/// web it lists the lists that FilterList keeps, by title or URL depending on bTitles.
		/// Exceptions become -1 with their message.
		/// </summary>
		protected int GetBrowseArray(ref string errExceptionMsg, ref ArrayList arrNames, string sVirtualServerUrl, string sSiteUrl,
			string sWebUrl, string sFolderPath, bool bTitles)
		{
			string sError = "";
			try
			{
				if (IsEmpty(sVirtualServerUrl))
					return GetAllVirtualServers(ref errExceptionMsg, ref arrNames);
				// GetVirtualServer can rewrite the URL into the same variable, so the server is
				// opened with the full URL.
				if (!GetVirtualServer(sVirtualServerUrl, out sVirtualServerUrl, out sError))
					throw new Exception(sError);
				CvSPVirtualServer server = new CvSPVirtualServer(m_sConfigDB, sVirtualServerUrl, m_sMachineName);
				if (!server.PopulateVirtualServer())
					throw new Exception(server.GetError());
				if (IsEmpty(sSiteUrl))
				{
					List<CvSPSite> sites;
					if (!server.GetSites(out sites))
						throw new Exception(server.GetError());
					if (sites != null)
						foreach (CvSPSite site in sites)
							arrNames.Add(site.m_sFullUrl);
					return 0;
				}
				CvSPWeb web = GetWeb(server, sSiteUrl, sWebUrl);
				// With sWebUrl empty, GetWeb opened the web at the site's own URL.
				if (IsEmpty(sWebUrl))
				{
					List<CvSPWeb> webs;
					if (!web.GetSubWebs(out webs))
						throw new Exception(web.GetError());
					arrNames.Add(web.m_sFullUrl);
					if (webs != null)
						foreach (CvSPWeb subWeb in webs)
							arrNames.Add(subWeb.m_sFullUrl);
					return 0;
				}
				List<CvSPList> lists;
				if (!web.GetLists(out lists))
					throw new Exception(web.GetError());
				if (lists != null)
					foreach (CvSPList list in lists)
						if (FilterList(list.m_sTitle, (CvSPListTemplateType)list.m_nServerTemplate))
							arrNames.Add(bTitles ? list.m_sTitle : list.m_sUrl);
				return 0;
			}
			catch (Exception e)
			{
				errExceptionMsg = e.Message;
				return -1;
			}
		}

		// one line per item of the list (or folder) named by sFolderPath
		public int GetFileList(ref string errExceptionMsg, ref string filename, string sVirtualServerUrl, string sSiteUrl,
			string sWebUrl, string sFolderPath)
		{
			CvSPList list = null;
			try
			{
				CvSPVirtualServer server = new CvSPVirtualServer(m_sConfigDB, sVirtualServerUrl, m_sMachineName);
				if (!server.PopulateVirtualServer())
					throw new Exception(server.GetError());
				CvSPWeb web = GetWeb(server, sSiteUrl, sWebUrl);
				// Only the first segment of sFolderPath names the list.
				if (!web.GetList(GetFolderNameOrTitleFromPath(sFolderPath, 0), out list))
					throw new Exception(web.GetError());
				if (filename == null || filename.Length == 0)
					GetTempFileName(ref errExceptionMsg, ref filename, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath);
				// The file is truncated before GetFilesInList appends to it, so a failure after
				// this point leaves an empty file.
				File.WriteAllText(filename, "");
				return GetFilesInList(ref errExceptionMsg, ref filename, list, sFolderPath);
			}
			catch (Exception e)
			{
				errExceptionMsg = e.Message;
				return -1;
			}
		}

		protected virtual int GetFilesInList(ref string errExceptionMsg, ref string filename, CvSPList parentList, string sFolderPathCombo)
		{
			CvSPFolder folderInfo = null;
			// Any nPart other than 0 returns the path below the list; 101 is simply such a value.
			if (GetListFolder(ref errExceptionMsg, parentList, GetFolderNameOrTitleFromPath(sFolderPathCombo, 101), ref folderInfo) == -1)
				return -1;
			List<CvSPListItem> items;
			if (!folderInfo.GetListItems(out items))
			{
				errExceptionMsg = folderInfo.GetError();
				return -1;
			}
			using (StreamWriter sw = new StreamWriter(filename, true, Encoding.UTF8))
			{
				if (items != null)
					foreach (CvSPListItem item in items)
						sw.WriteLine(String.Format("{0}{1}-1{2}{3}", item.m_sLeafName, m_sAsciiSepFileNameVersionString, m_sAsciiSepFileNameVersionString, item.m_gItemGuid));
			}
			return 0;
		}

		// the list's root folder, or its sub folder of the given url; returns the depth of the path, -1 on failure
		protected int GetListFolder(ref string errExceptionMsg, CvSPList parentList, string sFolderUrl, ref CvSPFolder folderInfo)
		{
			if (IsEmpty(sFolderUrl))
			{
				folderInfo = parentList.GetListAsFolder();
				if (folderInfo == null)
				{
					errExceptionMsg = parentList.GetError();
					return -1;
				}
				return 0;
			}
			if (!parentList.GetListSubFolder(sFolderUrl, out folderInfo) || folderInfo == null)
			{
				errExceptionMsg = parentList.GetError();
				return -1;
			}
			return sFolderUrl.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Length;
		}

		// a folder path is "list[/folder...]": 0 gives the list's part, any other value the folder path below it
		protected string GetFolderNameOrTitleFromPath(string sFolderPath, int nPart)
		{
			// Both slash kinds split the path, and empty segments are dropped. For example,
			// Docs\A/B gives Docs for part 0 and A/B for any other part, while Docs alone gives an
			// empty string below the list. A null path counts as empty.
			string[] parts = (sFolderPath ?? "").Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (nPart == 0)
				return parts.Length > 0 ? parts[0] : "";
			return parts.Length > 1 ? String.Join("/", parts, 1, parts.Length - 1) : "";
		}

		// puts the job at the object named by the path: the web (no folder, no file), its "WebMetaDataFiles" folder or
		// one of its files, a view ("list\~Views", the view's name), a list or folder (no file), or an item of a list
		public int GetTimeInfo(ref string errExceptionMsg, ref DateTime modifyTime, string sVirtualServerUrl, string sSiteUrl,
			string sWebUrl, string sFolderPathCombo, string sFileName)
		{
			try
			{
				// m_OtherListItem and m_otherList are not cleared here, so they may still hold
				// values from an earlier call.
				m_bIsOtherList = false;
				m_bIsView = false;
				m_bIsWeb = false;
				m_bIsWebMetaDataFilesFolder = false;
				m_bIsDocFromVersionHistory = false;
				m_CvSPListItemVersion = null;
				m_CvSPVirtualServer = new CvSPVirtualServer(m_sConfigDB, sVirtualServerUrl, m_sMachineName);
				if (!m_CvSPVirtualServer.PopulateVirtualServer())
					throw new Exception(m_CvSPVirtualServer.GetError());
				m_CvSPWeb = GetWeb(m_CvSPVirtualServer, sSiteUrl, sWebUrl);
				// The web itself is the target here; modifyTime is left unchanged.
				if (IsEmpty(sFolderPathCombo) && IsEmpty(sFileName))
				{
					m_bIsWeb = true;
					return 0;
				}
				// The folder name must match exactly, with case. Without a file name, the folder
				// itself is the target.
				if (sFolderPathCombo == "WebMetaDataFiles")
				{
					m_bIsWebMetaDataFilesFolder = true;
					if (IsEmpty(sFileName))
						return 0;
					m_OtherListItem = m_CvSPWeb.GetWebMetaDataListItem(sFileName);
					if (m_OtherListItem == null)
						throw new Exception(m_CvSPWeb.GetError());
					modifyTime = m_OtherListItem.m_dtTimeLastModified;
					return 0;
				}
				// The backslashes are converted so that Docs\~Views also matches sListName +
				// "/~Views".
				m_sFolderPath = sFolderPathCombo.Replace('\\', '/');
				string sListName = GetFolderNameOrTitleFromPath(m_sFolderPath, 0);
				if (m_sFolderPath == sListName + "/~Views")
					return GetView(ref errExceptionMsg, ref modifyTime, sListName, sFileName);
				// A list or folder path without a file returns 0 without checking that the list
				// exists, and modifyTime stays unchanged.
				if (IsEmpty(sFileName))
					return 0;
				if (CheckIfListExist(ref errExceptionMsg, sListName, ref m_otherList) != 0)
					return -1;
				m_currentListType = m_otherList.m_nServerTemplate;
				if (IsDocumentLibrary(m_otherList))
					return GetTimeInfoForDocumentLibraryItem(ref errExceptionMsg, ref modifyTime, sFileName);
				return GetTimeInfoForListItem(ref errExceptionMsg, ref modifyTime, sFileName);
			}
			catch (Exception e)
			{
				errExceptionMsg = e.Message;
				return -1;
			}
		}

		// a library's items are backed up as files; the supported galleries, though libraries, as list items
		protected bool IsDocumentLibrary(CvSPList list)
		{
			// The template types listed here are always libraries, even when a derived engine
			// reports them as supported galleries. Other lists are libraries only by base type,
			// and only if they are not supported galleries.
			switch ((CvSPListTemplateType)list.m_nServerTemplate)
			{
				case CvSPListTemplateType.DocumentLibrary:
				case CvSPListTemplateType.PictureLibrary:
				case CvSPListTemplateType.XMLForm:
				case CvSPListTemplateType.WebPageLibrary:
				case CvSPListTemplateType.DataConnectionLibrary:
				case CvSPListTemplateType.ReportLibrary:
				case CvSPListTemplateType.PagesLibrary:
				case CvSPListTemplateType.TransMgmtLib:
				case CvSPListTemplateType.SlideLibrary:
					return true;
			}
			return list.m_nBaseType == (int)CvSPBaseType.DocumentLibrary && !IsSupportedGallery((CvSPListTemplateType)list.m_nServerTemplate);
		}

		// "name" is the current document; "name<sep>version" (all versions backed up) one of its older versions
		protected int GetTimeInfoForDocumentLibraryItem(ref string errExceptionMsg, ref DateTime modifyTime, string sFileName)
		{
			string sVersion = null;
			// The name is split only when all versions are backed up, and at the last separator,
			// so a.docx, sep, 3.0 gives the file a.docx and the version 3.0. Without the flag, the
			// whole string is looked up as a file name.
			int nSep = sFileName.LastIndexOf(m_sAsciiSepFileNameVersionString);
			if (m_bBackupAllVersions && nSep > -1)
			{
				sVersion = sFileName.Substring(nSep + 1);
				sFileName = sFileName.Substring(0, nSep);
			}
			CvSPFolder folder = null;
			if (GetListFolder(ref errExceptionMsg, m_otherList, GetFolderNameOrTitleFromPath(m_sFolderPath, 101), ref folder) == -1)
				return -1;
			m_OtherListItem = folder.GetListItem(sFileName);
			if (m_OtherListItem == null)
			{
				errExceptionMsg = "Cannot find file '" + sFileName + "' in '" + m_sFolderPath + "'. " + folder.GetError();
				return -1;
			}
			// The current item's time is set before the version lookup, so a failed version lookup
			// leaves modifyTime at the current item's time.
			modifyTime = m_OtherListItem.m_dtTimeLastModified;
			if (sVersion == null || sVersion == m_OtherListItem.m_sUIVersionString)
				return 0;
			// The last version whose UI string matches wins.
			List<CvSPListItem> versions = m_OtherListItem.GetVersions();
			if (versions != null)
				foreach (CvSPListItem version in versions)
					if (version.m_sUIVersionString == sVersion)
						m_CvSPListItemVersion = version;
			if (m_CvSPListItemVersion == null)
			{
				errExceptionMsg = string.Format("Cannot find Version ID '{0}' for file '{1}'.", sVersion, sFileName);
				return -1;
			}
			modifyTime = m_CvSPListItemVersion.m_dtTimeLastModified;
			m_bIsDocFromVersionHistory = true;
			return 0;
		}

		// the view of the list named by its name or its guid
		int GetView(ref string errExceptionMsg, ref DateTime modifyTime, string sListName, string sViewName)
		{
			// GetView sets m_otherList only on success and does not touch modifyTime.
			CvSPList list = null;
			if (CheckIfListExist(ref errExceptionMsg, sListName, ref list) != 0)
				return -1;
			List<CvSPView> views;
			if (!list.GetViews(out views))
			{
				errExceptionMsg = list.GetError();
				return -1;
			}
			m_CvSPView = null;
			if (views != null)
				foreach (CvSPView view in views)
					if (view.m_sViewName == sViewName || view.m_gViewGuid.ToString() == sViewName)
						m_CvSPView = view;
			if (m_CvSPView == null)
			{
				errExceptionMsg = "Cannot find view '" + sViewName + "' in list '" + sListName + "'";
				return -1;
			}
			m_otherList = list;
			m_bIsView = true;
			return 0;
		}

		// the list of the current web (m_CvSPWeb) named by its url or title
		protected int CheckIfListExist(ref string errExceptionMsg, string sListName, ref CvSPList list)
		{
			// This reads m_CvSPWeb, so GetTimeInfo must set it first; only the first path segment
			// of sListName is used.
			if (!m_CvSPWeb.GetList(GetFolderNameOrTitleFromPath(sListName, 0), out list) || list == null)
			{
				errExceptionMsg = "List '" + sListName + "' not found in web '" + m_CvSPWeb.m_sFullUrl + "'. " + m_CvSPWeb.GetError();
				return -1;
			}
			return 0;
		}

		// the record of the web's "WebMetaDataFiles" folder: its name and the number of files in it
		protected int BackupWebMetaDataFolder(ref string errExceptionMsg, ref byte[] folderData)
		{
			List<CvSPListItem> items = m_CvSPWeb.GetWebMetaDataListItems();
			// The count is 0 when the item list is null. The string ends with a null character.
			string sMeta = "<FolderMetaData><Type>WebMetaDataFolder</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion><Files>" +
				(items == null ? 0 : items.Count) + "</Files></FolderMetaData>" + '\0';
			// UnicodeEncoding gives UTF-16 little-endian without a byte order mark, so the byte
			// length is twice the character count. BitConverter writes that byte length as 4 bytes
			// in machine order, ahead of the text. For n characters, folderData holds 4 + 2n
			// bytes, and its first four bytes hold 2n.
			byte[] metaDataPrime = new UnicodeEncoding().GetBytes(sMeta);
			byte[] metaDataSize = BitConverter.GetBytes((UInt32)metaDataPrime.Length);
			folderData = new byte[metaDataSize.Length + metaDataPrime.Length];
			metaDataSize.CopyTo(folderData, 0);
			metaDataPrime.CopyTo(folderData, metaDataSize.Length);
			return 0;
		}

		// writes the file's content under sDestinationLocation
		public int Restore(ref string sError, ref long nFileSize, bool bRestoreContainsFolders, string sDestinationLocation, string sVSURL,
			string sSiteURL, string sWebURL, string sFolderURL, string sFileURL)
		{
			try
			{
				// GetItem looks the item up in the list by name, not in a sub folder.
				CvSPListItem item = GetItem(sVSURL, sSiteURL, sWebURL, sFolderURL, sFileURL);
				CvSPFile file = item.GetFile();
				byte[] content = null;
				if (file == null || !file.GetFileContent(ref content))
					throw new Exception(file == null ? "No file for " + item.m_sLeafName : file.GetError());
				// With folders kept, leading slashes are trimmed and the folder URL goes below the
				// destination, so D:\R with /Docs/A gives D:\R\Docs/A. CreateDirectory makes any
				// missing levels.
				string sTarget = bRestoreContainsFolders ? Path.Combine(sDestinationLocation, (sFolderURL ?? "").TrimStart('/', '\\')) : sDestinationLocation;
				Directory.CreateDirectory(sTarget);
				// An existing file is overwritten. Null content gives a zero-byte file, and
				// nFileSize is then 0.
				File.WriteAllBytes(Path.Combine(sTarget, item.m_sLeafName), content ?? new byte[0]);
				nFileSize = content == null ? 0 : content.Length;
				return 0;
			}
			catch (Exception e)
			{
				sError = e.Message;
				return -1;
			}
		}

		// a file in the job's base directory named after the browse request
		protected void GetTempFileName(ref string errExceptionMsg, ref string filename, string sVirtualServerUrl, string sSiteUrl, string sWebUrl, string sFolderPath)
		{
			// The four parts are joined with | and a null part counts as empty. The key's hash, as
			// eight hex digits, makes the name, so job 42 gives SPBrowse_42_ followed by eight hex
			// digits and .txt. Without a base directory, the system temp path is used.
			string sKey = String.Join("|", new string[] { sVirtualServerUrl ?? "", sSiteUrl ?? "", sWebUrl ?? "", sFolderPath ?? "" });
			string sDir = IsEmpty(m_sBaseDirectory) ? Path.GetTempPath() : m_sBaseDirectory;
			filename = Path.Combine(sDir, "SPBrowse_" + m_nJobId + "_" + ((uint)sKey.GetHashCode()).ToString("X8") + ".txt");
		}

		CvSPWeb GetWeb(CvSPVirtualServer server, string sSiteUrl, string sWebUrl)
		{
			CvSPSite site;
			if (!server.GetSite(sSiteUrl, out site) || site == null)
				throw new Exception(server.GetError());
			CvSPWeb web;
			// An empty web URL opens the web at the site's own URL. Failures throw, carrying the
			// server's or site's error text.
			if (!site.GetWeb(IsEmpty(sWebUrl) ? sSiteUrl : sWebUrl, out web) || web == null)
				throw new Exception(site.GetError());
			return web;
		}

		CvSPListItem GetItem(string sVirtualServerUrl, string sSiteUrl, string sWebUrl, string sFolderPathCombo, string sFileName)
		{
			CvSPVirtualServer server = new CvSPVirtualServer(m_sConfigDB, sVirtualServerUrl, m_sMachineName);
			if (!server.PopulateVirtualServer())
				throw new Exception(server.GetError());
			CvSPList list;
			CvSPWeb web = GetWeb(server, sSiteUrl, sWebUrl);
			// Only the list is taken from the folder path; the item is then found by name in the
			// list itself.
			if (!web.GetList(GetFolderNameOrTitleFromPath(sFolderPathCombo, 0), out list) || list == null)
				throw new Exception(web.GetError());
			CvSPListItem item = list.GetListItem(sFileName);
			if (item == null)
				throw new Exception(list.GetError());
			return item;
		}

		static bool IsEmpty(string s)
		{
			// A string of only spaces does not count as empty.
			return s == null || s.Length == 0;
		}
	}
}
