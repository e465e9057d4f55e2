using System;
using DM2ContentIndexingMsg;

namespace DM2WebBusiness
{
    public delegate void SetQuitFlag();

    // The console's bulk-operation service as 064's CVBulkOperationJob uses it: it takes a
    // compliance-director request for a job and reports back through these fields.
    public class ServiceRequest
    {
        /// <summary>Set by the running operation; called when the job is asked to quit.</summary>
        public SetQuitFlag delgSetQuitFlag;
        public bool considerStatusAsJob;
        public Int64 searchHits;

        /// <summary>No part of the code holds the console's bulk-operation logic, so a submit fails loudly.</summary>
        public bool SubmitOperation(ComplianceDirector compDirector, int jobId)
        {
            throw new NotSupportedException("The console's bulk-operation service is not part of this code");
        }
    }
}
