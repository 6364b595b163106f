/*
 * Popup for changing one record's display-order number. It does not write to the database itself.
 * On update it checks PageName, sends the opener window to that page with Reload=100 and the old
 * and new order plus the Id, then closes. Parse errors are logged and leave the popup open.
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
using System.Text.RegularExpressions;

public class SequenceDetails : System.Web.UI.Page
{
    protected Label lblDispOrder;
    protected TextBox txtName;
    protected RequiredFieldValidator RequiredFieldValidator8;
    protected Button btnUpdate;
    protected Button btnCancel;
    protected ValidationSummary ValidationSummary1;
    protected HtmlForm Form1;

    #region Initialization

    OdbcCommand cmd;
    string strConn;
    OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    private string Id;
    /// <summary>
    /// Filled from the query string and text box on each request; fields do not survive postbacks.
    /// </summary>
    private int oldDispOrder, newDispOrder;
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SequenceDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before ConnectionString";
        try
        {
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            Session["ErrorPosition"] = "Before ConnectionString";
        }//try
        catch (OdbcException ex)
        {
            exp.WriteToLog("SequenceDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        Id = Request.QueryString["Id"];
        if (!(this.Page.IsPostBack))
        {
            txtName.Text = Request.QueryString["DispOrder"];
            // The DispOrder query value must be integer text here, or int.Parse throws.
            oldDispOrder = int.Parse(txtName.Text);
        }
    }//Page_Load

    protected void btnUpdate_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SequenceDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before updateSql";
        try
        {
            // Re-read from the query string because the value set in Page_Load is gone on this
            // postback.
            oldDispOrder = int.Parse(Request.QueryString["DispOrder"].ToString());
            newDispOrder = int.Parse(txtName.Text);
            Id = Request.QueryString["Id"];
            string pageName = Request.QueryString["PageName"] ?? "";
            // Allows only letters, digits, _, -, . and /, and rejects a leading "//". For example,
            // "Admin/Vendors" passes and "//x" fails, returning silently.
            if (!Regex.IsMatch(pageName, @"^(?!//)[A-Za-z0-9_\-./]+$"))
                return;
            // Example: PageName "Vendors", old 3, new 5, Id "7" sends the opener to
            // Vendors.aspx?Reload=100&oldDispOrder=3&newDispOrder=5&Id=7. Id is URL-escaped, then
            // made safe for a JavaScript string.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = '" + HttpUtility.JavaScriptStringEncode(pageName) + ".aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&Id=" + HttpUtility.JavaScriptStringEncode(Uri.EscapeDataString(Id ?? "")) + "'; }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }//try
        catch (OdbcException ex)
        {
            exp.WriteToLog("SequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
        catch (FormatException ex)
        {
            // Non-numeric or out-of-range order text lands here; it is logged and the popup stays
            // open.
            exp.WriteToLog("SequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
        catch (OverflowException ex)
        {
            exp.WriteToLog("SequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
    }//btnUpdate_Click

    protected void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }//btnCancel_Click
    
}//Class
