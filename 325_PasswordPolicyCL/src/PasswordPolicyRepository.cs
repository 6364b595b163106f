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
