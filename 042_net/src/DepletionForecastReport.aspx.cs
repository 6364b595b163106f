/*
 * Builds a monthly depletion-with-forecast report for a chosen month and year. It works out the
 * month's first and last day, asks the database which districts have a forecast in the user's
 * areas, runs a stored procedure, and renders the result as an expandable HTML table of parent,
 * brand and child rows for client script to toggle. A run started from the page records its
 * parameters as a recent report; a load with a DisplayRecent query string looks that record up and
 * replays its stored parameters. The DataSet, period text and district list go into Session for
 * btnExcel_Click. Changing month or year clears the report and disables export until Go runs
 * again.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Web.Services;
using System.Text;
using System.Web.SessionState;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class DepletionForecastReport : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    DataSet ds = new DataSet();
    Export exp = new Export();
    /// <summary>
    /// Comma-joined list of districts with a forecast, filled in btnGo_Click and used to mark
    /// matching columns with a red asterisk.
    /// </summary>
    string strForecastDistrict = "";
    string strSql = "";
    string strLoginId;
    string strConn;
    SqlConnection sqlCon = null;
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Quoted parameter list of a recent report; set only during a first load with DisplayRecent,
    /// so a Go click on a later postback sees it empty and builds a fresh run.
    /// </summary>
    string RecentReportParameter = "";

    #region Excel CSS
    /// <summary>
    /// Style strings taken from Session by fetchExcelCss, each already wrapped in double quotes.
    /// </summary>
    string excelHeader="", excelTitle = "", excelTD = "", excelTotal = "", excelMainHeader = "", excelTable = "";
    #endregion


    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        sqlCon = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"]);
        strLoginId = (String)(Session["LoginId"]);
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        if (!Page.IsPostBack)
        {
            ToDateFillMonth();
            // Selected index is month minus one, matching the Jan to Dec order ToDateFillMonth
            // adds.
            ddlMonth.SelectedIndex = System.DateTime.Today.Month - 1;
            string strSql = "select distinct YEAR(voucherdate) as year from sales order by year";
            DataSet ds = cmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Year", strSql);
            DataTable dt = ds.Tables["Year"];
            ddlYear.DataSource = dt;
            ddlYear.DataTextField = "year";
            ddlYear.DataValueField = "year";
            ddlYear.DataBind();
            ddlYear.SelectedValue = System.DateTime.Today.Year.ToString();
            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The recent record id is the text after the last underscore of DisplayRecent,
                    // so "x_42" looks up "42"; if several rows return, the last one's criteria and
                    // parameter are kept.
                    OdbcDataReader MyDataReader2 = cmGen.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring((Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)));
                    while (MyDataReader2.Read())
                    {
                        lblRecentCriteria.Text = MyDataReader2["criteria"].ToString();
                        RecentReportParameter = MyDataReader2["parameter"].ToString();
                    }
                    MyDataReader2.Close();
                    // Runs the report straight away with the replayed parameters, since no Go
                    // click happens on this first load.
                    btnGo_Click(sender, e);
                }
            }
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strMessage;
        OdbcConnection DbConnection = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // This time stamp is read and then cleared by DepletionForecast_DrillDown.
            HttpContext.Current.Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

            if (RecentReportParameter != "")
            {
                // The second quoted value is the stored from date; moving the dropdowns to it
                // keeps the period text and the forecast district query in line with the replayed
                // run.
                DateTime recentFrom = DateTime.Parse(SplitQuotedParameters(RecentReportParameter)[1]);
                ddlMonth.SelectedIndex = recentFrom.Month - 1;
                ddlYear.SelectedValue = recentFrom.Year.ToString();
            }

            // Dropdown index is zero-based, so one is added to get the calendar month.
            int month = ddlMonth.SelectedIndex;
            month = month + 1;

            DateTime date = new DateTime(int.Parse(ddlYear.SelectedValue), month, 1);
            string FromDate = date.ToString("dd-MMM-yyyy");

            // Last day of the month: for December (index 11) FromDate is the 1st of December,
            // adding a month gives 1 January of the next year, and taking away 24 hours gives 31
            // December as ToDate.
            date = date.AddMonths(1);
            TimeSpan t = new TimeSpan(24, 0, 0);
            date = date.Subtract(t);
            string ToDate = date.ToString("dd-MMM-yyyy");
            DbConnection.Open();

            // FOR XML PATH('') joins each matching DISTRICT followed by a comma into one string,
            // trimmed by SUBSTRING. It matches forecast rows of plan type 2 in the chosen month
            // and year whose distributor lies in an area under any of the user's mapped areas.
            strSql = "SELECT SUBSTRING((select DISTRICT + ',' from forecast, PDistributor where Forecast.plantype='2' and Forecast.Month=" + month + " and Forecast.Year=" + int.Parse(ddlYear.SelectedValue) + " and Forecast.targetid=PDistributor.DistributorId and DistributorId in (select distributorid from pdistributor where areaid in ( select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')) FOR XML PATH('')),0,4000)";
            OdbcCommand cmd = new OdbcCommand(strSql, DbConnection);
            // ODBC binds ? placeholders by position, not by name, so parameters must be added in
            // placeholder order; a missing LoginId is sent as an empty string.
            cmd.Parameters.AddWithValue("@UserId", (String)(Session["LoginId"]) ?? "");
            strForecastDistrict = cmd.ExecuteScalar().ToString();

            // Saved for btnExcel_Click, which builds its export from these entries rather than
            // from the page.
            Session["strForecastDistrict"] = strForecastDistrict;
            Session["Period"] = "For: " + ddlMonth.SelectedValue + "-" + ddlYear.SelectedValue;
            OdbcDataAdapter da = new OdbcDataAdapter();
            if (RecentReportParameter != "")
            {
                string[] recentValues = SplitQuotedParameters(RecentReportParameter);
                // A replayed list must hold exactly three values: area, from date and to date, in
                // that order.
                if (recentValues.Length != 3)
                    throw new FormatException("Unexpected report parameter list.");
                da = new OdbcDataAdapter("EXEC [prMonthwiseDepletionWithForecast] ?,?,?", DbConnection);
                da.SelectCommand.Parameters.AddWithValue("@UserAreaID", recentValues[0]);
                da.SelectCommand.Parameters.AddWithValue("@FromDate", recentValues[1]);
                da.SelectCommand.Parameters.AddWithValue("@ToDate", recentValues[2]);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // Stores the same three values as a quoted, comma-separated list, the form
                // SplitQuotedParameters reads back when this report is replayed.
                execStmt = "'" + (String)(Session["UserAreaID"]) + "','" + FromDate + "','" + ToDate + "'";
                execStmtCriteria = "FROMDATE:" + FromDate + ", TODATE:" + ToDate;

                Session["ProcedureName"] = "prMonthwiseDepletionWithForecast";
                // Session["SubMenu"] must exist; a null here throws on ToString and the catch
                // shows the failure message.
                string strSubMenu = Session["SubMenu"].ToString();
                cmGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (String)(Session["UserId"]), DateTime.Now.ToString(), cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (String)(Session["ProcedureName"]) + "_" + strSubMenu, execStmt, execStmtCriteria, "");
                da = new OdbcDataAdapter("EXEC prMonthwiseDepletionWithForecast ?,?,?", DbConnection);
                da.SelectCommand.Parameters.AddWithValue("@UserAreaID", (String)(Session["UserAreaID"]) ?? "");
                da.SelectCommand.Parameters.AddWithValue("@FromDate", FromDate);
                da.SelectCommand.Parameters.AddWithValue("@ToDate", ToDate);
            }
            //Error Reporting
            Session["ErrorPosition"] = "After EXEC prMonthwiseDepletionWithForecast";

            // A timeout of 0 lets the procedure run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);

            // The SRNO column must be present or Remove throws into the catch below; dropping it
            // keeps it out of both the on-screen table and the export.
            ds.Tables[0].Columns.Remove("SRNO");

            Session["IndentReport"] = ds;
            strMessage = DepletionForecast_DrillDown("", ds);
            lblReport.Text = strMessage;
            // Export is enabled only after a successful run, and the month and year handlers turn
            // it off again.
            btnExcel.Enabled = true;
        }
        catch (Exception ex) 
        {
            exp.WriteToLog("DepletionForecastReport.aspx.cs :btnGo_Click()", ex.ToString());
            // On failure only the message changes; export stays as it was and the details go to
            // the log.
            lblReport.Text = "The report could not be generated.";
        }
        finally
        {
            // Connection close
            if (DbConnection.State == ConnectionState.Open)
            {
                DbConnection.Close();
            }
        }
    }

    /// <summary>
    /// Needs the Session entries IndentReport, Period and strForecastDistrict from a successful
    /// btnGo_Click, plus ExcelFileExtension for the file type. Export builds the HTML and
    /// AddExcelObject writes it beside the page, and then a popup opens it by its relative name.
    /// Only OdbcException is caught here.
    /// </summary>
    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        string FileName = string.Empty, FilePath = string.Empty, strType = string.Empty;
        Session["ErrorLocation"] = "Error in DepletionForecastReport.aspx.cs :btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click";
        try
        {
            strType = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            FileName = (String)(Session["UserName"]) + "_AllIndiaDepletionReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strType + "";

            string strTitle = "All India Depletion Report";

            string FinalHTML = string.Empty;

            FinalHTML = exp.DepletionForecast_Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], strTitle, (String)(Session["UserName"]), Session["Period"].ToString(), "", (DataSet)Session["IndentReport"], true, true, Session["strForecastDistrict"].ToString());
            Session["ErrorPosition"] = "After calling btnExportToExcel_Click()";

            FilePath = Server.MapPath(FileName);

            exp.AddExcelObject(FilePath, FinalHTML, strType);

            String strScript = "<script language=JavaScript>window.open('" + FileName + "', 'AllIndiaDepletionReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DepletionForecastReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Parses single-quoted values separated by commas, allowing whitespace around each value and
    /// treating a doubled quote inside a value as one literal quote. For "'A', 'B''C' ,'D'" it
    /// returns A, B'C and D, and an empty string returns no values. It throws FormatException for a
    /// value not starting with a quote, an unclosed quote, or anything but a comma after a value.
    /// </summary>
    private static string[] SplitQuotedParameters(string parameters)
    {
        List<string> values = new List<string>();
        int i = 0;
        while (i < parameters.Length)
        {
            while (i < parameters.Length && char.IsWhiteSpace(parameters[i])) i++;
            if (i >= parameters.Length || parameters[i] != '\'')
                throw new FormatException("Unexpected report parameter list.");
            i++;
            StringBuilder value = new StringBuilder();
            bool closed = false;
            while (i < parameters.Length)
            {
                if (parameters[i] == '\'')
                {
                    // A quote followed by another quote is an escaped quote; a single quote ends
                    // the value.
                    if (i + 1 < parameters.Length && parameters[i + 1] == '\'')
                    {
                        value.Append('\'');
                        i += 2;
                        continue;
                    }
                    i++;
                    closed = true;
                    break;
                }
                value.Append(parameters[i]);
                i++;
            }
            if (!closed)
                throw new FormatException("Unexpected report parameter list.");
            values.Add(value.ToString());
            while (i < parameters.Length && char.IsWhiteSpace(parameters[i])) i++;
            // A trailing comma is accepted: "'A'," gives just A, because the outer loop ends once
            // the index reaches the end.
            if (i < parameters.Length)
            {
                if (parameters[i] != ',')
                    throw new FormatException("Unexpected report parameter list.");
                i++;
            }
        }
        return values.ToArray();
    }

    /// <summary>
    /// Item order defines the month index used by Page_Load and btnGo_Click, so Jan must stay at
    /// index 0.
    /// </summary>
    private void ToDateFillMonth()
    {
        ddlMonth.Items.Clear();
        ddlMonth.Items.Add("Jan"); // 0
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

    /// <summary>
    /// Renders the first table of oDS as an HTML page: a title block with the generation time, then
    /// a grid whose rows are parents or hidden children. Rows with a value in column 0 are visible
    /// parent rows. Every other row starts hidden with id Row-j, and Toggle and ToggleBrand from
    /// ExpandDepletion.js receive row index ranges for them.
    /// </summary>
    public string DepletionForecast_DrillDown(string ReportTitle, DataSet oDS)
    {
        fetchExcelCss();
        string strGeneratedOn = "";
        // Uses the stamp set by btnGo_Click when present, otherwise the current time.
        if (System.Web.HttpContext.Current.Session["GeneratedOnDateTime"] != null)
        {
            strGeneratedOn = (String)System.Web.HttpContext.Current.Session["GeneratedOnDateTime"];
        }
        else
        {
            strGeneratedOn = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
        }

        int iCol = oDS.Tables[0].Columns.Count;

        System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter oHtmlTextWriter = new System.Web.UI.HtmlTextWriter(oStringWriter);

        StringBuilder strTBBuilder = null;
        try
        {
            strTBBuilder = new StringBuilder();
            StringBuilder oBuilder = new StringBuilder();

            strTBBuilder.Append("<HTML><HEAD><title></title>");
            strTBBuilder.Append("<SCRIPT language='javascript' src='js/ExpandDepletion.js'></script>");

            strTBBuilder.Append("</HEAD>");

            strTBBuilder.Append("<body><form id='Form1' method='post' runat='server'>");   

            strTBBuilder.Append("<Table style=" + excelTable.ToString() + ">");

            strTBBuilder.Append("<tr><TD align=center colspan=" + iCol + " style=" + excelMainHeader.ToString() + "> " + ReportTitle + "</TD></tr>");
            strTBBuilder.Append("<tr><TD colspan=" + iCol + " style=" + excelTitle.ToString() + "> Generated On " + strGeneratedOn + "");
            strTBBuilder.Append("</TD></tr>");
            strTBBuilder.Append("</table>");

            strTBBuilder.Append("<table style=" + excelTable.ToString() + " border=\"1\" cellspacing=\"0\">");
            
            // Two blank cells come first because each data row spends three cells on column 0.
            strTBBuilder.Append("<tr style=" + excelMainHeader.ToString() + "><td></td><td></td>");
            string ColName = "";
            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                ColName = oDS.Tables[0].Columns[i].ColumnName.ToString();
                // Only the text after the last colon is shown, so "X:Y:NORTH" becomes "NORTH".
                if (ColName.Contains(":"))
                    ColName = ColName.Substring(ColName.LastIndexOf(':') + 1, ColName.Length - 1 - ColName.LastIndexOf(':'));

                // A column whose name appears anywhere in the district string gets a red asterisk;
                // failing that, TOTAL columns are gray and the rest blue.
                if (strForecastDistrict.Contains(ColName))
                    strTBBuilder.Append("<td > " + ColName + "<FONT color=\"Red\" >*</FONT></td>");
                else if (ColName.Contains("TOTAL"))
                    strTBBuilder.Append("<td style=\"color:#FFF;background-color:Gray;\"> " + ColName + " </td>");
                else
                    strTBBuilder.Append("<td style=\"color:#FFF;background-color:#94becf;\"> " + ColName + " </td>");
            }
            strTBBuilder.Append("</tr>");
            // A parentEnd of 0 stands for no parent seen yet, so the first range starts at row 0.
            int parentStart = 0, parentEnd = 0, brandStart = 0, brandEnd = 0;
            string strParentRange, strBrandRange;
            for (int j = 0; j <= oDS.Tables[0].Rows.Count - 1; j++)
            {
                if (oDS.Tables[0].Rows[j][0].ToString() != "")
                    strTBBuilder.Append("<tr align=left style=\"background-color:#bed8e2;\">");
                else
                    strTBBuilder.Append("<tr id='Row-" + j + "' style='display:none' align=right>");

                for (int k = 0; k <= oDS.Tables[0].Columns.Count - 1; k++)
                {
                    if (oDS.Tables[0].Rows[j][0].ToString() != "")
                    {
                        if (k == 0)
                        {
                            // With parents at rows 3 and 7, row 3 gets "0-2" and row 7 gets "4-6".
                            // Each parent's range covers the rows between the previous parent and
                            // itself.
                            if (parentEnd == 0)
                                parentStart = parentEnd;
                            else
                                parentStart = parentEnd + 2;
                            parentEnd = j - 1;
                            // brandEnd restarts at each parent, so brand ranges count from inside
                            // the current group.
                            brandEnd = parentEnd;
                            strParentRange = "\"" + parentStart.ToString() + '-' + parentEnd.ToString() + "\"";
                            // Column 0 takes three cells: the toggle icon, a blank cell, and the
                            // value.
                            strTBBuilder.Append("<td " + excelHeader.Replace("left", "right").ToString() + "><img ID='imgTab' onclick='javascript:Toggle(this, " + strParentRange + ",1);'  src='plus.gif' /></td><td></td><td align=right>" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                        }
                        else if (k == 1)
                            strTBBuilder.Append("<td id='Td-" + j.ToString() + "' align=right  \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                        else
                            strTBBuilder.Append("<td  align=right >" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "0" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                    }
                    else
                    {
                        if (k == 0)
                        {
                            // A child row with a value in column 1 is a brand row and gets its own
                            // ToggleBrand range. With a parent at row 3 (brandEnd 2) and a brand
                            // at row 6, the range is "4-5".
                            if (oDS.Tables[0].Rows[j][1].ToString() != "")
                            {
                                if (brandEnd == 0)
                                    brandStart = brandEnd;
                                else
                                    brandStart = brandEnd + 2;
                                brandEnd = j - 1;
                                strBrandRange = "\"" + brandStart.ToString() + '-' + brandEnd.ToString() + "\"";
                                strTBBuilder.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">&nbsp;&nbsp;</td><td><img ID='imgTab' onclick='javascript:ToggleBrand(this, " + strBrandRange + ",1);'  src='plus.gif' /></td><td align=right \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                            }
                            else
                                strTBBuilder.Append("<td >&nbsp;&nbsp;</td><td>&nbsp;&nbsp;</td><td align=right  \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                        }
                        else if (k == 1)
                        {
                            if (oDS.Tables[0].Rows[j][k].ToString() == "")
                                strTBBuilder.Append("<td id='Td-" + j.ToString() + "' align=right  \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                            else
                                strTBBuilder.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + " id='Td-" + j.ToString() + "' align=right \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                        }
                        else
                            strTBBuilder.Append("<td align=right \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "0" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                    }
                }
                strTBBuilder.Append("</tr>");
            }
            strTBBuilder.Append("</table>");
            strTBBuilder.Append("</form></body>");
        }
        catch (OdbcException OdbcEx)
        {
        }
        finally
        {
            // Clearing the stamp means only the render right after btnGo_Click uses its time;
            // later renders fall back to the current time.
            HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
        return strTBBuilder.ToString();
    }

    /// <summary>
    /// Wraps each Session style in double quotes so it can follow style= directly; a missing entry
    /// becomes an empty quoted string.
    /// </summary>
    public void fetchExcelCss()
    {
        excelHeader = "\"" + (String)(HttpContext.Current.Session["excelHeader"]) + "\"";
        excelTitle = "\"" + (String)(HttpContext.Current.Session["excelTitle"]) + "\"";
        excelTD = "\"" + (String)(HttpContext.Current.Session["excelTD"]) + "\""; ;
        excelTotal = "\"" + (String)(HttpContext.Current.Session["excelTotal"]) + "\""; ;
        excelMainHeader = "\"" + (String)(HttpContext.Current.Session["excelMainHeader"]) + "\""; ;
        excelTable = "\"" + (String)(HttpContext.Current.Session["excelTable"]) + "\""; ;
    }

    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A change of period invalidates the shown report, so it is cleared and export is disabled
        // until Go runs again.
        lblReport.Text = "";
        btnExcel.Enabled = false;
    }
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        btnExcel.Enabled = false;
    }

}
