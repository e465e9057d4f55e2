/*
 * Wraps SQL Server access for saved query records: each method builds a SqlCommand, either a
 * stored procedure or parameterised text, and passes it to the inherited doCommand or
 * doSelectCommand helpers. Field values live in the inherited indexer, keyed by the names of
 * dmQuery.Columns. The clone constructor, Insert and Delete read and write that shared state,
 * while the Update, Select and count methods work only from their arguments. Many parameter names
 * are built as "@i_" plus an enum member name, so renaming a member changes the name sent to the
 * database. Update, UpdateHits, Insert and Delete catch and log exceptions and return false, the
 * paged Select logs and returns null, and the other methods have no catch of their own.
 */
namespace DM2WebDB.SQL2005
{
    using DM2WebLib;
    using DM2WebLib.Utils;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;

    internal sealed class sqlQuery : sqlBase
    {
        #region Constructors
        
        internal sqlQuery() : base() { }

        //cloneConstructor
        internal sqlQuery(dbBase src)
            : base()
        {
            //add all
            string[] keys = Enum.GetNames(typeof(dmQuery.Columns));
            // Only keys named in dmQuery.Columns are copied; any other fields held by src are not
            // carried over.
            foreach (string key in keys)
            {
                // Null values are skipped, so a field that is null in src is not assigned in this
                // copy.
                if (src[key] != null)
                    this[key] = src[key];
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sends all values in one call to sp_dm2_UpdateQuery. attr travels as its integer value
        /// and setOrClear as 1 for true or 0 for false; how the two are combined is left to the
        /// procedure.
        /// </summary>
        internal bool Update(string queryId, string newQueryName, string comments, string QuerySummary, dmQuery.DMQueryAttributes attr, bool setOrClear)
        {
            EvDebugDM2Wrapper dbg = LogUtil.getLogger();

            // A null or empty id is rejected before anything is logged or sent to the database.
            if (queryId == null || queryId.Length < 1)
                return false;

            // Null text arguments become empty strings, so every parameter added below carries a
            // non-null value.
            if (newQueryName == null)
                newQueryName = "";
            if (comments == null)
                comments = "";
            if (QuerySummary == null)
                QuerySummary = "";

            dbg.DebugLvl("sqlQuery::Update", 5, "Received Parameters: queryId[{0}], newQueryName[{1}], comments[{2}], attr[{3}], setOrClear[{4}]",
                queryId, newQueryName, comments, (int)attr, setOrClear);

            try
            {
                SqlCommand command = new SqlCommand("sp_dm2_UpdateQuery");
                command.CommandType = CommandType.StoredProcedure;
                // The parameter name comes from the enum member, for example "@i_QueryID", and
                // must match the procedure's parameter name.
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.QueryID, queryId);
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.QueryName, newQueryName);
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.Comments, comments);
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.QuerySummary, QuerySummary);
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.Attribute, (int)attr);
                command.Parameters.AddWithValue("@i_SetOrClear", setOrClear ? 1 : 0);
                // The helper's return value is not examined here, so the true at the end only
                // means that no exception reached this method.
                doCommand(command);
            }
            catch (Exception ex)
            {
                dbg.Error("sqlQuery::Update", "Failed to execute the command [sp_dm2_UpdateQuery].");
                dbg.Error("sqlQuery::Update", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                dbg.DebugLvl("sqlQuery::Update", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    dbg.Error("sqlQuery::Update", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    dbg.DebugLvl("sqlQuery::Update", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overwrites TotalHits with the given absolute value rather than adding to it. For
        /// example, hits = 10 leaves TotalHits at 10 whatever it held before.
        /// </summary>
        internal bool UpdateHits(string queryId, long hits)
        {
            EvDebugDM2Wrapper dbg = LogUtil.getLogger();

            if (queryId == null || queryId.Length < 1)
                return false;
            
            dbg.DebugLvl("sqlQuery::Update", 5, "Received Parameters: queryId[{0}], hits[{1}]", queryId, hits);

            // Declared outside the try block so that the catch block can log the statement text.
            string sSQL = String.Empty;
            try
            {
                sSQL = "UPDATE DMQuery SET TotalHits = @i_TotalHits WHERE QueryId = @i_QueryID";

                SqlCommand command = new SqlCommand(sSQL);
                command.CommandType = CommandType.Text;
                // The member names QueryID and TotalHits produce "@i_QueryID" and "@i_TotalHits",
                // which must match the placeholders in sSQL. Renaming either member breaks the
                // binding, and the method then returns false.
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.QueryID.ToString(), queryId);
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.TotalHits.ToString(), hits);
                doCommand(command);
            }
            catch (Exception ex)
            {
                dbg.Error("sqlQuery::Update", "Failed to execute the SQL: [{0}].", sSQL);
                dbg.Error("sqlQuery::Update", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                dbg.DebugLvl("sqlQuery::Update", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    dbg.Error("sqlQuery::Update", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    dbg.DebugLvl("sqlQuery::Update", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on the connection the caller supplies, so the insert uses whatever that connection
        /// already has open.
        /// </summary>
        internal bool Insert(DbConnection conn)
        {
            EvDebugDM2Wrapper dbg = LogUtil.getLogger();
            try
            {
                SqlCommand command = new SqlCommand("sp_dm2_AddQuery");
                command.CommandType = CommandType.StoredProcedure;

                foreach (string name in Enum.GetNames(typeof(dmQuery.Columns)) )
                {
                    // Only fields that are set become parameters. A null field is left out, so the
                    // procedure needs a default for it; otherwise SQL Server rejects the call and
                    // Insert returns false.
                    if (this[name] != null)
                        command.Parameters.AddWithValue("@i_" + name, this[name]);
                }

                doCommand(command, conn);
            }
            catch (Exception ex)
            {
                dbg.Error("sqlQuery::Insert", "Failed to execute the command [sp_dm2_AddQuery].");
                dbg.Error("sqlQuery::Insert", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                dbg.DebugLvl("sqlQuery::Insert", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    dbg.Error("sqlQuery::Insert", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    dbg.DebugLvl("sqlQuery::Insert", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the query whose id is held in this instance's QueryID field rather than one
        /// passed in, so that field must be set before the call.
        /// </summary>
        internal bool Delete(DbConnection conn)
        {
            EvDebugDM2Wrapper dbg = LogUtil.getLogger();

            dbg.DebugLvl("sqlQuery::Delete", 5, "Received Parameters: QueryId[{0}]", this[dmQuery.Columns.QueryID.ToString()]);

            try
            {
                SqlCommand command = new SqlCommand("sp_dm2_PruneQuery");
                command.CommandType = CommandType.StoredProcedure;
                // The value goes through unchanged, with no null or empty check like the one in
                // Update.
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.QueryID, this[dmQuery.Columns.QueryID.ToString()]);

                doCommand(command, conn);
            }
            catch (Exception ex)
            {
                dbg.Error("sqlQuery::Delete", "Failed to execute the command [sp_dm2_PruneQuery].");
                dbg.Error("sqlQuery::Delete", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                dbg.DebugLvl("sqlQuery::Delete", 3, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    dbg.Error("sqlQuery::Delete", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    dbg.DebugLvl("sqlQuery::Delete", 3, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts a user's rows that have exactly this Attribute value. There is no try/catch, so
        /// an exception from the select reaches the caller.
        /// </summary>
        internal int getCount(string userGUID, int attribute)
        {
            EvDebugDM2Wrapper dbg = LogUtil.getLogger();
            int noQueries = 0;

            // A null user is sent as the empty string, so it counts rows whose UserGUID is '' and
            // not rows where it is NULL.
            if (userGUID == null)
                userGUID = "";
            dbg.DebugLvl("sqlQuery::getCount", 5, "Received Parameters: userGUID[{0}]", userGUID);
            string sSQL = "SELECT Count(*) FROM DMQUERY WHERE UserGUID = @UserGUID AND Attribute = @attribute";

            SqlCommand command = new SqlCommand(sSQL);            
            command.CommandType = CommandType.Text;
            command.Parameters.AddWithValue("@UserGUID", userGUID);
            command.Parameters.AddWithValue("@attribute", attribute);
            
            DataTable dt = doSelectCommand(command);
            if (dt != null && dt.Rows.Count > 0)
            {
                Object count = dt.Rows[0][0];
                // The scalar is converted to text and parsed. A null table, no rows, or text that
                // fails to parse all leave the result at 0, because TryParse writes 0 on failure.
                // For example, a count of 7 becomes "7" and then 7.
                Int32.TryParse(Convert.ToString(count), out noQueries);
            }

            return noQueries;

        }

        /// <summary>
        /// Looks up rows through sp_dm2_GetQuery. Every filter is always sent, with nulls turned
        /// into empty strings, and there is no exception handling, so failures propagate to the
        /// caller.
        /// </summary>
        internal DataTable Select(string userGUID, string sessionID, string queryID, string queryName, dmQuery.DMQueryAttributes attr, string querySetID)
        {
            EvDebugDM2Wrapper dbg = LogUtil.getLogger();            
            if (userGUID == null)
                userGUID = "";
            if (sessionID == null)
                sessionID = "";
            if (queryID == null)
                queryID = "";
            if (queryName == null)
                queryName = "";
            if (querySetID == null)
                querySetID = "";

            dbg.DebugLvl("sqlQuery::Select", 5, "Received Parameters: userGUID[{0}], sessionID[{1}], queryID[{2}], queryName[{3}], attr[{4}], querySetID[{5}]",
                userGUID, sessionID, queryID, queryName, (int)attr, querySetID);

            SqlCommand command = new SqlCommand("sp_dm2_GetQuery");            
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@i_UserGUID", userGUID);
            command.Parameters.AddWithValue("@i_SessionID", sessionID);
            command.Parameters.AddWithValue("@i_QueryID", queryID);
            command.Parameters.AddWithValue("@i_QueryName", queryName);
            command.Parameters.AddWithValue("@i_Attribute", (int)attr);
            // querySetID is the value the procedure receives as @i_DorneNiaContainerGuid.
            command.Parameters.AddWithValue("@i_DorneNiaContainerGuid", querySetID);

            return doSelectCommand(command);
        }

        /// <summary>
        /// This is the unpaged form. It passes -1 for both pageIndex and pageSize and a null legacy
        /// filter, which is sent as -1, and it discards the total count.
        /// </summary>
        internal DataTable Select(string userGUID, dmQuery.DMQueryAttributes attr, string dorneNiaContainerGuid)
        {
            int count = 0;
            return Select(userGUID, attr, dorneNiaContainerGuid, -1, -1, null, ref count);
            
        }

        /// <summary>
        /// A paged lookup: pageIndex and pageSize become the Offset and Limit parameters.
        /// totalCount is only written after the command has run without throwing.
        /// </summary>
        internal DataTable Select(string userGUID, dmQuery.DMQueryAttributes attr, string dorneNiaContainerGuid, int pageIndex, int pageSize, bool? legacyQueryStatus, ref int totalCount)
        {
            EvDebugDM2Wrapper dbg = LogUtil.getLogger();            
            if (userGUID == null)
                userGUID = "";
            if (dorneNiaContainerGuid == null)
                dorneNiaContainerGuid = "";

            dbg.DebugLvl("sqlQuery::Select", 5, "Received Parameters: userGUID[{0}], attribute [{1}]dorneNiaContainerGuid[{2}]",
                userGUID, (int)attr, dorneNiaContainerGuid);

            try
            {
                SqlCommand command = new SqlCommand("sp_dm2_GetQueries");
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.UserGUID, userGUID);
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.Attribute, (int)attr);
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.DorneNiaContainerGuid, dorneNiaContainerGuid);
                command.Parameters.AddWithValue("@i_" + dmQuery.PagingColumns.Offset, pageIndex);
                command.Parameters.AddWithValue("@i_" + dmQuery.PagingColumns.Limit, pageSize);
                // This is a three-state filter: true becomes 1, false becomes 0, and no value
                // becomes -1.
                command.Parameters.AddWithValue("@i_" + dmQuery.Columns.IsLegacyQuery, legacyQueryStatus.HasValue ? (legacyQueryStatus.Value ? 1 : 0) : -1);
                command.Parameters.AddWithValue("@i_" + dmQuery.PagingColumns.OrderByClause, ""); //empty, SP will take default order

                // The output parameter @o_Count starts at 0 and carries back the total count the
                // procedure reports.
                SqlParameter returnParameter = new SqlParameter("@o_" + dmQuery.PagingColumns.Count, SqlDbType.Int);
                returnParameter.Value = 0;
                returnParameter.Direction = ParameterDirection.Output;
                command.Parameters.Add(returnParameter);

                var queries = doSelectCommand(command);
                // This is read only after the command has run, because that is when an output
                // parameter receives its value. If an exception occurs earlier, totalCount keeps
                // the caller's value.
                totalCount = Convert.ToInt32(returnParameter.Value);
                dbg.DebugLvl("sqlQuery::Select", 5, "Total count:" + totalCount);

                return queries;
            }
            catch (Exception ex)
            {
                LogCommandError("sp_dm2_GetQueries", ex, dbg, "sqlQuery::Select");
            }

            // Reached only after an exception has been logged in the catch block.
            return null;
        }

        /// <summary>
        /// Rewrites the stored query text, its legacy form and the upgrade failure reason in one
        /// statement. The arguments are not null-checked or normalised, unlike in Update, and the
        /// result is whatever doCommand returns.
        /// </summary>
        internal bool UpdateQuery(string queryId, string queryXml, string legacyQuery, string failureReason)
        {
            EvDebugDM2Wrapper dbg = LogUtil.getLogger();

            dbg.DebugLvl("sqlQuery::UpdateQuery", 5, "Received Parameters: queryId[{0}], queryXml [{1}], legacyQuery[{2}], failureReason [{3}]", queryId, queryXml, legacyQuery, failureReason);

            string sSQL = "UPDATE DMQuery SET Query = @queryXml, LegacyQuery = @legacyQuery , UpgradeFailReason = @failureReason " + 
                            " WHERE QueryID = @queryId ";

            SqlCommand command = new SqlCommand(sSQL);
            command.CommandType = CommandType.Text;
            command.Parameters.AddWithValue("@queryXml", queryXml);
            command.Parameters.AddWithValue("@legacyQuery", legacyQuery);
            command.Parameters.AddWithValue("@failureReason", failureReason);
            command.Parameters.AddWithValue("@queryId", queryId);
            
            return doCommand(command);

        }

        internal bool UpdateSetForUserQueries(string querySetID, string userGuid)
        {
            EvDebugDM2Wrapper dbg = LogUtil.getLogger();

            dbg.DebugLvl("sqlQuery::UpdateSetForUserQueries", 5, "Received Parameters: querySetID[{0}], userGuid [{1}]", querySetID, userGuid);

            // Only rows whose container is NULL or '' are changed, so queries already assigned to
            // a set keep their set. A second call with a different set id touches only rows that
            // are still unassigned.
            string sSQL = "UPDATE DMQuery SET DorneNiaContainerGuid = @querySetID WHERE UserGUID = @userGuid AND ISNULL(DorneNiaContainerGuid, '') = ''";

            // CommandType is left at its default, Text, which is what this plain statement needs.
            SqlCommand command = new SqlCommand(sSQL);
            command.Parameters.AddWithValue("@querySetID", querySetID);
            command.Parameters.AddWithValue("@userGuid", userGuid);

            return doCommand(command);
        }

        #endregion
    }
}
