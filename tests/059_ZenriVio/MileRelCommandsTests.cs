using Xunit;
using Tests.CVAddSiteAdmin;

namespace Tests.ZenriVio
{
    public class MileRelCommandsTests
    {
        // the agent's browse of the farm through BrilaFen's Scan/GetNextForScan, level by level
        [Fact]
        public void BrowseWalksTheFarmDownToTheLists()
        {
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-browse"));
            Assert.Contains("CVSPScanLevelWebApplication http://intranet", output);
            Assert.Contains("    SPWeb http://intranet/hr", output);
            Assert.Contains("DocumentLibrary http://intranet/Shared Documents", output);
            Assert.DoesNotContain("spsrv01:2010", output);
        }
    }
}
