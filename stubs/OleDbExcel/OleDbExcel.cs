// Stand-in for reading a workbook through the OLE DB providers for Excel (Microsoft.Jet.OLEDB.4.0 and
// Microsoft.ACE.OLEDB.12.0, Windows drivers that can't be had here; Mono's System.Data.OleDb throws
// NotImplementedException, and its finalizer then ends the process). The members a page calls: the connection lists the
// workbook's sheets as tables ("Name$"), and the adapter fills a DataSet with `SELECT * FROM [Name$]`, the first row
// as the column names (HDR=YES) and every value as text (IMEX=1). The cells are read with EPPlus (.xlsx content, which
// the Excel stand-in writes also into files named .xls).
using System;
using System.Data;
using System.Data.Common;
using System.IO;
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
        readonly string file;
        internal readonly bool Header;

        public OleDbConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            file = Convert.ToString(builder["Data Source"]);
            Header = !Regex.IsMatch(builder.ContainsKey("Extended Properties") ? Convert.ToString(builder["Extended Properties"]) : "", @"HDR\s*=\s*NO", RegexOptions.IgnoreCase);
        }

        public ConnectionState State { get; private set; } = ConnectionState.Closed;

        public void Open()
        {
            if (!File.Exists(file)) throw new InvalidOperationException("The Microsoft Jet database engine could not find the object '" + file + "'.");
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

    public class OleDbDataAdapter
    {
        readonly string query, connectionString;

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            query = selectCommandText;
            connectionString = selectConnectionString;
        }

        // Fills the DataSet's table "Table" (made when it has none) with the sheet's rows; returns the rows added.
        public int Fill(DataSet dataSet)
        {
            string name = Regex.Match(query, @"FROM\s*\[([^\]]*)\]", RegexOptions.IgnoreCase).Groups[1].Value.Trim('\'').TrimEnd('$');
            var table = dataSet.Tables.Contains("Table") ? dataSet.Tables["Table"] : dataSet.Tables.Add("Table");
            var conn = new OleDbConnection(connectionString);
            conn.Open();
            using (var pkg = conn.Workbook())
            {
                var sheet = pkg.Workbook.Worksheets[name] ?? throw new InvalidOperationException("The Microsoft Jet database engine could not find the object '" + name + "$'.");
                if (sheet.Dimension == null) return 0;
                int first = conn.Header ? 2 : 1, rows = 0;
                for (int c = 1; c <= sheet.Dimension.End.Column; c++)
                {
                    string column = conn.Header ? Convert.ToString(sheet.Cells[1, c].Value) : "";
                    if (column == "" || table.Columns.Contains(column) && table.Columns.IndexOf(column) != c - 1) column = "F" + c;
                    if (!table.Columns.Contains(column)) table.Columns.Add(column, typeof(string));
                }
                for (int r = first; r <= sheet.Dimension.End.Row; r++, rows++)
                {
                    var row = table.NewRow();
                    for (int c = 1; c <= sheet.Dimension.End.Column; c++)
                        row[c - 1] = sheet.Cells[r, c].Value == null ? (object)DBNull.Value : Convert.ToString(sheet.Cells[r, c].Value, System.Globalization.CultureInfo.InvariantCulture);
                    table.Rows.Add(row);
                }
                return rows;
            }
        }
    }
}
