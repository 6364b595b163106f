/*
 * A popup page for editing an item's display order: on first load it fills the text box from the
 * DispOrder query value, and Update sends the opener window to PriceListSequence.aspx with the old
 * order, the new order and the item id, then closes the popup. Cancel closes the popup without
 * touching the opener.
 */
using System;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class PriceListSequenceDetails : System.Web.UI.Page
{
    private OdbcCommand cmd;
    private string strConn;
    String itemId;
    OdbcConnection conn = new OdbcConnection();
    private String updateSql;
    private String strsql;
    private int oldDispOrder;
    private int newDispOrder;
    Export exp = new Export();

    protected HtmlHead HEAD1;
    protected Label lblDispOrder;
    protected TextBox txtName;
    protected RequiredFieldValidator RequiredFieldValidator8;
    protected Button btnUpdate;
    protected Button btnCancel;
    protected ValidationSummary ValidationSummary1;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in PriceListSequenceDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before ConnectionString";
        try
        {
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            Session["ErrorPosition"] = "Before ConnectionString";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListSequenceDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        itemId = Request.QueryString["itemId"];

        // Filling the box only on the first request stops a postback from overwriting the number
        // the user typed.
        if (!Page.IsPostBack)
        {
            txtName.Text = Request.QueryString["DispOrder"];
            oldDispOrder = int.Parse(txtName.Text);
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in PriceListSequenceDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before updateSql";
        try
        {
            // Page fields do not survive between requests, so the old order is read again from the
            // query string instead of the value set in Page_Load.
            oldDispOrder = int.Parse(Request.QueryString["DispOrder"].ToString());
            // A non-numeric or out-of-range entry throws FormatException or OverflowException,
            // which are caught and logged below.
            newDispOrder = int.Parse(txtName.Text);
            itemId = Request.QueryString["itemId"];
            // The two orders are ints and go in unescaped, but itemId is URL-encoded and then
            // JavaScript-escaped because it sits inside a quoted script string. For example, old 5
            // and new 3 give
            // PriceListSequence.aspx?Reload=100&oldDispOrder=5&newDispOrder=3&itemId=….
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'PriceListSequence.aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&itemId=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(itemId)) + "'; }</script>");
            // This script is written after the navigation script, so the opener is redirected
            // before the popup closes.
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListSequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
        catch (FormatException ex)
        {
            exp.WriteToLog("PriceListSequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
        catch (OverflowException ex)
        {
            exp.WriteToLog("PriceListSequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Unlike Update, this leaves the opener's page and its ordering unchanged.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
