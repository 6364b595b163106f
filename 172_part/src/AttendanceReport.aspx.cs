/*
 * Builds a monthly attendance report page for users under the logged-in user. On the first load it
 * fills the month box with the current month and the user list with active users from
 * `fnGetUserChildren`. The Go button runs `prAttendance` over ODBC and shows the first result
 * table as HTML. It also stores the DataSet, the criteria text and a timestamp key in session. The
 * export buttons and the favourites link only read those session entries, so they have effect only
 * after a Go has filled them.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Text;
using System.Data.SqlClient;
using System.IO;
using System.Data.Sql;
using System.Drawing;
using System.Collections.Generic;

public partial class AttendanceReport : System.Web.UI.Page
{
    Export export = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Read from appSettings when the page object is built; used for the user-list query and the
    /// company-name lookups in the CSV and text exports.
    /// </summary>
    string strConnetionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
    string strQuery = string.Empty;

    #region();
    /// <summary>
    /// These fields are reset on every request because the page object is recreated, so values that
    /// must survive a postback are kept in session instead.
    /// </summary>
    string strLoginId = string.Empty;
    string ControlId = "";
    string reportTitle = "";
    string dtTimeStamp = string.Empty;
    #endregion();

    protected void Page_Load(object sender, EventArgs e)
    {
        DateTime CurrentDate = System.DateTime.Today;
        Report obreport = new Report();

        try
        {
            // May be null when the session has no login; each query that embeds it uses `??
            // string.Empty` and doubles single quotes to keep the SQL literal closed.
            strLoginId = (string)Session["LoginId"];
            DataTable dtblData = new DataTable();
            // Disabled on every load; only a Go that returns rows turns it back on in the same
            // response.
            lnkBtnFavoutrite.Enabled = false;
            if (!Page.IsPostBack)
            {
                
                // The first day of the current month; the box text is the month name from
                // `getMonthInWords`, a hyphen and the year, which is the shape `btnGo_Click` later
                // splits on '-'.
                DateTime d = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
                txtFromDate.Text = obreport.getMonthInWords(d.Month) + "-" + d.Year;

                // Limits the list to active `PUSER` rows of Type 2 or 6 that are among the
                // children returned for this login, ordered by name.
                strQuery = " select UserId as Id,Name from PUSER inner join" +
                        " (select USERCODE from fnGetUserChildren('" + (strLoginId ?? string.Empty).Replace("'", "''") + "')) as au" +
                        " on PUSER.UserId = au.USERCODE where Puser.Type in (2,6) and IsActive = 1 order by Name";

                getUser(strQuery); 

            }
        }
        catch (Exception ex)
        {
            // A failure is only logged, so the page still renders with whatever controls were
            // already filled.
            export.WriteToLog("AttendanceReport.aspx page, Page_Load function", ex.Message.ToString());
        }
    }

    # region "Code to save data for favourites..."
    /// <summary>
    /// Attaches the favourites click handler before the base init, so the handler is in place
    /// before postback events are raised.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        this.lnkBtnFavoutrite.Click += new System.EventHandler(this.lnkBtnFavoutrite_Click);
    }
    private void lnkBtnFavoutrite_Click(object sender, System.EventArgs e)
    {
        // Written by `btnGo_Click`; before any Go the session entry is null and `Convert.ToString`
        // gives an empty ID.
        dtTimeStamp = Convert.ToString(Session["AttendanceDtTimeStamp"]);

        ControlId = "592.000";
        // Parsing `DateTime.Now.ToString()` back drops fractions of a second; the format uses the
        // abbreviated month name and 12-hour `hh`, so morning and evening times can give the same
        // stamp.
        reportTitle = "Attendance Report_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));


        string strFinalUrl = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + reportTitle + "&selection=''&ReportHead=''&ID=" + dtTimeStamp;
        // The popup is opened blank and then navigated, and the script is written straight into
        // the response rather than registered with `ClientScript`.
        string strScript1 = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");" + "mywin.location.href=\"" + strFinalUrl + "\";mywin.focus();</script>";
        Response.Write(strScript1);
        return;
    }
    # endregion();

    /// <summary>
    /// Runs the given query through `GenClass.ExecuteSQL` and binds column Id as the value and Name
    /// as the text; on error the list keeps its previous items.
    /// </summary>
    protected void getUser(string strQuery)
    {
        try
        {
            DataSet dsUser = genClass.ExecuteSQL(strConnetionString, strQuery.ToString());
            lstUser.DataSource = dsUser;
            lstUser.DataValueField = "Id";
            lstUser.DataTextField = "Name";
            lstUser.DataBind();
        }
        catch (Exception ex)
        {
            export.WriteToLog("AttendanceReport.aspx page, getUser function", ex.Message.ToString());
        }
    }
    protected void ddlUser_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Validates the month, builds the user filter and criteria text, runs the stored procedure and
    /// saves results and keys to session for the export and favourites handlers.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strUserId = string.Empty;
        string strfromdate = string.Empty;
        string strMonth = string.Empty;
        string strYear = string.Empty;
        string strTodate = string.Empty;
        string strReportCriteria1 = string.Empty;
        string strReportCriteria2 = string.Empty;
        string strSelection = string.Empty;
        DataSet dsdata = new DataSet();

        String strUsersName = string.Empty;
        String strUsersNames = string.Empty;
        string strReportTitle = string.Empty;


        lblReport.Text = "";
        lblCriteria.Text = "";

        OdbcConnection iOdbcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            strfromdate = txtFromDate.Text;
            bool flgcheck = true;
            // An empty month stops here with a message; nothing is queried and the session data
            // from an earlier Go stays as it was.
            if (string.IsNullOrEmpty(strfromdate))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
                flgcheck = false;
            }

            if (flgcheck)
            {

                strReportCriteria1 = strReportCriteria1 + "<b>From Date:</b> " + strfromdate;
                // Expects the month part before the hyphen and the year after it; text without a
                // hyphen makes index 1 throw, which the catch only logs.
                strMonth = strfromdate.Split('-')[0].ToString();
                strYear = strfromdate.Split('-')[1].ToString();

                lblErrorMsg.Text = string.Empty;
                strUsersNames = string.Empty;
                strReportCriteria2 = strReportCriteria1;

                strReportCriteria1 = strReportCriteria1 + " " + "<b>User Name:</b>";
                foreach (ListItem items in lstUser.Items)
                {
                    if (items.Selected == true)
                    {
                        // Each value gets doubled quotes and any inner quote is quadrupled because
                        // the list is itself placed inside a quoted literal in the exec string.
                        // For example, selected values 5 and 7 build ''5'',''7'', and the
                        // procedure receives '5','7'.
                        strUserId = strUserId + "''" + items.Value.Replace("'", "''''") + "'',";
                        strUsersNames = strUsersNames + items.Text + ",";
                    }
                }
                // Drops the trailing comma from both lists; with nothing selected the user filter
                // stays empty and the criteria read "All".
                if (strUserId.Length > 0)
                {
                    strUserId = strUserId.Substring(0, strUserId.Length - 1);
                    strUsersNames = strUsersNames.Substring(0, strUsersNames.Length - 1);
                    strReportCriteria1 = strReportCriteria1 + "[" + strUsersNames + "],";
                }
                else
                {
                    strReportCriteria1 = strReportCriteria1 + "All,";
                }

                strUsersNames = string.Empty;

                SqlConnection sqlConn = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);

                // Criteria1, with the user names, goes to session for the exports; criteria2, with
                // only the month, is what the page shows.
                strReportCriteria1 = "<b>Attendance Report</b>" + "<br>" + strReportCriteria1;
                strReportCriteria2 = "<b>Attendance Report</b>" + "<br>" + strReportCriteria2;

                

                // Prefixing "01-" turns the month-year text into a full date; formatting it as
                // "MMM yyyy" and parsing it back yields the month number 1 to 12 passed to the
                // procedure.
                DateTime strFromDate = Convert.ToDateTime("01-" + strfromdate);
                string monthString = strFromDate.ToString("MMM yyyy");
                DateTime monthDate = DateTime.ParseExact(monthString, "MMM yyyy", System.Globalization.CultureInfo.CurrentCulture);
                int monthNumber = monthDate.Month;

                // A plain-text record of the inputs, stored under the timestamp key below for the
                // favourites page.
                strSelection = "LoginUserID:" + strLoginId;
                strSelection = strSelection + " UserId:" + strUserId;
                strSelection = strSelection + " MonthNo:" + monthNumber;
                strSelection = strSelection + " Year:" + strYear;

                // `quoted_identifier off` lets double quotes act as string delimiters in this
                // batch; all four arguments go in as quoted literals, with the user list already
                // escaped above.
                strQuery = "set quoted_identifier off exec prAttendance " + "'" + (strLoginId ?? string.Empty).Replace("'", "''") + "','" + strUserId + "'," + "'" + monthNumber + "'" + "," + "'" + strYear.Replace("'", "''") + "'";

                
                OdbcDataAdapter OdbcDtAdap = new OdbcDataAdapter(strQuery, iOdbcConn);
                // A timeout of 0 means the command waits with no time limit.
                OdbcDtAdap.SelectCommand.CommandTimeout = 0;
                OdbcDtAdap.Fill(dsdata, "Data");
                // Stored before the row check, so the export buttons work on this result even when
                // it has no rows.
                Session["dsAttendanceLogReport"] = dsdata;
   
                if (dsdata.Tables[0].Rows.Count > 0)
                {
                    // Only the first result table is shown; extra tables from the procedure are
                    // kept in session but not rendered.
                    String dspLData = ConvertDataTableToHTMLReport(dsdata.Tables[0]);
                    lblReport.Text = dspLData;
                    lnkBtnFavoutrite.Enabled = true;
                }
                else
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Data not found";
                    lblErrorMsg.Font.Size = 10;
                };

               

                Session["AttendanceLogReportCriteria"] = strReportCriteria1;
                lblCriteria.Text = strReportCriteria2;

                // The key is the session UserId followed by the time stamp;
                // `lnkBtnFavoutrite_Click` reads it back to pass as the ID of the favourite.
                strQuery = Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
                dtTimeStamp = Session["UserId"] + strQuery;
                Session["AttendanceDtTimeStamp"] = dtTimeStamp;
                Session["fvrowGrp" + dtTimeStamp] = "";
                Session["selection" + dtTimeStamp] = strSelection;
               

            };
        }
        catch (Exception ex)
        {
            export.WriteToLog("AttendanceLogReport.aspx page, btnGo_Click function", ex.Message.ToString());
        }
    }

    /// <summary>
    /// Clears the inputs, the output labels and the session DataSet and criteria, so the export
    /// handlers do nothing until Go runs again.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        lstUser.ClearSelection();
        chkIncludeAll.Checked = false;
        txtFromDate.Text = string.Empty;
        Session["dsAttendanceLogReport"] = null;
        lblErrorMsg.Text = string.Empty;
        lblReport.Text = string.Empty;
        lblCriteria.Text = string.Empty;

        Session["AttendanceLogReportCriteria"] = null;
    }
    /// <summary>
    /// Writes the HTML table to a .xls-named file under the application path, optionally converts
    /// it with `SaveAsExcel`, and registers a script that opens it in a new window.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        DataSet dsdata = (DataSet)Session["dsAttendanceLogReport"];
        string strReportTitle = string.Empty;

        try
        {
            if (dsdata != null)
            {
                String ReportId = AttendanceReportId.Value.ToString();
                String resultHTML = ConvertDataTableToHTML(dsdata.Tables[0], ReportId);

                string strPageURL = string.Empty;
                string strSaveFile = string.Empty;
                string strMyScr = string.Empty;
               
                    // `strReportTitle` is still empty here, so the name is the session user name,
                    // two underscores and the time stamp.
                    strPageURL = Session["UserName"] + "_" + strReportTitle + "_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + ".xls";
               
                strSaveFile = Server.MapPath(strPageURL);
                // The earlier file is deleted first because `AppendText` would otherwise add this
                // table to the end of it.
                if (System.IO.File.Exists(strSaveFile))
                {
                    System.IO.File.Delete(strSaveFile);
                }
                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                StreamWriter LogFile = System.IO.File.AppendText(strSaveFile);
                LogFile.WriteLine(resultHTML);
                LogFile.Close();

                // A missing `IsExcel` session entry throws here after the file is already written;
                // the catch logs it and no window script is registered.
                bool blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

                if (blnIsExcel == true)
                {
                    genClass.SaveAsExcel(strSaveFile);
                }
                strMyScr = "<script language=JavaScript>window.open('" + strPageURL + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strMyScr);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("LSAuditLogReport.aspx page, btnExport_Click function", ex.InnerException != null ? ex.InnerException.Message.ToString() : ex.Message.ToString());
        }
    }
    /// <summary>
    /// Builds the export table: a first row holding the session criteria HTML, a styled header row,
    /// then one row per data row.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, String reportId)
    {


        StringBuilder strBuild = new StringBuilder();
        String strData = String.Empty;
        string strHeading = string.Empty;
        string strCriteria = string.Empty;
        int intFrom = 0;
        if (Session["AttendanceLogReportCriteria"] != null)
        {
            strCriteria = (string)Session["AttendanceLogReportCriteria"];
        }

        strBuild.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strBuild.Append("<tr>" + strCriteria + "</tr>");
        strBuild.Append("<tr>");

        for (int j = intFrom; j < dt.Columns.Count; j++)
        {
            strHeading = dt.Columns[j].ColumnName;
            // Removes `IndexOf('}') + 1` characters from the '{' position. For a name that starts
            // with the braced part, such as "{1}Present", that is Remove(0, 3), which leaves
            // "Present".
            if (strHeading.Contains("{") && strHeading.Contains("}"))
            {
                strHeading = strHeading.Remove(strHeading.IndexOf('{'), strHeading.IndexOf('}') + 1);
            }
            strBuild.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + strHeading + "</td>");
        }

        strBuild.Append("</tr>");

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            DateTime dtOut;
            strBuild.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strData = dt.Rows[i][j].ToString();
                // Values that parse as dates get a trailing space before the closing tag; every
                // other value is written as-is.
                if (DateTime.TryParse(strData.Trim(), out dtOut))
                {
                    strBuild.Append("<td>" + strData + " </td>");
                }
                else
                {
                    strBuild.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
                }
                
            }
            strBuild.Append("</tr>");
        }
        strBuild.Append("</table>");
        return strBuild.ToString();
    }


    /// <summary>
    /// On-page version of the table: it uses CSS classes instead of inline styles, has no criteria
    /// row and HTML-encodes each cell value.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {


        StringBuilder strBuild = new StringBuilder();
        String strData = String.Empty;
        string strHeading = string.Empty;

        strBuild.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

        strBuild.Append("<tr class=\"TableHeader\">");

        for (int j = 0; j < dt.Columns.Count; j++)
        {
            strHeading = dt.Columns[j].ColumnName;
            if (strHeading.Contains("{") && strHeading.Contains("}"))
            {
                strHeading = strHeading.Remove(strHeading.IndexOf('{'), strHeading.IndexOf('}') + 1);
            }
            strBuild.Append("<td>" + strHeading + "</td>");
        }

        strBuild.Append("</tr>");

        for (int i = 0; i < dt.Rows.Count; i++)
        {

            strBuild.Append("<tr  class=\"TableCell\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strData = dt.Rows[i][j].ToString();
                                    strBuild.Append("<td>" + HttpUtility.HtmlEncode(strData) + "</td>");
            }
            strBuild.Append("</tr>");
        }
        strBuild.Append("</table>");
        return strBuild.ToString();
    }
    /// <summary>
    /// Checked lists every active Type 2 or 6 user regardless of hierarchy; unchecked goes back to
    /// this login's children. Rebinding replaces the items, so earlier selections are lost.
    /// </summary>
    protected void chkIncludeAll_CheckedChanged(object sender, EventArgs e)
    {
        string strQuery = string.Empty;
        try
        {
            if (chkIncludeAll.Checked)
            {
                strQuery = "select UserId as Id,Name from PUSER where Puser.Type in (2,6) and IsActive = 1 order by Name";

            }
            else
            {
                strQuery = "select UserId as Id,Name from PUSER inner join" +
                        " (select USERCODE from fnGetUserChildren('" + (strLoginId ?? string.Empty).Replace("'", "''") + "')) as au" +
                        " on PUSER.UserId = au.USERCODE where Puser.Type in (2,6) and IsActive = 1 order by Name";
            }

            // `strLoginId` was already set from session by `Page_Load`, which runs before this
            // event on the same postback.
            getUser(strQuery); 

        }
        catch (Exception ex)
        {
            export.WriteToLog("AttendanceReport.aspx page, chkIncludeAll_CheckedChanged function", ex.Message.ToString());
        }

    }
    /// <summary>
    /// Sends the stored first table as a CSV attachment, with the company name from the settings
    /// table and the session criteria as its header.
    /// </summary>
    protected void btnExportCSV_Click(object sender, EventArgs e)
    {
        DataSet dsdata = (DataSet)Session["dsAttendanceLogReport"];
        string strReportTitle = string.Empty;
        string strreporHead = string.Empty;
        try
        {
            if (dsdata != null)
            {
                strReportTitle = Session["UserName"] + "_AttendanceReport_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));

                if (Session["AttendanceLogReportCriteria"] != null)
                {
                    strreporHead = (string)Session["AttendanceLogReportCriteria"];
                }
                string strCompanyName = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where Id='COMPANYNAME'");
                // The response is cleared first so that only the file content follows the
                // attachment header; `Response.End` then stops the rest of the page from
                // rendering.
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + strReportTitle + ".csv");
                Response.Charset = "";
                Response.ContentType = "application/vnd.csv";
                String resultCSV = "";
                DataTable strdt = dsdata.Tables[0];

                resultCSV = export.Export_to_CSV(strCompanyName, "Attendance Report", "", "", strreporHead, strdt, true, true);

                Response.Write(resultCSV);
                Response.End();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("AttendanceReport.aspx page, btnExportCSV_Click function", ex.Message.ToString());
        }
    }
    /// <summary>
    /// Same flow as the CSV export, but it passes the whole DataSet to `Export_To_Text` and names
    /// the file .txt.
    /// </summary>
    protected void btnExportTxt_Click(object sender, EventArgs e)
    {
        DataSet dsdata = (DataSet)Session["dsAttendanceLogReport"];
        string strReportTitle = string.Empty;
        string strreporHead = string.Empty;
        string strreporHead1 = string.Empty;

        try
        {
            if (dsdata != null)
            {
                strReportTitle = Session["UserName"] + "_AttendanceReport_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));

                if (Session["AttendanceLogReportCriteria"] != null)
                {
                    strreporHead = (string)Session["AttendanceLogReportCriteria"];
                }
                
                string strCompanyName = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where Id='COMPANYNAME'");
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + strReportTitle + ".txt");
                Response.Charset = "";
                Response.ContentType = "application/vnd.text";
                String resultCSV = "";
                DataTable strdt = dsdata.Tables[0];

                resultCSV = export.Export_To_Text(strCompanyName, "Attendance Report", "", "", strreporHead, dsdata, true, true);

                Response.Write(resultCSV);
                Response.End();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("AttendanceReport.aspx page, btnExportTxt_Click function", ex.Message.ToString());
        }
    }

}
