/*
 * Serves a page whose only server-side members are its form and typed shortcuts to the current
 * request's profile and application instance, with no load logic.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class CustomersOnMap : System.Web.UI.Page
{
    protected HtmlForm form1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }

    protected ASP.global_asax ApplicationInstance
    { get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); } }

    /// <summary>
    /// Nothing runs on load.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
