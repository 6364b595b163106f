/*
 * Code-behind for an ASP.NET master page that adds no logic beyond the base MasterPage.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class DummyMaster : System.Web.UI.MasterPage
{
    /// <summary>
    /// The load handler is empty, so nothing runs here when a page loads.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
