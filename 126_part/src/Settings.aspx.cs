/*
 * Lets a user change their password. Page_Load picks the user from session, preferring TempUserID
 * (matched on Login) over LoginId (matched on Id), and stores that key and the user's email in
 * fields. ASP.NET runs Page_Load before postback events on each request, so
 * btnSubmitPassword_Click and ChangeUserPassword can then read those fields. The submit handler
 * compares the MD5 hex of the entered current password with the stored value and checks the
 * confirmation. It then either hands the change to PasswordPolicyRepository when the session
 * policy flag is set, or checks a regex built from PasswordSetting and writes the new hash itself
 * through ChangeUserPassword.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using PasswordPolicyCL;
using GenericUpload;
using System.Security.Cryptography;
public partial class Settings : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Shared command object; Page_Load, ChangeUserPassword and the submit handler each replace it
    /// with a new command before running their query.
    /// </summary>
    OdbcCommand cmd = new OdbcCommand();
    System.Data.DataSet ds = new System.Data.DataSet();
    CLImport.TestMailImport imp = new CLImport.TestMailImport();
    OdbcDataAdapter da;
    OdbcDataReader rdr;
    /// <summary>
    /// Stays empty until Page_Load reads the connection string, so every database call depends on
    /// Page_Load having run first.
    /// </summary>
    string strConn = "";

    /// <summary>
    /// At most one of strLoginId and strLogintextboxValue is set per request. The query methods
    /// test strLoginId first and then fall back to the Login-based key.
    /// </summary>
    private string strLoginId;
    private string oldPassword;
    private string newPassword;
    private string confNewPassword;
    private string userOldPassword;
    /// <summary>
    /// Remains null when USERMASTER returns no email for the user.
    /// </summary>
    private string sendEmailId;
    private string strLogintextboxValue;
    private string loginName;
    private bool result;
    private bool pass;
    /// <summary>
    /// A new page instance is built for each request, so this starts false on every postback and
    /// becomes true only after a hash match.
    /// </summary>
    private bool oldResult;
    private bool isPasswordPolicyOn;

    private void Page_PreInit(Object sender, EventArgs e)
    {

    }

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        // A newUser value of "1" in the query string shows the cancel button, which leads back to
        // the login page.
        string str = Request.QueryString["newUser"];
        if (str == "1")
        {
            btnCancle.Visible = true;
        }
        OdbcConnection con = new OdbcConnection(strConn);
       
            OdbcConnection userCon;
            userCon = new OdbcConnection(strConn);
            exp.WriteToLog("In Page_Load", "Settings.aspx(changePassword)page");

            // A temporary user id takes precedence over LoginId, so a session holding both is
            // treated as the Login-keyed user.
            if ((string)Session["TempUserID"] != null)
            {
                strLogintextboxValue = Session["TempUserID"].ToString();
                userCon.Open();
                cmd = new OdbcCommand("SELECT EmailId FROM USERMASTER WHERE Login = ?", userCon);
                cmd.Parameters.AddWithValue("@Login", strLogintextboxValue);
                // The scalar query runs a second time to read the value, and the field keeps null
                // when no row matches.
                if (cmd.ExecuteScalar() != null)
                {
                    sendEmailId = cmd.ExecuteScalar().ToString();
                }
                userCon.Close();
                // ReturnMessage comes from the query string, so it is HTML-encoded before it is
                // placed in the label.
                errlabel.Text = HttpUtility.HtmlEncode(Request.QueryString["ReturnMessage"]);
            }
            else if ((string)Session["LoginId"] != null)
            {
                // Signed-in path: the user is keyed by the Id column instead of Login.
                strLoginId = (string)Session["LoginId"];
                userCon.Open();
                cmd = new OdbcCommand("SELECT EmailId FROM USERMASTER WHERE Id = ?", userCon);
                cmd.Parameters.AddWithValue("@Id", strLoginId);
                if (cmd.ExecuteScalar() != null)
                {
                    sendEmailId = cmd.ExecuteScalar().ToString();
                }
                userCon.Close();
                exp.WriteToLog("In Page_Load", "Settings.aspx Send");
            }
    }
   
    /// <summary>
    /// Hashes newPass and stores it for the key chosen in Page_Load. Returns false only when
    /// newPass is null or empty. The affected-row count decides only whether the query is logged,
    /// not the result.
    /// </summary>
    private bool ChangeUserPassword(string oldPass, string newPass)
    {

        OdbcConnection oDbCnn;
        oDbCnn = new OdbcConnection(strConn);
        int iRowAff = 0;
        if (newPass != null && newPass.Length > 0)
        {
            string Query = "";
            string keyValue = "";
            
            // Stored passwords are MD5 digests of the ASCII bytes, written as lowercase hex.
            MD5 md5 = new MD5CryptoServiceProvider();
            md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(newPass));
            byte[] result = md5.Hash;
            
            StringBuilder strBuilder = new StringBuilder();
            // Each of the 16 digest bytes becomes two hex digits ("x2"), so byte 10 gives "0a" and
            // the whole result is 32 characters.
            for (int i = 0; i < result.Length; i++)
            {
                strBuilder.Append(result[i].ToString("x2"));
            }
            
            newPass = strBuilder.ToString();

            // Same key choice as Page_Load and the submit handler: Id when strLoginId is set,
            // otherwise Login.
            if (!string.IsNullOrEmpty(strLoginId))
            {
                Query = "Update Usermaster set Password = ? where Id = ?";
                keyValue = strLoginId;
            }
            else if (!string.IsNullOrEmpty(strLogintextboxValue))
            {
                Query = "Update Usermaster set Password = ? where Login = ?";
                keyValue = strLogintextboxValue;
            }

            oDbCnn.Open();
            cmd = new OdbcCommand(Query, oDbCnn);
            cmd.Parameters.AddWithValue("@Password", newPass);
            cmd.Parameters.AddWithValue("@Key", keyValue);

            iRowAff = cmd.ExecuteNonQuery();

            if (iRowAff != 0)
            {
                exp.WriteToLog(" In ChangeUserPassword() in Setting.aspx", "'" + Query + "'");
            }
            oDbCnn.Close();

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Sends the user to the PasswordPolicyToUser page.
    /// </summary>
    protected void LnkChangePass_Click(object sender, EventArgs e)
    {
        Response.Redirect("PasswordPolicyToUser");
    }
    
    protected void btnSubmitPassword_Click(object sender, EventArgs e)
    {
        try
        {
            OdbcConnection conn = new OdbcConnection(strConn);
            conn.Open();
            string query = string.Empty;
            string keyValue = string.Empty;
            
            //Error Message Diasappear
            errlabel.Text = "";

            // Get the User Old Password Which is stored In The Database
            if (!string.IsNullOrEmpty(strLoginId))
            {
                query = "SELECT Password FROM USERMASTER WHERE Id = ?";
                keyValue = strLoginId;

                // For Id-keyed users, the login name is looked up separately. It is needed as
                // UserName in the policy model and for the confirmation mail.
                loginName = genClass.ReturnScaler(strConn, string.Format("select [Login] from UserMaster where id='{0}'", strLoginId));

                exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click in If", "strLoginId - >'" + strLoginId + "' and loginName -> " + loginName + " ");
            }
            else if (!string.IsNullOrEmpty(strLogintextboxValue))
            {
                query = "SELECT Password FROM USERMASTER WHERE  Login = ?";
                keyValue = strLogintextboxValue;
                loginName = strLogintextboxValue;

                exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click in else if", "strLogintextboxValue - >'" + strLogintextboxValue + "' and loginName -> " + strLogintextboxValue + " ");
            }

            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Key", keyValue);
            // When no row matches, userOldPassword stays null and the comparison below fails with
            // "Current password do not match."
            if (cmd.ExecuteScalar() != null)
            {
                userOldPassword = cmd.ExecuteScalar().ToString();
            }
            conn.Close();

            oldPassword = txtCurrentPass.Text;
            newPassword = txtNewPass.Text;
            confNewPassword = txtConfNewPass.Text;
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click ", "oldPassword received");
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click ", "newPassword received");
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click ", "confNewPassword received");

            // The entered current password is hashed the same way ChangeUserPassword hashes new
            // ones, so the two hex strings can be compared directly.
            MD5 md5 = new MD5CryptoServiceProvider();
            md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(oldPassword));
            byte[] getHashofOldPassword = md5.Hash;

            StringBuilder strB = new StringBuilder();
            for (int i = 0; i < getHashofOldPassword.Length; i++)
            {
                strB.Append(getHashofOldPassword[i].ToString("x2"));
            }
            oldPassword = strB.ToString();
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click", "After MD5 hashcode of oldPassword computed");
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click", "After MD5 hashcode of userOldPassword read");

            // string.Equals is an ordinal, case-sensitive comparison, so it matches only the
            // lowercase hex form produced above.
            if (oldPassword.Equals(userOldPassword))
            {
                oldResult = true;
                exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click", "oldResult = true");
            }    
                    
            if (oldResult)
            {
                // The textboxes are compared as entered, before any hashing.
                if (txtConfNewPass.Text == txtNewPass.Text)
                {
                    bool chckPassStrenght = false;
                    // Convert.ToBoolean returns false for a missing (null) session value, so
                    // without the flag the local regex path is used.
                    isPasswordPolicyOn = Convert.ToBoolean(Session["isApplyPasswordPolicyOn"]);
                    if (isPasswordPolicyOn)
                    {
                        exp.WriteToLog(" In  if (isPasswordPolicyOn) in Setting.aspx", "Setting.aspx");
                        PasswordPolicyCL.Models.ChangePasswordModel changePasswordModel = new PasswordPolicyCL.Models.ChangePasswordModel();
                        changePasswordModel.UserName = loginName;
                        // The policy model receives the plain-text passwords from the textboxes,
                        // not the hashes.
                        changePasswordModel.CurrentPassword = txtCurrentPass.Text;
                        changePasswordModel.NewPassword = txtNewPass.Text;
                        changePasswordModel.ConfirmNewPassword = txtConfNewPass.Text;

                        PasswordPolicyRepository passwordPolicyRepository = new PasswordPolicyRepository();

                        string isPwdChanged = string.Empty;
                        string sendEmailToUser = string.Empty;

                        string toEmail = string.Empty;
                        string bodyText = string.Empty;
                        bool isFollowsPasswordPolicy = false;
                        isFollowsPasswordPolicy = PasswordPolicyHelper.CheckPasswordPolicy(changePasswordModel.NewPassword);
                        exp.WriteToLog(" In  if (isFollowsPasswordPolicy) in Setting.aspx", "Setting.aspx"+ isFollowsPasswordPolicy);
                        if (isFollowsPasswordPolicy)
                        {
                            // The repository reports its outcome through the ref strings: a status
                            // message, the recipient address and the mail body.
                            passwordPolicyRepository.ChangePassword(changePasswordModel,false, ref isPwdChanged, ref sendEmailToUser,ref toEmail, ref bodyText);
                            
                            if (!string.IsNullOrEmpty(isPwdChanged))
                            {
                                // Success is recognised by the message text containing
                                // "successfully", and a mail is sent only when both the address
                                // and the body were returned.
                                if (isPwdChanged.Contains("successfully") && !string.IsNullOrEmpty(toEmail) && !string.IsNullOrEmpty(bodyText))
                                {
                                    PasswordPolicyCL.SelsalixDetails selsalixDetails = new PasswordPolicyCL.SelsalixDetails();
                                    selsalixDetails.SendMail(new PasswordPolicyCL.MailDetails { ToEmailID = toEmail, Subject = "Change Password", MessageBody = bodyText });
                                    exp.WriteToLog("in if (isFollowsPasswordPolicy) of btnSubmitPassword_Click after selsalixDetails.SendMail() ", "Settings.aspx");
                                    // A temporary user is sent to the login page with the message
                                    // carried in session, while a signed-in user stays here and
                                    // sees it in green.
                                    if (Session["TempUserID"] != null)
                                    {
                                        Session["ErrorMessagePasswordPoly"] = isPwdChanged;
                                        Response.Redirect("DynamicLogin.html");
                                    }
                                    else if ((string)Session["LoginId"] != null)
                                    {
                                        errlabel.Text = isPwdChanged;
                                        errlabel.ForeColor = System.Drawing.Color.Green;
                                    }
                                }
                                else
                                {
                                    errlabel.Text = isPwdChanged;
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
                        // Used only as the display name passed to the change-notification mail.
                        string userName = (string)Session["LoginName"];
                        PasswordSetting setting = Helper.GetPasswordSetting();
                        StringBuilder passwordRE = new StringBuilder(string.Empty);
                        if (setting.SpecialLength != 0)
                        {
                            chckPassStrenght = true;
                        }
                        // With MinLength 8 and MaxLength 16, the tripled braces yield
                        // "(?=^.{8,16}$)". NumsLength 1 then adds "(?=(?:.*?\d){1})", requiring
                        // one digit somewhere.
                        passwordRE.Append($@"(?=^.{{{setting.MinLength},{setting.MaxLength}}}$)");
                        passwordRE.Append($@"(?=(?:.*?\d){{{setting.NumsLength}}})");
                        if (setting.Lowercaselength > 0)
                        {
                            passwordRE.Append($@"(?=.*[a-z]){{{setting.Lowercaselength}}}");
                        }
                        passwordRE.Append($@"(?=(?:.*?[A-Z]){{{setting.UpperLength}}})");
                        // A non-zero SpecialLength requires at least one of SpecialChars.
                        // Otherwise the pattern instead limits the whole password to digits,
                        // letters and SpecialChars, with no whitespace.
                        if (chckPassStrenght)
                        {
                            passwordRE.Append("(?=.*[" + setting.SpecialChars + "])");
                        }
                        else
                        {
                            passwordRE.Append(@"(?!.*\s)[0-9a-zA-Z" + setting.SpecialChars + "]*$");
                        }
                        // Regex.IsMatch tests the plain new password, and every lookahead must
                        // hold for the match to succeed.
                        if (System.Text.RegularExpressions.Regex.IsMatch(newPassword, passwordRE.ToString()))
                        {
                            // Passes the plain new password; ChangeUserPassword hashes it before
                            // the update.
                            result = ChangeUserPassword(oldPassword, newPassword);
                            if (result)
                            {
                                errlabel.Text = "Your password has been changed successfully.";
                                errlabel.ForeColor = System.Drawing.Color.Green;
                                // send a mail to the user to change the password
                                if (sendEmailId != "")
                                {
                                    // Mails the user at the address Page_Load loaded, with both
                                    // the session display name and the login name.
                                    imp.sendMailAboutPassword(sendEmailId, "changed", userName, loginName);
                                }
                            }
                            else
                            {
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
                    // The message names the two fields by their label texts, with any trailing
                    // colon trimmed off.
                    errlabel.Text = "The Value from textbox " + lblNewPassword.Text.TrimEnd(':') + " and The Value from textbox " + Label2.Text.TrimEnd(':') + "  must be Equal ";
                }
            }
            else
            {
                errlabel.Text = "Current password do not match.";
            }
        }
            
        catch (Exception ex)
        {
            // Any exception is only written to the log; no message is set on the page here.
            exp.WriteToLog(" Settings.aspx.cs : in btnSubmitPassword_Click", ex.ToString());
        }
    }

    /// <summary>
    /// This function used to redirect the Login Page
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnCancle_Click(object sender, EventArgs e)
    {
        Response.Redirect("DynamicLogin.html");
    }

    /// <summary>
    /// This function used to reset the password
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtCurrentPass.Text = "";
        txtNewPass.Text = "";
        txtConfNewPass.Text = "";
        errlabel.Text = "";
    }
}
