using System.Data;
using SolreRen;
using Xunit;

namespace Tests.SolreRen
{
    public class CvSmoServerTests
    {
        private const string Unreachable = "127.0.0.1,1";

        [Fact]
        public void JobsEndInTheirErrorPathWhenTheServerCannotBeReached()
        {
            CvSmoServer smo = new CvSmoServer();
            Assert.False(smo.Connect(Unreachable, out string error));
            Assert.Contains("Failed to connect to server " + Unreachable, error);
            // With no connection, the major version comes back as 0, the database id lookup fails,
            // and the database state reads NOTEXIST.
            Assert.Equal(0UL, smo.getInstanceMajorVersion(Unreachable));
            Assert.False(smo.getDatabaseId(Unreachable, "db1", out ulong id));
            Assert.False(smo.getDatabaseStatus(Unreachable, "db1", out _, out string state));
            Assert.Equal("NOTEXIST", state);
            Assert.False(smo.verifyUser("", "", Unreachable));
            // verifyUser's failure leaves an error ending in the sentence about the user being
            // unable to connect.
            Assert.EndsWith(" User cannot connect to instance.", smo.getErrorString());
        }

        [Fact]
        public void QueriesAskForConnectFirst()
        {
            CvSmoServer smo = new CvSmoServer();
            // Queries and name lookups made before any successful Connect fail, and the error
            // begins with Not connected to server.
            Assert.False(smo.runQueryWithResults("select 1", out DataSet ds));
            Assert.False(smo.runQueryWithoutResults("select 1"));
            Assert.False(smo.getNameFromId(out string name, 1, 1, Unreachable, ""));
            Assert.StartsWith("Not connected to server.", smo.getErrorString());
            // Empty user name and password make Connect fail with the message saying they were not
            // given.
            Assert.False(smo.Connect(Unreachable, "", "", out _));
            Assert.Equal("UserName/Password required is not given.", smo.getErrorString());
        }

        [Fact]
        public void PlainSqlClientConnectReportsTheNetworkError()
        {
            CvSPV3SmoServer sql = new CvSPV3SmoServer();
            // Appending Connect Timeout=1 keeps the failed attempt to about a second. The out
            // error must be nonempty and equal to what getErrorString returns.
            Assert.False(sql.Connect(Unreachable + ";Connect Timeout=1", out string error));
            Assert.NotEqual("", error);
            Assert.Equal(error, sql.getErrorString());
        }
    }
}
