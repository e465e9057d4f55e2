/*
 * Exercises the DocServerFactory singleton, which loads a version-specific module from a given
 * folder and then exposes backup, restore and user-scanner objects created from it. Because
 * Instance is shared, the asserts depend on their order. A failed load from an empty folder must
 * leave BackupObjectV2 null. A later load with another app type replaces the objects that the
 * following asserts read.
 */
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
            // A fixed folder name under the temp path; CreateDirectory returns it whether or not
            // it already exists, and no module is ever put there.
            string bin = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "docfactory-empty")).FullName;
            DocServerFactory factory = DocServerFactory.Instance;
            Assert.False(factory.Load2003Assembly(78, bin));
            Assert.Null(factory.BackupObjectV2);
            // The first argument is the app type; both 78 and 5 fail here, so the failure comes
            // from the folder and not from the type.
            Assert.False(factory.Load2003Assembly(5, bin));

            // SP2K3DocServer.dll is built beside the tests; the factory asks for SP2K3DocServer.DLL
            Assert.True(factory.Load2003Assembly(78, Tests.CVAddSiteAdmin.FarmProgram.Bin));
            Assert.Equal("SP2K3DocServer.SPBackup", factory.BackupObjectV2.GetType().FullName);
            Assert.Equal("SP2K3DocServer.SPRestore", factory.RestoreObjectV2.GetType().FullName);
            Assert.Equal("SP2K3DocServer.UserScanner", factory.UserScannerV2.GetType().FullName);
            Assert.Equal("Rules.SizeRule", factory.CreateSizeRule(1024).GetType().FullName);
        }

        [Fact]
        public void Load2007And2010TakeTheirVersionClassesFromTheirModules()
        {
            DocServerFactory factory = DocServerFactory.Instance;
            Assert.True(factory.Load2007Assembly(78, Tests.CVAddSiteAdmin.FarmProgram.Bin));
            Assert.Equal("SP2k7DocServer", factory.BackupObjectV3.GetType().Assembly.GetName().Name);
            Assert.Equal("MOSS2007.SPRestoreV3", factory.RestoreObjectV3.GetType().FullName);
            Assert.True(factory.Load2010Assembly(78, Tests.CVAddSiteAdmin.FarmProgram.Bin));
            Assert.Equal("MOSS2010.SPBackupV4", factory.BackupObjectV4.GetType().FullName);
            Assert.Equal("SP2k10DocServer", factory.RestoreObjectV4.GetType().Assembly.GetName().Name);
            Assert.Equal("SP2K3DocServer.UserScanner", factory.UserScannerV4.GetType().FullName);
            // app type 89, data migration: the same classes under the DM module names
            Assert.True(factory.Load2007Assembly(89, Tests.CVAddSiteAdmin.FarmProgram.Bin));
            Assert.Equal("MOSS2007Server", factory.RestoreObjectV3.GetType().Assembly.GetName().Name);
        }
    }
}
