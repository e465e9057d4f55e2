/*
 * Runs the v3 bridge's jobs through AgentHost on a fresh copy of the sample farm and reads the XML
 * they write. Topology output is checked for the shared services provider and the web
 * applications. Site backup and restore are checked by their exit codes and by the site URLs that
 * then appear in farm.xml. One test calls SelneRioHelper in-process and points it at the farm
 * through an environment variable.
 */
using System;
using System.IO;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.SPV3Bridge
{
    // the v3 bridge's jobs, run by AgentHost on a copy of the sample farm
    public class SPV3BridgeTests
    {
        [Fact]
        public void TopologyListsTheSharedServicesProviderAndTheWebApplications()
        {
            string farm = FarmProgram.NewFarm(), output;
            // For v3, the topology job's arguments are the output file followed by the farm
            // folder.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-topology", "v3", Path.Combine(farm, "topology.xml"), farm));
            string xml = File.ReadAllText(Path.Combine(farm, "topology.xml"));
            Assert.Contains("<SPVersion xmlns=\"\">102</SPVersion>", xml);
            Assert.Contains("<Name>SharedServices1</Name>", xml);
            Assert.Contains("initial catalog=sharedservices1_db", xml);
            Assert.Contains("WSS_Content_Intranet", xml);
            Assert.Contains("http://my.intranet/", xml);
        }

        [Fact]
        public void SiteBackupRestoresUnderANewUrlAndKeepsAnExistingSiteWithoutOverwrite()
        {
            string farm = FarmProgram.NewFarm(), output, file = Path.Combine(farm, "site.bak");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-backup-site", "v3", "SharePoint - 80", "http://intranet", file));
            // The restore target is a relative URL under the same web application, and the
            // trailing "0" is the overwrite flag.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-restore-site", "v3", "SharePoint - 80", "/sites/copy", file, "0"));
            string xml = File.ReadAllText(Path.Combine(farm, "farm.xml"));
            // The hr subsite is restored along with the site and appears under the new URL.
            Assert.Contains("url=\"http://intranet/sites/copy/hr\"", xml);
            // Restoring again to the same URL without overwrite exits with 1 and reports the
            // existing site.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-restore-site", "v3", "SharePoint - 80", "/sites/copy", file, "0"));
            Assert.Contains("Another site already exists", output);
            // An unknown web application name also exits with 1, with its own message.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-backup-site", "v3", "No such application", "http://intranet", file));
            Assert.Contains("Cannot find WebApplication", output);
        }

        [Fact]
        public void OverwriteImportOfAnArchiveThatDoesNotUnzipKeepsTheExistingSite()
        {
            string farm = FarmProgram.NewFarm(), err = "", before = Environment.GetEnvironmentVariable("SHAREPOINT_FARM");
            // The in-process helper finds the farm through SHAREPOINT_FARM. The finally block
            // restores the previous value so later tests see the environment unchanged.
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farm);
            try { Assert.Equal(-1, new global::SPV3BridgeServer.SelneRioHelper().ImportSite("SharePoint - 80", "http://intranet/hr", Path.Combine(farm, "missing.zip"), false, true, ref err)); }
            finally { Environment.SetEnvironmentVariable("SHAREPOINT_FARM", before); }
            // The import returned -1, and the existing hr site must still be listed in farm.xml.
            Assert.Contains("url=\"http://intranet/hr\"", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }
    }
}
