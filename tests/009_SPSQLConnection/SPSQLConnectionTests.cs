using SPSQLConnection;
using Xunit;

namespace Tests.SPSQLConnectionTests
{
    public class SPSQLConnectionTests
    {
        [Fact]
        public void ConnectToAnUnreachableInstanceReportsTheError()
        {
            var connection = new CSPSQLConnection();
            Assert.False(connection.Connect("127.0.0.1,1", out string err));
            Assert.False(string.IsNullOrEmpty(err));
            Assert.Equal(err, connection.getErrorString());
        }
    }
}
