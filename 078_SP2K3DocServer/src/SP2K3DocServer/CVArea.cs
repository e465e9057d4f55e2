/*
 * Wraps an AreaService web service client, created with the process's default credentials, in one
 * shared instance, and caches a map from absolute area URL to area Guid. IsArea loads the whole
 * area tree of a virtual server on first use, walking from the home area through its sub-areas.
 * Most public operations have an overload that first calls setServiceURL and then calls the
 * overload without a URL. Failures are usually recorded in LastError and reported as false or null
 * instead of being thrown. The service URL, virtual server, map and last error are shared by every
 * caller of Instance.
 */
using System;
using System.Net ;
using System.Collections ;
using Microsoft.SharePoint ;

namespace SP2K3DocServer
{
	/// <summary>
	/// Pairs a list template type number with its name.
	/// </summary>
	public struct SharePointListTemplateType 
	{
		public	int		iListType  ;
		public	string	sListName ;
		public	SharePointListTemplateType(int iType, string sName) 
		{
			iListType = iType ;
			sListName = sName ;
		}
	}	
	
	
	/// <summary>
	/// CVArea is used to map a URL to an Area
	/// return null on failure
	/// </summary>
	public sealed class CVArea
	{
		/// <summary>
		/// Created once when the class is first used; the constructor is private, so Instance is
		/// the only way in.
		/// </summary>
		private static readonly CVArea	instance = new CVArea() ;// Singleton
		/// <summary>
		/// Keys are the absolute URLs built by LoadAreas, CreateArea or AddUrlToMap. For a
		/// duplicate URL, the first Guid stored is kept.
		/// </summary>
		private Hashtable				m_pAreaTable ;			// Table of Areas mapped by legacy URL
		/// <summary>
		/// A server is added only after a load that left no error, so a failed load is retried on
		/// the next IsArea call.
		/// </summary>
		private Hashtable				m_pVisitedServers ;		// Table of Area Services that have been accessed already
		private AreaService				m_AService = null ;
		private	string					sLastError ;
		private	string					m_sVirtualServer ;		// Virtual Server for this server
		

		private CVArea() 
		{
			m_pAreaTable		= new Hashtable() ;
			m_pVisitedServers	= new Hashtable() ;
			m_AService			= new AreaService() ;
			m_AService.Credentials = CredentialCache.DefaultCredentials ;
			// VirtualServer stays empty until setServiceURL runs.
			m_sVirtualServer	= "" ;	    
		}

		public static CVArea Instance 
		{
			get
			{
				return instance ;
			}
		}

		public string VirtualServer
		{
			get
			{
				return m_sVirtualServer ;
			}
		}

		/// <summary>
		/// Returns true only when the web's site URL equals sVS and the web's own URL is a key in
		/// the area map.
		/// </summary>
		public bool IsArea(SPWeb web, string sVS)
		{
			// Check that the virtual server is this server.
			string sCompare = web.Site.Url.Trim();
			// A trailing slash is removed from both sides, so a URL with one and the same URL
			// without one compare equal.
			sCompare = (sCompare.EndsWith("/"))?sCompare.Substring(0,sCompare.Length - 1):sCompare;

			string	sMyVS	= sVS.Trim();
			sMyVS	= (sMyVS.EndsWith("/"))?sMyVS.Substring(0,sMyVS.Length - 1):sMyVS;

			if (sMyVS.CompareTo(sCompare) != 0)
				return false;

			if (sMyVS.Length == 0)	// Not a value server
				return false;


			// Server code
			if ( ! m_pVisitedServers.ContainsKey(sMyVS) )
			{
				// sLastError starts null, so both null and empty count as success.
				LoadAreas(sMyVS) ;
				if (sLastError == null || sLastError.Length == 0)
					m_pVisitedServers.Add(sMyVS, sMyVS) ;
			}

			// Matches the exact web.Url string against the stored keys.
			if ( m_pAreaTable.ContainsKey(web.Url) )
				return true ;
			else
				return false ;
		}

		public string LastError
		{
			get
			{
				return sLastError ;
			}
		}

		private void SetLastError(string sError)
		{
			sLastError	= sError ;
		}

		private void ClearLastError()
		{
			sLastError = "" ;
		}

		/// <summary>
		/// Returns null for a URL that is not in the map. Unlike the Guid overload, this one has no
		/// catch, so service exceptions reach the caller.
		/// </summary>
		public AreaData GetAreaData(string sAreaURl)
		{
			if ( ! m_pAreaTable.ContainsKey(sAreaURl) )
				return null ;
			Guid	idArea = (Guid) m_pAreaTable[sAreaURl] ;
			return m_AService.GetAreaData(idArea) ;
		}

		public AreaData GetAreaData(Guid AreaID)
		{

			try 
			{
				return m_AService.GetAreaData(AreaID) ;
			}
			catch (Exception e) 
			{
			    String strError = string.Format("CVArea Web Service: Failed to Get Area Data for Area {0}, {1}", AreaID, e.ToString()) ;
			    SetLastError(strError) ;
			}
			return null ;
		}

		/// <summary>
		/// Stores the server URL as the virtual server and points the client at the server's
		/// AreaService.asmx endpoint.
		/// </summary>
		public void setServiceURL(string sServerURL)
		{
			if (m_AService.Url.CompareTo(sServerURL) != 0)
			{
				m_sVirtualServer				= sServerURL ;
				m_AService.Url = string.Format("{0}/_vti_bin/AreaService.asmx", sServerURL) ;
			}
		}

		/// <summary>
		/// Clears the previous error before checking, so a false result always carries this
		/// message.
		/// </summary>
		private bool IsServiceURLSet()
		{
			ClearLastError() ;
			if (m_AService.Url.Length == 0)
			{
				SetLastError("CVArea Web Service: URL is not Set") ;
				return false ;
			}
			return true ;
		}


		public bool GetHomeAreaID(string sServiceURL, out Guid guidHome)
		{
			setServiceURL(sServiceURL) ;
			return GetHomeAreaID(out guidHome) ;
		}
		
		/// <summary>
		/// On failure, guidHome is the empty Guid and LastError holds the reason.
		/// </summary>
		public bool GetHomeAreaID(out Guid guidHome)
		{
			ClearLastError() ;
			guidHome = new Guid() ;
			try 
			{
				if ( ! IsServiceURLSet() )
					return false ;
				guidHome = m_AService.GetHomeAreaID() ;
			}
			catch (Exception e) 
			{
			    String strError = string.Format("CVArea Web Service: Failed to get Home Area for Virtual Server '{0}', {1}", m_AService.Url, e.ToString()) ;
			    SetLastError(strError) ;
				return false ;
			}
			return true ;
		}

		public bool SetAreaData(string sServiceURL, Guid idArea, AreaData data)
		{
			setServiceURL(sServiceURL) ;
			return SetAreaData(idArea, data) ;
		}

		public bool SetAreaData(Guid idArea, AreaData data)
		{
			ClearLastError() ;
			try 
			{
				if ( ! IsServiceURLSet() )
					return false ;
				m_AService.SetAreaData(idArea, data) ;
			}
			catch (Exception e) 
			{
			    String strError = string.Format("CVArea Web Service: Failed to set Area Data for {0}, {1}", data.AreaName, e.ToString()) ;
			    SetLastError(strError) ;
				return false ;
			}
			return true ;
		}

		public bool SetAreaListingData(string sServiceURL, Guid idAreaListing, AreaListingData data)
		{
			setServiceURL(sServiceURL) ;
			return SetAreaListingData(idAreaListing, data) ;
		}
		
		public bool SetAreaListingData(Guid idAreaListing, AreaListingData data)
		{
			ClearLastError() ;
			try 
			{
				if ( ! IsServiceURLSet() )
					return false ;
				m_AService.SetAreaListingData(idAreaListing, data) ;
			}
			catch (Exception e) 
			{
			    String strError = string.Format("CVArea Web Service: Failed to set Area Listing Data for {0}, {1}", data.Title, e.ToString()) ;
			    SetLastError(strError) ;
				return false ;
			}
			return true ;
		}

		public bool CreateArea(string sServiceURL, string sName, Guid parentID, string sTemplate, out Guid guidChild)
		{
			setServiceURL(sServiceURL) ;
			return CreateArea(sName, parentID, sTemplate, out guidChild) ;
		}

		/// <summary>
		/// Joins the server and the area's WebUrl with exactly one slash. Example: srv/ and /a give
		/// srv/a, and srv and a give srv/a.
		/// </summary>
		public string GetAbsoluteAreaUrl(Guid guidArea)
		{
			AreaData	data	= GetAreaData(guidArea) ;
			if (data == null)
				return null ;
			string sAbsoluteURL = m_sVirtualServer + data.WebUrl ;
			if (m_sVirtualServer.EndsWith("/") && data.WebUrl.StartsWith("/") )
			{
				sAbsoluteURL = m_sVirtualServer + data.WebUrl.Substring(1)  ;				
			}
			if (!m_sVirtualServer.EndsWith("/") && !data.WebUrl.StartsWith("/") )
			{
				sAbsoluteURL = m_sVirtualServer + "/" + data.WebUrl ;								
			}
			return sAbsoluteURL ;
		}

		/// <summary>
		/// After creating the area, its absolute URL is added to the map, so IsArea recognises it
		/// without a reload.
		/// </summary>
		public bool CreateArea(string sName, Guid parentID, string sTemplate, out Guid guidChild)
		{
			ClearLastError() ;
			guidChild = new Guid() ;
			try 
			{
				if ( ! IsServiceURLSet() )
					return false ;
				guidChild = m_AService.CreateArea(parentID, sName, sTemplate) ;
				// Update our map.
				string	sAbsoluteURL = GetAbsoluteAreaUrl(guidChild) ;
				if ( ! m_pAreaTable.ContainsKey(sAbsoluteURL) )
					m_pAreaTable.Add(sAbsoluteURL, guidChild) ;
			}
			catch (Exception e) 
			{
			    String strError = string.Format("CVArea Web Service: Failed to Create Area {0}, {1}", sName, e.ToString()) ;
			    SetLastError(strError) ;
				return false ;
			}
			return true ;
		}


		/// <summary>
		/// Ignores a URL that is already mapped, keeping its first Guid.
		/// </summary>
		public void AddUrlToMap(string sURL, Guid areaID)
		{
			if ( ! m_pAreaTable.ContainsKey(sURL) )
				m_pAreaTable.Add(sURL, areaID) ;
		}

        public bool CreateAreaListing(string sServiceURL, string sTitle, Guid parentID, string sDescription, ListingType enumType, string sURL, out Guid guidChild)
        {
			setServiceURL(sServiceURL) ;
			return CreateAreaListing(sTitle, parentID, sDescription, enumType, sURL, out guidChild) ;
        }

		public bool CreateAreaListing(string sTitle, Guid parentID, string sDescription, ListingType enumType, string sURL, out Guid guidChild)
		{
			ClearLastError() ;
			guidChild = new Guid() ;
			try 
			{
				if ( ! IsServiceURLSet() )
					return false ;
				guidChild = m_AService.CreateAreaListing(parentID, sTitle, sDescription, enumType, sURL) ;
			}
			catch (Exception e) 
			{
			    String strError = string.Format("CVArea Web Service: Failed to Create Area Listing {0}, {1}", sTitle, e.ToString()) ;
			    SetLastError(strError) ;
				return false ;
			}
			return true ;
		}

		/// <summary>
		/// Returns null when the URL is unset or the call fails; in either case LastError explains
		/// why.
		/// </summary>
		public Guid[] GetAreaListings(Guid AreaID) 
		{
			try 
			{
				if ( ! IsServiceURLSet() )
					return null ;
				return m_AService.GetAreaListings(AreaID) ;
			}
			catch (Exception e) 
			{
			    String strError = string.Format("CVArea Web Service: Failed to Get Area Listings for Area {0}, {1}", AreaID, e.ToString()) ;
			    SetLastError(strError) ;
			}
			return null ;
		}

		public AreaListingData GetAreaListingData(Guid AreaListingID) 
		{
			try 
			{
				if ( ! IsServiceURLSet() )
					return null ;
				return m_AService.GetAreaListingData(AreaListingID) ;
			}
			catch (Exception e) 
			{
			    String strError = string.Format("CVArea Web Service: Failed to Get Area Listings Data for Area Listing {0}, {1}", AreaListingID, e.ToString()) ;
			    SetLastError(strError) ;
			}
			return null ;
		}

		//
		// Private Funcs
		//

		private void LoadAreas(string sServerURL)
		{	
			// GetHomeAreaID also sets the service URL and the virtual server before the tree is
			// read.
			Guid	areaId ;
			if ( ! GetHomeAreaID(sServerURL, out areaId) )
				return ;
			AreaData	data = m_AService.GetAreaData(areaId) ;
			string	sAbsoluteURL ;
			// An area whose WebUrl is / is keyed by the server URL itself; other areas are keyed
			// by the server URL followed directly by WebUrl.
			if (data.WebUrl == "/")
				sAbsoluteURL = sServerURL ;
			else
				sAbsoluteURL = string.Format("{0}{1}", sServerURL, data.WebUrl) ;
			if ( ! m_pAreaTable.ContainsKey(sAbsoluteURL) )
				m_pAreaTable.Add(sAbsoluteURL, areaId) ;
			LoadAreas_recursive(areaId, m_AService, sServerURL) ;
		}

		/// <summary>
		/// Walks depth first: each sub-area is added to the map before its own children are loaded,
		/// making one service call per level and one per area.
		/// </summary>
		private void LoadAreas_recursive(Guid parentId, AreaService service, string sServerURL)
		{
			Guid[] areaIDs = service.GetSubAreas(parentId) ;
			for (int  iIndex = 0; iIndex < areaIDs.Length; iIndex++)
			{
				AreaData	data = service.GetAreaData(areaIDs[iIndex]) ;
				string	sAbsoluteURL ;
				if (data.WebUrl == "/")
					sAbsoluteURL = sServerURL ;
				else
					sAbsoluteURL = string.Format("{0}{1}", sServerURL, data.WebUrl) ;
				if ( ! m_pAreaTable.ContainsKey(sAbsoluteURL) )
					m_pAreaTable.Add(sAbsoluteURL, areaIDs[iIndex]) ;
				LoadAreas_recursive(areaIDs[iIndex], service, sServerURL) ;
			}
		}
	}

}
