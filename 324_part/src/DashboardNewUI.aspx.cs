/*
 * Sends the browser to the dashboard graph page on every load by registering a startup call to the
 * client-side go function.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;



public partial class DashboardNewUI : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        if (Session.IsNewSession)
        {
            string UserId=(string)Session["UserId"];
        }

        string strPage = "DashBoardGraph.aspx";
        // The script runs after the page has loaded in the browser, so the page markup must define
        // go.
        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + strPage + "');", true);
        
    }
}
