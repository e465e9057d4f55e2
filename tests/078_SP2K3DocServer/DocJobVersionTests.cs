/*
 * Runs AgentHost's doc-archive-scan and doc-archive-stub commands with the 2007 and 2010
 * data-migration modules, reusing NewFarm, Run and Content from the 2003 test classes through
 * static using directives. The scan test compares the staged document with the farm's stored file.
 * The stub test checks that farm.xml no longer names the older version's entry.
 */
using System.IO;
using static Tests.SP2K3DocServerTests.DocServerTests;
using static Tests.SP2K3DocServerTests.DocJobTests;
using Xunit;

namespace Tests.SP2k7DocServerTests
{
    // AgentHost's archiving scan with the 2007 and 2010 data-migration modules (MOSS2007Server.DLL, SP2k10DMServer.DLL)
    public class DocJobVersionTests
    {
        [Theory]
        [InlineData("2007")]
        [InlineData("2010")]
        public void ArchiveScanWithAGroupRuleStagesTheGroupMembersDocument(string version)
        {
            string farm = NewFarm(), output, staging = Path.Combine(farm, "owners");
            // Exactly one item must match the group rule, and it is staged under its library's
            // folder name inside the staging path.
            Assert.Equal(0, Run(farm, out output, "doc-archive-scan", version, "group=Intranet Owners", "http://intranet/", "http://intranet", "http://intranet", "-", staging));
            Assert.Contains("1 item(s)", output);
            Assert.Equal(File.ReadAllBytes(Path.Combine(farm, "files", "intranet", "Shared Documents", "Plan.txt")),
                Content(Path.Combine(staging, "Shared Documents", "Plan.txt")));
        }

        [Fact]
        public void ArchiveStubOfAnOlderVersionDeletesThatVersion()
        {
            string farm = NewFarm(), output, db = Path.Combine(farm, "stubdb");
            Assert.Equal(0, Run(farm, out output, "doc-archive-stub", "2007", db, "http://intranet/", "http://intranet", "http://intranet", "Shared Documents", "Handbook.txt", "1.0", "1001"));
            Assert.DoesNotContain("Handbook.txt.1.0", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }
    }
}
