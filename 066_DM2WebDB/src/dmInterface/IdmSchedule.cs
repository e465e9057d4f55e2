#region

using DM2ContentIndexingDataContract;
using CVGuiMsg;
using DM2ContentIndexingMsg;

#endregion

namespace DM2WebDB.dmInterface
{
    /// <summary>
    /// Ways to submit restores to the scheduler; they differ by message types and by what they
    /// return.
    /// </summary>
    public interface IdmSchedule
    {
        #region Methods

        // Called when an access node is available for restore
        bool SubmitRestoreToScheduler(string userGUID, InsertPowerRstSearchPathReq rstRequest, StartPowerRstSearchReq finalMessage,
                                      ref int jobId, ref int lhJobId, bool shouldStartRestore);

        /// <summary>
        /// Method expected to be called by third party by exposed API. Hence all message need to in clusive and not the 
        /// internal rich message between modules.
        /// Called when no access node is available for restore. Will be directed to scheduler and will be 
        /// executed when a access node is available
        /// </summary>
        /// <param name="rstRequest"></param>
        /// <returns>Returns the job id corresponding to the scheduler entry</returns>
        int SubmitRestoreToScheduler( CVGuiMsg.InsertPowerRstSearchPathReq rstRequest,
            string userGuid, int powerRestoreLimit, int restoreType);
        
        /// <summary>
        /// Method called from with in the CI Service, which in turn will add the details in the the database schedule
        /// tables and call the Scheduler for the job execution
        /// </summary>
        /// <param name="finalMessage"></param>
        /// <param name="lhRestoreReq"></param>
        /// <param name="isComplianceRestore"></param>
        /// <param name="userGuid"></param>
        /// <param name="isFolderRestore"></param>
        /// <returns></returns>
        int SubmitRestoreToScheduler(StartPowerRstSearchReq finalMessage, DM2ContentIndexingMsg.StartLegalHoldRestoreReq lhRestoreReq,
            bool isComplianceRestore, string userGuid,  bool isFolderRestore);

        /// <summary>
        /// Returns a compliance response message instead of a job ID.
        /// </summary>
        DM2ContentIndexingMsg.ComplianceDirectorResp SubmitRestoreToScheduler(StartPowerRstSearchReq finalMessage, string userGuid);
		/// <summary>
		/// Single-argument overload of the API entry point.
		/// </summary>
		int SubmitRestoreToScheduler( CVGuiMsg.InsertPowerRstSearchPathReq rstRequest);


		#endregion
    }
}
