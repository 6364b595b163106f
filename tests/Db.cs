using System;
using Microsoft.Data.SqlClient;

// The tests' one way into the database stand-in (127.0.0.1:$SQL_PORT): each test class names its own short helper
// (Sql, Run …) and hands on to these. Values go as parameters: by position (@p0, @p1 …) or by name.
static class Db
{
    static object Scalar(string sql, Action<SqlParameterCollection> bind)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        bind(cmd.Parameters);
        return cmd.ExecuteScalar();
    }

    // The password "pw" as UserMaster keeps it (its MD5 text), for the users that the tests write and log in as.
    public const string Pw = "8fe4c11451281c094a6578e6ddbf5eed";

    public static object Positional(string sql, object[] values) =>
        Scalar(sql, p => { for (int i = 0; i < values.Length; i++) p.AddWithValue("@p" + i, values[i]); });

    public static object Named(string sql, (string Name, object Value)[] values) =>
        Scalar(sql, p => { foreach (var (name, value) in values) p.AddWithValue(name, value); });
}
