/*
 * Page code-behind whose load handler sets label a to one fixed string on every request, postbacks
 * included.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;

public partial class DefaultTrail : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.Label a;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
       
        a.Text = "adgasdkgasdgaskjgdjk";
    }
}
