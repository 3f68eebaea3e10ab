// SQL Server stand-in, not SQL Server: SQL Server cannot run on the machines this project is
// built and tested on, so this small server lets CytaVia's data classes run for real. It listens
// on 127.0.0.1 at the port given, speaks the part of the TDS protocol that System.Data.SqlClient
// uses (login, SQL batches, sp_executesql and stored procedures through RPC, transactions,
// FillSchema's FMTONLY and browse metadata) and hands every statement to SQLite on the database
// file given. Each client connection has its own SQLite connection.
//
// Usage: dotnet SqlServer.dll <port> <database file>

using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

static class Program
{
    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        string connectionString = new SqliteConnectionStringBuilder { DataSource = args[1] }.ToString();
        using (var db = new SqliteConnection(connectionString))
        {
            db.Open();
            using var cmd = db.CreateCommand();
            // Procedures made with CREATE PROCEDURE are kept in the database file.
            cmd.CommandText = "PRAGMA journal_mode=WAL; CREATE TABLE IF NOT EXISTS __procedures (name TEXT PRIMARY KEY, body TEXT NOT NULL)";
            cmd.ExecuteNonQuery();
        }

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{port}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client, connectionString).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>A column of a result set as it is described to the client.</summary>
sealed class Column
{
    public string Name, Table;
    public bool Key, Identity, Nullable;
    public char Kind;        // I int, B bit, F float, D decimal, T datetime, S string
    public int Size;         // bytes for I, characters for S (-1 = max)
    public byte Precision, Scale;
}

sealed class Session
{
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
    static readonly Regex SetOption = new(@"\bSET\s+(\w+)\s+(ON|OFF)\b\s*;?", RegexOptions.IgnoreCase);
    static readonly Regex CreateProcedure = new(@"^\s*CREATE\s+PROC(?:EDURE)?\s+([\w\[\].]+)(.*?)\s+AS\s+(.+?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    static int sTransactionId;

    readonly TcpClient mClient;
    readonly NetworkStream mStream;
    readonly SqliteConnection mDb;
    readonly MemoryStream mOut = new();
    readonly BinaryWriter mWriter;
    SqliteTransaction mTrans;
    byte[] mTransDescriptor = new byte[8];

    public Session(TcpClient client, string connectionString)
    {
        mClient = client;
        mStream = client.GetStream();
        mDb = new SqliteConnection(connectionString);
        mWriter = new BinaryWriter(mOut, Encoding.Unicode);
    }

    public void Run()
    {
        try
        {
            mDb.Open();
            while (ReadMessage(out byte type, out byte[] data))
            {
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: Login(); break;
                    case 0x01: Batch(data); break;
                    case 0x03: Rpc(data); break;
                    case 0x0E: TransactionRequest(data); break;
                    case 0x06: WriteDone(Done, 0x20, 0, 0); break;  // attention
                    default: WriteError($"Unsupported TDS message type 0x{type:X2}."); WriteDone(Done, DoneError, 0, 0); break;
                }
                Flush();
            }
        }
        catch (IOException)
        {
        }
        finally
        {
            mTrans?.Dispose();
            mDb.Dispose();
            mClient.Dispose();
        }
    }

    #region Packets

    bool ReadMessage(out byte type, out byte[] data)
    {
        var message = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        while (true)
        {
            int read = mStream.ReadAtLeast(header, header.Length, throwOnEndOfStream: false);
            if (read < header.Length)
            {
                data = null;
                return false;
            }
            type = header[0];
            byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
            mStream.ReadExactly(payload);
            message.Write(payload);
            if ((header[1] & 0x01) != 0)
                break;
        }
        data = message.ToArray();
        return true;
    }

    /// <summary>Sends what the tokens wrote as one reply, split into packets.</summary>
    void Flush()
    {
        byte[] payload = mOut.ToArray();
        mOut.SetLength(0);
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, payload.Length - offset);
            bool last = offset + length >= payload.Length;
            int total = length + 8;
            mStream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(total >> 8), (byte)total, 0, 0, packetId++, 0 });
            mStream.Write(payload, offset, length);
            offset += length;
        } while (offset < payload.Length);
    }

    #endregion

    #region Login

    void PreLogin()
    {
        // VERSION, ENCRYPTION (not supported: no TLS), INSTOPT, THREADID, MARS, then the data.
        byte[][] options = { new byte[] { 14, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            mWriter.Write((byte)i);
            mWriter.Write(new[] { (byte)(offset >> 8), (byte)offset, (byte)(options[i].Length >> 8), (byte)options[i].Length });
            offset += options[i].Length;
        }
        mWriter.Write((byte)0xFF);
        foreach (byte[] option in options)
            mWriter.Write(option);
    }

    void Login()
    {
        // Whatever the login packet holds is ignored here: every login succeeds and the database
        // is always reported as master. SQL Server checks the credentials and uses the requested
        // or default database.
        WriteEnvChange(1, BVarChar("master"), BVarChar("master"));
        WriteEnvChange(7, BVarByte(Collation), BVarByte(Array.Empty<byte>()));
        // The packet size is fixed at 4096 here. SQL Server settles it from the size the client
        // asks for.
        WriteEnvChange(4, BVarChar(PacketSize.ToString()), BVarChar(PacketSize.ToString()));
        WriteToken(0xAD, w =>
        {
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write(BVarChar("SQL Server stand-in"));
            w.Write(new byte[] { 14, 0, 0, 0 });
        });
        WriteDone(Done, 0, 0, 0);
    }

    #endregion

    #region Requests

    static int SkipAllHeaders(byte[] data) => BitConverter.ToInt32(data, 0);

    void Batch(byte[] data)
    {
        int pos = SkipAllHeaders(data);
        Execute(Encoding.Unicode.GetString(data, pos, data.Length - pos), new List<(string, object)>(), false);
    }

    void Rpc(byte[] data)
    {
        int pos = SkipAllHeaders(data);
        try
        {
            int nameLength = BitConverter.ToUInt16(data, pos);
            pos += 2;
            string procedure;
            if (nameLength == 0xFFFF)
            {
                int procId = BitConverter.ToUInt16(data, pos);
                pos += 2;
                // Only the id of sp_executesql is known here. Other procedure ids, such as
                // sp_prepare, become "#n", are not found, and give an error, whereas SQL Server
                // runs them.
                procedure = procId == 10 ? "sp_executesql" : "#" + procId;
            }
            else
            {
                procedure = Encoding.Unicode.GetString(data, pos, nameLength * 2);
                pos += nameLength * 2;
            }
            pos += 2;  // option flags

            var parameters = new List<(string Name, object Value)>();
            while (pos < data.Length && data[pos] != 0x80 && data[pos] != 0xFF)
            {
                string name = Encoding.Unicode.GetString(data, pos + 1, data[pos] * 2);
                pos += 1 + data[pos] * 2 + 1;  // name, status
                parameters.Add((name, ReadValue(data, ref pos)));
            }

            if (procedure == "sp_executesql")
            {
                // The first value is the statement and the second is the parameter declarations;
                // the declared types are ignored here, and only the values are bound by name.
                Execute((string)parameters[0].Value, parameters.Skip(2).ToList(), true);
                return;
            }
            // A stored procedure here is its saved body run as one batch, with the caller's
            // parameters bound by name. Output parameters get no values back, and the return
            // status is always 0.
            using var find = Command("SELECT body FROM __procedures WHERE name = @name");
            find.Parameters.AddWithValue("@name", ProcedureName(procedure));
            if (find.ExecuteScalar() is not string body)
                throw new InvalidOperationException($"Could not find stored procedure '{procedure}'.");
            Execute(body, parameters, true);
        }
        catch (Exception ex) when (ex is not IOException)
        {
            WriteError(ex.Message);
            WriteDone(DoneProc, DoneError, 0, 0);
        }
    }

    static string ProcedureName(string name) => Regex.Replace(name.Replace("[", "").Replace("]", ""), @"^dbo\.", "", RegexOptions.IgnoreCase).ToLowerInvariant();

    void TransactionRequest(byte[] data)
    {
        // Only begin, commit and rollback are handled here. Isolation levels and transaction names
        // are ignored, and other requests, such as a save point, give an error, which SQL Server
        // would carry out.
        int request = BitConverter.ToUInt16(data, SkipAllHeaders(data));
        try
        {
            if (request == 5)
            {
                mTrans = mDb.BeginTransaction();
                mTransDescriptor = BitConverter.GetBytes((long)Interlocked.Increment(ref sTransactionId));
                WriteEnvChange(8, BVarByte(mTransDescriptor), BVarByte(Array.Empty<byte>()));
            }
            else if (request == 7 || request == 8)
            {
                if (mTrans == null)
                    throw new InvalidOperationException("The transaction request has no corresponding BEGIN TRANSACTION.");
                if (request == 7)
                    mTrans.Commit();
                else
                    mTrans.Rollback();
                mTrans.Dispose();
                mTrans = null;
                WriteEnvChange((byte)(request == 7 ? 9 : 10), BVarByte(Array.Empty<byte>()), BVarByte(mTransDescriptor));
            }
            else
                throw new NotSupportedException($"Unsupported transaction request {request}.");
            WriteDone(Done, 0, 0, 0);
        }
        catch (Exception ex)
        {
            WriteError(ex.Message);
            WriteDone(Done, DoneError, 0, 0);
        }
    }

    #endregion

    #region Execution

    SqliteCommand Command(string sql)
    {
        SqliteCommand cmd = mDb.CreateCommand();
        cmd.CommandText = sql;
        cmd.Transaction = mTrans;
        return cmd;
    }

    long TotalChanges()
    {
        using var cmd = Command("SELECT total_changes()");
        return (long)cmd.ExecuteScalar();
    }

    /// <summary>
    /// Runs a batch or a procedure's statement and writes its result sets and row count. SET
    /// FMTONLY ON asks for metadata only; SET NO_BROWSETABLE ON for the table and key columns.
    /// </summary>
    void Execute(string sql, List<(string Name, object Value)> parameters, bool inProc)
    {
        byte doneToken = inProc ? DoneInProc : Done;
        try
        {
            bool fmtOnly = false, browse = false;
            // SET clauses are removed from the text. Only FMTONLY and NO_BROWSETABLE ON change
            // anything, and only for this batch; SQL Server keeps SET options for the whole
            // session and applies the others too.
            sql = SetOption.Replace(sql, m =>
            {
                bool on = m.Groups[2].Value.Equals("ON", StringComparison.OrdinalIgnoreCase);
                string option = m.Groups[1].Value.ToUpperInvariant();
                fmtOnly |= on && option == "FMTONLY";
                browse |= on && option == "NO_BROWSETABLE";
                return "";
            });

            Match create = CreateProcedure.Match(sql);
            if (create.Success)
            {
                using var store = Command("INSERT INTO __procedures (name, body) VALUES (@name, @body)");
                store.Parameters.AddWithValue("@name", ProcedureName(create.Groups[1].Value));
                store.Parameters.AddWithValue("@body", create.Groups[3].Value);
                store.ExecuteNonQuery();
                Finish(inProc, 0, 0, 0);
                return;
            }

            sql = Rewrite(sql);
            using var cmd = Command(sql);
            foreach (var (name, value) in parameters)
                cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);

            long before = TotalChanges();
            // With FMTONLY on, the statement still runs here and only its rows are withheld,
            // whereas SQL Server returns the metadata without running the statement.
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0)
                        continue;
                    List<Column> columns = Describe(reader);
                    var rows = new List<object[]>();
                    while (!fmtOnly && reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values);
                    }
                    // SQLite keeps any integer in an int column: a value that does not fit widens it.
                    foreach (Column c in columns.Where((c, i) => c.Kind == 'I' && rows.Any(r => r[i] is long v && !Fits(v, c.Size))))
                        c.Size = 8;
                    WriteColumns(columns);
                    if (browse)
                        WriteBrowseInfo(columns);
                    foreach (object[] row in rows)
                        WriteRow(columns, row);
                    WriteDone(doneToken, DoneMore | DoneCount, 0xC1, rows.Count);
                } while (reader.NextResult());
            }

            // The reported count is every change the batch made, labelled by the batch's first
            // word, while SQL Server reports a count for each statement.
            int command = Regex.Match(sql, @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant() switch
            {
                "INSERT" or "REPLACE" => 0xC3,
                "UPDATE" => 0xC5,
                "DELETE" => 0xC4,
                _ => 0
            };
            if (command != 0)
                Finish(inProc, DoneCount, command, TotalChanges() - before);
            else
                Finish(inProc, 0, 0, 0);
        }
        catch (Exception ex)
        {
            WriteError(ex.Message);
            WriteDone(inProc ? DoneProc : Done, DoneError, 0, 0);
        }
    }

    void Finish(bool inProc, int status, int command, long count)
    {
        if (!inProc)
        {
            WriteDone(Done, status, command, count);
            return;
        }
        if (status != 0)
            WriteDone(DoneInProc, DoneMore | status, command, count);
        mWriter.Write((byte)0x79);  // RETURNSTATUS
        mWriter.Write(0);
        WriteDone(DoneProc, 0, 0, 0);
    }

    static bool Fits(long value, int size) => size switch
    {
        1 => value is >= 0 and <= byte.MaxValue,
        2 => value is >= short.MinValue and <= short.MaxValue,
        4 => value is >= int.MinValue and <= int.MaxValue,
        _ => true
    };

    /// <summary>The T-SQL forms that CytaVia writes and SQLite reads otherwise.</summary>
    static string Rewrite(string sql)
    {
        // Only these forms are translated: TOP at the start of a whole SELECT, DELETE without
        // FROM, and + between a parameter and '%'. Any other T-SQL goes to SQLite unchanged.
        sql = Regex.Replace(sql, @"^(\s*SELECT\s+)TOP\s+(\d+)\s+(.*?)\s*;?\s*$", "$1$3 LIMIT $2", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        sql = Regex.Replace(sql, @"\bDELETE\s+(?!FROM\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"(@\w+)\s*\+\s*'%'", "$1||'%'");
        return Regex.Replace(sql, @"'%'\s*\+\s*(@\w+)", "'%'||$1");
    }

    /// <summary>Column types come from the types SQLite has declared for them.</summary>
    List<Column> Describe(SqliteDataReader reader)
    {
        var columns = new List<Column>();
        var schema = reader.GetSchemaTable();
        for (int i = 0; i < reader.FieldCount; i++)
        {
            var info = schema.Rows[i];
            var column = new Column
            {
                Name = reader.GetName(i),
                Table = info["BaseTableName"] as string ?? "",
                Key = info["IsKey"] is true,
                Identity = info["IsAutoIncrement"] is true,
                Nullable = info["AllowDBNull"] is not false,
            };
            column.Nullable &= !column.Key;
            // SQLite's schema names a declared type without its size, and for an expression the
            // type of the first value.
            string declared = info["DataTypeName"] as string ?? "";
            if (info["IsExpression"] is not true && column.Table.Length > 0)
            {
                using var type = Command("SELECT type FROM pragma_table_info(@table) WHERE name = @column");
                type.Parameters.AddWithValue("@table", column.Table);
                type.Parameters.AddWithValue("@column", info["BaseColumnName"]);
                declared = type.ExecuteScalar() as string ?? declared;
            }
            declared = declared.ToLowerInvariant();
            Match size = Regex.Match(declared, @"\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\)");

            if (declared.Contains("bigint")) (column.Kind, column.Size) = ('I', 8);
            else if (declared.Contains("smallint")) (column.Kind, column.Size) = ('I', 2);
            else if (declared.Contains("tinyint")) (column.Kind, column.Size) = ('I', 1);
            else if (declared.Contains("int")) (column.Kind, column.Size) = ('I', 4);
            else if (declared.StartsWith("bit")) column.Kind = 'B';
            else if (declared.Contains("real") || declared.Contains("float") || declared.Contains("double")) column.Kind = 'F';
            else if (declared.Contains("dec") || declared.Contains("numeric") || declared.Contains("money"))
            {
                column.Kind = 'D';
                column.Precision = (byte)(size.Success ? int.Parse(size.Groups[1].Value) : 18);
                column.Scale = (byte)(size.Groups[2].Success ? int.Parse(size.Groups[2].Value) : declared.Contains("money") ? 4 : 0);
            }
            else if (declared.Contains("date") || declared.Contains("time")) column.Kind = 'T';
            else
            {
                column.Kind = 'S';
                column.Size = size.Success && int.Parse(size.Groups[1].Value) <= 4000 ? int.Parse(size.Groups[1].Value) : -1;
            }
            columns.Add(column);
        }
        return columns;
    }

    #endregion

    #region Reading parameter values

    static object ReadValue(byte[] data, ref int pos)
    {
        byte type = data[pos++];
        switch (type)
        {
            case 0x26:  // INTN
            case 0x68:  // BITN
            case 0x6D:  // FLTN
            case 0x6F:  // DATETIMN
            {
                pos++;
                int length = data[pos++];
                int at = pos;
                pos += length;
                if (length == 0)
                    return DBNull.Value;
                if (type == 0x68)
                    return data[at] != 0;
                if (type == 0x6D)
                    return length == 4 ? BitConverter.ToSingle(data, at) : BitConverter.ToDouble(data, at);
                if (type == 0x6F)
                    return length == 4
                        ? BaseDate.AddDays(BitConverter.ToUInt16(data, at)).AddMinutes(BitConverter.ToUInt16(data, at + 2))
                        : BaseDate.AddDays(BitConverter.ToInt32(data, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(data, at + 4) * 10 / 3.0));
                return length switch
                {
                    1 => data[at],
                    2 => BitConverter.ToInt16(data, at),
                    4 => BitConverter.ToInt32(data, at),
                    _ => (object)BitConverter.ToInt64(data, at)
                };
            }
            case 0x6A:  // DECIMALN
            case 0x6C:  // NUMERICN
            {
                byte scale = data[pos + 2];
                pos += 3;
                int length = data[pos++];
                int at = pos;
                pos += length;
                if (length == 0)
                    return DBNull.Value;
                var magnitude = new byte[12];
                Array.Copy(data, at + 1, magnitude, 0, Math.Min(12, length - 1));
                return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), data[at] == 0, scale);
            }
            case 0xE7:  // NVARCHAR
            {
                int maxLength = BitConverter.ToUInt16(data, pos);
                pos += 2 + Collation.Length;
                if (maxLength == 0xFFFF)
                    return ReadPlp(data, ref pos);
                int length = BitConverter.ToUInt16(data, pos);
                pos += 2;
                if (length == 0xFFFF)
                    return DBNull.Value;
                pos += length;
                return Encoding.Unicode.GetString(data, pos - length, length);
            }
            case 0x63:  // NTEXT
            {
                pos += 4 + Collation.Length;
                int length = BitConverter.ToInt32(data, pos);
                pos += 4;
                if (length < 0)
                    return DBNull.Value;
                pos += length;
                return Encoding.Unicode.GetString(data, pos - length, length);
            }
            default:
                throw new NotSupportedException($"Unsupported parameter type 0x{type:X2}.");
        }
    }

    static object ReadPlp(byte[] data, ref int pos)
    {
        ulong total = BitConverter.ToUInt64(data, pos);
        pos += 8;
        if (total == ulong.MaxValue)
            return DBNull.Value;
        var text = new MemoryStream();
        while (true)
        {
            int chunk = BitConverter.ToInt32(data, pos);
            pos += 4;
            if (chunk == 0)
                break;
            text.Write(data, pos, chunk);
            pos += chunk;
        }
        return Encoding.Unicode.GetString(text.ToArray());
    }

    #endregion

    #region Writing tokens

    static byte[] BVarChar(string text) => new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();

    static byte[] BVarByte(byte[] bytes) => new[] { (byte)bytes.Length }.Concat(bytes).ToArray();

    /// <summary>Writes a token whose body starts with its USHORT length.</summary>
    void WriteToken(byte token, Action<BinaryWriter> body)
    {
        var buffer = new MemoryStream();
        body(new BinaryWriter(buffer, Encoding.Unicode));
        mWriter.Write(token);
        mWriter.Write((ushort)buffer.Length);
        mWriter.Write(buffer.ToArray());
    }

    void WriteEnvChange(byte type, byte[] newValue, byte[] oldValue) =>
        WriteToken(0xE3, w => { w.Write(type); w.Write(newValue); w.Write(oldValue); });

    void WriteDone(byte token, int status, int command, long count)
    {
        mWriter.Write(token);
        mWriter.Write((ushort)status);
        mWriter.Write((ushort)command);
        mWriter.Write(count);
    }

    void WriteError(string message)
    {
        WriteToken(0xAA, w =>
        {
            w.Write(50000);
            w.Write((byte)1);   // state
            w.Write((byte)16);  // class: an error the client throws as SqlException
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write(BVarChar("127.0.0.1"));
            w.Write(BVarChar(""));
            w.Write(1);
        });
    }

    void WriteColumns(List<Column> columns)
    {
        mWriter.Write((byte)0x81);
        mWriter.Write((ushort)columns.Count);
        foreach (Column c in columns)
        {
            mWriter.Write(0);  // user type
            // Bit 0 nullable; bits 2-3 updatability (read/write unknown); bit 4 identity.
            mWriter.Write((ushort)((c.Nullable ? 0x01 : 0) | (c.Identity ? 0x10 : 0x08)));
            // The client reads a column that is not nullable in its fixed-length form.
            switch (c.Kind)
            {
                case 'I' when !c.Nullable: mWriter.Write((byte)(c.Size switch { 1 => 0x30, 2 => 0x34, 4 => 0x38, _ => 0x7F })); break;
                case 'B' when !c.Nullable: mWriter.Write((byte)0x32); break;
                case 'F' when !c.Nullable: mWriter.Write((byte)0x3E); break;
                case 'T' when !c.Nullable: mWriter.Write((byte)0x3D); break;
                case 'I': mWriter.Write((byte)0x26); mWriter.Write((byte)c.Size); break;
                case 'B': mWriter.Write((byte)0x68); mWriter.Write((byte)1); break;
                case 'F': mWriter.Write((byte)0x6D); mWriter.Write((byte)8); break;
                case 'D': mWriter.Write(new byte[] { 0x6A, 17, c.Precision, c.Scale }); break;
                case 'T': mWriter.Write((byte)0x6F); mWriter.Write((byte)8); break;
                default:
                    mWriter.Write((byte)0xE7);
                    mWriter.Write((ushort)(c.Size < 0 ? 0xFFFF : c.Size * 2));
                    mWriter.Write(Collation);
                    break;
            }
            mWriter.Write(BVarChar(c.Name));
        }
    }

    /// <summary>TABNAME and COLINFO: the base table of each column and which ones are keys.</summary>
    void WriteBrowseInfo(List<Column> columns)
    {
        List<string> tables = columns.Select(c => c.Table).Where(t => t.Length > 0).Distinct().ToList();
        WriteToken(0xA4, w =>
        {
            foreach (string table in tables)
            {
                w.Write((byte)1);
                w.Write((ushort)table.Length);
                w.Write(Encoding.Unicode.GetBytes(table));
            }
        });
        WriteToken(0xA5, w =>
        {
            for (int i = 0; i < columns.Count; i++)
            {
                int table = tables.IndexOf(columns[i].Table) + 1;
                w.Write((byte)(i + 1));
                w.Write((byte)table);
                w.Write((byte)((columns[i].Key ? 0x08 : 0) | (table == 0 ? 0x04 : 0)));
            }
        });
    }

    void WriteRow(List<Column> columns, object[] row)
    {
        mWriter.Write((byte)0xD1);
        for (int i = 0; i < columns.Count; i++)
        {
            Column c = columns[i];
            object value = row[i];
            bool isNull = value is DBNull;
            int size = c.Kind switch { 'I' => c.Size, 'B' => 1, _ => 8 };
            if (c.Kind is 'I' or 'B' or 'F' or 'T')
            {
                if (c.Nullable)
                    mWriter.Write((byte)(isNull ? 0 : size));
                if (isNull)
                    continue;
            }
            switch (c.Kind)
            {
                case 'I':
                    mWriter.Write(BitConverter.GetBytes(Convert.ToInt64(value, CultureInfo.InvariantCulture)), 0, size);
                    break;
                case 'B':
                    mWriter.Write(value is string s ? bool.Parse(s) : Convert.ToInt64(value) != 0);
                    break;
                case 'F':
                    mWriter.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                case 'D':
                    mWriter.Write((byte)(isNull ? 0 : 17));
                    if (isNull) break;
                    decimal amount = Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture), c.Scale);
                    int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(amount) * (decimal)Math.Pow(10, c.Scale)));
                    mWriter.Write((byte)(amount < 0 ? 0 : 1));
                    mWriter.Write(bits[0]); mWriter.Write(bits[1]); mWriter.Write(bits[2]); mWriter.Write(0);
                    break;
                case 'T':
                    DateTime time = value is string text ? DateTime.Parse(text, CultureInfo.InvariantCulture) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    mWriter.Write((time.Date - BaseDate).Days);
                    mWriter.Write((uint)Math.Min(Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3), 25919999));
                    break;
                default:
                    if (isNull)
                    {
                        if (c.Size >= 0) mWriter.Write((ushort)0xFFFF); else mWriter.Write(ulong.MaxValue);
                        break;
                    }
                    byte[] bytes = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    if (c.Size >= 0)
                    {
                        mWriter.Write((ushort)bytes.Length);
                        mWriter.Write(bytes);
                        break;
                    }
                    // nvarchar(max): the whole length, the text as one chunk, then an empty chunk.
                    mWriter.Write((ulong)bytes.Length);
                    if (bytes.Length > 0)
                    {
                        mWriter.Write(bytes.Length);
                        mWriter.Write(bytes);
                    }
                    mWriter.Write(0);
                    break;
            }
        }
    }

    #endregion
}
