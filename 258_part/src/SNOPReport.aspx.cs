/*
 * Runs the SNOP report for a chosen month, year and criteria through the prSNOP stored procedure
 * and offers the result as an Excel file. Page_Load fills the month and year lists from dbo.PDate.
 * When the page is opened with DisplayRecent, it reloads a saved run's parameters and calls
 * btnGo_Click at once. btnGo_Click records each new run as a quoted parameter string that
 * ParseSqlQuotedList later reads back, then stores the result DataSet in Session["ds"].
 * ExportToExcel_Click renders that stored DataSet into a file and opens it in a new browser
 * window.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Odbc;

public partial class SNOPReport : System.Web.UI.Page
{
    /// <summary>
    /// This single connection is opened and closed inside btnGo_Click for each report run.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    GenClass genObj = new GenClass();
    DataSet ds = new DataSet();
    string abc = "";
    GenClass cmGen = new GenClass();
    string strLoginId;
    string Month = "";
    string Year = "";
    GenClass objGen = new GenClass();
    string strQuery = "";
    string query;
    string CFromDate;
    string strConn = "";
    DataSet dsYear;
    DataTable dtYear;
    int endDate;
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// This is only non-empty during a first load that came through DisplayRecent, because fields
    /// reset per request. A later click on Go therefore always takes the new-run branch.
    /// </summary>
    string RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)(Session ["LoginId"]);
        strConn = ConfigurationManager.AppSettings["ConnectionString"];
        if (!this.Page.IsPostBack)
        {
            query = "";
            query = "select distinct MonthName, MONTH, MonthOrder from dbo.PDate where  YEAR = '" + DateTime.Today.Year + "' order by MonthOrder";
            ddlMonth.DataSource = genObj.ExecuteSQL(strConn, query);
            ddlMonth.DataTextField = "MonthName";
            ddlMonth.DataValueField = "MONTH";
            ddlMonth.DataBind();
            // FindByValue returns null when the current month is not among the PDate rows, so this
            // selection needs that month to be present.
            ddlMonth.Items.FindByValue(DateTime.Now.Month.ToString()).Selected = true;

            query = "";
            // Lists the years whose FYear text contains the current year. The current year must be
            // among them for the selection below.
            query = "select distinct YEAR from dbo.PDate where FYear like '%" + DateTime.Today.Year + "%'";
            ddlYear.DataSource = genObj.ExecuteSQL(strConn, query);
            ddlYear.DataTextField = "YEAR";
            ddlYear.DataValueField = "YEAR";
            ddlYear.DataBind();
            ddlYear.Items.FindByValue(DateTime.Now.Year.ToString()).Selected = true;

            OdbcDataReader dr;
            // Only the text after the last underscore of DisplayRecent is passed to the lookup. If
            // several rows come back, the last one's criteria and parameter are kept.
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                //To show or display the Recent Report Parameter in Report Screen
                dr = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                while (dr.Read())
                {
                    lblRecentCriteria.Text = dr["criteria"].ToString();
                    RecentReportParameter = dr["parameter"].ToString();
                }
                dr.Close();
                // Reruns the report straight away with the restored RecentReportParameter instead
                // of waiting for a click.
                btnGo_Click(sender, e);
            }
        }
    }

    /// <summary>
    /// Wraps a value in single quotes and doubles any embedded quotes; null becomes ''. For
    /// example, O'Brien becomes 'O''Brien'.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }

    /// <summary>
    /// Reverses SqlQuote over a comma-separated list, allowing whitespace around items. For
    /// example, 'u1', '5','X''Y','A' gives u1, 5, X'Y and A. Any unquoted item, unterminated quote,
    /// missing comma, trailing comma or empty input returns null.
    /// </summary>
    private static string[] ParseSqlQuotedList(string list)
    {
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        int i = 0;
        while (true)
        {
            while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
            if (i >= list.Length || list[i] != '\'') return null;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            i++;
            while (true)
            {
                if (i >= list.Length) return null;
                if (list[i] == '\'')
                {
                    // A doubled quote inside a value stands for one literal quote and does not end
                    // the value.
                    if (i + 1 < list.Length && list[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                    i++;
                    break;
                }
                sb.Append(list[i++]);
            }
            values.Add(sb.ToString());
            while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
            if (i == list.Length) return values.ToArray();
            if (list[i] != ',') return null;
            i++;
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        // This local describes the chosen criteria and is used as the report's descriptive text in
        // the new-run branch.
        string abc = "UserName:" + (string)(Session["UserName"]) + ", Report Criteria : Month : " + ddlMonth.SelectedItem.ToString() + ", Year : " + ddlYear.SelectedItem.ToString() ;

        string sCriteria = ddlCriteria.SelectedValue.ToString();

        ds = new DataSet();

        OdbcDataAdapter adp = new OdbcDataAdapter();
        con.Open();
        try
        {

        if (RecentReportParameter != "")
        {
            string[] recentValues = ParseSqlQuotedList(RecentReportParameter);
            // The saved parameters are used only when exactly four values parse. Otherwise ds
            // stays empty, no tables are found and no report is shown.
            if (recentValues != null && recentValues.Length == 4)
            {
                // ODBC binds ? placeholders by position, so the parameters must be added in
                // procedure order; their names are not used for matching.
                adp = new OdbcDataAdapter("EXEC [prSNOP] ?,?,?,?", con);
                adp.SelectCommand.Parameters.AddWithValue("@LoginId", recentValues[0]);
                adp.SelectCommand.Parameters.AddWithValue("@Month", recentValues[1]);
                adp.SelectCommand.Parameters.AddWithValue("@Year", recentValues[2]);
                adp.SelectCommand.Parameters.AddWithValue("@Criteria", recentValues[3]);
                // A timeout of 0 lets the procedure run without a time limit.
                adp.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prSNOP";//error log 
                adp.Fill(ds);
            }
            // The result is kept in session so ExportToExcel_Click can build the file without
            // running the procedure again.
            Session["ds"] = ds;
            if (ds.Tables.Count > 0)
            {
                abc = exp.Export_to_Excel_SNOP((string)Session["CompName"], "", "", ddlMonth.SelectedValue.ToString(), ddlMonth.SelectedItem.ToString(), ds, true, true);
                lblReport.Text = abc;
                ExportToExcel.Enabled = true;
            }
        }
        else
        {
            lblRecentCriteria.Text = "";
            // Builds the same quoted four-value list that ParseSqlQuotedList expects, so this run
            // can be restored later through DisplayRecent.
            execStmt = SqlQuote(strLoginId) + "," + SqlQuote(ddlMonth.SelectedValue) + "," + SqlQuote(ddlYear.SelectedValue) + "," + SqlQuote(ddlCriteria.SelectedValue);
            execStmtCriteria = "MONTH:" + ddlMonth.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString() + ", CRITERIA:" + ddlCriteria.SelectedItem.ToString();

            Session["ProcedureName"] = "prSNOP";
            // Session["SubMenu"] must be set; the saved record's key is the procedure name plus
            // this submenu name.
            string strSubMenuName = Session["SubMenu"].ToString();

            cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)(Session["UserId"]), DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + strSubMenuName, execStmt, execStmtCriteria, "");

            // The live run passes the values as bound parameters; execStmt is only the saved copy.
            adp = new OdbcDataAdapter("exec [prSNOP] ?,?,?,?", con);
            // A missing login id is sent as an empty string rather than null.
            adp.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            adp.SelectCommand.Parameters.AddWithValue("@Month", ddlMonth.SelectedValue);
            adp.SelectCommand.Parameters.AddWithValue("@Year", ddlYear.SelectedValue);
            adp.SelectCommand.Parameters.AddWithValue("@Criteria", ddlCriteria.SelectedValue);
            adp.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prSNOP";//error log
            adp.Fill(ds);

            Session["ds"] = ds;
            if (ds.Tables.Count > 0)
            {
                abc = exp.Export_to_Excel_SNOP((string)Session["CompName"], "SNOP Report Summary", abc, ddlMonth.SelectedValue.ToString(), ddlMonth.SelectedItem.ToString(), ds, true, true);

                lblReport.Text = abc;
                ExportToExcel.Enabled = true;
            }
        }
        }
        finally
        {
            // The connection is closed even when saving the run or filling the DataSet throws.
            con.Close();
        }
    }
    protected void ExportToExcel_Click(object sender, EventArgs e)
    {
        string getExcelFileName = string.Empty;
        string exportFilePath = string.Empty;
        string excelFileExtension = string.Empty;

        Session["ErrorLocation"] = "Error in SNOPReport.aspx.cs :ExportToExcel_Click";

        Session["ErrorPosition"] = "Before calling ExportToExcel_Click";

        try
        {
            excelFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name combines the login id, the report name and the current time, so
            // repeated exports produce separate files.
            getExcelFileName = (string)Session["LoginId"] + "_SNOP_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + excelFileExtension;

            string abc = "UserName:" + (string)(Session["UserName"]) + ", Report Criteria : Month : " + ddlMonth.SelectedItem.ToString() + ", Year : " + ddlYear.SelectedItem.ToString();

            string excebGeneration = string.Empty;
            // Renders the DataSet saved by the last btnGo_Click run, not a fresh query.
            excebGeneration = exp.Export_to_Excel_SNOP((string)Session["CompName"], "SNOP Report Summary " , abc, ddlMonth.SelectedValue.ToString(), ddlMonth.SelectedItem.ToString(), (DataSet)Session["ds"], true, true);

            Session["ErrorPosition"] = "After calling Export()";//error log
            // The path is resolved relative to the current request, so the file sits where the
            // browser-side window.open can fetch it by its bare name.
            exportFilePath = Server.MapPath(getExcelFileName);

            //To Add the controls and datasets belonging to the pages
            exp.AddExcelObject(exportFilePath, excebGeneration, excelFileExtension);

            string clientScript = "<script language=JavaScript>window.open('" + getExcelFileName + "', 'SNOP Report Summary','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registers the popup script once per response under a fixed key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", clientScript);
            }
        }
        catch (OdbcException Oexc)
        {
            // Only ODBC errors are logged here; other exception types are not caught by this
            // method.
            exp.WriteToLog("ExportToExcel_Click()", Oexc.ToString());
        }

    }
}
