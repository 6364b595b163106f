/*
 * Reads security-question data with static helpers that each open a connection from the inherited
 * constr. getQuestions lists the questions, and getSecurityQuestionForUser maps a login id to the
 * id of the question stored for that user. Failures in either helper are logged through
 * PasswordPolicyLogger and rethrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PasswordPolicyCL;

namespace JALTELIO.Repository
{
    public class PasswordPolicyRepositoryFunction : PasswordPolicyConnection
    {

        /// <summary>
        /// Returns a table with the columns id and question; DISTINCT drops repeated id and
        /// question pairs.
        /// </summary>
        public static DataTable getQuestions()
        {
            DataTable dts = new DataTable();
            try
            {
                string SQL_ = "select distinct id,question from pPasswordSecurityQuestion";
                SQL_ = string.Format(SQL_);
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                    {
                        SqlDataAdapter sda = new SqlDataAdapter();
                        sda.SelectCommand = cmd;
                        sda.Fill(dts);
                    }
                }
            }
            catch (Exception e)
            {
                PasswordPolicyLogger.WriteToLog("getQuestions() " + e.Message);
                throw e;
            }
            return dts;
        }

        /// <summary>
        /// Looks up the user id for the login, then that user's QuestionID. Returns 0 when no row
        /// comes back or QuestionID is NULL, since DBNull's text is empty.
        /// </summary>
        public static int getSecurityQuestionForUser(string userName)
        {
            string results = String.Empty;
            try
            {
                string SQL_ = "select QuestionID from [dbo].[PPasswordSecurityAnswer] where userid=(select [USERID] from [dbo].[PAASSWORDPOLICY] where [LOGINID]=@loginId)";
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                    {
                        // A null login is sent as an empty string, so the command still runs with
                        // a value.
                        cmd.Parameters.Add(new SqlParameter("@loginId", SqlDbType.NVarChar)).Value = userName ?? string.Empty;
                        conn.Open();
                        object value = cmd.ExecuteScalar();
                        if (value != null)
                        {
                            results = value.ToString();
                        }
                    }
                }

                if (!string.IsNullOrEmpty(results))
                {
                    // Convert.ToInt16 throws for ids above 32767; the exception is logged and
                    // rethrown.
                    return Convert.ToInt16(results);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                PasswordPolicyLogger.WriteToLog("getSecurityQuestionForUser() " + ex.Message);
                throw ex;
            }
        }
    }

    
}
