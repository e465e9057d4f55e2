/*
 * Runs AgentHost as a separate process against a fresh copy of a sample farm (a farm.xml plus a
 * files folder) to drive db-browse, db-backup and db-restore for the 2007 and 2010 servers. Each
 * test checks exit codes, printed output and the files left in the media folder or the farm.
 * Backup writes a buffers.txt index and staged component XML under the media folder. The restore
 * tests back up first, then change or delete farm data, then restore with overwrite and confirm
 * the original state is back. The last test checks CVSPDBPath directly.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CVSPUtilsNamespace;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.RenteRo
{
    // the database-level server's jobs, run by AgentHost on a copy of the sample farm
    public class RenteRoTests
    {
        /// <summary>
        /// The web application's component path, used as the target of most backup and restore
        /// runs.
        /// </summary>
        const string WebApp = @"\MB\Farm\Microsoft SharePoint Foundation Web Application\SharePoint - 80";

        [Fact]
        public void BrowseListsDatabasesOnlyWhenSqlIsLocal()
        {
            string farm = FarmProgram.NewFarm(), output;
            // The trailing "false" argument is passed through to the 2007 browse, which must list
            // both the configuration database and the web application.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "db-browse", "2007", @"\MB\Farm", "false"));
            Assert.Contains(@"\MB\Farm\SharePoint_Config", output);
            Assert.Contains(@"\MB\Farm\Microsoft SharePoint Foundation Web Application", output);
            // This 2010 browse of the web application must not list its content database.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "db-browse", "2010", WebApp));
            Assert.DoesNotContain("WSS_Content_Intranet", output);
        }

        [Fact]
        public void BackupStreamsTheStagedComponent()
        {
            string farm = FarmProgram.NewFarm(), output, media = Path.Combine(farm, "media");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "db-backup", "2007", WebApp, Path.Combine(farm, "share"), media));
            string buffers = File.ReadAllText(Path.Combine(media, "buffers.txt"));
            // Each buffers.txt line is a number, a tab and a staged file name.
            Assert.Contains("1002\tCVSPInfo.Xml", buffers);
            Assert.Contains("1000\tspbrtoc.xml", buffers);
            // The staged XML for the web application carries its site title, which later tests
            // compare against.
            Assert.Contains("title=\"Intranet\"", File.ReadAllText(Path.Combine(media, "spbr0000", "7a2b3c4d-1111-4a2b-8c3d-000000000001.xml")));
        }

        [Fact]
        public void RestoreOverwritesTheComponentFromTheBackup()
        {
            string farm = FarmProgram.NewFarm(), output, media = Path.Combine(farm, "media"), share = Path.Combine(farm, "share");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "db-backup", "2007", WebApp, share, media));
            string xml = Path.Combine(farm, "farm.xml");
            // Changing the title in farm.xml means only a real restore from the backup can bring
            // "Intranet" back.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace("title=\"Intranet\"", "title=\"Changed\""));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "db-restore", "2007", WebApp, share, media, "overwrite"));
            Assert.Contains("restored: " + WebApp, output);
            Assert.Contains("title=\"Intranet\"", File.ReadAllText(xml));
        }

        // the 2010 server reads the component's parameters, which hold no SPDescription here, and stages it as 2007 does
        [Fact]
        public void Backup2010StagesTheComponent()
        {
            string farm = FarmProgram.NewFarm(), output, media = Path.Combine(farm, "media");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "db-backup", "2010", WebApp, Path.Combine(farm, "share"), media));
            Assert.Contains("title=\"Intranet\"", File.ReadAllText(Path.Combine(media, "spbr0000", "7a2b3c4d-1111-4a2b-8c3d-000000000001.xml")));
        }

        // a content database's backup holds its site collections and their files; its restore puts them back
        [Fact]
        public void ContentDatabaseRestoreBringsBackItsSiteCollection()
        {
            string farm = FarmProgram.NewFarm(), output, media = Path.Combine(farm, "media"), share = Path.Combine(farm, "share"), db = WebApp + @"\WSS_Content_Intranet";
            string xml = Path.Combine(farm, "farm.xml"), file = Path.Combine(farm, "files", "intranet", "Shared Documents", "Handbook.txt"), text = File.ReadAllText(file);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "db-backup", "2010", db, share, media));
            XDocument doc = XDocument.Load(xml);
            // Single throws unless exactly one site has this url, so the test first proves the
            // site exists, then removes it along with the files folder.
            doc.Descendants("site").Single(s => (string)s.Attribute("url") == "http://intranet").Remove();
            doc.Save(xml);
            Directory.Delete(Path.Combine(farm, "files"), true);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "db-restore", "2010", db, share, media, "overwrite"));
            Assert.Single(XDocument.Load(xml).Descendants("site").Where(s => (string)s.Attribute("url") == "http://intranet"));
            // The restore must rebuild both the site entry and the file contents taken before the
            // backup.
            Assert.Equal(text, File.ReadAllText(file));
        }

        // a web application's backup without its data file: its content databases cannot be reattached, so its restore fails
        [Fact]
        public void WebAppRestoreWithoutItsDataFileFails()
        {
            string farm = FarmProgram.NewFarm(), output, media = Path.Combine(farm, "media"), share = Path.Combine(farm, "share"), buffers = Path.Combine(media, "buffers.txt");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "db-backup", "2010", WebApp, share, media));
            File.Delete(Path.Combine(media, "CVSPInfo.Xml"));
            // The data file is removed from the media folder and from the buffers index, so the
            // restore cannot find it either way.
            File.WriteAllLines(buffers, File.ReadAllLines(buffers).Where(l => !l.EndsWith("CVSPInfo.Xml")));
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "db-restore", "2010", WebApp, share, media, "overwrite"));
            Assert.Contains("restore failed: " + WebApp, output);
        }

        [Fact]
        public void BackupOfAComponentNotInTheFarmFails()
        {
            string farm = FarmProgram.NewFarm(), output;
            // A path that is not in the farm fails with exit code 1, and no media folder is
            // created at all.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "db-backup", "2007", @"\MB\Farm\NoSuchService", Path.Combine(farm, "share"), Path.Combine(farm, "media")));
            Assert.Contains("Backup failed", output);
            Assert.False(Directory.Exists(Path.Combine(farm, "media")));
        }

        // the three forms 068 keys its maps and staging folders on
        [Fact]
        public void DbPathGivesXmlFarmAndStagingForms()
        {
            CVSPDBPath path = new CVSPDBPath(@"\MB\Farm\Web App");
            // The XML form drops the leading \MB, separates with slashes, and encodes the space as
            // _x0020_.
            Assert.Equal("Farm/Web_x0020_App", path.GetXmlPath());
            Assert.Equal(@"Farm\Web App", path.GetFarmPath());
            Assert.False(path.IsFarmRoot());
            Assert.True(new CVSPDBPath(@"\MB").IsFarmRoot());
            // A path built from the XML form under an \MB parent must give the same staging folder
            // as the backslash form.
            Assert.Equal(path.GenerateStagingLocation(Path.GetTempPath()), new CVSPDBPath("Farm/Web_x0020_App", new CVSPDBPath(@"\MB")).GenerateStagingLocation(Path.GetTempPath()));
        }
    }
}
