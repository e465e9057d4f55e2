/*
 * Keeps one saved search query as a keyed record. Each read and write goes to an sqlQuery built
 * over this object, except the audit call, which goes to csQuery. Construction sets a new QueryID
 * and timestamps, so a copy of another record keeps those values only when the source lacks those
 * keys. migrateQueries uses a blank instance to reach the store. It pages through legacy rows,
 * decodes each stored XML request, converts it, encodes the result and writes the new and old text
 * back. A row that cannot be converted is stored with its error text.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Data;

using DM2WebLib;
using DM2WebLib.Utils;
using DM2WebDB.dmInterface;
using DM2WebDB.SQL2005;
using DM2WebDB.DorneNia;

namespace DM2WebDB {
    public class dmQuery : dbBase, IdmQuery {
        /// <summary>
        /// Names double as record keys through ToString(). Values run from QueryID = 0 to
        /// IsLegacyQuery = 13 in declared order.
        /// </summary>
        public enum Columns : int {
            QueryID = 0,
            UserGUID,
            SessionID,
            QueryName,
            SearchTerms,
            Query,
            CreateTime,
            Attribute,
            Comments,
            CommentsTime,
            QuerySummary,
            DorneNiaContainerGuid,
            TotalHits,
            IsLegacyQuery
        }

        public enum PagingColumns: int {
            Offset = 0,
            Limit,
            OrderByClause,
            Count
        }

        /// <summary>
        /// Bit values that can be combined, e.g. UserSaved | MarkDeleted = 3. None = 0 is what
        /// IsQuerySaved and migrateQueries pass.
        /// </summary>
        public enum DMQueryAttributes : int {
            None = 0x00,
            UserSaved = 0x01,
            MarkDeleted = 0x02
        }

        public dmQuery() {
            // Every new object gets a fresh GUID in the default hyphenated form as its QueryID.
            this[Columns.QueryID.ToString()] = Guid.NewGuid().ToString();
            // "HH" is the 24-hour clock, so 13:05 is stored as "2024-01-01 13:05:00".
            this[Columns.CreateTime.ToString()] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Taken from a second DateTime.Now call, so it can differ from CreateTime by one
            // second when the clock ticks over between the two lines.
            this[Columns.CommentsTime.ToString()] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Starts as an empty string rather than an absent key.
            this[Columns.QuerySummary.ToString()] = "";
        }

        /// <summary>
        /// this() runs first, so the loop overwrites the generated QueryID and times with any the
        /// source holds. A source without a QueryID key keeps the new GUID.
        /// </summary>
        public dmQuery(dbBase baseObj) : this() {
            foreach (string key in baseObj.dmKeys())
                this[key] = baseObj[key];
        }

        public static IdmQuery instance() {
            return new dmQuery();
        }

        public static IdmQuery instance(dbBase baseObj) {
            return new dmQuery(baseObj);
        }

        public int getUserQueryCount(String userGUID){
            // Counts with the UserSaved bit only, passed as the integer 1.
            return new sqlQuery(this).getCount(userGUID, (int)DMQueryAttributes.UserSaved);
        }

        public bool IsQuerySaved(String userGUID, String queryName){
          
            // Looks up by user and name alone. Session, query ID and set ID go as empty strings,
            // and the attribute goes as None.
            DataTable dt = new sqlQuery(this).Select(userGUID, "", "", queryName, DMQueryAttributes.None, "");
            // A null table or null Rows gives false. One or more matching rows gives true.
            return (dt != null && dt.Rows != null && dt.Rows.Count > 0);
           
        }


        public DataTable Select(String userGUID, DMQueryAttributes attr, string dorneNiaContainerGuid) {
            return new sqlQuery(this).Select(userGUID, attr, dorneNiaContainerGuid);
        }

        public DataTable Select(String userGUID, DMQueryAttributes attr, string dorneNiaContainerGuid, int offset, int limit, bool? legacyQueryStatus, ref int totalCount) {
            return new sqlQuery(this).Select(userGUID, attr, dorneNiaContainerGuid, offset, limit, legacyQueryStatus, ref totalCount);
        }

        public DataTable Select(String userGUID, String sessionID, String queryID, DMQueryAttributes attr) {
            return new sqlQuery(this).Select(userGUID, sessionID, queryID, "", attr, "");
        }

        public DataTable Select(String userGUID, String queryName, DMQueryAttributes attr, String querySetID) {
            return new sqlQuery(this).Select(userGUID, "", "", queryName, attr, querySetID);
        }

        public bool Update(String queryID, String newQueryName, String comments, String QuerySummary, DMQueryAttributes attr) {
            // Always passes true as the last argument, whereas UpdateAttribute forwards the
            // caller's setOrClear.
            return new sqlQuery(this).Update(queryID, newQueryName, comments, QuerySummary, attr, true);
        }


        public bool UpdateAttribute(String queryID, DMQueryAttributes attr, bool setOrClear) {
            // Name, comments and summary go as null, so this call carries only the attribute and
            // the set-or-clear flag.
            return new sqlQuery(this).Update(queryID, null, null, null, attr, setOrClear);
        }

        public bool Insert(DbConnection conn) {
            sqlQuery sqlQueryObj = new sqlQuery(this);
            return sqlQueryObj.Insert(conn);
        }

        public bool Delete(DbConnection conn) {
            sqlQuery sqlQueryObj = new sqlQuery(this);
            return sqlQueryObj.Delete(conn);
        }

        public bool AuditSearchQuery(String userGUID, String searchQuery) 
        {
            return new csQuery(this).AuditSearchQuery(userGUID, searchQuery);
        }

        public bool UpdateQueryHits(String queryId, long hits) 
        {
            return new sqlQuery(this).UpdateHits(queryId, hits);
        }

        public bool UpdateSetForUserQueries(String querySetID, String userGuid)
        {
            return new sqlQuery(this).UpdateSetForUserQueries(querySetID, userGuid);
        }

        public bool UpdateQuery(string queryId, string queryXml, string legacyQuery, string failureReason)
        {
            return new sqlQuery(this).UpdateQuery(queryId, queryXml, legacyQuery, failureReason);
        }

        /// <summary>
        /// Rewrites every legacy query in the new request format and keeps the old text. It returns
        /// Failure if any single query fails, but still goes on with the rest until a pass writes
        /// none of its queries.
        /// </summary>
        public ProcessExitCode migrateQueries()
        {
            // A blank instance with its own new QueryID, used only to reach sqlQuery. The IDs of
            // the rows being migrated come from the table.
            dmQuery newdmQueryObj = new dmQuery();

            DataTable queries = null;
            int startPageNo = 0;
            ProcessExitCode exitCode = ProcessExitCode.Success;
            bool progressed;

            // Page 0 of 10 is read again on every pass. Each update, whether success or failure,
            // takes the row out of the legacy filter (true); a row whose write fails stays legacy,
            // so a pass that takes no row out ends the loop instead of reading the same page again.
            do
            {
                progressed = false;
                int rowCount = 0;
                // Offset 0, limit 10, legacy flag true, empty user and container, attribute None.
                // rowCount receives a count through ref.
                queries = newdmQueryObj.Select("", DMQueryAttributes.None, "", startPageNo, 10, true, ref rowCount);
                int totalQueriesCount = queries != null ? queries.Rows.Count : 0;
                if (totalQueriesCount > 0)
                    LogUtil.getLogger().DebugLvl("dmQuery.migrateQueries", 2, @"Retreived #{0} legacy queries from DMQuery.", totalQueriesCount);
                else
                    LogUtil.getLogger().DebugLvl("dmQuery.migrateQueries", 2, "No legacy queries found from DMQuery.", totalQueriesCount);

                if (queries != null && queries.Rows.Count > 0)
                {
                    for (int i = 0; i < queries.Rows.Count; i++)
                    {
                        string queryString = string.Empty;
                        string queryId = string.Empty;
                        string legacyQuery = string.Empty;
                        try
                        {
                            // The stored query text is XML, which is decoded into a SearchRequest
                            // below.
                            queryString = queries.Rows[i][Columns.Query.ToString()].ToString();
                            queryId = queries.Rows[i][Columns.QueryID.ToString()].ToString();
                            // Saved before queryString is replaced by the new XML, so both the
                            // success write and the catch can still send the original text.
                            legacyQuery = queryString;

                            DM2ContentIndexingMsg.SearchRequest searchRequestObj = new DM2ContentIndexingMsg.SearchRequest();
                            searchRequestObj = (DM2ContentIndexingMsg.SearchRequest)XmlManagedMsg.XMLDecoder.ReadXml(queryString, searchRequestObj);

                            LogUtil.getLogger().DebugLvl("dmQuery.migrateQueries", 4, @"Attempting Migrating Query for QueryId = [{0}].", queryId);

                            SearchRequestConverter converter = new SearchRequestConverter(searchRequestObj);
                            var newSearchRequestObj = converter.getNewRequest();

                            queryString = XMLHelper.encode(newSearchRequestObj);

                            // Writes the converted XML as the query, the original text as the
                            // legacy copy, and an empty failure reason.
                            if (newdmQueryObj.UpdateQuery(queryId, queryString, legacyQuery, string.Empty))
                            {
                                progressed = true;
                                LogUtil.getLogger().DebugLvl("dmQuery.migrateQueries", 4, @"Migrating Query for QueryId = [{0}] is successful.", queryId);
                            }
                            else
                            {
                                exitCode = ProcessExitCode.Failed;
                                LogUtil.getLogger().DebugLvl("dmQuery.migrateQueries", 4, @"Updating Migrated Query for QueryId = [{0}] has failed", queryId);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any throw from decoding, converting or encoding lands here. queryId
                            // may still be empty if reading the row itself threw.
                            exitCode = ProcessExitCode.Failed;
                            LogUtil.getLogger().DebugLvl("dmQuery.migrateQueries", 4, @"Migrating Query for QueryId = [{0}] has failed", queryId);
                            LogUtil.getLogger().logException("dmQuery.migrateQueries", ex);
                            try
                            {
                                // Writes the original text back as the query, with an empty legacy
                                // copy and the exception message as the reason. UpdateQuery sits
                                // left of ||, so it runs even when progressed is already true.
                                progressed = newdmQueryObj.UpdateQuery(queryId, legacyQuery, string.Empty, ex.Message) || progressed;
                            }
                            catch (Exception exc)
                            {
                                // A failure of this write is only logged, so the rest of the page
                                // is still tried.
                                LogUtil.getLogger().logException("dmQuery.migrateQueries.catch", exc);
                            }
                        }
                    }
                }
            } while (progressed && queries != null && queries.Rows != null && queries.Rows.Count > 0);
            // Example: 25 legacy rows that all convert give passes of 10, 10 and 5 rows, then an
            // empty page ends the loop with Success. One bad row turns the result to Failed while
            // the others still migrate.
            return exitCode;
        }
    }
    
}
