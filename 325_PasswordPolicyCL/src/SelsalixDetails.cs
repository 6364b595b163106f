/*
 * Reads single values from dbo.Settings by id and uses them to send one HTML mail through
 * System.Web.Mail. Each getSettings call opens its own connection from the base class's constr, so
 * one SendMail makes up to seven lookups.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace PasswordPolicyCL
{
    /// <summary>
    /// The library's settings reader and mailer (the portal holds the same class as JALTELIO.Repository.SelsalixDetails):
    /// SendMail sends one mail through the SMTP server of the settings when MAILREPORTS is TRUE.
    /// </summary>
    public class SelsalixDetails : SelsalixConnectionString
    {
        /// <summary>
        /// Returns the Name of the first matching row. A null id is searched as an empty string; no
        /// row gives an empty result, and so does a NULL Name, since DBNull prints as empty.
        /// </summary>
        public string getSettings(string id)
        {
            string results = string.Empty;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand("select Name from dbo.Settings where id=@id", conn))
                {
                    cmd.Parameters.Add(new SqlParameter("@id", SqlDbType.NVarChar)).Value = id ?? string.Empty;
                    conn.Open();
                    object value = cmd.ExecuteScalar();
                    if (value != null) { results = value.ToString(); }
                }
            }
            return results;
        }

        /// <summary>False when mailing is off in the settings or the mail could not be sent.</summary>
        public bool SendMail(MailDetails mailDetails)
        {
            try
            {
                string canSendMail = getSettings("MAILREPORTS");
                // ToUpper makes the test case-insensitive, so "true" or "True" turn mailing on,
                // while "1" or "yes" leave it off.
                if (string.IsNullOrEmpty(canSendMail) || !canSendMail.ToUpper().Equals("TRUE"))
                {
                    return false;
                }
                System.Web.Mail.MailMessage smail = new System.Web.Mail.MailMessage();
                smail.From = getSettings("MAILFROM");
                smail.To = mailDetails.ToEmailID;
                smail.Subject = mailDetails.Subject;
                smail.Body = mailDetails.MessageBody;
                smail.BodyEncoding = System.Text.Encoding.ASCII;
                smail.BodyFormat = System.Web.Mail.MailFormat.Html;
                smail.Priority = System.Web.Mail.MailPriority.Normal;
                string SMTPUserName = getSettings("SMTPUSERNAME");
                string SMTPPassword = getSettings("SMTPPASSWORD");
                // The authentication fields, and the SMTPAUTHENTICATE and SMTPPORTNO lookups, are
                // added only when both user name and password are non-empty; otherwise the mail
                // goes without those fields.
                if (SMTPUserName != "" && SMTPPassword != "")
                {
                    smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", getSettings("SMTPAUTHENTICATE"));
                    smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", SMTPUserName);
                    smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", SMTPPassword);
                    smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", getSettings("SMTPPORTNO"));
                }
                // SmtpServer is a static property shared by the whole process, so it is set again
                // just before each send.
                System.Web.Mail.SmtpMail.SmtpServer = getSettings("SMTPSERVER");
                System.Web.Mail.SmtpMail.Send(smail);
                return true;
            }
            catch (Exception)
            {
                // Any failure, from a settings lookup or from the send, ends here as false, with
                // no detail kept.
                return false;
            }
        }
    }

    public class MailDetails
    {
        public string ToEmailID { get; set; }
        public string Subject { get; set; }
        public string MessageBody { get; set; }
        /// <summary>Change Password, Forgot Password or Registration.</summary>
        public string mailType { get; set; }
    }
}
