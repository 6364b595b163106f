/*
 * Runs a password-recovery page for the login held in Session["TempUserID"]. On first load it asks
 * the password-policy repository for that user's security question. If one exists, the dropdown is
 * filled and locked to it. If not, a new five-character password is generated, registered with the
 * repository and mailed, and its MD5 hex digest is written to USERMASTER before redirecting to
 * DynamicLogin.html with a message in Session["ErrorMessagePasswordPoly"]. On submit, the typed
 * answer, the question id that Page_Load stored in ViewState and Session, and a client IP go to
 * the repository's ForgotPassword, whose message decides between mailing and redirecting or
 * showing the text on the page.
 */
using System;
using System.Web.UI;
using CLImport;
using PasswordPolicyCL;
using PasswordPolicyCL.Models;
using System.Data.Odbc;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Web.Configuration;

public partial class ForgotPassword : System.Web.UI.Page
{
    PasswordPolicyRepository ppRepository = new PasswordPolicyRepository();
    /// <summary>
    /// A new page instance serves each request, so these fields start empty every time and are
    /// filled again by whichever handler runs.
    /// </summary>
    string UserID = string.Empty;
    string pageName = string.Empty;
    string msg = string.Empty;
    string emailID = string.Empty;
    string MailMsg = string.Empty;
    TestMailImport testMailImport = new TestMailImport();
    GenClass cmGen = new GenClass();
    Export exp = new Export();



    private OdbcConnection conn;
    string strConnectionString = string.Empty;
    int selectedQuestionId;
    bool isApplyPasswordPolicyOn;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on postbacks too, because the submit handler passes it to getIPAdd.
        strConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        if (!IsPostBack)
        {
            if (Session["TempUserID"] != null)
            {
                UserID = Session["TempUserID"].ToString();
                pageName = string.Empty;
                msg = string.Empty;
                ppRepository.getUsersSecurityQuestion(UserID, false, out msg, out pageName, out selectedQuestionId);
                // Kept in two places: the submit handler builds its model from ViewState and
                // re-selects the dropdown from Session.
                ViewState["UsersQuestionID"] = selectedQuestionId;
                Session["UsersQuestionID"] = selectedQuestionId;
                // Zero or less means no question is on record, which sends the user down the
                // direct-reset path below.
                if (selectedQuestionId > 0)
                {
                    DataTable dt = PasswordPolicyRepositoryFunction.getQuestions();
                    ddlForgotPass.DataSource = dt;
                    ddlForgotPass.DataTextField = "question";
                    ddlForgotPass.DataValueField = "id";
                    ddlForgotPass.DataBind();
                    ddlForgotPass.SelectedValue = Convert.ToString(selectedQuestionId);
                    // The user sees the stored question but cannot choose another one.
                    ddlForgotPass.Attributes.Add("disabled", "disabled");

                    exp.WriteToLog(" In Page_Load in if (selectedQuestionId > 0) ", "ForgotPassword.aspx");
                }
                else
                {
                    conn = new OdbcConnection(strConnectionString);
                    conn.Open();
                    // The plain value is mailed and passed to the repository, while only its
                    // digest is stored in USERMASTER.
                    string PA = GeneratePassword(5);

                    var md5 = new MD5CryptoServiceProvider();
                    md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(PA));
                    byte[] result = md5.Hash;

                    // Each hash byte becomes two lowercase hex digits, so the 16-byte MD5 result
                    // gives a 32-character string.
                    StringBuilder strBuilder = new StringBuilder();
                    for (int i = 0; i < result.Length; i++)
                    {
                        strBuilder.Append(result[i].ToString("x2"));
                    }
                    var encryptedPassword = strBuilder.ToString();
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        conn.Close();
                    }

                    conn.Open();
                    OdbcCommand OdbcCmd = new OdbcCommand("select count(*) from usermaster where login= ?", conn);
                    OdbcCmd.Parameters.AddWithValue("@login", UserID);
                    // A count of zero skips the reset and sets the message to "Invalid user".
                    int userCount = Convert.ToInt32(OdbcCmd.ExecuteScalar().ToString());
                    if (userCount > 0)
                    {
                        // Single quotes are doubled because the three lookups below are built as
                        // literal SQL text, so O'Neil becomes O''Neil.
                        string escapedUserID = UserID.Replace("'", "''");
                        string qry = "SELECT Emailid FROM USERMASTER WHERE Login = '" + escapedUserID + "'";
                        string emailD = cmGen.ReturnScaler(strConnectionString, qry);

                        qry = "SELECT Name FROM USERMASTER WHERE Login = '" + escapedUserID + "'";
                        string uName = cmGen.ReturnScaler(strConnectionString, qry);

                        qry = "SELECT Id FROM USERMASTER WHERE Login = '" + escapedUserID + "'";
                        string uId = cmGen.ReturnScaler(strConnectionString, qry);
                        string otherMessage = "";
                        ppRepository.AddNewUserInPasswordPolicy(uId, false, UserID, uName, PA, out msg, out otherMessage);
                        // If the repository's message lacks "successfully", its own text is what
                        // reaches the login page.
                        if (msg.Contains("successfully"))
                        {

                            // USERMASTER's password is replaced only when the mail call returns
                            // true. The message on the next line is set in either case.
                            if (testMailImport.sendMailAboutPassword(emailD, PA, uName, UserID) == true)
                            {
                                qry = "Update Usermaster set Password=? where Login = ?";
                                OdbcCmd.CommandText = qry;
                                OdbcCmd.Parameters.Clear();
                                OdbcCmd.Parameters.AddWithValue("@password", encryptedPassword);
                                OdbcCmd.Parameters.AddWithValue("@login", UserID);
                                // A timeout of zero lets the update run with no time limit.
                                OdbcCmd.CommandTimeout = 0;

                                OdbcCmd.ExecuteNonQuery();
                            }
                            msg = "Please check email for new password.";
                        }
                    }
                    else
                    {
                        msg = "Invalid user";
                    }
                    // Session carries the message across the redirect, since this page's state is
                    // lost once it leaves.
                    Session["ErrorMessagePasswordPoly"] = msg;
                    conn.Close();
                    pageName = "DynamicLogin.html";
                    Response.Redirect(pageName);
                }
            }
        }
    }

    /// <summary>
    /// Builds a string of limit tokens from a 69-entry pool: 10 digits, 7 symbols and 52 letters,
    /// split on spaces. Each pass takes four random bytes as an unsigned integer modulo 69. For
    /// example, 140 % 69 = 2 selects "3". A limit of zero or less returns an empty string.
    /// </summary>
    public static string GeneratePassword(int limit)
    {
        string chars = @"1 2 3 4 5 6 7 8 9 0 ! @ # $ % & ?";
        chars += " a b c d e f g h i j k l m n o p q r s t u v w x y z";
        chars += " A B C D E F G H I J K L M N O P Q R S T U V W X Y Z";
        string text = chars;
        string[] strArray = text.Split(' ');

        string str = "";
        string index = "";

        using (RNGCryptoServiceProvider r = new RNGCryptoServiceProvider())
        {
            byte[] buffer = new byte[4];
            for (int i = 0; i < Convert.ToInt32(limit.ToString()); i++)
            {
                r.GetBytes(buffer);
                int position = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)strArray.Length);
                index = strArray[position];
                str += index;
            }
        }
        return str;
    }


    protected void btnSubmitForgotPass_Click(object sender, EventArgs e)
    {
        // Without the session value, UserID stays empty for this request and is passed on as is.
        if (Session["TempUserID"] != null)
        {
            UserID = Session["TempUserID"].ToString();
        }
        ForgotPasswordModel fpM = new ForgotPasswordModel();
        string answer = Txtanswer.Text;

        fpM.SecurityAnswer = answer;
        fpM.UserName = UserID;
        // If ViewState has no entry, Convert.ToInt32 of null yields 0.
        fpM.QuestionId = Convert.ToInt32(ViewState["UsersQuestionID"]);
        fpM.IpAddress = getIPAdd(strConnectionString);
        // Restores the stored question in the locked dropdown after the postback.
        ddlForgotPass.SelectedValue = Convert.ToString(Session["UsersQuestionID"]);
        exp.WriteToLog("Call To ForgotPassword Method", "ForgotPassword.aspx");
        ppRepository.ForgotPassword(fpM, false, out msg, out pageName, out emailID, out MailMsg);

        if (!string.IsNullOrEmpty(msg))
        {
            // Redirects only when this text is present and the repository returned both an address
            // and a mail body. Every other outcome stays on the page with a message in lblmessage.
            if (msg.Contains("Please check email for new password"))
            {
                if (!string.IsNullOrEmpty(emailID) && !string.IsNullOrEmpty(MailMsg))
                {
                    SelsalixDetails selsalixDetails = new SelsalixDetails();
                    MailDetails mailDet = new MailDetails();
                    mailDet.ToEmailID = emailID;
                    mailDet.Subject = "Forgot Password";
                    mailDet.MessageBody = MailMsg;
                    selsalixDetails.SendMail(mailDet);

                    exp.WriteToLog(" In btnSubmitForgotPass_Click after selsalixDetails.SendMail() function ", "ForgotPassword.aspx");
                    Session["ErrorMessagePasswordPoly"] = msg;
                    Response.Redirect("DynamicLogin.html");
                }
                else
                    lblmessage.Text = msg;
            }
            else
                lblmessage.Text = msg;
        }
        else lblmessage.Text = "Please try again";
    }





    protected void btnResetForgotPass_Click(object sender, EventArgs e)
    {
        // Disables the currently selected dropdown entry and clears the typed answer. Nothing is
        // sent to the repository.
        ddlForgotPass.SelectedItem.Enabled = false;
        Txtanswer.Text = "";
    }

    /// <summary>
    /// Looks up a server-variable name in the settings row 'IPADDRESS' and reads the client address
    /// from that variable. A loopback, empty or missing result falls back to this host's DNS
    /// entries, and the loop keeps the last address listed. ODBC errors are logged and return null.
    /// </summary>
    public string getIPAdd(string connectionString)
    {
        string ip = "";
        string t = "";
        try
        {
            using (OdbcConnection odbcCon = new OdbcConnection(connectionString))
            {
            odbcCon.Open();
            OdbcCommand odbcCmd = new OdbcCommand("select name from settings where id = 'IPADDRESS'", odbcCon);
            if (odbcCmd.ExecuteScalar() != null)
            {
                t = odbcCmd.ExecuteScalar().ToString();
            }
            ip = Request.ServerVariables[t];
            if (ip == "127.0.0.1" || ip == null || ip == "" || ip == "::1")
            {
                string strHostName = "";
                strHostName = System.Net.Dns.GetHostName();
                System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostByName(strHostName);
                foreach (System.Net.IPAddress IP in ipEntry.AddressList)
                {
                    ip = IP.ToString();
                }
            }
            return ip;
            }
        }
        catch (OdbcException sqlException)
        {
            exp.WriteToLog("getIPAdd()", sqlException.Message);
            return null;
        }
    }
    /// <summary>
    /// Returns to the login page without changing any session values.
    /// </summary>
    protected void btnCancle_Click(object sender, EventArgs e)
    {
        Response.Redirect("DynamicLogin.html");
    }
}
