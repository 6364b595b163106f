/*
 * Runs a focus brand report for an area and date range, shows it in a grid, and exports it to an
 * .xls file that opens in a new browser window. On the first request, Page_Load fills in the
 * current month as the default range. If a DisplayRecent query value is present, it also loads a
 * saved parameter string and runs the report at once through btnGo_Click. btnGo_Click builds an
 * EXEC of prFocusBrandReport from either that saved string or the page inputs, records new runs as
 * recent reports, and keeps the filled DataSet in Session["IndentReport"] for btnExcel_Click to
 * export.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.IO;
using System.Net.Mail;
using System.Net.Security;
using Excel = Microsoft.Office.Interop.Excel;

public partial class FocusBrandReport : System.Web.UI.Page
{
    string strLoginId;
    string strConn;
    SqlConnection sqlCon;
    SqlDataAdapter sqlDataAdapter;
    SqlCommand sqlCmd;
    string strQuery = "";
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Filled by btnGo_Click; a new page object is made for each request, so this starts empty
    /// every time.
    /// </summary>
    DataSet ds = new DataSet();
    Export exp = new Export();
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only by Page_Load from a saved record. It is empty on every postback, so button clicks
    /// always read the inputs instead.
    /// </summary>
    string RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        sqlCon = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        strLoginId = (string)Session["LoginId"];
        // The area name box is read-only in the browser on every request, but its posted text
        // still decides which branch btnGo_Click takes.
        txtAreaName.Attributes.Add("readonly", "readonly");
        try
        {
            if (!this.Page.IsPostBack)
            {
                OdbcDataReader dr;
                DateTime dtTMonth = DateTime.Now;
                DateTime dtFMonth = new DateTime(dtTMonth.Year, DateTime.Now.Month, 1);
                {
                    DateTime dt = DateTime.Now;
                    // In a February of a leap year, dtF is the 1st, dtT becomes 1 March, and
                    // subtracting its Day (1) gives 29 February, the month's last day.
                    DateTime dtF = new DateTime(dt.Year, DateTime.Now.Month, 1);
                    DateTime dtT = dtF.AddMonths(1);
                    dtT = dtT.AddDays(-dtT.Day);
                    txtFromDate.Text = dtFMonth.ToString("dd-MMM-yyyy");
                    txtToDate.Text = dtT.ToString("dd-MMM-yyyy");
                    if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        // The record id is the text after the last underscore, so "x_42" gives
                        // "42"; with no underscore LastIndexOf is -1 and the whole value is used.
                        dr = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                        // If several rows come back, the last row's criteria and parameter are the
                        // ones kept.
                        while (dr.Read())
                        {
                            lblRecentCriteria.Text = dr["criteria"].ToString();
                            RecentReportParameter = dr["parameter"].ToString();
                        }
                        dr.Close();
                        // Runs the report directly on first load, using RecentReportParameter just
                        // set above.
                        btnGo_Click(sender, e);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("FocusBrandReport.aspx.cs :Page_Load ", ex.ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' literal in the EXEC text, so
    /// O'Neil becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string SqlText(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {

        OdbcConnection odbcCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            // An area name means a chosen area id from txtAreaID; otherwise the user's own
            // Session["UserAreaID"] is used and the criteria leave out the area.
            if (txtAreaName.Text != "")
            {
                OdbcDataAdapter oComAll = new OdbcDataAdapter();
                odbcCon.Open();
                if (RecentReportParameter != "")
                {
                    // The saved string already holds the full quoted argument list, so it is
                    // appended as it stands.
                    oComAll = new OdbcDataAdapter("EXEC [prFocusBrandReport] " + RecentReportParameter, odbcCon);
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    // Same four quoted arguments as the EXEC below, stored so a later
                    // DisplayRecent request can replay them.
                    execStmt = "'" + SqlText(Session["UserId"]) + "'," +
                        "'" + SqlText(txtAreaID.Text) + "'," +
                        "'" + SqlText(txtFromDate.Text) + "'," +
                        "'" + SqlText(txtToDate.Text) + "'";

                    execStmtCriteria = "AREA:" + txtAreaName.Text +
                        ", FROMDATE:" + txtFromDate.Text +
                        ", TODATE:" + txtToDate.Text;

                    Session["ProcedureName"] = "prFocusBrandReport";
                    // If SubMenu is missing from the session, ToString throws; the catch below
                    // logs it and nothing is bound.
                    string subMenu = Session["SubMenu"].ToString();
                    cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"],
                        ((string)Session["UserId"]),
                        DateTime.Now.ToString(),
                        cmGen.getPageHeading(Path.GetFileName(Request.Path), 0),
                        "0",
                        (string)Session["ProcedureName"] + "_" + subMenu,
                        execStmt,
                        execStmtCriteria,
                        "");

                    // Argument order is user id, area id, from date, to date.
                    oComAll = new OdbcDataAdapter("EXEC [prFocusBrandReport] '" + SqlText(Session["UserId"]) + "','" + SqlText(txtAreaID.Text) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "'", odbcCon);
                }
                Session["ErrorPosition"] = "After EXEC prFocusBrandReport";
                // Zero removes the command timeout, so a long-running procedure is waited on
                // indefinitely.
                oComAll.SelectCommand.CommandTimeout = 0;
                oComAll.Fill(ds);
                gvFocusBrands.DataSource = ds;
                gvFocusBrands.DataBind();
                // btnExcel_Click exports this session copy rather than re-running the query.
                Session["IndentReport"] = ds;
                // A result set with zero rows still counts as a table, so Excel export is enabled
                // for an empty report too.
                if (ds.Tables.Count > 0)
                {
                    btnExcel.Enabled = true;
                }
                else
                {
                    btnExcel.Enabled = false;
                }
            }
            else
            {
                // Same flow as above, but with the user's own area id and criteria that hold only
                // the dates.
                OdbcDataAdapter odad = new OdbcDataAdapter();
                odbcCon.Open();
                if (RecentReportParameter != "")
                {
                    odad = new OdbcDataAdapter("EXEC [prFocusBrandReport] " + RecentReportParameter, odbcCon);
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    execStmt = "'" + SqlText(Session["UserId"]) + "'," +
                        "'" + SqlText(Session["UserAreaID"]) + "'," +
                        "'" + SqlText(txtFromDate.Text) + "'," +
                        "'" + SqlText(txtToDate.Text) + "'";

                    execStmtCriteria = "FROMDATE:" + txtFromDate.Text +
                        ", TODATE:" + txtToDate.Text;

                    Session["ProcedureName"] = "prFocusBrandReport";
                    string subMenu = Session["SubMenu"].ToString();
                    cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"],
                        ((string)Session["UserId"]),
                        DateTime.Now.ToString(),
                        cmGen.getPageHeading(Path.GetFileName(Request.Path), 0),
                        "0",
                        (string)Session["ProcedureName"] + "_" + subMenu,
                        execStmt,
                        execStmtCriteria,
                        "");
                    odad = new OdbcDataAdapter("EXEC [prFocusBrandReport] '" + SqlText(Session["UserId"]) + "','" + SqlText(Session["UserAreaID"]) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "'", odbcCon);
                }
                Session["ErrorPosition"] = "After EXEC prFocusBrandReport";
                odad.SelectCommand.CommandTimeout = 0;
                odad.Fill(ds);

                gvFocusBrands.DataSource = ds;
                gvFocusBrands.DataBind();

                Session["IndentReport"] = ds;
                if (ds.Tables.Count > 0)
                {
                    btnExcel.Enabled = true;
                }
                else
                {
                    btnExcel.Enabled = false;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("FocusBrandReport.aspx.cs :btnGo ", ex.ToString());
        }
        finally
        {
            // Runs after both success and a logged exception, so the connection opened in either
            // branch is closed.
            if (odbcCon.State == ConnectionState.Open)
            {
               
                odbcCon.Close();
                
            }
        }
    }

    protected void btnExcel_Click(Object sender, EventArgs e)
    {
        try
        {
            // The name is the user name plus a timestamp, such as
            // U_FocusBrandReport_2024Mar05031522.xls, built from the "yyyyMMMddhhmmss" pattern.
            string FileNamepart = (string)Session["UserName"] + "_FocusBrandReport_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string headingText = " Focus Brand Report";
            string appPath = "";
            string filePath = string.Empty;
            string tempFileName = FileNamepart;
            // MapPath puts the file in the page's folder; an existing file of that name is deleted
            // so AppendText starts it empty.
            filePath = Server.MapPath(tempFileName);
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            System.IO.StringWriter sw = new System.IO.StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);
            // The string returned here is the entire content written to the .xls file; the export
            // reads the DataSet saved by the last btnGo_Click in this session.
            appPath = exp.Export_Master_Excel(
                ConfigurationSettings.AppSettings["CompName"],
                headingText,
                "For: " + (string)Session["UserName"] + " Area: " + txtAreaName.Text,
                "From: " + txtFromDate.Text + " To " + txtToDate.Text,
                "",
                (DataSet)Session["IndentReport"],
                true,
                true);

            StreamWriter Sw = System.IO.File.AppendText(filePath);
            Sw.WriteLine(appPath);
            Sw.Close();
            // The file is opened by its relative name, which works because it was written beside
            // the page.
            string strScript = "<script language=JavaScript>window.open('" + tempFileName + "','FocusBrandReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registers the script only once per request under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
            }
        }
        catch (OdbcException OdbcExcep)
        {
            exp.WriteToLog("FocusBrandReport.aspx.cs :btnExcel_Click()", OdbcExcep.ToString());
        }
    }
}
