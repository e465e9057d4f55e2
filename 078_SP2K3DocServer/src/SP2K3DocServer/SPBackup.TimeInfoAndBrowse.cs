namespace SP2K3DocServer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using ManagedLogging;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using Microsoft.SharePoint.Utilities;
    using SharePoint;
    using SP2K3DocServer.ConstantDefinitions;
    using SP2K3DocServer.DataMigration;
    using SPDocInterface;

    /// <summary>
    /// SPBackup is the key class that implements all the interfaces corresponding to 
    /// Backup and DM operations and is the major entry point for all Backup operations
    /// originating from a DraraNo and an IndexServer
    /// </summary>
    public partial class SPBackup : SPDocInterface.ISPBackup, IDisposable
    {
        // List template ids that have no member in SPListTemplateType
        private const int ReportLibraryTemplateId = 433;
        private const int PublishingPagesTemplateId = 850;
        private const int TranslationManagementLibraryTemplateId = 1300;
        private const int SlideLibraryTemplateId = 2100;

        protected virtual int GetTimeInfoForDocumentLibraryItem(ref string errExceptionMsg, ref DateTime modifyTime, string sFolderPathComboFromUI, string sFileName)
        {
            bool bVersionedName = false;
            // naming convention used with sclient
            // file.extension#20#VersionId
            int idx = sFileName.LastIndexOf(m_asciiSepFileNameVersionString);
            string sVersionId = "";
            string sFileNameWithoutVersion = "";

            // Names are split on the separator only when all versions are backed up; otherwise a
            // name holding the separator is looked up whole as a current file.
            if(m_bBackupAllVersions && idx > -1)
                try
                {
                    // "file.ext<sep>3.0" gives "file.ext" and "3.0": the part after the last
                    // separator is the version label.
                    sFileNameWithoutVersion = sFileName.Substring(0, idx);
                    idx ++;
                    sVersionId = sFileName.Substring(idx);
                    bVersionedName = true;
                }
                catch{}
            
            string sFolderPathRelativeToWeb = "";
            SPDocumentLibrary docLib = null;
            if(GetFolderPathRelativeToWeb(ref errExceptionMsg, m_spWeb, sFolderPathComboFromUI, ref sFolderPathRelativeToWeb, ref docLib) < 0)
                return -1;


            if(bVersionedName)
            {
                bool bVersionFound = false;
                string sVer;
                string sCurrentVersion;
                string sFilenameToSearch="";
                try
                {
                    sFilenameToSearch = sFolderPathRelativeToWeb + "/"+ sFileNameWithoutVersion;


                    SPFile spFile = m_spWeb.GetFile(sFilenameToSearch);
                    sVer = sVersionId;
                    SPFileVersionCollection fileVersions = spFile.Versions;
                    SPListItemVersionCollection itemVersions = null;

                    if (m_bIsUseOMAPIForBackup)
                    {
                        // Item versions are read only when the object-model API is in use;
                        // otherwise itemVersions stays null and is never enumerated.
                        itemVersions = spFile.Item.Versions;
                    }

                    sCurrentVersion = GetVersionString(spFile); // something like 2.0
                    // An ordinal match against the current label such as "2.0" means the current
                    // file is wanted, so the version history is not searched.
                    if(sCurrentVersion.CompareTo(sVer) == 0) // is this the current version ?
                    {
                        m_spFile = spFile;
                        modifyTime = m_spFile.TimeLastModified;
                        m_bIsDocFromVersionHistory = false;
                        m_spVersion = null;
                        m_spListItemVersion = null;
                        return 0;
                    }


                    foreach(SPFileVersion fileVer in fileVersions)
                        if(GetVersionString(fileVer) == sVer)
                        {
                            m_spVersion = fileVer;
                            // A matching file version is required even in list-item mode; the
                            // list-item search below runs only after this one succeeds.
                            bVersionFound = true;
                            break;
                        }

                    {
                        bool bItemVerFound = false;
                        if (m_bIsUseOMAPIForBackup)
                        {
                            if (bVersionFound)
                            {
                                foreach (SPListItemVersion itemVersion in itemVersions)
                                {
                                    if (itemVersion.VersionLabel == sVer)
                                    {
                                        m_spListItemVersion = itemVersion;
                                        bItemVerFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if(!bVersionFound)
                        {
                            errExceptionMsg = String.Format("Cannot find Version ID '{0}' for file '{1}'. UI Verstion {2} ", sVer, sFilenameToSearch, GetVersionString(spFile));
                            m_bIsDocFromVersionHistory = false;
                            m_spVersion = null;
                            m_spFile = null;
                            return -1;
                        }

                        // With the object-model API both a file version and a list-item version
                        // are needed; if either is missing the name fails.
                        if (m_bIsUseOMAPIForBackup && !bItemVerFound)
                        {
                            errExceptionMsg = String.Format("Cannot find Version ID '{0}' for file '{1}'. UI Verstion {2} ", sVer, sFilenameToSearch, GetVersionString(spFile));
                            m_bIsDocFromVersionHistory = false;
                            m_spVersion = null;
                            m_spListItemVersion = null;
                            m_spFile = null;
                            return -1;
                        }

                        // Earlier versions report their creation time as the modified time, since
                        // a version is not changed after it is made.
                        modifyTime = m_spVersion.Created;
                        m_bIsDocFromVersionHistory = true;
                        // m_spFile is cleared so later steps read the content from m_spVersion
                        // (and m_spListItemVersion) rather than the current file.
                        m_spFile = null;

                    }
                }
                catch(Exception exc)
                {
                    m_bIsDocFromVersionHistory = false;
                    m_spVersion = null;
                    m_spListItemVersion = null;
                    m_spFile = null;
                    errExceptionMsg = exc.ToString();
                    return -1;
                }

                return 0;
                

            }
            else
            {
                string sFilename = sFolderPathRelativeToWeb + "/"+ sFileName;
                m_spFile = m_spWeb.GetFile(sFilename);
                modifyTime = m_spFile.TimeLastModified;
                m_bIsDocFromVersionHistory = false;
                return 0;
            }

        }

        protected virtual int GetTimeInfoForListItem(ref string errExceptionMsg, ref DateTime modifyTime, string sFileName)
        {
            // List items arrive as "name:ID"; the text after the last colon is the numeric item
            // ID.
            int idx = sFileName.LastIndexOf(":");
            string sIdOfItem = "";

            if(idx > -1)
                try
                {
                    idx ++;
                    sIdOfItem = sFileName.Substring(idx);
                }
                catch(Exception)
                {
                    errExceptionMsg = "Error parsing '" + sFileName + "' to get the ID.";
                    return -1;
                }
            else
            {
                errExceptionMsg = "Cannot find ID in '" + sFileName + "'";
                return -1;
            }

            int posInt;
            SPListItem spListItem;
            try
            {
                // A non-numeric ID throws here and is reported by the catch below together with
                // the list path.
                posInt = Convert.ToInt32(sIdOfItem);
                spListItem = m_otherList.GetItemById(posInt);
                modifyTime = (DateTime) spListItem["Modified"];

                //
                // Need to convert time information to our universal time
                //
                TimeZone ourTimeZone = TimeZone.CurrentTimeZone;
                Microsoft.SharePoint.SPTimeZone otherTimeZone = m_otherList.ParentWeb.RegionalSettings.TimeZone;

                // The stored value is local to the list's web time zone. It is first moved to UTC
                // with that zone, then to this machine's local time, then back to UTC, so the
                // caller always gets UTC.
                modifyTime = otherTimeZone.LocalTimeToUTC(modifyTime);
                modifyTime = ourTimeZone.ToLocalTime(modifyTime);
                modifyTime = modifyTime.ToUniversalTime();

                m_otherListItem = spListItem;
                m_bIsOtherList = true;
                return 0;
            }
            catch(Exception e)
            {
                string msg;
                msg = String.Format("Error finding Item '{0}' in List '{1}': '{2}' ", sFileName, m_folderPath, e.ToString());
                // The new text is put in front of any message already present, so earlier detail
                // is kept.
                errExceptionMsg = msg + errExceptionMsg;
            }

            return -1;

        }

        /// <summary>
        /// Gets the time info for an item
        /// </summary>
        /// <param name="errExceptionMsg">Error string</param>
        /// <param name="modifyTime"> modify time</param>
        /// <param name="sVirtualServerUrl">Virtual server url</param>
        /// <param name="sSiteUrl">Site url</param>
        /// <param name="sWebUrl">Web url</param>
        /// <param name="sFolderPathCombo">Folder path</param>
        /// <param name="sFileName"> document library file path</param>
        /// <returns> 0 if success -1 if failed and fills the errExceptionMsg string</returns>
        public int GetTimeInfo(ref string errExceptionMsg, ref DateTime modifyTime, string sVirtualServerUrl, string sSiteUrl, string sWebUrl, string sFolderPathCombo, string sFileName)
        {
            // we should not use "Version" data members in SPBackup

            int retVal;

            try
            {
                m_bIsOtherList = false;
                m_bIsView = false;
                m_bIsWeb = false;
                m_bIsWebMetaDataFilesFolder = false;
                m_bIAreaListingFilesFolder = false;
                m_idAreaListing = "";
                m_spVersion = null;

                // The site and web stay open between calls and are reopened only when the site or
                // web URL changes; list and enumerator state belongs to the old web, so it is
                // cleared too.
                if(sSiteUrl != m_previousSite || sWebUrl != m_previousWeb)
                {
                    try
                    {
                        if(m_spWeb != null)
                            m_spWeb.Close();
                        if(m_spSite != null)
                            m_spSite.Close();
                    }
                    catch(Exception) {}

                    // The SPSite is built from the web URL, not the site URL, so OpenWeb returns
                    // the web that was asked for.
                    m_spSite = new SPSite(sWebUrl);
                    m_spWeb = m_spSite.OpenWeb();
                    m_otherList = null;
                    m_otherListEnumerator = null;
                    m_previousOtherList = "";
                    m_previousOtherListFolder = "";
                }

                m_spDocUser = m_spWeb.CurrentUser;

                m_previousSite = sSiteUrl;
                m_previousWeb = sWebUrl;


                // No folder and no file means the request is for the web itself.
                if((sFolderPathCombo == null || sFolderPathCombo.Length == 0) && ( sFileName == null ||sFileName.Length == 0))
                {
                    m_bIsWeb = true;
                    return 0;
                }

                if(sFolderPathCombo == "WebMetaDataFiles")
                {
                    if(sFileName == null || sFileName.Length == 0)
                    {
                        m_bIsWebMetaDataFilesFolder = true;
                        return 0;
                    }
                    else
                    {
                        // In the WebMetaDataFiles pseudo-folder, the file name is used as a path
                        // relative to the web.
                        m_spFile = m_spWeb.GetFile(sFileName);
                        modifyTime = m_spFile.TimeLastModified;
                        m_bIsWebMetaDataFilesFolder = true;
                        return 0;
                    }

                }

                if(sFolderPathCombo == "AreaListings")
                {
                    m_bIAreaListingFilesFolder = true;
                    if(sFileName == null || sFileName.Length == 0)
                        return 0;

                    if(sFileName == null || sFileName.Length == 0)
                        return -1;

                    // Area listing entries are named by GUID; a name that is not a GUID throws and
                    // the outer catch returns -1.
                    System.Guid id = new System.Guid(sFileName);
                    AreaListingData data = CVArea.Instance.GetAreaListingData(id);
                    modifyTime = data.LastModified;
                    m_idAreaListing = sFileName;
                    return 0;
                }

                // Is it a view ? 
                retVal = CheckAndGetViews(ref errExceptionMsg, null, sWebUrl, sFolderPathCombo, sFileName, ref modifyTime);
                // CheckAndGetViews returns 0 for a view and -1 for an error; any other value means
                // this is not a view and the lookup goes on.
                if(retVal == 0)
                {
                    m_bIsView = true;
                    return 0;
                }
                else if(retVal == -1)
                    return -1;



                // Now we are ready to try to call out document library
                if(sFileName == null || sFileName.Length == 0)
                {
                    if(sFolderPathCombo == null || sFolderPathCombo.Length == 0)
                    {
                        errExceptionMsg = "Folder path is null.";
                        return -1;
                    }

                    // GetFile expects a slash to separate folder name and file name
                    // Since we get a combo kind of thing, we have to parse it our and
                    // so we replace the separator to smoothly move ahead
                    m_folderPath = sFolderPathCombo.Replace('\\', '/');

                    // this is the case where there is a last operation and no file to lookup
                    // normally I would just return -1, but in this particular case, we will canonize
                    // it to move ahead to the SubFolders step and catch some errors.
                    // YES THIS IS INTENTIONAL
                    return 0;
                }
                else
                {
                    // GetFile expects a slash to separate folder name and file name
                    // Since we get a combo kind of thing, we have to parse it our and
                    // so we replace the separator to smoothly move ahead
                    m_folderPath = sFolderPathCombo.Replace('\\', '/');

                    // Is this a generic list ?
                    String sGalleryName = null;
                    SPList otherList = null;
                    try
                    {

                        // The list is looked up first by its document-library name, then as a
                        // generic list trimmed to the text before the first '/', and last by the
                        // first path segment.
                        try
                        {
                            sGalleryName = GetFolderNameOrTitleFromPath(m_folderPath, (int)SPListTemplateType.DocumentLibrary);
                            otherList = m_spWeb.Lists[sGalleryName];
                        }
                        catch
                        {
                            sGalleryName = GetFolderNameOrTitleFromPath(m_folderPath, (int)SPListTemplateType.GenericList);

                            int pagesIdx = sGalleryName.IndexOf('/');
                            if (pagesIdx > 0)
                                sGalleryName = sGalleryName.Substring(0, pagesIdx );

                            otherList = m_spWeb.Lists[sGalleryName];

                        }

                    }
                    catch(Exception e)
                    {
                        string s = e.ToString();
                        int pos = m_folderPath.IndexOf('/');
                        // If the path has no '/', IndexOf gives -1 and Substring throws; the outer
                        // catch then returns -1.
                        sGalleryName = m_folderPath.Substring(0, pos);
                        otherList = m_spWeb.Lists[sGalleryName];
                    }


                    // Neither flag is ever set to true in this method, so the enumerator branches
                    // below do not run.
                    bool bResetEnumerator = false;
                    bool bResetList = false;
                    // The cached list object is replaced only when the list name changes; the same
                    // name keeps m_otherList from an earlier call.
                    if(sGalleryName != m_previousOtherList)
                    {
                        m_otherList = otherList;
                        m_previousOtherList = sGalleryName;
                        m_previousOtherListFolder = sFolderPathCombo;

                    }
                    else if(m_previousOtherListFolder != sFolderPathCombo)
                    {
                        m_previousOtherListFolder = sFolderPathCombo;
                    }

                    bool bIsDocumentLibraryItem = false;
                    //
                    // If this is coming from a DM op we dont want a document library
                    // to be treated as a listbase item
                    //
                    switch((int)m_otherList.BaseTemplate)
                    {
                        case (int)SPListTemplateType.DocumentLibrary:
                        case (int)SPListTemplateType.PictureLibrary:
                        case (int)SPListTemplateType.XMLForm:
                        case (int)SPListTemplateType.WebPageLibrary:
                        case (int)SPListTemplateType.DataConnectionLibrary:
                        case ReportLibraryTemplateId:
                        case PublishingPagesTemplateId:
                        case TranslationManagementLibraryTemplateId:
                        case SlideLibraryTemplateId:
                        {
                            bIsDocumentLibraryItem = true;
                            break;
                        }
                        default:
                            break;
                    }

                    // Meetings and Gantt task lists count as libraries unless their base type is a
                    // generic list; a "pages" list in a web with template id 2 counts as a library
                    // too.
                    if (m_otherList.BaseType == SPBaseType.DocumentLibrary || (m_otherList.BaseTemplate == SPListTemplateType.Meetings  && m_otherList.BaseType != SPBaseType.GenericList) || (m_otherList.BaseTemplate == SPListTemplateType.GanttTasks  && m_otherList.BaseType != SPBaseType.GenericList)
                        || (m_otherList.ParentWeb.WebTemplateId == 2 && GetFolderNameOrTitleFromPath(m_folderPath, (int) SPListTemplateType.GenericList).ToLower() == "pages") )
                    {
                        bIsDocumentLibraryItem = true;
                    }

                    // Special cases obtained after real life testing
                    if (bIsDocumentLibraryItem && (m_otherList.BaseType == SPBaseType.DocumentLibrary) && IsSupportedGallery(m_otherList.BaseTemplate))
                    {
                        bIsDocumentLibraryItem = false;
                    }

                    if (bIsDocumentLibraryItem)
                    {
                        retVal = GetTimeInfoForDocumentLibraryItem(ref errExceptionMsg, ref modifyTime, sFolderPathCombo, sFileName);
                    }
                    else
                    {


                        if(bResetList)
                        {
                            SPQuery query;

                            EvEventLogger.Instance.DebugLvl(1, "GetTimeInfo", "Getting Enumerator for {0} {1}",sGalleryName,sFolderPathCombo);
                            if(m_otherList.MultipleDataList)
                            {
                                //
                                // find out if this is a meeting calendar and get only non occurrence items ..
                                //
                                query = new SPQuery();
                                // MeetingInstanceId -2 is passed so a meeting calendar returns
                                // only its non-recurring items.
                                query.MeetingInstanceId = -2;
                                m_otherListItemsCollection = m_otherList.GetItems(query);
                            }
                            else
                            {
                                m_otherListItemsCollection = m_otherList.Items;
                            }

                            m_otherListEnumerator = m_otherListItemsCollection.GetEnumerator();
                        }
                        else if(bResetEnumerator)
                        {
                            EvEventLogger.Instance.DebugLvl(1, "GetTimeInfo", "Resetting Enumerator for {0} {1}",sGalleryName, sFolderPathCombo);
                            m_otherListEnumerator.Reset();
                        }
                           
                        retVal = GetTimeInfoForListItem(ref errExceptionMsg, ref modifyTime, sFileName);
                    }



                }


            }
            catch(Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return retVal;
        }

        /// <summary>
        /// Obtains browse information for choice-based backups from the UI
        /// NOTE: THIS IS DEPRECATED IN THE 3.0 VERSION AND IS SUBJECT TO RIPCORD
        /// </summary>
        /// <param name="errExceptionMsg">Error string</param>
        /// <param name="filename">Output file containing browse info</param>
        /// <param name="sVirtualServerUrl">Virtual server Url</param>
        /// <param name="sSiteUrl">Site url</param>
        /// <param name="sWebUrl">Web url</param>
        /// <param name="sFolderPath">Folder path</param>
        /// <returns>0 if Success -1 if failure and fills the errExceptionMsg string</returns>
        public int GetBrowseInfo(ref string errExceptionMsg, ref string filename, string sVirtualServerUrl, string sSiteUrl, string sWebUrl, string sFolderPath)
        {
            try
            {
                GetBrowseInfo(  ref errExceptionMsg, ref filename, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath, false);
            }
            catch(Exception exc)
            {
                errExceptionMsg = exc.Message;
                return -1;
            }

            return 0;

        }


        protected virtual int GetAllVirtualServers(ref string errExceptionMsg, ref ArrayList arrServers)
        {
            try
            {
                SPVirtualServerCollection webs = m_globalAdmin.VirtualServers;

                foreach (SPVirtualServer Server in webs)
                {
                    // Web applications still being created or deleted are left out of the listing.
                    switch (Server.State)
                    {
                        case SPVirtualServerState.Creating:
                        case SPVirtualServerState.Deleting:
                            continue;
                    }

                    // ok we have to ensure this is NOT a dummy web app that has no sites (eg dummy mysite)
                    try
                    {

                        // Reading Sites on a web application with no sites may throw; the catch
                        // skips that web application.
                        if (Server.Sites.Count > 0)
                        {
                            // HTTPS web applications are listed by IP address from
                            // GetVirtualServerIP, and not by URL.
                            if (Server.Url.Scheme.ToLower() == "https")

                            {
                                string ip = GetVirtualServerIP(ref errExceptionMsg, Server);
                                if (ip != null)
                                {
                                    if (607 == m_iAppTypeId)
                                    {
                                        // format is ip{id}
                                        string strVSId = Server.VirtualServerId.ToString();
                                        if (strVSId != null)
                                        {
                                            ip += "{";
                                            ip += strVSId;
                                            ip += "}";
                                        }
                                    }
                                    // HTTPS entries are added without a duplicate check; only URL
                                    // entries are de-duplicated.
                                    arrServers.Add(ip);

                                }
                            }
                            else
                            {
                                string url = Server.Url.ToString();
                                if (607 == m_iAppTypeId)
                                {
                                    // format is ip{id}
                                    string strVSId = Server.VirtualServerId.ToString();
                                    if (strVSId != null)
                                    {
                                        url += "{";
                                        url += strVSId;
                                        url += "}";
                                    }
                                }
                                if (!arrServers.Contains(url))
                                {
                                    arrServers.Add(url);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Swallow up the exception  .. the web app has no sites ...move on to the next one
                    }
                }
                arrServers.Sort();
            }
            catch(Exception exc)
            {
                // Errors are recorded but 0 is still returned, so callers must check
                // errExceptionMsg to see a partial list.
                errExceptionMsg = exc.ToString();
            }


            return 0;
        }

        protected virtual int GetAllSitesForVirtualServer(string sVirtualServerURL, ref string errExceptionMsg, ref ArrayList arrSites)
        {
            try
            {

                Uri uri = new Uri(sVirtualServerURL);
                SPVirtualServer virtualServer = m_globalAdmin.OpenVirtualServer(uri);
                SPSiteCollection sites = virtualServer.Sites;
                foreach (SPSite site in sites)
                {
                    if (!arrSites.Contains(site.Url.ToString()))
                    {
                        arrSites.Add(site.Url.ToString());
                    }
                    // Each enumerated SPSite is closed and disposed straight away so site handles
                    // do not build up over a large farm.
                    site.Close();
                    site.Dispose();
                }
                arrSites.Sort();
            }
            catch (Exception exc)
            {
                errExceptionMsg = exc.ToString();
            }



            return 0;
        }

        protected int GetAllWebsForSite(string sSiteUrl, ref string errExceptionMsg, ref ArrayList arrWebs)
        {
            try
            {
                SPSite Site = new SPSite(sSiteUrl);
                SPWebCollection webs = Site.AllWebs;
               

                foreach (SPWeb web in webs)
                {
                    try
                    {
                        // Webs built from template "spsbweb" with template id 35 are left out of
                        // the browse list.
                        if (web.WebTemplate.ToLower() == "spsbweb" && web.WebTemplateId == 35)  // SPSites/BDR Stage 1 filtering
                        {
                            continue;
                        }
                        if (!arrWebs.Contains(web.Url.ToString()))
                        {
                            arrWebs.Add(web.Url.ToString());
                        }
                    }
                    catch (Exception)
                    {
                        //This error will be because SharePoint team site Accounting composite doesnt list this web in the UI
                        //Currently there is no API to get that web but this catch block exist to skip over the web we dont want browsable.
                        EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Skipped a sub-web in site '{0}", sSiteUrl);
                        // A web that throws is skipped without being closed or disposed.
                        continue;
                    }
                    web.Close();
                    web.Dispose();
                }
                Site.Close();
                Site.Dispose();
                arrWebs.Sort();
            }
            catch (Exception exc)
            {
                errExceptionMsg = exc.ToString();
            }
            return 0;
        }

        protected virtual int GetAllFoldersForWeb(string sVirtualServerUrl, string sWebURL, bool bGetAreaListingFolder, ref string errExceptionMsg, ref ArrayList arrFolders)
        {
            try
            {
                using (SPSite Site = new SPSite(sWebURL))
                {
                    using (SPWeb Web = Site.OpenWeb())
                    {
                        // IncludeRootFolder is set before the lists are enumerated so each list's
                        // root folder can be read in the loop.
                        Web.Lists.IncludeRootFolder = true;
                        foreach (SPList list in Web.Lists)
                        {
                            // Data-migration jobs see only document libraries.
                            if (m_bIsDM && list.BaseType != SPBaseType.DocumentLibrary)
                            {
                                continue;
                            }

                            // Supported galleries are listed by title; other lists by their folder
                            // path combo.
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
                        // WebMetaDataFiles and AreaListings are pseudo-folders shown only for
                        // backup; GetTimeInfo handles these names itself.
                        if (!m_bIsDM)
                        {
                            if (!arrFolders.Contains("WebMetaDataFiles"))
                            {
                                arrFolders.Add("WebMetaDataFiles");
                            }
                            // The area check uses Web, the web opened in this method.
                            if ((bGetAreaListingFolder && CVArea.Instance.IsArea(Web, sVirtualServerUrl)) && !arrFolders.Contains("AreaListings"))
                            {
                                arrFolders.Add("AreaListings");
                            }
                        }
                        arrFolders.Sort();
                    }
                }
            }
            catch (Exception exc)
            {
                errExceptionMsg = exc.ToString();
            }
            return 0;
        }

        protected virtual int GetSubFoldersForDocumentLibrary(SPWeb web, string sFolderPathFromUI, ref string errExceptionMsg, ref ArrayList arrFolders)
        {
            SPFolderCollection folders = null;
            try
            {
                // Since our user might be a non-admin, we have to totally depend upon SPWeb and try
                // to find the folder and get the folders under it. For relative paths that we get, we have
                // here if we can't get any folders, we bail
                
                
                string sFolderPathRelativeToWeb = "";
                SPDocumentLibrary docLib = null;
                if(GetFolderPathRelativeToWeb(ref errExceptionMsg, web, sFolderPathFromUI, ref sFolderPathRelativeToWeb, ref docLib) < 0)
                    return -1;

                SPFolder folder = web.GetFolder(sFolderPathRelativeToWeb);
                folders = folder.SubFolders;

            }
            catch(Exception exc)
            {
                errExceptionMsg = exc.ToString();
                return -1;
            }

            // we are in a document library folder.
            foreach(SPFolder subFolder in folders)
            {
                // The "_w" and "_t" metadata folders are never listed; "Forms" is hidden only for
                // data migration.
                if(subFolder.Name == "_w" || subFolder.Name == "_t") // is a metadata 
                    continue;
                if(subFolder.Name == "Forms" && m_bIsDM)
                    continue;
                if(!arrFolders.Contains(subFolder.Name.ToString()))
                    arrFolders.Add(subFolder.Name.ToString());
            }

            if(!m_bIsDM)
            {
                // The "~Views" entry appears only at the top of a library, when the path has no
                // backslash.
                int Idx = sFolderPathFromUI.LastIndexOf("\\");
                if(Idx < 0)
                    arrFolders.Add("~Views");

            }

            arrFolders.Sort();
            return 0;

        }

        protected virtual int GetSubFoldersForLists(SPWeb web, string sFolderPath, ref string errExceptionMsg, ref ArrayList arrFolders)
        {
            // We cant browse on lists for DM
            if(m_bIsDM)
                return 0;

            // else fall thru to display views
            int pos = sFolderPath.LastIndexOf("\\");
            if(pos < 0)
                arrFolders.Add("~Views");

            return 0;
        }

        protected virtual int GetSubFoldersForFolder(string sWebURL, string sFolderPath, ref string errExceptionMsg, ref ArrayList arrFolders)
        {
            // Lets see if we are in a document library - we are ?
            //     -   Yes, great, we know who our friend is
            //     -   No, Whats going on ?, we let the folders fall through and 
            //             treat it a s a generic folder
            using (SPSite Site = new SPSite(sWebURL))
            {
                using (SPWeb Web = Site.OpenWeb())
                {
                    try
                    {
                        String sGalleryName;
                        // The list name is the part of the path before the first backslash; a
                        // whole path without one is the list name.
                        int pos = sFolderPath.IndexOf("\\");
                        if (pos > 0)
                        {
                            sGalleryName = sFolderPath.Substring(0, pos);
                        }
                        else
                        {
                            sGalleryName = sFolderPath;
                        }

                        SPList aList = null;
                        try
                        {
                            aList = Web.Lists[GetFolderNameOrTitleFromPath(sGalleryName, (int)SPListTemplateType.DocumentLibrary)];

                        }
                        catch
                        {

                            aList = Web.Lists[GetFolderNameOrTitleFromPath(sGalleryName, (int)SPListTemplateType.GenericList)];
                        }

                        if (IsDocumentLibrary(aList))
                        {
                            GetSubFoldersForDocumentLibrary(Web, sFolderPath, ref errExceptionMsg, ref arrFolders);
                        }
                        else
                        {
                            GetSubFoldersForLists(Web, sFolderPath, ref errExceptionMsg, ref arrFolders);
                        }
                    }
                    catch (Exception)
                    {
                        // Swallow it up. We dont show in browse  !!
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


        /// <summary>
        /// Gets all the virtual servers accessible to the current user.
        /// Mandatory Method 
        /// NOTE: THIS IS DEPRECATED IN THE 3.0 VERSION AND IS SUBJECT TO RIPCORD
        /// </summary>
        /// <param name="errExceptionMsg">Error string</param>
        /// <param name="filename">out put file that contains the list of virtual servers</param>
        /// <param name="bAppendToFile">determines whether file should be
        /// 1) overwritten and start from fresh or 
        /// 2) appended to contain more info</param>
        /// <param name="sClientName">Name of client</param>
        /// <param name="sBinDir">Full path to the sharepoint web's bin directory. (wwwroot/bin/)</param>
        /// <param name="sInstance">name of the Instance</param>
        /// <param name="bUpdateRecallMenu">Whether the IIS menu item recall should be updated</param>
        /// <param name="bWebConfigModified">Output flag whether IIS web config file needed changes or not</param>
        /// <param name="bRecallMenuAdded">Output flag if a new ISAPI Recall Menu module is to be added to the IIS configuration file</param>
        /// <returns>0 on success -1 for fail and fills the errExceptionMsg object</returns>
        public int GetVirtualServers(ref string errExceptionMsg, ref string filename, bool bAppendToFile, string sClientName, string sBinDir, string sInstance, bool bUpdateRecallMenu, ref bool bWebConfigModified, ref bool bRecallMenuAdded)
        {
            int retVal = -1;

            try
            {
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Executing Method");
                // The sequence is raised before the temp name is made, so each call writes to a
                // new file.
                mFileSequence ++;
                ArrayList allVirtualServers = new ArrayList();
                Hashtable UniqueVirtualServers = new Hashtable();
                retVal = GetBrowseArray(ref errExceptionMsg, ref allVirtualServers, null, null, null, null, false);
                if(retVal < 0)
                {
                    return retVal;
                }

                string serverString="";
                if(!bAppendToFile)
                {
                    GetTempFileName(ref errExceptionMsg, ref filename, null, null, null, null);

                    // if this is successive call and we are not appending to file, delete the file;
                    if(File.Exists(filename))
                        File.Delete(filename);
                }
                else
                {
                    // For now, we need to make sure that our backedup entries show off first
                    // in the list. This is required by the IIS Module Recall menu
                    using (System.IO.StreamReader reader = File.OpenText(filename))
                    {
                        while((serverString = reader.ReadLine()) != null)
                        {
                            if(!UniqueVirtualServers.ContainsKey(serverString.Trim()))
                                UniqueVirtualServers.Add(serverString.Trim(), serverString.Trim());
                        }
                         
                        reader.Close();
                    }
                }


                StreamWriter writer = new StreamWriter(filename, bAppendToFile, Encoding.UTF8);

                foreach(Object o in allVirtualServers)
                {
                    // Newer server versions write every server, duplicates included; only the 2003
                    // version filters out names already in the file.
                    if(GetSPVersion() > (int)SPDocServerVersion.SP2K3_VERSION || !UniqueVirtualServers.ContainsKey(o.ToString()))
                        writer.WriteLine(o.ToString());
                }

                writer.Flush();
                writer.Close();
                m_arrTempFiles.Add(filename);

                //
                // Remember that by this time, the Virtual Server Information should be appended
                // To the per-database browse or arrTempFile in non-IIS mode
                //
                if(bUpdateRecallMenu)
                {
                    retVal = UpdateAllWebConfigFiles(
                                        ref errExceptionMsg, 
                                        sClientName, 
                                        sBinDir, 
                                        sInstance, 
                                        ref bWebConfigModified, 
                                        ref bRecallMenuAdded,
                                        allVirtualServers);
                }

            }
            catch(Exception exc)
            {
                errExceptionMsg = exc.ToString();
            }


            return retVal;
        }

        /// <summary>
        /// Obtains browse information for choice-based backups from the UI
        /// NOTE: THIS IS DEPRECATED IN THE 3.0 VERSION AND IS SUBJECT TO RIPCORD
        /// </summary>
        /// <param name="errExceptionMsg"></param>
        /// <param name="filename"></param>
        /// <param name="sVirtualServerUrl"></param>
        /// <param name="sSiteUrl"></param>
        /// <param name="sWebUrl"></param>
        /// <param name="sFolderPath"></param>
        /// <param name="bGetAreaListingFolder"></param>
        /// <returns></returns>
        public int GetBrowseInfo(ref string errExceptionMsg, ref string filename, string sVirtualServerUrl, string sSiteUrl, string sWebUrl, string sFolderPath, bool bGetAreaListingFolder)
        {
            try                
            {
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Executing Method");
                mFileSequence ++;
                int retVal = -1;
                ArrayList arrItems = new ArrayList();

                GetTempFileName(ref errExceptionMsg, ref filename, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath);

                //
                // For command-line backups, always browse as this by-passes the 
                // idx file optimization
                //
                if (m_nJobId <= 0)    //EBS requires browse-data to be re-read
                {
                    File.Delete(filename);
                }

                // add to file tempFilesArray so it gets deleted when we get an abort
                m_arrTempFiles.Add(filename);

                // An existing file is reused until one rescan happens; after that m_bScanAgain
                // stays true and every later call rescans.
                if(File.Exists(filename) && !m_bScanAgain) // we can reuse this
                {
                    return 0;
                }
                else
                {
                    m_bScanAgain = true;
                }

                retVal =GetBrowseArray(ref errExceptionMsg, ref arrItems, sVirtualServerUrl, sSiteUrl, sWebUrl, sFolderPath, bGetAreaListingFolder);
                if(retVal < 0)
                {
                    return retVal;
                }

                // Now write out the filenames
                StreamWriter writer = new StreamWriter(filename, false, Encoding.UTF8);
                foreach(Object o in arrItems)
                    writer.WriteLine(o);


                writer.Flush();
                writer.Close();
            }
            catch(Exception exc)
            {
                errExceptionMsg = exc.ToString();
            }


            return 0;
        }

        public  int GetTempFileName(ref string errExceptionMsg, ref string sFilename, string sVirtualServerUrl, string sSiteUrl, string sWebUrl, string sFolderPath)
        {

            // lets make it temp files and have a cleanup that deletes at the end of an operation
            if(sVirtualServerUrl == null || sVirtualServerUrl.Length == 0)
                sFilename = String.Format(@"{0}\VS{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);
            else if(sSiteUrl == null || sSiteUrl.Length == 0)
                sFilename = String.Format(@"{0}\Sites{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);
            else if(sWebUrl == null || sWebUrl.Length == 0)
                sFilename = String.Format(@"{0}\WebSites{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);
            else if(sFolderPath == null || sFolderPath.Length == 0)
                sFilename = String.Format(@"{0}\Folders{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);
            else
                sFilename = String.Format(@"{0}\SubFolders{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);

            return 0;
        }


        public int GetBrowseArray(ref string errExceptionMsg, ref ArrayList arrItems, string sVirtualServerUrl, string sSiteUrl, string sWebUrl, string sFolderPath, bool bGetAreaListingFolder)
        {
            int retVal = -1;
            try
            {
                // Fields are checked in order; the first empty one picks the level to list, so the
                // later arguments are ignored.
                if(sVirtualServerUrl == null || sVirtualServerUrl.Length==0)
                    retVal = GetAllVirtualServers(ref errExceptionMsg, ref arrItems);
                else if(sSiteUrl == null || sSiteUrl.Length==0)
                    retVal = GetAllSitesForVirtualServer(sVirtualServerUrl, ref errExceptionMsg, ref arrItems);
                else if (sWebUrl == null || sWebUrl.Length==0)
                    retVal = GetAllWebsForSite(sSiteUrl, ref errExceptionMsg, ref arrItems);
                else if(sFolderPath == null || sFolderPath.Length == 0)
                    retVal = GetAllFoldersForWeb(sVirtualServerUrl, sWebUrl, bGetAreaListingFolder, ref errExceptionMsg, ref arrItems);
                else
                    retVal = GetSubFoldersForFolder(sWebUrl, sFolderPath, ref errExceptionMsg, ref arrItems);
            }
            catch(Exception exc)
            {
                errExceptionMsg = exc.ToString();
            }
            return retVal;
        }


        /// <summary>
        /// This method is required for mocking purposes and makes the class more testable
        /// </summary>
        /// <param name="nJobID"></param>
        /// <param name="bCreateStubs"></param>
        /// <param name="referenceTime"></param>
        /// <returns></returns>
        public virtual DMHandler GetDMHandler(long nJobID, bool bCreateStubs, uint referenceTime)
        {
            return new DMHandler(nJobID, bCreateStubs, referenceTime);
        }

        public void SetDMFlag()
        {
            m_bIsDM = true;
        }

        /// <summary>
        /// Initializes the agent
        /// </summary>
        /// <param name="errExceptionMsg">Error string</param>
        /// <param name="sAgentDirectory">Directory to write temp files - $Base/AppName/Instance/JobID</param>
        /// <param name="sBaseDirectory">Base Directory </param>
        /// <param name="sInstance">Name of Instance</param>
        /// <param name="sAppName">Name of Application</param>
        /// <param name="iAppType">App type identifer for versioning</param>
        /// <param name="nJobId">JobId of Current Operation</param>
        /// <param name="iDebugLevel">Debug Level</param>
        /// <param name="strDbPath">Db files Directory</param>
        /// <param name="bCreateIfDbNotFound">Create database</param>
        /// <param name="createStubs">If true create stubs - Always set to True</param>
        /// <param name="referenceTime">Reference time for DM operations (Ignored for now)</param>
        /// <param name="sUserName">username for authentication</param>
        /// <param name="sPassword">password for authentication</param>
        /// <returns></returns>
        public int InitializeDM(ref string errExceptionMsg, string sAgentDirectory, string sBaseDirectory, string sInstance, 
            string sAppName, int iAppType, long nJobId, int iDebugLevel, string strDbPath, bool bCreateIfDbNotFound, bool createStubs, uint referenceTime, string sUserName, string sPassword)
        {
            try
            {
                //
                // Pre-3.0 Versions: the EvEventLogger singleton class has to be properly initialized only once
                // per instance. The rest of all the times even the Initialize
                // call doesnt have any effect
                // This was being done inside every operation and was bloating up the code across all the APIs
                // With 3.0 we have consolidated all the calls into a single call
                //
                ManagedLogging.EvEventLogger.Instance.Initialize(
                    sAppName,
                    sInstance,
                    nJobId
                    );

                m_bIsDM = true;

                //
                // This is the file sequence count of how many File Iterators have generated.
                // Since we now create a new file for each GetOpenFileList call, we keep
                // track of how many file iterators we have generated so far so that 
                // GetGetTempFileName can generate a unique filename
                //
                mFileSequence = 0;

                m_sAgentDirectory = sAgentDirectory;
                m_sBaseDirectory = sBaseDirectory;
                m_sInstance = sInstance;
                m_sAppName = sAppName;
                m_iAppTypeId= iAppType;
                m_nJobId = nJobId;
                m_iDebugLevel = iDebugLevel;

                ASCIIEncoding ascii = new ASCIIEncoding();
                // The separator between file name and version label is the single ASCII character
                // 20, made here once per job.
                Byte[] encodedBytes = new Byte[] { 20 }; // asciicode 20
                Char[] asciiSep = new Char[ascii.GetCharCount(encodedBytes, 0, encodedBytes.Length)];
                ascii.GetChars(encodedBytes, 0, encodedBytes.Length, asciiSep, 0);
                m_asciiSepFileNameVersionString = new string(asciiSep);

                // The handler must exist before the database is opened, because the open database
                // is then handed to it.
                m_DMHandler = GetDMHandler(nJobId, createStubs, referenceTime);

                m_pDBInterface = new DBInterface();
                if(m_pDBInterface.OpenDatabase(ref errExceptionMsg, strDbPath, bCreateIfDbNotFound) < 0)
                {
                    return -1;
                }
                m_DMHandler.DBAccess = m_pDBInterface;
                m_DMHandler.EBSMode = m_bEBSMode;
                m_sUserName = sUserName;
                m_sPassword = sPassword;

                m_bIsUseOMAPIForBackup = true;
                
                // A job fails here unless EBS mode is on; the database and handler are already set
                // up by then.
                if(!m_bEBSMode)
                {
                    errExceptionMsg = "Ebs is not enabled. Please reinstall SharePoint Archiver agent, using latest Simpana package";
                    return -1;
                }

                if (m_nLargeFileSizeThresholdVal == 0)
                {
                    // A zero threshold means none was given, and the default of 52,428,800 bytes
                    // (50 × 1024 × 1024) is used.
                    m_nLargeFileSizeThresholdVal = 52428800L; //set to default (50 MB) in case not set by cs                    
                }
            }
            catch(Exception exc)
            {
                errExceptionMsg = exc.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Stores the rule matrix to be used for the operation
        /// </summary>
        /// <param name="errExceptionMsg">Error String</param>
        /// <param name="strRuleMatrix">Rule matrix</param>
        /// <returns>0 on success -1 on failure</returns>
        public int SetRuleMatrix(ref string errExceptionMsg, string strRuleMatrix)
        {
            try
            {
                m_strRuleMatrix = strRuleMatrix;
            }
            catch (Exception exc)
            {
                errExceptionMsg = exc.ToString();
                return -1;
            }

            return 0;
        }
        
        /// <summary>
        /// Passes the given file ids on to the DM handler for post-stub pruning.
        /// </summary>
        /// <param name="errExceptionMsg">Error String</param>
        /// <param name="fileIds">File ids to prune</param>
        /// <returns>0 on success -1 on failure</returns>
        public int PrunePostStub(ref string errExceptionMsg, ref IXMLHelper fileIds)
        {            
            // Calling this before InitializeDM throws, since m_DMHandler is created there.
            if (m_DMHandler.PrunePostStub(ref errExceptionMsg, ref fileIds) < 0)
            {
                return -1;
            }            
            else
            {
                return 0;
            }
        }
    }
}
