using System.IO;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.ZenriVio
{
    public class SiteRestoreTests
    {
        // a document the farm cannot store fails in the import: the server's event names it and the job exits 1
        [Fact]
        public void AFailedObjectIsPrintedAndTheRestoreExits1()
        {
            string farm = FarmProgram.NewFarm(), output, staging = Path.Combine(farm, "staging"), file = Path.Combine(farm, "docs.bak");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-backup", "http://intranet", "Shared Documents", staging, file));
            // the library's content folder is a file now
            string contents = Path.Combine(farm, "files", "intranet", "Shared Documents");
            Directory.Delete(contents, true);
            File.WriteAllText(contents, "");
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "site-restore", file, staging, "Replace"));
            Assert.Contains("restore failed: http://intranet/Shared Documents/Handbook.txt: ", output);
        }

        // the site server's PreBackup of a web exports that web into the staging folder
        [Fact]
        public void SiteServerPreBackupExportsTheWebOfThePath()
        {
            string farm = FarmProgram.NewFarm(), before = System.Environment.GetEnvironmentVariable("SHAREPOINT_FARM");
            System.Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farm);
            try
            {
                var server = new global::ZenriVio.RALNEREXSiteServer();
                server.SetProperty("StagingDir", Path.Combine(farm, "staging"));
                Assert.True(server.PreBackup(CVSPUtilsNamespace.CVSPPath.GeneratePath("http://intranet", "http://intranet", "http://intranet/hr", "")));
                Assert.Contains("ServerRelativeUrl=\"/hr\"", File.ReadAllText(Path.Combine(farm, "staging", "http___intranet_hr", "Manifest.xml")));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("SHAREPOINT_FARM", before);
            }
        }

        // the site server's scan of a site collection path scans that site collection
        [Fact]
        public void SiteServerScansTheSiteCollectionOfThePath()
        {
            string farm = FarmProgram.NewFarm(), before = System.Environment.GetEnvironmentVariable("SHAREPOINT_FARM");
            System.Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farm);
            try
            {
                object handle;
                Assert.True(new global::ZenriVio.RALNEREXSiteServer().Scan(CVSPUtilsNamespace.CVSPPath.GeneratePath("http://intranet", "http://intranet", "", ""), out handle));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("SHAREPOINT_FARM", before);
            }
        }

        // the site server's scan of a site collection gives back the path of each web, in the form its PreBackup takes
        [Fact]
        public void SiteServerScanGivesThePathOfEachWeb()
        {
            string farm = FarmProgram.NewFarm(), before = System.Environment.GetEnvironmentVariable("SHAREPOINT_FARM"), path;
            System.Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farm);
            try
            {
                var server = new global::ZenriVio.RALNEREXSiteServer();
                var paths = new System.Collections.Generic.List<string>();
                object handle;
                Assert.True(server.Scan(CVSPUtilsNamespace.CVSPPath.GeneratePath("http://intranet", "http://intranet", "", ""), out handle));
                while (server.GetNextForScan(handle, out path))
                    paths.Add(path);
                Assert.Contains(CVSPUtilsNamespace.CVSPPath.GeneratePath("http://intranet", "http://intranet", "http://intranet/hr", ""), paths);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("SHAREPOINT_FARM", before);
            }
        }
    }
}
