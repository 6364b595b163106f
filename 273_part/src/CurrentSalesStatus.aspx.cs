/*
 * Builds a one-month sales status report for an executive picked from the logged-in user's
 * subordinate list, and exports it to a spreadsheet file. Page_Load fills the executive, year and
 * month lists once. When the page is opened with DisplayRecent, Page_Load loads a stored report
 * and replays it by calling btnGenrate_Click directly. btnGenrate_Click either records a new
 * recent-report entry or validates and reuses a stored one, runs one of two stored procedures with
 * bound parameters, and keeps the rows in Session["dSet"]. btnExportToExcel_Click reads that
 * session dataset on a later postback, so Generate must succeed before Export has data.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Configuration;
using Smile.net;
using System.IO;
using System.Data.Odbc;
using System.Text.RegularExpressions;

public partial class CurrentSalesStatus : System.Web.UI.Page
{
    private SqlDataAdapter sqlDAdapter;
    private DataSet dSet;
    /// <summary>
    /// Created in every Page_Load, postbacks included, so the button handlers have a connection to
    /// open; btnGenrate_Click closes it in its finally block.
    /// </summary>
    private SqlConnection sqlConn;
    private string strLoginId;

    private Export exportClass = new Export();
    private CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    private GenClass genClass = new GenClass();
    /// <summary>
    /// Holds the stored exec text only while Page_Load replays a recent report. A new page instance
    /// starts with "", so a user's own Generate click always takes the new-report branch.
    /// </summary>
    string RecentReportParameter = "";

    protected void Page_Load(object sender, System.EventArgs e)
    {
        sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        ddlExecutive.Attributes.Add("onchange", "clearLabel();");

        if (!IsPostBack)
        {
            strLoginId = (string)Session["LoginId"];
            dSet = new DataSet();

            try
            {
                lblExecutive.Text = genClass.getLabelName("SALESMAN");

                // Only the codes returned for this login are offered. A missing LoginId is sent as
                // an empty string, and a CommandTimeout of 0 lets the query run with no time
                // limit.
                sqlDAdapter = new SqlDataAdapter("SELECT USERCODE,USERNAME from fnGetUserChildren(@LoginId)", sqlConn);
                sqlDAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                sqlDAdapter.SelectCommand.CommandTimeout = 0;
                sqlDAdapter.Fill(dSet);
                ddlExecutive.DataSource = dSet;
                ddlExecutive.DataTextField = "USERNAME";
                ddlExecutive.DataValueField = "USERCODE";
                ddlExecutive.DataBind();

                dSet = new DataSet();

                // The year choices are the distinct PDATE years in ascending order.
                sqlDAdapter = new SqlDataAdapter("SELECT DISTINCT YEAR FROM PDATE ORDER BY YEAR", sqlConn);
                sqlDAdapter.SelectCommand.CommandTimeout = 0;
                sqlDAdapter.Fill(dSet);
                ddlYear.DataSource = dSet;
                ddlYear.DataTextField = "YEAR";
                ddlYear.DataValueField = "YEAR";
                ddlYear.DataBind();
                // The current year is selected only when it is among the PDATE years; otherwise
                // the first listed year stays selected.
                if (ddlYear.Items.FindByValue(DateTime.Now.Year.ToString()) != null)
                {
                    ddlYear.SelectedValue = DateTime.Now.Year.ToString();
                }

                // The names are fixed, and btnGenrate_Click turns SelectedIndex + 1 into the month
                // number, so the list must stay in January-to-December order.
                ddlMonth.Items.Clear();
                ddlMonth.Items.Add("Jan");
                ddlMonth.Items.Add("Feb");
                ddlMonth.Items.Add("Mar");
                ddlMonth.Items.Add("Apr");
                ddlMonth.Items.Add("May");
                ddlMonth.Items.Add("June");
                ddlMonth.Items.Add("July");
                ddlMonth.Items.Add("Aug");
                ddlMonth.Items.Add("Sep");
                ddlMonth.Items.Add("Oct");
                ddlMonth.Items.Add("Nov");
                ddlMonth.Items.Add("Dec");
                // Preselects the current month: in March, Month is 3, so index 2 ("Mar") is
                // selected.
                ddlMonth.SelectedIndex = DateTime.Now.Month - 1;
                // While Navigating From Dashboard
                if (Request.QueryString["DisplayRecent"] != null)
                {
                    if (Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        // The record key is the text after the last underscore, so
                        // "prCurrentSalesStatus_Sales_17" gives "17". With no underscore,
                        // LastIndexOf returns -1 and the whole value is used.
                        OdbcDataReader dr = genClass.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                        // If several rows come back, the last row's values win. With no rows,
                        // RecentReportParameter stays "" and the call below runs as a normal new
                        // report using the default selections.
                        while (dr.Read())
                        {
                            lblRecentCriteria.Text = dr["criteria"].ToString();
                            RecentReportParameter = dr["parameter"].ToString();
                        }
                        dr.Close();

                        // Called directly so the stored report appears on first load without a
                        // click. It has to run after the lists are bound because it reads their
                        // selections.
                        btnGenrate_Click(sender, e);
                    }
                    // Cleared so nothing later in this request sees the replay text.
                    RecentReportParameter = "";
                }
            }
            catch (Exception e1)
            {
                // A failure while binding the lists is logged, and the page still renders with
                // whatever was bound before the error.
                exportClass.WriteToLog("CurrentSalesStatus.aspx.cs :PageLoad()", e1.ToString());
            }
        }
    }

    /// <summary>
    /// Runs the report for the selected month, or for a replayed recent entry, and shows the
    /// resulting spreadsheet file name in lblReport.
    /// </summary>
    protected void btnGenrate_Click(object sender, EventArgs e)
    {
        try
        {
            string excelFileName;
            string parameter = "";
            string criteria = "";
            string executive = "";
            string deptSpec = "";

            DateTime lFromDate, lToDate;

            // The period is one whole calendar month: Feb 2024 gives 2024-02-01 to 2024-02-29,
            // because DaysInMonth accounts for leap years.
            lFromDate = new DateTime(int.Parse(ddlYear.SelectedValue.ToString()), ddlMonth.SelectedIndex + 1, 1);
            lToDate = new DateTime(lFromDate.Year, lFromDate.Month, DateTime.DaysInMonth(lFromDate.Year, lFromDate.Month));

            dSet = new DataSet();

            sqlConn.Open();
            // The DBOARDSPECIFIC text decides between the Specific and Generic procedure and Excel
            // layout. A missing or NULL setting leaves deptSpec empty, so a non-empty executive
            // code is then treated as generic.
            SqlCommand oCmd = new SqlCommand("select name from settings where id='DBOARDSPECIFIC'", sqlConn);
            object oSpec = oCmd.ExecuteScalar();
            if (oSpec != null && oSpec != DBNull.Value)
            {
                deptSpec = oSpec.ToString();
            }

            if(RecentReportParameter != "")
            {
                // Accepts only text in the shape the else branch stores: one of the two procedure
                // names, a quoted executive with quotes doubled, and two yyyy-MM-dd dates. Group 2
                // is the executive and groups 3 and 4 are the dates; anything else throws and is
                // logged.
                Match recent = Regex.Match(RecentReportParameter, @"^\s*exec\s+(prCurrentSalesStatusSpecific|prCurrentSalesStatusGeneric)\s+'((?:[^']|'')*)'\s*,\s*'(\d{4}-\d{2}-\d{2})'\s*,\s*'(\d{4}-\d{2}-\d{2})'\s*$", RegexOptions.IgnoreCase);
                if (!recent.Success)
                {
                    throw new InvalidOperationException("Unrecognised recent report parameter.");
                }
                // Undoes the quote doubling applied when the text was saved, so A''B becomes A'B.
                executive = recent.Groups[2].Value.Replace("''", "'");
                // Only an executive offered in this login's list can be replayed.
                if (ddlExecutive.Items.FindByValue(executive) == null)
                {
                    throw new InvalidOperationException("Recent report executive is not available.");
                }
                // A replay uses the stored procedure and dates, not the month and year dropdowns.
                sqlDAdapter = CreateReportAdapter(recent.Groups[1].Value, executive, recent.Groups[3].Value, recent.Groups[4].Value);
            }
            else
            {
                lblRecentCriteria.Text = "";
                executive = ddlExecutive.SelectedValue.ToString();

                string spName;
                string procName;

                // Contains is a substring test, so a code found anywhere inside the setting's text
                // matches.
                if (deptSpec.Contains(ddlExecutive.SelectedValue.ToString()))
                {
                    procName = "prCurrentSalesStatusSpecific";
                    // This exec text is only stored as the recent-report parameter for later
                    // replay. The query itself runs through CreateReportAdapter with bound
                    // parameters.
                    parameter = "exec prCurrentSalesStatusSpecific '" + ddlExecutive.SelectedValue.ToString().Replace("'", "''") + "', '" + lFromDate.ToString("yyyy-MM-dd") + "', '" + lToDate.ToString("yyyy-MM-dd") + "'";
                }
                else
                {
                    procName = "prCurrentSalesStatusGeneric";
                    parameter = "exec prCurrentSalesStatusGeneric '" + ddlExecutive.SelectedValue.ToString().Replace("'", "''") + "', '" + lFromDate.ToString("yyyy-MM-dd") + "', '" + lToDate.ToString("yyyy-MM-dd") + "'";
                }

                // This readable summary is stored with the entry and shown in lblRecentCriteria
                // when the report is replayed.
                criteria = "EXECUTIVE:" + ddlExecutive.SelectedItem.ToString() + ", FROMDATE:" + lFromDate.ToString("yyyy-MM-dd") + ", TODATE:" + lToDate.ToString("yyyy-MM-dd");

                Session["ProcedureName"] = "prCurrentSalesStatus";
                // A missing SubMenu session value throws here, before the entry is recorded or the
                // query runs; the catch below logs it.
                spName = Session["SubMenu"].ToString(); ;
                // The stored procedure key is "prCurrentSalesStatus_" followed by the sub-menu
                // value.
                genClass.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), genClass.getPageHeading(System.IO.Path.GetFileName(Request.Path),0), "0", (string)Session["ProcedureName"] + "_" + spName, parameter, criteria, "");
                sqlDAdapter = CreateReportAdapter(procName, ddlExecutive.SelectedValue.ToString(), lFromDate.ToString("yyyy-MM-dd"), lToDate.ToString("yyyy-MM-dd"));
            }

            sqlDAdapter.SelectCommand.CommandTimeout = 0;
            sqlDAdapter.Fill(dSet);

            // Kept for btnExportToExcel_Click, which runs on a later postback and has no other
            // copy of the rows.
            Session["dSet"] = dSet;

            // The layout is chosen from deptSpec again, not from the procedure that produced the
            // rows.
            if (deptSpec.Contains(executive))
            {
                excelFileName = clImport.DashBoard_Excel_Specific("", dSet);
            }
            else
            {
                excelFileName = clImport.DashBoard_Excel_Generic("", dSet);
            }

            lblReport.Text = excelFileName;
            btnExportToExcel.Enabled = true;
        }
        catch (Exception e1)
        {
            exportClass.WriteToLog("CurrentSalesStatus.aspx.cs :Generate Click()", e1.ToString());
        }
        finally
        {
            // Fill leaves an already-open connection open, so it is closed here whether or not an
            // earlier step threw.
            if (sqlConn.State == System.Data.ConnectionState.Open)
            {
                sqlConn.Close();
            }
        }
    }

    /// <summary>
    /// Only the procedure name is concatenated into the SQL, and both callers pass one of the two
    /// fixed names; the replay regex admits no other. The executive and the dates are bound as
    /// string parameters, with dates in yyyy-MM-dd form.
    /// </summary>
    private SqlDataAdapter CreateReportAdapter(string procedureName, string executiveCode, string fromDate, string toDate)
    {
        SqlDataAdapter adapter = new SqlDataAdapter("exec " + procedureName + " @Executive, @FromDate, @ToDate", sqlConn);
        adapter.SelectCommand.Parameters.AddWithValue("@Executive", executiveCode);
        adapter.SelectCommand.Parameters.AddWithValue("@FromDate", fromDate);
        adapter.SelectCommand.Parameters.AddWithValue("@ToDate", toDate);
        return adapter;
    }

    /// <summary>
    /// Writes the last generated dataset to a file under the application path and opens that file
    /// in a new browser window.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string excelFile = string.Empty;
        string path = string.Empty;
        string appPath = string.Empty;
        Session["ErrorLocation"] = "Error in CurrentSalesStatus.aspx.cs :btnExportToExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportToExcel_Click";
        try
        {
            // The file extension comes from the session, lowercased, for example "xls".
            appPath = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The timestamp uses MMM for the abbreviated month name and hh for the 12-hour clock,
            // for example 2024Mar05093015.
            excelFile = (string)Session["UserName"] + "_CurrentSalesStatus_" + Convert.ToString(DateTime.Parse((DateTime.Now).ToString()).ToString("yyyyMMMddhhmmss")) + "." + appPath;
            string headerPath = string.Empty;
            headerPath = exportClass.Export_Master_Excel("", "Current Sales Status", "Executive: " + ddlExecutive.SelectedItem.ToString(), "For Period: " + ddlMonth.SelectedValue.ToString() + "-" + ddlYear.SelectedValue.ToString(), "", (DataSet)Session["dSet"], true, true);
            Session["ErrorPosition"] = "After calling btnExportToExcel_Click()";
            // The file is written beside the current page, and the same relative name is given to
            // window.open so the browser fetches that file.
            path = Server.MapPath(excelFile);
            exportClass.AddExcelObject(path, headerPath, appPath);
            string strScript = "<script language=JavaScript>window.open('" + excelFile + "', 'CurrentSalesStatus','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key keeps the script from being registered twice in one response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (Exception exp)
        {
            exportClass.WriteToLog("CurrentSalesStatus.aspx.cs :btnExportToExcel_Click()", exp.ToString());
        }
    }
}
