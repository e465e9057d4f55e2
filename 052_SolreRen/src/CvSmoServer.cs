/*
 * Wraps an SMO Server object for one SQL Server instance and exposes it to COM through
 * CvSQLInterfaces.ICvSmoServer, for connecting, running queries and reading database metadata.
 * Both Connect overloads configure the shared ConnectionContext (integrated or SQL login, pooled
 * or not depending on m_uPoolkey, timeout from the settings file) and set m_bIsConnected, which
 * the query methods check before they run. Metadata helpers either call Connect themselves or read
 * m_Server.Databases directly. Most methods report failure with a false or zero return and leave
 * text in m_sErrorString for getErrorString. Server info messages are collected in m_infoMessages,
 * cleared before each query and joined by getInfoMessages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Data;
using System.IO;
using System.Security.Principal;
using System.Security.Permissions;

using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

namespace SolreRen
{
	/// <summary>
	/// With ClassInterfaceType.None, COM clients reach the class only through the interfaces it
	/// implements, and the fixed Guid keeps its class id stable.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("44E8A8CF-81BF-4756-A768-CF9DFFEB7456")]
public class CvSmoServer : CvSQLInterfaces.ICvSmoServer
	{
		/// <summary>
		/// Only stored and returned by SetSMOVersion and GetSMOVersion.
		/// </summary>
		protected short m_iSMOVersion;

		protected Server m_Server;
		protected string m_sErrorString;
		protected bool m_bIsConnected;
		/// <summary>
		/// When set, connection choices and query text are appended to this file as a trace. When
		/// null, nothing is logged.
		/// </summary>
		public string m_sFileName = null;

        /// <summary>
        /// Zero selects the non-pooled connection path in Connect; any other value selects the
        /// pooled path. Set it through setPooledConnectionKey before calling Connect.
        /// </summary>
        public ulong m_uPoolkey = 0;
        /// <summary>
        /// Applied as the statement timeout only in runQueryWithoutResults.
        /// </summary>
        public ulong m_SQLQueryTimeout = 0;
        public string m_sTempDbName = "tempdb";
        /// <summary>
        /// Settings file read by GetConnectionTimeOut. If it is absent, the timeout is 0.
        /// </summary>
        public const string m_configurationFileName = @"c:\SQLSettings.ini";
		#region Some strings which describes some state of the database

		public static string sRestoring = "Restoring";
		public static string sRecoveryPending = "RecoveryPending";
		public static string sRecovering = "Recovering";
		public static string sSuspect = "Suspect";
		public static string sOffline = "Offline";
		public static string sInaccessible = "Inaccessible";
		public static string sAutoClosed = "AutoClosed";
		public static string sStandby = "Standby";
		public static string sShutdown = "Shutdown";
		public static string sEmergencyMode = "EmergencyMode";
		#endregion


		/// <summary>
		/// Win32 logon used by verifyUser to get a token for the user whose sysadmin rights are
		/// being tested.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern bool LogonUser(String lpszUsername, String lpszDomain, String lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

		/// <summary>
		/// Win32 system-message formatter used by GetErrorMessage to turn a LogonUser error code
		/// into text.
		/// </summary>
		[DllImport("kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		private static extern unsafe int FormatMessage(int dwFlags, ref IntPtr lpSource, int dwMessageId, int dwLanguageId, ref String lpBuffer, int nSize, IntPtr* Arguments);

		[DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool CloseHandle(IntPtr handle);

		[DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern bool DuplicateToken(IntPtr ExistingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);


        /// <summary>
        /// Filled by ConnectionContext_InfoMessage and cleared at the start of each
        /// runQueryWithResults or runQueryWithoutResults, so it only holds messages from the latest
        /// query.
        /// </summary>
        List<string> m_infoMessages = new List<string>();
   
[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		public CvSmoServer()
		{
			// Only the SMO Server object is created here. No connection is made until Connect
			// runs.
			m_Server = new Server();
			m_sErrorString = "";
			m_bIsConnected = false;
		}

        void ConnectionContext_InfoMessage(object sender, Microsoft.Data.SqlClient.SqlInfoMessageEventArgs e)
        {
            // We will just save up the info messages and send them back to CvSQLVDIBase
            // It is the responsiblity of CvSQLVDIBase to return this back to ScintillaNet 
            // through snedVDIInfoMessages
            m_infoMessages.Add(e.Message);
        }
		/// <summary>
		/// Asks the system for the message text of a Win32 error code. The flags combine
		/// allocate-buffer, from-system and ignore-inserts, and language id 0 lets the system pick
		/// the language. A zero return from FormatMessage means no text was produced, and the
		/// method throws instead of returning an empty string.
		/// </summary>
		public static string GetErrorMessage(int errorCode)
		{
			int FORMAT_MESSAGE_ALLOCATE_BUFFER;
            int FORMAT_MESSAGE_IGNORE_INSERTS;
            int FORMAT_MESSAGE_FROM_SYSTEM;

			int messageSize;

			unsafe { 

			String lpMsgBuf = "";

			 FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
             FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
            FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

			messageSize = 255;

			int dwFlags = FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS;
			
			IntPtr ptrlpSource = new IntPtr();
			IntPtr prtArguments = new IntPtr();

			int dwLanguageId = 0;

			int retVal = FormatMessage(dwFlags, ref ptrlpSource, errorCode, dwLanguageId, ref lpMsgBuf, messageSize, &prtArguments);

			if (0 == retVal)
			{
				throw new Exception("Failed to format message for error code " + errorCode + ". ");
			}

			return lpMsgBuf;
			}
		}

		protected void parseUserName(string sDomainUserName, out string sDomainName, out string sUserName)
		{
			string separator = @"\";

			int index = sDomainUserName.IndexOf(separator);
			
			if (-1 == index ) /*Only User Name is specified*/
			{
				string sTemp;

				sTemp = ".";

                sDomainName = sTemp;
				sUserName = sDomainUserName;
			}
			else
			{
				sUserName = sDomainUserName.Substring(index + 1);
				sDomainName = sDomainUserName.Substring(0, index);
			}
			
		}

		/// <summary>
		/// Doubles every single quote so the name can sit inside a quoted SQL literal. For "a'b",
		/// the quote at 1 becomes "a''b", the search resumes at 3, finds none and stops. IndexOf
		/// never returns Length, so the loop only ends through the -1 break.
		/// </summary>
		protected string getEscapedDbName(string dbName)
		{
			string sRetDbName;

			sRetDbName = dbName;

			int nStartIndex = 0;

			/*This will replace one single quote by two single quote to work properly in query*/
			while((nStartIndex = sRetDbName.IndexOf("'", nStartIndex)) != sRetDbName.Length)
			{
				if (-1 == nStartIndex)
				{
					break;
				}

				sRetDbName = sRetDbName.Insert(nStartIndex, "'");
				nStartIndex = nStartIndex + 2;
			}

			return sRetDbName;
		}

		public string getErrorString()
		{
			return m_sErrorString ;
		}

		public void SetSMOVersion(short version)
		{
			m_iSMOVersion = version;
		}

		public short GetSMOVersion()
		{
			return m_iSMOVersion;
		}

        /// <summary>
        /// Scans every line of the settings file for one that starts with "ConnectionTimeout",
        /// ignoring case, and splits it at the first '='. "ConnectionTimeout=99" gives 99. When
        /// several lines match, the last one wins. A missing file gives 0, and so does any read or
        /// parse error, for example a matching line with no '=' whose whole text cannot convert to
        /// an integer.
        /// </summary>
        public int GetConnectionTimeOut()
        {
            int retval = 0;
            try
            {
                if (!File.Exists(CvSmoServer.m_configurationFileName))
                {
                    return retval;
                }
                //
                // The configuration file has the following entries.
                //
                // Read the entire file
                // 
                string[] lines = File.ReadAllLines(CvSmoServer.m_configurationFileName);
                //
                // Entries are
                // ConnectionTimeout=99

                char[] seperator = { '=' };

                foreach (string line in lines)
                {
                    if (line.StartsWith("ConnectionTimeout", true, System.Globalization.CultureInfo.CurrentCulture))
                    {
                        //
                        // Seperate the string into tokens that are seperated by '='
                        //
                        string[] tokens = line.Split(seperator,2);

                        if (String.Compare(tokens[0], "ConnectionTimeout", true) == 0)
                        {
                            retval = Convert.ToInt32(tokens[1]);
                        }
                        else
                        {
                            retval = Convert.ToInt32(tokens[0]);
                        }

                        continue;
                    }

                }
            }
            catch (Exception)
            {
                retval = 0;
            }

            return retval;
        }
		/// <summary>
		/// Connects with integrated security. A different instance name, compared without regard to
		/// case, first drops a non-pooled connection and retargets the context. An already open
		/// context returns true with "Connection Already Open." in both error outputs. Only
		/// ConnectionFailureException is caught; other exceptions reach the caller. The error text
		/// is the inner message followed directly by the outer one.
		/// </summary>
		public bool Connect(string sInstanceName, out string errorMessage)
		{
			ServerConnection serverConnection = m_Server.ConnectionContext;

			errorMessage = "";

			m_sErrorString = "";

			try
			{

				if(sInstanceName.ToUpper() != serverConnection.ServerInstance.ToUpper())
				{
					if(serverConnection.NonPooledConnection)
						serverConnection.Disconnect();
						
					serverConnection.ServerInstance = sInstanceName;
				}
				
				if(serverConnection.IsOpen )
				{
					m_sErrorString = "Connection Already Open.";
					errorMessage = m_sErrorString;
					/*Connection open by CvServerNode not by adding a new server*/
					return true;

				}

                // Non-pooled path: opens the connection now, with the timeout read from the
                // settings file, and only then attaches the info-message handler.
                if (0 == m_uPoolkey)
                {
                    
                    serverConnection.NonPooledConnection = true;
                    serverConnection.LoginSecure = true;
                    serverConnection.ConnectTimeout = GetConnectionTimeOut();
                    serverConnection.Connect();
                    if (m_sFileName != null)
                    {
                        File.AppendAllText(m_sFileName, "\n.**** Not using connection pool.  *****\n");
                        File.AppendAllText(m_sFileName, "\n.Connection Timeout used = " + serverConnection.ConnectTimeout + "\n");
                    }

                    // add a handler for the infomessage event so we can capture messages from
                    // print statements
                    serverConnection.InfoMessage += new Microsoft.Data.SqlClient.SqlInfoMessageEventHandler(ConnectionContext_InfoMessage);
                }
                else
                {
                    // Pooled path: uses the server's own ConnectionContext without the non-pooled
                    // flag and does not call Connect on it here.
                    serverConnection.NonPooledConnection = false;
                    serverConnection.LoginSecure = true;
                    if (m_sFileName != null)
                    {
                        File.AppendAllText(m_sFileName, "\n.**** Using connection pool.  *****\n");
                    }

                    // add a handler for the infomessage event so we can capture messages from
                    // print statements
                    serverConnection.InfoMessage += new Microsoft.Data.SqlClient.SqlInfoMessageEventHandler(ConnectionContext_InfoMessage);
                }

               
				// Set on both paths. Once it is set, the query methods accept calls even when the
				// pooled path has not opened a connection.
				m_bIsConnected = true;
			}
			catch(ConnectionFailureException excep)
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;
						
				m_sErrorString += excep.Message ;
				errorMessage = m_sErrorString;
				return false;
			}
			return true;
		}


		/// <summary>
		/// Connects with a SQL Server login. The timeout is read from the settings file before the
		/// try block, so a failure there is not reported through errorMessage. Unlike the
		/// integrated overload, a different instance always calls Disconnect before retargeting.
		/// </summary>
		public bool Connect(string sInstanceName, string sUserName, string sPasswd, out string errorMessage)
		{
			ServerConnection serverConnection = m_Server.ConnectionContext;

            serverConnection.ConnectTimeout = GetConnectionTimeOut();

			errorMessage = "";

			m_sErrorString = "";

			try
			{
                if (m_sFileName != null)
                {
                    File.AppendAllText(m_sFileName, "\n.Connection Timeout used = " + serverConnection.ConnectTimeout + "\n");
                }
				if(sInstanceName.ToUpper() != serverConnection.ServerInstance.ToUpper())
				{
					serverConnection.Disconnect();
					serverConnection.ServerInstance = sInstanceName;
				}

				if(serverConnection.IsOpen )
				{
					m_sErrorString = "Connection Already Open.";
					errorMessage = m_sErrorString;
					return true;
				}

				// An empty user name fails with the text only in m_sErrorString; errorMessage
				// stays empty, so callers must read getErrorString.
				if("" == sUserName)
				{
					m_sErrorString = "UserName/Password required is not given.";
					return false;
				}
				
				//
				// Create a new SQLServer connection using the given information
				//

				// The login settings are applied before the connection is opened.
				serverConnection.LoginSecure = false;
				serverConnection.Login = sUserName;
				serverConnection.Password = sPasswd;

                if (0==m_uPoolkey)
                {
                    serverConnection.NonPooledConnection = true;
                    serverConnection.ConnectTimeout = GetConnectionTimeOut();
                    serverConnection.Connect();
                    if (m_sFileName != null)
                    {
                        File.AppendAllText(m_sFileName, "\n.**** Not using connection pool.  *****\n");
                        File.AppendAllText(m_sFileName, "\n.Connection Timeout used = " + serverConnection.ConnectTimeout + "\n");
                    }
                }
                else
                {
                    serverConnection.NonPooledConnection = false;
                }

				//
				// Set the Connected Flag as true.
				//
				m_bIsConnected = true;
			}
			catch(ConnectionFailureException excep)
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;

				m_sErrorString += excep.Message ;
				errorMessage = m_sErrorString;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Disconnects only a connection that is open and non-pooled; a pooled context is left as
		/// it is. m_bIsConnected is cleared in every case that does not throw, so queries then
		/// require Connect again.
		/// </summary>
		public bool releaseSqlConnection()
		{
			m_sErrorString = "";

			try
			{
				ServerConnection serverConnection = m_Server.ConnectionContext;

				if(serverConnection.IsOpen && serverConnection.NonPooledConnection )
					serverConnection.Disconnect();

				m_bIsConnected = false;

			}
			catch (Exception excep)
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;

				m_sErrorString += excep.Message ;

				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads the id of a database on the current connection, without connecting first. An empty
		/// name fails at once.
		/// </summary>
		public bool getDatabaseId(string databaseName, out ulong dbId)
		{
			dbId = 0 ;
			m_sErrorString = "" ;

			try
			{
				if(databaseName.Length == 0)
				{
					m_sErrorString = "DatabaseName is NULL.";
					return false;
				}

				ServerConnection serverConnection = m_Server.ConnectionContext;

				//
				// Check if the database Exists (if its online )... if not return 0 as the databaseId
				//
				try
				{
					// A name the Databases collection does not hold gives null here, so reading ID
					// throws and the inner catch reports "dbId not found".
					dbId = (ulong)m_Server.Databases[databaseName].ID ;
				}
				catch (Exception excep)
				{
					if(excep.InnerException != null)
						m_sErrorString +=  excep.InnerException.Message;

					m_sErrorString += "dbId not found for DatabaseName = [" + databaseName +
						"]. " + "Error: " + excep.Message;

					return false;
				}
			}
			catch (Exception excep)
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;
						
				m_sErrorString += excep.Message ;

				return false;
			}

			return true;
		}

		/// <summary>
		/// Checks that a login has sysadmin rights on the instance. With a non-empty user name, it
		/// logs on interactively (type 2, default provider 0), impersonates that token, then
		/// reconnects with integrated security so the connection carries that identity. With an
		/// empty name, the current identity is tested. Every exit after a successful logon undoes
		/// the impersonation and closes the token handle.
		/// </summary>
		public bool verifyUser(string sDomainUserName, string sPwd, string sInstance)
		{
			string  sDomainName = "";
			string sUserName = "";
			string sErrorMessage = "";

			m_sErrorString = "";
			WindowsIdentity  wIdentity = null;
			WindowsImpersonationContext wic = null;
			IntPtr updatedHandle = new IntPtr(0);
			
			try
			{
				updatedHandle = IntPtr.Zero;
				
				if(sDomainUserName.Length > 0)
				{
					/*Need to impersonate and test sa*/

					parseUserName(sDomainUserName, out sDomainName, out sUserName);
					
					if (!LogonUser(sUserName, sDomainName, sPwd, 2, 0, ref updatedHandle))
					{
						int errorCode = Marshal.GetLastWin32Error();
						m_sErrorString = "LogonUser failed with error code : [" + errorCode + "].";
						m_sErrorString += GetErrorMessage(errorCode);
						return false;
					}

					wIdentity = new WindowsIdentity(updatedHandle);
					wic = wIdentity.Impersonate();
				}
				
				// An earlier open connection carries another identity, so close it first.
				if(m_Server.ConnectionContext.IsOpen)
					m_Server.ConnectionContext.Disconnect();

				// Uses the integrated overload, so the SQL login settings of the other overload
				// play no part here; with impersonation active, the connection authenticates as
				// the logged-on user.
				if(!Connect(sInstance, out sErrorMessage))
				{	
					if(updatedHandle != IntPtr.Zero)
					{
						wic.Undo();
						CloseHandle(updatedHandle);				
					}

					m_sErrorString = sErrorMessage + " User cannot connect to instance.";

					return false;
				}

				ServerConnection serverConnection = m_Server.ConnectionContext;

				bool bRet;

				// UserProfile is a flags value, so the SALogin bit is tested with a mask rather
				// than compared for equality.
				if((serverConnection.UserProfile & ServerUserProfiles.SALogin)
					== ServerUserProfiles.SALogin)
				{
					bRet = true;
				}
				else
				{
					m_sErrorString = "User doesn't have sa capability.";
					bRet = false;
				}

				if(updatedHandle != IntPtr.Zero)
				{
					wic.Undo();
					CloseHandle(updatedHandle);				
				}
				
				return bRet;
			}
			catch(Exception excep)
			{
				if(updatedHandle != IntPtr.Zero)
				{
					wic.Undo();
					CloseHandle(updatedHandle);					
				}
				
				if(excep.InnerException != null)
					m_sErrorString +=  excep.InnerException.Message;

				m_sErrorString = excep.StackTrace;
				return false;
			}
		}

		/// <summary>
		/// Connect writes its message straight into m_sErrorString, but the inner getDatabaseId
		/// clears it again, so a message such as "Connection Already Open." does not survive a
		/// successful lookup.
		/// </summary>
		public bool getDatabaseId(string sInstance, string databaseName, out ulong databaseId)
		{
			m_sErrorString = "" ;

			databaseId = 0;

			try
			{
				if(Connect(sInstance, out m_sErrorString))
					return getDatabaseId(databaseName, out	databaseId);
				else
					return false;
			}
			catch(Exception e)
			{
				if(e.InnerException != null)
					m_sErrorString += e.InnerException.Message;
						
				m_sErrorString = e.Message ;

				return false ;
			}
		}

		/// <summary>
		/// Connects, then copies the version string, product level and edition from the server's
		/// Information properties. A connect failure returns false with the three outputs left
		/// empty.
		/// </summary>
		public bool getInstanceVersion(string sInstance, out string sVersion, out string productLevel, out string edition)
		{
			sVersion = "" ;
			productLevel = "";
			edition = "";

			m_sErrorString = "" ;

			try
			{
				string sErr;
				if(Connect(sInstance, out sErr))
				{
					sVersion = m_Server.Information.VersionString ;
					productLevel = m_Server.Information.ProductLevel;
					edition = m_Server.Information.Edition;
					return true ;
				}
				else
					return false;
			}
			catch ( Exception excep )
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;
						
				m_sErrorString = excep.Message ;
				return false ;
			}
		}


		/// <summary>
		/// Returns only the major part of the server version, for example 15 for version 15.0.2000,
		/// and 0 when Connect fails or anything throws.
		/// </summary>
		public ulong getInstanceMajorVersion(string sInstance)
		{
			m_sErrorString = "";
			string sErrorMessage;
			ulong version = 0;
			try
			{
				if (Connect(sInstance,out sErrorMessage))
				{
					version = (ulong)m_Server.Information.Version.Major ;
				}
				else
				{
					version = 0 ;
				}
			}
			catch (Exception excep)
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;
						
				m_sErrorString += excep.Message ;

				version = 0 ;
			}

			return version ;
		}

		/// <summary>
		/// Reduces the flags-valued DatabaseStatus to one state by testing bits in a fixed priority
		/// order, so Offline|AutoClosed reports AutoClosed. A database missing from the collection
		/// makes Status throw, and the catch sets stateName to "NOTEXIST". If no tested bit is set,
		/// status stays 0 and stateName stays "NOTEXIST".
		/// </summary>
		public bool getDatabaseStatus(string sInstance,string sDatabaseName, out int status, out string stateName)
		{
			string sErrorMessage = "";
			m_sErrorString = "";
			status = 0;
			stateName = "NOTEXIST";

			try
			{
				if(Connect(sInstance, out sErrorMessage))
				{
					ServerConnection serverConnection = m_Server.ConnectionContext;
					DatabaseStatus dbStatus = m_Server.Databases[sDatabaseName].Status;

					if((int)DatabaseStatus.AutoClosed == ((int)dbStatus & (int)DatabaseStatus.AutoClosed))
					{
						status = (int)DatabaseStatus.AutoClosed;
						stateName = DatabaseStatus.AutoClosed.ToString();
					}
					else if((int)DatabaseStatus.EmergencyMode == ((int)dbStatus & (int)DatabaseStatus.EmergencyMode))
					{
						status = (int)DatabaseStatus.EmergencyMode;
						stateName = DatabaseStatus.EmergencyMode.ToString();
				 
					}
					else if((int)DatabaseStatus.Inaccessible == ((int)dbStatus & (int)DatabaseStatus.Inaccessible))
					{
						status = (int)DatabaseStatus.Inaccessible;
						stateName = DatabaseStatus.Inaccessible.ToString();
					}
				    else if ((int)DatabaseStatus.Normal == ((int)dbStatus & (int)DatabaseStatus.Normal))
					{
						/*Recheck if it has Standby, RecoveryPending*/
						if((int)DatabaseStatus.Standby == ((int)dbStatus & (int)DatabaseStatus.Standby))
						{
							status = (int)DatabaseStatus.Standby;
							stateName = DatabaseStatus.Standby.ToString();
						}
						else if((int)DatabaseStatus.RecoveryPending == ((int)dbStatus & (int)DatabaseStatus.RecoveryPending))
						{
							status = (int)DatabaseStatus.RecoveryPending;
							stateName = DatabaseStatus.RecoveryPending.ToString();
						}						
						else
						{
							status = (int)DatabaseStatus.Normal;
							stateName = DatabaseStatus.Normal.ToString();
						}					

					}
					else if((int)DatabaseStatus.Offline == ((int)dbStatus & (int)DatabaseStatus.Offline))
					{
						status = (int)DatabaseStatus.Offline;
						stateName = DatabaseStatus.Offline.ToString();
				 
					}
					else if((int)DatabaseStatus.Recovering == ((int)dbStatus & (int)DatabaseStatus.Recovering))
					{
						status = (int)DatabaseStatus.Recovering;
						stateName = DatabaseStatus.Recovering.ToString();
				 
					}
					else if((int)DatabaseStatus.RecoveryPending == ((int)dbStatus & (int)DatabaseStatus.RecoveryPending))
					{
						status = (int)DatabaseStatus.RecoveryPending;
						stateName = DatabaseStatus.RecoveryPending.ToString();
				 
					}
					else if((int)DatabaseStatus.Restoring == ((int)dbStatus & (int)DatabaseStatus.Restoring))
					{
						status = (int)DatabaseStatus.Restoring;
						stateName = DatabaseStatus.Restoring.ToString();
				 
					}
					else if((int)DatabaseStatus.Shutdown == ((int)dbStatus & (int)DatabaseStatus.Shutdown))
					{
						status = (int)DatabaseStatus.Shutdown;
						stateName = DatabaseStatus.Shutdown.ToString();
				 
					}
					else if((int)DatabaseStatus.Standby == ((int)dbStatus & (int)DatabaseStatus.Standby))
					{
						status = (int)DatabaseStatus.Standby;
						stateName = DatabaseStatus.Standby.ToString();
				 
					}
					else if((int)DatabaseStatus.Suspect == ((int)dbStatus & (int)DatabaseStatus.Suspect))
					{
						status = (int)DatabaseStatus.Suspect;
						stateName = DatabaseStatus.Suspect.ToString();
				 
					}
			
					return true ;
				}
				else
					return false ;
			}
			catch(Exception excep)
			{
				stateName = "NOTEXIST" ;
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;
						
				m_sErrorString += excep.Message ;

				return true ;
			}
		}

		public bool isDatabaseExists(string databaseName)
		{
			m_sErrorString = "";

			try
			{
				// The SMO collection indexer gives null for an unknown name, which is what this
				// null check relies on. Lookup errors also return false, with the text kept.
				Database dbExists = m_Server.Databases[databaseName];
				
				if(null == dbExists)	
					return false;
			}
			catch(Exception excep)
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;
						
				m_sErrorString += excep.Message ;
				return false ;
			}

			return true;
		}
		/// <summary>
		/// Returns true as soon as any data file in any filegroup has a creation time, converted to
		/// Unix time, later than the last backup time. For a backup time of 1000, a file created at
		/// 1200 gives true. A filegroup with no files, or a file that does not exist on disk, ends
		/// the scan with false.
		/// </summary>
		public bool isFileOrFileGroupAdded(string sDatabaseName, ulong nlLastDatabaseBackupTime)
		{
			m_sErrorString = "";

			try
			{
				Database databaseObj = null;
				if (m_Server.Databases.Count == 0)
				{
					m_sErrorString = "Could not get list of databases.";
					return false;
				}

				databaseObj = m_Server.Databases[sDatabaseName];
				int num = databaseObj.FileGroups.Count;
				if (num == 0)
					return false;
				for (int i = 0; i < num; i++)
				{
					int numOfFiles = databaseObj.FileGroups[i].Files.Count;
					if (numOfFiles == 0)
					{
						return false;
					}
					for (int j = 0; j < numOfFiles; j++)
					{
						string fileName = databaseObj.FileGroups[i].Files[j].FileName;
						fileName = fileName.Trim();
						if (System.IO.File.Exists(fileName))
						{
							System.IO.FileInfo oFileInfo = new System.IO.FileInfo(fileName);
							// A file created at or before the backup time is not new, so the scan
							// moves on to the next file.
							if (CVManagedUtility.CVTimeUtility.ConvertLocalTimeToUnixTime(oFileInfo.CreationTime) <= nlLastDatabaseBackupTime )
								continue;
							else
								return true;
						}
						else
						{
							m_sErrorString = "File [" + fileName + "] not found.";
							return false;
						}
					}
				}
			}
			catch (Microsoft.SqlServer.Management.Smo.SmoException oSmoException)
			{
				if(oSmoException.InnerException != null)
					m_sErrorString = oSmoException.InnerException.Message;
		
				m_sErrorString += oSmoException.Message;
				return false;
			}
			catch(Exception oException)
			{
				if(oException.InnerException != null)
					m_sErrorString += oException.InnerException.Message;
						
				m_sErrorString += oException.Message ;
				return false ;
			}
			return false;
		}

		/// <summary>
		/// Like isFileOrFileGroupAdded, but for full-text catalogs: it returns true on the first
		/// catalog whose RootPath creation time is later than the last backup time, and false when
		/// there are no catalogs.
		/// </summary>
		public bool isFullTextCatalogAdded(string databaseName, ulong nlLastDatabaseBackupTime)
		{
			m_sErrorString = "";

			try
			{

				Database databaseObj = null;
				if (m_Server.Databases.Count == 0)
				{
					m_sErrorString = "Could not get list of databases.";
					return false;
				}

				databaseObj = m_Server.Databases[databaseName];
				int numOfFullTextCatalogs = databaseObj.FullTextCatalogs.Count;
				if (numOfFullTextCatalogs == 0)
					return false;
				for (int k = 0; k < numOfFullTextCatalogs; k++)
				{
					string catPath;
					catPath = databaseObj.FullTextCatalogs[k].RootPath;
					catPath = catPath.Trim();
					DateTime creationTime = System.IO.File.GetCreationTime(catPath);
					if (CVManagedUtility.CVTimeUtility.ConvertLocalTimeToUnixTime(creationTime) > nlLastDatabaseBackupTime)
						return true;
				}

				return false;

			}
			catch (Microsoft.SqlServer.Management.Smo.SmoException oSmoException)
			{
				if (oSmoException.InnerException != null)
					m_sErrorString = oSmoException.InnerException.Message;

				m_sErrorString += oSmoException.Message;
				return false;
			}
			catch (Exception oException)
			{
				if (oException.InnerException != null)
					m_sErrorString += oException.InnerException.Message;

				m_sErrorString += oException.Message;
				return false;
			}
		}
		/// <summary>
		/// Checks database, then filegroup, then file, and names the first missing level in
		/// m_sErrorString. An empty fileName skips the file check, so only the filegroup is
		/// verified.
		/// </summary>
		public bool isFileorFileGroupsExists(string databaseName, string groupName, string fileName)
		{
			m_sErrorString = "";

			try
			{
				if(true == isDatabaseExists(databaseName))
				{

					if(null == m_Server.Databases[databaseName].FileGroups[groupName])
					{
						m_sErrorString = "File Group Name [" + groupName + "] doesn't exists.";
						return false;
					}
					if(fileName.Length > 0)
					{
						if(null == m_Server.Databases[databaseName].FileGroups[groupName].Files[fileName])
						{
							m_sErrorString = "File [" + fileName + "] doesn't exists.";
							return false;
						}
					}

					return true;
				}
				else
				{
					m_sErrorString = "Database [" + databaseName + "] doesn't exists.";
					return false;
				}	
			}
			catch(Exception excep)
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;
						
				m_sErrorString += excep.Message ;
				return false ;
			}			
		}

		/// <summary>
		/// Requires a prior successful Connect. On failure oDataSet is null, and the error text
		/// includes the stack trace.
		/// </summary>
		public bool runQueryWithResults(string sQuery, out DataSet oDataSet)
		{
			m_sErrorString = "";
			oDataSet = null;

			try
			{
				if(false == m_bIsConnected)
				{
					m_sErrorString = "Not connected to server." + "\n"
							+" Call connect first.";
					
					return false;
				}

				ServerConnection serverConnection = m_Server.ConnectionContext;

                m_infoMessages.Clear();
				oDataSet = serverConnection.ExecuteWithResults(sQuery);
			}
			catch(Exception excep)
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;
						
				m_sErrorString += (excep.Message + "\n" + excep.StackTrace);

				return false ;
			}

			return true ;
		}

		/// <summary>
		/// Traces the query when logging is on, applies m_SQLQueryTimeout as the statement timeout,
		/// and runs the query without reading results. Failure text is the inner message followed
		/// by a newline and the outer message.
		/// </summary>
		public bool runQueryWithoutResults(string sQuery)
		{
			m_sErrorString = "";

			try
			{
				if(false == m_bIsConnected)
				{
					m_sErrorString = "Not connected to server." + "\n"
					+" Call connect first.";
					
					return false;
				}
				ServerConnection serverConnection = m_Server.ConnectionContext;
                if (m_sFileName != null)
                {
                    File.AppendAllText(m_sFileName, "\n *****. This is query framed in CvSQLVDIBase.It may be a Backup or restore query \n");
                    File.AppendAllText(m_sFileName, sQuery);
                    File.AppendAllText(m_sFileName, "\n**** ");
                }
                serverConnection.StatementTimeout = (int)(m_SQLQueryTimeout);

                m_infoMessages.Clear();

				serverConnection.ExecuteNonQuery(sQuery);

				
			}
			catch(Exception excep)
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;
						
				m_sErrorString += ("\n" + excep.Message);

				return false ;
			}

			return true ;
		}

        /// <summary>
        /// Joins the collected messages, putting a newline before each. For "a" and "b" on Windows
        /// this builds "\r\na\r\nb", and the trim below turns it into "\na\r\nb". With no messages,
        /// it returns an empty string and true.
        /// </summary>
        public bool getInfoMessages(out string sInfoMessage)
        {
            bool bRetCode = true;
            sInfoMessage = "";

            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (string message in m_infoMessages)
                {
                    sb.AppendLine();
                    sb.Append(message);
                }
                sInfoMessage = sb.ToString();

                // IMPORTANT
                // C# converts every \n to \r\n which adds a carriage return that is displayed
                // by ScintillaNet as a blank line since ScintillaNet uses \n as the carriage return
                // character. Remove the leading \r
                if (sInfoMessage.StartsWith(Environment.NewLine))
                {
                    // With a two-character newline, this drops only the first character, the "\r",
                    // and keeps the leading "\n".
                    sInfoMessage = sInfoMessage.Substring(Environment.NewLine.Length - 1);
                }
            }
            catch (Exception exception)
            {
                bRetCode = false;
                if (exception.InnerException != null)
                    m_sErrorString += exception.InnerException.Message;

                m_sErrorString += exception.Message;

            }
            return bRetCode;
        }

		/// <summary>
		/// Maps a numeric id to a name. nType 1 looks up a database name in master, 2 a filegroup
		/// name and 3 a file name inside sUseDBName. Any other type returns false with no error
		/// text. The query must return exactly one row, otherwise false.
		/// </summary>
		public bool getNameFromId(out string sDBName, ulong ulDBId, int nType, string sInstance, string sUseDBName)
		{
			m_sErrorString = "";
			sDBName = "";

			try
			{
				if(false == m_bIsConnected)
				{
					m_sErrorString = "Not connected to server." + "\n"
												 +" Call connect first.";
					
					return false;
				}

				ServerConnection serverConnection = m_Server.ConnectionContext;
				
				string sSQLQuery = "";
				// Doubling "]" keeps the name valid inside the bracketed USE target: "a]b" becomes
				// "[a]]b]". A null name becomes empty.
				string sQuotedUseDBName = (sUseDBName ?? "").Replace("]", "]]");
				
				if(1 == nType)
				{
					sSQLQuery = "USE master SELECT name from sysdatabases where id = " + ulDBId.ToString() ;

				}
				else if(2 == nType)
				{
					sSQLQuery = "USE [" + sQuotedUseDBName + "] ";
					sSQLQuery = sSQLQuery + "SELECT groupname from sysfilegroups where groupid = " + ulDBId.ToString() ;
				}
				else if(3 == nType)
				{
					sSQLQuery = "USE [" + sQuotedUseDBName + "] ";
					sSQLQuery = sSQLQuery + "SELECT name from sysfiles where fileid = " + ulDBId.ToString() ;
				}
				else
				{
					return false;
				}

                if (m_sFileName != null)
                {
                    File.AppendAllText(m_sFileName, "\n.**** This is query framed to get name from DbId. \n");
                    File.AppendAllText(m_sFileName, sSQLQuery);
                    File.AppendAllText(m_sFileName, "\n *****");
                }
				DataSet oDataSet = serverConnection.ExecuteWithResults(sSQLQuery);
				if(oDataSet.Tables[0].Rows.Count != 1)
					return false ;
			
				sDBName = (string)oDataSet.Tables[0].Rows[0][0];
			}
			catch(Exception excep)
			{
				if(excep.InnerException != null)
					m_sErrorString += excep.InnerException.Message;
						
				m_sErrorString += (excep.Message + "\n" + excep.StackTrace);

				return false ;
			}

			return true ;
		}

        /// <summary>
        /// Stores the key that Connect reads to choose the pooled or non-pooled path, so it only
        /// takes effect on a later Connect call.
        /// </summary>
        public bool setPooledConnectionKey([MarshalAs(UnmanagedType.U8)] UInt64  uPoolkey)
        {
            m_uPoolkey = uPoolkey;
            return true;
        }

        /// <summary>
        /// Stored for runQueryWithoutResults, which applies it to the connection's statement
        /// timeout before each run.
        /// </summary>
        public bool setSQLQueryTimeoutKey([MarshalAs(UnmanagedType.U8)] UInt64 nSQLQueryTimeout)
        {
            m_SQLQueryTimeout = nSQLQueryTimeout;
            return true;
        }

	}
}
