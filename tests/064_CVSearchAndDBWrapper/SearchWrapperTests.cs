using System;
using System.IO;
using CVSearchAndDBWrapper;
using Xunit;

namespace Tests.SearchWrapper
{
    public class SearchWrapperTests
    {
        [Fact]
        public void OperationsEndAtTheMissingSearchServiceEndpoint()
        {
            // Console.Out is put back in finally, so output written after a failing Run is not
            // captured.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            int rc;
            try { rc = AgentHost.SearchWrapperCommands.Run(new[] { "ops", "report", "Focus=Instance001", "JobID=5" }); }
            finally { Console.SetOut(console); }
            // No client endpoint is configured for the search service, so the operation ends with
            // 1.
            Assert.Equal(1, rc);
            Assert.Contains("Client endpoint configuration '*' was not found", output.ToString());
        }

        [Fact]
        public void SourceFlagsTakeValuesOnlyWhileTheirSearchIsOn()
        {
            BasicSearchOptions opt = new BasicSearchOptions();
            // While SearchEmails and SearchFiles are off, setting the archive flags is ignored.
            opt.ExEMailArchived = true;
            opt.FileArchived = true;
            Assert.False(opt.ExEMailArchived);
            Assert.False(opt.FileArchived);
            opt.SearchEmails = true;
            opt.SearchFiles = true;
            // Once the searches are on, the same assignments take effect.
            opt.ExEMailArchived = true;
            opt.FileArchived = true;
            Assert.True(opt.ExEMailArchived);
            Assert.True(opt.FileArchived);
        }
    }
}
