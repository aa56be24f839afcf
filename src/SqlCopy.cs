/*
 * Streams the rows a query returns on an already open source connection into a named table through
 * an already open target connection, feeding the data reader straight into a bulk copy.
 */
using System.Data.SqlClient;

namespace Discover
{
    internal class SqlCopy
    {
        public bool TransferData(
            SqlConnection SourceConnection,
            SqlConnection TargetConnection,
            string Tablename,
            string CommandText)
        {
            using (SqlCommand myCommand = new SqlCommand(CommandText, SourceConnection))
            using (SqlDataReader reader = myCommand.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(TargetConnection))
                    {
                        bulkCopy.DestinationTableName = Tablename;
                        bulkCopy.WriteToServer(reader);
                    }
                }
            }

            // Reached whenever nothing threw, so an empty result also yields true.
            return true;
        }
    }
}
