/*
 * Builds an in-memory model of one list from direct SQL reads against a content database, and from
 * it derives the list's parent web, root folder, subfolders, items, field definitions, views,
 * alerts, workflows, and the users and groups holding role assignments at the list's scope. The
 * constructors load the list's own row, and the remaining methods use its site, list, scope and
 * root-folder GUIDs plus m_sContentDB to query related tables through the shared
 * CSingletonSPSQLConnection. Parent web, root folder, fields and views are built lazily and cached
 * in members, so a second call returns the same object without a query. GetListFields parses
 * m_sFields and, as a side effect, fills m_sVariableFields with column names; that collection and
 * the field list are then handed by reference to every folder and item built here. Failures come
 * back as null or false, with the reason left in m_sError for GetError.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using SPSQLConnection;
using System.Data;

namespace SPDirectDip
{
    public class CvSPList
    {
        #region Member variable definitions

        /// <summary>
        /// Full URL of the list; GetParentWeb keeps the text before the last '/' as the parent
        /// web's URL, so "sites/hr/Docs" gives "sites/hr".
        /// </summary>
        public string m_sFullUrl;
        /// <summary>
        /// Server-relative list URL; GetParentWeb trims it at the last '/' in the same way to get
        /// the web's server-relative URL.
        /// </summary>
        public string m_sUrl;
        public string m_sTitle;
        public Guid  m_gListGuid;
        public Guid  m_gWebGuid;
        /// <summary>
        /// Site collection id, used to scope every query to one site and passed on to each web,
        /// folder, item, view and alert built here.
        /// </summary>
        public Guid  m_gSiteGuid;
        /// <summary>
        /// Name of the content database; it is placed inside square brackets before ".dbo." in each
        /// query and before sp_executesql, so the statements run against that database whatever the
        /// connection's current one is.
        /// </summary>
        public string m_sContentDB;
        public DateTime m_dtModified;
        public DateTime m_dtCreated;
        public int   m_nVersion;
        public string  m_s_nAuthor;
        public int   m_nBaseType;
        public string  m_s_gFeatureId;
        public int   m_nServerTemplate;
        public Guid  m_gRootFolder;
        public string  m_s_gTemplate;
        public string  m_sImageUrl;
        public int   m_nReadSecurity;
        public int   m_nWriteSecurity;
        public bool  m_bSubscribed;
        public string  m_s_nDirection;
        /// <summary>
        /// Bit mask read by the Is* methods near the end of the class. The default constructor sets
        /// it to -1, which in a 64-bit integer has every bit set, so on such an object every
        /// positive flag test returns true and every negated one returns false.
        /// </summary>
        public Int64 m_lFlags;
        public int   m_nItemCount;
        public string m_sDescription;
        public string m_sEmailInsertsFolder;
        public string m_sEmailAlias;
        /// <summary>
        /// Permission scope of the list. A folder or item whose ScopeId text differs from this one
        /// is marked as having unique permissions, and the user and group queries fetch role
        /// assignments for this scope only.
        /// </summary>
        public Guid  m_gScopeId;
        public bool  m_bHasFGP;
        public bool  m_bHasInternalFGP;
        public string m_sEventSinkAssembly;
        public string m_sEventSinkClass;
        public string m_sEventSinkData;
        public int   m_nMaxRowOrdinal;
        /// <summary>
        /// Raw field-definition XML for the list, parsed on demand by GetListFields; an empty
        /// string there means GetListFields returns null.
        /// </summary>
        public string m_sFields;
        public string m_sContentTypes;
        public string m_s_nAuditFlags;
        public string m_s_nInheritAuditFlags;
        public string m_sSendToLocation;
        public string m_s_nMaxMajorVersionCount;
        public string m_s_nMaxMajorwithMinorVersionCount;
        public string m_s_gDefaultWorkFlowId;
        public bool   m_bHasUniquePermission;
        public Int64  m_lAnonymousPermMask;
        public string m_s_nThumbnailSize;
        public string m_s_nWebImageHeight;
        public string m_s_nWebImageWidth;
        /// <summary>
        /// Copied from the list into the CvSPWeb that GetParentWeb builds, as its last constructor
        /// argument.
        /// </summary>
        public bool   m_bAnonymousAccess;

        ////////////////////////////////////
        //Work members
        public CvSPWeb m_ParentWeb;
        /// <summary>
        /// Cache filled by GetViews; once it is non-null, GetViews returns this same list object
        /// without querying.
        /// </summary>
        private List<CvSPView> m_Views;
        /// <summary>
        /// Cache for GetListAsFolder; GetListItem(string) also reads it directly right after
        /// calling GetListAsFolder.
        /// </summary>
        private CvSPFolder m_ListAsFolder;
        /// <summary>
        /// Column names collected while parsing fields (ColName and Col2Name attributes and some
        /// FieldRef columns). The same collection object is assigned to each folder and item
        /// created here, so anything added later is visible through all of them.
        /// </summary>
        public StringCollection m_sVariableFields;
        /// <summary>
        /// Parsed field definitions; filled once by GetListFields and shared by reference with
        /// folders and items.
        /// </summary>
        private List<CvSPField> m_ListFields;

        #endregion

        #region Constructors
        /// <summary>
        /// Placeholder state: empty strings, Guid.Empty for ids, -1 for numeric codes and flags,
        /// zero for counts and false for booleans, so a caller can tell unset numeric codes from
        /// real zero values.
        /// </summary>
        public CvSPList()
        {
            m_sFullUrl = "";
            m_sUrl = "";
            m_sTitle = "";
            m_gListGuid = Guid.Empty;
            m_gWebGuid = Guid.Empty;
            m_gSiteGuid = Guid.Empty;
            m_sContentDB = "";
            m_nVersion = -1;
            m_s_nAuthor = "";
            m_nBaseType = -1;
            m_s_gFeatureId = "";
            m_nServerTemplate = -1;
            m_gRootFolder = Guid.Empty;
            m_s_gTemplate = "";
            m_sImageUrl = "";
            m_nReadSecurity = -1;
            m_nWriteSecurity = -1;
            m_bSubscribed = false;
            m_s_nDirection = "";
            m_lFlags = -1;
            m_nItemCount = 0;
            m_sDescription = "";
            m_sEmailInsertsFolder = "";
            m_sEmailAlias = "";
            m_gScopeId = Guid.Empty;
            m_bHasFGP = false;
            m_bHasInternalFGP = false;
            m_sEventSinkAssembly = "";
            m_sEventSinkClass = "";
            m_sEventSinkData = "";
            m_nMaxRowOrdinal = 0;
            m_sFields = "";
            m_sContentTypes = "";
            m_s_nAuditFlags = "";
            m_s_nInheritAuditFlags = "";
            m_sSendToLocation = "";
            m_s_nMaxMajorVersionCount = "";
            m_s_nMaxMajorwithMinorVersionCount = "";
            m_s_gDefaultWorkFlowId = "";
            m_bHasUniquePermission = false;
            m_lAnonymousPermMask = 0;
            
        }

        /// <summary>
        /// Sets only the five identifying values; every other member keeps its language default, so
        /// strings are null rather than empty and numbers are zero.
        /// </summary>
        public CvSPList(string sFullUrl,
                        string sUrl,
                        string sTitle,
                        Guid gListGuid,
                        string sContentDB)
        {
            m_sFullUrl = sFullUrl;
            m_sUrl = sUrl;
            m_sTitle = sTitle;
            m_gListGuid = gListGuid;
            m_sContentDB = sContentDB;
        }

        /// <summary>
        /// Takes one argument per column of the list row, in the same order as the members above,
        /// and copies each into its member unchanged.
        /// </summary>
        public CvSPList(string sFullUrl,
                string sUrl,
                string sTitle,
                Guid gListGuid,
                Guid gWebGuid,
                Guid gSiteGuid,
                string sContentDB,
                int nVersion,
                string s_nAuthor,
                int nBaseType,
                string s_gFeatureId,
                int nServerTemplate,
                Guid gRootFolder,
                string s_gTemplate,
                string sImageUrl,
                int nReadSecurity,
                int nWriteSecurity,
                bool bSubscribed,
                string s_nDirection,
                Int64 lFlags,
                int nItemCount,
                string sDescription,
                string sEmailInsertsFolder,
                string sEmailAlias,
                Guid gScopeId,
                bool bHasFGP,
                bool bHasInternalFGP,
                string sEventSinkAssembly,
                string sEventSinkClass,
                string sEventSinkData,
                int nMaxRowOrdinal,
                string sFields,
                string sContentTypes,
                string s_nAuditFlags,
                string s_nInheritAuditFlags,
                string sSendToLocation,
                string s_nMaxMajorVersionCount,
                string s_nMaxMajorwithMinorVersionCount,
                string s_gDefaultWorkFlowId,
                bool bHasUniquePermission,
                Int64 lAnonymousPermMask,
                DateTime dtModified,
                DateTime dtCreated,
                string s_nThumbnailSize,
                string s_nWebImageHeight,
                string s_nWebImageWidth,
                bool bAnonymousAccess
                )
        {
            m_sFullUrl = sFullUrl;
            m_sUrl = sUrl;
            m_sTitle = sTitle;
            m_gListGuid = gListGuid;
            m_gWebGuid = gWebGuid;
            m_gSiteGuid = gSiteGuid;
            m_sContentDB = sContentDB;
            m_nVersion = nVersion;
            m_s_nAuthor = s_nAuthor;
            m_nBaseType = nBaseType;
            m_s_gFeatureId = s_gFeatureId;
            m_nServerTemplate = nServerTemplate;
            m_gRootFolder = gRootFolder;
            m_s_gTemplate = s_gTemplate;
            m_sImageUrl = sImageUrl;
            m_nReadSecurity = nReadSecurity;
            m_nWriteSecurity = nWriteSecurity;
            m_bSubscribed = bSubscribed;
            m_s_nDirection = s_nDirection;
            m_lFlags = lFlags;
            m_nItemCount = nItemCount;
            m_sDescription = sDescription;
            m_sEmailInsertsFolder = sEmailInsertsFolder;
            m_sEmailAlias = sEmailAlias;
            m_gScopeId = gScopeId;
            m_bHasFGP = bHasFGP;
            m_bHasInternalFGP = bHasInternalFGP;
            m_sEventSinkAssembly = sEventSinkAssembly;
            m_sEventSinkClass = sEventSinkClass;
            m_sEventSinkData = sEventSinkData;
            m_nMaxRowOrdinal = nMaxRowOrdinal;
            m_sFields = sFields;
            m_sContentTypes = sContentTypes;
            m_s_nAuditFlags = s_nAuditFlags;
            m_s_nInheritAuditFlags = s_nInheritAuditFlags;
            m_sSendToLocation = sSendToLocation;
            m_s_nMaxMajorVersionCount = s_nMaxMajorVersionCount;
            m_s_nMaxMajorwithMinorVersionCount = s_nMaxMajorwithMinorVersionCount;
            m_s_gDefaultWorkFlowId = s_gDefaultWorkFlowId;
            m_bHasUniquePermission = bHasUniquePermission;
            m_lAnonymousPermMask = lAnonymousPermMask;
            m_dtModified = dtModified;
            m_dtCreated = dtCreated;
           

            m_s_nThumbnailSize = s_nThumbnailSize;
            m_s_nWebImageHeight = s_nWebImageHeight;
            m_s_nWebImageWidth = s_nWebImageWidth;
            m_bAnonymousAccess = bAnonymousAccess;

            // Starts empty; field parsing in GetListFields adds the column names that the item
            // query builder later receives.
            m_sVariableFields = new StringCollection();
        }
        #endregion

        #region Private member functions

        /// <summary>
        /// Text of the most recent failure. Several methods clear it on entry while others only
        /// write it when they fail, so read it after a call has returned null or false.
        /// </summary>
        private string m_sError = "";

        #endregion



        #region Common Work functions followed by Public functions

        /// <summary>
        /// Returns the stored message as is; an empty string after a method that clears it on entry
        /// means that call raised no error.
        /// </summary>
        public string GetError()
        {
            return m_sError;
        }

        /// <summary>
        /// Returns the cached parent web when present; otherwise it runs one query that joins Webs
        /// with Perms on site and scope, finds the web through the AllLists row for this list, and
        /// builds a CvSPWeb from the single row, caching it before returning.
        /// </summary>
        public CvSPWeb GetParentWeb()
        {
            m_sError = "";

            if (m_ParentWeb != null)
                return m_ParentWeb;

            try
            {
                // The SELECT order matters: the code reads Webs.Id by position 0 and Webs.ScopeId
                // by position 9 (Id, FullUrl, ParentWebId, ProductVersion, TemplateVersion,
                // FirstUniqueAncestorWebId, Author, Title, Description, ScopeId), so inserting a
                // column before ScopeId shifts those reads.
                String sQuery = "select Webs.Id, FullUrl, ParentWebId, ProductVersion, " +
                                "TemplateVersion, FirstUniqueAncestorWebId, " +
                                "Author, Title, " +
                                "Description, Webs.ScopeId, DefTheme, AlternateCSSUrl, " +
                                "CustomizedCss, CustomJSUrl, AlternateHeaderUrl, " +
                                "DayLastAccessed, " +
                                "WebTemplate, Language, Locale, TimeZone, Time24, " +
                                "CalendarType, AdjustHijriDays, ProvisionConfig, " +
                                "Flags, Collation, RequestAccessEmail, MasterUrl, " +
                                "CustomMasterUrl, SiteLogoUrl, SiteLogoDescription, " +
                                "AltCalendarType, CalendarViewOptions, " +
                                "WorkDays, WorkDayStartHour, WorkDayEndHour, " +
                                "EmailEnabled, Perms.AnonymousPermMask " +
                                "from [" + m_sContentDB + "].dbo.Webs, [" + m_sContentDB + "].dbo.Perms " +
                                "where Webs.SiteId = '" + m_gSiteGuid.ToString() + "' and " +
                                "Webs.Id = (select tp_WebId " +
                                "from [" + m_sContentDB + "].dbo.AllLists where tp_Id = '" +
            m_gListGuid.ToString() + "') and Perms.SiteId = Webs.SiteId and Perms.ScopeId = Webs.ScopeId";
                // Every query in this class goes through the same singleton connection object,
                // whose getErrorString supplies the failure text.
                CSingletonSPSQLConnection oDB = CSingletonSPSQLConnection.GetInstance();
                DataSet dsWeb = null; 
                // On failure the connection's message becomes this list's error and the cache
                // stays empty, so the next call retries the query.
                if (oDB.runQueryWithResults(sQuery,out dsWeb) == false)
                {
                    m_sError = oDB.getErrorString();
                    return null;
                }

                // Exactly one row is accepted: zero rows (no matching web in this site) and
                // several rows both fail, with the query text included in the error message.
                int nCountRows = dsWeb.Tables[0].Rows.Count;
                if ( nCountRows != 1 )
                {
                    m_sError = "Query [" + sQuery + "] returned invalid [" + nCountRows + "] no of rows.";
                    return null;
                }

                // A null ParentWebId converts to an empty string through DBNull.ToString, so a web
                // with no parent gets Guid.Empty as its parent id.
                Guid gParentWebId = Guid.Empty;
                if (dsWeb.Tables[0].Rows[0]["ParentWebId"].ToString() != "")
                    gParentWebId = new Guid(dsWeb.Tables[0].Rows[0]["ParentWebId"].ToString());

                // Both URLs are cut at their last '/'. For a full URL "sites/hr/Docs" the parent
                // is "sites/hr"; a URL with no '/' makes Substring receive -1 and throw, which the
                // catch below turns into a null result.
                string sUrlName = m_sFullUrl.Substring(0,m_sFullUrl.LastIndexOf('/'));
                string sServerRelativeUrl = m_sUrl.Substring(0,m_sUrl.LastIndexOf('/'));

                // Columns read with an (int) cast must come back as int values; a DBNull or
                // another numeric type there throws InvalidCastException, and the Convert.ToInt16
                // reads throw when the text is empty or out of the Int16 range. Either way the
                // catch returns null.
                m_ParentWeb = new CvSPWeb(sServerRelativeUrl,
                sUrlName,
                new Guid(dsWeb.Tables[0].Rows[0][0].ToString()),
                gParentWebId,
                m_gSiteGuid,
                m_sContentDB,
                Convert.ToInt16(dsWeb.Tables[0].Rows[0]["TemplateVersion"].ToString()),
                new Guid(dsWeb.Tables[0].Rows[0]["FirstUniqueAncestorWebId"].ToString()),
                (int)dsWeb.Tables[0].Rows[0]["Author"],
                dsWeb.Tables[0].Rows[0]["Title"].ToString(),
                dsWeb.Tables[0].Rows[0]["Description"].ToString(),
                new Guid(dsWeb.Tables[0].Rows[0][9].ToString()),
                dsWeb.Tables[0].Rows[0]["DefTheme"].ToString(),
                dsWeb.Tables[0].Rows[0]["AlternateCSSUrl"].ToString(),
                dsWeb.Tables[0].Rows[0]["CustomizedCss"].ToString(),
                dsWeb.Tables[0].Rows[0]["CustomJSUrl"].ToString(),
                dsWeb.Tables[0].Rows[0]["AlternateHeaderUrl"].ToString(),
                Convert.ToInt16(dsWeb.Tables[0].Rows[0]["DayLastAccessed"].ToString()),
                (int)dsWeb.Tables[0].Rows[0]["WebTemplate"],
                (int)dsWeb.Tables[0].Rows[0]["Language"],
                (int)dsWeb.Tables[0].Rows[0]["Locale"],
                Convert.ToInt16(dsWeb.Tables[0].Rows[0]["TimeZone"].ToString()),
                dsWeb.Tables[0].Rows[0]["Time24"].ToString(),
                dsWeb.Tables[0].Rows[0]["CalendarType"].ToString(),
                dsWeb.Tables[0].Rows[0]["AdjustHijriDays"].ToString(),
                Convert.ToInt16(dsWeb.Tables[0].Rows[0]["ProvisionConfig"].ToString()),
                (int)dsWeb.Tables[0].Rows[0]["Flags"],
                Convert.ToInt16(dsWeb.Tables[0].Rows[0]["Collation"].ToString()),
                dsWeb.Tables[0].Rows[0]["RequestAccessEmail"].ToString(),
                dsWeb.Tables[0].Rows[0]["MasterUrl"].ToString(),
                dsWeb.Tables[0].Rows[0]["CustomMasterUrl"].ToString(),
                dsWeb.Tables[0].Rows[0]["SiteLogoUrl"].ToString(),
                dsWeb.Tables[0].Rows[0]["SiteLogoDescription"].ToString(),
                dsWeb.Tables[0].Rows[0]["AltCalendarType"].ToString(),
                dsWeb.Tables[0].Rows[0]["CalendarViewOptions"].ToString(),
                dsWeb.Tables[0].Rows[0]["WorkDays"].ToString(),
                dsWeb.Tables[0].Rows[0]["WorkDayStartHour"].ToString(),
                dsWeb.Tables[0].Rows[0]["WorkDayEndHour"].ToString(),
                dsWeb.Tables[0].Rows[0]["EmailEnabled"].ToString(),
                Convert.ToInt64(dsWeb.Tables[0].Rows[0]["AnonymousPermMask"].ToString()),
                m_bAnonymousAccess);
            
                // The web is cached before returning, so later calls return this object even if
                // the database changes meanwhile.
                return m_ParentWeb;
            }
            catch (Exception e)
            {
                // Any exception from parsing or conversion becomes the error text; the cache stays
                // null so a later call starts over.
                m_sError = e.Message;
                return null;
            }
        }//End of function

        /// <summary>
        /// Returns a pointer to the root folder of the list.
        /// </summary>
        public CvSPFolder GetListAsFolder()
        {
            // The error is cleared here, so after a null result GetError reports only this call's
            // reason.
            m_sError = "";

            // The root folder is fetched once; later calls return the same CvSPFolder object, with
            // its fields and variable columns attached.
            if (m_ListAsFolder != null)
                return m_ListAsFolder;

            DataSet resQuery = null;
            try
            {
                // Fields are loaded first so the folder built below can receive them; when
                // m_sFields is empty GetListFields returns null and the folder gets a null field
                // list.
                if (m_ListFields == null)
                    m_ListFields = GetListFields();

                string sStatement = "";
                string sDeclarations = "";
                // The statement text and its declarations come from CDirectAccessQuery; this
                // method only binds the values and runs the statement.
                CDirectAccessQuery.GetListAsFolder(out sStatement, out sDeclarations);

                // The statement runs through sp_executesql as a stored-procedure call, with the
                // GUIDs bound as uniqueidentifier parameters instead of being pasted into the
                // text.
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                // Prefixing the database name makes the call execute in the list's content
                // database.
                cmd.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                System.Data.SqlClient.SqlParameter oStatementParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@statement", System.Data.SqlDbType.NVarChar);
                oStatementParam.Value = sStatement;
                cmd.Parameters.Add(oStatementParam);

                System.Data.SqlClient.SqlParameter oDeclarationsParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@Declarations", System.Data.SqlDbType.NVarChar);
                oDeclarationsParam.Value = sDeclarations;
                cmd.Parameters.Add(oDeclarationsParam);

                System.Data.SqlClient.SqlParameter oSiteGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                oSiteGuidParam.Value = m_gSiteGuid;
                cmd.Parameters.Add(oSiteGuidParam);

                System.Data.SqlClient.SqlParameter oListGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier);
                oListGuidParam.Value = m_gListGuid;
                cmd.Parameters.Add(oListGuidParam);

                System.Data.SqlClient.SqlParameter oRootFolderGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_RootFolderGuid", System.Data.SqlDbType.UniqueIdentifier);
                oRootFolderGuidParam.Value = m_gRootFolder;
                cmd.Parameters.Add(oRootFolderGuidParam);

                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                // runCommand fills resQuery by reference; on failure its error text is copied and
                // null returned, and the finally block still disposes whatever DataSet was
                // assigned.
                if (cDB.runCommand(cmd, ref resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return null;
                }

                // Only a single root-folder row is accepted; zero or several rows fail with a
                // message that quotes the statement text.
                int nCountRows = resQuery.Tables[0].Rows.Count;
                if (nCountRows != 1)
                {
                    m_sError = "Query [" + sStatement + "] returned invalid [" + nCountRows + "] no of rows.";
                    return null;
                }

                // Unique permissions are decided by comparing GUID text: a row ScopeId equal to
                // the list's m_gScopeId means the folder shares the list's permissions, while any
                // other value sets the flag to true.
                bool bIsHasUniquePerm = false;

                if (m_gScopeId.ToString() != resQuery.Tables[0].Rows[0]["ScopeId"].ToString())
                    bIsHasUniquePerm = true;
                else
                    bIsHasUniquePerm = false;

                DataRow dr = resQuery.Tables[0].Rows[0];

                // The list GUID is passed as text while the site and web GUIDs stay typed;
                // UIVersion, IsCurrentVersion, ItemChildCount and FolderChildCount are cast
                // directly, so those columns must hold int and bit values, or the cast throws and
                // the method returns null.
                m_ListAsFolder = new CvSPFolder(m_gSiteGuid,
                    m_gWebGuid,
                    m_gListGuid.ToString(),
                    m_sContentDB,
                    new Guid(dr["Id"].ToString()),
                    dr["DirName"].ToString(),
                    dr["LeafName"].ToString(),
                    dr["DoclibRowId"].ToString(),
                    dr["Version"].ToString(),
                    (int)dr["UIVersion"],
                    Convert.ToDateTime(dr["TimeLastModified"].ToString()),
                    Convert.ToInt16(dr["SetupPathVersion"].ToString()),
                    dr["SetupPath"].ToString(),
                    dr["SetupPathUser"].ToString(),
                    dr["VirusVendorID"].ToString(),
                    dr["VirusStatus"].ToString(),
                    dr["VirusInfo"].ToString(),
                    dr["WelcomePageUrl"].ToString(),
                    dr["WelcomePageParameters"].ToString(),
                    (bool)dr["IsCurrentVersion"],
                    Convert.ToInt16(dr["Level"].ToString()),
                    new Guid(dr["ParentId"].ToString()),
                    new Guid(dr["ScopeId"].ToString()),
                    (int)dr["ItemChildCount"],//nItemChildCount,
                    (int)dr["FolderChildCount"],//nFolderChildCount,
                    bIsHasUniquePerm
                    );

                // The folder points back to this list and shares this list's variable-column
                // collection and field list objects rather than holding its own.
                m_ListAsFolder.m_ParentList = this;
                m_ListAsFolder.m_sVariableFields = m_sVariableFields;
                m_ListAsFolder.m_Fields = m_ListFields;

                return m_ListAsFolder;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                // The DataSet is disposed on every exit path, including early returns; the
                // CvSPFolder keeps only values copied out of the row.
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }
				
        /// <summary>
        /// Folder Url given is like /parent/child
        /// The url given will be relative URL like partial url. Base for the partial url will be RootFolder web url.
        /// If RootFolder Url is Sites/HumanResources/TestYY and library url is Sites/HumanResources/TestYY/Shared Documents, 
        /// then to refer lstitems folder url will be /Shared Documents/lstitems, to refer root folder of the list /Shared Documents
        /// </summary>
        public bool GetListSubFolder(string sUrl,out CvSPFolder oCvSPFolder)
        {
            // Both the error and the out folder are reset first, so every failure path leaves the
            // caller with a null folder.
            m_sError = "";
            oCvSPFolder = null;

            DataSet resQuery = null;
            try
            {
                // Fields are loaded before the folder is built so it can be given m_ListFields; a
                // null field list is passed on unchanged.
                if (m_ListFields == null)
                    m_ListFields = GetListFields();

                //Get the dirname from sUrl
                string sStatement = "";
                string sDeclarations = "";

                // This relies on m_ParentWeb already being set, for example by GetParentWeb; the
                // length of its server-relative URL plus one for the '/' is stripped from the
                // front of sUrl.
                int nFullUrlLen = m_ParentWeb.m_sUrl.Length;
                // Example: with a parent web URL "/sites/hr" (9 characters) and sUrl
                // "/sites/hr/Shared Documents/lstitems", Substring(10) gives "Shared
                // Documents/lstitems".
                string sFolderUrl = sUrl.Substring(nFullUrlLen + 1);//remove '/'
                string sDirname = "";
                // The first segment, the library name, is dropped: in the example nPos is 16 and
                // sDirname becomes "/lstitems".
                int nPos = sFolderUrl.IndexOf('/');
                if (nPos > -1)
                    sDirname = sFolderUrl.Substring(nPos);

                // The library segment is replaced by the root folder's leaf name and the last
                // segment removed; in the example "/lstitems".Substring(0, 0) is empty, so the
                // directory name becomes "/sites/hr/Shared Documents".
                sDirname = m_ParentWeb.m_sUrl + "/" + GetListAsFolder().m_sLeafName + sDirname.Substring(0, sDirname.LastIndexOf('/'));

                // The leaf is everything after the last '/', "lstitems" in the example; DirName
                // and LeafName together identify the folder row.
                string sLeafname = sUrl.Substring(sUrl.LastIndexOf('/') + 1);

                // Unlike the root-folder lookup, this statement receives a directory and leaf name
                // pair instead of a folder GUID.
                CDirectAccessQuery.GetSubFolder(out sStatement, out sDeclarations);

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                System.Data.SqlClient.SqlParameter oStatementParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@statement", System.Data.SqlDbType.NVarChar);
                oStatementParam.Value = sStatement;
                cmd.Parameters.Add(oStatementParam);

                System.Data.SqlClient.SqlParameter oDeclarationsParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@Declarations", System.Data.SqlDbType.NVarChar);
                oDeclarationsParam.Value = sDeclarations;
                cmd.Parameters.Add(oDeclarationsParam);

                System.Data.SqlClient.SqlParameter oSiteGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                oSiteGuidParam.Value = m_gSiteGuid;
                cmd.Parameters.Add(oSiteGuidParam);

                System.Data.SqlClient.SqlParameter oListGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier);
                oListGuidParam.Value = m_gListGuid;
                cmd.Parameters.Add(oListGuidParam);

                System.Data.SqlClient.SqlParameter oDirnameParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_DirName", System.Data.SqlDbType.NVarChar);
                oDirnameParam.Value = sDirname;
                cmd.Parameters.Add(oDirnameParam);

                System.Data.SqlClient.SqlParameter oLeafnameParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_LeafName", System.Data.SqlDbType.NVarChar);
                oLeafnameParam.Value = sLeafname;
                cmd.Parameters.Add(oLeafnameParam);

                // The statement is expected to return the one matching folder row; its outcome is
                // checked exactly as in GetListAsFolder.
                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if (cDB.runCommand(cmd,ref resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return false;
                }

                // A missing folder and an ambiguous path both give false with the statement text
                // in the message.
                int nCountRows = resQuery.Tables[0].Rows.Count;
                if (nCountRows != 1)
                {
                    m_sError = "Query [" + sStatement + "] returned invalid [" + nCountRows + "] no of rows.";
                    return false;
                }

                DataRow dr = resQuery.Tables[0].Rows[0];
                bool bIsHasUniquePerm = false;
               
                // Same scope test as for the root folder: a ScopeId different from the list's
                // marks unique permissions.
                if (m_gScopeId.ToString() != dr["ScopeId"].ToString())
                    bIsHasUniquePerm = true;
                else
                    bIsHasUniquePerm = false;

                // Built from the same column set as the root folder, so any change to the
                // statement's columns has to match all of these folder constructor calls.
                oCvSPFolder = new CvSPFolder(m_gSiteGuid,
                    m_gWebGuid,
                    m_gListGuid.ToString(),
                    m_sContentDB,
                    new Guid(dr["Id"].ToString()),
                    dr["DirName"].ToString(),
                    dr["LeafName"].ToString(),
                    dr["DoclibRowId"].ToString(),
                    dr["Version"].ToString(),
                    (int)dr["UIVersion"],
                    Convert.ToDateTime(dr["TimeLastModified"].ToString()),
                    Convert.ToInt16(dr["SetupPathVersion"].ToString()),
                    dr["SetupPath"].ToString(),
                    dr["SetupPathUser"].ToString(),
                    dr["VirusVendorID"].ToString(),
                    dr["VirusStatus"].ToString(),
                    dr["VirusInfo"].ToString(),
                    dr["WelcomePageUrl"].ToString(),
                    dr["WelcomePageParameters"].ToString(),
                    (bool)dr["IsCurrentVersion"],
                    Convert.ToInt16(dr["Level"].ToString()),
                    new Guid(dr["ParentId"].ToString()),
                    new Guid(dr["ScopeId"].ToString()),
                    (int)dr["ItemChildCount"],//nItemChildCount,
                    (int)dr["FolderChildCount"],//nFolderChildCount,
                    bIsHasUniquePerm
                    );

                // Back-link and shared references are set after construction, exactly as for the
                // root folder.
                oCvSPFolder.m_ParentList = this;
                oCvSPFolder.m_sVariableFields = m_sVariableFields;
                oCvSPFolder.m_Fields = m_ListFields;

                return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                // Disposed on every exit, including the false returns above.
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }
				
        /// <summary>
        /// If you have the guid of the folder, you don't need to use the Url.
        /// </summary>
        public bool GetListSubFolder(Guid gFolderGuid,out CvSPFolder oCvSPFolder)
        {
            // Cleared first, so GetError reflects only this lookup.
            m_sError = "";

            // The out value is set to null before anything can fail, so a false return never
            // leaves a stale folder in the caller's variable.
            oCvSPFolder = null;

            DataSet resQuery = null;
            try
            {
                // Loaded before the folder is built, as in the URL-based overload.
                if (m_ListFields == null)
                    m_ListFields = GetListFields();

                string sStatement = "";
                string sDeclarations = "";
                // This statement selects a folder by its own id, given as @i_FolderGuid, within
                // the site and list.
                CDirectAccessQuery.GetSubFolderbyId(out sStatement, out sDeclarations);
    
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                System.Data.SqlClient.SqlParameter oStatementParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@statement", System.Data.SqlDbType.NVarChar);
                oStatementParam.Value = sStatement;
                cmd.Parameters.Add(oStatementParam);

                System.Data.SqlClient.SqlParameter oDeclarationsParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@Declarations", System.Data.SqlDbType.NVarChar);
                oDeclarationsParam.Value = sDeclarations;
                cmd.Parameters.Add(oDeclarationsParam);

                System.Data.SqlClient.SqlParameter oSiteGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                oSiteGuidParam.Value = m_gSiteGuid;
                cmd.Parameters.Add(oSiteGuidParam);

                System.Data.SqlClient.SqlParameter oListGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier);
                oListGuidParam.Value = m_gListGuid;
                cmd.Parameters.Add(oListGuidParam);

                System.Data.SqlClient.SqlParameter oFolderGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_FolderGuid", System.Data.SqlDbType.UniqueIdentifier);
                // The caller's GUID is bound as a typed parameter; Guid.Empty is passed as it is
                // and simply matches no row.
                oFolderGuidParam.Value = gFolderGuid;
                cmd.Parameters.Add(oFolderGuidParam);

                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if (cDB.runCommand(cmd,ref resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return false;
                }

                // A GUID that matches no folder of this list gives zero rows and therefore false.
                int nCountRows = resQuery.Tables[0].Rows.Count;
                if (nCountRows != 1)
                {
                    m_sError = "Query [" + sStatement + "] returned invalid [" + nCountRows + "] no of rows.";
                    return false;
                }

                DataRow dr = resQuery.Tables[0].Rows[0];
                bool bIsHasUniquePerm = false;
                
                // Scope comparison by GUID text, as in the other folder builders.
                if (m_gScopeId.ToString() != dr["ScopeId"].ToString())
                    bIsHasUniquePerm = true;
                else
                    bIsHasUniquePerm = false;

                oCvSPFolder = new CvSPFolder(
                    m_gSiteGuid,
                    m_gWebGuid,
                    m_gListGuid.ToString(),
                    m_sContentDB,
                    new Guid(dr["Id"].ToString()),
                    dr["DirName"].ToString(),
                    dr["LeafName"].ToString(),
                    dr["DoclibRowId"].ToString(),
                    dr["Version"].ToString(),
                    (int)dr["UIVersion"],
                    Convert.ToDateTime(dr["TimeLastModified"].ToString()),
                    Convert.ToInt16(dr["SetupPathVersion"].ToString()),
                    dr["SetupPath"].ToString(),
                    dr["SetupPathUser"].ToString(),
                    dr["VirusVendorID"].ToString(),
                    dr["VirusStatus"].ToString(),
                    dr["VirusInfo"].ToString(),
                    dr["WelcomePageUrl"].ToString(),
                    dr["WelcomePageParameters"].ToString(),
                    (bool)dr["IsCurrentVersion"],
                    Convert.ToInt16(dr["Level"].ToString()),
                    new Guid(dr["ParentId"].ToString()),
                    new Guid(dr["ScopeId"].ToString()),
                    (int)dr["ItemChildCount"],//nItemChildCount,
                    (int)dr["FolderChildCount"],//nFolderChildCount,
                    bIsHasUniquePerm
                    );

                // The folder is linked to this list and shares its field list and variable-column
                // collection.
                oCvSPFolder.m_ParentList = this;
                oCvSPFolder.m_sVariableFields = m_sVariableFields;
                oCvSPFolder.m_Fields = m_ListFields;

                return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }
				
        /// <summary>
        /// Returns the folders directly under the list's root folder. A query with no rows is a
        /// success that leaves the out list null, not empty, so callers must check for null. Field
        /// definitions are not loaded here: call GetListFields first if the folders need them,
        /// since this passes on the cached list, which is null if never loaded.
        /// </summary>
        public bool GetListSubFolders(out List<CvSPFolder> listCvSPFolder)
        {
            // Cleared so that a false return carries only this call's message.
            m_sError = "";
            listCvSPFolder = null;

            DataSet resQuery = null;
            try
            {
                // The column list comes from CDirectAccessQuery; the filters keep folder rows
                // (Type = 1) that are direct children of the root, have a non-zero DoclibRowId and
                // are not marked deleted.
                string sQuery = "SELECT " + CDirectAccessQuery.sQueryGetListSubFolders +
                            " from [" + m_sContentDB + "].dbo.Alldocs where ListId = '" +
                            m_gListGuid.ToString() + "' and ParentId = '" + m_gRootFolder.ToString() +
                            "' and Type = 1 and DoclibRowId <> 0 and DeleteTransactionId = ''";

        CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
        if (cDB.runQueryWithResults(sQuery,out resQuery) == false)
        {
          m_sError = cDB.getErrorString();
          return false;
        }

        int nCountRows = resQuery.Tables[0].Rows.Count;
        // No child folders: success with the out list still null.
        if (nCountRows == 0)
          return true;
                    
        // Capacity is set to the row count since each row yields exactly one folder.
        listCvSPFolder = new List<CvSPFolder>(nCountRows);
        CvSPFolder oCvSPFolder = null;
        bool bIsHasUniquePerm = false;

        DataRow dr = null;
        for (int i = 0; i < nCountRows; i++)
        {
            dr = resQuery.Tables[0].Rows[i];
            // The flag is recomputed for each row, so one folder's unique permissions never carry
            // over to the next.
            if (m_gScopeId.ToString() != dr["ScopeId"].ToString())
                bIsHasUniquePerm = true;
            else
                bIsHasUniquePerm = false;

          // Folder values are read from the row in the same order as the other folder builders
          // use.
          oCvSPFolder = new CvSPFolder(
              m_gSiteGuid,
              m_gWebGuid,
              m_gListGuid.ToString(),
              m_sContentDB,
              new Guid(dr["Id"].ToString()),
              dr["DirName"].ToString(),
              dr["LeafName"].ToString(),
              dr["DoclibRowId"].ToString(),
              dr["Version"].ToString(),
              (int)dr["UIVersion"],
              Convert.ToDateTime(dr["TimeLastModified"].ToString()),
              Convert.ToInt16(dr["SetupPathVersion"].ToString()),
              dr["SetupPath"].ToString(),
              dr["SetupPathUser"].ToString(),
              dr["VirusVendorID"].ToString(),
              dr["VirusStatus"].ToString(),
              dr["VirusInfo"].ToString(),
              dr["WelcomePageUrl"].ToString(),
              dr["WelcomePageParameters"].ToString(),
              (bool)dr["IsCurrentVersion"],
              Convert.ToInt16(dr["Level"].ToString()),
              new Guid(dr["ParentId"].ToString()),
              new Guid(dr["ScopeId"].ToString()),
              (int)dr["ItemChildCount"],//nItemChildCount,
              (int)dr["FolderChildCount"],//nFolderChildCount,
              bIsHasUniquePerm);

                    // Each folder gets the back-link and the shared references held by this list
                    // at that moment.
                    oCvSPFolder.m_ParentList = this;
                    oCvSPFolder.m_sVariableFields = m_sVariableFields;
                    oCvSPFolder.m_Fields = m_ListFields;

                    listCvSPFolder.Add(oCvSPFolder);                    
                }

                return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }

        /// <summary>
        /// Fetches one list item by its document GUID through a generated statement. The single
        /// result row carries both the document columns and the item's user-data columns, so it is
        /// passed both to the constructor and to SetAllUserData and then SetFieldValue.
        /// </summary>
        public CvSPListItem GetListItem(Guid gID)
        {
            DataSet resQuery = null;

            m_sError = "";

            try
            {
                // The order matters here: parsing the fields fills m_sVariableFields, which the
                // next call uses to build the statement, so the statement can select the variable
                // columns only after this has run.
                if (m_ListFields == null)
                    m_ListFields = GetListFields();

                string sStatement = "";
                string sDeclarations = "";
                // The statement builder receives the variable-column collection; with fields
                // already cached no new names are added.
                CDirectAccessQuery.GetListItemByGuid(m_sVariableFields,out sStatement, out sDeclarations);

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                System.Data.SqlClient.SqlParameter oStatementParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@statement", System.Data.SqlDbType.NVarChar);
                oStatementParam.Value = sStatement;
                cmd.Parameters.Add(oStatementParam);

                System.Data.SqlClient.SqlParameter oDeclarationsParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@Declarations", System.Data.SqlDbType.NVarChar);
                oDeclarationsParam.Value = sDeclarations;
                cmd.Parameters.Add(oDeclarationsParam);

                System.Data.SqlClient.SqlParameter oSiteGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                oSiteGuidParam.Value = m_gSiteGuid;
                cmd.Parameters.Add(oSiteGuidParam);

                System.Data.SqlClient.SqlParameter oListGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier);
                oListGuidParam.Value = m_gListGuid;
                cmd.Parameters.Add(oListGuidParam);

                System.Data.SqlClient.SqlParameter oItemGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_ItemGuid", System.Data.SqlDbType.UniqueIdentifier);
                // The GUID given by the caller is bound as the item id; it is also reused below as
                // the item's id rather than read back from the row.
                oItemGuidParam.Value = gID;
                cmd.Parameters.Add(oItemGuidParam);

                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if (cDB.runCommand(cmd,ref resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return null;
                }

                                
                // Exactly one row is required; the message quotes the generated statement.
                int nCountRows = resQuery.Tables[0].Rows.Count;
                if (nCountRows != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + sStatement + "].";
                    return null;
                }

                CvSPListItem oCvSPListItem = null;
                bool bIsHasUniquePerm = false;
                
                // An item whose ScopeId differs from the list's is marked as having unique
                // permissions.
                if (m_gScopeId.ToString() != resQuery.Tables[0].Rows[0]["ScopeId"].ToString())
                    bIsHasUniquePerm = true;
                else
                    bIsHasUniquePerm = false;

                // Passed columns include Size, DocFlags and the version strings from the document
                // row; the last argument is zero, and the casts require UIVersion to be int and
                // IsCurrentVersion to be bit.
                oCvSPListItem = new CvSPListItem(
                    m_gSiteGuid,
                    m_gWebGuid,
                    m_gListGuid,
                    m_sContentDB,
                    gID,
                    resQuery.Tables[0].Rows[0]["DirName"].ToString(),
                    resQuery.Tables[0].Rows[0]["LeafName"].ToString(),
                    resQuery.Tables[0].Rows[0]["DoclibRowId"].ToString(),
                    resQuery.Tables[0].Rows[0]["Size"].ToString(),
                    (int)resQuery.Tables[0].Rows[0]["UIVersion"],
                    resQuery.Tables[0].Rows[0]["DocFlags"].ToString(),
                    Convert.ToDateTime(resQuery.Tables[0].Rows[0]["TimeLastModified"].ToString()),
                    Convert.ToInt16(resQuery.Tables[0].Rows[0]["SetupPathVersion"].ToString()),
                    resQuery.Tables[0].Rows[0]["SetupPath"].ToString(),
                    resQuery.Tables[0].Rows[0]["SetupPathUser"].ToString(),
                    resQuery.Tables[0].Rows[0]["VirusVendorID"].ToString(),
                    resQuery.Tables[0].Rows[0]["VirusStatus"].ToString(),
                    resQuery.Tables[0].Rows[0]["VirusInfo"].ToString(),
                    resQuery.Tables[0].Rows[0]["WelcomePageUrl"].ToString(),
                    resQuery.Tables[0].Rows[0]["WelcomePageParameters"].ToString(),
                    (bool)resQuery.Tables[0].Rows[0]["IsCurrentVersion"],
                    Convert.ToInt16(resQuery.Tables[0].Rows[0]["Level"].ToString()),
                    resQuery.Tables[0].Rows[0]["CheckinComment"].ToString(),
                    resQuery.Tables[0].Rows[0]["UIVersionString"].ToString(),
                    new Guid(resQuery.Tables[0].Rows[0]["ParentId"].ToString()),
                    new Guid(resQuery.Tables[0].Rows[0]["ScopeId"].ToString()),
                    bIsHasUniquePerm,
                    resQuery.Tables[0].Rows[0]["Extension"].ToString(),
                    resQuery.Tables[0].Rows[0]["ExtensionForFile"].ToString(),
                    0
                    );
                // Back-link to this list and the shared variable-column collection are attached
                // before the user data is set.
                oCvSPListItem.m_ParentList = this;
                oCvSPListItem.m_sVariableFields = m_sVariableFields;

                if (oCvSPListItem.m_s_nSize.Length == 0 || Convert.ToInt32(oCvSPListItem.m_s_nSize) == 0)
                {
                    string sGetSize = resQuery.Tables[0].Rows[0]["tp_Size"].ToString();
                }
                else
                {
                    string sGetProp = oCvSPListItem.m_s_nSize;
                }
                

                // User data comes from the tp_ columns of the same row; here the directory and
                // leaf name are taken from the item's own DirName and LeafName, and tp_Size is
                // passed as read, whereas the name-based overload reads tp_DirName and tp_LeafName
                // and picks the size.
                oCvSPListItem.SetAllUserData(
                    (int)resQuery.Tables[0].Rows[0]["tp_RowOrdinal"],
                    resQuery.Tables[0].Rows[0]["tp_Author"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_Editor"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_Modified"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_Created"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_Ordering"].ToString(),
                    (bool)resQuery.Tables[0].Rows[0]["tp_HasAttachment"],
                    (int)resQuery.Tables[0].Rows[0]["tp_ModerationStatus"],
                    (bool)resQuery.Tables[0].Rows[0]["tp_IsCurrent"],
                    resQuery.Tables[0].Rows[0]["tp_ItemOrder"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_InstanceID"].ToString(),
                    new Guid(resQuery.Tables[0].Rows[0]["tp_GUID"].ToString()),
                    resQuery.Tables[0].Rows[0]["tp_CopySource"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_HasCopyDestinations"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_Size"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_WorkFlowVersion"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_WorkFlowInstanceID"].ToString(),
                    oCvSPListItem.m_sDirName,
                    oCvSPListItem.m_sLeafName,
                    resQuery.Tables[0].Rows[0]["tp_ContentType"].ToString(),
                    Convert.ToInt16(resQuery.Tables[0].Rows[0]["tp_Level"].ToString()),
                    (bool)resQuery.Tables[0].Rows[0]["tp_IsCurrentVersion"],
                    (int)resQuery.Tables[0].Rows[0]["tp_UIVersion"],
                    (int)resQuery.Tables[0].Rows[0]["tp_CalculatedVersion"],
                    resQuery.Tables[0].Rows[0]["tp_UIVersionString"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_DraftOwnerId"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_CheckoutUserId"].ToString()
                    );

                // The field list is attached and then the whole row is handed to SetFieldValue, so
                // the variable columns selected through m_sVariableFields are present in the row
                // it receives.
                oCvSPListItem.m_Fields = m_ListFields;
                oCvSPListItem.SetFieldValue(resQuery.Tables[0].Rows[0]);

                return oCvSPListItem;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }

        /// <summary>
        /// Used to return the Item from the source.
        /// sFileName should be of the format [[[/{of root folder url}]/subdir]../]{filename}
        /// Slash has to be after root folder url.
        /// If not given, filename should be {filename}
        /// </summary>
        /// <param name="sFileName">String for file name.</param>
        /// <returns>File object.</returns>
        public CvSPListItem GetListItem(string sFileName)
        {
            // Looks up a file first in Alldocs by directory and leaf name, then its current
            // user-data row by list id and DoclibRowId, and merges both into one CvSPListItem.
            DataSet resQuery = null;

            m_sError = "";
            try
            {
                // Fields are parsed before the item is built so they can be attached at the end.
                if (m_ListFields == null)
                    m_ListFields = GetListFields();

                // With a '/' the text before the last one is the directory: "Shared
                // Documents/sub/a.txt" gives "Shared Documents/sub". Without one, the root
                // folder's DirName, '/', and LeafName are used, with leading slashes trimmed:
                // DirName "sites/hr" and LeafName "Shared Documents" give "sites/hr/Shared
                // Documents". GetListAsFolder runs first in that expression, so m_ListAsFolder is
                // set when read.
                string sDirName = sFileName.LastIndexOf("/") > -1 ? sFileName.Substring(0, sFileName.LastIndexOf("/")) : (GetListAsFolder().m_sDirName + "/" + m_ListAsFolder.m_sLeafName).TrimStart('/');
                // The leaf is the text after the last '/', or the whole name when there is none,
                // since LastIndexOf returns -1 and Substring(0) keeps everything.
                string sLeafName = sFileName.Substring(sFileName.LastIndexOf("/") + 1);
                
                // Unlike most queries here this one is plain parameterized text; it keeps file
                // rows (Type = 0) with a DoclibRowId, not marked deleted, and DirName must match
                // the computed value exactly.
                string sQuery = "SELECT * from [" + m_sContentDB + "].dbo.Alldocs where ListId = @i_ListGuid" +
                            " and DirName = @i_DirName and LeafName = @i_LeafName" +
                            " and DoclibRowId <> '' and Type = 0 and DeleteTransactionId = '' ";

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sQuery;

                System.Data.SqlClient.SqlParameter oListGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier);
                oListGuidParam.Value = m_gListGuid;
                cmd.Parameters.Add(oListGuidParam);

                System.Data.SqlClient.SqlParameter oDirnameParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_DirName", System.Data.SqlDbType.NVarChar);
                oDirnameParam.Value = sDirName;
                cmd.Parameters.Add(oDirnameParam);

                System.Data.SqlClient.SqlParameter oLeafnameParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_LeafName", System.Data.SqlDbType.NVarChar);
                oLeafnameParam.Value = sLeafName;
                cmd.Parameters.Add(oLeafnameParam);

                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if (cDB.runCommand(cmd,ref resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return null;
                }

                // The file must match exactly one document row.
                if (resQuery.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + sQuery + "].";
                    return null;
                }

                CvSPListItem oCvSPListItem = null;
                bool bIsHasUniquePerm = false;
                if (m_gScopeId.ToString() != resQuery.Tables[0].Rows[0]["ScopeId"].ToString())
                    bIsHasUniquePerm = true;
                else
                    bIsHasUniquePerm = false;

                // Here the item id is read from the row's Id column, and IsCurrentVersion goes
                // through Convert.ToBoolean on its text, so "True" or "False" text is accepted.
                oCvSPListItem = new CvSPListItem(
                    m_gSiteGuid,
                    m_gWebGuid,
                    m_gListGuid,
                    m_sContentDB,
                    new Guid(resQuery.Tables[0].Rows[0]["Id"].ToString()),
                    resQuery.Tables[0].Rows[0]["DirName"].ToString(),
                    resQuery.Tables[0].Rows[0]["LeafName"].ToString(),
                    resQuery.Tables[0].Rows[0]["DoclibRowId"].ToString(),
                    resQuery.Tables[0].Rows[0]["Size"].ToString(),
                    (int)resQuery.Tables[0].Rows[0]["UIVersion"],
                    resQuery.Tables[0].Rows[0]["DocFlags"].ToString(),
                    Convert.ToDateTime(resQuery.Tables[0].Rows[0]["TimeLastModified"].ToString()),
                    Convert.ToInt16(resQuery.Tables[0].Rows[0]["SetupPathVersion"].ToString()),
                    resQuery.Tables[0].Rows[0]["SetupPath"].ToString(),
                    resQuery.Tables[0].Rows[0]["SetupPathUser"].ToString(),
                    resQuery.Tables[0].Rows[0]["VirusVendorID"].ToString(),
                    resQuery.Tables[0].Rows[0]["VirusStatus"].ToString(),
                    resQuery.Tables[0].Rows[0]["VirusInfo"].ToString(),
                    resQuery.Tables[0].Rows[0]["WelcomePageUrl"].ToString(),
                    resQuery.Tables[0].Rows[0]["WelcomePageParameters"].ToString(),
                    Convert.ToBoolean(resQuery.Tables[0].Rows[0]["IsCurrentVersion"].ToString()),
                    Convert.ToInt16(resQuery.Tables[0].Rows[0]["Level"].ToString()),
                    resQuery.Tables[0].Rows[0]["CheckinComment"].ToString(),
                    resQuery.Tables[0].Rows[0]["UIVersionString"].ToString(),
                    new Guid(resQuery.Tables[0].Rows[0]["ParentId"].ToString()),
                    new Guid(resQuery.Tables[0].Rows[0]["ScopeId"].ToString()),
                    bIsHasUniquePerm,
                    resQuery.Tables[0].Rows[0]["Extension"].ToString(),
                    resQuery.Tables[0].Rows[0]["ExtensionForFile"].ToString(),
                    0);
                oCvSPListItem.m_ParentList = this;
                oCvSPListItem.m_sVariableFields = m_sVariableFields;

                // Second lookup: the current, non-deleted user-data row whose tp_ID equals the
                // document's DoclibRowId within this list.
                sQuery = "select * from [" + m_sContentDB + "].dbo.AllUserData where tp_ListId = '" +
                m_gListGuid.ToString() + "' and tp_ID = " + oCvSPListItem.m_s_nDoclibRowId.ToString() + " and tp_IsCurrent = 1 and tp_DeleteTransactionId = 0";
                // The variable is reused for the second result; the finally block disposes
                // whatever DataSet it holds on exit.
                resQuery = null;
                if (cDB.runQueryWithResults(sQuery,out resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return null;
                }


                // Exactly one current user-data row is required for the file.
                if (resQuery.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + sQuery + "].";
                    return null;
                }

                // The document's own size is preferred; only the exact text "0" switches to
                // tp_Size, so a document Size of "0" with tp_Size "2048" gives "2048", while an
                // empty Size is kept as it is.
                string sSize = "";

                if (oCvSPListItem.m_s_nSize != "0")
                    sSize = oCvSPListItem.m_s_nSize;
                else
                    sSize = resQuery.Tables[0].Rows[0]["tp_Size"].ToString();

                // Unlike the GUID overload, directory and leaf names come from the user-data row's
                // tp_DirName and tp_LeafName, and the chosen size replaces tp_Size.
                oCvSPListItem.SetAllUserData(
                    (int)resQuery.Tables[0].Rows[0]["tp_RowOrdinal"],
                    resQuery.Tables[0].Rows[0]["tp_Author"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_Editor"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_Modified"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_Created"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_Ordering"].ToString(),
                    (bool)resQuery.Tables[0].Rows[0]["tp_HasAttachment"],
                    (int)resQuery.Tables[0].Rows[0]["tp_ModerationStatus"],
                    (bool)resQuery.Tables[0].Rows[0]["tp_IsCurrent"],
                    resQuery.Tables[0].Rows[0]["tp_ItemOrder"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_InstanceID"].ToString(),
                    new Guid(resQuery.Tables[0].Rows[0]["tp_GUID"].ToString()),
                    resQuery.Tables[0].Rows[0]["tp_CopySource"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_HasCopyDestinations"].ToString(),
                    sSize,
                    resQuery.Tables[0].Rows[0]["tp_WorkFlowVersion"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_WorkFlowInstanceID"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_DirName"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_LeafName"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_ContentType"].ToString(),
                    Convert.ToInt16(resQuery.Tables[0].Rows[0]["tp_Level"].ToString()),
                    (bool)resQuery.Tables[0].Rows[0]["tp_IsCurrentVersion"],
                    (int)resQuery.Tables[0].Rows[0]["tp_UIVersion"],
                    (int)resQuery.Tables[0].Rows[0]["tp_CalculatedVersion"],
                    resQuery.Tables[0].Rows[0]["tp_UIVersionString"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_DraftOwnerId"].ToString(),
                    resQuery.Tables[0].Rows[0]["tp_CheckoutUserId"].ToString()
                    );

                // The field list is attached before the user-data row is passed to SetFieldValue.
                oCvSPListItem.m_Fields = m_ListFields;
                oCvSPListItem.SetFieldValue(resQuery.Tables[0].Rows[0]);

                return oCvSPListItem;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }
        /// <summary>
        /// Lists the files directly in the list's root (Type = 0, Level = 1, ParentId equal to the
        /// root folder). The items are built from document columns only: no user data, field list
        /// or parent link is set on them. No rows gives true with a null list, and m_sError is not
        /// cleared on entry.
        /// </summary>
        public bool GetListItems(out List<CvSPListItem> listCvSPListItem)
        {
            listCvSPListItem = null;
            try
            {
                DataSet resQuery = null;
                string sQuery = "SELECT * from [" + m_sContentDB + "].dbo.Alldocs where ListId = '" +
                m_gListGuid.ToString() + "' and ParentId = '" + m_gRootFolder.ToString() +
                "' and Type = 0 and Level = 1 and DoclibRowId <> '' and DeleteTransactionId = '' ";

                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if (cDB.runQueryWithResults(sQuery,out resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return false;
                }

                int nCountRows = resQuery.Tables[0].Rows.Count;
                // Empty root: success with the out list left null.
                if (nCountRows == 0)
                    return true;

                listCvSPListItem = new List<CvSPListItem>(nCountRows);

                CvSPListItem oCvSPListItem = null;
                
                foreach(DataRow dr in resQuery.Tables[0].Rows)
                {
                    // Declared inside the loop, so each item starts with a fresh flag before the
                    // scope comparison.
                    bool bIsHasUniquePerm = false;
                    if (m_gScopeId.ToString() != dr["ScopeId"].ToString())
                        bIsHasUniquePerm = true;
                    else
                        bIsHasUniquePerm = false;

                    // Same constructor shape as the single-item lookups, with IsCurrentVersion
                    // cast directly to bool, so that column must hold bit values here.
                    oCvSPListItem = new CvSPListItem(
                        m_gSiteGuid,
                        m_gWebGuid,
                        m_gListGuid,
                        m_sContentDB,
                        new Guid(dr["Id"].ToString()),
                        dr["DirName"].ToString(),
                        dr["LeafName"].ToString(),
                        dr["DoclibRowId"].ToString(),
                        dr["Size"].ToString(),
                        (int)dr["UIVersion"],
                        dr["DocFlags"].ToString(),
                        Convert.ToDateTime(dr["TimeLastModified"].ToString()),
                        Convert.ToInt16(dr["SetupPathVersion"].ToString()),
                        dr["SetupPath"].ToString(),
                        dr["SetupPathUser"].ToString(),
                        dr["VirusVendorID"].ToString(),
                        dr["VirusStatus"].ToString(),
                        dr["VirusInfo"].ToString(),
                        dr["WelcomePageUrl"].ToString(),
                        dr["WelcomePageParameters"].ToString(),
                        (bool)dr["IsCurrentVersion"],
                        Convert.ToInt16(dr["Level"].ToString()),
                        dr["CheckinComment"].ToString(),
                        dr["UIVersionString"].ToString(),
                        new Guid(dr["ParentId"].ToString()),
                        new Guid(dr["ScopeId"].ToString()),
                        bIsHasUniquePerm,
                        dr["Extension"].ToString(),
                        dr["ExtensionForFile"].ToString(),
                        0);

                    // Only the variable-column collection is shared with each item; it is the same
                    // object this list holds.
                    oCvSPListItem.m_sVariableFields = m_sVariableFields;

                    listCvSPListItem.Add(oCvSPListItem);
                }

                return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
        }

        public bool GetAllerts(out List<CvSPAlert> listCvSPAlerts)
        {
            listCvSPAlerts = null;
            return true;
        }

        public bool GetListProperties(CvSPSite oCvSPSite, CvSPWeb oCvSPWeb, out string sXmlListProperties)
        {
            sXmlListProperties = null;
            
            return true;
        }

        #region Get List and field Properties

        /// <summary>
        /// Copies the common attributes of one Field or FieldRef element into newField, then reads
        /// the Default and DefaultFormula child elements. Attributes are handled in document order,
        /// so when both ColName and Type appear, whichever comes later decides sType. Each
        /// attribute is converted inside its own try block, so one bad value skips only that
        /// attribute.
        /// </summary>
        private void GetBasicPropertiesOfField(ref CvSPField newField, XmlNode childNode)
        {
            // FieldRef elements reference a field instead of defining it; the flag drives the
            // StaticName fallback at the end of this method.
            if (childNode.Name == "FieldRef")
                newField.bIsRefField = true;
            else
                newField.bIsRefField = false;

            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch (aAttr.Name)
                    {
                        case "Name":
                            if(newField.bIsRefField)
                            {
                                if(newField.sName =="ContentTypeId")
                                {
                                    newField.sDisplayName = "Content Type Id";
                                    newField.DataType = CvSPDataType.DT_BYTEARRAY;
                                    newField.sType = "ContentTypeId";
                                    newField.sColumnName = "tp_ContentTypeId";
                                    m_sVariableFields.Add(newField.sColumnName);
                                }
                                if(newField.sName =="FileLeafRef")
                                {
                                    newField.DataType = CvSPDataType.DT_TEXT;
                                    newField.sColumnName  = "tp_LeafName";
                                    m_sVariableFields.Add(newField.sColumnName);
                                }
                            }
                            newField.sName = aAttr.Value;
                            break;
                        case "DisplayName":
                            newField.sDisplayName = aAttr.Value;
                            break;
                        case "StaticName":
                            newField.sStaticName = aAttr.Value;
                            break;
                        case "ColName":
                            newField.sColumnName = aAttr.Value;
                            // Each ColName is appended to m_sVariableFields without checking for
                            // duplicates; a StringCollection keeps repeated names.
                            m_sVariableFields.Add(newField.sColumnName);
                            // The SQL column name decides the data type. For DT_TEXT, DT_DATETIME,
                            // DT_INT, DT_SHORT, DT_BOOLEAN and DT_GUID, the switch below
                            // overwrites any sType taken from a "Type" attribute read earlier,
                            // except that lookup, user and calculated types already read are kept.
                            // A "Type" attribute that comes after ColName overwrites this switch's
                            // result instead, so attribute order in the XML affects the final
                            // type.
                            newField.DataType = CvSPListItem.CheckAndReturnDataType(newField.sColumnName);
                            if (newField.sType == "Lookup" || newField.sType == "LookupMulti" || newField.sType == "User" || newField.sType == "UserMulti" || newField.sType == "Calculated")
                                break;
                            switch(newField.DataType)
                            {
                                case CvSPDataType.DT_TEXT:
                                    // An audience field stored in a text column is typed
                                    // "TargetTo"; any other text-column field becomes "Note".
                                    if (newField.sStaticName == "Target_x0020_Audiences")//For Audience field, it comes as "VarTextN"
                                        newField.sType = "TargetTo";
                                    else
                                        newField.sType = "Note";
                                break;
                                case CvSPDataType.DT_DATETIME:
                                    newField.sType = "DateTime";
                                    break;
                                case CvSPDataType.DT_INT:
                                    newField.sType = "Integer";
                                    break;
                                case CvSPDataType.DT_FLOAT:
                                    // Float columns become "Number" unless a Type attribute read
                                    // earlier said "Currency", so currency fields keep their
                                    // specific handler.
                                    if (newField.sType != "Currency")
                                        newField.sType = "Number";
                                    break;
                                case CvSPDataType.DT_SHORT:
                                    newField.sType = "Counter";
                                    break;
                                case CvSPDataType.DT_VARCHAR:
                                    // Varchar columns hold Text, Choice and MultiChoice fields
                                    // alike, so an earlier Choice or MultiChoice type is kept and
                                    // anything else becomes "Text".
                                    if (newField.sType != "Choice" && newField.sType != "MultiChoice")
                                        newField.sType = "Text";//Type could be several types like Text,Choice,Multichoice with same datatype..
                                    break;
                                case CvSPDataType.DT_BOOLEAN:
                                    newField.sType = "Boolean";
                                    break;
                                case CvSPDataType.DT_GUID:
                                    newField.sType = "Guid";
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case "Description":
                            newField.sDescription = aAttr.Value;
                            break;
                        case "Type":
                            newField.sType = aAttr.Value;//This is not giving the accurate info. Data type in sql is giving more accurate the type.
                            //But if giving empty type, taking type from data type in sql.
                            break;
                        // Only the exact texts "TRUE" and "FALSE" change the flag; any other
                        // value, such as "true", leaves it as it was.
                        case "Required":
                            if (aAttr.Value == "FALSE")
                                newField.bRequired = false;
                            if (aAttr.Value == "TRUE")
                                newField.bRequired = true;
                            break;
                        // Kept as text; no numeric conversion is done.
                        case "RowOrdinal":
                            newField.sRowOrdinal = aAttr.Value;
                            break;
                        // Same exact-text rule as Required: "TRUE" sets the flag, "FALSE" clears
                        // it, other values change nothing.
                        case "ReadOnly":
                            if (aAttr.Value == "TRUE")
                                newField.bReadOnly = true;
                            if (aAttr.Value == "FALSE")
                                newField.bReadOnly = false;
                            break; 
                        default:
                            break;
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }

            // Default and DefaultFormula are read as element text, so any markup inside them is
            // flattened to text.
            foreach(XmlNode aChildNode in childNode.ChildNodes)
            {
                switch(aChildNode.Name)
                {
                    case "Default":
                        newField.sDefault = aChildNode.InnerText;
                        break;
                    case "DefaultFormula":
                        newField.sDefaultFormula = aChildNode.InnerText;
                        break;
                }
            }

            // A FieldRef without a StaticName attribute takes its Name as both StaticName and
            // DisplayName, which lets GetField find it by that name.
            if (newField.bIsRefField == true && newField.sStaticName == null)
            {
                if (newField.sName != "" || newField.sName != null)
                {
                    newField.sStaticName = newField.sName;
                    newField.sDisplayName = newField.sName;
                }
            }
        }

        /// <summary>
        /// Reads the maximum length for Text fields; a value that is not an integer is skipped and
        /// nMaxLength keeps its prior value.
        /// </summary>
        private void GetTextFieldProperties(ref CvSPFieldText textField, XmlNode childNode)
        {
            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch(aAttr.Name)
                    {
                        case "MaxLength":
                            textField.nMaxLength = Convert.ToInt32(aAttr.Value);
                            break;
                        default:
                            break;
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }
        }

        /// <summary>
        /// Reads Note-specific attributes. Any RichText, RichTextMode or AppendOnly attribute marks
        /// the field as multi-line whatever its value; the boolean and mode values change only on
        /// the exact texts tested.
        /// </summary>
        private void GetNoteFieldProperties(ref CvSPFieldNote noteField, XmlNode childNode)
        {
            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch(aAttr.Name)
                    {
                        case "NumLines":
                            noteField.nNumLines = Convert.ToInt32(aAttr.Value);
                            break;
                        case "RichText":
                            noteField.bMultiLineField = true;
                            if (aAttr.Value == "FALSE")
                                noteField.bIsRichText = false;
                            if (aAttr.Value == "TRUE")
                                noteField.bIsRichText = true;
                            break;
                        case "RichTextMode":
                            noteField.bMultiLineField = true;
                            // Only "Compatible" and "FullHtml" change the mode; any other text
                            // leaves cvRichTextMode as it was.
                            if (aAttr.Value == "Compatible")
                                noteField.cvRichTextMode = RichTextMode.Compatible;
                            if (aAttr.Value == "FullHtml")
                                noteField.cvRichTextMode = RichTextMode.FullHtml;
                            break;
                        case "AppendOnly":
                            noteField.bMultiLineField = true;
                            if (aAttr.Value == "FALSE")
                            { 
                                noteField.bAppendOnly = false;
                            }
                            if (aAttr.Value == "TRUE")
                                noteField.bAppendOnly = true;
                            break;
                        case "UnlimitedLengthInDocumentLibrary":
                            if (aAttr.Value == "TRUE")
                                noteField.bUnlimitedLengthInDocumentLibrary = true;
                            if (aAttr.Value == "FALSE")
                                noteField.bUnlimitedLengthInDocumentLibrary = false;
                            break;
                        case "Sortable":
                            if (aAttr.Value == "FALSE")
                                noteField.bSortable = false;
                            if (aAttr.Value == "TRUE")
                                noteField.bSortable = true;
                            break;
                        default:
                            break;
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }
        }

        /// <summary>
        /// Reads the Format and FillInChoice attributes, then the choice values from the CHOICES
        /// child.
        /// </summary>
        private void GetChoiceFieldProperties(ref CvSPFieldChoice choiceField, XmlNode childNode)
        {
            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch(aAttr.Name)
                    {
                        case "Format":
                            choiceField.sFormat = aAttr.Value;
                            break;
                        case "FillInChoice":
                            if (aAttr.Value == "FALSE")
                            {
                                choiceField.bFillInChoice = false;
                            }
                            if (aAttr.Value == "TRUE")
                            {
                                choiceField.bFillInChoice = true;
                            }
                            break;
                        default:
                            break; 
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }

            //CHOICES will contain childnodes having CHOICE content
            foreach(XmlNode aChildNode in childNode.ChildNodes)
            {
                switch (aChildNode.Name)
                {
                    case "CHOICES":
                        {
                            // A new collection is created for each CHOICES element, so a second
                            // CHOICES element would replace the first one's values.
                            choiceField.Choices = new StringCollection();
                            foreach(XmlNode aChoiceNode in aChildNode.ChildNodes)
                            {
                                // Only CHOICE children are collected, using their text; other
                                // children, comments included, are ignored.
                                if(aChoiceNode.Name == "CHOICE")
                                {
                                    choiceField.Choices.Add(aChoiceNode.InnerText);
                                }
                            }
                            break;
                        }
                }
            }
        }

        private void GetNumberFieldProperties(ref CvSPFieldNumber numberField, XmlNode childNode)
        {
            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch(aAttr.Name)
                    {
                        case "Min":
                            numberField.dMin = Convert.ToDouble(aAttr.Value);
                            break;
                        case "Max":
                            numberField.dMax = Convert.ToDouble(aAttr.Value);
                            break;
                        case "Percentage":
                            if(aAttr.Value == "FALSE")
                                numberField.bPercentage = false;
                            if(aAttr.Value == "TRUE")
                                numberField.bPercentage = true;
                            break;
                        case "Decimals":
                            numberField.nDecimals = Convert.ToInt32(aAttr.Value);
                            break;
                        default:
                            break;
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }
        }

        /// <summary>
        /// Same parsing as Number fields, plus the locale id used for the currency format; each
        /// unparsable value is skipped on its own.
        /// </summary>
        private void GetCurrencyFieldProperties(ref CvSPFieldCurrency currencyField, XmlNode childNode)
        {
            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch(aAttr.Name)
                    {
                        case "Min":
                            currencyField.dMin = Convert.ToDouble(aAttr.Value);
                            break;
                        case "Max":
                            currencyField.dMax = Convert.ToDouble(aAttr.Value);
                            break;
                        case "Decimals":
                            currencyField.nDecimals = Convert.ToInt32(aAttr.Value);
                            break;
                        case "LCID":
                            currencyField.nLCID = Convert.ToInt32(aAttr.Value);
                            break;
                        default:
                            break;
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }
        }

        /// <summary>
        /// Only the Format attribute is read for DateTime fields.
        /// </summary>
        private void GetDateTimeFieldProperties(ref CvSPFieldDateTime datetimeField, XmlNode childNode)
        {
            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch(aAttr.Name)
                    {
                        case "Format":
                            datetimeField.sFormat = aAttr.Value;
                            break;
                        default:
                            break;
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }
        }

        /// <summary>
        /// Reads the calculated field's format, percentage, decimals, locale and result type, then
        /// the Formula and FieldRefs children.
        /// </summary>
        private void GetCalculatedField(ref CvSPFieldCalculated calculatedField, XmlNode childNode)
        {
            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch(aAttr.Name)
                    {
                        case "Format":
                            calculatedField.sFormat = aAttr.Value;
                            break;
                        case "Percentage": 
                            if(aAttr.Value == "TRUE")
                                calculatedField.bPercentage = true;
                            if(aAttr.Value == "FALSE")
                                calculatedField.bPercentage = false;
                            break;
                        case "Decimals":
                            calculatedField.nDecimals = Convert.ToInt32(aAttr.Value);
                            break;
                        case "LCID":
                            calculatedField.nLCID = Convert.ToInt32(aAttr.Value);
                            break;
                        case "ResultType":
                            calculatedField.sResultType = aAttr.Value;
                            break;
                        default:
                            break;
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }

            // Child elements are matched by name; children other than Formula and FieldRefs are
            // ignored.
            foreach(XmlNode aChildNode in childNode.ChildNodes)
            {
                switch(aChildNode.Name)
                {
                     case "Formula":
                        // Kept XML-escaped: the backup writes it as it is into its metadata XML.
                        calculatedField.sFormula = aChildNode.InnerXml;
                        break;
                     case "FieldRefs":
                        {
                            //FieldRef will be childnode of FieldRefs
                            calculatedField.FieldRefs = new StringCollection();
                            // Only FieldRef children are taken, and their element text is stored,
                            // not their attributes.
                            foreach(XmlNode aFieldRef in aChildNode.ChildNodes)
                            {
                                if(aFieldRef.Name == "FieldRef")
                                {
                                    calculatedField.FieldRefs.Add(aFieldRef.InnerText);
                                }
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Reads lookup settings; List must be GUID text, otherwise the Guid constructor throws and
        /// gList keeps its prior value.
        /// </summary>
        private void GetLookupField(ref CvSPFieldLookup lookupField, XmlNode childNode)
        {
            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch(aAttr.Name)
                    {
                        case "List":
                            lookupField.gList = new Guid(aAttr.Value);
                            break;
                        case "ShowField":
                            lookupField.sShowField = aAttr.Value;
                            break;
                        // Mult changes bMulti only on exact "TRUE" or "FALSE".
                        case "Mult":
                            if(aAttr.Value == "TRUE")
                                lookupField.bMulti = true;
                            if(aAttr.Value == "FALSE")
                                lookupField.bMulti = false;
                            break;
                        case "UnlimitedLengthInDocumentLibrary":
                            if (aAttr.Value == "TRUE")
                                lookupField.bUnlimitedLengthInDocumentLibrary = true;
                            if (aAttr.Value == "FALSE")
                                lookupField.bUnlimitedLengthInDocumentLibrary = false;
                            break;
                        case "Sortable":
                            if(aAttr.Value == "TRUE")
                                lookupField.bSortable = true;
                            if(aAttr.Value == "FALSE")
                                lookupField.bSortable = false;
                            break;
                        default:
                            break;
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }
        }

        /// <summary>
        /// Reads user-field settings; unlike lookup fields, List is kept as plain text, so no GUID
        /// parsing can fail here.
        /// </summary>
        private void GetPersonOrGroupField(ref CvSPFieldPersonOrGroup personOrGroupField, XmlNode childNode)
        {
            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch(aAttr.Name)
                    {
                        case "List":
                            personOrGroupField.sList = aAttr.Value;
                            break;
                        case "ShowField":
                            personOrGroupField.sShowField = aAttr.Value;
                            break;
                        case "Mult":
                            if(aAttr.Value == "TRUE")
                                personOrGroupField.bMulti = true;
                            if(aAttr.Value == "FALSE")
                                personOrGroupField.bMulti = false;
                            break;
                        case "UserSelectionMode":
                            personOrGroupField.sUserSelectionMode = aAttr.Value;
                            break;
                        case "UserSelectionScope":
                            // UserSelectionScope must be an integer string; other text is skipped.
                            personOrGroupField.nUserSelectionScope = Convert.ToInt32(aAttr.Value);
                            break;
                        case "Sortable":
                            if(aAttr.Value == "TRUE")
                                personOrGroupField.bSortable = true;
                            if(aAttr.Value == "FALSE")
                                personOrGroupField.bSortable = false;
                            break;
                        default:
                            break;
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }
        }

        /// <summary>
        /// Reads the URL field's format and its second column.
        /// </summary>
        private void GetLinkField(ref CvSPFieldLink linkField, XmlNode childNode)
        {
            foreach(XmlAttribute aAttr in childNode.Attributes)
            {
                try
                {
                    switch(aAttr.Name)
                    {
                         case "Format":
                            linkField.sFormat = aAttr.Value;
                            break;
                         case "Col2Name":
                            // The second column is recorded in m_sVariableFields and typed from
                            // its name, just as ColName is, so the item query also selects it.
                            linkField.sCol2Name = aAttr.Value;//This is the column name where, currently, m_sColumname
                            //contains the link.
                            m_sVariableFields.Add(linkField.sCol2Name);
                            linkField.col2DataType = CvSPListItem.CheckAndReturnDataType(linkField.sCol2Name);
                            break;
                         default:
                            break;
                    }
                }
                catch(Exception e)
                {
                    string sTemp = e.Message;
                }
            }
        }
        private void GetFieldsNotInXml()
        {
        }
        #endregion

        /// <summary>
        /// Parses m_sFields into typed field objects and caches the list. Each top-level element is
        /// first read into a base CvSPField, and the resulting sType decides which subclass wraps
        /// it and which reader adds the type-specific attributes; unrecognised types stay as plain
        /// CvSPField. Column names met while parsing go into m_sVariableFields.
        /// </summary>
        public List<CvSPField> GetListFields()
        {
            try
            {
                // Once built, the same list is returned, so m_sVariableFields receives names only
                // on the first successful parse.
                if (m_ListFields != null)
                    return m_ListFields;

                // No definitions: null is returned without caching, so a later call checks again.
                if (m_sFields.Length == 0)
                    return null;

                // The cache is assigned before parsing, so if anything below throws, later calls
                // return this partly filled or empty list instead of retrying.
                m_ListFields = new List<CvSPField>();

                //Make XML from fields, some include <? so trim that and add a root element
                string sFields = m_sFields.Substring(m_sFields.IndexOf('<'));
                // Text before the first '<' is dropped and the definitions, which are sibling
                // elements, are wrapped in one root element so LoadXml accepts them as a single
                // document. A string with no '<' makes Substring(-1) throw, which the catch turns
                // into null.
                sFields = "<CvSPListFieldsRootElement>" + sFields + "</CvSPListFieldsRootElement>";

                XmlDocument oFieldsDoc = new XmlDocument();
                // With no resolver, LoadXml fetches no external DTDs or entities referenced by the
                // text.
                oFieldsDoc.XmlResolver = null;
                oFieldsDoc.LoadXml(sFields);

                // FirstChild is the added root element, so its children are the field definitions.
                XmlNode tempNode = oFieldsDoc.FirstChild;
                XmlNodeList nodeList = tempNode.ChildNodes;

                CvSPField newField;
                CvSPFieldText newText;
                CvSPFieldNote newNote;
                CvSPFieldChoice newChoice;
                CvSPFieldNumber newNumber;
                CvSPFieldCurrency newCurrency;
                CvSPFieldDateTime newDatetime;
                CvSPFieldCalculated newCalculated;
                CvSPFieldLookup newLookup;
                CvSPFieldPersonOrGroup newPersonOrGroup;
                CvSPFieldLink newLink;

                foreach (XmlNode aNode in nodeList)
                {
                    newField = new CvSPField();
                    // The complete element markup is kept on every field, whatever subclass it
                    // ends up in.
                    newField.sFieldPropertyXml = aNode.OuterXml;
                    GetBasicPropertiesOfField(ref newField, aNode);
                    // Dispatch happens after all basic attributes are read, so a type derived from
                    // ColName or a later Type attribute decides the subclass.
                    switch (newField.sType)
                    {
                        case "Text":
                            newText = new CvSPFieldText(newField);
                            GetTextFieldProperties(ref newText, aNode);
                            m_ListFields.Add(newText);
                            break;
                        case "Note":
                            newNote = new CvSPFieldNote(newField);
                            GetNoteFieldProperties(ref newNote, aNode);
                            m_ListFields.Add(newNote);
                            break;
                        case "Choice":
                        case "MultiChoice":
                            newChoice = new CvSPFieldChoice(newField);
                            GetChoiceFieldProperties(ref newChoice, aNode);
                            m_ListFields.Add(newChoice);
                            break;
                        case "Number":
                            newNumber = new CvSPFieldNumber(newField);
                            GetNumberFieldProperties(ref newNumber, aNode);
                            m_ListFields.Add(newNumber);
                            break;
                        case "Currency":
                            newCurrency = new CvSPFieldCurrency(newField);
                            GetCurrencyFieldProperties(ref newCurrency, aNode);
                            m_ListFields.Add(newCurrency);
                            break;
                        case "DateTime":
                            newDatetime = new CvSPFieldDateTime(newField);
                            GetDateTimeFieldProperties(ref newDatetime, aNode);
                            m_ListFields.Add(newDatetime);
                            break;
                        case "Calculated":
                            newCalculated = new CvSPFieldCalculated(newField);
                            GetCalculatedField(ref newCalculated, aNode);
                            m_ListFields.Add(newCalculated);
                            break;
                        case "Lookup":
                        case "LookupMulti":
                            newLookup = new CvSPFieldLookup(newField);
                            GetLookupField(ref newLookup, aNode);
                            m_ListFields.Add(newLookup);
                            break;
                        case "User":
                        case "UserMulti":
                            newPersonOrGroup = new CvSPFieldPersonOrGroup(newField);
                            GetPersonOrGroupField(ref newPersonOrGroup, aNode);
                            m_ListFields.Add(newPersonOrGroup);
                            break;
                        case "URL":
                            newLink = new CvSPFieldLink(newField);
                            GetLinkField(ref newLink, aNode);
                            m_ListFields.Add(newLink);
                            break;
                        default:
                            //Type not being identified into which class object it could be (several could have same
                            //sql datatype) so adding as Field..Some Fields like FileLeafRef will have "" as good..
                            m_ListFields.Add(newField);
                            break;
                    }
                }

                GetFieldsNotInXml();//Some fields may not be there in the xml in sFields.(MetaInfo). but there in table
                //Sample are FileRef, FileLeafRef, PubRequiresApproval, PubRequired.
                
                return m_ListFields;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Runs one batch returning two result sets: the UserInfo rows of principals with a role
        /// assignment at the list's scope, and the role rows of those assignments. Roles are
        /// attached to users by comparing user column 0 (tp_ID) with role column 1 (PrincipalId).
        /// With no users or no role rows it returns true and leaves the out list null.
        /// </summary>
        public bool GetUsersWithRoles(out List<CvSPUser> listCvSPUser)
        {
            DataSet resQuery = null;
            listCvSPUser = null;

            try
            {
                string sQuery = "";
                sQuery = "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes from [" +
                                m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() +
                                "' and tp_ID in (select distinct PrincipalId from [" +
                                m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
                                "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                // The newline separates the two SELECT statements so one call returns two tables;
                // the positional reads below depend on both column orders.
                sQuery = sQuery + "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from [" +
                                    m_sContentDB + "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString() +
                                    "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "' and Roles.RoleId = RoleAssignment.RoleId " +
                                "and PrincipalId in (select tp_ID from [" +
                                m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() +
                                "' and tp_ID in (select distinct PrincipalId from [" +
                                m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
                                "' and ScopeId = '" + m_gScopeId.ToString() + "' )) ";
                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if(cDB.runQueryWithResults(sQuery,out resQuery) == false)
                {
                    m_sError =cDB.getErrorString();
                    return false;
                }

                // Both result sets must be present before any row is read.
                if (resQuery.Tables.Count != 2)
                {
                    m_sError = "Invalid no of tables [" + resQuery.Tables.Count + "] received from query [" + sQuery + "].";
                    return false;
                }

                int nCountUsers = resQuery.Tables[0].Rows.Count;
                if (nCountUsers == 0)
                    return true;//No data

                int nCountRoles = resQuery.Tables[1].Rows.Count;
                // In this overload, users without any role rows give a null list, unlike the
                // overload below which still returns them.
                if (nCountRoles == 0)
                    return true;//no data

                CvSPUser oCvSPUser = null;
                List<CvSPRole> listCvSPRoles = null;
                CvSPRole oCvSPRole = null;

                listCvSPUser = new List<CvSPUser>();
                
			for(int i = 0; i < nCountUsers; i++)
			{
                listCvSPRoles = new List<CvSPRole>();
				// Each user scans every role row: with 3 users and 10 role rows that is 30
				// comparisons, and a user with tp_ID 7 collects every row whose PrincipalId is 7.
				for(int j = 0; j < nCountRoles; j++)
				{
                    if((int)resQuery.Tables[0].Rows[i][0] == (int)resQuery.Tables[1].Rows[j][1])
                    {
					oCvSPRole = new CvSPRole(
                        (int)resQuery.Tables[1].Rows[j][0],//roleid
                        resQuery.Tables[1].Rows[j][2].ToString(),
                        resQuery.Tables[1].Rows[j][3].ToString(),
                        resQuery.Tables[1].Rows[j][4].ToString(),//PermMask
                        resQuery.Tables[1].Rows[j][5].ToString(),//PermMaskDeny
                        Convert.ToBoolean(resQuery.Tables[1].Rows[j][6].ToString()),//Hidden
                        Convert.ToInt16(resQuery.Tables[1].Rows[j][7].ToString()),//Type
                        (int)resQuery.Tables[1].Rows[j][8],//WebGroupId
                        (int)resQuery.Tables[1].Rows[j][9],//RoleOrder
                        null);
                    listCvSPRoles.Add(oCvSPRole);
                    }
                }
					// User columns are read by position in the order of the first SELECT; booleans
					// go through Convert.ToBoolean on their text and the list GUID is attached to
					// each user.
					oCvSPUser = new CvSPUser(
                        (int)resQuery.Tables[0].Rows[i][0],//id
                        Convert.ToBoolean(resQuery.Tables[0].Rows[i][1].ToString()),//DomainGroup
                        new Guid(resQuery.Tables[0].Rows[i][2].ToString()),//GUID
                        Convert.ToBoolean(resQuery.Tables[0].Rows[i][3].ToString()),//SiteAdmin
                        Convert.ToBoolean(resQuery.Tables[0].Rows[i][4].ToString()),//IsActive
                        resQuery.Tables[0].Rows[i][5].ToString(),//Login
                        resQuery.Tables[0].Rows[i][6].ToString(),//Title
                        resQuery.Tables[0].Rows[i][7].ToString(),//Email
                        resQuery.Tables[0].Rows[i][8].ToString(),//Notes
                        m_gListGuid,
                        listCvSPRoles);	
			
			listCvSPUser.Add(oCvSPUser);
					
			}

                return true;

            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }
        
        /// <summary>
        /// Same two-query batch as the out overload, but it returns the list directly, null both on
        /// error and when no user rows are found. When users exist but no role rows do, each user
        /// is still returned with an empty role list.
        /// </summary>
        public List<CvSPUser> GetUsersWithRoles()
        {
            DataSet resQuery = null;
            try
            {
                string sQuery = "";
                sQuery = "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes from [" +
                                m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() +
                                "' and tp_ID in (select distinct PrincipalId from [" +
                                m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
                                "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                sQuery = sQuery + "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from [" +
                                    m_sContentDB + "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString() +
                                    "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "' and Roles.RoleId = RoleAssignment.RoleId " +
                                "and PrincipalId in (select tp_ID from [" +
                                m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() +
                                "' and tp_ID in (select distinct PrincipalId from [" +
                                m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
                                "' and ScopeId = '" + m_gScopeId.ToString() + "' )) ";

                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if(cDB.runQueryWithResults(sQuery, out resQuery) == false)
                {
                    m_sError =cDB.getErrorString();
                    return null;
                }

                if (resQuery.Tables.Count != 2)
                {
                    m_sError = "Invalid no of tables [" + resQuery.Tables.Count + "] received from query [" + sQuery + "].";
                    return null;
                }

                int nCountUsers = resQuery.Tables[0].Rows.Count;
                // No users gives null, the same result as a failure; only m_sError tells them
                // apart.
                if (nCountUsers == 0)
                    return null;//No data

                int nCountRoles = resQuery.Tables[1].Rows.Count;

                CvSPUser oCvSPUser = null;
                List<CvSPUser> listCvSPUser = new List<CvSPUser>();

                List<CvSPRole> listCvSPRoles = null;
                CvSPRole oCvSPRole = null;
                
            for(int i = 0; i < nCountUsers; i++)
            {
                listCvSPRoles = new List<CvSPRole>();
                for(int j = 0; j < nCountRoles; j++)
                {
                    // Matches user tp_ID (column 0) against role PrincipalId (column 1), as in the
                    // other overload.
                    if((int)resQuery.Tables[0].Rows[i][0] == (int)resQuery.Tables[1].Rows[j][1])
                    {
                        oCvSPRole = new CvSPRole(
                            (int)resQuery.Tables[1].Rows[j][0],//roleid
                            resQuery.Tables[1].Rows[j][2].ToString(),
                            resQuery.Tables[1].Rows[j][3].ToString(),
                            resQuery.Tables[1].Rows[j][4].ToString(),//PermMask
                            resQuery.Tables[1].Rows[j][5].ToString(),//PermMaskDeny
                            Convert.ToBoolean(resQuery.Tables[1].Rows[j][6].ToString()),//Hidden
                            Convert.ToInt16(resQuery.Tables[1].Rows[j][7].ToString()),//Type
                            (int)resQuery.Tables[1].Rows[j][8],//WebGroupId
                            (int)resQuery.Tables[1].Rows[j][9],//RoleOrder
                            null);
                        listCvSPRoles.Add(oCvSPRole);
                    }
                }
                oCvSPUser = new CvSPUser(
                    (int)resQuery.Tables[0].Rows[i][0],//id
                    Convert.ToBoolean(resQuery.Tables[0].Rows[i][1].ToString()),//DomainGroup
                    new Guid(resQuery.Tables[0].Rows[i][2].ToString()),//GUID
                    Convert.ToBoolean(resQuery.Tables[0].Rows[i][3].ToString()),//SiteAdmin
                    Convert.ToBoolean(resQuery.Tables[0].Rows[i][4].ToString()),//IsActive
                    resQuery.Tables[0].Rows[i][5].ToString(),//Login
                    resQuery.Tables[0].Rows[i][6].ToString(),//Title
                    resQuery.Tables[0].Rows[i][7].ToString(),//Email
                    resQuery.Tables[0].Rows[i][8].ToString(),//Notes
                    m_gListGuid,
                    listCvSPRoles);	
                
                listCvSPUser.Add(oCvSPUser);
            }
                return listCvSPUser;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }

        /// <summary>
        /// Same pattern as GetUsersWithRoles but over the Groups table: groups holding a role
        /// assignment at the list's scope, each with its matching role rows and a null member list.
        /// Returns null on failure and when no groups are found.
        /// </summary>
        public List<CvSPGroup> GetGroupsWithRoles()
        {
            DataSet resQuery = null;
            try
            {
                string sQuery = "";
                sQuery = "select ID, Title, Description, Owner, OwnerIsUser, Flags from [" +
      m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() +
      "' and ID in (select distinct PrincipalId from [" +
      m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
      "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                sQuery = sQuery + "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from [" +
                                    m_sContentDB + "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString() +
                                    "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "' and Roles.RoleId = RoleAssignment.RoleId " +
      "and PrincipalId in (select ID from [" +
      m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() +
      "' and ID in (select distinct PrincipalId from [" +
      m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
      "' and ScopeId = '" + m_gScopeId.ToString() + "')) ";
                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if (cDB.runQueryWithResults(sQuery, out resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return null;
                }

                if (resQuery.Tables.Count != 2)
                {
                    m_sError = "Invalid no of tables [" + resQuery.Tables.Count + "] received from query [" + sQuery + "].";
                    return null;
                }

                // No groups: null, which looks the same as a failure apart from m_sError.
                int nCountUsers = resQuery.Tables[0].Rows.Count;
                if (nCountUsers == 0)
                    return null;//No data

                int nCountRoles = resQuery.Tables[1].Rows.Count;

                CvSPGroup oCvSPGroup = null;
                List<CvSPGroup> listCvSPGroup = new List<CvSPGroup>();

                List<CvSPRole> listCvSPRoles = null;
                CvSPRole oCvSPRole = null;

                for (int i = 0; i < nCountUsers; i++)
                {
                    listCvSPRoles = new List<CvSPRole>();
                    for (int j = 0; j < nCountRoles; j++)
                    {
                        // Group ID in column 0 is compared with PrincipalId in column 1 of the
                        // role rows.
                        if ((int)resQuery.Tables[0].Rows[i][0] == (int)resQuery.Tables[1].Rows[j][1])
                        {
                            oCvSPRole = new CvSPRole(
                                (int)resQuery.Tables[1].Rows[j][0],//roleid
                                resQuery.Tables[1].Rows[j][2].ToString(),
                                resQuery.Tables[1].Rows[j][3].ToString(),
                                resQuery.Tables[1].Rows[j][4].ToString(),//PermMask
                                resQuery.Tables[1].Rows[j][5].ToString(),//PermMaskDeny
                                Convert.ToBoolean(resQuery.Tables[1].Rows[j][6].ToString()),//Hidden
                                Convert.ToInt16(resQuery.Tables[1].Rows[j][7].ToString()),//Type
                                (int)resQuery.Tables[1].Rows[j][8],//WebGroupId
                                (int)resQuery.Tables[1].Rows[j][9],//RoleOrder
                                null);
                            listCvSPRoles.Add(oCvSPRole);
                        }
                    }
                
                    // Owner and Flags are cast to int directly, so they must come back as int
                    // values; the last argument leaves the member list null.
                    oCvSPGroup = new CvSPGroup(
                        (int)resQuery.Tables[0].Rows[i][0],//id
                        resQuery.Tables[0].Rows[i][1].ToString(),
                        resQuery.Tables[0].Rows[i][2].ToString(),
                        (int)resQuery.Tables[0].Rows[i][3],
                        Convert.ToBoolean(resQuery.Tables[0].Rows[i][4].ToString()),
                        (int)resQuery.Tables[0].Rows[i][5],
                        listCvSPRoles,
                        null);
                    
                    listCvSPGroup.Add(oCvSPGroup);
                }
                return listCvSPGroup;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }

        /// <summary>
        /// Extends GetGroupsWithRoles with a third result set of group members, so each group gets
        /// both its roles and its users. The batch must return exactly three tables, and member
        /// rows are matched to groups by their GroupId column.
        /// </summary>
        public bool GetGroupsWithRolesAndUser(out List<CvSPGroup> listCvSPGroup)
        {
            listCvSPGroup = null;

            DataSet resQuery = null;
            try
            {
                string sQuery = "";
                sQuery = "select ID, Title, Description, Owner, OwnerIsUser, Flags from [" +
      m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() +
      "' and ID in (select distinct PrincipalId from [" +
      m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
      "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                sQuery = sQuery + "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from [" +
                                    m_sContentDB + "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString() +
                                    "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "' and Roles.RoleId = RoleAssignment.RoleId " +
      "and PrincipalId in (select ID from [" +
      m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() +
      "' and ID in (select distinct PrincipalId from [" +
      m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
      "' and ScopeId = '" + m_gScopeId.ToString() + "')) ";

                // The third SELECT returns one row per group membership, with GroupId first and
                // the UserInfo columns after it, so the user columns are read one position further
                // along than in GetUsersWithRoles.
                sQuery = sQuery + "\nselect GroupIdMemberIdMapTable.GroupId, tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title," +
                                    " tp_Email, tp_Notes from [" +
                                    m_sContentDB + "].dbo.UserInfo, (select GroupId, MemberId, SiteId from [" +
                                    m_sContentDB + "].dbo.GroupMembership where SiteId = '" + m_gSiteGuid.ToString() +
                                    "' and GroupId in (select ID from [" +
                                    m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() +
                                    "' and ID in (select distinct PrincipalId from [" +
                                    m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() +
                                    "' and ScopeId = '" + m_gScopeId.ToString() + "')) ) GroupIdMemberIdMapTable where GroupIdMemberIdMapTable.MemberId = UserInfo." +
                                    "tp_ID and GroupIdMemberIdMapTable.SiteId = UserInfo.tp_SiteId and UserInfo.tp_SiteId = '" + m_gSiteGuid.ToString() +
                                    "' order by GroupIdMemberIdMapTable.GroupId ASC ";

                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if (cDB.runQueryWithResults(sQuery, out resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return false;
                }

                // All three result sets must be present, otherwise the call fails with the table
                // count in the message.
                if (resQuery.Tables.Count != 3)
                {
                    m_sError = "Invalid no of tables [" + resQuery.Tables.Count + "] received from query [" + sQuery + "].";
                    return false;
                }

                int nCountGroups = resQuery.Tables[0].Rows.Count;
                // If there are no groups or no role rows, the result is success with a null list.
                // Groups without members are kept, with an empty user list.
                if (nCountGroups == 0)
                    return true;

                int nCountRoles = resQuery.Tables[1].Rows.Count;
                if (nCountRoles == 0)
                    return true;

                // Zero members is allowed; it only means each group gets an empty user list.
                int nCountUsers = resQuery.Tables[2].Rows.Count;

                CvSPGroup oCvSPGroup = null;
                CvSPRole oCvSPRole = null;
                CvSPUser oCvSPUser = null;
                
                List<CvSPRole> listCvSPRoles = null;
                List<CvSPUser> listCvSPUsers = null;

                listCvSPGroup = new List<CvSPGroup>();

                for (int i = 0; i < nCountGroups; i++)
                {
                    listCvSPRoles = new List<CvSPRole>();
                    for (int j = 0; j < nCountRoles; j++)
                    {
                        if ((int)resQuery.Tables[0].Rows[i][0] == (int)resQuery.Tables[1].Rows[j][1])
                        {
                            oCvSPRole = new CvSPRole(
                                (int)resQuery.Tables[1].Rows[j][0],//roleid
                                resQuery.Tables[1].Rows[j][2].ToString(),
                                resQuery.Tables[1].Rows[j][3].ToString(),
                                resQuery.Tables[1].Rows[j][4].ToString(),//PermMask
                                resQuery.Tables[1].Rows[j][5].ToString(),//PermMaskDeny
                                Convert.ToBoolean(resQuery.Tables[1].Rows[j][6].ToString()),//Hidden
                                Convert.ToInt16(resQuery.Tables[1].Rows[j][7].ToString()),//Type
                                (int)resQuery.Tables[1].Rows[j][8],//WebGroupId
                                (int)resQuery.Tables[1].Rows[j][9],//RoleOrder
                                null);
                            listCvSPRoles.Add(oCvSPRole);
                        }
                    }

                    listCvSPUsers = new List<CvSPUser>();
                    // Every member row is scanned for each group; the ORDER BY on GroupId is not
                    // used to stop the scan early.
                    for (int j = 0; j < nCountUsers; j++)
                    {
                        if ((int)resQuery.Tables[2].Rows[j][0] == (int)resQuery.Tables[0].Rows[i][0])
                        {
                            // Member booleans are cast to bool directly here, so those columns
                            // must be bit values; the role list of each member is null.
                            oCvSPUser = new CvSPUser(
                                (int)resQuery.Tables[2].Rows[j][1],//id
                                (bool)resQuery.Tables[2].Rows[j][2],//DomainGroup
                                new Guid(resQuery.Tables[2].Rows[j][3].ToString()),//GUID
                                (bool)resQuery.Tables[2].Rows[j][4],//SiteAdmin
                                (bool)resQuery.Tables[2].Rows[j][5],//IsActive
                                resQuery.Tables[2].Rows[j][6].ToString(),//Login
                                resQuery.Tables[2].Rows[j][7].ToString(),//Title
                                resQuery.Tables[2].Rows[j][8].ToString(),//Email
                                resQuery.Tables[2].Rows[j][9].ToString(),//Notes
                                m_gListGuid,
                                null);

                            listCvSPUsers.Add(oCvSPUser);
                        }
                    }

                    oCvSPGroup = new CvSPGroup(
                        (int)resQuery.Tables[0].Rows[i][0],//id
                        resQuery.Tables[0].Rows[i][1].ToString(),
                        resQuery.Tables[0].Rows[i][2].ToString(),
                        (int)resQuery.Tables[0].Rows[i][3],
                        Convert.ToBoolean(resQuery.Tables[0].Rows[i][4].ToString()),
                        (int)resQuery.Tables[0].Rows[i][5],
                        listCvSPRoles,
                        listCvSPUsers);

                    listCvSPGroup.Add(oCvSPGroup);
                }

                return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }

        /// <summary>
        /// Returns the cached views when present; otherwise it runs the generated statement for
        /// this site and list and builds one CvSPView per row. The same list object is returned on
        /// later calls, so changes a caller makes to it change the cache.
        /// </summary>
        public bool GetViews(out List<CvSPView> listCvSPView)
        {
            listCvSPView = null;

            // Reached only after a query that returned views; when there were none the cache stays
            // null and every call queries again.
            if (m_Views != null)
            {
                listCvSPView = m_Views;
                return true;
            }
            
            DataSet resQuery = null;
            try
            {
                string sStatement = "";
                string sDeclarations = "";
                CDirectAccessQuery.GetViews(out sStatement, out sDeclarations);

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                System.Data.SqlClient.SqlParameter oStatementParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@statement", System.Data.SqlDbType.NVarChar);
                oStatementParam.Value = sStatement;
                cmd.Parameters.Add(oStatementParam);

                System.Data.SqlClient.SqlParameter oDeclarationsParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@Declarations", System.Data.SqlDbType.NVarChar);
                oDeclarationsParam.Value = sDeclarations;
                cmd.Parameters.Add(oDeclarationsParam);

                System.Data.SqlClient.SqlParameter oSiteGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                oSiteGuidParam.Value = m_gSiteGuid;
                cmd.Parameters.Add(oSiteGuidParam);

                System.Data.SqlClient.SqlParameter oListGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier);
                oListGuidParam.Value = m_gListGuid;
                cmd.Parameters.Add(oListGuidParam);

                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if (cDB.runCommand(cmd, ref resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return false;
                }

                int nCountViews = resQuery.Tables[0].Rows.Count;
                // No views: success with the out list left null.
                if (nCountViews == 0)
                    return true;

                CvSPView oCvSPView = null;
                // The cache is assigned before the rows are read, so if a row throws, later calls
                // return the views built so far as a success.
                m_Views = new List<CvSPView>();
                
			for(int i = 0; i < nCountViews; i++)
			{
					// tp_ID and tp_PageUrlID must be GUID text and tp_Size must be numeric text;
					// any row that fails conversion ends the call with false.
					oCvSPView = new CvSPView(
                        m_gSiteGuid,
                        m_gListGuid,
                        m_sContentDB,
                        resQuery.Tables[0].Rows[i]["tp_DisplayName"].ToString(),
                        new Guid(resQuery.Tables[0].Rows[i]["tp_ID"].ToString()),
                        resQuery.Tables[0].Rows[i]["tp_Type"].ToString(),
                        resQuery.Tables[0].Rows[i]["tp_Flags"].ToString(),
                        resQuery.Tables[0].Rows[i]["tp_BaseViewID"].ToString(),
                        resQuery.Tables[0].Rows[i]["tp_Version"].ToString(),
                        new Guid(resQuery.Tables[0].Rows[i]["tp_PageUrlID"].ToString()),
                        resQuery.Tables[0].Rows[i]["tp_PartOrder"].ToString(),
                        resQuery.Tables[0].Rows[i]["tp_ZoneID"].ToString(),
                        Convert.ToBoolean(resQuery.Tables[0].Rows[i]["tp_IsIncluded"].ToString()),
                        Convert.ToInt16(resQuery.Tables[0].Rows[i]["tp_FrameState"].ToString()),
                        resQuery.Tables[0].Rows[i]["tp_View"].ToString(),
                        resQuery.Tables[0].Rows[i]["tp_WebPartTypeId"].ToString(),
                        resQuery.Tables[0].Rows[i]["tp_UserID"].ToString(),
                        resQuery.Tables[0].Rows[i]["tp_Source"].ToString(),
                        Convert.ToInt64(resQuery.Tables[0].Rows[i]["tp_Size"].ToString()),
                        Convert.ToInt16(resQuery.Tables[0].Rows[i]["tp_Level"].ToString()),
                        Convert.ToBoolean(resQuery.Tables[0].Rows[i]["tp_HasFGP"].ToString()));
                    oCvSPView.m_ParentList = this;

                    m_Views.Add(oCvSPView);
			}
                listCvSPView = m_Views;	
                return true;
        }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }

        /// <summary>
        /// Reads list-level alerts (ItemId null, not deleted) from the immediate and scheduled
        /// subscription tables in one two-statement batch, then fetches login names for the
        /// collected user ids in a second query and sets each alert's login. Returns null on query
        /// failure, when there are no alerts, and when the login query returns no rows.
        /// </summary>
        public List<CvSPAlert> GetAlerts()
        {
            DataSet resQuery = null;

            List<CvSPAlert> listCvSPAlerts = null;
            try
            {
                string sQuery = "select Id, EventType, UserId, UserEmail, WebLanguage, WebLocale, WebCalendarType, ListTitle, ListServerTemplate, " +
                "AlertTitle, AlertType, AlertTemplateName, Filter, BinaryFilter, Properties, status  from [" + m_sContentDB + "].dbo.ImmedSubscriptions where " +
                "ImmedSubscriptions.ListId = '" + m_gListGuid.ToString() + "' and ItemId is Null  and Deleted != '1' \n" +
                "select Id, NotifyFreq, NotifyTimeUTC, EventType, UserId, UserEmail, WebLanguage, WebLocale, WebCalendarType, ListTitle, ListServerTemplate, " +
                "AlertTitle, AlertType, AlertTemplateName, Filter, BinaryFilter, Properties, status  from [" + m_sContentDB + "].dbo.SchedSubscriptions " +
                " where ListId = '" + m_gListGuid.ToString() + "' and ItemId is Null  and Deleted != '1'";

                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if(cDB.runQueryWithResults(sQuery,out resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return null;
                }

                int nCountAlertsImmed = resQuery.Tables[0].Rows.Count;
                int nCountAlertsShed = resQuery.Tables[1].Rows.Count;
                // Both tables empty means no alerts, reported as null rather than an empty list.
                if (nCountAlertsImmed == 0 && nCountAlertsShed == 0)
                    return null;//No alerts
                
                listCvSPAlerts = new List<CvSPAlert>();
                
                DataRow dr = null;
                CvSPAlert oCvSPAlert = null;
                // Built as a comma-separated id list for an IN clause: immediate ids 5 and 9
                // followed by scheduled id 5 give "5,9,5", since repeated ids are harmless inside
                // IN.
                string sUserIds = "";
                // Tracks whether any id has been written yet, so the first id overall gets no
                // leading comma even when it comes from the scheduled table.
                bool bIsFirstTime = true;
                
		    for(int i = 0; i < nCountAlertsImmed; i++)
		    {
                oCvSPAlert = null;
                dr = resQuery.Tables[0].Rows[i];
                oCvSPAlert = new CvSPAlert(
                    new Guid(dr["Id"].ToString()),
                    m_gSiteGuid,
                    m_gListGuid,
                    "",//oCvSPAlert.UrlProtected
                    (int)dr["EventType"],
                    (int)dr["UserId"],
                    dr["AlertTitle"].ToString(),
                    (int)dr["AlertType"],
                    dr["AlertTemplateName"].ToString(),
                    dr["Filter"].ToString(),
                    dr["Properties"].ToString(),
                    (Byte)dr["Status"]);
                listCvSPAlerts.Add(oCvSPAlert);
                // Only the very first immediate row starts the string; every later row appends a
                // comma and its id.
                if(i == 0 && bIsFirstTime != false)
                {
                    sUserIds = ((Int32)dr["UserId"]).ToString();
                    bIsFirstTime = false;
                }
                else
                    sUserIds = sUserIds +  "," + ((Int32)dr["UserId"]).ToString();
		    }
		    for(int i = 0; i < nCountAlertsShed; i++)
		    {
                    oCvSPAlert = null;
                    dr = resQuery.Tables[1].Rows[i];
                    // Scheduled alerts use the longer constructor that adds the notification
                    // frequency and the UTC notification time.
                    oCvSPAlert = new CvSPAlert(
                        new Guid(dr["Id"].ToString()),
                        m_gSiteGuid,
                        m_gListGuid,
                        "",//oCvSPAlert.UrlProtected
                        (int)dr["EventType"],
                        (int)dr["UserId"],
                        dr["AlertTitle"].ToString(),
                        (int)dr["AlertType"],
                        dr["AlertTemplateName"].ToString(),
                        dr["Filter"].ToString(),
                        dr["Properties"].ToString(),
                        (Byte)dr["Status"],
                        (int)dr["NotifyFreq"],
                        Convert.ToDateTime(dr["NotifyTimeUTC"].ToString()));
                listCvSPAlerts.Add(oCvSPAlert);
                // If the immediate table was empty, the first scheduled row starts the list:
                // scheduled ids 3 and 4 give "3,4".
                if(i == 0 && bIsFirstTime != false)
                {
                    sUserIds = sUserIds + ((Int32)dr["UserId"]).ToString();
                    bIsFirstTime = false;
                }
                else
                    sUserIds = sUserIds + "," + ((Int32)dr["UserId"]).ToString();
			}

                if (sUserIds != "")
                {
                    //Now get the loginnames
                    sQuery = "select distinct tp_ID, tp_Login from [" + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID in (" +
                        sUserIds + ") ";

                    // The second query's results replace the alert DataSet in this variable; the
                    // finally block disposes whatever it holds on exit.
                    resQuery = null;
                    if (cDB.runQueryWithResults(sQuery, out resQuery) == false)
                {
                        m_sError = cDB.getErrorString();
                        return null;
                }
                    else
                    {
                        int nCountRows = resQuery.Tables[0].Rows.Count;
                        // If no UserInfo rows match, null is returned even though alerts were
                        // built, so callers see the same result as when there are no alerts.
                        if (nCountRows == 0)
                            return null;
                        
                        //Since there could be repeatation of user ids, using a hashmap and discarding and taking the loginname
                        //to show otherwise duplication will be there
                        Hashtable oUserInfo = new Hashtable(nCountRows);
                        for (int i = 0; i < nCountRows; i++)
                        {
                            dr = resQuery.Tables[0].Rows[i];
                            if (oUserInfo.ContainsKey((Int32)dr["tp_ID"]) == false)
                                oUserInfo.Add((Int32)dr["tp_ID"], dr["tp_Login"].ToString());
                        }

                        //Get the loginimames and finsih off
                        string sLoginName = "";
                        foreach (CvSPAlert aCvSPAlert in listCvSPAlerts)
                        {
                            // An alert whose user id has no entry gets a null login, since the
                            // Hashtable indexer returns null for a missing key.
                            sLoginName = (string)oUserInfo[aCvSPAlert.m_nUserId];
                            aCvSPAlert.m_sLoginName = sLoginName;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The message is read and discarded here; m_sError is left unchanged, so GetError
                // does not explain a null from this method.
                string tempstring = e.Message.ToString();
                return null;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
            // Reached after the finally block; the alerts built above are returned with their
            // login names set.
            return listCvSPAlerts;
        }

        public bool GetWorkFlowInformation(CvSPSite oCvSPSite, CvSPWeb oCvSPWeb, out string sXmlWorkFlowInfo)
        {
            sXmlWorkFlowInfo = "";
            return true;
        }

        public DateTime GetLastModifiedTime()
        {
            // Returns the modification time given to the full constructor; it is not refreshed
            // from the database.
            return m_dtModified;
        }

        public bool IsEnabledVersioning()
        {
            // True when either the minor-version bit or the versioning bit is set in m_lFlags;
            // Convert.ToBoolean on a long is true for any non-zero value.
            bool bIsVersioningEnabled = Convert.ToBoolean(Convert.ToBoolean(m_lFlags & (long)CvFlags.MinorVersionEnabled) || 
                Convert.ToBoolean(m_lFlags & (long)CvFlags.EnableVersioningFlag));
                return bIsVersioningEnabled;
        }
        public bool IsEnabledMinorVersioning()
        {
            // Requires every bit of the MinorVersionEnabled value to be present in m_lFlags, not
            // just one of them.
            if((m_lFlags & (long)CvFlags.MinorVersionEnabled) == (long)CvFlags.MinorVersionEnabled)
                return true;
            else
                return false;
        }
        public bool IsAttchmentsEnabled()
        {
            // The bit marks attachments as off, so the result is negated: with the bit set the
            // method returns false.
            return !Convert.ToBoolean((long)CvFlags.ServerDefaultEnableAttachmentFlag & m_lFlags);
        }
        public bool IsAllowContentTypes()
        {
            return Convert.ToBoolean(m_lFlags & (long)CvFlags.ServerContentTypesEnabledList);
        }
        public bool IsEnabledModeration()
        {
            // True if either of the two content-approval bits is set in m_lFlags.
            return Convert.ToBoolean(((long)CvFlags.BigServerContentApprovalWorkflowListLegacy | (long)CvFlags.ContentApprovalListLegacy) & m_lFlags);
        }
        public bool IsEnabledFolderCreation()
        {
            // Negated like the attachment test: a set no-folder-creation bit means folder creation
            // is disabled.
            return !Convert.ToBoolean((long)CvFlags.ServerDefaultNoFolderCreationFlag & m_lFlags);
        }
        public bool IsCrawl()
        {
            // A set don't-crawl bit makes this return false.
            return !Convert.ToBoolean((long)CvFlags.ServerDefaultDontCrawlFlag & m_lFlags);
        }
        public bool IsRequireCheckout()
        {
            // True when the checkout-required bit is set.
            return Convert.ToBoolean((long)CvFlags.ServerCheckoutRequiredListFlag & m_lFlags);
        }
        
        public CvDefaultItemOpen IsDefaultItemOpenClientApplication()
        {
            bool bIsDefaultItemOpenBrowser = Convert.ToBoolean((long)CvFlags.ServerDisableFolders & m_lFlags);//THERE IS NO SPECIFIC BIT SET IN
            //FLAGS FOR ClientApplication OR Browser. So deducing this from folders flag only as client application folders are
            //not enabled..
            if(bIsDefaultItemOpenBrowser)
                return CvDefaultItemOpen.Browser;
            else
                return CvDefaultItemOpen.PreferClient;
        }
        /// <summary>
        /// Searches only fields already parsed; it does not call GetListFields, so it returns null
        /// until that has run. The first field whose sStaticName equals the name exactly, with case
        /// sensitivity, is returned.
        /// </summary>
        public CvSPField GetField(string sInternalName)
        {
            if (m_ListFields == null)
                return null;
            
            foreach (CvSPField aCvSPField in m_ListFields)
                {
                if(aCvSPField.sStaticName == sInternalName)
                    return aCvSPField;
                }
            return null;
        }
        /// <summary>
        /// Reads the workflow associations for this list through a generated statement bound to the
        /// site GUID and the list title, not the list GUID. No rows and failure both return null;
        /// since m_sError is cleared on entry, an empty GetError after a null means there were no
        /// workflows.
        /// </summary>
        public List<CvSPWorkflowAssociation> GetWorkflows()
        {
            m_sError = "";
            DataSet resQuery = null;
            try
            {
                string sStatement = "";
                string sDeclarations = "";
                CDirectAccessQuery.GetWorkflows(out sStatement, out sDeclarations);

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                System.Data.SqlClient.SqlParameter oStatementParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@statement", System.Data.SqlDbType.NVarChar);
                oStatementParam.Value = sStatement;
                cmd.Parameters.Add(oStatementParam);

                System.Data.SqlClient.SqlParameter oDeclarationsParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@Declarations", System.Data.SqlDbType.NVarChar);
                oDeclarationsParam.Value = sDeclarations;
                cmd.Parameters.Add(oDeclarationsParam);

                System.Data.SqlClient.SqlParameter oSiteGuidParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                oSiteGuidParam.Value = m_gSiteGuid;
                cmd.Parameters.Add(oSiteGuidParam);

                System.Data.SqlClient.SqlParameter oListTitleParam =
                    new System.Data.SqlClient.SqlParameter(
                            "@i_ListTitle", System.Data.SqlDbType.NVarChar);
                // The list is identified here by its title text, so the lookup depends on m_sTitle
                // matching the stored title.
                oListTitleParam.Value = m_sTitle;
                cmd.Parameters.Add(oListTitleParam);

                
                CSingletonSPSQLConnection cDB = CSingletonSPSQLConnection.GetInstance();
                if (cDB.runCommand(cmd, ref resQuery) == false)
                {
                    m_sError = cDB.getErrorString();
                    return null;
                }

                int nCountWorkFlows = resQuery.Tables[0].Rows.Count;
                // Zero associations: null, the same value as a failure.
                if (nCountWorkFlows == 0)
                    return null;

                CvSPWorkflowAssociation oCvSPWorkFlowAssociation = null;
                List<CvSPWorkflowAssociation> listCvSPWorkFlowAssociation = new List<CvSPWorkflowAssociation>();

                foreach (DataRow dr in resQuery.Tables[0].Rows)
                {
                    // The Name column is passed for both of the first two constructor arguments;
                    // Configuration must be an int value and BaseId GUID text.
                    oCvSPWorkFlowAssociation = new CvSPWorkflowAssociation(
                        dr["Name"].ToString(),
                        dr["Name"].ToString(),
                        dr["Description"].ToString(),
                        dr["TaskListTitle"].ToString(),
                        dr["HistoryListTitle"].ToString(),
                        (int)dr["Configuration"],
                        new Guid(dr["BaseId"].ToString())
                        );
                    listCvSPWorkFlowAssociation.Add(oCvSPWorkFlowAssociation);
                }
                return listCvSPWorkFlowAssociation;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (resQuery != null)
                    resQuery.Dispose();
            }
        }
        #endregion
    }
}
