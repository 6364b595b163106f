/*
 * This page runs the TrendAnalysis stored procedure for the login id and division held in session,
 * up to the date in the text box. Export.TrendAnalysis turns the resulting DataSet into HTML,
 * which is shown in a label. The same HTML can then be downloaded as an .xls file. The Excel
 * handler rebuilds the HTML from the DataSet that Generate stored in session under "ds", so
 * Generate must run first in the session.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using Smile.net;

public class TrendAnalysis : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label Label2;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected Button btnExcel;
    protected Button btnGenerate;
    protected Label Label1;
    protected HtmlForm Form1;

    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    GenClass objGen = new GenClass();
    DataSet ds = new DataSet();
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
    OdbcCommand cm;
    string strConn;
    string excelHtml = "";
    private int Oldds = 0;
    private int PageCount = 0;
    private string strLoginId;
    private string strSelDivision;
    string query;
    string connectionString;

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (String)Session["LoginId"];
        strSelDivision = (String)(Session["SelDevision"]);
        // The button is hidden on every request, so it only appears on the response to a Generate
        // click that reached the end of its handler.
        btnExcel.Visible = false;
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection myConnection = new OdbcConnection(connectionString);
        if (!IsPostBack)
        {
            // The default is today's date in dd-MMM-yyyy form, and it is set only on the first
            // load so a user's edit survives postbacks.
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");            
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        ds = new DataSet();
        // ODBC binds the ? placeholders by position, so the parameters must be added in the
        // procedure's order: login, division, date. Their names do not matter.
        OdbcDataAdapter adp1 = new OdbcDataAdapter("EXEC TrendAnalysis ?,?,?", con);
        adp1.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
        // A division missing from session falls back to an empty string (all divisions), as the
        // login id does.
        adp1.SelectCommand.Parameters.AddWithValue("@Division", strSelDivision ?? string.Empty);
        // The date is passed as the text typed, not parsed here.
        adp1.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
        adp1.SelectCommand.CommandTimeout = 0;
        // A progress marker is left in session just before the procedure runs.
        Session["ErrorPosition"] = "After EXEC TrendAnalysis";
        adp1.Fill(ds);
        Session["ds"] = ds;
        excelHtml = exp.TrendAnalysis((String)(Session["CompName"]), "Trend Analysis", "", "", "", ds, true, true);
        Label1.Text = excelHtml;
        btnExcel.Visible = true;
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // The file name is the session user name, then "_TrendAnalysis_", then a timestamp in
        // yyyyMMMddhhmmss form. Here hh is a 12-hour clock.
        string filename = ((String)Session["UserName"]) + "_TrendAnalysis_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        Response.Clear();
        // These headers make the browser save the response as an attachment; the body is HTML
        // labelled as an Excel type.
        Response.AddHeader("content-disposition", "attachment;filename=" + filename);
        Response.Charset = "";
        Response.ContentType = "application/ms-excel";
        excelHtml = exp.TrendAnalysis((String)(Session["CompName"]), "Trend Analysis", "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(excelHtml);
        // Ending the response keeps the page's own markup from being appended to the file.
        Response.End();
    }
}
