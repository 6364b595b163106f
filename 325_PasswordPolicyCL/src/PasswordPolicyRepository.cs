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
        /// Adds a user that was just made in USERMASTER to the password policy (pr_AddNewUser, with the password and
        /// its MD5 hash): Msg is the procedure's message, MailMsg the registration mail's text for the user.
        /// </summary>
        public void AddNewUserInPasswordPolicy(string UserID, bool isJaltelioPortal, string UserName, string FullName, string Password, ref string Msg, ref string MailMsg)
        {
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
                cmd.Parameters.Add(new SqlParameter("@MD5Password", SqlDbType.NVarChar) { Value = PasswordPolicyHelper.MD5Hash(Password) });
                cmd.Parameters.Add(msg);
                cmd.Parameters.Add(mail);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            Msg = Convert.ToString(msg.Value);
            MailMsg = Convert.ToString(mail.Value);
        }

        private static void Execute(string procedure, ref string Msg, ref string PageName, params SqlParameter[] parameters)
        {
            SqlParameter msg = new SqlParameter("@Msg", SqlDbType.NVarChar, 200) { Direction = ParameterDirection.Output };
            SqlParameter page = new SqlParameter("@PageName", SqlDbType.NVarChar, 200) { Direction = ParameterDirection.Output };
            using (SqlConnection conn = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand(procedure, conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                cmd.Parameters.Add(msg);
                cmd.Parameters.Add(page);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            Msg = Convert.ToString(msg.Value);
            PageName = Convert.ToString(page.Value);
        }
    }
}
