/*
 * Shows a secondary-sales-by-distributor report as of a chosen date and lets the user download it
 * as an Excel file. Page_Load reads the login id and fills in today's date on the first request.
 * btnGenerate_Click runs prSecondarySaleDistCityWise, keeps the DataSet in session and renders it
 * as HTML into Label1. btnExcel_Click rebuilds that HTML from the session DataSet and sends it as
 * a file, so Generate must run in the session before Excel.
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
public partial class SecondarySalesAsOnDistributor : System.Web.UI.Page
{
    /// <summary>
    /// The data adapter opens and closes this connection itself during Fill.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);   
    OdbcCommand cm;
    Export exp = new Export();
    string strConn, query;
    DataSet ds = new DataSet();
    string strLoginId;
    int Oldds, PageCount;
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();  
    string excelHtml = "";
    string connectionString;
    GenClass objGen = new GenClass();

    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected System.Web.UI.WebControls.Button btnGenerate;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // The Excel button is hidden on every request and shown again only after a report is
        // generated in the same request.
        btnExcel.Visible = false;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection myConnection = new OdbcConnection(connectionString);
        
        if (!IsPostBack)
        {
            // Only the first load sets the default date, so a date the user typed survives
            // postbacks.
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        }
           
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        ds = new DataSet();
        OdbcDataAdapter da =
          new OdbcDataAdapter("EXEC prSecondarySaleDistCityWise ?, ?", con);
        // ODBC binds the "?" placeholders by position, so these parameters must stay in this
        // order; a missing login id is sent as an empty string.
        da.SelectCommand.Parameters.AddWithValue("@LoginId", (object)strLoginId ?? string.Empty);
        da.SelectCommand.Parameters.AddWithValue("@ToDate", (object)txtToDate.Text ?? string.Empty);
        // A timeout of 0 lets the procedure run without a time limit.
        da.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After EXEC SECONDARY SALES AS ON DISTRIBUTOR ";
        da.Fill(ds);
        // Page fields are rebuilt on every request, so the result is kept in session for the later
        // Excel download.
        Session["ds"] = ds;

        excelHtml = exp.SecondarySaleAsOnDistributor((string)Session["CompName"], 
            "SECONDARY SALES AS ON '" + HttpUtility.HtmlEncode(txtToDate.Text) + "'", "",
            "", "", ds, true, true);
        Label1.Text = excelHtml;
        btnExcel.Visible = true;
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // The file name is the user name, a fixed label and a timestamp, for example
        // "u_SecondarySaleAsOnDistributor_<timestamp>.xls".
        string attachment = (string)Session["UserName"] + "_SecondarySaleAsOnDistributor_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        Response.Clear();    
        Response.AddHeader("content-disposition", "attachment;filename=" + attachment);
        Response.Charset = "";
       
        // The body is HTML, but this content type and the .xls name make the browser hand it to a
        // spreadsheet program.
        Response.ContentType = "application/ms-excel";

        excelHtml = exp.SecondarySaleAsOnDistributor((string)Session["CompName"],
            "SECONDARY SALES AS ON '" + HttpUtility.HtmlEncode(txtToDate.Text) + "'", "",
            "", "", (DataSet)Session["ds"], true, true);

        Response.Write(excelHtml);
     
        // Ends the response here so no page markup follows the exported HTML in the download.
        Response.End();

    }
}
