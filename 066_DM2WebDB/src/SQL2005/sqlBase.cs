/*
 * Static helpers that run SQL against the database given by dmConf.GetDBConnectionString and
 * return a DataTable, a DataSet or a success flag. Most paths open their own SqlConnection per
 * call, bind it to the command and loop. A failed Fill or ExecuteNonQuery is retried with a longer
 * timeout, the command is logged once after its first failure, and after the fifth failure details
 * are logged and the exception is rethrown. doSelectCommandSet makes one attempt and returns null
 * on failure. GetDBConnection and the two-argument doCommand let a caller run several commands on
 * one open connection it owns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.SqlServer.Server;
using dmWebLib = DM2WebLib;

using DM2WebLib.Utils;


namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// Base-Class for all my SQL-Classes, since their content is almost the same...
    /// </summary>
    /// <remarks>
    /// The SQL command logging is done here, once for each SQL execution.
    /// </remarks>

    internal abstract class sqlBase : dbBase
    {
        #region Core Functions

        //Executes a SELECT-Statement and returns a DataTable
        internal static DataTable doSelect(string sel)
        {
            // Takes raw SQL text, so any values in sel are already part of the string. After five
            // failed attempts the last exception is thrown to the caller.
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            int retryCount = 0;

            // Starting command timeout in seconds. After each failed attempt it is set to 120 times
            // the attempt number times ten: 120, then 1200, 2400, 3600 and 4800 before the fifth
            // and last try.
            int commandTimeoutSeconds = 120; // default is 30, we"ll increase it for SELECT queries

            // The verbose log entry is built only at eSQLVerbose or higher, so trimming costs
            // nothing at lower levels.
            if (dbgUtil.GetLogLevel() >= (long) dmWebLib.dmDebugConstants.eDebugLvls.eSQLVerbose)
            {
                int maximumStringSizeToLog;
                string trimmedStr = sel;
                maximumStringSizeToLog = dmWebLib.dmConf.getMaxStringSizetoPrintInVerbose();
                // A configured limit of zero or less falls back to 5000 characters.
                if (maximumStringSizeToLog <= 0)
                    maximumStringSizeToLog = 5000;

                // At log level 10 or above, the full text is logged untrimmed.
                if (dbgUtil.GetLogLevel() < 10 && trimmedStr.Length > maximumStringSizeToLog)
                {
                    // Keeps the first and last half-limit characters. With limit 5000 and a
                    // 12000-character query, it keeps characters 0 to 2499 and 9500 to 11999, with
                    // a marker between them.
                    int endString = trimmedStr.Length - maximumStringSizeToLog / 2; 
                    trimmedStr = String.Format( "{0} -********-Object Size is huge, content trimmed-********- {1}", trimmedStr.Substring (0, maximumStringSizeToLog / 2), trimmedStr.Substring(endString, maximumStringSizeToLog / 2));
                }
                
                dbgUtil.DebugLvl("sqlBase::doSelect", (long) dmWebLib.dmDebugConstants.eDebugLvls.eSQLVerbose, "Received Parameters: Select String [{0}]", trimmedStr);
            }
            var dtResult = new DataTable();

             // The using block disposes the connection on every exit, including the rethrow below.
             using (var conn = new SqlConnection(dmWebLib.dmConf.GetDBConnectionString()))
             {
                bool isQueryLogged = false;
                while (true)
                {
                    // Removes rows a failed Fill may have added, so a successful retry does not
                    // return duplicates.
                    dtResult.Clear();
                    // A new adapter on each pass picks up the timeout raised after the last
                    // failure.
                    var dAdapter = new SqlDataAdapter(sel, conn);
                    dAdapter.SelectCommand.CommandTimeout = commandTimeoutSeconds;

                    try
                    {
                        // Let's execute the query
                        dAdapter.Fill(dtResult);
                        break;
                    }
                    catch (Exception dbException)
                    {
                        retryCount++;

                        // retryCount reaches 5 only on the fifth failure, so the query runs at
                        // most five times.
                        if (retryCount < 5)
                        {
                            dbgUtil.DebugLvl("sqlBase::doSelect", (long)dmWebLib.dmDebugConstants.eDebugLvls.eWarn, "Error message : [{0}]", dbException.Message);

                            commandTimeoutSeconds = 120 * retryCount * 10;

                            dbgUtil.DebugLvl("sqlBase::doSelect", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Retrying the sql command for [{0}] time.", retryCount);
                            dbgUtil.DebugLvl("sqlBase::doSelect", (long)dmWebLib.dmDebugConstants.eDebugLvls.eWarn, "CommandTime increased to [{0}]sec.", commandTimeoutSeconds);
                            
                            // The full query is written at Error level only once per call, however
                            // many retries follow.
                            if (!isQueryLogged)
                            {
                                dbgUtil.Error("sqlBase::doSelect", "SQL Query: [{0}]", sel);
                                isQueryLogged = true;
                            }
                        }
                        else
                        {
                            // After the last failure the query, exception type, message and inner
                            // exception are logged before the rethrow.
                            dbgUtil.Error("sqlBase::doSelect", "Failed to get data.");
                            dbgUtil.Error("sqlBase::doSelect", "SQL Query: [{0}]", sel);
                            dbgUtil.Error("sqlBase::doSelect", "Exception [{0}]. Error message ...\n\t{1}", dbException.GetType(), dbException.Message);
                            dbgUtil.DebugLvl("sqlBase::doSelect", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Exception [{0}] stack trace \n{1}", dbException.GetType(), dbException.StackTrace);

                            if (dbException.InnerException != null)
                            {
                                dbgUtil.Error("sqlBase::doSelect", "InnerException is [{0}]. Error message ...\n\t{1}", dbException.InnerException.GetType(), dbException.InnerException.Message);
                                dbgUtil.DebugLvl("sqlBase::doSelect", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "InnerException [{0}] stack trace \n{1}", dbException.InnerException.GetType(), dbException.InnerException.StackTrace);
                            }

                            conn.Close();
                            throw dbException;
                        }
                    }
                }
            }
            // Reached only after a Fill succeeds.
            return dtResult;
        }

        //Executes SQLCommand and returns DataTable
        internal static DataTable doSelectCommand(SqlCommand cmd)
        {
            // Always logs the command, which is the usual entry for derived classes.
            return doSelectCommand(cmd, true);
        }

        /// <summary>
        /// Executes Stored Procedure with no Arguments
        /// sp_dm_updateUnitCount - executes the SP
        /// </summary>
        /// <param name="spName">Stored Procedure Name ie sp_dm_updateUnitCount</param>
        /// <returns>None</returns>
        internal static DataTable execStoredProcWithNoArgs(string spName)
        {
            // Goes through doSelectCommand, so it gets the same retries and throws after five
            // failures. It returns the procedure's rows as a DataTable.
            SqlCommand cmd = new SqlCommand(spName);
            cmd.CommandType = CommandType.StoredProcedure;
            return doSelectCommand(cmd);
        }

        //Executes a SELECT-Statement and returns a DataTable
        internal static DataTable doSafeSelect(string sel)
        {
            // Forwards the text unchanged to doSelect, with the same retries, trimmed logging and
            // rethrow.
            return doSelect(sel);
        }

        #region single Real Core-Function
        //Executes SQLCommand and returns DataTable
        internal static DataTable doSelectCommand(SqlCommand cmd, bool performLogging)
        {
            // Same retry scheme as doSelect, but parameters travel in cmd instead of being written
            // into the SQL text.
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            int retryCount = 0;

            int commandTimeoutSeconds = 120; // default is 30, we"ll increase it for SELECT queries
            var dtResult = new DataTable();

            using (var conn = new SqlConnection(dmWebLib.dmConf.GetDBConnectionString()))
            {
                bool isQueryLogged = false;

                // The caller's command is bound to this call's connection, so its Connection
                // property is replaced on every call.
                cmd.Connection = conn;
                while (true)
                {
                    // Removes rows a failed Fill may have left before the next try.
                    dtResult.Clear();
                    var dAdapter = new SqlDataAdapter(cmd);
                    dAdapter.SelectCommand.CommandTimeout = commandTimeoutSeconds;

                    try
                    {
                        // With performLogging false, the command is logged only after it first
                        // fails.
                        if (performLogging)
                        {
                            GetSQLString(cmd, "sqlBase::doSelectCommand", dbgUtil);
                        }

                        // Let's execute the query
                        dAdapter.Fill(dtResult);
                        break;
                    }
                    catch (Exception dbException)
                    {
                        retryCount++;

                        if (retryCount < 5)
                        {
                            {
                                dbgUtil.DebugLvl("sqlBase::doSelectCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eWarn, "Error message : [{0}]", dbException.Message);

                                // Same sequence as doSelect: 120, 1200, 2400, 3600, 4800 seconds.
                                commandTimeoutSeconds = 120 * retryCount * 10;

                                dbgUtil.DebugLvl("sqlBase::doSelectCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Retrying the sql command for [{0}] time.", retryCount);
                                dbgUtil.DebugLvl("sqlBase::doSelectCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eWarn, "CommandTime increased to [{0}]sec.", commandTimeoutSeconds);

                                if (!isQueryLogged)
                                {
                                    // The four-argument GetSQLString call runs once per call,
                                    // after the first failure.
                                    GetSQLString(cmd, "sqlBase::doSelectCommand", dbgUtil, true);
                                    isQueryLogged = true;
                                } 
                            }
                        }
                        else
                        {
                            // Only the CommandText is logged here. Parameter values come only from
                            // the GetSQLString calls.
                            dbgUtil.Error("sqlBase::doSelectCommand", "Failed to get data.");
                            dbgUtil.Error("sqlBase::doSelectCommand", "SQL Command Text: [{0}]", cmd != null ? cmd.CommandText : String.Empty);
                            dbgUtil.Error("sqlBase::doSelectCommand", "Exception [{0}]. Error message ...\n\t{1}", dbException.GetType(), dbException.Message);
                            dbgUtil.DebugLvl("sqlBase::doSelectCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Exception [{0}] stack trace \n{1}", dbException.GetType(), dbException.StackTrace);

                            if (dbException.InnerException != null)
                            {
                                dbgUtil.Error("sqlBase::doSelectCommand", "InnerException is [{0}]. Error message ...\n\t{1}", dbException.InnerException.GetType(), dbException.InnerException.Message);
                                dbgUtil.DebugLvl("sqlBase::doSelectCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "InnerException [{0}] stack trace \n{1}", dbException.InnerException.GetType(), dbException.InnerException.StackTrace);
                            }

                            conn.Close();
                            throw dbException;
                        }
                    }
                }
            }

            // Returns the filled table. Every failure path either retries or throws, so null is
            // never returned.
            return dtResult;
        }
        #endregion
        
        //Executes SQLCommand and returns DataSet
        internal static DataSet doSelectCommandSet(SqlCommand cmd)
        {
            // Always logs the command before running it.
            return doSelectCommandSet(cmd, true);
        }
        
        #region single Real Core-Function
        //Executes SQLCommand and returns DataSet
        internal static DataSet doSelectCommandSet(SqlCommand cmd, bool performLogging)
        {
            // Unlike the other select helpers, it makes one attempt and reports failure by
            // returning null, so callers must check for null instead of catching.
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            DataSet dsResult = new DataSet();

            try
            {
                //Get Connection from Connection-Pool
                using (var conn = new SqlConnection(dmWebLib.dmConf.GetDBConnectionString()))
                {
                    cmd.Connection = conn;
                    var dAdapter = new SqlDataAdapter(cmd);

                    // Fixed at 120 seconds, because this path has no retry to raise it.
                    dAdapter.SelectCommand.CommandTimeout = 120; // default is 30, we"ll increase it for SELECT queries

                    if (performLogging)
                    {
                        GetSQLString(cmd, "sqlBase::doSelectCommandSet", dbgUtil);
                    }
                    
                    dAdapter.Fill(dsResult);
                }
            }
            catch (Exception dbException)
            {
                // The four-argument GetSQLString call is skipped when performLogging was on and
                // the log level is eSQLVerbose or above.
                if (!performLogging || dbgUtil.GetLogLevel() < (long)dmWebLib.dmDebugConstants.eDebugLvls.eSQLVerbose)
                {
                    GetSQLString(cmd, "sqlBase::doSelectCommandSet", dbgUtil, true);
                }

                dbgUtil.Error("sqlBase::doSelectCommandSet", "Failed to get data.");
                dbgUtil.Error("sqlBase::doSelectCommandSet", "SQL Command Text: [{0}]", cmd != null ? cmd.CommandText : String.Empty);
                dbgUtil.Error("sqlBase::doSelectCommandSet", "Exception [{0}]. Error message ...\n\t{1}", dbException.GetType(), dbException.Message);
                dbgUtil.DebugLvl("sqlBase::doSelectCommandSet", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Exception [{0}] stack trace \n{1}", dbException.GetType(), dbException.StackTrace);
                
                if (dbException.InnerException != null)
                {
                    dbgUtil.Error("sqlBase::doSelectCommandSet", "InnerException is [{0}]. Error message ...\n\t{1}", dbException.InnerException.GetType(), dbException.InnerException.Message);
                    dbgUtil.DebugLvl("sqlBase::doSelectCommandSet", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "InnerException [{0}] stack trace \n{1}", dbException.InnerException.GetType(), dbException.InnerException.StackTrace);
                }

                // Throws away any partly filled tables, so the caller gets null and not an
                // incomplete set.
                dsResult = null;
            }
            return dsResult;
        }
        #endregion
        
        //Executes SQLCommand And returns DataSet.
        internal static DataSet doSelect(SqlCommand cmd)
        {
            // DataSet counterpart of doSelectCommand with no performLogging switch, so the command
            // is logged on every attempt. Its log entries use the doSelectCommand tag.
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            int retryCount = 0;

            int commandTimeoutSeconds = 120; // default is 30, we'll increase it for SELECT queries

            DataSet dsResult = new DataSet();

            using (var conn = new SqlConnection(dmWebLib.dmConf.GetDBConnectionString()))
            {
                bool isQueryLogged = false;

                cmd.Connection = conn;
                while (true)
                {
                    // Clears the data from all tables a failed Fill may have partly loaded.
                    dsResult.Clear();
                    var dAdapter = new SqlDataAdapter(cmd);
                    dAdapter.SelectCommand.CommandTimeout = commandTimeoutSeconds;

                    try
                    {                        
                        GetSQLString(cmd, "sqlBase::doSelectCommand", dbgUtil);

                        // Let's execute the query
                        dAdapter.Fill(dsResult);
                        break;
                    }
                    catch (Exception dbException)
                    {
                        retryCount++;

                        if (retryCount < 5)
                        {
                            {
                                dbgUtil.DebugLvl("sqlBase::doSelectCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eWarn, "Error message : [{0}]", dbException.Message);
                                dbgUtil.DebugLvl("sqlBase::doSelectCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Retrying the sql command for [{0}] time.", retryCount);

                                // Same growth as the other select paths: 120, 1200, 2400, 3600,
                                // 4800 seconds.
                                commandTimeoutSeconds = 120 * retryCount * 10;

                                dbgUtil.DebugLvl("sqlBase::doSelectCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eWarn, "CommandTime increased to [{0}]sec.", commandTimeoutSeconds);

                                if (!isQueryLogged)
                                {
                                    GetSQLString(cmd, "sqlBase::doSelectCommand", dbgUtil, true);
                                    isQueryLogged = true;
                                }
                            }
                        }
                        else
                        {
                            dbgUtil.Error("sqlBase::doSelectCommand", "Failed to get data.");
                            dbgUtil.Error("sqlBase::doSelectCommand", "SQL Command Text: [{0}]", cmd != null ? cmd.CommandText : String.Empty);
                            dbgUtil.Error("sqlBase::doSelectCommand", "Exception [{0}]. Error message ...\n\t{1}", dbException.GetType(), dbException.Message);
                            dbgUtil.DebugLvl("sqlBase::doSelectCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Exception [{0}] stack trace \n{1}", dbException.GetType(), dbException.StackTrace);

                            if (dbException.InnerException != null)
                            {
                                dbgUtil.Error("sqlBase::doSelectCommand", "InnerException is [{0}]. Error message ...\n\t{1}", dbException.InnerException.GetType(), dbException.InnerException.Message);
                                dbgUtil.DebugLvl("sqlBase::doSelectCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "InnerException [{0}] stack trace \n{1}", dbException.InnerException.GetType(), dbException.InnerException.StackTrace);
                            }

                            conn.Close();
                            throw dbException;
                        }
                    }
                }
            }

            // Contains every result set the command produced, one table each.
            return dsResult;
        }

        //Executes a SQLCommand
        internal static bool doCommand(SqlCommand cmd)
        {
            // Opens its own connection and runs a command that returns no rows, with up to five
            // attempts. It returns true on success and rethrows the last exception after the fifth
            // failure, so false is never returned.
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            int retryCount = 0;
            // The timeout floor is 1200 seconds, ten times the select helpers' starting value.
            int cmdTimeout = 1200;

            dbgUtil.DebugLvl("sqlBase::doCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eSQLVerbose, "Received Parameters: Command String [{0}]", cmd.CommandText);

            bool isSucces = false;

            //Open Connection to Database
            var conn = new SqlConnection(dmWebLib.dmConf.GetDBConnectionString());
            try
            {

             // The connection is opened explicitly because ExecuteNonQuery, unlike a data
             // adapter's Fill, needs an open connection.
             conn.Open();
            
            bool isQueryLogged = false;

            while (true)
            {
            //Command Timeout is at least 20 minutes or the assigned timeout value
            cmd.Connection = conn;
            // Keeps any larger timeout the caller set on cmd. A caller value of 3000 stays 3000
            // until cmdTimeout grows past it.
            cmd.CommandTimeout = cmd.CommandTimeout < cmdTimeout ? cmdTimeout : cmd.CommandTimeout;

                try
                {
                    cmd.ExecuteNonQuery();
                    break;
                }
                catch (Exception dbException)
                {
                    retryCount++;

                    if (retryCount < 5)
                    {
                        dbgUtil.DebugLvl("sqlBase::doCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eWarn, "Error message : [{0}]", dbException.Message);
                        dbgUtil.DebugLvl("sqlBase::doCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Retrying the sql command for [{0}] time.", retryCount);

                        // With the 1200-second floor the four retries get 1200, 2400, 3600 and
                        // 4800 seconds.
                        cmdTimeout = 120 * retryCount * 10;

                        dbgUtil.DebugLvl("sqlBase::doCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eWarn, "CommandTime increased to [{0}]sec.", cmdTimeout);                                 
                        if (!isQueryLogged)
                        {
                            GetSQLString(cmd, "sqlBase::doCommand", dbgUtil, true);
                            isQueryLogged = true;
                        }   
                    }
                    else
                    {
                        // The connection is closed here and disposed again in the finally block.
                        dbgUtil.DebugLvl("sqlBase::doCommand", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Returning failure after retrying the SQL command for 5 times...");
                        conn.Close();
                        throw dbException;
                    }
                }
            }
               conn.Close();
               isSucces = true;
         }
         finally
         {
           // Disposes the connection on success and on the rethrow path alike.
           if (conn != null)
             ((IDisposable)conn).Dispose();
         }
          
            return isSucces;
        }

        /// <summary>
        /// Runs cmd on a connection supplied by the caller, who keeps ownership. The connection is
        /// not opened or closed here, so it must already be open, for example from GetDBConnection.
        /// </summary>
        internal static bool doCommand(SqlCommand cmd, DbConnection conn)
        {
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            int retryCount = 0;
            
            dbgUtil.DebugLvl("sqlBase::doCommand(2)", (long)dmWebLib.dmDebugConstants.eDebugLvls.eSQLVerbose, "Received Parameters: Command String [{0}]", cmd.CommandText);

            // With no connection given, the one-argument overload is used, which opens and
            // disposes its own connection.
            if (conn == null)
                return doCommand(cmd);

            int cmdTimeout = 1200;
           
            // The cast throws an InvalidCastException if conn is any DbConnection other than a
            // SqlConnection.
            cmd.Connection = (SqlConnection)conn;
            
            // Unlike the one-argument overload, this replaces any timeout already set on cmd with
            // 1200 seconds.
            cmd.CommandTimeout = cmdTimeout;

            bool isQueryLogged = false;

            while (true)
            {
                try
                {
                    cmd.ExecuteNonQuery();
                    break;
                }
                catch (Exception dbException)
                {
                    retryCount++;

                    if (retryCount < 5)
                    {
                        dbgUtil.DebugLvl("sqlBase::doCommand(2)", (long)dmWebLib.dmDebugConstants.eDebugLvls.eWarn, "Error message : [{0}]", dbException.Message);
                        dbgUtil.DebugLvl("sqlBase::doCommand(2)", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Retrying the sql command for [{0}] time.", retryCount);

                        cmdTimeout = cmdTimeout * retryCount * 10;

                        dbgUtil.DebugLvl("sqlBase::doCommand(2)", (long)dmWebLib.dmDebugConstants.eDebugLvls.eWarn, "CommandTime increased to [{0}]sec.", cmdTimeout);
                        if (!isQueryLogged)
                        {
                            GetSQLString(cmd, "sqlBase::doCommand(2)", dbgUtil, true);
                            isQueryLogged = true;
                        }                                
                    }
                    else
                    {
                        dbgUtil.DebugLvl("sqlBase::doCommand(2)", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Returning failure after retrying the SQL command for 5 times...");
                        // The caller's connection stays open after a failure, and the caller
                        // remains responsible for closing it.
                        throw dbException;
                    }
                }
            }

            // Reached only after ExecuteNonQuery succeeds.
            return true;
        }

        //Returns an open Database connection
        internal static SqlConnection GetDBConnection()
        {
            // Returns an opened connection that the caller must close or dispose, or null when
            // opening fails. In that case the failure is logged and not thrown.
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(dmWebLib.dmConf.GetDBConnectionString());
                conn.Open();
            }
            catch (Exception dbException)
            {
                dbgUtil.Error("sqlBase::GetDBConnection", "Failed to get DB Connection.");
                dbgUtil.Error("sqlBase::GetDBConnection", "Exception [{0}]. Error message ...\n\t{1}", dbException.GetType(), dbException.Message);
                dbgUtil.DebugLvl("sqlBase::GetDBConnection", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "Exception [{0}] stack trace \n{1}", dbException.GetType(), dbException.StackTrace);

                if (dbException.InnerException != null)
                {
                    dbgUtil.Error("sqlBase::GetDBConnection", "InnerException is [{0}]. Error message ...\n\t{1}", dbException.InnerException.GetType(), dbException.InnerException.Message);
                    dbgUtil.DebugLvl("sqlBase::GetDBConnection", (long)dmWebLib.dmDebugConstants.eDebugLvls.eVerbose, "InnerException [{0}] stack trace \n{1}", dbException.InnerException.GetType(), dbException.InnerException.StackTrace);
                }

                // Null tells the caller the connection could not be opened.
                conn = null;
            }
            return conn;
        }
        
        /// <summary>
        /// Uses the same configured connection string as every helper above.
        /// </summary>
        protected override string getConnectionString()
        {
            return dmWebLib.dmConf.GetDBConnectionString();
        }

        #endregion
    }
}
