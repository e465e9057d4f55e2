/*
 * Loads the 2007 offline backup helper in two ways: through the factory by SharePoint version
 * number, and directly with Activator. Both are then called through the ISPOfflineBackupHelper
 * interface. The second test needs no farm, because its web-service calls go to a port where
 * nothing answers.
 */
using System;
using System.IO;
using SPDirectDipInterfaces;
using SPDocFactory;
using Xunit;

namespace Tests.SPV3OfflineBackupHelper
{
    // the 2007 offline helper, loaded by the factory from SPV3OfflineBackupHelper.DLL as the agent does
    public class OfflineBackupHelperTests
    {
        static string Bin => Tests.CVAddSiteAdmin.FarmProgram.Bin;

        [Fact]
        public void FactoryLoadsTheVersion12HelperAndNotAMissingVersion11One()
        {
            DocServerFactory factory = DocServerFactory.Instance;
            Assert.False(factory.LoadOfflineBackupAssembly(Bin, 11));
            Assert.True(factory.LoadOfflineBackupAssembly(Bin, 12));
            ISPOfflineBackupHelper helper = factory.OfflineBackupObjectV3;
            string err = "";
            Assert.Equal(0, helper.Initialize(ref err));
            Assert.Equal(12, helper.GetSPVersion());
            // 86400 seconds after the epoch is one day, so the event date is expected on 2 January
            // 1970; with 3600 as its last argument, the end date is expected one hour later. Both
            // are compared as DateTime.ToString text.
            Assert.Equal(new DateTime(1970, 1, 2).ToString(), helper.GetCalendarEventDate(86400, true));
            Assert.Equal(new DateTime(1970, 1, 2, 1, 0, 0).ToString(), helper.GetCalendarEndDate(86400, 0, true, true, 3600));
        }

        [Fact]
        public void WebServiceJobsFailWithoutAServer()
        {
            ISPOfflineBackupHelper helper = (ISPOfflineBackupHelper)Activator.CreateInstance(Type.GetType("SPV3OfflineBackupHelper.CSPV3OfflineBackupHelper, SPV3OfflineBackupHelper"));
            string xml, err;
            // A malformed and a well-formed web part id both give -1; only the second call's error
            // is checked, and it carries the connection refusal from port 1.
            Assert.Equal(-1, helper.BackupWebPart("http://127.0.0.1:1", "default.aspx", "not-a-guid", out xml, out err));
            Assert.Equal(-1, helper.BackupWebPart("http://127.0.0.1:1", "default.aspx", Guid.NewGuid().ToString(), out xml, out err));
            Assert.Contains("refused", err);
        }
    }
}
