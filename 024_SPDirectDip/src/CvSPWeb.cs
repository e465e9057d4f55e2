/*
 * Represents one web of a site collection read straight from its content database, and loads that
 * web's lists, users, roles, groups, sub webs, author and metadata items. Each query method sends
 * SQL through the shared CSingletonSPSQLConnection instance. The SQL is built from the web's
 * database name, site GUID, web GUID and scope GUID. The method then checks the row or table
 * counts, maps rows by ordinal or column name into CvSPList, CvSPUser, CvSPRole, CvSPGroup,
 * CvSPListItem or child CvSPWeb objects, and disposes the DataSet. Most failures return false or
 * null and record a message for GetError. Those identity fields must be set, as the full
 * constructor does, before a query method runs; the portal web and the author are cached after
 * their first successful load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SPDirectDip
{
    /// <summary>
    /// Holds the Webs and Perms columns for one web as public fields, most copied as column text or
    /// narrowed integers, and is the parent object that each list it creates points back to.
    /// </summary>
    public class CvSPWeb
    {
        /// <summary>
        /// Site this web belongs to; set only by SetParentSite, which GetSubWeb also calls on each
        /// child it builds, and needed by GetPortalWeb.
        /// </summary>
        private CvSPSite		m_CvSPParentSite;
        /// <summary>
        /// Cache for GetWebAuthor, filled only after a fully successful lookup, so a failed lookup
        /// is retried on the next call.
        /// </summary>
        private CvSPUser		m_CvSPAuthor;
        public  string			m_sUrl;
        /// <summary>
        /// Absolute URL used as the prefix for list and sub-web full URLs; a trailing slash is
        /// allowed for when list URLs are built, but sub-web URLs always add another "/".
        /// </summary>
        public string			m_sFullUrl;
        public Guid             m_gWebGuid;
        public Guid             m_gParentWebGuid;
        public Guid             m_gSiteGuid;
        /// <summary>
        /// Name of the content database, spliced between square brackets into every three-part
        /// table name and into the sp_executesql procedure name, so each query runs against this
        /// database.
        /// </summary>
        public string			m_sContentDB;
        /// <summary>
        /// Narrowed with Convert.ToInt16 from the column text in GetSubWeb; -1 from the
        /// parameterless and three-argument constructors marks it as not loaded.
        /// </summary>
        public Int16            m_iTemplateVersion;
        /// <summary>
        /// Compared with m_gWebGuid by HasUniquePermission.
        /// </summary>
        public Guid             m_gFirstUniqueAncestorWebId;
        public int              m_nAuthor;
        public string			m_sTitle;
        public string			m_sDescription;
        /// <summary>
        /// Security scope of the web. Lists and metadata items whose scope differs from it are
        /// flagged as having unique permissions, and the role and principal queries filter
        /// RoleAssignment rows by it.
        /// </summary>
        public Guid             m_gScopeId;
        public string			m_sDefTheme;
        public string			m_sAlternateCSSUrl;
        public string			m_sCustomizedCss;
        public string			m_sCustomJSUrl;
        public string			m_sAlternateHeaderUrl;
        public Int16            m_iDayLastAccessed;
        public int              m_nWebTemplate;
        public int              m_nLanguage;
        public int              m_nLocale;
        public Int16            m_iTimeZone;
        /// <summary>
        /// Fields with s_b or s_i prefixes keep the raw column text as read by ToString, so a NULL
        /// column arrives as an empty string and any parsing is left to the caller.
        /// </summary>
        public string			m_s_bTime24;
        public string			m_s_iCalendarType;
        public string			m_s_iAdjustHijriDays;
        public Int16            m_iMeetingCount;
        public Int16            m_iProvisionConfig;
        public int              m_nFlags;
        public Int16            m_iCollation;
        public string			m_sRequestAccessEmail;
        public string			m_sMasterUrl;
        public string			m_sCustomMasterUrl;
        public string			m_sSiteLogoUrl;
        public string			m_sSiteLogoDescription;
        public string			m_s_iAltCalendarType;
        public string			m_s_iCalendarViewOptions;
        public string			m_s_iWorkDays;
        public string			m_s_iWorkDayStartHour;
        public string			m_s_iWorkDayEndHour;
        public string			m_s_bEmailEnabled;
        /// <summary>
        /// Copied from Perms.AnonymousPermMask of the web's scope in GetSubWeb, parsed with
        /// Convert.ToInt64.
        /// </summary>
        public Int64            m_lAnonymousPermMask;
        /// <summary>
        /// Not read from the database here: GetSubWeb copies this web's value to the child, and
        /// GetList and GetLists pass it to every list they build.
        /// </summary>
        public bool             m_bAnonymousAccess;
        /// <summary>
        /// Filled lazily by GetPortalWeb from the parent site.
        /// </summary>
        public CvSPWeb          m_PortalWeb;
        /// <summary>
        /// Leaf name to CvSPListItem map, rebuilt by each GetWebMetaDataListItems call and read by
        /// GetWebMetaDataListItem; null until the first build.
        /// </summary>
        protected Hashtable     m_htWebMetaDataListItems;
        /// <summary>
        /// Last failure message. Successful calls do not clear it, so it is only meaningful right
        /// after a false or null return.
        /// </summary>
        private string			m_sError = "";

        /// <summary>
        /// Leaves every identity GUID empty and numeric columns at -1, so the public identity
        /// fields must be assigned before any query method is used. m_iMeetingCount and
        /// m_bAnonymousAccess keep their language defaults, 0 and false.
        /// </summary>
        public CvSPWeb()
		{
		    m_sUrl = "";
		    m_sFullUrl = "";
		    m_gWebGuid = Guid.Empty;
		    m_gParentWebGuid = Guid.Empty;
		    m_gSiteGuid = Guid.Empty;
		    m_sContentDB = "";
		    m_iTemplateVersion = -1;
		    m_gFirstUniqueAncestorWebId = Guid.Empty;
		    m_nAuthor = -1;
		    m_sTitle = "";
		    m_sDescription = "";
		    m_gScopeId = Guid.Empty;
		    m_sDefTheme = "";
		    m_sAlternateCSSUrl = "";
		    m_sCustomizedCss = "";
		    m_sCustomJSUrl = "";
		    m_sAlternateHeaderUrl = "";
		    m_iDayLastAccessed = -1;
		    m_nWebTemplate = -1;
		    m_nLanguage = -1;
		    m_nLocale = -1;
		    m_iTimeZone = -1;
		    m_s_bTime24 = "";
		    m_s_iCalendarType = "";
		    m_s_iAdjustHijriDays = "";
		    m_iProvisionConfig = 0;
		    m_nFlags = -1;
		    m_iCollation = -1;
		    m_sRequestAccessEmail = "";
		    m_sMasterUrl = "";
		    m_sCustomMasterUrl = "";
		    m_sSiteLogoUrl = "";
		    m_sSiteLogoDescription = "";
		    m_s_iAltCalendarType = "";
		    m_s_iCalendarViewOptions = "";
		    m_s_iWorkDays = "";
		    m_s_iWorkDayStartHour = "";
		    m_s_iWorkDayEndHour = "";
		    m_s_bEmailEnabled = "";
		    m_lAnonymousPermMask = 0;
		}

		/// <summary>
		/// Sets the URLs and web GUID plus the same -1 and empty defaults as the parameterless
		/// constructor, except that m_sContentDB, m_sCustomJSUrl, the site and parent GUIDs and
		/// m_iDayLastAccessed are not assigned and keep language defaults (null, Guid.Empty, 0).
		/// </summary>
		public CvSPWeb(string sUrl, string sFullUrl, Guid gWebGuid)
		{
			m_sUrl = sUrl;
		    m_sFullUrl = sFullUrl;
		    m_gWebGuid = gWebGuid;

		    m_iTemplateVersion = -1;
		    m_gFirstUniqueAncestorWebId = Guid.Empty;
		    m_nAuthor = -1;
		    m_sTitle = "";
		    m_sDescription = "";
		    m_gScopeId = Guid.Empty;
		    m_sDefTheme = "";
		    m_sAlternateCSSUrl = "";
		    m_sCustomizedCss = "";
		    m_sAlternateHeaderUrl = "";
		    m_nWebTemplate = -1;
		    m_nLanguage = -1;
		    m_nLocale = -1;
		    m_iTimeZone = -1;
		    m_s_bTime24 = "";
		    m_s_iCalendarType = "";
		    m_s_iAdjustHijriDays = "";
		    m_iProvisionConfig = 0;
		    m_nFlags = -1;
		    m_iCollation = -1;
		    m_sRequestAccessEmail = "";
		    m_sMasterUrl = "";
		    m_sCustomMasterUrl = "";
		    m_sSiteLogoUrl = "";
		    m_sSiteLogoDescription = "";
		    m_s_iAltCalendarType = "";
		    m_s_iCalendarViewOptions = "";
		    m_s_iWorkDays = "";
		    m_s_iWorkDayStartHour = "";
		    m_s_iWorkDayEndHour = "";
		    m_s_bEmailEnabled = "";
		    m_lAnonymousPermMask = 0;
            m_sError = "";
		}

		/// <summary>
		/// Lightweight form used by GetSubWebs: only identity and location are set. Scope, first
		/// unique ancestor, numeric columns and strings keep language defaults (Guid.Empty, 0,
		/// null), not the -1 and empty-string markers of the other constructors, and no parent site
		/// is linked.
		/// </summary>
		public CvSPWeb(string sUrl, string sFullUrl, Guid gWebGuid, Guid gParentWebGuid, Guid gSiteGuid, string sContentDB)
		{
			m_sUrl = sUrl;
		    m_sFullUrl = sFullUrl;
		    m_gWebGuid = gWebGuid;
		    m_gSiteGuid = gSiteGuid;
		    m_gParentWebGuid = gParentWebGuid;
		    m_sContentDB = sContentDB;
		}

		/// <summary>
		/// Full constructor used by GetSubWeb. It assigns every column read from the Webs and Perms
		/// row.
		/// </summary>
		public CvSPWeb(string sUrl, string sFullUrl, Guid gWebGuid, Guid gParentWebGuid, Guid gSiteGuid, string sContentDB, Int16 iTemplateVersion,
                       Guid gFirstUniqueAncestorWebId, int nAuthor, string sTitle, string sDescription, Guid gScopeId, string sDefTheme, 
		               string sAlternateCSSUrl, string sCustomizedCss, string sCustomJSUrl, string sAlternateHeaderUrl, Int16 iDayLastAccessed,
		               int nWebTemplate, int nLanguage, int nLocale, Int16 iTimeZone, string s_bTime24, string s_iCalendarType, string s_iAdjustHijriDays,
		               Int16 iProvisionConfig, int nFlags, Int16 iCollation, string sRequestAccessEmail, string sMasterUrl, string sCustomMasterUrl,
		               string sSiteLogoUrl, string sSiteLogoDescription, string s_iAltCalendarType, string s_iCalendarViewOptions, string s_iWorkDays,
		               string s_iWorkDayStartHour, string s_iWorkDayEndHour, string s_bEmailEnabled, Int64 lAnonymousPermMask, bool bAnonymousAccess)
		{
			m_sUrl = sUrl;
		    m_sFullUrl = sFullUrl;
		    m_gWebGuid = gWebGuid;
		    m_gSiteGuid = gSiteGuid;
		    m_gParentWebGuid = gParentWebGuid;
		    m_sContentDB = sContentDB;
		    m_iTemplateVersion = iTemplateVersion;
		    m_gFirstUniqueAncestorWebId = gFirstUniqueAncestorWebId;
		    m_nAuthor = nAuthor;
		    m_sTitle = sTitle;
		    m_sDescription = sDescription;
		    m_gScopeId = gScopeId;
		    m_sDefTheme = sDefTheme;
		    m_sAlternateCSSUrl = sAlternateCSSUrl;
		    m_sCustomizedCss = sCustomizedCss;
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
		    m_sMasterUrl = sMasterUrl;
		    m_sCustomMasterUrl = sCustomMasterUrl;
		    m_sSiteLogoUrl = sSiteLogoUrl;
		    m_sSiteLogoDescription = sSiteLogoDescription;
		    m_s_iAltCalendarType = s_iAltCalendarType;
		    m_s_iCalendarViewOptions = s_iCalendarViewOptions;
		    m_s_iWorkDays = s_iWorkDays;
		    m_s_iWorkDayStartHour = s_iWorkDayStartHour;
		    m_s_iWorkDayEndHour = s_iWorkDayEndHour;
		    m_s_bEmailEnabled = s_bEmailEnabled;
		    m_lAnonymousPermMask = lAnonymousPermMask;
		    m_bAnonymousAccess = bAnonymousAccess;
		}

		/// <summary>
		/// Must be called before GetPortalWeb; GetSubWeb calls it on each child it builds so the
		/// link passes down the tree, but GetSubWebs does not.
		/// </summary>
		public void SetParentSite(CvSPSite parentSite)
		{
			m_CvSPParentSite = parentSite;
		}

		public CvSPSite GetParentSite()
		{
			return m_CvSPParentSite;
		}

		/// <summary>
		/// Returns the cached portal web or asks the parent site; with no parent site the null
		/// dereference is caught and null is returned. A null answer is not cached, so the parent
		/// site is asked again on the next call.
		/// </summary>
		public CvSPWeb GetPortalWeb()
        {
            if (m_PortalWeb != null)
                return m_PortalWeb;

            try
            {
                m_PortalWeb = m_CvSPParentSite.GetPortalWeb();
                return m_PortalWeb;
            }
            catch (Exception)
            {
                return null;
            }
        }

		/// <summary>
		/// Returns m_sError as it stands, which may describe an earlier failed call.
		/// </summary>
		public string GetError()
		{
			return m_sError;
		}

		/// <summary>
		/// Loads one list by title. It runs the GetListByName text through sp_executesql in the
		/// content database, expects exactly one row, derives the list's URLs and permission flag,
		/// builds the CvSPList and loads its fields. Returns false with m_sError set on any
		/// failure, leaving oCvSPList null unless the failure happens in GetListFields.
		/// </summary>
		public bool GetList(string sListName, out CvSPList oCvSPList)
		{
			DataSet dsDataSet = null;
			oCvSPList = null;

			try
			{
                string sQueryStatement = "";
                string sQueryDeclarations = "";
                CDirectAccessQuery.GetListByName(out sQueryStatement, out sQueryDeclarations);

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                // Calling the system procedure through the database name makes it run in
                // m_sContentDB; the query text and its parameter declarations come from
                // CDirectAccessQuery.
                cmd.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                SqlParameter paramStatement = new SqlParameter("@statement", SqlDbType.NVarChar);
                paramStatement.Value = sQueryStatement;
                cmd.Parameters.Add(paramStatement);

                SqlParameter paramDeclarations = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                paramDeclarations.Value = sQueryDeclarations;
                cmd.Parameters.Add(paramDeclarations);

                // sp_executesql passes the @i_ parameters on to the statement, so their names and
                // types must match the declarations text.
                SqlParameter paramlWebGuid = new SqlParameter("@i_WebGuid", SqlDbType.UniqueIdentifier);
                paramlWebGuid.Value = m_gWebGuid;
                cmd.Parameters.Add(paramlWebGuid);

                SqlParameter paramListTitle = new SqlParameter("@i_ListTitle", SqlDbType.NVarChar);
                paramListTitle.Value = sListName;
                cmd.Parameters.Add(paramListTitle);

                SqlParameter paramSiteGuid = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                paramSiteGuid.Value = m_gSiteGuid;
                cmd.Parameters.Add(paramSiteGuid);

                SPSQLConnection.CSingletonSPSQLConnection objQueryProcessor = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                // runCommand fills dsDataSet by reference; on false the processor's own error
                // string is kept.
                if (objQueryProcessor.runCommand(cmd, ref dsDataSet) == false)
                {
                    m_sError = objQueryProcessor.getErrorString();
                    return false;
                }

                int nRows = dsDataSet.Tables[0].Rows.Count;
                // Zero rows means no list with that title in this web; more than one is also
                // rejected instead of picking one.
                if (nRows != 1)
                {
                    m_sError = "Query [" + sQueryStatement + "] returned invalid [" + nRows + "] no of rows.";
                    return false;
                }

                string sFullUrl = "";
                if (m_sFullUrl.LastIndexOf('/') + 1 == m_sFullUrl.Length)
                    sFullUrl = m_sFullUrl + sListName;
                else
                    sFullUrl = m_sFullUrl + "/" + sListName;

                string sUrl = "";
                // The root web has an empty relative URL, so the list URL is the bare title, e.g.
                // "Docs"; otherwise "sites/a" gives "sites/a/Docs".
                if (m_sUrl == "")
                    sUrl = sListName;
                else
                    sUrl = m_sUrl + "/" + sListName;

                bool bHasUniquePermission = false;
                DataRow row = dsDataSet.Tables[0].Rows[0];
                // Compares GUID text: a list whose scope differs from the web's scope is marked as
                // having unique permissions.
                if (m_gScopeId.ToString() == row["tp_ScopeId"].ToString())
                    bHasUniquePermission = false;
                else
                    bHasUniquePermission = true;

                // Columns are cast directly, so a NULL or differently typed column throws
                // InvalidCastException. Convert.ToInt64 or Convert.ToDateTime of the empty text of
                // a NULL throws FormatException. Both end in the catch below. The title passed in,
                // not tp_Title, becomes the list name.
                oCvSPList = new CvSPList(sFullUrl,
                                         sUrl,
                                         sListName,
                                         new Guid(row["tp_Id"].ToString()),
                                         m_gWebGuid,
                                         m_gSiteGuid,
                                         m_sContentDB,
                                         (int)row["tp_Version"],
                                         row["tp_Author"].ToString(),
                                         (int)row["tp_BaseType"],
                                         row["tp_FeatureId"].ToString(),
                                         (int)row["tp_ServerTemplate"],
                                         new Guid(dsDataSet.Tables[0].Rows[0]["tp_RootFolder"].ToString()),
                                         row["tp_Template"].ToString(),
                                         row["tp_ImageUrl"].ToString(),
                                         (int)row["tp_ReadSecurity"],
                                         (int)row["tp_WriteSecurity"],
                                         (bool)row["tp_Subscribed"],
                                         row["tp_Direction"].ToString(),
                                         (Int64)row["tp_Flags"],
                                         (int)row["tp_ItemCount"],
                                         row["tp_Description"].ToString(),
                                         row["tp_EmailInsertsFolder"].ToString(),
                                         row["tp_EmailAlias"].ToString(),
                                         new Guid(row["tp_ScopeId"].ToString()),
                                         (bool)row["tp_HasFGP"],
                                         (bool)row["tp_HasInternalFGP"],
                                         row["tp_EventSinkAssembly"].ToString(),
                                         row["tp_EventSinkClass"].ToString(),
                                         row["tp_EventSinkData"].ToString(),
                                         (int)row["tp_MaxRowOrdinal"],
                                         row["tp_Fields"].ToString(),
                                         row["tp_ContentTypes"].ToString(),
                                         row["tp_AuditFlags"].ToString(),
                                         row["tp_InheritAuditFlags"].ToString(),
                                         row["tp_SendToLocation"].ToString(),
                                         row["tp_MaxMajorVersionCount"].ToString(),
                                         row["tp_MaxMajorwithMinorVersionCount"].ToString(),
                                         row["tp_DefaultWorkFlowId"].ToString(),
                                         bHasUniquePermission,
                                         Convert.ToInt64(row["AnonymousPermMask"].ToString()),
                                         Convert.ToDateTime(row["tp_Modified"].ToString()),
                                         Convert.ToDateTime(row["tp_Created"].ToString()),
                                         row["tp_ThumbnailSize"].ToString(),
                                         row["tp_WebImageHeight"].ToString(),
                                         row["tp_WebImageWidth"].ToString(),
                                         m_bAnonymousAccess);

				// The parent link is set before GetListFields runs; unless GetListFields throws,
				// GetList reports success.
				oCvSPList.m_ParentWeb = this;
                oCvSPList.GetListFields();

                return true;
			}
			catch (Exception ex)
			{
				m_sError = ex.Message;
				return false;
			}
            finally
            {
                // Disposes the result on every path, including the early false returns inside the
                // try block.
                if (dsDataSet != null)
                    dsDataSet.Dispose();
            }
		}

		/// <summary>
		/// Loads every list of this web in one round trip. No rows gives true with listCvSPList
		/// left null, not an empty list, so callers must check for null. Unlike GetList, it does
		/// not call GetListFields on the lists it builds.
		/// </summary>
		public bool GetLists(out List<CvSPList> listCvSPList)
		{
			DataSet dsDataSet = null;
			listCvSPList = null;

			try
			{
                string sQueryStatement = "";
                string sQueryDeclarations = "";
                CDirectAccessQuery.GetLists(out sQueryStatement, out sQueryDeclarations);

                SqlCommand cmd= new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                SqlParameter paramStatement = new SqlParameter("@statement", SqlDbType.NVarChar);
                paramStatement.Value = sQueryStatement;
                cmd.Parameters.Add(paramStatement);

                SqlParameter paramDeclarations = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                paramDeclarations.Value = sQueryDeclarations;
                cmd.Parameters.Add(paramDeclarations);

                SqlParameter paramSiteGuid = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                paramSiteGuid.Value = m_gSiteGuid;
                cmd.Parameters.Add(paramSiteGuid);

                SqlParameter paramWebGuid = new SqlParameter("@i_WebGuid", SqlDbType.UniqueIdentifier);
                paramWebGuid.Value = m_gWebGuid;
                cmd.Parameters.Add(paramWebGuid);

                SPSQLConnection.CSingletonSPSQLConnection objQueryProcessor = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (objQueryProcessor.runCommand(cmd, ref dsDataSet) == false)
                {
                    m_sError = objQueryProcessor.getErrorString();
                    return false;
                }

                int nRows = dsDataSet.Tables[0].Rows.Count;
                if (nRows == 0)
                    return true;

                // Capacity is set to the row count, and each row yields exactly one list.
                listCvSPList = new List<CvSPList>(nRows);
                DataRow row = null;
                for(int i = 0; i < nRows; i++)
				{
					row = dsDataSet.Tables[0].Rows[i];

                    string sFullUrl = "";
                    // Same URL joining as GetList, with tp_Title as the list name, so each list's
                    // URLs are built from its title.
                    if (m_sFullUrl.LastIndexOf('/') + 1 == m_sFullUrl.Length)
                        sFullUrl = m_sFullUrl + row["tp_Title"].ToString();
                    else
                        sFullUrl = m_sFullUrl + "/" + row["tp_Title"].ToString();

                    string sUrl = "";
                    if (m_sUrl == "")
                        sUrl = row["tp_Title"].ToString();
                    else
                        sUrl = m_sUrl + "/" + row["tp_Title"].ToString();

                    bool bHasUniquePermission = false;
                    // Same scope test as GetList: a scope that differs from the web's marks unique
                    // permissions.
                    if (m_gScopeId.ToString() == row["tp_ScopeId"].ToString())
                        bHasUniquePermission = false;
                    else
                        bHasUniquePermission = true;

                    // Maps the same columns in the same order as GetList, so a change to one
                    // mapping has to be repeated in the other.
                    CvSPList oCvSPList = new CvSPList(sFullUrl,
                                                  sUrl,
                                                  row["tp_Title"].ToString(),
                                                  new Guid(row["tp_Id"].ToString()),
                                                  m_gWebGuid,
                                                  m_gSiteGuid,
                                                  m_sContentDB,
                                                  (int)row["tp_Version"],
                                                  row["tp_Author"].ToString(),
                                                  (int)row["tp_BaseType"],
                                                  row["tp_FeatureId"].ToString(),
                                                  (int)row["tp_ServerTemplate"],
                                                  new Guid(row["tp_RootFolder"].ToString()),
                                                  row["tp_Template"].ToString(),
                                                  row["tp_ImageUrl"].ToString(),
                                                  (int)row["tp_ReadSecurity"],
                                                  (int)row["tp_WriteSecurity"],
                                                  (bool)row["tp_Subscribed"],
                                                  row["tp_Direction"].ToString(),
                                                  (Int64)row["tp_Flags"],
                                                  (int)row["tp_ItemCount"],
                                                  row["tp_Description"].ToString(),
                                                  row["tp_EmailInsertsFolder"].ToString(),
                                                  row["tp_EmailAlias"].ToString(),
                                                  new Guid(row["tp_ScopeId"].ToString()),
                                                  (bool)row["tp_HasFGP"],
                                                  (bool)row["tp_HasInternalFGP"],
                                                  row["tp_EventSinkAssembly"].ToString(),
                                                  row["tp_EventSinkClass"].ToString(),
                                                  row["tp_EventSinkData"].ToString(),
                                                  (int)row["tp_MaxRowOrdinal"],
                                                  row["tp_Fields"].ToString(),
                                                  row["tp_ContentTypes"].ToString(),
                                                  row["tp_AuditFlags"].ToString(),
                                                  row["tp_InheritAuditFlags"].ToString(),
                                                  row["tp_SendToLocation"].ToString(),
                                                  row["tp_MaxMajorVersionCount"].ToString(),
                                                  row["tp_MaxMajorwithMinorVersionCount"].ToString(),
                                                  row["tp_DefaultWorkFlowId"].ToString(),
                                                  bHasUniquePermission,
                                                  Convert.ToInt64(row["AnonymousPermMask"].ToString()),
                                                  Convert.ToDateTime(row["tp_Modified"].ToString()),
                                                  Convert.ToDateTime(row["tp_Created"].ToString()),
                                                  row["tp_ThumbnailSize"].ToString(),
                                                  row["tp_WebImageHeight"].ToString(),
                                                  row["tp_WebImageWidth"].ToString(),
                                                  m_bAnonymousAccess);

                    oCvSPList.m_ParentWeb = this;
					listCvSPList.Add(oCvSPList);
				}

                return true;
			}
			catch (Exception ex)
			{
				m_sError = ex.Message;
				return false;
			}
            finally
            {
                if (dsDataSet != null)
                    dsDataSet.Dispose();
            }
		}

		/// <summary>
		/// Returns the site users who hold a role assignment at this web's scope, each with the
		/// roles assigned to it there. One batch of two statements is sent: the first selects the
		/// users, the second the Roles joined with RoleAssignment rows for the same set of
		/// principals. The two tables are then matched in memory.
		/// </summary>
		public bool GetUsersWithRoles(out List<CvSPUser> listCvSPUser)
		{
			DataSet dsDataSet = null;
			listCvSPUser = null;

			try
			{
                string sQueryStatement = "";
                // GUIDs are written into the text in their hyphenated ToString form inside quotes.
                // User columns are later read by ordinal, 0 tp_ID through 8 tp_Notes, so the
                // select list order must not change.
                sQueryStatement = sQueryStatement + "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes " +
						  "from [" + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() +
						  "' and tp_ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
						  "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

				// Role columns are read by ordinal: 0 RoleId, 1 PrincipalId, 2 Title, 3
				// Description, 4 PermMask, 5 PermMaskDeny, 6 Hidden, 7 Type, 8 WebGroupId, 9
				// RoleOrder.
				sQueryStatement = sQueryStatement +
						  "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from [" + m_sContentDB +
						  "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString() +
						  "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() +
						  "' and ScopeId = '" + m_gScopeId.ToString() + "' and Roles.RoleId = RoleAssignment.RoleId and PrincipalId in (select tp_ID from [" + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() +
						  "' and tp_ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
						  "' and ScopeId = '" + m_gScopeId.ToString() + "' )) ";

                SPSQLConnection.CSingletonSPSQLConnection objQueryProcessor = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                // runQueryWithResults returns one DataTable per statement in the batch.
                if (objQueryProcessor.runQueryWithResults(sQueryStatement, out dsDataSet) == false)
                {
                    m_sError = objQueryProcessor.getErrorString();
                    return false;
                }

				// Anything other than the user table and the role table is treated as a failed
				// load.
				if (dsDataSet.Tables.Count != 2)
				{
                    m_sError = "Invalid no of tables [" + dsDataSet.Tables.Count + "] received from query [" + sQueryStatement + "].";
					return false;
				}

				int nUserRows = dsDataSet.Tables[0].Rows.Count;
				// No users, or users with no role rows, gives true with a null list.
				if (nUserRows == 0)
					return true;

				int nRoleRows = dsDataSet.Tables[1].Rows.Count;
				if (nRoleRows == 0)
					return true;

				CvSPUser oCvSPUser = null;
                List<CvSPRole> listCvSPRole = null;
                CvSPRole oCvSPRole = null;
				listCvSPUser = new List<CvSPUser>();

				// Nested scan over users × roles: a role row belongs to a user when its
				// PrincipalId equals the user's tp_ID. With 3 users and 10 role rows this makes 30
				// comparisons. A role held by two users becomes two separate CvSPRole objects.
				for (int user = 0; user < nUserRows; user++)
				{
					listCvSPRole = new List<CvSPRole>();
					for (int role = 0; role < nRoleRows; role++)
					{
						if ((int)dsDataSet.Tables[0].Rows[user][0] == (int)dsDataSet.Tables[1].Rows[role][1])
						{
							// PermMask and PermMaskDeny are kept as text. Hidden goes through its
							// text form ("True" or "False") into Convert.ToBoolean and Type
							// through Convert.ToInt16. The last argument, null, leaves the role
							// without a user list.
							oCvSPRole = new CvSPRole((int)dsDataSet.Tables[1].Rows[role][0], dsDataSet.Tables[1].Rows[role][2].ToString(), dsDataSet.Tables[1].Rows[role][3].ToString(),
								dsDataSet.Tables[1].Rows[role][4].ToString(), dsDataSet.Tables[1].Rows[role][5].ToString(), Convert.ToBoolean(dsDataSet.Tables[1].Rows[role][6].ToString()),
								Convert.ToInt16(dsDataSet.Tables[1].Rows[role][7].ToString()), (int)dsDataSet.Tables[1].Rows[role][8], (int)dsDataSet.Tables[1].Rows[role][9], null);

							listCvSPRole.Add(oCvSPRole);
						 }
					}
						// Each user gets this web's GUID and the roles matched above; a user whose
						// id matches no role row gets an empty role list.
						oCvSPUser = new CvSPUser((int)dsDataSet.Tables[0].Rows[user][0], Convert.ToBoolean(dsDataSet.Tables[0].Rows[user][1].ToString()), new Guid(dsDataSet.Tables[0].Rows[user][2].ToString()),
							Convert.ToBoolean(dsDataSet.Tables[0].Rows[user][3].ToString()), Convert.ToBoolean(dsDataSet.Tables[0].Rows[user][4].ToString()),
							dsDataSet.Tables[0].Rows[user][5].ToString(), dsDataSet.Tables[0].Rows[user][6].ToString(), dsDataSet.Tables[0].Rows[user][7].ToString(),
							dsDataSet.Tables[0].Rows[user][8].ToString(), m_gWebGuid, listCvSPRole);

					listCvSPUser.Add(oCvSPUser);
				}

                return true;
			}
			catch(Exception ex)
			{
				m_sError = ex.Message;
				return false;
			}
            finally
            {
                if (dsDataSet != null)
                    dsDataSet.Dispose();
            }
		}

        /// <summary>
        /// Returns every role defined in the site, each filled with the users and groups that hold
        /// it at this web's scope. It makes one query for the roles and then one more round trip
        /// per role, so a site with 12 roles costs 13 queries. Returns null on any failure; an
        /// exception is caught without setting m_sError.
        /// </summary>
        public List<CvSPRole> GetRolesWithUsersAndGroups()
        {
            DataSet dsDataSet = null;
            try
            {
                string sQueryStatement = "";
                // Roles are filtered by site only, so roles nobody holds at this scope are still
                // returned, with no users or groups attached.
                sQueryStatement = "select * from [" + m_sContentDB + "].dbo.Roles where SiteId = '" + m_gSiteGuid.ToString() + "' ";

                SPSQLConnection.CSingletonSPSQLConnection objQueryProcessor = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (objQueryProcessor.runQueryWithResults(sQueryStatement, out dsDataSet) == false)
                {
                    m_sError = objQueryProcessor.getErrorString();
                    return null;
                }

                int nRoleRows = dsDataSet.Tables[0].Rows.Count;

                List<CvSPRole> listCvSPRole = new List<CvSPRole>();
                foreach (DataRow drow in dsDataSet.Tables[0].Rows)
                {
                    // Columns are read by name here; Type is converted straight from the column
                    // value, Hidden through its text.
                    CvSPRole oCvSPRole = new CvSPRole((int)drow["RoleId"], drow["Title"].ToString(), drow["Description"].ToString(),
												drow["PermMask"].ToString(), drow["PermMaskDeny"].ToString(), Convert.ToBoolean(drow["Hidden"].ToString()),
												Convert.ToInt16(drow["Type"]), (int)drow["WebGroupId"],
												(int)drow["RoleOrder"], null);

                    listCvSPRole.Add(oCvSPRole);
                }

                foreach (CvSPRole oCvSPRole in listCvSPRole)
                {
                    CvSPUser oCvSPUser;
                    CvSPGroup oCvSPGroup;
                    // The role id is an int written into the text. The two statements return the
                    // UserInfo rows and the Groups rows whose principal id holds this role at this
                    // scope, as table 0 and table 1.
                    sQueryStatement = "select * from [" + m_sContentDB + "].dbo.UserInfo where tp_ID in (select PrincipalID " +
                                 "\t\t\tfrom [" + m_sContentDB + "].dbo.RoleAssignment " +
                                 "\t\t\twhere SiteId = '" + m_gSiteGuid.ToString() + "' " +
                                 "\t\t\tand ScopeId = '" + m_gScopeId.ToString() + "' " +
                                 "\t\t\tand RoleId = " + oCvSPRole.m_nRoleId +
                                 ") and tp_SiteId = '" + m_gSiteGuid.ToString() + "' ";

                    sQueryStatement = sQueryStatement +
                    "\n select * from [" + m_sContentDB + "].dbo.Groups where ID in (select PrincipalID " +
                    "\t\t\tfrom [" + m_sContentDB + "].dbo.RoleAssignment " +
                    "\t\t\twhere SiteId = '" + m_gSiteGuid.ToString() + "' " +
                    "\t\t\tand ScopeId = '" + m_gScopeId.ToString() + "' " +
                    "\t\t\tand RoleId = " + oCvSPRole.m_nRoleId +
                    ") and SiteId = '" + m_gSiteGuid.ToString() + "' ";

                    if (objQueryProcessor.runQueryWithResults(sQueryStatement, out dsDataSet) == false)
                    {
                        m_sError = objQueryProcessor.getErrorString();
                        return null;
                    }

                    // The user list is created and m_bIsListUserComplete set only when at least
                    // one user holds the role; otherwise both stay as the CvSPRole constructor
                    // left them.
                    if(dsDataSet.Tables[0].Rows.Count != 0)
                    {
                        oCvSPRole.m_listCvSPUser = new List<CvSPUser>();
                        foreach (DataRow drow in dsDataSet.Tables[0].Rows)
                        {
                            // Bit columns arrive as bool and are cast directly; a NULL there
                            // throws and turns the whole call into a null return.
                            oCvSPUser = new CvSPUser((int)drow["tp_Id"], (bool)drow["tp_DomainGroup"], new Guid(drow["tp_GUID"].ToString()),
                                (bool)drow["tp_SiteAdmin"], (bool)drow["tp_IsActive"],
                                drow["tp_Login"].ToString(), drow["tp_Title"].ToString(), drow["tp_Email"].ToString(),
                                drow["tp_notes"].ToString(), m_gWebGuid, null);
                            oCvSPRole.m_listCvSPUser.Add(oCvSPUser);
                        }
                        oCvSPRole.m_bIsListUserComplete = true;
                    }

                    // Groups are attached without their own roles or members (both null).
                    if (dsDataSet.Tables[1].Rows.Count != 0)
                    {
                        oCvSPRole.m_listCvSPGroup = new List<CvSPGroup>();
                        foreach (DataRow drow in dsDataSet.Tables[1].Rows)
                        {
                            oCvSPGroup = new CvSPGroup((int)drow["Id"], drow["Title"].ToString(), drow["Description"].ToString(), (int)drow["Owner"],
                                (bool)drow["OwnerIsUser"], (int)drow["Flags"], null, null);
                            oCvSPRole.m_listCvSPGroup.Add(oCvSPGroup);
                        }
                    }
                }
                return listCvSPRole;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (dsDataSet != null)
                    dsDataSet.Dispose();
            }
        }

        /// <summary>
        /// Returns the groups that hold a role assignment at this web's scope, each with its roles
        /// there and its member users. One batch of three statements is sent: the groups, their
        /// role rows, and a group-to-member join of GroupMembership with UserInfo. The three tables
        /// are matched in memory by group id.
        /// </summary>
        public bool GetGroupsWithRolesAndUser(out List<CvSPGroup> listCvSPGroup)
        {
            DataSet dsDataSet = null;
            listCvSPGroup = null;
            try
            {
                string sQueryStatement = "select ID, Title, Description, Owner, OwnerIsUser, Flags from [" + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() +
                          "' and ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
                          "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                sQueryStatement = sQueryStatement +
                          "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from [" + m_sContentDB +
                          "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString() +
                          "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() +
                          "' and ScopeId = '" + m_gScopeId.ToString() + "' and Roles.RoleId = RoleAssignment.RoleId and PrincipalId in (select ID from [" + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() +
                          "' and ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
                          "' and ScopeId = '" + m_gScopeId.ToString() + "')) ";


                // The derived table maps each group that has an assignment to its member ids.
                // Joining on MemberId and SiteId yields one row per membership, so a user in two
                // groups appears twice. Columns are 0 GroupId, then the nine user columns shifted
                // by one.
                sQueryStatement = sQueryStatement + "\nselect GroupIdMemberIdMapTable.GroupId, tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes " +
                          "from [" + m_sContentDB +
                          "].dbo.UserInfo, (select GroupId, MemberId, SiteId from [" + m_sContentDB + "].dbo.GroupMembership where SiteId = '" + m_gSiteGuid.ToString() +
                          "' and GroupId in (select ID from [" + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() +
                          "' and ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
                          "' and ScopeId = '" + m_gScopeId.ToString() + "')) ) GroupIdMemberIdMapTable" +
                          " where GroupIdMemberIdMapTable.MemberId = UserInfo.tp_ID and GroupIdMemberIdMapTable.SiteId = UserInfo.tp_SiteId and UserInfo.tp_SiteId = '" +
                          m_gSiteGuid.ToString() + "' order by GroupIdMemberIdMapTable.GroupId ASC ";

                SPSQLConnection.CSingletonSPSQLConnection objQueryProcessor = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (objQueryProcessor.runQueryWithResults(sQueryStatement, out dsDataSet) == false)
                {
                    m_sError = objQueryProcessor.getErrorString();
                    return false;
                }

                // The member table may be empty, but all three tables must be present.
                if (dsDataSet.Tables.Count != 3)
                {
                    m_sError = "Invalid no of tables [" + dsDataSet.Tables.Count + "] received from query [" + sQueryStatement + "].";
                    return false;
                }

                int nGroupRows = dsDataSet.Tables[0].Rows.Count;
                // With no groups or no role rows the call returns true with a null list. Groups
                // without members are kept, with an empty user list.
                if (nGroupRows == 0)
                    return true;

                int nRoleRows = dsDataSet.Tables[1].Rows.Count;
                if (nRoleRows == 0)
                    return true;

                int nUserRows = dsDataSet.Tables[2].Rows.Count;

                CvSPGroup oCvSPGroup = null;
                CvSPRole oCvSPRole = null;
                CvSPUser oCvSPUser = null;
                List<CvSPRole> listCvSPRole = null;
                List<CvSPUser> listCvSPUser = null;

                listCvSPGroup = new List<CvSPGroup>();

                // For each group, role rows match on PrincipalId equal to the group ID and member
                // rows on GroupId. Both tables are scanned in full, so the ORDER BY on GroupId is
                // not relied on.
                for (int group = 0; group < nGroupRows; group++)
                {
                    listCvSPRole = new List<CvSPRole>();
                    for (int role = 0; role < nRoleRows; role++)
                    {
                        if ((int)dsDataSet.Tables[0].Rows[group][0] == (int)dsDataSet.Tables[1].Rows[role][1])
                        {
                            oCvSPRole = new CvSPRole((int)dsDataSet.Tables[1].Rows[role][0], dsDataSet.Tables[1].Rows[role][2].ToString(), dsDataSet.Tables[1].Rows[role][3].ToString(),
                                dsDataSet.Tables[1].Rows[role][4].ToString(), dsDataSet.Tables[1].Rows[role][5].ToString(), Convert.ToBoolean(dsDataSet.Tables[1].Rows[role][6].ToString()),
                                Convert.ToInt16(dsDataSet.Tables[1].Rows[role][7].ToString()), (int)dsDataSet.Tables[1].Rows[role][8], (int)dsDataSet.Tables[1].Rows[role][9], null);

                            listCvSPRole.Add(oCvSPRole);
                        }
                    }

                    listCvSPUser = new List<CvSPUser>();
                    for (int user = 0; user < nUserRows; user++)
                    {
                        // Group id is column 0 of the member table, so user fields start at column
                        // 1; each membership row becomes its own CvSPUser.
                        if ((int)dsDataSet.Tables[2].Rows[user][0] == (int)dsDataSet.Tables[0].Rows[group][0])
                        {
                            oCvSPUser = new CvSPUser((int)dsDataSet.Tables[2].Rows[user][1], (bool)dsDataSet.Tables[2].Rows[user][2], new Guid(dsDataSet.Tables[2].Rows[user][3].ToString()),
                                (bool)dsDataSet.Tables[2].Rows[user][4], (bool)dsDataSet.Tables[2].Rows[user][5],
                                dsDataSet.Tables[2].Rows[user][6].ToString(), dsDataSet.Tables[2].Rows[user][7].ToString(), dsDataSet.Tables[2].Rows[user][8].ToString(),
                                dsDataSet.Tables[2].Rows[user][9].ToString(), m_gWebGuid, null);

                            listCvSPUser.Add(oCvSPUser);
                        }
                    }
                    // Group columns by ordinal: 0 ID, 1 Title, 2 Description, 3 Owner, 4
                    // OwnerIsUser, 5 Flags. OwnerIsUser goes through its text form into
                    // Convert.ToBoolean.
                    oCvSPGroup = new CvSPGroup((int)dsDataSet.Tables[0].Rows[group][0], dsDataSet.Tables[0].Rows[group][1].ToString(),
                            dsDataSet.Tables[0].Rows[group][2].ToString(), (int)dsDataSet.Tables[0].Rows[group][3], Convert.ToBoolean(dsDataSet.Tables[0].Rows[group][4].ToString()),
                            (int)dsDataSet.Tables[0].Rows[group][5], listCvSPRole, listCvSPUser);

                    listCvSPGroup.Add(oCvSPGroup);
                }
                return true;
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                return false;
            }
            finally
            {
                if (dsDataSet != null)
                    dsDataSet.Dispose();
            }
        }

		/// <summary>
		/// Same two-table load and in-memory match as GetUsersWithRoles, with a tp_SiteAdmin = 1
		/// condition added to the inner principal subquery of both statements, so both the user
		/// rows and the role rows are limited by it. No matching users, or no role rows, gives true
		/// with a null list.
		/// </summary>
		public bool GetWebAdministrator(out List<CvSPUser> listCvSPAdminUser)
		{
			DataSet dsDataSet = null;
			listCvSPAdminUser = null;

			try
			{
                string sQueryStatement = "";
                sQueryStatement = sQueryStatement + "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes " +
						  "from [" + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() +
						  "' and tp_ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
						  "' and tp_SiteAdmin = 1 and ScopeId = '" + m_gScopeId.ToString() + "') ";

				sQueryStatement = sQueryStatement +
						  "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from [" + m_sContentDB +
						  "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString() +
						  "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() +
						  "' and ScopeId = '" + m_gScopeId.ToString() + "' and Roles.RoleId = RoleAssignment.RoleId and PrincipalId in ( select tp_ID from [" + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() +
						  "' and tp_ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
						  "' and tp_SiteAdmin = 1 and ScopeId = '" + m_gScopeId.ToString() + "')) ";

                SPSQLConnection.CSingletonSPSQLConnection objQueryProcessor = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (objQueryProcessor.runQueryWithResults(sQueryStatement, out dsDataSet) == false)
                {
                    m_sError = objQueryProcessor.getErrorString();
                    return false;
                }

				if (dsDataSet.Tables.Count != 2)
				{
                    m_sError = "Invalid no of tables [" + dsDataSet.Tables.Count + "] received from query [" + sQueryStatement + "].";
					return false;
				}

				int nUserRows = dsDataSet.Tables[0].Rows.Count;
				if (nUserRows == 0)
					return true;

				int nRoleRows = dsDataSet.Tables[1].Rows.Count;
				if (nRoleRows == 0)
					return true;

				CvSPUser oCvSPUser = null;
                List<CvSPRole> listCvSPRole = null;
                CvSPRole oCvSPRole = null;
				listCvSPAdminUser = new List<CvSPUser>();

				// Matching is the same as in GetUsersWithRoles: role rows whose PrincipalId equals
				// the user's tp_ID.
				for (int user = 0; user < nUserRows; user++)
				{
					listCvSPRole = new List<CvSPRole>();
					for (int role = 0; role < nRoleRows; role++)
					{
						if ((int)dsDataSet.Tables[0].Rows[user][0] == (int)dsDataSet.Tables[1].Rows[role][1])
						{
							oCvSPRole = new CvSPRole((int)dsDataSet.Tables[1].Rows[role][0], dsDataSet.Tables[1].Rows[role][2].ToString(), dsDataSet.Tables[1].Rows[role][3].ToString(),
								dsDataSet.Tables[1].Rows[role][4].ToString(), dsDataSet.Tables[1].Rows[role][5].ToString(), Convert.ToBoolean(dsDataSet.Tables[1].Rows[role][6].ToString()),
								Convert.ToInt16(dsDataSet.Tables[1].Rows[role][7].ToString()), (int)dsDataSet.Tables[1].Rows[role][8], (int)dsDataSet.Tables[1].Rows[role][9], null);

							listCvSPRole.Add(oCvSPRole);
						 }
					}
						oCvSPUser = new CvSPUser((int)dsDataSet.Tables[0].Rows[user][0], Convert.ToBoolean(dsDataSet.Tables[0].Rows[user][1].ToString()), new Guid(dsDataSet.Tables[0].Rows[user][2].ToString()),
							Convert.ToBoolean(dsDataSet.Tables[0].Rows[user][3].ToString()), Convert.ToBoolean(dsDataSet.Tables[0].Rows[user][4].ToString()),
							dsDataSet.Tables[0].Rows[user][5].ToString(), dsDataSet.Tables[0].Rows[user][6].ToString(), dsDataSet.Tables[0].Rows[user][7].ToString(),
							dsDataSet.Tables[0].Rows[user][8].ToString(), m_gWebGuid, listCvSPRole);

					listCvSPAdminUser.Add(oCvSPUser);
				}

                return true;
			}
			catch(Exception ex)
			{
				m_sError = ex.Message;
				return false;
			}
            finally
            {
                if (dsDataSet != null)
                    dsDataSet.Dispose();
            }
		}

		/// <summary>
		/// Loads one web of this site by its site-relative URL, from its Webs row and the Perms row
		/// of its scope. It builds a fully populated CvSPWeb that shares this web's site, database,
		/// anonymous access flag and parent site. Exactly one matching row is required; otherwise
		/// false is returned with m_sError giving the count.
		/// </summary>
		public bool GetSubWeb(string sUrl, out CvSPWeb oCvSPWeb)
		{
			oCvSPWeb = null;
			DataSet dsDataSet = null;

			try
			{
				// Doubles single quotes so the URL can sit inside the N'...' literal:
				// "sites/team's" becomes "sites/team''s". The doubled form is also what is stored
				// as the new web's m_sUrl.
				sUrl =  sUrl.Replace("'", "''");
                // Joining Perms on SiteId and ScopeId brings the scope's AnonymousPermMask into
                // the same row. Webs.Id and Webs.ScopeId are later read by ordinal, 0 and 9, so
                // the select list order matters; ProductVersion is selected but not read.
                string sQueryStatement = "select Webs.Id, FullUrl, ParentWebId, ProductVersion, TemplateVersion, FirstUniqueAncestorWebId, Author, " +
						  "Title, Description, Webs.ScopeId, DefTheme, AlternateCSSUrl, CustomizedCss, CustomJSUrl, AlternateHeaderUrl, DayLastAccessed, " +
						  "WebTemplate, Language, Locale, TimeZone, Time24, CalendarType, AdjustHijriDays, ProvisionConfig, Flags, Collation, RequestAccessEmail, " +
						  "MasterUrl, CustomMasterUrl, SiteLogoUrl, SiteLogoDescription, AltCalendarType, CalendarViewOptions, WorkDays, WorkDayStartHour, " +
						  "WorkDayEndHour, EmailEnabled, Perms.AnonymousPermMask " +
						  "from [" + m_sContentDB + "].dbo.Webs, [" + m_sContentDB + "].dbo.Perms where Webs.SiteId = '" + m_gSiteGuid.ToString() +
						  "' and Webs.FullUrl = N'" + sUrl + "' and Perms.SiteId = Webs.SiteId and Perms.ScopeId = Webs.ScopeId";

                SPSQLConnection.CSingletonSPSQLConnection objQueryProcessor = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (objQueryProcessor.runQueryWithResults(sQueryStatement, out dsDataSet) == false)
                {
                    m_sError = objQueryProcessor.getErrorString();
                    return false;
                }

				int nRows = dsDataSet.Tables[0].Rows.Count;
				if (nRows != 1)
				{
                    m_sError = "Query [" + sQueryStatement + "] returned invalid [" + nRows + "] no of rows.";
					return false;
				}

				Guid gParentWebGuid = Guid.Empty;
				// A NULL ParentWebId reads as an empty string and maps to Guid.Empty, which
				// IsRootWeb treats as the root web.
				if(dsDataSet.Tables[0].Rows[0]["ParentWebId"].ToString() != "")
					gParentWebGuid = new Guid(dsDataSet.Tables[0].Rows[0]["ParentWebId"].ToString());

				string sFullUrl = m_sFullUrl + "/" + sUrl.Substring(sUrl.LastIndexOf('/') + 1);
				// Short columns pass through their text into Convert.ToInt16. Int columns are cast
				// directly, so a NULL in Author, WebTemplate, Language, Locale or Flags throws and
				// the call returns false.
				oCvSPWeb = new CvSPWeb(sUrl, sFullUrl, new Guid(dsDataSet.Tables[0].Rows[0][0].ToString()), gParentWebGuid, m_gSiteGuid, m_sContentDB,
					Convert.ToInt16(dsDataSet.Tables[0].Rows[0]["TemplateVersion"].ToString()), new Guid(dsDataSet.Tables[0].Rows[0]["FirstUniqueAncestorWebId"].ToString()),
					(int)dsDataSet.Tables[0].Rows[0]["Author"], dsDataSet.Tables[0].Rows[0]["Title"].ToString(), dsDataSet.Tables[0].Rows[0]["Description"].ToString(), new Guid(dsDataSet.Tables[0].Rows[0][9].ToString()), dsDataSet.Tables[0].Rows[0]["DefTheme"].ToString(),
					dsDataSet.Tables[0].Rows[0]["AlternateCSSUrl"].ToString(), dsDataSet.Tables[0].Rows[0]["CustomizedCss"].ToString(), dsDataSet.Tables[0].Rows[0]["CustomJSUrl"].ToString(), dsDataSet.Tables[0].Rows[0]["AlternateHeaderUrl"].ToString(),
					Convert.ToInt16(dsDataSet.Tables[0].Rows[0]["DayLastAccessed"].ToString()), (int)dsDataSet.Tables[0].Rows[0]["WebTemplate"], (int)dsDataSet.Tables[0].Rows[0]["Language"], (int)dsDataSet.Tables[0].Rows[0]["Locale"],
					Convert.ToInt16(dsDataSet.Tables[0].Rows[0]["TimeZone"].ToString()), dsDataSet.Tables[0].Rows[0]["Time24"].ToString(), dsDataSet.Tables[0].Rows[0]["CalendarType"].ToString(), dsDataSet.Tables[0].Rows[0]["AdjustHijriDays"].ToString(),
					Convert.ToInt16(dsDataSet.Tables[0].Rows[0]["ProvisionConfig"].ToString()), (int)dsDataSet.Tables[0].Rows[0]["Flags"], Convert.ToInt16(dsDataSet.Tables[0].Rows[0]["Collation"].ToString()), dsDataSet.Tables[0].Rows[0]["RequestAccessEmail"].ToString(),
					dsDataSet.Tables[0].Rows[0]["MasterUrl"].ToString(), dsDataSet.Tables[0].Rows[0]["CustomMasterUrl"].ToString(), dsDataSet.Tables[0].Rows[0]["SiteLogoUrl"].ToString(),
					dsDataSet.Tables[0].Rows[0]["SiteLogoDescription"].ToString(), dsDataSet.Tables[0].Rows[0]["AltCalendarType"].ToString(), dsDataSet.Tables[0].Rows[0]["CalendarViewOptions"].ToString(), dsDataSet.Tables[0].Rows[0]["WorkDays"].ToString(),
					dsDataSet.Tables[0].Rows[0]["WorkDayStartHour"].ToString(), dsDataSet.Tables[0].Rows[0]["WorkDayEndHour"].ToString(), dsDataSet.Tables[0].Rows[0]["EmailEnabled"].ToString(),
					Convert.ToInt64(dsDataSet.Tables[0].Rows[0]["AnonymousPermMask"].ToString()), m_bAnonymousAccess);

				// Passes the parent site down so the child can resolve its portal web.
				oCvSPWeb.SetParentSite(m_CvSPParentSite);

                return true;
			}
			catch (Exception ex)
			{
				m_sError = ex.Message;
				return false;
			}
            finally
            {
                if (dsDataSet != null)
                    dsDataSet.Dispose();
            }
		}

		/// <summary>
		/// Lists the direct children of this web, those whose ParentWebId is this web's GUID, as
		/// lightweight CvSPWeb objects holding only URLs, GUIDs and database name. No children
		/// gives true with a null list. The children have no parent site or scope set; load each
		/// through GetSubWeb for scope-based queries or the portal web.
		/// </summary>
		public bool GetSubWebs(out List<CvSPWeb> listCvSPWeb)
		{
			DataSet dsDataSet = null;
			listCvSPWeb = null;

			try
			{
				string sQueryStatement = "select Webs.Id, FullUrl, ParentWebId from ["+ m_sContentDB + "].dbo.Webs where Webs.SiteId = '" + m_gSiteGuid.ToString() +
						  "' and Webs.ParentWebId = '" + m_gWebGuid.ToString() + "' ";

                SPSQLConnection.CSingletonSPSQLConnection objQueryProcessor = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (objQueryProcessor.runQueryWithResults(sQueryStatement, out dsDataSet) == false)
                {
                    m_sError = objQueryProcessor.getErrorString();
                    return false;
                }

				int nRows = dsDataSet.Tables[0].Rows.Count;

				if (nRows == 0)
					return true;

				listCvSPWeb = new List<CvSPWeb>(nRows);
                DataRow row = null;
				for(int i = 0; i < nRows; i++)
				{
					row = dsDataSet.Tables[0].Rows[i];

					Guid gParentWebGuid = Guid.Empty;
					if(row["ParentWebId"].ToString() != "")
						gParentWebGuid = new Guid(row["ParentWebId"].ToString());

					string sUrl = row["FullUrl"].ToString();
					string sFullUrl = m_sFullUrl + "/" + sUrl.Substring(sUrl.LastIndexOf('/') + 1);
					CvSPWeb oCvSPWeb = new CvSPWeb(sUrl, sFullUrl, new Guid(row[0].ToString()), gParentWebGuid, m_gSiteGuid, m_sContentDB);
                    listCvSPWeb.Add(oCvSPWeb);
				}

                return true;
			}
			catch (Exception ex)
			{
				m_sError = ex.Message;
				return false;
			}
            finally
            {
                if (dsDataSet != null)
                    dsDataSet.Dispose();
            }
		}

		/// <summary>
		/// A web has its own permissions when its first unique ancestor is the web itself. Any
		/// other ancestor means it inherits them.
		/// </summary>
		public bool HasUniquePermission()
		{
			// CompareTo is 0 only for equal GUIDs. Webs built by the lightweight constructors keep
			// m_gFirstUniqueAncestorWebId at Guid.Empty, so for them this is false.
			if (m_gWebGuid.CompareTo(m_gFirstUniqueAncestorWebId) == 0)
				return true;
			return false;
		}

		/// <summary>
		/// Returns the web's author, with the roles it holds at this web's scope, and caches it.
		/// The author is found through Webs.Author in the database, not through m_nAuthor. Returns
		/// null without caching when the query fails, when not exactly one user row comes back, or
		/// when the author holds no role here; that last case leaves m_sError unchanged.
		/// </summary>
		public CvSPUser GetWebAuthor()
		{
			if(m_CvSPAuthor != null)
				return m_CvSPAuthor;

			DataSet dsDataSet = null;

			try
			{
                string sQueryStatement = "";
                // The subquery on Webs picks the Author id of this web's row; the second statement
                // returns that user's role rows at this scope.
                sQueryStatement = sQueryStatement + "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes " +
						  "from [" + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() +
						  "' and tp_ID in (select Author from [" + m_sContentDB + "].dbo.Webs where SiteId = '" + m_gSiteGuid.ToString() + "' and Id = '" + m_gWebGuid.ToString() + "') ";

				sQueryStatement = sQueryStatement +
						  "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from [" + m_sContentDB +
						  "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString() +
						  "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() +
						  "' and ScopeId = '" + m_gScopeId.ToString() + "' and Roles.RoleId = RoleAssignment.RoleId and PrincipalId in (select tp_ID from [" + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() +
						  "' and tp_ID in (select Author from [" + m_sContentDB + "].dbo.Webs where SiteId = '" + m_gSiteGuid.ToString() + "' and Id = '" + m_gWebGuid.ToString() + "')) ";

                SPSQLConnection.CSingletonSPSQLConnection objQueryProcessor = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (objQueryProcessor.runQueryWithResults(sQueryStatement, out dsDataSet) == false)
                {
                    m_sError = objQueryProcessor.getErrorString();
                    return null;
                }

				if (dsDataSet.Tables.Count != 2)
				{
                    m_sError = "Invalid no of tables [" + dsDataSet.Tables.Count + "] received from query [" + sQueryStatement + "].";
					return null;
				}

				int nUserRows = dsDataSet.Tables[0].Rows.Count;
				if (nUserRows != 1)
				{
                    m_sError = "Invalid no of Author rows [" + nUserRows + "] received from query [" + sQueryStatement + "].";
					return null;
				}

				int nRoleRows = dsDataSet.Tables[1].Rows.Count;
				if (nRoleRows == 0)
					return null;

                List<CvSPRole> listCvSPRole = null;
				CvSPRole oCvSPRole = null;
				listCvSPRole = new List<CvSPRole>();

				// Role rows match on PrincipalId equal to the single user's tp_ID, with the same
				// ordinals as in GetUsersWithRoles.
				for (int role = 0; role < nRoleRows; role++)
				{
					if ((int)dsDataSet.Tables[0].Rows[0][0] == (int)dsDataSet.Tables[1].Rows[role][1])
					{
						oCvSPRole = new CvSPRole((int)dsDataSet.Tables[1].Rows[role][0], dsDataSet.Tables[1].Rows[role][2].ToString(), dsDataSet.Tables[1].Rows[role][3].ToString(),
							dsDataSet.Tables[1].Rows[role][4].ToString(), dsDataSet.Tables[1].Rows[role][5].ToString(), Convert.ToBoolean(dsDataSet.Tables[1].Rows[role][6].ToString()),
							Convert.ToInt16(dsDataSet.Tables[1].Rows[role][7].ToString()), (int)dsDataSet.Tables[1].Rows[role][8], (int)dsDataSet.Tables[1].Rows[role][9], null);

						listCvSPRole.Add(oCvSPRole);
					 }
				}

                // Stored in the cache field before returning, so later calls skip the database.
                m_CvSPAuthor = new CvSPUser((int)dsDataSet.Tables[0].Rows[0][0], Convert.ToBoolean(dsDataSet.Tables[0].Rows[0][1].ToString()), new Guid(dsDataSet.Tables[0].Rows[0][2].ToString()),
					Convert.ToBoolean(dsDataSet.Tables[0].Rows[0][3].ToString()), Convert.ToBoolean(dsDataSet.Tables[0].Rows[0][4].ToString()),
					dsDataSet.Tables[0].Rows[0][5].ToString(), dsDataSet.Tables[0].Rows[0][6].ToString(), dsDataSet.Tables[0].Rows[0][7].ToString(),
					dsDataSet.Tables[0].Rows[0][8].ToString(), m_gWebGuid, listCvSPRole);

				return m_CvSPAuthor;
			}
			catch(Exception ex)
			{
				m_sError = ex.Message;
				return null;

			}
            finally
            {
                if (dsDataSet != null)
                    dsDataSet.Dispose();
            }
		}

		/// <summary>
		/// Any web whose parent GUID is Guid.Empty counts as the root, including one made by the
		/// parameterless or three-argument constructor.
		/// </summary>
		public bool IsRootWeb()
		{
			if (m_gParentWebGuid == Guid.Empty)
				return true;
			return false;
		}

		/// <summary>
		/// Looks up, by leaf name, an item loaded by the last GetWebMetaDataListItems call. The
		/// Hashtable indexer returns null for an unknown name. Before the first load the table is
		/// null, and the resulting exception is caught and recorded in m_sError, as is a null name.
		/// </summary>
		public CvSPListItem GetWebMetaDataListItem(string sFileName)
		{
			try
			{
				return (CvSPListItem)m_htWebMetaDataListItems[sFileName];
			}
			catch(Exception ex)
			{
				m_sError = ex.Message;
				return null;
			}
		}

		/// <summary>
		/// Loads the items that the GetWebMetaData query selects for this web's site GUID, web GUID
		/// and m_sUrl through sp_executesql. It returns them as CvSPListItem objects and rebuilds
		/// the leaf-name table used by GetWebMetaDataListItem.
		/// </summary>
		public List<CvSPListItem> GetWebMetaDataListItems()
		{
			DataSet dsDataSet = null;
			// The table is replaced before the query runs, so a failed or empty load leaves it
			// empty and not holding the previous items.
			m_htWebMetaDataListItems = new Hashtable();

			try
			{
                string sQueryStatement = "";
                string sQueryDeclarations = "";
                CDirectAccessQuery.GetWebMetaData(out sQueryStatement, out sQueryDeclarations);

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                SqlParameter paramStatement = new SqlParameter("@statement", SqlDbType.NVarChar);
                paramStatement.Value = sQueryStatement;
                cmd.Parameters.Add(paramStatement);

                SqlParameter paramDeclarations = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                paramDeclarations.Value = sQueryDeclarations;
                cmd.Parameters.Add(paramDeclarations);

                SqlParameter paramSiteGuid = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                paramSiteGuid.Value = m_gSiteGuid;
                cmd.Parameters.Add(paramSiteGuid);

                SqlParameter paramWebGuid = new SqlParameter("@i_WebGuid", SqlDbType.UniqueIdentifier);
                paramWebGuid.Value = m_gWebGuid;
                cmd.Parameters.Add(paramWebGuid);

                // As in GetList, the @i_ parameters, here including @i_DirName, must match the
                // declarations text returned by GetWebMetaData.
                SqlParameter paramDirName = new SqlParameter("@i_DirName", SqlDbType.NVarChar);
                paramDirName.Value = m_sUrl;
                cmd.Parameters.Add(paramDirName);

                SPSQLConnection.CSingletonSPSQLConnection objQueryProcessor = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (objQueryProcessor.runCommand(cmd, ref dsDataSet) == false)
                {
                    m_sError = objQueryProcessor.getErrorString();
                    return null;
                }

				int nRows = dsDataSet.Tables[0].Rows.Count;
				// No rows gives null, not an empty list.
				if (nRows == 0)
					return null;

				List<CvSPListItem> listCvSPListItem = new List<CvSPListItem>(nRows);

				CvSPListItem oCvSPListItem = null;
				foreach(DataRow row in dsDataSet.Tables[0].Rows)
				{
					bool bHasUniquePermission = false;
					// An item whose ScopeId differs from the web's scope is marked as having
					// unique permissions.
					if (m_gScopeId.ToString() != row["ScopeId"].ToString())
						bHasUniquePermission = true;
					else
						bHasUniquePermission = false;

					// The list GUID argument is Guid.Empty and the final argument 0. Size and
					// DocFlags stay text, UIVersion and IsCurrentVersion are cast directly, and
					// Level and SetupPathVersion are narrowed through Convert.ToInt16.
					oCvSPListItem = new CvSPListItem(m_gSiteGuid, m_gWebGuid, Guid.Empty, m_sContentDB, new Guid(row["Id"].ToString()),
						row["DirName"].ToString(), row["LeafName"].ToString(), row["DoclibRowId"].ToString(), row["Size"].ToString(), (int)row["UIVersion"], row["DocFlags"].ToString(),
						Convert.ToDateTime(row["TimeLastModified"].ToString()), Convert.ToInt16(row["SetupPathVersion"].ToString()), row["SetupPath"].ToString(), row["SetupPathUser"].ToString(),
						row["VirusVendorID"].ToString(), row["VirusStatus"].ToString(), row["VirusInfo"].ToString(), row["WelcomePageUrl"].ToString(), row["WelcomePageParameters"].ToString(),
						(bool)row["IsCurrentVersion"], Convert.ToInt16(row["Level"].ToString()), row["CheckinComment"].ToString(), row["UIVersionString"].ToString(), new Guid(row["ParentId"].ToString()), new Guid(row["ScopeId"].ToString()), bHasUniquePermission, row["Extension"].ToString(), row["ExtensionForFile"].ToString(), 0);

					listCvSPListItem.Add(oCvSPListItem);
					// Hashtable.Add throws on a repeated leaf name; the catch then returns null
					// while the table keeps the items added before the duplicate.
					m_htWebMetaDataListItems.Add(oCvSPListItem.m_sLeafName, oCvSPListItem);
				}

                return listCvSPListItem;
			}
			catch(Exception ex)
			{
				m_sError = ex.Message;
				return null;
			}
            finally
            {
                if (dsDataSet != null)
                    dsDataSet.Dispose();
            }
		}
    }
}
