/*
 * Page that declares one form control and does nothing on load; the Page_Load handler is empty.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Web.UI.DataVisualization.Charting;
using System.DirectoryServices;
using System.Security.Principal;
using System.Drawing.Imaging;
using System.Web.Security;
public partial class GraphTest : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        
    }
}
