/*
 * Lets a user change one item's display order in a popup and passes the change back to the window
 * that opened it. Page_Load reads the item id and, on the first request only, fills the text box
 * from the DispOrder query value. The update handler parses the old and new orders, writes script
 * that sends the opener to ItemSequence.aspx with Reload, both orders and the item id, and then
 * closes the popup. Cancel only closes the window.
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
using System.Drawing.Imaging;

public partial class ItemSequenceDetails : System.Web.UI.Page
{
    private OdbcCommand cmd;
    private OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    private String strConn, itemId;
    String updateSql, strsql;
    private int oldDispOrder, newDispOrder;

    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSequenceDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before ConnectionString";
        try
        {
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            Session["ErrorPosition"] = "Before ConnectionString";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemSequenceDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        itemId = Request.QueryString["itemId"];
        if (!IsPostBack)
        {
            txtName.Text = Request.QueryString["DispOrder"];
            oldDispOrder = int.Parse(txtName.Text);
        }
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {

        Session["ErrorLocation"] = "Error in ItemSequenceDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before updateSql";

        try
        {
            // Page fields start fresh on each request, so the old order is read again from the
            // query string rather than taken from the value stored on the first load.
            oldDispOrder = int.Parse(Request.QueryString["DispOrder"].ToString());
            newDispOrder = int.Parse(txtName.Text);
            itemId = Request.QueryString["itemId"];
            // The item id is URL-encoded and then JavaScript-string-encoded so it stays inside the
            // single-quoted URL. For example, A&B becomes A%26B. Both orders are ints and go in as
            // they are.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'ItemSequence.aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&itemId=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(itemId ?? string.Empty)) + "'; }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch (FormatException ex)
        {
            exp.WriteToLog("ItemSequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }

    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
