/*
 * CVArea wraps an AreaService web-service proxy behind one shared instance and keeps a table that
 * maps absolute area URLs to area GUIDs. IsArea checks that a web's site URL matches a
 * virtual-server URL, loads that server's area tree once (home area, then a recursive walk of
 * sub-areas), and then looks the web's URL up in the table. The create, get and set methods pass
 * through to the service; most clear the last error first and, on an exception, store a message
 * readable through LastError and return false or null. Overloads that take a service URL repoint
 * the proxy through setServiceURL before delegating, so the target server is state shared between
 * calls.
 */
using System;
using System.Net;

namespace SP2K3DocServer 
{
	public sealed class CVArea
	{
		/// <summary>
		/// Created once at type initialization; the private constructor means Instance is the only
		/// way to reach it.
		/// </summary>
		private static readonly CVArea instance = new CVArea(); 
		/// <summary>
		/// Keys are absolute URL strings (server URL plus the area's WebUrl), values are boxed
		/// Guids; entries are only added, so the first mapping for a URL wins.
		/// </summary>
		private System.Collections.Hashtable m_pAreaTable;
        /// <summary>
        /// Server URLs, trailing slash removed, whose areas have already been loaded into
        /// m_pAreaTable.
        /// </summary>
        private System.Collections.Hashtable m_pVisitedServers;
		private AreaService         m_AService;
		private string sLastError;
	
		/// <summary>
		/// Changed only by setServiceURL and used by GetAbsoluteAreaUrl as the prefix for area
		/// URLs.
		/// </summary>
		private string m_sVirtualServer;

		private CVArea()
		{
			m_pAreaTable = new System.Collections.Hashtable();
            m_pVisitedServers = new System.Collections.Hashtable();
			m_AService   = new AreaService();
		    // Calls run as the current process or user identity.
		    m_AService.Credentials = System.Net.CredentialCache.DefaultCredentials;
			
			m_sVirtualServer   = "";		
		}

		public static CVArea Instance
		{
			get
			{
				return instance;
			}
		}

		public string VirtualServer
		{
			get
			{
				return m_sVirtualServer;
			}
		}

		public bool IsArea(Microsoft.SharePoint.SPWeb web, string sVS)
		{
			//Assume fully qualified url..
			Microsoft.SharePoint.SPSite s = web.Site;
			string sURL = s.Url.Trim();
			string sQualifiedURL;
			if(sURL.EndsWith("/"))
			{
				sQualifiedURL = sURL.Substring(0,sURL.Length-1);
			}
			else
			{
				sQualifiedURL = sURL;
			}
			sURL = sVS.Trim();
			string sQualifiedVS;
			if(sURL.EndsWith("/"))
			{
				sQualifiedVS = sURL.Substring(0,sURL.Length-1);
			}
			else
			{
				sQualifiedVS = sURL;
			}
			// String.CompareTo is culture-sensitive and case-sensitive, so URLs that differ only
			// in case are treated as different servers.
			if(sQualifiedVS.CompareTo(sQualifiedURL) !=0)
				return false;
			// Two empty strings compare equal, so this rejects that case after the match test.
			if(sQualifiedVS.Length==0)
			{
				return false;
			}
           if (!m_pVisitedServers.ContainsKey(sQualifiedVS))
            {
                // load the Area's on this server.. 
                LoadAreas(sQualifiedVS);
                // The server is marked visited only when LoadAreas succeeded, so a failed load
                // is retried.
                if (sLastError == null || sLastError.Length == 0)
                    m_pVisitedServers.Add(sQualifiedVS, sQualifiedVS);
            }
            
            // The lookup uses web.Url as it is, so it hits only when it has the same form
            // LoadAreas built: server URL followed by the area's WebUrl.
            if (m_pAreaTable.ContainsKey(web.Url))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public string LastError
		{
			get
			{
				return sLastError;
			}
		}

		#region Internal Functions
		private void SetLastError(string sError)
		{
			sLastError = sError;
		}
		private void ClearLastError()
		{
			sLastError = "";
		}
		#endregion

		public AreaData GetAreaData(string sAreaURl)
		{
			if(m_pAreaTable.ContainsKey(sAreaURl))
			{
				System.Guid guidArea = (System.Guid)m_pAreaTable[sAreaURl];
				// Unlike the Guid overload, exceptions from the service are not caught here.
				return m_AService.GetAreaData(guidArea);
			}
			return null;
		}
		public AreaData GetAreaData(System.Guid AreaID)
		{
            try
            {
                // Does not clear LastError first, so a message from an earlier call can still be
                // there after a successful call.
                return m_AService.GetAreaData(AreaID);
            }
            catch (System.Exception e)
            {
                string sError = string.Format("CVArea Web Service: Failed to Get Area Data for Area {0}, {1}", AreaID, e.ToString());
                this.SetLastError(sError);
            }
            return null;
		}

		
		public void setServiceURL(string sServerURL)
		{
			if(m_AService.Url.CompareTo(sServerURL) != 0)
			{
				//the Service is pointing to different server..
                m_sVirtualServer = sServerURL;
				m_AService.Url = string.Format("{0}/_vti_bin/AreaService.asmx", sServerURL);
			}
		}
		private bool IsServiceURLSet()
		{
			// Every caller of this check therefore starts with an empty LastError.
			ClearLastError();
			if(m_AService.Url.Length == 0)
			{
				SetLastError("CVArea Web Service: URL is not Set");
				return false;
			}
			return true;
		}
		public bool GetHomeAreaID(string sServiceURL, out System.Guid guidHome)
		{
			setServiceURL(sServiceURL);
			return GetHomeAreaID(out guidHome);
		}
		public bool GetHomeAreaID(out System.Guid guidHome)
		{
			ClearLastError();
			// Set to Guid.Empty before any early return, because the out parameter must be
			// assigned on every path.
			guidHome = new System.Guid();
			try
			{
				if(!IsServiceURLSet())
				{
					return false;
				}
				guidHome = m_AService.GetHomeAreaID();
			}
			catch(System.Exception e)
			{
				string sError = string.Format("CVArea Web Service: Failed to get Home Area for Virtual Server '{0}', {1}", m_AService.Url, e.ToString());
				SetLastError(sError);
				return false;
			}
			return true;
		}
		public bool SetAreaData(string sServiceURL, System.Guid idArea, AreaData data)
		{
			setServiceURL(sServiceURL);
			return SetAreaData(idArea, data);
		}
		public bool SetAreaData(System.Guid idArea, AreaData data)
		{
			ClearLastError();
			try
			{
				if(!IsServiceURLSet())
				{
					return false;
				}
				m_AService.SetAreaData(idArea, data);
			}
			catch(System.Exception e)
			{
				string sError = string.Format("CVArea Web Service: Failed to set Area Data for {0}, {1}", data.AreaName, e.ToString());
				SetLastError(sError);
				return false;
			}
			return true;
		}

		public bool SetAreaListingData(string sServiceURL, System.Guid idAreaListing, AreaListingData data)
		{
			setServiceURL(sServiceURL);
			return SetAreaListingData(idAreaListing, data);
		}
		
		public bool SetAreaListingData(System.Guid idAreaListing, AreaListingData data)
		{
			ClearLastError();
			try 
			{
				if(!IsServiceURLSet())
				{
					return false;
				}
				m_AService.SetAreaListingData(idAreaListing, data);
			}
			catch(System.Exception e)
			{
				string sError = string.Format("CVArea Web Service: Failed to set Area Listing Data for {0}, {1}", data.Title, e.ToString());
				SetLastError(sError);
				return false;
			}
			return true;
		}
		public bool CreateArea(string sServiceURL, string sName, System.Guid parentID, string sTemplate, out System.Guid guidChild)
		{
			setServiceURL(sServiceURL);
			return CreateArea(sName, parentID, sTemplate, out guidChild);
		}
		public string GetAbsoluteAreaUrl(System.Guid guidArea)
		{
			AreaData data = this.GetAreaData(guidArea);
			if (data == null)
				return null;
			string sAbsoluteUrl = m_sVirtualServer + data.WebUrl;
			if(m_sVirtualServer.EndsWith("/") && data.WebUrl.StartsWith("/"))
			{
				sAbsoluteUrl = m_sVirtualServer + data.WebUrl.Substring(1);
			}
			if(m_sVirtualServer.EndsWith("/") == false && data.WebUrl.StartsWith("/") == false)
			{
				sAbsoluteUrl = m_sVirtualServer + "/" + data.WebUrl;
			}
			return sAbsoluteUrl;
		}
		public bool CreateArea(string sName, System.Guid parentID, string sTemplate, out System.Guid guidChild)
		{
			ClearLastError();
			guidChild = new System.Guid();
			try
			{
				if(!IsServiceURLSet())
				{
					return false;
				}
				guidChild = m_AService.CreateArea(parentID, sName, sTemplate);
				// Registering the new area under its absolute URL lets IsArea and
				// GetAreaData(string) find it without reloading the server.
				string sAbsoluteUrl = this.GetAbsoluteAreaUrl(guidChild);
				if(!m_pAreaTable.ContainsKey(sAbsoluteUrl))
				{
					m_pAreaTable.Add(sAbsoluteUrl, guidChild);
				}
			}
			catch(System.Exception e)
			{
				string sError = string.Format("CVArea Web Service: Failed to Create Area {0}, {1}", sName, e.ToString());
				SetLastError(sError);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Lets callers map a URL to an area themselves; an existing mapping for that URL is kept.
		/// </summary>
		public void AddUrlToMap(string sURL, System.Guid areaID)
		{
			if(!m_pAreaTable.ContainsKey(sURL))
			{
				m_pAreaTable.Add(sURL, areaID);
			}
		}
		public bool CreateAreaListing(string sServiceURL, string sTitle, System.Guid parentID, string sDescription, ListingType enumType, string sURL, out System.Guid guidChild)
		{
			setServiceURL(sServiceURL);
			return CreateAreaListing(sTitle, parentID, sDescription, enumType, sURL, out guidChild);
		}
		public bool CreateAreaListing(string sTitle, System.Guid parentID, string sDescription, ListingType enumType, string sURL, out System.Guid guidChild)
		{
			ClearLastError();
			guidChild = new System.Guid();
			try
			{
				if(!IsServiceURLSet())
				{
					return false;
				}
				guidChild = m_AService.CreateAreaListing(parentID, sTitle, sDescription, enumType, sURL);
			}
			catch(System.Exception e)
			{
				string sError = string.Format("CVArea Web Service: Failed to Create Area Listing {0}, {1}", sTitle, e.ToString());
				SetLastError(sError);
				return false;
			}
			return true;
		}

		public System.Guid[] GetAreaListings(System.Guid AreaID)
		{
			try
			{
				// IsServiceURLSet also clears LastError, so these getters report only their own
				// failure.
				if(!IsServiceURLSet())
				{
					return null;
				}
				return m_AService.GetAreaListings(AreaID);
			}
			catch(System.Exception e)
			{
				string sError = string.Format("CVArea Web Service: Failed to Get Area Listings for Area {0}, {1}", AreaID, e.ToString());
				SetLastError(sError);
			}
			return null;
		}
		public AreaListingData GetAreaListingData(System.Guid AreaListingID)
		{
			try
			{
				if(!IsServiceURLSet())
				{
					return null;
				}
				return m_AService.GetAreaListingData(AreaListingID);
			}
			catch(System.Exception e)
			{
				string sError = string.Format("CVArea Web Service: Failed to Get Area Listings Data for Area Listing {0}, {1}", AreaListingID, e.ToString());
				SetLastError(sError);
			}
			return null;
		}

		private void LoadAreas(string sServerURL)
		{
			//Load all areas from the website..
			System.Guid guidHomeArea;
			// This overload repoints the proxy at sServerURL; when it fails, LastError stays set,
			// so IsArea does not mark the server visited and will try again.
			bool bRet = GetHomeAreaID(sServerURL, out guidHomeArea);
			if(!bRet)
			{
				return;
			}
			// Exceptions from this call and from the recursive walk are not caught here and
			// propagate out of IsArea.
			AreaData root = m_AService.GetAreaData(guidHomeArea);
			string sURL;
			if(root.WebUrl == "/")
			{
				sURL = sServerURL;
			}
			else
			{
				sURL = string.Format("{0}{1}", sServerURL, root.WebUrl);
			}
			if(!m_pAreaTable.ContainsKey(sURL))
			{
				m_pAreaTable.Add(sURL, guidHomeArea);
			}
			LoadAreas_recursive(guidHomeArea, m_AService, sServerURL);
		}

		private void LoadAreas_recursive(System.Guid parentId, AreaService service, string sServerURL)
		{
			// Depth-first walk: each child is mapped and then its whole subtree is loaded before
			// the next sibling.
			System.Guid[] children = service.GetSubAreas(parentId);
			for(int i=0; i < children.Length; i++)
			{
				AreaData data = service.GetAreaData(children[i]);
				string sURL;
				if(data.WebUrl == "/")
				{
					sURL = sServerURL;
				}
				else
				{
					sURL = string.Format("{0}{1}", sServerURL, data.WebUrl);
				}
				if(!m_pAreaTable.ContainsKey(sURL))
				{
					m_pAreaTable.Add(sURL, children[i]);
				}
				// Recursion depth equals the depth of the area tree.
				LoadAreas_recursive(children[i], service, sServerURL);
			}
		}
	}
}
