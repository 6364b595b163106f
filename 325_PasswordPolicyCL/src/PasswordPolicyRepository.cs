/*
 * Wraps the password policy's stored procedures and a few plain queries, each run on a new
 * SqlConnection built from the inherited constr. Most public methods pack their inputs into
 * SqlParameters and pass them to Execute, which adds the @Msg and @PageName outputs and copies
 * them back through the ref arguments. Where a password is generated, Scalar first reads its
 * length from PPASSWORDPOLICYSETTINGS and PasswordPolicyHelper builds it. Both the plain text and
 * its MD5 then go to the procedure, whose @EmailID and @MailMsg outputs describe the mail to send.
 * Nothing is kept between calls except the shared constr.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PasswordPolicyCL.Models;

namespace PasswordPolicyCL
{
    /// <summary>
    /// The password policy's procedures (database of the PasswordPolicyDbConnStrNameKey setting). Each
    /// hands back the procedure's message and the page to go on to; isJaltelioPortal tells which site asks.
    /// </summary>
    public class PasswordPolicyRepository : PasswordPolicyConnection
    {
        public void getUsersSecurityQuestion(string userName, bool isJaltelioPortal, ref string Msg, ref string PageName, ref int questionID)
        {
            SqlParameter question = new SqlParameter("@questionID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            Execute("pr_GetSecurityQuestionOfUser", ref Msg, ref PageName,
                new SqlParameter("@userId", SqlDbType.NVarChar) { Value = userName }, question);
            questionID = question.Value == DBNull.Value ? 0 : Convert.ToInt32(question.Value);
        }

        /// <summary>
        /// The question id travels as text here, so 3 is sent as "3", while
        /// EditSecurityQuestionAnswer sends it as an Int.
        /// </summary>
        public void SetSecurityQuestionAnswer(AddSecurityQuestionAnswerModel model, bool isJaltelioPortal, ref string Msg, ref string PageName)
        {
            Execute("pr_SetSecurityQuestionAnswer", ref Msg, ref PageName,
                new SqlParameter("@userId", SqlDbType.NVarChar) { Value = model.UserName },
                new SqlParameter("@questionId", SqlDbType.NVarChar) { Value = model.QuestionId.ToString() },
                new SqlParameter("@answer", SqlDbType.NVarChar) { Value = model.Answer });
        }

        public void EditSecurityQuestionAnswer(EditSecurityQuestionAnswerModel model, bool isJaltelioPortal, ref string Msg, ref string PageName)
        {
            Execute("pr_EditSecurityQuestionAnswer", ref Msg, ref PageName,
                new SqlParameter("@userId", SqlDbType.NVarChar) { Value = model.UserName },
                new SqlParameter("@questionId", SqlDbType.Int) { Value = model.QuestionId },
                new SqlParameter("@answer", SqlDbType.NVarChar) { Value = model.Answer });
        }

        /// <summary>
        /// A right answer to the user's security question sets a temporary password (one that follows the policy,
        /// of the AutoPasswordLength_&lt;8_CHAR setting's length); EmailID and MailMsg are the mail that tells it.
        /// </summary>
        public void ForgotPassword(ForgotPasswordModel model, bool isJaltelioPortal, ref string Msg, ref string PageName, ref string EmailID, ref string MailMsg)
        {
            // The setting is only a request. Its value, '0' when it is NULL, or a null result when
            // the key has no row, is turned into a number by Convert.ToInt32 (null gives 0).
            // GeneratePassword then raises it to MinLength and to the sum of the per-kind counts,
            // and caps it at MaxLength. With 0, MinLength 8, counts summing to 4 and MaxLength 16,
            // the password has 8 characters.
            string plainPassword = PasswordPolicyHelper.GeneratePassword(Convert.ToInt32(Scalar("SELECT ISNULL(VALUE,'0') FROM PPASSWORDPOLICYSETTINGS WHERE KEYNAME='AutoPasswordLength_<8_CHAR'")));
            // NVarChar outputs need a size; a longer value comes back cut to 200 or 2000
            // characters.
            SqlParameter email = new SqlParameter("@EmailID", SqlDbType.NVarChar, 200) { Direction = ParameterDirection.Output };
            SqlParameter mail = new SqlParameter("@MailMsg", SqlDbType.NVarChar, 2000) { Direction = ParameterDirection.Output };
            // A null user name or answer is sent as an empty string and a null IP address as
            // DBNull. No comparison of the answer happens here; it goes to pr_ForgotPassword
            // together with the new password.
            Execute("pr_ForgotPassword", ref Msg, ref PageName,
                new SqlParameter("@userId", SqlDbType.NVarChar) { Value = model.UserName ?? string.Empty },
                new SqlParameter("@QuestionID", SqlDbType.NVarChar) { Value = model.QuestionId.ToString() },
                new SqlParameter("@SecurityAnswer", SqlDbType.NVarChar) { Value = model.SecurityAnswer ?? string.Empty },
                new SqlParameter("@IpAddress", SqlDbType.NVarChar) { Value = (object)model.IpAddress ?? DBNull.Value },
                new SqlParameter("@newPassword", SqlDbType.NVarChar) { Value = plainPassword },
                new SqlParameter("@MD5NewPassword", SqlDbType.NVarChar) { Value = PasswordPolicyHelper.MD5Hash(plainPassword) },
                email, mail);
            // Read only after Execute has run the procedure; Convert.ToString turns a DBNull
            // output into an empty string.
            EmailID = Convert.ToString(email.Value);
            MailMsg = Convert.ToString(mail.Value);
        }

        /// <summary>A user's change of password under the policy (241's Settings), through pr_PwdPolicy_ChangePassword as the
        /// portal's; EmailID and MailMsg are the mail that tells it.</summary>
        public void ChangePassword(ChangePasswordModel model, bool isJaltelioPortal, ref string Msg, ref string PageName, ref string EmailID, ref string MailMsg)
        {
            SqlParameter email = new SqlParameter("@EmailID", SqlDbType.NVarChar, 200) { Direction = ParameterDirection.Output };
            SqlParameter mail = new SqlParameter("@MailMsg", SqlDbType.NVarChar, 2000) { Direction = ParameterDirection.Output };
            // MD5Hash maps null to the hash of an empty string, so a null password sends the same
            // pair (empty text and its hash) as an empty one.
            Execute("pr_PwdPolicy_ChangePassword", ref Msg, ref PageName,
                new SqlParameter("@userId", SqlDbType.NVarChar) { Value = model.UserName ?? string.Empty },
                new SqlParameter("@oldPassword", SqlDbType.NVarChar) { Value = model.CurrentPassword ?? string.Empty },
                new SqlParameter("@newPassword", SqlDbType.NVarChar) { Value = model.NewPassword ?? string.Empty },
                new SqlParameter("@MD5OldPassord", SqlDbType.NVarChar) { Value = PasswordPolicyHelper.MD5Hash(model.CurrentPassword) },
                new SqlParameter("@MD5NewPassword", SqlDbType.NVarChar) { Value = PasswordPolicyHelper.MD5Hash(model.NewPassword) },
                email, mail);
            EmailID = Convert.ToString(email.Value);
            MailMsg = Convert.ToString(mail.Value);
        }

        /// <summary>
        /// An administrator's reset (271's AdminPasswordReset): a temporary password (one that follows the policy, of the
        /// AutoPasswordLength_&lt;8_CHAR setting's length) for the login; EmailID and MailMsg are the mail that tells it.
        /// </summary>
        public void ResetPassowrd(ResetuserPassowrd model, bool isJaltelioPortal, ref string Msg, ref string PageName, ref string EmailID, ref string MailMsg)
        {
            // Same length rule as in ForgotPassword; here the procedure gets the fresh password
            // with no current password or answer to check.
            string plainPassword = PasswordPolicyHelper.GeneratePassword(Convert.ToInt32(Scalar("SELECT ISNULL(VALUE,'0') FROM PPASSWORDPOLICYSETTINGS WHERE KEYNAME='AutoPasswordLength_<8_CHAR'")));
            SqlParameter email = new SqlParameter("@EmailID", SqlDbType.NVarChar, 200) { Direction = ParameterDirection.Output };
            SqlParameter mail = new SqlParameter("@MailMsg", SqlDbType.NVarChar, 2000) { Direction = ParameterDirection.Output };
            Execute("pr_AdminResetPassword", ref Msg, ref PageName,
                new SqlParameter("@userId", SqlDbType.NVarChar) { Value = model.UserName ?? string.Empty },
                new SqlParameter("@IpAddress", SqlDbType.NVarChar) { Value = (object)model.IpAddress ?? DBNull.Value },
                new SqlParameter("@isHoleModuleReset", SqlDbType.Bit) { Value = model.isHoleModuleReset },
                new SqlParameter("@newPassword", SqlDbType.NVarChar) { Value = plainPassword },
                new SqlParameter("@MD5NewPassword", SqlDbType.NVarChar) { Value = PasswordPolicyHelper.MD5Hash(plainPassword) },
                email, mail);
            EmailID = Convert.ToString(email.Value);
            MailMsg = Convert.ToString(mail.Value);
        }

        /// <summary>Puts a user (UserID, the login UserName) under the policy with Password as a temporary one; MailMsg tells it.</summary>
        public void AddNewUserInPasswordPolicy(string UserID, bool isJaltelioPortal, string UserName, string FullName, string Password, ref string Msg, ref string MailMsg)
        {
            // pr_AddNewUser returns @Msg and @MailMsg but no @PageName, so this call builds its
            // own command instead of going through Execute.
            SqlParameter msg = new SqlParameter("@Msg", SqlDbType.NVarChar, 200) { Direction = ParameterDirection.Output };
            SqlParameter mail = new SqlParameter("@MailMsg", SqlDbType.NVarChar, 2000) { Direction = ParameterDirection.Output };
            using (SqlConnection conn = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand("pr_AddNewUser", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@UserID", SqlDbType.NVarChar) { Value = UserID });
                cmd.Parameters.Add(new SqlParameter("@UserName", SqlDbType.NVarChar) { Value = UserName });
                cmd.Parameters.Add(new SqlParameter("@FullName", SqlDbType.NVarChar) { Value = FullName });
                cmd.Parameters.Add(new SqlParameter("@Password", SqlDbType.NVarChar) { Value = Password });
                // The caller's plain password and its MD5 both go in, as the generated passwords
                // do in the other methods.
                cmd.Parameters.Add(new SqlParameter("@MD5Password", SqlDbType.NVarChar) { Value = PasswordPolicyHelper.MD5Hash(Password) });
                cmd.Parameters.Add(msg);
                cmd.Parameters.Add(mail);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            // Outputs are read after the using blocks have closed the connection; the parameter
            // objects keep their values.
            Msg = Convert.ToString(msg.Value);
            MailMsg = Convert.ToString(mail.Value);
        }

        /// <summary>The policy's settings (KeyName, Value), as the password policy settings page lists and edits them.</summary>
        public DataTable getPasswordPolicySettingFromDB()
        {
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection(constr))
            using (SqlDataAdapter sda = new SqlDataAdapter("SELECT KeyName, Value FROM PPASSWORDPOLICYSETTINGS ORDER BY KeyName", conn))
            {
                // Fill opens and closes the connection itself, so there is no Open call here.
                sda.Fill(dt);
            }
            return dt;
        }

        /// <summary>Runs a statement on the policy's database: the rows it changed.</summary>
        public int executeNonQuery(string query)
        {
            using (SqlConnection conn = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                conn.Open();
                // This is the count ExecuteNonQuery reports, which is -1 for statements other than
                // INSERT, UPDATE and DELETE.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Runs a statement on the policy's database: its first value as text, empty where there is none (as 161's repository).</summary>
        public string executeScalar(string query)
        {
            // Convert.ToString turns both a missing row (null) and a SQL NULL (DBNull) into an
            // empty string.
            return Convert.ToString(Scalar(query));
        }

        /// <summary>
        /// Returns ExecuteScalar's raw object: the first column of the first row, null when there
        /// is no row, DBNull for a NULL value.
        /// </summary>
        private static object Scalar(string query)
        {
            using (SqlConnection conn = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        private static void Execute(string procedure, ref string Msg, ref string PageName, params SqlParameter[] parameters)
        {
            // Each of the two outputs holds at most 200 characters.
            SqlParameter msg = new SqlParameter("@Msg", SqlDbType.NVarChar, 200) { Direction = ParameterDirection.Output };
            SqlParameter page = new SqlParameter("@PageName", SqlDbType.NVarChar, 200) { Direction = ParameterDirection.Output };
            using (SqlConnection conn = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand(procedure, conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                cmd.Parameters.Add(msg);
                cmd.Parameters.Add(page);
                // A new connection per call, closed by the using blocks even when the procedure
                // throws; an exception leaves Msg and PageName unchanged because they are assigned
                // after this point.
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            // An output the procedure leaves unset comes back as DBNull and becomes an empty
            // string.
            Msg = Convert.ToString(msg.Value);
            PageName = Convert.ToString(page.Value);
        }
    }
}
