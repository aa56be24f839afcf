using DBModel;

namespace Discover
{
    /// <summary>
    /// Hands out the data provider of the product's database layer. SQL Server is the only one,
    /// so the connection string does not choose between providers.
    /// </summary>
    internal static class DataSourceFactory
    {
        public static SqlServerDataProvider GetDataProvider(string connectionString)
        {
            return new SqlServerDataProvider();
        }
    }
}
