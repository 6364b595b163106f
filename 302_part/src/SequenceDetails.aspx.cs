/*
 * Edits one display-order value in a popup. Page_Load fills the text box from the DispOrder query
 * value on the first request. btnUpdate_Click sends the old order, the new order and the Id back
 * by pointing the opener window at the page named in PageName with Reload=100, then closes the
 * popup. No database command is run here.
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


public partial class SequenceDetails : System.Web.UI.Page
{
    #region Class_level_decelerations

    OdbcCommand cmd;
    string strConn;
    Export exp = new Export();
    OdbcConnection conn = new OdbcConnection();
    #endregion
    string Id;
    int oldDispOrder;
    int newDispOrder;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SequenceDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before ConnectionString";

        try
        {
            // Only the connection string is read; no ODBC call happens in this try block.
            strConn = ConfigurationSettings.AppSettings["connectionstring"];

            Session["ErrorPosition"] = "Before ConnectionString";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SequenceDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        Id = Request.QueryString["Id"];
        if (!Page.IsPostBack)
        {
            txtName.Text = Request.QueryString["DispOrder"];
            // int.Parse throws when DispOrder is missing or not numeric, and that exception is not
            // caught here.
            oldDispOrder = int.Parse(txtName.Text);

        }
    }


    protected void btnUpdate_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SequenceDetails.aspx.cs:In btnUpdate_Click()";


        Session["ErrorPosition"] = "Before updateSql";
        try
        {
            // Values are read again from the query string because instance fields set in Page_Load
            // do not survive into the postback.
            oldDispOrder = int.Parse(Request.QueryString["DispOrder"].ToString());
            newDispOrder = int.Parse(txtName.Text);
            Id = Request.QueryString["Id"];
            // For example, PageName=X, old 3, new 5 and Id 7 give
            // X.aspx?Reload=100&oldDispOrder=3&newDispOrder=5&Id=7.
            string pageUrl = HttpUtility.UrlEncode(Request.QueryString["PageName"]) + ".aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&Id=" + HttpUtility.UrlEncode(Id);
            // The opener is redirected first; the popup closes only after that.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = '" + HttpUtility.JavaScriptStringEncode(pageUrl) + "'; }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
        catch (FormatException ex)
        {
            exp.WriteToLog("SequenceDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
    }

    /// <summary>
    /// Closes the popup without changing the opener.
    /// </summary>
    protected void btnCancel_Click(object sender, System.EventArgs e)
    {

        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

}
