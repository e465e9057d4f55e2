/*
 * Models one web stored in a content database and reads its lists, users, groups, sub webs and
 * metadata items straight from SQL Server through the shared CSingletonSPSQLConnection instance.
 * Some queries go through sp_executesql, with statement text from CDirectAccessQuery and typed
 * parameters. Others are assembled as text that begins with a use statement. The query methods
 * clear m_sError, run the query, check the row or table counts, and map rows into CvSPList,
 * CvSPUser, CvSPRole, CvSPGroup, CvSPListItem or child CvSPWeb objects; a failure gives a false or
 * null return and leaves the message for GetError. The portal web, the author and a leaf-name
 * lookup table are cached in fields, so GetPortalWeb needs SetParentSite first and
 * GetWebMetaDataListItem needs GetWebMetaDataListItems first.
 */
using System;

using System.Data;
using System.Data.SqlClient;

using System.Collections;
using System.Collections.Generic;

using SPSQLConnection;


namespace SPDirectDip
{
	/// <summary>
	/// Fields are public and set only by the constructors or by callers assigning them directly; no
	/// method here reloads them from the database after construction.
	/// </summary>
	public class CvSPWeb
	{
		/// <summary>
		/// Message of the most recent failure; the query methods reset it to empty on entry, so
		/// GetError describes only the last call made on this object.
		/// </summary>
		private string m_sError="";
		/// <summary>
		/// Owning site, set only through SetParentSite; GetPortalWeb dereferences it and GetSubWeb
		/// hands it on to the child web it builds.
		/// </summary>
		private CvSPSite m_CvSPParentSite;
		/// <summary>
		/// Cache for GetWebAuthor; once set it is returned without a new query for the life of the
		/// object.
		/// </summary>
		private CvSPUser m_CvSPAuthor;
		/// <summary>
		/// Relative URL of the web; it prefixes list URLs and is sent as the directory name when
		/// metadata items are loaded.
		/// </summary>
		public string m_sUrl;
		/// <summary>
		/// Full URL of the web; list and sub web full URLs are built by appending one segment to
		/// it.
		/// </summary>
		public string m_sFullUrl;
		public Guid m_gWebGuid;
		public Guid m_gParentWebGuid;
		public Guid m_gSiteGuid;
		/// <summary>
		/// Name of the database every query runs in; it is always put into SQL text after passing
		/// through EscapeDbName.
		/// </summary>
		public string m_sContentDB;
		public Int16 m_iTemplateVersion;
		/// <summary>
		/// Id of the web whose membership applies here; the user, role and group queries filter on
		/// this id rather than on m_gWebGuid, and HasUniquePermission compares the two.
		/// </summary>
		public Guid m_gFirstUniqueAncestorWebId;
		public int m_nAuthor;
		public string m_sTitle;
		public string m_sDescription;
		public string m_sDefTheme;
		public string m_sAlternateCSSUrl;
		public string m_sCustomJSUrl;
		public string m_sAlternateHeaderUrl;
		public Int16 m_iDayLastAccessed;
		public int m_nWebTemplate;
		public int m_nLanguage;
		public int m_nLocale;
		public Int16 m_iTimeZone;
		public string m_s_bTime24;
		public string m_s_iCalendarType;
		public string m_s_iAdjustHijriDays;
		public Int16 m_iMeetingCount;//not used.
		public Int16 m_iProvisionConfig;
		public int m_nFlags;
		public Int16 m_iCollation;
		public string m_sRequestAccessEmail;
		public string m_s_bEmailEnabled;
		public Int64 m_lAnonymousPermMask;
		/// <summary>
		/// Never computed in this class; it comes from a constructor and is copied unchanged into
		/// every list and sub web this object creates.
		/// </summary>
		public bool m_bAnonymousAccess;
		/// <summary>
		/// Cached result of GetPortalWeb; because it is public, a caller that assigns it makes
		/// GetPortalWeb skip the site lookup.
		/// </summary>
		public CvSPWeb m_PortalWeb;
		/// <summary>
		/// Leaf name to CvSPListItem table; it stays null until GetWebMetaDataListItems finds at
		/// least one row.
		/// </summary>
		protected Hashtable m_htWebMetaDataListItems;

		/// <summary>
		/// Marks numeric fields -1 and ids Guid.Empty so that unset values can be told apart from
		/// loaded ones; the anonymous flag stays false.
		/// </summary>
		public CvSPWeb()
		{
			m_sUrl= "";
			m_sFullUrl= "";
			m_gWebGuid= Guid.Empty;
			m_gParentWebGuid= Guid.Empty;
			m_gSiteGuid= Guid.Empty;
			m_sContentDB= "";
			m_iTemplateVersion= -1;
			m_gFirstUniqueAncestorWebId= Guid.Empty;
			m_nAuthor= -1;
			m_sTitle= "";
			m_sDescription= "";
			m_sDefTheme= "";
			m_sAlternateCSSUrl= "";
			m_sCustomJSUrl= "";
			m_sAlternateHeaderUrl= "";
			m_iDayLastAccessed= -1;
			m_nWebTemplate= -1;
			m_nLanguage= -1;
			m_nLocale= -1;
			m_iTimeZone= -1;
			m_s_bTime24= "";
			m_s_iCalendarType= "";
			m_s_iAdjustHijriDays= "";
			m_iProvisionConfig= 0; // this is not initialized to invalid value for a reason.
			m_nFlags= -1;
			m_iCollation= -1;
			m_sRequestAccessEmail= "";
			m_s_bEmailEnabled= "";
			m_lAnonymousPermMask= (long)0;
		}

		/// <summary>
		/// Sets identity only. The parent id, site id and content database are not assigned, so
		/// m_gParentWebGuid is Guid.Empty and IsRootWeb returns true. m_sContentDB is null, which
		/// EscapeDbName turns into an empty database name in any query. m_sCustomJSUrl and
		/// m_iDayLastAccessed keep their type defaults.
		/// </summary>
		public CvSPWeb( string sUrl,
						string	sFullUrl,
						Guid	gWebGuid)
		{
			m_sUrl = sUrl;
			m_sFullUrl = sFullUrl;
			m_gWebGuid = gWebGuid;
			m_iTemplateVersion= -1;
			m_gFirstUniqueAncestorWebId= Guid.Empty;
			m_nAuthor= -1;
			m_sTitle= "";
			m_sDescription= "";
			m_sDefTheme= "";
			m_sAlternateCSSUrl= "";
			m_sAlternateHeaderUrl= "";
			m_nWebTemplate= -1;
			m_nLanguage= -1;
			m_nLocale= -1;
			m_iTimeZone= -1;
			m_s_bTime24= "";
			m_s_iCalendarType= "";
			m_s_iAdjustHijriDays= "";
			m_iProvisionConfig= 0; // this is not initialized to invalid value for a reason.
			m_nFlags= -1;
			m_iCollation= -1;
			m_sRequestAccessEmail= "";
			m_s_bEmailEnabled= "";
			m_lAnonymousPermMask= (long)0;
			m_sError= "";
		}

		/// <summary>
		/// Sets location only, as GetSubWebs uses it. Other fields keep their type defaults (null
		/// strings, zeros, Guid.Empty). m_gFirstUniqueAncestorWebId is therefore Guid.Empty, and
		/// HasUniquePermission returns false for any non-empty web id.
		/// </summary>
		public CvSPWeb(	string sUrl,
						string	sFullUrl,
						Guid	gWebGuid,
						Guid	gParentWebGuid,
						Guid	gSiteGuid,
						string	sContentDB)
		{
			m_sUrl = sUrl;
			m_sFullUrl = sFullUrl;
			m_gWebGuid = gWebGuid;
			m_gSiteGuid = gSiteGuid;
			m_gParentWebGuid = gParentWebGuid;
			m_sContentDB = sContentDB;
		}

		/// <summary>
		/// Takes every column GetSubWeb reads from Webs plus the anonymous flag, and stores each
		/// argument as given with no checks.
		/// </summary>
		public CvSPWeb(	string sUrl,
						string	sFullUrl,
						Guid	gWebGuid,
						Guid	gParentWebGuid,
						Guid	gSiteGuid,
						string	sContentDB,
						Guid	gFirstUniqueAncestorWebId,
						int		nAuthor,
						string	sTitle,
						string	sDescription,
						string	sDefTheme,
						string	sAlternateCSSUrl,
						string	sCustomJSUrl,
						string	sAlternateHeaderUrl,
						Int16	iDayLastAccessed,
						int		nWebTemplate,
						int		nLanguage,
						int		nLocale,
						Int16	iTimeZone,
						string	s_bTime24,
						string	s_iCalendarType,
						string	s_iAdjustHijriDays,
						Int16	iProvisionConfig,
						int		nFlags,
						Int16	iCollation,
						string	sRequestAccessEmail,
						string	s_bEmailEnabled,
						Int64	lAnonymousPermMask,
						bool	bAnonymousAccess	)
		{
			m_sUrl = sUrl;
			m_sFullUrl = sFullUrl;
			m_gWebGuid = gWebGuid;
			m_gSiteGuid = gSiteGuid;
			m_gParentWebGuid = gParentWebGuid;
			m_sContentDB = sContentDB;

			m_gFirstUniqueAncestorWebId = gFirstUniqueAncestorWebId;
			m_nAuthor = nAuthor;
			m_sTitle = sTitle;
			m_sDescription = sDescription;
			m_sDefTheme = sDefTheme;
			m_sAlternateCSSUrl = sAlternateCSSUrl;
			m_sCustomJSUrl = sCustomJSUrl;
			m_sAlternateHeaderUrl = sAlternateHeaderUrl;
			m_iDayLastAccessed = iDayLastAccessed;
			m_nWebTemplate = nWebTemplate;
			m_nLanguage = nLanguage;
			m_nLocale = nLocale;
			m_iTimeZone = iTimeZone;
			m_s_bTime24 = s_bTime24;
			m_s_iCalendarType = s_iCalendarType;
			m_s_iAdjustHijriDays = s_iAdjustHijriDays;
			m_iProvisionConfig = iProvisionConfig;
			m_nFlags = nFlags;
			m_iCollation = iCollation;
			m_sRequestAccessEmail = sRequestAccessEmail;
			m_s_bEmailEnabled = s_bEmailEnabled;
			m_lAnonymousPermMask = lAnonymousPermMask;
			m_bAnonymousAccess = bAnonymousAccess;
		}

		public void SetParentSite(CvSPSite parentSite)
		{
			m_CvSPParentSite = parentSite;
		}

		public CvSPSite GetParentSite()
		{
			return m_CvSPParentSite;
		}

		/// <summary>
		/// Returns the cached portal web if one is set. Otherwise it asks the parent site and
		/// caches the answer. A null from the site is not cached, so the site is asked again on the
		/// next call.
		/// </summary>
		public CvSPWeb GetPortalWeb()
		{
			m_sError = "";
			if(m_PortalWeb != null)
			{
				return m_PortalWeb;
			}

			// If SetParentSite was never called, the dereference throws; the catch turns this into
			// a null return with the exception text in m_sError.
			try
			{
				m_PortalWeb = m_CvSPParentSite.GetPortalWeb();
				return m_PortalWeb;
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return null;
			}
		}
		#region Error handling
		/// <summary>
		/// A null or false return with an empty error here means an empty result rather than a
		/// failure, as with GetWebMetaDataListItems and GetRolesWithUsers.
		/// </summary>
		public string GetError()
		{
			return m_sError;
		}
		#endregion

		#region SPWeb Methods


		/// <summary>
		/// Finds one list of this web by name and builds a CvSPList from the single matching row.
		/// It returns false, with m_sError set and oCvSPList left null, on a query failure, on any
		/// row count other than one, or when a column cannot be converted.
		/// </summary>
		public bool GetList(string sListName, out CvSPList oCvSPList)
		{
			m_sError = "";
			oCvSPList = null;

			DataSet dataSetResult=null;

			try
			{
				string sSQLQuery;
				string sParameterDeclarations;
				// The statement and its parameter declaration string come from CDirectAccessQuery;
				// the web id and list name below are passed as typed parameters instead of being
				// written into the text.
				CDirectAccessQuery.GetListByName(out sSQLQuery, out sParameterDeclarations);

				SqlCommand sqlCommand = new SqlCommand();
				sqlCommand.CommandType = CommandType.StoredProcedure;
				// Qualifying sp_executesql with the content database makes the statement run in
				// that database; the name is bracketed and its ] characters are doubled so they do
				// not close the bracket early.
				sqlCommand.CommandText = "[" + EscapeDbName(m_sContentDB) + "].dbo.sp_executesql";

				SqlParameter queryParam = new SqlParameter("@statement", SqlDbType.NVarChar);
				queryParam.Value = sSQLQuery;
				sqlCommand.Parameters.Add(queryParam);

				SqlParameter declParam = new SqlParameter("@Declarations", SqlDbType.NVarChar);
				declParam.Value = sParameterDeclarations;
				sqlCommand.Parameters.Add(declParam);

				SqlParameter i_WebGuid = new SqlParameter("@i_WebGuid", SqlDbType.UniqueIdentifier);
				i_WebGuid.Value = m_gWebGuid;
				sqlCommand.Parameters.Add(i_WebGuid);

				SqlParameter i_ListTitle = new SqlParameter("@i_ListTitle", SqlDbType.NVarChar);
				i_ListTitle.Value = sListName;
				sqlCommand.Parameters.Add(i_ListTitle);


				CSingletonSPSQLConnection instanceSPSQLConn = CSingletonSPSQLConnection.GetInstance();
				// runCommand fills dataSetResult by reference; when it returns false, the shared
				// connection's own error text is copied into m_sError.
				if(false == instanceSPSQLConn.runCommand(sqlCommand, ref dataSetResult))
				{
					m_sError = instanceSPSQLConn.getErrorString();
					return false; 
				}

				#region - Get no of rows in result
				//Should only contain one row.
				int iRows = dataSetResult.Tables[0].Rows.Count;
				// Zero rows means no list has that name; more than one row is also rejected. The
				// query text is put into the message to help trace the failure.
				if(iRows != 1)
				{
					m_sError = "Query [" + sSQLQuery + "] returned invalid [" + iRows + "] no of rows.";
					return false;
				}


				#endregion

				// Construct full URL
				string sFullUrl = "";
				// Avoids a doubled slash. LastIndexOf('/')+1 equals Length only when the URL ends
				// in '/'. For "sites/team/" that is 10+1 = 11 = Length, so "Docs" gives
				// "sites/team/Docs". An empty m_sFullUrl also matches (-1+1 = 0), which gives just
				// the list name.
				if(this.m_sFullUrl.LastIndexOf('/')+1 == this.m_sFullUrl.Length)
				{
					sFullUrl = this.m_sFullUrl + sListName;
				}
				else
				{
					sFullUrl = this.m_sFullUrl + "/" + sListName;
				}

				// Construct relative URL;
				string sUrl = "";
				// An empty relative URL yields the bare list name, with no leading slash.
				if(m_sUrl == "")
				{
					sUrl = sListName;
				}
				else
				{
					sUrl = m_sUrl + "/" + sListName;
				}

				// For anonymous access
				bool bAnonymousAccess = false;
				DataRow drRecord = dataSetResult.Tables[0].Rows[0];
				// A NULL mask reads as DBNull, whose text is empty, so only a non-empty mask marks
				// the list as anonymous; the last constructor argument separately passes this
				// web's own flag.
				if(drRecord["tp_AnonymousPermMask"].ToString().Length != 0)
					bAnonymousAccess = true;

				// Direct casts such as (int) and (bool) need the column to hold exactly that type
				// and throw on DBNull; such a throw ends in the catch, which returns false.
				oCvSPList = new CvSPList(	sFullUrl,
											sUrl,
											drRecord["tp_Title"].ToString(),
											new Guid(drRecord["tp_Id"].ToString()), 
											m_gWebGuid, 
											m_gSiteGuid, 
											m_sContentDB,
											(int)drRecord["tp_Version"],
											drRecord["tp_Author"].ToString(),
											(int)drRecord["tp_BaseType"],
											(int)drRecord["tp_ServerTemplate"],
											new Guid( drRecord["tp_RootFolder"].ToString() ),
											drRecord["tp_Template"].ToString(),
											drRecord["tp_ImageUrl"].ToString(),
											(int)drRecord["tp_ReadSecurity"],
											(int)drRecord["tp_WriteSecurity"],
											(bool)drRecord["tp_Subscribed"],
											drRecord["tp_Direction"].ToString(),
											Convert.ToInt64( drRecord["tp_Flags"].ToString() ),
											(int)drRecord["tp_ItemCount"],
											drRecord["tp_Description"].ToString(),
											drRecord["tp_EmailInsertsFolder"].ToString(),
											drRecord["tp_EventSinkAssembly"].ToString(),
											drRecord["tp_EventSinkClass"].ToString(),
											drRecord["tp_EventSinkData"].ToString(),
											drRecord["tp_Fields"].ToString(),
											bAnonymousAccess,
											drRecord["tp_AnonymousPermMask"].ToString(),
											Convert.ToDateTime(drRecord["tp_Modified"].ToString()),
											Convert.ToDateTime(drRecord["tp_Created"].ToString()),
											drRecord["tp_ThumbnailSize"].ToString(),
											drRecord["tp_WebImageHeight"].ToString(),
											drRecord["tp_WebImageWidth"].ToString(),
										    m_bAnonymousAccess);
				return true;
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return false;
			}
			finally
			{
				// Runs on every exit from the try, including the early returns and the catch.
				if(dataSetResult != null)
				{
					dataSetResult.Dispose();
				}
			}
		}

		/// <summary>
		/// Builds a CvSPList for every list of this web. An empty result returns true with
		/// listCvSPList still null rather than an empty list, so callers must test for null.
		/// </summary>
		public bool GetLists(out List<CvSPList> listCvSPList)
		{
			m_sError = "";
			listCvSPList = null;

			DataSet dataSetResult=null;

			try
			{
				string sSQLQuery;
				string sParameterDeclarations;
				CDirectAccessQuery.GetLists(out sSQLQuery, out sParameterDeclarations);

				SqlCommand sqlCommand = new SqlCommand();

				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandText = "[" + EscapeDbName(m_sContentDB) + "].dbo.sp_executesql";

				SqlParameter queryParam = new SqlParameter("@statement", SqlDbType.NVarChar);
				queryParam.Value = sSQLQuery;
				sqlCommand.Parameters.Add(queryParam);

				SqlParameter declParam = new SqlParameter("@Declarations", SqlDbType.NVarChar);
				declParam.Value = sParameterDeclarations;
				sqlCommand.Parameters.Add(declParam);

				SqlParameter i_WebGuid = new SqlParameter("@i_WebGuid", SqlDbType.UniqueIdentifier);
				i_WebGuid.Value = m_gWebGuid;
				sqlCommand.Parameters.Add(i_WebGuid);


				CSingletonSPSQLConnection instanceSPSQLConn = CSingletonSPSQLConnection.GetInstance();
				if(false == instanceSPSQLConn.runCommand(sqlCommand, ref dataSetResult))
				{
					m_sError = instanceSPSQLConn.getErrorString();
					return false;
				}

				#region - Get no of rows in result
				int iRows = dataSetResult.Tables[0].Rows.Count;
				if(iRows == 0)
				{
					// Web does not have any lists.
					return true;
				}

				// Capacity is preset to the row count. The out list is assigned here, so if a
				// later row throws, the caller gets false together with the lists converted so
				// far.
				listCvSPList = new List<CvSPList>(iRows);
				
				#endregion

				// For anonymous access
				bool bAnonymousAccess = false;

				DataRow drRecord = null; 
				for(int jIndex=0; jIndex<iRows; jIndex++)
				{
					#region - Construct and initialize CvSPList objects

					drRecord = dataSetResult.Tables[0].Rows[jIndex];

					// Construct full URL
					string sFullUrl = "";
					if(this.m_sFullUrl.LastIndexOf('/')+1 == this.m_sFullUrl.Length)
					{
						// The row's title supplies the URL segment, with the same trailing-slash
						// rule as GetList.
						sFullUrl = this.m_sFullUrl + drRecord["tp_Title"].ToString();
					}
					else
					{
						sFullUrl = this.m_sFullUrl + "/" + drRecord["tp_Title"].ToString();
					}

					// Construct relative URL;
					string sUrl = "";
					if(m_sUrl == "")
					{
						sUrl = drRecord["tp_Title"].ToString();
					}
					else
					{
						sUrl = m_sUrl + "/" + drRecord["tp_Title"].ToString();
					}

					// Set on each row so that one anonymous list does not carry its flag over to
					// the next.
					if(drRecord["tp_AnonymousPermMask"].ToString().Length != 0)
						bAnonymousAccess = true;
					else
						bAnonymousAccess = false;

					CvSPList oCvSPList = new CvSPList( 	sFullUrl,							
														sUrl,
														drRecord["tp_Title"].ToString(),
														new Guid(drRecord["tp_Id"].ToString()), 
														this.m_gWebGuid, 
														this.m_gSiteGuid, 
														m_sContentDB,
														(int)drRecord["tp_Version"],
														drRecord["tp_Author"].ToString(),
														(int)drRecord["tp_BaseType"],
														(int)drRecord["tp_ServerTemplate"],
														new Guid( drRecord["tp_RootFolder"].ToString() ),
														drRecord["tp_Template"].ToString(),
														drRecord["tp_ImageUrl"].ToString(),
														(int)drRecord["tp_ReadSecurity"],
														(int)drRecord["tp_WriteSecurity"],
														(bool)drRecord["tp_Subscribed"],
														drRecord["tp_Direction"].ToString(),
														Convert.ToInt64( drRecord["tp_Flags"].ToString() ),
														(int)drRecord["tp_ItemCount"],
														drRecord["tp_Description"].ToString(),
														drRecord["tp_EmailInsertsFolder"].ToString(),
														drRecord["tp_EventSinkAssembly"].ToString(),
														drRecord["tp_EventSinkClass"].ToString(),
														drRecord["tp_EventSinkData"].ToString(),
														drRecord["tp_Fields"].ToString(),
														bAnonymousAccess,
														drRecord["tp_AnonymousPermMask"].ToString(),
														Convert.ToDateTime(drRecord["tp_Modified"].ToString()),
														Convert.ToDateTime(drRecord["tp_Created"].ToString()),
														drRecord["tp_ThumbnailSize"].ToString(),
														drRecord["tp_WebImageHeight"].ToString(),
														drRecord["tp_WebImageWidth"].ToString(),
														m_bAnonymousAccess);
					#endregion

					listCvSPList.Add(oCvSPList);
				}
				return true;
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return false;
			}
			finally
			{
				if(dataSetResult != null)
				{
					dataSetResult.Dispose();
				}
			}
		}

		/// <summary>
		/// Runs two selects in one batch against the first unique ancestor's membership. Table 0
		/// holds this site's non-deleted users who are members there; table 1 holds one row per
		/// group membership, with the group's details and MemberID. Each user is paired with the
		/// group rows whose MemberID equals its tp_ID.
		/// </summary>
		public bool GetUsersWithRoles(out List<CvSPUser> listCvSPUser)
		{
			m_sError = "";
			listCvSPUser = null;

			DataSet dataSetResult=null;

			try
			{
				string sSQLQuery;
				// The use statement makes the unqualified table names resolve in this web's
				// content database; the ids below are inserted as quoted GUID text.
				sSQLQuery = "use [" + EscapeDbName(m_sContentDB) + "]\n";
				sSQLQuery += "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_Login, tp_Title, tp_Email, tp_Notes from UserInfo where UserInfo.tp_ID in (select MemberID from WebGroupMembership \t\t\t\t\t\twhere WebId = '" + 
							m_gFirstUniqueAncestorWebId.ToString() + "') and tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_Deleted = 0 ";
				sSQLQuery += "\nselect ID, Title, Description, Type, MemberID from WebGroups, WebGroupMembership where WebGroups.ID = WebGroupMembership.GroupID and WebGroups.ID in (select GroupID from WebGroupMembership \t\t\t\t\t\twhere WebId = '" + 
							m_gFirstUniqueAncestorWebId.ToString() + "') and WebGroupMembership.WebID = '" + m_gFirstUniqueAncestorWebId.ToString() + 
							"' and WebGroups.WebID = '" + m_gFirstUniqueAncestorWebId.ToString() + "' and SiteID = '" + m_gSiteGuid.ToString() + "' ";

				//We need results from mutiple tables for this query.
				CSingletonSPSQLConnection instanceSPSQLConn = CSingletonSPSQLConnection.GetInstance();
				if(false == instanceSPSQLConn.runQueryWithResults(sSQLQuery, out dataSetResult))
				{
					m_sError = instanceSPSQLConn.getErrorString();
					return false;
				}

				// The batch holds two selects, so any table count other than two is treated as an
				// error.
				if(dataSetResult.Tables.Count != 2)
				{
					m_sError = "Invalid no of tables [" + dataSetResult.Tables.Count + "] received from query [" + sSQLQuery + "].";
					return false;
				}

				//Users
				int iUsers = dataSetResult.Tables[0].Rows.Count;
				// No users, or no role rows, both return true with listCvSPUser null; when there
				// are users but no role rows, the users themselves are not returned.
				if(iUsers == 0)
				{
					// No users exists.
					return true;
				}

				// Roles
				int iRoles = dataSetResult.Tables[1].Rows.Count;
				if(iRoles == 0)
				{
					// No roles exists.
					return true;
				}

				CvSPUser	oCvSPUser = null; 
				List<CvSPRole> roles = null;
				CvSPRole	oCvSPRole = null;

				listCvSPUser = new List<CvSPUser>();

				DataRow drRecordU = null;
				DataRow drRecordR = null;
				// Every user row is compared with every role row. For example, 3 users and 4
				// membership rows give 12 comparisons, and a user in two groups gets two separate
				// CvSPRole objects.
				for(int iUIndex=0; iUIndex<iUsers; iUIndex++)
				{
					drRecordU = dataSetResult.Tables[0].Rows[iUIndex];

					roles = new List<CvSPRole>();
					for(int iRIndex=0; iRIndex<iRoles; iRIndex++)
					{
						drRecordR = dataSetResult.Tables[1].Rows[iRIndex];

						if( (int)drRecordU["tp_ID"] == (int)drRecordR["MemberID"] )
						{
							// Roles built here carry null as their last argument, so the link runs
							// only from user to role in this result; Type is converted through its
							// text.
							oCvSPRole = new CvSPRole(	(int)drRecordR["ID"],
														drRecordR["Title"].ToString(),
														drRecordR["Description"].ToString(),
														Convert.ToInt16(drRecordR["Type"].ToString()),
														null);
							
							roles.Add(oCvSPRole);
						}
					}

					// Booleans go through ToString and Convert.ToBoolean, which works when the
					// column holds a bool, whose text is True or False. Each user gets its roles
					// list even when the list is empty.
					oCvSPUser = new CvSPUser(	(int)drRecordU["tp_ID"],
												Convert.ToBoolean(drRecordU["tp_DomainGroup"].ToString()),
												new Guid( drRecordU["tp_GUID"].ToString()),
												Convert.ToBoolean(drRecordU["tp_SiteAdmin"].ToString()),
												drRecordU["tp_Login"].ToString(),
												drRecordU["tp_Title"].ToString(),
												drRecordU["tp_Email"].ToString(),
												drRecordU["tp_Notes"].ToString(),
												m_gWebGuid,
												roles);
					listCvSPUser.Add(oCvSPUser);
				}
				
				return true;
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return false;
			}
			finally
			{
				if(dataSetResult != null)
				{
					dataSetResult.Dispose();
				}
			}
		}

		/// <summary>
		/// Works in the reverse direction from GetUsersWithRoles. Table 0 lists the groups defined
		/// on the first unique ancestor web; table 1 has one row per member user with its GroupID.
		/// Each role gets the users whose GroupID matches its ID. It returns null on failure and
		/// also when there are no roles, so a null with an empty GetError means no roles.
		/// </summary>
		public List<CvSPRole> GetRolesWithUsers()
		{
			m_sError = "";
			DataSet dataSetResult=null;

			List<CvSPRole> listCvSPRole;

			try
			{
				string sSQLQuery;
				sSQLQuery = "use [" + EscapeDbName(m_sContentDB) + "]\n";
				sSQLQuery += "select ID, Title, Description, Type from WebGroups where SiteId = '" + m_gSiteGuid.ToString() + "' and WebId = '" + m_gFirstUniqueAncestorWebId.ToString() + "' ";
				sSQLQuery += "\nselect tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_Login, tp_Title, tp_Email, tp_Notes, GroupID from UserInfo, WebGroupMembership where UserInfo.tp_ID = WebGroupMembership.MemberID and UserInfo.tp_ID in (select MemberID from WebGroupMembership \t\t\t\t\t\twhere WebId = '" + 
							m_gFirstUniqueAncestorWebId.ToString() + "') and tp_SiteId = '" + m_gSiteGuid.ToString() + "' and WebGroupMembership.WebID = '" + m_gFirstUniqueAncestorWebId.ToString() + "' and tp_Deleted = 0 ";

				CSingletonSPSQLConnection instanceSPSQLConn = CSingletonSPSQLConnection.GetInstance();
				if(false == instanceSPSQLConn.runQueryWithResults(sSQLQuery, out dataSetResult))
				{
					m_sError = instanceSPSQLConn.getErrorString();
					return null;
				}

				if(dataSetResult.Tables.Count != 2)
				{
					m_sError = "Invalid no of tables [" + dataSetResult.Tables.Count + "] received from query [" + sSQLQuery + "].";
					return null;
				}

				//Roles
				int iRoles = dataSetResult.Tables[0].Rows.Count;
				if(iRoles == 0)
				{
					// No roles exists.
					return null;
				}

				// Users
				int iUsers = dataSetResult.Tables[1].Rows.Count;

				CvSPRole	oCvSPRole = null; 
				CvSPUser	oCvSPUser = null;

				List<CvSPUser> users=null;
				listCvSPRole = new List<CvSPRole>();

				DataRow drRecordR = null;
				DataRow drRecordU = null;
				for(int iRIndex=0; iRIndex<iRoles; iRIndex++)
				{
					drRecordR = dataSetResult.Tables[0].Rows[iRIndex];

					users = new List<CvSPUser>();

					// For each role get associated users.
					for(int iUIndex=0; iUIndex<iUsers; iUIndex++)
					{
						drRecordU = dataSetResult.Tables[1].Rows[iUIndex];


						// "GroupId" here and "title" below differ in case from the selected
						// GroupID and Title; DataRow lookup falls back to a case-insensitive
						// match, so both still resolve. A role with no matching users gets an
						// empty list, not null.
						if( (int)drRecordU["GroupId"] == (int)drRecordR["ID"] )
						{
							// Booleans use a direct (bool) cast here, so a DBNull in
							// tp_DomainGroup or tp_SiteAdmin throws and the call returns null
							// through the catch.
							oCvSPUser = new CvSPUser((int)drRecordU["tp_ID"],
												(bool)drRecordU["tp_DomainGroup"],
												new Guid( drRecordU["tp_GUID"].ToString()),
												(bool)drRecordU["tp_SiteAdmin"],
												drRecordU["tp_Login"].ToString(),
												drRecordU["tp_Title"].ToString(),
												drRecordU["tp_Email"].ToString(),
												drRecordU["tp_Notes"].ToString(),
												m_gWebGuid,
												null);
							users.Add(oCvSPUser);
						}
					}

					oCvSPRole = new CvSPRole(	(int)drRecordR["ID"],
												drRecordR["title"].ToString(),
												drRecordR["Description"].ToString(),
												Convert.ToInt16(drRecordR["Type"].ToString()),
												users);
					listCvSPRole.Add(oCvSPRole);
				}
				
				return listCvSPRole;
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return null;
			}
			finally
			{
				if(dataSetResult != null)
				{
					dataSetResult.Dispose();
				}
			}
		}

		/// <summary>
		/// Runs the same batch as GetRolesWithUsers but fills CvSPGroup objects through an out list
		/// with a bool result. No groups returns true with listCvSPGroup null. A user in several
		/// groups becomes a separate CvSPUser in each one.
		/// </summary>
		public bool GetGroupsWithUser(out List<CvSPGroup> listCvSPGroup)
		{
			m_sError = "";
			listCvSPGroup = null;

			DataSet dataSetResult=null;

			try
			{
				string sSQLQuery;
				sSQLQuery = "use [" + EscapeDbName(m_sContentDB) + "]\n";
				sSQLQuery += "select ID, Title, Description, Type from WebGroups where SiteId = '" + m_gSiteGuid.ToString() + "' and WebId = '" + m_gFirstUniqueAncestorWebId.ToString() + "' ";
				sSQLQuery += "\nselect tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_Login, tp_Title, tp_Email, tp_Notes, GroupID from UserInfo, WebGroupMembership where UserInfo.tp_ID = WebGroupMembership.MemberID and UserInfo.tp_ID in (select MemberID from WebGroupMembership \t\t\t\t\t\twhere WebId = '" + 
							m_gFirstUniqueAncestorWebId.ToString() + "') and tp_SiteId = '" + m_gSiteGuid.ToString() + "' and WebGroupMembership.WebID = '" + m_gFirstUniqueAncestorWebId.ToString() + "' and tp_Deleted = 0 ";

				//We need results from mutiple tables for this query.
				CSingletonSPSQLConnection instanceSPSQLConn = CSingletonSPSQLConnection.GetInstance();
				if(false == instanceSPSQLConn.runQueryWithResults(sSQLQuery, out dataSetResult))
				{
					m_sError = instanceSPSQLConn.getErrorString();
					return false;
				}

				if(dataSetResult.Tables.Count != 2)
				{
					m_sError = "Invalid no of tables [" + dataSetResult.Tables.Count + "] received from query [" + sSQLQuery + "].";
					return false;
				}

				//Groups
				int iGroups = dataSetResult.Tables[0].Rows.Count;
				if(iGroups == 0)
				{
					// No groups exists.
					return true;
				}

				// Users
				int iUsers = dataSetResult.Tables[1].Rows.Count;

				CvSPGroup	oCvSPGroup = null; 
				CvSPUser	oCvSPUser = null;
				List<CvSPUser> users=null;

				listCvSPGroup = new List<CvSPGroup>();

				DataRow drRecordG = null;
				DataRow drRecordU = null;
				for(int iGIndex=0; iGIndex<iGroups; iGIndex++)
				{
					drRecordG = dataSetResult.Tables[0].Rows[iGIndex];

					users = new List<CvSPUser>();
					// For each group get associated users.
					for(int iUIndex=0; iUIndex<iUsers; iUIndex++)
					{
						drRecordU = dataSetResult.Tables[1].Rows[iUIndex];

						if( (int)drRecordU["GroupId"] == (int)drRecordG["ID"] )
						{
							oCvSPUser = new CvSPUser(	(int)drRecordU["tp_ID"],
														(bool)drRecordU["tp_DomainGroup"],
														new Guid( drRecordU["tp_GUID"].ToString()),
														(bool)drRecordU["tp_SiteAdmin"],
														drRecordU["tp_Login"].ToString(),
														drRecordU["tp_Title"].ToString(),
														drRecordU["tp_Email"].ToString(),
														drRecordU["tp_Notes"].ToString(),
														m_gWebGuid,
														null);
							users.Add(oCvSPUser);
						}
					}

					// The two arguments after Type are fixed at -1 and false, because neither
					// select supplies them.
					oCvSPGroup = new CvSPGroup(	(int)drRecordG["ID"],
												drRecordG["title"].ToString(),
												drRecordG["Description"].ToString(),
												Convert.ToInt16(drRecordG["Type"].ToString()),
												-1,
												false,
												users);
					listCvSPGroup.Add(oCvSPGroup);
				}
				
				return true;
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return false;
			}
			finally
			{
				if(dataSetResult != null)
				{
					dataSetResult.Dispose();
				}
			}
		}

		/// <summary>
		/// Loads one web of this site from Webs by its relative URL, compared with FullUrl as an
		/// N'' literal. It builds a fully populated CvSPWeb that shares this web's site id, content
		/// database and parent site. Zero or several matches return false.
		/// </summary>
		public bool GetSubWeb(string sUrl, out CvSPWeb	oCvSPWeb)
		{
			m_sError = "";
			oCvSPWeb = null;

			DataSet dataSetResult=null;

			try
			{
				// Single quotes are doubled so the URL stays inside its quoted literal in the
				// query text, e.g. team's becomes team''s.
				sUrl = sUrl.Replace("'", "''");

				string sSQLQuery;
				sSQLQuery = "use [" + EscapeDbName(m_sContentDB) + "]\n";
				sSQLQuery += "select Id, FullUrl, ParentWebId, ProductVersion = 2, FirstUniqueAncestorWebId, Author, Title, Description, DefTheme, AlternateCSSUrl, CustomJSUrl, AlternateHeaderUrl, DayLastAccessed, WebTemplate, Language, Locale, TimeZone, Time24, CalendarType, AdjustHijriDays, ProvisionConfig, Flags, Collation, RequestAccessEmail, EmailEnabled, AnonymousPermMask from Webs where SiteId = '" + m_gSiteGuid.ToString() + "' and FullUrl = N'" + sUrl + "' ";


				CSingletonSPSQLConnection instanceSPSQLConn = CSingletonSPSQLConnection.GetInstance();
				if(false == instanceSPSQLConn.runQueryWithResults(sSQLQuery, out dataSetResult))
				{
					m_sError = instanceSPSQLConn.getErrorString();
					return false;
				}

				#region - Get no of rows in result
				//Should only contain one row.
				int iRows = dataSetResult.Tables[0].Rows.Count;
				if(iRows != 1)
				{
					m_sError = "Query [" + sSQLQuery + "] returned invalid [" + iRows + "] no of rows.";
					return false;
				}


				#endregion

				// parentWebID is GUID or DBNull.value
				Guid parentWebID=Guid.Empty;
				// A NULL ParentWebId reads as empty text and leaves Guid.Empty, so IsRootWeb on
				// the result returns true.
				if(dataSetResult.Tables[0].Rows[0]["ParentWebId"].ToString()!="")
					parentWebID= new Guid(dataSetResult.Tables[0].Rows[0]["ParentWebId"].ToString());

				string sFullUrl;
				// Only the last URL segment is appended to this web's full URL. For
				// "sites/team/docs", LastIndexOf('/') is 10, so "docs" is added after a slash. A
				// URL with no slash is appended whole (-1+1 = 0).
				sFullUrl = this.m_sFullUrl + "/" + sUrl.Substring(sUrl.LastIndexOf('/')+1);

				DataRow drRecord = dataSetResult.Tables[0].Rows[0];
					// The (Int16) and (int) casts require the column types to match exactly, while
					// ProvisionConfig, Collation and AnonymousPermMask are converted through their
					// text; any conversion failure ends in the catch with false.
					oCvSPWeb = new CvSPWeb(	sUrl,
						sFullUrl,
						new Guid( drRecord["Id"].ToString() ),
						parentWebID,
						m_gSiteGuid,
						m_sContentDB,
						new Guid( drRecord["FirstUniqueAncestorWebId"].ToString()),
						(int)drRecord["Author"],
						drRecord["Title"].ToString(),
						drRecord["Description"].ToString(),
						drRecord["DefTheme"].ToString(),
						drRecord["AlternateCSSUrl"].ToString(),
						drRecord["CustomJSUrl"].ToString(),
						drRecord["AlternateHeaderUrl"].ToString(),
						(Int16)drRecord["DayLastAccessed"],
						(int)drRecord["WebTemplate"],
						(int)drRecord["Language"],
						(int)drRecord["Locale"],
						(Int16)drRecord["TimeZone"],
						drRecord["Time24"].ToString(),
						drRecord["CalendarType"].ToString(),
						drRecord["AdjustHijriDays"].ToString(),
						Convert.ToInt16( drRecord["ProvisionConfig"].ToString() ),
						(int)drRecord["Flags"],
						Convert.ToInt16( drRecord["Collation"].ToString() ),
						drRecord["RequestAccessEmail"].ToString(),
						drRecord["EmailEnabled"].ToString(),
						Convert.ToInt64(drRecord["AnonymousPermMask"].ToString()),
						m_bAnonymousAccess);

				// The child inherits this web's parent site, so its GetPortalWeb can reach the
				// site without a separate SetParentSite call.
				oCvSPWeb.SetParentSite(m_CvSPParentSite);
				return true;
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return false;
			}
			finally
			{
				if(dataSetResult != null)
				{
					dataSetResult.Dispose();
				}
			}
		}


		/// <summary>
		/// Lists the direct children of this web in the same site, selecting only Id, FullUrl and
		/// ParentWebId. Each child is therefore built with the six-argument constructor, with no
		/// title, author or ancestor id loaded. It returns true with a null list when there are no
		/// children.
		/// </summary>
		public bool GetSubWebs(out List<CvSPWeb> listCvSPWeb)
		{
			m_sError = "";
			listCvSPWeb = null;

			DataSet dataSetResult=null;

			try
			{
				string sSQLQuery;
				sSQLQuery = "use [" + EscapeDbName(m_sContentDB) + "]\n";
				sSQLQuery += "select Id, FullUrl, ParentWebId from Webs where SiteId = '" + m_gSiteGuid.ToString() + "' and ParentWebId = '" + m_gWebGuid.ToString() + "' ";


				CSingletonSPSQLConnection instanceSPSQLConn = CSingletonSPSQLConnection.GetInstance();
				if(false == instanceSPSQLConn.runQueryWithResults(sSQLQuery, out dataSetResult))
				{
					m_sError = instanceSPSQLConn.getErrorString();
					return false;
				}

				#region - Get no of rows in result
				int iRows = dataSetResult.Tables[0].Rows.Count;
				if(iRows == 0)
				{
					// Web does not have any sub webs.
					return true;
				}

				listCvSPWeb = new List<CvSPWeb>(iRows);
				
				#endregion

				DataRow drRecord = null; 
				for(int jIndex=0; jIndex<iRows; jIndex++)
				{
					#region - Construct and initialize CvSPWeb objects

					drRecord = dataSetResult.Tables[0].Rows[jIndex];

					Guid parentWebID=Guid.Empty;
					if(drRecord["ParentWebId"].ToString()!="")
						parentWebID= new Guid(drRecord["ParentWebId"].ToString());

					// Construct URL
					string sUrl = drRecord["FullUrl"].ToString();
					// Construct full URL
					string sFullUrl;
					// Applies the same last-segment rule as GetSubWeb to each row's FullUrl.
					sFullUrl = this.m_sFullUrl + "/" + sUrl.Substring(sUrl.LastIndexOf('/')+1);

					// drRecord[0] reads Id by its position in the select list, so reordering that
					// list changes what is read. These children get no parent site, so
					// SetParentSite must be called on them before GetPortalWeb.
					CvSPWeb oCvSPWeb = new CvSPWeb(	sUrl,
						sFullUrl,
						new Guid( drRecord[0].ToString() ),
						parentWebID,
						m_gSiteGuid,
						m_sContentDB);
					#endregion

					listCvSPWeb.Add(oCvSPWeb);
				}
				return true;
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return false;
			}
			finally
			{
				if(dataSetResult != null)
				{
					dataSetResult.Dispose();
				}
			}
		}
		#endregion

		#region Other Methods
		public bool HasUniquePermission()
		{
			// A web whose first unique ancestor is another web takes its permissions from that
			// ancestor. Only its own id as ancestor means permissions are held separately.
			if(this.m_gWebGuid.CompareTo(this.m_gFirstUniqueAncestorWebId) != 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the user recorded as Author in this web's Webs row, looked up in the same site's
		/// UserInfo, and caches it. A failed lookup is not cached, so the query runs again on the
		/// next call. Exactly one matching row is required.
		/// </summary>
		public CvSPUser GetWebAuthor()
		{
			m_sError = "";

			if(this.m_CvSPAuthor != null)
			{
				return this.m_CvSPAuthor;
			}

			DataSet dataSetResult=null;

			try
			{
				string sSQLQuery;
				sSQLQuery = "use [" + EscapeDbName(m_sContentDB) + "]\n";
				sSQLQuery += "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_Login, tp_Title, tp_Email, tp_Notes from UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID in (select Author from Webs where SiteId = '" + m_gSiteGuid.ToString() + "' and Id = '" + m_gWebGuid.ToString() + "') ";


				CSingletonSPSQLConnection instanceSPSQLConn = CSingletonSPSQLConnection.GetInstance();
				if(false == instanceSPSQLConn.runQueryWithResults(sSQLQuery, out dataSetResult))
				{
					m_sError = instanceSPSQLConn.getErrorString();
					return null;
				}

				#region - Get no of rows in result
				int iUsers = dataSetResult.Tables[0].Rows.Count;
				if(iUsers != 1)
				{
					m_sError = "Invalid no of Author rows [" + iUsers + "] received from query [" + sSQLQuery + "].";
					return null;
				}

				#endregion

				DataRow drRecord = dataSetResult.Tables[0].Rows[0];

				// The author gets a null roles argument and this web's id; "tp_notes" resolves to
				// tp_Notes through DataRow's case-insensitive fallback.
				this.m_CvSPAuthor = new CvSPUser(	(int)drRecord["tp_ID"],
					Convert.ToBoolean(drRecord["tp_DomainGroup"].ToString()),
					new Guid( drRecord["tp_GUID"].ToString()),
					Convert.ToBoolean(drRecord["tp_SiteAdmin"].ToString()),
					drRecord["tp_Login"].ToString(),
					drRecord["tp_Title"].ToString(),
					drRecord["tp_Email"].ToString(),
					drRecord["tp_notes"].ToString(),
					this.m_gWebGuid,
					null);

				return this.m_CvSPAuthor;
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return null;
			}
			finally
			{
				if(dataSetResult != null)
				{
					dataSetResult.Dispose();
				}
			}
		}

		/// <summary>
		/// Uses only the parent id held in memory; no query is made.
		/// </summary>
		public bool IsRootWeb()
		{
			if(this.m_gParentWebGuid == Guid.Empty)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Reads from the table that GetWebMetaDataListItems fills, so that method must run first;
		/// before then the table is null, and the resulting throw is caught as a null return with
		/// the message set. A name that is not in the table returns null with no error, and names
		/// match case-sensitively under Hashtable's default comparer.
		/// </summary>
		public CvSPListItem GetWebMetaDataListItem(string sFileName)
		{
			this.m_sError = "";

			try
			{
				return (CvSPListItem) this.m_htWebMetaDataListItems[ sFileName ];
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return null;
			}
		}

		public List<CvSPListItem> GetWebMetaDataListItems()
		{
			DataSet dataSetResult=null;
			m_sError = "";

			try
			{
				string sSQLQuery;
				string sParameterDeclarations;
				CDirectAccessQuery.GetWebMetaDataListItems(out sSQLQuery, out sParameterDeclarations);

				SqlCommand sqlCommand = new SqlCommand();

				sqlCommand.CommandType = CommandType.StoredProcedure;

				sqlCommand.CommandText = "[" + EscapeDbName(m_sContentDB) + "].dbo.sp_executesql";

				SqlParameter queryParam = new SqlParameter("@statement", SqlDbType.NVarChar);
				queryParam.Value = sSQLQuery;
				sqlCommand.Parameters.Add(queryParam);

				SqlParameter declParam = new SqlParameter("@Declarations", SqlDbType.NVarChar);
				declParam.Value = sParameterDeclarations;
				sqlCommand.Parameters.Add(declParam);

				SqlParameter i_WebGuid = new SqlParameter("@i_WebGuid", SqlDbType.UniqueIdentifier);
				i_WebGuid.Value = m_gWebGuid;
				sqlCommand.Parameters.Add(i_WebGuid);

				SqlParameter i_DirName = new SqlParameter("@i_DirName", SqlDbType.NVarChar);
				i_DirName.Value = this.m_sUrl;
				sqlCommand.Parameters.Add(i_DirName);


				CSingletonSPSQLConnection instanceSPSQLConn = CSingletonSPSQLConnection.GetInstance();
				if(false == instanceSPSQLConn.runCommand(sqlCommand, ref dataSetResult))
				{
					m_sError = instanceSPSQLConn.getErrorString();
					return null;
				}

				#region - Get no of rows in result
				int iRows = dataSetResult.Tables[0].Rows.Count;
				// No rows returns null with m_sError empty; the previous lookup table is kept,
				// because it is replaced only after this check.
				if(iRows == 0)
				{
					// Web does not have any metadata items.
					return null;
				}

				List<CvSPListItem> listCvSPListItem = new List<CvSPListItem>(iRows);
				CvSPListItem oCvSPListItem = null;

				// A fresh table is created on each load that finds rows, so lookups reflect only
				// the latest load.
				this.m_htWebMetaDataListItems = new Hashtable();

				#endregion

				foreach(DataRow drRecord in dataSetResult.Tables[0].Rows)
				{
					// Each item is tied to this web's site id, web id and content database; the
					// final argument is fixed at 0.
					oCvSPListItem = 
						new CvSPListItem(	m_gSiteGuid,
											m_gWebGuid, 
											Guid.Empty, // Doclib does not have parent list
											m_sContentDB,
											new Guid( drRecord["Id"].ToString() ),
											drRecord["DirName"].ToString(),
											drRecord["LeafName"].ToString(),
											drRecord["DoclibRowId"].ToString(),
											drRecord["Size"].ToString(),
											(int)drRecord["UIVersion"],
											drRecord["DocFlags"].ToString(),
											Convert.ToDateTime(drRecord["TimeLastModified"].ToString()),
											drRecord["SetupPath"].ToString(),
											drRecord["VirusVendorID"].ToString(),
											drRecord["VirusStatus"].ToString(),
											drRecord["VirusInfo"].ToString(),
											this.m_gWebGuid,
											drRecord["Extension"].ToString(),
											0);

					// Add cvSPListitem object to list
					listCvSPListItem.Add( oCvSPListItem );

					// Hashtable.Add throws on a repeated leaf name. The catch then returns null,
					// and the table keeps the entries added before the duplicate.
					this.m_htWebMetaDataListItems.Add(oCvSPListItem.m_sLeafName, oCvSPListItem);
				}

				return listCvSPListItem;
			}
			catch(Exception e)
			{
				m_sError = e.Message;
				return null;
			}
			finally
			{
				if(dataSetResult != null)
				{
					dataSetResult.Dispose();
				}
			}

		}

		/// <summary>
		/// Doubles each ] so the name can sit inside [ ] in generated SQL, e.g. "a]b" becomes
		/// "a]]b"; null becomes an empty string.
		/// </summary>
		private static string EscapeDbName(string sName)
		{
			if(sName == null)
				return "";
			return sName.Replace("]", "]]");
		}


		#endregion
	}
}
