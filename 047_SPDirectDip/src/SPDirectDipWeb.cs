/*
 * Reads site, web and file metadata straight from configuration and content databases through the
 * shared SPSQLConnection singleton, and defines the enums and flag constants used for lists,
 * views, alerts and templates. CvSPSite carries a site's guid and database names: PopulateSite
 * fills its redirect fields from SiteMap, while GetPortalWeb, GetWeb and GetWebs build CvSPWeb
 * objects from the content database and derive each web's absolute URL from the site's m_sFullUrl.
 * CvSPFile returns a document's bytes either from disk, when m_sSetupPath is set, or from the Docs
 * or DocVersions table. Failures come back as false or null, with the reason stored in m_sError
 * for GetError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;


using System.IO;

namespace SPDirectDip
{
    /// <summary>
    /// Holds one site's identity and the database names needed to query it. Its fields are set by a
    /// constructor or by PopulateSite, and m_PortalWeb caches what GetPortalWeb builds.
    /// </summary>
    public class CvSPSite
    {
        public string       m_sUrl;
        /// <summary>
        /// Absolute site URL. GetPortalWeb and GetWebs keep only its scheme and host, up to the
        /// first slash after "//", and append a web's relative URL to that.
        /// </summary>
        public string       m_sFullUrl;
        public Guid         m_gSiteGuid;
        /// <summary>
        /// Content database name. Every use wraps it in brackets with "]" doubled, so the name
        /// stays one bracketed identifier.
        /// </summary>
        public string       m_sContentDB;
        public Guid         m_gVSGuid;
        /// <summary>
        /// Configuration database that PopulateSite switches to with a use statement before it
        /// reads SiteMap.
        /// </summary>
        public string       m_sConfigDB;
        /// <summary>
        /// Filled by PopulateSite from the RedirectUrl column.
        /// </summary>
        public string       m_sRedirectUrl;
        /// <summary>
        /// Filled by PopulateSite from the HostHeaderIsSiteName column.
        /// </summary>
        public bool         m_bHostHeaderIsSiteName;
        /// <summary>
        /// Passed into every fully populated CvSPWeb that GetWeb builds.
        /// </summary>
        public bool         m_bAnonymousAccess;
        /// <summary>
        /// Once GetPortalWeb has set this, later calls return it without querying again.
        /// </summary>
        protected CvSPWeb   m_PortalWeb;
        /// <summary>
        /// Message from the last failure, read through GetError.
        /// </summary>
        private string      m_sError;

        /// <summary>
        /// Starts with empty strings and Guid.Empty, so PopulateSite fails its guid check until a
        /// site guid is assigned.
        /// </summary>
        public CvSPSite()
        {
            m_sUrl = "";
            m_sFullUrl = "";
            m_gSiteGuid = Guid.Empty;
            m_sContentDB = "";
            m_gVSGuid = Guid.Empty;
            m_sConfigDB = "";
            m_sRedirectUrl = "";
            m_bHostHeaderIsSiteName = false;

            m_sError = "";
        }

        /// <summary>
        /// Sets only the guid and the two database names. The URL fields and m_sError keep their
        /// default null until another call assigns them.
        /// </summary>
        public CvSPSite( Guid gSiteGuid, string sContentDB, string sConfigDB )
        {
            m_gSiteGuid = gSiteGuid;
            m_sContentDB = sContentDB;
            m_sConfigDB = sConfigDB;
        }

        /// <summary>
        /// Takes every field from the caller, so no query runs and the object is usable without
        /// PopulateSite.
        /// </summary>
        public CvSPSite( string sUrl, 
                        string sFullUrl, 
                        Guid gSiteGuid,
                        string sContentDB, 
                        Guid gVSGuid, 
                        string sConfigDB, 
                        string sRedirectUrl,
                        bool bHostHeaderIsSiteName,
                        bool bAnonymousAccess )
        {
            m_sUrl = sUrl;
            m_sFullUrl = sFullUrl;
            m_gSiteGuid = gSiteGuid;
            m_sContentDB = sContentDB;
            m_gVSGuid = gVSGuid;
            m_sConfigDB = sConfigDB;
            m_sRedirectUrl = sRedirectUrl;
            m_bHostHeaderIsSiteName = bHostHeaderIsSiteName;
            m_bAnonymousAccess = bAnonymousAccess;
            m_sError = "";
        }

        public string GetError()
        {
            return m_sError;
        }

        /// <summary>
        /// Reads RedirectUrl and HostHeaderIsSiteName for m_gSiteGuid from SiteMap in the config
        /// database. Exactly one row must match; zero or several rows return false, with the query
        /// text and row count in m_sError.
        /// </summary>
        public bool PopulateSite()
        {
            DataSet theResultDS = null;

            try
            {
                if (m_gSiteGuid == Guid.Empty)
                {
                    m_sError = "Site Guid cannot be empty.";
                    return false;
                }

                // The use statement and the select go in one batch, so the select resolves in the
                // config database. Doubling "]" turns a name such as a]b into [a]]b], which keeps
                // it inside the brackets.
                string szQuery = "use [" + m_sConfigDB.Replace("]", "]]") + "]\n";
                szQuery += "select RedirectUrl, HostHeaderIsSiteName ";
                szQuery += "from SiteMap ";
                szQuery += "where Id = '" + m_gSiteGuid.ToString() + "'";

                SPSQLConnection.CSingletonSPSQLConnection oSC = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (oSC.runQueryWithResults(szQuery, out theResultDS) == false)
                {
                    m_sError = oSC.getErrorString();
                    return false;
                }

                // A missing site and a duplicated Id are both treated as failures here.
                int numRows = theResultDS.Tables[0].Rows.Count;
                if (numRows != 1)
                {
                    m_sError = "Query [" + szQuery + "] returned invalid [" + numRows + "] no of rows.";
                    return false;
                }

                this.m_sRedirectUrl = theResultDS.Tables[0].Rows[0][0].ToString();
                // ToString turns the bit value into True or False, which Convert.ToBoolean parses.
                // A DBNull becomes "", which throws, and the catch returns false.
                this.m_bHostHeaderIsSiteName = Convert.ToBoolean(theResultDS.Tables[0].Rows[0][1].ToString());
                return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                // The finally block runs on every return path, including the early returns inside
                // the try block, so the DataSet is always disposed.
                if (theResultDS != null)
                    theResultDS.Dispose();
            }
        }

        /// <summary>
        /// Stores the URLs, guid and database names, then runs the SiteMap lookup. These fields
        /// stay assigned even when the lookup fails.
        /// </summary>
        public bool PopulateSite( string sUrl,
                                  string sFullUrl,
                                  Guid gSiteGuid,
                                  string sContentDB,
                                  string sConfigDB )
        {
            m_sUrl = sUrl;
            m_sFullUrl = sFullUrl;
            m_gSiteGuid = gSiteGuid;
            m_sContentDB = sContentDB;
            m_sConfigDB = sConfigDB;

            return PopulateSite();
        }

        /// <summary>
        /// Returns the cached portal web, or reads PortalURL and PortalName for this site from
        /// Sites. A null result means either no row, with m_sError empty, or a failure, with
        /// m_sError set.
        /// </summary>
        public CvSPWeb GetPortalWeb()
        {
            DataSet theResultDS = null;

            // Cleared first so that an empty GetError after a null result means only that no Sites
            // row exists. The cached path also returns with an empty error.
            m_sError = "";

            if (m_PortalWeb != null)
            {
                return m_PortalWeb;
            }

            try
            {
                string szQuery = "use [" + this.m_sContentDB.Replace("]", "]]") + "]\n" + "select PortalURL, PortalName from Sites where Id = '" + m_gSiteGuid.ToString() + "' ";
                
                SPSQLConnection.CSingletonSPSQLConnection oSC = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (oSC.runQueryWithResults(szQuery, out theResultDS) == false)
                {
                    m_sError = oSC.getErrorString();
                    return null;
                }

                // No matching row is not reported as an error, unlike the row-count check that
                // follows.
                if (theResultDS.Tables[0].Rows.Count == 0) // no web with this site guid
                {
                    return null;
                }
                else if (theResultDS.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Query [" + szQuery + "] returned invalid no of rows [" + theResultDS.Tables[0].Rows.Count + "].";
                    return null;
                }

                string szPortalUrl = theResultDS.Tables[0].Rows[0]["PortalURL"].ToString();

                // Calculate the full Url of the web
                int iPosOfUrl = m_sFullUrl.IndexOf("//") + 2;
                int iPosOfSlash = m_sFullUrl.IndexOf('/', iPosOfUrl);
                string sWebFullUrl = (iPosOfSlash == -1 ? m_sFullUrl : m_sFullUrl.Substring(0, iPosOfSlash)) + szPortalUrl;

                // Sites supplies no web id, so the portal web gets Guid.Empty and takes its title
                // from PortalName afterwards.
                this.m_PortalWeb = new CvSPWeb( szPortalUrl, sWebFullUrl, System.Guid.Empty );
                this.m_PortalWeb.m_sTitle = theResultDS.Tables[0].Rows[0]["PortalName"].ToString();

                return m_PortalWeb;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (theResultDS != null)
                    theResultDS.Dispose();
            }
        }

        /// <summary>
        /// Finds the one web whose site-relative URL matches sFullUrl and builds a fully populated
        /// CvSPWeb from the row. Unless exactly one row comes back, oCvSPWeb stays null, the method
        /// returns false and m_sError says why.
        /// </summary>
        public bool GetWeb( string sFullUrl, out CvSPWeb oCvSPWeb)
        {
            m_sError = "";
            oCvSPWeb = null;

            DataSet theResultDS = null;

            try
            {
                // A null sFullUrl throws on Length and is reported through the catch block with
                // the exception's message.
                if (sFullUrl.Length == 0)
                {
                    m_sError = "Absolute url length of web cannot be 0.";
                    return false;
                }

                string szUrl = sFullUrl.Substring( sFullUrl.IndexOf("//") + 2 );
                if (szUrl.IndexOf('/') == -1 )
                {
                    szUrl = "";
                }
                else
                {
                    szUrl = szUrl.Substring( szUrl.IndexOf('/') + 1 );
                }

                string szQuery = "";
                string szDeclarations = "";

                // Both the statement text and its declaration list come from CDirectAccessQuery.
                // The site guid and URL are passed below as typed parameter values rather than
                // placed in the text.
                CDirectAccessQuery.GetWebBySiteRelativeUrl(out szQuery, out szDeclarations);

                SqlCommand cmd = new SqlCommand();  
                cmd.CommandType = CommandType.StoredProcedure;
                // Prefixing sp_executesql with the bracketed content database name runs the
                // statement in that database without a use batch.
                cmd.CommandText = "[" + m_sContentDB.Replace("]", "]]") + "].dbo.sp_executesql";

                SqlParameter p1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                p1.Value = szQuery;

                cmd.Parameters.Add(p1);

                // parameter 1
                SqlParameter pDec = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                pDec.Value = szDeclarations;
                cmd.Parameters.Add(pDec);

                // parameter 2
                SqlParameter p2 = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                // The parameter names @i_SiteGuid and @i_Url have to match the names declared in
                // the declaration text for sp_executesql to bind them.
                p2.Value = this.m_gSiteGuid;
                cmd.Parameters.Add(p2);
                // parameter 3
                SqlParameter p3 = new SqlParameter("@i_Url", SqlDbType.NVarChar);
                p3.Value = szUrl;
                cmd.Parameters.Add(p3);

                SPSQLConnection.CSingletonSPSQLConnection oSC = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (oSC.runCommand(cmd, ref theResultDS) == false)
                {
                    m_sError = oSC.getErrorString();
                    return false;
                }

                // Zero rows, meaning no web at that URL, is reported the same way as a duplicate.
                int numRows = theResultDS.Tables[0].Rows.Count;
                if (numRows != 1)
                {
                    m_sError = "Query [" + szQuery + "] returned invalid [" + numRows + "] no of rows.";
                    return false;
                }

                Guid gParentWebId = System.Guid.Empty;
                // A NULL ParentWebId reads as "", so gParentWebId stays Guid.Empty instead of
                // failing in the Guid constructor.
                if (theResultDS.Tables[0].Rows[0]["ParentWebId"].ToString() != "")
                    gParentWebId = new Guid(theResultDS.Tables[0].Rows[0]["ParentWebId"].ToString());

                DataRow dRow = theResultDS.Tables[0].Rows[0];

                // The direct casts, such as (int) for Author and (Int16) for DayLastAccessed, need
                // those columns non-null and of exactly those CLR types. The Convert calls parse
                // from text instead. Any mismatch throws into the catch block, and the method
                // returns false with oCvSPWeb left assigned.
                oCvSPWeb = new CvSPWeb( szUrl, 
                                        sFullUrl,
                                        new Guid(dRow["Id"].ToString()),
                                        gParentWebId,
                                        this.m_gSiteGuid,
                                        this.m_sContentDB,
                                        new Guid( dRow["FirstUniqueAncestorWebId"].ToString()),
                                        (int)dRow["Author"],
                                        dRow["Title"].ToString(), 
                                        dRow["Description"].ToString(),
                                        dRow["DefTheme"].ToString(),
                                        dRow["AlternateCSSUrl"].ToString(), 
                                        dRow["CustomJSUrl"].ToString(),
                                        dRow["AlternateHeaderUrl"].ToString(),
                                        (System.Int16)dRow["DayLastAccessed"],
                                        (int)dRow["WebTemplate"], 
                                        (int)dRow["Language"],
                                        (int)dRow["Locale"], 
                                        (System.Int16)dRow["TimeZone"],
                                        dRow["Time24"].ToString(), 
                                        dRow["CalendarType"].ToString(),
                                        dRow["AdjustHijriDays"].ToString(),
                                        Convert.ToInt16( dRow["ProvisionConfig"].ToString() ),
                                        (int)dRow["Flags"],
                                        Convert.ToInt16(dRow["Collation"].ToString()), 
                                        dRow["RequestAccessEmail"].ToString(),
                                        dRow["EmailEnabled"].ToString(),
                                        Convert.ToInt64( dRow["AnonymousPermMask"].ToString() ),
                                        this.m_bAnonymousAccess
                                    );
                // This back-reference is attached after construction because the constructor takes
                // only the site guid and database name, not this object.
                oCvSPWeb.SetParentSite(this);

                return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (theResultDS != null)
                    theResultDS.Dispose();
            } 

        }

        /// <summary>
        /// Lists the webs returned for this site as lightweight CvSPWeb objects carrying URLs, ids,
        /// parent id and template. An empty result returns true but leaves listCvSPWeb null, so
        /// callers have to check for null as well as for false.
        /// </summary>
        public bool GetWebs(out List<CvSPWeb> listCvSPWeb)
        {
            m_sError = "";
            listCvSPWeb = null;

            DataSet theResultDS = null;

            try
            {
                string szQuery = "";
                string szDeclarations = "";

                CDirectAccessQuery.GetWebs(out szQuery, out szDeclarations);

                SqlCommand cmd = new SqlCommand();  
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[" + m_sContentDB.Replace("]", "]]") + "].dbo.sp_executesql";

                SqlParameter p1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                p1.Value = szQuery;

                cmd.Parameters.Add(p1);

                // parameter 1
                SqlParameter pDec = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                pDec.Value = szDeclarations;
                cmd.Parameters.Add(pDec);

                // parameter 2
                SqlParameter p2 = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                p2.Value = this.m_gSiteGuid;
                cmd.Parameters.Add(p2);

                SPSQLConnection.CSingletonSPSQLConnection oSC = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (oSC.runCommand(cmd, ref theResultDS) == false)
                {
                    m_sError = oSC.getErrorString();
                    return false;
                }

                int numRows = theResultDS.Tables[0].Rows.Count;
                if (numRows == 0)
                {
                    return true;
                }

                // The capacity is sized to the row count, because each row adds exactly one web.
                listCvSPWeb = new List<CvSPWeb>(numRows);

                DataRow dr = null;
                for (int i=0; i<numRows; i++)
                {
                    dr = theResultDS.Tables[0].Rows[i];

                    string szUrl = dr["FullUrl"].ToString();

                    int iPosOfUrl = this.m_sFullUrl.IndexOf("//") + 2;
                    int iPosOfSlash = this.m_sFullUrl.IndexOf('/', iPosOfUrl);
                    string sFullUrl = (iPosOfSlash == -1 ? this.m_sFullUrl + "/" : this.m_sFullUrl.Substring(0, iPosOfSlash + 1)) + szUrl;

                    Guid gParentWebId = System.Guid.Empty;
                    if (dr["ParentWebId"].ToString() != "")
                        gParentWebId = new Guid(dr["ParentWebId"].ToString());

                    CvSPWeb oCvSPWeb = new CvSPWeb( szUrl,
                                                    sFullUrl, 
                                                    new Guid(dr["Id"].ToString()), 
                                                    gParentWebId,
                                                    this.m_gSiteGuid,
                                                    this.m_sContentDB );


                    // Set after construction because the six-argument constructor takes no
                    // template value.
                    oCvSPWeb.m_nWebTemplate = (int)dr["WebTemplate"];
                    listCvSPWeb.Add(oCvSPWeb);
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
                if (theResultDS != null)
                    theResultDS.Dispose();
            } 

        }
    }

    /// <summary>
    /// Identifies one document or document version by item guid and version number, and returns its
    /// content from disk or from the content database.
    /// </summary>
    public class CvSPFile
    {
        private string      m_s_nVirusVendorID = "";
        private string      m_s_nVirusStatus = "";
        private string      m_sVirusInfo = "";

        // attributes
        public Guid         m_gSiteGuid;
        public Guid         m_gWebGuid;
        public Guid         m_gListGuid;
        /// <summary>
        /// Database that GetFileContent switches to. Only the full constructor sets it.
        /// </summary>
        private string      m_sContentDB;

        public Guid         m_gItemGuid;
        public Guid         m_gParentGuid;  // for look up
        public string       m_sName;       // for saving as
        /// <summary>
        /// Chooses the source table. Current items and attachments are read from Docs by Id; any
        /// other version is read from DocVersions by Id and m_nVersion.
        /// </summary>
        public bool         m_bIsCurrent;
        /// <summary>
        /// Size kept as text. GetFileContent parses it with Convert.ToInt32 before a database read,
        /// so an empty or non-numeric value throws and the read returns false.
        /// </summary>
        public string       m_s_nSize;     // input               
        public int          m_nVersion;
        public string       m_s_dtTimeCreated;
        public string       m_s_nMetaInfoSize;
        public int          m_nDocFlags;       // bit mask 1 or 0 for virus scanned/ok
                                               // 0000 0000 0000 000?
                                               // scanned / ok
        public bool         m_bIsAttachment;

        /// <summary>
        /// When not empty, GetFileContent reads the file from disk instead of the database. A path
        /// without ':' is treated as relative to the registry TemplatePath.
        /// </summary>
        public string       m_sSetupPath = "";

        private string      m_sError;

        /// <summary>
        /// m_sSetupPath stays empty, so GetFileContent goes to the database. m_s_nSize starts as
        /// "", which cannot be parsed, so it must be set before a database read.
        /// </summary>
        public CvSPFile()
        {
            m_gSiteGuid = Guid.Empty;
            m_gWebGuid = Guid.Empty;
            m_gListGuid = Guid.Empty;
            m_sContentDB = "";

            m_gItemGuid = Guid.Empty;
            m_gParentGuid = Guid.Empty;
            m_s_nSize = "";
        }

        /// <summary>
        /// Copies every argument as given. Nothing is checked until GetFileContent runs.
        /// </summary>
        public CvSPFile(Guid            gSiteGuid,
                        Guid            gWebGuid,
                        Guid            gListGuid,
                        string          sContentDB,

                        Guid            gItemGuid,
                        Guid            gParentGuid,     // for look up
                        string          s_nSize,         // input                
                        string          sName,           // for saving as
                        bool            bIsCurrent,
                        int             nVersion,
                        int             nDocFlags,       // bit mask 1 or 0 for virus scanned/ok
                                                         // 0000 0000 0000 000?
                                                         // scanned / ok
                        string          s_dtTimeCreated,
                        string          s_nMetaInfoSize,
                        string          s_nVirusVendorID,
                        string          s_nVirusStatus,
                        string          sVirusInfo)
        {
            m_gSiteGuid = gSiteGuid;
            m_gWebGuid = gWebGuid;
            m_gListGuid = gListGuid;
            m_sContentDB = sContentDB;

            m_gItemGuid = gItemGuid;
            m_gParentGuid = gParentGuid;
            m_s_nSize = s_nSize;
            m_sName = sName;
            m_bIsCurrent = bIsCurrent;
            m_nVersion = nVersion;
            m_nDocFlags = nDocFlags;
            m_s_dtTimeCreated = s_dtTimeCreated;
            m_s_nMetaInfoSize = s_nMetaInfoSize;

            m_s_nVirusVendorID = s_nVirusVendorID;
            m_s_nVirusStatus = s_nVirusStatus;
            m_sVirusInfo = sVirusInfo;
        }

        public string GetError()
        {
            return m_sError;
        }

        /// <summary>
        /// Returns the TemplatePath value under a fixed HKLM software key. A missing key or value
        /// returns null with m_sError untouched; only a read that throws, such as a non-string
        /// value failing the cast, records a message.
        /// </summary>
        public string ReadSPTemplatePath()
        {
            string Statement = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\SharePoint Portal Server";
            Microsoft.Win32.RegistryKey pRegistryKey;
            pRegistryKey = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey pKeyChild = pRegistryKey.OpenSubKey(@"SOFTWARE\Microsoft\SharePoint Portal Server");

            if (pKeyChild == null)
                return null;

            try
            {
                // The name is passed upper-cased, which works because registry value names are
                // matched without regard to case.
                return (string)pKeyChild.GetValue("TemplatePath".ToUpper());
            }
            catch
            {
                m_sError = "Failed to read [" + Statement + "].";
                return null;
            }
        }

        /// <summary>
        /// Fills content from disk when m_sSetupPath is set, or else from Docs or DocVersions
        /// depending on m_bIsCurrent and m_bIsAttachment. It returns true only when the bytes were
        /// obtained; otherwise content is null or unchanged and m_sError explains, except after a
        /// template-path lookup that leaves m_sError as it was.
        /// </summary>
        public bool GetFileContent(ref byte[] content)
        {
            content = null;

            DataSet theResultDS = null;

            try
            {
                if (m_sSetupPath != "")
                {
                    string sStatement = "";
                    if (m_sSetupPath.IndexOf(':') == -1) // relative path then append SP DIR
                    {
                        // The template path is prefixed with no separator added. For example, a
                        // template path of C:\T\ and x\y.aspx give C:\T\x\y.aspx.
                        if ((sStatement = ReadSPTemplatePath()) != null)
                            sStatement += m_sSetupPath;
                        else
                        {
                            return false;
                        }
                    }
                    else
                        sStatement = m_sSetupPath;

                    sStatement = sStatement.Replace("'", "''");
                    // Everything from the first '|' onward is cut off, so a setup path such as
                    // a.aspx|extra reads a.aspx.
                    if (sStatement.IndexOf('|' ) != -1)
                    {
                        sStatement = sStatement.Substring(0, sStatement.IndexOf('|') );
                    }

                    // read it from disk; the bytes are returned exactly as stored in the file.
                    content = File.ReadAllBytes(sStatement);

                    return true;
                }


                // On this path the item is fetched from the content database in one batch: the use
                // statement, then the select.
                string szQuery = "use [" + this.m_sContentDB.Replace("]", "]]") + "]\n";

                if (this.m_bIsCurrent || this.m_bIsAttachment)
                {
                    szQuery += "select content from Docs where Id = '" + this.m_gItemGuid.ToString() + "' ";
                }
                else
                {
                    szQuery += "select content from DocVersions where Id = '" + this.m_gItemGuid.ToString() + "' and Version = " + this.m_nVersion + " ";
                }

                SPSQLConnection.CSingletonSPSQLConnection oSC = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (oSC.runQueryWithResults(szQuery, out theResultDS) == false)
                {
                    m_sError = oSC.getErrorString();
                    return false;
                }

                // Exactly one row must match; a missing item or version returns false.
                if (theResultDS.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Query [" + szQuery + "] return invalid no of rows.";
                    return false;
                }

                content = new byte[Convert.ToInt32(this.m_s_nSize)];
                content = (byte[])theResultDS.Tables[0].Rows[0][0];
                return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (theResultDS != null)
                    theResultDS.Dispose();
            }
        }
    }

    /// <summary>
    /// Bit masks for a list's flags value. Several masks combine more than one bit, so testing
    /// (flags &amp; mask) == mask requires all of them, while a nonzero test accepts any one. Crawl
    /// sits above bit 31, which is why the constants are Int64.
    /// </summary>
    internal class CvListFlag
    {
        public const Int64 AttchmentsEnabled                        = 0x00000008;
        public const Int64 RequireCheckout                          = 0x00000000 | 0x00000000 | 0x00040000;
        public const Int64 AllowContentTypes                        = 0x00000000 | 0x00400000;
        public const Int64 EnableModeration                         = 0x00000000 | 0x00000400 | 0x00A00000;
        public const Int64 DefaultItemOpen                          = 0x00000000 | 0x10000000;
        public const Int64 EnableFolderCreation                     = 0x00000000 | 0x20000000;
        public const Int64 Crawl                                    = 0x00000000 | 0x00000000 | 0x00000000 | 0x800000000;
        public const Int64 MajorVersion                             = 0x00000080;
        public const Int64 DraftVersion                             = 0x00000080 | 0x00080000;
    }

    /// <summary>
    /// Holds one role with its users and groups. m_bIsListUserComplete records whether
    /// m_listCvSPUser was filled from a supplied list.
    /// </summary>
    public class CvSPRole
    {
        public int              m_nRoleId;
        public string           m_sTitle;
        public string           m_sDescription;
        public Int16            m_iType;
        public string           m_s_lPermMask;
        public List<CvSPUser>   m_listCvSPUser;
        public bool             m_bIsListUserComplete;
        public List<CvSPGroup>  m_listCvSPGroup;

        /// <summary>
        /// The -1 id and type mark an unset role. The user list stays null and the completeness
        /// flag stays false.
        /// </summary>
        public CvSPRole()
        {
            m_nRoleId = -1;
            m_sTitle = "";
            m_sDescription = "";
            m_iType = -1;
            m_listCvSPUser = null;
        }

        /// <summary>
        /// Copies the caller's list into a new list, so later changes to that list do not reach the
        /// role, though the CvSPUser objects are shared. The completeness flag is set only when a
        /// list is given; null leaves both members unset.
        /// </summary>
        public CvSPRole( int            nRoleId,
                         string         sTitle,
                         string         sDescription,
                         Int16          iType,
                         List<CvSPUser> listCvSPUser)
        {
            m_nRoleId = nRoleId;
            m_sTitle = sTitle;
            m_sDescription = sDescription;
            m_iType = iType;
            if (listCvSPUser != null)
            {
                m_listCvSPUser = new List<CvSPUser>(listCvSPUser.Count);
                foreach (CvSPUser sCvSPUser in listCvSPUser)
                {
                    m_listCvSPUser.Add(sCvSPUser);
                }
                m_bIsListUserComplete = true;
            }
        }
    }

    /// <summary>
    /// Values follow declaration order from 0: Immediate 0, Daily 1, Weekly 2.
    /// </summary>
    public enum AlertFrequency
    {
        Immediate = 0,
        Daily,
        Weekly
    }

    /// <summary>
    /// On is 0, so a default-initialised AlertStatus reads as On.
    /// </summary>
    public enum AlertStatus
    {
        On = 0,
        Off,
        Error
    }

    public enum AlertType
    {
        List = 0,
        Item
    }

    public enum CvDefaultItemOpen
    {
        PreferClient = 0,
        Browser = 1,
    }

    /// <summary>
    /// An integer with no named member still casts to this enum without error; Enum.IsDefined tells
    /// such values apart.
    /// </summary>
    public enum CvSPBaseType
    {
        UnspecifiedBaseType = -1,
        GenericList = 0,
        DocumentLibrary = 1,
        Unused = 2,
        DiscussionBoard = 3,
        Survey = 4,
        Issue = 5
    }

    /// <summary>
    /// The numbering starts at 1, so a default (0) value matches no member.
    /// </summary>
    public enum CvSPDataType
    {
        DT_TEXT = 1,
        DT_VARCHAR = 2,
        DT_STRING = 3,
        DT_SHORT = 4,
        DT_INT = 5,
        DT_FLOAT = 6,
        DT_DATETIME = 7,
        DT_BOOLEAN = 8,
        DT_GUID = 9,
        DT_BYTEARRAY = 10,
        DT_UNKNOWN = 30
    }

    public enum CvSPFileSystemObjectType
    {
        Invalid = -1,
        File = 0,
        Folder,
        Web
    }

    /// <summary>
    /// The negative members sit outside the positive template ids, so they cannot collide with a
    /// real list template value.
    /// </summary>
    public enum CvSPListTemplateType
    {
        InvalidType = -1,
        cvUsageReportsLibrary = -2,      // a gallery kind that no list template id of this schema names
        GenericList = 100,
        DocumentLibrary = 101,
        Survey = 102,
        Links = 103,
        Announcements = 104,
        Contacts = 105,
        Events = 106,
        Tasks = 107,
        DiscussionBoard = 108,
        PictureLibrary = 109,
        DataSources = 110,
        WebTemplateCatalog = 111,
        UserInformation = 112,
        WebPartCatalog = 113,
        ListTemplateCatalog = 114,
        XMLForm = 115,
        MasterPageCatalog = 116,
        NoCodeWorkflows = 117,
        WorkflowProcess = 118,
        WebPageLibrary = 119,
        CustomGrid = 120,
        DataConnectionLibrary = 130,
        WorkflowHistory = 140,
        GanttTasks = 150,
        Meetings = 200,
        Agenda = 201,
        MeetingUser = 202,
        Decision = 204,
        MeetingObjective = 207,
        TextBox = 210,
        ThingsToBring = 211,
        HomePageLibrary = 212,
        Posts = 301,
        Comments = 302,
        Categories = 303,
        ReportLibrary = 433,
        PagesLibrary = 850,
        IssueTracking = 1100,
        AdminTasks = 1200,
        TransMgmtLib = 1300,
        LanguagesAndTranslators = 1301,
        SlideLibrary = 2100,
        WebMetaDataFiles = 10000
    }

    public enum CvSPModerationStatusType
    {
        Approved = 0,
        Denied = 1,
        Pending = 2,
        Draft = 3,
        Scheduled = 4
    }

    /// <summary>
    /// These values are full bit patterns, so a view type read from storage matches a member only
    /// when every bit agrees.
    /// </summary>
    public enum CvSPViewtype
    {
        GRID        = 0x00000801,
        CALENDAR    = 0x00281001,
        GANTT       = 0x04000001,
        HTML        = 0x00000001,
        Unknow      = -1
    }

    /// <summary>
    /// Each member is a distinct power of two, so states can be OR-ed together. A combined value
    /// such as 6 (NeedExtend and NeedUpgrade) casts without error but has no name of its own.
    /// </summary>
    public enum CvSPVirtualServerState
    {
        Ready = 1,
        NeedExtend = 2,
        NeedUpgrade = 4,
        NotAdministrable = 8,
        NotNTFS = 16
    }

    /// <summary>
    /// The values are not contiguous or in numeric order, so ordering comparisons between members
    /// carry no meaning.
    /// </summary>
    public enum CvSPWebTemplate
    {
        Invalid = -1,
        STS = 1,
        Meetings = 2,
        CentralAdmin = 3,
        Wiki = 4,
        Blog = 9,
        Portal = 20,
        Spsbweb = 35,
        Areas = 30
    }

    /// <summary>
    /// The two members use separate bits and can be tested independently in one flags value.
    /// </summary>
    public enum CvViewFlag
    {
        PublicView      =       0x00000001,
        PersonalView    =       0x00040000
    }

    /// <summary>
    /// All is -1, which has every bit set in two's complement, so masking with it keeps any event
    /// bits. Discussion, 0x0FF0, covers bits 4 to 11 and does not overlap Add, Modify or Delete,
    /// which use bits 0 to 2.
    /// </summary>
    public enum EventType
    {
        All             =       -1,
        Add             =       0x0001,
        Modify          =       0x0002,
        Delete          =       0x0004,
        Discussion      =       0x0fF0
    }

    /// <summary>
    /// Compatible is 0, so a default value selects it.
    /// </summary>
    public enum RichTextMode
    {
        Compatible = 0,
        FullHtml = 1
    }

}
