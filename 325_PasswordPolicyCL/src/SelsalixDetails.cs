using System;
using System.Data;
using System.Data.SqlClient;

namespace PasswordPolicyCL
{
    /// <summary>
    /// Mails of the password policy (forgot password, registration) through the SMTP server of the program's
    /// settings (database of the CurrentDBConnStrNameKey setting), when its MAILREPORTS setting is TRUE.
    /// </summary>
    public class SelsalixDetails : SelsalixConnectionString
    {
        public string getSettings(string id)
        {
            using (SqlConnection conn = new SqlConnection(constr))
            using (SqlCommand cmd = new SqlCommand("select Name from dbo.Settings where id=@id", conn))
            {
                cmd.Parameters.Add(new SqlParameter("@id", SqlDbType.NVarChar)).Value = id ?? string.Empty;
                conn.Open();
                object value = cmd.ExecuteScalar();
                return value == null ? string.Empty : value.ToString();
            }
        }

        /// <summary>True when the mail was handed to the SMTP server.</summary>
        public bool SendMail(MailDetails mailDetails)
        {
            try
            {
                if (!getSettings("MAILREPORTS").ToUpper().Equals("TRUE"))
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
                string SMTPUserName = getSettings("SMTPUSERNAME");
                string SMTPPassword = getSettings("SMTPPASSWORD");
                if (SMTPUserName != "" && SMTPPassword != "")
                {
                    smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", getSettings("SMTPAUTHENTICATE"));
                    smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", SMTPUserName);
                    smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", SMTPPassword);
                    smail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", getSettings("SMTPPORTNO"));
                }
                System.Web.Mail.SmtpMail.SmtpServer = getSettings("SMTPSERVER");
                System.Web.Mail.SmtpMail.Send(smail);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class MailDetails
    {
        public string ToEmailID { get; set; }
        public string Subject { get; set; }
        public string MessageBody { get; set; }
        public string mailType { get; set; }
    }
}
