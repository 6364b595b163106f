using System;
using System.Data.Odbc;

/// <summary>
/// Written from its callers: AddFavouriteReport (277's, and 020's and 169's copies) takes the id of the next favourite
/// report, one more than the largest FavouriteReport.Id, 15 digits with leading zeros; 271's EditFavorites runs through
/// AddFavourite a statement that adds or removes a favourite report's menu tile or its access right (ControlMaster,
/// ControlAccessRights).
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

    public void AddFavourite(string connectionString, string sql)
    {
        using (OdbcConnection conn = new OdbcConnection(connectionString))
        using (OdbcCommand cmd = new OdbcCommand(sql, conn))
        {
            conn.Open();
            cmd.ExecuteNonQuery();
        }
    }
}
