using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Tests.CVAddSiteAdmin;

namespace Tests.ZenriVio
{
    public class MileRelCommandsTests
    {
        // the agent's browse of the farm through BrilaFen's Scan/GetNextForScan, level by level
        [Fact]
        public void BrowseWalksTheFarmDownToTheLists()
        {
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-browse"));
            Assert.Contains("CVSPScanLevelWebApplication http://intranet", output);
            Assert.Contains("    SPWeb http://intranet/hr", output);
            Assert.Contains("DocumentLibrary http://intranet/Shared Documents", output);
            Assert.Contains("SPListItem http://intranet/Shared Documents/Handbook.txt", output);
            Assert.DoesNotContain("spsrv01:2010", output);
        }

        // a library exported through staging to a file, its documents deleted, the file restored in place
        [Fact]
        public void BackupAndRestoreBringBackADeletedDocument()
        {
            string farm = FarmProgram.NewFarm(), output, staging = Path.Combine(farm, "staging"), file = Path.Combine(farm, "docs.bak");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-backup", "http://intranet", "Shared Documents", staging, file));
            Assert.Contains("backed up 4 objects", output);
            string xml = Path.Combine(farm, "farm.xml");
            XDocument doc = XDocument.Load(xml);
            doc.Descendants("list").First().Elements("item").Remove();
            doc.Save(xml);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-restore", file, staging, "Replace"));
            XElement list = XDocument.Load(xml).Descendants("list").First();
            Assert.Equal("Staff handbook", (string)list.Elements("item").Single(i => (string)i.Attribute("name") == "Handbook.txt").Element("field").Attribute("value"));
            Assert.Equal("Project plan", (string)list.Elements("item").Single(i => (string)i.Attribute("name") == "Plan.txt").Element("field").Attribute("value"));
        }

        // a library restored into another web: the library is made there with its documents and their contents
        [Fact]
        public void RestoreOutOfPlaceMakesTheLibraryInTheOtherWeb()
        {
            string farm = FarmProgram.NewFarm(), output, staging = Path.Combine(farm, "staging"), file = Path.Combine(farm, "docs.bak");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-backup", "http://intranet", "Shared Documents", staging, file));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-restore", file, staging, "Replace", "http://intranet/hr"));
            XElement hr = XDocument.Load(Path.Combine(farm, "farm.xml")).Descendants("web").Single(w => (string)w.Attribute("url") == "http://intranet/hr");
            Assert.Equal("Shared Documents", (string)hr.Element("list").Attribute("title"));
            Assert.Contains(hr.Descendants("item"), i => (string)i.Attribute("name") == "Handbook.txt");
            Assert.Equal(File.ReadAllText(Path.Combine(farm, "files", "intranet", "Shared Documents", "Handbook.txt")),
                File.ReadAllText(Path.Combine(farm, "files", "intranet", "hr", "Shared Documents", "Handbook.txt")));
        }
    }
}
