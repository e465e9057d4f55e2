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
	public class CSPDocOfflineV2 : ISPOffline
	{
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
		protected long m_nJobId = 0;
		protected int m_nDebugLevel = 0;
		protected string m_sSQLServerInstance = "";
		protected string m_sConfigDB = "";
		protected string m_sMachineName = Environment.MachineName;

		public CSPDocOfflineV2()
		{
		}

		public virtual int GetSPVersion()
		{
			return 2;
		}

		public string GetSQLServerInstance() { return m_sSQLServerInstance; }
		public string GetConfigDB() { return m_sConfigDB; }
		public string GetMachineName() { return m_sMachineName; }

		protected virtual void GetSectionName(ref String sSection)
		{
			sSection = "CvSPInfo2003";
		}

		// false leaves the list out of the browse
		protected virtual bool FilterList(string sListTitle, CvSPListTemplateType listTemplate)
		{
			return true;
		}

		// the full url of a virtual server given by its server relative url
		protected virtual bool GetVirtualServer(string sURL, out string sURL_Name, out string sErrException)
		{
			sURL_Name = sURL;
			sErrException = "";
			return true;
		}

		// the urls of all virtual servers of the farm
		protected virtual int GetAllVirtualServers(ref string errExceptionMsg, ref ArrayList arrServers)
		{
			string sError;
			List<CvSPVirtualServer> servers;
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
			errExceptionMsg = "No item " + sFileName;
			return -1;
		}

		// the galleries (catalogs) that are walked like lists
		protected virtual bool IsSupportedGallery(CvSPListTemplateType iType)
		{
			return false;
		}

		protected virtual bool InitializeDirectDipEnv(out string sError)
		{
			return CInitSQLServer.InitializeSQLServerConnection(m_sSQLServerInstance, out sError);
		}

		// 11 for a 2003 config database, 12 for 2007, -1 when it cannot be read
		public int GetOfflineDBVersion(string sErrorMsg, string sSQLServerInstance, string sConfigDB)
		{
			int iVersion;
			string sError;
			if (!CInitSQLServer.CheckSPDBVersion(sSQLServerInstance, sConfigDB, out iVersion, out sError))
				return -1;
			return iVersion;
		}

		public int Initialize(ref string errExceptionMsg, string sAgentDirectory, string sBaseDirectory, string sInstance, string sAppName,
			int nAppType, long nJobId, int nDebugLevel, bool bBackupAllVersions, string sSQLServerInstance, string sConfigDB, bool bRestoreToFS)
		{
			m_sSQLServerInstance = sSQLServerInstance;
			m_sConfigDB = sConfigDB;
			m_bRestoreToFS = bRestoreToFS;
			m_bUseOffline = true;
			return Initialize(ref errExceptionMsg, sAgentDirectory, sBaseDirectory, sInstance, sAppName, nAppType, nJobId, nDebugLevel, bBackupAllVersions);
		}

		public int Initialize(ref string errExceptionMsg, string sAgentDirectory, string sBaseDirectory, string sInstance, string sAppName,
			int nAppType, long nJobId, int nDebugLevel, bool bBackupAllVersions)
		{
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
			int retCode = GetBrowseArray(ref errExceptionMsg, ref names, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath, false);
			if (retCode != 0)
				return retCode;
			if (filename == null || filename.Length == 0)
				GetTempFileName(ref errExceptionMsg, ref filename, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath);
			using (StreamWriter sw = new StreamWriter(filename, false, Encoding.UTF8))
			{
				foreach (object o in names)
					sw.WriteLine(o.ToString());
			}
			return 0;
		}

		protected int GetBrowseArray(ref string errExceptionMsg, ref ArrayList arrNames, string sVirtualServerUrl, string sSiteUrl,
			string sWebUrl, string sFolderPath, bool bTitles)
		{
			string sError = "";
			try
			{
				if (IsEmpty(sVirtualServerUrl))
				{
					List<CvSPVirtualServer> servers;
					if (!CvSPVirtualServer.GetVirtualServers(m_sConfigDB, null, out servers, out sError))
						throw new Exception(sError);
					if (servers != null)
						foreach (CvSPVirtualServer vs in servers)
							arrNames.Add(vs.GetFullUrl());
					return 0;
				}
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
				if (!web.GetList(GetFolderNameOrTitleFromPath(sFolderPath, 0), out list))
					throw new Exception(web.GetError());
				if (filename == null || filename.Length == 0)
					GetTempFileName(ref errExceptionMsg, ref filename, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath);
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
			string[] parts = (sFolderPath ?? "").Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (nPart == 0)
				return parts.Length > 0 ? parts[0] : "";
			return parts.Length > 1 ? String.Join("/", parts, 1, parts.Length - 1) : "";
		}

		public int GetTimeInfo(ref string errExceptionMsg, ref DateTime modifyTime, string sVirtualServerUrl, string sSiteUrl,
			string sWebUrl, string sFolderPathCombo, string sFileName)
		{
			try
			{
				CvSPListItem item = GetItem(sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPathCombo, sFileName);
				modifyTime = item.m_dtTimeLastModified;
				return 0;
			}
			catch (Exception e)
			{
				errExceptionMsg = e.Message;
				return -1;
			}
		}

		// writes the file's content under sDestinationLocation
		public int Restore(ref string sError, ref long nFileSize, bool bRestoreContainsFolders, string sDestinationLocation, string sVSURL,
			string sSiteURL, string sWebURL, string sFolderURL, string sFileURL)
		{
			try
			{
				CvSPListItem item = GetItem(sVSURL, sSiteURL, sWebURL, sFolderURL, sFileURL);
				CvSPFile file = item.GetFile();
				byte[] content = null;
				if (file == null || !file.GetFileContent(ref content))
					throw new Exception(file == null ? "No file for " + item.m_sLeafName : file.GetError());
				string sTarget = bRestoreContainsFolders ? Path.Combine(sDestinationLocation, (sFolderURL ?? "").TrimStart('/', '\\')) : sDestinationLocation;
				Directory.CreateDirectory(sTarget);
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
			if (!web.GetList(GetFolderNameOrTitleFromPath(sFolderPathCombo, 0), out list) || list == null)
				throw new Exception(web.GetError());
			CvSPListItem item = list.GetListItem(sFileName);
			if (item == null)
				throw new Exception(list.GetError());
			return item;
		}

		static bool IsEmpty(string s)
		{
			return s == null || s.Length == 0;
		}
	}
}
