/*
 * Login form for the query-settings page, using ODBC through the ConnectionString app setting.
 * Page_Load creates the connection on every request, and the login button relies on it. A
 * successful login.CheckStatus stores the user's id and name in session, and usermaster.type is
 * then looked up. Only type "0" is redirected to QueryExecuterForSettings.aspx, and every other
 * user gets an access message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.SqlTypes;

public partial class QueryExecuterUserLogin : System.Web.UI.Page
{
    private string connectionString;
    OdbcConnection OdbcConn;
    OdbcCommand OdbcCmd;
    string strConn;
    string strUserId, strUserName, updateSql;
    string strLoginId, strLoginName;
    private Clogin login = new Clogin();
    private Export exp = new Export();
    private void Page_Load(object sender, System.EventArgs e)
    {

        connectionString = ConfigurationManager.AppSettings["ConnectionString"];
      OdbcConn = new OdbcConnection(connectionString);
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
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


     private void btnBack_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script>window.alert('No Entries Found.')</script>");
    }
      protected void btnLoginTop_Click(object sender, EventArgs e)
    {
        string lid = "";
        string lnme = "";
        string ltype = null;
        bool adm = false;

        // The user name is trimmed before the emptiness check but the password is not, so a
        // password made only of spaces passes this check.
        if (txtUserName.Text.Trim() == "" || txtPassword.Text == "")
        {
            lblMessage.Text = "Please Enter User Name and Password";
        }
        else
        {
            if (login.CheckStatus(connectionString, txtUserName.Text, txtPassword.Text,ref lid, ref lnme, ref adm, ref ltype))
            {
                // Session values are set before the type check, so a user who is refused below
                // still has them in session.
                Session["UserId"] = lid;
                Session["UserName"] = lnme;
                Session["LoginId"] = lid;
                Session["LoginName"] = lnme;
                // ltype must be numeric text. Int32.Parse throws on null or non-numeric values.
                int logintype = Int32.Parse(ltype);
                Session["LoginType"] = logintype;

                OdbcConn.Open();
                // ODBC binds the ? markers by position, so the "@id" name is ignored.
                OdbcCommand OdbcCmd = new OdbcCommand("select type from usermaster where id = ?", OdbcConn);
                OdbcCmd.Parameters.AddWithValue("@id", (String)Session["UserId"] ?? "");
                String type = OdbcCmd.ExecuteScalar().ToString();
                OdbcConn.Close();
                if (type != "0")
                {
                    lblMessage.Font.Size = FontUnit.Point(12);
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
}
