using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.QualeRel
{
    public class RALNEREXCompatibilityTests
    {
        [Fact]
        public void AsksForTheInstanceAndForAnActionBeforeCheckingAnything()
        {
            string farm = FarmProgram.NewFarm(), output;
            FarmProgram.Run("RALNEREXCompatibility.exe", farm, out output, "-check");
            Assert.Contains("Please enter vm instance", output);
            Assert.DoesNotContain("Permission Check", output);
            FarmProgram.Run("RALNEREXCompatibility.exe", farm, out output, "-vm", "Instance001");
            Assert.Contains("Please enter parameter", output);
            Assert.DoesNotContain("Permission Check", output);
        }
    }
}
