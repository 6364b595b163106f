/*
 * Master page for signed-in users: on each load it sends visitors without a UserId in session to
 * the login page, then shows the user name, last login time and IP, an optional distributor status
 * list and the application version from SETTINGS. The image buttons set the QuickLink,
 * FavouriteLink and SettingLink session flags, clear isFirstGraphLoaded and redirect to the menu
 * or dashboard. Logout resets the user's login status, stamps the logout time in the audit trail,
 * abandons the session and returns to the login page.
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
using CLImport;
public partial class SelsalixMaster : System.Web.UI.MasterPage
{

    OdbcCommand cmd = new OdbcCommand();
    DataSet ds = new DataSet();
    DataTable dt = new DataTable();



    string UserId, companyLogo = "", strCustName;

    OdbcConnection conn;
    Export exp = new Export();


    GenClass cmGen = new GenClass();
    OdbcCommand cm = new OdbcCommand();

    string strLoginId, strConn, updateSql;


    bool isFirstLoad = true;
    bool isDistStatusScroll, isRecentFavoritePanelOpen;

    public HtmlGenericControl content;

    CLImport.TestMailImport objTMI = new CLImport.TestMailImport();

    string frmDt = "", toDt = "", nDays = "";

    string strApplicationVersion = string.Empty;

    /// <summary>
    /// Uses one ODBC connection for the settings lookups, closed in the finally block on every
    /// path.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        DateTime dtStartTime = DateTime.Now;

        // Without a session user the page redirects to the login page, and the return stops the
        // rest of the load.
        if (Session["UserId"] == null)
        {
            Response.Redirect("DynamicLogin.html");
            return;
        }

        UserId = (string)Session["UserId"];

        lblUser.Text = Session["UserName"].ToString();
        strLoginId = (string)Session["LoginId"];
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection connDistStatus = new OdbcConnection(strConn.Trim());
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string flg = string.Empty;
        string ProjectName = string.Empty;

        if (connDistStatus.State == ConnectionState.Open)
        {
            connDistStatus.Close();
        }
        connDistStatus.Open();
        try
        {

        cm = new OdbcCommand("SELECT Name FROM SETTINGS WHERE (Id = 'IsDisplayDistWiseInvDate')", connDistStatus);

        if (cm.ExecuteScalar() != null)
        {
            object oFlag = cm.ExecuteScalar();
            flg = oFlag.ToString();
        }

        // The distributor status list is shown only when the IsDisplayDistWiseInvDate setting
        // reads true in any letter case, and it binds a DataSet taken from
        // Session["dsDistStatus"].
        if ((!string.IsNullOrEmpty(flg)) && (flg.ToLower().Equals("true")))
        {
            dltRSS.DataSource = (DataSet)Session["dsDistStatus"];
            dltRSS.DataBind();
        }

        string LastLoginTime = "";
        string LastLoginIP = "";

        LastLoginTime = (string)Session["LastLoginTime"];
        LastLoginIP = (string)Session["LastLoginIP"];

        Label2.Text = " You Last Logged In On: " + LastLoginTime + ", From IP: " + LastLoginIP;

        // When an ApplicationVersion setting exists its value becomes the footer text and the
        // method returns early; the finally block still closes the connection.
        cm = new OdbcCommand("select Name from SETTINGS where id = 'ApplicationVersion'", connDistStatus);
        if (cm.ExecuteScalar() != null)
        {
            object oGroupId = cm.ExecuteScalar();
            ProjectName = oGroupId.ToString();
            lblCopyrights.Text = ProjectName;
            return;
        }

        lblCopyrights.Text = "©2005-Selsalix(1.1.0) Example Software Inc.";
        }
        finally
        {
            connDistStatus.Close();
        }
    }


    protected void btnReset_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The three link flags tell Menu.aspx which menu section to show; exactly one of them, or
    /// none, is set to true before redirecting.
    /// </summary>
    protected void imgList_Click(object sender, ImageClickEventArgs e)
    {
        Session["QuickLink"] = "false";
        Session["FavouriteLink"] = "false";
        Session["SettingLink"] = "false";

        //Clearing on the click of menu, on the case of dashboard.
        Session["isFirstGraphLoaded"] = null;

        Response.Redirect("Menu.aspx");
    }

    protected void imgDashboard_Click(object sender, ImageClickEventArgs e)
    {
        Response.Redirect("DashboardNewUI.aspx");
        Session["isFirstGraphLoaded"] = null;
    }

    protected void imageFav_Click(object sender, ImageClickEventArgs e)
    {
        Session["SettingLink"] = "false";
        Session["FavouriteLink"] = "true";
        Session["QuickLink"] = "false";
        
        Session["isFirstGraphLoaded"] = null;
        Response.Redirect("Menu.aspx");
    }


    protected void imageSetting_Click(object sender, ImageClickEventArgs e)
    {
        Session["QuickLink"] = "false";
        Session["FavouriteLink"] = "false";
        Session["SettingLink"] = "True";
        
        Session["isFirstGraphLoaded"] = null;
        Response.Redirect("Menu.aspx");
    }


    protected void imgQuickLink_Click(object sender, ImageClickEventArgs e)
    {
        Session["QuickLink"] = "true";
        Session["FavouriteLink"] = "false";
        Session["SettingLink"] = "false";

        Session["isFirstGraphLoaded"] = null;
        Response.Redirect("Menu.aspx");
    }


    #region Logout

    protected void btnLogout_Click1(object sender, EventArgs e)
    {
        logoutUser();
    }
    /// <summary>
    /// Runs both updates on one connection and abandons the session only after they succeed; an
    /// ODBC error is logged and the user stays signed in.
    /// </summary>
    public void logoutUser()
    {
        try
        {
            // ErrorLocation and ErrorPosition record in the session how far logout got before a
            // failure.
            Session["ErrorLocation"] = "Header ASPX.CS LogoutUser Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(strConn);
            
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            // ODBC matches ? placeholders by position, so parameters must be added in placeholder
            // order; the names passed to AddWithValue are not used for matching. Users whose type
            // is '1' keep their login status.
            updateSql = "Update UserMaster set LoginStatus = '0' where Id=? and Name=? and type <> '1'";

            cmd = new OdbcCommand(updateSql, conn);
            // A missing session value is sent as an empty string, which then matches no user row.
            cmd.Parameters.AddWithValue("@Id", (string)Session["UserId"] ?? string.Empty);
            cmd.Parameters.AddWithValue("@Name", (string)Session["UserName"] ?? string.Empty);
            cmd.ExecuteNonQuery();

            //Update Audit Trail to update the logout time

            string strSessionId = Session.SessionID;

            // The logout time is stored as text in style 120, yyyy-mm-dd hh:mi:ss, on audit rows
            // of the current session id.
            updateSql = "Update AuditTrail set LogoutDateTime=convert(varchar,getdate(),120) where SessionId=?";

            cmd = new OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@SessionId", strSessionId ?? string.Empty);
            cmd.ExecuteNonQuery();

            Session["ErrorPosition"] = "After ExecuteNonQuery";
            // The session is abandoned only after the session id has been read for the audit
            // update.
            Session.Abandon();

            String script = "DynamicLogin.html";
            Response.Redirect(script);
        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("Header ASPX.CS LogoutUser Function", exc.ToString());
        }                
    }

    #endregion
}
