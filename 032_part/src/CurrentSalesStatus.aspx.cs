/*
 * Builds a monthly current-sales-status report for an executive and exports it to a spreadsheet
 * file. On the first load, Page_Load fills the executive, year and month lists. When a recent
 * report is named in the query string, it loads that report's saved command and replays it through
 * btnGenrate_Click. The generate handler runs one of two stored procedures through
 * CreateStatusAdapter and renders the rows into lblReport. It also keeps the DataSet in
 * Session["dSet"], which btnExportToExcel_Click later turns into a file for the browser to open.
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
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Net.Sockets;
using System.Net.Mail;
using System.Net.Mime;
using System.IO;
using CLInterLib;
using System.Web.SessionState;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Text.RegularExpressions;

public partial class CurrentSalesStatus : System.Web.UI.Page
{
    /// <summary>
    /// Used both to write error logs and to build and save the export file.
    /// </summary>
    private Export exportClass = new Export();
    /// <summary>
    /// Renders the report DataSet as report text in either the specific or the generic layout.
    /// </summary>
    private CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    private GenClass genClass = new GenClass();        
    private SqlDataAdapter sqlDAdapter;
    private DataSet dSet;
    /// <summary>
    /// Created again on every request in Page_Load, so both click handlers rely on Page_Load having
    /// run first in the same request.
    /// </summary>
    private SqlConnection sqlConn;
    string strLoginId;
    /// <summary>
    /// Holds a saved exec command only while Page_Load is replaying a recent report; when empty,
    /// btnGenrate_Click builds the command from the dropdowns instead.
    /// </summary>
    string RecentReportParameter = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // The dropdowns must be bound before any replay, because btnGenrate_Click checks the
        // replayed user code against ddlExecutive's items.
        sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        ddlExecutive.Attributes.Add("onchange", "clearLabel();");
        if (!IsPostBack)
        {
            strLoginId = (string)Session["LoginId"];
            dSet = new DataSet();
            try
            {
                lblExecutive.Text = genClass.getLabelName("SALESMAN");               
                // Lists only the users that fnGetUserChildren returns for the logged-in id; a
                // missing LoginId is sent as an empty string rather than null.
                sqlDAdapter = new SqlDataAdapter("SELECT USERCODE,USERNAME from fnGetUserChildren(@LoginId)", sqlConn);
                sqlDAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                sqlDAdapter.SelectCommand.CommandTimeout = 0;
                sqlDAdapter.Fill(dSet);
                ddlExecutive.DataSource = dSet;
                ddlExecutive.DataTextField = "USERNAME";
                ddlExecutive.DataValueField = "USERCODE";
                ddlExecutive.DataBind();
                dSet = new DataSet();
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
                // SelectedIndex is zero-based, so the current month number minus one selects it,
                // e.g. month 3 selects "Mar".
                ddlMonth.SelectedIndex = DateTime.Now.Month - 1;
                OdbcDataReader dataRecent;
                if (Request.QueryString["DisplayRecent"] != null)
                {
                    if (Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        // Only the text after the last underscore is used as the record key, e.g.
                        // "x_42" looks up "42"; with no underscore, LastIndexOf gives -1 and the
                        // whole value is used.
                        dataRecent = genClass.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                        try
                        {
                            // If several rows come back, the last row's criteria and parameter
                            // win; if none come back, the parameter stays empty and the generate
                            // below runs from the dropdowns.
                            while (dataRecent.Read())
                            {
                                lblRecentCriteria.Text = dataRecent["criteria"].ToString();
                                RecentReportParameter = dataRecent["parameter"].ToString();
                            }
                        }
                        finally
                        {
                            dataRecent.Close();
                        }
                        btnGenrate_Click(sender, e);
                    }
                    // Cleared so later code in this request does not treat a normal generate as a
                    // replay.
                    RecentReportParameter = "";
                }
            }
            catch (Exception err)
            {
                // Any failure while binding or replaying is only logged, which can leave the lists
                // partly filled.
                exportClass.WriteToLog("CurrentSalesStatus.aspx.cs :PageLoad()", err.ToString());
            }
        }
    }

    /// <summary>
    /// Takes one of two paths. A replay parses the saved command, while a normal run builds one
    /// from the dropdowns and stores it as a recent report. Both then run the chosen procedure with
    /// parameters and render the result.
    /// </summary>
    protected void btnGenrate_Click(object sender, EventArgs e)
    {
        String strGeneratedReport;
        String strSQLCommand = "";
        string criteria ="";
        string parameter = "";
        String Id = "";
        String strSpecific = "";
        DateTime tmpSdtPicker;
        DateTime tmpEdtPicker;

        try
        {
            // Covers the whole chosen month, e.g. year 2023 with the second month gives 2023-02-01
            // to 2023-02-28, since DaysInMonth supplies the last day.
            tmpSdtPicker = new DateTime(int.Parse(ddlYear.SelectedValue.ToString()), ddlMonth.SelectedIndex + 1, 1);
            tmpEdtPicker = new DateTime(tmpSdtPicker.Year, tmpSdtPicker.Month, DateTime.DaysInMonth(tmpSdtPicker.Year, tmpSdtPicker.Month));

            dSet = new DataSet();
            sqlConn.Open();
            // The DBOARDSPECIFIC setting is read as plain text; user codes are tested against it
            // with a substring Contains, not by splitting it into a list.
            SqlCommand cmd = new SqlCommand("select name from settings where id='DBOARDSPECIFIC'", sqlConn);
            object obj = cmd.ExecuteScalar();
            if (obj != null && obj != DBNull.Value)
            {
                strSpecific = obj.ToString();
            }
                if (RecentReportParameter != "")
                {
                    // Accepts only the command shape the normal path writes: one of the two
                    // procedure names, a quoted user code with quotes doubled, and two yyyy-MM-dd
                    // dates. For example, exec prCurrentSalesStatusGeneric 'O''B', '2023-02-01',
                    // '2023-02-28' yields the user code O'B and those two dates.
                    Match recent = Regex.Match(RecentReportParameter, @"^\s*exec\s+(prCurrentSalesStatusSpecific|prCurrentSalesStatusGeneric)\s+'((?:[^']|'')*)'\s*,\s*'(\d{4}-\d{2}-\d{2})'\s*,\s*'(\d{4}-\d{2}-\d{2})'\s*$", RegexOptions.IgnoreCase);
                    if (!recent.Success)
                    {
                        throw new InvalidOperationException("Unrecognised recent report parameter.");
                    }
                    // The procedure name is replaced by one of the two fixed literals, so the
                    // letter case of the saved text is never passed on.
                    string recentProcedure = recent.Groups[1].Value.Equals("prCurrentSalesStatusSpecific", StringComparison.OrdinalIgnoreCase) ? "prCurrentSalesStatusSpecific" : "prCurrentSalesStatusGeneric";
                    string recentUser = recent.Groups[2].Value.Replace("''", "'");
                    // Only user codes offered in the executive list for this login can be replayed.
                    if (ddlExecutive.Items.FindByValue(recentUser) == null)
                    {
                        throw new InvalidOperationException("Recent report user is not available.");
                    }
                    sqlDAdapter = CreateStatusAdapter(recentProcedure, recentUser, recent.Groups[3].Value, recent.Groups[4].Value);
                    // The user code read back from the saved command selects the layout.
                    Id = recentUser;
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    Id = ddlExecutive.SelectedValue.ToString();
                    string executive = ddlExecutive.SelectedValue.ToString();
                    string procedureName;
                    if (strSpecific.Contains(ddlExecutive.SelectedValue.ToString()))
                    {
                        procedureName = "prCurrentSalesStatusSpecific";
                    }
                    else
                    {
                        procedureName = "prCurrentSalesStatusGeneric";
                    }
                    // This text is only saved as the recent-report parameter; the query that
                    // actually runs is the parameterised one from CreateStatusAdapter below.
                    // Quotes in the code are doubled so the replay regex can read it back.
                    strSQLCommand = "exec " + procedureName + " '" + executive.Replace("'", "''") + "', '" + tmpSdtPicker.ToString("yyyy-MM-dd") + "', '" + tmpEdtPicker.ToString("yyyy-MM-dd") + "'";
                    criteria = "EXECUTIVE:" + ddlExecutive.SelectedItem.ToString() + ", FROMDATE:" + tmpSdtPicker.ToString("yyyy-MM-dd") + ", TODATE:" + tmpEdtPicker.ToString("yyyy-MM-dd");
                    Session["ProcedureName"] = "prCurrentSalesStatus";
                    String strSubMenu;
                    // Throws when SubMenu is missing from the session; the catch then logs it, and
                    // no recent report is saved and no report is shown.
                    strSubMenu = Session["SubMenu"].ToString();
                    // The procedure name is recorded as "prCurrentSalesStatus_" plus the submenu,
                    // not as the Specific or Generic name that actually runs.
                    genClass.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), genClass.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strSubMenu, strSQLCommand, criteria, "");
                    sqlDAdapter = CreateStatusAdapter(procedureName, executive, tmpSdtPicker.ToString("yyyy-MM-dd"), tmpEdtPicker.ToString("yyyy-MM-dd"));
                }
               
                sqlDAdapter.SelectCommand.CommandTimeout = 0;
                sqlDAdapter.Fill(dSet);
                // Kept in the session so the export click, a later request, can reuse the rows
                // without querying again.
                Session["dSet"] = dSet;

                // Applies the same substring test used to pick the procedure, so the layout
                // matches the procedure that ran.
                if (strSpecific.Contains(Id))
                {
                    strGeneratedReport = clImport.DashBoard_Excel_Specific("", dSet);
                }
                else
                {
                    strGeneratedReport = clImport.DashBoard_Excel_Generic("", dSet);
                }
                lblReport.Text = strGeneratedReport;
                // Export only becomes possible once a report has been generated in this session.
                btnExportToExcel.Enabled = true;
        }
        catch (Exception err)
        {
            // A failed generate is only logged, so the previous report text and the export button
            // state stay as they were.
            exportClass.WriteToLog("CurrentSalesStatus.aspx.cs :Generate Click()", err.ToString());
        }
        finally
        {
            // The connection was opened explicitly before the settings query, so it is closed here
            // whether or not the report succeeded.
            if (sqlConn.State == ConnectionState.Open)
            {
                sqlConn.Close();
            }
        }
    }
    /// <summary>
    /// The callers pass only the two fixed procedure names, and that name is the only part joined
    /// into the SQL text. User code and dates go in as parameters, with the dates as yyyy-MM-dd
    /// strings.
    /// </summary>
    private SqlDataAdapter CreateStatusAdapter(string procedureName, string userCode, string fromDate, string toDate)
    {
        SqlDataAdapter adapter = new SqlDataAdapter("exec " + procedureName + " @UserCode, @FromDate, @ToDate", sqlConn);
        adapter.SelectCommand.Parameters.AddWithValue("@UserCode", userCode);
        adapter.SelectCommand.Parameters.AddWithValue("@FromDate", fromDate);
        adapter.SelectCommand.Parameters.AddWithValue("@ToDate", toDate);
        return adapter;
    }

    /// <summary>
    /// Turns the last generated DataSet into a file on the server, then adds a startup script that
    /// opens that file in a new browser window.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {

        String tmpFilename = string.Empty;
        String tmpFilenamePath = string.Empty;
        String tmpExtension = string.Empty;
        Session["ErrorLocation"] = "Error in CurrentSalesStatus.aspx.cs :btnExportToExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportToExcel_Click";

        try
        {
            tmpExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name joins the user name, a timestamp and the extension; "hh" is a 12-hour
            // clock, so a morning and an afternoon export can share the same time digits.
            tmpFilename = (string)Session["UserName"] + "_CurrentSalesStatus_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + tmpExtension;
            String pageHeading = "Current Sales Status";

            string TmpOutput = string.Empty;
            TmpOutput = exportClass.Export_Master_Excel("", pageHeading, "Executive: " + ddlExecutive.SelectedItem.ToString(), "For Period: " + ddlMonth.SelectedValue.ToString() + "-" + ddlYear.SelectedValue.ToString(), "", (DataSet)Session["dSet"], true, true);
            Session["ErrorPosition"] = "After calling btnExportToExcel_Click()";
            // The file is saved relative to this page's folder, which lets the relative name in
            // the window.open script find it.
            tmpFilenamePath = Server.MapPath(tmpFilename);
            exportClass.AddExcelObject(tmpFilenamePath, TmpOutput, tmpExtension);
            String csname2 = "clientScript";
            String windowOpenScript = "<script language=JavaScript>window.open('" + tmpFilename + "', 'CurrentSalesStatus','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered at most once per page render under the "clientScript" key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), csname2, windowOpenScript);
            }
        }
        catch (Exception err)
        {
            exportClass.WriteToLog("CurrentSalesStatus.aspx.cs :btnExportToExcel_Click()", err.ToString());
        }


    }
    
}
