/*
 * Holds one result-set record in dbBase's string indexer, keyed by the names of the Columns enum,
 * and hands every database operation to a new SQL2005.sqlResultSet created for that call. Most
 * instance methods give the helper this record, while the static methods and several instance ones
 * use the helper's parameterless constructor or its static members, so this record's field values
 * don't reach those calls. The nested GetItems class carries the settings for a grouped item
 * fetch. It serialises them to XML with GetXMLString and turns grouping XML assigned to its o_
 * properties into GroupItem lists. SetTagIdConditionClause turns TagID filter conditions into SQL
 * fragments stored on a GetItems object, so it has to run before GetXMLString for those fragments
 * to appear in the XML.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB
{
    /// <summary>
    /// Each wrapper method below creates its own helper object, so no helper state carries over
    /// from one call to the next; only the values held in this record are shared between them.
    /// </summary>
    public class dmResultSet : dbBase
    {
        #region Internal methods

        #region Constructors
        /// <summary>
        /// A new record gets a fresh ResultSetID, sets CreateTime and RestoreTime to the current
        /// local time and clears OrigResultSetID.
        /// </summary>
        internal dmResultSet():base()
        {
            this[Columns.ResultSetID.ToString()] = Guid.NewGuid();//Update resultset id
            // DateTime.Now is read separately for CreateTime and RestoreTime, so the two values
            // can differ by a tick or so and are not guaranteed to be equal.
            this[Columns.CreateTime.ToString()] = DateTime.Now;
            this[Columns.RestoreTime.ToString()] = DateTime.Now;
            this[Columns.OrigResultSetID.ToString()] = null;
        }

        //Clone constructor
        internal dmResultSet(dbBase v)
        {
            // Copying is driven by the Columns names, so any value v holds under a name outside
            // that enum is not copied, and adding a member to Columns adds it to the copy.
            String[] names = Enum.GetNames(typeof(Columns));
            foreach(String columnName in names)
            {
                // Names whose value in v is null are skipped, so nothing at all is written for
                // them instead of an explicit null.
                if(v[columnName]!=null)
                    this[columnName] = v[columnName];
            }
        }

        #endregion

        /// <summary>
        /// Page-based overload: the start page, items per page and page count are forwarded as
        /// given, unlike the offset/limit overload below.
        /// </summary>
        internal DataTable GetResultSet(String containerID, int startPageNumber, int itemsOnPage, int numPages, String orderByClause, bool fetchEmailsFlag, bool fetchFilesFlag)
        {
            return new SQL2005.sqlResultSet(this).GetResultSet(containerID, startPageNumber, itemsOnPage, numPages, orderByClause, fetchEmailsFlag, fetchFilesFlag);
        }

        /// <summary>
        /// Offset/limit overload of the fetch above; it returns whatever DataTable the helper
        /// produces for this record.
        /// </summary>
        internal DataTable GetResultSet(String containerID, int offset, int limit, String orderByClause, bool fetchEmailsFlag, bool fetchFilesFlag)
        {
            return new SQL2005.sqlResultSet(this).GetResultSet(containerID, offset, limit, orderByClause, fetchEmailsFlag, fetchFilesFlag);
        }

        /// <summary>
        /// The GetItems object is passed by reference, so anything the helper writes into its o_
        /// fields or resultItemsTable is visible to the caller after the bool result comes back.
        /// </summary>
        public bool GetResultSetWithGrouping(GetItems getItemsObj)
        {
            return new SQL2005.sqlResultSet(this).GetResultSetWithGrouping(getItemsObj);
        }

        internal DataTable Select(String resultSetItemList)
        {
            return new SQL2005.sqlResultSet(this).Select(resultSetItemList);
        }

        /// <summary>
        /// Shortcut that passes false for the compliance-policy flag.
        /// </summary>
        internal DataTable SelectNonRestoredItemsByContainerId(String containerId)
        {
            return SelectNonRestoredItemsByContainerId(containerId, false);
        }

        //for Compliance Policy
        internal DataTable SelectNonRestoredItemsByContainerId(String containerId, bool isCmpliancePolicy)
        {
            return new SQL2005.sqlResultSet(this).SelectNonRestoredItemsByContainerId(containerId, isCmpliancePolicy);
        }

        internal DataTable SelectNonRestoredItemsByResultSetItemsList(String resultSetItemList, string containerID)
        {
            return new SQL2005.sqlResultSet(this).SelectNonRestoredItemsByResultSetItemsList (resultSetItemList, containerID);
        }
                
        /// <summary>
        /// isItemIDList defaults to false; the call goes to the helper's deleteResultSetBulk, whose
        /// name differs from this wrapper's.
        /// </summary>
        internal bool deleteResultSetItemsBulk(string resultSetItemList, string containerID, bool isItemIDList = false)
        {
            return new SQL2005.sqlResultSet(this).deleteResultSetBulk(resultSetItemList, containerID, isItemIDList);
        }

        /// <summary>
        /// Counts by restore status; ERestoreStatus.ANY has the value -1, separate from every real
        /// status.
        /// </summary>
        internal int GetResultSetCount(String containerID, ERestoreStatus restoreStatus)
        {
            return new SQL2005.sqlResultSet(this).GetResultSetCount(containerID, restoreStatus);
        }

        /// <summary>
        /// Counts by item kind, using the same email/file flags as the fetch overloads.
        /// </summary>
        internal int GetResultSetCount(String containerID, bool fetchEmailsFlag, bool fetchFilesFlag)
        {
            return new SQL2005.sqlResultSet(this).GetResultSetCount(containerID, fetchEmailsFlag, fetchFilesFlag);
        }

        /// <summary>
        /// Shortest overload: passes a null userGUID and false for the compliance-policy flag.
        /// </summary>
        internal DataTable BulkInsert(String containerID, String queryID, String dataFilePath, System.Data.Common.DbConnection conn)
        {
            return BulkInsert(containerID, queryID, null, dataFilePath, conn, false);
        }

        internal DataTable BulkInsert(String containerID, String queryID, String userGUID, String dataFilePath, System.Data.Common.DbConnection conn)
        {
            return BulkInsert(containerID, queryID, userGUID, dataFilePath, conn, false);
        }

        /// <summary>
        /// Supplies a local counter for callers that don't need the affected-row total, so whatever
        /// the helper reports through it is discarded.
        /// </summary>
        internal DataTable BulkInsert(String containerID, String queryID, String userGUID, String dataFilePath, System.Data.Common.DbConnection conn, bool isCompPolicy)
        {
            int RowsAffected = 0;
            return BulkInsert(containerID, queryID, userGUID, dataFilePath, conn, isCompPolicy, ref RowsAffected);
        }

        /// <summary>
        /// Full overload; totalRowsAffected is a ref argument, so any value the helper writes into
        /// it reaches the caller's variable.
        /// </summary>
        internal DataTable BulkInsert(String containerID, String queryID, String userGUID, String dataFilePath, System.Data.Common.DbConnection conn, bool isCompPolicy, ref int totalRowsAffected)
        {
            SQL2005.sqlResultSet resultSet = new SQL2005.sqlResultSet(this);
            return resultSet.BulkInsert(containerID, queryID, userGUID, dataFilePath, conn, isCompPolicy, ref totalRowsAffected);
        }

        /// <summary>
        /// Targets rows by restore job ID plus their current status, unlike the overload below,
        /// which targets a single result set ID.
        /// </summary>
        internal bool UpdateRestoreStatus(int restoreJobID, ERestoreStatus oldRestoreStatus, ERestoreStatus newRestoreStatus)
        {
            return new SQL2005.sqlResultSet(this).UpdateRestoreStatus(restoreJobID, oldRestoreStatus, newRestoreStatus);
        }

        internal bool UpdateRestoreStatus(String resultSetId, ERestoreStatus newRestoreStatus)
        {
            return new SQL2005.sqlResultSet(this).UpdateRestoreStatus(resultSetId, newRestoreStatus);
        }

        /// <summary>
        /// The commcell number, archive file ID and offset are forwarded together with the user and
        /// container so the helper can find the rows to tag with restoreJobID.
        /// </summary>
        internal bool UpdateRestoreJobID(String userGUID, String containerName, int commCellNumber, long aFileID, long aFileOffset, int restoreJobID)
        {
            return new SQL2005.sqlResultSet(this).UpdateRestoreJobID(userGUID, containerName, commCellNumber, aFileID, aFileOffset, restoreJobID);
        }

        /// <summary>
        /// Static pass-through to a static helper member; no dmResultSet record is involved.
        /// </summary>
        public static DM2ContentIndexingDataContract.GResultItems GetResultItemDetail(DM2ContentIndexingDataContract.GetResultItemsMetaDataReq request)
        {
            return SQL2005.sqlResultSet.GetResultItemDetail(request);
        }

        public static DM2ContentIndexingMsg.GetFilterContainerItemResp GetFilteredResultItemDetail(DM2ContentIndexingMsg.GetFilteredResultItemsMetaDataReq request)
        {
            return SQL2005.sqlResultSet.GetFilteredResultItemDetail(request);
        }

        /// <summary>
        /// documentID defaults to an empty string; destPath is passed by ref so a path found by the
        /// helper can be returned through it.
        /// </summary>
        public static bool GetDestinationPath(string resultSetId, ref string destPath, string documentID = "")
        {
            return new SQL2005.sqlResultSet().GetDestinationPath(resultSetId, ref destPath, documentID);
        }
        /// <summary>
        /// The caller's dictionary object itself is passed, so entries the helper adds or changes
        /// are visible to the caller after the call.
        /// </summary>
        public static bool GetInfoFromDMResultSet(String commcellId, String aFileId, String aFileOffset, String containerId, System.Collections.Generic.Dictionary<String, String> values)
        {
            return new SQL2005.sqlResultSet().GetInfoFromDMResultSet(commcellId, aFileId, aFileOffset, containerId, values);
        }

        public static String InsertRetrieveRequestInfo(DM2ContentIndexingDataContract.GResultItem item, int attribute, String containerGUID, string restoreUserGuid, string restoreTime)
        {
            return new SQL2005.sqlResultSet().InsertRetrieveRequestInfo(item, attribute, containerGUID, restoreUserGuid, restoreTime);
        }

        /// <summary>
        /// Same as the overload above, with string.Empty given as the restore time.
        /// </summary>
        public static String InsertRetrieveRequestInfo(DM2ContentIndexingDataContract.GResultItem item, int attribute, String containerGUID, string restoreUserGuid)
        {
            return new SQL2005.sqlResultSet().InsertRetrieveRequestInfo(item, attribute, containerGUID, restoreUserGuid, string.Empty);
        }


        /// <summary>
        /// Uses the parameterless helper, so this record's own values are not passed; everything
        /// comes from resultSetIdList.
        /// </summary>
        public DataTable getResultSetInfo(string resultSetIdList)
        {
            return new SQL2005.sqlResultSet().getResultSetInfo(resultSetIdList);
        }

        public bool UpdateERMStatusBulk(string dataFilePath)
        {
            return new SQL2005.sqlResultSet().UpdateERMStatusBulk(dataFilePath);
        }

        public DataTable getResultItemNotInReviewSet(string iXml, string reviewSetList)
        {
            return new SQL2005.sqlResultSet().getResultItemNotInReviewSet(iXml, reviewSetList);

        }

        /// <summary>
        /// stIndex and endIndex bound the rows requested; getResultSetCountInfoForContainerId below
        /// gives the total to page against.
        /// </summary>
        public DataTable getResultSetInfoForContainerId(string containerId, long stIndex, long endIndex)
        {
            return new SQL2005.sqlResultSet().getResultSetInfoForContainerId(containerId, stIndex, endIndex);
        }

        public long getResultSetCountInfoForContainerId(String containerId)
        {
            return new SQL2005.sqlResultSet().getResultSetCountInfoForContainerId(containerId);
        }

        /// <summary>
        /// Static paging pair: stOffset and endOffset select a slice, and GetFilePathsCount gives
        /// the total to page over.
        /// </summary>
        public static DataTable GetFilePaths(long stOffset, long endOffset)
        {
            return SQL2005.sqlResultSet.GetFilePaths(stOffset, endOffset);
        }

        public static long GetFilePathsCount()
        {
            return SQL2005.sqlResultSet.GetFilePathsCount();
        }

        /// <summary>
        /// Takes only the restore job ID; no status values are passed in.
        /// </summary>
        public bool ResetRestoreJobIDAndRestoreStatus(Int32 restoreJobId)
        {
            return new SQL2005.sqlResultSet().ResetRestoreJobIDAndRestoreStatus (restoreJobId);
        }


        public DataTable GetPruneFileList(string filePathList)
        {
            return new SQL2005.sqlResultSet().GetPruneFileList(filePathList);
        }


        /// <summary>
        /// nHrs is forwarded unchanged as the only input to the recall prune query.
        /// </summary>
        public DataTable GetPruneForRecallFramework(int nHrs)
        {
            return new SQL2005.sqlResultSet().GetPruneForRecallFramework(nHrs);
        }

        public bool PruneReviewSets(string containerguidList)
        {
            return new SQL2005.sqlResultSet().PruneReviewSets(containerguidList);
        }


        public bool PruneItemsSyncWithIndex()
        {
            return new SQL2005.sqlResultSet().PruneItemsSyncWithIndex();
        }

        /// <summary>
        /// Static; the caller's DataTable is handed over as is.
        /// </summary>
        public static bool SyncTurboResults(DataTable tblItems)
        {
            return new SQL2005.sqlResultSet().SyncTurboResults(tblItems);
        }

        /// <summary>
        /// outputMessage is passed by ref so the helper can return a text message along with the
        /// bool result.
        /// </summary>
        public bool PruneOrphanReviewSetsAndResultItems(string containerGuidList, ref string outputMessage)
        {
            return new SQL2005.sqlResultSet().PruneOrphanReviewSetsAndResultItems(containerGuidList, ref outputMessage);
        }
        #endregion

        #region Enums
        /// <summary>
        /// Names of the container-item columns; member names are the contract here, so renaming one
        /// changes the name it produces through ToString().
        /// </summary>
        public enum DMContainerItem
        {
            ContainerID,
            QueryID,
            ResultSetID,
            CreateTime,
            Attribute,
            UserGUID
        }

        public enum ResultSetBulkStatusColumns
        {
            serialNumber,
            ResultSetId,
            CommCellNumber,
            aFileId,
            aFileOffSet,
            restoreStatus,
            ContainerList,
            TagGUIDList
        }

        /// <summary>
        /// Member names are used as indexer keys by both constructors through ToString() and
        /// Enum.GetNames, so renaming a member changes the key it reads and writes.
        /// </summary>
        public enum Columns
        {
            ResultSetID,
            CommCellNumber,
            aFileID,
            aFileOffset,
            aFileLength,
            AppType,
            FileSizeKB,
            ModifiedTime,
            JobId,
            ResultSet,
            OriginalFullPath,
            DestinationPath,
            CreateTime,
            RestoreUserGUID,
            RestoreCommCellNumber,
            RestoreJobID,
            RestoreStatus,
            RestoreTime,
            Attribute,
            PruneRequestTime,
            PruneUpdateTime,
            PruneStatus,
            OrigResultSetID,
            UserComments,
            ItemAttribute,
            TagGUIDList,
            FileName,
            documentID,
            ClientID,
            ERMStatus,
            OwnerField,
            FromField,
            FolderPath,
            ItemAdded,
            IndexGUID,
            ID,
            ContainerItemID,
            xmlData,
            ResultItemID,
            Restored
        }

        /// <summary>
        /// Each member is a separate bit, so filters can be combined with |; for example
        /// FilterHasComment | FilterContentType gives 0x0009.
        /// </summary>
        public enum ResultSetFilterFlags
        {
            FilterHasComment = 0x0001,
            FilterHasNoComment = 0x0002,
            FilterCommentContains = 0x0004,
            FilterContentType = 0x00008,
            FilterAttachmentOrFileType = 0x0010,
            FilterModifiedAgeOlderThan = 0x0020,
            FilterModofoedAgeNewerThan = 0x0040,
            FilterRSItemsNewerThan = 0x0080,
            FilterRSItemsShowHideLHItems = 0x0100,
            FilterRSItemsShowHideTags = 0x0200
        }

        /// <summary>
        /// Only ANY has an explicit value; the rest count up from 0 (Not_submitted = 0 through
        /// ARCFILE_INPROG = 10), so inserting a member shifts the values of all the members after
        /// it.
        /// </summary>
        public enum ERestoreStatus
        {
            ANY = -1,
            Not_submitted,
            Submitted_for_viewing,
            Ready_to_be_viewed,
            Submitted_for_Restore,
            Restore_completed,
            Failed,
            Suspended,
            Killed,
            Ready_to_submit,
            UI_RESTORE,
            ARCFILE_INPROG
        }

        public enum ERMStatus
        {
            ERM_Success = 8,
            ERM_Failed  = 9
        }

        public enum UpdateJobStatusSPColumn
        {
            i_RestoreJobID,
            i_OldRestoreStatus,
            i_RestoreStatus,
            i_IsJM,
            i_ResultSetID
        }

        /// <summary>
        /// TagID is matched against incoming filter column names without regard to case in
        /// SetTagIdConditionClause.
        /// </summary>
        public enum GroupAndFilterColumns
        {
            RestoreStatus,
            TagID,
            OwnerField,
            FolderPath
        }

        public enum MetaDataColumns
        {
            Comment
        }

        #endregion

        #region GetItems
        /// <summary>
        /// Settings for a grouped fetch: which container and context, filters, and paging for both
        /// the grouping query and the item list, plus o_ members for counts, grouping lists and a
        /// result table.
        /// </summary>
        public class GetItems
        {
            public enum GetItemContext
            {
                ReviewSet,
                LegalHold
            }
            
            public enum GroupingTableColumn
            {
                value,
                countVal
            }
            /// <summary>
            /// Paging and clause settings for the grouping query; a new instance has empty clauses,
            /// zero page size and start index, and both fetch flags true.
            /// </summary>
            public class Grouping
            {
                public String groupByClause;
                public String orderByClause;
                public int pageSize;
                public int startIndex;
                public bool fetchEmails = true;
                public bool fetchFiles = true;
                
                public Grouping()
                {
                    orderByClause = groupByClause = string.Empty;
                    pageSize = startIndex = 0;
                    fetchEmails = fetchEmails = true;
                }
            }

            /// <summary>
            /// Paging for the item list; a new instance orders by "modifiedTime desc", uses zero
            /// paging and fetches both emails and files.
            /// </summary>
            public class ResultItems
            {
                public String orderByClause;
                public int pageSize;
                public int startIndex;
                public bool fetchEmails;
                public bool fetchFiles;

                public ResultItems()
                {
                    orderByClause = "modifiedTime desc";
                    pageSize = startIndex = 0;
                    fetchEmails = fetchFiles = true;
                }
            }

            private string p_backupStatus;
            /// <summary>
            /// Reading backupStatus normalises it and stores the normalised value back. In
            /// ReviewSet context it is always empty. Otherwise any value other than the exact
            /// strings for ALL or FAILED, including null or empty, becomes the SUCCESS string; for
            /// example, with context LegalHold and "pending" set, it reads back as "SUCCESS". The
            /// comparison is case-sensitive.
            /// </summary>
            public string backupStatus {
                get 
                {
                    if (context == GetItemContext.ReviewSet)
                        p_backupStatus = string.Empty;
                    else if(string.IsNullOrEmpty(p_backupStatus) || (!p_backupStatus.Equals(dmLegalHoldItemsToBackup.LegalHoldItems_BackupStatus.ALL.ToString()) && !p_backupStatus.Equals(dmLegalHoldItemsToBackup.LegalHoldItems_BackupStatus.FAILED.ToString())))
                        p_backupStatus = dmLegalHoldItemsToBackup.LegalHoldItems_BackupStatus.SUCCESS.ToString();
                    return p_backupStatus; 
                }
                // The setter stores the raw value; normalisation happens only when the property is
                // read.
                set 
                {
                    p_backupStatus = value;
                }
            }
            public long o_resultItemsCount;
            public long o_groupingCount;
            private string p_localGroupingXml;
            /// <summary>
            /// Assigning non-empty XML also parses it into o_localGroupingList; assigning null or
            /// empty changes only the stored string and leaves the earlier list in place.
            /// </summary>
            public string o_localGroupingXml
            {
                get { return p_localGroupingXml; }
                set
                {
                    p_localGroupingXml = value;
                    if (!String.IsNullOrEmpty(value))
                    {
                        o_localGroupingList = GetGroupingList(value);
                    }
                }
            }

            private string p_groupingXml;
            /// <summary>
            /// Same pattern as o_localGroupingXml: non-empty XML is parsed into o_groupingList, and
            /// empty XML keeps the previous list.
            /// </summary>
            public string o_groupingXml
            {
                get { return p_groupingXml; }
                set
                {
                    p_groupingXml = value;
                    if (!String.IsNullOrEmpty(value))
                    {
                        o_groupingList = GetGroupingList(value);
                    }
                }
            }

            private List<DM2ContentIndexingDataContract.GroupItem> p_groupingList;
            /// <summary>
            /// The getter creates an empty list when the field is null, so it never returns null,
            /// even after null has been assigned.
            /// </summary>
            public List<DM2ContentIndexingDataContract.GroupItem> o_groupingList
            {
                get 
                {
                    if (p_groupingList == null)
                        p_groupingList = new List<DM2ContentIndexingDataContract.GroupItem>();
                    return p_groupingList;
                }
                set { p_groupingList = value; }
            }

            private List<DM2ContentIndexingDataContract.GroupItem> p_localGroupingList;
            /// <summary>
            /// Lazily created like o_groupingList, so readers can enumerate it without a null
            /// check.
            /// </summary>
            public List<DM2ContentIndexingDataContract.GroupItem> o_localGroupingList
            {
                get
                {
                    if (p_localGroupingList == null)
                        p_localGroupingList = new List<DM2ContentIndexingDataContract.GroupItem>();
                    return p_localGroupingList;
                }
                set { p_localGroupingList = value; }
            }

            public GetItemContext context;
            public string containerId;
            public bool ignoreResultItems;
            public bool ignoreGrouping;
            public string whereCondition;
            
            public bool forRestore;
            public string allUserTagIdList;
            public string tagsWhereClause;
            public string tagsWhereClauseForGrouping;

            public Grouping groupFilter;
            public ResultItems resultItems;
            public DataTable resultItemsTable;

            /// <summary>
            /// Sets backupStatus through its setter; with the default ReviewSet context it then
            /// reads back as empty.
            /// </summary>
            public GetItems()
            {
                context = GetItemContext.ReviewSet;
                containerId = string.Empty;
                ignoreResultItems = false;
                ignoreGrouping = false;
                whereCondition = string.Empty;
                backupStatus = string.Empty;

                groupFilter = new Grouping();
                resultItems = new ResultItems();
                o_resultItemsCount = 0;
                o_groupingCount = 0;
                resultItemsTable = new DataTable();
            }

            /// <summary>
            /// Builds one GetItems element with nested Grouping and ResultItems elements. Null
            /// strings become empty attributes and bools become 1 or 0; for example, containerId
            /// "C1" with the defaults gives containerId="C1" ignoreResultItems="0"
            /// ignoreGrouping="0" backupStatus="". backupStatus is read through its getter, so the
            /// normalised value is written. The tag clauses are written under the attribute names
            /// tagIdWhereClause and tagIdWhereClauseForGrouping, not the field names.
            /// </summary>
            public string GetXMLString()
            {
                string methodName = "GetItems:GetXMLString";
                try
                {
                    System.Xml.Linq.XElement groupingElem = new System.Xml.Linq.XElement("Grouping",
                            new System.Xml.Linq.XAttribute("groupByClause", (groupFilter.groupByClause == null ? String.Empty : groupFilter.groupByClause)),
                            new System.Xml.Linq.XAttribute("orderByClause", (groupFilter.orderByClause == null ? String.Empty : groupFilter.orderByClause)),
                            new System.Xml.Linq.XAttribute("pageSize", (groupFilter.pageSize)),
                            new System.Xml.Linq.XAttribute("startIndex", (groupFilter.startIndex)),
                            new System.Xml.Linq.XAttribute("fetchEmails", (groupFilter.fetchEmails == true ? 1 : 0)),
                            new System.Xml.Linq.XAttribute("fetchFiles", (groupFilter.fetchFiles == true ? 1 : 0)));
                    System.Xml.Linq.XElement resultItemsElem = new System.Xml.Linq.XElement("ResultItems",
                            new System.Xml.Linq.XAttribute("orderByClause", (resultItems.orderByClause == null ? String.Empty : resultItems.orderByClause)),
                            new System.Xml.Linq.XAttribute("pageSize", (resultItems.pageSize)),
                            new System.Xml.Linq.XAttribute("startIndex", (resultItems.startIndex)),
                            new System.Xml.Linq.XAttribute("fetchEmails", (resultItems.fetchEmails == true ? 1 : 0)),
                            new System.Xml.Linq.XAttribute("fetchFiles", (resultItems.fetchFiles == true ? 1 : 0)));

                    return new System.Xml.Linq.XElement("GetItems",
                            new System.Xml.Linq.XAttribute("containerId", (containerId == null ? String.Empty : containerId)),
                            new System.Xml.Linq.XAttribute("ignoreResultItems", (ignoreResultItems == true ? 1 : 0)),
                            new System.Xml.Linq.XAttribute("ignoreGrouping", (ignoreGrouping == true ? 1 : 0)),
                            new System.Xml.Linq.XAttribute("whereCondition", (whereCondition == null ? String.Empty : whereCondition)),
                            new System.Xml.Linq.XAttribute("backupStatus", (backupStatus == null ? String.Empty : backupStatus)),
                            new System.Xml.Linq.XAttribute("forRestore", (forRestore == true ? 1 : 0)),
                            new System.Xml.Linq.XAttribute("allUserTagIdList", (allUserTagIdList == null ? String.Empty : allUserTagIdList)),
                            new System.Xml.Linq.XAttribute("tagIdWhereClause", (tagsWhereClause == null ? String.Empty : tagsWhereClause)),
                            new System.Xml.Linq.XAttribute("tagIdWhereClauseForGrouping", (tagsWhereClauseForGrouping == null ? String.Empty : tagsWhereClauseForGrouping)),
                            groupingElem,
                            resultItemsElem).ToString();
                }
                catch (Exception e)
                {
                    // Any exception, such as a null groupFilter or resultItems, is logged, and an
                    // empty string is returned instead of being thrown.
                    LogUtil.getLogger().logException(methodName, e);
                    return string.Empty;
                }
            }

            /// <summary>
            /// Expects a root GetItems_Grouping element with Items children that carry value and
            /// countVal attributes. A missing countVal counts as 0, and items whose value is
            /// missing or empty are dropped. For example, items with value "Inbox" countVal "12"
            /// and value "" countVal "3" give one GroupItem (Inbox, 12). A differently named root,
            /// or XML that fails to parse, gives an empty list; parse errors are logged.
            /// </summary>
            private List<DM2ContentIndexingDataContract.GroupItem> GetGroupingList(string responseXml)
            {
                EvDebugDM2Wrapper logger = LogUtil.getLogger();
                List<DM2ContentIndexingDataContract.GroupItem> out_grpItemList = new List<DM2ContentIndexingDataContract.GroupItem>();
                try
                {
                    if (!String.IsNullOrEmpty(responseXml))
                    {
                        System.Xml.Linq.XElement grpElement = System.Xml.Linq.XDocument.Parse(responseXml).Element("GetItems_Grouping");
                        if (grpElement != null)
                        {
                            IEnumerable<DM2ContentIndexingDataContract.GroupItem> grpEnum = grpElement.Elements("Items")
                                .Select(e => new { e, objCnt = e.Attribute(GroupingTableColumn.countVal.ToString()) != null ? e.Attribute(GroupingTableColumn.countVal.ToString()).Value : "0" })
                                .Select(e => new { e, objVal = e.e.Attribute(GroupingTableColumn.value.ToString()) != null ? e.e.Attribute(GroupingTableColumn.value.ToString()).Value : String.Empty })
                                .Where(e => !String.IsNullOrEmpty(e.objVal))
                                .Select(e => new DM2ContentIndexingDataContract.GroupItem { count = this.TryParse(e.e.objCnt), columnValue = e.objVal });
                            // The query is lazy, so Count() and ToList() each evaluate it over the
                            // parsed elements.
                            if (grpEnum != null && grpEnum.Count() > 0)
                            {
                                out_grpItemList = grpEnum.ToList();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.logException("dmResultSet::GetGroupingList", ex);
                }
                return out_grpItemList;
            }

            /// <summary>
            /// Returns 0 when the text is null, is not a whole number or overflows a long, so a bad
            /// countVal becomes a count of zero instead of an exception.
            /// </summary>
            private long TryParse(string val)
            {
                long out_int = 0;
                return (long.TryParse(val, out out_int) ? out_int : 0);
            }
        }
        #endregion

        /// <summary>
        /// Collects tag IDs from every TagID condition in the filter, removes duplicates, doubles
        /// single quotes, and builds two SQL fragments from the result. tagsWhereClause is always
        /// assigned, and is empty when no IDs were found or an exception occurred.
        /// tagsWhereClauseForGrouping is assigned only when IDs exist, so otherwise it keeps its
        /// earlier value. A null filter ends in the catch block, while a null getItemObj throws at
        /// the final assignment, which sits outside the try.
        /// </summary>
        public static void SetTagIdConditionClause(DM2ContentIndexingDataContract.AdvancedFilter filter, GetItems getItemObj)
        {
            string methodName = "dmResultSet.CreateTagIdConditionClause";
            string out_tagIdWhereCond = string.Empty;
            string allTagsWhereCond = string.Empty;
            try
            {
                List<string> tagIdList;
                List<DM2ContentIndexingDataContract.FilterCondition> whereClauses = filter.whereClauses;
                DM2ContentIndexingDataContract.FilterCondition tempCond = new DM2ContentIndexingDataContract.FilterCondition();
                tempCond.values = new List<string>();
                LogUtil.getLogger().DebugLvl(methodName, 3, "Processing tag id where clauses in request");
                if (whereClauses != null)
                {
                    foreach (DM2ContentIndexingDataContract.FilterCondition item in whereClauses)
                    {
                        if (String.Equals(item.columnName, dmResultSet.GroupAndFilterColumns.TagID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A condition with no values adds nothing; a null values list throws
                            // and is handled by the catch below.
                            if (item.values.Count > 0)
                            {
                                // With ignorePrecise set, only values[0] is used, as a pattern for
                                // TagNameUtil.findTags; any further values are ignored.
                                if (item.ignorePrecise)
                                {
                                    LogUtil.getLogger().DebugLvl(methodName, 4, "Found tag id where clause in request with like pattern: [{0}]", item.values[0]);
                                    tagIdList = TagNameUtil.findTags(item.values[0]);
                                    if (tagIdList != null && tagIdList.Count > 0)
                                    {
                                        tempCond.values.AddRange(tagIdList);
                                    }
                                    else
                                    {
                                        // When the pattern matches no tags, a freshly generated
                                        // GUID is added, so the tag condition is still emitted
                                        // with an ID just created here, instead of the tag filter
                                        // being dropped.
                                        tempCond.values.Add(Guid.NewGuid().ToString());
                                    }
                                }
                                else
                                {
                                    LogUtil.getLogger().DebugLvl(methodName, 4, "Found tag id where clause with exact match request for values: [{0}]", String.Join(",", item.values));
                                    // Exact matching adds every supplied value as it stands,
                                    // without checking it against known tags.
                                    tempCond.values.AddRange(item.values);
                                }
                            }
                        }
                    }
                }
                if (tempCond.values.Count > 0)
                {
                    // For example, the values "a", "b", "a" give "a;b", and "o'x" becomes "o''x",
                    // so each value stays inside the quoted literal below.
                    string tagListStr = String.Join(";", tempCond.values.Distinct()).Replace("'", "''");
                    // The joined list is passed as one quoted literal to dbo.splitStringToTable,
                    // and its rows are joined against the item's tags.
                    out_tagIdWhereCond = String.Format(" DMResultSet.ResultSetID IN ( SELECT DISTINCT ResultSetId FROM DMContainerItemStates S WITH(NOLOCK) JOIN DMContainerItemTags CT WITH(NOLOCK) ON S.AssignId = CT.AssignID AND S.Attribute & 4 = 0 JOIN dbo.splitStringToTable('{0}') TL ON CT.TagID = TL.ID ) ", tagListStr);
                    getItemObj.tagsWhereClauseForGrouping = String.Format(" DMContainerItemTags.TagID IN (SELECT TL.ID FROM dbo.splitStringToTable('{0}') TL) ", tagListStr);
                }

                if (!String.IsNullOrEmpty(out_tagIdWhereCond))
                {
                    // Wrapping the clause in parentheses keeps it grouped when it is combined with
                    // other conditions.
                    allTagsWhereCond = String.Format(" ( {0} ) ", out_tagIdWhereCond);
                }
            }
            catch (Exception e)
            {
                // Errors are logged at debug level 1 only; the method returns normally, and
                // tagsWhereClause is then set to empty.
                LogUtil.getLogger().DebugLvl(methodName, 1, "Unexpected error processing filter conditions and check if filter by tags is required: [{0}]", e.Message);
            }
            getItemObj.tagsWhereClause = allTagsWhereCond;
        }
    }
}
