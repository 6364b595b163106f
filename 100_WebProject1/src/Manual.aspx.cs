/*
 * Page with an empty load handler, so it runs no server-side logic of its own.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class Manual : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
