/*
 * Reads one list's metadata, fields, folders, items, views and alerts straight from a content
 * database with T-SQL and wraps each result in the program's CvSP objects. List metadata sits in
 * the public fields that a constructor fills. The query methods take the database name and the
 * site, list and root folder GUIDs from those fields, start each query with "use [database]" and
 * run it through the CSingletonSPSQLConnection instance. Most public methods clear m_sError on
 * entry; on failure they store the connection's error or the exception message there and return
 * null or false, and GetError reads it afterwards. GetListFields parses the m_sFields XML into
 * typed field objects, and the folder and item builders hand that same list, plus this object as
 * m_ParentList, to what they create. The parent web, the list-as-folder, the field list and the
 * views are cached after their first successful load.
 */
using System;
using System.Collections.Generic;

using SPSQLConnection;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

using System.Collections;
using System.Collections.Specialized;// for string collections

namespace SPDirectDip
{
    /// <summary>
    /// Holds the list's row values as public fields that nothing refreshes after construction. The
    /// four caches below are assigned only by their loaders and are never reset, so a list that has
    /// changed in the database needs a new instance.
    /// </summary>
    public class CvSPList
    {
        /// <summary>
        /// Message from the most recent failure. Methods that clear it on entry leave it empty when
        /// they succeed.
        /// </summary>
        string m_sError = "";

        //public variables for getting list data
        public string m_sFullUrl;
        /// <summary>
        /// Server-relative path of the list. GetParentWeb cuts it at the last '/' to get the web's
        /// path, and GetListSubFolders compares it with Docs.DirName to find the folders directly
        /// under the list.
        /// </summary>
        public string m_sUrl;
        public string m_sTitle;
        /// <summary>
        /// Used by the query methods as the list filter (Lists.tp_Id, Docs.ListId,
        /// UserData.tp_ListId, WebParts.tp_ListId, subscription ListId), and passed on to every
        /// object built here.
        /// </summary>
        public Guid m_gListGuid;
        public Guid m_gWebGuid;
        /// <summary>
        /// Filters the Webs, WebParts and UserInfo queries and is handed to the web, folder, item,
        /// view and alert objects.
        /// </summary>
        public Guid m_gSiteGuid;
        /// <summary>
        /// Database name placed inside brackets after "use" in each query, and in front of
        /// dbo.sp_executesql in GetListAsFolder.
        /// </summary>
        public string m_sContentDB;
        public DateTime m_dtModified;
        public DateTime m_dtCreated;
        public int m_nVersion;
        public string m_s_nAuthor;
        /// <summary>
        /// Compared with CvSPBaseType.DocumentLibrary to choose between the Docs and UserData
        /// tables, and with CvSPBaseType.GenericList to decide whether GetListItem needs a second
        /// UserData query.
        /// </summary>
        public int m_nBaseType;
        public int m_nServerTemplate;
        /// <summary>
        /// Docs.Id of the list's root folder. Item queries join on it to get the root folder path,
        /// and GetListAsFolder uses it as the folder's own Id.
        /// </summary>
        public Guid m_gRootFolder;
        public string m_s_gTemplate;
        public string m_sImageUrl;
        public int m_nReadSecurity;
        public int m_nWriteSecurity;
        public bool m_bSubscribed;
        public string m_s_nDirection;
        /// <summary>
        /// Bit mask read by the Is... flag methods. The parameterless constructor sets it to -1,
        /// which has all 64 bits set.
        /// </summary>
        public long m_lFlags;
        public int m_nItemCount;
        public string m_sDescription;
        public string m_sEmailInsertsFolder;
        public string m_sEventSinkAssembly;
        public string m_sEventSinkClass;
        public string m_sEventSinkData;
        /// <summary>
        /// Field schema text that GetListFields parses. Anything before the first '&lt;' is
        /// ignored, and an empty string means the list has no fields to parse.
        /// </summary>
        public string m_sFields;
        public bool m_bHasUniquePermission;
        public string m_s_lAnonymousPermMask;
        public string m_s_nThumbnailSize;
        public string m_s_nWebImageHeight;
        public string m_s_nWebImageWidth;
        /// <summary>
        /// Not used by this class's own logic; it is copied into the parent web object built by
        /// GetParentWeb.
        /// </summary>
        public bool m_bAnonymousAccess;

        /// <summary>
        /// Null until GetListFields first succeeds. The same list object is then shared by
        /// reference with every folder and item that receives it.
        /// </summary>
        List<CvSPField> m_ListFields = null;

        #region CLASS CONSTRUCTOR

        /// <summary>
        /// Numeric fields get -1 and strings get "" here. Fields not assigned keep their C#
        /// defaults: m_dtModified and m_dtCreated are DateTime.MinValue, m_bAnonymousAccess is
        /// false, and the anonymous mask and image size strings stay null.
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
            m_sEventSinkAssembly = "";
            m_sEventSinkClass = "";
            m_sEventSinkData = "";
            m_sFields = "";
            m_bHasUniquePermission = false;
        }

        /// <summary>
        /// Sets only five fields. The rest keep C# defaults: the site and root folder GUIDs are
        /// Guid.Empty, m_lFlags and m_nBaseType are 0, and m_sFields is null. A null m_sFields
        /// makes GetListFields throw inside its try, so it returns null with the
        /// NullReferenceException message in m_sError.
        /// </summary>
        public CvSPList(string sFullUrl, string sUrl, string sTitle, Guid gListGuid, string sContentDB)
        {
            m_sFullUrl = sFullUrl;
            m_sUrl = sUrl;
            m_sTitle = sTitle;
            m_gListGuid = gListGuid;
            m_sContentDB = sContentDB;
        }
        /// <summary>
        /// Copies every argument as given, with no checks. Of the three constructors, only this one
        /// takes m_sFields, m_gSiteGuid, m_gRootFolder, m_nBaseType and m_lFlags from the caller,
        /// and those values drive the query and flag methods.
        /// </summary>
        public CvSPList(string sFullUrl, string sUrl, string sTitle, Guid gListGuid, Guid gWebGuid, Guid gSiteGuid, string sContentDB, int nVersion, string s_nAuthor, int nBaseType, int nServerTemplate, Guid gRootFolder, string s_gTemplate, string sImageUrl, int nReadSecurity, int nWriteSecurity, bool bSubscribed, string s_nDirection, long lFlags, int nItemCount, string sDescription, string sEmailInsertsFolder, string sEventSinkAssembly, string sEventSinkClass, string sEventSinkData, string sFields, bool bHasUniquePermission, string s_lAnonymousPermMask, DateTime dtModified, DateTime dtCreated, string s_nThumbnailSize, string s_nWebImageHeight, string s_nWebImageWidth, bool bAnonymousAccess)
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
            m_sEventSinkAssembly = sEventSinkAssembly;
            m_sEventSinkClass = sEventSinkClass;
            m_sEventSinkData = sEventSinkData;
            m_sFields = sFields;
            m_bHasUniquePermission = bHasUniquePermission;
            m_s_lAnonymousPermMask = s_lAnonymousPermMask;
            m_dtModified = dtModified;
            m_dtCreated = dtCreated;
            m_s_nThumbnailSize = s_nThumbnailSize;
            m_s_nWebImageHeight = s_nWebImageHeight;
            m_s_nWebImageWidth = s_nWebImageWidth;
            m_bAnonymousAccess = bAnonymousAccess;
        }
        #endregion

        /// <summary>
        /// this method use for retrieving lists actual error
        /// </summary>
        /// <returns>this method use for retrieving lists actual error</returns>
        public string GetError()
        {
            // Read this right after a method returns null or false. A later call that clears the
            // message will overwrite it.
            return m_sError;
        }

        /// <summary>
        /// This method fetches the parent of the lsit object
        /// </summary>
        /// <returns>List's parent web object</returns>
        CvSPWeb m_ParentWeb = null;
        /// <summary>
        /// Returns the web cached by an earlier successful call without querying again. A failed
        /// call leaves the cache null, so the next call retries.
        /// </summary>
        public CvSPWeb GetParentWeb()
        {
            m_sError = "";
            if (m_ParentWeb != null)
            {
                return m_ParentWeb;
            }
            DataSet ds = null;
            try
            {
                // The web is found through the list's own Lists row: the subquery takes tp_WebId
                // for this list's tp_Id, and SiteId restricts the match to this site.
                // ProductVersion is a constant 2 column in the result rather than a stored value.
                string sQuery = "use [" + m_sContentDB + "]\n";
                sQuery = sQuery + "select Id, FullUrl, ParentWebId, ProductVersion = 2, FirstUniqueAncestorWebId, Author, Title, Description, DefTheme, AlternateCSSUrl, CustomJSUrl, AlternateHeaderUrl, DayLastAccessed, WebTemplate, Language, Locale, "
                                 + "TimeZone, Time24, CalendarType, AdjustHijriDays, ProvisionConfig, Flags, Collation, RequestAccessEmail, EmailEnabled, AnonymousPermMask from Webs where SiteId = '" + m_gSiteGuid.ToString() + "' and "
                                 + "Id = (select tp_WebId from Lists where tp_Id = '" + m_gListGuid.ToString() + "') ";

                CSingletonSPSQLConnection Connection = CSingletonSPSQLConnection.GetInstance();
                if (!Connection.runQueryWithResults(sQuery, out ds))
                {
                    m_sError = Connection.getErrorString();
                    return null;
                }
                int nRowCount = ds.Tables[0].Rows.Count;

                // Any count other than one, including zero when the list's row cannot be found, is
                // an error, and the message carries the query text.
                if (nRowCount != 1)
                {
                    m_sError = "Query [" + sQuery + "] returned invalid [" + nRowCount + "] no of rows.";
                    return null;
                }

                //to take care of no parent web
                Guid gParentWebGuid = Guid.Empty;
                // A web without a parent returns DBNull, whose ToString is empty. The parent GUID
                // then stays Guid.Empty instead of passing "" to the Guid constructor, which would
                // throw.
                if (ds.Tables[0].Rows[0]["ParentWebId"].ToString() != "")
                {
                    gParentWebGuid = new Guid(ds.Tables[0].Rows[0]["ParentWebId"].ToString());
                }

                //get relative urls
                string sWebFullUrl = m_sFullUrl.Substring(0, m_sFullUrl.LastIndexOf('/'));
                // Both paths drop their last segment, so "sites/a/Docs" becomes "sites/a". A path
                // with no '/' gives Substring(0, -1), which throws, and the catch turns that into
                // a null result.
                string sWebUrl = m_sUrl.Substring(0, m_sUrl.LastIndexOf('/'));

                // Rows[0][0] is Id, the first column in the select list. The relative URL goes in
                // before the full URL. The int and short casts unbox, so the column types must
                // match exactly or an InvalidCastException fails the call; AnonymousPermMask goes
                // through its text form into Convert.ToInt64.
                m_ParentWeb = new CvSPWeb( sWebUrl, sWebFullUrl, new Guid(ds.Tables[0].Rows[0][0].ToString()), gParentWebGuid, m_gSiteGuid, m_sContentDB, new Guid(ds.Tables[0].Rows[0]["FirstUniqueAncestorWebId"].ToString()),
                                            (int)ds.Tables[0].Rows[0]["Author"], ds.Tables[0].Rows[0]["Title"].ToString(), ds.Tables[0].Rows[0]["Description"].ToString(), ds.Tables[0].Rows[0]["DefTheme"].ToString(), ds.Tables[0].Rows[0]["AlternateCSSUrl"].ToString(),
                                            ds.Tables[0].Rows[0]["CustomJSUrl"].ToString(), ds.Tables[0].Rows[0]["AlternateHeaderUrl"].ToString(), (short)ds.Tables[0].Rows[0]["DayLastAccessed"], (int)ds.Tables[0].Rows[0]["WebTemplate"],
                                            (int)ds.Tables[0].Rows[0]["Language"], (int)ds.Tables[0].Rows[0]["Locale"], (short)ds.Tables[0].Rows[0]["TimeZone"], ds.Tables[0].Rows[0]["Time24"].ToString(), ds.Tables[0].Rows[0]["CalendarType"].ToString(),
                                            ds.Tables[0].Rows[0]["AdjustHijriDays"].ToString(), (short)ds.Tables[0].Rows[0]["ProvisionConfig"], (int)ds.Tables[0].Rows[0]["Flags"], (short)ds.Tables[0].Rows[0]["Collation"],
                                            ds.Tables[0].Rows[0]["RequestAccessEmail"].ToString(), ds.Tables[0].Rows[0]["EmailEnabled"].ToString(), Convert.ToInt64(ds.Tables[0].Rows[0]["AnonymousPermMask"].ToString()),
                                            m_bAnonymousAccess);
                return m_ParentWeb;
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                return null;
            }
            finally
            {
                // Runs on every exit, including the early returns, after the row values have been
                // copied into the web object.
                if (ds != null)
                    ds.Dispose();
            }
        }

        /// <summary>
        /// This function returns list as a folder object
        /// </summary>
        /// <returns>a folder object</returns>

        CvSPFolder m_ListAsFolder = null;
        /// <summary>
        /// Returns the cached folder object itself, so any change a caller makes to it is seen by
        /// later callers.
        /// </summary>
        public CvSPFolder GetListAsFolder()
        {
            m_sError = "";
            if (m_ListAsFolder != null)
            {
                return m_ListAsFolder;
            }
            DataSet ds = null;
            try
            {
                // The schema is loaded before the folder is built so that the folder carries it. A
                // null result from GetListFields is not treated as an error here; the folder
                // simply gets null fields.
                if (m_ListFields == null)
                {
                    m_ListFields = GetListFields();
                }

                string strStatement = "";
                string strDeclarations = "";
                // The statement text and its parameter declarations come from CDirectAccessQuery.
                // They run through the content database's sp_executesql, so the three GUIDs travel
                // as typed uniqueidentifier parameters rather than being spliced into the text.
                CDirectAccessQuery.GetListAsFolder(out strStatement, out strDeclarations);

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@statement", System.Data.SqlDbType.NVarChar));
                // Values are set by position, so each index relies on the order of the Add calls
                // before it.
                cmd.Parameters[0].Value = strStatement;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Declarations", System.Data.SqlDbType.NVarChar));
                cmd.Parameters[1].Value = strDeclarations;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier));
                cmd.Parameters[2].Value = m_gSiteGuid;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier));
                cmd.Parameters[3].Value = m_gListGuid;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@i_RootFolderGuid", System.Data.SqlDbType.UniqueIdentifier));
                cmd.Parameters[4].Value = m_gRootFolder;

                CSingletonSPSQLConnection Connection = CSingletonSPSQLConnection.GetInstance();
                // runCommand fills ds by reference. A false return comes with the connection's
                // error text.
                if (!Connection.runCommand(cmd, ref ds))
                {
                    m_sError = Connection.getErrorString();
                    return null;
                }
                int nRowCount = ds.Tables[0].Rows.Count;

                if (nRowCount != 1)
                {
                    m_sError = "Query [" + strStatement + "] returned invalid [" + nRowCount + "] no of rows.";
                    return null;
                }

                DataRow dr = ds.Tables[0].Rows[0];
                // The folder's Id is m_gRootFolder, because the root folder row stands for the
                // list. The last argument is Guid.Empty here, whereas GetListSubFolders passes
                // m_gRootFolder.
                m_ListAsFolder = new CvSPFolder(m_gSiteGuid, m_gWebGuid, m_gListGuid.ToString(), m_sContentDB, m_gRootFolder, dr["DirName"].ToString(),
                                    dr["LeafName"].ToString(), dr["DoclibRowId"].ToString(), dr["Version"].ToString(), (int)dr["UIVersion"],
                                    Convert.ToDateTime(dr["TimeLastModified"].ToString()), dr["SetupPath"].ToString(), dr["VirusVendorID"].ToString(), dr["VirusStatus"].ToString(), dr["VirusInfo"].ToString(),
                                    Guid.Empty);
                m_ListAsFolder.m_ParentList = this;

                // Not a copy: the folder and this list share one field list.
                m_ListAsFolder.m_Fields = m_ListFields;

                return m_ListAsFolder;
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// This function returns special folder given its url
        /// </summary>
        /// <param name="sUrl">Special folder relative url</param>
        /// <param name="oCvSPFolder">special folder object or null</param>
        /// <returns>true for success, false for failure</returns>

        public bool GetListSubFolder(string sUrl, out CvSPFolder oCvSPFolder)
        {
            bool bRet = false;
            m_sError = "";
            // Set to null first, so the out value is null on every false return and assigned only
            // after the row count check passes.
            oCvSPFolder = null;
            DataSet ds = null;
            try
            {
                if (m_ListFields == null)
                {
                    m_ListFields = GetListFields();
                }

                // Quotes are doubled before the path is split, so both halves can sit inside
                // N'...' literals. For example, "Docs/Bob's" becomes "Docs/Bob''s", giving DirName
                // "Docs" and LeafName "Bob''s", which SQL reads back as Bob's.
                sUrl = sUrl.Replace("'", "''");
                // The part before the last '/' is DirName and the rest is LeafName. A URL with no
                // '/' gives Substring(0, -1), which throws; the catch records the message and the
                // method returns false.
                string folder = sUrl.Substring(0, sUrl.LastIndexOf('/'));
                string leaf = sUrl.Substring(sUrl.LastIndexOf('/') + 1);


                string sQuery = "use [" + m_sContentDB + "]\n SELECT " + CDirectAccessQuery.sQueryGetListSubFolder;
                // Type = 1 is the value this class matches for folder rows, while the item queries
                // use Type = 0. A file with the same path is therefore not returned.
                sQuery = sQuery + " from Docs where ListId = '" + m_gListGuid.ToString() + "' and Type = 1 and DirName = N'"
                                + folder + "' and LeafName = N'" + leaf + "' ";

                CSingletonSPSQLConnection Connection = CSingletonSPSQLConnection.GetInstance();
                if (!Connection.runQueryWithResults(sQuery, out ds))
                {
                    m_sError = Connection.getErrorString();
                    return false;
                }
                int nRowCount = ds.Tables[0].Rows.Count;

                if (nRowCount != 1)
                {
                    m_sError = "Query [" + sQuery + "] returned invalid [" + nRowCount + "] no of rows.";
                    return false;
                }

                DataRow dr = ds.Tables[0].Rows[0];
                oCvSPFolder = new CvSPFolder( m_gSiteGuid, m_gWebGuid, m_gListGuid.ToString(), m_sContentDB, new Guid(dr["Id"].ToString()), dr["DirName"].ToString(), dr["LeafName"].ToString(), 
                                              dr["DoclibRowId"].ToString(), dr["Version"].ToString(), (int)dr["UIVersion"], Convert.ToDateTime(dr["TimeLastModified"].ToString()), 
                                              dr["SetupPath"].ToString(), dr["VirusVendorID"].ToString(), dr["VirusStatus"].ToString(), dr["VirusInfo"].ToString(), Guid.Empty);
                oCvSPFolder.m_ParentList = this;

                oCvSPFolder.m_Fields = m_ListFields;

                bRet = true;
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
            }
            finally
            {
                // Disposes the result set on both success and failure. The folder object already
                // holds copied strings, not the rows.
                if (ds != null)
                    ds.Dispose();
            }
            return bRet;
        }

        /// <summary>
        /// This function returns special folder given its id
        /// </summary>
        /// <param name="gFolderGuid">Special folder id</param>
        /// <param name="oCvSPFolder">special folder object or null</param>
        /// <returns>true for success, false for failure</returns>

        public bool GetListSubFolder(Guid gFolderGuid, out CvSPFolder oCvSPFolder)
        {
            // Same lookup as the path overload, but by Docs.Id. A Guid's text needs no quote
            // escaping or splitting.
            bool bRet = false;
            m_sError = "";
            oCvSPFolder = null;
            DataSet ds = null;
            try
            {
                if (m_ListFields == null)
                {
                    m_ListFields = GetListFields();
                }


                string sQuery = "use [" + m_sContentDB + "]\n SELECT " + CDirectAccessQuery.sQueryGetListSubFolder;
                sQuery = sQuery + " from Docs where ListId = '" + m_gListGuid.ToString() + "' and Type = 1 and Id = '" + gFolderGuid.ToString() + "' ";

                CSingletonSPSQLConnection Connection = CSingletonSPSQLConnection.GetInstance();
                if (!Connection.runQueryWithResults(sQuery, out ds))
                {
                    m_sError = Connection.getErrorString();
                    return false;
                }
                int nRowCount = ds.Tables[0].Rows.Count;

                if (nRowCount != 1)
                {
                    m_sError = "Query [" + sQuery + "] returned invalid [" + nRowCount + "] no of rows.";
                    return false;
                }

                DataRow dr = ds.Tables[0].Rows[0];
                oCvSPFolder = new CvSPFolder(m_gSiteGuid, m_gWebGuid, m_gListGuid.ToString(), m_sContentDB, new Guid(dr["Id"].ToString()), dr["DirName"].ToString(), dr["LeafName"].ToString(),
                                             dr["DoclibRowId"].ToString(), dr["Version"].ToString(), (int)dr["UIVersion"], Convert.ToDateTime(dr["TimeLastModified"].ToString()),
                                             dr["SetupPath"].ToString(), dr["VirusVendorID"].ToString(), dr["VirusStatus"].ToString(), dr["VirusInfo"].ToString(), Guid.Empty);
                oCvSPFolder.m_ParentList = this;

                oCvSPFolder.m_Fields = m_ListFields;

                bRet = true;
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
            }
            finally
            {
                if (ds != null)
                    ds.Dispose();
            }
            return bRet;
        }

        /// <summary>
        /// This function returns List of special folders in cvspfolder objects
        /// </summary>
        /// <param name="listCvSPFolder">special folders list</param>
        /// <returns>true for success, false for failure</returns>

        public bool GetListSubFolders(out List<CvSPFolder> listCvSPFolder)
        {
            // When the query succeeds but matches nothing, the method returns true and leaves the
            // out list null, so callers must check for null before iterating.
            listCvSPFolder = null;
            m_sError = "";
            DataSet ds = null;
            try
            {
                string sQuery = "use [" + m_sContentDB + "]\n";
                // Matches only folders whose DirName equals the list's own URL, so only the first
                // level under that path is returned, not nested folders. DoclibRowId <> 0 leaves
                // out folder rows with a zero row id, and a null m_sUrl concatenates as empty
                // text.
                sQuery = sQuery + "SELECT " + CDirectAccessQuery.sQueryGetListSubFolders + " from Docs where ListId = '" + m_gListGuid.ToString()
                                + "' and DirName = N'" + (m_sUrl == null ? m_sUrl : m_sUrl.Replace("'", "''")) + "' and Type = 1 and DoclibRowId <> 0 ";

                CSingletonSPSQLConnection Connection = CSingletonSPSQLConnection.GetInstance();
                if (!Connection.runQueryWithResults(sQuery, out ds))
                {
                    m_sError = Connection.getErrorString();
                    return false;
                }
                int nRowCount = ds.Tables[0].Rows.Count;

                if (nRowCount == 0)
                {
                    return true;
                }

                listCvSPFolder = new List<CvSPFolder>(nRowCount);

                CvSPFolder newFolder = null;
                DataRow dr = null;
                for (int i = 0; i < nRowCount; i++)
                {

                    dr = ds.Tables[0].Rows[i];
                    // These folders get m_gRootFolder as the last constructor argument. They also
                    // get m_ListFields as it stands: this method does not call GetListFields, so
                    // the value is null until another method has loaded it.
                    newFolder = new CvSPFolder(  m_gSiteGuid, m_gWebGuid, m_gListGuid.ToString(), m_sContentDB, new Guid(dr["Id"].ToString()), dr["DirName"].ToString(),
                                                 dr["LeafName"].ToString(), dr["DoclibRowId"].ToString(), dr["Version"].ToString(), (int)dr["UIVersion"],
                                                 Convert.ToDateTime(dr["TimeLastModified"].ToString()), dr["SetupPath"].ToString(), dr["VirusVendorID"].ToString(), dr["VirusStatus"].ToString(), dr["VirusInfo"].ToString(),
                                                 m_gRootFolder);
                    newFolder.m_ParentList = this;
                    newFolder.m_Fields = m_ListFields;
                    listCvSPFolder.Add(newFolder);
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
                if (ds != null)
                    ds.Dispose();
            }
        }

        /// <summary>
        /// This function returns list items given a gID
        /// </summary>
        /// <param name="gID">item id</param>
        /// <returns>a cvspitem object</returns>

        public CvSPListItem GetListItem(Guid gID)
        {
            m_sError = "";
            DataSet ds = null;
            try
            {
                // Lookup happens in two steps. First the item's row is found and the item is built
                // from it; then, if the item has a row id, its UserData row supplies the user data
                // and field values.
                if (m_ListFields == null)
                {
                    m_ListFields = GetListFields();
                }

                string sQuery = "use [" + m_sContentDB + "]\n ";
                if (m_nBaseType != (int)CvSPBaseType.DocumentLibrary)
                {
                    // Lists that are not document libraries keep items in UserData. The join with
                    // the root folder's Docs row supplies a DirName made of the root folder path;
                    // for example, DirName "sites/a/Lists" and LeafName "Tasks" give
                    // "sites/a/Lists/Tasks". The GUID is matched on UserData.tp_GUID.
                    sQuery = sQuery + "SELECT UserData.*, Docs.DirName + '/' + Docs.LeafName As DirName from UserData, Docs where tp_ListId = '"
                                    + m_gListGuid.ToString() + "' and Docs.ListId = '" + m_gListGuid.ToString() + "' and Docs.Id = '" + m_gRootFolder.ToString()
                                    + "' and UserData.tp_GUID = '" + gID.ToString() + "' ";
                }
                else
                {
                    // Document libraries are searched in Docs by the file's Id. Type = 0 and
                    // DoclibRowId <> 0 keep file rows that carry a nonzero row id.
                    sQuery = sQuery + "SELECT " + CDirectAccessQuery.sQueryGetListItem + " from Docs where ListId = '" + m_gListGuid.ToString()
                                    + "' and ID = '" + gID.ToString() + "' and DoclibRowId <> 0 and Type = 0 ";
                }

                CSingletonSPSQLConnection Connection = CSingletonSPSQLConnection.GetInstance();
                if (!Connection.runQueryWithResults(sQuery, out ds))
                {
                    m_sError = Connection.getErrorString();
                    return null;
                }

                // Zero rows and several rows both count as failure here.
                if (ds.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + sQuery + "].";
                    return null;
                }

                CvSPListItem oCvSPListItem = null;
                if (m_nBaseType != (int)CvSPBaseType.DocumentLibrary)
                {
                    // From a UserData row, tp_ID is passed as both the leaf name and the row id,
                    // and the file-only values (flags, setup path, virus data, extension) are
                    // empty.
                    oCvSPListItem = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, new Guid(ds.Tables[0].Rows[0]["tp_GUID"].ToString()), ds.Tables[0].Rows[0]["DirName"].ToString(),
                                          ds.Tables[0].Rows[0]["tp_ID"].ToString(), ds.Tables[0].Rows[0]["tp_ID"].ToString(), ds.Tables[0].Rows[0]["tp_Size"].ToString(), (int)ds.Tables[0].Rows[0]["tp_Version"],
                                          "", Convert.ToDateTime(ds.Tables[0].Rows[0]["tp_Modified"].ToString()), "", "", "", "", m_gRootFolder, "", 0);
                }
                else
                {
                    oCvSPListItem = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, new Guid(ds.Tables[0].Rows[0]["Id"].ToString()), ds.Tables[0].Rows[0]["DirName"].ToString(),
                                          ds.Tables[0].Rows[0]["LeafName"].ToString(), ds.Tables[0].Rows[0]["DoclibRowId"].ToString(), ds.Tables[0].Rows[0]["Size"].ToString(), (int)ds.Tables[0].Rows[0]["UIVersion"],
                                          ds.Tables[0].Rows[0]["DocFlags"].ToString(), Convert.ToDateTime(ds.Tables[0].Rows[0]["TimeLastModified"].ToString()), ds.Tables[0].Rows[0]["SetupPath"].ToString(),
                                          ds.Tables[0].Rows[0]["VirusVendorID"].ToString(), ds.Tables[0].Rows[0]["VirusStatus"].ToString(), ds.Tables[0].Rows[0]["VirusInfo"].ToString(),
                                          Guid.Empty, ds.Tables[0].Rows[0]["Extension"].ToString(), 0);
                }
                oCvSPListItem.m_ParentList = this;

                // An empty row id skips the user data step, and the item is returned without user
                // data or field values.
                if (oCvSPListItem.m_s_nDoclibRowId.Length != 0)
                {
                    // userdata lookup
                    if (m_nBaseType != (int)CvSPBaseType.GenericList)
                    {
                        sQuery = "use [" + m_sContentDB + "]\n ";
                        sQuery = sQuery + "select * from UserData where tp_ListId = '" + m_gListGuid.ToString() + "' and tp_ID = "
                                        + oCvSPListItem.m_s_nDoclibRowId.ToString() + " and tp_IsCurrent = 1 ";

                        ds = null;
                        if (!Connection.runQueryWithResults(sQuery, out ds))
                        {
                            m_sError = Connection.getErrorString();
                            // Failures in this second query are thrown rather than returned, so
                            // the single catch records the message and the call returns null.
                            throw new Exception(m_sError);
                        }
                        if (ds.Tables[0].Rows.Count != 1)
                        {
                            throw new Exception("Invalid no of rows returned by query [" + sQuery + "].");
                        }
                    }
                    // Exact casts unbox tp_Version, tp_ModerationStatus, tp_HasAttachment and
                    // tp_IsCurrent. A DBNull or a different column type there throws, and the
                    // whole call returns null.
                    oCvSPListItem.SetAllUserData((int)ds.Tables[0].Rows[0]["tp_Version"], ds.Tables[0].Rows[0]["tp_Author"].ToString(), ds.Tables[0].Rows[0]["tp_Editor"].ToString(),
                                  ds.Tables[0].Rows[0]["tp_Modified"].ToString(), ds.Tables[0].Rows[0]["tp_Created"].ToString(), ds.Tables[0].Rows[0]["tp_Ordering"].ToString(),
                                  (bool)ds.Tables[0].Rows[0]["tp_HasAttachment"], (int)ds.Tables[0].Rows[0]["tp_ModerationStatus"], (bool)ds.Tables[0].Rows[0]["tp_IsCurrent"],
                                  ds.Tables[0].Rows[0]["tp_ItemOrder"].ToString(), ds.Tables[0].Rows[0]["tp_InstanceID"].ToString(), new Guid(ds.Tables[0].Rows[0]["tp_GUID"].ToString()), ds.Tables[0].Rows[0]["tp_Size"].ToString());

                    // The fields are attached first; SetFieldValue then receives the same UserData
                    // row that supplied the user data above.
                    oCvSPListItem.m_Fields = m_ListFields;
                    oCvSPListItem.SetFieldValue(ds.Tables[0].Rows[0]);
                }
                return oCvSPListItem;
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                return null;
            }
            finally
            {
                if (ds != null)
                    ds.Dispose();
            }
        }

        /// <summary>
        /// This function returns list item from a file name
        /// </summary>
        /// <param name="sFileName">relative file name of the item</param>
        /// <returns>a cvspitem object</returns>

        public CvSPListItem GetListItem(string sFileName)
        {
            m_sError = "";
            DataSet ds = null;
            try
            {
                if (m_ListFields == null)
                {
                    m_ListFields = GetListFields();
                }
                // Quotes are doubled before the split, as in the path overload of
                // GetListSubFolder.
                sFileName = sFileName.Replace("'", "''");
                // Splitting works as in GetListSubFolder. A name with no '/' is looked up in the
                // list's root folder.
                String folder = sFileName.LastIndexOf("/") > -1 ? sFileName.Substring(0, sFileName.LastIndexOf("/")) : (GetListAsFolder().m_sDirName + "/" + m_ListAsFolder.m_sLeafName).TrimStart('/').Replace("'", "''");
                // For example, "Shared Documents/report.docx" gives folder "Shared Documents" and
                // leaf "report.docx". For a bare "report.docx", LastIndexOf is -1, so the leaf is
                // the whole name, and root DirName "" with LeafName "Shared Documents" gives
                // "/Shared Documents", trimmed to "Shared Documents". If GetListAsFolder returns
                // null, reading m_sDirName throws and the call returns null.
                string leaf = sFileName.Substring(sFileName.LastIndexOf("/") + 1);

                string sQuery = "use [" + m_sContentDB + "]\n ";
                // This overload searches Docs whatever the base type, so it finds only items that
                // have a Docs file row.
                sQuery = sQuery + "SELECT " + CDirectAccessQuery.sQueryGetListItem + " from Docs where ListId = '" + m_gListGuid.ToString() + "' and DirName = N'"
                                + folder + "' and LeafName = N'" + leaf + "' and DoclibRowId <> 0 and Type = 0 ";

                CSingletonSPSQLConnection Connection = CSingletonSPSQLConnection.GetInstance();
                if (!Connection.runQueryWithResults(sQuery, out ds))
                {
                    m_sError = Connection.getErrorString();
                    return null;
                }

                if (ds.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + sQuery + "].";
                    return null;
                }

                CvSPListItem oCvSPListItem = null;
                oCvSPListItem = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, new Guid(ds.Tables[0].Rows[0]["Id"].ToString()), ds.Tables[0].Rows[0]["DirName"].ToString(),
                                         ds.Tables[0].Rows[0]["LeafName"].ToString(), ds.Tables[0].Rows[0]["DoclibRowId"].ToString(), ds.Tables[0].Rows[0]["Size"].ToString(), (int)ds.Tables[0].Rows[0]["UIVersion"],
                                         ds.Tables[0].Rows[0]["DocFlags"].ToString(), Convert.ToDateTime(ds.Tables[0].Rows[0]["TimeLastModified"].ToString()), ds.Tables[0].Rows[0]["SetupPath"].ToString(),
                                         ds.Tables[0].Rows[0]["VirusVendorID"].ToString(), ds.Tables[0].Rows[0]["VirusStatus"].ToString(), ds.Tables[0].Rows[0]["VirusInfo"].ToString(),
                                         Guid.Empty, ds.Tables[0].Rows[0]["Extension"].ToString(), 0);

                oCvSPListItem.m_ParentList = this;

                if (oCvSPListItem.m_s_nDoclibRowId.Length != 0)
                {
                    // userdata lookup
                    sQuery = "use [" + m_sContentDB + "]\n ";
                    // Unlike the GUID overload, this query runs for every base type and also
                    // requires tp_DeleteTransactionId = 0. Its failures return null directly
                    // instead of throwing into the catch.
                    sQuery = sQuery + "select * from UserData where tp_ListId = '" + m_gListGuid.ToString() + "' and tp_ID = "
                                    + oCvSPListItem.m_s_nDoclibRowId.ToString() + " and tp_IsCurrent = 1 and tp_DeleteTransactionId = 0";

                    ds = null;
                    if (!Connection.runQueryWithResults(sQuery, out ds))
                    {
                        m_sError = Connection.getErrorString();
                        return null;
                    }
                    if (ds.Tables[0].Rows.Count != 1)
                    {
                        m_sError = "Invalid no of rows returned by query [" + sQuery + "].";
                        return null;
                    }
                    oCvSPListItem.SetAllUserData((int)ds.Tables[0].Rows[0]["tp_Version"], ds.Tables[0].Rows[0]["tp_Author"].ToString(), ds.Tables[0].Rows[0]["tp_Editor"].ToString(),
                                  ds.Tables[0].Rows[0]["tp_Modified"].ToString(), ds.Tables[0].Rows[0]["tp_Created"].ToString(), ds.Tables[0].Rows[0]["tp_Ordering"].ToString(),
                                  (bool)ds.Tables[0].Rows[0]["tp_HasAttachment"], (int)ds.Tables[0].Rows[0]["tp_ModerationStatus"], (bool)ds.Tables[0].Rows[0]["tp_IsCurrent"],
                                  ds.Tables[0].Rows[0]["tp_ItemOrder"].ToString(), ds.Tables[0].Rows[0]["tp_InstanceID"].ToString(), new Guid(ds.Tables[0].Rows[0]["tp_GUID"].ToString()), ds.Tables[0].Rows[0]["tp_Size"].ToString());

                    oCvSPListItem.m_Fields = m_ListFields;
                    oCvSPListItem.SetFieldValue(ds.Tables[0].Rows[0]);
                }
                return oCvSPListItem;
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                return null;
            }
            finally
            {
                if (ds != null)
                    ds.Dispose();
            }
        }

        /// <summary>
        /// This function returns list items list
        /// </summary>
        /// <param name="listCvSPListItem">list of cvspitem objects</param>
        /// <returns>true for success, false for failure</returns>

        public bool GetListItems(out List<CvSPListItem> listCvSPListItem)
        {
            // The items are built without user data or field values, and this method does not set
            // their m_ParentList. A successful query with no rows returns true and leaves the out
            // list null.
            listCvSPListItem = null;
            m_sError = "";
            DataSet ds = null;
            try
            {
                string sQuery = "use [" + m_sContentDB + "]\n";
                if (m_nBaseType != (int)CvSPBaseType.DocumentLibrary)
                {
                    // Every UserData row of the list is paired with the single root folder row, so
                    // each item gets the root folder path as its DirName.
                    sQuery = sQuery + "SELECT UserData.*, Docs.DirName + '/' + Docs.LeafName As DirName from UserData, Docs where tp_ListId = '"
                                    + m_gListGuid.ToString() + "' and Docs.ListId = '" + m_gListGuid.ToString() + "' and Docs.Id = '" + m_gRootFolder.ToString() + "' ";
                }
                else
                {
                    // The subquery builds the root folder's full path from its Docs row and keeps
                    // files whose DirName equals that path, so files inside subfolders are not
                    // included.
                    sQuery = sQuery + "SELECT " + CDirectAccessQuery.sQueryGetListItems + " from Docs where ListId = '" + m_gListGuid.ToString() + "' and DirName = (select DirName + '/' + LeafName \t\t\t\t"
                                    + "from Docs where Id = '" + m_gRootFolder.ToString() + "') and Type = 0 and DoclibRowId <> 0 ";
                }

                CSingletonSPSQLConnection Connection = CSingletonSPSQLConnection.GetInstance();
                if (!Connection.runQueryWithResults(sQuery, out ds))
                {
                    m_sError = Connection.getErrorString();
                    return false;
                }
                int nRowCount = ds.Tables[0].Rows.Count;

                if (nRowCount == 0)
                {
                    return true;
                }

                listCvSPListItem = new List<CvSPListItem>(nRowCount);

                CvSPListItem oCvSPListItem = null;
                if (m_nBaseType != (int)CvSPBaseType.DocumentLibrary)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Same mapping as GetListItem's UserData branch: tp_ID is passed as both
                        // the leaf name and the row id.
                        oCvSPListItem = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, new Guid(dr["tp_GUID"].ToString()), dr["DirName"].ToString(),
                                              dr["tp_ID"].ToString(), dr["tp_ID"].ToString(), dr["tp_Size"].ToString(), (int)dr["tp_Version"],
                                              "", Convert.ToDateTime(dr["tp_Modified"].ToString()), "", "", "", "", m_gRootFolder, "", 0);
                        listCvSPListItem.Add(oCvSPListItem);
                    }
                }
                else
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Here library items get m_gRootFolder in the position where GetListItem
                        // passes Guid.Empty.
                        oCvSPListItem = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, new Guid(dr["Id"].ToString()), dr["DirName"].ToString(),
                                              dr["LeafName"].ToString(), dr["DoclibRowId"].ToString(), dr["Size"].ToString(), (int)dr["UIVersion"],
                                              dr["DocFlags"].ToString(), Convert.ToDateTime(dr["TimeLastModified"].ToString()), dr["SetupPath"].ToString(),
                                              dr["VirusVendorID"].ToString(), dr["VirusStatus"].ToString(), dr["VirusInfo"].ToString(), m_gRootFolder, dr["Extension"].ToString(), 0);
                        listCvSPListItem.Add(oCvSPListItem);
                    }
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
                if (ds != null)
                    ds.Dispose();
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

        /// <summary>
        /// This function is useful to fetch almost all field properties of a list field
        /// </summary>
        /// <param name="newField">reference of the field property</param>
        /// <param name="childNode">xml node from which the fractions of field properties has to be fetched </param>

        private void GetBasicPropertiesOfField(ref CvSPField newField, XmlNode childNode)
        {

            // FieldRef nodes are marked as references; every other node name is treated as a full
            // field definition.
            if (childNode.Name == "FieldRef")
            {
                newField.bIsRefField = true;
            }
            else
            {
                newField.bIsRefField = false;
            }

            // Each attribute is parsed in its own try, so a value that fails to convert skips only
            // that attribute and the remaining attributes are still read.
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "Name":
                            newField.sName = attribute.Value;
                            break;
                        case "DisplayName":
                            newField.sDisplayName = attribute.Value;
                            break;
                        case "StaticName":
                            newField.sStaticName = attribute.Value;
                            break;
                        case "ColName":
                            newField.sColumnName = attribute.Value;
                            // The type comes from the storage column as well as the Type
                            // attribute. Attributes are read in document order, so whichever of
                            // Type and ColName comes later decides sType, except that lookup, user
                            // and calculated types already read are kept. For example, a field
                            // with Type="Choice" on a varchar column stays Choice only if Type has
                            // already been read when ColName is handled.
                            newField.DataType = CvSPListItem.CheckAndReturnDataType(newField.sColumnName);
                            if (newField.sType == "Lookup" || newField.sType == "LookupMulti" || newField.sType == "User" || newField.sType == "UserMulti" || newField.sType == "Calculated")
                                break;
                           
                            // Column data types with no case below leave sType unchanged.
                            switch( newField.DataType )
                            {
                                case CvSPDataType.DT_VARCHAR:
                                    if (newField.sType != "Choice" && newField.sType != "MultiChoice")
                                    {
                                        newField.sType = "Text";
                                    }
                                    break;

                                case CvSPDataType.DT_TEXT:
                                    //Adding additional type for Target_x0020_Audiences to work properly
                                    if (newField.sStaticName == "Target_x0020_Audiences")
                                    {
                                        newField.sType = "TargetTo";
                                    }
                                    else
                                    {
                                        newField.sType = "Note";
                                    }
                                    break;

                                case CvSPDataType.DT_DATETIME:
                                    newField.sType = "DateTime";
                                    break;

                                // Integer, Counter, Boolean and Guid, like TargetTo above, have no
                                // case in GetListFields' type switch. Fields typed this way are
                                // kept as plain CvSPField objects without type-specific
                                // properties.
                                case CvSPDataType.DT_INT:
                                    newField.sType = "Integer";
                                    break;

                                case CvSPDataType.DT_FLOAT:
                                    // A Currency type read earlier survives a float column, so the
                                    // field still becomes a CvSPFieldCurrency. Any other earlier
                                    // type becomes Number.
                                    if (newField.sType != "Currency")
                                    {
                                        newField.sType = "Number";
                                    }
                                    break;

                                case CvSPDataType.DT_SHORT:
                                    newField.sType = "Counter";
                                    break;

                                case CvSPDataType.DT_BOOLEAN:
                                    newField.sType = "Boolean";
                                    break;

                                case CvSPDataType.DT_GUID:
                                    newField.sType = "Guid";
                                    break;
                            }
                            break;
                        case "Description":
                            newField.sDescription = attribute.Value;
                            break;
                        case "Type":
                            newField.sType = attribute.Value;
                            break;
                        case "Required":
                            // Only the exact upper-case TRUE and FALSE change the flag. Any other
                            // text, such as "true", leaves the earlier value in place.
                            if (attribute.Value == "FALSE")
                            {
                                newField.bRequired = false;
                            }
                            if (attribute.Value == "TRUE")
                            {
                                newField.bRequired = true;
                            }
                            break;
                        case "RowOrdinal":
                            newField.sRowOrdinal = attribute.Value;
                            break;
                        case "ReadOnly":
                            if (attribute.Value == "TRUE")
                            {
                                newField.bReadOnly = true;
                            }
                            if (attribute.Value == "FALSE")
                            {
                                newField.bReadOnly = false;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    string msg = ex.Message;
                }
            }
            // The text of Default and DefaultFormula children becomes the field's default. Other
            // children are left to the type-specific readers.
            foreach (XmlNode node in childNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "Default":
                        newField.sDefault = node.InnerText;
                        break;
                    case "DefaultFormula":
                        newField.sDefaultFormula = node.InnerText;
                        break;
                }
            }
            // A reference with no StaticName attribute gets its Name copied into both StaticName
            // and DisplayName.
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
        /// A MaxLength that is not a valid Int32 throws inside the try and is skipped, leaving
        /// nMaxLength unchanged.
        /// </summary>
        private void GetTextFieldProperties(ref CvSPFieldText textField, XmlNode childNode)
        {
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "MaxLength":
                            textField.nMaxLength = Convert.ToInt32(attribute.Value);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        private void GetNoteFieldProperties(ref CvSPFieldNote noteField, XmlNode childNode)
        {
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "UnlimitedLengthInDocumentLibrary":
                            if (attribute.Value == "TRUE")
                            {
                                noteField.bUnlimitedLengthInDocumentLibrary = true;
                            }
                            if (attribute.Value == "FALSE")
                            {
                                noteField.bUnlimitedLengthInDocumentLibrary = false;
                            }
                            break;
                        case "NumLines":
                            noteField.nNumLines = Convert.ToInt32(attribute.Value);
                            break;
                        case "Sortable":
                            if (attribute.Value == "FALSE")
                            {
                                noteField.bSortable = false;
                            }
                            if (attribute.Value == "TRUE")
                            {
                                noteField.bSortable = true;
                            }
                            break;
                        case "RichText":
                            // The presence of RichText alone marks the note as multi-line,
                            // whatever its value. The value then sets bIsRichText only when it is
                            // exactly TRUE or FALSE.
                            noteField.bMultiLineField = true;
                            if (attribute.Value == "FALSE")
                            {
                                noteField.bIsRichText = false;
                            }
                            if (attribute.Value == "TRUE")
                            {
                                noteField.bIsRichText = true;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        private void GetChoiceFieldProperties(ref CvSPFieldChoice choiceField, XmlNode childNode)
        {
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "Format":
                            choiceField.sFormat = attribute.Value;
                            break;
                        case "FillInChoice":
                            if (attribute.Value == "FALSE")
                            {
                                choiceField.bFillInChoice = false;
                            }
                            if (attribute.Value == "TRUE")
                            {
                                choiceField.bFillInChoice = true;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
            // Each CHOICES child creates a new collection, so with two of them only the last one's
            // entries would remain. CHOICE texts are kept in document order without removing
            // duplicates, and with no CHOICES child, Choices is left as it was.
            foreach (XmlNode node in childNode.ChildNodes)
            {
                if (node.Name == "CHOICES")
                {
                    choiceField.Choices = new StringCollection();
                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        if (subNode.Name == "CHOICE")
                        {
                            choiceField.Choices.Add(subNode.InnerText);
                        }
                    }
                }
            }
        }

        private void GetNumberFieldProperties(ref CvSPFieldNumber numberField, XmlNode childNode)
        {
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "Min":
                            numberField.dMin = Convert.ToDouble(attribute.Value);
                            break;
                        case "Max":
                            numberField.dMax = Convert.ToDouble(attribute.Value);
                            break;
                        case "Percentage":
                            if (attribute.Value == "FALSE")
                            {
                                numberField.bPercentage = false;
                            }
                            if (attribute.Value == "TRUE")
                            {
                                numberField.bPercentage = true;
                            }
                            break;
                        case "Decimals":
                            numberField.nDecimals = Convert.ToInt32(attribute.Value);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        /// <summary>
        /// Min, Max and Decimals are handled as for numbers, plus LCID, which is read as an integer
        /// locale id.
        /// </summary>
        private void GetCurrencyFieldProperties(ref CvSPFieldCurrency currencyField, XmlNode childNode)
        {
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "Min":
                            currencyField.dMin = Convert.ToDouble(attribute.Value);
                            break;
                        case "Max":
                            currencyField.dMax = Convert.ToDouble(attribute.Value);
                            break;
                        case "Decimals":
                            currencyField.nDecimals = Convert.ToInt32(attribute.Value);
                            break;
                        case "LCID":
                            currencyField.nLCID = Convert.ToInt32(attribute.Value);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        private void GetDateTimeFieldProperties(ref CvSPFieldDateTime datetimeField, XmlNode childNode)
        {
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "Format":
                            datetimeField.sFormat = attribute.Value;
                            break;// it contains values : DateOnly DateTime 

                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        /// <summary>
        /// ResultType is stored as plain text, and Percentage follows the same exact TRUE/FALSE
        /// rule used elsewhere.
        /// </summary>
        private void GetCalculatedField(ref CvSPFieldCalculated calculatedField, XmlNode childNode)
        {
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "Format":
                            calculatedField.sFormat = attribute.Value;
                            break;// it contains values : DateOnly DateTime 
                        case "Percentage":
                            if (attribute.Value == "TRUE")
                            {
                                calculatedField.bPercentage = true;
                            }
                            if (attribute.Value == "FALSE")
                            {
                                calculatedField.bPercentage = false;
                            }
                            break;
                        case "Decimals":
                            calculatedField.nDecimals = Convert.ToInt32(attribute.Value);
                            break;
                        case "LCID":
                            calculatedField.nLCID = Convert.ToInt32(attribute.Value);
                            break;
                        case "ResultType":
                            calculatedField.sResultType = attribute.Value;
                            break;

                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
            foreach (XmlNode node in childNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "Formula":
                        // Kept XML-escaped: the backup writes it as it is into its metadata XML.
                        calculatedField.sFormula = node.InnerXml;
                        break;
                    case "FieldRefs":
                        // Collects the inner text of each FieldRef child. A FieldRef written as an
                        // empty element adds an empty string.
                        calculatedField.FieldRefs = new StringCollection();
                        foreach (XmlNode subNode in node.ChildNodes)
                        {
                            if (subNode.Name == "FieldRef")
                            {
                                calculatedField.FieldRefs.Add(subNode.InnerText);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// List must be GUID text. Anything else makes the Guid constructor throw, which skips the
        /// attribute and leaves gList unchanged.
        /// </summary>
        private void GetLookupField(ref CvSPFieldLookup lookupField, XmlNode childNode)
        {
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "List":
                            lookupField.gList = new Guid(attribute.Value);
                            break;
                        case "ShowField":
                            lookupField.sShowField = attribute.Value;
                            break;
                        case "UnlimitedLengthInDocumentLibrary":
                            if (attribute.Value == "TRUE")
                            {
                                lookupField.bUnlimitedLengthInDocumentLibrary = true;
                            }
                            if (attribute.Value == "FALSE")
                            {
                                lookupField.bUnlimitedLengthInDocumentLibrary = false;
                            }
                            break;
                        case "Mult":
                            if (attribute.Value == "TRUE")
                            {
                                lookupField.bMulti = true;
                            }
                            if (attribute.Value == "FALSE")
                            {
                                lookupField.bMulti = false;
                            }
                            break;
                        case "Sortable":
                            if (attribute.Value == "TRUE")
                            {
                                lookupField.bSortable = true;
                            }
                            if (attribute.Value == "FALSE")
                            {
                                lookupField.bSortable = false;
                            }
                            break;

                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        /// <summary>
        /// Unlike the lookup reader, this one keeps List as the raw string, so text that is not a
        /// GUID is stored too. UserSelectionScope is parsed as Int32.
        /// </summary>
        private void GetPersonOrGroupField(ref CvSPFieldPersonOrGroup personOrGroupField, XmlNode childNode)
        {
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "List":
                            personOrGroupField.sList = attribute.Value;
                            break;
                        case "ShowField":
                            personOrGroupField.sShowField = attribute.Value;
                            break;
                        case "UserSelectionMode":
                            personOrGroupField.sUserSelectionMode = attribute.Value;
                            break;
                        case "UserSelectionScope":
                            personOrGroupField.nUserSelectionScope = Convert.ToInt32(attribute.Value);
                            break;
                        case "Mult":
                            if (attribute.Value == "TRUE")
                            {
                                personOrGroupField.bMulti = true;
                            }
                            if (attribute.Value == "FALSE")
                            {
                                personOrGroupField.bMulti = false;
                            }
                            break;
                        case "Sortable":
                            if (attribute.Value == "TRUE")
                            {
                                personOrGroupField.bSortable = true;
                            }
                            if (attribute.Value == "FALSE")
                            {
                                personOrGroupField.bSortable = false;
                            }
                            break;

                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        private void GetLinkField(ref CvSPFieldLink linkField, XmlNode childNode)
        {
            foreach (XmlAttribute attribute in childNode.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "Format":
                            linkField.sFormat = attribute.Value;
                            break;
                        case "Col2Name":
                            linkField.sCol2Name = attribute.Value;
                            // Col2Name names a second storage column, and its data type is worked
                            // out the same way as ColName's.
                            linkField.col2DataType = CvSPListItem.CheckAndReturnDataType(linkField.sCol2Name);
                            break;
                            
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }
        /// <summary>
        /// Returns the cached list once built. An empty m_sFields returns null without building
        /// anything, so a later call checks again.
        /// </summary>
        public List<CvSPField> GetListFields()
        {
            m_sError = "";

            try
            {
                if (m_ListFields != null)
                {
                    return m_ListFields;
                }
                if (m_sFields.Length == 0)
                {
                    return null;
                }
                m_ListFields = new List<CvSPField>();

                // The stored text holds sibling field elements with no single root, which
                // XmlDocument rejects, so it is wrapped in one. For example, "<Field
                // Name='A'/><Field Name='B'/>" gives a root with two children and two entries.
                // With no '<' at all, Substring(-1) throws and the method returns null.
                string sFields = m_sFields.Substring(m_sFields.IndexOf('<'));
                sFields = "<CvSPListFieldsRootElement>" + sFields + "</CvSPListFieldsRootElement>";

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(sFields);
                // FirstChild is the wrapper element, because the wrapped text begins with it.
                XmlNode rootNode = xmldoc.FirstChild;
                XmlNodeList childNodes = rootNode.ChildNodes;
                foreach (XmlNode childNode in childNodes)
                {
                    CvSPField newField = new CvSPField();
                    newField.sFieldPropertyXml = childNode.OuterXml;//for database only
                    // Base properties are read into a plain CvSPField first. The type-specific
                    // class is then built from it and reads its own attributes from the same node.
                    GetBasicPropertiesOfField(ref newField, childNode);

                    // The switch sees sType as GetBasicPropertiesOfField left it, which may come
                    // from the column type rather than the Type attribute. For example,
                    // Type="Text" followed by a ColName that CheckAndReturnDataType reports as
                    // DT_INT ends as Integer and falls to the default branch.
                    switch (newField.sType)
                    {
                        case "Text":
                            CvSPFieldText newTextField = new CvSPFieldText(newField);
                            GetTextFieldProperties(ref newTextField, childNode);
                            m_ListFields.Add(newTextField);
                            break;
                        case "Note":
                            CvSPFieldNote newNoteField = new CvSPFieldNote(newField);
                            GetNoteFieldProperties(ref newNoteField, childNode);
                            m_ListFields.Add(newNoteField);
                            break;
                        case "Choice":
                        case "MultiChoice":
                            CvSPFieldChoice newChoiceField = new CvSPFieldChoice(newField);
                            GetChoiceFieldProperties(ref newChoiceField, childNode);
                            m_ListFields.Add(newChoiceField);
                            break;
                        case "Number":
                            CvSPFieldNumber newNumberField = new CvSPFieldNumber(newField);
                            GetNumberFieldProperties(ref newNumberField, childNode);
                            m_ListFields.Add(newNumberField);
                            break;
                        case "Currency":
                            CvSPFieldCurrency newCurrencyField = new CvSPFieldCurrency(newField);
                            GetCurrencyFieldProperties(ref newCurrencyField, childNode);
                            m_ListFields.Add(newCurrencyField);
                            break;
                        case "DateTime":
                            CvSPFieldDateTime newDateTimeField = new CvSPFieldDateTime(newField);
                            GetDateTimeFieldProperties(ref newDateTimeField, childNode);
                            m_ListFields.Add(newDateTimeField);
                            break;
                        case "Calculated":
                            CvSPFieldCalculated newCalculatedField = new CvSPFieldCalculated(newField);
                            GetCalculatedField(ref newCalculatedField, childNode);
                            m_ListFields.Add(newCalculatedField);
                            break;
                        case "Lookup":
                        case "LookupMulti":
                            CvSPFieldLookup newLookupField = new CvSPFieldLookup(newField);
                            GetLookupField(ref newLookupField, childNode);
                            m_ListFields.Add(newLookupField);
                            break;
                        case "User":
                        case "UserMulti":
                            CvSPFieldPersonOrGroup newPersonOrGroupField = new CvSPFieldPersonOrGroup(newField);
                            GetPersonOrGroupField(ref newPersonOrGroupField, childNode);
                            m_ListFields.Add(newPersonOrGroupField);
                            break;
                        case "URL":
                            CvSPFieldLink newLinkField = new CvSPFieldLink(newField);
                            GetLinkField(ref newLinkField, childNode);
                            m_ListFields.Add(newLinkField);
                            break;
                        default:
                            //currently  group memberships , groupCallback, note, counter, unknown, placeholder, 
                            //recurrence, allday events, location are not implemented
                            m_ListFields.Add(newField);
                            break;
                    }
                }
                return m_ListFields;

            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                return null;
            }
        }

        public string GetPermissions()
        {
            return "";
        }


        /// <summary>
        /// This function returns list views
        /// </summary>
        /// <param name="listCvSPView">list of cvspviews</param>
        /// <returns>true for success, false for failure</returns>

        List<CvSPView> m_Views = null;
        /// <summary>
        /// Caches only a non-empty result. With no matching rows it returns true and a null list,
        /// and the next call queries again.
        /// </summary>
        public bool GetViews(out List<CvSPView> listCvSPView)
        {
            listCvSPView = null;
            if (m_Views != null)
            {
                listCvSPView = m_Views;
                return true;
            }
            DataSet ds = null;
            try
            {
                string sQuery = "use [" + m_sContentDB + "]\n ";
                // Only WebParts rows of this site and list with a non-empty tp_BaseViewID are read
                // as views.
                sQuery = sQuery + "select * from WebParts where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ListId = '" + m_gListGuid.ToString() + "' and tp_BaseViewID <> '' ";

                CSingletonSPSQLConnection Connection = CSingletonSPSQLConnection.GetInstance();
                if (!Connection.runQueryWithResults(sQuery, out ds))
                {
                    m_sError = Connection.getErrorString();
                    return false;
                }
                int nRowCount = ds.Tables[0].Rows.Count;

                if (nRowCount == 0)
                {
                    return true;
                }

                CvSPView newView = null;
                m_Views = new List<CvSPView>();
                
                for (int i = 0; i < nRowCount; i++)
                {
                    // tp_IsIncluded, tp_FrameState and tp_Size are read through their text form
                    // into Convert.ToBoolean, ToInt16 and ToInt64. A bit column gives "True" or
                    // "False". A DBNull gives empty text, which throws and fails the whole call,
                    // as does an empty tp_ID or tp_PageUrlID for the Guid constructor.
                    newView = new CvSPView(m_gSiteGuid, m_gListGuid, m_sContentDB, ds.Tables[0].Rows[i]["tp_DisplayName"].ToString(), new Guid(ds.Tables[0].Rows[i]["tp_ID"].ToString()), ds.Tables[0].Rows[i]["tp_Type"].ToString(),
                                           ds.Tables[0].Rows[i]["tp_Flags"].ToString(), ds.Tables[0].Rows[i]["tp_BaseViewID"].ToString(), ds.Tables[0].Rows[i]["tp_Version"].ToString(), new Guid(ds.Tables[0].Rows[i]["tp_PageUrlID"].ToString()), ds.Tables[0].Rows[i]["tp_PartOrder"].ToString(),
                                           ds.Tables[0].Rows[i]["tp_ZoneID"].ToString(), Convert.ToBoolean(ds.Tables[0].Rows[i]["tp_IsIncluded"].ToString()), Convert.ToInt16(ds.Tables[0].Rows[i]["tp_FrameState"].ToString()), ds.Tables[0].Rows[i]["tp_View"].ToString(),
                                           ds.Tables[0].Rows[i]["tp_WebPartTypeId"].ToString(), ds.Tables[0].Rows[i]["tp_UserID"].ToString(), ds.Tables[0].Rows[i]["tp_Source"].ToString(), Convert.ToInt64(ds.Tables[0].Rows[i]["tp_Size"].ToString()));

                    newView.m_ParentList = this;
                    m_Views.Add(newView);
                }
                // Callers receive the cached list itself, so changes they make to it show up in
                // later calls.
                listCvSPView = m_Views;
                return true;
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                return false;
            }
            finally
            {
                if (ds != null)
                    ds.Dispose();
            }
        }

        /// <summary>
        /// This function fetches alerts
        /// </summary>
        /// <returns>alerts or null</returns>

        public List<CvSPAlert> GetAlerts()
        {
            DataSet ds = null;
            // Returns null both when the list has no list-level alerts and on any failure.
            // Exceptions are swallowed here without setting m_sError.
            List<CvSPAlert> sAlerts = null;
            try
            {
                
                // One batch returns two result sets: Tables[0] holds immediate subscriptions and
                // Tables[1] scheduled ones. ItemId is Null keeps subscriptions on the list as a
                // whole rather than on a single item.
                string sQuery = "use [" + m_sContentDB + "] select Id, EventType, UserId, UserEmail, ListTitle, ListServerTemplate  from ImmedSubscriptions  where ImmedSubscriptions.ListId = '" + m_gListGuid.ToString() + "' and ItemId is Null  \n" +
                                "select Id, NotifyFreq, EventType, UserId, UserEmail, ListTitle, ListServerTemplate  from SchedSubscriptions  where ListId = '" + m_gListGuid.ToString() + "' and ItemId is Null  ";

                CSingletonSPSQLConnection Connection = CSingletonSPSQLConnection.GetInstance();
                if (!Connection.runQueryWithResults(sQuery, out ds))
                {
                    m_sError = Connection.getErrorString();
                    return null;
                }
                int nImmdRowCount = ds.Tables[0].Rows.Count;
                // Both result sets must be present; if the batch yields only one, reading
                // Tables[1] throws and the method returns null.
                int nSchdRowCount = ds.Tables[1].Rows.Count;

                if (nImmdRowCount == 0 && nSchdRowCount == 0)
                {
                    return null;
                }

                sAlerts = new List<CvSPAlert>();
                DataRow dr = null;
                string sUserIds = "";
                bool bUserIdsAdded = true;
                for (int i = 0; i < nImmdRowCount; i++)
                {
                    CvSPAlert sCvSPAlert = null;
                    dr = ds.Tables[0].Rows[i];
                    string sListTitle = dr["ListTitle"].ToString();
                    // For example, a list titled "Tasks" gives alerts titled "Tasks: All items".
                    sListTitle = sListTitle + ": All items";
                    sCvSPAlert = new CvSPAlert(new Guid(dr["Id"].ToString()), m_gSiteGuid, m_gListGuid, "", (int)dr["EventType"], (int)dr["UserId"], sListTitle);
                    sAlerts.Add(sCvSPAlert);

                    // bUserIdsAdded lets only the very first id across both loops start the string
                    // without a comma. For example, immediate users 5 and 7 and scheduled user 5
                    // give "5,7,5", and with no immediate rows the scheduled loop's first row
                    // starts the string.
                    if (i == 0 && bUserIdsAdded != false)
                    {
                        sUserIds = ((int)dr["UserId"]).ToString();
                        bUserIdsAdded = false;
                    }
                    else
                    {
                        sUserIds = sUserIds + "," + ((int)dr["UserId"]).ToString();
                    }
                }
                for (int i = 0; i < nSchdRowCount; i++)
                {
                    CvSPAlert sCvSPAlert = null;
                    dr = ds.Tables[1].Rows[i];
                    string sListTitle = dr["ListTitle"].ToString();
                    sListTitle = sListTitle + ": All items";
                    // Scheduled alerts use the constructor overload that also takes NotifyFreq.
                    sCvSPAlert = new CvSPAlert(new Guid(dr["Id"].ToString()), m_gSiteGuid, m_gListGuid, "", (int)dr["EventType"], (int)dr["UserId"], (int)dr["NotifyFreq"], sListTitle);
                    sAlerts.Add(sCvSPAlert);

                    if (i == 0 && bUserIdsAdded != false)
                    {
                        sUserIds = ((int)dr["UserId"]).ToString();
                        bUserIdsAdded = false;
                    }
                    else
                    {
                        sUserIds = sUserIds + "," + ((int)dr["UserId"]).ToString();
                    }
                }

                if (sUserIds != "")
                {
                    // Repeated ids do no harm: IN matches each id once, and distinct together with
                    // the ContainsKey check below keeps one login per id.
                    sQuery = "use [" + m_sContentDB + "] select distinct tp_ID, tp_Login from UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID in (" + sUserIds + ") ";

                    ds = null;
                    if (!Connection.runQueryWithResults(sQuery, out ds))
                    {
                        m_sError = Connection.getErrorString();
                        return null;
                    }
                    int nRowCount = ds.Tables[0].Rows.Count;

                    if (nRowCount == 0)
                    {
                        return null;
                    }
                    Hashtable sUserLogins = new Hashtable(nRowCount);
                    for (int i = 0; i < nRowCount; i++)
                    {
                        dr = ds.Tables[0].Rows[i];
                        if (!sUserLogins.ContainsKey((int)dr["tp_ID"]))
                        {
                            sUserLogins.Add((int)dr["tp_ID"], dr["tp_Login"].ToString());
                        }
                    }

                    foreach (CvSPAlert curAlert in sAlerts)
                    {
                        // An alert whose user has no UserInfo row gets a null login, because the
                        // Hashtable indexer returns null for a missing key.
                        string sUserLogin = (string)sUserLogins[curAlert.m_nUserId];
                        curAlert.m_sLoginName = sUserLogin;
                    }
                }
                return sAlerts;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (ds != null)
                    ds.Dispose();
            }
        }

        public bool GetWorkFlowInformation(CvSPSite oCvSPSite, CvSPWeb oCvSPWeb, out string sXmlWorkFlowInfo)
        {
            sXmlWorkFlowInfo = "";
            return true;
        }
        
        public DateTime GetLastModifiedTime()
        {
            // Returns the stored value without querying. It is DateTime.MinValue for lists built
            // by a constructor that does not set it.
            return m_dtModified;
        }

        public bool IsEnabledVersioning()
        {
            // True when either the MajorVersion bit or the 0x80000 bit is set. With the -1 flags
            // from the parameterless constructor every bit is set, so this check and the other
            // non-inverted checks return true.
            return Convert.ToBoolean(Convert.ToBoolean((m_lFlags & CvListFlag.MajorVersion) == CvListFlag.MajorVersion) || Convert.ToBoolean((m_lFlags & 0x80000) == 0x80000 ));
        }

        public bool IsAttchmentsEnabled()
        {
            // Inverted: attachments count as enabled when the AttchmentsEnabled bit is clear, so
            // flags of -1 give false.
            return !Convert.ToBoolean((m_lFlags & CvListFlag.AttchmentsEnabled) == CvListFlag.AttchmentsEnabled);
        }

        public bool IsAllowContentTypes()
        {
            return Convert.ToBoolean((m_lFlags & CvListFlag.AllowContentTypes) == CvListFlag.AllowContentTypes);
        }

        public bool IsEnabledModeration()
        {
            // Tests for any nonzero result rather than equality with the mask, so if the mask has
            // several bits, any one of them being set gives true.
            return Convert.ToBoolean(m_lFlags & CvListFlag.EnableModeration);
        }

        public bool IsEnabledFolderCreation()
        {
            // Inverted like the attachments check: folder creation counts as enabled when the bit
            // is clear.
            return !Convert.ToBoolean((m_lFlags & CvListFlag.EnableFolderCreation) == CvListFlag.EnableFolderCreation);
        }

        public bool IsCrawl()
        {
            // This mask is above 32 bits, so it is a long constant and tests the upper half of the
            // 64-bit flags. The result is inverted: crawling counts as on when the bit is clear.
            return !Convert.ToBoolean((m_lFlags & CvListFlag.Crawl) == CvListFlag.Crawl);
        }

        public bool IsRequireCheckout()
        {
            return Convert.ToBoolean(((m_lFlags & CvListFlag.RequireCheckout) == CvListFlag.RequireCheckout));
        }

        public CvDefaultItemOpen IsDefaultItemOpenClientApplication()
        {
            // Returns a CvDefaultItemOpen value, not a bool: a set DefaultItemOpen bit gives
            // Browser and a clear bit gives PreferClient.
            if (Convert.ToBoolean((m_lFlags & CvListFlag.DefaultItemOpen) == CvListFlag.DefaultItemOpen))
            {
                return CvDefaultItemOpen.Browser;
            }
            else
            {
                return CvDefaultItemOpen.PreferClient;
            }
        }
    }
}
