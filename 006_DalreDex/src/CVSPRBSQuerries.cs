/*
 * Static helpers that run every SQL step of an RBS setup flow through one shared wrapper instance.
 * They work against either a named content database or the tracking database named by
 * CVSPRBSConstants.c_PelvevelDBName. Each call runs its wrapper work inside
 * SPSecurity.RunWithElevatedPrivileges, which runs the delegate synchronously, so values assigned
 * in the delegate are ready on the next line. The tracking tables hold databases, front-end web
 * servers, input values, and configuration rows that link a database id and a web server id to an
 * integer status. CreateDatabaseTables has to succeed first. A configuration row can only be
 * written or read once the matching database row and web server row exist, because GetDBId and
 * GetWebServerId resolve names to ids and report failure as -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;
using CVSPSQLWrapperNamespace;
using CVSPUtilsNamespace;
using Microsoft.SharePoint;

namespace DalreDex
{
    public class CVSPRBSQuerries
    {
        public SqlConnection m_ConnectionObj;
        public string m_sConnectionString = "";
        /// <summary>
        /// Return type of GetSQLVersion; None means the server's version string contained none of
        /// the three checked prefixes.
        /// </summary>
        public enum SQLVerison : int
        {
            None = 0,
            SQL2008 = 1,
            SQL2008R2 = 2,
            SQL2012 = 4,
        };

        /// <summary>
        /// Single wrapper shared by all static methods and all callers; every query and command in
        /// this class goes through it.
        /// </summary>
        public static CVSPSQLWrapper m_cvspsqlWrapper = new CVSPSQLWrapper();
      
        /// <summary>
        /// Does nothing; every member the rest of the flow uses is static, so no instance is needed
        /// to call them.
        /// </summary>
        public CVSPRBSQuerries()
        {
        }

        /// <summary>
        /// Runs the RBS preparation command on the specified database.
        /// </summary>
        /// <param name="sDatabaseServer">Database Server Name</param>
        /// <param name="sDatabaseName">Database Name</param>
        /// <returns>True when successfully executed. false when errors</returns>
        public static bool PrepareDatabaseforRBS(String sDatabaseServer, String sDatabaseName)
        {
                // The command constant is formatted with the database name as its only argument,
                // and the result is run inside that same database.
                String sCommand = String.Format(CVSPRBSConstants.c_sRbsCommand, sDatabaseName);
            bool bRet = false;

            // bRet keeps false unless the wrapper call inside the delegate returns true; the
            // delegate finishes before the return below reads it.
            SPSecurity.RunWithElevatedPrivileges(delegate
            {
                bRet = m_cvspsqlWrapper.ExecuteNonQuery(sCommand, sDatabaseName, sDatabaseServer);
            });

            return bRet;
        }

        /// <summary>
        /// Gets the connection to the Specified Database
        /// </summary>
        /// <param name="sDatabaseServer">Database Server Name</param>
        /// <param name="sDatabaseName">Database Name</param>
        /// <returns>SqlConnection Object for the Specified DatabaseServer and DatabseName. </returns>
        public static SqlConnection GetConnection(String sDatabaseServer, String sDatabaseName)
        {
            // Logs at the low debug level before building the connection, so a bad server or
            // database name can be traced from the log.
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "DatabseName  {0} DatabaseServer {1}", sDatabaseName, sDatabaseServer);
            // InvariantCulture keeps the formatting independent of the thread culture; SSPI makes
            // the connection log in as the current Windows identity rather than with a SQL login.
            String sConnectionString = String.Format(CultureInfo.InvariantCulture, "Data Source={0};Initial Catalog={1};Integrated Security=SSPI", sDatabaseServer, sDatabaseName);
            // The connection is returned unopened; the caller opens it and is responsible for
            // disposing it.
            return new SqlConnection(sConnectionString);
        }

        /// <summary>
        /// Checks the values.
        /// This method checks the the existanc of a specified Key with a value in a Database table 
        /// </summary>
        /// <param name="sDatabaseServer">Name of the Database server</param>
        /// <param name="sTableName">Name of the database table</param>
        /// <param name="Key">Key</param>
        /// <param name="value">Value</param>
        /// <returns>True on Success. False on failure</returns>
        public static bool CheckValues( String sDatabaseServer, String sTableName, String Key, String value )
        {
            bool bRet = false;

            // The table name is formatted into the select template, and a WHERE clause is appended
            // below.
            String sCommand = String.Format(CVSPRBSConstants.c_SelectStatement, sTableName);
            DataTable dtTable = null;
            try
            {
                // The builder is only used to quote the column name and is disposed right after.
                using (SqlCommandBuilder builder = new SqlCommandBuilder())
                {
                    // QuoteIdentifier wraps the key in square brackets and doubles any closing
                    // bracket, so "DB" becomes [DB]. The appended text starts with "Where" and has
                    // no leading space, so the formatted template must end in whitespace.
                    sCommand = sCommand + "Where " + builder.QuoteIdentifier(Key) + " = @Value";
                }

                using (SqlCommand command = new SqlCommand(sCommand))
                {
                    // A null value is sent as an empty string, so the parameter always carries a
                    // value and the comparison is never against NULL.
                    command.Parameters.Add("Value", SqlDbType.NVarChar).Value = value ?? "";

                    SPSecurity.RunWithElevatedPrivileges(delegate
                    {
                        // The query always runs in the tracking database, whatever table name was
                        // passed.
                        dtTable = m_cvspsqlWrapper.ExecuteDataReader(command, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
                    });
                }

                // Any matching row counts as found. A null table or zero rows leaves the result
                // false.
                if (dtTable != null && dtTable.Rows.Count != 0)
                {
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                // Any failure, including a quoting or wrapper error, is logged and reported as not
                // found.
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", e.ToString());
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Gets the Cache location from the database server and database name.
        /// </summary>
        /// <param name="sDatabaseServer">Name of the Database server</param>
        /// <param name="sDatabaseName">Name of the Database</param>
        /// <returns>Current Blob Cache Location</returns>
        public static String GetCacheLocation(String sDatabaseServer, String sDatabaseName)
        {
            // The database name is formatted into the query, and the query runs inside that same
            // database.
            String sCommand = String.Format(CVSPRBSConstants.c_GetcacheLocation, sDatabaseName);
            DataTable dtTable = null;
            String sCacheLocation = "";

            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate
               {
                   dtTable = m_cvspsqlWrapper.ExecuteDataReader(sCommand, sDatabaseName, sDatabaseServer);
               });

                // If the wrapper returned null, dereferencing Rows throws and the catch below
                // returns the empty string. With several rows, the last row's value wins; with
                // none, the result stays empty.
                foreach (DataRow dr in dtTable.Rows)
                {
                    // A database NULL in this column turns into an empty string through ToString.
                    sCacheLocation = dr["blob_store_location"].ToString();
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, and the caller gets an empty string, exactly as when the
                // store has no row.
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", e.ToString());
            }
            return sCacheLocation;
        }

        /// <summary>
        /// Gets the input values for all the existing database
        /// </summary>
        /// <param name="sDatabaseServer">Name of the Database server</param>
        /// <param name="sTableName">Pelvevel Table Name.</param>
        /// <param name="rbsPropList">List of database properties.</param>
        /// <returns>Returns true on success. Returns fals efor any exception or no rows.</returns>
        public static bool GetInputValues(String sDatabaseServer, String sTableName, ref List<RBSProperties> rbsPropList)
        {
            bool bRet = false;

            // The table name is formatted into the select template, and every row of that table is
            // read from the tracking database.
            String sCommand = String.Format(CVSPRBSConstants.c_SelectStatement, sTableName);
            DataTable dtTable = null;
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate
                {
                    dtTable = m_cvspsqlWrapper.ExecuteDataReader(sCommand, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
                });

                // Rows are appended to the caller's list, which is never cleared. If an exception
                // hits partway through, the rows added before it stay in the list even though
                // false is returned.
                foreach (DataRow dr in dtTable.Rows)
                {
                    RBSProperties rbsProps = new RBSProperties();
                    rbsProps.sDatabaseName = dr["DB"].ToString();
                    rbsProps.sRBSCacheLocation = dr["CacheLocation"].ToString();
                    rbsProps.sWebApplicaton = dr["WebApp"].ToString();
                    // Convert.ToInt64 throws on a database NULL or on text that is not a number,
                    // which sends control to the catch and makes the result false.
                    rbsProps.nMinimumBlobStorageSize = Convert.ToInt64(dr["MinBlobStorageSize"]);
                    rbsPropList.Add(rbsProps);
                }
                // An empty table also reaches this line, so zero rows leave the list unchanged and
                // still return true.
                bRet = true;
            }
            catch (Exception e)
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", e.ToString());
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Reports whether a database has reached at least the CVRBSProvider status on every
        /// front-end web server recorded in the tracking database.
        /// </summary>
        public static bool ReadyForRBSEnable(String sDatabaseServer, String sDatabaseName)
        {
            bool bRet = false;
            int nStatus = -1;
            String sCommand = String.Format(CVSPRBSConstants.c_SelectStatement, CVSPRBSConstants.c_WebServerTable);
            // This placeholder table is replaced by whatever the wrapper returns.
            DataTable dtTable = new DataTable("results");
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate
               {
                   dtTable = m_cvspsqlWrapper.ExecuteDataReader(sCommand, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
               });

                // If there are no web server rows, bRet keeps its initial false, so readiness
                // needs at least one server.
                foreach (DataRow dr in dtTable.Rows)
                {
                  String sValue = dr["Name"].ToString();
                  // Each status lookup resolves both ids again and runs its own scalar query, so
                  // this loop costs three round trips per web server.
                  nStatus = GetStatusforDB(sDatabaseServer, sDatabaseName,sValue);
                  // The first server below CVRBSProvider ends the loop with false. Statuses are
                  // compared as integers, so this relies on the order of the Status enum values.
                  if (nStatus < Convert.ToInt32(Status.CVRBSProvider))
                  {
                    bRet = false;
                    break;
                  }
                  else
                  {
                    bRet = true;
                  }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one thrown from GetStatusforDB, is logged and reported
                // as not ready.
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", e.ToString());
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// The parameter order here is database name first, then server, which is the reverse of
        /// most other methods in this class.
        /// </summary>
        public static bool DatabaseAvailable(String sDatabaseName, string sDatabaseServer)
        {
            // GetDBId returns -1 on error. Any id of zero or below skips the query and returns
            // false.
            int nId = GetDBId(sDatabaseServer, sDatabaseName);
            String cmdText = "";
            bool bRet = false;
            if (nId > 0)
            {
                // The database id and the integer value of Status.Running fill the two
                // placeholders, so only numbers are formatted into this command.
                cmdText = String.Format(CVSPRBSConstants.c_CheckStatusEnable, nId, Convert.ToInt32(Status.Running));
                String sValue = "";
                SPSecurity.RunWithElevatedPrivileges(delegate
               {
                   sValue = m_cvspsqlWrapper.ExecuteScalar(cmdText, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
               });
                // The database counts as available only when the scalar converts to 0. There is no
                // try block, so a conversion failure, such as an empty string, propagates to the
                // caller.
                if (Convert.ToInt32(sValue) == 0)
                {
                    bRet = true;
                }
                else
                {
                    bRet = false;
                }
            }
            return bRet;
        }
        /// <summary>
        /// Checks the existance of the database in the specified database server.
        /// </summary>
        /// <param name="sDatabaseServer">Name of the Database server</param>
        /// <returns>True if exsits. False if does not exist</returns>
        public static bool CheckCVDBExists(String sDatabaseServer)
        {
            try
            {
                // The tracking database name is formatted into the check command, which runs
                // against master, because the database may not exist yet.
                String sSqlCommand = String.Format(CVSPRBSConstants.c_sDatabasechkCommand, CVSPRBSConstants.c_PelvevelDBName);
                String sValue = "";
                SPSecurity.RunWithElevatedPrivileges(delegate
               {
                   sValue = m_cvspsqlWrapper.ExecuteScalar(sSqlCommand, "master", sDatabaseServer);
               });

                // Any value greater than zero means the database exists.
                return Convert.ToInt32(sValue) > 0;
            }
            catch (Exception e)
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", e.ToString());
                // Errors, including a scalar that does not convert to an integer, are logged and
                // reported as missing.
                return false;
            }
        }
        /// <summary>
        /// Looks up a web server's id by name in the tracking database. Any exception gives -1,
        /// which callers treat as unknown.
        /// </summary>
        public static int GetWebServerId(String sDatabaseServer, String name)
        {
            try
            {
                // The web server name is formatted directly into the lookup query.
                String sSqlCommand = String.Format(CVSPRBSConstants.c_GetWebServerName, name);
                String sValue = "";
                SPSecurity.RunWithElevatedPrivileges(delegate
                {
                    sValue = m_cvspsqlWrapper.ExecuteScalar(sSqlCommand, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
                });
                // Convert.ToInt32 returns 0 for a null string, so a missing row may come back as 0
                // rather than -1. AddEntrytoConfTable guards against both values; the status
                // methods test only for -1.
                return Convert.ToInt32(sValue);
            }
            catch (Exception e)
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Looks up a database's id by name in the tracking database. Any exception gives -1, and
        /// the same 0-versus-minus-1 distinction as GetWebServerId applies to callers.
        /// </summary>
        public static int GetDBId(String sDatabaseServer, String name)
        {
            try
            {
                String sSqlCommand = String.Format(CVSPRBSConstants.c_GetDBName, name);
                String sValue = "";
                SPSecurity.RunWithElevatedPrivileges(delegate
               {
                   sValue = m_cvspsqlWrapper.ExecuteScalar(sSqlCommand, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
               });
                return Convert.ToInt32(sValue);
            }
            catch (Exception e)
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Creates the newly created Pelvevel Database Tables.
        /// </summary>
        /// <param name="sDatabaseServer">Name of the Database server</param>
        /// <returns>True when successfully executed. False in case of error</returns>
        public static bool CreateDatabaseTables(String sDatabaseServer)
        {
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Creating Tables in Pelvevel Database."); 
            bool bRet;
            String sCommand="";

            // The database is created first so that the table checks below, which connect to the
            // tracking database, have something to connect to.
            if (!CheckifDBExists(sDatabaseServer))
            {
              sCommand = CVSPRBSConstants.c_CreateDB;
              SPSecurity.RunWithElevatedPrivileges(delegate
              {
                // The result of creating the database is not checked. A failure here shows up as
                // an exception or a false result from the table checks that follow.
                m_cvspsqlWrapper.ExecuteNonQuery(sCommand, "", sDatabaseServer);
              });
            }

            if( !CheckifTableExists( sDatabaseServer, CVSPRBSConstants.c_DatabasesTable ) )
            {
              // The batch starts here by assignment, which replaces whatever sCommand held before.
              sCommand = CVSPRBSConstants.c_CreateDatabaseTable + "\n";
            }

            if (!CheckifTableExists(sDatabaseServer, CVSPRBSConstants.c_WebServerTable))
            {
              sCommand = sCommand + CVSPRBSConstants.c_CreateFrontEndWebServers + "\n";
            }

            if (!CheckifTableExists(sDatabaseServer, CVSPRBSConstants.c_RBSConfTable))
            {
              // These scripts are appended without a separating newline, so their own text must
              // keep the batch valid.
              sCommand += CVSPRBSConstants.c_CreateRBSConfiguration;
            }

            if ( !CheckifTableExists( sDatabaseServer, CVSPRBSConstants.c_InputValues))
            {
               sCommand += CVSPRBSConstants.c_CreateInputValuesTable;
            }

            // An empty batch means every table already exists, and the method returns true without
            // running anything.
            if (!String.IsNullOrEmpty(sCommand))
            {
            bRet = false;
            //need to create the table
            SPSecurity.RunWithElevatedPrivileges(delegate
            {
                // All missing tables are created in one call, using an empty database name, the
                // same as the create-database step above.
                bRet = m_cvspsqlWrapper.ExecuteNonQuery(sCommand, "", sDatabaseServer);
            });
            return bRet;
            }
            return true;
        }


        /// <summary>
        /// Checks the existance of the Pelvevel database.
        /// </summary>
        /// <param name="sDatabaseServer">Name of the Database server.</param>
        /// <returns>true if exists false if does not exis</returns>
        public static bool CheckifDBExists(String sDatabaseServer)
        {
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "DatabaseServer {0}", sDatabaseServer);
            // Counts rows in master.dbo.sysdatabases whose name equals the tracking database name;
            // the name is formatted into the query text.
            String cmdText = "SELECT count(name) FROM master.dbo.sysdatabases where [name] = '{0}'";
            cmdText = String.Format(cmdText, CVSPRBSConstants.c_PelvevelDBName);
            String sValue = "";
            SPSecurity.RunWithElevatedPrivileges(delegate
           {
               // The empty database name leaves the choice of the initial database to the wrapper.
               // Because the query names master explicitly, it works whichever database that is.
               sValue = m_cvspsqlWrapper.ExecuteScalar(cmdText, "", sDatabaseServer);
           });
            // There is no try block, so a wrapper error or a scalar that does not convert to an
            // integer propagates to the caller, for example out of CreateDatabaseTables.
            int nCount = Convert.ToInt32(sValue);
            if (nCount <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the existance of the database table
        /// </summary>
        /// <param name="sDatabaseServer">Name of the Database server</param>
        /// <param name="sTableName">Name of the Database table</param>
        /// <returns>True on returns the number of rows more than one. 
        /// False when returns the number of rows as 0</returns>
        public static bool CheckifTableExists(String sDatabaseServer, String sTableName)
        {
            // The table name is formatted into the check template, which runs inside the tracking
            // database. That database must already exist, or the wrapper call fails.
            String cmdText = String.Format(CVSPRBSConstants.c_CheckTable, sTableName);
            String sValue = "";
            SPSecurity.RunWithElevatedPrivileges(delegate
           {
               sValue = m_cvspsqlWrapper.ExecuteScalar(cmdText, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
           });
            // A count of zero or below means missing. Conversion errors propagate, because this
            // method has no catch.
            int nCount = Convert.ToInt32(sValue);
            if (nCount <= 0)
            {
                return false;
            }
            return true;
        }

        public static SQLVerison GetSQLVersion(String sDatabaseServer)
        {
            String sVersion = "";
            SPSecurity.RunWithElevatedPrivileges(delegate
           {
               sVersion = m_cvspsqlWrapper.Getversion(sDatabaseServer);
           });

            // The version string is matched by substring, newest first. For example, a string
            // containing "10.50." skips the first test and returns SQL2008R2.
            if (sVersion.Contains("11.00."))
            {
                return SQLVerison.SQL2012;
            }
            else if (sVersion.Contains("10.50."))
            {
                return SQLVerison.SQL2008R2;
            }
            else if (sVersion.Contains("10.00."))
            {
                return SQLVerison.SQL2008;
            }
            // Only unrecognised versions are logged, with the raw string, before None is returned.
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "DatabaseServer {0}", sVersion); 
            return SQLVerison.None;
        }


        #region Database Table methods

        /// <summary>
        /// Adds the specified web server name to the web server table
        /// </summary>
        /// <param name="sDatabaseServer">Database Server.</param>
        /// <param name="sWebServerName">Name of the web Server</param>
        /// <returns>True on Success. FalseO n failure</returns>
        public static bool AddtoWebServerList(String sDatabaseServer, String sWebServerName)
        {
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Adding webserver {0}", sWebServerName);
            // Formatting with no arguments leaves the constant as it is, apart from brace escapes;
            // a {0} placeholder in it would throw a FormatException.
            String sSqlCommand = String.Format(CVSPRBSConstants.c_AddtoFrontEndWebServers);
            bool bRet = false;

            using (SqlCommand command = new SqlCommand(sSqlCommand))
            {
                // The web server name is sent as an NVarChar parameter rather than formatted into
                // the SQL.
                command.Parameters.Add("Name", SqlDbType.NVarChar).Value = sWebServerName;

                SPSecurity.RunWithElevatedPrivileges(delegate
               {
                   // There is no try block, so a wrapper exception propagates to the caller
                   // instead of returning false.
                   bRet = m_cvspsqlWrapper.ExecuteNonQuery(command, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
               });
            }
            return bRet;
        }

        /// <summary>
        /// Adds the specified database name, web application name, minimum blob storage size and the blob cache location.
        /// </summary>
        /// <param name="sDatabaseServer">Name of the Database Server.</param>
        /// <param name="rbspProp">Database name, web application, minimum blob storage size and blob cache location</param>
        /// <returns>True on Success. false on failure.</returns>
        public static bool AddEntrytoCVDBTable(String sDatabaseServer, RBSProperties rbspProp)
        {
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Adding {0} to the database table.", rbspProp.sDatabaseName);
            bool bRet = false;
            try
            {
                // Only the tracking database name is formatted into the insert template. The row
                // values go in as parameters below.
                String sSqlCommand = String.Format(CVSPRBSConstants.c_InsertintoDatabaseTable, CVSPRBSConstants.c_PelvevelDBName);

                using (SqlCommand command = new SqlCommand(sSqlCommand))
                {
                    command.Parameters.Add("Name", SqlDbType.NVarChar).Value = rbspProp.sDatabaseName;
                    command.Parameters.Add("WebApp", SqlDbType.NVarChar).Value = rbspProp.sWebApplicaton;
                    // The minimum blob storage size is written as BigInt, which matches the Int64
                    // field read back in GetInputValues.
                    command.Parameters.Add("MinimumBlobStorageSize", SqlDbType.BigInt).Value = rbspProp.nMinimumBlobStorageSize;
                    command.Parameters.Add("CacheLocation", SqlDbType.NVarChar).Value = rbspProp.sRBSCacheLocation;

                    SPSecurity.RunWithElevatedPrivileges(delegate
                  {
                      bRet = m_cvspsqlWrapper.ExecuteNonQuery(command, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
                  });
                }
            }
            catch (Exception e)
            {
                // Failures are logged, and the result stays false.
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", e.ToString());
            }
            return bRet;
        }

        /// <summary>
        /// Adds the entry to the InputValues Table.
        /// </summary>
        /// <param name="rbspProp">The RBSP property.</param>
        /// <returns>returns true on success. False on failure.</returns>
        public static bool AddEntrytoInputValuesTable( RBSProperties rbspProp)
        {
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Adding to Input Values Table."); 
            bool bRet = false;
            try
            {
                // If the database already has an input row, the method returns true without
                // inserting, so repeated calls do not duplicate rows.
                if ( CheckifDBExistsinInputTable( rbspProp.sDatabaseName ) )
                {
                    return true;
                }
                // The insert goes to the tracking database on the server returned by
                // BririVio.GetConfigDatabaseServer(); this method takes no server argument.
                String sSqlCommand = String.Format(CVSPRBSConstants.c_InsertInputValues, CVSPRBSConstants.c_PelvevelDBName);
                using (SqlCommand command = new SqlCommand(sSqlCommand))
                {
                    command.Parameters.Add("WebApp", SqlDbType.NVarChar).Value = rbspProp.sWebApplicaton;
                    command.Parameters.Add("MinimumBlobStorageSize", SqlDbType.BigInt).Value = rbspProp.nMinimumBlobStorageSize;
                    command.Parameters.Add("CacheLocation", SqlDbType.NVarChar).Value = rbspProp.sRBSCacheLocation;
                    command.Parameters.Add("DB", SqlDbType.NVarChar).Value = rbspProp.sDatabaseName;

                    SPSecurity.RunWithElevatedPrivileges(delegate
                   {
                       bRet = m_cvspsqlWrapper.ExecuteNonQuery(command, CVSPRBSConstants.c_PelvevelDBName, BririVio.GetConfigDatabaseServer());
                   });
                }
            }
            catch (Exception e)
            {
                // Exceptions from the existence check or the insert are logged, and false is
                // returned.
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", e.ToString()); 
              }
            return bRet;
        }
        /// <summary>
        /// Check if DB exists in Input table.
        /// </summary>
        public static bool CheckifDBExistsinInputTable(String sDatabaseName)
        {
            // The database name is formatted into the check query, which runs on the server from
            // BririVio.GetConfigDatabaseServer().
            String sSqlCommand = String.Format(CVSPRBSConstants.c_CheckDBInputValues, sDatabaseName);
            String sValue = "";
            SPSecurity.RunWithElevatedPrivileges(delegate
           {
               sValue = m_cvspsqlWrapper.ExecuteScalar(sSqlCommand, CVSPRBSConstants.c_PelvevelDBName, BririVio.GetConfigDatabaseServer());
           });
            // There is no try block, so a conversion failure propagates. Any positive count means
            // the database is present.
            int nRef = Convert.ToInt32(sValue);
            return nRef > 0;
        }


        /// <summary>
        /// Adds the entry to the RBS Configuration table 
        /// </summary>
        /// <param name="sDatabaseName">Pelvevel Database Name</param>
        /// <param name="sWebServer">Web Server Name</param>
        public static bool AddEntrytoConfTable(String sDatabaseServer, String sDatabaseName, String sWebServer, int status)
        {
            // The log line carries both the readable status text and its integer value.
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Adding Entry to conf table Db {0} Web Server {1} status {2} {3}", sDatabaseName, sWebServer, GetStatusString(status), status);
            int nWebServid = GetWebServerId(sDatabaseServer, sWebServer);
            // An id of zero or below stops the insert. This catches the -1 error value and also a
            // 0 from a missing row. The web server row must be added first with
            // AddtoWebServerList.
            if (nWebServid <= 0)
            {
                return false;
            }

            int nDBid = GetDBId(sDatabaseServer, sDatabaseName);
            // The database row must likewise be added first, with AddEntrytoCVDBTable.
            if (nDBid <= 0)
            {
                return false;
            }
            bool bRet = false;
            try
            {
                String sSqlCommand = String.Format(CVSPRBSConstants.c_InsertintoRBSConf, CVSPRBSConstants.c_PelvevelDBName);

                using (SqlCommand command = new SqlCommand(sSqlCommand))
                {
                    command.Parameters.Add("WebServerId", SqlDbType.BigInt).Value = nWebServid;
                    command.Parameters.Add("DBId", SqlDbType.BigInt).Value = nDBid;
                    // The status is stored as BigInt. It is the same integer that GetStatusforDB
                    // and UpdateStatus read and write.
                    command.Parameters.Add("Status", SqlDbType.BigInt).Value = status;

                    SPSecurity.RunWithElevatedPrivileges(delegate
                   {
                       bRet = m_cvspsqlWrapper.ExecuteNonQuery(command, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
                   });
                }
            }
            catch(Exception e)
            {
                // Insert failures are logged, and false is returned.
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", e.ToString()); 
            }
            return bRet;
        }

        /// <summary>
        /// Gets the status string.
        /// </summary>
        /// <param name="Status">The status.</param>
        public static string GetStatusString(int Status)
        {
            string Err = "";
            // Maps each known Status value to readable text for logs. Any other integer, such as
            // -1 from a failed lookup, gives an empty string.
            switch (Status)
            {
                case (int)DalreDex.Status.None:
                    Err = "Not Configured.";
                    break;

                case (int)DalreDex.Status.Failed:
                    Err = "Failed.";
                    break;

                case (int)DalreDex.Status.Initialize:
                    Err = "Preparing Database.";
                    break;

                case (int)DalreDex.Status.Msi:
                    Err = "Msi Exec Successful.";
                    break;

                case (int)DalreDex.Status.CVRBSProvider:
                    Err = "RALNEREX RBS Provider Installed.";
                    break;

                case (int)DalreDex.Status.Running:
                    Err = "Running.";
                    break;

                case (int)DalreDex.Status.RBSEnabled:
                    Err = "RBS Installation Completed.";
                    break;

                default:
                    break;
            }
            return Err;
        }
        /// <summary>
        /// Gets the status for a database from the rbs configuration table.
        /// </summary>
        /// <param name="sDatabaseName">Pelvevel Database Name</param>
        /// <param name="sWebServerName">Web Server Name</param>
        public static int GetStatusforDB(String sDatabaseServer, String sDatabaseName, String sWebServerName)
        {
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Getting Status for DB {0} Web Server {1}", sDatabaseName, sWebServerName);
            // Both ids are resolved first. Only -1 aborts, so an id of 0 from a missing row still
            // goes on to the status query.
            int nDBId = GetDBId(sDatabaseServer, sDatabaseName);
            int nWebServerId = GetWebServerId(sDatabaseServer, sWebServerName);
            if (nDBId == -1 || nWebServerId == -1)
            {
                // -1 marks an unknown database or web server, and ReadyForRBSEnable compares it
                // against CVRBSProvider like any other status.
                return -1;
            }
            // Both placeholders receive integer ids, so only digits are formatted into the query.
            String cmdText = String.Format(CVSPRBSConstants.c_GetStatus, nDBId, nWebServerId);
            String sValue = "";
            SPSecurity.RunWithElevatedPrivileges(delegate
           {
               sValue = m_cvspsqlWrapper.ExecuteScalar(cmdText, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
           });
            // There is no try block, so a wrapper error or a scalar that does not convert to an
            // integer propagates to the caller.
            return Convert.ToInt32(sValue);
        }


        /// <summary>
        /// Checkvalues in configuration table
        /// </summary>
        /// <returns>Status from the configuration table, -1 when the database or web server is unknown</returns>
        public static int CheckvaluesConfTable(String sDatabaseServer, String sDatabaseName, String sFrontEndWS)
        {
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Checking Values for DB {0} Web Server {1}", sDatabaseName, sFrontEndWS);
            int nDBId = GetDBId(sDatabaseServer, sDatabaseName);
            int nWebServerId = GetWebServerId(sDatabaseServer, sFrontEndWS);
            // This has the same -1 guard as GetStatusforDB, but the query comes from the
            // c_GetConfStatus template instead of c_GetStatus.
            if (nDBId == -1 || nWebServerId == -1)
            {
                return -1;
            }
            String cmdText = String.Format(CVSPRBSConstants.c_GetConfStatus, nDBId, nWebServerId);
            String sValue = "";
            SPSecurity.RunWithElevatedPrivileges(delegate
           {
               sValue = m_cvspsqlWrapper.ExecuteScalar(cmdText, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
           });
            // A conversion failure propagates, because this method has no catch.
            return Convert.ToInt32(sValue);
        }

        /// <summary>
        /// Updates the DB Status.
        /// </summary>
        /// <param name="sDatabaseName">Pelvevel Database Name</param>
        /// <param name="sFrontEndWS">Web Server Name</param>
        /// <param name="status">Status to be changed</param>
        public static bool UpdateStatus(String sDatabaseServer, String sDatabaseName,
                                        String sFrontEndWS, int status)
        {
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Update Status for DB {0} Web Server {1} status {2} {3}", sDatabaseName, sFrontEndWS, GetStatusString(status), status);
            int nDBId = GetDBId(sDatabaseServer, sDatabaseName);
            int nWebServerId = GetWebServerId(sDatabaseServer, sFrontEndWS);
            // An unknown database or web server returns false without touching the table.
            if (nDBId == -1 || nWebServerId == -1)
            {
                return false;
            }

            // The status, database id and web server id fill placeholders {0}, {1} and {2} in that
            // order. All three are integers, so only numbers enter the command text.
            String cmdText = String.Format(CVSPRBSConstants.c_UpdateStatus, status, nDBId, nWebServerId);

            bool bRet = false;
            SPSecurity.RunWithElevatedPrivileges(delegate
           {
               bRet = m_cvspsqlWrapper.ExecuteNonQuery(cmdText, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
           });

            return bRet;
        }



        /// <summary>
        /// Gets the minimum blob storage size from input.
        /// </summary>
        /// <param name="sDatabaseName">Name of the Database</param>
        /// <returns>Returns 0, when not present</returns>
        public static int GetMinimumBlobStorageSizeFromInput(String sDatabaseName, String sDatabaseServer)
        {
            int nBlobSize = 0;
            // The database name is formatted into the query, which runs in the tracking database.
            String cmdText = String.Format(CVSPRBSConstants.c_GetMinBlobStorageSize, sDatabaseName);
            String sValue = "";
            SPSecurity.RunWithElevatedPrivileges(delegate
           {
               sValue = m_cvspsqlWrapper.ExecuteScalar(cmdText, CVSPRBSConstants.c_PelvevelDBName, sDatabaseServer);
           });
            // Convert.ToInt32 throws an OverflowException for a size above 2147483647 and returns
            // 0 for a null string. There is no catch, so exceptions reach the caller.
            nBlobSize = Convert.ToInt32(sValue);
            return nBlobSize;
        }

        #endregion Database Table methods

        #region RBS Querries

        /// <summary>
        /// Queries the RBS provider to check whether the state of RBS.
        /// </summary>
        /// <param name="sDatabaseServer">Name of the Database server</param>
        /// <param name="sDatabaseName">Name of the Database</param>
        /// <returns>Returns true, when the RBS State returned is connected or false otherwise</returns>
        public static bool CheckDatabaseConnectivity(String sDatabaseServer, String sDatabaseName)
        {
            // rbs_fn_get_rbs_state in the mssqlrbs schema of the content database is called as a
            // stored procedure, so its result arrives through a return-value parameter.
            using (SqlCommand command = new SqlCommand("mssqlrbs.rbs_fn_get_rbs_state"))
            {
                command.CommandType = CommandType.StoredProcedure;
                SqlParameter parameter = command.Parameters.Add("returnValue", SqlDbType.TinyInt);
                // A ReturnValue parameter is filled in by the server when the call completes,
                // which is why it is read only after a successful execution.
                parameter.Direction = ParameterDirection.ReturnValue;
                try
                {
                    bool bRet = false;
                    SPSecurity.RunWithElevatedPrivileges(delegate
                   {
                       bRet = m_cvspsqlWrapper.ExecuteNonQuery(command, sDatabaseName, sDatabaseServer);
                   });
                    if (bRet)
                    {
                        // This relies on the wrapper running this same command object, so the
                        // parameter holds the returned state afterwards.
                        int ret = Convert.ToInt32(parameter.Value);
                        CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Current RBS State: " + ret);
                        // Any state other than RBSState.Connected counts as not connected.
                        if (ret != (int)RBSState.Connected)
                        {
                            // RBS Is disabled. Return false.
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }

                }
                catch (SqlException sqlex)
                {
                    // Error occured while running the RBS provider.
                    // Return False.
                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception {0}", sqlex.ToString());
                    // Only SqlException is caught here; other exceptions from the wrapper
                    // propagate to the caller.
                    return false;
                }
            }
            // This is reached only when execution succeeded and the state equalled Connected.
            return true;
        }

        /// <summary>
        /// Checks the existance of the blob store in the database.
        /// </summary>
        /// <param name="sDatabaseServer">Name of the Database server</param>
        /// <param name="sDatabaseName">Name of the Database</param>
        /// <param name="sBlobStoreName">Name of the Blob Store</param>
        /// <returns>True of Exists. False is does not exist</returns>
        public static bool CheckBlobStoreExists(String sDatabaseServer, String sDatabaseName, String sBlobStoreName)
        {
            bool bRet = false;
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "CheckBlobstore  {0} in DB {1} ", sBlobStoreName, sDatabaseName);
            // The blob store name is matched through the @BlobStoreName parameter against the RBS
            // blob stores table in the content database.
            String rbsCommand = "select [blob_store_name], [blob_store_type] from [mssqlrbs].[rbs_blob_stores] where [blob_store_name] = @BlobStoreName";
            using (SqlCommand command = new SqlCommand(rbsCommand))
            {
                command.CommandType = CommandType.Text;
                SqlParameter parameter = command.Parameters.Add("BlobStoreName", SqlDbType.NVarChar);
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = sBlobStoreName;

                SPSecurity.RunWithElevatedPrivileges(delegate
                {

                    // The returned table is disposed as soon as its row count has been read.
                    using ( DataTable dtTable = m_cvspsqlWrapper.ExecuteDataReader(command, sDatabaseName, sDatabaseServer) )
                    {
                        // Any matching row means the store exists. There is no catch, so wrapper
                        // errors propagate.
                        if (dtTable.Rows.Count != 0)
                        {
                            bRet = true;
                        }
                    }
                });
            }

            return bRet;
        }

        /// <summary>
        /// Adds the specified blob store to databse server and database name.
        /// </summary>
        /// <param name="registrationFile">Registration command to run</param>
        /// <param name="blobStoreName">Name of the blob store.</param>
        /// <param name="location">Cache location</param>
        /// <param name="sDatabaseServer">Name of the database server.</param>
        /// <param name="sDatabaseName">Name of the database server.</param>
        /// <returns>returns true when successsfully completed</returns>
        public static bool AddBlobStore(string registrationFile, string blobStoreName, string location, String sDatabaseServer, String sDatabaseName )
        {
            bool bRet = false;

            using (SqlCommand command = new SqlCommand())
            {
                // A timeout of 0 lets the registration command run without a time limit.
                command.CommandTimeout = 0;
                // The loop has exactly one element, the registration text. A null text skips
                // execution, and the method then returns true.
                foreach (string sRbsRegCommand in new string[] { registrationFile })
                {
                    if (sRbsRegCommand != null)
                    {
                        // The registration text is run as the whole command, as it stands, inside
                        // the content database.
                        command.CommandText = sRbsRegCommand;
                        SPSecurity.RunWithElevatedPrivileges(delegate
                        {
                            bRet = m_cvspsqlWrapper.ExecuteNonQuery(command, sDatabaseName, sDatabaseServer);
                        });
                        // The wrapper's result is returned directly, so the true below is reached
                        // only when no command was given.
                        return bRet;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Sets the default blob store.
        /// </summary>
        /// <param name="blobStoreName">Name of the blob store.</param>
        /// <param name="sDatabaseServer">Name of the Database server</param>
        /// <param name="sDatabaseName">Name of the Database server</param>
        /// <returns>true on success. false on failure</returns>
        public static bool SetDefaultBlobStore(string blobStoreName, String sDatabaseServer, String sDatabaseName)
        {
            bool bRet = false;

            using (SqlCommand command = new SqlCommand("mssqlrbs.rbs_sp_set_config_value"))
            {
                command.CommandType = CommandType.StoredProcedure;
                // The rbs_sp_set_config_value procedure takes a key and a value; the key here is
                // fixed to default_blob_store_name.
                SqlParameter parameter = command.Parameters.Add("@config_key", SqlDbType.NVarChar);
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = "default_blob_store_name";

                SqlParameter parameterVal = command.Parameters.Add("@config_value", SqlDbType.NVarChar);
                parameterVal.Direction = ParameterDirection.Input;
                // The store name becomes the configured value, so later blobs in this content
                // database go to that store.
                parameterVal.Value = blobStoreName;

                SPSecurity.RunWithElevatedPrivileges(delegate
               {
                   bRet = m_cvspsqlWrapper.ExecuteNonQuery(command, sDatabaseName, sDatabaseServer);
               });
                // Returning inside the using block still disposes the command before the result
                // reaches the caller.
                return bRet;
            }
        }

        #endregion RBS Querries

    }
}
