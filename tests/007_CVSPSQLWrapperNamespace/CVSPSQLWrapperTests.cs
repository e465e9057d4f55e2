using CVSPSQLWrapperNamespace;
using Xunit;

namespace Tests.CVSPSQLWrapperTests
{
    public class CVSPSQLWrapperTests
    {
        [Fact]
        public void QueryOnAnUnreachableServerGivesAnEmptyResultsTable()
        {
            using (var wrapper = new CVSPSQLWrapper())
            {
                var table = wrapper.ExecuteDataReader("SELECT 1", "master", "127.0.0.1,1");
                Assert.Equal("Results", table.TableName);
                Assert.Equal(0, table.Rows.Count);
                Assert.False(wrapper.ExecuteNonQuery("SELECT 1", "master", "127.0.0.1,1"));
            }
        }
    }
}
