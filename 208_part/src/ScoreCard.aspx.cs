/*
 * Produces a score card summary for one month, chosen either from the month and financial-year
 * dropdowns or from a saved recent report. btnGo_Click maps the choice to a calendar month and
 * year through dbo.SETTINGS and dbo.PDate and stores them in session. It then runs prScoreCard up
 * to the last day of that month and shows the text returned by Export_to_Excel_ScoreCard in
 * lblReport. ExportToExcel_Click reuses the DataSet and date values left in session by btnGo_Click
 * to write an Excel file and open it. Exporting therefore depends on an earlier Go in the same
 * session.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class ScoreCard : System.Web.UI.Page
{
    /// <summary>
    /// Used only to run prScoreCard; btnGo_Click closes it in its finally block.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    GenClass genObj = new GenClass();
    GenClass cmGen = new GenClass();
    DataSet ds = new DataSet();
    string abc = "";
    string Month = "", Year = "";
    GenClass objGen = new GenClass();
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set by Page_Load from a recent report. Being an instance field, it is empty again on every
    /// later request, so Go clicks use the dropdowns.
    /// </summary>
    string RecentReportParameter = "";
    string strLoginId , query;
    string CFromDate;
    DataSet dsYear;
    DataTable dtYear;
    /// <summary>
    /// Number of days in the chosen month, which is also the last day of the report range.
    /// </summary>
    int endDate;
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        if (!this.Page.IsPostBack)
        {
            ToDateFillMonth();
            // The items are in calendar order, so index Month-1 picks the current month; April
            // gives index 3, Apr.
            ddlMonth.SelectedIndex = DateTime.Today.Month - 1;

            // Financial years are taken from PDate rows whose calendar YEAR is last year; the
            // current calendar year is then preselected.
            query = "select distinct FYear from dbo.PDate where YEAR = '" + (DateTime.Now.Year-1) + "' order by FYear desc";
             dsYear = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "FYear", query);
            dtYear = dsYear.Tables["FYear"];
            ddlYear.DataSource = dtYear;
            ddlYear.DataTextField = "FYear";
            ddlYear.DataValueField = "FYear";
            ddlYear.DataBind();
            ddlYear.SelectedValue = DateTime.Today.Year.ToString();           

            // The recent-report id is the text after the last underscore of DisplayRecent, so x_17
            // passes 17.
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {                
                using (OdbcDataReader oReader =cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"],Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)))
                {
                // If several rows come back, the last row's criteria and parameter win.
                while (oReader.Read())
                {
                    lblRecentCriteria.Text = oReader["criteria"].ToString();
                    RecentReportParameter = oReader["parameter"].ToString();                       
                }                
                }
                // Runs the report at once in this same request, while RecentReportParameter is
                // still set.
                btnGo_Click(sender, e);
            }           
        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {            
            string strValue, strValue1;
            string SQLString = ConfigurationSettings.AppSettings["SqlConnectionString"];
            // A recent parameter has the form MonthName_FYear and is split at its first
            // underscore, so Apr_FY gives Apr and FY.
            if (RecentReportParameter != "")
            {
                strValue = RecentReportParameter.Substring(0, RecentReportParameter.IndexOf('_'));
                strValue1 = RecentReportParameter.Substring(RecentReportParameter.IndexOf('_') + 1);                
            }
            else
            {
                strValue = ddlMonth.SelectedItem.ToString();
                strValue1 = ddlYear.SelectedItem.ToString();
            }
            if (ddlYear.ToString() != "")
            {
                query = "";
                // FIRSTMONTH names the first month of the financial year. It goes into session for
                // the range caption and for the export.
                query = "select Name from dbo.SETTINGS where Id = 'FIRSTMONTH'";
                using (SqlConnection myConnection1 = new SqlConnection(SQLString))
                {
                    myConnection1.Open();
                    using (SqlCommand myCommand1 = new SqlCommand(query, myConnection1))
                    {
                        myCommand1.CommandType = CommandType.Text;
                        Session["FirstMonth"] = Convert.ToString(myCommand1.ExecuteScalar());
                    }
                    myConnection1.Close();
                }
                query = "";
                // Finds the calendar year in which that first month falls within the chosen
                // financial year.
                query = "select distinct YEAR from dbo.PDate where Month = @FirstMonth and FYear = @FYear";
                using (SqlConnection myConnection1 = new SqlConnection(SQLString))
                {
                    myConnection1.Open();
                    using (SqlCommand myCommand1 = new SqlCommand(query, myConnection1))
                    {
                        myCommand1.CommandType = CommandType.Text;
                        myCommand1.Parameters.AddWithValue("@FirstMonth", (string)Session["FirstMonth"] ?? "");
                        myCommand1.Parameters.AddWithValue("@FYear", strValue1 ?? "");
                        Session["FirstMonthYear"] = Convert.ToString(myCommand1.ExecuteScalar());
                    }
                    myConnection1.Close();
                    query = "";
                    // The numeric month and calendar year of the chosen month name in the chosen
                    // financial year; both are also kept in session for the export.
                    query = "select distinct MONTH from dbo.PDate where MonthName = @MonthName and FYear = @FYear";
                    using (SqlConnection myConnection = new SqlConnection(SQLString))
                    {
                        myConnection.Open();
                        using (SqlCommand myCommand = new SqlCommand(query, myConnection))
                        {
                            myCommand.CommandType = CommandType.Text;
                            myCommand.Parameters.AddWithValue("@MonthName", strValue ?? "");
                            myCommand.Parameters.AddWithValue("@FYear", strValue1 ?? "");
                            Month = Convert.ToString(myCommand.ExecuteScalar());
                            Session["Month"] = Month;
                        }
                        myConnection.Close();
                    }
                    query = "";
                    query = "select distinct YEAR from dbo.PDate where MonthName = @MonthName and FYear = @FYear";
                    using (SqlConnection myConnection2 = new SqlConnection(SQLString))
                    {
                        myConnection2.Open();
                        using (SqlCommand myCommand2 = new SqlCommand(query, myConnection2))
                        {
                            myCommand2.CommandType = CommandType.Text;
                            myCommand2.Parameters.AddWithValue("@MonthName", strValue ?? "");
                            myCommand2.Parameters.AddWithValue("@FYear", strValue1 ?? "");
                            Year = Convert.ToString(myCommand2.ExecuteScalar());
                            Session["Year"] = Year;
                        }
                        myConnection2.Close();
                    }
                }
            }
            // The last day of the resolved month. Month 4 gives 30, so CFromDate is Year-4-30 and
            // ToDate reads 30-4-Year.
            endDate = DateTime.DaysInMonth(Convert.ToInt32((string)Session["Year"]), Convert.ToInt32((string)Session["Month"]));            
            CFromDate = (string)Session["Year"] + "-" + (string)Session["Month"] + "-" + endDate;
            Session["CFromDate"] = CFromDate.ToString();
            // FromDate and ToDate only feed the criteria caption; the procedure receives just the
            // login id and CFromDate.
            string FromDate = "01-" + (string)Session["FirstMonth"] + "-" + (string)Session["FirstMonthYear"];
            string ToDate = endDate + "-" + (string)Session["Month"] + "-" + (string)Session["Year"];
            string Criteria = "UserName:" + (string)Session["UserName"] + ", Report Criteria : " + "FromDate : " + FromDate.ToString() + ", ToDate : " + ToDate.ToString();

            ds = new DataSet();
            OdbcDataAdapter cmd = new OdbcDataAdapter(); 
            con.Open();
            if (RecentReportParameter != "")
            {
                // Reruns from a recent report are not logged again as recent reports.
                cmd = new OdbcDataAdapter("EXEC [prScoreCard] ?,?", con);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // Dropdown runs are recorded as recent reports with the parameter MonthName_FYear,
                // the form the recent branch later splits.
                execStmt = ddlMonth.SelectedItem.ToString() + "_" + ddlYear.SelectedItem.ToString();                
                execStmtCriteria = "MONTH:" + ddlMonth.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString();
                Session["ProcedureName"] = "prScoreCard";
                string submenu = Session["SubMenu"].ToString();
                cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + submenu, execStmt, execStmtCriteria, "");
                cmd = new OdbcDataAdapter("exec [prScoreCard] ?,?", con);
            }
            // ODBC binds ? placeholders by position, so these names are ignored; the order in
            // which parameters are added must match the procedure's argument order.
            cmd.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            cmd.SelectCommand.Parameters.AddWithValue("@ToDate", CFromDate.ToString());
            // A timeout of 0 removes the limit, so the fill waits as long as the procedure runs.
            cmd.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prScoreCard";
            cmd.Fill(ds);
            // Kept for ExportToExcel_Click, so the export does not run the procedure again.
            Session["ds"] = ds;        
            abc = exp.Export_to_Excel_ScoreCard((string)Session["CompName"], "Score Card Summary", Criteria, "", "", ds, true, true);
            lblReport.Text = abc;
            ExportToExcel.Enabled = true;
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught and logged here; the finally block still closes con.
            exp.WriteToLog("ScoreCard.ASPX.CS, btnOutletDetails_Click Event", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)   con.Close();                
        }
    }
    private void ToDateFillMonth()
    {
        // Clearing first keeps repeated calls from duplicating items. The item texts are the
        // MonthName values looked up in PDate and saved in recent reports.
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
        string abc = string.Empty;
        string fileRcd = string.Empty;
        string extension = string.Empty;
        Session["ErrorLocation"] = "Error in ScoreCard.aspx.cs :ExportToExcel_Click()";
        Session["ErrorPosition"] = "Before ExportToExcel_Click()";
        try
        {
            extension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name is the login id, ScoreCard and a yyyyMMMddhhmmss timestamp with a
            // 12-hour hh, plus the extension from session.
            abc = ((string)Session["LoginId"] + "_" + "ScoreCard" + "_" + (System.DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss") + "." + extension);
            // Rebuilds the dates from the session values of the last Go, so the caption matches
            // the report on screen.
            endDate = System.DateTime.DaysInMonth(Convert.ToInt32((string)Session["Year"]), Convert.ToInt32((string)Session["Month"]));
            string FromDate = "01-" + (string)Session["FirstMonth"] + "-" + (string)Session["FirstMonthYear"];
            string ToDate = endDate + "-" + (string)Session["Month"] + "-" + (string)Session["Year"];
            string Criteria = "UserName:" + (string)Session["UserName"] + ", Report Criteria : " + "FromDate : " + FromDate.ToString() + ", ToDate : " + ToDate.ToString();            
            string ExStr = string.Empty;            
            ExStr = exp.Export_to_Excel_ScoreCard((string)Session["CompName"], "Score Card Summary", Criteria, "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling Export()";
            // Mapped relative to this page, so the file lands beside it and the relative URL in
            // the script below can open it.
            fileRcd = Server.MapPath(abc);
            exp.AddExcelObject(fileRcd, ExStr, extension);
            String msg = "<script language=JavaScript>window.open('" + abc + "', 'Score Card Summary','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key is registered only once per response, so a single window.open is emitted.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", msg);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("  ScoreCard.aspx.cs :ExportToExcel_Click()", ex.ToString());
        }
    }
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        string SQLString = ConfigurationSettings.AppSettings["SqlConnectionString"];
    }
}
