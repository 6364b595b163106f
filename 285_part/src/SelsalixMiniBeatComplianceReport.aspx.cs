/*
 * Builds a monthly beat compliance report. On the first load it puts the current month in the date
 * box and fills the user list from prGetUserChildren for the logged-in user. The include-all
 * checkbox refills that list. btnGo runs the report procedure over ODBC with the month, the
 * selected users and an area condition. It renders the rows as HTML and keeps the DataSet, the
 * criteria and a timestamp key in Session. The Excel, CSV and text exports and the favourite link
 * read those Session entries, so they only produce output after a report has been run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;

public partial class SelsalixMiniBeatComplianceReport : System.Web.UI.Page
{
    Export export = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Read when the page object is created on each request, and used by getUser to load the user
    /// list.
    /// </summary>
    string strConnetionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
    string strQuery = string.Empty;
    /// <summary>
    /// Set from Session["LoginId"] in Page_Load on every request. Page_Load runs before postback
    /// event handlers, so the checkbox handler and btnGo see the value.
    /// </summary>
    string strLoginId = string.Empty;

    string ControlId = "";
    string reportTitle = "";
    /// <summary>
    /// Page fields do not survive between requests, so btnGo also saves this key in
    /// Session["BeatDtTimeStamp"], and the favourite link reads it back from there.
    /// </summary>
    string dtTimeStamp = string.Empty;



    protected void Page_Load(object sender, EventArgs e)
    {
        DateTime ServerDate = DateTime.Today;
        DateTime ServerDate1;
        Report report = new Report();

        try
        {
            strLoginId = (string)Session["LoginId"];
            DataTable dt = new DataTable();
            // Disabled on every load. Click handlers run after Page_Load, so btnGo can enable it
            // again when rows are found. The link is therefore active only in the response that
            // shows a report.
            lnkBtnFavoutrite.Enabled = false;
            if (!IsPostBack)
            {
                ServerDate1 = new DateTime(ServerDate.Year, ServerDate.Month, 1);
                // Gives the month text from Report.getMonthInWords, a dash and the four-digit year
                // of the first of the current month. btnGo prefixes "01-" to this text to parse it
                // as a date.
                txtFromDate.Text = report.getMonthInWords(ServerDate1.Month).ToString() + "-" + ServerDate1.Year.ToString();

                // The batch drops any leftover temp table, creates it, fills it through INSERT
                // EXEC, selects Id and Name, and drops it again. INSERT EXEC needs the procedure's
                // result columns to match this table's eight columns.
                string strSqlMain = "IF OBJECT_ID('tempdb..#UserIdOfBCR') IS NOT NULL \r\n                             Drop TABLE #UserIdOfBCR\r\n                          \r\n                            CREATE TABLE #UserIdOfBCR\r\n                            (\r\n                               Usercode varchar(15),\r\n                               UserName Nvarchar(500),\r\n                               ShortName Nvarchar(255),\r\n                               ParentCode Varchar(15),\r\n                               ParentName Nvarchar(500),\r\n                               ParentShortName Nvarchar(255),\r\n                               Branch Nvarchar(255),\r\n\t                           UserType Nvarchar(10)\r\n                            ) ";
                // Single quotes in the login id are doubled so it stays inside the SQL literal, so
                // a'b becomes a''b. A null login id becomes an empty string.
                strSqlMain += " Insert into #UserIdOfBCR exec prGetUserChildren '" + (strLoginId ?? string.Empty).Replace("'", "''") + "' ";
                strSqlMain += "select USERCODE as Id ,USERNAME as Name from #UserIdOfBCR ";
                strSqlMain += "IF OBJECT_ID('tempdb..#UserIdOfBCR') IS NOT NULL \r\n                             Drop TABLE #UserIdOfBCR ";
                getUser(strSqlMain);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, Page_Load() function", ex.Message);
        }
    }

    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        // Convert.ToString turns a missing session entry into an empty string, so without a prior
        // Go the ID parameter is empty.
        dtTimeStamp = System.Convert.ToString(Session["BeatDtTimeStamp"]);

        string rptName = string.Empty;
        string controlId = "594";
        string strRptName = "Beat Compliance Report_";

        DateTime dtToday = DateTime.Now;
        DateTime ServerDateCurrentdate = DateTime.Parse(dtToday.ToString());
        // DateTime.Parse of the current time's culture string drops fractions of a second. The hh
        // in the format is the 12-hour clock with no AM/PM marker, so 2 and 14 o'clock give the
        // same digits.
        rptName = strRptName + System.Convert.ToString(ServerDateCurrentdate.ToString("yyyyMMMddhhmmss"));

        String url1 = "AddFavouriteReport.aspx?ControlId=" + controlId + "&RptTitle=" + rptName + "&selection=''&ReportHead=''&ID=" + dtTimeStamp;

        // Opens an empty named window with fixed size and position, then points it at the
        // favourite page and focuses it. The script is written straight into the response.
        string blankWindow = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + url1 + "\";mywin.focus();</script>";
        Response.Write(blankWindow);


    }

    protected void MyLnkButton_Click(object sender, EventArgs e)
    {

        try
        {
            // Registers a startup script so the postback response calls the client function
            // getAreaTree when it loads. The "alert" key stops the same script being added twice
            // in one response.
            ClientScript.RegisterStartupScript(this.GetType(), "alert", "getAreaTree();", true);
        }
        catch (OdbcException ex)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs btnGetAreaTree_Click()", ex.ToString());
        }

    }

    protected void getUser(string strQuery)
    {
        try
        {
            // With no DataMember set, the list binds to the first table of the DataSet, using Id
            // as the value and Name as the text. If the query fails, the error is logged and the
            // list keeps its previous items.
            DataSet dsUserName = genClass.ExecuteSQL(strConnetionString, strQuery);
            lstUser.DataSource = dsUserName;
            lstUser.DataValueField = "Id";
            lstUser.DataTextField = "Name";
            lstUser.DataBind();
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, getUser() function", ex.Message);
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        string userId = string.Empty;
        string fromdt = string.Empty; string todt = string.Empty;
        DataSet dsHistoryDb = new DataSet();
        string strCriteria = string.Empty; string strUsernames = string.Empty;
        lblReport.Text = "";
        string filteredAreaCode = string.Empty; string DunCondition = string.Empty;
        OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            fromdt = txtFromDate.Text;
            todt = txtToDate.Text;

            bool isValid = true;

            // Only the month is required. The to-date box may be empty, and its text is passed to
            // the procedure as it is.
            if (string.IsNullOrEmpty(fromdt))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
                isValid = false;
            }
            if (isValid)
            {
                strCriteria += "<b>From Date:</b> " + fromdt;

                string Month = fromdt.Split('-')[0].ToString();
                //includes full year
                string Year = fromdt.Split('-')[1].ToString();

                lblErrorMsg.Text = string.Empty;
                //For getting  the users from multiselect control
                strUsernames = string.Empty;
                string strTemp = strCriteria;
                strUsernames = string.Empty;
                strCriteria += " <b>User Name:</b>";
                foreach (ListItem li in lstUser.Items)
                {
                    if (li.Selected)
                    {
                        // Each selected value is wrapped in doubled quotes and followed by a
                        // comma. For example, U1 and U2 give ''U1'',''U2'', after the last comma
                        // is trimmed. Before the call this collapses to 'U1','U2'.
                        userId += "''" + li.Value + "'',";
                        strUsernames += li.Text + ",";
                    }
                }
                // When no user is selected, userId stays empty, the criteria text says All, and an
                // empty string goes to the procedure.
                if (userId.Length > 0)
                {
                    userId = userId.Substring(0, userId.Length - 1);
                    strUsernames = strUsernames.Substring(0, strUsernames.Length - 1);
                    strCriteria += "[" + strUsernames + "],";
                }
                else
                {
                    strCriteria += "All,";
                }


                //Getting Area ID
                strUsernames = string.Empty;
                string filterStr;


                // The area filter applies only when the area name box has text, but the ids come
                // from txtAreaID as a comma-separated list. For example, 12,34 becomes "
                // AreaParentId like (''%12%'') or AreaParentId like (''%34%'') or". Trimming the
                // last two characters removes the final "or". Quotes inside an id are quadrupled,
                // so they are still doubled after the later collapse of '' to '.
                if (!string.IsNullOrEmpty(txtAreaName.Text))
                {
                    filterStr = txtAreaID.Text;
                    string[] values = filterStr.Split(',');
                    foreach (string s in values)
                    {
                        filteredAreaCode += " AreaParentId like (''%" + s.Replace("'", "''''") + "%'') or";
                    }
                    if (filteredAreaCode.Length > 0)
                    {
                        DunCondition = filteredAreaCode.Substring(0, filteredAreaCode.Length - 2);
                    }

                }
                SqlConnection conn1 = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);
                strCriteria = "<b>Beat Compliance Report</b><br>" + strCriteria;
                strTemp = "<b>Beat Compliance Report</b><br>" + strTemp;

                // The month text is parsed in the current culture after "01-" is added in front.
                // Text that does not parse throws, and the exception is logged below, so no report
                // is produced.
                string month3 = Convert.ToDateTime("01-" + fromdt).ToString("MMM yyyy");
                DateTime date1 = DateTime.ParseExact(month3, "MMM yyyy", System.Globalization.CultureInfo.CurrentCulture);
                int last3Month = date1.Month;
                // A plain-text summary of the parameters, stored below under Session["selection" +
                // key].
                string Table1 = "LoginUserID:" + strLoginId;
                Table1 = Table1 + " UserId:" + userId;
                Table1 = Table1 + " FromDate:" + fromdt;
                Table1 = Table1 + " ToDate:" + todt;
                Table1 = Table1 + " AreaCode:" + DunCondition;
                // QUOTED_IDENTIFIER is turned off in the same batch as the EXEC. ODBC binds the ?
                // markers by position, so the names given to AddWithValue are ignored and the
                // order of the Add calls must match the procedure's parameter order.
                OdbcDataAdapter da = new OdbcDataAdapter("set quoted_identifier off exec prSelsalixMiniBeatComplianceReport ?,?,?,?,?", conn);
                da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                // Turns the doubled quotes built above back into single quotes. For example,
                // ''U1'',''U2'' becomes 'U1','U2'.
                da.SelectCommand.Parameters.AddWithValue("@UserId", userId.Replace("''", "'"));
                da.SelectCommand.Parameters.AddWithValue("@FromDate", fromdt);
                da.SelectCommand.Parameters.AddWithValue("@ToDate", todt);
                da.SelectCommand.Parameters.AddWithValue("@AreaCode", DunCondition.Replace("''", "'"));
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs :btnGo_Click() Exicuting SP : ", da.SelectCommand.CommandText.ToString());
                // A timeout of zero makes the command wait without limit.
                da.SelectCommand.CommandTimeout = 0;
                // Fill opens the closed connection itself and closes it afterwards. The result
                // goes into a table named Data.
                da.Fill(dsHistoryDb, "Data");

                // Stored even when no rows come back. The exports and screens read the first table
                // of this DataSet, including its first column, which holds the row id.
                Session["dsBeatReport"] = dsHistoryDb;
                if (dsHistoryDb.Tables[0].Rows.Count > 0)
                {
                    string returnValue = ConvertDataTableToHTMLReport(dsHistoryDb.Tables[0]);
                    lblReport.Text = returnValue;
                    lnkBtnFavoutrite.Enabled = true;
                }
                else
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Data not found";
                    lblErrorMsg.Font.Size = 10;
                }


            // Criteria HTML that the Excel export places as its first row and the text export
            // passes as the filter text.
            Session["BeatReportCriteria"] = strCriteria;

            string strRptName;
            DateTime dtToday = DateTime.Now;
            DateTime ServerDateCurrentdate = DateTime.Parse(dtToday.ToString());
            strRptName = Convert.ToString(ServerDateCurrentdate.ToString("yyyyMMMddhhmmss"));


            // The key combines the session UserId with the timestamp. It names the per-report
            // session entries and is kept for the favourite link.
            dtTimeStamp = (string)Session["UserId"] + strRptName;
            Session["BeatDtTimeStamp"] = dtTimeStamp;
            Session["fvrowGrp" + dtTimeStamp] = "";
            Session["selection" + dtTimeStamp] = Table1;

            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, btnGo_Click() function", ex.Message);
        }
    }

    protected void btnClear_Click(object sender, EventArgs e)
    {
        // Clears the inputs and drops the stored report and criteria, so the export buttons
        // produce nothing until Go runs again.
        lstUser.ClearSelection();
        chkIncludeAll.Checked = false;
        txtAreaID.Text = string.Empty;
        txtAreaName.Text = string.Empty;
        txtFromDate.Text = string.Empty;
        Session["dsBeatReport"] = null;
        lblErrorMsg.Text = string.Empty;
        lblReport.Text = string.Empty;
        Session["BeatReportCriteria"] = null;

    }

    protected void btnExport_Click(object sender, EventArgs e)
    {
        DataSet dsBeatReport = (DataSet)Session["dsBeatReport"];
        string reportFinal = string.Empty;
        try
        {
            if (dsBeatReport != null)
            {

                reportFinal = "Beat Compliance Report";
                string reportId = BeatReportId.Value.ToString();
                string retValue = ConvertDataTableToHTML(dsBeatReport.Tables[0], reportId);
                string exportFomat = string.Empty; string excelUrl = string.Empty; string script = string.Empty;

                // The file name is the user name, the report title and a timestamp with an .xls
                // extension. Server.MapPath resolves it relative to this page, and the browser
                // opens it by the same relative name.
                exportFomat = (string)Session["UserName"] + "_" + reportFinal + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                excelUrl = Server.MapPath(exportFomat);
                // An existing file with the same name is deleted first because AppendText would
                // otherwise add to it.
                if (File.Exists(excelUrl))
                    File.Delete(excelUrl);

                System.IO.StringWriter StrWr = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWr = new System.Web.UI.HtmlTextWriter(StrWr);

                System.IO.StreamWriter sw = System.IO.File.AppendText(excelUrl);
                // The file holds the HTML table text under an .xls name. SaveAsExcel runs on it
                // only when Session["IsExcel"] holds text that Convert.ToBoolean reads as true.
                sw.WriteLine(retValue);
                sw.Close();
                bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (IsExcel == true)
                {
                    genClass.SaveAsExcel(excelUrl);
                }
                script = "<script language=JavaScript>window.open('" + exportFomat + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // The window-opening script is registered once per response under the clientScript
                // key.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", (script));
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx page, btnExport_Click function", (ex.InnerException ?? ex).Message);
        }

    }

    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        String strColData = string.Empty; string strRetColData = string.Empty;
        string filterValue = string.Empty;
        // Column 0 is left out of both the header row and the data rows.
        int startColumns = 1;
        if (Session["BeatReportCriteria"] != null)
        {
            filterValue = (string)Session["BeatReportCriteria"];
        }
        builder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        // The stored criteria HTML is placed as the table's first row, ahead of the column
        // headings.
        builder.Append("<tr>" + filterValue + "</tr>");
        builder.Append("<tr>");
        for (int j = startColumns; j < dt.Columns.Count; j++)
        {
            strColData = dt.Columns[j].ColumnName;
            if (strColData.Contains("{") && strColData.Contains("}"))
            {
                // Remove takes a start index and a count, and the count here is the closing
                // brace's index plus one. For example, {x}Sales has a brace at 0 and another at 2,
                // so 3 characters are removed, leaving Sales.
                strColData = strColData.Remove(strColData.IndexOf('{'), strColData.IndexOf('}') + 1);
            }
            builder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + strColData + "</td>");
        }
        builder.Append("</tr>");

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            DateTime dt1;
            builder.Append("<tr>");
            for (int j = 1; j < dt.Columns.Count; j++)
            {

                strColData = dt.Rows[i][j].ToString();
                // Cells that parse as dates get a trailing space inside the cell. All other cells
                // are written as their raw text.
                if (DateTime.TryParse(strColData.Trim(), out dt1))
                {
                    builder.Append("<td>" + strColData + " </td>");
                }

                else
                {
                    builder.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
                }

            }
            builder.Append("</tr>");
        }
        builder.Append("</table>");
        return builder.ToString();
    }

    /// <summary>
    /// Renders the on-screen table. Column 0 is not shown but supplies the id for the drill-down
    /// links. Heading names are written unencoded, and cell values are HTML-encoded.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        String strColData = string.Empty; string strRetColData = string.Empty;
        builder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        builder.Append("<tr class=\"TableHeader\">");
        for (int j = 1; j < dt.Columns.Count; j++)
        {

            strColData = dt.Columns[j].ColumnName;
            if (strColData.Contains("{") && strColData.Contains("}"))
            {
                strColData = strColData.Remove(strColData.IndexOf('{'), strColData.IndexOf('}') + 1);
            }
            builder.Append("<td>" + strColData + "</td>");
        }
        builder.Append("</tr>");

        //building the data in the rows
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            builder.Append("<tr  class=\"TableCell\">");

            for (int j = 1; j < dt.Columns.Count; j++)
            {

                strRetColData = dt.Rows[i][j].ToString();

                // Matches the UNCOVERED column regardless of letter case. A value above zero
                // becomes a link that calls myFunction with UncoveredRouteDetails.aspx and the
                // URL-encoded id from column 0. Text that is not an integer makes Convert.ToInt32
                // throw, and btnGo's catch logs it.
                if (dt.Columns[j].ColumnName.ToString().ToUpper() == "UNCOVERED")
                {
                    if (!string.IsNullOrEmpty(strRetColData) && (Convert.ToInt32(strRetColData) > 0))
                    {
                        builder.Append("<td><b><a href= \"javascript: myFunction('UncoveredRouteDetails.aspx?ID=" + HttpUtility.UrlEncode(dt.Rows[i][0].ToString()) + "')\" > " + HttpUtility.HtmlEncode(strRetColData) + "</a></b></td>");
                    }
                    else
                    {
                        builder.Append("<td>" + HttpUtility.HtmlEncode(strRetColData) + "</td>");
                    }
                }
                else
                {
                    builder.Append("<td>" + HttpUtility.HtmlEncode(strRetColData) + "</td>");
                }

            }
            builder.Append("</tr>");

        }
        builder.Append("</table>");

        return builder.ToString();
    }


    protected void chkIncludeAll_CheckedChanged(object sender, EventArgs e)
    {
        string strSqlMain = string.Empty;

        try
        {
            // Checked lists every active user of type 2 or 6. Unchecked lists only those users
            // that fnGetUserChildren returns for the login. Either way the list is rebound, so
            // earlier selections are lost.
            if (chkIncludeAll.Checked)
            {
                strSqlMain = "select UserId as Id,Name from PUSER where Puser.Type in (2,6) and IsActive = 1 order by Name";
            }
            else
            {
                strSqlMain = "select UserId as Id,Name from PUSER inner join (select USERCODE from fnGetUserChildren('" + (strLoginId ?? string.Empty).Replace("'", "''") + "')) as au on PUSER.UserId = au.USERCODE where Puser.Type in (2,6) and IsActive = 1 order by Name";
            }

            getUser(strSqlMain);
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, chkIncludeAll_CheckedChanged() function", ex.Message);
        }
    }

    protected void btnExportCSV_Click(object sender, EventArgs e)
    {
        DataSet HistoryDetailsDataset = (DataSet)Session["dsBeatReport"];

        try
        {
            if (HistoryDetailsDataset != null)
            {

                string fileName = (string)Session["UserName"] + "_BeatComplianceReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                if (Session["BeatReportCriteria"] != null)
                {
                    _ = (string)Session["BeatReportCriteria"];
                }


                // Reads the company name from the COMPANYNAME settings row and passes it to the
                // export as the header.
                string companyName = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where Id='COMPANYNAME'");
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + fileName + ".csv");
                Response.Charset = "";
                Response.ContentType = "application/vnd.csv";
                string val = "";
                // The table is copied before column 0 is removed, so the DataSet in Session keeps
                // its id column for later screens and exports.
                DataTable dtReport = HistoryDetailsDataset.Tables[0].Copy();
                dtReport.Columns.RemoveAt(0);
                dtReport.AcceptChanges();
                val = export.Export_to_CSV(companyName, "Beat Compliance Report", "", "", "", dtReport, true, true);

                Response.Write(val);
                Response.End();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, btnExportCSV_Click() function", ex.Message);
        }
    }

    protected void btnExportTxt_Click(object sender, EventArgs e)
    {
        DataSet HistoryDetailsDataset = (DataSet)Session["dsBeatReport"];
        string FilterValue = string.Empty;

        try
        {
            if (HistoryDetailsDataset != null)
            {

                string fileName = (string)Session["UserName"] + "_BeatComplianceReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                if (Session["BeatReportCriteria"] != null)
                {
                    FilterValue = (string)Session["BeatReportCriteria"];
                }


                string companyName = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where Id='COMPANYNAME'");
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + fileName + ".txt");
                Response.Charset = "";
                Response.ContentType = "application/vnd.text";
                string val = "";
                // The whole DataSet is copied because Export_To_Text takes a DataSet. Removing
                // column 0 from the copy leaves the session copy unchanged.
                HistoryDetailsDataset = HistoryDetailsDataset.Copy();
                DataTable dtReport = HistoryDetailsDataset.Tables[0];
                dtReport.Columns.RemoveAt(0);
                dtReport.AcceptChanges();
                // The stored criteria HTML is passed as the filter text, and it stays empty when
                // no criteria are in Session.
                val = export.Export_To_Text(companyName, "Beat Compliance Report", "", "", FilterValue, HistoryDetailsDataset, true, true);

                Response.Write(val);
                Response.End();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx page, btnExportTxt_Click() function", ex.Message);
        }

    }
}
