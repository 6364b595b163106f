using System.Data.Odbc;

/// <summary>
/// Written from its callers (271's EditFavorites): runs a statement that adds or removes a favourite report's menu
/// tile or its access right (ControlMaster, ControlAccessRights).
/// </summary>
public partial class Favourite
{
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
