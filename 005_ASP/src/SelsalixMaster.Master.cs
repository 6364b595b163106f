/*
 * Master page for the site's pages. On each load it sends a request with no Session["UserId"] to
 * the login page, shows the user name and the last login time and IP from session, and binds
 * dltRSS to Session["dsDistStatus"] only when the SETTINGS row IsDisplayDistWiseInvDate reads
 * true. The header image buttons set three Session link flags and clear isFirstGraphLoaded before
 * redirecting. Logout marks the user logged out, stamps the audit trail, abandons the session and
 * returns to the login page.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Security.Policy;
using System.Web.UI.WebControls;
using Smile.net;
using CLImport;
using System.Web.UI;

public partial class SelsalixMaster : System.Web.UI.MasterPage
{
    #region "Instance"
    OdbcCommand cmd = new OdbcCommand();
    DataSet ds = new DataSet();
    DataTable dt = new DataTable();
    string UserId, strCustName;
    OdbcConnection conn;
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    private string companyLogo = "";
    string strLoginId;
    #endregion

    string strConn;
    string updateSql;
    OdbcCommand cm = new OdbcCommand();
    bool isFirstLoad = true;
    Boolean isDistStatusScroll;
    Boolean isRecentFavoritePanelOpen;
    CLImport.TestMailImport objTMI = new CLImport.TestMailImport();
    string frmDt="";
    string toDt="";
    string nDays = "";

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, and turns null
    /// into an empty string; for example O'Hara becomes O''Hara.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        //***** Check for Session Variable
        if (Session["UserId"] == null)
        {
            // Response.Redirect with one argument ends the response, so the session reads in the
            // else branch run only for a logged-in user.
            Response.Redirect("DynamicLogin.html");
        }
        else
        {
            UserId = (string)Session["UserId"];
            lblUser.Text = Session["UserName"].ToString();
            strLoginId = (string)Session["LoginId"];
        }

        // strConn is also the connection string logoutUser opens. Page_Load runs before button
        // click handlers, so it is set by the time logout needs it.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection conAti = new OdbcConnection(strConn.Trim());
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        string settingValue = string.Empty;
        if (conAti.State == System.Data.ConnectionState.Open)
        {
            conAti.Close();
        }
        conAti.Open();

        // The setting's value is in the Name column. A missing row leaves settingValue empty,
        // which skips the binding below.
        cm = new OdbcCommand("SELECT Name FROM SETTINGS WHERE (Id = 'IsDisplayDistWiseInvDate')", conAti);
        if (cm.ExecuteScalar() != null)
        {
            object varSettingValue;
            varSettingValue = cm.ExecuteScalar();
            settingValue = varSettingValue.ToString();
        }
        conAti.Close();
        
        // The comparison ignores case, so "True" or "TRUE" also turn the binding on.
        if (!string.IsNullOrEmpty(settingValue) && settingValue.ToLower().Equals("true"))
        {
            dltRSS.DataSource = (DataSet)Session["dsDistStatus"];
            dltRSS.DataBind();
        }

        string LastLoginTime = "";
        string LastLoginIP = "";

        LastLoginTime = (string)Session["LastLoginTime"];
        LastLoginIP = (string)Session["LastLoginIP"];
        // A null session value joins in as an empty string, so the label still renders.
        Label2.Text = " You Last Logged In On: " + LastLoginTime + ", From IP: " + LastLoginIP;
    }

    protected void btnReset_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The list, favourite, setting and quick-link handlers each set one link flag to a true value
    /// and the other two to "false" before going to Menu.aspx.
    /// </summary>
    protected void imgList_Click(object sender, ImageClickEventArgs e)
    {
        Session["QuickLink"] = "false";
        Session["FavouriteLink"] = "false";
        Session["SettingLink"] = "false";
        Session["isFirstGraphLoaded"] = null;
        Response.Redirect("Menu.aspx");
    }

    protected void imgDashboard_Click(object sender, ImageClickEventArgs e)
    {
        Session["isFirstGraphLoaded"] = null;
        Response.Redirect("DashboardNewUI.aspx");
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

    /// <summary>
    /// Both updates read Session values, so they run before Session.Abandon. ErrorLocation and
    /// ErrorPosition record in the session how far the method got.
    /// </summary>
    public void logoutUser()
    {
        try
        {
            Session["ErrorLocation"] = "Header ASPX.CS LogoutUser Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(strConn);
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            // Users with type '1' keep their LoginStatus.
            updateSql = "Update UserMaster set LoginStatus = '0' where Id='" + SqlText((string)Session["UserId"]) + "' and Name='" + SqlText((string)Session["UserName"]) + "' and type <> '1'";
            cmd = new OdbcCommand(updateSql, conn);
            cmd.ExecuteNonQuery();
            string sessionId = Session.SessionID;
            // Style 120 of convert writes the database server's current time as yyyy-mm-dd
            // hh:mi:ss text.
            updateSql = "Update AuditTrail set LogoutDateTime=convert(varchar,getdate(),120) where SessionId='" + SqlText(sessionId) + "'";
            cmd = new OdbcCommand(updateSql, conn);
            cmd.ExecuteNonQuery();
            Session["ErrorPosition"] = "After ExecuteNonQuery";
            Session.Abandon();
            String strUrl = "DynamicLogin.html";
            // Response.Redirect ends the request with a ThreadAbortException. The OdbcException
            // catch does not take it, but the finally block still closes the connection.
            Response.Redirect(strUrl);
        }
        catch (OdbcException ex)
        {
            // A database error is only logged. The session is not abandoned and no redirect
            // happens.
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
}
