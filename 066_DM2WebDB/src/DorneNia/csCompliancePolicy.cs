/*
 * Creates compliance director jobs in the DorneNia database through a stored procedure and then
 * hands them to the scheduler. SubmitComplianceDirector splits the request's search paths into
 * batches of at most 100. For each batch, SubmitBatch serializes the slice with ToXml, runs the
 * procedure and parses the response XML. It writes the returned complianceId and searchId back
 * onto the request and the options, so every later batch is added to the same compliance record.
 * SubmitComplianceDirector starts the job only once, after the last batch, and SubmitBulkJob does
 * the same work in one unbatched call. Two helpers rewrite and page the stored option XML rows,
 * and a static delimiter is shared across all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using TMMsgMsg;
using DM2WebLib.Utils;
using DM2ContentIndexingMsg;
using DM2WebLib;

namespace DM2WebDB.DorneNia
{
	/// <summary>
	/// Works on the keys copied from another database object and runs its commands through the
	/// helpers of csBase.
	/// </summary>
	sealed class csCompliancePolicy : csBase
    {
        const int START_JOB = 1;

        /// <summary>
        /// Delimiter for bulk insert rows. It is read once from the DMBulkInsert_Delim setting on
        /// first use, then shared by every instance for the life of the process.
        /// </summary>
        static string separator = null;

        /// <summary>
        /// Copies every key and value of v through the indexer, so this object is set up the same
        /// way as v.
        /// </summary>
        internal csCompliancePolicy(dbBase v)
        {
            foreach (string key in v.dmKeys())
                this[key] = v[key];
        }

        /// <summary>
        /// Returns false on the first failure. When finalSubmission is false the batches are only
        /// created, not started. resp ends up holding the last batch response or the scheduler
        /// response.
        /// </summary>
        internal bool SubmitComplianceDirector(DM2ContentIndexingMsg.ComplianceDirector compDirectorReq, DM2ContentIndexingMsg.ComplianceOptions compOptions, out DM2ContentIndexingMsg.ComplianceDirectorResp resp, string userGuid, bool finalSubmission)
        {
            string lCtx = "csCompliancePolicy:SubmitComplianceDirector";
            DM2WebLib.EvDebugDM2Wrapper evDebug = DM2WebLib.Utils.LogUtil.getLogger();
            resp = null;
            string SPName = string.Empty;
            // If the stored procedure name cannot be resolved, nothing is submitted and resp stays
            // null.
            if (!csBase.GetSPToExecute("SchedCreateJobForComplinaceDirector", "99999999999999999999", ref SPName))
                return false;
            
            int startIndex = 0;
            // compOptions and its searchPaths must be non-null here. With 250 paths the batches
            // are [0,100), [100,200) and [200,250). After the third batch startIndex is 250 and
            // endIndex is 250 + min(100, 0) = 250, so the loop ends.
            int endIndex = Math.Min(100, compOptions.searchPaths.Count);
            bool isReferenceCopy = false;
            if(compDirectorReq.complianceSteps !=null && compDirectorReq.complianceSteps.referenceCopy)
                isReferenceCopy = true;

            while (startIndex < endIndex && startIndex < compOptions.searchPaths.Count)
            {
                compDirectorReq.startJob = 0; // For MOSS, create a job, don't start it!
                // A successful batch copies the new complianceId into both objects, so the next
                // batch carries it. A failed batch aborts the loop, but batches already submitted
                // stay in the database.
                if (SubmitBatch(compDirectorReq, compOptions, evDebug, startIndex, endIndex, isReferenceCopy, SPName, out resp))
                {
                    startIndex = endIndex;
                    endIndex = startIndex + Math.Min(100, compOptions.searchPaths.Count - startIndex);
                }
                else
                {
                    return false;
                }
            }
            if (finalSubmission)
            {
                // Succeeds only if some batch, or an earlier call, produced a positive id and both
                // objects agree on it. With empty searchPaths and no earlier id, complianceId
                // stays 0 and the method returns false.
                if (compDirectorReq.complianceId > 0 && compDirectorReq.complianceId== compOptions.complianceId)
                {
                    compDirectorReq.startJob = 1;
                    TaskOperationType operationType = TaskOperationType.COMPLIANCE_DIRECTOR;
                    // A reference copy request is scheduled as the bulk operation type. Its
                    // batches also skip the job id update in SubmitBatch.
                    if (isReferenceCopy)
                        operationType = TaskOperationType.BULK_COMPLIANCE_DIRECTOR;
                    if (new csSchedule(this).SubmitRestoreToScheduler(compDirectorReq, compOptions, out resp,
                        operationType,
                        SubTaskType.COMPLIANCE_DIRECTOR, null, false, userGuid,false))
                    {
                        evDebug.DebugLvl(lCtx, 1, "Job Submitted Successfully to Scheduler for MOSS Compliance director");
                    }
                    else
                    {
                        evDebug.DebugLvl(lCtx, 1, "Failed to submit job to Scheduler for MOSS Compliance director");
                        return false;
                    }
                }
                else
                {
                    evDebug.DebugLvl(lCtx, 1, "Failed to submit any batches to Scheduler for MOSS Compliance director");
                    return false;
                }
            }

            return true;
        }

		private bool SubmitBatch(DM2ContentIndexingMsg.ComplianceDirector compDirectorReq, DM2ContentIndexingMsg.ComplianceOptions compOptions, EvDebugDM2Wrapper debug, int startIndex, int endIndex, bool isReferenceCopy, string SPNameToExecute, out DM2ContentIndexingMsg.ComplianceDirectorResp resp)
		{
			// Sends one slice of search paths and records the ids returned by the database on the
			// request and options. It returns false on an empty response, a database error code, a
			// zero complianceId or any exception.
			string lCtx = "csCompliancePolicy:SubmitBatch";
			string st = string.Empty;
			resp = null;;
			DataTable dt = new DataTable();
			try
			{
				// ToXml returns an empty string if the slice is empty and options is non-null.
				string compDirectorRequestXML = ToXml(compDirectorReq, compOptions, startIndex, endIndex);

				debug.DebugLvl(lCtx, 5, "Submitting compliance job options to dornenia. [{0}]", compDirectorRequestXML);

				SqlCommand cmd = new SqlCommand(SPNameToExecute);

				cmd.CommandType = CommandType.StoredProcedure;
				// The user id and sequence number parameters are fixed at 0 and empty; the request
				// details travel only in the XML.
				cmd.Parameters.AddWithValue("@i_userId", 0);
				cmd.Parameters.AddWithValue("@i_sequenceNumber", string.Empty);
				cmd.Parameters.AddWithValue("@xmlText", compDirectorRequestXML);
				// An empty result set returns false with resp left null.
				dt = doSelectCommand(cmd);

				if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
				{
					// The response XML is taken from the first column of the first row.
					st = dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : string.Empty;
					debug.DebugLvl(lCtx, 2, "Response XML for SchedCreateJobForComplinaceDirector job. XML :[{0}]", st);

					if (string.IsNullOrEmpty(st))
					{
						debug.DebugLvl(lCtx, 1, "Could not submit complianceOptions.Response received: [{0}] ", string.Empty);
						return false;
					}

					DM2ContentIndexingMsg.ComplianceDirectorResp complianceResp = new DM2ContentIndexingMsg.ComplianceDirectorResp();
					XMLHelper.ReadXml(st, complianceResp);
					// resp is set before the success check, so a caller can read errorCode and
					// errorString even when false is returned.
					resp = complianceResp;
					// Success needs both errorCode 0 and a positive complianceId.
					if (complianceResp.errorCode == 0 && complianceResp.complianceId > 0)
					{
                        if (compOptions != null)
                        {
                            //To Recover Job
                            compOptions.complianceId = complianceResp.complianceId;
                            compOptions.searchId = complianceResp.searchId;
                        }
						compDirectorReq.complianceId = complianceResp.complianceId;
						compDirectorReq.searchId = complianceResp.searchId;
						
                        //Update only logical job ids not for reference copy
                        if (!isReferenceCopy)
                            updateJobId(compDirectorReq, compOptions, (int)complianceResp.searchId, debug);

						debug.DebugLvl(lCtx, 1, "Submitted successfully, got complianceId [{0}]", complianceResp.complianceId);
						debug.DebugLvl(lCtx, 5, "Assigned the complianceId for next batch submission if any batches are available [{0}]", compDirectorReq.complianceId);
						debug.DebugLvl(lCtx, 5, "Job ID: [{0}]", complianceResp.jobId);
						debug.DebugLvl(lCtx, 5, "SearchID: [{0}]", complianceResp.searchId);
					}
					else
					{
						debug.DebugLvl(lCtx, 1, "Received after batch submission, complianceId [{0}]", complianceResp.complianceId);
						debug.DebugLvl(lCtx, 1, "errorCode [{0}]", complianceResp.errorCode);
						debug.DebugLvl(lCtx, 1, "errorString [{0}]", complianceResp.errorString);
						debug.DebugLvl(lCtx, 5, "The whole response [{0}]", st);
						return false;
					}
				}
				else
				{
					debug.DebugLvl(lCtx, 1, "Received no response. [{0}]", string.Empty);
					return false;
				}
			}
			catch (Exception e)
			{

				debug.DebugLvl(lCtx, 5, "Submit failed, error: [{0}], call stack:[{1}]", e.Message, e.StackTrace);
				return false;
			}
			return true;
        }

        /// <summary>
        /// Writes one delimited row per search path, taken from the whole compOptions list and not
        /// just the current slice, into a bulk file. It then calls BulkUpdateRestoreJobID with that
        /// file and jobId. Failures are only logged, because the method returns nothing to
        /// SubmitBatch.
        /// </summary>
        private void updateJobId(DM2ContentIndexingMsg.ComplianceDirector req, DM2ContentIndexingMsg.ComplianceOptions compOptions, int jobId ,EvDebugDM2Wrapper debug)
        {
            string lCtx = "csCompliancePolicy:updateJobId";

            if (compOptions != null && compOptions.searchPaths.Count > 0)
            {
                bool mxCreateStatus = true;
                dmBulkInsert bulkFile = new dmBulkInsert(req.userId);
                try
                {
                    bulkFile.initialize();
                    for (int i = 0; i < compOptions.searchPaths.Count; i++)
                    {
                        StringBuilder sBuilder = new StringBuilder();
                        // The setting is loaded lazily on first use. If it is null, the literal
                        // fallback on the next line is used instead.
                        if (separator == null)
                        {
                            separator = (new dmSetting(this).GetSetting("DMBulkInsert_Delim") ==
                                null ? "CV0X12" : (new dmSetting(this).GetSetting("DMBulkInsert_Delim").ToString()));
                        }

                        // Each row is ccId, archiveFileId and archiveFileOffset joined by the
                        // separator. For example, 2, 15 and 300 give "2" + separator + "15" +
                        // separator + "300".
                        sBuilder.Append(compOptions.searchPaths[i].ccId); sBuilder.Append(separator);
                        sBuilder.Append(compOptions.searchPaths[i].archiveFileId); sBuilder.Append(separator);
                        sBuilder.Append(compOptions.searchPaths[i].archiveFileOffset);

                        bulkFile.setValuesOnFile(sBuilder.ToString());
                    }
                    // The file is closed before the bulk update reads it through FileNameWithPath.
                    bulkFile.close();
                }
                catch (Exception e)
                {
                    debug.DebugLvl(lCtx, 1, "Exception Message: [{0}]", e.Message);
                    debug.DebugLvl(lCtx, 5, "Exception Stack: [{0}]", e.StackTrace);
                    mxCreateStatus = false;
                }

                // The update runs only if the file was written without an exception.
                if (mxCreateStatus && new DM2WebDB.SQL2005.sqlResultSet(this).BulkUpdateRestoreJobID(req.userId, jobId, bulkFile.FileNameWithPath, null))
                {
                    debug.DebugLvl(lCtx, 2, "Successfully updated the ERM INFORMATION MANAGEMENT JOB ID [{0}]", jobId);
                }
                else
                {
                    debug.DebugLvl(lCtx, 2, "Failed to update the ERM INFORMATION MANAGEMENT JOB ID [{0}]", jobId);
                }
            }
        }

        /// <summary>
        /// Builds the request XML from a copy of options that holds only the search paths in
        /// [startIndex, endIndex). With 250 paths, start 200 and end 300 are clamped to 200 and
        /// 250, giving 50 items. If options is null, the request is encoded with null options.
        /// </summary>
        internal string ToXml(DM2ContentIndexingMsg.ComplianceDirector compDirector, DM2ContentIndexingMsg.ComplianceOptions options, int startIndex, int endIndex)
        {
            ComplianceOptions latest = null;
            // Only take the search items of the current batch.
            if (options != null)
            {
                if (endIndex >= options.searchPaths.Count) endIndex = options.searchPaths.Count;
                if (startIndex >= endIndex) return "";
                latest = new ComplianceOptions();
                latest.moss = options.moss;
                latest.legalHold = options.legalHold;
                latest.complianceId = options.complianceId;
                latest.restoreToResultSet = options.restoreToResultSet;
                latest.saveToFile = options.saveToFile;
                latest.searchId = options.searchId;
                latest.searchRequest = options.searchRequest;
                latest.sendMail = options.sendMail;
                latest.tags = options.tags;
                latest.webUITags = options.webUITags;
                latest.searchPaths = new List<DM2ContentIndexingMsg.RstSearchItem>();
                for (int i = startIndex; i < endIndex; i++)
                {
                    RstSearchItem item = options.searchPaths[i];
                    // A null or empty exchLinkName is set to an empty string before the item is
                    // added to the slice.
                    if (String.IsNullOrEmpty(item.exchLinkName))
                    {
                        item.exchLinkName = String.Empty;
                    }
                    latest.searchPaths.Add(item);
                }

            }
            DM2ContentIndexingMsg.ComplianceDirector createJobReq = compDirector;
            // The trimmed copy is assigned as the options of the request that gets encoded.
            createJobReq.options= latest;
            return XMLHelper.encode(createJobReq);
        }
        /// <summary>
        /// To update Query XML in SchedAdminComplianceOptions Table.
        /// </summary>
        /// <param name="recordId">Record Id of the row to be updated</param>
        /// <param name="queryXml">XML string that needs to be updated in the table</param>
        /// <returns>Returns true if success</returns>
        internal bool UpdateCompliancePolicyRequestOption(int recordId, string queryXml)
        {
            // Overwrites the stored XML of one row by id. A null queryXml is stored as DBNull, and
            // the result of doCommand is returned as is.
            string updateSql = "UPDATE SchedAdminComplianceOptions SET xmlValue = @xmlValue WHERE id = @id";

            SqlCommand cmd = new SqlCommand(updateSql);
            cmd.Parameters.AddWithValue("@xmlValue", (object)queryXml ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@id", recordId);
            return csBase.doCommand(cmd);
        }

        /// <summary>
        /// Pages the rows with dataType 1 whose XML has a DM2ContentIndexing_SearchRequestOption
        /// root but no searchReq90 element. Rows are numbered by id, so offset 0 with pageSize 50
        /// returns row numbers 1 to 50.
        /// </summary>
        internal DataTable getLegacyCompliancePolicyRequests(int offset, int pageSize)
        {
            string[] selectSql = new string[]{  "SELECT * FROM ",
                                            "( ",
                                            "SELECT *, ROW_NUMBER() over (order by id) as rownum  FROM DorneNia..SchedAdminComplianceOptions ",
                                            "WHERE dataType = 1 AND xmlValue.exist('DM2ContentIndexing_SearchRequestOption/searchRequest/searchReq90') = 0 ",
                                            "AND xmlValue.exist('DM2ContentIndexing_SearchRequestOption') = 1 ",
                                            ") A WHERE A.rownum > {0} and A.rownum <= ({0} + {1}) ", "order by id "};
            string buf = string.Join(Environment.NewLine.ToString(), selectSql);
            // Both values are ints, formatted straight into the SQL text in place of the {0} and
            // {1} placeholders.
            buf = string.Format(buf, offset, pageSize);
            return csBase.doSafeSelect(buf);
        }

        /// <summary>
        /// Submits Bulk Job - Compliance Director
        /// </summary>
        public bool SubmitBulkJob(DM2ContentIndexingMsg.ComplianceDirector compDirectorReq, out DM2ContentIndexingMsg.ComplianceDirectorResp resp)
        {
            // Submits the whole request in a single call, with no batching and with a fixed
            // procedure name instead of one from GetSPToExecute. The job is then started with null
            // options and the request's own userId.
            string lCtx = "csCompliancePolicy:SubmitBulkJob";
            bool status = true;
            string st = string.Empty;
            DM2WebLib.EvDebugDM2Wrapper evDebug = DM2WebLib.Utils.LogUtil.getLogger();
            resp = null;
            try
            {
                // A null request or a blank userId returns false with error code 1001 in resp,
                // without touching the database.
                if (compDirectorReq == null || String.IsNullOrWhiteSpace(compDirectorReq.userId))
                {
                    resp = new DM2ContentIndexingMsg.ComplianceDirectorResp();
                    resp.errorCode = 1001;
                    resp.errorString = "Compliance director input is incomplete";
                    evDebug.DebugLvl(lCtx, 1, resp.errorString);
                    return false;
                }

                DataTable dt = new DataTable();
                // The request is encoded with XMLEncoder here, not with ToXml, so no search path
                // slicing takes place.
                string compDirectorRequestXML = XmlManagedMsg.XMLEncoder.encode(compDirectorReq);

                SqlCommand cmd = new SqlCommand("SchedCreateJobForComplinaceDirector");

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_userId", 0);
                cmd.Parameters.AddWithValue("@i_sequenceNumber", string.Empty);
                cmd.Parameters.AddWithValue("@xmlText", compDirectorRequestXML);
                dt = doSelectCommand(cmd);

                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    st = dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : string.Empty;
                    evDebug.DebugLvl(lCtx, 2, "Response XML for SchedCreateJobForComplinaceDirector job. XML :[{0}]", st);

                    if (string.IsNullOrEmpty(st))
                    {
                        evDebug.DebugLvl(lCtx, 1, "Could not submit complianceOptions.Response received: [{0}] ", string.Empty);
                        return false;
                    }

                    DM2ContentIndexingMsg.ComplianceDirectorResp complianceResp = new DM2ContentIndexingMsg.ComplianceDirectorResp();
                    XMLHelper.ReadXml(st, complianceResp);
                    resp = complianceResp;
                    if (complianceResp.errorCode == 0 && complianceResp.complianceId > 0)
                    {
                        //To Recover Job
                        compDirectorReq.complianceId = complianceResp.complianceId;
                        compDirectorReq.searchId = complianceResp.searchId;
                        evDebug.DebugLvl(lCtx, 1, "Submitted successfully, got complianceId [{0}]", complianceResp.complianceId);
                        evDebug.DebugLvl(lCtx, 1, "SearchID: [{0}]", complianceResp.searchId);

                        // The job is started right away because this is the only submission for
                        // it.
                        compDirectorReq.startJob = 1;

                        TaskOperationType operationType = TaskOperationType.COMPLIANCE_DIRECTOR;

                        // Passing null options means the scheduler receives only the request
                        // fields, including the ids set just above.
                        if (new csSchedule(this).SubmitRestoreToScheduler(compDirectorReq,null, out resp,
                            operationType,
                            SubTaskType.COMPLIANCE_DIRECTOR, null, false, compDirectorReq.userId, false))
                        {
                            evDebug.DebugLvl(lCtx, 1, "Job Submitted Successfully to Scheduler for Compliance director");
                        }
                        else
                        {
                            evDebug.DebugLvl(lCtx, 1, "Failed to submit job to Scheduler for MOSS Compliance director");
                            return false;
                        }
                    }
                    else
                    {
                        evDebug.DebugLvl(lCtx, 1, "Received after batch submission, complianceId [{0}]", complianceResp.complianceId);
                        evDebug.DebugLvl(lCtx, 1, "errorCode [{0}]", complianceResp.errorCode);
                        evDebug.DebugLvl(lCtx, 1, "errorString [{0}]", complianceResp.errorString);
                        evDebug.DebugLvl(lCtx, 5, "The whole response [{0}]", st);
                        return false;
                    }
                }
                else
                {
                    // An empty result returns false, with resp left null.
                    evDebug.DebugLvl(lCtx, 1, "Received no response. [{0}]", string.Empty);
                    // Ends with status false rather than returning early. The catch below does the
                    // same after logging the exception.
                    status = false;
                }
            }
            catch (Exception ex)
            {
                evDebug.logException(lCtx, ex);
                status = false;
            }

            return status;
        }   


    }
}
