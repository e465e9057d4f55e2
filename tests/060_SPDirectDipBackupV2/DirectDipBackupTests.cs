using System;
using System.IO;
using SPDirectDipInterfaces;
using SPDocFactory;
using Xunit;

namespace Tests.SPDirectDipBackupV2
{
    // the DirectDip backup job as the agent runs it: 063's factory loads the module by file name, the tests' farm is
    // empty, so the helper finds no virtual server, and the content needs the SQL Server it cannot reach
    public class DirectDipBackupTests
    {
        [Theory]
        [InlineData(2, "SPDirectDipBackupV2.CSPDirectDipBackupV2")]
        [InlineData(3, "SPDirectDipBackupV3.CSPDirectDipBackupV3")]
        public void FactoryLoadsTheModuleWhichListsVirtualServersAndFailsOnTheContent(int version, string module)
        {
            string bin = Tests.CVAddSiteAdmin.FarmProgram.Bin;
            DocServerFactory factory = DocServerFactory.Instance;
            Assert.True(version == 2 ? factory.Load2003DirectDipAssembly(78, bin) : factory.Load2007DirectDipAssembly(78, bin));
            ISPDirectDipBackup dd = version == 2 ? factory.DirectDipBackupObjectV2 : factory.DirectDipBackupObjectV3;
            Assert.Equal(module, dd.GetType().FullName);
            Assert.Equal(version, dd.GetSPVersion());
            string err = "", file = "";
            string tmp = Path.GetTempPath();
            Assert.Equal(0, dd.Initialize(ref err, tmp, tmp, tmp, "Instance001", "Tests", 78, 1, 0, true, true, 1 << 20));
            bool modified = false, added = false;
            int rc = dd.GetVirtualServers(ref err, ref file, false, "", bin, "Instance001", false, ref modified, ref added);
            Assert.Equal(-1, rc);
            Assert.Equal(-1, dd.GetBrowseInfo(ref err, ref file, "http://intranet", "http://intranet", "http://intranet", null));
            Assert.NotEqual("", err);
        }

        // on the sample farm the helper (022 or 025) writes the farm's SQL instance to CvSPMachine.ini in the agent
        // directory, the module reads it back and goes on to connect to that SQL Server, which is not here
        [Theory]
        [InlineData("2003")]
        [InlineData("2007")]
        public void InitializeWritesTheSqlInstanceOfTheFarmAndFailsOnTheConnection(string version)
        {
            string farm = Tests.CVAddSiteAdmin.FarmProgram.NewFarm(), output, ini = Path.Combine(Path.GetTempPath(), "CvSPMachine.ini");
            File.Delete(ini);
            Tests.CVAddSiteAdmin.FarmProgram.Run("AgentHost.exe", farm, out output, "dd-backup", Tests.CVAddSiteAdmin.FarmProgram.Bin, version);
            string text = File.ReadAllText(ini);
            Assert.Contains("[CvSPInfo" + version + "]", text);
            Assert.Contains("CvSPSQLInstance=SPSQL01\\SHAREPOINT", text);
            Assert.Matches("Initialize: 0 .*SQL Server", output);
        }

        // the 2003 reader (047) that the module backs up lists with: a lookup field's Type comes before its ColName
        [Fact]
        public void LookupFieldOnAnIntColumnStaysALookup()
        {
            var list = new global::SPDirectDip.CvSPList("http://intranet/Orders", "Orders", "Orders", Guid.NewGuid(), "WSS_Content")
                { m_sFields = "<Field Type=\"Lookup\" Name=\"Customer\" List=\"{7d6b1a53-8a5c-4f57-9b44-2c7a1c6e0b11}\" ShowField=\"Title\" ColName=\"int1\" />" };
            Assert.IsType<global::SPDirectDip.CvSPFieldLookup>(Assert.Single(list.GetListFields()));
        }
    }
}
