/*
 * Submits restore work to the job scheduler through stored procedures and reports back the ids it
 * creates. Power restores go in two steps: the search-path items are inserted in windows of up to
 * 100, and the search id returned by the first insert is reused for the later windows. That id is
 * then stamped on a final power-restore message, whose result supplies the job ids. Compliance and
 * legal-hold restores are wrapped in a task-creation request; when the procedure answers with
 * another task request, it is forwarded through XMLHandler and the reply is decoded into a
 * ComplianceDirectorResp. Every procedure is first resolved into command text through
 * GetSPToExecute.
 */
namespace DM2WebDB.DorneNia
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Data.SqlClient;
    using DM2WebLib;
    using DM2WebLib.Utils;

    using DM2WrapperMsg = DM2WebLib;
    using CVGuiMsg = global::CVGuiMsg;
    using TMMsgMsg = global::TMMsgMsg;
    using ArchivePerfMsg = DM2ContentIndexingMsg;
    using ErrorMessageFramework;

    internal sealed class csSchedule : csBase

    {
        internal csSchedule() : base() { }

        /// <summary>
        /// Builds a schedule object from another dbBase by assigning, for each key listed by
        /// dmKeys, that key's value through this object's indexer.
        /// </summary>
        internal csSchedule(dbBase v)
        {
            foreach (string s in v.dmKeys()) this[s] = v[s];
        }


        /// <summary>
        /// Inserts the search-path items in windows of up to 100 and then, if a final message is
        /// given, starts the power restore for that search. Returns false if either procedure
        /// cannot be resolved or any call throws. On success, jobId and lhJobId hold the ids from
        /// the final call, or their reset values if it was skipped or returned no rows.
        /// </summary>
        internal bool SubmitRestoreToScheduler(InsertPowerRstSearchPathReq rstRequest, StartPowerRstSearchReq finalMessage, ref int jobId, ref int lhJobId, bool shouldStartRestore)
        {
            EvDebugDM2Wrapper DebugLog = LogUtil.getLogger();

            string cmd = "";
            // GetSPToExecute fills cmd with the text of the procedure to run; if it fails, nothing
            // has been sent yet.
            if (!GetSPToExecute("SchedInsertPowerRstSearchPath", "99999999999999999999", ref cmd)) return false;

            int index = 0;

            // The first window's end is the item count capped at 100; 0 items skips the loop
            // entirely.
            int totalItems = Math.Min(100, rstRequest.RestoreItemCount); // get count of first 100 items

            // A fresh restore starts with search id 0 so that the first insert creates a new
            // search. Otherwise the caller's jobId is treated as an existing search id and every
            // window is appended to it.
            uint searchId = (uint)(shouldStartRestore ? 0 : jobId);

            // Reset it to 0 for batch submissions
            jobId = shouldStartRestore ? 0 : jobId;
            // lhJobId is only set again by the final message, so it stays 0 if that step is
            // skipped.
            lhJobId = 0;

            // Example with 250 items: windows run 0 to 100, then 100 to 200 (100 plus the smaller
            // of 100 and 150), then 200 to 250, and then index equals the count and the loop ends.
            while (index < totalItems && index < rstRequest.RestoreItemCount)
            {
                // Submit first
                DataTable R1 = new DataTable();

                try
                {

                    DateTime start = DateTime.Now;

                    // Each window is sent as XML built from the current search id and its start
                    // and end indexes, so the procedure can tell which slice of the items it
                    // receives.
                    R1 = doSelectCommandWithXmlTextInput(cmd, rstRequest.ToXml(searchId, index, totalItems), "@xmlText");

                    // The id is read back only while it is still 0, so only the first window that
                    // returns a row sets it. If that window returns no rows, the next window is
                    // also sent with 0.
                    if (searchId == 0)
                    {
                        if (R1 != null && R1.Rows != null && R1.Rows.Count > 0)
                        {
                            searchId = Convert.ToUInt32(R1.Rows[0][Columns_SchedInsertPowerRstSearchPath.searchId.ToString()]);
                            DebugLog.DebugLvl("csSchedule::SubmitRestoreToScheduler", (int)TraceLevel.Info, "Submit successfully, got searchId [{0}]", searchId);
                        }
                    }

                    DateTime end = DateTime.Now;
                    DebugLog.DebugLvl("csSchedule::SubmitRestoreToScheduler", (int)TraceLevel.Debug, "Total time taken by SchedInsertPowerRstSearchPath :[{0}]ms ", (end - start).TotalMilliseconds);
                }
                catch (Exception ex)
                {
                    DebugLog.DebugLvl("csSchedule::SubmitRestoreToScheduler", (int)TraceLevel.Info, "Submit failed, error: [{0}], call stack:[{1}]", ex.Message, ex.StackTrace);
                    // A throwing window stops the loop and returns false; windows already inserted
                    // are not undone here.
                    return false;
                }

                // Advances to the next window; the end is capped by the items still left.
                index = totalItems;
                totalItems = index + Math.Min(100, rstRequest.RestoreItemCount - index);
            }


            //After the search path it must submit the power restore message
            if (finalMessage != null)
            {
                cmd = "";
                // The power-restore procedure is resolved only when a final message exists, and
                // failure to resolve it returns false even though the search paths were already
                // inserted.
                if (!GetSPToExecute("SchedPowerRstSearch", "99999999999999999999", ref cmd)) return false;
                // The final message is sent only when a search id exists, or when the id is 0 and
                // extendedOpts equals this one fixed value. In any other case nothing is sent and
                // the method still returns true.
                if (searchId > 0 || (searchId == 0 && finalMessage.extendedOpts == "0000000000000000000000000000000000000010010000101000"))
                {
                    DataTable R2 = new DataTable();
                    // The final message must carry the search id gathered from the inserts so that
                    // the restore runs against those paths.
                    finalMessage.searchId = searchId;
                    try
                    {
                        R2 = doSelectCommandWithXmlTextInput(cmd, finalMessage.ToXml(), "@xmlPowerRestore");
                        if (R2 != null && R2.Rows != null && R2.Rows.Count > 0)
                        {
                            // Both ids are read by column name from the first result row; with no
                            // rows they keep their reset values.
                            jobId = Convert.ToInt32(R2.Rows[0][Columns_SchedPowerRstSearch.jobId.ToString()]);
                            lhJobId = Convert.ToInt32(R2.Rows[0][Columns_SchedPowerRstSearch.lhJobId.ToString()]);
                            DebugLog.DebugLvl("csSchedule::SubmitRestoreToScheduler", (int)TraceLevel.Info, "Submit restore final message successfully, got jobID[{0}]", jobId);
                        }

                    }
                    catch (Exception ex)
                    {
                        DebugLog.DebugLvl("csSchedule::SubmitRestoreToScheduler", (int)TraceLevel.Info, "Exception received [{1}], got jobID[{0}]", jobId, ex.StackTrace);
                        return false;
                    }
                }
            }
            else DebugLog.DebugLvl("csSchedule::SubmitRestoreToScheduler", (int)TraceLevel.Info, "No StartPwrRestore request specified, so will not initiated restore, searchId [{0}].", searchId);

            // True is returned whether the final message was sent, skipped, or returned no rows.
            return true;
        }

        /// <summary>
        /// Inserts one search-path request as a single XML document with no windowing and returns
        /// the search id. Returns -1 if the procedure cannot be resolved or the call throws.
        /// </summary>
        internal int SubmitRestoreToScheduler(CVGuiMsg.InsertPowerRstSearchPathReq rstRequest)
        {
            EvDebugDM2Wrapper DebugLog = LogUtil.getLogger();
            int searchId = -1;

            string cmd = "";
            if (!GetSPToExecute("SchedInsertPowerRstSearchPath", "99999999999999999999", ref cmd)) return -1;

            DataTable R1 = new DataTable();

            try
            {

                DateTime start = DateTime.Now;

                // The whole request is encoded directly by XMLEncoder, unlike the windowed
                // overload, which builds its XML per slice.
                R1 = doSelectCommandWithXmlTextInput(cmd, XmlManagedMsg.XMLEncoder.encode(rstRequest), "@xmlText");

                // Whether the request is new (searchId 0) or already has an id, a returned row
                // wins and its searchId column becomes the result.
                if (rstRequest.searchId == 0 && R1 != null && R1.Rows != null && R1.Rows.Count > 0)
                {
                    searchId = Convert.ToInt32(R1.Rows[0][Columns_SchedInsertPowerRstSearchPath.searchId.ToString()]);
                    DebugLog.DebugLvl("csSchedule::SubmitRestoreToScheduler", (int)TraceLevel.Info, "Added successfully, got searchId [{0}]", searchId);
                }
                else if (R1 != null && R1.Rows != null && R1.Rows.Count > 0)
                {
                    searchId = Convert.ToInt32(R1.Rows[0][Columns_SchedInsertPowerRstSearchPath.searchId.ToString()]);
                    DebugLog.DebugLvl("csSchedule::SubmitRestoreToScheduler", (int)TraceLevel.Info, "Added successfully, got searchId [{0}]", searchId);
                }
                else if (rstRequest.searchId > 0)
                {
                    searchId = rstRequest.searchId;
                }

                DateTime end = DateTime.Now;
                DebugLog.DebugLvl("csSchedule::SubmitRestoreToScheduler", (int)TraceLevel.Debug, "Total time taken by SchedInsertPowerRstSearchPath :[{0}]ms ", (end - start).TotalMilliseconds);
            }
            catch (Exception ex)
            {
                DebugLog.logException("csSchedule::SubmitRestoreToScheduler", ex);
                return -1;
            }

            return searchId;

        }

        /// <summary>
        /// Compliance-director entry point: calls the full overload with no power-restore or
        /// legal-hold message.
        /// </summary>
        public bool SubmitRestoreToScheduler(ArchivePerfMsg.ComplianceDirector compDirectorReq, ArchivePerfMsg.ComplianceOptions compOptions,
                                                out ArchivePerfMsg.ComplianceDirectorResp resp, TMMsgMsg.TaskOperationType taskOpType,
                                                TMMsgMsg.SubTaskType subTaskType, string scheduleName, bool isComplianceRestore, string userGuid, bool isFolderRestore)
        {
            return this.SubmitRestoreToScheduler(null, compDirectorReq, compOptions, null, out resp, taskOpType,
                                                 subTaskType, scheduleName, isComplianceRestore, userGuid,
                                                 isFolderRestore);
        }

        /// <summary>
        /// Power-restore and legal-hold entry point: calls the full overload with no compliance
        /// director or options.
        /// </summary>
        public bool SubmitRestoreToScheduler(StartPowerRstSearchReq startPowerRestoreSearchReq,
                                             ArchivePerfMsg.StartLegalHoldRestoreReq lhRestoreReq,
                                             out ArchivePerfMsg.ComplianceDirectorResp resp,
                                             TMMsgMsg.TaskOperationType taskOpType, TMMsgMsg.SubTaskType subTaskType,
                                             string scheduleName, bool isComplianceRestore, string userGuid, bool isFolderRestore)
        {
            return this.SubmitRestoreToScheduler(startPowerRestoreSearchReq, null, null, lhRestoreReq, out resp,
                                                 taskOpType, subTaskType, scheduleName, isComplianceRestore,
                                                 userGuid, isFolderRestore);
        }

        /// <summary>
        /// This method submits a compliance job to the job framework.
        /// </summary>
        /// <param name="compDirectorReq">The compliance director message.</param>
        /// <param name="compOptions">The compliance options.</param>
        /// <param name="resp">The compliance director response for this method.</param>
        /// <param name="taskOpType">Task operation type</param>
        /// <param name="subTaskType">Sub task operation type.</param>
        /// <param name="isFolderRestore">Flag indicating if this is a folder restore.</param>
        /// <returns>Returns true if the method succeeds.</returns>
        public bool SubmitRestoreToScheduler(StartPowerRstSearchReq startPowerRestoreSearchReq,
                                             ArchivePerfMsg.ComplianceDirector compDirectorReq,
                                             ArchivePerfMsg.ComplianceOptions compOptions,
                                             ArchivePerfMsg.StartLegalHoldRestoreReq lhRestoreReq,
                                             out ArchivePerfMsg.ComplianceDirectorResp resp,
                                             TMMsgMsg.TaskOperationType taskOpType, TMMsgMsg.SubTaskType subTaskType,
                                             string scheduleName, bool isComplianceRestore, string userGuid, bool isFolderRestore)
        {
            // Returns true only when the job is created and the response has errorCode 0 and a
            // non-zero complianceId or jobId. On a decoded failure, resp holds the error; with no
            // result rows, resp stays null.
            string LogSource = "csSchedule:SubmitRestoreToScheduler";
            EvDebugDM2Wrapper DebugLog = LogUtil.getLogger();

            string response = string.Empty; // variable to store the xml ressponse for CreateTask operation.

            resp = null;

            try
            {
                // Prepare the request ...
                DataTable R1 = new DataTable();

                DebugLog.DebugLvl(LogSource, (int)TraceLevel.Info, "Submitting compliance job to dornenia.");

                string cmd = "";
                // If the procedure cannot be resolved, false is returned before resp is built, so
                // resp is null.
                if (!GetSPToExecute("SchedCreateJobForComplinaceDirector", "99999999999999999999", ref cmd))
                    return false;

                try
                {
                    // Whichever of the three message kinds is non-null is passed through together
                    // with the task settings to build the task.
                    TMMsgMsg.TaskInfo taskInfo = CreateTaskInfo(compDirectorReq, startPowerRestoreSearchReq, lhRestoreReq, taskOpType, subTaskType,
                                                                scheduleName, isComplianceRestore, isFolderRestore);
                    string operationTypeText = string.Empty;

                    // The label depends only on taskOpType; any type other than the three checked
                    // here gets the Info Management Restore label.
                    if (taskOpType == TMMsgMsg.TaskOperationType.TASK_OP_TYPE_RESTORE)
                    {
                        operationTypeText = "Restore Operation";
                    }
                    else if (taskOpType == TMMsgMsg.TaskOperationType.TASK_OP_TYPE_POWER_RESTORE)
                    {
                        operationTypeText = "Power Restore ";
                    }
                    else if (taskOpType == TMMsgMsg.TaskOperationType.TASK_OP_TYPE_FROMDOC_REFCOPY)
                    {
                        operationTypeText = "Reference Copy";
                    }
                    else
                    {
                        operationTypeText = "Info Management Restore";
                    }

                    // The two trailing zero arguments are fixed for every submission from this
                    // method.
                    TMMsgMsg.CreateTaskReq createTaskRqMsg = CreateTaskRequest(taskInfo, operationTypeText, 0, 0);

                    // The procedure takes a fixed user id of 0, sequence number "123" and local id
                    // 0; only the XML and userGuid vary per call.
                    SqlCommand cmdToRun = new SqlCommand(cmd);
                    cmdToRun.CommandType = CommandType.StoredProcedure;
                    cmdToRun.Parameters.AddWithValue("@i_userId", 0);
                    cmdToRun.Parameters.AddWithValue("@i_sequenceNumber", "123");
                    cmdToRun.Parameters.AddWithValue("@xmlText", XmlManagedMsg.XMLEncoder.encode(createTaskRqMsg));
                    cmdToRun.Parameters.AddWithValue("@i_localId", 0);
                    cmdToRun.Parameters.AddWithValue("@i_usrGuid", userGuid);

                    R1 = doSelectCommand(cmdToRun);

                    if (R1 != null && R1.Rows != null && R1.Rows.Count > 0)
                    {
                        // The procedure's answer is the XML string in the first column of the
                        // first row.
                        response = R1.Rows.Count > 0 ? R1.Rows[0][0].ToString() : string.Empty;

                        DebugLog.DebugLvl(LogSource, (int)TraceLevel.Trace, "Response XML for SchedCreateJobForComplinaceDirector. XML :[{0}]", response);

                        if (string.IsNullOrEmpty(response))
                        {
                            DebugLog.DebugLvl(LogSource, (int)TraceLevel.Error, "Could not submit complianceOptions.Response received: [{0}] ", string.Empty);
                            return false;
                        }


                        // The tag decoded from the response decides the path: a task-creation
                        // request is forwarded for execution, and anything else is decoded as a
                        // ComplianceDirectorResp.
                        if (null != XmlManagedMsg.XMLDecoder.getTagType(response) &&
                            XmlManagedMsg.XMLDecoder.getTagType(response).GetHashCode() ==
                            TMMsgMsg.TagType.TMMSG_CreateTaskReq.GetHashCode())
                        {
                            // response from SchedCreateJobForComplinaceDirector is a CreateTaskReq. In this scenario we need to next send a CreateTaske
                            // request to the jm service.
                            // Lets decode the response from ScheCreateJobForCompliance director and create a request to send to the jm service.

                            string jmSpRequest = response;
                            string jmSpResponseXml = string.Empty;
                            // The starting userId is replaced by the task's runUserId before it is
                            // used.
                            uint userId = 1;
                            uint procId = 0;

                            TMMsgMsg.CreateTaskReq responseCreateTask = new TMMsgMsg.CreateTaskReq();

                            // The request is decoded only to get the run user id; the original XML
                            // string is what gets forwarded.
                            responseCreateTask = (TMMsgMsg.CreateTaskReq)XmlManagedMsg.XMLDecoder.ReadXml(jmSpRequest, responseCreateTask);

                            userId = responseCreateTask.taskInfo.task.runUserId;

                            resp = new ArchivePerfMsg.ComplianceDirectorResp();

                            DebugLog.DebugLvl(LogSource, (int)TraceLevel.Trace, "Sending request to create task");

                            // jmSpRequest is passed by ref, and the code below reads the reply tag
                            // from it once the call returns. A non-zero return is kept as the
                            // error code with jmSpResponseXml as its text.
                            resp.errorCode = (uint)XMLHandler.HandleXMLReq(userId, procId, (uint)TMMsgMsg.TagType.TMMSG_CreateTaskReq, ref jmSpRequest, ref jmSpResponseXml);

                            if (resp.errorCode != 0)
                            {
                                resp.errorString = jmSpResponseXml;
                            }
                            else
                            {
                                // A task-creation reply means success. A generic reply carries an
                                // error. With neither tag, resp keeps errorCode 0 with zero ids,
                                // so the success check below fails.
                                if (null != XmlManagedMsg.XMLDecoder.getTagType(jmSpRequest) &&
                                    XmlManagedMsg.XMLDecoder.getTagType(jmSpRequest).GetHashCode() ==
                                    TMMsgMsg.TagType.TMMSG_CreateTaskResp.GetHashCode())
                                {

                                    TMMsgMsg.CreateTaskResp tmResp = new TMMsgMsg.CreateTaskResp();
                                    DebugLog.DebugLvl(LogSource, (int)TraceLevel.Trace, "Restore job scheduled successfully. Response XML for CreateTaskReq. XML :[{0}]", jmSpRequest);

                                    tmResp = (TMMsgMsg.CreateTaskResp)XmlManagedMsg.XMLDecoder.ReadXml(jmSpRequest, tmResp);
                                    // Only the first job id is used, and it fills jobId,
                                    // complianceId and searchId alike.
                                    resp.jobId = Convert.ToUInt32(tmResp.jobIds[0]);
                                    resp.complianceId = resp.jobId;
                                    resp.searchId = resp.jobId;


                                }
                                else if (null != XmlManagedMsg.XMLDecoder.getTagType(jmSpRequest) &&
                                         XmlManagedMsg.XMLDecoder.getTagType(jmSpRequest).GetHashCode() ==
                                         TMMsgMsg.TagType.TMMSG_GenericResp.GetHashCode())
                                {
                                    // Failure
                                    TMMsgMsg.GenericResp tmResp = new TMMsgMsg.GenericResp();
                                    DebugLog.DebugLvl(LogSource, (int)TraceLevel.Error, "Restore returned with error. Response XML for CreateTaskReq. XML :[{0}]", jmSpRequest);

                                    tmResp = (TMMsgMsg.GenericResp)XmlManagedMsg.XMLDecoder.ReadXml(jmSpRequest, tmResp);
                                    // The error code and message are taken from the generic reply,
                                    // which makes the success check below fail whenever that code
                                    // is non-zero.
                                    resp.errorCode = (uint)tmResp.errorCode;
                                    resp.errorString = tmResp.errorMessage;




                                }
                            }


                        }
                        else
                        {
                            // response from SchedCreateJobForComplinaceDirector is a ComplianceDirectorResponse in the case of Failure. Lets decode this message.
                            resp = (ArchivePerfMsg.ComplianceDirectorResp)XmlManagedMsg.XMLDecoder.ReadXml(response, null, "DM2ContentIndexingMsg", "XmlManagedMsg");
                        }

                        // Success requires errorCode 0 and either a positive complianceId or a
                        // non-zero jobId. The ids are then written back into the caller's
                        // compOptions and compDirectorReq, so a later batch submitted with the
                        // same objects carries them.
                        if (resp.errorCode == 0 && (resp.complianceId > 0 || resp.jobId != 0))
                        {
                            if (compOptions != null)
                            {
                                compOptions.complianceId = resp.complianceId;
                                compOptions.searchId = resp.searchId;
                            }

                            if (compDirectorReq != null)
                            {
                                compDirectorReq.complianceId = resp.complianceId;
                                compDirectorReq.searchId = resp.searchId;
                            }

                            DebugLog.DebugLvl(LogSource, (int)TraceLevel.Error, "Submitted successfully, got complianceId [{0}]", resp.complianceId);

                            if (compDirectorReq != null)
                            {
                                DebugLog.DebugLvl(LogSource, (int)TraceLevel.Info, "Assigned the complianceId for next batch submission if any batches are available [{0}]", compDirectorReq.complianceId);
                            }

                            DebugLog.DebugLvl(LogSource, (int)TraceLevel.Info, "Job ID: [{0}]", resp.jobId);
                            DebugLog.DebugLvl(LogSource, (int)TraceLevel.Info, "SearchID: [{0}]", resp.searchId);
                        }
                        else
                        {
                            DebugLog.DebugLvl(LogSource, (int)TraceLevel.Error, "Received after batch submission, complianceId [{0}]", resp.complianceId);
                            DebugLog.DebugLvl(LogSource, (int)TraceLevel.Error, "errorCode [{0}]", resp.errorCode);
                            DebugLog.DebugLvl(LogSource, (int)TraceLevel.Error, "errorString [{0}]", resp.errorString);
                            DebugLog.DebugLvl(LogSource, (int)TraceLevel.Info, "The whole response [{0}]", response);
                            // resp is left filled in here so that the caller can still read
                            // errorCode and errorString.
                            return false;
                        }
                    }
                    else
                    {
                        // No rows from the procedure is logged and the method returns false
                        // with resp left null.
                        DebugLog.DebugLvl(LogSource, (int)TraceLevel.Error, "Received no response. [{0}]", string.Empty);
                        return false;
                    }


                }
                catch (Exception ex)
                {
                    // An exception after resp was created returns false with resp partly filled.
                    DebugLog.logException(LogSource, ex);
                    return false;
                }
            }
            catch (Exception x)
            {
                DebugLog.logException(LogSource, x);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Member names are used with ToString() as the column names of the insert procedure's
        /// result rows, so renaming a member changes which column is read.
        /// </summary>
        private enum Columns_SchedInsertPowerRstSearchPath
        {
            searchId,
            errorCode,
            errorString
        }

        /// <summary>
        /// Column names read from the power-restore procedure's result row for the job id and the
        /// legal-hold job id.
        /// </summary>
        private enum Columns_SchedPowerRstSearch
        {
            jobId,
            lhJobId
        }

    }
}
