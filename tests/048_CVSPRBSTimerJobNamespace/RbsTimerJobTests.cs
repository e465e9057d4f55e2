/*
 * Drives the 048 feature receiver and timer job through AgentHost.exe against a fresh sample farm,
 * then checks farm.xml and the process output. Each test gets its own NewFarm, so state carries
 * only across the Run calls inside one test. Order matters within a test: the job must be
 * registered by activation before a timer run can find it.
 */
using System.IO;
using System.Text.RegularExpressions;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.CVSPRBSTimerJob
{
    // 048's feature receiver and timer job, started by AgentHost as the feature framework and the timer service do
    public class RbsTimerJobTests
    {
        [Fact]
        public void ActivationKeepsOneDailyJobAndDeactivationRemovesIt()
        {
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-feature-activate"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-feature-activate"));
            // Activation runs twice, yet farm.xml must hold exactly one timer job entry named
            // CVSPRBS Timer whose schedule starts with daily, so the second activation must not
            // add another.
            Assert.Single(Regex.Matches(File.ReadAllText(Path.Combine(farm, "farm.xml")), "<timerjob name=\"CVSPRBS Timer\" [^>]*schedule=\"daily"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-feature-deactivate"));
            // Deactivation must remove the entry by name, leaving no trace of it anywhere in
            // farm.xml.
            Assert.DoesNotContain("CVSPRBS Timer", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }

        [Fact]
        public void TimerRunsTheRegisteredJobAgainstTheUnreachableServer()
        {
            string farm = FarmProgram.NewFarm(), output;
            // Before activation no job of that name is registered, so the run exits 1.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-timerjob-run", "CVSPRBS Timer"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-feature-activate"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-timerjob-run", "CVSPRBS Timer"));
            // The job's Execute must reach its done message with exit 0 even though the server it
            // works against cannot be reached.
            Assert.Contains("Execute: CVSP RBS Timer Job done", output);
        }
    }
}
