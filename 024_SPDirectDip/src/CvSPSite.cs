/*
 * Represents a site collection, identified by its GUID and by the names of its content and
 * configuration databases. PopulateSite fills the redirect URL and host-header flag from the
 * configuration database. GetWeb turns a full URL into one fully populated web read from the
 * content database, and GetWebs lists every web of the site with only identity and template set.
 * GetPortalWeb finds the root-path site of the same web application, builds a second CvSPSite for
 * it, asks that site for its root web and caches the result. All queries go through the shared SQL
 * connection singleton, and failures leave a message for GetError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using SPSQLConnection;

namespace SPDirectDip
{
    /// <summary>
    /// Class to represent a SP2007 Site.
    /// </summary>
    public class CvSPSite
    {
        #region " Members "

        public string m_sUrl;
        public string m_sFullUrl;
        /// <summary>
        /// PopulateSite refuses an empty GUID before querying anything.
        /// </summary>
        public Guid m_gSiteGuid;
        /// <summary>
        /// Database whose sp_executesql runs the web queries in GetWeb and GetWebs.
        /// </summary>
        public string m_sContentDB;
        /// <summary>
        /// Matched against SiteMap.ApplicationId when GetPortalWeb looks for the root site, so it
        /// must be set before that call.
        /// </summary>
        public Guid m_gVSGuid;
        /// <summary>
        /// Database holding the SiteMap and Objects tables that PopulateSite and GetPortalWeb read.
        /// </summary>
        public string m_sConfigDB;
        public string m_sRedirectUrl;

        public bool m_bHostHeaderIsSiteName;
        /// <summary>
        /// Passed on to each web that GetWeb builds, and to the root site that GetPortalWeb
        /// creates.
        /// </summary>
        public bool m_bAnonymousAccess;
        
        /// <summary>
        /// Filled by the first successful GetPortalWeb and then returned as is. Nothing here clears
        /// it.
        /// </summary>
        protected CvSPWeb m_PortalWeb;

        private string m_sError;

        #endregion

        #region " Constructors "

        /// <summary>
        /// Every string starts empty and every GUID empty. m_bAnonymousAccess keeps its default of
        /// false.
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
        /// Only the three identifying values are set. The URLs, m_gVSGuid and m_sError stay at
        /// their defaults, so GetPortalWeb cannot build a root URL from a site made this way until
        /// the URLs are filled in, for example by the PopulateSite overload.
        /// </summary>
        public CvSPSite(Guid gSiteGuid, string sContentDB, string sConfigDB)
        {
            this.m_gSiteGuid = gSiteGuid;
            this.m_sContentDB = sContentDB;
            this.m_sConfigDB = sConfigDB;
        }

        /// <summary>
        /// Sets every member, including an empty error text. GetPortalWeb uses this constructor for
        /// the root site.
        /// </summary>
        public CvSPSite(string sUrl, string sFullUrl, Guid gSiteGuid, string sContentDB, Guid gVSGuid,
                        string sConfigDB,
                        string sRedirectUrl, bool bHostHeaderIsSiteName, bool bAnonymousAccess)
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

        #endregion

        #region " Public Accessors to Private Members "

        /// <summary>
        /// Returns the message of the last failure. It is not reset by later successful calls.
        /// </summary>
        public string GetError()
        {
            return m_sError;
        }
        #endregion

        #region " Main Methods "

        /// <summary>
        /// <para>Given a SP2003 site with valid m_gSiteGuid, m_sContentDB and m_sConfigDB
        ///       fills in all the relevent members of the site.</para>
        ///  <para>Returns: </para>
        ///  <para>true:    if SP2003 site was sucessfully read through m_gSiteGuid.</para>
        ///  <para>false:   if there was a problem reading the SP2003 database or there is
        ///         no site with SP2003 Guid = m_gSiteGuid.</para>
        /// </summary>
        /// <returns></returns>
        public bool PopulateSite()
        {
            DataSet oDataSet = null;
            try
            {

                // The check happens before any database access, so an unset site fails fast with
                // its own message.
                if (m_gSiteGuid == Guid.Empty)
                {
                    m_sError = "Site Guid cannot be empty.";
                    return false;
                }

                // The query is built as text. The GUID is inlined in quotes, and its ToString form
                // contains only hex digits and hyphens. The database name has ']' doubled inside
                // the brackets.
                string sQuery = "select RedirectUrl, HostHeaderIsSiteName ";
                sQuery += "from [" + m_sConfigDB.Replace("]", "]]") + "].dbo.SiteMap ";
                sQuery += "where Id = '" + this.m_gSiteGuid.ToString() + "'";

                CSingletonSPSQLConnection oSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                if (oSPSQLConnection.runQueryWithResults(sQuery, out oDataSet) == false)
                {
                    m_sError = oSPSQLConnection.getErrorString();
                    return false;
                }
                Int32 nRows = oDataSet.Tables[0].Rows.Count;

                // Exactly one SiteMap row must match the site Id. A missing or duplicated row both
                // return false, with the count in the message.
                if (nRows != 1)
                {
                    m_sError = "Query [" + sQuery + "] returned invalid [" + nRows + "] no of rows.";
                    return false;
                }
                else
                {
                    //Populate site members
                    m_sRedirectUrl = oDataSet.Tables[0].Rows[0][0].ToString();
                    // The flag is read through its text form, so the text must be "True" or
                    // "False" in any case. A null value gives empty text, which throws and makes
                    // the method return false.
                    m_bHostHeaderIsSiteName = Convert.ToBoolean(oDataSet.Tables[0].Rows[0][1].ToString());

                }
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                return false;
            }
            finally
            {
                if (oDataSet != null)
                {
                    oDataSet.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Function to populate site when only xml data is supplied
        /// </summary>
        /// <param name="sUrl"></param>
        /// <param name="sFullUrl"></param>
        /// <param name="gSiteGuid"></param>
        /// <param name="sContentDB"></param>
        /// <param name="sConfigDB"></param>
        /// <returns></returns>
        public bool PopulateSite(string sUrl, string sFullUrl, Guid gSiteGuid, string sContentDB, string sConfigDB)
        {
            // These members keep the new values even when the database read that follows fails.
            m_sUrl = sUrl;
            m_sFullUrl = sFullUrl;
            m_gSiteGuid = gSiteGuid;
            m_sContentDB = sContentDB;
            m_sConfigDB = sConfigDB;
            return this.PopulateSite();
        }

        /// <summary>
        /// Reads the portal (root) web of this site from the configuration and content databases.
        /// </summary>
        /// <returns>Returns:</returns>
        /// <para>The portal web if it was found successfully.</para>
        /// <para>null: if there was a problem reading the portal web.</para>
        public CvSPWeb GetPortalWeb()
        {
            // Only a successful lookup is cached. A null result is not stored, so the next call
            // queries again.
            if (m_PortalWeb == null)
            {
                DataSet oDataSet = null;
                try
                {
                    /********************************************************/
                    //SP 2007 issue for root web. virtual path not having '/'
                    /********************************************************/
                    string sConfigDB = m_sConfigDB.Replace("]", "]]");
                    // Joins SiteMap to Objects on DatabaseId to get the root site's content
                    // database name. It looks for the entry whose Path is '/' in this site's web
                    // application.
                    string sQuery = "select SiteMap.Id, SiteMap.Path, SiteMap.Pairing, SiteMap.Status, SiteMap.RedirectUrl, SiteMap.HostHeaderIsSiteName, Objects.Name from [" + sConfigDB + "].dbo.SiteMap, [" + sConfigDB + "].dbo.Objects where SiteMap.ApplicationId = '" + this.m_gVSGuid.ToString() + "' and SiteMap.Path = '/' and Objects.Id = SiteMap.DatabaseId";

                    CSingletonSPSQLConnection oSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                    if (oSPSQLConnection.runQueryWithResults(sQuery, out oDataSet) == false)
                    {
                        m_sError = oSPSQLConnection.getErrorString();

                        return null;
                    }
                    Int32 nRows = oDataSet.Tables[0].Rows.Count;
                    // Finding no root site returns null without touching m_sError, so GetError may
                    // still show an older message.
                    if (nRows == 0)
                    {
                        return null;
                    }
                    else if (nRows != 1)
                    {
                        m_sError = "Query [" + sQuery + "] returned invalid no of rows [" + nRows + "].";
                        return null;
                    }
                    else
                    {
                        string sRootUrl = m_sFullUrl.Substring(0, m_sFullUrl.Length - m_sUrl.Length);
                        // Columns are taken by their position in the select list: 0 is SiteMap.Id,
                        // 4 is RedirectUrl, 5 is HostHeaderIsSiteName and 6 is Objects.Name, which
                        // serves as the content database. Reordering the select breaks this
                        // mapping.
                        CvSPSite oCvSPSite = new CvSPSite("/", sRootUrl,
                                                          new Guid(oDataSet.Tables[0].Rows[0][0].ToString()),
                                                          oDataSet.Tables[0].Rows[0][6].ToString(),//content db name.
                                                          this.m_gVSGuid,
                                                          this.m_sConfigDB,
                                                          oDataSet.Tables[0].Rows[0][4].ToString(),
                                                          Convert.ToBoolean(oDataSet.Tables[0].Rows[0][5].ToString()),
                                                          this.m_bAnonymousAccess);

                        // The out argument writes straight into the cache field. Because the
                        // temporary root site runs GetWeb, the portal web's parent site is that
                        // root site, not this object.
                        if (oCvSPSite.GetWeb(oCvSPSite.m_sFullUrl, out this.m_PortalWeb) == false)
                        {
                            this.m_sError = oCvSPSite.GetError();
                            return null;
                        }
                        return this.m_PortalWeb;
                    }
                }
                catch (Exception ex)
                {
                    m_sError = ex.Message;
                    return null;
                }
                finally
                {
                    if (oDataSet != null)
                    {
                        oDataSet.Dispose();
                    }
                }
            }
            else
            {
                return this.m_PortalWeb;
            }
        }

        /// <summary>
        /// Creates a CvSPWeb and populates its members for the Web represented 
        /// by the given URL.
        /// </summary>
        /// <param name="sFullUrl"></param>
        /// <param name="oCvSPWeb"></param>
        /// <returns>Returns:</returns>
        /// <para>True:  if web was created successfully.</para>
        /// <para>False: if error occured while creating the web.</para>
        public bool GetWeb(string sFullUrl, out CvSPWeb oCvSPWeb)
        {
            oCvSPWeb = null;
            DataSet oDataSet = null;

            try
            {
                // An empty URL is rejected with a message. A null URL throws and is caught like
                // any other failure.
                if (sFullUrl.Length == 0)
                {
                    m_sError = "Absolute url length of web cannot be 0.";
                    return false;
                }

                /*****************************************************/
                //SP 2007 issue for root web. virtual path not having '/'
                /*****************************************************/
                String sTemp = sFullUrl.Substring(sFullUrl.IndexOf("//") + 2);
                if (sTemp.IndexOf('/') == -1)
                    sTemp = "";
                else
                    sTemp = sTemp.Substring(sTemp.IndexOf('/') + 1);

                string sSqlStatement = "";
                string sDeclarations = "";
                // The statement text and its declarations come from CDirectAccessQuery and are
                // passed to this content database's sp_executesql.
                CDirectAccessQuery.GetWebBySiteRelativeUrl(out sSqlStatement, out sDeclarations);
                SqlCommand oSqlCommand = new SqlCommand();
                oSqlCommand.CommandType = CommandType.StoredProcedure;
                oSqlCommand.CommandText = "[" + this.m_sContentDB.Replace("]", "]]") + "]" + ".dbo.sp_executesql";
                SqlParameter oParameter1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                oParameter1.Value = sSqlStatement;
                oSqlCommand.Parameters.Add(oParameter1);
                SqlParameter oParameter2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                oParameter2.Value = sDeclarations;
                oSqlCommand.Parameters.Add(oParameter2);
                // The query is keyed by this site's GUID together with the relative URL computed
                // above.
                SqlParameter oParameter3 = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                oParameter3.Value = m_gSiteGuid;
                oSqlCommand.Parameters.Add(oParameter3);
                SqlParameter oParameter4 = new SqlParameter("@i_FullUrl", SqlDbType.NVarChar);
                oParameter4.Value = sTemp;
                oSqlCommand.Parameters.Add(oParameter4);

                CSingletonSPSQLConnection oSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                if (oSPSQLConnection.runCommand(oSqlCommand, ref oDataSet) == false)
                {
                    m_sError = oSPSQLConnection.getErrorString();
                    return false;
                }
                Int32 nRows = oDataSet.Tables[0].Rows.Count;

                // Exactly one web must match the site and URL. Otherwise the call fails and
                // oCvSPWeb stays null.
                if (nRows != 1)
                {
                    m_sError = "Query [" + sSqlStatement + "] returned invalid [" + nRows + "] no of rows.";
                    return false;
                }
                else
                {
                    // The row is read mostly by column name, but columns 0, 9 and 37 are read by
                    // position, so the query's column order must keep them in place. Author,
                    // WebTemplate, Language, Locale and Flags are unboxed with (int) and must hold
                    // non-null int values, or the cast throws and the method returns false.
                    Guid gParentWebGuid = Guid.Empty;
                    // An empty ParentWebId, as for a root web or a null column, leaves the parent
                    // as Guid.Empty.
                    if (oDataSet.Tables[0].Rows[0]["ParentWebId"].ToString() != "")
                    {
                        gParentWebGuid = new Guid(oDataSet.Tables[0].Rows[0]["ParentWebId"].ToString());
                    }

                    //Create the web.
                    oCvSPWeb = new CvSPWeb(sTemp, sFullUrl,
                                            new Guid(oDataSet.Tables[0].Rows[0][0].ToString()),
                                            gParentWebGuid,
                                            this.m_gSiteGuid,
                                            this.m_sContentDB,

                                            System.Convert.ToInt16(oDataSet.Tables[0].Rows[0]["TemplateVersion"].ToString()),
                                            new Guid(oDataSet.Tables[0].Rows[0]["FirstUniqueAncestorWebId"].ToString()),

                                            (int)oDataSet.Tables[0].Rows[0]["Author"],
                                            oDataSet.Tables[0].Rows[0]["Title"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["Description"].ToString(),

                                            new Guid(oDataSet.Tables[0].Rows[0][9].ToString()),
                                            oDataSet.Tables[0].Rows[0]["DefTheme"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["AlternateCSSUrl"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["CustomizedCss"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["CustomJSUrl"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["AlternateHeaderUrl"].ToString(),

                                            Convert.ToInt16(oDataSet.Tables[0].Rows[0]["DayLastAccessed"].ToString()),

                                            (int)oDataSet.Tables[0].Rows[0]["WebTemplate"],
                                            (int)oDataSet.Tables[0].Rows[0]["Language"],
                                            (int)oDataSet.Tables[0].Rows[0]["Locale"],

                                            Convert.ToInt16(oDataSet.Tables[0].Rows[0]["TimeZone"].ToString()),
                                            oDataSet.Tables[0].Rows[0]["Time24"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["CalendarType"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["AdjustHijriDays"].ToString(),
                                            Convert.ToInt16(oDataSet.Tables[0].Rows[0]["ProvisionConfig"].ToString()),
                                            (int)oDataSet.Tables[0].Rows[0]["Flags"],

                                            Convert.ToInt16(oDataSet.Tables[0].Rows[0]["Collation"].ToString()),

                                            oDataSet.Tables[0].Rows[0]["RequestAccessEmail"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["MasterUrl"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["CustomMasterUrl"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["SiteLogoUrl"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["SiteLogoDescription"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["AltCalendarType"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["CalendarViewOptions"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["WorkDays"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["WorkDayStartHour"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["WorkDayEndHour"].ToString(),
                                            oDataSet.Tables[0].Rows[0]["EmailEnabled"].ToString(),
                                            Convert.ToInt64(oDataSet.Tables[0].Rows[0][37].ToString()),
                                            this.m_bAnonymousAccess);

                    // Links the new web back to this site object, so it can reach the site's
                    // databases and settings.
                    oCvSPWeb.SetParentSite(this);

                }
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                return false;
            }
            finally
            {
                if (oDataSet != null)
                {
                    oDataSet.Dispose();
                }
            }
            // True is returned only after the web has been built and linked.
            return true;
        }


        /// <summary>
        /// Creates an array of CvSPWeb and populates its members for the 
        /// Webs array of this site.
        /// </summary>
        /// <param name="listCvSPWeb"></param>
        /// <returns>Returns:</returns>
        /// <para>True:  if webs were created successfully.</para>
        /// <para>False: if error occured while creating the webs.</para>
        public bool GetWebs(out List<CvSPWeb> listCvSPWeb)
        {
            // The list stays null when the query fails or returns no rows, so callers must check
            // it even after a true result.
            listCvSPWeb = null;
            DataSet oDataSet = null;

            try
            {
                //Query and return all Webs for this site
                string sSqlStatement = "";
                string sDeclarations = "";
                CDirectAccessQuery.GetWebs(out sSqlStatement, out sDeclarations);
                SqlCommand oSqlCommand = new SqlCommand();
                oSqlCommand.CommandType = CommandType.StoredProcedure;
                oSqlCommand.CommandText = "[" + this.m_sContentDB.Replace("]", "]]") + "]" + ".dbo.sp_executesql";
                SqlParameter oParameter1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                oParameter1.Value = sSqlStatement;
                oSqlCommand.Parameters.Add(oParameter1);
                SqlParameter oParameter2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                oParameter2.Value = sDeclarations;
                oSqlCommand.Parameters.Add(oParameter2);
                SqlParameter oParameter3 = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                oParameter3.Value = m_gSiteGuid;
                oSqlCommand.Parameters.Add(oParameter3);

                CSingletonSPSQLConnection oSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                if (oSPSQLConnection.runCommand(oSqlCommand, ref oDataSet) == false)
                {
                    m_sError = oSPSQLConnection.getErrorString();
                    return false;
                }
                Int32 nRows = oDataSet.Tables[0].Rows.Count;
                // No webs counts as success, with a null list rather than an empty one.
                if (nRows == 0)
                {
                    return true;
                }
                // The capacity is the row count, one web per row.
                listCvSPWeb = new List<CvSPWeb>(nRows);

                DataRow oRow = null;
                for (Int32 i = 0; i < nRows; i++)
                {
                    oRow = oDataSet.Tables[0].Rows[i];
                    string sUrl = oRow["FullUrl"].ToString();

                    Int32 nPos = this.m_sFullUrl.IndexOf("//") + 2;
                    Int32 nPosOfSlash = this.m_sFullUrl.IndexOf('/', nPos);
                    string sFullUrl = (nPosOfSlash == -1 ? this.m_sFullUrl + "/" : this.m_sFullUrl.Substring(0, nPosOfSlash + 1)) + sUrl;

                    Guid gParentWebGuid = Guid.Empty;
                    if (oRow["ParentWebId"].ToString() != "")
                    {
                        gParentWebGuid = new Guid(oRow["ParentWebId"].ToString());
                    }

                    //Create the web.
                    CvSPWeb oCvSPWeb = new CvSPWeb(sUrl, sFullUrl,
                                                    new Guid(oRow[0].ToString()),
                                                    gParentWebGuid,
                                                    this.m_gSiteGuid,
                                                    this.m_sContentDB);
                    // Only identity fields and the template are set on these webs. Unlike GetWeb,
                    // the other properties stay unread and no parent site is linked.
                    oCvSPWeb.m_nWebTemplate = (int)oRow["WebTemplate"];

                    //Add this web to the array of webs
                    listCvSPWeb.Add(oCvSPWeb);
                }
            }
            catch (Exception ex)
            {
                // An exception partway through returns false, but listCvSPWeb may already hold the
                // webs added before it.
                m_sError = ex.Message;
                return false;
            }
            finally
            {
                if (oDataSet != null)
                {
                    oDataSet.Dispose();
                }
            }
            return true;
        }

        #endregion
    }
}
