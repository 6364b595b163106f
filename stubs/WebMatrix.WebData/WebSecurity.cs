// Stand-in for WebMatrix.WebData (not served), the sign-in library of SimpleMembership: WebSecurity's
// InitializeDatabaseConnection, the one member the program calls. It checks that the program's own user
// table is there (the connection string by name, the table and its id and name columns) and, when asked to,
// makes that table where the database lacks it.
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace WebMatrix.WebData
{
    public static class WebSecurity
    {
        public static bool Initialized { get; private set; }

        public static void InitializeDatabaseConnection(string connectionStringName, string userTableName, string userIdColumn, string userNameColumn, bool autoCreateTables)
        {
            var setting = ConfigurationManager.ConnectionStrings[connectionStringName]
                ?? throw new InvalidOperationException("No connection string named '" + connectionStringName + "'.");
            using (var connection = new SqlConnection(setting.ConnectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @table";
                command.Parameters.AddWithValue("@table", userTableName);
                if (Convert.ToInt32(command.ExecuteScalar()) == 0)
                {
                    if (!autoCreateTables) throw new InvalidOperationException("The user table '" + userTableName + "' does not exist.");
                    command.Parameters.Clear();
                    command.CommandText = string.Format("CREATE TABLE [{0}] ([{1}] INT IDENTITY(1,1) PRIMARY KEY, [{2}] NVARCHAR(56) NOT NULL UNIQUE)", userTableName, userIdColumn, userNameColumn);
                    command.ExecuteNonQuery();
                }
            }
            Initialized = true;
        }
    }
}
