/*
 * Runs the 2010 foundation bridge jobs, named wss4, through AgentHost.exe on a copy of the sample
 * farm. It also calls the import helper in-process, with SHAREPOINT_FARM set to the copy and
 * restored in finally.
 */
using System;
using System.IO;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.SPV4WSSBridge
{
    // the 2010 foundation bridge's jobs, run by AgentHost on a copy of the sample farm
    public class SPV4WSSBridgeTests
    {
        [Fact]
        public void TopologyAndSiteBackupRunOnTheFarm()
        {
            string farm = FarmProgram.NewFarm(), output, file = Path.Combine(farm, "site.bak");
            // The extra farm argument follows the topology file path, as it does for the v4
            // bridge.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-topology", "wss4", Path.Combine(farm, "topology.xml"), farm));
            Assert.Contains("<SPVersion xmlns=\"\">103</SPVersion>", File.ReadAllText(Path.Combine(farm, "topology.xml")));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-backup-site", "wss4", "SharePoint - 80", "http://intranet/sites/projects", file));
            // The backup file must hold the backed-up site url as text.
            Assert.Contains("http://intranet/sites/projects", File.ReadAllText(file));
        }

        [Fact]
        public void FarmBackupThroughPowerShellEndsInItsErrorPath()
        {
            string farm = FarmProgram.NewFarm(), output, param = Path.Combine(farm, "param.xml");
            File.WriteAllText(param, "<not-a-parameter-document/>");
            // A document that is not a parameter document ends the PowerShell call with -1 and the
            // job with exit 1.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-farm-command", "wss4", param));
            Assert.Contains("Invoke2k10PowerShellCmd: -1", output);
        }

        [Fact]
        public void OverwriteImportOfAnArchiveThatDoesNotUnzipKeepsTheExistingSite()
        {
            string farm = FarmProgram.NewFarm(), err = "", before = Environment.GetEnvironmentVariable("SHAREPOINT_FARM");
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farm);
            // The missing archive makes ImportSite return -1, and the existing site at that url is
            // kept.
            try { Assert.Equal(-1, new global::SPV4WSSBridgeServer.SelneRioHelper().ImportSite("SharePoint - 80", "http://intranet/hr", Path.Combine(farm, "missing.zip"), false, true, ref err)); }
            finally { Environment.SetEnvironmentVariable("SHAREPOINT_FARM", before); }
            Assert.Contains("url=\"http://intranet/hr\"", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }
    }
}
