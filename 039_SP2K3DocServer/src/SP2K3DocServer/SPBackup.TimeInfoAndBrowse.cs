/*
 * Resolves modification times for SharePoint objects and builds browse listings of virtual
 * servers, site collections, webs, lists and folders, writing each listing to a temporary file in
 * the agent directory. GetTimeInfo keeps the opened SPSite and SPWeb between calls while the site
 * and web URLs stay the same. It resets its per-item flags, then sends the request to a
 * pseudo-folder branch, a view check, the document library path or the list item path. Those paths
 * leave m_spFile, m_spVersion, m_otherListItem and the flags set for later calls to read.
 * GetBrowseArray picks the browse level from the first empty URL argument, and GetTempFileName
 * names the output file by the same cascade. InitializeDM stores the job settings, builds the
 * name/version separator and creates the DMHandler that the migration and stub methods call.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Administration;
using SPDocInterface;
using FPSEHandler;
using ManagedLogging;
using SP2K3DocServer.DataMigration;
using Microsoft.SharePointPortalServer.WebQueryService;

namespace SP2K3DocServer
{
	public partial class SPBackup : ISPBackup, IDisposable
	{
        /// <summary>
        /// These four constants cast integer template IDs to SPListTemplateType so they can stand
        /// as case labels next to the enum members in GetTimeInfo's switch, which decides which
        /// lists are backed up as files.
        /// </summary>
        private const SPListTemplateType ReportLibraryTemplate = (SPListTemplateType)433;
        private const SPListTemplateType PublishingPagesTemplate = (SPListTemplateType)850;
        private const SPListTemplateType TranslationManagementTemplate = (SPListTemplateType)1300;
        private const SPListTemplateType SlideLibraryTemplate = (SPListTemplateType)2100;

        /*---------Member Functions required to get properties----- --------------*/
        /*------------------File Properties------------------------------*/
        protected virtual int GetTimeInfoForDocumentLibraryItem(ref string errExceptionMsg, ref System.DateTime modifyTime,
                string sFolderPathComboFromUI, string sFileName)
        {
            // Gets the modification time of a document library file and records which object later
            // steps should read. That is either the live SPFile in m_spFile, or a historical
            // SPFileVersion in m_spVersion with m_bIsDocFromVersionHistory set. Returns 0 on
            // success, or -1 with errExceptionMsg filled.
            bool    bVersioFile = false;
            int     nVersionInfo;
            string sVersionString = "";
            string sOriginalSPVersionFile = "";

            // In all-versions mode a name has the form original name, separator, version string.
            // LastIndexOf splits at the last separator, so a separator inside the original name
            // stays in the name part.
            nVersionInfo = sFileName.LastIndexOf(m_asciiSepFileNameVersionString);
            // Without m_bBackupAllVersions the whole name is taken as the file name, even if it
            // contains the separator, and the live file is read.
            if (this.m_bBackupAllVersions)
            {
                if (nVersionInfo > -1)
                {
                    try
                    {
                        sOriginalSPVersionFile = sFileName.Substring(0, nVersionInfo);
                        // Adding one skips the separator, which is one character long as
                        // InitializeDM builds it; the rest of the name is the requested version
                        // string.
                        nVersionInfo += 1;
                        sVersionString = sFileName.Substring(nVersionInfo);
                        bVersioFile = true;
                    }
                    catch { };
                }
            }

            string sRelativeFolderPath = "";
            SPDocumentLibrary oDocLibrary = null;
            // Turns the UI folder path into a path relative to m_spWeb. A negative result ends the
            // call, and the helper has already set the message.
            if (GetFolderPathRelativeToWeb(ref errExceptionMsg, m_spWeb, sFolderPathComboFromUI,
                        ref sRelativeFolderPath, ref oDocLibrary) < 0)
            {
                return -1;
            }
            // Version path: the base file is looked up under the relative folder, and the
            // requested version is matched against the current version first, then against the
            // history.
            if (bVersioFile)
            {
                string sFilePath = "";
                try
                {
                    sFilePath = sRelativeFolderPath + "/" + sOriginalSPVersionFile;
                    SPFile oSPFile = m_spWeb.GetFile(sFilePath);

                    string sVersionToBackup = sVersionString;
                    SPFileVersionCollection oSPVersions = oSPFile.Versions;

                    string sGetVersion = "";
                    // If the requested version string equals the file's current version string,
                    // the live file is used rather than a history entry, and m_spVersion stays
                    // null.
                    sGetVersion = GetVersionString(oSPFile);
                    if (sGetVersion.CompareTo(sVersionToBackup) == 0)
                    {
                        m_spFile = oSPFile;
                        modifyTime = m_spFile.TimeLastModified;

                        /// version string match, no need to check.
                        m_bIsDocFromVersionHistory = false;
                        m_spVersion = null;
                        return 0;
                    }

                    bool bFound = false;
                    // Scans the version history in order, and the first entry whose version string
                    // matches is taken.
                    foreach (SPFileVersion oVersion in oSPVersions)
                    {
                        if (GetVersionString(oVersion) == sVersionToBackup)
                        {
                            m_spVersion = oVersion;
                            bFound = true;
                            break;
                        }
                    }
                    // On a miss all three state fields are cleared, so a file or version from an
                    // earlier item cannot be read by mistake.
                    if (!bFound)
                    {
                        errExceptionMsg = string.Format("Cannot find Version ID '{0}' for file '{1}'. UI Verstion {2} ",
                                                       sVersionToBackup, sFilePath, GetVersionString(oSPFile));
                        m_bIsDocFromVersionHistory = false;
                        m_spVersion = null;
                        m_spFile = null;
                        return -1;
                    }
                    // A historical version takes its time from Created, and m_spFile is nulled, so
                    // callers must read m_spVersion for this item.
                    modifyTime = m_spVersion.Created;
                    m_bIsDocFromVersionHistory = true;
                    m_spFile = null;
                }
                catch (Exception e)
                {
                    // Any exception on the version path, such as a missing file, clears the same
                    // state and returns -1 with the full exception text.
                    m_bIsDocFromVersionHistory = false;
                    m_spVersion = null;
                    m_spFile = null;
                    errExceptionMsg = e.ToString();
                    return -1;
                }
                return 0;
            }

            // Plain path: the file is taken under the relative folder. m_spVersion was already set
            // to null by GetTimeInfo before dispatch.
            string sFilePathNV = sRelativeFolderPath + "/" + sFileName;
            m_spFile = m_spWeb.GetFile(sFilePathNV);
            modifyTime = m_spFile.TimeLastModified;

            m_bIsDocFromVersionHistory = false;
            return 0;
        }
        protected virtual int GetTimeInfoForListItem(ref string errExceptionMsg, ref System.DateTime modifyTime, string sFileName)
        {
            // A list item name carries its numeric ID after the last colon. For "Task:42" the ID
            // is "42". If the colon is the last character, sId is empty, and Convert.ToInt32
            // throws inside the second try.
            int nIdInfo = sFileName.LastIndexOf(":");
            string  sId = "";
            if (nIdInfo > -1)
            {
                nIdInfo += 1;
                try
                {
                    sId = sFileName.Substring(nIdInfo);
                }
                catch (Exception)
                {
                    errExceptionMsg = "Error parsing '"+sFileName+"' to get the ID.";
                    return -1;
                }
            }
            else
            {
                errExceptionMsg = "Cannot find ID in '"+sFileName+"'";
                return -1;
            }
            try
            {
                // m_otherList is the list GetTimeInfo resolved from the folder path. GetItemById
                // throws for an unknown ID, and the catch below turns that into -1.
                int nId = Convert.ToInt32(sId);
                SPListItem oItem = m_otherList.GetItemById(nId);
                modifyTime = (System.DateTime)oItem["Modified"];

                /// set time to local machine timezone.
                TimeZone localZone = TimeZone.CurrentTimeZone;
                // The Modified value is treated as local time in the web's regional time zone. The
                // web's SPTimeZone converts it to UTC, the machine's zone converts that to machine
                // local time, and ToUniversalTime brings it back to UTC.
                SPTimeZone webTimeZone = m_otherList.ParentWeb.RegionalSettings.TimeZone;
                modifyTime = webTimeZone.LocalTimeToUTC(modifyTime);
                modifyTime = localZone.ToLocalTime(modifyTime);
                modifyTime = modifyTime.ToUniversalTime();
                    
                // Keeping the item and setting m_bIsOtherList tells later calls to read this entry
                // as a list item rather than a file.
                m_otherListItem = oItem;
                m_bIsOtherList = true;
            }
            catch(Exception e)
            {
                string strExp = string.Format("Error finding Item '{0}' in List '{1}': '{2}' ", sFileName, m_folderPath, e.ToString());
                // The new text is put in front of anything already in errExceptionMsg, so earlier
                // messages are kept.
                errExceptionMsg = strExp + errExceptionMsg;
                return -1;
            }
            return 0;
        }
        /*------------------General methods-----------------------------*/
        public int GetTimeInfo(ref string errExceptionMsg,
                               ref System.DateTime modifyTime,
                               string sVirtualServerUrl, 
							   string sSiteUrl,
							   string sWebUrl,
							   string sFolderPathCombo,
							   string sFileName)
		{
			// Public entry point. The per-item flags and the area listing ID are reset first so
			// nothing from the previous item carries over. Only the branch that matches sets its
			// own flag.
			try
			{
				m_bIsOtherList = false;
                m_bIsView = false;
				m_bIsWeb = false;
				m_bIsWebMetaDataFilesFolder = false;

				m_bIAreaListingFilesFolder = false;
				m_idAreaListing = "";
				m_spVersion = null;
				// The site and web are reopened only when the site or web URL string changes. The
				// SPSite is built from sWebUrl, and OpenWeb opens the web at that URL.
				if(sSiteUrl != m_previousSite || sWebUrl != m_previousWeb)
				{
					try
					{
						// Errors while closing the old objects are ignored so they cannot stop the
						// new web from opening.
						if(m_spWeb != null)
						{
							m_spWeb.Close();
						}
						if(m_spSite != null)
						{
							m_spSite.Close();
						}
					}
					catch(Exception)
					{
					}
					m_spSite = new SPSite(sWebUrl);
					m_spWeb = m_spSite.OpenWeb();
					// The cached list and its names belong to the old web, so they are cleared
					// along with it.
					m_otherList = null;
					m_previousOtherList = "";
					m_previousOtherListFolder = "";
				}

				m_spDocUser = m_spWeb.CurrentUser;
				m_previousSite = sSiteUrl;
				m_previousWeb = sWebUrl;
				// An empty folder and an empty name mean the web itself. modifyTime is left as the
				// caller passed it.
				if((sFolderPathCombo == null || 0 == sFolderPathCombo.Length ) && (sFileName == null || 0 == sFileName.Length ))
				{
					m_bIsWeb = true;
					return 0;
				}

				// "WebMetaDataFiles" is a pseudo-folder that GetAllFoldersForWeb adds. Its file
				// names are resolved straight against the web rather than through a list.
				if(sFolderPathCombo == "WebMetaDataFiles")
				{
					if(sFileName == null || 0 == sFileName.Length)
					{
						m_bIsWebMetaDataFilesFolder = true;
						return 0;
					}
					m_spFile = m_spWeb.GetFile(sFileName);
					modifyTime = m_spFile.TimeLastModified;
					m_bIsWebMetaDataFilesFolder = true;
					return 0;
				}

				// "AreaListings" is the other pseudo-folder. Its file name must be a GUID string,
				// and a bad string makes the Guid constructor throw, which the outer catch turns
				// into -1.
				if(sFolderPathCombo == "AreaListings")
				{
					m_bIAreaListingFilesFolder = true;
					if(sFileName == null || 0 == sFileName.Length)
						return 0;
					if(sFileName == null || 0 == sFileName.Length)
						return -1;
					Guid aGuid = new Guid(sFileName);
					AreaListingData aAreaListData = CVArea.Instance.GetAreaListingData(aGuid);
					modifyTime = aAreaListData.LastModified;
					m_idAreaListing = sFileName;
					return 0;
				}

                // A result of 0 means the path named a view and modifyTime came from it. -1 is an
                // error. Any other value falls through to list handling.
                int nRetVal = CheckAndGetViews(ref errExceptionMsg, null, sWebUrl, sFolderPathCombo, sFileName, ref modifyTime);
                if (nRetVal == 0)
                {
                    m_bIsView = true;
                    return 0;
                }
                if (nRetVal == -1)
                {
                    return -1;
                }

                // An empty name under a real folder stands for the folder entry itself. Only
                // m_folderPath is recorded, with backslashes turned into slashes.
                if (sFileName == null || 0 == sFileName.Length)
				{
					if(sFolderPathCombo == null || 0 == sFolderPathCombo.Length)
					{
						errExceptionMsg = "Folder path is null.";
						return -1;
					}
					m_folderPath = sFolderPathCombo.Replace('\\', '/');
					return 0;
				}

				m_folderPath = sFolderPathCombo.Replace('\\','/');
				SPList list = null;
				string sListTitle = null;
				try
				{
					// The list is looked up in up to three ways. First by the display title taken
					// from the path, then by the folder-name form cut at its first slash, and last
					// by the raw first path segment. For "Shared Documents/Sub" the last form
					// gives "Shared Documents".
					try
					{
						/// The list title passed over from UI is displayname.
						sListTitle = GetFolderNameOrTitleFromPath(m_folderPath, PDBStruct.URLFolderType.eSPFolderTitle);
						list = m_spWeb.Lists[sListTitle];
					}
					catch
					{
						sListTitle = GetFolderNameOrTitleFromPath(m_folderPath, PDBStruct.URLFolderType.eSPFolder);
						int nIndex = sListTitle.IndexOf('/');
						if(nIndex > 0)
							sListTitle = sListTitle.Substring(0, nIndex);
						list = m_spWeb.Lists[sListTitle];
					}
				}
				catch(Exception e)
				{
					string strEx = e.ToString();
                    ///  sharepoint 2007 has display name different than list title.
                    int nIndex = m_folderPath.IndexOf('/');
                    // With no slash in m_folderPath, IndexOf gives -1 and Substring throws, and
                    // the outer catch returns -1.
                    sListTitle = m_folderPath.Substring(0, nIndex);
                    list = m_spWeb.Lists[sListTitle];
                }

                // m_otherList changes only when the resolved title differs from the cached one.
                // The same title keeps the SPList object taken from the current web.
                if( sListTitle != m_previousOtherList )
				{
					m_otherList = list;
					m_previousOtherList = sListTitle;
					m_previousOtherListFolder = sFolderPathCombo;
				}
				else if( m_previousOtherListFolder != sFolderPathCombo )
				{
					m_previousOtherListFolder = sFolderPathCombo;
				}

				/// Backup document libraries as files:
				bool bTreatAsFile = false;
				// Library-like templates, including the four named constants, mark the list as
				// files. The checks below can also set the flag, and only the gallery check
				// further down clears it.
				switch(m_otherList.BaseTemplate)
				{
					/// SPListTemplateType.
					case SPListTemplateType.DocumentLibrary:
					case SPListTemplateType.PictureLibrary:
					case SPListTemplateType.XMLForm:
					case SPListTemplateType.WebPageLibrary:
					case SPListTemplateType.DataConnectionLibrary:
					case ReportLibraryTemplate:
					case PublishingPagesTemplate:
					case TranslationManagementTemplate:
					case SlideLibraryTemplate:
						bTreatAsFile = true;
						break;
				}
				// Any list whose base type is DocumentLibrary is handled as files, whatever its
				// template. The area document library template and template 150 count only when
				// the base type is not GenericList.
				if(m_otherList.BaseType == SPBaseType.DocumentLibrary)
				{
					bTreatAsFile = true;
				}
				else if((int)m_otherList.BaseTemplate == (int)GenericListTypes.AREA_DOCUMENT_LIBRARY
					&& m_otherList.BaseType != SPBaseType.GenericList)
				{
					bTreatAsFile = true;
				}
                else if((int)m_otherList.BaseTemplate == 150
                    && m_otherList.BaseType != SPBaseType.GenericList )
				{
					bTreatAsFile = true;
				}
                else if(m_otherList.ParentWeb.WebTemplateId == 2    /// FriendlyURLWeb
                        && ((GetFolderNameOrTitleFromPath(m_folderPath, PDBStruct.URLFolderType.eSPFolder)).ToLower() == "pages")
                        )
				{
					bTreatAsFile = true;
				}

                // The galleries that IsSupportedGallery accepts are document libraries, but they
                // are sent to list item handling instead.
                if( bTreatAsFile )
				{
                    if (m_otherList.BaseType == SPBaseType.DocumentLibrary && IsSupportedGallery(m_otherList.BaseTemplate))
                    {
                        bTreatAsFile = false;
                    }
                }

				if(bTreatAsFile)
				{
                    return GetTimeInfoForDocumentLibraryItem(ref errExceptionMsg, ref modifyTime, sFolderPathCombo, sFileName);
				}

                return GetTimeInfoForListItem(ref errExceptionMsg, ref modifyTime, sFileName);
			}
			catch(Exception e)
			{
				string strEx = e.ToString();
				errExceptionMsg = strEx;
				return -1;
			}
		}
		/*Overloaded GetBrowseInfo*/
		public int GetBrowseInfo(ref string errExceptionMsg,
                                 ref string filename,
						         string sVirtualServerUrl, 
						         string sSiteUrl,
						         string sWebUrl,
						         string sFolderPath)
		{
			// Forwards to the seven-argument overload without asking for the AreaListings folder.
			// The inner overload sets filename.
			try
			{
				int nRetVal = GetBrowseInfo(ref errExceptionMsg, ref filename,
						         sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath, false);
			}
			catch(Exception e)
			{
				errExceptionMsg = e.Message;
				return -1;
			}
			return 0;
		}
        /*---------------------Api to browse sub-folders--------------------------*/
        /*-------------------SP Specific COM Implementation-----------------*/
        protected virtual int GetAllVirtualServers(ref string errExceptionMsg, ref ArrayList arrServers)
        {
            // Lists virtual servers that are not orphaned or unprovisioning and that host at least
            // one site collection. HTTPS servers are reported by the local IP from
            // GetVirtualServerIP, and HTTP servers by URL. Errors on one server skip only that
            // server.
            try
            {
                SPVirtualServerCollection vs_col = m_globalAdmin.VirtualServers;
                foreach (SPVirtualServer vs in vs_col)
                {
                    switch (vs.State)
                    {
                        case SPVirtualServerState.Orphaned:
                        case SPVirtualServerState.Unprovisioning:
                            continue;
                    }
                    try
                    {
                        if (vs.Sites.Count <= 0)
                        {
                            continue;
                        }
                        if (vs.Url.Scheme.ToLower() == "https")
                        {
                            /// this virtual server may not have access to ssl certificate
                            /// but serving it anyway. This should be treated as http only.
                            string sVirtualServerLocalIP = GetVirtualServerIP(ref errExceptionMsg, vs);
                            if (sVirtualServerLocalIP != null)
                            {
                                if (607 == m_iAppTypeId)
                                {
                                    Guid serverId = vs.VirtualServerId;
                                    string sServerId = serverId.ToString();
                                    if (sServerId != null)
                                    {
                                        sVirtualServerLocalIP += "{";
                                        sVirtualServerLocalIP += sServerId;
                                        sVirtualServerLocalIP += "}";
                                    }
                                }
                                arrServers.Add(sVirtualServerLocalIP);
                            }
                        }
                        else
                        {
                            /// if more than one host headers are defined with
                            /// same CP for same pair of ip and port, the URL from
                            /// site browse results will have different value and
                            /// will fail when used for configuration.  send
                            /// only unique results:
                            string sVirtualServerURL = vs.Url.ToString();
                            if (607 == m_iAppTypeId)
                            {
                                Guid serverId = vs.VirtualServerId;
                                string sServerId = serverId.ToString();
                                if (sServerId != null)
                                {
                                    sVirtualServerURL += "{";
                                    sVirtualServerURL += sServerId;
                                    sVirtualServerURL += "}";
                                }
                            }
                            // Only HTTP URLs are checked for duplicates; IP entries for HTTPS
                            // servers are added without that check.
                            if (!arrServers.Contains(sVirtualServerURL))
                            {
                                arrServers.Add(sVirtualServerURL);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                // The list is sorted with the default comparer. The method returns 0 even when the
                // outer catch fills errExceptionMsg.
                arrServers.Sort();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }
            return 0;
        }
        protected virtual int GetAllSitesForVirtualServer(string sVirtualServerURL, ref string errExceptionMsg, ref ArrayList arrSites)
        {
            try
            {
                // new Uri throws on a malformed URL, and OpenVirtualServer may throw as well.
                // Either way the message is set and 0 is still returned.
                SPVirtualServer virt_svr = m_globalAdmin.OpenVirtualServer(new Uri(sVirtualServerURL));
                SPSiteCollection sites = virt_svr.Sites;

                foreach (SPSite site in sites)
                {
                    if (!arrSites.Contains(site.Url.ToString()))
                    {
                        arrSites.Add(site.Url.ToString());
                    }
                    // Each enumerated SPSite is closed and disposed after its URL is read, so site
                    // objects are not held while the rest of the collection is walked.
                    site.Close();
                    site.Dispose();
                }
                arrSites.Sort();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }
            return 0;
        }
        protected int GetAllWebsForSite(string sSiteUrl, ref string errExceptionMsg, ref ArrayList arrWebs)
        {
            try
            {
                // AllWebs covers every web in the site collection, the root web included. Each URL
                // is added once, and the result is sorted.
                SPSite siteTemp = new SPSite(sSiteUrl);
                SPWebCollection webs = siteTemp.AllWebs;
                foreach (SPWeb web in webs)
                {
                    try
                    {
                        // Webs whose template name is "spsbweb" and whose template ID is 35 are
                        // left out of the listing.
                        if (web.WebTemplate.ToLower() == "spsbweb" && web.WebTemplateId == 35)
                            continue;
                        if (!arrWebs.Contains(web.Url.ToString()))
                        {
                            arrWebs.Add(web.Url.ToString());
                        }
                    }
                    catch (Exception)
                    {
                        // A web that throws while being read is logged at debug level 3 and
                        // skipped, and the walk goes on.
                        EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                            String.Format("Skipped a sub-web in site '{0}", sSiteUrl));
                        continue;
                    }
                    web.Close();
                    web.Dispose();
                }

                siteTemp.Close();
                siteTemp.Dispose();

                arrWebs.Sort();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }
            return 0;
        }
        protected virtual int GetAllFoldersForWeb(string sVirtualServerUrl, string sWebURL,
                        bool bGetAreaListingFolder, ref string errExceptionMsg, ref ArrayList arrFolders)
        {
            try
            {
                // Builds the top folder listing for one web: its lists, plus the pseudo-folders
                // that GetTimeInfo recognises.
                using (SPSite site = new SPSite(sWebURL))
                {
                    using (SPWeb rootWeb = site.OpenWeb())
                    {
                        // Set before the collection is enumerated, so the lists are fetched with
                        // their root folder included.
                        rootWeb.Lists.IncludeRootFolder = true;
                        SPListCollection lists = rootWeb.Lists;
                        foreach (SPList list in lists)
                        {
                            if (m_bIsDM)
                            {
                                // In DM mode only document and picture libraries, area document
                                // libraries and template 150 are listed.
                                if (list.BaseTemplate != SPListTemplateType.DocumentLibrary && list.BaseTemplate != SPListTemplateType.PictureLibrary &&
                                    (int)list.BaseTemplate != (int)GenericListTypes.AREA_DOCUMENT_LIBRARY && (int)list.BaseTemplate != 150)
                                    continue;
                            }

                            // Galleries are listed by title. Other lists go under the path from
                            // GetFolderPathCombo. Each entry is added only once.
                            if (IsSupportedGallery(list.BaseTemplate))
                            {
                                if (!arrFolders.Contains(list.Title.ToString()))
                                {
                                    arrFolders.Add(list.Title.ToString());
                                }
                            }
                            else
                            {
                                if (!arrFolders.Contains(GetFolderPathCombo(list)))
                                {
                                    arrFolders.Add(GetFolderPathCombo(list));
                                }
                            }
                        }
                        // Outside DM mode the pseudo-folders "WebMetaDataFiles" and, when asked
                        // for and the web is an area, "AreaListings" are added. GetTimeInfo
                        // matches these same names.
                        if (!m_bIsDM)
                        {
                            if (!arrFolders.Contains("WebMetaDataFiles"))
                            {
                                arrFolders.Add("WebMetaDataFiles");
                            }
                            if (bGetAreaListingFolder)
                            {
                                // This area check uses rootWeb, the web being browsed here.
                                if (CVArea.Instance.IsArea(rootWeb, sVirtualServerUrl))
                                {
                                    if (!arrFolders.Contains("AreaListings"))
                                    {
                                        arrFolders.Add("AreaListings");
                                    }
                                }
                            }
                        }
                        arrFolders.Sort();
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }
            return 0;
        }
        protected virtual int GetSubFoldersForDocumentLibrary(SPWeb web, string sFolderPathFromUI, ref string errExceptionMsg, ref ArrayList arrFolders)
        {
            // Lists the immediate subfolders of a library folder by name. Any failure before the
            // enumeration returns -1 with the exception text.
            SPFolderCollection folders = null;
            try
            {
                string sRelativeFolderPath = "";
                SPDocumentLibrary oDocLibrary = null;
                if (GetFolderPathRelativeToWeb(ref errExceptionMsg, web, sFolderPathFromUI,
                    ref sRelativeFolderPath, ref oDocLibrary) < 0)
                {
                    return -1;
                }
                SPFolder rFolder = web.GetFolder(sRelativeFolderPath);
                folders = rFolder.SubFolders;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            foreach (SPFolder folder in folders)
            {
                //filter out the _w and _t folders
                if (folder.Name == "_w" || folder.Name == "_t")
                {
                    continue;
                }
                if (folder.Name == "Forms" && m_bIsDM)
                {
                    continue;
                }
                if (!arrFolders.Contains(folder.Name.ToString()))
                {
                    arrFolders.Add(folder.Name.ToString());
                }
            }
            if (!m_bIsDM)
            {
                // "~Views" is offered only at the top of a list, where the UI path has no
                // backslash. "Shared Documents" gets it; "Shared Documents\\Sub" does not.
                int nIndexOf = sFolderPathFromUI.LastIndexOf("\\");
                if (nIndexOf < 0)
                {
                    arrFolders.Add("~Views");
                }
            }
            arrFolders.Sort();
            return 0;
        }
        protected virtual int GetSubFoldersForLists(SPWeb web, string sFolderPath, ref string errExceptionMsg, ref ArrayList arrFolders)
        {
            // Lists other than document libraries get no folder children here. Outside DM mode
            // only "~Views" is added, and only at the top level.
            if (m_bIsDM)
                return 0;
            int nIndexOf = sFolderPath.LastIndexOf("\\");
            if (nIndexOf < 0)
            {
                arrFolders.Add("~Views");
            }
            return 0;
        }
        protected virtual int GetSubFoldersForFolder(string sWebURL, string sFolderPath, ref string errExceptionMsg, ref ArrayList arrFolders)
        {
            using (SPSite site = new SPSite(sWebURL))
            {
                using (SPWeb rootWeb = site.OpenWeb())
                {
                    try
                    {
                        string sListName;
                        // The part before the first backslash names the list, for example "Tasks"
                        // in "Tasks\\Sub". Without a backslash the whole path is the list name.
                        int nIndexOf = sFolderPath.IndexOf("\\");
                        if (nIndexOf > 0)
                            sListName = sFolderPath.Substring(0, nIndexOf);
                        else
                            sListName = sFolderPath;

                        SPList rSubList=null;
                        try
                        {
                            // Tries the display title form first, then the folder-name form if the
                            // title lookup throws.
                            rSubList = rootWeb.Lists[GetFolderNameOrTitleFromPath(sListName, PDBStruct.URLFolderType.eSPFolderTitle)];
                        }
                        catch
                        {
                            rSubList = rootWeb.Lists[GetFolderNameOrTitleFromPath(sListName, PDBStruct.URLFolderType.eSPFolder)];
                        }
                        // The return value of the chosen helper is not passed on. An exception
                        // leaves arrFolders filled as far as it got and returns 0.
                        if (IsDocumentLibrary(rSubList))
                            this.GetSubFoldersForDocumentLibrary(rootWeb, sFolderPath, ref errExceptionMsg, ref arrFolders);
                        else
                            this.GetSubFoldersForLists(rootWeb, sFolderPath, ref errExceptionMsg, ref arrFolders);
                    }
                    catch (Exception)
                    {
                        return 0;
                    }
                }

            }
            return 0;
        }
        protected string GetLoggingString(string sClassName, string sMethodName)
        {
            return string.Format("Executing Method: {0}.{1}", sClassName, sMethodName);
        }

        /*Get all Virtual Servers*/
        /*-----------------Appowns SP Services-------------------*/
        public int GetVirtualServers(ref string errExceptionMsg, ref string filename,
                                    bool bAppendToFile, string sClientName, 
                                    string sBinDir, string sInstance, bool bUpdateRecallMenu,
                                    ref bool bWebConfigModified, ref bool bRecallMenuAdded)
        {
            // Writes the virtual server listing to a file and can push it into the web.config
            // files. The result is GetBrowseArray's, or UpdateAllWebConfigFiles' when that runs.
            // An exception keeps the last value with the message set.
            int nRetVal = -1;
            try
            {
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Executing Method");
                
                // The sequence number goes into the temp file name, so each call in a job writes
                // its own file.
                mFileSequence += 1;
                ArrayList arrlist = new ArrayList();
                System.Collections.Hashtable table = new System.Collections.Hashtable();
                nRetVal = GetBrowseArray(ref errExceptionMsg, ref arrlist, null, null, null, null, false);
                if (nRetVal < 0)
                    return nRetVal;

                string sCompare;
                // In overwrite mode the file name comes from GetTempFileName with no URLs, which
                // gives the "VS" name, and any old file at that path is deleted.
                if (bAppendToFile == false)
                {
                    /**----------------Create Temporary File-------------*/
                    /// Added in the client defined path where VS can write
                    GetTempFileName(ref errExceptionMsg, ref filename, null, null, null, null);
                    
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                }
                else
                {
                    // In append mode, lines already in the file are loaded so that duplicates are
                    // not written again. A duplicate line already in the file is stored once.
                    using (StreamReader textReader = File.OpenText(filename))
                    {
                        // File.OpenText throws when the file is missing, so append mode needs an
                        // existing file. Otherwise the exception ends the call.
                        while ((sCompare = textReader.ReadLine()) != null)
                        {
                            table[sCompare.Trim()] = sCompare.Trim();
                        }
                        textReader.Close();
                    }
                }

                StreamWriter fileWriter = new StreamWriter(filename, bAppendToFile, System.Text.Encoding.UTF8);

                foreach (object str in arrlist)
                {
                    // When GetSPVersion returns more than 2, every entry is written. Otherwise
                    // entries already in the file are skipped; lines are matched after Trim.
                    if (GetSPVersion() > 2 || table.ContainsKey(str.ToString()) == false)
                        fileWriter.WriteLine(str.ToString());
                }
                fileWriter.Flush();
                fileWriter.Close();
                // The file is added to m_arrTempFiles with the other temp files.
                m_arrTempFiles.Add(filename);

                if (bUpdateRecallMenu)
                {
                    // Only when asked does the same server list go on to UpdateAllWebConfigFiles,
                    // which reports through the two ref flags.
                    nRetVal = UpdateAllWebConfigFiles(ref errExceptionMsg, sClientName, sBinDir, sInstance, ref bWebConfigModified, ref bRecallMenuAdded, arrlist);
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }

            return nRetVal;
        }

		/*-Overloaded GetBrowseInfo-*/
		public int GetBrowseInfo(ref string errExceptionMsg, 
                                 ref string filename,
                                 string sVirtualServerUrl, 
						         string sSiteUrl,
						         string sWebUrl,
						         string sFolderPath, bool bGetAreaListingFolder)
		{
			try
			{
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Executing Method");

				mFileSequence += 1;
				int nRetVal = -1;
				ArrayList arrlist = new ArrayList();

                /**----------------Create Temporary File-------------*/ 
                /// Added in the client defined path where VS can write
                GetTempFileName(ref errExceptionMsg, ref filename, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath);
                // A job ID of zero or less marks an interactive browse, and there the old file is
                // always removed before the scan.
                if (m_nJobId <= 0)
                {
                    /// delete file only if it is browse
                    File.Delete(filename);
                }
                m_arrTempFiles.Add(filename);
                /// If file exists, the file was generated for Scan Browse.
                if (File.Exists(filename) && !m_bScanAgain)
                    return 0;
                m_bScanAgain = true;
				// A negative result from GetBrowseArray is returned before the file is written.
				// Exceptions only set the message, and 0 is returned.
				nRetVal = GetBrowseArray(ref errExceptionMsg, ref arrlist, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath, bGetAreaListingFolder);
				if (nRetVal < 0)
					return nRetVal;

                // The file is overwritten, not appended, with one entry per line in the order
                // GetBrowseArray sorted them.
                StreamWriter fileWriter = new StreamWriter(filename, false, System.Text.Encoding.UTF8);
				
				foreach(object str in arrlist)
				{
					fileWriter.WriteLine(str); 
				}
				fileWriter.Flush();
				fileWriter.Close();
			}
			catch(Exception e)
			{
				errExceptionMsg = e.ToString();
			}
			return 0;
		}

		public int GetTempFileName(ref string errExceptionMsg, ref string sFilename,
								   string sVirtualServerUrl, string sSiteUrl,
								   string sWebUrl, string sFolderPath)
		{
			// The name is chosen by the first empty argument, in the same order GetBrowseArray
			// uses. With agent directory "C:\\agent", job 12, sequence 3 and only a server URL
			// given, the result is "C:\\agent\\Sites12_3.spv2".
			if(sVirtualServerUrl == null || 0 == sVirtualServerUrl.Length)
				sFilename = string.Format("{0}\\VS{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);
			else if(sSiteUrl == null || 0 == sSiteUrl.Length)
				sFilename = string.Format("{0}\\Sites{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);
			else if(sWebUrl == null || 0 == sWebUrl.Length)
				sFilename = string.Format("{0}\\WebSites{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);
			else if(sFolderPath == null || 0 == sFolderPath.Length)
				sFilename = string.Format("{0}\\Folders{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);
			else
				sFilename = string.Format("{0}\\SubFolders{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);
			return 0;
		}

        public int GetBrowseArray(ref string errExceptionMsg, 
                                   ref ArrayList arrItems,
                                   string sVirtualServerUrl,
                                   string sSiteUrl,
                                   string sWebUrl,
                                   string sFolderPath, bool bGetAreaListingFolder)
        {
            int nRetVal = -1;
            try
            {
                // The first empty argument picks the level: no server lists servers, no site lists
                // sites, no web lists webs, no folder lists folders, and a folder lists its
                // subfolders. bGetAreaListingFolder matters only at the folder level.
                if (sVirtualServerUrl == null || 0 == sVirtualServerUrl.Length)
                    nRetVal = GetAllVirtualServers(ref errExceptionMsg, ref arrItems);
                else if (sSiteUrl == null || 0 == sSiteUrl.Length)
                    nRetVal = GetAllSitesForVirtualServer(sVirtualServerUrl, ref errExceptionMsg, ref arrItems);
                else if (sWebUrl == null || 0 == sWebUrl.Length)
                    nRetVal = GetAllWebsForSite(sSiteUrl, ref errExceptionMsg, ref arrItems);
                else if (sFolderPath == null || 0 == sFolderPath.Length)
                    nRetVal = GetAllFoldersForWeb(sVirtualServerUrl, sWebUrl, bGetAreaListingFolder, ref errExceptionMsg, ref arrItems);
                else
                    nRetVal = GetSubFoldersForFolder(sWebUrl, sFolderPath, ref errExceptionMsg, ref arrItems);
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
            }
            return nRetVal;
        }

        /// <summary>
        /// This is for the mixed version client to get the right DMHandler versioned for SP2007 or SP2003
        /// </summary>
        /// <returns></returns>
        public virtual DMHandler GetDMHandler(Int64 nJobID, bool bCreateStubs, uint referenceTime)
        {
            // InitializeDM calls this after storing the job settings; overriding it changes which
            // handler the DM methods use.
            return new DMHandler(nJobID, bCreateStubs, referenceTime);
        }

        /// <summary>
        /// /*------------------DM methods-----------------------------*/
        /// </summary>
        public void SetDMFlag()
        {
            // With m_bIsDM set, the browse methods list only library-type lists, hide "Forms", and
            // add neither "~Views" nor the pseudo-folders.
            m_bIsDM = true;
        }

        public int InitializeDM(ref string errExceptionMsg, string sAgentDirectory, string sBaseDirectory, string sInstance,
                string sAppName, int iAppType, long nJobId, int iDebugLevel, string strDbPath, bool bCreateIfDbNotFound, bool createStubs,
                uint referenceTime, string sUserName, string sPassword)
        {
            try
            {
                // The logger is set up first so failures later in this method can be logged for
                // this job.
                EvEventLogger.Instance.Initialize(sAppName, sInstance, nJobId);

                m_bIsDM = true;
                // The sequence restarts at zero, so temp file names start over for this job.
                mFileSequence = 0;
                m_sAgentDirectory = sAgentDirectory;
                m_sBaseDirectory = sBaseDirectory;
                m_sInstance = sInstance;
                
                m_sAppName = sAppName;
                m_iAppTypeId = iAppType;
                m_nJobId = nJobId;
                m_iDebugLevel = iDebugLevel;

                System.Text.Encoding ascii = System.Text.Encoding.ASCII;
                // The single byte is run through the ASCII encoding into a one-character string.
                // GetTimeInfoForDocumentLibraryItem splits file names from version strings with
                // it.
                byte[] asciiBytes = { 0x14 };
                char[] asciiChars = new char[ascii.GetCharCount(asciiBytes, 0, asciiBytes.Length)];
                ascii.GetChars(asciiBytes, 0, asciiBytes.Length, asciiChars, 0);
                m_asciiSepFileNameVersionString = new string(asciiChars);

                m_DMHandler = GetDMHandler(nJobId, createStubs, referenceTime);
                m_pDBInterface = new DBInterface();
                // If the database cannot be opened, -1 is returned before the handler gets its
                // database access.
                if (m_pDBInterface.OpenDatabase(ref errExceptionMsg, strDbPath, bCreateIfDbNotFound) < 0)
                    return -1;
                m_DMHandler.DBAccess = m_pDBInterface;
                m_DMHandler.EBSMode = m_bEBSMode;

                m_sUserName = sUserName;
                m_sPassword = sPassword;

                // Only a zero threshold is replaced, so a value set before this call is kept.
                if (m_nLargeFileSizeThresholdVal == 0)
                    m_nLargeFileSizeThresholdVal = 52428800;    // Default to 50M
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        public int SetRuleMatrix(ref string errExceptionMsg, string strRuleMatrix)
        {
            try
            {
                // The string is only stored, and nothing here parses it, so a malformed matrix is
                // not reported at this point.
                m_strRuleMatrix = strRuleMatrix;

            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        public int PrunePostStub(ref string errExceptionMsg, ref IXMLHelper fileIds)
        {
            // Redirect the handling to the DMHandler, so later we can make the handling logic versioned.
            if (m_DMHandler.PrunePostStub(ref errExceptionMsg, ref fileIds) < 0)
                return -1;
            return 0;
        }

        public int GetAFileIdsFromPostStub(ref string errExceptionMsg, ref IXMLHelper fileIds)
        {
            // Any negative result from the handler becomes -1, and every other result becomes 0.
            if (m_DMHandler.GetAFileIdsFromPostStub(ref errExceptionMsg, ref fileIds) < 0)
                return -1;
            return 0;
        }

        public int MigrateDocument(ref string errExceptionMsg, string sVirtualServerUrl,
                string sSiteUrl, string sWebUrl, string sFolderPathCombo, string sFileName,
                string sVersion, string commCellId, string commCellNumber, string aGroupNumber,
                string aFileId, string Offset, string sStubFileContents)
        {
            string sExtension = GetFileExtension(sFileName);
            // Files whose extension equals "aspx" ignoring case are not migrated, and success is
            // reported for them.
            if (sExtension.ToLower() == "aspx")
            {
                return 0;
            }
            if (m_DMHandler.MigrateDocument(ref errExceptionMsg, sVirtualServerUrl, sSiteUrl,
                        sWebUrl, sFolderPathCombo, sFileName, sVersion, commCellId, commCellNumber,
                        aGroupNumber, aFileId, Offset, sStubFileContents) < 0)
                    return -1;

            return 0;
        }

        public int PruneStubsOlderThan(ref string errExceptionMsg, int iNumDays)
        {
            // Unlike the other forwarding methods, the handler's result is returned unchanged.
            return m_DMHandler.PruneStubsOlderThan(ref errExceptionMsg, iNumDays);
        }

        /*------------------Property methods-----------------------------*/
        public int ParsePropertyBagProperties(ref string errExceptionMsg, string sPropertyBag, ArrayList arrProperties)
        {
            // An empty bag returns 0 before arrProperties is checked. A null list returns 1, not a
            // negative code.
            if (sPropertyBag.Length == 0)
                return 0;
            if (arrProperties == null)
            {
                errExceptionMsg += "ParsePropertyBagProperties: Invalid Argument arrProperties";
                return 1;
            }
            // Each CRLF-separated line has the form name, colon, type, pipe, value. Lone line
            // feeds do not split lines.
            string[] arrPropLines = sPropertyBag.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            int num = 0, index = 0;
            for(int i=0; i<arrPropLines.GetLength(0); i++)
            {
                string sTemp = arrPropLines[i];
                num = sTemp.IndexOf(':');
                if (num < 0)
                    continue;

                string sName = sTemp.Substring(0, num);
                // The type runs from the first colon to the first pipe after it, and the value is
                // the rest, pipes and colons included. "Title:string|a|b" gives name "Title", type
                // "string" and value "a|b".
                index = sTemp.IndexOf('|', num + 1);
                if( index < 0 )
                    continue;
                string sType = sTemp.Substring(num + 1, index - (num + 1));
                string sValue = sTemp.Substring(index + 1);
                PropertyInformation aPropInfo = new PropertyInformation(sName, sValue, sType);
                // Lines with no colon, no pipe or a type that fails ValidateType are skipped
                // without an error.
                if (!aPropInfo.ValidateType())
                    continue;
                arrProperties.Add(aPropInfo);
            }
            return 0;
        }

        protected virtual bool IsSupportedGallery(SPListTemplateType iType)
        {
            // Only the web template, web part and list template catalogs count. GetTimeInfo
            // handles them as list items, and GetAllFoldersForWeb lists them by title.
            switch (iType)
            {
                case SPListTemplateType.WebTemplateCatalog:
                case SPListTemplateType.WebPartCatalog:
                case SPListTemplateType.ListTemplateCatalog:
                    return true;
                default:
                    return false;
            }
        }

        public virtual bool Is2007VirtualServer(string sVirtualServer)
        {
            // This base version treats every virtual server as not 2007, and subclasses can
            // override it.
            return false;
        }

        protected virtual bool GetWebNavigationProperties(ref SPWeb oWeb, ref StringBuilder sXmlDataString, ref string sErrException)
        {
            // The base version adds nothing to the builder and reports success.
            return true;
        }

        /// <summary>
        /// In the base version these two leave xmlDataString unchanged, and subclasses can override
        /// them.
        /// </summary>
        protected virtual void GetListRssProperties(ref string xmlDataString, SPList list)
        {
        }

        protected virtual void GetListAdvancedSettings(ref string xmlDataString, SPList list)
        {
        }
     }
}
