using SQLiDAMsg;
using ManagedLogging;
using XmlManagedMsg;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using System;
using System.Reflection;
using SMOServer = Microsoft.SqlServer.Management.Smo.Server;
namespace AlvoRia
{
	/// <summary>
	/// CVSQLServer represents SQL Server instance.
	/// It provides a wrapper to major functionalities in SQL-SMO that are commonly used for 
	/// Microsoft SQL server installation.  Please refer to SQL-SMO document online http://msdn.microsoft.com/en-us/library/ms162169.aspx
	/// for more details.
	/// </summary>
	public class CVSQLServer
	{
		// Constants
		public const string TypeName = "Database Engine";
		/// <summary>
		/// This is the name reported for a default (unnamed) instance.
		/// </summary>
		public const string LOCALINSTANCENAME = "MSSQLSERVER";
		public const int TypeID = 1;

		private string m_instanceName = "";
		private bool m_bIsConnected = false;
		private bool m_bIsClustered = false;
		private int m_connectionTimeOut = 0;
		private int m_SQLQueryTimeout = 0;
		private bool m_bUseConnectionPool = false;
		private string m_sVersion = "";
		private int m_majorVersion = 0;
		private int m_minorVersion = 0;
		private int m_buildNumber = 0;
		private InstanceInfo m_instanceInfo = null;
		private SMOServer	m_smoSQLServer = null;

		/// <summary>
		/// D'tor
		/// </summary>		
		~CVSQLServer()
		{	
			// The finalizer only logs. It does not close the connection; callers must call
			// Disconnect.
			EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),"Connection is being closed Instance Name = {0} , ",InstanceName );		
		}
		/// <summary>
		/// Default C'tor
		/// </summary>
		public CVSQLServer()
		{						
		}

		/// <summary>
		/// C'tor
		/// </summary>		
		public CVSQLServer(string instanceName)
		{
			this.m_instanceName = instanceName;
		}
		/// <summary>
		/// InstanceName.
		/// </summary>
		public string InstanceName
		{
			get{return m_instanceName;}
			set{m_instanceName = value;}
		}


		/// <summary>
		/// IsConnected.
		/// </summary>

		public bool IsConnected
		{
			get{return m_bIsConnected;}
			set{m_bIsConnected = value;}
		}

		/// <summary>
		/// IsClustered.
		/// </summary>
		public bool IsClustered
		{
			get{return m_bIsClustered;}
			set{m_bIsClustered = value;}
		}

		/// <summary>
		/// ConnectionTimeOut.
		/// </summary>
		public int ConnectionTimeOut
		{
			get{return m_connectionTimeOut;}
			set{m_connectionTimeOut = value;}
		}
		/// <summary>
		/// SQLQueryTimeout.
		/// </summary>
		public int SQLQueryTimeout
		{
			get{return m_SQLQueryTimeout;}
			set{m_SQLQueryTimeout = value;}
		}

		/// <summary>
		/// UseConnectionPool.
		/// </summary>
		public bool UseConnectionPool
		{
			get{return m_bUseConnectionPool;}
			set{m_bUseConnectionPool = value;}
		}
		/// <summary>
		/// Version.
		/// </summary>
		public string Version
		{
			get{return m_sVersion;}
			set{m_sVersion = value;}
		}

		/// <summary>
		/// MajorVersion.
		/// </summary>
		public int MajorVersion
		{
			get{return m_majorVersion;}
			set{m_majorVersion = value;}
		}

		/// <summary>
		/// MinorVersion.
		/// </summary>
		public int MinorVersion
		{
			get{return m_minorVersion;}
			set{m_minorVersion = value;}
		}

		/// <summary>
		/// BuildNumber.
		/// </summary>
		public int BuildNumber
		{
			get{return m_buildNumber;}
			set{m_buildNumber = value;}
		}

		/// <summary>
		/// Instance Information
		/// </summary>
		public InstanceInfo InstanceInfo
		{
			get{return m_instanceInfo;}
		}

		/// <summary>
		/// SmoSQLServer.
		/// </summary>
		public SMOServer SmoSQLServer
		{
			get{return m_smoSQLServer;}
		}


		/// <summary>
		/// public GetXMLInstanceInfo(String instanceName, ref string xmlResponse, string errorMessage)
		/// Connect to SQL Server instance
		/// </summary>
		/// <param name="instanceName"></param>
		/// <param name="xmlResponse"></param>
		/// <param name="errorMessage"></param>

		public bool GetXMLInstanceInfo(string instanceName, ref string xmlResponse, string errorMessage)
		{
			bool bSucceed = true;
			try
			{
				// Always connects with the Windows login. If an open connection to the same name
				// exists, it is reused, and the XML reflects the details cached when that
				// connection was made.
				if (!Connect(instanceName, "", "", ref errorMessage))
				{
					return false;
				}

				// serialize instance information to xml
				xmlResponse = XMLEncoder.encode(m_instanceInfo);
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
				EvEventLogger.Instance.DebugLvl(1,EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),ex.ToString() );
				bSucceed = false;
			}
			return bSucceed;
		}

		/// <summary>
		/// public Connect(string userName, string password, ref string errorMessage)
		/// Connect to the current SQL Server instance
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="password"></param>		
		/// <param name="errorMessage"></param>

		public bool Connect(string userName, string password,  ref string errorMessage)
		{
			bool bSucceed = true;
			try
			{
				// Uses the stored instance name, so the InstanceName property or the constructor
				// must have set it first.
				return Connect(m_instanceName,userName,password,ref errorMessage);
				
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
				EvEventLogger.Instance.DebugLvl(1,EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),ex.ToString() );
				bSucceed = false;
			}
			return bSucceed;
		}
		/// <summary>
		/// public Connect(String instanceName, string userName, string password, ref string errorMessage)
		/// Connect to SQL Server instance
		/// </summary>
		/// <param name="instanceName"></param>
		/// <param name="userName"></param>
		/// <param name="password"></param>		
		/// <param name="errorMessage"></param>

		public bool Connect(string instanceName, string userName, string password,  ref string errorMessage)
		{
			bool bSucceed = true;
			try
			{				
				// The comparison ignores case, so "db01\sales" and "DB01\SALES" count as the same
				// instance and can share the open connection.
				if (string.Compare(instanceName,m_instanceName,true) == 0)					
				{
					// Same instance name
					// reuse the connection if it is still open
					if (m_smoSQLServer != null)
					{
						if (m_smoSQLServer.ConnectionContext.IsOpen == true)
						{
							return true;
						}
						else
						{
							// A closed connection for the same name is dropped and rebuilt below,
							// not reopened.
							m_smoSQLServer = null;
						}

					}

				}
				else
				{
					// Disconnect before you can proceed
					if (m_smoSQLServer != null)
					{
						if (m_smoSQLServer.ConnectionContext.IsOpen == true)
						{
							// A different instance name closes the old connection first, so this
							// object holds only one SMO server at a time.
							m_smoSQLServer.ConnectionContext.Disconnect();
						}
						m_smoSQLServer = null;

					}

				}


				m_smoSQLServer = new SMOServer();
				m_smoSQLServer.ConnectionContext.ServerInstance = instanceName;
				
				// An empty user name selects Windows authentication. A null user name throws here;
				// the catch below turns that into a false return.
				if(userName.Length == 0)
				{
					m_smoSQLServer.ConnectionContext.LoginSecure = true;
				}
				else
				{
					m_smoSQLServer.ConnectionContext.LoginSecure = false;
				}

				// This inverts the flag: UseConnectionPool = true asks SMO for a pooled
				// connection.
				m_smoSQLServer.ConnectionContext.NonPooledConnection =  !m_bUseConnectionPool;

				// The query timeout is copied only when a connection is built. A later change to
				// SQLQueryTimeout has no effect on a reused connection.
				m_smoSQLServer.ConnectionContext.StatementTimeout = m_SQLQueryTimeout;

				if (userName.Length > 0)
				{
					m_smoSQLServer.ConnectionContext.Login = userName;
					m_smoSQLServer.ConnectionContext.Password = password;
				}
				
				// Connect to the requested instance of SQL Server.
				m_smoSQLServer.ConnectionContext.Connect();
				// The name, version and clustering fields are updated only after Connect succeeds.
				// If Connect throws, they keep their earlier values, even though the earlier
				// connection may already have been discarded.
				m_instanceName = instanceName;
				m_bIsClustered = m_smoSQLServer.IsClustered;
				m_sVersion = m_smoSQLServer.VersionString;
				m_majorVersion = m_smoSQLServer.VersionMajor;
				m_minorVersion = m_smoSQLServer.VersionMinor;
				m_buildNumber = m_smoSQLServer.BuildNumber;
				// Prepare instance information
				m_instanceInfo = new InstanceInfo();
				m_instanceInfo.isClustered = m_bIsClustered;				
				m_instanceInfo.version = m_sVersion;
				m_instanceInfo.majorVersion = m_majorVersion;
								
				m_instanceInfo.serverInstanceName = m_instanceName;								
				m_instanceInfo.type = TypeID;
				m_instanceInfo.typeString = TypeName;
				// A name without a backslash is treated as the default instance of that host, so
				// the instance part is reported as LOCALINSTANCENAME. A name like "DB01\SALES" is
				// split at its first backslash into server "DB01" and instance "SALES".
				if(m_instanceName.Contains("\\") == false)
				{
					m_instanceInfo.isLocal = true;
					m_instanceInfo.instanceName = LOCALINSTANCENAME;
					m_instanceInfo.serverName = m_instanceName;
				}
				else
				{							
					int slashIndex = m_instanceName.IndexOf('\\');
					m_instanceInfo.isLocal = false;
					m_instanceInfo.serverName = m_instanceName.Substring(0,slashIndex);							
					m_instanceInfo.instanceName = m_instanceName.Substring(slashIndex+1);

				}

				// IsConnected becomes true only after every instance detail has been filled in.
				m_bIsConnected = true;

			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
				// After a failed attempt, m_smoSQLServer still refers to the new, unconnected
				// server object. The next Connect call with the same name will find it closed and
				// rebuild it.
				m_bIsConnected = false;
				EvEventLogger.Instance.DebugLvl(1,EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),ex.ToString() );
				bSucceed = false;
			}
			return bSucceed;
		}
		/// <summary>
		/// public Disconnect(ref string errorMessage)
		/// Disconnect from SQL Server instance
		/// </summary>
		/// <param name="errorMessage"></param>
		public bool Disconnect( ref string errorMessage )
		{
			bool bSucceed = true;
			try
			{
				// Disconnect acts only when IsConnected is true. The SMO server object is kept, so
				// a later Connect to the same name sees a closed context and builds a new one.
				if(m_bIsConnected == true && m_smoSQLServer != null)
				{
					m_smoSQLServer.ConnectionContext.Disconnect();
					m_bIsConnected = false;
				}
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
				m_bIsConnected = false;
				EvEventLogger.Instance.DebugLvl(1,EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),ex.ToString() );
				bSucceed = false;
			}
			return bSucceed;
		}


	} // end of class CVSQLServer
}
