// Runs T-SQL batches for one connection: procedural statements here, set-based ones through the translator on SQLite.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

class SqlErr : Exception
{
    public int Number, Class;
    public SqlErr(int n, string m, int cls = 16) : base(m) { Number = n; Class = cls; }
}
class Var { public string Type; public object Value; }
class Obj { public string Name, Type, Text; public TSqlFragment Def; }
class Result { public List<Col> Cols; public List<object[]> Rows = new(); }
class Cursor { public QueryExpression Query; public Result Rows; public int Pos; }
enum Flow { Next, Break, Continue, Return }

class Frame
{
    public readonly Dictionary<string, Var> V = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, string> TV = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, Cursor> Cur = new(StringComparer.OrdinalIgnoreCase);
    public readonly List<string> Temps = new();
    public object Return;
    static int seq;
    public Var Get(string n) => V.TryGetValue(n, out var v) ? v : null;
    public string TableVar(string n) => TV.TryGetValue(n, out var t) ? t : throw new SqlErr(1087, $"Must declare the table variable \"{n}\".");
    public string NewTableVar(string n) => TV[n] = n + "#" + Interlocked.Increment(ref seq);
}

partial class Session
{
    public static readonly ConcurrentDictionary<string, Obj> Objects = new(StringComparer.OrdinalIgnoreCase);
    public SqliteConnection Db;
    public Tds T;                  // null while loading Database/
    List<Result> capture;          // INSERT ... EXEC
    public int Depth;
    public bool NoCount, Dmy, FmtOnly;
    public long Identity, RowCount;
    public int TranCount;
    (int num, string msg, int sev, string proc) lastErr;
    public bool Errored;
    int fetchStatus = -1;

    // Names compare as SQL Server compares them, without trailing spaces (an RPC to "proc " finds proc).
    public Obj Obj(string name) => Objects.TryGetValue(name.TrimEnd(), out var o) ? o : null;
    public static string Base(string name) => Regex.Replace(name, @"^.*[.]", "").Trim('[', ']', '"');

    // ---------- schema
    public List<Col> TableCols(string table)
    {
        using var c = Db.CreateCommand(); c.CommandText = "SELECT name, type FROM pragma_table_info(@t)"; c.Parameters.AddWithValue("@t", table);
        var r = new List<Col>(); using (var rd = c.ExecuteReader()) while (rd.Read()) r.Add(new Col(rd.GetString(0), rd.GetString(1)));
        if (r.Count == 0) { c.CommandText = "SELECT name, type FROM temp.pragma_table_info(@t)"; using var rd = c.ExecuteReader(); while (rd.Read()) r.Add(new Col(rd.GetString(0), rd.GetString(1))); }
        return r.Count > 0 ? r : null;
    }
    public bool IsIdentity(string table, string col)
    {
        using var c = Db.CreateCommand(); c.CommandText = "SELECT pk FROM pragma_table_info(@t) WHERE name = @c COLLATE NOCASE AND type = 'INTEGER' UNION ALL SELECT pk FROM temp.pragma_table_info(@t) WHERE name = @c COLLATE NOCASE AND type = 'INTEGER'"
            + " UNION ALL SELECT 1 FROM sqlite_temp_master WHERE type = 'trigger' AND name = @t || '.' || @c || '.identity' COLLATE NOCASE UNION ALL SELECT 1 FROM sqlite_master WHERE type = 'trigger' AND name = @t || '.' || @c || '.identity' COLLATE NOCASE ORDER BY 1 DESC";  // an identity that is no primary key: see Tr.CreateTable
        c.Parameters.AddWithValue("@t", table); c.Parameters.AddWithValue("@c", col);
        return Convert.ToInt64(c.ExecuteScalar() ?? 0L) == 1;
    }

    // ---------- running SQL on SQLite
    SqliteCommand Cmd(string sql, Tr tr, Frame f)
    {
        var c = Db.CreateCommand(); c.CommandText = sql;
        foreach (var v in tr.Vars)
        {
            object val;
            // @@SPID is always 51 on every connection, where SQL Server gives each session its own
            // id. @@DATEFIRST is always 7, @@LANGID always 0 and @@LANGUAGE always us_english,
            // whatever SET DATEFIRST or SET LANGUAGE ran, while SQL Server tracks those settings
            // for each session. @@OPTIONS is always 0.
            if (v.StartsWith("@@"))
                val = v.ToUpperInvariant() switch
                {
                    "@@IDENTITY" => Identity == 0 ? null : Identity, "@@ROWCOUNT" => RowCount, "@@ERROR" => (long)lastErr.num, "@@TRANCOUNT" => (long)TranCount,
                    "@@FETCH_STATUS" => (long)fetchStatus, "@@SPID" => 51L, "@@VERSION" => "Microsoft SQL Server 2019 (stand-in on SQLite)", "@@SERVERNAME" => "sqlserver",
                    "@@ERROR_MESSAGE" => lastErr.msg, "@@ERROR_NUMBER" => lastErr.num == 0 ? null : lastErr.num, "@@ERROR_SEVERITY" => lastErr.num == 0 ? null : lastErr.sev,
                    "@@ERROR_STATE" => lastErr.num == 0 ? null : 1L, "@@ERROR_LINE" => lastErr.num == 0 ? null : 1L, "@@ERROR_PROCEDURE" => lastErr.proc,
                    "@@LANGID" => 0L, "@@DATEFIRST" => 7L, "@@MAX_PRECISION" => 38L, "@@OPTIONS" => 0L, "@@LANGUAGE" => "us_english",
                    _ => throw new SqlErr(137, $"Must declare the scalar variable \"{v}\".")
                };
            else val = (f.Get(v) ?? throw new SqlErr(137, $"Must declare the scalar variable \"{v}\".")).Value;
            // Decimal values reach SQLite as double, so decimal and money variables keep only
            // double's roughly 15 to 17 significant digits, where SQL Server keeps them exact.
            c.Parameters.AddWithValue("@" + (v.StartsWith("@@") ? "__" + v[2..] : v[1..]).ToLowerInvariant(), val switch { null => DBNull.Value, decimal d => (double)d, bool b => b ? 1L : 0L, DateTime dt => Fn.Iso(dt), _ => val });
        }
        return c;
    }
    public Result Query(string sql, Tr tr, Frame f, List<Col> hints)
    {
        using var c = Cmd(sql, tr, f); using var rd = c.ExecuteReader();
        var res = new Result();
        while (rd.Read()) { var row = new object[rd.FieldCount]; for (int i = 0; i < row.Length; i++) row[i] = rd.IsDBNull(i) ? null : rd.GetValue(i); res.Rows.Add(row); }
        res.Cols = new();
        for (int i = 0; i < rd.FieldCount; i++)
        {
            var h = hints != null && i < hints.Count ? hints[i] : null; string decl = null;
            try { decl = rd.GetDataTypeName(i); } catch { }
            if (decl is "TEXT" or "REAL" or "BLOB" or "") decl = null;
            var col = new Col(h?.Name ?? rd.GetName(i), h?.Type ?? decl);
            // A string column whose non-null values all look like dates is reported as datetime
            // here. SQL Server types a result column from its expression, not from the values
            // returned.
            if (col.Kind == 's' && h?.Type == null && res.Rows.Count > 0 && res.Rows.All(r => r[i] == null || Fn.LooksDate(r[i]))) col.SetType("datetime");
            if (col.Kind == '?') col.SetType(Infer(res.Rows, i));
            Fit(col, res.Rows, i); res.Cols.Add(col);
        }
        RowCount = res.Rows.Count;
        return res;
    }
    static string Infer(List<object[]> rows, int i)
    {
        var vals = rows.Select(r => r[i]).Where(v => v != null).ToList();
        if (vals.Count == 0) return "nvarchar";
        if (vals.All(v => v is long)) return vals.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? "int" : "bigint";
        if (vals.All(v => v is long or double)) return "float";
        if (vals.All(v => v is byte[])) return "varbinary";
        return vals.All(Fn.LooksDate) ? "datetime" : "nvarchar";
    }
    static void Fit(Col col, List<object[]> rows, int i)
    {
        while (true)
        {
            try { foreach (var r in rows) r[i] = Fn.Coerce(col.Kind, r[i]); break; }
            catch (InvalidCastException)
            {
                col.SetType(col.Kind switch { 'b' => "int", 'i' => "bigint", 'l' => "float", 'd' => "float", _ => "nvarchar" });
                if (col.Kind == 'f' && rows.Any(r => r[i] is string s && !double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _))) col.SetType("nvarchar");
            }
        }
        if (col.Kind == 's' && rows.Any(r => r[i] is string s && s.Length > 4000) || col.Kind == 'x' && rows.Any(r => r[i] is byte[] b && b.Length > 8000)) col.Prec = 255;
    }
    public int NonQuery(string sql, Tr tr, Frame f) { using var c = Cmd(sql, tr, f); var n = c.ExecuteNonQuery(); RowCount = Math.Max(n, 0); return n; }
    public void Raw(string sql) { using var c = Db.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); }

    public object Eval(ScalarExpression e, Frame f)
    {
        switch (e)
        {
            case IntegerLiteral i: return long.Parse(i.Value);
            case StringLiteral s: return s.Value;
            case NullLiteral: return null;
            case VariableReference v: return (f.Get(v.Name) ?? throw new SqlErr(137, $"Must declare the scalar variable \"{v.Name}\".")).Value;
        }
        var tr = new Tr(this, f); var sql = "SELECT " + tr.E(e);
        using var c = Cmd(sql, tr, f); var r = c.ExecuteScalar(); return r is DBNull ? null : r;
    }
    bool Test(BooleanExpression b, Frame f)
    {
        var tr = new Tr(this, f); var sql = "SELECT CASE WHEN " + tr.B(b) + " THEN 1 ELSE 0 END";
        using var c = Cmd(sql, tr, f); return Convert.ToInt64(c.ExecuteScalar()) == 1;
    }
    void Set(Frame f, string name, object v)
    {
        var x = f.Get(name) ?? throw new SqlErr(137, $"Must declare the scalar variable \"{name}\".");
        x.Value = Fn.Cast(v, x.Type, -1, null, false, Dmy);
    }

    // ---------- output
    void Out(Result r)
    {
        if (capture != null) { capture.Add(r); return; }
        if (T == null) return;
        T.ColMetadata(r.Cols); if (!FmtOnly) foreach (var row in r.Rows) T.Row(r.Cols, row);
        T.Done(Depth > 0 ? 0xFF : 0xFD, 0x11, 0xC1, FmtOnly ? 0 : r.Rows.Count);
    }
    // OUTPUT's rows: to the client, or INTO a table (variable), its columns as listed or all but an identity
    void Output(Result r, OutputIntoClause into, Frame f, int cmd)
    {
        if (into == null) { Out(r); return; }
        var table = new Tr(this, f).TableName(into.IntoTable);
        InsertRows(table, into.IntoTableColumns.Count > 0 ? into.IntoTableColumns.Select(c => c.MultiPartIdentifier.Identifiers[^1].Value).ToList() : null, r.Rows);
        RowCount = r.Rows.Count; Count(r.Rows.Count, cmd);
    }
    // rows inserted as they are (no columns named: the table's, but an identity); a bulk load's NULL takes the column's default unless KEEP_NULLS
    long InsertRows(string table, List<string> names, IEnumerable<object[]> rows, bool nullsTakeDefaults = false)
    {
        names ??= (TableCols(table) ?? throw new SqlErr(208, $"Invalid object name '{table}'.")).Where(c => !(c.Type == "INTEGER" && IsIdentity(table, c.Name))).Select(c => c.Name).ToList();
        long n = 0;
        foreach (var row in rows)
        {
            using var c = Db.CreateCommand(); var at = Enumerable.Range(0, names.Count).Where(i => !nullsTakeDefaults || row[i] != null).ToList();
            c.CommandText = "INSERT INTO " + Tr.Q(table) + (at.Count == 0 ? " DEFAULT VALUES" : " (" + string.Join(", ", at.Select(i => Tr.Q(names[i]))) + ") VALUES (" + string.Join(", ", at.Select(i => "@p" + i)) + ")");
            foreach (var i in at) c.Parameters.AddWithValue("@p" + i, Plain(row[i]) ?? DBNull.Value);
            n += c.ExecuteNonQuery();
        }
        return n;
    }
    void Count(long n, int cmd)
    {
        if (T == null || capture != null) return;
        T.Done(Depth > 0 ? 0xFF : 0xFD, NoCount ? 0x01 : 0x11, cmd, n);
    }
    public void Error(Exception e)
    {
        Errored = true;
        var (num, cls, msg) = Describe(e);
        lastErr = (num, msg, cls, null);
        if (T != null) T.Message(true, num, cls, msg); else Console.Error.WriteLine("  error: " + msg);
    }
    static (int, int, string) Describe(Exception e)
    {
        var fe = Fn.LastError; Fn.LastError = null;
        if (e is SqliteException && fe != null && e.Message.Contains(fe.Message)) e = fe;
        return e is SqlErr s ? (s.Number, s.Class, s.Message) : e is SqliteException q ? Map(q.Message) : (50000, 16, e.Message);
    }
    static (int, int, string) Map(string m)
    {
        m = Regex.Replace(m, @"^SQLite Error \d+: '(.*)'\.?$", "$1", RegexOptions.Singleline);
        Match x;
        // Every SQLite UNIQUE failure becomes error 2627 naming a constraint PK_ plus the table.
        // SQL Server reports the real constraint name, and gives 2601, not 2627, for a duplicate
        // in a unique index.
        if ((x = Regex.Match(m, @"UNIQUE constraint failed: (\w+)\.")).Success) return (2627, 14, $"Violation of PRIMARY KEY constraint 'PK_{x.Groups[1].Value}'. Cannot insert duplicate key in object 'dbo.{x.Groups[1].Value}'.");
        if ((x = Regex.Match(m, @"NOT NULL constraint failed: (\w+)\.(\w+)")).Success) return (515, 16, $"Cannot insert the value NULL into column '{x.Groups[2].Value}', table 'App.dbo.{x.Groups[1].Value}'; column does not allow nulls. INSERT fails.");
        if ((x = Regex.Match(m, @"no such table: (?:\w+\.)?(.+)")).Success) return (208, 16, $"Invalid object name '{x.Groups[1].Value}'.");
        if ((x = Regex.Match(m, @"no such column: (.+)")).Success) return (207, 16, $"Invalid column name '{Regex.Replace(x.Groups[1].Value, @" - should .*|^.*\.|""", "")}'.");
        if ((x = Regex.Match(m, @"table ""?([^ ""]+)""? already exists")).Success) return (2714, 16, $"There is already an object named '{x.Groups[1].Value}' in the database.");
        return (50000, 16, m);
    }

    // ---------- batches
    public static TSqlScript Parse(string sql)
    {
        var p = new TSql160Parser(true);
        var frag = (TSqlScript)p.Parse(new StringReader(sql), out var errs);
        if (errs.Count > 0) throw new SqlErr(102, $"Incorrect syntax near '{Near(sql, errs[0])}'. ({errs[0].Message})", 15);
        return frag;
    }
    static string Near(string sql, ParseError e) { var s = e.Offset >= 0 && e.Offset < sql.Length ? sql[e.Offset..] : ""; return new string(s.TakeWhile(c => !char.IsWhiteSpace(c)).Take(30).ToArray()); }

    // runs a whole request's text; returns false when an error stopped it
    public bool RunBatch(string sql, Frame f = null)
    {
        f ??= new Frame();
        // Any error raised by any statement ends the whole request. SQL Server goes on with the
        // next statement after statement-level errors such as a primary key violation.
        try
        {
            foreach (var b in Parse(sql).Batches) { var fr = f; Run(b.Statements, fr); }
            return true;
        }
        catch (Exception e) when (e is SqlErr or SqliteException or InvalidOperationException or FormatException or InvalidCastException or OverflowException or ArgumentException or NullReferenceException or IndexOutOfRangeException or KeyNotFoundException or NotSupportedException)
        { Error(e); return false; }
        finally { EndFrame(f); }
    }
    void EndFrame(Frame f)
    {
        foreach (var t in f.TV.Values.Concat(f.Temps)) try { Raw("DROP TABLE IF EXISTS temp." + Tr.Q(t)); } catch { }
        f.TV.Clear(); f.Temps.Clear();
    }

    Flow Run(IList<TSqlStatement> list, Frame f)
    {
        foreach (var s in list) { var r = Exec(s, f); if (r != Flow.Next) return r; }
        return Flow.Next;
    }

    Flow Exec(TSqlStatement st, Frame f)
    {
        switch (st)
        {
            case SelectStatement s: Select(s, f); break;
            case InsertStatement i:
                {
                    if (i.InsertSpecification.InsertSource is ExecuteInsertSource ex) { InsertExec(i.InsertSpecification, ex, f); break; }
                    var tr = new Tr(this, f); var sql = tr.With(i.WithCtesAndXmlNamespaces) + tr.Insert(i.InsertSpecification, out var table);
                    Result r = null;
                    if (i.InsertSpecification.OutputClause != null || i.InsertSpecification.OutputIntoClause != null) r = Query(sql, tr, f, tr.Cols);
                    else Count(NonQuery(sql, tr, f), 0xC3);
                    if (TableCols(table)?.FirstOrDefault(c => c.Type == "INTEGER" && IsIdentity(table, c.Name)) is { } idc) Identity = Convert.ToInt64(Scalar($"SELECT {Tr.Q(idc.Name)} FROM {Tr.Q(table)} WHERE rowid = last_insert_rowid()") ?? Identity);
                    if (r != null) Output(r, i.InsertSpecification.OutputIntoClause, f, 0xC3);
                    break;
                }
            case UpdateStatement u:
                {
                    var tr = new Tr(this, f); var sql = tr.With(u.WithCtesAndXmlNamespaces) + tr.Update(u.UpdateSpecification, out _);
                    if (tr.Before != null)
                    {
                        Raw("DROP TABLE IF EXISTS temp._deleted"); NonQuery("CREATE TEMP TABLE _deleted AS " + tr.With(u.WithCtesAndXmlNamespaces) + tr.Before, tr, f);
                        try { Output(Query(sql, tr, f, tr.Cols), u.UpdateSpecification.OutputIntoClause, f, 0xC5); } finally { Raw("DROP TABLE IF EXISTS temp._deleted"); }
                    }
                    else Count(NonQuery(sql, tr, f), 0xC5);
                    break;
                }
            case DeleteStatement d:
                {
                    var tr = new Tr(this, f); var sql = tr.With(d.WithCtesAndXmlNamespaces) + tr.Delete(d.DeleteSpecification, out _);
                    if (d.DeleteSpecification.OutputClause != null || d.DeleteSpecification.OutputIntoClause != null) Output(Query(sql, tr, f, tr.Cols), d.DeleteSpecification.OutputIntoClause, f, 0xC4);
                    else Count(NonQuery(sql, tr, f), 0xC4);
                    break;
                }
            case MergeStatement m:
                {
                    long n = 0;
                    foreach (var part in Tr.Merge(m.MergeSpecification))
                    {
                        var tr = new Tr(this, f); var w = tr.With(m.WithCtesAndXmlNamespaces);
                        n += NonQuery(w + (part is UpdateSpecification u ? tr.Update(u, out _) : part is DeleteSpecification d ? tr.Delete(d, out _) : tr.Insert((InsertSpecification)part, out _)), tr, f);
                    }
                    RowCount = n; Count(n, 0xC5); break;
                }
            case TruncateTableStatement t:
                { var n = Session.Base(t.TableName.BaseIdentifier.Value); Raw("DELETE FROM " + Tr.Q(n)); try { Raw("DELETE FROM sqlite_sequence WHERE name = '" + n.Replace("'", "''") + "'"); } catch { } break; }
            case CreateTableStatement c:
                {
                    var name = c.SchemaObjectName.BaseIdentifier.Value; bool temp = name.StartsWith("#");
                    Raw(new Tr(this, f).CreateTable(name, c.Definition, temp)); if (temp && Depth > 0) f.Temps.Add(name);
                    break;
                }
            case DropTableStatement d:
                foreach (var o in d.Objects)
                {
                    var n = o.BaseIdentifier.Value;
                    if (!d.IsIfExists && TableCols(n) == null) throw new SqlErr(3701, $"Cannot drop the table '{n}', because it does not exist or you do not have permission.");
                    Raw("DROP TABLE IF EXISTS " + (n.StartsWith("#") ? "temp." : "") + Tr.Q(n));
                }
                break;
            case AlterTableAddTableElementStatement a:
                foreach (var c in a.Definition.ColumnDefinitions) Raw("ALTER TABLE " + Tr.Q(a.SchemaObjectName.BaseIdentifier.Value) + " ADD COLUMN " + new Tr(this, f).ColumnDef(c));
                foreach (var d in a.Definition.TableConstraints.OfType<DefaultConstraintDefinition>()) AddDefault(a.SchemaObjectName.BaseIdentifier.Value, d.Column.Value, new Tr(this, f).E(d.Expression));
                break;
            case AlterTableDropTableElementStatement a:
                foreach (var e in a.AlterTableDropTableElements.Where(e => e.TableElementType == TableElementType.Column))
                    Raw("ALTER TABLE " + Tr.Q(a.SchemaObjectName.BaseIdentifier.Value) + " DROP COLUMN " + Tr.Q(e.Name.Value));
                break;
            case ViewStatementBody v:
                {
                    var name = v.SchemaObjectName.BaseIdentifier.Value; var tr = new Tr(this, f); var cols = new List<Col>();
                    var sql = tr.Select(v.SelectStatement, cols);
                    if (v is CreateViewStatement && TableCols(name) != null && v is not CreateOrAlterViewStatement) throw new SqlErr(2714, $"There is already an object named '{name}' in the database.");
                    Raw("DROP VIEW IF EXISTS " + Tr.Q(name));
                    Raw("CREATE VIEW " + Tr.Q(name) + (v.Columns.Count > 0 ? "(" + string.Join(", ", v.Columns.Select(x => Tr.Q(x.Value))) + ")" : "") + " AS " + sql);
                    break;
                }
            case CreateTypeTableStatement t: Define(t.Name.BaseIdentifier.Value, "TT", t); break;
            // CREATE replaces a procedure of the same name without error, and ALTER of a procedure
            // that does not exist creates it. SQL Server raises an error in both cases.
            case ProcedureStatementBody p when p is CreateProcedureStatement or AlterProcedureStatement or CreateOrAlterProcedureStatement:
                Define(p.ProcedureReference.Name.BaseIdentifier.Value, "P", p); break;
            // As with procedures, an existing function of the same name is replaced without error,
            // where SQL Server raises 2714 for CREATE.
            case FunctionStatementBody fn:
                Define(fn.Name.BaseIdentifier.Value, fn.ReturnType is ScalarFunctionReturnType ? "FN" : fn.ReturnType is SelectFunctionReturnType ? "IF" : "TF", fn); break;
            // A procedure or function that does not exist is dropped silently even without IF
            // EXISTS, where SQL Server raises error 3701.
            case DropObjectsStatement d when d is DropProcedureStatement or DropFunctionStatement:
                foreach (var o in d.Objects) { Objects.TryRemove(o.BaseIdentifier.Value, out _); NonQueryRaw("DELETE FROM _objects WHERE name = @n COLLATE NOCASE", o.BaseIdentifier.Value); }
                break;
            // DROP VIEW likewise passes over a missing view, where SQL Server raises 3701 unless
            // IF EXISTS is given.
            case DropViewStatement d: foreach (var o in d.Objects) Raw("DROP VIEW IF EXISTS " + Tr.Q(o.BaseIdentifier.Value)); break;
            // These statements are accepted and otherwise have no effect here: indexes,
            // constraints, column changes, IDENTITY_INSERT, ROWCOUNT, isolation level, text size,
            // USE, permissions, statistics, schemas, sequences, WAITFOR and every ON/OFF SET
            // option but NOCOUNT and FMTONLY. SQL Server acts on each of them.
            case CreateIndexStatement or DropIndexStatement or AlterTableConstraintModificationStatement or AlterTableAlterColumnStatement or AlterTableAddTableElementStatement
                or SetIdentityInsertStatement or SetRowCountStatement or SetTransactionIsolationLevelStatement or SetTextSizeStatement or UseStatement or SetOnOffStatement
                or CreateStatisticsStatement or UpdateStatisticsStatement or WaitForStatement or GrantStatement or DenyStatement or RevokeStatement or CheckpointStatement or CreateSchemaStatement or CreateSequenceStatement:
                if (st is PredicateSetStatement ps && (ps.Options & SetOptions.NoCount) != 0) NoCount = ps.IsOn;
                if (st is PredicateSetStatement pf && (pf.Options & SetOptions.FmtOnly) != 0) FmtOnly = pf.IsOn;
                break;
            case SetCommandStatement sc:
                // Only a leading d counts: dmy and dym both set day-first, and the other four
                // orders all clear it, while SQL Server tells all six orders apart.
                foreach (var c in sc.Commands.OfType<GeneralSetCommand>()) if (c.CommandType == GeneralSetCommandType.DateFormat) Dmy = Tr.Text(c.Parameter).Trim('\'', '"').StartsWith("d", StringComparison.OrdinalIgnoreCase);
                break;
            case DeclareVariableStatement d:
                foreach (var v in d.Declarations)
                {
                    var type = v.DataType == null ? "nvarchar" : Tr.TypeText(v.DataType);
                    if (v.DataType is SqlDataTypeReference { SqlDataTypeOption: SqlDataTypeOption.Cursor }) { f.V[v.VariableName.Value] = new Var { Type = "cursor" }; continue; }
                    f.V[v.VariableName.Value] = new Var { Type = type };
                    if (v.Value != null) Set(f, v.VariableName.Value, Eval(v.Value, f));
                }
                break;
            case DeclareTableVariableStatement d:
                { var name = f.NewTableVar(d.Body.VariableName.Value); Raw(new Tr(this, f).CreateTable(name, d.Body.Definition, true)); break; }
            case SetVariableStatement s:
                {
                    if (s.CursorDefinition != null) { f.Cur[s.Variable.Name] = new Cursor { Query = s.CursorDefinition.Select.QueryExpression }; break; }
                    var e = s.AssignmentKind == AssignmentKind.Equals ? s.Expression : new BinaryExpression
                    {
                        FirstExpression = s.Variable, SecondExpression = s.Expression,
                        BinaryExpressionType = s.AssignmentKind switch { AssignmentKind.AddEquals => BinaryExpressionType.Add, AssignmentKind.SubtractEquals => BinaryExpressionType.Subtract, AssignmentKind.MultiplyEquals => BinaryExpressionType.Multiply, AssignmentKind.DivideEquals => BinaryExpressionType.Divide, _ => BinaryExpressionType.Modulo }
                    };
                    Set(f, s.Variable.Name, Eval(e, f)); break;
                }
            case IfStatement i:
                if (Test(i.Predicate, f)) return Exec(i.ThenStatement, f);
                if (i.ElseStatement != null) return Exec(i.ElseStatement, f);
                break;
            case WhileStatement w:
                while (Test(w.Predicate, f))
                {
                    var r = Exec(w.Statement, f);
                    if (r == Flow.Break) break; if (r == Flow.Return) return r;
                }
                break;
            case BeginEndBlockStatement b: return Run(b.StatementList.Statements, f);
            case BreakStatement: return Flow.Break;
            case ContinueStatement: return Flow.Continue;
            case ReturnStatement r: f.Return = r.Expression == null ? null : Eval(r.Expression, f); return Flow.Return;
            case TryCatchStatement t:
                // Only SqlErr, SQLite errors and cast or format failures reach CATCH. Other
                // failures, such as an overflow or a missing key, pass through it and end the
                // request, whereas SQL Server's CATCH receives an arithmetic overflow like any
                // other error.
                try { return Run(t.TryStatements.Statements, f); }
                catch (Exception e) when (e is SqlErr or SqliteException or InvalidCastException or FormatException)
                {
                    var (num, cls, msg) = Describe(e);
                    lastErr = (num, msg, cls, null); return Run(t.CatchStatements.Statements, f);
                }
            case BeginTransactionStatement: Begin(); break;
            case CommitTransactionStatement: Commit(); break;
            case RollbackTransactionStatement r:
                if (r.Name != null && TranCount > 0 && savepoints.TryGetValue(Tr.Text(r.Name), out var at)) Undo(at);
                else Rollback();
                break;
            case SaveTransactionStatement s: Save(Tr.Text(s.Name)); break;
            case PrintStatement p: { var v = Fn.Cast(Eval(p.Expression, f), "nvarchar(max)"); if (T != null) T.Message(false, 0, 0, v?.ToString() ?? ""); break; }
            case RaiseErrorStatement re:
                {
                    // The state argument is never evaluated. A message number given in place of
                    // text becomes the message text itself, rather than being looked up in
                    // sys.messages as SQL Server does.
                    var msg = Eval(re.FirstParameter, f)?.ToString() ?? ""; int sev = Convert.ToInt32(Eval(re.SecondParameter, f) ?? 16L);
                    var args = re.OptionalParameters.Select(x => Eval(x, f)).ToList(); int k = 0;
                    // Flags, width and precision in a format spec are matched but dropped, so each
                    // spec takes the next argument's plain text. A spec with no argument left
                    // stays as written. SQL Server applies width and precision.
                    msg = Regex.Replace(msg, @"%[-+ 0#]*\d*(?:\.\d+)?(?:h|l)?[sdiuxXo]", m => k < args.Count ? Convert.ToString(args[k++]) : m.Value);
                    if (sev >= 11) throw new SqlErr(50000, msg, sev);
                    if (T != null) T.Message(false, 50000, sev, msg);
                    break;
                }
            case ThrowStatement th:
                if (th.ErrorNumber == null) throw new SqlErr(lastErr.num == 0 ? 50000 : lastErr.num, lastErr.msg ?? "", lastErr.sev == 0 ? 16 : lastErr.sev);
                // The state argument is ignored, and the error number is not checked. SQL Server
                // requires 50000 or more.
                throw new SqlErr(Convert.ToInt32(Eval(th.ErrorNumber, f)), Eval(th.Message, f)?.ToString(), 16);
            case ExecuteStatement e: Execute(e.ExecuteSpecification, f); break;
            case DeclareCursorStatement dc: f.Cur[dc.Name.Value] = new Cursor { Query = dc.CursorDefinition.Select.QueryExpression }; break;
            case OpenCursorStatement oc:
                {
                    var c = CursorOf(oc.Cursor, f); var tr = new Tr(this, f); var sql = tr.Query(c.Query, new(), true);
                    c.Rows = Query(sql, tr, f, tr.Cols); c.Pos = 0; break;
                }
            case FetchCursorStatement fc:
                {
                    var c = CursorOf(fc.Cursor, f);
                    // Every FETCH moves to the next row whatever its orientation: PRIOR, FIRST,
                    // LAST, ABSOLUTE and RELATIVE all act as NEXT here.
                    if (c.Rows == null || c.Pos >= c.Rows.Rows.Count) { fetchStatus = -1; break; }
                    var row = c.Rows.Rows[c.Pos++]; fetchStatus = 0;
                    for (int i = 0; i < fc.IntoVariables.Count; i++) Set(f, fc.IntoVariables[i].Name, row[i] is DateTime dt ? Fn.Iso(dt) : row[i] is decimal m ? (double)m : row[i]);
                    break;
                }
            case CloseCursorStatement cc: CursorOf(cc.Cursor, f).Rows = null; break;
            case DeallocateCursorStatement dc: f.Cur.Remove(dc.Cursor.Name.Value); break;
            case LabelStatement: break;
            case InsertBulkStatement ib: Bulk = (ib.To.BaseIdentifier.Value, ib.ColumnDefinitions.Select(c => c.Column.ColumnIdentifier.Value).ToList(), ib.Options.Any(o => o.OptionKind == BulkInsertOptionKind.KeepNulls)); break;
            default: throw new SqlErr(40000, "Statement not supported by the stand-in: " + st.GetType().Name);
        }
        return Flow.Next;
    }
    // ALTER TABLE ... ADD DEFAULT x FOR col: SQLite allows editing a column's DEFAULT in the stored schema
    void AddDefault(string table, string col, string expr)
    {
        var sql = Scalar("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = '" + table.Replace("'", "''") + "' COLLATE NOCASE") as string;
        int at = sql?.IndexOf(Tr.Q(col) + " ", sql.IndexOf('('), StringComparison.OrdinalIgnoreCase) ?? -1;
        if (at < 0) return;
        int depth = 0, i = at;
        for (; i < sql.Length; i++) { if (sql[i] == '(') depth++; else if (sql[i] == ')') { if (depth-- == 0) break; } else if (sql[i] == ',' && depth == 0) break; }
        var def = sql[at..i]; def = System.Text.RegularExpressions.Regex.Replace(def, @" DEFAULT \(.*\)$", "");
        sql = sql[..at] + def + " DEFAULT (" + expr + ")" + sql[i..];
        var ver = Convert.ToInt64(Scalar("PRAGMA schema_version"));
        using var c = Db.CreateCommand();
        c.CommandText = "PRAGMA writable_schema = ON; UPDATE sqlite_master SET sql = @s WHERE type = 'table' AND name = @n COLLATE NOCASE; PRAGMA writable_schema = OFF; PRAGMA schema_version = " + (ver + 1);
        c.Parameters.AddWithValue("@s", sql); c.Parameters.AddWithValue("@n", table); c.ExecuteNonQuery();
    }
    Cursor CursorOf(CursorId id, Frame f) => f.Cur.TryGetValue(id.Name.Value, out var c) ? c : throw new SqlErr(16916, $"A cursor with the name '{id.Name.Value}' does not exist.");
    object Scalar(string sql) { using var c = Db.CreateCommand(); c.CommandText = sql; return c.ExecuteScalar(); }
    void NonQueryRaw(string sql, string n) { using var c = Db.CreateCommand(); c.CommandText = sql; c.Parameters.AddWithValue("@n", n); c.ExecuteNonQuery(); }

    // A transaction is kept by the session itself, not by SQLite: every statement is committed as it runs (so other
    // connections neither wait for an open transaction nor for one another beyond a statement), and while it is open
    // the session's own TEMP triggers log the rows it changes, which ROLLBACK puts back. Other sessions read those
    // rows uncommitted; DDL is not undone.
    readonly Dictionary<string, int> savepoints = new(StringComparer.OrdinalIgnoreCase);
    readonly List<(string table, char op, long rid, object[] vals)> undo = new();
    readonly Dictionary<string, List<string>> logged = new(StringComparer.OrdinalIgnoreCase);
    bool undoing;
    void Log(object[] a)
    {
        if (TranCount > 0 && !undoing) undo.Add((a[0].ToString(), a[1].ToString()[0], Convert.ToInt64(a[2]), a.Skip(3).ToArray()));
    }
    // on: the triggers for every table there is now; off: drops them
    void LogTables(bool on)
    {
        var sql = new System.Text.StringBuilder();
        foreach (var t in logged.Keys) foreach (var k in "iud") sql.Append($"DROP TRIGGER IF EXISTS temp.{Tr.Q($"_undo_{k}_{t}")};");
        logged.Clear();
        if (on)
        {
            using var c = Db.CreateCommand();
            // Only tables of the main database that exist at the outermost BEGIN are logged. Rows
            // changed in a #temp table, or in a table created later in the transaction, are not
            // put back by ROLLBACK, while SQL Server rolls both back.
            c.CommandText = "SELECT m.name, p.name FROM main.sqlite_master m JOIN pragma_table_info(m.name, 'main') p WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%' AND m.name <> '_objects' ORDER BY m.name, p.cid";
            using (var r = c.ExecuteReader()) while (r.Read()) (logged.TryGetValue(r.GetString(0), out var l) ? l : logged[r.GetString(0)] = new()).Add(r.GetString(1));
            foreach (var (t, cols) in logged)
            {
                string q = Tr.Q(t), tn = "'" + t.Replace("'", "''") + "'", old = string.Concat(cols.Select(x => ", OLD." + Tr.Q(x)));
                sql.Append($"CREATE TEMP TRIGGER {Tr.Q("_undo_i_" + t)} AFTER INSERT ON main.{q} BEGIN SELECT _log({tn}, 'i', NEW.rowid); END;");
                // A table of more than 120 columns gets only the insert trigger, so ROLLBACK
                // leaves its updates and deletes in place, which SQL Server would undo.
                if (cols.Count > 120) continue;
                sql.Append($"CREATE TEMP TRIGGER {Tr.Q("_undo_u_" + t)} BEFORE UPDATE ON main.{q} BEGIN SELECT _log({tn}, 'u', OLD.rowid{old}); END;");
                sql.Append($"CREATE TEMP TRIGGER {Tr.Q("_undo_d_" + t)} BEFORE DELETE ON main.{q} BEGIN SELECT _log({tn}, 'd', OLD.rowid{old}); END;");
            }
        }
        if (sql.Length > 0) Raw(sql.ToString());
    }
    void Undo(int to)
    {
        undoing = true;
        try
        {
            for (int i = undo.Count - 1; i >= to; i--)
            {
                var (t, op, rid, vals) = undo[i]; var cols = logged[t];
                using var c = Db.CreateCommand(); c.Parameters.AddWithValue("@r", rid);
                c.CommandText = op == 'i' ? $"DELETE FROM main.{Tr.Q(t)} WHERE rowid = @r"
                    : $"INSERT OR REPLACE INTO main.{Tr.Q(t)} (rowid{string.Concat(cols.Select(x => ", " + Tr.Q(x)))}) VALUES (@r{string.Concat(cols.Select((_, k) => ", @p" + k))})";
                for (int k = 0; op != 'i' && k < cols.Count; k++) c.Parameters.AddWithValue("@p" + k, vals[k] ?? DBNull.Value);
                try { c.ExecuteNonQuery(); } catch (SqliteException e) { Console.Error.WriteLine("  rollback: " + e.Message); }
            }
        }
        finally { undo.RemoveRange(to, undo.Count - to); undoing = false; }
    }
    public void Begin() { if (TranCount++ == 0) { undo.Clear(); LogTables(true); } }
    public void Commit() { if (TranCount == 0) throw new SqlErr(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION."); if (--TranCount == 0) { undo.Clear(); savepoints.Clear(); LogTables(false); } }
    public void Rollback() { if (TranCount == 0) throw new SqlErr(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION."); TranCount = 0; savepoints.Clear(); Undo(0); LogTables(false); }
    void Save(string name) { if (TranCount > 0) savepoints[name] = undo.Count; }

    void Define(string name, string type, TSqlFragment def)
    {
        var text = Tr.Text(def);
        Objects[name] = new Obj { Name = name, Type = type, Text = text, Def = def };
        using var c = Db.CreateCommand(); c.CommandText = "INSERT OR REPLACE INTO _objects(name, type, text) VALUES (@n, @t, @x)";
        c.Parameters.AddWithValue("@n", name); c.Parameters.AddWithValue("@t", type); c.Parameters.AddWithValue("@x", text); c.ExecuteNonQuery();
    }
    public static void LoadObjects(SqliteConnection db)
    {
        using var c = db.CreateCommand(); c.CommandText = "SELECT name, type, text FROM _objects";
        using var r = c.ExecuteReader();
        while (r.Read())
        {
            var st = Parse(r.GetString(2)).Batches[0].Statements[0];
            Objects[r.GetString(0)] = new Obj { Name = r.GetString(0), Type = r.GetString(1), Text = r.GetString(2), Def = st };
        }
    }

    void Select(SelectStatement s, Frame f)
    {
        var tr = new Tr(this, f); var cols = new List<Col>();
        if (s.Into != null)
        {
            var name = s.Into.BaseIdentifier.Value; var q = tr.Select(s, cols); bool temp = name.StartsWith("#");
            if (tr.Cols != null)
            {
                // As SQL Server does, a column taken from a one-table source's identity column stays an identity.
                var from = (s.QueryExpression as QuerySpecification)?.FromClause?.TableReferences;
                var src = from?.Count == 1 && from[0] is NamedTableReference nt ? nt.SchemaObject.BaseIdentifier.Value : null;
                Raw("CREATE " + (temp ? "TEMP " : "") + "TABLE " + Tr.Q(name) + " (" + string.Join(", ", tr.Cols.Select((c, i) => Tr.Q(c.Name == "" ? "Column" + i : c.Name) + " "
                    + (src != null && c.Type == "INTEGER" && IsIdentity(src, c.Name) ? "INTEGER PRIMARY KEY AUTOINCREMENT" : (c.Type ?? "") + (c.Kind == 's' ? " COLLATE TSQL" : "")))) + ")");
                Count(NonQuery("INSERT INTO " + Tr.Q(name) + " " + q, tr, f), 0xC3);
            }
            else Count(NonQuery("CREATE " + (temp ? "TEMP " : "") + "TABLE " + Tr.Q(name) + " AS " + q, tr, f), 0xC3);
            if (temp && Depth > 0) f.Temps.Add(name);
            return;
        }
        var sets = (s.QueryExpression as QuerySpecification)?.SelectElements.OfType<SelectSetVariable>().ToList();
        if (sets != null && sets.Count > 0)
        {
            var sql = tr.Select(s, cols); var r = Query(sql, tr, f, null);
            if (r.Rows.Count == 0) return;
            // assignments that read their own variable (SELECT @s = @s + x FROM ...) fold over every row
            bool fold = sets.Any(v => Tr.Text(v.Expression).Contains(v.Variable.Name, StringComparison.OrdinalIgnoreCase));
            if (!fold) { var last = r.Rows[^1]; for (int i = 0; i < sets.Count; i++) Set(f, sets[i].Variable.Name, Plain(last[i])); return; }
            SelectFold(s, sets, f);
            return;
        }
        var text = tr.Select(s, cols); var res = Query(text, tr, f, tr.Cols);
        if (FmtOnly && s.QueryExpression is QuerySpecification { FromClause.TableReferences: [NamedTableReference one] })  // as SqlBulkCopy asks of its table: an identity flagged, (max) as such
            foreach (var c in res.Cols) { c.Identity = c.Type == "INTEGER" && IsIdentity(one.SchemaObject.BaseIdentifier.Value, c.Name); if (c.Type?.Contains("(-1)") == true) c.Prec = 255; }
        Out(res);
    }
    static object Plain(object v) => v is DateTime d ? Fn.Iso(d) : v is decimal m ? (double)m : v;

    // per-row assignment: the other columns are read once, then each assignment is evaluated row by row
    void SelectFold(SelectStatement s, List<SelectSetVariable> sets, Frame f)
    {
        var qs = (QuerySpecification)s.QueryExpression;
        var refs = new List<ColumnReferenceExpression>(); var seen = new HashSet<string>();
        foreach (var v in sets) v.Expression.Accept(new ColVisitor(refs));
        var keyed = refs.Where(c => seen.Add(Tr.Text(c).ToLowerInvariant())).ToList();
        var probe = new QuerySpecification { FromClause = qs.FromClause, WhereClause = qs.WhereClause, GroupByClause = qs.GroupByClause, HavingClause = qs.HavingClause, OrderByClause = qs.OrderByClause, TopRowFilter = qs.TopRowFilter, UniqueRowFilter = qs.UniqueRowFilter };
        foreach (var c in keyed) probe.SelectElements.Add(new SelectScalarExpression { Expression = c });
        if (keyed.Count == 0) probe.SelectElements.Add(new SelectScalarExpression { Expression = new IntegerLiteral { Value = "1" } });
        var tr = new Tr(this, f); var rows = Query(tr.Query(probe, new(), true), tr, f, null);
        var inner = new Frame(); foreach (var kv in f.V) inner.V[kv.Key] = kv.Value; foreach (var kv in f.TV) inner.TV[kv.Key] = kv.Value;
        foreach (var row in rows.Rows)
        {
            for (int i = 0; i < keyed.Count; i++) inner.V["@__c" + i] = new Var { Value = Plain(row[i]), Type = rows.Cols[i].Type };
            foreach (var v in sets)
            {
                var e = (ScalarExpression)new ColSwap(keyed).Swap(v.Expression);
                Set(f, v.Variable.Name, Eval(e, inner));
            }
        }
    }
    class ColVisitor : TSqlFragmentVisitor { readonly List<ColumnReferenceExpression> l; public ColVisitor(List<ColumnReferenceExpression> l) { this.l = l; } public override void Visit(ColumnReferenceExpression c) { if (c.ColumnType != ColumnType.Wildcard) l.Add(c); } }
    class ColSwap
    {
        readonly List<ColumnReferenceExpression> keys;
        public ColSwap(List<ColumnReferenceExpression> k) { keys = k; }
        public TSqlFragment Swap(ScalarExpression e)
        {
            // re-parse the expression with column references replaced by the per-row variables
            var sb = new System.Text.StringBuilder();
            var spans = new List<(int a, int b, int k)>();
            var refs = new List<ColumnReferenceExpression>(); e.Accept(new ColVisitor(refs));
            foreach (var r in refs) spans.Add((r.FirstTokenIndex, r.LastTokenIndex, keys.FindIndex(k => string.Equals(Tr.Text(k), Tr.Text(r), StringComparison.OrdinalIgnoreCase))));
            for (int i = e.FirstTokenIndex; i <= e.LastTokenIndex; i++)
            {
                if (spans.Any(s => s.a == i)) { var sp = spans.First(s => s.a == i); sb.Append("@__c" + sp.k); i = sp.b; continue; }
                sb.Append(e.ScriptTokenStream[i].Text);
            }
            var p = new TSql160Parser(true); var r2 = p.ParseExpression(new StringReader(sb.ToString()), out var errs);
            return errs.Count > 0 ? throw new SqlErr(102, "Incorrect syntax in assignment.") : r2;
        }
    }

    // ---------- procedures and functions
    void Execute(ExecuteSpecification spec, Frame f)
    {
        if (spec.ExecutableEntity is ExecutableStringList sl)
        {
            var sql = string.Concat(sl.Strings.Select(x => Eval(x, f)?.ToString()));
            Depth++; try { RunNested(sql, new Frame()); } finally { Depth--; }
            return;
        }
        var pr = (ExecutableProcedureReference)spec.ExecutableEntity;
        var name = pr.ProcedureReference.ProcedureVariable != null ? Eval(pr.ProcedureReference.ProcedureVariable, f)?.ToString() : pr.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value;
        var args = pr.Parameters.Select(p => new Param
        {
            Name = p.Variable?.Name, Output = p.IsOutput,
            Value = p.ParameterValue is ColumnReferenceExpression c ? c.MultiPartIdentifier.Identifiers[^1].Value : p.ParameterValue is IdentifierLiteral il ? il.Value : p.ParameterValue is DefaultLiteral ? DBNull.Value : Eval(p.ParameterValue, f)
        }).ToList();
        var status = Call(name, args, out var outs);
        for (int i = 0; i < pr.Parameters.Count; i++)
            if (pr.Parameters[i].IsOutput && pr.Parameters[i].ParameterValue is VariableReference v) Set(f, v.Name, outs[i]);
        if (spec.Variable != null) Set(f, spec.Variable.Name, status);
        if (T != null && capture == null && Depth == 0) { T.ReturnStatus(status); T.Done(0xFE, 0x01, 0xE0, 0); }
    }
    bool RunNested(string sql, Frame f)
    {
        try { foreach (var b in Parse(sql).Batches) Run(b.Statements, f); return true; }
        finally { EndFrame(f); }
    }

    // runs a procedure (or sp_executesql); outs gets the final values of the arguments
    public int Call(string name, List<Param> args, out object[] outs)
    {
        // Schema and database parts of the name are dropped, so dbo.p and another schema's p are
        // one procedure here, unlike in SQL Server.
        name = Base(name); outs = new object[args.Count];
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var fr = new Frame(); var decl = args.Count > 1 ? args[1].Value as string : null;
            var declared = Declared(decl);
            for (int i = 2; i < args.Count; i++)
            {
                var pn = args[i].Name ?? (i - 2 < declared.Count ? declared[i - 2].name : "@P" + (i - 1));
                var type = declared.FirstOrDefault(d => d.name.Equals(pn, StringComparison.OrdinalIgnoreCase)).type ?? args[i].Type;
                fr.V[pn] = new Var { Type = type, Value = args[i].Value is DBNull ? null : Fn.Cast(args[i].Value, type, -1, null, false, Dmy) };
            }
            Depth++;
            try { RunNested(args[0].Value?.ToString() ?? "", fr); }
            finally { Depth--; }
            for (int i = 2; i < args.Count; i++) outs[i] = fr.Get(args[i].Name ?? (i - 2 < declared.Count ? declared[i - 2].name : ""))?.Value;
            return 0;
        }
        if (name.Equals("sp_tablecollations_100", StringComparison.OrdinalIgnoreCase))
        {   // as SqlBulkCopy asks before INSERT BULK: a row a column of the table, its collation (none kept here)
            var table = Base(args[0].Value?.ToString() ?? ""); var tc = TableCols(table) ?? throw new SqlErr(208, $"Invalid object name '{table}'.");
            Out(new Result { Cols = new() { new Col("colid", "int"), new Col("name", "nvarchar"), new Col("tds_collation_28", "varbinary"), new Col("collation_name", "nvarchar") }, Rows = tc.Select((c, i) => new object[] { (long)i + 1, c.Name, null, null }).ToList() });
            return 0;
        }
        var o = Obj(name);
        if (o?.Def is not ProcedureStatementBody p) throw new SqlErr(2812, $"Could not find stored procedure '{name}'.");
        var f = new Frame();
        for (int i = 0; i < p.Parameters.Count; i++)
        {
            var pp = p.Parameters[i]; var pn = pp.VariableName.Value; var type = Tr.TypeText(pp.DataType);
            int k = args.FindIndex(a => a.Name != null && a.Name.Equals(pn, StringComparison.OrdinalIgnoreCase));
            if (k < 0 && i < args.Count && args[i].Name == null) k = i;
            if ((k < 0 || args[k].Value is Tvp) && pp.DataType is UserDataTypeReference ut && Obj(ut.Name.BaseIdentifier.Value)?.Def is CreateTypeTableStatement tt)
            {   // a table-valued parameter: a table variable of the type's columns, filled with the rows sent (none when it is not passed, as in SQL Server)
                var tv = f.NewTableVar(pn); Raw(new Tr(this, f).CreateTable(tv, tt.Definition, true));
                var rows = k < 0 ? new List<object[]>() : ((Tvp)args[k].Value).Rows;
                InsertRows(tv, tt.Definition.ColumnDefinitions.Take(rows.FirstOrDefault()?.Length ?? 0).Select(cd => cd.ColumnIdentifier.Value).ToList(), rows);
                continue;
            }
            object v;
            if (k >= 0 && args[k].Value is not DBNull) v = args[k].Value;
            else if (pp.Value != null) v = Eval(pp.Value, f);
            else if (k >= 0 || pp.Modifier == ParameterModifier.Output) v = null;
            else throw new SqlErr(201, $"Procedure or function '{name}' expects parameter '{pn}', which was not supplied.");
            f.V[pn] = new Var { Type = type, Value = Fn.Cast(v, type, -1, null, false, Dmy) };
        }
        Depth++; var noCount = NoCount;
        try { Run(p.StatementList?.Statements ?? new List<TSqlStatement>(), f); }
        finally { Depth--; NoCount = noCount; EndFrame(f); }
        for (int i = 0; i < args.Count; i++)
        {
            var pn = args[i].Name ?? (i < p.Parameters.Count ? p.Parameters[i].VariableName.Value : null);
            if (pn != null) outs[i] = f.Get(pn)?.Value;
        }
        return f.Return == null ? 0 : Convert.ToInt32(f.Return);
    }
    public static List<(string name, string type)> Declared(string decl)
    {
        var r = new List<(string, string)>();
        if (string.IsNullOrWhiteSpace(decl)) return r;
        foreach (Match m in Regex.Matches(decl, @"(@[\w@#$]+)\s+(?:as\s+)?([\w]+(?:\s*\([^)]*\))?)", RegexOptions.IgnoreCase)) r.Add((m.Groups[1].Value, m.Groups[2].Value));
        return r;
    }

    void InsertExec(InsertSpecification ins, ExecuteInsertSource ex, Frame f)
    {
        var saved = capture; capture = new();
        try { Execute(ex.Execute, f); } finally { (capture, saved) = (saved, capture); }
        var table = Session.Base(Tr.Text(ins.Target));
        if (table.StartsWith("@")) table = f.TableVar(table);
        var n = InsertRows(table, ins.Columns.Count > 0 ? ins.Columns.Select(c => c.MultiPartIdentifier.Identifiers[^1].Value).ToList() : null, saved.SelectMany(r => r.Rows));
        RowCount = n; Count(n, 0xC3);
    }

    // scalar user function, called from SQLite
    public object CallFunction(string name, object[] args)
    {
        var o = Obj(name) ?? throw new SqlErr(4121, $"Cannot find the user-defined function '{name}'.");
        var fb = (FunctionStatementBody)o.Def; var f = Bind(fb, args);
        var savedCap = capture; capture = new(); Depth++;
        try { Run(fb.StatementList.Statements, f); }
        finally { capture = savedCap; Depth--; EndFrame(f); }
        return Fn.Cast(f.Return, Tr.TypeText(((ScalarFunctionReturnType)fb.ReturnType).DataType), -1, null, false, Dmy);
    }
    Frame Bind(FunctionStatementBody fb, IList<object> args)
    {
        var f = new Frame();
        for (int i = 0; i < fb.Parameters.Count; i++)
        {
            var pp = fb.Parameters[i]; var type = Tr.TypeText(pp.DataType);
            // Missing arguments take the parameter's default or NULL without error. SQL Server
            // rejects a function call with too few arguments.
            f.V[pp.VariableName.Value] = new Var { Type = type, Value = Fn.Cast(i < args.Count ? args[i] : pp.Value != null ? Eval(pp.Value, f) : null, type, -1, null, false, Dmy) };
        }
        return f;
    }
    // multi-statement table function: fills a temp table and returns its name
    public string RunTableFunction(Obj o, List<object> args)
    {
        var fb = (FunctionStatementBody)o.Def; var rt = (TableValuedFunctionReturnType)fb.ReturnType; var f = Bind(fb, args);
        var name = f.NewTableVar(rt.DeclareTableVariableBody.VariableName.Value);
        Raw(new Tr(this, f).CreateTable(name, rt.DeclareTableVariableBody.Definition, true));
        var savedCap = capture; capture = new(); Depth++;
        try { Run(fb.StatementList.Statements, f); }
        finally { capture = savedCap; Depth--; }
        f.TV.Clear(); batchTemps.Add(name);
        return name;
    }
    // table function under APPLY, called from SQLite: its rows as a JSON array of objects
    public string TableJson(string name, object[] args)
    {
        var o = Obj(name) ?? throw new SqlErr(208, $"Invalid object name '{name}'.");
        var fb = (FunctionStatementBody)o.Def; var f = Bind(fb, args); var tr = new Tr(this, f); Result r;
        if (fb.ReturnType is SelectFunctionReturnType sr) r = Query(tr.Select(sr.SelectStatement, new()), tr, f, tr.Cols);
        else r = Query("SELECT * FROM temp." + Tr.Q(RunTableFunction(o, args.ToList())), tr, f, null);
        return System.Text.Json.JsonSerializer.Serialize(r.Rows.Select(row => { var d = new Dictionary<string, object>(); for (int i = 0; i < row.Length; i++) d[r.Cols[i].Name] = Plain(row[i]); return d; }));
    }
    public readonly List<string> batchTemps = new();
    public void EndRequest() { foreach (var t in batchTemps) try { Raw("DROP TABLE IF EXISTS temp." + Tr.Q(t)); } catch { } batchTemps.Clear(); }
}
