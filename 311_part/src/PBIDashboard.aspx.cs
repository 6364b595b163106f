/*
 * Fills a hidden field on page load from the ApplyRLS query value and the session user id; the
 * posting button handler does nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using ClsReportNavigator;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


public partial class PBIDashboard : System.Web.UI.Page
{
    private Export exp = new Export();
    private GenClass objGen = new GenClass();
    private string connectionString;
    private OdbcConnection conn;
    string strLinkingInProcess="";

    protected void Page_Load(object sender, EventArgs e)
    {
            string simple_string = Request.QueryString["ApplyRLS"];
            string clntId = string.Empty;
            string rptId = string.Empty;
            // Turning each '|' into '&' lets either separator split the value; only the first '&'
            // is used.
            simple_string = simple_string.Replace("|", "&");
            if (simple_string.Contains("&"))
            {
                clntId = simple_string.Substring(0, simple_string.IndexOf('&'));
                // The remainder keeps its leading '&', so "12|34" gives client "12" and remainder
                // "&34".
                rptId = simple_string.Substring(simple_string.IndexOf('&'));
            }
            else
            {
                clntId = simple_string;
            }
            string UsrId = (string)Session["UserId"];
            string[] arr = { clntId, UsrId + rptId };
            // With user "u7", that example yields "12,u7&34"; with no separator the value is
            // "12,u7".
            hdfCustomerid.Value = String.Join(",", arr);
    }

    protected void btnPostLink_Click(object sender, EventArgs e)
    {
    }

    protected HiddenField hdfCustomerid;
    protected HiddenField hdfUser;
    protected HtmlForm Form1;
}
