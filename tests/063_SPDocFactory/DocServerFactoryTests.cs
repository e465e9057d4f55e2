using System;
using System.IO;
using SPDocFactory;
using Xunit;

namespace Tests.SPDocFactoryTests
{
    public class DocServerFactoryTests
    {
        [Fact]
        public void Load2003FailsWithoutTheModuleAndFindsItBesideTheAgent()
        {
            string bin = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "docfactory-empty")).FullName;
            DocServerFactory factory = DocServerFactory.Instance;
            Assert.False(factory.Load2003Assembly(78, bin));
            Assert.Null(factory.BackupObjectV2);
            Assert.False(factory.Load2003Assembly(5, bin));

            // SP2K3DocServer.dll is built beside the tests; the factory asks for SP2K3DocServer.DLL
            Assert.True(factory.Load2003Assembly(78, Tests.CVAddSiteAdmin.FarmProgram.Bin));
            Assert.Equal("SP2K3DocServer.SPBackup", factory.BackupObjectV2.GetType().FullName);
            Assert.Equal("SP2K3DocServer.SPRestore", factory.RestoreObjectV2.GetType().FullName);
            Assert.Equal("SP2K3DocServer.UserScanner", factory.UserScannerV2.GetType().FullName);
            Assert.Equal("Rules.SizeRule", factory.CreateSizeRule(1024).GetType().FullName);
        }
    }
}
