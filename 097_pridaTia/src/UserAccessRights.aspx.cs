/*
 * Sends the user from a dropdown choice to one of two access-rights pages, both given
 * IsMenuAccessRight=1 in the query string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace pridaTia
{
    public class UserAccessRights : System.Web.UI.Page
    {
        protected Label Label1;
        protected DropDownList ddlAccessFor;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        protected void cmbAccessFor_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strAccessFor = string.Empty;
            // A selection at index 0 never redirects, even if its value is "1" or "2".
            if (ddlAccessFor.SelectedIndex > 0)
            {
                strAccessFor = ddlAccessFor.SelectedValue.ToString();
                // Only the values "1" and "2" redirect; any other value leaves the user on this
                // page.
                if (strAccessFor == "1")
                    Response.Redirect("ControlAccessRights.aspx?IsMenuAccessRight=1");
                else if (strAccessFor == "2")
                    Response.Redirect("MenuAccessRights.aspx?IsMenuAccessRight=1");
            }
        }
    }
}
