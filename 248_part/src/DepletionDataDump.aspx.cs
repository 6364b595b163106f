/*
 * Runs a report page. On first load it fills a distributor list for the logged-in user and
 * prefills a date range. The Go button then runs one stored-procedure batch for the chosen
 * distributors and dates, shows the rows as an HTML table, and keeps the DataSet and a criteria
 * text in session. The Excel and CSV buttons read that session DataSet on a later postback, write
 * a file under the site and open it in a new browser window through a startup script. Clear
 * empties the inputs and both session entries, so the exports have nothing to work from until Go
 * runs again.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Threading.Tasks;

public partial class DepletionDataDump : System.Web.UI.Page
{

    #region "Declaration Part"
    /// <summary>
    /// export writes the log entries from the catch blocks and builds the Excel workbook; genClass
    /// runs the plain SQL queries.
    /// </summary>
    Export export = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Taken from the ConnectionString app setting for the distributor list. The report query uses
    /// the separate SqlConnectionString setting.
    /// </summary>
    string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
    string strQuery = string.Empty;
    string strLoginId = string.Empty;
    string strUserAreaId = string.Empty;
    /// <summary>
    /// Comma-joined values of the selected distributors, built in btnGo_Click. Field initializers
    /// run for each page instance, so it starts empty on every request.
    /// </summary>
    string strDistributor = string.Empty;
   
    #endregion

    #region "Events"
    #region Page Load
    protected void Page_Load(object sender, EventArgs e)
    {
        // Session values are read on every request, postbacks included, because getDealer and
        // btnGo_Click build their SQL from strLoginId.
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];
        try
        {
            // Defaults are set only on the first load, so a postback keeps the dates and
            // selections the user entered.
            if (!Page.IsPostBack)
            {
                btnExport.Enabled = false;
                btnCSV.Enabled = false;
                var now = DateTime.Now;
                // Month and year both come from one month back, so the range starts on the first
                // of last month. In January, AddMonths(-1) also moves the year back, giving 1
                // December of the previous year.
                var month = now.AddMonths(-1).Month;
                var year = now.AddMonths(-1).Year;
                int daysInMonth = DateTime.DaysInMonth(year, month);
                var firstOfMonth = new DateTime(year, month, 1);
                txtFromDate.Text = firstOfMonth.ToString("dd-MMM-yyyy");
                // The end date is today, so the default range covers all of last month plus the
                // current month so far.
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                getDealer();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DepletionDataDump.aspx page, Page_Load function", ex.Message);
        }
    }

    protected void getDealer()
    {
        // Lists each distributor whose area's AreaParentId contains, as a substring, any
        // UserAreaId mapped to the login. The display text is "Distributor (ErpCode)". Distinct
        // removes the rows repeated when several mapped areas match the same distributor.
        strQuery = "SELECT Distinct Distributor +' (' + ErpCode + ')' as Name ,Distributorid as id FROM pDistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%' and PDistributor.AREAID = AreaParentList.Areaid ORDER BY Distributor +' (' + ErpCode + ')'";
        DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
        lstDistributor.DataSource = ds;
        lstDistributor.DataValueField = "Id";
        lstDistributor.DataTextField = "Name";
        lstDistributor.DataBind();
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside its quoted SQL literal; for example, a'b
    /// becomes a''b. A null value becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }
    #endregion

    #region btnGo
    /// <summary>
    /// async void is the form Web Forms uses for an event handler. Exceptions raised by the
    /// query come back at .Result and are caught below.
    /// </summary>
    protected async void btnGo_Click(object sender, EventArgs e)
    {
        #region Variable
        string fromDate = string.Empty;
        string toDate = string.Empty;
        DataSet ds = new DataSet();
        string strValues = string.Empty;
        string final = string.Empty;
        string strUserArea = string.Empty;
        bool flag;

        lblReport.Text = "";
        lblCriteria.Text = "";
        string param = string.Empty;
        OdbcConnection odbcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        #endregion

        try
        {
            #region Validate
            fromDate = txtFromDate.Text;
            toDate = txtToDate.Text;
            flag = true;
            // Both date boxes must be filled. The text is passed on as typed, with no parsing
            // here.
            if (string.IsNullOrEmpty(fromDate) || string.IsNullOrEmpty(toDate))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
                flag = false;
            }

            if (flag)
            {
                #endregion
                // The dates are HTML-encoded because this text is later shown in a label and
                // inserted unencoded into the exported HTML table.
                final = final + "<b>From Date:</b> " + HttpUtility.HtmlEncode(fromDate);
                final = final + ", <b>To Date:</b> " + HttpUtility.HtmlEncode(toDate);

                lblErrorMsg.Text = string.Empty;
                strValues = string.Empty;
                // criteria is copied before the distributor step, so the on-page label never shows
                // the "All," that final may gain below. Only the session copy used by the exports
                // carries it.
                string criteria = final;
                strUserArea = string.Empty;
                #region GetData
                foreach (ListItem item in lstDistributor.Items)
                {
                    if (item.Selected)
                    {
                        // Selected values are joined with a trailing comma that the next step
                        // trims; for example, ids 3 and 7 give "3,7," and then "3,7".
                        strDistributor = strDistributor + item.Value + ",";
                    }
                }
                if (strDistributor.Length > 0)
                {
                    strDistributor = strDistributor.Substring(0, strDistributor.Length - 1);
                }
                else
                {
                    // With nothing selected, the procedure gets an empty distributor string and
                    // the export criteria records "All,".
                    final += "All,";
                }


                string OLEConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

                SqlConnection connection = new SqlConnection(OLEConnectionString);

                // One text batch. With quoted_identifier off, SQL Server treats double-quoted text
                // as string literals. Each argument is put in single quotes after EscapeSql
                // doubles its quotes.
                param = @"set quoted_identifier off exec prDepletionDataDumpDetails '" + EscapeSql(strLoginId) + @"','" + EscapeSql(strDistributor) + @"','" + EscapeSql(fromDate) + @"','" + EscapeSql(toDate) + @"'";

                // Mono's System.Web does not wait for an async void handler, so the page waits for the query here.
                ds = GetDataSetAsync(ConfigurationManager.AppSettings["SqlConnectionString"], param, "DepletionDataDump").Result;

                #endregion
                // Saved even when no rows come back. btnExport_Click and btnCSV_Click read this
                // entry on later postbacks instead of querying again.
                Session["dsDepletionDataDump"] = ds;

                #region Display
                // The export buttons are enabled only in this branch, when the first table has at
                // least one row.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    string html = ConvertDataTableToHTMLReport(ds.Tables[0]);
                    lblReport.Text = html;
                    lblCriteria.Text = criteria;
                    btnExport.Enabled = true;
                    btnCSV.Enabled = true;
                    // The criteria stored here is what ConvertDataTableToHTML and the Excel export
                    // print above the data.
                    Session["DepletionDataDumpReportCriteria"] = final;
                    lblCriteria.Text = criteria;
                }
                else
                {
                    lblErrorMsg.Text = "Data not found";
                    lblErrorMsg.Visible = true;
                }
                #endregion
            }
        }
        catch (Exception ex)
        {
            // Failures from validation, the query (which arrives wrapped in an AggregateException
            // from .Result) or rendering are only logged; the page shows no error text for them.
            export.WriteToLog("DepletionDataDump.aspx page, btnGo_Click function", ex.Message);
        }

    }

    /// <summary>
    /// Wraps a blocking SqlDataAdapter.Fill in Task.Run. The second argument is used as command
    /// text, so btnGo_Click passes its whole exec batch here.
    /// </summary>
    public Task<DataSet> GetDataSetAsync(string sConnectionString, string ProcName, string TableName)
    {
        // This try covers only the creation of the task. An error thrown inside Fill is stored in
        // the returned task and surfaces where the caller reads .Result, so the null return is
        // reached only if Task.Run itself throws.
        try
        {
            return Task.Run(() =>
            {
                DataSet dsTemp = new DataSet();
                using (SqlDataAdapter dtAdapter = new SqlDataAdapter(ProcName, sConnectionString))
                {
                    dtAdapter.SelectCommand.CommandTimeout = 15000 /*seconds*/;
                    // Fill opens and closes the connection itself. The table is named TableName,
                    // but the callers read it as Tables[0].
                    dtAdapter.Fill(dsTemp, TableName);
                    return dsTemp;
                }
            });
        }
        catch (Exception ex)
        {
            export.WriteToLog("DepletionDataDump.aspx page, GetDataSetAsync function", ex.Message);
            return null;
        }
    }
    #endregion

    #region btnClear
    /// <summary>
    /// Resets the inputs, the labels and both session entries, and disables the export buttons so
    /// they cannot run against the cleared result.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        lstDistributor.ClearSelection();
        btnExport.Enabled = false;
        btnCSV.Enabled = false;
        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;
        txtSeperator.Text = string.Empty;
        Session["dsDepletionDataDump"] = null;
        lblErrorMsg.Text = string.Empty;
        lblReport.Text = string.Empty;
        lblCriteria.Text = string.Empty;
        Session["DepletionDataDumpReportCriteria"] = null;
    }
    #endregion

    #endregion

    #region "Reports"

    #region Excel
    /// <summary>
    /// Export Report to excel
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Event Argument</param>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        #region Variable
        // Uses the DataSet that btnGo_Click saved. If Go has not run since the last Clear, this is
        // null and nothing is exported.
        DataSet ds = (DataSet)Session["dsDepletionDataDump"];
        string ExportURL = string.Empty;
        string strFilePath = string.Empty;
        string strFileName = string.Empty;
        string script = string.Empty;
        string reportID = string.Empty;
        bool isExcel = false;
        #endregion

        #region Try
        try
        {
            if (ds != null)
            {
                // Session IsExcel picks the output: true builds a workbook through Export, and
                // false writes the HTML table into a .xls file.
                isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

                if (isExcel)
                {
                    reportID = "DepletionDataDump Report";
                    strFileName = string.Empty;

                    #region Settings
                    // The workbook extension is read from the Settings row with id FileExtension,
                    // so the file name ends with whatever text that row holds.
                    string extension = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                    #endregion

                    // The name holds the day and a unique suffix, for example
                    // SalesData20240315_<guid>.xlsx, so each export gets its own file.
                    strFileName = "SalesData" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMdd")) + "_" + Guid.NewGuid().ToString("N") + "." + extension;
                    string pathOfExcel = Server.MapPath("~/ManualExcelsheet");
                    strFilePath = Path.Combine(pathOfExcel, strFileName);

                    ExportURL = "ManualExcelsheet/" + strFileName;
                    // Receives the session DataSet, the company name and the stored criteria. The
                    // flags and the date-time format are passed through to Export as fixed values.
                    export.GenerateExcelUsingExcelObject((DataSet)Session["dsDepletionDataDump"], strFilePath, (string)Session["CompName"], reportID, "", "", (string)Session["DepletionDataDumpReportCriteria"], true, true, "dd/MM/yyyy HH:mm:ss");


                    // The URL is relative to the page and points into the same ManualExcelsheet
                    // folder the file was written to.
                    script = "<script language=JavaScript>window.open('" + ExportURL + "','SalesData','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                    // The key clientScript is shared by all three exports, and only the first
                    // registration in a request is emitted.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(GetType(), "clientScript", script);
                    }
                }
                else
                {
                    string htmlID = DepletionDataDumpId.Value.ToString();
                    // Renders the criteria row, the cleaned headers and the cell values as one
                    // HTML table string.
                    string html = ConvertDataTableToHTML(ds.Tables[0], htmlID);
                    string script1 = string.Empty;

                    #region Settings
                    strFileName = "SalesData_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMdd")) + "_" + Guid.NewGuid().ToString("N") + ".xls";
                    #endregion

                    // This file is written with AppendText; its unique name keeps earlier output out of it.
                    strFilePath = Server.MapPath(strFileName);

                    StringWriter stringWrite = new StringWriter();
                    HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                    // This file goes in the page's own folder, not in ManualExcelsheet, because
                    // MapPath resolves a bare file name relative to the current request path. The
                    // window.open below uses the same bare name.
                    StreamWriter writer = File.AppendText(strFilePath);
                    writer.WriteLine(html);
                    writer.Close();

                    script1 = "<script language=JavaScript>window.open('" + strFileName + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(GetType(), "clientScript", script1);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when one is set; otherwise it logs the
            // exception's own message.
            export.WriteToLog("DepletionDataDump.aspx page, btnExport_Click function", (ex.InnerException ?? ex).Message);
        }
        #endregion
    }

    /// <summary>
    /// Builds the table for the HTML-based .xls export. Unlike ConvertDataTableToHTMLReport, it
    /// adds the session criteria and keeps date values as they came from the DataSet.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();
        string strValues = string.Empty;
        string strHeaders = string.Empty;
        string strCriteria = string.Empty;
        int iCol = 0;

        if (Session["DepletionDataDumpReportCriteria"] != null)
        {
            strCriteria = (string)Session["DepletionDataDumpReportCriteria"];
        }

        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        // The criteria already holds <b> markup with encoded dates, so it is appended without
        // encoding, directly inside a row.
        strHTMLBuilder.Append("<tr>" + strCriteria + "</tr>");
        strHTMLBuilder.Append("<tr>");

        for (int i = iCol; i < dt.Columns.Count; i++)
        {
            strHeaders = dt.Columns[i].ColumnName;
            if (strHeaders.Contains("{") && strHeaders.Contains("}"))
            {
                // Remove starts at '{' and takes IndexOf('}') + 1 characters, so a header such as
                // {1}Qty loses its first three characters and becomes Qty.
                strHeaders = strHeaders.Remove(strHeaders.IndexOf('{'), strHeaders.IndexOf('}') + 1);
            }
            strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(strHeaders) + "</td>");
        }
        strHTMLBuilder.Append("</tr>");

        for (int j = 0; j < dt.Rows.Count; j++)
        {
            DateTime myDateTime;
            strHTMLBuilder.Append("<tr>");
            for (int k = 0; k < dt.Columns.Count; k++)
            {
                strValues = dt.Rows[j][k].ToString();
                // Both branches write the same encoded text; a value that parses as a date only
                // gets a trailing space before the cell closes.
                if (DateTime.TryParse(strValues.Trim(), out myDateTime))
                {
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(strValues) + " </td>");
                }
                else
                {
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[j][k].ToString()) + "</td>");
                }

            }
            strHTMLBuilder.Append("</tr>");
        }
        strHTMLBuilder.Append("</table>");
        return strHTMLBuilder.ToString();
    }

    /// <summary>
    /// Builds the on-page table with the TableHeader and TableCell CSS classes and no criteria row.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();
        string strValues = string.Empty;
        string value = string.Empty;
        DateTime myDateTime;
        string format = "dd/MM/yyyy HH:mm:ss";
        string result = string.Empty;

        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

        // Append the header row. 
        strHTMLBuilder.Append("<tr class=\"TableHeader\">");
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            strValues = dt.Columns[j].ColumnName;
            if (strValues.Contains("{") && strValues.Contains("}"))
            {
                strValues = strValues.Remove(strValues.IndexOf('{'), strValues.IndexOf('}') + 1);
            }
            strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(strValues) + "</td>");
        }

        strHTMLBuilder.Append("</tr>");

        //  Append the DataRows.
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr  class=\"TableCell\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                value = dt.Rows[i][j].ToString();

                // Any non-empty value that DateTime.TryParse accepts under the current culture is
                // rewritten as dd/MM/yyyy HH:mm:ss, so a date with no time part gets 00:00:00.
                if (!string.IsNullOrEmpty(value) && DateTime.TryParse(value, out myDateTime) && !string.IsNullOrEmpty(format))
                {
                    result = myDateTime.ToString(format);
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(result.ToString().Trim()) + "</td>");
                }
                else
                {
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(value) + "</td>");
                }
            }
            strHTMLBuilder.Append("</tr>");
        }
        strHTMLBuilder.Append("</table>");
        return strHTMLBuilder.ToString();

    }


    #endregion

   
    #region CSV
    /// <summary>
    /// Writes the session DataSet as a delimited file in ManualExcelsheet and opens it. If Go has
    /// not run, ds is null, the loop throws, and the catch shows the error message.
    /// </summary>
    protected void btnCSV_Click(object sender, EventArgs e)
    {
        string s = "";
        string strCSVFileName = string.Empty;
        string strFilePath = string.Empty;
        string script = string.Empty;
        string ExportURL = string.Empty;

        try
        {
            #region Settings
            strCSVFileName = "SalesData" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMdd")) + "_" + Guid.NewGuid().ToString("N") + ".csv";
            string pathOfExcel = Server.MapPath("~/ManualExcelsheet");
            strFilePath = Path.Combine(pathOfExcel, strCSVFileName);
            // With append set to false, the writer creates the file or overwrites one of the same
            // name.
            System.IO.StreamWriter CSVFile = new System.IO.StreamWriter(strFilePath, false);
            DataSet ds = (DataSet)Session["dsDepletionDataDump"];
            #endregion

            ExportURL = "ManualExcelsheet/" + strCSVFileName;


            s = "";
            // The header line is always comma-separated and unquoted, whatever separator the user
            // typed.
            for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
            {
                s = s + ds.Tables[0].Columns[i].ColumnName + ",";
            }
            if (s.Length > 0)
            {
                s = s.Substring(0, s.Length - 1);
                CSVFile.Write(s);
                CSVFile.Write(CSVFile.NewLine);
            }
            string Seperator;
            // An empty or all-blank box falls back to a comma. Otherwise the text is used
            // untrimmed, so spaces typed around a separator are kept.
            if (txtSeperator.Text.Trim() == "" || txtSeperator.Text.Trim() == null)
            {
                Seperator = ",";
            }
            else
            {
                Seperator = txtSeperator.Text;
            }

            DateTime myDateTime;
            string result = string.Empty;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                s = "";
                result = string.Empty;
                for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
                {
                    // Date-parsable values get the same dd/MM/yyyy HH:mm:ss form as the on-page
                    // table, and every value is wrapped in double quotes.
                    if (!string.IsNullOrEmpty(dr[k].ToString()) && DateTime.TryParse(dr[k].ToString(), out myDateTime))
                    {
                        result = myDateTime.ToString("dd/MM/yyyy HH:mm:ss");
                        s = s + "\"" + result.ToString().Trim() + "\"" + Seperator;
                    }
                    else
                    {
                        s = s + "\"" + dr[k].ToString() + "\"" + Seperator;
                    }
                }
                if (s.Length > 0)
                {
                    // Drops one trailing character, which is the last separator when the separator
                    // is a single character; with ";", the row "a";"b"; becomes "a";"b".
                    s = s.Substring(0, s.Length - 1);
                    CSVFile.Write(s);
                    CSVFile.Write(CSVFile.NewLine);
                }
            }
            // Buffered text is written out only when the writer is flushed or closed, so this must
            // happen before the browser requests the file.
            CSVFile.Close();

            script = "<script language=JavaScript>window.open('" + ExportURL + "','DepletionDataDump','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", script);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DepletionDataDump.aspx.cs :btnCSV_Click()", ex.ToString());
            lblErrorMsg.Text = "Error while exporting report";
        }

    }
    #endregion

    #endregion

  
}
