/*
 * Runs SQL against the SRM database through static helpers, each of which builds a connection from
 * dmConf.GetSRMDBConnectionString() unless the caller passes one in. The select helpers fill a
 * DataTable or DataSet through a SqlDataAdapter, all with a 120 second timeout. doSelectCommand
 * logs and rethrows failures, while both doSelect overloads log and return whatever was filled.
 * The doCommand overloads run ExecuteNonQuery with up to five attempts before rethrowing.
 * GetDBConnection hands out an already open connection, or null, that the caller owns and can pass
 * to the two-argument doCommand.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DM2WebLib;
using System.Data.Common;
using System.Diagnostics;
using DM2WebLib.Utils;

namespace DM2WebDB.SRMWebReports
{
    #region SQL2005 Database Implementation
    /// <summary>
    /// SRM SQL 2012 Database Implementation
    /// </summary>
    abstract class srmBase : dbBase
    {
        // Executes the given select string and returns datatable containing rows selected
        internal static DataTable doSelect(string sel)
        {
            EvDebugDM2Wrapper debug = new EvDebugDM2Wrapper();
            debug.ModuleName = dbBase.MODULENAME;
            debug.DebugLvl("srmBase::doSelect", 5, "Received Parameters: Select String [{0}]", sel);

            // The table is created before the query runs, so on failure the caller still gets a
            // non-null table, empty or partly filled, rather than an exception.
            DataTable dt = new DataTable();
            using (SqlConnection connection = new SqlConnection(dmConf.GetSRMDBConnectionString()))
            {
                SqlDataAdapter adapter = new SqlDataAdapter(sel, connection);
                // This overrides the SqlCommand default of 30 seconds.
                adapter.SelectCommand.CommandTimeout = 120;

                try
                {
                    // Fill opens the closed connection itself and closes it again afterwards, so
                    // no explicit Open is needed here.
                    adapter.Fill(dt); // Fill our DataTable Object
                }
                catch (Exception e)
                {
                    debug.Error("srmBase::doSelect", "Failed to get data.");
                    debug.Error("srmBase::doSelect", "SQL Query: [{0}]", sel);
                    debug.Error("srmBase::doSelect", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                    debug.DebugLvl("srmBase::doSelect", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                    if (e.InnerException != null)
                    {
                        debug.Error("srmBase::doSelect", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                        debug.DebugLvl("srmBase::doSelect", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                    }
                }
            }

            // Reached on success and on failure alike; only the log shows which one happened.
            return dt;
        }

        // Executes the command object and returns datatable containing rows selected
        internal static DataTable doSelectCommand(SqlCommand cmd)
        {
            // Defaults to logging the command and its parameters before execution.
            return doSelectCommand(cmd, true);
        }

        // Executes the command object and returns datatable containing rows selected
        internal static DataTable doSelectCommand(
            SqlCommand cmd,
            bool performLogging)
        {
            EvDebugDM2Wrapper debug = new EvDebugDM2Wrapper();
            debug.ModuleName = dbBase.MODULENAME;

            DataTable dt = new DataTable();
            using (SqlConnection connection = new SqlConnection(dmConf.GetSRMDBConnectionString()))
            {
                cmd.Connection = connection;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                adapter.SelectCommand.CommandTimeout = 120;

                try
                {
                    // With logging on, the command is logged before Fill; with it off, it is
                    // logged only in the catch block, so a failing command's parameters are
                    // written once either way.
                    if (performLogging)
                    {
                        GetSQLString(cmd, "srmBase::doSelectCommand", debug);
                    }

                    // Unlike doSelect, a failure is logged and thrown on, so the caller does not
                    // take it for a result with no rows.
                    adapter.Fill(dt); // Fill our DataTable Object
                }
                catch (Exception e)
                {
                    if (!performLogging)
                    {
                        GetSQLString(cmd, "srmBase::doSelectCommand", debug);
                    }

                    debug.Error("srmBase::doSelectCommand", "Failed to get data.");
                    debug.Error("srmBase::doSelectCommand", "SQL Command Text: [{0}]", (cmd != null) ? cmd.CommandText : string.Empty);
                    debug.Error("srmBase::doSelectCommand", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                    debug.DebugLvl("srmBase::doSelectCommand", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                    if (e.InnerException != null)
                    {
                        debug.Error("srmBase::doSelectCommand", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                        debug.DebugLvl("srmBase::doSelectCommand", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                    }
                    // Rethrowing lets callers tell a failed query apart from one that returned no
                    // rows.
                    throw;
                }
            }

            return dt;
        }

        // Executes the command object and returns datatable containing rows selected
        internal static DataSet doSelect(SqlCommand cmd)
        {
            EvDebugDM2Wrapper debug = new EvDebugDM2Wrapper();
            debug.ModuleName = dbBase.MODULENAME;

            // As in doSelect(string), errors are swallowed, so a failure returns an empty or
            // partly filled DataSet, with one table per result set the command returned.
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(dmConf.GetSRMDBConnectionString()))
            {
                cmd.Connection = connection;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                adapter.SelectCommand.CommandTimeout = 120;

                try
                {
                    // Log sql string with parameters added
                    GetSQLString(cmd, "srmBase::doSelectCommand", debug);

                    // Log messages in this method carry the tag "srmBase::doSelectCommand", so log
                    // searches by that tag also match this overload.
                    adapter.Fill(ds); // Fill our DataTable Object
                }
                catch (Exception e)
                {
                    debug.Error("srmBase::doSelectCommand", "Failed to get data.");
                    debug.Error("srmBase::doSelectCommand", "SQL Command Text: [{0}]", (cmd != null) ? cmd.CommandText : string.Empty);
                    debug.Error("srmBase::doSelectCommand", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                    debug.DebugLvl("srmBase::doSelectCommand", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                    if (e.InnerException != null)
                    {
                        debug.Error("srmBase::doSelectCommand", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                        debug.DebugLvl("srmBase::doSelectCommand", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                    }
                }
            }

            return ds;
        }

        // This method is to help log the actual sqlstring with all parameters in case we need to run the query to view the results.
        private static void GetSQLString(SqlCommand cmd, string function, EvDebugDM2Wrapper debug)
        {
            // Commands with no parameters are not logged by this helper at all.
            if (cmd != null && cmd.Parameters.Count > 0)
            {
                string parameterDetails = string.Empty;
                foreach (SqlParameter sp in cmd.Parameters)
                {
                    parameterDetails += string.Format("\nName of parameter: {0}, Value of parameter: {1}", sp.ParameterName, sp.Value);
                }

                // The format places the command text ({1}) before the parameter list ({0}), and
                // each parameter is written as "\nName of parameter: X, Value of parameter: Y" at
                // debug level 5.
                debug.DebugLvl(function, 5, "Command Text: [{1}] SQL Command Parameters: [{0}]", parameterDetails, cmd.CommandText);
            }
        }

        // Executes the retrieved command string against the database
        internal static bool doCommand(SqlCommand cmd)
        {
            EvDebugDM2Wrapper debug = new EvDebugDM2Wrapper();
            debug.ModuleName = dbBase.MODULENAME;
            // Counts failed attempts; the loop below stops after the fifth failure.
            int cnt = 0;

            debug.DebugLvl("srmBase::doCommand", 5, "Received Parameters: Command String [{0}]", cmd.CommandText);

            bool ret = false;
            using (SqlConnection conn = new SqlConnection(dmConf.GetSRMDBConnectionString()))
            {
                // Unlike the select helpers, the connection is opened explicitly because
                // ExecuteNonQuery needs an open connection, and an Open failure is thrown straight
                // to the caller without retry.
                conn.Open();

                cmd.Connection = conn;
                cmd.CommandTimeout = 120;

                // Each retry resends the same command unchanged on the same connection, with no
                // delay between attempts.
                while (true)
                {
                    try
                    {
                        cmd.ExecuteNonQuery();
                        break;
                    }
                    catch (Exception e)
                    {
                        cnt++;
                        // Trace: failures 1 to 4 give cnt values of 1 to 4, each below 5, so the
                        // command is tried again; the fifth failure makes cnt 5 and falls through
                        // to the throw, for five attempts in all.
                        if (cnt < 5)
                        {
                            debug.DebugLvl("srmBase::doCommand", 3, "Retrying the sql command for [{0}] time.", cnt);
                            continue;
                        }

                        debug.DebugLvl("srmBase::doCommand", 3, "Returning failure after retrying the SQL command for 5 times...");
                        conn.Close();

                        // The exception from the last attempt reaches the caller, so this method
                        // never returns false.
                        throw (e);
                    }
                }

                // Reached only after a successful ExecuteNonQuery, which is why ret becomes true
                // only here.
                conn.Close();
                ret = true;
            }

            return ret;
        }

        // Executes the retrieved command string against the database
        internal static bool doCommand(
            SqlCommand cmd,
            DbConnection conn)
        {
            EvDebugDM2Wrapper debug = new EvDebugDM2Wrapper();
            debug.ModuleName = dbBase.MODULENAME;
            int cnt = 0;

            debug.DebugLvl("srmBase::doCommand", 5, "Received Parameters: Command String [{0}]", cmd.CommandText);

            // A null connection falls back to the overload that opens and closes its own
            // connection.
            if (conn == null)
                return doCommand(cmd);

            // The cast throws InvalidCastException for any DbConnection that is not a
            // SqlConnection, and the connection is not opened here, so the caller must pass it
            // already open.
            cmd.Connection = (SqlConnection)conn;
            cmd.CommandTimeout = 120;

            // Same five-attempt loop as the single-argument overload, but the caller's connection
            // is left open on both success and failure, because the caller owns it.
            while (true)
            {
                try
                {
                    cmd.ExecuteNonQuery();
                    break;
                }
                catch (Exception e)
                {
                    cnt++;
                    if (cnt < 5)
                    {
                        debug.DebugLvl("srmBase::doCommand", 3, "Retrying the sql command for [{0}] time.", cnt);
                        continue;
                    }

                    debug.DebugLvl("srmBase::doCommand", 3, "Returning failure after retrying the SQL command for 5 times...");
                    throw (e);
                }
            }

            // As in the other overload, failure is reported only by the rethrown exception, never
            // by a false return.
            return true;
        }

        /// <summary>
        /// Returns an opened connection that the caller must close or dispose, or null if creating
        /// or opening it failed; the error is logged, not thrown.
        /// </summary>
        internal static SqlConnection GetDBConnection()
        {
            EvDebugDM2Wrapper debug = new EvDebugDM2Wrapper();
            debug.ModuleName = dbBase.MODULENAME;
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(dmConf.GetSRMDBConnectionString());
                conn.Open();
            }
            catch (Exception e)
            {
                debug.Error("srmBase::GetDBConnection", "Failed to get DB Connection.");
                debug.Error("srmBase::GetDBConnection", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                debug.DebugLvl("srmBase::GetDBConnection", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    debug.Error("srmBase::GetDBConnection", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    debug.DebugLvl("srmBase::GetDBConnection", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }

                // Clearing the reference makes every failure, including one inside the
                // SqlConnection constructor, come back as null.
                conn = null;
            }

            return conn;
        }
    }
    #endregion
}
