/*
 * Serves a popup for editing one area's display order, and it never touches the database itself.
 * On the first request the text box is filled from the DispOrder query-string value. When Update
 * is clicked, the old order is read again from the query string and the new one from the text box.
 * Two scripts are then written: the first points the opener window at AreaSequence.aspx with
 * Reload=100, both orders and the areaId, and the second closes the popup. Cancel closes the popup
 * without telling the opener anything.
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

public class AreaSequenceDetails : System.Web.UI.Page
{
    #region Controls

    protected Label lblDispOrder;
    protected TextBox txtName;
    protected RequiredFieldValidator RequiredFieldValidator8;
    protected Button btnUpdate;
    protected Button btnCancel;
    protected ValidationSummary ValidationSummary1;
    protected HtmlForm Form1;
    #endregion

    #region Local Variables

    private OdbcConnection conn = new OdbcConnection();
    private OdbcCommand cmd;
    private Export exp=new Export();
    private string strConn;
    private string areaId;
   
    private string updateSql;
    private string strsql;
    private int oldDispOrder;
    private int newDispOrder;
    #endregion

    #region Page Events
    protected void Page_Load(object sender, EventArgs e)
    {
        // Records where the request is, so that error handling elsewhere can report the location
        // from the session.
        Session["ErrorLocation"] = "Error in AreaSequenceDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before ConnectionString";

        try
        {
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            Session["ErrorPosition"] = "Before ConnectionString";
        }
        catch(OdbcException ex)
        {
            exp.WriteToLog("AreaSequenceDetails.aspx.cs:In Page_Load() Function",ex.ToString());
        }
        areaId = Request.QueryString["areaId"];

        // The text box is filled only on the first request, so a value the user types is not
        // overwritten on postback. int.Parse throws if DispOrder is missing or not numeric.
        if (!Page.IsPostBack)
        {
            txtName.Text = Request.QueryString["DispOrder"];
            oldDispOrder=int.Parse(txtName.Text);
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaSequenceDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before updateSql";
        try
        {
            // The old order is taken from the query string rather than from a field, because page
            // fields are rebuilt on every request.
            oldDispOrder=int.Parse(Request.QueryString["DispOrder"].ToString());
            // If the entry is not an integer, nothing is written and the popup stays open.
            if (!int.TryParse(txtName.Text, out newDispOrder)) return;
            areaId = Request.QueryString["areaId"];
            
            // areaId is URL-encoded and then JavaScript-string-encoded so that it is safe both in
            // the URL and inside the single-quoted script literal. For example, old 3, new 5 and
            // areaId A1 give AreaSequence.aspx?Reload=100&oldDispOrder=3&newDispOrder=5&areaId=A1.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaSequence.aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&areaId=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(areaId)) + "'; }</script>");
            // The close script is written after the redirect script, so the opener is sent to its
            // new address before the popup goes away.
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaSequenceDetails.aspx.cs:In btnUpdate_Click() Function",ex.ToString());
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");

    }
}
#endregion
