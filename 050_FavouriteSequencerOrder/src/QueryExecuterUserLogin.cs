/*
 * Logs a user into the query executer and lets only users of one type reach the settings page.
 * Every request builds an unopened ODBC connection from the ConnectionString app setting, and
 * OnInit wires Page_Load through InitializeComponent. The login button first checks the inputs,
 * then checks the credentials with login.CheckStatus and stores the returned identity in session.
 * It then reads the user's type from usermaster and redirects only when the type is "0"; otherwise
 * it shows a message.
 */
using System;
using System.ComponentModel;
using System.Data.Odbc;
using System.Configuration;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.DataVisualization.Charting;

public class QueryExecuterUserLogin : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblPeriod;
    protected System.Web.UI.WebControls.TextBox txtUserName;
    protected System.Web.UI.WebControls.Label lblPeriod0;
    protected System.Web.UI.WebControls.TextBox txtPassword;
    protected System.Web.UI.WebControls.Button btnLoginTop;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return (global::ASP.global_asax)(this.Context.ApplicationInstance);
        }
    }

    #region Variable Declaration
    Clogin login = new Clogin();
    Export exp = new Export();
    private string connectionString;
    private OdbcConnection OdbcConn;
    private OdbcCommand OdbcCmd;
    string strConn;
    string strUserId;
    string strUserName;
    string updateSql;
    string strLoginId;
    string strLoginName;
    #endregion
    #region Page Load Handler
    private void Page_Load(object sender, System.EventArgs e)
    {
        connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        // The connection is built but not opened here; it is opened only for the type lookup in
        // btnLoginTop_Click.
        OdbcConn = new OdbcConnection(connectionString);
    }
    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs before base.OnInit, so the Load handler is attached before the
        // Load event fires.
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #endregion
    #region Button Click Handlers

    private void btnBack_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script>window.alert('No Entries Found.')</script>");
    }

    protected void btnLoginTop_Click(object sender, EventArgs e)
    {
        string LoginId = "";
        string LoginName = "";
        string LoginLevel = "";
        bool isAdmin = false;
        //Check whether the username or password is empty or not
        if (txtUserName.Text.Trim() == "" || txtPassword.Text == "")
        {
            lblMessage.Text = "Please Enter User Name and Password";
            return;
        }

        // The out values are used only when CheckStatus returns true.
        if (login.CheckStatus(connectionString,txtUserName.Text, txtPassword.Text, out LoginId, out LoginName, out isAdmin, out LoginLevel))
        {
            // UserId and LoginId end up holding the same value, and so do UserName and LoginName.
            Session["UserId"] = LoginId;
            Session["UserName"] = LoginName;

            Session["LoginId"] = LoginId;
            Session["LoginName"] = LoginName;
            // LoginLevel must be an integer string, or int.Parse throws here.
            int loginType = int.Parse(LoginLevel);
            Session["LoginType"] = loginType;

            OdbcConn.Open();

            // ODBC binds parameters by position to the ? marker, so the "@id" name is not used for
            // matching.
            OdbcCommand cmd = new OdbcCommand("select type from usermaster where id = ?", OdbcConn);
            cmd.Parameters.AddWithValue("@id", (string)Session["UserId"]);
            String loginLev;
            try
            {
                // The finally block disposes the command and closes the connection even if the
                // query or ToString throws.
                loginLev = cmd.ExecuteScalar().ToString();
            }
            finally
            {
                cmd.Dispose();
                OdbcConn.Close();
            }
            // Only a type of "0" continues; "1", for example, shows the refusal. The session
            // values set above stay in place either way.
            if (loginLev != "0")
            {
                lblMessage.Font.Size = 12;
                lblMessage.Text = "You Do not have access to this page.";
                return;
            }
            else
            {
                // Response.Redirect ends the current response, so no code after this line runs.
                Response.Redirect("QueryExecuterForSettings.aspx");
            }

        }
        else
        {
            // The message is shown when CheckStatus returns false; no session value has been set
            // at this point.
            lblMessage.Text = "Invalid User Name Or Password";
        }
    }




    #endregion

}
