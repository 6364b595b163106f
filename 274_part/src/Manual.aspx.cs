/*
 * Web page whose load handler does no work; the class's other part declares its form and a
 * GridView.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.Office.Interop.Excel;
using System.Data.SqlClient;

public partial class Manual : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every request, postbacks included, and leaves GridView1 unbound.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
      

    }
}
