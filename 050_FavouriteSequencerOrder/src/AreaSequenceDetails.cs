/*
 * Lets a user enter a new display order for an area in a popup and hands the old and new order
 * back to the window that opened it. On first load the text box is filled from the DispOrder query
 * value. On update, both orders and the areaId are put into a script that sends the opener to
 * AreaSequence.aspx and closes the popup. Cancel only closes the popup. Session ErrorLocation and
 * ErrorPosition note which handler is running.
 */
using System;
using System.Data.Odbc;
using System.Configuration;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.DataVisualization.Charting;

public class AreaSequenceDetails : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.Label lblDispOrder;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator8;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return (global::ASP.global_asax)(this.Context.ApplicationInstance);
        }
    }
    private OdbcCommand cmd;
    private OdbcConnection conn = new OdbcConnection();
    string strConn;
    string areaId;
    string updateSql;
    string strsql;
    int oldDispOrder;
    int newDispOrder;

    Export exp = new Export();

    protected void Page_Load(object sender, EventArgs e)
    {

        Session["ErrorLocation"] = "Error in AreaSequenceDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before ConnectionString";
        try
        {
            // The setting is read into strConn on every request.
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            Session["ErrorPosition"] = "Before ConnectionString"; 
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaSequenceDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }
       
        areaId = Request.QueryString["areaId"];
        if (!this.Page.IsPostBack)
        {
            // DispOrder must be present and an integer, because int.Parse here sits outside any
            // try block.
            txtName.Text = Request.QueryString["DispOrder"];
            oldDispOrder = int.Parse(txtName.Text);

        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaSequenceDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before updateSql";

        try
        {
            // The original order is read again from the query string because instance fields such
            // as the one set in Page_Load do not survive a postback.
            oldDispOrder = int.Parse(Request.QueryString["DispOrder"].ToString());
            // For example, "12" gives 12. "abc" raises FormatException and "99999999999" raises
            // OverflowException; both are logged, and no script is written, so the popup stays
            // open.
            newDispOrder = int.Parse(txtName.Text);

            areaId = Request.QueryString["areaId"];
            // areaId is URL-encoded and then JavaScript-string-encoded so it fits inside the
            // single-quoted URL literal; a null areaId becomes empty. The orders are integers and
            // need no encoding.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaSequence.aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&areaId=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(areaId ?? "")) + "'; }</script>");
            // This runs after the opener has been pointed at the new URL, so the popup closes
            // last.
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaSequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
        catch (FormatException ex)
        {
            exp.WriteToLog("AreaSequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
        catch (OverflowException ex)
        {
            exp.WriteToLog("AreaSequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }

    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // This closes the popup without sending anything back to the opener.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
