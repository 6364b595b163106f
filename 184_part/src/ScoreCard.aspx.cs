/*
 * Builds a monthly score card. Page_Load fills the month and fiscal-year lists and selects the
 * current month. If the request carries DisplayRecent, it loads a saved criteria text and
 * parameter and runs btnGo_Click at once. btnGo_Click turns a month name and fiscal year into a
 * calendar month and year through dbo.PDate, and gets the fiscal year's first month from
 * dbo.SETTINGS. It stores these in session, runs prScoreCard up to the last day of that month,
 * shows the result as HTML and caches the DataSet in Session["ds"]. ExportToExcel_Click rebuilds
 * the same HTML from those session values and writes a file, so a report must have been run
 * earlier in the session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web.UI.DataVisualization.Charting;
using System.IO;

public partial class ScoreCard : System.Web.UI.Page
{
    /// <summary>
    /// Shared by btnGo_Click, which opens it and closes it in its finally block.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    GenClass genObj = new GenClass();
    GenClass cmGen = new GenClass();
    DataSet ds = new DataSet();
    String strLoginId;
    String excelHtml = "";
    String Month = "";
    String Year = "";
    String query;
    string CFromDate;
    DataSet dsYear;

    DataTable dtYear;
    int endDate;
    GenClass objGen = new GenClass();
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only by Page_Load from a saved report. When it is not empty, btnGo_Click takes month and
    /// fiscal year from it instead of the dropdowns.
    /// </summary>
    string RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (String)Session["LoginId"];
        if (!Page.IsPostBack)
        {
            ToDateFillMonth();
          
            // Month 1 selects index 0 ("Jan"), so this relies on ToDateFillMonth having just added
            // the twelve months in calendar order.
            ddlMonth.SelectedIndex = DateTime.Today.Month - 1;

            int year = DateTime.Now.Year;

            // Only fiscal years with PDate rows in the previous calendar year are listed. For
            // example, a current year of 2025 puts '2024' in the filter.
            query = "select distinct FYear from dbo.PDate where YEAR = '" + (year - 1) + "' order by FYear desc";
            dsYear = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "FYear", query);
            dtYear = dsYear.Tables["FYear"];
            ddlYear.DataSource = dtYear;
            ddlYear.DataTextField = "FYear";
            ddlYear.DataValueField = "FYear";
            ddlYear.DataBind();

            // The fiscal year that ends in the current calendar year (FYear reads "2025-2026"), the
            // newest listed.
            ddlYear.SelectedValue = (DateTime.Today.Year - 1) + "-" + DateTime.Today.Year;


            if ((Request.QueryString["DisplayRecent"] != null) && (Request.QueryString["DisplayRecent"].ToString() != "")) //Redirected from RecentReport(Reports)
            {
                // The record key is the text after the last underscore of DisplayRecent. For
                // example, "a_b_7" gives "7".
                OdbcDataReader odbcRecentReader = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], (Request.QueryString["DisplayRecent"].ToString()).Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows come back, the last row's values stay; if none come back,
                // RecentReportParameter stays empty and btnGo_Click uses the dropdowns.
                while (odbcRecentReader.Read())
                {
                    lblRecentCriteria.Text = odbcRecentReader["criteria"].ToString();
                    RecentReportParameter = odbcRecentReader["parameter"].ToString();
                }
                odbcRecentReader.Close();
                btnGo_Click(sender, e);
            }
        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            string strMMMYY = "";
            string strMMMFYear = "";
            string connectionSQL = ConfigurationSettings.AppSettings["SqlConnectionString"];
            if (RecentReportParameter != "")
            {
                // Splits at the first underscore, the same format btnGo_Click saves in execStmt.
                // "Mar_2024-2025" gives "Mar" and "2024-2025". A parameter without an underscore
                // makes Substring(0, -1) throw.
                strMMMYY = RecentReportParameter.Substring(0, RecentReportParameter.IndexOf('_'));
                strMMMFYear = RecentReportParameter.Substring((RecentReportParameter.IndexOf('_')) + 1);
            }
            else
            {
                strMMMYY = ddlMonth.SelectedItem.ToString();
                strMMMFYear = ddlYear.SelectedItem.ToString();
            }


            if (ddlYear.ToString() != "")
            {
                String query = "";
                // The fiscal year's first month, used only for the FromDate text in the report
                // criteria.
                query = "select Name from dbo.SETTINGS where Id = 'FIRSTMONTH'";
                using (SqlConnection dcon = new SqlConnection(connectionSQL))
                {
                    dcon.Open();
                    using (SqlCommand getCommand = new SqlCommand(query, dcon))
                    {
                        getCommand.CommandType = CommandType.Text;
                        Session["FirstMonth"] = Convert.ToString(getCommand.ExecuteScalar());
                    }
                    dcon.Close();
                }

                query = "";
                // The calendar year in which that first month falls inside the chosen fiscal year,
                // because a fiscal year spans two calendar years.
                query = "select distinct YEAR from dbo.PDate where Month = @FirstMonth and FYear = @FYear";

                using (SqlConnection dcon = new SqlConnection(connectionSQL))
                {
                    dcon.Open();
                    using (SqlCommand getCommand = new SqlCommand(query, dcon))
                    {
                        getCommand.CommandType = CommandType.Text;
                        getCommand.Parameters.AddWithValue("@FirstMonth", Convert.ToString(Session["FirstMonth"]));
                        getCommand.Parameters.AddWithValue("@FYear", strMMMFYear);
                        Session["FirstMonthYear"] = Convert.ToString(getCommand.ExecuteScalar());
                    }
                    dcon.Close();
                }

                query = "";
                // Month number for the chosen month name. It is looked up within the fiscal year
                // because PDate holds each month name once per fiscal year.
                query = "select distinct MONTH from dbo.PDate where MonthName = @MonthName and FYear = @FYear";
                using (SqlConnection dcon = new SqlConnection(connectionSQL))
                {
                    dcon.Open();
                    using (SqlCommand getCommand = new SqlCommand(query, dcon))
                    {
                        getCommand.CommandType = CommandType.Text;
                        getCommand.Parameters.AddWithValue("@MonthName", strMMMYY);
                        getCommand.Parameters.AddWithValue("@FYear", strMMMFYear);
                        Month = Convert.ToString(getCommand.ExecuteScalar());
                        Session["Month"] = Month;
                    }
                    dcon.Close();
                }

                query = "";
                // Calendar year of the chosen month inside the fiscal year, so the same month name
                // can map to either half of the span.
                query = "select distinct YEAR from dbo.PDate where MonthName = @MonthName and FYear = @FYear";
                using (SqlConnection dcon = new SqlConnection(connectionSQL))
                {
                    dcon.Open();
                    using (SqlCommand getCommand = new SqlCommand(query, dcon))
                    {
                        getCommand.CommandType = CommandType.Text;
                        getCommand.Parameters.AddWithValue("@MonthName", strMMMYY);
                        getCommand.Parameters.AddWithValue("@FYear", strMMMFYear);
                        Year = Convert.ToString(getCommand.ExecuteScalar());
                        Session["Year"] = Year;
                    }
                    dcon.Close();
                }
            }
		
            // Needs numeric "Year" and "Month" in session; an empty lookup result makes
            // Convert.ToInt32 throw FormatException, which nothing here catches. Year 2024 with
            // month 2 gives 29.
            endDate = DateTime.DaysInMonth(Convert.ToInt32(Session["Year"]), Convert.ToInt32(Session["Month"]));

            // Despite its name this is the month's last day, with no zero padding, for example
            // "2024-2-29". It is passed as the procedure's date argument.
            this.CFromDate = Session["Year"] + "-" + Session["Month"] + "-" + endDate;
            Session["CFromDate"] = CFromDate.ToString();

            //To Used in Excel
            string Fromdate = "01" + "-" + Session["FirstMonth"] + "-" + Session["FirstMonthYear"];
            // Day-first form for the report header, for example "29-2-2024".
            string Todate = endDate + "-" + Session["Month"] + "-" + Session["Year"];
            string ReportCriteria = "UserName:" + (String)Session["UserName"] + ", Report Criteria : FromDate : " + Fromdate.ToString() + ", ToDate : " + Todate.ToString();

            try
            {
                ds = new DataSet();
                OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter();
                con.Open();

                // A replayed recent report runs the same procedure but skips InsertRecentReport,
                // so reopening it does not log another entry.
                if (RecentReportParameter != "")
                {
                    odbcDataAdapter = new OdbcDataAdapter("EXEC [prScoreCard] ?, ?", con);
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    // Saved as "Month_FYear", the form Page_Load later splits at the first
                    // underscore when the report is replayed.
                    execStmt = ddlMonth.SelectedItem.ToString() + "_" + ddlYear.SelectedItem.ToString();
                    execStmtCriteria = "MONTH:" + ddlMonth.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString();
                    Session["ProcedureName"] = "prScoreCard";
                    // Session["SubMenu"] must be set; if it is null, ToString throws
                    // NullReferenceException, which the OdbcException handler does not catch.
                    String getsubmenu = Session["SubMenu"].ToString();
                    cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (String)Session["UserId"], DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + getsubmenu, execStmt, execStmtCriteria, "");

                    odbcDataAdapter = new OdbcDataAdapter("exec [prScoreCard] ?, ?", con);
                }

                // Order matters: ODBC binds by position, so the login id fills the first ? and the
                // date the second.
                odbcDataAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                odbcDataAdapter.SelectCommand.Parameters.AddWithValue("@FromDate", CFromDate.ToString());

                odbcDataAdapter.SelectCommand.CommandTimeout = 0;

                Session["ErrorPosition"] = "After EXEC prScoreCard";
                odbcDataAdapter.Fill(ds);
                // Kept for ExportToExcel_Click, so the exported file matches the last report run.
                Session["ds"] = ds;

                excelHtml = exp.Export_to_Excel_ScoreCard((String)Session["CompName"], "Score Card Summary", ReportCriteria, "", "", ds, true, true);
                lblReport.Text = excelHtml;
                this.ExportToExcel.Enabled = true;
            }
            catch (OdbcException exOdbc)
            {
                // Only ODBC errors are logged here; any other exception leaves the method after
                // the finally block closes the connection.
                exp.WriteToLog("ScoreCard.ASPX.CS, btnOutletDetails_Click Event", exOdbc.ToString());
            }

        }
        finally
        {
            // Runs on every outcome, so the shared connection is not left open between requests.
            if (con.State == ConnectionState.Open)
                con.Close();
        }

    }



    /// <summary>
    /// The list order is what lets Page_Load select the current month by index.
    /// </summary>
    private void ToDateFillMonth()
    {
        ddlMonth.Items.Clear();
        ddlMonth.Items.Add("Jan");
        ddlMonth.Items.Add("Feb");
        ddlMonth.Items.Add("Mar");
        ddlMonth.Items.Add("Apr");
        ddlMonth.Items.Add("May");
        ddlMonth.Items.Add("Jun");
        ddlMonth.Items.Add("Jul");
        ddlMonth.Items.Add("Aug");
        ddlMonth.Items.Add("Sep");
        ddlMonth.Items.Add("Oct");
        ddlMonth.Items.Add("Nov");
        ddlMonth.Items.Add("Dec");
    }



    protected void ExportToExcel_Click(object sender, EventArgs e)
    {
        string wFilePath = string.Empty;
        string fname = string.Empty;
        string exc = string.Empty;
        Session["ErrorLocation"] = "Error in ScoreCard.aspx.cs :ExportToExcel_Click()";
        Session["ErrorPosition"] = "Before ExportToExcel_Click()";

        try
        {
            exc = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name is the login id, a timestamp to the second and the session's
            // lower-cased extension. Parsing the formatted current time drops sub-second
            // precision.
            wFilePath = (String)Session["LoginId"] + "_ScoreCard_" + DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss") + "." + exc;
            // Page fields do not survive a postback, so the dates are rebuilt from the session
            // values that btnGo_Click stored.
            endDate = DateTime.DaysInMonth(Convert.ToInt32(Session["Year"]), Convert.ToInt32(Session["Month"]));

            //To Used in Excel
            string Fromdate = "01" + "-" + Session["FirstMonth"] + "-" + Session["FirstMonthYear"];
            string Todate = endDate + "-" + Session["Month"] + "-" + Session["Year"];
            string ReportCriteria = "UserName:" + (String)Session["UserName"] + ", Report Criteria : FromDate : " + Fromdate.ToString() + ", ToDate : " + Todate.ToString();

            String sTemp;
            sTemp = String.Empty;
            sTemp = exp.Export_to_Excel_ScoreCard((String)Session["CompName"], "Score Card Summary", ReportCriteria, "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling Export()";

            // Mapped relative to the current request, so the relative URL given to window.open
            // below points at the same file.
            fname = Server.MapPath(wFilePath);

            exp.AddExcelObject(fname, sTemp, exc);



            string eFileWin = "<script language=JavaScript>window.open('" + wFilePath + "', 'Score Card Summary','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The key "clientScript" keeps the open-window script from being added twice in one
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", eFileWin);
            }
        }
        catch (OdbcException ert)
        {
            // Only ODBC errors are caught; file-writing errors propagate.
            exp.WriteToLog("  ScoreCard.aspx.cs :ExportToExcel_Click()", ert.ToString());
        }
    }
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        string connectionSQL = ConfigurationSettings.AppSettings["SqlConnectionString"];

    }
}
