/*
 * Records which items a legal hold should back up, and forwards queries about them to
 * sqlLegalHoldItemsToBackup. BulkInsertLegalHoldItemsToBackup does the writing in two stages.
 * First, createLegalHoldItemsXMLFiles writes the items' metadata as XML files of up to 100 items
 * each and registers every file in the database. Then createLegalHoldItemsToBackupListFile writes
 * one delimited record per item to a temporary list file, which is bulk inserted and deleted. The
 * count, list, size, delete and prune methods each pass their arguments straight to one SQL call.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Data.Common;

using DM2WebDB;
using DM2WebDB.dmInterface;
using DM2WebDB.SQL2005;
using DM2WebLib.Utils;
using DM2WebLib;
using DM2ContentIndexingMsg;
using System.Data.SqlClient;

namespace DM2WebDB
{
    public class dmLegalHoldItemsToBackup : dbBase, IdmLegalHoldItemsToBackup
    {
        /// <summary>
        /// The copy constructor copies exactly these column names from the source record.
        /// </summary>
        public enum Columns : int
        {
            i_itemList,
            JobId,
            CommCellId,
            ContainerID,
            ResultSetID,
            MetaDataXML
        }

        public enum GetLegalHoldXMLData_Columns : int
        {
            DataType,
            AssignId,
            UserGUID,
            UserName,
            StateId,
            StateValue,
            StateNotes,
            TagType,
            TagId,
            TagValue,
            TagNotes,
            TagAttr,
            UserComment,
            CreationTime,
            LastModifiedTime
        }

        public enum GetLegalHoldItemsCount_Columns : int
        {
            TotalCount
        }

        /// <summary>
        /// Column names of the rows returned by the item list queries.
        /// </summary>
        public enum GetLegalHoldItemsList_Columns : int
        {
            JobId,
            CommCellId,
            CompPolicyId,
            ContainerID,
            ResultSetID,
            OriginalPath,
            BackupPath,
            MetaDataXML,
            BackupStatus,
            Attribute,
            AppType,
            FileSizeKB,
            ModifiedTime,
            OriginalFullPath,
            ClientID,
            OwnerField,
            FromField,
            FolderPath
        }

        /// <summary>
        /// Implicit values ALL = 0, SUCCESS = 1 and FAILED = 2 give the backup-status filter for
        /// item queries.
        /// </summary>
        public enum LegalHoldItems_BackupStatus : int
        {
            ALL,
            SUCCESS,
            FAILED
        }

        public enum MoveFailedLegalHoldItems_Columns : int
        {
            CompPolicyId,
            ContainerId,
            UserGUID
        }

        public dmLegalHoldItemsToBackup() : base()
        { }
        /// <summary>
        /// Copies only the non-null Columns-named values from v.
        /// </summary>
        public dmLegalHoldItemsToBackup(dbBase v)
        {
            String[] columns = Enum.GetNames(typeof(Columns));
            foreach (String str in columns)
            {
                if (v[str] != null) this[str] = v[str];
            }
        }
        public static IdmLegalHoldItemsToBackup instance()
        {
            return new dmLegalHoldItemsToBackup();
        }
        public static IdmLegalHoldItemsToBackup instance(dbBase v)
        {
            return new dmLegalHoldItemsToBackup(v);
        }

        /*
        * The items are written to XML files and to a list file, which is then bulk inserted.
        * The Delimeter is fetched from the conf_setting table in DraraNo.
        */
        public bool BulkInsertLegalHoldItemsToBackup(LegalHoldItemsToBackup backupItemsList, string filePath)
        {
            // Precondition: backupItemsList must hold at least one item, because the folder path
            // and XML file registration use the first item's hold name, job ID and related fields
            // for the whole batch. Any exception is logged and turned into false.
            string fname = "BulkInsertLegalHoldItemsToBackup";
            try
            {

                string rPath = dmConf.getRestoreFolderPath();
                // The hold name is passed through RemoveInvalidFileNameCharacter with the
                // configured replacement character, so it can be used as a folder name.
                rPath = rPath + "\\LegalHold\\" + FileOperation.RemoveInvalidFileNameCharacter(backupItemsList[0].LegalHoldName, dmSetting.GetReplaceCharforInvalidFileNameChar());
                rPath = rPath + "\\" + backupItemsList[0].JobId.ToString();
                rPath += "\\LegalHoldItems";
                // The XML files come first; if any batch fails, no list file is written and
                // nothing is bulk inserted.
                if (!createLegalHoldItemsXMLFiles(rPath, backupItemsList))
                {
                    return false;
                }
                //
                // Single threaded
                //
                string listFileName = Guid.NewGuid().ToString() + ".txt";
                string completeListFileNameWithPath = filePath + @"\" + listFileName;
                TextFileWriter itemTxtWriterObj = null;
                // The list file is deleted after the bulk insert whether it succeeded or failed,
                // and also when writing it failed. Only the return value tells the caller the
                // outcome.
                if (createLegalHoldItemsToBackupListFile(completeListFileNameWithPath, backupItemsList, ref itemTxtWriterObj))
                {
                    if (!(new sqlLegalHoldItemsToBackup(this)).BulkInsertItemsToBackupList(completeListFileNameWithPath))
                    {
                        if (itemTxtWriterObj != null) itemTxtWriterObj.delete();
                        return false;
                    }
                    else if (itemTxtWriterObj != null) itemTxtWriterObj.delete();
                }
                else
                {
                    if (itemTxtWriterObj != null) itemTxtWriterObj.delete();
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.getLogger().logException(fname, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one record per item, in index order, to the given path, creating its directory if
        /// needed. The writer is handed back through itemTxtWriterObj so the caller can delete the
        /// file later.
        /// </summary>
        public bool createLegalHoldItemsToBackupListFile(string listFileName, LegalHoldItemsToBackup backupItemsList, ref TextFileWriter itemTxtWriterObj)
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();
            //Writing the Contents to File
            FileInfo readListFile = new FileInfo(listFileName);
            if (!Directory.Exists(readListFile.DirectoryName))
            {
                Directory.CreateDirectory(readListFile.DirectoryName);
            }

            object objDelimiter = (new dmSetting(this)).GetSetting("DMBulkInsert_Delim");
            // If the DMBulkInsert_Delim setting is absent, a fixed default delimiter is used.
            string dataDelimiter = objDelimiter == null ? "CV0X12" : objDelimiter.ToString();

            itemTxtWriterObj = new TextFileWriter(readListFile.DirectoryName, readListFile.Name);
            // When openFile fails, no records are written, but close is still called and its
            // result returned.
            if (itemTxtWriterObj.openFile(true))
			{
            	for(int j = 0; j < backupItemsList.BackupItemCount; j++)
				{
					// Each record is built by the item itself and also carries the list's shared
					// state XML, tags XML, the delimiter and the item's index j.
					string record = backupItemsList[j].writeToFile(backupItemsList.StateXML, backupItemsList.TagsXML, dataDelimiter, j);
					itemTxtWriterObj.write(record, false, true);
				}
			}

            if (itemTxtWriterObj != null)
            {
                return itemTxtWriterObj.close();
            }

            return false;
        }

        /// <summary>
        /// The path is treated as a file path: its last segment is dropped, and the batch files
        /// named LegalHoldItems_1.xml, LegalHoldItems_2.xml and so on are created in its parent
        /// directory. Any failure to open, close or register a file returns false at once, and the
        /// batches already written stay in place.
        /// </summary>
        public bool createLegalHoldItemsXMLFiles(string XMLFileName, LegalHoldItemsToBackup backupItemsList)
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();
            //Writing the Contents to File
            FileInfo readXMLFile = new FileInfo(XMLFileName);
            if (!Directory.Exists(readXMLFile.DirectoryName))
            {
                Directory.CreateDirectory(readXMLFile.DirectoryName);
            }

            TextFileWriter legalHoldItemsXMLWriter = null;

            try
            {
                int startIndex = 0;
                // Batches hold up to 100 items. With 250 items the ranges are 0 to 100, 100 to 200
                // and 200 to 250, giving three files; after that, startIndex and endIndex are both
                // 250 and the loop stops. With 0 items, endIndex is 0 and the loop never runs, so
                // the result is true with no files written.
                int endIndex = Math.Min(100, backupItemsList.BackupItemCount);
                int xmlIndex = 0;

                while (startIndex < endIndex && startIndex < backupItemsList.BackupItemCount)
                {
                    xmlIndex++;
                    string legalHoldItemsXMLName = "LegalHoldItems_" + xmlIndex.ToString() + ".xml";
                    legalHoldItemsXMLWriter = new TextFileWriter(readXMLFile.DirectoryName, legalHoldItemsXMLName);
                    if (!legalHoldItemsXMLWriter.openFile(false))
                        return false;
                    Container container = new Container();
                    // Every batch carries the same container information, parsed from the first
                    // item's ContainerXML.
                    DM2WebLib.XMLHelper.ReadXml(backupItemsList[0].ContainerXML, container);
                    LegalHoldItemMetaData itemData = new LegalHoldItemMetaData();
                    ContainerItemList itemList = backupItemsList.getContainerItemList(startIndex, endIndex);
		            itemData.containerInfo = container;
                    itemData.containerItems = itemList;
		            legalHoldItemsXMLWriter.write(DM2WebLib.XMLHelper.encode(itemData), true, true);

                    if (legalHoldItemsXMLWriter != null)
                    {
                        if (!legalHoldItemsXMLWriter.close())
                            return false;
                    }

                    // Each written file is recorded in the database with its folder and name,
                    // using the first item's job, CommCell, policy ID and hold name.
                    if (!(new sqlLegalHoldItemsToBackup(this)).InsertXMLFileInfo(backupItemsList[0].JobId, backupItemsList[0].CommCellId, backupItemsList[0].CompPolicyID, backupItemsList[0].LegalHoldName, readXMLFile.DirectoryName, legalHoldItemsXMLName))
                        return false;

                    // Moves to the next range. The size is the smaller of 100 and the items left.
                    startIndex = endIndex;
                    endIndex = startIndex + Math.Min(100, backupItemsList.BackupItemCount - startIndex);
                }
            }
            catch (IOException e)
            {
                debug.Error("dmLegalHoldItemsToBackup::createLegalHoldItemsXMLFiles", e.Message + " - Failed to write to XML File.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns 0 when the count query gives no row.
        /// </summary>
        public int GetLegalHoldItemsCount(string CompPolicyID, string status, bool fetchEmails, bool fetchFiles)
        {
            DataTable dt = new sqlLegalHoldItemsToBackup(this).GetLegalHoldItemsCount(CompPolicyID, status, fetchEmails, fetchFiles);
            int ret = 0;
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                ret = Convert.ToInt32(dt.Rows[0][GetLegalHoldItemsCount_Columns.TotalCount.ToString()]);
                dt = null;
            }
            return ret;
        }

        /// <summary>
        /// This overload pages by page number, items per page and number of pages. The next one
        /// uses a plain offset and limit. Both pass the order clause and status filter through
        /// unchanged.
        /// </summary>
        public DataTable
            GetLegalHoldItemsList(
                string CompPolicyID,
                int startPageNumber,
                int itemsOnPage,
                int numPages,
                string orderByClause,
                string backupStatus,
                bool fetchEmails,
                bool fetchFiles
                )
        {
            return
                new sqlLegalHoldItemsToBackup(this).GetLegalHoldItemsList(
                        CompPolicyID,
                        startPageNumber,
                        itemsOnPage,
                        numPages,
                        orderByClause,
                        backupStatus,
                        fetchEmails,
                        fetchFiles
                    );
        }
        public DataTable
            GetLegalHoldItemsList(
                string CompPolicyID,
                int offset,
                int limit,
                string orderByClause,
                string backupStatus,
                bool fetchEmails,
                bool fetchFiles
                )
        {
            return
                new sqlLegalHoldItemsToBackup(this).GetLegalHoldItemsList(
                        CompPolicyID,
                        offset,
                        limit,
                        orderByClause,
                        backupStatus,
                        fetchEmails,
                        fetchFiles
                    );
        }

        public bool GetLegalHoldItemsWithGrouping(dmResultSet.GetItems getItemsObj)
        {
            return new sqlLegalHoldItemsToBackup(this).GetLegalHoldItemsWithGrouping(getItemsObj);
        }

        public double GetLegalHoldItemsSize(string CompPolicyID, string backupStatus)
        {
            return new sqlLegalHoldItemsToBackup(this).GetLegalHoldItemsSize(CompPolicyID, backupStatus);
        }

        /// <summary>
        /// Deletes item rows by hold name and user. dmLegalHold.Delete uses the compPolicyId
        /// overload below.
        /// </summary>
        public bool Delete(string LegalHoldName, string userGUID)
        {
            return new sqlLegalHoldItemsToBackup(this).Delete(LegalHoldName, userGUID);
        }

        public bool Delete(string CompPolicyID)
        {
            return new sqlLegalHoldItemsToBackup(this).Delete(CompPolicyID);
        }

        /// <summary>
        /// The SQL object for this and the following methods is built without this record's values,
        /// so only the arguments are used.
        /// </summary>
        public DataTable GetFilePaths(Int64 stOffset, Int64 endOffset)
        {
            return (new sqlLegalHoldItemsToBackup()).GetFilePaths(stOffset, endOffset);
        }

        public Int64 GetFilePathsCount()
        {
            return (new sqlLegalHoldItemsToBackup()).GetFilePathsCount();
        }

        public bool PruneLegalHoldItemsToBackup(string compPolicyId, int jobId)
        {            
            return (new sqlLegalHoldItemsToBackup()).PruneLegalHoldItemsToBackup(compPolicyId, jobId);
        }

        public DataTable getDistinctJobs(string compPolicyId)
        {
            return (new sqlLegalHoldItemsToBackup()).getDistinctJobs(compPolicyId);
        }
    }
}
