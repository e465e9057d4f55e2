using System;
using System.Data;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Data.Common;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// UserSession Class
    /// </summary>
    internal sealed class sqlUserSession : sqlBase
    {
        #region Constructor

        /// <summary>
        /// Default constructor  
        /// </summary>
        internal sqlUserSession() : base() { }

        /// <summary>
        /// Constructor - Copy Constructor
        /// </summary>
        /// <param name="v">Object to be copied</param>
        internal sqlUserSession(dbBase v)
            : base()
        {
            // The column list comes from the dmUserSession.Columns enum, so a column missing from
            // that enum is never copied even if the source object holds it.
            string[] columnNames = Enum.GetNames(typeof(dmUserSession.Columns));
            foreach (string columnName in columnNames)
            {
                // Null values are skipped, so the new object keeps its own default for any column
                // the source never set.
                if (v[columnName] != null)
                    this[columnName] = v[columnName];
            }
        }
        #endregion

        #region UserSession Manipulation Routines
        /// <summary>
        /// Insert call
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="userGUID"></param>
        /// <returns></returns>
        internal bool Insert(DbConnection conn, string userGUID, ref string errorStr)
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();
            debug.DebugLvl("sqlUserSession::Insert", 5, "Received Parameters: userGUID[{0}]", userGUID);
            // Rejected before any database work, because the stored procedure receives this value
            // as its key and the method reports failure through errorStr.
            if (string.IsNullOrEmpty(userGUID))
            {
                errorStr = "UserGUID supplied was null or empty";
                return false;
            }

            try
            {
                // Call the stored procedure to add a User Session record to the database
                SqlCommand cmdAddUserSession = new SqlCommand("sp_dm2_AddUserSession");
                cmdAddUserSession.CommandType = CommandType.StoredProcedure;

                // Loop through all the columns of dmUserSession and append to the command object
                string[] colNames = Enum.GetNames(typeof(dmUserSession.Columns));
                foreach (string colName in colNames)
                {
                    // UserGUID is left out here because it is added below as a fixed-length
                    // InputOutput parameter; adding it here as well would pass the same parameter
                    // name twice.
                    if (this[colName] != null && colName != dmUserSession.Columns.UserGUID.ToString())   // We do not want to update UserGUID since we were given a new one
                        cmdAddUserSession.Parameters.AddWithValue("@i_" + colName, this[colName]);
                }

                // Add parameters @UserGUID to the list and the charset of the value
                SqlParameter spUserGUID = new SqlParameter("@i_" + dmUserSession.Columns.UserGUID.ToString(), SqlDbType.Char, 36);
                spUserGUID.Value = userGUID;
                // InputOutput lets the procedure hand back a GUID value, but only the local
                // userGUID string is logged afterwards and the parameter's returned value is never
                // read.
                spUserGUID.Direction = ParameterDirection.InputOutput;
                cmdAddUserSession.Parameters.Add(spUserGUID);

                // If conn is null, the call falls back to opening its own connection; otherwise it
                // runs on the caller's connection and any transaction that connection carries.
                doCommand(cmdAddUserSession, conn);   // Execute the command. This will insert a User record into the Database.
                debug.DebugLvl("sqlUserSession::Insert", 2, "UserGUID={0}", userGUID);
            }
            catch (Exception e)
            {
                debug.Error("sqlUserSession::Insert", "Failed to execute the command [sp_dm2_AddUserSession].");
                debug.Error("sqlUserSession::Insert", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                debug.DebugLvl("sqlUserSession::Insert", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    debug.Error("sqlUserSession::Insert", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    debug.DebugLvl("sqlUserSession::Insert", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }

                // All failures become false so callers only test the result; details are only in
                // the log.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes a user session from DMUserSession. Since session is a, reserved keyword for SQL, ignore its usage. 
        /// </summary>
        /// <param name="userGUID"></param>
        /// <returns></returns>
        internal bool Delete(string userGUID, string sessionId = "")
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();
            debug.DebugLvl("sqlUserSession::Delete", 5, "Received Parameters: userGUID[{0}]", userGUID);

            // A null GUID is sent as an empty string rather than DBNull, so the procedure always
            // receives a value to match.
            userGUID = (userGUID ?? "");

            try
            {
                // Call the stored procedure to delete a User Session record from the database

                SqlCommand cmdDelUserSession = new SqlCommand("sp_dm2_PruneUserSession");
                cmdDelUserSession.CommandType = CommandType.StoredProcedure;
                cmdDelUserSession.Parameters.AddWithValue("@i_" + dmUserSession.Columns.UserGUID, userGUID);
                // An empty sessionId is the default; what an empty value means to
                // sp_dm2_PruneUserSession is decided by that procedure.
                cmdDelUserSession.Parameters.AddWithValue("@i_" + dmUserSession.Columns.SessionID, sessionId ?? string.Empty);

                doCommand(cmdDelUserSession);   // Execute the command. This will delete a User record from the Database.
            }
            catch (Exception e)
            {
                debug.Error("sqlUserSession::Delete", "Failed to execute the command [sp_dm2_PruneUserSession].");
                debug.Error("sqlUserSession::Delete", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                debug.DebugLvl("sqlUserSession::Delete", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    debug.Error("sqlUserSession::Delete", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    debug.DebugLvl("sqlUserSession::Delete", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }

                return false;
            }

            return true;
        }


        /// <summary>
        /// Update session info with new User GUID. 
        /// </summary>
        /// <param name="userGUID"></param>
        /// <returns></returns>
        internal bool UpdateUserGUID(string origUserGUID, string userGUID)
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();
            // A null in either GUID returns false without logging and without touching the
            // database.
            if (origUserGUID == null || userGUID == null)
                return false;
            
            debug.DebugLvl("sqlUserSession::UpdateUserGUID", 5, "Received Parameters: origUserGUID[{0}], userGUID[{1}]", origUserGUID, userGUID);

            try
            {
                // Call the stored procedure to update the User GUID of the User Session records in the database

                SqlCommand cmdUpdUserSession = new SqlCommand("sp_dm2_UpdateUserGUID");
                cmdUpdUserSession.CommandType = CommandType.StoredProcedure;
                // The parameter names come out as @i_origUserGUID and @i_UserGUID; they must match
                // the names sp_dm2_UpdateUserGUID declares.
                cmdUpdUserSession.Parameters.AddWithValue("@i_orig" + dmUserSession.Columns.UserGUID, origUserGUID);
                cmdUpdUserSession.Parameters.AddWithValue("@i_" + dmUserSession.Columns.UserGUID, userGUID);

                doCommand(cmdUpdUserSession);   // Execute the command. This will update the User GUID in the Database.
            }
            catch (Exception e)
            {
                debug.Error("sqlUserSession::UpdateUserGUID", "Failed to execute the command [sp_dm2_UpdateUserGUID].");
                debug.Error("sqlUserSession::UpdateUserGUID", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                debug.DebugLvl("sqlUserSession::UpdateUserGUID", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    debug.Error("sqlUserSession::UpdateUserGUID", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    debug.DebugLvl("sqlUserSession::UpdateUserGUID", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Selects the cache for a given user. 
        /// </summary>
        /// <param name="userGUID"></param>
        /// <returns></returns>
        internal DataTable Select(string userGUID)
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();
            // Null is turned into an empty string so the parameter is never sent as null; this
            // line runs before logging, so the log shows the empty value.
            userGUID = (userGUID ?? "");
            debug.DebugLvl("sqlUserSession::Select", 5, "Received Parameters: userGUID[{0}]", userGUID);

            SqlCommand selectCmd = new SqlCommand("sp_dm2_GetUserSession");
            selectCmd.CommandType = CommandType.StoredProcedure;
            selectCmd.Parameters.AddWithValue("@i_UserGUID", userGUID);

            return doSelectCommand(selectCmd);
        }


        /// <summary>
        /// Selects the cache for a given sessionId. 
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        internal DataTable SelectSession(string sessionId)
        {
            sessionId = sessionId ?? "";
            // TOP 1 with ORDER BY CreateTime DESC picks the newest row when several rows share one
            // SessionID. NOLOCK means the read can see uncommitted data.
            string cmdText = "SELECT TOP 1 * FROM DMUserSession WITH(NOLOCK) WHERE SessionID = @sessionId ORDER BY CreateTime DESC";
            SqlCommand cmd = new SqlCommand(cmdText);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@sessionId", sessionId);

            // Logging is off for this check; doSelectCommand still writes the command to the log
            // if it fails.
            return doSelectCommand(cmd, performLogging: false);
        }

        /// <summary>
        /// Validate the user session and decide whether its still valid based on last access time and provided timeout.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        internal bool isSessionValid(string sessionId, int timeout)
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();
            debug.DebugLvl("sqlUserSession.isSessionValid", 5, "Received Parameters: sessionId[{0}], timeout[{1}]", sessionId, timeout);
            SqlCommand cmd = null;
            try
            {
                // A session counts as valid only when bit value 4 of Attribute is clear and fewer
                // whole minutes have passed since the last access, or since creation if never
                // accessed, than the row's own TimeOutInMin. The timeout argument is used only
                // when that column is NULL.
                string[] strCmd = new string[] 
                {
                    "IF EXISTS (",
                        "SELECT * FROM DMUserSession WITH(NOLOCK)",
                        "WHERE Attribute & 4 = 0 AND SessionID = @SessionID AND DATEDIFF(minute, ISNULL(LastAccessTime, CreateTime), GETUTCDATE()) < ISNULL(TimeOutInMin, @TimeOutInMin)",
                    ")",
                    "BEGIN\t",
                        "UPDATE DMUserSession SET LastAccessTime = GETUTCDATE() WHERE SessionID = @SessionID",  // Update last access time
                        "SELECT 1 AS SessionState",
                    "END",
                    "ELSE",
                    "BEGIN",
                        "SELECT 0 AS SessionState",
                    "END"
                };
                string cmdText = string.Join(Environment.NewLine, strCmd);
                cmd = new SqlCommand(cmdText);
                sessionId = sessionId ?? String.Empty;
                // The ID is trimmed here but not in SelectSession, so padded IDs can match in one
                // method and miss in the other.
                cmd.Parameters.AddWithValue("@SessionID", sessionId.Trim());
                cmd.Parameters.AddWithValue("@TimeOutInMin", timeout);
                DataTable dt = doSelectCommand(cmd, performLogging: false);
                // Any result other than a first cell equal to 1, including an empty table or an
                // exception, counts as invalid.
                if (dt != null && dt.Rows.Count > 0)
                {
                    int sessionState = Convert.ToInt32(dt.Rows[0][0]);
                    return sessionState == 1;
                }
            }
            catch (Exception ex)
            {
                LogCommandError(cmd != null ? cmd.CommandText : "", ex, debug, "sqlUserSession.isSessionValid");
            }
            return false;
        }

        internal DataTable GetUsers()
        {
            string strCmd = "SELECT DISTINCT UserName FROM DMUserSession WITH(NOLOCK)";
            return doSelect(strCmd);
        }
        #endregion
    }
}
