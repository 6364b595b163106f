/*
 * Runs a popup for changing one item's display order in a price list sequence. On first load it
 * shows the current order taken from the query string. Update parses the old and new orders and
 * writes script that points the opener window to PriceListSequence.aspx with both orders and the
 * item id, then closes the popup. Cancel only closes the popup.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.Odbc;


public partial class PriceListSequenceDetails : System.Web.UI.Page
{
    private OdbcConnection conn = new OdbcConnection();
    private OdbcCommand cmd;

     private string strConn;

    Export exp = new Export();

    private string itemId;
    private string updateSql, strsql;
    private Int32 oldDispOrder;
    private Int32 newDispOrder;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Records the current method and step in session under ErrorLocation and ErrorPosition.
        Session["ErrorLocation"] = "Error in PriceListSequenceDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before ConnectionString";
        try
        {
            strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];

            Session["ErrorPosition"] = "Before ConnectionString";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListSequenceDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        
        itemId = Request.QueryString["itemId"];
        
        if (!this.Page.IsPostBack)
        {
            txtName.Text = Request.QueryString["DispOrder"];
            // Throws a FormatException, uncaught here, when DispOrder is missing or not an
            // integer.
            oldDispOrder = Int32.Parse(txtName.Text);
        }
        
    }



    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in PriceListSequenceDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before updateSql";
        try
        {
            // The value parsed in Page_Load does not survive to this postback, so it is read from
            // the query string again.
            oldDispOrder = Int32.Parse(Request.QueryString["DispOrder"].ToString());
            // Non-numeric input throws. The catch then logs it, no script is written and the popup
            // stays open.
            newDispOrder = Int32.Parse(txtName.Text);
            itemId = Request.QueryString["itemId"];


            /* Send values before closing the child window and set values in parent window*/
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'PriceListSequence.aspx?Reload=100" +
                           "&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&itemId=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(itemId)) + "'; }</script>");
            // Written after the redirect script, so the opener reloads first and then the popup
            // closes.
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PriceListSequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
    }


    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without telling the opener anything.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
