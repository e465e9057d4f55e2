using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using DM2WebDB.SQL2005;
using DM2WebDB.DorneNia;
using DM2WebLib.Utils;
using XmlManagedMsg;
using DM2WebLib;
using DM2ContentIndexingMsg;
using System.Web.UI.WebControls;

namespace DM2WebDB
{
    /// <summary>
    /// Compliance policy access; submission and migration are delegated to csCompliancePolicy with
    /// this object's keys.
    /// </summary>
    public class dmCompliancePolicy : dbBase, dmInterface.IdmCompliancePolicy
    {

        public dmCompliancePolicy()
        {
            
        }

        public dmCompliancePolicy(dbBase v)
        {
            foreach (string k in v.dmKeys())
            {
                this[k] = v[k];
            }
        }


        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <returns></returns>
        public static dmInterface.IdmCompliancePolicy instance()
        {
            return new dmCompliancePolicy();
        }

        /// <summary>
        /// Creates a new instance copying the values of v
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static dmInterface.IdmCompliancePolicy instance(dbBase v)
        {
            return new dmCompliancePolicy(v);
        }

        /// <summary>
        /// This method is used for submiting Compliance Policy.
        /// </summary>
        /// <param name="compDirectorReq"></param>
        /// <param name="compOptions"></param>
        /// <param name="resp"></param>
        /// <param name="userGuid"></param>
        /// <param name="finalSubmission"></param>
        /// <returns></returns>
        public bool SubmitComplianceDirector(ComplianceDirector compDirectorReq, ComplianceOptions compOptions, out ComplianceDirectorResp resp, string userGuid, bool finalSubmission)
        {
            // resp is always assigned by the callee because it is an out parameter.
            return new csCompliancePolicy(this).SubmitComplianceDirector(compDirectorReq, compOptions, out resp, userGuid, finalSubmission);
        }


        /// <summary>
        /// The below function retreives a chunk of legacy compliance policy requests from db. We support 8.2SP2 requests only.
        /// RequestOption Field of Policy must be populated before callinng the function.The function populates the SearchRequestV90.properties
        /// before retuning the table
        /// offset refers to the current index into total requests to query
        /// pageSize refers to the number of requests to query
        ///</summary>
        public DataTable getLegacyCompliancePolicyRequests(int offset, int pageSize)
        {
            csCompliancePolicy csTask = new csCompliancePolicy(this);
            return csTask.getLegacyCompliancePolicyRequests(offset, pageSize);
        }

        /// <summary>
        /// This function gets legacy requests in chunks and for each request converts it to v90 format
        /// It reads 10 requests at a time and then calls SearchRequestConverter class
        /// </summary>
        /// <returns> returns 0 if all legacy requests migrated successfully else returns 2 (Failed).The return code is based on ProcessExitCode Enum values</returns>
        public ProcessExitCode migrateLegacyCompliancePolicyRequests()
        {
            DataTable requestTable = null;
            int offset = 0;
            ProcessExitCode retValue = ProcessExitCode.Success;
            // Pages through legacy requests 10 at a time until a page comes back null or empty.
            do
            {
                // The offset advances by 10 every page, so if updated rows drop out of the legacy
                // query, later offsets skip unmigrated rows; the page size and the increment must
                // stay equal.
                requestTable = getLegacyCompliancePolicyRequests(offset, 10);
                int numRecords = (requestTable != null) ? requestTable.Rows.Count : 0;

                if (numRecords > 0)
                {
                    LogUtil.getLogger().DebugLvl("dmQuery.migrateLegacyCompliancePolicyRequests",
                            EvDebug.CVDebug.LVL2,
                            "Retreived #{0} legacy compliance policy requests",
                            numRecords);
                }
                else
                {
                    LogUtil.getLogger().DebugLvl("dmQuery.migrateLegacyCompliancePolicyRequests",
                            EvDebug.CVDebug.LVL2,
                            "No legacy compliance policy requests found.",
                            numRecords);
                }

                offset += 10; // processing 10 requests/iteration

                if ((requestTable != null) && (requestTable.Rows.Count > 0))
                {

                    csCompliancePolicy csTask = new csCompliancePolicy(this);
                    int id = 0;
                    // Each row is handled on its own: a failure marks the run GENERAL_FAILURE but
                    // the rest of the page is still processed.
                    for (int index = 0; index < requestTable.Rows.Count; index++)
                    {
                        try
                        {
                            // Reset so that a parse failure before the id is read logs no stale id
                            // from the previous row.
                            id = 0;
                            string requestOption = string.Empty;
                            string updatedRequestOption = string.Empty;
                            requestOption = requestTable.Rows[index][Columns.xmlValue.ToString()].ToString();
                            id = Convert.ToInt32(requestTable.Rows[index][Columns.id.ToString()]);

                            SearchRequestOption reqObj = new SearchRequestOption();
                            reqObj = (SearchRequestOption)XMLDecoder.ReadXml(requestOption, reqObj);

                            LogUtil.getLogger().DebugLvl("dmQuery.migrateLegacyCompliancePolicyRequests",
                                EvDebug.CVDebug.LVL4,
                                "Attempting Migrating Search Request for Compliance Policy record Id = [{0}].",
                                id);

                            // convert request to V90 
                            SearchRequestConverter converter = new SearchRequestConverter(reqObj.searchRequest);
                            CVSearchReq v90Req = converter.getNewRequest();

                            // fill in requestOption with V90 version
                            reqObj.searchRequest.searchReq90 = v90Req;

                            updatedRequestOption = XMLHelper.encode(reqObj);

                            if (csTask.UpdateCompliancePolicyRequestOption(id, updatedRequestOption))
                            {
                                LogUtil.getLogger().DebugLvl("dmQuery.migrateLegacyCompliancePolicyRequests",
                                  EvDebug.CVDebug.LVL4,
                                    "Migrating Search Request to 9.0 format for Compliance Policy RecordId = [{0}] is successful.",
                                  id);
                            }
                            else
                            {
                                retValue = ProcessExitCode.Failed;
                                LogUtil.getLogger().DebugLvl("dmQuery.migrateLegacyCompliancePolicyRequests",
                                  EvDebug.CVDebug.LVL4,
                                    "Updating Migrated Search Request to 9.0 format for Compliance Policy RecordId = [{0}] ha failed",
                                  id);
                            }
                        }
                        catch (Exception ex)
                        {
                            retValue = ProcessExitCode.Failed;
                            if (id > 0)
                            {
                                LogUtil.getLogger().DebugLvl("dmQuery.migrateLegacyCompliancePolicyRequests",
                                  EvDebug.CVDebug.LVL4,
                                    "Migrating Search Request to 9.0 format for Compliance Policy RecordId = [{0}] has failed",
                                  id);
                            }
                            LogUtil.getLogger().logException("dmQuery.migrateLegacyCompliancePolicyRequests", ex);
                        }
                    }
                }

            } while (requestTable != null && requestTable.Rows != null && requestTable.Rows.Count > 0);
            // SUCCESS only if every row in every page decoded, converted and updated.
            return retValue;
        }
        /// <summary>
        /// Submits a bulk compliance job
        /// </summary>
        /// <param name="compDirectorReq"></param>
        /// <param name="resp"></param>
        /// <returns></returns>
        public bool SubmitBulkJob(ComplianceDirector compDirectorReq, out ComplianceDirectorResp resp)
        {

            return new csCompliancePolicy(this).SubmitBulkJob(compDirectorReq, out resp);
        }
    }
}
