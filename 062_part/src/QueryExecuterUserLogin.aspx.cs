/*
 * Handles login for a settings page. The button handler checks the typed name and password through
 * Clogin.CheckStatus and copies the returned id and name into session. It then reads the user's
 * type from usermaster, over the ODBC connection that Page_Load builds from the ConnectionString
 * app setting. A user whose type is "0" stays on the page with a message; any other type is
 * redirected to QueryExecuterForSettings.aspx.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public class QueryExecuterUserLogin : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblPeriod;
    protected TextBox txtUserName;
    protected Label lblPeriod0;
    protected TextBox txtPassword;
    protected Button btnLoginTop;
    protected Label lblMessage;
    protected HtmlForm Form1;

    Clogin login = new Clogin();
    Export exp = new Export();
    string connectionString;
    OdbcConnection OdbcConn;
    OdbcCommand OdbcCmd;
    string strConn;
    string strUserId;
    string strUserName;
    string updateSql;
    string strLoginId, strLoginName;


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
        // The fields are cleared first because CheckStatus fills strLoginId, strLoginName, fstatus
        // and mtype through ref parameters.
        strUserId = strUserName = updateSql = null;
        strLoginId = strLoginName = null;
        bool fstatus = false;
        string mtype = null;
        // Only the user name is trimmed, so a name of blanks is rejected while a password made of
        // spaces passes this check.
        if (txtUserName.Text.Trim() == "" || txtPassword.Text == "")
        {
            lblMessage.Text = "Please Enter User Name and Password";
            return;
        }
        if (login.CheckStatus(connectionString, txtUserName.Text, txtPassword.Text, ref strLoginId, ref strLoginName, ref fstatus, ref mtype))
        {
            // These four chained assignments leave UserId and LoginId both holding the id from
            // CheckStatus, and UserName and LoginName both holding its name.
            Session["UserId"] = strUserId = strLoginId;
            Session["UserName"] = strUserName = strLoginName;
            Session["LoginId"] = strLoginId = strUserId;
            Session["LoginName"] = strLoginName = strUserName;


            // mtype must be a numeric string here, because Int32.Parse throws on null or
            // non-numeric text.
            int intMyTypes = Int32.Parse(mtype);
            Session["LoginType"] = intMyTypes;

            // The connection is opened before the try, so the finally block only closes a
            // connection that actually opened.
            OdbcConn.Open();
            try
            {

            string strUserType;
            string strCheckUsertype = "select type from usermaster where id = ?";


            OdbcCmd = new OdbcCommand(strCheckUsertype, OdbcConn);
            OdbcCmd.Parameters.AddWithValue("@id", (string)Session["UserId"]);
            // The type is compared as text, so a stored numeric 0 still matches "0" after
            // ToString.
            strUserType = OdbcCmd.ExecuteScalar().ToString();
            if (strUserType == "0")
            {
                lblMessage.Font.Size = 12;
                lblMessage.Text = "You Do not have access to this page.";
            }
            else
            {
                // Response.Redirect ends the response by throwing ThreadAbortException, and the
                // finally block still runs and closes the connection.
                Response.Redirect("QueryExecuterForSettings.aspx");
            }
            }
            finally
            {
                OdbcConn.Close();
            }
        }
        else
        {
            lblMessage.Text = "Invalid User Name Or Password";
        }
    }
}
