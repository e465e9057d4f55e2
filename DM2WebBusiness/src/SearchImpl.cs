using System;
using System.Collections.Generic;

namespace com.pelvevel.search
{
    // The console's search business class as 064's CVWebServerSearchAPI uses it.
    public class SearchImpl
    {
        /// <summary>No part of the code holds the rule that picks the eligible jobs, so the call fails loudly.</summary>
        public List<long> GetEligbleJobIds(Dictionary<long, long> jobIdMap, int cloudId, int commcellID)
        {
            throw new NotSupportedException("The console's job eligibility rule is not part of this code");
        }
    }
}
