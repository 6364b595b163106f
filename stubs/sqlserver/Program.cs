// Stand-in for SQL Server: listens for TDS 7.x on 127.0.0.1:1433 (SqlClient and FreeTDS/ODBC clients),
// parses the T-SQL it receives with ScriptDom and runs it on SQLite (Microsoft.Data.Sqlite).
// Settings: port = first argument or SQLSERVER_PORT (1433); data folder = SQLSERVER_DATA (Database/.data under the
// repository root); scripts = SQLSERVER_SCRIPTS (Database/). An empty data folder is built from the scripts.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

partial class Session
{
    public static string DbPath;
    public Session()
    {
        Db = new SqliteConnection("Data Source=" + DbPath + ";Pooling=False"); Db.Open();
        // a quoted name that is no column is an error, as SQL Server's "Invalid column name" (SQLite would read it as text)
        SQLitePCL.raw.sqlite3_db_config(Db.Handle, 1013, 0, out _); SQLitePCL.raw.sqlite3_db_config(Db.Handle, 1014, 0, out _);  // SQLITE_DBCONFIG_DQS_DML, _DQS_DDL
        Fn.Register(Db);
        Db.CreateFunction<object>("_udf", a =>
        {
            try { return CallFunction(a[0].ToString(), a.Skip(1).Select(x => x is DBNull ? null : x).ToArray()) ?? DBNull.Value; }
            catch (SqlErr e) { Fn.LastError = e; throw; }
        });
        Db.CreateFunction<object>("_tvf", a =>
        {
            try { return TableJson(a[0].ToString(), a.Skip(1).Select(x => x is DBNull ? null : x).ToArray()); }
            catch (SqlErr e) { Fn.LastError = e; throw; }
        });
        Db.CreateFunction<object>("_log", a => { Log(a); return DBNull.Value; });
        Db.CreateFunction<object, object>("_objname", a => a is string s ? Base(s.Replace("tempdb..", "")) : DBNull.Value);
        Db.CreateFunction<object, object>("_objectname", id =>  // OBJECT_NAME: the table, view or object whose object_id (sys.objects) is id
        {
            using var c = Db.CreateCommand(); c.CommandText = "SELECT name FROM sqlite_master WHERE rowid = $i UNION ALL SELECT name FROM _objects WHERE 1000000 + rowid = $i";
            c.Parameters.AddWithValue("$i", id ?? DBNull.Value); return c.ExecuteScalar() ?? DBNull.Value;
        });
        Raw("PRAGMA busy_timeout = 30000; PRAGMA journal_mode = WAL; PRAGMA synchronous = NORMAL; CREATE TABLE IF NOT EXISTS _objects(name TEXT PRIMARY KEY COLLATE NOCASE, type TEXT, text TEXT)");
    }

    // one client connection
    public void Serve(Stream stream)
    {
        T = new Tds(stream); var prepared = new Dictionary<int, (string decl, string sql)>();
        while (true)
        {
            var msg = T.Read(out var type);
            if ((T.Status & 0x18) != 0) ResetConnection();
            Errored = false;
            switch (type)
            {
                case 0x12: T.PreloginReply(); continue;
                case 0x10: Login(msg); continue;
                case 0x06: T.Done(0xFD, 0x20, 0, 0); break;
                case 0x01:
                    {
                        var sql = Encoding.Unicode.GetString(msg, Tds.SkipHeaders(msg), msg.Length - Tds.SkipHeaders(msg));
                        sql = System.Text.RegularExpressions.Regex.Replace(sql, @"^(\s*insert\s+bulk\s.*\bwith\s*\(.*)\bKEEP_NULLS\b", "$1KEEPNULLS", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);  // SqlBulkCopy's INSERT BULK option, as ScriptDom knows it
                        RunBatch(sql); T.Done(0xFD, Errored ? 0x02 : 0, 0, 0); break;
                    }
                case 0x03: Rpc(msg, prepared); break;
                case 0x0E: Transaction(msg); break;
                case 0x07: BulkLoad(msg); break;
                default: T.Message(true, 50000, 16, $"Unsupported TDS packet type {type}."); T.Done(0xFD, 0x02, 0, 0); break;
            }
            EndRequest();
            T.Flush();
        }
    }
    void ResetConnection()
    {
        // A reset drops only temp tables, rolls back an open transaction and clears the flags on
        // the next lines. SQL Server's connection reset restores more session state than this.
        using var c = Db.CreateCommand(); c.CommandText = "SELECT name FROM temp.sqlite_master WHERE type = 'table' AND name <> 'sqlite_sequence'";  // SQLite's own (an identity column of a temp table makes it)
        var names = new List<string>(); using (var r = c.ExecuteReader()) while (r.Read()) names.Add(r.GetString(0));
        foreach (var n in names) Raw("DROP TABLE temp." + Tr.Q(n));
        if (TranCount > 0) try { Rollback(); } catch { }
        NoCount = false; Dmy = false; FmtOnly = false; Identity = 0; Bulk = default;
    }
    void Login(byte[] b)
    {
        uint ver = BitConverter.ToUInt32(b, 4); int size = BitConverter.ToInt32(b, 8);
        // A client asking for TDS below 7.2 or above 7.4 is acknowledged as 7.4. SQL Server can
        // still answer older clients with version 7.0 or 7.1.
        if (ver < 0x72090002 || ver > 0x74000004) ver = 0x74000004;
        string Str(int at) => Tds.Ucs2(b, BitConverter.ToUInt16(b, at), BitConverter.ToUInt16(b, at + 2));
        // A login that names no database is put in "App", and "master" is reported as the database
        // it left. SQL Server would use the login's default database instead.
        var db = Str(68); if (db == "") db = "App";
        T.EnvChange(1, db, "master"); T.EnvBytes(7, Tds.Collation, Array.Empty<byte>()); T.EnvChange(2, "us_english", "");
        T.LoginAck(ver);
        T.PacketSize = size is >= 512 and <= 32767 ? size : 4096;
        T.EnvChange(4, T.PacketSize.ToString(), "4096");
        T.Done(0xFD, 0, 0, 0); T.Flush();
    }
    // SqlBulkCopy's rows (a bulk load, after its INSERT BULK) go into the table and columns that INSERT BULK named
    public (string Table, List<string> Cols, bool KeepNulls) Bulk;
    void BulkLoad(byte[] msg)
    {
        long n = 0;
        try { var (table, cols, keepNulls) = Bulk; Bulk = default; n = InsertRows(table ?? throw new SqlErr(4804, "A bulk load came with no INSERT BULK before it."), cols, Tds.ParseBulk(msg), !keepNulls); }
        catch (Exception e) when (e is not IOException) { Error(e); }
        T.Done(0xFD, Errored ? 0x02 : 0x10, 0, n);
    }
    void Transaction(byte[] b)
    {
        int p = Tds.SkipHeaders(b); int req = BitConverter.ToUInt16(b, p);
        // Every transaction gets the same descriptor, 1, in the begin, commit and rollback
        // notices. SQL Server gives each transaction its own descriptor.
        byte[] id = BitConverter.GetBytes(1L);
        try
        {
            switch (req)
            {
                case 5: Begin(); T.EnvBytes(8, id, Array.Empty<byte>()); break;
                case 7: case 8:
                    {
                        if (req == 7) Commit(); else if (TranCount > 0) Rollback();
                        T.EnvBytes(req == 7 ? 9 : 10, Array.Empty<byte>(), id);
                        int nl = b[p + 2]; bool again = b.Length > p + 3 + nl * 2 && (b[p + 3 + nl * 2] & 1) != 0;
                        if (again) { Begin(); T.EnvBytes(8, id, Array.Empty<byte>()); }
                        break;
                    }
                case 9: Save(Tds.Ucs2(b, p + 3, b[p + 2])); break;
            }
        }
        catch (Exception e) { Error(e); }
        T.Done(0xFD, Errored ? 0x02 : 0, 0, 0);
    }

    void Rpc(byte[] msg, Dictionary<int, (string decl, string sql)> prepared)
    {
        List<(string name, List<Param> ps)> calls;
        try { calls = Tds.ParseRpc(msg); }
        catch (Exception e) { Error(e); T.Done(0xFD, 0x02, 0, 0); return; }
        foreach (var (name, ps) in calls)
        {
            int status = 0; object[] outs = new object[ps.Count];
            try
            {
                switch (name.ToLowerInvariant())
                {
                    case "sp_prepare": case "sp_prepexec":
                        {
                            int h = prepared.Count + 1; prepared[h] = (ps[1].Value as string, ps[2].Value as string); outs[0] = (long)h;
                            if (name.Equals("sp_prepexec", StringComparison.OrdinalIgnoreCase))
                            {
                                var args = new List<Param> { ps[2], ps[1] }; args.AddRange(ps.Skip(3));
                                Call("sp_executesql", args, out var o2); for (int i = 3; i < ps.Count; i++) outs[i] = o2[i - 1];
                            }
                            break;
                        }
                    case "sp_execute":
                        {
                            var (decl, sql) = prepared[Convert.ToInt32(ps[0].Value)];
                            var args = new List<Param> { new() { Value = sql }, new() { Value = decl } }; args.AddRange(ps.Skip(1));
                            Call("sp_executesql", args, out var o2); for (int i = 1; i < ps.Count; i++) outs[i] = o2[i + 1];
                            break;
                        }
                    case "sp_unprepare": prepared.Remove(Convert.ToInt32(ps[0].Value)); break;
                    default:
                        foreach (var p in ps) if (p.Name == "") p.Name = null;
                        status = Call(name, ps, out outs); break;
                }
            }
            catch (Exception e) when (e is not IOException) { Error(e); }
            finally { EndRequest(); }
            for (int i = 0; i < ps.Count; i++)
                if (ps[i].Output && !Errored) T.ReturnValue(i, ps[i].Name ?? "", new Col("", ps[i].Type) is var c && c.Kind == 's' && outs[i] is string s && s.Length > 4000 ? new Col("", "nvarchar(max)") { Prec = 255 } : new Col("", ps[i].Type), outs[i]);
            if (!name.StartsWith("sp_", StringComparison.OrdinalIgnoreCase)) T.ReturnStatus(status);
            T.Done(0xFE, Errored ? 0x02 : 0, 0xE0, 0);
            if (Errored) break;
        }
    }

    // ---------- building the database from Database/
    public static void Build(string scripts)
    {
        var s = new Session { Dmy = false };
        var files = new[] { "Tables", "Functions", "Views", "Procedures", "Data" }
            .SelectMany(d => Directory.Exists(Path.Combine(scripts, d)) ? Directory.GetFiles(Path.Combine(scripts, d), "*.sql", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal) : Enumerable.Empty<string>()).ToList();
        var failed = new List<string>();
        foreach (var f in files) if (!s.RunBatch(File.ReadAllText(f))) failed.Add(f);
        foreach (var f in failed) { Console.Error.WriteLine("retrying " + f); if (!s.RunBatch(File.ReadAllText(f))) Console.Error.WriteLine("FAILED: " + Path.GetRelativePath(scripts, f)); }
        Console.WriteLine($"built database from {files.Count} files ({failed.Count} retried)");
        s.Db.Close();
    }
}

static class Program
{
    static string Root()
    {
        for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Web.csproj")) || Directory.Exists(Path.Combine(d.FullName, ".git"))) return d.FullName;
        return Directory.GetCurrentDirectory();
    }
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("SQLSERVER_PORT"), out var p) ? p : 1433;
        var root = Root();
        var scripts = Environment.GetEnvironmentVariable("SQLSERVER_SCRIPTS") ?? Path.Combine(root, "Database");
        var data = Environment.GetEnvironmentVariable("SQLSERVER_DATA") ?? Path.Combine(scripts, ".data");
        Directory.CreateDirectory(data);
        var file = Path.Combine(data, "app.db");
        if (!File.Exists(file))
        {
            var tmp = file + ".building"; foreach (var x in new[] { tmp, tmp + "-wal", tmp + "-shm" }) File.Delete(x);
            Session.DbPath = tmp; Session.Build(scripts);
            SqliteConnection.ClearAllPools(); File.Move(tmp, file);
            foreach (var x in new[] { tmp + "-wal", tmp + "-shm" }) File.Delete(x);
        }
        Session.DbPath = file;
        using (var c = new Session()) Session.LoadObjects(c.Db);
        var listener = new TcpListener(IPAddress.Loopback, port); listener.Start();
        Console.WriteLine($"sqlserver stand-in listening on 127.0.0.1:{port}, data {file}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() =>
            {
                using var s = new Session();
                try { client.NoDelay = true; s.Serve(client.GetStream()); }
                catch (Exception e) when (e is IOException or EndOfStreamException or SocketException or ObjectDisposedException) { }
                catch (Exception e) { Console.Error.WriteLine(e); }
                finally { client.Close(); }
            }) { IsBackground = true }.Start();
        }
    }
}

partial class Session : IDisposable { public void Dispose() { if (TranCount > 0) try { Rollback(); } catch { } Db.Dispose(); } }
