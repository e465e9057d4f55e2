/*
 * Serves restore-bin items. Most methods build a dmResultSet or sqlResultSet over this object and
 * return its answer unchanged. AddToRestoreBinBulk turns this object's own column values into one
 * delimited text line and hands it to a writer. The InsertBulk overloads then call the inherited
 * BulkInsert with a data file, filling defaults for any arguments they lack. The writer and the
 * delimiter are kept in fields that are set on first use.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using DM2WebLib;
using DM2WebLib.Utils;
using DM2WebDB.dmInterface;
using DM2WebDB.SQL2005;
using Microsoft.SqlServer.Server;

namespace DM2WebDB
{
	public class dmRestoreBinItem : dmResultSet, IdmContainerItem
	{
        /// <summary>
        /// Takes the writer passed to AddToRestoreBinBulk only while it is still null. Once set,
        /// writers passed in later calls on the same object are ignored.
        /// </summary>
        private TextFileWriter _txtWriterObj;
        /// <summary>
        /// Static, so every instance shares one delimiter. It is read from settings only until it
        /// holds a value.
        /// </summary>
        private static string separator;

        public dmRestoreBinItem() {}

        /// <summary>
        /// Copies each key of baseObj. Unlike dmQuery, no defaults are set first.
        /// </summary>
        public dmRestoreBinItem(dbBase baseObj)
        {
            foreach (string key in baseObj.dmKeys())
                this[key] = baseObj[key];
        }

        public static IdmContainerItem instance()
        {
            return new dmRestoreBinItem();
        }

        public DataTable GetResultSet(String restoreBinID, int startPageNumber, int itemsOnPage, int numPages, String orderByClause, bool fetchEmailsFlag, bool fetchFilesFlag) 
        {
            return new dmResultSet(this).GetResultSet(restoreBinID, startPageNumber, itemsOnPage, numPages, orderByClause, fetchEmailsFlag, fetchFilesFlag);
        }
       public DataTable GetResultSet(String restoreBinID, int offset, int limit, String orderByClause, bool fetchEmailsFlag, bool fetchFilesFlag)
        {
            return new dmResultSet(this).GetResultSet(restoreBinID, offset, limit, orderByClause, fetchEmailsFlag, fetchFilesFlag);
        }
        public bool GetResultSetWithGrouping( GetItems getItemsObj)
        {
            return new dmResultSet(this).GetResultSetWithGrouping( getItemsObj);
        }

        public DataTable GetPruneFileList(string filePathList)
        {
            // Builds dmResultSet with no base object, so none of this object's keys reach the
            // lookup.
            return new dmResultSet().GetPruneFileList(filePathList);
        }


        public DataTable Select(string resultSetItemList) 
        {
            return new dmResultSet(this).Select(resultSetItemList);
        }

        /// <summary>
        /// new hides the inherited member of the same name. A call made through a dmResultSet
        /// reference reaches the base version instead of this one.
        /// </summary>
        public new int GetRestoreBinItemCount(String restoreBinID, ERestoreStatus restoreStatus) 
        {
            return new dmResultSet(this).GetResultSetCount(restoreBinID, restoreStatus);
        }

        public new int GetRestoreBinItemCount(String restoreBinID, bool fetchEmailsFlag, bool fetchFilesFlag)
        {
            return new dmResultSet(this).GetResultSetCount(restoreBinID, fetchEmailsFlag, fetchFilesFlag);
        }

        public bool AddToRestoreBinBulk(String restoreBinID, String queryID,
                                       DbConnection conn, TextFileWriter txtWriterObj) 
        {
            if (_txtWriterObj == null)
                _txtWriterObj = txtWriterObj;
            dmResultSet rsObj = new dmResultSet(this);
            // Enum.GetNames lists names in the order of their values, which fixes the order of
            // fields in the line.
            string[] cols = Enum.GetNames(typeof(dmResultSet.Columns));
            int i = 0;
            StringBuilder sb = new StringBuilder();
            // Uses the DMBulkInsert_Delim setting when it is present, otherwise the fixed default.
            // Because the field is static, the first value found holds for the rest of the
            // process.
            if (separator == null)
                separator = new dmSetting(this).GetSetting("DMBulkInsert_Delim") == null ? "CV0X12" : new dmSetting(this).GetSetting("DMBulkInsert_Delim").ToString();
            foreach (string col in cols)
            {
                // Stops at DestinationPath, so that column and every one after it are left out of
                // the line. Example: with separator "|" and values x, y and a path for the last
                // included column, the line is "x|y|path".
                if (col.Equals("DestinationPath"))
                    break;
                // A null column is written as an empty field (Append adds nothing for null), so
                // the following fields keep their places.
                sb.Append(this[col]);
                // No delimiter follows OriginalFullPath, the last column before DestinationPath.
                if (!col.Equals("OriginalFullPath"))
                    sb.Append(separator);
                i++;
            }

            // Returns the writer's result for this single line.
            return _txtWriterObj.write(sb.ToString(), false, true);
        }


        public DataTable InsertBulk(String restoreBinID, String queryID, String userGUID,
                                       DbConnection conn, String fullPathFileName)  
        {
            // Overloads without isCompliancePolicy pass false for it.
            return BulkInsert(restoreBinID, queryID, userGUID, fullPathFileName, conn,false);
        }

        public DataTable InsertBulk(String restoreBinID, String queryID,
                                       DbConnection conn, String fullPathFileName)
        {
            // Overloads without userGUID pass null for it to BulkInsert.
            return BulkInsert(restoreBinID, queryID, null, fullPathFileName, conn,false);
        }
        
        public DataTable InsertBulk(String restoreBinID, String queryID,
                                       DbConnection conn, String fullPathFileName, bool isCompliancePolicy)
        {
            return BulkInsert(restoreBinID, queryID, null, fullPathFileName, conn, isCompliancePolicy);
        }

        public DataTable InsertBulk(String restoreBinID, String queryID, String userGUID,
                                       DbConnection conn, String fullPathFileName, bool isCompliancePolicy)
        {
            return BulkInsert(restoreBinID, queryID, userGUID, fullPathFileName, conn, isCompliancePolicy);
        }

        public DataTable InsertBulk(String restoreBinID, String queryID, String userGUID,
                                       DbConnection conn, String fullPathFileName, bool isCompliancePolicy, ref int totalRowsAffected)
        {
            // totalRowsAffected is passed through by ref so BulkInsert can set it.
            return BulkInsert(restoreBinID, queryID, userGUID, fullPathFileName, conn, isCompliancePolicy, ref totalRowsAffected);
        }


        public new bool UpdateRestoreStatus(int restoreJobID, ERestoreStatus oldRestoreStatus,
                                            ERestoreStatus newRestoreStatus) 
        {
            return new dmResultSet(this).UpdateRestoreStatus(restoreJobID, oldRestoreStatus, newRestoreStatus);
        }

        public new bool UpdateRestoreStatus(string resultSetId,ERestoreStatus newRestoreStatus)
        {
            return new dmResultSet(this).UpdateRestoreStatus(resultSetId, newRestoreStatus);    
        }

        public new bool UpdateRestoreJobID(string userGUID, string restoreBinName, int commCellNumber, long aFileID, long aFileOffset, int restoreJobID)
        {
            return new dmResultSet(this).UpdateRestoreJobID(userGUID, restoreBinName, commCellNumber, aFileID, aFileOffset, restoreJobID);
        }

        public DataTable SelectNonRestoredItemsByContainerId(string containerId)
        {
            // Defaults isCompliancePolicy to false.
            return SelectNonRestoredItemsByContainerId(containerId, false);
        }

        public DataTable SelectNonRestoredItemsByContainerId(string containerId, bool isCompliancePolicy)
        {
            // Goes straight to sqlResultSet rather than through dmResultSet, as do the two other
            // lookups below.
            return new sqlResultSet(this).SelectNonRestoredItemsByContainerId(containerId, isCompliancePolicy);
        }

        public bool deleteResultSetItemsBulk(String resultSetItemList, string containerID) 
        {
            // Both delete methods make the same call and differ only in the last argument: false
            // here for an item list, true in the ID-list variant below.
            return new dmResultSet(this).deleteResultSetItemsBulk(resultSetItemList, containerID, false);
        }

        public bool deleteResultSetItemsByIDBulk(string resultSetItemIDList, string containerID) 
        {
            return new dmResultSet(this).deleteResultSetItemsBulk(resultSetItemIDList, containerID, true);
        }

        public DataTable SelectNonRestoredItemsByResultSetItemsList(string resultSetItemList, string containerID)
        {
            return new sqlResultSet(this).SelectNonRestoredItemsByResultSetItemsList(resultSetItemList, containerID);
        }

        public DataTable BulkGetDestPathForItems(string dataFilePath, DbConnection conn)
        {
            return new sqlResultSet(this).BulkGetDestPathForItems(dataFilePath, conn);
        }
      
    }
}
