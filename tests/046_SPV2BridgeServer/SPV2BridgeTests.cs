using System.IO;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.SPV2Bridge
{
    // the 2003 portal bridge's jobs, run by AgentHost on a copy of the sample farm
    public class SPV2BridgeTests
    {
        [Fact]
        public void RestoredPortalIsInTheTopologyUntilDeleted()
        {
            string farm = FarmProgram.NewFarm(), output;
            string[] restore = { "portal-restore", "http://portal", "http://intranet", "SQL1", "Portal_SITE", "SQL1", "Portal_PROF", "SQL1", "Portal_SERV" };
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, restore));
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, restore));
            Assert.Contains("A portal site already exists", output);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-topology", "v2", Path.Combine(farm, "topology.xml")));
            string xml = File.ReadAllText(Path.Combine(farm, "topology.xml"));
            Assert.Contains("<PortalURL>http://portal</PortalURL>", xml);
            Assert.Contains("Initial Catalog=Portal_PROF", xml);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-prepare", "http://portal"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-delete", "http://portal"));
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-prepare", "http://portal"));
        }

        [Fact]
        public void TopologyLockIsRefusedWhileHeldUnlessForced()
        {
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-lock", "0"));
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-lock", "0"));
            Assert.Contains("locked by", output);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-lock", "1"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-release"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-lock", "0"));
        }

        [Fact]
        public void SiteBackupRestoresUnderANewUrl()
        {
            string farm = FarmProgram.NewFarm(), output, file = Path.Combine(farm, "site.bak");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-backup-site", "v2", "http://intranet", "http://intranet/sites/projects", file));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-restore-site", "v2", "http://intranet", "http://intranet/sites/copy", file, "0"));
            Assert.Contains("url=\"http://intranet/sites/copy\"", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }

        [Fact]
        public void IndexBackupOfASiteWithoutIndexFails()
        {
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-index-backup", "SPSRV01", "http://intranet", "7a2b3c4d-1111-4a2b-8c3d-000000000003", Path.Combine(farm, "index.bak")));
            Assert.Contains("has no search index", output);
        }
    }
}
