// Stand-in for reading a workbook through the OLE DB providers for Excel (Microsoft.Jet.OLEDB.4.0 and
// Microsoft.ACE.OLEDB.12.0, Windows drivers that can't be had here; Mono's System.Data.OleDb throws
// NotImplementedException, and its finalizer then ends the process). The members a page calls: the connection lists the
// workbook's sheets as tables ("Name$"), and the adapter fills a DataSet with `SELECT * FROM [Name$]` (or a command's
// reader reads it, also `[Name$A:F]`, a range of whole columns), the first row as the column names (HDR=YES, or F1, F2 …
// with HDR=NO) and every value as text (IMEX=1). The cells are read with EPPlus (.xlsx content, which
// the Excel stand-in writes also into files named .xls). With `Extended Properties` naming `Text`, the connection is Jet's
// text driver instead: its Data Source is a folder, each file in it a table, read as JetText.cs says.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OfficeOpenXml;

namespace OleDbExcel
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection : IDisposable
    {
        string file;
        internal bool Header;
        internal bool Text;  // Jet's text driver: file is the folder, each file in it a table
        internal string CharacterSet;

        public OleDbConnection() { }

        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }

        // 230's OrderDispatchExcel makes the connection first and sets its connection string after.
        public string ConnectionString
        {
            set
            {
                string connectionString = value;
                var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                file = Convert.ToString(builder["Data Source"]);
                string properties = builder.ContainsKey("Extended Properties") ? Convert.ToString(builder["Extended Properties"]) : "";
                Header = !Regex.IsMatch(properties, @"HDR\s*=\s*NO", RegexOptions.IgnoreCase);
                Text = Regex.IsMatch(properties, @"(^|;)\s*text\s*(;|$)", RegexOptions.IgnoreCase);
                CharacterSet = Regex.Match(properties, @"CharacterSet\s*=\s*(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
            }
        }

        internal string Folder => file;

        public ConnectionState State { get; private set; } = ConnectionState.Closed;

        public void Open()
        {
            if (Text ? !Directory.Exists(file) : !File.Exists(file)) throw new InvalidOperationException("The Microsoft Jet database engine could not find the object '" + file + "'.");
            State = ConnectionState.Open;
        }

        public void Close() => State = ConnectionState.Closed;

        public void Dispose() => Close();

        internal ExcelPackage Workbook() => new ExcelPackage(new FileInfo(file));

        // The workbook's sheets, as the provider names them (the sheet's name and "$", quoted when it holds a space).
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            var table = new DataTable("Tables");
            foreach (var c in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" }) table.Columns.Add(c);
            using (var pkg = Workbook())
                foreach (var sheet in pkg.Workbook.Worksheets)
                    table.Rows.Add(null, null, sheet.Name.Contains(" ") ? "'" + sheet.Name + "$'" : sheet.Name + "$", "TABLE");
            return table;
        }
    }

    public class OleDbDataAdapter : IDisposable
    {
        readonly string query, connectionString;
        readonly OleDbConnection connection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            query = selectCommandText;
            connection = selectConnection;
        }

        // Fills the table with the query's rows through the adapter's connection (opened when it is closed), or one made
        // from its connection string (286's CustomerMasterCSV).
        public int Fill(DataTable dataTable)
        {
            var conn = connection ?? new OleDbConnection(connectionString);
            if (conn.State != ConnectionState.Open) conn.Open();
            return conn.Text ? JetText.Load(dataTable, query, conn) : Load(dataTable, query, conn);
        }

        public void Dispose() { }

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            query = selectCommandText;
            connectionString = selectConnectionString;
        }

        // Fills the DataSet's table "Table" (made when it has none) with the sheet's rows; returns the rows added.
        public int Fill(DataSet dataSet)
        {
            return Fill(dataSet.Tables.Contains("Table") ? dataSet.Tables["Table"] : dataSet.Tables.Add("Table"));
        }

        // The rows of `SELECT * FROM [Name$]`, or of a range of whole columns (`[Name$A:F]`, those columns only).
        internal static int Load(DataTable table, string query, OleDbConnection conn)
        {
            var from = Regex.Match(query, @"FROM\s*\[([^\]$]*)\$'?(?:([A-Z]+)\d*:([A-Z]+)\d*)?\]", RegexOptions.IgnoreCase);
            string name = from.Groups[1].Value.Trim('\'');
            using (var pkg = conn.Workbook())
            {
                var sheet = pkg.Workbook.Worksheets[name] ?? throw new InvalidOperationException("The Microsoft Jet database engine could not find the object '" + name + "$'.");
                if (sheet.Dimension == null) return 0;
                int first = conn.Header ? 2 : 1, rows = 0;
                // A whole sheet is read from its used range's first column, as Jet reads it (an empty text is no value in
                // Excel): 271's AopNSnop reads its SNOP sheet, whose columns A and B it leaves empty, from column C.
                int left = from.Groups[2].Success ? new ExcelCellAddress(from.Groups[2].Value + "1").Column
                    : sheet.Cells.Where(x => Convert.ToString(x.Value) != "").Select(x => x.Start.Column).DefaultIfEmpty(1).Min();
                int right = from.Groups[3].Success ? new ExcelCellAddress(from.Groups[3].Value + "1").Column : sheet.Dimension.End.Column;
                for (int c = left; c <= right; c++)
                {
                    string column = conn.Header ? Convert.ToString(sheet.Cells[1, c].Value) : "";
                    if (column == "" || table.Columns.Contains(column) && table.Columns.IndexOf(column) != c - left) column = "F" + (c - left + 1);
                    if (!table.Columns.Contains(column)) table.Columns.Add(column, typeof(string));
                }
                for (int r = first; r <= sheet.Dimension.End.Row; r++, rows++)
                {
                    var row = table.NewRow();
                    for (int c = left; c <= right; c++)
                        row[c - left] = sheet.Cells[r, c].Value == null ? (object)DBNull.Value : Convert.ToString(sheet.Cells[r, c].Value, System.Globalization.CultureInfo.InvariantCulture);
                    table.Rows.Add(row);
                }
                return rows;
            }
        }
    }

    public class OleDbCommand
    {
        readonly string text;
        readonly OleDbConnection connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            text = cmdText;
            this.connection = connection;
        }

        // The sheet's rows read at once, through the connection (which must be open).
        public OleDbDataReader ExecuteReader()
        {
            if (connection.State != ConnectionState.Open) throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
            var table = new DataTable();
            OleDbDataAdapter.Load(table, text, connection);
            return new OleDbDataReader(table);
        }
    }

    public class OleDbDataReader
    {
        readonly DataTable table;
        int row = -1;

        internal OleDbDataReader(DataTable table) => this.table = table;

        public bool HasRows => table.Rows.Count > 0;

        public int FieldCount => table.Columns.Count;

        public bool Read() => ++row < table.Rows.Count;

        public object GetValue(int ordinal) => table.Rows[row][ordinal];

        // The rows were read at once, so closing holds nothing more to release.
        public void Close() { }
    }
}
