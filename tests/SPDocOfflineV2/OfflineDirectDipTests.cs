using System;
using System.IO;
using Xunit;

namespace Tests.SPDocOfflineV2
{
    // the offline DirectDip job as AgentHost starts it: the factory loads SPDocOfflineV2.DLL, which asks the
    // config database for its version and then opens the content databases; with no SQL Server both fail
    public class OfflineDirectDipTests
    {
        [Fact]
        public void UnreachableSqlServerEndsInTheErrorPath()
        {
            string bin = Tests.CVAddSiteAdmin.FarmProgram.Bin;
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            int rc;
            try { rc = AgentHost.DirectDipCommands.Offline(new[] { bin, "127.0.0.1,1", "SharePoint_Config" }); }
            finally { Console.SetOut(console); }
            Assert.Equal(1, rc);
            Assert.Contains("loaded: False", output.ToString());
            Assert.Contains("offline reader: SPDocOfflineV2.CSPDocOfflineV2", output.ToString());
            Assert.Contains("Initialize: -1", output.ToString());
        }
    }
}
