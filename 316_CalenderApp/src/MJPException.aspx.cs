/*
 * Serves a report page with two modes: an MJP exception listing by month, and a summary over a
 * date range, both filtered by region and user. On the first request, the region, user and month
 * lists are bound from SQL queries. Each mode button stores "1" or "2" in a hidden field, which
 * btnGo_Click reads to pick the stored procedure. The resulting DataSet and a criteria string are
 * kept in session and shown as an HTML table in a label, and the export handler later reads them
 * to build an .xls file through Excel interop and open it in a new browser window. Exceptions from
 * data access and export are caught and written to a log through the Export instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Configuration;

using System.Data.SqlClient;
using System.Text;
using System.Data;
using Excel = Microsoft.Office.Interop.Excel;
public partial class MJPExceptionReport : System.Web.UI.Page
{
    /// <summary>
    /// Shared helpers: export writes log entries, and genClass runs SQL text against a connection
    /// string and returns a DataSet.
    /// </summary>
    Export export = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Used by getRegion. getUser and getMonthName read the same setting through
    /// ConfigurationSettings, while btnGo_Click uses the separate SqlConnectionString setting.
    /// </summary>
    string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
    /// <summary>
    /// Holds the last SQL text built by getRegion or getUser and is overwritten on each call.
    /// </summary>
    string strQuery = string.Empty;
    string strLoginId = string.Empty;
    string strRegion = string.Empty;
    string strMonthYear = string.Empty;
    string strUser = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, because Page_Load runs before the button
        // handlers that pass this id to queries and procedures.
        strLoginId = (string)Session["LoginId"];
        try
        {
            // The lists are bound only on the first request, so they are not requeried on
            // postbacks.
            if (!this.Page.IsPostBack)
            {
                // Order matters: getUser reads lstRegion's selection, so regions are bound first,
                // and with nothing selected yet getUser takes its unfiltered branch. A throw from
                // getRegion skips both later calls and lands in the catch below.
                getRegion();
                getUser();
                getMonthName();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("MJPExceptionReport.aspx page, Page_Load function", ex.Message);
        }
    }

    private static string SqlEscape(string value)
    {
        // Doubles each single quote so the value can sit inside a single-quoted T-SQL literal
        // without ending it, e.g. a'b becomes a''b. Null passes through as null.
        return value == null ? null : value.Replace("'", "''");
    }

    protected void getRegion()
    {
        // Builds an exec call with the login id as a quoted literal and passes the remaining fixed
        // arguments as they stand.
        strQuery = "exec pr_JALTELIOPortal_GetFilters '" + SqlEscape(strLoginId) + "','false','true','false','',null";
        DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
        lstRegion.DataSource = ds;
        // Each item's value is the Id column and its text the Name column. getUser and btnGo_Click
        // read these values back.
        lstRegion.DataValueField = "Id";
        lstRegion.DataTextField = "Name";
        lstRegion.DataBind();
    }

    protected void getUser()
    {
        // Collects the selected region values as a quoted list, e.g. selections 3 and 7 give
        // '3','7' once the trailing comma is cut below.
        string strRegion = string.Empty;
        try
        {
            foreach (ListItem li in lstRegion.Items)
            {
                if (li.Selected)
                {
                    strRegion = strRegion + "'" + SqlEscape(li.Value) + "',";
                }
            }
            if (!string.IsNullOrEmpty(strRegion))
            {
                strRegion = strRegion.Substring(0, strRegion.Length - 1);
            }
            DataSet ds;
            // With no region selected, lists the active users returned by fnGetUserChildren for
            // the login. Otherwise it also joins area mappings and keeps only the selected ZoneId
            // values.
            if (string.IsNullOrEmpty(strRegion))
            {
                strQuery = "select PUSER.UserId as Id,Name from PUSER inner join (select USERCODE from fnGetUserChildren('" + SqlEscape(strLoginId) + "')) as au on PUSER.UserId = au.USERCODE where IsActive = 1 and PUSER.type = 2 order by Name";
            }
            else
            {
                // The like test matches when the user's area id appears anywhere inside
                // AreaParentId. distinct removes the duplicate rows that several matching areas
                // would produce.
                strQuery = "select distinct PUSER.UserId as Id,Name from Arealevelmaster,PUSER,UserAreaMapping,(select USERCODE from fnGetUserChildren('" + SqlEscape(strLoginId) + "')) as au where Arealevelmaster.AreaParentId like '%' + UserAreaMapping.UserAreaId + '%' and UserAreaMapping.userid = PUSER.userid and PUSER.UserId = au.USERCODE and PUSER.IsActive = 1 and PUSER.type = 2 and ZoneId in (" + strRegion + ") order by Name  ";
            }
            ds = genClass.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            lstUser.DataSource = ds;
            lstUser.DataValueField = "Id";
            lstUser.DataTextField = "Name";
            lstUser.DataBind();
        }
        catch (Exception ex)
        {
            export.WriteToLog("MJPException.aspx.cs page, getUser function", ex.Message);
        }
    }

    private void getMonthName()
    {
        try
        {
            // Lists the months of the current year from PDate, with the month number as value and
            // MonthName-Year as text. btnGo_Click sends these texts, not the values, to the
            // listing procedure.
            string strmonVal = "select distinct Month as Id , MonthName+'-'+cast(Year as varchar) as Name,MonthYear from PDate where year = (select year(getdate()))";
            DataSet ds = genClass.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strmonVal);
            lstMonthYear.DataSource = ds;
            lstMonthYear.DataValueField = "Id";
            lstMonthYear.DataTextField = "Name";
            lstMonthYear.DataBind();
        }
        catch (Exception ex)
        {
            export.WriteToLog("MJPException.aspx.cs page, getMonthName function", ex.Message);
        }
    }

    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Rebinds the user list so it matches the current region selection.
        getUser();
    }
       
    /// <summary>
    /// Switches to listing mode: the month list is shown, the date boxes are hidden, and the hidden
    /// field is set to 1, which btnGo_Click and btnExport_Click use to pick the procedure and sheet
    /// name.
    /// </summary>
    protected void btnMJPExceptionListing_Click(object sender, EventArgs e)
    {
        lblReport.Text = string.Empty;
        txtFromDate.Visible = false;
        txtToDate.Visible = false;
        lstMonthYear.Visible = true;
        MJPExceptionReportId.Value = "1";
        idMJPExceptionReport.Style.Add("display", "block");
        Session["dsLSReport"] = null;
        lblCriteria.Text = string.Empty;
    }

    /// <summary>
    /// Switches to summary mode: the date boxes replace the month list and the hidden field becomes
    /// 2.
    /// </summary>
    protected void btnMJPExceptionSummary_Click(object sender, EventArgs e)
    {
        lblReport.Text = string.Empty;
        txtFromDate.Visible = true;
        txtToDate.Visible = true;
        lstMonthYear.Visible = false;
        MJPExceptionReportId.Value = "2";
        idMJPExceptionReport.Style.Add("display", "block");
        Session["dsLSReport"] = null;
        lblCriteria.Text = string.Empty;
    }
    /// <summary>
    /// Builds filter strings from the list selections, runs the listing or summary procedure chosen
    /// by the hidden field, stores the result and criteria in session for export, and renders the
    /// first table as HTML.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strRegion = string.Empty;
        string strUser = string.Empty;
        string strMonthYear = string.Empty;
        string strFromDate = string.Empty;
        string strToDate = string.Empty;
        DataTable dt = new DataTable();
        DataSet ds = new DataSet();
        string strCriteria = string.Empty;
        string templateSource = string.Empty;
        string selectedTexts = string.Empty;
        try
        {
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;
            if (string.IsNullOrEmpty(strFromDate) || string.IsNullOrEmpty(strToDate))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
            }
            lblErrorMsg.Text = string.Empty;
            // "1" selects the listing procedure and "2" the summary.
            string MJPReport = MJPExceptionReportId.Value.ToString();
            selectedTexts = string.Empty;
            // The criteria text grows step by step. For example, regions North and South with no
            // user and no month give ",  Region: [North,South],,  User: All, Month:All,".
            strCriteria = strCriteria + ",  Region: ";
            foreach (ListItem li in lstRegion.Items)
            {
                if (li.Selected)
                {
                    // Unlike getUser, these values are joined without quotes, e.g. 3,7, and passed
                    // as one string parameter.
                    strRegion = strRegion + li.Value + ",";
                    selectedTexts = selectedTexts + li.Text + ",";
                }
            }
            if (strRegion.Length > 0)
            {
                strRegion = strRegion.Substring(0, strRegion.Length - 1);
                selectedTexts = selectedTexts.Substring(0, selectedTexts.Length - 1);
                strCriteria = strCriteria + "[" + selectedTexts + "],";
            }
            else
            {
                strCriteria = strCriteria + "All" + ",";
            }
            strCriteria = strCriteria + ",  User: ";
            selectedTexts = string.Empty;
            foreach (ListItem li in lstUser.Items)
            {
                if (li.Selected)
                {
                    strUser = strUser + li.Value + ",";
                    selectedTexts = selectedTexts + li.Text + ",";
                }
            }
            if (strUser.Length > 0)
            {
                strUser = strUser.Substring(0, strUser.Length - 1);
                selectedTexts = selectedTexts.Substring(0, selectedTexts.Length - 1);
                strCriteria = strCriteria + "[" + selectedTexts + "],";
            }
            else
            {
                strCriteria = strCriteria + "All" + ",";
            }
            // SqlDataAdapter.Fill opens and closes this connection itself, so it is never opened
            // explicitly.
            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]))
            {
                if (MJPReport == "1")
                {
                    selectedTexts = string.Empty;
                    strCriteria = strCriteria + " Month:";
                    foreach (ListItem li in lstMonthYear.Items)
                    {
                        if (li.Selected)
                        {
                            // strMonthYear keeps its trailing comma; only selectedTexts is trimmed
                            // below.
                            strMonthYear = strMonthYear + li.Text + ",";
                            selectedTexts = selectedTexts + li.Text + ",";
                        }
                    }
                    if (strMonthYear.Length > 0)
                    {
                        selectedTexts = selectedTexts.Substring(0, selectedTexts.Length - 1);
                        strCriteria = strCriteria + "[" + selectedTexts + "],";
                    }
                    else
                    {
                        strCriteria = strCriteria + "All" + ",";
                        // With no month chosen, every listed month is sent, so "All" means every
                        // month of the current year bound by getMonthName.
                        foreach (ListItem li in lstMonthYear.Items)
                        {
                            strMonthYear = strMonthYear + li.Text + ",";
                            selectedTexts = selectedTexts + li.Text + ",";
                        }
                    }
                    using (SqlCommand cmd = new SqlCommand("prMJPExceptionListing", con))
                    {
                        cmd.Parameters.AddWithValue("@loginUserId", strLoginId);
                        cmd.Parameters.AddWithValue("@RegionId", strRegion);
                        cmd.Parameters.AddWithValue("@UserId", strUser);
                        cmd.Parameters.AddWithValue("@MonthName", strMonthYear);
                        cmd.CommandType = CommandType.StoredProcedure;
                        // A timeout of 0 lets the procedure run without a time limit.
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            ds = new DataSet();
                            da.Fill(ds, "Data");
                            // Stored under the key that btnExport_Click reads; btnClear_Click sets
                            // it back to null.
                            Session["dsMJPExceptionReport"] = ds;
                        }
                    }
                }
                else if (MJPReport == "2")
                {
                    strFromDate = txtFromDate.Text;
                    strToDate = txtToDate.Text;
                    if (string.IsNullOrEmpty(strFromDate) || string.IsNullOrEmpty(strToDate))
                    {
                        lblErrorMsg.Text = "Please select date";
                        lblErrorMsg.Visible = true;
                        return;
                    }
                    else
                    {
                        // Round-tripping through ToShortDateString drops any time part, so only
                        // calendar days are compared.
                        DateTime dt1 = DateTime.Parse(Convert.ToDateTime(txtFromDate.Text).ToShortDateString());
                        DateTime dt2 = DateTime.Parse(Convert.ToDateTime(txtToDate.Text).ToShortDateString());
                        if (dt1 > dt2)
                        {
                            lblErrorMsg.Text = "To date should be greater than the From date";
                            lblErrorMsg.Visible = true;
                            return;
                        }
                        else
                        {
                            // Splitting a day-month-year text on hyphens gives three parts: index
                            // 1 is the month and index 2 the year, so strMonthYear becomes
                            // "month-year,". Only the month parts of the two dates are compared,
                            // ignoring case. A text with fewer than three parts throws, and the
                            // outer catch logs it.
                            string[] strFromMonthYr = strFromDate.Split('-');//"25-Aug-2020"
                            string[] strToMonthYr = strToDate.Split('-');
                            strMonthYear = strFromMonthYr[1] + "-" + strFromMonthYr[2] + ",";
                            if (strFromMonthYr[1].ToString().ToUpper() != strToMonthYr[1].ToString().ToUpper())
                            {
                                lblErrorMsg.Text = "From Date and To Date should be of same month";
                                lblErrorMsg.Visible = true;
                                return;
                            }
                        }
                    }
                    // The summary receives the date texts as entered, not the parsed DateTime
                    // values.
                    using (SqlCommand cmd1 = new SqlCommand("prMJPExceptionSummary", con))
                    {
                        cmd1.Parameters.AddWithValue("@loginUserId", strLoginId);
                        cmd1.Parameters.AddWithValue("@RegionId", strRegion);
                        cmd1.Parameters.AddWithValue("@UserId", strUser);
                        cmd1.Parameters.AddWithValue("@FromDate", strFromDate);
                        cmd1.Parameters.AddWithValue("@ToDate", strToDate);
                        cmd1.CommandType = CommandType.StoredProcedure;
                        cmd1.CommandTimeout = 0;
                        using (SqlDataAdapter da1 = new SqlDataAdapter(cmd1))
                        {
                            ds = new DataSet();
                            da1.Fill(ds, "Data");
                            Session["dsMJPExceptionReport"] = ds;
                        }
                    }
                }

                {
                    // If the hidden field held neither value, ds has no tables, so this index
                    // throws and the catch logs it. The table HTML is already encoded cell by
                    // cell, while the criteria text is encoded here.
                    templateSource = ConvertDataTableToHTMLReport(ds.Tables[0]);//For div
                    lblReport.Text = templateSource;
                    lblReport.Style.Add("display", "block");
                    Session["ReportCriteria"] = strCriteria;
                    lblCriteria.Text = HttpUtility.HtmlEncode(strCriteria);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("MJPException.aspx.cs page, btnGo_Click function", ex.Message);
        }
    }


    /// <summary>
    /// Renders a DataTable as an HTML table: one header row of column names, then one row per data
    /// row, with every text HTML-encoded.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        StringBuilder sbHtmlContent = new StringBuilder();
        string htmlHeader = string.Empty;
        string htmlCell = string.Empty;
        sbHtmlContent.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        sbHtmlContent.Append("<tr class=\"TableHeader\">");
        for (int i = 0; i < dt.Columns.Count; i++)
        {
            htmlHeader = dt.Columns[i].ColumnName;
            if (htmlHeader.Contains("{") && htmlHeader.Contains("}"))
            {
                // Strips the first {...} section from a column name. For "Visits{2}", '{' is at 6
                // and '}' at 8, so 3 characters from index 6 are removed, leaving "Visits".
                htmlHeader = htmlHeader.Remove(htmlHeader.IndexOf('{'), htmlHeader.IndexOf('}') - htmlHeader.IndexOf('{') + 1);
            }
            sbHtmlContent.Append("<td>" + HttpUtility.HtmlEncode(htmlHeader) + "</td>");
        }
        sbHtmlContent.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            sbHtmlContent.Append("<tr  class=\"TableCell\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                // DBNull.ToString gives an empty string, so null cells render empty.
                htmlCell = dt.Rows[i][j].ToString();
                sbHtmlContent.Append("<td>" + HttpUtility.HtmlEncode(htmlCell) + "</td>");
            }
            sbHtmlContent.Append("</tr>");
        }
        sbHtmlContent.Append("</table>");
        return sbHtmlContent.ToString();
    }

    /// <summary>
    /// Resets the filters, the report output and both session entries; afterwards btnExport_Click
    /// finds no data and does nothing.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        lstRegion.ClearSelection();
        lstUser.ClearSelection();
        lstMonthYear.ClearSelection();
        txtFromDate.Text  = string.Empty;
        txtToDate.Text = string.Empty;
        Session["dsMJPExceptionReport"] = null;
        lblErrorMsg.Text = string.Empty;
        lblReport.Text = string.Empty;
        lblCriteria.Text = string.Empty;
        Session["ReportCriteria"] = null;
    }

    protected void btnExport_Click(object sender, EventArgs e)
    {
        // The data comes from the last btnGo_Click run; without one, the null check skips the
        // export.
        DataSet dsExportData = (DataSet)Session["dsMJPExceptionReport"];
        string sheetName = string.Empty;
        string Criteria = string.Empty;
        try
        {
            if (dsExportData != null)
            {
                export.WriteToLog("dsExportData not null", "");
                string MJPExceptionName = MJPExceptionReportId.Value.ToString();
                if (MJPExceptionName == "1")
                {
                    sheetName = "MJPExceptionListing";
                    Criteria = "MJP Exception Listing";
                }
                else if (MJPExceptionName == "2")
                {
                    sheetName = "MJPExceptionSummary";
                    Criteria = "MJP Exception Summary";
                }
                string fileName = string.Empty;
                string header = string.Empty;
                string temp = string.Empty;
                // The name joins the session user name, the sheet name and a yyyyMMMddhhmmss
                // timestamp, where hh is a 12-hour clock.
                fileName = ((string)Session["UserName"]) + "_" + sheetName + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                // Passes the criteria string stored by btnGo_Click as the third title line.
                GenerateExcelUsingExcelObject(Criteria, dsExportData, fileName, (string)Session["ReportCriteria"], true);
                export.WriteToLog("End Call ToGenerateExcelUsingExcelObject", "");
            }
        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, otherwise the outer message.
            export.WriteToLog("MJPExceptionReport.aspx page, btnExport_Click function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }

    /// <summary>
    /// Starts Excel through COM and fills a one-sheet workbook: three merged title rows, column
    /// names in row 5 and data from row 6. It saves the file under Server.MapPath(fileName) in the
    /// finally block and registers a script that opens fileName in a new window.
    /// </summary>
    public void GenerateExcelUsingExcelObject(string ReportName, DataSet ds, string fileName, string Criteria, bool isColumnHeader)
    {
        DataTable dt = ds.Tables[0];
        double value;
        export.WriteToLog("", "Dataset to Datatable");
        Excel.Application oExcel = null;
        Excel.Workbook oWB = null;
        Excel.Worksheet oSheet = null;
        object missing = System.Reflection.Missing.Value;
        oExcel = new Excel.Application();
        oExcel.SheetsInNewWorkbook = 1;
        oWB = oExcel.Workbooks.Add(missing);
        oSheet = (Excel.Worksheet)oWB.Worksheets[1];
        // Any earlier file with this name is deleted so the save in finally writes a fresh file.
        string excelFilePath = Server.MapPath(fileName);
        if (System.IO.File.Exists(excelFilePath))
        {
            System.IO.File.Delete(excelFilePath);
        }
        string url = fileName;
        try
        {
            int i = 0;
            int j;
            int k = 0;
            int p = 0;
            string v = "";
            // The title lines are the report name, the generation time and the criteria, written
            // to rows 1 to 3.
            string[] Header = { ReportName, "Generated on " + DateTime.Now.ToString(), Criteria };
            string[,] ReportHeader = new string[Header.Length + 1, 1];
            // Holds one row more than the data. The target range below also spans Rows.Count + 1
            // rows, so the last sheet row receives the null entries.
            object[,] ExportToExcel = new object[dt.Rows.Count + 1, dt.Columns.Count];
            string[,] header = new string[1, dt.Columns.Count];
            int r = 0;
            int c = 0;
            for (int s = 0; s < Header.Length; s++)
            {
                string strClassification = Header[s].ToString();
                ReportHeader[r, c] = strClassification;
                r++;
                // Merge(true) merges each row across columns 1 to Columns.Count, so each title
                // spans the table width.
                oSheet.get_Range("A" + r, oSheet.get_Range(oSheet.Cells[r, 1], oSheet.Cells[r, dt.Columns.Count])).Merge(true);
                oSheet.get_Range("A" + r, oSheet.get_Range(oSheet.Cells[r, 1], oSheet.Cells[r, dt.Columns.Count])).Value2 = strClassification;
            }

            // Colors rows 1 to 4 across the table width.
            oSheet.get_Range("A1", oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[4, dt.Columns.Count])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Chocolate);

            foreach (DataRow row in dt.Rows)
            {
                i = 0;
                j = 0;
                p++;
                foreach (DataColumn col in dt.Columns)
                {
                    // Column names are copied while the second data row is walked, so a table with
                    // a single row leaves header null and row 5 empty.
                    if (p == 2)
                    {
                        header[0, i] = dt.Columns[i].ColumnName;
                        i++;
                    }
                    v = row[col].ToString();
                    // Numeric texts become numbers: "3.14159" contains a dot and becomes decimal
                    // 3.142 after rounding to three places, "42" becomes the double 42, and "abc"
                    // stays text, trimmed.
                    if (!string.IsNullOrEmpty(v) && (double.TryParse(v, out value)))//Checking given Value is double or not
                    {
                        if (v.Contains("."))
                        {
                            ExportToExcel[k, j] = Math.Round(Convert.ToDecimal(v), 3);
                        }
                        else
                        {
                            ExportToExcel[k, j] = Convert.ToDouble(v);
                        }
                    }
                    else
                    {
                        ExportToExcel[k, j] = v.ToString().Trim();
                    }
                    j++;
                }
                k++;
            }
            if (isColumnHeader)
            {
                oSheet.get_Range(oSheet.Cells[5, 1], oSheet.Cells[5, dt.Columns.Count]).Value2 = header;
                oSheet.get_Range(oSheet.Cells[5, 1], oSheet.Cells[5, dt.Columns.Count]).Font.Bold = true;
                oSheet.get_Range(oSheet.Cells[5, 1], oSheet.Cells[5, dt.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
            }
            // Writes the whole 2-D array in one Value2 assignment; array row k lands on sheet row
            // 6 + k.
            oSheet.get_Range(oSheet.Cells[6, 1], oSheet.Cells[dt.Rows.Count + 6, dt.Columns.Count]).Value2 = ExportToExcel;

            oSheet.get_Range(oSheet.Cells[6, 1], oSheet.Cells[dt.Rows.Count + 6, dt.Columns.Count]).EntireColumn.AutoFit();
            // The URL is the bare file name, so the browser resolves it against the page's folder,
            // as Server.MapPath(fileName) does on the server.
            string NewWindow = "<script language=JavaScript>window.open('" + url + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key keeps the script from being registered twice in one response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", NewWindow);
            }
            export.WriteToLog("", "Excel downloaded successfully");
        }

        catch (Exception ex)
        {
            export.WriteToLog("Excel downloaded failed", ex.ToString());
        }

        finally
        {
            // Close(true, path) saves the workbook to excelFilePath. This runs inside the click
            // handler, before the page renders the registered script.
            oWB.Close(true, excelFilePath, Type.Missing);
            oExcel.Workbooks.Close();
            oExcel.Quit();
            // Releases the COM wrappers after Quit.
            releaseObject(oExcel);
            releaseObject(oWB);
            releaseObject(oSheet);
        }
    }
    /// <summary>
    /// Returns true for any number of leading hyphens followed only by digits, commas and dots.
    /// "-1,234.5" and "1.2.3" match, while "" and "12a" do not; Regex.Match throws on null.
    /// </summary>
    public bool IsNumber(string strValue)
    {
        if (System.Text.RegularExpressions.Regex.Match(strValue, @"^-*[0-9,\.]+$").Success)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Releases one COM wrapper and swallows any error. GC.Collect runs on every call, so three
    /// times per export.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception)
        {
        }
        finally
        {
            GC.Collect();
        }
    }
}
