#region

using System;
using System.Data;
using System.IO;
using System.Data.Common;
using CVGuiMsg;

#endregion

namespace DM2WebDB.dmInterface
{
    /// <summary>
    /// Data access for items scheduled into a legal hold backup and for pruning them.
    /// </summary>
    public interface IdmLegalHoldItemsToBackup
    {
        #region Methods

        /// <summary>
        /// Links the liveCopyIndexables and the compliance policy associated with the items
        /// </summary>
        /// <param name="backupItemsList">Items to be linked</param>
        /// <param name="filePath">Path of the data file holding the items</param>
        /// <returns>Boolean status of the operation</returns>
        bool BulkInsertLegalHoldItemsToBackup(LegalHoldItemsToBackup backupItemsList, string filePath);

        /// <summary>
        /// Gets the list of items that have been marked (as opposed to physically deleted) as 
        /// part of pruning process
        /// </summary>
        /// <returns>Marked items in tha backup set</returns>
        DataTable GetLegalHoldItemsList(string CompPolicyID, int startPageNumber, int itemsOnPage, int numPages, string orderByClause, string backupStatus, bool fetchEmails, bool fetchFiles);
        /// <summary>
        /// Offset and limit paging, the same as the page-number overload above it.
        /// </summary>
        DataTable GetLegalHoldItemsList(string CompPolicyID, int offset, int limit, string orderByClause, string backupStatus, bool fetchEmails, bool fetchFiles);

        /// <summary>
        /// Counts the rows in the tables
        /// </summary>
        /// <param name="CompPolicyID"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        int GetLegalHoldItemsCount(string CompPolicyID, string status, bool fetchEmails, bool fetchFiles);

        /// <summary>
        /// Gets the total size of the items that have been published as part of the legal hold backup
        /// </summary>
        /// <param name="CompPolicyID"></param>
        /// <param name="backupStatus"></param>
        /// <returns></returns>
        double GetLegalHoldItemsSize(string CompPolicyID, string backupStatus);

        /// <summary>
        /// Called by support code to get an ordered list of items
        /// </summary>
        /// <param name="getItemsObj">Object encapsulating the request paramaters</param>
        /// <returns>Boolean status to indicate success or failure</returns>
        bool GetLegalHoldItemsWithGrouping(dmResultSet.GetItems getItemsObj);

        /// <summary>
        /// Marks items that have had their data stubs deleted, and logically removes them from the most
        /// active backup set.
        /// </summary>
        /// <param name="compPolicyId">Handle to the current backup set</param>
        /// <param name="jobId">Handle to the pruning job issuing this request</param>
        /// <returns>Boolean status of this operation</returns>
        bool PruneLegalHoldItemsToBackup(string compPolicyId, int jobId);
        #endregion
    }
}
