/// <summary>
/// Master page shared by the site's pages. On every load it sends users with no session UserId to
/// the login page, then shows the user name, last-login details, an optional distributor status
/// list from session and the application version from settings. Its image buttons set the
/// QuickLink, FavouriteLink and SettingLink session flags, clear isFirstGraphLoaded and redirect.
/// Logout marks the user as logged out, stamps the audit trail for the current session id, abandons
/// the session and redirects to login.
/// </summary>
public class SelsalixMaster : System.Web.UI.MasterPage
{

    System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand();
    private string UserId;
    System.Data.DataSet ds = new System.Data.DataSet();
    System.Data.DataTable dt = new System.Data.DataTable();
    string companyLogo = "";
    Export exp = new Export();
    string strCustName;
    System.Data.Odbc.OdbcConnection conn;
    string strLoginId;
    string strConn, updateSql;
    GenClass cmGen = new GenClass();
    System.Data.Odbc.OdbcCommand cm = new System.Data.Odbc.OdbcCommand();
    bool isFirstLoad = true;
    CLImport.TestMailImport objTMI = new CLImport.TestMailImport();
    private string frmDt = "";
    private string toDt = "";
    private string nDays = "";
    private string strApplicationVersion = string.Empty;
    bool isDistStatusScroll, isRecentFavoritePanelOpen;
    public System.Web.UI.HtmlControls.HtmlGenericControl content;
    protected System.Web.UI.WebControls.ContentPlaceHolder head;
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblUser;
    protected System.Web.UI.WebControls.ImageButton btnLogout;
    protected System.Web.UI.WebControls.ImageButton imgDashboard;
    protected System.Web.UI.WebControls.ImageButton imgMenu;
    protected System.Web.UI.WebControls.ImageButton imgQuickLink;
    protected System.Web.UI.WebControls.Label lblDashBoard;
    protected System.Web.UI.WebControls.DataList dltRSS;
    protected System.Web.UI.WebControls.ImageButton imageSetting;
    protected System.Web.UI.WebControls.ImageButton ImageFav;
    protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
    protected System.Web.UI.WebControls.Label lblCopyrights;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Checked before any other session value is read, so the reads below assume a logged-in
        // user.
        if (Session["UserId"] == null)
        {
            Response.Redirect("DynamicLogin.html");
            return;
        }
        UserId = (string)Session["UserId"];
        lblUser.Text = Session["UserName"].ToString();
        strLoginId = (string)Session["LoginId"];
        // strConn is also used by logoutUser, which relies on this load having run earlier in the
        // same postback.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        System.Data.Odbc.OdbcConnection ConnectionStr = new System.Data.Odbc.OdbcConnection(strConn.Trim());

        conn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        string strDistWise = string.Empty;
        string strApplicationVersion = string.Empty;

        if (ConnectionStr.State == System.Data.ConnectionState.Open)
        {
            
            ConnectionStr.Close();
        }
        ConnectionStr.Open();

        // When this setting is "true", the distributor status list is bound from the DataSet that
        // session already holds under dsDistStatus.
        cm = new System.Data.Odbc.OdbcCommand("SELECT Name FROM SETTINGS WHERE (Id = 'IsDisplayDistWiseInvDate')", ConnectionStr);
        if (cm.ExecuteScalar() != null)
        {
            object settingValue;
            settingValue = cm.ExecuteScalar();
            strDistWise = settingValue.ToString();
        }

        // Case-insensitive match, so "True" and "TRUE" also enable the list.
        if (!string.IsNullOrEmpty(strDistWise) && strDistWise.ToLower().Equals("true"))
        {
            dltRSS.DataSource = (System.Data.DataSet)Session["dsDistStatus"];
            dltRSS.DataBind();
        }


        string UserLastLogin = "";
        string UserLastLoginIP = "";

        UserLastLogin = (string)Session["LastLoginTime"];
        UserLastLoginIP = (string)Session["LastLoginIP"];

        // Session values that are missing concatenate as empty text.
        Label2.Text = " You Last Logged In On: " + UserLastLogin + ", From IP: " + UserLastLoginIP;

        // If the version setting has no row, the fixed fallback text below is shown.
        cm = new System.Data.Odbc.OdbcCommand("select Name from SETTINGS where id = 'ApplicationVersion'", ConnectionStr);
        if (cm.ExecuteScalar() != null)
        {
            object result5;
            result5 = cm.ExecuteScalar();
            strApplicationVersion = result5.ToString();
            lblCopyrights.Text = strApplicationVersion;
        }
        else
        {
            lblCopyrights.Text = @"©2005-Selsalix(1.1.0) Example Systems Pvt.Ltd, Sampletown";
        }
        ConnectionStr.Close();
    }
    protected void btnReset_Click(object sender, System.EventArgs e)
    {

    }
    /// <summary>
    /// The link flags are strings, so Menu.aspx must compare text; here all three are "false".
    /// </summary>
    protected void imgList_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        Session["QuickLink"] = "false";
        Session["FavouriteLink"] = "false";
        Session["SettingLink"] = "false";
       Session["isFirstGraphLoaded"] = null;
        Response.Redirect("Menu.aspx");
    }
    protected void imgDashboard_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        Response.Redirect("DashboardNewUI.aspx");
        Session["isFirstGraphLoaded"] = null;  
    }
    protected void imageFav_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        Session["SettingLink"] = "false";
        Session["FavouriteLink"] = "true";
        Session["QuickLink"] = "false";
        Session["isFirstGraphLoaded"] = null; 
        Response.Redirect("Menu.aspx");
    }
    protected void imageSetting_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        Session["QuickLink"] = "false";
        Session["FavouriteLink"] = "false";
        // This flag is set as "True" with a capital T, unlike the lowercase values used by the
        // other buttons.
        Session["SettingLink"] = "True";
        Session["isFirstGraphLoaded"] = null;
        Response.Redirect("Menu.aspx");
    }
    protected void imgQuickLink_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        Session["QuickLink"] = "true";
        Session["FavouriteLink"] = "false";
        Session["SettingLink"] = "false";
        Session["isFirstGraphLoaded"] = null;
        Response.Redirect("Menu.aspx");
    }
    protected void btnLogout_Click1(object sender, System.EventArgs e)
    {
        logoutUser();
    }
    public void logoutUser()
    {
        try
        {

            Session["ErrorLocation"] = "Header ASPX.CS LogoutUser Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new System.Data.Odbc.OdbcConnection(strConn);


            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            // ODBC binds the ? markers by position, so parameters must be added in the same order;
            // users whose type is '1' are not updated.
            updateSql = "Update UserMaster set LoginStatus = '0' where Id=? and Name=? and type <> '1'";
            cmd = new System.Data.Odbc.OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@Id", (string)Session["UserId"] ?? string.Empty);
            cmd.Parameters.AddWithValue("@Name", (string)Session["UserName"] ?? string.Empty);
            cmd.ExecuteNonQuery();



            string sessionIdStr = Session.SessionID;
            // Stores the logout time as text in style 120, yyyy-mm-dd hh:mi:ss, on every audit row
            // for this session id.
            updateSql = "Update AuditTrail set LogoutDateTime=convert(varchar,getdate(),120) where SessionId=?";
            cmd = new System.Data.Odbc.OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@SessionId", sessionIdStr ?? string.Empty);
            cmd.ExecuteNonQuery();

            Session["ErrorPosition"] = "After ExecuteNonQuery";

            // Abandoned only after both updates, because they still need the session's UserId,
            // UserName and SessionID.
            Session.Abandon();
            string str = "DynamicLogin.html";
            // Redirect is inside the try, but only OdbcException is caught; the finally block
            // still closes the connection.
            Response.Redirect(str);
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            // ODBC failures are logged and swallowed, so the user stays on the current page with
            // the session intact.
            exp.WriteToLog("Header ASPX.CS LogoutUser Function", ex.ToString());

        }
        finally
        {
            if (conn != null)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Typed accessor over Context.Profile.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }

    /// <summary>
    /// Returns the current application instance cast to the site's global_asax type.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }
}
