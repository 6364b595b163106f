/*
 * Code-behind for a page whose Page_Load handler is empty, so no server-side work runs when it
 * loads.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class CustomersOnMap : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
