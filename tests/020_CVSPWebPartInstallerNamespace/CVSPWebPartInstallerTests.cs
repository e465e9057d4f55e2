using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.CVSPWebPartInstaller
{
    public class CVSPWebPartInstallerTests
    {
        static XElement Farm(string farm)
        {
            return XDocument.Load(Path.Combine(farm, "farm.xml")).Root;
        }

        // After the deployment the installer restarts the timer service (kept in farm.xml by the service-manager
        // stand-in) and then the pool, which needs IIS; what it did to the farm is there either way.
        [Fact]
        public void InstallAddsAndDeploysThePackageAndUninstallTakesItOut()
        {
            string farm = FarmProgram.NewFarm(), output;
            string wsp = Path.Combine(farm, "CVWebParts.wsp");
            File.WriteAllText(wsp, "package");
            FarmProgram.Run("cvspwebpartInstaller.exe", farm, out output, "-path", wsp, "-activate");
            XElement solution = Farm(farm).Elements("solution").Single();
            Assert.Equal("CVWebParts.wsp", (string)solution.Attribute("name"));
            Assert.Equal("true", (string)solution.Attribute("deployed"));
            Assert.True(File.Exists(Path.Combine(farm, "solutions", "CVWebParts.wsp")));
            Assert.Contains("Completed Restarting Timer Service.", output);
            Assert.Equal("Running", (string)Farm(farm).Elements("windowsservice").Single(x => (string)x.Attribute("name") == "SPTimerV4").Attribute("state"));

            Assert.Equal(0, FarmProgram.Run("cvspwebpartInstaller.exe", farm, out output, "-uninstall", "CVWebParts.wsp"));
            Assert.Empty(Farm(farm).Elements("solution"));
            Assert.Empty(Farm(farm).Elements("featuredefinition"));
        }

        [Fact]
        public void MissingArgumentOrPackageChangesNothingAndUnknownSolutionOnlyClearsTheFeatures()
        {
            string farm = FarmProgram.NewFarm(), output;
            FarmProgram.Run("cvspwebpartInstaller.exe", farm, out output, "-path");
            Assert.Contains("Usage : cvspwebpartInstaller.exe", output);
            FarmProgram.Run("cvspwebpartInstaller.exe", farm, out output, "-path", Path.Combine(farm, "none.wsp"));
            Assert.Contains("File doesnt Exist", output);
            Assert.Equal(2, Farm(farm).Elements("featuredefinition").Count());

            Assert.Equal(0, FarmProgram.Run("cvspwebpartInstaller.exe", farm, out output, "-uninstall", "nosuch.wsp"));
            Assert.Empty(Farm(farm).Elements("featuredefinition"));
        }
    }
}
