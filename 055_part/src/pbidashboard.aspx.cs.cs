/*
 * Fills a hidden field on page load with a comma-joined pair built from the ApplyRLS query-string
 * value and the session's UserId.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Web.SessionState;

public partial class PBIDashboard : System.Web.UI.Page, IRequiresSessionState
{
    Export exp = new Export();
    GenClass objGen = new GenClass();
    private string strLinkingInProcess = "";
    private string connectionString;
    private OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        string Applyrls = Request.QueryString["ApplyRLS"];
        string Customerid = string.Empty;
        string applyRLSFormst = string.Empty;
        // Pipes become ampersands so that the first '&' splits the customer id from the rest of
        // the value.
        Applyrls = Applyrls.Replace("|", "&");
        if (Applyrls.Contains("&")){
            Customerid  = Applyrls.Substring(0, Applyrls.IndexOf('&'));
            // The remainder keeps its leading '&'.
            applyRLSFormst = Applyrls.Substring(Applyrls.IndexOf('&'));
        }
        else  {
            Customerid = Applyrls;
        } 
        // For ApplyRLS "42|a=1" and UserId "u7" the field gets "42,u7&a=1", and for "42" it gets
        // "42,u7".
        string[] customerId = {  Customerid, (string)Session["UserId"] + applyRLSFormst };
        hdfCustomerid.Value = string.Join(",", customerId); 
    }
    protected void btnPostLink_Click(object sender, EventArgs e)
    {

    }
} 
