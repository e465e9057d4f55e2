/*
 * Runs the 2003 bridge's topology, site backup and site restore jobs through AgentHost on a copy
 * of the sample farm, then checks the URLs and database names in the XML output.
 */
using System.IO;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.SPV2WSSBridge
{
    // the 2003 bridge's jobs, run by AgentHost on a copy of the sample farm
    public class SPV2WSSBridgeTests
    {
        [Fact]
        public void TopologyListsTheVirtualServersAndTheirSites()
        {
            string farm = FarmProgram.NewFarm(), output;
            // Unlike the v3 job, the wss2 topology job takes only the output file and no farm
            // folder.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-topology", "wss2", Path.Combine(farm, "topology.xml")));
            string xml = File.ReadAllText(Path.Combine(farm, "topology.xml"));
            Assert.Contains("http://intranet/sites/projects", xml);
            Assert.Contains("WSS_Content_My", xml);
        }

        [Fact]
        public void SiteBackupRestoresIntoAnotherVirtualServer()
        {
            string farm = FarmProgram.NewFarm(), output, file = Path.Combine(farm, "site.bak");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-backup-site", "wss2", "http://intranet", "http://intranet/sites/projects", file));
            // The restore names a different virtual server and a relative URL, with "1" as its
            // last argument. The site then appears under the my.intranet host in farm.xml.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-restore-site", "wss2", "http://my.intranet", "/sites/projects", file, "1"));
            Assert.Contains("url=\"http://my.intranet/sites/projects\"", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }
    }
}
