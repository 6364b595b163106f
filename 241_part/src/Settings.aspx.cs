/// <summary>
/// Runs a change-password form for a user found by Session["LoginId"] (matched to USERMASTER.Id)
/// or, failing that, by Session["TempUserID"] (matched to USERMASTER.Login). Page_Load puts that
/// identifier into strLoginId or strLogintextboxValue and looks up the user's e-mail.
/// btnSubmitPassword_Click reads the stored password, compares it with the MD5 hex of the entered
/// current password, and checks that both new-password entries match.
/// Session["isApplyPasswordPolicyOn"] then sends the change either to the PasswordPolicyCL
/// repository, or to a regular-expression check built from Helper.GetPasswordSetting() followed by
/// ChangeUserPassword. The click handlers depend on the fields Page_Load fills earlier in the same
/// request, and every outcome is reported through errlabel.
/// </summary>
public class Settings : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    private System.Data.Odbc.OdbcDataAdapter da;
    
    private System.Data.Odbc.OdbcDataReader rdr;
    
    /// <summary>
    /// Filled in Page_Load from Session["LoginId"]. When it is non-empty it wins over
    /// strLogintextboxValue in both the password lookup and the update.
    /// </summary>
    private string strLoginId;
    
    private string oldPassword;
    
    private string newPassword;
    
    private string confNewPassword;
    
    /// <summary>
    /// Stored password read in btnSubmitPassword_Click. It is compared as a string with the
    /// lowercase hex MD5 of the entered password, which is the form ChangeUserPassword writes.
    /// </summary>
    private string userOldPassword;
    
    /// <summary>
    /// Filled in Page_Load. The non-policy branch sends a mail only when this is not the empty
    /// string.
    /// </summary>
    private string sendEmailId;
    
    /// <summary>
    /// Login taken from Session["TempUserID"]. It is used only when strLoginId is empty.
    /// </summary>
    private string strLogintextboxValue;
    
    private string loginName;
    
    private bool result;
    
    private bool pass;
    
    /// <summary>
    /// Set true only when the hashed current password equals the stored value. A new page object is
    /// built for each request, so it starts false on every postback.
    /// </summary>
    private bool oldResult;
    
    private bool isPasswordPolicyOn;
    
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    
    protected global::System.Web.UI.WebControls.Label LblChangePass;
    
    protected global::System.Web.UI.WebControls.Label lblUserMessage;
    
    protected global::System.Web.UI.WebControls.Label lblCurrentPass;
    
    protected global::System.Web.UI.WebControls.TextBox txtCurrentPass;
    
    protected global::System.Web.UI.WebControls.Label lblNewPassword;
    
    protected global::System.Web.UI.WebControls.TextBox txtNewPass;
    
    protected global::System.Web.UI.WebControls.Label Label2;
    
    protected global::System.Web.UI.WebControls.TextBox txtConfNewPass;
    
    protected global::System.Web.UI.WebControls.Button btnSubmitPassword;
    
    protected global::System.Web.UI.WebControls.Button btnReset;
    
    protected global::System.Web.UI.WebControls.Button btnCancle;
    
    protected global::System.Web.UI.WebControls.CompareValidator CompareValidatortxtConfirmPass;
    
    protected global::System.Web.UI.WebControls.Label errlabel;
    
    protected global::System.Web.UI.WebControls.Panel Panel1;
    
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    
    private Export exp = new Export();
    
    private GenClass genClass = new GenClass();
    
    private System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand();
    
    private System.Data.DataSet ds = new System.Data.DataSet();
    
    private CLImport.TestMailImport imp = new CLImport.TestMailImport();
    
    private string strConn = "";
    
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    private void Page_PreInit(object sender, System.EventArgs e)
    {
    }
    
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Read on every request because page fields do not survive between postbacks.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        string sessionVal = Request.QueryString["newUser"];
        // The cancel button, which redirects to the login page, is shown only when the query
        // string carries newUser=1.
        if ((sessionVal == "1"))
        {
            btnCancle.Visible = true;
        }
        System.Data.Odbc.OdbcConnection cn = new System.Data.Odbc.OdbcConnection(strConn);
        System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(strConn);
        exp.WriteToLog("In Page_Load", "Settings.aspx(changePassword)page");
        // LoginId is checked first and TempUserID second. If neither session key is set, no e-mail
        // lookup runs and both identifier fields stay null.
        if ((Session["LoginId"] != null))
        {
            strLoginId = ((string)(Session["LoginId"]));
            conn.Open();
            string strSql = "SELECT EmailId FROM USERMASTER WHERE Id = ?";
            this.cmd = new System.Data.Odbc.OdbcCommand(strSql, conn);
            this.cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Id", System.Data.Odbc.OdbcType.VarChar)).Value = strLoginId;
            // A NULL EmailId comes back as DBNull, whose ToString is the empty string; the later
            // sendEmailId != "" check tests for exactly that.
            sendEmailId = this.cmd.ExecuteScalar().ToString();
            conn.Close();
            exp.WriteToLog("In Page_Load", "Settings.aspx Send");
        }
        else if ((Session["TempUserID"] != null))
        {
            strLogintextboxValue = Session["TempUserID"].ToString();
            conn.Open();
            string strSql = "SELECT EmailId FROM USERMASTER WHERE Login = ?";
            this.cmd = new System.Data.Odbc.OdbcCommand(strSql, conn);
            this.cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Login", System.Data.Odbc.OdbcType.VarChar)).Value = strLogintextboxValue;
            sendEmailId = this.cmd.ExecuteScalar().ToString();
            conn.Close();
            // The ReturnMessage query value is HTML-encoded, so any markup in it is shown as text
            // instead of being rendered.
            errlabel.Text = System.Web.HttpUtility.HtmlEncode(Request.QueryString["ReturnMessage"]);
        }
    }
    
    /// <summary>
    /// Returns false only for a null or empty newPass. Otherwise it stores the lowercase hex MD5 of
    /// newPass for the user chosen by Id (or by Login if Id is empty) and returns true whether or
    /// not a row was updated. returnInt only decides whether the SQL text is logged.
    /// </summary>
    private bool ChangeUserPassword(string oldPass, string newPass)
    {
        System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(strConn);
        int returnInt = 0;
        if (((newPass != null) 
                    && (newPass.Length > 0)))
        {
            string sql = "";
            System.Security.Cryptography.MD5 md5Hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] passwordToHash = md5Hasher.ComputeHash(System.Text.Encoding.ASCII.GetBytes(newPass));
            // After ComputeHash, Hash holds the same 16 bytes that ComputeHash returned.
            byte[] value = md5Hasher.Hash;
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // Each byte becomes two lowercase hex digits, so 0x0A gives "0a" and the 16-byte hash
            // gives a 32-character string.
            for (int i = 0; (i < value.Length); i = (i + 1))
            {
                result.Append(value[i].ToString("x2"));
            }
            newPass = result.ToString();
            conn.Open();
            // Same precedence as Page_Load: Id first, then Login.
            if ((string.IsNullOrEmpty(strLoginId) == false))
            {
                sql = "Update Usermaster set Password = ? where Id = ?";
                this.cmd = new System.Data.Odbc.OdbcCommand(sql, conn);
                this.cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Password", System.Data.Odbc.OdbcType.VarChar)).Value = newPass;
                this.cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Id", System.Data.Odbc.OdbcType.VarChar)).Value = strLoginId;
            }
            else if ((string.IsNullOrEmpty(strLogintextboxValue) == false))
            {
                sql = "Update Usermaster set Password = ? where Login = ?";
                this.cmd = new System.Data.Odbc.OdbcCommand(sql, conn);
                this.cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Password", System.Data.Odbc.OdbcType.VarChar)).Value = newPass;
                this.cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Login", System.Data.Odbc.OdbcType.VarChar)).Value = strLogintextboxValue;
            }
            // ExecuteNonQuery returns the number of rows affected. The log below records the SQL
            // with its ? placeholders, not the values.
            returnInt = this.cmd.ExecuteNonQuery();
            if ((returnInt != 0))
            {
                exp.WriteToLog(" In ChangeUserPassword() in Setting.aspx", ("\'" 
                                + (sql + "\'")));
            }
            conn.Close();
            return true;
        }
        else
        {
            return false;
        }
    }
    
    protected void LnkChangePass_Click(object sender, System.EventArgs e)
    {
        Response.Redirect("PasswordPolicyToUser");
    }
    
    protected void btnSubmitPassword_Click(object sender, System.EventArgs e)
    {
        try
        {
            System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(strConn);
            conn.Open();
            string strSql = "";
            // Cleared first so that a message from an earlier postback does not stay visible when
            // this request sets none.
            errlabel.Text = "";
            // In the Id branch the login name is fetched with a second query. In the Login branch
            // the session login itself is used. loginName later goes into the policy model and the
            // notification mail.
            if ((string.IsNullOrEmpty(strLoginId) == false))
            {
                strSql = "SELECT Password FROM USERMASTER WHERE Id = ?";
                this.cmd = new System.Data.Odbc.OdbcCommand(strSql, conn);
                this.cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Id", System.Data.Odbc.OdbcType.VarChar)).Value = strLoginId;
                System.Data.Odbc.OdbcCommand loginCmd = new System.Data.Odbc.OdbcCommand("select [Login] from UserMaster where id=?", conn);
                loginCmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Id", System.Data.Odbc.OdbcType.VarChar)).Value = strLoginId;
                loginName = System.Convert.ToString(loginCmd.ExecuteScalar());
                exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click in If", ((((("strLoginId - >\'" 
                                + (strLoginId + "\' and loginName -> "))
                                + (loginName + " "))
                                + ""))));
            }
            else if ((string.IsNullOrEmpty(strLogintextboxValue) == false))
            {
                strSql = "SELECT Password FROM USERMASTER WHERE  Login = ?";
                this.cmd = new System.Data.Odbc.OdbcCommand(strSql, conn);
                this.cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Login", System.Data.Odbc.OdbcType.VarChar)).Value = strLogintextboxValue;
                loginName = strLogintextboxValue;
                exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click in else if", ((((("strLogintextboxValue - >\'" 
                                + (strLogintextboxValue + "\' and loginName -> "))
                                + (strLogintextboxValue + " "))
                                + ""))));
            }
            // The query runs once for the null test and again to read the value. If no row
            // matches, userOldPassword stays null and the comparison below fails.
            if ((this.cmd.ExecuteScalar() != null))
            {
                userOldPassword = this.cmd.ExecuteScalar().ToString();
            }
            conn.Close();
            oldPassword = txtCurrentPass.Text;
            newPassword = txtNewPass.Text;
            confNewPassword = txtConfNewPass.Text;
            // The logs record only asterisks, never the entered passwords.
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click ", "oldPassword - >\'***\'");
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click ", "newPassword - >\'***\'");
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click ", "confNewPassword - >\'***\'");
            System.Security.Cryptography.MD5 md5Hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // Encoding.ASCII turns characters outside ASCII into '?' before hashing.
            // ChangeUserPassword uses the same encoding, so stored and entered hashes are built
            // the same way.
            byte[] passwordToHash = md5Hasher.ComputeHash(System.Text.Encoding.ASCII.GetBytes(oldPassword));
            byte[] value = md5Hasher.Hash;
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            for (int i = 0; (i < value.Length); i = (i + 1))
            {
                result.Append(value[i].ToString("x2"));
            }
            oldPassword = result.ToString();
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click", "After MD5 hashcode of oldPassword -> \'***\'");
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click", "After MD5 hashcode of userOldPassword -> \'***\'");
            // string.Equals is an ordinal, case-sensitive comparison, so the stored hash must be
            // in lowercase hex to match.
            if (oldPassword.Equals(userOldPassword))
            {
                oldResult = true;
                exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click", "oldResult = true");
            }
            if ((oldResult == true))
            {
                // Compares the raw textbox values, before any hashing.
                if ((txtConfNewPass.Text == txtNewPass.Text))
                {
                    bool IsSpecialChars = false;
                    // Convert.ToBoolean(null) returns false, so a missing session key selects the
                    // regular-expression branch.
                    isPasswordPolicyOn = System.Convert.ToBoolean(Session["isApplyPasswordPolicyOn"]);
                    if ((isPasswordPolicyOn == true))
                    {
                        exp.WriteToLog(" In  if (isPasswordPolicyOn) in Setting.aspx", "Setting.aspx");
                        PasswordPolicyCL.Models.ChangePasswordModel changePasswordModel = new PasswordPolicyCL.Models.ChangePasswordModel();
                        changePasswordModel.UserName = this.loginName;
                        // The repository receives the plain-text current and new passwords, not
                        // the hashes computed above.
                        changePasswordModel.CurrentPassword = txtCurrentPass.Text;
                        changePasswordModel.NewPassword = txtNewPass.Text;
                        changePasswordModel.ConfirmNewPassword = txtConfNewPass.Text;
                        PasswordPolicyCL.PasswordPolicyRepository passwordPolicyRepository = new PasswordPolicyCL.PasswordPolicyRepository();
                        string errorMessage = string.Empty;
                        string isTemporaryUserLogin = string.Empty;
                        string toEmailID = string.Empty;
                        string messageBody = string.Empty;
                        bool isFollowsPasswordPolicy = false;
                        // The helper check runs before the repository. If it fails, the repository
                        // is never called.
                        isFollowsPasswordPolicy = PasswordPolicyCL.PasswordPolicyHelper.CheckPasswordPolicy(changePasswordModel.NewPassword);
                        exp.WriteToLog(" In  if (isFollowsPasswordPolicy) in Setting.aspx", (("Setting.aspx" + "")
                                        + isFollowsPasswordPolicy));
                        if (isFollowsPasswordPolicy == true)
                        {
                            // ChangePassword reports its outcome only through the ref strings.
                            // Success is recognised by errorMessage containing "successfully", and
                            // a mail is sent only when toEmailID and messageBody are also filled
                            // in.
                            passwordPolicyRepository.ChangePassword(changePasswordModel, false, ref errorMessage, ref isTemporaryUserLogin, ref toEmailID, ref messageBody);
                            if ((string.IsNullOrEmpty(errorMessage) == false))
                            {
                                if (((errorMessage.Contains("successfully") == true) 
                                            && ((string.IsNullOrEmpty(toEmailID) == false) 
                                            && (string.IsNullOrEmpty(messageBody) == false))))
                                {
                                    PasswordPolicyCL.SelsalixDetails selsalixDetails = new PasswordPolicyCL.SelsalixDetails();
                                    PasswordPolicyCL.MailDetails mailDetails = new PasswordPolicyCL.MailDetails();
                                    mailDetails.ToEmailID = toEmailID;
                                    mailDetails.Subject = "Change Password";
                                    mailDetails.MessageBody = messageBody;
                                    selsalixDetails.SendMail(mailDetails);
                                    exp.WriteToLog("in if (isFollowsPasswordPolicy) of btnSubmitPassword_Click after selsalixDetails.SendMail() ", "Settings.aspx");
                                    // A temporary user is sent back to the login page with the
                                    // message kept in session. Response.Redirect with one argument
                                    // ends the request by throwing ThreadAbortException, which the
                                    // catch block below also logs.
                                    if (Session["TempUserID"] != null)
                                    {
                                        Session["ErrorMessagePasswordPoly"] = errorMessage;
                                        Response.Redirect("DynamicLogin.html");
                                    }
                                    else if (Session["LoginId"] != null)
                                    {
                                        errlabel.Text = errorMessage;
                                        errlabel.ForeColor = System.Drawing.Color.Green;
                                    }
                                }
                                else
                                {
                                    // Shown in the default colour. This covers failures and also a
                                    // success message that came without mail details.
                                    errlabel.Text = errorMessage;
                                }
                            }
                            else
                            {
                                errlabel.Text = "Password does not follows password policy.";
                            }
                        }
                        else
                        {
                            errlabel.Text = "Please, Check password policy!";
                        }
                    }
                    else
                    {
                        string strUserName = ((string)(Session["LoginName"]));
                        PasswordSetting passwordSettings = Helper.GetPasswordSetting();
                        System.Text.StringBuilder validationExpression = new System.Text.StringBuilder(string.Empty);
                        if ((passwordSettings.SpecialLength != 0))
                        {
                            IsSpecialChars = true;
                        }
                        // Each lookahead adds one rule. For example, MinLength 8, MaxLength 16,
                        // NumsLength 1, Lowercaselength 0, UpperLength 1, SpecialLength 0 and
                        // SpecialChars "@#" give
                        // (?=^.{8,16}$)(?=(?:.*?\d){1})(?=(?:.*?[A-Z]){1})(?!.*\s)[0-9a-zA-Z@#]*$.
                        validationExpression.Append(("(?=^.{" 
                                        + (passwordSettings.MinLength + ("," 
                                        + (passwordSettings.MaxLength + "}$)")))));
                        validationExpression.Append(("(?=(?:.*?\\d){" 
                                        + (passwordSettings.NumsLength + "})")));
                        if ((passwordSettings.Lowercaselength > 0))
                        {
                            validationExpression.Append(("(?=.*[a-z]){" 
                                            + (passwordSettings.Lowercaselength + "}")));
                        }
                        validationExpression.Append(("(?=(?:.*?[A-Z]){" 
                                        + (passwordSettings.UpperLength + "})")));
                        // A non-zero SpecialLength requires at least one character from
                        // SpecialChars. Otherwise whitespace is rejected and only letters, digits
                        // and SpecialChars are allowed.
                        if ((IsSpecialChars == true))
                        {
                            validationExpression.Append(("(?=.*[" 
                                            + (passwordSettings.SpecialChars + "])")));
                        }
                        else
                        {
                            validationExpression.Append(("(?!.*\\s)[0-9a-zA-Z" 
                                            + (passwordSettings.SpecialChars + "]*$")));
                        }
                        if (System.Text.RegularExpressions.Regex.IsMatch(newPassword, validationExpression.ToString()))
                        {
                            // By this point oldPassword holds the hash. Only newPassword matters
                            // to the update.
                            this.result = ChangeUserPassword(oldPassword, newPassword);
                            if ((this.result == true))
                            {
                                errlabel.Text = "Your password has been changed successfully.";
                                errlabel.ForeColor = System.Drawing.Color.Green;
                                // The mail uses the e-mail found in Page_Load, the session
                                // LoginName and the login name resolved above.
                                if ((sendEmailId != ""))
                                {
                                    imp.sendMailAboutPassword(sendEmailId, "changed", strUserName, loginName);
                                }
                            }
                            else
                            {
                                // Reached only when ChangeUserPassword returns false, which
                                // happens only for an empty new password.
                                errlabel.Text = "The password you enter is incorrect.";
                            }
                        }
                        else
                        {
                            errlabel.Text = "Please, Check password policy!";
                        }
                    }
                }
                else
                {
                    // The label texts are trimmed of their trailing colons so that the message
                    // names the two fields.
                    errlabel.Text = ("The Value from textbox " 
                                + (lblNewPassword.Text.TrimEnd(':') + (" and The Value from textbox " 
                                + (Label2.Text.TrimEnd(':') + "  must be Equal "))));
                }
            }
            else
            {
                errlabel.Text = "Current password do not match.";
            }
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click", ex.ToString());
        }
    }
    
    protected void btnCancle_Click(object sender, System.EventArgs e)
    {
        Response.Redirect("DynamicLogin.html");
    }
    
    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        // Clears the three password boxes and any message. Nothing is read from or written to the
        // database.
        txtCurrentPass.Text = "";
        txtNewPass.Text = "";
        txtConfNewPass.Text = "";
        errlabel.Text = "";
    }
}
