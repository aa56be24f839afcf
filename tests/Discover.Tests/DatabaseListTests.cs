using System.Data;
using Stubs;
using Xunit;

namespace Discover.Tests
{
    public class DatabaseListTests
    {
        [Fact]
        public void GetDatabaseListReturnsTheServersDatabases()
        {
            using (var server = new SqlServerStandIn(new DataSet("Planning"), new DataSet("Results")))
            {
                string master = StandIn.ConnectionString(server, "master");

                var databases = DataSourceFactory.GetDataProvider(master).GetDatabaseList(master);

                Assert.Equal(new[] { "Planning", "Results" }, databases);
            }
        }
    }
}
