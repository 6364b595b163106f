/*
 * On each load, registers a startup script that calls the client-side function go with the
 * dashboard graph page's URL.
 */
using System;
using System.Web.UI;
using System.Data.Odbc;
using System.Web.UI.WebControls;

public partial class DashboardNewUI : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session.IsNewSession)
        {                    
            string strForms = (string)Session["UserId"];
        }

        string sGraphURL = "DashBoardGraph.aspx";

        // The fixed key stops a second registration of this script within one request.
        ScriptManager.RegisterStartupScript
            (this.Page, this.GetType(), "ScriptRegistration",
			"go('" + sGraphURL + "');", true);
    }
}
