using System;
using Microsoft.Win32;

namespace SharepointHelper
{
    /// <summary>
    /// Agent settings that the bridge servers share, read from the instance's document-agent key
    /// HKLM\SOFTWARE\PelveVel Systems\Galaxy\&lt;instance&gt;\MSSharepointDocAgent.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// True when the instance's bSkipSiteDiscovery value is above 0: the topology is then written
        /// without its site collections, for example for large farms.
        /// </summary>
        public bool ShouldSkipSiteDiscovery(string instance)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\PelveVel Systems\\Galaxy\\" + instance + "\\MSSharepointDocAgent"))
                {
                    return key != null && Convert.ToInt32(key.GetValue("bSkipSiteDiscovery", 0)) > 0;
                }
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The generation of the document server the agent runs against; the v2 bridge creates it before
    /// it writes its topology.
    /// </summary>
    public class CVSharePointVersion
    {
    }
}
