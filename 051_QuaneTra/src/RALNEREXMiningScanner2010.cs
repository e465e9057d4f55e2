/*
 * Lists the site collections of an offline content database and opens its site collections and
 * webs for scanning. Set_OfflineMining_Cred stores the connection details, and Scan_WebApp,
 * OpenSPSite and OpenSPWeb each open the unattached database from them, so the credentials must be
 * set first. Scan results go into a CVSPScannerHandle whose enumerator is set only on success.
 * OpenSPSite and OpenSPWeb keep the matched site and web open in m_spSite and m_spWeb, and
 * OpenSPWeb reopens the site first on every call. The relative-path overrides derive paths from
 * CVSPPath, with site-collection scans reduced to the web part.
 */
using System;
using System.Data.SqlClient;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Deployment;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

using MileRelInterfaceNamespace;
using ZenriVio;
using CVSPUtilsNamespace;
using System.Reflection;
using System.Runtime.InteropServices;

namespace QuaneTra
{
    public class RALNEREXMiningScanner2010 : RALNEREXScanner
    {
        /// <summary>
        /// Declared with new, so code typed as this class sees this instance while base-class code
        /// sees the inherited field; it is the base deployment type, not the 2010 subclass.
        /// </summary>
        protected new RALNEREXContentDeployment m_contentDeployment = new RALNEREXContentDeployment();
        /// <summary>
        /// Replaced by a new offline database object on each scan or open.
        /// </summary>
        public SPContentDatabase m_unattachedContentDB = null;
        public CVSPOfflineBrowseCred m_BrowseCred = new CVSPOfflineBrowseCred();

        public RALNEREXMiningScanner2010()
            : base()
        {
            // Turns on the inherited unattached-database flag for every instance.
            m_bUnattachedContentDBEnabled = true;
        }

        /// <summary>
        /// Returns exactly one result whose full, web-app and relative paths are the URL of the
        /// first site collection in the local central administration web application, while its
        /// content path is rooted at the selected object's web application URL.
        /// </summary>
        public override bool Scan_Farm(CVSPObject spObject, out CVSPScannerHandle scanHandle)
        {
            scanHandle = new CVSPScannerHandle(RALNEREXScannerMode.Scan_Farm, spObject);
            
            SPAdministrationWebApplication admin = SPAdministrationWebApplication.Local;
            CVSPObject obj = new CVSPObject();
            obj.sFullPath = obj.sWebAppUrl = obj.sRelativePath = admin.Sites[0].Url;
            
                      
            obj.sContentPath = new CVSPPath(spObject.sWebAppUrl, "", "", "", false);
            scanHandle.m_resultSet.Add(obj);

            scanHandle.m_enumerator = scanHandle.m_resultSet.GetEnumerator();

            return true;
        }

        /// <summary>
        /// Stores the details that Scan_WebApp, OpenSPSite and OpenSPWeb pass to
        /// CreateUnattachedContentDatabase; call it before them.
        /// </summary>
        public override void Set_OfflineMining_Cred(CVSPOfflineBrowseCred userCred)
        {
            m_BrowseCred.sDatabaseName = userCred.sDatabaseName;
            m_BrowseCred.spassword = userCred.spassword;
            m_BrowseCred.sServerName = userCred.sServerName;
            m_BrowseCred.sUserName = userCred.sUserName;
        }
        /// <summary>
        /// Scan a WebApplication and identify sitecollection objects
        /// </summary>
        /// <param name="spObject">CVSPObject containing information about the object which was selected</param>
        /// <param name="scanHandle">ScanHandle containing results after the Scan_WebApp is completed</param>
        /// <returns>TRUE if scan was successful</returns>
        public override bool Scan_WebApp(CVSPObject spObject, out CVSPScannerHandle scanHandle)
        {
            // Clears the previous error so a failure below reports only this scan.
            ClearLastScannerError();
            
            scanHandle = new CVSPScannerHandle(RALNEREXScannerMode.Scan_Webapp, spObject);
             
            try
            {
                m_unattachedContentDB = SPContentDatabase.CreateUnattachedContentDatabase(m_BrowseCred.sServerName, m_BrowseCred.sDatabaseName, m_BrowseCred.sUserName, m_BrowseCred.spassword);                        
                int spCount = m_unattachedContentDB.Sites.Count;
                // Sites are read by index up to a count taken once; null slots are skipped.
                for (int i = 0; i < spCount; i++)
                {
                    SPSite objSPSiteCol = m_unattachedContentDB.Sites[i];
                    if (objSPSiteCol == null)
                        continue;
                    CVSPObject obj = new CVSPObject();
                    obj.sSiteCollectionUrl = objSPSiteCol.Url;
                    obj.sRelativePath = objSPSiteCol.ServerRelativeUrl;
                    // Every result gets its own sContentPath object, set to its site collection's path.
                    obj.sContentPath = new RALNEREXPath(spObject.sWebAppUrl, "", "", "", false);
                    obj.sContentPath.SetSiteCollection(obj.sRelativePath);
                    scanHandle.m_resultSet.Add(obj);
                    // Each site is disposed right after its URLs are copied, so results hold only
                    // strings.
                    objSPSiteCol.Dispose();
                }

                // An empty database is reported as an error and the handle gets no enumerator.
                if (scanHandle.m_resultSet.Count == 0)
                {
                    SetLastError("No site collections in the WebAPP selected");
                    m_lastscannererror.MessageID = (int)cdScannerMessageIDs.QSR_MSG_ERROR;
                    m_lastscannererror.AddArguments("");
                    return false;
                }
                
                scanHandle.m_enumerator = scanHandle.m_resultSet.GetEnumerator();

                return true;
            }
            catch (Exception ex)
            {
                // The full exception text goes into both the last error and its arguments, with
                // the scanner-exception message ID.
                SetLastError(ex.ToString());
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - {0}", ex.ToString());
                m_lastscannererror.MessageID = (int)cdScannerMessageIDs.QSR_MSG_SCANNEREXCEPTION;
                m_lastscannererror.AddArguments(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// return all webs for the current site collection
        /// </summary>
        /// <param name="url"></param>        
        /// <returns>true if opened </returns>
        public override bool OpenSPSite(string url)
        {
            // The site collection is picked by exact, case-sensitive equality between the current
            // object's site-collection path and each site's ServerRelativeUrl.
            SPSecurity.CodeToRunElevated block = null;
            try
            {                
                // Any open site is closed first, so each call reopens the database even for the
                // same site.
                if (m_spSite != null)
                {
                    CloseSPSite();
                }
                if (block == null) block = delegate
                {
                   // Reset inside the elevated block so a failed search leaves null for the check
                   // below.
                   m_spSite = null;
                   m_unattachedContentDB = SPContentDatabase.CreateUnattachedContentDatabase(m_BrowseCred.sServerName, m_BrowseCred.sDatabaseName, m_BrowseCred.sUserName, m_BrowseCred.spassword);
                    int spCount = m_unattachedContentDB.Sites.Count;
                    for (int i = 0; i < spCount; i++)
                    {
                        SPSite newSPSite = m_unattachedContentDB.Sites[i];
                        if (newSPSite == null)
                            continue;
                        // The match stays open, owned by m_spSite until the next CloseSPSite; each
                        // non-matching site is disposed.
                        if (m_currentObject.sContentPath.GetSiteCollection() == newSPSite.ServerRelativeUrl)
                        {
                            m_spSite = newSPSite;
                            break;
                        }
                        newSPSite.Dispose();
                    }
                };

                SPSecurity.RunWithElevatedPrivileges(block);
                // A missing site sets only the error text, with no message ID or arguments.
                if (m_spSite == null)
                {
                    SetLastError("Site collection not found");
                    return false;
                }

            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - {0}", e.ToString());
                SetLastError(e.Message);
                m_lastscannererror.AddArguments(e.Message);
                m_lastscannererror.MessageID = (int)cdScannerMessageIDs.QSR_MSG_OPENOBJECTEXCEPTION;
                return false;
            }
            return true;
        }

        public override bool OpenSPWeb(string url)
        {
            SPSecurity.CodeToRunElevated block = null;
            bool bReturn;
                try
                {
                    // Reopens the site collection first, then reuses the open web when CompareUrl
                    // finds it already at the requested URL without trailing slashes; otherwise it
                    // closes that web and searches AllWebs.
                    bReturn = OpenSPSite(url);
                    if (!bReturn)
                        return false;

                    url = url.TrimEnd(new char[] { '/' });

                    if (m_spWeb != null)
                    {
                        if (CVSPUtils.CompareUrl(m_spWeb.Url, url))
                        {
                            return true;
                        }
                        CloseSPWeb();
                    }

                    if (block == null) block = delegate
                    {
                        m_unattachedContentDB = SPContentDatabase.CreateUnattachedContentDatabase(m_BrowseCred.sServerName, m_BrowseCred.sDatabaseName, m_BrowseCred.sUserName, m_BrowseCred.spassword);
                        SPWebCollection webs = m_spSite.AllWebs;
                        int spCount = webs.Count;
                        for (int i = 0; i < spCount; i++)
                        {
                            SPWeb newSPWeb = webs[i];
                            string newSPWebWebUrl;
                            // For a host-named site the web path alone is the target; otherwise
                            // "/sites/hr/" with web "/team" gives "/sites/hr/team", while web "/"
                            // keeps "/sites/hr/" untrimmed.
                            if (m_spSite.HostHeaderIsSiteName)
                            {
                                newSPWebWebUrl = m_currentObject.sContentPath.GetWeb();
                            }
                            else
                            {
                                newSPWebWebUrl = m_currentObject.sContentPath.GetSiteCollection();
                                if (m_currentObject.sContentPath.GetWeb() != "/")
                                    newSPWebWebUrl = newSPWebWebUrl.TrimEnd(new char[] { '/' }) + m_currentObject.sContentPath.GetWeb();
                            }
                            // When no web matches, m_spWeb stays null and the method returns
                            // false.
                            if (newSPWebWebUrl == newSPWeb.ServerRelativeUrl)
                            {
                                // As with the site, the match stays open in m_spWeb and the others
                                // are disposed.
                                m_spWeb = newSPWeb;
                                break;
                            }
                            newSPWeb.Dispose();
                        }
                    };
                    SPSecurity.RunWithElevatedPrivileges(block);
                    if (m_spWeb == null)
                    {
                        SetLastError("Web not found");
                        return false;
                    }
                }
                catch (Exception e)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - {0}", e.ToString());
                    SetLastError(e.Message);
                    m_lastscannererror.AddArguments(e.Message);
                    m_lastscannererror.MessageID = (int)cdScannerMessageIDs.QSR_MSG_OPENOBJECTEXCEPTION;
                    return false;
                }
            return true;

        }

        /// For 2010,2007 all relative paths should be in the site collection url space. for webapplications
        /// the relative path will be different from the scanpath, we only want the sitecollection and possibly the 
        /// webpath.
        public override string Get_Farm_RelativePath(CVSPPath fullPath, CVSPPath scanPath)
        {

            // Farm and web-application scans share the same relative-path rule from CVSPPath.
            return fullPath.GetRelativeSPPath(scanPath);
        }

        /// For 2010 and later we want to return the site, web and subpath, the 2007 just requires site web path.
        ///

        public override string Get_WebApp_RelativePath(CVSPPath fullPath, CVSPPath scanPath)
        {
            return fullPath.GetRelativeSPPath(scanPath);            

        }

        ///
        /// In db mining we only have to scan the webs.
        /// 
        public override string Get_Site_Collection_RelativePath(CVSPPath fullPath, CVSPPath scanPath)
        {
            // scanPath is not consulted; the result is just the web part of the full path.
            return fullPath.GetWeb();

        }
    }
}
