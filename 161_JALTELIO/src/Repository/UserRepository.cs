/*
 * Writes one row to SelsalixAuditLog per call, taking the user id, IP address and session id from
 * SessionManager and the screen, description, record id and before and after values from the
 * caller. Each call opens its own connection and closes it when the using blocks end, so calls
 * share no database state.
 */
using JALTELIO.Helper;
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace JALTELIO.Repository
{
    /// <summary>The signed-in user's audit trail (SelsalixAuditLog).</summary>
    public class UserRepository
    {
        /// <summary>
        /// Read when the repository is constructed; if no ConString entry exists, the indexer
        /// returns null and ToString throws, so construction fails.
        /// </summary>
        private string constr = ConfigurationManager.ConnectionStrings["ConString"].ToString();

        /// <summary>Writes one audit row: the screen (control), what was done, and the record and its values before and after where given.</summary>
        public void setAuditLog(string controlName, string changeDescription, string masterId = null, string operationType = null, string beforeValue = null, string afterValue = null)
        {
            // ChangeDateTime is filled by the database server's getdate(), not by the web server's
            // clock.
            using (SqlConnection con = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand("insert into SelsalixAuditLog (UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress, SessionId) " +
                "values (@UserId, @MasterId, getdate(), @ControlName, @ChangeDescription, @OperationType, @BeforeValue, @AfterValue, @IpAddress, @SessionId)", con))
            {
                // The cast to object lets ?? fall back to DBNull.Value, because a parameter left
                // as a C# null is not sent as SQL NULL.
                cmd.Parameters.AddWithValue("@UserId", (object)SessionManager.ID ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@MasterId", (object)masterId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@ControlName", (object)controlName ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@ChangeDescription", (object)changeDescription ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@OperationType", (object)operationType ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@BeforeValue", (object)beforeValue ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@AfterValue", (object)afterValue ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@IpAddress", (object)SessionManager.IpAddress ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@SessionId", SessionManager.CurrentUserSessionId);
                // The connection opens only after every parameter is bound, and it is closed on
                // leaving the using blocks even if the insert throws.
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
