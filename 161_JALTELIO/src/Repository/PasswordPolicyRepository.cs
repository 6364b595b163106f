/*
 * Runs the password-policy database work: login, password change and reset, security questions,
 * lookup of expired users, extension of expiry dates and registration of new users. Each method
 * opens its own SqlConnection from the inherited connection string constr and mostly runs a stored
 * procedure, handing its output parameters back through out arguments. The procedures report
 * failures as text in @Msg, and several methods raise any @Msg containing "ERROR:" as an
 * exception. Most catch blocks write the method name and message through
 * PasswordPolicyLogger.WriteToLog before rethrowing, so the caller still sees the failure.
 * PasswordPolicyHelper supplies MD5 hashes and the policy check, and PasswordPolicySettings
 * supplies configured lengths and day counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using JALTELIO.Models;
using PasswordPolicyCL;

namespace JALTELIO.Repository
{
    public class PasswordPolicyRepository : PasswordPolicyConnection
    {
        /// <summary>
        /// Runs raw SQL text and returns the first column of the first row as a string.
        /// Convert.ToString turns both "no row" (null) and a NULL cell (DBNull) into an empty
        /// string, so callers only need to test for empty. Errors are rethrown without a WriteToLog
        /// call; PasswordPolicyLogger reads its folder through this method, so logging here would
        /// re-enter the logger.
        /// </summary>
        public string executeScalar(string query)
        {
            string results = String.Empty;
            try
            {
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        conn.Open();
                        string count = Convert.ToString(cmd.ExecuteScalar());
                        if (!string.IsNullOrEmpty(count))
                        {
                            results = Convert.ToString(count);
                        }
                        
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return results;
        }

        /// <summary>
        /// Runs raw SQL text without parameters and returns the affected-row count from
        /// ExecuteNonQuery; errors are rethrown without logging.
        /// </summary>
        public int executeNonQuery(string query)
        {
            int results = 0;
            try
            {
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        conn.Open();
                        results = cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                }
            }
            catch(Exception e)
            {
                throw e;
            }
            return results;
        }

        /// <summary>
        /// Asks pr_GetSecurityQuestionOfUser for the user's security question and returns the
        /// procedure's message, page name and question id through out arguments.
        /// </summary>
        public void getUsersSecurityQuestion(string userName,out string Msg, out string PageName,out int questionID)
        {
            try
            {
                string SQL_ = "pr_GetSecurityQuestionOfUser";
                SQL_ = string.Format(SQL_);
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@userId", SqlDbType.NVarChar)).Value = userName;
                        SqlParameter outParam = new SqlParameter("@Msg", SqlDbType.NVarChar,200);
                        outParam.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam);

                        SqlParameter outParam1 = new SqlParameter("@PageName", SqlDbType.NVarChar, 200);
                        outParam1.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam1);

                        SqlParameter outParam2 = new SqlParameter("@questionID", SqlDbType.Int);
                        outParam2.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam2);

                        // The command type is set before execution so SqlClient calls the
                        // procedure with named parameters; the order in which parameters were
                        // added therefore does not matter.
                        cmd.CommandType = CommandType.StoredProcedure;
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        Msg = Convert.ToString(outParam.Value);
                        PageName = Convert.ToString(outParam1.Value);
                        // Convert.ToInt16 narrows the output value, so an id above 32767 throws an
                        // OverflowException, which the catch block logs and rethrows.
                        questionID = Convert.ToInt16(outParam2.Value);
                        conn.Close();
                        // Convert.ToString gives an empty string for a NULL output, so Msg is
                        // never null here. Text containing ERROR: becomes an exception that the
                        // catch block logs.
                        if (Msg.Contains("ERROR:"))
                        {
                            throw new Exception(Msg);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                PasswordPolicyLogger.WriteToLog("getUsersSecurityQuestion() " + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Checks a login through pr_LoginWithPasswordPolicy. The password goes to the procedure
        /// both as typed and as an MD5 hash, along with the client address, whether the password
        /// meets the local policy, and the portal flag. The procedure's message and page name come
        /// back through out arguments.
        /// </summary>
        public void LoginWithPasswordPolicy(LoginViewModel model,string ipAddress,out string Msg, out string PageName,bool isJaltelioPortal)
        {
            try
            {
                string SQL_ = "pr_LoginWithPasswordPolicy";
                SQL_ = string.Format(SQL_);
                // The hash and the policy check are computed before the connection opens, so a
                // failure in the helper is logged without any database call.
                string md5Password = PasswordPolicyHelper.MD5Hash(model.Password);
                bool isFollowPasswordPolicy = PasswordPolicyHelper.CheckPasswordPolicy(model.Password);
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@UserId", SqlDbType.NVarChar)).Value = model.UserName;
                        cmd.Parameters.Add(new SqlParameter("@Password", SqlDbType.NVarChar)).Value = model.Password;
                        cmd.Parameters.Add(new SqlParameter("@Md5", SqlDbType.NVarChar)).Value = md5Password;
                        cmd.Parameters.Add(new SqlParameter("@IpAddress", SqlDbType.NVarChar)).Value = ipAddress;
                        cmd.Parameters.Add(new SqlParameter("@IsFollowsPasswordPolicy", SqlDbType.NVarChar)).Value = isFollowPasswordPolicy;
                        cmd.Parameters.Add(new SqlParameter("@IsJALTELIOPortal", SqlDbType.Bit)).Value = isJaltelioPortal;
                        SqlParameter outParam = new SqlParameter("@Msg", SqlDbType.NVarChar,200);
                        outParam.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam);

                        SqlParameter outParam1 = new SqlParameter("@PageName", SqlDbType.NVarChar, 200);
                        outParam1.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam1);

                        cmd.CommandType = CommandType.StoredProcedure;
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        Msg = Convert.ToString(outParam.Value);
                        PageName = Convert.ToString(outParam1.Value);
                        conn.Close();
                        // Only messages marked ERROR: become exceptions; any other Msg returns
                        // normally together with PageName.
                        if (!(string.IsNullOrEmpty(Msg)) && Msg.Contains("ERROR:"))
                        {  throw new Exception(Msg); }                       
                    }
                }

            }
            catch (Exception e)
            {
                PasswordPolicyLogger.WriteToLog("LoginWithPasswordPolicy() " + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Changes a user's password with pr_PwdPolicy_ChangePassword, passing the current and new
        /// passwords both as typed and as MD5 hashes. The procedure's message, page name, e-mail
        /// address and mail text come back through out arguments.
        /// </summary>
        public void ChangePassword(ChangePasswordModel model,out string Msg, out string PageName, out string EmailID, out string MailMsg)
        {
            try
            {
                bool isFollowPasswordPolicy = PasswordPolicyHelper.CheckPasswordPolicy(model.NewPassword);
                // The policy check runs before any database work. A new password that fails it
                // throws here, and the catch block below logs it like a database error, so the
                // method never completes normally in that case.
                if(!isFollowPasswordPolicy) { throw new Exception("Password does not follows password policy!"); }
                string SQL_ = "pr_PwdPolicy_ChangePassword";
                SQL_ = string.Format(SQL_);
                string md5OldPassword = PasswordPolicyHelper.MD5Hash(model.CurrentPassword);
                string md5NewPassword = PasswordPolicyHelper.MD5Hash(model.NewPassword);
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@userId", SqlDbType.NVarChar)).Value = model.UserName;
                        cmd.Parameters.Add(new SqlParameter("@oldPassword", SqlDbType.NVarChar)).Value = model.CurrentPassword;
                        cmd.Parameters.Add(new SqlParameter("@newPassword", SqlDbType.NVarChar)).Value = model.NewPassword;
                        cmd.Parameters.Add(new SqlParameter("@MD5OldPassord", SqlDbType.NVarChar)).Value = md5OldPassword;
                        cmd.Parameters.Add(new SqlParameter("@MD5NewPassword", SqlDbType.NVarChar)).Value = md5NewPassword;
                        SqlParameter outParam = new SqlParameter("@Msg", SqlDbType.NVarChar,200);
                        outParam.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam);

                        SqlParameter outParam1 = new SqlParameter("@PageName", SqlDbType.NVarChar, 200);
                        outParam1.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam1);

                        SqlParameter outParam2 = new SqlParameter("@EmailID", SqlDbType.NVarChar, 200);
                        outParam2.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam2);

                        SqlParameter outParam3 = new SqlParameter("@MailMsg", SqlDbType.NVarChar, 2000);
                        outParam3.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam3);

                        cmd.CommandType = CommandType.StoredProcedure;
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        Msg = Convert.ToString(outParam.Value);
                        PageName = Convert.ToString(outParam1.Value);
                        EmailID = Convert.ToString(outParam2.Value);
                        MailMsg = Convert.ToString(outParam3.Value);
                        conn.Close();
                        if (!(string.IsNullOrEmpty(Msg)) && Msg.Contains("ERROR:"))
                        { throw new Exception(Msg); }
                    }
                }

            }
            catch (Exception e)
            {
                PasswordPolicyLogger.WriteToLog("ChangePassword() " + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Stores a security question and answer for the user through pr_SetSecurityQuestionAnswer
        /// and returns the procedure's message and page name; an ERROR: message is thrown, logged
        /// and rethrown.
        /// </summary>
        public void SetSecurityQuestionAnswer(AddSecurityQuestionAnswerModel model, out string Msg, out string PageName)
        {
            try
            {
                string SQL_ = "pr_SetSecurityQuestionAnswer";
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@userId", SqlDbType.NVarChar)).Value = model.UserName;
                        cmd.Parameters.Add(new SqlParameter("@questionId", SqlDbType.NVarChar)).Value = model.QuestionId;
                        cmd.Parameters.Add(new SqlParameter("@answer", SqlDbType.NVarChar)).Value = model.Answer;
                        SqlParameter outParam = new SqlParameter("@Msg", SqlDbType.NVarChar,200);
                        outParam.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam);
                        SqlParameter outParam1 = new SqlParameter("@PageName", SqlDbType.NVarChar, 200);
                        outParam1.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam1);
                        cmd.CommandType = CommandType.StoredProcedure;
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        Msg = Convert.ToString(outParam.Value);
                        PageName = Convert.ToString(outParam1.Value);
                        conn.Close();
                        if(!(string.IsNullOrEmpty(Msg)) && Msg.Contains("ERROR:"))
                        { throw new Exception(Msg); }

                    }
                }

            }
            catch(Exception e)
            {
                PasswordPolicyLogger.WriteToLog("SetSecurityQuestionAnswer() " + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Same flow as SetSecurityQuestionAnswer, but against pr_EditSecurityQuestionAnswer and
        /// with the question id sent as Int.
        /// </summary>
        public void EditSecurityQuestionAnswer(EditSecurityQuestionAnswerModel model, out string Msg, out string PageName)
        {
            try
            {
                string SQL_ = "pr_EditSecurityQuestionAnswer";
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@userId", SqlDbType.NVarChar)).Value = model.UserName;
                        cmd.Parameters.Add(new SqlParameter("@questionId", SqlDbType.Int)).Value = model.QuestionId;
                        cmd.Parameters.Add(new SqlParameter("@answer", SqlDbType.NVarChar)).Value = model.Answer;
                        SqlParameter outParam = new SqlParameter("@Msg", SqlDbType.NVarChar,200);
                        outParam.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam);
                        SqlParameter outParam1 = new SqlParameter("@PageName", SqlDbType.NVarChar, 200);
                        outParam1.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam1);
                        cmd.CommandType = CommandType.StoredProcedure;
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        Msg = Convert.ToString(outParam.Value);
                        PageName = Convert.ToString(outParam1.Value);
                        conn.Close();
                        if (!(string.IsNullOrEmpty(Msg)) && Msg.Contains("ERROR:"))
                        { throw new Exception(Msg); }
                    }
                }

            }
            catch (Exception e)
            {
                PasswordPolicyLogger.WriteToLog("EditSecurityQuestionAnswer() " + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Resets a forgotten password. A temporary password is generated at the length configured
        /// in settings. pr_ForgotPassword then receives the user, the chosen question and answer,
        /// the client address, and the new password in plain and MD5 form. Message, page name,
        /// e-mail address and mail text come back through out arguments.
        /// </summary>
        public void ForgotPassword(ForgotPasswordModel model, out string Msg, out string PageName, out string EmailID, out string MailMsg)
        {
           
            try
            {
                // If the length setting cannot be read, PasswordPolicySettings logs and throws
                // before any password is generated, and this method's catch logs the same failure
                // again.
                string plainPassword = PasswordPolicyHelper.GeneratePassword(PasswordPolicySettings.getTemperoryPasswordLength());
                string newPassword = PasswordPolicyHelper.MD5Hash(plainPassword);
                string SQL_ = "pr_ForgotPassword";
                SQL_ = string.Format(SQL_);
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@userId", SqlDbType.NVarChar)).Value = model.UserName;
                        cmd.Parameters.Add(new SqlParameter("@QuestionID", SqlDbType.NVarChar)).Value = model.QuestionId;
                        cmd.Parameters.Add(new SqlParameter("@SecurityAnswer", SqlDbType.NVarChar)).Value = model.SecurityAnswer;
                        cmd.Parameters.Add(new SqlParameter("@IpAddress", SqlDbType.NVarChar)).Value = model.IpAddress;
                        cmd.Parameters.Add(new SqlParameter("@newPassword", SqlDbType.NVarChar)).Value = plainPassword;
                        cmd.Parameters.Add(new SqlParameter("@MD5NewPassword", SqlDbType.NVarChar)).Value = newPassword;
                        SqlParameter outParam = new SqlParameter("@Msg", SqlDbType.NVarChar,200);
                        outParam.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam);

                        SqlParameter outParam1 = new SqlParameter("@PageName", SqlDbType.NVarChar, 200);
                        outParam1.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam1);

                        SqlParameter outParam2 = new SqlParameter("@EmailID", SqlDbType.NVarChar, 200);
                        outParam2.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam2);

                        SqlParameter outParam3 = new SqlParameter("@MailMsg", SqlDbType.NVarChar, 2000);
                        outParam3.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam3);

                        cmd.CommandType = CommandType.StoredProcedure;
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        Msg = Convert.ToString(outParam.Value);
                        PageName = Convert.ToString(outParam1.Value);
                        EmailID = Convert.ToString(outParam2.Value);
                        MailMsg = Convert.ToString(outParam3.Value);
                        conn.Close();
                        if (!(string.IsNullOrEmpty(Msg)) && Msg.Contains("ERROR:"))
                        { throw new Exception(Msg); }
                    }
                }

            }
            catch (Exception e)
            {
                PasswordPolicyLogger.WriteToLog("ForgotPassword() " + e.Message);
                throw e;
            }
        }

        public DataTable getExpiredUserDetails(out string Msg)
        {
            DataTable dts = new DataTable();
            try
            {
                string SQL_ = "pr_GetExpiredUserDetails";
                SQL_ = string.Format(SQL_);
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                    {                       
                        cmd.CommandType = CommandType.StoredProcedure;
                        SqlParameter outParam = new SqlParameter("@Msg", SqlDbType.NVarChar,200);
                        outParam.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam);
                        // SqlDataAdapter.Fill opens and closes the connection itself, so no
                        // explicit Open is needed.
                        SqlDataAdapter sda = new SqlDataAdapter();
                        sda.SelectCommand = cmd;
                        sda.Fill(dts);
                        // Output parameter values are only set once the result set has been fully
                        // read, so @Msg must be read after Fill.
                        Msg = Convert.ToString(outParam.Value);
                    }
                }
            }
            catch(Exception e)
            {
                PasswordPolicyLogger.WriteToLog("getExpiredUserDetails() " + e.Message);
                throw e;
            }
            return dts;
        }

        /// <summary>
        /// Moves the expiry date of the listed users forward by the configured temporary-expiry day
        /// count. Only users whose expiry date is non-null and has already passed are changed.
        /// Missing input or a missing day setting returns a status sentence rather than throwing.
        /// </summary>
        public string ExtendExpiryDateOfUsers(string UserIds)
        {
            try
            {
                if (!(string.IsNullOrEmpty(UserIds)))
                {
                    List<string> users = new List<string>();
                    users = UserIds.Split(',').ToList();
                    string ids = string.Empty;
                    List<SqlParameter> idParams = new List<SqlParameter>();
                    // Each comma-separated id gets its own parameter, so "u1,u2,u3" builds
                    // "@id0,@id1,@id2" for the IN clause, and the ids themselves never enter the
                    // SQL text. Empty pieces, such as one left by a trailing comma, become
                    // empty-string parameters.
                    foreach (var user in users)
                    {
                        string paramName = "@id" + idParams.Count;
                        ids = ids + paramName + ",";
                        idParams.Add(new SqlParameter(paramName, SqlDbType.NVarChar) { Value = user });
                    }
                    ids = ids.TrimEnd(',');
                    int days = PasswordPolicySettings.getTemperoryPasswordExpiredDays();
                    // A day count of zero or less skips the update and returns a message; a
                    // missing setting row throws inside PasswordPolicySettings instead.
                    if (days > 0)
                    {
                        string SQL_ = "UPDATE [PAASSWORDPOLICY] SET EXPIRYDATE=DATEADD(DAY,{0},GETDATE()) WHERE EXPIRYDATE IS NOT NULL AND EXPIRYDATE<=GETDATE() AND USERID IN({1})";
                        // Only the integer day count and the generated parameter names are
                        // formatted into the text. With 30 days, the new expiry is GETDATE() plus
                        // 30 days, counted from now and not from the old expiry date.
                        SQL_ = string.Format(SQL_, days, ids);
                        using (SqlConnection conn = new SqlConnection(constr))
                        {
                            using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                            {
                                cmd.Parameters.AddRange(idParams.ToArray());
                                conn.Open();
                                cmd.ExecuteNonQuery();
                                conn.Close();
                            }
                        }
                        // This message reports the day count whether or not any row matched, since
                        // the affected-row count is not checked.
                        return string.Format("Password Expiry Date is extended by {0} days for selected users.", days);
                    }
                    else
                    {
                        return "Sorry Extend Expiry Days are not set in settings";
                    }
                }
                else
                {
                    return "Please provide users.";
                }
            }
            catch(Exception e)
            {
                PasswordPolicyLogger.WriteToLog("ExtendExpiredDateOfExpiredUsers " + e.Message);
                // The bare throw keeps the original stack trace of the exception.
                throw;
            }
        }

        /// <summary>
        /// Registers a user through pr_AddNewUser, sending the password as given and as an MD5
        /// hash, and returns the procedure's message and mail text; an ERROR: message is thrown,
        /// logged and rethrown.
        /// </summary>
        public void AddNewUserInPasswordPolicy(string UserID, string UserName, string FullName,string Password,out string Msg,out string MailMsg)
        {
            try
            {
                string SQL_ = "pr_AddNewUser";
                string MD5Password = PasswordPolicyHelper.MD5Hash(Password);
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(SQL_, conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@UserID", SqlDbType.NVarChar)).Value = UserID;
                        cmd.Parameters.Add(new SqlParameter("@UserName", SqlDbType.NVarChar)).Value = UserName;
                        cmd.Parameters.Add(new SqlParameter("@FullName", SqlDbType.NVarChar)).Value = FullName;
                        cmd.Parameters.Add(new SqlParameter("@Password", SqlDbType.NVarChar)).Value = Password;
                        cmd.Parameters.Add(new SqlParameter("@MD5Password", SqlDbType.NVarChar)).Value = MD5Password;
                        SqlParameter outParam = new SqlParameter("@Msg", SqlDbType.NVarChar,200);
                        outParam.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam);
                        SqlParameter outParam1 = new SqlParameter("@MailMsg", SqlDbType.NVarChar, 2000);
                        outParam1.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(outParam1);
                        cmd.CommandType = CommandType.StoredProcedure;
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        Msg = Convert.ToString(outParam.Value);
                        MailMsg = Convert.ToString(outParam1.Value);
                        conn.Close();
                        if (!(string.IsNullOrEmpty(Msg)) && Msg.Contains("ERROR:"))
                        { throw new Exception(Msg); }

                    }
                }

            }
            catch (Exception e)
            {
                PasswordPolicyLogger.WriteToLog("AddNewUserInPasswordPolicy() " + e.Message);
                throw e;
            }
        }
    }
}
