/*
 * Runs CVAddSiteAdmin.exe through FarmProgram on a fresh copy of the example farm and checks both
 * what it changes and what it refuses. The success test reads farm.xml back after the run to find
 * the siteadmin flag on the root site's user record. The failure test compares the text of
 * farm.xml before and after two rejected runs, to show that nothing was written.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests.CVAddSiteAdmin
{
    public class CVAddSiteAdminTests
    {
        /// <summary>
        /// Builds twelve strings, six flag/value pairs, in the order the program expects. -SPATH
        /// gets the test folder with its trailing '/' trimmed.
        /// </summary>
        static string[] Args(string farm, string url, string version)
        {
            return new[] { "-VER", version, "-URL", url, "-UL", "CORP\\bob", "-UE", "bob@corp.example", "-UN", "Bob Writer", "-SPATH", Tests.CVAddSiteAdmin.FarmProgram.Bin.TrimEnd('/') };
        }

        [Fact]
        public void MakesTheUserAdminOfEverySiteHeDoesNotOwn()
        {
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("CVAddSiteAdmin.exe", farm, out output, Args(farm, "http://intranet", "V4")));
            Assert.Contains("Successfully set 'CORP\\bob' as admin of site 'http://intranet'", output);
            Assert.Contains("Current Owner of site 'http://intranet/sites/projects' is already 'CORP\\bob'. Skipping...", output);
            XElement bob = XDocument.Load(Path.Combine(farm, "farm.xml")).Descendants("site")
                .First(s => (string)s.Attribute("url") == "http://intranet").Elements("user").First(u => (string)u.Attribute("login") == "CORP\\bob");
            Assert.Equal("true", (string)bob.Attribute("siteadmin"));
        }

        [Fact]
        public void StopsWithUsageOrVersionErrorBeforeTouchingTheFarm()
        {
            string farm = FarmProgram.NewFarm(), output;
            string before = File.ReadAllText(Path.Combine(farm, "farm.xml"));
            // Take(10) drops the -SPATH pair, and that alone makes the program print its usage and
            // exit non-zero.
            Assert.NotEqual(0, FarmProgram.Run("CVAddSiteAdmin.exe", farm, out output, Args(farm, "http://intranet", "V4").Take(10).ToArray()));
            Assert.Contains("Usage: CVAddSiteAdmin", output);
            Assert.NotEqual(0, FarmProgram.Run("CVAddSiteAdmin.exe", farm, out output, Args(farm, "http://intranet", "2013")));
            Assert.Contains("Unknown version '2013'", output);
            Assert.Equal(before, File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }
    }
}
