/*
 * Gates the dashboard page on per-user access rights, then loads the graph page on the client. The
 * access check runs two ODBC queries on one connection. It redirects to the menu when the page is
 * a registered control the user has no rights to. Any exception sends the user to a login page
 * chosen by a config flag.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data.SqlClient;



public partial class DashboardNewUI : System.Web.UI.Page
{
    Export exp = new Export();
    /// <summary>
    /// Convert.ToBoolean returns false when the key is missing.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
    OdbcCommand cm; OdbcConnection conUrl; OdbcCommand cmdUrl;
    OdbcConnection con;

    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }


    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string currentURL = HttpContext.Current.Request.Url.AbsolutePath;  //get current page URL 
            if (conUrl.State == System.Data.ConnectionState.Closed)
            {
                conUrl.Open();
            }
            // The URL is the request path with every slash removed, so "/app/Dash.aspx" becomes
            // "appDash.aspx".
            string strUrl = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

            cm = new OdbcCommand(strUrl, conUrl);
            // ODBC parameters bind by position, so they must be added in the order of the ? marks:
            // UserId, then Url.
            cm.Parameters.Add("UserId", OdbcType.VarChar).Value = (string)Session["LoginId"];
            cm.Parameters.Add("Url", OdbcType.VarChar).Value = currentURL.Replace("/", "");

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add("Url", OdbcType.VarChar).Value = currentURL.Replace("/", "");


            // Redirects only when the page is registered but the user lacks rights. Pages missing
            // from CONTROLMASTER stay open to everyone.
            if ((cm.ExecuteScalar() == null) && (cmdUrl.ExecuteScalar() != null))
            {
                // Passing false keeps the thread running, so the rest of Page_Load still executes
                // after the redirect.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
            }
            conUrl.Close();
            exp.WriteToLog("AssetTypeClassificationInfo.aspx.cs :Page Load ", "");

        } catch (Exception ex)
        {
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("AssetTypeClassificationInfo.aspx.cs :Page Load ", ex.ToString());

        }
        string userid = (string)Session["UserId"];
        exp.WriteToLog("DashboardNewUI : Page_Load  UserId in Session", userid);
        string url = "DashBoardGraph.aspx";
        // A second registration with the same type and key is ignored.
        System.Web.UI.ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptRegistration", "go('" + url + "');", true);

    }
}
