// Jet's text driver (Extended Properties "Text"; a Windows driver that Mono lacks): the connection's Data Source is a
// folder and each file in it a table. A file is laid out by its section of the folder's schema.ini, as the driver reads it:
// ColNameHeader, Format (CSVDelimited, TabDelimited, Delimited(c) or FixedLength), DateTimeFormat, and ColN=name Type
// [Width n]; without a section the first row names the columns (HDR) and fields are comma-separated text. A query
// `SELECT item, … FROM [file] WHERE …` gives one column an item (`expr AS alias`, or a column by its name); expressions
// hold text literals, columns, `+` (null when a side is null; numbers add, text joins), `IS [NOT] NULL` and the functions
// the callers use: LTRIM, RTRIM, TRIM, FORMAT (VBA's date patterns, m for month), DATE(), NOW() and IIF.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace OleDbExcel
{
    static class JetText
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        class Column { public string Name; public Type Type = typeof(string); public int Width; }

        class Layout
        {
            public bool Header, Fixed;
            public char Delimiter = ',';
            public string DateFormat;
            public List<Column> Columns = new List<Column>();
        }

        internal static int Load(DataTable table, string query, OleDbConnection conn)
        {
            // Only SELECT, FROM [file] and an optional WHERE are read here. Jet's text driver also
            // takes ORDER BY, GROUP BY, joins and file names without brackets; here these end in
            // the syntax error, or in a WHERE that the Parser rejects.
            var m = Regex.Match(query, @"^\s*SELECT\s+(?<list>.+?)\s+FROM\s+\[(?<file>[^\]]+)\](?:\s+WHERE\s+(?<where>.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success) throw new InvalidOperationException("Syntax error in query. Incomplete query clause.");
            string file = m.Groups["file"].Value, path = Path.Combine(conn.Folder, file);
            if (!File.Exists(path)) throw new InvalidOperationException("The Microsoft Jet database engine could not find the object '" + file + "'.");
            var layout = Read(conn, file);
            var encoding = conn.CharacterSet.Equals("UNICODE", StringComparison.OrdinalIgnoreCase) ? Encoding.UTF8 : Encoding.GetEncoding(1252);
            var lines = new List<string>();
            using (var reader = new StreamReader(path, encoding, true))
                for (string line; (line = reader.ReadLine()) != null;) lines.Add(line);
            if (layout.Columns.Count == 0)
            {
                // With no ColN entries, every column is text here. Jet instead scans the file's
                // first rows (MaxScanRows) to guess each column's type.
                var first = lines.Count > 0 ? Split(lines[0], layout.Delimiter) : new List<string>();
                for (int i = 0; i < first.Count; i++)
                    layout.Columns.Add(new Column { Name = layout.Header && first[i].Trim() != "" ? first[i].Trim() : "F" + (i + 1) });
            }
            var rows = lines.Skip(layout.Header ? 1 : 0).Select(line => Values(line, layout)).ToList();

            var items = new List<(string Alias, Type Type, Func<object[], object> Value)>();
            foreach (var item in SplitTop(m.Groups["list"].Value))
            {
                var a = Regex.Match(item, @"^(?<e>.+?)\s+AS\s+(?<a>\[[^\]]+\]|\w+)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                string expr = a.Success ? a.Groups["e"].Value.Trim() : item.Trim();
                if (expr == "*")
                {
                    for (int i = 0; i < layout.Columns.Count; i++) { int c = i; items.Add((layout.Columns[c].Name, layout.Columns[c].Type, row => row[c])); }
                    continue;
                }
                int bare = layout.Columns.FindIndex(c => c.Name.Equals(expr.Trim('[', ']'), StringComparison.OrdinalIgnoreCase));
                items.Add((a.Success ? a.Groups["a"].Value.Trim('[', ']') : expr.Trim('[', ']'), bare >= 0 ? layout.Columns[bare].Type : typeof(string), new Parser(expr, layout).Parse()));
            }
            var where = m.Groups["where"].Success ? new Parser(m.Groups["where"].Value, layout).Parse() : null;

            foreach (var item in items)
                if (!table.Columns.Contains(item.Alias)) table.Columns.Add(item.Alias, item.Type);
            int added = 0;
            foreach (var row in rows)
            {
                if (where != null && !Truth(where(row))) continue;
                var r = table.NewRow();
                foreach (var item in items)
                {
                    var v = item.Value(row);
                    r[item.Alias] = v == null ? DBNull.Value : table.Columns[item.Alias].DataType == typeof(string) ? Text(v, layout) : v;
                }
                table.Rows.Add(r);
                added++;
            }
            return added;
        }

        // The file's section of schema.ini in the folder, or the driver's defaults.
        static Layout Read(OleDbConnection conn, string file)
        {
            var layout = new Layout { Header = conn.Header };
            string ini = Path.Combine(conn.Folder, "schema.ini");
            if (!File.Exists(ini)) return layout;
            bool inSection = false;
            var columns = new SortedDictionary<int, Column>();
            foreach (var raw in File.ReadAllLines(ini))
            {
                string line = raw.Trim();
                if (line.StartsWith("[")) { inSection = line.Trim('[', ']').Trim().Equals(file, StringComparison.OrdinalIgnoreCase); continue; }
                int eq = line.IndexOf('=');
                if (!inSection || eq < 0) continue;
                string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                // Only ColNameHeader, DateTimeFormat, Format and ColN keys are read. Keys that Jet
                // also honours, such as CharacterSet, MaxScanRows, TextDelimiter and
                // DecimalSymbol, are ignored here, and the character set comes from the connection
                // string alone.
                if (key.Equals("ColNameHeader", StringComparison.OrdinalIgnoreCase)) layout.Header = value.Equals("True", StringComparison.OrdinalIgnoreCase);
                else if (key.Equals("DateTimeFormat", StringComparison.OrdinalIgnoreCase)) layout.DateFormat = value;
                else if (key.Equals("Format", StringComparison.OrdinalIgnoreCase))
                {
                    layout.Fixed = value.Equals("FixedLength", StringComparison.OrdinalIgnoreCase);
                    if (value.Equals("TabDelimited", StringComparison.OrdinalIgnoreCase)) layout.Delimiter = '\t';
                    var d = Regex.Match(value, @"^Delimited\((.)\)$", RegexOptions.IgnoreCase);
                    if (d.Success) layout.Delimiter = d.Groups[1].Value[0];
                }
                else if (Regex.IsMatch(key, @"^Col\d+$", RegexOptions.IgnoreCase))
                {
                    var c = Regex.Match(value, "^(?:\"(?<n>[^\"]+)\"|(?<n>\\S+))(?:\\s+(?<t>\\w+))?(?:\\s+Width\\s+(?<w>\\d+))?", RegexOptions.IgnoreCase);
                    columns[int.Parse(key.Substring(3))] = new Column
                    {
                        Name = c.Groups["n"].Value,
                        Type = TypeOf(c.Groups["t"].Value),
                        Width = c.Groups["w"].Success ? int.Parse(c.Groups["w"].Value) : 0,
                    };
                }
            }
            layout.Columns.AddRange(columns.Values);
            return layout;
        }

        static Type TypeOf(string jet)
        {
            // Jet's Bit type, which Jet reads as a Boolean, falls to text here.
            switch (jet.ToUpperInvariant())
            {
                case "DOUBLE": case "FLOAT": case "SINGLE": return typeof(double);
                case "DECIMAL": case "CURRENCY": return typeof(decimal);
                case "INTEGER": case "SHORT": case "LONG": case "BYTE": return typeof(int);
                case "DATETIME": case "DATE": return typeof(DateTime);
                default: return typeof(string);
            }
        }

        // One line's fields, converted to their columns' types; an empty field, or one that does not convert, is null.
        static object[] Values(string line, Layout layout)
        {
            var fields = new List<string>();
            if (layout.Fixed)
            {
                int at = 0;
                foreach (var c in layout.Columns)
                {
                    fields.Add(at < line.Length ? line.Substring(at, Math.Min(c.Width, line.Length - at)).TrimEnd() : "");
                    at += c.Width;
                }
            }
            else fields = Split(line, layout.Delimiter);
            var row = new object[layout.Columns.Count];
            for (int i = 0; i < row.Length; i++)
            {
                string f = i < fields.Count ? fields[i] : "";
                row[i] = f.Trim() == "" ? null : Convert(f, layout.Columns[i].Type, layout);
            }
            return row;
        }

        static object Convert(string f, Type type, Layout layout)
        {
            f = type == typeof(string) ? f : f.Trim();
            if (type == typeof(double)) return double.TryParse(f, NumberStyles.Float | NumberStyles.AllowThousands, Inv, out var d) ? (object)d : null;
            if (type == typeof(decimal)) return decimal.TryParse(f, NumberStyles.Float | NumberStyles.AllowThousands, Inv, out var m) ? (object)m : null;
            if (type == typeof(int)) return int.TryParse(f, NumberStyles.Integer, Inv, out var n) ? (object)n : null;
            if (type == typeof(DateTime)) return Date(f, layout, out var t) ? (object)t : null;
            return f;
        }

        static bool Date(string s, Layout layout, out DateTime date) =>
            layout.DateFormat != null && DateTime.TryParseExact(s.Trim(), NetFormat(layout.DateFormat), Inv, DateTimeStyles.AllowWhiteSpaces, out date)
            || DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out date);

        // VBA's date pattern as .NET's: m is the month (n the minute), as in Jet's FORMAT and schema.ini.
        static string NetFormat(string vba) => Regex.Replace(Regex.Replace(vba, "[mM]+", x => new string('M', x.Length)), "n+", x => new string('m', x.Length));

        static List<string> Split(string line, char delimiter)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (quoted)
                {
                    if (ch != '"') field.Append(ch);
                    else if (i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (ch == '"') quoted = true;
                else if (ch == delimiter) { fields.Add(field.ToString()); field.Clear(); }
                else field.Append(ch);
            }
            fields.Add(field.ToString());
            return fields;
        }

        // The select list's items: commas outside brackets, quotes and parentheses.
        static List<string> SplitTop(string list)
        {
            var items = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false, bracket = false;
            for (int i = 0; i < list.Length; i++)
            {
                char ch = list[i];
                if (quoted) { if (ch == '\'') quoted = false; }
                else if (bracket) { if (ch == ']') bracket = false; }
                else if (ch == '\'') quoted = true;
                else if (ch == '[') bracket = true;
                else if (ch == '(') depth++;
                else if (ch == ')') depth--;
                else if (ch == ',' && depth == 0) { items.Add(list.Substring(start, i - start)); start = i + 1; }
            }
            items.Add(list.Substring(start));
            return items;
        }

        static bool Truth(object v) => v is bool b ? b : v != null && !(v is string) && System.Convert.ToDouble(v) != 0;

        static bool Number(object v) => v is double || v is decimal || v is int;

        static string Text(object v, Layout layout) =>
            v is DateTime d ? d.ToString(layout.DateFormat != null ? NetFormat(layout.DateFormat) : "dd/MM/yyyy", Inv) : System.Convert.ToString(v, Inv);

        // An expression, made into a function of a row.
        class Parser
        {
            readonly List<string> tokens;
            readonly Layout layout;
            int at;

            public Parser(string text, Layout layout)
            {
                tokens = Regex.Matches(text, @"'(?:[^']|'')*'|\[[^\]]*\]|\d+(?:\.\d+)?|\w+|\S").Cast<Match>().Select(t => t.Value).ToList();
                this.layout = layout;
            }

            string Peek => at < tokens.Count ? tokens[at] : "";

            bool Accept(string token)
            {
                if (!Peek.Equals(token, StringComparison.OrdinalIgnoreCase)) return false;
                at++;
                return true;
            }

            void Expect(string token)
            {
                if (!Accept(token)) throw new InvalidOperationException("Syntax error in query expression '" + string.Join(" ", tokens) + "'.");
            }

            public Func<object[], object> Parse()
            {
                var e = Expr();
                if (at < tokens.Count) Expect("");
                return e;
            }

            /// <summary>
            /// Only + and IS [NOT] NULL are operators here. Jet's comparisons, &amp;, AND, OR, NOT
            /// and LIKE are not parsed, so they end in an error. For example, `a = 'x'` stops after
            /// a, and Parse then throws on the leftover tokens.
            /// </summary>
            Func<object[], object> Expr()
            {
                var left = Term();
                while (Accept("+"))
                {
                    var l = left;
                    var r = Term();
                    left = row =>
                    {
                        object a = l(row), b = r(row);
                        if (a == null || b == null) return null;
                        return Number(a) && Number(b) ? (object)(System.Convert.ToDouble(a) + System.Convert.ToDouble(b)) : Text(a, layout) + Text(b, layout);
                    };
                }
                if (Accept("IS"))
                {
                    bool not = Accept("NOT");
                    Expect("NULL");
                    var e = left;
                    left = row => (e(row) == null) != not;
                }
                return left;
            }

            Func<object[], object> Term()
            {
                string t = Peek;
                at++;
                if (t.StartsWith("'")) { string s = t.Substring(1, t.Length - 2).Replace("''", "'"); return _ => s; }
                if (t == "(") { var e = Expr(); Expect(")"); return e; }
                if (t != "" && char.IsDigit(t[0])) { double d = double.Parse(t, Inv); return _ => d; }
                if (t.Equals("NULL", StringComparison.OrdinalIgnoreCase)) return _ => null;
                if (!t.StartsWith("[") && Accept("("))
                {
                    var args = new List<Func<object[], object>>();
                    if (!Accept(")"))
                    {
                        do args.Add(Expr()); while (Accept(","));
                        Expect(")");
                    }
                    return Call(t, args);
                }
                int i = layout.Columns.FindIndex(c => c.Name.Equals(t.Trim('[', ']'), StringComparison.OrdinalIgnoreCase));
                if (i < 0) throw new InvalidOperationException("No value given for one or more required parameters.");
                return row => row[i];
            }

            Func<object[], object> Call(string name, List<Func<object[], object>> args)
            {
                switch (name.ToUpperInvariant())
                {
                    case "LTRIM": return row => args[0](row) is object v ? Text(v, layout).TrimStart(' ') : null;
                    case "RTRIM": return row => args[0](row) is object v ? Text(v, layout).TrimEnd(' ') : null;
                    case "TRIM": return row => args[0](row) is object v ? Text(v, layout).Trim(' ') : null;
                    case "DATE": return _ => DateTime.Today;
                    case "NOW": return _ => DateTime.Now;
                    case "IIF": return row => Truth(args[0](row)) ? args[1](row) : args[2](row);
                    case "FORMAT":
                        return row =>
                        {
                            object v = args[0](row);
                            string f = args.Count > 1 ? Text(args[1](row), layout) : "";
                            if (v == null) return null;
                            if (v is string s) return Date(s, layout, out var d) ? d.ToString(NetFormat(f), Inv) : s;
                            if (v is DateTime t) return t.ToString(NetFormat(f), Inv);
                            // A number's pattern goes to .NET's ToString as written, and a date's
                            // pattern goes through NetFormat only. So VBA's named formats that
                            // Jet's FORMAT knows, such as "Short Date", "Currency" or "Percent",
                            // are not read as names here.
                            return f == "" ? Text(v, layout) : ((IFormattable)v).ToString(f, Inv);
                        };
                    // Jet's expression service also has functions such as LEFT, MID, UCASE and
                    // CSTR; here any name but these seven throws.
                    default: throw new InvalidOperationException("Undefined function '" + name + "' in expression.");
                }
            }
        }
    }
}
