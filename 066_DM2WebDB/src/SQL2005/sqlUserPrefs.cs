/*
 * Reads, deletes and pages through user preference data and user session listings with stored
 * procedures and parameterized text queries, handing each command to the sqlBase helpers
 * doCommand, doSelectCommand and doSafeSelect. Each method normalizes its arguments, logs them at
 * debug level 5 and builds its own command, so the methods share no state beyond the column values
 * copied in by the constructor. The paged queries return their rows as a DataTable and hand the
 * total row count back through a ref argument, read from an output parameter once the command has
 * run. The three-string Select resolves one effective preference value in two steps: it reads a
 * global setting first, then passes that setting into the resolving query.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using DM2WebLib;
using DM2WebLib.Utils;
using DM2ContentIndexingMsg;

namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// sqlUserPrefs class has all the methods necessary to execute Read, Delete queries on DMUserPref
    /// </summary>
    sealed internal class sqlUserPrefs : sqlBase
    {
        internal sqlUserPrefs()
        {
        }

        /// <summary>
        /// Copies from v each column named in dmUserPref.Columns whose value is non-null; a null
        /// value in v leaves that column unset on this instance.
        /// </summary>
        internal sqlUserPrefs(dbBase v)
        {
            string[] sArr = System.Enum.GetNames(typeof(dmUserPref.Columns));
            string columnName;

            foreach (string s in sArr)
            {
                columnName = s;
                if (v[columnName] != null)
                    this[columnName] = v[columnName];
            }
        }

        /// <summary>
        /// Delete method will delete the user preference of the user from DMUserPref table.
        /// Uses StoreProcedure sp_dm2_PruneUserPref.
        /// </summary>
        /// <param name="userPrefName">Name of the user preference</param>
        /// <param name="userGUID">User ID</param>
        /// <returns>True if the execution of the SQL Stored Procedure is successful otherwise false.</returns>
        internal bool Delete(string userPrefName, string userGUID)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // Null arguments become empty strings, so the procedure receives an empty string
            // rather than a null parameter value.
            if (userPrefName == null) userPrefName = "";
            if (userGUID == null) userGUID = "";

            logger.DebugLvl("sqlUserPrefs::Delete", 5, "Received Parameters: userPrefName[{0}], userGUID[{1}]", userPrefName, userGUID);

            // Any exception from building or running the command is logged and turned into a false
            // result. The message and the inner exception's message are logged as errors, and the
            // stack traces only at debug level 3, so no exception reaches the caller.
            try
            {
                SqlCommand l_command = new SqlCommand("sp_dm2_PruneUserPref");
                l_command.CommandType = CommandType.StoredProcedure;
                l_command.Parameters.AddWithValue("@i_" + dmUserPref.Columns.UserGUID, userGUID);
                l_command.Parameters.AddWithValue("@i_" + dmUserPref.Columns.UserPrefName, userPrefName);

                doCommand(l_command, null);
            }
            catch (Exception e)
            {
                logger.Error("sqlUserPrefs::Delete", "Failed to execute the command [sp_dm2_PruneUserPref].");
                logger.Error("sqlUserPrefs::Delete", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                logger.DebugLvl("sqlUserPrefs::Delete", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlUserPrefs::Delete", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlUserPrefs::Delete", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Select method will select the user pref name and value as DataTable from DMUserPref.
        /// </summary>
        /// <param name="userGUID">User ID</param>
        /// <param name="viewId">Views to read the preferences of</param>
        /// <param name="preferenceList">Names of the preferences</param>
        /// <param name="siteMode">Site mode of the preferences</param>
        /// <param name="offset">Offset to the result set</param>
        /// <param name="limit">limit for the result set</param>
        /// <param name="orderByClause">sort by</param>
        /// <param name="totalCount">Total number of matching rows</param>
        /// <returns>DataTable containing User Pref Name and Value</returns>
        internal DataTable Select(string userGUID, string viewId, string preferenceList, string siteMode, int offset, int limit, string orderByClause, ref long totalCount)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // Only a null userGUID is actually changed here, since an empty string is already
            // string.Empty.
            if (string.IsNullOrEmpty(userGUID)) userGUID = string.Empty;

            // Negative values are clamped to zero, so offset -5 becomes 0. A limit of 0 is passed
            // through as is, unlike SelectSession, which substitutes 10.
            if (offset <= 0) offset = 0;
            if (limit <= 0)  limit = 0;
            // Both null and empty fall back to sorting by ViewName.
            if (string.IsNullOrEmpty(orderByClause)) orderByClause = @"ViewName";

            if (string.IsNullOrEmpty(preferenceList)) preferenceList = string.Empty;
            // A null site mode and the CONNECTOR mode are both sent as an empty string. viewId
            // gets no normalization and is passed as received.
            if (siteMode == null || siteMode.Equals(SiteMode.CONNECTOR.ToString())) siteMode = string.Empty;

            logger.DebugLvl("sqlUserPrefs::Select", 5, "Received Parameters: userGUID: [{3}],viewName : [{4}], Offset[{0}], Limit[{1}] ,OrderByClause [{2}], preferenceList : [{5}], siteMode: [{6}]", offset, limit, orderByClause, userGUID, viewId, preferenceList, siteMode);

            SqlCommand l_command = new SqlCommand("sp_dm2_GetUserPref");
            l_command.CommandType = CommandType.StoredProcedure;
            l_command.Parameters.AddWithValue("@i_UserGUID", userGUID);
            l_command.Parameters.AddWithValue("@i_ViewNames ", viewId);
            l_command.Parameters.AddWithValue("@i_PrefNames", preferenceList);
            l_command.Parameters.AddWithValue("@i_SiteMode ", siteMode);
            l_command.Parameters.AddWithValue("@i_Offset", offset);
            l_command.Parameters.AddWithValue("@i_Limit", limit);
            l_command.Parameters.AddWithValue("@i_OrderByClause", orderByClause);
            // Registers @o_Count as a bigint output parameter. Its value is only filled in after
            // doSelectCommand has executed the procedure.
            SqlParameter outputIdTotalCount = l_command.Parameters.Add("@o_Count", SqlDbType.BigInt);
            outputIdTotalCount.Direction = ParameterDirection.Output;

            DataTable l_dt = doSelectCommand(l_command);

            // Copies the procedure's total row count into the caller's totalCount, which can be
            // larger than the number of rows returned for the requested page.
            if (outputIdTotalCount != null)
                totalCount = (Int64)outputIdTotalCount.Value;

           return l_dt;
        }

        /// <summary>
        /// Select method will select the session information of each user from the databse.
        /// </summary>
        /// <param name="offset">Offset to the result set</param>
        /// <param name="limit">limit for the result set</param>
        /// <param name="orderByClause">sort by</param>
        /// <returns>DataTable containing Username and Max(CreatedTime)</returns>
        internal DataTable SelectSession(int offset, int limit, string orderByClause, ref long totalCount)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            if (offset <= 0) offset = 0;
            // A zero or negative limit becomes 10, so limit -1 requests a page of 10 rows.
            if (limit <= 0) limit = 10;
            // Only null is replaced; an empty sort string is passed to the procedure unchanged.
            if (orderByClause == null) orderByClause = @"UserName";

            logger.DebugLvl("sqlUserPrefs::SelectSession", 5, "Received Parameters: Offset[{0}], Limit[{1}] ,OrderByClause [{2}]", offset, limit, orderByClause);

            SqlCommand l_command = new SqlCommand("sp_dm2_GetAllUserSession");
            l_command.CommandType = CommandType.StoredProcedure;
            l_command.Parameters.AddWithValue("@i_Offset", offset);
            l_command.Parameters.AddWithValue("@i_Limit", limit);
            l_command.Parameters.AddWithValue("@i_OrderByClause", orderByClause);
            SqlParameter outputIdTotalCount = l_command.Parameters.Add("@o_Count", SqlDbType.BigInt);
            outputIdTotalCount.Direction = ParameterDirection.Output;

            DataTable l_dt = doSelectCommand(l_command);

            if (outputIdTotalCount != null)
                totalCount = (Int64)outputIdTotalCount.Value;

            return l_dt;
        }

        /// <summary>
        /// Returns the effective value of one preference for a user and a view, or an empty string
        /// when the query yields no row or a null value.
        /// </summary>
        internal string Select(string userGUID, string viewName, string preferenceName)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            if (viewName == null) viewName = "";
            if (preferenceName == null) preferenceName = "";
            if (userGUID == null) userGUID = "";

            logger.DebugLvl("sqlUserPrefs::Select", 5, "Received Parameters: ViewName[{0}], PreferenceName[{1}], UserGUID [{2}]", viewName, preferenceName, userGUID);

            // Reads the global DEFAULT_Disable_End_User_Setting value. ISNULL maps a stored null
            // to FALSE, and doSafeSelect runs the statement without parameters.
            string separator = " ";
            string sqlDisableUserSetting = string.Join(separator,
                  "SELECT ISNULL(SettingValue, 'FALSE') AS SettingValue FROM DMSetting",
                  "WHERE SettingName = 'DEFAULT_Disable_End_User_Setting'");

            DataTable disableUserSettingsDt = doSafeSelect(sqlDisableUserSetting);

            // Starts from FALSE so that a missing setting row leaves end-user values enabled. The
            // first cell is upper-cased so a stored "false" still matches the literal 'FALSE' in
            // the query below.
            string disableUserSettingVal = "FALSE";
            if (disableUserSettingsDt != null && disableUserSettingsDt.Rows.Count > 0)
            {
                disableUserSettingVal = disableUserSettingsDt.Rows[0][0].ToString().ToUpper();
            }

            // D supplies the default from DMSearchCriteriaField rows with GroupId 9, so a
            // preference not found there yields no row at all. The CASE order decides the winner:
            // a user row flagged AdminFlag 1 wins outright, then a non-empty admin value for the
            // view, then a non-empty user value if end-user settings are not disabled, and
            // otherwise the default. Example: AdminFlag 0, admin value '', user value 'X' and
            // setting FALSE gives 'X', while the same data with setting TRUE gives the default.
            string executeText = string.Join(separator,
                    "SELECT ",
                    "(",
                    "CASE WHEN ISNULL(B.AdminFlag, 0) = 1 THEN UserPrefValue",
                    "WHEN ISNULL(A.PrefValue, '') <> '' THEN PrefValue",
                    "WHEN @disableUserSettingVal = 'FALSE' AND ISNULL(UserPrefValue, '') <> '' THEN UserPrefValue",
                    "ELSE D.DefaultPrefValue",
                    "END",
                    ") AS PreferenceValue",
                    "FROM",
                    "(SELECT FieldLabel as PreferenceName, InitialDefaultValue as DefaultPrefValue FROM DMSearchCriteriaField",
                    "WHERE GroupId = 9 AND FieldLabel = @preferenceName) as D",
                    "LEFT JOIN",
                    "(",
                    "SELECT PrefName, PrefValue FROM DMAdminPref WHERE PrefName = @preferenceName",
                    "AND ViewName in (SELECT Id FROM DMSearchView WHERE ViewName = @viewName)",
                    ") A ON D.PreferenceName = A.PrefName",
                    "LEFT JOIN",
                    "(",
                    "SELECT UserPrefName, UserPrefValue, AdminFlag FROM DMUserPref WHERE UserPrefName = @preferenceName",
                    "AND UserGUID = @userGUID",
                    "AND ViewId IN (SELECT Id FROM DMSearchView WHERE ViewName = @viewName)",
                    ") B ON D.PreferenceName = B.UserPrefName;"
            );

            SqlCommand l_command = new SqlCommand(executeText);
            l_command.CommandType = CommandType.Text;
            l_command.Parameters.AddWithValue("@viewName", viewName);
            l_command.Parameters.AddWithValue("@preferenceName", preferenceName);
            l_command.Parameters.AddWithValue("@userGUID", userGUID);
            l_command.Parameters.AddWithValue("@disableUserSettingVal", disableUserSettingVal);

            DataTable l_dt = doSelectCommand(l_command);


            // A flagged user row with a null value yields DBNull, which this check turns into an
            // empty string instead of converting it.
            if (l_dt != null && l_dt.Rows.Count > 0)
            {
                if (l_dt.Rows[0][0] != DBNull.Value)
                    return Convert.ToString(l_dt.Rows[0][0]);
            }

            return "";
        }

    }
}
