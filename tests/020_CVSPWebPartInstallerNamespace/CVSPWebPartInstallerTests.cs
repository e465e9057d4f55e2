using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.CVSPWebPartInstaller
{
    public class CVSPWebPartInstallerTests
    {
        // run from its own folder, where the IIS stand-in (System.DirectoryServices) is: the tests' folder keeps the framework's for LDAP
        const string Installer = "../../../020_CVSPWebPartInstallerNamespace/bin/Debug/cvspwebpartInstaller.exe";

        static XElement Farm(string farm)
        {
            return XDocument.Load(Path.Combine(farm, "farm.xml")).Root;
        }

        // After the deployment the installer restarts the timer service and recycles central administration's
        // application pool (both kept in farm.xml by the service-manager and IIS stand-ins).
        [Fact]
        public void InstallAddsAndDeploysThePackageAndUninstallTakesItOut()
        {
            string farm = FarmProgram.NewFarm(), output;
            string wsp = Path.Combine(farm, "CVWebParts.wsp");
            File.WriteAllText(wsp, "package");
            FarmProgram.Run(Installer, farm, out output, "-path", wsp, "-activate");
            XElement solution = Farm(farm).Elements("solution").Single();
            Assert.Equal("CVWebParts.wsp", (string)solution.Attribute("name"));
            Assert.Equal("true", (string)solution.Attribute("deployed"));
            Assert.True(File.Exists(Path.Combine(farm, "solutions", "CVWebParts.wsp")));
            Assert.Contains("Completed Restarting Timer Service.", output);
            Assert.Equal("Running", (string)Farm(farm).Elements("windowsservice").Single(x => (string)x.Attribute("name") == "SPTimerV4").Attribute("state"));
            XElement pool = Farm(farm).Elements("apppool").Single(x => (string)x.Attribute("name") == "SharePoint Central Administration v4");
            Assert.NotNull(pool.Attribute("started"));
            Assert.Null(Farm(farm).Elements("apppool").Single(x => (string)x.Attribute("name") == "SharePoint - 80").Attribute("started"));

            Assert.Equal(0, FarmProgram.Run(Installer, farm, out output, "-uninstall", "CVWebParts.wsp"));
            Assert.Empty(Farm(farm).Elements("solution"));
            Assert.Empty(Farm(farm).Elements("featuredefinition"));
        }

        // a single-server farm: its one server has neither the front-end nor the application role; the installer
        // prints the host it puts into the application pool's IIS path (the IIS stand-in itself ignores the host)
        [Fact]
        public void InstallOnASingleServerFarmTakesItsServerAsThePoolsHost()
        {
            string farm = FarmProgram.NewFarm(), output, xml = Path.Combine(farm, "farm.xml");
            XDocument doc = XDocument.Load(xml);
            doc.Root.Elements("server").Single(x => (string)x.Attribute("name") == "SPSRV01").SetAttributeValue("role", "SingleServer");
            doc.Save(xml);
            string wsp = Path.Combine(farm, "CVWebParts.wsp");
            File.WriteAllText(wsp, "package");
            FarmProgram.Run(Installer, farm, out output, "-path", wsp);
            Assert.Contains("SPSRV01", output);
        }

        [Fact]
        public void MissingArgumentOrPackageChangesNothingAndUnknownSolutionOnlyClearsTheFeatures()
        {
            string farm = FarmProgram.NewFarm(), output;
            FarmProgram.Run(Installer, farm, out output, "-path");
            Assert.Contains("Usage : cvspwebpartInstaller.exe", output);
            FarmProgram.Run(Installer, farm, out output, "-path", Path.Combine(farm, "none.wsp"));
            Assert.Contains("File doesnt Exist", output);
            Assert.Equal(2, Farm(farm).Elements("featuredefinition").Count());

            Assert.Equal(0, FarmProgram.Run(Installer, farm, out output, "-uninstall", "nosuch.wsp"));
            Assert.Empty(Farm(farm).Elements("featuredefinition"));
        }
    }
}
