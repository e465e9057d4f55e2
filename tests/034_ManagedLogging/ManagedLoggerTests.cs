using System;
using System.IO;
using ManagedLogging;
using Xunit;

namespace Tests.ManagedLoggingTests
{
    public class ManagedLoggerTests
    {
        [Fact]
        public void WritesJobTaggedLinesAtOrBelowTheConfiguredLevel()
        {
            // The logger is process-wide, so it runs in a domain of its own and leaves the other tests' logger alone.
            string dir = Path.Combine(Path.GetTempPath(), "managedlogger-" + Path.GetRandomFileName());
            var setup = new AppDomainSetup { ApplicationBase = Tests.CVAddSiteAdmin.FarmProgram.Bin };
            AppDomain domain = AppDomain.CreateDomain("logging", null, setup);
            try
            {
                domain.SetData("dir", dir);
                domain.DoCallBack(WriteTwoLines);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
            string text = File.ReadAllText(Path.Combine(dir, "Unit.log"));
            Assert.Contains("copied 7 items", text);
            Assert.Contains("42", text);
            Assert.DoesNotContain("too detailed", text);
        }

        // a logger set up from an explicit path has no registry key for a later default logger to re-read
        [Fact]
        public void DefaultLoggerCanBeMadeAfterTheExplicitPathInitialize()
        {
            string dir = Path.Combine(Path.GetTempPath(), "managedlogger-" + Path.GetRandomFileName());
            var setup = new AppDomainSetup { ApplicationBase = Tests.CVAddSiteAdmin.FarmProgram.Bin };
            AppDomain domain = AppDomain.CreateDomain("logging", null, setup);
            try
            {
                domain.SetData("dir", dir);
                domain.DoCallBack(InitializeThenNewDefault);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
            Assert.Contains("after the explicit Initialize", File.ReadAllText(Path.Combine(dir, "Unit.log")));
        }

        private static void InitializeThenNewDefault()
        {
            new ManagedLogger(true).Initialize((string)AppDomain.CurrentDomain.GetData("dir"), "Unit.log", "host1", "11", 2, 3, 5, true);
            new ManagedLogger().LogFunction(1, "Backup", 42, "after the explicit Initialize");
        }

        private static void WriteTwoLines()
        {
            var logger = new ManagedLogger(true);
            logger.Initialize((string)AppDomain.CurrentDomain.GetData("dir"), "Unit.log", "host1", "11", 2, 3, 5, true);
            logger.LogFunction(1, "Backup", 42, "copied {0} items", 7);
            logger.LogFunction(3, "Backup", 42, "too detailed");
        }
    }
}
