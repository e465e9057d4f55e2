/*
 * Resolves paths inside an offline SharePoint content database, opened from stored browse
 * credentials, into deployment object IDs and types, and adjusts export settings to read from that
 * database or from a database snapshot. The lookup decodes replacement characters back into
 * slashes, then tries the web, a list, a folder, a list item and a file in turn. It fills both an
 * SPDeploymentObjectType and an ExportObjectInfo record. Credentials set through
 * Set_OfflineMining_Cred feed every unattached database opened here. Snapshots come from one
 * snapshot manager and are cleaned up through DeleteSnapshots.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Deployment;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

using System.IO;
using System.Xml;
using XmlManagedMsg;
using MileRelInterfaceNamespace;
using ZenriVio;
using CVSPUtilsNamespace;
using System.Reflection;
using System.Text.RegularExpressions;

namespace QuaneTra
{
    /// <summary>
    /// Supplies offline-database and snapshot behaviour to the inherited deployment workflow
    /// through overrides; the lookup and the export-settings methods all read m_BrowseCred and
    /// share m_unattachedcontentdatabase.
    /// </summary>
    class RALNEREXContentDeployment2010 : RALNEREXContentDeployment
    {
        #region Declarations

        /// <summary>
        /// Gates UpdateExportSettingsForSnapshot; while true, each export settings update tries to
        /// redirect to a database snapshot.
        /// </summary>
        bool m_useSnapshots = true;
        /// <summary>
        /// Control character that DecodeFilePathComponent turns back into a forward slash; as a
        /// public static non-readonly field, any change to it also changes the pattern built on
        /// each decode.
        /// </summary>
        public static string m_strStartReplacementString = ((char)18).ToString();
        /// <summary>
        /// Control character that decodes to a backslash; after decoding, trimVersion cuts a path
        /// at the first such backslash.
        /// </summary>
        public static string m_strDelimiterReplacementString = ((char)20).ToString();

        /// <summary>
        /// Supplies snapshots during export and is asked to clean them up by DeleteSnapshots.
        /// </summary>
        private RALNEREXSnapshotManager m_snapshotManager = new RALNEREXSnapshotManager();
        /// <summary>
        /// Latest unattached database opened by the lookup or by setUnattachedContentdb; each of
        /// those calls replaces it with a new instance.
        /// </summary>
        public SPContentDatabase m_unattachedcontentdatabase = null;

        #endregion

        #region Public methods

        public RALNEREXContentDeployment2010()
        {
        }

        /// <summary>
        /// Builds a character class of the two replacement characters and lets the evaluator map
        /// each hit, so other text is unchanged; "a" + (char)18 + "b" becomes "a/b".
        /// </summary>
        public string DecodeFilePathComponent(string str)
        {
            MatchEvaluator myEvaluator = new MatchEvaluator(DecodePathComponentMatchEvaluator);
            string pattern = String.Format(@"[{0}{1}]", m_strStartReplacementString, m_strDelimiterReplacementString);
            return Regex.Replace(str, pattern, myEvaluator);
        }

        /// <summary>
        /// The pattern matches only the two replacement characters, so the last branch just hands
        /// the match back.
        /// </summary>
        public string DecodePathComponentMatchEvaluator(Match match)
        {
            if (match.Value == m_strStartReplacementString)
            {
                return "/";
            }
            else if (match.Value == m_strDelimiterReplacementString)
            {
                return "\\";
            }
            else
            {
                return match.Value;
            }
        }
        #endregion //Public methods

        #region Protected methods
        /// <summary>
        /// Ignores the incoming objUrl and resolves m_PathforUnattachedContentDb instead, trying
        /// the web, a list, a folder, a list item and a file in that order and returning at the
        /// first list or folder match. It returns true whenever the lookups finish without an
        /// exception, even if nothing matched; then id stays empty and objType Invalid unless an
        /// earlier step set them. Any exception is logged and recorded and gives false.
        /// </summary>
        protected override bool GetSPObjectForUnattachedContentDB(string objUrl, out SPWeb spWeb, out Guid id, out SPDeploymentObjectType objType, out ExportObjectInfo exportObjectInfo)
        {
            string strMethodName = "GetSPObjectForUnattachedContentDB";

            // Defaults for the out record; they stay when no branch below fills them, including
            // after an exception.
            exportObjectInfo.Url = "";
            exportObjectInfo.parentWebUrl = "";
            exportObjectInfo.objType = CVSPObjectType.WebApp;
            exportObjectInfo.ID = "";
            // Joins the object URL and sub-path with one slash, turning backslashes into forward
            // slashes and dropping trailing slashes; an object URL ending "/sites/a" with sub-path
            // "Docs\f1" gives ".../sites/a/Docs/f1".
            string path = m_PathforUnattachedContentDb;
            CVSPPath fullpath = new CVSPPath(path);
            string temppath = CVSPPath.GetSPObjectUrl(fullpath, true);

            if (fullpath.GetSubPath().Length > 0)
            {
                if (!temppath.EndsWith("/")) temppath += "/";
                temppath += fullpath.GetSubPath().Replace('\\', '/');

            }
            objUrl = temppath.TrimEnd(new char[] { '/' });
            //form the whole url

            spWeb = null;
            // Out values start empty and Invalid so a thrown exception still leaves them assigned.
            id = new Guid();
            objType = SPDeploymentObjectType.Invalid;

            objUrl = CVSPUtils.TrimRedundantSlash(objUrl);
            string sitecollection = fullpath.GetSiteCollection();
            SPWeb spWebtemp = null;
            try
            {
                m_unattachedcontentdatabase = SPContentDatabase.CreateUnattachedContentDatabase(m_BrowseCred.sServerName, m_BrowseCred.sDatabaseName, m_BrowseCred.sUserName, m_BrowseCred.spassword);
                SPSite spSite = null;
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    spSite = m_unattachedcontentdatabase.Sites[sitecollection];
                });
                string weburl = fullpath.GetWeb();
                // An empty web part means the path names the site collection, so its ID and the
                // Site type are set first; the web comparison below can still replace them.
                if (weburl == "")
                {
                    id = spSite.ID;
                    objType = SPDeploymentObjectType.Site;
                }
                // AllWebs is indexed by the web path without its leading slash.
                weburl = weburl.TrimStart(new char[] { '/' });
                //Eg: If url is /person/admin, remove slash from /person/admin
                spWeb = spSite.AllWebs[weburl];
                exportObjectInfo.parentWebUrl = spWeb.ServerRelativeUrl;
                // A second, elevated handle to the same web serves every list, folder, item and
                // file lookup below.
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    spWebtemp = spSite.AllWebs[weburl];
                });

                // Decoding runs before trimming, so an encoded backslash also cuts the URL:
                // ".../Docs/x.txt\2" becomes ".../Docs/x.txt".
                objUrl = trimVersion(DecodeFilePathComponent(objUrl));

                if (!CVSPUtils.CompareUrl(objUrl, spWeb.Url))
                {
                    SPSecurity.CodeToRunElevated executeShowList = null;
                    string folderObjUrl = "";
                    // The last segment is the name to match; with no slash it stays empty, and an
                    // empty suffix lets every EndsWith check below pass.
                    int nPos = objUrl.LastIndexOf("/");
                    if (nPos > -1)
                        folderObjUrl = objUrl.Substring(nPos + 1);
                    folderObjUrl = trimVersion(DecodeFilePathComponent(folderObjUrl));
                    // Add logic for filter string seperated by concact character
                    string filter = folderObjUrl;
                    // (char)14 splits the segment: "Docs" + (char)14 + "Shared" gives name "Docs"
                    // and filter "Shared"; without it the filter is the whole segment.
                    int nPos1 = folderObjUrl.IndexOf((char)14);

                    if (nPos1 != -1)
                    {
                        folderObjUrl = folderObjUrl.Substring(0, nPos1);
                        filter = filter.Substring(nPos1 + 1);
                    }
                    
                    //here check if the doc being accessed is a list or not
                    SPList spList = null;

                    //SPWeb.GetList starts by assuming that the path is a file path and splits it on the '/' characters.
                    //At the end it performs a GetFile on what is left of the path, which throws a FileNotFoundException
                    try
                    {
                        if (executeShowList == null) executeShowList = delegate() { spList = spWebtemp.GetList(objUrl); };   
                        SPSecurity.RunWithElevatedPrivileges(executeShowList);
                    }
                    catch(FileNotFoundException)
                    {
                        // This fallback looks the list up by title through the Lists
                        // collection. It is not elevated, and it yields null if no list has that name.
                        spList = spWebtemp.Lists.TryGetList(folderObjUrl);
                    }
                    // A list counts only if its root folder URL ends with the filter, so a title
                    // match from the fallback must still agree with the URL.
                    if (spList != null && spList.RootFolder != null && spList.RootFolder.Url.EndsWith(filter))
                    {
                        id = spList.ID;
                        objType = SPDeploymentObjectType.List;
                        exportObjectInfo.Url = "/" + spList.RootFolder.Url;                       
                     
                        // Libraries and plain lists share the List deployment type but get
                        // distinct export types.
                        if(spList is SPDocumentLibrary)
                          exportObjectInfo.objType = CVSPObjectType.DocumentLibrary;
                        else
                          exportObjectInfo.objType = CVSPObjectType.List;

                        exportObjectInfo.ID = id.ToString();

                        return true;
                    }

                    //Here check for folder in list
                    SPFolder spFolder = null;
                    
                    SPSecurity.RunWithElevatedPrivileges(delegate()
                    {
                        spFolder = spWebtemp.GetFolder(objUrl);
                    });
                    if (spFolder != null && spFolder.Exists)
                    {
                        // The folder URL must contain a slash and end with the last segment, so a
                        // folder URL without a slash is not accepted here.
                        int nPos2 = spFolder.Url.LastIndexOf("/");
                        if (nPos2 > -1)
                        {
                            if (spFolder.Url.EndsWith(folderObjUrl))
                            {
                                id = spFolder.UniqueId;
                                objType = SPDeploymentObjectType.Folder;
                                exportObjectInfo.Url = "/" + spFolder.Url;
                                exportObjectInfo.objType = CVSPObjectType.Folder;
                                exportObjectInfo.ID = id.ToString();

                                return true;
                            }
                        }
                    }

                    //Here check for list item
                    SPListItem spListItem = null;
                    SPSecurity.RunWithElevatedPrivileges(delegate()
                    {
                        spListItem = spWebtemp.GetListItem(objUrl);
                    });
                   
                    // A matching item fills the export record but does not return, so the file
                    // check below can still replace id and objType, as for a document whose file
                    // exists.
                    if (spListItem != null && spListItem.Url.EndsWith(folderObjUrl))
                    {
                        id = spListItem.UniqueId;
                        objType = SPDeploymentObjectType.ListItem;
                        exportObjectInfo.Url = spListItem.Url;
                        exportObjectInfo.ID = id.ToString();
                        #region Custom Folder Type handling
                        if (spListItem.File == null)
                        {
                            //Currently we support custom element which come into custom folder,
                            //Here we are adding Title or Custom Name to uniquely identify the custom element
                            //inside parent custom folder.
                            exportObjectInfo.Url = exportObjectInfo.Url + CVSPPath.forwardSlashReplacementString + spListItem.Title;
                            exportObjectInfo.objType = CVSPObjectType.ListItem;
                        }
                        else
                        {
                            exportObjectInfo.objType = CVSPObjectType.File;
                        }
                        #endregion
                    }
                    //Here check for file
                    SPFile spFile = null;
                    SPSecurity.RunWithElevatedPrivileges(delegate()
                    {
                        spFile = spWebtemp.GetFile(objUrl);
                    });
                    // A file match changes only id and objType; the export record keeps what the
                    // list-item step wrote, or its defaults.
                    if (spFile != null && spFile.Exists && spFile.Url.EndsWith(folderObjUrl))
                    {
                        id = spFile.UniqueId;
                        objType = SPDeploymentObjectType.File;
                    }
                }
                else
                {
                    id = spWeb.ID;
                    objType = SPDeploymentObjectType.Web;
                    exportObjectInfo.objType = CVSPObjectType.Web;
                    exportObjectInfo.Url = spWeb.ServerRelativeUrl;
                    exportObjectInfo.ID = id.ToString();
                }

                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(strMethodName, "Exception to extract object {0} info - {1}", objUrl, ex.ToString());
                m_lastErrorString = ex.Message;
                AddArguments(ex.Message);
                SetlastcdMessageId((int)cdGeneralMessageIDs.QSR_MSG_EXPORTOSSERVERCONNECTEXCEPTION);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns, so the elevated web is released
                // each time.
                if (spWebtemp != null) spWebtemp.Dispose();
            }
        }

        /// <summary>
        /// Returns the text before the first backslash, or the whole string if there is none;
        /// "a/b\c" gives "a/b".
        /// </summary>
        private string trimVersion(string subpath)
        {
            string path = "";
            int nPos = subpath.IndexOf("\\");
            if (nPos > -1)
            {
                path = subpath.Substring(0, nPos);
            }
            else
                path = subpath;
            return path;
        }

        /// <summary>
        /// Only in unattached mode opens a fresh offline database from the credentials and points
        /// the settings at it; otherwise settings are untouched.
        /// </summary>
        protected override void setUnattachedContentdb(ref SPExportSettings settings)
        {
            if (m_bUnattachedContentdbenabled)
            {

                m_unattachedcontentdatabase = SPContentDatabase.CreateUnattachedContentDatabase(m_BrowseCred.sServerName, m_BrowseCred.sDatabaseName, m_BrowseCred.sUserName, m_BrowseCred.spassword);

                settings.UnattachedContentDatabase = m_unattachedcontentdatabase;
            }
        }

        /// <summary>
        /// When the manager returns a snapshot of the site's content database, SiteUrl becomes the
        /// snapshot copy at the same server-relative URL and the snapshot becomes the unattached
        /// source; with none, settings stay as they were.
        /// </summary>
        protected override void UpdateExportSettingsForSnapshot(ref SPExportSettings settings, SPSite spSite)
        {
            // Don't do anything if snapshots shouldn't be used
            if (!m_useSnapshots) return;

            CVSPLogger.Trace(MethodBase.GetCurrentMethod().Name, "Getting snapshot for site {0}  DB {1}", spSite.Url, spSite.ContentDatabase.DisplayName);
            SPContentDatabase currentsnapshot = m_snapshotManager.GetDatabaseSnapshot(spSite.ContentDatabase);

            if (currentsnapshot != null)
            {
                SPSite snapsite = currentsnapshot.Sites[spSite.ServerRelativeUrl];
                try
                {
                    settings.SiteUrl = snapsite.Url;
                }
                finally
                {
                    // The snapshot site is needed only for its URL, so it is disposed even if
                    // reading that fails.
                    if (snapsite != null) snapsite.Dispose();
                }
                settings.UnattachedContentDatabase = currentsnapshot;
            }
        }

        /// <summary>
        /// Copies the four credential fields that every CreateUnattachedContentDatabase call here
        /// reads, so it must run before lookups or export setup.
        /// </summary>
        public override void Set_OfflineMining_Cred(CVSPOfflineBrowseCred userCred)
        {
            m_BrowseCred.sDatabaseName = userCred.sDatabaseName;
            m_BrowseCred.spassword = userCred.spassword;
            m_BrowseCred.sServerName = userCred.sServerName;
            m_BrowseCred.sUserName = userCred.sUserName;
        }

        /// <summary>
        /// Cleanup goes to the same manager that supplied the snapshots.
        /// </summary>
        public override void DeleteSnapshots()
        {
            m_snapshotManager.CleanupSnapshots();
        }
    
        #endregion
    }
}
