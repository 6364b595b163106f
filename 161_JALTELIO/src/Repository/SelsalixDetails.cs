/*
 * Sends e-mail through System.Web.Mail using settings read one at a time from dbo.Settings.
 * SendMail first checks the MAILREPORTS flag. It then reads the sender, SMTP credentials, port and
 * server through getSettings, each as a separate query on a new connection. Mail failures are
 * logged and reported as false instead of thrown, and every call writes a result line to the
 * password-policy log.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using PasswordPolicyCL;

namespace JALTELIO.Repository
{
    public class SelsalixDetails: SelsalixConnectionString
    {
        /// <summary>
        /// Returns the Name column of the Settings row with the given id, or an empty string when
        /// the row is missing or Name is NULL; a null id is sent as an empty string.
        /// </summary>
        public string getSettings(string id)
        {
            string results = string.Empty;
            string query = "select Name from dbo.Settings where id=@id";
            try
            {
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@id", SqlDbType.NVarChar)).Value = id ?? string.Empty;
                        conn.Open();
                        object count = cmd.ExecuteScalar();
                        if (count != null) { results = count.ToString(); }
                    }                  
                }
            }
            catch(Exception e)
            {
                PasswordPolicyLogger.WriteToLog("getSettings() " + e.Message);
                throw e;
            }
            return results;
        }

        public bool SendMail(MailDetails mailDetails)
        {
            bool IsMailSent = false;
            string AuthenticateRequired = "";
            string SMTPPort = "";
            string SMTPUserName = "";
            string SMTPPassword = "";
            try
            {
                string canSendMail = getSettings("MAILREPORTS");
                // Mail goes out only when the flag reads TRUE in any letter case; otherwise the
                // method returns false without touching SMTP.
                if (!string.IsNullOrEmpty(canSendMail) && canSendMail.ToUpper().Equals("TRUE"))
                {
                    System.Web.Mail.MailMessage smail = new System.Web.Mail.MailMessage();
                    smail.From = getSettings("MAILFROM");
                    smail.To = mailDetails.ToEmailID;
                    smail.Subject = mailDetails.Subject;
                    smail.Body = mailDetails.MessageBody;
                    smail.BodyEncoding = System.Text.Encoding.ASCII;
                    smail.BodyFormat = System.Web.Mail.MailFormat.Html;
                    smail.Priority = System.Web.Mail.MailPriority.Normal;
                    AuthenticateRequired = getSettings("SMTPAUTHENTICATE");
                    SMTPUserName = getSettings("SMTPUSERNAME");
                    SMTPPassword = getSettings("SMTPPASSWORD");
                    SMTPPort = getSettings("SMTPPORTNO");

                    // Credentials and port are attached as CDO configuration fields only when both
                    // user name and password are non-empty, so without them the port setting is
                    // not applied either.
                    if (SMTPUserName != "" && SMTPPassword != "")
                    {
                        smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", AuthenticateRequired);
                        smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", SMTPUserName);
                        smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", SMTPPassword);
                        smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", SMTPPort);
                    }
                    // SmtpMail.SmtpServer is a static property, so the server set here applies to
                    // every sender in the process.
                    System.Web.Mail.SmtpMail.SmtpServer = getSettings("SMTPSERVER");
                    System.Web.Mail.SmtpMail.Send(smail);
                    IsMailSent = true;
                }
                else
                {
                    IsMailSent = false;
                }
                return IsMailSent;
            }
            catch (Exception exp)
            {
                PasswordPolicyLogger.WriteToLog("sendMailNewUser() : " + exp.Message);
                // A failed send is logged and reported as false instead of being rethrown.
                return false;
            }
            finally
            {               
                // The finally block runs after either return, so each call, skipped sends
                // included, logs subject, recipient and result. On the catch path IsMailSent is
                // still false.
                PasswordPolicyLogger.WriteToLog("sendMailNewUser() : Mail Type: " + mailDetails.Subject + " EmailID: " + mailDetails.ToEmailID + " Result= " + IsMailSent.ToString());
            }
        }
    }


    /// <summary>
    /// Holds subject-style strings for the three mail kinds as constants; the private constructor
    /// prevents instances from being created.
    /// </summary>
    public sealed class MailType
    {
        public const string ChangePassword = "Change Password";
        public const string ForgotPassword = "Forgot Password";
        public const string Registration = "Registration";
        private MailType()
        {
        }
    }

    /// <summary>
    /// SendMail reads only ToEmailID, Subject and MessageBody from this object; mailType is carried
    /// but not read there.
    /// </summary>
    public class MailDetails
    {
        /// <summary>
        /// Gets or sets the send to.
        /// </summary>
        /// <value>The send to.</value>
        public string ToEmailID { get; set; }

        /// <summary>
        /// Gets or sets the subject.
        /// </summary>
        /// <value>The subject.</value>
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string MessageBody { get; set; }

        /// <summary>
        /// Gets or sets the mail type.
        /// mail type will be change password, forgot password, registration
        /// </summary>
        public string mailType { get; set; }
    }
}
