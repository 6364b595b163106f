/*
 * Popup page for changing one item's display order. Page_Load fills the text box from the
 * DispOrder query value. The update button parses the old and new orders and sends them, with the
 * itemId, back to ItemSequence.aspx in the opener window, then closes itself. No database change
 * happens here.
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

public class ItemSequenceDetails : System.Web.UI.Page
{
    protected Label lblDispOrder;
    protected TextBox txtName;
    protected RequiredFieldValidator RequiredFieldValidator8;
    protected Button btnUpdate;
    protected Button btnCancel;
    protected ValidationSummary ValidationSummary1;
    protected HtmlForm Form1;
    private OdbcCommand cmd;
    private string strConn;
    private string itemId;
    private OdbcConnection conn = new OdbcConnection();
    private Export exp = new Export();
    private string updateSql;
    private string strsql;
    private int oldDispOrder;
    private int newDispOrder;

    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSequenceDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before ConnectionString";

        try
        {
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            Session["ErrorPosition"] = "Before ConnectionString";
        }
        catch (OdbcException ert)
        {
            exp.WriteToLog("ItemSequenceDetails.aspx.cs:In Page_Load() Function", ert.ToString());
        }

        itemId = Request.QueryString["itemId"];

        if (!this.Page.IsPostBack)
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
            // Fields do not survive a postback because each request builds a new page instance.
            // The old order and itemId are therefore reread from the query string.
            oldDispOrder = int.Parse(Request.QueryString["DispOrder"].ToString());
            newDispOrder = int.Parse(txtName.Text);
            itemId = Request.QueryString["itemId"];
            // The orders are integers and are appended as they are. The itemId is URL-encoded,
            // then JavaScript-string-encoded, because it sits inside a quoted script string.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'ItemSequence.aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&itemId=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(itemId)) + "'; }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch (OdbcException exe)
        {
            exp.WriteToLog("ItemSequenceDetails.aspx.cs:In btnUpdate_Click() Function", exe.ToString());
        }
        catch (FormatException fex)
        {
            exp.WriteToLog("ItemSequenceDetails.aspx.cs:In btnUpdate_Click() Function", fex.ToString());
        }
        catch (OverflowException oex)
        {
            exp.WriteToLog("ItemSequenceDetails.aspx.cs:In btnUpdate_Click() Function", oex.ToString());
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without notifying the opener, so the order stays unchanged.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
