/*
 * Runs the TrendAnalysis procedure with the session login, the selected division and the to-date
 * text, and shows the HTML that Export builds in Label1. The DataSet is cached in Session["ds"],
 * and the Excel button later streams HTML rebuilt from it as an .xls download. The Excel button is
 * hidden on every load and becomes visible only after a report is generated.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
public partial class TrendAnalysis : System.Web.UI.Page
{
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    GenClass objGen = new GenClass();
    private DataSet ds = new DataSet();
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
    String abc = "";
    OdbcCommand cm;
    String strConn;
    int Oldds;
    int PageCount;
    String strLoginId, strSelDivision;
    String query;
    string connectionString;

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (String)Session["LoginId"];
        strSelDivision = (String)Session["SelDevision"];
        // Hidden on each request, so export is only offered right after btnGenerate_Click.
        btnExcel.Visible = false;

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];


        if (!this.IsPostBack)
        {
            // The default date uses the dd-MMM-yyyy form, such as 05-Mar-2024; the procedure
            // receives the text as typed.
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        }
        
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        ds = new DataSet();
        // The connection is not opened here; Fill opens a closed connection and closes it again.
        OdbcDataAdapter da = new OdbcDataAdapter("EXEC TrendAnalysis ?,?,?", con);
        da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
        da.SelectCommand.Parameters.AddWithValue("@Division", strSelDivision ?? "");
        da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
        da.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After EXEC TrendAnalysis";
        da.Fill(ds);
        Session["ds"] = ds;
        abc = exp.TrendAnalysis((string)Session["CompName"], "Trend Analysis", "", "", "", ds, true, true);
        Label1.Text = abc;
        btnExcel.Visible = true;
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {

        // This file name uses UserName, unlike the LoginId used by the productivity dashboard
        // export.
        String name = (String)Session["UserName"] + "_TrendAnalysis_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + name);
        Response.Charset = "";
        Response.ContentType = "application/ms-excel";
        abc = exp.TrendAnalysis((string)Session["CompName"], "Trend Analysis", "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(abc);
        // Ends the response so no page markup follows the report HTML in the download.
        Response.End();
       
    }
}
