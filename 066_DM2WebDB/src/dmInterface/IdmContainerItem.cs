#region

using System;
using System.Data;
using System.IO;
using System.Data.Common;

#endregion

namespace DM2WebDB.dmInterface
{
    /// <summary>
    /// Data access for items inside review-set containers: bulk loads, counts, paging and pruning.
    /// </summary>
    public interface IdmContainerItem
    {
        #region Methods

        /// <summary>
        /// Moves the resultset data from the dmResultSet table to dmContainerItem table
        /// </summary>
        /// <param name="restoreBinID">The resultset whose data needs to be moved</param>
        /// <param name="queryID">Query ID is a non-gui parameter required to identify the 
        /// exact query having this resultset. Commonly used across different table to identify results for that query</param>
        /// <param name="userGUID">Used to indentify the query for that user, since all entities need to be identified with user</param>
        /// <param name="conn">Connection object for this action : Reference purpose only</param>
        /// <param name="fullPathFileName">Metabase filename of the process metadata file.
        /// Path of the file has to be readable by the SQL Server account and running the particular ODBC connection</param>
        /// <returns></returns>
        DataTable InsertBulk(string restoreBinID, string queryID, string userGUID, DbConnection conn, string fullPathFileName);
        DataTable InsertBulk(string restoreBinID, string queryID, string userGUID, DbConnection conn, string fullPathFileName,bool isCompliancePolicy);
        /// <summary>
        /// The ref parameter gets back the number of rows the load touched.
        /// </summary>
        DataTable InsertBulk(string restoreBinID, string queryID, string userGUID, DbConnection conn, string fullPathFileName,bool isCompliancePolicy, ref int totalRowsAffected);
        /// <summary>
        /// Returns the number of items in the resultset,
        /// which have been identified by the CI as deleted/modified,
        /// thus leaving behind a data stub.
        /// </summary>
        /// <param name="restoreBinID">ContainerID identifying the resultset in which these items live</param>
        /// <param name="restoreStatus">Status of the items to filter out</param>
        /// <returns>Integer value</returns>
        int GetRestoreBinItemCount(string restoreBinID, dmResultSet.ERestoreStatus restoreStatus);
        /// <summary>
        /// Counts split by whether email items, file items or both are included.
        /// </summary>
        int GetRestoreBinItemCount(string restoreBinID, bool fetchEmailsFlag, bool fetchFilesFlag);

        /// <summary>
        /// Used by GetResultSet() to return items for a particular containerID. This calls
        /// a sproc to return the items in the requsted order. It also constructs a 
        /// hashtable of all the emails in this resultset and returns that too.
        /// </summary>
        /// <param name="restoreBinID">ContainerID identifying the resultset</param>
        /// <param name="startPageNumber">First fetched record</param>
        /// <param name="itemsOnPage">Desired rows after startpageNumber</param>
        /// <param name="numPages">Number of rows to fetch.</param>
        /// <param name="orderByClause">The order of fetch</param>
        /// <returns>Resultset of items</returns>
        DataTable GetResultSet(string restoreBinID, int startPageNumber, int itemsOnPage,
            int numPages, string orderByClause, bool fetchEmails, bool fetchFiles);
        /// <summary>
        /// Offset and limit paging, as an alternative to the page-number overload above.
        /// </summary>
        DataTable GetResultSet(string restoreBinID, int offset, int limit, string orderByClause, bool fetchEmailsFlag, bool fetchFilesFlag);
        /// <summary>
        /// Code flow calls this function to return items for a particular containerID. After
        /// preparing the containeritems by calling sproc, it calls GetResultSet to return
        /// them.
        /// </summary>
        /// <param name="getItemsObj">Object encapsulating the request paramaters</param>
        /// <returns>Boolean status to indicate success or failure</returns>
        bool GetResultSetWithGrouping(dmResultSet.GetItems getItemsObj);
        
        /// <summary>
        /// This function is used by the Restore Review UI (UpdateWSUI::process_ResultSetInfo)
        /// </summary>
        /// <param name="containerId"></param>
        /// <returns></returns>
        DataTable SelectNonRestoredItemsByContainerId(string containerId);

        /// <summary>
        /// The item list is one delimited or XML string, handled in a single call rather than one
        /// call per item.
        /// </summary>
        bool deleteResultSetItemsBulk(string resultSetItemList, string containerID);

        bool deleteResultSetItemsByIDBulk(string resultSetItemIDList, string containerID);

        DataTable GetPruneFileList(string filePathList);
        /// <summary>
        /// nHrs is an age window in hours.
        /// </summary>
        DataTable GetPruneForRecallFramework( int nHrs);
        bool PruneReviewSets( string containerguidList);
        bool PruneItemsSyncWithIndex();
        /// <summary>
        /// outputMessage carries back text describing the prune result.
        /// </summary>
        bool PruneOrphanReviewSetsAndResultItems(string containerGuidList, ref string outputMessage);

        #endregion
    }
}
