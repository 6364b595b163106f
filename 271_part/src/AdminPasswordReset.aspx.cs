/*
 * Lets an administrator reset a chosen user's password, or the user's whole module, through the
 * password-policy repository, and mail the outcome to that user. Page_Load reads the
 * ApplyPasswordPolicy setting on every request, because the field is not kept between postbacks
 * and both event handlers branch on it. Choosing an access group fills the user list, either from
 * every user found in the policy table or from that group's users. Saving passes the selected
 * login and the client IP from getIPAdd to ResetPassowrd, and mails the result when the repository
 * returns an address and a message body. executeScalar reads single values from the policy
 * database, whose connection string is named in app settings.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Security.Cryptography;

using PasswordPolicyCL;
using PasswordPolicyCL.Models;
public partial class AdminPasswordReset : System.Web.UI.Page
{
    private GenClass objGen = new GenClass();
    
    private Export exp = new Export();
    /// <summary>
    /// pageName, msg, emailID and MailMsg are filled by ResetPassowrd through ref parameters; the
    /// page reads msg, emailID and MailMsg afterwards.
    /// </summary>
    private string pageName = string.Empty;
    private string msg = string.Empty;
    private string emailID = string.Empty;
    private string MailMsg = string.Empty;
    string UserID = "";
    string strQuery = "";
    string strUserIDPassPoly = string.Empty;
    /// <summary>
    /// constr is set only when the PasswordPolicyDbConnStrNameKey app setting is present, and stays
    /// an empty string otherwise.
    /// </summary>
    string constr = "";
    /// <summary>
    /// ODBC connection string passed to getIPAdd to read the IPADDRESS setting.
    /// </summary>
    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    PasswordPolicyRepository ppRepository = new PasswordPolicyRepository();
    /// <summary>
    /// Holds the settings row's value; only a case-insensitive "TRUE" switches on the policy
    /// branches, and a missing row leaves it empty, which counts as off.
    /// </summary>
    private string strApplyPasswordPolicy = "";
    private string strConn = "";
    private string pwdPolicyConStrName;
    private OdbcConnection con;
    CLImport.TestMailImport tmi = new CLImport.TestMailImport();



    #region "PageLoad"
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read before the postback check so that every event handler sees the current setting.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        con = new OdbcConnection(strConn);
        con.Open();
        OdbcCommand CmdPasswordPolicy = new OdbcCommand("select name from settings where id = 'ApplyPasswordPolicy'", con);
        if (CmdPasswordPolicy.ExecuteScalar() != null)
        {
            strApplyPasswordPolicy = CmdPasswordPolicy.ExecuteScalar().ToString();
        }
        con.Close();

        // The group list is bound only on first load; view state keeps its items across postbacks.
        if (!IsPostBack)
        {
            lblSuccessMessage.Text = "";
            lblErrorMessage.Text = "";

            strQuery = " select distinct UserGroup from UserType order by UserGroup";
            cmbAccessFor.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            cmbAccessFor.DataTextField = "UserGroup";
            cmbAccessFor.DataValueField = "UserGroup";
            cmbAccessFor.DataBind();
            cmbAccessFor.Items.Insert(0, "Select Access For");
            cmbAccessFor.SelectedValue = "0";
        }
    }
    #endregion

    #region "cmbAccessFor_SelectedIndexChanged"
    protected void cmbAccessFor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            string strPWDPolicyDbConnName = "PasswordPolicyDbConnStrNameKey";           

            // The app setting gives the name of a ConnectionStrings entry, not the connection
            // string itself.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[strPWDPolicyDbConnName]))
            {
                pwdPolicyConStrName = ConfigurationManager.AppSettings[strPWDPolicyDbConnName];
                constr = ConfigurationManager.ConnectionStrings[pwdPolicyConStrName].ToString();
            }
            // With the policy on, the selected group is not used, and the list holds every
            // UserMaster row whose ID appears in the policy table.
            if (strApplyPasswordPolicy.ToUpper().Equals("TRUE"))
            {
                // STUFF replaces the leading comma with a space, so UserIDs A and B give "
                // 'A','B'", ready for an IN list.
                strUserIDPassPoly = executeScalar(constr, "select stuff( ( select distinct ','+''''+ UserID +'''' from  PAASSWORDPOLICY for xml path('')),1,1,' ') as Username");
                if (string.IsNullOrEmpty(strUserIDPassPoly.Trim()))
                {
                    strUserIDPassPoly = "NULL";
                }
                // If the policy table is empty the list is NULL, so the IN clause matches no user.
                strQuery = " select usermaster.Login as ID ,UserMaster.name from UserMaster where ID in(" + strUserIDPassPoly + ") order by UserMaster.name ASC";
                ddlUsers.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                ddlUsers.DataTextField = "Name";
                // Item values are logins and texts are names; btnSave_Click sends the value to the
                // repository.
                ddlUsers.DataValueField = "ID";
                ddlUsers.DataBind();
                // Placeholder at index 0, which btnSave_Click reads as no user chosen.
                ddlUsers.Items.Insert(0, "Select User ");
            }
            else
            {
                // Without the policy, users are those whose type maps to a UserType row in the
                // chosen group; quotes in the group value are doubled.
                strQuery = " select usermaster.Login as ID ,UserMaster.name from UserMaster,UserType where usermaster.type = usertype.ID and UserType.UserGroup='" + cmbAccessFor.SelectedValue.Replace("'", "''") + "' order by UserMaster.name ASC";
                ddlUsers.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                ddlUsers.DataTextField = "Name";
                ddlUsers.DataValueField = "ID";
                ddlUsers.DataBind();
                ddlUsers.Items.Insert(0, "Select User ");
                ddlUsers.Focus();
            }


            
        }
        catch (Exception Ex)
        {
            // Errors are only logged, so the user list keeps whatever it held before.
            exp.WriteToLog("cmbAccessFor_SelectedIndexChanged()", Ex.Message);
        }
    }
    #endregion

    #region "btnSave_Click"
    protected void btnSave_Click(object sender, EventArgs e)
    {
        // Stays false when the chosen value is neither "1" nor "2".
        bool isModuleReset = false;
        lblSuccessMessage.Text = "";
        lblErrorMessage.Text = "";
        if (ddlUsers.SelectedIndex != 0)
        {


            // Value 1 resets the password only and value 2 resets the whole module. With no option
            // chosen, the admin is asked to choose one.
            if (RadioButtonListOption.SelectedItem == null)
            {
                lblErrorMessage.Text = "Please select a reset option";
                return;
            }
            if (RadioButtonListOption.SelectedItem.Value == "1")
            {
                isModuleReset = false;
            }
            else if (RadioButtonListOption.SelectedItem.Value == "2")
            {
                isModuleReset = true;
            }

            if (ddlUsers.SelectedItem !=null)
            {
                string str = ddlUsers.SelectedItem.Value;
                UserID = str;
            }
            // With the policy on, the reset runs directly; otherwise the login is first looked up
            // in PAASSWORDPOLICY and the reset happens only if found.
            if (strApplyPasswordPolicy.ToUpper().Equals("TRUE"))
            {
                //Create reset password object
                ResetuserPassowrd resetPassobj = new ResetuserPassowrd();
                resetPassobj.UserName = UserID;
                resetPassobj.IpAddress = getIPAdd(strConnectionString);
                resetPassobj.isHoleModuleReset = isModuleReset;
                // Outcome is reported only through the ref parameters.
                ppRepository.ResetPassowrd(resetPassobj, false, ref msg, ref pageName, ref emailID, ref MailMsg);

                // An empty msg is treated as failure.
                if (!string.IsNullOrEmpty(msg))
                {
                    // Mail goes out only when both address and body came back; otherwise msg is
                    // shown as an error.
                    if (!string.IsNullOrEmpty(emailID) && !string.IsNullOrEmpty(MailMsg))
                    {
                        string subject = "Admin Reset Password";
                        PasswordPolicyCL.MailDetails Mail = new PasswordPolicyCL.MailDetails();
                        PasswordPolicyCL.SelsalixDetails selsalixDetails = new PasswordPolicyCL.SelsalixDetails();
                        Mail.ToEmailID = emailID;

                        Mail.Subject = subject;
                        Mail.MessageBody = MailMsg;
                        selsalixDetails.SendMail(Mail);
                        exp.WriteToLog(" In btnSave_Click after selsalixDetails.SendMail() function ", "AdminPasswordReset.aspx");
                        Session[name: "ErrorMessagePasswordPoly"] = msg;
                        lblSuccessMessage.Text = msg;
                    }
                    else
                    {
                        lblErrorMessage.Text = msg;
                    }
                }
                else
                {
                    lblErrorMessage.Text = "Please try again";
                }
            }
            else
            {
                try
                {
                    //Connectionstring from AppSetting
                    string strPWDPolicyDbConnName = "PasswordPolicyDbConnStrNameKey";
                    if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[strPWDPolicyDbConnName]))
                    {
                        pwdPolicyConStrName = ConfigurationManager.AppSettings[strPWDPolicyDbConnName];
                        constr = ConfigurationManager.ConnectionStrings[pwdPolicyConStrName].ToString();
                    }



                    // executeScalar returns the first column of the first row (USERID), or "" when
                    // no row matches.
                    string strCmdText = "select USERID,LOGINID From PAASSWORDPOLICY WHERE LOGINID  = '" + ddlUsers.SelectedItem.Value.Replace("'", "''") + "'";
                    string result = executeScalar(constr, strCmdText);

                    if (result != "")
                    {
                        //Create reset password object
                        ResetuserPassowrd resetPassobj = new ResetuserPassowrd();
                        UserID = ddlUsers.SelectedItem.Value;
                        resetPassobj.UserName = UserID;
                        resetPassobj.IpAddress = getIPAdd(strConnectionString);
                        resetPassobj.isHoleModuleReset = isModuleReset;
                        ppRepository.ResetPassowrd(resetPassobj, false, ref msg, ref pageName, ref emailID, ref MailMsg);
                        // No else branch here: an empty msg leaves both labels blank.
                        if (!string.IsNullOrEmpty(msg))
                        {
                            if (!string.IsNullOrEmpty(emailID) && !string.IsNullOrEmpty(MailMsg))
                            {
                                string subject = "Admin Reset Password";
                                PasswordPolicyCL.MailDetails Mail = new PasswordPolicyCL.MailDetails();
                                PasswordPolicyCL.SelsalixDetails selsalixDetails = new PasswordPolicyCL.SelsalixDetails();
                                Mail.ToEmailID = emailID;
                                Mail.Subject = subject;
                                Mail.MessageBody = MailMsg;
                                selsalixDetails.SendMail(Mail);
                                exp.WriteToLog(" In btnSave_Click after selsalixDetails.SendMail() function ", "AdminPasswordReset.aspx");
                                Session[name: "ErrorMessagePasswordPoly"] = msg;
                                lblSuccessMessage.Text = "Password Reset SuccessFully." + msg;
                                exp.WriteToLog("In btnSave_Click after selsalixDetails.SendMail() function", msg);
                            }
                            else
                            {
                                lblErrorMessage.Text = msg;
                                exp.WriteToLog("In btnSave_Click after selsalixDetails.SendMail() function", msg);
                            }
                        }
                    }
                    else
                    {
                        exp.WriteToLog("btnSave_Click", " Password Mail Sending Failed");
                        lblErrorMessage.Text = "";
                        // The first assignment is overwritten immediately by this message.
                        lblErrorMessage.Text = "Sorry,Error while updating this User. ";
                        exp.WriteToLog("This User is not Indified in Password Policy Database. ", "");
                    }
                }
                catch (Exception ex)
                {

                    // Exceptions rethrown by executeScalar end here; they are logged and no label
                    // message is set.
                    exp.WriteToLog("btnSave_Click()", ex.Message);
                }
                
            }
        }
        else
        {
            // Drops the label's last character, so "User:" gives "Please select any one User to
            // reset password ".
            lblErrorMessage.Text = "Please select any one " + lblName.Text.Substring(0, lblName.Text.Length - 1) + " to reset password ";
        }
    }
    #endregion

    #region "GeneratePassword"
    /// <summary>
    /// Builds a random password of limit characters from 69 symbols (10 digits, 7 punctuation marks
    /// and 26 letters in each case); a limit of 0 or less gives "".
    /// </summary>
    public static string GeneratePassword(int limit)
    {
        string _allowedChars = "1 2 3 4 5 6 7 8 9 0 ! @ # $ % & ?"; 
        _allowedChars += " a b c d e f g h i j k l m n o p q r s t u v w x y z"; 
        _allowedChars += " A B C D E F G H I J K L M N O P Q R S T U V W X Y Z"; 
       
        // Splitting on single spaces yields one-character strings, none of them empty.
        string[] arr = _allowedChars.Split(' ');
        string passwordString = "";
        string passwordChar = "";
        using (RandomNumberGenerator rand = RandomNumberGenerator.Create())
        {
            byte[] buffer = new byte[4];
            for (int i = 0; i < Convert.ToInt32(limit); i++)
            {
                rand.GetBytes(buffer);
                // Four random bytes become an unsigned integer reduced modulo 69; for example 70
                // gives index 1, the symbol "2".
                passwordChar = arr[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)arr.Length)];
                passwordString += passwordChar;
            }
        }
        return passwordString;
    }
    #endregion

    #region "getIPAdd"
    /// <summary>
    /// Reads from the settings table the name of the server variable that carries the client IP,
    /// then looks it up in the request; returns null if the ODBC query fails.
    /// </summary>
    public string getIPAdd(string connectionString)
    {
        string strIP = "";
        string AppSettingValue = "";

        try
        {
            using (OdbcConnection myConnection = new OdbcConnection(connectionString))
            {
                myConnection.Open();
                OdbcCommand CmdAppValueForAppIPId = new OdbcCommand("select name from settings where id = 'IPADDRESS'", myConnection);
                if (CmdAppValueForAppIPId.ExecuteScalar() != null)
                {
                    AppSettingValue = CmdAppValueForAppIPId.ExecuteScalar().ToString();
                }
            }

            strIP = Request.ServerVariables[AppSettingValue];
            //Test for Localhost
            if (strIP == "127.0.0.1" || null == strIP || "" == strIP || "::1" == strIP)
            {
                string strHostname = "";
                //Get Hostname
                strHostname = System.Net.Dns.GetHostName();


                //Get Ip Adresses
                System.Net.IPHostEntry iphostentry = System.Net.Dns.GetHostByName(strHostname);
                // The loop keeps only the last address in the host's list.
                foreach (System.Net.IPAddress IPaddress in iphostentry.AddressList)
                {
                    strIP = IPaddress.ToString();
                }
            }
            return strIP;
        }


        catch (OdbcException Ex)
        {
            exp.WriteToLog("getIPAdd()", Ex.Message);
            return null;
        }
        
    }
    #endregion

    #region "executeScalar"
    /// <summary>
    /// Uses SqlClient rather than ODBC, returns the first column of the first row as a string, and
    /// returns "" when there is no row or the value is NULL; exceptions reach the caller.
    /// </summary>
    public static string executeScalar(string constr, string query)
    {
       
        string value = string.Empty;
        try
        {
            using (SqlConnection objSqlConn = new SqlConnection(constr))
            {
                using (SqlCommand objSqlComm = new SqlCommand(query, objSqlConn))
                {
                    objSqlConn.Open();
                    object obj = objSqlComm.ExecuteScalar();
                    if (obj != null)
                    {
                        value = obj.ToString();
                    }
                }

            }
        }
        catch (System.Exception ex)
        {
                throw ex;
        }
        return value;
    }
    #endregion

    #region "btnReset_Click"
    /// <summary>
    /// Clears the messages and returns the user list to its placeholder; the group and reset option
    /// keep their selections.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lblSuccessMessage.Text = "";
        lblErrorMessage.Text = "";
        ddlUsers.SelectedIndex = 0;
    }
    #endregion
   
}
