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
            string dir = Path.Combine(Path.GetTempPath(), "managedlogger-" + Path.GetRandomFileName());
            var logger = new ManagedLogger(true);
            logger.Initialize(dir, "Unit.log", "host1", "11", 2, 3, 5, true);
            logger.LogFunction(1, "Backup", 42, "copied {0} items", 7);
            logger.LogFunction(3, "Backup", 42, "too detailed");
            string text = File.ReadAllText(Path.Combine(dir, "Unit.log"));
            Assert.Contains("copied 7 items", text);
            Assert.Contains("42", text);
            Assert.DoesNotContain("too detailed", text);
        }
    }
}
