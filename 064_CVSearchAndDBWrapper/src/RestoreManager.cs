/*
 * Turns search result pages into a single scheduled restore job. ResultPageUpdateHandler is called
 * for each page and passes each ResultItem to AddItemsToRestore, which adds them all to one
 * InsertPowerRstSearchPathReq across pages. When the last page arrives, a call with null fires the
 * batch-filled delegate. That delegate builds restore options in PrepareForRestore, submits them
 * with the collected items in PerformRestore and then drops the request. The two status properties
 * record the latest submission and whether every submission so far succeeded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DM2WebDB;
using DM2WebLib.Result_XML_Classes;
using DM2WebLib;
using DM2WebLib.Utils;
using System.Security;
using System.Net.Security;
using Diagnostics;

namespace CVSearchAndDBWrapper
{
    public class RestoreManager
    {
        /// <summary>
        /// Private delegate type for the batch-filled callback; the constructor binds it to
        /// RestoreBatchFilledHandler only when a restore path exists.
        /// </summary>
        internal delegate void NotifyBatchFilled();
        public RestoreManager(CVSearchAndDBParams p_Params)
        {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            m_Params = p_Params;
            // The user GUID and restore folder are copied once here, so later changes to the
            // parameters do not reach this instance.
            logonUserGUID = m_Params.UserGUID;
            restorePath = m_Params.RestoreFolder;
            restorePath = Utils.CreateTimeStampedSubDirectory(restorePath);
            resultXMLFolder = m_Params.ResultXMLFolder;
            batchSize=0;
            CurrentRestoreJobStatus = false;
            // The overall status starts true so that the AND in RestoreBatchFilledHandler reflects
            // every batch; the current status starts false until a submission succeeds.
            OverallRestoreJobStatus = true;

            // An empty path disables restore: no handler is bound, ResultPageUpdateHandler ignores
            // every page and the overall status is false.
            if (!string.IsNullOrEmpty(restorePath))
            {
                batchFilledHandler = new NotifyBatchFilled(RestoreBatchFilledHandler);
                isValidToRestore = true;
            }
            else
            {
                isValidToRestore = false;
                OverallRestoreJobStatus = false;
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.WARNING, "RestorePath unspecified!!, If Restore was specified, will not be performed.");
            }
        }

        public bool CurrentRestoreJobStatus
        {
            get;
            set;
        }

        public bool OverallRestoreJobStatus
        {
            get;
            set;
        }
        private void RestoreBatchFilledHandler()
        {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();

            CurrentRestoreJobStatus=PerformRestore(PrepareForRestore());
            // Once one batch fails, the overall status stays false (true AND false gives false),
            // and later successes cannot raise it again.
            OverallRestoreJobStatus = OverallRestoreJobStatus && CurrentRestoreJobStatus;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Current Restore Job id:[{0}]", currentJobID);
            Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.WARNING, sb.ToString(), CurrentRestoreJobStatus);
            sb = null;
        }

        private bool PerformRestore(StartPowerRstSearchReq startRstSearch)
        {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            bool resSubmitStatus = false;
            try
            {
                // A null request, which PrepareForRestore returns only when its constructor call
                // throws, skips submission and yields false.
                if (startRstSearch != null)
                {
                    int jobList = 0;
                    Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.WARNING, " Submitting Restore job to Scheduler ");
                    // currentJobID is filled by reference by SubmitRestoreToScheduler and then
                    // logged by RestoreBatchFilledHandler; jobList is discarded.
                    resSubmitStatus = new dmSchedule().SubmitRestoreToScheduler(logonUserGUID, restoreRequest, startRstSearch, ref currentJobID, ref jobList, true);
                }
            }
            catch (Exception e)
            {
                StringBuilder sb =new StringBuilder();
                sb.AppendFormat("Restore Job Submission failed due to{0}", e.Message);
                   Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, sb.ToString());
                   sb = null;
            }
            // The collected items are dropped after every attempt, success or not, so the next
            // item starts a new request.
            restoreRequest = null;
            Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.WARNING, "Restore Job Submission to Scheduler");
            return resSubmitStatus;
        }

        private void OnBatchFilled()
        {
            if (batchFilledHandler != null)
                batchFilledHandler();
        }


        /// <summary>
        /// Fills restore options from this instance and the parameters: the restore path as
        /// destination, Constants.FSiDA_AppType as app type, and the same client ID as source and
        /// destination. On an exception the partly filled object is still returned; it is null only
        /// if its constructor threw.
        /// </summary>
        public StartPowerRstSearchReq PrepareForRestore()
        {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.WARNING, "Beginning Preparation for Restore");
            StartPowerRstSearchReq restoreOptions = null;
            try
            {
                restoreOptions = new StartPowerRstSearchReq(); //all new fields 
                restoreOptions.extendedOpts = "0000000000000000000000000000000000000010010000100000"; //dmSchedule.IsStageComplete
                restoreOptions.destPath = this.restorePath; //restore destination path.
                restoreOptions.appType = Constants.FSiDA_AppType;
                restoreOptions.backupSetId = 0;//0 in case of non disk & snap, non-zero for disk and snap

                string clientName = m_Params.Host;
                int clientID = 0;
                dmClient obj = new dmClient();
                // Looks up the client by the Host parameter; both values go in by reference, and
                // the ID stays 0 unless GetClient sets it.
                obj.GetClient(ref clientName, ref clientID);
                restoreOptions.srcClientId = (uint)clientID;
                restoreOptions.destClientId = (uint)clientID;

                restoreOptions.netUserName = dmConf.getRestoreFolderPathUsername();
                restoreOptions.netUserPswd = dmConf.getRestoreFolderPathPassword();

                restoreOptions.userName = m_Params.User;
     
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(" Restore Preparation failed due to [{0}].", e.Message);
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, sb.ToString());
                sb = null;
            }
            return restoreOptions;
        }

        private static EMail GetEmailNode(ResultItem item)
        {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            if (item == null) { 
            Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.WARNING, "Null ResultItem obj");
            return null;
            }
            // Walks from the ResultItem to its AppTypeSpecific node and then to an EMail node,
            // each found by its type name; a missing level gives null.
            AppTypeSpecific appSpecificNode = (AppTypeSpecific)item.GetNode(typeof(AppTypeSpecific).ToString());
            if (appSpecificNode == null) {
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.WARNING, "Null AppTypeSpecific obj");
                return null;
            }
            return (EMail)appSpecificNode.GetNode(typeof(EMail).ToString());
        }

        private void AddItemsToRestore(ResultItem itemToRestore) {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            if (restoreRequest == null){
                restoreRequest = new InsertPowerRstSearchPathReq();
                } if (itemToRestore != null) {
                EMail curEmail = GetEmailNode(itemToRestore);
                string modPath = string.Empty;
                string restoreName = itemToRestore.FilePath;
                // For an email, the restore name is the file name and the extra path is the Links
                // value; otherwise the full file path is used with an empty extra path.
                if (curEmail != null)
                {
                    modPath = curEmail.Links;
                    restoreName = itemToRestore.FileName;
                }
                PowerRstSearchItem childItem = new PowerRstSearchItem(0, 0, itemToRestore.CommCellNo, itemToRestore.AppType, itemToRestore.AppId, (int)itemToRestore.AFileId, (long)itemToRestore.AFileOffset,restoreName, modPath); //pass the vector ids
                restoreRequest.AddRestoreItem(childItem);
            }

            // batchSize tracks the item count after each call. Only a null item with items already
            // collected fires the batch; for example, three items on page one and two on the last
            // page give five, which are logged and submitted together.
            batchSize = restoreRequest.RestoreItemCount;
                if (itemToRestore==null && restoreRequest.RestoreItemCount > 0) {    
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat(" Added [{0}]items to List of PowerRstSearchItem ",restoreRequest.RestoreItemCount.ToString());
                    Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE,sb.ToString());

                    sb = null;
                OnBatchFilled();
            }

        }

        public void ResultPageUpdateHandler(IdmResultSetBase resultPage, bool isLastPage) {
            if (isValidToRestore) {
                // A page without a ResultItems node adds nothing, yet the last-page check below
                // still runs.
                if (resultPage != null) {
                    ResultItems resItems = (ResultItems)resultPage.GetNode(typeof(ResultItems).ToString());
                    IdmResultSetBase[] cvResults = null;;
                    if (resItems != null) {
                        cvResults = resItems.GetNodeList(typeof(ResultItem).ToString());
                        foreach (IdmResultSetBase item in cvResults) {
                            ResultItem curresItem = item as ResultItem;
                            AddItemsToRestore(curresItem);
                        }
                    }
                }
                // On the last page the null call fires only if some items were collected, so a
                // search with no restorable items submits nothing and leaves
                // CurrentRestoreJobStatus false.
                if (isLastPage) {
                    //Add all items to list
                    if (batchSize > 0)
                        AddItemsToRestore(null);
                }
            }
        }

        private string restorePath;
        private string resultXMLFolder;
        private string logonUserGUID;
        private int batchSize;
        private int currentJobID;
        private bool isValidToRestore;
        private CVSearchAndDBParams m_Params;
        private InsertPowerRstSearchPathReq restoreRequest;
        private NotifyBatchFilled batchFilledHandler;
    }
}
