using Stubs;

namespace Discover.Tests
{
    internal static class StandIn
    {
        public static string ConnectionString(SqlServerStandIn server, string database)
        {
            return "Data Source=127.0.0.1," + server.Port + ";Initial Catalog=" + database
                + ";User ID=tester;Password=secret;Pooling=false";
        }
    }
}
