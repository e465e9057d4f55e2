/*
 * Browses a SharePoint content database that is not attached to a farm, using the server,
 * database, user and password stored by Set_OfflineMining_Cred. Scan_Farm returns a single result
 * built from the local administration web application's first site. Scan_WebApp lists the site
 * collections found in the unattached database. OpenSPSite and OpenSPWeb then open the site and
 * web whose paths match the content path of the base class's m_currentObject. Set the credentials
 * before scanning or opening, because each of those calls builds a new unattached database from
 * m_BrowseCred.
 */
using System;
using CVSPUtilsNamespace;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace QuaneTra
{
    public class CVSPMiningScanner2010 : ZenriVio.CVSPScanner
    {
        protected ZenriVio.RALNEREXContentDeployment m_contentDeployment = new ZenriVio.RALNEREXContentDeployment();
        /// <summary>
        /// Holds the handle from the most recent call. Scan_WebApp, OpenSPSite and OpenSPWeb each
        /// replace it.
        /// </summary>
        public SPContentDatabase m_unattachedContentDB = null;
        /// <summary>
        /// Set_OfflineMining_Cred fills this, and every CreateUnattachedContentDatabase call reads
        /// its four fields.
        /// </summary>
        public MileRelInterfaceNamespace.CVSPOfflineBrowseCred m_BrowseCred = new MileRelInterfaceNamespace.CVSPOfflineBrowseCred();
        public CVSPMiningScanner2010()
        {
            m_bUnattachedContentDBEnabled = true;
        }
        public override bool Scan_Farm(ZenriVio.CVSPObject spObject, out ZenriVio.CVSPScannerHandle scanHandle)
        {
            // Uses no browse credentials and has no try/catch, so any exception from looking up
            // the administration site reaches the caller.
            scanHandle = new ZenriVio.CVSPScannerHandle(ZenriVio.RALNEREXScannerMode.Farm, spObject);
            // Gets the administration web application site url to browse (usually central admin)
            SPAdministrationWebApplication farm = SPAdministrationWebApplication.Local;
            // The same administration site URL fills the full path, the web application URL and
            // the relative path.
            ZenriVio.CVSPObject serverPathObject = new ZenriVio.CVSPObject() 
                { sFullPath = farm.Sites[0].Url, sWebAppUrl = farm.Sites[0].Url, sRelativePath = farm.Sites[0].Url };
            // The content path comes from the caller's web application URL, not from the
            // administration URL, and its other components are empty.
            serverPathObject.sContentPath = new CVSPUtilsNamespace.CVSPPath(spObject.sWebAppUrl, "", "", "", false);
            scanHandle.m_resultSet.Add(serverPathObject);
            // Build the enumerator only after the result set is complete, since callers walk the
            // results through m_enumerator.
            scanHandle.m_enumerator = scanHandle.m_resultSet.GetEnumerator();
            return true;
        }
        public override void Set_OfflineMining_Cred(MileRelInterfaceNamespace.CVSPOfflineBrowseCred userCred)
        {
            // Copies the field values rather than keeping the caller's object.
            m_BrowseCred.sDatabaseName = userCred.sDatabaseName;
            m_BrowseCred.spassword = userCred.spassword;
            m_BrowseCred.sServerName = userCred.sServerName;
            m_BrowseCred.sUserName = userCred.sUserName;
        }
        public override bool Scan_WebApp(ZenriVio.CVSPObject spObject, out ZenriVio.CVSPScannerHandle scanHandle)
        {
            // Clears the previous error so that a successful scan leaves no stale error behind.
            ClearLastScannerError();
            scanHandle = new ZenriVio.CVSPScannerHandle(ZenriVio.RALNEREXScannerMode.WebApp, spObject);
            try
            {
                m_unattachedContentDB = SPContentDatabase.CreateUnattachedContentDatabase(m_BrowseCred.sServerName, m_BrowseCred.sDatabaseName, m_BrowseCred.sUserName, m_BrowseCred.spassword);
                foreach (SPSite spSite in m_unattachedContentDB.Sites)
                {
                    if (spSite == null)
                        continue;
                    ZenriVio.CVSPObject serverObject = new ZenriVio.CVSPObject();
                    serverObject.sSiteCollectionUrl = spSite.Url;
                    serverObject.sRelativePath = spSite.ServerRelativeUrl;
                    // Each result object gets its own content path instance holding its site
                    // collection's path.
                    serverObject.sContentPath = new CVSPUtilsNamespace.CVSPPath(spObject.sWebAppUrl, "", "", "", false);
                    serverObject.sContentPath.SetSiteCollection(serverObject.sRelativePath);
                    scanHandle.m_resultSet.Add(serverObject);
                    // The result object keeps only the copied URL strings, so each site is
                    // disposed once it has been read.
                    spSite.Dispose();
                }
                // An empty database returns false with one empty error argument, and the
                // enumerator stays unset.
                if (scanHandle.m_resultSet.Count == 0)
                {
                    // Nothing exists
                    SetLastError("No site collections in the WebAPP selected");
                    m_lastscannererror.MessageID = 0x1B0000CF;
                    m_lastscannererror.AddArguments("");
                    return false;
                }
                scanHandle.m_enumerator = scanHandle.m_resultSet.GetEnumerator();
                return true;
            }
            catch (Exception e)
            {
                // Stores the full exception text, including its stack trace, both as the last
                // error and as the message argument.
                SetLastError(e.ToString());
                CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception - {0}", e.ToString());
                m_lastscannererror.MessageID = 0x1B0000D3;
                m_lastscannererror.AddArguments(e.ToString());
                return false;            
            }    
        }
        public override bool OpenSPSite(string url)
        {
            try
            {
                // Closes any site that is already open, so only one site is held at a time.
                if (m_spSite != null)
                    CloseSPSite();
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    // Reset inside the delegate so that a site that is not found can be detected
                    // after the elevated block.
                    m_spSite = null;
                    m_unattachedContentDB = SPContentDatabase.CreateUnattachedContentDatabase(m_BrowseCred.sServerName, m_BrowseCred.sDatabaseName, m_BrowseCred.sUserName, m_BrowseCred.spassword);
                    foreach (SPSite spSite in m_unattachedContentDB.Sites)
                    {
                        if (spSite == null)
                            continue;
                        // Matches on the server-relative site-collection path stored in the
                        // current object's content path; the url parameter is not consulted. If no
                        // site matches, m_spSite stays null and the method returns false.
                        if (m_currentObject.sContentPath.GetSiteCollection() == spSite.ServerRelativeUrl)
                        {
                            // Returning exits the delegate, so later sites are not visited. The
                            // matching site is not disposed, and m_spSite owns it until
                            // CloseSPSite.
                            m_spSite = spSite;
                            return;
                        }
                        // Sites that do not match are disposed straight away.
                        spSite.Dispose();
                    }
                });
                if (m_spSite == null)
                {
                    SetLastError("Site collection not found");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception - {0}", e.ToString());
                // Unlike Scan_WebApp, this stores only the exception message, and it adds the
                // argument before setting the MessageID.
                SetLastError(e.Message);
                m_lastscannererror.AddArguments(e.Message);
                m_lastscannererror.MessageID = 0x1B0000D3;
                return false;
            }
        }
        public override bool OpenSPWeb (string url)
        {
            try
            {
                // Opens the site again on every call. OpenSPSite closes any open site first.
                bool res = OpenSPSite(url);
                if (res == false)
                    return false;
                // Only the argument's trailing slashes are removed before it is compared with
                // m_spWeb.Url.
                url = url.TrimEnd('/');

                if (m_spWeb != null)
                {
                    // A web that is already open at the same URL is kept and reused.
                    if (CVSPUtils.CompareUrl(m_spWeb.Url, url))
                    return true;
                    CloseSPWeb();
                }


                // Open the SPWeb
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    m_unattachedContentDB = SPContentDatabase.CreateUnattachedContentDatabase(m_BrowseCred.sServerName, m_BrowseCred.sDatabaseName, m_BrowseCred.sUserName, m_BrowseCred.spassword);
                    SPWebCollection spWebs = m_spSite.AllWebs;
                    foreach (SPWeb temp in spWebs)
                    {
                        string relativePath;
                        // For host-named site collections the web path is used alone. Otherwise it
                        // is appended to the site collection path: "/sites/a/" and "/sub" give
                        // "/sites/a/sub", while a web of "/" leaves "/sites/a/" unchanged.
                        if (m_spSite.HostHeaderIsSiteName)
                        {
                            relativePath = m_currentObject.sContentPath.GetWeb();
                        }
                        else
                        {
                            relativePath = m_currentObject.sContentPath.GetSiteCollection();
                            if (m_currentObject.sContentPath.GetWeb() != "/")
                                relativePath = relativePath.TrimEnd('/') + m_currentObject.sContentPath.GetWeb();
                        }

                        // An exact, case-sensitive string comparison against the server-relative
                        // URL. A web that is not found leaves m_spWeb null and the method
                        // returns false.
                        if (relativePath == temp.ServerRelativeUrl)
                        {
                            // The matching web is kept open and owned by m_spWeb. Returning stops
                            // the loop.
                            m_spWeb = temp;
                            return;
                        }
                        // Webs that do not match are disposed.
                        temp.Dispose();
                    }
                });
                if (m_spWeb == null)
                {
                    SetLastError("Web not found");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception - {0}", e.ToString());
                SetLastError(e.Message);
                m_lastscannererror.AddArguments(e.Message);
                m_lastscannererror.MessageID = 0x1B0000D3;
                return false;
            }
        }
        /// <summary>
        /// At farm level the relative path is fullPath expressed relative to scanPath.
        /// </summary>
        public override string Get_Farm_RelativePath(CVSPUtilsNamespace.CVSPPath fullPath, CVSPUtilsNamespace.CVSPPath scanPath)
        {
            return fullPath.GetRelativeSPPath(scanPath);
        }
        /// <summary>
        /// Same calculation as at farm level.
        /// </summary>
        public override string Get_WebApp_RelativePath(CVSPUtilsNamespace.CVSPPath fullPath, CVSPUtilsNamespace.CVSPPath scanPath)
        {
            return fullPath.GetRelativeSPPath(scanPath);
        }

        /// <summary>
        /// At site collection level only the web component of fullPath is returned, and scanPath is
        /// not used.
        /// </summary>
        public override string Get_Site_Collection_RelativePath(CVSPUtilsNamespace.CVSPPath fullPath, CVSPUtilsNamespace.CVSPPath scanPath)
        {
            return fullPath.GetWeb();
        }
    }
}
