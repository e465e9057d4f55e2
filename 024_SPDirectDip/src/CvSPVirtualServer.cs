/*
 * Finds SharePoint web applications (virtual servers) by querying the Objects table of a
 * configuration database through the shared CSingletonSPSQLConnection, and from a found one lists
 * or looks up its site collections. PopulateVirtualServer resolves one server from its URL in two
 * queries, while the static GetVirtualServers reads web application rows and fills each object by
 * parsing its Properties XML text with plain string searches. GetSite and GetSites rely on
 * m_gVSGuid, m_sConfigDB and, for GetSites, m_sUrl already being set, so one of those loaders must
 * run first. Public methods report failure through a false return and m_sError or an out error
 * string rather than by throwing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Data.SqlClient;
using SPSQLConnection;

namespace SPDirectDip
{
	// This is object of virtual server.
	// SharePoint database kept information of each virtual-server in 
	// one row of table[Objects].
	// We'll put node's information in variable of this class.
	// 
	public class CvSPVirtualServer
	{
		public string m_sUrl;
		public Guid m_gVSGuid;				// Guid + machine name is are unique
		public string m_sMachine;			// Many sharepoint-farm can share same SQL DB 
		public string m_sVSName;			

		int m_nStatus;

		uint m_unPort;						// port number of virtual server

		string m_sConfigDB;					// SharePoint planning database name

		public string m_sProperties;

		public bool m_bAnonymousAccess;     // Guest user without set authentication and set anonymous access
		
		string m_sError;
		string m_sStackTrace;

		/// <summary>
		/// Defaults mark an unpopulated server: empty guid, status -1 and port 0 until a loader
		/// fills them.
		/// </summary>
		public CvSPVirtualServer()
		{
			m_sUrl = "";					
			m_gVSGuid = System.Guid.Empty;	
			m_sMachine = "";				
			m_sVSName = "";			
			m_nStatus = -1;
			m_unPort = 0;
			m_sConfigDB = "";	
			m_sError = "";
			m_sStackTrace = "";
		}

		/// <summary>
		/// Stores only the lookup inputs; call the parameterless PopulateVirtualServer afterwards
		/// to fill guid, name, status and properties.
		/// </summary>
		public CvSPVirtualServer(string sConfigDB,	string sUrl,	string sMachine)
		{
			m_sUrl = sUrl;					
			m_gVSGuid = System.Guid.Empty;	
			m_sMachine = sMachine;				
			m_sVSName = "";			
			m_nStatus = -1;
			m_unPort = 0;
			m_sConfigDB = sConfigDB;		
			m_sError = "";
			m_sStackTrace = "";
		}

		public string GetFullUrl()			{		return m_sUrl;				}
		public string GetMachine()			{		return m_sMachine;			}
		public int GetStatus()				{       return m_nStatus;           }
		public Guid GetGuid()				{		return m_gVSGuid;			}
		public string GetName()				{		return m_sVSName;			}
		public string GetConfigDB()			{		return m_sConfigDB;			}
		public string GetError()			{		return m_sError;			}
		public string GetStackTrace()		{       return m_sStackTrace;       }
		public uint GetPort()				{       return m_unPort;            }

		// Escapes a value placed inside a quoted SQL literal
		static string EscapeLiteral(string sValue)
		{
			// Doubling each quote keeps the value inside one SQL string literal, e.g. a'b becomes
			// a''b; null becomes empty.
			return (sValue == null) ? "" : sValue.Replace("'", "''");
		}

		// Escapes a name placed inside [ ]
		static string EscapeName(string sName)
		{
			// Doubling ']' keeps the bracketed database name as one identifier, e.g. a]b is
			// written as [a]]b]; null becomes empty.
			return (sName == null) ? "" : sName.Replace("]", "]]");
		}

		/// <summary>
		/// Overwrites the stored config DB, URL and machine before loading, so a reused object is
		/// resolved again with the new inputs.
		/// </summary>
		public bool PopulateVirtualServer(string sConfigDB,	 string sUrl, string sMachine)
        {  
			m_sConfigDB = sConfigDB;
			m_sUrl = sUrl;				
			m_sMachine = sMachine;
            return PopulateVirtualServer();
		}

		public bool PopulateVirtualServer()
		{
            DataSet ds = null;

			try
			{
				// get virtual server guid 

				Guid gVSGuid;
                
                string sUrl = m_sUrl.Substring(0, m_sUrl.Length - 1);
                string sQuery = "";

			    // select Id from XXXSharePointConfigDatabaseXXX.dbo.Objects 
				// where Properties like '%<sFld type="Uri" name="m_RequestUri">{sUrl}</sFld>%'

				sQuery = "select Id from ";
				sQuery += "[" + EscapeName(m_sConfigDB) + "].dbo.Objects ";
				// Finds the object whose serialized properties hold this exact request URI; its Id
				// is then matched against the web application's m_AlternateUrlCollection field in
				// the second query.
				sQuery += "where Properties like '%<sFld type=\"Uri\" name=\"m_RequestUri\">" + EscapeLiteral(sUrl) + "</sFld>%' ";

                CSingletonSPSQLConnection oCSingletonSPSQLConnection = CSingletonSPSQLConnection.GetInstance();

                if (oCSingletonSPSQLConnection.runQueryWithResults(sQuery, out ds) == false)
                {
                    m_sError = oCSingletonSPSQLConnection.getErrorString();
                    return false;
                }

                // Zero rows means the URL is not found and more than one means it is ambiguous;
                // both fail with the query text in m_sError.
                if (ds.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Query [" + sQuery + "] returned ["
                                         + ds.Tables[0].Rows.Count
                                + "] invalid no of result.";
                    return false;
                }

                // The first column is the Id, parsed as a Guid; text that is not a Guid throws
                // into the catch.
                gVSGuid = new Guid(ds.Tables[0].Rows[0][0].ToString());

				ds = null;

				// get sharepoint virtual server data

				// select Id, Name, Status, Properties from XXXSharePointConfigDatabaseXXX.dbo.Objects 
				// where Properties like '<object type="Microsoft.SharePoint.Administration.SPWebApplication,%'
				// and Properties like '%name="m_AlternateUrlCollection">{gVSGuid}%'
				// and Properties like N'%<sFld type="String" name="m_LastUpdatedMachine">{sMachine}</sFld>%' (if sMachine != null)

				sQuery = "";

				/* virtual server info */

				sQuery  = "select Id, Name, Status, Properties ";
				sQuery += "from [" + EscapeName(m_sConfigDB) + "].dbo.Objects ";
                /* web application */
				sQuery += "where Properties like '<object type=\"Microsoft.SharePoint.Administration.SPWebApplication,%'";
					
				/* virtual server specified */					
				sQuery += "and Properties like '%name=\"m_AlternateUrlCollection\">" + gVSGuid.ToString() + "%' ";
					
				// A null machine drops the filter so any machine matches, yet the row count must
				// still be exactly one.
				if (m_sMachine != null)
					sQuery += "and Properties like N'%<sFld type=\"String\" name=\"m_LastUpdatedMachine\">" + EscapeLiteral(m_sMachine) + "</sFld>%' ";
				
                if (oCSingletonSPSQLConnection.runQueryWithResults(sQuery, out ds) == false)
                {
                    m_sError = oCSingletonSPSQLConnection.getErrorString();
                    return false;
                }

                if (ds.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Query [" + sQuery + "] returned ["
                                         + ds.Tables[0].Rows.Count
                                + "] invalid no of result.";
                    return false;
                }

                // Replaces nothing found earlier: the collection Id from the first query was kept
                // only in the local gVSGuid, and this is the web application's own Id.
                m_gVSGuid = new Guid(ds.Tables[0].Rows[0][0].ToString());
				m_sVSName = ds.Tables[0].Rows[0][1].ToString();
				// Status goes through ToString and ToInt32, so a non-numeric value throws and the
				// method returns false.
				m_nStatus = Convert.ToInt32(ds.Tables[0].Rows[0][2].ToString());
				m_sProperties = ds.Tables[0].Rows[0]["Properties"].ToString();

                // anonymous
                try
                {
                    // An unreadable anonymous setting falls back to false instead of failing the
                    // whole lookup.
                    SetAnonymouAccessFromProperties();
                }
                catch
                {
                    m_bAnonymousAccess = false;
                }

				return true;
			}
			catch(Exception Ex)
			{
				m_sError = Ex.Message;
				return false;
			}
			finally
			{
				// Disposes whichever DataSet ds holds at exit, including on the early false
				// returns.
				if (ds != null)
				{
					ds.Dispose();
				}
			}
		}

		// This function can get virtual server list or virtual server by client machine
		public static bool GetVirtualServers(string sConfigDB, string sClientMachine, 
											 out List<CvSPVirtualServer> listCvSPVirtualServer,
												out string sErrException)
		{
			
			sErrException = "";
			DataSet ds = null;
            // Outputs are set first so every return path leaves them defined; true with a null
            // list means no row matched.
            listCvSPVirtualServer = null;

			try
			{	
				string sQuery = "";

				sQuery = "select Id, Name, Status, Properties ";
				sQuery += "from [" + EscapeName(sConfigDB) + "].dbo.Objects ";
				sQuery += "where Properties like '<object type=\"Microsoft.SharePoint.Administration.SPWebApplication,%' ";

				// A null client machine returns web applications from all machines.
				if (sClientMachine != null)
					sQuery += "and Properties like N'%<sFld type=\"String\" name=\"m_LastUpdatedMachine\">" + EscapeLiteral(sClientMachine) + "</sFld>%' ";

				CSingletonSPSQLConnection oCSingletonSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
              
                if (oCSingletonSPSQLConnection.runQueryWithResults(sQuery, out ds) == false)
                {
                    sErrException = oCSingletonSPSQLConnection.getErrorString();
                    return false;
                }
				
                int nNoRow = ds.Tables[0].Rows.Count;

                // No rows is success with a null list, not an empty one.
                if (nNoRow == 0)
                    return true;

                listCvSPVirtualServer = new List<CvSPVirtualServer>(nNoRow);

                for (int i = 0; i < nNoRow; i++)
                {
                    CvSPVirtualServer oCvSPVirtualServer = new CvSPVirtualServer();

                    // Guid and status parsing sit outside the per-row try blocks, so one bad row
                    // here aborts the whole call with false, unlike the three parsers below.
                    oCvSPVirtualServer.m_gVSGuid = new Guid(ds.Tables[0].Rows[i][0].ToString());
                    oCvSPVirtualServer.m_sVSName = ds.Tables[0].Rows[i][1].ToString();
                    oCvSPVirtualServer.m_nStatus = Convert.ToInt32(ds.Tables[0].Rows[i][2].ToString());
                    // Must be set before SetURLFromProperties, which queries this config database
                    // for the alternate URL collection.
                    oCvSPVirtualServer.m_sConfigDB = sConfigDB;

                    oCvSPVirtualServer.m_sProperties = ds.Tables[0].Rows[i][3].ToString();

                    try
                    {
                        // Each of the three parsers can throw; a row whose port, URL or anonymous
                        // flag cannot be read is skipped, so the list may hold fewer servers than
                        // rows, down to none.
                        oCvSPVirtualServer.SetPortFromProperties();
                    }
                    catch
                    {
                        continue;
                    }

                    try
                    {
                        oCvSPVirtualServer.SetURLFromProperties();
                    }
                    catch
                    {
                        continue;
                    }

                    // anonymous
                    try
                    {
                        oCvSPVirtualServer.SetAnonymouAccessFromProperties();
                    }
                    catch
                    {
                        continue;
                    }


                    listCvSPVirtualServer.Add(oCvSPVirtualServer);
                }

                return true;
			}
			catch(Exception Ex)
			{
				sErrException = Ex.Message;
				return false;
			}
			finally
			{
				if (ds != null)
				{
					ds.Dispose();
				}
			}
		}

		// Reads port from [URL]; 80 when the URL has no port.
		void SetPortFromURL()
		{
			int nBegin = 0;
			int nEnd = 0;
			string sUrl = m_sUrl;

			sUrl = sUrl.Substring(0, sUrl.LastIndexOf('/'));

			nBegin = sUrl.IndexOf("//") + "//".Length;

			if ((nEnd = sUrl.IndexOf(':', nBegin)) == -1)
			{
				m_unPort = 80;
				return;
			}

			m_unPort = Convert.ToUInt32(sUrl.Substring(nEnd + 1));
		}

		void SetAnonymouAccessFromProperties()
		{
			string sKey = "<sFld type=\"Boolean\" name=\"m_AllowAnonymous\">";
			
			// The value is the text between the Boolean m_AllowAnonymous tag and the next
			// "</sFld>"; only the exact text "True" enables access, so "true" or "False" gives
			// false. Substring errors propagate to the callers, which catch them.
			int nStart = m_sProperties.IndexOf(sKey) + sKey.Length;
			int nEnd = m_sProperties.IndexOf("</sFld>",nStart);

			string sAllowAnonymouAccess = m_sProperties.Substring(nStart, nEnd - nStart);

			if (sAllowAnonymouAccess == "True")
			{
				m_bAnonymousAccess = true;
				return;
			}

			m_bAnonymousAccess = false;
		}

		void SetPortFromProperties()
		{
			string sKey = "<sFld type=\"Int32\" name=\"m_port\">";
			int nStart = m_sProperties.IndexOf(sKey) + sKey.Length;
            int nEnd = m_sProperties.IndexOf("</sFld>", nStart);
              
            string sPort = m_sProperties.Substring(nStart, nEnd - nStart);

            try
            {
                //Convert.ToUInt32 will failed when var = -1.
                
                m_unPort = (uint)Convert.ToUInt64(sPort);
            }
            catch
            {
                m_unPort = 80;  // default value
            }
		}

		// Internal function used by GetVirtualServers
		void SetURLFromProperties()
		{
            DataSet ds = null;

			try
			{
				// get alternate collection name, it's m_AlternateUrlCollection

				string sKey = "name=\"m_AlternateUrlCollection\">";
				// The text after the key up to the next "</fld>" is taken as the Id of the
				// alternate URL collection object and used in the next query's where clause.
				int nStart = m_sProperties.IndexOf(sKey) + sKey.Length;
				int nEnd = m_sProperties.IndexOf("</fld>", nStart);

				string sAlternateUrlCollection = m_sProperties.Substring(nStart, nEnd - nStart);

				// get alternate collection content

				string sQuery = "";

				sQuery = "select Properties ";
				sQuery += "from [" + EscapeName(m_sConfigDB) + "].dbo.Objects ";
				sQuery += "where Id = '" + EscapeLiteral(sAlternateUrlCollection) + "' ";
                CSingletonSPSQLConnection oCSingletonSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                
                if (oCSingletonSPSQLConnection.runQueryWithResults(sQuery, out ds) == false)
                    throw new Exception(oCSingletonSPSQLConnection.getErrorString());

                int nNoRow = ds.Tables[0].Rows.Count;

                // A missing collection row throws, which GetVirtualServers turns into skipping
                // this server.
                if (nNoRow == 0)
                    throw new Exception("Failed to get URL of virtual server ["
                                                   + m_gVSGuid.ToString() + "].");

                string sAlternateUrlCollectionContent = ds.Tables[0].Rows[0][0].ToString();

                //
                //  remove IIS 7 SPAlternateUrl element; the entries of the
                //  dictionary have the same start string.
                //
                // we have to skip the "m_IisUrl"

                int nDictionaryPos = sAlternateUrlCollectionContent.IndexOf(
                    "<fld type=\"System.Collections.Generic.Dictionary");

                // When the dictionary marker appears after the start, parsing restarts at the
                // entry keyed Default, so the m_RequestUri read next comes from that
                // SPAlternateUrl element.
                if (nDictionaryPos > 0)
                {
                    string sFromDictionary = sAlternateUrlCollectionContent.Substring(nDictionaryPos);
                    int nDefaultUrlPos = sFromDictionary.IndexOf(
                        "Default</fld><fld type=\"Microsoft.SharePoint.Administration.SPAlternateUrl");

                    // If the marker is missing, nDefaultUrlPos is -1 and Substring throws. The catch
                    // below then leaves m_sUrl unchanged.
                    sAlternateUrlCollectionContent = "";
                    sAlternateUrlCollectionContent = sFromDictionary.Substring(nDefaultUrlPos);
                }

                sKey = "<sFld type=\"Uri\" name=\"m_RequestUri\">";
                nStart = sAlternateUrlCollectionContent.IndexOf(sKey) + sKey.Length;
                nEnd = sAlternateUrlCollectionContent.IndexOf("</sFld>", nStart);

                m_sUrl = sAlternateUrlCollectionContent.Substring(nStart, nEnd - nStart) + "/";
			}
			catch (Exception Ex)
			{
				// Errors are stored and rethrown, so GetVirtualServers skips the entry
				// whose m_sUrl was never set.
				m_sError = Ex.Message;
				throw;
			}
			finally
			{
				if (ds != null)
				{
					ds.Dispose();
				}
			}
		}

		public bool GetSite(string sFullUrl, out CvSPSite oCvSPSite)
		{
            DataSet ds = null;
            oCvSPSite = null;	
			
            try
			{
                // Only the empty string is rejected here; a null sFullUrl throws in the next
                // Substring and returns false through the catch.
                if ( sFullUrl == "")
                {
                    m_sError = "Absolute url of site cannot be null...";
                    return false;
                }

                // handle IIS 7 url

                string sFieldValue = sFullUrl.Substring(sFullUrl.IndexOf("//")+2);
				sFieldValue = sFieldValue.Substring(sFieldValue.IndexOf('/'));

				string sQuery = "";
				string sDeclarations = "";

				// The statement and its parameter declarations come from CDirectAccessQuery and
				// run through sp_executesql in the config database, so the guid and path go in as
				// typed parameters rather than text in the SQL.
				CDirectAccessQuery.GetSiteByServerRelativeUrl(out sQuery, out sDeclarations);

                //--------------------------

				SqlCommand oSqlCmd = new SqlCommand();

				oSqlCmd.CommandType = CommandType.StoredProcedure;
				oSqlCmd.CommandText = "[" + EscapeName(m_sConfigDB) + "].dbo.sp_executesql";

				SqlParameter Parameter1 = new SqlParameter("@statement", SqlDbType.NVarChar);
				Parameter1.Value = sQuery;
				oSqlCmd.Parameters.Add(Parameter1);

				SqlParameter Parameter2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
				Parameter2.Value = sDeclarations;
				oSqlCmd.Parameters.Add(Parameter2);

				SqlParameter Parameter3 = new SqlParameter("@i_VirtualServerGuid", SqlDbType.UniqueIdentifier);
				Parameter3.Value = m_gVSGuid;
				oSqlCmd.Parameters.Add(Parameter3);

				SqlParameter Parameter4 = new SqlParameter("@i_SiteUrl", SqlDbType.NVarChar);
				Parameter4.Value = sFieldValue;
				oSqlCmd.Parameters.Add(Parameter4);

                CSingletonSPSQLConnection oCSingletonSPSQLConnection = CSingletonSPSQLConnection.GetInstance();

                if (oCSingletonSPSQLConnection.runCommand(oSqlCmd, ref ds) == false)
                {
                    m_sError = oCSingletonSPSQLConnection.getErrorString();
                    return false;
                }

                // Exactly one site must match the virtual server guid and path; none or several
                // fail with the query text.
                if (ds.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Query [" + sQuery + "] returned invalid no of rows ["
                                         + ds.Tables[0].Rows.Count + "].";
                    return false;
                }

                // Convert.ToBoolean on column 3 accepts only "True" or "False" text in any case;
                // other text throws into the catch and oCvSPSite stays null.
                oCvSPSite = new CvSPSite(
                                sFieldValue,							// server relative url
                                sFullUrl,                               // abosolute url
                                new Guid(ds.Tables[0].Rows[0][0].ToString()),				// site guid
                                ds.Tables[0].Rows[0][4].ToString(),						// site title
                                m_gVSGuid,								// virtual server guid
                                m_sConfigDB,							// config database
                                ds.Tables[0].Rows[0][2].ToString(),						// sites database name
                                Convert.ToBoolean(ds.Tables[0].Rows[0][3].ToString()),	    // allow anonymous
                                m_bAnonymousAccess								            // Virtual server property - anonymous
				);
				return true;
			}
			catch(Exception Ex)
			{
				m_sError = Ex.Message;
				return false;
			}
			finally
			{
				if (ds != null)
				{
					ds.Dispose();
				}
			}
		}

		/// <summary>
		/// Lists every site collection of this web application with the same sp_executesql pattern
		/// as GetSite, without the URL parameter; needs m_gVSGuid and m_sUrl from a prior load.
		/// </summary>
		public bool GetSites(out List<CvSPSite> listCvSPSite)
		{
            DataSet ds = null;
            listCvSPSite = null;

			try
			{	
                string sStatement = "";
                string sDeclarations = "";

                CDirectAccessQuery.GetSites(out sStatement, out sDeclarations);

                SqlCommand oSqlCmd = new SqlCommand();

                oSqlCmd.CommandType = CommandType.StoredProcedure;
                oSqlCmd.CommandText = "[" + EscapeName(m_sConfigDB) + "].dbo.sp_executesql";

                SqlParameter Parameter1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                Parameter1.Value = sStatement;
                oSqlCmd.Parameters.Add(Parameter1);

                SqlParameter Parameter2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                Parameter2.Value = sDeclarations;
                oSqlCmd.Parameters.Add(Parameter2);

                SqlParameter Parameter3 = new SqlParameter("@i_VirtualServerGuid", SqlDbType.UniqueIdentifier);
                Parameter3.Value = m_gVSGuid;
                oSqlCmd.Parameters.Add(Parameter3);

                CSingletonSPSQLConnection oCSingletonSPSQLConnection = CSingletonSPSQLConnection.GetInstance();

                if (oCSingletonSPSQLConnection.runCommand(oSqlCmd, ref ds) == false)
                {
                    m_sError = oCSingletonSPSQLConnection.getErrorString();
                    return false;
                }

                int nNoRow = ds.Tables[0].Rows.Count;

                // No rows is success with a null list, matching GetVirtualServers.
                if (nNoRow == 0)
                    return true;

                listCvSPSite = new List<CvSPSite>(nNoRow);

                string sFullUrl = "";

                for (int i = 0; i < nNoRow; i++)
                {
                    sFullUrl = ds.Tables[0].Rows[i][1].ToString();
                    string sUrl = 
                        m_sUrl + sFullUrl.Substring(sFullUrl.IndexOf('/') + 1);
                    CvSPSite oCvSPSite = new CvSPSite(
                                            sFullUrl,							// server relative url
                                            sUrl,
                                            new Guid(ds.Tables[0].Rows[i][0].ToString()),				// site guid
                                            ds.Tables[0].Rows[i][4].ToString(),						// site title
                                            m_gVSGuid,								// virtual server guid
                                            m_sConfigDB,							// config database
                                            ds.Tables[0].Rows[i][2].ToString(),						// sites database name
                                            Convert.ToBoolean(ds.Tables[0].Rows[i][3].ToString()),	// allow anonymous
                                            m_bAnonymousAccess                                      // virtual server property - anonymous
                                            );
                    listCvSPSite.Add(oCvSPSite);
                }

                return true;
			}
			catch(Exception Ex)
			{
				m_sError = Ex.Message;
				return false;
			}
			finally
			{
				if (ds != null)
				{
					ds.Dispose();
				}
			}
		}

	}
}
