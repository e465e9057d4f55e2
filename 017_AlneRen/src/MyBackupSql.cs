/*
 * Wraps SQL Server Management Objects (SMO) in a class that COM clients can call to connect to an
 * instance and query it. Available queries cover msdb backup and restore history, database status,
 * recovery model, server version and file creation times. Most query methods first call Connect on
 * the given instance, which reuses an open connection, and then read through the single shared
 * m_Server object or its ConnectionContext. Times from msdb are shifted from server local time to
 * UTC using a quarter-hour zone offset and counted as seconds since 1970. That puts them on the
 * same scale as local file creation times converted the same way. Caught failures mostly become a
 * false or 0 result, with messages appended to a shared ErrorString that getErrorString returns.
 */
using System;
using System.Data.Sql;  //service Browser
using System.Data;
using Microsoft.SqlServer.Management.Smo;
using System.Runtime.InteropServices;
using Microsoft.SqlServer.Management.Common;
using System.IO;

namespace AlneRen
{
    /// <summary>
    /// Exposed to COM with ClassInterfaceType.None, so COM clients reach it only through
    /// IMyBackupSql, and the fixed Guid gives the class a fixed CLSID.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3d9990ab-0279-4198-9eb3-35ceef5a7388")]
    public class MyBackupSql : IMyBackupSql
    {

        /// <summary>
        /// Selects the connect path in Connect: with 0, the shared ConnectionContext of m_Server is
        /// configured and opened directly.
        /// </summary>
        private int boolkey = 0; //0 for sql server security and 1 windows security 
        /// <summary>
        /// Accumulates messages from failed calls. Catch blocks append to it, Connect replaces it
        /// when a connection is already open, and getErrorString hands it out.
        /// </summary>
        private String ErrorString = "";
        /// <summary>
        /// Set by Connect on success and cleared by Disconnect; RunSqlQuery refuses to run while it
        /// is false.
        /// </summary>
        private bool bIsConnected = false;
        public String sInst;
        /// <summary>
        /// Single SMO server object shared by every method. Connect retargets its
        /// ConnectionContext, so queries go to whichever instance was connected last.
        /// </summary>
        public Microsoft.SqlServer.Management.Smo.Server m_Server = new Microsoft.SqlServer.Management.Smo.Server();

        /// <summary>
        /// Lists SQL Server instances and writes one console line per instance. The result is
        /// always true and errorString always empty, so an enumeration failure reaches the caller
        /// only as an exception.
        /// </summary>
        public bool discoverSQLInstances(string serverName, out string errorString)
        {
            errorString = "";
            DataTable dataTable;
            // A non-empty name enumerates instances for that server; an empty name calls the
            // overload with true, which limits the search to local instances.
            if (serverName.Length > 0)
            {
                dataTable = SmoApplication.EnumAvailableSqlServers(serverName);
            }
            else
            {
                dataTable = SmoApplication.EnumAvailableSqlServers(true);
            }
           

            // Each row of the enumeration table carries the Name, Server, Instance, IsClustered,
            // Version and IsLocal columns read below.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                string s = string.Format("Name = {0} Server = {1} Instance = {2} IsClustered = {3} Version = {4} IsLocal = {5}", dataRow["Name"].ToString(), dataRow["Server"].ToString(), dataRow["Instance"].ToString(), dataRow["IsClustered"].ToString(), dataRow["Version"].ToString(), dataRow["IsLocal"].ToString());
                Console.WriteLine(s);
            }
            return true;
        }
       // Connect to server sInstanceName must be Server name for default or Server\instance name for named instance
        public int Connect(string sInstanceName, string sUserName, string sPasswd)
        {
            // Works on the shared context of m_Server rather than a new connection, so later reads
            // through m_Server use the login set up here.
            ServerConnection connection1 = m_Server.ConnectionContext;
            try
            {
                // The comparison ignores case, so HOST\INST and host\inst count as the same
                // instance and keep the existing connection. A non-pooled connection is closed
                // before the instance name changes, so the next open goes to the new target.
                if( sInstanceName.ToUpper() != connection1.ServerInstance.ToUpper() ) 
                {
                   if( connection1.NonPooledConnection == true ) connection1.Disconnect();
                    connection1.ServerInstance = sInstanceName;
                }
                // An open context means an earlier Connect already succeeded. The method returns 1
                // at once, keeping the earlier login and overwriting ErrorString with a notice.
                if( connection1.IsOpen == true ) //do check if its open or not - check for pooled connection
                {
                	ErrorString = "Connection Already Open.";
                	return 1;
                }
                // An empty user name selects integrated Windows authentication, and the password
                // argument is then ignored.
                if ( sUserName == "") //windows authentication
                { 
                	if(boolkey == 0) 
                	{ 
                		// Non-pooled mode keeps this physical connection open after Connect, which
                		// is what the IsOpen check above relies on to reuse it on the next call.
                		connection1.NonPooledConnection = true;
                		connection1.LoginSecure = true;
                        //to pick client connection context we need to connect manuall once and get connection context from server 
                     	connection1.Connect();
                	}
                    else 
                	{
                		connection1 = new ServerConnection( sInstanceName );
	                	connection1.LoginSecure = true;
	            	}
                	bIsConnected = true;
                	return 1;
                   
                }

                // With a user name, SQL Server authentication is set on the shared context with
                // the given login and password before opening.
                if(boolkey == 0) //sql authentication
                {
                    connection1.NonPooledConnection = true;
                    connection1.LoginSecure = false;
                    connection1.Login = sUserName;
                    connection1.Password = sPasswd;
                    connection1.Connect();
                }
                else 
                {
                	connection1 = new ServerConnection( sInstanceName );
                	connection1.LoginSecure = false;
                	connection1.Login = sUserName;
                	connection1.Password = sPasswd;
                }
                bIsConnected = true;
                Console.WriteLine("CONNECTION SUCCEEDED");
                return 1;
            }
            catch(Microsoft.SqlServer.Management.Common.ConnectionFailureException ex)
            {
                // Only connection failures are caught here, returning 0 and appending just the
                // inner message to ErrorString; other exception types pass to the caller, whose
                // own catch handles them.
                if(ex.InnerException != null)
                    ErrorString += ex.InnerException.Message;

                return 0;
            }

       }
       // Close the connection
       public bool Disconnect(out string sErrorString)
       {
           try
           {
               sErrorString = "";
               ServerConnection cntxt = m_Server.ConnectionContext;
		    
				// Only an open non-pooled context is closed explicitly. In every case that does
				// not throw, bIsConnected is cleared and true is returned.
				if( cntxt.IsOpen == true && cntxt.NonPooledConnection == true)
				{
					cntxt.Disconnect();
				}
          			bIsConnected = false;
          			return true;
           }
           catch( Exception ex )
           {
                // On failure both inner and outer messages are appended to ErrorString. The whole
                // accumulated text, not only this error, is returned in sErrorString.
                if(ex.InnerException != null)
                    ErrorString+= ex.InnerException.Message;

                ErrorString+= ex.Message;
                sErrorString = ErrorString;
                return false;
           }
       }
  		//Running the query
        public int RunSqlQuery( string sQuery)
        {
            try
            {
                // Guarded by the flag set in Connect rather than by the open state of the context
                // itself.
                if(bIsConnected == false)
                {
                    ErrorString="Not connected to server.\n Call connect first.";
                    return 0;
                }
                ServerConnection cntxt =m_Server.ConnectionContext;
                // StatementTimeout is in seconds: 24 * 60 * 60 = 86400, so a single statement may
                // run for up to one day before timing out.
                cntxt.StatementTimeout = 24 *60 * 60;
                // Runs the text as a batch that returns no rows. Any server error lands in the
                // catch below, which returns 0.
                cntxt.ExecuteNonQuery(sQuery);
                return 1;
             }
            catch(Exception ex)
            {
                 if(ex.InnerException != null)
                    ErrorString+= ex.InnerException.Message;

               ErrorString+="\n" + ex.Message;
               // Prints the whole accumulated ErrorString, including messages left by earlier
               // failures.
               System.Console.WriteLine (ErrorString);
               return 0;
            }
        }

        

        /// <summary>
        /// Finds the most recent restore into the named database in msdb restore history. It then
        /// reports the finish time of the backup set that was restored, through
        /// getDatabaseRestoreTimeForBackupset.
        /// </summary>
        public bool getLastDatabaseRestoreTime(string sInstance, string sDatabaseName, String msdbName, out int unixTime, out string strDisplayTime )
        {
            bool bReturnValue = true;
            unixTime = 0;
            strDisplayTime = "";

            string query = "";
            ulong backupsetId = 0;

            try
            {
            
               // Connects with Windows authentication. When Connect returns 0 nothing is queried,
               // and the result stays true with zeroed outputs.
               if(Connect( sInstance, "", "") != 0)
               {
                 ServerConnection connection1 = m_Server.ConnectionContext;
			     query = "use msdb\n";

		   	     // The name is escaped and sent as an N'' Unicode literal. DESC order puts the
		   	     // latest restore in the first row, which is the only row read.
		   	     query+="select backup_set_id from restorehistory where destination_database_name = N'" + EscapeSqlLiteral(sDatabaseName) + "' order by restore_date DESC";

                 DataSet dbRestore = connection1.ExecuteWithResults(query);
                 // No restore history returns true with unixTime 0 and an empty display string.
                 if(dbRestore.Tables[0].Rows.Count == 0)
                 {
                   string strVal="Database [" + sDatabaseName + "] not restored on the server.";
                   Console.WriteLine(strVal);
                   return true;
                 }

                 // backup_set_id is read through its string form and parsed as an unsigned 64-bit
                 // value before being passed on.
                 backupsetId = Convert.ToUInt64 (dbRestore.Tables [0].Rows [0] [0].ToString ()); 
                 getDatabaseRestoreTimeForBackupset( sInstance, sDatabaseName, backupsetId, msdbName, out unixTime, out strDisplayTime );
                
              }
            }
            catch(Exception ex)
            {
                bReturnValue =false;
                if(ex.InnerException != null)
                    ErrorString+= ex.InnerException.Message;

                ErrorString+= ex.Message;
            }

            return bReturnValue;
        }

        /// <summary>
        /// Looks up one backup set by id. It returns the finish time as seconds since 1970 UTC plus
        /// server-local display text; the start time is only printed.
        /// </summary>
        public bool getBackupStartAndEndTime(string sInstance, string sDatabaseName, ulong backupsetId, String msdbName, out int unixTime, out string strDisplayTime )
        {
            bool bReturnValue = true;
            unixTime = 0;
            strDisplayTime= "";

            string query = "";

            try
            {
                if(Connect( sInstance, "", "") != 0)
               {
                    ServerConnection connection1 = m_Server.ConnectionContext;
                    query = "use msdb\n";
                    // backupsetId is a ulong, so concatenation appends only digits and the value
                    // needs no quoting.
                    query+="select time_zone, backup_start_date, backup_finish_date from backupset where backup_set_id = "+ backupsetId;

                    DataSet dbBackupTimeInfo = connection1.ExecuteWithResults(query);
                    if(dbBackupTimeInfo.Tables[0].Rows.Count == 0)
                    {
                        string strVal="Database [" + sDatabaseName + "] not restored on the server.";
                        Console.WriteLine(strVal);
                        return true;
                    }

                    // Columns are read by position in select order: time_zone, then
                    // backup_start_date, then backup_finish_date.
                    int timeZone = Convert.ToInt32(dbBackupTimeInfo.Tables[0].Rows[0][0].ToString());
                    DateTime backupStart = Convert.ToDateTime(dbBackupTimeInfo.Tables[0].Rows[0][1].ToString());

                    DateTime backupEnd = Convert.ToDateTime(dbBackupTimeInfo.Tables[0].Rows[0][2].ToString());

                    Console.WriteLine("Daylight savings = " + backupStart.IsDaylightSavingTime().ToString() + " Timezone = " + timeZone + " Start time = " + backupStart.ToString() + " End Time = " + backupEnd.ToString());
                    Console.WriteLine("UTC Start time = " + backupStart.ToUniversalTime().ToString() + " UTC End Time = " + backupEnd.ToUniversalTime().ToString());

                    // As in getLastBackupsetid, the finish time is returned as the backup's time.
                    ulong backupStartUnix =  ConvertSQLTimeToUnixTime(backupStart, timeZone);
                    ulong backupEndUnix = ConvertSQLTimeToUnixTime(backupEnd, timeZone);
                    unixTime = (int)backupEndUnix;
                    // The display text is the server-local finish time, without the zone shift
                    // applied to unixTime.
                    strDisplayTime = backupEnd.ToString();

                    Console.WriteLine("Unix Start time = " + backupStartUnix + " Unix End Time = " + backupEndUnix);
                }

            }
            catch(Exception ex)
            {
                bReturnValue =false;;
                if(ex.InnerException != null)
                    ErrorString+= ex.InnerException.Message;

               ErrorString+= ex.Message;
            }
            return bReturnValue;
        }

        /// <summary>
        /// Finds the latest backup of the named database in msdb backupset by finish date and
        /// returns its id and finish time in seconds since 1970 UTC. With no backup rows the result
        /// is true and both outputs stay 0, and isFileOrFileGroupAdded and isFullTextCatalogAdded
        /// then use 0 as their cutoff.
        /// </summary>
        public bool getLastBackupsetid( string sInstance, string sDatabaseName, string msdbName, out int backupsetId, out ulong unixTime )
        {
            bool bReturnValue = true;
            
            backupsetId = 0;
            unixTime = 0;

            try
            {
               if(Connect( sInstance, "", "") != 0)
               {
                   ServerConnection connection1 = m_Server.ConnectionContext;

                    // Both statements run in one batch. TOP 1 with descending finish date yields
                    // only the newest backup, and the name is escaped by doubling quotes.
                    string q = String.Format("use msdb select TOP 1 backup_set_id, time_zone, backup_start_date, backup_finish_date from backupset where database_name = '{0}' order by backup_finish_date desc", EscapeSqlLiteral(sDatabaseName));

                    DataSet dbBackupTimeInfo = connection1.ExecuteWithResults(q);
                    if(dbBackupTimeInfo.Tables[0].Rows.Count == 0)
                    {
                        string strVal="Database [" + sDatabaseName + "] not restored on the server.";
                        Console.WriteLine(strVal);
                        return true;
                    }
                    // Columns by position: 0 is the id, 1 time_zone, 2 the start date and 3 the
                    // finish date.
                    backupsetId =  Convert.ToInt32(dbBackupTimeInfo.Tables[0].Rows[0][0].ToString());
                    int timeZone = Convert.ToInt32(dbBackupTimeInfo.Tables[0].Rows[0][1].ToString());
                    Console.WriteLine("Backupset id = " + backupsetId);

                    DateTime backupStart = Convert.ToDateTime(dbBackupTimeInfo.Tables[0].Rows[0][2].ToString());
                    DateTime backupEnd = Convert.ToDateTime(dbBackupTimeInfo.Tables[0].Rows[0][3].ToString());

                    Console.WriteLine("[Daylight savings = " + backupStart.IsDaylightSavingTime().ToString() + "] [Timezone = " + timeZone + "] [Backup Start time = " + backupStart.ToString() + "] [End Time = " + backupEnd.ToString() + "]");
                    Console.WriteLine("[UTC Start time = " + backupStart.ToUniversalTime().ToString() + "] [UTC End Time = " + backupEnd.ToUniversalTime().ToString() + "]");

                    ulong backupStartUnix =  ConvertSQLTimeToUnixTime(backupStart, timeZone);
                    ulong backupEndUnix = ConvertSQLTimeToUnixTime(backupEnd, timeZone);
                    // Unlike the int outputs of the other lookups, the full ulong value is kept
                    // here.
                    unixTime = backupEndUnix;
                    Console.WriteLine("[Unix Start time = " + backupStartUnix + "] [Unix End Time = " + backupEndUnix + "]");
                }

            }
             catch(Exception ex)
            {
                bReturnValue =false;;
                if(ex.InnerException != null)
                    ErrorString+= ex.InnerException.Message;

               ErrorString+= ex.Message;
            }
            return bReturnValue;
        }


        /// <summary>
        /// Returns the finish time of one backup set as seconds since 1970 UTC and as server-local
        /// display text. Unlike the other lookups, an id with no row yields false.
        /// </summary>
        public bool getDatabaseRestoreTimeForBackupset(string sInstance, string sDatabaseName, ulong backupsetId, String msdbName, out int unixTime, out string strDisplayTime )
        {
            bool bReturnValue = true;
            unixTime = 0;
            strDisplayTime = "";

            string query = "";

            try
            {
               if(Connect( sInstance, "", "") != 0)
               {
                   ServerConnection connection1 = m_Server.ConnectionContext;
                    query = "use msdb \n";
                    query+="select time_zone, backup_finish_date from backupset where backup_set_id = "+ backupsetId;

                    DataSet dbBackupTimeInfo = connection1.ExecuteWithResults(query);
                    if(dbBackupTimeInfo.Tables[0].Rows.Count == 0)
                    {
                        string strVal="Unable to get backup finish date time of database [" + sDatabaseName + "].";
                        Console.WriteLine(strVal);
                        return false;
                    }

                    int timeZone = Convert.ToInt32(dbBackupTimeInfo.Tables[0].Rows[0][0].ToString());
                    DateTime backupFinish = Convert.ToDateTime(dbBackupTimeInfo.Tables[0].Rows[0][1].ToString());
                    // Example: a finish time of 02:00 with time_zone 4, meaning four quarter hours
                    // ahead of UTC, becomes 01:00 UTC before the seconds are counted.
                    ulong backupFinishUnix = ConvertSQLTimeToUnixTime(backupFinish, timeZone);

                    System.Console.WriteLine("UnixTime = " + backupFinishUnix + " UTC time = " + backupFinish.ToString());
                    unixTime = (int)backupFinishUnix;
                    strDisplayTime = backupFinish.ToString();
                }

            }
            catch(Exception ex)
            {
                bReturnValue =false;;
                if(ex.InnerException != null)
                    ErrorString+= ex.InnerException.Message;

               ErrorString+= ex.Message;
            }
            return bReturnValue;
        }

        /// <summary>
        /// Shrinks each log file of the database with TruncateOnly, which releases unused space at
        /// the end of the file without moving data; the target size of 0 goes with it. A failed
        /// Connect or any exception gives false, with the accumulated ErrorString in
        /// strErrorString.
        /// </summary>
        public bool truncateDatabaseLog(string sInstance, string sDatabaseName, out string strErrorString)
        {
            bool bRetVal = true;
            strErrorString ="";
            
            try
            {
               if(Connect( sInstance, "", "") != 0)
               {
                    ServerConnection connection1 = m_Server.ConnectionContext;
                    
                    // Iterates the SMO LogFiles collection of the database looked up by name on
                    // the shared server.
                    foreach(LogFile log in m_Server.Databases[sDatabaseName].LogFiles)
                    {
                        log.Shrink( 0, ShrinkMethod.TruncateOnly);
                    }
                }
                else
                {
                    bRetVal = false;
                    strErrorString = ErrorString;
                }
            }
            catch(Exception ex)
            {
                bRetVal = false;

                if(ex.InnerException != null)
                    ErrorString+= ex.InnerException.Message;

                ErrorString+= ex.Message;
                strErrorString = ErrorString;
            }

            return bRetVal;
        }
        
        
        /// <summary>
        /// Maps the SMO status flags of a database to one representative flag and its name. The
        /// result is false only when Connect returns 0; after an exception it is true with
        /// stateName NOTEXIST, so the outcomes differ only in stateName and status.
        /// </summary>
        public bool getDatabaseStatus(string sInstance, string sDatabaseName, out int status, out string stateName)
        {
            // These defaults remain when no checked flag matches, so such a database is also
            // reported as 0 and NOTEXIST.
            status = 0;//wont exists
            stateName = "NOTEXIST";
	
             try
            {
               if(Connect( sInstance, "", "") != 0)
               {
                    ServerConnection connection1 = m_Server.ConnectionContext;

                    DatabaseStatus dbstatus =  m_Server.Databases[sDatabaseName].Status;

                    // DatabaseStatus is a flags value, so several bits can be set at once. The
                    // first match wins, in the order AutoClosed, EmergencyMode, Inaccessible,
                    // Normal, Offline, Recovering, RecoveryPending, Restoring, Shutdown, Standby,
                    // Suspect.
                    if((DatabaseStatus.AutoClosed & dbstatus) == DatabaseStatus.AutoClosed)
                    {
                        status = (int)DatabaseStatus.AutoClosed;
                        stateName = DatabaseStatus.AutoClosed.ToString();
                    }
                    else if((DatabaseStatus.EmergencyMode & dbstatus) == DatabaseStatus.EmergencyMode)
                    {
                        status = (int)DatabaseStatus.EmergencyMode;
                        stateName = DatabaseStatus.EmergencyMode.ToString();
                    }
                    else if((DatabaseStatus.Inaccessible & dbstatus) == DatabaseStatus.Inaccessible)
                    {
                        status = (int)DatabaseStatus.Inaccessible;
                        stateName = DatabaseStatus.Inaccessible.ToString();
                    }
                    else if((DatabaseStatus.Normal & dbstatus) == DatabaseStatus.Normal)
                    {
                        // Within Normal, Standby is preferred over RecoveryPending. For example,
                        // Normal | Standby reports Standby with its numeric flag value, while
                        // Normal alone reports Normal.
                        if((DatabaseStatus.Standby & dbstatus) == DatabaseStatus.Standby)
                        {
                            status = (int)DatabaseStatus.Standby;
                            stateName = DatabaseStatus.Standby.ToString();
                        }
                        else if((DatabaseStatus.RecoveryPending & dbstatus) == DatabaseStatus.RecoveryPending)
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
                    else if((DatabaseStatus.Offline & dbstatus) == DatabaseStatus.Offline)
                    {
                        status = (int)DatabaseStatus.Offline;
                        stateName = DatabaseStatus.Offline.ToString();
                    }
                    else if((DatabaseStatus.Recovering & dbstatus) == DatabaseStatus.Recovering)
                    {
                        status = (int)DatabaseStatus.Recovering;
                        stateName = DatabaseStatus.Recovering.ToString();
                    }
                    else if((DatabaseStatus.RecoveryPending & dbstatus) == DatabaseStatus.RecoveryPending)
                    {
                        status = (int)DatabaseStatus.RecoveryPending;
                        stateName = DatabaseStatus.RecoveryPending.ToString();
                    }
                    else if((DatabaseStatus.Restoring & dbstatus) == DatabaseStatus.Restoring)
                    {
                        status = (int)DatabaseStatus.Restoring;
                        stateName = DatabaseStatus.Restoring.ToString();
                    }
                    else if((DatabaseStatus.Shutdown & dbstatus) == DatabaseStatus.Shutdown)
                    {
                        status = (int)DatabaseStatus.Shutdown;
                        stateName = DatabaseStatus.Shutdown.ToString();
                    }
                    else if((DatabaseStatus.Standby & dbstatus) == DatabaseStatus.Standby)
                    {
                        // Reached only when Normal is not set, since a Normal database with
                        // Standby was handled above.
                        status = (int)DatabaseStatus.Standby;
                        stateName = DatabaseStatus.Standby.ToString();
                    }
                    else if((DatabaseStatus.Suspect & dbstatus) == DatabaseStatus.Suspect)
                    {
                        status = (int)DatabaseStatus.Suspect;
                        stateName = DatabaseStatus.Suspect.ToString();
                    }


                    return true;        
                }
                return false;

            }
            catch(Exception ex)
            {
		        // A failed lookup or property read ends here; NOTEXIST is set again and the
		        // messages go to ErrorString.
		        stateName = "NOTEXIST";
                if(ex.InnerException != null)
                    ErrorString+= ex.InnerException.Message;

                ErrorString+= ex.Message;
                return true;
	        }
        }


        //Retrieve the database recovery model
        public bool getRecoveryModel(string sInstance, string sDatabaseName, out String srecoveryModel, out String errorString)
        {
            srecoveryModel = "";
            errorString = "";
            try
            {
                if (Connect(sInstance, "", "") != 0)
                {
                    RecoveryModel recoveryModel = m_Server.Databases[sDatabaseName].DatabaseOptions.RecoveryModel;

                    srecoveryModel = recoveryModel.ToString();
                }
                else
                {
                    // On a failed Connect, the error text Connect left in ErrorString is copied
                    // out.
                    errorString = ErrorString;
                    return false;
                }
              }
               catch( ConnectionFailureException ex )
               {
                    // The three handlers do the same work: they append the full inner exception
                    // text via ToString, then the message, to ErrorString. errorString stays
                    // empty, so details come from getErrorString.
                    if( ex.InnerException != null )
                       ErrorString += ex.InnerException.ToString();

                    ErrorString += ex.Message;
                    return false;
               
               }
               catch (ExecutionFailureException ex)
               {
                    if( ex.InnerException != null )
                        ErrorString += ex.InnerException.ToString();

                   ErrorString += ex.Message;   
                   return false;
               }
               catch( Exception ex )
               {
                   if( ex.InnerException != null )
                       ErrorString += ex.InnerException.ToString();

                   ErrorString += ex.Message;
                   return false;
               }
                
                // On success, errorString still receives the accumulated ErrorString, which may
                // hold text from earlier calls, such as the notice set when the connection was
                // already open.
                errorString = ErrorString;
                return true;
        }

        //Retrieve the list of databases
        public bool getDatabases(string sInstance, out String errorString)
        {
            // Prints each database name to the console. Only an exception gives false; a failed
            // Connect still yields true with nothing printed.
            errorString = "";
            try
            {
                if (Connect(sInstance, "", "") != 0)
                {
                    //m_Server.Databases has list of databases
                    int dbCount = m_Server.Databases.Count;
                    // An instance with no databases has nothing to print, and that still counts as
                    // success.
                    if( dbCount == 0) return true;

                    System.Console.WriteLine("The list of databases are \n");
                    for(int index=0; index < dbCount; index++)
                    {
                        System.Console.WriteLine(m_Server.Databases[index].Name);
                        System.Console.WriteLine("\n");
                      
                    }
                }
              }
               catch( Exception ex )
               {
                   if( ex.InnerException != null )
                       errorString += ex.InnerException.Message;

                   errorString += ex.Message;
                   return false;
               }
                
                return true;
        }



      

        //Retreiveing the SqlServer Version information
        
        public bool getServerVersion(string sInstance, out string sMajorVersion, out string sMinorVersion, out string sBuildNumber, out string errorString)
        {

            // Splits the version reported by the connected server into major, minor and build
            // strings; for example, version 1.2.3 gives "1", "2" and "3".
            sMajorVersion = ""; ;
            sMinorVersion = "";
            sBuildNumber = "";
            errorString = "";
            
                try
                {
                    // Here a failed Connect is tested before anything is read, and its error text
                    // is copied out.
                    if (Connect(sInstance, "", "") == 0)
                    {
                        errorString = ErrorString;
                        return false;
                    }

                    sMajorVersion = m_Server.Information.Version.Major.ToString();
                    sMinorVersion = m_Server.Information.Version.Minor.ToString();
                    sBuildNumber = m_Server.Information.Version.Build.ToString(); //Product version
                    
                    return true;

                }
                catch (ConnectionFailureException ex)
                {
                    // Unlike getRecoveryModel, these handlers append to the errorString out
                    // parameter, not to the shared ErrorString.
                    if (ex.InnerException != null)
                        errorString += ex.InnerException.ToString();

                    errorString += ex.Message;

                    return false;

                }
                catch (ExecutionFailureException ex)
                {
                    if (ex.InnerException != null)
                        errorString += ex.InnerException.ToString();

                    errorString += ex.Message;

                    return false;
                }
                catch (Exception ex)
                {
                    if (ex.InnerException != null)
                        errorString += ex.InnerException.ToString();

                    errorString += ex.Message;

                    return false;
                }
               
               
        }



        public bool isFileOrFileGroupAdded(string sInstanceName, string sDatabaseName)
        {
            // Reports whether any data file of the database was created after the latest backup
            // finished, using file creation times as seen on the machine running this code. When
            // no backup history is found the cutoff stays 0, so any existing file counts as new.
            Database objdatabase = null;
            int backupsetId = 0;
            ulong backupFinishUnixTime = 0;

            try
            {

                // Also leaves the shared connection open on sInstanceName, which the reads of
                // m_Server below depend on.
                getLastBackupsetid(sInstanceName, sDatabaseName, "msdb", out backupsetId, out backupFinishUnixTime);

                //m_Server.Databases has list of databases
                int dbCount = m_Server.Databases.Count;
                // Zero databases is treated as a failed listing and gives false.
                if(dbCount == 0) 
                { 
                  System.Console.WriteLine("Could not get list of databases.");
                  return false;
                }

                objdatabase = m_Server.Databases[sDatabaseName];
                 
                int fileGroupCount = objdatabase.FileGroups.Count;
                // A database with no filegroups returns false.
                if(fileGroupCount == 0)
                {
                    return false;
                }
                
                for(int fIndex = 0; fIndex < fileGroupCount; fIndex++)
                {
                    int filesCount = objdatabase.FileGroups[fIndex].Files.Count;
                    // A filegroup with no files ends the whole search with false, so later
                    // filegroups are not examined.
                    if(filesCount == 0) return false;

                    for(int findex =0; findex < filesCount; findex++)
                    {
                        // FileName is the physical path recorded by the server. File.Exists checks
                        // it on the local file system, so a path missing here is skipped with a
                        // message rather than causing a failure.
                        string filename = objdatabase.FileGroups[fIndex].Files[findex].FileName;
                        filename = filename.Trim();
                        if(System.IO.File.Exists(filename))
                        {
                            System.IO.FileInfo info = new System.IO.FileInfo(filename);
                            // FileInfo.CreationTime is in local time; ConvertLocalTimeToUnixTime
                            // shifts it to UTC before counting seconds.
                            ulong unixTime =ConvertLocalTimeToUnixTime(info.CreationTime);
                            Console.WriteLine("[FileName = " + filename + "] [Creation time = " + info.CreationTime.ToString() + "] [Unix Creation Time = " + unixTime + "]");
                            
                            // This compares seconds since 1970 UTC on both sides. Any file created
                            // after the last backup finished is reported on the console and true is returned.
                            if(unixTime > backupFinishUnixTime)
                            {
                                Console.WriteLine("[FileName = " + filename + "] ]is newly added after backup time = " + backupFinishUnixTime + "]");
                                return true;
                            }
                        }
                        else
                        {
                            Console.WriteLine("File [" + filename + "] not found.");
                        }
                    }
                }

                

                // No file is newer than the last backup, so false is returned.
                return false;

            }
            catch (Microsoft.SqlServer.Management.Smo.SmoException SmoEx)
            {
                // This local ErrorString hides the field, so these messages go only to the console
                // and getErrorString does not see them.
                string ErrorString="";
                if(SmoEx.InnerException != null)
                    ErrorString+= SmoEx.InnerException.Message;

               ErrorString+= SmoEx.Message;
               Console.WriteLine(ErrorString);
               return false;
            }
            catch (Exception ex)
            {
                string ErrorString="";
                if(ex.InnerException != null)
                    ErrorString+= ex.InnerException.Message;

               ErrorString+= ex.Message;
               Console.WriteLine(ErrorString);
               return false;
           }

        }

        public bool isFullTextCatalogAdded(string sInstanceName, string databaseName)
        {
            // Applies the same cutoff test as isFileOrFileGroupAdded to full-text catalogs,
            // comparing the creation time of each catalog root path with the finish time of the
            // latest backup.
            Database objdatabase = null;
            int backupsetId = 0;
            ulong unixTime = 0;

            try
            {

                getLastBackupsetid(sInstanceName, databaseName, "msdb", out backupsetId, out unixTime);


                //m_Server.Databases has list of databases
                int dbCount = m_Server.Databases.Count;
                if(dbCount == 0) 
                { 
                  System.Console.WriteLine("Could not get list of databases.");
                  return false;
                }

              
               
                objdatabase = m_Server.Databases[databaseName];
                int fullTextCatalogCount = objdatabase.FullTextCatalogs.Count;
                Console.WriteLine("Number of full text catalogs = " + fullTextCatalogCount);


                
                // A database with no catalogs returns false after the count is printed.
                if(fullTextCatalogCount == 0)
                {
                    return false;
                }

                for (int fNameIndex=0; fNameIndex < fullTextCatalogCount; fNameIndex++)
                {
                    string fName = objdatabase.FullTextCatalogs[fNameIndex].RootPath;

                    // Catalogs without a root path are skipped rather than compared.
                    if(fName.Length == 0)
                    {
                        continue;
                    }

                    fName = fName.Trim();
                    // GetCreationTime reads the path on this machine and returns local time, which
                    // is then converted to seconds since 1970 UTC.
                    System.DateTime creationTime = System.IO.File.GetCreationTime(fName);
                    ulong uTime =ConvertLocalTimeToUnixTime(creationTime);

                    Console.WriteLine("[FileName = " + fName + "] [Creation Time = " + uTime + "]");

                    // Only strictly later times count; a catalog created in the same second the
                    // backup finished is not reported.
                    if(uTime > unixTime)
                    {
                        Console.WriteLine("[FileName = " + fName + "] [is newly added after backup time = " + unixTime + "]");
                        return true;
                    }

                }//for

                return false;

            }
            catch (Microsoft.SqlServer.Management.Smo.SmoException SmoEx)
            {
                // As in isFileOrFileGroupAdded, the local ErrorString hides the field, so these
                // messages reach only the console.
                string ErrorString="";
                if(SmoEx.InnerException != null)
                    ErrorString+= SmoEx.InnerException.Message;

               ErrorString+= SmoEx.Message;
               Console.WriteLine(ErrorString);
               return false;
            }
            catch (Exception ex)
            {
                string ErrorString="";
                if(ex.InnerException != null)
                    ErrorString+= ex.InnerException.Message;

               ErrorString+= ex.Message;
               Console.WriteLine(ErrorString);
               return false;
           }

        }

       
        public bool getErrorString(out string sErrorString)
        {

            // Always returns true; the text is whatever ErrorString has accumulated since Connect
            // last replaced it.
            sErrorString = ErrorString;
            return true;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal; for
            // example, a'b becomes a''b, and null becomes an empty string.
            return (value ?? "").Replace("'", "''");
        }

        public static DateTime ConvertUnixTimeToLocalTime( ulong unixtime )
        {
           DateTime dateTime;
           
           // The epoch has an unspecified kind, which ToLocalTime treats as UTC. For example, 3600
           // gives 01:00 UTC on the first day of 1970, shown in the local zone.
           DateTime startUnixPoint = new DateTime(1970, 01, 01, 0, 0, 0, 0);
           DateTime dateTimeUnix = startUnixPoint.AddSeconds(unixtime);
           dateTime = dateTimeUnix.ToLocalTime();

            return dateTime;
        }

        public static ulong ConvertLocalTimeToUnixTime(DateTime localtime)
        {
            DateTime sTime = new DateTime(1970, 01, 01, 0, 0, 0, 0);
            // ToUniversalTime treats a local or unspecified input as local and leaves a UTC input
            // unchanged. The cast below drops fractions, returning whole seconds since 1970.
            DateTime utcTime = localtime.ToUniversalTime(); 
           
            return (ulong)utcTime.Subtract(sTime).TotalSeconds;
        }

        public static ulong ConvertUTCTimeToUnixTime(DateTime utctime)
        {
            DateTime sTime = new DateTime(1970, 01, 01, 0, 0, 0, 0);

            // The input must already be UTC, since no zone shift is applied. For example, one day
            // and 30.7 seconds after the epoch gives 86430.
            return (ulong)utctime.Subtract(sTime).TotalSeconds;
        }

        public static ulong ConvertSQLTimeToUnixTime( DateTime time, int timeZone)
        {
            // Combines the two steps: shift by the msdb zone offset to UTC, then count seconds
            // from 1970.
            DateTime utc_time = ConvertSQLTimeToUTCTime(time, timeZone);
            return ConvertUTCTimeToUnixTime(utc_time);
        }

        public static DateTime ConvertSQLTimeToUTCTime( DateTime time, int timeZone)
        {
            // Treats timeZone as a count of 15-minute steps from UTC, negative meaning behind UTC.
            // For example, -20 gives 5 hours 0 minutes added, so 10:00 becomes 15:00; 22 gives 5
            // hours 30 minutes subtracted, so 10:00 becomes 04:30.
            int abs_zone = System.Math.Abs(timeZone);
           
            // Splits total minutes into hours and remaining minutes: 22 steps is 330 minutes,
            // 330/60 = 5 and 330%60 = 30.
            int hour_diff = (abs_zone * 15)/60;
            int min_diff = (abs_zone * 15)%60;
        
         
            TimeSpan timediff = new TimeSpan(hour_diff, min_diff, 0);
        
            DateTime utc_time = time;        
            // A zone of 0 leaves the time unchanged, since neither branch runs.
            if(timeZone < 0)// add to the local time
            {
                utc_time = time.Add(timediff);
            }
            else if (timeZone > 0)// substract from the local time
            {
                utc_time = time.Subtract(timediff);
            }
            
            return utc_time;
        }

    }
}
