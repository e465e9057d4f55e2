using System;
using DM2ContentIndexingDataContract;

namespace com.pelvevel.biz.restore
{
    // The console's restore-all business class as 064's SearchResultsManager uses it.
    public class RestoreAll
    {
        /// <summary>No part of the code holds the console's restore-all submission, so the call fails loudly.</summary>
        public CVGuiDataContract.StartPowerRestoreResp restoreAll(RestoreAllReq req, bool addToContainer, bool addToScheduler, int jobId, EventOperation evtOp)
        {
            throw new NotSupportedException("The console's restore-all submission is not part of this code");
        }
    }
}
