/*
 * Runs raw SQL text against the database named by the "ConString" connection string, opening and
 * disposing a new connection on every call. executeScalar returns the first cell of the result as
 * text, executeNonQuery runs a statement only for its effect, and isPasswordPolicyOn builds on
 * executeScalar to read one settings row. Any exception is rethrown to the caller.
 */
using JALTELIO.Helper;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace JALTELIO.Repository
{
    public class DMLRepository
    {
        /// <summary>
        /// Read when the repository is constructed; if "ConString" is missing from configuration
        /// the indexer returns null and ToString throws, so construction itself fails.
        /// </summary>
        private string constr = System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ToString();

        public String executeScalar(string query)
        {
            String result = string.Empty;
            try
            {
                using (SqlConnection connection = new SqlConnection(constr))
                {
                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        connection.Open();
                        object res = command.ExecuteScalar();
                        // No rows gives null and leaves the empty string. A SQL NULL in the first
                        // cell arrives as DBNull.Value, whose ToString is also empty, so callers
                        // cannot tell "no row" from "NULL".
                        if(res != null)
                            result = res.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        public void executeNonQuery(string query)
        {
            String result = string.Empty;
            try
            {
                using (SqlConnection connection = new SqlConnection(constr))
                {
                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        connection.Open();
                        command.ExecuteNonQuery();
                        connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return;
        }

        public bool isPasswordPolicyOn()
        {
            bool result = false;
            try
            {
                string query = "select count(1) from dbo.settings where id ='ApplyPasswordPolicy' and name='true'";
                // count(1) returns exactly one row, so the text is a number; a count of 1 or more,
                // e.g. "1" for one matching row, turns the policy on, and 0 leaves it off.
                if (Convert.ToInt16(this.executeScalar(query)) > 0)
                    result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
    }
}
