/*
 * Changes a user's password, either for a logged-in user (Session["LoginId"], matched on the
 * UserMaster Id) or for a user held during login (Session["TempUserID"], matched on Login).
 * Page_Load decides which applies and reads the user's email. The submit handler compares the MD5
 * hex of the typed current password with the stored value and checks that the two new-password
 * boxes agree. When Session["isApplyPasswordPolicyOn"] is true it hands the change to
 * PasswordPolicyCL. Otherwise it validates against a regex built from Helper.GetPasswordSetting,
 * stores the hash through ChangeUserPassword and mails a notice. Each request gets a fresh page
 * object, so the click handlers rely on the fields Page_Load sets.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;

public partial class Settings : System.Web.UI.Page
{
    #region "Global Declaration."
    Export exp = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Shared command object that each method replaces with its own query.
    /// </summary>
    OdbcCommand cmd = new OdbcCommand();
    private OdbcDataAdapter da;
    OdbcDataReader rdr;
    private string strConn = "";
    DataSet ds = new DataSet();
    string strLoginId;
    string oldPassword;
    string newPassword;
    string confNewPassword;
    string userOldPassword;
    string sendEmailId;
    string strLogintextboxValue;
    string loginName;
    bool result;
    bool pass;
    /// <summary>
    /// Starts false on every request and is set true only when the hashed current password matches
    /// the stored one.
    /// </summary>
    bool oldResult;
    bool isPasswordPolicyOn;
    private CLImport.TestMailImport imp = new CLImport.TestMailImport();
    #endregion "Global Declaration."

    private void Page_PreInit(object sender, EventArgs e)
    {

    }
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        // newUser=1 shows the cancel button, which returns to the login page.
        string paramValue = Request.QueryString["newUser"];
        if (paramValue == "1")
        {
            btnCancle.Visible = true;
        }

        OdbcConnection conn;
        conn = new OdbcConnection(strConn);
        OdbcConnection conn1 = new OdbcConnection(strConn);
        exp.WriteToLog("In Page_Load", "Settings.aspx(changePassword)page");
        // LoginId takes precedence when both session values are present.
        if (Session["LoginId"] != null)
        {
            strLoginId = (string)Session["LoginId"];
            conn1.Open();
            cmd = new OdbcCommand("SELECT EmailId FROM USERMASTER WHERE Id = ?", conn1);
            cmd.Parameters.AddWithValue("@Id", strLoginId);
            // sendEmailId stays null when no row matches. Because ExecuteScalar runs twice, a NULL
            // column value converts to "".
            if (cmd.ExecuteScalar() != null)
            {
                sendEmailId = cmd.ExecuteScalar().ToString();
            }
            conn1.Close();
            exp.WriteToLog("In Page_Load", "Settings.aspx Send");
        }
        else if (Session["TempUserID"] != null)
        {
            strLogintextboxValue = Session["TempUserID"].ToString();
            conn1.Open();
            cmd = new OdbcCommand("SELECT EmailId FROM USERMASTER WHERE Login = ?", conn1);
            cmd.Parameters.AddWithValue("@Login", strLogintextboxValue);
            if (cmd.ExecuteScalar() != null)
            {
                sendEmailId = cmd.ExecuteScalar().ToString();
            }
            conn1.Close();
            // The ReturnMessage query value is HTML-encoded before it is shown.
            errlabel.Text = Server.HtmlEncode(Request.QueryString["ReturnMessage"]);
        }
    }

    #region "Procedures"

    /// <summary>
    /// Hashes newPass and writes it to Usermaster, keyed by Id when strLoginId is set and otherwise
    /// by Login. It returns true for any non-empty newPass whatever the number of rows updated, and
    /// false for null or empty input.
    /// </summary>
    private bool ChangeUserPassword(string oldPass, string newPass)
    {
        OdbcConnection conn;
        conn = new OdbcConnection(strConn);
        int a = 0;
        if (((newPass != null) && (newPass.Length > 0)))
        {
            string query = "";
            string queryValue = "";
            MD5 md5Hash = MD5.Create();
            // Convert the input string to a byte array and hash it.
            byte[] data = md5Hash.ComputeHash(Encoding.ASCII.GetBytes(newPass));
            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte (byte 10 becomes "0a"), so the
                // 16-byte MD5 digest becomes 32 characters.
                sBuilder.Append(data[i].ToString("x2"));
            }
            newPass = sBuilder.ToString();
            if (!string.IsNullOrEmpty(strLoginId))
            {
                query = "Update Usermaster set Password = ? where Id = ?";
                queryValue = strLoginId;
            }
            else if (!string.IsNullOrEmpty(strLogintextboxValue))
            {
                query = "Update Usermaster set Password = ? where Login = ?";
                queryValue = strLogintextboxValue;
            }

            conn.Open();
            cmd = new OdbcCommand(query, conn);
            // Bound by position: the password first, then the Id or Login.
            cmd.Parameters.AddWithValue("@Password", newPass);
            cmd.Parameters.AddWithValue("@Value", queryValue);
            a = cmd.ExecuteNonQuery();
            if (a != 0)
            {
                // Logs only when at least one row changed.
                exp.WriteToLog(" In ChangeUserPassword() in Setting.aspx", "'" + query + "'");
            }
            conn.Close();

            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion


    #region "Controll events"
    protected void LnkChangePass_Click(object sender, EventArgs e)
    {
        Response.Redirect("PasswordPolicyToUser");
    }

    /// <summary>
    /// Handles the submit button; any exception is caught and logged.
    /// </summary>
    protected void btnSubmitPassword_Click(object sender, EventArgs e)
    {
        try
        {
            OdbcConnection conn;
            conn = new OdbcConnection(strConn);
            conn.Open();

            string SelectQuery = "";
            string selectValue = "";
            errlabel.Text = "";


            if (!string.IsNullOrEmpty(strLoginId))
            {
                SelectQuery = "SELECT Password FROM USERMASTER WHERE Id = ?";
                selectValue = strLoginId;
                // Looks up the login name for the Id, with single quotes doubled, so the policy
                // library and the mail can use the login name.
                loginName = genClass.ReturnScaler(strConn, string.Format("select [Login] from UserMaster where id='{0}'", strLoginId.Replace("'", "''")));
                exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click in If", "strLoginId - >'" + strLoginId + "' and loginName -> " + loginName + " ");
            }
            else if (!string.IsNullOrEmpty(strLogintextboxValue))
            {
                SelectQuery = "SELECT Password FROM USERMASTER WHERE  Login = ?";
                selectValue = strLogintextboxValue;
                loginName = strLogintextboxValue;
                exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click in else if", "strLogintextboxValue - >'" + strLogintextboxValue + "' and loginName -> " + strLogintextboxValue + " ");
            }

            cmd = new OdbcCommand(SelectQuery, conn);
            cmd.Parameters.AddWithValue("@Value", selectValue);
            // If no row matches, userOldPassword stays null and the comparison below fails, which
            // shows "Current password do not match."
            if (cmd.ExecuteScalar() != null)
            {
                userOldPassword = cmd.ExecuteScalar().ToString();
            }
            conn.Close();

            oldPassword = txtCurrentPass.Text;
            newPassword = txtNewPass.Text;
            confNewPassword = txtConfNewPass.Text;

            MD5 md5Hash = MD5.Create();
            // Convert the input string to a byte array and hash it.
            byte[] data = md5Hash.ComputeHash(Encoding.ASCII.GetBytes(oldPassword));
            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            oldPassword = sBuilder.ToString();

            // Ordinal, case-sensitive comparison, so the stored value must be lowercase hex to
            // match.
            if (oldPassword.Equals(userOldPassword))
            {
                oldResult = true;
                exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click", "oldResult = true");
            }

            if (oldResult)
            {
                if (txtConfNewPass.Text == txtNewPass.Text)
                {
                    bool isSpecial = false;
                    // Convert.ToBoolean returns false for a missing session value, which selects
                    // the regex path.
                    isPasswordPolicyOn = Convert.ToBoolean(Session["isApplyPasswordPolicyOn"]);
                    if (isPasswordPolicyOn)
                    {
                        exp.WriteToLog(" In  if (isPasswordPolicyOn) in Setting.aspx", "Setting.aspx");
                        // The library receives the plain typed passwords, not the hashes.
                        PasswordPolicyCL.Models.ChangePasswordModel model = new PasswordPolicyCL.Models.ChangePasswordModel();
                        model.UserName = loginName;
                        model.CurrentPassword = txtCurrentPass.Text;
                        model.NewPassword = txtNewPass.Text;
                        model.ConfirmNewPassword = txtConfNewPass.Text;

                        PasswordPolicyCL.PasswordPolicyRepository cpRepo = new PasswordPolicyCL.PasswordPolicyRepository();
                        string msg = string.Empty;
                        string errMsg = string.Empty;
                        string recipient = string.Empty;
                        string body = string.Empty;

                        bool isFollowsPasswordPolicy = false;
                        isFollowsPasswordPolicy = PasswordPolicyCL.PasswordPolicyHelper.CheckPasswordPolicy(model.NewPassword);
                        exp.WriteToLog(" In  if (isFollowsPasswordPolicy) in Setting.aspx", "Setting.aspx" + isFollowsPasswordPolicy);
                        if (isFollowsPasswordPolicy)
                        {
                            cpRepo.ChangePassword(model, false, out errMsg, out msg, out recipient, out body);
                            if (!string.IsNullOrEmpty(errMsg))
                            {
                                // Success is recognized only when errMsg contains "successfully"
                                // and a recipient and body were returned; any other non-empty
                                // errMsg is shown as an error.
                                if (errMsg.Contains("successfully") && !string.IsNullOrEmpty(recipient) && !string.IsNullOrEmpty(body))
                                {
                                    PasswordPolicyCL.SelsalixDetails selsalixDetails = new PasswordPolicyCL.SelsalixDetails();
                                    selsalixDetails.SendMail(new PasswordPolicyCL.MailDetails()
                                    {
                                        ToEmailID = recipient,
                                        Subject = "Change Password",
                                        MessageBody = body
                                    });
                                    exp.WriteToLog("in if (isFollowsPasswordPolicy) of btnSubmitPassword_Click after selsalixDetails.SendMail() ", "Settings.aspx");

                                    // A user held during login is sent back to the login page,
                                    // with the message passed in session.
                                    if (Session["TempUserID"] != null)
                                    {
                                        Session["ErrorMessagePasswordPoly"] = errMsg;
                                        Response.Redirect("DynamicLogin.html");
                                    }
                                    else if (Session["LoginId"] != null)
                                    {
                                        this.errlabel.Text = errMsg;
                                        this.errlabel.ForeColor = System.Drawing.Color.Green;
                                    }
                                }
                                else
                                {
                                    this.errlabel.Text = errMsg;
                                }
                            }
                            else
                            {
                                this.errlabel.Text = "Password does not follows password policy.";
                            }
                        }
                        else
                        {
                            this.errlabel.Text = "Please, Check password policy!";
                        }
                    }
                    else
                    {
                        // This local shadows the loginName field; the mail call below receives
                        // both, the session LoginName and this.loginName.
                        string loginName = (string)Session["LoginName"];
                        PasswordSetting policySetting = Helper.GetPasswordSetting();
                        StringBuilder sbMatch = new StringBuilder(string.Empty);

                        if (policySetting.SpecialLength != 0)
                        {
                            isSpecial = true;
                        }
                        // With MinLength 8, MaxLength 16, NumsLength 1, Lowercaselength 1 and
                        // UpperLength 1, the pattern begins
                        // "(?=^.{8,16}$)(?=(?:.*?\d){1})(?=.*[a-z]){1}(?=(?:.*?[A-Z]){1})". The ^
                        // in the first lookahead pins every later part to the start of the input.
                        sbMatch.Append("(?=^.{" + policySetting.MinLength + "," + policySetting.MaxLength + "}$)");
                        // A count of 0 gives {0}, which matches any input, so no digit is then
                        // required.
                        sbMatch.Append("(?=(?:.*?\\d){" + policySetting.NumsLength + "})");
                        if (policySetting.Lowercaselength > 0)
                        {
                            sbMatch.Append("(?=.*[a-z]){" + policySetting.Lowercaselength + "}");
                        }
                        sbMatch.Append("(?=(?:.*?[A-Z]){" + policySetting.UpperLength + "})");
                        if (isSpecial)
                        {
                            sbMatch.Append("(?=.*[" + policySetting.SpecialChars + "])");
                        }
                        else
                        {
                            // When no special character is required, the password must have no
                            // whitespace and contain only letters, digits and the listed
                            // characters through to its end.
                            sbMatch.Append("(?!.*\\s)[0-9a-zA-Z" + policySetting.SpecialChars + "]*$");
                        }
                        if (Regex.IsMatch(newPassword, sbMatch.ToString()))
                        {
                            // The new password is passed in plain text; ChangeUserPassword hashes
                            // it.
                            result = ChangeUserPassword(oldPassword, newPassword);
                            if (result)
                            {
                                errlabel.Text = "Your password has been changed successfully.";
                                errlabel.ForeColor = System.Drawing.Color.Green;

                                // A notice is mailed only when an email address was found in
                                // Page_Load.
                                if (sendEmailId != "")
                                {
                                    imp.sendMailAboutPassword(sendEmailId, "changed", loginName, this.loginName);
                                }
                            }
                            else
                            {
                                errlabel.Text = "The password you enter is incorrect.";
                            }
                        }
                        else
                        {
                            this.errlabel.Text = "Please, Check password policy!";
                        }
                    }
                }
                else
                {
                    // The message uses the two label captions with their trailing colons removed.
                    errlabel.Text = "The Value from textbox " + lblNewPassword.Text.TrimEnd(':') + " and The Value from textbox " + Label2.Text.TrimEnd(':') + "  must be Equal ";
                }
            }
            else
            {
                errlabel.Text = "Current password do not match.";
            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click", exc.ToString());
        }
    }
    protected void btnCancle_Click(object sender, EventArgs e)
    {
        Response.Redirect("DynamicLogin.html");
    }
    /// <summary>
    /// Clears the three password boxes and the message label.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtCurrentPass.Text = "";
        txtNewPass.Text = "";
        txtConfNewPass.Text = "";
        errlabel.Text = "";
    }
    #endregion

}
