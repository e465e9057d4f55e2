/*
 * Passes a DataTable of items to a new parameterless sqlItemsToSyncWithIndexing, either to store
 * it or to get back the table that DetermineItemsToSyncWithIndexing returns. Values held by this
 * object are never read by either call.
 */
using DM2WebDB.SQL2005;
using DM2WebLib;
using System.Data;

//synchornization methods are supplied to synchronize paths(GUIDs particularly) that are possibly erroed
//while fetch path from Filer
namespace DM2WebDB
{
    public class dmItemsToSyncWithIndexing : dbBase
    {
        public enum Columns
        {
            aFileID,
            aFileOffset,
            CommCellNumber,
            SyncStatus,
            OriginalFullPath,
            IndexGUID,
            idxAFileId,
            idxaFileOffset,
            idxCommCellNumber,
            ResultSetID
        }

        public bool AddItemsToSyncWithIndexing(DataTable tblItems)
        {
            sqlItemsToSyncWithIndexing dmdb = new sqlItemsToSyncWithIndexing();
            return dmdb.AddItemsToSyncWithIndexing(tblItems);
        }

        public DataTable DetermineItemsToSync(DataTable tblItems)
        {
            sqlItemsToSyncWithIndexing dmdb = new sqlItemsToSyncWithIndexing();
            return dmdb.DetermineItemsToSyncWithIndexing(tblItems);
        }
    }
}
