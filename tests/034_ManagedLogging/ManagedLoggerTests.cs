/*
 * Tests ManagedLogger by having it write Unit.log in a temporary folder and then reading that file
 * back. Because the logger is process-wide, each scenario runs in a separate AppDomain that is
 * unloaded before the log is read.
 */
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
            // A line at level 1 is written and a line at level 3 is not, given the level settings
            // passed to Initialize.
            string text = LogWrittenInADomainOfItsOwn(WriteTwoLines);
            Assert.Contains("copied 7 items", text);
            // The job id 42 passed to LogFunction appears in the written line.
            Assert.Contains("42", text);
            Assert.DoesNotContain("too detailed", text);
        }

        // a logger set up from an explicit path has no registry key for a later default logger to re-read
        [Fact]
        public void DefaultLoggerCanBeMadeAfterTheExplicitPathInitialize()
        {
            Assert.Contains("after the explicit Initialize", LogWrittenInADomainOfItsOwn(InitializeThenNewDefault));
        }

        // The logger is process-wide, so it runs in a domain of its own and leaves the other tests' logger alone.
        private static string LogWrittenInADomainOfItsOwn(CrossAppDomainDelegate write)
        {
            // A random folder name keeps each run's log separate.
            string dir = Path.Combine(Path.GetTempPath(), "managedlogger-" + Path.GetRandomFileName());
            // The new domain loads its assemblies from the farm program's bin folder, where
            // ManagedLogging is found.
            var setup = new AppDomainSetup { ApplicationBase = Tests.CVAddSiteAdmin.FarmProgram.Bin };
            AppDomain domain = AppDomain.CreateDomain("logging", null, setup);
            try
            {
                // The callback is a static method with no captured state, so the folder is passed
                // through the domain's data instead.
                domain.SetData("dir", dir);
                domain.DoCallBack(write);
            }
            finally
            {
                // The domain is unloaded before the log is read, including when the callback
                // throws.
                AppDomain.Unload(domain);
            }
            return File.ReadAllText(Path.Combine(dir, "Unit.log"));
        }

        private static void InitializeThenNewDefault()
        {
            // The default-constructed logger on the next line must still write into the file that
            // this explicit Initialize set up.
            new ManagedLogger(true).Initialize((string)AppDomain.CurrentDomain.GetData("dir"), "Unit.log", "host1", "11", 2, 3, 5, true);
            new ManagedLogger().LogFunction(1, "Backup", 42, "after the explicit Initialize");
        }

        private static void WriteTwoLines()
        {
            var logger = new ManagedLogger(true);
            logger.Initialize((string)AppDomain.CurrentDomain.GetData("dir"), "Unit.log", "host1", "11", 2, 3, 5, true);
            // The format argument 7 is filled into "{0}", giving "copied 7 items".
            logger.LogFunction(1, "Backup", 42, "copied {0} items", 7);
            logger.LogFunction(3, "Backup", 42, "too detailed");
        }
    }
}
