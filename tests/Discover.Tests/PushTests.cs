using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Stubs;
using Xunit;

namespace Discover.Tests
{
    /// <summary>
    /// The push of SelectServerDatabase.PushData: SqlCopy with the templates of TableCommand,
    /// from a source to a target database on the SQL Server stand-in.
    /// </summary>
    public class PushTests : IDisposable
    {
        private const int SolutionId = 12, CaseId = 3;

        private readonly DataSet _source = Database("Planning");
        private readonly DataSet _target = Database("Results");
        private readonly SqlServerStandIn _server;
        private readonly SqlConnection _sourceConnection;
        private readonly SqlConnection _targetConnection;

        public PushTests()
        {
            _source.Tables["PrSolution"].Rows.Add(SolutionId, "Refinery");
            _source.Tables["PrSolution"].Rows.Add(13, "Other solution");
            DataTable cases = _source.Tables["PrCase"];
            cases.Rows.Add(SolutionId, CaseId, 1.5, "Raffinerie Köln – 東京");
            cases.Rows.Add(SolutionId, CaseId, DBNull.Value, DBNull.Value);
            cases.Rows.Add(SolutionId, 4, 2.5, "Other case");
            cases.Rows.Add(13, CaseId, 9.0, "Other solution");

            _server = new SqlServerStandIn(_source, _target);
            _sourceConnection = Open("Planning");
            _targetConnection = Open("Results");
        }

        public void Dispose()
        {
            _sourceConnection.Dispose();
            _targetConnection.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void PushCopiesOnlyTheChosenSolutionAndCaseWithTheirValues()
        {
            var copier = new SqlCopy();
            copier.TransferData(_sourceConnection, _targetConnection, "PrSolution",
                string.Format(TableCommand.TableCommandMapRoot["PrSolution"], SolutionId));
            copier.TransferData(_sourceConnection, _targetConnection, "PrCase",
                string.Format(TableCommand.TableCommandMap["PrCase"], SolutionId, CaseId));

            Assert.Equal(new[] { "12|Refinery" }, Rows(_target.Tables["PrSolution"]));
            Assert.Equal(new[] { "12|3|1.5|Raffinerie Köln – 東京", "12|3||" }, Rows(_target.Tables["PrCase"]));
        }

        [Fact]
        public void CaseWithNoRowsLeavesTheTargetUnchanged()
        {
            new SqlCopy().TransferData(_sourceConnection, _targetConnection, "PrCase",
                string.Format(TableCommand.TableCommandMap["PrCase"], SolutionId, 99));

            Assert.Empty(_target.Tables["PrCase"].Rows);
        }

        [Fact]
        public void TableMissingFromTheSourceThrows()
        {
            // PushData reports this as "Error copying to PrModel".
            Assert.Throws<SqlException>(() => new SqlCopy().TransferData(_sourceConnection, _targetConnection, "PrModel",
                string.Format(TableCommand.TableCommandMapRoot["PrModel"], SolutionId)));
        }

        private static DataSet Database(string name)
        {
            var database = new DataSet(name);
            DataTable solutions = database.Tables.Add("PrSolution");
            solutions.Columns.Add("solutionId", typeof(int));
            solutions.Columns.Add("Name", typeof(string)).MaxLength = 50;
            DataTable cases = database.Tables.Add("PrCase");
            cases.Columns.Add("solutionId", typeof(int));
            cases.Columns.Add("CaseId", typeof(int));
            cases.Columns.Add("Value", typeof(double));
            cases.Columns.Add("Title", typeof(string)).MaxLength = 100;
            return database;
        }

        private SqlConnection Open(string database)
        {
            var connection = new SqlConnection(StandIn.ConnectionString(_server, database));
            connection.Open();
            return connection;
        }

        private static string[] Rows(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray)).ToArray();
        }
    }
}
