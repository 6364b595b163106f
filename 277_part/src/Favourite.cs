using System;
using System.Data.Odbc;

/// <summary>
/// Written from its callers (AddFavouriteReport: 277's, and 020's and 169's copies): the id of the next favourite
/// report, one more than the largest FavouriteReport.Id, 15 digits with leading zeros.
/// </summary>
public class Favourite
{
    public string GetId(string connectionString)
    {
        using (OdbcConnection conn = new OdbcConnection(connectionString))
        using (OdbcCommand cmd = new OdbcCommand("select isnull(max(cast(Id as bigint)), 0) + 1 from FavouriteReport", conn))
        {
            conn.Open();
            return Convert.ToInt64(cmd.ExecuteScalar()).ToString().PadLeft(15, '0');
        }
    }
}
