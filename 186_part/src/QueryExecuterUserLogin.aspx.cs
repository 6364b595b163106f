/*
 * Handles a login form: the entered name and password go to Clogin.CheckStatus, which fills the
 * user's id, name, type and first-login flag through ref arguments. On success the id and name go
 * into session under both the User and Login keys. The user's type is then read again from
 * usermaster by id. A type of "0" is sent on to QueryExecuterForSettings.aspx, any other type gets
 * an access message, and failed credentials get an invalid-login message.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Net.Mail;
using System.Security.Cryptography;

public partial class QueryExecuterUserLogin : System.Web.UI.Page
{
    String connectionString;
    OdbcConnection OdbcConn;
    OdbcCommand OdbcCmd;

    Clogin login = new Clogin();
    Export exp = new Export();

    String strConn;
    String strUserId;
    String strUserName;
    String updateSql;

    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        // The click handler below reuses this connection, so it depends on Load having run earlier
        // in the same request.
        OdbcConn = new OdbcConnection(connectionString);
    }

    protected override void OnInit(EventArgs e)
    {
        // Subscribes Page_Load to Load before the base class raises Init.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(Page_Load);
    }

    private void btnBack_Click(object sender, EventArgs e)
    {
        Response.Write("<script>window.alert('No Entries Found.')</script>");
    }
    String strLoginId;
    String strLoginName;
    protected void btnLoginTop_Click(object sender, EventArgs e)
    {
        String strId = "";
        String strName = "";
        String strType = null;
        Boolean bFirstTimeLogin = false;
        // The user name is trimmed for this blank check but the password is not.
        if ((txtUserName.Text.Trim() == "") || (txtPassword.Text == ""))
        {
            lblMessage.Text = "Please Enter User Name and Password";
            return;
        }
        if (login.CheckStatus(connectionString, txtUserName.Text, txtPassword.Text, ref strId, ref strName, ref bFirstTimeLogin, ref strType))
        {
             
            Session["UserId"] = strId;
            Session["UserName"] = strName;
            Session["LoginId"] = strId;
            Session["LoginName"] = strName;
            // strType must hold an integer string, or int.Parse throws here.
            int iLoginType = int.Parse(strType);
            Session["LoginType"] = iLoginType;

            OdbcConn.Open();
            OdbcCommand cmd1 = new OdbcCommand("select type from usermaster where id = ?", OdbcConn);
            String res;
            try
            {
                // The id stored in session just above is bound as the single positional parameter.
                cmd1.Parameters.AddWithValue("?", (String)Session["UserId"] ?? "");
                res = cmd1.ExecuteScalar().ToString();
            }
            finally
            {
                cmd1.Dispose();
                OdbcConn.Close();
            }
            // The type is compared as text, so only a stored value whose string form is exactly
            // "0" leads to the redirect.
            if (res != "0")
            {
                lblMessage.Font.Size = 12;
                lblMessage.Text = "You Do not have access to this page.";
            }
            else
            {
                Response.Redirect("QueryExecuterForSettings.aspx");
            }

        }
        else
        {
            lblMessage.Text = "Invalid User Name Or Password";
        }
    }
}
