// Stands in for Microsoft SQL Server in the tests: a TDS 7.4 server on 127.0.0.1 that speaks
// just enough of the protocol for the project's own code (SqlCommand, SqlDataReader and
// SqlBulkCopy of System.Data.SqlClient). It is not SQL Server. Each database is a DataSet whose
// DataSetName is its name; column types are int, float and nvarchar. It serves only:
// LOGIN7 without encryption; "Select * from <table> where <filter>", the filter going to
// DataTable.Select; "SELECT name FROM sys.databases"; SqlBulkCopy's metadata batch,
// "insert bulk", bulk-load message and the attention it sends when done. Anything else is
// answered with an error.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
    public sealed class SqlServerStandIn : IDisposable
    {
        private const byte IntN = 0x26, FloatN = 0x6D, NVarChar = 0xE7, VarBinary = 0xA5;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private const string CollationName = "SQL_Latin1_General_CP1_CI_AS";
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private static readonly Regex Select = Rx(@"^select \* from (\S+) where (.+)$");
        private static readonly Regex Databases = Rx(@"^select name from sys\.databases$");
        private static readonly Regex BulkMetadata = Rx(@"^select @@trancount; set fmtonly on select \* from (\S+) set fmtonly off");
        private static readonly Regex InsertBulk = Rx(@"^insert bulk (\S+) \(");

        private readonly Dictionary<string, DataSet> _databases;
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public SqlServerStandIn(params DataSet[] databases)
        {
            _databases = databases.ToDictionary(d => d.DataSetName, StringComparer.OrdinalIgnoreCase);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port { get; }

        public void Dispose()
        {
            _listener.Stop();
        }

        private static Regex Rx(string pattern)
        {
            return new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // Dispose stopped the listener.
            }
        }

        private void Serve(TcpClient client)
        {
            DataSet database = null;
            string bulkTable = null;
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        var reply = new MemoryStream();
                        var w = new BinaryWriter(reply, Encoding.Unicode);
                        try
                        {
                            lock (_databases)
                            {
                                switch (type)
                                {
                                    case 0x12: Prelogin(w); break;
                                    case 0x10: database = Login(message, w); break;
                                    case 0x01: bulkTable = Batch(database, message, w); break;
                                    case 0x07: BulkLoad(Table(database, bulkTable), message, w); break;
                                    case 0x06: WriteDone(w, DoneAttention, 0); break;
                                    default: throw new NotSupportedException("The stand-in has no packet type " + type);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            reply.SetLength(0);
                            WriteError(w, ex.Message);
                        }
                        Send(stream, reply.ToArray());
                    }
                }
            }
            catch (IOException)
            {
                // The client closed the connection.
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            type = 0;
            byte status;
            do
            {
                byte[] header = ReadExactly(stream, 8);
                if (header == null)
                {
                    return null;
                }
                type = header[0];
                status = header[1];
                byte[] body = ReadExactly(stream, ((header[2] << 8) | header[3]) - 8);
                message.Write(body, 0, body.Length);
            }
            while ((status & 0x01) == 0);
            return message.ToArray();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                {
                    return null;
                }
            }
            return buffer;
        }

        private static void Send(Stream stream, byte[] reply)
        {
            const int chunk = 4096 - 8;
            byte packetId = 1;
            for (int offset = 0; offset == 0 || offset < reply.Length; offset += chunk)
            {
                int length = Math.Min(chunk, reply.Length - offset);
                bool last = offset + length >= reply.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 }, 0, 8);
                stream.Write(reply, offset, length);
            }
        }

        private static void Prelogin(BinaryWriter w)
        {
            // Options VERSION, ENCRYPTION (not supported), INSTOPT and MARS, then their data.
            w.Write(new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF });
            w.Write(new byte[] { 15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00 });
        }

        private DataSet Login(byte[] login7, BinaryWriter w)
        {
            string name = Encoding.Unicode.GetString(login7, BitConverter.ToUInt16(login7, 68), BitConverter.ToUInt16(login7, 70) * 2);
            DataSet database;
            _databases.TryGetValue(name, out database);

            w.Write((byte)0xE3);
            w.Write((ushort)(3 + name.Length * 2));
            w.Write((byte)1);
            WriteBVarchar(w, name);
            w.Write((byte)0);

            w.Write((byte)0xE3);
            w.Write((ushort)8);
            w.Write((byte)7);
            w.Write((byte)Collation.Length);
            w.Write(Collation);
            w.Write((byte)0);

            const string program = "SqlServerStandIn";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            WriteBVarchar(w, program);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            WriteDone(w, 0, 0);
            return database;
        }

        /// <summary>Answers one SQL batch; returns the table that an "insert bulk" names.</summary>
        private string Batch(DataSet database, byte[] message, BinaryWriter w)
        {
            int headers = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers).Trim();
            Match match;
            if ((match = Select.Match(sql)).Success)
            {
                DataTable table = Table(database, match.Groups[1].Value);
                WriteResult(w, table.Columns, table.Select(match.Groups[2].Value), false);
            }
            else if (Databases.IsMatch(sql))
            {
                var names = new DataTable();
                names.Columns.Add("name", typeof(string)).MaxLength = 128;
                foreach (string name in _databases.Keys)
                {
                    names.Rows.Add(name);
                }
                WriteResult(w, names.Columns, names.Select(), false);
            }
            else if ((match = BulkMetadata.Match(sql)).Success)
            {
                DataTable table = Table(database, match.Groups[1].Value);
                var trancount = new DataTable();
                trancount.Columns.Add("", typeof(int));
                trancount.Rows.Add(0);
                WriteResult(w, trancount.Columns, trancount.Select(), true);
                WriteResult(w, table.Columns, new DataRow[0], true);

                var collations = new DataTable();
                collations.Columns.Add("colid", typeof(int));
                collations.Columns.Add("name", typeof(string)).MaxLength = 128;
                collations.Columns.Add("tds_collation_100", typeof(byte[]));
                collations.Columns.Add("collation_100", typeof(string)).MaxLength = 128;
                foreach (DataColumn column in table.Columns)
                {
                    bool text = column.DataType == typeof(string);
                    collations.Rows.Add(column.Ordinal + 1, column.ColumnName,
                        text ? Collation : (object)DBNull.Value, text ? CollationName : (object)DBNull.Value);
                }
                WriteResult(w, collations.Columns, collations.Select(), false);
            }
            else if ((match = InsertBulk.Match(sql)).Success)
            {
                WriteDone(w, 0, 0);
                return match.Groups[1].Value;
            }
            else
            {
                throw new NotSupportedException("The stand-in does not serve: " + sql);
            }
            return null;
        }

        /// <summary>Adds the rows of a bulk-load message (COLMETADATA, ROW tokens, DONE) to the table.</summary>
        private static void BulkLoad(DataTable table, byte[] message, BinaryWriter w)
        {
            var r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            if (r.ReadByte() != 0x81)
            {
                throw new NotSupportedException("The bulk load starts without COLMETADATA");
            }
            var types = new byte[r.ReadUInt16()];
            var names = new string[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                r.ReadBytes(4 + 2);
                types[i] = r.ReadByte();
                switch (types[i])
                {
                    case IntN: case FloatN: r.ReadByte(); break;
                    case NVarChar: r.ReadBytes(2 + 5); break;
                    default: throw new NotSupportedException("The stand-in has no bulk type " + types[i]);
                }
                names[i] = new string(r.ReadChars(r.ReadByte()));
            }

            int count = 0;
            while (r.ReadByte() == 0xD1)
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < types.Length; i++)
                {
                    row[names[i]] = ReadValue(r, types[i]);
                }
                table.Rows.Add(row);
                count++;
            }
            WriteDone(w, DoneCount, count);
        }

        private static object ReadValue(BinaryReader r, byte type)
        {
            if (type == NVarChar)
            {
                ushort length = r.ReadUInt16();
                return length == 0xFFFF ? DBNull.Value : (object)Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            if (r.ReadByte() == 0)
            {
                return DBNull.Value;
            }
            return type == IntN ? (object)r.ReadInt32() : r.ReadDouble();
        }

        private static DataTable Table(DataSet database, string name)
        {
            name = name.Trim('[', ']');
            DataTable table = database?.Tables[name];
            if (table == null)
            {
                throw new InvalidOperationException("Invalid object name '" + name + "'.");
            }
            return table;
        }

        private static void WriteResult(BinaryWriter w, DataColumnCollection columns, DataRow[] rows, bool more)
        {
            w.Write((byte)0x81);
            w.Write((ushort)columns.Count);
            foreach (DataColumn column in columns)
            {
                w.Write(0u);
                // Nullable when the column allows DBNull, and read/write.
                w.Write((ushort)((column.AllowDBNull ? 0x01 : 0) | 0x04));
                byte type = TdsType(column.DataType);
                w.Write(type);
                int maxLength = column.MaxLength > 0 ? column.MaxLength : 4000;
                switch (type)
                {
                    case IntN: w.Write((byte)4); break;
                    case FloatN: w.Write((byte)8); break;
                    case NVarChar: w.Write((ushort)(maxLength * 2)); w.Write(Collation); break;
                    case VarBinary: w.Write((ushort)8000); break;
                }
                WriteBVarchar(w, column.ColumnName);
            }
            foreach (DataRow row in rows)
            {
                w.Write((byte)0xD1);
                foreach (DataColumn column in columns)
                {
                    WriteValue(w, TdsType(column.DataType), row[column]);
                }
            }
            WriteDone(w, (ushort)((more ? DoneMore : 0) | DoneCount), rows.Length);
        }

        private static byte TdsType(Type type)
        {
            if (type == typeof(int)) return IntN;
            if (type == typeof(double)) return FloatN;
            if (type == typeof(string)) return NVarChar;
            if (type == typeof(byte[])) return VarBinary;
            throw new NotSupportedException("The stand-in has no column type " + type.Name);
        }

        private static void WriteValue(BinaryWriter w, byte type, object value)
        {
            bool isNull = value is DBNull;
            switch (type)
            {
                case IntN:
                    w.Write((byte)(isNull ? 0 : 4));
                    if (!isNull) w.Write((int)value);
                    break;
                case FloatN:
                    w.Write((byte)(isNull ? 0 : 8));
                    if (!isNull) w.Write((double)value);
                    break;
                default:
                    byte[] bytes = isNull ? null : value as byte[] ?? Encoding.Unicode.GetBytes((string)value);
                    w.Write((ushort)(isNull ? 0xFFFF : bytes.Length));
                    if (!isNull) w.Write(bytes);
                    break;
            }
        }

        private static void WriteBVarchar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        private static void WriteDone(BinaryWriter w, ushort status, long rowCount)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(rowCount);
        }

        private static void WriteError(BinaryWriter w, string message)
        {
            const string server = "SqlServerStandIn";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            WriteBVarchar(w, server);
            w.Write((byte)0);
            w.Write(0);
            WriteDone(w, DoneError, 0);
        }
    }
}
