/*
 * Runs AgentHost's search commands on a fresh copy of the sample farm in each test. It checks the
 * exit codes, the printed output, the INI file that is written and farm.xml. Exit code 0 means
 * success, and 1 means an unknown provider or a failed restore. The restore test dumps the
 * settings, edits two values, restores them and dumps again to prove the edits were stored.
 */
using System.IO;
using System.Xml.Linq;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.MossOfficeServer
{
    // the 2007 shared-services search jobs, loaded and called by AgentHost as the v3 bridge does, on a copy of the sample farm
    public class OfficeServerSearchTests
    {
        /// <summary>
        /// The sample farm's search application id, which both the index-location listing and the
        /// search-context lookup are expected to print.
        /// </summary>
        const string SearchApp = "3f2a1b0c-5d6e-4f70-8a9b-0c1d2e3f4a01";

        [Fact]
        public void IndexLocationsAreKeyedByTheSearchContextNameOfTheProvider()
        {
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "search-index-locations"));
            Assert.Contains(SearchApp + " SPSRV01 C:\\Program Files\\Microsoft Office Servers", output);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "search-context", "SharedServices1"));
            Assert.Contains("search context: " + SearchApp, output);
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "search-context", "NoSuchProvider"));
            Assert.Contains("NoSuchProvider does not exist", output);
        }

        [Fact]
        public void SettingsAreWrittenAsNumberedIniEntries()
        {
            string farm = FarmProgram.NewFarm(), output, ini = Path.Combine(farm, "search.ini");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "search-settings", ini));
            string text = File.ReadAllText(ini);
            Assert.Contains("[Global Search Settings]", text);
            // A list becomes entries numbered from 1 plus a _Count entry; the sample's two bypass
            // addresses give ProxyBypassAddresses_Count=2.
            Assert.Contains("ProxyBypassAddresses_1=*.corp.example", text);
            Assert.Contains("ProxyBypassAddresses_Count=2", text);
            Assert.Contains("ProxyServer=http://proxy.corp.example:8080/", text);
            Assert.Contains("RuleHitRates_Count=1", text);
        }

        [Fact]
        public void SettingsRestoredFromTheIniFileAreSavedBackAndAMissingEntryStopsTheRestore()
        {
            string farm = FarmProgram.NewFarm(), output, ini = Path.Combine(farm, "search.ini"), again = Path.Combine(farm, "again.ini");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "search-settings", ini));
            string text = File.ReadAllText(ini).Replace("ConnectionTimeout=60", "ConnectionTimeout=75").Replace("RuleHitRates_1=4", "RuleHitRates_1=7");
            File.WriteAllText(ini, text);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "search-restore-settings", ini));
            // The second dump goes to again.ini, but the checks read the printed output, so
            // search-settings must also print what it writes.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "search-settings", again));
            Assert.Contains("ConnectionTimeout=75", output);
            Assert.Contains("RuleHitRates_1=7", output);
            // Renaming the ContactEmail key makes that entry unreadable, so the restore exits with
            // 1 and names the entry it could not read.
            File.WriteAllText(ini, text.Replace("ContactEmail=", "Contact="));
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "search-restore-settings", ini));
            Assert.Contains("Error reading INI entry 'strContactEmail'", output);
        }

        [Fact]
        public void CrawlsOfTheProviderArePausedAndResumed()
        {
            string farm = FarmProgram.NewFarm(), output, xml = Path.Combine(farm, "farm.xml");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "search-pause-crawls", "SharedServices1"));
            XElement ssp = XDocument.Load(xml).Root.Element("ssp");
            Assert.Equal("true", (string)ssp.Attribute("paused"));
            Assert.Equal("true", (string)ssp.Element("contentsource").Attribute("paused"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "search-resume-crawls", "SharedServices1"));
            // This is checked on the raw file text, so no element may still carry paused="true"
            // after resuming.
            Assert.DoesNotContain("paused=\"true\"", File.ReadAllText(xml));
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "search-pause-crawls", "NoSuchProvider"));
        }
    }
}
