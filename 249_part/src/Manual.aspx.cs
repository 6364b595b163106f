/*
 * Backs a page whose load handler is empty, so the page renders only its own markup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
public partial class Manual : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
