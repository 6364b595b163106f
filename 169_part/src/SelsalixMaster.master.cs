/*
 * On each request, this master page sends visitors without a UserId in session to the login page.
 * It then shows the user name and last login details, and binds a distributor status list from
 * session when the IsDisplayDistWiseInvDate setting is true. The image buttons store which menu
 * section to open as string flags in session and redirect to the menu or the dashboard. Logout
 * clears the user's login status and stamps the audit trail for the current session id before
 * abandoning the session. It uses the connection string that Page_Load sets, so it relies on
 * Page_Load running first.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using System.Data.Odbc;
public partial class SelsalixMaster : System.Web.UI.MasterPage
{
    #region Members
    string UserId;
    string strCustName;
    System.Data.DataSet ds = new System.Data.DataSet();
    System.Data.DataTable dt = new System.Data.DataTable();
    System.Data.Odbc.OdbcConnection conn;
    //----------------------------
    // For Audit Trail Purpose
    //----------------------------
    System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand();
    string companyLogo = "";
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    string strLoginId;
    System.Data.Odbc.OdbcCommand cm = new System.Data.Odbc.OdbcCommand();
    string strConn;
    string updateSql;
    //---------------------------
    //End
    //---------------------------
    bool isDistStatusScroll = false;
    bool isFirstLoad = true;
    CLImport.TestMailImport objTMI = new CLImport.TestMailImport();
    bool isRecentFavoritePanelOpen = false;
    string frmDt = "";
    string toDt = "";
    string nDays = "";
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        DateTime serverTime = DateTime.Now;

        // Checked before any other session value is read, so an expired or missing login never
        // reaches the labels below.
        if (Session["UserId"] == null)
        {
            Response.Redirect("DynamicLogin.html");
            return;
        }
        else
        {
            UserId = (string)(Session["UserId"]);
        }

        lblUser.Text = Session["UserName"].ToString();
        strLoginId = (string)(Session["LoginId"]);
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        System.Data.Odbc.OdbcConnection cons = new System.Data.Odbc.OdbcConnection(strConn.Trim());

        conn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        string isDistPostOption = string.Empty;
        if (cons.State == ConnectionState.Open)
        {
            cons.Close();
        }
        cons.Open();
        cm = new System.Data.Odbc.OdbcCommand("SELECT Name FROM SETTINGS WHERE (Id = 'IsDisplayDistWiseInvDate')", cons);
        // The first call only tests whether a row exists; the second fetches the value again to
        // read it.
        if ((cm.ExecuteScalar()) != null)
        {
            object status = cm.ExecuteScalar();
            isDistPostOption = status.ToString();
        }
        cons.Close();
        // The comparison ignores case, so "True" and "TRUE" also enable the list.
        if (!string.IsNullOrEmpty(isDistPostOption) && isDistPostOption.ToLower().Equals("true"))
        {
            // The data set must already be in session under dsDistStatus; this page only binds it.
            dltRSS.DataSource = (System.Data.DataSet)Session["dsDistStatus"];
            dltRSS.DataBind();
        }
        string LastLoginTime = "";
        string LastLoginIP = "";

        {
            LastLoginTime = (string)(Session["LastLoginTime"]);
            LastLoginIP = (string)(Session["LastLoginIP"]);
            // Missing session values concatenate as empty text.
            Label2.Text = " You Last Logged In On: " + LastLoginTime + ", From IP: " + LastLoginIP + "";
        }
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
    }

    protected void imgList_Click(object sender, ImageClickEventArgs e)
    {
        // The flags are strings, not booleans. This button sets all three to "false", and every
        // menu button clears isFirstGraphLoaded.
        Session["QuickLink"] = "false";
        Session["FavouriteLink"] = "false";
        Session["SettingLink"] = "false";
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
    protected void btnLogout_Click1(object sender, EventArgs e)
    {
        logoutUser();
    }
    public void logoutUser()
    {
        try
        {
            // ErrorLocation and ErrorPosition record in session how far logout got, changing as
            // each step completes.
            Session["ErrorLocation"] = "Header ASPX.CS LogoutUser Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new System.Data.Odbc.OdbcConnection(strConn);
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";

            //----------------------------
            // For Audit Trail Purpose
            //----------------------------
            updateSql = "Update UserMaster set LoginStatus = '0' where Id=? and Name=? and type <> '1'";
            // The preceding statement sets LoginStatus to '0' for the row matching both Id and
            // Name, except rows whose type is '1'. A null session value is sent as empty text.
            cmd = new System.Data.Odbc.OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@Id", (string)(Session["UserId"]) ?? string.Empty);
            cmd.Parameters.AddWithValue("@Name", (string)(Session["UserName"]) ?? string.Empty);
            cmd.ExecuteNonQuery();
            string SessionID = Session.SessionID;
            // Style 120 stores the logout time as yyyy-mm-dd hh:mi:ss on every audit row for this
            // session id.
            updateSql = "Update AuditTrail set LogoutDateTime=convert(varchar,getdate(),120) where SessionId=?";
            cmd = new System.Data.Odbc.OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@SessionId", SessionID ?? string.Empty);
            cmd.ExecuteNonQuery();
            Session["ErrorPosition"] = "After ExecuteNonQuery";
            // Abandoned only after both updates, because they read the session id and user values
            // first.
            Session.Abandon();
            string Page;
            Page = "DynamicLogin.html";
            Response.Redirect(Page);
        }
        catch (System.Data.Odbc.OdbcException OdbcEx)
        {
            // Only ODBC errors are caught; they are logged, and the user stays on the current page
            // still signed in.
            exp.WriteToLog("Header ASPX.CS LogoutUser Function", OdbcEx.ToString());
        }
    }
}
