/*
 * Page class with an empty load handler; it runs no server-side logic of its own.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class LicenseExpired : System.Web.UI.Page
{

    protected void Page_Load(object sender, System.EventArgs e)
    {
    }
}
