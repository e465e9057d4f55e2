using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// Hands tables of changed items to the search-indexing procedures as table-valued parameters.
    /// </summary>
    class sqlItemsToSyncWithIndexing : sqlBase
    {
        /// <summary>
        /// constructor
        /// </summary>
        internal sqlItemsToSyncWithIndexing()
        { 
        
        }

        /// <summary>
        /// inserts list of items to be indexed in database
        /// </summary>
        /// <param name="tblItems">array list of items</param>
        /// <returns>false on error, else true</returns>
        internal bool AddItemsToSyncWithIndexing(DataTable tblItems)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            bool ret = false;
            try
            {
                // A null or empty table gives false, not true, because the procedure is never
                // called.
                if ((tblItems != null) && (tblItems.Rows.Count > 0))
                {
                    // Only rows with SyncStatus 1 or 2 are kept; the filter throws if the table
                    // has no SyncStatus column.
                    DataView view = new DataView(tblItems, "SyncStatus IN (1, 2)", "", DataViewRowState.CurrentRows);                    
                    ed.DebugLvl("sqlArchiveFile::AddItemsToSyncWithIndexing()", 1, "Going to post data to DMItemsToSyncWithIndexing for #{0} number of items", view.Count);

                    // if the datatable having data, but all items values filtered out by dataview.means all items are not eligible for sync with indexing.
                    // In this case, there is no need to call sp with empty table.
                    if (view.Count == 0)
                        return true;

                    // only need to pass on sync statuses on 1 and 2, i.e. added and updated.
                    string sSQL = "sp_dm2_AddItemsToSyncWithIndexing";
                    SqlCommand cmd = new SqlCommand(sSQL);
                    cmd.CommandType = CommandType.StoredProcedure;
                    // view.ToTable() copies only the filtered rows; its columns must match the
                    // DMItemsToSyncWithIndexingTypeV2 table type.
                    SqlParameter param = cmd.Parameters.AddWithValue("@ItemsToSync", view.ToTable());
                    param.SqlDbType = SqlDbType.Structured;
                    param.TypeName = "DMItemsToSyncWithIndexingTypeV2";
                    // This uses the doCommand overload that takes no connection, and its result
                    // becomes the return value.
                    ret = doCommand(cmd);
                }
            }
            catch (Exception ex)
            {
                ed.logException("sqlArchiveFile::AddItemsToSyncWithIndexing()", ex);
            }
            return (ret);
        }


        /// <summary>
        /// submits list of 'DMItemsInsert'  to check if we should index
        /// </summary>
        /// <param name="tblItems">arraylist of 'DMItemsInsert' needs filtering in case if we need to index </param>
        /// <returns>list of items to be indexed or null on error</returns>
        internal DataTable DetermineItemsToSyncWithIndexing(DataTable tblItems)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            try
            {
                // A null or empty input returns null, the same as an error, so callers cannot tell
                // the two apart.
                if ((tblItems != null) && (tblItems.Rows.Count > 0))
                {
                    string sSQL = "sp_dm2_GetItemsToSyncWithIndexing";
                    SqlCommand cmd = new SqlCommand(sSQL);
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The whole table is sent unfiltered, unlike AddItemsToSyncWithIndexing.
                    SqlParameter param = cmd.Parameters.AddWithValue("@ItemsToSync", tblItems);
                    param.SqlDbType = SqlDbType.Structured;
                    param.TypeName = "DMItemsToSyncWithIndexingTypeV2";
                    return (doSelectCommand(cmd));
                }
            }
            catch (Exception ex)
            {
                ed.logException("sqlArchiveFile::DetermineItemsToSyncWithIndexing()", ex);
            }
            return (null);
        }
    }
}
