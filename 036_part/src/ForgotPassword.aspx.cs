/*
 * Runs password recovery for the login held in Session["TempUserID"]. Page_Load first checks the
 * page against CONTROLMASTER and CONTROLACCESSRIGHTS; a denied user goes to Menu.aspx, and
 * isAccessDenied makes the button handlers of that request do nothing. On a first load it asks the
 * password policy repository for the user's security question: if there is one, the locked
 * question dropdown is shown for the answer that btnSubmitForgotPass_Click sends to the
 * repository. If there is none, a five-character password is generated, registered, mailed and
 * stored as an MD5 hex string, and the user is sent to DynamicLogin.html with the outcome in
 * Session["ErrorMessagePasswordPoly"].
 */
using System;
using System.Configuration;
using PasswordPolicyCL;
using CLImport;
using PasswordPolicyCL.Models;
using System.Data.Odbc;
using System.Data;
using System.Security.Cryptography;
using System.Text;

public partial class ForgotPassword : System.Web.UI.Page
{
    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    PasswordPolicyRepository ppRepository = new PasswordPolicyRepository();

    string UserID = string.Empty;
    string pageName = string.Empty;
    string msg = string.Empty;
    string emailID = string.Empty;
    string MailMsg = string.Empty;

    TestMailImport testMailImport = new TestMailImport();
    GenClass cmGen = new GenClass();
    Export exp = new Export();

    OdbcCommand cmd = new OdbcCommand();
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

    OdbcConnection conn;

    /// <summary>
    /// Filled by reference from getUsersSecurityQuestion; a value above zero means the user has a
    /// security question, otherwise a new password is issued at once.
    /// </summary>
    int selectedQuestionId;

    bool isApplyPasswordPolicyOn;
    string query = "";

    /// <summary>
    /// Set only by the access check in Page_Load, which runs before the button click handlers of
    /// the same request, so those handlers can return early.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
        string strCon = "";
        strCon = ConfigurationSettings.AppSettings["connectionstring"];

        OdbcConnection cnn = new OdbcConnection(strCon);
        OdbcConnection con = new OdbcConnection(strCon);
        string strId = string.Empty;
        try
        {
            OdbcConnection connect = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string url = System.Web.HttpContext.Current.Request.FilePath;
            if (connect.State == System.Data.ConnectionState.Closed)
            {
                connect.Open();
            }

            // Returns a row only when the logged-in user holds an access right to the
            // CONTROLMASTER entry whose Url matches this page.
            string cmdstr = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cmd = new OdbcCommand(cmdstr, connect);
            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["LoginId"];
            // The request path loses its slashes to match the stored Url, so
            // "/ForgotPassword.aspx" becomes "ForgotPassword.aspx".
            cmd.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            OdbcCommand cmdStr = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", connect);
            cmdStr.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            // Access is refused only when the page is registered in CONTROLMASTER but the user has
            // no right to it; a page with no CONTROLMASTER row is open to everyone.
            if (cmd.ExecuteScalar() == null && cmdStr.ExecuteScalar() != null)
            {
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                connect.Close();
                return;
            }
            connect.Close();
            exp.WriteToLog("ForgotPassword.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            if (IsOktaLogin)
            { Response.Redirect("DefaultOkta.aspx"); }
            else
            { Response.Redirect("DynamicLogin.html"); }
            exp.WriteToLog("UserDetails.aspx.cs :Page Load ", ex.ToString());
        }

        strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // Setup runs only on the first request and only when an earlier step left a login in the
        // session; postbacks keep the dropdown and ViewState from this pass.
        if (!IsPostBack && Session["TempUserID"] != null)
        {
            UserID = Session["TempUserID"].ToString();

            pageName = string.Empty;
            msg = string.Empty;

            ppRepository.getUsersSecurityQuestion(UserID, false, ref msg, ref pageName, ref selectedQuestionId);
            // Stored in ViewState for the submit handler's QuestionId and in Session so the
            // dropdown selection can be restored on postback.
            ViewState["UsersQuestionID"] = selectedQuestionId;
            Session["UsersQuestionID"] = selectedQuestionId;

            if (selectedQuestionId > 0)
            {
                DataTable db;
                db = PasswordPolicyRepositoryFunction.getQuestions();
                ddlForgotPass.DataSource = db;
                ddlForgotPass.DataTextField = "question";
                ddlForgotPass.DataValueField = "id";
                ddlForgotPass.DataBind();
                ddlForgotPass.SelectedValue = Convert.ToString(selectedQuestionId);
                // Browsers do not post a disabled select, so the submit handler sets SelectedValue
                // again from Session["UsersQuestionID"].
                ddlForgotPass.Attributes.Add("disabled", "disabled");
                exp.WriteToLog(" In Page_Load in if (selectedQuestionId > 0) ", "ForgotPassword.aspx");
            }
            else
            {
                con = new OdbcConnection(strConnectionString);
                con.Open();

                // A user without a security question cannot answer one, so a new password is
                // issued straight away instead of showing the form.
                string Password = GeneratePassword(5);

                MD5 md5 = new MD5CryptoServiceProvider();
                md5.ComputeHash(System.Text.ASCIIEncoding.ASCII.GetBytes(Password));
                byte[] result = md5.Hash;

                // Each of the 16 hash bytes becomes two lowercase hex digits, so a byte of 10
                // gives "0a" and the stored value is 32 characters long.
                StringBuilder strBuilder = new StringBuilder();
                for (int i = 0; i < result.Length; i++)
                {
                    strBuilder.Append(result[i].ToString("x2"));
                }

                string queryPassword = strBuilder.ToString();

                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }

                con.Open();

                query = "select count(*) from usermaster where login=?";
                cmd = new OdbcCommand(query, con);
                cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = UserID;

                // Counts the USERMASTER rows for this login; zero leads to the "Invalid user"
                // message.
                int i1 = Convert.ToInt32(cmd.ExecuteScalar().ToString());
                if (i1 > 0)
                {
                    query = "SELECT Emailid FROM USERMASTER WHERE Login = ?";
                    cmd = new OdbcCommand(query, con);
                    cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = UserID;
                    string EmailAddress = cmd.ExecuteScalar().ToString();

                    query = "SELECT Name FROM USERMASTER WHERE Login = ?";
                    cmd = new OdbcCommand(query, con);
                    cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = UserID;
                    string UserName = cmd.ExecuteScalar().ToString();

                    query = "SELECT Id FROM USERMASTER WHERE Login = ?";
                    cmd = new OdbcCommand(query, con);
                    cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = UserID;
                    string UserId = cmd.ExecuteScalar().ToString();

                    string newUserPageName = "";
                    // The plain password goes to the policy repository; success is read from msg
                    // containing "successfully", and any other msg is passed to the login page
                    // unchanged.
                    ppRepository.AddNewUserInPasswordPolicy(UserId, false, UserID, UserName, Password, ref msg, ref newUserPageName);
                    if (msg.Contains("successfully"))
                    {
                        // USERMASTER gets the new hash only when sendMailAboutPassword returns
                        // true, so the stored password changes only after the mail has been sent.
                        if(testMailImport.sendMailAboutPassword(EmailAddress, Password, UserName, UserID))
                        { 
                        query = "Update Usermaster set Password= ? where Login = ?";
                        cmd = new OdbcCommand(query, con);
                        cmd.Parameters.Add(new OdbcParameter("Password", OdbcType.VarChar)).Value = queryPassword;
                        cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = UserID;
                        cmd.ExecuteNonQuery();
                    }
                        // Set whenever the policy registration succeeded, whether or not the mail
                        // was sent.
                        msg = "Please check email for new password.";
                    }
                }
                else
                {
                    msg = "Invalid user";
                }
                // DynamicLogin.html reads the outcome from this session entry, since the redirect
                // carries no message itself.
                Session["ErrorMessagePasswordPoly"] = msg;
                pageName = "DynamicLogin.html";
                con.Close();
                Response.Redirect(pageName);
            }
        }    
    }

    /// <summary>
    /// Builds a random string of the given length from 69 characters; a length of zero or less
    /// gives an empty string.
    /// </summary>
    public static string GeneratePassword(int limit)
        {
            string _allowedChars = "1 2 3 4 5 6 7 8 9 0 ! @ # $ % & ?";

            _allowedChars += " a b c d e f g h i j k l m n o p q r s t u v w x y z";
            _allowedChars += " A B C D E F G H I J K L M N O P Q R S T U V W X Y Z";

            // Splitting on spaces gives 17 digits and symbols, then 26 lowercase and 26 uppercase
            // letters; each appended part starts with a space, so no token is empty.
            string[] ch = _allowedChars.Split(' ');
            string _generatePassword = "";
            string _temp = "";
            using (RandomNumberGenerator GenPassword = RandomNumberGenerator.Create())
            {
                byte[] randomBytes = new byte[4];
                for (int i = 0; i < Convert.ToInt32(limit); i++)
                {
                    GenPassword.GetBytes(randomBytes);
                    // Four random bytes form an unsigned number whose remainder by 69 is the
                    // index; for 100, 100 % 69 = 31, and index 31 is "o" because the lowercase
                    // letters begin at index 17.
                    _temp = ch[(int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)ch.Length)];
                    _generatePassword = _generatePassword + _temp;
                }
            }
            return _generatePassword;
        }
    protected void btnSubmitForgotPass_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        if (Session["TempUserID"] != null)
        {
            // If the session entry has expired, UserID keeps its initial empty value for this
            // request.
            UserID = Session["TempUserID"].ToString();
        }

        ForgotPasswordModel FPModel = new ForgotPasswordModel();

        string securityAnswer = Txtanswer.Text;

        FPModel.SecurityAnswer = securityAnswer;
        FPModel.UserName = UserID;
        // Read from ViewState, because the field set in Page_Load is not kept across postbacks.
        FPModel.QuestionId = Convert.ToInt32(ViewState["UsersQuestionID"]);
        FPModel.IpAddress = getIPAdd(strConnectionString);

        ddlForgotPass.SelectedValue = Convert.ToString(Session["UsersQuestionID"]);
        exp.WriteToLog("Call To ForgotPassword Method", "ForgotPassword.aspx");
        // The repository fills msg, pageName, emailID and MailMsg by reference; the branches below
        // depend only on msg, emailID and MailMsg.
        ppRepository.ForgotPassword(FPModel, false, ref msg, ref pageName, ref emailID, ref MailMsg);

        if (!string.IsNullOrEmpty(msg))
        {
            // Mail is sent only when the repository reports a new password and supplies both an
            // address and a body; any other message stays on the page in lblmessage.
            if (msg.Contains("Please check email for new password") && !string.IsNullOrEmpty(emailID) && !string.IsNullOrEmpty(MailMsg))
            {

                SelsalixDetails selsalixDetails = new SelsalixDetails();

                MailDetails mail = new MailDetails();

                mail.ToEmailID = emailID;
                mail.Subject = "Forgot Password";
                mail.MessageBody = MailMsg;

                selsalixDetails.SendMail(mail);

                exp.WriteToLog(" In btnSubmitForgotPass_Click after selsalixDetails.SendMail() function ", "ForgotPassword.aspx");

                Session["ErrorMessagePasswordPoly"] = msg;
                // The message goes through the session as it does in Page_Load, so the login page
                // shows the same text on both paths.
                Response.Redirect("DynamicLogin.html");
            }
            else
            {
                lblmessage.Text = msg;
            }
        }
        else 
        {
            // An empty msg means the repository gave no outcome, so a generic retry prompt is
            // shown.
            lblmessage.Text = "Please try again";
        }
    }

    protected void btnResetForgotPass_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Marks the current question item as disabled; it stays selected on the control, and the
        // answer box is cleared for a new attempt.
        ddlForgotPass.SelectedItem.Enabled = false;
        Txtanswer.Text = "";
    }

    /// <summary>
    /// Returns the client address for FPModel.IpAddress, looked up from a request server variable
    /// whose name is kept in the settings table row with id IPADDRESS.
    /// </summary>
    public string getIPAdd(string connectionString)
    {
        string ipAddress = "";
        string  logFieldName = "";

        try
        {
            OdbcConnection conn = new OdbcConnection(connectionString);
            conn.Open();
            OdbcCommand command = new OdbcCommand("select name from settings where id = 'IPADDRESS'", conn);
            if (command.ExecuteScalar() != null)
            {
                logFieldName = command.ExecuteScalar().ToString();
            }

            // When no settings row exists, logFieldName stays empty when it is used for the
            // lookup.
            ipAddress = Request.ServerVariables[logFieldName];
            // Loopback addresses, null and empty values mean no usable client address, so the
            // server's own host addresses are used.
            if (ipAddress == "127.0.0.1" || ipAddress == null || ipAddress == "" || ipAddress == "::1")
            {
                string strHostName = "";
                strHostName = System.Net.Dns.GetHostName();
                //Get TCP/IP details related to the host.  
                System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostByName(strHostName);

                //Get the IP address list that resolves to the host names contained in the  
                //Alias property. 
                System.Net.IPAddress[] addr = ipEntry.AddressList;

                //Get the IP address from the IP address list.  
                foreach (System.Net.IPAddress ipaddress in addr)
                {
                    // Every address overwrites the previous one, so the last entry in AddressList
                    // is returned.
                    ipAddress = ipaddress.ToString();
                }
            }

            return ipAddress;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("getIPAdd()", ex.Message);
            // Only ODBC failures are caught and turned into null; other exceptions reach the
            // caller.
            return null;
        }
    }


    protected void btnCancle_Click(object sender, EventArgs e)
    {
        // Returns to the login page without setting Session["ErrorMessagePasswordPoly"].
        Response.Redirect("DynamicLogin.html");
    }
}
