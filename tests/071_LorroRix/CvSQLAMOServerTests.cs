/*
 * Runs CvSQLAMOServer's jobs against Analysis Services instances that cannot be reached, and
 * checks that each job returns false with its error in getErrorString or an out parameter. The
 * instance name decides the endpoint. The default instance name and this machine's name go to
 * localhost:2383, and a named instance goes to the redirector at localhost:2382. getDatabaseId is
 * the exception: it succeeds without a server.
 */
using LorroRix;
using Xunit;

namespace Tests.LorroRix
{
    public class CvSQLAMOServerTests
    {
        // The default instance is reached at localhost's Analysis Services port, where nothing listens here.
        private const string Unreachable = "MSSQLSERVER";

        [Fact]
        public void JobsEndInTheirErrorPathWhenTheServerCannotBeReached()
        {
            CvSQLAMOServer amo = new CvSQLAMOServer();
            Assert.False(amo.getDatabases(Unreachable, out string xml));
            Assert.Contains("Cannot connect to Analysis Services at localhost:2383.", amo.getErrorString());
            amo.setbackupLocation("/tmp");
            amo.setJobID(7);
            // The backup location and job id are set before doBackup, which still sets its file
            // output to empty when it fails.
            Assert.False(amo.doBackup("db1", Unreachable, out string remoteXml, out string file));
            Assert.Equal("", file);
            Assert.False(amo.doRestore(Unreachable, "db1", "<RestoreFoldersInfo/>"));
            Assert.False(amo.getRemotePartitionInfo("db1", Unreachable, out xml));
            Assert.False(amo.isDatabaseExists(Unreachable, "db1"));
            Assert.False(amo.verifyUser("", "", Unreachable));
            // At this point the error text ends with verifyUser's message rather than an earlier
            // job's.
            Assert.EndsWith(" User cannot connect to instance.", amo.getErrorString());
            Assert.False(amo.updateBackupSetInfo(Unreachable, "db1", 0, out _, out string setXml, out _));
            Assert.Equal("", setXml);
        }

        // getInstances reports the default instance by this machine's name
        [Fact]
        public void TheReportedDefaultInstanceNameReachesTheDefaultInstance()
        {
            CvSQLAMOServer amo = new CvSQLAMOServer();
            Assert.False(amo.Connect(System.Net.Dns.GetHostName().ToUpper(), out string error));
            Assert.Contains("localhost:2383", error);
        }

        [Fact]
        public void ConnectNeedsAUserNameAndNamedInstancesUseTheRedirector()
        {
            CvSQLAMOServer amo = new CvSQLAMOServer();
            Assert.False(amo.Connect(Unreachable, "", "", out _));
            Assert.Equal("UserName/Password required is not given.", amo.getErrorString());
            Assert.False(amo.Connect(@"localhost\OLAP", out string error));
            Assert.Contains("localhost:2382", error);
            // This call needs no connection and reports success with an id of 0.
            Assert.True(amo.getDatabaseId(Unreachable, "db1", out ulong id));
            Assert.Equal(0UL, id);
        }
    }
}
