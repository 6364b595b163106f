/*
 * Declares the header, grid view and form controls of the Manual page; its load handler is empty,
 * so no server code runs on load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Manual : System.Web.UI.Page
{
    protected Header Header1;
    protected GridView GridView1;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
