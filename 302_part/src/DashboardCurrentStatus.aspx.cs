    /*
     * Code-behind for a page whose Page_Load is empty, so the page does no server-side work when
     * it loads.
     */
    using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class DashboardCurrentStatus : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
