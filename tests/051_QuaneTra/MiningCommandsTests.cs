/*
 * Runs AgentHost's mining-restore command on a fresh farm. A library is read by SQL instance and
 * content database name, staged, and imported with Replace into the hr web. farm.xml is then
 * checked for the imported items.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.QuaneTra
{
    public class MiningCommandsTests
    {
        // offline mining: a library exported from a content database by its SQL instance and name, imported into another web
        [Fact]
        public void MiningRestoreImportsALibraryOfTheDatabaseIntoAnotherWeb()
        {
            string farm = FarmProgram.NewFarm(), output, staging = Path.Combine(farm, "staging");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "mining-restore", "SPSQL01\\SHAREPOINT", "WSS_Content_Intranet",
                "http://intranet", "Shared Documents", staging, "Replace", "http://intranet/hr"));
            XElement hr = XDocument.Load(Path.Combine(farm, "farm.xml")).Descendants("web").Single(w => (string)w.Attribute("url") == "http://intranet/hr");
            // The imported list must hold exactly Handbook.txt and then Plan.txt, in that order.
            Assert.Equal(new[] { "Handbook.txt", "Plan.txt" }, hr.Element("list").Elements("item").Select(i => (string)i.Attribute("name")));
            // The same command naming a database the instance does not have fails in PreBackup and
            // exits 1.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "mining-restore", "SPSQL01\\SHAREPOINT", "WSS_Missing",
                "http://intranet", "Shared Documents", staging, "Replace", "http://intranet/hr"));
            Assert.Contains("PreBackup failed: Cannot open the database WSS_Missing", output);
        }
    }
}
