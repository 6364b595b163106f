/*
 * Takes an issue report from a form, stores it as a row in tblReportIssue, and emails it through
 * System.Web.Mail. A supported uploaded file is saved to disk, stored in the row and attached to
 * the mail. Page_Load reads the error-log address over ODBC on first load only. btnSubmit_Click
 * then saves the file, inserts the row through InsertUpdateData and builds the mail, asking
 * getSettings for each configured value. getSettings and InsertUpdateData each open and close
 * their own SqlConnection, so no connection is held between calls.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Mail;
using CLYZFOCM1;

using System.Net.Security;
using System.Net.Sockets;

using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Data.SqlClient;
using Microsoft.CSharp;
using Ionic.Zip;
using System.Data.Sql;
using System.Data.Odbc;
using System.Data.Common;
using System.Data.SqlTypes;

public partial class _ReportIssue : System.Web.UI.Page
{
    private MailMessage mailMessage = null;
    private MailAttachment mailAttach = null;
    private OdbcConnection conn;
    #region LocalDatatype

    GenClass cmGen = new GenClass();

    Export exp = new Export();
    /// <summary>
    /// Set by Page_Load only on the first request; page fields start fresh on each postback, and
    /// btnSubmit_Click reads the same setting again through getSettings.
    /// </summary>
    private String errorLogMailId = "";
    String connectionString = "";
    /// <summary>
    /// Semicolon-separated recipient list assigned to MailMessage.To.
    /// </summary>
    private String multiMail = "";
    #endregion

    #region Page Load

    protected void Page_Load(object sender, EventArgs e)
    {
        lblConfirm.Text = "";
        // Page_Load uses the ODBC "ConnectionString" setting, while getSettings and
        // InsertUpdateData use the separate "SqlConnectionString" setting.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);
        if (!Page.IsPostBack)
        {
            conn.Open();
            string sql = "SELECT Name FROM SETTINGS WHERE Id = 'ERRORLOGMAILID'";
            OdbcCommand command = new OdbcCommand(sql, conn);
            object result = command.ExecuteScalar();
            // ExecuteScalar gives null when no row matches and DBNull when Name is NULL; both
            // leave the field empty.
            if (result != null && result != DBNull.Value)
            {
                errorLogMailId = result.ToString();
            }
            if (conn.State == ConnectionState.Open) conn.Close();
        }

    }

    #endregion

    #region Button Events

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        lblConfirm.Text = "";
        byte[] imgByte = null;
        string contentType = string.Empty;
        string ftype = string.Empty;
        string physicalPath = string.Empty;
        string reportPath = string.Empty;

        // FileName is empty when nothing was uploaded, which leaves reportPath, physicalPath and
        // ftype empty.
        String Report_File = FileUpload1.PostedFile.FileName;

        if (Report_File.ToString() != "")
        {
            reportPath = getSettings("REPORTPATH");
            // The setting and the file name are joined by plain concatenation, so REPORTPATH must
            // end with a directory separator; GetFileName drops any client directory part of the
            // posted name.
            physicalPath = reportPath + Path.GetFileName(Report_File); 
            ftype = Path.GetExtension(physicalPath);

            contentType = "";
        }
        String SMTPAUTHENTICATE = "";
        String SMTPPORTNO = "";
        String SMTPUSERNAME = "";
        String SMTPPASSWORD = "";
        // With no file, ftype is empty and no case matches; any extension not listed here also
        // leaves contentType empty. In both cases the upload is not saved, stored or attached, but
        // the report itself still goes through.
        switch (ftype.ToLowerInvariant())
        {
            case ".doc":
                contentType = "application/vnd.ms-word";
                break;

            case ".docx":
                contentType = "application/vnd.ms-word";
                break;
            case ".xls":
                contentType = "application/vnd.ms-excel";
                break;

            case ".xlsx":
                contentType = "application/vnd.ms-excel";
                break;

            case ".jpg":
                contentType = "image/jpg";
                break;

            case ".png":
                contentType = "image/png";
                break;

            case ".gif":
                contentType = "image/gif";
                break;

            case ".pdf":
                contentType = "application/pdf";
                break;
        }
        if (contentType != string.Empty)
        {
            // This runs before the try block, so a failure while saving is not logged by this
            // handler's catch.
            FileUpload1.PostedFile.SaveAs(physicalPath);
        }
        try
        {
            if (contentType != string.Empty)
            {
                Stream fs = FileUpload1.PostedFile.InputStream;
                BinaryReader br = new BinaryReader(fs);
                // Reads the whole upload into memory; the stream length is cast to Int32 for
                // ReadBytes.
                imgByte = br.ReadBytes((Int32)fs.Length);
            }

            string str;

           

            // The two statements differ only by the Files and FileType columns, and the parameters
            // added below must match whichever one is chosen.
            if (contentType != string.Empty)
            {
                str = "insert into  tblReportIssue(IssueType,Details,Files,ReportedBy,Emailid,PhoneNumber,PostedDate,FileType) values (@IssueType, @Details, @Files,@ReportedBy,@Emailid,@PhoneNummber,@PostedDate,@ContentType)";
            }

            else
            {
                str = "insert into  tblReportIssue(IssueType,Details,ReportedBy,Emailid,PhoneNumber,PostedDate) values (@IssueType, @Details,@ReportedBy,@Emailid,@PhoneNummber,@PostedDate)";
            }


            SqlCommand cmd1 = new SqlCommand(str);
            
            cmd1.Parameters.Add("@IssueType", SqlDbType.VarChar).Value = ddlType.SelectedValue.ToString();
            cmd1.Parameters.Add("@Details", SqlDbType.VarChar).Value = txtIssue.Text;
            if (contentType != string.Empty)
            {
                cmd1.Parameters.Add("@Files", SqlDbType.Binary).Value = imgByte;
                cmd1.Parameters.Add("ContentType", SqlDbType.VarChar).Value = contentType;
            }
            cmd1.Parameters.Add("@ReportedBy", SqlDbType.VarChar).Value = txtRName.Text;
            cmd1.Parameters.Add("@Emailid", SqlDbType.VarChar).Value = txtEmailId.Text;
            cmd1.Parameters.Add("@PhoneNummber", SqlDbType.VarChar).Value = txtPhno.Text;
            cmd1.Parameters.Add("@PostedDate", SqlDbType.DateTime).Value = System.DateTime.Now;
           
            // InsertUpdateData logs its own errors and returns false instead of throwing, so the
            // mail below is built and sent either way.
            InsertUpdateData(cmd1);

                mailMessage = new MailMessage();
                mailMessage.From = getSettings("MAILFROM");

                // The reporter's address comes first, then the error-log address, joined by ';'.
                // With no reporter address, only the error-log address is used.
                if (txtEmailId.Text != "")
                {
                    multiMail = txtEmailId.Text + ";" + getSettings("ERRORLOGMAILID");
                }
                else
                {
                    multiMail = getSettings("ERRORLOGMAILID");
                }
                
                mailMessage.To = multiMail;
                mailMessage.Subject = "Issue(" + ddlType.SelectedValue.ToString() + ") on " + getSettings("COMPANYNAME") + " Raised By " + txtRName.Text;
                // The body is sent as HTML, so the user's text is HtmlEncoded and its markup shows
                // as text.
                mailMessage.Body = "Hi," + "<p>" + Server.HtmlEncode(txtIssue.Text) + "</p>";
                mailMessage.Body = mailMessage.Body + "Regards" + "<p>" + Server.HtmlEncode(txtRName.Text) + "</p>";
                
                mailMessage.BodyEncoding = System.Text.Encoding.ASCII;
                mailMessage.BodyFormat = MailFormat.Html;
                mailMessage.Priority = MailPriority.Normal;

                // Attaches the copy saved at physicalPath, which exists only when contentType was
                // set and SaveAs ran above.
                if (Report_File.Length > 1 && contentType != string.Empty)
                {
                    mailAttach = new MailAttachment(physicalPath.Trim());
                    mailMessage.Attachments.Add(((MailAttachment)mailAttach));
                }


                SMTPUSERNAME = getSettings("SMTPUSERNAME");
                SMTPPASSWORD = getSettings("SMTPPASSWORD");
                SMTPAUTHENTICATE = getSettings("SMTPAUTHENTICATE");
                SMTPPORTNO = getSettings("SMTPPORTNO");

                // The CDO configuration fields for authentication and port are added only when
                // both user name and password are configured; otherwise only the server name below
                // is set.
                if (SMTPUSERNAME != "" && SMTPPASSWORD != "")
                {
                    mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", SMTPAUTHENTICATE);
                    mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", SMTPUSERNAME);
                    mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", SMTPPASSWORD);
                    mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", SMTPPORTNO);
                }
                // SmtpMail.SmtpServer is a static setting shared by all requests in the process.
                SmtpMail.SmtpServer = getSettings("SMTPSERVER");
                SmtpMail.Send(mailMessage);
                // The inputs are cleared and confirmation is shown only after Send returns. Any
                // exception leaves lblConfirm blank, since it was cleared at the top, and is only
                // logged.
                txtEmailId.Text = "";
                txtIssue.Text = "";
                txtPhno.Text = "";
                txtRName.Text = "";
          lblConfirm.Text = "Report issue raised successfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportIssue.aspx.cs :btnSubmit_Click()", ex.ToString());
        }
    }
    #endregion

    /// <summary>
    /// Runs a prepared command on its own connection and returns true on success, or false after
    /// logging the error. The finally block closes and disposes the connection on both paths.
    /// </summary>
    private Boolean InsertUpdateData(SqlCommand cmd)
    {
        String connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlConnection myConnection = new SqlConnection(connectionString);

        cmd.CommandType = CommandType.Text;
        cmd.Connection = myConnection;

        try
        {
             myConnection.Open();
            cmd.ExecuteNonQuery();
            return true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportIssue.aspx.cs :InsertUpdateData()", ex.ToString());
            return false;
        }
        finally
        {
            myConnection.Close();
            myConnection.Dispose();
        }
    }

    /// <summary>
    /// Looks up Name in Settings for a trimmed Id and returns an empty string when no row matches
    /// or Name is NULL. Each call opens its own connection, so btnSubmit_Click makes one round trip
    /// per setting.
    /// </summary>
    public String getSettings(String Id)
    {
        String sqlText = string.Empty;
        String name = string.Empty;
        String connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlConnection myConnection = new SqlConnection(connectionString);
        myConnection.Open();

        sqlText = "Select Name From Settings Where Id = @Id";

        SqlCommand cmd = new SqlCommand(sqlText, myConnection);
        cmd.Parameters.Add("@Id", SqlDbType.VarChar).Value = Id.Trim();

        object result = cmd.ExecuteScalar();
        if (result != null && result != DBNull.Value)
        {
            name = result.ToString();
        }
        myConnection.Close();

        return name.ToString();

    }
}
