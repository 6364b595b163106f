/*
 * Holds the dashboard current-status page, whose load handler does nothing.
 */
using System;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class DashboardCurrentStatus : System.Web.UI.Page
{
protected void Page_Load(object sender, EventArgs e)
    {

    }
}
