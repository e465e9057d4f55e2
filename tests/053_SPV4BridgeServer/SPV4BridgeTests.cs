/*
 * Runs the 2010 server bridge jobs through AgentHost.exe on a copy of the sample farm and checks
 * exit codes, output and farm.xml. The last test calls the import helper in-process, with
 * SHAREPOINT_FARM pointed at the copy and put back afterwards.
 */
using System;
using System.IO;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.SPV4Bridge
{
    // the 2010 full-server bridge's jobs, run by AgentHost on a copy of the sample farm
    public class SPV4BridgeTests
    {
        [Fact]
        public void TopologyListsTheWebApplicationsAndTheirContentDatabases()
        {
            string farm = FarmProgram.NewFarm(), output;
            // The farm folder is passed as an extra argument after the topology file.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-topology", "v4", Path.Combine(farm, "topology.xml"), farm));
            string xml = File.ReadAllText(Path.Combine(farm, "topology.xml"));
            // The version element carries an empty namespace declaration, so the match includes
            // it.
            Assert.Contains("<SPVersion xmlns=\"\">103</SPVersion>", xml);
            Assert.Contains("<DisplayName>WSS_Content_My</DisplayName>", xml);
        }

        [Fact]
        public void SiteBackupRestoresUnderANewUrlOnlyOnce()
        {
            string farm = FarmProgram.NewFarm(), output, file = Path.Combine(farm, "site.bak");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-backup-site", "v4", "SharePoint - 80", "http://intranet", file));
            // The restore takes the web application name and a server-relative url.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-restore-site", "v4", "SharePoint - 80", "/sites/copy", file, "0"));
            // A web below the backed-up root lands under the new url, as /sites/copy/it.
            Assert.Contains("url=\"http://intranet/sites/copy/it\"", File.ReadAllText(Path.Combine(farm, "farm.xml")));
            // Restoring to a url that now holds a site is refused with exit 1.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-restore-site", "v4", "SharePoint - 80", "/sites/copy", file, "0"));
            Assert.Contains("Another site already exists", output);
        }

        [Fact]
        public void FarmCommandRejectsADocumentThatIsNoParameter()
        {
            string farm = FarmProgram.NewFarm(), output, param = Path.Combine(farm, "param.xml");
            File.WriteAllText(param, "<not-a-parameter-document/>");
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-farm-command", "v4", param));
            // The PowerShell call's -1 result appears in the output when the document is not a
            // parameter document.
            Assert.Contains("Invoke2k10PowerShellCmd: -1", output);
        }

        [Fact]
        public void OverwriteImportOfAnArchiveThatDoesNotUnzipKeepsTheExistingSite()
        {
            string farm = FarmProgram.NewFarm(), err = "", before = Environment.GetEnvironmentVariable("SHAREPOINT_FARM");
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farm);
            // The archive file does not exist, so ImportSite returns -1.
            try { Assert.Equal(-1, new global::SPV4BridgeServer.SelneRioHelper().ImportSite("SharePoint - 80", "http://intranet/hr", Path.Combine(farm, "missing.zip"), false, true, ref err)); }
            finally { Environment.SetEnvironmentVariable("SHAREPOINT_FARM", before); }
            Assert.Contains("url=\"http://intranet/hr\"", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }
    }
}
