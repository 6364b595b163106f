/*
 * Lets an administrator pick a user and reset that user's password, by one of two paths chosen by
 * a settings row. Page_Load reads the ApplyPasswordPolicy setting on every request into
 * strApplyPasswordPolicy, and btnSave_Click depends on it. On first load it fills the user
 * drop-down either with the users listed in the password-policy table, found through executeScalar
 * over a separate SQL Server connection, or with the members of one user group. On save, the
 * policy path hands the reset to PasswordPolicyRepository and mails the message it returns. The
 * other path generates a five-character password, stores its MD5 hex digest in UserMaster and
 * mails the plain password to the user.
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

using PasswordPolicyCL;
using CLImport;
using System.Web.Services;
using Newtonsoft.Json;
using PasswordPolicyCL.Models;
using System.Security.Cryptography;
using System.Text;

using System.Data.SqlClient;

public partial class AdminPasswordReset : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    string pageName = string.Empty;
    string msg = string.Empty;
    string emailID = string.Empty;
    string MailMsg = string.Empty;
    string UserID = "";
    string strQuery = "";
    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    PasswordPolicyRepository ppRepository = new PasswordPolicyRepository();
    /// <summary>
    /// Refilled by every Page_Load, postbacks included, so btnSave_Click sees the current setting.
    /// It stays empty when the settings row is missing, and that selects the non-policy path.
    /// </summary>
    string strApplyPasswordPolicy = "";
    string strConn = "";
    TestMailImport tmi = new TestMailImport();
    /// <summary>
    /// Shared by Page_Load and btnSave_Click, and each of them assigns a new connection before
    /// using it.
    /// </summary>
    OdbcConnection con;

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        con = new OdbcConnection(strConn);
        con.Open();
        OdbcCommand applyPasswordPolicy = new OdbcCommand("select name from settings where id = 'ApplyPasswordPolicy'", con);
        // The scalar query runs once to test for a row and again to read its value.
        if (applyPasswordPolicy.ExecuteScalar() != null)
        {
            strApplyPasswordPolicy = applyPasswordPolicy.ExecuteScalar().ToString();
        }
        con.Close();
        if (!this.IsPostBack)
        {
            lblSuccessMessage.Text = "";
            lblErrorMessage.Text = "";
            //Added for ZPF Policy

            string users = string.Empty;
            string ZPFconstr = "";
            string ZPFConnHoleStringKey="";
            const string ZPFKeyName = "PasswordPolicyDbConnStrNameKey";
            // The policy connection string is resolved only when this app setting names a
            // connection-string entry; otherwise ZPFconstr stays empty.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[ZPFKeyName]))
            {
                ZPFConnHoleStringKey = ConfigurationManager.AppSettings[ZPFKeyName];
                ZPFconstr = ConfigurationManager.ConnectionStrings[ZPFConnHoleStringKey].ToString();
            }

            if (strApplyPasswordPolicy.ToUpper().Equals("TRUE"))
            {
                // FOR XML PATH joins each distinct UserID, quoted and prefixed by a comma, and
                // STUFF swaps the leading comma for a space. For users a and b the result is "
                // 'a','b'", ready for an IN list.
                users = executeScalar(ZPFconstr, "select stuff( ( select distinct ','+''''+ UserID +'''' from  PAASSWORDPOLICY for xml path('')),1,1,' ') as Username");
                // With no policy users the IN list becomes NULL, so the query matches no rows
                // instead of failing on an empty IN ().
                if (string.IsNullOrEmpty(users.Trim()))
                {
                    users = "NULL";
                }
                // The query matches UserMaster.ID against the policy UserIDs but returns Login as
                // the list value.
                strQuery = " select usermaster.Login as ID ,UserMaster.name from UserMaster where ID in(" + users + ") order by UserMaster.name ASC";
                ddlUsers.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                ddlUsers.DataTextField = "Name";
                ddlUsers.DataValueField = "id";
                ddlUsers.DataBind();

                // The placeholder sits at index 0, which btnSave_Click treats as no selection.
                ddlUsers.Items.Insert(0, "Select User ");
                // Returning here keeps the Selsalix Users list below from overwriting the policy
                // user list.
                return;
            }
            strQuery = " select usermaster.Login as ID ,UserMaster.name from UserMaster,UserType where " +
                       "usermaster.type = usertype.ID and UserType.UserGroup='Selsalix Users' order by UserMaster.name ASC";
            ddlUsers.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            ddlUsers.DataTextField = "Name";
            ddlUsers.DataValueField = "id";
            ddlUsers.DataBind();

            ddlUsers.Items.Insert(0, "Select User ");
        }
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        bool isHoleModuleReset = false;
        lblSuccessMessage.Text = "";
        lblErrorMessage.Text = "";
        if (ddlUsers.SelectedIndex != 0)
        {
            // Option 1 resets without the whole-module flag and option 2 with it; any other value
            // leaves the flag false. An item must be selected for SelectedItem to be read.
            if (RadioButtonListOption.SelectedItem.Value == "1")
            {
                isHoleModuleReset = false;
            }
            else if (RadioButtonListOption.SelectedItem.Value == "2")
            {
                isHoleModuleReset = true;
            }
            // Holds the user's Login, because the drop-down value column is Login aliased as ID.
            UserID = ddlUsers.SelectedItem.Value;
            if (strApplyPasswordPolicy.ToUpper().Equals("TRUE"))//start Added For ZPF Policy
            {
                ResetuserPassowrd resetuserPassowrd = new ResetuserPassowrd();
                resetuserPassowrd.UserName = UserID;
                resetuserPassowrd.IpAddress = getIPAdd(strConnectionString);
                resetuserPassowrd.isHoleModuleReset = isHoleModuleReset;

                // The repository reports back through the ref parameters msg, pageName, emailID
                // and MailMsg.
                ppRepository.ResetPassowrd(resetuserPassowrd, false, ref msg, ref pageName, ref emailID, ref MailMsg);
                // An empty msg counts as failure. A non-empty msg with both an address and a mail
                // body is mailed and shown as success; without them it is shown as an error.
                if (!string.IsNullOrEmpty(msg))
                {
                    if (!string.IsNullOrEmpty(emailID) && !string.IsNullOrEmpty(MailMsg))
                    {
                        SelsalixDetails selsalixDetails = new SelsalixDetails();
                        MailDetails mDetails = new MailDetails();
                        mDetails.ToEmailID = emailID;
                        mDetails.Subject = "Admin Reset Password";
                        mDetails.MessageBody = MailMsg;
                        selsalixDetails.SendMail(mDetails);
                        exp.WriteToLog(" In btnSave_Click after selsalixDetails.SendMail() function ", "AdminPasswordReset.aspx");
                        Session["ErrorMessagePasswordPoly"] = msg;
                        lblSuccessMessage.Text = msg;
                        return;
                    }
                    lblErrorMessage.Text = msg;
                    return;
                }
                else
                {
                    lblErrorMessage.Text = "Please try again";
                    return;
                }
            }//End Added For ZPF Policy
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            con = new OdbcConnection(strConn);

            // Five characters drawn from the 69-symbol set in GeneratePassword.
            string generatedpass = GeneratePassword(5);

            // Each of the 16 digest bytes becomes two lowercase hex digits, for example 0x0A gives
            // "0a", so the stored value is 32 characters long.
            MD5 md2 = new MD5CryptoServiceProvider();
            md2.ComputeHash(ASCIIEncoding.ASCII.GetBytes(generatedpass));
            byte[] encryptedPasswordrPP = md2.Hash;
            StringBuilder sbPPrPP = new StringBuilder();
            for (int i = 0; i < encryptedPasswordrPP.Length; i++)
            {
                sbPPrPP.Append(encryptedPasswordrPP[i].ToString("x2"));
            }
            String rGenpwd = sbPPrPP.ToString();

            // ODBC binds positional ? markers in the order parameters are added, so the names
            // given below have no effect.
            String strQuery1 = "Update Usermaster set Password = ? where Login = ?";
            con.Open();
            OdbcCommand odbccmd2 = new OdbcCommand(strQuery1, con);
            odbccmd2.Parameters.AddWithValue("@Password", rGenpwd);
            odbccmd2.Parameters.AddWithValue("@Login", UserID);

            // Only a successful update is logged, but the mail step below runs either way.
            int val21 = odbccmd2.ExecuteNonQuery();
            if (val21 != 0)
            {
                exp.WriteToLog(" In ChangeUserPassword() in Setting.aspx", "'" + strQuery1 + "'");
            }

            // The name, login and email come back as one comma-joined string. The Split below
            // therefore assumes that the name and login contain no commas.
            strQuery1 = "Select Name + ',' + login +',' + emailid from usermaster where Login = ?";
            odbccmd2 = new OdbcCommand(strQuery1, con);
            odbccmd2.Parameters.AddWithValue("@Login", UserID);
            Object valp= odbccmd2.ExecuteScalar();
            if (valp != null)
            {
                string valp0 = (string)valp;
                string[] bb = valp0.Split(',');
                // bb[2] is the address, bb[0] the name and bb[1] the login; the plain generated
                // password is what gets mailed.
                if (tmi.sendMailAboutPassword(bb[2], generatedpass, (bb[0]), (bb[1])))
                {
                    exp.WriteToLog("btnSave_Click", " Password Mail Send SuccessFully");
                }
                else
                {
                    exp.WriteToLog("btnSave_Click", " Password Mail Sending Failed");
                }
            }
            con.Close();

            return;
        }
        else
        {
            // Drops the label's last character; for a label reading "User:" the message becomes
            // "Please select any one User to reset password ".
            lblErrorMessage.Text = "Please select any one " + Convert.ToString(lblName.Text.Substring(0, lblName.Text.Length - 1)) + " to reset password ";
        }
    }

    /// <summary>
    /// Splitting on spaces yields 17 digits and symbols, then 26 lowercase and 26 uppercase
    /// letters, 69 tokens in all. Each round reads four random bytes as a uint and takes it modulo
    /// 69; a value of 100 gives index 31, which is 'o'.
    /// </summary>
    public static string GeneratePassword(int limit)
    {
        string chars = "1 2 3 4 5 6 7 8 9 0 ! @ # $ % & ?";
        chars += " a b c d e f g h i j k l m n o p q r s t u v w x y z";
        chars += " A B C D E F G H I J K L M N O P Q R S T U V W X Y Z";

        string[] allchars = chars.Split(' ');
        string password = "";
        string temp = "";
        using (RandomNumberGenerator rand = RandomNumberGenerator.Create())
        {
            byte[] buffer = new byte[4];
            for (int i = 0; i < Convert.ToInt32(limit); i++)
            {
                rand.GetBytes(buffer);
                int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)allchars.Length);
                temp = allchars[index];
                password += temp;
            }
        }
        return password;
    }
    /// <summary>
    /// Reads a server-variable name from the IPADDRESS settings row and looks that variable up on
    /// the request. A loopback or missing address falls back to the host's own addresses. An ODBC
    /// failure is logged and returns null.
    /// </summary>
    public string getIPAdd(string connectionString)
    {
        string IPAdd = "";
        String strPara = "";
        try
        {
            using (OdbcConnection con = new OdbcConnection(connectionString))
            {
                con.Open();
                OdbcCommand cmd1 = new OdbcCommand("select name from settings where id = 'IPADDRESS'", con);
                if (cmd1.ExecuteScalar() != null)
                {
                    strPara = cmd1.ExecuteScalar().ToString();
                }
            }
            IPAdd = Request.ServerVariables[strPara];

            if (IPAdd == "127.0.0.1" || IPAdd == null || IPAdd == "" || IPAdd == "::1")
            {
                string strHostName = "";
                strHostName = System.Net.Dns.GetHostName();
                System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostByName(strHostName);
                // Each pass overwrites IPAdd, so the last address in the list is the one returned.
                foreach (System.Net.IPAddress ipAdd in ipEntry.AddressList)
                {
                    IPAdd = ipAdd.ToString();
                }
            }
            return IPAdd;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("getIPAdd()", ex.Message);
            return null;
        }
    }
    /// <summary>
    /// Opens its own SQL Server connection and returns the first column of the first row as text,
    /// or an empty string when the query yields nothing. Errors propagate to the caller.
    /// </summary>
    public static string executeScalar(string constr, string query)
    {
        string output = string.Empty;
        try
        {
            using (SqlConnection sqlSqlConnection = new SqlConnection(constr))
            {
                using (SqlCommand sqlSqlCommand = new SqlCommand(query, sqlSqlConnection))
                {
                    sqlSqlConnection.Open();
                    object result = sqlSqlCommand.ExecuteScalar();
                    if (result != null)
                    {
                        output = result.ToString();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
        return output;
    }
    /// <summary>
    /// Clears both messages and moves the drop-down back to the placeholder.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lblSuccessMessage.Text = "";
        lblErrorMessage.Text = "";
        ddlUsers.SelectedIndex = 0;
    }
}
