/*
 * Wraps an Analysis Services server in a COM-visible class so a caller can list instances and
 * databases, back up and restore one database, and describe its cubes and partitions. Most results
 * come back as UTF-8 XML strings built with XmlSerializer. Most public methods first call Connect,
 * which keeps one AMO Server object in m_server and reuses it while m_bIsConnected is true. Backup
 * and restore settings are not method arguments: the set... methods store them in fields that
 * doBackup, updateBackupSetInfo and doRestore read later, so they have to be called first. Errors
 * are mostly caught and turned into a false return, with text left in m_sErrorString for
 * getErrorString to read.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using CvSQLAnalysisInterfaces;
using Microsoft.AnalysisServices;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace LorroRix
{
    #region RestoreFoldersInfo Serializing Class
    using RestoreFoldersInfoNameSpace;
    #endregion

    #region RemotePartitionInfo Serializing Class
    using RemotePartitionInfoNameSpace;
    #endregion
    
    #region GetAnalysisDatabasesNameSpace Serializing Class
    using GetAnalysisDatabasesNameSpace;
    #endregion

    #region GetDatabases2NameSpace Serializing Class
    using GetDatabases2NameSpace;
    #endregion

    #region UpdateAnalysisBackupSetInfoNameSpace Serializinh Class
    using UpdateAnalysisBackupSetInfoNameSpace;
    #endregion

    #region GetAnalysisRemotePartitionInfoNameSpace Serializinh Class
    using GetAnalysisRemotePartitionInfoNameSpace;
    #endregion

    #region GetAnalysisInstancesNamespace Serializing Class
    using GetAnalysisInstancesNamespace;
    #endregion


    /// <summary>
    /// COM clients reach this class only through ICvSQLAMOServer, because ClassInterfaceType.None
    /// stops a class interface from being generated. The fixed Guid is the identity under which the
    /// class is registered with COM.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("de123756-6e3b-4797-b39f-e366a2d6eef1")]
    public class CvSQLAMOServer : ICvSQLAMOServer
    {
        /// <summary>
        /// Holds the instance name as the caller gave it to Connect or to the constructor, not the
        /// formatted connection string.
        /// </summary>
        public string m_serverName;
        /// <summary>
        /// The constructors and the user/password Connect overload replace this object; the
        /// one-argument Connect reuses whatever object is already here.
        /// </summary>
        private Server m_server;            // Microsoft AMO Server Object
        /// <summary>
        /// Refreshed from m_server.SessionID after each successful connect.
        /// </summary>
        public string m_sessionID;          // Session ID of the server connection
        /// <summary>
        /// Most methods clear this on entry and append the inner and then the outer exception
        /// message when they fail, so read it right after the failing call.
        /// </summary>
        public string m_sErrorString;       // Error string

        /// <summary>
        /// Connect sets this to true on success, and releaseServerConnection or a failed
        /// one-argument Connect sets it back to false. While it is true, the one-argument Connect
        /// does not connect again.
        /// </summary>
        public bool m_bIsConnected;

        protected short m_iAMOVersion;      // Interface Version, V1, V2 and so on.

        //////////////////State variable to keep track of backup and restore
        public string m_backupFilePath;
        /// <summary>
        /// Full path of the backup file that doRestore reads, set by setrestoreLocation.
        /// </summary>
        public string m_restoreFilePath;
        /// <summary>
        /// Starts empty in the parameterless constructor and is copied as-is into sBackup_size by
        /// updateBackupSetInfo; no method of this class gives it another value.
        /// </summary>
        public string m_backupFileSize;
        /// <summary>
        /// These backup options are set from int flags, where any nonzero value means true.
        /// doBackup reads them to build BackupInfo, and updateBackupSetInfo reports them as 0 or 1.
        /// </summary>
        private bool m_nbkpOptionAllowOverwrite;
        private bool m_nbkpOptionAllowCompression;
        /// <summary>
        /// The password in m_sFileEncryptPassword is applied to the backup only when this flag is
        /// true.
        /// </summary>
        private bool m_nEncryptBackupFile;
        private string m_sFileEncryptPassword;
        /// <summary>
        /// A folder that is combined as folder\database-partition-job.abf for each remote
        /// partition, in both doBackup and updateBackupSetInfo, so the file names the two methods
        /// report agree.
        /// </summary>
        private string m_sRemoteBackupLocation;
        /// <summary>
        /// The job id appears in every backup file name built here, both the main .abf and each
        /// remote partition file.
        /// </summary>
        private int m_njobId;
        private bool m_nbkpOptionbackupRemotePartitions;

        /// <summary>
        /// Restore options that doRestore reads: whether an existing database may be overwritten,
        /// and the password for an encrypted backup file.
        /// </summary>
        private bool m_rstOptionAllowOverwrite;
        private int m_nrstOptionRestoreSecurity;
        private string m_nEncryptPassword;

        /// <summary>
        /// Unix times in seconds, truncated to int. doBackup sets both values and
        /// getRemotePartitionInfo sets the start value; updateBackupSetInfo reports them, and they
        /// are 0 if neither method has run on this object.
        /// </summary>
        private int nBackupStartTime, nBackupEndTime;

        /// <summary>
        /// SetLastError lets verifyUser read the Win32 failure code through
        /// Marshal.GetLastWin32Error after a failed logon.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);
        /// <summary>
        /// Used only by GetErrorMessage to look up the system's text for a Win32 error code.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern unsafe int FormatMessage(int dwFlags, ref IntPtr lpSource
   , int dwMessageId, int dwLanguageId, ref String lpBuffer, int nSize, IntPtr* Arguments);
        /// <summary>
        /// Releases the logon token that verifyUser obtains from LogonUser.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool DuplicateToken(IntPtr ExistingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);
        
        /// <summary>
        /// Under code access security, callers must hold full trust to create the object. This
        /// constructor creates the Server object but does not connect, so Connect has to be called
        /// before any database work.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public CvSQLAMOServer()
        {
            m_server = new Server();
            m_bIsConnected = false;
            m_backupFileSize = "";
        }

        /// <summary>
        /// Connects straight away through init, and a connection failure is thrown to the caller
        /// because init has no catch. init does not set m_bIsConnected, so a later one-argument
        /// Connect calls m_server.Connect again.
        /// </summary>
        public CvSQLAMOServer(string serverName)
        {
            m_serverName = serverName;
            init(serverName);
        }


        ~CvSQLAMOServer()
        {
        }


        /// <summary>
        /// Turns a Win32 error code into the system's message text. The flags ask FormatMessage to
        /// allocate the buffer itself, to search the system message table and to leave insert
        /// markers unexpanded. When the function allocates the buffer, messageSize acts only as a
        /// minimum size. A zero return means no text was produced, and it becomes an exception; in
        /// verifyUser, the only caller, that exception ends in its catch and a false result.
        /// </summary>
        public static unsafe string GetErrorMessage(int errorCode)
        {
            int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
            int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
            int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
            int messageSize = 255;

            string lpMsgBuf = "";
            IntPtr lpSource = IntPtr.Zero;

            int dwFlags = FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS;
            IntPtr ptrlpSource = IntPtr.Zero;

            // Language id 0 lets the system choose the message language by its default search
            // order.
            int retVal = FormatMessage(dwFlags, ref lpSource, errorCode, 0, ref lpMsgBuf, messageSize, &ptrlpSource);
            if (retVal == 0)
            {
                throw new Exception("Failed to format message for error code " + errorCode + ". ");
            }

            return lpMsgBuf;


        }//GetErrorMessage(int errorCode)


        /// <summary>
        /// Formats the name, replaces m_server with a fresh object, connects and stores the session
        /// id. Any exception reaches the constructor's caller.
        /// </summary>
        private void init(string serverName)
        {
            string connString = formatConnectionString(serverName);

            m_server = new Server();
            m_server.Connect(connString);
            m_sessionID = m_server.SessionID;

        }

        /// <summary>
        /// Builds an AMO connection string from an instance name, three ways. "MSSQLSERVER" or this
        /// machine's host name (any case) is the default instance on this machine. A name with a backslash is used as given.
        /// Any other name is a named instance on this machine.
        /// </summary>
        private string formatConnectionString(string serverName)
        {
            string connString = "";

            // The comparisons ignore case because both sides are upper-cased. For example, on host
            // DBHOST, "mssqlserver" or "dbhost" gives Data Source=localhost, "OTHER\SALES" gives
            // Data Source=OTHER\SALES, and "SALES" gives Data Source=DBHOST\SALES. A null name
            // throws at ToUpper.
            if (serverName.ToUpper().CompareTo("MSSQLSERVER") == 0 || serverName.ToUpper().CompareTo(System.Net.Dns.GetHostName().ToUpper()) == 0)
            {
                connString = @"Data Source=localhost";
            }
            else if (serverName.Contains("\\"))
            {
                // A name that already holds host\instance is used unchanged, so this branch also
                // reaches instances on other machines.
                connString = @"Data Source=" + serverName;

            }
            else
            {
                string test;
                // A bare instance name is treated as a named instance on the local host.
                string sHostName = System.Net.Dns.GetHostName();
                test = sHostName + "\\" + serverName;
                connString = @"Data Source=" + test;
            }
            return connString;

        }//formatConnectionString()
        

        ////////////////////////////////////////////Interface functions



        /// <summary>
        /// GetInstances()
        /// Returns Instance information like Instance Name and Version.
        /// </summary>
        /// <param name="sXmlInstanceInfo"></param>
        /// <returns></returns>
        public bool getInstances(
                                out string sXmlInstanceInfo    //Output - Instance names and corresponding versions information account in XML format.
                                )
        {
            // The output is set before the try so that it holds an empty string on every failure
            // path.
            sXmlInstanceInfo = "";
            try
            {
                 
                 //Get the instances names and versions

                RegistryKey reg_key = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, String.Empty);
                // OpenRemoteBaseKey with an empty machine name opens the local LocalMachine hive.
                // Under Instance Names\OLAP, each value name is an instance name, and its data is
                // the folder name used below to find the version. If the key is missing,
                // OpenSubKey returns null, the next call throws, and the general catch returns
                // false.
                RegistryKey key = reg_key.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\OLAP");

                string[] keyNames = key.GetValueNames();

                if (keyNames == null) {
                    return false; }

                Object oInstances;
                Object oInstanceVersionKey;

                // If the key has no values, the method returns false without touching
                // m_sErrorString, which then still holds any earlier text.
                int keyCount = keyNames.Length;
                
                if (keyCount == 0){ 
                    return false; }

                int i=0;

                string sHostName = System.Net.Dns.GetHostName();

                // sInstanceName and sVersion are parallel arrays indexed by the registry value
                // position, and nSize equals their length.
                AnalysisServerInstanceInfo gstInstancesInfo = new AnalysisServerInstanceInfo();
                gstInstancesInfo.nSize = keyCount;
                gstInstancesInfo.sInstanceName = new string[keyCount];
                gstInstancesInfo.sVersion = new string[keyCount];



                for (i = 0; i < keyCount; i++)
                {

                    // The default instance is reported as the upper-cased host name and every
                    // other instance as HOST\NAME. Both forms go back through
                    // formatConnectionString correctly: "HOST" becomes localhost, and "HOST\NAME"
                    // is used as given.
                    if (keyNames[i] == "MSSQLSERVER")
                    {
                        gstInstancesInfo.sInstanceName[i] = sHostName.ToUpper();
                    }
                    else
                    {
                        gstInstancesInfo.sInstanceName[i] = sHostName.ToUpper() + "\\" + keyNames[i];
                    }

                    //Instances version Key - OLAPxx
                    oInstances = key.GetValue(keyNames[i]);
                    // The value's data picks the instance's own registry folder. For example, data
                    // X gives the path SOFTWARE\Microsoft\Microsoft SQL
                    // Server\X\MSSQLServer\CurrentVersion.
                    string sInstanceVersionKeyName = @"SOFTWARE\Microsoft\Microsoft SQL Server\" + oInstances.ToString() + @"\MSSQLServer\CurrentVersion";

                    //Get the Version
                    RegistryKey keyInstancesVersion = reg_key.OpenSubKey(sInstanceVersionKeyName);
                    // If the version key or value is missing, a null is dereferenced and the whole
                    // call ends in a catch, so no partial list is returned.
                    oInstanceVersionKey = keyInstancesVersion.GetValue("CurrentVersion");

                    gstInstancesInfo.sVersion[i] = oInstanceVersionKey.ToString();

                }

                //
                //Convert XML
                //
                MemoryStream memoryStream = new MemoryStream();
                // The structure is serialized into memory through a UTF-8 XmlTextWriter and the
                // bytes are decoded back into a .NET string for the caller.
                XmlSerializer serializer = new XmlSerializer(typeof(AnalysisServerInstanceInfo));
                XmlTextWriter writer = new XmlTextWriter(memoryStream, Encoding.UTF8);
                serializer.Serialize(writer, gstInstancesInfo);

                UTF8Encoding encoder = new UTF8Encoding();
                sXmlInstanceInfo = encoder.GetString(memoryStream.ToArray());

                writer.Close();
                memoryStream.Dispose();

                return true;

            }
            catch (SecurityException e)
            {
                // Security, argument and disposed-object errors keep the full exception text,
                // stack trace included. Other errors prefer the inner exception's text when there
                // is one.
                m_sErrorString = e.ToString();

            }
            catch (ArgumentException e)
            {
                m_sErrorString = e.ToString();
            }
            catch (ObjectDisposedException e)
            {
                m_sErrorString = e.ToString();              
            }
            catch (Exception e)
            {
                m_sErrorString = (e.InnerException != null) ? e.InnerException.ToString() : e.ToString();            
            }

            // Reached only after one of the catches has recorded the error.
            return false;
        }

        public short GetAMOVersion()
        {
            return this.m_iAMOVersion;
        }


        public void SetAMOVersion(short version)
        {
            this.m_iAMOVersion = version;
        }


        /// <summary>
        /// Returns the text from the most recent failure. Because most calls clear it on entry,
        /// read it right after the call that returned false.
        /// </summary>
        public string getErrorString()
        {
            return m_sErrorString;
        }


        /// <summary>
        /// Connects to sInstance and lists every database with its name and its creation time as
        /// Unix-time text; ulDbId is always 0. An instance with no databases returns true with an
        /// empty string instead of XML.
        /// </summary>
        public bool getDatabases(string sInstance, out string sXmlDatabaseInfo )
        {
            this.m_sErrorString = "";

            sXmlDatabaseInfo = "";

            // this.m_sErrorString is passed as Connect's out argument, so Connect's message lands
            // directly in the field. When the connect fails, the method returns false at the end
            // of the try.
            try
            {
                //1. Connect to Server
                if (this.Connect(sInstance, out this.m_sErrorString) == true)
                {
                    //2. Get All Databases for the Instance.

                    int count = m_server.Databases.Count;
                    // No databases means success with no XML, so callers must accept an empty
                    // string as a valid result.
                    if (count == 0){   
                            return true; }
                    int dbCount = 0;

                    for (int i = 0; i < count; i++)
                    {
                        dbCount ++;
                    }



                    // The three arrays are parallel, and nSize equals the database count.
                    AnalysisDatabaseInfo      gstDatabaseInfo = new AnalysisDatabaseInfo();
                    gstDatabaseInfo.nSize = count;
                    gstDatabaseInfo.sDbName = new string[count];
                    gstDatabaseInfo.sDbCreateTime = new string[count];
                    gstDatabaseInfo.ulDbId = new int[count];

                    int stctIndx = 0;
                    
                    // stctIndx always equals i, so entry i describes m_server.Databases[i].
                    for (int i = 0; i < count; i++)
                    {
                        
                        gstDatabaseInfo.sDbName[stctIndx] = m_server.Databases[i].Name;
                        DateTime createD = m_server.Databases[i].CreatedTimestamp;
                        // CvSQLUtility converts the local creation time to Unix seconds, and the
                        // value is stored as decimal text.
                        ulong createDate = CvSQLUtility.ConvertLocalTimeToUnixTime(createD);
                        gstDatabaseInfo.sDbCreateTime[stctIndx] = createDate.ToString();
                        gstDatabaseInfo.ulDbId[stctIndx] = 0;
                        stctIndx ++;
                    }

                    //
                    //Convert XML
                    //
                    MemoryStream memoryStream = new MemoryStream();
                    XmlSerializer serializer = new XmlSerializer(typeof(AnalysisDatabaseInfo));
                    XmlTextWriter writer = new XmlTextWriter(memoryStream, Encoding.UTF8);
                    serializer.Serialize(writer, gstDatabaseInfo);

                    UTF8Encoding encoder = new UTF8Encoding();
                    sXmlDatabaseInfo = encoder.GetString(memoryStream.ToArray());

                    writer.Close();
                    memoryStream.Dispose();


                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                // The inner message, if any, and then the outer message are appended after
                // whatever Connect left in the field.
                if (e.InnerException != null)
                {
                    m_sErrorString = m_sErrorString + e.InnerException.Message;
                }
                m_sErrorString = m_sErrorString + e.Message;
                  
                return false;
            }

        }//getDatabases()


        /// <summary>
        /// Gives the same database list as the one-argument form, but in the SQLAutoDiscoverReq
        /// shape, with the creation date kept as a number and ulSubClientId set to 0.
        /// </summary>
        public bool getDatabases(string sInstance, out string sXmlSQLAutoDiscoverReq, string sWhereClause)
        {
            this.m_sErrorString = "";

            GetDatabases2NameSpace.SQLAutoDiscoverReq stcGetDatabase2 = new GetDatabases2NameSpace.SQLAutoDiscoverReq();

            sXmlSQLAutoDiscoverReq = "";

            try
            {
                //1. Connect to Server
                if (Connect(sInstance, out this.m_sErrorString) == true)
                {

                    // As in the other overload, an instance with no databases returns true and
                    // leaves the output empty.
                    int count = m_server.Databases.Count;
                    if (count == 0){ 
                        return true; }
                    int dbCount = 0;

                    for (int i = 0; i < count; i++)
                    {
                        dbCount++;
                    }


                    sWhereClause = "";

                
                        //
                        //2.Create a XML Simple and add Database Attribute
                        //

                        stcGetDatabase2.nSize = Convert.ToUInt64(dbCount);
                        // nSize carries the database count as ulong. Every element gets a new
                        // DatabaseInfo before its fields are set.
                        stcGetDatabase2.ulSubClientId = 0;
                        stcGetDatabase2.oDatabaseInfo = new DatabaseInfo[dbCount];

                        int stctIndx = 0;

                        for (int i = 0; i < count; i++)
                        {

                            stcGetDatabase2.oDatabaseInfo[stctIndx] = new DatabaseInfo();
                            stcGetDatabase2.oDatabaseInfo[stctIndx].sDbName = m_server.Databases[i].Name;
                            stcGetDatabase2.oDatabaseInfo[stctIndx].ulDbId = 0;
                            DateTime createD = m_server.Databases[i].CreatedTimestamp;
                            // The creation date stays numeric Unix seconds here, while the
                            // one-argument overload stores it as text.
                            stcGetDatabase2.oDatabaseInfo[stctIndx].ulCreationDate = CvSQLUtility.ConvertLocalTimeToUnixTime(createD);

                            stctIndx ++;
                        }//for all databases

                    //
                    //Convert XML
                    //
                    MemoryStream memoryStream = new MemoryStream();
                    XmlSerializer serializer = new XmlSerializer(typeof(SQLAutoDiscoverReq));
                    XmlTextWriter writer = new XmlTextWriter(memoryStream, Encoding.UTF8);
                    serializer.Serialize(writer, stcGetDatabase2);

                    UTF8Encoding encoder = new UTF8Encoding();
                    sXmlSQLAutoDiscoverReq = encoder.GetString(memoryStream.ToArray());

                    writer.Close();
                    memoryStream.Dispose();
                    
                    return true;
                }
           

                return false;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    m_sErrorString = m_sErrorString + e.InnerException.Message;
                }
                m_sErrorString = m_sErrorString + e.Message;

                return false;
            }
        }//getDatabases2()
        

        /// <summary>
        /// Connects to the given instance.
        /// </summary>
        /// <param name="sInstanceName"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool Connect(
                            string sInstanceName,           //Input - Instance Name
                            out string errorMessage         //Output - Connction Status
                            )
        {

            // Both are cleared first. When a caller passes m_sErrorString itself as errorMessage,
            // these are the same storage.
            errorMessage = "";
            m_sErrorString = "";

            try
            {

                //Format the Connection String
                String connString = "";
                string sHostName = System.Net.Dns.GetHostName();

                // See formatConnectionString for how the instance name maps to a Data Source
                // value.
                connString = formatConnectionString(sInstanceName);

                //Connect to the server

                if (m_bIsConnected == false)
                {
                    // A connect is issued only when no connection is recorded. While
                    // m_bIsConnected is true, the existing session is kept whatever sInstanceName
                    // says, and only m_serverName and m_sessionID are updated.
                    m_server.Connect(connString);
                }

                m_serverName = sInstanceName;
                m_sessionID = m_server.SessionID;

                // Later calls on this object skip connecting until releaseServerConnection or a
                // failed connect clears this flag.
                m_bIsConnected = true;

                return true;
            }
            catch (Microsoft.AnalysisServices.ConnectionException e)
            {

                // Only AMO connection failures are handled here. Any other exception reaches the
                // calling method, and every caller in this class wraps Connect in its own try.
                if (e.InnerException != null)
                {
                    m_sErrorString = m_sErrorString + e.InnerException.Message;
                }
                m_sErrorString = m_sErrorString + e.Message;
                errorMessage = m_sErrorString;
                // Clearing the flag makes the next Connect call try a real connection again.
                m_bIsConnected = false;
                return false;
            }

        }


        /// <summary>
        /// Always builds a new Server and connects with the credentials appended, whatever
        /// m_bIsConnected holds. An empty user name returns false with a message in m_sErrorString,
        /// while errorMessage stays empty. A failed connect here leaves m_bIsConnected as it was.
        /// </summary>
        public bool Connect(string sInstanceName, string sUserName,string sPasswd,
                            out string errorMessage)
        {
            errorMessage = "";
            m_sErrorString = "";

            try
            {
                m_serverName = sInstanceName;

                String connString = "";

                if (sUserName == "")
                {
                    m_sErrorString = "UserName/Password required is not given.";
                    return false;
                }

                connString = formatConnectionString(sInstanceName);

                // For example, "Data Source=localhost" becomes "Data Source=localhost;User
                // ID=u;Password=p", with both values inserted exactly as given.
                connString = connString + ";User ID=" + sUserName + ";Password=" + sPasswd;

                m_server = new Server();
                m_server.Connect(connString);

                m_sessionID = m_server.SessionID;

                m_bIsConnected = true;

                return true;
            }
            catch (Microsoft.AnalysisServices.ConnectionException e)
            {
                if (e.InnerException != null)
                {
                    m_sErrorString = m_sErrorString + e.InnerException.Message;
                }
                m_sErrorString = m_sErrorString + e.Message;
                errorMessage = m_sErrorString;
                return false;
            }

        }//Connect()



        /// <summary>
        /// Reports id 0 and success for any input, without connecting.
        /// </summary>
        public bool getDatabaseId( string sInstance, string databaseName, out UInt64 databaseId)
        {
            databaseId = 0;
            return true;
        }


        /// <summary>
        /// Builds three XML descriptions of one database for recording a backup. The first covers
        /// the backup set: the times from the last doBackup, the major server version, the options,
        /// and the file path and size. The second is the cube, measure group and partition tree
        /// with partition file sizes, and the third lists the remote partitions with the backup
        /// file each one gets. It connects but backs nothing up, so its times and m_backupFilePath
        /// come from the last doBackup on this object.
        /// </summary>
        public bool updateBackupSetInfo( string sServerName,
                                         string sDatabaseName,   //Name of the database
                                         int backupType,         //Backup State: 0 - Full, 1 - Diff (incremental) 2 - Log, and 3 - Filegroup                            
                                         //output xml strings
                                         out string sXmlRemotePartitionsInfo,
                                         out string sXmlAnalysisBackupSetInfo,   //Backup Information
                                         out string sXmlAnalysisBackupFilesInfo  //Backup file info and status
                                        )
        {
            #region Serialising strucures

            AnalysisBackupSetInfo gstBackupInfo = new AnalysisBackupSetInfo();
            // Both times are converted from the int fields to decimal text, and each is "0" if no
            // doBackup or getRemotePartitionInfo has run on this object.
            gstBackupInfo.sBackupFinishDate = System.Convert.ToString(this.nBackupEndTime);
            gstBackupInfo.sBackupStartDate = System.Convert.ToString(this.nBackupStartTime);

            gstBackupInfo.sDbName = sDatabaseName;

            gstBackupInfo.sDbCreateDate = "";

            // These start as fixed values; after connecting, only nMajorVersion is filled in from
            // the server.
            gstBackupInfo.nBkpSetId = 0;
            gstBackupInfo.nBuildVersion = 0;
            gstBackupInfo.nMajorVersion = 0;
            gstBackupInfo.nMinorVersion = 0;
            gstBackupInfo.sBackupSetName = "";
            gstBackupInfo.sType = "D";

            gstBackupInfo.sBackup_size = m_backupFileSize;
            gstBackupInfo.sBackup_File_Location = m_backupFilePath;

            // Convert.ToInt32 on a bool gives 1 for true and 0 for false, so the XML carries the
            // options as 0/1.
            gstBackupInfo.nAllowFileOverWrite = System.Convert.ToInt32(m_nbkpOptionAllowOverwrite);
            gstBackupInfo.nAllowCompression = System.Convert.ToInt32(m_nbkpOptionAllowCompression);
            gstBackupInfo.nAllowBackupRemotePartitions = System.Convert.ToInt32(m_nbkpOptionbackupRemotePartitions);


            AnalysisBackupFilesInfo gstObjectsInfo = new AnalysisBackupFilesInfo();

            #endregion Serialising structures (Output)

            // All three outputs are set to empty before the try, so they are defined on the false
            // paths as well.
            m_sErrorString = "";
            sXmlAnalysisBackupFilesInfo = "";
            sXmlAnalysisBackupSetInfo = "";
            sXmlRemotePartitionsInfo = "";

            // Collects remote partitions in the order the cube, measure group and partition loops
            // visit them; the list is copied into an array for serialization later.
            List<RemotePartitionInfoNameSpace.RemotePartitionInfo> tempRemotePartitions = new List<RemotePartitionInfoNameSpace.RemotePartitionInfo>();
            tempRemotePartitions.Clear();
            RemotePartitionInfoNameSpace.RemotePartitionsInfo gstRemotePartitionsInfo = new RemotePartitionInfoNameSpace.RemotePartitionsInfo() ;



            try
            {
                {
                    if (Connect(sServerName, out this.m_sErrorString) == true)
                    {
                        // Only the text before the first dot is kept. For example, "11.0.2100.60"
                        // gives "11" and major version 11, and a version with no dot is converted
                        // whole. Text that is not numeric throws FormatException, which the catch
                        // turns into false.
                        string strVersion = m_server.Version;
                        if (strVersion.Contains(".") == true)
                        {
                            int index = strVersion.IndexOf(".", 0);
                            strVersion = strVersion.Substring(0, index);

                        }

                        gstBackupInfo.nMajorVersion = Convert.ToInt32(strVersion);
                        //5.
                        //Get the Database collecton
                        DatabaseCollection dbColl = m_server.Databases;

                        //6.
                        //Loop throughs the databases to find the one that matches teh user input
                        Database database = dbColl.FindByName(sDatabaseName);
                        // If FindByName finds no database with that name, database is null,
                        // reading CreatedTimestamp throws, and the method returns false through
                        // the catch.
                        ulong ulDbCreate = CvSQLUtility.ConvertLocalTimeToUnixTime(database.CreatedTimestamp.ToLocalTime());
                        gstBackupInfo.sDbCreateDate = ulDbCreate.ToString();
                        // The server name is recorded as the caller passed it, not as the
                        // formatted connection string.
                        gstBackupInfo.sServerName = sServerName;
                        //
                        //7.
                        //Each database cotains a cube collection. Backup must walk through teh cubes
                        //and its children


                        CubeCollection cubes = database.Cubes;
                        int cubeCount = cubes.Count;

                        // There is one entry per cube, and nSize repeats the array length for the
                        // consumer of the XML.
                        gstObjectsInfo.oAnalysisBackupFileInfo = new AnalysisBackupFileInfo[cubeCount];
                        gstObjectsInfo.nSize = cubeCount;

                        for (int i = 0; i < cubeCount; i++)
                        {
                            gstObjectsInfo.oAnalysisBackupFileInfo[i] = new AnalysisBackupFileInfo();

                            gstObjectsInfo.oAnalysisBackupFileInfo[i].sCubeName = cubes[i].Name;
                            gstObjectsInfo.oAnalysisBackupFileInfo[i].sOriginalFolder = cubes[i].StorageLocation;
                            // Cube size is always reported as 0; only partitions get real sizes.
                            gstObjectsInfo.oAnalysisBackupFileInfo[i].sCubeSize = 0;

                            

                            //8.
                            //Each cube contain a measure group. And measure group contains partitions. Backup must
                            #region Measure Group Backup logic
                            
                            MeasureGroupCollection measureGroups = cubes[i].MeasureGroups;
                            int measureGroupsCount = measureGroups.Count;

                            // Each cube entry holds one MeasureGroupInfo per measure group, with
                            // nSize set to their count.
                            gstObjectsInfo.oAnalysisBackupFileInfo[i].nSize = measureGroupsCount;
                            gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo = new MeasureGroupInfo[measureGroupsCount];

                            for (int j = 0; j < measureGroupsCount; j++)
                            {
                                
                                gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j] = new MeasureGroupInfo();

                                gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].sMeasureGroupName = measureGroups[j].Name; 
                                
                                //
                                //Walk the partitions
                                PartitionCollection partitions = measureGroups[j].Partitions;
                                int partitionCount = partitions.Count;
                                
                                // Each measure group entry holds one MeasureGroupPartitionInfo per
                                // partition, with nSize set to their count.
                                gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].nSize = partitionCount;
                                gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo = new MeasureGroupPartitionInfo[partitionCount];

                                for (int k = 0; k < partitionCount; k++)
                                {
                                    
                                    // Reset for each partition, so a partition with no
                                    // StorageLocation reports size 0 and not the previous
                                    // partition's size.
                                    Int64 partitionSize = 0;//Partition file size

                                    #region Remote Partition and Local Partition Configuration strategy
                                    
                                    // A partition with a RemoteDataSource counts as remote. It is
                                    // recorded twice: once in the remote list and once in the
                                    // tree, with isRemotePartition set to 1.
                                    if (partitions[k].RemoteDataSource != null)
                                    {
                                        RemotePartitionInfoNameSpace.RemotePartitionInfo stctRemotePartitionInfo = new RemotePartitionInfoNameSpace.RemotePartitionInfo();

                                        // sDataSource first holds RemoteDataSourceID and is
                                        // replaced below by the data source's Name.
                                        stctRemotePartitionInfo.sPartitionName = partitions[k].Name;
                                        stctRemotePartitionInfo.sDataSource = partitions[k].RemoteDataSourceID;
                                        stctRemotePartitionInfo.sParentCube = partitions[k].ParentCube.Name;
                                        stctRemotePartitionInfo.sOriginalFolder = partitions[k].StorageLocation;
                                        stctRemotePartitionInfo.sParentMeasureGroup = partitions[k].Parent.Name;

                                        DataSource dataSource = partitions[k].RemoteDataSource;
                                        ImpersonationInfo impersonationInfo = dataSource.ImpersonationInfo;
                                        string usrname = impersonationInfo.Account;
                                        string password = impersonationInfo.Password;
                                        
                                        stctRemotePartitionInfo.sDataSource = dataSource.Name;

                                        //Computing remote partition size
                                        if (partitions[k].StorageLocation != null)
                                        {
                                            // The size is the length of the file at
                                            // StorageLocation as seen from this machine. A missing
                                            // path throws, and the whole method returns false.
                                            FileInfo fi = new System.IO.FileInfo(partitions[k].StorageLocation);
                                            long filesize = fi.Length;
                                            stctRemotePartitionInfo.nSize = Convert.ToUInt64(filesize);

                                        }
                                        else
                                        {
                                            stctRemotePartitionInfo.nSize = 0;
                                        }
                                        
                                        String tempConnectionString = dataSource.ConnectionString;
                                        stctRemotePartitionInfo.sConnectionString = tempConnectionString;

                                        // The connection string must contain "Data Source=" with a
                                        // semicolon somewhere after it. Otherwise IndexOf or
                                        // Substring throws and the method returns false. For
                                        // example, "Provider=MSOLAP;Data
                                        // Source=RHOST\INST;Integrated Security=SSPI" finds the
                                        // tag at 16, moves past its 12 characters to 28, finds the
                                        // semicolon at 43, and yields "RHOST\INST" (length 15).
                                        // The search is case-sensitive.
                                        int index = tempConnectionString.IndexOf("Data Source=",0);
                                        int nSemicolonIndex = tempConnectionString.IndexOf(';',index);
                                        String tempStr = "Data Source=";
                                        index = index + tempStr.Length;
                                        int nlenght = nSemicolonIndex - index;

                                        stctRemotePartitionInfo.sParentServerName = tempConnectionString.Substring(index,nlenght);

                                        // For example, with the remote location D:\Bk, database
                                        // Sales, partition P1 and job 42, the file is
                                        // D:\Bk\Sales-P1-42.abf. This is the same name doBackup
                                        // gives that partition.
                                        stctRemotePartitionInfo.sRemoteBackupLocation = m_sRemoteBackupLocation + "\\" + sDatabaseName + "-" + partitions[k].Name + "-" + m_njobId + ".abf";

                                        tempRemotePartitions.Add(stctRemotePartitionInfo);

                                        // The tree entry for a remote partition uses its ordinary
                                        // DataSource name and connection string, and also carries
                                        // the remote backup file name built above.
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k] = new MeasureGroupPartitionInfo(); 
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sPartitionName = partitions[k].Name;
                                        DataSource xDataSouce = partitions[k].DataSource;
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sDataSource = xDataSouce.Name;
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sConnectionString = xDataSouce.ConnectionString;
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sOriginalFolder = partitions[k].StorageLocation;
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].isRemotePartition = 1; 
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sRemoteBackupFile = m_sRemoteBackupLocation + "\\" + sDatabaseName + "-" + partitions[k].Name + "-" + m_njobId + ".abf";
                                        
                                        // The size is read only when a storage location is set;
                                        // otherwise it stays 0.
                                        if (gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sOriginalFolder != null)
                                        {
                                            FileInfo fi = new System.IO.FileInfo(partitions[k].StorageLocation);
                                            partitionSize = fi.Length;
                                        }

                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].nSize = Convert.ToUInt64(partitionSize);
                                        
                                    }
                                    else
                                    {
                                        // A local partition gets the same fields except the remote
                                        // backup file, and is marked with isRemotePartition 0.
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k] = new MeasureGroupPartitionInfo();
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sPartitionName = partitions[k].Name;
                                        DataSource xDataSouce = partitions[k].DataSource;
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sDataSource = xDataSouce.Name;
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sConnectionString = xDataSouce.ConnectionString;
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sOriginalFolder = partitions[k].StorageLocation;
                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].isRemotePartition = 0;
                                        
                                        if (gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].sOriginalFolder != null)
                                        {
                                            FileInfo fi = new System.IO.FileInfo(partitions[k].StorageLocation);
                                            partitionSize = fi.Length;
                                        }

                                        gstObjectsInfo.oAnalysisBackupFileInfo[i].oMeasureGroupInfo[j].oPartitionInfo[k].nSize = Convert.ToUInt64(partitionSize);
                                    }

                                    #endregion Full Backup
                                    
                                }//for all partitions

                            }//for all measuregroups
                            #endregion

                        }//end for(int i = 0; i < cubes.Count; i++)

                        //Serialize
                        gstRemotePartitionsInfo.oRemotePartitionInfo =  new RemotePartitionInfoNameSpace.RemotePartitionInfo[tempRemotePartitions.Count] ;

                        //
                        //Walk temporary list and Load the Backup strcuture
                        //Needed for serialziation
                        //
                        IEnumerator<RemotePartitionInfoNameSpace.RemotePartitionInfo> Citer = tempRemotePartitions.GetEnumerator();
                        // Copies every collected partition into a fresh array element, field by
                        // field, because XmlSerializer writes arrays and the list cannot be
                        // written as is.
                        int index1 = 0;
                        while (Citer.MoveNext() == true)
                        {
                            /// <summary>
                            ///   <para>sParentServerName - parent server name</para>
                            ///   <para>sDataSource - parent data source name</para>
                            ///   <para>sPartitionName - parent partition name</para> 
                            ///   <para>sOriginalFolder - originalfolder of remote partition</para> 
                            ///   <para>nSize - Remote partition storage size</para> 
                            ///   <para>sRemoteBackupLocation - backup location (folder)</para>  
                            ///   <para>sConnectionString - Analysis connection string on the remote partition</para>
                            /// </summary> 
                            gstRemotePartitionsInfo.oRemotePartitionInfo[index1] = new RemotePartitionInfoNameSpace.RemotePartitionInfo();
                            gstRemotePartitionsInfo.oRemotePartitionInfo[index1].sParentServerName = Citer.Current.sParentServerName;
                            gstRemotePartitionsInfo.oRemotePartitionInfo[index1].sDataSource = Citer.Current.sDataSource;
                            gstRemotePartitionsInfo.oRemotePartitionInfo[index1].sPartitionName = Citer.Current.sPartitionName;
                            gstRemotePartitionsInfo.oRemotePartitionInfo[index1].sParentCube = Citer.Current.sParentCube;
                            gstRemotePartitionsInfo.oRemotePartitionInfo[index1].sParentMeasureGroup = Citer.Current.sParentMeasureGroup;
                            gstRemotePartitionsInfo.oRemotePartitionInfo[index1].sOriginalFolder = Citer.Current.sOriginalFolder;
                            gstRemotePartitionsInfo.oRemotePartitionInfo[index1].nSize = Citer.Current.nSize;
                            gstRemotePartitionsInfo.oRemotePartitionInfo[index1].sRemoteBackupLocation = Citer.Current.sRemoteBackupLocation;
                            gstRemotePartitionsInfo.oRemotePartitionInfo[index1].sConnectionString = Citer.Current.sConnectionString;

                            index1 ++;

                        }//while





                        //
                        //Convert XML
                        //
                        #region ToXMl
                        MemoryStream memoryStream = new MemoryStream();
                        // The three structures are serialized one after another, each through its
                        // own stream and UTF-8 writer, into the three outputs.
                        XmlSerializer serializer = new XmlSerializer(typeof(AnalysisBackupSetInfo));
                        XmlTextWriter writer = new XmlTextWriter(memoryStream, Encoding.UTF8);
                        serializer.Serialize(writer, gstBackupInfo);

                        UTF8Encoding encoder = new UTF8Encoding();
                        sXmlAnalysisBackupSetInfo = encoder.GetString(memoryStream.ToArray());

                        writer.Close();
                        memoryStream.Dispose();


                        
                        MemoryStream memoryStream1 = new MemoryStream();
                        XmlSerializer serializer1 = new XmlSerializer(typeof(AnalysisBackupFilesInfo));
                        XmlTextWriter writer1 = new XmlTextWriter(memoryStream1, Encoding.UTF8);
                        serializer1.Serialize(writer1, gstObjectsInfo);

                        UTF8Encoding encoder1 = new UTF8Encoding();
                        sXmlAnalysisBackupFilesInfo = encoder.GetString(memoryStream1.ToArray());

                        writer1.Close();
                        memoryStream1.Dispose();



                        MemoryStream memoryStreamForRemotePartitions = new MemoryStream();
                        XmlSerializer serializerForRemotePartition = new XmlSerializer(typeof(RemotePartitionInfoNameSpace.RemotePartitionsInfo));
                        XmlTextWriter writerForRemotePartition = new XmlTextWriter(memoryStreamForRemotePartitions, Encoding.UTF8);
                        serializerForRemotePartition.Serialize(writerForRemotePartition, gstRemotePartitionsInfo);

                        UTF8Encoding encoderForRemotePartition = new UTF8Encoding();
                        sXmlRemotePartitionsInfo = encoderForRemotePartition.GetString(memoryStreamForRemotePartitions.ToArray());

                        writerForRemotePartition.Close();
                        memoryStreamForRemotePartitions.Dispose();

                        #endregion
                        // All three outputs are filled only when the whole walk and serialization
                        // succeeded.
                        return true;
                    }
                    // Connect failed, and its message is already in m_sErrorString because that
                    // field was its out argument.
                    return false;
                }
               



            }
            catch (Exception e)
            {
                // Any failure during the walk, including a missing database or partition file,
                // lands here. The outputs keep the empty values set before the try.
                if (e.InnerException != null)
                {
                    m_sErrorString = m_sErrorString + e.InnerException.Message;
                }
                m_sErrorString = m_sErrorString + e.Message;
                return false;
            }
        }//updateBackupSetInfo()


        /// <summary>
        /// Do backup of the databases for an instance
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="sInstanceName"></param>
        /// <param name="sXmlAnalysisRemotePartitionInfo"></param>
        /// <param name="sBackupFile"></param>
        /// <returns></returns>
        public bool doBackup(string databaseName,                // Name of the Database
                             string sInstanceName,               //Name of the Instance 
                             out string sXmlAnalysisRemotePartitionInfo,
                             out string sBackupFile             //Output - Location of Backup file.
                             )
        {

            // Connect's message is collected here and appended to m_sErrorString only when the
            // connect fails. m_sErrorString is not cleared on entry, so older text may come before
            // it.
            string sErrorMessage = "";
            sXmlAnalysisRemotePartitionInfo = "";
            sBackupFile = "";

            try
            {

                // The start time is taken before connecting, as Unix seconds stored in an int
                // field that updateBackupSetInfo reports later.
                DateTime dt = System.DateTime.Now.ToLocalTime();
                ulong  dbt = new ulong();
                dbt = CvSQLUtility.ConvertLocalTimeToUnixTime(dt);
                nBackupStartTime = Convert.ToInt32(dbt);

                // If the connect fails, the method skips to the end of the try and returns false
                // with Connect's message appended.
                if (Connect(sInstanceName, out sErrorMessage) == true)
                {

                    //
                    #region Handling Remoting Partitions
                    List<RemotePartitionInfo> RemotePartitions = new List<RemotePartitionInfo>();
                    RemotePartitionInfo stctRemotePartitionInfo;

                    //
                    //5.
                    //Get the Database collecton
                    DatabaseCollection dbColl = m_server.Databases;

                    //6.
                    //Loop throughs the databases to find the one that matches teh user input
                    Database database = dbColl.FindByName(databaseName);

                    //7.

                    //Get Cube collection
                    CubeCollection cubeColl = database.Cubes;

                    // Cubes, measure groups and partitions are walked only to find partitions with
                    // a RemoteDataSource; a missing database has already thrown when its Cubes
                    // were read.
                    int cubeCount = cubeColl.Count;

                
                    for (int i = 0; i < cubeCount; i++)
                    {

                        string cubeName = cubeColl[i].Name;

                        string cubeCreatedSchemaParent = cubeColl[i].Parent.Name;

                        string cubeFolder = cubeColl[i].StorageLocation;
                    
                        //8.
                        //... MeasureGroup collection belonging to one Cube
                        MeasureGroupCollection measureGrpColl = cubeColl[i].MeasureGroups;

                        int measureGrpCount = measureGrpColl.Count;

                        for (int j = 0; j < measureGrpCount; j++)
                        {

                            string measureGrp = measureGrpColl[j].Name;

                            //9.
                            //... Partition collection belonging to one MeasureGroup
                            PartitionCollection partColl = measureGrpColl[j].Partitions;

                            int partCount = partColl.Count;

                            for (int k = 0; k < partCount; k++)
                            {
                                string partitionName = partColl[k].Name;

                                //Finding Remote Partitions
                                DataSource dataSource = partColl[k].RemoteDataSource;

                                //Storage
                                if (dataSource != null)
                                {
                                    // For each remote partition, the record kept holds the remote
                                    // data source id, the partition name, and the server name
                                    // parsed from the data source's connection string.
                                    stctRemotePartitionInfo = new RemotePartitionInfo();
                                    Server temp_RemotePartitionserver = dataSource.ParentServer;
                                    String temp_RemotePartitionServerName = temp_RemotePartitionserver.ToString();

                                    String temp_ConnectionString = dataSource.ConnectionString;
                                    // This is the same Data Source parse as in
                                    // updateBackupSetInfo: the text between "Data Source=" and the
                                    // next semicolon. A string without both parts throws and ends
                                    // the backup in the catch before anything is written.
                                    int start_Index = temp_ConnectionString.IndexOf("Data Source=",0);
                                    int nSemicolonIndex = temp_ConnectionString.IndexOf(';',start_Index);
                                    string tempStr = "Data Source=";
                                    start_Index = start_Index + tempStr.Length;
                                    int nlenght = nSemicolonIndex - start_Index;
                                    
                                    temp_RemotePartitionServerName = temp_ConnectionString.Substring(start_Index,nlenght);

                                    // The id is used instead of the name because
                                    // BackupLocation.DataSourceID below needs the id.
                                    stctRemotePartitionInfo.sDataSource = partColl[k].RemoteDataSourceID;
                                    stctRemotePartitionInfo.sServerName = temp_RemotePartitionServerName;
                                    stctRemotePartitionInfo.sPartitionName = partitionName;

                                    RemotePartitions.Add(stctRemotePartitionInfo);
                                }
                                //
                                #endregion
                            }
                        }
                    }

                    //Remote Partitions: Serialize

                    RemotePartitionInfoNameSpace.RemotePartitionsInfo gstRemotePartitionsInfo = new RemotePartitionInfoNameSpace.RemotePartitionsInfo();

                    // nSize and the array length both equal the number of remote partitions found.
                    gstRemotePartitionsInfo.nSize = RemotePartitions.Count;
                    gstRemotePartitionsInfo.oRemotePartitionInfo = new RemotePartitionInfoNameSpace.RemotePartitionInfo[gstRemotePartitionsInfo.nSize];
                    
                    
                    // backupLocations[i] and the serialized entry i describe the same remote
                    // partition, in the order the walk found them.
                    BackupLocation[] backupLocations = new BackupLocation[RemotePartitions.Count];

                    for (int InstanceCnt = 0; InstanceCnt < RemotePartitions.Count; InstanceCnt++)
                    {
                        backupLocations[InstanceCnt] = new BackupLocation();
                        backupLocations[InstanceCnt].DataSourceID = RemotePartitions[InstanceCnt].sDataSource;
                        // For example, with remote folder D:\Bk, database Sales, partition P1 and
                        // job 42, the file is D:\Bk\Sales-P1-42.abf. This matches the name
                        // updateBackupSetInfo reports.
                        backupLocations[InstanceCnt].File = m_sRemoteBackupLocation + "\\" + databaseName + "-" + RemotePartitions[InstanceCnt].sPartitionName + "-" + m_njobId + ".abf";

                        gstRemotePartitionsInfo.oRemotePartitionInfo[InstanceCnt] = new RemotePartitionInfoNameSpace.RemotePartitionInfo();
                        gstRemotePartitionsInfo.oRemotePartitionInfo[InstanceCnt].sRemoteBackupLocation = backupLocations[InstanceCnt].File;
                        gstRemotePartitionsInfo.oRemotePartitionInfo[InstanceCnt].sDataSource = RemotePartitions[InstanceCnt].sDataSource;
                        gstRemotePartitionsInfo.oRemotePartitionInfo[InstanceCnt].sPartitionName = RemotePartitions[InstanceCnt].sPartitionName;
                        gstRemotePartitionsInfo.oRemotePartitionInfo[InstanceCnt].sParentServerName = RemotePartitions[InstanceCnt].sServerName;
                    }
                    // For example, with location D:\Bk, database Sales and job 42, the path
                    // becomes D:\Bk\Sales_42.abf. The main file uses an underscore and remote
                    // files use hyphens, and the new path is written back into m_backupFilePath.
                    m_backupFilePath=m_backupFilePath + "\\" + databaseName + "_" + m_njobId + ".abf";
                    sBackupFile = m_backupFilePath;
                    // Passes, in order, the file path, overwrite permission, whether remote
                    // partitions are backed up, the remote locations and the compression flag.
                    BackupInfo backupInfo = new BackupInfo(m_backupFilePath, m_nbkpOptionAllowOverwrite, m_nbkpOptionbackupRemotePartitions, backupLocations, m_nbkpOptionAllowCompression);
                    // An encryption password is set only when the encryption option is on;
                    // otherwise m_sFileEncryptPassword is not used.
                    if (m_nEncryptBackupFile)
                    {
                        backupInfo.Password = m_sFileEncryptPassword;
                    }
                                  
                    // Runs the backup and waits for it. If it fails, the exception skips the
                    // end-time update below, so nBackupEndTime keeps its earlier value.
                    database.Backup(backupInfo);

                    DateTime dtEnd = System.DateTime.Now.ToLocalTime();
                    ulong dbtEnd = new ulong();
                    dbtEnd = CvSQLUtility.ConvertLocalTimeToUnixTime(dtEnd);
                    nBackupEndTime = Convert.ToInt32(dbtEnd);
                    //
                    //Convert XML
                    //
                    #region ToXML
                    MemoryStream memoryStreamForRemotePartitions = new MemoryStream();
                    // Only the remote partition description is returned as XML. The main file path
                    // goes out through sBackupFile.
                    XmlSerializer serializerRemote = new XmlSerializer(typeof(RemotePartitionInfoNameSpace.RemotePartitionsInfo));
                    XmlTextWriter writerRemote = new XmlTextWriter(memoryStreamForRemotePartitions, Encoding.UTF8);
                    serializerRemote.Serialize(writerRemote, gstRemotePartitionsInfo);

                    UTF8Encoding encoderRemote = new UTF8Encoding();
                    sXmlAnalysisRemotePartitionInfo = encoderRemote.GetString(memoryStreamForRemotePartitions.ToArray());

                    writerRemote.Close();
                    memoryStreamForRemotePartitions.Dispose();
                    #endregion
                    return true;
                }

                // Connect's message is appended to whatever m_sErrorString already held.
                m_sErrorString = m_sErrorString + sErrorMessage;
                return false;

            }

            catch (Exception e)
            {
                // The inner and then the outer message are appended. sBackupFile may already hold
                // the path if the failure happened during the backup itself.
                if (e.InnerException != null)
                {
                    m_sErrorString += e.InnerException.Message;
                }
                m_sErrorString = m_sErrorString + e.Message;
                return false;
            }

        }//doBackup()


        /// <summary>
        /// Do restore of the databases for an instance
        /// </summary>
        /// <param name="sInstanceName"></param>
        /// <param name="sDatabaseName"></param>
        /// <param name="sRestoreFolderInfoString"></param>
        /// <returns></returns>
        public bool doRestore(
                             string sInstanceName,               //Name of the Instance
                             string sDatabaseName,               //Name of the Database   
                             string sRestoreFolderInfoString         //Input - XML description of the restore folders
                             )
        {

            // Connect's message ends up in m_sErrorString only if the connect fails. That field is
            // not cleared on entry here either.
            string sErrorMessage;
            try
            {

                if (Connect(sInstanceName, out sErrorMessage) == true)
                {
                    //
                    RestoreInfo restoreInfo = new RestoreInfo();

                    //Serailizing
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(RestoreFoldersInfo));


                    //Attributes           
                    sRestoreFolderInfoString.Trim();   
               
                    // The restore folder description is read from the input XML string. DTDs are
                    // rejected and no external resources are resolved while it is read.
                    System.IO.StringReader xmlReader = new System.IO.StringReader(sRestoreFolderInfoString);
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;

                    //
                    RestoreFoldersInfo restoreInfoInput = (RestoreFoldersInfo)serializer.Deserialize(XmlReader.Create(xmlReader, readerSettings));
                    
                    // nSize from the XML drives the loop. It must not exceed the length of
                    // oRestoreFolderInfo, or the indexing below throws and the restore returns
                    // false.
                    int nFolders = restoreInfoInput.nSize;

                    // There is one slot per input folder plus one for the shared local location,
                    // and slots that are not used stay null. For example, with 3 folders of which
                    // 1 is remote, slot 0 holds the remote location, slot 1 the local one, and
                    // slots 2 and 3 stay null.
                    RestoreLocation[] restoreLocations = new RestoreLocation[nFolders + 1];
                    // All local folder mappings are collected into this single location, which
                    // carries no file, connection string or data source.
                    RestoreLocation stctRestoreLocation = new RestoreLocation(); 
                    int storageCount=0;
                    for (int index = 0; index < restoreInfoInput.nSize; index++)
                    {
                        // Each input entry maps an original folder on the backed-up server to a
                        // new folder on this one.
                        RestoreFolder stctRestoreFolder = new Microsoft.AnalysisServices.RestoreFolder();
                        stctRestoreFolder.Original = restoreInfoInput.oRestoreFolderInfo[index].sOriginalFolder;
                        stctRestoreFolder.New = restoreInfoInput.oRestoreFolderInfo[index].sRestorationFolder;


                        //To preserve the default location.
                        if (stctRestoreFolder.Original == "" || stctRestoreFolder.Original == null)
                        {
                            // An empty or null original folder becomes the literal "default
                            // location" for both the original and the new folder.
                            stctRestoreFolder.Original = "default location";
                            stctRestoreFolder.New = "default location";
                        }
                        RestoreLocation restoreLocation = new RestoreLocation();
                        // A remote entry gets its own location with its connection string, data
                        // source id, backup file and its one folder mapping, and it takes the next
                        // free slot.
                        if (restoreInfoInput.oRestoreFolderInfo[index].isRemotePartition == 1) 
                        {
                            restoreLocation.ConnectionString = restoreInfoInput.oRestoreFolderInfo[index].sConnectionString;
                            restoreLocation.DataSourceID = restoreInfoInput.oRestoreFolderInfo[index].sDataSource;
                            restoreLocation.File = restoreInfoInput.oRestoreFolderInfo[index].sFile;
                            restoreLocation.Folders.Add(stctRestoreFolder);

                            restoreLocations[storageCount] = restoreLocation;
                            storageCount ++;

                        }
                        else
                        {
                            //Add all the cubes, measure groups(dimensions) and partition folders
                            //Original path on the backup machine (There could be others)
                            //New path on the restore machine
                        
                            stctRestoreLocation.Folders.Add(stctRestoreFolder);

                        }

                    }//for all restore folders
                    // The local location always goes in the slot right after the last remote one,
                    // or in slot 0 if there were no remote entries.
                    restoreLocations[storageCount] = stctRestoreLocation;

                    // Of the settings made on restoreInfo, only Password and Security are carried
                    // over to restoreInformation, which is the object actually passed to Restore.
                    restoreInfo.AllowOverwrite = m_rstOptionAllowOverwrite;
                    
                    restoreInfo.DatabaseName = sDatabaseName;
                    restoreInfo.File = m_restoreFilePath;

                    restoreInfo.Password = m_nEncryptPassword;

                    // Security definitions stored in the backup are ignored during the restore.
                    restoreInfo.Security = RestoreSecurity.IgnoreSecurity;

                    // When AllowOverwrite is set, an existing database with this name is replaced.
                    RestoreInfo restoreInformation = new RestoreInfo(m_restoreFilePath, sDatabaseName, m_rstOptionAllowOverwrite, restoreLocations);
                    // This copies the restore password set by setrstOptionEncryptPassword, which
                    // may be null if it was never set.
                    restoreInformation.Password = restoreInfo.Password;
                    restoreInformation.Security = restoreInfo.Security;
                    // The restore runs and is waited for, and any failure goes to the catch.
                    m_server.Restore(restoreInformation);
                    return true;
                }
                // Connect's message is appended to any text already in the field.
                m_sErrorString = m_sErrorString + sErrorMessage;

               
                return false;
                
            }

            catch (Exception e)
            {
                //
                if (e.InnerException != null)
                {
                    // The inner and then the outer message are appended to existing text, since
                    // the field was not cleared on entry.
                    m_sErrorString += e.InnerException.Message;
                }
                m_sErrorString = m_sErrorString + e.Message;
                return false;
            }

        }//doRestore()


        /// <summary>
        /// Runs the same remote-partition search as doBackup, but only returns the data source id,
        /// partition name and parsed server name, in the GetAnalysisRemotePartitionInfoNameSpace
        /// shape. Nothing is backed up. It also records nBackupStartTime, which updateBackupSetInfo
        /// later reports.
        /// </summary>
        public bool getRemotePartitionInfo(string databaseName,                // Name of the Database
                             string sInstanceName,               //Name of the Instance 
                             out string sXmlAnalysisRemotePartitionInfo
                             )
        {

            string sErrorMessage = "";
            sXmlAnalysisRemotePartitionInfo = "";

            try
            {

                DateTime dt = System.DateTime.Now.ToLocalTime();
                ulong  dbt = new ulong();
                dbt = CvSQLUtility.ConvertLocalTimeToUnixTime(dt);
                // This overwrites the backup start time that a previous doBackup stored on this
                // object.
                nBackupStartTime = Convert.ToInt32(dbt);

                if (Connect(sInstanceName, out sErrorMessage) == true)
                {

                    //
                    #region Handling Remoting Partitions
                    List<RemotePartitionInfo> RemotePartitions = new List<RemotePartitionInfo>();
                    RemotePartitionInfo stctRemotePartitionInfo;

                    //
                    //5.
                    //Get the Database collecton
                    DatabaseCollection dbColl = m_server.Databases;

                    //6.
                    //Loop throughs the databases to find the one that matches teh user input
                    Database database = dbColl.FindByName(databaseName);

                    //7.

                    //Get Cube collection
                    CubeCollection cubeColl = database.Cubes;

                    // As in doBackup, a database name that is not found leaves database null,
                    // reading Cubes throws, and the method returns false.
                    int cubeCount = cubeColl.Count;



                    for (int i = 0; i < cubeCount; i++)
                    {

                        string cubeName = cubeColl[i].Name;

                        string cubeCreatedSchemaParent = cubeColl[i].Parent.Name;

                        string cubeFolder = cubeColl[i].StorageLocation;

                        //8.
                        //... MeasureGroup collection belonging to one Cube
                        MeasureGroupCollection measureGrpColl = cubeColl[i].MeasureGroups;

                        int measureGrpCount = measureGrpColl.Count;

                        for (int j = 0; j < measureGrpCount; j++)
                        {

                            string measureGrp = measureGrpColl[j].Name;

                            //9.
                            //... Partition collection belonging to one MeasureGroup
                            PartitionCollection partColl = measureGrpColl[j].Partitions;

                            int partCount = partColl.Count;

                            for (int k = 0; k < partCount; k++)
                            {
                                string partitionName = partColl[k].Name;

                                //Finding Remote Partitions
                                DataSource dataSource = partColl[k].RemoteDataSource;

                                //Storage
                                if (dataSource != null)
                                {
                                    // Only partitions with a RemoteDataSource are collected, with
                                    // the server name taken from the connection string's Data
                                    // Source value.
                                    stctRemotePartitionInfo = new RemotePartitionInfo();
                                    Server temp_RemotePartitionserver = dataSource.ParentServer;
                                    String temp_RemotePartitionServerName = temp_RemotePartitionserver.ToString();

                                    String temp_ConnectionString = dataSource.ConnectionString;
                                    // Expects "Data Source=" followed later by a semicolon. For
                                    // example, "Data Source=RHOST\INST;Integrated Security=SSPI"
                                    // yields "RHOST\INST", and a string missing either part throws
                                    // into the catch.
                                    int start_Index = temp_ConnectionString.IndexOf("Data Source=",0);
                                    int nSemicolonIndex = temp_ConnectionString.IndexOf(';',start_Index);
                                    string tempStr = "Data Source=";
                                    start_Index = start_Index + tempStr.Length;
                                    int nlenght = nSemicolonIndex - start_Index;
                                    
                                    temp_RemotePartitionServerName = temp_ConnectionString.Substring(start_Index,nlenght);

                                    stctRemotePartitionInfo.sDataSource = partColl[k].RemoteDataSourceID;
                                    stctRemotePartitionInfo.sServerName = temp_RemotePartitionServerName;
                                    stctRemotePartitionInfo.sPartitionName = partitionName;

                                    RemotePartitions.Add(stctRemotePartitionInfo);
                                }
                                //
                                #endregion
                            }
                        }
                    }

                    //Remote Partitions: Serialize

                    GetAnalysisRemotePartitionInfoNameSpace.RemotePartitionsInfo gstRemotePartitionsInfo = new GetAnalysisRemotePartitionInfoNameSpace.RemotePartitionsInfo();

                    // nSize and the array length both equal the number of remote partitions, in
                    // the order the walk found them.
                    gstRemotePartitionsInfo.nSize = RemotePartitions.Count;
                    gstRemotePartitionsInfo.oRemotePartitionInfo = new  GetAnalysisRemotePartitionInfoNameSpace.RemotePartitionInfo[gstRemotePartitionsInfo.nSize];


                    int RmtPartnsCount = RemotePartitions.Count;

                    for (int InstanceCnt = 0; InstanceCnt < RemotePartitions.Count; InstanceCnt++)
                    {
                    
                        gstRemotePartitionsInfo.oRemotePartitionInfo[InstanceCnt] = new GetAnalysisRemotePartitionInfoNameSpace.RemotePartitionInfo();
                        gstRemotePartitionsInfo.oRemotePartitionInfo[InstanceCnt].sDataSource = RemotePartitions[InstanceCnt].sDataSource;
                        gstRemotePartitionsInfo.oRemotePartitionInfo[InstanceCnt].sPartitionName = RemotePartitions[InstanceCnt].sPartitionName;
                        gstRemotePartitionsInfo.oRemotePartitionInfo[InstanceCnt].sServerName = RemotePartitions[InstanceCnt].sServerName;
                    }
                    

                    //
                    //Convert XML
                    //
                    #region ToXML
                    MemoryStream memoryStreamForRemotePartitions = new MemoryStream();
                    // Serialized the same way as the other outputs, through a memory stream and
                    // UTF-8 writer, then decoded to a string.
                    XmlSerializer serializerRemote = new XmlSerializer(typeof(GetAnalysisRemotePartitionInfoNameSpace.RemotePartitionsInfo));
                    XmlTextWriter writerRemote = new XmlTextWriter(memoryStreamForRemotePartitions, Encoding.UTF8);
                    serializerRemote.Serialize(writerRemote, gstRemotePartitionsInfo);

                    UTF8Encoding encoderRemote = new UTF8Encoding();
                    sXmlAnalysisRemotePartitionInfo = encoderRemote.GetString(memoryStreamForRemotePartitions.ToArray());

                    writerRemote.Close();
                    memoryStreamForRemotePartitions.Dispose();
                    #endregion
                    return true;
                }

                // Connect's message is appended to any text already in the field.
                m_sErrorString = m_sErrorString + sErrorMessage;
                return false;

            }

            catch (Exception e)
            {
                //
                if (e.InnerException != null)
                {
                    m_sErrorString = m_sErrorString + e.InnerException.Message;
                }
                m_sErrorString = m_sErrorString + e.Message;
                return false;
            }

        }//getRemotePartitionInfo()


        /// <summary>
        /// Disconnect(true) also ends the server session. The flag is cleared in either case, so
        /// the next one-argument Connect really connects again.
        /// </summary>
        public bool releaseServerConnection()
        {
            try
            {
                if (m_server.Connected == true)
                {
                    m_server.Disconnect(true);
                    m_bIsConnected = false;
                }
                m_bIsConnected = false;

                return true;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    // The flag is left unchanged when Disconnect throws, and the error text is
                    // appended.
                    m_sErrorString += e.InnerException.Message;
                }
                m_sErrorString = m_sErrorString + e.Message;
                return false;
            }

        }


        /// <summary>
        /// isDatabaseExists()
        /// </summary>
        /// <param name="sServerName"></param>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        public bool isDatabaseExists(string sServerName, string databaseName)
        {
            // Looks the database up through the collection's string indexer. A null result gives
            // false, and any exception also gives false, with its text in m_sErrorString.
            m_sErrorString = "";
            try
            {
                // If the connect fails, the method returns false with Connect's message already in
                // m_sErrorString, since the field is passed as the out argument.
                if (Connect(sServerName, out this.m_sErrorString) == true)
                {

                    //Find the database that matches the user input
                    Database database = m_server.Databases[databaseName];

                    if (database == null)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    m_sErrorString = m_sErrorString + e.InnerException.Message;
                }
                m_sErrorString = m_sErrorString + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Parses the DomainName
        /// From string: "Domain\\UserName" to two strings: "Domain" and "UserName"    
        /// </summary>
        /// <param name="sDomainUserName"></param>
        /// <param name="sDomainName"></param>
        /// <param name="sUserName"></param>
        protected void parseUserName(string sDomainUserName, out string sDomainName, out string sUserName)
        {


            string sTemp = "\\";
            int cPos = sDomainUserName.IndexOf(sTemp);
            if (cPos == -1)
            {
                sDomainName = ".";
                sUserName = sDomainUserName;
                return;
            }

            sUserName = sDomainUserName.Substring(cPos + 1);
            sDomainName = sDomainUserName.Substring(0, cPos);
        }


        /// <summary>
        /// verifyUser()
        /// </summary>
        /// <param name="sDomainUserName"></param>
        /// <param name="sPwd"></param>
        /// <param name="sInstance"></param>
        /// <returns></returns>
        public bool verifyUser(string sDomainUserName, string sPwd, string sInstance)
        {

            string sDomainName = "";
            string sUserName = "";
            string sRet = "";
            m_sErrorString = "";
            

            WindowsIdentity WID = null;
            WindowsImpersonationContext WIC = null;
            IntPtr tokenHandle = new IntPtr(0);
            int temp;
            try
            {

                // A nonzero token later means impersonation is active, which every exit path
                // checks before undoing it and closing the handle.
                tokenHandle = IntPtr.Zero;


                // A null account name throws here; the catch then finds no token to release.
                if (sDomainUserName.Length > 0)
                { 
                    parseUserName(sDomainUserName, out sDomainName, out sUserName);

                    // Logs on with the interactive logon type and the default provider (0). On
                    // failure, the Win32 code and its system text are stored and nothing is
                    // impersonated.
                    if (LogonUser(sUserName, sDomainName, sPwd, (int)eLogonType.LOGON32_LOGON_INTERACTIVE, 0, ref tokenHandle) == false)
                    {
                        temp = Marshal.GetLastWin32Error();
                        m_sErrorString = "LogonUser failed with error code : [" + temp.ToString() + "].";
                        // If GetErrorMessage throws, the catch below replaces this text with the
                        // stack trace.
                        m_sErrorString = m_sErrorString + CvSQLAMOServer.GetErrorMessage(temp);
                        return false;
                    }

                    // From here on, this thread runs as the logged-on user until WIC.Undo.
                    WID = new WindowsIdentity(tokenHandle);
                    WIC = WID.Impersonate();
                }

                // The connection is made while impersonating, so it is made with the checked
                // account when a new connection is actually opened.
                if (this.Connect(sInstance, out sRet) == false)
                {

                    // Impersonation is undone and the token closed before returning on the
                    // failed-connect path.
                    if (tokenHandle != IntPtr.Zero)
                    {
                        WIC.Undo();
                        CloseHandle(tokenHandle);
                    }

                    //Connection failed
                    m_sErrorString = sRet + " User cannot connect to instance.";
                    return false;
                }

                //Connected Successfuly: Verify the user by accessing the properties of the connection.
                bool bRoleMatch = false;
                //#3: Test User privileges


                foreach(Role role in m_server.Roles) 
                {
                    // Role members are searched one by one; the first match ends both loops.
                    string roleName = role.Name;
                    for(int i = 0; i < role.Members.Count; i++) 
                    {
                        string memberName = role.Members[i].Name;
                        if(sUserName.Equals(memberName, StringComparison.CurrentCultureIgnoreCase) ||
                           sDomainUserName.Equals(memberName, StringComparison.CurrentCultureIgnoreCase)) 
                        {
                            bRoleMatch = true;
                            break;
                        }
                    }
                    if (bRoleMatch)
                    {
                        break;
                    }
                }

                ConnectionInfo connInfo = m_server.ConnectionInfo;
                  
                // Impersonation is undone before returning on the success path as well.
                if (tokenHandle != IntPtr.Zero)
                {
                    WIC.Undo();
                    CloseHandle(tokenHandle);
                }

                    //Connection sucessfull
                    return bRoleMatch;
                
            }
            catch (Exception e)
            {
                // Impersonation is undone on the exception path, as on the other paths.
                if (tokenHandle != IntPtr.Zero)
                {
                    WIC.Undo();
                    CloseHandle(tokenHandle);
                }
                if (e.InnerException != null)
                {
                    m_sErrorString = m_sErrorString + e.InnerException.Message;
                }
                // m_sErrorString ends up holding the exception's stack trace, in place of the
                // messages appended just above.
                m_sErrorString = e.StackTrace;
                return false;
            }
        }


        /// <summary>
        /// Each backup and restore option setter turns its int into a bool with Convert.ToBoolean,
        /// so any nonzero value means true, and each always returns true.
        /// </summary>
        public bool setbkpOptionAllowOverWrite(int nAllowOverWrite)
        {
            m_nbkpOptionAllowOverwrite = Convert.ToBoolean(nAllowOverWrite);
            return true;
        }

        public bool setbkpOptionAllowCompression(int nAllowCompression)
        {
            m_nbkpOptionAllowCompression = Convert.ToBoolean(nAllowCompression);
            return true;
        }

        /// <summary>
        /// Encryption needs both this flag and setbkpOptionFileEncryptPassword; doBackup applies
        /// the password only while the flag is true.
        /// </summary>
        public bool setbkpOptionAllowBackupFileEncryption(int nEncryptBackupFile)
        {
            m_nEncryptBackupFile = Convert.ToBoolean(nEncryptBackupFile);
            return true;
        }


        public bool setbkpOptionFileEncryptPassword(string sFileEncryptPassword)
        {
            m_sFileEncryptPassword = sFileEncryptPassword;
            return true;
        }


        /// <summary>
        /// Expects a folder. doBackup appends "\database_job.abf" to it, and stores the result back
        /// in the field.
        /// </summary>
        public bool setbackupLocation(string sBackupLocation)
        {
            m_backupFilePath = sBackupLocation;
            return true;
        }

        /// <summary>
        /// A folder for remote partition files, which are named folder\database-partition-job.abf.
        /// </summary>
        public bool setRemoteBackupLocation(string sRemoteBackupLocation)
        {
            m_sRemoteBackupLocation = sRemoteBackupLocation;
            return true;
        }

        /// <summary>
        /// The job id appears in the main and remote backup file names, so it must be set before
        /// doBackup or updateBackupSetInfo for the names to carry it.
        /// </summary>
        public bool setJobID(int jobID)
        {
            m_njobId = jobID;
            return true;
        }

        /// <summary>
        /// Passed to BackupInfo as the flag that decides whether remote partitions are backed up as
        /// well.
        /// </summary>
        public bool setbackupRemotePartitions(int nbkpRemotePartitions)
        {
            m_nbkpOptionbackupRemotePartitions = Convert.ToBoolean(nbkpRemotePartitions);
            return true;
        }

        /// <summary>
        /// The full path of the .abf file, passed unchanged to RestoreInfo by doRestore.
        /// </summary>
        public bool setrestoreLocation(string sRestoreLocation)
        {
            m_restoreFilePath = sRestoreLocation;
            return true;
        }

        /// <summary>
        /// When true, doRestore's restore may replace an existing database with the same name.
        /// </summary>
        public bool setrstOptionAllowFileOverWrite(int nAllowOverWrite)
        {
           m_rstOptionAllowOverwrite = Convert.ToBoolean(nAllowOverWrite);
           return true;

        }

        /// <summary>
        /// Copied into the restore's Password by doRestore, for a backup file that was encrypted.
        /// </summary>
        public bool setrstOptionEncryptPassword(string sEncryptPassword)
        {

            m_nEncryptPassword = sEncryptPassword;
            return true;
        }

        public bool setrstOptionRestoreSecurity(int restoreSecurity)
        {
            m_nrstOptionRestoreSecurity = restoreSecurity;
            return true;
        }
    }
}
