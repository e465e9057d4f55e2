/*
 * Reads, saves and deletes tags and submits tag jobs by running stored procedures with XML request
 * text, then turns their result tables into tables, strings, lists, flags or ids. Most methods
 * first resolve a procedure name with GetSPToExecute and return an empty or failing value when
 * that fails. They then send a SqlCommand with a user id of 0 to doSelectCommand, or an exec
 * string to doSafeSelect, and most of them log exceptions and do not rethrow them. Tag queries are
 * sent as DM2ContentIndexing_GetTagsReq text. Job submission encodes ComplianceDirector objects
 * with XMLHelper.encode and decodes the first result cell into ComplianceDirectorResp.
 * SubmitTaggingJobOptions sends per-document tag operations with startJob 0 and hands back a
 * compliance id and search id through ref parameters, and SubmitTaggingJobToScheduler takes those
 * same two ids and sends startJob 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

using DM2WebLib.Utils;
using DM2WebLib;
using System.Collections;


namespace DM2WebDB.DorneNia
{
    /// <summary>
    /// The tag and job methods read none of the column values that the dbBase constructor copies
    /// in. Each call builds its own command and result objects, so the only link between calls is
    /// the ids passed from one job-submission method to the other.
    /// </summary>
    internal sealed class csTagging : csBase
    {
        /// <summary>
        /// Fixed description placed on every job that SubmitTaggingJobToScheduler sends.
        /// </summary>
        internal const String TAGGING_FROM_WEB = "Tagging from Web";

        /// <summary>
        /// Leaves the column values unset, which the tag and job methods below do not need.
        /// </summary>
        internal csTagging()
        {
        }

        /// <summary>
        /// Copies from v only the columns named in dmTagging.Columns, and only those whose value in
        /// v is not null, so a null value in v leaves the matching column of this object as it was.
        /// </summary>
        internal csTagging(dbBase v)
        {
            string[] cols = Enum.GetNames(typeof(dmTagging.Columns));
            foreach (string col in cols)
            {
                if (v[col] != null)
                    this[col] = v[col];
            }
        }

        #region Get Tags
        /// <summary>
        /// Retrieves the list of tags from the database.
        /// </summary>
        /// <param name="getTagsReq"> Could be either XML string, or XmlManagedMsg object</param>
        /// <param name="isMsgObject">true if the "getTagsReq" parameter is passed as managed msg object instead of XML string</param>
        /// <returns>xmlMsg object</returns>
        internal object GetTagInfo(object getTagsReq, bool isMsgObject)
        {
            // The user id always goes in as 0, and this table is handed to executeXMLOnSP together
            // with the request; whatever that call returns is passed back unchanged, with no
            // exception handling here.
            Hashtable xmlParams = new Hashtable();
            xmlParams.Add("@i_userId", 0);
            // With isMsgObject set, the names DM2ContentIndexingMsg and XmlManagedMsg go to
            // executeXMLOnSP along with the request object; otherwise the request is passed as it
            // is on the shorter overload.
            if (isMsgObject)
            {
                return executeXMLOnSP("DM2ContentIndexingMsg", "XmlManagedMsg", "DM2GetTagList", getTagsReq, xmlParams);
            }
            else
            {
                return executeXMLOnSP(getTagsReq, "DM2GetTagList", xmlParams);
            }
        }

        /// <summary>
        /// Runs a ready-made GetTagsReq text against the procedure resolved for DM2GetTagList and
        /// returns its result table. The single-GUID overload below feeds its built text here,
        /// while the ArrayList overload repeats the same steps itself.
        /// </summary>
        internal DataTable GetTagInfo(String getTagsReq)
        {
            string method = "csTagging:GetTagInfo";
            EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
            // The table starts empty, so an unresolved procedure name and a thrown exception both
            // return an empty table rather than null.
            DataTable dt = new DataTable();
            string SP_name = "";
            if (false == GetSPToExecute("DM2GetTagList", "99999999999999999999", ref SP_name))
                return dt;
            
            try
            {
                SqlCommand cmd = new SqlCommand(SP_name);
                cmd.CommandType = CommandType.StoredProcedure;

                // The request text goes into @i_xmlText unchanged.
                cmd.Parameters.AddWithValue("@i_userId", 0);
                cmd.Parameters.AddWithValue("@i_xmlText", getTagsReq);
                dt = doSelectCommand(cmd);                
            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown; any inner exception is logged as well,
                // and stack traces appear only at debug level 3.
                logger.Error(method, "Failed to execute the command [" + SP_name + "].");

                logger.Error(method, "Exception [{0}]. Error message ...\n\t{1}",
                    ex.GetType(), ex.Message);

                logger.DebugLvl(method, 3,
                    "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    logger.Error(method, "InnerException is [{0}]. Error message ...\n\t{1}",
                    ex.InnerException.GetType(), ex.InnerException.Message);

                    logger.DebugLvl(method, 3,
                    "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }
            }

            return dt;
        }


        /// <summary>
        /// This function contructs the request string which is required for 
        /// retreiving tags.
        /// </summary>
        /// <param name="TagGUID">Tag ID</param>
        /// <param name="attribute">Attributes of the tag</param>
        /// <returns></returns>
        internal DataTable GetTagInfo(String TagGUID, Int32 attribute, EDMEnabledDisabledTag isEnabled)
        {
            EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
            
            String getTagsReq = "";
            // A null GUID is handled like an empty one, which leaves the request without any tags
            // element, so it carries only the attribute and enabled values.
            if (TagGUID == null)
                TagGUID = "";

            getTagsReq = "";
            object tmp = getTagsReq;
            // Example: attribute 3 and TagGUID "t1" give <DM2ContentIndexing_GetTagsReq
            // isTableOutput="1" attribute="3" enabled="N" ><tags id="t1"
            // /></DM2ContentIndexing_GetTagsReq>, where N is the integer value of isEnabled.
            getTagsReq = "<DM2ContentIndexing_GetTagsReq" +
            " isTableOutput=\"1\"" +
            " attribute=\"" + attribute.ToString() + "\"" +
            " enabled=\"" + (int) isEnabled + "\"" + 
            " >"; 

            // Only the GUID goes through Utilities.FormatXMLString; attribute and enabled are
            // integers and are inserted as digits.
            if (TagGUID.Length > 0)
                getTagsReq = getTagsReq + "<tags id=\"" + Utilities.FormatXMLString(TagGUID) + "\" />";

            getTagsReq = getTagsReq + "</DM2ContentIndexing_GetTagsReq>";

            // call to the actual funciton, which process the result string:
            return GetTagInfo(getTagsReq);
        }

        /// <summary>
        /// This function contructs the request string which is required for 
        /// retreiving tags.
        /// </summary>
        /// <param name="TagGUIDList">Tag IDs</param>
        /// <param name="attribute">Attributes of the tag</param>
        /// <returns></returns>
        internal DataTable GetTagInfo(ArrayList TagGUIDList, Int32 attribute, EDMEnabledDisabledTag isEnabled)
        {
            EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
            DataTable dt = new DataTable();

            String getTagsReq = "";
         
            getTagsReq = "";
            object tmp = getTagsReq;
            // Same opening element as the single-GUID overload; one tags element per list entry
            // follows.
            getTagsReq = "<DM2ContentIndexing_GetTagsReq" +
            " isTableOutput=\"1\"" +
            " attribute=\"" + attribute.ToString() + "\"" +
            " enabled=\"" + (int) isEnabled + "\"" + 
            " >";
            // A null or empty list gives a request with no tags element. Entries are written in
            // list order, each turned into text with ToString before formatting, and a repeated
            // entry is written again.
            if (TagGUIDList != null)
            {
                for (int i = 0; i < TagGUIDList.Count; i++)
                {
                    getTagsReq = getTagsReq + "<tags id=\"" + Utilities.FormatXMLString(TagGUIDList[i].ToString()) + "\" />";
                }   
            }
                getTagsReq = getTagsReq + "</DM2ContentIndexing_GetTagsReq>";

                string SP_name = "";
                // From here the steps match GetTagInfo(String): resolve the DM2GetTagList
                // procedure, return the empty table if that fails, and log any exception without
                // rethrowing it.
                if (false == GetSPToExecute("DM2GetTagList", "99999999999999999999", ref SP_name))
                    return dt;
                try
                {
            
                    SqlCommand cmd = new SqlCommand(SP_name);
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@i_userId", 0);
                    cmd.Parameters.AddWithValue("@i_xmlText", getTagsReq);
                    dt = doSelectCommand(cmd);
                }
                catch (Exception ex)
                {
                    logger.Error("csTagging::GetTagInfo", "Failed to execute the command [" + SP_name + "].");

                    logger.Error("csTagging::GetTagInfo", "Exception [{0}]. Error message ...\n\t{1}",
                        ex.GetType(), ex.Message);

                    logger.DebugLvl("csTagging::GetTagInfo", 3,
                        "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                    if (ex.InnerException != null)
                    {
                        logger.Error("csTagging::GetTagInfo", "InnerException is [{0}]. Error message ...\n\t{1}",
                        ex.InnerException.GetType(), ex.InnerException.Message);

                        logger.DebugLvl("csTagging::GetTagInfo", 3,
                        "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                    }
                }

                return dt;
        }

        #endregion

        #region saveTags
        /// <summary>
        /// Saves the tag
        /// </summary>
        /// <param name="tagOperationXml">Tag operation request XML</param>
        /// <returns></returns>
        internal string SaveTag(String tagOperationXml)
        {
            EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
            // isEnabled holds the text returned to the caller: the procedure's first result cell,
            // an empty string, or the fixed error message.
            string isEnabled = string.Empty;
            string SP_name = "";
            // If the procedure name cannot be resolved, a fixed message text is returned. The
            // same text is returned when the call throws.
            if (false == GetSPToExecute("DM2PerformTagOperation", "99999999999999999999", ref SP_name))
                return "Unexpected error while performing save tag operation.";
            DataTable dt = new DataTable();
            try
            {

                SqlCommand cmd = new SqlCommand(SP_name);
                cmd.CommandType = CommandType.StoredProcedure;

                // User id and locale id are both sent as 0, and the operation XML is passed
                // through unchanged.
                cmd.Parameters.AddWithValue("@i_userId", 0);
                cmd.Parameters.AddWithValue("@i_localeId", 0);
                cmd.Parameters.AddWithValue("@i_xmlText", tagOperationXml);                
                dt = doSelectCommand(cmd);
                // A result with no rows and a first cell holding empty text both reach the caller
                // as an empty string.
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    // The returned text is the first cell of the first row. It is empty when no
                    // rows come back.
                    isEnabled = dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : string.Empty;
                }

            }
            catch (Exception e)
            {
                // The full exception text, stack included, is logged here; the caller sees only
                // the fixed message.
                logger.Error("csTagging::SaveTag", "Unexpected error occurred: [{0}]", e.ToString());
                isEnabled = "Unexpected error while performing save tag operation.";

            }
            return isEnabled;
        }
    

        

        /// <summary>
        /// Reads the errorMessage attribute from a CVGui_GenericResp document held in the first
        /// cell of the first row. A null or empty table, or any other root element, gives an empty
        /// string.
        /// </summary>
        internal string getErrorString(System.Data.DataTable genErrTable)
        {
            string errorString = string.Empty;
            if (genErrTable != null && genErrTable.Rows != null && genErrTable.Rows.Count > 0)
            {
                string dataStr = genErrTable.Rows.Count > 0 ? genErrTable.Rows[0][0].ToString() : string.Empty;
                XmlDocument doc = new XmlDocument();
                // With no resolver set, LoadXml does not fetch external resources, such as DTDs,
                // that the text refers to.
                doc.XmlResolver = null;
                // Parsing is not inside a try block, so text that is not well-formed XML makes
                // LoadXml throw to the caller.
                doc.LoadXml(dataStr);
                if (doc != null && doc.DocumentElement.Name == "CVGui_GenericResp")
                {
                    // If the root is CVGui_GenericResp but has no errorMessage attribute, the
                    // indexer returns null and reading Value throws.
                    errorString = doc.DocumentElement.Attributes["errorMessage"].Value;                   

                }
            }
            return errorString;
        }

        #endregion

        #region Delete tag
        /// <summary>
        /// This function deletes the tag.
        /// </summary>
        /// <param name="tagOperation">Tag operation request</param>
        /// <returns>deletion status</returns>
        internal object ModifyTag(object tagOperation)
        {
            // Locale id and user id both go in as 0. The request is run against
            // DM2PerformTagDelete through executeXMLOnSP, and its result is returned as is, with
            // no exception handling here.
            Hashtable xmlParams = new Hashtable();
            xmlParams.Add("@i_localeId", 0);
            xmlParams.Add("@i_userId", 0);
            return executeXMLOnSP(tagOperation, "DM2PerformTagDelete", xmlParams);
        }
        #endregion

        #region Tagging Scheduler
        /// <summary>
        /// Submit the Tagging Job
        /// </summary>
        /// <param name="complianceId"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        internal bool SubmitTaggingJobToScheduler(Int32 complianceId, ref Int32 jobId, String UserGUID, int cloudId, int searchId)
        {
            // Returns true only when the procedure returns a row whose first cell is non-empty XML
            // and whose decoded errorCode is 0; every other path, including a thrown exception,
            // returns false.
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            String respXmlMsg = string.Empty;
            int taskId = 0;
            int errorCode = 0;
            String errorString = "";
            string SP_name = "";
            if (false == GetSPToExecute("SchedCreateJobForComplinaceDirector", "99999999999999999999", ref SP_name))
                return false;
            DataTable dt = new DataTable();
            try
            {
                // The request asks for the tag step only, with the given compliance id, search id,
                // user GUID and cloud id, and with startJob set to 1.
                DM2ContentIndexingMsg.ComplianceDirector compDirectorObj = new DM2ContentIndexingMsg.ComplianceDirector();
                compDirectorObj.description = TAGGING_FROM_WEB;
                compDirectorObj.complianceId = (UInt32)complianceId;
                compDirectorObj.userId = UserGUID;
                // Cloud ids of zero or below are sent as 0: for example, -3 becomes 0 and 7 stays
                // 7.
                compDirectorObj.cloudId = (UInt32)(cloudId > 0 ? cloudId : 0);
                compDirectorObj.compliancePolicyName = String.Empty;
                DM2ContentIndexingMsg.ComplianceSelection compSelecttionObj = new DM2ContentIndexingMsg.ComplianceSelection();
                compSelecttionObj.tag = true;
                compDirectorObj.complianceSteps = compSelecttionObj;
                // The search id is set both on the director object and on its options.
                compDirectorObj.searchId = (uint)searchId;
                DM2ContentIndexingMsg.ComplianceOptions compOptObj = new DM2ContentIndexingMsg.ComplianceOptions();
                compOptObj.searchId = (uint)searchId;
                compDirectorObj.options = compOptObj;
                compDirectorObj.startJob = 1;

                // The encoded XML is logged at level 5 before it is sent.
                string xmlStr = DM2WebLib.XMLHelper.encode(compDirectorObj);
                logger.DebugLvl("csTagging::SubmitTaggingJobToScheduler", 5, "Submit Tagging Job: [{0}]", xmlStr);

                SqlCommand cmd = new SqlCommand(SP_name);
                cmd.CommandType = CommandType.StoredProcedure;

                // The sequence number is sent as an empty string, and the XML goes into @xmlText
                // rather than the @i_xmlText used by the tag queries.
                cmd.Parameters.AddWithValue("@i_userId", 0);
                cmd.Parameters.AddWithValue("@i_sequenceNumber", String.Empty);
                cmd.Parameters.AddWithValue("@xmlText", xmlStr);
                dt = doSelectCommand(cmd);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    respXmlMsg = dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : string.Empty;
                    if (string.IsNullOrEmpty(respXmlMsg))
                    {
                        logger.DebugLvl("csTagging::SubmitTaggingJobToScheduler", 1, "Could not submit complianceOptions for tagging."
                        + "Response received: [{0}] ", string.Empty);
                        return false;
                    }
                    DM2ContentIndexingMsg.ComplianceDirectorResp resp = new DM2ContentIndexingMsg.ComplianceDirectorResp();
                    DM2WebLib.XMLHelper.ReadXml(respXmlMsg, resp);
                    // jobId is written back before errorCode is checked, so the caller sees the
                    // returned job id even when the method returns false because errorCode is
                    // non-zero.
                    jobId = (int)resp.jobId;
                    taskId = (int)resp.taskId;
                    errorCode = (int)resp.errorCode;
                    errorString = resp.errorString;
                   

                    // A non-zero errorCode counts as failure, and its errorString is logged.
                    if (errorCode != 0)
                    {
                        logger.Error("csTagging::SubmitTaggingJobToScheduler", "Error: [{0}]", errorString);
                        logger.Error("csTagging::SubmitTaggingJobToScheduler", "Failed to submitted the Tagging Job.");
                        return false;
                    }
                    logger.DebugLvl("csTagging::SubmitTaggingJobToScheduler", 1, "Submitted Tagging Job successfully, got jobID[{0}]", jobId);
                    logger.DebugLvl("csTagging::SubmitTaggingJobToScheduler", 5, "response received: [{0}] ", resp);
                }
                else
                {
                    logger.Error("csTagging::SubmitTaggingJobToScheduler", "Failed to submit the Tagging Job.");
                    return false;
                }
            }
            catch (Exception e)
            {
                // The exception is logged with the current jobId, which still holds the caller's
                // value unless the exception came after the response was decoded.
                logger.Error("csTagging::SubmitTaggingJobToScheduler", "Exception received [{1}], got jobID[{0}]", jobId, e.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the tag operations in itemsToTag, built by getTagOptionsXML with startJob 0, to
        /// the same procedure that SubmitTaggingJobToScheduler uses. When a response is decoded,
        /// the returned compliance id and search id are written back through the ref parameters.
        /// </summary>
        internal bool SubmitTaggingJobOptions(ref Int32 complianceId, DataTable itemsToTag, ref int searchId, String userGUID, int cloudId)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            int errorCode = 0;
            String errorString = "";
            String respXmlMsg = string.Empty;
            string SP_name = "";
            // An unresolved procedure name returns false, and complianceId and searchId stay
            // unchanged.
            if (false == GetSPToExecute("SchedCreateJobForComplinaceDirector", "99999999999999999999", ref SP_name))
                return false;

            try
            {
                DataTable dt = new DataTable();
                // The incoming complianceId is placed in the request, and the returned one
                // replaces it below.
                String compOptXmlMsg = getTagOptionsXML(complianceId, itemsToTag, userGUID, cloudId);
                logger.DebugLvl("csTagging::SubmitTaggingJobOptions", 5, "Submitting tagging job options to dornenia [{0}]", string.Empty);

                SqlCommand cmd = new SqlCommand(SP_name);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@i_userId", 0);
                cmd.Parameters.AddWithValue("@i_sequenceNumber", String.Empty);
                cmd.Parameters.AddWithValue("@xmlText", compOptXmlMsg);
                dt = doSelectCommand(cmd);


                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    respXmlMsg = dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : string.Empty;
                    if (string.IsNullOrEmpty(respXmlMsg))
                    {
                        logger.DebugLvl("csTagging::SubmitTaggingJobOptions", 1, "Could not submit complianceOptions for tagging."
                        + "Response received: [{0}] ", string.Empty);
                        return false;
                    }
                    DM2ContentIndexingMsg.ComplianceDirectorResp resp = new DM2ContentIndexingMsg.ComplianceDirectorResp();
                    DM2WebLib.XMLHelper.ReadXml(respXmlMsg, resp);
                    // complianceId and searchId are overwritten before errorCode is checked, so
                    // they hold the response's values even when the method returns false.
                    complianceId = (int)resp.complianceId;
                    errorCode = (int)resp.errorCode;
                    errorString = resp.errorString;
                    searchId = (int)resp.searchId;

                    if (errorCode != 0)
                    {
                        logger.Error("csTagging::SubmitTaggingJobOptions", "Error: [{0}]", errorString);
                        logger.Error("csTagging::SubmitTaggingJobOptions", "Failed to submitted Tag options, complianceId [{0}]", complianceId);
                        logger.DebugLvl("csTagging::SubmitTaggingJobOptions", 5, "Response received [{0}]", respXmlMsg);
                        return false;
                    }
                    logger.DebugLvl("csTagging::SubmitTaggingJobOptions", 1, "Tag options submitted successfully, complianceId [{0}]", complianceId);
                    logger.DebugLvl("csTagging::SubmitTaggingJobOptions", 5, "Response Received[{0}]", respXmlMsg);
                }
                else
                {
                    // A result with no rows counts as failure, and the ids stay as the caller
                    // passed them.
                    logger.Error("csTagging::SubmitTaggingJobOptions", "Failed to submitted Tag options, complianceId [{0}]", complianceId);
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one raised while building the request XML, is logged
                // with its message and stack and turned into false.
                logger.Error("csTagging::SubmitTaggingJobOptions", "Failed to submitted Tag options, complianceId [{0}], error: [{1}], call stack:[{2}]", complianceId, e.Message, e.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Groups the rows of itemsToTag into one TagItem for each run of consecutive rows sharing
        /// a ResultSetID. Each TagItem holds one TagOperation per row, and the result is encoded in
        /// a ComplianceDirector.
        /// </summary>
        internal string getTagOptionsXML(int complianceId, DataTable itemsToTag, String userGUID, int cloudId)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            DM2ContentIndexingMsg.ComplianceDirector compDirectorObj = new DM2ContentIndexingMsg.ComplianceDirector();

            // A null or empty table skips all of this, and the encoded director then carries none
            // of the fields set below.
            if (itemsToTag != null && itemsToTag.Rows != null && itemsToTag.Rows.Count > 0)
            {
                DM2ContentIndexingMsg.ComplianceOptions compOptObj = new DM2ContentIndexingMsg.ComplianceOptions();
                // prevDocumentID holds the ResultSetID of the group being filled. It starts empty,
                // so the first row starts a new group unless its own ResultSetID is also empty,
                // which Convert.ToString gives for DBNull.
                string prevDocumentID = "";
                string documentId = "";
                DM2ContentIndexingMsg.TagItem tagItemObj = null;
                DM2ContentIndexingMsg.TagOperation compTagOperationObj = null;
                compOptObj.webUITags = new List<DM2ContentIndexingMsg.TagItem>();
                for (int row = 0; row < itemsToTag.Rows.Count; row++)
                {
                    compTagOperationObj = new DM2ContentIndexingMsg.TagOperation();
                    documentId = Convert.ToString(itemsToTag.Rows[row][dmTagging.Columns_GetItemsToSyncWithCIServer.ResultSetID.ToString()]);
                    // Rows must arrive grouped by ResultSetID. For example, ResultSetIDs A, A, B
                    // give two TagItems, A with two operations and B with one, but A, B, A give
                    // three TagItems, two of them for A.
                    if (!prevDocumentID.Equals(documentId))
                    {
                        // The empty starting value keeps the null tagItemObj from being added
                        // before the first group exists.
                        if (prevDocumentID.Length != 0)
                        {
                            compOptObj.webUITags.Add(tagItemObj);
                        }
                        tagItemObj = new DM2ContentIndexingMsg.TagItem();
                        tagItemObj.TagInfo = new List<DM2ContentIndexingMsg.TagOperation>();
                        tagItemObj.archiveFileId = Convert.ToInt32(itemsToTag.Rows[row][dmTagging.Columns_GetItemsToSyncWithCIServer.aFileId.ToString()]);
                        // The file offset is unboxed straight to Int64, so that column must hold a
                        // 64-bit integer; the other numeric fields go through Convert and accept
                        // other numeric types.
                        tagItemObj.archiveFileOffset = (Int64)itemsToTag.Rows[row][dmTagging.Columns_GetItemsToSyncWithCIServer.aFileOffset.ToString()];
                        tagItemObj.ccId = Convert.ToInt32(itemsToTag.Rows[row][dmTagging.Columns_GetItemsToSyncWithCIServer.CommcellNumber.ToString()]);
                        // Every item is typed as email, whatever the row holds.
                        tagItemObj.type = DM2ContentIndexingMsg.TaggingType.email;
                        // The item's documentId comes from the documentID column, while grouping
                        // uses ResultSetID.
                        tagItemObj.documentId = Convert.ToString(itemsToTag.Rows[row][dmTagging.Columns_GetItemsToSyncWithCIServer.documentID.ToString()]);
                        prevDocumentID = documentId;
                    }
                    // Every row, including one that opened a new group, adds one operation built
                    // from its TagOperation and TagID columns.
                    compTagOperationObj.operationType = Utilities.GetOperationTypeEnum(itemsToTag.Rows[row][dmTagging.Columns_GetItemsToSyncWithCIServer.TagOperation.ToString()]);
                    compTagOperationObj.tagId = Convert.ToString(itemsToTag.Rows[row][dmTagging.Columns_GetItemsToSyncWithCIServer.TagID.ToString()]);
                    tagItemObj.TagInfo.Add(compTagOperationObj);
                   
                }
                // Inside the loop a group is added only when the next group starts, so the last
                // group is added here.
                compOptObj.webUITags.Add(tagItemObj);

                compDirectorObj.options = compOptObj;
                // startJob is 0 here, against 1 in SubmitTaggingJobToScheduler.
                compDirectorObj.startJob = 0;
                compDirectorObj.userId = userGUID;
                // Cloud ids of zero or below are sent as 0, as in SubmitTaggingJobToScheduler.
                compDirectorObj.cloudId = (UInt32)(cloudId > 0 ? cloudId : 0);
                compDirectorObj.complianceId = (UInt32)complianceId;
                DM2ContentIndexingMsg.ComplianceSelection compSelecttionObj = new DM2ContentIndexingMsg.ComplianceSelection();
                compSelecttionObj.tag = true;
                compDirectorObj.complianceSteps = compSelecttionObj;
                logger.DebugLvl("csTagging::getTagOptionsXML", 1, "Number of Items submitted for tagging: [{0}]", compOptObj.webUITags.Count);
            }
            return DM2WebLib.XMLHelper.encode(compDirectorObj); 
        }

        #endregion

        #region Is Tagging License valid
        /// <summary>
        /// Checks if the user has tagging license.
        /// </summary>
        /// <returns></returns>
        internal Boolean IsTaggingLicenseValid()
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            Boolean isLicenseValid = false;
            Int32 valOutput = 0;
            DataTable dt = new DataTable();

            string SP_name = "";
            if (false == GetSPToExecute("IsValidTaggingLicense", "99999999999999999999", ref SP_name))
                return false;

            try
            {
                // The procedure runs with no parameters, as a plain exec statement through
                // doSafeSelect.
                string selectStr = "exec " + SP_name;
                dt = doSafeSelect(selectStr);
             }
             catch (Exception ex)
             {
                 // Any failure to run it is logged and reported as no valid license.
                 logger.Error("csTagging::IsTaggingLicenseValid", "Failed to execute the command [" + SP_name + "].");

                 logger.Error("csTagging::IsTaggingLicenseValid", "Exception [{0}]. Error message ...\n\t{1}",
                     ex.GetType(), ex.Message);

                 logger.DebugLvl("csTagging::IsTaggingLicenseValid", 3,
                     "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                 if (ex.InnerException != null)
                 {
                     logger.Error("csTagging::IsTaggingLicenseValid", "InnerException is [{0}]. Error message ...\n\t{1}",
                     ex.InnerException.GetType(), ex.InnerException.Message);

                     logger.DebugLvl("csTagging::IsTaggingLicenseValid", 3,
                     "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                 }
                 return false;
             }

            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                // Only the retVal column of the first row counts: DBNull or 0 gives false, and any
                // other integer gives true, so retVal 1 yields true.
                Object cellVal = dt.Rows[0][(dmTagging.IsTaggingLicenseValid_Columns.retVal).ToString()];
                if (!cellVal.Equals(DBNull.Value))
                {
                    valOutput = Convert.ToInt32(dt.Rows[0][(dmTagging.IsTaggingLicenseValid_Columns.retVal).ToString()]);
                }
                if (valOutput == 0)
                    isLicenseValid = false;
                else
                    isLicenseValid = true;
                dt = null;
            }
            else
            {
                // A null or empty result also counts as no valid license.
                isLicenseValid = false;
            }

            // Only the negative result is logged, at debug level 5.
            if (!isLicenseValid)
                logger.DebugLvl("csTagging::IsTaggingLicenseValid", 5, "Tagging Licence Validation failed.");

            return isLicenseValid;
        }

        #endregion \\ End - Is Tagging License valid

        /// <summary>
        /// Retrieves a list of blacklisted tags
        /// </summary>
        /// <returns></returns>
        internal List<string> GetBlacklistedTagList()
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            DataTable papersToReturnDT = new DataTable();
            String cmd2Execute = string.Empty;
            // Ids are returned in result-row order, and the list stays empty if the procedure name
            // cannot be resolved.
            List<string> tagIds = new List<string>();


            string SP_name = "";
            if (false == GetSPToExecute("DM2GetBlackListedTags", "99999999999999999999", ref SP_name))
                return tagIds;
            try
            {
                // The procedure runs with no parameters, as a plain exec statement through
                // doSafeSelect.
                string selectStr = "exec " + SP_name;
                papersToReturnDT = doSafeSelect(selectStr);

                
                    foreach (DataRow row in papersToReturnDT.Rows)
                    {
                        // Rows whose TagID is null, DBNull or empty text are skipped, since DBNull
                        // becomes an empty string through ToString; repeated ids are kept.
                        if (row[dmTagging.Columns.TagID.ToString()] != null && !String.IsNullOrEmpty(row[dmTagging.Columns.TagID.ToString()].ToString()))
                        {
                            tagIds.Add(row[dmTagging.Columns.TagID.ToString()].ToString());
                            // The name column is read only for this log line. Its arguments are
                            // built whatever the log level, so a result without that column throws
                            // here and the catch block returns an empty list.
                            logger.DebugLvl("csTagging::GetBlacklistedTagList", 4, "Got blacklisted tag ID[{0}], name[{1}]"
                                , row[dmTagging.Columns.TagID.ToString()].ToString()
                                , row[dmTagging.Columns.name.ToString()].ToString()
                                );
                        }
                    }
                

            }
            catch (Exception ex)
            {
                logger.Error("csTagging::GetBlacklistedTagList", "Failed to execute the command [" + SP_name + "].");

                logger.Error("csTagging::GetBlacklistedTagList", "Exception [{0}]. Error message ...\n\t{1}",
                    ex.GetType(), ex.Message);

                logger.DebugLvl("csTagging::GetBlacklistedTagList", 3,
                    "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);

                if (ex.InnerException != null)
                {
                    logger.Error("csTagging::GetBlacklistedTagList", "InnerException is [{0}]. Error message ...\n\t{1}",
                    ex.InnerException.GetType(), ex.InnerException.Message);

                    logger.DebugLvl("csTagging::GetBlacklistedTagList", 3,
                    "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);

                }


                // Clearing drops any ids collected before the failure, so the caller gets either
                // the full list or an empty one.
                tagIds.Clear();
            }
            return tagIds;
        }

        /// <summary>
        /// Names match the fields that SubmitTaggingJobToScheduler reads from
        /// ComplianceDirectorResp.
        /// </summary>
        private enum Columns_SchedCreateJobForComplinaceDirector
        {
            jobId,
            taskId,
            errorCode,
            errorString
        };


        
        /// <summary>
        /// Names match the fields that SubmitTaggingJobOptions reads from ComplianceDirectorResp.
        /// </summary>
        private enum Columns_SchedInsertComplianceJobOptions
        {
            complianceId,
            errorCode,
            errorString, 
            searchId
        };

        
    }
}
