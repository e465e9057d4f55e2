/*
 * Submits restore jobs through csSchedule and, for some of them, records which items belong to the
 * new job by bulk-loading them into the database with sqlResultSet.BulkUpdateRestoreJobID. Items
 * are written one per line (ccNumber, archiveFileId, offset joined by a separator that is read
 * once from the DMBulkInsert_Delim setting and cached statically) into files with GUID names in
 * the dmConf restore folder. Each file is closed and loaded when a batch fills or the last item is
 * written, and deleted once its load succeeds. PST destinations and block-level apply types skip
 * the file step. The remaining overloads only forward to csSchedule and log.
 */
#region --- Using directives ------------------------
using System;
using System.IO;
using System.Text;
using DM2WebLib;
using DM2WebLib.Utils;
using DM2WebDB.dmInterface;
using DM2WebDB.SQL2005;
using DM2WebDB.DorneNia;
using DM2ContentIndexingMsg;
using TMMsgMsg;
#endregion

namespace DM2WebDB
{
    public class dmSchedule : dbBase, IdmSchedule {
        /// <summary>
        /// Static, so one value is shared by every instance; it is read only while still null, so
        /// it keeps the first value it gets for the life of the process.
        /// </summary>
        static string separator=null;
        #region --- Constructors --------------------
        public dmSchedule() { }
        /// <summary>
        /// Copies every key that v lists through dmKeys, so csSchedule, dmSetting and sqlResultSet
        /// built from this instance see the caller's values.
        /// </summary>
        public dmSchedule(dbBase v) {
            foreach (string key in v.dmKeys())
                this[key] = v[key];
        }
        #endregion

        #region --- Factory method ------------------
        public static IdmSchedule instance() {
            return new dmSchedule();
        }
        public static IdmSchedule instance(dbBase v) {
            return new dmSchedule(v);
        }

        /// <summary>
        /// Returns csSchedule's submission result, which does not change if the later file or
        /// bulk-load steps fail. jobId and lhJobId are filled through ref by csSchedule.
        /// </summary>
        public bool SubmitRestoreToScheduler(String userGUID,InsertPowerRstSearchPathReq rstRequest, StartPowerRstSearchReq finalMessage,ref int jobId,ref int lhJobId, bool shouldStartRestore)
        {	
            EvDebugDM2Wrapper Logger = LogUtil.getLogger();
            bool jobSubmittedToCS = false; // Restore Job is submitted to DorneNia
            //now submit the restore job to the scheduler..
            jobSubmittedToCS = new csSchedule(this).SubmitRestoreToScheduler(rstRequest,finalMessage,ref jobId, ref lhJobId, shouldStartRestore);
            Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(1)", 2, "Power Restore JobId [{0}], from user [{1}].", jobId, finalMessage!=null?finalMessage.userName:userGUID);
            Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(1)", 2, "Power Restore submission returned [{0}], for JobId [{1}].", jobSubmittedToCS, jobId);
            // Items are recorded only when the submission succeeded and produced a positive job
            // id.
            if (jobSubmittedToCS == true && jobId > 0)
            {
                // A destination path starting with "PST:" is only logged; no items are written for
                // it. A null finalMessage falls through to the item-recording branch.
                if (finalMessage != null && finalMessage.destPath.StartsWith("PST:") == true)
                {
                    Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(1)", 2, "Power Restore submission returned and this has been detected as a PST restore as destPath [{0}].", finalMessage.destPath);
                }
                else
                {
                    int itemInTable = 0;
                    // Returns null if the file cannot be opened; the check inside the loop then
                    // tries again before each item.
                    TextFileWriter txtWriter =createNewFileWriter();
                    // itemInTable is incremented by the for statement, after the batch test.
                    // Traced from 0: the first flush happens at i = 500, after 501 lines; it is
                    // reset to 0 and then to 1, so the next flush at i = 1000 covers 500 lines.
                    for (int i = 0; i < rstRequest.RestoreItemCount; i++, itemInTable++)
                    {
                        if(txtWriter == null)
                        {
                            txtWriter = createNewFileWriter();
                        }
                        setValuesOnFileForBulkOperation(rstRequest[i],txtWriter);

                        // && binds tighter than ||, so this reads (last item && count <= 500) ||
                        // count == 500: a full batch is flushed, and so is a final partial one.
                        if (i == rstRequest.RestoreItemCount-1 && itemInTable <= 500 || itemInTable == 500)
                        {
                            // The file is closed before the load, which reads it by DataFilePath.
                            bool success = txtWriter.close(null);

                            if (success)
                            {
                                if (new sqlResultSet(this).BulkUpdateRestoreJobID(userGUID, jobId, txtWriter.DataFilePath, null))
                                {
                                    Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(1)", 2, "succesfully inserted [{0}] out of [{1}] items.", itemInTable, rstRequest.RestoreItemCount);
                                    // Only a successful load deletes the file; after a failed load
                                    // the file stays in the restore folder.
                                    txtWriter.delete();
                                }
                                // Also after a failed bulk load (its file is kept), the next item
                                // starts a new file and a new count, so later batches still load.
                                itemInTable = 0;
                                // Clearing the writer makes the next item open a fresh GUID-named
                                // file.
                                txtWriter = null;
                            }
                            else
                            {
                                // When the close fails, the loop stops and the remaining items are
                                // not recorded, yet the method still returns the submission
                                // result.
                                Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(1)", 1, "Some error happened while bulk insert @ [{0}]th item. userGUID[{1}], restore JobID [{2}], Data FilePath [{3}].", i + 1, userGUID, jobId, txtWriter.DataFilePath);
                                txtWriter.close(null);
                                break;
                            }
                        }
                    }
                }
            }   	
            return jobSubmittedToCS;
        }
        /// <summary>
        /// Returns the job id from csSchedule; 0 or less means nothing was submitted and no items
        /// are written. Batches hold powerRestoreLimit paths each. For example, with a limit of
        /// 1000 and 2500 paths, files of 1000, 1000 and 500 lines are loaded. A limit of 0 or less
        /// never matches the count, so no file is closed or loaded.
        /// </summary>
        public int SubmitRestoreToScheduler(CVGuiMsg.InsertPowerRstSearchPathReq rstRequest,String userGuid,int powerRestoreLimit, int restoreType)
        {
            EvDebugDM2Wrapper Logger = LogUtil.getLogger();
            Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(2)", 2, "Power Restore SearchId [{0}].");
            int retUid =-1;
            retUid = new csSchedule(this).SubmitRestoreToScheduler(rstRequest);
            if (retUid > 0)
            {
                // The three block-level apply restore types skip the per-path recording and are
                // only logged.
                if (rstRequest == null || (restoreType != (int)DM2ContentIndexingMsg.enumInPlaceOperationType.DM_RESTORE_BLOCKLEVEL_APPLY_SP14 && restoreType != (int)DM2ContentIndexingMsg.enumInPlaceOperationType.DM_RESTORE_BLOCKLEVEL_APPLY_STUB && restoreType != (int)DM2ContentIndexingMsg.enumInPlaceOperationType.DM_RESTORE_BLOCKLEVEL_APPLY_DELETE))
                {
                    int itemInTable = 0;
                    TextFileWriter txtWriter = createNewFileWriter();
                    for (int i = 0; i < rstRequest.paths.Count; i++)
                    {
                        // Here the count rises before the test, so at flush time it equals the
                        // number of lines in the current file.
                        itemInTable = itemInTable + 1;
                        if (txtWriter == null)
                        {
                            txtWriter = createNewFileWriter();
                        }
                        setValuesOnFileForBulkOperation(rstRequest.paths[i], txtWriter);

                        // Same precedence as in the first overload: a full batch, or the final
                        // partial batch.
                        if (i == rstRequest.paths.Count - 1 && itemInTable <= powerRestoreLimit || itemInTable == powerRestoreLimit)
                        {
                            bool success = txtWriter.close(null);

                            if (success)
                            {
                                if (new sqlResultSet(this).BulkUpdateRestoreJobID(userGuid, retUid, txtWriter.DataFilePath, null))
                                {
                                    Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(2)", 2, "succesfully inserted [{0}] out of [{1}] items.", itemInTable, rstRequest.paths.Count);
                                    txtWriter.delete();
                                }
                                // As in the first overload, a failed bulk load keeps its file and
                                // the next path starts a new file and a new count.
                                itemInTable = 0;
                                txtWriter = null;
                            }
                            else
                            {
                                Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(2)", 1, "Some error happened while bulk insert @ [{0}]th item. userGUID[{1}], restore JobID [{2}], Data FilePath [{3}].", i + 1, userGuid, retUid, txtWriter.DataFilePath);
                                txtWriter.close(null);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(2)", 2, "Power Restore submission has been done :RestoreType[{0}].", restoreType);
                }
            }

            return retUid;
        }

        /// <summary>
        /// Submits a compliance restore (taskRestoreCompliance) with an optional legal hold
        /// request. It returns the job id from the Content Indexing Director response, or 0 when
        /// csSchedule reports failure; no items are written here.
        /// </summary>
        public int SubmitRestoreToScheduler(StartPowerRstSearchReq finalMessage, StartLegalHoldRestoreReq lhRestoreReq, bool isComplianceRestore, string userGuid,bool isFolderRestore)
        {
            EvDebugDM2Wrapper Logger = LogUtil.getLogger();
            ComplianceDirectorResp complianceDirectorResult = null;          // Content Indexing Director Response
            int retUid = 0;
            //now submit the restore job to the scheduler..
            bool retVal = new csSchedule(this).SubmitRestoreToScheduler(finalMessage, lhRestoreReq, out complianceDirectorResult,
                                    TaskOperationType.taskRestoreCompliance,
                                    SubTaskType.tskGridConsoleSubTask, null, isComplianceRestore, userGuid, isFolderRestore);
            if (retVal == true)
            {
                // The id is cast to int without any range check.
                retUid = (int)complianceDirectorResult.jobId;
                Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(3)", 2, "Power Restore JobId [{0}].", retUid);
                if (finalMessage != null && finalMessage.destPath.StartsWith("PST:") == true)
                {
                    Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(3)", 2, "Power Restore submission returned and this has been detected as a PST restore as destPath [{0}].", finalMessage.destPath);
                }
            }
            else
            {
                // On failure, the response may be null; the error text is logged only when a
                // response came back.
                if (complianceDirectorResult != null)
                    Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(3)", 2, "Power Restore submission failed with the error message [{0}].", complianceDirectorResult.errorString);
                else
                    Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(3)", 2, "Power Restore failed with unknown error");
   
            }
            return retUid;
        }

        /// <summary>
        /// Submits a taskRestoreFundLevel restore with no legal hold request, as neither compliance
        /// nor folder restore, and hands back the director response. That response may be null, so
        /// the caller has to check it.
        /// </summary>
        public ComplianceDirectorResp SubmitRestoreToScheduler(StartPowerRstSearchReq finalMessage, String userGuid)
        {
            EvDebugDM2Wrapper Logger = LogUtil.getLogger();
            ComplianceDirectorResp complianceDirectorResult = null;          // Content Indexing Director Response
            //now submit the restore job to the scheduler..
            bool retVal = new csSchedule(this).SubmitRestoreToScheduler(finalMessage, null, out complianceDirectorResult,
                                    TaskOperationType.taskRestoreFundLevel,
                                    SubTaskType.tskGridConsoleSubTask, null, false, userGuid, false);
            if (retVal == true)
            {
                Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(4)", 2, "Restore JobId [{0}].", complianceDirectorResult != null ? complianceDirectorResult.jobId : 0);
            }
            else
            {
                Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(4)", 2, "Restore to scheduler failed ");
            }
            return complianceDirectorResult;
        }

        /// <summary>
        /// Forwards the path request to csSchedule and returns its id, with no file or bulk-load
        /// step.
        /// </summary>
        public int SubmitRestoreToScheduler(CVGuiMsg.InsertPowerRstSearchPathReq rstRequest)
        {
            EvDebugDM2Wrapper Logger = LogUtil.getLogger();        
            int retUid = new csSchedule(this).SubmitRestoreToScheduler(rstRequest);
            Logger.DebugLvl("dmSchedule::SubmitRestoreToScheduler(5)", 2, "Returned SearchId [{0}].", retUid);
            return retUid;
        }

        #endregion



        /// <summary>
        /// Creates the restore folder if it is missing, then opens a file whose name is a new GUID,
        /// so concurrent submissions do not share a file. Returns null when openFile fails.
        /// </summary>
        TextFileWriter createNewFileWriter()
        {
            if (Directory.Exists(dmConf.getRestoreFolderPath()) == false)
            {
                Directory.CreateDirectory(dmConf.getRestoreFolderPath());
            }
            String folderPath = dmConf.getRestoreFolderPath();
            String fileName = Guid.NewGuid().ToString();
            String sPath = folderPath + "\\" + fileName;

            TextFileWriter fileWriter = new TextFileWriter(folderPath, fileName);
            if (fileWriter.openFile(true) == true)
                return fileWriter;
            else
                return null;
        }
        /// <summary>
        /// Same as the overload above, but it uses the given name and falls back to a GUID only
        /// when the name is null or empty.
        /// </summary>
        TextFileWriter createNewFileWriter(String fileName)
        {
            if (Directory.Exists(dmConf.getRestoreFolderPath()) == false)
            {
                Directory.CreateDirectory(dmConf.getRestoreFolderPath());
            }
            String folderPath = dmConf.getRestoreFolderPath();
            if(string.IsNullOrEmpty(fileName))
                fileName = Guid.NewGuid().ToString();
            String sPath = folderPath + "\\" + fileName;

            TextFileWriter fileWriter = new TextFileWriter(folderPath, fileName);
            if (fileWriter.openFile(true) == true)
                return fileWriter;
            else
                return null;
        }

        /// <summary>
        /// Writes one line per item: ccNumber, archiveFileId and archiveFileOffset, split by the
        /// cached separator. The literal "CV0X12" is used when the DMBulkInsert_Delim setting
        /// returns null; otherwise the setting is read a second time to take its string.
        /// </summary>
        void setValuesOnFileForBulkOperation(CVGuiMsg.PowerRstSearchItem powerRstSearchItem, TextFileWriter txtWriter)
        {
            StringBuilder sBuilder = new StringBuilder();
            if (separator == null)
            {
                separator = new dmSetting(this).GetSetting("DMBulkInsert_Delim") == null ?
                                                   "CV0X12" : new dmSetting(this).GetSetting("DMBulkInsert_Delim").ToString();
            }         
            sBuilder.Append(powerRstSearchItem.ccNumber);
            sBuilder.Append(separator);
            sBuilder.Append(powerRstSearchItem.archiveFileId);
            sBuilder.Append(separator);
            sBuilder.Append(powerRstSearchItem.archiveFileOffset);
            txtWriter.write(sBuilder.ToString(), false, true);
        }
        /// <summary>
        /// Same line layout as the CVGui overload, so files from both submission paths share one
        /// column order for BulkUpdateRestoreJobID.
        /// </summary>
        void setValuesOnFileForBulkOperation(PowerRstSearchItem powerRstSearchItem, TextFileWriter txtWriter)
        {
            StringBuilder sBuilder = new StringBuilder();
            if (separator == null)
            {
                separator = new dmSetting(this).GetSetting("DMBulkInsert_Delim") == null ?
                                                   "CV0X12" : new dmSetting(this).GetSetting("DMBulkInsert_Delim").ToString();
            }
            sBuilder.Append(powerRstSearchItem.ccNumber);
            sBuilder.Append(separator);
            sBuilder.Append(powerRstSearchItem.archiveFileId);
            sBuilder.Append(separator);
            sBuilder.Append(powerRstSearchItem.archiveFileOffset);
            txtWriter.write(sBuilder.ToString(), false, true);
        }
    }
}
