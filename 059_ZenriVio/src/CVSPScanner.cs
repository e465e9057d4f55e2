/*
 * Walks a SharePoint farm one level per call. Scan checks the object's type, lists its children
 * through the matching Scan_ method, and returns a handle whose enumerator GetNext walks. Below
 * web application level, sites and webs are opened through a single SPSite and SPWeb kept in
 * fields: consecutive scans in the same place reuse them, and moving elsewhere disposes the old
 * ones. Errors are logged, stored for GetLastError and GetLastScannerError, and turned into a
 * false return, except a missing folder, which escapes as an exception.
 */
using System;
using System.Reflection;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

using CVSPUtilsNamespace;
using MileRelInterfaceNamespace;

namespace ZenriVio
{
    /// <summary>
    /// Browses the farm one level at a time: the web applications of the farm, the site collections
    /// of a web application, the webs of a site collection, the sub-webs and lists of a web, and the
    /// folders and then the items of a list or folder. Subclasses change where sites and webs come
    /// from (an unattached content database for offline mining).
    /// </summary>
    public class CVSPScanner
    {
        protected bool m_bUnattachedContentDBEnabled = false;
        /// <summary>
        /// Replaced by a fresh message at the start of each Scan; Failed fills in its id and the
        /// exception text.
        /// </summary>
        protected CMessageInfo m_lastscannererror = new CMessageInfo();
        /// <summary>
        /// Shared by every scan of this instance; it is replaced only through OpenSPSite and
        /// released through CloseSPSite.
        /// </summary>
        protected SPSite m_spSite = null;
        /// <summary>
        /// Opened from m_spSite, which is why CloseSPSite disposes it first.
        /// </summary>
        protected SPWeb m_spWeb = null;
        /// <summary>
        /// Set by each Scan to the object it was given; it is protected, so derived scanners can
        /// read it.
        /// </summary>
        protected CVSPObject m_currentObject = null;
        private string m_lasterror = "";
        private CVSPBrowseLevel m_scanLevel = CVSPBrowseLevel.None;

        public void SetScanLevel(CVSPBrowseLevel scanLevel)
        {
            m_scanLevel = scanLevel;
        }

        public string GetLastError()
        {
            return m_lasterror;
        }

        public CMessageInfo GetLastScannerError()
        {
            return m_lastscannererror;
        }

        protected void SetLastError(string error)
        {
            m_lasterror = error;
        }

        protected void ClearLastScannerError()
        {
            // Each Scan starts here, so an error from an earlier scan is not reported for the
            // current one.
            m_lasterror = "";
            m_lastscannererror = new CMessageInfo();
        }

        /// <summary>
        /// Empty in the base class, so credentials passed here have no effect unless a derived
        /// scanner overrides it.
        /// </summary>
        public virtual void Set_OfflineMining_Cred(CVSPOfflineBrowseCred userCred)
        {
        }

        /// <summary>
        /// Lists the children of the object; the handle then gives them one by one to GetNext.
        /// </summary>
        public bool Scan(CVSPObject spObject, out object scanHandle)
        {
            ClearLastScannerError();
            m_currentObject = spObject;
            CVSPScannerHandle handle = null;
            bool ret;
            // Any type other than the four container levels, such as lists, libraries and folders,
            // is scanned as a folder through its content path.
            switch (spObject.ObjType)
            {
                case CVSPObjectType.Farm:
                    ret = Scan_Farm(spObject, out handle);
                    break;
                case CVSPObjectType.WebApplication:
                    ret = Scan_WebApp(spObject, out handle);
                    break;
                case CVSPObjectType.SiteCollection:
                    ret = Scan_SiteCollection(spObject, out handle);
                    break;
                case CVSPObjectType.Web:
                    ret = Scan_Web(spObject, out handle);
                    break;
                default:
                    ret = Scan_Folder(spObject, out handle);
                    break;
            }
            // A failed scan still returns its handle, but these methods assign the enumerator only
            // after the children were listed.
            scanHandle = handle;
            return ret;
        }

        /// <summary>
        /// Gives the next child of the scan. The folders of a list or folder come first; the items
        /// follow once m_foldersComplete is set.
        /// </summary>
        public bool GetNext(object scanHandle, out CVSPObject spObject)
        {
            spObject = null;
            CVSPScannerHandle handle = (CVSPScannerHandle)scanHandle;
            // A null handle, or one whose scan never assigned an enumerator, yields nothing.
            if (handle == null || handle.m_enumerator == null)
                return false;
            if (!handle.m_enumerator.MoveNext())
            {
                // Scans without a folder end once their list runs out, and so does a folder scan
                // that has already switched to files.
                if (handle.m_folder == null || handle.m_foldersComplete)
                {
                    handle.m_filesComplete = true;
                    return false;
                }
                // Example with two subfolders and three files: calls 1 and 2 return the folders.
                // Call 3 finds the folders used up, loads the files and returns the first one.
                // Calls 4 and 5 return the others, and call 6 returns false with m_filesComplete
                // set.
                handle.m_foldersComplete = true;
                handle.m_resultSet.Clear();
                // Files are fetched only at this point, through the SPFolder saved by Scan_Folder,
                // which was taken from the SPWeb held in m_spWeb when that scan ran.
                foreach (SPFile file in handle.m_folder.Files)
                    handle.m_resultSet.Add(ChildOf(handle.m_spObject, file.Url, file.Name, CVSPObjectType.ListItem));
                handle.m_enumerator = handle.m_resultSet.GetEnumerator();
                // An empty file list ends the scan at once, so a folder with neither subfolders
                // nor files gives false on the first call.
                if (!handle.m_enumerator.MoveNext())
                {
                    handle.m_filesComplete = true;
                    return false;
                }
            }
            spObject = (CVSPObject)handle.m_enumerator.Current;
            return true;
        }

        public string GetSPWebApplicationUrl(SPWebApplication webApplication)
        {
            // TrimEnd removes every trailing '/', so a web application always yields the same url
            // string whether or not its zone address ends in a slash.
            return webApplication.GetResponseUri(SPUrlZone.Default).ToString().TrimEnd('/');
        }

        public virtual bool Scan_Farm(CVSPObject spObject, out CVSPScannerHandle scanHandle)
        {
            // There is no try block here, so an exception while enumerating web applications
            // propagates out of Scan instead of going through Failed.
            scanHandle = new CVSPScannerHandle(RALNEREXScannerMode.Farm, spObject);
            // An all-empty path stands for the farm itself.
            CVSPPath scanPath = new CVSPPath("", "", "", "");
            foreach (SPWebApplication webApp in SPWebService.ContentService.WebApplications)
            {
                string url = GetSPWebApplicationUrl(webApp);
                CVSPObject child = new CVSPObject() { sFullPath = url, sWebAppUrl = url, ObjType = CVSPObjectType.WebApplication };
                child.sContentPath = new CVSPPath(url, "", "", "");
                child.sRelativePath = Get_Farm_RelativePath(child.sContentPath, scanPath);
                scanHandle.m_resultSet.Add(child);
            }
            scanHandle.m_enumerator = scanHandle.m_resultSet.GetEnumerator();
            return true;
        }

        public virtual bool Scan_WebApp(CVSPObject spObject, out CVSPScannerHandle scanHandle)
        {
            scanHandle = new CVSPScannerHandle(RALNEREXScannerMode.WebApp, spObject);
            try
            {
                // The web application is looked up again from its url, since the child objects
                // carry only urls between scans.
                SPWebApplication webApp = SPWebApplication.Lookup(new Uri(spObject.sWebAppUrl));
                foreach (SPSite site in webApp.Sites)
                {
                    // Each child carries the web application and site collection urls, so a later
                    // scan of it can open the site without going back to its parents.
                    CVSPObject child = new CVSPObject() { sFullPath = site.Url, sWebAppUrl = spObject.sWebAppUrl, sSiteCollectionUrl = site.Url, ObjType = CVSPObjectType.SiteCollection };
                    child.sContentPath = new CVSPPath(spObject.sWebAppUrl, site.Url, "", "");
                    child.sRelativePath = Get_WebApp_RelativePath(child.sContentPath, spObject.sContentPath);
                    scanHandle.m_resultSet.Add(child);
                }
                scanHandle.m_enumerator = scanHandle.m_resultSet.GetEnumerator();
                return true;
            }
            catch (Exception e)
            {
                return Failed(e);
            }
        }

        // the webs of a site collection: its root web and every web below it
        bool Scan_SiteCollection(CVSPObject spObject, out CVSPScannerHandle scanHandle)
        {
            scanHandle = new CVSPScannerHandle(RALNEREXScannerMode.SiteCollection, spObject);
            try
            {
                // Reuses m_spSite when it already matches; otherwise the previous site and its web
                // are disposed first.
                if (!OpenSPSite(spObject.sSiteCollectionUrl))
                    return false;
                // AllWebs is one flat collection, so nested webs come back as siblings of the root
                // web, not as children of their own parents.
                foreach (SPWeb web in m_spSite.AllWebs)
                {
                    CVSPObject child = new CVSPObject() { sFullPath = web.Url, sWebAppUrl = spObject.sWebAppUrl, sSiteCollectionUrl = spObject.sSiteCollectionUrl, sWebUrl = web.Url, ObjType = CVSPObjectType.Web };
                    child.sContentPath = new CVSPPath(spObject.sWebAppUrl, spObject.sSiteCollectionUrl, web.Url, "");
                    child.sRelativePath = Get_Site_Collection_RelativePath(child.sContentPath, spObject.sContentPath);
                    scanHandle.m_resultSet.Add(child);
                }
                scanHandle.m_enumerator = scanHandle.m_resultSet.GetEnumerator();
                return true;
            }
            catch (Exception e)
            {
                return Failed(e);
            }
        }

        // the lists of a web
        bool Scan_Web(CVSPObject spObject, out CVSPScannerHandle scanHandle)
        {
            scanHandle = new CVSPScannerHandle(RALNEREXScannerMode.Web, spObject);
            try
            {
                // OpenSPWeb calls OpenSPSite with this web url before opening the web.
                if (!OpenSPWeb(spObject.sWebUrl))
                    return false;
                foreach (SPList list in m_spWeb.Lists)
                {
                    // Only document libraries are told apart; every other base type becomes a
                    // plain List.
                    CVSPObjectType type = list.BaseType == SPBaseType.DocumentLibrary ? CVSPObjectType.DocumentLibrary : CVSPObjectType.List;
                    // RootFolder.Url is relative to the web, and ChildOf joins it to sWebUrl; the
                    // title becomes the relative path.
                    scanHandle.m_resultSet.Add(ChildOf(spObject, list.RootFolder.Url, list.Title, type));
                }
                scanHandle.m_enumerator = scanHandle.m_resultSet.GetEnumerator();
                return true;
            }
            catch (Exception e)
            {
                return Failed(e);
            }
        }

        // the folders of a list or folder; GetNext moves on to its items
        bool Scan_Folder(CVSPObject spObject, out CVSPScannerHandle scanHandle)
        {
            scanHandle = new CVSPScannerHandle(RALNEREXScannerMode.Web, spObject);
            try
            {
                if (!OpenSPWeb(spObject.sWebUrl))
                    return false;
                // The folder is addressed through the sub path of the content path, so the object
                // has to carry both its web url and that sub path.
                SPFolder folder = m_spWeb.GetFolder(spObject.sContentPath.GetSubPath());
                // The exception thrown for a missing folder reaches Failed, which rethrows it, so
                // this case escapes Scan instead of returning false.
                if (!folder.Exists)
                    throw new System.IO.FileNotFoundException("The folder " + spObject.sFullPath + " does not exist.");
                // Kept so GetNext can list the files once the subfolders run out.
                scanHandle.m_folder = folder;
                foreach (SPFolder sub in folder.SubFolders)
                    scanHandle.m_resultSet.Add(ChildOf(spObject, sub.Url, sub.Name, CVSPObjectType.Folder));
                scanHandle.m_enumerator = scanHandle.m_resultSet.GetEnumerator();
                return true;
            }
            catch (Exception e)
            {
                return Failed(e);
            }
        }

        // an object of the web that parent belongs to, at the web-relative url
        CVSPObject ChildOf(CVSPObject parent, string webRelativeUrl, string name, CVSPObjectType type)
        {
            CVSPObject child = new CVSPObject() { sWebAppUrl = parent.sWebAppUrl, sSiteCollectionUrl = parent.sSiteCollectionUrl, sWebUrl = parent.sWebUrl, ObjType = type };
            // Trailing '/' is trimmed from the web url before joining, so a web url ending in
            // "team/" and the url "Docs" give one ending in "team/Docs", not "team//Docs".
            child.sFullPath = parent.sWebUrl.TrimEnd('/') + "/" + webRelativeUrl;
            // Only the display name is stored as the relative path; the url goes into sFullPath
            // and sContentPath.
            child.sRelativePath = name;
            child.sContentPath = new CVSPPath(parent.sWebAppUrl, parent.sSiteCollectionUrl, parent.sWebUrl, webRelativeUrl);
            return child;
        }

        bool Failed(Exception e)
        {
            CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - {0}", e.ToString());
            SetLastError(e.Message);
            // Every scan exception is reported under this one message id, with the exception text
            // as its single argument.
            m_lastscannererror.MessageID = 0x1B0000D3;
            m_lastscannererror.AddArguments(e.Message);
            // A FileNotFoundException is recorded and then rethrown, so the caller gets both the
            // stored error and the exception; any other exception becomes a false return.
            if (e is System.IO.FileNotFoundException)
                throw e;
            return false;
        }

        public virtual bool OpenSPSite(string url)
        {
            if (m_spSite != null)
            {
                // Repeated scans within one site collection open it only once, as long as
                // CompareUrl matches the open site's url.
                if (CVSPUtils.CompareUrl(m_spSite.Url, url))
                    return true;
                // Disposes the open web as well, because m_spWeb was opened from this site.
                CloseSPSite();
            }
            m_spSite = new SPSite(url);
            return true;
        }

        public virtual bool OpenSPWeb(string url)
        {
            // The site is opened from the web's own url first, so m_spSite is set before OpenWeb
            // is called on it.
            if (!OpenSPSite(url))
                return false;
            if (m_spWeb != null)
            {
                if (CVSPUtils.CompareUrl(m_spWeb.Url, url))
                    return true;
                CloseSPWeb();
            }
            // OpenWeb takes the server-relative path, here the path part of the url without scheme
            // and host.
            m_spWeb = m_spSite.OpenWeb(new Uri(url).AbsolutePath);
            return true;
        }

        protected void CloseSPSite()
        {
            // The web goes before the site it was opened from.
            CloseSPWeb();
            if (m_spSite != null)
                m_spSite.Dispose();
            m_spSite = null;
        }

        protected void CloseSPWeb()
        {
            if (m_spWeb != null)
                m_spWeb.Dispose();
            m_spWeb = null;
        }

        /// <summary>
        /// The base versions of these three methods work from fullPath alone; derived scanners can
        /// override them to use scanPath.
        /// </summary>
        public virtual string Get_Farm_RelativePath(CVSPPath fullPath, CVSPPath scanPath)
        {
            return fullPath.GetWebApp();
        }

        public virtual string Get_WebApp_RelativePath(CVSPPath fullPath, CVSPPath scanPath)
        {
            // the root site collection sits at the web application's own url
            return fullPath.GetSiteCollection() == "" ? "/" : fullPath.GetSiteCollection();
        }

        public virtual string Get_Site_Collection_RelativePath(CVSPPath fullPath, CVSPPath scanPath)
        {
            // the root web sits at the site collection's own url
            return fullPath.GetWeb() == "" ? "/" : fullPath.GetWeb();
        }
    }
}
