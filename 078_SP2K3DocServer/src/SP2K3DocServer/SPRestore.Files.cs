/*
 * Restores one backed-up file into a SharePoint web. RestoreFile works out the target web from the
 * site, web and folder strings, opens it, and lets RestoreView decide whether the entry needs
 * item-level handling. When it does, web metadata and area listings go to their own restorers.
 * Other entries have their target list looked up and their backup XML and metadata parsed, and
 * then either an exported package is run through unzip.exe and the SharePoint import API, or
 * parent folders are created and the entry is restored as a list item or a document. Fields such
 * as m_otherList, m_importSettings, m_bOtherListExists and m_htCachedFolderPaths carry state
 * between these steps and other members of the partial class, while the stub helpers build
 * placeholder content for files whose data is held in the blob store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Web.Services;
using System.Xml;
using System.IO;
using ManagedUtils;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using SPDocInterface;
using ManagedLogging;
using FPSEHandler;
using CVxmlUtils;
using SP2K3DocServer.XMLUtil;
using SPSQLExceptions = SPSQLConnection.ExceptionHandler;
using SPSQLConstants = SPSQLConnection.Constants;
using SPSQLConfiguration = SPSQLConnection.Configuration;
using SPSQLCollector = SPSQLConnection.MetadataCollector;
using SP2K3DocServer.DataMigration;
using Microsoft.SharePoint.Deployment;
using Microsoft.SharePoint.Utilities;
using System.DirectoryServices;
using System.Runtime.InteropServices;

namespace SP2K3DocServer
{
    public partial class SPRestore : SPDocInterface.ISPRestore
    {
        /// <summary>
        /// Returns an ExtendedError code, 1000 when the target list cannot be found, or a value
        /// passed on from RestoreView or one of the restorers. errExceptionMsg receives the failure
        /// text, but path parsing problems are only recorded there and the restore carries on.
        /// newSPFile is filled only by the document library path.
        /// </summary>
        public int RestoreFile(
                    ref string errExceptionMsg,
                    string filepath,
                    string sVirtualServerUrl,
                    string sSiteUrl,
                    string sWebUrlIn,
                    string sFolderPath,
                    string sFilename,
                    ref SPFile newSPFile
                                 )
        {
            int iResult = (int)ExtendedError.EXTERR_SUCCESS;
            // Set when ParseXMLFile reports EXTERR_FILE_TOO_BIG_FOR_BACKUP; such an entry, unless
            // it belongs to another list, then ends with success without any content being
            // written.
            bool bIsDispFormFile = false;
            byte[] fileData = null;
                
            try 
            {
                //Out of place restore and template gallery item, skip it
                if (m_bIsRestoreOutOfPlace)
                {
                    // This check runs before any SPSite or SPWeb is opened, so returning here
                    // leaves nothing to close.
                    string fn2 = GetFolderNameOrTitleFromPath(sFolderPath, 100);
                    if (IsStandardTemplateGallery(fn2))
                        return (int)ExtendedError.EXTERR_SUCCESS;
                }

                //	reset information about the file retrieved from the blob store
                if (Utils.WrapSetUploadedFileInfo("", 0) == -1)
                    return (int)ExtendedError.EXTERR_GENERIC_ERROR;
                // Clearing the store-data flag stops a value such as 0x10, set by
                // GetFileContentsDataForStubbedFile for an earlier stubbed file, from carrying
                // over to this file.
                Utils.WrapSetStoreDataFlag(0);

                int iRetValue = 0;

                string newWebUrl;
                // A web created earlier for the out-of-place restore takes precedence; an empty
                // string means none was created.
                if (m_bIsRestoreOutOfPlace && m_sOutOfPlaceRestoreWebCreated != "")
                    newWebUrl = m_sOutOfPlaceRestoreWebCreated;
                else
                    newWebUrl = sWebUrlIn;

                string sServerRelativeUrl = sFolderPath;
                string sRestoreWeb = "";
                // Only a folder path holding both separators is split at its first backslash. For
                // example, "sites/hr/team\Docs/Sub" gives sRestoreWeb "sites/hr/team" and
                // sFolderPath "Docs/Sub".
                if (sServerRelativeUrl.IndexOf('/') != -1 && sServerRelativeUrl.IndexOf('\\') != -1)
                {
                    int i = sServerRelativeUrl.IndexOf("\\");
                    try 
                    {
                        sRestoreWeb = sServerRelativeUrl.Substring(0, i);
                        i++;
                        sFolderPath = sServerRelativeUrl.Substring(i);
                    }
                    catch(Exception)
                    {
                        errExceptionMsg = "Error parsing '"+sFolderPath+"'";
                    }

                    // Only the last segment of sRestoreWeb is appended, so "sites/hr/team" adds
                    // "/team" to newWebUrl. With no '/', LastIndexOf gives -1, j becomes 0 and the
                    // whole string is appended.
                    int j = sRestoreWeb.LastIndexOf('/');
                    try
                    {
                        j++;
                        newWebUrl = string.Format("{0}/{1}", newWebUrl, sRestoreWeb.Substring(j));
                    }
                    catch (Exception)
                    {
                        errExceptionMsg = "Error parsing '" + sRestoreWeb + "'";
                    }
                }

                //For restore out of place we need to give just url not folder name
                if (m_bIsRestoreOutOfPlace && sWebUrlIn.IndexOf('\\') != -1)
                {
                    int i = sWebUrlIn.IndexOf("\\");
                    try
                    {
                        newWebUrl = sWebUrlIn.Substring(0, i);
                    }
                    catch (Exception)
                    {
                        errExceptionMsg = string.Format("Error removing back-slash from Web Url '{0}'.", sWebUrlIn);
                        return -1;
                    }
                }

                SPSite spSite = null;
                SPWeb spWeb = null;
                // The comparison ignores case. When the two URLs match, the URL is opened directly
                // as a site and its root web is used; otherwise the web is looked up inside the
                // site collection at sSiteUrl.
                if (sSiteUrl.ToLower() != newWebUrl.ToLower())
                {
                    bool bOpenedWeb = false;
                    string sRelativeWebAddress = "";
                    try
                    {
                        // The name taken from the URL is turned into a path relative to sSiteUrl;
                        // a null or empty result means the root web of the site collection.
                        sRelativeWebAddress = GetWebNameFromUrl(ref errExceptionMsg, newWebUrl);
                        if (sRelativeWebAddress != null && sRelativeWebAddress.Length > 0)
                            sRelativeWebAddress = GetSiteRelativeWebPath(sSiteUrl, newWebUrl, sRelativeWebAddress);
                        spSite = new SPSite(sSiteUrl);
                        if (sRelativeWebAddress == null || sRelativeWebAddress.Length == 0)
                            spWeb = spSite.OpenWeb();
                        else
                            spWeb = spSite.AllWebs[sRelativeWebAddress];
                        // Reading ID touches the opened web, so a web that cannot be reached
                        // raises its exception inside this try block and clears bOpenedWeb.
                        string spWebGuid = spWeb.ID.ToString();
                        bOpenedWeb = true;
                    }
                    catch (Exception)
                    {
                        bOpenedWeb = false;
                    }
                    if (!bOpenedWeb)
                    {
                        string subWebName = "";
                        // Fallback: IsWebAnArea may rewrite newWebUrl by ref and supply
                        // subWebName. The objects opened by the failed attempt are closed before a
                        // new SPSite is opened at the rewritten URL.
                        if (IsWebAnArea(ref newWebUrl, ref subWebName))
                        {
                            if (spWeb != null)
                                spWeb.Close();
                            if (spSite != null)
                                spSite.Close();
                            spSite = new SPSite(newWebUrl);
                            spWeb = spSite.AllWebs[subWebName];
                            bOpenedWeb = true;
                        }
                    }
                    if (!bOpenedWeb)
                    {
                        if (spWeb != null)
                            spWeb.Close();
                        if (spSite != null)
                            spSite.Close();

                        // A web that cannot be opened by either route is reported as
                        // EXTERR_FILE_MOVEDTOTRASH rather than as a generic error.
                        return (int)ExtendedError.EXTERR_FILE_MOVEDTOTRASH;
                    }
                }
                else
                {
                    try
                    {
                        //Open the site
                        spSite = new SPSite(newWebUrl);
                        spWeb = spSite.OpenWeb();
                        string spWebGuid = spWeb.ID.ToString();
                    }
                    catch (Exception)
                    {
                        if (spWeb != null)
                            spWeb.Close();
                        if (spSite != null)
                            spSite.Close();

                        return (int)ExtendedError.EXTERR_FILE_MOVEDTOTRASH;
                    }
                }

                // tmp is the folder path with forward slashes and is used for the
                // WEB_METADATA_FILES and AREA_LISTINGS checks, the list lookup, folder creation
                // and the cache key. sFolderPath keeps its original form for RestoreView and the
                // RootObjectMap URL.
                string tmp = sFolderPath.Replace('\\', '/');
                Hashtable htMetaData = null;
                // RestoreView decides what happens next: only a return of 2 continues into item
                // restore, and every other value, success or error, goes back to the caller after
                // the web and site are closed.
                iRetValue =RestoreView(ref errExceptionMsg, filepath, spWeb,newWebUrl, sFolderPath, sFilename);
                switch(iRetValue)
                {
                    default:
                        if (spWeb != null)
                            spWeb.Close();
                         if (spSite != null)
                             spSite.Close();
                         return iRetValue;

                            // Both the web metadata branch and the area listing branch end the
                            // call themselves on success or on error, closing the web and site
                            // first.
                            case 2:
                            {
                                /// Take some Additional  Action.
                                /// There are some hideen forms such as forms/ allitems.aspx etc.
                                /// The Form code is in filepath\filename.aspx and filepath\filename.aspx.htm)
                                /// Similarly there are html 1993 gateway sites. ( Several thousand).
                                /// stored in the directory  _private/_cvws/<> .aspx .htm and
                                ///  .aspx.txt 

                                if (tmp == WEB_METADATA_FILES)
                                {
                                    // A negative result from the web metadata restore becomes
                                    // EXTERR_GENERIC_ERROR; any other result ends the call with
                                    // success.
                                    int iResVal = RestoreWebMetaDataFile(ref errExceptionMsg, ref htMetaData, spWeb, filepath, sSiteUrl, newWebUrl, sFolderPath, sFilename);
                                    if (iResVal < 0)
                                    {
                                        ///clean hash table
                                        htMetaData.Clear();

                                        if (spWeb != null)
                                            spWeb.Close();
                                        if (spSite != null)
                                            spSite.Close();
                                        return (int)ExtendedError.EXTERR_GENERIC_ERROR;
                                    }
                                    try { htMetaData.Clear(); }
                                    catch (Exception) { }

                                    if (spWeb != null)
                                        spWeb.Close();
                                    if (spSite != null)
                                        spSite.Close();
                                    return (int)ExtendedError.EXTERR_SUCCESS;
                                }
                                else if (tmp == AREA_LISTINGS)
                                {
                                    // RestoreAreaListing returns -1 for failure and success for
                                    // done. -2, and any value not listed, fall through into the
                                    // list item path below.
                                    iResult = RestoreAreaListing(ref errExceptionMsg, ref htMetaData, spWeb, filepath, sSiteUrl, newWebUrl);
                                    switch (iResult)
                                    {
                                        case -2:
                                            break;
                                        case -1:
                                            htMetaData.Clear();
                                            if (spWeb != null)
                                                spWeb.Close();
                                            if (spSite != null)
                                                spSite.Close();
                                            return (int)ExtendedError.EXTERR_GENERIC_ERROR;
                                        case (int)ExtendedError.EXTERR_SUCCESS:
                                            {
                                                try { htMetaData.Clear(); }
                                                catch (Exception) { }

                                                if (spWeb != null)
                                                    spWeb.Close();
                                                if (spSite != null)
                                                    spSite.Close();
                                                return (int)ExtendedError.EXTERR_SUCCESS;
                                            }
                                    }
                                }

                                // AllowUnsafeUpdates lets the object-model writes below go ahead
                                // on this web without a form digest check.
                                spWeb.AllowUnsafeUpdates = true;
                                string folderName = GetFolderNameOrTitleFromPath(tmp, 100);

                                bool fixItFastMode = false;
                                SPWeb web_for_gallery = spWeb;

                                SPSite site_for_gallery = null;
                                // For a standard template gallery, the list lookup uses a web
                                // opened from a new SPSite at the same site URL. fixItFastMode
                                // marks that case so that only this extra web is closed after the
                                // lookup, while spWeb stays open.
                                if (IsStandardTemplateGallery(folderName))
                                {
                                    site_for_gallery = new SPSite(spWeb.Site.Url);
                                    web_for_gallery = site_for_gallery.OpenWeb();
                                    fixItFastMode = true;
                                }

                                bool bOtherListExists = true;
                                // In DM mode the lookup is skipped: bOtherListExists stays true
                                // and m_otherList keeps whatever value it already had.
                                if (!m_bDMMode)
                                {
                                    SPListCollection lists = web_for_gallery.Lists;
                                    lists.IncludeRootFolder = true;
                                    try
                                    {
                                        // Only the first path segment names the list. For example,
                                        // "Shared Documents/Sub/Deep" gives "Shared Documents"; a
                                        // path with no '/' or a leading '/' is used whole.
                                        int pathNameEnd = tmp.IndexOf('/');
                                        string folderNamePath = tmp;
                                        if (pathNameEnd > 0)
                                        {
                                            folderNamePath = tmp.Substring(0, pathNameEnd);
                                        }
                                        try
                                        {
                                            // The list is looked up first by the name variant from
                                            // mode 101, then by mode 100 if the indexer throws. If
                                            // both fail, the outer catch marks the list as
                                            // missing.
                                            m_otherList = lists[GetFolderNameOrTitleFromPath(folderNamePath, 101)];
                                        }
                                        catch
                                        {
                                            m_otherList = lists[GetFolderNameOrTitleFromPath(folderNamePath, 100)];
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        bOtherListExists = false;
                                    }
                                }
                                if (fixItFastMode)
                                    web_for_gallery.Close();

                                m_bOtherListExists = bOtherListExists;
                                if (!m_bOtherListExists)
                                {
                                    if (spWeb != null)
                                        spWeb.Close();
                                    if (spSite != null)
                                        spSite.Close();
                                    // With no target list found, the call ends with 1000 after
                                    // closing the web and site.
                                    return 1000;
                                }

                                string FullPathToFile = "";

                                // ParseXMLFile fills the metadata table, the file content and the
                                // path of the item XML, and may also change sFilename by ref. A
                                // negative result is returned at once.
                                iResult = ParseXMLFile(ref errExceptionMsg, ref htMetaData, ref fileData, filepath, ref FullPathToFile, ref sFilename);
                                if (iResult < 0)
                                    return iResult;

                                if (iResult == (int)ExtendedError.EXTERR_FILE_TOO_BIG_FOR_BACKUP)
                                    bIsDispFormFile = true;

                                //Incase export interface is used restore file through export interface.
                                string isUseExportInterface = (string)htMetaData["IsUseExportInterface"];
                                // The mere presence of the IsUseExportInterface key, whatever its
                                // value, selects the export package path instead of the XML item
                                // restore.
                                if (isUseExportInterface != null)
                                {
                                    // The content is written as an archive next to the backup
                                    // file, named filepath plus ".zip".
                                    string ZipFile = string.Format(filepath + ".zip");
                                    System.IO.File.WriteAllBytes(ZipFile, fileData);
                                    if (System.IO.File.Exists(ZipFile))
                                    {
                                        try
                                        {
                                            string destPath = ""; ;
                                            // The staging folder sits in the directory of filepath
                                            // and is named after sFilename. For example,
                                            // "D:\work\item1" with "report.docx" gives
                                            // "D:\work\report.docx". If filepath has no backslash
                                            // past the first character, destPath stays empty.
                                            int lastIndex = filepath.LastIndexOf('\\');
                                            if (lastIndex > 0)
                                            {
                                                destPath = filepath.Remove(lastIndex) + "\\" + sFilename;
                                                Directory.CreateDirectory(destPath);
                                            }
                                            System.Diagnostics.Process procObj = new System.Diagnostics.Process();
                                            procObj.StartInfo.FileName = m_sBaseDirectory + "\\unzip.exe";
                                            // With -j, unzip drops the directory structure stored
                                            // in the archive, so every entry lands directly in
                                            // destPath; the import below then reads from there as
                                            // FileLocation.
                                            procObj.StartInfo.Arguments = string.Format("-j \"{0}\" -d \"{1}\"", ZipFile, destPath);

                                            procObj.StartInfo.CreateNoWindow = true;
                                            procObj.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                                            bool bStarted = procObj.Start();
                                            if (bStarted == false)
                                                EvEventLogger.Instance.DebugLvl((int)DEBUG_LEVEL.LogLvlOne, "RestoreFile", "Failed to start zip process.");

                                            // The wait is at most 120 * 1000 ms, two minutes; on
                                            // timeout the process is killed. A start failure or a
                                            // nonzero exit code is only logged, and the import is
                                            // still attempted.
                                            bool bOK = procObj.WaitForExit(120 * 1000);

                                            if (bOK == false)
                                            {
                                                EvEventLogger.Instance.DebugLvl((int)DEBUG_LEVEL.LogLvlOne, "RestoreFile", "unzip process returned as wait failed.");
                                                procObj.Kill();
                                            }
                                            if (procObj.ExitCode != 0)
                                                EvEventLogger.Instance.DebugLvl((int)DEBUG_LEVEL.LogLvlOne, "RestoreFile", "zip process returned exit code {0}", procObj.ExitCode);

                                            bool updateRootObjectMap = true;
                                            bool bRetainIdentity = false;
                                            string listId = "";
                                            if ((string)htMetaData["ListId"] != null)
                                                listId = (string)htMetaData["ListId"];
                                            // The list IDs are compared ignoring case. A ListId
                                            // missing from the metadata leaves "", which never
                                            // equals a GUID string, so bRetainIdentity becomes
                                            // true.
                                            if (m_otherList.ID.ToString().ToLower() != listId.ToLower())
                                            {
                                                bRetainIdentity = true;
                                                EvEventLogger.Instance.DebugLvl((int)DEBUG_LEVEL.LogLvlTwo, "RestoreFile", "Modified List Id: {0}", m_otherList.ID.ToString());
                                            }
                                            //Out of place restore or source and destination are not same, It will update root objmap.
                                            if (m_bIsRestoreOutOfPlace || bRetainIdentity)
                                            {
                                                // RootObjectMap.xml is rewritten only if it exists
                                                // in the staging folder. Each root object whose
                                                // IsDependency is "false" in any case is retargeted;
                                                // dependencies and nodes without the attribute are
                                                // left as they are.
                                                string rootObjectMap = destPath + "\\RootObjectMap.xml";
                                                if (System.IO.File.Exists(rootObjectMap))
                                                {
                                                    XmlDocument xmlDocument = new XmlDocument();
                                                    XmlNode xmlNode; ;
                                                    using (XmlReader reader = XmlReader.Create(rootObjectMap))
                                                    {
                                                        xmlDocument.Load(reader);
                                                        xmlNode = xmlDocument["RootObjects"];
                                                    }

                                                    foreach (XmlNode xmlRootObjectNode in xmlNode.ChildNodes)
                                                    {
                                                        string dependencyUrl = "";
                                                        if (xmlRootObjectNode.Attributes["IsDependency"] != null)
                                                            dependencyUrl = xmlRootObjectNode.Attributes["IsDependency"].Value;

                                                        if (dependencyUrl.ToLower() == bool.FalseString.ToLower())
                                                        {
                                                            if (xmlRootObjectNode.Attributes["WebUrl"] != null)
                                                                xmlRootObjectNode.Attributes["WebUrl"].Value = spWeb.ServerRelativeUrl;
                                                            if (xmlRootObjectNode.Attributes["Url"] != null)
                                                            {
                                                                // For example, ServerRelativeUrl "/sites/a",
                                                                // sFolderPath "Docs" and sFilename "x.docx" give
                                                                // "/sites/a/Docs/x.docx".
                                                                string url = spWeb.ServerRelativeUrl + "/" + sFolderPath + "/" + sFilename;
                                                                xmlRootObjectNode.Attributes["Url"].Value = url;
                                                            }
                                                        }
                                                    }
                                                    // The reader's using block has already ended, so the
                                                    // map file is no longer open for reading when it is
                                                    // written back over itself.
                                                    using (XmlWriter writer = XmlWriter.Create(rootObjectMap))
                                                    {
                                                        xmlDocument.Save(writer);
                                                    }
                                                }
                                                // Once the map has been retargeted, or the target is
                                                // out of place, updateRootObjectMap is false and
                                                // becomes RetainObjectIdentity false below. Only an
                                                // in-place restore into the same list keeps object
                                                // identity.
                                                updateRootObjectMap = false;
                                            }
                                            EvEventLogger.Instance.DebugLvl((int)DEBUG_LEVEL.LogLvlTwo, "RestoreFile", "Item RetainIdentity : {0}", updateRootObjectMap.ToString());
                                            // FileCompression is false because the package has
                                            // already been unpacked into destPath. Versions are
                                            // appended, security and user date/time data are
                                            // imported, and non-fatal errors do not stop the
                                            // import. An exception from Validate lands in the
                                            // catch below.
                                            SPImportSettings importSettings = new SPImportSettings();
                                            importSettings.SiteUrl = spWeb.Site.Url;
                                            importSettings.WebUrl = spWeb.Url;
                                            importSettings.FileCompression = false;
                                            importSettings.RetainObjectIdentity = updateRootObjectMap;
                                            importSettings.CommandLineVerbose = false;
                                            importSettings.HaltOnNonfatalError = false;
                                            importSettings.FileLocation = destPath;
                                            importSettings.UpdateVersions = SPUpdateVersions.Append;
                                            importSettings.IncludeSecurity = SPIncludeSecurity.All;
                                            importSettings.UserInfoDateTime = SPImportUserInfoDateTimeOption.ImportAll;
                                            importSettings.Validate();

                                            // The settings reach ImportThread through
                                            // m_importSettings, so the field must be assigned
                                            // before Start. Join blocks until the import thread
                                            // ends, so the import runs synchronously from this
                                            // method's point of view.
                                            m_importSettings = importSettings;
                                            Thread thread = new Thread(ImportThread);
                                            thread.Start();
                                            thread.Join();

                                            // The staging folder and everything unzipped into it
                                            // are deleted recursively after the import.
                                            if (destPath.Length > 0)
                                            {
                                                EvEventLogger.Instance.DebugLvl((int)DEBUG_LEVEL.LogLvlOne, "RestoreFile", "Cleanup stage folder {0}", destPath);
                                                if (Directory.Exists(destPath))
                                                    Directory.Delete(destPath, true);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            string MainErrorMessage = string.Format("Error restoring file {0} to folder {1} in Web {2} using Import interface.\n\n", sFilename, sFolderPath, sWebUrlIn);
                                            errExceptionMsg = MainErrorMessage + ex.Message;
                                            iResult = (int)ExtendedError.EXTERR_GENERIC_ERROR;
                                        }
                                        // The zip is deleted whether the import succeeded or not.
                                        // The break leaves the switch, skipping the XML item
                                        // restore, and goes to the common cleanup, which returns
                                        // iResult.
                                        System.IO.File.Delete(ZipFile);
                                        break;
                                    }
                                }
                                // When iWaitForXmlModification is 1, the path is passed through
                                // EscapeXMLData before XMLHelper loads it.
                                if (iWaitForXmlModification == 1)
                                    FullPathToFile = EscapeXMLData(FullPathToFile);

                                XMLHelper helper = new XMLHelper();
                                if (!helper.Load(FullPathToFile))
                                    return (int)ExtendedError.EXTERR_GENERIC_ERROR;

                                // The item type from the metadata chooses between the other-list
                                // restore and the document library restore below.
                                int itemType = GetItemType(ref errExceptionMsg, ref htMetaData);


                                string cacheKey = newWebUrl + "|" + tmp;
                                bool cacheHit = false;
                                if (m_htCachedFolderPaths.ContainsKey(cacheKey))
                                    cacheHit = true;
                                if (!m_bDMMode)
                                {
                                    SPFolder spFolder = null;
                                    try
                                    {
                                        // A folder lookup failure is swallowed;
                                        // CreateParentFolders runs either way.
                                        spFolder = spWeb.GetFolder(GetFolderNameOrTitleFromPath(tmp, 100));
                                        SPFileCollection tmpSpFiles = spFolder.Files;
                                        string url = spFolder.Url + "/" + sFilename;
                                        if (cacheHit == false && spFolder.Exists)
                                            // file exists we still need to parent folders in the object cache
                                            cacheHit = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        ex.ToString();
                                    }
                                    // CreateParentFolders may replace spWeb through ref. Any
                                    // result other than success ends the call after the metadata
                                    // is cleared and the web and site are closed.
                                    iResult = CreateParentFolders(ref errExceptionMsg, ref htMetaData, ref spWeb, tmp);
                                    switch (iResult)
                                    {
                                        case (int)ExtendedError.EXTERR_SUCCESS:
                                            break;
                                        default:
                                            {
                                                /// clean Hash Table
                                                htMetaData.Clear();

                                                if (spWeb != null)
                                                    spWeb.Close();
                                                if (spSite != null)
                                                    spSite.Close();
                                                return iResult;
                                            }
                                    }
                                }
                                else
                                    cacheHit = true;

                                // Hashtable.Add throws on a duplicate key, so the web/folder pair
                                // is added only when it is absent; this happens in both DM and
                                // non-DM mode.
                                if (!m_htCachedFolderPaths.ContainsKey(cacheKey))
                                    m_htCachedFolderPaths.Add(cacheKey, cacheKey);

                                if ((int)ItemType.IN_OTHER_LIST == itemType)
                                {
                                    iResult = RestoreOtherListItem(ref errExceptionMsg, ref htMetaData, ref fileData, spWeb, filepath, sSiteUrl, newWebUrl, tmp, sFilename, helper);
                                }
                                else if (bIsDispFormFile)
                                    iResult = (int)ExtendedError.EXTERR_SUCCESS;
                                else
                                {
                                    // Only this path creates a document and sets newSPFile for the
                                    // caller.
                                    iResult = RestoreDocumentLibraryItem(ref errExceptionMsg, ref htMetaData, ref spWeb, ref fileData, newWebUrl, 
                                                                                                sFilename, filepath, tmp, helper, ref newSPFile);
                                    // Outside DM mode, EXTERR_INVALIDVALUE is returned to the
                                    // caller at once.
                                    if (iResult == (int)ExtendedError.EXTERR_INVALIDVALUE && !m_bDMMode)
                                    {
                                        return iResult;
                                    }
                                    else if (iResult >= (int)ExtendedError.EXTERR_SUCCESS && m_bDMMode && !m_bEBSMode)
                                    {
                                        // In DM mode without EBS mode, a successful document
                                        // restore is followed by DisableCheckBoxV3 on the new
                                        // file; a negative result from it is returned.
                                        iResult = DMHandlerV3.DisableCheckBoxV3(ref errExceptionMsg, ref newSPFile);
                                        if (iResult < (int)ExtendedError.EXTERR_SUCCESS)
                                        {
                                            return iResult;
                                        }
                                    }
                                }
                            }
                            break;
                }
                // Common cleanup, reached after the export package path or a normal item restore:
                // the metadata is cleared, the web is disposed and the site is closed before
                // iResult is returned.
                htMetaData.Clear();
                spWeb.Dispose();
                if (spSite != null)
                    spSite.Close();
            }
            catch (Exception ex)
            {
                // Any exception not handled above becomes EXTERR_GENERIC_ERROR, with a message
                // naming the file, the folder and the web as passed in.
                string MainErrorMessage = string.Format("Error restoring file {0} to folder {1} in Web {2}\n\n", sFilename, sFolderPath, sWebUrlIn);
                errExceptionMsg = MainErrorMessage + ex.Message;
                iResult = (int)ExtendedError.EXTERR_GENERIC_ERROR;
            }
            return iResult;
        }
        /// <summary>
        /// Restoring metadata in third party list handlers, defined by scanvaluelist.
        /// These handler could not support column index, and all column settings are supposed to
        /// be be applied into the item col settings.
        /// </summary>
        protected virtual int RestoreAudienceList(ref string errExceptionMsg, ref Microsoft.SharePoint.SPListItem spListItem, ref System.Collections.Hashtable htCachedMetadata)
        {
            return (int)ExtendedError.EXTERR_SUCCESS;
        }

        /// <summary>
        /// Base implementations here are no-ops that change nothing; the non-void ones return
        /// success. Derived restore classes can override them to apply version, default-value and
        /// audience settings.
        /// </summary>
        protected virtual int SetMinorVersionUpdate(Microsoft.SharePoint.SPDocumentLibrary docLib, bool bEnable)
        {
            return (int)ExtendedError.EXTERR_SUCCESS;
        }
		
        protected virtual void ApplyColmnDfltValSettings(ref string errExceptionMsg, ref Microsoft.SharePoint.SPListItem spListItem)
        {
        }

        protected virtual void UpdateAudienceTargetingSetting(ref Microsoft.SharePoint.SPList list, Hashtable htCachedMetaData)
        {
        }


		
        /// <summary>
        /// Restore ListItem ModerationState in SharePoint document library/list.
        /// </summary>
        protected int RestoreListItemModerationInfo(ref string errExceptionMsg, ref Microsoft.SharePoint.SPListItem spListItem, ref Hashtable htCachedMetadata)
        {
            int iResult = (int)ExtendedError.EXTERR_SUCCESS;
            try
            {
                // A list without moderation gives no moderation information, and the method then
                // returns success without changes.
                Microsoft.SharePoint.SPModerationInformation moderationInfo = spListItem.ModerationInformation;
                if (moderationInfo != null)
                {
                    // The stored comment is HTML-decoded before it is assigned.
                    string approverComments = (string)htCachedMetadata["ModerationInfo_Comment"];
                    if (approverComments != null)
                        moderationInfo.Comment = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(approverComments);

                    string moderationStatus = (string)htCachedMetadata["ModerationInfo_Status"];
                    // The item is saved at a different point depending on status. For "Pending" it
                    // is saved before the status is assigned and not after; for any other status,
                    // or no status, it is saved after the assignment.
                    if (moderationStatus == "Pending")
                        UpdateItemProperty(ref spListItem);

                    if (moderationStatus != null)
                        moderationInfo.Status = (Microsoft.SharePoint.SPModerationStatusType)(System.Enum.Parse(typeof(Microsoft.SharePoint.SPModerationStatusType), moderationStatus));
                    
                    if(moderationStatus != "Pending")
                        UpdateItemProperty(ref spListItem);
                }
            }
            catch (Exception ex)
            {
                string MainErrorMessage = string.Format("Error restoring List item moderation information\n");
                errExceptionMsg = MainErrorMessage + ex.ToString();
                iResult = (int)ExtendedError.EXTERR_GENERIC_ERROR;
            }
            return iResult;
        }
    //Adding file data for stub file based on file size available in stub data.
    private int GetFileContentsDataForStubbedFile(ref Hashtable htCachedMetaData, ref byte[] fileData)
    {
        // Replaces fileData with blank placeholder bytes of the stubbed file's size and registers
        // the stub with the blob store wrapper. Returns 0 on success and -1 on any failure.
        string strFunctionName = "GetFileContentsDataForStubbedFile";
        int fileSize = 0;
        string strTempStubData = "";
        try
        {
            EvEventLogger.Instance.DebugLvl((int)DEBUG_LEVEL.LogLvlTwo, strFunctionName, "Attempting to get data for stubbed file.");
            // The stub content is decoded as UTF-16 little-endian text.
            strTempStubData = System.Text.Encoding.Unicode.GetString(fileData);
            // Text after the last double quote is cut off, keeping the quote itself. For example,
            // a stub ending in "id"xyz keeps everything up to and including the quote before xyz;
            // with no quote, or a quote only at index 0, the text is left as is.
            int firstCharIndexTillStubRequest = strTempStubData.LastIndexOf('"');
            if (firstCharIndexTillStubRequest > 0)
            {
                if ((++firstCharIndexTillStubRequest) < strTempStubData.Length)
                    strTempStubData = strTempStubData.Remove(firstCharIndexTillStubRequest);
            }
            // The size is read from the stub text. When that gives zero or less, the cached "Size"
            // metadata is used; a non-numeric value there throws and leads to -1.
            fileSize = Utils.WrapGetFileSizeFromEBSId(strTempStubData);
            if (fileSize <= 0)
            {
                EvEventLogger.Instance.DebugLvl((int)DEBUG_LEVEL.LogLvlTwo, strFunctionName, "failed to get file size from stub data, using meta data info.");
                fileSize = Convert.ToInt32(htCachedMetaData["Size"]);
            }

            // The placeholder is fileSize spaces encoded as UTF-16, cut to fileSize bytes. For
            // example, a size of 3 gives bytes 0x20 0x00 0x20, and a size of 0 gives an empty
            // array.
            string str = "";
            str = str.PadRight(fileSize);
            byte[] b = new System.Text.UnicodeEncoding().GetBytes(str);

            fileData = new byte[fileSize];
            Array.Copy(b, fileData, fileSize);

            // The stub text and size are recorded as uploaded file info and the store-data flag is
            // set to 0x10; RestoreFile clears both at the start of its next call. fileData has
            // already been replaced if this registration fails.
            if (Utils.WrapSetUploadedFileInfo(strTempStubData, fileSize) == -1)
                return -1;
            Utils.WrapSetStoreDataFlag(0x10);
        }
        catch (Exception ex)
        {
            EvEventLogger.Instance.DebugLvl((int)DEBUG_LEVEL.LogLvlOne, strFunctionName, "Caught exception {0}", ex.Message);
            return -1;
        }
        return 0;
    }
    //This method check the SPFile metadata against the file contents.
    //If file is stubbed then this will return true.
    private bool IsFileStubbed(ref SPFile spFile, ref byte[] fileData)
    {
        bool isFileStubbed = false;
        string strFunctionName = "IsFileStubbed";
        try
        {
            // The stub marker at the start of the decoded content identifies a stub on its own,
            // with no SPFile needed.
            string strTempStubData = System.Text.Encoding.Unicode.GetString(fileData);
            if (strTempStubData.StartsWith("!CV!EBS!ID,"))
            {
                isFileStubbed = true;
                return true;
            }
            if (spFile != null)
            {
                // Otherwise the file's "Stub" field decides, compared with "true" ignoring case; a
                // null spFile leaves the result false.
                if (spFile.Item["Stub"].ToString().ToLower() == "true")
                    isFileStubbed = true;
            }
        }
        catch (Exception ex)
        {
            // Any exception, for example from a missing Stub value or null fileData, is logged at
            // level three and the file is treated as not stubbed.
            EvEventLogger.Instance.DebugLvl((int)DEBUG_LEVEL.LogLvlThree, strFunctionName, "Caught exception {0}", ex.Message);
        }
        return isFileStubbed;
    }
}
}
