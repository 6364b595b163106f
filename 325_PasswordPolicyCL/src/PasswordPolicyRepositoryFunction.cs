/*
 * Lists the security questions through a static call; DISTINCT collapses rows whose id and
 * question both repeat.
 */
using System.Data;
using System.Data.SqlClient;

namespace PasswordPolicyCL
{
    public class PasswordPolicyRepositoryFunction : PasswordPolicyConnection
    {
        /// <summary>The security questions (id, question) a user picks from.</summary>
        public static DataTable getQuestions()
        {
            // Static calls run no constructor, so an empty constr leads to building and discarding
            // a PasswordPolicyConnection before constr is read.
            if (string.IsNullOrEmpty(constr))
            {
                new PasswordPolicyConnection();
            }
            DataTable dts = new DataTable();
            using (SqlConnection conn = new SqlConnection(constr))
            using (SqlDataAdapter sda = new SqlDataAdapter("select distinct id,question from pPasswordSecurityQuestion", conn))
            {
                sda.Fill(dts);
            }
            return dts;
        }
    }
}
