/*
 * Declares one contract for submitting a compliance director request, reporting success and
 * returning the response through an out parameter.
 */
#region

using DM2WebLib;
using DM2ContentIndexingMsg;

#endregion

namespace DM2WebDB.dmInterface
{
    public interface IdmCompliancePolicy
    {
        #region Methods

        bool SubmitComplianceDirector(ComplianceDirector compDirectorReq, ComplianceOptions compOptions, out ComplianceDirectorResp resp, string userGuid,bool finalSubmission);

        #endregion
    }
}
