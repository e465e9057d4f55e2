/*
 * Wraps the portal's AreaService web service in one shared instance and keeps a cache that maps
 * absolute area URLs to area GUIDs. IsArea fills that cache lazily, once per virtual server, by
 * walking the area tree from the home area down through every sub-area; CreateArea and AddUrlToMap
 * add entries afterwards. Most calls come in two forms: one that first points the service at a
 * server through setServiceURL, and one that uses whatever URL was set last, so the instance
 * carries the current server from call to call. Most failures are caught, stored as text in
 * LastError, and reported as false or null.
 */
namespace SP2K3DocServer
{
    using Microsoft.SharePoint;
    using System;
    using System.Collections;
    using System.Net;
    using Microsoft.SharePointPortalServer.WebQueryService;

    public sealed class CVArea
    {
        /// <summary>
        /// Created once when the type initializes, and the constructor is private, so Instance is
        /// the only object. The URL cache, the visited list and the service URL are therefore
        /// shared by every caller.
        /// </summary>
        private static readonly CVArea instance = new CVArea();
        /// <summary>
        /// Maps an absolute area URL (string) to an area Guid. Keys are compared exactly, so a
        /// trailing slash or different casing makes a different key. The first Guid stored for a
        /// URL is kept, and later adds for the same URL are skipped.
        /// </summary>
        private Hashtable m_pAreaTable;
        /// <summary>
        /// Used as a set, with the URL as both key and value: the server URLs whose area tree has
        /// been loaded into m_pAreaTable.
        /// </summary>
        private Hashtable m_pVisitedServers;
        private AreaService m_AService;
        /// <summary>
        /// Empty after a call that clears it and then succeeds, and holds the formatted failure
        /// text after a failure. It is null until the first clear.
        /// </summary>
        private string sLastError;
        /// <summary>
        /// Base URL last given to setServiceURL. GetAbsoluteAreaUrl puts it in front of area web
        /// URLs.
        /// </summary>
        private string m_sVirtualServer;

        private CVArea()
        {
            this.m_pAreaTable = new Hashtable();
            this.m_pVisitedServers = new Hashtable();
            this.m_AService = new AreaService();
            // Service calls run as the Windows identity of the current process.
            this.m_AService.Credentials = CredentialCache.DefaultCredentials;
            this.m_sVirtualServer = "";
        }

        public bool IsArea(SPWeb web, string sVS)
        {
            string str = web.Site.Url.Trim();
            string str2 = str.EndsWith("/") ? str.Substring(0, str.Length - 1) : str;
            str = sVS.Trim();
            string key = str.EndsWith("/") ? str.Substring(0, str.Length - 1) : str;
            if (key.CompareTo(str2) != 0)
            {
                return false;
            }
            if (key.Length == 0)
            {
                return false;
            }
            // The server is marked visited only when LoadAreas succeeds, so a failed first load is
            // retried later.
            if (!this.m_pVisitedServers.ContainsKey(key))
            {
                // LoadAreas calls GetHomeAreaID, which clears sLastError first, so the check below
                // sees only the outcome of this load. Exceptions thrown during the tree walk
                // itself are not caught in this class and pass on to the caller of IsArea.
                this.LoadAreas(key);
                if (string.IsNullOrEmpty(this.sLastError))
                    this.m_pVisitedServers.Add(key, key);
            }
            return this.m_pAreaTable.ContainsKey(web.Url);
        }

        private void SetLastError(string sError)
        {
            this.sLastError = sError;
        }

        private void ClearLastError()
        {
            this.sLastError = "";
        }

        /// <summary>
        /// Returns null for a URL that is not in the cache. Unlike the Guid overload, this one does
        /// not catch exceptions from the service call.
        /// </summary>
        public AreaData GetAreaData(string sAreaURl)
        {
            if (!this.m_pAreaTable.ContainsKey(sAreaURl))
            {
                return null;
            }
            Guid areaID = (Guid) this.m_pAreaTable[sAreaURl];
            return this.m_AService.GetAreaData(areaID);
        }

        /// <summary>
        /// Catches failures, records them in LastError and returns null. sLastError is not cleared
        /// first, so after a success it can still hold an earlier message.
        /// </summary>
        public AreaData GetAreaData(Guid AreaID)
        {
            string str;
            try
            {
                return this.m_AService.GetAreaData(AreaID);
            }
            catch (Exception exception)
            {
                str = string.Format("CVArea Web Service: Failed to Get Area Data for Area {0}, {1}", AreaID, exception.ToString());
                this.SetLastError(str);
            }
            return null;
        }

        public void setServiceURL(string sServerURL)
        {
            if (this.m_AService.Url.CompareTo(sServerURL) != 0)
            {
                this.m_sVirtualServer = sServerURL;
                this.m_AService.Url = string.Format("{0}/_vti_bin/AreaService.asmx", sServerURL);
            }
        }

        /// <summary>
        /// Clears LastError, then reports false with a message when the service has no URL. Every
        /// call it guards therefore starts with an empty LastError.
        /// </summary>
        private bool IsServiceURLSet()
        {
            this.ClearLastError();
            if (this.m_AService.Url.Length == 0)
            {
                this.SetLastError("CVArea Web Service: URL is not Set");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the service URL first. That URL stays in place for later calls that take no server
        /// argument, and the other sServiceURL overloads follow the same pattern.
        /// </summary>
        public bool GetHomeAreaID(string sServiceURL, out Guid guidHome)
        {
            this.setServiceURL(sServiceURL);
            return this.GetHomeAreaID(out guidHome);
        }

        /// <summary>
        /// guidHome is Guid.Empty whenever false is returned.
        /// </summary>
        public bool GetHomeAreaID(out Guid guidHome)
        {
            this.ClearLastError();
            guidHome = new Guid();
            try
            {
                if (!this.IsServiceURLSet())
                {
                    return false;
                }
                guidHome = this.m_AService.GetHomeAreaID();
            }
            catch (Exception exception)
            {
                string str = string.Format("CVArea Web Service: Failed to get Home Area for Virtual Server '{0}', {1}", this.m_AService.Url, exception.ToString());
                this.SetLastError(str);
                return false;
            }
            return true;
        }

        public bool SetAreaData(string sServiceURL, Guid idArea, AreaData data)
        {
            this.setServiceURL(sServiceURL);
            return this.SetAreaData(idArea, data);
        }

        public bool SetAreaData(Guid idArea, AreaData data)
        {
            this.ClearLastError();
            try
            {
                if (!this.IsServiceURLSet())
                {
                    return false;
                }
                this.m_AService.SetAreaData(idArea, data);
            }
            catch (Exception exception)
            {
                string str = string.Format("CVArea Web Service: Failed to set Area Data for {0}, {1}", data.AreaName, exception.ToString());
                this.SetLastError(str);
                return false;
            }
            return true;
        }

        public bool SetAreaListingData(string sServiceURL, Guid idAreaListing, AreaListingData data)
        {
            this.setServiceURL(sServiceURL);
            return this.SetAreaListingData(idAreaListing, data);
        }

        public bool SetAreaListingData(Guid idAreaListing, AreaListingData data)
        {
            this.ClearLastError();
            try
            {
                if (!this.IsServiceURLSet())
                {
                    return false;
                }
                this.m_AService.SetAreaListingData(idAreaListing, data);
            }
            catch (Exception exception)
            {
                string str = string.Format("CVArea Web Service: Failed to set Area Listing Data for {0}, {1}", data.Title, exception.ToString());
                this.SetLastError(str);
                return false;
            }
            return true;
        }

        public bool CreateArea(string sServiceURL, string sName, Guid parentID, string sTemplate, out Guid guidChild)
        {
            this.setServiceURL(sServiceURL);
            return this.CreateArea(sName, parentID, sTemplate, out guidChild);
        }

        public string GetAbsoluteAreaUrl(Guid guidArea)
        {
            AreaData areaData = this.GetAreaData(guidArea);
            if (areaData == null)
            {
                return null;
            }
            string webUrl = this.m_sVirtualServer + areaData.WebUrl;
            if (this.m_sVirtualServer.EndsWith("/") && areaData.WebUrl.StartsWith("/"))
            {
                webUrl = this.m_sVirtualServer + areaData.WebUrl.Substring(1);
            }
            if (!(this.m_sVirtualServer.EndsWith("/") || areaData.WebUrl.StartsWith("/")))
            {
                webUrl = this.m_sVirtualServer + "/" + areaData.WebUrl;
            }
            return webUrl;
        }

        /// <summary>
        /// guidChild stays Guid.Empty when false is returned.
        /// </summary>
        public bool CreateArea(string sName, Guid parentID, string sTemplate, out Guid guidChild)
        {
            this.ClearLastError();
            guidChild = new Guid();
            try
            {
                if (!this.IsServiceURLSet())
                {
                    return false;
                }
                guidChild = this.m_AService.CreateArea(parentID, sName, sTemplate);
                // The new area's URL goes into the cache right away, so IsArea recognizes it
                // without another tree load; a server's tree is loaded only once.
                string absoluteAreaUrl = this.GetAbsoluteAreaUrl(guidChild);
                if (!this.m_pAreaTable.ContainsKey(absoluteAreaUrl))
                {
                    this.m_pAreaTable.Add(absoluteAreaUrl, guidChild);
                }
            }
            catch (Exception exception)
            {
                string str = string.Format("CVArea Web Service: Failed to Create Area {0}, {1}", sName, exception.ToString());
                this.SetLastError(str);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a URL-to-area entry only if the URL is not cached yet, so an existing mapping is
        /// never replaced.
        /// </summary>
        public void AddUrlToMap(string sURL, Guid areaID)
        {
            if (!this.m_pAreaTable.ContainsKey(sURL))
            {
                this.m_pAreaTable.Add(sURL, areaID);
            }
        }

        public bool CreateAreaListing(string sServiceURL, string sTitle, Guid parentID, string sDescription, ListingType enumType, string sURL, out Guid guidChild)
        {
            this.setServiceURL(sServiceURL);
            return this.CreateAreaListing(sTitle, parentID, sDescription, enumType, sURL, out guidChild);
        }

        public bool CreateAreaListing(string sTitle, Guid parentID, string sDescription, ListingType enumType, string sURL, out Guid guidChild)
        {
            this.ClearLastError();
            guidChild = new Guid();
            try
            {
                if (!this.IsServiceURLSet())
                {
                    return false;
                }
                guidChild = this.m_AService.CreateAreaListing(parentID, sTitle, sDescription, enumType, sURL);
            }
            catch (Exception exception)
            {
                string str = string.Format("CVArea Web Service: Failed to Create Area Listing {0}, {1}", sTitle, exception.ToString());
                this.SetLastError(str);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null both when no URL is set and when the call fails; LastError tells which
        /// happened.
        /// </summary>
        public Guid[] GetAreaListings(Guid AreaID)
        {
            Guid[] guidArray2;
            string str;
            try
            {
                if (!this.IsServiceURLSet())
                {
                    return null;
                }
                guidArray2 = this.m_AService.GetAreaListings(AreaID);
            }
            catch (Exception exception)
            {
                str = string.Format("CVArea Web Service: Failed to Get Area Listings for Area {0}, {1}", AreaID, exception.ToString());
                this.SetLastError(str);
                return null;
            }
            return guidArray2;
        }

        public AreaListingData GetAreaListingData(Guid AreaListingID)
        {
            AreaListingData data2;
            string str;
            try
            {
                if (!this.IsServiceURLSet())
                {
                    return null;
                }
                data2 = this.m_AService.GetAreaListingData(AreaListingID);
            }
            catch (Exception exception)
            {
                str = string.Format("CVArea Web Service: Failed to Get Area Listings Data for Area Listing {0}, {1}", AreaListingID, exception.ToString());
                this.SetLastError(str);
                return null;
            }
            return data2;
        }

        /// <summary>
        /// Seeds the cache from the home area of sServerURL, then walks all sub-areas. If
        /// GetHomeAreaID fails, nothing is loaded and LastError keeps the reason, which stops
        /// IsArea from marking the server as visited.
        /// </summary>
        private void LoadAreas(string sServerURL)
        {
            Guid guid;
            if (this.GetHomeAreaID(sServerURL, out guid))
            {
                string str;
                AreaData areaData = this.m_AService.GetAreaData(guid);
                if (areaData.WebUrl == "/")
                {
                    str = sServerURL;
                }
                else
                {
                    str = string.Format("{0}{1}", sServerURL, areaData.WebUrl);
                }
                if (!this.m_pAreaTable.ContainsKey(str))
                {
                    this.m_pAreaTable.Add(str, guid);
                }
                this.LoadAreas_recursive(guid, this.m_AService, sServerURL);
            }
        }

        /// <summary>
        /// Walks the tree depth-first: each sub-area is mapped, then its own sub-areas are visited
        /// before the next sibling. Each area costs one GetSubAreas call and one GetAreaData call,
        /// and a URL already present keeps its first Guid.
        /// </summary>
        private void LoadAreas_recursive(Guid parentId, AreaService service, string sServerURL)
        {
            Guid[] subAreas = service.GetSubAreas(parentId);
            for (int i = 0; i < subAreas.Length; i++)
            {
                string str2;
                AreaData areaData = service.GetAreaData(subAreas[i]);
                if (areaData.WebUrl == "/")
                {
                    str2 = sServerURL;
                }
                else
                {
                    str2 = string.Format("{0}{1}", sServerURL, areaData.WebUrl);
                }
                if (!this.m_pAreaTable.ContainsKey(str2))
                {
                    this.m_pAreaTable.Add(str2, subAreas[i]);
                }
                this.LoadAreas_recursive(subAreas[i], service, sServerURL);
            }
        }

        public string VirtualServer =>
            this.m_sVirtualServer;

        public string LastError =>
            this.sLastError;

        public static CVArea Instance =>
            instance;
    }
}
