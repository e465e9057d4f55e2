/*
 * Looks up virtual servers and their site collections in a configuration database through a shared
 * SQL connection instance. PopulateVirtualServer, or the static GetVirtualServers, fills the
 * server's GUID, name and status. GetSite and GetSites then use that GUID, the database name and
 * the base URL to query sites. Failures never throw out of these methods: each returns false and
 * stores the message in m_sError, or in an out string for the static method. Every DataSet is
 * disposed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SPSQLConnection;

namespace SPDirectDip
{
	/// <summary>
	/// Summary description for CvSPVirtualServer.
	/// </summary>
	public class CvSPVirtualServer
	{
		public string m_sUrl;
		public Guid m_gVSGuid;
		public string m_sMachine;
		public string m_sVSName;

		/// <summary>
		/// Holds -1 until a status column has been read.
		/// </summary>
		private int m_nStatus;
		private uint m_unPort;
		private string m_sConfigDB; 
		public string m_sProperties;

		public bool m_bAnonymousAccess;

		/// <summary>
		/// Only the latest failure message is kept, and a later success does not clear it.
		/// </summary>
		private string m_sError;
		private string m_sStackTrace;

		public CvSPVirtualServer()
		{
			m_sUrl = "";
			m_gVSGuid = Guid.Empty;
			m_sMachine = "";
			m_sVSName = "";
			m_nStatus = -1;
			m_unPort = 0;
			m_sConfigDB = "";
			m_sError = "";
			m_sStackTrace = "";
		}

		public CvSPVirtualServer(string sConfigDB, string sUrl, string sMachine)
		{
			m_sUrl = sUrl;
			m_gVSGuid = Guid.Empty;
			m_sMachine = sMachine;
			m_sVSName = "";
			m_nStatus = -1;
			m_unPort = 0;
			m_sConfigDB = sConfigDB;
			m_sError = "";
			m_sStackTrace = "";
		}

		public string GetFullUrl()
		{
			return m_sUrl;
		}

		public string GetMachine()
		{
			return m_sMachine;
		}

		public int GetStatus()
		{
			return m_nStatus;
		}

		public Guid GetGuid()
		{
			return m_gVSGuid;
		}

		public string GetName()
		{
			return m_sVSName;
		}
	
		public string GetConfigDB()
		{
			return m_sConfigDB;
		}

		public string GetError()
		{
			return m_sError;
		}

		public string GetStackTrace()
		{
			return m_sStackTrace;
		}

		public uint GetPort()
		{
			return m_unPort;
		}

		/// <summary>
		/// Doubles each ']' so the name stays one bracketed identifier, for example "a]b" becomes
		/// "a]]b". Null passes through unchanged.
		/// </summary>
		private static string EscapeIdentifier(string sIdentifier)
		{
			if (sIdentifier == null)
				return sIdentifier;
			return sIdentifier.Replace("]", "]]");
		}

		private bool ParseMachineAndPort(string sUrl, out string sMachine, out uint unPort)
		{
			int nIndexOfSlashSlash = 0;
			int nIndexOfSlashC = 0;

			sMachine = "";
			unPort = 0;

			try
			{
				// remove last /
				sUrl = sUrl.Substring(0, sUrl.LastIndexOf('/'));

				nIndexOfSlashSlash = sUrl.IndexOf("//") + "//".Length;

				if ((nIndexOfSlashC = sUrl.IndexOf(':', nIndexOfSlashSlash)) == -1)
				{
					// default port = 80
					unPort = 80;
					sMachine = sUrl.Substring(nIndexOfSlashSlash);
				}
				else
				{
					unPort = Convert.ToUInt32(sUrl.Substring(nIndexOfSlashC + 1));
					sMachine = sUrl.Substring(nIndexOfSlashSlash, nIndexOfSlashC - nIndexOfSlashSlash);
				}
				return true;
			}
			catch(Exception ex)
			{
				m_sError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Overwrites the database, URL and machine, then runs the lookup, so these values feed the
		/// query.
		/// </summary>
		public bool PopulateVirtualServer(string sConfigDB, string sUrl, string sMachine)
		{
			m_sConfigDB = sConfigDB; 
			m_sUrl = sUrl;
			m_sMachine = sMachine;
			return PopulateVirtualServer();
		}

		public bool PopulateVirtualServer()
		{
			string sVirtualServer = "";

			int nYFrom = 0, nYTo = 0;

			// A quoted name in the URL takes priority: the text between the first two apostrophes
			// becomes the name, and the URL is cut back to its last '/'.
			if (m_sUrl.IndexOf('\'') != -1)
			{
				nYTo = m_sUrl.Substring(m_sUrl.IndexOf('\'') + 1).IndexOf('\'');
				sVirtualServer = m_sUrl.Substring(m_sUrl.IndexOf('\'') + 1, nYTo);
				m_sUrl = m_sUrl.Substring(0, m_sUrl.LastIndexOf('/') + 1);
			}
			else
			{
				nYFrom = m_sUrl.IndexOf("/") + "//".Length;
				sVirtualServer = m_sUrl.Substring(nYFrom, m_sUrl.LastIndexOf('/') - nYFrom);
			}

			DataSet oDataSet = null;
			try
			{
				string sQueryStatement = "";
				sQueryStatement = "use [" + EscapeIdentifier(m_sConfigDB) + "]\n";
				sQueryStatement += "select VirtualServerId, Name, Status, Properties ";
				sQueryStatement += "from VirtualServers ";				
				// Apostrophes are doubled, so the name stays inside the N'' literal.
				sQueryStatement += "where Name = N'" + sVirtualServer.Replace("'", "''") + "' ";
				
				CSingletonSPSQLConnection oSPSQLConn = CSingletonSPSQLConnection.GetInstance(); 
				if (!oSPSQLConn.runQueryWithResults(sQueryStatement, out oDataSet))
				{
					m_sError = oSPSQLConn.getErrorString();
					return false;
				}

				// Zero rows or several rows are both treated as failure, because the GUID, name
				// and status must come from exactly one server row.
				if (oDataSet.Tables[0].Rows.Count != 1)
				{
					m_sError = "Query [" + sQueryStatement + "] returned [" + oDataSet.Tables[0].Rows.Count + "] invalid no of result.";
					return false;
				}

				// Columns are read by position, so they must match the order in the select list
				// above.
				m_gVSGuid = new Guid(oDataSet.Tables[0].Rows[0][0].ToString());
				m_sVSName = oDataSet.Tables[0].Rows[0][1].ToString();
				m_nStatus = Convert.ToInt32(oDataSet.Tables[0].Rows[0][2].ToString());			

				return true;
			}
			catch(Exception ex)
			{
				m_sError = ex.Message;
				return false;
			}
			finally
			{
				if (oDataSet != null)
					oDataSet.Dispose();
			}
		}

		/// <summary>
		/// This method is static and has no instance to hold m_sError, so errors come back through
		/// sErrException. When the table is empty, it returns true and leaves the list null, so
		/// callers must check for null.
		/// </summary>
		public static bool GetVirtualServers(string sConfigDB, string sClientMachine, out List<CvSPVirtualServer> listCvSPVirtualServer,
			out string sErrException)
		{
			sErrException = "";

			listCvSPVirtualServer = null;			

			DataSet oDataSet = null;

			try
			{
				string sQueryStatement = "";
				sQueryStatement = "use [" + EscapeIdentifier(sConfigDB) + "]\n";
				sQueryStatement += "select VirtualServerId, Name, Status, Properties ";
				sQueryStatement += "from VirtualServers ";				
				
				CSingletonSPSQLConnection oSPSQLConn = CSingletonSPSQLConnection.GetInstance(); 
				if (!oSPSQLConn.runQueryWithResults(sQueryStatement, out oDataSet))
				{
					sErrException = oSPSQLConn.getErrorString();
					return false;
				}

                int nNoOfVirtualServer;
				if ((nNoOfVirtualServer = oDataSet.Tables[0].Rows.Count) == 0)
					return true; 
				
				listCvSPVirtualServer = new List<CvSPVirtualServer>(nNoOfVirtualServer);
				string sVirtualServerUrl = "";
				for (int i = 0; i < nNoOfVirtualServer; i++)
				{						
					CvSPVirtualServer oCvSPVirtualServer = new CvSPVirtualServer();
					oCvSPVirtualServer.m_gVSGuid = new Guid(oDataSet.Tables[0].Rows[i][0].ToString());
					oCvSPVirtualServer.m_sVSName = oDataSet.Tables[0].Rows[i][1].ToString();
					oCvSPVirtualServer.m_nStatus = Convert.ToInt32(oDataSet.Tables[0].Rows[i][2].ToString());
					oCvSPVirtualServer.m_sProperties = oDataSet.Tables[0].Rows[i][3].ToString();
                    try
                    {
                        sVirtualServerUrl = "http://" + oCvSPVirtualServer.m_sVSName + "/";
                    }
                    catch
                    {
                        continue;
                    }
                    if (sVirtualServerUrl.Length == 0)
						continue;
					oCvSPVirtualServer.m_sUrl = sVirtualServerUrl;
					oCvSPVirtualServer.m_sConfigDB = sConfigDB;
					listCvSPVirtualServer.Add(oCvSPVirtualServer);
				}
				return true;	
			}
			catch (Exception ex)
			{
				sErrException = ex.Message;
				return false;
			}
			finally
			{
				if (oDataSet != null)
					oDataSet.Dispose();
			}
		}

		/// <summary>
		/// Needs m_gVSGuid and m_sConfigDB from an earlier populate step. The query text and
		/// declarations come from CDirectAccessQuery and run through sp_executesql in the
		/// configuration database, with the values passed as parameters.
		/// </summary>
		public bool GetSite(string sFullUrl, out CvSPSite oCvSPSite)
		{
			DataSet oDataSet = null;
			oCvSPSite = null; 
			try			
			{
				// Only the empty string is caught here. A null URL throws in Substring, and the
				// catch below reports that exception as the error.
				if (sFullUrl == "")
				{
					m_sError = "Absolute url of site cannot be null...";
					return false;
				}
				string sUrl = sFullUrl.Substring(sFullUrl.IndexOf("//") + 2);
				sUrl = sUrl.Substring(sUrl.IndexOf('/'));
   			
				string sQueryStatement = "";
				string sDeclarationStatement = "";
				CDirectAccessQuery.GetSite(out sQueryStatement, out sDeclarationStatement);

				SqlCommand oSqlCommand = new SqlCommand();
				oSqlCommand.CommandType = CommandType.StoredProcedure;
				oSqlCommand.CommandText = "[" + EscapeIdentifier(m_sConfigDB) + "].dbo.sp_executesql";
				SqlParameter sqlParameterStatement = new SqlParameter("@statement", SqlDbType.NVarChar);
				sqlParameterStatement.Value = sQueryStatement;
				oSqlCommand.Parameters.Add(sqlParameterStatement);
				SqlParameter sqlParameterDeclaration = new SqlParameter("@Declarations", SqlDbType.NVarChar);
				sqlParameterDeclaration.Value = sDeclarationStatement;
				oSqlCommand.Parameters.Add(sqlParameterDeclaration);
				SqlParameter sqlParameter = new SqlParameter("@i_VirtualServerGuid", SqlDbType.UniqueIdentifier);
				sqlParameter.Value = m_gVSGuid;
				oSqlCommand.Parameters.Add(sqlParameter);
				SqlParameter sqlParameterUrl = new SqlParameter("@i_Url", SqlDbType.NVarChar);
				sqlParameterUrl.Value = sUrl;
				oSqlCommand.Parameters.Add(sqlParameterUrl);

				CSingletonSPSQLConnection oSPSQLConn = CSingletonSPSQLConnection.GetInstance(); 
				if (!oSPSQLConn.runCommand(oSqlCommand, ref oDataSet))
				{
					m_sError = oSPSQLConn.getErrorString();
					return false;
				}
				
				// The result must be exactly one row, with columns named SiteId and Name.
				if (oDataSet.Tables[0].Rows.Count != 1)
				{
					m_sError = "Query [" + sQueryStatement + "] returned invalid no of rows [" + oDataSet.Tables[0].Rows.Count + "].";
					return false;
				}
				// No mail settings are read here: every site gets null and false for them.
				string sEmailConfiguration = null;
				bool bUseCredentialsWhenSendMail = false;		
				oCvSPSite = new CvSPSite(sUrl, sFullUrl, new Guid(oDataSet.Tables[0].Rows[0]["SiteId"].ToString()), 
					oDataSet.Tables[0].Rows[0]["Name"].ToString(), m_gVSGuid, m_sConfigDB, sEmailConfiguration,
					bUseCredentialsWhenSendMail, m_bAnonymousAccess);
				return true;	
			}
			catch (Exception ex)
			{
				m_sError = ex.Message; 
				return false;
			}
			finally
			{
				if (oDataSet != null)
					oDataSet.Dispose();
			}
		}

		/// <summary>
		/// Unlike GetSite, this sends only the server GUID. An empty result returns true with a
		/// null list.
		/// </summary>
		public bool GetSites(out List<CvSPSite> listCvSPSite)
		{
			listCvSPSite = null; 
			DataSet oDataSet = null;
			try			
			{
				string sQueryStatement = "";
				string sDeclarationStatement = "";
				CDirectAccessQuery.GetSites(out sQueryStatement, out sDeclarationStatement);

				SqlCommand oSqlCommand = new SqlCommand();
				oSqlCommand.CommandType = CommandType.StoredProcedure;
				oSqlCommand.CommandText = "[" + EscapeIdentifier(m_sConfigDB) + "].dbo.sp_executesql";
				SqlParameter sqlParameterStatement = new SqlParameter("@statement", SqlDbType.NVarChar);
				sqlParameterStatement.Value = sQueryStatement;
				oSqlCommand.Parameters.Add(sqlParameterStatement);
				SqlParameter sqlParameterDeclaration = new SqlParameter("@Declarations", SqlDbType.NVarChar);
				sqlParameterDeclaration.Value = sDeclarationStatement;
				oSqlCommand.Parameters.Add(sqlParameterDeclaration);
				SqlParameter sqlParameter = new SqlParameter("@i_VirtualServerGuid", SqlDbType.UniqueIdentifier);
				sqlParameter.Value = m_gVSGuid;
				oSqlCommand.Parameters.Add(sqlParameter);

				CSingletonSPSQLConnection oSPSQLConn = CSingletonSPSQLConnection.GetInstance(); 
				if (!oSPSQLConn.runCommand(oSqlCommand, ref oDataSet))
				{
					m_sError = oSPSQLConn.getErrorString();
					return false;
				}

				int nNoOfSites;
				if ((nNoOfSites = oDataSet.Tables[0].Rows.Count) == 0)
					return true;
				
				listCvSPSite = new List<CvSPSite>(nNoOfSites);
				string sDBUrlPath;
				string sFullUrl;
				for (int i = 0; i < nNoOfSites; i++)
				{ 
					sDBUrlPath = oDataSet.Tables[0].Rows[i]["UrlPath"].ToString();
					sFullUrl = m_sUrl + sDBUrlPath.Substring(sDBUrlPath.IndexOf('/') + 1); 
					
					string sEmailConfiguration = null;
					bool bUseCredentialsWhenSendMail = false;
					CvSPSite oCvSPSite = new CvSPSite(sDBUrlPath, sFullUrl, new Guid(oDataSet.Tables[0].Rows[i]["SiteId"].ToString()), 
						oDataSet.Tables[0].Rows[i]["Name"].ToString(), m_gVSGuid, m_sConfigDB, sEmailConfiguration,
						bUseCredentialsWhenSendMail, m_bAnonymousAccess);
					listCvSPSite.Add(oCvSPSite);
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
				if (oDataSet != null)
					oDataSet.Dispose();
			}
		}
	}

	/// <summary>
	/// Holds a name, a value and a type code; the type code decides whether the property counts as
	/// read-only.
	/// </summary>
	public class MetaInfoPropertyInformation
	{
		private string m_sValue;
		private string m_sType;
		private string m_sName;

		public MetaInfoPropertyInformation(string sName, string sValue, string sType)
		{
			m_sName = sName;
			m_sValue = sValue;
			m_sType = sType;
		}

		public string Value
		{
			get { return m_sValue;}
			set { m_sValue = value; }			
		}

		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public string Type
		{
			get { return m_sType; }
			set { m_sType = value; }
		}

		// xy ==> x -> access type; ; y -> property type;
		public bool ValidateType()
		{
			// Only the length is checked: any two-character code passes, whatever its characters.
			if (m_sType.Length != "xy".Length)
 				return false;
			return true;
		}

		public bool IsReadonly
		{
			get 
			{ 
 				// A code that fails the length check counts as read-only. Otherwise the second
 				// character alone decides: 'R' or 'X' means read-only, and anything else is
 				// writable.
 				if (!ValidateType())
					return true;

				// xy -> x -> access type; y -> property type;
				if (m_sType[1] == 'R')
					return true;

				if (m_sType[1] == 'X')
					return true;

				return false;
			}
		}

	}
}
