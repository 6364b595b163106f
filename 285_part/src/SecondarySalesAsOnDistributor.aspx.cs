/*
 * Shows secondary sales per distributor up to a chosen date. btnGenerate_Click runs
 * prSecondarySaleDistCityWise for the login and the date text, renders the rows to HTML with
 * Export.SecondarySaleAsOnDistributor into a label, and saves the dataset in session.
 * btnExcel_Click renders that saved dataset again and sends it as an Excel attachment.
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
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class SecondarySalesAsOnDistributor : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    DataSet ds = new DataSet();
    OdbcCommand cm;
    string strConn;
    int Oldds;
    int PageCount;
    string strLoginId;
    string query;
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
    string abc="";
    string connectionString;
    GenClass objGen = new GenClass();

    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // Hidden at the start of every request and made visible only by a generate.
        btnExcel.Visible = false;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection conn = new OdbcConnection(connectionString);
        if (!IsPostBack)
        {
            // Defaults the date to today in dd-MMM-yyyy form on the first request only.
            txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        ds = new DataSet();
        // Passes the login and the date text as quoted arguments with single quotes doubled; a
        // timeout of 0 lets the procedure run without limit.
        OdbcDataAdapter da = new OdbcDataAdapter("EXEC prSecondarySaleDistCityWise '" + SqlText(strLoginId) + "','" + SqlText(txtToDate.Text) + "'", con);
        da.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"]="After EXEC SECONDARY SALES AS ON DISTRIBUTOR ";
        da.Fill(ds);
        Session["ds"] = ds;
        // The date text is HTML-encoded before going into the title, because the result is placed
        // straight into a label.
        abc = exp.SecondarySaleAsOnDistributor((string)Session["CompName"], "SECONDARY SALES AS ON '" + HttpUtility.HtmlEncode(txtToDate.Text) + "'", "", "", "", ds, true, true);
        Label1.Text = abc;
        btnExcel.Visible = true;
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string FileName = (string)Session["UserName"] + "_SecondarySaleAsOnDistributor_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        // Clearing the response and calling Response.End means only the report HTML is sent,
        // served as an Excel attachment named for the user and the time.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";
        Response.ContentType = "application/ms-excel";
        abc = exp.SecondarySaleAsOnDistributor((string)Session["CompName"], "SECONDARY SALES AS ON '" + HttpUtility.HtmlEncode(txtToDate.Text) + "'", "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(abc);
        Response.End();
    }
}
