/*
 * Builds a monthly attendance report page. Page_Load first checks that the session's login may
 * open this page's URL and sends the user back to Menu.aspx if not. On first load it fills the
 * month box with the current month and the user list with active mobile users returned for the
 * login. btnGo_Click runs prAttendance for the chosen month and users, shows the rows in
 * lblReport, and stores the DataSet, the criteria text and a timestamp key in Session. The export
 * handlers and lnkBtnFavoutrite_Click read those Session values back, and every handler returns at
 * once when Page_Load has set isAccessDenied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Configuration;
using System.Globalization;

namespace pridaTia
{
    public partial class AttendanceReport : System.Web.UI.Page
    {
        #region " Variable Declararations"
        /// <summary>
        /// ASP.NET creates a new Page instance for each request, so these helpers and every field
        /// below start fresh each time; only Session and view state carry values between requests.
        /// </summary>
        Export export = new Export();
        GenClass genClass = new GenClass();
        /// <summary>
        /// btnGo_Click reads the same ConnectionString key, through ConfigurationSettings, and the
        /// export handlers pass it to genClass.ReturnScaler.
        /// </summary>
        string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
        string strQuery = string.Empty;
        string strLoginId = string.Empty;
        string ControlId = "";
        string reportTitle = "";
        /// <summary>
        /// btnGo_Click builds this key from Session["UserId"] plus a time string and stores it in
        /// Session, because the field itself is lost when the request ends; lnkBtnFavoutrite_Click
        /// reads it back from Session.
        /// </summary>
        string dtTimeStamp = string.Empty;
        /// <summary>
        /// Decides which login page the catch in Page_Load redirects to; Convert.ToBoolean of a
        /// missing setting (null) gives false, which selects DynamicLogin.html.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;
        string query;
        #endregion

        #region "control events"
        /// <summary>
        /// Runs during the control's Init, so whatever ucId.Redirect does happens before
        /// Page_Load's access check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// False at the start of every request and set to true only in Page_Load's denied branch;
        /// postback event handlers run after Page_Load, so each one checks this flag first.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {

            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string strFileName;
                // FilePath with every '/' removed is what CONTROLMASTER.Url is compared against,
                // e.g. "/AttendanceReport.aspx" becomes "AttendanceReport.aspx" and
                // "/app/AttendanceReport.aspx" becomes "appAttendanceReport.aspx".
                strFileName = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the login has an access-rights entry for the control
                // whose Url matches this page. ODBC binds the ? markers by position, so UserId
                // must be added before Url; the parameter names play no part.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strFileName.Replace("/", "");
                // Checks whether this page is registered in CONTROLMASTER at all, whatever the
                // user.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strFileName.Replace("/", "");
                // ExecuteScalar gives null when no row comes back. Access is therefore granted
                // when the user holds the right, or when the page has no CONTROLMASTER row; it is
                // denied only for a registered page with no right for this user.
                if ((cm.ExecuteScalar() != null) || (cmdUrl.ExecuteScalar() == null))
                {
                    export.WriteToLog("AttendanceReport.aspx.cs :Page Load ", "User have access rights");
                }
                else
                {
                    // With endResponse false no exception stops the page, so the rest of Page_Load
                    // would still run after this redirect and CompleteRequest: isAccessDenied is set
                    // and Page_Load returns here, and every handler returns at once.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    export.WriteToLog("AttendanceReport.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                export.WriteToLog("AttendanceReport.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the check, such as a failed connection or a
                // Session["LoginId"] that is not a string, sends the user to a login page rather
                // than to Menu.aspx.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }

                export.WriteToLog("AttendanceReport.aspx.cs :Page Load ", ex.ToString());
            }
            // Reached on every allowed request, including postbacks, because only the denied
            // branch returns early.
            DateTime today = DateTime.Today;
            DateTime d;
            Report report = new Report();
            try
            {
                strLoginId = (string)Session["LoginId"];
                DataTable dtAccessRight = new DataTable();
                // Disabled on every load; btnGo_Click runs after Page_Load and enables it again
                // only when the report has rows, so the link is active only on a response that
                // shows a result.
                lnkBtnFavoutrite.Enabled = false;
                // Postback data is loaded before Page_Load, so rebinding lstUser on a postback
                // would replace the items before the click handlers read the user's selection.
                if (!Page.IsPostBack)
                {
                    // The box holds the month text from report.getMonthInWords, a hyphen, then the
                    // year; btnGo_Click splits this on '-' and prefixes "01-" to parse it, so both
                    // sides must keep this shape.
                    d = new DateTime(today.Year, today.Month, 1);
                    txtFromDate.Text = report.getMonthInWords(d.Month) + "-" + d.Year;

                    OdbcConnection conn = new OdbcConnection(strConnetionString);
                    conn.Open();
                    DataSet ds = new DataSet();
                    // A # table lives only on the connection that created it, so the insert, the
                    // SELECT that joins it and the DROP must all run on this same conn. It is
                    // created by a batch of its own: a batch with a parameter runs as
                    // sp_executesql, and a # table created there ends with it. Dropping it first
                    // lets the batch run even if the table already exists on that connection.
                    strQuery = "IF OBJECT_ID('tempdb..#UserIdsAttendaceReport') IS NOT NULL \r\n" +
                     "Drop TABLE #UserIdsAttendaceReport\r\n" +
                     "CREATE TABLE #UserIdsAttendaceReport\r\n" +
                     "(\r\n" +
                        "UserCode varchar(15)\r\n" +
                     ") ";
                    new OdbcCommand(strQuery, conn).ExecuteNonQuery();
                    // INSERT ... EXEC stores the result set of prGetUserChildrenOnly for the login
                    // in the # table, so that result set must have exactly one column that fits
                    // UserCode.
                    strQuery = " Insert into #UserIdsAttendaceReport exec prGetUserChildrenOnly ? ";
                    OdbcCommand myCommand = new OdbcCommand(strQuery, conn);
                    myCommand.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                    OdbcDataAdapter da = new OdbcDataAdapter(myCommand);
                    // A CommandTimeout of 0 means no time limit, so a slow procedure waits instead
                    // of failing.
                    da.SelectCommand.CommandTimeout = 0;
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();

                    // Keeps the users listed in the # table that are of type 2 or 6 and active as
                    // mobile users; DISTINCT removes repeats that several matching activation rows
                    // would cause. The UserId and name columns feed the list's value and text
                    // fields.
                    strQuery = "SELECT DISTINCT P.name, P.UserId\r\n" +
                              "FROM PUSER P\r\n" +
                              "INNER JOIN  #UserIdsAttendaceReport U on P.USERID = U.UserCode \r\n" +
                              "INNER JOIN MobileAppUserActivation M ON U.UserCode = M.UserId\r\n" +
                              "WHERE P.type IN(2,6)\r\n" +
                                "AND M.IsActiveMobileUser = 1\r\n" +
                              "ORDER BY P.name";
                    myCommand = new OdbcCommand(strQuery, conn);
                    da = new OdbcDataAdapter(myCommand);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);

                    // The table is no longer needed once Fill has copied the rows into ds.
                    myCommand = new OdbcCommand("DROP TABLE #UserIdsAttendaceReport", conn);
                    myCommand.ExecuteNonQuery();

                    // With a DataSet as DataSource and no DataMember, the list binds to the first
                    // table, which is the one Fill created.
                    lstUser.DataSource = ds;
                    lstUser.DataValueField = "UserId";
                    lstUser.DataTextField = "Name";
                    lstUser.DataBind();

                };
            }
            catch (Exception ex)
            {
                export.WriteToLog("AttendanceReport.aspx page, Page_Load function", ex.Message);
            }
        }
        /// <summary>
        /// InitializeComponent attaches lnkBtnFavoutrite_Click before base.OnInit, well before
        /// postback events are raised.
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
        #endregion
        /// <summary>
        /// Opens AddFavouriteReport.aspx in a popup for the last report run. The ID query value is
        /// the timestamp key that btnGo_Click used to name Session["fvrowGrp…"] and
        /// Session["selection…"]; it is read from Session because the dtTimeStamp field is empty on
        /// each new request.
        /// </summary>
        private void lnkBtnFavoutrite_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dtTimeStamp = Convert.ToString(Session["AttendanceDtTimeStamp"]);
            ControlId = "592.000"; //Get this from ControlMaster
            // Round-tripping DateTime.Now through its string form drops the fractions of a second;
            // the format gives year, abbreviated month name, day, 12-hour hour, minutes and
            // seconds as one run of characters.
            this.reportTitle = "Attendance Report_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            string js;
            string popUpScreen = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + this.reportTitle + "&selection=''&ReportHead=''&ID=" + dtTimeStamp;
            // The window is opened blank and then pointed at the popup URL; Response.Write puts
            // this script into the output ahead of the page markup.
            js = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + popUpScreen + "\";mywin.focus();</script>";
            Response.Write(js);

        }
        /// <summary>
        /// Binds lstUser to any query run through genClass.ExecuteSQL; the result must have columns
        /// Id and Name. On an error the message is logged and the list keeps its earlier items.
        /// </summary>
        protected void getUser(string strQuery)
        {
            try
            {
                DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);

                lstUser.DataSource = ds;
                lstUser.DataValueField = "Id";
                lstUser.DataTextField = "Name";
                lstUser.DataBind();

            }
            catch (Exception ex)
            {
                export.WriteToLog("AttendanceReport.aspx page, getUser function", ex.Message);
            }
        }
        protected void ddlUser_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        #region " Button Events"
        /// <summary>
        /// Validates the month, builds the criteria text from the selected users, runs
        /// prAttendance, and leaves the DataSet, criteria and timestamp key in Session for the
        /// export and favourite handlers.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strQuery = string.Empty;
            string strUserId = string.Empty;
            string userCodes = string.Empty;
            string txtStartDate = string.Empty;
            string txtEndDate = string.Empty;
            string strtxtYear = string.Empty;
            DataSet ds = new DataSet();
            string reportDetail = string.Empty;
            string strSelectedItemsUser = string.Empty;
            string strYear = string.Empty;
            string strtxtFromYear = string.Empty;
            lblReport.Text = "";
            lblCriteria.Text = "";
            OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            try
            {
                txtStartDate = txtFromDate.Text;
                // True means the input is usable; only an empty month box sets it false, and then
                // nothing else runs.
                bool errorFlag = true;
                if (string.IsNullOrEmpty(txtStartDate))
                {
                    lblErrorMsg.Text = "Please select date";
                    lblErrorMsg.Visible = true;
                    errorFlag = false;
                }

                if(errorFlag)
                {
                    reportDetail = reportDetail + "<b>From Date:</b> " + HttpUtility.HtmlEncode(txtStartDate);
                    // Index 0 is the month text and index 1 the year. Text without a hyphen makes
                    // index 1 throw IndexOutOfRangeException, which the catch below logs, and no
                    // report is shown.
                    strtxtFromYear = txtStartDate.Split('-')[0].ToString();
                    strtxtYear = txtStartDate.Split('-')[1].ToString();
                    lblErrorMsg.Text = string.Empty;


                    // Copied before the user names are added, so lblCriteria shows only the date
                    // while the Session criteria used by exports also lists the users.
                    string reportDetailEmail = reportDetail;

                    strSelectedItemsUser = string.Empty;
                    reportDetail = reportDetail + " <b>User Name:</b>";
                    foreach (ListItem lstItem in lstUser.Items)
                    {
                        if (lstItem.Selected == true)
                        {
                            // For selected values A and O'B, userCodes ends up as 'A','O''B', with
                            // each value quoted and inner quotes doubled, and strSelectedItemsUser
                            // holds the HTML-encoded names separated by commas.
                            strUserId = strUserId + "''" + lstItem.Value + "'',";
                            strSelectedItemsUser = strSelectedItemsUser + HttpUtility.HtmlEncode(lstItem.Text) + ",";
                            //Get UserCode
                            userCodes = userCodes + "'" + lstItem.Value.Replace("'", "''") + "',";
                        }
                    }

                    // Trailing commas are cut only when something was selected. With no selection
                    // the criteria reads All and prAttendance receives an empty user string.
                    if (strUserId.Length > 0)
                    {
                        strUserId = strUserId.Substring(0, strUserId.Length - 1);
                        userCodes = userCodes.Substring(0, userCodes.Length - 1);
                        strSelectedItemsUser = strSelectedItemsUser.Substring(0, strSelectedItemsUser.Length - 1);
                        reportDetail = reportDetail + "[" + strSelectedItemsUser + "],";
                    }
                    else
                    {
                        reportDetail += "All,";
                    }
                    strSelectedItemsUser = string.Empty;
                    SqlConnection sqlCon = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"]);

                    reportDetail = "<b>Attendance Report</b><br>" + reportDetail;
                    reportDetailEmail = "<b>Attendance Report</b><br>" + reportDetailEmail;

                    // "01-" plus the box text is parsed with the current culture as the first day
                    // of that month; formatting it as "MMM yyyy" and parsing that back with the
                    // same culture yields the month number, 1 to 12. A parse failure throws
                    // FormatException, which the catch logs, and no report is produced.
                    strYear = Convert.ToDateTime("01-" + txtStartDate).ToString("MMM yyyy");
                    DateTime dt = DateTime.ParseExact(strYear, "MMM yyyy", CultureInfo.CurrentCulture);
                    int monthsInNumber = dt.Month;

                    #region LoggingParam
                    // strSelectedItemsUser is reused here to hold a text summary of the
                    // parameters, e.g. "LoginUserID:x UserId:'A','B' MonthNo:3 Year:y"; it is
                    // stored below under Session["selection" + key].
                    strSelectedItemsUser = "LoginUserID:" + strLoginId;
                    strSelectedItemsUser = strSelectedItemsUser + " UserId:" + userCodes;
                    strSelectedItemsUser = strSelectedItemsUser + " MonthNo:" + monthsInNumber;
                    strSelectedItemsUser = strSelectedItemsUser + " Year:" + strtxtYear;
                    #endregion
                  
              
                        if (monthsInNumber != 0)
                        {

                            // ODBC binds the four ? markers by position: login, quoted user list
                            // as one string, month number, year. The names given to AddWithValue
                            // below are ignored, so the order of the Add calls is what matters.
                            strQuery = "set quoted_identifier off exec prAttendance ?, ?, ?, ?";
                            OdbcDataAdapter da = new OdbcDataAdapter(strQuery, conn);
                            da.SelectCommand.CommandTimeout = 0;

                            da.SelectCommand.Parameters.AddWithValue("@strLoginId", strLoginId);
                            da.SelectCommand.Parameters.AddWithValue("@strUserId", userCodes);
                            da.SelectCommand.Parameters.AddWithValue("@newmnths", monthsInNumber);
                            da.SelectCommand.Parameters.AddWithValue("@strYear", strtxtYear);

                          
                            // The first result set becomes table "Data", which is Tables[0] below;
                            // if the procedure returns no result set, Tables[0] throws and the
                            // catch logs it.
                            da.Fill(ds, "Data");

                           

                            // Stored even when the table is empty, so the export handlers still
                            // find a DataSet after a run with no rows.
                            Session["dsAttendanceLogReport"] = ds;

                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // The on-screen rendering HTML-encodes every header and cell, so
                                // lblReport can take it as markup.
                                string table = ConvertDataTableToHTMLReport(ds.Tables[0]);
                                lblReport.Text = table;

                                lnkBtnFavoutrite.Enabled = true;

                            }
                            else
                            {
                                lblErrorMsg.Visible = true;
                                lblErrorMsg.Text = "Data not found";
                                lblErrorMsg.Font.Size = 10;
                            }

                            // This version keeps the user names and is what ConvertDataTableToHTML
                            // and the CSV and text exports put above the data.
                            Session["AttendanceLogReportCriteria"] = reportDetail;
                            lblCriteria.Text = reportDetailEmail;
                            //for pdf and favourite report
                            string strCopyCurrentTime = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                            // The key is Session["UserId"] followed by the time string, so each
                            // run names its own pair of fvrowGrp and selection entries in Session.
                            dtTimeStamp = (string)Session["UserId"] + strCopyCurrentTime;
                            Session["AttendanceDtTimeStamp"] = dtTimeStamp;
                            Session["fvrowGrp" + dtTimeStamp] = "";
                            Session["selection" + dtTimeStamp] = strSelectedItemsUser;

                           
                        }
                    

                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("AttendanceLogReport.aspx page, btnGo_Click function", ex.Message);
            }
        }
        /// <summary>
        /// Resets the selection, the checkbox, the month and the stored report; with
        /// Session["dsAttendanceLogReport"] null, the three export handlers do nothing until
        /// btnGo_Click runs again.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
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
        /// Writes the stored report as an HTML table to a .xls file beside the page, may pass it to
        /// genClass.SaveAsExcel, and registers a script that opens the file in a new window.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet ds = (DataSet)Session["dsAttendanceLogReport"];
            string criteria = string.Empty;
            try
            {
                if (ds != null)
                {
                    string reportId = AttendanceReportId.Value.ToString();
                    string strHTMLTable = ConvertDataTableToHTML(ds.Tables[0], reportId);
                    string path = string.Empty;
                    string physicalPath = string.Empty;
                    string script = string.Empty;
                    // criteria is still empty here, so the name has two underscores in a row: the
                    // session user name, "__", the time string, ".xls". Server.MapPath resolves it
                    // relative to the page's folder.
                    path = (string)Session["UserName"] + "_" + criteria + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    physicalPath = Server.MapPath(path);
                    // AppendText adds to an existing file, so any file with the same name is
                    // deleted first so that only this table ends up in it.
                    if (File.Exists(physicalPath))
                    {
                        File.Delete(physicalPath);
                    }
                    StringWriter stringWrite = new StringWriter();
                    HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                    StreamWriter tw = File.AppendText(physicalPath);
                    tw.WriteLine(strHTMLTable);
                    tw.Close();

                    
                    // Session["IsExcel"].ToString() throws NullReferenceException when the entry
                    // is missing; the catch logs it, and the page still renders without the popup
                    // script.
                    if (Convert.ToBoolean(Session["IsExcel"].ToString()))
                        genClass.SaveAsExcel(physicalPath);
                    script = "<script language=JavaScript>window.open('" + path + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    // The key "clientScript" makes a second registration in the same response a
                    // no-op.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("LSAuditLogReport.aspx page, btnExport_Click function", (ex.InnerException ?? ex).Message);
            }
        }


        /// <summary>
        /// Builds the export table: the Session criteria as a first row, then a styled header row,
        /// then one row per record. Every header and cell is HTML-encoded, but the criteria is
        /// inserted as it stands because it is markup built by btnGo_Click with the user names
        /// already encoded.
        /// </summary>
        public string ConvertDataTableToHTML(DataTable dt, string reportId)
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            string columnValue = string.Empty;
            string columnName = string.Empty;
            string criteria = string.Empty;
            int column = 0;
            if (Session["AttendanceLogReportCriteria"] != null)
            {
                criteria = (string)Session["AttendanceLogReportCriteria"];
            }

            //add header row
            html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

            html.Append("<tr>" + criteria + "</tr>");
            html.Append("<tr>");
            for (int i = column; i < dt.Columns.Count; i++)
            {
                columnName = dt.Columns[i].ColumnName;
                // The count passed to Remove is the index of '}' plus one, so for a name that
                // starts with '{', e.g. "{1}Total", Remove(0, 3) leaves "Total".
                if (columnName.Contains("{") && columnName.Contains("}"))
                {
                    columnName = columnName.Remove(columnName.IndexOf('{'), columnName.IndexOf('}') + 1);
                }
                html.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(columnName) + "</td>");
            }
            html.Append("</tr>");

            DateTime dtCell;
            //add rows
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                html.Append("<tr>");


                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    columnValue = dt.Rows[i][j].ToString();
                    // Both branches encode the same text; a cell that parses as a date gets a
                    // trailing space inside its td and is otherwise unchanged.
                    if (DateTime.TryParse(columnValue.Trim(), out dtCell))
                    {
                        html.Append("<td>" + HttpUtility.HtmlEncode(columnValue) + " </td>");
                    }
                    else
                    {

                        html.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>");
                    }
                }
                html.Append("</tr>");
            }
            html.Append("</table>");
            return html.ToString();
        }


        /// <summary>
        /// Builds the on-screen table, with the same header clean-up as the export version but no
        /// criteria row, using the TableHeader and TableCell classes. A DBNull cell becomes an
        /// empty td.
        /// </summary>
        public string ConvertDataTableToHTMLReport(DataTable dt)
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            string columnValue = string.Empty;
            string columnName = string.Empty;

            //add header row
            html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            html.Append("<tr class=\"TableHeader\">");
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                columnName = dt.Columns[i].ColumnName;
                if (columnName.Contains("{") && columnName.Contains("}"))
                {
                    columnName = columnName.Remove(columnName.IndexOf('{'), columnName.IndexOf('}') + 1);
                }
                html.Append("<td>" + HttpUtility.HtmlEncode(columnName) + "</td>");
            }
            html.Append("</tr>");

            //add rows
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                html.Append("<tr  class=\"TableCell\">");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    columnValue = dt.Rows[i][j].ToString();
                    html.Append("<td>" + HttpUtility.HtmlEncode(columnValue) + "</td>");
                }
                html.Append("</tr>");
            }
            html.Append("</table>");
            return html.ToString();
        }
        #endregion

        /// <summary>
        /// Reloads lstUser when the checkbox changes: checked lists all users of type 2 or 6 with
        /// an activation row flagged IsActive, and unchecked rebuilds the # table list used by
        /// Page_Load. Rebinding clears the current selection.
        /// </summary>
        protected void chkIncludeAll_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strQuery = string.Empty;
           
            try
            {
                // strLoginId was read from Session in Page_Load, which runs before this postback
                // handler, so the unchecked query has the login to pass.
                OdbcConnection conn = new OdbcConnection(strConnetionString);
                conn.Open();
                DataSet ds = new DataSet();
                if (chkIncludeAll.Checked)
                {
                    // This branch filters on IsActive with no DISTINCT, while the other branch and
                    // Page_Load filter on IsActiveMobileUser, so the two lists can differ in more
                    // than the hierarchy filter.
                    strQuery = "select P.UserId as Id,P.Name from PUSER P JOIN MobileAppUserActivation M ON M.UserId = P.UserId  where P.Type in (2,6) and IsActive = 1 order by P.Name";
                }
                else
                {
                    // The same drop-and-create batch as in Page_Load; the # table exists only on
                    // conn, so the insert, the select and the DROP after Fill must all use it.
                    strQuery = "IF OBJECT_ID('tempdb..#UserIdsAttendaceReport') IS NOT NULL \r\n" +
                    "Drop TABLE #UserIdsAttendaceReport\r\n" +
                    "CREATE TABLE #UserIdsAttendaceReport\r\n" +
                    "(\r\n" +
                       "UserCode varchar(15)\r\n" +
                    ") ";
                    new OdbcCommand(strQuery, conn).ExecuteNonQuery();
                    strQuery = " Insert into #UserIdsAttendaceReport exec prGetUserChildrenOnly ? ";
                    OdbcCommand myCommand = new OdbcCommand(strQuery, conn);
                    myCommand.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                    OdbcDataAdapter da = new OdbcDataAdapter(myCommand);
                    da.SelectCommand.CommandTimeout = 0;
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();

                    strQuery = "SELECT DISTINCT P.name, P.userid\r\n" +
                              "FROM PUSER P\r\n" +
                              "INNER JOIN  #UserIdsAttendaceReport U on P.USERID = U.UserCode \r\n" +
                              "INNER JOIN MobileAppUserActivation M ON U.UserCode = M.UserId\r\n" +
                              "WHERE P.type IN(2,6)\r\n" +
                                "AND M.IsActiveMobileUser = 1\r\n" +
                              "ORDER BY P.name";
                }

                OdbcCommand myCommand1 = new OdbcCommand(strQuery, conn);
                OdbcDataAdapter da1 = new OdbcDataAdapter(myCommand1);
                da1.SelectCommand.CommandTimeout = 0;
                da1.Fill(ds);

                myCommand1 = new OdbcCommand("DROP TABLE #UserIdsAttendaceReport", conn);
                myCommand1.ExecuteNonQuery();

                lstUser.DataSource = ds;
                lstUser.DataValueField = "userid";
                lstUser.DataTextField = "Name";
                lstUser.DataBind();


            }
            catch (Exception ex)
            {
                export.WriteToLog("AttendanceReport.aspx page, chkIncludeAll_CheckedChanged function", ex.Message);
            }
        }
        /// <summary>
        /// Sends the stored report as a CSV download, with the company name from the settings table
        /// and the Session criteria passed to export.Export_to_CSV.
        /// </summary>
        protected void btnExportCSV_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet ds1 = (DataSet)Session["dsAttendanceLogReport"];
            string criteria = string.Empty;
            string CriteriaTable = string.Empty;
            try
            {

                if (ds1 != null)
                {
                    string fileName = (string)Session["UserName"] + "_" + "AttendanceReport" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                    if (Session["AttendanceLogReportCriteria"] != null)
                    {
                        CriteriaTable = (string)Session["AttendanceLogReportCriteria"];
                    }

                    string CompanyName = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where Id='COMPANYNAME'");
                    // Clearing first keeps any markup already buffered out of the file;
                    // Response.End then stops the page so no page markup follows the data.
                    Response.Clear();
                    Response.AddHeader("content-disposition", "attachment;filename=" + fileName + ".csv");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.csv";
                    string strData = "";
                    DataTable dt = ds1.Tables[0];
                    strData = export.Export_to_CSV(CompanyName, "Attendance Report", "", "", CriteriaTable, dt, true, true);
                    Response.Write(strData);
                    Response.End();
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("AttendanceReport.aspx page, btnExportCSV_Click function", ex.Message);
            }
        }
        /// <summary>
        /// Works like btnExportCSV_Click but with a .txt file name and export.Export_To_Text, which
        /// is given the whole DataSet rather than its first table.
        /// </summary>
        protected void btnExportTxt_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet ds1 = (DataSet)Session["dsAttendanceLogReport"];
            string criteria = string.Empty;
            string CriteriaTable = string.Empty;
            try
            {

                if (ds1 != null)
                {
                    string fileName = (string)Session["UserName"] + "_" + "AttendanceReport" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                    if (Session["AttendanceLogReportCriteria"] != null)
                    {
                        CriteriaTable = (string)Session["AttendanceLogReportCriteria"];
                    }

                    string CompanyName = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where Id='COMPANYNAME'");
                    Response.Clear();
                    Response.AddHeader("content-disposition", "attachment;filename=" + fileName + ".txt");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.text";
                    string strData = "";
                    DataTable dt = ds1.Tables[0];
                    strData = export.Export_To_Text(CompanyName, "Attendance Report", "", "", CriteriaTable, ds1, true, true);
                    Response.Write(strData);
                    Response.End();
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("AttendanceReport.aspx page, btnExportTxt_Click function", ex.Message);
            }
        }
    }
}
