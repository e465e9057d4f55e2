/*
 * Each test copies the sample farm and runs one bridge job in AgentHost.exe. Exit code 0 is
 * success and 1 is a refused or failed job; the test then reads farm.xml or the job's output file
 * from the copy. Jobs run in sequence on the same copy, so earlier steps set up the state that
 * later ones check, as with the portal lock and the restored portal. The last test calls the
 * bridge class in-process, points SHAREPOINT_FARM at the copy and puts the previous value back
 * afterwards.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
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
            // The portal and virtual server urls come first, followed by three server and database
            // pairs.
            string[] restore = { "portal-restore", "http://portal", "http://intranet", "SQL1", "Portal_SITE", "SQL1", "Portal_PROF", "SQL1", "Portal_SERV" };
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, restore));
            // Restoring the same portal url a second time is refused with exit 1.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, restore));
            Assert.Contains("A portal site already exists", output);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-topology", "v2", Path.Combine(farm, "topology.xml")));
            string xml = File.ReadAllText(Path.Combine(farm, "topology.xml"));
            Assert.Contains("<PortalURL>http://portal</PortalURL>", xml);
            Assert.Contains("Initial Catalog=Portal_PROF", xml);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-prepare", "http://portal"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-delete", "http://portal"));
            // Once deleted, the portal is gone, so preparing it fails.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-prepare", "http://portal"));
        }

        // AgentHost passes 1, asking for the restored portal to be the master portal
        [Fact]
        public void RestoredPortalBecomesTheMasterPortalWhenAskedFor()
        {
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-restore", "http://portal", "http://intranet", "SQL1", "Portal_SITE", "SQL1", "Portal_PROF", "SQL1", "Portal_SERV"));
            Assert.Contains("masterportal=", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }

        [Fact]
        public void TopologyLockIsRefusedWhileHeldUnlessForced()
        {
            string farm = FarmProgram.NewFarm(), output;
            // Argument "0" takes the lock without forcing, so the next such call finds it held and
            // fails.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-lock", "0"));
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-lock", "0"));
            Assert.Contains("locked by", output);
            // "1" forces the lock even though it is still held.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-lock", "1"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-release"));
            // After release, the unforced lock succeeds again.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-lock", "0"));
        }

        [Fact]
        public void SiteBackupRestoresUnderANewUrl()
        {
            string farm = FarmProgram.NewFarm(), output, file = Path.Combine(farm, "site.bak");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-backup-site", "v2", "http://intranet", "http://intranet/sites/projects", file));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "bridge-restore-site", "v2", "http://intranet", "http://intranet/sites/copy", file, "0"));
            // The restore writes a site entry under the new url it was given, not the backed-up
            // one.
            Assert.Contains("url=\"http://intranet/sites/copy\"", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }

        // workspaces are rebuilt on the default document service's server, keeping only the path; known names are skipped
        [Fact]
        public void WorkspacesOfTheIniAreAddedOnTheDocumentServiceServerOnce()
        {
            string farm = FarmProgram.NewFarm(), output, ini = Path.Combine(farm, "sp.ini");
            // There are two workspaces: the first url has a path, the second only a host.
            File.WriteAllText(ini, "[Workspaces]\nnumworkspaces=2\nworkspace_name_1=Budget\nworkspace_url_1=http://old/ws/Budget\nworkspace_name_2=Notes\nworkspace_url_2=http://old\n");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-add-workspaces", ini));
            // The second run still exits 0 but skips the names it already added.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-add-workspaces", ini));
            string xml = File.ReadAllText(Path.Combine(farm, "farm.xml"));
            // Exactly one match proves the rerun added nothing. The host becomes SPSRV01 while the
            // path /ws/Budget is kept.
            Assert.Single(Regex.Matches(xml, "url=\"http://SPSRV01/ws/Budget\""));
            // With no path in the old url, the name Notes becomes the path.
            Assert.Single(Regex.Matches(xml, "url=\"http://SPSRV01/Notes\""));
            File.WriteAllText(ini, "[Workspaces]\nnumworkspaces=0\n");
            // With a count of zero there is nothing to add, so the job exits 1.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-add-workspaces", ini));
            Assert.Contains("No workspaces were available", output);
        }

        // the portal bridge adds the team site database with its prefixes; the team services bridge also needs the pool
        [Fact]
        public void TeamsiteDatabaseIsAddedWithItsPrefixes()
        {
            string farm = FarmProgram.NewFarm(), output, ini = Path.Combine(farm, "sp.ini");
            File.WriteAllText(ini, "[Teamsite Database]\nWarning Site Count=1900\nMaximum Site Count=2000\nnumprefixes=1\nprefix_1_name=teams\nprefix_1_type=1\n");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-add-teamsite", ini, "http://intranet", "SQL1", "WSS_Content_Teams", "0", "0"));
            string xml = File.ReadAllText(Path.Combine(farm, "farm.xml"));
            Assert.Contains("<prefix name=\"teams\"", xml);
            Assert.Contains("name=\"WSS_Content_Teams\" connection=\"Data Source=SQL1;", xml);
            // The same ini run through the team services bridge exits 1, and its output names the
            // missing ApplicationPoolId.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "wss2-add-teamsite", ini, "http://intranet", "SQL1", "WSS_Content_Teams2", "0", "0"));
            Assert.Contains("'ApplicationPoolId'", output);
        }

        [Fact]
        public void IndexBackupOfASiteWithoutIndexFails()
        {
            string farm = FarmProgram.NewFarm(), output;
            // The given site id belongs to a site with no search index, so the backup fails with
            // exit 1.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "portal-index-backup", "SPSRV01", "http://intranet", "7a2b3c4d-1111-4a2b-8c3d-000000000003", Path.Combine(farm, "index.bak")));
            Assert.Contains("has no search index", output);
        }

        // a portal site url missing from its virtual server is added, owned by the account the restore runs under
        [Fact]
        public void PortalSiteUrlIsAddedWithTheRestoringAccountAsOwner()
        {
            // The previous SHAREPOINT_FARM value is kept so the finally block can put it back for
            // other tests.
            string farm = FarmProgram.NewFarm(), err = "", before = Environment.GetEnvironmentVariable("SHAREPOINT_FARM");
            int found = 0;
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farm);
            try { Assert.Equal(0, new global::SPV2BridgeServer.InterfaceImplementation().AddPortalSiteUrlToConfigurationDatabase("http://intranet/sites/portal", "http://intranet", ref found, ref err)); }
            finally { Environment.SetEnvironmentVariable("SHAREPOINT_FARM", before); }
            Assert.Contains("url=\"http://intranet/sites/portal\" owner=\"" + System.Security.Principal.WindowsIdentity.GetCurrent().Name + "\"", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }
    }
}
