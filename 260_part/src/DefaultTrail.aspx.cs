/*
 * Page code-behind whose load handler assigns a fixed literal string to one control's Text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class DefaultTrail : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        a.Text = "adgasdkgasdgaskjgdjk";
    }
}
