/*
 * Declares query lookups by user, name, session or container with attribute filters, plus insert,
 * delete and per-user counting.
 */
#region

using System.Data;
using System.Data.Common;

#endregion

namespace DM2WebDB.dmInterface
{
    public interface IdmQuery
    {
        #region Methods

        DataTable Select(string userGUID, string queryName, dmQuery.DMQueryAttributes attr, string querySetID);

        DataTable Select(string userGUID, dmQuery.DMQueryAttributes attr,
            string dorneNiaContainerGuid);

        /// <summary>
        /// This overload pages with offset and limit, returns the full count through ref
        /// totalCount, and accepts null for legacyQueryStatus.
        /// </summary>
        DataTable Select(string userGUID, dmQuery.DMQueryAttributes attr,
            string dorneNiaContainerGuid, int offset, int limit, bool? legacyQueryStatus, ref int totalCount);

        DataTable Select(string userGUID, string sessionID, string queryID, dmQuery.DMQueryAttributes attr);

        bool Delete(DbConnection conn);

        bool Insert(DbConnection conn);

        int getUserQueryCount(string userGUID);

        #endregion
    }
}
